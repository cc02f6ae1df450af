public partial class gameSystem
{
	private int[][]	face_pos_tbl							= {};
	private int[]	face_ptn_ofs_tbl						= {};
	/// <summary>
	/// Set elsewhere; game_save clears it and then calls kakin_point_update, but only for a regular
	/// slot save (save_no below 3 or above 3).
	/// </summary>
	private bool	kakin_point_henkou;
	private string[][]	map_ptn_file_tbl						= {new string[] {"m20_0_lay", "m20_0_emy", "", "m20_0_stp", "m20_0_wrp", "", "", "m20_0_hgt"}, new string[] {"m20_1_lay", "m20_1_emy", "", "m20_1_stp", "m20_1_wrp", "", "", "m20_1_hgt"}, new string[] {"m29_0_lay", "m29_0_emy", "", "m29_0_stp", "m29_0_wrp", "", "", "m29_0_hgt"}};	// placeholder: area 20 places 0 and 1, area 29 place 0 (the arena); kinds 2, 5, 6 have no reader
	/// <summary>
	/// One row per area (row index is scr_hensu[299] minus 1), read as pairs of block number and
	/// the value map_zoom_limit_chk returns for that block.
	/// </summary>
	private int[][]	map_zoom_limit_tbl					= {};
	/// <summary>
	/// Speeds are in units of 1/65535 pixel, matching title_bg_x. 65535 moves a sprite 1 pixel per
	/// frame, 98302 about 1.5 and 131070 exactly 2.
	/// </summary>
	private int[]	title_bg_spd_tbl						= { 65535, 98302, 131070 };
	private int[]	title_bg_y_tbl						= { 40, 100, 160, 220 };
	/// <summary>
	/// Row layout used by top_half_draw: [0] flag index (negative means no flag needed), [1] area,
	/// [2] RGB, [3] alpha percent, [4] alpha mode, [5 onward] block numbers.
	/// </summary>
	private int[][]	top_half_area_tbl					= {};
	/// <summary>
	/// Set by twitter_req; it picks the text in twitter_str_get and decides in twitter_ctrl whether
	/// a sys_save byte is marked.
	/// </summary>
	private int	twitter_req_mode;
	private int	twitter_req_time;
	/// <summary>
	/// Highlighted answer in the share prompt; answer 0 is the one that posts.
	/// </summary>
	private int	twitter_sel_idx;
	private int[,]	world_ride_map_flg_idx_tbl			= new int[,] {{-1}, {-1}, {-1}, {-1}};	// placeholder: no vehicle on the map (modes 0-3, world 0)
	private int[,]	world_ride_pos_idx_tbl				= new int[,] {{-1}, {-1}, {-1}, {-1}, {-1}, {-1}, {-1}, {-1}};	// placeholder: no vehicle positions (world 0)
	/// <summary>
	/// Tints the whole screen with a translucent colour when a table row matches the current area,
	/// its flag condition holds and it lists the block the player stands in. Only the first
	/// matching row is drawn.
	/// </summary>
	void top_half_draw(GameLib app)
	{
		int i, j;
		int block = map_stop_area_chk(app, app.gchr_x[app.plyIdx], app.gchr_y[app.plyIdx]);
		{
			int tbl_len = top_half_area_tbl.Length;
			for (i = 0; i < tbl_len; i++)
			{
				if (top_half_area_tbl[i][1] == app.scr_hensu[299])
				{
					// A negative flag index makes the row apply without checking any flag.
					if (top_half_area_tbl[i][0] < 0 || app.scr_flg[top_half_area_tbl[i][0]] != 0)
					{
						int subtbl_len = top_half_area_tbl[i].Length;
						// The scan starts at column 5 because columns 0 to 4 hold the row header.
						for (j = 5; j < subtbl_len; j++)
						{
							if (top_half_area_tbl[i][j] == block)
							{
								break;
							}
						}
						// j stops below the row length only when the block was found.
						if (j < subtbl_len)
						{
							shared_data.alpha_mode = (sbyte)top_half_area_tbl[i][4];
							// The alpha percent becomes a 0 to 255 value before it is shifted into
							// the colour. For example, 50 percent gives 50*255/100 = 127.
							fillRectRGB(-screen_ofx, -screen_ofy, screen_width, screen_height, (top_half_area_tbl[i][2] | ((top_half_area_tbl[i][3] * 255 / 100) << KEY_DIR_10)), 0, 1);
							// Restores the alpha mode so later draws are not blended the same way.
							shared_data.alpha_mode = 0;
							break;
						}
					}
				}
			}
		}
	}

	short get_ply_ptn(GameLib app, int chr)
	{
		// The pattern number is the character number offset by KEY_DIR_MAX; app is not read.
		short ptn = (short)(KEY_DIR_MAX + chr);
		return ptn;
	}

	/// <summary>
	/// Thin wrapper over get_item_icon, so -1 is returned for an item outside every range.
	/// </summary>
	int item_icon_ptn_get(GameLib app, int item_no)
	{
		int ptn;
		ptn = get_item_icon(item_no);
		return ptn;
	}

	/// <summary>
	/// Places three drifting title sprites at random positions. srnd state is restored afterwards,
	/// so the game's random sequence is the same as if this had never run.
	/// </summary>
	void draw_title_init(GameLib app)
	{
		int i, j;
		int[] x_poss = { 200, 400, 600, 800 };
		long old_srnd_x, old_srnd_y, old_srnd_z, old_srnd_w;
		System.DateTime dt = System.DateTime.Now;
		app.title_bg_cnt = 0;
		app.title_bg_cnt2 = 0;
		app.title_bg_add = 32767;
		for (i = 0; i < 10; i++)
		{
			app.title_bg_use[i] = 0;
		}
		// Saves the generator state before the extra draws below.
		old_srnd_x = app.srnd_x[0];
		old_srnd_y = app.srnd_y[0];
		old_srnd_z = app.srnd_z[0];
		old_srnd_w = app.srnd_w[0];
		// Advancing the stream by 0 to 99 steps, taken from the clock's milliseconds, varies the
		// layout between launches.
		j = dt.Millisecond % 100;
		for (i = 0; i < j; i++)
		{
			srnd(app);
		}
		for (i = 0; i < 3; i++)
		{
			app.title_bg_use[i] = 1;
			// x is stored scaled by 65535. For example, x_poss 400 with i = 1 gives (400 +
			// KEY_DIR_16) * 65535.
			app.title_bg_x[i] = ((x_poss[(int)(srnd(app) % 4)]) + i * KEY_DIR_16) * 65535;
			app.title_bg_y[i] = title_bg_y_tbl[(int)(srnd(app) % 4)];
			app.title_bg_spd[i] = title_bg_spd_tbl[(int)(srnd(app) % 3)];
		}
		app.srnd_x[0] = old_srnd_x;
		app.srnd_y[0] = old_srnd_y;
		app.srnd_z[0] = old_srnd_z;
		app.srnd_w[0] = old_srnd_w;
	}

	/// <summary>
	/// Draws the scaled background, up to ten sprites drifting left, the logo revealed strip by
	/// strip, and image 3 centred near the bottom.
	/// </summary>
	void draw_title(GameLib app)
	{
		int alpha, part_w, loop, i, x;
		int ofy;
		ofy = 10;
		// Clipping is off so the background, placed at -88,-40 and stretched to 1136x720, can
		// cover past the screen edges.
		clip_enable_flg = false;
		{
			SprReqSubF(shared_data.all_img[2], -88, -40, -1, -1, -1, -1, 0, 0, 1136f / Iget_image_width(2), 720f / Iget_image_height(2), 0, -1, 0, 100, 100);
		}
		clip_enable_flg = true;
		// all_ptn[loop] to all_ptn[loop + 3] are read as the source x, y, width and height of the
		// sprite pattern.
		loop = 1416;
		// Every 1000 frames one sprite enters at the right edge, in the first free slot. If all
		// ten slots are in use, nothing spawns.
		if ((app.title_bg_cnt2 % 1000) == 0)
		{
			for (i = 0; i < 10; i++)
			{
				if (app.title_bg_use[i] == 0)
				{
					app.title_bg_use[i] = 1;
					app.title_bg_x[i] = (screen_width * 65535);
					app.title_bg_y[i] = title_bg_y_tbl[(int)(srnd(app) % 4)];
					app.title_bg_spd[i] = title_bg_spd_tbl[(int)(srnd(app) % 3)];
					break;
				}
			}
		}
		app.title_bg_cnt2++;
		// 30000 is a multiple of 1000, so wrapping the counter keeps the spawn rhythm unbroken.
		if (app.title_bg_cnt2 >= 30000)
		{
			app.title_bg_cnt2 = 0;
		}
		for (i = 0; i < 10; i++)
		{
			if (app.title_bg_use[i] != 0)
			{
				SprReqSubRGB(shared_data.all_img[app.all_idx[354]], (int)(app.title_bg_x[i] / 65535), app.title_bg_y[i], app.all_ptn[loop], app.all_ptn[loop + 1], app.all_ptn[loop + 2], app.all_ptn[loop + 3]
					, 0, 0, 1f, 1f, 0, 0, 0, 100, 0xffffff);
				app.title_bg_x[i] -= app.title_bg_spd[i];
				// A slot is freed once the sprite's right edge has passed the left edge of the
				// visible area.
				if (((app.title_bg_x[i] / 65535) < (-screen_ofx - app.all_ptn[loop + 2])))
				{
					app.title_bg_use[i] = 0;
				}
			}
		}
		// logo_cnt of -1 means the reveal is finished, and the whole logo is drawn in one call
		// below.
		if (app.logo_cnt != -1)
		{
			loop = 1396;
			app.logo_cnt++;
			x = 0;
			{
				// Last index of the 10-pixel strips. For example, width 95 gives (104/10) - 1 = 9,
				// so strips 0 to 9.
				int countVar_up = (((app.all_ptn[loop + 2]) + 9) / 10) - 1;
				i = 0;
				while (i <= countVar_up)
				{
					if (app.logo_cnt > i)
					{
						// Strip i begins fading in i frames after strip 0, with alpha rising 2 per
						// frame. Strip 0 at logo_cnt 51 has alpha 102 and counts as opaque.
						alpha = (app.logo_cnt - i) * 2;
						if (alpha > 100)
						{
							// Earlier strips always have higher alpha, so the opaque strips form a
							// leading run; x ends as its length. When that run covers the full
							// width, the reveal ends.
							x = i + 1;
							if ((x * 10) >= app.all_ptn[loop + 2])
							{
								app.logo_cnt = -1;
							}
						}
						else
						{
							part_w = 10;
							// Only the last strip can be narrower. With width 95, strip 9 gets 95
							// - 90 = 5 pixels.
							if (((i * 10) + 10) > app.all_ptn[loop + 2])
							{
								part_w = app.all_ptn[loop + 2] - (i * 10);
							}
							SprReqSub(shared_data.all_img[app.all_idx[349]], (480 - app.all_ptn[loop + 2] / 2) + (i * 10), -screen_ofy + ofy, app.all_ptn[loop] + (i * 10), app.all_ptn[loop + 1], part_w, app.all_ptn[loop + 3]
								, 0, 0, 100, 100, 0, -1, 0, alpha, 100);
						}
					}
					i++;
				}
			}
			// The opaque leading run is drawn as a single sprite x*10 pixels wide, at full alpha.
			if (x > 0)
			{
				SprReqSub(shared_data.all_img[app.all_idx[349]], (480 - app.all_ptn[loop + 2] / 2), -screen_ofy + ofy, app.all_ptn[loop], app.all_ptn[loop + 1], x * 10, app.all_ptn[loop + 3]
					, 0, 0, 100, 100, 0, -1, 0, 100, 100);
			}
		}
		else
		{
			draw_ptn(app, 349, (480 - get_ptn_width(app, 349) / 2), -screen_ofy + ofy);
		}
		_drawImageNum(app, 3, 480 - Iget_image_width(3) / 2, 610 + screen_ofy);
	}

	/// <summary>
	/// Writes the script flags and variables to the slot for save_no and returns the result of
	/// data_idx_save, with any negative result turned into -1. save_no 3 is handled apart from the
	/// regular slots.
	/// </summary>
	int game_save(GameLib app, long timew, int save_no)
	{
		int i, slot_no, ret, sys_ret;
		int[] slot = { 0, 5 };
		ret = 1;
		// Slot mapping: save_no 0 to 3 goes to slots 0 to 3, and save_no 4 or more goes to slots
		// from 5 (4 becomes 5, 5 becomes 6). The file index is 2 + slot. game_load uses the same
		// mapping.
		if (save_no <= 3)
		{
			slot_no = slot[0] + save_no;
		}
		else
		{
			slot_no = slot[1] + ((save_no - 3) - 1);
		}
		app.startGameTime = currentTimeMillis();
		// The raw time value is spread over four 16-bit script variables using shifts given by
		// these constants.
		app.scr_hensu[280] = (short)((timew) & 0xffff);
		app.scr_hensu[281] = (short)((timew >> KEY_DIR_2) & 0xffff);
		app.scr_hensu[282] = (short)((timew >> KEY_DIR_18) & 0xffff);
		app.scr_hensu[283] = (short)((timew >> KEY_DIR_SHARP) & 0xffff);
		// Converts milliseconds to seconds, keeping hours in 284 and the seconds within the hour
		// in 285. For example, 7384000 gives 7384 s, so 284 = 2 and 285 = 184.
		timew /= 1000;
		app.scr_hensu[284] = (short)(timew / 3600);
		timew = timew % 3600;
		app.scr_hensu[285] = (short)(timew);
		// Runs before the copy below so its writes are part of the snapshot.
		sp_chr_save(app, app.scr_hensu[299], app.scr_hensu[300]);
		// The floor-damage state is stored only while a pattern is active; otherwise the saved
		// values are left as they were.
		if (app.yuka_dam_ptn != -1)
		{
			app.scr_hensu[1083] = app.yuka_dam_posx;
			app.scr_hensu[1084] = app.yuka_dam_posy;
			app.scr_hensu[1082] = app.yuka_dam_ptn;
		}
		if (save_no != 0x3)
		{
			app.scr_hensu[765] = get_now_quest(app, app.scr_flg, 0);
		}
		// The mem_* copies are taken here. For save_no 3, the position values are then written to
		// both copies so they match. For other slots, q_save runs after the copy.
		for (i = 0; i < 2000; i++)
		{
			app.mem_flg[i] = app.scr_flg[i];
		}
		for (i = 0; i < 6000; i++)
		{
			app.mem_hensu[i] = app.scr_hensu[i];
		}
		if (save_no == 0x3)
		{
			if (app.clr_save_flg == 0)
			{
				app.mem_hensu[294] = app.scr_hensu[294] = app.gchr_object_x[app.plyIdx];
				app.mem_hensu[295] = app.scr_hensu[295] = app.gchr_object_y[app.plyIdx];
				app.mem_hensu[1110] = app.scr_hensu[1110] = app.gchr_muki[app.plyIdx];
			}
		}
		else
		{
			q_save(app, app.scr_hensu[294], app.scr_hensu[295], app.scr_hensu[1110]);
		}
		// Buffer layout: 2000 flag bytes, then the 6000 shorts as bytes starting at offset 2000,
		// making 14000 bytes.
		data_move_byte2byte(app.any_buff, app.scr_flg, 0, 0, 2000);
		data_move_short2byte(app.any_buff, app.scr_hensu, 2000, 0, 6000);
		sys_ret = data_idx_save(app, app.any_buff, 2 + slot_no, 0, 14000);
		// Regular slots record the last slot used in sys_save[4]. Numbers above 3 are stored minus
		// one, so save_no 4 is stored as 3.
		if (((save_no < 3) || (save_no > 0x3)))
		{
			if (save_no < 3)
			{
				app.sys_save[4] = (sbyte)save_no;
			}
			else
			{
				app.sys_save[4] = (sbyte)(save_no - 1);
			}
			data_idx_save(app, app.sys_save, 0, 0, SYS_KEY_BUTTON_ON);
			data_idx_save_short(app, app.kakin_hensu, 6, 0, app.kakin_hensu.Length);
			if (kakin_point_henkou)
			{
				kakin_point_henkou = false;
				kakin_point_update(app);
			}
		}
		else if ((save_no == 0x3) && (sys_ret > 0))
		{
			app.sys_save[KEY_DIR_3] = 1;
			data_idx_save(app, app.sys_save, 0, 0, SYS_KEY_BUTTON_ON);
		}
		if ((sys_ret < 0) || (ret < 0))
		{
			sys_ret = -1;
		}
		return sys_ret;
	}

	/// <summary>
	/// Reads the slot for load_no back into the script flags and variables, then resets some
	/// session values and hands over to load_set.
	/// </summary>
	void game_load(GameLib app, int load_no)
	{
		int i, slot_no;
		int[] slot = { 0, 5 };
		if (load_no <= 3)
		{
			slot_no = slot[0] + load_no;
		}
		else
		{
			slot_no = slot[1] + ((load_no - 3) - 1);
		}
		// Both the live and mem copies are zeroed first, so any part the read leaves untouched
		// stays 0.
		for (i = 0; i < 2000; i++)
		{
			app.mem_flg[i] = app.scr_flg[i] = 0;
		}
		for (i = 0; i < 6000; i++)
		{
			app.mem_hensu[i] = app.scr_hensu[i] = 0;
		}
		data_idx_load(app, app.any_buff, 2 + slot_no, 14000);
		data_move_byte2byte(app.scr_flg, app.any_buff, 0, 0, 2000);
		data_move_byte2short(app.scr_hensu, app.any_buff, 0, 2000, 6000);
		// The saved value of scr_flg[KEY_DIR_15] is always replaced from crack_flg.
		if (shared_data.crack_flg == 0)
		{
			app.scr_flg[KEY_DIR_15] = 0;
		}
		else
		{
			app.scr_flg[KEY_DIR_15] = 1;
		}
		app.scr_hensu[59] = 0;
		// Priority: crack_flg gives 2, otherwise sys_save[KEY_DIR_18] gives 1, otherwise 0.
		app.scr_flg[185] = 0;
		if (shared_data.crack_flg != 0)
		{
			app.scr_flg[185] = 2;
		}
		else if ((app.sys_save[KEY_DIR_18]) != 0)
		{
			app.scr_flg[185] = 1;
		}
		// Regular slots go straight to load_set(false). Slot 3 first mirrors the loaded data into
		// mem_flg and mem_hensu, then calls load_set(true).
		if (((load_no < 3) || (load_no > 3)))
		{
			load_set(app, false);
		}
		else
		{
			for (i = 0; i < 2000; i++)
			{
				app.mem_flg[i] = app.scr_flg[i];
			}
			for (i = 0; i < 6000; i++)
			{
				app.mem_hensu[i] = app.scr_hensu[i];
			}
			load_set(app, true);
		}
		game_q_save_flg = 1;
		app.bk_layer_zoom = 0f;
		app.game_load_flg = 1;
		trophy_data_chk(app, -1);
	}

	/// <summary>
	/// Returns 1 when the file savedata5 exists under mem_path. Only its existence is checked, not
	/// its content.
	/// </summary>
	int quick_save_chk(GameLib app)
	{
		int ret;
		string path;
		ret = 0;
		path = mem_path + string.Format("savedata{0}", 5);
		if (System.IO.File.Exists(path))
		{
			ret = 1;
		}
		return ret;
	}

	void cock_half_wait_init(GameLib app)
	{
		// A held direction (key_deg other than -1) or an iCade move key clears the wait. Otherwise
		// the wait is set to KEY_DIR_26 at full alpha.
		if (shared_data.key_deg != -1 || icade_move_key_on())
		{
			app.cock_half_wait = 0;
		}
		else
		{
			app.cock_half_wait = KEY_DIR_26;
			app.cock_draw_alpha = 100;
		}
	}

	/// <summary>
	/// Reads up to 0x80000 bytes of the file for area idx and kind type into data, returning
	/// file_read's result. An empty name returns 1 and leaves data untouched.
	/// </summary>
	int map_data_read(GameLib app, int type, int idx, sbyte[] data)
	{
		int ret = -1;
		if (map_ptn_file_tbl[idx][type].Length > 0)
		{
			ret = file_read(map_ptn_file_tbl[idx][type], data, 0, 0x80000);
		}
		else
		{
			ret = 1;
		}
		return ret;
	}

	/// <summary>
	/// Returns 10 unless the current area's row lists the player's block, in which case the paired
	/// value is returned. Area 0 always gives 10.
	/// </summary>
	int map_zoom_limit_chk(GameLib app)
	{
		int i;
		int block;
		int alpha = 10;
		if (app.scr_hensu[299] > 0)
		{
			block = map_stop_area_chk(app, app.gchr_x[app.plyIdx], app.gchr_y[app.plyIdx]);
			// Steps by 2 because the row holds block and value pairs; the first match wins.
			for (i = 0; i < map_zoom_limit_tbl[app.scr_hensu[299] - 1].Length; i += 2)
			{
				if (map_zoom_limit_tbl[app.scr_hensu[299] - 1][i] == block)
				{
					alpha = (int)map_zoom_limit_tbl[app.scr_hensu[299] - 1][i + 1];
					break;
				}
			}
		}
		return alpha;
	}

	/// <summary>
	/// While pad_chg_wait is positive, pattern 176 is drawn with no touch key. Otherwise pattern
	/// 175 is drawn and registered as touch key KEY_DIR_21.
	/// </summary>
	void pad_chg_draw(GameLib app, int alpha)
	{
		int rat = 100, dr_w, dr_h;
		int dr_ofx = 0, dr_ofy = 0;
		if (app.key_pad_chg_draw != 0)
		{
			if (app.pad_chg_wait > 0)
			{
				draw_ptn_sub2(app, 176, (890 + screen_ofx), (435 - screen_ofy), KEY_DIR_ANA_ALL, KEY_DIR_ANA_ALL, 0, alpha, 100, 0, 0, 0, 0, 0, 0);
			}
			else
			{
				if ((app.joy & key_idx_flg_tbl[KEY_DIR_21]) != 0)
				{
					// When the key is held, the button shrinks to rat percent. The offsets are
					// half the lost width and height, which keeps the shrunken button centred.
					rat = KEY_ALL_WORK_IDX;
					dr_w = get_ptn_width(app, 175) / 2;
					dr_h = get_ptn_height(app, 175) / 2;
					dr_ofx = (dr_w - dr_w * rat / 100) / 2;
					dr_ofy = (dr_h - dr_h * rat / 100) / 2;
				}
				draw_ptn_sub2(app, 175, (((890 + screen_ofx) + dr_ofx)), (((435 - screen_ofy) + dr_ofy)), (KEY_DIR_ANA_ALL * rat / 100), (KEY_DIR_ANA_ALL * rat / 100), 0, alpha, 100, 0, 0, 0, 0, 0, 0);
				sys_key_req(KEY_DIR_21, (890 + screen_ofx), (435 - screen_ofy), get_ptn_width(app, 175) / 2, get_ptn_height(app, 175) / 2, 1, 2);
			}
		}
	}

	/// <summary>
	/// The toggle fires only when no player destination is pending (both -1) and no previous toggle
	/// is still waiting.
	/// </summary>
	void pad_chg_chk(GameLib app)
	{
		if ((app.key_pad_chg_draw != 0) && ((app.joyTrg & _KEY_DIR_21) != 0) && (app.pad_chg_wait == 0) && (app.ply_next_pos_x == -1) && (app.ply_next_pos_y == -1))
		{
			snd_req_sub(app, KEY_DIR_9, 1);
			ply_next_pos_init(app);
			GSYS.route_ctrl_init(1);
			zoom_tx = zoom_ty = -1;
			// A value of 1 or less is replaced with sys_save[KEY_DIR_28] + 2; any larger value is
			// set back from sys_save[62].
			if (app.sys_save[KEY_DIR_14] <= 1)
			{
				app.sys_save[KEY_DIR_14] = (sbyte)(app.sys_save[KEY_DIR_28] + 2);
			}
			else
			{
				app.sys_save[KEY_DIR_14] = app.sys_save[62];
			}
			// Blocks repeat toggles, and makes pad_chg_draw show pattern 176, until the wait
			// returns to 0.
			app.pad_chg_wait = 5;
		}
	}

	/// <summary>
	/// Casts party heal skills outside battle. It returns 1 if nobody lacks HP, 2 if nobody can
	/// cast, 0 once everyone is full, and 3 if it runs out of casters while HP is still missing.
	/// </summary>
	int hp_auto_heal(GameLib app)
	{
		int i, j, k, n, chr, user, target, item_no;
		int num = 3;
		int pos;
		int hp_lack = 0;
		int hp_max, sp_cost, heal, start, end, pass, use_item;
		int[][] item_tbl = { new int[] { KEY_DIR_1, KEY_DIR_2, KEY_DIR_3, KEY_DIR_4 }, new int[] { KEY_DIR_20, KEY_DIR_21, KEY_DIR_22, KEY_DIR_23 } };
		// Indexed by the character number, so character numbers must be 0 to 5. Column j 0 holds
		// the single-target heal and column 1 the group heal, each as cost, amount and skill.
		int[,,] item_data = new int[6, 2, 3];
		int idx_num = 0;
		int idx2_num = 0;
		int[] idx = new int[6];
		int[] idx2 = new int[6];

		// The scan runs at most twice. It stops after the first pass if nobody lacks HP or any
		// caster is found.
		for (pass = 0; pass < 2; pass++)
		{
			hp_lack = 0;
			idx_num = 0;
			idx2_num = 0;
			for (i = 0; i < 6; i++)
			{
				chr = app.scr_hensu[269 + i];
				if (chr != -1)
				{
					use_skill_list_set(app, KEY_DIR_17, chr, 0);
					for (j = 0; j < item_tbl.Length; j++)
					{
						for (k = 0; k < item_tbl[j].Length; k++)
						{
							// For each column, the first skill in item_tbl order that the
							// character has is taken. If none is found, the column is set to -1.
							for (n = 0; n < app.have_item_list_max; n++)
							{
								item_no = app.have_item_list[n];
								if (item_tbl[j][k] == item_no)
								{
									item_data[chr, j, 0] = ace_shouhi_sp_get(app, i, skill_data_tbl[item_no][0], item_no);
									item_data[chr, j, 1] = heel_hp_damage_get(app, app.scr_hensu[498 + chr] + app.scr_hensu[586 + chr] + app.scr_hensu[960 + chr], item_no, btl_narabi_idx_get(app, chr));
									item_data[chr, j, 2] = item_no;
									break;
								}
							}
							if (n < app.have_item_list_max)
							{
								break;
							}
						}
						if (k >= item_tbl[j].Length)
						{
							item_data[chr, j, 0] = -1;
							item_data[chr, j, 1] = -1;
							item_data[chr, j, 2] = -1;
						}
					}
					// A caster must be alive and have no SYS_KEY_BUTTON_MOVE_END bit. They go in
					// idx if they can pay for the single heal, otherwise in idx2 if they can pay
					// for the group heal.
					if ((sint_get2(app, app.scr_hensu, 394 + chr, 1115 + chr) > 0) && ((app.scr_hensu[1040 + chr] & SYS_KEY_BUTTON_MOVE_END) == 0))
					{
						if ((item_data[chr, 0, 0] >= 0) && (app.scr_hensu[410 + chr] >= item_data[chr, 0, 0]))
						{
							idx[idx_num++] = chr;
						}
						else if ((item_data[chr, 1, 0] >= 0) && (app.scr_hensu[410 + chr] >= item_data[chr, 1, 0]))
						{
							idx2[idx2_num++] = chr;
						}
					}
					hp_lack += chr_para_get(app, chr, 8) - sint_get2(app, app.scr_hensu, 394 + chr, 1115 + chr);
				}
			}
			if ((hp_lack == 0) || (idx_num > 0) || (idx2_num > 0))
			{
				break;
			}
		}
		if (hp_lack == 0)
		{
			return 1;
		}
		if ((idx_num == 0) && (idx2_num == 0))
		{
			return 2;
		}
		// Bubble sort that puts the highest heal per SP first. For example, 200 for 5 SP (40)
		// comes before 300 for 10 SP (30).
		for (i = 0; i < (idx_num - 1); i++)
		{
			for (j = idx_num - 1; j > i; j--)
			{
				float single = ((float)item_data[idx[j], 0, 1]) / ((float)item_data[idx[j], 0, 0]);
				float single2 = ((float)item_data[idx[j - 1], 0, 1]) / ((float)item_data[idx[j - 1], 0, 0]);
				if (single2 < single)
				{
					chr = idx[j];
					idx[j] = idx[j - 1];
					idx[j - 1] = chr;
				}
			}
		}
		// The comparison here is the reverse of the one above, so idx2 ends in ascending heal per
		// SP.
		for (i = 0; i < (idx2_num - 1); i++)
		{
			for (j = idx2_num - 1; j > i; j--)
			{
				float single3 = ((float)item_data[idx2[j], 1, 1]) / ((float)item_data[idx2[j], 1, 0]);
				float single4 = ((float)item_data[idx2[j - 1], 1, 1]) / ((float)item_data[idx2[j - 1], 1, 0]);
				if (single3 < single4)
				{
					chr = idx2[j];
					idx2[j] = idx2[j - 1];
					idx2[j - 1] = chr;
				}
			}
		}
		pos = 0;
		do
		{
			hp_lack = 0;
			target = -1;
			// Each round recomputes the total missing HP and targets the first member, in party
			// order, who lacks any HP.
			for (i = 0; i < 6; i++)
			{
				chr = app.scr_hensu[269 + i];
				if (chr != -1)
				{
					heal = chr_para_get(app, chr, 8) - sint_get2(app, app.scr_hensu, 394 + chr, 1115 + chr);
					hp_lack += heal;
					if ((heal != 0) && (target < 0))
					{
						target = chr;
					}
				}
			}
			if (hp_lack == 0)
			{
				num = 0;
				break;
			}
			heal = 0;
			user = -1;
			sp_cost = 0;
			use_item = 0;
			// Single-target casters are used until that list is empty, and only then group
			// casters.
			if (idx_num > 0)
			{
				user = idx[pos];
				sp_cost = item_data[user, 0, 0];
				heal = item_data[user, 0, 1];
				use_item = item_data[user, 0, 2];
			}
			else if (idx2_num > 0)
			{
				user = idx2[pos];
				sp_cost = item_data[user, 1, 0];
				heal = item_data[user, 1, 1];
				use_item = item_data[user, 1, 2];
			}
			if (heal > 0)
			{
				start = 0;
				end = 0;
				// A single heal covers only the target's party slot; a group heal covers slots 0
				// to player_num_get - 1.
				if (idx_num > 0)
				{
					start = get_party_idx(app, target);
					end = start + 1;
				}
				else if (idx2_num > 0)
				{
					start = 0;
					end = player_num_get(app);
				}
				for (i = start; i < end; i++)
				{
					chr = app.scr_hensu[269 + i];
					if (sint_get2(app, app.scr_hensu, 394 + chr, 1115 + chr) > 0)
					{
						hp_max = chr_para_get(app, chr, 8);
						// HP is clamped to at most 9999 even if the maximum stat is higher.
						if (hp_max > 9999)
						{
							hp_max = 9999;
						}
						if (sint_get2(app, app.scr_hensu, 394 + chr, 1115 + chr) < hp_max)
						{
							sint_add2(app, app.scr_hensu, 394 + chr, 1115 + chr, heal);
							if (sint_get2(app, app.scr_hensu, 394 + chr, 1115 + chr) > hp_max)
							{
								sint_set2(app, app.scr_hensu, 394 + chr, 1115 + chr, hp_max);
							}
						}
					}
				}
				Update_Counter(app, 1101, 1);
				app.scr_hensu[410 + user] = (short)(app.scr_hensu[410 + user] - sp_cost);
				bskill_exp_add(app, btl_narabi_idx_get(app, user), use_item);
				// A caster who can no longer afford a cast is removed by shifting the list down.
				// pos is stepped back so the increment below lands on the next caster.
				if (app.scr_hensu[410 + user] < sp_cost)
				{
					if (idx_num > 0)
					{
						for (j = pos; j < (idx_num - 1); j++)
						{
							idx[j] = idx[j + 1];
						}
						idx_num--;
						if (idx_num == 0)
						{
							// When the single list empties, pos becomes -1, so the rotation
							// restarts at 0 on the group list.
							pos = -1;
						}
					}
					else if (idx2_num > 0)
					{
						for (j = pos; j < (idx2_num - 1); j++)
						{
							idx2[j] = idx2[j + 1];
						}
						idx2_num--;
					}
					if (pos >= 0)
					{
						pos--;
					}
				}
			}
			if (pos >= 0)
			{
				pos++;
				if (idx_num > 0)
				{
					if (pos >= idx_num)
					{
						pos = 0;
					}
				}
				else if ((idx2_num > 0) && (pos >= idx2_num))
				{
					pos = 0;
				}
			}
			else
			{
				pos = 0;
			}
		}
		while ((idx_num > 0) || (idx2_num > 0));
		return num;
	}

	void eat_data_init(GameLib app)
	{
		// Marks every row as empty with -1 and resets the count.
		for (int i = 0; i < app.eat_keep_data.GetLength(0); i++)
		{
			app.eat_keep_data[i, 0] = -1;
			app.eat_keep_data[i, 1] = -1;
		}
		app.eat_keep_max = 0;
	}

	void set_eat_data(GameLib app, int mode, int idx)
	{
		// Appends mode and idx as one row; once the array is full, further entries are dropped.
		if (app.eat_keep_max < app.eat_keep_data.GetLength(0))
		{
			app.eat_keep_data[app.eat_keep_max, 0] = mode;
			app.eat_keep_data[app.eat_keep_max, 1] = idx;
			app.eat_keep_max++;
		}
	}

	/// <summary>
	/// Always returns 0, so get_item_icon never uses column 3.
	/// </summary>
	int tex_fbx_chg_soubi_chk(int item_no)
	{
		int ret = 0;
		return ret;
	}

	int get_item_icon(int item_no)
	{
		int i;
		int ptn = -1;
		// Columns: icon, first item number, end item number (exclusive), alternate icon.
		int[,] tbl = { 
		{ 70, KEY_DIR_30, KEY_DIR_31, -1 }, 
		{ 71, KEY_DIR_31, KEY_DIR_MENU, -1 },
		{ 72, KEY_DIR_MENU, KEY_DIR_ASTER, -1 }, 
		{ 73, KEY_DIR_ASTER , KEY_DIR_SHARP, -1 },
		{ 74, KEY_DIR_SHARP, KEY_DIR_MOVE, -1 }, 
		{ 314, 0, 100, -1 }, 
		{ 85, 100, 152, -1 }, 
		{ 85, 152, 204, -1 },
		{ 85, 204, 254, -1 }, 
		{ 85, 254, 304, -1 }, 
		{ 85, 304, 354, -1 }, 
		{ 86, 354, 424, -1 }, 
		{ 81, 424, 573, -1 }, 
		{ 285, 573, 693, -1 } };
		for (i = 0; i < (tbl.GetLength(0)); i++)
		{
			// The first range containing item_no wins; an item in no range gives -1.
			if ((item_no >= tbl[i, 1]) && (item_no < tbl[i, 2]))
			{
				ptn = tbl[i, 0];
				if ((tbl[i, 3] != -1) && (tex_fbx_chg_soubi_chk(item_no) != 0))
				{
					ptn = tbl[i, 3];
				}
				else if ((tbl[i, 0]) == 81)
				{
					// Items 424 to 572 take their icon from column 2 of their
					// ace_use_skill_type_tbl entry. For example, item 430 with a value of 7 there
					// gets 7 - 5 + 70 = 72.
					ptn = (ace_use_skill_type_tbl[(item_no - (tbl[i, 1]))][2]) - 5 + 70;
				}
				break;
			}
		}
		return ptn;
	}

	// スキルアイコン: magic takes its element's icon (70 + element, as the ACE items), the other
	// skills the weapon icon; -1 for no skill.
	int get_skill_icon(int skill_no)
	{
		if (skill_no < 0)
		{
			return -1;
		}
		return (skill_no < 108) ? 70 + skill_zoku_get(skill_no) : 85;
	}

	/// <summary>
	/// Returns 1 only if all four variables, at 896, 904, 912 and 920 plus chr, are at least 98.
	/// </summary>
	int all_zoku_max_chk(GameLib app, int chr)
	{
		int i;
		int ret = 1;
		int[] zk = { 896, 904, 912, 920 };
		for (i = 0; i < 4; i++)
		{
			if (app.scr_hensu[zk[i] + chr] < 98)
			{
				ret = 0;
				break;
			}
		}
		return ret;
	}

	void draw_now_loading(GameLib app, int time, int alpha)
	{
		if (app.now_loading_type == 0)
		{
			// Chosen once from the wall-clock second: seconds 0-9 give 1, 10-19 give 2, 20-29 give
			// 3, and 30-39 give 1 again.
			app.now_loading_type = (byte)(((System.DateTime.Now.Second / 10) % 3) + 1);
		}
		draw_ptn_sub2(app, 0x1f, 0x2ad, 0x260 + screen_ofy, 100, 100, 0, alpha, 100, 0, 0, 0, 0, 0, 0);
		// The thirteenth argument steps through 0, 45, ..., 315 as time advances.
		draw_ptn_sub2(app, 0x9a, 600, 610 + screen_ofy - 60, 100, 100, 0, 100, 100, 0, 0, 0, 0, (time % 8) * 0x2d, 0);
	}

	void prologue_img_set(GameLib app, int mode)
	{
		{
			int i;
			int num = 0;
			i = 0;
			// Loads up to KEY_DIR_1 images into slots 60 onward. Entries of -1 are skipped without
			// leaving gaps, so the loaded images stay consecutive.
			for (; i < prologue_img_tbl[mode].Length && num < KEY_DIR_1; i++)
			{
				if (prologue_img_tbl[mode][i][0] != -1)
				{
					image_ptn_set_name_png(app, "set1", 60 + num, null, -1, 0 + prologue_img_tbl[mode][i][0], KEY_ALL_WORK_IDX);
					num++;
				}
			}
		}
		app.pro_img_pha_idx = 0;
		app.pro_img_idx = -1;
		app.pro_img_old_idx = -1;
	}

	void prologue_img_clr(GameLib app)
	{
		// Deletes all KEY_DIR_1 slots from 60, whether prologue_img_set filled them or not.
		for (int i = 0; i < KEY_DIR_1; i++)
		{
			image_delete(app, 60 + i);
		}
	}

	/// <summary>
	/// Draws a bust, then an optional face part, then an optional mouth part, each placed by
	/// face_pos_tbl for bup_chr.
	/// </summary>
	void msg_bup_draw(GameLib app, int x, int y, int bup_chr, int base_ptn, int face_type, int mouth_type, int tere_type, int bup_cnt, int rgb_alpha)
	{
		draw_ptn_sub2(app, base_ptn, x, y, 100, 100, 0, 100, rgb_alpha, 0, 0, 0, 0, 0, 0);
		int num, num2;
		int num3 = -1;
		int num4 = -1;
		// With tere_type set, the alternate offset set is used, including face_type 0. Otherwise
		// face_type 0 draws no face part.
		if (tere_type != 0)
		{
			num3 = base_ptn + face_ptn_ofs_tbl[KEY_DIR_22 + face_type];
		}
		else if (face_type > 0)
		{
			num3 = base_ptn + face_ptn_ofs_tbl[0 + (face_type - 1)];
		}
		if (num3 >= 0)
		{
			num = x + face_pos_tbl[bup_chr][0];
			num2 = y + face_pos_tbl[bup_chr][1];
			if ((shared_data.sprite_hanten_flg) == 1)
			{
				// When mirrored, the offset is measured from the bust's right edge. For example,
				// bust width 200, offset 40 and part width 30 put the part at x + 130.
				num = (x + get_ptn_width(app, base_ptn)) - face_pos_tbl[bup_chr][0] - get_ptn_width(app, num3);
			}
			draw_ptn_sub2(app, num3, num, num2, 100, 100, 0, 100, rgb_alpha, 0, 0, 0, 0, 0, 0);
		}
		if (mouth_type > 0)
		{
			num4 = base_ptn + face_ptn_ofs_tbl[KEY_DIR_4 + (mouth_type - 1)];
		}
		if (num4 >= 0)
		{
			num = x + face_pos_tbl[bup_chr][2];
			num2 = y + face_pos_tbl[bup_chr][3];
			if ((shared_data.sprite_hanten_flg) == 1)
			{
				num = (x + get_ptn_width(app, base_ptn)) - face_pos_tbl[bup_chr][2] - get_ptn_width(app, num4);
			}
			draw_ptn_sub2(app, num4, num, num2, 100, 100, 0, 100, rgb_alpha, 0, 0, 0, 0, 0, 0);
		}
	}

	int get_now_world(GameLib app)
	{
		// The array is freshly zero-filled, so any area below KEY_DIR_27 gives world 0; a larger
		// area throws.
		int[] tbl = new int[KEY_DIR_27];
		return tbl[app.scr_hensu[299]];
	}

	int world_flg_ride_map_get(GameLib app, int mode)
	{
		int world;
		int ret = 0;
		world = get_now_world(app);
		// The world <= 0 test keeps the column index at 0, the table's only column. An entry of -1
		// leaves the result 0.
		if ((world <= 0) && (world_ride_map_flg_idx_tbl[mode, world] != -1))
		{
			ret = app.scr_flg[world_ride_map_flg_idx_tbl[mode, world]];
		}
		return ret;
	}

	void world_flg_ride_map_set(GameLib app, int mode, int value)
	{
		int world = get_now_world(app);
		if ((world <= 0) && (world_ride_map_flg_idx_tbl[mode, world] != -1))
		{
			app.scr_flg[world_ride_map_flg_idx_tbl[mode, world]] = (sbyte)value;
		}
	}

	short world_ride_pos_get(GameLib app, int mode, int pos_mode)
	{
		short ret = 0;
		int world = get_now_world(app);
		if (world <= 0)
		{
			// pos_mode 0 and 1 read scr_hensu through rows 2*mode and 2*mode + 1. pos_mode 2 reads
			// scr_flg through row 6 + mode, which exists only for modes 0 and 1. A -1 entry gives
			// 0.
			if (pos_mode != 2)
			{
				if (world_ride_pos_idx_tbl[mode * 2 + pos_mode, world] != -1)
				{
					ret = app.scr_hensu[world_ride_pos_idx_tbl[mode * 2 + pos_mode, world]];
				}
			}
			else if (world_ride_pos_idx_tbl[6 + mode, world] != -1)
			{
				ret = app.scr_flg[world_ride_pos_idx_tbl[6 + mode, world]];
			}
		}
		return ret;
	}

	void world_ride_pos_set(GameLib app, int mode, int pos_mode, int value)
	{
		int world = get_now_world(app);
		if (world <= 0)
		{
			// Uses the same row layout as world_ride_pos_get; a -1 entry means the value is not
			// stored.
			if (pos_mode != 2)
			{
				if (world_ride_pos_idx_tbl[mode * 2 + pos_mode, world] != -1)
				{
					app.scr_hensu[world_ride_pos_idx_tbl[mode * 2 + pos_mode, world]] = (short)value;
				}
			}
			else if (world_ride_pos_idx_tbl[6 + mode, world] != -1)
			{
				app.scr_flg[world_ride_pos_idx_tbl[6 + mode, world]] = (sbyte)value;
			}
		}
	}

	void map_name_floor_chk(GameLib app, int place)
	{
		app.map_name_floor_flg = -1;
		// Stores the row index place - 1 only when that row of map_floor_tbl has a nonzero first
		// column; otherwise the flag stays -1.
		if (place > 0 && map_floor_tbl[place - 1][0] != 0)
		{
			app.map_name_floor_flg = place - 1;
		}
	}

	void twitter_req(GameLib app, int mode)
	{
		// Nothing happens while sys_save[72] is 0. Otherwise twitter_req_stat is set to 1, which
		// twitter_ctrl clears again once an answer is given.
		if (app.sys_save[72] != 0)
		{
			twitter_req_mode = mode;
			twitter_req_stat = 1;
			twitter_req_time = 0;
			twitter_sel_idx = 0;
			app.not_flip_cnt = 1;
		}
	}

	// HP a heal skill restores when cast with magic power mnd by the member in party slot idx: its
	// power (column 7) raised by a twenty-fifth of it per point of magic. Skills of type 10 that
	// heal no HP (status cures 17-20, revival 22, escape 117, float 133, ward 250, 259) and all other
	// types give 0.
	int heel_hp_damage_get(GameLib app, int mnd, int skl_no, int idx)
	{
		int[] no_heal = { KEY_DIR_3, KEY_DIR_4, KEY_DIR_5, KEY_DIR_6, KEY_DIR_8, 117, 133, 250, 259 };
		if (skill_data_tbl[skl_no][2] != 10)
		{
			return 0;
		}
		for (int i = 0; i < no_heal.Length; i++)
		{
			if (skill_data_tbl[skl_no][8] == no_heal[i] || skill_data_tbl[skl_no][9] == no_heal[i])
			{
				return 0;
			}
		}
		// For example, power 100 with mnd 50 gives 100 + 100*50/25 = 300.
		int heal = skill_data_tbl[skl_no][7] + skill_data_tbl[skl_no][7] * mnd / 25;
		// A negative idx skips the bskill_pw_get adjustment.
		if (idx >= 0)
		{
			heal = bskill_pw_get(app, app.scr_hensu[269 + idx], skl_no, heal, 0);
		}
		return heal > 99999 ? 99999 : heal;
	}

	// Text offered for sharing: mode 0 from the menu, 1 to 3 after a rare gacha draw, 4 to 7 for
	// the damage milestones (scr_flg 223 to 226).
	string twitter_str_get(GameLib app)
	{
		if (twitter_req_mode >= 1 && twitter_req_mode <= 3)
		{
			return "聖なる武器の塔でレア武器を手に入れた！";
		}
		if (twitter_req_mode >= 4)
		{
			return string.Format("{0}ダメージを記録した！", slong_get(app, app.scr_hensu, 1079));
		}
		return string.Format("{0}たちと冒険中！", get_chr_name(app, app.scr_hensu[269]));
	}

	// Share prompt opened by twitter_req: yes hands the text to the share service, which may fail.
	// A milestone prompt (modes 4 to 7) is asked once: its sys_save byte 73 + mode is set whatever
	// the answer. The prompt takes this frame's keys, so nothing under it reacts to them.
	void twitter_ctrl(GameLib app)
	{
		int sel = -1;
		if ((app.joyTrg & 786432L) != 0)
		{
			// Touch keys 18 and 19 of the yes/no window: touching the chosen answer confirms it.
			int i = get_sc_key_idx(app.joyTrg & 786432L) - 4;
			if (i == twitter_sel_idx)
			{
				sel = i;
			}
			else
			{
				twitter_sel_idx = i;
				snd_req_sub(app, KEY_DIR_8, 1);
			}
		}
		else if ((app.joyTrg & _KEY_DIR_SOFT1) != 0)
		{
			// SOFT1 chooses answer 1, which does not post.
			sel = 1;
		}
		else if ((app.joyTrg & _KEY_DIR_SELECT) != 0)
		{
			sel = twitter_sel_idx;
		}
		else if ((app.joyTrg & 192L) != 0)
		{
			// The two direction keys just flip the highlighted answer.
			twitter_sel_idx ^= 1;
			snd_req_sub(app, KEY_DIR_8, 1);
		}
		if (sel != -1)
		{
			snd_req_sub(app, KEY_DIR_9, 1);
			if (sel == 0 && !Share.post(twitter_str_get(app)))
			{
				dialog(app, "投稿できませんでした。");
			}
			// Modes 4 to 7 are marked in sys_save and written at once, so that prompt is not
			// offered again.
			if (twitter_req_mode >= 4 && twitter_req_mode <= 7)
			{
				app.sys_save[73 + twitter_req_mode] = 1;
				data_idx_save(app, app.sys_save, 0, 0, SYS_KEY_BUTTON_ON);
			}
			twitter_req_stat = 0;
			app.not_flip_cnt = 1;
		}
		app.joyTrg = 0;
		app.joyCnt = 0;
	}

	void twitter_draw(GameLib app)
	{
		// Text lines: the share text first, then the question.
		string[] str = { twitter_str_get(app), "ツイッターに投稿しますか？" };
		fillRectRGB(0, 0, 960, 640, 2130706432, 0, 1);
		// + binds tighter than &, so (twitter_sel_idx + 1) & 1 flips the index. For example,
		// highlight 0 is passed to the window as 1.
		sel_window_draw(app, 8, 205, str, menu_sel_ans_str_tbl[7], 2, twitter_sel_idx + 1 & 1, 19, 1);
	}
}
