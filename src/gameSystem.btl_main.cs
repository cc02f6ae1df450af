/*
 * The battle's every-frame driver. pha_btl calls btl_main once a frame while gamPha is 34; it runs
 * the step of the current btl_pha: the opening, the gauges, the party's command and target input,
 * the action being played out (attacks, items, skills, flight), the turn end, enemy events and the
 * result screen. The battle leaves through gamPha KEY_DIR_ASTER (47) after a victory or a flight and
 * KEY_DIR_24 (38) when the party is wiped out. Skills are resolved here too: one declared with
 * btl_skill_use_dat_set or chosen by an enemy keeps bit 4 of btl_chr_flg and goes off at its user's
 * next turn through btl_skill_act_set and btl_skill_hit_set.
 */
using UnityEngine;

public partial class gameSystem
{
	private int	btl_result_exp_rest;		// experience the result screen has still to hand out

	void btl_main(GameLib app)
	{
		int a, sel;
		// The tactics menu opened from the command column runs instead of the battle until it is left.
		if (app.btl_jump != 0)
		{
			app.cptDrw |= KEY_DIR_2;
			menu_ctrl(app);
			if (app.btl_jump == 0)
			{
				app.btl_menu_move_set_flg = false;
			}
			return;
		}
		if (app.btldeathTime > 0)
		{
			app.btldeathTime--;
		}
		// Effects queued by effect_request spawn once their wait is out, as paint_scr does in the
		// field; pha_btl frees them in efe_control after this call.
		draw_req_effect(0, 500);
		// The auto button, shown while auto battle is on, hands the party back from the next turn.
		if (app.btl_auto_flg_keep && app.btl_pha != 49 && (app.joyTrg & (1L << KEY_DIR_4)) != 0)
		{
			app.btl_auto_flg_keep = false;
			snd_req_sub(app, KEY_DIR_9, 1);
		}
		a = app.btl_act_que_tbl[0];
		switch (app.btl_pha)
		{
		case 0:		// opening: the status window and the party slide in
			if (app.command_ini_wait_time > 0)
			{
				app.command_ini_wait_time--;
			}
			if (app.btl_start_mov_wait > 0)
			{
				app.btl_start_mov_wait--;
				break;
			}
			app.btl_start_mov = false;
			app.btl_retry_flg = 0;
			btl_emy_think_set(app);
			app.btl_pha = 1;
			break;
		case 1:		// the gauges run until one reaches zero; that fighter's turn starts
			que_tbl_move_chk(app);
			if (!app.act_chr_flg)
			{
				break;
			}
			app.act_chr_flg = false;
			btl_que_chr_pos_ini_chk(app);
			btl_data_ini(app);
			a = app.btl_act_que_tbl[0];
			if (btl_stat_turn_chk(app, a) != 0)
			{
				app.btl_pha = 5;
			}
			else if ((app.btl_chr_flg[a] & 4) != 0)
			{
				btl_skill_act_set(app, a);
			}
			else if (a < app.btl_ply_max)
			{
				if (app.btl_auto_flg || berserker_chk(app, a) != 0)
				{
					auto_brain_set(app, a);
					if (app.btl_pha == 4 && app.btl_effect == 14)
					{
						app.btlaniTime = KEY_DIR_6;
					}
				}
				else
				{
					semi_auto_msg_get(app, a);
					app.btl_menu_move_set_flg = false;
					app.btl_pha = 2;
				}
			}
			else
			{
				sbyte[] ev = emy_think_chk(app, app.btl_ply_max, app.btl_emy_max, a - app.btl_ply_max, a);
				if (ev[1] != app.btl_emy_max)
				{
					app.keep_ev_no = (sbyte)(1 + ev[0] * 6);
					app.keep_ev_chr = ev[1];
					app.startbtlaniTime = 0;
					emy_event_chk(app, app.keep_ev_chr, app.keep_ev_no, 0);
				}
				else
				{
					btl_emy_act_set(app);
				}
			}
			break;
		case 2:		// command column
			btl_com_ctrl(app);
			break;
		case 4:		// an action plays out
			btl_act_main(app);
			break;
		case 5:		// turn end
			btl_turn_end(app);
			break;
		case 6:		// choosing an ally
		case 7:		// choosing an enemy
			btl_tag_ctrl(app);
			break;
		case 8:		// skill list pushed by menu_skill_init
		case 9:		// item list pushed by menu_item_init
			app.cptDrw |= 4;
			if ((app.joyTrg & _KEY_DIR_SOFT1) != 0)
			{
				kill_menu();
				btl_com_ret(app);
				break;
			}
			menu_exec(app, 0);
			break;
		case 16:	// the party got away
			app.gamPha = KEY_DIR_ASTER;
			break;
		case 19:	// result screen
			btl_result_ctrl(app);
			break;
		case 26:	// an enemy event commits a skill: it goes off at once
			btl_skill_act_set(app, a);
			break;
		case 29:	// an enemy event is over; the enemy acts as usual
			btl_emy_act_set(app);
			break;
		case 30:	// an enemy event (dialogue, flight order...) runs until btlaniTime is out
			if (app.btlaniTime > 0)
			{
				app.btlaniTime--;
			}
			emy_event_chk(app, app.keep_ev_chr, app.keep_ev_no, 0);
			break;
		case 0x20:	// hits resolved: once the numbers and the effect are gone the action ends
			if (app.draw_dam_num_chk)
			{
				break;
			}
			if (app.battle_efe_idx != -1 && shared_data.efe_buff_data_efe_no[app.battle_efe_idx] != -1)
			{
				break;
			}
			btl_act_end(app, 0);
			break;
		case 49:	// "leave the battle?" yes or no
			sel = -1;
			if ((app.joyTrg & (1L << KEY_DIR_4)) != 0)
			{
				sel = 0;
			}
			else if ((app.joyTrg & (1L << KEY_DIR_5)) != 0 || (app.joyTrg & _KEY_DIR_SOFT1) != 0)
			{
				sel = 1;
			}
			else if ((app.joyTrg & _KEY_DIR_SELECT) != 0)
			{
				sel = app.genFlg & 1;
			}
			else if ((app.joyTrg & DEF_KEY_MOVE) != 0)
			{
				app.genFlg ^= 1;
				snd_req_sub(app, KEY_DIR_8, 1);
			}
			if (sel == 0)
			{
				snd_req_sub(app, KEY_DIR_9, 1);
				app.btl_effect = 21;
				app.btl_pha = 4;
				btl_escape_set(app, 0);
			}
			else if (sel == 1)
			{
				btl_com_ret(app);
			}
			break;
		default:	// 38 tutorial chart (btl_chart_draw resumes the battle) and the unused 17, 22, 23, 28
			break;
		}
	}

	// Phase 4: the chosen action plays out until its hits are resolved (btl_pha 0x20).
	void btl_act_main(GameLib app)
	{
		int i;
		int a = app.btl_act_que_tbl[0];
		switch (app.btl_effect)
		{
		case 13:	// party attack or counter
		case 20:	// enemy attack or counter
			i = (app.other_flg & 8) != 0 ? app.btl_counter_use_idx : a;
			if (i >= 0 && i < app.btl_ply_max)
			{
				btl_atk_snd_flg_set(app, i);
			}
			if (app.btlemyTime > 0)
			{
				app.btlemyTime--;
				break;
			}
			if (app.atk_btl_wait > 0)
			{
				app.atk_btl_wait--;
				break;
			}
			if ((app.other_flg & 8) != 0)
			{
				// a counter: btl_efe_draw and dam_draw_req take the counter's user from Attack_Target
				app.Attack_Target = (short)app.btl_counter_use_idx;
				btl_efe_draw(app, a);
			}
			else if (app.tag_set_idx_max == 0)
			{
				btl_efe_draw(app, app.Attack_Target);
			}
			else
			{
				for (i = 0; i < app.tag_set_idx_max; i++)
				{
					if (app.btl_tag_set_tbl[i] != -1)
					{
						btl_efe_draw(app, app.btl_tag_set_tbl[i]);
					}
				}
			}
			app.atk_hit_draw_flg = app.atk_hit_draw_flg2 = false;
			if (app.btl_pha == 4 && app.btlaniTime > 0)
			{
				app.btlaniTime--;
			}
			break;
		case 14:	// item
			if (app.btlaniTime > 0)
			{
				app.btlaniTime--;
				break;
			}
			for (i = 0; i < app.tag_set_idx_max; i++)
			{
				if (app.btl_tag_set_tbl[i] != -1)
				{
					btl_efe_draw(app, app.btl_tag_set_tbl[i]);
				}
			}
			if (app.tag_set_idx_max == 0)
			{
				app.btl_pha = 0x20;
			}
			break;
		case 15:	// skill: its declaration (the charge starts) or, once it has come due, its hits
		case 24:
			if (app.btlaniTime > 0)
			{
				app.btlaniTime--;
				break;
			}
			if (app.skill_act_flg)
			{
				btl_skill_hit_set(app);
			}
			else
			{
				btl_act_end(app, 1);	// bit 4 stays: the skill goes off at this fighter's next turn
			}
			break;
		case 21:	// flight: the party's flee command, or a fleeing enemy
			if (a < app.btl_ply_max)
			{
				btl_escape_set(app, 0);
				break;
			}
			if (app.btlaniTime > 0)
			{
				app.btlaniTime--;
				break;
			}
			btl_chr_alpha_req_set(app, a, 0, 10, 0);
			btl_death_set(app, a, 2);
			app.btl_pha = 5;
			break;
		default:
			app.btl_pha = 0x20;
			break;
		}
	}

	// Phase 5: the party revived from the retry menu gets up, then victory, wipe-out or the next turn.
	void btl_turn_end(GameLib app)
	{
		int i;
		int a = app.now_turn_chr;
		for (i = 0; i < app.btl_ply_max; i++)
		{
			// q_select marks the whole party with bit 7 of btl_chr_flg3 when it buys a full revival.
			if ((app.btl_chr_flg3[i] & 128) == 0)
			{
				continue;
			}
			if (app.btl_chr_hp[i] <= 0)
			{
				revival_set(app, i, 100);
			}
			app.btl_chr_sp[i] = app.btl_chr_sp_write[i] = app.btl_chr_sp_max[i];
			app.scr_hensu[410 + app.scr_hensu[269 + i]] = (short)app.btl_chr_sp[i];
			app.btl_chr_flg3[i] &= ~128;
		}
		if (app.btldeathTime > 0)
		{
			return;
		}
		if (living_chr_get(app, 1) == 0)
		{
			// the last action's damage: no next actor's btl_data_ini takes it into the record
			if (app.keep_act_chr_idx < app.btl_ply_max && app.btl_high_total_dam2 < app.btl_total_dam2)
			{
				app.btl_high_total_dam2 = app.btl_total_dam2;
			}
			app.btl_end_flg = app.result_start_flg = true;
			btl_msg_log_clear(app);
			get_skill_tbl_clear(app);
			btl_pha_result_ini_set(app);
			app.btlaniTime = 0;
			btl_result_exp_rest = (int)(app.btl_get_exp + app.btl_get_exp_bonus);
			return;
		}
		if (living_chr_get(app, 0) == 0)
		{
			app.zenmetu_flg = app.battle_end_flg = true;
			app.battle_flg = false;
			btl_end_fbx_mov(app);
			app.gamPha = KEY_DIR_24;
			return;
		}
		if (a >= 0 && a < app.btl_chr_max && app.btl_chr_hp[a] > 0)
		{
			app.btl_act_que_time_cnt[a] = app.btl_act_stn_time * KEY_DIR_ANA_ALL;
			// A skill declared this turn goes off after half a turn, at once when it has no charge.
			if ((app.btl_chr_flg[a] & 4) != 0)
			{
				app.btl_act_que_time_cnt[a] = skill_data_tbl[app.btl_chr_skill[a]][4] == 10 ? 0 : app.btl_act_que_time_cnt[a] / 2;
			}
		}
		btl_emy_think_set(app);
		que_tbl_reset(app);
		app.btl_pha = 1;
	}

	// Turn start for fighter idx: every status and parameter change moves its expiry counter on
	// (stat_counter_reset rolls for the end), a doom count that runs out fells it, and a fighter still
	// held by the bits living_chr_get(app, 2) leaves out (0x40c00) loses the turn. Returns 1 then.
	int btl_stat_turn_chk(GameLib app, int idx)
	{
		int[] tbl = { 256, 3, 512, 1, 1024, 2, 2048, 4, 4096, 6, 8192, KEY_DIR_23, 32768, KEY_DIR_24, 65536, 0, KEY_DIR_3, 10, KEY_DIR_20, 8, 68, 9, 136, 11 };
		for (int i = 0; i < tbl.Length; i += 2)
		{
			if ((app.btl_chr_stat[idx] & tbl[i]) != 0)
			{
				stat_counter_reset(app, idx, tbl[i + 1], tbl[i], 0);
			}
		}
		if ((app.btl_chr_flg2[idx] & 4) != 0 && stat_counter_reset(app, idx, 31, 4, 2) != 0)
		{
			app.btl_chr_stat[idx] &= ~16384;
			btl_fuyuu_pos_reset(app, idx);
		}
		if ((app.btl_chr_flg[idx] & 0x4000000) != 0 && stat_counter_reset(app, idx, KEY_DIR_2, 0x4000000, 1) != 0 && non_death_chk(app, idx) == 0)
		{
			btl_death_set(app, idx, 0);
			return 1;
		}
		return (app.btl_chr_stat[idx] & 0x40c00) != 0 ? 1 : 0;
	}

	// Enemy intent markers (drawn once scr_hensu[20] reaches 75) are previewed for each living enemy.
	void btl_emy_think_set(GameLib app)
	{
		if (app.scr_hensu[20] < 75)
		{
			return;
		}
		for (int i = app.btl_ply_max; i < app.btl_chr_max; i++)
		{
			if (app.btl_chr_hp[i] > 0)
			{
				pre_think_chk(app, i);
			}
		}
	}

	// The enemy at the head of the queue picks its move; a plain attack winds up before the hit.
	void btl_emy_act_set(GameLib app)
	{
		app.startbtlaniTime = 0;
		btl_target_reset(app);
		emy_action_chk(app, app.btl_act_que_tbl[0], 0);
		if (app.btl_pha == 4 && app.btl_effect == 20)
		{
			app.btlemyTime = app.btl_auto_flg ? 2 : 6;
			app.btlaniTime = (sbyte)(app.btl_auto_flg ? 4 : 10);
			app.startbtlaniTime = app.btlaniTime;
		}
	}

	// Phase 2: the acting party member's command columns, by tap or by pad and the select key.
	void btl_com_ctrl(GameLib app)
	{
		int c, i;
		int sel = -1;
		int[] max = { 5, 3 };
		for (c = 0; c < b_key_tbl.Length && c < 2 && sel == -1; c++)
		{
			for (i = 0; i < b_key_tbl[c].Length && i < max[c]; i++)
			{
				if ((app.joyTrg & (1L << b_key_tbl[c][i])) != 0)
				{
					app.btl_com_pha = c;
					app.selBtlBk = sel = i;
					break;
				}
			}
		}
		if (sel == -1)
		{
			if ((app.joyTrg & 192L) != 0)
			{
				// left (128) goes to the left-hand column, right (64) back to the right-hand one
				app.btl_com_pha = (app.joyTrg & 128L) != 0 ? 1 : 0;
				if (app.selBtlBk >= max[app.btl_com_pha])
				{
					app.selBtlBk = max[app.btl_com_pha] - 1;
				}
				snd_req_sub(app, KEY_DIR_8, 1);
			}
			else if ((app.joyTrg & 9L) != 0)
			{
				app.selBtlBk = (app.selBtlBk + ((app.joyTrg & 1L) != 0 ? -1 : 1) + max[app.btl_com_pha]) % max[app.btl_com_pha];
				snd_req_sub(app, KEY_DIR_8, 1);
			}
			else if ((app.joyTrg & _KEY_DIR_SELECT) != 0)
			{
				sel = app.selBtlBk;
			}
		}
		if (sel != -1)
		{
			btl_com_set(app, app.btl_com_pha, sel);
		}
	}

	// Carries out command i of column col for the queue head. The right-hand column holds special,
	// defend, item, skill and attack, the left-hand one flee, auto and tactics; the command code kept in
	// scr_hensu[984 + chr] is the one semi_auto_msg_get reads.
	void btl_com_set(GameLib app, int col, int i)
	{
		int a = app.btl_act_que_tbl[0];
		int chr = app.scr_hensu[269 + a];
		// A sealed fighter can only attack; the special needs a full gauge and is barred while berserk.
		// Fleeing is offered only where btl_cock_draw shows it.
		if ((col == 0 && ((i != 4 && (app.btl_chr_flg2[a] & 0x40000000) != 0) || (i == 0 && (app.scr_hensu[800 + chr] < 100 || (app.btl_chr_stat[a] & 0x8000) != 0))))
			|| (col == 1 && i == 0 && !app.btl_esc_flg && app.scr_flg[142] != 2))
		{
			snd_req_sub(app, KEY_DIR_25, 1);
			return;
		}
		snd_req_sub(app, KEY_DIR_9, 1);
		app.btl_menu_move_set_flg = true;
		if (col == 0 || i == 0)
		{
			app.scr_hensu[984 + chr] = (short)(col == 0 ? i : 5);
		}
		if (col == 1)
		{
			if (i == 0)
			{
				app.genFlg = 0;
				app.btl_pha = 49;
			}
			else if (i == 1)
			{
				app.btl_auto_flg = app.btl_auto_flg_keep = true;
				auto_brain_set(app, a);
				if (app.btl_pha == 4 && app.btl_effect == 14)
				{
					app.btlaniTime = KEY_DIR_6;
				}
			}
			else
			{
				app.btl_jump = 1;
				app.mnuFlg |= KEY_DIR_2;
				menu_senryaku_init(app);
			}
			return;
		}
		switch (i)
		{
		case 1:
			def_action_set(app);
			ply_charge(app, a, 10);
			app.btl_pha = 5;
			break;
		case 2:
			app.item_show_mode = 1;
			menu_item_init(app);
			app.btl_pha = 9;
			break;
		case 4:
			app.btl_com_dat = 1;
			app.skillIdxSta = 0;
			app.ret_btl_pha[app.ret_btl_pha_idx++] = 2;
			app.btl_pha = 7;
			fast_tag_set_sub(app, 1, 0, 0);
			app.tag_set_flg = false;
			break;
		default:	// the special and the skill command both open the actor's skill list
			menu_skill_init(app);
			app.show_chr = a;
			app.item_show_mode = 2;
			use_skill_list_set(app, 0, chr, 0);
			app.selSys = app.have_item_list_max > 0 ? 1 : 0;
			app.btl_pha = 8;
			break;
		}
	}

	// Back to the command column: cancelling a list, a target or the flee prompt.
	void btl_com_ret(GameLib app)
	{
		snd_req_sub(app, KEY_DIR_9, 1);
		app.btl_chr_flg[app.btl_act_que_tbl[0]] &= ~4;
		app.ret_btl_pha_idx = 0;
		app.skillIdxSta = 0;
		app.sftKeyChg = app.sftKeyChg2 = 0;
		app.btl_menu_move_set_flg = false;
		btl_chr_icade_reset(app);
		app.btl_pha = 2;
	}

	// Phases 6 and 7: an ally (keys 14 + slot) or an enemy (keys KEY_DIR_5 + area - 5) is picked and
	// confirmed by tapping it again or with the select key; the cancel key goes back a step.
	void btl_tag_ctrl(GameLib app)
	{
		int i, t;
		int a = app.btl_act_que_tbl[0];
		int lo = app.btl_pha == 6 ? 0 : app.btl_ply_max;
		int hi = app.btl_pha == 6 ? app.btl_ply_max : app.btl_chr_max;
		int cur = app.btl_pha == 6 ? app.selUse : app.selUse + app.btl_ply_max;
		bool conf = (app.joyTrg & _KEY_DIR_SELECT) != 0;
		if ((app.joyTrg & _KEY_DIR_SOFT1) != 0)
		{
			btl_alpha_pos_rreset(app);
			app.btl_pha = app.ret_btl_pha_idx > 0 ? app.ret_btl_pha[--app.ret_btl_pha_idx] : 2;
			if (app.btl_pha == 2)
			{
				btl_com_ret(app);
			}
			else
			{
				snd_req_sub(app, KEY_DIR_9, 1);
				app.btl_chr_flg[a] &= ~4;	// back in the skill or item list
				btl_chr_icade_reset(app);
			}
			return;
		}
		for (i = 0; i < 9; i++)
		{
			if ((app.joyTrg & (1L << (app.btl_pha == 6 ? 14 + i : KEY_DIR_5 + i))) == 0)
			{
				continue;
			}
			t = app.btl_pha == 6 ? (i < app.btl_ply_max ? i : -1) : area_emy_idx_get(app, 5 + i);
			if (t == cur)
			{
				conf = true;
			}
			else if (t != -1)
			{
				cur = t;
			}
		}
		if ((app.joyTrg & DEF_KEY_MOVE) != 0)
		{
			// up and left step back, down and right on, skipping fallen enemies
			for (i = 1; i < hi - lo; i++)
			{
				t = lo + ((cur - lo + ((app.joyTrg & 129L) != 0 ? -i : i)) % (hi - lo) + (hi - lo)) % (hi - lo);
				if (app.btl_pha == 6 || app.btl_chr_hp[t] > 0)
				{
					cur = t;
					break;
				}
			}
			snd_req_sub(app, KEY_DIR_8, 1);
		}
		if (cur != (app.btl_pha == 6 ? app.selUse : app.selUse + app.btl_ply_max))
		{
			app.selUse = cur - lo;
			if (app.btl_pha == 7)
			{
				app.area_check = (sbyte)(app.btl_chr_area[cur] - 5);
			}
			app.tag_set_flg = false;
		}
		if (!conf || (app.btl_pha == 7 && (app.btl_chr_hp[cur] <= 0 || (app.btl_com_dat == 1 && btl_atk_chk(app, cur) == 0))))
		{
			return;
		}
		snd_req_sub(app, KEY_DIR_9, 1);
		btl_alpha_pos_rreset(app);
		if (app.btl_com_dat == 1)
		{
			btl_attack_dat_set(app);
			app.Attack_Target = (short)nor_atk_tag_set(app, a, cur);
		}
		else
		{
			kill_menu();	// the skill or item list is done with
			app.sftKeyChg = app.sftKeyChg2 = 0;
			app.itemIdx = app.itemIdxKeep;
			app.scr_hensu[992 + app.scr_hensu[269 + a]] = app.have_item_list[app.itemIdx];
			if (app.btl_com_dat == 3)
			{
				btl_item_use_dat_set(app, app.itemIdxKeep, item_dat_tbl[app.have_item_list[app.itemIdxKeep]][2] == KEY_DIR_18 ? 0 : 1, cur);
				app.btlaniTime = KEY_DIR_6;
			}
			else
			{
				btl_skill_use_dat_set(app, app.itemIdxKeep, cur);
			}
		}
		btl_chr_icade_reset(app);
	}

	// A reserved skill comes due for fighter a: its target is checked, its cost paid (brave arts, 173
	// and up, spend a party member's BP gauge, everything else SP), the charge aura goes and the cast
	// animation starts; btl_skill_hit_set resolves it when btlaniTime runs out.
	void btl_skill_act_set(GameLib app, int a)
	{
		int s = app.btl_chr_skill[a];
		int t = app.btl_chr_skill_tag[a];
		int cost = skill_data_tbl[s][0];
		int chr = a < app.btl_ply_max ? app.scr_hensu[269 + a] : -1;
		app.skillIdxSta = app.k_skl_idx = s;
		app.btl_com_dat = btl_com_dat_get(app, s);
		app.btl_effect = 24;
		app.btl_pha = 4;
		app.skill_act_flg = true;
		app.btlaniTime = (sbyte)(app.btl_auto_flg ? 4 : 16);
		if (t < 0 || t >= app.btl_chr_max)
		{
			t = a;
		}
		if (skill_data_tbl[s][8] != KEY_DIR_8 && app.btl_chr_hp[t] <= 0)
		{
			t = target_reset(app, t, 1);
		}
		app.btl_chr_skill_tag[a] = (sbyte)t;
		app.Attack_Target = (short)t;
		if (chr >= 0)
		{
			cost = ace_shouhi_sp_get(app, a, cost, s);
			if (app.btl_efe_obj_id[chr] != null)
			{
				UnityEngine.Object.Destroy(app.btl_efe_obj_id[chr]);
				app.btl_efe_obj_id[chr] = null;
				GSYS.res_unload_req_flg = 1;
			}
			btl_animation_req2(app, chr, 11, 0f, 0, 0);
		}
		else
		{
			if (app.btl_com_dat == 9)
			{
				cost /= 10;
			}
			if (app.btl_efe_obj_id_emy[a - app.btl_ply_max] != null)
			{
				UnityEngine.Object.Destroy(app.btl_efe_obj_id_emy[a - app.btl_ply_max]);
				app.btl_efe_obj_id_emy[a - app.btl_ply_max] = null;
				GSYS.res_unload_req_flg = 1;
			}
			btl_emy_animation_req(a - app.btl_ply_max, 2, 0f, 0);
		}
		if (chr >= 0 && s >= 173)
		{
			ply_charge(app, a, -cost);
		}
		else
		{
			app.btl_chr_sp[a] = app.btl_chr_sp[a] > cost ? app.btl_chr_sp[a] - cost : 0;
			app.btl_chr_sp_write[a] = app.btl_chr_sp[a];
			if (chr >= 0)
			{
				app.scr_hensu[410 + chr] = (short)app.btl_chr_sp[a];
			}
		}
		app.skl_count[a]++;
		btl_msg_log_set(app, skill_name_tbl[s], string.Empty, KEY_DIR_16);
		app.btl_skl_msg_flg = true;
		skl_critical_chk(app, a, t);
	}

	// The current skill's hits: targets from its range (column 3), hit count from skl_atk_num_get for
	// multi-hit types 1 and 2, one table effect and one btl_skill_kouka_set per hit, recoil and
	// reflected damage back on the user, then phase 0x20.
	void btl_skill_hit_set(GameLib app)
	{
		int a = app.btl_act_que_tbl[0];
		int s = app.skillIdxSta;
		int n, k, t, wait;
		int hit = 1;
		btl_target_reset(app);
		skl_target_set(app, app.btl_chr_skill_tag[a], skill_data_tbl[s][3]);
		tag_req_wait_set(app, app.btl_chr_skill_tag[a]);
		if (skill_data_tbl[s][2] == 1 || skill_data_tbl[s][2] == 2)
		{
			hit = skl_atk_num_get(app, s, app.btl_chr_hp_write[a], app.btl_chr_sp_write[a], 0, a);
		}
		app.all_damage_point = 0;
		app.dam_draw_position = 0;
		for (n = 0; n < app.tag_set_idx_max; n++)
		{
			t = app.btl_tag_set_tbl[n];
			if (t == -1)
			{
				continue;
			}
			for (k = 0; k < hit; k++)
			{
				wait = skill_draw_dam_wait_get(app, s, k, hit);
				if (wait == 0)
				{
					wait = k * 6;
				}
				skl_ran_efe_req(app, wait, t, k, hit);
				btl_skill_kouka_set(app, a, t, wait);
			}
		}
		ref_dam_set(app, a);
		btl_skl_motion_reset(app);
		app.btl_pha = 0x20;
	}

	// One hit of the current skill from a on t. A skill aimed at foes (type below 10) deals
	// btl_damage_get damage scaled by its power (column 7, a percentage), and its column 8 code 4-16
	// lowers a parameter or inflicts status bit 1 << code (chance in column 12). An ally skill heals
	// (type 10) or raises a parameter (code 0-3), codes 17-20 cure statuses, 22 revives. Code 100 in
	// column 8 or 9 adds random ailments, 101 several at once (all_stat_set mode in column 11).
	void btl_skill_kouka_set(GameLib app, int a, int t, int wait)
	{
		int s = app.skillIdxSta;
		int code = skill_data_tbl[s][8];
		int pw = skill_data_tbl[s][7];
		int dmg;
		if (code == KEY_DIR_8)
		{
			if (app.btl_chr_hp[t] <= 0 && (app.btl_chr_flg[t] & 0x80000) == 0)
			{
				revival_set(app, t, pw);
			}
			return;
		}
		if (app.btl_chr_hp[t] <= 0)
		{
			return;
		}
		if (skill_data_tbl[s][2] < 10)
		{
			dmg = btl_damage_get(app, a, t, app.btl_com_dat == 2 ? 1 : 0);
			if (pw > 0 && code != 38 && code != 44 && code != 51 && code != 70)
			{
				dmg = (int)((long)dmg * pw / 100);
			}
			if (ace_shade_chk(app, t, 0) != 0)
			{
				dmg = 0;
			}
			dmg = dam_draw_req_sub(app, t, -dmg, wait, 0);
			app.all_damage_point -= dmg;
			if (dmg != 0)
			{
				skl_combo_num_add(app, a);
			}
			app.dam_draw_position = (short)((app.dam_draw_position + 1) % 7);
			if (code >= 4 && code <= KEY_DIR_2 && code != 14)
			{
				kyoutuu_stat_set(app, t, code, -pw, skill_data_tbl[s][12] > 0 ? skill_data_tbl[s][12] : 100, wait + 4, 1);
			}
		}
		else
		{
			dmg = skill_data_tbl[s][2] == 10 ? heel_hp_damage_get(app, app.btl_chr_mnd[a] + app.btl_chr_mnd2[a], s, a < app.btl_ply_max ? a : -1) : 0;
			if (dmg > 0)
			{
				dam_draw_req(app, t, dmg, 0, 10, wait);
			}
			if (code >= 0 && code <= 3)
			{
				para_chg_dat_set(app, t, pw, wait, code, 5, 8, 11 + code, KEY_DIR_11, 1);
			}
			else if (code >= KEY_DIR_3 && code <= KEY_DIR_6)
			{
				btl_statu_reset(app, t, code == KEY_DIR_3 ? 512 : code == KEY_DIR_4 ? 1024 : code == KEY_DIR_5 ? 0xbe00 : 0x600);
			}
		}
		if (code == 100 || skill_data_tbl[s][9] == 100)
		{
			rand_ijyou_set(app, t, skill_data_tbl[s][11] & 3, wait + 4);
		}
		else if (code == 101 || skill_data_tbl[s][9] == 101)
		{
			all_stat_set(app, t, (skill_data_tbl[s][11] & 0xff) % 3, skill_data_tbl[s][12], wait + 4);
		}
	}

	// Phase 19: experience flows into the living members a little each frame (a tap hands over the
	// rest), then skill points raise their element ranks, learned skills are shown, then the items;
	// the last tap leaves the battle, or asks about the next fight in the colosseum.
	void btl_result_ctrl(GameLib app)
	{
		int i, k, z, chr, n;
		bool tap = (app.joyTrg & (_KEY_DIR_SELECT | (1L << 14))) != 0;
		app.cptDrw |= 2048;
		if ((app.result_phase & 1) == 0)
		{
			if (btl_result_exp_rest > 0)
			{
				n = tap || btl_result_exp_rest < app.loop_exp_point ? btl_result_exp_rest : app.loop_exp_point;
				for (i = 0; i < app.btl_ply_max; i++)
				{
					if (app.btl_chr_hp[i] > 0)
					{
						exp_dat_set(app, i, n);
					}
				}
				btl_result_exp_rest -= n;
			}
			else if (party_lvup_ani_end_chk(app, -1) == 0)
			{
				n = (int)(app.btl_get_skill_point + app.btl_get_skill_point_bonus);
				for (i = 0; i < app.btl_ply_max; i++)
				{
					chr = app.scr_hensu[269 + i];
					if (app.btl_chr_hp[i] <= 0 || chr == 1)	// btl_draw_result shows no ranks for character 1
					{
						continue;
					}
					for (k = 0; k < 4; k++)
					{
						z = app.scr_hensu[864 + chr * 4 + k];
						if (z < 0)
						{
							continue;
						}
						app.scr_hensu[426 + chr + z * 8] = (short)(app.scr_hensu[426 + chr + z * 8] + n > 32767 ? 32767 : app.scr_hensu[426 + chr + z * 8] + n);
						app.lvup_cnt[k][i] = (sbyte)magic_lv_up_chk(app, chr, z, 0, 1);
					}
				}
				app.result_phase |= 1;
			}
		}
		else if ((app.result_phase & 6) == 0)
		{
			if (party_lvup_ani_end_chk(app, -1) == 0)
			{
				app.result_phase |= party_skill_get_chk(app, 0) != 0 ? 4 : 2;
				app.btlaniTime = 0;
			}
		}
		else if ((app.result_phase & 2) == 0)
		{
			for (i = 0; i < app.btl_ply_max && tap; i++)
			{
				if (app.lvup_ani[0][i] >= 8)
				{
					app.get_skill_tbl_idx[i]++;
					app.lvup_ani[0][i] = 0;
					app.btl_chr_flg[i] &= ~SYS_KEY_BUTTON_MOVE_END;
				}
			}
			if (party_skill_get_chk(app, 1) >= app.btl_ply_max)
			{
				app.result_phase |= 2;
				app.btlaniTime = 0;
			}
		}
		else if (app.tougijyou_next_flg != 0)
		{
			// keys 14 and 15 are the two answers btl_draw_result shows
			if ((app.joyTrg & (3L << 14)) != 0)
			{
				app.selAsk = (app.joyTrg & (1L << 14)) != 0 ? 0 : 1;
				app.gamPha = KEY_DIR_ASTER;
			}
			else if ((app.joyTrg & _KEY_DIR_SELECT) != 0)
			{
				app.gamPha = KEY_DIR_ASTER;
			}
			else if ((app.joyTrg & DEF_KEY_MOVE) != 0)
			{
				app.selAsk ^= 1;
				snd_req_sub(app, KEY_DIR_8, 1);
			}
		}
		else if (tap)
		{
			snd_req_sub(app, KEY_DIR_9, 1);
			// The arena asks for the next battle until its course's battles are fought.
			if (app.scr_flg[142] == 2 && app.tougijyou_btl_cnt < tougijyou_btl_cnt_tbl[app.scr_hensu[KEY_DIR_14]])
			{
				app.tougijyou_next_flg = 1;
				app.selAsk = 0;
			}
			else
			{
				app.gamPha = KEY_DIR_ASTER;
			}
		}
	}
}
