/*
 * Runs three field menus: the quest log, the record screen and the setup of the skill menu. It
 * also holds the text substitution that their descriptions use. Each menu registers a
 * ctrl/draw/ret trio with add_menu. Init fills shared state in app (the item list, indices and
 * genCnt), ctrl moves itemIdxSta or selGrp through the shared flick helpers, and draw reads those
 * same fields every frame. While menu_pos_add_x is non-zero, draw renders two pages side by side.
 * genCnt is reused: the quest log counts open quests in it, and the record screen stores the chest
 * total there.
 */
using UnityEngine;
using System;

public partial class gameSystem
{
	private int[][]	map_item_max_tbl						= System.Linq.Enumerable.ToArray(System.Linq.Enumerable.Select(System.Linq.Enumerable.Range(0, 21), i => i == 20 ? new int[] {1} : new int[0]));	// placeholder: one chest in area 20 place 0 (the map script's); no chests elsewhere
	private string[][]	quest_setumei_tbl					= {new string[] {"このクエストの説明は未作成です。"}, new string[] {"このクエストの説明は未作成です。"}};	// placeholder: quests 0 and 1 (the map script's), their lines unknown
	private string[]	rireki_str_tbl						= {"歩いた歩数", "倒した敵の数", "記録３", "スキルを使った回数", "記録５", "与えたダメージ", "受けたダメージ", "最大コンボ", "オーバーキル", "使ったゴールド", "使ったメダル", "記録１２", "強化した回数", "転生させた回数", "収穫した回数", "開けた宝箱"};	// placeholder: the names of the 16 records (menu_rireki_draw's rireki_ctrl_tbl), guessed from what adds to each counter; 記録３, ５ and １２ (counters 1085, 1075, 1049) have no writer
	/// <summary>
	/// Read in pairs as {scr_hensu index, amount}. menu_rireki_init subtracts the amount from the
	/// chest total while that variable is 0. An empty array subtracts nothing.
	/// </summary>
	private int[]	takara_sousuu_minus_chk				= {};
	//menu_quest_draw=================
	private void menu_quest_draw(GameLib app)
	{
		int i, j, nokori_kazu, num, x, y;
		int cnt_max = 1;	// 描画の回数
		int sign = 1;	// 移動方向

		int x_sta = KEY_DIR_10;
		int y_sta = 65 * 2;
		int mode = app.show_quest;	// 0:現在のクエスト、1:過去のクエスト

		x = x_sta;
		y = y_sta;

		// The window frame is drawn before the page indicator and the text, so those layer on top
		// of it.
		window_draw(app, x_sta, y_sta, 458 * 2, 205 * 2, 4, 1, 100);

		// In the current log, the page indicator groups quests in tens: 23 quests give (23 + 9) /
		// 10 = 3 dots, and entry 14 lights dot 1.
		if (mode == 0) {
			if (app.menu_flick_jump_idx >= 0) {
				page_window_draw(app, 480, 47 * 2, 14 * 2, KEY_DIR_22, (app.have_item_list_max + 10 - 1) / 10, app.menu_flick_jump_idx / 10, 0, 960);
			}
			else {
				int adx = 0;
				// The indicator slides only when the move crosses a block of ten. Moving with a
				// negative offset from entries 9 or 19, or with a positive offset from entries 0
				// or 10, passes the offset on. Any other move keeps adx at 0, so the dots stay
				// still.
				if (app.menu_pos_add_x < 0 && (app.itemIdxSta + 1) % 10 == 0) adx = app.menu_pos_add_x;
				else if (app.menu_pos_add_x > 0 && app.itemIdxSta % 10 == 0) adx = app.menu_pos_add_x;
				page_window_draw(app, 480, 47 * 2, 14 * 2, KEY_DIR_22, (app.have_item_list_max + 10 - 1) / 10, app.itemIdxSta / 10, adx, 960);
			}
			__setColor(app, 0xffffff);

			// Shows the one-based position over the total, e.g. "3／12".
			draw_kazu_str_sub(app, app.itemIdxSta + 1, 1, 776, 47 * 2, 1, 8, KEY_DIR_6);
			drawString_sub(app, "／", 400 * 2, 47 * 2, 8);
			draw_kazu_str_sub(app, app.have_item_list_max, 1, 432 * 2, 47 * 2, 1, 8, KEY_DIR_6);
		}
		else {
			//過去なので共通のアロー引数は変わる
			if (app.menu_flick_jump_idx >= 0) {
				// In the past log each quest is its own dot, so the raw index and the offset go
				// straight to the indicator.
				page_window_draw(app, 480, 47 * 2, 14 * 2, KEY_DIR_22, app.have_item_list_max, app.menu_flick_jump_idx, 0, 960);
			}
			else {
				page_window_draw(app, 480, 47 * 2, 14 * 2, KEY_DIR_22, app.have_item_list_max, app.itemIdxSta, app.menu_pos_add_x, 960);
			}
		}
		if (app.have_item_list_max > 0) {
			// During a slide, drawing is redirected to the zoomed layer with clipping off. x and y
			// are rebased to that layer's origin, and cnt_max = 2 draws the current page and its
			// neighbour. The block at 161 must undo this redirection.
			if (app.menu_pos_add_x != 0) {//フリック中
				req_flush(1);
				g2d_req_init(layer_zoom[cam_layer], 0 + screen_ofx, y_sta - screen_ofy, 480 * 2, 205 * 2, 480, 205);
				clip_enable_flg = false;
				x -= 0 + screen_ofx;
				y -= (y_sta ) + screen_ofy;
				cnt_max = 2;
			}
			num = app.itemIdxSta;
			int quest_no = app.have_item_list[num];
			for (i = 0; i < cnt_max; i++) {//フリック中に2枚描画

				int x_2 = x + app.menu_pos_add_x;

				// A positive offset means the neighbour is the previous quest, drawn 960 to the
				// left. Otherwise it is the next quest, drawn 960 to the right. A page jump
				// instead shows the target index as the second page.
				if (i != 0 && app.menu_pos_add_x > 0) sign = -1;

				// ページジャンプ中なら num の値固定
				if (app.menu_flick_jump_idx >= 0 && i > 0) num = app.menu_flick_jump_idx;
				// それ以外は num を編集する
				else num += i * sign;

				x_2 += 480*2 * (i * sign);

				quest_no = app.have_item_list[num];

				__setColor(app, 0xffb000);
				setShadowColor(app, 0);
				string str;
				if (mode == 0) {
					// Quests are numbered by their position in quest_narabi_tbl, not by quest_no:
					// position 4 prints as メインクエスト5.
					nokori_kazu = Array.IndexOf(quest_narabi_tbl, (short)quest_no);
					str = string.Format("メインクエスト{0}", get_str_large_num(app, nokori_kazu + 1, 2));
					drawString_sub(app, str, x_2 + (228*2), y + KEY_DIR_4, 9);
				}
				else {
					nokori_kazu = Array.IndexOf(quest_narabi_tbl, (short)quest_no);
					// Past quests count from position 89 onward: position 95 prints as クエスト7.
					str = string.Format("クエスト{0}", get_str_large_num(app, nokori_kazu + 1 - 89, 2));
					drawString_sub(app, str, x_2 + (228*2), y + KEY_DIR_4, 9);
				}
				// A quest whose flag is 0 shows only its numbered heading. Its name, status and
				// text are skipped for that page.
				if (app.scr_flg[400 + quest_no] == 0) continue;

				__setColor(app, 0xffffff);
				drawString_sub(app, get_pname_chg(app, quest_name_tbl[quest_no]), x_2 + (228*2), y + KEY_DIR_4 + KEY_DIR_16 + KEY_DIR_1, 9);
				if (mode == 1) {
					// Flag value 2 marks a solved quest and 3 one that can be accepted again.
					// Value 1 is the open state that genCnt and the search button count.
					if (app.scr_flg[400 + quest_no] == 2) {
						__setColor(app, 0xff432e); //red
						setShadowColor(app, 0);
						drawString_sub(app, "解決済み", x_2 + KEY_DIR_24 + KEY_DIR_SHARP, y + KEY_DIR_SC_DN, 9);
						__setColor(app, 0xffffff); //white
					}
					else if (app.scr_flg[400 + quest_no] == 3) {
						__setColor(app, 0x00ff00);
						setShadowColor(app, 0);
						drawString_sub(app, "再受付可能", x_2 + KEY_DIR_24 + KEY_DIR_SHARP, y + KEY_DIR_SC_DN, 9);
						__setColor(app, 0xffffff);
					}
				}

				__setColor(app, 0xffffff);
				if (mode == 0) {

					// The current log prints every description line, one KEY_DIR_16 row apart.
					int line_cnt = quest_setumei_tbl[quest_no].Length;
					for (j = 0; j < line_cnt; j++) {
						drawString_sub(app, get_quest_setumei_chg(app, quest_setumei_tbl[quest_no][j]), x_2 + (228*2), y + 79 + KEY_DIR_16 + j*KEY_DIR_16, 9);
					}

				}
				else {
					if (quest_setumei_tbl[quest_no].Length >= 2) {
						__setColor(app, 0xffff00);
						drawString_sub(app, "■依頼主", x_2 + (228*2) - 100, y + 79 + KEY_DIR_16, 9);//依頼主座標
						__setColor(app, 0x00ffff);
						drawString_sub(app, "■場所", x_2 + (228*2) + 100, y + 79 + KEY_DIR_16, 9);//場所座標
						__setColor(app, 0xffffff);
						drawString_sub(app, get_pname_chg(app, quest_setumei_tbl[quest_no][0]), x_2 + (228*2) - 100, y + 79 + 60, 9);//依頼主
						drawString_sub(app, quest_setumei_tbl[quest_no][1], x_2 + (228*2) + 100, y + 79 + 60, 9);//場所
					}

					//内容部の描画
					if (quest_setumei_tbl[quest_no].Length >= 5) {
						for (j = 0; j < 3; j++) {
							drawString_sub(app, get_quest_setumei_chg(app, quest_setumei_tbl[quest_no][j + 2]), x_2 + (228*2), y + 96 + KEY_DIR_16*(3 + j), 9);
						}
					}
					//報酬の見出し
					__setColor(app, 0xffb000);
					drawString_sub(app, "報酬", x_2 + (228*2), y + 322 - 60 + KEY_DIR_16 - 10, 9);

					//報酬の説明
					if (quest_setumei_tbl[quest_no].Length >= 8) {
						__setColor(app, 0xffffff);
						for (j = 0; j < 2; j++) {
							drawString_sub(app, get_quest_setumei_chg(app, quest_setumei_tbl[quest_no][5 + j]), x_2 + (228*2), y + 322 - 10 + KEY_DIR_16 * j, 9);
						}
					}
				}

				//討伐の描画
				__setColor(app, 0xffffff);
				// Each sub_quest_mon_cnt row is read as {quest, activation flag, target count,
				// progress flag}. The first row for this quest whose activation flag is set prints
				// target minus progress: a target of 10 with progress 3 shows 7.
				for (j = 0; j < sub_quest_mon_cnt.GetLength(0); j++) {
					if ((quest_no == sub_quest_mon_cnt[j, 0]) && app.scr_flg[sub_quest_mon_cnt[j, 1]] > 0) {
						int syutudo_kazu = sub_quest_mon_cnt[j, 2];
						int que = app.scr_flg[sub_quest_mon_cnt[j, 3]];
						str = string.Format("残り討伐数：{0}", get_str_large_num(app, syutudo_kazu - que, 1));
						drawString_sub(app, str, x_2 + (228*2), y + 100 + 270, 1);
						break;
					}
				}
			}
			// This restores the normal layer and clipping after the slide drawing that began at
			// 53.
			if (app.menu_pos_add_x != 0) {//フリック中
				req_flush(1);
				g2d_req_init(layer_zoom[cam_layer]);
				clip_enable_flg = true;
			}
			if (app.have_item_list_max > 1) {	// 個数が２個以上のとき

				drag_area_set(0, -screen_ofx, (-screen_ofy), screen_width, screen_height, 0, 0, 0, 0, 0, 0, 0, 0);

				__setColor(app, 0xffffff);
				setShadowColor(app, 0);
				x = KEY_DIR_2;
				y = 0;
				// When the option at sys_save[KEY_DIR_17] is set and selOptSta is on, bit 14 is
				// ORed into the window style, y becomes 4 and the text turns yellow.
				if (app.sys_save[KEY_DIR_17] != 0 && app.selOptSta != 0) {
					x |= 1 << 14;
					y = 4;
					__setColor(app, 0xffff00);
				}

				if (app.menu_pos_add_x == 0) {
					// The current log offers the jump only when it is not already on the newest
					// (last) entry.
					if (mode == 0 && app.itemIdx != app.have_item_list_max - 1) {//最新を表示していない時
						window_draw(app, 640, KEY_DIR_1, 300, 60, x, y, 100);
						drawString_sub(app, "進行中検索", 790, KEY_DIR_19, 9);
						sys_key_req(14, 640, KEY_DIR_1, 300, 60, 1, 2);
					}
					else if (mode == 1 && (app.genCnt >= 2 || (app.genCnt == 1 && app.scr_flg[400 + quest_no] != 1))) {//過去を表示中
						window_draw(app, 640, KEY_DIR_1, 300, 60, x, y, 100);
						drawString_sub(app, "進行中のサブクエスト", 790, KEY_DIR_19, 9);
						sys_key_req(14, 640, KEY_DIR_1, 300, 60, 1, 2);
					}
				}
			}
			if (app.have_item_list_max > 1 && app.selOptSta != 0) {	// 個数が２個以上のとき
				// sysTim / 4 % 4 steps 0–3, so the left arrow bobs leftward and the right arrow
				// rightward. Their touch areas are registered as the scroll keys.
				draw_ptn_sub2(app, 254, 10 - app.sysTim / 4 % 4, 288, 100, 100, 0, 70, 100, 0, 0, 0, 0, 0, 0);
				sys_key_req(KEY_DIR_SC_UP, 10, 290, KEY_DIR_ANA_ALL, 60, 1, 2);
				draw_ptn_sub2(app, 255, 900 + app.sysTim / 4 % 4, 288, 100, 100, 0, 70, 100, 0, 0, 0, 0, 0, 0);
				sys_key_req(KEY_DIR_SC_DN, 895, 290, KEY_DIR_ANA_ALL, 60, 1, 2);
			}
		}
		else {
			//存在しない場合の表示
			__setColor(app, 0xffffff);
			drawStringCenter("受注しているクエストがありません。", 480, y + 79 + KEY_ALL_WORK_IDX);
		}
	}

	//menu_quest_ret=================
	private void menu_quest_ret(GameLib app)
	{
		// Clears the quest menu's flags and genCnt before closing, so a stale open-quest count is
		// not left behind.
		app.sftKeyChg = 3;
		app.sftKeyChg2 = 0;
		app.sub_cock_draw_cancel_flg = 0;
		app.genCnt = 0;

		app.menu_title = "クエスト";
		kill_menu();
	}

	//menu_memo_init=================
	// Field menu slot 3: the quest log, one quest a page, drawn by menu_quest_draw from the list
	// set_quest_list makes for show_quest (0 current, 1 past).
	private void menu_memo_init(GameLib app)
	{
		app.show_quest = app.selSys;
		app.sftKeyChg = 3;
		app.sftKeyChg2 = 0;
		app.selOptSta = 1;
		app.sub_cock_draw_cancel_flg = 1;
		// The list is built before add_menu, because menu_quest_draw indexes have_item_list from
		// itemIdxSta on its first frame.
		menu_memo_list_set(app);
		app.menu_title = "クエスト";
		add_menu(menu_memo_ctrl, menu_quest_draw, menu_memo_ret);
	}

	// The quest list of show_quest from its first page; genCnt counts the quests still open,
	// which menu_quest_draw shows the search button by.
	private void menu_memo_list_set(GameLib app)
	{
		set_quest_list(app, app.show_quest);
		app.itemIdx = 0;
		app.itemIdxSta = 0;
		app.genCnt = 0;
		for (int i = 0; i < app.have_item_list_max; i++)
		{
			// For example, with flags 2, 1, 3 and 1 for the listed quests, genCnt becomes 2.
			if (app.scr_flg[400 + app.have_item_list[i]] == 1) app.genCnt++;
		}
		menu_flick_init(app);
		page_window_touch_init(app);
	}

	//menu_memo_ctrl=================
	// Left and right (and the turn keys) slide to the next page, up and down switch between the
	// current and the past log, and key 14 jumps to the newest quest (current) or the next one
	// still open (past).
	private void menu_memo_ctrl(GameLib app)
	{
		int i, ret;
		int max = app.have_item_list_max;
		int idx = app.itemIdxSta;

		// All input waits while a dialog is open.
		if (app.dialogFlg != 0) return;
		// Bits 0 and 3 flip between the current and past logs, but only when no slide is in
		// progress. The rebuild returns to the first entry.
		if ((app.joyTrg & 9L) != 0L && app.menu_pos_add_x == 0)
		{
			snd_req_sub(app, KEY_DIR_8, 1);
			app.show_quest ^= 1;
			menu_memo_list_set(app);
			return;
		}
		// An empty list accepts only the log toggle above.
		if (max <= 0) return;
		// Results 2 and 3 wrap a slide past the ends, to entry 0 or to the last entry.
		ret = menu_flick_chk(app, app.itemIdxSta, max - 1);
		if (ret == 2)
		{
			menu_flick_set(app, 0, app.itemIdxSta, 1, 1);
		}
		else if (ret == 3)
		{
			menu_flick_set(app, max - 1, app.itemIdxSta, 1, 1);
		}
		else if (ret == 0)
		{
			// Key 14 triggers only when none of the held buttons in mask 1225 are down, so it is
			// not mistaken for a direction press.
			if ((app.joyCnt & 1225L) == 0L && (app.joyTrg & 0x4000L) != 0L)
			{
				snd_req_sub(app, KEY_DIR_9, 1);
				if (app.show_quest == 0)
				{
					idx = max - 1;
				}
				else
				{
					// Searches forward circularly and skips the current entry. With 5 quests,
					// current 3 and quest 1 open, it checks 4, 0, then 1 and lands on 1. If
					// nothing is open, idx stays on the current entry.
					for (i = 1; i < max; i++)
					{
						if (app.scr_flg[400 + app.have_item_list[(app.itemIdxSta + i) % max]] == 1)
						{
							idx = (app.itemIdxSta + i) % max;
							break;
						}
					}
				}
				app.itemIdx = app.itemIdxSta = idx;
			}
			else
			{
				item_csr_ctrl3(app, 1, max, 1, ref app.itemIdx, ref app.itemIdxSta);
			}
		}
		// When a slide finishes, a pending page jump becomes the new index and is cleared. The
		// index is clamped to the last entry, and itemIdx is synced to it.
		ret = menu_flick_ctrl(app, ref app.itemIdxSta, 1);
		if (ret != 0)
		{
			if (app.menu_flick_jump_idx >= 0)
			{
				app.itemIdxSta = app.menu_flick_jump_idx;
				app.menu_flick_jump_idx = -1;
				app.menu_flick_jump_csr = -1;
			}
			if (app.itemIdxSta >= max)
			{
				app.itemIdxSta = max - 1;
			}
			app.itemIdx = app.itemIdxSta;
		}
	}

	//menu_memo_ret=================
	private void menu_memo_ret(GameLib app)
	{
		app.sftKeyChg2 = 0;
		app.sub_cock_draw_cancel_flg = 0;
		app.menu_title = "MENU";
		// Restores the main menu selector on the entry it was opened from (selMnu).
		sel_ctrl_sub_init(app, 2, app.selMnu, KEY_DIR_SC_UP, 6, 1);
		kill_menu();
	}

	//menu_rireki_init=================
	private void menu_rireki_init(GameLib app)
	{
		int i, j;

		app.menu_title = "レコード";
		app.sub_cock_draw_cancel_flg = 1;
		app.selGrp = 0;
		app.genCnt = 0;
		// Only positive entries are summed. With the table above, the total is 1.
		for (i = 0; i < map_item_max_tbl.Length; i++) {
			for (j = 0; j < map_item_max_tbl[i].Length; j++) {
				if (map_item_max_tbl[i][j] > 0) {
					app.genCnt += map_item_max_tbl[i][j];
				}
			}
		}
		// genCnt here is the denominator shown beside the chest record (variable 1105).
		// menu_rireki_ret zeroes it.
		for (i = 0; i < takara_sousuu_minus_chk.Length / 2; i++) {
			if (app.scr_hensu[takara_sousuu_minus_chk[i * 2]] == 0) {
				app.genCnt -= takara_sousuu_minus_chk[i * 2 + 1];
			}
		}
		menu_flick_init(app);
		page_window_touch_init(app);
		add_menu(menu_rireki_ctrl, menu_rireki_draw, menu_rireki_ret);
		gpg_key_init(app);
	}

	//menu_rireki_ctrl=================
	private void menu_rireki_ctrl(GameLib app)
	{

		int p;

		// フリック
		p = menu_flick_chk(app, app.selGrp, 1);
		if (p == 0)	// フリック中以外
		{
			// A tap returns the page number plus one. Tapping the other page slides to it, and
			// tapping the current page only resets touch tracking.
			p = page_window_touch_ctrl(app, 480, KEY_DIR_29, 14 * 2, 18 * 2, 2, app.selGrp);
			if (p > 0) {
				if (p - 1 != app.selGrp) {
					snd_req_sub(app, KEY_DIR_9, 1);
					menu_flick_set(app, p - 1, app.selGrp, 1, 0);
				}
				else page_window_touch_init(app);
			}
		}
		else if (p == 2) {
			menu_flick_set(app, 0, app.selGrp, 1, 1);
		}
		else if (p == 3) {
			menu_flick_set(app, 1, app.selGrp, 1, 1);
		}

		//**********キー入力**********
		if (p == 0) {
			if ((app.joyCnt & (1L << 7)) != 0 || (app.joyTrg & _KEY_DIR_SC_UP) != 0) {
				//上左キー
				snd_req_sub(app, KEY_DIR_8, 1);
				// From page 1 a slide toward page 0 starts with speed 1. On page 0 the same key
				// wraps to page 1.
				if (app.selGrp > 0) {
					app.menu_pos_add_x = 0;
					app.menu_pos_spd_x = 1;
				}
				else menu_flick_set(app, 1, app.selGrp, 1, 1);
			}
			else if ((app.joyCnt & (1L << 6)) != 0 || (app.joyTrg & _KEY_DIR_SC_DN) != 0) {
				//右下キー
				snd_req_sub(app, KEY_DIR_8, 1);
				// From page 0 a slide to page 1 starts with speed -1. On page 1 the same key wraps
				// to page 0.
				if (app.selGrp < 1) {
					app.menu_pos_add_x = 0;
					app.menu_pos_spd_x = -1;
				}
				else menu_flick_set(app, 0, app.selGrp, 1, 1);
			}
			else gpg_key_ctrl(app);
		}
		p = menu_flick_ctrl(app, ref app.selGrp, 1);
		if (p != 0 && app.menu_flick_jump_idx >= 0){
			app.selGrp = app.menu_flick_jump_idx;
			app.menu_flick_jump_idx = -1;
		}

	}

	//menu_rireki_draw=================
	private void menu_rireki_draw(GameLib app)
	{
		int i, max;
		int str_max = rireki_str_tbl.Length;
		int x, y;
		int cnt_max = 1;// フリック時合計描画回数
		int cnt;
		int seppa;	// 分岐
		int sign = 1;	// 方向
		long data;
		// Rows match rireki_str_tbl by index and read {scr_hensu index, read mode}. Mode 0 reads
		// the raw value, 1 uses sint_get, and any other value uses sint_get2 over three
		// consecutive slots. Both tables must keep the same length.
		int[][] rireki_ctrl_tbl =
		{
			new int[] {1097,1,0},
			new int[] {1099,1,0},
			new int[] {1085,1,0},
			new int[] {1101,1,0},
			new int[] {1075,1,0},
			new int[] {1103,1,0},
			new int[] {1010,1,0},
			new int[] {1012,0,0},
			new int[] {1009,0,0},
			new int[] {1005,1,0},	//10
			new int[] {1007,1,0},
			new int[] {1049,0,0},
			new int[] {1048,0,0},
			new int[] {1057,0,0},
			new int[] {1037,0,0},
			new int[] {1105,0,0},
		};
		if (app.menu_flick_jump_idx >= 0) {
			page_window_draw(app, 480, KEY_DIR_29, 14 * 2, KEY_DIR_22, 2, app.menu_flick_jump_idx, 0, 960);
		}
		else {
			page_window_draw(app, 480, KEY_DIR_29, 14 * 2, KEY_DIR_22, 2, app.selGrp, app.menu_pos_add_x, 960);
		}
		window_draw(app, 6, 84, (945 + 3), 460, 4, 1, 100);

		x = y = 0;

		int px = x;
		int py = y;
		drag_area_set(0, -screen_ofx, (-screen_ofy), screen_width, screen_height, 0, 0, 0, 0, 0, 0, 0, 0);

		if (app.menu_pos_add_x != 0) {		//フリック中
			req_flush(1);
			g2d_req_init(layer_zoom[cam_layer], x + screen_ofx, py - screen_ofy, 960, 640, 480 , 320);
			clip_enable_flg = false;
			x -= 0 + screen_ofx;
			y -= 0 + screen_ofy;
			cnt_max = 2;
		}

		int ppos = app.selGrp;
		for (cnt = 0; cnt < cnt_max; cnt++) {//2枚描画
			px = x + app.menu_pos_add_x;
			if (cnt != 0 && app.menu_pos_add_x > 0) sign = -1;

			// ページジャンプ中なら ppos の値固定
			if (app.menu_flick_jump_idx >= 0 && cnt > 0) ppos = app.menu_flick_jump_idx;
			// それ以外は ppos を編集する
			else ppos += cnt * sign;

			px += 960 * (cnt * sign);
			py = y;

			// Page 0 lists rows 0–10 and page 1 the remaining rows. With 16 names, page 1 shows
			// rows 11–15.
			if (ppos == 0) {
				seppa = 0;
				max = 11;
			}
			else {
				seppa = 11;
				max = str_max - 11;
			}
			__setColor(app, 0xffffff);
			for (i = 0; i < max; i++) {
				_drawString(get_quest_setumei_chg(app, rireki_str_tbl[seppa + i]), px + 156, (py + 110 + i * KEY_DIR_24));
				if (rireki_ctrl_tbl[seppa + i][1] == 0) {
					data = app.scr_hensu[rireki_ctrl_tbl[seppa+i][0]];
				}
				else if (rireki_ctrl_tbl[seppa + i][1] == 1) {
					data = sint_get(app, app.scr_hensu, rireki_ctrl_tbl[seppa + i][0]);
				}
				else {
					data = sint_get2(app, app.scr_hensu, rireki_ctrl_tbl[seppa + i][0], rireki_ctrl_tbl[seppa + i][0] + 1, rireki_ctrl_tbl[seppa + i][0] + 2);
				}
				// The chest record is shown as opened over the total from menu_rireki_init, e.g.
				// "0／1".
				if (rireki_ctrl_tbl[seppa + i][0] == 1105) {
					draw_kazu_str_sub(app, data, 1, px + 787 - USER_KEY_BUTTON_MAX - 8, py + 113 + i * KEY_DIR_24, 1, 8, KEY_DIR_2);
					drawString_sub(app, "／", px + 787 - KEY_DIR_SHARP - 4, py + 113 + i * KEY_DIR_24, 8);
					draw_kazu_str_sub(app, app.genCnt, 1, px + 787, py + 113 + i * KEY_DIR_24, 1, 8, KEY_DIR_2);
				}
				else {
					draw_kazu_str_sub(app, data, 1, px + 787, py + 113 + i * KEY_DIR_24, 1, 8, KEY_DIR_2);
				}
			}
		}
		if (app.menu_pos_add_x != 0) {		//フリック中
			req_flush(1);
			g2d_req_init(layer_zoom[cam_layer]);
			clip_enable_flg = true;
		}
		draw_ptn_sub2(app, 254, 10 - app.sysTim / 4 % 4, 288, 100, 100, 0, 70, 100, 0, 0, 0, 0, 0, 0);
		sys_key_req(KEY_DIR_SC_UP, 10, 290, KEY_DIR_ANA_ALL, 60, 1, 2);
		draw_ptn_sub2(app, 255, 900 + app.sysTim / 4 % 4, 288, 100, 100, 0, 70, 100, 0, 0, 0, 0, 0, 0);
		sys_key_req(KEY_DIR_SC_DN, 895, 290, KEY_DIR_ANA_ALL, 60, 1, 2);

		// The key guide is hidden while the pages slide.
		if (app.menu_pos_add_x == 0) {
			gpg_key_draw(app);
		}
	}

	//menu_rireki_ret=================
	private void menu_rireki_ret(GameLib app)
	{
		app.sub_cock_draw_cancel_flg = 0;
		app.genCnt = 0;

		app.menu_title = "SYSTEM";
		// Returns to the SYSTEM menu with entry 8 selected.
		app.selMnu = 8;
		kill_menu();
	}

	//menu_skill_init=================
	private void menu_skill_init(GameLib app)
	{
		int zoku;
		app.sftKeyChg = 3;
		app.sftKeyChg2 = 0;
		app.show_chr_sel = 1;
		app.show_chr = 0;
		int cock_no = app.show_chr;

		// The attribute is read from scr_hensu[269 + character]. With show_chr fixed at 0, that is
		// scr_hensu[269].
		zoku = app.scr_hensu[269 + cock_no];

		app.selPos = 0;
		app.selGrp = 0;
		app.selSys = 0;
		app.itemIdx = 0;
		app.itemIdxSta = 0;
		app.selSubMnu = 0;
		app.sftKeyChg2 = 0;

		// Preset to 1 before use_skill_list_set, so the selSys choice below only sees a larger
		// value if the list setup raises it.
		app.use_zoku_max = 1;
		use_skill_list_set(app, 0, zoku, 0);

		app.menu_title = "魔法";

		menu_flick_init(app);
		page_window_touch_init(app);
		// With one attribute the cursor starts at 2, and with several at 0. Any listed skill
		// overrides either choice with 1.
		if (app.use_zoku_max > 1) app.selSys = 0;
		else app.selSys = 2;

		if (app.have_item_list_max > 0) app.selSys = 1;

		sel_ctrl_init(app, 1, app.selGrp, app.use_zoku_max);
		add_menu(menu_skill_ctrl, menu_skill_draw, menu_skill_ret);
	}

	/// <summary>
	/// Item and quest descriptions take the name code of get_pname_chg and the number codes of
	/// script messages: *Q…* (full-width digits) and *q…* (plain) show scr_flg (array digit 0) or
	/// scr_hensu[idx] plus an offset digit, e.g. "*Qx11x42x*" shows scr_hensu[42] + 1.
	/// </summary>
	private string get_quest_setumei_chg(GameLib app, string str)
	{
		str = get_pname_chg(app, str);
		int s, e;
		// "*Q" codes are replaced before "*q" ones. Each pass replaces the first code found, and
		// an unclosed code stops the loop, leaving the rest of the text as is.
		while ((s = str.IndexOf("*Q")) >= 0 || (s = str.IndexOf("*q")) >= 0)
		{
			e = str.IndexOf('*', s + 2);
			if (e < 0)
			{
				break;
			}
			string code = str.Substring(s, e - s);
			string val;
			try
			{
				// The index is the text from position 6 up to the last character before the
				// closing asterisk. Position 3 picks the array and position 4 the offset digit.
				int g = int.Parse(code.Substring(6, code.Length - 7));
				int v = ((code[3] == '0') ? app.scr_flg[g] : app.scr_hensu[g]) + (code[4] - '0');
				val = (code[1] == 'Q') ? get_str_large_num(app, v, 1) : v.ToString();
			}
			catch (Exception)
			{
				// A code that fails to parse, or whose index is out of range, is replaced with
				// nothing.
				val = string.Empty;
			}
			str = str.Substring(0, s) + val + str.Substring(e + 1);
		}
		return str;
	}
}
