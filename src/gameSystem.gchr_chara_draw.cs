public partial class gameSystem
{
	private int[]	chr_ptn								= System.Linq.Enumerable.ToArray(System.Linq.Enumerable.SelectMany(System.Linq.Enumerable.Repeat(new int[] {0, 0, 60, 60, 0, 0}, 290), p => p));	// placeholder: patterns 0-129 each one 60x60 cell (the field enemies' marks draw 124, 128, 129), rows up to the web's 433 (cobweb_draw, four a pattern)
	private short[][]	tbx_hensu_idx_tbl					= System.Linq.Enumerable.ToArray(System.Linq.Enumerable.Select(System.Linq.Enumerable.Range(0, 21), i => i == 20 ? new short[] {3000} : new short[0]));	// placeholder: area 20's opened-chest bits in scr_hensu[3000] (a word the code uses for nothing else); no chests elsewhere
	// orig method signature: gchr_Chara(gameSystem.GameLib parm1, int parm2, short parm3, short parm4, sbyte parm5, sbyte parm6, sbyte parm7, sbyte parm8, short parm9, short parm10, short parm11, short parm12, short parm13, sbyte parm14, sbyte parm15, sbyte parm16, short parm17, sbyte parm18)
	private void gchr_Chara(GameLib app, int num, short x, short y, sbyte image_num, sbyte muki, sbyte char_type, sbyte move_type, short char_hp, short char_str, short char_def1, short char_def2, short char_spd, sbyte char_think, sbyte char_dam, sbyte char_alp, short char_eve, sbyte char_ang)
	{
		int alp_value;
		short make_x;
		short make_y;
		// Only slots 0 to 179 are set up; any higher slot number returns before touching state.
		if (num >= 180)
		{
			return;
		}
		x = (short)(x * 60);
		y = (short)(y * 60);
		// Runs only for the first player placement after a warp request, because worpFlg is
		// cleared below. The map-given position and direction are kept in scr_hensu 1111, 1112 and
		// 316. A non-negative worpPosX then replaces them with the warp target.
		if (num == app.plyIdx && app.worpFlg != 0)
		{
			app.scr_hensu[1111] = x;
			app.scr_hensu[1112] = y;
			app.scr_hensu[316] = muki;
			if (app.worpPosX >= 0)
			{
				x = (short)app.worpPosX;
				y = (short)app.worpPosY;
				muki = app.worpMuki;
			}
			if (app.worpFlg == 2)
			{
				app.worpWalk = 0;
				app.quick_save_flg = 2;
			}
			app.worpFlg = 0;
		}
		// gchr_spc stays -1 unless char_type is 5, which stores its move_type there. Move types 5
		// and 6 are then rewritten to char_type 4 with move_type 1, so they reach sp_chr_req below
		// instead of mov_flor_init.
		app.gchr_spc[num] = -1;
		if (char_type == 5)
		{
			app.gchr_spc[num] = move_type;
			switch (move_type)
			{
			case 5:
			case 6:
				char_type = 4;
				move_type = 1;
				break;
			}
		}
		app.gchr_eve[num] = (sbyte)char_eve;
		app.gchr_flg[num] |= 1;
		app.gchr_image_num[num] = image_num;
		app.gchr_ofs_x[num] = 0;
		app.gchr_ofs_y[num] = 0;
		// char_def2 and char_spd carry a position adjustment. A value above 100 becomes a separate
		// offset (112 gives gchr_ofs_x 12). Any other value is added to the world position (30
		// moves x from 180 to 210).
		if (char_def2 > 100)
		{
			app.gchr_ofs_x[num] = (sbyte)(char_def2 - 100);
		}
		else
		{
			x = (short)(x + char_def2);
		}
		if (char_spd > 100)
		{
			app.gchr_ofs_y[num] = (sbyte)(char_spd - 100);
		}
		else
		{
			y = (short)(y + char_spd);
		}
		// The make_ copies keep the spawn position and direction that gchr_Reset restores later.
		app.gchr_make_muki[num] = (app.gchr_muki[num] = (app.gchr_move_muki[num] = muki));
		app.gchr_make_ang[num] = (app.gchr_ang[num] = char_ang);
		app.gchr_make_x[num] = (make_x = x);
		app.gchr_make_y[num] = (make_y = y);
		app.gchr_move_type[num] = move_type;
		app.gchr_ptn_cnt[num] = 0;
		app.gchr_think_cnt[num] = 0;
		app.gchr_stp_cnt[num] = 0;
		app.gchr_act_cnt[num] = 0;
		app.gchr_muki_chg[num] = 0;
		app.gchr_old_x[num] = (app.gchr_object_x[num] = (app.gchr_x[num] = x));
		app.gchr_old_y[num] = (app.gchr_object_y[num] = (app.gchr_y[num] = y));
		app.gchr_char_type[num] = char_type;
		app.gchr_atr_type[num] = 1;
		app.gchr_atr_size_x[num] = char_str * 60;
		app.gchr_atr_size_y[num] = char_def1 * 60;
		// char_think 1 to 8 picks a row: column 0 is ORed into gchr_flg and column 1 into
		// gchr_flg2. For example, 4 adds 128 and 8. Zero adds no flags.
		int[][] think_tbl = new int[8][]
		{
			new int[2] { 64, 0 },
			new int[2] { 256, 0 },
			new int[2] { 128, 0 },
			new int[2] { 128, 8 },
			new int[2] { 192, 8 },
			new int[2] { 2097152, 0 },
			new int[2] { 4194304, 0 },
			new int[2] { 8388608, 0 }
		};
		if (char_think != 0)
		{
			app.gchr_flg[num] |= think_tbl[char_think - 1][0];
			app.gchr_flg2[num] |= think_tbl[char_think - 1][1];
		}
		// char_alp is read as an unsigned byte. A value above 100 sets a flag bit and keeps the
		// excess as alpha, so sbyte -106 reads as 150 and gives alpha 50.
		if (char_alp != 0)
		{
			alp_value = char_alp & 0xFF;
			if (alp_value > 100)
			{
				char_alp = (sbyte)(alp_value - 100);
				app.gchr_flg[num] |= 1073741824;
			}
		}
		// An alpha outside 1 to 100, including 0, becomes fully opaque 100. Only an input of 1 is
		// stored as 0.
		if (char_alp <= 0 || char_alp > 100)
		{
			char_alp = 100;
		}
		else if (char_alp == 1)
		{
			char_alp = 0;
		}
		app.gchr_alpha[num] = char_alp;
		// Map hit points are scaled by ten (5 gives 50). The player branch later overwrites its
		// own value with 1.
		app.gchr_hp[num] = (app.gchr_hp_max[num] = (short)(char_hp * 10));
		app.gchr_spd[num] = 12;
		app.gchr_bas_spd[num] = 8;
		app.gchr_make_z[num] = (app.gchr_old_z[num] = (app.gchr_object_z[num] = (app.gchr_z[num] = (app.gchr_bef_z[num] = 0))));
		app.gchr_add_pru[num] = 0;
		app.gchr_add_pru_cnt[num] = (app.gchr_rot_add[num] = (app.gchr_rot_add_frame[num] = 0));
		app.gchr_talk_flg[num] = -1;
		app.gchr_ang_idx[num] = 0;
		app.gchr_blend_add_cnt[num] = 0;
		if (num == app.plyIdx)
		{
			app.con_mst_flg = 0;
			// On continue, position, spawn point and direction come from scr_hensu 294 to 297 and
			// 1110, the slots written back below. con_mst_flg = 1 later selects emy_data_load over
			// emy_all_pop.
			if (app.continue_flg != 0)
			{
				short pos_x = (app.gchr_old_x[num] = (app.gchr_object_x[num] = (app.gchr_x[num] = app.scr_hensu[294])));
				x = pos_x;
				short pos_y = (app.gchr_old_y[num] = (app.gchr_object_y[num] = (app.gchr_y[num] = app.scr_hensu[295])));
				y = pos_y;
				make_x = app.scr_hensu[296];
				make_y = app.scr_hensu[297];
				sbyte dir = (app.gchr_make_muki[num] = (app.gchr_muki[num] = (app.gchr_move_muki[num] = (sbyte)app.scr_hensu[1110])));
				muki = dir;
				dir = (app.gchr_make_ang[num] = (app.gchr_ang[num] = 0));
				char_ang = dir;
				app.con_mst_flg = 1;
				app.continue_flg = 0;
				app.quick_save_cansel = 0;
				app.ply_old_x = x;
				app.ply_old_y = y;
				if (app.map_emy_flg != 0)
				{
					app.symbol_enc_kaihi_cnt = 20;
					app.symbol_enc_kaihi_clr_wait = 6;
					app.symbol_enc_kaihi_flg = 1;
				}
			}
			else if (app.worpWalk != 0)
			{
				// After a walking warp, even directions shift x and odd directions shift y by
				// worpWalk/4 tiles. For example, muki 0 with worpWalk 8 gives x - 120, and muki 3
				// gives y - 120. A worpWalk below 4 gives no shift because of integer division.
				if ((muki & 1) == 0)
				{
					x = (short)(x + (muki - 1) * (app.worpWalk / 4) * 60);
					app.gchr_old_x[num] = (app.gchr_object_x[num] = (app.gchr_x[num] = x));
				}
				else
				{
					y = (short)(y + (2 - muki) * (app.worpWalk / 4) * 60);
					app.gchr_old_y[num] = (app.gchr_object_y[num] = (app.gchr_y[num] = y));
				}
			}
			if (app.scr_hensu[299] <= 0)
			{
				app.scr_hensu[251] = app.gchr_x[app.plyIdx];
				app.scr_hensu[252] = app.gchr_y[app.plyIdx];
			}
			// Player hit points are always fixed at 1, whatever the map data says.
			app.gchr_hp[num] = (app.gchr_hp_max[num] = 1);
			// Writes the final position back to the slots the continue branch reads, so a later
			// continue restores this placement.
			app.scr_hensu[294] = x;
			app.scr_hensu[295] = y;
			app.scr_hensu[296] = (app.gchr_make_x[app.plyIdx] = make_x);
			app.scr_hensu[297] = (app.gchr_make_y[app.plyIdx] = make_y);
			app.scr_hensu[1110] = muki;
			chara_worp(app, app.gchr_object_x[app.plyIdx], app.gchr_object_y[app.plyIdx], app.gchr_muki[app.plyIdx]);
			app.gchr_flg[num] |= 24576;
			app.gchr_atr_type[num] = 1;
			app.scr_hensu[92] = app.gchr_muki[app.plyIdx];
			gctrl_play_make(app, num);
			emy_pos_area_set(app, x, y);
			// A normal entry pops all enemies. A continue reloads saved enemy data, and only when
			// map_emy_flg is set.
			if (app.con_mst_flg == 0)
			{
				emy_all_pop(app);
			}
			else if (app.map_emy_flg != 0)
			{
				emy_data_load(app);
			}
		}
		else if (num == 1 && image_num == 108)
		{
			// Slot 1 with image 108 and slot 2 with image 109 ignore the map position. They take
			// x, y and direction from world_ride_pos_get, and their angle is zeroed. Only slot 2
			// also gets flag 64.
			short pos_x = (app.gchr_make_x[num] = (app.gchr_old_x[num] = (app.gchr_object_x[num] = (app.gchr_x[num] = world_ride_pos_get(app, 0, 0)))));
			x = pos_x;
			short pos_y = (app.gchr_make_y[num] = (app.gchr_old_y[num] = (app.gchr_object_y[num] = (app.gchr_y[num] = world_ride_pos_get(app, 0, 1)))));
			y = pos_y;
			sbyte dir = (app.gchr_make_muki[num] = (app.gchr_muki[num] = (app.gchr_move_muki[num] = (sbyte)world_ride_pos_get(app, 0, 2))));
			muki = dir;
			dir = (app.gchr_make_ang[num] = (app.gchr_ang[num] = 0));
			char_ang = dir;
		}
		else if (num == 2 && image_num == 109)
		{
			short pos_x = (app.gchr_make_x[num] = (app.gchr_old_x[num] = (app.gchr_object_x[num] = (app.gchr_x[num] = world_ride_pos_get(app, 1, 0)))));
			x = pos_x;
			short pos_y = (app.gchr_make_y[num] = (app.gchr_old_y[num] = (app.gchr_object_y[num] = (app.gchr_y[num] = world_ride_pos_get(app, 1, 1)))));
			y = pos_y;
			sbyte dir = (app.gchr_make_muki[num] = (app.gchr_muki[num] = (app.gchr_move_muki[num] = (sbyte)world_ride_pos_get(app, 1, 2))));
			muki = dir;
			dir = (app.gchr_make_ang[num] = (app.gchr_ang[num] = 0));
			char_ang = dir;
			app.gchr_flg[num] |= 64;
		}
		else if (image_num == 62 || image_num == 64)
		{
			// The first chest slot seen on the map becomes tboxIdx. A chest's item index is its
			// offset from that slot plus the map's item base. For example, tboxIdx 40, num 42 and
			// base 10 give item_idx 12.
			if (app.tboxIdx == -1)
			{
				app.tboxIdx = num;
			}
			int item_num = get_map_item_num(app, app.scr_hensu[299], app.scr_hensu[300]);
			int item_idx = num - app.tboxIdx + item_num;
			int item_cnt = get_map_item_cnt(app, app.scr_hensu[299], app.scr_hensu[300]);
			// A chest shows as opened only if item_idx is below 64, its offset is within the map's
			// item count, and bit item_idx+1 of the map's save bits is set. Otherwise it keeps a
			// closed picture, which may be replaced, and mini map marker 3.
			if (item_idx < 64 && num - app.tboxIdx < item_cnt && sint_bit_get2(app, app.scr_hensu, tbx_hensu_idx_tbl[app.scr_hensu[299]], item_idx + 1) != 0)
			{
				tbx_open_set(app, num);
				mini_map_point_set(app, x, y, app.gchr_atr_size_x[num], app.gchr_atr_size_y[num], -1);
			}
			else
			{
				global::gameSystem.ItemTbxPicChangeTbl classItemTbxPicChangeTbl = getClassItemTbxPicChangeTbl(app, num);
				if (classItemTbxPicChangeTbl != null)
				{
					app.gchr_image_num[num] = (sbyte)classItemTbxPicChangeTbl.picCl;
				}
				mini_map_point_set(app, x, y, app.gchr_atr_size_x[num], app.gchr_atr_size_y[num], 3);
			}
			// The chest is counted with map_item_max_add whether or not it is already opened.
			map_item_max_add(app, char_dam - 1, item_idx);
		}
		else if (char_type == 12)
		{
			mini_map_point_set(app, app.gchr_x[num], app.gchr_y[num], app.gchr_atr_size_x[num], app.gchr_atr_size_y[num], 2);
		}
		else if (char_type == 13)
		{
			app.gchr_flg2[num] = 2;
			switch (move_type)
			{
			case 0:
				app.worp_chr_idx = num;
				app.gchr_flg[num] |= 16;
				app.gchr_char_type[num] = 2;
				app.gchr_move_type[num] = 1;
				break;
			case 1:
				if (app.mst_chr_idx > num)
				{
					app.mst_chr_idx = num;
				}
				app.gchr_flg[num] |= 16;
				app.gchr_char_type[num] = 2;
				app.gchr_move_type[num] = 1;
				break;
			case 2:
				if (app.obj_chr_idx > num)
				{
					app.obj_chr_idx = num;
				}
				app.gchr_flg[num] |= 16;
				app.gchr_char_type[num] = 2;
				app.gchr_move_type[num] = 1;
				break;
			case 3:
				break;
			}
		}
		else if (char_type == 4)
		{
			sp_chr_req(app, num);
		}
		else if (move_type == 5)
		{
			mov_flor_init(app, num);
		}
		else if (move_type >= 10 && move_type <= 13)
		{
			// Move types 10 to 13 get 1 hit point and speed 6 in place of the defaults 12 and 8.
			app.gchr_hp[num] = 1;
			app.gchr_spd[num] = (app.gchr_bas_spd[num] = 6);
		}
		// Height is looked up at the final position, after any warp, continue or vehicle override.
		gchr_hig_get(app, num, app.gchr_x[num], app.gchr_y[num]);
	}

	// orig method signature: tbx_open_set(gameSystem.GameLib parm1, int parm2)
	private void tbx_open_set(GameLib app, int num)
	{
		// Pairs of closed and opened chest images; the -1 row ends the search. An image not listed
		// leaves pic at 0. A replacement entry's picOp takes priority over the table.
		sbyte[][] array = new sbyte[3][]
		{
			new sbyte[2] { 62, 63 },
			new sbyte[2] { 64, 65 },
			new sbyte[2] { -1, 0 }
		};
		int i = 0;
		sbyte pic = 0;
		global::gameSystem.ItemTbxPicChangeTbl classItemTbxPicChangeTbl = getClassItemTbxPicChangeTbl(app, num);
		if (classItemTbxPicChangeTbl != null)
		{
			pic = (sbyte)classItemTbxPicChangeTbl.picOp;
		}
		else
		{
			for (; array[i][0] != -1; i++)
			{
				if (app.gchr_image_num[num] == array[i][0])
				{
					pic = array[i][1];
					break;
				}
			}
		}
		app.gchr_image_num[num] = pic;
		// Marks the slot as an opened chest; tbx_open_set is the only shown code that sets this
		// bit.
		app.gchr_flg[num] |= 536870912;
	}

	// orig method signature: tbx_open_num_get(gameSystem.GameLib parm1, int parm2)
	private int tbx_open_num_get(GameLib app, int map_num)
	{
		int count = 0;
		int tbl_len = tbx_hensu_idx_tbl[map_num].Length;
		// Counts opened chests whose map index matches scr_hensu[260]. Chest j is bit j%16 of word
		// j/16, so j = 35 is word 2, bit 3. The loop stops at the first chest whose word lies past
		// the map's table.
		for (int j = 0; j < 64; j++)
		{
			if (app.tbox_map_idx_tbl[j] != app.scr_hensu[260])
			{
				continue;
			}
			int word = j / 16;
			int bit = j % 16;
			if (tbl_len <= word)
			{
				break;
			}
			if ((app.scr_hensu[tbx_hensu_idx_tbl[map_num][word]] & (1 << bit)) != 0)
			{
				count++;
			}
		}
		return count;
	}

	// orig method signature: gchr_chk_life(gameSystem.GameLib parm1, int parm2)
	private bool gchr_chk_life(GameLib app, int num)
	{
		// A slot counts as alive only when bit 1 is set and bit 16 is clear. The warp, master and
		// object slots from type 13 therefore never count.
		if ((app.gchr_flg[num] & 0x11) == 1)
		{
			return true;
		}
		return false;
	}

	// orig method signature: gchr_Reset(gameSystem.GameLib parm1, int parm2)
	private void gchr_Reset(GameLib app, int num)
	{
		// The hit area is cleared at the current position before the slot jumps back to its spawn
		// point. It is not set again here.
		set_hit_atr(app, app.gchr_object_x[num], app.gchr_object_y[num], app.gchr_atr_size_x[num], app.gchr_atr_size_y[num], false);
		app.gchr_old_x[num] = (app.gchr_object_x[num] = (app.gchr_x[num] = app.gchr_make_x[num]));
		app.gchr_old_y[num] = (app.gchr_object_y[num] = (app.gchr_y[num] = app.gchr_make_y[num]));
		app.gchr_muki[num] = (app.gchr_move_muki[num] = app.gchr_make_muki[num]);
		app.gchr_ang[num] = app.gchr_make_ang[num];
	}

	// orig method signature: top_draw_chr_init(gameSystem.GameLib parm1)
	private void top_draw_chr_init(GameLib app)
	{
		app.top_draw_cnt = 0;
	}

	// orig method signature: top_draw_chr_req(gameSystem.GameLib parm1, int parm2, int parm3, int parm4, short parm5, int parm6, int parm7, int parm8, int parm9)
	private void top_draw_chr_req(GameLib app, int idx, int x, int y, short pat, int alpha, int rgb_alpha, int kage, int img_mode)
	{
		// At most two sprites can be queued per frame; later requests are silently dropped until
		// top_draw_chr_init resets the count.
		if (app.top_draw_cnt >= 2)
		{
			return;
		}
		int cnt = app.top_draw_cnt;
		app.top_draw_idx[cnt] = idx;
		app.top_draw_x[cnt] = x;
		app.top_draw_y[cnt] = y;
		app.top_draw_pat[cnt] = pat;
		app.top_draw_alpha[cnt] = alpha;
		app.top_draw_rgb_alpha[cnt] = rgb_alpha;
		app.top_draw_kage[cnt] = kage;
		// The current trans_mode is captured at request time. The display pass restores it for
		// each entry and resets it to 0 afterwards.
		app.top_draw_mode[cnt] = app.trans_mode;
		app.top_draw_img_mode[cnt] = (short)img_mode;
		app.top_draw_cnt++;
	}

	// orig method signature: top_draw_chr_disp(gameSystem.GameLib parm1)
	private void top_draw_chr_disp(GameLib app)
	{
		for (int i = 0; i < app.top_draw_cnt; i++)
		{
			app.trans_mode = app.top_draw_mode[i];
			if (app.top_draw_alpha[i] == 100 && app.top_draw_rgb_alpha[i] == 100)
			{
				// Image mode 0 draws the character at half scale through chr_draw_scale_half_flg,
				// and mode 2 at full size. Any other mode draws a plain pattern through
				// draw_ptn_sub2. The flag is cleared right after each call so that other draws are
				// unaffected.
				if (app.top_draw_img_mode[i] == 0 || app.top_draw_img_mode[i] == 2)
				{
					if (app.top_draw_img_mode[i] == 0)
					{
						chr_draw_scale_half_flg = 1;
					}
					draw_chr(app, app.top_draw_idx[i], app.top_draw_x[i], app.top_draw_y[i], app.top_draw_pat[i], app.top_draw_kage[i], 0);
					chr_draw_scale_half_flg = 0;
				}
				else
				{
					draw_ptn_sub2(app, app.top_draw_pat[i], app.top_draw_x[i], app.top_draw_y[i], 100, 100, 0, app.top_draw_alpha[i], app.top_draw_rgb_alpha[i], 0, 0, 0, 0, 0, 0);
				}
			}
			else if (app.top_draw_img_mode[i] == 0 || app.top_draw_img_mode[i] == 2)
			{
				if (app.top_draw_img_mode[i] == 0)
				{
					chr_draw_scale_half_flg = 1;
				}
				draw_chr_alpha(app, app.top_draw_idx[i], app.top_draw_x[i], app.top_draw_y[i], app.top_draw_pat[i], app.top_draw_alpha[i], app.top_draw_rgb_alpha[i], app.top_draw_kage[i], 0);
				chr_draw_scale_half_flg = 0;
			}
			else
			{
				draw_ptn_sub2(app, app.top_draw_pat[i], app.top_draw_x[i], app.top_draw_y[i], 100, 100, 0, app.top_draw_alpha[i], app.top_draw_rgb_alpha[i], 0, 0, 0, 0, 0, 0);
			}
		}
		app.trans_mode = 0;
	}

	// orig method signature: draw_chr_alpha(gameSystem.GameLib parm1, int parm2, int parm3, int parm4, short parm5, int parm6, int parm7, int parm8, int parm9)
	private void draw_chr_alpha(GameLib app, int idx, int x, int y, short pat, int alpha, int rgb_alpha, int kage, int kage_ofy)
	{
		int width;
		int height;
		int ofs_x;
		int ofs_y;
		int scale_x = 100;
		// chr_ptn holds six shorts per pattern: source x, source y, width, height, offset x and
		// offset y.
		pat = (short)(pat * 6);
		height = chr_ptn[pat + 3];
		ofs_x = chr_ptn[pat + 4];
		ofs_y = chr_ptn[pat + 5];
		width = chr_ptn[pat + 2];
		int min_x = -screen_ofx;
		int max_x = app.scr_put_dot_size_x;
		// When the layer is zoomed, the visible range widens by half a screen width on each side,
		// so sprites near the edge are not culled too early.
		if (layer_zoom[1] != 1f || zoom_normal_flg != 0)
		{
			min_x = -screen_ofx - screen_width / 2;
			max_x = app.scr_put_dot_size_x + screen_width / 2;
		}
		// Culling is horizontal only. A sprite running past the right edge has its width trimmed,
		// and it is skipped if nothing remains. For example, x 300, offset 10, width 40 and max
		// 320 give width 30. A sprite entirely left of min_x is skipped.
		if (x - ofs_x + width > max_x)
		{
			width = max_x - (x - ofs_x);
			if (width <= 0)
			{
				return;
			}
		}
		else if (x - ofs_x + width <= min_x)
		{
			return;
		}
		x += app.scr_ofs_x;
		y += app.scr_ofs_y;
		if (kage != 0)
		{
			// The shadow fades with the sprite at 70 percent of its alpha, so alpha 50 gives a
			// shadow of 35.
			int kage_alpha = 70 * alpha / 100;
			draw_ptn_sub2(app, 273, x + 11 - ofs_x, y + 36 + kage_ofy, 100, 100, 0, kage_alpha, 100, 0, 0, 0, 0, 0, 0);
		}
		if (app.trans_mode == 4)
		{
			shared_data.sprite_hanten_flg = 1;
		}
		int center_y = 0;
		int center_x = center_y;
		// The low two bits of trans_mode give quarter turns around the sprite's centre; trans_mode
		// 3 gives 270 degrees. Mode 4 sets the flip flag with no rotation.
		int rot = app.trans_mode & 3;
		if (rot != 0)
		{
			width = chr_ptn[pat + 2];
			rot *= 90;
			center_x = width / 2;
			center_y = height / 2;
		}
		int blend = 0;
		if (shared_data.alpha_mode == 1)
		{
			blend = 4096;
		}
		if (chr_draw_scale_half_flg != 0)
		{
			scale_x = 50;
		}
		// The scale is 50 for both axes when the half-scale flag is set. The flip flag is cleared
		// right after the call so that later sprites are not mirrored.
		SprReqSub(shared_data.all_img[idx], x - ofs_x, y - ofs_y, chr_ptn[pat], chr_ptn[pat + 1], chr_ptn[pat + 2], height, center_x, center_y, scale_x, scale_x, rot, -1, blend, alpha, rgb_alpha);
		shared_data.sprite_hanten_flg = 0;
	}

	// orig method signature: draw_chr(gameSystem.GameLib parm1, int parm2, int parm3, int parm4, short parm5, int parm6, int parm7)
	private void draw_chr(GameLib app, int idx, int x, int y, short pat, int kage, int kage_ofy)
	{
		int[] rect = new int[4];
		pat = (short)(pat * 6);
		int height = chr_ptn[pat + 3];
		int ofs_x = chr_ptn[pat + 4];
		int ofs_y = chr_ptn[pat + 5];
		int width = chr_ptn[pat + 2];
		int min_x = -screen_ofx;
		int max_x = app.scr_put_dot_size_x;
		if (layer_zoom[1] != 1f || zoom_normal_flg != 0)
		{
			min_x = -screen_ofx - screen_width / 2;
			max_x = app.scr_put_dot_size_x + screen_width / 2;
		}
		if (x - ofs_x + width > max_x)
		{
			width = max_x - (x - ofs_x);
			if (width <= 0)
			{
				return;
			}
		}
		else if (x - ofs_x + width <= min_x)
		{
			return;
		}
		x += app.scr_ofs_x;
		y += app.scr_ofs_y;
		if (kage != 0)
		{
			// The opaque shadow uses a fixed 70 alpha, offset slightly from the alpha version's
			// position.
			draw_ptn_sub2(app, 273, x + 9, y + 36 - 2 + kage_ofy, 100, 100, 0, 70, 100, 0, 0, 0, 0, 0, 0);
		}
		if (app.trans_mode == 4)
		{
			shared_data.sprite_hanten_flg = 1;
		}
		if (app.img_type_tbl[idx] == 1)
		{
			IdrawImageNumCut(idx, x - ofs_x, y - ofs_y, chr_ptn[pat], chr_ptn[pat + 1], chr_ptn[pat + 2], height);
		}
		else if (app.img_type_tbl[idx] == 2)
		{
			int put_x = x - ofs_x;
			int put_y = y - ofs_y;
			rect[0] = chr_ptn[pat];
			rect[1] = chr_ptn[pat + 1];
			int put_w = width;
			int put_h = height;
			// For texture images, negative positions shrink the visible size (put_x -10 with width
			// 40 leaves 30). The check only decides whether to draw; the call still gets the
			// unclipped position and the full source rectangle.
			if (put_x < 0)
			{
				put_w += put_x;
				put_x = 0;
			}
			if (put_y < 0)
			{
				put_h += put_y;
				put_y = 0;
			}
			if (put_w > 0 && put_h > 0)
			{
				rect[2] = chr_ptn[pat + 2];
				rect[3] = chr_ptn[pat + 3];
				drawTex_cut(app, idx, x - ofs_x, y - ofs_y, 0, 0, 1, rect);
			}
		}
		shared_data.sprite_hanten_flg = 0;
	}

	// orig method signature: draw_chr_trans(gameSystem.GameLib parm1, int parm2, int parm3, int parm4, short[] parm5, int parm6, int parm7)
	private void draw_chr_trans(GameLib app, int idx, int x, int y, short[] tbl, int flg, int alpha)
	{
		int[] rect = new int[4];
		int height = tbl[3];
		int ofs_x = tbl[4];
		int ofs_y = tbl[5];
		if (flg == 8)
		{
			shared_data.sprite_hanten_flg = 1;
		}
		if (app.img_type_tbl[idx] == 1)
		{
			IdrawImageNumCut(idx, x - ofs_x, y - ofs_y, tbl[0], tbl[1], tbl[2], height);
		}
		else if (app.img_type_tbl[idx] == 2)
		{
			// Single-bit flags map to transform modes: 1, 2, 4, 8, 16, 32 and 64 become 1 to 7,
			// and any other value becomes 0. Flag 8 also sets the flip flag for both image types.
			switch (flg)
			{
			case 1:
				app.trans_mode = 1;
				break;
			case 2:
				app.trans_mode = 2;
				break;
			case 4:
				app.trans_mode = 3;
				break;
			case 8:
				app.trans_mode = 4;
				break;
			case 16:
				app.trans_mode = 5;
				break;
			case 32:
				app.trans_mode = 6;
				break;
			case 64:
				app.trans_mode = 7;
				break;
			default:
				app.trans_mode = 0;
				break;
			}
			int put_x = x - ofs_x;
			int put_y = y - ofs_y;
			rect[0] = tbl[0];
			rect[1] = tbl[1];
			int put_w = (rect[2] = tbl[2]);
			int put_h = (rect[3] = tbl[3]);
			if (put_x < 0)
			{
				put_w += put_x;
				put_x = 0;
			}
			if (put_y < 0)
			{
				put_h += put_y;
				put_y = 0;
			}
			// Odd modes are quarter or three-quarter turns, so the visible width and height are
			// swapped before the visibility check. rect[2] is used as the temporary and is passed
			// on with the clipped width.
			if (app.trans_mode == 1 || app.trans_mode == 3 || app.trans_mode == 5 || app.trans_mode == 7)
			{
				rect[2] = put_w;
				put_w = put_h;
				put_h = rect[2];
			}
			if (put_w > 0 && put_h > 0)
			{
				drawTex_cut(app, idx, x - ofs_x, y - ofs_y, alpha, 0, 1, rect);
				app.trans_mode = 0;
			}
		}
		shared_data.sprite_hanten_flg = 0;
	}

	// orig method signature: draw_chr_tbl(gameSystem.GameLib parm1, int parm2, int parm3, int parm4, short[] parm5)
	private void draw_chr_tbl(GameLib app, int idx, int x, int y, short[] tbl)
	{
		int[] rect = new int[4];
		int height = tbl[3];
		int ofs_x = tbl[4];
		int ofs_y = tbl[5];
		// Draws like draw_chr, but from a caller-supplied six-entry table, with no culling,
		// shadow, flip or transform.
		if (app.img_type_tbl[idx] == 1)
		{
			IdrawImageNumCut(idx, x - ofs_x, y - ofs_y, tbl[0], tbl[1], tbl[2], height);
		}
		if (app.img_type_tbl[idx] != 2)
		{
			return;
		}
		int put_x = x - ofs_x;
		int put_y = y - ofs_y;
		rect[0] = tbl[0];
		rect[1] = tbl[1];
		int put_w = (rect[2] = tbl[2]);
		int put_h = (rect[3] = tbl[3]);
		if (put_x < 0)
		{
			put_w += put_x;
			put_x = 0;
		}
		if (put_y < 0)
		{
			put_h += put_y;
			put_y = 0;
		}
		if (put_w > 0 && put_h > 0)
		{
			drawTex_cut(app, idx, x - ofs_x, y - ofs_y, 0, 0, 1, rect);
		}
	}

	// orig method signature: chr_pat_get(gameSystem.GameLib parm1, int parm2, int parm3, int parm4)
	private int chr_pat_get(GameLib app, int chr, int muki, int cnt)
	{
		int pat = app.image_ptn[chr];
		return chr_pat_get_sub(app, pat, muki, cnt);
	}

	// orig method signature: chr_pat_get_sub(gameSystem.GameLib parm1, int parm2, int parm3, int parm4)
	private int chr_pat_get_sub(GameLib app, int pat, int muki, int cnt)
	{
		// With bit 0x8000 set, the low 15 bits name a fixed pattern. Otherwise the table holds
		// four frames per direction, and the frame advances every six counts. For example, muki 2
		// with cnt 13 gives entry 2*4 + 2 = 10.
		if ((pat & 0x8000) == 0)
		{
			pat = chr_ptn_tbl[pat][muki * 4 + cnt / 2 / 3];
		}
		else
		{
			pat &= 0x7FFF;
		}
		return pat;
	}

	// orig method signature: gchr_draw_chr(gameSystem.GameLib parm1, int parm2, int parm3, int parm4, short parm5, int parm6, int parm7, int parm8, int parm9)
	private void gchr_draw_chr(GameLib app, int idx, int x, int y, short pat, int alpha, int rgb_alpha, int kage, int kage_ofy)
	{
		// The plain path is used only for fully opaque sprites outside alpha mode 1. Anything else
		// goes through draw_chr_alpha, which applies alpha, blending and scale.
		if (alpha == 100 && rgb_alpha == 100 && shared_data.alpha_mode != 1)
		{
			draw_chr(app, idx, x, y, pat, kage, kage_ofy);
		}
		else
		{
			draw_chr_alpha(app, idx, x, y, pat, alpha, rgb_alpha, kage, kage_ofy);
		}
	}
}
