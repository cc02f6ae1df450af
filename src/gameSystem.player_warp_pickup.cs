/*
 * Per-frame movement, pit and pickup logic for the playable characters, written as one part of
 * gameSystem; all state is shared through the GameLib passed to every method. Boots and spikes
 * spend a per-slot pool in scr_hensu, found through the slot at 269 + plyIdx, and keep their
 * countdowns in app.boots_time and app.spike_time. worp_pos_para_set sends a fallen character
 * either into a scripted transition or back to a saved spot through gctrl_chara_worp, which also
 * rewrites the saved positions and recentres the camera. Contact events, item pickups and the
 * timed boss-battle power-up with its gauge make up the rest; bos_war_item_ctrl ticks the power-up
 * timer, and the speed and damage checks read that power-up.
 */
using UnityEngine;
using System;

public partial class gameSystem {
	private string[]	bos_war_item_name_tbl				= {};
	private short[][]	bos_war_item_stat_tbl				= {};
	private int[][]	fall_area_tbl						= {new int[] {-1, 0, 0, 0, 0, 0}};	// placeholder: no pit leads elsewhere (the end row only)
	private int[][]	fall_worp_tbl						= {new int[] {0}};	// placeholder: the end row's fallback, no warp: a fall puts the player back where it came in

/* Speed Max Check

 */
	private int speed_max_chk(GameLib app) {
		int zenkai = 0;

		if((app.sys_save[9] != 0) || boots_chk(app) || (bos_war_item_spc_chk(app, 2) > 0)) {
			zenkai = 1;
		}

		return(zenkai);
	}

/* Boots Control

 */
	private void boots_ctrl(GameLib app) {
		int boots_time, item_num;

		// The value at 269 + plyIdx is the character's slot; 3722 + slot is the pool the boots
		// spend. With an empty pool the timer is left untouched, so it freezes rather than running
		// out.
		item_num = app.scr_hensu[269 + app.plyIdx];
		if(app.scr_hensu[3722 + item_num] > 0) {

			boots_time = app.boots_time;

			if(boots_time > 0) {

				// The equipment query returning 0 means the boots no longer apply, so the running
				// timer is dropped at once without charging the pool.
				if(soubi_status_chk(app, app.plyIdx, 61440) == 0) {
					boots_time = 0;
				} else {

						boots_time--;
						// One unit is taken from the pool each time a timer run ends, but not
						// while the active power-up has a nonzero column 2; the pool is floored at
						// 0.
						if((boots_time <= 0) && (bos_war_item_spc_chk(app, 2) == 0)) {
							app.scr_hensu[3722 + item_num]--;
							if(app.scr_hensu[3722 + item_num] < 0) {
								app.scr_hensu[3722 + item_num] = 0;
							}
						}
				}

			} else {
				// Rearms an idle timer at six ticks per unit returned by the query, e.g. 10 gives
				// 60 ticks; a 0 result leaves it idle.
				boots_time = soubi_status_chk(app, app.plyIdx, 61440);
				boots_time *= 6;
			}

			app.boots_time = boots_time;
		}
	}

	/// <summary>
	/// Read-only form of boots_ctrl for the speed check. It arms or drops app.boots_time under the
	/// same rules but never counts it down or charges the pool, then reports whether boots or
	/// special 8 are in effect.
	/// </summary>
	private bool boots_chk(GameLib app) {
		bool zenkai = false;
		int boots_time, item_num;

		item_num = app.scr_hensu[269 + app.plyIdx];
		if(app.scr_hensu[3722 + item_num] > 0) {

			boots_time = app.boots_time;
			if(boots_time > 0) {

				if(soubi_status_chk(app, app.plyIdx, 61440) == 0) {
					boots_time = 0;
				}

			} else {
				boots_time = soubi_status_chk(app, app.plyIdx, 61440);
				boots_time *= 6;
			}

			app.boots_time = boots_time;

			if((boots_time > 0) || (chk_ply_spc(app, app.plyIdx, 8) != 0)) {
				zenkai = true;
			}
		}

		if(zenkai) {
			// Boots are reported as inactive while scr_msg_wait is 3 or the script lock is held,
			// even if the timer is running.
			if((app.scr_msg_wait == 3) || Scr_lock_chk(app)) {
				zenkai = false;
			}
		}

		return(zenkai);
	}

/* Spike Control

 */
	private bool spike_chk(GameLib app) {
		// Spikes charge their whole cost up front when a run starts. zenkai starts true only if a
		// run was already going when the method was entered.
		bool zenkai = false;
		int spike_time, item_num;

		item_num = app.scr_hensu[269 + app.plyIdx];
		if(app.spike_time == 0) {
			spike_time = soubi_status_chk(app, app.plyIdx, 53248);
			if(spike_time > 0) {
				// Cost is five per unit of the equipment query, e.g. 4 gives 20. If the pool holds
				// less, the cost and the timer both become 0, so nothing is charged and no run
				// starts.
				spike_time *= 5;
				if(app.scr_hensu[3722 + item_num] < spike_time) {
					spike_time = 0;
				}
				app.scr_hensu[3722 + item_num] -= (short)spike_time;
				if(app.scr_hensu[3722 + item_num] < 0) {
					app.scr_hensu[3722 + item_num] = 0;
				}
			}
			// The paid cost doubles as the run length, so a pool of 50 with a cost of 20 leaves 30
			// in the pool and a timer of 20.
			app.spike_time = spike_time;

		} else {
			zenkai = true;
		}

		spike_time = app.spike_time;
		if(spike_time > 0) {
			// The timer then ticks once in this same call, so a freshly armed run of 20 reads 19
			// and already reports true.
			if(soubi_status_chk(app, app.plyIdx, 53248) == 0) {
				spike_time = 0;
				app.spike_time = spike_time;
			} else {
					spike_time--;
					app.spike_time = spike_time;
			}
		}

		if((spike_time > 0) || (chk_ply_spc(app, app.plyIdx, 6) != 0)) {
			zenkai = true;
		}

		return(zenkai);
	}

/* Move Spec Key Set

 */
	private void srip_spc_key_set(GameLib app) {
		// Rebuilds the queued slide key from the current input or, failing that, from the
		// direction the player is moving. It does nothing while worpWalkOld is positive or
		// joy_memo is -1.
		app.not_srip_cnt = 0;

		if(app.worpWalkOld <= 0) {
			long ch_move = 0L;

			// Maps move direction to key bits. Axis codes 0 to 3 take one bit each, and diagonals
			// 4 to 7 combine two of them, e.g. 4 is 64|1 = 65 and 6 is 128|8 = 136. Code 127
			// leaves no key.
			switch(app.gchr_move_muki[app.plyIdx]) {
			case 127:
				break;
			case 0:
				ch_move = 64L;
				break;
			case 1:
				ch_move = 1L;
				break;
			case 2:
				ch_move = 128L;
				break;
			case 3:
				ch_move = 8L;
				break;
			case 4:
				ch_move = 65L;
				break;
			case 5:
				ch_move = 129L;
				break;
			case 6:
				ch_move = 136L;
				break;
			case 7:
				ch_move = 72L;
				break;
			}

			if(app.joy_memo != -1) {

				// Input priority runs stored memo keys first, then live keys, then the
				// facing-derived mask; the last applies only when joySripKey still carries move
				// bits. Every branch that queues a key also clears joySripKey.
				if((app.joy_memo & DEF_KEY_MOVE) != 0) {
					spc_key_set(app, app.joy_memo & DEF_KEY_MOVE, (KEY_ALL_WORK_IDX / (60/cel_move_cnt)),1);
					app.joySripKey = 0;
				} else if(ch_move != 0) {
					if(((app.joy_chk & DEF_KEY_MOVE) != 0) || ((app.joySripKey & DEF_KEY_MOVE) != 0)) {

						if((app.joy_chk & DEF_KEY_MOVE) != 0) {
							spc_key_set(app, app.joy_chk & DEF_KEY_MOVE, (KEY_ALL_WORK_IDX / (60/cel_move_cnt)),1);
							app.joy = app.joy_chk;
							app.joySripKey = 0;
						} else {
							spc_key_set(app, ch_move & DEF_KEY_MOVE, (KEY_ALL_WORK_IDX / (60/cel_move_cnt)),1);
							app.joy = ch_move;
							app.joySripKey = 0;
						}
					}
				}
			}
		}
	}

/* Player Position Correct

 */
	private void ply_pos_correct(GameLib app, int num, int spd) {
		int surip_x, surip_y;

		// Snaps the character back onto the grid of step size spd, capped at 60 / cel_move_cnt;
		// spd is used as the divisor. With spd 6, x = 125 has remainder 5 and becomes 120.
		if(spd > (60 / cel_move_cnt)) {
			spd = 60 / cel_move_cnt;
		}

		surip_x = app.gchr_x[num] % spd;
		surip_y = app.gchr_y[num] % spd;
		
		if(surip_x != 0) {
			app.gchr_x[num] = app.gchr_object_x[num] -= (short)surip_x;
			// The mover keeps a 16.16 fixed-point copy of its position, so after any snap that
			// copy must be rewritten or the next move would undo the snap.
			app.ply_fmov_x[num] = app.gchr_x[num] << 16;
		}

		if(surip_y != 0) {
			app.gchr_y[num] = app.gchr_object_y[num] -= (short)surip_y;
			app.ply_fmov_y[num] = app.gchr_y[num] << 16;
		}
	}

/* ３辺ライン判定

 */
	private sbyte line_hit_chk(GameLib app, int num, int chkNum) {
		// Gives the side of chkNum that num lies on, as the direction from num toward chkNum (0 =
		// +x, 1 = -y, 2 = -x, 3 = +y), matching move_muki_get. It returns -1 when num overlaps
		// chkNum or lies outside both of its centre bands.
		int srcXs, srcYs;
		int dstXc, dstYc;
		srcXs = app.gchr_atr_size_x[num] - 1;
		srcYs = app.gchr_atr_size_y[num] - 1;

		dstXc = app.gchr_object_x[chkNum] + app.gchr_atr_size_x[chkNum] / 2;
		dstYc = app.gchr_object_y[chkNum] + app.gchr_atr_size_y[chkNum] / 2;

		// The vertical test runs first. It needs num's box to span chkNum's centre column; its
		// result is 1 when num is wholly below chkNum and 3 when wholly above.
		if((app.gchr_x[num] <= dstXc) && ((app.gchr_x[num] + srcXs) >= dstXc)) {
			if(app.gchr_y[num] >= (app.gchr_object_y[chkNum] + (app.gchr_atr_size_y[chkNum] - 1))) {
				return(1);
			}

			if((app.gchr_y[num] + srcYs) <= app.gchr_object_y[chkNum]) {
				return(3);
			}
		} else if((app.gchr_y[num] <= dstYc) && ((app.gchr_y[num] + srcYs) >= dstYc)) {

			if(app.gchr_x[num] >= (app.gchr_object_x[chkNum] + (app.gchr_atr_size_x[chkNum] - 1))) {
				return(2);
			}

			if((app.gchr_x[num] + srcXs) <= app.gchr_object_x[chkNum]) {
				return(0);
			}
		}

		return(-1);
	}

/* Move Muki Get

 */
	private sbyte move_muki_get(GameLib app, short srcX, short srcY, short dstX, short dstY) {
		sbyte result;
		short difX, difY;

		difX = (short)(dstX - srcX);
		difY = (short)(dstY - srcY);

		if(difX < 0) {
			difX *= -1;
		}

		if(difY < 0) {
			difY *= -1;
		}

		// Picks the dominant axis, and ties go to the horizontal. For example, src (0,0) to dst
		// (3,-5) has difX 3 < difY 5 and dst above, so it returns 1.
		if(difX < difY) {
			if(dstY > srcY) {
				result = 3;
			} else {
				result = 1;
			}
		} else {
			if(dstX < srcX) {
				result = 2;
			} else {
				result = 0;
			}
		}

		return(result);
	}

/* Move Muki Get2

 */
	private sbyte move_muki_get2(GameLib app, short srcX, short srcY, short dstX, short dstY) {
		sbyte result;
		short difX, difY;

		difX = (short)(dstX - srcX);
		difY = (short)(dstY - srcY);

		if(difX < 0) {
			difX *= -1;
		}

		if(difY < 0) {
			difY *= -1;
		}

		// Any move with both axes nonzero gives a diagonal: 4 is +x -y, 5 is -x -y, 6 is -x +y and
		// 7 is +x +y. Identical points fall through to 0.
		if((difX != 0) && (difY != 0)) {

			if(dstY > srcY) {
				if(dstX < srcX) {
					result = 6;
				} else {
					result = 7;
				}
			} else {
				if(dstX < srcX) {
					result = 5;
				} else {
					result = 4;
				}
			}

		} else {

			if(difX < difY) {

				if(dstY > srcY) {
					result = 3;
				} else {
					result = 1;
				}

			} else {

				if(dstX < srcX) {
					result = 2;
				} else {
					result = 0;
				}
			}
		}
	
		return(result);
	}

/* Worp Position Paramerter Set

 */
	private void worp_pos_para_set(GameLib app, int num) {
		int chkX, chkY, map_num;
		int i, mk_par_dat, rema;
		int mask_mode = 0;
		int MRlen;
		int wk_val;
		int dmg = 0;

		int wk_num;
		// A player index whose slot is negative has no character to place, so it is skipped.
		if((num < 2) && (app.scr_hensu[269 + num] < 0)) {
			return;
		}

		if(num == app.old_ply_act_num) {
			app.old_ply_act_num = -1;
		}

		// Pit areas are matched in cells of 60 units.
		chkX = app.gchr_x[num] / 60;
		chkY = app.gchr_y[num] / 60;

		// The map id packs the low 6 bits of scr_hensu[299] above the value at 300, e.g. 5 and 2
		// give (5 << 2) | 2 = 22.
		map_num = ((app.scr_hensu[299] & 0x3F) << 2) | app.scr_hensu[300];

		// fall_area_tbl ends at a row whose first entry is -1. The first row with a matching map
		// and column 5 at 0, whose inclusive cell rectangle holds the character, wins.
		for(MRlen = 0; fall_area_tbl[MRlen][0] != -1; MRlen++);

		for(i = 0;i < MRlen;i++) {
			if((map_num == fall_area_tbl[i][4]) && (chkX >= fall_area_tbl[i][0]) && (chkY >= fall_area_tbl[i][1]) && (chkX <= fall_area_tbl[i][2]) && (chkY <= fall_area_tbl[i][3]) && (fall_area_tbl[i][5] == 0)) {
				break;
			}
		}

		// If no row matches, i equals the terminator index, so fall_worp_tbl needs a row at that
		// index; that row supplies the fallback.
		app.makParCnt = fall_worp_tbl[i][0];

		// A pending value at 3703 is consumed here; unless bit 64 is set it also clears bit 2 of
		// scr_hensu[3700]. mask_mode records that this happened.
		if(app.scr_hensu[3703] != 0) {
			app.scr_hensu[3703] = 0;

			if((app.scr_hensu[3700] & 64) == 0) {
				app.scr_hensu[3700] &= ~2;
			}

			mask_mode = 1;
		}

		if(app.makParCnt > 0) {

			for(rema = 0;rema < 3;rema++) {
				app.makParDat[rema] = fall_worp_tbl[i][rema + 1];
			}

			// A fourth entry is packed and unpacked into two: bits 2 to 7 first, then bits 0 and
			// 1, and the count becomes 5. For example, 45 yields 11 and then 1.
			if(app.makParCnt > 3) {
				mk_par_dat = fall_worp_tbl[i][rema + 1];
				int dat1, dat2;
				dat1 = mk_par_dat & 3;
				dat2 = (mk_par_dat >> 2) & 63;
				app.makParDat[rema] = dat2;
				app.makParDat[rema + 1] = dat1;
				app.makParCnt = 5;
			}

			if(app.gchr_char_type[num] == 0) {

				if((app.scr_hensu[3700] & 8) != 0) {
					app.gchr_flg[app.ply_act_num] |= KEY_DIR_2;
					app.old_ply_act_num = -1;
				}

				// For character type 0 the warp is handed to the script by filling scr_hensu[11],
				// [3] and [0], rather than moving the character here.
				app.scr_hensu[11] = (short)num;
				app.scr_hensu[3] = KEY_DIR_MENU;
				app.scr_hensu[0] = 1;

				if(mask_mode != 0) {
					app.mst_lok_fall = 1;
				}

			} else {
				app.gchr_flg[num] |= KEY_DIR_2;
			}

		} else {

			// With no table entry, the character is respawned in place. Other types go back to
			// where they were made; type 0 returns to its saved spot at 3732/3734 + num.
			app.ply_ent_flg = 0;
			chkX = app.gchr_make_x[num];
			chkY = app.gchr_make_y[num];

			if(app.gchr_char_type[num] == 0) {
				app.ply_ent_flg = 3;
				chkX = app.scr_hensu[3732 + num];
				chkY = app.scr_hensu[3734 + num];

				dmg = 0;
				wk_num = app.scr_hensu[269 + num];
				if((wk_num >= 0) && (wk_num < 2)) {
					// The fall costs 5% of the value at 3720 + slot, in integer division, and HP
					// never drops below 1. A value of 240 costs 12, so HP 10 becomes 1.
					dmg = (app.scr_hensu[3720 + wk_num] * 5) / 100;
				}

				app.gchr_hp[num] -= (short)dmg;
				if(app.gchr_hp[num] <= 0) {
					app.gchr_hp[num] = 1;
				}

				// With bit 128 set, the other character of the pair, index (num + 1) & 1, takes
				// the same kind of loss from its own slot.
				if((app.scr_hensu[3700] & 128) != 0) {
					wk_val = (num + 1) & 1;

					wk_num = app.scr_hensu[269 + wk_val];
					if((wk_num >= 0) && (wk_num < 2)) {
						dmg = (app.scr_hensu[3720 + wk_num] * 5) / 100;

						app.gchr_hp[wk_val] -= (short)dmg;
						if(app.gchr_hp[wk_val] <= 0) {
							app.gchr_hp[wk_val] = 1;
						}
					}
				}


				app.cptDrw |= 2;

				// For the controlled player the warp is only recorded and deferred through
				// scr_hensu[6] and local_map_jmp; every other character is moved right away.
				if(num == app.plyIdx) {	
					app.worpPosX = chkX;
					app.worpPosY = chkY;
					app.worpMuki = app.gchr_muki[num];
					app.worpMap = app.scr_hensu[3730 + app.plyIdx];

						app.scr_hensu[6] = 6;
						app.local_map_jmp = -1;

				} else {
					gctrl_chara_worp(app, num, (short)chkX, (short)chkY, app.gchr_muki[num]);
				}

			} else {
				gctrl_chara_worp(app, num, (short)chkX, (short)chkY, app.gchr_muki[num]);
			}

			sp_chr_hensu_set(app, num);
		}
	}

/* Char Worp Control

 */
	private void gctrl_chara_worp(GameLib app, int num, short chipx, short chipy, short muki) {
		// Moves character num to chipx, chipy with facing muki. For the pair 0/1 it also keeps the
		// saved respawn points and facings in step, and it recentres the camera when num is the
		// character the view follows.
		short dstX, dstY, dstMuki;

		if(num == app.plyIdx) {
			app.ms_lock_cnt = 0;
			fukidasi_ctrl(app, -1);
		}

		if(num < 2) {
			app.ply_dam[num] = 0;
			app.old_speed = -1;

			if(num == app.plyIdx) {
				app.first_suberi_flg = 0;
			}

			app.chr_ptn_lock_wait[num] = 0;
		}

		app.scr_hensu[3700] &= ~(32);
		app.next_sroll_init = 2;

		// -9999 is left in scr_x and scr_y, and next_sroll_init is set to 2, so the scroll is
		// rebuilt rather than eased toward the new spot.
		app.scr_x = app.scr_y = -9999;
		app.add_scr_x = app.add_scr_y = 0;

		muki &= 255;

		if(num == app.plyIdx) {
			spc_key_init(app);
		}

		app.gchr_x[num] = app.gchr_object_x[num] = chipx;
		app.gchr_y[num] = app.gchr_object_y[num] = chipy;

		if(num < 2) {
			app.ply_fmov_x[num] = app.gchr_x[num] << 16;
			app.ply_fmov_y[num] = app.gchr_y[num] << 16;

			// While bit 2048 of scr_hensu[3700] is clear the new spot is stored as the respawn
			// point. When it is set, the character is instead put back at the stored point, unless
			// it is ply_sub_num and bit 2 is set.
			if((app.scr_hensu[3700] & 2048) == 0) {

				if(app.ply_ent_flg >= 2) {
					app.scr_hensu[3732 + num] = chipx;
					app.scr_hensu[3734 + num] = chipy;

					if(num == 0) {
						// scr_hensu[3873] holds both facings: character 0 in the low byte and 1 in
						// the high byte. For example, 0x0302 with num 1 and muki 1 becomes 0x0102.
						app.scr_hensu[3873] = (short)((app.scr_hensu[3873] & 65280) | (muki & 255));
					} else {
						app.scr_hensu[3873] = (short)((app.scr_hensu[3873] & 255) | ((muki & 255) << 8));
					}

					if((app.plyIdx == num) && ((app.scr_hensu[3700] & 2) == 0)) {
						dstMuki = muki;
						dstX = chipx;
						dstY = chipy;

						// The Sub overrides are used once and then reset to -1, so the partner can
						// be saved at a different spot or facing from the warped character.
						if(app.worpMukiSub != -1) {
							dstMuki = app.worpMukiSub;
							app.worpMukiSub = -1;
						}

						if(app.worpPosXSub != -1) {
							dstX = app.worpPosXSub;
							dstY = app.worpPosYSub;
							app.worpPosXSub = app.worpPosYSub = -1;
						}

						
						// num is flipped to the partner and then flipped back, because the later
						// code expects the original index.
						num = (num + 1) & 1;

						app.scr_hensu[3732 + num] = dstX;
						app.scr_hensu[3734 + num] = dstY;

						if(num == 0) {
							app.scr_hensu[3873] = (short)((app.scr_hensu[3873] & 65280) | (dstMuki & 255));
						} else {
							app.scr_hensu[3873] = (short)((app.scr_hensu[3873] & 255) | ((dstMuki & 255) << 8));
						}

						app.gchr_muki[num] = app.gchr_move_muki[num] = (sbyte)dstMuki;

						num = (num + 1) & 1;
					}
				}

			} else {

				if((num != app.ply_sub_num) || ((app.scr_hensu[3700] & 2) == 0)) {

					chipx = app.gchr_x[num] = app.gchr_object_x[num] = app.scr_hensu[3732 + num];
					chipy = app.gchr_y[num] = app.gchr_object_y[num] = app.scr_hensu[3734 + num];

					if(num == 0) {
						muki = (short)(app.scr_hensu[3873] & 255);
					} else {
						muki = (short)((app.scr_hensu[3873] >> 8) & 255);
					}
				}
			}
		}

		if(app.ply_ent_flg > 0) {
			// 2176 is 2048 + 128; neither bit may be set to start the four-step entry walk.
			if((num == app.plyIdx) && (app.ply_ent_flg <= 2) && ((app.scr_hensu[3700] & 2176) == 0)) {
				app.worpWalkOld = app.worpWalk = 4;
			}

			if((app.ply_ent_flg < 2) && (num == app.plyIdx) && ((app.scr_hensu[3700] & 2048) == 0)) {

				app.scr_hensu[3732 + num] = chipx;
				app.scr_hensu[3734 + num] = chipy;

				if(num == 0) {
					app.scr_hensu[3873] = (short)((app.scr_hensu[3873] & 65280) | (muki & 255));
				} else {
					app.scr_hensu[3873] = (short)((app.scr_hensu[3873] & 255) | ((muki & 255) << 8));
				}

				if((app.scr_hensu[3700] & 2) == 0) {

					dstMuki = muki;
					dstX = chipx;
					dstY = chipy;

					if(app.worpMukiSub != -1) {
						dstMuki = app.worpMukiSub;
						app.worpMukiSub = -1;
					}

					if(app.worpPosXSub != -1) {
						dstX = app.worpPosXSub;
						dstY = app.worpPosYSub;
						app.worpPosXSub = app.worpPosYSub = -1;
					}

					num = (num + 1) & 1;

					app.scr_hensu[3732 + num] = dstX;
					app.scr_hensu[3734 + num] = dstY;

					if(num == 0) {
						app.scr_hensu[3873] = (short)((app.scr_hensu[3873] & 65280) | (dstMuki & 255));
					} else {
						app.scr_hensu[3873] = (short)((app.scr_hensu[3873] & 255) | ((dstMuki & 255) << 8));
					}

					app.gchr_muki[num] = app.gchr_move_muki[num] = (sbyte)dstMuki;

					num = (num + 1) & 1;
				}
			}

			// ply_ent_flg is consumed by one warp and is reset here, so each caller must set it
			// again beforehand.
			app.ply_ent_flg = 0;
		}

		app.gchr_muki[num] = app.gchr_move_muki[num] = (sbyte)muki;

		chr_height_set(app, num);

		if(num == app.scr_hensu[3701]) {

			// When scr_hensu[290] is nonzero the partner's view is refreshed first, so the camera
			// ends on num either way.
			if(app.scr_hensu[290] != 0) {
				app.scr_now_x = app.gchr_x[(num + 1) & 1];
				app.scr_now_y = app.gchr_y[(num + 1) & 1];
				gctrl_char_view_change(app, (num + 1) & 1);
			}

			app.scr_now_x = app.gchr_x[num];
			app.scr_now_y = app.gchr_y[num];

			gctrl_char_view_change(app, num);

			app.player_walk_end_flg = app.player_walk_end_flg_bk;
			app.player_walk_end_flg_bk = 0;

			app.map_rewrite_flg = 1;

			app.view_char = -1;

			app.scr_flg[13] = 0;

			app.flo_ply_sub_flg = 0;

			app.ply_slw_cnt[0] = app.ply_slw_cnt[1] = 0;

			if(app.mag_atk_cnt > 0) {
				app.mag_atk_cnt = 0;
			}

			app.cptDrw |= 2;

			if(app.ply_efe_num == 5) {
				app.worpWalkOld = app.worpWalk = 0;
			}

			if(app.scr_flg[17] != 0) {
				app.scr_flg[17] = 0;
			}

			for(int i = (app.eveChrCnt - 1);i >= 0;i--) {

				// Type-1 characters with flag bit 1 go back to where they were made, unless
				// scr_flg[15] is set.
				if((app.gchr_char_type[i] == 1) && (app.scr_flg[15] == 0) && ((app.gchr_flg[i] & 0x0001) != 0)) {
					app.gchr_x[i] = app.gchr_object_x[i] = app.gchr_make_x[i];
					app.gchr_y[i] = app.gchr_object_y[i] = app.gchr_make_y[i];
					chr_height_set(app, i);
				}
			}

			for(int i = 0;i < 1;i++) {
				app.tama_flg[i] = 0;
			}
		}

		if(num == 0) {
			if(app.scr_hensu[3701] == 0) {
				app.ply_efe_num = app.ply_efe_cnt = -1;
				app.gchr_flg[num] &= ~0x00080000;
			}

			if(app.old_ply_act_num != -1) {
				app.scr_hensu[3700] |= 8;
				app.ply_act_num = app.old_ply_act_num;
				app.old_ply_act_num = -1;
			}

			// The character in ply_act_num is placed at chipx and 8 units below the top of
			// character 0's box, less its own height minus 1. It faces 3 unless it is character 1.
			if((app.scr_hensu[3700] & KEY_DIR_SC_UP) != 0) {
				if(app.ply_act_num > 0) {
					chipy = (short)(app.gchr_y[num] + 8 - (app.gchr_atr_size_y[app.ply_act_num] - 1));
					app.gchr_x[app.ply_act_num] = app.gchr_object_x[app.ply_act_num] = chipx;
					app.gchr_y[app.ply_act_num] = app.gchr_object_y[app.ply_act_num] = chipy;

					if(app.ply_act_num != 1) {
						muki = 3;
					}

					app.gchr_muki[app.ply_act_num] = app.gchr_move_muki[app.ply_act_num] = (sbyte)muki;

					if(app.ply_act_num < 2) {
						app.ply_fmov_x[app.ply_act_num] = app.gchr_x[app.ply_act_num] << 16;
						app.ply_fmov_y[app.ply_act_num] = app.gchr_y[app.ply_act_num] << 16;
						app.ply_fmov_muki[app.ply_act_num] = app.gchr_muki[app.ply_act_num];
					}

				} else {

					if(app.old_ply_act_num == -1) {
						app.scr_hensu[3700] &= ~(1024 + 8 + 4);

					} else {
						app.scr_hensu[3700] |= 8;
						app.ply_act_num = app.old_ply_act_num;
						app.old_ply_act_num = -1;
					}
				}
			}
		}

		if(app.draw_fall_line != 0) {

			app.draw_fall_line = 0;
			// A fall in progress is cancelled: draw zoom returns to 100 and the event ids go back
			// to -1.
			app.draw_chr_zoom = 100;
			app.chr_eve_num = app.chr_eve_num_sub = app.chr_eve_fal_siz = -1;

			if(num < 2) {
				app.draw_fall_line_fall[num] = 0;
				app.draw_chr_zoom_fall[num] = 100;
			}
		}

		app.now_chr_worp_flg = 1;

		if(num == app.plyIdx) {
			map_top_obj_chk(app);
		}
	}

/* Character Touch Check

 */
	private int chr_touch_chk(GameLib app, int num, short x, short y) {
		// Searches from the highest character index downward and returns the first live, on-screen
		// character within width minus KEY_DIR_2 of x, y. Self, type 14 and KEY_DIR_18-flagged
		// characters are skipped, and -1 means none.
		int loop, hit;

		for(loop = (app.eveChrCnt - 1);loop >= 0;loop--) {
			if(loop == num) { continue; }
			if(app.gchr_char_type[loop] == 14) { continue; }

			if(chk_scr_area(app, loop, app.gchr_x[loop], app.gchr_y[loop], 0, 0)) {
				if(gchr_chk_life(app, loop) == true) {
					if((app.gchr_flg[loop] & KEY_DIR_18) == 0) {
						hit = sub_dis_get_light(app, x, y, app.gchr_x[loop], app.gchr_y[loop]);
						if(hit < (app.gchr_atr_size_x[num] - KEY_DIR_2)) {
							break;
						}
					}
				}
			}	
		}

		return(loop);
	}

/* Move Lop End Set

 */
	private void move_lop_end_set(GameLib app, int num) {
		int hit;

		// When num rides a mover, the mover's path is jumped to its end and its loop flag is
		// cleared. The character's target and fixed-point copy are set to where it stands, so it
		// stops there.
		hit = move_chr_chk(app, num);

		if(hit >= 0) {

			app.move_pos_idx[hit] = app.move_pos_cnt[hit];

			app.gchr_object_x[num] = app.gchr_x[num];
			app.gchr_object_y[num] = app.gchr_y[num];

			app.move_lop_flg[hit] = 0;
			app.move_lop_chr = -1;

			if(num < 2) {
				app.ply_fmov_x[num] = app.gchr_x[num] << 16;
				app.ply_fmov_y[num] = app.gchr_y[num] << 16;
			}
		}
	}

/* Scr Event Go Check

 */
	private bool gctrl_Scr_event_go_chk(GameLib app, short ev_num) {
		return(gctrl_Scr_event_go_chk_sub(app, ev_num, 0));
	}

	/// <summary>
	/// Tries to start the script event tied to character ev_num. Mode 0 starts the event, while any
	/// other mode only reports that it could start. scr_move_flg, and once the guards pass
	/// scr_hensu[2], [10] and the player's 3714/3716 record, are written in either mode.
	/// </summary>
	private bool gctrl_Scr_event_go_chk_sub(GameLib app, short ev_num, sbyte mode) {
		bool zenkai = false;
		app.scr_move_flg = 4;

		// The guards require flag bit 0x20000000 clear, no event already running (scr_flg[36] and
		// scr_hensu[3] both 0) and a target that is not type 1.
		if (((app.gchr_flg[ev_num] & 0x20000000) == 0) && (app.scr_flg[36] == 0) && (app.scr_hensu[3] == 0) && (app.gchr_char_type[ev_num] != 1)) {
			app.scr_hensu[2] = app.scr_hensu[KEY_DIR_1];
			app.scr_hensu[10] = ev_num;
			app.scr_hensu[3714 + app.plyIdx] = app.gchr_object_x[app.plyIdx];
			app.scr_hensu[3716 + app.plyIdx] = app.gchr_object_y[app.plyIdx];

			int j = scr_action_chk_sub(app, app.scr_label[app.scr_hensu[KEY_DIR_1]], tbl_make_base[1], tbl_make_makFlg[1], mode);

			if (j >= 0) {
				// The byte after the matched entry is the event code, and 0 means no event. Code
				// 22 also needs eve_msg_go_chk to pass; code 4 clears makParCnt unless set_par_flg
				// is set.
				int i = get_byte_code(app, j + 1);
				if (i != 0) {
					int m = 1;
					if ((i == 22) && (!eve_msg_go_chk(app))) {
						m = 0;
					}
					if (m == 1) {

						if (i == 4) {
							if (app.set_par_flg == 0) {
								app.makParCnt = 0;
							}
						}

						if (mode == 0) {
							app.movKey = 0;
							app.eve_chr_num = ev_num;
							app.scr_hensu[3] = (short)i;
							app.scr_hensu[0] = 2;
							app.scr_flg[36] = 1;
							app.scr_hensu[3704] = (short)app.plyIdx;
							scr_eve_move_suikomi_init(app);
							app.scr_msg_next_cnt = 0;
						}

						zenkai = true;
					}
				}
			}
		}

		return(zenkai);
	}


/* Player Get Item Check

 */
	private void ply_getItem_chk(GameLib app, int num, int x, int y, int item) {
		int use;

		// Shifts the item point by KEY_DIR_SC_UP on both axes, then tests it against the player's
		// box with inclusive edges.
		x += KEY_DIR_SC_UP;
		y += KEY_DIR_SC_UP;

		if((x >= app.gchr_x[app.plyIdx]) && (x <= app.gchr_x[app.plyIdx] + app.gchr_atr_size_x[app.plyIdx]) && (y >= app.gchr_y[app.plyIdx]) && (y <= app.gchr_y[app.plyIdx] + app.gchr_atr_size_y[app.plyIdx])) {

			// Bit 16384 marks a boss-battle item whose index sits in the low 12 bits. It is
			// applied immediately and skips the item table.
			if((item & 16384) != 0) {
				item &= 4095;
				bos_war_item_get(app, item);
				snd_req_sub(app, 11, 1);
				app.itemDspCnt[num] = 0;
				return;
			}

			int flg = item_dat_tbl[item][0];

			if((flg & KEY_DIR_2) != 0) {
				use = item_dat_tbl[item][2];
				app.selUse = 0;

			} else {
				// Items without the KEY_DIR_2 flag are added through item_chk, and script code 59
				// is queued.
				item_chk(app, item, 1);
				app.scr_hensu[3] = 59;
				app.scr_hensu[0] = 1;
			}

			snd_req_sub(app, 11, 1);

			app.itemDspCnt[num] = 0;
		}
	}

/* Boss War Item Get

 */
	private void bos_war_item_init(GameLib app) {
		// Clears the power-up: -1 means no item, which bos_war_item_spc_chk treats as having no
		// effects.
		app.bosWarItemGetNum = -1;
		app.bosWarItemGetTim = 0;
		app.bosWarItemGetTimMax = 0;
	}

	private void bos_war_item_get(GameLib app, int item) {

		// Column 9 is the duration in ticks. A zero or negative value ends any running power-up
		// instead of keeping it.
		int wk = bos_war_item_stat_tbl[item][9];
		if(wk > 0) {
			app.bosWarItemGetNum = (short)item;
			app.bosWarItemGetTim = app.bosWarItemGetTimMax = (short)wk;
		} else {
			bos_war_item_init(app);
		}

		// Column 7 heals that percent of the HP cap at 3720 + slot, only when below the cap, and
		// clips at the cap. With a cap of 200 and 30%, HP 170 gains 30, not 60. The result is
		// copied to 3718 + slot.
		wk = bos_war_item_stat_tbl[item][7];
		if(wk != 0) {
			if(wk > 0) {
				int done = 0;
				int pl, pl2, mdmg, HP;
				int ws = wk;
				pl = app.plyIdx;
				pl2 = app.scr_hensu[269 + pl];
				if((pl2 >= 0) && (pl2 < 2)) {
					int mx = app.scr_hensu[3720 + pl2];
					mdmg = mx;
					wk = mx;
					if(app.gchr_hp[pl] < mdmg) {
						wk = wk * ws / 100;
						HP = app.gchr_hp[pl];
						if((HP + wk) > mdmg) {
							wk = mdmg - HP;
						}
						HP += wk;
						app.gchr_hp[pl] = (short)HP;
						app.scr_hensu[3718 + pl2] = app.gchr_hp[pl];

						done = 1;
					}
				}

				if(done != 0) {
					snd_req_sub(app, 23, 1);
				}
			}
		}

		// Column 8 works the same way on the pool at 3722 + slot, with its cap at 3724 + slot. A
		// negative value instead drains that percent of the cap, flooring at 0: cap 100 at -25
		// takes 10 down to 0.
		wk = bos_war_item_stat_tbl[item][8];
		if(wk != 0) {
			if(wk > 0) {
				int done = 0;
				int pl, pl2, mdmg, SP;
				int ws = wk;
				pl = app.plyIdx;
				pl2 = app.scr_hensu[269 + pl];
				if((pl2 >= 0) && (pl2 < 2)) {
					int mx = app.scr_hensu[3724 + pl2];
					mdmg = mx;
					wk = mx;
					if(app.scr_hensu[3722 + pl2] < mdmg) {
						wk = wk * ws / 100;
						SP = app.scr_hensu[3722 + pl2];
						if((SP + wk) > mdmg) {
							wk = mdmg - SP;
						}
						SP += wk;
						app.scr_hensu[3722 + pl2] = (short)SP;

						done = 1;
					}
				}

				if(done != 0) {
					snd_req_sub(app, 23, 1);
				}

			} else {
				int k, pl, pl2, SP;
				int done = 0;
				k = wk * -1;

				pl = app.plyIdx;

				pl2 = app.scr_hensu[269 + pl];
				if((pl2 >= 0) && (pl2 < 2) && (app.scr_hensu[3722 + pl2] > 0)) {
					wk = app.scr_hensu[3724 + pl2];
					wk = wk * k / 100;
					SP = app.scr_hensu[3722 + pl2];
					SP -= wk;
					if(SP < 0) {
						SP = 0;
					}
					app.scr_hensu[3722 + pl2] = (short)SP;
					done = 1;
				}

				if(done != 0) {
					snd_req_sub(app, 23, 1);
				}
			}
		}
	}

	private int bos_war_item_ctrl_now(GameLib app) {
		int zenkai = 0;

		// The timer only counts, and the gauge is only drawn, while no message wait of 3 or script
		// lock holds, so such pauses do not use up the power-up.
		if((app.bosWarItemGetTim > 0) && (app.scr_msg_wait != 3) && (!Scr_lock_chk(app))) {
			zenkai = 1;
		}

		return(zenkai);
	}

	private void bos_war_item_ctrl(GameLib app) {
		if(bos_war_item_ctrl_now(app) != 0) {
			app.bosWarItemGetTim--;
			if(app.bosWarItemGetTim <= 0) {
				bos_war_item_init(app);
			}
		}
	}

	private void bos_war_item_ckpt_draw(GameLib app) {
		int x, y, mx, my, dmx, dmy, wk, w, h, val, item_num, type, ckx, cky, grp, mgrp, hx;
		int zoom = 75;
		dmx = 72 * zoom / KEY_DIR_22 * 1;
		dmy = 72 * zoom / KEY_DIR_22 * 1;
		wk = KEY_DIR_22 * zoom / 100 + 4;
		hx = KEY_DIR_22 * zoom / 100 - 8;

		if(bos_war_item_ctrl_now(app) != 0) {
			w = USER_KEY_BUTTON_MAX;
			h = 4;
			x = (screen_width - w + wk) / 2;
			y = screen_height - KEY_DIR_10;
			// The fill approximates remaining * w / max: with w 100 and max 600, 300 remaining
			// gives 50 for any SYS_KEY_BUTTON_ON. At least 1 pixel stays while any time remains.
			val = app.bosWarItemGetTim * SYS_KEY_BUTTON_ON / ((app.bosWarItemGetTimMax * SYS_KEY_BUTTON_ON) / w);
			if((app.bosWarItemGetTim > 0) && (val == 0)) {
				val = 1;
			}

			__setColor(app, 0x00ffffff);	// white
			_fillRect(x - 2, y - 2, w + 4, h + 4);

			__setColor(app, 0x0000ffff);
			_fillRect(x, y, val, h);
			__setColor(app, 0x00000000);
			_fillRect(x + val, y, w - val, h);

			item_num = app.bosWarItemGetNum;
			grp = 2;
			mgrp = 7;
			// Column 10 picks the icon cell in a sheet of 7 cells per row, e.g. 9 is column 2, row
			// 1.
			type = bos_war_item_stat_tbl[item_num][10];
			mx = type % mgrp * KEY_DIR_22 / 1;
			my = type / mgrp * KEY_DIR_22 / 1;

			ckx = x - wk;
			cky = y - hx + h;

			SprReq(shared_data.sys_tex_font[grp], ckx, cky, mx, my, KEY_DIR_22, KEY_DIR_22, 0, 0, dmx, dmy, 0, -1, 0);

			__setColor(app, 0x00ffffff);	// white

			// The name is drawn above the gauge only when the item's name index is 0 or more.
			type = bos_war_item_stat_tbl[item_num][KEY_DIR_SC_UP];
			if(type >= 0) {
				ckx = x;
				cky = y - KEY_DIR_18;
				_drawString(bos_war_item_name_tbl[type], ckx, cky);
			}
		}
	}

	private int bos_war_item_spc_chk(GameLib app, int chk_item_work) {
		int item_num, result = 0;

		item_num = app.bosWarItemGetNum;

		// Any index outside 0 to 4, including the idle -1, yields 0, so callers can test the
		// result directly.
		if((item_num >= 0) && (item_num < 5)) {
			result = bos_war_item_stat_tbl[item_num][chk_item_work];
		}
		return(result);
	}

	private int bos_war_item_spc_calc(GameLib app, int dmg, int chk_item_work) {
		int k = bos_war_item_spc_chk(app, chk_item_work);

		if(k != 0) {
			// Scales dmg by the power-up's percent and floors at 0. For example, 80 at 25 gives
			// 100, and 80 at -150 gives -40, which becomes 0.
			dmg += (dmg * k) / 100;
			if(dmg < 0) {
				dmg = 0;
			}
		}

		return(dmg);
	}
}
