/*
 * Runs the iCade button-setup screen, the ueki timers and the harvest timestamp, the arena's
 * random group draws, and the field enemy slots. Each group's candidate cells sit in
 * emy_pos_work_tbl as byte pairs, and emy_pos_get draws one that no character or wall blocks.
 * emy_all_pop fills the enemy slots for the current area, and emy_pop_ctrl turns active enemies
 * each frame and brings killed ones back. The slots round-trip through scr_hensu from 4000 and
 * 4900 via emy_data_save and emy_data_load, which must keep the same layout.
 */
using UnityEngine;
using System;

public partial class gameSystem
{
	private short[][][]	btl_guild_tbl						= { new short[][] { new short[] {0, 0} }, new short[][] { new short[] {0, 0, 0} } };	// placeholder: the monster groups of the arena's courses 0 and 1, a list for every five battles (get_toubijyou_group), group 0 the only one
	private string[]	eng_icade_opt_btn_str				= { "X", "-", "-", "R", "Y", "A", "L", "B" };	// placeholder: the pad key of buttons 4-11 (icade_key_code_tbl)
	private string[]	eng_icade_opt_str					= { "iCade", "OK", "Cancel" };	// placeholder
	private string[]	icade_opt_btn_str					= { "X", "-", "-", "R", "Y", "A", "L", "B" };	// placeholder: the pad key of buttons 4-11 (icade_key_code_tbl)
	private sbyte[]	icade_opt_idx_cnt					= { 2, 1, 1 };	// placeholder rows: iCade OFF/ON, the confirm button, the back button
	private string[]	icade_opt_str						= { "iCade", "決定", "キャンセル" };	// placeholder
	private sbyte[]	icade_opt_syssave_idx				= { 101, 102, 103, 0 };	// placeholder: sys_save slot of each row, ended by 0
	private sbyte[]	icade_opt_typ_tbl					= { 0, 1, 1 };	// placeholder: 0 OFF/ON, 1 a button
	private int[]	tougijyou_btl_cnt_tbl				= {2, 3};	// placeholder: the battles of the arena's courses 0 and 1
	/// <summary>
	/// Read by ueki_time_get as a duration in hours, indexed [ueki_idx, ueki_power]; mode 1 scales
	/// it by 60 and mode 2 by 3600 before subtracting the elapsed time.
	/// </summary>
	private double[,]	ueki_syuukaku_time					= new double[0,0];
	// Opens the iCade button setup on its first row: icade_config_ctrl puts the cursor on
	// selOption on its first frame, since _selNum is -1 then, and no button swap is pending.
	private void icade_config_init(GameLib app)
	{
		app.selOption = 0;
		app.selOpt = 0;
		icade_opt_chg_btn = -1;
		shared_data.menu_select_flg = 0;
		icade_key_csr_init();
	}

	/// <summary>
	/// Runs one frame of the iCade screen: draws the title, frame and rows, tracks the cursor,
	/// stores a new OFF/ON choice, and on the soft key returns to gamPha KEY_DIR_3 with
	/// icade_active set from sys_save[101].
	/// </summary>
	private void icade_config_ctrl(GameLib app)
	{
		shared_data.key_spr_not_draw = 0;

		//タイトル描画
		__setColor(app, 0x00FFFFFF);
		if (japan) { drawString_sub(app, "iCade 設定", screen_width / 2, KEY_DIR_10, 1); } else { drawString_sub(app, "iCade Setting", screen_width / 2, KEY_DIR_10, 1); }
		//枠
		int x = 176, y = 80, w = 608, h = 240;
		window_draw3(app, x, y, w, h, 8);
		//強制解除
		if (shared_data.menu_select_flg != 0) { shared_data.menu_select_flg = 0; }

		// b says what this frame did: 0 nothing, 1 first frame (cursor taken from selOption), 2
		// selOption and _selNum differ after icade_opt_chk, so the cursor moved.
		int b = 0;
		if (shared_data._selNum == -1)
		{
			shared_data._selNum = app.selOption;
			b = 1;
			check_dem_key_csr_pos_set(shared_data._selNum, -1);
		}
		if (b == 0)
		{
			icade_opt_chk(icade_opt_idx_cnt, icade_opt_syssave_idx, icade_opt_typ_tbl);
			if (app.selOption != shared_data._selNum)
			{
				b = 2;
				snd_req_sub(app, KEY_DIR_8, 1); /* カーソル移動音 */
			}
		}
		// _selNum is a flat index over every entry of every row; selOpt_selOptNum_set splits it
		// into row (selOptIdx), save slot offset (selOpt) and entry in the row (selOptNum).
		app.selOption = shared_data._selNum;
		// Base slot, so selOpt is a save slot minus 101: row 0 reads slot 101 and gets selOpt 0.
		int k = 101;   //bseidx
		selOpt_selOptNum_set(app, app.selOption, k, icade_opt_idx_cnt, icade_opt_syssave_idx);

		if (b != 0)
		{
			if (b == 1)
			{
				switch (icade_opt_typ_tbl[app.selOptIdx])
				{
					// On the first frame an OFF/ON row puts the cursor on the stored choice: with
					// sys_save[101] = 1 and selOption 0 the cursor lands on index 1, the ON entry.
					case 0: app.selOption += app.sys_save[k + app.selOpt]; break;
					case 1: break;
				}
				shared_data._selNum = app.selOption;
				selOpt_selOptNum_set(app, app.selOption, k, icade_opt_idx_cnt, icade_opt_syssave_idx);
			}
			else
			{
				switch (icade_opt_typ_tbl[app.selOptIdx])
				{
					// Moving within an OFF/ON row makes the entry under the cursor the setting, so
					// landing on ON (selOptNum 1) writes 1; the whole sys_save is then written
					// out.
					case 0: app.sys_save[k + app.selOpt] = (sbyte)app.selOptNum; break;
					case 1: break;
				}
				data_idx_save(app, app.sys_save, 0, 0, SYS_KEY_BUTTON_ON);
			}
			check_dem_key_csr_pos_set(shared_data._selNum, -1);
		}

		int e, f = 0, g = 0, c, d;
		int msg_x = 208, msg_y = 112, msg_d = 60, j;
		// g numbers the touch keys over all entries of all rows: with counts {2,1,1} row 0 gets
		// keys 14 and 15, rows 1 and 2 get 16 and 17.
		for (int i = 0; i < 3; i++)
		{
			// The row's stored value: the OFF/ON flag for row 0, a button number for the button
			// rows.
			j = app.sys_save[icade_opt_syssave_idx[i]];
			__setColor(app, 0x00f80000);
			if (japan) { drawString(icade_opt_str[i], msg_x, msg_y, -1, 1); } else { drawString(eng_icade_opt_str[i], msg_x, msg_y, -1, 1); }
			for (e = 0; e < icade_opt_idx_cnt[i]; e++)
			{
				c = 100;
				switch (icade_opt_typ_tbl[i])
				{
					case 0:
						// OFF and ON sit side by side, 128 pixels apart, each in a 100-wide box
						// centred at d.
						x = msg_x + 300 + 128 * e;
						y = msg_y - KEY_DIR_2;
						w = 100;
						h = 60;

						d = x + w / 2;

						f = 11;
						__setColor(app, 0x00FFFFFF);
						if (check_dim_key_csr_x == e && check_dim_key_csr_y == i)
						{
							c = icade_col_par_get();
							__setColor(app, icade_fnt_col_get());
						}
						uint uh2 = 0;
						// The entry that is not the stored choice is drawn gray: a nonzero j grays
						// OFF, a zero j grays ON.
						if (e == 0)
						{
							if (j != 0) { uh2 = 1; __setColor(app, 0x00808080); }
							drawString_sub(app, "OFF", d, msg_y, 1);
						}
						else
						{
							if (j == 0) { uh2 = 1; __setColor(app, 0x00808080); }
							drawString_sub(app, "ON", d, msg_y, 1);
						}

						break;
					case 1:
						x = msg_x + 300;
						y = msg_y - KEY_DIR_2;
						w = 228;
						h = 60;
						d = x + w / 2;
						f = KEY_DIR_SC_UP;
						__setColor(app, 0x00FFFFFF);
						if (check_dim_key_csr_x == e && check_dim_key_csr_y == i)
						{
							__setColor(app, icade_fnt_col_get());
						}
						// Button numbers 4 to 11 map to label index 0 to 7, so 8 draws "Y"; any
						// other value draws no label.
						if (j >= 4 && j <= 11) { if (japan) { drawString_sub(app, icade_opt_btn_str[j - 4], d, msg_y, 1); } else { drawString_sub(app, eng_icade_opt_btn_str[j - 4], d, msg_y, 1); } }



						break;
				}
				sys_key_req_num_tag(g, f);
				sys_key_req(14 + g, x, y, w, h, 1/*keyTbl_2D_typ*/, 1/*keyTbl_drw_flg*/);
				g++;
			}
			msg_y += msg_d;
		}
		menu_ckpt_item_draw(app, 0, 8, KEY_DIR_4, 2, 0, 8);
		if ((app.joyTrg & _KEY_DIR_SOFT1) != 0)
		{
			snd_req_sub(app, KEY_DIR_9, 1); /* 決定音 */
			app.gamPha = KEY_DIR_3;

			// Leaving the screen copies row 0's stored OFF/ON flag into icade_active.
			if (app.sys_save[101] != 0)
			{
				icade_active = true;
			}
			else
			{
				icade_active = false;
			}
			app.selOpt = 0;
			app.selOption = 0;
		}

	}

	/// <summary>
	/// Finds the row holding a flat index by subtracting row sizes. With counts {2,1,1} and
	/// selOption 2: row 0 covers 0–1, so l = 2, and 2 &lt; 3 stops in row 1, giving selOptIdx 1,
	/// selOpt 102 − 101 = 1, selOptNum 0. selOption must be below the total count or the walk
	/// leaves the table.
	/// </summary>
	void selOpt_selOptNum_set(GameLib app, int selOption, int bseidx, sbyte[] idx_cnt_tbl, sbyte[] syssave_idx_tbl)
	{
		int n = 0, l = 0, d;
		while (true)
		{
			d = idx_cnt_tbl[n];
			if (selOption < (l + d)) { break; }
			l += d;
			n++;
		}
		int syssave_idx = syssave_idx_tbl[n];
		app.selOptIdx = n;
		app.selOpt = syssave_idx - bseidx;
		app.selOptNum = selOption - l;
	}

	/// <summary>
	/// Stores UTC now as six fields three slots apart (year at 3603, month 3606, day 3609, hour
	/// 3612, minute 3615, second 3618), so ueki_idx runs 0 to 2.
	/// </summary>
	void set_ueki_time(GameLib app, int ueki_idx)
	{
		System.DateTime date = System.DateTime.UtcNow;
		app.scr_hensu[3603 + ueki_idx] = (short)date.Year;
		app.scr_hensu[3606 + ueki_idx] = (short)date.Month;
		app.scr_hensu[3609 + ueki_idx] = (short)date.Day;
		app.scr_hensu[3612 + ueki_idx] = (short)date.Hour;
		app.scr_hensu[3615 + ueki_idx] = (short)date.Minute;
		app.scr_hensu[3618 + ueki_idx] = (short)date.Second;

	}

	/// <summary>
	/// Moves the stored start back by one day; ueki_time_get then sees at least a day elapsed and
	/// reports 0 remaining in every mode.
	/// </summary>
	void use_seichouzai(GameLib app, int ueki_idx)
	{
		System.DateTime date = new System.DateTime(app.scr_hensu[3603 + ueki_idx], app.scr_hensu[3606 + ueki_idx], app.scr_hensu[3609 + ueki_idx], app.scr_hensu[3612 + ueki_idx], app.scr_hensu[3615 + ueki_idx], app.scr_hensu[3618 + ueki_idx]);
		date = date.AddDays(-1);
		app.scr_hensu[3603 + ueki_idx] = (short)date.Year;
		app.scr_hensu[3606 + ueki_idx] = (short)date.Month;
		app.scr_hensu[3609 + ueki_idx] = (short)date.Day;
		app.scr_hensu[3612 + ueki_idx] = (short)date.Hour;
		app.scr_hensu[3615 + ueki_idx] = (short)date.Minute;
		app.scr_hensu[3618 + ueki_idx] = (short)date.Second;
	}

	/// <summary>
	/// For each of the three timers with scr_hensu[3594 + n] above 0, a start time later than now
	/// (the clock went back) is replaced by now, so elapsed time never goes negative.
	/// </summary>
	public void ueki_time_reset_chk(GameLib app)
	{
		int n;
		TimeSpan span;
		System.DateTime startDate;
		System.DateTime nowDate = System.DateTime.UtcNow;
		for (n = 0; n < 3; n++)
		{
			if (app.scr_hensu[3594 + n] > 0)
			{
				startDate = new System.DateTime(app.scr_hensu[3603 + n], app.scr_hensu[3606 + n], app.scr_hensu[3609 + n], app.scr_hensu[3612 + n], app.scr_hensu[3615 + n], app.scr_hensu[3618 + n]);
				span = nowDate - startDate;
				if (span.TotalSeconds < 0)
				{
					set_ueki_time(app, n);
				}
			}
		}
	}

	/// <summary>
	/// Returns the time left split into parts: mode 0 whole hours, mode 1 the minute part, mode 2
	/// the second part. With 3 hours set and 90 minutes elapsed: mode 0 gives (int)(3 − 1.5) = 1,
	/// mode 1 (180 − 90) % 60 = 30, mode 2 (10800 − 5400) % 60 = 0. After a full day, or when past
	/// due, each part is 0.
	/// </summary>
	int ueki_time_get(GameLib app, int ueki_idx, int ueki_power,int mode)
	{
		int d = 0;
		System.TimeSpan span;
		System.DateTime startDate = new System.DateTime(app.scr_hensu[3603 + ueki_idx], app.scr_hensu[3606 + ueki_idx], app.scr_hensu[3609 + ueki_idx], app.scr_hensu[3612 + ueki_idx], app.scr_hensu[3615 + ueki_idx], app.scr_hensu[3618 + ueki_idx]);
		System.DateTime nowDate = System.DateTime.UtcNow;
		span = nowDate - startDate;

		if(span.TotalDays >= 1)
		{
			d = 0;
		}
		else if (mode == 0)
		{
			d = (int)(ueki_syuukaku_time[ueki_idx, ueki_power] - span.TotalHours);
			if (d < 0) { d = 0; }
		}
		else if (mode == 1)
		{
			d = (int)((ueki_syuukaku_time[ueki_idx, ueki_power] * 60 - span.TotalMinutes) % 60);
			if (d < 0) { d = 0; }
		}
		else if (mode == 2)
		{
			d = (int)((ueki_syuukaku_time[ueki_idx, ueki_power] * 3600 - span.TotalSeconds) % 60);
			if (d < 0) { d = 0; }
		}

		return d;
	}

	/// <summary>
	/// Writes UTC year, month, day, hour and minute as two-byte values at sys_save 90, 92, 94, 96
	/// and 98, then saves sys_save.
	/// </summary>
	void syuukaku_time_keep(GameLib app)
	{
		bdat_set(app, app.sys_save, 90, (short)(System.DateTime.UtcNow.Year & 0xFFFF), 2);
		bdat_set(app, app.sys_save, 92, (short)(System.DateTime.UtcNow.Month & 0xFFFF), 2);
		bdat_set(app, app.sys_save, 94, (short)(System.DateTime.UtcNow.Day & 0xFFFF), 2);
		bdat_set(app, app.sys_save, 96, (short)(System.DateTime.UtcNow.Hour & 0xFFFF), 2);
		bdat_set(app, app.sys_save, 98, (short)(System.DateTime.UtcNow.Minute & 0xFFFF), 2);
		data_idx_save(app, app.sys_save, 0, 0, SYS_KEY_BUTTON_ON);
	}

	/// <summary>
	/// A stored year of 0 means no timestamp; a stored time more than an hour ahead of now is
	/// overwritten with the current time.
	/// </summary>
	void syuukaku_time_err_chk(GameLib app)
	{
		if (bdat_get(app, app.sys_save, 90, 2) != 0)
		{
			System.DateTime syuukakuDate = new System.DateTime(bdat_get(app, app.sys_save, 90, 2), bdat_get(app, app.sys_save, 92, 2), bdat_get(app, app.sys_save, 94, 2), bdat_get(app, app.sys_save, 96, 2), bdat_get(app, app.sys_save, 98, 2), 0);
			System.DateTime nowDate = System.DateTime.UtcNow;
			if ((nowDate - syuukakuDate).TotalHours < -1)
			{
				syuukaku_time_keep(app);
			}
		}
	}

	/// <summary>
	/// Floor of log base 2 by repeated halving: 10 goes 5, 2, 1 and returns 3; 1, 0 and negatives
	/// return 0.
	/// </summary>
	private int math_log(int dat)
	{
		int ret = 0;
		while (dat > 1)
		{
			dat /= 2;
			ret++;
		}
		return ret;
	}

	/// <summary>
	/// Returns 1 when scr_flg[102] is 1, or when scr_hensu[299] equals one of three values and its
	/// flag (104 for the first, 105 for the other two) is at least 1; emy_all_pop then leaves every
	/// enemy inactive.
	/// </summary>
	int encount_off_chk(GameLib app)
	{
		int ret = 0;
		if (app.scr_flg[102] == 1 || (app.scr_hensu[299] == KEY_DIR_SC_UP && app.scr_flg[104] >= 1) || (app.scr_hensu[299] == KEY_DIR_13 && app.scr_flg[105] >= 1) || (app.scr_hensu[299] == KEY_DIR_14 && app.scr_flg[105] >= 1))
		{ ret = 1; }
		return ret;
	}

	/// <summary>
	/// Copies course nanido's groups into shop_buy_num_list, list l starting at index l * 100, with
	/// its size in shop_price_list[l]; course 1's list 0 {0,0,0} fills entries 0 to 2 with size 3.
	/// A list holds at most 100 entries before it runs into the next.
	/// </summary>
	void tougijyou_group_init(GameLib app, int nanido)
	{
		int l, g, idx = 0;
		app.tougijyou_btl_cnt = 0;
		for (l = 0; l < btl_guild_tbl[nanido].Length; l++)
		{
			app.shop_price_list[l] = 0;
			for (g = 0; g < btl_guild_tbl[nanido][l].Length; g++)
			{
				app.shop_buy_num_list[idx] = btl_guild_tbl[nanido][l][g];
				idx++;
				app.shop_price_list[l]++;
			}
			idx = (l + 1) * 100;
		}
	}

	/// <summary>
	/// Draws a group from the list for the current battle (one list per five battles) and removes
	/// it by shifting the rest left, so no group repeats within a list. Example: size 3, srnd gives
	/// 1, entry 1 is returned, entry 2 moves to 1, size becomes 2. An empty list returns 0; the
	/// battle count rises either way.
	/// </summary>
	int get_toubijyou_group(GameLib app, int nanido)
	{
		int g, l, ret = 0;
		int kind_base = app.tougijyou_btl_cnt / 5;
		if (nanido == 3 && app.tougijyou_btl_cnt == tougijyou_btl_cnt_tbl[nanido] - 1)
		{
			kind_base++;
		}
		if (app.shop_price_list[kind_base] > 0)
		{
			g = srnd(app) % app.shop_price_list[kind_base];
			g += kind_base * 100;
			ret = app.shop_buy_num_list[g];
			for (l = g; l < kind_base * 100 + app.shop_price_list[kind_base] - 1; l++)
			{
				app.shop_buy_num_list[l] = app.shop_buy_num_list[l + 1];
			}
			app.shop_price_list[kind_base]--;
		}
		app.tougijyou_btl_cnt++;
		return ret;
	}

	/// <summary>
	/// Clears all 100 group slots: no group (-1), no cells, and a zeroed 1000-byte table holding up
	/// to 500 x,y cell pairs.
	/// </summary>
	void emy_pos_init(GameLib app)
	{
		for (int c = 0; c < 100; c++)
		{
			app.emy_pos_work_idx_tbl[c] = -1;
			app.emy_pos_work_idx_cnt[c] = 0;
			app.emy_pos_work_tbl[c] = new sbyte[1000];
			for (int p = 0; p < 1000; p++) { app.emy_pos_work_tbl[c][p] = 0; }
		}
	}

	/// <summary>
	/// Tests the four corners of a KEY_DIR_16-sized box at x,y; any blocked corner returns 0, all
	/// four passable return 1.
	/// </summary>
	int land_hit_chk4(GameLib app, int idx, int x, int y)
	{
		// x,yは自機の移動先のチップ座標
		int t;
		t = land_hit_chk4_sub(app, idx, x, y);
		if (t == 0) { return 0; }
		t = land_hit_chk4_sub(app, idx, x + KEY_DIR_16, y);
		if (t == 0) { return 0; }
		t = land_hit_chk4_sub(app, idx, x, y + KEY_DIR_16);
		if (t == 0) { return 0; }
		t = land_hit_chk4_sub(app, idx, x + KEY_DIR_16, y + KEY_DIR_16);
		if (t == 0) { return 0; }
		return 1;
	}
	/// <summary>
	/// Splits a pixel coordinate into a 60-pixel cell and offset; x = 95 gives cell 1, offset 35,
	/// quarter 35 / 30 = 1. Cells whose attribute reaches atrWlk[1] are blocked when their hit
	/// group is -1, else by '#' in the group's 2x2 quarter table. Returns 1 if passable, 0 if
	/// blocked.
	/// </summary>
	int land_hit_chk4_sub(GameLib app, int idx, int x, int y)
	{
		// x,yは自機の移動先のチップ座標
		int w, h_x, h_y;
		int r_pos_x = x % 60;
		int r_pos_y = y % 60;
		x /= 60;
		y /= 60;
		int ret_flg = 0;
		w = map_hit_get(app, 0, x, y, 1);
		if (w >= app.atrWlk[1])
		{
			int hit_grp_no = (int)Glb.Wk.game_system.map_data_get(Glb.Wk.game_system.gameLibWork, x, y);
			hit_grp_no = Glb.Wk.game_system.map_hit_grp_chk(Glb.Wk.game_system.gameLibWork, hit_grp_no);
			if (hit_grp_no == -1)
			{
				ret_flg = 1;	//行けないのでリターン
			}
			else
			{
				// キャラの足元のピクセル地形判定
				char[,] tbl = new char[2, 2];
				r_pos_x = r_pos_x / 30;
				r_pos_y = r_pos_y / 30;
				// 二次元表を一次元表から作成
				tbl[0, 0] = GSYS.char_map_hit_tbl[hit_grp_no, 0];
				tbl[1, 0] = GSYS.char_map_hit_tbl[hit_grp_no, 1];
				tbl[0, 1] = GSYS.char_map_hit_tbl[hit_grp_no, 2];
				tbl[1, 1] = GSYS.char_map_hit_tbl[hit_grp_no, 3];
				if (tbl[r_pos_x, r_pos_y] == '#')
				{
					ret_flg = 1;	//行けないのでリターン
				}
			}
		}
		if (ret_flg == 0) { return 1; } // 次の移動先決定へ
		return 0;

	}

	/// <summary>
	/// Only the player and characters with one of the six listed image numbers are tested; returns
	/// 1 at the first that emy_pos_hit_chk reports touching the cell.
	/// </summary>
	int emy_chr_hit_chk(GameLib app, int emy_x, int emy_y)
	{
		int c;
		int ret_flg = 0;

		for (c = 0; c < app.eveChrCnt; c++)
		{
			if (c == app.plyIdx || app.gchr_image_num[c] == 62 || app.gchr_image_num[c] == 63 || app.gchr_image_num[c] == 64 || app.gchr_image_num[c] == 65 || app.gchr_image_num[c] == 94 || app.gchr_image_num[c] == 95)
			{
				if (emy_pos_hit_chk(app, app.gchr_x[c], app.gchr_y[c], emy_x, emy_y) != 0)
				{
					ret_flg = 1;
					break;
				}
			}
		}
		return ret_flg;
	}

	/// <summary>
	/// Returns {work slot, cell index} for a group, or {-1, -1} when no slot holds it. A random
	/// cell is redrawn while a character stands on it or land_hit_chk4 blocks it at cell * 60;
	/// after KEY_DIR_6 redraws the slot part becomes -1 and the caller places nothing.
	/// </summary>
	int[] emy_pos_get(GameLib app, int group)
	{
		int p, t = 0;
		int[] ret_tbl = new int[] { -1, -1 };
		for (p = 0; p < 100; p++) { if (app.emy_pos_work_idx_tbl[p] == group) { break; } }
		if (p < 100)
		{
			ret_tbl[0] = p;
			ret_tbl[1] = srnd(app) % app.emy_pos_work_idx_cnt[p];
			// The & 255 reads each sbyte cell coordinate as 0 to 255.
			while (emy_chr_hit_chk(app, app.emy_pos_work_tbl[ret_tbl[0]][ret_tbl[1] * 2] & 255, app.emy_pos_work_tbl[ret_tbl[0]][ret_tbl[1] * 2 + 1] & 255) != 0 || land_hit_chk4(app, app.plyIdx, (app.emy_pos_work_tbl[ret_tbl[0]][ret_tbl[1] * 2] & 255) * 60, (app.emy_pos_work_tbl[ret_tbl[0]][ret_tbl[1] * 2 + 1] & 255) * 60) == 0)
			{
				ret_tbl[1] = srnd(app) % app.emy_pos_work_idx_cnt[p];
				if (++t >= KEY_DIR_6)
				{
					ret_tbl[0] = -1;
					break;
				}
			}
		}
		return ret_tbl;


	}

	/// <summary>
	/// Packs each enemy slot into KEY_DIR_16 shorts from 4000: offsets 0–11 hold six wide values as
	/// low and high halves, 12–13 group and scroll stop, 14–17 battle numbers, 18 bonus flag, 19
	/// search level, 20–27 four drop item pairs, 28 image and level bytes, 29 active and direction
	/// bytes.
	/// </summary>
	void emy_data_save(GameLib app)
	{
		int i;
		for (i = 0; i < KEY_DIR_16; i++)
		{
			app.scr_hensu[4000 + i * KEY_DIR_16] = (short)(app.emy_pos_x[i] & 0xFFFF);
			app.scr_hensu[4000 + i * KEY_DIR_16 + 1] = (short)((app.emy_pos_x[i] >> KEY_DIR_2) & 0xFFFF);
			app.scr_hensu[4000 + i * KEY_DIR_16 + 2] = (short)(app.emy_pos_y[i] & 0xFFFF);
			app.scr_hensu[4000 + i * KEY_DIR_16 + 3] = (short)((app.emy_pos_y[i] >> KEY_DIR_2) & 0xFFFF);
			app.scr_hensu[4000 + i * KEY_DIR_16 + 4] = (short)(app.emy_repop_time[i] & 0xFFFF);
			app.scr_hensu[4000 + i * KEY_DIR_16 + 5] = (short)((app.emy_repop_time[i] >> KEY_DIR_2) & 0xFFFF);
			app.scr_hensu[4000 + i * KEY_DIR_16 + 6] = (short)(app.emy_btl_group[i] & 0xFFFF);
			app.scr_hensu[4000 + i * KEY_DIR_16 + 7] = (short)((app.emy_btl_group[i] >> KEY_DIR_2) & 0xFFFF);
			app.scr_hensu[4000 + i * KEY_DIR_16 + 8] = (short)(app.emy_btl_group_idx[i] & 0xFFFF);
			app.scr_hensu[4000 + i * KEY_DIR_16 + 9] = (short)((app.emy_btl_group_idx[i] >> KEY_DIR_2) & 0xFFFF);
			app.scr_hensu[4000 + i * KEY_DIR_16 + 10] = (short)(app.emy_btl_time[i] & 0xFFFF);
			app.scr_hensu[4000 + i * KEY_DIR_16 + 11] = (short)((app.emy_btl_time[i] >> KEY_DIR_2) & 0xFFFF);
			app.scr_hensu[4000 + i * KEY_DIR_16 + 12] = (short)(app.emy_group_no[i]);
			app.scr_hensu[4000 + i * KEY_DIR_16 + 13] = (short)(app.emy_scr_stop[i]);
			int t;
			for (t = 0; t < 4; t++)
			{
				app.scr_hensu[4000 + i * KEY_DIR_16 + 14 + t] = app.emy_btl_no_tbl[i, t];
			}
			app.scr_hensu[4000 + i * KEY_DIR_16 + 18] = app.emy_btl_bonus_flg[i];
			app.scr_hensu[4000 + i * KEY_DIR_16 + 19] = app.emy_btl_search_lv[i];
			for (t = 0; t < 4; t++)
			{
				app.scr_hensu[4000 + i * KEY_DIR_16 + 20 + t * 2] = app.emy_btl_drop_item[i, t, 0];
				app.scr_hensu[4000 + i * KEY_DIR_16 + 21 + t * 2] = app.emy_btl_drop_item[i, t, 1];
			}
			// Two values share one short, high byte then low byte, each cut to 8 bits.
			app.scr_hensu[4000 + i * KEY_DIR_16 + 28] = (short)(((app.emy_chr_img[i] & 255) << 8) | (app.emy_pos_lv[i] & 255));
			app.scr_hensu[4000 + i * KEY_DIR_16 + 29] = (short)(((app.emy_active[i] & 255) << 8) | (app.emy_pos_muki[i] & 255));
		}

		for (i = 0; i < KEY_DIR_16; i++)
		{
			// The four area bytes of each slot follow from 4900, two per short.
			app.scr_hensu[4900 + i * 2] = (short)(((app.emy_pos_set_area[i, 0] & 255) << 8) | (app.emy_pos_set_area[i, 1] & 255));
			app.scr_hensu[4901 + i * 2] = (short)(((app.emy_pos_set_area[i, 2] & 255) << 8) | (app.emy_pos_set_area[i, 3] & 255));
		}
	}

	/// <summary>
	/// Unpacks exactly the layout emy_data_save writes; changing one side without the other
	/// corrupts saved enemies.
	/// </summary>
	void emy_data_load(GameLib app)
	{
		int i;
		for (i = 0; i < KEY_DIR_16; i++)
		{
			app.emy_pos_x[i] = ((app.scr_hensu[4000 + i * KEY_DIR_16 + 1] & 0xFFFF) << KEY_DIR_2) | (app.scr_hensu[4000 + i * KEY_DIR_16] & 0xFFFF);
			app.emy_pos_y[i] = ((app.scr_hensu[4000 + i * KEY_DIR_16 + 3] & 0xFFFF) << KEY_DIR_2) | (app.scr_hensu[4000 + i * KEY_DIR_16 + 2] & 0xFFFF);
			app.emy_repop_time[i] = ((app.scr_hensu[4000 + i * KEY_DIR_16 + 5] & 0xFFFF) << KEY_DIR_2) | (app.scr_hensu[4000 + i * KEY_DIR_16 + 4] & 0xFFFF);
			app.emy_btl_group[i] = ((app.scr_hensu[4000 + i * KEY_DIR_16 + 7] & 0xFFFF) << KEY_DIR_2) | (app.scr_hensu[4000 + i * KEY_DIR_16 + 6] & 0xFFFF);
			app.emy_btl_group_idx[i] = ((app.scr_hensu[4000 + i * KEY_DIR_16 + 9] & 0xFFFF) << KEY_DIR_2) | (app.scr_hensu[4000 + i * KEY_DIR_16 + 8] & 0xFFFF);
			app.emy_btl_time[i] = ((app.scr_hensu[4000 + i * KEY_DIR_16 + 11] & 0xFFFF) << KEY_DIR_2) | (app.scr_hensu[4000 + i * KEY_DIR_16 + 10] & 0xFFFF);
			app.emy_group_no[i] = app.scr_hensu[4000 + i * KEY_DIR_16 + 12];
			app.emy_scr_stop[i] = app.scr_hensu[4000 + i * KEY_DIR_16 + 13];
			int t;
			for (t = 0; t < 4; t++)
			{
				app.emy_btl_no_tbl[i, t] = app.scr_hensu[4000 + i * KEY_DIR_16 + 14 + t];
			}
			app.emy_btl_bonus_flg[i] = app.scr_hensu[4000 + i * KEY_DIR_16 + 18];
			app.emy_btl_search_lv[i] = app.scr_hensu[4000 + i * KEY_DIR_16 + 19];
			for (t = 0; t < 4; t++)
			{
				app.emy_btl_drop_item[i, t, 0] = app.scr_hensu[4000 + i * KEY_DIR_16 + 20 + t * 2];
				app.emy_btl_drop_item[i, t, 1] = app.scr_hensu[4000 + i * KEY_DIR_16 + 21 + t * 2];
			}
			app.emy_chr_img[i] = (short)((app.scr_hensu[4000 + i * KEY_DIR_16 + 28] >> 8) & 255);
			app.emy_pos_lv[i] = (short)(app.scr_hensu[4000 + i * KEY_DIR_16 + 28] & 255);
			// Casting a byte above 127 to sbyte gives a negative value.
			app.emy_active[i] = (sbyte)((app.scr_hensu[4000 + i * KEY_DIR_16 + 29] >> 8) & 255);
			app.emy_pos_muki[i] = (sbyte)(app.scr_hensu[4000 + i * KEY_DIR_16 + 29] & 255);
		}

		for (i = 0; i < KEY_DIR_16; i++)
		{
			app.emy_pos_set_area[i, 0] = (sbyte)((app.scr_hensu[4900 + i * 2] >> 8) & 255);
			app.emy_pos_set_area[i, 1] = (sbyte)(app.scr_hensu[4900 + i * 2] & 255);
			app.emy_pos_set_area[i, 2] = (sbyte)((app.scr_hensu[4901 + i * 2] >> 8) & 255);
			app.emy_pos_set_area[i, 3] = (sbyte)(app.scr_hensu[4901 + i * 2] & 255);
		}
	}

	/// <summary>
	/// Marks every enemy slot free with group -1; mode 0 also drops the current area so the next
	/// emy_pos_area_set reports a change.
	/// </summary>
	void emy_data_init(GameLib app, int mode)
	{
		for (int i = 0; i < KEY_DIR_16; i++)
		{
			app.emy_group_no[i] = -1;
		}
		if (mode == 0) { app.emy_pos_area = -1; }
	}

	/// <summary>
	/// Gives each group slot the area of its first cell, plus 1, using world battle areas when
	/// scr_hensu[299] is 0 or less and map stop areas otherwise, matching emy_pos_area_set so
	/// emy_all_pop can compare them.
	/// </summary>
	void emy_pos_area_init(GameLib app)
	{
		int i;
		if (app.scr_hensu[299] <= 0)
		{
			for (i = 0; i < 100; i++)
			{
				if (app.emy_pos_work_idx_tbl[i] != -1)
				{
					app.emy_pos_work_idx_area[i] = (sbyte)(world_btl_area_chk(app, (short)((app.emy_pos_work_tbl[i][0] & 255) * 60), (short)((app.emy_pos_work_tbl[i][1] & 255) * 60)) + 1);
				}
			}
		}
		else
		{
			for (i = 0; i < 100; i++)
			{
				if (app.emy_pos_work_idx_tbl[i] != -1)
				{
					app.emy_pos_work_idx_area[i] = (sbyte)(map_stop_area_chk(app, ((app.emy_pos_work_tbl[i][0] & 255) * 60), ((app.emy_pos_work_tbl[i][1] & 255) * 60)) + 1);
				}
			}
		}
	}

	/// <summary>
	/// Recomputes the area at x,y the same way emy_pos_area_init does and returns 1 when it differs
	/// from the previous one.
	/// </summary>
	int emy_pos_area_set(GameLib app, int x, int y)
	{
		int t = app.emy_pos_area;
		if (app.scr_hensu[299] <= 0) { app.emy_pos_area = world_btl_area_chk(app, x, y) + 1; }
		else { app.emy_pos_area = map_stop_area_chk(app, x, y) + 1; }

		if (t != app.emy_pos_area) { return 1; }
		return 0;
	}

	/// <summary>
	/// Counts slots with a group that are active; emy_all_pop stores this in scr_hensu[KEY_DIR_24].
	/// </summary>
	int get_emy_pop_cnt(GameLib app)
	{
		int i, cnt = 0;
		for (i = 0; i < KEY_DIR_16; i++)
		{
			if (app.emy_group_no[i] != -1 && app.emy_active[i] != 0) { cnt++; }
		}
		return cnt;
	}

	/// <summary>
	/// Each frame, an active enemy picks a random direction of four once emy_btl_time passes
	/// KEY_ALL_WORK_IDX, counting only without auto-heal, menu or libra mode; a killed one counts
	/// down its respawn time.
	/// </summary>
	void emy_pop_ctrl(GameLib app)
	{
		for (int i = 0; i < KEY_DIR_16; i++)
		{
			if (app.emy_group_no[i] != -1 && app.emy_active[i] != 0)
			{
				if (app.heal_auto_pha == 0 && app.mnuFlg == 0 && app.libra_mode_flg == 0)
				{
					app.emy_btl_time[i]++;
					if (app.emy_btl_time[i] > KEY_ALL_WORK_IDX)
					{
						app.emy_pos_muki[i] = (sbyte)(srnd(app) % 4);
						app.emy_btl_time[i] = 0;
					}
				}
				// The pattern frame is direction * 4 + count / 6, so count 7 shows frame 1 of that
				// direction; a -1 entry restarts the loop at 0.
				app.emy_ani_cnt[i] = (sbyte)((app.emy_ani_cnt[i] + 1) % KEY_DIR_10);
				if (chr_ptn_tbl[app.image_ptn[app.emy_chr_img[i]]][app.emy_pos_muki[i] * 4 + app.emy_ani_cnt[i] / 2 / 3] == -1)
				{
					app.emy_ani_cnt[i] = 0;
				}
			}
			else if (app.emy_repop_time[i] > 0)
			{
				app.emy_repop_time[i]--;
			}
			else
			{
				// An enemy emy_pop_kill took off comes back once its count has run out and a cell is free (nothing called emy_repop).
				// emy_pos_data_set borrows scr_hensu[317] and leaves it -1: a battle asked for keeps its group.
				short btl_group = app.scr_hensu[317];
				emy_repop(app, i);
				app.scr_hensu[317] = btl_group;
			}
		}
	}

	/// <summary>
	/// Makes a live enemy inactive and gives it 100 emy_pop_ctrl frames before respawning; a
	/// negative index or a free or inactive slot is left as is.
	/// </summary>
	void emy_pop_kill(GameLib app, int idx)
	{
		if (idx >= 0 && app.emy_group_no[idx] != -1 && app.emy_active[idx] != 0)
		{
			app.emy_active[idx] = 0;
			app.emy_repop_time[idx] = 100;
		}
	}

	/// <summary>
	/// Only a slot with a group that is inactive respawns; when emy_pos_get finds no cell the slot
	/// is unchanged and the next emy_pop_ctrl call tries again.
	/// </summary>
	void emy_repop(GameLib app, int idx)
	{
		if (app.emy_group_no[idx] != -1 && app.emy_active[idx] == 0)
		{
			int[] ret_tbl = emy_pos_get(app, app.emy_group_no[idx]);
			if (ret_tbl[0] != -1)
			{
				emy_pos_data_set(app, idx, ret_tbl);
			}
		}
	}

	/// <summary>
	/// Lists the groups whose area matches the current one, in slot order, duplicates kept. Each
	/// goes to the first slot already holding it or the first free slot before that, and gets a new
	/// cell; if every slot holds other groups it gets none.
	/// </summary>
	void emy_all_pop(GameLib app)
	{
		int i, j, p = 0;
		short[] pre_group_tbl = new short[100];
		for (i = 0; i < 100; i++)
		{
			if (app.emy_pos_work_idx_tbl[i] != -1 && app.emy_pos_work_idx_area[i] == app.emy_pos_area)
			{
				pre_group_tbl[p++] = app.emy_pos_work_idx_tbl[i];
			}
		}

		for (i = 0; i < p; i++)
		{
			for (j = 0; j < KEY_DIR_16; j++)
			{
				if (app.emy_group_no[j] == -1)
				{
					int[] ret_tbl = emy_pos_get(app, pre_group_tbl[i]);
					if (ret_tbl[0] != -1)
					{
						app.emy_group_no[j] = pre_group_tbl[i];
						emy_pos_data_set(app, j, ret_tbl);
					}
					break;
				}
				else if (app.emy_group_no[j] == pre_group_tbl[i])
				{
					int[] ret_tbl = emy_pos_get(app, app.emy_group_no[j]);
					if (ret_tbl[0] != -1)
					{
						emy_pos_data_set(app, j, ret_tbl);
					}
					break;
				}
			}
		}

		// With encounters off or scr_flg[139] set, every slot with a group is made inactive after
		// placement.
		if (encount_off_chk(app) != 0 || app.scr_flg[139] != 0)
		{
			for (i = 0; i < p; i++)
			{
				for (j = 0; j < KEY_DIR_16; j++)
				{
					if (app.emy_group_no[j] != -1)
					{
						app.emy_active[j] = 0;
					}
				}
			}
		}

		// Saves the placed slots and publishes the live count for scripts.
		emy_data_save(app);
		app.scr_hensu[KEY_DIR_24] = (short)get_emy_pop_cnt(app);
	}

}
