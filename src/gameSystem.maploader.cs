/*
 * The map loader: the work Unity ran as a coroutine on the way into a map. Phase 11 asks for it
 * with coroutine_make_flg 1 (a new map) and game_end_chk with 2 (a move inside the loaded map);
 * phase 12 waits until coroutine_pha and coroutine_make_flg are both 0, and get_res_mode step 8
 * waits while coroutine_pha is 1. map_load_ctrl runs one step per frame from Update: the map files
 * and chip tables, then the map's images, then the script and the character state.
 */
using System;

public partial class gameSystem
{
	private int	map_load_step;

	/// <summary>
	/// One step of the map load per call. Step 0 starts (coroutine_pha 1); a move inside the loaded
	/// map skips the file and image steps. The last step sets coroutine_pha and
	/// coroutine_make_flg back to 0.
	/// </summary>
	private void map_load_ctrl(GameLib app)
	{
		if (coroutine_make_flg == 0)
		{
			return;
		}
		int area = app.scr_hensu[299];
		int place = app.scr_hensu[300];
		switch (map_load_step)
		{
		case 0:
			coroutine_pha = 1;
			map_load_step = (coroutine_make_flg == 2 && app.fldNum == area && app.plaNum == place) ? 3 : 1;
			break;
		case 1:
			map_load_rows_make(app);
			// gctrl_map_png_set builds chgWlk, which the layout reader translates through.
			gctrl_map_png_set(app, area, place);
			gctrl_map_ptn_tbl_get(app, area, place);
			gctrl_map_height_get(app, area, place);
			gctrl_map_worp_get(app, area, place);
			gctrl_map_stop_get(app, area, place);
			map_load_layer_clr(app);
			map_load_emy_get(app, area, place);
			app.fldNum = area;
			app.plaNum = place;
			// The map code that warps compare with worpMap: area << 2 | place.
			app.mapNum = (short)(((area & 0x3f) << 2) | place);
			map_load_cobweb_make(app);
			map_load_step = 2;
			break;
		case 2:
			// Phase 11 freed the field character sheets and the map-dependent sheets.
			map_chr_img_set(app, area);
			char_font_set(app, (area <= 0) ? KEY_DIR_18 : USER_KEY_BUTTON_MAX);
			mini_map_png_clr(app);
			map_load_step = 3;
			break;
		case 3:
			gchr_init(app);
			gctrl_gchr_init(app);
			// Both clear every warp: the map's own are made again (a move inside the map skips step 1).
			app.map_worp_make_flg = 0;
			sp_chr_init(app);
			// No boss-fight power-up carries into a map (nothing else starts it at -1).
			bos_war_item_init(app);
			emy_pos_init(app);
			map_load_emy_pos_make(app);
			// The enemy slots start empty (-1); making the player pops the map's enemies into them.
			emy_data_init(app, 0);
			emy_pos_area_init(app);
			init_eve_field_map_tbl(app);
			map_load_script(app, area, place);
			home_map_set(app, app.mapNum);
			// View 0 follows the player over the whole screen; the first field frame centres it
			// (gctrl_gchr_init leaves next_sroll_init set).
			gctrl_map_stop_set(app, app.gchr_x[app.plyIdx], app.gchr_y[app.plyIdx]);
			gctrl_v2_scr_data_set(app, 0, app.plyIdx, 0, 0, app.map_put_size_x, app.map_put_size_y,
				app.map_put_size_x * app.map_cel_size, app.map_put_size_y * app.map_cel_size);
			gctrl_v2_scr_stop_set(app, 0, app.scr_min_x, app.scr_min_y, app.scr_max_x, app.scr_max_y);
			// The map's name (scr_hensu[260]) shows on entering it, with a floor for a numbered
			// place; not when it is the name already shown or a message warp cancelled it.
			map_name_floor_chk(app, place);
			map_name_chk(app, app.scr_hensu[260]);
			game_map_show_init(app);
			app.map_rewrite_flg = 1;
			// A tap made on an earlier screen must not become a walk target in this map.
			touch_pos_clr();
			map_load_step = 0;
			coroutine_pha = 0;
			coroutine_make_flg = 0;
			break;
		}
	}

	/// <summary>
	/// Makes, on the first load, the rows of the per-map arrays the loader and the field fill that
	/// nothing else makes (gctrl_mem_init makes only the base layers' rows): the layers below,
	/// scroll rectangles, warps, chest counts, field monster sheets, top messages, warp targets and
	/// choice rectangles.
	/// </summary>
	private void map_load_rows_make(GameLib app)
	{
		for (int i = 0; i < app.map_ex_data.Length; i++)
		{
			app.map_ex_data[i] = app.map_ex_data[i] ?? new sbyte[SYS_KEY_BUTTON_ON];
			app.map_ex2_data[i] = app.map_ex2_data[i] ?? new sbyte[SYS_KEY_BUTTON_ON];
			app.map_emy_data[i] = app.map_emy_data[i] ?? new sbyte[SYS_KEY_BUTTON_ON];
			app.map_ex_data_hit[i] = app.map_ex_data_hit[i] ?? new short[SYS_KEY_BUTTON_ON];
		}
		for (int i = 0; i < app.scr_stop.Length; i++)
		{
			app.scr_stop[i] = app.scr_stop[i] ?? new short[4];
		}
		for (int i = 0; i < app.map_worp.Length; i++)
		{
			app.map_worp[i] = app.map_worp[i] ?? new sbyte[11];
		}
		for (int i = 0; i < app.map_item_max_keep_tbl.Length; i++)
		{
			app.map_item_max_keep_tbl[i] = app.map_item_max_keep_tbl[i] ?? new sbyte[2];
		}
		for (int i = 0; i < app.map_mon_put_dat.Length; i++)
		{
			app.map_mon_put_dat[i] = app.map_mon_put_dat[i] ?? new short[2];
		}
		for (int i = 0; i < app.map_mon_pat_tbl.Length; i++)
		{
			app.map_mon_pat_tbl[i] = app.map_mon_pat_tbl[i] ?? new short[6];
		}
		for (int i = 0; i < app.top_msg_tbl.Length; i++)
		{
			app.top_msg_tbl[i] = app.top_msg_tbl[i] ?? new short[8];
		}
		for (int i = 0; i < app.worp_para.Length; i++)
		{
			app.worp_para[i] = app.worp_para[i] ?? new int[4];
		}
		for (int i = 0; i < app.uin_posi.Length; i++)
		{
			app.uin_posi[i] = app.uin_posi[i] ?? new short[4];
		}
	}

	/// <summary>
	/// The overlay chip, third and encounter layers are emptied (-1 is "none" for each of them);
	/// map_load_emy_get then reads the encounter layer.
	/// </summary>
	private void map_load_layer_clr(GameLib app)
	{
		for (int x = 0; x < app.map_size_x; x++)
		{
			for (int y = 0; y < app.map_size_y; y++)
			{
				app.map_ex_data[x][y] = -1;
				app.map_ex2_data[x][y] = -1;
				app.map_emy_data[x][y] = -1;
			}
		}
	}

	/// <summary>
	/// Reads the encounter layer into map_emy_data: bytes 0 and 1 the width and height, then one
	/// signed byte a cell, row-major, -1 for none. It is taken as data kind 1: GameLib declares the
	/// per-cell layers no reader fills as map_emy_data, map_ex_data, map_ex2_data, map_ex_data_hit
	/// (gameSystem.game_lib.cs), and in that order they fall on the kinds without a reader, 1, 2, 5, 6.
	/// </summary>
	private void map_load_emy_get(GameLib app, int area, int place)
	{
		if (map_data_read(app, 1, gctrl_map_idx_get(app, area, place), app.any_buff) > 0)
		{
			int sx = app.any_buff[0] & 255;
			int sy = app.any_buff[1] & 255;
			for (int y = 0; y < sy; y++)
			{
				for (int x = 0; x < sx; x++)
				{
					app.map_emy_data[x][y] = app.any_buff[2 + y * sx + x];
				}
			}
		}
	}

	/// <summary>
	/// Gathers the cells of each encounter group into the enemy position work (emy_pos_get draws
	/// a visible enemy's cell from its group's list: idx_tbl the group, tbl the x, y byte pairs,
	/// idx_cnt their count); a map with any group has visible enemies (map_emy_flg).
	/// </summary>
	private void map_load_emy_pos_make(GameLib app)
	{
		app.map_emy_flg = 0;
		for (int y = 0; y < app.map_size_y; y++)
		{
			for (int x = 0; x < app.map_size_x; x++)
			{
				int grp = app.map_emy_data[x][y];
				if (grp < 0)
				{
					continue;
				}
				int p = 0;
				while (app.emy_pos_work_idx_tbl[p] != grp && app.emy_pos_work_idx_tbl[p] != -1)
				{
					p++;
				}
				app.emy_pos_work_idx_tbl[p] = (sbyte)grp;
				app.emy_pos_work_tbl[p][app.emy_pos_work_idx_cnt[p] * 2] = (sbyte)x;
				app.emy_pos_work_tbl[p][app.emy_pos_work_idx_cnt[p] * 2 + 1] = (sbyte)y;
				app.emy_pos_work_idx_cnt[p]++;
				app.map_emy_flg = 1;
			}
		}
	}

	/// <summary>
	/// Builds the map's webs (the cobweb_tbl row of its map code; none without one) into
	/// cobweb_ctrl_work: each web a pixel rectangle over a grid of 60-pixel cells, act 1, whose
	/// pattern (ptn_mem) cobweb_ptn_make chooses, first alone and then from the neighbours; a web
	/// spun from the start (ini) shows it (ptn), else ptn is -1 until a character spins it.
	/// </summary>
	private void map_load_cobweb_make(GameLib app)
	{
		cobweb_ctrl_cnt = 0;
		foreach (COBWEB_TBL tbl in cobweb_tbl)
		{
			if (tbl.mapNum != app.mapNum)
			{
				continue;
			}
			cobweb_ctrl_work = new COBWEB_CTRL[tbl.adr.Length];
			foreach (COBWEB_DAT d in tbl.adr)
			{
				COBWEB_CTRL c = new COBWEB_CTRL { typ = d.typ, ini = d.ini, ptntyp = d.ptntyp, posX = d.posX, posY = d.posY, sizX = d.sizX, sizY = d.sizY,
					mapX = (short)(d.posX / 60), mapY = (short)(d.posY / 60), cntX = (short)(d.sizX / 60), cntY = (short)(d.sizY / 60) };
				c.tcb = new COBWEB_TCB[c.cntX * c.cntY];
				for (int step = 0; step < 2; step++)
				{
					for (int i = 0; i < c.tcb.Length; i++)
					{
						c.tcb[i] = c.tcb[i] ?? new COBWEB_TCB { act = 1, par = 100 };
						c.tcb[i].ptn_mem = (sbyte)cobweb_ptn_make(app, c, (short)(c.mapX + i % c.cntX), (short)(c.mapY + i / c.cntX), step);
						c.tcb[i].ptn = (c.ini != 0) ? c.tcb[i].ptn_mem : (sbyte)-1;
					}
				}
				cobweb_ctrl_work[cobweb_ctrl_cnt++] = c;
			}
		}
	}

	/// <summary>
	/// Copies the map's script (file "scr_AA_P", area and place) into scr_data and starts it at its
	/// first label; a missing file leaves an empty script.
	/// </summary>
	private void map_load_script(GameLib app, int area, int place)
	{
		int size;
		byte[] buff = sysFile.fread_buff(string.Format("scr_{0:D2}_{1}", area, place), out size);
		size = Math.Min(size, app.scr_data.Length);
		Array.Clear(app.scr_data, 0, app.scr_data.Length);
		for (int i = 0; i < size; i++)
		{
			app.scr_data[i] = (sbyte)buff[i];
		}
		scr_init(app, gctrl_map_idx_get(app, area, place), size);
	}
}
