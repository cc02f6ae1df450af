/*
 * Advances the story script by one step, either by typing out and waiting on the current message
 * or by running script opcodes until something needs a new frame. While app.scr_msg_idx points
 * into scr_data or a wait is pending, it reads Shift-JIS bytes, appends visible text to a_msg and
 * raw text with codes to scr_msg, and expands backslash and '*' codes. It then handles input
 * according to scr_msg_wait, which picks the state: key wait, choice, message game, page end, or
 * typing. Otherwise it interprets opcodes at scr_idx against the scr_flg and scr_hensu arrays
 * until one of them starts a message or ends the frame.
 */
using System;
using System.Text;

public partial class gameSystem
{
	private int	code_analytics_value;
	private int	code_trophy_num;
	private int[][]	rnd_sel_tbl							= {};
	private int[]	tbl_make_base						= {16, 2, 3};	// placeholder: the smallest block headers the readers accept
	private int[]	tbl_make_makFlg						= {1, 0, 0};	// placeholder: character table records every block, the others stop at the first match
	private string[]	tougijyou_emy_grp_name				= {};
	/// <summary>
	/// mode 1 parses the whole message in one call, whatever the typing speed, and skips input
	/// handling. Returns 1 after the message path and 0 after the opcode path, because i is only
	/// set in the message path.
	/// </summary>
	int scr_go_sub( GameLib app, int mode )
	{
		int i = 0;
		int n, wrp;
		StringBuilder w = new StringBuilder();
		string txt;
		int j;
		int c, d, g;
		int a;

		// Set when a backslash is followed by a byte from 0x23 to 0x39 outside the handled
		// escapes; at the next 0x00 the line is blanked instead of advanced, then it is cleared
		// again.
		int tql = 0;

		string tmp_str;

		int i_w, i_px, i_l, i_ls, i_u, i_bs, i_be, i_r, i_m, i_e;

		// 文章表示
		if ( app.scr_msg_idx != -1 || app.scr_msg_wait != 0 ) {

			// While the map name is shown and scr_flg[71] is clear, no text is consumed; only a
			// running effect advances, and bit 128 in efe_draw_flg marks it finished so the flag
			// is dropped.
			if ( app.map_name_pha != 0 && app.scr_flg[71] == 0 ) {
				if ( app.efe_draw_flg != 0 ) {
					if ( ( app.efe_draw_flg & 128 ) == 0 ) {
						disp_efe_ctrl( app );
					}
					else {
						app.efe_draw_flg = 0;
					}
				}
				return( 1 );
			}

			if ( isHideScrWindow() ) {
				// メッセージウインドウを表示させない場合の処理
				cptDraw_clr( app , app.bup_not_clr );
				procHideScrWindow();	// 実際のウィンドウ表示処理を消す
				return( 1 );
			}

			// Repeats when a page ends with wait code 6, so a run of one-line '*j' pages is
			// chained within a single call through next_msg_set.
			do {

			i_m = 1;			// 関連メッセージ継続フラグ
			i_l = 0;
			i_u = 0;			// 自分の一言表示フラグ
			i_r = 0;			// 文字表示を行うか
			i_ls = 1;			// 1行のみのメッセージはMAPを消さないようにするか

			// One token per pass; keeps going only while the message is open and either mode is 1
			// or the speed is 0 with no wait or wait count, so normal speed reads one token per
			// frame.
			do {
				if ( app.scr_msg_idx != -1 ) {
					c = ( app.scr_data[ app.scr_msg_idx ] & 0xff );
					// A 0xff byte followed by 0xfc or higher ends the block: the position is kept
					// in scr_msg_idx_mem and scr_msg_idx becomes -1, which ends the inner loop.
					// The key wait is skipped when resuming from an earlier wait.
					if ( c == 0xff && ( app.scr_data[ app.scr_msg_idx + 1 ] & 0xff ) >= 0xfc ) {
						if ( app.old_scr_msg_wait == 0 ) {
							app.scr_msg_wait = 1;
						}
						app.scr_msg_idx_mem = app.scr_msg_idx;
						app.scr_msg_idx = -1;
					}
					if ( app.scr_msg_idx != -1 && app.scr_msg_wait == 0 ) {
						i_r = 1;
						if ( app.scr_msg_wait_cnt != 0 ) {	// 次のスペルまで何文字間を明けるか
							app.scr_msg_wait_cnt--;
						}
						if ( c == 0x00 ) {
							if ( app.old_scr_msg_wait == 0 ) {
								if ( app.scr_msg_line < 3 ) {
									if ( 0 == tql ) {
										app.scr_msg_line++;
									} else {
										app.scr_msg[ app.scr_msg_line ] = string.Empty;
										app.a_msg[ app.scr_msg_line ].Length = 0;
										if ( app.scr_msg_line == 0 ) {
											i_m = 1;
											i_l = 0;
											i_r = 0;
											i_ls = 1;
										}
									}
								} else {
									app.scr_msg_wait = 1;
								}
							}
							app.scr_msg_idx++;
							tql = 0;
						} else {
							txt = string.Empty;
							i = 0;
							// Start of this token, used at the top-line end to rewind so the token
							// is read again.
							i_px = app.scr_msg_idx;
							app.scr_msg_idx++;

							// The byte after c: the trail byte of a two-byte character or the
							// letter of a backslash escape.
							d = ( app.scr_data[ app.scr_msg_idx ] & 0xff );
							// A Shift-JIS lead byte is 0x80 or above outside the half-width
							// katakana range 0xa0 to 0xdf, so two bytes become one character and
							// the index skips the trail byte. Visible text clears i_m.
							if ( c >= 0x80 && ! ( 0xa0 <= c && c < 0xe0 ) ) {
								txt = sjis_to_unicode( app.scr_data , app.scr_msg_idx - 1 , 2 );
								app.scr_msg_idx += 1;
								i_m = 0;
								app.msg_null_flg = 0;
								i = 1;
								app.a_msg[ app.scr_msg_line ].Append( txt );
							}
							else if ( c == 0x5c ) {
								// \G starts the message game; wait 5 holds the page until
								// scr_hensu[276] becomes 1.
								if ( d == 71 ) {	// '\G'
									msg_game_set( app );
									app.scr_msg_wait = 5;
								}
								else if ( d == 80 ) {	// '\P'
									txt = "%@";
									app.scr_msg_idx += 1;
									app.sel_cnt++;
									if ( app.rnd_line_sta > app.scr_msg_line ) {
										app.rnd_line_sta = app.scr_msg_line;
									}
									if ( app.rnd_line_end < app.scr_msg_line ) {
										app.rnd_line_end = app.scr_msg_line;
									}
								}
								else if ( d == 85 ) {	// '\U'
									// An optional byte 0x23 to 0x39 after \U gives 0 to 22, and
									// the increment makes uin_sindo 1 to 23; with no such byte it
									// is 1. It offsets the choice lookup at the commit: uin_sindo
									// 2 and sel_idx 1 ask for message 4011.
									j = ( app.scr_data[ app.scr_msg_idx + 1 ] & 0xff );
									app.uin_sindo = 0;
									if ( j >= 0x23 && j <= 0x39 ) {
										app.uin_sindo = (short)( j - 0x23 );
										app.scr_msg_idx += 1;
									}
									app.uin_sindo++;
									app.scr_msg_wait = 2;
									app.scr_msg_idx += 1;
									app.not_flip_cnt = 1;
									if ( app.shop_sel_wait != 0 ) {
										app.not_flip_cnt = app.shop_sel_wait;
									}
								}
								else if ( d == 67 ) {	// '\C'
									string ss;
									// One digit after \C gives the option taken by the cancel
									// button; int.Parse throws if it is not a digit.
									ss = sjis_to_unicode( app.scr_data , app.scr_msg_idx + 1 , 1 );
									app.can_idx = int.Parse( ss );
									app.scr_msg_idx += 2;
								}
								else if ( d == 82 ) {	// '\R'
									// Copies lines sta..end and writes them back in the order of
									// row rnd_idx of rnd_sel_tbl. Two lines pick row 0 or 1,
									// anything else rows 0 to 7; the row is kept to map the chosen
									// index back at the commit.
									n = app.rnd_line_end - app.rnd_line_sta + 1;
									i_w = 0;
									for ( ; i_w < n; i_w++ ) {
										app.rnd_msg_tmp[ i_w ] = app.scr_msg[ app.rnd_line_sta + i_w ];
									}
									if ( n == 2 ) {
										app.rnd_idx = srnd( app ) & 0x01;
									} else {
										app.rnd_idx = srnd( app ) & 0x07;
									}
									i_w = 0;
									for ( ; i_w < n; i_w++ ) {
										app.scr_msg[ app.rnd_line_sta + i_w ] = app.rnd_msg_tmp[ rnd_sel_tbl[ app.rnd_idx ][ i_w ] ];
									}
									app.scr_msg_idx += 1;
								}
								else if ( d == 84 ) {	// '\T'
									// \T makes a timed choice: a three-digit value divided by 10
									// and capped at KEY_DIR_16, e.g. "120" gives 12. kaiwa_time
									// restarts at 0 and the choice confirms itself once it reaches
									// 270.
									app.kaiwa_sel_flg = 1;
									app.kaiwa_time = 0;
									app.kaiwa_time_add = (sbyte)int.Parse( sjis_to_unicode( app.scr_data , app.scr_msg_idx + 1 , 3 ) );
									app.kaiwa_time_add /= 10;
									if ( app.kaiwa_time_add > KEY_DIR_16 ) {
										app.kaiwa_time_add = KEY_DIR_16;
									}
									app.scr_msg_idx += 4;
								}
								else if ( d == 83 ) {	// '\S'
									// One digit sets the preselected option and clears the third
									// entry of its uin_posi row.
									app.sel_idx = (sbyte)int.Parse( sjis_to_unicode( app.scr_data , app.scr_msg_idx + 1 , 1 ) );
									app.scr_msg_idx += 2;
									app.uin_posi[ app.sel_idx ][ 2 ] = 0;
								}
								else if ( d == 75 || d == 78 || d == 66 ) {	// 'K', 'N', 'B'
									// K, N and B end a page. N requests waiting for moves, B sets
									// bup_not_clr for the later clears. With no visible text (i_m)
									// but a '*' code (i_l), wait 4 skips the key wait, and 6
									// chains on when only '*j' codes were seen.
									if ( d == 78 ) {	// 'N'
										app.mov_next_chk = true;
									} else if ( d == 66 ) { // 'B'
										app.bup_not_clr = true;
									}
									app.scr_msg_idx += 1;
									if ( app.top_msg_flg == 0 ) {	// 通常のメッセージ表示
										app.scr_msg_wait = 1;
										if ( i_m != 0 && i_l != 0 ) {
											app.scr_msg_wait = 4;
											if ( i_ls == 1 ) {
												app.scr_msg_wait = 6;
											}

											checkHideScrWindow();
										} else {
											setHideScrWindow();
										}
									} else {								// 最初の一行のメッセージを表示
										StringBuilder s1_a;
										s1_a = new StringBuilder();
										del_msg_com( app , app.scr_msg[ app.scr_msg_line ] );
										del_msg_str( app , s1_a , app.scr_msg[ app.scr_msg_line ] );
										app.scr_msg[ app.scr_msg_line ] = s1_a.ToString();
										if ( app.scr_msg_line > 0 ) {
											app.scr_msg[ app.scr_msg_line - 1 ] += app.scr_msg[ app.scr_msg_line ];
											app.scr_msg[ app.scr_msg_line ] = string.Empty;
											app.scr_msg_line = 0;
										}
										app.top_msg_flg = 2;
										i_u = 0;
									}
								}
								else if ( d == 87 ) {	// 'W'
									// \W sets wait 1 and loads the gap counter with KEY_DIR_16,
									// which counts down one per token read.
									app.scr_msg_wait_cnt = KEY_DIR_16;
									app.scr_msg_wait = 1;
									app.scr_msg_idx += 1;
								}
								else if ( d == 77 ) {	// 'M'
									// One digit after \M sets uin_cnt_max.
									app.uin_cnt_max = (sbyte)int.Parse( sjis_to_unicode( app.scr_data , app.scr_msg_idx + 1 , 1 ) );
									app.scr_msg_idx += 2;
								}
								else if ( d == 69 || d == 70 ) {	// 'E', 'F'
									// E and F close the block like the 0xff terminator, keeping
									// the position in scr_msg_idx_mem. F also sets not_flip_cnt 3,
									// which stops the typing counter from advancing while it is
									// nonzero.
									if ( d == 70 ) {
										app.not_flip_cnt = 3;
									}
									app.scr_msg_idx_mem = app.scr_msg_idx;
									app.scr_msg_idx = -1;
									if ( app.old_scr_msg_wait == 0 ) {
										app.scr_msg_wait = 1;
									}
									if ( i_m != 0 && i_l != 0 ) {
										app.scr_msg_wait = 4;
									}
								}
								else if ( d >= 0x23 && d <= 0x39 ) {
									tql = 1;
								}
							}	// '\'処理
							else {
								txt = sjis_to_unicode( app.scr_data , app.scr_msg_idx - 1 , 1 );
								// A '*' code runs to the next '*', 0x00 or 0xff, and txt collects
								// it starting with "*". The letter after it picks the kind: 'n'
								// name or number, 'T' own line, 'b' chest content, 'Q' formatted
								// number, 'q' plain number. Any letter but 'j' clears i_ls.
								if ( c == 0x2a ) {	// '*'
									i_e = 0;
									i_w = 0;
									i_bs = 0;
									i_be = 0;
									c = ( app.scr_data[ app.scr_msg_idx ] & 0xff );
									i_l = 1;
									if ( c != 0x6a ) {
										i_ls = 0;
									}
									if ( c == 0x6e ) {
										// ネームを表示
										i_w = 1;
									} else if ( c == 0x54 ) {
										// 自分の一言を表示
										app.top_msg_flg = 1;
										i_u = 1;
									} else if ( c == 0x62 ) {
										// 宝箱の内容を表示
										i_bs = 1;
									} else if ( c == 0x51 ) {
										i_be = 1;
									} else if ( c == 0x71 ) {
										i_be = 2;
									}
									// The closing '*' is consumed but not added to txt; a 0x00 or
									// 0xff is left in place so the next pass handles the break or
									// end.
									do {
										c = ( app.scr_data[ app.scr_msg_idx ] & 0xff );
										if ( c != 0x00 && c != 0xff ) {
											if ( c != 0x2a ) {
												w.Append( txt );
												w.Append( sjis_to_unicode( app.scr_data , app.scr_msg_idx , 1 ) );
												txt = w.ToString();
												w.Length = 0;
											} else {
												i_e = 1;
											}
											app.scr_msg_idx += 1;
										} else {
											i_e = 1;
										}
									} while ( i_e == 0 );

									if ( i_w != 0 ) {								// 名前を表示
										// In "*n03" the index 2 digit picks the slot and the index
										// 3 digit the length, 'A' meaning 10, so slot 0's name is
										// cut to 3 characters and never past its length. Slot 8
										// shows the number chosen by the first set flag among 201,
										// 202, 221 and 222.
										j = int.Parse( txt.Substring( 2 , 1 ) );
										tmp_str =  txt.Substring( 3 , 1 );
										if ( tmp_str == "A" ) {
											d = 10;
										} else {
											d = int.Parse( tmp_str );
										}
										if ( j < 8 ) {
											if ( d > app.ply_name_tbl[ j ].Length ) {
												d = app.ply_name_tbl[ j ].Length;
											}
											txt = app.ply_name_tbl[ j ].Substring( 0 , d );
										} else if ( j == 8 ) {
											if ( app.scr_flg[ 201 ] != 0 ) {
												txt = string.Empty + slong_get( app, app.scr_hensu, 1079 );
											} else if ( app.scr_flg[ 202 ] != 0 ) {
												txt = string.Empty + app.btl_total_dam;
											} else if ( app.scr_flg[ 221 ] != 0 ) {
												txt = string.Empty + ( app.scr_hensu[ 764 ] + 1 );
											} else if ( app.scr_flg[ 222 ] != 0 ) {
												txt = string.Empty + ( app.btl_toppa_klv + 1 );
											}
										} else {										// 敵グループ名を表示
											// Any other slot looks up the group name at
											// scr_hensu[KEY_DIR_4]*12 + scr_hensu[KEY_DIR_5]*4 +
											// scr_hensu[KEY_DIR_SHARP].
											txt = tougijyou_emy_grp_name[ app.scr_hensu[ KEY_DIR_4 ] * 4 * 3 + app.scr_hensu[ KEY_DIR_5 ] * 4 + app.scr_hensu[ KEY_DIR_SHARP ] ];
										}
										i = txt.Length;
										app.a_msg[ app.scr_msg_line ].Append( txt );
									} else if ( i_bs != 0 ) {						// 宝箱の内容
										// The digit at index 2 picks a code_put_work_str slot. If
										// the slot holds "%C", the text from index 3 up to the
										// next "%C" is shown and written back, e.g. "%C1Sword%C"
										// becomes "Sword". The raw line receives "%w2" instead of
										// the name.
										d = c = int.Parse( txt.Substring( 2 , 1 ) );
										string ss;
										ss = txt = app.code_put_work_str[ c ];
										i = txt.Length;
										if ( txt.IndexOf( "%C" ) >= 0 ) {
											c = txt.IndexOf( "%C" , 3 );
											ss = txt.Substring( 3 , c - 3 );
											i = ss.Length;
											app.code_put_work_str[ d ] = ss;
										}
										txt = "%w2";
										app.a_msg[ app.scr_msg_line ].Append( ss );
									} else if ( i_be != 0 ) {
										// Digits at index 3 and 4 pick the array (0 scr_flg,
										// otherwise scr_hensu) and an offset, and index 6 up to
										// the last character is the index. "*Qx11x42x" shows
										// scr_hensu[42]+1 in get_str_large_num form. A parse
										// failure or short code shows the error text.
										try {
											c = int.Parse( txt.Substring( 3 , 1 ) );
											d = int.Parse( txt.Substring( 4 , 1 ) );
											g = int.Parse( txt.Substring( 6 , txt.Length - 6 - 1 ) );
											if ( c == 0 ) {
												if ( i_be == 1 ) {
													txt = get_str_large_num( app, app.scr_flg[ g ] + d, 1);
												}
												else {
													txt = string.Empty + ( app.scr_flg[ g ] + d );
												}
											} else {
												if ( i_be == 1 ) {
													txt = get_str_large_num( app, app.scr_hensu[ g ] + d, 1);
												}
												else {
													txt = string.Empty + ( app.scr_hensu[ g ] + d );
												}
											}
											i = txt.Length;
											app.a_msg[ app.scr_msg_line ].Append( txt );
										} catch ( Exception ) {
											txt = "##エラー##";
											i = txt.Length;
											app.a_msg[ app.scr_msg_line ].Append( txt );
										}
									}
								} else {									// 通常文字の描画
									i_m = 0;
									app.msg_null_flg = 0;
									i = 1;
									app.a_msg[ app.scr_msg_line ].Append( txt );
								}
								// A '*T' line closes at the first token that is not its code: wait
								// 4, rewind to this token so it is read again later, and i_u 2
								// keeps it out of the line.
								if ( app.top_msg_flg != 0 && i_u == 0 ) {	// 自分の一言終了
									app.top_msg_flg = 0;
									app.scr_msg_wait = 4;
									i_u = 2;
									app.scr_msg_idx = i_px;
								}
							}

							// Raw text, codes included, builds scr_msg while i counts visible
							// characters. scr_msg_cnt_max grows by i*KEY_DIR_6 and is the target
							// that scr_msg_put_cnt climbs to while typing.
							app.old_scr_msg_wait = 0;
							if ( app.top_msg_flg != 2 && i_u != 2 && app.scr_msg_line < 3 ) {
								w.Append( app.scr_msg[ app.scr_msg_line ] );
								w.Append( txt );
								app.scr_msg[ app.scr_msg_line ] = w.ToString();
								w.Length = 0;
								app.scr_msg_cnt[ app.scr_msg_line ] += i;
								app.scr_msg_cnt_max += i * KEY_DIR_6;
							}
						}
					}
				}
			} while ( app.scr_msg_idx != -1 && ( mode == 1 ||( app.scr_msg_spd == 0 && app.scr_msg_wait == 0 && app.scr_msg_wait_cnt == 0 ) ) );

			n = 0;
			// Wait 6 moves straight to the next message and the outer loop runs again in the same
			// call.
			if ( app.scr_msg_wait == 6 ) {
				scr_msg_code_set( app );
				next_msg_set( app , 0 );
				n = 1;
			}
			}while( n != 0 );
			if ( isHideScrWindow() ) {
				// メッセージウインドウを表示させない場合の処理
				cptDraw_clr( app , app.bup_not_clr );
				return( 1 );
			}
			// Soft key labels are cleared every frame except in the message game, and the checks
			// below set them again when they apply.
			if ( app.scr_msg_wait != 5 ) {
				app.sftKeyChg = 0;
				app.sftKeyChg2 = 0;
			}
			app.cptDrw |= app.msgFlg;

			// While an effect of kind 1 to 3 runs, or effect requests outnumber tefe_lock_cnt,
			// bits 512 and 8 of cptDrw stay off unless a move is being waited on.
			if ( ( app.efe_draw_flg & 127 ) == 2 || ( app.efe_draw_flg & 127 ) == 3 || ( app.efe_draw_flg & 127 ) == 1 || ( shared_data.effect_req_cnt > app.tefe_lock_cnt && app.gamPha != KEY_DIR_MAX ) ) {
				if ( ! app.mov_next_flg ) {
					app.cptDrw &= ~( 512 | 8 );
				}
			}

			// キー処理
			if ( mode == 0 ) {
				// Input is only read in mode 0.
				app.map_rewrite_flg = 1;

				// Skip: only when scr_hensu[3] is 4 or KEY_DIR_8 and none of the rireki display,
				// warp, message game or earlier skip is active. scr_flg[136] = 2 records the skip
				// and blocks the rireki button below.
				if ( app.scr_flg[ 137 ] == 0 ) {
					if ( app.scr_hensu[ 3 ] == 4 || app.scr_hensu[ 3 ] == KEY_DIR_8 ) {
						if ( ( app.rireki_disp_flg == 0 ) && ( app.mes_worp_flg == 0 ) && ( app.scr_hensu[ 276 ] == 0 ) && ( app.scr_flg[ 136 ] == 0 ) ) {
							app.sftKeyChg = KEY_DIR_3;
							if ( double_touch_chk( -1 ) || ( app.joyTrg & _KEY_DIR_SOFT1 ) != 0 ) {
								snd_req_sub( app , KEY_DIR_9 , 1 );
								app.scr_flg[ 136 ] = 2;

								app.old_scr_msg_wait = 0;
								app.scr_msg_wait = 1;
								app.scr_msg_idx = -1;
								app.move_chr_cnt = app.move_act_flg = 0;
								next_msg_set( app , 1 );
								// Top messages are cut short: the seventh entry is capped at 2,
								// and entries with a positive sixth entry get 9999 in the first
								// and lose their text.
								for ( i_w = 0; i_w < KEY_DIR_16; i_w++ ) {
									if ( app.top_msg_tbl[ i_w ][ 6 ] > 2 ) {
										app.top_msg_tbl[ i_w ][ 6 ] = 2;
									}
									if ( app.top_msg_tbl[ i_w ][ 5 ] > 0 ) {
										app.top_msg_tbl[ i_w ][ 0 ] = 9999;
										app.top_msg[ i_w ] = string.Empty;
									}
								}

								double_touch_init( false );

								return( 1 );
							}
						}
					}
				}

				// The rireki button works only outside the listed plate, shop and scene states,
				// and in the message game only when scr_hensu[277] is neither 0 nor 2.
				if ( app.scr_flg[ 177 ] == 0 && app.scr_flg[ 136 ] != 2 ) {
					i_w = 0;
					if ( app.rireki_disp_flg == 0 && app.yad_plate_flg == 0 && app.scr_hensu[ 277 ] != 5 && app.scr_hensu[ 301 ] == 0 && app.scr_msg_shop_msg_flg == 0 && app.scr_hensu[ 277 ] != 8 && app.scr_hensu[ 277 ] != 9 && app.scr_hensu[ 277 ] != 4 && app.scr_hensu[ 277 ] != 10 ) {
						if ( app.scr_hensu[ 276 ] == 0 || ( app.scr_hensu[ 277 ] != 0 && app.scr_hensu[ 277 ] != 2 ) ) {
							app.sftKeyChg2 = KEY_DIR_27;
							if ( ( app.joyTrg & 512L ) != 0 || hp_history_btn_chk( 1 ) ) {
								snd_req_sub( app , KEY_DIR_9 , 1 );
								rireki_init( app );

								// セレクトメッセージを表示中だった場合は、数字を戻しておく
								if ( app.scr_msg_wait == 2 ) {
									if ( app.uin_cnt > 0 ) {
										app.uin_cnt_copy = app.uin_cnt;
									}
									app.uin_cnt = 0;
								}

								if ( app.scr_msg_wait == 3 || app.scr_msg_wait == 4 ) {
									cptDraw_clr( app , app.bup_not_clr );
								}

								return( 1 );
							}
						}
					}
				}

				// uin_cnt is zeroed after each frame, so a positive value means options were
				// registered since, two entries per option: uin_cnt 6 means three options.
				if ( app.scr_msg_wait == 2 ) {
					if ( app.uin_cnt > 0 ) {
						bool touch_flg;
						n = 0;
						touch_flg = false;

						// scr_msg_sel_wait is a cool-down after a key confirm. Input is ignored
						// while it counts down, and reaching 0 sets n 2, which commits the held
						// choice.
						if ( app.scr_msg_sel_wait == 0 ) {
							// The cancel button picks can_idx, or with none set the last option
							// when there are at least four marks, e.g. sel_cnt 6 gives index 2,
							// and otherwise index 0.
							if ( ( app.mnuFlg & KEY_DIR_2 ) != 0 ) {
								wrp = SYS_KEY_BUTTON_ON;
								app.sftKeyChg = 3;
								if ( ( app.joyTrg & wrp ) != 0 ) {
									if ( app.can_idx == -1 ) {
										if ( app.sel_cnt >= 4 ) {
											app.sel_idx = (short)( app.sel_cnt / 2 - 1 );
										} else {
											app.sel_idx = 0;
										}
									} else {
										app.sel_idx = (short)app.can_idx;
									}
									touch_flg = true;
								}
							} else if ( app.scr_hensu[ 3 ] == KEY_DIR_9 || app.scr_hensu[ 3 ] == KEY_DIR_10 || app.scr_hensu[ 3 ] == KEY_DIR_11 || app.scr_hensu[ 3 ] == KEY_DIR_17 || app.scr_hensu[ 3 ] == KEY_DIR_18 || app.scr_hensu[ 3 ] == KEY_DIR_16 || app.scr_hensu[ 3 ] == KEY_DIR_22 ) {
								c = SYS_KEY_BUTTON_ON;
								if ( ( app.joyTrg & c ) != 0 ) {
									if ( app.scr_hensu[ 3 ] == KEY_DIR_16 ) {
										app.sel_idx = 9;
									} else {
										app.sel_idx = 2;
									}
									touch_flg = true;
								}
							} else if ( app.scr_hensu[ 3 ] == 4 && app.scr_flg[ KEY_DIR_ALL ] != 0 ) {
								app.sftKeyChg = 3;
								if ( ( app.joyTrg & _KEY_DIR_SOFT1 ) != 0 ) {
									app.sel_idx = 9;
									touch_flg = true;
								}
							}

							// Direct keys under mask 114688 count only when no joyCnt bit of 1225
							// is held. Pressing the key of the current option confirms; otherwise
							// key mode and the listed scenes only move the cursor with a sound,
							// and touch mode confirms at once.
							if ( ( app.joyCnt & 1225L ) == 0 && ! touch_flg && ( ( app.joyTrg & 114688L ) != 0 ) ) {
								i_w = get_sc_key_idx( app.joyTrg & 114688L );
								if ( app.sel_idx == i_w ) {
									n = 1;
								} else if ( touch_mode == 0 || app.scr_hensu[ 3 ] == 4 || app.scr_hensu[ 3 ] == KEY_DIR_8 || app.scr_hensu[ 3 ] == KEY_DIR_9 || app.scr_hensu[ 3 ] == KEY_DIR_10 || app.scr_hensu[ 3 ] == KEY_DIR_16 || app.scr_hensu[ 3 ] == KEY_DIR_11 || app.scr_hensu[ 3 ] == KEY_DIR_22 || app.scr_hensu[ 3 ] == KEY_DIR_18 || app.yad_plate_flg == 2 ) {
									snd_req_sub( app , KEY_DIR_8 , 1 );
								} else {
									n = 1;
								}
								app.sel_idx = (short)i_w;
							}
						} else {
							// タッチ直後だと文章に触っていないと強制移動してしまう
							app.scr_msg_sel_wait--;
							if ( app.scr_msg_sel_wait == 0 ) {
								n = 2;
							}
						}

						// A confirm comes from touch, a direct key, the select key, or a timed
						// choice whose kaiwa_time has reached 270.
						if ( app.scr_msg_sel_wait == 0 && app.scr_msg_draw_chk == 0 ) {
							if ( touch_flg || n != 0 || ( app.joyTrg & _KEY_DIR_SELECT ) != 0 || ( app.kaiwa_sel_flg != 0 && app.kaiwa_time >= ( 60 * 4 + 30 ) ) ) {
								bool sel_hold = false;
								// A key confirm in plate states 0 to 2 only plays the sound, and
								// for a direct key, select or a timed choice it starts the
								// cool-down. sel_hold keeps the choice open until the cool-down
								// gives n 2 and the commit runs.
								if ( n != 2 && ( ! touch_flg ) ) {
									if ( app.yad_plate_flg == 0 || app.yad_plate_flg == 1 || app.yad_plate_flg == 2 ) {
										if ( ! touch_flg ) {
											snd_req_sub( app , KEY_DIR_9 , 1 );
										} else {
											snd_req_sub( app , KEY_DIR_9 , 1 );
										}
										if ( n != 0 || ( app.joyTrg & _KEY_DIR_SELECT ) != 0 || app.kaiwa_sel_flg != 0 ) {
											app.scr_msg_sel_wait = KEY_DIR_1;
										}
										sel_hold = true;
									}
								}
								if ( ! sel_hold ) {
									if ( touch_flg || n == 1 || ( n == 0 && ( app.joyTrg & _KEY_DIR_SELECT ) != 0 ) ) {
										if ( ! touch_flg ) {
											snd_req_sub( app , KEY_DIR_9 , 1 );
										} else {
											snd_req_sub( app , KEY_DIR_9 , 1 );
										}
									}
									app.scr_msg_wait = 0;
									// Maps the on-screen position back to the option's place
									// before the \R shuffle; touch picks skip this.
									if ( ! touch_flg && app.rnd_idx != -1 ) {
										app.sel_idx = (short)rnd_sel_tbl[ app.rnd_idx ][ app.sel_idx ];
									}
									app.scr_hensu[ 4 ] = app.sel_idx;
									// The next message is searched by 4000 + option +
									// (uin_sindo-1)*10, and the per-message request flags are then
									// reset so nothing carries over to it.
									app.scr_msg_idx = chk_scr_msg( app , app.scr_msg_idx , 4000 + app.sel_idx + ( app.uin_sindo - 1 ) * 10 );
									scr_msg_clr( app );
									app.scr_snd_req_flg = app.scr_bgm_req_flg = 0;
									app.mes_vib_flg = app.mes_gold_flg = app.mes_medal_flg = 0;
									app.mes_fuki_bit = 0;
									app.mes_flg_bit = app.mes_hen_bit = app.mes_befe_bit = 0;
									app.tefe_set_flg = app.top_msg_set_flg = app.item_set_flg = app.item_clr_flg = 0;
									app.mes_flg_hen_rnd_cnt = 0;
									app.mes_flg_hen_rnd_bit = 0;
									app.mes_kakin_point_flg = 0;
									app.cptDrw &= ~8;

									if ( app.scr_hensu[ 7 ] == 0 ) {
										app.map_rewrite_flg = 1;
									}
									// not_flip_cnt holds typing for 3 counts, none for KEY_DIR_19
									// and 4 for KEY_DIR_9 and KEY_DIR_10.
									bup_set( app , 0 , 3 );
									app.not_flip_cnt = 3;
									if ( app.scr_hensu[ 3 ] == KEY_DIR_19 ) {
										app.not_flip_cnt = 0;
									} else if ( app.scr_hensu[ 3 ] == KEY_DIR_9 || app.scr_hensu[ 3 ] == KEY_DIR_10 ) {
										app.not_flip_cnt = 4;
									}
									// If mnuFlg has any USER_KEY_BUTTON_MAX bit, bit 64 is dropped
									// from mnuFlg and cptDrw and the saved cursor colour comes
									// back.
									if ( ( app.mnuFlg & USER_KEY_BUTTON_MAX ) != 0 ) {
										app.mnuFlg &= ~64;
										app.cptDrw &= ~64;
										app.cur_col = app.last_cur_col;
										app.map_rewrite_flg = 1;
									}
									checkClearSetumeiWinCtrl( app );
								}
							}
							else if( ( app.joyCnt & 8L ) != 0 ) {
								// joyCnt bit 8 steps forward and bit 1 back, both wrapping over
								// uin_cnt/2 options: with three, 2 goes to 0 and 0 goes to 2.
								app.sel_idx++;
								app.sel_idx %= (short)( app.uin_cnt / 2 );
								snd_req_sub( app , KEY_DIR_8 , 1 );
							}
							else if( ( app.joyCnt & 1L ) != 0 ) {
								app.sel_idx--;
								if ( app.sel_idx < 0 ) {
									app.sel_idx += (short)( app.uin_cnt / 2 );
								}
								snd_req_sub( app , KEY_DIR_8 , 1 );
							}
						}
						app.uin_cnt_copy = app.uin_cnt;
					}
					app.uin_cnt = 0;
				} else if ( app.scr_msg_wait == 5 ) {
					if ( app.scr_hensu[ 276 ] == 1 ) {
						app.scr_hensu[ 276 ] = 0;
						next_msg_set( app , 0 );
						bup_init( app );
						app.sel_idx = app.uin_cnt = app.uin_cnt_max = app.uin_cnt_copy = app.uin_sindo = 0;
						app.map_rewrite_flg = 1;
						app.cptDrw &= ~8;

						exitMessageGameWait( app );
					}
				} else if ( app.scr_msg_wait == 3 ) {
					// Read before next_msg_set runs, so the clear gets the value from the page
					// that ended.
					bool tmp_bup_not_clr = app.bup_not_clr;
					if ( app.efe_draw_flg != 0 ) {
						if ( ( app.efe_draw_flg & 128 ) == 0 ) {
							disp_efe_ctrl( app );
						} else {
							app.efe_draw_flg = 0;
						}
					} else {
						// The page ends only when no effect requests are pending and no character
						// moves, or the one left has move_aft_eve set, or an N code asked to wait;
						// N becomes mov_next_flg for the next page.
						if ( shared_data.effect_req_cnt <= app.tefe_lock_cnt ) {
							if ( app.move_chr_cnt == 0 || ( ( app.move_aft_eve != -1 && app.move_chr_cnt == 1 ) || app.mov_next_chk ) ) {
								if ( app.mov_next_chk ) {
									app.mov_next_flg = true;
									app.mov_next_chk = false;
								}
								next_msg_set( app , 0 );
							}
						}
					}
					cptDraw_clr( app , tmp_bup_not_clr );
					shared_data.sys_window_flg |= 1;
				} else if ( app.scr_msg_wait == 4 ) {
					// old_scr_msg_wait 1 stops the next terminator or line break from setting a
					// key wait again, and the state drops to 3 to wait on effects and moves.
					scr_msg_code_set( app );
					cptDraw_clr( app , app.bup_not_clr );
					app.old_scr_msg_wait = 1;
					scr_msg_clr( app );
					app.scr_msg_wait = 3;
					mes_chr_make_chk( app );
					shared_data.sys_window_flg |= 1;
				} else if ( i_r == 0 && ( app.efe_draw_flg == 0 || ( app.efe_draw_flg & 128 ) != 0 ) && ( shared_data.effect_req_cnt <= app.tefe_lock_cnt || app.gamPha == KEY_DIR_MAX ) ) {
					if ( ( app.msg_null_flg == 0 && ! app.mov_next_flg && ( ( app.joyCntPad & _KEY_DIR_SELECT ) != 0 || ( app.joyCnt & _KEY_DIR_SELECT ) != 0 ) ) || ( app.mov_next_flg && ( app.move_chr_cnt == 0 || ( app.move_aft_eve != -1 && app.move_chr_cnt == 1 ) ) ) || ( app.msg_null_flg == 1 && ( app.efe_draw_flg & 128 ) != 0 && app.efe_draw_key_wait == 0 ) ) {
						// キー入力
						if ( app.joyCntPad == 0 ) {
							app.joyCntPadCnt = 10;
						}
						if ( ( app.efe_draw_flg & 128 ) != 0 && app.efe_draw_key_wait == 0 ) {
							app.scr_msg_put_cnt = app.scr_msg_cnt_max;
						}
						app.mov_next_flg = false;
						if ( app.scr_msg_draw_chk <= 0 ) {
							if ( app.scr_msg_put_cnt < app.scr_msg_cnt_max ) {
								app.scr_msg_put_cnt = app.scr_msg_cnt_max;
								app.joy_wait = 3;
							} else {
								snd_stop( app , 1 );
								next_msg_set( app , 1 );
							}
						}
					} else {
						// Typing advances scr_msg_cnt_add per frame unless not_flip_cnt holds it;
						// sys_save[6] equal to 2 shows the whole page at once.
						if ( app.not_flip_cnt == 0 ) {
							app.scr_msg_put_cnt += app.scr_msg_cnt_add;
						}

						if ( app.scr_msg_put_cnt >= app.scr_msg_cnt_max || app.sys_save[ 6 ] == 2 ) {
							app.scr_msg_put_cnt = app.scr_msg_cnt_max;
						}
					}
				} else {
						if ( app.not_flip_cnt == 0 ) {
							app.scr_msg_put_cnt += app.scr_msg_cnt_add;
						}

						if ( app.scr_msg_put_cnt >= app.scr_msg_cnt_max || app.sys_save[ 6 ] == 2 ) {
							app.scr_msg_put_cnt = app.scr_msg_cnt_max;
						}
						// While waiting on moves from an N code, a running effect keeps advancing
						// here.
						if ( app.mov_next_flg && app.efe_draw_flg != 0 ) {
							if ( ( app.efe_draw_flg & 128 ) == 0 ) {
								disp_efe_ctrl( app );
							} else {
								app.efe_draw_flg = 0;
							}
						}
				}
			}
			i = 1;
		} else {
			// Opcode path: each operand takes two positions after the one-position opcode, and a
			// jump loads an absolute scr_idx.
			int h, l, m, o;
			int z;
			int s1, s2, s3, s4, s5;
			int st, id, siz, adr;

			z = 0;
			// メッセージがないので実行モード
			app.uin_sindo = 0;
			if ( app.scr_msg_idx == -1 && app.scr_msg_shop_msg_flg != 0 ) {
				app.scr_msg_shop_msg_flg = 0;
			}
			do {
				// Runs until an opcode sets scr_msg_idx or sets z to end the frame.
				a = get_scr_code( app , app.scr_idx++ , 0 );
				switch ( a ) {
					case 23 :			// If文
						s1 = get_scr_code( app , app.scr_idx , 1 );
						s2 = get_scr_code( app , app.scr_idx + 2 , 1 );
						// Clearing a flag is always allowed, but setting one from 230 to 399 needs
						// flg_eve_sys_set_chk on its offset, e.g. flag 250 checks 20.
						// KEY_SENSOR_INIT and 65 also go through scr_flg_set.
						if ( s2 == 0 || s1 < 230 || s1 >= 400 || flg_eve_sys_set_chk( app , s1 - 230 ) ) {
							app.scr_flg[ s1 ] = (sbyte)s2;
							if ( s1 == KEY_SENSOR_INIT || s1 == 65 ) {
								scr_flg_set( app , s1 , s2 );
							}
						}
						// Flag 1 turns the event character one step back, wrapping from 0 to 3.
						// Some flags set to 1 or 2 also record the player's facing and ride
						// position.
						if ( s1 == 1 ) {
							app.gchr_muki[ app.eve_chr_num ]--;
							if ( app.gchr_muki[ app.eve_chr_num ] < 0 ) {
								app.gchr_muki[ app.eve_chr_num ] = 3;
							}
						} else if ( s1 == KEY_SENSOR_INIT && s2 == 1 && app.scr_flg[ KEY_DIR_23 ] == 1 ) {
							app.scr_flg[ KEY_DIR_25 ] = app.gchr_muki[ app.plyIdx ];
							world_ride_pos_set( app , 0 , 2 , app.gchr_muki[ app.plyIdx ] );
						} else if ( s1 == 58 && s2 == 1 && app.scr_flg[ KEY_DIR_23 ] == 2 ) {
							app.scr_flg[ KEY_DIR_26 ] = app.gchr_muki[ app.plyIdx ];
							world_ride_pos_set( app , 1 , 2 , app.gchr_muki[ app.plyIdx ] );
						} else if ( s1 == 65 && s2 == 1 && app.scr_flg[ KEY_DIR_23 ] == 5 ) {
							app.scr_flg[ KEY_DIR_17 ] = app.gchr_muki[ app.plyIdx ];
							world_ride_pos_set( app , 2 , 2 , app.gchr_muki[ app.plyIdx ] );
						} else if ( s1 == KEY_DIR_23 && s2 == 2 && kakoi_hit_chk( app , 2 ) > 0 ) {
							app.air_ship_ofy = 0;
							app.air_ship_addy = KEY_DIR_SC_UP;
						}
						app.scr_idx += 4;
						// Any flag but KEY_DIR_22 asks for character creation when the script
						// ends.
						if ( s1 != KEY_DIR_22 ) {	// キャラ作成を要求
							app.chrMakChk = true;
						}
						break;
					case 24 :			// Set文
						s1 = get_scr_code( app , app.scr_idx , 1 );	// 変更先
						s2 = get_scr_code( app , app.scr_idx + 2 , 1 );	// 変更する値
						// 会話終了時の外部判定
						if ( s1 == 3998 ) {
							code_analytics_value = s2;
							s1 = -1;
						} else if ( s1 == 3999 ) {
							if ( code_analytics_value == 0 ) {
								code_analytics_value = 1;	// 未設定はデフォルト値は 1 とする
							}
							analytics_send_idx( app , s2 , code_analytics_value );
							code_analytics_value = 0;
							s1 = -1;
						} else if ( s1 == 3996 ) {
							code_trophy_num = s2;
							s1 = -1;
						} else if ( s1 == 3997 ) {
							scr_trophy_set( app , code_trophy_num , s2 );
							s1 = -1;
						} else if ( s1 == KEY_DIR_SC_UP ) {	// 乱数系はここ
							// Random value: 3 gives 0 to scr_hensu[298], 14 gives 30000 plus
							// makParDat[0], 2 is kept, anything else becomes 0.
							if ( s2 == 3 ) {
								s2 = srnd( app ) % ( app.scr_hensu[ 298 ] + 1 );	// 0 から 現在のエリア最大値 の乱数
							} else if ( s2 == 14 ) {
								s2 = (int)( 30000 + app.makParDat[ 0 ] );
							} else if ( s2 != 2 ) {
								s2 = 0;	// 不正な値は 0 にしておく
							}
						}
						if ( s1 >= 0 ) {
							app.scr_hensu[ s1 ] = (short)s2;
						}
						// Variable 278 runs the event check: 0 resets 275 to 9999 and sets the map
						// event's flag if allowed, 1 runs the full check, 2 reruns the stored
						// event.
						if ( s1 == 278 ) {
							if ( s2 == 0 ) {
								n = 9999;
								app.scr_hensu[ 275 ] = (short)n;
								eve_msg_go_chk_sub( app , (short)n );

								if ( n == 9999 ) {
									o = 230 + app.map_msg_eve;
									if ( o < 2000 && flg_eve_sys_set_chk( app , o - 230 ) ) {
										app.scr_flg[ o ] = 1;
									}
								}
							} else if ( s2 == 1 ) {
								eve_msg_go_chk( app );
							} else if ( s2 == 2 ) {
								eve_msg_go_chk_sub( app , app.scr_hensu[ 275 ] );
							}
						} else if ( s1 == 275 && s2 == 9998 ) {
							app.scr_hensu[ 275 ] = chk_event( app , 0 , app.scr_hensu[ 1090 ] );
						} else if ( s1 == 301 ) {
							shop_menu_make( app , app.scr_hensu[ 301 ] , app.makParDat[ 0 ] );
						}
						app.scr_idx += 4;
						app.chrMakChk = true;
						break;
					case 25 :		// Flag判定
						s1 = get_scr_code( app , app.scr_idx , 1 );	// Flag番号目
						s2 = get_scr_code( app , app.scr_idx + 2 , 1 );	// Flagの値
						s3 = get_scr_code( app , app.scr_idx + 4 , 2 );
						// Jumps to s3 when the flag equals s2, otherwise skips the three operands.
						if ( app.scr_flg[ s1 ] == s2 ) {
							app.scr_idx = s3;
						} else {
							app.scr_idx += 6;
						}
						break;
					case 26 :		// Flag判定2
						s1 = get_scr_code( app , app.scr_idx , 1 );	// Flag番号
						s2 = get_scr_code( app , app.scr_idx + 2 , 1 );	// Flagの値
						s3 = get_scr_code( app , app.scr_idx + 4 , 1 );	// フラグの種類
						s4 = get_scr_code( app , app.scr_idx + 6 , 2 );
						if ( chk_hensu( app , s2 , s3 , s1 ) != 0)
						{
							app.scr_idx = s4;
						} else {
							app.scr_idx += 8;
						}
						break;
					case 27 :		// 変数に変数を代入
					case 28 :
						s1 = get_scr_code( app , app.scr_idx , 2 );	// スクリプト値
						s2 = get_scr_code( app , app.scr_idx + 2 , 1 );	// 設定値
						// The source is read from scr_flg when the opcode equals KEY_DIR_13,
						// otherwise from scr_hensu.
						if ( a == KEY_DIR_13 ) {
							s2 = app.scr_flg[ s2 ];
						} else {
							s2 = app.scr_hensu[ s2 ];
						}
						set_scr_work( app , s1 , s2 );
						app.scr_idx += 4;
						break;
					case 22 :
					case 37 :
						app.joy_wait = 3;
						s1 = get_scr_code( app , app.scr_idx , ((a == KEY_DIR_8)?2:1) );
						// A value above 65535 left by opcode 38 in scr_work32 replaces the operand
						// once, then is cleared.
						if ( app.scr_work32 != 0 ) {
							s2 = app.scr_work32;
							app.scr_work32 = 0;
						} else {
							s2 = get_scr_code( app , app.scr_idx + 2 , 1 );
						}

						app.scr_msg_idx = chk_scr_msg( app , s1 , s2 );
						if ( app.scr_msg_idx != -1 ) {
							scr_msg_clr( app );
						}
						app.scr_idx += 4;
						break;
					case 21 :
					case 32 :
						s2 = get_scr_code( app , app.scr_idx + 2 , (a == KEY_DIR_7)?1:2 );	// 数値
						s1 = get_scr_code( app , app.scr_idx , 2 );				// 変数
						set_scr_work( app , s1 , s2 );
						app.scr_idx += 4;
						break;
					case 9 :
						s1 = get_scr_code( app , app.scr_idx , 1 );
						s2 = get_scr_code( app , app.scr_idx + 2 , 1 );
						// Opcodes 9 to 14 compare two operands for ==, !=, <, >, <= and >=, jump
						// to the third on success, and otherwise skip six positions.
						if ( s1 == s2 ) {
							app.scr_idx = get_scr_code( app , app.scr_idx + 4 , 2 );
						} else {
							app.scr_idx += 6;
						}
						break;
					case 10 :
						s1 = get_scr_code( app , app.scr_idx , 1 );
						s2 = get_scr_code( app , app.scr_idx + 2 , 1 );
						if ( s1 != s2 ) {
							app.scr_idx = get_scr_code( app , app.scr_idx + 4 , 2 );
						} else {
							app.scr_idx += 6;
						}
						break;
					case 11 :		// よりも小さい場合
						s1 = get_scr_code( app , app.scr_idx , 1 );
						s2 = get_scr_code( app , app.scr_idx + 2 , 1 );
						if ( s1 < s2 ) {
							app.scr_idx = get_scr_code( app , app.scr_idx + 4 , 2 );
						} else {
							app.scr_idx += 6;
						}
						break;
					case 12 :		// よりも大きい場合
						s1 = get_scr_code( app , app.scr_idx , 1 );
						s2 = get_scr_code( app , app.scr_idx + 2 , 1 );
						if ( s1 > s2 ) {
							app.scr_idx = get_scr_code( app , app.scr_idx + 4 , 2 );
						} else {
							app.scr_idx += 6;
						}
						break;
					case 13 :
						s1 = get_scr_code( app , app.scr_idx , 1 );
						s2 = get_scr_code( app , app.scr_idx + 2 , 1 );
						if ( s1 <= s2 ) {
							app.scr_idx = get_scr_code( app , app.scr_idx + 4 , 2 );
						} else {
							app.scr_idx += 6;
						}
						break;
					case 14 :
						s1 = get_scr_code( app , app.scr_idx , 1 );
						s2 = get_scr_code( app , app.scr_idx + 2 , 1 );
						if ( s1 >= s2 ) {
							app.scr_idx = get_scr_code( app , app.scr_idx + 4 , 2 );
						} else {
							app.scr_idx += 6;
						}
						break;
					case 15:
					case 16:
					case 17:
					case 18:
					case 19: {
						s1 = get_scr_code( app , app.scr_idx , 1 );
						// The same operand read in mode 2 names where the result goes. Division
						// and modulo by zero give 0: 7/2 gives 3, 7/0 gives 0.
						int s1_warp = get_scr_code( app , app.scr_idx , 2 );
						s2 = get_scr_code( app , app.scr_idx + 2 , 1 );
						switch ( a ) {
							case 15:
								s1 += s2;
								break;
							case 16:
								s1 -= s2;
								break;
							case 17:
								s1 *= s2;
								break;
							case 18:
								if ( s2 == 0 ) {
									s1 = 0;
								} else {
									s1 /= s2;
								}
								break;
							case 19:
								if ( s2 == 0 ) {
									s1 = 0;
								} else {
									s1 %= s2;
								}
								break;
						}
						set_scr_work(app, s1_warp, s1);
						app.scr_idx += 4;
					} break;
					case 255 :			// (noop)
						app.scr_idx += 2;
						break;
					case 0:
						// End of script: a pending character creation runs once for scr_hensu[1],
						// then the frame ends.
						if ( app.chrMakChk && app.scr_hensu[ 1 ] != 0 ) {
							if ( scr_action_chk( app , app.scr_hensu[ 1 ] , tbl_make_base[ 0 ] , tbl_make_makFlg[ 0 ] ) >= 0 ) {
								char_make_ctrl( app );
							}
							app.chrMakChk = false;
						}
						z = 1;
						break;
					case 4:
						// Table jump: the flag read at m picks an entry, so a value of 3 loads the
						// address stored at n+6.
						n = get_scr_code( app , app.scr_idx , 2 );
						m = get_scr_code( app , app.scr_idx + 2 , 2 );	// 飛び先フラグ
						o = get_scr_code( app , m , 1 );
						n += o * 2;
						app.scr_idx = get_scr_code( app , n , 2 );
						break;
					case 1:			// 共通イベント
						app.scr_idx = get_scr_code( app , app.scr_idx , 2 );
						break;
					case 35:
						// Call with at most seven return addresses; it returns to just past its
						// two operands.
						if ( app.ret_cnt < 7 ) {
							n = get_scr_code( app , app.scr_idx , 2 );
							m = get_scr_code( app , app.scr_idx + 2 , 2 );	// 飛び先フラグ
							o = get_scr_code( app , m , 1 );
							n += o * 2;
							app.ret_idx[ app.ret_cnt ] = app.scr_idx + 4;
							app.ret_cnt++;
							app.scr_idx = get_scr_code( app , n , 2 );
						}
						break;
					case 29:
					case 30:
						if ( app.ret_cnt < 7 ) {
							app.ret_idx[ app.ret_cnt ] = app.scr_idx + 2;
							app.ret_cnt++;
							app.scr_idx = get_scr_code( app , app.scr_idx , ( a == KEY_DIR_15 ? 2 : 1 ) );
						}
						break;
					case 31:			// 戻り先に飛ぶ
						// An empty return stack leaves scr_idx where it is.
						if ( app.ret_cnt > 0 ) {
							app.ret_cnt--;
							app.scr_idx = app.ret_idx[ app.ret_cnt ];
						}
						break;
					case 2:			// メッセージを出す（飛び先のみ）
						app.joy_wait = 3;
						app.scr_msg_idx = get_scr_code( app , app.scr_idx , 2 );
						app.scr_idx += 2;
						scr_msg_clr( app );
						break;
					case 3:
						s1 = get_scr_code( app , app.scr_idx , 1 );
						// A zero operand is stored as 1.
						if ( s1 == 0 ) {
							s2 = 1;
						} else {
							s2 = s1;
						}
						s3 = get_scr_code( app , app.scr_idx + 2 , 2 );
						if ( s3 >= 0 ) {
							set_scr_work( app , s3 , s2 );
						}
						app.scr_idx += 4;
						break;
					case 6:
					case 7:
					case 8:
						s1 = get_scr_code( app , app.scr_idx , 2 );
						app.scr_idx += 2;
						// Opcodes 6 to 8 use table row a-6. On a match, 6 makes characters, 7 sets
						// the scene type and ends the frame when characters are made for types 4
						// or KEY_DIR_8, and 8 starts the message whose address follows.
						l = tbl_make_base[ a - 6 ];
						s2 = scr_action_chk( app , s1 , l , tbl_make_makFlg[ a - 6 ] );
						if ( s2 >= 0 ) {
							s2++;
							switch ( a ) {
								case 6:
									char_make_ctrl( app );
									break;
								case 7:
									app.scr_hensu[ 3 ] = (short)get_byte_code( app , s2 );
									if ( app.gchr_flg[ app.plyIdx ] == 0 ) {
										if ( app.scr_hensu[ 3 ] == 4 || app.scr_hensu[ 3 ] == KEY_DIR_8 ) {
											char_make_ctrl( app );
											z = 1;
										}
									}
									break;
								case 8:
									app.scr_msg_idx = get_scr_code( app , s2 , 2 );
									break;
							}
						}
						break;
					case 33:
						worp_chr_clr( app );
						GSYS.route_ctrl_init( 1 );
						zoom_tx = zoom_ty = -1;
						// A player with 0 HP stops the warp here, after the warp state has been
						// reset.
						if ( app.gchr_hp[ app.plyIdx ] == 0 ) {
							break;
						}
						efe_wait_set( app , 1 );
						s1 = get_scr_code( app , app.scr_idx , 1 );
						app.worpPosX = -1;
						if ( s1 == 99 ) {
							app.worpFlg = 1;
						} else {
							app.worpFlg = 2;
						}
						// makParCnt selects the warp form. One value is a map, and 192 to 196 set
						// scr_hensu[6] to 3 instead. Four or more give x, y, facing and map, three
						// warp at once on this map, and none builds the map as
						// (scr_hensu[299]<<2)+scr_hensu[300], e.g. 2 and 1 give 9.
						if ( app.makParCnt == 1 ) {
							switch ( app.makParDat[ 0 ] ) {
								case 192:
								case 193:
								case 194:
								case 195:
								case 196:
									app.scr_hensu[ 6 ] = 3;
									break;
								default:
									app.worpMap = app.makParDat[ 0 ];
									app.scr_hensu[ 6 ] = 6;
									break;
							}
						} else if ( app.makParCnt > 3 ) {
							app.worpPosX = app.makParDat[ 0 ];
							app.worpPosY = app.makParDat[ 1 ];
							app.worpMuki = (sbyte)app.makParDat[ 2 ];
							app.worpMap = app.makParDat[ 3 ];
							app.scr_hensu[ 6 ] = 6;
						} else if ( app.makParCnt == 3 ) {
							chara_worp( app , (short)app.makParDat[ 0 ] , (short)app.makParDat[ 1 ] , (sbyte)app.makParDat[ 2 ] );
							if ( app.scr_tobi_flg != 0 ) {
								app.scr_tobi_flg = 2;
							}
							if ( app.map_name_floor_flg >= 0 ) {
								app.map_name_idx = -1;
								app.map_name_cancel = 0;
								map_name_chk( app , app.scr_hensu[ 260 ] );
							}
						} else if ( app.makParCnt == 0 ) {
							app.worpMap = ( app.scr_hensu[ 299 ] << 2 ) + app.scr_hensu[ 300 ];
							app.scr_hensu[ 6 ] = 6;
						}
						app.scr_idx += 2;
						break;
					case 34:
						s1 = get_scr_code( app , app.scr_idx , 2 );
						// Until chr_mov_ctrl reports done, scr_idx steps back onto the opcode and
						// the frame ends, so the move is retried next frame.
						if ( chr_mov_ctrl( app , s1 ) ) {
							app.scr_idx += 2;
						} else {
							app.scr_idx--;
							z = 1;
						}
						break;
					case 36:
						s1 = get_scr_code( app , app.scr_idx , 1 );
						s2 = get_scr_code( app , app.scr_idx + 2 , 1 );
						app.item_chk_cnt = get_scr_code( app , app.scr_idx + 4 , 1 );
						// 65535 skips the check; otherwise the item_chk result goes to scr_flg[1].
						if ( s1 != 65535 ) {
							app.scr_flg[ 1 ] = (sbyte)item_chk( app , s1 , s2 );
						}
						app.scr_idx += 6;
						break;
					case 38:
						s1 = get_scr_code( app , app.scr_idx , 1 );
						if ( s1 == 6666 ) {
							s1 = get_scr_code( app , app.scr_idx , 2 );
							// Packs the two bytes of scr_hensu[288] in decimal: 0x0305 gives
							// 20000+3000+5 = 23005.
							s2 = ( 20000 + ( ( app.scr_hensu[ 288 ] >> 8 ) & 255 ) * 1000 + ( app.scr_hensu[ 288 ] & 255 ) );
							set_scr_work( app , s1 , s2 );
							app.scr_idx += 2;
						} else {
							s1 = get_scr_code( app , app.scr_idx , 2 );
							s2 = app.scr_hensu[10];
							if( s2 == 200 ) {
								s2 = 0;
							}
							s3 = 1;
							// With four or more parameters, flag makParDat[2] gates the value: it
							// must be 0 when makParDat[3] is 0, and 1, 2 or 4 otherwise. A gated
							// value becomes 8888.
							if ( app.makParCnt >= 4 ) {
								if ( app.makParDat[ 3 ] == 0 ) {
									if ( app.scr_flg[ app.makParDat[ 2 ] ] != 0 ) {
										s3 = 0;
									}
								}
								else if ( app.scr_flg[ app.makParDat[ 2 ] ] != 1 && app.scr_flg[ app.makParDat[ 2 ] ] != 2 && app.scr_flg[ app.makParDat[ 2 ] ] != 4 ) {
									s3 = 0;
								}
							}
							if ( s3 != 0 ) {
								// With three parameters, 1, 2 and 345 give 30000+10000+200+45 =
								// 40245. Results above 65535, such as from a first parameter of 4,
								// go through scr_work32 to the next message opcode.
								if ( app.makParCnt >= 3 ) {
									s2 = app.makParDat[ 2 ] % 100; 
									s2 += (int)( 30000 + app.makParDat[ 0 ] * 10000 + app.makParDat[ 1 ] * 100 );
								} else {
									if ( app.makParCnt >= 2 ) {
										s2 = app.makParDat[ 1 ];
									}
									s2 %= 1000;
									if ( app.makParCnt >= 1 ) {
										s2 += app.makParDat[ 0 ] * 1000;
									}
								}
							} else {
								s2 = 8888;
							}
							app.scr_work32 = 0;
							if ( s2 > 65535 ) {
								app.scr_work32 = s2;
							}
							else {
								set_scr_work( app , s1 , s2 );
							}
							app.scr_idx += 2;
							break;
						}
						break;
					case 39:			// 宝箱獲得
						s1 = get_scr_code( app , app.scr_idx , 2 );
						if ( app.chkChrHit >= 0 ) {
							st = 0;
							id = -1;
							// Each chest holds a triple of kind, address and count at chkChrHit*3.
							// When scr_flg[3] is 99, the open sound, open bit and result write are
							// skipped.
							siz = app.makParDat[ app.chkChrHit * 3 + 0 ] & 255;
							adr = app.makParDat[ app.chkChrHit * 3 + 1 ] & 255;
							g = app.makParDat[ app.chkChrHit * 3 + 2 ] & 255;
							if ( app.scr_flg[ 3 ] == 99 ) {
								st = 1;
							}
							if ( siz == 5 ) {	// ゴールド
								// Gold adds count times address, e.g. 25*10 = 250. The sum is
								// stored only up to 99999999; scr_flg[2] gives 1 for stored and 2
								// for over the cap.
								g = ( g * adr );
								s2 = sint_get( app , app.scr_hensu , 308 );
								s2 += g;
								if ( s2 <= 99999999 ) {
									sint_set( app , app.scr_hensu , 308 , s2 );
									app.scr_flg[ 2 ] = 1;
								} else {
									app.scr_flg[ 2 ] = 2;
								}

								app.item_col_idx2 = -1;
								app.item_col_idx = 10;
								app.code_put_work_str[ 0 ] = g + " GOLD";
								app.code_put_work[ 0 ] = 1;
							} else if ( siz == 1 || ( siz >= 9 && siz <= KEY_DIR_SC_DN ) ) {
								// 武器防具
								for ( c = 0 ; c < app.tbox_wep_param.Length ; c++ ) {
									app.tbox_wep_param[ c ] = 0;
								}
								s2 = 0;
								// Extra parameters fill tbox_wep_param from index 1, and every
								// pair after the fourth picks a colour, e.g. makParCnt 6 gives
								// col_idx_tbl[1].
								if ( app.makParCnt > 3 ) {
									for ( c = 3 ; c < app.makParCnt ; c++ ) {
										app.tbox_wep_param[ 1 + c - 3 ] = (short)( app.makParDat[ app.chkChrHit * 3 + c ] & 255 );
									}
									app.tbox_wep_param[ 0 ] = 1;
									if ( app.makParCnt > 4 ) {
										s2 = ( app.makParCnt - 4 ) / 2;
									}
								}
								id = item_base_tbl[ siz ] + adr;
								app.item_col_idx2 = item_icon_ptn_get( app , id );
								app.item_col_idx = col_idx_tbl[ s2 ];
								item_chk( app , id , 2 );
								app.code_put_work_str[ 0 ] = get_wep_name_code( app , id , app.tbox_wep_param[ 1 ] , s2 , 1 );
								app.code_put_work[ 0 ] = g;
							} else {
								// 通常アイテム
								id = item_base_tbl[ siz ] + adr;
								app.item_col_idx2 = item_icon_ptn_get( app , id );
								app.item_col_idx = 10 + siz;
								app.item_chk_cnt = g;
								item_chk( app , id , 3 );
								app.code_put_work_str[ 0 ] = item_nam_tbl[ id ];
								app.code_put_work[ 0 ] = g;
							}
							app.scr_hensu[ 318 ] = (short)app.code_put_work[ 0 ];
							app.scr_flg[ 3 ] = (sbyte)siz;
							if ( st == 0 ) {
								snd_req_sub( app , 11 , 3 );
								n = app.eve_chr_num;
								h = get_map_item_num( app , app.scr_hensu[ 299 ] , app.scr_hensu[ 300 ] );
								// The open bit is the chest's place among the map's chests plus
								// the map's base index, set only while it stays under
								// USER_KEY_BUTTON_MAX and within the map's chest count.
								m = n - app.tboxIdx + h;
								l = get_map_item_cnt( app , app.scr_hensu[ 299 ] , app.scr_hensu[ 300 ] );
								if ( m < USER_KEY_BUTTON_MAX && l > 0 && ( n - app.tboxIdx ) < l ) {
									sint_bit_set2( app , app.scr_hensu , tbx_hensu_idx_tbl[ app.scr_hensu[ 299 ] ] , m + 1 , 1 );
									Update_Counter( app , 1105 , 1 );
									tbx_open_set( app , n );
									mini_map_point_set( app , app.gchr_x[ n ] , app.gchr_y[ n ] , app.gchr_atr_size_x[ n ] , app.gchr_atr_size_y[ n ] , -1 );
								}
							}
							app.scr_tbox_msg_flg = 1;
							if ( st == 0 ) {
								s2 = id;
								set_scr_work( app , s1 , s2 );
							}
						}
						app.scr_idx += 2;
						break;
					case 40:
						s1 = get_scr_code( app , app.scr_idx , 2 );
						n = get_scr_code( app , app.scr_idx + 2 , 2 );
						m = get_scr_code( app , app.scr_idx + 4 , 2 );	// 飛び先フラグ
						// The flag read at m picks one of the table's values, which is stored
						// instead of jumped to.
						o = get_scr_code( app , m , 1 );
						n += o * 2;
						s2 = get_scr_code( app , n , 2 );
						set_scr_work( app , s1 , s2 );
						app.scr_idx += 6;
						break;
					case 41:
						s2 = get_scr_code( app , app.scr_idx , 1 );
						// Copies parameter s2 only if that many parameters exist.
						if ( app.makParCnt > s2 ) {
							s1 = get_scr_code( app , app.scr_idx + 2 , 2 );
							set_scr_work( app , s1 , app.makParDat[ s2 ] );
						}
						app.scr_idx += 4;
						break;
					case 42:		// イベント絵効果
						s1 = get_scr_code( app , app.scr_idx , 1 );
						// The first pass starts the effect and the later passes poll it, stepping
						// back onto the opcode to end the frame each time, until disp_efe_ctrl
						// returns true and the five operands are skipped.
						if ( app.efe_draw_flg == 0 ) {
							s2 = get_scr_code( app , app.scr_idx + 2 , 1 );
							s3 = get_scr_code( app , app.scr_idx + 4 , 1 );
							s4 = get_scr_code( app , app.scr_idx + 6 , 1 );
							s5 = get_scr_code( app , app.scr_idx + 8 , 1 );
							efe_set( app , s1 , s2 , s3 , s4 , s5 );
							app.scr_idx--;
							z = 1;
						} else {
							if ( disp_efe_ctrl( app ) == true ) {
								app.scr_idx += 10;
								app.efe_draw_flg = 0;
							} else {
								app.scr_idx--;
								z = 1;
							}
						}
						break;
					case 45:			// サウンド演出
						s1 = get_scr_code( app , app.scr_idx , 1 );
						// 5555 takes the sound from makParDat[0]'s low byte, and only numbers
						// below KEY_DIR_28 are played.
						if ( s1 == 5555 ) {
							s1 = (app.makParDat[ 0 ] & 255);
						}
						if ( s1 < KEY_DIR_28 ) {
							snd_req_sub( app , s1, 1 );
						}
						app.scr_idx += 2;
						break;
					case 43:			// バックグラウンドミュージック演出
						s1 = get_scr_code( app , app.scr_idx , 1 );
						// 9997 keeps the last song number, 9996 plays it again, 9999 stops the
						// music, 9998 restores the map music, and any other value is played.
						if ( s1 == 9996 ) {
							bgm_req( app , scr_snd_memo );
						} else if ( s1 == 9997 ) {
							scr_snd_memo = Slb.SndDrv.last_snd_no;
						} else if ( s1 == 9999 ) {
							snd_stop( app , 0 );
						} else if ( s1 == 9998 ) {
							map_bgm_req_set( app );
						} else {
							bgm_req( app , s1 );
						}
						app.scr_idx += 2;
						break;
					case 44:
						app.scr_idx += 2;
						break;
					case 46:
						s1 = get_scr_code( app , app.scr_idx , 1 );	// 特殊関数ID
						s2 = get_scr_code( app , app.scr_idx + 2 , 2 );	// スクリプト値

						// A negative operand skips the call.
						if ( s2 >= 0 ) {
							switch ( s1 ) {
								case 0:
									make_eve_field_map_tbl( app , s2 );
									break;
								case 1:
									makeItemNumTbxTbl( app );
									break;
							}
						}
						app.scr_idx += 4;
						break;
				}
			} while ( app.scr_msg_idx == -1 && z == 0 );
			// Cleared after every opcode pass, whatever ended it.
			app.scr_flg[ KEY_DIR_21 ] = 0;
		}
		return( i );
	}
}
