public partial class gameSystem {
	/// <summary>
	/// KEY_DIR_29 is passed as the height of every bottom prompt window drawn at y 569, and of none
	/// of the other windows, so changing it resizes all of those prompts together.
	/// </summary>
	public const int	KEY_DIR_29							= 43;
	/// <summary>
	/// Draws one frame of the custom menu. app.selEqu picks one of three layouts: 0 gives the four
	/// top tiles, selEqu 2 with selGrp 0 or 1 gives the refine screens, and every other combination
	/// gives the list screens. Besides drawing, it registers touch areas through sys_key_req and
	/// drag_area_set. Input therefore only sees the areas registered by whichever branch ran this
	/// frame.
	/// </summary>
	private void menu_custom_draw(GameLib app) {
		// These locals are shared by all branches and reused freely. x also serves as the line
		// counter in the two-line description loops, and damage is later reused as a position
		// offset.
		int ix;
		int cnt;
		int ofx;
		int ofy;
		int mnu_w;
		int mnu_h;
		int mnu_d;
		int bw;
		int flg;
		int atr;
		int col;
		int alpha;
		int i;
		int x;
		int y;
		bool on;
		bool grey;
		int kyozin;
		int damage;
		int nextExp;
		int wepLv;
		int lineType;

		// Top level: four group tiles with a selection window below them.
		if (app.selEqu == 0) {
			// meu_nam, mns_idx and lw_sel_sta are parallel arrays of four. app.selGrp indexes
			// mns_idx and lw_sel_sta directly in the sel_window_draw_sub call, so selGrp must stay
			// within 0..3 here.
			string[] meu_nam = { "武器の錬成", "防具の錬成", "スロットの変更", "お気に入り設定" };
			int[] mns_idx = {
			KEY_DIR_19, 59, KEY_DIR_20, KEY_DIR_MOVE
		};
			int[] lw_sel_sta = { 0, 2, 0, 1 };

			// Tiles at an index of mnu_cnt or above are drawn grey with alpha KEY_DIR_ANA_ALL and
			// get no touch area. For example, mnu_cnt 2 leaves tiles 2 and 3 inert.
			int mnu_cnt = getMaxCustomMenu(app);

			ofx = KEY_DIR_30;
			ofy = 102;
			mnu_w = 200;
			mnu_h = 70;
			mnu_d = 226;

			for (ix = 0; ix < 4; ix++) {
				// Tiles run left to right with a stride of 226 and a width of 200, leaving a 26 px
				// gap. Tile 3 therefore starts at KEY_DIR_30 + 678.
				x = ofx + (ix * mnu_d);
				y = ofy;
				if (ix < mnu_cnt) {
					__setColor(app, 16777215);
					atr = 0;
					flg = KEY_DIR_2;
					alpha = 100;
					// The highlight needs all three conditions: the tile is selected,
					// sys_save[KEY_DIR_17] is nonzero, and selOptSta is 0 (focus not in the lower
					// window). It sets bit 16384 in flg, atr 4 and a different colour.
					if ((ix == app.selGrp) && (app.sys_save[KEY_DIR_17] != 0) && (app.selOptSta == 0)) {
						atr = 4;
						flg |= 16384;
						__setColor(app, 16776960);
					}
				} else {
					__setColor(app, 8421504);
					atr = 0;
					flg = KEY_DIR_2;
					alpha = KEY_DIR_ANA_ALL;
				}
				window_draw(app, x, y, mnu_w, mnu_h, flg, atr, alpha);
				// The label is centred horizontally at x + 100 and vertically by (70 - font_size)
				// / 2.
				drawString_sub(app, meu_nam[ix], x + (mnu_w / 2), y + ((mnu_h - font_size) / 2), 9);
				// The cursor frame is drawn for the selected tile even when that tile is greyed
				// out. It sits 6 px up and left, enlarged by KEY_DIR_SC_UP.
				if (ix == app.selGrp) {
					window_draw(app, x - 6, y - 6, mnu_w + KEY_DIR_SC_UP, mnu_h + KEY_DIR_SC_UP, SYS_KEY_BUTTON_ON, 11, 100);
				}
				if (ix < mnu_cnt) {
					// Touch ids are consecutive from keyStaMenuGrpSel, so the tile index can be
					// recovered as id - keyStaMenuGrpSel.
					sys_key_req(keyStaMenuGrpSel + ix, x, y, mnu_w, mnu_h, 1, 2);
				}
			}

			// The question and answers come from the table row mns_idx[selGrp]. app.show_chr is
			// passed as the current answer only while focus is in this window (selOptSta nonzero);
			// otherwise -1 is passed.
			sel_window_draw_sub(app, 8, 205,
			    menu_sel_str_tbl[(mns_idx[app.selGrp])],
			    menu_sel_ans_str_tbl[(mns_idx[app.selGrp])],
			    null, keyCntMenuChrSel,
			    (((app.selOptSta != 0)) ? app.show_chr : -1),
			    keyStaMenuChrSel, 0,
			    0, lw_sel_sta[app.selGrp]);
		}else if (((app.selGrp == 0) || (app.selGrp == 1)) && (app.selEqu == 2)) {
			// selSys 1 is the destination list screen. Every other selSys value draws the tree of
			// source, intermediate and destination nodes.
			if (app.selSys == 1) {
				string buttom_str;
				// The threshold 10000 decides between the two action words. The same test appears
				// on selDestItemNum in the dialog below and on itemNum in the tree branch.
				if ((selDestItemNum >= 10000)) {
					buttom_str = "転生";
				}else {
					buttom_str = "錬成";
				}
				// The action button is greyed whenever isActCustomEquip says the action cannot
				// run. col 2 is passed to item_list_draw2 only while focus is on the list
				// (selOptSta 0).
				grey = !isActCustomEquip(app);
				on = (app.selOptSta == 0);
				col = (on) ? 2 : 0;
				// The drag area spans the whole screen, shifted by -screen_ofx and -screen_ofy so
				// that it covers the visible area.
				drag_area_set(0, -screen_ofx, -screen_ofy, screen_width, screen_height, 0, 0, 0, 0, 0, 0, 0, 0);
				drawMenuCustomButton(
					app,
					string.Format("{0}する", buttom_str),
					324,
					KEY_DIR_4,
					310,
					70,
					100,
					5,
					on,
					grey,
					KEY_DIR_10);

				window_draw(app, 6, 96, 948, 74, 4, 1, 100);
				__setColor(app, 16777215);
				setShadowColor(app, 0);
				// The description is read only when the list is non-empty; otherwise
				// have_item_list[itemIdx] would be out of range. For armour, the list entry is
				// mapped to an item number through getItemNumHaveAmrList, while weapons use the
				// entry as is.
				if ((app.have_item_list_max > 0)) {
					if ((app.selGrp == 1)) {
						i = getItemNumHaveAmrList(app, app.have_item_list[app.itemIdx]);
					}else {
						i = app.have_item_list[app.itemIdx];
					}

					// item_setumei_tbl holds two lines per item at 2i and 2i+1. For example, item
					// 5 reads entries 10 and 11.
					for (x = 0; x < 2; x++) {
						drawString_sub(app,
						               get_quest_setumei_chg(app, item_setumei_tbl[(i << 1) + x]),
						               480, 111 + (x * KEY_DIR_18) - 6, 9);
					}
				}

				ofx = 86;
				ofy = 214;
				mnu_w = 383;
				mnu_h = 74;
				mnu_d = 404;
				bw = 80;
				// The page count is the ceiling of max / 8; for example, 17 items give (17 + 7) /
				// 8 = 3 pages. While a flick jump is pending (menu_flick_jump_idx >= 0), the page
				// comes from that index with no scroll offset. Otherwise it comes from itemIdxSta
				// with menu_pos_add_x.
				if ((app.menu_flick_jump_idx >= 0)) {
					page_window_draw(app, 480, 174, KEY_DIR_14, KEY_DIR_22, ((app.have_item_list_max + 8 - 1) / 8), (app.menu_flick_jump_idx / 8), 0, 960);
				}else {
					page_window_draw(app, 480, 174, KEY_DIR_14, KEY_DIR_22, ((app.have_item_list_max + 8 - 1) / 8), (app.itemIdxSta / 8), app.menu_pos_add_x, 960);
				}
				// Draws up to 8 entries starting at itemIdxSta, with itemIdx as the cursor.
				item_list_draw2(app, ofx, ofy, mnu_w, mnu_h, mnu_d, bw, app.have_item_list, item_nam_tbl, app.itemIdxSta, 8, app.have_item_list_max, 2, app.itemIdx, col, KEY_DIR_6, 0, 14);

				// Page arrows and their touch areas exist only when there is more than one page.
				// (sysTim / 4) % 4 gives 0..3 and changes every 4 ticks, so the left arrow moves
				// between x 10 and 7 and the right arrow between 900 and 903.
				if (app.have_item_list_max > 8) {
					//turn left
					draw_ptn_sub2(app, 254, 10 - ((app.sysTim / 4) % 4), 288, 100, 100, 0, 70, 100, 0, 0, 0, 0, 0, 0);
					sys_key_req(KEY_DIR_SC_UP, 10, 290, KEY_DIR_ANA_ALL, 60, 1, 2);
					//turn right
					draw_ptn_sub2(app, 255, 900 + ((app.sysTim / 4) % 4), 288, 100, 100, 0, 70, 100, 0, 0, 0, 0, 0, 0);
					sys_key_req(KEY_DIR_SC_DN, 895, 290, KEY_DIR_ANA_ALL, 60, 1, 2);
				}
			}else {
				CustomMaterial material;
				int keyIdx;
				int btnCnt;
				int itemNum;
				// The character's equipped value comes from scr_hensu[269 + show_chr]. For armour,
				// a selSourceListNum of 9990 or more overrides it with the difference; for
				// example, 9992 gives 2.
				int chrEquip = app.scr_hensu[269 + app.show_chr];
				if ((app.selGrp == 1) && (selSourceListNum >= 9990)) {
					chrEquip = selSourceListNum - 9990;
				}
				window_draw(app, 6, 8, 948, 74, 4, 1, 100);
				window_draw(app, 6, 88, 948, 110, 4, 4, 100);
				__setColor(app, 16777215);
				setShadowColor(app, 0);

				// The header describes the selected node. Values of 10000 or more show the single
				// action message, values from 0 to 699 show the two description lines, and
				// anything else (such as a negative value) leaves it empty.
				itemNum = getNowCtrlItemNumCustomEquip(selIdxCustomEquip);
				if (itemNum >= 10000) {
					drawString_sub(app, "転生させます。", 480, KEY_DIR_17, 9);
				}else if ((itemNum >= 0) && (itemNum < 700)) {
					for (x = 0; x < 2; x++) {
						drawString_sub(app,
						               get_quest_setumei_chg(app, item_setumei_tbl[(itemNum << 1) + x]),
						               480, KEY_DIR_2 + (x * KEY_DIR_16), 9);
					}
				}
				// app.selEqu is switched to 1 for armour or 0 for weapons only around
				// soubi_param_draw, then restored. Because this method branches on selEqu, the
				// restore keeps the next frame on this same screen.
				if (app.show_equ_sel == 1) {
					int selEquBak = app.selEqu;
					app.selEqu = (app.selGrp == 1) ? 1 : 0;
					soubi_param_draw(app, 6, 88, chrEquip, itemNum);
					app.selEqu = selEquBak;
				}else {
					drawSoubiParam(app, 6, 88, selSourceItemNum, itemNum);
				}
				__setColor(app, 16777215);
				setShadowColor(app, 0);

				window_draw(app, 206, 569, 548, KEY_DIR_29, 4, 4, 100);
				if (app.selGrp == 1) {
					drawString_sub(app, "錬成する防具を選択してください。", 480, 578, 9);
				}else {
					drawString_sub(app, "錬成する武器を選択してください。", 480, 578, 9);
				}

				//素材ベース(二個目以降)
				ofx = 524;
				// Nodes 1 to keyCntCustomEquip - 1 stack downward at x 524, 92 px apart. Their
				// touch ids start at keyStaCustomEquip + 1, so each id lines up with
				// getNowCtrlItemNumCustomEquip(ix + 1).
				ofy = 212;
				mnu_d = 92;
				keyIdx = keyStaCustomEquip + 1;
				btnCnt = keyCntCustomEquip - 1;
				for (ix = 0; ix < btnCnt; ix++) {
					x = ofx;
					y = ofy + (ix * mnu_d);
					itemNum = getNowCtrlItemNumCustomEquip(ix + 1);
					// A node shows as on only while the cursor is not on the base button and
					// selIdxCustomEquip points at that node.
					on = !actSelBaseButtom && (selIdxCustomEquip == ix + 1);
					grey = isGrayButtomCustomEquip(itemNum, false);
					// The first child gets line type 1 and the rest type 3. A type 2 link, tagged
					// keyIdx + 4, is added only where isNextIdxCustomEquip reports the next step.
					lineType = (ix == 0) ? 1 : 3;
					drawLineCustomButton(app, lineType, x, y, -1);
					if (isNextIdxCustomEquip(ix)) {
						drawLineCustomButton(app, 2, x, y, keyIdx + 4);
					}
					drawMenuCustomButton(app, itemNum, x, y, 100, 1, on, grey, keyIdx, 0);
					keyIdx++;
				}

				//素材ベース(一個目)
				ofx = 80;
				// The root node uses keyStaCustomEquip itself. Its outgoing link is drawn only
				// when nextIdxCustomEquip.source is not -1.
				ofy = 212;
				keyIdx = keyStaCustomEquip;
				itemNum = getNowCtrlItemNumCustomEquip(0);
				on = !actSelBaseButtom && (selIdxCustomEquip == 0);
				grey = isGrayButtomCustomEquip(itemNum, false);
				if ((nextIdxCustomEquip.source != -1)) {
					drawLineCustomButton(app, 0, ofx, ofy, keyIdx + 4);
				}
				drawMenuCustomButton(app, itemNum, ofx, ofy, 100, 0, on, grey, keyIdx, 0);

				//素材
				ofx = 80;
				// The material list follows the selected node, not the root.
				ofy = 328;
				mnu_w = 400;
				mnu_d = 82;
				__setColor(app, 16776192);
				setShadowColor(app, 0);
				drawString_sub(app, "消費素材一覧", ofx + (mnu_w / 2), 298, 9);
				itemNum = getNowCtrlItemNumCustomEquip(selIdxCustomEquip);
				material = getClassCustomMaterial(itemNum);
				// If getClassCustomMaterial returns null, no material rows are drawn.
				if (material != null) {
					// Slots whose num is -1 are skipped, and cnt counts only the drawn rows, so
					// rows pack without gaps. For example, nums {3, -1, 7} give rows at y 328 and
					// 410. A row also goes grey with alpha KEY_DIR_ANA_ALL when the owned count is
					// below the required cnt[ix].
					grey = isGrayButtomCustomEquip(itemNum, true);
					cnt = 0;
					for (ix = 0; ix < material.num.Length; ix++) {
						if (material.num[ix] != -1) {
							bool matGrey = grey;
							int haveNum = get_have_item_num(app, material.num[ix], 0);
							int matAlpha = (grey) ? KEY_DIR_ANA_ALL : 100;
							if (haveNum < material.cnt[ix]) {
								matAlpha = KEY_DIR_ANA_ALL;
								matGrey = true;
							}
							x = ofx;
							y = ofy + (cnt * mnu_d);
							drawMenuCustomButton(app, material.num[ix], x, y, matAlpha, 3, false, matGrey, -1, material.cnt[ix]);
							cnt++;
						}
					}
				}

				mnu_w = KEY_ALL_WORK_IDX;
				mnu_h = KEY_DIR_SHARP;
				ofx = KEY_DIR_2;
				// The base button sits KEY_DIR_2 from the left and bottom edges of the 640-high
				// screen, so ofy = 640 - KEY_DIR_2 - KEY_DIR_SHARP.
				ofy = 640 - ofx - mnu_h;
				on = actSelBaseButtom;
				grey = false;
				keyIdx = KEY_DIR_10;
				itemNum = getNowCtrlItemNumCustomEquip(0);
				// When the root node already equals selSourceItemNum, the button is greyed and
				// given -1 instead of KEY_DIR_10 as its key.
				if (selSourceItemNum == itemNum) {
					grey = true;
					keyIdx = -1;
				}
				drawMenuCustomButton(app, "選択元へ", ofx, ofy, mnu_w, mnu_h, 100, 5, on, grey, keyIdx);

				// Any nonzero selSys opens an overlay. Table rows 65 and 64 pick the question text
				// for the two action words.
				if ((app.selSys != 0)) {
					int askIdx;
					string act_str;
					if (selDestItemNum >= 10000) {
						askIdx = 65;
						act_str = "転生";
					}else {
						askIdx = 64;
						act_str = "錬成";
					}
					// A full 960×640 fill is drawn over everything above to dim it before the
					// dialog.
					fillRectRGB(0, 0, 960, 640, 2130706432, 0, 1);
					// selSys 1 never reaches this branch, so here "< 3" means the confirm step. It
					// shows source and destination side by side with an arrow that moves from x
					// 462 to 465. Values of 3 or more show the result.
					if ((app.selSys < 3)) {
						ofx = KEY_DIR_MENU;
						ofy = 106;
						drawMenuCustomButton(app, selSourceItemNum, ofx, ofy, 100, 0, false, false, -1, 0);
						ofx = 516;
						drawMenuCustomButton(app, selDestItemNum, ofx, ofy, 100, 2, false, false, -1, 0);
						draw_ptn(app, 255, 462 + ((app.sysTim / 4) % 4), 116);
						sel_window_draw_sub(app, 8, 205, menu_sel_str_tbl[askIdx], menu_sel_ans_str_tbl[askIdx], null, 2, app.selAsk, 14, 0, 1, 0);
						__setColor(app, 16728878);
						if (app.selGrp == 1) {
							drawString_sub(app, string.Format("（{0}するとベース防具・必要素材が消えてしまいます。）", act_str), 480, 267, 9);
						}else {
							drawString_sub(app, string.Format("（{0}するとベース武器・必要素材が消えてしまいます。）", act_str), 480, 267, 9);
						}
					}else {
						window_draw(app, 8, 205, 944, 230, 8, 5, 100);
						__setColor(app, 16777215);
						setShadowColor(app, 0);
						drawString_sub(app, string.Format("{0}しました。", act_str), 480, 307, 9);
						// (sysTim / 4) % 5 moves the prompt between y 355 and 359. Touch id 14
						// covers the whole screen, so a tap anywhere closes the message.
						draw_ptn(app, 214, 902, 355 + ((app.sysTim / 4) % 5));
						sys_key_req(14, -screen_ofx, -screen_ofy, screen_width, screen_height, 1, 2);
					}
				}
			}
		}else {
			// These list-screen layout values are shared by every item_list_draw2 call below.
			ofx = 86;
			ofy = 215;
			mnu_w = 383;
			mnu_h = 74;
			mnu_d = 404;
			bw = 80;
			window_draw(app, 6, 8, 948, KEY_DIR_27, 4, 1, 100);
			__setColor(app, 16777215);
			setShadowColor(app, 0);
			// Group 2 with selEqu 2 gets no title. Every other case that reaches here gets one.
			if (app.selGrp == 3) {
				drawString_sub(app, "お気に入り武器", KEY_DIR_ALL, KEY_DIR_2, 8);
			}else if (app.selGrp == 1) {
				drawString_sub(app, "ベース防具の選択", KEY_DIR_ALL, KEY_DIR_2, 8);
			}else if ((app.selGrp != 2) || (app.selEqu != 2)) {
				drawString_sub(app, "ベース武器の選択", KEY_DIR_ALL, KEY_DIR_2, 8);
			}
			drag_area_set(0, -screen_ofx, -screen_ofy, screen_width, screen_height, 0, 0, 0, 0, 0, 0, 0, 0);

			// Groups 0, 1 and 3 come here. Any other group, including 2, takes the branch that
			// starts with the narrower base window.
			if (((app.selGrp == 0) || (app.selGrp == 1) || (app.selGrp == 3))) { //杖,防具,お気に入り
				window_draw(app, 6, 61, 948, 86, 4, 4, 100);
				// With selEqu 2, the base chosen in have_item_list[itemIdx] is shown while
				// materials are picked from shop_item_list using mnuMax, menu_idx_start and
				// menu_csr.
				if ((app.selEqu == 2)) {
					wep_name_draw(app, app.have_item_list[app.itemIdx], 480, KEY_DIR_2, 0, 9);
					// Armour maps its entry through getItemNumHaveAmrList and sets kyozin to -1.
					// Entries of 150 or more read scr_hensu[514 + n - 150] for the item and [1694
					// + n - 150] for kyozin. Below 150, scr_hensu[1700 + n] is packed: the low
					// byte + 100 is the item and the next byte is kyozin. For example, 773 (3 ×
					// 256 + 5) gives item 105 and kyozin 3.
					if (app.selGrp == 1) {
						int amrNum = getItemNumHaveAmrList(app, app.have_item_list[app.itemIdx]);
						i = get_item_icon(amrNum);
						kyozin = -1;
					}else if ((app.have_item_list[app.itemIdx] >= 150)) {
						i = get_item_icon(app.scr_hensu[514 + (app.have_item_list[app.itemIdx] - 150)]);
						kyozin = app.scr_hensu[1694 + (app.have_item_list[app.itemIdx] - 150)];
					}else {
						i = (app.scr_hensu[1700 + app.have_item_list[app.itemIdx]] & 255) + 100;
						i = get_item_icon(i);
						kyozin = ((app.scr_hensu[1700 + app.have_item_list[app.itemIdx]] >> 8) & 255);
					}
					draw_ptn_sub2(app, i, KEY_DIR_13, 66, 60, 60, 0, 100, 100, 0, 0, 0, 0, 0, 0);
					// Only the armour path forces -1. The packed path always yields a value from 0
					// to 255, so the stats block appears.
					if ((kyozin != -1)) {
						draw_ptn(app, 264, KEY_DIR_8, 118);
						if ((app.have_item_list[app.itemIdx] >= 150)) {
							damage = get_equ_wep_atk(app, (app.have_item_list[app.itemIdx] - 150), 2);
							if (damage > 0) {
								drawString_sub(app, "＋", 71, 76, 8);
								draw_kazu_str_sub(app, damage, 1, 135, 76, 1, 8, KEY_DIR_2);
							}
							nextExp = get_equ_wep_next_exp(app, (app.have_item_list[app.itemIdx] - 150), app.custom_add_lv);
						}else {
							damage = get_have_wep_atk(app, app.have_item_list[app.itemIdx], 2);
							if (damage > 0) {
								drawString_sub(app, "＋", 71, 76, 8);
								draw_kazu_str_sub(app, damage, 1, 135, 76, 1, 8, KEY_DIR_2);
							}
							nextExp = get_have_wep_next_exp(app, app.have_item_list[app.itemIdx], app.custom_add_lv);
						}
						wepLv = get_wep_param(app, kyozin, 1);
						// damage is reused here as a position. Any nonzero earlier bonus becomes
						// 5, shifting the added level right to 71 + 5 × KEY_DIR_2 + 4; with no
						// bonus it lands at 75.
						if ((app.custom_add_lv > 0)) {
							if ((damage != 0)) {
								damage = 5;
							}
							__setColor(app, 65535);
							drawString_sub(app, "＋", 71 + (KEY_DIR_2 * damage) + 4, 76, 8);
							draw_kazu_str_sub(app,
							               app.custom_add_lv, 1,
							               71 + (KEY_DIR_2 * (damage + 4)), 76,
							               1, 8,
							               KEY_DIR_2);
						}
						__setColor(app, 16777215);
						// At or above 999, combining level and added level, dashes replace the
						// exp. Otherwise the current exp is base + add - sub; for example, 120 +
						// 50 - 20 = 150, shown over nextExp.
						if ((wepLv + app.custom_add_lv >= 999)) {
							minus_draw_str(app, 137, 113, 3, 1, 8, KEY_DIR_2);
							drawString_sub(app, "／", 157, 113, 8);
							minus_draw_str(app, 209, 113, 3, 1, 8, KEY_DIR_2);
						}else {
							damage = ((app.custom_base_exp + app.custom_add_exp) - app.custom_sub_exp);
							draw_kazu_str_sub(app, damage, 1, 137, 113, 1, 8, KEY_DIR_2);
							drawString_sub(app, "／", 157, 113, 8);
							draw_kazu_str_sub(app, nextExp, 1, 209, 113, 1, 8, KEY_DIR_2);
						}
						wep_option_draw(app, 257, 61, kyozin, 1);
					}
					if ((app.menu_flick_jump_idx >= 0)) {
						page_window_draw(app, 480, 174, KEY_DIR_14, KEY_DIR_22, ((app.mnuMax + 8 - 1) / 8), (app.menu_flick_jump_idx / 8), 0, 960);
					}else {
						page_window_draw(app, 480, 174, KEY_DIR_14, KEY_DIR_22, ((app.mnuMax + 8 - 1) / 8), (app.menu_idx_start / 8), app.menu_pos_add_x, 960);
					}
					item_list_draw2(app, ofx, ofy, mnu_w, mnu_h, mnu_d, bw, app.shop_item_list, item_nam_tbl, app.menu_idx_start, 8, app.mnuMax, 2, app.menu_csr, 0, KEY_DIR_1, 0, 14);
					if ((app.mnuMax > 8)) {
						//turn left
						draw_ptn_sub2(app, 254, 10 - ((app.sysTim / 4) % 4), 288, 100, 100, 0, 70, 100, 0, 0, 0, 0, 0, 0);
						sys_key_req(KEY_DIR_SC_UP, 10, 290, KEY_DIR_ANA_ALL, 60, 1, 2);
						//turn right
						draw_ptn_sub2(app, 255, 900 + ((app.sysTim / 4) % 4), 288, 100, 100, 0, 70, 100, 0, 0, 0, 0, 0, 0);
						sys_key_req(KEY_DIR_SC_DN, 895, 290, KEY_DIR_ANA_ALL, 60, 1, 2);
					}
				}else {
					if ((app.menu_flick_jump_idx >= 0)) {
						page_window_draw(app, 480, 174, KEY_DIR_14, KEY_DIR_22, ((app.have_item_list_max + 8 - 1) / 8), (app.menu_flick_jump_idx / 8), 0, 960);
					}else {
						page_window_draw(app, 480, 174, KEY_DIR_14, KEY_DIR_22, ((app.have_item_list_max + 8 - 1) / 8), (app.itemIdxSta / 8), app.menu_pos_add_x, 960);
					}
					// The favourites group passes KEY_DIR_3 where the other groups pass 14.
					if (app.selGrp == 3) {
						item_list_draw2(app, ofx, ofy, mnu_w, mnu_h, mnu_d, bw, app.have_item_list, item_nam_tbl, app.itemIdxSta, 8, app.have_item_list_max, 2, app.itemIdx, 0, KEY_DIR_3, 0, 14);
					}else {
						item_list_draw2(app, ofx, ofy, mnu_w, mnu_h, mnu_d, bw, app.have_item_list, item_nam_tbl, app.itemIdxSta, 8, app.have_item_list_max, 2, app.itemIdx, 0, 14, 0, 14);
					}
					if ((app.have_item_list_max > 8)) {
						//turn left
						draw_ptn_sub2(app, 254, 10 - ((app.sysTim / 4) % 4), 288, 100, 100, 0, 70, 100, 0, 0, 0, 0, 0, 0);
						sys_key_req(KEY_DIR_SC_UP, 10, 290, KEY_DIR_ANA_ALL, 60, 1, 2);
						//turn right
						draw_ptn_sub2(app, 255, 900 + ((app.sysTim / 4) % 4), 288, 100, 100, 0, 70, 100, 0, 0, 0, 0, 0, 0);
						sys_key_req(KEY_DIR_SC_DN, 895, 290, KEY_DIR_ANA_ALL, 60, 1, 2);
					}
				}
				__setColor(app, 16777215);
				if ((app.selEqu == 2)) {
					window_draw(app, 206, 569, 548, KEY_DIR_29, 4, 4, 100);
					drawString_sub(app, "素材となる武器を選択してください。（複数可）", 480, 578, 9);

					// -16385 is the bitwise complement of 16384. While a dialog is open, the
					// highlight bit set just above is cleared again, but atr 4 and the colour
					// remain.
					flg = KEY_DIR_2;
					atr = 0;
					if (((app.selOpt != 0) && (app.sys_save[KEY_DIR_17] != 0))) {
						flg |= 16384;
						atr = 4;
						__setColor(app, 16776960);
						if ((app.selSys != 0)) {
							flg &= -16385;
						}
					}
					draw_win_cur_area(app, KEY_DIR_25, 555, 140, 70, flg, atr, 100, 20L);
					// The select-all label appears while shop_all_price is zero or less, and the
					// decide label otherwise.
					if ((app.shop_all_price <= 0)) {
						__setColor(app, 65535);
						drawString_sub(app, "全選択", 109, 577, 9);
					}else {
						drawString_sub(app, "決\u3000定", 109, 577, 9);
					}
				}else {
					if ((app.selGrp == 3)) {
						window_draw(app, 206, 569, 548, KEY_DIR_29, 4, 1, 100);
						drawString_sub(app, "お気に入り登録する武器を選択してください。", 480, 578, 9);
					}else if ((app.selGrp == 1)) {
						//防具
						window_draw(app, 236, 569, 488, KEY_DIR_29, 4, 1, 100);
						drawString_sub(app, "ベースとなる防具を選択してください。", 480, 578, 9);
					}else {
						//武器
						window_draw(app, 236, 569, 488, KEY_DIR_29, 4, 1, 100);
						drawString_sub(app, "ベースとなる武器を選択してください。", 480, 578, 9);
					}
					// The item number is derived with the same mapping as the icon above, but
					// without get_item_icon, and only when the list is non-empty.
					if ((app.have_item_list_max > 0)) {
						if ((app.selGrp == 1)) {
							i = getItemNumHaveAmrList(app, app.have_item_list[app.itemIdx]);
						}else if((app.have_item_list[app.itemIdx] >= 150)) {
							i = app.scr_hensu[514 + (app.have_item_list[app.itemIdx] - 150)];
						}else{
							i = (app.scr_hensu[1700 + app.have_item_list[app.itemIdx]] & 255) + 100;
						}

						for (x = 0; x < 2; x++) {
							drawString_sub(app,
							               get_quest_setumei_chg(app, item_setumei_tbl[(i << 1) + x]),
							               480, 76 + (x * KEY_DIR_18) - 6, 9);
						}
					}
				}
				// selSys 1 and 2 ask for confirmation using table row KEY_DIR_21. Values of 3 or
				// more show the completion message with a full-screen tap area.
				if ((app.selSys != 0)) {
					fillRectRGB(0, 0, 960, 640, 2130706432, 0, 1);
					if ((app.selSys < 3)) {
						sel_window_draw(app, 8, 205, menu_sel_str_tbl[(KEY_DIR_21)], menu_sel_ans_str_tbl[(KEY_DIR_21)], 2, app.selAsk, 14, 0);
						__setColor(app, 16728878);
						drawString_sub(app, "（素材武器は合成してしまうと消えてしまいます。）", 480, 267, 9);
					}else {
						window_draw(app, 8, 205, 944, 230, 8, 5, 100);
						__setColor(app, 16777215);
						setShadowColor(app, 0);
						drawString_sub(app, "合成しました。", 480, 307, 9);
						draw_ptn(app, 214, 902, 355 + ((app.sysTim / 4) % 5));
						sys_key_req(14, -screen_ofx, -screen_ofy, screen_width, screen_height, 1, 2);
					}
				}
			}else {
				if ((app.selEqu == 2)) {
					ofx = 106;
					// The window is narrower here (x 106, width 747). wep_option_draw is called
					// with mode 2 rather than 1.
					window_draw(app, ofx, 61, 747, 86, 4, 4, 100);

					wep_name_draw(app, app.have_item_list[app.itemIdx], 480, KEY_DIR_2, 0, 9); //武器名
					if ((app.have_item_list[app.itemIdx] >= 150)) {
						kyozin = app.scr_hensu[1694 + (app.have_item_list[app.itemIdx] - 150)];
					}else {
						kyozin = ((app.scr_hensu[1700 + app.have_item_list[app.itemIdx]] >> 8) & 255);
					}
					wep_option_draw(app, ofx, 61, kyozin, 2);
					if ((app.menu_flick_jump_idx >= 0)) {
						page_window_draw(app, 480, 174, KEY_DIR_14, KEY_DIR_22, ((app.mnuMax + 8 - 1) / 8), (app.menu_flick_jump_idx / 8), 0, 960);
					}else {
						page_window_draw(app, 480, 174, KEY_DIR_14, KEY_DIR_22, ((app.mnuMax + 8 - 1) / 8), (app.menu_idx_start / 8), app.menu_pos_add_x, 960);
					}
					item_list_draw2(app, 86, ofy, mnu_w, mnu_h, mnu_d, bw, app.shop_item_list, item_nam_tbl, app.menu_idx_start, 8, app.mnuMax, 2, app.menu_csr, 0, KEY_DIR_2, 0, 14);
					if ((app.mnuMax > 8)) {
						//turn left
						draw_ptn_sub2(app, 254, 10 - ((app.sysTim / 4) % 4), 288, 100, 100, 0, 70, 100, 0, 0, 0, 0, 0, 0);
						sys_key_req(KEY_DIR_SC_UP, 10, 290, KEY_DIR_ANA_ALL, 60, 1, 2);
						//turn right
						draw_ptn_sub2(app, 255, 900 + ((app.sysTim / 4) % 4), 288, 100, 100, 0, 70, 100, 0, 0, 0, 0, 0, 0);
						sys_key_req(KEY_DIR_SC_DN, 895, 290, KEY_DIR_ANA_ALL, 60, 1, 2);
					}
				}else {
					window_draw(app, 6, 61, 948, 86, 4, 4, 100);
					if ((app.menu_flick_jump_idx >= 0)) {
						page_window_draw(app, 480, 174, KEY_DIR_14, KEY_DIR_22, ((app.have_item_list_max + 8 - 1) / 8), (app.menu_flick_jump_idx / 8), 0, 960);
					}else {
						page_window_draw(app, 480, 174, KEY_DIR_14, KEY_DIR_22, ((app.have_item_list_max + 8 - 1) / 8), (app.itemIdxSta / 8), app.menu_pos_add_x, 960);
					}
					item_list_draw2(app, ofx, ofy, mnu_w, mnu_h, mnu_d, bw, app.have_item_list, item_nam_tbl, app.itemIdxSta, 8, app.have_item_list_max, 2, app.itemIdx, 0, 14, 0, 14);
					if ((app.have_item_list_max > 8)) {
						//turn left
						draw_ptn_sub2(app, 254, 10 - ((app.sysTim / 4) % 4), 288, 100, 100, 0, 70, 100, 0, 0, 0, 0, 0, 0);
						sys_key_req(KEY_DIR_SC_UP, 10, 290, KEY_DIR_ANA_ALL, 60, 1, 2);
						//turn right
						draw_ptn_sub2(app, 255, 900 + ((app.sysTim / 4) % 4), 288, 100, 100, 0, 70, 100, 0, 0, 0, 0, 0, 0);
						sys_key_req(KEY_DIR_SC_DN, 895, 290, KEY_DIR_ANA_ALL, 60, 1, 2);
					}
				}
				__setColor(app, 16777215);
				if ((app.selEqu == 2)) {
					window_draw(app, 236, 569, 488, KEY_DIR_29, 4, 4, 100);
					drawString_sub(app, "素材を選択してください。", 480, 578, 9);
				}else {
					window_draw(app, 236, 569, 488, KEY_DIR_29, 4, 1, 100);
					drawString_sub(app, "ベースとなる武器を選択してください。", 480, 578, 9);
					if ((app.have_item_list_max > 0)) {
						__setColor(app, 16777215);
						if ((app.have_item_list[app.itemIdx] >= 150)) {
							i = app.scr_hensu[514 + (app.have_item_list[app.itemIdx] - 150)];
						}else {
							i = (app.scr_hensu[1700 + app.have_item_list[app.itemIdx]] & 255) + 100;
						}

						for (x = 0; x < 2; x++) {
							drawString_sub(app,
							               get_quest_setumei_chg(app, item_setumei_tbl[(i << 1) + x]),
							               480, 76 + (x * KEY_DIR_18) - 6, 9);
						}
					}
				}
				if ((app.selSys != 0)) {
					fillRectRGB(0, 0, 960, 640, 2130706432, 0, 1);
					// Question states 1, 2, 6, 7 and 11 redraw the header and base info after the
					// dim fill so they stay readable. All other values show a message box.
					if (((((app.selSys < 3) || (app.selSys == 6)) || (app.selSys == 7)) || (app.selSys == 11))) {
						window_draw(app, 6, 8, 948, KEY_DIR_27, 4, 1, 100);
						window_draw(app, 106, 61, 747, 86, 4, 4, 100);

						__setColor(app, 16777215);
						wep_name_draw(app, app.have_item_list[app.itemIdx], 480, KEY_DIR_2, 0, 9);
						if ((app.have_item_list[app.itemIdx] >= 150)) {
							kyozin = app.scr_hensu[1694 + (app.have_item_list[app.itemIdx] - 150)];
						}else {
							kyozin = ((app.scr_hensu[1700 + app.have_item_list[app.itemIdx]] >> 8) & 255);
						}
						wep_option_draw(app, 106, 61, kyozin, 2);
						// A shop entry of 9999 marks the delete choice. selSys 6 draws its list
						// through sel_window_draw_sub with selPos and selItm; other states ask
						// using table row KEY_DIR_23 and answer row 61.
						if ((app.shop_item_list[app.menu_csr] == 9999)) {
							if ((app.selSys == 6)) {
								sel_window_draw_sub(app, 8, 205, menu_sel_str_tbl[(KEY_DIR_MENU)], menu_sel_ans_str_tbl[(KEY_DIR_MENU)], null, app.selPos, app.selItm, 14, 0, 1, 0);
							}else {
								sel_window_draw(app, 8, 205, menu_sel_str_tbl[(KEY_DIR_23)], menu_sel_ans_str_tbl[(61)], 3, app.selAsk, 14, 0);
							}
							__setColor(app, 16728878);
							drawString_sub(app, "（効果の削除を行うと、やり直す事はできません。）", 480, 267, 9);
							__setColor(app, 16777215);
						}else {
							// selSys 11 asks using row KEY_DIR_22 with selItm. The other question
							// states use rows 62 and 61 with selAsk.
							if ((app.selSys == 11)) {
								sel_window_draw(app, 8, 205, menu_sel_str_tbl[(KEY_DIR_22)], menu_sel_ans_str_tbl[(KEY_DIR_22)], 2, app.selItm, 14, 0);
							}else {
								sel_window_draw(app, 8, 205, menu_sel_str_tbl[(62)], menu_sel_ans_str_tbl[(61)], 3, app.selAsk, 14, 0);
							}
							__setColor(app, 16728878);
							drawString_sub(app, "（効果の追加を行うと、使用したアイテムが消えてしまいます。）", 480, 267, 9);
							__setColor(app, 16777215);
							if ((app.shop_item_list[app.menu_csr] >= 150)) {
								kyozin = app.scr_hensu[1694 + (app.shop_item_list[app.menu_csr] - 150)];
							}else {
								kyozin = ((app.scr_hensu[1700 + app.shop_item_list[app.menu_csr]] >> 8) & 255);
							}
						}
					}else {
						window_draw(app, 8, 205, 944, 230, 8, 5, 100);
						// Codes 4, 5/8, 9 and 10 each have their own message. Any other code is
						// treated as success.
						if ((app.selSys == 4)) {
							__setColor(app, 16777215);
							setShadowColor(app, 0);
							drawString_sub(app, "空きスロットがありません。", 480, 307, 9);
						}else if(((app.selSys == 5) || (app.selSys == 8))) {
							__setColor(app, 16777215);
							setShadowColor(app, 0);
							drawString_sub(app, "削除するスロットがありません。", 480, 307, 9);
						}else if((app.selSys == 9)) {
							__setColor(app, 16777215);
							setShadowColor(app, 0);
							drawString_sub(app, "これ以上レベルアップできません。", 480, 307, 9);
						}else if((app.selSys == 10)) {
							__setColor(app, 16777215);
							setShadowColor(app, 0);
							drawString_sub(app, "属性が違うので設定できません。", 480, 307, 9);
						}else {
							__setColor(app, 16777215);
							setShadowColor(app, 0);
							// The success text depends on whether the cursor entry was the 9999
							// delete choice.
							if ((app.shop_item_list[app.menu_csr] == 9999)) {
								drawString_sub(app, "削除しました。", 480, 307, 9);
							}else {
								drawString_sub(app, "設定しました。", 480, 307, 9);
							}
						}
						// As in the other result boxes, a moving prompt and a full-screen touch
						// area with id 14 close the message.
						draw_ptn(app, 214, 902, 355 + ((app.sysTim / 4) % 5));
						sys_key_req(14, -screen_ofx, -screen_ofy, screen_width, screen_height, 1, 2);
					}
				}
			}
		}
	}
}
