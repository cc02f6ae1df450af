public partial class gameSystem
{
	/// <summary>
	/// Constants keep the numeric values as given. DEF_KEY_MOVE is 0xc9 = 201, the same mask
	/// player_main uses for the four direction bits 128, 64, 8 and 1. _KEY_DIR_SOFT1 (0x100 = 256)
	/// is the trigger bit that opens the menu, and _KEY_DIR_SELECT (0x400 = 1024) is the trigger
	/// bit that talks or acts.
	/// </summary>
	public const int KEY_DIR_SHARP = 0x030;
	public const long _KEY_DIR_SELECT = 0x400L;
	public const long _KEY_DIR_SOFT1 = 0x100L;
	public const long DEF_KEY_MOVE = 0xc9L;
	public const int SYS_KEY_BUTTON_ON = 0x100;
	private int mini_map_wait;
	/// <summary>
	/// These two fields drive the quick save. player_main adds one to game_q_save_flg for each step
	/// that starts and resets game_q_save_wait to 1. On idle frames it first counts the wait down,
	/// then saves once with mode 3 and clears the flag. So a save lands on the second frame without
	/// a new direction, and only if scr_hensu[261] is 0.
	/// </summary>
	private long game_q_save_flg = 0L;
	private long game_q_save_wait = 0L;
	/// <summary>
	/// run_scr sets both to -1 whenever the script is locked or a menu is open.
	/// </summary>
	private int zoom_tx;
	private int zoom_ty;
	/// <summary>
	/// Frames per 60-pixel cell: player_main derives the step speed as 60 / cel_move_cnt, so a
	/// value of 10 gives 6 pixels per frame.
	/// </summary>
	private static short cel_move_cnt;
	short[][] map_hit_tbl = null;
	sbyte[][] map_png_tbl = null;
	/// <summary>
	/// Moves character num one frame toward its target (gchr_object_x/y), each axis by at most
	/// gchr_spd. It returns 2 once the target is reached and 255 while still moving. Example:
	/// x=100, target 220, speed 12 gives a raw distance of 120, clamped to 12, so x becomes 112 and
	/// the result is 255.
	/// </summary>
	private int gchr_move_add(GameLib app, int num)
	{
		int ret = 2;
		// A pushed character that is still counting down waits in place this frame.
		if (app.pshChr == num && app.gchr_think_cnt[num] != 0)
		{
			app.gchr_think_cnt[num]--;
			return 255;
		}
		short xdis;
		short ydis;
		short xdis2 = xdis = (short)(app.gchr_object_x[num] - app.gchr_x[num]);
		short ydis2 = ydis = (short)(app.gchr_object_y[num] - app.gchr_y[num]);
		// The magnitude is clamped first and the sign from the raw distances is put back below, so
		// the step never overshoots the target.
		if (xdis < 0)
		{
			xdis *= -1;
		}
		if (ydis < 0)
		{
			ydis *= -1;
		}
		if (xdis > app.gchr_spd[num])
		{
			xdis = app.gchr_spd[num];
		}
		if (ydis > app.gchr_spd[num])
		{
			ydis = app.gchr_spd[num];
		}
		if (xdis2 < 0)
		{
			xdis *= -1;
		}
		if (ydis2 < 0)
		{
			ydis *= -1;
		}
		app.gchr_x[num] += xdis;
		app.gchr_y[num] += ydis;
		gctrl_play_pos_set(app, num);
		if (app.gchr_x[num] != app.gchr_object_x[num] || app.gchr_y[num] != app.gchr_object_y[num])
		{
			ret = 255;
		}
		if (ret == 2)
		{
			// Bit 4 in player_walk_end_flg is what player_main checks to run its arrival handling
			// (warp-walk countdown, step-on events).
			if (num == app.plyIdx)
			{
				app.player_walk_end_flg |= 4;
			}
		}
		return ret;
	}
	/// <summary>
	/// Picks a 4-bit group out of an 8-bit attribute for facing muki. Example with hit=0x35: facing
	/// 0 gives 0xC|1=0xD, facing 1 gives 3, facing 2 gives 0|1=1, facing 3 gives 5.
	/// </summary>
	private int get_muki_atr(GameLib app, int hit, int muki)
	{
		int ret = 0;
		switch (muki)
		{
		case 0:
			ret = (hit >> 2 & 0xc) | (hit & 3);
			break;
		case 1:
			ret = (hit >> 4 & 0xf);
			break;
		case 2:
			ret = (hit >> 4 & 0xc) | (hit >> 2 & 3);
			break;
		case 3:
			ret = (hit & 0xf);
			break;
		}
		return ret;
	}
	private void set_hit_atr(GameLib app, short x, short y, int sizX, int sizY, bool flg)
	{
	}
	/// <summary>
	/// Converts pixel coordinates to cells of map_cel_size and steps chrDis/map_cel_size cells in
	/// direction muki. It records the pixel corner of that cell in hitX/hitY, then returns the low
	/// byte of map_data there, or 255 outside the map.
	/// </summary>
	private int hit_chk2(GameLib app, short x, short y, sbyte muki, short chrDis)
	{
		x = muki_pos_get(app, 0, (short)(x / app.map_cel_size), muki, chrDis / app.map_cel_size);
		y = muki_pos_get(app, 1, (short)(y / app.map_cel_size), muki, chrDis / app.map_cel_size);
		app.hitX = (short)(x * app.map_cel_size);
		app.hitY = (short)(y * app.map_cel_size);
		if (x < 0 || x >= app.map_size_x || y < 0 || y >= app.map_size_y)
		{
			return 255;
		}
		return app.map_data[x][y] & 255;
	}
	/// <summary>
	/// Same stepping as hit_chk2 but on fixed 60-pixel cells, with bounds twice map_size. It
	/// returns 256 outside those bounds, so callers can tell off-map from any attribute byte.
	/// </summary>
	private int hit_chk(GameLib app, short x, short y, sbyte muki, short chrDis)
	{
		x = muki_pos_get(app, 0, (short)(x / 60), muki, chrDis / 60);
		y = muki_pos_get(app, 1, (short)(y / 60), muki, chrDis / 60);
		app.hitX = (short)(x * 60);
		app.hitY = (short)(y * 60);
		if (x < 0 || x >= app.map_size_x * 2 || y < 0 || y >= app.map_size_y * 2)
		{
			return 256;
		}
		int hit = (int)this.get_atr_data(app, x * 60, y * 60);
		return hit;
	}
	private short get_atr_data(GameLib app, int x, int y)
	{
		return 0;
	}
	/// <summary>
	/// Reports 1 if tile code ptn appears in the block starting at the cell under (x, y). Columns
	/// always advance by 2. Mode 0 tests every row, other modes every second row. size_x and size_y
	/// count pairs of cells.
	/// </summary>
	private int map_ptn_chk(GameLib app, int x, int y, int size_x, int size_y, int ptn, int mode)
	{
		x /= app.map_cel_size;
		y /= app.map_cel_size;
		if (mode == 0)
		{
			for (int i = 0; i < (int)(size_x * 2); i += 2)
			{
				for (int j = 0; j < (int)(size_y * 2); j++)
				{
					if ((app.map_data[x + i][y + j] & 255) == ptn)
					{
						return 1;
					}
				}
			}
		}
		else
		{
			for (int i = 0; i < (int)(size_x * 2); i += 2)
			{
				for (int j = 0; j < (int)(size_y * 2); j += 2)
				{
					if ((app.map_data[x + i][y + j] & 255) == ptn)
					{
						return 1;
					}
				}
			}
		}
		return 0;
	}
	/// <summary>
	/// Finds the character a check at (x, y) hits. Modes 0 and 3 test the given spot; other modes
	/// first step 60 pixels in facing muki. Modes 0, 3 and 5 search regardless of the tile
	/// attribute; other modes need one of the 0xaa bits set. Modes 0 and 3 accept only character
	/// types 2, 9, 11 and 12, and every other mode rejects exactly those types. It returns -1 when
	/// nothing qualifies.
	/// </summary>
	private int talk_chk(GameLib app, short x, short y, sbyte muki, int mode)
	{
		if (mode != 0 && mode != 3)
		{
			x = this.muki_pos_get(app, 0, x, muki, 60);
			y = this.muki_pos_get(app, 1, y, muki, 60);
		}
		int hit = this.hit_chk(app, x, y, 0, 0);
		if (mode == 0 || mode == 3 || mode == 5 || (hit & 0xaa) != 0)
		{
			int idx = this.chr_idx_search(app, app.plyIdx, x, y, mode);
			if (idx != -1)
			{
				if (((mode != 0 && mode != 3 && app.gchr_char_type[idx] != 2 && app.gchr_char_type[idx] != 11 && app.gchr_char_type[idx] != 9 && app.gchr_char_type[idx] != 12) || ((mode == 0 || mode == 3) && (app.gchr_char_type[idx] == 2 || app.gchr_char_type[idx] == 11 || app.gchr_char_type[idx] == 9 || app.gchr_char_type[idx] == 12))))
				{
					return idx;
				}
			}
		}
		return -1;
	}
	/// <summary>
	/// True when (x, y) lies strictly within 24 pixels of warp i's origin on both axes. Example:
	/// warp x 300 and x 277 give a distance of 23 (inside); x 276 gives 24 (outside).
	/// </summary>
	private bool worp_hani_chk(GameLib app, int x, int y, int i)
	{
		int xdis = app.worp_x[i] - x;
		int ydis = app.worp_y[i] - y;
		if (xdis > -24 && xdis < 24 && ydis > -24 && ydis < 24)
		{
			return true;
		}
		return false;
	}
	/// <summary>
	/// Characters other than the player that are not type 1, and the player while scr_flg[37] is
	/// nonzero, never warp. For them the warp character slot gets flag 0x11 and the result is -1.
	/// </summary>
	private int worp_hit_chk(GameLib app, int num, short x, short y, int mode)
	{
		if ((num != app.plyIdx && app.gchr_char_type[num] != 1) || (num == app.plyIdx && app.scr_flg[37] != 0))
		{
			app.gchr_flg[app.worp_chr_idx] = 0x11;
			return -1;
		}
		for (int i = 0; i < app.worp_chr_cnt; i++)
		{
			if (app.worp_flg[i] != 0)
			{
				// A hit means the character's attribute box lies wholly inside the warp box. In
				// mode 1, being near the warp origin is enough.
				if ((x >= app.worp_x[i] && x + app.gchr_atr_size_x[num] <= app.worp_x[i] + app.worp_atr_size_x[i] && y >= app.worp_y[i] && y + app.gchr_atr_size_y[num] <= app.worp_y[i] + app.worp_atr_size_y[i]) || (mode == 1 && this.worp_hani_chk(app, x, y, i)))
				{
					// A type 1 character gets the warp index itself. Any other mover gets the
					// shared worp_chr_idx slot, with worp_hit_idx remembered so worp_hit_para_set
					// can load that warp's data into the slot.
					if (app.gchr_char_type[num] == 1)
					{
						return i;
					}
					app.worp_hit_idx = i;
					return app.worp_chr_idx;
				}
			}
		}
		return -1;
	}
	/// <summary>
	/// Loads warp worp_hit_idx into the warp character slot. Position, previous, target and spawn
	/// coordinates are all set to the warp origin so the slot starts at rest.
	/// </summary>
	private void worp_hit_para_set(GameLib app)
	{
		app.gchr_flg[app.worp_chr_idx] = 1;
		app.gchr_make_x[app.worp_chr_idx] = (app.gchr_old_x[app.worp_chr_idx] = (app.gchr_object_x[app.worp_chr_idx] = (app.gchr_x[app.worp_chr_idx] = app.worp_x[app.worp_hit_idx])));
		app.gchr_make_y[app.worp_chr_idx] = (app.gchr_old_y[app.worp_chr_idx] = (app.gchr_object_y[app.worp_chr_idx] = (app.gchr_y[app.worp_chr_idx] = app.worp_y[app.worp_hit_idx])));
		app.gchr_muki[app.worp_chr_idx] = app.worp_muki[app.worp_hit_idx];
		app.gchr_atr_size_x[app.worp_chr_idx] = app.worp_atr_size_x[app.worp_hit_idx];
		app.gchr_atr_size_y[app.worp_chr_idx] = app.worp_atr_size_y[app.worp_hit_idx];
		app.worp_snd_flg = 1;
		app.makParCnt = app.worp_para_cnt[app.worp_hit_idx];
		for (int i = 0; i < app.makParCnt; i++)
		{
			app.makParDat[i] = app.worp_para[app.worp_hit_idx][i];
		}
		// The stored map name is one less than the warp value. Example: 4 stores 3 in both
		// scr_hensu[260] and [1114], while 1 stores 0 in [260] only, because [1114] takes only 1
		// to 9.
		if (app.worp_map_name[app.worp_hit_idx] > 0)
		{
			app.scr_hensu[260] = (short)(app.worp_map_name[app.worp_hit_idx] - 1);
			if (app.scr_hensu[260] <= 9 && app.scr_hensu[260] > 0)
			{
				app.scr_hensu[1114] = app.scr_hensu[260];
			}
		}
		if (app.worp_bit_num[app.worp_hit_idx] > 0)
		{
			app.scr_hensu[268] = app.worp_bit_num[app.worp_hit_idx];
			// The warp's bit is set only when it is still clear, so repeated warps leave it
			// unchanged.
			if (this.sint_bit_get(app, app.scr_hensu, 312, 3, app.worp_bit_num[app.worp_hit_idx]) == 0)
			{
				this.sint_bit_set(app, app.scr_hensu, 312, 3, app.worp_bit_num[app.worp_hit_idx], 1);
			}
		}
	}
	private void worp_chr_clr(GameLib app)
	{
		// Slot 0 and indices of 180 or more are left alone.
		if (app.worp_chr_idx > 0 && app.worp_chr_idx < 180)
		{
			int num = app.worp_chr_idx;
			app.gchr_flg[num] |= 0x10;
		}
	}
	/// <summary>
	/// Returns the index of a live character, other than my, that the given position hits. It
	/// returns -1 when none does. Modes 0 and 4 first test warps, and a type 1 searcher standing on
	/// one gets 256.
	/// </summary>
	private int chr_idx_search(GameLib app, int my, short x, short y, int mode)
	{
		int hit = -1;
		if (mode == 0 || mode == 4)
		{
			hit = this.worp_hit_chk(app, my, x, y, 0);
			if (hit >= 0 && app.gchr_char_type[my] == 1)
			{
				return 256;
			}
		}
		int i;
		int end;
		int inc;
		// Modes 0, 3 and 4 scan from the last character down to 0, so later entries win. Other
		// modes scan upward from 0.
		if (mode != 0 && mode != 3 && mode != 4)
		{
			i = 0;
			end = app.eveChrCnt;
			inc = 1;
		}
		else
		{
			i = (int)(app.eveChrCnt - 1);
			end = -1;
			inc = -1;
		}
		for (;;)
		{
			bool isHit = false;
			if (mode <= 1 || mode == 3 || mode == 4)
			{
				// When the scan reaches the warp character slot found above, that slot is
				// returned. Outside mode 4, the warp's data is also loaded unless it is already
				// the player's current event.
				if (hit >= 0 && i == hit)
				{
					if (mode != 4)
					{
						if (hit != app.ply_atr_now_eve)
						{
							this.worp_hit_para_set(app);
						}
					}
					return hit;
				}
				// Box modes require the searcher's box at (x, y) to fit inside the candidate's box
				// at its target position. Other modes compare distances between centres (30 is
				// half a 60-pixel cell), and a hit is anything under 60.
				if (x >= app.gchr_object_x[i] && x + app.gchr_atr_size_x[my] <= app.gchr_object_x[i] + app.gchr_atr_size_x[i] && y >= app.gchr_object_y[i] && y + app.gchr_atr_size_y[my] <= app.gchr_object_y[i] + app.gchr_atr_size_y[i])
				{
					isHit = true;
				}
			}
			else
			{
				int dis = this.sub_dis_get(app, x + 30, y + 30, app.gchr_x[i] + 30, app.gchr_y[i] + 30);
				if (dis < 60)
				{
					isHit = true;
				}
			}
			// Characters with flag 32 set, dead characters and the searcher itself are skipped.
			if (i != my && this.gchr_chk_life(app, i) && (app.gchr_flg[i] & 32) == 0 && isHit)
			{
				break;
			}
			if ((i += inc) == end)
			{
				return -1;
			}
		}
		return i;
	}
	/// <summary>
	/// Moves pos by size along the axis of facing muki; cod 0 is x and cod 1 is y. Facing 0 adds to
	/// x, 1 subtracts from y, 2 subtracts from x and 3 adds to y. Opposite facings differ by 2,
	/// which is why (muki + 2) &amp; 3 turns a character toward the player.
	/// </summary>
	private short muki_pos_get(GameLib app, int cod, short pos, sbyte muki, int size)
	{
		if ((int)(muki & 1) == cod)
		{
			if ((int)(muki + 1 & 2) == 0)
			{
				pos += (short)size;
			}
			else
			{
				pos -= (short)size;
			}
		}
		return pos;
	}
	/// <summary>
	/// Runs one field frame. It runs the script and any effect, floor movement and queued NPC
	/// events. Then it serves the menu, a screen effect, the shop or player input, and finally
	/// thinks, moves and re-marks every active character.
	/// </summary>
	private void run_scr(GameLib app)
	{
		this.run_scr_work_clr(app);
		scr_go(app, 0);
		if (app.eveChrCnt == 0)
		{
			return;
		}
		if (app.efe_wait_pha != 0)
		{
			if (app.efe_wait_pha == 2)
			{
				efe_wait_set(app, 3);
			}
			disp_efe_ctrl(app);
			app.map_rewrite_flg = 1;
			return;
		}
		if (app.scr_msg_idx == -1 && app.scr_msg_wait == 0 && app.mnuFlg == 0)
		{
			jidou_yuka_mov_chk(app);
			ice_yuka_mov_chk(app);
		}
		// A queued NPC event fires only when no script is running, bit pattern 7 is not in
		// player_walk_end_flg, and the player stands exactly on its target. The request is cleared
		// so it fires once.
		if (app.npc_eve_req != -1 && app.scr_hensu[0] == 0 && app.player_walk_end_flg != 7 && app.gchr_x[app.plyIdx] == app.gchr_object_x[app.plyIdx] && app.gchr_y[app.plyIdx] == app.gchr_object_y[app.plyIdx])
		{
			app.scr_hensu[3] = 0;
			app.scr_hensu[10] = 200;
			app.scr_hensu[11] = (short)app.npc_eve_req;
			app.scr_hensu[0] = 4;
			app.scr_flg[36] = 1;
			app.npc_eve_req = -1;
		}
		fukidasi_ctrl(app, 100);
		// A script lock or open menu cancels route following and pending player steps, so no move
		// queued before the lock carries on afterwards.
		if (this.Scr_lock_chk(app) || app.mnuFlg != 0)
		{
			GSYS.route_ctrl_init(1);
			this.zoom_tx = (this.zoom_ty = -1);
			this.ply_next_pos_init(app);
		}
		if (!this.Scr_lock_chk(app))
		{
			if (app.encounter_init_flg != 0)
			{
				if (app.map_emy_flg != 0)
				{
					this.encounter_init(app);
				}
				app.encounter_init_flg = 0;
			}
			// While a menu is open, characters only update their counters (those with flag bits 48
			// are skipped). No one thinks or moves.
			if (app.mnuFlg != 0)
			{
				for (int i = 0; i < app.eveChrCnt; i++)
				{
					if (app.gchr_flg[i] != 0 && (app.gchr_flg[i] & 48) == 0)
					{
						this.gchr_cnt_ctrl(app, i);
					}
				}
				if (app.mnuFlg == 32)
				{
					app.map_rewrite_flg = 1;
				}
				this.menu_ctrl(app);
				return;
			}
			// The effect runs each frame until it sets bit 128 in efe_draw_flg. On that frame, map
			// effect mode 1 switches gamPha to 32, and both values are reset.
			if (app.scr_msg_wait == 0 && app.efe_draw_flg != 0 && (app.efe_draw_flg & 128) == 0)
			{
				disp_efe_ctrl(app);
				app.map_rewrite_flg = 1;
				app.cptDrw &= -9;
				if ((app.efe_draw_flg & 128) != 0)
				{
					switch (app.map_effect_mode)
					{
					case 1:
						app.gamPha = 32;
						break;
					case 2:
						break;
					}
					app.map_effect_mode = 0;
					app.efe_draw_flg = 0;
				}
				return;
			}
			if (app.scr_hensu[301] != 0)
			{
				if (app.shop_sel_flg < 21)
				{
					app.sftKeyChg = 3;
				}
				this.select_shop_item(app, app.scr_hensu[301]);
				return;
			}
			this.gctrl_player_main(app);
			if (app.scr_msg_wait != 0)
			{
				this.ply_next_pos_init(app);
			}
		}
		else
		{
			this.ply_next_pos_init(app);
		}
		// player_main sets mnuFlg when the menu button is pressed, so the frame that opens the
		// menu skips the character pass.
		if (app.mnuFlg != 0)
		{
			return;
		}
		int ren = 0;
		app.map_rewrite_flg = 1;
		bool isLock = this.Scr_lock_chk(app);
		this.view_scrl_ctrl(app);
		for (int i = 0; i < app.eveChrCnt; i++)
		{
			if (app.gchr_flg[i] != 0)
			{
				int no_chase = 0;
				// Non-player characters, and the player while locked or in a scripted move, run
				// gchr_think, and its result decides whether route codes apply. A free player
				// keeps no_chase at 0 and follows the route from chr_mov_code_get.
				if (i != app.plyIdx || isLock || this.move_play_chk(app, i))
				{
					no_chase = 1;
					if (this.move_char_chk(app, i) || (app.scr_msg_idx == -1 && app.scr_msg_wait == 0))
					{
						no_chase = this.gchr_think(app, i, 0);
						if (i == app.plyIdx)
						{
							app.map_rewrite_flg = 1;
						}
					}
				}
				if (no_chase == 0 && this.chr_mov_code_get(app, i))
				{
					// A route step gives either absolute target coordinates, set directly with its
					// speed, or a direction and distance, passed to gchr_move.
					if (app.chr_mov_x != -1 && app.chr_mov_y != -1)
					{
						app.gchr_object_x[i] = app.chr_mov_x;
						app.gchr_object_y[i] = app.chr_mov_y;
						app.gchr_spd[i] = (short)app.chr_mov_spd;
					}
					else
					{
						this.gchr_move(app, i, app.chr_mov_cod, app.chr_mov_dis, 2, app.chr_mov_spd, 1);
					}
				}
				// Types 2, 11 and 12 never mark hit attributes. Others clear the old spot before
				// updating counters and mark the new target, so each character is marked only
				// where it is heading.
				if ((app.gchr_flg[i] & 48) == 0)
				{
					if (app.gchr_char_type[i] != 2 && app.gchr_char_type[i] != 11 && app.gchr_char_type[i] != 12)
					{
						this.set_hit_atr(app, app.gchr_old_x[i], app.gchr_old_y[i], app.gchr_atr_size_x[i], app.gchr_atr_size_y[i], false);
					}
					if (ren == 0)
					{
						this.gchr_cnt_ctrl(app, i);
					}
					if (app.gchr_char_type[i] != 2 && app.gchr_char_type[i] != 11 && app.gchr_char_type[i] != 12 && (app.gchr_flg[i] & 48) == 0 && ((app.scr_flg[15] != 0 || (app.gchr_flg[i] & 8) == 0) || app.gchr_hp[i] > 0))
					{
						this.set_hit_atr(app, app.gchr_object_x[i], app.gchr_object_y[i], app.gchr_atr_size_x[i], app.gchr_atr_size_y[i], true);
					}
				}
				// The old position is set to the target so the next frame clears the right spot.
				app.gchr_old_x[i] = app.gchr_object_x[i];
				app.gchr_old_y[i] = app.gchr_object_y[i];
			}
		}
		this.emy_pop_ctrl(app);
	}
	/// <summary>
	/// Handles the player for one frame: airship rise and descent, step-on events after a move
	/// ends, the menu and action buttons, vehicle boarding and leaving, and turning held or newly
	/// pressed direction keys into a one-cell move.
	/// </summary>
	private void player_main(GameLib app)
	{
		int nShowSel;
		int muki;
		int col;
		int x;
		int y;
		int hit = 0;
		int i = -1;
		int ni = 0;
		app.map_rewrite_flg = 1;
		if (this.move_play_chk(app, app.plyIdx))
		{
			return;
		}
		if (app.move_aft_eve != -1 && app.move_chr_cnt == 1 && (app.scr_msg_wait == 3 || app.mov_next_flg))
		{
			return;
		}
		// The event the player stands on is refreshed once on request, via the warp-aware mode 4
		// search, so stepping off and on again can retrigger it.
		if (app.ply_atr_now_eve_set_flg)
		{
			app.ply_atr_now_eve = this.chr_idx_search(app, app.plyIdx, app.gchr_x[app.plyIdx], app.gchr_y[app.plyIdx], 4);
			app.ply_atr_now_eve_set_flg = false;
		}
		// Airship height changes by air_ship_addy every frame and stays within 0 to 96. From 96
		// with -12 it takes 8 frames to reach 0.
		if (app.air_ship_addy != 0)
		{
			app.air_ship_ofy += app.air_ship_addy;
			app.sftKeyChg = 0;
			app.sftKeyChg2 = 0;
			if (app.air_ship_ofy <= 0)
			{
				i = this.chr_idx_search(app, app.plyIdx, app.gchr_x[app.plyIdx], app.gchr_y[app.plyIdx], 0);
				hit = 0;
				if (i < 0)
				{
					nShowSel = (int)this.hit_chk2(app, app.gchr_x[app.plyIdx], app.gchr_y[app.plyIdx], 0, 0);
					// Landing needs no character below, a tile code of at least 12 and below the
					// table limit, and not 37 or 38. Otherwise the ship rises again at 12 per
					// frame.
					if (nShowSel < (int)this.map_hit_tbl[this.map_png_tbl[0][0]][0] && nShowSel >= 12 && (nShowSel < 37 || nShowSel > 38))
					{
						hit = 1;
					}
				}
				if (hit == 0)
				{
					app.air_ship_ofy = 0;
					app.air_ship_addy = 12;
				}
				else
				{
					app.air_ship_addy = 0;
					app.air_ship_ofy = 0;
					app.scr_hensu[3] = 29;
					app.scr_hensu[0] = 1;
					// The landing spot is kept both in scr_hensu 93/94 and as slot 2's position.
					app.scr_hensu[93] = (app.gchr_x[2] = app.gchr_x[app.plyIdx]);
					app.scr_hensu[94] = (app.gchr_y[2] = app.gchr_y[app.plyIdx]);
					this.bgm_req(app, 0);
				}
			}
			else if (app.air_ship_ofy >= 96)
			{
				app.air_ship_ofy = 96;
				app.air_ship_addy = 0;
			}
			return;
		}
		if ((app.gchr_flg[app.plyIdx] & 3072) == 0)
		{
			app.sftKeyChg = 2;
			app.sftKeyChg2 = 0;
			if (app.scr_flg[138] != 0)
			{
				app.sftKeyChg2 = 5;
			}
		}
		if (this.gchr_think(app, app.plyIdx, 1) != 0)
		{
			return;
		}
		if (app.scr_hensu[299] <= 0)
		{
			app.scr_hensu[251] = app.gchr_x[app.plyIdx];
			app.scr_hensu[252] = app.gchr_y[app.plyIdx];
		}
		// The 128 bit is cleared each frame. Auto-continued movement further down sets it again
		// (192).
		app.gchr_flg[app.plyIdx] &= -129;
		app.scr_flg[10] = 0;
		// The opening message is a one-shot: mode 1 starts script 4, any other mode starts script
		// 22, and the frame ends.
		if (app.iniMesFlg != 0)
		{
			if (app.iniMesFlg == 1)
			{
				app.scr_hensu[3] = 4;
			}
			else
			{
				app.scr_hensu[3] = 22;
				this.eve_msg_go_chk(app);
			}
			app.scr_hensu[0] = 1;
			app.iniMesFlg = 0;
			return;
		}
		else
		{
			if (app.quick_save_flg != 0)
			{
				app.quick_save_flg = 0;
				app.quick_save_cansel = 0;
			}
			// Runs once when the player's move ends and no one is being pushed. The warp walk
			// counts down steps, and when it reaches zero it arms a quick save.
			if (app.pshChr == -1 && (app.player_walk_end_flg & 4) != 0)
			{
				if (app.worpWalk != 0)
				{
					app.worpWalk -= 1;
					if (app.worpWalk == 0)
					{
						app.quick_save_flg = 1;
					}
				}
				app.player_walk_end_flg = 0;
				if (app.gchr_hp[app.plyIdx] <= 0)
				{
					return;
				}
				if (app.worpWalk == 0)
				{
					// Step-on targets of type 11 count only while scr_flg[37] is 2, and other
					// types only while it is not.
					i = this.talk_chk(app, app.gchr_x[app.plyIdx], app.gchr_y[app.plyIdx], app.gchr_muki[app.plyIdx], 0);
					if (i != -1)
					{
						if (app.scr_flg[37] != 2 && app.gchr_char_type[i] == 11)
						{
							i = -1;
						}
						else if (app.scr_flg[37] == 2 && app.gchr_char_type[i] != 11)
						{
							i = -1;
						}
					}
				}
				if (i != -1)
				{
					app.scr_hensu[11] = (short)app.plyIdx;
					if (app.ply_atr_now_eve != i && Scr_event_go_chk(app, (short)i))
					{
						app.scr_flg[34] = 0;
						// scr_flg[34] tells the script whether the player faces the same way as
						// the target.
						if (app.gchr_muki[app.plyIdx] == app.gchr_muki[i])
						{
							app.scr_flg[34] = 1;
						}
						if (app.quick_save_flg != 0)
						{
							app.quick_save_flg = 2;
						}
						app.mini_map_wait = 0;
						app.ply_atr_now_eve = i;
						app.jidou_muki = -1;
					}
					else if (app.gchr_char_type[i] != 9)
					{
						if (app.ply_atr_now_eve != i)
						{
							app.ply_atr_now_eve = -1;
						}
						i = -1;
					}
					app.worp_snd_flg = 0;
				}
				else
				{
					app.ply_atr_now_eve = -1;
					hit = 0;
				}
			}
			if (i == -1)
			{
				if (app.efe_draw_flg == 0 || (app.efe_draw_flg & 128) != 0)
				{
					if (app.gchr_think_cnt[app.plyIdx] == 0 || (this.tnk_act_chk(app, app.plyIdx) && app.pshChr == -1))
					{
						app.genFlg = 1;
						if (ni == 0 && app.worpWalk == 0)
						{
							// genFlg drops to 0 here, so opening the menu or pressing an action
							// button uses up the frame without a step. Only the no-button branch
							// sets it back to 1.
							app.genFlg = (app.delFlg = 0);
							if (app.movKey == 0 && (app.joyTrg & 256L) != 0L)
							{
								this.snd_req_sub(app, 23, 1);
								app.mnuFlg = 32;
								app.sftKeyChg = 3;
								app.sftKeyChg2 = 0;
								app.scr_hensu[7] = 1;
								app.selMnu = 0;
								this.draw_2d_req_init(app);
								this.syuukaku_time_err_chk(app);
								this.sel_ctrl_sub_init(app, 2, app.selMnu, 12, 5, 1);
								app.scr_hensu[294] = app.gchr_object_x[app.plyIdx];
								app.scr_hensu[295] = app.gchr_object_y[app.plyIdx];
								app.scr_hensu[1110] = app.gchr_muki[app.plyIdx];
								app.cur_col = 0;
								app.show_stat_sel = 0;
								app.show_chr = 0;
								app.show_skill_flg = 0;
								app.show_chr_sel = 0;
								app.sub_menu_flg = 0;
								app.item_chg_flg = 0;
								app.player_max = (sbyte)this.player_num_get(app);
								app.map_name_pha = 0;
								app.show_item_sel = 0;
								app.show_quest_sel = 0;
								app.menu_btl_flg = 0;
								app.menu_act_time = -10;
							}
							else if (app.movKey == 0 && ((app.joyTrg & 1024L) != 0L || app.magTrg != 0 || app.mag_atk_cnt != 0))
							{
								i = -1;
								if ((app.joyTrg & 1024L) != 0L)
								{
									i = this.talk_chk(app, app.gchr_x[app.plyIdx], app.gchr_y[app.plyIdx], app.gchr_muki[app.plyIdx], 1);
								}
								app.mini_map_wait = 0;
								bool listen = false;
								if (app.scr_flg[37] == 0 && i != -1 && app.gchr_char_type[i] == 8)
								{
									listen = Scr_event_go_chk(app, (short)i);
									// A type 8 character turns to face the player only for image
									// numbers 0 to 57 and with flag bits 192 clear. The sound is
									// skipped when flag bit 29 is set.
									if (listen && (app.gchr_flg[i] & 192) == 0 && app.gchr_image_num[i] >= 0 && app.gchr_image_num[i] <= 57)
									{
										app.gchr_muki[i] = (sbyte)((int)(app.gchr_muki[app.plyIdx] + 2) & 3);
									}
									if ((app.gchr_flg[i] & 536870912) == 0)
									{
										this.snd_req_sub(app, 23, 1);
									}
								}
								else if (app.scr_hensu[299] <= 0)
								{
									if (app.scr_flg[37] == 0)
									{
										i = this.talk_chk(app, app.gchr_x[app.plyIdx], app.gchr_y[app.plyIdx], app.gchr_muki[app.plyIdx], 3);
										// The on-foot check also tries one cell to the left. The x
										// >= 60 guard keeps that position from going negative.
										if (i < 0 && app.gchr_x[app.plyIdx] >= 60)
										{
											i = this.talk_chk(app, (short)(app.gchr_x[app.plyIdx] - 60), app.gchr_y[app.plyIdx], app.gchr_muki[app.plyIdx], 3);
										}
										if (i == 2 && app.scr_flg[58] != 0)
										{
											app.scr_hensu[3] = 28;
											app.scr_hensu[0] = 1;
											app.air_ship_ofy = 0;
											app.air_ship_addy = 12;
										}
									}
									else if (app.scr_flg[37] == 1)
									{
										x = (int)this.muki_pos_get(app, 0, (short)((int)app.gchr_x[app.plyIdx]), app.gchr_muki[app.plyIdx], 60);
										y = (int)this.muki_pos_get(app, 1, (short)((int)app.gchr_y[app.plyIdx]), app.gchr_muki[app.plyIdx], 60);
										hit = (int)this.hit_chk2(app, (short)x, (short)y, 0, 0);
										// Leaving vehicle 1 needs the cell ahead below the table
										// limit and no character there, or a type 11 character, or
										// image 109. The vehicle's spot goes into slot 1 and
										// scr_hensu 253/254.
										if (hit < this.map_hit_tbl[0][0])
										{
											i = this.chr_idx_search(app, app.plyIdx, (short)x, (short)y, 1);
											if (i < 0 || app.gchr_char_type[i] == 11 || app.gchr_image_num[i] == 109)
											{
												app.scr_hensu[3] = 27;
												app.scr_hensu[0] = 1;
												app.scr_hensu[253] = (app.gchr_x[1] = app.gchr_x[app.plyIdx]);
												app.scr_hensu[254] = (app.gchr_y[1] = app.gchr_y[app.plyIdx]);
											}
										}
									}
									else if (app.scr_flg[37] == 2)
									{
										app.air_ship_addy = -12;
									}
								}
							}
							else if ((app.gchr_flg[app.plyIdx] & 3072) == 0)
							{
								app.genFlg = 1;
								if (app.q_save_flg)
								{
									this.q_save(app, app.gchr_x[app.plyIdx], app.gchr_y[app.plyIdx], app.gchr_muki[app.plyIdx]);
									app.q_save_flg = false;
								}
							}
						}
						if (app.genFlg == 1)
						{
							app.gchr_think_cnt[app.plyIdx] = 0;
							muki = -1;
							// Example: cel_move_cnt 10 gives a speed of 6. The fast setting in
							// sys_save[24] doubles it to 12, and scr_flg[17] halves the result.
							// Vehicle use then sets it to 12 regardless.
							int speed = 60 / cel_move_cnt;
							if (app.scr_hensu[299] <= 0)
							{
								speed = 6;
							}
							if (app.worpWalk != 0)
							{
								muki = app.gchr_muki[app.plyIdx];
							}
							else if (ni == 0 && app.movKey == 0)
							{
								// col keeps only direction bits pressed this frame. If none is new
								// and the held set is unchanged, the previous direction repeats.
								// Otherwise the new bits win in the order 128, 64, 1, 8.
								col = (int)((app.joy ^ app.mov_joy_old) & app.joy & 201L);
								if ((col & 201) == 0 && (app.joy & 201L) != 0L && (app.mov_joy_old & 201L) == (app.joy & 201L))
								{
									muki = app.mov_vec;
								}
								else
								{
									if ((col & 128L) != 0L)
									{
										muki = 2;
									}
									else if ((col & 64L) != 0L)
									{
										muki = 0;
									}
									else if ((col & 1L) != 0L)
									{
										muki = 1;
									}
									else if ((col & 8L) != 0L)
									{
										muki = 3;
									}
									if (muki == -1)
									{
										if (this.game_q_save_wait > 0L)
										{
											this.game_q_save_wait -= 1L;
										}
										else if (this.game_q_save_flg > 0L && app.scr_hensu[261] == 0)
										{
											this.game_q_save_flg = 0L;
											this.game_save(app, this.now_get_game_time(app), 3);
										}
									}
									else
									{
										this.game_q_save_flg += 1L;
										this.game_q_save_wait = 1L;
									}
								}
								// With no new press, any held direction is used with the same
								// priority, so holding a key keeps walking.
								if (muki == -1)
								{
									if ((app.joy & 128L) != 0L)
									{
										muki = 2;
									}
									else if ((app.joy & 64L) != 0L)
									{
										muki = 0;
									}
									else if ((app.joy & 1L) != 0L)
									{
										muki = 1;
									}
									else if ((app.joy & 8L) != 0L)
									{
										muki = 3;
									}
								}
								app.mov_joy_old = (int)app.joy;
								app.mov_vec = muki;
							}
							if (muki >= 0)
							{
								if (app.scr_flg[16] != 0)
								{
									app.movKey = 1;
								}
							}
							else if (app.movKey == 1 || ni != 0)
							{
								app.gchr_flg[app.plyIdx] |= 192;
								muki = app.gchr_muki[app.plyIdx];
								speed <<= 1;
							}
							if (muki >= 0)
							{
								app.debComIdx = 0;
								int dis = 60;
								if ((app.sys_save[24] & 15) != 0)
								{
									speed = 60 / cel_move_cnt * 2;
								}
								app.mini_map_wait = 8;
								if (app.mag_atk_cnt == 0)
								{
									if (app.scr_flg[17] != 0)
									{
										speed >>= 1;
									}
									app.player_walk_end_flg = 1;
									app.ply_old_x = app.gchr_x[app.plyIdx];
									app.ply_old_y = app.gchr_y[app.plyIdx];
									if (app.scr_flg[37] != 0)
									{
										speed = 60 / cel_move_cnt * 2;
										dis = 60;
									}
									this.gchr_move(app, app.plyIdx, (sbyte)muki, (short)dis, 0, speed, 1);
									app.scr_hensu[92] = app.gchr_muki[app.plyIdx];
								}
								else
								{
									// During a magic attack, facings above 3 fold to 0 (4 and 7)
									// or 2 (5 and 6). Bit 16 is added before passing the direction
									// to gchr_move.
									if (muki > 3)
									{
										if (muki == 4 || muki == 7)
										{
											muki = 0;
										}
										else
										{
											muki = 2;
										}
									}
									this.gchr_move(app, app.plyIdx, (sbyte)((int)((sbyte)muki) | 16), (short)dis, 0, speed, 1);
								}
							}
						}
					}
				}
			}
		}
		// magTrg is cleared on every path that reaches the end, but not on the early returns.
		app.magTrg = 0;
	}
	/// <summary>
	/// The act counter is decremented before the checks, so a counter of 1 already returns true. A
	/// dead character with flag 16384 never acts. Flag 8192 allows acting even while the script is
	/// locked.
	/// </summary>
	private bool tnk_act_chk(GameLib app, int num)
	{
		bool ret = false;
		if (app.gchr_act_cnt[num] != 0)
		{
			app.gchr_act_cnt[num]--;
		}
		if ((app.gchr_flg[num] & 16384) != 0 && app.gchr_hp[num] == 0)
		{
			return ret;
		}
		if ((app.gchr_flg[num] & 8192) != 0 || (app.gchr_act_cnt[num] == 0 && !this.Scr_lock_chk(app)))
		{
			ret = true;
		}
		return ret;
	}
}
