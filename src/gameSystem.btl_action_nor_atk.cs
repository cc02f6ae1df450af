/*
 * Runs one actor's turn in battle through a GameLib instance: btl_data_ini resets per-action
 * state, nor_atk_tag_set chooses the targets of a normal attack and queues movement, motions, hit
 * checks and effects, and tag_req_wait_set spaces out reaction timing across those targets.
 * Helpers then read and write the same GameLib arrays, all indexed by character slot: players
 * first, then enemies from btl_ply_max on. dam_draw_req_sub adds enemy damage into dam_keep_tbl
 * and over_kill_num, which persist through chained combos. all_stat_set, para_all_down_set and
 * para_all_up_set queue status and stat changes, and ace_shade_chk decides dodges.
 */
using UnityEngine;
using System;

partial class gameSystem
{
	/// <summary>
	/// These named integers serve below as ordinary numbers. KEY_DIR_SC_UP (12) bounds every
	/// per-character array loop, KEY_DIR_8 (22) indexes sys_save, and the others appear as motion
	/// codes, status ids, stat codes and waits.
	/// </summary>
    public const int KEY_DIR_10 = 24;
    public const int KEY_DIR_11 = 25;
    public const int KEY_DIR_15 = 29;
    public const int KEY_DIR_19 = 33;
    public const int KEY_DIR_21 = 35;
    public const int KEY_DIR_23 = 37;
	/// <summary>
	/// Per-action scene references, positions and motion names; btl_data_ini sets all of them back
	/// to null, empty or zero.
	/// </summary>
	public UnityEngine.GameObject now_act_ply_obj;
	public UnityEngine.GameObject now_tag_obj;
	public string del_motion_name;
	public UnityEngine.Vector3 now_act_ply_pos;
	public UnityEngine.Vector3 now_tag_pos;
	public string now_ply_motion_name;
	public UnityEngine.Vector3 now_act_ply_scale;
	public UnityEngine.GameObject gcam_kp;
	public UnityEngine.Vector3 def_cam_pos;
	public UnityEngine.Quaternion def_cam_rot;
	/// <summary>
	/// Holds effect counters, a wait offset and the one_draw_efe_idx slots, all reset by
	/// btl_data_ini for each action.
	/// </summary>
	/// <summary>
	/// Rows are indexed by app.skillIdxSta; tag_emy_chr_chg_chk reads columns 2, 3 and 8.
	/// </summary>
	private int[] tag_idx;
	/// <summary>
	/// The row is picked by the item id in have_item_list[itemIdx], and column 2 is tested as a
	/// bitmask.
	/// </summary>
	private int[][] item_effect_no_tbl = System.Linq.Enumerable.ToArray(System.Linq.Enumerable.Select(System.Linq.Enumerable.Range(0, 600), i => i == 1 ? new int[] {0, 0, 1, 0, 0} : new int[5]));	// placeholder: items 0-599 with no battle effect, but item 1 (the map script's): one target (range 0), a heal (bit 1)
	/// <summary>
	/// Returns the target index actually used, which can differ from the argument when the actor
	/// has status bit 8192. Targets are filled by skl_target_set, and every non -1 entry in
	/// btl_tag_set_tbl gets a hit check and an effect.
	/// </summary>
	private int nor_atk_tag_set(gameSystem.GameLib app, int act_chr_idx, int tag_idx)
	{
		int i;
		int hani_type;
		// Entry 0 is sent alone through btl_animation_req; for i from 1 to 4, entries i*2 and
		// i*2+1 go to btl_animation_req2 as a motion and its last argument.
		int[] anim_tbl = new int[] {KEY_DIR_SC_DN, 0, 10, 10, 11, KEY_DIR_SC_DN, KEY_DIR_SC_UP, KEY_DIR_4, 0, KEY_DIR_16};
		// Targets are cleared first so that skl_target_set builds this action's list from nothing.
		btl_target_reset(app);
		if ((app.btl_chr_stat[act_chr_idx] & 8192) != 0) {
			tag_idx = (short) konran_skl_tag_chk(app, act_chr_idx, tag_idx, 0);
		}
		// The equipment checks run in the order 1, 0, 2, and the first match wins, giving range
		// type 12, 7 or 10; with no match the range type stays 0.
		hani_type = 0;
		if (atk_hani_chg_soubi_chk(app, app.btl_act_que_tbl[0], 1) != 0) {
			hani_type = KEY_DIR_SC_UP;
		}
		else if (atk_hani_chg_soubi_chk(app, app.btl_act_que_tbl[0], 0) != 0) {
			hani_type = 7;
		}
		else if (atk_hani_chg_soubi_chk(app, app.btl_act_que_tbl[0], 2) != 0) {
			hani_type = 10;
		}
		skl_target_set(app, tag_idx, hani_type);
		// Any target count other than one zeroes atk_btl_wait and queues no approach movement.
		if (app.tag_set_idx_max != 1) {
			app.atk_btl_wait = 0;
		}
		else if (app.btl_tag_set_tbl[0] >= app.btl_ply_max && act_chr_idx < app.btl_ply_max && (UnityEngine.Object) GSYS.cobj_data_obj[9 + app.btl_tag_set_tbl[0] - app.btl_ply_max] != (UnityEngine.Object) null && (UnityEngine.Object) GSYS.cobj_data_obj[0 + app.scr_hensu[269 + app.btl_act_que_tbl[0]]] != (UnityEngine.Object) null) {
			UnityEngine.Vector3 tag_pos = GSYS.cobj_data_obj[9 + app.btl_tag_set_tbl[0] - app.btl_ply_max].transform.position;
			UnityEngine.Vector3 home_pos = GSYS.cobj_data_obj[0 + app.scr_hensu[269 + app.btl_act_que_tbl[0]]].transform.position;
			if (app.btl_act_que_tbl[0] < app.btl_ply_max) {
				tag_pos.z = tag_pos.z + 15f;
			}
			// The stop point moves left by 1 plus a width-scaled term: width 200 gives 200*105/100
			// = 210, and 210/200 = 1.05, so x falls by 2.05.
			tag_pos.x -= 1f + app.btl_chr_width[app.btl_tag_set_tbl[0]] * 105 / 100 / 200f;
			if (app.scr_hensu[317] == 999) {
				tag_pos.y += 2f;
			}
			// An actor whose scr_hensu value is 3 does not move. Otherwise two requests go out, to
			// the target and then back home, and they differ only in the last argument (18 or 10)
			// according to the three-part condition.
			if (app.scr_hensu[269 + app.btl_act_que_tbl[0]] != 3) {
				if (!app.btl_auto_flg_chg_chk_flg && app.sys_save[KEY_DIR_8] == 1 && !app.btl_auto_flg) {
					btl_chr_trans_req_set(app, app.btl_act_que_tbl[0], tag_pos, 10f, app.atk_btl_wait, 0);
					btl_chr_trans_req_set(app, app.btl_act_que_tbl[0], home_pos, 10f, app.atk_btl_wait, KEY_DIR_4);
				}
				else {
					btl_chr_trans_req_set(app, app.btl_act_que_tbl[0], tag_pos, 10f, app.atk_btl_wait, 0);
					btl_chr_trans_req_set(app, app.btl_act_que_tbl[0], home_pos, 10f, app.atk_btl_wait, 10);
				}
			}
		}
		// The same three-part condition also picks the motion set here, the effect offset below
		// and whether tag_req_wait_set does anything.
		if (!app.btl_auto_flg_chg_chk_flg && app.sys_save[KEY_DIR_8] == 1 && !app.btl_auto_flg) {
			i = 0;
			for (; i < 5; i++) {
				if (i == 0) {
					btl_animation_req(app.scr_hensu[269 + act_chr_idx], anim_tbl[i], 0f, 0);
				}
				else {
					btl_animation_req2(app, app.scr_hensu[269 + act_chr_idx], anim_tbl[i * 2], 0f, 0, anim_tbl[i * 2 + 1]);
				}
			}
		}
		else {
			// Without the condition, a shorter three-step motion queue is used: 11, then 12 with
			// 3, then 0 with 10.
			btl_animation_req(app.scr_hensu[269 + act_chr_idx], 11, 0f, 0);
			btl_animation_req2(app, app.scr_hensu[269 + act_chr_idx], KEY_DIR_SC_UP, 0f, 0, 3);
			btl_animation_req2(app, app.scr_hensu[269 + act_chr_idx], 0, 0f, 0, 10);
		}
		i = 0;
		for (; i < app.tag_set_idx_max; i++) {
			if (app.btl_tag_set_tbl[i] != -1) {
				// atk_hit_chk leaves its result in app.attack_hit_flg, which is copied at once
				// into the target's own nor_atk_hit_flg slot before the next target overwrites it.
				atk_hit_chk(app, act_chr_idx, app.btl_tag_set_tbl[i], 0);
				app.nor_atk_hit_flg[app.btl_tag_set_tbl[i]] = app.attack_hit_flg;
				if (!app.btl_auto_flg_chg_chk_flg && app.sys_save[KEY_DIR_8] == 1 && !app.btl_auto_flg) {
					// The target is passed 1-based, and the last argument is 0 or -7 according to
					// the condition.
					app.battle_efe_idx = (short) btl_nor_atk_efe_set(app, act_chr_idx, app.btl_tag_set_tbl[i] + 1, 0);
				}
				else {
					app.battle_efe_idx = (short) btl_nor_atk_efe_set(app, act_chr_idx, app.btl_tag_set_tbl[i] + 1, -7);
				}
				// Draws and discards one srnd value per target, which moves the random sequence on
				// by the number of targets.
				srnd(app);
			}
		}
		return tag_idx;
	}
	private void tag_req_wait_reset(gameSystem.GameLib app)
	{
		// Only the first 12 character slots are cleared.
		for (int i = 0; i < KEY_DIR_SC_UP; i++) {
			app.btl_req_wait_time[i] = 0;
		}
	}
	/// <summary>
	/// Gives each targeted character a reaction delay, 6 apart, in area order on the target's side.
	/// Players use areas 0 up to btl_ply_max and enemies use areas 5 to 10. Example: targets in
	/// areas 5 and 7 get waits 0 and 6. When the condition fails, nothing is written and the old
	/// waits stay.
	/// </summary>
	private void tag_req_wait_set(gameSystem.GameLib app, int tag)
	{
		int i;
		int area;
		int area_sta;
		int area_end;
		int emy;
		int wait = 0;
		if (!app.btl_auto_flg_chg_chk_flg && app.sys_save[KEY_DIR_8] == 1 && !app.btl_auto_flg) {
			i = 0;
			for (; i < KEY_DIR_SC_UP; i++) {
				// The check flags make sure a character takes only one wait slot, even if it
				// appears more than once in btl_tag_set_tbl.
				app.btl_req_wait_time_chk[i] = false;
			}
			area_sta = 0;
			area_end = 0 + app.btl_ply_max;
			if (tag >= app.btl_ply_max) {
				area_sta = 5;
				area_end = 11;
			}
			for (area = area_sta; area < area_end; area++) {
				emy = area_emy_idx_get(app, area);
				if (emy != -1) {
					i = 0;
					for (; i < app.tag_set_idx_max; i++) {
						if (app.btl_tag_set_tbl[i] == emy && !app.btl_req_wait_time_chk[emy]) {
							app.btl_req_wait_time[emy] = (sbyte) wait;
							app.btl_req_wait_time_chk[emy] = true;
							// At most six areas are scanned, so the largest wait is 30, which fits
							// the sbyte cast.
							wait += 6;
							break;
						}
					}
				}
			}
		}
	}
	/// <summary>
	/// Returns 1 when the target may be switched and 0 when it may not. Items are judged by a bit
	/// mask; skills are judged by columns 2, 3 and 8 of their table row.
	/// </summary>
	private int tag_emy_chr_chg_chk(gameSystem.GameLib app)
	{
		int ret = 1;
		if (app.selBtl == 2) {
			if ((item_effect_no_tbl[app.have_item_list[app.itemIdx]][2] & 1075511808) != 0) {
				ret = 0;
			}
		}
		else if (app.selBtl == 99 || app.selBtl == 3 || app.selBtl == 99) {
			if (app.skillIdxSta >= 173 && app.skillIdxSta < 173) {
				ret = 0;
			}
			else {
				// Returns 0 for these target-type combinations only when at most one character
				// counts as living for living_chr_get(app, 0) and the skill index is from 108 to
				// 172.
				if ((skill_data_tbl[app.skillIdxSta][3] == KEY_DIR_SC_DN || skill_data_tbl[app.skillIdxSta][3] == KEY_DIR_1 || skill_data_tbl[app.skillIdxSta][3] == 11 || skill_data_tbl[app.skillIdxSta][3] == 8 || skill_data_tbl[app.skillIdxSta][3] == 6 || (skill_data_tbl[app.skillIdxSta][2] == 2 && skill_data_tbl[app.skillIdxSta][3] == KEY_DIR_SC_UP || skill_data_tbl[app.skillIdxSta][2] == 1 && skill_data_tbl[app.skillIdxSta][3] == KEY_DIR_SC_UP))
					&& living_chr_get(app, 0) <= 1 && app.skillIdxSta >= 108 && app.skillIdxSta < 173) {
					ret = 0;
				}
				else if (skill_data_tbl[app.skillIdxSta][8] == KEY_DIR_8 || skill_data_tbl[app.skillIdxSta][8] == 60 || skill_data_tbl[app.skillIdxSta][8] == 147 || skill_data_tbl[app.skillIdxSta][8] == 85 || skill_data_tbl[app.skillIdxSta][8] == 176 || skill_data_tbl[app.skillIdxSta][8] == 92 || skill_data_tbl[app.skillIdxSta][8] == 67 || skill_data_tbl[app.skillIdxSta][3] == 2 || skill_data_tbl[app.skillIdxSta][8] == 224 || skill_data_tbl[app.skillIdxSta][8] == 166 || skill_data_tbl[app.skillIdxSta][8] == 94 || skill_data_tbl[app.skillIdxSta][8] == KEY_DIR_23 || skill_data_tbl[app.skillIdxSta][8] == KEY_DIR_22 || skill_data_tbl[app.skillIdxSta][8] == 151) {
					ret = 0;
				}
				else if (skill_data_tbl[app.skillIdxSta][3] == 4 || skill_data_tbl[app.skillIdxSta][3] == 6 || skill_data_tbl[app.skillIdxSta][3] == 5) {
					ret = 0;
					for (int i = 0; i < app.btl_ply_max; i++) {
						if (app.btl_chr_pos[i] == 0 && app.btl_chr_hp[i] > 0) {
							ret = 1;
							break;
						}
					}
				}
			}
		}
		return ret;
	}
	/// <summary>
	/// Prepares state for the actor at btl_act_que_tbl[0]. Turn counting, per-turn damage records
	/// and combo counters change only when bit 4 of btl_chr_flg is clear; combo-sensitive state
	/// survives while bcombo_ply_flg is set.
	/// </summary>
	private void btl_data_ini(gameSystem.GameLib app)
	{
		app.btl_auto_flg = app.btl_auto_flg_keep;
		app.trans_action_time = 0;
		app.trans_chg_flg = false;
		app.ret_btl_pha_idx = 0;
		app.skillIdxSta = 0;
		app.moji_time = 0;
		app.btl_moji_flg = 0;
		app.selBtl = 4;
		app.selBtlBk = 4;
		app.other_flg = 0;
		app.btlemyTime = 0;
		app.itemIdx = 0;
		app.itemIdxSta = 0;
		app.nor_atk_num = 1;
		int i;
		if ((app.btl_chr_flg[app.btl_act_que_tbl[0]] & 4) == 0) {
			// The turn count does not rise during a combo or for turn_through_chr.
			if (!app.bcombo_ply_flg && app.turn_through_chr != app.btl_act_que_tbl[0]) {
				app.btl_chr_turn[app.btl_act_que_tbl[0]]++;
				if (app.btl_act_que_tbl[0] >= app.btl_ply_max) {
					if (app.btl_act_que_tbl[0] == app.btl_ply_max + 999) {
						i = app.btl_ply_max;
						for (; i < app.btl_chr_max; i++) {
							if (app.btl_chr_hp[i] <= 0) {
								app.btl_chr_death_turn[i - app.btl_ply_max]++;
							}
						}
					}
					// The enemy's think tables for this slot are cleared so its next choice starts
					// fresh.
					i = 0;
					for (; i < 5; i++) {
						app.emy_chk_think_target[app.btl_act_que_tbl[0] - app.btl_ply_max, 0, i] = 0;
						app.emy_chk_think_skill[app.btl_act_que_tbl[0] - app.btl_ply_max, 0] = -1;
					}
				}
				else {
					// Equipment effect 103 adds 5 to the gauge instead of 1.
					if (soubi_kouka_chk(app, app.btl_act_que_tbl[0], 103) != 0) {
						tr_gauge_add(app, 5, app.btl_act_que_tbl[0]);
					}
					else {
						tr_gauge_add(app, 1, app.btl_act_que_tbl[0]);
					}
					// The charged flag is kept only when pre_guard_set is 2.
					if (app.btl_chr_pre_guard_set[app.btl_act_que_tbl[0]] != 2) {
						app.btl_chr_charged_flg[app.btl_act_que_tbl[0]] = 0;
					}
				}
				app.btl_all_trun++;
				// keep_act_chr_idx still holds the previous actor here, because it is overwritten
				// only below. A new damage high is kept only if that actor was a player.
				if (app.keep_act_chr_idx < app.btl_ply_max && app.btl_high_total_dam2 < app.btl_total_dam2) {
					app.btl_high_total_dam2 = app.btl_total_dam2;
				}
				app.btl_total_dam2 = 0L;
			}
			if (!app.skl_combo_num_flg && !app.bcombo_ply_flg) {
				app.skl_combo_num = 0;
				app.skl_combo_draw_num_sub = app.skl_combo_draw_num = 0;
			}
		}
		else if (app.keep_act_chr_idx != app.btl_act_que_tbl[0] && !app.skl_combo_num_flg && !app.bcombo_ply_flg) {
			app.skl_combo_num = 0;
			app.skl_combo_draw_num_sub = app.skl_combo_draw_num = 0;
		}
		if (app.btl_code_msg_draw_flg) {
			btl_msg_log_clear(app);
		}
		// Records the current actor after every comparison against the previous one is done.
		app.keep_act_chr_idx = (sbyte) app.btl_act_que_tbl[0];
		i = 0;
		for (; i < 5; i++) {
			app.renkei_atk_clr_flg[i] = false;
		}
		i = 0;
		for (; i < KEY_DIR_SC_UP; i++) {
			app.btl_chr_drain_damage[i] = 0;
			app.btl_req_wait_time[i] = 0;
			app.buki_kouka_chk_flg[i] = false;
			app.tuigeki_tag_keep[i] = 0;
		}
		// Outside combos, damage and overkill tallies restart each action; within a combo they
		// keep adding up, and moji_time and btlaniTime start at 30.
		if (!app.bcombo_ply_flg) {
			i = 0;
			for (; i < KEY_DIR_SC_UP; i++) {
				app.dam_keep_tbl[i] = 0;
				app.over_kill_num[i] = 0;
			}
			app.btl_auto_flg_chg_chk_flg = false;
			app.subsuteyu_flg = false;
			app.skill_act_flg = false;
			app.skl_death_set_flg = false;
			app.bcombo_num_idx = 0;
			app.stan_chk_dam_idx = -1;
		}
		else {
			app.moji_time = app.btlaniTime = KEY_DIR_16;
		}
		app.emy_attack_flg = false;
		app.btl_damage_point = 0;
		app.battle_efe_idx = -1;
		app.selUse = 0;
		app.damage_wait = 0;
		shared_data.effect_data_num = 0;
		app.reflect_cnt = 0;
		app.reflect_cnt_keep = 0;
		app.double_atk_death_time = -1;
		app.efe_chk_cnt = app.mov_chk_cnt = 0;
		app.btlaniTime2 = -1;
		app.btl_shouhi_hp = app.btl_shouhi_ep = 0;
		i = 0;
		// Clears 16 steal slots, each to item -1 and an empty message.
		for (; i < KEY_DIR_2; i++) {
			app.steal_item_no[i] = -1;
			app.steal_msg[i] = string.Empty;
		}
		app.kibako_idx = 0;
		app.top_tag_idx = -1;
		app.get_bskill_num = -1;
		app.dam_req_num = 0;
		app.dam_req_idx = -1;
		app.steal_msg_idx = app.steal_msg_draw_idx = 0;
		shared_data.wait_ofs = 0;
		app.ref_dam_pt = 0;
		app.btl_keep_sp = 0;
		app.btl_keep_bp = 0;
		app.stan_button_draw_time = 0;
		app.btl_menu_flg = false;
		app.kaiwa_flg = false;
		app.inferno_flg = false;
		app.d_dnt_chk = false;
		app.esc_win_flg = false;
		app.death_set_flg = false;
		app.non_act_flg = false;
		app.mahi_sleep_flg = false;
		app.rand_dam_req_flg = false;
		app.dam_limit_flg = false;
		app.dam_ref_flg = false;
		app.non_pos_reset_flg = false;
		app.ran_dam_flg = false;
		app.nor_atk_heel_flg = false;
		app.tag_set_flg = false;
		app.nakama_kougeki_flg = false;
		app.steal_msg_flg = false;
		app.semi_auto_flg = false;
		app.trust_skill_flg = false;
		app.she_hit_flg = false;
		app.jyogai_flg = false;
		app.atk_tuigeki_flg = false;
		shared_data.efe_chr_draw_flg = 0;
		app.now_turn_chr = app.btl_act_que_tbl[0];
		app.item_show_mode = 0;
		if (!app.bcombo_ply_flg) {
			app.skl_combo_num_flg = false;
		}
		app.skill_miss_flg = false;
		if (app.btl_act_que_tbl[0] < app.btl_ply_max) {
			sel_ctrl_sub_init(app, 0, app.selBtl, 5, 1, 1);
		}
		if (app.btl_msg_log_time < 0 && !app.bcombo_ply_flg) {
			btl_msg_log_clear(app);
		}
		i = 0;
		// Clears all 35 one-draw effect slots to -1.
		for (; i < KEY_DIR_21; i++) {
			shared_data.one_draw_efe_idx[i] = -1;
		}
		app.ply_stat_draw_flg = 1;
		app.dam_ref_cnt = 0;
		app.skill_dam_up_flg = false;
		app.atk_critical_flg = false;
		app.hoshoku_flg = false;
		app.ncall_idx = 0;
		app.btl_counter_use_idx = -1;
		app.btl_emy_sum_damage = 0;
		app.btl_skill_idx_bak = -1;
		app.btl_acm_mov_wait = 0;
		app.death_voi_wait = 0;
		app.atk_hit_draw_flg = app.atk_hit_draw_flg2 = false;
		app.atk_hit_draw_flg_chk = app.atk_hit_draw_flg_chk2 = false;
		app.dam_draw_num = 0;
		app.btl_efe_cam_roll_flg = false;
		app.tag_chg_flg = false;
		app.atk_rot_req_flg = false;
		app.tag_area_draw_wait = 0;
		app.drop_item_msg_idx = 0;
		app.keep_atk_wait = app.keep_snd_wait = 0;
		app.btl_com_pha = 0;
		app.btl_over_kill_max = 0;
		app.btl_damage_max = 0;
		app.btl_item_use_cnt = 0;
		app.kp_tag_lock_idx = -1;
		app.btl_menu_move_set_time = 0;
		app.voice_req_dat = -1;
		app.voice_req_wait = 0;
		app.ran_critical_flash_wait = 0;
		app.learning_skill_no = -1;
		app.learning_msg_wait = 0;
		app.moshasu_chg_idx = 0;
		app.moshasu_wait = 0;
		app.tuigeki_tag_keep_idx = 0;
		app.brave_arts_use = false;
		app.btl_menu_move_set_flg = false;
		app.dcounter_end_flg = false;
		app.dcounter_chk_flg = false;
		app.hinshi_hit_flg = false;
		now_act_ply_obj = now_tag_obj = null;
		del_motion_name = string.Empty;
		now_act_ply_pos = now_tag_pos = now_act_ply_scale = UnityEngine.Vector3.zero;
		now_ply_motion_name = string.Empty;
		// From the second turn on, voices are released and a full collection runs. The second
		// GC.Collect reclaims objects whose finalizers ran during WaitForPendingFinalizers.
		if (app.btl_all_trun > 1) {
			btl_voi_all_release();
			System.GC.Collect();
			System.GC.WaitForPendingFinalizers();
			System.GC.Collect();
		}
		app.atk_spd_up_flg = false;
		app.efe_req_wait_chk = false;
		app.two_active_flg = false;
		app.kiri_kouka_set_flg = false;
		app.stat_wep_kouka_chk = false;
		app.blvup_efe_req_flg = false;
		app.tap_key_select = false;
		app.pre_action_csr = 5;
		app.taihou_csr_flg = 0;
		app.skill_use_flg = false;
	}
	/// <summary>
	/// Returns 0 if any living player slot maps to chr through scr_hensu[269 + slot], and 1
	/// otherwise, including when btl_ply_max is 0.
	/// </summary>
	private int chr_death_get(gameSystem.GameLib app, int chr)
	{
		int i;
		int ret = 1;
		for (i = 0; i < app.btl_ply_max; i++) {
			if (app.btl_chr_hp[i] > 0 && app.scr_hensu[269 + i] == chr) {
				ret = 0;
				break;
			}
		}
		return ret;
	}
	/// <summary>
	/// Negative dam is damage and positive dam is healing. The returned value is what is added into
	/// dam_keep_tbl, and for an overkilled player it is the scaled-down amount.
	/// </summary>
	private int dam_draw_req_sub(gameSystem.GameLib app, int idx, int dam, int wait, int dam_flg)
	{
		int flg = KEY_DIR_8;
		if (dam_flg != 0) {
			flg = dam_flg;
		}
		// Once a character is overkilled, further damage first draws a 0 with flag 21, and the
		// real figure follows 4 frames later. For enemies this happens only when scr_hensu[317]
		// and the enemy number are not 999.
		if (app.over_kill_num[idx] != 0 && dam < 0 && (idx >= app.btl_ply_max && app.scr_hensu[317] != 999 && app.btl_emy_no[idx - app.btl_ply_max] != 999 && app.btl_emy_no[idx - app.btl_ply_max] != 999 && app.btl_emy_no[idx - app.btl_ply_max] != 999 && app.btl_emy_no[idx - app.btl_ply_max] != 999 || idx < app.btl_ply_max)) {
			dam_draw_req(app, idx, 0, KEY_DIR_7, 10, wait);
			if (idx < app.btl_ply_max) {
				// Player overkill damage is divided by 20 with C# truncation and never shown as 0:
				// -45 becomes -2, and -10 becomes 0 and then -1.
				dam /= KEY_DIR_6;
				if (dam == 0) {
					dam = -1;
				}
				dam_draw_req(app, idx, dam, KEY_DIR_6, 14, wait + 4);
			}
			else {
				dam = dam_draw_req(app, idx, dam, flg, 14, wait + 4);
			}
		}
		else {
			dam = dam_draw_req(app, idx, dam, flg, 14, wait);
		}
		// Only enemies that non_death_chk returns 0 for are tallied, and flags 1, 27, 28 and 29
		// are never counted.
		if (dam != 0 && non_death_chk(app, idx) == 0 && flg != 1 && flg != KEY_DIR_13 && flg != KEY_DIR_15 && flg != KEY_DIR_14 && idx >= app.btl_ply_max) {
			// After the first overkill only damage adds up. Before it, healing lowers the tally,
			// since dam*-1 turns +200 into -200.
			if (app.over_kill_num[idx] == 0 || dam < 0) {
				app.dam_keep_tbl[idx] += dam * -1;
				if (app.dam_keep_tbl[idx] > 99999999) {
					app.dam_keep_tbl[idx] = 99999999;
				}
				// Flag 8 caps the tally at hp-1 until the first overkill, so that flag alone can
				// never start one.
				if (flg == 8 && app.over_kill_num[idx] == 0 && app.btl_chr_hp[idx] <= app.dam_keep_tbl[idx]) {
					app.dam_keep_tbl[idx] = app.btl_chr_hp[idx] - 1;
				}
				// Example: hp 1000 with a tally of 1200 adds one overkill per qualifying hit.
				// Flags 24, 8 and 30 never add one.
				if (app.btl_chr_hp[idx] <= app.dam_keep_tbl[idx] && flg != KEY_DIR_10 && flg != 8 && flg != KEY_DIR_16) {
					app.over_kill_num[idx]++;
				}
			}
		}
		return dam;
	}
	/// <summary>
	/// Only the first roll (status 10 at rnd percent) decides whether anything applies; the later
	/// statuses use 200. Later calls can overwrite attack_hit_flg, so hit restores it to true at
	/// the end. An unknown mode leaves it false.
	/// </summary>
	private void all_stat_set(gameSystem.GameLib app, int idx, int mode, int rnd, int wait)
	{
		int hit = 0;
		int stat_cnt = 5;
		int stat_cnt2 = 5;
		app.attack_hit_flg = false;
		if (mode == 0) {
			btl_status_set(app, idx, 10, rnd);
			if (app.attack_hit_flg) {
				hit = 1;
				stat_counter_set(app, idx, 2, stat_cnt, stat_cnt2);
				btl_status_set(app, idx, 9, 200);
				stat_counter_set(app, idx, 1, stat_cnt, stat_cnt2);
				btl_mini_dat_set(app, idx);
				efe_pos_set(app, idx, 0);
			}
		}
		else if (mode == 1) {
			btl_status_set(app, idx, 10, rnd);
			if (app.attack_hit_flg) {
				hit = 1;
				stat_counter_set(app, idx, 2, stat_cnt, stat_cnt2);
				btl_status_set(app, idx, 9, 200);
				stat_counter_set(app, idx, 1, stat_cnt, stat_cnt2);
				btl_status_set(app, idx, 11, 200);
				stat_counter_set(app, idx, 4, stat_cnt, stat_cnt2);
				app.btl_chr_flg[idx] |= 262144;
				btl_status_set(app, idx, KEY_DIR_SC_DN, 200);
				stat_counter_set(app, idx, KEY_DIR_23, stat_cnt, stat_cnt2);
				btl_status_set(app, idx, KEY_DIR_1, 200);
				stat_counter_set(app, idx, KEY_DIR_24, stat_cnt, stat_cnt2);
				efe_pos_set(app, idx, 0);
			}
		}
		else if (mode == 2) {
			btl_status_set(app, idx, 10, rnd);
			if (app.attack_hit_flg) {
				hit = 1;
				stat_counter_set(app, idx, 2, stat_cnt, stat_cnt2);
				btl_status_set(app, idx, 9, 200);
				stat_counter_set(app, idx, 1, stat_cnt, stat_cnt2);
				btl_status_set(app, idx, KEY_DIR_SC_UP, 200);
				stat_counter_set(app, idx, 6, stat_cnt, stat_cnt2);
				btl_status_set(app, idx, 11, 200);
				stat_counter_set(app, idx, 4, stat_cnt, stat_cnt2);
				app.btl_chr_flg[idx] |= 262144;
				efe_pos_set(app, idx, 0);
				// Mode 2 also lowers stats by 25 with a certain roll, starting 24 frames after
				// wait.
				para_all_down_set(app, idx, KEY_DIR_11, 200, wait + KEY_DIR_10, 0);
			}
		}
		if (hit == 1) {
			app.attack_hit_flg = true;
		}
	}
	private void para_all_down_set(gameSystem.GameLib app, int idx, int dat, int rnd, int wait, int mode)
	{
		// An rnd of 100 or more passes whenever srnd returns a non-negative value; a failed roll
		// leaves attack_hit_flg as it was.
		if (srnd(app) % 100 < rnd) {
			int limit = -25;
			if (!app.btl_esc_flg && idx >= app.btl_ply_max && rnd != 200) {
				limit = -25;
			}
			// dat is negated, so dat 25 queues a change of -25, with a floor of -25 passed as
			// limit.
			int down_val = dat * -1;
			// Mode 2 lowers stat codes 4, 5 and 6; the other modes lower 4, 5 and 7, plus 6 at
			// wait+18 unless the mode is 1. The changes are staggered 6 frames apart.
			if (mode == 2) {
				para_chg_dat_set(app, idx, down_val, wait, 4, 5, 8, KEY_DIR_1, limit, 1);
				para_chg_dat_set(app, idx, down_val, wait + 6, 5, 5, 8, KEY_DIR_2, limit, 1);
				para_chg_dat_set(app, idx, down_val, wait + KEY_DIR_SC_UP, 6, 5, 8, KEY_DIR_3, limit, 1);
			}
			else {
				para_chg_dat_set(app, idx, down_val, wait, 4, 5, 8, KEY_DIR_1, limit, 1);
				para_chg_dat_set(app, idx, down_val, wait + 6, 5, 5, 8, KEY_DIR_2, limit, 1);
				para_chg_dat_set(app, idx, down_val, wait + KEY_DIR_SC_UP, 7, 5, 8, KEY_DIR_4, limit, 1);
				if (mode != 1) {
					para_chg_dat_set(app, idx, down_val, wait + KEY_DIR_4, 6, 5, 8, KEY_DIR_3, limit, 1);
				}
			}
			app.attack_hit_flg = true;
		}
	}
	private void para_all_up_set(gameSystem.GameLib app, int idx, int dat, int wait)
	{
		// Raises stat codes 0 to 3 by dat at waits 0, 6, 12 and 18 after wait, passing 25 as the
		// limit.
		para_chg_dat_set(app, idx, dat, wait, 0, 5, 8, 11, KEY_DIR_11, 1);
		para_chg_dat_set(app, idx, dat, wait + 6, 1, 5, 8, KEY_DIR_SC_UP, KEY_DIR_11, 1);
		para_chg_dat_set(app, idx, dat, wait + KEY_DIR_SC_UP, 2, 5, 8, KEY_DIR_SC_DN, KEY_DIR_11, 1);
		para_chg_dat_set(app, idx, dat, wait + KEY_DIR_4, 3, 5, 8, 14, KEY_DIR_11, 1);
	}
	/// <summary>
	/// Returns 0 when equipment effect 69 is present, and 1 otherwise.
	/// </summary>
	private int fly_down_chk(gameSystem.GameLib app, int idx)
	{
		int ret = 1;
		if (soubi_kouka_chk(app, idx, 69) != 0) {
			ret = 0;
		}
		return ret;
	}
	/// <summary>
	/// Returns 1 and plays a dodge effect (437 for players, 440 for enemies) when the command type
	/// and the character's flags or equipment allow it. For commands 1 and 9, the flg3 bit counts
	/// only in mode 0, and equipment 126 counts only for command 9 when brave arts are not in use.
	/// </summary>
	private int ace_shade_chk(gameSystem.GameLib app, int idx, int mode)
	{
		int ret = 0;
		if (app.btl_com_dat == 2) {
			if ((app.btl_chr_flg[idx] & 17317888) != 0 || soubi_kouka_chk(app, idx, 65) != 0) {
				ret = 1;
				efe_pos_set(app, idx, 0);
				if (idx < app.btl_ply_max) {
					effect_request(437, app.efe_pos[0], app.efe_pos[1], app.efe_pos[2], idx + 1, 0, btl_efe_size_get(app, idx), tag_pos_vec_get(app, idx), tag_pos_vec_get(app, idx));
				}
				else {
					effect_request(440, app.efe_pos[0], app.efe_pos[1], app.efe_pos[2], idx + 1, 0, btl_efe_size_get(app, idx), tag_pos_vec_get(app, idx), tag_pos_vec_get(app, idx));
				}
			}
		}
		else if (app.btl_com_dat == 9 || app.btl_com_dat == 1) {
			if ((app.btl_chr_flg3[idx] & 1048576) != 0 && mode == 0 || app.btl_com_dat == 9 && soubi_kouka_chk(app, idx, 126) != 0 && !app.brave_arts_use) {
				ret = 1;
				efe_pos_set(app, idx, 0);
				if (idx < app.btl_ply_max) {
					effect_request(437, app.efe_pos[0], app.efe_pos[1], app.efe_pos[2], idx + 1, 0, btl_efe_size_get(app, idx), tag_pos_vec_get(app, idx), tag_pos_vec_get(app, idx));
				}
				else {
					effect_request(440, app.efe_pos[0], app.efe_pos[1], app.efe_pos[2], idx + 1, 0, btl_efe_size_get(app, idx), tag_pos_vec_get(app, idx), tag_pos_vec_get(app, idx));
				}
			}
		}
		return ret;
	}
	private void bad_stat_del(gameSystem.GameLib app, int idx)
	{
		// Only negative modifiers are raised to 0; positive boosts stay as they are.
		if (app.btl_chr_add_agl[idx] < 0) {
			app.btl_chr_add_agl[idx] = 0;
		}
		if (app.btl_chr_add_str[idx] < 0) {
			app.btl_chr_add_str[idx] = 0;
		}
		if (app.btl_chr_add_def[idx] < 0) {
			app.btl_chr_add_def[idx] = 0;
		}
		if (app.btl_chr_add_mnd[idx] < 0) {
			app.btl_chr_add_mnd[idx] = 0;
		}
		// btl_stat_flg_set is then called with bits 16, 32, 64 and 128, each in mode 1.
		btl_stat_flg_set(app, idx, KEY_DIR_2, 1);
		btl_stat_flg_set(app, idx, KEY_DIR_18, 1);
		btl_stat_flg_set(app, idx, USER_KEY_BUTTON_MAX, 1);
		btl_stat_flg_set(app, idx, 128, 1);
	}
}
