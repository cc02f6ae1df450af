/*
 * Game-logic helpers that share all their state through the GameLib object passed to every method.
 * Script numbers are parsed from text into GameLib fields such as msg_num, str_num_idx and
 * str_end_cod, which callers read after the call. Offsets into the byte-code stream build event
 * characters, warp points, main characters and sub-objects. char_make_ctrl goes on to the warp,
 * main-character and sub-object builders only when at least one event-character slot exists.
 * Scripted movement runs as a state machine: chr_mov_ctrl reads commands, and chr_mov_code_get
 * tells it when a step is done. Event start, input lock, warp and message-slot checks all read and
 * write the same scr_flg and scr_hensu tables.
 */
using System;
using System.Diagnostics;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

using Debug = UnityEngine.Debug;

public partial class gameSystem
{
	private int[]	col_tbl								= {0xFFFFFF, 0xFFFFFF, 0xFF0000};	// placeholder: text colour 0 (%C0, the weapon names' colour) white, 2 (the damage floor's flash, efe_set bg 2) red; the others unknown
	private int[]	flg_eve_sys_set_cancel_tbl			= {};
	// 値のランダムセット
	private void flg_hen_rnd_set(GameLib app, int typ, int ridx, int rmax, int rnot)
	{
		// Does nothing when the index is out of range: typ 0 writes scr_flg and needs an index
		// under 2000, any other typ writes scr_hensu and needs one under 6000.
		int rnd;
		int err = 0;
		if (typ == 0) {
			if (ridx < 0 || ridx >= 2000) {
				err = 1;
			}
		} else {
			if (ridx < 0 || ridx >= 6000) {
				err = 1;
			}
		}
		if (err == 0) {
			// Clamped to at least 1 so the modulo below never divides by zero.
			if (rmax <= 0) {
				rmax = 1;
			}
			// With rmax 1 the only possible draw is 0, so excluding 0 would loop forever; -1 can
			// never be drawn.
			if (rmax == 1 && (rnot == 0 || rnot == -2)) {
				rnot = -1;
			}
			// -2 means "exclude the value already stored". For a flag, the sbyte cast and the 0xFF
			// mask give 0..255. For a variable, the UInt16 cast gives 0..65535, so a stored -1
			// becomes 65535.
			if (rnot == -2) {
				if (typ == 0) {
					rnot = (SByte)(app.scr_flg[ridx]) & 0xFF;
				} else {
					rnot = (UInt16)(app.scr_hensu[ridx]);
				}
			}
			// Redraws until the result differs from rnot. For example, rmax 4 with rnot 2 can only
			// store 0, 1 or 3.
			do {
				rnd = srnd(app) % rmax;
			} while (rnd == rnot);
			if (typ == 0) {
				app.scr_flg[ridx] = (SByte)rnd;
			} else {
				app.scr_hensu[ridx] = (Int16)rnd;
			}
		}
	}

	// track : 0=BGM,1=SE0,2=SE1
	private void scr_snd_req(GameLib app, int track, int num)
	{
		// On track 0, code 99 saves the current BGM number in bk_bgm before stopping, and code 98
		// replays that saved number; any other code requests that BGM directly.
		if (track == 0) {
			if (num == 99) {
				app.bk_bgm = shared_data.bgm_no;
				bgm_stop(app);
			} else if (num == 98) {
				bgm_req(app, app.bk_bgm);
			} else {
				bgm_req(app, num);
				if (app.gamPha == 10) {
					app.scr_hensu[259] = 99;		// 音楽テスト専用
				}
			}
		} else if (track == 1) {
			// Track 1 passes channel value 1 to snd_req_sub; every track other than 0 or 1 passes
			// 3.
			snd_req_sub(app, num, 1);
		} else {
			snd_req_sub(app, num, 3);
		}
	}

	private void hen_calc_chk(GameLib app, int idx)
	{
		// Only index 289 is special. It is refilled from srnd only when scr_hensu[257] holds a
		// nonzero bound. The bound is then cleared, so each bound serves one draw: 257 = 6 gives
		// 289 the remainder of srnd divided by 6.
		switch (idx) {
		case 289:		/* 289 乱数（乱数が257以下）   */
			if (app.scr_hensu[257] != 0) {
				app.scr_hensu[289] = (short)(srnd(app) % app.scr_hensu[257]);
				app.scr_hensu[257] = 0;
			}
			break;
		default:
			break;
		}
	}
	
	/// <summary>
	/// Parses "name=num,num,...term" from idx. Text before the first '=' goes to msg_cmd_str, and a
	/// second '=' returns at once. Each number ends at a character found in end: a ',' keeps
	/// parsing, any other terminator returns. Example: "abc=12,0x1F;" with end ",;" gives
	/// msg_cmd_str "abc", msg_num {12, 31}, msg_num_cnt 2, str_end_cod ';', str_num_idx 12.
	/// </summary>
	private void msg_cmd_get(GameLib app, string str, int idx, string end)
	{
		string lbuf;
		int res;
		int res2;
		int i;
		int j;
		int len;
		int lenj;
		char ch;
		char ch2;
		char type = (char)0;

		int ofs = idx;

		// Reset first, so a zero str_end_cod after the call means no terminator was found.
		app.str_end_cod = (char)0;
		app.msg_num_cnt = 0;
		len = str.Length;
		var str2 = str;
		for (; idx < len; idx++) {
			ch = str2[idx];
			if (ch == '=') {
			    if (type == (char)0) {
			        app.msg_cmd_str = str.Substring(ofs, (idx - ofs));
			        ofs = idx + 1;
			        type = (char)1;
			    } else {
			        return;
			    }
			}
			lenj = end.Length;
			for (j = 0; j < lenj; j++) {
				if (ch == end[j]) {
				    lbuf = str.Substring(ofs, 2);
				    // The hex loop also reads the "0x" prefix. '0' and 'x' both count as digit 0,
				    // so they add nothing: "0x1F" gives 0,0,1,15, which is 31.
				    if (lbuf == "0x") {
                        res = 0;
                        for (i = ofs; i < idx; i++) {
                            ch2 = str2[i];
                            res2 = 0;
                            if (ch2 >= '0' && ch2 <= '9') {
                                res2 = ch2 - '0';
                            } else if (ch2 >= 'A' && ch2 <= 'F') {
                                res2 = ch2 - 'A' + 10;
                            } else if (ch2 >= 'a' && ch2 <= 'f') {
                                res2 = ch2 - 'a' + 10;
                            }
                            res *= 16;
                            res += res2;
                        }
                    } else {
                        try {
                            // Empty or non-numeric text gives 0 instead of an exception.
                            res = int.Parse(str.Substring(ofs, (idx - ofs)));
                        } catch (Exception ) {
                            res = 0;
                        }
                    }
					// Points just past the terminator, so the caller can resume parsing from
					// there.
					app.str_num_idx = idx + 1;
					app.str_end_cod = ch;
					app.msg_num[app.msg_num_cnt] = res;
					app.msg_num_cnt++;
					if (ch == ',') {
						ofs = idx + 1;
					} else {
						return;
					}
				}
			}
		}
	}

	// 指定文字列中の指定インデックス位置の数値を返す
	private int str_num_get(GameLib app, string str, int idx, string end)
	{
		// Returns one number that starts at idx and ends at a character in end. A leading '+' is
		// skipped, and a leading apostrophe or "0x" selects base 16. Returns 0 with str_end_cod 0
		// when no terminator is found.
		string lbuf;
		int res;
		int rsz;
		int i;
		int j;
		int len;
		int lenj;
		int rz;
		char ch;
		char ch2;
		string sp = string.Empty;

		len = str.Length;
		lenj = end.Length;

		if (idx < len) {
		    if (str[idx] == '+') {
		        idx++;
		    }
		}
		
		int ofs = idx;
		app.str_end_cod = (char)0;
		rsz = 0;
		// Defaults: no fraction, base 10. The caller reads these fields after the call.
		app.str_num_dec = 0;
		app.str_num_car = 10;
		
		if (idx < len) {
		    // The apostrophe is still inside the range that starts at ofs. It reads as digit 0 in
		    // the hex loop, so "'1F" gives 31.
		    if (str[idx] == '\'') {
                app.str_num_car = 16;
                idx++;
            }
		}

		sp = str;
		for (; idx < len; idx++) {
			ch = sp[idx];
			for (j = 0; j < lenj; j++) {
				// A '.' also ends the integer part. The parsed value is kept in rsz, and parsing
				// restarts after the dot.
				if (ch == end[j] || ch == '.') {
				    lbuf = str.Substring(ofs, 2);
				    if (lbuf == "0x" || app.str_num_car == 16) {
				        app.str_num_car = 16;
                        res = 0;
                        for (i = ofs; i < idx; i++) {
                            ch2 = sp[i];
                            rz = 0;
                            if (ch2 >= '0' && ch2 <= '9') {
                                rz = ch2 - '0';
                            } else if (ch2 >= 'A' && ch2 <= 'F') {
                                rz = ch2 - 'A' + 10;
                            } else if (ch2 >= 'a' && ch2 <= 'f') {
                                rz = ch2 - 'a' + 10;
                            }
                            res *= 16;
                            res += rz;
                        }
                    } else {
                        try {
                            res = int.Parse(str.Substring(ofs, (idx - ofs)));
                        } catch (Exception ) {
                            res = 0;
                        }
                    }
					if (ch == '.') {
						rsz = res;
						ofs = idx + 1;
						app.str_num_dec = 1;
						// 計算
						break;
					} else {
						// After a dot, str_num_dec gets the fraction digits and str_num_car gets
						// the base raised to the number of those digits. The integer part is
						// returned. Trace of "1.25;": returns 1, str_num_dec 25, str_num_car 100,
						// meaning 1 + 25/100.
						if (app.str_num_dec != 0) {
							app.str_num_dec = res;
							res = rsz;
							rsz = app.str_num_car;
							for (i = ofs+1; i < idx; i++) {
								rsz *= app.str_num_car;
							}
							app.str_num_car = rsz;
						}
					}
					app.str_num_idx = idx + 1;
					app.str_end_cod = ch;
					return res;
				}
			}
		}
		return 0;
	}

	// 表示コードを取得してコード文字列描画
	private void code_string_draw(GameLib app, String str, int x, int y, int col, int cen, int bold)
	{
		int dsz = 4;

		// Wait state 4 draws nothing and records nothing.
		if (app.scr_msg_wait == 4) {
			return;
		}
		// keep_msg_line works as a cursor over the text already stored for this message slot. A
		// piece is appended only when the cursor has reached the end of the stored text, and the
		// cursor always moves on by the piece's length. Shop messages and wait state 2 are not
		// recorded.
		if (app.scr_msg_shop_msg_flg == 0 && app.scr_msg_wait != 2 && app.scr_keep_msg_idx2 < app.now_scr_msg.GetLength(0)) {
			if (app.scr_keep_msg_line[app.scr_keep_msg_idx2] >= app.now_scr_msg[app.scr_keep_msg_idx2].Length) {
				app.now_scr_msg[app.scr_keep_msg_idx2] += str;
			}
			app.scr_keep_msg_line[app.scr_keep_msg_idx2] += str.Length;
		}

		// While a voice request is active, default color 0 is replaced with palette entry
		// KEY_DIR_1.
		if (app.scr_voice_req_flg != 0 && col == 0) {
			col = KEY_DIR_1;
		}

		if (app.scr_msg_wait == 2 && col == 0) {
			__setColor(app, 0xffffff);
		} else {
			// A color index outside col_tbl raises an exception and falls back to entry 0.
			try {
				__setColor(app, col_tbl[col]);
			} catch (Exception ) {
				__setColor(app, col_tbl[0]);
			}
		}
		if (bold == 0) {
			if (cen != 0) {
				drawStringCenter(str, x, y);
			} else {
				_drawString(str, x, y);
			}
		} else if (bold == 2 || bold == 3 || bold == 4 || bold == 5 || bold == 6) {
			if (bold == 2) {
				__setColor(app, 0xffff00);
				setShadowColor(app, 0x000000);
				dsz = 8;
			} else if (bold == 5) {
				__setColor(app, 0xffff00);
			}
			if (bold == 3) {
				setHutiColor(app, 0x000000);
			} else if (bold == 4 || bold == 5 || bold == 6) {
				setHutiColor(app,0x000000);
			} else {
				setHutiColor(app,0xff6704);
			}
			if (cen != 0) {
				drawString_sub(app, str, x, y, dsz | 1);
			} else {
				drawString_sub(app, str, x, y, dsz);
			}
		} else {
			// Any other nonzero bold value uses mode 2, or 3 when centered.
			if (cen != 0) {
				drawString_sub(app, str, x, y, 3);
			} else {
				drawString_sub(app, str, x, y, 2);
			}
		}
	}

	// キャラクタ描画準備
	private void char_make_ctrl(GameLib app)
	{
		// Slot i of the event characters is matched with the byte-code offset makFlgIdx[i], where
		// 0 means the character should not exist.
		app.eveChrCnt = app.makFlgCnt;
		for (int i = 0; i < app.eveChrCnt; i++) {
			int makFlg = app.makFlgIdx[i];
			Int16 num = (Int16)i;
			// An active character whose offset is now 0 is removed. Its flags are cleared, its hit
			// area is released at its old position and the map is redrawn. Extra cleanup runs for
			// character type KEY_DIR_SC_UP and for move type 5.
			if ((app.gchr_flg[num] & 1) != 0) {
				if (makFlg == 0) {
					app.gchr_flg[num] = 0;
					set_hit_atr(app, app.gchr_old_x[num], app.gchr_old_y[num], app.gchr_atr_size_x[num],
							app.gchr_atr_size_y[num], false);
					app.map_rewrite_flg = 1;
					if (app.gchr_char_type[num] == KEY_DIR_SC_UP) {
						mini_map_point_set(app, app.gchr_x[num], app.gchr_y[num], app.gchr_atr_size_x[num],
								app.gchr_atr_size_y[num], 1);
					}
					if (app.gchr_move_type[num] == 5) {
						kotei_flo_free(app, num);
					}
				}
			} else {
				if (makFlg != 0) {
					// Byte +3 packs two values into nibbles, so 0xA2 gives 10 and 2. Note that the
					// record's bytes +14 and +13 are passed in that order.
					sbyte mtype = (sbyte)get_byte_code(app, (makFlg + 3));
					gchr_Chara(app, i, (Int16)get_byte_code(app, (makFlg + 4)), (Int16)get_byte_code(app, (makFlg + 5)),
									(sbyte)get_byte_code(app, (makFlg + 1)),
									(sbyte)get_byte_code(app, (makFlg + 2)), (sbyte)((mtype >> 4) & 15), (sbyte)((mtype & 15)),
									(Int16)get_byte_code(app, (makFlg + 6)),
									(Int16)get_byte_code(app, (makFlg + 7)), (Int16)get_byte_code(app, (makFlg + 8)),
									(Int16)get_byte_code(app, (makFlg + 9)),
									(Int16)get_byte_code(app, (makFlg + 10)), (sbyte)get_byte_code(app, (makFlg + 11)),
									(sbyte)get_byte_code(app, (makFlg + 12)), (sbyte)get_byte_code(app, (makFlg + 14)),
									(Int16)get_byte_code(app, (makFlg + 13)),
									(sbyte)get_byte_code(app, (makFlg + 15)));
				}
			}
		}
		// The warp, main-character and sub-object builders run only when at least one
		// event-character slot exists.
		app.con_mst_flg = 0;
		if (app.eveChrCnt > 0) {				// 造作する。
			worp_make_ctrl(app);
			sub_mst_make_ctrl(app);		// メイン敵造作
			sub_obj_make_ctrl(app);		// サブオブジェ造作
		}
	}
	
	// 移動床、装置床キャラクタ表示処理
	private void worp_make_ctrl(GameLib app)
	{
		int i;
		int num;
		int si;
		int sizex;
		int tx;	// (-)かかるのでshortにしない
		int ty;	// (-)かかるのでshortにしない
		
		// worp_chr_cnt is reset here and the map warps are added again at the end, so map warps
		// always follow the makWorpCnt scripted slots.
		app.worp_chr_cnt = app.makWorpCnt;
		for (i = 0; i < app.worp_chr_cnt; i++) {
			num = app.makWorpIdx[i];
			if (app.worp_flg[i] != 0) {
				if (num == 0) {
					app.worp_flg[i] = 0;
					mini_map_point_set(app, app.worp_x[i], app.worp_y[i], app.worp_atr_size_x[i], app.worp_atr_size_y[i], 1);
					if (app.worp_image_num[i] != 0) {
						app.map_rewrite_flg = 1;
					}
				}
			} else {
				if (num != 0) {
					// Bytes +4 and +5 are cell coordinates, and each cell is 60 pixels.
					si = get_byte_code(app, (num + 4));
					sizex = get_byte_code(app, (num + 5));
					app.worp_flg[i] = 1;
					app.worp_x[i] = (short)(si * 60);
					app.worp_y[i] = (short)(sizex * 60);
					app.worp_image_num[i] = (sbyte)get_byte_code(app, (num + 1));
					app.worp_muki[i] = (sbyte)get_byte_code(app, (num + 2));
					app.worp_height[i] = (sbyte)(app.map_dat_height[si][sizex] & 15);
					// A size byte above KEY_DIR_ANA_ALL holds the size minus KEY_DIR_ANA_ALL and
					// moves the position half a cell (30 px); otherwise the byte is the size in
					// cells.
					if (get_byte_code(app, (num + 6)) > KEY_DIR_ANA_ALL) {
						app.worp_atr_size_x[i] = (short)((get_byte_code(app, (num + 6)) - KEY_DIR_ANA_ALL) * 60);
						app.worp_x[i] += 30;
					} else {
						app.worp_atr_size_x[i] = (short)(get_byte_code(app, (num + 6)) * 60);
					}
					if (get_byte_code(app, (num + 7)) > KEY_DIR_ANA_ALL) {
						app.worp_atr_size_y[i] = (short)((get_byte_code(app, (num + 7)) - KEY_DIR_ANA_ALL) * 60);
						app.worp_y[i] += 30;
					} else {
						app.worp_atr_size_y[i] = (short)(get_byte_code(app, (num + 7)) * 60);
					}
					// The destination pixel offset is rounded down to a multiple of 15 and
					// negatives become 0, so 37 becomes 30.
					tx = ((get_byte_code(app, (num + KEY_DIR_SC_UP)) / 15) * 15);	// 15で割った際の余り切り捨て
					ty = ((get_byte_code(app, (num + KEY_DIR_SC_DN)) / 15) * 15);	// 15で割った際の余り切り捨て
					if (tx < 0) {
						tx = 0;
					}
					if (ty < 0) {
						ty = 0;
					}
					app.worp_para[i][0] = get_byte_code(app, (num + 8)) * 60 + tx;
					app.worp_para[i][1] = get_byte_code(app, (num + 9)) * 60 + ty;
					app.worp_para[i][2] = (sbyte)get_byte_code(app, (num + 10));
					app.worp_para[i][3] = (sbyte)get_byte_code(app, (num + 11));
					// A byte +11 of -49 leaves the warp with 3 parameters instead of 4.
					if (app.worp_para[i][3] == -49) {
						app.worp_para_cnt[i] = 3;
					} else {
						app.worp_para_cnt[i] = 4;
					}
					app.worp_map_name[i] = (sbyte)get_byte_code(app, (num + 14));
					app.worp_bit_num[i] = (sbyte)get_byte_code(app, (num + KEY_DIR_1));
					// A warp is marked on the mini-map with mode 2 only when its bit number is
					// nonzero.
					if (app.worp_bit_num[i] != 0) {
						mini_map_point_set(app, app.worp_x[i], app.worp_y[i], app.worp_atr_size_x[i], app.worp_atr_size_y[i], 2);
					}
					app.worp_target_atr_size_x[i] = 60;
					app.worp_target_atr_size_y[i] = 60;
				}
			}
		}
		// Map-defined warps are written only once per map, guarded by map_worp_make_flg. They take
		// flag 8, no image and no map name.
		if (app.map_worp_make_flg == 0) {	// ワープデータセット
			num = app.worp_chr_cnt;
			for (i = 0; i < app.map_worp_cnt; i++) {
				app.worp_flg[num] = 8;
				// The & 255 reads the stored coordinates as unsigned bytes before scaling by
				// map_cel_size.
				app.worp_x[num] = (short)(((app.map_worp[i][0]) & 255) * app.map_cel_size);
				app.worp_y[num] = (short)(((app.map_worp[i][1]) & 255) * app.map_cel_size);
				app.worp_image_num[num] = 0;
				app.worp_muki[num] = (sbyte)(app.map_worp[i][2]);
				app.worp_height[num] = (sbyte)(app.map_worp[i][5]);
				app.worp_atr_size_x[num] = (short)(app.map_worp[i][3] * 60);
				app.worp_atr_size_y[num] = (short)(app.map_worp[i][4] * 60);
				// Centers the arrival inside a target wider than one cell: a width of 2 cells
				// gives (2-1)*60/2 = 30. A width of 0 or 1 gives 0.
				tx = ((app.map_worp[i][9] - 1) * 60) / 2;	// 60 - 60 / 2 = 30
				ty = ((app.map_worp[i][10] - 1) * 60) / 2;	// 60 - 60 / 2 = 30
				if (tx < 0) {
					tx = 0;
				}
				if (ty < 0) {
					ty = 0;
				}
				app.worp_para[num][0] = ((app.map_worp[i][6]) & 255) * app.map_cel_size + tx;
				app.worp_para[num][1] = ((app.map_worp[i][7]) & 255) * app.map_cel_size + ty;
				app.worp_para[num][2] = (sbyte)(app.map_worp[i][2]);
				app.worp_para_cnt[num] = 3;
				app.worp_map_name[num] = 0;
				app.worp_bit_num[num] = 0;
				app.worp_target_atr_size_x[num] = (short)(app.map_worp[i][9] * 60);
				app.worp_target_atr_size_y[num] = (short)(app.map_worp[i][10] * 60);
				mini_map_point_set(app, app.worp_x[num], app.worp_y[num], app.worp_atr_size_x[num], app.worp_atr_size_y[num], 2);
				num++;
			}
			app.map_worp_make_flg = 1;
		}
		app.worp_chr_cnt += app.map_worp_cnt;
	}

	// メインキャラクタ（主人公除く）造作
	private void sub_mst_make_ctrl(GameLib app)
	{
		sbyte mtype;
		
		// Slots start at mst_chr_idx. A character that is no longer wanted is parked rather than
		// cleared: flag KEY_DIR_3, flg2 bit value 2, type 2.
		app.mst_chr_cnt = app.makMstCnt;
		for (int i = 0; i < app.mst_chr_cnt; i++) {
			int makFlg = app.makMstIdx[i];
			int num2 = i + app.mst_chr_idx;
			if ((app.gchr_flg[num2] & 1) != 0
			    && (app.gchr_flg2[num2] & 2) == 0) {
				if (makFlg == 0) {
					app.gchr_flg[num2] = KEY_DIR_3;
					app.gchr_flg2[num2] = 2;
					app.gchr_char_type[num2] = 2;
					app.map_rewrite_flg = 1;
				}
			} else {
				// A slot is rebuilt only if flg2 has bit value 2, which is the mark left when it
				// was parked. Unlike event characters, the last three arguments are fixed at 0, -1
				// and 0.
				if (makFlg != 0
				    && (app.gchr_flg2[num2] & 2) != 0) {
					app.gchr_flg[num2] = 0;
					app.gchr_flg2[num2] = 0;
					mtype = (sbyte)get_byte_code(app, (makFlg + 3));
					gchr_Chara(app, num2, (Int16)get_byte_code(app, (makFlg + 4)), (Int16)get_byte_code(app, (makFlg + 5)),
									(sbyte)get_byte_code(app, (makFlg + 1)),
									(sbyte)get_byte_code(app, (makFlg + 2)), (sbyte)((mtype >> 4) & 15), (sbyte)((mtype & 15)),
									(Int16)get_byte_code(app, (makFlg + 6)),
									(Int16)get_byte_code(app, (makFlg + 7)), (Int16)get_byte_code(app, (makFlg + 8)),
									(Int16)get_byte_code(app, (makFlg + 9)),
									(Int16)get_byte_code(app, (makFlg + 10)), (sbyte)get_byte_code(app, (makFlg + 11)), 
									(sbyte)get_byte_code(app, (makFlg + 12)), 0, (Int16)(-1), 0);
				}
			}
		}
	}

	// サブオブジェ造作
	private void sub_obj_make_ctrl(GameLib app)
	{
		sbyte mtype;
		// Works the same way as sub_mst_make_ctrl, but uses the sub-object count, index table and
		// base slot obj_chr_idx.
		app.obj_chr_cnt = app.makObjCnt;
		int i = 0;
		for (; i < app.obj_chr_cnt; i++) {
			int makFlg = app.makObjIdx[i];
			int num2 = i + app.obj_chr_idx;
			if ((app.gchr_flg[num2] & 1) != 0
			    && (app.gchr_flg2[num2] & 2) == 0) {
				if (makFlg == 0) {
					app.gchr_flg[num2] = KEY_DIR_3;
					app.gchr_flg2[num2] = 2;
					app.gchr_char_type[num2] = 2;
					app.map_rewrite_flg = 1;
				}
			} else {
				if (makFlg != 0
				    && (app.gchr_flg2[num2] & 2) != 0) {
					app.gchr_flg[num2] = 0;
					app.gchr_flg2[num2] = 0;
					mtype = (sbyte)get_byte_code(app, (makFlg + 3));
					gchr_Chara(app, num2, (Int16)get_byte_code(app, (makFlg + 4)), (Int16)get_byte_code(app, (makFlg + 5)),
									(sbyte)get_byte_code(app, (makFlg + 1)),
									(sbyte)get_byte_code(app, (makFlg + 2)), (sbyte)((mtype >> 4) & 15), (sbyte)((mtype & 15)),
									(Int16)get_byte_code(app, (makFlg + 6)),
									(Int16)get_byte_code(app, (makFlg + 7)), (Int16)get_byte_code(app, (makFlg + 8)),
									(Int16)get_byte_code(app, (makFlg + 9)),
									(Int16)get_byte_code(app, (makFlg + 10)), (sbyte)get_byte_code(app, (makFlg + 11)), 
									(sbyte)get_byte_code(app, (makFlg + 12)), 0, (Int16)(-1), 0);
				}
			}
		}
	}

	// キャラ向きからイベントで話かける事が出来るかチェックする。
	private bool Scr_event_go_chk(GameLib app, Int16 ev_num)
	{
		// Mode 0 both checks and starts the event.
		return Scr_event_go_chk_sub(app, ev_num, 0);
	}
	
	private bool Scr_event_go_chk_sub(GameLib app, Int16 ev_num, sbyte mode)
	{
		int scr;
		int eve;
		int go;
		bool res = false;
		// No event starts while one is flagged or running (scr_flg[36], scr_hensu[3]), when the
		// character has flag bit 0x20000000, or when the character is of type 1.
		if (((app.gchr_flg[ev_num]) & 0x20000000) == 0 && app.scr_flg[36] == 0 && app.scr_hensu[3] == 0
				&& (app.gchr_char_type[ev_num] != 1)) {
			// Loads the context the script lookup reads: the low byte of the character number and
			// the player's target coordinates.
			app.scr_hensu[2] = app.scr_hensu[15];
			app.scr_hensu[10] = (short)((ev_num) & 0xff);
			app.scr_hensu[294] = app.gchr_object_x[app.plyIdx];
			app.scr_hensu[295] = app.gchr_object_y[app.plyIdx];
			scr = scr_action_chk_sub(app, app.scr_hensu[15], tbl_make_base[1], tbl_make_makFlg[1], mode);
			if (scr >= 0) {
				// Byte +1 of the matched entry is the event number; 0 means nothing happens.
				eve = get_byte_code(app, (scr + 1));
				if (eve != 0) {
					go = 1;
					// Event 22 needs a map message found by eve_msg_go_chk.
					if (eve == 22) {
						if (!eve_msg_go_chk(app)) {
							go = 0;
						}
					}
					if (go == 1) {
						if (eve == 4) {
							if (app.set_par_flg == 0) {
								app.makParCnt = 0;
							}
						}
						// Only mode 0 commits the start. The values written here are the ones the
						// first check tests, so they block further starts until cleared elsewhere.
						// In other modes the context writes above and the event 4 reset still
						// happen.
						if (mode == 0) {
							app.movKey = 0;
							app.eve_chr_num = ev_num;
							app.scr_hensu[3] = (short)eve;
							app.scr_hensu[0] = 2;
							app.scr_flg[36] = 1;
						}
						res = true;
					}
				}
			}
		}
		return res;
	}
	
	private bool Scr_lock_chk(GameLib app)
	{
		// A pending NPC event keeps input locked until player_walk_end_flg becomes 7, which
		// chr_mov_ctrl sets when a script that moved the player ends.
		if (app.npc_eve_req != -1) {
			if (app.player_walk_end_flg != 7) {
				shared_data.sys_window_flg |= SYS_KEY_BUTTON_ON;
				return true;
			}
		}
		// Wait state 3 with no pending move unlocks before the general test below.
		if (app.scr_msg_wait == 3 && !app.mov_next_chk) {
			return false;
		}
		if (app.scr_flg[36] != 0 || app.scr_hensu[3] != 0 || app.chr_mov_flg != 0 || app.scr_msg_idx != -1
				|| app.scr_msg_wait != 0) {
			shared_data.sys_window_flg |= SYS_KEY_BUTTON_ON;
			// Wait state 2 locks input but clears the button flag.
			if (app.scr_msg_wait == 2) {
				shared_data.sys_window_flg &= (~SYS_KEY_BUTTON_ON);
			}
			return true;
		}
		return false;
	}

	/**
	 * キャラクタ移動コントロール
	 */
	private bool chr_mov_ctrl(GameLib app, int idx)
	{
		// Runs a movement byte script at idx + chr_mov_idx. chr_mov_flg is the state: 0 starts, 2
		// reads commands, and 1 moves one step until chr_mov_code_get sets it back to 2. Returns
		// true only when the end command finishes.
		bool res = false;
		bool flg;
		sbyte code;
		int num;
		int tmp;

		if (app.chr_mov_flg == 0) {
			app.chr_mov_ply = 0;
			app.chr_mov_idx = 0;
			app.chr_mov_flg = 2;
			app.chr_mov_num = (sbyte)(app.plyIdx);
			// One cell is 60 px. The speed per frame is 60 / cel_move_cnt, and later commands keep
			// this speed unless they change it.
			app.chr_mov_spd = (sbyte)((60 / cel_move_cnt));
			app.chr_mov_dis = 60;
			app.gchr_flg[app.chr_mov_num] |= 0x40000;
			app.chr_mov_x = app.chr_mov_y = (short)(-1);
		}
		if (app.chr_mov_flg == 2) {
			flg = true;
			while (flg) {
				code = (sbyte)get_byte_code(app, (idx + app.chr_mov_idx));
				switch (code) {
				// The end command waits until the mover reaches its object position. Until then it
				// returns false and is read again on the next call.
				case -128:		// 0x80
					if (app.gchr_x[app.chr_mov_num] == app.gchr_object_x[app.chr_mov_num]
					    && app.gchr_y[app.chr_mov_num] == app.gchr_object_y[app.chr_mov_num]) {
						if (app.chr_mov_ply != 0) {
							app.player_walk_end_flg = 7;
						}
						app.gchr_flg[app.chr_mov_num] &= (~0x400C0);
						app.chr_mov_flg = 0;
						res = true;
					} else {
						app.map_rewrite_flg = 1;
					}
					flg = false;
					break;

				// 0x81 takes the next byte as the new mover, moving bit 0x40000 from the old mover
				// to the new one.
				case -127:		// 0x81
					app.gchr_flg[app.chr_mov_num] &= (~0x400C0);
					app.chr_mov_idx++;
					app.chr_mov_num = (sbyte)get_byte_code(app, (idx + app.chr_mov_idx));
					app.gchr_flg[app.chr_mov_num] |= 0x40000;
					app.chr_mov_idx++;
					break;

				case -126:		// 0x82
					app.gchr_flg[app.chr_mov_num] |= 0xC0;
					app.chr_mov_idx++;
					break;

				case -125:		// 0x83
					app.gchr_flg[app.chr_mov_num] &= (~0xC0);
					app.chr_mov_idx++;
					break;

				case -123:		// 0x85
					sbyte muki;
					if (app.scr_hensu[3] == KEY_DIR_13) {
						app.scr_flg[KEY_DIR_25] = muki=app.gchr_muki[app.chr_mov_num];
						app.gchr_muki[1] = muki;
						world_ride_pos_set(app, 0, 2, app.scr_flg[KEY_DIR_25]);
					} else if (app.scr_hensu[3] == KEY_DIR_27) {
						app.gchr_muki[app.chr_mov_num] = 2;
						if ((app.sys_save[KEY_DIR_10] & 15) != 0) {
							app.chr_mov_spd = (sbyte)((60 / cel_move_cnt * 2));
						}
						app.ply_old_x = (short)(app.gchr_x[app.plyIdx]);
						app.ply_old_y = (short)(app.gchr_y[app.plyIdx]);
					} else {
						// Turns toward character slot 1 when needed and stores that slot's object
						// position as the stop target.
						num = 1;
						if (app.gchr_move_muki[app.chr_mov_num] != app.gchr_muki[app.chr_mov_num]) {
							app.gchr_muki[app.chr_mov_num] =
								move_muki_get(app, app.gchr_x[app.plyIdx],
												app.gchr_y[app.plyIdx], app.gchr_x[num],
												app.gchr_y[num]);
						}
						app.chr_mov_x = (short)(app.gchr_object_x[num]);
						app.chr_mov_y = (short)(app.gchr_object_y[num]);
					}
					app.chr_mov_dis = 60;
					app.chr_mov_cod = app.gchr_muki[app.chr_mov_num];
					app.map_rewrite_flg = 1;
					app.chr_mov_ply = 1;
					app.chr_mov_flg = 1;
					app.chr_mov_idx++;
					flg = false;
					break;

				case -122:		// 0x86
				case -121:		// 0x87
					if (app.scr_hensu[3] == KEY_DIR_15 || app.scr_hensu[3] == KEY_DIR_26) {
						if (app.scr_hensu[3] == KEY_DIR_26) {
							app.scr_flg[KEY_DIR_17] = muki=app.gchr_muki[app.chr_mov_num];
							app.gchr_muki[3] = muki;
							world_ride_pos_set(app, 2, 2, app.scr_flg[KEY_DIR_17]);
						} else {
							app.scr_flg[KEY_DIR_26] = muki=app.gchr_muki[app.chr_mov_num];
							app.gchr_muki[2] = muki;
							world_ride_pos_set(app, 1, 2, app.scr_flg[KEY_DIR_26]);
						}
					} else {
						// talk_chk returns the index of the character whose position becomes the
						// target.
						tmp = talk_chk(app, app.plyIdx, app.gchr_x[app.chr_mov_num],
										app.gchr_y[app.chr_mov_num],
										app.gchr_move_muki[app.chr_mov_num],
										SYS_KEY_BUTTON_ON);
						if (app.gchr_move_muki[app.chr_mov_num] != app.gchr_muki[app.chr_mov_num]) {
							app.gchr_muki[app.chr_mov_num] = move_muki_get(app, app.gchr_x[app.plyIdx],
									app.gchr_y[app.plyIdx], app.gchr_x[tmp], app.gchr_y[tmp]);
						}
						app.chr_mov_x = (short)(app.gchr_object_x[tmp]);
						app.chr_mov_y = (short)(app.gchr_object_y[tmp]);
					}
					app.chr_mov_dis = 60;
					app.chr_mov_cod = app.gchr_muki[app.chr_mov_num];
					app.map_rewrite_flg = 1;
					app.chr_mov_ply = 1;
					app.chr_mov_flg = 1;
					app.chr_mov_idx++;
					flg = false;
					break;

				case -124:		// 0x84
					app.scr_flg[KEY_DIR_SC_DN] = 1;
					app.view_x = app.view_object_x = (short)app.scr_x;
					app.view_y = app.view_object_y = (short)app.scr_y;
					app.chr_mov_spd = (sbyte)((60 / cel_move_cnt * 2));
					// 0x84 moves the character past the screen edge at double speed. Direction 0
					// with screen_width 500 rounds the width up to 540, so the distance is scr_x +
					// 540 - x.
					switch (app.chr_mov_cod) {
					case 0:
						app.chr_mov_dis =
							(short)(app.scr_x + (((screen_width + 59) / 60) * 60) - app.gchr_x[app.chr_mov_num]);
						break;
					case 1:
						app.chr_mov_dis = (short)(app.gchr_y[app.chr_mov_num] - app.scr_y + 60);
						break;
					case 2:
						app.chr_mov_dis = (short)(app.gchr_x[app.chr_mov_num] - app.scr_x + 60);
						break;
					case 3:
						app.chr_mov_dis =
							(short)(app.scr_y + (((screen_height + 59) / 60) * 60) - app.gchr_y[app.chr_mov_num]);
						break;
					}
					code = app.chr_mov_cod;
					app.map_rewrite_flg = 1;
					if (app.chr_mov_num == app.plyIdx) {
						app.chr_mov_ply = 1;
					}
					app.chr_mov_cod = code;
					app.chr_mov_flg = 1;
					app.chr_mov_idx++;
					flg = false;
					break;

				// Any other byte is a direction for one step. Distance and speed stay as earlier
				// commands left them, such as 0x84.
				default:
					app.map_rewrite_flg = 1;
					if (app.chr_mov_num == app.plyIdx) {
						app.chr_mov_ply = 1;
					}
					app.chr_mov_cod = code;
					app.chr_mov_flg = 1;
					app.chr_mov_idx++;
					flg = false;
					break;
				}
			}
		}
		return res;
	}

	// キャラクタ移動準備
	private bool chr_mov_code_get(GameLib app, int num)
	{
		bool res = false;
		// Returns true while num is the mover in state 1. When there is no target (-1) or the
		// target is reached, the state goes back to 2 so that the next chr_mov_ctrl call reads the
		// next command.
		if (app.chr_mov_flg == 1 && app.chr_mov_num == num) {
			if (app.chr_mov_x == -1 || app.chr_mov_y == -1
					|| (app.chr_mov_x == app.gchr_x[num] && app.chr_mov_y == app.gchr_y[num])) {
				app.chr_mov_flg = 2;
			}
			res = true;
		}
		return res;
	}

	private bool eve_msg_go_chk( GameLib app)
	{
		// The map message event found is stored in both map_msg_eve and scr_hensu[275].
		app.map_msg_eve = app.scr_hensu[275] = chk_event(app, 4, app.scr_hensu[299]);
		if (eve_msg_go_chk_sub(app, app.scr_hensu[275])) {
			return true;
		}
		return false;
	}

	// 更新後キー番号設定処理
	private bool eve_msg_go_chk_sub(GameLib app, Int16 ev_num)
	{
		// 9999 means no event. Otherwise the key is 10000 + event, so event 12 looks up 10012.
		// scr_hensu[278] ends up with the key, or 9999 when nothing matched.
		if (ev_num != 9999) {
			int key = map_eve_msg_key_get(app, ev_num);
			int idx = chk_scr_msg(app, app.scr_hensu[306], key);
			if (idx != (-1)) {
				app.scr_hensu[278] = (Int16)key;
				scr_msg_clr(app);
				return true;
			}
		}
		app.scr_hensu[278] = 9999;
		return false;
	}

	// 更新後キー番号設定処理
	private int map_eve_msg_key_get(GameLib app, int ev_num) {
		int key = 10000 + ev_num;
		return key;
	}

	// イベントのキャラメイクチェック。
	private void mes_chr_make_chk(GameLib app)
	{
		int res;
		// Runs once per chrMakChk request. The request is cleared even when the lookup fails, so a
		// failed lookup is not retried.
		if (app.chrMakChk && app.scr_hensu[1] != 0) {
			res = scr_action_chk(app, app.scr_hensu[1], tbl_make_base[0], tbl_make_makFlg[0]);
			if (res >= 0) {
				char_make_ctrl(app);
			}
			app.chrMakChk = false;
		}
	}

	/**
	 * ワープ処理
	 */
	private void mes_worp_chk(GameLib app)
	{
		if (app.mes_worp_flg != 0) {
			// Map 207 or the current map warps within the map, unless scr_flg[1600] is set. Any
			// other case loads a new map from scr_hensu[260].
			if ((app.worpMap == 207 || app.worpMap == app.mapNum) && app.scr_flg[1600] == 0) {
				chara_worp(app, (Int16)app.worpPosX, (Int16)app.worpPosY, app.worpMuki);
				if (app.scr_flg[53] == 2) {
					efe_set(app, 11, 4, 9998, 9998, 0);
					app.scr_flg[53] = 0;
				}
				if (app.scr_hensu[88] != (-1)) {
					map_bgm_req_set(app);
				}
				// Enemy data is reset only when the new position moves into another enemy area.
				if (emy_pos_area_set(app, app.worpPosX, app.worpPosY) != 0) {
					emy_data_init(app, 1);
					emy_all_pop(app);
				}
			} else {
				set_map_pos(app, app.scr_hensu[260]);
				app.scr_hensu[6] = 6;
				if (app.scr_flg[71] == 0) {
					app.map_name_cancel = 1;
				}
				// -1 forces the map name and bit to be treated as changed.
				app.worp_name_bk = (sbyte)(-1);
				app.worp_bit_bk = (sbyte)(-1);
			}
			// Cleared on both paths, so each request is handled once.
			app.mes_worp_flg = (sbyte)(0);
		}
	}

	/**
	 * フラグとしてセットしない場合はfalseを返す
	 */
	private bool flg_eve_sys_set_chk(GameLib app, int eve)
	{
		int i;
		bool res = true;

		// Valid event numbers are 0 to 169. flg_eve_sys_set stores them at scr_flg[230 + eve],
		// which is indices 230 to 399.
		if (eve >= 0 && eve < (100 + 6 + 10 + 34 + 20)) {
			int len = flg_eve_sys_set_cancel_tbl.Length;
			for (i = 0; i < len; i++) {
				if (eve == flg_eve_sys_set_cancel_tbl[i]) {
					res = false;
					break;
				}
			}
		} else {
			res = false;
		}

		return res;
	}

	private void flg_eve_sys_set(GameLib app, int eve)
	{
		if (flg_eve_sys_set_chk(app, eve)) {
			app.scr_flg[(230 + eve)] = 1;
		}
	}

	private void txt_spd_chg(GameLib app)
	{
		// Values other than 0 and 1 leave the speed unchanged.
		if (app.sys_save[6] == 1) {
			app.scr_msg_cnt_add = 10;
		} else if (app.sys_save[6] == 0) {
			app.scr_msg_cnt_add = 5;
		}
	}

	private int get_top_msg_idx(GameLib app)
	{
		int i;
		int res = -1;

		// Returns the first slot whose first entry is 9999, or -1 when all KEY_DIR_16 slots are
		// taken.
		for (i = 0; i < KEY_DIR_16; i++) {
			if (app.top_msg_tbl[i][0] == 9999) {
				res = i;
				break;
			}
		}
		return res;
	}

	private int get_top_msg_idx2(GameLib app)
	{
		int i;
		int res = -1;

		// Same search as get_top_msg_idx, but a slot counts as free when its text is empty.
		for (i = 0; i < KEY_DIR_16; i++) {
			if (app.top_msg[i].Length == 0) {
				res = i;
				break;
			}
		}
		return res;
	}
}
