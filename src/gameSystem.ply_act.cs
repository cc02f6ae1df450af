/*
 * Drives scripted moves for characters and keeps both heroes' saved state in step with the script
 * variables. ply_act_go advances whichever action ply_act_flg selects and, when that action ends,
 * calls ply_act_end, may hand control to the other hero through ply_main_chg, and then checks what
 * stands at the landing spot. All state is shared through app. ply_act_mov_pos holds the target
 * x,y pairs, ply_act_time_out caps every action at about 40 calls, and bits of scr_hensu[3700]
 * decide who moves and how an action ends. mov_hit_chk tests a walking character's corner points
 * against map attributes, floor heights and other characters, and the small helpers measure
 * distance, overlap and area membership.
 */
using UnityEngine;

public partial class gameSystem
{
	private int[][]	ply_act_ach_tbl						= {new int[] {-6, -3, 0, 3, 6}, new int[] {-6, -3, -1, 1, 3, 6}, new int[] {-6, -3, -1, 0, 1, 3, 6}, new int[] {-6, -4, -2, -1, 1, 2, 4, 6}};	// placeholder: [row by ply_act_ach_max 4-7][step] the hop's vertical offset per call, up then down
	/// <summary>
	/// Advances character num's current action by one step. It returns 1 when num is skipped and 2
	/// when the landing spot starts a script event; otherwise it returns 0. When a throw or hop
	/// ends with bit 0x10 of scr_hensu[3700] set, it instead returns 0 or 1 from bit 2. Internally,
	/// result 99 means "just landed" and sends control into the landing checks at the end.
	/// </summary>
	private int ply_act_go (gameSystem.GameLib app, int num)
	{
		int actFlags;
		int footX;
		int footY;
		int fallSpd;
		int tblIdx;
		int dropSpd;
		int dist;
		int hitIdx;
		int talkAtr;
		int endFlg;
		int result = 0;
		int posIdx;
		int lifted;
		
		if (num < 2) {
			// Heroes read their target from pairs 2..3 (num 0) or 4..5 (num 1); every other
			// character uses pair 0..1. Example: num 1 gives posIdx 4, so the target x is at [4]
			// and the target y at [5].
			posIdx = (num + 1) * 2;
			if (num == app.plyIdx && app.gchr_hp [num] == 0) {
				return 1;
			}
		} else {
			posIdx = 0;
		}
		endFlg = 0;
		// Every branch but walk actions 2 and 3 treats a count above 40 as finished, so an action
		// that never reaches its target still ends. The count is raised even when one of the
		// checks below then skips num.
		app.ply_act_time_out++;
		// Only characters above 2 are frozen by bit 0x10; character 2 still moves.
		if ((num > 2) && ((app.scr_hensu [3700] & 0x10) != 0)) {
			return 1;
		}
		if (((app.scr_hensu [3700] & 0x1000) != 0) && num != app.plyIdx) {
			return 1;
		}
		int subDiffX;
		int diffX;
		int mukiIdx;
		int partner;
		int partnerX;
		int partnerY;
		if (app.ply_act_flg == 4) {
			// Falls 10 pixels per call until y reaches the target y, then hands over to walk
			// action 2 (num 1) or 3 (others) through ply_act_init.
			if (app.gchr_y [num] >= app.ply_act_mov_pos [posIdx + 1]) {
				if (num == 1) {
					app.ply_act_flg = 2;
				} else {
					app.ply_act_flg = 3;
				}
				ply_act_init (app, num, app.ply_act_flg);
			} else {
				fallSpd = 10;
				app.gchr_y [num] = app.gchr_object_y [num] += (short)fallSpd;
			}
		} else if (app.ply_act_flg == 2 || (app.ply_act_flg == 3)) {
			// The foot point is the horizontal centre of the bottom row. Example: x 100 with size
			// 16x24 gives footX 108 and footY y+23.
			footX = app.gchr_x [num] + app.gchr_atr_size_x [num] / 2;
			footY = app.gchr_y [num] + (app.gchr_atr_size_y [num] - 1);
			// Within 8 pixels on both axes, the character is snapped so its foot point lies
			// exactly on the target. For heroes, ply_fmov is rewritten as the 16.16 fixed-point
			// copy of the position, so later movement starts from the snapped spot. The action
			// ends here without ply_act_end.
			if (footX >= app.ply_act_mov_pos [posIdx] - 8 && footX <= app.ply_act_mov_pos [posIdx] + 8 && footY >= app.ply_act_mov_pos [posIdx + 1] - 8 && footY <= app.ply_act_mov_pos [posIdx + 1] + 8) {
				app.gchr_object_x [num] = app.gchr_x [num] = (short)(app.ply_act_mov_pos [posIdx] - app.gchr_atr_size_x [num] / 2);
				app.gchr_object_y [num] = app.gchr_y [num] = (short)(app.ply_act_mov_pos [posIdx + 1] - (app.gchr_atr_size_y [num] - 1));
				if (num < 2) {
					app.ply_fmov_x [num] = (app.gchr_x [num] << 16);
					app.ply_fmov_y [num] = (app.gchr_y [num] << 16);
				}
				app.gchr_spd_y [num] = (app.gchr_spd_x [num] = 0);
				app.ply_act_flg = -1;
			} else {
				if (footX < app.ply_act_mov_pos [posIdx] - 8 || footX > app.ply_act_mov_pos [posIdx] + 8) {
					// Speeds in this branch are in 1/32 pixel, so spd_x 64 moves 2 pixels. Below
					// 32 the step rounds to 0, and gchr_x is set straight to the target column
					// instead.
					app.gchr_x [num] = app.gchr_object_x [num] += (short)(app.gchr_spd_x [num] / 32);
					if (app.gchr_spd_x [num] / 32 == 0) {
						app.gchr_x [num] = (short)(app.ply_act_mov_pos [posIdx] - app.gchr_atr_size_x [num] / 2);
					}
					if (num < 2) {
						app.ply_fmov_x [num] = (app.gchr_x [num] << 16);
					}
				}
				if (footY < app.ply_act_mov_pos [posIdx + 1] - 8 || footY > app.ply_act_mov_pos [posIdx + 1] + 8) {
					app.gchr_y [num] = app.gchr_object_y [num] += (short)(app.gchr_spd_y [num] / 32);
					if (app.gchr_spd_y [num] / 32 == 0) {
						// A vertical speed below 32 sets gchr_y from the full height minus one,
						// like the snap above.
						app.gchr_y [num] = (short)(app.ply_act_mov_pos [posIdx + 1] - (app.gchr_atr_size_y [num] - 1));
					}
					if (num < 2) {
						app.ply_fmov_y [num] = (app.gchr_y [num] << 16);
					}
				}
			}
		} else if (app.ply_act_flg == 6) {
			if (num == app.ply_sub_num && (app.scr_hensu [3700] & 4) != 0) {
				return 1;
			}
			// throw_ofs shrinks by the size of the vertical speed each call and is clamped at 0.
			// Example: 12 with spd_y -5 becomes 7, then 2, then 0.
			if (app.throw_ofs > 0) {
				if (app.gchr_spd_y [num] > 0) {
					app.throw_ofs -= app.gchr_spd_y [num];
				} else {
					app.throw_ofs += app.gchr_spd_y [num];
				}
			}
			if (app.throw_ofs < 0) {
				app.throw_ofs = 0;
			}
			app.gchr_y [num] = app.gchr_object_y [num] += (short)app.gchr_spd_y [num];
			// A nonzero value in ply_act_mov_sub[posIdx+1] is a rise target that is handled before
			// the landing. After the rise, the value is zeroed so later calls take the landing
			// branch below.
			if (app.ply_act_mov_sub [posIdx + 1] != 0) {
				// Moves at most 16 pixels per call toward the target x. Example: target 300 from x
				// 260 takes the steps 276, 292, 300.
				subDiffX = app.ply_act_mov_pos [posIdx] - app.gchr_x [num];
				if (subDiffX < 0) {
					subDiffX *= -1;
					if (subDiffX > 16) {
						subDiffX = 16;
					}
					app.gchr_object_x [num] = (app.gchr_x [num] -= (short)subDiffX);
					if (num < 2) {
						app.ply_fmov_x [num] = (app.gchr_x [num] << 16);
					}
				} else if (subDiffX > 0) {
					if (subDiffX > 16) {
						subDiffX = 16;
					}
					app.gchr_object_x [num] = (app.gchr_x [num] += (short)subDiffX);
					if (num < 2) {
						app.ply_fmov_x [num] = (app.gchr_x [num] << 16);
					}
				}
				if (app.ply_act_time_out > 40 || app.gchr_y [num] <= app.ply_act_mov_sub [posIdx + 1]) {
					app.ply_act_time_out = 0;
					app.gchr_object_y [num] = (app.gchr_y [num] = app.ply_act_mov_sub [posIdx + 1]);
					app.ply_act_mov_sub [posIdx + 1] = 0;
					if (app.gchr_muki [app.plyIdx] == 1) {
						// Vertical speed is reversed at the rise point: it is halved when the
						// active hero faces 1 and doubled otherwise. Example: -8 becomes 4 or 16.
						app.gchr_spd_y [num] = (short)((int)(app.gchr_spd_y [num] * -1) / 2);
					} else {
						app.gchr_spd_y [num] = (short)(app.gchr_spd_y [num] * -1 * 2);
					}
				}
			} else {
				diffX = app.ply_act_mov_pos [posIdx] - app.gchr_x [num];
				if (diffX < 0) {
					diffX *= -1;
					if (diffX > 16) {
						diffX = 16;
					}
					app.gchr_object_x [num] = (app.gchr_x [num] -= (short)diffX);
					if (num < 2) {
						app.ply_fmov_x [num] = (app.gchr_x [num] << 16);
					}
				} else if (diffX > 0) {
					if (diffX > 16) {
						diffX = 16;
					}
					app.gchr_object_x [num] = (app.gchr_x [num] += (short)diffX);
					if (num < 2) {
						app.ply_fmov_x [num] = (app.gchr_x [num] << 16);
					}
				}
				// Lands when y reaches the target y or the time runs out, snapping exactly onto
				// the target.
				if (app.ply_act_time_out > 40 || app.gchr_y [num] >= app.ply_act_mov_pos [posIdx + 1]) {
					app.ply_act_time_out = 0;
					// The flags are copied before ply_act_end, because that call clears bits of
					// scr_hensu[3700] that are tested below.
					actFlags = app.scr_hensu [3700];
					app.gchr_object_x [num] = (app.gchr_x [num] = app.ply_act_mov_pos [posIdx]);
					app.gchr_object_y [num] = (app.gchr_y [num] = app.ply_act_mov_pos [posIdx + 1]);
					if (num < 2) {
						app.ply_fmov_x [num] = (app.gchr_x [num] << 16);
						app.ply_fmov_y [num] = (app.gchr_y [num] << 16);
					}
					result = 99;
					ply_act_end (app, num);
					// A landing hero either sets bit 2 and hands control to the other hero (bit
					// 0x10 clear) or reports bit 2 as the result. A type-1 character whose damage
					// is -1 has it reset to 0.
					if (app.gchr_char_type [num] == 0) {
						if ((actFlags & 0x10) == 0) {
							app.scr_hensu [3700] |= 2;
							ply_main_chg (app);
						} else {
							result = 0;
							if ((actFlags & 2) != 0) {
								result = 1;
							}
						}
					} else if (app.gchr_char_type [num] == 1 && app.gchr_dmg [num] == -1) {
						app.gchr_dmg [num] = 0;
					}
				}
			}
		} else if (app.ply_act_flg == 7) {
			if (num == app.ply_sub_num && (app.scr_hensu [3700] & 4) != 0) {
				return 1;
			}
			if (app.throw_ofs > 0) {
				if (app.gchr_spd_y [num] > 0) {
					app.throw_ofs -= app.gchr_spd_y [num];
				} else {
					app.throw_ofs += app.gchr_spd_y [num];
				}
			}
			if (app.throw_ofs < 0) {
				app.throw_ofs = 0;
			}
			tblIdx = 0;
			// Picks the hop table row from ply_act_ach_max: 5, 6 and 7 map to rows 1, 2 and 3, and
			// any other value maps to row 0.
			switch (app.ply_act_ach_max) {
			case 5:
				tblIdx = 1;
				break;
			case 6:
				tblIdx = 2;
				break;
			case 7:
				tblIdx = 3;
				break;
			}
			// Horizontal speed here is in whole pixels, not 1/32. ply_act_ach_cnt steps through
			// the row, giving one vertical offset per call.
			app.gchr_x [num] = app.gchr_object_x [num] += (short)app.gchr_spd_x [num];
			app.gchr_y [num] = app.gchr_object_y [num] += (short)this.ply_act_ach_tbl [tblIdx] [app.ply_act_ach_cnt];
			if (num < 2) {
				app.ply_fmov_x [num] = (app.gchr_x [num] << 16);
				app.ply_fmov_y [num] = (app.gchr_y [num] << 16);
			}
			app.ply_act_ach_cnt += 1;
			// Ends after ply_act_ach_max+1 steps. Example: with max 5, entries 0 to 5 are applied
			// and the sixth call finishes.
			if (app.ply_act_time_out > 40 || app.ply_act_ach_cnt > app.ply_act_ach_max) {
				app.ply_act_time_out = 0;
				int endActFlags = app.scr_hensu [3700];
				app.gchr_object_x [num] = (app.gchr_x [num] = app.ply_act_mov_pos [posIdx]);
				app.gchr_object_y [num] = (app.gchr_y [num] = app.ply_act_mov_pos [posIdx + 1]);
				if (num < 2) {
					app.ply_fmov_x [num] = (app.gchr_x [num] << 16);
					app.ply_fmov_y [num] = (app.gchr_y [num] << 16);
				}
				result = 99;
				ply_act_end (app, num);
				if (app.gchr_char_type [num] == 0) {
					if ((endActFlags & 0x10) == 0) {
						app.scr_hensu [3700] |= 2;
						ply_main_chg (app);
					} else {
						result = 0;
						if ((endActFlags & 2) != 0) {
							result = 1;
						}
					}
				} else if (app.gchr_char_type [num] == 1 && app.gchr_dmg [num] == -1) {
					app.gchr_dmg [num] = 0;
				}
			}
		} else if (app.ply_act_flg == 9) {
			// Drops by gchr_spd, or by 5 when that is zero, until level with the active hero's y.
			dropSpd = app.gchr_spd [num];
			if (dropSpd == 0) {
				dropSpd = 5;
			}
			app.gchr_y [num] = app.gchr_object_y [num] += (short)dropSpd;
			if (app.ply_act_time_out > 40 || app.gchr_y [num] >= app.gchr_object_y [app.plyIdx]) {
				app.ply_act_time_out = 0;
				app.gchr_y [num] = app.gchr_object_y [num] = app.gchr_object_y [app.plyIdx];
				result = 99;
				endFlg = 9;
				// Types 0 and 1 finish with result 0 and skip the landing checks. Other types keep
				// 99 and, when bit 8 is set, are first saved with chr_lift_save mode 0. endFlg 9
				// keeps the mode-1 save at the end from running as well.
				if (app.gchr_char_type [num] == 0) {
					result = 0;
				} else if (app.gchr_char_type [num] == 1) {
					if (app.gchr_dmg [num] == -1) {
						app.gchr_dmg [num] = 0;
					}
					result = 0;
				}
				if (result != 0 && (app.scr_hensu [3700] & 8) != 0) {
					chr_lift_save (app, app.scr_hensu [299], app.scr_hensu [300], num, 0);
				}
				ply_act_end (app, num);
			}
		} else if (app.ply_act_flg >= 11 && app.ply_act_flg <= 13) {
			// The finish test compares dist with inhala_dis, the distance stored on the previous
			// call, so the pull also stops once the distance no longer shrinks.
			dist = sub_dis_get (app, app.gchr_x [num], app.gchr_y [num], app.ply_act_mov_pos [posIdx], app.ply_act_mov_pos [posIdx + 1]);
			if (num < 2) {
				// A hero's own fall line is restored into draw_fall_line, so a fall already in
				// progress goes on ending this action.
				app.draw_fall_line = app.draw_fall_line_fall [num];
			}
			if (app.ply_act_time_out > 40 || dist <= 16 || dist >= app.inhala_dis || app.draw_fall_line != 0) {
				// Only the character that owns the action, or a hero while bit 0x1000 is set,
				// completes it.
				if (app.ply_act_num == num || (num < 2 && (app.scr_hensu [3700] & 4096) != 0)) {
					partner = -1;
					// Hero 0 can carry a partner: old_ply_act_num when one is set, otherwise hero
					// 1. A type-1 partner is not carried; its -1 damage is reset and
					// old_ply_act_num is cleared.
					if (num == 0 && ((app.scr_hensu [3700] & 4) != 0 || ((app.scr_hensu [3700] & 8) != 0 && app.old_ply_act_num != -1))) {
						if (app.old_ply_act_num != -1) {
							partner = app.old_ply_act_num;
							if (app.gchr_char_type [partner] == 1) {
								if (app.gchr_dmg [partner] == -1) {
									app.gchr_dmg [partner] = 0;
								}
								partner = app.old_ply_act_num = -1;
							}
						} else {
							partner = 1;
						}
						if (partner != -1) {
							partnerX = app.ply_act_mov_pos [posIdx];
							// The partner keeps its vertical offset from num. Example: partner y
							// 80, num y 100 and target y 200 give partner y 180.
							partnerY = app.gchr_y [partner] - app.gchr_y [num];
							partnerY += app.ply_act_mov_pos [posIdx + 1];
							app.gchr_x [partner] = app.gchr_object_x [partner] = (short)partnerX;
							app.gchr_y [partner] = app.gchr_object_y [partner] = (short)partnerY;
						}
					}
					app.ply_act_time_out = 0;
					app.gchr_object_x [num] = (app.gchr_x [num] = app.ply_act_mov_pos [posIdx]);
					app.gchr_object_y [num] = (app.gchr_y [num] = app.ply_act_mov_pos [posIdx + 1]);
					if (num < 2) {
						app.ply_fmov_x [num] = (app.gchr_x [num] << 16);
						app.ply_fmov_y [num] = (app.gchr_y [num] << 16);
					}
					// Actions 11 and 12 start a sinking fall. The fall line is set 2 pixels below
					// the character, and chr_eve_fal_siz grows by one per call and is added to y,
					// so the character sinks 1, 2, 3 pixels and so on. A carried partner sinks by
					// the same amount.
					if (app.ply_act_flg != 13) {
						app.chr_eve_num = num;
						app.draw_fall_line = app.gchr_y [num] + app.gchr_atr_size_y [num] + 2;
						app.chr_eve_fal_siz += 1;
						app.gchr_y [num] = app.gchr_object_y [num] += app.chr_eve_fal_siz;
						if (partner != -1) {
							app.chr_eve_num_sub = (short)partner;
							app.gchr_y [partner] = app.gchr_object_y [partner] += app.chr_eve_fal_siz;
						}
						if (num < 2) {
							app.draw_fall_line_fall [num] = app.draw_fall_line;
						}
					}
					// Finishes once no fall line is active or the sink step reaches 10. Action 13
					// sets no fall line here, so it finishes as soon as draw_fall_line is 0.
					if (app.draw_fall_line == 0 || app.chr_eve_fal_siz >= 10) {
						ply_act_end (app, num);
						if (num == app.plyIdx) {
							app.separate_flg = 1;
						}
						// With bits 2 and 128 both set, both heroes are sent back to their
						// positions saved in scr_hensu 3732 to 3735, and a map jump is requested
						// through scr_hensu[6] = 6. worpPosX and worpPosY are read again after
						// worp_pos_para_set, so they hold whatever that call leaves in scr_hensu.
						if (num < 2 && (app.scr_hensu [3700] & 2) != 0 && (app.scr_hensu [3700] & 128) != 0) {
							app.worpPosX = app.scr_hensu [3732 + app.plyIdx];
							app.worpPosY = app.scr_hensu [3734 + app.plyIdx];
							app.scr_hensu [3714 + app.plyIdx] = (app.gchr_make_x [app.plyIdx] = (short)app.worpPosX);
							app.scr_hensu [3716 + app.plyIdx] = (app.gchr_make_y [app.plyIdx] = (short)app.worpPosY);
							app.scr_hensu [3714 + app.ply_sub_num] = (app.gchr_make_x [app.ply_sub_num] = app.scr_hensu [3732 + app.ply_sub_num]);
							app.scr_hensu [3716 + app.ply_sub_num] = (app.gchr_make_y [app.ply_sub_num] = app.scr_hensu [3734 + app.ply_sub_num]);
							worp_pos_para_set (app, app.plyIdx);
							app.worpPosX = app.scr_hensu [3732 + app.plyIdx];
							app.worpPosY = app.scr_hensu [3734 + app.plyIdx];
							app.worpMuki = app.gchr_muki [app.plyIdx];
							app.worpMap = app.scr_hensu [3730 + app.plyIdx];
							app.scr_hensu [6] = 6;
							app.local_map_jmp = -1;
						} else {
							if (num == app.plyIdx) {
								app.mapEV_clr_cansel = 2;
							}
							worp_pos_para_set (app, num);
						}
					}
				}
			} else {
				app.gchr_x [num] = app.gchr_object_x [num] += (short)(app.gchr_spd_x [num] / 32);
				app.gchr_y [num] = app.gchr_object_y [num] += (short)(app.gchr_spd_y [num] / 32);
				if (num < 2) {
					app.ply_fmov_x [num] = (app.gchr_x [num] << 16);
					app.ply_fmov_y [num] = (app.gchr_y [num] << 16);
				}
			}
			// Saved for the next call's "distance stopped shrinking" test.
			app.inhala_dis = dist;
		}
		// Bits 4 or 8 (mask 12) mean ply_act_num rides on top of the moving character. It gets the
		// same x, and its y is num's y minus num's height plus 8. Example: y 100 with height 24
		// gives 84.
		if (num != app.ply_act_num && (app.scr_hensu [3700] & 12) != 0) {
			app.gchr_object_x [app.ply_act_num] = (app.gchr_x [app.ply_act_num] = app.gchr_x [num]);
			app.gchr_object_y [app.ply_act_num] = (app.gchr_y [app.ply_act_num] = (short)(app.gchr_y [num] - app.gchr_atr_size_y [num] + 8));
			if (app.ply_act_num < 2) {
				app.ply_fmov_x [app.ply_act_num] = (app.gchr_x [app.ply_act_num] << 16);
				app.ply_fmov_y [app.ply_act_num] = (app.gchr_y [app.ply_act_num] << 16);
			}
		}
		if (result == 99) {
			result = (lifted = 0);
			// Finds a character at the landing spot. The warp character, the two heroes and move
			// type 5 are ignored.
			hitIdx = this.squ_hit_chk (app, num, app.gchr_object_x [num], app.gchr_object_y [num], 2);
			if (hitIdx == app.worp_chr_idx) {
				hitIdx = -1;
			}
			if (hitIdx < 2 || (hitIdx != -1 && app.gchr_move_type [hitIdx] == 5)) {
				hitIdx = -1;
			}
			// The event path is taken when more than one character was hit, when the hit character
			// does not face 127, or when chr_succes_chk agrees. It needs map_floor_chk to return
			// 0. scr_hensu[11] carries num into the event and is cleared again if no event starts.
			if (hitIdx != -1 && (app.squ_hit_cnt > 1 || app.gchr_muki [hitIdx] != 127 || chr_succes_chk (app, num, hitIdx, 0) != 0)) {
				if (map_floor_chk (app, num, app.gchr_object_x [num], app.gchr_object_y [num], app.gchr_muki [num], 2) != 0) {
					hitIdx = -1;
				} else {
					if (app.gchr_char_type [num] == 1) {
						app.scr_hensu [13] = 4;
					}
					app.scr_hensu [11] = (short)num;
					if (Scr_event_go_chk (app, (short)hitIdx)) {
						result = 2;
					} else {
						app.scr_hensu [11] = 0;
					}
				}
			} else {
				// hitIdx is -1 here or a character above 1. For -1, the landed character copies
				// the sub hero's facing; otherwise it copies the active hero's facing.
				if (hitIdx <= 1) {
					mukiIdx = app.ply_sub_num;
				} else {
					mukiIdx = app.plyIdx;
				}
				app.gchr_move_muki [num] = app.gchr_muki [mukiIdx];
				app.lif_thw_flg = 1;
				// lif_thw_flg is set only for the length of this talk_chk call. A walkable
				// attribute from 0 to atrWlk[3] in front of a character that is not type 1 starts
				// action 11.
				talkAtr = this.talk_chk (app, num, app.gchr_x [num], app.gchr_y [num], app.gchr_muki [mukiIdx], 3);
				app.lif_thw_flg = 0;
				if (talkAtr >= 0 && talkAtr <= app.atrWlk [3] && app.gchr_char_type [num] != 1) {
					ply_act_init (app, num, 11);
					if (num == 1) {
						ply_efe_draw_clr (app);
						app.map_name_pha = 0;
					}
					lifted = 1;
				}
			}
			// Characters that are not heroes and were not moved on are saved with chr_lift_save
			// mode 1. The drop action is excluded because its own branch already handled the save.
			if (endFlg != 9 && app.gchr_char_type [num] != 0 && lifted == 0) {
				chr_lift_save (app, app.scr_hensu [299], app.scr_hensu [300], num, 1);
			}
		}
		return result;
	}

	/// <summary>
	/// Clears the running action. For the active hero it clears bits 0x10 and 0x20 (-49 is ~0x30)
	/// and sets joy_wait to 3 if 0x10 was set. For any other character it clears bits 4, 8 and
	/// 0x400 (-1037 is ~0x40C), also clears 0x20 when num is above 2, and drops ply_act_num. It
	/// then zeroes the speed, recomputes the floor heights and clears gchr_flg bit 0x40.
	/// </summary>
	private void ply_act_end (gameSystem.GameLib app, int num)
	{
		this.shared_data.syswindow_key_on_wait += 2;
		if (num == app.plyIdx) {
			if ((app.scr_hensu [3700] & 16) != 0) {
				app.joy_wait = 3L;
			}
			app.scr_hensu [3700] &= -49;
		} else {
			app.scr_hensu [3700] &= -1037;
			if (num > 2) {
				app.scr_hensu [3700] &= -33;
			}
			app.ply_act_num = -1;
		}
		app.gchr_spd_y [num] = (app.gchr_spd_x [num] = 0);
		chr_height_set (app, num);
		app.gchr_flg [num] &= -65;
		app.ply_act_flg = -1;
		app.worpWalkOld = (app.worpWalk = 0);
	}

	/// <summary>
	/// Swaps the active hero, and only while scr_hensu[305] is 0. The hero's map, HP and position
	/// are saved into scr_hensu first. When the heroes stand on different maps, the first call with
	/// continue_flg 0 only sets gamPha 12 and continue_flg 2, and the swap happens on a later call.
	/// </summary>
	private void ply_main_chg (gameSystem.GameLib app)
	{
		int mainY;
		int mainX;
		int subX;
		int charNo = app.scr_hensu [269 + app.plyIdx];
		if (app.scr_hensu [305] == 0) {
			if (app.continue_flg == 0 && app.scr_hensu [3730] != app.scr_hensu [3731]) {
				app.gamPha = 12;
				app.continue_flg = 2;
				return;
			}
			// Packs the map pair as (scr_hensu[299] & 63) << 2 | scr_hensu[300]. Example: 5 and 2
			// give 22.
			app.scr_hensu [3730 + app.plyIdx] = (short)((app.scr_hensu [299] & 63) << 2 | (int)app.scr_hensu [300]);
			if (charNo >= 0 && charNo < 2) {
				app.scr_hensu [3718 + charNo] = app.gchr_hp [app.plyIdx];
			}
			app.scr_hensu [3714 + app.plyIdx] = app.gchr_object_x [app.plyIdx];
			app.scr_hensu [3716 + app.plyIdx] = app.gchr_object_y [app.plyIdx];
			// Different maps request a jump to the sub hero's map; the new active hero is the old
			// sub hero.
			if (app.scr_hensu [3730] != app.scr_hensu [3731]) {
				app.scr_hensu [6] = 6;
				app.worpMap = app.scr_hensu [3730 + app.ply_sub_num];
				app.continue_flg = 2;
				app.ply_chg_flg = 1;
				app.ply_sub_mov_flg = 0;
			}
			// With bit 2 clear, the heroes trade positions and facings, so the new active hero
			// appears where the old one stood. With bit 2 set, the active hero is only turned to
			// face 3.
			if ((app.scr_hensu [3700] & 2) == 0) {
				int swapX = app.gchr_object_x [0];
				int swapY = app.gchr_object_y [0];
				app.gchr_object_x [0] = (app.gchr_old_x [0] = (app.gchr_x [0] = app.gchr_object_x [1]));
				app.gchr_object_y [0] = (app.gchr_old_y [0] = (app.gchr_y [0] = app.gchr_object_y [1]));
				app.gchr_object_x [1] = (app.gchr_old_x [1] = (app.gchr_x [1] = (short)swapX));
				app.gchr_object_y [1] = (app.gchr_old_y [1] = (app.gchr_y [1] = (short)swapY));
				int muki = app.gchr_muki [app.plyIdx];
				app.gchr_move_muki [app.plyIdx] = app.gchr_muki [app.plyIdx] = app.gchr_muki [app.ply_sub_num];
				app.gchr_move_muki [app.ply_sub_num] = app.gchr_muki [app.ply_sub_num] = (sbyte)muki;
				chr_height_set (app, app.ply_sub_num);
				app.ply_fmov_x [0] = (app.gchr_x [0] << 16);
				app.ply_fmov_y [0] = (app.gchr_y [0] << 16);
				app.ply_fmov_muki [0] = app.gchr_muki [0];
			} else {
				app.gchr_muki [app.plyIdx] = 3;
			}
			app.gchr_spd [app.ply_sub_num] = (short)(60 / gameSystem.cel_move_cnt);
			// scr_hensu[3701] tracks the active hero. The old value becomes the sub hero, and
			// (v+1)&1 flips it. Example: 0 makes hero 0 the sub hero and hero 1 the active one.
			app.ply_sub_num = (sbyte)app.scr_hensu [3701];
			app.scr_hensu [3701] = (short)((int)(app.scr_hensu [3701] + 1) & 1);
			// With scr_hensu[290] at 0, only slot 291 is used. Otherwise nothing changes when the
			// new active hero is already listed in slots 291 or 292. If it is not listed, it
			// overwrites the old active hero's slot, or slot 0 when that hero is absent. Example:
			// slots [0,5] with new hero 1 become [1,5].
			if (app.scr_hensu [290] == 0) {
				app.scr_hensu [291] = app.scr_hensu [3701];
			} else {
				int slot = -1;
				int idx = 0;
				while (idx < 2) {
					if (app.scr_hensu [291 + idx] == app.ply_sub_num) {
						slot = idx;
					} else if (app.scr_hensu [291 + idx] == app.scr_hensu [3701]) {
						break;
					}
					idx++;
				}
				if (idx == 2) {
					if (slot == -1) {
						slot = 0;
					}
					app.scr_hensu [291 + slot] = app.scr_hensu [3701];
				}
			}
			gctrl_char_view_change (app, app.scr_hensu [3701]);
			// Sets bit 2 of cptDrw and resets the per-hero counters, so the new hero starts
			// without carried-over attack, hit or jump counts.
			app.cptDrw |= 2;
			app.plyIdx = (sbyte)app.scr_hensu [3701];
			app.mag_atk_cnt = 0;
			app.not_mag_cnt = 0;
			app.ply_hit_mst = 0;
			app.ply_jmp_cnt = 0;
			mainX = app.scr_hensu [3714];
			mainY = app.scr_hensu [3716];
			subX = app.scr_hensu [3715];
			int subY = app.scr_hensu [3717];
			// If either hero's saved position lies outside the scroll limits, scrolling is
			// reinitialised through next_sroll_init.
			if (this.scroll_area_chk (app, mainX, mainY) == 0 || this.scroll_area_chk (app, subX, subY) == 0) {
				app.next_sroll_init = 3;
			}
		}
	}

	/// <summary>
	/// Returns 1 inside the limits, which include the minimum and exclude the maximum, and 0
	/// otherwise.
	/// </summary>
	private int scroll_area_chk (gameSystem.GameLib app, int x, int y)
	{
		if (x >= app.scr_min_x && x < app.scr_max_x && y >= app.scr_min_y && y < app.scr_max_y) {
			return 1;
		}
		return 0;
	}

	private void ply_npc_init (gameSystem.GameLib app)
	{
		app.ply_npc_num = 0;
		app.ply_npc_img = 0;
		app.ply_npc_muki = 3;
	}

	/// <summary>
	/// Returns ply_npc_num only while scr_hensu[3705] is positive and equals ply_npc_img; otherwise
	/// it returns 0.
	/// </summary>
	private int ply_npc_get (gameSystem.GameLib app)
	{
		int result = 0;
		if (app.scr_hensu [3705] > 0 && app.ply_npc_num > 0 && app.scr_hensu [3705] == app.ply_npc_img) {
			result = app.ply_npc_num;
		}
		return result;
	}

	/// <summary>
	/// Uses the same test as ply_npc_get but answers 1 or 0.
	/// </summary>
	private int ply_npc_chk (gameSystem.GameLib app)
	{
		int result = 0;
		if (app.scr_hensu [3705] > 0 && app.ply_npc_num > 0 && app.scr_hensu [3705] == app.ply_npc_img) {
			result = 1;
		}
		return result;
	}

	/// <summary>
	/// Answers 1 when a follower is present and either bit 2 of scr_hensu[3700] is clear or hero 0
	/// is active.
	/// </summary>
	private int ply_npc_act_chk (gameSystem.GameLib app)
	{
		int result = 0;
		int npcNum = this.ply_npc_get (app);
		if (npcNum > 0 && ((app.scr_hensu [3700] & 2) == 0 || app.plyIdx == 0)) {
			result = 1;
		}
		return result;
	}

	/// <summary>
	/// Measures between the two characters' box centres. mod 0 uses sub_dis_get and any other mod
	/// uses sub_dis_get_light.
	/// </summary>
	private int chr_dis_get (gameSystem.GameLib app, int num1, int num2, int mod)
	{
		int centerX = app.gchr_object_x [num1] + app.gchr_atr_size_x [num1] / 2;
		int centerY = app.gchr_object_y [num1] + app.gchr_atr_size_y [num1] / 2;
		int result;
		if (mod == 0) {
			result = this.sub_dis_get (app, centerX, centerY, app.gchr_object_x [num2] + app.gchr_atr_size_x [num2] / 2, app.gchr_object_y [num2] + app.gchr_atr_size_y [num2] / 2);
		} else {
			result = this.sub_dis_get_light (app, centerX, centerY, app.gchr_object_x [num2] + app.gchr_atr_size_x [num2] / 2, app.gchr_object_y [num2] + app.gchr_atr_size_y [num2] / 2);
		}
		return result;
	}

	/// <summary>
	/// Grows num's box by siz toward vec and returns 1 if it overlaps trg's box. vec 0 to 3 are
	/// right, up, left and down; 4 to 7 are up-right, up-left, down-left and down-right; any other
	/// value grows all four sides. The edges are inclusive but compared strictly, so boxes that
	/// share only one pixel column do not count. Example: right edge 15 against trg x 15 gives 0.
	/// </summary>
	private int chr_wid_range_chk (gameSystem.GameLib app, int num, int trg, int vec, int siz)
	{
		int left = app.gchr_x [num];
		int top = app.gchr_y [num];
		int right = app.gchr_x [num] + (app.gchr_atr_size_x [num] - 1);
		int bottom = app.gchr_y [num] + (app.gchr_atr_size_y [num] - 1);
		if (vec == 0) {
			right += siz;
		} else if (vec == 1) {
			top -= siz;
		} else if (vec == 2) {
			left -= siz;
		} else if (vec == 3) {
			bottom += siz;
		} else if (vec == 4) {
			right += siz;
			top -= siz;
		} else if (vec == 5) {
			left -= siz;
			top -= siz;
		} else if (vec == 6) {
			left -= siz;
			bottom += siz;
		} else if (vec == 7) {
			right += siz;
			bottom += siz;
		} else {
			left -= siz;
			top -= siz;
			right += siz;
			bottom += siz;
		}
		int trgLeft = app.gchr_x [trg];
		int trgTop = app.gchr_y [trg];
		int trgRight = app.gchr_x [trg] + (app.gchr_atr_size_x [trg] - 1);
		int trgBottom = app.gchr_y [trg] + (app.gchr_atr_size_y [trg] - 1);
		if (left < trgRight && right > trgLeft && top < trgBottom && bottom > trgTop) {
			return 1;
		}
		return 0;
	}

	/// <summary>
	/// Tests whether character num can stand at x,y while moving toward vec. It returns the
	/// blocking map attribute, 63 when two points land on floors of different heights, or a value
	/// with bit 0x2000 set when a character or a special tile blocks. Bit 0x4000 is always cleared
	/// from the result.
	/// </summary>
	private int mov_hit_chk (gameSystem.GameLib app, int num, short x, short y, sbyte vec, int mod)
	{
		int sizeX = 0;
		int sizeY = 0;
		int hitChr = 0;
		int mapHeight = 0;
		int[] pointAtr = new int[3];
		int[] pointHeight = new int[3];
		if (app.gchr_move_type [num] == 5) {
			return 0;
		}
		// Straight directions test two corner points and diagonals test three. move_point_tbl
		// names the corners: type 1 is top-right, 2 is bottom-left, 3 is bottom-right, and any
		// other value is top-left.
		int pointCnt = 2;
		if (vec >= 4) {
			pointCnt = 3;
		}
		sizeX = (int)(app.gchr_atr_size_x [num] - 1);
		sizeY = (int)(app.gchr_atr_size_y [num] - 1);
		int atr = 0;
		int ignoreHeight = 0;
		if (app.gchr_move_type [num] == 11) {
			ignoreHeight = 1;
		}
		int chkX;
		int pt;
		int chkY;
		for (pt = (chkX = 0); pt < pointCnt; pt++) {
			chkX = x;
			chkY = y;
			// oldX and oldY are the same corner at the current position. They are used to read the
			// attribute of the cell being left when stepping up.
			int oldX = app.gchr_object_x [num];
			int oldY = app.gchr_object_y [num];
			int pointType = this.move_point_tbl [vec] [pt];
			if (pointType != 1) {
				if (pointType != 2) {
					if (pointType == 3) {
						chkX += sizeX;
						chkY += sizeY;
						oldX += sizeX;
						oldY += sizeY;
					}
				} else {
					chkY += sizeY;
					oldY += sizeY;
				}
			} else {
				chkX += sizeX;
				oldX += sizeX;
			}
			// Cells are 60 pixels wide. Example: x 130 is cell 2. Negative coordinates are caught
			// first, because C# division truncates toward zero and would turn -30 into cell 0.
			int celX = chkX / 60;
			int celY = chkY / 60;
			if (chkX < 0 || chkY < 0 || this.map_over_chk (app, num, celX, celY)) {
				atr = app.atrWlk [1];
				break;
			}
			atr = (pointAtr [pt] = this.map_hit_get (app, num, celX, celY, 0));
			int baseAtr = app.map_hit_base;
			// The low 4 bits of the map height byte give the floor level.
			mapHeight = (int)(app.map_dat_height [celX] [celY] & 15);
			pointHeight [pt] = app.gchr_height [num] [this.move_point_tbl [vec] [pt]];
			// When the level differs, stepping up reads the attribute of the cell being left. Only
			// a one-level step that toti_kaidan_chk accepts passes, and the point then takes the
			// new level; anything else is blocked with atrWlk[1]. Example: level 2 onto map level
			// 3 passes only if the old cell is accepted.
			if (pointHeight [pt] != mapHeight && ignoreHeight == 0) {
				int heightDiff = pointHeight [pt] - mapHeight;
				if (heightDiff < 0) {
					pointAtr [pt] = this.map_hit_get (app, num, oldX / 60, oldY / 60, 0);
					baseAtr = app.map_hit_base;
					heightDiff *= -1;
				}
				if (heightDiff != 1 || !this.toti_kaidan_chk (app, pointAtr [pt])) {
					atr = app.atrWlk [1];
					baseAtr = atr;
				} else {
					pointHeight [pt] = (int)((sbyte)(app.map_dat_height [celX] [celY] & 15));
				}
			}
			// Type-4 characters are stopped by any attribute below atrWlk[23].
			if (app.gchr_char_type [num] == 4) {
				if (atr < app.atrWlk [23] || baseAtr < app.atrWlk [23]) {
					atr |= 8192;
					break;
				}
			}
			if (atr > app.atrWlk [22]) {
				// hedgeMax is atrWlk[11], or the first nonzero of atrWlk[10] and atrWlk[9] when it
				// is zero. The partial-cell checks apply only while their counters are positive. A
				// negative answer reduces atr to its 0x2000 bit, which makes the point passable
				// unless it was already marked.
				int hedgeMax = app.atrWlk [11];
				if (hedgeMax == 0) {
					for (int idx = 10; hedgeMax == 0; idx--) {
						if (idx <= 8) {
							break;
						}
						hedgeMax = app.atrWlk [idx];
					}
				}
				if (atr <= hedgeMax && app.atrCnt_hedge_hit > 0) {
					if (this.hedge_hit_chk (app, atr, this.move_point_tbl [vec] [pt], oldX, oldY, chkX, chkY, celX, celY) < 0) {
						atr &= 8192;
					}
				} else if (atr <= app.atrWlk [15] && app.atrCnt_L_hit > 0) {
					if (this.L_hit_chk (app, atr, this.move_point_tbl [vec] [pt], oldX, oldY, chkX, chkY, celX, celY) < 0) {
						atr &= 8192;
					}
				} else if (atr <= app.atrWlk [19] && app.atrCnt_blk_hit > 0 && this.blk_hit_chk (app, atr, this.move_point_tbl [vec] [pt], x, y, sizeX, sizeY, celX, celY) < 0) {
					atr &= 8192;
				}
			}
			if (atr >= app.atrWlk [1] || (atr & 8192) != 0) {
				// When a hero's first point is blocked on a straight move, the second point is
				// checked for characters. A character there sets ply_hit_mst and returns exactly
				// 0x2000; if there is no character and gctrl_ex_worp_hit_chk returns 0, 0x2000 is
				// added.
				if (app.gchr_char_type [num] == 0 && (atr & 8192) == 0 && pt == 0 && vec <= 3) {
					chkX = x;
					chkY = y;
					pointType = this.move_point_tbl [vec] [1];
					if (pointType != 1) {
						if (pointType != 2) {
							if (pointType == 3) {
								chkX += sizeX;
								chkY += sizeY;
							}
						} else {
							chkY += sizeY;
						}
					} else {
						chkX += sizeX;
					}
					if (this.chr_hit_chk (app, num, (short)chkX, (short)chkY, 0) > 0) {
						app.ply_hit_mst = 1;
						atr = 8192;
					} else if (this.gctrl_ex_worp_hit_chk (app, num, (short)chkX, (short)chkY) == 0) {
						atr |= 8192;
					}
				}
				break;
			}
			// Type-1 characters, except move type 9, are blocked by attributes from atrWlk[21] to
			// atrWlk[3]. A cobweb record with a pattern set returns atrWlk[23] at once. If the
			// record has no pattern yet and gchr_spc is 0, it gets its pattern from ptn_mem.
			if (app.gchr_char_type [num] == 1 && app.gchr_move_type [num] != 9 && app.atrWlk [21] <= atr && app.atrWlk [3] > 0 && atr <= app.atrWlk [3]) {
				atr = app.atrWlk [1];
				gameSystem.COBWEB_TCB cobweb = this.pos_cobweb_tcb_get (app, celX * 60, celY * 60);
				if (cobweb != null && cobweb.ptn_mem != -1) {
					if (cobweb.ptn != -1) {
						atr = app.atrWlk [23];
						return atr;
					}
					if (app.gchr_spc [num] == 0) {
						cobweb.ptn = cobweb.ptn_mem;
					}
				}
				break;
			}
			if (((hitChr = this.chr_hit_chk (app, num, (short)chkX, (short)chkY, 2)) >= 0)) {
				if (num == app.plyIdx && app.gchr_char_type [hitChr] == 1) {
					app.ply_hit_mst = 1;
				}
				atr |= 8192;
				break;
			}
			if (this.gctrl_ex_worp_hit_chk (app, num, (short)chkX, (short)chkY) == 0) {
				atr |= 8192;
				break;
			}
		}
		// On a free move, any point after the first that lies on a different floor level from the
		// first, with both at or above atrWlk[23], returns 63. Otherwise mod 0 stores the new
		// levels in gchr_height.
		if (atr < app.atrWlk [1] && (atr & 8192) == 0) {
			for (pt = 1; pt < pointCnt; pt++) {
				if (pointAtr [0] >= app.atrWlk [23] && pointAtr [pt] >= app.atrWlk [23] && pointHeight [0] != pointHeight [pt]) {
					return 63;
				}
			}
			if (mod == 0) {
				for (pt = 0; pt < pointCnt; pt++) {
					app.gchr_height [num] [this.move_point_tbl [vec] [pt]] = (sbyte)pointHeight [pt];
				}
			}
		}
		return atr & -16385;
	}
}
