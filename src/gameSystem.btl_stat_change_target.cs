/*
 * Battle helpers that all read and write the shared GameLib state passed in as app. Target choice
 * works in steps: fast_tag_set_sub picks a default ally or enemy, skl_target_set or btl_target_set
 * fills btl_tag_set_tbl, and the highlight routines dim characters that can't be picked and draw a
 * mark on each table entry. A stat change in para_chg_dat_set clamps against a limit, updates a
 * pair of status flags and arms a per-stat counter through stat_counter_set, and
 * stat_counter_reset later advances that counter and rolls for expiry. Message lines get text and
 * a lifetime, btl_msg_log_ctrl counts them down, and btl_msg_log_draw shows whichever are still
 * alive.
 */
using UnityEngine;
public partial class gameSystem {
	/// <summary>
	/// Returns 1 when character idx may be included in the current skill or item's target set, and
	/// 0 otherwise; the whole test is the single expression below.
	/// </summary>
	int zen_tag_chk(GameLib app, int idx)
	{
		int ret;

		ret = 0;

		// The first group of tests admits idx in one of four cases: it is alive, isn't the
		// kibako_idx entry while kibako_open_flg is set, and skill column 8 isn't KEY_DIR_8; it is
		// down and column 8 is KEY_DIR_8; column 8 is 92; or it is an item command (btl_com_dat 3)
		// whose item column 2 is KEY_DIR_28 or 76. After that, idx is still refused in four cases:
		// it is the acting character and column 11 is -6; it has flag bit 16777216; column 12 is
		// -10 and it is a party member with scr_hensu[269 + idx] zero; or it has bit 524288 and
		// the skill has one of the listed column 2 or column 3 values. For skill indices below 173
		// with the listed column 3 types, the actor is also excluded unless column 2 is 11.
		if(((((app.btl_chr_hp[idx] > 0) && (((app.kibako_open_flg == false) || (app.kibako_idx != idx)) && (skill_data_tbl[app.skillIdxSta][8] != KEY_DIR_8))) || (((app.btl_chr_hp[idx] <= 0) && (skill_data_tbl[app.skillIdxSta][8] == KEY_DIR_8)) || (skill_data_tbl[app.skillIdxSta][8] == 92) || ((app.btl_com_dat == 3) && ((item_dat_tbl[app.have_item_list[app.itemIdx]][2] == KEY_DIR_28) || (item_dat_tbl[app.have_item_list[app.itemIdx]][2] == 76)))))) && ((skill_data_tbl[app.skillIdxSta][11] != -6) || (idx != app.btl_act_que_tbl[0])) && ((app.btl_chr_flg[idx] & 16777216) == 0) && ((skill_data_tbl[app.skillIdxSta][12] != -10) || (idx >= app.btl_ply_max) || (app.scr_hensu[269 + idx] != 0)) && (((app.btl_chr_flg[idx] & 524288) == 0) || ((skill_data_tbl[app.skillIdxSta][2] != 11) && (skill_data_tbl[app.skillIdxSta][2] != 10) && (skill_data_tbl[app.skillIdxSta][3] != 14) && (skill_data_tbl[app.skillIdxSta][3] != KEY_DIR_1))) && ((app.skillIdxSta < 173) ? (((skill_data_tbl[app.skillIdxSta][3] == KEY_DIR_SC_DN) || (skill_data_tbl[app.skillIdxSta][3] == 11) || (skill_data_tbl[app.skillIdxSta][3] == 8) || (skill_data_tbl[app.skillIdxSta][3] == 6) || ((skill_data_tbl[app.skillIdxSta][2] == 2) && (skill_data_tbl[app.skillIdxSta][3] == KEY_DIR_SC_UP)) || ((skill_data_tbl[app.skillIdxSta][2] == 1) && (skill_data_tbl[app.skillIdxSta][3] == KEY_DIR_SC_UP))) ? ((skill_data_tbl[app.skillIdxSta][2] == 11) || (idx != app.btl_act_que_tbl[0])) : true) : true))
		{
			ret = 1;
		}

		return ret;
	}

	/// <summary>
	/// Advances the expiry counter in slot cnt_flg and may end the status. Returns 1 when it clears
	/// the status and re-zeroes the slot, and 0 otherwise. A max count of 99 freezes the counter,
	/// so a status set that way stays until the roll clears it.
	/// </summary>
	int stat_counter_reset(GameLib app, int idx, int cnt_flg, int stat_flg, int mode)
	{
		int n;
		int ret = 0;
		int rndn;
		int r;

		rndn = -1;

		if(app.btl_stat_chk_max_cnt[idx][cnt_flg] != 99)
		{
			app.btl_chr_stat_counter[idx][cnt_flg]++;
		}

		if(app.btl_chr_stat_counter[idx][cnt_flg] >= app.btl_stat_chk_start_cnt[idx][cnt_flg])
		{
			// The chance of staying, rndn, falls by an even step n for each call past the start
			// count. For example, with start 2 and max 4, n is 100/3 = 33, so rndn is 67, then 34,
			// then 1. With the roll r drawn from 1 to 100, the clear chance is 33%, then 66%, then
			// 99%.
			n = 100 / (app.btl_stat_chk_max_cnt[idx][cnt_flg] - app.btl_stat_chk_start_cnt[idx][cnt_flg] + 1);
			rndn = 100 - ((app.btl_chr_stat_counter[idx][cnt_flg] + 1 - app.btl_stat_chk_start_cnt[idx][cnt_flg]) * n);

			// A wide start-to-max range gives a small n and an rndn of 95 or more. Raising it to
			// 100 makes r > rndn impossible, so the status can't end that early.
			if(rndn >= 95)
			{
				rndn = 100;
			}
		}

		if(rndn != -1)
		{
			r = (srnd(app) % 100) + 1;

			if(r > rndn)
			{
				// mode chooses what is cleared: 0 hands the flag to btl_statu_reset, and 1 to 3
				// clear the bits directly in btl_chr_flg, btl_chr_flg2 or btl_chr_flg3.
				if(mode == 0)
				{
					btl_statu_reset(app, idx, stat_flg);
				}else if(mode == 1){
					app.btl_chr_flg[idx] &= ~stat_flg;
				}else if(mode == 2){
					app.btl_chr_flg2[idx] &= ~stat_flg;
				}else if(mode == 3){
					app.btl_chr_flg3[idx] &= ~stat_flg;
				}
				stat_counter_set(app, idx, cnt_flg, 0, 0);
				ret = 1;
			}
		}

		return ret;
	}

	/// <summary>
	/// Always returns 0; neither argument is read.
	/// </summary>
	int fusegu_chk(GameLib app, int idx)
	{
		int ret = 1;

		ret = 0;

		return ret;
	}

	/// <summary>
	/// Returns 1 when a living character idx has a queued entry in req_dam_tbl with column 3 not
	/// -1, column 4 zero and a negative req_dam_tbl_num value. A character with HP of 0 or less
	/// returns 0 without scanning.
	/// </summary>
	int dam_draw_now_chk(GameLib app, int idx, int mode)
	{
		int i;
		int ret = 0;

		if(app.btl_chr_hp[idx] <= 0)
		{
			return 0;
		}

		for(i=0;i<app.dam_req_idx_max;i++)
		{
			if((app.req_dam_tbl[i][0] == idx) && (app.req_dam_tbl[i][3] != -1) && (app.req_dam_tbl[i][4] == 0) && (app.req_dam_tbl_num[i] < 0))
			{
				ret = 1;
				break;
			}
		}

		return ret;
	}

	/// <summary>
	/// Zeroes the counter in slot cnt_idx and stores new start and max counts for it. For enemies
	/// in slots 0 to 6, nonzero times are replaced by a fixed value. That value is 4 for a skill
	/// with column 8 of 101 and column 12 of 200. Otherwise it is 2 when btl_esc_flg is false, and
	/// 3 when flag2 bit 4194304 is set. Zero times pass through unchanged, so the (0, 0) call from
	/// stat_counter_reset always clears the slot.
	/// </summary>
	void stat_counter_set(GameLib app, int idx, int cnt_idx, int chk_start_time, int chk_end_time)
	{
		if((idx >= app.btl_ply_max) && (cnt_idx <= 6))
		{
			if((skill_data_tbl[app.skillIdxSta][8] == 101) && (skill_data_tbl[app.skillIdxSta][12] == 200))
			{
				if(chk_start_time != 0)
				{
					chk_start_time = 4;
				}

				if(chk_end_time != 0)
				{
					chk_end_time = 4;
				}
			}else if(app.btl_esc_flg == false)
			{
				if(chk_start_time != 0)
				{
					chk_start_time = 2;
				}

				if(chk_end_time != 0)
				{
					chk_end_time = 2;
				}

			}else if((app.btl_chr_flg2[idx] & 4194304) != 0){
				if(chk_start_time != 0)
				{
					chk_start_time = 3;
				}

				if(chk_end_time != 0)
				{
					chk_end_time = 3;
				}
			}
		}

		// Times are stored as sbyte, so values outside -128 to 127 wrap.
		app.btl_chr_stat_counter[idx][cnt_idx] = 0;
		app.btl_stat_chk_start_cnt[idx][cnt_idx] = (sbyte)chk_start_time;
		app.btl_stat_chk_max_cnt[idx][cnt_idx] = (sbyte)chk_end_time;
	}

	/// <summary>
	/// Applies a timed stat change to idx. Modes 0 to 3 raise agl, str, def or mnd, and max is then
	/// a ceiling. Modes 4 to 7 lower the same stats, and max is then a floor. Counter slots are 10,
	/// 8, 9 and 11 in that stat order. Damage numbers are requested with d_flg, and a miss number
	/// is shown for lowers when miss_flg is nonzero.
	/// </summary>
	void para_chg_dat_set(GameLib app, int idx, int chg_num, int wait, int mode, int s_tim, int e_tim, int d_flg, int max, int miss_flg)
	{
		int chk;

		chk = 1;
		// attack_hit_flg is cleared here and set true only when a change lands, so it tells the
		// rest of the code whether the change took effect.
		app.attack_hit_flg = false;

		// Any nonzero soubi_kouka_chk result for KEY_DIR_ALL blocks every change. Effect 60 or
		// flg3 SYS_KEY_BUTTON_ON blocks only negative amounts, and flag bits 671088640 block mode
		// 4.
		if(soubi_kouka_chk(app, idx, KEY_DIR_ALL) != 0)
		{
			chk = 0;

		}else{
			if((soubi_kouka_chk(app, idx, 60) != 0) || ((app.btl_chr_flg3[idx] & SYS_KEY_BUTTON_ON) != 0))
			{
				if(chg_num < 0)
				{
					chk = 0;
				}
			}

			if(mode == 4)
			{
				if((app.btl_chr_flg[idx] & 671088640) != 0)
				{
					chk = 0;
				}
			}
		}

		if((app.btl_chr_def[idx] != -1) && (chk == 1))
		{
			switch(mode)
			{
				case 0:
					// Trims the amount to fit under max. For example, a current bonus of 3,
					// chg_num 4 and max 5 gives 7 > 5, so chg_num becomes 2. A stat already at max
					// ends with 0, so nothing is applied.
					if((app.btl_chr_add_agl[idx] + chg_num) > max)
					{
						chg_num -= ((app.btl_chr_add_agl[idx] + chg_num) - max);
					}

					if(chg_num > 0)
					{
						app.btl_chr_add_agl[idx] += (short)chg_num;
						app.attack_hit_flg = true;

						// The sign of the new total decides which of the paired flags gets 0 and
						// which gets 1; a total of exactly zero gives both 1.
						if(app.btl_chr_add_agl[idx] > 0)
						{
							btl_stat_flg_set(app, idx, 1, 0);
							btl_stat_flg_set(app, idx, KEY_DIR_2, 1);

						}else if(app.btl_chr_add_agl[idx] < 0){
							btl_stat_flg_set(app, idx, 1, 1);
							btl_stat_flg_set(app, idx, KEY_DIR_2, 0);

						}else{
							btl_stat_flg_set(app, idx, 1, 1);
							btl_stat_flg_set(app, idx, KEY_DIR_2, 1);
						}

						stat_counter_set(app, idx, 10, s_tim, e_tim);
					}
					break;

				case 1:
					if((app.btl_chr_add_str[idx] + chg_num) > max)
					{
						chg_num -= ((app.btl_chr_add_str[idx] + chg_num) - max);
					}

					if(chg_num > 0)
					{
						app.btl_chr_add_str[idx] += (short)chg_num;
						app.attack_hit_flg = true;

						if(app.btl_chr_add_str[idx] > 0)
						{
							btl_stat_flg_set(app, idx, 2, 0);
							btl_stat_flg_set(app, idx, KEY_DIR_18, 1);

						}else if(app.btl_chr_add_str[idx] < 0){
							btl_stat_flg_set(app, idx, 2, 1);
							btl_stat_flg_set(app, idx, KEY_DIR_18, 0);

						}else{
							btl_stat_flg_set(app, idx, 2, 1);
							btl_stat_flg_set(app, idx, KEY_DIR_18, 1);
						}

						stat_counter_set(app, idx, 8, s_tim, e_tim);
					}
					break;

				case 2:
					if((app.btl_chr_add_def[idx] + chg_num) > max)
					{
						chg_num -= (app.btl_chr_add_def[idx] + chg_num) - max;
					}

					if(chg_num > 0)
					{
						app.btl_chr_add_def[idx] += (short)chg_num;
						app.attack_hit_flg = true;

						if(app.btl_chr_add_def[idx] > 0)
						{
							btl_stat_flg_set(app, idx, 4, 0);
							btl_stat_flg_set(app, idx, USER_KEY_BUTTON_MAX, 1);

						}else if(app.btl_chr_add_def[idx] < 0){
							btl_stat_flg_set(app, idx, 4, 1);
							btl_stat_flg_set(app, idx, USER_KEY_BUTTON_MAX, 0);

						}else{
							btl_stat_flg_set(app, idx, 4, 1);
							btl_stat_flg_set(app, idx, USER_KEY_BUTTON_MAX, 1);
						}

						stat_counter_set(app, idx, 9, s_tim, e_tim);
					}
					break;

				case 3:
					if((app.btl_chr_add_mnd[idx] + chg_num) > max)
					{
						chg_num -= ((app.btl_chr_add_mnd[idx] + chg_num) - max);
					}

					if(chg_num > 0)
					{
						app.btl_chr_add_mnd[idx] += (short)chg_num;
						app.attack_hit_flg = true;

						if(app.btl_chr_add_mnd[idx] > 0)
						{
							btl_stat_flg_set(app, idx, 8, 0);
							btl_stat_flg_set(app, idx, 128, 1);

						}else if(app.btl_chr_add_mnd[idx] < 0){
							btl_stat_flg_set(app, idx, 8, 1);
							btl_stat_flg_set(app, idx, 128, 0);

						}else{
							btl_stat_flg_set(app, idx, 8, 1);
							btl_stat_flg_set(app, idx, 128, 1);
						}

						stat_counter_set(app, idx, 11, s_tim, e_tim);
					}

					// mdef always mirrors mnd after this case, even when no change was applied.
					app.btl_chr_add_mdef[idx] = app.btl_chr_add_mnd[idx];
					break;

				case 4:
					// Trims a lowering so it doesn't pass the floor. For example, a bonus of -1,
					// chg_num -4 and max -3 gives -5 < -3, so chg_num becomes -4 - (-2) = -2 and
					// the total lands on -3.
					if((app.btl_chr_add_agl[idx] + chg_num) < max)
					{
						chg_num -= (app.btl_chr_add_agl[idx] + chg_num) - max;
					}

					if(chg_num < 0)
					{
						app.btl_chr_add_agl[idx] += (short)chg_num;
						app.attack_hit_flg = true;

						if(app.btl_chr_add_agl[idx] > 0)
						{
							btl_stat_flg_set(app, idx, 1, 0);
							btl_stat_flg_set(app, idx, KEY_DIR_2, 1);

						}else if(app.btl_chr_add_agl[idx] < 0){
							btl_stat_flg_set(app, idx, 1, 1);
							btl_stat_flg_set(app, idx, KEY_DIR_2, 0);

						}else{
							btl_stat_flg_set(app, idx, 1, 1);
							btl_stat_flg_set(app, idx, KEY_DIR_2, 1);
						}

						stat_counter_set(app, idx, 10, s_tim, e_tim);

						// When btl_esc_flg is false, a lowering lasts a shorter time: both counts
						// become count/3 + 1 with integer division, so 6 becomes 3 and 2 becomes
						// 1.
						if(app.btl_esc_flg == false)
						{
							app.btl_stat_chk_start_cnt[idx][10] = (sbyte)((app.btl_stat_chk_start_cnt[idx][10] / 3) + 1);
							app.btl_stat_chk_max_cnt[idx][10] = (sbyte)((app.btl_stat_chk_max_cnt[idx][10] / 3) + 1);
						}
					}
					break;

				case 5:
					if((app.btl_chr_add_str[idx] + chg_num) < max)
					{
						chg_num -= ((app.btl_chr_add_str[idx] + chg_num) - max);
					}

					if(chg_num < 0)
					{
						app.btl_chr_add_str[idx] += (short)chg_num;
						app.attack_hit_flg = true;

						if(app.btl_chr_add_str[idx] > 0)
						{
							btl_stat_flg_set(app, idx, 2, 0);
							btl_stat_flg_set(app, idx, KEY_DIR_18, 1);

						}else if(app.btl_chr_add_str[idx] < 0){
							btl_stat_flg_set(app, idx, 2, 1);
							btl_stat_flg_set(app, idx, KEY_DIR_18, 0);

						}else{
							btl_stat_flg_set(app, idx, 2, 1);
							btl_stat_flg_set(app, idx, KEY_DIR_18, 1);
						}

						stat_counter_set(app, idx, 8, s_tim, e_tim);

						if(app.btl_esc_flg == false)
						{
							app.btl_stat_chk_start_cnt[idx][8] = (sbyte)((app.btl_stat_chk_start_cnt[idx][8] / 3) + 1);
							app.btl_stat_chk_max_cnt[idx][8] = (sbyte)((app.btl_stat_chk_max_cnt[idx][8] / 3) + 1);
						}
					}
					break;

				case 6:
					if((app.btl_chr_add_def[idx] + chg_num) < max)
					{
						chg_num -= (app.btl_chr_add_def[idx] + chg_num) - max;
					}

					if(chg_num < 0)
					{
						app.btl_chr_add_def[idx] += (short)chg_num;
						app.attack_hit_flg = true;

						if(app.btl_chr_add_def[idx] > 0)
						{
							btl_stat_flg_set(app, idx, 4, 0);
							btl_stat_flg_set(app, idx, USER_KEY_BUTTON_MAX, 1);

						}else if(app.btl_chr_add_def[idx] < 0){
							btl_stat_flg_set(app, idx, 4, 1);
							btl_stat_flg_set(app, idx, USER_KEY_BUTTON_MAX, 0);

						}else{
							btl_stat_flg_set(app, idx, 4, 1);
							btl_stat_flg_set(app, idx, USER_KEY_BUTTON_MAX, 1);
						}

						stat_counter_set(app, idx, 9, s_tim, e_tim);

						if(app.btl_esc_flg == false)
						{
							app.btl_stat_chk_start_cnt[idx][9] = (sbyte)((app.btl_stat_chk_start_cnt[idx][9] / 3) + 1);
							app.btl_stat_chk_max_cnt[idx][9] = (sbyte)((app.btl_stat_chk_max_cnt[idx][9] / 3) + 1);
						}
					}
					break;

				case 7:
					if((app.btl_chr_add_mnd[idx] + chg_num) < max)
					{
						chg_num -= ((app.btl_chr_add_mnd[idx] + chg_num) - max);
					}

					if(chg_num < 0)
					{
						app.btl_chr_add_mnd[idx] += (short)chg_num;
						app.attack_hit_flg = true;

						if(app.btl_chr_add_mnd[idx] > 0)
						{
							btl_stat_flg_set(app, idx, 8, 0);
							btl_stat_flg_set(app, idx, 128, 1);

						}else if(app.btl_chr_add_mnd[idx] < 0){
							btl_stat_flg_set(app, idx, 8, 1);
							btl_stat_flg_set(app, idx, 128, 0);

						}else{
							btl_stat_flg_set(app, idx, 8, 1);
							btl_stat_flg_set(app, idx, 128, 1);
						}

						stat_counter_set(app, idx, 11, s_tim, e_tim);

						if(app.btl_esc_flg == false)
						{
							app.btl_stat_chk_start_cnt[idx][11] = (sbyte)((app.btl_stat_chk_start_cnt[idx][11] / 3) + 1);
							app.btl_stat_chk_max_cnt[idx][11] = (sbyte)((app.btl_stat_chk_max_cnt[idx][11] / 3) + 1);
						}
					}

					app.btl_chr_add_mdef[idx] = app.btl_chr_add_mnd[idx];
					break;
			}

			// With no change applied, only a lowering with miss_flg nonzero shows a number, with
			// flag 0. A landed change always requests the display, and for enemies it also sets
			// their status icon timer.
			if(app.attack_hit_flg == false)
			{
				if(miss_flg != 0)
				{
					if(mode >= 4)
					{
						dam_draw_req(app, idx, 0, 0, 10, wait);
					}
				}
			}else{
				dam_draw_req(app, idx, 0, d_flg, 10, wait);

				if(idx >= app.btl_ply_max)
				{
					app.stat_icon_draw_time[idx - app.btl_ply_max] = KEY_DIR_ANA_ALL;
				}
			}
		}else{
			// The same miss display is used when the change was blocked before the switch.
			if(miss_flg != 0)
			{
				if(mode >= 4)
				{
					dam_draw_req(app, idx, 0, 0, 10, wait);
				}
			}
		}
	}

	/// <summary>
	/// Returns 1 if idx is among the first tag_set_idx_max entries of btl_tag_set_tbl, and 0
	/// otherwise.
	/// </summary>
	int target_set_chk(GameLib app, int idx)
	{
		int i;
		int ret = 0;

		for(i=0;i<app.tag_set_idx_max;i++)
		{
			if(app.btl_tag_set_tbl[i] == idx)
			{
				ret = 1;
				break;
			}
		}

		return ret;
	}

	/// <summary>
	/// Returns x unchanged; idx is not read.
	/// </summary>
	int pos_x_get(GameLib app, int idx, int x)
	{
		return x;
	}

	/// <summary>
	/// Returns y unchanged; idx is not read.
	/// </summary>
	int pos_y_get(GameLib app, int idx, int y)
	{
		return y;
	}

	/// <summary>
	/// Re-places idx in btl_act_que_tbl by its btl_act_que_time_cnt value. Characters with negative
	/// HP are left alone, but those at exactly 0 are still processed.
	/// </summary>
	void btl_que_chr_sort(GameLib app, int idx)
	{
		int i;
		int p;

		if(app.btl_chr_hp[idx] < 0)
		{
			return;
		}

		p = que_tbl_pos_get(app, idx);
		btl_que_chr_del(app, idx);

		// Scans from the last live slot (btl_chr_max minus btl_chr_death, minus 1) toward the
		// front. Entries with a smaller time count than idx move one slot back. idx is written at
		// the first slot where that test fails, or at its old position p, because the scan stops
		// there.
		for(i=app.btl_chr_max - app.btl_chr_death - 1;i>0;i--)
		{
			if((app.btl_act_que_time_cnt[idx] > app.btl_act_que_time_cnt[app.btl_act_que_tbl[i - 1]]) && (i != p))
			{
				app.btl_act_que_tbl[i] = app.btl_act_que_tbl[i - 1];
			}else{
				app.btl_act_que_tbl[i] = (short)idx;
				break;
			}
		}
	}

	/// <summary>
	/// Inflicts up to vec_max distinct random ailments on idx. The pool size cmax is 3, 4 or 5 for
	/// modes 1, 2 and 3, and 6 otherwise; mode 3 draws twice. Draws 0 to 3 call btl_status_set with
	/// a fixed code and power 100. Draws 4 and 5 inflict nothing, so with mode 0 one draw in three
	/// does nothing.
	/// </summary>
	void rand_ijyou_set(GameLib app, int idx, int mode, int wait)
	{
		int uvict;
		int uv;
		int i;
		int n;
		int vec_num;
		int vec_max = 2;
		bool[] cnt_tbl = new bool[6];
		int counter = 6;
		int cmax;
		for(i=0;i<cnt_tbl.Length;i++)
		{
			cnt_tbl[i] = false;
		}

		cmax = counter;
		vec_max = 1;

		if(mode == 1)
		{
			cmax = 3;
		}
		else if(mode == 2)
		{
			cmax = 4;
		}
		else if(mode == 3)
		{
			cmax = 5;
			vec_max = 2;
		}

		n = 0;

		uvict = idx;
		uv = idx;
		// Fills app.efe_pos, which each effect request below uses as its position.
		efe_pos_set(app, idx, 0);

		for(vec_num=0;vec_num<vec_max;vec_num++)
		{
			// Redraws until it hits an unused pool entry; cnt_tbl marks picks so mode 3's two
			// ailments differ.
			do
			{
				n = srnd(app) % cmax;
			}while(cnt_tbl[n] != false);

			app.attack_hit_flg = false;

			if(n == 0)
			{
				btl_status_set(app, uvict, 10, 100);

				// Only a status that actually landed (attack_hit_flg set by btl_status_set) arms
				// its counter and plays its effect. The 5, 5 times are replaced for enemies by
				// stat_counter_set, since slots 1, 2, 4 and 6 are all 6 or below.
				if(app.attack_hit_flg == true)
				{
					stat_counter_set(app, uvict, 2, 5, 5);
					effect_request2(KEY_DIR_SC_UP, app.efe_pos[0], app.efe_pos[1], app.efe_pos[2], uvict + 1, wait, btl_efe_size_get(app, uvict), new Vector3(0.0f, 0.0f, 0.0f), new Vector3(0.0f, 0.0f, 0.0f));
				}

			}else if(n == 1){
				btl_status_set(app, uvict, 11, 100);

				if(app.attack_hit_flg == true)
				{
					stat_counter_set(app, uvict, 4, 5, 5);
					app.btl_chr_flg[idx] |= 262144;
					effect_request2(KEY_DIR_SC_DN, app.efe_pos[0], app.efe_pos[1], app.efe_pos[2], uvict + 1, wait, btl_efe_size_get(app, uvict), new Vector3(0.0f, 0.0f, 0.0f), new Vector3(0.0f, 0.0f, 0.0f));
				}

			}else if(n == 2){
				btl_status_set(app, uvict, 9, 100);

				if(app.attack_hit_flg == true)
				{
					stat_counter_set(app, uvict, 1, 5, 5);
					effect_request2(11, app.efe_pos[0], app.efe_pos[1], app.efe_pos[2], uvict + 1, wait, btl_efe_size_get(app, uvict), new Vector3(0.0f, 0.0f, 0.0f), new Vector3(0.0f, 0.0f, 0.0f));
				}
			}else if(n == 3){
				btl_status_set(app, uvict, KEY_DIR_SC_UP, 100);

				if(app.attack_hit_flg == true)
				{
					stat_counter_set(app, uvict, 6, 5, 5);
					effect_request2(14, app.efe_pos[0], app.efe_pos[1], app.efe_pos[2], uvict + 1, wait, btl_efe_size_get(app, uvict), new Vector3(0.0f, 0.0f, 0.0f), new Vector3(0.0f, 0.0f, 0.0f));
				}
			}
			cnt_tbl[n] = true;
		}
	}

	/// <summary>
	/// Sets the first log line. A positive time gains 5 extra calls of lifetime, so 60 becomes 65.
	/// A time of 0 leaves the line hidden, because drawing and countdown test for nonzero.
	/// moji_time is always time + 5.
	/// </summary>
	void btl_msg_log_set(GameLib app, string msg, string msg2, int time)
	{
		app.btl_msg_log_tbl = msg + msg2;
		app.btl_msg_log_time = (short)time;

		if(time > 0)
		{
			app.btl_msg_log_time += 5;
		}

		app.btl_skl_msg_flg = false;
		app.moji_time = time + 5;
	}

	/// <summary>
	/// In auto mode, clears both lines and writes msg to the first line instead. Otherwise, sets
	/// only the second line with the same +5 rule.
	/// </summary>
	void btl_msg_log_set2(GameLib app, string msg, int time)
	{
		if(app.btl_auto_flg == true)
		{
			btl_msg_log_clear(app);
			btl_msg_log_set(app, msg, "", time);

		}else{
			app.btl_msg_log_tbl2 = msg;
			app.btl_msg_log_time2 = (short)time;

			if(time > 0)
			{
				app.btl_msg_log_time2 += 5;
			}

			app.moji_time = (time = time + 5);
		}
	}

	/// <summary>
	/// Counts each live line down once per call. When a line reaches 0, its text is emptied; the
	/// first line also clears btl_skl_msg_flg.
	/// </summary>
	void btl_msg_log_ctrl(GameLib app)
	{
		if(app.btl_msg_log_time > 0)
		{
			app.btl_msg_log_time--;
			if(app.btl_msg_log_time == 0)
			{
				app.btl_msg_log_tbl = "";
				app.btl_skl_msg_flg = false;
			}
		}

		if(app.btl_msg_log_time2 > 0)
		{
			app.btl_msg_log_time2--;
			if(app.btl_msg_log_time2 == 0)
			{
				app.btl_msg_log_tbl2 = "";
			}
		}
	}

	void btl_msg_log_draw(GameLib app)
	{
		int y;
		int h = 0;
		int xofset;
		int col;
		Color tmp;

		xofset = -screen_ofx;

		// The backdrop is KEY_DIR_14 tall for each live line. It starts at -screen_ofx and is 960
		// + 2·screen_ofx wide, so it covers the offset on both sides. req_col2 is saved and
		// restored so setColor(0) doesn't leak into later drawing.
		if((app.btl_msg_log_time != 0) || (app.btl_msg_log_time2 != 0))
		{
			if(app.btl_msg_log_time != 0)
			{
				h += KEY_DIR_14;
			}

			if(app.btl_msg_log_time2 != 0)
			{
				h += KEY_DIR_14;
			}

			tmp = req_col2;

			setColor(0);
			fillRect_half(xofset, 92 - screen_ofy,960 + (screen_ofx * 2), h, 70);
			req_col2 = tmp;
		}

		if(app.btl_msg_log_time != 0)
		{
			col = 0;
			// A skill message (btl_skl_msg_flg) is drawn with colour 6 instead of 0.
			if(app.btl_skl_msg_flg == true)
			{
				col = 6;
			}

			y = 0;
			_code_drawString2(app, app.btl_msg_log_tbl, 480, 92 - screen_ofy + 2 + y, col, 1, 0);
		}

		if(app.btl_msg_log_time2 != 0)
		{
			y = 0;
			// The second line moves down one row only while the first line is showing.
			if(app.btl_msg_log_time != 0)
			{
				y = KEY_DIR_14;
			}

			col = 0;
			_code_drawString2(app, app.btl_msg_log_tbl2, 480, 92 - screen_ofy + 2 + y, col, 1, 0);
		}
	}

	/// <summary>
	/// Empties both log lines and their timers and clears the three message flags.
	/// </summary>
	void btl_msg_log_clear(GameLib app)
	{
		app.btl_msg_log_tbl = "";
		app.btl_msg_log_time = 0;
		app.btl_msg_log_tbl2 = "";
		app.btl_msg_log_time2 = 0;
		app.btl_skl_msg_flg = false;
		app.btl_code_msg_draw_flg = false;
		app.auto_moji_non_kasoku_flg = false;
	}

	/// <summary>
	/// Finds a default enemy target. Mode 0 returns -1. Otherwise it scans areas 5 up to KEY_DIR_4
	/// for the first enemy without bit 131072 that matches hp_chk_mode (0 alive, 1 down) and, if
	/// forward_chk_flg is set, has pos 0. With no match it returns btl_ply_max, which callers turn
	/// into relative index 0.
	/// </summary>
	int fast_area_tag_get(GameLib app, int mode, int hp_chk_mode, int forward_chk_flg)
	{
		int i;
		int idx;
		int ret = -1;

		if(mode == 0)
		{

		}else{
			ret = app.btl_ply_max;

			for(i=5;i<KEY_DIR_4;i++)
			{
				idx = area_emy_idx_get(app, i);
				if(idx != -1)
				{
					if((app.btl_chr_flg[idx] & 131072) == 0)
					{
						if(((hp_chk_mode == 0) && (app.btl_chr_hp[idx] > 0)) || ((hp_chk_mode == 1) && (app.btl_chr_hp[idx] <= 0)))
						{
							if((forward_chk_flg == 0) || (app.btl_chr_pos[idx] == 0))
							{
								ret = idx;
								break;
							}
						}
					}
				}
			}
		}

		return ret;
	}

	/// <summary>
	/// Uses the current skill's column 3 as the target type with sel_mode 0.
	/// </summary>
	void fast_tag_set(GameLib app, int mode)
	{
		fast_tag_set_sub(app, mode, 0, skill_data_tbl[app.skillIdxSta][3]);
	}

	/// <summary>
	/// Chooses a default target and fills the target table. Mode 0 picks a party member and stores
	/// an absolute index in selUse. Any other mode picks an enemy and stores its index relative to
	/// btl_ply_max. Targets are reset first so earlier picks don't remain.
	/// </summary>
	void fast_tag_set_sub(GameLib app, int mode, int sel_mode, int target)
	{
		int i = 0;

		btl_target_reset(app);
		app.area_check = 0;

		if(mode == 0)
		{
			if(sel_mode == 0)
			{
				for(i=0;;)
				{
					// Target type 2 or skill column 11 of -2 always selects the acting character.
					if((target == 2) || (skill_data_tbl[app.skillIdxSta][11] == -2))
					{
						app.selUse = (sbyte)app.btl_act_que_tbl[0];
						break;
					}

					if(i >= 0)
					{
						if((app.btl_chr_flg[i] & 17301504) == 0)
						{
							if(app.btl_com_dat == 3)
							{
								if((item_dat_tbl[app.have_item_list[app.itemIdx]][2] == KEY_DIR_28) || (item_dat_tbl[app.have_item_list[app.itemIdx]][2] == 76))
								{
									app.selUse = (sbyte)i;
									break;
								}
							}

							// Revive-type actions take the first member who is down and lacks bit
							// 524288. Other actions take the first living member, and target types
							// 4, 5 and 6 also require pos 0. Members with any of the bits 17301504
							// are skipped.
							if(((app.btl_com_dat == 3) && ((item_dat_tbl[app.have_item_list[app.itemIdx]][2] == KEY_DIR_16) || (item_dat_tbl[app.have_item_list[app.itemIdx]][2] == KEY_DIR_17))) || (((app.btl_com_dat == 2) || (app.btl_com_dat == 10)) && (skill_data_tbl[app.skillIdxSta][8] == KEY_DIR_8)))
							{
								if((app.btl_chr_hp[i] <= 0) && ((app.btl_chr_flg[i] & 524288) == 0))
								{

									app.selUse = (sbyte)i;
									break;
								}
							}else{
								if(app.btl_chr_hp[i] > 0)
								{
									if((target == 4) || (target == 6) || (target == 5))
									{
										if(app.btl_chr_pos[i] == 0)
										{
											app.selUse = (sbyte)i;
											break;
										}
									}else{
										app.selUse = (sbyte)i;
										break;
									}
								}
							}
						}
					}

					i++;
					// After one pass without a match, it falls back to the first living unflagged
					// member. If there is none, selUse keeps its previous value.
					if(i >= app.btl_ply_max)
					{
						i = 0;

						for(i=0;i<app.btl_ply_max;i++)
						{
							if((app.btl_chr_hp[i] > 0) && ((app.btl_chr_flg[i] & 17301504) == 0))
							{
								app.selUse = (sbyte)i;
								break;
							}
						}

						break;
					}
				}
			}

			// The same item and skill kinds that chose a single ally set just that one target;
			// everything else expands through skl_target_set by target type.
			if(app.btl_com_dat == 3)
			{
				if((item_dat_tbl[app.have_item_list[app.itemIdx]][2] == KEY_DIR_28) || (item_dat_tbl[app.have_item_list[app.itemIdx]][2] == 76))
				{
					btl_target_set(app, app.selUse);

				}else if(((app.btl_com_dat == 3) && ((item_dat_tbl[app.have_item_list[app.itemIdx]][2] == KEY_DIR_16) || (item_dat_tbl[app.have_item_list[app.itemIdx]][2] == KEY_DIR_17))) || (((app.btl_com_dat == 2) || (app.btl_com_dat == 10)) && (skill_data_tbl[app.skillIdxSta][8] == KEY_DIR_8)))
				{
					btl_target_set(app, app.selUse);
				}else
				{
					skl_target_set(app, app.selUse, target);
				}

			}else if(((app.btl_com_dat == 2) || (app.btl_com_dat == 10)) && (skill_data_tbl[app.skillIdxSta][8] == KEY_DIR_8)){
				btl_target_set(app, app.selUse);

			}else{
				skl_target_set(app, app.selUse, target);
			}

			app.area_check = (sbyte)app.btl_chr_area[app.selUse];

		}else{
			// A preset choice in com_set_selUse takes priority. Otherwise target types 4 and 6
			// look only at enemies with pos 0.
			if(app.com_set_selUse != -1)
			{
				app.selUse = app.com_set_selUse;
				app.area_check = app.com_set_area_check;
			}else{
				if(sel_mode == 0)
				{
					if((target == 4) || (target == 6))
					{
						app.selUse = fast_area_tag_get(app, 1, 0, 1) - app.btl_ply_max;
					}else{
						app.selUse = fast_area_tag_get(app, 1, 0, 0) - app.btl_ply_max;
					}
				}

				if(app.selUse >= 0)
				{
					// Enemy areas are numbered from 5, so area_check is stored relative to that.
					app.area_check = (sbyte)(app.btl_chr_area[app.selUse + app.btl_ply_max] - 5);
				}else{
					app.selUse = 0;
					app.area_check = 0;
				}
			}

			skl_target_set(app, app.selUse + app.btl_ply_max, target);
		}
	}

	/// <summary>
	/// Refreshes target highlighting for the current battle phase. Phase 6 marks allies, 7 marks
	/// enemies, and 4 and 23 redraw existing marks. Phase 2 shows the preset enemy only when one is
	/// set and the actor lacks flag bit 4. tag_set_flg is always set afterwards.
	/// </summary>
	void tag_sel_draw(GameLib app)
	{
		switch(app.btl_pha)
		{
			case 6:
				btl_pha_com_sel_chr_set(app);
				break;

			case 7:
				btl_pha_com_sel_emy_set(app);
				break;

			case 4:
			case 23:
				tag_area_draw_sub(app);
				break;

			case 2:
				if((app.com_set_selUse != -1) && ((app.btl_chr_flg[app.btl_act_que_tbl[0]] & 4) == 0))
				{
					btl_chr_icade_reset(app);
					tag_area_draw(app, app.com_set_selUse + app.btl_ply_max);
				}
				break;

		}

		app.tag_set_flg = true;
	}

	/// <summary>
	/// Colours are restored before the table is rebuilt. Items take their target type from
	/// item_effect_no_tbl column 1, and skills from skill_data_tbl column 3.
	/// </summary>
	void btl_pha_com_sel_chr_set(GameLib app)
	{
		btl_target_reset(app);
		btl_chr_icade_reset(app);

		if(app.btl_com_dat == 3)
		{
			skl_target_set(app, app.selUse, item_effect_no_tbl[app.have_item_list[app.itemIdx]][1]);
			tag_area_draw_sub(app);
		}else{
			skl_target_set(app, app.selUse, skill_data_tbl[app.skillIdxSta][3]);
			tag_area_draw_sub(app);
		}
	}

	/// <summary>
	/// Dims each enemy that can't be picked to half colour, then sets targets and draws marks. For
	/// items of target type 4 to 6 and skills of type 4 or 6, non-front enemies whose size isn't 2
	/// are dimmed. For command 1 or skill type 5, enemies for which btl_atk_chk returns 0 are
	/// dimmed. Restoring colours first keeps the halving from compounding on repeated calls.
	/// </summary>
	void btl_pha_com_sel_emy_set(GameLib app)
	{
		int i;

		btl_target_reset(app);
		btl_chr_icade_reset(app);

		if(app.btl_com_dat == 3)
		{
			for(i=app.btl_ply_max;i<app.btl_chr_max;i++)
			{
				if(app.btl_chr_size[i] != 2)
				{
					if((item_effect_no_tbl[app.have_item_list[app.itemIdx]][1] >= 4) && (item_effect_no_tbl[app.have_item_list[app.itemIdx]][1] <= 6) && (app.btl_chr_pos[i] != 0))
					{
						g3d_col_set_chr(app, i, app.btl_chr_col[i, 0] * 0.5f, app.btl_chr_col[i, 1] * 0.5f, app.btl_chr_col[i, 2] * 0.5f, app.btl_chr_alpha_now[i], 0);
					}
				}
			}

			skl_target_set(app, app.selUse + app.btl_ply_max, item_effect_no_tbl[app.have_item_list[app.itemIdx]][1]);
		}else{
			for(i=app.btl_ply_max;i<app.btl_chr_max;i++)
			{
				if(((app.btl_com_dat == 1) || (skill_data_tbl[app.skillIdxSta][3] == 5)) && (btl_atk_chk(app, i) == 0))
				{
					g3d_col_set_chr(app, i, app.btl_chr_col[i, 0] * 0.5f, app.btl_chr_col[i, 1] * 0.5f, app.btl_chr_col[i, 2] * 0.5f, app.btl_chr_alpha_now[i], 0);

				}else if((app.btl_com_dat != 1) && (app.btl_chr_size[i] != 2) && ((skill_data_tbl[app.skillIdxSta][3] == 4) || (skill_data_tbl[app.skillIdxSta][3] == 6)) && (app.btl_chr_pos[i] != 0)){
					g3d_col_set_chr(app, i, app.btl_chr_col[i, 0] * 0.5f, app.btl_chr_col[i, 1] * 0.5f, app.btl_chr_col[i, 2] * 0.5f, app.btl_chr_alpha_now[i], 0);
				}
			}

			skl_target_set(app, app.selUse + app.btl_ply_max, skill_data_tbl[app.skillIdxSta][3]);
		}

		tag_area_draw_sub(app);
	}

	/// <summary>
	/// Draws a mark for each table entry that isn't -1.
	/// </summary>
	void tag_area_draw_sub(GameLib app)
	{
		for(int i=0;i<app.tag_set_idx_max;i++)
		{
			if(app.btl_tag_set_tbl[i] != -1)
			{
				tag_area_draw(app, app.btl_tag_set_tbl[i]);
			}
		}
	}

	/// <summary>
	/// Restores each character's stored colour and current alpha. Enemies are skipped when
	/// btl_short_cut_num is KEY_DIR_2 or more.
	/// </summary>
	void btl_chr_icade_reset(GameLib app)
	{
		for(int i=0;i<app.btl_chr_max;i++)
		{
			if((app.btl_short_cut_num < KEY_DIR_2) || (i < app.btl_ply_max))
			{
				g3d_col_set_chr(app, i, app.btl_chr_col[i, 0], app.btl_chr_col[i, 1], app.btl_chr_col[i, 2], app.btl_chr_alpha_now[i], 0);
			}
		}
	}
}
