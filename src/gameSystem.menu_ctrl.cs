/*
 * Runs the in-game menu for one call of menu_ctrl. It reads the triggered keys in app.joyTrg and
 * the repeated keys in app.joyCnt, then an if/else chain picks one handler in priority order: the
 * battle-question effect, the closing countdown in menu_act_time, item use, skill use, an open
 * submenu, cancel, select or touch, and last plain cursor movement. Item and skill use write their
 * effects straight into the character values in app.scr_hensu and report through dialog. Every
 * list shares one cursor, stored on app by sel_ctrl_sub_init and moved by sel_ctrl, so code that
 * switches lists re-initialises it first.
 */
using UnityEngine;
using System;
using Random = UnityEngine.Random;

public partial class gameSystem{
	/// <summary>
	/// Passed to get_sc_key_idx when a top-level slot key opens a menu entry. The select branch
	/// writes the same value out as a literal when it tests for a slot key.
	/// </summary>
	public const long	_KEY_DIR_NUM = 0xC3FFFC000L;	// the menu slot keys, the mask tested just before its one use
	/// <summary>
	/// Row 0 holds the HP amounts and row 1 the amounts added to the 410+id value, both read by the
	/// combined-heal branch at index get_max - KEY_DIR_3.
	/// </summary>
	private int[][]	item_heal_hmp_add_tbl				= {};
	/// <summary>
	/// When nonzero, the open-submenu branch treats it like a cancel press, as long as
	/// menu_ret_cancel_flg is 0 and the menu is not sliding. That branch clears it before acting,
	/// so one request closes at most one level.
	/// </summary>
	private int	menu_ret_req_flg;
	/// <summary>
	/// When nonzero, the next submenu close skips its cancel sound and clears this flag, so the
	/// silence lasts for a single close.
	/// </summary>
	private int	menu_ret_snd_cancel_flg;
	/// <summary>
	/// Packs a countdown above bit 4 and a portrait index in the low bits, each masked with
	/// KEY_DIR_1. Zero means nothing is pending.
	/// </summary>
	private sbyte	menu_stat_img_set_flg;
	/// <summary>
	/// While zero, touching a character slot, a menu entry or an answer plays the cursor sound and
	/// sets joy_cross to 1. When nonzero, the selection still changes but joy_cross stays 0.
	/// </summary>
	private int	touch_mode;
	/// <summary>
	/// Set by cursor movement off the top or bottom row of the main menu while sys_save[72] is
	/// nonzero. While set, a plain select calls twitter_req, and the next up or down press jumps to
	/// a fixed entry.
	/// </summary>
	private int	twitter_button_flg;
	
	/// <summary>
	/// Takes one handler per call from the if/else chain, so a frame in item-use mode never also
	/// moves the main cursor. The blocks before the chain (soft-key mode and delayed portrait
	/// loading) and the work after it (draw flags and ueki timer cleanup) run on every call.
	/// </summary>
	private void menu_ctrl( GameLib app ){
		int i ;
		// 0 means no touch. 1 means a touch on a character or list slot that acts like select. 2
		// and 3 come from the two mode buttons in item use, or from the _KEY_DIR_20 key at the top
		// level.
		int joy_cross = 0 ;

		// sftKeyChg defaults to 3 here, and the handlers below may overwrite it in the same call.
		// The inner test groups as (selMnu == 8 && efe_draw_flg != 0) || menu_pos_spd_x != 0,
		// because && binds tighter than ||. So a sliding menu forces 0 whatever entry is selected.
		if( ( app.mnuFlg & 0x100000 ) == 0 ){
			if( app.kakin_shop_flg == 0 || app.kakin_shop_flg == 2 ){
				app.sftKeyChg = 3 ;
				if( app.selMnu == 8 && app.efe_draw_flg != 0 || app.menu_pos_spd_x != 0 ){
					app.sftKeyChg = 0 ;
				}
			}
		}
		// Loading the portrait is delayed by the packed countdown. With a stored countdown of 2
		// the value is written back with 1, and the following call reaches 0, loads the image and
		// clears the flag.
		if( menu_stat_img_set_flg != 0 ){
			int set_time ;
			int img_idx ;

			set_time = ( menu_stat_img_set_flg >> 4 ) & KEY_DIR_1 ;
			img_idx = menu_stat_img_set_flg & KEY_DIR_1 ;

			// The decrement happens before the zero test, so a stored countdown of 1 loads on this
			// same call.
			set_time -- ;
			if( set_time == 0 ){
				// The index picks the portrait pattern and its offset, from 704 upward in steps of
				// 54. An index outside 0–4 loads nothing but still clears the flag.
				if( img_idx == 0 ){
					image_ptn_set_name_png( app, "set1", 4, bup00_ptn, 704, 0, KEY_ALL_WORK_IDX ) ;
				} else if( img_idx == 1 ){
					image_ptn_set_name_png( app, "set1", 4, bup01_ptn, 758, 1, KEY_ALL_WORK_IDX ) ;
				} else if( img_idx == 2 ){
					image_ptn_set_name_png( app, "set1", 4, bup02_ptn, 812, 2, KEY_ALL_WORK_IDX ) ;
				} else if( img_idx == 3 ){
					image_ptn_set_name_png( app, "set1", 4, bup03_ptn, 866, 3, KEY_ALL_WORK_IDX ) ;
				} else if( img_idx == 4 ){
					image_ptn_set_name_png( app, "set1", 4, bup04_ptn, 920, 4, KEY_ALL_WORK_IDX ) ;
				}
				menu_stat_img_set_flg = 0 ;
			} else {
				menu_stat_img_set_flg = (sbyte)( ( set_time & KEY_DIR_1 ) << 4 | ( img_idx & KEY_DIR_1 ) ) ;
			}
		}
		// disp_efe_ctrl runs on every call while both flags are set. The effect is started by the
		// yes answer in the battle question (efe_set with 14). The jump below waits until bit 0x80
		// appears in efe_draw_flg.
		if( app.efe_draw_flg != 0 && app.menu_btl_flg != 0 ){
			disp_efe_ctrl( app ) ;
			
			if( ( app.efe_draw_flg & 0x80 ) != 0 ){
				app.efe_draw_flg = 0 ;
				kill_menu_ret_all( app ) ;
				// Copies the player position and the values in 299, 1114, 260 and
				// scr_flg[KEY_DIR_23] into slots 1227–1232 before they are overwritten below.
				app.scr_hensu[1227] = app.gchr_x[app.plyIdx] ;
				app.scr_hensu[1228] = app.gchr_y[app.plyIdx] ;
				app.scr_hensu[1229] = app.scr_hensu[299] ;
				app.scr_hensu[1230] = app.scr_hensu[1114] ;
				app.scr_hensu[1231] = app.scr_hensu[260] ;
				app.scr_hensu[1232] = app.scr_flg[KEY_DIR_23] ;
				// Phase 11 with fldNum -1 and the worp fields queues a warp to KEY_DIR_2 at
				// position 540,960 facing 1. worpFlg 2 and the KEY_DIR_SC_DN effect start it.
				app.gamPha = 11 ;
				app.fldNum = -1 ;
				app.worpPosX = 540 ;
				app.worpPosY = 960 ;
				app.worpMuki = 1 ;
				app.scr_hensu[299] = KEY_DIR_15 ;
				app.scr_hensu[260] = KEY_DIR_15 ;
				// This runs after 260 has been set to KEY_DIR_15. So it copies that new value into
				// 1114, and only when the value lies in 1..9.
				if( app.scr_hensu[260] <= 9 && app.scr_hensu[260] > 0 ){
					app.scr_hensu[1114] = app.scr_hensu[260] ;
				}
				app.worpMap = KEY_DIR_2 ;
				app.worpFlg = 2 ;
				efe_set( app, KEY_DIR_SC_DN, 10, 0, 0, 0 ) ;
				app.map_effect_mode = 2 ;
				app.scr_flg[KEY_DIR_23] = 0 ;
				shared_data.key_spr_not_draw = 0 ;
				app.menu_btl_flg = 0 ;
			}
		} else if( app.menu_act_time != 0 ){
			app.sftKeyChg = 0 ;
			if( app.menu_act_time < 0 ){
				app.menu_act_time ++ ;
			} else if( app.menu_act_time > 0 ) {
				app.menu_act_time -- ;
				
				if( app.menu_act_time == 0 ){
					// Closing restores the map, clears every menu flag and the cptDrw bit 0x20,
					// and drops a pending 0x100 trigger so that key press is not handled again.
					app.map_rewrite_flg = 1 ;
					app.mnuFlg = 0 ;
					shared_data.key_spr_not_draw = 0 ;
					app.cptDrw &= ~0x20 ;
					app.scr_hensu[7] = 0 ;
					app.joyTrg &= ~0x100 ;
					app.sftKeyChg = 2 ;
					// In the KEY_DIR_SC_DN phase the player resumes on the map after a 5-count
					// wait. sftKeyChg2 becomes 5 when world_flg_ride_map_get reports slot 0 as
					// nonzero.
					if( app.gamPha == KEY_DIR_SC_DN ){
						kill_menu_ret_all( app ) ;
						app.sftKeyChg2 = 0 ;
						if( world_flg_ride_map_get( app, 0 ) != 0 ){
							app.sftKeyChg2 = 5 ;
						}
						app.ply_next_pos_wait = 5 ;
					} else if( app.btl_jump != 0 ) {
						kill_menu_ret_all( app ) ;
						app.btl_jump = 0 ;
						app.sftKeyChg = 0 ;
						app.sftKeyChg2 = 0 ;
						sel_ctrl_sub_init( app, 0, app.selBtlBk, 5, 1, 1 ) ;
						app.ply_stat_draw_flg = 1 ;
						app.sync_time = 80 ;
						app.ply_stat_draw_flg = 2 ;
						shared_data.key_spr_not_draw = 1 ;
						shared_data.sys_window_flg |= KEY_DIR_18 ;
						menu_bup_sub_img_del( app ) ;
					}
				}
			}
		} else if( ( app.mnuFlg & 0x10000080 ) != 0 ) {
			// アイテム 道具
			if( app.use_item_wait_cnt != 0 ){
				// use_item_wait_cnt counts down to KEY_DIR_1 and then holds. Only after that can a
				// 0x100, 0x400 or 0x8000 trigger end item use.
				if( app.use_item_wait_cnt > KEY_DIR_1 ){
					app.use_item_wait_cnt -- ;
				}
				if( app.use_item_wait_cnt <= KEY_DIR_1 &&
				   ( ( app.joyTrg & ( 0x100 | 0x400 | 0x8000 ) ) != 0 ) ) {
					if( ( app.joyTrg & _KEY_DIR_SOFT1 ) != 0 ){
						snd_req_sub( app, KEY_DIR_9, 1 ) ;
					} else {
						snd_req_sub( app, KEY_DIR_9, 1 ) ;
					}
					// Leaving clears only bit 0x80 and resets the use state. selSys returns to 0
					// when no items remain, and the cursor becomes a 5-row column at selGrp.
					app.use_item_wait_cnt = 0 ;
					app.use_item_num = -1 ;
					app.use_item_chr = -1 ;
					app.item_use_mode = 0 ;
					app.mnuFlg &= ~0x80 ;
					efe_all_reset( 0, 0 ) ;
					if( app.have_item_list_max <= 0 ){
						app.selSys = 0 ;
					}
					sel_ctrl_init( app, 1, app.selGrp, 5 ) ;
					app.sub_cock_draw_cancel_flg = 0 ;
					app.sftKeyChg2 = 0 ;
				}
			} else if( ( app.mnuFlg & 0x10000000 ) != 0 && app.genFlg != 0 ){
				if( app.selEqu != 9999 && app.selEqu > 0 ){
					app.selEqu -- ;
				}
				if( app.selEqu == 0 ){
					if( app.genCnt != app.selOpt ){
						if( app.selOpt < 0 ){
							app.genCnt -- ;
						} else if( app.selOpt > 0 ){
							app.genCnt ++ ;
						}
					} else {
						app.selEqu = 9999 ;
					}
				} else 
				if( app.selEqu == 9999 && app.genCnt == app.selOpt &&
				   ( ( app.joyTrg & ( 0x100 | 0x400 | 0x8000 ) ) != 0 ) ) {
					snd_req_sub( app, KEY_DIR_9, 1 ) ;
					app.scr_hensu[ ( KEY_DIR_25 + app.genFlg ) - 1 ] += (short)app.genCnt ;
					if( app.scr_hensu[ ( KEY_DIR_25 + app.genFlg ) - 1 ] < 0 ){
						app.scr_hensu[ ( KEY_DIR_25 + app.genFlg ) - 1 ] = 0 ;
					} else if( app.scr_hensu[ ( KEY_DIR_25 + app.genFlg ) - 1 ] > 100 ){
						app.scr_hensu[ ( KEY_DIR_25 + app.genFlg ) - 1 ] = 100 ;
					}
					app.genFlg = 0 ;
					// When none of the item is left, only bit 0x10000000 is cleared, so bit 0x80
					// alone decides whether the menu stays in target choice.
					if( get_have_item_num( app, app.use_item_num, 0 ) == 0 ){
						app.use_item_num = -1 ;
						app.use_item_chr = -1 ;
						app.item_use_mode = 0 ;
						app.mnuFlg &= ~( 0x10000000 ) ;
						efe_all_reset( 0, 0 ) ;
						app.sub_cock_draw_cancel_flg = 0 ;
						if( app.have_item_list_max <= 0 ){
							app.selSys = 0 ;
						}
					}
				}
			} else {
				joy_cross = 0 ;
				// Touches are decoded only when neither 0x100 nor 0x400 was triggered, so a real
				// confirm or cancel press takes precedence over a touch in the same frame.
				if( ( app.joyTrg & ( 0x100 | 0x400 ) ) == 0 &&
				   ( ( app.joyTrg & ( 0x3fc000 ) ) != 0 ) ) {
					if( ( app.joyTrg & ( 0x300000 ) ) != 0 ){
						// The index minus 6, plus 2, gives joy_cross 2 or 3. Those values are
						// handled below as max_use_mode 0 and 1.
						joy_cross = 2 + ( get_sc_key_idx( app.joyTrg & ( 0x300000 ) ) - 6 ) ;
					} else {
						i = get_sc_key_idx( app.joyTrg & ( 0xfc000 ) ) ;
						// Touching a different slot selects it. Outside item_use_mode 2 the cursor
						// is rebuilt as a row over player_max slots. In every case joy_cross 1
						// makes the touch act as select.
						if( app.selUse != i ){
							app.selUse = i ;
							if( app.item_use_mode == 2 ){
								joy_cross = 1 ;
							} else {
								sel_ctrl_init( app, 1, app.selUse, app.player_max ) ;
								joy_cross = 1 ;
							}
						} else {
							joy_cross = 1 ;
						}
					}
				}
				// Action on confirm, cancel or a touch. The item's effect runs only on select or a
				// slot touch. Cancel and mode-button touches fall through to the use_flg == 0
				// handling at the end.
				if( ( app.joyTrg & ( 0x100 | 0x400 ) ) != 0 || joy_cross != 0 ){
					int item_eff_num ;
					int se_flg ;
					int use_flg ;
					
					// item_eff_num is the number of times the effect is applied: 1 by default, or
					// the count in scr_flg[720 + item] when max_use_mode is on. Each effect loop
					// stops early only when more than one pass was requested and a pass changed
					// nothing. Passes that changed something are counted in use_cnt.
					item_eff_num = 1 ;
					se_flg = 0 ;
					use_flg = 0 ;
					
					// A select press counts only while max_use_flg is not 2; a slot touch always
					// counts.
					if( ( ( ( app.joyTrg & _KEY_DIR_SELECT ) != 0 && app.max_use_flg != 2 ) || joy_cross == 1 ) ) {
						// Groups as item_use_mode == 1 || (selUse != 0 && item_use_mode == 2), so
						// in mode 2 slot 0 cannot be the target.
						if( app.item_use_mode == 1 || app.selUse != 0 && app.item_use_mode == 2 ){
							short seikou ;
							short seikou2 ;
							short use_cnt ;
							int get_hp ;
							int idx ;
							sbyte item_type ;
							
							// 使用できるとき。
							if( app.max_use_flg != 0 ){
								app.max_use_flg = 1 ;
							}
							if( app.max_use_mode != 0 ){
								item_eff_num = app.scr_flg[720 + app.have_item_list[app.itemIdx]] ;
							}
							
							// seikou starts at 1 and is cleared when the use fails. seikou2 counts
							// the changes in one pass, use_cnt counts the passes that changed
							// something, and get_hp records that a success sound or effect
							// happened. Any of seikou, seikou2 or use_cnt being nonzero afterward
							// means the item is used up.
							seikou = 1 ;
							seikou2 = 0 ;
							get_hp = 0 ;
							use_cnt = 0 ;
							app.joy_wait = 3 ;
							// Column 0 holds type bits, where KEY_DIR_2 marks an item that can be
							// used here. Column 2, read as get_max below, selects the effect and
							// its table index.
							item_type = (sbyte)item_dat_tbl[app.have_item_list[app.itemIdx]][0] ;
							
							// Mode 4 skips every effect. Then seikou stays 1 only when selUse is
							// 0, so the item is used up without any effect running.
							if( app.item_use_mode != 4 ){
								if( ( item_type & KEY_DIR_2 ) != 0 ){
									// 回復アイテム
									
									int get_max = item_dat_tbl[app.have_item_list[app.itemIdx]][2] ;
									int buf_stat ;
									int buf_stat_max ;
									int max_val ;
									int num2 ;
									short num ;
									short chr_target = 1 ;
									
									// i is the character id in the chosen slot of party table 269.
									// The single-target branches use it directly. HP always goes
									// through sint_get2, sint_add2 and sint_set2 on the slot pair
									// 394+i and 1115+i, with its maximum from chr_para_get(i, 8).
									i = app.scr_hensu[269 + app.selUse] ;
									// HP heal. Values 7–10 heal every party slot, lower values
									// only the chosen slot, and the amount is
									// item_heal_hp_add_tbl[get_max - 1]. For example, get_max 3
									// heals one character by entry 2, then clamps to the maximum
									// HP.
									if( get_max <= 10 ){
										if( get_max >= 7 ){
											chr_target = app.player_max ;
										}
										int j = 0 ;
										for( ; j < item_eff_num ; j ++ ){
											seikou2 = 0 ;
											int idx_2 = 0 ;
											for( ; idx_2 < chr_target ; idx_2 ++ ){
												if( chr_target > 1 ){
													idx = idx_2 ;
												} else {
													idx = app.selUse ;
												}
												i = app.scr_hensu[269 + idx] ;
												// A negative party-table entry is an empty slot and
												// is skipped without affecting seikou.
												if( i < 0 ){
													continue ;
												}
												// HP 最大HP
												max_val = chr_para_get( app, i, 8 ) ;
												if( sint_get2( app, app.scr_hensu, 394 + i, 1115 + i ) < max_val ){
													
													// A character at 0 HP is not revived by these items.
													// The failure is marked but the loop goes on, so
													// other members of a party-wide heal still count.
													if( sint_get2( app, app.scr_hensu, 394 + i, 1115 + i ) > 0 ){
														num = item_heal_hp_add_tbl[get_max - 1] ;
														sint_add2( app, app.scr_hensu, 394 + i, 1115 + i, num ) ;
														if( sint_get2( app, app.scr_hensu, 394 + i, 1115 + i ) > max_val ){
															sint_set2( app, app.scr_hensu, 394 + i, 1115 + i, max_val ) ;
														}
														app.cptDrw |= 0x02 ;
														if( se_flg == 0 ){
															snd_req_sub( app, KEY_DIR_3, 1 ) ;
															se_flg = 1 ;
														}
														
														get_hp = 1 ;
														seikou2 ++ ;
													} else {
														/* 倒れている味方全体回復の場合蘇生しない */
														seikou = 0 ;
													}
												} else {
													seikou = 0 ;
												}
											}
											// A pass that healed nobody ends the repetition only
											// in multi-use mode. With item_eff_num 1 the loop ends
											// anyway.
											if( seikou2 != 0 ){
												use_cnt ++ ;
											} else {
												if( item_eff_num > 1 ){
													break ;
												}
											}
										}
										if( use_cnt == 0 ){
											app.dialogFlg = 2 ;
											dialog( app, "すでに最大値なので使用できません！" ) ;
										}
									} else if( get_max <= KEY_DIR_2 ) {
										if( sint_get2( app, app.scr_hensu, 394 + i, 1115 + i ) > 0 ){
											int j = 0 ;
											for( ; j < item_eff_num ; j ++ ){
												seikou2 = 0 ;
												
												max_val = (short)( app.scr_hensu[418 + i] + app.scr_hensu[554 + i] + app.scr_hensu[730 + i] ) ;
												if( app.scr_hensu[410 + i] < max_val ){
													num = item_heal_mp_add_tbl[get_max - 11] ;
													app.scr_hensu[410 + i] += num ;
													if( app.scr_hensu[410 + i] > max_val ){
														app.scr_hensu[410 + i] = (short)max_val ;
													}
													app.cptDrw |= 0x02 ;
													if( se_flg == 0 ){
														snd_req_sub( app, KEY_DIR_3, 1 ) ;
														se_flg = 1 ;
													}
													
													get_hp = 1 ;
													seikou2 ++ ;
												} else {
													seikou = 0 ;
												}
												if( seikou2 != 0 ){
													use_cnt ++ ;
												} else {
													if( item_eff_num > 1 ){
														break ;
													}
												}
											}
											if( use_cnt == 0 ){
												app.dialogFlg = 2 ;
												dialog( app, "すでに最大値なので使用できません！" ) ;
											}
										} else {
											seikou = 0 ;
											app.dialogFlg = 2 ;
											dialog( app, "使用できません！" ) ;
										}
									} else if( get_max <= KEY_DIR_8 ) {
										if( get_max >= KEY_DIR_7 ){
											chr_target = app.player_max ;
										}
										int j = 0 ;
										for( ; j < item_eff_num ; j ++ ){
											
											seikou2 = 0 ;
											int idx_2 = 0 ;
											for( ; idx_2 < chr_target ; idx_2 ++ ){
												if( chr_target > 1 ){
													idx = idx_2 ;
												} else {
													idx = app.selUse ;
												}
												i = app.scr_hensu[269 + idx] ;
												if( i < 0 ){
													continue ;
												}
												// HP
												if( sint_get2( app, app.scr_hensu, 394 + i, 1115 + i ) > 0 ){
													
													seikou = 2 ;
													// 最大HP
													max_val = chr_para_get( app, i, 8 ) ;
													if( sint_get2( app, app.scr_hensu, 394 + i, 1115 + i ) < max_val ){
														num2 = item_heal_hmp_add_tbl[0][get_max - KEY_DIR_3] ;
														sint_add2( app, app.scr_hensu, 394 + i, 1115 + i, num2 ) ;
														if( sint_get2( app, app.scr_hensu, 394 + i, 1115 + i ) > max_val ){
															sint_set2( app, app.scr_hensu, 394 + i, 1115 + i, max_val ) ;
														}
													} else {
														// The else at this line and the one below do the
														// decrements. Only when both values are full does
														// seikou reach 0, and then this target adds nothing
														// to seikou2.
														seikou -- ;
													}
													
													max_val = (short)( app.scr_hensu[418 + i] + app.scr_hensu[554 + i] + app.scr_hensu[730 + i] ) ;
													if( app.scr_hensu[410 + i] < max_val ){
														num = (short)item_heal_hmp_add_tbl[1][get_max - KEY_DIR_3] ;
														app.scr_hensu[410 + i] += num ;
														if( app.scr_hensu[410 + i] > max_val ){
															app.scr_hensu[410 + i] = (short)max_val ;
														}
													} else {
														seikou -- ;
													}
													if( seikou != 0 ){
														seikou = 1 ;
														app.cptDrw |= 0x02 ;
														if( se_flg == 0 ){
															snd_req_sub( app, KEY_DIR_3, 1 ) ;
															se_flg = 1 ;
														}
														get_hp = 1 ;
														seikou2 ++ ;
													}
												}
											}
											if( seikou2 != 0 ){
												use_cnt ++ ;
											} else {
												if( item_eff_num > 1 ){
													break ;
												}
											}
										}
										if( use_cnt == 0 ){
											app.dialogFlg = 2 ;
											dialog( app, "すでに最大値なので使用できません！" ) ;
										}
									} else if( get_max == KEY_DIR_10 ) {
										if( ( app.scr_hensu[1040 + i] & SYS_KEY_BUTTON_OFF ) != 0 ){
											app.scr_hensu[1040 + i] &= ~0x200 ;
											app.cptDrw |= 0x02 ;
											snd_req_sub( app, KEY_DIR_17, 1 ) ;
											get_hp = 1 ;
										} else {
											seikou = 0 ;
											app.dialogFlg = 2 ;
											dialog( app, "使用できません！" ) ;
										}
									} else if( get_max == KEY_DIR_11 ) {
										if( ( app.scr_hensu[1040 + i] & SYS_KEY_BUTTON_MOVE_END ) != 0 ){
											app.scr_hensu[1040 + i] &= ~0x400 ;
											app.cptDrw |= 0x02 ;
											snd_req_sub( app, KEY_DIR_17, 1 ) ;
											get_hp = 1 ;
										} else {
											seikou = 0 ;
											app.dialogFlg = 2 ;
											dialog( app, "使用できません！" ) ;
										}
									} else if( get_max == 80 ) {
										if( ( app.scr_hensu[1040 + i] & 0x8000 ) != 0 ){
											app.scr_hensu[1040 + i] &= 0x7fff ;
											app.cptDrw |= 0x02 ;
											snd_req_sub( app, KEY_DIR_17, 1 ) ;
											get_hp = 1 ;
										} else {
											seikou = 0 ;
											app.dialogFlg = 2 ;
											dialog( app, "使用できません！" ) ;
										}
									} else if( get_max == KEY_DIR_9 ) {
										// If any bit of 0xbe00 is set, everything but bit 0x4000
										// is cleared. This cure also shows a result dialog, with a
										// used-up line added when one or fewer of the item remain.
										if( ( app.scr_hensu[1040 + i] & 0xbe00 ) != 0 ){
											app.scr_hensu[1040 + i] &= 0x4000 ;
											app.cptDrw |= 0x02 ;
											snd_req_sub( app, KEY_DIR_17, 1 ) ;
											get_hp = 1 ;
											app.dialogFlg = 2 ;
											if( get_have_item_num( app, app.use_item_num, 0 ) <= 1 ){
												app.diaSubStr = string.Format( "{0}を使い切りました｡", item_nam_tbl[app.use_item_num] ) ;
											}
											dialog( app, "状態異常が回復しました。" ) ;
										} else {
											seikou = 0 ;
											app.dialogFlg = 2 ;
											dialog( app, "使用できません！" ) ;
										}
									} else if( get_max == 59 ) {
										if( ( app.scr_hensu[1040 + i] & 0xbe00 ) != 0 ){
											app.scr_hensu[1040 + i] &= 0x4000 ;
											app.cptDrw |= 0x02 ;
											snd_req_sub( app, KEY_DIR_17, 1 ) ;
											get_hp = 1 ;
											app.dialogFlg = 2 ;
											if( get_have_item_num( app, app.use_item_num, 0 ) <= 1 ){
												app.diaSubStr = string.Format( "{0}を使い切りました｡", item_nam_tbl[app.use_item_num] ) ;
											}
											dialog( app, "状態異常が回復しました。" ) ;
										} else {
											seikou = 0 ;
											app.dialogFlg = 2 ;
											dialog( app, "使用できません！" ) ;
										}
									} else if( get_max == USER_KEY_BUTTON_MAX ) {
										if( sint_get2( app, app.scr_hensu, 394 + i, 1115 + i ) > 0 ){
											
											if( ( app.scr_hensu[1040 + i] & 0x4000 ) == 0 ){
												// 飛ばせる状態にする
												app.scr_hensu[1040 + i] |= 0x4000 ;
												app.scr_hensu[1029 + i] = 0 ;
												app.cptDrw |= 0x02 ;
												snd_req_sub( app, KEY_DIR_17, 1 ) ;
											} else if( fly_down_chk( app, btl_narabi_idx_get( app, i ) ) != 0 ){
												app.scr_hensu[1040 + i] &= ~0x4000 ;
												app.scr_hensu[1029 + i] = 0 ;
												app.cptDrw |= 0x02 ;
												snd_req_sub( app, KEY_DIR_17, 1 ) ;
											} else {
												seikou = 0 ;
												app.dialogFlg = 2 ;
												dialog( app, "効果がありませんでした!" ) ;
											}
										} else {
											seikou = 0 ;
											app.dialogFlg = 2 ;
											dialog( app, "使用できません!" ) ;
										}
									} else if( get_max == KEY_DIR_27 ) {
										app.scr_hensu[1095] = 0 ;
										app.scr_hensu[1094] = 200 ;
										app.scr_hensu[1094] *= cel_move_cnt ;
										snd_req_sub( app, KEY_DIR_17, 1 ) ;
										get_hp = 1 ;
										app.scr_hensu[3] = KEY_DIR_23 ;
										app.scr_hensu[0] = 1 ;
										app.map_rewrite_flg = 1 ;
										app.mnuFlg = 0 ;
										app.scr_hensu[7] = 0 ;
										app.sftKeyChg = 0 ;
										app.sftKeyChg2 = 0 ;
										app.not_flip_cnt = 2 ;
										app.encount_off_mode = 0 ;
										kill_menu_ret_all( app ) ;
										menu_bup_img_delete( app ) ;
										shared_data.key_spr_not_draw = 0 ;
									} else if( get_max >= KEY_DIR_20 && get_max < KEY_DIR_27 ||
											  get_max == 74 ||
											  get_max == 77 || get_max == 78 ) {
										// 能力値アップ
										if( sint_get2( app, app.scr_hensu, 394 + i, 1115 + i ) > 0 ){
											int max_cnt = 0 ;
											string message ;
											
											max_val = 999 ;
											if( get_max == KEY_DIR_20 ){
												max_val = 9999 ;
											} else if( get_max == KEY_DIR_21 ){
												max_val = 999 ;
											}
											if( get_max == 77 || get_max == 78 ){
												
												// up[] holds the total added to each stat index 0–5
												// for the message. stat_num marks the stats chosen
												// in the current pass.
												int[] up = new int[6] ;
												bool[] stat_num = new bool[4] ;
												
												int up_heya = 0 ;
												int next_cnt ;
												
												// Item column 1 picks the size: 0 gives
												// KEY_DIR_ANA_ALL per stat, otherwise 100. Value 78
												// overwrites this with its own amounts below.
												if( item_dat_tbl[app.have_item_list[app.itemIdx]][1] == 0 ){
													num = KEY_DIR_ANA_ALL ;
												} else {
													num = 100 ;
												}
												
												int j = 0 ;
												for( ; j < item_eff_num ; j ++ ){
													seikou2 = 0 ;
													// Value 77 raises at most two of stats 2–5, picked
													// at random among those below the cap for both
													// arguments 0 and 2. If none qualifies the pass
													// changes nothing.
													if( get_max == 77 ){
														up_heya = 0 ;
														next_cnt = 0 ;
														int k = 0 ;
														for( ; k < 4 ; k ++ ){
															if( get_stat( app, i, 2 + k, 0 ) < max_val &&
															   get_stat( app, i, 2 + k, 2 ) < max_val ) {
																up_heya = 1 ;
																next_cnt ++ ;
															} else if( get_stat( app, i, 2 + k, 2 ) >= max_val ) {
																max_cnt ++ ;
															}
															stat_num[k] = false ;
														}
														if( up_heya != 0 ){
															if( next_cnt > 2 ){
																next_cnt = 2 ;
															}
															k = 0 ;
															// Draws until next_cnt distinct qualifying stats are
															// marked; a draw that hits a taken or capped stat is
															// retried with k--. next_cnt never exceeds the
															// number that qualify, so the loop can finish. For
															// example, if only indices 0 and 2 qualify, both end
															// up marked.
															for( ; k < next_cnt ; k ++ ){
																int r = srnd(app) % 4 ;
																if( get_stat( app, i, 2 + r, 0 ) < max_val &&
																   get_stat( app, i, 2 + r, 2 ) < max_val &&
																   !stat_num[r] ) {
																	stat_num[r] = true ;
																} else {
																	k-- ;
																}
															}
															k = 0 ;
															for( ; k < 4 ; k ++ ){
																if( stat_num[k] ){
																	
																	buf_stat_max = get_stat( app, i, 2 + k, 2 ) ;
																	
																	if( buf_stat_max < max_val ){
																		stat_add_set( app, i, 2 + k, num, 1 ) ;
																		seikou2 ++ ;
																		up[2 + k] += num ;
																	}
																}
															}
														}
													} else {
														// Value 78 adds 1000 or 2000 to max HP (stat 0, cap
														// 9999), or a fifth of that to max MP (stat 1, cap
														// 999). HP is tried with chance KEY_DIR_ANA_ALL in
														// 100, then MP, then HP again when MP's argument-2
														// value is capped. For example, 1000 on MP adds 200.
														if( item_dat_tbl[app.have_item_list[app.itemIdx]][1] == 0 ){
															num = 1000 ;
														} else {
															num = 2000 ;
														}
														up_heya = 0 ;
														
														stat_num[0] = stat_num[1] = false ;
														
														if( ( srnd(app) % 100 ) < KEY_DIR_ANA_ALL ){
															if( get_stat( app, i, 0, 0 ) < 9999 &&
															   get_stat( app, i, 0, 2 ) < 9999 ) {
																up_heya = 1 ;
																stat_num[0] = true ;
															} else {
																
																if( get_stat( app, i, 0, 2 ) >= 9999 ){
																	max_cnt ++ ;
																}
																
															}
														}
														if( !stat_num[0] ){
															if( get_stat( app, i, 1, 0 ) < 999 &&
															   get_stat( app, i, 1, 2 ) < 999 ) {
																up_heya = 1 ;
																stat_num[1] = true ;
															} else {
																
																if( get_stat( app, i, 1, 2 ) >= 999 ){
																	
																	if( get_stat( app, i, 0, 0 ) < 9999 &&
																	   get_stat( app, i, 0, 2 ) < 9999 ) {
																		up_heya = 1 ;
																		stat_num[0] = true ;
																	} else {
																		
																		if( get_stat( app, i, 0, 2 ) >= 9999 ){
																			max_cnt ++ ;
																		}
																		
																	}
																	
																}
															}
														}
														
														if( up_heya != 0 ){
															
															if( get_stat( app, i, 0, 2 ) < 9999 && stat_num[0] ){
																stat_add_set( app, i, 0, num, 1 ) ;
																seikou2 ++ ;
																up[0] += num ;
															}
															if( get_stat( app, i, 1, 2 ) < 999 && stat_num[1] ){
																stat_add_set( app, i, 1, num / 5, 1 ) ;
																seikou2 ++ ;
																up[1] += num / 5 ;
															}
																	
														}
													}
													if( seikou2 != 0 ){
														use_cnt ++ ;
													} else {
														if( item_eff_num > 1 ){
															break ;
														}
													}
												}
												
												// When nothing rose, fewer than all of the relevant
												// stats capped on argument 2 (4 for 77, 2 for 78)
												// gives the already-at-maximum message. Otherwise
												// the base-value message is shown, with the
												// cannot-use line as a second line.
												app.dialogFlg = 2 ;
												// 誰も上昇しない場合は未使用
												if( use_cnt == 0 ){
													seikou = 0 ;
													if( get_max == 77 && max_cnt < 4 || get_max == 78 && max_cnt < 2 ){
														dialog( app, "すでに最大値なので使用できません！" ) ;
													} else {
														app.diaSubStr = "使用できません！" ;
														if( get_max == 77 ){
															dialog( app, "全パラメータの基本値が最大値なので" ) ;
														} else {
															dialog( app, "ＨＰ、ＭＰの基本値が最大値なので" ) ;
														}
													}
												} else {
													// For 77 the first two raised stats go into message
													// and any later ones into buff_2_down, which becomes
													// the second dialog line. For example, with STR, VIT
													// and SPD raised, message names STR and VIT and
													// buff_2_down names SPD. The closing phrase goes on
													// whichever line is last.
													string buff_2_down = string.Empty ;
													snd_req_sub( app, KEY_DIR_17, 1 ) ;
													get_hp = 1 ;
													app.cptDrw |= 0x02 ;
													message = string.Empty ;
													if( get_max == 77 ){
														string[] stat_name = { "ＳＴＲ", "ＶＩＴ", "ＩＮＴ", "ＳＰＤ" } ;
														int cnt2 = 0 ;
														int k = 0 ;
														for( ; k < 4 ; k ++ ){
															if( up[2 + k] != 0 ){
																if( cnt2 < 2 ){
																	if( message != string.Empty ){
																		message = message + "、" ;
																	}
																	message = message + stat_name[k] + "が" + up[2 + k] ;
																} else {
																	if( buff_2_down != string.Empty ){
																		buff_2_down = buff_2_down + "、" ;
																	}
																	buff_2_down = buff_2_down + stat_name[k] + "が" + up[2 + k] ;
																}
																
																cnt2 ++ ;
																
															}
														}
														if( cnt2 < 3 ){
															message = message + "増加しました。" ;
														} else {
															buff_2_down = buff_2_down + "増加しました。" ;
														}
													} else {
														string[] stat_name_2 = { "最大ＨＰ", "最大ＭＰ" } ;
														int k = 0 ;
														for( ; k < 2 ; k ++ ){
															if( up[k] != 0 ){
																if( message != string.Empty ){
																	message = message + "、" ;
																}
																message = message + stat_name_2[k] + "が" + up[k] ;
															}
														}
														message = message + "増加しました。" ;
													}
													app.diaSubStr = buff_2_down ;
													
													// When the raise uses up the last of the item, the
													// used-up notice goes into diaSubStr, or into
													// dia_sub_str[0] when the second line is already
													// taken.
													if( ( get_have_item_num( app, app.use_item_num, 0 ) - use_cnt ) <= 0 ){
														if( buff_2_down != string.Empty ){
															app.dia_sub_str[0] = string.Format( "{0}を使い切りました｡", item_nam_tbl[app.use_item_num] ) ;
														} else {
															app.diaSubStr = string.Format( "{0}を使い切りました｡", item_nam_tbl[app.use_item_num] ) ;
														}
													}
													
													dialog( app, message ) ;
													
												}
											} else if( get_max == KEY_DIR_26 || get_max == 74 ) {
												// 全ステータス上昇アップ
												
												int up_val = 0 ;
												int first = 0 ;
												int up_tatekai = 0 ;
												int slot_up = 0 ;
												int j = 0 ;
												
												if( item_dat_tbl[app.have_item_list[app.itemIdx]][1] == 0 ){
													num = 5 ;
												} else {
													num = 10 ;
												}
												
												for( j = 0 ; j < item_eff_num ; j ++ ){
													
													seikou2 = 0 ;
													if( get_max == KEY_DIR_26 ){
														first = 0 ;
														int k = 0 ;
														for( ; k < 4 ; k ++ ){
															if( get_stat( app, i, 2 + k, 0 ) < max_val &&
															   get_stat( app, i, 2 + k, 2 ) < max_val ) {
																first = 1 ;
															} else if( get_stat( app, i, 2 + k, 2 ) >= max_val ) {
																max_cnt ++ ;
															}
														}
														if( first != 0 ){
															k = 0 ;
															for( ; k < 4 ; k ++ ){
																buf_stat_max = get_stat( app, i, 2 + k, 2 ) ;
																if( buf_stat_max < max_val ){
																	stat_add_set( app, i, 2 + k, num, 1 ) ;
																	seikou2 ++ ;
																}
															}
														}
													} else {
														// 最大ＨＰ・最大ＭＰ
														if( item_dat_tbl[app.have_item_list[app.itemIdx]][1] == 0 ){
															num = 10 ;
															slot_up = 5 ;
														} else {
															num = KEY_DIR_6 ;
															slot_up = 10 ;
														}
														first = 0 ;
														if( get_stat( app, i, 0, 0 ) < 9999 && get_stat( app, i, 0, 2 ) < 9999 ){
															first = 1 ;
														} else {
															
															if( get_stat( app, i, 0, 2 ) >= 9999 ){
																max_cnt ++ ;
															}
															
														}
														
														if( get_stat( app, i, 1, 0 ) < 999 && get_stat( app, i, 1, 2 ) < 999 ){
															first = 1 ;
														} else {
															
															if( get_stat( app, i, 1, 2 ) >= 999 ){
																max_cnt ++ ;
															}
															
														}
														
														if( first != 0 ){
															if( get_stat( app, i, 0, 2 ) < 9999 ){
																stat_add_set( app, i, 0, num, 1 ) ;
																seikou2 ++ ;
															}
															if( get_stat( app, i, 1, 2 ) < 999 ){
																stat_add_set( app, i, 1, slot_up, 1 ) ;
																// HP success adds 1 to seikou2 and MP success adds
																// 10, so the tests below can tell them apart. For
																// example, 11 means both rose and adds num to up_val
																// and slot_up to up_tatekai. KEY_DIR_26 adds at most
																// 4, which counts only toward up_val.
																seikou2 += 10 ;
															}
														}
													}
													if( seikou2 != 0 ){
														use_cnt ++ ;
														if( seikou2 % 10 != 0 ){
															up_val += num ;
														}
														if( seikou2 / 10 != 0 ){
															up_tatekai += slot_up ;
														}
													} else {
														if( item_eff_num > 1 ){
															break ;
														}
													}
												}
												
												app.dialogFlg = 2 ;
												if( use_cnt == 0 ){
													seikou = 0 ;
													if( get_max == KEY_DIR_26 && max_cnt < 4 || get_max == 74 && max_cnt < 2 ){
														dialog( app, "すでに最大値なので使用できません！" ) ;
													} else {
														app.diaSubStr = "使用できません！" ;
														if( get_max == KEY_DIR_26 ){
															dialog( app, "全ステータスの基本値が最大値なので" ) ;
														} else {
															dialog( app, "ＨＰ、ＭＰの基本値が最大値なので" ) ;
														}
													}
												} else {
													snd_req_sub( app, KEY_DIR_17, 1 ) ;
													get_hp = 1 ;
													app.cptDrw |= 0x02 ;
													if( get_max == KEY_DIR_26 ){
														message = string.Format( "ＳＴＲ、ＶＩＴ、ＩＮＴ、ＳＰＤが{0}増加しました。", get_str_large_num( app, up_val, 1 ) ) ;
													} else {
														message = string.Format( "最大ＨＰが{0}、ＭＰが{1}増加しました。", get_str_large_num( app, up_val, 1 ), get_str_large_num( app, up_tatekai, 1 ) ) ;
													}
													
													if( ( get_have_item_num( app, app.use_item_num, 0 ) - use_cnt ) <= 0 ){
														app.diaSubStr = string.Format( "{0}を使い切りました｡", item_nam_tbl[app.use_item_num] ) ;
													}
													
													dialog( app, message ) ;
												}
											} else {
												// Single-stat raise. The stat index is get_max -
												// KEY_DIR_20, which also indexes stat_name, from max
												// HP at 0 to SPD at 5.
												string[] stat_name = { "最大ＨＰ", "最大ＭＰ", "ＳＴＲ", "ＶＩＴ", "ＩＮＴ", "ＳＰＤ" } ;
												
												int up_val = 0 ;
												int j = 0 ;
												for( ; j < item_eff_num ; j ++ ){
													seikou2 = 0 ;
													buf_stat = get_stat( app, i, 0 + get_max - KEY_DIR_20, 0 ) ;
													buf_stat_max = get_stat( app, i, 0 + get_max - KEY_DIR_20, 2 ) ;
													if( buf_stat < max_val && buf_stat_max < max_val ){
														// Column 1 of 0 gives fixed amounts: 3, or 10 for
														// max HP and 5 for max MP. Otherwise the amount is
														// random: 2–6, KEY_DIR_SC_UP plus 0–3 for max HP,
														// and 7–10 for max MP.
														if( item_dat_tbl[app.have_item_list[app.itemIdx]][1] == 0 ){
															num = 3 ;
															if( get_max == KEY_DIR_20 ){
																num = 10 ;
															} else if( get_max == KEY_DIR_21 ){
																num = 5 ;
															}
														} else {
															num = (short)( srnd(app) % 5 + 2 ) ;
															if( get_max == KEY_DIR_20 ){
																num = (short)( srnd(app) % 4 + KEY_DIR_SC_UP ) ;
															} else if( get_max == KEY_DIR_21 ){
																num = (short)( srnd(app) % 4 + 7 ) ;
															}
														}
														stat_add_set( app, i, get_max - KEY_DIR_20, num, 1 ) ;
														app.cptDrw |= 0x02 ;
														if( se_flg == 0 ){
															snd_req_sub( app, KEY_DIR_17, 1 ) ;
															se_flg = 1 ;
														}
														
														get_hp = 1 ;
														seikou2 ++ ;
														up_val += num ;
													} else {
														seikou = 0 ;
														
														// max_cnt 1 marks a base value still below the cap
														// while the argument-2 value is capped. This picks
														// the base-value message instead of the
														// already-at-maximum one.
														if( buf_stat < max_val && buf_stat_max >= max_val ){
															max_cnt = 1 ;
														}
														
													}
													if( seikou2 != 0 ){
														use_cnt ++ ;
													} else {
														if( item_eff_num > 1 ){
															break ;
														}
													}
												}
												app.dialogFlg = 2 ;
												if( use_cnt == 0 ){
													if( max_cnt == 0 ){
														dialog( app, "すでに最大値なので使用できません！" ) ;
													} else {
														app.diaSubStr = "使用できません！" ;
														dialog( app, string.Format( "{0}の基本値が最大値なので", stat_name[get_max - KEY_DIR_20] ) ) ;
													}
												} else {
													message = string.Format( "{0}が{1}増加しました。", stat_name[get_max - KEY_DIR_20], get_str_large_num( app, up_val, 1 ) ) ;
													
													if( ( get_have_item_num( app, app.use_item_num, 0 ) - use_cnt ) <= 0 ){
														app.diaSubStr = string.Format( "{0}を使い切りました｡", item_nam_tbl[app.use_item_num] ) ;
													}
													
													dialog( app, message ) ;
												}
											}
										} else {
											seikou = 0 ;
											app.dialogFlg = 2 ;
											dialog( app, "使用できません！" ) ;
										}
									} else if( get_max == KEY_DIR_29 ) {
										// 脱出アイテム
										app.scr_hensu[3] = KEY_DIR_19 ;
										app.scr_hensu[0] = 1 ;
										app.map_rewrite_flg = 1 ;
										app.mnuFlg = 0 ;
										app.scr_hensu[7] = 0 ;
										app.sftKeyChg = 0 ;
										app.sftKeyChg2 = 0 ;
										app.not_flip_cnt = 2 ;
										
										if( map_escape_tbl[app.scr_hensu[260]][0] < 0 ){
											// 脱出禁止の場合は無理だと表示。無くならない。
											if( app.scr_hensu[264] == 0 ){
												app.scr_hensu[264] = 2 ;
											}
											seikou = 0 ;
										}
										app.item_use_mode = 0 ;
										// With slot 264 still 0, the current event and talk ids
										// are cleared. Any nonzero 264 means the item is not used
										// up.
										if( app.scr_hensu[264] == 0 ){
											
											app.ply_atr_now_eve = -1 ;
											app.bk_talk_id = -1 ;
											
										} else {
											seikou = 0 ;
										}
										kill_menu_ret_all( app ) ;
										menu_bup_img_delete( app ) ;
										shared_data.key_spr_not_draw = 0 ;
									} else if( get_max == 68 ) {
										// スキル値ダウン
										if( app.scr_hensu[800 + i] > 0 ){
											app.scr_hensu[800 + i] = 0 ;
											app.cptDrw |= 0x02 ;
											snd_req_sub( app, KEY_DIR_17, 1 ) ;
											get_hp = 1 ;
										} else {
											seikou = 0 ;
											app.dialogFlg = 2 ;
											dialog( app, "これ以上下げられません！" ) ;
										}
									} else if( get_max == KEY_DIR_28 || get_max == 76 ) {
										// 全体回復
										seikou2 = 0 ;
										int j = 0 ;
										for( ; j < app.player_max ; j ++ ){
											
											i = app.scr_hensu[269 + j] ;
											if( i < 0 ){
												continue ;
											}
											
											if( sint_get2( app, app.scr_hensu, 394 + i, 1115 + i ) > 0 ){
												
												seikou = 3 ;
												max_val = chr_para_get( app, i, 8 ) ;
												if( sint_get2( app, app.scr_hensu, 394 + i, 1115 + i ) < max_val ){
													
													if( get_max == KEY_DIR_28 ){
														// For example, with a maximum HP of 500 the heal is
														// 500 * KEY_DIR_16 / 100. The product is taken
														// before dividing so the percentage keeps its
														// precision.
														num2 = ( max_val * KEY_DIR_16 ) / 100 ;
													} else {
														num2 = max_val ;
													}
													
													sint_add2( app, app.scr_hensu, 394 + i, 1115 + i, num2 ) ;
													if( sint_get2( app, app.scr_hensu, 394 + i, 1115 + i ) > max_val ){
														sint_set2( app, app.scr_hensu, 394 + i, 1115 + i, max_val ) ;
													}
												} else {
													seikou -- ;
												}
												
												max_val = (short)( app.scr_hensu[418 + i] + app.scr_hensu[554 + i] + app.scr_hensu[730 + i] ) ;
												if( app.scr_hensu[410 + i] < max_val ){
													
													if( get_max == KEY_DIR_28 ){
														num = (short)( ( max_val * KEY_DIR_16 ) / 100 ) ;
													} else {
														num = (short)max_val ;
													}
													
													app.scr_hensu[410 + i] += num ;
													if( app.scr_hensu[410 + i] > max_val ){
														app.scr_hensu[410 + i] = (short)max_val ;
													}
												} else {
													seikou -- ;
												}
												if( ( app.scr_hensu[1040 + i] & 0xbe00 ) != 0 ){
													app.scr_hensu[1040 + i] &= 0x4000 ;
												} else {
													seikou -- ;
												}
												if( seikou != 0 ){
													seikou = 1 ;
													app.cptDrw |= 0x02 ;
													if( se_flg == 0 ){
														snd_req_sub( app, KEY_DIR_3, 1 ) ;
														se_flg = 1 ;
													}
													get_hp = 1 ;
													seikou2 ++ ;
												}
											}
										}
										if( seikou2 != 0 ){
											use_cnt ++ ;
										}
										if( use_cnt == 0 ){
											app.dialogFlg = 2 ;
											dialog( app, "使用する必要がありません！" ) ;
										}
									} else if( get_max >= 69 && get_max <= 72 ) {
										// スキルＳＰ回復
										if( sint_get2( app, app.scr_hensu, 394 + i, 1115 + i ) > 0 ){
											int j = 0 ;
											for( ; j < item_eff_num ; j ++ ){
												seikou2 = 0 ;
												
												max_val = app.scr_hensu[792 + i] ;
												if( app.scr_hensu[800 + i] < max_val ){
													num = item_skill_gage_add_tbl[get_max - 69] ;
													app.scr_hensu[800 + i] += num ;
													if( app.scr_hensu[800 + i] > max_val ){
														app.scr_hensu[800 + i] = (short)max_val ;
													}
													app.cptDrw |= 0x02 ;
													if( se_flg == 0 ){
														snd_req_sub( app, KEY_DIR_3, 1 ) ;
														se_flg = 1 ;
													}
													
													get_hp = 1 ;
													seikou2 ++ ;
												} else {
													seikou = 0 ;
												}
												if( seikou2 != 0 ){
													use_cnt ++ ;
												} else {
													if( item_eff_num > 1 ){
														break ;
													}
												}
											}
											if( use_cnt == 0 ){
												app.dialogFlg = 2 ;
												dialog( app, "すでに最大値なので使用できません！" ) ;
											}
										} else {
											seikou = 0 ;
											app.dialogFlg = 2 ;
											dialog( app, "使用できません！" ) ;
										}
									} else if( get_max == KEY_DIR_30 ) {
										int open_num = 0 ;
										int item_max = map_item_max_get( app, app.scr_hensu[260] ) ;
										int msg_type ;
										
										if( item_max == 0 ){
											app.scr_hensu[1093] = 10 ;
										} else {
											open_num = tbx_open_num_get( app, app.scr_hensu[299] ) ;
											if( ( item_max - open_num ) > 0 ){
												app.code_put_work[0] = item_max - open_num ;
												app.scr_hensu[1093] = KEY_DIR_16 ;
											} else {
												app.scr_hensu[1093] = KEY_DIR_6 ;
											}
										}
										app.dialogFlg = 2 ;
										msg_type = 0 ;
										
										// Only a code equal to KEY_DIR_26 refuses use. Other codes
										// map to messages 3 and 4, and anything else shows the
										// no-chests message, while seikou stays 1.
										if( app.scr_hensu[1093] == KEY_DIR_26 ){
											seikou = 0 ;
											dialog( app, "ここでは使用できません！" ) ;
										} else {
											if( app.scr_hensu[1093] == KEY_DIR_6 ){
												msg_type = 3 ;
											} else if( app.scr_hensu[1093] == KEY_DIR_16 ){
												msg_type = 4 ;
											}
											
											if( msg_type == 0 ){
												dialog( app, "ここには､宝箱はありません･･" ) ;
											} else if( msg_type == 3 ){
												dialog( app, "ここの宝箱は全て収集済みです！" ) ;
											} else if( msg_type == 4 ){
												dialog( app, string.Format( "ここには､開けていない宝箱が{0}個あります！", app.code_put_work[0] ) ) ;
											}
										}
									} else if( get_max == 65 ) {
										// Same exit as the KEY_DIR_27 branch, but with slot 1096
										// and code KEY_DIR_28, so it starts a different map
										// process.
										app.scr_hensu[1095] = 0 ;
										app.scr_hensu[1096] = 200 ;
										app.scr_hensu[1096] *= cel_move_cnt ;
										snd_req_sub( app, KEY_DIR_17, 1 ) ;
										get_hp = 1 ;
										app.scr_hensu[3] = KEY_DIR_28 ;
										app.scr_hensu[0] = 1 ;
										app.map_rewrite_flg = 1 ;
										app.mnuFlg = 0 ;
										app.scr_hensu[7] = 0 ;
										app.sftKeyChg = 0 ;
										app.sftKeyChg2 = 0 ;
										app.not_flip_cnt = 2 ;
										kill_menu_ret_all( app ) ;
										menu_bup_img_delete( app ) ;
										shared_data.key_spr_not_draw = 0 ;
									}
								} else {
									seikou = 0 ;
									app.dialogFlg = 2 ;
									dialog( app, "使用できません！" ) ;
								}
							} else {
								if( app.selUse != 0 ){
									seikou = 0 ;
								}
							}
							// Each branch that changed nothing leaves get_hp at 0 and gets the
							// cancel sound here instead of an effect sound.
							if( get_hp == 0 ){
								snd_req_sub( app, KEY_DIR_9, 1 ) ;
							}
							// Type bit KEY_DIR_18, without USER_KEY_BUTTON_MAX, blocks using up
							// the item and shows the cannot-discard dialog. Otherwise item_chk
							// runs with item_chk_cnt set to use_cnt when that is positive. If none
							// remain and no dialog is open, the KEY_DIR_6 wait to leave begins.
							if( seikou != 0 || seikou2 > 0 || use_cnt > 0 ){
								if( ( item_type & KEY_DIR_18 ) == 0 || ( item_type & USER_KEY_BUTTON_MAX ) != 0 ){
									if( use_cnt > 0 ){
										app.item_chk_cnt = use_cnt ;
									}
									item_chk( app, app.have_item_list[app.itemIdx], 0 ) ;
									item_reset( app, 4, 2, 1 ) ;
									if( get_have_item_num( app, app.use_item_num, 0 ) == 0 ){
										if( app.mnuFlg != 0 && app.dialogFlg == 0 ){
											app.use_item_wait_cnt = KEY_DIR_6 ;
										}
										app.sftKeyChg2 = 0 ;
									}
								} else {
									app.dialogFlg = 2 ;
									dialog( app, "捨てられません！" ) ;
								}
								
							}
							// Any dialog opened above sets not_flip_cnt to 1.
							if( app.dialogFlg != 0 ){
								app.not_flip_cnt = 1 ;
							}
							
							use_flg = 1 ;
						}
						
					}
					
					// Nothing was used. Mode-button touches set max_use_mode, 0 for joy_cross 2
					// and 1 for joy_cross 3. In state 2 without a cancel press nothing happens,
					// and anything else backs out to the item list.
					if( use_flg == 0 ){
						if( ( joy_cross >= 2 || ( app.max_use_flg == 2 && ( app.joyTrg & _KEY_DIR_SOFT1 ) == 0 ) ) ) {
							if( joy_cross == 2 ){
								snd_req_sub( app, KEY_DIR_9, 1 ) ;
								app.max_use_mode = 0 ;
							} else if( joy_cross == 3 ) {
								snd_req_sub( app, KEY_DIR_9, 1 ) ;
								app.max_use_mode = 1 ;
							}
						} else {
							// メニューに戻る
							snd_req_sub( app, KEY_DIR_9, 1 ) ;
							app.use_item_num = -1 ;
							app.use_item_chr = -1 ;
							app.item_use_mode = 0 ;
							// Bit 0x10000000 is cleared first when set. Only when it was already
							// clear is bit 0x80 removed, which returns to the item list.
							if( ( app.mnuFlg & 0x10000000 ) == 0 ){
								app.mnuFlg &= ~0x80 ;
								app.sftKeyChg2 = 0 ;
							} else {
								app.mnuFlg &= ~0x10000000 ;
							}
							efe_all_reset( 0, 0 ) ;
							sel_ctrl_init( app, 1, app.selGrp, 5 ) ;
							app.sub_cock_draw_cancel_flg = 0 ;
						}
					}
					
					app.cptDrw |= 0x02 ;
				} else if( app.max_use_flg == 2 && ( app.joyTrg & 0xc0 ) != 0 ) {
					snd_req_sub( app, KEY_DIR_8, 1 ) ;
					app.max_use_mode = (sbyte)( ( app.max_use_mode + 1 ) & 1 ) ;
				} else {
					i = app.selUse ;
					if( app.max_use_flg != 2 ){
						app.selUse = sel_ctrl( app ) ;
					}
					// Pressing up or down (1 or 8) without moving the cursor toggles max_use_flg
					// between 1 and 2: (~1) & 3 is 2, and (~2) & 3 is 1. State 2 also stops
					// sel_ctrl from moving the target cursor.
					if( i == app.selUse && app.max_use_flg >= 1 && ( app.joyTrg & ( 1 | 8 ) ) != 0 ){
						snd_req_sub( app, KEY_DIR_8, 1 ) ;
						app.max_use_flg = (sbyte)( ( ~app.max_use_flg ) & 3 ) ;
					}
				}
			}
		} else if( ( app.mnuFlg & 0x2000 ) != 0 ) {
			// = スキル =
				
			if( app.use_item_wait_cnt != 0 ){
				// Same leaving wait as item use, started here when the remaining cost value falls
				// below the skill's cost.
				if( app.use_item_wait_cnt > KEY_DIR_1 ){
					app.use_item_wait_cnt -- ;
				}
				if( app.use_item_wait_cnt <= KEY_DIR_1 &&
				   ( ( app.joyTrg & ( 0x100 | 0x400 | 0x8000 ) ) != 0 ) ) {
					if( ( app.joyTrg & _KEY_DIR_SOFT1 ) != 0 ){
						snd_req_sub( app, KEY_DIR_9, 1 ) ;
					} else {
						snd_req_sub( app, KEY_DIR_9, 1 ) ;
					}
					app.use_item_wait_cnt = 0 ;
					app.use_item_chr = -1 ;
					app.use_item_num = -1 ;
					app.item_use_mode = 0 ;
					app.mnuFlg &= ~0x2000 ;
					efe_all_reset( 0, 0 ) ;
					// Back to the skill list, with the cursor rebuilt over use_zoku_max entries.
					// Outside selMnu 2, the character choice row returns.
					sel_ctrl_init( app, 1, app.selGrp, app.use_zoku_max ) ;
					if( app.selMnu != 2 ){
						app.show_chr_sel = 1 ;
						app.sub_cock_draw_cancel_flg = 0 ;
					}
				}
			} else {
				joy_cross = 0 ;
				if( ( app.joyTrg & ( 0x100 | 0x400 ) ) == 0 &&
				   ( ( app.joyTrg & 0xfc000 ) != 0 ) ) {
					// A slot touch selects the target. Only in item_use_mode 5 is the cursor
					// rebuilt as a row over player_max; in both cases the touch acts as select.
					i = get_sc_key_idx( app.joyTrg & 0xfc000 ) ;
					if( app.selUse != i ){
						app.selUse = i ;
						if( app.item_use_mode == 5 ){
							sel_ctrl_sub_init( app, 1, app.selUse, app.player_max, 1, 1 ) ;
							joy_cross = 1 ;
						} else {
							joy_cross = 1 ;
						}
					} else {
						joy_cross = 1 ;
					}
				}
				if( ( app.joyTrg & ( 0x100 | 0x400 ) ) != 0 || joy_cross != 0 ){
					if( ( app.joyTrg & _KEY_DIR_SELECT ) != 0 || joy_cross != 0 ){
						// Use is allowed in mode 5, or in mode 6 with a slot other than 0.
						if( app.item_use_mode == 5 || app.selUse != 0 && app.item_use_mode == 6 ){
							
							// 使用できるとき。
							int mp_use ;
							int item_idx ;
							int in_param ;
							int target_param ;
							int sub_param ;
							int gen ;
							int idx ;
							int idx_max ;
							
							app.joy_wait = 3 ;
							
							// Skill columns: 0 feeds the cost through ace_shouhi_sp_get, 2 is
							// in_param, 3 chooses single or whole party, 7 is a percentage, and 8
							// and 9 are the target and sub effects. gen is the heal amount from
							// heel_hp_damage_get, using the sum of the caster's 498, 586 and 960
							// values.
							item_idx = app.have_item_list[app.itemIdx] ;
							in_param = skill_data_tbl[item_idx][2] ;
							target_param = skill_data_tbl[item_idx][8] ;
							sub_param = skill_data_tbl[item_idx][9] ;
							mp_use = ace_shouhi_sp_get( app, btl_narabi_idx_get( app, app.use_item_chr ), skill_data_tbl[ item_idx ][ 0 ], item_idx ) ;
							gen = heel_hp_damage_get( app, app.scr_hensu[ 498 + app.use_item_chr ] + app.scr_hensu[ 586 + app.use_item_chr ] + app.scr_hensu[ 960 + app.use_item_chr ], item_idx, btl_narabi_idx_get( app, app.use_item_chr ) ) ;
							
							// Heals, KEY_DIR_6 cures and 133 float use the selected slot when
							// column 3 is 0, and every party slot otherwise. All other skills run
							// once on slot 0.
							if( in_param == 10 || target_param == KEY_DIR_6 || sub_param == KEY_DIR_6 || target_param == 133 || sub_param == 133 ){
								if( skill_data_tbl[item_idx][3] == 0 ){
									idx = app.selUse ;
									idx_max = idx + 1 ;
								} else {
									idx = 0 ;
									idx_max = app.player_max ;
								}
							} else {
								idx = 0 ;
								idx_max = 1 ;
							}
							
							int target_cnt = 0 ;
							int count = 0 ;
							
							i = idx ;
							for( ; i < idx_max ; i ++ ){
								// count is the character id in party slot i, used for the status
								// bits in 1040+count and for HP.
								count = app.scr_hensu[269 + i] ;
								// With KEY_DIR_6, one of the two bits is cleared per use: the
								// MOVE_END bit is tested first, then the OFF bit.
								if( target_param == KEY_DIR_6 || sub_param == KEY_DIR_6 ){
									if( ( app.scr_hensu[1040 + count] & SYS_KEY_BUTTON_MOVE_END ) != 0 ){
										app.scr_hensu[1040 + count] &= ~0x400 ;
										target_cnt ++ ;
									} else if( ( app.scr_hensu[1040 + count] & SYS_KEY_BUTTON_OFF ) != 0 ){
										app.scr_hensu[1040 + count] &= ~0x200 ;
										target_cnt ++ ;
									}
								} else if( target_param == KEY_DIR_5 || sub_param == KEY_DIR_5 ){
									if( ( app.scr_hensu[1040 + count] & 0xbe00 ) != 0 ){
										app.scr_hensu[1040 + count] &= 0x4000 ;
										target_cnt ++ ;
									}
								} else if( target_param == KEY_DIR_3 || sub_param == KEY_DIR_3 ){
									if( ( app.scr_hensu[1040 + count] & SYS_KEY_BUTTON_OFF ) != 0 ){
										app.scr_hensu[1040 + count] &= ~0x200 ;
										target_cnt ++ ;
									}
								} else if( target_param == KEY_DIR_4 || sub_param == KEY_DIR_4 ){
									if( ( app.scr_hensu[1040 + count] & SYS_KEY_BUTTON_MOVE_END ) != 0 ){
										app.scr_hensu[1040 + count] &= ~0x400 ;
										target_cnt ++ ;
									}
								} else if( target_param == 0x103 || sub_param == 0x103 ){
									if( ( app.scr_hensu[1040 + count] & 0x8000 ) != 0 ){
										app.scr_hensu[1040 + count] &= 0x7fff ;
										target_cnt ++ ;
									}
								} else if( target_param == 133 ){
									// 浮遊化
									if( ( app.scr_hensu[1040 + count] & 0x4000 ) == 0 ){
										app.scr_hensu[1040 + count] |= 0x4000 ;
										app.scr_hensu[1029 + count] = 0 ;
										target_cnt ++ ;
										app.dialogFlg = 2 ;
										dialog( app, "浮遊状態が切り替わりました！" ) ;
									} else if( fly_down_chk( app, btl_narabi_idx_get( app, count ) ) != 0 ){
										app.scr_hensu[1040 + count] &= ~0x4000 ;
										app.scr_hensu[1029 + count] = 0 ;
										target_cnt ++ ;
										app.dialogFlg = 2 ;
										dialog( app, "浮遊状態が切り替わりました！" ) ;
									}
								} else if( target_param == 250 || sub_param == 250 ){
									app.scr_hensu[1095] = 0 ;
									app.scr_hensu[1094] = 200 ;
									app.scr_hensu[1094] *= cel_move_cnt ;
									snd_req_sub( app, KEY_DIR_17, 1 ) ;
									
									app.scr_hensu[3] = KEY_DIR_23 ;
									app.scr_hensu[0] = 1 ;
									app.map_rewrite_flg = 1 ;
									app.mnuFlg = 0 ;
									app.scr_hensu[7] = 0 ;
									app.sftKeyChg = 0 ;
									app.sftKeyChg2 = 0 ;
									app.not_flip_cnt = 2 ;
									app.encount_off_mode = 1 ;
									app.scr_hensu[410 + app.scr_hensu[269 + app.show_chr]] -= (short)mp_use ;
									bskill_exp_add( app, btl_narabi_idx_get( app, app.use_item_chr ), item_idx ) ;
									Update_Counter( app, 1101, 1 ) ;
									kill_menu_ret_all( app ) ;
									menu_bup_img_delete( app ) ;
									shared_data.key_spr_not_draw = 0 ;
									return ;
								}
								
								// The HP heal runs only for heal skills whose effects are not the
								// KEY_DIR_5, KEY_DIR_3, KEY_DIR_4 or 259 cures, with gen above 0,
								// on a living target.
								if( in_param == 10 && gen > 0 &&
								   target_param != KEY_DIR_5 && sub_param != KEY_DIR_5 &&
								   target_param != KEY_DIR_3 && sub_param != KEY_DIR_3 &&
								   target_param != KEY_DIR_4 && sub_param != KEY_DIR_4 &&
								   target_param != 259 && sub_param != 259 &&
								   sint_get2( app, app.scr_hensu, 394 + count, 1115 + count ) > 0 ) {
									int heal_max = chr_para_get( app, count, 8 ) ;
									// The heal target is capped at 9999. Target 59 replaces gen
									// with a percentage of it; for example, a maximum of 800 and
									// 25 in column 7 gives 200.
									if( heal_max > 9999 ){
										heal_max = 9999 ;
									}
									if( ( skill_data_tbl[item_idx][ 8 ] == 59 ) ) {
										gen = ( heal_max * skill_data_tbl[ item_idx ][ 7 ] ) / 100 ;
									}
									
									if( sint_get2( app, app.scr_hensu, 394 + count, 1115 + count ) < heal_max ){
										sint_add2( app, app.scr_hensu, 394 + count, 1115 + count, gen ) ;
										if( sint_get2( app, app.scr_hensu, 394 + count, 1115 + count ) > heal_max ){
											sint_set2( app, app.scr_hensu, 394 + count, 1115 + count, heal_max ) ;
										}
										target_cnt ++ ;
									}
								}
							}
							app.cptDrw |= 0x02 ;
							// No target changed. Cure and float skills with gen 0 get the
							// cannot-use message, and everything else gets already-at-maximum. No
							// cost is paid.
							if( target_cnt == 0 ){
								app.dialogFlg = 2 ;
								if( ( target_param == 133 || target_param == KEY_DIR_5 || target_param == KEY_DIR_6 || target_param == KEY_DIR_3 || target_param == KEY_DIR_4 || target_param == 259 ) && gen == 0 ){
									dialog( app, "使用できません！" ) ;
								} else {
									dialog( app, "すでに最大値なので使用できません！" ) ;
								}
								snd_req_sub( app, KEY_DIR_9, 1 ) ;
							} else {
								snd_req_sub( app, KEY_DIR_3, 1 ) ;
								Update_Counter( app, 1101, 1 ) ;
								app.use_item_wait_cnt = 0 ;
								// The cost is taken from the 410+id value of the character in
								// show_chr's slot. If what remains is below the cost while the
								// menu is open and no dialog is showing, the leaving wait starts.
								app.scr_hensu[410 + app.scr_hensu[269 + app.show_chr]] -= (short)mp_use ;
								bskill_exp_add( app, btl_narabi_idx_get( app, app.use_item_chr ), item_idx ) ;
								if( app.scr_hensu[410 + app.scr_hensu[269 + app.show_chr]] < mp_use && app.mnuFlg != 0 && app.dialogFlg == 0 ){
									app.use_item_wait_cnt = KEY_DIR_6 ;
								}
							}
							if( app.dialogFlg != 0 ){
								app.not_flip_cnt = 1 ;
							}
						}
					}
					// This test runs after any use, so cancel, or mode 6 with slot 0, leaves the
					// target choice in the same call.
					if( ( app.joyTrg & _KEY_DIR_SOFT1 ) != 0 ||
					   ( app.selUse == 0 && app.item_use_mode == 6 ) ) {
						snd_req_sub( app, KEY_DIR_9, 1 ) ;
						app.mnuFlg &= ~0x2000 ;
						app.item_use_mode = 0 ;
						efe_all_reset( 0, 0 ) ;
						sel_ctrl_init( app, 1, app.selGrp, app.use_zoku_max ) ;
						if( app.selMnu != 2 ){
							app.show_chr_sel = 1 ;
							app.sub_cock_draw_cancel_flg = 0 ;
						}
					}
					
					app.cptDrw |= 0x02 ;
				} else {
					app.selUse = sel_ctrl( app ) ;
				}
			}
		} else if( ( app.mnuFlg & KEY_DIR_2 ) != 0 ) {
			
			app.cptDrw |= 0x02 ;
			
			// menu_ret_cancel_flg blocks closing, and so does a nonzero menu_pos_spd_x while the
			// menu slides. menu_ret_req_flg closes it without a key press.
			if( ( ( app.joyTrg & _KEY_DIR_SOFT1 ) != 0 || menu_ret_req_flg != 0 ) &&
			   menu_ret_cancel_flg == 0 && app.menu_pos_spd_x == 0 ){
				
				menu_ret_req_flg = 0 ;
				
				// With this bit set, closing only drops bit 0x40 and stays in the submenu. In
				// phase KEY_DIR_20 it also sets battle_flg.
				if( ( app.mnuFlg & USER_KEY_BUTTON_MAX ) != 0 ){
					snd_req_sub( app, KEY_DIR_9, 1 ) ;
					app.mnuFlg &= ~0x40 ;
					if( app.gamPha == KEY_DIR_20 ){
						app.battle_flg = true ;
					}
				} else  {
					if( app.gamPha == 10 ){
						app.cptDrw |= 0x08 ;
					}
					
					// menu_exec with 2 runs the submenu's close step. After it, delegate_idx 0
					// means the close continues out of the submenu; any other value leaves only
					// what menu_exec did.
					menu_exec( app, 2 ) ;
					if( menu_ret_snd_cancel_flg == 0 ){
						snd_req_sub( app, KEY_DIR_9, 1 ) ;
					} else {
						menu_ret_snd_cancel_flg = 0 ;
					}
					
					if( delegate_idx == 0 ){
						if( app.gamPha == 201 ){
							setReturnPhaCustom( app ) ;
						} else if( app.gamPha == KEY_DIR_20 ){
							// Phase KEY_DIR_20 closes the whole menu and returns to the battle
							// command row, the same setup as the btl_jump path of the closing
							// countdown.
							app.mnuFlg = 0 ;
							app.map_rewrite_flg = 1 ;
							app.scr_hensu[7] = 0 ;
							app.joyTrg &= ~0x0000000000000100 ;
							app.not_flip_cnt = 2 ;
							app.btl_jump = 0 ;
							app.sftKeyChg = 0 ;
							app.sftKeyChg2 = 0 ;
							sel_ctrl_sub_init( app, 0, app.selBtlBk, 5, 1, 1 ) ;
							app.ply_stat_draw_flg = 1 ;
							app.sync_time = 80 ;
							app.ply_stat_draw_flg = 2 ;
							menu_bup_sub_img_del( app ) ;
						} else if( ( app.kakin_jump_flg != 0 || app.review_flg != 0 ) ){
							app.sftKeyChg = 3 ;
							app.sftKeyChg2 = 0 ;
							app.review_flg = 0 ;
							app.kakin_jump_flg = 0 ;
							app.map_rewrite_flg = 1 ;
							app.mnuFlg = 0 ;
							app.cptDrw &= ~0x20 ;
							app.scr_hensu[7] = 0 ;
							app.joyTrg &= ~0x0000000000000100 ;
							
							// selEqu, selUse and selSubMnu are copied back into selSys, selGrp and
							// selAsk before kakin_sel_ctrl_init rebuilds that cursor from selGrp.
							app.selSys = app.selEqu ;
							app.selGrp = app.selUse ;
							app.selAsk = app.selSubMnu ;
							
							kakin_sel_ctrl_init( app, app.selGrp ) ;
						} else if( app.scut_save_flg != 0 ){
							app.scut_save_flg = 0 ;
							// A menu_act_time of 1 makes the next call's countdown run the full
							// menu close.
							app.menu_act_time = 1 ;
							app.not_flip_cnt = 1 ;
						} else  {
							// The default close removes bit 0x10 and redraws the map, leaving the
							// main menu open.
							app.mnuFlg &= ~0x10 ;
							app.map_rewrite_flg = 1 ;
							app.sftKeyChg2 = 0 ;
						}
					}
				}
			} else {
				// While no close is requested, the submenu handles its own input through menu_exec
				// with 0.
				menu_exec( app, 0 ) ;
			}
		} else if( ( app.joyTrg & _KEY_DIR_SOFT1 ) != 0 ) {
			// キャンセル
			snd_req_sub( app, KEY_DIR_9, 1 ) ;
			// Cancel steps back one level: from the character row to the main menu grid, six wide,
			// over KEY_DIR_SC_UP entries, or out of the battle question. Only at the main menu
			// itself does it start the closing countdown.
			if( app.show_chr_sel != 0 ){
				app.show_chr_sel = 0 ;
				sel_ctrl_sub_init( app, 2, app.selMnu, KEY_DIR_SC_UP, 6, 1 ) ;
				app.sftKeyChg2 = 0 ;
			} else if( app.menu_btl_flg != 0 ){
				app.menu_btl_flg = 0 ;
				
			} else {
				app.menu_act_time = 10 ;
				
				// Staggers the slide-out time of the twelve entries. The loops give 1, 3, 5, 7, 5,
				// 3, 5, 3, 1, 1, 3, 5 for entries 0 to 11; for example, entry 3 gets 5 - (-1 * 2)
				// = 7.
				i = 0 ;
				for( ; i <= 2 ; i ++ ){
					app.menu_move_time[i] = 5 - ( 2 - i ) * 2 ;
				}
				i = 5 ;
				for( ; i > 2 ; i -- ){
					app.menu_move_time[i] = 5 - ( ( i - 3 ) - 1 ) * 2 ;
				}
				i = 8 ;
				for( ; i > 5 ; i -- ){
					app.menu_move_time[i] = 5 - ( ( i - 5 ) - 1 ) * 2 ;
				}
				i = 9 ;
				for( ; i <= 11 ; i ++ ){
					app.menu_move_time[i] = 5 - ( ( 11 - i ) ) * 2 ;
				}
			}
		} else if( ( app.joyTrg & _KEY_DIR_SELECT ) != 0 || ( ( app.joyTrg & 0xC3FFFC000L ) != 0 && app.menu_act_time == 0 ) ) {
			
			joy_cross = 0 ;
			if( app.show_chr_sel == 0 && app.menu_btl_flg == 0 && ( app.joyTrg & _KEY_DIR_SELECT ) == 0 ){
				
				// The _KEY_DIR_20 key counts as the twitter button, joy_cross 2. Any other slot
				// key just moves the main cursor and drops twitter_button_flg.
				if( ( app.joyTrg & _KEY_DIR_20 ) != 0 ){
					
					joy_cross = 2 ;
				} else {
					i = get_sc_key_idx( app.joyTrg & _KEY_DIR_NUM ) ;
					twitter_button_flg = 0 ;
					app.top_change_menu_flg = 0 ;
					if( app.selMnu != i ){
						app.selMnu = i ;
						sel_ctrl_sub_init( app, 2, app.selMnu, KEY_DIR_SC_UP, 6, 1 ) ;
					}
				}
			} else if( app.show_chr_sel != 0 && ( app.joyTrg & _KEY_DIR_SELECT ) == 0 ) {
				// In the character row, a character slot changes show_chr. A main menu key
				// (0x3FF00000, index minus 6) picks that entry and leaves the row. Touching the
				// entry already selected gives joy_cross 1 without leaving.
				if( ( app.joyTrg & ( 0xfc000 ) ) != 0 ){
					i = get_sc_key_idx( app.joyTrg & ( 0xfc000 ) ) ;
					if( app.show_chr != i ){
						app.show_chr = (sbyte)i ;
						if( touch_mode == 0 ){
							snd_req_sub( app, KEY_DIR_8, 1 ) ;
							joy_cross = 1 ;
						}
					}
				} else if( ( app.joyTrg & 0x3FF00000 ) != 0 ) {
					i = get_sc_key_idx( app.joyTrg & ( 0x3FF00000 ) ) - 6 ;
					if( app.selMnu != i ){
						app.selMnu = i ;
						sel_ctrl_sub_init( app, 2, app.selMnu, KEY_DIR_SC_UP, 5, 1 ) ;
						app.show_chr_sel = 0 ;
						if( touch_mode == 0 ){
							joy_cross = 1 ;
							snd_req_sub( app, KEY_DIR_8, 1 ) ;
						}
					} else {
						joy_cross = 1 ;
					}
				}
			} else if( app.menu_btl_flg != 0 && ( app.joyTrg &  0xc000 ) != 0 ) {
				i = get_sc_key_idx( app.joyTrg & ( 0xc000 ) ) ;
				if( app.selAsk != i ){
					app.selAsk = i ;
					if( touch_mode == 0 ){
						snd_req_sub( app, KEY_DIR_8, 1 ) ;
						joy_cross = 1 ;
					}				
				}
			}
			// A touch that only changed a selection (joy_cross 1) opens nothing. A plain select
			// (0), or the twitter and mode keys (2, 3), goes on to act.
			if( joy_cross == 0 || joy_cross == 2 || joy_cross == 3 ){
				
				// Indexed by selMnu, 12 entries. Entry 4 is null because selMnu 4 opens the battle
				// question in place of a submenu.
				gameSystem.Delegate[] delegate_func = {
					menu_item_init,
					menu_soubi_init,
					menu_stat_init,
					menu_memo_init,
					null,
					menu_custom_init,
					menu_skill_init,
					menu_senryaku_init,
					menu_sys_init,
					menu_help_init,
					menu_farm_init,
					menu_kakin_init
				} ;
				
				if( app.show_chr_sel == 0 && app.menu_act_time == 0 ){
					if( ( ( twitter_button_flg != 0 && joy_cross == 0 ) || joy_cross == 2 ) ) {
						snd_req_sub( app, KEY_DIR_9, 1 ) ;
						twitter_req( app, 0 ) ;
						analytics_send_idx( app, KEY_DIR_28, 1 ) ;
					} else if( app.menu_btl_flg != 0 ){
						snd_req_sub( app, KEY_DIR_9, 1 ) ;
						if( app.selAsk == 0 ){
							app.menu_btl_flg = 0 ;
						} else {
							efe_set( app, 14, 10, 0, 0, 0 ) ;
							app.sftKeyChg = 0 ;
						}
					} else {
						i = 0 ;
						// selMnu 11 while shared_data.crack_flg is set, or main_menu_lock_chk
						// returning 0, marks the entry locked. Then the select does nothing, not
						// even a sound.
						if( ( app.selMnu == 11 && shared_data.crack_flg != 0 ) || main_menu_lock_chk( app, app.selMnu ) == 0 ){
							i = 1 ;
						}
						if( i == 0 ){
							snd_req_sub( app, KEY_DIR_9, 1 ) ;
							
							if( app.selMnu == 4 ){
								app.menu_btl_flg = 1 ;
								app.selAsk = 0 ;
							} else  {
								// Opening clears every submenu cursor and the use state before the
								// init delegate runs, so each submenu starts from index 0 unless
								// its init changes that.
								app.cptDrw &= ~0x08 ;
								app.mnuFlg |= KEY_DIR_2 ;
								app.itemIdxSta = 0 ;
								app.itemIdx = 0 ;
								app.show_stat_sel = 0 ;
								app.show_chr = 0 ;
								app.selGrp = 0 ;
								app.selSys = 0 ;
								app.selCurPos = -1 ;
								app.selCurSubPos = -1 ;
								app.item_use_mode = 0 ;
								app.use_item_num = -1 ;
								app.use_item_chr = -1 ;
								app.selEqu = 0 ;
								app.selUse = 0 ;
								app.selSubMnu = 0 ;
								app.sftKeyChg2 = 0 ;
								if( app.gamPha == 10 ){
									app.cptDrw |= 0x02 ;
								}
								delegate_func[app.selMnu]( app ) ;
							}
						}
					}
				} else if( app.show_chr_sel != 0 ) {
					snd_req_sub( app, KEY_DIR_9, 1 ) ;
					// From the character row the submenu opens directly, without resetting the
					// cursors first.
					app.mnuFlg |= KEY_DIR_2 ;
					delegate_func[app.selMnu]( app ) ;
				}
			}
		} else {
			if( app.show_chr_sel == 0 && app.menu_act_time == 0 ){
				// twitter_button_flg means the cursor has left the grid. The next up returns to
				// entry 8 and the next down to entry 2.
				if( twitter_button_flg != 0 ){
					if( ( app.joyCnt & ( 0x1 ) ) != 0 ){
						// ↑の操作
						snd_req_sub( app, KEY_DIR_8, 1 ) ;
						app.selMnu = 8 ;
						sel_ctrl_sub_init( app, 2, app.selMnu, KEY_DIR_SC_UP, 6, 1 ) ;
						twitter_button_flg = 0 ;
					} else if( ( app.joyCnt & ( 0x8 ) ) != 0 ) {
						snd_req_sub( app, KEY_DIR_8, 1 ) ;
						app.selMnu = 2 ;
						sel_ctrl_sub_init( app, 2, app.selMnu, KEY_DIR_SC_UP, 6, 1 ) ;
						twitter_button_flg = 0 ;
					}
				} else if( app.menu_btl_flg != 0 ) {
					if( ( app.joyCnt & ( 0xc0 ) ) != 0 ){
						// はい／いいえ
						snd_req_sub( app, KEY_DIR_8, 1 ) ;
						app.selAsk = (sbyte)( ( app.selAsk + 1 ) & 1 ) ;
					}
				} else {
					i = app.selMnu ;
					// With sys_save[72] nonzero, pressing up from the first row of six or down
					// from the second sets twitter_button_flg. The row is judged from the entry
					// before the move, since sel_ctrl has already moved the cursor in this call.
					app.selMnu = sel_ctrl( app ) ;
					if( app.sys_save[72] != 0 ) {
						if( ( ( i / 6 ) == 0 && ( app.joyCnt & ( 0x1 ) ) != 0 ) || ( ( i / 6 ) == 1 && ( app.joyCnt & ( 0x8 ) ) != 0 ) ){
							twitter_button_flg = 1 ;
						}
					}
				}
			} else if( app.show_chr_sel != 0 ) {
				// The character row moves only with left or right (0xc0), which sel_ctrl reads as
				// row movement.
				if( ( app.joyCnt & ( 0xc0 ) ) != 0 ){
					app.show_chr = (sbyte)sel_ctrl( app ) ;
				}
			}
		}
		// In phase 10, cptDrw bit 0x01 is set only when mnuFlg equals KEY_DIR_18 exactly.
		if( app.gamPha == 10 && app.mnuFlg == KEY_DIR_18 ){
			app.cptDrw |= 0x01 ;
		}
		
		i = 0 ;
		for( ; i < 3 ; i ++ ){
			// For each of three ueki slots not turned off in sys_save[130+i], the stored value
			// minus 1 is passed to ueki_time_get for parts 0, 1 and 2. When all three return 0 the
			// slot is cleared.
			if( app.sys_save[130 + i] == 0 && app.scr_hensu[3594 + i] != 0 ){
				int idx0, idx1, idx2 ;
				idx0 = ueki_time_get( app, i, app.scr_hensu[ ( 3594 + i ) ] - 1, 0 ) ;
				idx1 = ueki_time_get( app, i, app.scr_hensu[ ( 3594 + i ) ] - 1, 1 ) ;
				idx2 = ueki_time_get( app, i, app.scr_hensu[ ( 3594 + i ) ] - 1, 2 ) ;
				if( idx0 == 0 && idx1 == 0 && idx2 == 0 ){
					app.scr_hensu[ ( 3594 + i ) ] = 0 ;
				}
			}
		}
		// Every mnuFlg bit is also ORed into cptDrw, so the drawing flags cover the current menu
		// state on every call.
		app.cptDrw |= app.mnuFlg ;
	}
	
	// The cursor sel_ctrl moves: selNum from 0 below selMax; selVec 0 is a column (up and down),
	// 1 a row (left and right), 2 a grid selXlen wide; selLoopMode 1 wraps at the ends.
	private void sel_ctrl_sub_init( GameLib app, int vec, int num, int max, int xlen, int loop )
	{
		app.selVec = vec ;
		app.selNum = num ;
		app.selMax = max ;
		app.selXlen = xlen ;
		app.selLoopMode = loop ;
	}
	
	/// <summary>
	/// Shorthand for a cursor with grid width 1 and wrapping on.
	/// </summary>
	private void sel_ctrl_init( GameLib app, int vec, int num, int max )
	{
		sel_ctrl_sub_init( app, vec, num, max, 1, 1 ) ;
	}
	
	// Moves selNum by the held-key repeat (joyCnt), with the cursor sound, and returns it. A tap
	// on a tagged button has already put that button's number in selNum (sys_key_chk).
	private int sel_ctrl( GameLib app )
	{
		int num, start, xlen, col, top ;
		bool loop = app.selLoopMode != 0 ;
		
		// With an empty list the stored index is returned as it is, with no sound.
		if( app.selMax <= 0 ){
			return app.selNum ;
		}
		num = app.selNum ;
		// An out-of-range index snaps to 0 first. The snap alone plays no sound, because start is
		// taken after it, but 0 is still stored.
		if( num < 0 || num >= app.selMax ){
			num = 0 ;
		}
		start = num ;
		xlen = 1 ;
		// The row width is 1 for a column, the whole list for a row, and selXlen for a grid when
		// it is above 1.
		if( app.selVec == 1 ){
			xlen = app.selMax ;
		} else if( app.selVec == 2 && app.selXlen > 1 ){
			xlen = app.selXlen ;
		}
		// For example, with 10 entries six wide, index 8 has col 2 and top 6.
		col = num % xlen ;
		top = num - col ;
		// Only one direction is handled per call, with left before right before up before down.
		// Left on column 0 wraps to the last entry of the row: top 6 gives Min(12, 10) - 1 = 9.
		if( app.selVec != 0 && ( app.joyCnt & 128 ) != 0 ){
			if( col > 0 ){
				num -- ;
			} else if( loop ){
				num = System.Math.Min( top + xlen, app.selMax ) - 1 ;
			}
		} else if( app.selVec != 0 && ( app.joyCnt & 64 ) != 0 ){
			// Right stops at the row end or the list end. With wrapping it returns to the row's
			// first entry.
			if( col + 1 < xlen && num + 1 < app.selMax ){
				num ++ ;
			} else if( loop ){
				num = top ;
			}
		} else if( app.selVec != 1 && ( app.joyCnt & 1 ) != 0 ){
			if( num - xlen >= 0 ){
				num -= xlen ;
			} else if( loop ){
				// the last row that has this column
				num = ( app.selMax - 1 ) / xlen * xlen + col ;
				// For example, with 10 entries six wide, col 5 gives 11, which is past the end, so
				// it becomes 5 again. The index does not change, so no sound plays.
				if( num >= app.selMax ){
					num -= xlen ;
				}
			}
		} else if( app.selVec != 1 && ( app.joyCnt & 8 ) != 0 ){
			// Down past the last row wraps to the same column in the first row.
			if( num + xlen < app.selMax ){
				num += xlen ;
			} else if( loop ){
				num = col ;
			}
		}
		// The cursor sound plays only when the index really changed.
		if( num != start ){
			snd_req_sub( app, KEY_DIR_8, 1 ) ;
		}
		app.selNum = num ;
		return num ;
	}
}
