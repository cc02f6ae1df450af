/*
 * Runs the in-game item menu: menu_item_ctrl reads input each frame and updates state kept on app
 * (tab selGrp, cursor itemIdx, page start itemIdxSta, focus selSys, mode bits in mnuFlg), and
 * menu_item_draw renders from that same state. The weapon tab lets the player mark several rows in
 * shop_price_list, then a yes/no prompt removes them and rebuilds the list from scr_hensu. Using
 * an item either hands control to a battle phase or opens a target or yes/no selection. A warp
 * item calls menu_item_warp_init, which builds a town list and pushes a new ctrl/draw/ret menu.
 * menu_item_ret closes the menu, or only the discard prompt while it is open.
 */
using UnityEngine;
using System;
using UnityEngine.UI;

public partial class gameSystem {
	private int[][]	item_dat_tbl							= System.Linq.Enumerable.ToArray(System.Linq.Enumerable.Select(System.Linq.Enumerable.Range(0, 600), i => i == 1 ? new int[] {0x90, 0, 1, 0} : i == 100 || i == 101 ? new int[] {1, 1, 0, 1} : new int[4]));	// placeholder: items 0-599 (584, 585 and 599 are read by the battle result) with no flags, group, effect or wearers, but for the map script's two: 1 a healing item (0x10 used in the field, 0x80 in battle; heal code 1), 100 and 101 (forged from 100) weapons (kind 1) character 0 wears
	private int[]	item_grp_tbl							= {0, 1, 2, 3, 4};	// placeholder: the item menu's five tabs list by item_list_make mode 0-4 (items, held weapons, armour, accessories, key items)
	/// <summary>
	/// Read by menu_item_warp_init: each entry holds two candidate ids, and the first one that is
	/// not negative and has its scenario bit set is listed.
	/// </summary>
	private short[][]	map_bit_tbl							= {};
	/// <summary>
	/// Read by menu_item_warp_init, indexed by the value from get_now_world; each row lists indexes
	/// into map_bit_tbl.
	/// </summary>
	private int[][]	mini_map_town_point					= {};
	
	/// <summary>
	/// yoko is the number of items per page: 8 normally, 6 on tab 1. The list has two columns, so
	/// one row holds two entries and vertical moves step by 2.
	/// </summary>
	private void menu_item_ctrl(gameSystem.GameLib app){
		int sel;
		int b, c, d;
		int q = 0;
		int flg = 0;
		int yoko = 8;
		if(app.selGrp == 1){	// 保有
			yoko = 6;
		}

		// Discard-confirm mode. With genCnt 0 the yes/no prompt is active; with genCnt 1 the
		// result message waits for a key to close it.
		if((app.mnuFlg & 134217728) != 0){
			if(app.genCnt == 0){
				// Touch on one of the two answers: tapping the answer already selected confirms
				// through q. With touch_mode set, tapping a new answer also confirms at once.
				if((app.joyCnt & 1225L) == 0L 
					&& (app.joyTrg & 49152L) != 0L){
					sel = get_sc_key_idx(app.joyTrg & 49152L);
					if(app.selAsk != sel){
						app.selAsk = sel;
						if(touch_mode == 0){
							snd_req_sub(app, KEY_DIR_8, 1);
						}else{
							q = 1;
						}
					}else{
						q = 1;
					}
				}

				if((app.joyTrg & _KEY_DIR_SELECT) != 0L || q != 0){
					snd_req_sub(app, KEY_DIR_9, 1);
					// Answer 1 removes every marked row, then rebuilds the weapon list from
					// scr_hensu[1700..1849], taking each slot whose value is not -1.
					if(app.selAsk == 1){
						app.genCnt = 1;
						for(b = 0; b < app.have_item_list_max; b++){
							if(app.shop_price_list[b] != 0){
								del_have_wep_item_list(app, app.shop_item_list[b], 0);
							}
						}
						
						del_have_wep_item_list(app, -1, 1);
						app.have_item_list_max = 0;
						for(b = 0; b < 150; b++){
							if(app.scr_hensu[1700 + b] != -1){
								app.shop_item_list[app.have_item_list_max++] = (short)b;
							}
						}
						
						wep_sort_list(app, app.shop_item_list, 0, app.have_item_list_max);
						for(b = 0; b < app.have_item_list_max; b++){
							// The item id is the slot's low byte plus 100. Example: slot value
							// 0x0203 gives 3 + 100 = item 103. Clearing shop_price_list drops all
							// marks.
							app.have_item_list[b] = (short)((app.scr_hensu[1700 + app.shop_item_list[b]] & 0xFF) + 100);
							app.shop_price_list[b] = 0;
						}

						// Example with 6 per page: max 13 and start 12 leaves start at 12. Max 12
						// and start 12 gives (12/6)*6 = 12, equal to max, so the start drops to 6
						// and the cursor moves back one.
						if(app.have_item_list_max <= 6){	// 保有6個以下はスクロールしない.
							app.itemIdxSta = 0;
						}else if((app.itemIdxSta + 6) > app.have_item_list_max){	// 全部捨てて6個以下になっていたら開始位置補正する.
							app.itemIdxSta = (app.have_item_list_max / 6) * 6;
							if(app.itemIdxSta == app.have_item_list_max){
								app.itemIdxSta -= 6;
								app.itemIdx--;
							}
						}
						//カーソル位置補正
						while(((app.have_item_list_max > 0) && (app.itemIdx >= app.have_item_list_max))){
							app.itemIdx--;
						}
					}else{
						app.mnuFlg &= ~134217728;
						app.use_item_num = -1;
					}
				}else if((app.joyTrg & 192L) != 0L){
					snd_req_sub(app, KEY_DIR_8, 1);
					app.selAsk = (app.selAsk + 1) & 0x01;
				}
			}else if((app.joyTrg & 17408L) != 0L){
				snd_req_sub(app, KEY_DIR_9, 1);
				app.mnuFlg &= ~134217728;
				app.use_item_num = -1;
				app.genCnt = 0;
				if(app.have_item_list_max <= 0){ 
					app.selSys = 0;
					sel_ctrl_init(app, 1, app.selGrp, 5);
				}
			}
		}else if((app.mnuFlg & 268435584) == 0 && app.item_chg_flg == 0){
			// Touch input is read only while the joyCnt bits in 1225 are clear and the menu is not
			// sliding sideways.
			if((app.joyCnt & 1225L) == 0L 
				&& app.menu_pos_add_x == 0){
				// Tab taps. Switching tabs rebuilds the list with item_list_make using the
				// item_grp_tbl mode and resets the cursor. Focus goes into the list only if the
				// new list has entries. item_dust_flg 1 enables the discard row on tab 1. Tapping
				// the current tab while on the tab row just moves focus into a non-empty list.
				if((app.joyTrg & 507904L)!= 0L)
				{
					sel = get_sc_key_idx(app.joyTrg & 507904L);
					if(app.selGrp != sel){
						snd_req_sub(app, KEY_DIR_8, 1);
						app.selGrp = sel;
						app.itemIdx = 0;
						app.itemIdxSta = 0;
						item_list_make(app, item_grp_tbl[app.selGrp]);
						sel_ctrl_init(app, 1, app.selGrp, 5);
						app.selSys = 0;
						if(app.have_item_list_max > 0){
							app.selSys = 1;
						}
						app.item_dust_flg = 0;
						if(app.selGrp == 1){
							app.item_dust_flg = 1;
						}
					}else if(app.selSys == 0 && app.have_item_list_max > 0){
						snd_req_sub(app, KEY_DIR_9, 1);
						app.selSys = 1;
					}
					// flg = 1 skips the key-driven handling below for this frame.
					flg = 1;
				}else if((app.joyTrg & 133693440L) != 0L){
					// The key index minus 5 is the slot on the page; adding itemIdxSta gives the
					// list index. Example: start 8, key index 7 gives 7 - 5 + 8 = 10. Tapping the
					// item already under the cursor sets q = 1, which acts as confirm below.
					sel = get_sc_key_idx(app.joyTrg & 133693440L) - 5 + app.itemIdxSta;
					if(app.itemIdx != sel){
						snd_req_sub(app, KEY_DIR_8, 1);
						app.itemIdx = sel;
					}else{
						q = 1;
					}

					app.selSys = 1;
				}else if((app.joyTrg & 134217728L)!= 0L)
				{
					// q = 2 is a tap on the discard button, handled with the discard-confirm path
					// below.
					q = 2;
				}
			}

			if(flg == 0){
				// Focus is on the tab row: sel_ctrl returns the tab under the cursor.
				if(app.selSys == 0 && app.menu_pos_add_x == 0){
					sel = sel_ctrl(app);
					
					if(sel != app.selGrp){
						app.selGrp = sel;
						app.itemIdx = 0;
						app.itemIdxSta = 0;
						item_list_make(app, item_grp_tbl[app.selGrp]);
						app.item_dust_flg = 0;
						if(app.selGrp == 1){
							app.item_dust_flg = 1;
						}
					}else if(app.have_item_list_max > 0){
						// Key bit 1 enters the list on the bottom row of the page, stepping back 2
						// until inside the list. Example: yoko 8, start 0, 5 items gives 6, then
						// 4. Key bit 8 enters at the page start.
						if((app.joyTrg & 1L) != 0L){
							snd_req_sub(app, KEY_DIR_8, 1);
							app.selSys = 1;
							app.itemIdx = app.itemIdxSta + yoko - 2;
							while((app.itemIdx >= app.have_item_list_max)){
								app.itemIdx -= 2;
							}
						}else if((app.joyTrg & 8L) != 0L){
							snd_req_sub(app, KEY_DIR_8, 1);
							app.selSys = 1;
							app.itemIdx = app.itemIdxSta;
						}
					}
				}else{	// アイテム選択中
					// temp is the start index of the last page. Example: 13 items, 6 per page
					// gives 12. Exactly 12 items gives 12, reduced to 6.
					int temp = (app.have_item_list_max / yoko) * yoko;
					if(temp == app.have_item_list_max){
						temp -= yoko;
					}
					//　フリック情報による 項目の移動
					int move_i = menu_flick_chk(app, app.itemIdxSta, temp);
					if(move_i == 0){
						// The page count rounds up. Example: 13 items, 6 per page gives (13 + 5) /
						// 6 = 3 pages.
						move_i = page_window_touch_ctrl(app, 480, 184, KEY_DIR_14, KEY_DIR_22, (app.have_item_list_max + yoko - 1) / yoko, app.itemIdxSta / yoko);
						if(move_i > 0){//ページ送りの操作
							// Tapping another page starts a scroll to it; tapping the current page
							// only resets the page window.
							if(move_i - 1 != (app.itemIdxSta / yoko)){
								snd_req_sub(app, KEY_DIR_9, 1);	// 決定音
								menu_flick_set(app, move_i - 1, app.itemIdxSta, yoko, 0);
							}else{
								page_window_touch_init(app);
							}
						}
					}else if(move_i == 2){	//　手動によるスクロール
						menu_flick_set(app, 0, app.itemIdxSta, yoko, 1);
					}else if(move_i == 3){	//　手動によるスクロール
						menu_flick_set(app, temp / yoko, app.itemIdxSta, yoko, 1);
					}
					
					if(move_i == 0){
						// && binds tighter than ||, so a q == 1 tap confirms even while the
						// discard row (item_dust_flg 2) has focus.
						if(app.item_dust_flg != 2 && (app.joyTrg & (_KEY_DIR_SELECT)) != 0L || q == 1){
							if(app.item_dust_flg >= 2){
								app.item_dust_flg = 1;
							}
							if(app.have_item_list_max > 0){
								if(app.selGrp == 0){
									app.joy_wait = 3;
									// In battle, column 2 of item_dat_tbl (the effect code) and
									// exp_up_item_use_chk decide whether the item can be used. On
									// use, the current btl_pha is pushed onto ret_btl_pha and the
									// cursor is saved in the Keep fields. Effect KEY_DIR_18 goes
									// to phase 7 with the area target from item_effect_no_tbl; all
									// others go to phase 6.
									if(app.battle_flg){
										if(item_dat_tbl[app.have_item_list[app.itemIdx]][2] != KEY_DIR_16
											|| item_dat_tbl[app.have_item_list[app.itemIdx]][2] == KEY_DIR_28
											|| item_dat_tbl[app.have_item_list[app.itemIdx]][2] == 76
											|| (living_chr_get(app, 0) + jyogai_chk(app, 0)) != app.btl_ply_max){
											if(exp_up_item_use_chk(app, app.have_item_list[app.itemIdx]) != 0){
												sel = app.btl_pha;
												app.btl_pha = 6;
												app.btl_com_dat = 3;
												app.tag_set_flg = false;
												app.not_flip_cnt = 1;
												app.itemIdxKeep = app.itemIdx;
												app.itemIdxStaKeep = app.itemIdxSta;
												if(item_dat_tbl[app.have_item_list[app.itemIdx]][2] == KEY_DIR_18){
													app.area_check = 0;
													app.btl_pha = 7;
													app.skillIdxSta = item_effect_no_tbl[app.have_item_list[app.itemIdx]][4];
													fast_tag_set_sub(app, 1, 0, item_effect_no_tbl[app.have_item_list[app.itemIdx]][1]);
												}else{
													fast_tag_set_sub(app, 0, 0, item_effect_no_tbl[app.have_item_list[app.itemIdx]][1]);
													btl_alpha_pos_reset(app);
												}
												if((app.joyTrg & (_KEY_DIR_SELECT)) != 0L){
													app.tap_key_select = true;
												}
												snd_req_sub(app, KEY_DIR_9, 1);
												app.ret_btl_pha[app.ret_btl_pha_idx++] = sel;
											}
										}
									}else{
										// Outside battle, an item can be used only if its scr_flg
										// entry is set. Ids below 573 use 720 + id; ids from 573
										// up use 600 + (id - 573). Example: item 580 reads
										// scr_flg[607]. Column 0 must also have the KEY_DIR_2 bit.
										d = 720;
										b = app.have_item_list[app.itemIdx];
										if(app.have_item_list[app.itemIdx] >= 573){
											d = 600;
											b = app.have_item_list[app.itemIdx] - 573;
										}
										if(app.scr_flg[d + b] != 0 && (item_dat_tbl[app.have_item_list[app.itemIdx]][0] & KEY_DIR_2) != 0){
											snd_req_sub(app, KEY_DIR_9, 1);
											app.sftKeyChg2 = 0;
											app.max_use_flg = 0;
											// These effect codes open a two-choice selection
											// (item_use_mode 2). Three of them are refused with a
											// dialog when the map or scenario values shown block
											// them.
											if(item_dat_tbl[app.have_item_list[app.itemIdx]][2] == KEY_DIR_27
												|| item_dat_tbl[app.have_item_list[app.itemIdx]][2] == KEY_DIR_29
												|| item_dat_tbl[app.have_item_list[app.itemIdx]][2] == KEY_DIR_30
												|| (item_dat_tbl[app.have_item_list[app.itemIdx]][2] >= 7 && item_dat_tbl[app.have_item_list[app.itemIdx]][2] <= 10)
												|| (item_dat_tbl[app.have_item_list[app.itemIdx]][2] >= KEY_DIR_7 && item_dat_tbl[app.have_item_list[app.itemIdx]][2] <= KEY_DIR_8)
												|| item_dat_tbl[app.have_item_list[app.itemIdx]][2] == KEY_DIR_28 || item_dat_tbl[app.have_item_list[app.itemIdx]][2] == 76 || item_dat_tbl[app.have_item_list[app.itemIdx]][2] == 65)
											{
												if(item_dat_tbl[app.have_item_list[app.itemIdx]][2] == KEY_DIR_29 && (map_escape_tbl[app.scr_hensu[260]][0] < 0 || app.scr_hensu[264] != 0)
												|| item_dat_tbl[app.have_item_list[app.itemIdx]][2] == KEY_DIR_30 && app.scr_hensu[1089] != 0
												|| item_dat_tbl[app.have_item_list[app.itemIdx]][2] == KEY_DIR_27 && app.scr_flg[183] != 0){
													app.sftKeyChg = 0;
													app.dialogFlg = 2;
													dialog(app, "使用できませんでした｡");
												}else
												{
													app.item_use_mode = 2;
													app.selUse = 0;
													sel_ctrl_init(app, 1, app.selUse, 2);
													app.mnuFlg |= 128;
													if(item_dat_tbl[app.have_item_list[app.itemIdx]][2] <= KEY_DIR_8){
														app.max_use_flg = 1;
													}
												}
											}else if(item_dat_tbl[app.have_item_list[app.itemIdx]][2] == KEY_DIR_MENU){
												if(app.scr_hensu[SYS_KEY_BUTTON_ON] == 0 && app.scr_hensu[299] <= 0){
													app.mnuFlg |= 1048576;
													menu_item_warp_init(app, new gameSystem.Delegate(menu_item_draw));
													app.item_use_mode = 1;
												}else{
													app.sftKeyChg = 0;
													app.dialogFlg = 2;
													dialog(app, "使用できませんでした｡");
												}
											}else{
												app.item_use_mode = 1;
												app.selUse = 0;
												sel_ctrl_init(app, 1, app.selUse, app.player_max);
												if(item_dat_tbl[app.have_item_list[app.itemIdx]][2] == 73){
													app.mnuFlg |= 268435456;
												}else{
													app.mnuFlg |= 128;
												}
												// The listed effect codes set max_use_flg.
												if(item_dat_tbl[app.have_item_list[app.itemIdx]][2] <= KEY_DIR_8
												|| (item_dat_tbl[app.have_item_list[app.itemIdx]][2] >= KEY_DIR_20 
														&& item_dat_tbl[app.have_item_list[app.itemIdx]][2] <= KEY_DIR_25)
												|| (item_dat_tbl[app.have_item_list[app.itemIdx]][2] >= 69 
														&& item_dat_tbl[app.have_item_list[app.itemIdx]][2] <= 72)
												|| item_dat_tbl[app.have_item_list[app.itemIdx]][2] == KEY_DIR_26
												|| item_dat_tbl[app.have_item_list[app.itemIdx]][2] == 74
												|| item_dat_tbl[app.have_item_list[app.itemIdx]][2] == 77
												|| item_dat_tbl[app.have_item_list[app.itemIdx]][2] == 78)
												{
													app.max_use_flg = 1;
												}
											}
											// use_item_num keeps the chosen id for the follow-up
											// selection and for the description panel.
											app.use_item_num = app.have_item_list[app.itemIdx];
											app.use_item_wait_cnt = 0;
											app.last_cur_col = app.cur_col;
											app.max_use_mode = 0;
										}
									}
								}else if(app.selGrp == 1){
									snd_req_sub(app, KEY_DIR_9, 1);
									if((item_dat_tbl[app.have_item_list[app.itemIdx]][0] & USER_KEY_BUTTON_MAX) != 0){
										app.sftKeyChg = 0;
										app.dialogFlg = 2;
										dialog(app, "このアイテムは捨てられません｡");
									}else{
										if(app.shop_price_list[app.itemIdx] == 0){
											app.shop_price_list[app.itemIdx] = 1;
										}else{
											app.shop_price_list[app.itemIdx] = 0;
										}
									}
								}
							}
						}else{
							// Confirm on the discard button (key while item_dust_flg is 2, or a q
							// == 2 tap) opens the prompt only if at least one row is marked.
							if(app.selGrp == 1 && app.selSys == 1 && app.have_item_list_max > 0 
									&& (app.item_dust_flg == 2 && (app.joyTrg & _KEY_DIR_SELECT) != 0L || q == 2)){
								c = 0;
								
								for(; c < app.have_item_list_max; c++){
									if(app.shop_price_list[c] != 0){
										break;
									}
								}
								if(c < app.have_item_list_max){
									snd_req_sub(app, KEY_DIR_9, 1);
									app.mnuFlg |= 134217728;
									app.use_item_num = app.have_item_list[app.itemIdx];
									app.selAsk = 0;
								}
							}else{
								sel = app.itemIdx;
								if(app.item_dust_flg != 2){
									// Moves the cursor in a grid of yoko/2 rows by 2 columns. This
									// is skipped while focus is on the discard button.
									item_csr_ctrl3(app, yoko/2, app.have_item_list_max, 2, ref app.itemIdx, ref app.itemIdxSta);
								}
								// The cursor did not move, so it hit an edge. Outside battle, key
								// bits 1 and 8 move focus between the list, the discard row
								// (item_dust_flg 2) and the tab row (selSys 0). Tabs without a
								// discard row go straight to the tab row.
								if(sel == app.itemIdx){
									if(!app.battle_flg){
										if((app.joyCnt & 1L) != 0L){
											snd_req_sub(app, KEY_DIR_8, 1);
											if(app.item_dust_flg == 2){
												app.item_dust_flg = 1;
												app.itemIdx = app.itemIdxSta + yoko - 2;
												while((app.itemIdx >= app.have_item_list_max)){
													app.itemIdx -= 2;
												}
											}else if(app.item_dust_flg == 1){
												app.item_dust_flg = 2;
											}else{
												app.selSys = 0;
											}
										}else if((app.joyCnt & 8L) != 0L){
											snd_req_sub(app, KEY_DIR_8, 1);
											if(app.item_dust_flg == 1){
												app.item_dust_flg = 2;
											}else if(app.item_dust_flg == 2){
												app.item_dust_flg = 1;
												app.itemIdx = app.itemIdxSta;
											}else{
												app.selSys = 0;
											}
										}else if((app.item_dust_flg == 2) && (app.joyCnt & 192L) != 0L){
											snd_req_sub(app, KEY_DIR_8, 1);
											app.item_dust_flg = 1;
											app.selSys = 0;
										}
									}else if((app.joyCnt & 1L) != 0L){
										snd_req_sub(app, KEY_DIR_8, 1);
										app.itemIdx = app.itemIdx + yoko - 2;
										while((app.itemIdx >= app.have_item_list_max)){
											app.itemIdx -= 2;
										}
									}else if((app.joyCnt & 8L) != 0L){
										snd_req_sub(app, KEY_DIR_8, 1);
										app.itemIdx = app.itemIdxSta + (app.itemIdx % 2);
									}
								}
							}
						}
					}
					// menu_flick_ctrl moves itemIdxSta. The cursor follows by the same offset, or
					// jumps to the pending jump index and cursor, which are then cleared to -1. It
					// is finally clamped to the last entry.
					c = app.itemIdxSta;
					move_i = menu_flick_ctrl(app, ref app.itemIdxSta, yoko);
					if(move_i != 0){
						if(app.menu_flick_jump_idx >= 0){
							app.itemIdx = app.itemIdxSta = app.menu_flick_jump_idx;
							if(app.menu_flick_jump_csr >= 0){
								app.itemIdx = app.menu_flick_jump_csr;
							}
							app.menu_flick_jump_idx = -1;
							app.menu_flick_jump_csr = -1;
						}else{
							app.itemIdx += (app.itemIdxSta - c);
						}
						if(app.itemIdx >= app.have_item_list_max){
							app.itemIdx = (app.have_item_list_max - 1);
						}
					}
				}
			}
		}
	}

	/// <summary>
	/// Draws the item menu from the state that menu_item_ctrl sets. On tab 1 the list uses 6 per
	/// page and a wider layout with its own offsets.
	/// </summary>
	private void menu_item_draw(gameSystem.GameLib app){
		int a, sel, c, d, e, f;
		int yoko = 8;
		int offset_x;
		int win_width, icon_width, y_pos, item_nam_width;
		int help_adjust = 0;

		// One icon pattern per tab, drawn in a row 95 pixels apart. In battle only the first is
		// drawn, at a fixed spot.
		int[] ptn = {57, 80, KEY_SENSOR_INIT, KEY_DIR_ALL, KEY_DIR_MAX};
		offset_x = 86;
		icon_width = 383;
		win_width = 74;
		item_nam_width = 404;
		y_pos = 80;
		if(app.selGrp == 1){	// 武器
			yoko = 6;
			offset_x = KEY_DIR_25;
			icon_width = 430;
			win_width = 102;
			item_nam_width = 450;
			y_pos = 111;
			help_adjust = 9;
		}
		if(app.battle_flg){
			draw_ptn_sub2(app, ptn[0], 448, 559, 100, 100, 0, 100, 100, 0, 0, 0, 0, 0, 0);
		}else{
				for(a = 0; a < ptn.Length; a++)
				{
					sel = SYS_KEY_BUTTON_ON;
					c = 100;	// 拡大率
					d = 100;	// 透過率
									
					e = 268;
					f = KEY_DIR_6;
					if(a == app.selGrp){
						// The selected tab's icon alpha follows icade_col_par_get while that
						// setting is on and focus is on the tab row.
						if(app.sys_save[KEY_DIR_17] != 0 && app.selSys == 0){
							if(app.dialogFlg == 0){
								d = icade_col_par_get();
							}else{
								d = icade_col_par_get_sub(1, app.diaTim);
							}
						}
						window_draw(app, (e + (a * 95)) - 6, f - 6, 80, 80, sel, 11, 100);
					}
					draw_ptn_sub2(app, ptn[a], (e + (a * 95)), f, c, c, 0, 100, d, 0, 0, 0, 0, 0, 0);
					
					// Tab tap areas use key ids 14 + tab. They are registered only while no mode
					// bit in this mask is set, no dialog is open and the menu is not sliding.
					if((app.mnuFlg & 403710080) == 0 && app.dialogFlg == 0
							&& app.menu_pos_spd_x == 0)
					{
						sys_key_req(14 + a, e + a * 95, f, get_ptn_width(app, ptn[a])*c/100, get_ptn_height(app, ptn[a])*c/100, 1, 2);
					}
				}
			// The discard button is drawn yellow when it has focus and grey when no row is marked.
			if(app.selGrp == 1 && app.item_dust_flg != 0)	// 捨てる(フリーズ)関係の表示.
			{
				__setColor(app, 0xFFFFFF);
				setShadowColor(app, 0);
				d = KEY_DIR_2;
				sel = 0;
				if(app.sys_save[KEY_DIR_17] != 0 && app.item_dust_flg == 2 && app.selSys != 0){
					d |= 0x4000;
					if((app.mnuFlg & 134217728) != 0){
						d = KEY_DIR_2;
					}
					sel = 4;
					__setColor(app, 0xFFFF00);
				}
				a = 0;
				if((app.mnuFlg & 134217728) == 0){
					a = KEY_DIR_13;
				}
				
				for(e = 0; e < app.have_item_list_max; e++){
					if(app.shop_price_list[e] != 0){
						break;
					}
				}
				if(e >= app.have_item_list_max){
					__setColor(app, 0x949494);
				}
				
				draw_win_cur_area(app, KEY_DIR_25, KEY_DIR_6, 200, 70, d, sel, 100, a);
				drawString_sub(app, "捨てる", 139, KEY_DIR_28, 9);
			}
		}
		// While a page jump is pending, the page indicator already shows the target page.
		if(app.menu_flick_jump_idx >= 0){
			page_window_draw(app, 480, 178, KEY_DIR_14, KEY_DIR_22, (app.have_item_list_max + yoko - 1) / yoko, app.menu_flick_jump_idx / yoko, 0, 960);
		}else{
			page_window_draw(app, 480, 178, KEY_DIR_14, KEY_DIR_22, (app.have_item_list_max + yoko - 1) / yoko, app.itemIdxSta / yoko, app.menu_pos_add_x, 960);
		}
		window_draw(app, 6, 96, 948, 74, 4, 1, 100);
		drag_area_set(0, -screen_ofx, -screen_ofy, screen_width, screen_height, 0,0,0,0,0,0,0,0);
		// b is the item to describe: the cursor item if it is usable (same scr_flg rule as in
		// ctrl) or, on tab 1, if its id is 100 to 353. While a selection with bit 128 is open it
		// is use_item_num instead.
		int b = -1;
		if((app.mnuFlg & 134217728) == 0){
			if(app.have_item_list_max > 0){
				if(app.selGrp != 1 && ((app.have_item_list[app.itemIdx] < 573 && app.scr_flg[720 + app.have_item_list[app.itemIdx]] != 0) || (app.have_item_list[app.itemIdx] >= 573 && app.scr_flg[600 + app.have_item_list[app.itemIdx] - 573] != 0)) || (app.selGrp == 1 && app.have_item_list[app.itemIdx] >= 100 && app.have_item_list[app.itemIdx] < 354)){
					if((app.mnuFlg & 128) == 0){
						b = app.have_item_list[app.itemIdx];
					}else{
						b = app.use_item_num;
					}
				}
			}else if(app.use_item_num > 0){
				b = app.use_item_num;
			}
		}else if(app.have_item_list_max > 0){
			b = app.have_item_list[app.itemIdx];
		}
		// Each item has two description lines at 2b and 2b + 1 in item_setumei_tbl. Example: item
		// 101 uses entries 202 and 203.
		if(b >= 0 && b < 693 && app.selSys != 0 && app.menu_pos_spd_x == 0)
		{
			__setColor(app, 0xFFFFFF);
			setShadowColor(app, 0);
			if(app.item_dust_flg == 2){
				drawString_sub(app, "選択した武器を捨てます。", 480, 105, 9);
			}else{
				for(a = 0; a < 2; a++){
					drawString_sub(app, get_quest_setumei_chg(app, item_setumei_tbl[(b << 1) + a]), 480, 111 + a*KEY_DIR_18 - 6, 9);
				}
			}
		}
		// a gives item_list_draw2 the list state: 2 while a yes/no, target or warp overlay is up,
		// 1 while focus is on the tabs or the discard button, otherwise 0.
		a = 0;
		if((app.mnuFlg & 128) != 0 || (app.mnuFlg & 1048576) != 0
				|| ((app.mnuFlg & 134217728) != 0 && app.sys_save[KEY_DIR_17] == 0)){	// YES/NO部分
			a = 2;
		}else if(app.selSys == 0 || app.item_dust_flg == 2){	// アイテム一覧部分
			a = 1;
		}
		item_list_draw2(app, offset_x, 215, icon_width, win_width, item_nam_width, y_pos, 
							app.have_item_list, item_nam_tbl, app.itemIdxSta, yoko, app.have_item_list_max, 2, app.itemIdx, a, help_adjust, 0, KEY_DIR_5);
		// The scroll arrows appear only with more than one page and no open mode. They bob with
		// sysTim and register the scroll up and down keys.
		if(app.have_item_list_max > yoko && ((app.mnuFlg & 402653312) == 0) && app.item_chg_flg == 0 && app.selSys != 0 && app.item_dust_flg != 2){
			draw_ptn_sub2(app, 254, 10 - (app.sysTim / 4) % 4, 288, 100, 100, 0, 70, 100, 0, 0, 0, 0, 0, 0);
			sys_key_req(KEY_DIR_SC_UP, 10, 290, KEY_DIR_ANA_ALL, 60, 1, 2);
			
			draw_ptn_sub2(app, 255, 900 + (app.sysTim / 4) % 4, 288, 100, 100, 0, 70, 100, 0, 0, 0, 0, 0, 0);
			sys_key_req(KEY_DIR_SC_DN, 895, 290, KEY_DIR_ANA_ALL, 60, 1, 2);
		}
		// The warp map is drawn while bit 1048576 is set. The discard prompt instead dims the
		// screen with a half-alpha black fill.
		if((app.mnuFlg & 1048576) != 0)
		{
			world_map_show(app);
			if(app.efe_draw_flg != 0){
				efe_draw(app);
			}
		}else if((app.mnuFlg & 134217728) != 0)
		{
			fillRectRGB(0, 0, 960, 640, 0x7F<<24, 0, 1);
			if(app.genCnt == 0){
				// genCnt 0 shows the yes/no prompt. Otherwise the result message is shown and the
				// whole screen is registered as key 14 to close it.
				sel_window_draw(app, 8, 205, menu_sel_str_tbl[KEY_DIR_10], menu_sel_ans_str_tbl[KEY_DIR_10], 2, app.selAsk, 14, 0);
			}else{
				window_draw(app, 8, 205, 944, 230, 1, 5, 100);
				__setColor(app, 0xFFFFFF);
				setShadowColor(app, 0);
				drawString_sub(app, "武器を捨てました。", 480, 307, 9);
				draw_ptn(app, 214, 902, 355 + (app.sysTim / 4) % 5);
				sys_key_req(14, -screen_ofx, -screen_ofy, screen_width, screen_height, 1, 2);
			}
		}
	}

	/// <summary>
	/// Back action. Outside the discard prompt it resets focus and the discard row, returns the
	/// main menu cursor, requests a resource unload and closes this menu. Inside the prompt it only
	/// closes the prompt.
	/// </summary>
	private void menu_item_ret(gameSystem.GameLib app){
		if((app.mnuFlg & 134217728) == 0){
			app.selSys = 0;
			sel_ctrl_sub_init(app, 2, app.selMnu, KEY_DIR_SC_UP, 6, 1);
			app.sftKeyChg2 = 0;
			app.item_dust_flg = 0;
			app.menu_title = "MENU";
			GSYS.res_unload_req_flg = 1;
			kill_menu();
		}else{
			app.mnuFlg &= ~134217728;
			app.use_item_num = -1;
		}
	}

	/// <summary>
	/// Sets up the warp destination list. Each town point of the current world adds at most one
	/// entry: the first of its two map_bit_tbl ids that is not negative and whose bit at id + 1 is
	/// set in the scr_hensu bit field read from 312. The id goes to shop_item_list and its name to
	/// menu_one_page_data.
	/// </summary>
	private void  menu_item_warp_init(gameSystem.GameLib app, gameSystem.Delegate func_draw){
		world_map_show_init(app);
		app.genCnt = 3;
		app.genFlg = 0;
		app.selOpt = 0;
		app.not_flip_cnt = 1;
		// The title shows the name of the item being used, so the cursor must still point at it.
		app.menu_title = item_nam_tbl[app.have_item_list[app.itemIdx]];
		app.mnuMax = 0;
		int a, b, c;
		c = get_now_world(app);
		
		for(a = 0; a < mini_map_town_point[c].Length; a++){
			for(b = 0; b < 2; b++){
				if(map_bit_tbl[mini_map_town_point[c][a]][b] >= 0 && sint_bit_get(app, app.scr_hensu, 312, 3, map_bit_tbl[mini_map_town_point[c][a]][b] + 1) != 0){
					app.shop_item_list[app.mnuMax] = map_bit_tbl[mini_map_town_point[c][a]][b];
					app.menu_one_page_data[app.mnuMax++] = mini_map_str[map_bit_tbl[mini_map_town_point[c][a]][b]];
					break;
				}
			}
		}
		
		// The roll list is built over the mnuMax entries collected above.
		dram_roll_init(0,1,300, 262,
		              app.shop_item_list, app.menu_one_page_data,
		              null,
		              300, 60, 
		              app.mnuMax,
		              5,
		              -2,
		              2);
		// Pushes the warp ctrl and ret handlers with the draw delegate passed in. Called with
		// menu_item_draw, the map is drawn through that method's 1048576 branch.
		add_menu(new gameSystem.Delegate(menu_item_warp_ctrl),
						func_draw,
						new gameSystem.Delegate(menu_item_warp_ret));
	}

}
