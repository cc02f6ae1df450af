/*
 * Draws one page of a selectable menu list, one framed cell per entry, for many menus chosen by
 * draw_type: items, skills, equipment, shops, status, arena, system, customisation and skill-combo
 * lists. Each cell first gets a window type (100 normal, 50 unavailable) and flag bits from
 * per-menu rules, then window_draw, then the menu's icon, name and number columns. Touch keys are
 * registered for a cell only when no menu lock, dialog or sideways scroll is active. While the
 * list is scrolled sideways, two pages are drawn into a separate zoomed 2D request, which is
 * flushed and reset at the end. ring_soubi_ok_chk decides whether an accessory fits a slot, for
 * both greying and equip checks.
 */
using UnityEngine;
using UnityEngine.UI;

public partial class gameSystem {
	/// <summary>
	/// Read in the status and arena branch with index (data_no - 173) / 3 + 1; the entry plus 15
	/// gives the portrait pattern drawn in the cell.
	/// </summary>
	private int[]	menu_bup_start_tbl					= { 704 };	// placeholder: character 0's small portrait taken as its menu portrait's first pattern (stat_bup_start_tbl)

	/* 道具メニューアイテム一覧 */
	private void item_list_draw2(GameLib app, int sx, int sy, int wh, int ht, int xwh, int yht, short[] list, string[] draw_str_tbl, int draw_idx_sta, int draw_dip_max, int list_max, int x_line, int now_sel, int stop_sel, int draw_type, int option, int sys_key_st) {

		// memory becomes 1 whenever touch keys must not be registered for the cells; it is only
		// checked at the key registration near the end.
		int i = 0, j, page, data_no, data_no2, gr, window_type, choice_disable;
		int suu, base_x, base_y, draw_x, draw_y, wep_type = -1, memory = 0;
		int ss_x, ss_y, key_x, key_y, x_line_idx, icon_idx, aww, bdg, jump_idx, jump_comp, dir_flg;
		int win_flg, win_sel;

		// Effect pattern numbers picked by memory_work1 in the customisation branch, so that index
		// must stay within 0 to 4.
		int[] slot_effect = {143, 144, 145, 146, 306};

		// The bit masks select menu states in which the list is shown but not touchable; their
		// meaning is not decoded here.
		if ((draw_type == 0) || (draw_type == 9)) {
			//アイテム道具メニュー、ショップ確定メニュー時ロック
			if ((app.mnuFlg & 403710080) != 0) {
				memory = 1;
			}
		} else if ((draw_type == 2) || (draw_type == 1) || (draw_type == 3) || (draw_type == 11)) {
			//各種スキルメニュー時
			if ((app.mnuFlg & 8320) != 0) {
				memory = 1;
			}

			// The same scr_hensu[269 + party slot] lookup that ring_soubi_ok_chk uses to get a
			// character, so wep_type holds the shown member's character number and indexes
			// scr_hensu[410 + wep_type] in the skill checks.
			wep_type = app.scr_hensu[269 + app.show_chr];
			data_no = app.show_chr;

		} else if (draw_type == 6) {
			//ショップメニュー時
			if (app.shop_sel_flg != 0) {
				memory = 1;
			}
		} else if (draw_type == 10) {
			//アリーナ機能メニュー時
			if (app.selOpt > 0) {
				memory = 1;
			}

			wep_type = app.scr_hensu[269 + app.show_chr];
			data_no = app.show_chr;

		} else if (draw_type == 15 || draw_type == 16) {
			//システムメニュー時
			if (app.selSys != 0) {
				memory = 1;
			}
		} else if (draw_type == 18) {
			//SSリストメニュー時
			suu = app.now_max_cost - combo_cost_get(app, app.scr_hensu[269 + app.show_chr], -1);
		}

		// An open dialog blocks key registration for every menu type.
		if (app.dialogFlg != 0) {
			memory = 1;
		}

		ss_x = sx;
		ss_y = sy;
		
		// A nonzero menu_pos_add_x means the list is mid-swipe: pending draws are flushed, a new
		// request sized for the list is opened, clipping is turned off, two pages are drawn and
		// keys are blocked until the scroll ends.
		if (app.menu_pos_add_x != 0) {
			//回り込みリスト
			req_flush(1);
			// Width is two screens of 960 and height is rows times yht; for example draw_dip_max
			// 8, x_line 2 and yht 120 give 4 rows, a height of 480 and a vertical centre of 240.
			g2d_req_init(layer_zoom[cam_layer], screen_ofx + 0, ss_y - screen_ofy, 480.0f * 2, yht * (draw_dip_max / x_line), 480.0f, yht * (draw_dip_max / x_line) / 2);
			clip_enable_flg = false;

			// Draw coordinates become relative to the new request's origin, while key_x and key_y
			// keep using the unshifted sx and sy.
			ss_x -= screen_ofx + 0;
			ss_y -= screen_ofy + sy;
			gr = 2;
			memory = 1;

		} else {
			gr = 1;
		}
		
		base_y = ss_y;
		jump_idx = draw_idx_sta;
		// Page 0 shows the current entries at the swipe offset; page 1 sits one 960-pixel screen
		// away, to the left when the offset is positive.
		for (page = 0; page < gr; page++) {
			base_x = ss_x + app.menu_pos_add_x;
			
			if ((page != 0) && (app.menu_pos_add_x > 0)) {
				dir_flg = -1;
			} else {
				dir_flg = 1;
			}

			// For page 1 a pending flick target replaces the computed start; otherwise the start
			// moves by one page in dir_flg's direction, and page 0 adds nothing.
			if (app.menu_flick_jump_idx >= 0 && page > 0) {
				jump_idx = app.menu_flick_jump_idx;
			} else {
				// Example: draw_idx_sta 8, draw_dip_max 8 and a positive offset give page 1 a
				// start of 8 + 8 * 1 * -1 = 0 and base_x of ss_x + offset - 960.
				jump_idx += draw_dip_max * page * dir_flg;
			}
			base_x += (960 * (page * dir_flg));
			jump_comp = jump_idx;

			for (j = 0; j < draw_dip_max; j++, jump_comp++) {

				// Cells fill row by row; with x_line 2, xwh 480 and yht 120, cell j = 3 lands in
				// column 1 at x + 480 and row 1 at y + 120.
				x_line_idx = j % x_line * xwh;
				aww = j / x_line * yht;
				key_x = sx + x_line_idx;
				key_y = sy + aww;
				draw_x = base_x + x_line_idx;
				draw_y = base_y + aww;
				
				// Positions past the list end still draw an empty frame, so a page always shows
				// draw_dip_max cells.
				if (jump_comp >= list_max) {
					//ブランク
					window_draw(app, draw_x, draw_y, wh, ht, KEY_DIR_2, 5, 100);
				} else {
					window_type = 100;
					data_no = list[jump_comp];
					win_flg = KEY_DIR_2;
					win_sel = 0;
					__setColor(app, 0xffffff);
					setShadowColor(app, 0);

					// Only an unscrolled list highlights the cursor row; stop_sel 0 and 2 both
					// give the yellow selected look, and only stop_sel 0 also sets the 0x4000
					// window flag.
					if ((jump_comp == now_sel) && ((stop_sel == 0) || (stop_sel == 2)) && (app.menu_pos_add_x == 0)) {
						win_sel = 4;
						if (stop_sel == 0) {
							win_flg |= 0x4000;
						}
						__setColor(app, 0xffff00);
					}

					if (draw_type == 0) {
						if (((item_dat_tbl[data_no][0] & 16) == 0) && (app.selGrp == 0) && (app.battle_flg == false)) {
							// Rebuilding win_flg this way drops every other bit but keeps the
							// cursor's 0x4000 bit, the pattern used wherever a row is marked
							// unavailable.
							win_flg = KEY_DIR_2 | (win_flg & 0x4000);
							window_type = 50;
						}
						// In battle, items whose type field is not 42 or 76 are greyed when the
						// type is 30 or 31 and living plus excluded members equal btl_ply_max,
						// when exp_up_item_use_chk returns 0, or when the effect bit 0x00010000 is
						// set and scr_hensu[317] is 999.
						if (app.battle_flg == true && item_dat_tbl[data_no][2] != 42 && item_dat_tbl[data_no][2] != 76) {
							if ((item_dat_tbl[data_no][2] == 30 || item_dat_tbl[data_no][2] == 31) && (living_chr_get(app, 0) + jyogai_chk(app, 0) == app.btl_ply_max)) {
								window_type = 50;
							} else if (exp_up_item_use_chk(app, data_no) == 0) {
								window_type = 50;
							} else if ((item_effect_no_tbl[data_no][2] & 0x00010000) != 0) {
								if (app.scr_hensu[317] == 999) {
									window_type = 50;
								}
							}
						}
					} else if (draw_type == 2 || draw_type == 1) {

						// stat_use nonzero greys the skill. With option 0 the check uses
						// scr_hensu[410 + wep_type]; with option 1 it uses the SP (draw_type 2) or
						// BP (draw_type 1) of the member at the front of btl_act_que_tbl.
						int stat_use = 0;
						if (option == 0) {
							if (draw_type == 1) {
								stat_use = skill_use_chk(app, wep_type, data_no, app.scr_hensu[410 + wep_type], 0);
							} else {
								stat_use = skill_use_chk(app, wep_type, data_no, app.scr_hensu[410 + wep_type], 0);
							}
						} else if (option == 1) {
							// Under option 1 the row is greyed unless a combo is running or
							// skill_use_chk returns 0.
							stat_use = 1;
							if (app.bcombo_ply_flg || ((draw_type == 2) && (skill_use_chk(app, wep_type, data_no, app.btl_chr_sp_write[app.btl_act_que_tbl[0]], 1) == 0)) || ((draw_type == 1) && (skill_use_chk(app, wep_type, data_no, app.btl_chr_bp_write[app.btl_act_que_tbl[0]], 1) == 0))) {
								stat_use = 0;
							}
						}
						if (stat_use != 0) {
							window_type = 50;
							win_flg = KEY_DIR_2 | (win_flg & 0x4000);
						}

						if (app.battle_flg == true) {
							// Skills whose field 8 is 22 are greyed in battle under the same
							// party-count condition used for item types 30 and 31.
							if (skill_data_tbl[data_no][8] == 22 && (living_chr_get(app, 0) + jyogai_chk(app, 0) == app.btl_ply_max)) {
								window_type = 50;
								win_flg = KEY_DIR_2 | (win_flg & 0x4000);
							}
						}
					} else if (draw_type == 6) {
						// A shop row is greyed for a negative price. Mode 0 greys it when the
						// sint_cmp at 308 is below the price, when held plus queued non-weapons
						// reach 99, or when weapons would reach get_now_wep_have_max. Mode 4 greys
						// it when the two-part value at 255 and 1233 falls short or the count
						// would reach 99. Mode 8 greys it when the kakin balance would go
						// negative, when the count would reach column 4 of kakin_item_para, or for
						// rows past that table while scr_hensu[90] is 0.
						if ((app.shop_price_list[jump_comp] < 0) || ((app.shop_mode == 0) && ((sint_cmp(app, app.scr_hensu, 308, app.shop_price_list[jump_comp]) < 0)
							|| (((item_dat_tbl[list[jump_comp]][0] & 1) == 0) && (get_have_item_num(app, list[jump_comp], 0) + app.shop_buy_num_list[jump_comp] >= 99))
							|| (((item_dat_tbl[list[jump_comp]][0] & 1) != 0) && (get_have_wep_num(app) + app.shop_buy_num_list[jump_comp] >= get_now_wep_have_max(app))))
							|| ((app.shop_mode == 4) && ((sint_cmp2(app, app.scr_hensu, 255, 1233, app.shop_price_list[jump_comp]) < 0)
							|| (get_have_item_num(app, data_no, 0) + app.shop_buy_num_list[jump_comp] >= 99)))
							|| ((app.shop_mode == 8) && ((sint_get(app, app.kakin_hensu, 0) - app.shop_price_list[jump_comp] < 0)
							|| (get_have_item_num(app, data_no, 0) + app.shop_buy_num_list[jump_comp] >= kakin_item_para[jump_comp, 4])))
							|| ((app.shop_mode == 8) && (app.scr_hensu[90] == 0) && (jump_comp >= kakin_item_para.GetLength(0))))) {
							window_type = 50;
							win_flg = KEY_DIR_2 | (win_flg & 0x4000);
						}
						// When selling from the weapon list, the cursor look is cleared while
						// selOdr and sys_save[31] are both nonzero.
						if (app.shop_mode == 1 || app.shop_mode == 7) {
							if (app.shop_sell_type == 0 && app.selOdr != 0 && app.sys_save[31] != 0) {
								win_flg &= ~0x4000;
								win_sel = 0;
								__setColor(app, 0xffffff);
							}
						}

						if (app.shop_mode == 1 || app.shop_mode == 7) {
							if (app.shop_sell_type == 0) {
								// Inventory words at scr_hensu[1700 + n] pack the weapon parameter
								// index in bits 8 to 15 and the item number minus 100 in the low
								// byte; 0x0312 gives parameter 3 and item 118.
								i = (short)((app.scr_hensu[1700 + app.have_item_list[jump_comp]] >> 8) & 255);
								// Weapons with parameter 14 set are greyed in the sell list; the
								// same test draws pattern 136 on the row further down.
								if (get_wep_param(app, i, 14) != 0) {
									window_type = 50;
									win_flg = KEY_DIR_2 | (win_flg & 0x4000);
								}
							}
						}
					} else if (draw_type == 5) {
						// Entry 9999 is the unequip row and is never greyed; slots from selEqu 2
						// up are accessory slots, numbered selEqu - 2 for ring_soubi_ok_chk.
						if (data_no != 9999 && app.selEqu >= 2) {
							// An item is greyed when its type field is 0, chr_soubi_chk returns
							// nonzero and it is not already in the selected slot, or when the
							// accessory check fails.
							if (((item_dat_tbl[data_no][2] == 0) && (chr_soubi_chk(app, app.show_chr, data_no) != 0) && (app.scr_hensu[soubi_idx_tbl[app.selEqu] + app.scr_hensu[269 + app.show_chr]] != data_no))
							  || (ring_soubi_ok_chk(app, app.show_chr, app.selEqu - 2, data_no) != 1)) {
								window_type = 50;
								win_flg = KEY_DIR_2 | (win_flg & 0x4000);
							}
						}
					} else if (draw_type == 10) {
						if (app.selOpt > 0) {
							win_flg &= ~0x4000;
						}
					} else if (draw_type == 11) {
						// Entries step by 3 from 173, so data_no 179 maps to (179 - 173) / 3 + 1 =
						// 3 before btl_narabi_idx_get finds the battle slot.
						i = btl_narabi_idx_get(app, (data_no - 173) / 3 + 1);
						// A member is greyed when scr_hensu[393] differs from scr_hensu[762], when
						// HP is 0 or less, or when the checked status or flag bits are set.
						if ((app.scr_hensu[393] != app.scr_hensu[328 + 434]) ||
							(app.btl_chr_hp[i] <= 0) ||
							((app.btl_chr_stat[i] & 3072) != 0) ||
							((app.btl_chr_flg[i] & 0x01080004) != 0)) {
							window_type = 50;
						}
					} else if (draw_type == KEY_DIR_SC_UP) {
						if (app.selAsk == 0 && app.selEqu == 0) {
							win_flg &= ~0x4000;
							win_sel = 0;
							__setColor(app, 0xffffff);
						}
					} else if (draw_type == 13) {
						// data_no packs an element in bits 12 to 15 and an id plus 1 in the low 12
						// bits; 0x2005 gives element 2 and id 4. The element check runs only when
						// skill_gousei[0] decodes below 108, and a negative decode also passes.
						if ((short)((app.skill_gousei[0] & 0xfff) - 1) < 108) {
							if (chr_zoku_chk(app, (short)((data_no >> 12) & 15), (short)((data_no & 0xfff) - 1)) == 0) {
								window_type = 50;
							}
						}
					} else if (draw_type == 14) {
						// Bit 0x8000 marks the row for greying in the customisation drawing below;
						// weapons get it for parameter 14 or no material, armour only for no
						// material.
						if (app.selGrp == 0 && data_no != 9999) {
							int itemNumHaveWepList  = getItemNumHaveWepList(app, data_no);
							i = getParaNumHaveItem(app, data_no);
							if (get_wep_param(app, i, 14) != 0 ||
								isThereMaterialCustomEquip(app, itemNumHaveWepList) == false) {
								win_flg |= 0x8000;
							}
						} else if (app.selGrp == 1) {
							int itemNumHaveAmrList = getItemNumHaveAmrList(app, data_no);
							if (isThereMaterialCustomEquip(app, itemNumHaveAmrList) == false) {
								win_flg |= 0x8000;
							}
						}
					} else if (draw_type == 15 || draw_type == 16) {
						if (app.selOpt != 0 && app.sys_save[31] != 0) {
							win_flg &= ~0x4000;
							win_sel = 0;
							__setColor(app, 0xffffff);
						}
					} else if (draw_type == 21) {
						// Entries from 150 up stand for a character's equipped weapon, whose
						// parameter index sits at scr_hensu[1694 + (entry - 150)]; lower entries
						// are unpacked from the inventory word.
						if (app.have_item_list[jump_comp] >= 150) {
							i = app.scr_hensu[1694 + (app.have_item_list[jump_comp] - 150)];
						} else {
							i = (short)((app.scr_hensu[1700 + app.have_item_list[jump_comp]] >> 8) & 255);
						}
						if (get_wep_param(app, i, 1) >= 999) {
							win_flg |= 0x8000;
						}
					}

					// The frame is drawn before any text; every colour change after it affects
					// only the contents.
					window_draw(app, draw_x, draw_y, wh, ht, win_flg, win_sel, window_type);

					// Greyed rows draw their contents in grey, but the customisation branch sets
					// its own colour.
					if (window_type != 100) {
						__setColor(app, 0x949494);
					}

					if (draw_type == 0 || draw_type == 5 || draw_type == 9) {
						//アイテム一覧
						if (draw_type == 9) {
							//ショップアイテム
							icon_idx = get_item_icon(data_no);
							if (icon_idx >= 0) {
								// Shop item rows use the same layout as the weapon sell list:
								// icon, name, option, ATK base plus any bonus, and the price
								// marker.
								draw_ptn_sub2(app, icon_idx,draw_x + 13, draw_y + 31, 60, 60, 0, 100, window_type, 0, 0, 0, 0, 0, 0);
							}
							//名前
							wep_name_draw(app, app.shop_item_list[jump_comp], draw_x + 60, draw_y + 10, 0, 8);
							wep_option_draw(app, draw_x + 58, draw_y + 38, (short)((app.scr_hensu[1700 + app.shop_item_list[jump_comp]] >> 8) & 255), 0);
							
							drawString_sub(app, "ＡＴＫ", draw_x + 189 - 16, draw_y + 69, 8);
							draw_kazu_str_sub(app, wep_str_tbl[data_no-100], 1, draw_x + 366 - 80, draw_y + 69, 1, 8, 16);
							suu = get_have_wep_atk(app, app.shop_item_list[jump_comp], 2);
							if (suu > 0) {
								drawString_sub(app, "＋", draw_x + 366 + 6 - USER_KEY_BUTTON_MAX, draw_y + 69, 8);
								draw_kazu_str_sub(app, suu, 1, draw_x + 366, draw_y + 69, 1, 8, 16);
							}
							
							// A nonzero price entry paints a red square under pattern 187.
							if (app.shop_price_list[jump_comp] != 0) {
								__setColor(app, 0xff0700);
								_fillRect(draw_x + 390 + 6, draw_y + 37 + 6, 16, 16);
							}
							
							draw_ptn(app, 187, draw_x + 390, draw_y + 37);
							
							// Rows whose flag word shares a bit with USER_KEY_BUTTON_MAX get a
							// half-transparent black cover over the whole cell.
							if ((item_dat_tbl[data_no][0] & USER_KEY_BUTTON_MAX) != 0) {
								fillRectRGB(draw_x, draw_y, wh, ht, 0x7F000000, 0, 1);
							}
						} else {
							if (draw_type == 0 || data_no != 9999) {

								if (draw_type == 5 && app.selEqu == 0) {
									// In equipment slot 0 the list holds inventory numbers, so the
									// item number is unpacked from the low byte plus 100.
									data_no = (short)(app.scr_hensu[1700 + list[jump_comp]] & 255) + 100;
								}
	
								icon_idx = get_item_icon(data_no);
								if (icon_idx >= 0) {
									draw_ptn_sub2(app, icon_idx, draw_x + 13, draw_y + 17, 60, 60, 0, 100, window_type, 0, 0, 0, 0, 0, 0);
								}
								
								// window_type is reused here for the stock count; the grey text
								// colour was already chosen from its old value. Numbers from 573
								// up read scr_flg from 600, so 580 reads scr_flg[607].
								if (data_no < 573) {
									window_type = app.scr_flg[720 + data_no];
								} else {
									window_type = app.scr_flg[600 + data_no - 573];
								}
							
								// Numbers 354 to 423 are armour with a DEF column, 100 to 353 are
								// weapons, and the rest, including 424 to 572, show a count with
								// their name.
								if (data_no >= 354 && data_no < 424) {
									draw_kazu_str_sub(app, window_type, 1, draw_x + 357 - 16, draw_y + 10, 1, 8, 16);
									//名前
									drawString_sub(app, draw_str_tbl[data_no], draw_x + 60, draw_y + 10, 8);
									//DEF
									drawString_sub(app, "ＤＥＦ", draw_x + 260 - 32, draw_y + 42, 8);
									// The DEF lookup uses the raw list entry, not the unpacked
									// data_no.
									draw_kazu_str_sub(app, amr_def_tbl[list[jump_comp]-354], 1, draw_x + 260 + 97 - 16, draw_y + 42, 1, 8, 16);
								} else if (data_no >= 100 && data_no < 354) {
									//武器アイテム
									//名前
									wep_name_draw(app, list[jump_comp], draw_x + 60, draw_y + 10, 0, 8);
									wep_option_draw(app, draw_x + 58, draw_y + 38, (short)((app.scr_hensu[1700 + list[jump_comp]] >> 8) & 255), 0);
								} else {
									//その他
									draw_kazu_str_sub(app, window_type, 1, draw_x + 360 - 16, draw_y + 25, 1, 8, 16);

									if (draw_type != 0) {
										// In the equipment menu, accessories that fail the slot
										// check are drawn grey.
										if (ring_soubi_ok_chk(app, app.show_chr, app.selEqu - 2, data_no) != 1) {
											__setColor(app, 0x949494);
										}
									}
									bdg = 0;
									// ACE items put an LV label from ace_use_skill_type_tbl before
									// the name and shift the name 76 pixels right.
									if (data_no >= 424 && data_no < 573) {
										//ACE道具
										drawString_sub(app, "ＬＶ" + get_str_large_num(app, ace_use_skill_type_tbl[data_no - 424][1], 1), draw_x + 60, draw_y + 25, 8);
										bdg = 76;
									}
									drawString_sub(app, draw_str_tbl[data_no], draw_x + 60 + bdg, draw_y + 25, 8);
								}
							} else {
								//装備を外そう
								drawString_sub(app, "装備を外す", draw_x + 60, draw_y + 25, 8);
							}
						}
					} else if (draw_type == 2 || draw_type == 1 || draw_type == 3 || draw_type == KEY_DIR_5) {
						//スキルメニュー
						if (data_no > -1) {
							skill_data_draw(app, draw_x, draw_y, app.show_chr, data_no, window_type);
						}

					} else if (draw_type == 11 || draw_type == 10) {
						//ステータスメニュー・アリーナ機能メニュー
						draw_ptn_sub2(app, (menu_bup_start_tbl[(data_no - 173) / 3 + 1] + 15), draw_x + 618, draw_y + 6, 100, 100, 0, 100, window_type, 0, 0, 0, 0, 0, 0);
						// The name is centred at a larger font, and the font is set back to 24
						// afterwards so later cells keep the normal size.
						setFont(0, 32);
						drawString_sub(app, draw_str_tbl[data_no], draw_x + wh / 2, draw_y + 10, 9);
						setFont(0, 24);
					} else if (draw_type == KEY_DIR_SC_UP || draw_type == KEY_DIR_SC_DN) {
						// The skill number is unpacked from the low 12 bits minus 1; the up and
						// down types share the icon and name, and only the down type also draws
						// the buff arrows from the element bits.
						i = (short)((data_no & 0xfff) - 1);
						icon_idx = get_skill_icon(i);
						draw_ptn_sub2(app, icon_idx,draw_x + 13, draw_y + 17, 60, 60, 0, 100, window_type, 0, 0, 0, 0, 0, 0);
						if (draw_type == KEY_DIR_SC_DN) {
							//バフ矢印
							menu_bup_draw_sub(app, draw_x + 209, draw_y + 8, (short)((data_no >> 12) & 15), 6, 0, (window_type == 100) ? 0 : 1, 0, (short)(-1));
						}
						//名前
						drawString_sub(app, draw_str_tbl[i], draw_x + 60, draw_y + 25, 8);

					} else if (draw_type == 14 || draw_type == 15 || draw_type == 16 || draw_type == 17 || draw_type == 21) {
						//道具改造メニュー
						int memory_work1 = -1;
						int col_flag = 100;
						// Rows flagged 0x8000 are dimmed with col_flag 50, which also goes to
						// drawItemListSlotIcon.
						if ((win_flg & 0x8000) != 0) {
							window_type = 50;
							col_flag = 50;
							__setColor(app, getColorPar(shared_data.now_col, window_type));
						}

						// suu first gets the list entry; the branches below then set the item
						// number in data_no and the parameter index in i.
						if (draw_type == 14 || draw_type == 17 || draw_type == 21) {
							suu = app.have_item_list[jump_comp];
						} else {
							suu = app.shop_item_list[jump_comp];
						}
						// Armour rows use the list entry itself, and entries from 9990 up pick a
						// slot effect pattern.
						if (app.selGrp == 1) {
							suu = app.have_item_list[jump_comp];
							data_no = getItemNumHaveAmrList(app, suu);
							if (suu >= 9990) {
								memory_work1 = suu - 9990;
							}
						} else if (data_no == 9999) {
							// The unequip entry 9999 borrows item 50 for its icon.
							data_no = 50;
						} else if (draw_type == 16 && getSlotTypeFromSlotTypeAddItem(data_no) != -1) {
							// Slot-type add items get suu 9999, which sends them to the
							// count-and-name layout at the end instead of the weapon name.
							suu = 9999;
						} else if (data_no >= 150) {
							data_no = app.scr_hensu[514 + (data_no - 150)];
							i = app.scr_hensu[1694 + (suu - 150)];
							// For equipped weapons the effect pattern is picked by the character
							// offset when unequipping, and by scr_hensu[269 + show_chr] otherwise.
							if (draw_type == 21 || draw_type == 17) {
								//装備外しの時
								memory_work1 = suu - 150;
							} else {
								memory_work1 = app.scr_hensu[269 + app.show_chr];
							}
						} else {
							data_no = (short)(app.scr_hensu[1700 + suu] & 255) + 100;
							i = (short)((app.scr_hensu[1700 + suu] >> 8) & 255);
						}
						icon_idx = get_item_icon(data_no);
						if (icon_idx >= 0) {
							draw_ptn_sub2(app, icon_idx,draw_x + 12, draw_y + 16, 60, 60, 0, 100, window_type, 0, 0, 0, 0, 0, 0);
						}
						if (memory_work1 != -1) {
							draw_ptn_sub2(app, slot_effect[memory_work1],draw_x + 62, draw_y + 36, 100, 100, 0, 100, window_type, 0, 0, 0, 0, 0, 0);
						}
						//名前

						if (app.selGrp == 1) {
							drawString_sub(app, item_nam_tbl[data_no], draw_x + 62, draw_y + 8, 8);
						} else if (suu != 9999) {
							int win_adjust_x = -6;
							int win_adjust_y = -2;

							// memory_work1 is reused as the grey flag for the weapon name.
							memory_work1 = 0;
							if (window_type != 100) {
								memory_work1 = 1;
							}
							wep_name_draw(app, suu, draw_x + 62, draw_y + 8, memory_work1, 8);
							drawItemListSlotIcon(app, i, draw_x, draw_y, col_flag);
							if (draw_type == 14 || draw_type == 21) {
								if (get_wep_param(app, i, 14) != 0) {
									draw_ptn(app, 136, draw_x + 350 + win_adjust_x, draw_y + 37 + win_adjust_y);
								}
							} else if (draw_type == 15) { 
								if (get_wep_param(app, i, 14) != 0) {
									draw_ptn(app , 136, draw_x + 390 + 3 + win_adjust_x, draw_y + 37 + win_adjust_y);
								} else {
									if (app.shop_buy_num_list[jump_comp] != 0) {
										__setColor(app, 0xff0700);
										_fillRect(draw_x + 390 + 6, draw_y + 37 + 6, 16, 16);
									}
									draw_ptn	(app, 187, draw_x + 390, draw_y + 37);
								}
							} else if (draw_type == 16) {
								if (get_wep_param(app, i, 14) != 0) {
									draw_ptn(app, 136, draw_x + 390 + 3 + win_adjust_x, draw_y + 37 + win_adjust_y);
								}
							} else if (draw_type == 17) {
								// Pattern 137 is drawn when parameter 14 is clear, and 136 when it
								// is set.
								int memory_work2 = 346 + win_adjust_x;
								int memory_work3 = 19 + 14 + win_adjust_y;
								if (get_wep_param(app, i, 14) == 0) {
									draw_ptn(app, 137, draw_x + memory_work2 - 2, draw_y + memory_work3 - 2);
								} else if (app.lock_ani_time != 0 && app.lock_ani_wep_idx == i) {
									int[] lock_ani_x = {-1, 1, -1, 1};
									draw_ptn(app, 136, draw_x + memory_work2 - 1 + lock_ani_x[app.lock_ani_time - 1], draw_y + memory_work3 + 2);
									app.lock_ani_time--;
								} else {
									draw_ptn(app, 136, draw_x + memory_work2 - 1, draw_y + memory_work3 + 2);
								}
							}
						} else {
							if (data_no < 573) {
								window_type = app.scr_flg[720 + data_no];
							} else {
								window_type = app.scr_flg[600 + data_no - 573];
							}
							draw_kazu_str_sub(app, window_type, 1, draw_x + 60 + 290, draw_y + 38, 1, 8, 16);
							drawString_sub(app, draw_str_tbl[data_no], draw_x + 60, draw_y + 38, 8);
						}
					} else if (draw_type == 20) {
						data_no2 = jump_comp;
						// Only with selOptSta nonzero does the cursor row get the chosen look; no
						// other row ever does.
						if (app.selOptSta == 0) {
							choice_disable = -1;
						} else {
							if (jump_comp == now_sel) {
								choice_disable = 1;
							} else {
								choice_disable = -1;
							}
						}
						drawMenuCustomButton(app, data_no, draw_x, draw_y, 100, 4, choice_disable == 1 ? true : false, false, -1, app.shop_buy_num_list[data_no2]);
					} else if (draw_type == 6) {
						//ショップ一覧
						icon_idx = get_item_icon(data_no);
						if (icon_idx >= 0) {
							draw_ptn_sub2(app, icon_idx,draw_x + 13, draw_y + 31, 60, 60, 0, 100, window_type, 0, 0, 0, 0, 0, 0);
						}
						if (app.shop_mode == 1 || app.shop_mode == 7) {
							if (app.shop_sell_type == 0) {
								i = 0;
								if (window_type != 100) {
									i = 1;
								}
								wep_name_draw(app, app.have_item_list[jump_comp], draw_x + 60, draw_y + 10, i, 8);
							} else {
								drawString_sub(app, draw_str_tbl[jump_comp], draw_x + 60, draw_y + 23, 8);
							}
						} else {
							drawString_sub(app, draw_str_tbl[jump_comp], draw_x + 60, draw_y + 23, 8);
						}
						
						// In mode 8, rows past kakin_item_para are shown with a notice while
						// scr_hensu[90] is 0, matching the greying rule above.
						if (app.shop_mode == 8 && app.scr_hensu[90] == 0 && jump_comp >= kakin_item_para.GetLength(0)) {
							drawString_sub(app, "■付きデータの物語終盤で利用可", draw_x + 60, draw_y + 60, 8);

						} else if ((item_dat_tbl[data_no][0] & 3) != 0) {
							//装備にしか関係ない
							if ((app.shop_mode == 1 || app.shop_mode == 7) && app.shop_sell_type == 0) {
								wep_option_draw(app, draw_x + 58, draw_y + 38, (short)((app.scr_hensu[1700 + app.have_item_list[jump_comp]] >> 8) & 255), 0);
								drawString_sub(app, "ＡＴＫ", draw_x + 189 - 16 - 126, draw_y + 72, 8, 20);
								draw_kazu_str_sub(app, wep_str_tbl[data_no - 100], 1, draw_x + 366 - 80 - 126, draw_y + 72, 1, 8, 16);
								suu = get_have_wep_atk(app, app.have_item_list[jump_comp], 2);
								if (suu > 0) {
									drawString_sub(app, "＋", draw_x + 366 - USER_KEY_BUTTON_MAX - 121, draw_y + 72, 8);
									draw_kazu_str_sub(app, suu, 1, draw_x + 366 - 130, draw_y + 72, 1, 8, 16);
								}
								
								if (app.shop_price_list[jump_comp] >= 0) {
									draw_kazu_str_sub(app, app.shop_price_list[jump_comp], 1, draw_x + 372, draw_y + 71, 1, 8, 16);
								} else {
									minus_draw_str(app, draw_x + 372, draw_y + 71, 5, 1, 8, 16);
								}
								__setColor(app, 0xffba00);
								
								if (app.shop_mode == 7) {
									drawString_sub(app, "枚", draw_x + 372 + 16 + 5, draw_y + 71, 8);
								} else {
									drawString_sub(app, "Ｇ", draw_x + 372 + 16 + 5, draw_y + 71, 8);
								}
								
								i = (short)((app.scr_hensu[1700 + app.have_item_list[jump_comp]] >> 8) & 255);
								if (get_wep_param(app, i, 14) != 0) {
									draw_ptn(app, 136, draw_x + 390 + 3, draw_y + 37);
								} else {
									if (app.shop_buy_num_list[jump_comp] != 0) {
										__setColor(app, 0xff0700);
										_fillRect(draw_x + 390 + 6, draw_y + 37 + 6, 16, 16);
									}
									draw_ptn	(app, 187, draw_x + 390, draw_y + 37);
								}
							} else {
								if ((item_dat_tbl[data_no][0] & 1) != 0) {
									drawString_sub(app, "ＡＴＫ", draw_x + 270, draw_y + 60, 8, 20);
									draw_kazu_str_sub(app, wep_str_tbl[data_no - 100], 1, draw_x + 372, draw_y + 60, 1, 8, 16);
									
									// i is the total owned and suu a second count; mode 8 shows i
									// - suu as the equipped number.
									i = get_have_wep_num(app, data_no, 0);
									suu = get_have_wep_num(app, data_no, 1);
								} else {
									drawString_sub(app, "ＤＥＦ", draw_x + 270, draw_y + 60, 8, 20);
									draw_kazu_str_sub(app, amr_def_tbl[data_no - 354], 1, draw_x + 372, draw_y + 60, 1, 8, 16);
									
									i = get_have_item_num(app, data_no, 0);
									suu = get_have_item_num(app, data_no, 1);
								}

								if (app.shop_mode == 8) {
									drawString_sub(app, "装備中", draw_x + 60, draw_y + 60, 8);
									draw_kazu_str_sub(app, i - suu, 1, draw_x + 60 + 90, draw_y + 60, 1, 8, 16);
									
									drawString_sub(app, "総数", draw_x + 178, draw_y + 60, 8);
									draw_kazu_str_sub(app, i, 1, draw_x + 178 + 70, draw_y + 60, 1, 8, 16);
								} else {

									if ((item_dat_tbl[data_no][0] & 1) != 0) {
										drawString_sub(app, "所持数", draw_x + 84 - 23, draw_y + 60, 8);
										draw_kazu_str_sub(app, i, 1, draw_x + 240, draw_y + 60, 1, 8, 16);
										drawString_sub(app, "／", draw_x + 240 - 32 - 4 - 18, draw_y + 60, 8);
										draw_kazu_str_sub(app, suu, 1, draw_x + 240 - 48 - 8 - 18, draw_y + 60, 1, 8, 16);
									} else {
										drawString_sub(app, "所持数", draw_x + 84, draw_y + 60, 8);
										draw_kazu_str_sub(app, i, 1, draw_x + 240, draw_y + 60, 1, 8, 16);
										drawString_sub(app, "／", draw_x + 240 - 32 - 4, draw_y + 60, 8);
										draw_kazu_str_sub(app, suu, 1, draw_x + 240 - 48 - 8, draw_y + 60, 1, 8, 16);
									}
								}
							}
						} else {
							//装備できないけども、ものによっては装備状態を確認できて売値がでるものが
							if (app.shop_mode == 8 && (item_dat_tbl[data_no][0] & 4 + 256) != 0) {
								drawString_sub(app, "装備中", draw_x + 84, draw_y + 60, 8);
								draw_kazu_str_sub(app, get_have_item_num(app, data_no, 0) - get_have_item_num(app, data_no, 1), 1, draw_x + 84 + 90, draw_y + 60, 1, 8, 16);

								drawString_sub(app, "総数", draw_x + 84 + 90 + 40, draw_y + 60, 8);
								draw_kazu_str_sub(app, get_have_item_num(app, data_no, 0), 1, draw_x + 84 + 90 + 40 + 70, draw_y + 60, 1, 8, 16);
							} else {
								draw_kazu_str_sub(app, get_have_item_num(app, data_no, 0), 1, draw_x + 240, draw_y + 60, 1, 8, 16);
								if ((item_dat_tbl[data_no][0] & 4 + 256) != 0) {
									drawString_sub(app, "／", draw_x + 240 - 32 - 4, draw_y + 60, 8);
									draw_kazu_str_sub(app, get_have_item_num(app, data_no, 1), 1, draw_x + 240 - 48 - 8, draw_y + 60, 1, 8, 16);
								} else if (app.shop_mode == 8 && kakin_item_para[jump_comp, 3] > 1) {
									drawString_sub(app, kakin_item_para[jump_comp, 3] + "個セット", draw_x + 290, draw_y + 60, 8);
								}
								drawString_sub(app, "所持数", draw_x + 84, draw_y + 60, 8);
							}
						}
						// && binds tighter than ||, so this is true unless the shop is mode 1 or 7
						// and selling from the weapon list.
						if (app.shop_mode != 1 && app.shop_mode != 7 || app.shop_sell_type != 0) {
							if (app.shop_price_list[jump_comp] >= 0) {
								if (app.shop_mode == 8) {
									draw_kazu_str_sub(app, app.shop_price_list[jump_comp], 1, draw_x + 372 + 16, draw_y + 27, 1, 8, 16);
								} else {
									draw_kazu_str_sub(app, app.shop_price_list[jump_comp], 1, draw_x + 372, draw_y + 27, 1, 8, 16);
								}
							} else {
								minus_draw_str(app, draw_x + 372, draw_y + 27, 5, 1, 8, 16);
							}

							// Mode 8 shows pattern 277 left of the price, modes 4 and 7 a 枚 unit,
							// and other modes Ｇ.
							if (app.shop_mode == 8) {
								draw_ptn(app, 277, draw_x + 372 - 43, draw_y + 22);
							} else if (app.shop_mode == 4 || app.shop_mode == 7) {
								__setColor(app, 0xffba00);
								drawString_sub(app, "枚", draw_x + 372 + 16 + 7, draw_y + 27, 8);
							} else {
								__setColor(app, 0xffba00);
								drawString_sub(app, "Ｇ", draw_x + 372 + 16 + 5, draw_y + 27, 8);
							}
						}
					} else if (draw_type == 18) {
						//SSリスト
						draw_ptn_sub2(app, get_skill_icon(data_no), draw_x + 13, draw_y + 17, 60, 60, 0, 100, window_type, 0, 0, 0, 0, 0, 0);

						drawString_sub(app, draw_str_tbl[data_no], draw_x + 48 + 5, draw_y + 11, 8);
					}
					// Each cell gets key sys_key_st + j at its unscrolled position, so key numbers
					// follow the cell's place on the page, not its list index.
					if (sys_key_st >= 0 && memory == 0) {
						sys_key_req(sys_key_st + j, key_x, key_y, wh, ht, 1, 2);
					}
				}
			}
		}

		if (app.menu_pos_add_x != 0) {
			// The list is drawn at this point.
			req_flush(1);	//この段階でリストを描画しておく
			// Resets the request and turns clipping back on for the normal screen.
			g2d_req_init(layer_zoom[cam_layer]);
			clip_enable_flg = true;
		}
	}

	/* アクセサリ装備可否: 1 when item fits accessory slot `slot` of the member in party slot
	 * party_idx. The weapon must open the slot; an ACE item (424-572) also needs a slot for any
	 * element (26) or for its own (27 + element) of at least its level, as soubi_param_draw shows
	 * it working. */
	private int ring_soubi_ok_chk(GameLib app, int party_idx, int slot, int item) {
		// The party slot is mapped to a character through scr_hensu[269 + slot]; a negative slot
		// gives -1 and fails the next test.
		int chr = (party_idx >= 0) ? app.scr_hensu[269 + party_idx] : -1;
		// Only slots 0 to 3 exist, and a weapon number below 100 at scr_hensu[514 + chr] means the
		// accessory is refused.
		if (chr < 0 || slot < 0 || slot > 3 || app.scr_hensu[514 + chr] < 100) {
			return 0;
		}
		int para = app.scr_hensu[1694 + chr];
		// Weapon parameter 10 + slot gives the slot type; 0 or less means the slot is closed.
		int type = get_wep_param(app, para, 10 + slot);
		if (type <= 0) {
			return 0;
		}
		if (item >= 424 && item < 573) {
			// Example: slot 1 of type 29 takes only ACE items with element 2 whose level is at
			// most parameter 3; type 26 skips the element test but still checks the level. Other
			// items need only an open slot.
			if ((type != 26 && item_dat_tbl[item][1] != type - 27) || ace_use_skill_type_tbl[item - 424][1] > get_wep_param(app, para, 2 + slot)) {
				return 0;
			}
		}
		return 1;
	}
}
