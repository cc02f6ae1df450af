public partial class gameSystem
{
	private int[][]	pyon_spd_tbl							= {};
	private int gchr_think(GameLib app, int num, int flg)
	{
		// Locals are reused across unrelated phases: step and hold serve as the turn direction and
		// hold flag, then as the remaining and applied height in the height glide.
		int step;
		int hold;
		int viewIdx;
		int result;
		short degree;
		int moveIdx;
		// Starts at 1 so that a character with nothing pending counts as arrived and goes straight
		// to route processing below; any pending motion resets it to 0.
		int arrived = 1;
		// moveIdx is -1 when the character has no route slot; every route access below is guarded
		// by that check.
		moveIdx = move_chr_chk(app, num);
		// The position is recorded before any movement this frame, so later code can compare old
		// and new positions.
		app.gchr_bef_x[num] = app.gchr_x[num];
		app.gchr_bef_y[num] = app.gchr_y[num];
		result = 0;
		sub_dis_get(app, app.gchr_x[num], app.gchr_y[num], app.gchr_x[app.plyIdx], app.gchr_y[app.plyIdx]);
		// The character counts as busy if any of these is still running: a walk toward its target,
		// a jump, a pulse, a turn, a spin, an alpha or blend fade, or a height glide. Only an idle
		// character reaches the route-advance block below.
		if (app.gchr_x[num] != app.gchr_object_x[num] || app.gchr_y[num] != app.gchr_object_y[num] || app.gchr_old_z[num] != 0 || app.gchr_add_pru_cnt[num] != 0 || app.gchr_rot_add[num] != 0 || app.gchr_ang_idx[num] != 0 || this.move_char_exec_chk(app, moveIdx, num) != 0 || app.gchr_add_z[num] != 0)
		{
			arrived = 0;
			// result is what gchr_think returns unless a push event fires, in which case it
			// returns 2.
			result = this.gchr_move_add(app, num);
			app.gchr_stp_cnt[num] = 0;
			if (num == app.plyIdx && result != 0 && !Scr_lock_chk(app) && app.scr_msg_wait == 0 && app.sys_save[51] != 0 && app.sys_save[28] > 1 && (app.joyTrg & 1024L) != 0L)
			{
				app.jidou_muki = -1;
			}
			// When the player pushes a block, pshChr holds that block's index, and this is the
			// frame the block reaches its target tile.
			if (app.pshChr == num && app.gchr_x[num] == app.gchr_object_x[num] && app.gchr_y[num] == app.gchr_object_y[num])
			{
				if (app.gchr_spc[num] == 5 || app.gchr_spc[num] == 6)
				{
					this.sai_change_set(app, num);
				}
				this.sp_chr_hensu_set(app, num);
				arrived = 1;
			}
			// gchr_add_pru alternates between 3 and 0, and the count drops on each 0 frame. With
			// count 2 the values run 0, 3, 0, and then the count reaches 0 and the pulse stops.
			if (app.gchr_add_pru_cnt[num] != 0)
			{
				if (app.gchr_add_pru[num] == 0)
				{
					app.gchr_add_pru_cnt[num]--;
					if (app.gchr_add_pru_cnt[num] == 0)
					{
						app.gchr_add_pru[num] = 0;
					}
					else
					{
						app.gchr_add_pru[num] = 3;
					}
				}
				else
				{
					app.gchr_add_pru[num] = 0;
				}
			}
			// A turn moves the facing one quarter per step; gchr_rot_add values 1 and 3 turn by -1
			// and all others by +1. A nonzero gchr_rot_add_frame holds the facing between steps,
			// and only on the frame the counter reaches it does the facing change.
			if (app.gchr_rot_add[num] != 0)
			{
				step = 1;
				if (app.gchr_rot_add[num] == 1 || app.gchr_rot_add[num] == 3)
				{
					step = -1;
				}
				hold = 0;
				if (app.gchr_rot_add_frame[num] != 0)
				{
					hold = 1;
					app.gchr_rot_add_frame_add[num]++;
					if (app.gchr_rot_add_frame_add[num] >= app.gchr_rot_add_frame[num])
					{
						hold = 0;
						app.gchr_rot_add_frame_add[num] = 0;
					}
				}
				if (hold == 0)
				{
					app.gchr_muki[num] += (sbyte)step;
				}
				// Facing is kept in the range 0..3: 3+1 wraps to 0, and 0-1 becomes -1, which
				// ANDed with 3 gives 3.
				app.gchr_muki[num] &= 3;
				if (app.gchr_talk_flg[num] != -1)
				{
					app.gchr_talk_flg[num] = app.gchr_muki[num];
				}
				// Values 1 and 2 stop when they reach gchr_rot_muki, which the route sets to the
				// starting facing, so they make one full turn (2→3→0→1→2). Values 3 and up keep
				// turning until the route clears them.
				if (app.gchr_muki[num] == app.gchr_rot_muki[num] && app.gchr_rot_add[num] < 3)
				{
					app.gchr_rot_add[num] = 0;
					app.gchr_rot_add_frame[num] = 0;
				}
			}
			// The spin counter gchr_ang counts down gchr_ang_cnt full cycles: each wrap back to 0
			// uses one, and index 1 steps +1 while index 2 steps -1.
			if (app.gchr_ang_idx[num] != 0)
			{
				step = 1;
				if (app.gchr_ang_idx[num] != 1)
				{
					step = -1;
				}
				app.gchr_ang[num] += (sbyte)step;
				app.gchr_ang[num] &= 3;
				if (app.gchr_ang[num] == 0)
				{
					app.gchr_ang_cnt[num]--;
					if (app.gchr_ang_cnt[num] <= 0)
					{
						app.gchr_ang_idx[num] = 0;
					}
				}
			}
			// Advances any alpha or blend fade for this route slot by one frame.
			this.move_char_exec(app, moveIdx, num);
			if (app.gchr_old_z[num] != 0)
			{
				// gchr_old_z packs the jump as level*10 + remaining bounces, so 23 means table row
				// 2 with 3 bounces left.
				int pyonLevel = app.gchr_old_z[num] / 10;
				int pyonCount = app.gchr_old_z[num] % 10;
				hold = 0;
				// The jump reuses the rotation frame counter as a pacing divider: physics and the
				// optional turn only run on frames where the counter is 0, so with
				// gchr_rot_add_frame 2 they run every other frame.
				if (app.gchr_rot_add_frame_add[num] == 0)
				{
					hold = 1;
				}
				app.gchr_rot_add_frame_add[num]++;
				if (app.gchr_rot_add_frame_add[num] >= app.gchr_rot_add_frame[num])
				{
					app.gchr_rot_add_frame_add[num] = 0;
				}
				if (hold != 0)
				{
					if (app.gchr_bef_z[num] != 0)
					{
						step = 1;
						if (app.gchr_bef_z[num] == 1)
						{
							step = -1;
						}
						app.gchr_muki[num] += (sbyte)step;
						app.gchr_muki[num] &= 3;
					}
					// gchr_object_z acts as a vertical velocity: it loses the table's row value
					// [1] each physics frame and is added to height, so the character rises and
					// then falls.
					app.gchr_object_z[num] -= this.pyon_spd_tbl[pyonLevel][1];
					app.gchr_z[num] += app.gchr_object_z[num];
					// On landing, height is clamped to 0 and one bounce is spent. Remaining
					// bounces restart at the launch velocity in gchr_make_z; the last bounce
					// clears the packed value, which ends the jump.
					if (app.gchr_z[num] <= 0)
					{
						app.gchr_z[num] = 0;
						pyonCount--;
						if (pyonCount > 0)
						{
							app.gchr_object_z[num] = app.gchr_make_z[num];
						}
						else
						{
							pyonLevel = pyonCount = 0;
							app.gchr_rot_add_frame_add[num] = 0;
						}
						app.gchr_old_z[num] = pyonLevel * 10 + pyonCount;
					}
				}
			}
			else if (app.gchr_add_z[num] != 0)
			{
				// Height glides by gchr_add_zspd per frame until gchr_add_z, the remaining amount,
				// is used up; the last step applies only the remainder. For remaining 10 and speed
				// 4 the steps are 4, 4, 2.
				step = app.gchr_add_z[num] - app.gchr_add_zspd[num];
				hold = app.gchr_add_zspd[num];
				if (hold > 0 && step < 0)
				{
					hold = app.gchr_add_z[num];
					step = 0;
				}
				else if (hold < 0 && step > 0)
				{
					hold = app.gchr_add_z[num];
					step = 0;
				}
				app.gchr_z[num] += hold;
				app.gchr_add_z[num] = step;
			}
			else if (moveIdx != -1 && app.gchr_x[num] == app.gchr_object_x[num] && app.gchr_y[num] == app.gchr_object_y[num] && app.gchr_add_pru_cnt[num] == 0)
			{
				if (app.gchr_rot_add[num] == 0 || app.gchr_rot_add[num] >= 3)
				{
					if (app.gchr_ang_idx[num] == 0)
					{
						int yukaIdx = this.mov_yuka_ctrl_idx_get(app, num);
						if (yukaIdx != -1)
						{
							// While the floor under the character has a nonzero velocity, the
							// pending waypoint is overwritten with the character's current target,
							// so the next step loaded keeps it where it stands.
							if (app.mov_yuka_x[yukaIdx] != 0 || app.mov_yuka_y[yukaIdx] != 0)
							{
								app.move_pos_x[moveIdx][app.move_pos_idx[moveIdx]] = app.gchr_object_x[num];
								app.move_pos_y[moveIdx][app.move_pos_idx[moveIdx]] = app.gchr_object_y[num];
							}
						}
						// Arrival also waits until any alpha or blend fade has finished.
						if (this.move_char_exec_chk(app, moveIdx, num) == 0)
						{
							arrived = 1;
						}
					}
				}
			}
			// Encounter checks run only for the player, and only once it stands on its target tile
			// and is not on a moving floor.
			if (num == app.plyIdx && app.gchr_x[num] == app.gchr_object_x[num] && app.gchr_y[num] == app.gchr_object_y[num] && mov_yuka_chk(app, app.plyIdx) == 0)
			{
				encounter_chk(app);
			}
		}
		// Gchr_flg bit 2 suspends all arrival handling, including route advance.
		if (arrived != 0 && (app.gchr_flg[num] & 2) == 0)
		{
			// Move types 10 to 13 keep walking: each arrival requests another 60-unit move in the
			// last movement direction.
			if (app.gchr_move_type[num] >= 10 && app.gchr_move_type[num] <= 13)
			{
				gctrl_gchr_move(app, num, app.gchr_move_muki[num], 60, 1, app.gchr_spd[num], 60);
			}
			if (app.pshChr == num)
			{
				// A pushed block with facing 1 is reset to facing 0 when it stops.
				if (app.gchr_muki[num] == 1)
				{
					app.gchr_muki[num] = 0;
				}
				app.pshChr = -1;
				int chrIdx = chr_idx_search(app, num, app.gchr_object_x[num], app.gchr_object_y[num], 0);
				if (chrIdx != -1)
				{
					// The event receives its inputs through script variables: scr_hensu[13]
					// selects the case, and scr_hensu[11] holds the pushed block's index.
					app.scr_flg[10] = 2;
					if (app.gchr_spc[num] == 5 || app.gchr_spc[num] == 6)
					{
						// For special kinds 5 and 6 the case is 5 plus the image number's offset
						// from 87, so image 88 gives 6.
						int imageOffset = app.gchr_image_num[num] - 87;
						app.scr_hensu[13] = (short)(5 + imageOffset);
					}
					else
					{
						app.scr_hensu[13] = 3;
					}
					app.scr_hensu[11] = (short)num;
					// If the event starts, the function returns at once and this frame's route
					// step is skipped.
					if (Scr_event_go_chk(app, (short)chrIdx))
					{
						return 2;
					}
				}
			}
			// Clears bit 512 of the character's flags on every arrival.
			app.gchr_flg[num] &= -513;
			// Routes only advance while the character is off moving floors; a waypoint's wait is
			// counted down one frame per arrival before the next waypoint loads.
			if (moveIdx != -1 && mov_yuka_chk(app, num) == 0)
			{
				if (app.move_wait_time[moveIdx] > 0)
				{
					app.move_wait_time[moveIdx]--;
				}
				else if (app.move_pos_idx[moveIdx] < app.move_pos_cnt[moveIdx])
				{
					int changed = 0;
					// Loads the next waypoint as the walk target, and the waypoint's settings
					// below are applied in the same frame.
					app.gchr_object_x[num] = app.move_pos_x[moveIdx][app.move_pos_idx[moveIdx]];
					app.gchr_object_y[num] = app.move_pos_y[moveIdx][app.move_pos_idx[moveIdx]];
					if (num == app.plyIdx)
					{
						app.ply_old_x = app.gchr_object_x[num];
						app.ply_old_y = app.gchr_object_y[num];
					}
					// A jump waypoint sets the position directly instead of walking there, then
					// updates play position, view bounds and the enemy area.
					if (app.move_jmp[moveIdx][app.move_pos_idx[moveIdx]] != 0)
					{
						app.gchr_x[num] = app.move_pos_x[moveIdx][app.move_pos_idx[moveIdx]];
						app.gchr_y[num] = app.move_pos_y[moveIdx][app.move_pos_idx[moveIdx]];
						gctrl_play_pos_set(app, num);
						if (num == app.plyIdx && app.scr_hensu[261] == 0)
						{
							app.q_save_flg = true;
						}
						viewIdx = v2_chr_view_chk(app, num);
						if (viewIdx != -1)
						{
							// Leaving the bounds of the character's view sets scr_flg[13] back to
							// 0.
							if (app.v2_scr_min_x[viewIdx] > app.gchr_x[num] || app.v2_scr_max_x[viewIdx] < app.gchr_x[num] || app.v2_scr_min_y[viewIdx] > app.gchr_y[num] || app.v2_scr_max_y[viewIdx] < app.gchr_y[num])
							{
								app.scr_flg[13] = 0;
							}
							char_view_change(app, num);
							changed = 1;
						}
						// Entering a new enemy area for the player reinitialises and respawns
						// enemies.
						if (num == app.plyIdx && emy_pos_area_set(app, app.gchr_x[num], app.gchr_y[num]) != 0)
						{
							emy_data_init(app, 1);
							emy_all_pop(app);
						}
					}
					app.gchr_spd[num] = app.move_spd[moveIdx][app.move_pos_idx[moveIdx]];
					app.gchr_ang[num] = app.move_ang[moveIdx][app.move_pos_idx[moveIdx]];
					// Gchr_flg bit 128 locks facing unless gchr_flg2 bit 8 overrides it.
					if ((app.gchr_flg[num] & 128) == 0 || (app.gchr_flg2[num] & 8) != 0)
					{
						// Facing value 127 means: face the new target. The character turns only if
						// it is not already standing on the waypoint.
						if (app.move_muki[moveIdx][app.move_pos_idx[moveIdx]] == 127)
						{
							if (app.gchr_x[num] != app.move_pos_x[moveIdx][app.move_pos_idx[moveIdx]] || app.gchr_y[num] != app.move_pos_y[moveIdx][app.move_pos_idx[moveIdx]])
							{
								degree = sub_deg_get(app, app.gchr_x[num], app.gchr_y[num], app.gchr_object_x[num], app.gchr_object_y[num]);
								// The angle is rounded to the nearest quarter: 100 gives
								// (145/90)&3 = 1, and 350 gives (395/90)&3 = 0.
								app.gchr_muki[num] = (sbyte)((degree + 45) / 90 & 3);
								if (app.gchr_talk_flg[num] != -1)
								{
									app.gchr_talk_flg[num] = app.gchr_muki[num];
								}
								gctrl_play_muki_set(app, num);
								changed = 1;
							}
						}
						else
						{
							app.gchr_muki[num] = app.move_muki[moveIdx][app.move_pos_idx[moveIdx]];
							if (app.gchr_talk_flg[num] != -1)
							{
								app.gchr_talk_flg[num] = app.gchr_muki[num];
							}
							gctrl_play_muki_set(app, num);
							changed = 1;
						}
					}
					// The wait is loaded only after the waypoint is applied, so the wait runs
					// after this step, before the next waypoint.
					app.move_wait_time[moveIdx] = app.move_wait[moveIdx][app.move_pos_idx[moveIdx]];
					if (app.move_flg_set[moveIdx][app.move_pos_idx[moveIdx]] != 0)
					{
						app.gchr_flg[num] |= app.move_flg_set[moveIdx][app.move_pos_idx[moveIdx]];
						// When the set mask includes bit 32, the hit attributes at the character's
						// old position are cleared.
						if ((app.move_flg_set[moveIdx][app.move_pos_idx[moveIdx]] & 32) != 0)
						{
							set_hit_atr(app, app.gchr_old_x[num], app.gchr_old_y[num], app.gchr_atr_size_x[num], app.gchr_atr_size_y[num], false);
							changed = 1;
						}
					}
					if (app.move_flg_clr[moveIdx][app.move_pos_idx[moveIdx]] != 0)
					{
						app.gchr_flg[num] &= ~app.move_flg_clr[moveIdx][app.move_pos_idx[moveIdx]];
						changed = 1;
					}
					// changed records whether this waypoint started anything besides a walk; only
					// a waypoint that changes nothing can end the route in the same frame below.
					int work;
					int effectArg;
					int pyonIndex;
					sbyte alpha;
					sbyte alphaTime;
					// A nonzero jump count starts a jump: the launch velocity comes from the table
					// row chosen by the count's tens digit, and gchr_bef_z holds the turn
					// direction used during the jump, where 1 means -1.
					if (app.move_pyon_cnt[moveIdx][app.move_pos_idx[moveIdx]] != 0)
					{
						app.gchr_old_z[num] = app.move_pyon_cnt[moveIdx][app.move_pos_idx[moveIdx]];
						pyonIndex = app.gchr_old_z[num] / 10;
						app.gchr_make_z[num] = this.pyon_spd_tbl[pyonIndex][0];
						app.gchr_object_z[num] = app.gchr_make_z[num];
						app.gchr_bef_z[num] = app.move_pyon_rot[moveIdx][app.move_pos_idx[moveIdx]];
						app.gchr_rot_add_frame[num] = 1;
						app.gchr_rot_add_frame_add[num] = 0;
						if (app.move_pyon_rot_frame[moveIdx][app.move_pos_idx[moveIdx]] != 0)
						{
							app.gchr_rot_add_frame[num] = app.move_pyon_rot_frame[moveIdx][app.move_pos_idx[moveIdx]];
						}
						changed = 1;
					}
					else if (app.move_pyon_rot[moveIdx][app.move_pos_idx[moveIdx]] != 0)
					{
						// A rotation value of 5 stops any turn instead of starting one.
						if (app.move_pyon_rot[moveIdx][app.move_pos_idx[moveIdx]] != 5)
						{
							app.gchr_rot_add[num] = app.move_pyon_rot[moveIdx][app.move_pos_idx[moveIdx]];
						}
						else
						{
							app.gchr_rot_add[num] = 0;
						}
						// The target facing becomes the current or talk facing, so turns of type 1
						// and 2 end back where they began.
						if (app.gchr_talk_flg[num] != -1)
						{
							app.gchr_rot_muki[num] = app.gchr_talk_flg[num];
							app.gchr_muki[num] = app.gchr_talk_flg[num];
						}
						else
						{
							app.gchr_rot_muki[num] = app.gchr_muki[num];
						}
						app.gchr_rot_add_frame[num] = 0;
						if (app.move_pyon_rot_frame[moveIdx][app.move_pos_idx[moveIdx]] != 0)
						{
							app.gchr_rot_add_frame[num] = app.move_pyon_rot_frame[moveIdx][app.move_pos_idx[moveIdx]];
							// Setting the counter equal to the hold makes the first turn step
							// happen on the next frame rather than after a full hold.
							app.gchr_rot_add_frame_add[num] = app.gchr_rot_add_frame[num];
						}
						changed = 1;
					}
					if (app.move_draw_ofx[moveIdx][app.move_pos_idx[moveIdx]] != 0)
					{
						app.gchr_ofs_x[num] += app.move_draw_ofx[moveIdx][app.move_pos_idx[moveIdx]];
						changed = 1;
					}
					if (app.move_draw_ofy[moveIdx][app.move_pos_idx[moveIdx]] != 0)
					{
						app.gchr_ofs_y[num] += app.move_draw_ofy[moveIdx][app.move_pos_idx[moveIdx]];
						changed = 1;
					}
					if (app.move_ang_cnt[moveIdx][app.move_pos_idx[moveIdx]] != 0)
					{
						app.gchr_ang_cnt[num] = app.move_ang_cnt[moveIdx][app.move_pos_idx[moveIdx]];
						app.gchr_ang_idx[num] = 1;
						// A spin runs backwards when the waypoint's angle is 3.
						if (app.move_ang[moveIdx][app.move_pos_idx[moveIdx]] == 3)
						{
							app.gchr_ang_idx[num] = 2;
						}
						app.gchr_ang[num] = 0;
						changed = 1;
					}
					if (app.move_pru_cnt[moveIdx][app.move_pos_idx[moveIdx]] != 0)
					{
						app.gchr_add_pru_cnt[num] = app.move_pru_cnt[moveIdx][app.move_pos_idx[moveIdx]];
						app.gchr_add_pru[num] = 3;
						changed = 1;
					}
					// An alpha of -1 means no change. The fade uses 12-bit fixed point: going from
					// 0 to 100 over 50 frames gives speed (409600-0)/50 = 8192, which adds 2 per
					// frame.
					if (app.move_alpha[moveIdx][app.move_pos_idx[moveIdx]] != -1)
					{
						alpha = app.move_alpha[moveIdx][app.move_pos_idx[moveIdx]];
						alphaTime = app.move_alpha_time[moveIdx][app.move_pos_idx[moveIdx]];
						app.move_alpha_spd[moveIdx] = 0;
						// A time of 0 or less sets the alpha at once; an equal alpha starts no
						// fade.
						if (alphaTime <= 0)
						{
							app.gchr_alpha[num] = alpha;
						}
						else if (app.gchr_alpha[num] != alpha)
						{
							app.move_alpha_obj[moveIdx] = alpha << 12;
							app.move_alpha_now[moveIdx] = app.gchr_alpha[num] << 12;
							app.move_alpha_spd[moveIdx] = (app.move_alpha_obj[moveIdx] - app.move_alpha_now[moveIdx]) / alphaTime;
							changed = 1;
						}
					}
					// The blend fade mirrors the alpha fade, with -1 meaning no change and the
					// same 12-bit fixed point.
					if (app.move_blend_add[moveIdx][app.move_pos_idx[moveIdx]] != -1)
					{
						app.move_blend_add_base[moveIdx] = app.move_blend_add[moveIdx][app.move_pos_idx[moveIdx]];
						work = app.move_blend_add_time[moveIdx][app.move_pos_idx[moveIdx]];
						app.move_blend_add_cnt_max[moveIdx] = app.move_blend_add_cnt[moveIdx][app.move_pos_idx[moveIdx]] << 12;
						app.move_blend_add_cnt_now[moveIdx] = 0;
						app.move_blend_add_spd[moveIdx] = 0;
						if (work <= 0)
						{
							app.gchr_blend_add_cnt[num] = app.move_blend_add_cnt[moveIdx][app.move_pos_idx[moveIdx]];
							app.gchr_blend_add_num[num] = app.move_blend_add[moveIdx][app.move_pos_idx[moveIdx]];
						}
						else
						{
							app.move_blend_add_cnt_now[moveIdx] = app.gchr_blend_add_cnt[num] << 12;
							app.move_blend_add_spd[moveIdx] = (app.move_blend_add_cnt_max[moveIdx] - (app.gchr_blend_add_cnt[num] << 12)) / work;
							changed = 1;
						}
					}
					if (app.move_pos_z[moveIdx][app.move_pos_idx[moveIdx]] != 0)
					{
						app.gchr_add_z[num] = app.move_pos_z[moveIdx][app.move_pos_idx[moveIdx]];
						app.gchr_add_zspd[num] = app.move_zspd[moveIdx][app.move_pos_idx[moveIdx]];
						changed = 1;
					}
					// Effects are skipped while scr_flg[136] is 2.
					if (app.move_efe_para[moveIdx][app.move_pos_idx[moveIdx]][0] != 0 && app.scr_flg[136] != 2)
					{
						// Kind 17 packs bytes 6, 5 and 3 into one value (6 highest). Kinds 11 and
						// 12 pair bytes 3 and 6 for one argument and bytes 2 and 5 for the other;
						// every other kind passes bytes 3 and 2 as they are.
						if ((app.move_efe_para[moveIdx][app.move_pos_idx[moveIdx]][0] & 255) == 17)
						{
							work = (app.move_efe_para[moveIdx][app.move_pos_idx[moveIdx]][6] & 255) << 16 | (app.move_efe_para[moveIdx][app.move_pos_idx[moveIdx]][5] & 255) << 8 | (app.move_efe_para[moveIdx][app.move_pos_idx[moveIdx]][3] & 255);
							effectArg = (app.move_efe_para[moveIdx][app.move_pos_idx[moveIdx]][2] & 255);
						}
						else if ((app.move_efe_para[moveIdx][app.move_pos_idx[moveIdx]][0] & 255) == 12 || (app.move_efe_para[moveIdx][app.move_pos_idx[moveIdx]][0] & 255) == 11)
						{
							work = (app.move_efe_para[moveIdx][app.move_pos_idx[moveIdx]][3] & 255) | (app.move_efe_para[moveIdx][app.move_pos_idx[moveIdx]][6] & 255) << 8;
							effectArg = (app.move_efe_para[moveIdx][app.move_pos_idx[moveIdx]][2] & 255) | (app.move_efe_para[moveIdx][app.move_pos_idx[moveIdx]][5] & 255) << 8;
						}
						else
						{
							work = (app.move_efe_para[moveIdx][app.move_pos_idx[moveIdx]][3] & 255);
							effectArg = (app.move_efe_para[moveIdx][app.move_pos_idx[moveIdx]][2] & 255);
						}
						efe_set(app, app.move_efe_para[moveIdx][app.move_pos_idx[moveIdx]][0] & 255, app.move_efe_para[moveIdx][app.move_pos_idx[moveIdx]][1] & 255, effectArg, work, app.move_efe_para[moveIdx][app.move_pos_idx[moveIdx]][4] & 255);
					}
					// A sound id of 99 means no sound.
					if (app.move_snd_para[moveIdx][app.move_pos_idx[moveIdx]][0] != 99)
					{
						scr_snd_req(app, app.move_snd_para[moveIdx][app.move_pos_idx[moveIdx]][0] & 255, app.move_snd_para[moveIdx][app.move_pos_idx[moveIdx]][1] & 255);
					}
					work = 0;
					// Flag and variable settings are read from slot 0 only, and -1 in the first
					// field means none.
					while (work < 1)
					{
						if (app.move_fset_para[moveIdx][app.move_pos_idx[moveIdx]][work][0] != -1)
						{
							scr_flg_set(app, app.move_fset_para[moveIdx][app.move_pos_idx[moveIdx]][work][0], app.move_fset_para[moveIdx][app.move_pos_idx[moveIdx]][work][1]);
						}
						if (app.move_hset_para[moveIdx][app.move_pos_idx[moveIdx]][work][0] != -1)
						{
							scr_hensu_set(app, app.move_hset_para[moveIdx][app.move_pos_idx[moveIdx]][work][0], app.move_hset_para[moveIdx][app.move_pos_idx[moveIdx]][work][1]);
						}
						work++;
					}
					work = 0;
					while (work < 1)
					{
						short commandId = app.move_cmd_para[moveIdx][app.move_pos_idx[moveIdx]][work][0];
						// Only command 86 is acted on, and its value is passed as a vibration
						// time.
						if (commandId == 86)
						{
							vib_time_set(app, app.move_cmd_para[moveIdx][app.move_pos_idx[moveIdx]][work][1]);
							work++;
						}
						else
						{
							work++;
						}
					}
					app.move_pos_idx[moveIdx]++;
					// A route that ends with no loop, no wait and nothing started, with the
					// character already on its target, is removed at once instead of on a later
					// arrival.
					if (changed == 0 && app.move_lop_flg[moveIdx] == 0 && app.move_wait_time[moveIdx] == 0 && app.move_pos_idx[moveIdx] >= app.move_pos_cnt[moveIdx] && app.gchr_object_x[num] == app.gchr_x[num] && app.gchr_object_y[num] == app.gchr_y[num])
					{
						move_chr_kill(app, num);
					}
				}
				else if (app.move_lop_flg[moveIdx] != 0)
				{
					app.move_pos_idx[moveIdx] = 0;
				}
				else
				{
					move_chr_kill(app, num);
				}
			}
		}
		return result;
	}

	/// <summary>
	/// Returns 1 while an alpha or blend fade is still running for the route slot, which keeps
	/// gchr_think treating the character as busy.
	/// </summary>
	private int move_char_exec_chk(GameLib app, int moveChrIdx, int num)
	{
		int a = 0;
		if (moveChrIdx != -1)
		{
			if (app.move_alpha_spd[moveChrIdx] != 0)
			{
				a = 1;
			}
			else if (app.move_blend_add_spd[moveChrIdx] != 0)
			{
				a = 1;
			}
		}
		return a;
	}

	private void move_char_exec(GameLib app, int moveChrIdx, int num)
	{
		// Only one fade advances per frame: a blend waits until any alpha fade has finished.
		if (moveChrIdx != -1)
		{
			if (app.move_alpha_spd[moveChrIdx] != 0)
			{
				app.move_alpha_now[moveChrIdx] += app.move_alpha_spd[moveChrIdx];
				// The value is clamped to the target on overshoot, which also absorbs the
				// remainder from the integer speed division; speed 0 marks the fade as finished.
				if ((app.move_alpha_spd[moveChrIdx] < 0 && app.move_alpha_now[moveChrIdx] <= app.move_alpha_obj[moveChrIdx]) || (app.move_alpha_spd[moveChrIdx] > 0 && app.move_alpha_now[moveChrIdx] >= app.move_alpha_obj[moveChrIdx]))
				{
					app.move_alpha_now[moveChrIdx] = app.move_alpha_obj[moveChrIdx];
					app.move_alpha_spd[moveChrIdx] = 0;
				}
				// Dividing by 4096 turns the 12-bit fixed-point value back into a whole alpha.
				app.gchr_alpha[num] = (sbyte)(app.move_alpha_now[moveChrIdx] / 4096f);
			}
			else if (app.move_blend_add_spd[moveChrIdx] != 0)
			{
				app.move_blend_add_cnt_now[moveChrIdx] += app.move_blend_add_spd[moveChrIdx];
				if ((app.move_blend_add_spd[moveChrIdx] < 0 && app.move_blend_add_cnt_now[moveChrIdx] <= app.move_blend_add_cnt_max[moveChrIdx]) || (app.move_blend_add_spd[moveChrIdx] > 0 && app.move_blend_add_cnt_now[moveChrIdx] >= app.move_blend_add_cnt_max[moveChrIdx]))
				{
					app.move_blend_add_cnt_now[moveChrIdx] = app.move_blend_add_cnt_max[moveChrIdx];
					app.move_blend_add_spd[moveChrIdx] = 0;
				}
				app.gchr_blend_add_cnt[num] = (sbyte)(app.move_blend_add_cnt_now[moveChrIdx] / 4096f);
				app.gchr_blend_add_num[num] = app.move_blend_add_base[moveChrIdx];
			}
		}
	}

	private void gchr_move(GameLib app, int num, sbyte code, short movesize, int flg, int speed, int chrSiz)
	{
		int hitAttr = 0;
		int blockAttr = 0;
		int floorAttr;
		int hitChr;
		short nextX;
		short nextY;
		short distX;
		short distY;
		// A negative code repeats the last move direction; -2 also zeroes distance and speed, so
		// only facing and direction are updated.
		if (code < 0)
		{
			if (code == -2)
			{
				movesize = 0;
				speed = 0;
			}
			code = app.gchr_old_move[num];
		}
		app.gchr_spd[num] = (short)speed;
		nextX = app.gchr_x[num];
		nextY = app.gchr_y[num];
		// Codes 0 to 3 move along +x, -y, -x and +y. The diagonals 4 to 7 move on both axes but
		// face 0 or 2. Bit 16 skips movement and collision entirely.
		if ((code & 16) == 0)
		{
			switch (code & 15)
			{
			case 0:
				nextX += movesize;
				break;
			case 1:
				nextY -= movesize;
				break;
			case 2:
				nextX -= movesize;
				break;
			case 3:
				nextY += movesize;
				break;
			case 4:
				nextX += movesize;
				nextY -= movesize;
				code = 0;
				break;
			case 5:
				nextX -= movesize;
				nextY -= movesize;
				code = 2;
				break;
			case 6:
				nextX -= movesize;
				nextY += movesize;
				code = 2;
				break;
			case 7:
				nextX += movesize;
				nextY += movesize;
				code = 0;
				break;
			}
		}
		app.gchr_move_muki[num] = (sbyte)(code & 15);
		if ((app.gchr_flg[num] & 128) == 0)
		{
			app.gchr_muki[num] = (sbyte)(code & 15);
		}
		// With speed 0 no target is set, so the call only updates facing.
		if ((code & 16) == 0 && speed != 0)
		{
			code &= 15;
			// Collision is checked only for sizes of 1 or less; for larger sizes hitAttr and
			// blockAttr stay 0, so the move always goes ahead.
			if (chrSiz <= 1)
			{
				hitAttr = hit_chk(app, nextX, nextY, 0, 0);
				blockAttr = get_muki_atr(app, hitAttr, app.gchr_move_muki[num]);
				// scr_flg[37] replaces the player's normal collision. Mode 1 allows only floor
				// attributes 47 to 50 where no character stands other than types 2, 11 or 12; any
				// other mode blocks attribute 60 and allows everything else.
				if (num == app.plyIdx && app.scr_flg[37] != 0)
				{
					if (app.scr_flg[37] == 1)
					{
						int chrIdx = chr_idx_search(app, app.plyIdx, nextX, nextY, 0);
						if (chrIdx == -1 || app.gchr_char_type[chrIdx] == 2 || app.gchr_char_type[chrIdx] == 11 || app.gchr_char_type[chrIdx] == 12)
						{
							floorAttr = hit_chk2(app, nextX, nextY, 0, 0);
							if (floorAttr >= 47 && floorAttr <= 50)
							{
								hitAttr = (blockAttr = 0);
							}
							else
							{
								hitAttr = 85;
							}
						}
						else
						{
							hitAttr = 85;
						}
					}
					else
					{
						hitAttr = hit_chk2(app, nextX, nextY, 0, 0);
						if (hitAttr >= 60 && hitAttr <= 60)
						{
							hitAttr = 85;
						}
						else
						{
							hitAttr = (blockAttr = 0);
						}
					}
				}
				// Characters of type 1 are also blocked by characters of types 2 and 12, and by a
				// search result of 256.
				if (app.gchr_char_type[num] == 1 && (hitAttr & 170) == 0)
				{
					hitChr = chr_idx_search(app, num, nextX, nextY, 0);
					if (hitChr == 256 || (hitChr != -1 && (app.gchr_char_type[hitChr] == 2 || app.gchr_char_type[hitChr] == 12)))
					{
						hitAttr |= 170;
					}
				}
			}
			// A blocked direction counts as a stalled step, capped at 80. Move mode flg 2 and
			// character types 2, 9, 11 and 12 skip this branch; when they are blocked, only the
			// hitAttr test below stops them.
			if ((blockAttr & 10) != 0 && flg != 2 && app.gchr_char_type[num] != 2 && app.gchr_char_type[num] != 9 && app.gchr_char_type[num] != 11 && app.gchr_char_type[num] != 12)
			{
				if (app.gchr_hp[num] > 0)
				{
					if (app.gchr_stp_cnt[num] < 80)
					{
						app.gchr_stp_cnt[num] += 1;
					}
					if (num == app.plyIdx)
					{
						app.movKey = 0;
						int pushTarget = talk_chk(app, app.gchr_x[app.plyIdx], app.gchr_y[app.plyIdx], app.gchr_muki[app.plyIdx], 1);
						// A push needs a non-player target in front and player flag bits 128 and
						// 64 both clear; only targets of type 4 with facing other than 0 can be
						// pushed.
						if (pushTarget != -1 && (app.gchr_flg[app.plyIdx] & 192) == 0 && app.gchr_char_type[pushTarget] != 1)
						{
							if (app.gchr_char_type[pushTarget] == 4)
							{
								if (app.gchr_muki[pushTarget] != 0)
								{
									distX = (short)(app.gchr_x[pushTarget] - app.gchr_x[app.plyIdx]);
									if (distX < 0)
									{
										distX *= -1;
									}
									distY = (short)(app.gchr_y[pushTarget] - app.gchr_y[app.plyIdx]);
									if (distY < 0)
									{
										distY *= -1;
									}
									distX += distY;
									// The target must be within 60 units by summed x and y
									// distance, and the tile beyond it must be free in the push
									// direction.
									if (distX <= 60)
									{
										short plyNextX = this.muki_pos_get(app, 0, app.gchr_x[app.plyIdx], code, 60);
										short plyNextY = this.muki_pos_get(app, 1, app.gchr_y[app.plyIdx], code, 60);
										nextX = this.muki_pos_get(app, 0, app.gchr_x[pushTarget], code, 60);
										nextY = this.muki_pos_get(app, 1, app.gchr_y[pushTarget], code, 60);
										hitAttr = hit_chk(app, nextX, nextY, 0, 0);
										if (hitAttr == 0)
										{
											// Player and block both get targets one 60-unit step
											// ahead and reserve those tiles. The block's speed is
											// 60/cel_move_cnt, so it covers the tile in
											// cel_move_cnt frames, and gchr_think reports its
											// arrival through pshChr.
											app.player_walk_end_flg |= 2;
											app.gchr_old_move[num] = code;
											app.gchr_object_x[num] = plyNextX;
											app.gchr_object_y[num] = plyNextY;
											set_hit_atr(app, app.gchr_object_x[num], app.gchr_object_y[num], app.gchr_atr_size_x[num], app.gchr_atr_size_y[num], true);
											app.gchr_think_cnt[num] = 1;
											app.pshChr = pushTarget;
											app.gchr_think_cnt[app.pshChr] = 1;
											app.gchr_spd[app.pshChr] = (short)(60 / gameSystem.cel_move_cnt);
											app.gchr_ang[app.pshChr] = 0;
											app.gchr_old_move[app.pshChr] = code;
											app.gchr_object_x[app.pshChr] = nextX;
											app.gchr_object_y[app.pshChr] = nextY;
											set_hit_atr(app, app.gchr_object_x[app.pshChr], app.gchr_object_y[app.pshChr], app.gchr_atr_size_x[app.pshChr], app.gchr_atr_size_y[app.pshChr], true);
										}
									}
								}
							}
						}
					}
				}
			}
			else if ((hitAttr & 85) == 0 || (app.gchr_flg[num] & 262144) != 0)
			{
				if (hitAttr == 256)
				{
					return;
				}
				if (num == app.plyIdx)
				{
					app.player_walk_end_flg |= 2;
				}
				app.gchr_old_move[num] = code;
				app.gchr_object_x[num] = nextX;
				app.gchr_object_y[num] = nextY;
				// Types 2, 11 and 12 move without reserving their target tile.
				if (app.gchr_char_type[num] != 2 && app.gchr_char_type[num] != 11 && app.gchr_char_type[num] != 12)
				{
					set_hit_atr(app, app.gchr_object_x[num], app.gchr_object_y[num], app.gchr_atr_size_x[num], app.gchr_atr_size_y[num], true);
				}
				// The first movement step runs immediately, so the character starts moving in the
				// same frame it is given the target.
				this.gchr_move_add(app, num);
				if (num == app.plyIdx && app.gchr_x[num] == app.gchr_object_x[num] && app.gchr_y[num] == app.gchr_object_y[num] && mov_yuka_chk(app, app.plyIdx) == 0)
				{
					encounter_chk(app);
				}
			}
			else
			{
				// Any other blocked move only counts a stall; for the player it also clears movKey
				// and, if worpWalk is set, resets it to 1 and sets bit 4 of player_walk_end_flg.
				if (app.gchr_stp_cnt[num] < 80)
				{
					app.gchr_stp_cnt[num] += 1;
				}
				if (num == app.plyIdx)
				{
					app.movKey = 0;
					if (app.worpWalk != 0)
					{
						app.worpWalk = 1;
						app.player_walk_end_flg |= 4;
					}
				}
			}
		}
	}
}
