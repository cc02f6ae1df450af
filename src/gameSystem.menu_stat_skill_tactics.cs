/*
 * Drives three menu screens: the per-character skill list (also opened for a single ace
 * equipment), the tactics screen and the equipment screen, each split into init, ctrl, draw and
 * ret routines that share state through the GameLib object. Each ctrl routine reads this frame's
 * touch keys (joyTrg bits turned into indices by get_sc_key_idx) and pad bits, then updates cursor
 * fields such as selPos, selGrp, itemIdx and itemIdxSta. It rebuilds have_item_list when the
 * character or group changes. Draw then renders from those fields and registers touch areas with
 * sys_key_req for later frames. Party members are reached through scr_hensu[269 + slot], and
 * per-character values such as the chosen tactic sit at fixed scr_hensu offsets keyed by character
 * id.
 */
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// ゲーム進行ロジック部
/// </summary>
public partial class gameSystem{
	
	/* エース装備で使用できるスキル一覧を作成 */
	private void menu_stat_skill_ace_list_set(gameSystem.GameLib app){
		// The ace item id comes from bcombo_work_bk[1], and its row in ace_use_skill_type_tbl is
		// found by subtracting 424, so the table must hold one row per id from 424 up.
		int ace = app.bcombo_work_bk[1];
		byte[] use_tbl = ace_use_skill_type_tbl[ace - 424];
		// Each row is a run of triples (kind, value compared with skill_data_tbl[skl][6], skill
		// type); a 6-byte row gives 2 triples, and a trailing partial triple is ignored by the
		// integer division.
		int tbl_num = use_tbl.Length / 3;
		
		app.have_item_list_max = 0;
		for(int n = 0; n < tbl_num; n++){
			int grp;
			// Kind 0 entries apply only while the selected tab is not group 5 and take their skill
			// group from the item's own data; kind 1 entries apply only on tab group 5 and use
			// group 5 plus the shown character's id. Any other combination contributes nothing.
			if(app.use_zoku_tbl[app.selGrp] != 5 && use_tbl[n * 3] == 0){
				grp = item_dat_tbl[ace][1];
			}
			else if(app.use_zoku_tbl[app.selGrp] == 5 && use_tbl[n * 3] == 1){
				grp = 5 + app.scr_hensu[269 + app.show_chr];
			}
			else{
				continue;
			}
			// Skills of a group occupy the contiguous range skl_start_tbl[grp] to
			// skl_start_tbl[grp] + skl_max_tbl[grp] - 1; every skill in it matching both type and
			// value is appended.
			int end = skl_start_tbl[grp] + skl_max_tbl[grp];
			for(int skl = skl_start_tbl[grp]; skl < end; skl++){
				if(skill_type_tbl[skl] == use_tbl[n * 3 + 2] && skill_data_tbl[skl][6] == use_tbl[n * 3 + 1]){
					app.have_item_list[app.have_item_list_max++] = (short)skl;
				}
			}
		}
	}
	
	/* スキル画面 制御 */
	private void menu_stat_skill_ctrl(gameSystem.GameLib app){
		// selPos holds the focus: 0 is the character row, 1 the skill list, 2 the group tabs.
		int idx;
		// Set to 2 when a character is touched, so the character block below runs this frame even
		// though selPos was just set to 1.
		int chr_chg = 0;
		int last_top, ret;
		int page_num = 8;
		int touch_flg = 0;
		int old_chr = app.show_chr;
		
		// While the combo list is open, all input goes to its own controller.
		if(app.bcombo_list_show != 0){
			menu_bcombo_ctrl(app);
			return;
		}
		
		/* タッチ操作 */
		if((app.joyCnt & 0x4C9L) == 0L && app.menu_pos_add_x == 0){
			if((app.joyTrg & 0x7C000L) != 0L){
				/* 属性タブ */
				idx = get_sc_key_idx(app.joyTrg & 0x7C000L);
				if(app.selGrp != idx){
					snd_req_sub(app, KEY_DIR_8, 1);
					app.selGrp = idx;
					// Changing the tab restarts the list at its top, then rebuilds it: from the
					// character's skills when selSys is 0, otherwise from the ace item's table.
					app.itemIdx = 0;
					app.itemIdxSta = 0;
					if(app.selSys == 0){
						use_zoku_set(app, app.scr_hensu[269 + app.show_chr], 1);
						use_skill_list_set(app, 0, app.scr_hensu[269 + app.show_chr], 4);
					}
					else{
						menu_stat_skill_ace_list_set(app);
					}
					sel_ctrl_init(app, 1, app.selGrp, app.use_zoku_max);
					// Focus lands on the list when it has entries, otherwise it stays on the tabs.
					app.selPos = 2;
					if(app.have_item_list_max > 0){
						app.selPos = 1;
					}
				}
				else if(app.selPos == 0 && app.have_item_list_max > 0){
					app.selPos = 1;
				}
				touch_flg = 1;
			}
			else if((app.joyTrg & 0xFF00000L) != 0L){
				/* スキル一覧 */
				idx = get_sc_key_idx(app.joyTrg & 0xFF00000L) - 6 + app.itemIdxSta;
				if(app.itemIdx != idx){
					snd_req_sub(app, KEY_DIR_8, 1);
					app.itemIdx = idx;
				}
				else{
					// Touching the entry already under the cursor only ends this frame's input
					// handling.
					touch_flg = 1;
				}
				app.selPos = 1;
			}
			else if((app.joyTrg & 0x1F0000000L) != 0L){
				/* キャラ選択 */
				idx = get_sc_key_idx(app.joyTrg & 0x1F0000000L) - 14;
				if(app.show_chr != idx){
					app.show_chr = (sbyte)idx;
					chr_chg = 2;
					app.selPos = 1;
				}
			}
		}
		if(touch_flg != 0){
			return;
		}
		
		/* 属性タブ選択中 */
		if(app.selPos == 2 && app.menu_pos_add_x == 0){
			idx = sel_ctrl(app);
			if(idx != app.selGrp){
				app.selGrp = idx;
				app.itemIdx = 0;
				app.itemIdxSta = 0;
				if(app.selSys == 0){
					use_zoku_set(app, app.scr_hensu[269 + app.show_chr], 1);
					use_skill_list_set(app, 0, app.scr_hensu[269 + app.show_chr], 4);
				}
				else{
					menu_stat_skill_ace_list_set(app);
				}
			}
			else if(app.have_item_list_max > 0){
				if((app.joyTrg & 1L) != 0L){
					snd_req_sub(app, KEY_DIR_8, 1);
					if(app.selSys == 0){
						app.selPos = 0;
					}
					else{
						app.selPos = 1;
					}
				}
				else if((app.joyTrg & 8L) != 0L){
					snd_req_sub(app, KEY_DIR_8, 1);
					app.selPos = 1;
					app.itemIdx = app.itemIdxSta;
				}
			}
			else if(app.selSys == 0 && (app.joyTrg & 9L) != 0L){
				snd_req_sub(app, KEY_DIR_8, 1);
				app.selPos = 0;
			}
			return;
		}
		
		/* キャラ選択中 */
		if((app.selPos == 0 || chr_chg == 2) && app.menu_pos_add_x == 0){
			if((app.joyTrg & 128L) != 0L){
				// Stepping left from slot 0 wraps to the last slot, player_max - 1; stepping right
				// from the last slot wraps to 0.
				app.show_chr--;
				if(app.show_chr < 0){
					app.show_chr += app.player_max;
				}
			}
			else if((app.joyTrg & 64L) != 0L){
				app.show_chr++;
				if(app.show_chr >= app.player_max){
					app.show_chr = 0;
				}
			}
			else if((app.joyTrg & 1L) != 0L){
				if(app.have_item_list_max > 0){
					snd_req_sub(app, KEY_DIR_8, 1);
					app.selPos = 1;
					// Entering the list from this side puts the cursor on the left column of the
					// page's bottom row, then steps up a row until it lies inside the list; with
					// itemIdxSta 0 and 5 entries, 6 becomes 4.
					app.itemIdx = app.itemIdxSta + page_num - 2;
					while(app.itemIdx >= app.have_item_list_max){
						app.itemIdx -= 2;
					}
				}
				else if(app.selSys != 0){
					snd_req_sub(app, KEY_DIR_8, 1);
					app.selPos = 2;
				}
			}
			else if((app.joyTrg & 8L) != 0L && app.have_item_list_max > 0){
				snd_req_sub(app, KEY_DIR_8, 1);
				app.selPos = 1;
				app.itemIdx = app.itemIdxSta;
			}
			
			// A character change clears the list and its page state. Only selSys 0 rebuilds the
			// list and resets the tab to 0 here; otherwise have_item_list_max stays 0.
			if(old_chr != app.show_chr){
				snd_req_sub(app, KEY_DIR_8, 1);
				menu_flick_init(app);
				page_window_touch_init(app);
				app.itemIdx = 0;
				app.itemIdxSta = 0;
				app.have_item_list_max = 0;
				if(app.selSys == 0){
					use_zoku_set(app, app.scr_hensu[269 + app.show_chr], 1);
					use_skill_list_set(app, 0, app.scr_hensu[269 + app.show_chr], 4);
					app.selGrp = 0;
					sel_ctrl_init(app, 1, app.selGrp, app.use_zoku_max);
				}
				if(chr_chg == 2){
					app.selPos = 2;
					if(app.have_item_list_max > 0){
						app.selPos = 1;
					}
				}
			}
			return;
		}
		
		/* スキル一覧選択中 */
		last_top = app.have_item_list_max / page_num * page_num;
		if(last_top == app.have_item_list_max){
			last_top -= page_num;
		}
		// menu_flick_chk returns 0 for no flick request, 2 to jump to the first page and 3 to jump
		// to the last page.
		ret = menu_flick_chk(app, app.itemIdxSta, last_top);
		if(ret == 0){
			// The page indicator works in pages: (max + 7) / 8 pages, current page itemIdxSta / 8,
			// and it returns the touched page plus one or 0.
			ret = page_window_touch_ctrl(app, 480, 184, KEY_DIR_14, KEY_DIR_22, (app.have_item_list_max + page_num - 1) / page_num, app.itemIdxSta / page_num);
			if(ret > 0){
				// Touching the page already shown only resets the indicator's touch state instead
				// of starting a flick.
				if(ret - 1 != app.itemIdxSta / page_num){
					snd_req_sub(app, KEY_DIR_9, 1);
					menu_flick_set(app, ret - 1, app.itemIdxSta, page_num, 0);
				}
				else{
					page_window_touch_init(app);
				}
			}
		}
		else if(ret == 2){
			menu_flick_set(app, 0, app.itemIdxSta, page_num, 1);
		}
		else if(ret == 3){
			menu_flick_set(app, last_top / page_num, app.itemIdxSta, page_num, 1);
		}
		
		// Cursor keys are handled only when no flick was requested, the select key was not pressed
		// and no character was touched this frame.
		if(ret == 0 && (app.joyTrg & _KEY_DIR_SELECT) == 0L && chr_chg == 0){
			idx = app.itemIdx;
			item_csr_ctrl3(app, 4, app.have_item_list_max, 2, ref app.itemIdx, ref app.itemIdxSta);
			// When item_csr_ctrl3 leaves the cursor where it was, a held bit is treated as leaving
			// the list edge; in battle nothing happens.
			if(idx == app.itemIdx && !app.battle_flg){
				if((app.joyCnt & 1L) != 0L){
					snd_req_sub(app, KEY_DIR_8, 1);
					// For selSys 1, 3 and 4 the edge leads to the tabs when there are several
					// groups; with a single group the cursor wraps to the bottom row of the page
					// in the same column.
					if(app.selSys == 1 || app.selSys == 3 || app.selSys == 4){
						if(app.use_zoku_max > 1){
							app.selPos = 2;
							sel_ctrl_init(app, 1, app.selGrp, app.use_zoku_max);
						}
						else{
							app.itemIdx = app.itemIdxSta + page_num - 2 + app.itemIdx % 2;
							while(app.itemIdx >= app.have_item_list_max){
								app.itemIdx -= 2;
							}
						}
					}
					else{
						app.selPos = 0;
					}
				}
				else if((app.joyCnt & 8L) != 0L){
					snd_req_sub(app, KEY_DIR_8, 1);
					if(app.have_item_list_max > 0 && app.selSys != 1 && app.selSys != 3 && app.selSys != 4){
						app.selPos = 0;
					}
					else if(app.use_zoku_max > 1){
						app.selPos = 2;
						sel_ctrl_init(app, 1, app.selGrp, app.use_zoku_max);
					}
					else{
						// Wrapping the other way keeps the column (itemIdx % 2) on the page's top
						// row.
						app.itemIdx = app.itemIdxSta + app.itemIdx % 2;
					}
				}
			}
		}
		
		/* フリックによるページ送り */
		idx = app.itemIdxSta;
		// menu_flick_ctrl advances itemIdxSta during a page slide and returns nonzero when the
		// page start changes.
		ret = menu_flick_ctrl(app, ref app.itemIdxSta, page_num);
		if(ret != 0){
			// A pending jump target replaces the page start and, if set, the cursor; both targets
			// are reset to -1 so the jump is applied once.
			if(app.menu_flick_jump_idx >= 0){
				app.itemIdx = app.itemIdxSta = app.menu_flick_jump_idx;
				if(app.menu_flick_jump_csr >= 0){
					app.itemIdx = app.menu_flick_jump_csr;
				}
				app.menu_flick_jump_idx = -1;
				app.menu_flick_jump_csr = -1;
			}
			else{
				// Without a jump target, the cursor moves by as many entries as the page start
				// did, keeping its place on the page.
				app.itemIdx += app.itemIdxSta - idx;
			}
			// Clamped so a shorter last page never leaves the cursor past the final entry.
			if(app.itemIdx >= app.have_item_list_max){
				app.itemIdx = app.have_item_list_max - 1;
			}
		}
	}
	
	/* スキル画面 描画 */
	private void menu_stat_skill_draw(gameSystem.GameLib app){
		// In battle only the list is drawn, in mode 1, with no party status.
		if(app.battle_flg){
			chr_skill_draw(app, 1);
			return;
		}
		chr_skill_draw(app, 4);
		if((app.mnuFlg & 0x2000) == 0){
			int csr_chr = app.show_chr;
			int chr = app.show_chr;
			// The party panel highlights the shown character only while the character row has
			// focus and sys_save[KEY_DIR_17] is nonzero; -1 draws it without a cursor.
			if(app.selPos != 0 || app.sys_save[KEY_DIR_17] == 0){
				csr_chr = -1;
			}
			if(app.selSys == 1 || app.selSys >= 3){
				party_stat_draw(app, csr_chr, chr, 1, 0, 0, 1);
			}
			else{
				party_stat_draw(app, csr_chr, chr, 1, 2, 0, 1);
			}
		}
	}
	
	/* スキル一覧 描画 (mode 0: 魔法メニュー, 1: 戦闘中, 4: ステータスのスキル) */
	/* The group tabs of use_zoku_tbl (keys 14 up), the skill under the cursor, the page and the  */
	/* list (keys 20 up). In battle item_show_mode picks magic (2), skills (3) or combos (6).      */
	private void chr_skill_draw(gameSystem.GameLib app, int mode){
		int n, x, per = 8, retu = 2;
		int draw_type = 3, option = 0;
		int max = app.have_item_list_max;
		// The list draws as active when focus is on it (selPos 1) in mode 4, otherwise when selSys
		// is 1.
		bool list_on = (mode == 4) ? (app.selPos == 1) : (app.selSys == 1);
		
		if(app.battle_flg){
			option = 1;
			draw_type = (app.item_show_mode == 3) ? 1 : ((app.item_show_mode == 6) ? 11 : 2);
			if(app.item_show_mode == 6){
				per = 3;
				retu = 1;
			}
		}
		else if(mode == 0){
			draw_type = 2;
		}
		
		/* 属性タブ */
		for(n = 0; n < app.use_zoku_max; n++){
			// Tabs are 95 pixels apart from x 268, so tab 2 sits at 458.
			x = 268 + n * 95;
			if(n == app.selGrp){
				window_draw(app, x - 6, KEY_DIR_6 - 6, 80, 80, SYS_KEY_BUTTON_ON, 11, 100);
			}
			// Groups below 5 use pattern 70 plus the group number; all others share pattern 85.
			draw_ptn_sub2(app, (app.use_zoku_tbl[n] < 5) ? 70 + app.use_zoku_tbl[n] : 85, x, KEY_DIR_6, 100, 100, 0, 100, 100, 0, 0, 0, 0, 0, 0);
			// Tab touch areas are registered only when no dialog is open and none of the 8320
			// mnuFlg bits are set, so tabs can't be touched under an overlay.
			if(app.dialogFlg == 0 && (app.mnuFlg & 8320) == 0){
				sys_key_req(14 + n, x, KEY_DIR_6, 80, 80, 1, 2);
			}
		}
		
		/* 選択中のスキル */
		window_draw(app, 6, 96, 948, 74, 4, 1, 100);
		__setColor(app, 0xFFFFFF);
		setShadowColor(app, 0);
		// With an empty list only the message is drawn; the page indicator, list and scroll arrows
		// are skipped.
		if(max <= 0){
			drawString_sub(app, "使えるスキルがありません。", 480, 117, 9);
			return;
		}
		drawString_sub(app, skill_name_tbl[app.have_item_list[app.itemIdx]], 480, 117, 9);
		
		/* 一覧 */
		if(app.menu_flick_jump_idx >= 0){
			// While a flick jump is pending the indicator shows the target page without slide
			// offset.
			page_window_draw(app, 480, 184, KEY_DIR_14, KEY_DIR_22, (max + per - 1) / per, app.menu_flick_jump_idx / per, 0, 960);
		}
		else{
			page_window_draw(app, 480, 184, KEY_DIR_14, KEY_DIR_22, (max + per - 1) / per, app.itemIdxSta / per, app.menu_pos_add_x, 960);
		}
		// Two columns are 383 pixels wide; the one-column combo list uses 788.
		item_list_draw2(app, 86, 215, (retu == 2) ? 383 : 788, 74, 404, 80, app.have_item_list, skill_name_tbl, app.itemIdxSta, per, max, retu, app.itemIdx, list_on ? 0 : 1, draw_type, option, 20);
		// Scroll arrows appear only when entries exceed one page; sysTim / 4 % 4 makes them bob
		// through offsets 0 to 3.
		if(max > per){
			draw_ptn_sub2(app, 254, 10 - (app.sysTim / 4) % 4, 288, 100, 100, 0, 70, 100, 0, 0, 0, 0, 0, 0);
			sys_key_req(KEY_DIR_SC_UP, 10, 290, KEY_DIR_ANA_ALL, 60, 1, 2);
			draw_ptn_sub2(app, 255, 900 + (app.sysTim / 4) % 4, 288, 100, 100, 0, 70, 100, 0, 0, 0, 0, 0, 0);
			sys_key_req(KEY_DIR_SC_DN, 895, 290, KEY_DIR_ANA_ALL, 60, 1, 2);
		}
	}
	
	/* スキル画面 戻り */
	private void menu_stat_skill_ret(gameSystem.GameLib app){
		if(app.selSys == 0){
			// If the combo list was opened, the cursor fields saved in bcombo_work_bk are restored
			// before returning to the status screen.
			if(app.bcombo_list_show != 0){
				app.selEqu = app.bcombo_work_bk[0];
				app.selOpt = app.bcombo_work_bk[1];
				app.selSys = app.bcombo_work_bk[2];
				app.selOptSta = app.bcombo_work_bk[3];
				app.bcombo_list_show = 0;
			}
			app.selPos = 0;
			app.selGrp = app.selEqu;
			app.menu_title = "ステータス";
			sel_ctrl_init(app, 0, app.selSys, 1);
			// The status image is reloaded only when the character shown now differs from the one
			// selected when the screen opened.
			if(app.selOpt != app.show_chr){
				menu_stat_img_set(app, app.scr_hensu[269 + app.show_chr]);
			}
		}
		else{
			// Coming back to the equipment screen, the list cursor saved in the Keep fields is
			// restored and the equipment slot comes from bcombo_work_bk[0].
			app.itemIdx = app.itemIdxKeep;
			app.itemIdxSta = app.itemIdxStaKeep;
			app.genCnt = 0;
			app.selEqu = app.bcombo_work_bk[0];
			if(app.selSys == 1 || app.selSys == 4){
				soubi_list_set(app, app.scr_hensu[269 + app.show_chr], app.selEqu);
				menu_flick_init(app);
				page_window_touch_init(app);
				if(app.selSys == 1){
					app.mnuFlg |= 0x400000;
					app.clrDrw |= 0x400000;
				}
			}
		}
		kill_menu();
	}
	
	/* 作戦画面 初期化 */
	private void menu_tactics_init(gameSystem.GameLib app){
		app.sftKeyChg = 3;
		app.selSys = 0;
		app.selGrp = 0;
		app.sub_cock_draw_cancel_flg = 1;
		// The character column has player_max + 1 rows; row 0 sets all characters at once.
		sel_ctrl_sub_init(app, 0, app.selSys, app.player_max + 1, 1, 1);
		app.have_item_list_max = 0;
		// The tactic list is simply the indices 0 to 4 into the five tactics.
		for(int n = 0; n < 5; n++){
			app.have_item_list[app.have_item_list_max++] = (short)n;
		}
		app.list_camera_cancel = 0;
		app.menu_title = "作\u3000戦";
	}
	
	/* 作戦画面 制御 */
	private void menu_tactics_ctrl(gameSystem.GameLib app){
		int idx, chr;
		int touch_flg = 0;
		
		/* キャラ選択のタッチ */
		if((app.joyCnt & 0x4C9L) == 0L && (app.joyTrg & 0xFC000L) != 0L){
			idx = get_sc_key_idx(app.joyTrg & 0xFC000L);
			if(app.selSys != idx){
				app.selSys = idx;
				sel_ctrl_sub_init(app, 0, app.selSys, app.player_max + 1, 1, 1);
				snd_req_sub(app, KEY_DIR_8, 1);
				touch_flg = 2;
			}
			else{
				touch_flg = 1;
			}
		}
		if(touch_flg == 2){
			tactics_cur_init(app);
		}
		
		// selGrp 0 means the character column has focus, 1 the tactic list.
		if(app.selGrp == 0){
			/* キャラ選択中 */
			if(touch_flg != 2 && ((app.joyTrg & _KEY_DIR_SELECT) != 0L || touch_flg == 1)){
				snd_req_sub(app, KEY_DIR_9, 1);
				app.selGrp = 1;
				tactics_cur_init(app);
			}
			else if(touch_flg == 0){
				idx = app.selSys;
				app.selSys = sel_ctrl(app);
				if(idx != app.selSys){
					// When sel_ctrl wraps between row 0 and the last row, selOptSta and selOpt are
					// cleared instead of moving the tactic cursor; draw highlights the row only
					// while selOptSta is nonzero.
					if((idx == 0 && app.selSys == app.player_max && (app.joyTrg & 1L) != 0L) || (idx == app.player_max && app.selSys == 0 && (app.joyTrg & 8L) != 0L)){
						app.selOptSta = 0;
						app.selOpt = 0;
					}
					else{
						tactics_cur_init(app);
					}
				}
			}
		}
		else if(touch_flg == 0){
			/* 作戦選択中 */
			app.itemIdx = item_list_ctrl(app, app.itemIdx, app.itemIdxSta, 0, 5, 0);
			if((app.joyTrg & _KEY_DIR_SELECT) != 0L){
				snd_req_sub(app, KEY_DIR_9, 1);
				if(app.selSys == 0){
					/* 一括設定 */
					for(idx = 0; idx < app.player_max; idx++){
						chr = app.scr_hensu[269 + idx];
						app.scr_hensu[1013 + chr] = (short)app.itemIdx;
					}
				}
				else{
					chr = app.scr_hensu[269 + app.selSys - 1];
					app.scr_hensu[1013 + chr] = (short)app.itemIdx;
				}
				app.selGrp = 0;
			}
			else{
				item_csr_ctrl(app, 5, app.have_item_list_max, 1);
				// Without a decision the cursor moves within a five-row window and the drag
				// buttons are synced to its first visible row.
				drag_button_idx_chk(0, app.itemIdxSta);
			}
		}
	}
	
	/* 作戦画面 描画 */
	private void menu_tactics_draw(gameSystem.GameLib app){
		int n, chr, flg, cur_type;
		int pitch, text_ofs, text_y;
		/* 作戦名・説明・行動率 */
		string[] tactics_str = new string[]{
			"全力で戦え！", "スキルを多用し戦う。", "攻撃：○\u3000スキル：◎\u3000アイテム：×",
			"バランス重視で！", "攻守バランス良く戦う。", "攻撃：○\u3000スキル：○\u3000アイテム：△",
			"殴りに専念しろ！", "通常攻撃のみで戦う。", "攻撃：◎\u3000スキル：×\u3000アイテム：×",
			"体力に気をつけろ！", "ＨＰを良くみて、戦う。", "攻撃：△\u3000スキル：○\u3000アイテム：○",
			"防御に徹せよ！", "攻撃せず、防御・回復に徹する。", "攻撃：×\u3000スキル：○\u3000アイテム：○"
		};
		
		window_draw(app, 6, 8, 948, 74, 4, 1, 100);
		// Fewer than five members use 92-pixel rows, otherwise 76, so player_max + 1 rows fit:
		// with 5 members the sixth row starts at 87 + 5 * 76 = 467.
		if(app.player_max < 5){
			pitch = 92;
			text_ofs = KEY_DIR_16;
			text_y = 101;
		}
		else{
			pitch = 76;
			text_ofs = KEY_DIR_12;
			text_y = 95;
		}
		
		/* キャラ一覧 */
		for(n = 0; n < app.player_max + 1; n++){
			flg = KEY_DIR_2;
			cur_type = 0;
			__setColor(app, 0xFFFFFF);
			setShadowColor(app, 0);
			// The selected row gets yellow text; flag 0x4000 is added only while the character
			// column has focus.
			if(n == app.selSys && app.selOptSta != 0){
				flg |= 0x4000;
				cur_type = 4;
				if(app.selGrp != 0){
					flg &= ~0x4000;
				}
				__setColor(app, 0xFFFF00);
			}
			if(app.player_max < 5){
				draw_win_cur_area(app, KEY_DIR_11, 87 + n * pitch, 280, 86, flg, cur_type, 100, 14 + n);
			}
			else{
				draw_win_cur_area(app, KEY_DIR_11, 87 + n * pitch, 280, 70, flg, cur_type, 100, 14 + n);
			}
			if(n == 0){
				drawString_sub(app, "一括設定", KEY_DIR_31, text_y + n * pitch, 8);
			}
			else{
				chr = app.scr_hensu[269 + n - 1];
				drawString_sub(app, get_chr_name(app, chr), KEY_DIR_31, text_y + n * pitch, 8);
				// Each member's row shows the name of the tactic stored for that member.
				drawString_sub(app, tactics_str[app.scr_hensu[1013 + chr] * 3], KEY_DIR_31, text_y + text_ofs + n * pitch, 8);
			}
		}
		__setColor(app, 0xFFFFFF);
		setHutiColor(app, 0);
		drawString_sub(app, "作戦を練るキャラを選んでください。", 480, KEY_DIR_2, 9);
		drawString_sub(app, "行動率\u3000◎高い\u3000〇普通\u3000△低い\u3000×しない", 480, KEY_DIR_MENU, 9);
		
		/* 作戦一覧 */
		drag_area_set(0, 335, KEY_DIR_23, 600, 530, 0, KEY_DIR_ANA_ALL, 5, 1, 600, 86, 0, 92);
		int csr = -1;
		if(app.selGrp == 0){
			// -2 is passed as the cursor argument while the character column has focus, and the
			// list is then covered by a filled rectangle.
			csr = -2;
		}
		item_list_draw(app, 335, 87, 600, 86, 0, 92, app.have_item_list, tactics_str, ref app.itemIdxSta, 5, app.have_item_list_max, 1, app.itemIdx, csr, 0, -1);
		if(app.selGrp == 0){
			fillRectRGB(335, 87, 600, 458, 0x7F000000, 0, 1);
		}
	}
	
	/* 作戦画面 戻り */
	private void menu_tactics_ret(gameSystem.GameLib app){
		// From the tactic list, return only moves focus back to the character column; from the
		// column it leaves the screen.
		if(app.selGrp != 0){
			app.selGrp = 0;
			sel_ctrl_sub_init(app, 0, app.selSys, app.player_max + 1, 1, 1);
		}
		else{
			app.selSys = 1;
			app.sftKeyChg2 = 0;
			app.sub_cock_draw_cancel_flg = 0;
			app.selMnu = 7;
			sel_ctrl_sub_init(app, 1, app.selSys, 2, 1, 1);
			kill_menu();
		}
	}
	
	/* 作戦カーソル初期化 */
	private void tactics_cur_init(gameSystem.GameLib app){
		if(app.selSys == 0){
			app.itemIdx = 0;
		}
		else{
			// The cursor starts on the stored tactic of the member in row selSys; row 0 starts at
			// tactic 0.
			app.itemIdx = app.scr_hensu[1013 + app.scr_hensu[269 + app.selSys - 1]];
		}
		// Keeps the cursor inside the five-row window: cursor 6 with window start 0 moves the
		// start to 2, and a cursor above the window moves the start onto it.
		if(app.itemIdx >= app.itemIdxSta + 5){
			app.itemIdxSta = app.itemIdx - 5 + 1;
		}
		else if(app.itemIdx < app.itemIdxSta){
			app.itemIdxSta = app.itemIdx;
		}
		drag_button_init(0, 1, 524, 100, app.have_item_list_max, 5, 1, app.itemIdxSta);
	}
	
	/* 装備画面 初期化 */
	private void menu_soubi_init(gameSystem.GameLib app){
		app.sftKeyChg = 3;
		app.sftKeyChg2 = 0;
		app.show_chr_sel = 1;
		app.show_chr = 0;
		app.show_equ_sel = 0;
		app.selEqu = 0;
		app.selAsk = 0;
		app.genCnt = 0;
		// selOptSta 1 puts focus on the equipment slots; 0 is the character row.
		app.selOptSta = 1;
		int chr = app.scr_hensu[269 + app.show_chr];
		app.sub_cock_draw_cancel_flg = 1;
		menu_stat_img_set(app, chr);
		app.menu_title = "装備";
		app.itemIdx = 0;
		app.itemIdxSta = 0;
		soubi_list_set(app, app.scr_hensu[269 + app.show_chr], app.selEqu);
		// The three handlers run as this screen's control, draw and return routines.
		add_menu(new gameSystem.Delegate(menu_soubi_ctrl), new gameSystem.Delegate(menu_soubi_draw), new gameSystem.Delegate(menu_soubi_ret));
	}
	
	/* 装備画面 制御 */
	private void menu_soubi_ctrl(gameSystem.GameLib app){
		int idx, chr;
		int touched = 0;
		int touch_act;
		int old_chr = app.show_chr;
		/* カーソル移動先 [装備位置, 上下左右] (8:キャラ選択へ) */
		int[,] csr_move_tbl = new int[,]{{8, 1, 2, 2}, {0, 6, 3, 3}, {8, 3, 0, 0}, {2, 4, 1, 1}, {3, 5, 1, 1}, {4, 8, 7, 6}, {1, 8, 5, 7}, {1, 8, 6, 5}};
		
		// The 0xA0000 mnuFlg bits mark an open confirmation dialog; without them, normal screen
		// input is processed.
		if((app.mnuFlg & 0xA0000) == 0){
			if(app.dialogFlg != 0){
				return;
			}
			
			/* タッチ操作 */
			touch_act = 0;
			if((app.joyCnt & 0x4C9L) == 0L){
				if((app.joyTrg & 0x3FC000L) != 0L){
					idx = get_sc_key_idx(app.joyTrg & 0x3FC000L);
					touched = 1;
					// Touch keys 6 and up open the best-equipment confirmation: 6 for the shown
					// character, any other for the whole party.
					if(idx >= 6){
						/* 最強装備の確認 */
						snd_req_sub(app, KEY_DIR_9, 1);
						app.selAsk = 1;
						app.selOdr = 0;
						app.selEqu = idx;
						app.mnuFlg |= 0x80000;
					}
					else if(app.selEqu != idx){
						app.selEqu = idx;
						snd_req_sub(app, KEY_DIR_8, 1);
					}
					else{
						// Touching the slot already selected acts as a decision below rather than
						// ending the frame.
						touch_act = 1;
						touched = 0;
					}
				}
				else if((app.joyTrg & _KEY_DIR_15) != 0L || Input_GetButtonDown(9)){
					touch_act = 3;
					touched = 0;
				}
				else if((app.joyTrg & 0x1F000000L) != 0L){
					// Character touch keys start at index 10.
					idx = get_sc_key_idx(app.joyTrg & 0x1F000000L) - 10;
					if(app.show_chr != idx){
						app.show_chr = (sbyte)idx;
						touch_act = 2;
						app.selOptSta = 1;
					}
				}
			}
			if(touched != 0){
				return;
			}
			
			if(touch_act == 3){
				/* エース装備のスキル一覧 */
				chr = app.scr_hensu[269 + app.show_chr];
				// The ace skill list opens only for slots 2 to 5 whose equipped item id is 424 or
				// above; that id goes into have_item_list[0] before the skill screen starts with
				// selSys 3.
				if(app.selEqu >= 2 && app.selEqu < 6 && app.scr_hensu[soubi_idx_tbl[app.selEqu] + chr] >= 424){
					snd_req_sub(app, KEY_DIR_9, 1);
					app.itemIdx = 0;
					app.itemIdxSta = 0;
					app.have_item_list[0] = app.scr_hensu[soubi_idx_tbl[app.selEqu] + chr];
					app.selSys = 3;
					menu_stat_skill_init(app);
				}
			}
			else if(app.selOptSta == 0 || touch_act == 2){
				/* キャラ選択中 */
				if((app.joyTrg & 128L) != 0L){
					app.show_chr--;
					if(app.show_chr < 0){
						app.show_chr += app.player_max;
					}
				}
				else if((app.joyTrg & 64L) != 0L){
					app.show_chr++;
					if(app.show_chr >= app.player_max){
						app.show_chr = 0;
					}
				}
				else if((app.joyTrg & 1L) != 0L){
					snd_req_sub(app, KEY_DIR_8, 1);
					app.selOptSta = 1;
					app.selEqu = 5;
				}
				else if((app.joyTrg & 8L) != 0L){
					snd_req_sub(app, KEY_DIR_8, 1);
					app.selOptSta = 1;
					app.selEqu = 0;
				}
				if(old_chr != app.show_chr){
					snd_req_sub(app, KEY_DIR_8, 1);
				}
			}
			else if((app.joyTrg & _KEY_DIR_SELECT) != 0L || touch_act == 1){
				/* 決定 */
				chr = app.scr_hensu[269 + app.show_chr];
				if(app.selEqu >= 6){
					snd_req_sub(app, KEY_DIR_9, 1);
					app.selAsk = 1;
					app.selOdr = 0;
					app.mnuFlg |= 0x80000;
				}
				else if(app.selEqu < 2 || (app.scr_hensu[514 + chr] >= 100 && get_wep_param(app, app.scr_hensu[1694 + chr], 10 + (app.selEqu - 2)) != 0)){
					snd_req_sub(app, KEY_DIR_9, 1);
					menu_soubi_sub_init(app);
				}
			}
			else{
				/* カーソル移動 */
				int dir = -1;
				if((app.joyCnt & 1L) != 0L){
					dir = 0;
				}
				else if((app.joyCnt & 8L) != 0L){
					dir = 1;
				}
				else if((app.joyCnt & 128L) != 0L){
					dir = 2;
				}
				else if((app.joyCnt & 64L) != 0L){
					dir = 3;
				}
				if(dir >= 0){
					// Focus leaves to the character row when the table holds 8; any other value
					// becomes the new slot.
					idx = csr_move_tbl[app.selEqu, dir];
					if(idx == 8){
						snd_req_sub(app, KEY_DIR_8, 1);
						app.selOptSta = 0;
					}
					else if(idx != -1){
						app.selEqu = idx;
						snd_req_sub(app, KEY_DIR_8, 1);
					}
				}
			}
		}
		else{
			/* 確認ダイアログ */
			int decide = 0;
			if((app.joyCnt & 0x4C9L) == 0L){
				// selAsk 1 is the yes/no question, answered through selOdr; selAsk 2 is the
				// follow-up message.
				if(app.selAsk == 1){
					if((app.joyTrg & 0xC00000L) != 0L){
						// Option keys start at index 8; in touch_mode a touch on a different
						// option also decides, while touching the chosen option always decides.
						idx = get_sc_key_idx(app.joyTrg & 0xC00000L) - 8;
						if(app.selOdr != idx){
							app.selOdr = idx;
							if(touch_mode == 0){
								snd_req_sub(app, KEY_DIR_8, 1);
							}
							else{
								decide = 1;
							}
						}
						else{
							decide = 1;
						}
					}
				}
				else if((app.joyTrg & _KEY_DIR_9) != 0L){
					decide = 1;
				}
			}
			
			if((app.joyTrg & (_KEY_DIR_SELECT | _KEY_DIR_SOFT1)) != 0L || decide != 0){
				if((app.joyTrg & _KEY_DIR_SELECT) != 0L || decide != 0){
					snd_req_sub(app, KEY_DIR_9, 1);
					if(app.selAsk == 1){
						// selOdr 0 closes the dialog without changes.
						if(app.selOdr == 0){
							app.mnuFlg &= ~0xA0000;
						}
						else{
							// With the 0x20000 bit set, the answer unlocks sys_save[133 +
							// character id], subtracts 100 from kakin_hensu element 0, and saves
							// both arrays.
							if((app.mnuFlg & 0x20000) != 0){
								/* 課金通貨を消費して解放 */
								app.sys_save[133 + app.scr_hensu[269 + app.show_chr]] = 1;
								sint_add(app, app.kakin_hensu, 0, -100);
								data_idx_save(app, app.sys_save, 0, 0, SYS_KEY_BUTTON_ON);
								data_idx_save_short(app, app.kakin_hensu, 6, 0, app.kakin_hensu.Length);
							}
							else if(app.selEqu == 6){
								/* 表示中のキャラを最強装備 */
								chr = app.scr_hensu[269 + app.show_chr];
								saikyou_soubi_set(app, chr, 0);
								remove_ace_chk(app, chr);
							}
							else{
								/* 全員を最強装備 */
								for(idx = 0; idx < player_num_get(app); idx++){
									chr = app.scr_hensu[269 + idx];
									saikyou_soubi_set(app, chr, 0);
									remove_ace_chk(app, chr);
								}
							}
							// The dialog flags stay set and selAsk 2 shows the follow-up until it
							// is dismissed.
							app.selAsk = 2;
						}
					}
					else if(app.selAsk == 2){
						app.mnuFlg &= ~0xA0000;
						app.selAsk = 0;
						app.selOdr = 0;
					}
				}
				else if((app.joyTrg & _KEY_DIR_SOFT1) != 0L){
					snd_req_sub(app, KEY_DIR_9, 1);
					app.mnuFlg &= ~0xA0000;
				}
				// Any decision or cancel sets bit 2 of cptDrw.
				app.cptDrw |= 2;
			}
			else if((app.joyCnt & 192L) != 0L && app.selAsk == 1){
				snd_req_sub(app, KEY_DIR_8, 1);
				// Held bits 64 or 128 toggle selOdr between 0 and 1.
				app.selOdr = (app.selOdr + 1) & 1;
			}
		}
	}
}
