/*
 * Runs three menu screens on the shared GameLib state. The first is a skill list for the shown
 * character, used from the field or in battle. The second is a formation grid that moves party
 * members between slots and two columns. The third is a strategy screen that hosts either the
 * formation grid or tactics. Each screen has a ctrl method that reads joyTrg/joyCnt bits and touch
 * keys every frame, a draw method that also registers touch rectangles with sys_key_req, and a ret
 * method for going back. Party order is held in scr_hensu from 269 (slot to character number), and
 * each character's column in scr_hensu from 538 (by character number); both are read and swapped
 * in place.
 */
using UnityEngine;

public partial class gameSystem{
	
	/* ============================================================ */
	/* メニュー処理（プレイヤーキャラのスキル表示） */
	/* ============================================================ */
	/*
	 * ｷｰ入力の処理
	 */
	void menu_skill_ctrl(GameLib app){
		// selSys routes key input: 0 is the group selector run by sel_ctrl, 1 is the skill list
		// and 2 is the character switch, which only the field menu sets. tag_set_flg is 1 when the
		// item under the cursor was tapped again, which is then used like the select key, and 2
		// when a character tab was tapped.
		int sel_grp_bk, i;
		int tap_item_idx = 0, tag_set_flg = 0;
		int select_det_flg = 0;
		int flick_ret;
		int mod_bup_idx;
		int user_idx;
		int pos_bk;
		
		// mod_bup_idx is the character number in the shown party slot; user_idx remembers the slot
		// so a change of character can be detected later.
		mod_bup_idx = app.scr_hensu[( 269 + app.show_chr )];
		user_idx = app.show_chr;
		if( app.dialogFlg == 0 ){
			// Taps are handled only while no key in mask 1225 is held and the page is not sliding
			// (menu_pos_add_x is 0).
			if( ( app.joyCnt & 1225L ) == 0L && app.menu_pos_add_x == 0 ){
				if( ( app.joyTrg & 1032192L ) != 0 ){
					sel_grp_bk = get_sc_key_idx( app.joyTrg & 1032192L );
					if( app.selGrp != sel_grp_bk ){
						snd_req_sub( app, KEY_DIR_8, 1 );
						app.selGrp = sel_grp_bk;
						app.itemIdx = 0;
						app.itemIdxSta = 0;
						// Outside battle, a group change only rebuilds the list with filter 0 and
						// puts focus on the list when it has items.
						if( app.battle_flg == false ){
							use_skill_list_set( app, 0, mod_bup_idx, 0 );
							sel_ctrl_init( app, 1, app.selGrp, app.use_zoku_max );
							app.selSys = 0;
							if( app.have_item_list_max > 0 ){
								app.selSys = 1;
							}
						}
						else{
							// In battle, groups below use_zoku_max - 1 filter by the bit 1 <<
							// use_zoku_tbl[group], the last group uses mode 4, and any group past
							// use_zoku_max builds the list by hand.
							if( app.selGrp < ( app.use_zoku_max - 1 ) ){
								use_skill_list_set( app, 1 << app.use_zoku_tbl[app.selGrp], mod_bup_idx, 1 );
								app.item_show_mode = 2;
							}
							else if( app.selGrp < app.use_zoku_max ){
								use_skill_list_set( app, -1, mod_bup_idx, 4 );
								app.item_show_mode = 3;
							}
							else{
								app.have_item_list_max = 0;
								for( i = 0; i < 3; i++ ){
									if( btl_narabi_idx_get2( app, i + 1 ) != -1 ){
										// One entry per occupied position i from 0 to 2, for
										// example i = 1 with scr_hensu[40] = 85 gives 173 + 3 + 2
										// = 178.
										app.have_item_list[app.have_item_list_max++] = (short)( 173 + ( i * 3 ) + ( app.scr_hensu[( 39 + i )] / 40 ) );
									}
								}
								app.item_show_mode = 6;
							}
							sel_ctrl_init( app, 1, app.selGrp, app.use_zoku_max );
						}
					}
					else if( app.selSys == 0 && app.have_item_list_max > 0 ){
						app.selSys = 1;
					}
					// Marks the tap as handled so the key-driven section below does not act on
					// this frame.
					select_det_flg = 1;
				}
				else if( ( app.joyTrg & 267386880L ) != 0 ){
					// A key index minus 6 is the slot on the current page; for example, index 9
					// with itemIdxSta 8 gives item 11.
					tap_item_idx = get_sc_key_idx( app.joyTrg & 267386880L ) - 6 + app.itemIdxSta;
					if( app.itemIdx != tap_item_idx ){
						snd_req_sub( app, KEY_DIR_8, 1 );
						app.itemIdx = tap_item_idx;
					}
					else{
						tag_set_flg = 1;
					}
					app.selSys = 1;
				}
				else if( app.battle_flg == false && ( app.joyTrg & 8321499136L ) != 0 ){
					// Character tabs start at key index 14, so index 16 selects party slot 2; the
					// switch itself happens in the selSys 2 branch below.
					i = get_sc_key_idx( app.joyTrg & 8321499136L ) - 14;
					if( app.show_chr != i ){
						app.show_chr = (sbyte)i;
						tag_set_flg = 2;
						app.selSys = 1;
					}
				}
			}
			if( select_det_flg == 0 ){
				if( app.selSys == 0 && app.menu_pos_add_x == 0 ){
					// sel_ctrl returns the group under the cursor; a new group repeats the tap
					// logic above, without the sound or sel_ctrl_init.
					i = sel_ctrl( app );
					if( i != app.selGrp ){
						app.selGrp = i;
						app.itemIdx = 0;
						app.itemIdxSta = 0;
						if( app.battle_flg == false ){
							use_skill_list_set( app, 0, mod_bup_idx, 0 );
						}
						else{
							if( app.selGrp < ( app.use_zoku_max - 1 ) ){
								use_skill_list_set( app, 1 << app.use_zoku_tbl[app.selGrp], mod_bup_idx, 1 );
								app.item_show_mode = 2;
							}
							else if( app.selGrp < app.use_zoku_max ){
								use_skill_list_set( app, -1, mod_bup_idx, 4 );
								app.item_show_mode = 3;
							}
							else{
								app.have_item_list_max = 0;
								for( i = 0; i < 3; i++ ){
									if( btl_narabi_idx_get2( app, i + 1 ) != -1 ){
										app.have_item_list[app.have_item_list_max++] = (short)( 173 + ( i * 3 ) + ( app.scr_hensu[( 39 + i )] / 40 ) );
									}
								}
								app.item_show_mode = 6;
							}
						}
					}
					else if( app.have_item_list_max > 0 ){
						if( app.battle_flg == false ){
							// Outside battle, bit 1 (labelled left in menu_senryaku_ctrl) moves
							// focus to the character switch, and bit 8 moves it to the first item
							// of the page.
							if( ( app.joyTrg & 1L ) != 0 ){
								snd_req_sub( app, KEY_DIR_8, 1 );
								app.selSys = 2;
							}
							else if( ( app.joyTrg & 8L ) != 0 ){
								snd_req_sub( app, KEY_DIR_8, 1 );
								app.selSys = 1;
								app.itemIdx = app.itemIdxSta;
							}
						}
						else if( app.have_item_list_max > 0 ){
							if( ( app.joyTrg & 1L ) != 0 ){
								snd_req_sub( app, KEY_DIR_8, 1 );
								app.selSys = 1;
								// In battle, bit 1 enters the list on the last row of the
								// two-column page: itemIdxSta 8 with 11 items gives 14, then 12,
								// then 10.
								app.itemIdx = ( app.itemIdxSta + 8 - 2 );
								while( app.have_item_list_max <= app.itemIdx ){
									app.itemIdx -= 2;
								}
							}
							else if( ( app.joyTrg & 8L ) != 0 ){
								snd_req_sub( app, KEY_DIR_8, 1 );
								app.selSys = 1;
								app.itemIdx = app.itemIdxSta;
							}
						}
					}
					else if( app.battle_flg == false && ( app.joyTrg & 9L ) != 0 ){
						snd_req_sub( app, KEY_DIR_8, 1 );
						app.selSys = 2;
					}
				}
				else{
					// A tab tap (tag_set_flg 2) enters here even from other focus states, so the
					// new show_chr is applied below.
					if( app.selSys == 2 || tag_set_flg == 2 ){
						if( app.menu_pos_add_x == 0 ){
							if( ( app.joyTrg & 128L ) != 0 ){
								app.show_chr--;
								// Wraps to the last slot, for example 0 - 1 + 4 = 3 with four
								// members.
								if( app.show_chr < 0 ){
									app.show_chr += app.player_max;
								}
							}
							else if( ( app.joyTrg & 64L ) != 0 ){
								app.show_chr++;
								if( app.show_chr >= app.player_max ){
									app.show_chr = 0;
								}
							}
							else if( ( app.joyTrg & 1L ) != 0 ){
								// pos_bk keeps the old focus so the sound plays only when focus
								// actually moves.
								pos_bk = app.selSys;
								if( app.have_item_list_max > 0 ){
									app.selSys = 1;
									app.itemIdx = ( app.itemIdxSta + 8 - 2 );
									while( app.have_item_list_max <= app.itemIdx ){
										app.itemIdx -= 2;
									}
								}
								else if( app.battle_flg == false ){
									// Outside battle, the group selector is a target only when
									// there is more than one group; otherwise focus stays put.
									if( app.use_zoku_max > 1 ){
										app.selSys = 0;
									}
								}
								else{
									app.selSys = 0;
								}
								if( pos_bk != app.selSys ){
									snd_req_sub( app, KEY_DIR_8, 1 );
								}
							}
							else if( ( app.joyTrg & 8L ) != 0 ){
								pos_bk = app.selSys;
								if( app.battle_flg == false ){
									app.selSys = 0;
									// With a single group, focus skips the selector and goes to
									// the list; if that list is empty, it goes to the character
									// switch.
									if( app.use_zoku_max == 1 ){
										app.selSys = 1;
										app.itemIdx = app.itemIdxSta;
									}
									if( app.selSys == 1 && app.have_item_list_max == 0 ){
										app.selSys = 2;
									}
								}
								else{
									app.selSys = 0;
								}
								if( pos_bk != app.selSys ){
									snd_req_sub( app, KEY_DIR_8, 1 );
								}
							}
							// A new character resets every selector and rebuilds its skill list;
							// after a tab tap, focus lands on the list when it has items.
							if( user_idx != app.show_chr ){
								snd_req_sub( app, KEY_DIR_8, 1 );
								mod_bup_idx = app.scr_hensu[( 269 + app.show_chr )];
								app.selPos = 0;
								app.selGrp = 0;
								app.itemIdx = 0;
								app.itemIdxSta = 0;
								app.selSubMnu = 0;
								app.sftKeyChg2 = 0;
								use_skill_list_set( app, 0, mod_bup_idx, 0 );
								app.menu_title = "SKILL";
								menu_flick_init( app );
								page_window_touch_init( app );
								sel_ctrl_init( app, 1, app.selGrp, app.use_zoku_max );
								if( tag_set_flg == 2 ){
									app.selSys = 0;
									if( app.have_item_list_max > 0 ){
										app.selSys = 1;
									}
								}
							}
							// Returns so the list code below does not run in the same frame as the
							// character switch.
							return;
						}
					}
					// Start index of the last page, with 8 items per page: 20 items give 16, and
					// exactly 16 items give 8 rather than an empty page.
					i = ( app.have_item_list_max / 8 * 8 );
					if( i == app.have_item_list_max ){
						i -= 8;
					}
					flick_ret = menu_flick_chk( app, app.itemIdxSta, i );
					if( flick_ret == 0 ){
						// Page count rounds up, so 20 items make 3 pages. flick_ret - 1 is the
						// tapped page, compared with the current page itemIdxSta / 8.
						flick_ret = page_window_touch_ctrl( app, 480, 184, KEY_DIR_14, KEY_DIR_22, ( app.have_item_list_max + 8 - 1 ) / 8, app.itemIdxSta / 8 );
						if( flick_ret > 0 ){
							if( flick_ret - 1 != app.itemIdxSta / 8 ){
								snd_req_sub( app, KEY_DIR_9, 1 );
								menu_flick_set( app, flick_ret - 1, app.itemIdxSta, 8, 0 );
							}
							else{
								page_window_touch_init( app );
							}
						}
					}
					else if( flick_ret == 2 ){
						menu_flick_set( app, 0, app.itemIdxSta, 8, 1 );
					}
					else if( flick_ret == 3 ){
						menu_flick_set( app, ( i / 8 ), app.itemIdxSta, 8, 1 );
					}
					if( flick_ret == 0 ){
						// Runs only when no flick is in progress; a select press or a repeated
						// item tap uses the skill.
						if( ( ( app.joyTrg & _KEY_DIR_SELECT ) != 0 || tag_set_flg != 0 ) ){
							if( app.have_item_list_max > 0 ){
								if( app.battle_flg == false ){
									// Field use needs character field 6 above 0 and none of the
									// 0x00048400 bits set in scr_hensu[1040 + character];
									// otherwise a dialog says the character is not in a state to
									// use it.
									if( chr_para_get(app, app.scr_hensu[( 269 + app.show_chr )], 6 ) > 0 && ( app.scr_hensu[( 1040 + app.scr_hensu[( 269 + app.show_chr )] )] & 0x00048400 ) == 0 ){
										// Only a result of 0 from skill_use_chk continues; any
										// other result leaves the menu unchanged.
										if( skill_use_chk( app, app.scr_hensu[( 269 + app.show_chr )], app.have_item_list[app.itemIdx], app.scr_hensu[( 410 + app.scr_hensu[( 269 + app.show_chr )] )], 0 ) == 0 ){
											snd_req_sub( app, KEY_DIR_9, 1 );
											// Skills with 117 in column 8 or 9 and 0 in column 7
											// go through menu_item_warp_init, which keeps
											// menu_skill_draw as the screen. This runs only while
											// scr_hensu[256] is 0 and scr_hensu[299] is not
											// positive; otherwise a dialog says the skill could
											// not be used.
											if( ( skill_data_tbl[app.have_item_list[app.itemIdx]][8] == 117 || skill_data_tbl[app.have_item_list[app.itemIdx]][9] == 117 ) && skill_data_tbl[app.have_item_list[app.itemIdx]][7] == 0 ){
												if( app.scr_hensu[256] == 0 && app.scr_hensu[299] <= 0 ){
													app.mnuFlg |= 0x00100000;
													menu_item_warp_init( app, new Delegate(menu_skill_draw) );
													app.item_use_mode = 5;
													app.use_item_num = app.have_item_list[app.itemIdx];
													app.use_item_chr = app.scr_hensu[( 269 + app.show_chr )];
													app.use_item_wait_cnt = 0;
												}
												else{
													app.sftKeyChg = 0;
													app.dialogFlg = 2;
													dialog( app, "使用できませんでした｡" );
												}
											}
											else{
												app.joy_wait = 3;
												// Column 2 equal to 10, or 133 in column 8 or 9,
												// with column 3 equal to 0 opens a selector over all
												// player_max characters (mode 5). Every other case
												// opens a two-entry selector (mode 6).
												if( skill_data_tbl[app.have_item_list[app.itemIdx]][2] == 10 || skill_data_tbl[app.have_item_list[app.itemIdx]][8] == 133 || skill_data_tbl[app.have_item_list[app.itemIdx]][9] == 133 ){
													if( skill_data_tbl[app.have_item_list[app.itemIdx]][3] == 0 ){
														app.item_use_mode = 5;
														app.selUse = 0;
														sel_ctrl_sub_init( app, 1, app.selUse, app.player_max, 1, 1 );
													}
													else{
														app.item_use_mode = 6;
														app.selUse = 0;
														sel_ctrl_init( app, 1, app.selUse, 2 );
													}
												}
												else{
													app.item_use_mode = 6;
													app.selUse = 0;
													sel_ctrl_init( app, 1, app.selUse, 2 );
												}
												app.use_item_num = app.have_item_list[app.itemIdx];
												app.use_item_chr = app.scr_hensu[( 269 + app.show_chr )];
												app.mnuFlg |= 0x00002000;
												app.sftKeyChg2 = 0;
												app.show_chr_sel = 0;
												app.not_flip_cnt = 1;
												app.use_item_wait_cnt = 0;
												app.sub_cock_draw_cancel_flg = 1;
											}
										}
									}
									else{
										app.dialogFlg = 2;
										dialog( app, "使用できる状態ではありません！" );
									}
								}
								else{
									i = app.have_item_list[app.itemIdx];
									if( i != -1 ){
										// A skill with 22 in column 8 is refused when
										// living_chr_get plus jyogai_chk equals btl_ply_max. A
										// skill with 117 is allowed only when btl_esc_flg is true.
										if( skill_data_tbl[i][8] != 22 || living_chr_get( app, 0 ) + jyogai_chk( app, 0 ) != app.btl_ply_max ){
											if( skill_data_tbl[i][8] != 117 || app.btl_esc_flg == true ){
												// In battle the acting character is the head of
												// btl_act_que_tbl, not the shown slot.
												mod_bup_idx = app.scr_hensu[( 269 + app.btl_act_que_tbl[0] )];
												app.skillIdxSta = i;
												// Pushes the current phase onto ret_btl_pha; it is
												// popped again below if the skill cannot be used.
												app.ret_btl_pha[app.ret_btl_pha_idx++] = app.btl_pha;
												app.selUse = 0;
												app.btl_com_dat = 2;
												// A set bcombo_ply_flg skips the usability check
												// against the actor's SP.
												if( app.bcombo_ply_flg != false || skill_use_chk( app, mod_bup_idx, app.skillIdxSta, app.btl_chr_sp_write[app.btl_act_que_tbl[0]], 1 ) == 0 ){
													snd_req_sub( app, KEY_DIR_9, 1 );
													app.btl_chr_flg[app.btl_act_que_tbl[0]]|=0x00000004;
													app.btl_chr_skill[app.btl_act_que_tbl[0]] = (short)app.skillIdxSta;
													app.not_flip_cnt = 1;
													app.sftKeyChg2 = 0;
													app.tag_set_flg = false;
													// Saves the cursor and page so the list can be
													// restored when the battle returns to it.
													app.itemIdxKeep = app.itemIdx;
													app.itemIdxStaKeep = app.itemIdxSta;
													// Types 10 and 11 go to phase 6 with
													// fast_tag_set(0), unless column 3 is 14. Every
													// other skill goes to phase 7 with fast_tag_set(1).
													if( skill_data_tbl[app.skillIdxSta][2] == 10 || skill_data_tbl[app.skillIdxSta][2] == 11 ){
														if( skill_data_tbl[app.skillIdxSta][3] != 14 ){
															app.btl_pha = 6;
															fast_tag_set( app, 0 );
															btl_alpha_pos_reset( app );
														}
														else{
															app.btl_pha = 7;
															fast_tag_set( app, 1 );
														}
													}
													else{
														app.btl_pha = 7;
														fast_tag_set( app, 1 );
													}
													if( ( app.joyTrg & _KEY_DIR_SELECT ) != 0 ){
														app.tap_key_select = true;
													}
												}
												else{
													// Undo of the push above: the phase returns to the
													// value it had on entry.
													app.ret_btl_pha_idx--;
													app.btl_pha = app.ret_btl_pha[app.ret_btl_pha_idx];
												}
											}
										}
									}
								}
							}
						}
						else{
							// i keeps the cursor so an unchanged cursor shows that the key pressed
							// against an edge.
							i = app.itemIdx;
							if( app.item_show_mode == 6 ){
								// Mode 6 is a one-column list (column count 1); the cursor control
								// is skipped when bit 8 is held on the last item or bit 1 on the
								// first.
								if( ( ( app.joyCnt & 8L ) == 0 || app.itemIdx != ( app.have_item_list_max - 1 ) ) && ( ( app.joyCnt & 1L ) == 0 || app.itemIdx != 0 ) ){
									item_csr_ctrl3( app,
											( app.item_show_mode == 6 ? 3 : 4 ), 
											app.have_item_list_max , 1,
											ref app.itemIdx, ref app.itemIdxSta );
								}
							}
							else{
								item_csr_ctrl3( app,
										( app.item_show_mode == 6 ? 3 : 4 ), 
										app.have_item_list_max , 2,
										ref app.itemIdx, ref app.itemIdxSta );
							}
							if( i == app.itemIdx ){
								// Outside battle, a key at an edge leaves the list: bit 1 goes to
								// the group selector, or to the character switch with a single
								// group; bit 8 goes to the character switch.
								if( app.battle_flg == false ){
									if( ( app.joyCnt & 1L ) != 0 ){
										snd_req_sub( app, KEY_DIR_8, 1 );
										if( app.use_zoku_max == 1 ){
											app.selSys = 2;
										}
										else{
											app.selSys = 0;
										}
									}
									else if( ( app.joyCnt & 8L ) != 0 ){
										snd_req_sub( app, KEY_DIR_8, 1 );
										if( app.have_item_list_max > 0 ){
											app.selSys = 2;
										}
										else{
											app.selSys = 0;
										}
									}
								}
								else{
									if( ( app.joyCnt & 1L ) != 0 ){
										snd_req_sub( app, KEY_DIR_8, 1 );
										// In battle, bit 1 at an edge jumps to the page's last row
										// in the same column: item 9 gives 15, stepped back by 2
										// while past the end.
										app.itemIdx = ( app.itemIdx + 8 - 2 );
										while( app.have_item_list_max <= app.itemIdx ){
											app.itemIdx -= 2;
										}
									}
									else if( ( app.joyCnt & 8L ) != 0 ){
										snd_req_sub( app, KEY_DIR_8, 1 );
										// Bit 8 jumps to the first row in the same column:
										// itemIdxSta 8 with itemIdx 13 gives 9.
										app.itemIdx = ( app.itemIdxSta + ( app.itemIdx % 2 ) );
									}
								}
							}
						}
					}
					i = app.itemIdxSta;
					// menu_flick_ctrl may move itemIdxSta; the cursor moves by the same amount so
					// it stays on the same page slot, unless a jump target was set.
					flick_ret = menu_flick_ctrl( app, ref app.itemIdxSta, 8 );
					if( flick_ret != 0 ){
						if( app.menu_flick_jump_idx >= 0 ){
							app.itemIdx = app.itemIdxSta = app.menu_flick_jump_idx;
							if( app.menu_flick_jump_csr >= 0 ){
								app.itemIdx = app.menu_flick_jump_csr;
							}
							app.menu_flick_jump_idx = -1;
							app.menu_flick_jump_csr = -1;
						}
						else{
							app.itemIdx += app.itemIdxSta - i;
						}
						// Clamps to the last item, because a short final page can leave the
						// shifted cursor past the end.
						if( app.itemIdx >= app.have_item_list_max ){
							app.itemIdx = app.have_item_list_max - 1;
						}
					}
				}
			}
		}
	}
	
	void menu_skill_draw(GameLib app){
		chr_skill_draw( app, 0 );
	}
	
	void menu_skill_ret(GameLib app){
		// Goes back to the main menu selector, which has 12 entries, on the current selMnu, and
		// then closes the skill screen with kill_menu.
		app.selSys = 0;
		app.sftKeyChg2 = 0;
		app.show_chr_sel = 0;
		sel_ctrl_sub_init( app, 2, app.selMnu, 12, 6, 1 );
		app.menu_title = "MENU";
		kill_menu();
	}
	
	/*
	 * 使えるスキル一覧: the skills chr can use (chr_skill_have_chk) into have_item_list, those whose
	 * group is in the mask sel: bit g for group g (0-4 the elements of magic, ids below 108; 5 the
	 * skills, 108-172), -1 all, 0 the group of the current tab use_zoku_tbl[selGrp]. mode 1 and 16
	 * keep magic only, 17 skills only; 4 with sel -1 is the battle menu's skill tab. The menus
	 * (mode 0 and 4 with sel 0) first make the tabs: one per group chr has a skill in.
	 */
	void use_skill_list_set( GameLib app, int sel, int chr, int mode ){
		int skl, grp, mask;
		if( sel == 0 && ( mode == 0 || mode == 4 ) ){
			app.use_zoku_max = 0;
			for( grp = 0; grp < 6; grp++ ){
				for( skl = 0; skl < 173; skl++ ){
					if( ( skl < 108 ? skill_zoku_get( skl ) : 5 ) == grp && chr_skill_have_chk( app, chr, skl ) ){
						app.use_zoku_tbl[app.use_zoku_max++] = (short)grp;
						break;
					}
				}
			}
			if( app.use_zoku_max == 0 ){
				app.use_zoku_tbl[app.use_zoku_max++] = 0;
			}
			if( app.selGrp >= app.use_zoku_max ){
				app.selGrp = 0;
			}
		}
		mask = sel;
		if( sel == 0 ){
			mask = ( app.selGrp < app.use_zoku_max ) ? 1 << app.use_zoku_tbl[app.selGrp] : 0;
		}
		else if( mode == 4 && sel == -1 ){
			mask = 1 << 5;
		}
		app.have_item_list_max = 0;
		for( skl = 0; skl < 173; skl++ ){
			grp = ( skl < 108 ) ? skill_zoku_get( skl ) : 5;
			if( ( mask & ( 1 << grp ) ) == 0 || ( ( mode == 1 || mode == 16 ) && grp == 5 ) || ( mode == 17 && grp != 5 ) ){
				continue;
			}
			if( chr_skill_have_chk( app, chr, skl ) ){
				app.have_item_list[app.have_item_list_max++] = (short)skl;
			}
		}
	}
	
	/*
	 * A skill chr can use: learned (bit skl+1 of the block at 602 + chr*15), or given by an
	 * accessory its slot accepts (ring_soubi_ok_chk): the triples of ace_use_skill_type_tbl
	 * {0 its element's group / 1 the character's group, skill_data_tbl[6], skill_type_tbl}, as in
	 * menu_stat_skill_ace_list_set.
	 */
	bool chr_skill_have_chk( GameLib app, int chr, int skl ){
		int slot, n, grp, ace;
		int pidx = get_party_idx( app, chr );
		byte[] tbl;
		if( skl < 0 || skl >= 173 ){
			return false;
		}
		if( sint_bit_get( app, app.scr_hensu, 602 + chr * 15, 15, skl + 1 ) != 0 ){
			return true;
		}
		for( slot = 0; pidx >= 0 && slot < 4; slot++ ){
			ace = app.scr_hensu[soubi_idx_tbl[2 + slot] + chr];
			if( ace < 424 || ace >= 573 || ring_soubi_ok_chk( app, pidx, slot, ace ) != 1 ){
				continue;
			}
			tbl = ace_use_skill_type_tbl[ace - 424];
			for( n = 0; n + 2 < tbl.Length; n += 3 ){
				grp = ( tbl[n] == 0 ) ? item_dat_tbl[ace][1] : 5 + chr;
				if( skl >= skl_start_tbl[grp] && skl < skl_start_tbl[grp] + skl_max_tbl[grp]
					&& skill_type_tbl[skl] == tbl[n + 2] && skill_data_tbl[skl][6] == tbl[n + 1] ){
					return true;
				}
			}
		}
		return false;
	}
		
	/* ============================================================ */
	/* メニュー処理（陣形） */
	/* ============================================================ */
	
	/*
	 * 陣形設定値の初期化
	 */
	void menu_narabi_init(GameLib app){
		app.sftKeyChg = 3;
		// selCurPos below 0 means no character has been picked yet.
		app.selCurPos = -1; //陣形を設定するキャラ位置
		app.selPos = 0;
		narabi_chk( app );
		sel_ctrl_sub_init( app, 2, 0, app.player_max, 1, 0 );
		// selSubPos starts on the column of the character in slot 0.
		app.selSubPos = app.scr_hensu[( 538 + app.scr_hensu[( 269 + app.selPos )] )];
		app.menu_title = "陣　形";
	}
	
	/*
	 * ｷｰ入力の処理
	 */
	void menu_narabi_ctrl(GameLib app){
		int ctrl_flg = 0, tap_pos, tag_set_pos, swap_bup;
		
		// Grid taps are handled only while no key in mask 1225 is held.
		if( ( app.joyCnt & 1225L ) == 0 && ( app.joyTrg & 16760832L ) != 0 ){
			if( app.selCurPos < 0 ){
				tap_pos = get_sc_key_idx( app.joyTrg & 16760832L );
				// Each slot has two cells: index / 2 is the slot and index % 2 the column. Before
				// a pick, tapping the cursor's slot counts as select.
				tap_pos = ( tap_pos / 2 );
				if( tap_pos == app.selPos ){
					ctrl_flg = 1;
				}
				else{
					app.selPos = (short)tap_pos;
					app.selSubPos = app.scr_hensu[( 538 + app.scr_hensu[( 269 + app.selPos )] )];
					ctrl_flg = 1;
				}
			}
			else{
				tap_pos = get_sc_key_idx( app.joyTrg & 16760832L );
				// After a pick, a tap on the cell under the cursor confirms it; for example, slot
				// 2 column 1 is index 5. Any other cell moves the cursor there and confirms at
				// once.
				tag_set_pos = ( app.selPos * 2 ) + app.selSubPos;
				if( tap_pos == tag_set_pos ){
					ctrl_flg = 1;
				}
				else{
					app.selPos = (short)( tap_pos / 2 );
					app.selSubPos = (short)( tap_pos % 2 );
					ctrl_flg = 1;
				}
			}
		}
		// The first select picks the character at selPos; the second one moves that character to
		// selPos and selSubPos.
		if( ( app.joyTrg & _KEY_DIR_SELECT ) != 0 || ctrl_flg != 0 ){
			snd_req_sub( app, KEY_DIR_9, 1 );
			if( app.selCurPos < 0 ){
				app.selCurPos = app.selPos; //陣形を設定するキャラ位置
				app.selCurSubPos = app.scr_hensu[( 538 + app.scr_hensu[( 269 + app.selCurPos )] )];
			}
			else{
				// For example, A in slot 0 column 0 and B in slot 2 column 1, with target slot 2
				// column 1: the columns swap (A gets 1 and B gets 0), then the slots swap. With
				// target column 0 instead, A takes column 0 and B keeps column 1.
				if( app.scr_hensu[( 538 + app.scr_hensu[( 269 + app.selPos )] )] == app.selSubPos ){
					swap_bup = app.scr_hensu[( 538 + app.scr_hensu[( 269 + app.selCurPos )] )];
					app.scr_hensu[( 538 + app.scr_hensu[( 269 + app.selCurPos )] )] = app.scr_hensu[( 538 + app.scr_hensu[( 269 + app.selPos )] )];
					app.scr_hensu[( 538 + app.scr_hensu[( 269 + app.selPos )] )] = (short)swap_bup;
				}
				else{
					app.scr_hensu[( 538 + app.scr_hensu[( 269 + app.selCurPos )] )] = app.selSubPos;
				}
				// Swapping the slot entries of scr_hensu 269 moves the character itself; the
				// column was already set by character number.
				swap_bup = app.scr_hensu[( 269 + app.selCurPos )];
				app.scr_hensu[( 269 + app.selCurPos )] = app.scr_hensu[( 269 + app.selPos )];
				app.scr_hensu[( 269 + app.selPos )] = (short)swap_bup;
				app.selCurPos = -1; //陣形を設定するキャラ位置
			}
		}
		else if( ( app.joyCnt & 1L ) != 0 ){
			// Moving past the first or last slot clears selOptSta, which hands focus to the
			// strategy buttons with selOpt set to 1.
			tag_set_pos = app.selPos - 1;
			if( tag_set_pos < 0 ){
				snd_req_sub( app, KEY_DIR_8, 1 );
				app.selOptSta = 0;
				app.selOpt = 1;
			}
			else{
				app.selPos--;
				if( app.selPos < 0 ){
					app.selPos += app.player_max;
				}
				if( app.selCurPos < 0 ){
					app.selSubPos = app.scr_hensu[( 538 + app.scr_hensu[( 269 + app.selPos )] )];
				}
				if( app.player_max > 1 ){
					snd_req_sub( app, KEY_DIR_8, 1 );
				}
			}
		}
		else if( ( app.joyCnt & 8L ) != 0 ){
			tag_set_pos = app.selPos + 1;
			if( tag_set_pos >= app.player_max ){
				snd_req_sub( app, KEY_DIR_8, 1 );
				app.selOptSta = 0;
				app.selOpt = 1;
			}
			else{
				app.selPos++;
				if( app.selPos >= app.player_max ){
					app.selPos = 0;
				}
				if( app.selCurPos < 0 ){
					app.selSubPos = app.scr_hensu[( 538 + app.scr_hensu[( 269 + app.selPos )] )];
				}
				if( app.player_max > 1 ){
					snd_req_sub( app, KEY_DIR_8, 1 );
				}
			}
		}
		else if( ( app.joyCnt & 192L ) != 0 && app.selCurPos >= 0 ){
			if( ( app.joyCnt & 64L ) != 0 ){
				app.selSubPos++;
				if( app.selSubPos >= 2 ){
					app.selSubPos = 0;
				}
			}
			else if( ( app.joyCnt & 128L ) != 0 ){
				app.selSubPos--;
				if( app.selSubPos < 0 ){
					app.selSubPos = 1;
				}
			}
			snd_req_sub( app, KEY_DIR_8, 1 );
		} 
	}
	
	/*
	 * 陣形描画
	 */
	void menu_narabi_draw(GameLib app){
		int i, j, img_no, pv_key, player_max, wk_y;
		int chr_no;
		int line_h, win_no;

		// The top bar holds the instruction line; the two side panels describe column 0 (front,
		// left) and column 1 (back, right).
		window_draw( app, 6, 12, 948, 43, 4, 1, 900 / 9 );
		window_draw( app, 40, 203, 285, 120, 4, 4, 900 / 9 );
		window_draw( app, 630, 203, 285, 120, 4, 4, 900 / 9 );
		__setColor(app, 16777215);
		if( app.selCurPos < 0 ){
			drawString_sub( app, "移動させたいキャラを選んでください。", 480, 20, 9 );
		}
		else{
			drawString_sub( app, "移動させたい場所を選んでください。", 480, 20, 9 );
		}
		drawString_sub( app, "前　列", 185, 215, 9 );
		drawString_sub( app, "与えるダメージ１００％", 185, 251, 9 );
		drawString_sub( app, "受けるダメージ１００％", 185, 287, 9 );
		drawString_sub( app, "後　列", 775, 215, 9 );
		drawString_sub( app, "与えるダメージ６６％", 775, 251, 9 );
		drawString_sub( app, "受けるダメージ６６％", 775, 287, 9 );
		// Up to four members start lower, at y 120; five or more start at 82. Rows are always 76
		// apart.
		if( app.player_max < 5 ){
			wk_y = 120;
			line_h = 76;
		}
		else{
			wk_y = 82;
			line_h = 76;
		}
		for( player_max = app.player_max, i = 0; i < player_max; i++ ){
			chr_no = app.scr_hensu[( 269 + i )];
			for( j = 0; j < 2; j++ ){
				img_no = 16;
				win_no = 0;
				// The cursor highlight shows only while focus is in the grid (selOptSta not 0) and
				// sys_save[31] is set; the picked origin cell uses a different flag.
				if( i == app.selPos && j == app.selSubPos && app.sys_save[31] != 0 && app.selOptSta != 0 ){
					img_no |= 16384;
					win_no = 4;
				}
				else if( i == app.selCurPos && j == app.selCurSubPos ){
					img_no |= 81920;
					win_no = 4;
				}
				pv_key = 0;
				// Before a pick, only the cell a character occupies is tappable; after a pick,
				// every cell is, with key 14 + slot * 2 + column.
				if( app.selCurPos < 0 ){
					if( app.scr_hensu[( 538 + chr_no )] == j ){
						pv_key = 14 + i * 2 + j;
					}
				}
				else{
					pv_key = 14 + i * 2 + j;
				}
				// Each row is shifted 6 pixels right; for example, slot 2, column 1 is drawn at x
				// 364 + 12 + 130 = 506.
				window_draw( app, 364 + 6 * i + j * 130, wk_y + i * line_h, 78, 62, img_no, win_no, 900 / 9 );
				if( pv_key != 0 ){
					sys_key_req( pv_key, 364 + 6 * i + j * 130, wk_y + i * line_h, 78, 62, 1, 2 );
				}
			}
			// chr_draw_scale_half_flg is shared drawing state, so it is cleared again right after
			// the sprite.
			chr_draw_scale_half_flg = 1;
			img_no = 2;
			if( app.selCurPos >= 0 && app.selCurPos == i ){
				img_no = 3;
			}
			// The picked character uses pattern 3 instead of 2; sysTim % 24 selects the animation
			// frame.
			pv_key = chr_pat_get( app, ( 2 + app.scr_hensu[( 269 + i )] ), img_no, app.sysTim % 24 );
			gchr_draw_chr( app, 0, 364 + 6 * i + app.scr_hensu[( 538 + chr_no )] * 130 + 12, wk_y + i * line_h, (short)pv_key, 100, 100, 0, 0 );
			chr_draw_scale_half_flg = 0;
		}
	}
	
	void menu_narabi_ret(GameLib app){
		// Back while a character is picked cancels the pick and puts the cursor on that
		// character's cell.
		if( app.selCurPos >= 0 ){
			app.selPos = app.selCurPos;
			app.selSubPos = app.scr_hensu[( 538 + app.scr_hensu[( 269 + app.selPos )] )];
			app.selCurPos = -1;
		}
		else{
			// Otherwise the screen closes: image_ptn[1] is refreshed from the character now in
			// slot 0 and the main menu returns on item 7.
			app.image_ptn[1] = get_ply_ptn( app, app.scr_hensu[( 269 + 0 )] );
			app.selSys = 0;
			app.genCnt = 0;
			app.menu_title = "MENU";
			app.sub_cock_draw_cancel_flg = 0;
			app.selMnu = 7;
			sel_ctrl_sub_init( app, 1, app.selSys, 2, 1, 1 );
			kill_menu();
		}
	}
	
	
	/* ============================================================ */
	/* メニュー処理（陣形）以外 */
	/* ============================================================ */
	
	/*
	 * 陣形設定
	 */
	void jinkei_set(GameLib app, int jinkei_no){
	}
	
	
	/* ============================================================ */
	/* メニュー処理（戦略） */
	/* ============================================================ */
	
	/*
	 * 戦略設定値の初期化
	 */
	void menu_senryaku_init(GameLib app){
		// Resets both the button row (selOpt) and the shown panel (selEqu) to formation, on menu
		// item 17.
		app.sftKeyChg = 3;
		app.selGrp = 0;
		app.selOpt = 0;
		app.selOptSta = 0;
		app.selEqu = 0;
		app.genCnt = 0;
		app.selMnu = 17;
		// Reuses the formation setup, so the first panel is ready before the first draw.
		menu_narabi_init( app );
		// When the screen was not opened with the select key, focus starts in the grid (selOptSta
		// 1); otherwise it stays on the buttons.
		if( ( app.joyTrg & _KEY_DIR_SELECT ) == 0 ){
			app.selOptSta = 1;
		}
		// Registers the control, draw and back handlers as one menu level.
		add_menu( new Delegate(menu_senryaku_ctrl), new Delegate(menu_senryaku_draw), new Delegate(menu_senryaku_ret) );
	}
	
	/*
	 * ｷｰ入力の処理
	 */
	void menu_senryaku_ctrl(GameLib app){
		int ctrl_flg = 0;
		int bup;
		
		if( ( app.joyCnt & 1225L ) == 0 && ( app.joyTrg & 51539607552L ) != 0 ){ /* 決定キー */
			// The two buttons are key indexes 20 and 21. Tapping the other button sets ctrl_flg,
			// which switches panels at once below.
			bup = get_sc_key_idx( app.joyTrg & 51539607552L ) - 20;
			if( bup != app.selOpt ){
				app.selOpt = bup;
				ctrl_flg = 1;
				app.selOptSta = 1;
			}
		}
		// selOptSta 0 means focus is on the buttons; a tap is handled here even when focus is in
		// the panel.
		if( app.selOptSta == 0 || ctrl_flg != 0 ){
			if( ( app.joyTrg & _KEY_DIR_SELECT ) != 0 || ctrl_flg != 0 ){
				if( app.selEqu != app.selOpt ){
					snd_req_sub( app, KEY_DIR_9, 1 );
					app.sub_cock_draw_cancel_flg = 0;
					bup = app.selOpt;
					// selMnu becomes 17 or 18, and the init from the table is chosen by the same
					// index: 0 is formation and 1 is tactics.
					app.selMnu = 17 + app.selOpt;
					app.selEqu = bup;
					gameSystem.Delegate[] ddd = new gameSystem.Delegate[]{
							new gameSystem.Delegate(menu_narabi_init),
							new gameSystem.Delegate(menu_tactics_init),
					};
					ddd[bup](app);
				}
			}
			else if( ( app.joyCnt & 192L ) != 0 ){ /* 上下 */
				snd_req_sub( app, KEY_DIR_8, 1 );
				// With two buttons, (selOpt + 1) & 1 toggles between 0 and 1 in either direction.
				app.selOpt = ( app.selOpt + 1 ) & 1;
			}
			else if( ( app.joyCnt & 1L ) != 0 ){ /* 左 */
				// Left enters the panel at its last entry and right at its first. The tactics
				// selector has player_max + 1 entries.
				app.selOptSta = 1;
				if( app.selEqu == 0 ){ /* 陣形 */
					app.selPos = (short)( app.player_max - 1 );
					sel_ctrl_sub_init( app, 2, app.selPos, app.player_max, 1, 0 );
					app.selSubPos = app.scr_hensu[( 538 + app.scr_hensu[( 269 + app.selPos )] )];
				}
				else{
					app.selSys = app.player_max;
					sel_ctrl_sub_init( app, 0, app.selSys, app.player_max + 1, 1, 1 );
					tactics_cur_init( app );
				}
			}
			else if( ( app.joyCnt & 8L ) != 0 ){ /* 右 */
				app.selOptSta = 1;
				if( app.selEqu == 0 ){ /* 陣形 */
					app.selPos = 0;
					sel_ctrl_sub_init( app, 2, app.selPos, app.player_max, 1, 0 );
					app.selSubPos = app.scr_hensu[( 538 + app.scr_hensu[( 269 + app.selPos )] )];
				}
				else{
					app.selSys = 0;
					sel_ctrl_sub_init( app, 0, app.selSys, app.player_max + 1, 1, 1 );
					tactics_cur_init( app );
				}
			}
		}
		else if( app.selEqu == 0 ){ /* 陣形 */
			menu_narabi_ctrl( app );
		}
		else{
			menu_tactics_ctrl( app );
		}
	}
	
	/*
	 * 戦略描画
	 */
	void menu_senryaku_draw(GameLib app){
		int i;
		int player_max;
		int x_pos;
		int y_pos;
		int img_no;
		int win_flg;
		int bw_alpha;
		
		// player_max is fixed at 1 here and is used only as the row of sel_btn_pos_tbl.
		player_max = 1;
		for( i = 0; i < 2; i++ ){
			x_pos = 8 + sel_btn_pos_tbl[player_max, 0] + i * sel_btn_pos_tbl[player_max, 2];
			y_pos = 556;
			__setColor(app, 16777215);
			img_no = 0;
			win_flg = 16;
			bw_alpha = 900 / 9;
			// The focused button is drawn yellow only while focus is on the buttons and
			// sys_save[31] is set.
			if( i == app.selOpt && app.sys_save[31] != 0 && app.selOptSta == 0 ){
				img_no = 4;
				win_flg |= 16384;
				__setColor(app, 16776960);
			}
			window_draw( app, x_pos, y_pos , sel_btn_pos_tbl[player_max, 1], 70, win_flg, img_no, bw_alpha );
			drawString_sub( app, menu_sel_ans_str_tbl[21][i], x_pos + sel_btn_pos_tbl[player_max, 1] / 2, y_pos + 24, 9 );
			// An extra frame marks the panel that is currently shown.
			if( i == app.selEqu ){ 
				window_draw( app, x_pos - 6, y_pos - 6, sel_btn_pos_tbl[player_max, 1] + 12, 82, 0x00000100, 11, 900 / 9 );
			} 
			// Key ids 34 and 35 are registered for the two buttons.
			sys_key_req( 34 + i, x_pos, y_pos , sel_btn_pos_tbl[player_max, 1], 70, 1, 2 );
		}
		if( app.selEqu == 0 ){
			menu_narabi_draw( app );
		}
		else{
			menu_tactics_draw( app );
		}
	}
	
	void menu_senryaku_ret(GameLib app){
		int delegateIdxBk;
		
		// While efe_draw_flg is set, back only sets menu_ret_snd_cancel_flg.
		if( app.efe_draw_flg == 0 ){
			// A nonzero genCnt is cleared first, so the next back press goes on to close the
			// screen.
			if( app.genCnt != 0 ){
				app.genCnt = 0;
			}
			else{
				if( app.btl_jump == 0 ){
					// The sub-menu's ret may close the menu; a change in delegate_idx detects
					// that, and the main menu state is then restored.
					delegateIdxBk = delegate_idx;
					if( app.selEqu == 0 ){
						menu_narabi_ret( app );
					}
					else{
						menu_tactics_ret( app );
					}
					if( delegateIdxBk != delegate_idx ){
						app.image_ptn[1] = get_ply_ptn( app, app.scr_hensu[( 269 + 0 )] );
						app.sftKeyChg2 = 0;
						app.selMnu = 7;
						sel_ctrl_sub_init( app, 2, app.selMnu, 12, 6, 1 );
						app.selSys = 0;
						app.selGrp = 0;
						app.selOpt = 0;
						app.menu_title = "MENU";
					}
				}
				else{
					// When btl_jump is set, back returns to the battle command selector (5 entries
					// at selBtlBk) instead of the main menu, and the menu images are released.
					app.btl_jump = 0;
					app.sftKeyChg = 0;
					app.sftKeyChg2 = 6;
					sel_ctrl_sub_init( app, 0, app.selBtlBk, 5, 1, 1 );
					app.ply_stat_draw_flg = 1;
					app.sync_time = 80;
					app.ply_stat_draw_flg = 2;
					shared_data.key_spr_not_draw = 1;
					shared_data.sys_window_flg |= 32;
					menu_bup_sub_img_del( app );
					kill_menu();
					app.menu_title = "MENU";
				}
			}
		}
		else{
			menu_ret_snd_cancel_flg = 1;
		}
	}
}
