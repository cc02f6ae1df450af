/*
 * Sets up, restores and presents game state, and runs the per-frame screen dispatchers.
 * game_data_init builds a new game by zeroing the 2000 script flags and 6000 script variables and
 * filling per-character columns. load_set prepares a loaded game and copies scr_flg/scr_hensu into
 * the mem_ arrays, which clear_save_make later copies back. save_item_make reads five save records
 * into sav_tmp_dat summaries that save_item_draw renders. dialog stores a message on one call and
 * draws it on later "rewrite" calls. game_end_chk acts on the transition code in scr_hensu[6], and
 * msg_game_ctrl runs a setup-then-update machine on scr_hensu[276] and [277], both by changing
 * gamPha.
 */
using UnityEngine;

public partial class gameSystem {
	private string[]	chr_name_tbl							= {"ア", "イ", "ウ", "エ", "オ"};	// placeholder: default names unknown
	private short[][]	ini_ply_data							= {new short[]{1, -1, -1, -1, -1, -1, -1, -1, 1, 2, 3, -1, -1, -1, -1, -1, -1}, new short[]{1, -1, -1, -1, -1, -1, -1, -1, -1, -1, -1, -1, -1, -1, -1, -1, -1}, new short[]{1, -1, -1, -1, -1, -1, -1, -1, -1, -1, -1, -1, -1, -1, -1, -1, -1}, new short[]{1, -1, -1, -1, -1, -1, -1, -1, -1, -1, -1, -1, -1, -1, -1, -1, -1}, new short[]{1, -1, -1, -1, -1, -1, -1, -1, -1, -1, -1, -1, -1, -1, -1, -1, -1}, new short[]{1, -1, -1, -1, -1, -1, -1, -1, -1, -1, -1, -1, -1, -1, -1, -1, -1}, new short[]{1, -1, -1, -1, -1, -1, -1, -1, -1, -1, -1, -1, -1, -1, -1, -1, -1}, new short[]{1, -1, -1, -1, -1, -1, -1, -1, -1, -1, -1, -1, -1, -1, -1, -1, -1}};	// placeholder: level 1, nothing equipped or held; the leader (row 0) knows skills 1-3
	private short[][]	ini_zoku_data						= {new short[]{0, 0, 0, 0, 0}, new short[]{0, 0, 0, 0, 0}, new short[]{0, 0, 0, 0, 0}, new short[]{0, 0, 0, 0, 0}, new short[]{0, 0, 0, 0, 0}, new short[]{0, 0, 0, 0, 0}, new short[]{0, 0, 0, 0, 0}, new short[]{0, 0, 0, 0, 0}};	// placeholder
	private string[]	quest_name_tbl						= {"クエスト１", "クエスト２"};	// placeholder: quests 0 and 1 (the map script's), their names unknown

	/// <summary>
	/// Prepares a game whose data is already in scr_flg/scr_hensu; qflg true skips recording the
	/// chosen slot and the bk_gamPha remap.
	/// </summary>
	void load_set(GameLib app, bool qflg)
	{
		// Rebuilds names only for characters 0–4, the same five that game_data_init gives names.
		for (int i = 0; i < 5; i++) {
			name_str_set(app, i);
		}
		// gamPha 11 with fldNum/plaNum at -1 matches the state game_end_chk sets when it enters a
		// new map after a warp.
		app.fldNum = -1;
		app.plaNum = -1;
		app.continue_flg = 1;
		app.gamPha = 11;

		app.mini_map_pos=255;
		app.mini_map_wait=0;
		// This snapshot is what clear_save_make copies back, so both loops must cover the same
		// 2000 flags and 6000 variables.
		for (int i = 0; i < 2000; i++)
			app.mem_flg[i] = app.scr_flg[i];

		for (int i = 0; i < 6000; i++)
			app.mem_hensu[i] = app.scr_hensu[i];

		app.sftKeyChg=0;
		app.title_jump=app.btl_jump=0;

		// scr_hensu[269] is the first party slot (269–274), so the player sprite follows whoever
		// leads the party.
		app.image_ptn[1] = get_ply_ptn(app, app.scr_hensu[269]);

		// Play time restarts from now with no suspended time carried over.
		app.startGameTime = currentTimeMillis();
		app.suspendTime = 0;

		app.map_name_idx = -1;
		app.map_name_cancel = 0;

		app.battle_flg = false;

		// A slot index 0–4 is stored in sys_save[4] and sys_save is written to storage index 0;
		// for example menu_sel 2 stores 2, while 5 or more stores nothing.
		if(!qflg){
			if(app.menu_sel < 5)
			{
				app.sys_save[4] = (sbyte)app.menu_sel;
				data_idx_save(app, app.sys_save, 0, 0, 1 << 8);
			}

			// 34 becomes 21, a pair that save_item_draw already treats alike when sys_menu_pha is
			// 21.
			if (app.bk_gamPha == 34)
				app.bk_gamPha = 21;
		}

		// Byte 140 of the flags is what save_item_make reads as the difficulty index shown beside
		// "難易度：".
		app.sys_save[25] = app.scr_flg[140];

		app.keep_data_chk_start = 1;
		app.debComIdx=0;
		msg_rireki_init(app);
	}

	/// <summary>
	/// Returns 1 only when both soft-key slots have a pending change, where a change counts if its
	/// value isn't -1 and differs from the current number; for example sftKeyChg 3, sftKeyNum 0,
	/// sftKeyChg2 -1 counts 1 and returns 0.
	/// </summary>
	int soft_all_chg_chk(GameLib app)
	{
		int	chg_chk = 0;
	
		if (app.sftKeyChg != -1 && app.sftKeyNum != app.sftKeyChg)
			chg_chk++;
		if (app.sftKeyChg2 != -1 && app.sftKeyNum2 != app.sftKeyChg2)
			chg_chk++;
	
		if (chg_chk > 1)
			return 1;
	
		return 0;
	}

	/// <summary>
	/// Two-mode call: any text other than "rewrite" is saved in diaStr with joy_wait 5 and diaTim
	/// reset, then returns without drawing; later "rewrite" calls draw diaStr every frame.
	/// </summary>
	void dialog(GameLib app, string bstr)
	{
		string str = "";
		int i, sx, y = 0, w;
		int ww, yofs = 0;
		int col = 0xffffff;
		int[] yy_tbl = {300, 300, 300, 300};

		// The first call promotes dialogFlg from 0 to 1, which keeps yy_tbl[dialogFlg - 1] in
		// range.
		if (app.dialogFlg == 0)
		{
			app.now_not_flip_flg = true;
			app.dialogFlg = 1;
		}

		// soft key force reset
		_setSoftLabel(app, 1,  "");
		_setSoftLabel(app, 0,  "");

		switch (bstr == "rewrite" ? 0 : -1)
		{
			case 0:
				str = app.diaStr;
				app.dialog_disp_flg = 1;
				break;
			default:
				app.diaStr = bstr;
				app.joy_wait = 5;
				app.diaTim = app.sysTim;
				return;
		}
	
		// w grows by KEY_DIR_2 only when diaSubStr has text, so the later w != KEY_DIR_2 test
		// draws diaSubStr only then; yofs lifts the block 16 pixels for one extra line and 32 when
		// dia_sub_str[0] is also set.
		w = KEY_DIR_2;
		if (app.diaSubStr.Length > 0)
		{
			w += KEY_DIR_2;
			yofs = -16;
			if (app.dia_sub_str[0].Length > 0)
			{
				yofs = -32;
			}
		}
		// Phase 0 blacks out the full 960x640 screen and centres on the wider of the two strings;
		// a 400-pixel line gives sx (960-400)/2 = 280.
		if (app.gamPha == 0)
		{
			__setColor(app, 0x000000);
			_fillRect(0, 0, 960, 640);
	
			if (app.draw_gage_flg != 0)
			{
				draw_gage(app, app.draw_gage_len);
			}

			ww = get_str_width(str);
			if (w != KEY_DIR_10)
			{
				i = get_str_width(app.diaSubStr);
				if (ww < i)
				{
					ww = i;
				}
			}
			sx = (960 - ww) / 2;
			__setColor(app, 0xffffff);
		}
		else
		{
			// Elsewhere, the screen underneath (controller view or title load menu, cockpit, shop
			// list) is redrawn first so the dialog window is drawn on top of it.
			if(app.gamPha == KEY_DIR_SC_DN)
			{
				gctrl_v2_ctrl_draw(app);
			}
			else if(app.gamPha == KEY_DIR_7 && app.ttl_btl_flg)
			{
				draw_title(app);
				title_menu_back(app);
				menu_load_draw(app);
				title_menu_back_end(app);
			}

			if(app.mnuFlg != 0)
				app.cptDrw |= app.mnuFlg;			//メニューコックフラグ
		
			if (app.scr_hensu[301] != 0)
				select_shop_item(app, app.scr_hensu[301]);

			if(app.gamPha != KEY_DIR_7 || !app.ttl_btl_flg)
				cock_disp(app);

			str_canvas_flush();

			// dialogFlg only chooses how much of the screen is dimmed (1 none, 2 to y 534, 3 to
			// 464, else full height); window, cursor, colours and key area are the same in every
			// branch.
			if (app.dialogFlg == 1)
			{
				window_draw(app, 2 * 4, 51 * 4 + 1, 952 - 8, 230, 1, 5, 100);			//枠
				// The cursor frame cycles through five patterns, changing every 4 frames; diaTim
				// 13 gives 13/4 = 3 and pattern 358.
				draw_ptn(app, 214, 860, 355+(app.diaTim/4)%5);
	
				sx = 480;
				y = 9;
	
				setShadowColor(app, 0x000000);		//テキストシャドウをブラックに
				col = 0xff432e;
	
				if (app.dia_str_col_num != 0)
					col = 0xffffff;
	
				// Forcing -1 keeps the extra lines in the main text colour below.
				app.dia_sub_str_col_num = -1;
	
				sys_key_req(KEY_DIR_1, -screen_ofx, -screen_ofy, screen_width, screen_height, 1, 2);
			}
			else if (app.dialogFlg == 2)
			{
				fillRectRGB(0, 0, 960, 534, 0x7f000000, 0, 1);
	
				window_draw(app, 2 * 4, 51 * 4 + 1, 952 - 8, 230, 1, 5, 100);			//枠
				draw_ptn(app, 214, 860, 355+(app.diaTim/4)%5);
	
				sx = 480;
				y = 9;
	
				setShadowColor(app, 0x000000);		//テキストシャドウをブラックに
				col = 0xff432e;
	
				if (app.dia_str_col_num != 0)
					col = 0xffffff;
	
				app.dia_sub_str_col_num = -1;
	
				sys_key_req(KEY_DIR_1, -screen_ofx, -screen_ofy, screen_width, screen_height, 1, 2);
			}
			else if (app.dialogFlg == 3)
			{
				fillRectRGB(0, 0, 960, 464, 0x7f000000, 0, 1);
	
				window_draw(app, 2 * 4, 51 * 4 + 1, 952 - 8, 230, 1, 5, 100);			//枠
				draw_ptn(app, 214, 860, 355+(app.diaTim/4)%5);
	
				sx = 480;
				y = 9;
	
				setShadowColor(app, 0x000000);		//テキストシャドウをブラックに
				col = 0xff432e;
	
				if (app.dia_str_col_num != 0)
					col = 0xffffff;
	
				app.dia_sub_str_col_num = -1;
	
				sys_key_req(KEY_DIR_1, -screen_ofx, -screen_ofy, screen_width, screen_height, 1, 2);
			}
			else
			{
				fillRectRGB(0, 0, 960, 640, 0x7f000000, 0, 1);
	
				window_draw(app, 2 * 4, 51 * 4 + 1, 952 - 8, 230, 1, 5, 100);			//枠
				draw_ptn(app, 214, 860, 355+(app.diaTim/4)%5);
	
				sx = 480;
				y = 9;
	
				setShadowColor(app, 0x000000);		//テキストシャドウをブラックに
				col = 0xff432e;
	
				if (app.dia_str_col_num != 0)
					col = 0xffffff;
	
				app.dia_sub_str_col_num = -1;
	
				sys_key_req(KEY_DIR_1, -screen_ofx, -screen_ofy, screen_width, screen_height, 1, 2);
			}

			// diaTim advances once per redraw, which drives the cursor animation above.
			app.diaTim++;
		}

		setFont(0, 32);

		__setColor(app, col);
		// yy_tbl has four entries, all 300, so dialogFlg must be 1–4 and does not move the text;
		// lines are KEY_DIR_22 apart, with dia_sub_str[0] and [1] on rows 2 and 3.
		drawString_sub(app, str, sx, yy_tbl[app.dialogFlg - 1] + yofs, y);
		if (w != KEY_DIR_2)
		{
			drawString_sub(app, app.diaSubStr, sx, yy_tbl[app.dialogFlg - 1] + KEY_DIR_22 + yofs, y);
		}

		// Extra-line colour: 0 gives yellow, any other value except -1 gives white, and -1 keeps
		// the main colour.
		if (app.dia_sub_str_col_num == 0)
		{
			__setColor(app, 0xffd622);
		}
		else if (app.dia_sub_str_col_num != -1)
		{
			__setColor(app, 0xffffff);
		}
  
		for (int j = 0;j < 2; j++)
		{
			if (app.dia_sub_str[j].Length > 0)
			{
				drawString_sub(app, app.dia_sub_str[j], sx, yy_tbl[app.dialogFlg - 1] + (j + 2) * KEY_DIR_22 + yofs, y);
			}

		}
		setFont(0, 24);
	}

	/// <summary>
	/// Builds a new game: zeroes both script arrays, then fills 8-wide per-character columns (base
	/// + character index) for each of 8 characters before setting global start values.
	/// </summary>
	void game_data_init(GameLib app)
	{
		int idx, i, j;
		int[] soubi_pos_tbl = {896, 904, 912, 920, 928};
		app.plyIdx = 0;
	
		for (j = 0; j < 2000; j++)
			app.scr_flg[j] = 0;
	
		for (j = 0; j < 6000; j++)
			app.scr_hensu[j] = 0;
	
		// save_item_draw later joins 309 (high) and 308 (low) into one 32-bit number, so both
		// halves come from this call.
		sint_set(app, app.scr_hensu, 308, 300);			//ゲーム開始時の現在地
	
		wep_work_init(app);								//カスタム武器用作業ワーク初期化
	
		bcombo_data_init(app);							//戦闘コンボ初期化
	
		// 味方キャラの初期化
		for (i = 0; i < 8; i++)
		{
			app.scr_hensu[738 + i] = ini_ply_data[i][0];		//キャラクター番号
			app.scr_hensu[514 + i] = -1;							//キャラクター特殊技
			app.scr_hensu[522 + i] = -1;							//キャラクター格闘技
			app.scr_hensu[530 + i] = -1;							//キャラクター職業技
			app.scr_hensu[466 + i] = -1;							//キャラクターコンボ値
			app.scr_hensu[594 + i] = -1;							//サポートスキル値
			app.scr_hensu[1219 + i] = -1;							//サポートスキル値
			// Each character has four consecutive weapon slots at 864 + i*4; character 2 uses
			// 872–875.
			app.scr_hensu[864 + i * 4] = ini_ply_data[i][1];	//カスタム武器装着アイテムID（右武器）
			app.scr_hensu[865 + i * 4] = ini_ply_data[i][2];	//カスタム武器装着アイテムID（銃弾）
			app.scr_hensu[866 + i * 4] = ini_ply_data[i][3];	//カスタム武器装着アイテムID（左武器）
			app.scr_hensu[867 + i * 4] = -1;						//カスタム武器装着アイテムID（左銃弾）
			app.scr_hensu[538 + i] = 0;								//キャラクター宝箱行動決定力
			app.scr_hensu[984 + i] = 0;								//武器熟練度
			app.scr_hensu[992 + i] = 0;								//銃器熟練度
			lvup_dat_set(app, i, 2);							//ステータス設定
			// Assigned after lvup_dat_set, so 100 is the value left in these columns.
			app.scr_hensu[792 + i] = 100;							//キャラHPMAX
			app.scr_hensu[800 + i] = 100;							//キャラBPMAX
			// Columns 4–7 of ini_ply_data are equipment slots 0–3, and a negative entry means
			// nothing is equipped.
			if (ini_ply_data[i][4] >= 0)
				item_soubi(app, 0, -1, i, ini_ply_data[i][4], 0);		//アイテム装備
			if (ini_ply_data[i][5] >= 0)
				item_soubi(app, 1, -1, i, ini_ply_data[i][5], 0);		//アイテム装備
			if (ini_ply_data[i][6] >= 0)
				item_soubi(app, 2, -1, i, ini_ply_data[i][6], 0);		//アイテム装備
			if (ini_ply_data[i][7] >= 0)
				item_soubi(app, 3, -1, i, ini_ply_data[i][7], 0);		//アイテム装備
	
			// 持ち物
			idx = 0;
			// Columns 8–16 are starting items; each sets bit (item + 1) in the character's
			// 15-short block at 602 + i*15, for example 617–631 for character 1.
			for (j = 8; j <= 16; j++)
			{
				if (ini_ply_data[i][j] >= 0)
				{
					sint_bit_set(app, app.scr_hensu, 602 + i * 15, 15, ini_ply_data[i][j] + 1, 1);
				}
			}

			ace_skill_reset(app, i);
			// Experience is split across 394+i and 1115+i; save_item_make reads it back with
			// sint_get2 on the same pair.
			sint_set2(app, app.scr_hensu, 394 + i, 1115 + i, chr_para_get(app, i, 8));		//経験値
			// save_item_make recomputes this same sum of 418, 554 and 730 for its slot summary, so
			// both must add the same columns.
			app.scr_hensu[410 + i] = (short)(app.scr_hensu[418 + i] + app.scr_hensu[554 + i] + app.scr_hensu[730 + i]);
	
			for (j = 0; j < 5; j++)
			{
				// Five 8-wide rows: element values from soubi_pos_tbl bases 896–928, and zeroed
				// rows at 426, 434, 442, 450 and 458.
				app.scr_hensu[soubi_pos_tbl[j] + i] = ini_zoku_data[i][j];
				app.scr_hensu[426 + i + j * 8] = 0;
			}

			if (i < 5)
			{
				app.ply_name_tbl[i] = chr_name_tbl[i];
				name_data_set(app, app.ply_name_tbl[i], i);
			}

			app.scr_hensu[1013 + i] = 2;			// スロットの数
			app.scr_hensu[776 + i] = 4;				// 指示
			app.scr_hensu[784 + i] = 0;				// 指示強制解除フラグ
			app.scr_hensu[768 + i] = 0;
		}

		app.scr_hensu[275] = 9999;
		app.scr_hensu[293] = 9999;
	
		app.scr_hensu[299] = 20;			// ゲーム開始時の地点
		app.scr_flg[140] = 0;

		// sys_save is written to storage at once, so the reset of flag 140 persists before any
		// save.
		app.sys_save[25] = app.scr_flg[140];
		data_idx_save(app, app.sys_save, 0, 0, 1 << 8);
		app.scr_hensu[260] = 20;

		// 1114 mirrors 260 here; game_end_chk later updates it only for values 1–9.
		app.scr_hensu[1114] = app.scr_hensu[260];
		sint_bit_set(app, app.scr_hensu, 312, 3, 1, 1);
	
		// Party slots 269–274 use -1 for empty; only slot 0 gets character 0.
		for (i = 0; i < 6; i++)
			app.scr_hensu[269 + i] = -1;

		app.scr_hensu[269]=0;
		app.encounter_init_flg=1;

		app.scr_hensu[88] = 99;
		app.scr_hensu[258] = -1;
		app.scr_hensu[98] = -1;

		app.scr_hensu[393] = 0;			// 方向初期化（スクロール禁止のときに効果あり）
		app.scr_hensu[762]=111;			// 指示メッセージ
		app.scr_hensu[1000]=0;			// 空ビン
	
		have_item_list_init(app);
		effect_work_init();

		app.scr_flg[60] = 1;			// ゲーム開始直後はUSEでおはなししない
		app.scr_flg[101] = 0;
		app.keep_data_chk_start=1;
		app.ship_chk_cancel=0;
		app.gchr_talk_id=-1;
		set_wep_param(app, app.scr_hensu[1695], 11, 28);
		set_wep_param(app, app.scr_hensu[1695], 3, 1);

		set_wep_param(app, app.scr_hensu[1696], 11, 30);
		set_wep_param(app, app.scr_hensu[1696], 3, 1);

		set_wep_param(app, app.scr_hensu[1697], 11, 29);
		set_wep_param(app, app.scr_hensu[1697], 3, 1);

		// The flag at KEY_DIR_15 becomes exactly 0 or 1 from shared_data.crack_flg.
		if(shared_data.crack_flg == 0)
			app.scr_flg[KEY_DIR_15] = 0;
		else
			app.scr_flg[KEY_DIR_15] = 1;

		app.scr_hensu[59] = 0;						//QUESTフラグ
		app.scr_flg[185] = 0;							//ﾎﾟｯﾌﾟアップ・ｳｨﾝﾄﾞｳ
		// Bit 1 when crack_flg is set, otherwise bit 0 when sys_save[32] is nonzero, otherwise 0.
		if(shared_data.crack_flg != 0){
			app.scr_flg[185] = 1 << 1;
		}else if (app.sys_save[32] != 0)
			app.scr_flg[185] = 1 << 0;

		app.scr_flg[137] = 1;
		app.scr_flg[177] = 1;
	}

	/// <summary>
	/// Summarises five save slots into sav_tmp_dat; menu entries 0–2 read storage indexes 2–4 and
	/// entries 3–4 read 7–8 via pos_tbl.
	/// </summary>
	void save_item_make(GameLib app)
	{
		int i, j, k, l, s, idx;
		sbyte[] tmp_name = new sbyte[10];
		short p;
		int[] pos_tbl = {0, 5};
		sbyte[] sram_buf = new sbyte[2000];
		short[] sram_shortbuf = new short[6000];

		for (i = 0; i < 5; i++)
		{
			if (i < 3)
			{
				app.menu_one_page_data[i] = string.Format("データ．{0}", get_str_large_num(app, i + 1, 1));
				idx = pos_tbl[0] + i;
			}
			else
			{
				app.menu_one_page_data[i] = string.Format("データ．{0}", get_str_large_num(app, i + 1, 1));
				idx = pos_tbl[1] + (i - 3);
			}

			// A record is 14000 bytes: 2000 flag bytes, then 6000 shorts (12000 bytes) starting at
			// byte 2000.
			if (data_idx_load(app, app.any_buff, 2 + idx, 7000*2) > 0)
			{
				data_move_byte2byte(sram_buf, app.any_buff, 0,0, 2000);
				data_move_byte2short(sram_shortbuf, app.any_buff, 0, 2000, 6000);

				// 基本
				app.sav_tmp_dat[i][0] = (short)(1 | sram_shortbuf[90] << 1 & 6);
				app.sav_tmp_dat[i][1] = (sbyte)sram_shortbuf[260];
				app.sav_tmp_dat[i][2] = sram_shortbuf[284];
				// Packs the quotient by 60 into the high byte and the remainder into the low byte;
				// 3725 gives 62<<8 | 5.
				app.sav_tmp_dat[i][3] = (short)(sram_shortbuf[285] / 60 << 8 | sram_shortbuf[285] % 60);
				app.sav_tmp_dat[i][4] = sram_shortbuf[765];
				app.sav_tmp_dat[i][5] = 0;
				app.sav_tmp_dat[i][6] = sram_shortbuf[308];
				app.sav_tmp_dat[i][7] = sram_shortbuf[309];
				app.sav_tmp_dat[i][64] = sram_buf[140];

				for (j = 0; j < 6; j++)
				{
					// Only character indexes 0–5 are summarised; other indexes leave the slot's
					// remaining columns as they were.
					k = app.sav_tmp_dat[i][8 + j] = sram_shortbuf[269 + j];
					if (k >= 0 && k < 6)
					{
						app.sav_tmp_dat[i][16 + j] = sram_shortbuf[738 + k];
						sint_set2(app, app.sav_tmp_dat[i], 24 + j, 89 + j, sint_get2(app, sram_shortbuf, 394 + k, 1115 + k));
						app.sav_tmp_dat[i][32 + j] = sram_shortbuf[410 + k];
						app.sav_tmp_dat[i][40 + j] = sram_shortbuf[1040 + k];
						sint_set2(app, app.sav_tmp_dat[i], 48 + j, 97 + j, sint_get2(app, sram_shortbuf, 402 + k, 1123 + k) + sint_get2(app, sram_shortbuf, 546 + k, 1131 + k) + sint_get2(app, sram_shortbuf, 722 + k, 1139 + k));
						app.sav_tmp_dat[i][56 + j] = (short)(sram_shortbuf[418 + k] + sram_shortbuf[554 + k] + sram_shortbuf[730 + k]);
						app.sav_tmp_dat[i][105 + j] = sram_shortbuf[800 + k];
						app.sav_tmp_dat[i][113 + j] = sram_shortbuf[792 + k];
						// Character 0 always gets 0; others read 39 + k - 1.
						if (k == 0)
							app.sav_tmp_dat[i][65 + j] = 0;
						else
							app.sav_tmp_dat[i][65 + j] = sram_shortbuf[39 + k - 1];
						app.sav_tmp_dat_name[i][j] = "";
						// A name is 10 little-endian 16-bit codes at byte 1352 + k*20 (k 2 starts
						// at 1392), with -1 codes skipped.
						for (l = 0; l < 10; l++)
						{
							s = 1352 + k * 10 * 2;
							p = (short)(sram_buf[s + l * 2] & 0xff | (sram_buf[s + l * 2 + 1] & 0xff) << 8);
							if (p != -1)
							{
								app.sav_tmp_dat_name[i][j] +=name_str_tbl[p];
							}
						}
					}
				}
			}else{
				// An empty slot keeps flag 0, map label 41 and difficulty index 1 for the
				// placeholder drawing.
				app.sav_tmp_dat[i][0] = 0;
				app.sav_tmp_dat[i][1] = 41;
				app.sav_tmp_dat[i][64] = 1;
			}
		}
	}

	/// <summary>
	/// Draws slot idx at x, y; the button and party row appear only when no horizontal slide is
	/// running, and sel decides the button state.
	/// </summary>
	void save_item_draw(GameLib app, int idx, int x, int y, int sel)
	{
		int i, j, k, l, tx, ty, tw;
		int[] yy_tbl = {396, 318, 238, 160, 80};
		if (app.menu_pos_add_x == 0 && app.menu_pos_spd_x == 0)
		{
			j = 8;
			__setColor(app, 0x949494);
			setShadowColor(app, 0x000000);
	
			int flg = 50;
			// Loading (selSys 1) an empty slot draws a grey, half-alpha button; saving is always
			// active, and sys_save[31] turns it yellow.
			if (app.selSys == 0 || app.sav_tmp_dat[sel][0] != 0)
			{
				j = 16;
				__setColor(app, 0xffffff);
				flg = 100;
	
				if (app.sys_save[31] != 0)
				{
					if (app.sys_menu_pha == 25 || app.sys_menu_pha == 21)
						j |= 16384;
					__setColor(app, 0xffff00);
				}
			}
	
			// The button only gets a key area in these phase and menu combinations with genCnt 0;
			// otherwise it is drawn but cannot be pressed.
			if (((app.gamPha == 21 || app.gamPha == 13 || app.gamPha == 34) && app.sys_menu_pha == 21 
			||	(app.gamPha == 25 || app.gamPha == 13) && app.sys_menu_pha == 25 || app.gamPha == 16) && app.genCnt == 0)
			{
				window_draw(app, 326, y + 354, 310, 70, j, 3, flg);			//枠
				sys_key_req(KEY_DIR_4, 326, y + 354, 310, 70, 1, 2);
			}
			else
				window_draw(app, 326, y + 354, 310, 70, j, 3, flg);			//枠
	
			if (app.selSys == 1)
				drawString_sub(app, "ロードをする", x, y+354+25, 9);
			else
				drawString_sub(app, "セーブをする", x, y+354+25, 9);
		}
	
		__setColor(app, 0xffffff);
		setShadowColor(app, 0x000000);

		if (app.menu_pos_add_x == 0 && app.menu_pos_spd_x == 0)
		{
			if (idx == sel)
			{
				if (app.sav_tmp_dat[sel][0] != 0)
				{
					j = 0;
		
					// Counts filled slots among the first five to pick a start x that keeps the
					// row centred; 3 characters start at 238, then 396 and 554, 158 apart.
					for (i = 0; i < 5; i++)
					{
						if (app.sav_tmp_dat[idx][8 + i] >= 0)
							j ++;
					}
					for (i = 0 ; i < 5; i++)
					{
						tx = yy_tbl[j - 1] + i * 158;
						ty = 538;
						k = app.sav_tmp_dat[idx][8 + i];
						if (k >= 0)
						{
							// Ends holding the last drawn column.
							app.save_item_chr_idx = (short)i;
		
							ply_stat_one_draw(app, tx, ty, k, 0xa, 0);
						}
					}
				}
			}
		}
	
		__setColor(app, 0xffb000);
		setShadowColor(app, 0x000000);
		drawString_sub(app, app.menu_one_page_data[idx].ToString(), x, y + 64, 9);
		drawString_sub(app, "進行中のＳＴＯＲＹ", x, y + 150, 9);
		drawString_sub(app, "プレイ時間", x, y + 278, 9);
	
		__setColor(app, 0xffffff);
		setShadowColor(app, 0x000000);

		if (app.sav_tmp_dat[idx][0] != 0)
		{
			drawString_sub(app, map_str[app.sav_tmp_dat[idx][1]], x, y + 98, 8 | 1);
	
			draw_ptn(app, 276, x + 364 - 23 + 96 - 180, y + 356 - 7);
			__setColor(app, 0xffffff);
			// Rebuilds the 32-bit number from columns 7 (high) and 6 (low).
			draw_kazu_str_sub(app, (app.sav_tmp_dat[idx][7] & 0xffff) << 16 | app.sav_tmp_dat[idx][6] & 0xffff, 1, x + 364 - 23 + 96, y + 356, 1, 8, 19);
			__setColor(app, 0xffffff);
	
			if (app.sav_tmp_dat[idx][4] >= 0)
			{
				// The quest number shown is the quest's position in quest_narabi_tbl plus one.
				i = System.Array.IndexOf(quest_narabi_tbl, app.sav_tmp_dat[idx][4]);
				drawString_sub(app, "ＮＯ．" + get_str_large_num(app, i + 1, 1), x, y + 184, 9);
				drawString_sub(app, get_pname_chg(app, quest_name_tbl[app.sav_tmp_dat[idx][4]]), x, y + 218, 9);
			}
		
			time_draw(app, x + 66, y + 302, 1, app.sav_tmp_dat[idx][2], app.sav_tmp_dat[idx][3] >> 8 & 0xff, app.sav_tmp_dat[idx][3] & 0xff);		
	
			__setColor(app, 0xffb000);
	
			// Bits 1–2 of the flag pick the marker: 1 or 3 a diamond, 2 a square.
			if ((app.sav_tmp_dat[idx][0] & 0x6) >> 1 == 1 || (app.sav_tmp_dat[idx][0] & 0x6) >> 1 == 3){
				if(idx < 3){
					drawString_sub(app, "◆", x - 100, y + 64, 8);
				}else{
					drawString_sub(app, "◆", x - 100, y + 64, 8);
				}
			}
			else if ((app.sav_tmp_dat[idx][0] & 0x6) >> 1 == 2){
				if(idx < 3){
					drawString_sub(app, "■", x - 100, y + 64, 8);
				}else{
					drawString_sub(app, "■", x - 100, y + 64, 8);
				}
			}
			
			// The difficulty text comes from option row opt_dat_idx_nor[6], indexed by the stored
			// byte 140.
			k = opt_dat_idx_nor[6];
			setFont(0, 24);
			drawString_sub(app, "難易度：", x - 480 + 30, y + 356, 8);
			__setColor(app, 0xffffff);
			drawString_sub(app, opt_dat_str[k][app.sav_tmp_dat[idx][64]], x - 480 + 30 + get_str_width("難易度："), y + 356, 8);
		}
		else
		{
			drawString_sub(app, map_str[app.sav_tmp_dat[idx][1]], x, y + 98, 8 | 1);
			drawString_sub(app, "－－－－－－－－－－", x, y + 218, 9);
			time_draw(app, x + 66, y + 302, 1, -1, -1, -1);
		}
	}
	
	/// <summary>
	/// Restores the snapshot taken by load_set, then overrides location and progress values, so it
	/// depends on load_set having run first.
	/// </summary>
	void clear_save_make(GameLib app)
	{
		int i;
	
		for (i = 0; i < 2000; i++)
			app.scr_flg[i] = app.mem_flg[i];
	
		for (i = 0; i < 6000; i++)
			app.scr_hensu[i] = app.mem_hensu[i];
	
		app.scr_flg[60] = 1;					// ゲーム開始直後はUSEでおはなししない
		app.scr_hensu[88] = 99;
		app.scr_hensu[294] = 12120;
		app.scr_hensu[295] = 11340;
		app.scr_hensu[1110] = 3;
		app.scr_hensu[299] = 31;
		app.scr_hensu[260] = 31;
		app.scr_hensu[300] = 0;
		app.scr_flg[178] = 0;
		app.scr_hensu[56] = 1;
		app.scr_hensu[90] = 1;
	}

	/// <summary>
	/// Runs the transition named by scr_hensu[6] and does nothing while efe_wait_pha is 1; 8 only
	/// becomes 3, so its work happens on a later call.
	/// </summary>
	void game_end_chk(GameLib app)
	{
		if (app.efe_wait_pha == 1)
			return;

		if (app.scr_hensu[6] == 8)
			app.scr_hensu[6] = 3;
		else if (app.scr_hensu[6] != 0)
		{
			_setSoftLabel(app, 1,  "");		//PSPでBGM再生が止まるのを防ぐ為設定する
			app.sftKeyChg2=-1;
			app.sftKeyNum2=0;		
			_setSoftLabel(app, 0,  "");		//PSPでBGM再生が止まるのを防ぐ為設定する
			app.sftKeyChg=-1;
			app.sftKeyNum=0;

			// Sound stops unless the code is 6, or gamPha is 13 with code 10.
			if (app.gamPha != 13 || (app.scr_hensu[6] != 10 && app.scr_hensu[6] != 6))
				if (app.scr_hensu[6] != 6)
					snd_stop(app, 0);
	
			// The screen is painted white when scr_flg[101] is 2, otherwise black, before images
			// are freed.
			if (app.scr_flg[101] == 2)
				__setColor(app, 0xffffff);
			else
				__setColor(app, 0);

			_fillRect(0, 0, 960, 640);
	
			ctl_img_free(app);

			if (app.gamPha == 13 && app.scr_hensu[6] != 6)
			{
				app.fldNum = -1;
				app.plaNum = -1;
				app.scr_flg[15] = 0;
			}
			// 7 goes to phase 44, 10 to 43 with image set "set1", 1 to 5, 2 to 11 with route
			// reset, 6 warps, and any other code only clears not_flip_cnt.
			if (app.scr_hensu[6] == 7)
			{
				app.gamPha = 44;
				app.sftKeyChg = 18;
				app.sftKeyChg2 = 0;
				app.credit_idx = 0;
				shared_data.sys_window_flg |= 1 << 5;
				app.genCnt = 30;
			}else if (app.scr_hensu[6] == 10)
			{
				app.gamPha = 43;
				app.proPha = 0;
				shared_data.key_spr_not_draw=1;

				image_ptn_set_name_png(app, "set1", 1, null, -1, 27, 120);
			}else if (app.scr_hensu[6] == 1)
			{
				app.gamPha = 5;
			}else if (app.scr_hensu[6] == 2)
			{
				GSYS.route_ctrl_init(1);
				zoom_tx = zoom_ty = -1;
				app.worpWalk = 4;
				app.gamPha = 11;
			} else if (app.scr_hensu[6] == 6) // ﾜｰﾌﾟ処理
			{
				short msx, msy;
				// worpMap packs the cell in bits 0–1 and the area in bits 2–7; 82 gives cell 2 and
				// area 20.
				msx = (short)(app.worpMap & 3);
				msy = (short)((app.worpMap >> 2) & 0x3f);
				worp_char_make_set(app);			//ﾜｰﾌﾟに同行するキャラを集めます
				GSYS.route_ctrl_init(1);
				zoom_tx = zoom_ty = -1;
				// Same area and cell with no forced reload goes to phase 12 without storing a new
				// position.
				if (app.scr_hensu[299] == msy && app.scr_hensu[300] == msx && app.map_reload_flg == 0)
				{
					app.gamPha = 12;
					app.niku_reset_cancel_flg = 1;
					coroutine_make_flg = 2;
				}
				else
				{
					// Checked before 299 is overwritten, so this runs only when leaving area 34.
					if (app.scr_hensu[299] == 34)
						set_map_pos(app, msy);
					app.scr_flg[15] = 0;
					app.scr_hensu[299] = msy;	//エリア
					app.scr_hensu[300] = msx;	//マス目
					app.gamPha = 11;
					app.map_reload_flg = 0;
					if (app.worp_name_bk != -1)
					{
						app.scr_hensu[260] = app.worp_name_bk;	//名前
						if (app.scr_hensu[260] <= 9 && app.scr_hensu[260] > 0)
							app.scr_hensu[1114] = app.scr_hensu[260];
					}
					if (app.worp_bit_bk > 0)
					{
						app.scr_hensu[268] = app.worp_bit_bk;
						if (sint_bit_get(app, app.scr_hensu, 312, 3, app.worp_bit_bk) == 0)
							sint_bit_set(app, app.scr_hensu, 312, 3, app.worp_bit_bk, 1);
					}
				}
				// The name and bit backups are used once and reset whichever branch ran.
				app.worp_name_bk = -1;
				app.worp_bit_bk = -1;
				app.scr_flg[59] = 0;			// 味方キャラ処理を始から行うようにします（ＴＲＵＥの時は足跡即出現）
				app.scr_flg[56] = 0;
				app.worpWalk = 4;
			}else
				app.not_flip_cnt=0;
		}
	}

	/// <summary>
	/// State 2 does one-time setup for the screen in scr_hensu[277], sets 276 to 3 and falls
	/// through so the first update runs in the same frame; state 3 updates each frame; returns 0
	/// only for 277 value 7.
	/// </summary>
	int msg_game_ctrl(GameLib app)
	{
		int ret = 1;

		switch (app.scr_hensu[276])
		{
			case 2:
				switch (app.scr_hensu[277])
				{
					case 0:
					case 2:
					case 11:
						// Remembers 277 so case 7 can restore it; case 11 also stores the arena
						// group for scr_hensu[28] in 317.
						app.map_rewrite_flg=1;
						efe_set(app, 22, 12, 0, 0, 0);
						app.cptDrw= app.cptDrw & ~8;
						snd_req_sub(app, 29, 1);
						app.bk_HenMsgGamNum = app.scr_hensu[277];
						if (app.scr_hensu[277] == 11)
						{
							tougijyou_group_init(app, app.scr_hensu[28]);
							app.scr_hensu[317] = (short)get_toubijyou_group(app, app.scr_hensu[28]);
						}
						break;
					// The restored value then falls into state 3, so that screen's update also
					// runs this frame.
					case 7:
						app.map_rewrite_flg=1;
						app.cptDrw= app.cptDrw & ~8;
						app.scr_hensu[277] = app.bk_HenMsgGamNum;
						ret = 0;
						break;
					case 1:	//SHOPを開く。
						shop_menu_make(app, app.scr_hensu[317], 0);
						break;
					case 5:	//闘技場を開く。
						app.selGrp = 0;
						app.selMnu = 0;
						app.selEqu = 0;
						// The arena menu has 4 entries when scr_flg[128] is set, otherwise 3.
						int j = 4;
						if (app.scr_flg[128] == 0)
							j = 3;
						sel_ctrl_init(app, 0, app.selEqu, j);
						app.menu_title = "闘技場";
						app.sftKeyChg = 3;
						break;
					case 8:	//不思議な館を開く。
						app.selGrp = 0;		//0：不思議の館 1：ショップ
						app.selSys = 0;		//0：教会サブメニュー 1：SHOPサブメニュー
						app.itemIdx = 0;		//選択中のアイテムIndex
						app.itemIdxSta = 0;	//表示開始アイテムIndex
						app.sftKeyChg = 4;
						app.sftKeyChg2 = 0;
						app.player_max = (sbyte)player_num_get(app);
						kakin_sel_ctrl_init(app, 0);
						break;
					case 9:
						break;
					case 4:
						// 317 is handed to the next screen and then cleared to -1, as in case 10.
						name_input_init(app, app.scr_hensu[317]);
						app.scr_hensu[317] = -1;
						break;
					case 10:
						//P.PのSHOPへ直接行く
						app.selSys = 1;		//0：教会サブメニュー 1：SHOPサブメニュー
						app.selGrp = 1;
						app.selItm = 0;		//SHOP選択位置
						app.selOpt = 0;
						app.selOdr = 0;
						app.genFlg = 0;		//セレクト・ガイド
						app.selCurSubPos = 0;				//武器攻撃時の射撃か格闘サブメニュー位置
						app.selBtl = 0;						//戦闘中の敵の選択の位置
						app.itemIdxSta = app.scr_hensu[317];			//アイテムリストサイドの現在表示開始アイテムインデックス
						app.kakin_gatya_flg = 1;		//課金SHOPかどうか
						app.scr_hensu[317] = -1;		//課金SHOPの種類
						app.kakin_gatya_level = 0;				//課金ガチャ演出レベル
						app.sftKeyChg = 0;		//ソフトキー返還フラグ
						app.sftKeyChg2 = 0;		//ソフトキー返還フラグ
						app.kakin_shop_flg = 1;	//遷移画面が課金SHOPである
						app.gatya_event_flg = 1;				//ガチャ終了イベント
						app.cptDrw |= 1 << 26;
						app.menu_title = "ＳＨＯＰ";
						app.sub_cock_draw_cancel_flg = 1;
						break;
				}

				app.scr_hensu[276] = 3;

				//NO BREAK
				goto case 3;
			case 3:
				switch (app.scr_hensu[277])
				{
					case 0:
					case 2:
					case 11:
						disp_efe_ctrl(app);
						// Bit 128 of efe_draw_flg ends the effect by moving to phase 32 with soft
						// keys cleared.
						if ((app.efe_draw_flg & 128) != 0) {
							app.gamPha = 32;
							app.sftKeyChg = 0;
							app.sftKeyChg2 = 0;
						}
						app.cptDrw= app.cptDrw & ~8;
						break;
					case 1:	//SHOPを開く。
						app.sftKeyChg =3;
						select_shop_item(app, app.scr_hensu[301]);
						break;
					case 8:	//課金購入を開く
						kakin_chk_ctrl(app);
						break;
					case 9:
						review_jump_set(app);
						break;
					case 4:
						name_input_ctrl(app, 0);
						break;
					case 10:
						app.sftKeyChg = 0;		//ソフトキー返還フラグ
						// In the SHOP submenu, soft key 3 shows unless selItm is 0, 1 or 7 with
						// genFlg 0.
						if (app.selSys == 1)
							if (app.selItm != 1 && app.selItm != 7 && app.selItm != 0 || app.genFlg != 0)
								app.sftKeyChg = 3;
						kakin_chk_ctrl(app);
						break;
					// Case 12 has no setup in state 2 and is only handled per frame.
					case 12:
						procMessageGameWait(app);
						break;
				}

				break;
		}

		return ret;
	}

	/// <summary>
	/// The boot loading bar under the dialog text: len runs 0 to 360 as the preload steps pass
	/// (get_res_mode), and that many pixels of the 360-pixel bar are filled.
	/// </summary>
	void draw_gage(GameLib app, int len)
	{
		if (len > 360)
			len = 360;
		fillRectRGB(298, 378, 364, 14, unchecked((int)0xFF404040), 0, 1);
		if (len > 0)
			fillRectRGB(300, 380, len, 10, unchecked((int)0xFFFFB000), 0, 1);
	}
}
