public partial class gameSystem
{
	private int[]	boss_tex_chg_monster					= {};
	private short[][]	btl_chr_cen_pos_tbl					= { new short[] {720, 160}, new short[] {720, 240}, new short[] {720, 320}, new short[] {720, 400}, new short[] {720, 480}, new short[] {150, 200}, new short[] {270, 200}, new short[] {390, 200}, new short[] {150, 300}, new short[] {270, 300}, new short[] {390, 300}, new short[] {150, 400}, new short[] {270, 400}, new short[] {390, 400} };	// placeholder: screen centres of areas 0-4 (party) and 5-13 (enemy 3x3 grid) at normal size
	private int[]	btl_mon_model_size					= {0};	// placeholder: monster image 0, normal size
	private int[]	kachin_tex_chg_monster				= {};
	/// <summary>
	/// Resets every battle table, counter and flag to its starting value before a battle is built.
	/// It must run before the party and enemies are added with btl_chr_make, because that method
	/// takes its slot from btl_chr_max and adds to btl_ply_max and btl_emy_max from whatever values
	/// they already hold. When btl_retry_flg is nonzero, a few things survive the reset:
	/// takara_item_idx_kp and takara_kara_flg_kp, btl_efe_obj_id_tag, sensei_flg and fuiuchi_flg.
	/// </summary>
	private void btl_init(GameLib app)
	{
		// Twelve combatant slots are cleared. btl_chr_make fills slots 0 to btl_chr_max-1 and, for
		// chr_flg 2, slot 11.
		for (int i = 0; i < 12; i++)
		{
			// The pattern fields btl_chr_ptn, btl_chr_ptn_chg and btl_chr_ptn_chg_req start at -1,
			// not 0.
			app.btl_chr_ptn[i] = -1;
			app.btl_chr_hp_max[i] = 0;
			app.btl_chr_hp[i] = 0;
			app.btl_chr_hp_write[i] = 0;
			app.btl_chr_sp[i] = 0;
			app.btl_chr_sp_write[i] = 0;
			app.btl_chr_sp_max[i] = 0;
			app.btl_chr_str[i] = 0;
			app.btl_chr_str2[i] = 0;
			app.btl_chr_atk2[i] = 0;
			app.btl_chr_def[i] = 0;
			app.btl_chr_def2[i] = 0;
			app.btl_chr_agl[i] = 0;
			app.btl_chr_agl2[i] = 0;
			app.btl_chr_mnd[i] = 0;
			app.btl_chr_mnd2[i] = 0;
			app.btl_chr_mdef[i] = 0;
			app.btl_chr_mdef2[i] = 0;
			app.btl_chr_str_keep[i] = 0;
			app.btl_chr_def_keep[i] = 0;
			app.btl_chr_mnd_keep[i] = 0;
			app.btl_chr_mdef_keep[i] = 0;
			app.btl_chr_agl_keep[i] = 0;
			app.btl_chr_stat[i] = 0;
			app.btl_chr_size[i] = 0;
			app.btl_chr_area[i] = 0;
			app.btl_chr_pos[i] = 0;
			app.btl_chr_ptn_chg[i] = -1;
			app.btl_act_que_time_cnt[i] = 0;
			app.btl_act_que_tbl[i] = 0;
			app.btl_chr_turn[i] = 0;
			app.btl_ref_draw_time[i] = 0;
			app.btl_chr_vector[i] = 0;
			app.over_kill_num[i] = 0;
			app.renkei_atk_chr_idx[i] = 0;
			app.btl_chr_lv[i] = 0;
			app.skl_count[i] = 0;
			app.btl_chr_ptn_chg_req[i] = -1;
			this.btl_chr_clear(app, i);
			// btl_chr_flg2 and btl_chr_flg3 are zeroed after btl_chr_clear, so they end at 0
			// whatever that call leaves in them.
			app.btl_chr_flg2[i] = 0;
			app.btl_chr_flg3[i] = 0;
			app.nor_atk_hit_flg[i] = false;
			app.nor_atk_cri_flg[i] = false;
			app.renkei_atk_hit_flg[i] = false;
			app.renkei_atk_clr_flg[i] = false;
			app.action_two_flg[i] = false;
			app.btl_chr_drain_damage[i] = 0;
			// All three colour components of each slot start at 1f rather than 0.
			app.btl_chr_col[i, 0] = 1f;
			app.btl_chr_col[i, 1] = 1f;
			app.btl_chr_col[i, 2] = 1f;
			app.btl_up_damage[i] = 0;
			app.madmaddo_idx[i] = 0;
		}
		for (int i = 0; i < 8; i++)
		{
			app.btl_efe_obj_id[i] = null;
			app.btl_efe_obj_id_ijou[i] = null;
			app.limit_efe_obj_id[i] = null;
		}
		// Five-slot tables. lvup_cnt and lvup_ani are jagged and indexed [j][i], with four outer
		// rows and five inner entries.
		for (int i = 0; i < 5; i++)
		{
			for (int j = 0; j < 4; j++)
			{
				app.lvup_cnt[j][i] = 0;
			}
			for (int j = 0; j < 4; j++)
			{
				app.lvup_ani[j][i] = 0;
			}
			// Copies script variables 269 to 273 into keep_chr_narabi as sbyte. btl_chr_make also
			// reads scr_hensu[269 + slot] and uses it as an offset into other script-variable
			// blocks.
			app.keep_chr_narabi[i] = (sbyte)app.scr_hensu[269 + i];
			app.death_dam_req_flg[i] = false;
			app.brain_action_time[i] = 0;
			app.auto_brain_hosei_chk[i] = 0;
			app.btl_chr_pre_guard_set[i] = 0;
			app.btl_chr_charged_flg[i] = 0;
		}
		// Four-slot tables. Every btl_emy_skill entry starts at -120, and the item, target-lock
		// and treasure indices start at -1.
		for (int i = 0; i < 4; i++)
		{
			for (int j = 0; j < 5; j++)
			{
				app.btl_emy_skill[i][j] = -120;
			}
			app.btl_mst_skl_tbl_no[i] = 0;
			app.emy_req_use_item[i] = -1;
			app.btl_chr_death_turn[i] = 0;
			app.skill_fore_use_flg[i] = 0;
			app.tag_lock_idx[i] = -1;
			app.btl_emy_atk_tag[i] = 0;
			app.takara_spd[i] = 0;
			app.takara_item_idx[i] = -1;
			app.takara_kara_flg[i] = false;
			app.dam_bar_write_flg[i] = false;
			app.steal_end_chk[i][0] = false;
			app.steal_end_chk[i][1] = false;
			app.steal_end_chk[i][2] = false;
			app.kibako_open_chr_flg[i] = false;
			app.btl_mon_name[i] = string.Empty;
			app.keep_death_hp[i] = 0;
			app.stat_icon_draw_time[i] = 0;
			app.btl_efe_obj_id_emy[i] = null;
			// On a first attempt the kept treasure data is cleared. On a retry it is kept, except
			// that an entry holding 98 or 99 is reset to 0.
			if (app.btl_retry_flg == 0)
			{
				app.takara_item_idx_kp[i] = -1;
				app.takara_kara_flg_kp[i] = false;
			}
			else if (app.takara_item_idx_kp[i] == 98 || app.takara_item_idx_kp[i] == 99)
			{
				app.takara_item_idx_kp[i] = 0;
			}
			app.emy_chk_think_flg[i] = 0;
			app.emy_chk_think_skill[i, 0] = -1;
			app.emy_chk_think_skill[i, 1] = -1;
			for (int j = 0; j < 5; j++)
			{
				app.emy_chk_think_target[i, 0, j] = 0;
				app.emy_chk_think_target[i, 1, j] = 0;
			}
		}
		for (int i = 0; i < 9; i++)
		{
			app.area_emy_idx_tbl[i] = -1;
		}
		for (int i = 0; i < 30; i++)
		{
			app.btbg_act_koma[i] = 0;
		}
		// Tag effect references are dropped only on a first attempt; on a retry the previous
		// references remain in btl_efe_obj_id_tag.
		if (app.btl_retry_flg == 0)
		{
			for (int i = 0; i < 9; i++)
			{
				app.btl_efe_obj_id_tag[i] = null;
			}
		}
		for (int i = 0; i < 20; i++)
		{
			for (int j = 0; j < 4; j++)
			{
				app.btl_mon_ev_cnt[j][i] = 0;
				app.btl_mon_ev_chk[j][i] = false;
			}
		}
		this.get_skill_tbl_clear(app);
		// monster_dat_tbl holds 22 values for each of four rows; the loop runs column by column.
		for (int j = 0; j < 22; j++)
		{
			for (int i = 0; i < 4; i++)
			{
				app.monster_dat_tbl[i][j] = 0;
			}
		}
		// Each of the 4000 damage requests gets columns 0, 3 and 6 set to -1 and the others shown
		// set to 0. Each request's six btl_dam_moji entries get -1, -1, 0.
		for (int i = 0; i < 4000; i++)
		{
			app.req_dam_tbl[i][0] = -1;
			app.req_dam_tbl_num[i] = 0;
			app.req_dam_tbl[i][2] = 0;
			app.req_dam_tbl[i][3] = -1;
			app.req_dam_tbl[i][6] = -1;
			app.req_dam_tbl[i][4] = 0;
			app.req_dam_tbl[i][5] = 0;
			app.req_dam_tbl[i][7] = 0;
			app.btl_tag_set_tbl[i] = -1;
			for (int j = 0; j < 6; j++)
			{
				app.btl_dam_moji[i][j][0] = -1;
				app.btl_dam_moji[i][j][1] = -1;
				app.btl_dam_moji[i][j][2] = 0;
			}
		}
		// A new ObjAniReq is allocated for each of the 22 entries on every call, replacing the
		// earlier objects rather than reusing them.
		for (int i = 0; i < 22; i++)
		{
			app.btl_obj_ani_req[i] = new ObjAniReq();
			app.btl_obj_ani_req[i].obj_idx = -1;
			app.btl_obj_ani_req[i].mode = 0;
			app.btl_obj_ani_req[i].wait = 0;
			app.btl_obj_ani_req[i].fade_time = 0f;
			app.btl_obj_ani_req[i].ani_name = string.Empty;
			app.obj_ani_end_req_dat[i, 0] = -1;
			app.obj_ani_end_req_dat[i, 1] = 0;
			app.obj_ani_end_req_name[i] = string.Empty;
			app.chr_ani_end_req[i, 0] = -1;
			app.chr_ani_end_req[i, 1] = 0;
			app.chr_ani_end_req[i, 2] = 0;
		}
		// The alpha, colour and scale request tables each have 30 rows and are filled with -1.
		// Only the float scale table uses Vector3.zero instead.
		for (int i = 0; i < 30; i++)
		{
			for (int j = 0; j < 5; j++)
			{
				app.btl_chr_alpha_req[i, j] = -1;
			}
		}
		for (int i = 0; i < 30; i++)
		{
			for (int j = 0; j < 7; j++)
			{
				app.btl_chr_color_req[i, j] = -1;
			}
		}
		for (int i = 0; i < 30; i++)
		{
			for (int j = 0; j < 6; j++)
			{
				app.btl_chr_scale_req[i, j] = -1;
			}
		}
		for (int i = 0; i < 30; i++)
		{
			for (int j = 0; j < 4; j++)
			{
				app.btl_chr_scale_req2[i, j] = -1;
			}
		}
		for (int i = 0; i < 30; i++)
		{
			for (int j = 0; j < 2; j++)
			{
				app.btl_chr_scale_req2f[i, j] = UnityEngine.Vector3.zero;
			}
		}
		for (int i = 0; i < 10; i++)
		{
			app.draw_2d_req_efe_tbl[i][0] = -1;
			app.draw_2d_req_efe_tbl[i][1] = -1;
			app.draw_2d_req_efe_tbl[i][2] = -1;
			app.draw_2d_req_efe_tbl[i][3] = 0;
		}
		this.mov_rol_req_reset(app);
		this.btl_msg_log_clear(app);
		this.efe_all_reset(0, 0);
		app.req_sound[0] = -1;
		app.req_sound[1] = 0;
		// These counters must be zero before the first btl_chr_make call, which increments them as
		// combatants are added.
		app.btl_ply_max = 0;
		app.btl_emy_max = 0;
		app.btl_chr_max = 0;
		app.btl_mst_max = 0;
		app.btl_chr_death = 0;
		app.btl_ply_death = 0;
		app.btlemyTime = 0;
		app.btlaniTime = 0;
		app.btldeathTime = 0;
		app.btl_moji_flg = 0;
		// btl_act_stn_time, atk_dam_late and the get_*_late values start at 1 rather than 0.
		app.btl_act_stn_time = 1;
		app.btl_damage_point = 0;
		app.forward_cnt = 0;
		app.back_cnt = 0;
		app.other_flg = 0;
		app.Attack_Target = 0;
		app.get_item_cnt = 0;
		app.efe_draw_flg = 0;
		app.battle_efe_idx = -1;
		app.moji_time = 0;
		app.dam_ani_time = 0;
		app.loop_exp_point = 0;
		app.rare_percentage_up = 0;
		this.shared_data.alpha_mode = 0;
		app.dam_draw_position = 0;
		app.reflect_cnt = 0;
		app.reflect_cnt_keep = 0;
		app.btl_get_exp = 0;
		app.btl_get_gold = 0;
		app.btl_get_skill_point = 0;
		app.btl_get_exp_bonus = app.btl_get_gold_bonus = app.btl_get_skill_point_bonus = 0;
		app.keep_get_sp = 0;
		app.skl_combo_num = 0;
		app.skl_combo_draw_num_sub = app.skl_combo_draw_num = 0;
		app.double_atk_death_time = -1;
		app.atk_dam_late = 1;
		app.result_wait = 0;
		app.get_item_wait = 0;
		app.btl_all_trun = 0;
		app.use_zoku_max = 0;
		this.shared_data.btl_scr_ofs_x = 0;
		this.shared_data.btl_scr_ofs_spd = 0;
		this.shared_data.btl_scr_ofs_x_sub = 0;
		app.btl_scr_mode = 0;
		app.keep_bgm_wait = 0;
		app.get_bskill_num = -1;
		app.dam_req_idx_max = app.tag_set_idx_max = 0;
		app.draw_req_alpha = 100;
		app.skl_combo_draw_num_max = 0;
		app.result_phase = 0;
		app.takara_op_ani_wait = 0;
		app.takara_op_end = false;
		app.btl_menu_flg = false;
		app.btl_esc_flg = false;
		app.btl_all_esc_flg = false;
		app.btl_end_flg = false;
		app.ncall_flg = false;
		this.shared_data.back_shake = 0;
		app.attack_hit_flg = false;
		app.draw_dam_num_chk = false;
		// battle_flg is the one flag in this block set to true; the others are cleared.
		app.battle_flg = true;
		app.btl_auto_flg = app.btl_auto_flg_keep = false;
		app.battle_end_flg = false;
		this.shared_data.now_effect_draw_flg = 0;
		app.chr_move_flg = false;
		app.flash_req_flg = false;
		app.btl_ranaway_flg = false;
		app.btl_auto_flg_chg_chk_flg = false;
		app.kaiwa_flg = false;
		app.auto_moji_non_kasoku_flg = false;
		// sensei_flg and fuiuchi_flg are cleared only on a first attempt, so a retry keeps their
		// earlier values.
		if (app.btl_retry_flg == 0)
		{
			app.sensei_flg = app.fuiuchi_flg = false;
		}
		app.kakuri_chk_flg = false;
		app.act_chr_flg = false;
		app.btl_result_flg = false;
		app.res_bonus_end_flg = false;
		app.btl_skl_msg_flg = false;
		app.bcombo_ply_flg = false;
		app.hoshoku_flg = false;
		app.repeat_flg = false;
		app.repeat_end_flg = false;
		app.zenmetu_flg = false;
		app.skill_eisyou_flg = false;
		app.dam_ref_cnt = 0;
		app.auto_lock_flg = false;
		app.skill_dam_up_flg = false;
		app.atk_critical_flg = false;
		app.btl_turn_cnt = 0;
		app.command_ini_wait_time = 0;
		app.btl_act_chr_idx = -1;
		app.ncall_idx = 0;
		app.btl_counter_use_idx = -1;
		app.btl_emy_sum_damage = 0;
		app.btl_skill_idx_bak = -1;
		app.btl_exp_up_flg = app.btl_exp_up_flg2 = false;
		app.btl_gold_up_flg = app.btl_gold_up_flg2 = false;
		app.btl_sp_up_flg = app.btl_sp_up_flg2 = false;
		app.btl_emy_efe_idx = -1;
		app.emy_draw_add_cnt = 0;
		app.ambient_light_chg_tim = 0;
		app.skl_effect_on = false;
		app.boss_cam_flg = false;
		app.bcombo_num_idx = 0;
		app.btl_shouhi_agp_num = 0;
		app.b_menu_act_time_now = app.b_menu_act_time = 0;
		GSYS.emy_tex_png_flg = false;
		app.effect_set_flg = false;
		app.stan_button_draw_time = 0;
		app.btl_total_dam = 0L;
		app.btl_toppa_klv = 0;
		app.btl_get_kp = 0;
		app.draw_stat_str_chg_tim = 0;
		app.emy_draw_stat_str_chg_tim = 0;
		app.btl_high_total_dam2 = app.btl_total_dam2 = 0L;
		app.voice_req_dat = -1;
		app.voice_req_wait = 0;
		app.auto_chg_wait = 0;
		app.rupi_dam_goukei = 0L;
		app.moshasu_chr_idx = -1;
		app.com_set_selUse = -1;
		app.com_set_area_check = -1;
		app.chr_hanten_reset_flg = false;
		app.stan_moji_draw_flg = false;
		app.stan_button_draw_flg = false;
		app.non_tex_load_flg = false;
		app.battle_kyousei_end_flg = false;
		app.resist_flg = false;
		app.ijyou_fuyo_flg = false;
		app.non_escape_flg = false;
		app.stat_msg_set = false;
		app.eizoku_doku_flg = false;
		app.eizoku_doku_msg_flg = false;
		app.eizoku_virus_flg = false;
		app.eizoku_virus_msg_flg = false;
		app.eizoku_taida_flg = false;
		app.eizoku_taida_msg_flg = false;
		app.eizoku_hirou_flg = false;
		app.eizoku_hirou_msg_flg = false;
		app.kiri_msg_draw_flg = false;
		app.llboss_death_flg = false;
		app.btl_tw_flg_set = false;
		app.btl_shokai_chart_flg = false;
		app.exp_up_item_use = false;
		app.exp_up_item_use2 = false;
		app.sp_up_item_use = false;
		app.sp_up_item_use2 = false;
		app.gold_up_item_use = false;
		app.gold_up_item_use2 = false;
		app.get_exp_late = app.get_gold_late = app.get_exp_late2 = app.get_gold_late2 = 1;
		app.taihou_hit_per = 6553500;
		// Uses the array's own Length, so the whole table is cleared whatever its size.
		for (int i = 0; i < app.pre_action_chk_tbl.Length; i++)
		{
			app.pre_action_chk_tbl[i] = 0;
		}
		app.pre_action_csr = 5;
		app.taihou_csr_flg = 0;
		app.taihou_guard_action_flg = 0;
		app.taihou_action_flg = 0;
		app.turn_through_chr = -1;
		app.active_copy_chr = -1;
		for (int i = 0; i < 5; i++)
		{
			app.taihou_zoku_lv_tbl[i] = 0;
		}
		app.taihou_bonus_gold = 0;
		app.taihou_bonus_exp = 0;
		app.taihou_bonus_nor_drop = 0;
		app.taihou_bonus_rare_drop = 0;
		app.tougijyou_next_flg = 0;
		app.ply_escape_flg = false;
		app.btl_pha_end_action_flg = 0;
	}

	/// <summary>
	/// Adds one combatant. chr_flg 0 adds to btl_ply_max and 1 adds to btl_emy_max, and both take
	/// slot btl_chr_max. chr_flg 2 always writes slot 11 and does not advance btl_chr_max. Stats
	/// are floored, scaled by mode and then capped before they are stored as shorts. After that the
	/// image, size and screen position are derived.
	/// </summary>
	private void btl_chr_make(GameLib app, int chr_flg, int hpmax, int hp, int spmax, int sp, int str, int str2, int def, int vit, int mnd, int mdef, int agl, int img, int ptn, int stat, int size, int area, int lv, int flg)
	{
		int num = app.btl_chr_max;
		int num2 = 0;
		int num3 = 0;
		if (chr_flg == 0)
		{
			app.btl_ply_max++;
		}
		else if (chr_flg == 1)
		{
			app.btl_emy_max++;
			// Only enemies get a scaling case from scr_hensu[20]: below 20 gives case 1, exactly
			// 30 gives case 2, and any other value gives the default case.
			if (app.scr_hensu[20] < 20)
			{
				num3 = 1;
			}
			else if (app.scr_hensu[20] == 30)
			{
				num3 = 2;
			}
		}
		else if (chr_flg == 2)
		{
			num = 11;
		}
		// agl, str, vit, mnd and mdef are raised to 1 when they are 0 or below. def is raised only
		// when it equals 0. These floors come before the scaling, so a str of 1 scaled by 70%
		// becomes 0.
		if (agl <= 0)
		{
			agl = 1;
		}
		if (str <= 0)
		{
			str = 1;
		}
		if (def == 0)
		{
			def = 1;
		}
		if (vit <= 0)
		{
			vit = 1;
		}
		if (mnd <= 0)
		{
			mnd = 1;
		}
		if (mdef <= 0)
		{
			mdef = 1;
		}
		// Enemies get a 120% HP boost when scr_flg[140] is 2, using integer division: hp 1000
		// becomes 1200.
		if (chr_flg == 1 && app.scr_flg[140] == 2)
		{
			hp = hp * 120 / 100;
			hpmax = hpmax * 120 / 100;
		}
		// Case 1 scales def, str and agl by percentages that depend on scr_flg[140]. For example,
		// str 150 at 70% becomes 105.
		switch (num3)
		{
		case 1:
		{
			int num4;
			if (app.scr_flg[140] != 2)
			{
				num4 = def * 80;
				def = num4 / 100;
				num4 = str * 70;
				str = num4 / 100;
				num4 = agl * 95;
				agl = num4 / 100;
			}
			else
			{
				num4 = def * 90;
				def = num4 / 100;
				num4 = str * 70;
				str = num4 / 100;
				num4 = agl * 77;
				agl = num4 / 100;
			}
			break;
		}
		case 2:
		{
			int num4;
			if (app.scr_flg[140] != 2)
			{
				num4 = hp * 70;
				// hpmax is overwritten with the scaled hp, not scaled from its own value. An hp of
				// 1200, already raised from 1000, becomes 840 for both.
				hp = (hpmax = num4 / 100);
				num4 = str * 80;
				str = num4 / 100;
				num4 = agl * 90;
				agl = num4 / 100;
				num4 = def * 80;
				def = num4 / 100;
			}
			else
			{
				num4 = hp * 70;
				hp = (hpmax = num4 / 100);
				num4 = str * 70;
				str = num4 / 100;
				num4 = agl * 80;
				agl = num4 / 100;
				num4 = def * 90;
				def = num4 / 100;
			}
			break;
		}
		default:
			// In the default case, enemies are boosted and non-enemies get an agility bonus. For
			// an enemy with scr_flg[140] of 2, the boost is larger when exactly one of the four
			// now_monster_group_tbl entries is non-negative and btl_esc_flg is false.
			if (chr_flg == 1)
			{
				if (app.scr_flg[140] == 2)
				{
					int num4;
					for (num2 = 0, num4 = 0; num4 < 4; num4++)
					{
						if (app.now_monster_group_tbl[num4] >= 0)
						{
							num2++;
						}
					}
					if (!app.btl_esc_flg && num2 == 1)
					{
						num4 = str * 135;
						str = num4 / 100;
						num4 = mnd * 126;
						mnd = num4 / 100;
						num4 = def * 133;
						def = num4 / 100;
						num4 = mdef * 130;
						mdef = num4 / 100;
						num4 = agl * 131;
						agl = num4 / 100;
						// agl is multiplied twice in a row: 100 becomes 131 and then 144.
						num4 = agl * 110;
						agl = num4 / 100;
					}
					else
					{
						num4 = str * 130;
						str = num4 / 100;
						num4 = mnd * 126;
						mnd = num4 / 100;
						num4 = def * 131;
						def = num4 / 100;
						num4 = mdef * 130;
						mdef = num4 / 100;
						num4 = agl * 130;
						agl = num4 / 100;
						num4 = agl * 110;
						agl = num4 / 100;
					}
				}
				else
				{
					int num4 = str * 103;
					str = num4 / 100;
					num4 = agl * 110;
					agl = num4 / 100;
				}
			}
			else if (app.scr_flg[140] == 2)
			{
				int num4 = agl * 129;
				agl = num4 / 100;
				num4 = def * 103;
				def = num4 / 100;
				num4 = mdef * 106;
				mdef = num4 / 100;
			}
			else
			{
				int num4 = agl * 116;
				agl = num4 / 100;
			}
			break;
		}
		// Caps keep every stat that is cast to short below within range: 32000 for the stats and
		// SP, 99999999 for HP. str2 is cast without a cap.
		if (agl >= 32000)
		{
			agl = 32000;
		}
		if (str >= 32000)
		{
			str = 32000;
		}
		if (def >= 32000)
		{
			def = 32000;
		}
		if (vit >= 32000)
		{
			vit = 32000;
		}
		if (mnd >= 32000)
		{
			mnd = 32000;
		}
		if (mdef >= 32000)
		{
			mdef = 32000;
		}
		if (hpmax >= 99999999)
		{
			hpmax = 99999999;
		}
		if (hp >= 99999999)
		{
			hp = 99999999;
		}
		if (spmax >= 32000)
		{
			spmax = 32000;
		}
		if (sp >= 32000)
		{
			sp = 32000;
		}
		app.btl_chr_ptn[num] = ptn;
		app.btl_chr_hp_max[num] = hpmax;
		app.btl_chr_hp[num] = hp;
		app.btl_chr_hp_write[num] = hp;
		app.btl_chr_sp_max[num] = spmax;
		app.btl_chr_sp[num] = sp;
		app.btl_chr_sp_write[num] = sp;
		app.btl_chr_str[num] = (short)str;
		app.btl_chr_str2[num] = (short)str2;
		app.btl_chr_def[num] = (short)def;
		app.btl_chr_vit[num] = (short)vit;
		app.btl_chr_mnd[num] = (short)mnd;
		app.btl_chr_mdef[num] = (short)mdef;
		app.btl_chr_agl[num] = (short)agl;
		// The keep copies hold the values after scaling and capping.
		app.btl_chr_str_keep[num] = app.btl_chr_str[num];
		app.btl_chr_def_keep[num] = app.btl_chr_def[num];
		app.btl_chr_mnd_keep[num] = app.btl_chr_mnd[num];
		app.btl_chr_mdef_keep[num] = app.btl_chr_mdef[num];
		app.btl_chr_agl_keep[num] = app.btl_chr_agl[num];
		app.btl_chr_size[num] = (short)size;
		app.btl_chr_area[num] = (short)area;
		app.btl_chr_lv[num] = (sbyte)lv;
		this.btl_chr_clear(app, num);
		// btl_chr_clear runs before the status is stored. The status keeps only its low 16 bits.
		app.btl_chr_stat[num] = stat & 65535;
		if (chr_flg == 0)
		{
			// For party members, bits 512, 1024, 32768 and 16384 each start status counter 1, 2,
			// 38 or 31. The counter's value is then overwritten from a script-variable block
			// offset by scr_hensu[269 + slot]. For example, slot 0 with scr_hensu[269] = 2 reads
			// counter 1 from scr_hensu[834].
			if ((app.btl_chr_stat[num] & 512) != 0)
			{
				this.stat_counter_set(app, num, 1, 5, 8);
				app.btl_chr_stat_counter[num][1] = (sbyte)app.scr_hensu[832 + app.scr_hensu[269 + num]];
			}
			if ((app.btl_chr_stat[num] & 1024) != 0)
			{
				this.stat_counter_set(app, num, 2, 5, 8);
				app.btl_chr_stat_counter[num][2] = (sbyte)app.scr_hensu[824 + app.scr_hensu[269 + num]];
			}
			if ((app.btl_chr_stat[num] & 32768) != 0)
			{
				this.stat_counter_set(app, num, 38, 5, 8);
				app.btl_chr_stat_counter[num][38] = (sbyte)app.scr_hensu[1021 + app.scr_hensu[269 + num]];
			}
			if ((app.btl_chr_stat[num] & 16384) != 0)
			{
				// Bit 16384 also sets bit 4 of btl_chr_flg2.
				app.btl_chr_flg2[num] |= 4;
				this.stat_counter_set(app, num, 31, 5, 5);
				app.btl_chr_stat_counter[num][31] = (sbyte)app.scr_hensu[1029 + app.scr_hensu[269 + num]];
			}
		}
		// img packs an image number in its low byte and a colour number in the next byte: 773
		// (0x0305) gives image 5 and colour 3. A negative img gives image -1 and, through the
		// sign-extending shift, colour 255.
		app.btl_chr_img_no[num] = (short)((img >= 0) ? (img & 255) : -1);
		app.btl_chr_col_no[num] = (short)(img >> 8 & 255);
		// A negative img is stored as the image index directly. Otherwise, only while
		// btl_short_cut_num is below 16, btl_chr_img_set supplies the index and ptn is replaced by
		// 466 + index - 23. For example, index 25 gives ptn 468.
		if (img < 0)
		{
			app.btl_chr_img_idx[num] = (short)img;
		}
		else if (app.btl_short_cut_num < 16)
		{
			app.btl_chr_img_idx[num] = this.btl_chr_img_set(app, img, 0, num);
			app.btl_chr_ptn[num] = 466 + (app.btl_chr_img_idx[num] - 23);
			this.btl_emy_model_set(app, num, area, flg);
		}
		// Enemies are 120 by 175 and others 70 by 114. An enemy's area is shifted by its
		// btl_mon_model_size code to pick another row of the centre table: code 1 adds 9, codes 2,
		// 3, 4 and 6 add 18, and code 8 adds 36. Any other code leaves area unchanged.
		if (chr_flg == 1)
		{
			app.btl_chr_width[num] = 120;
			app.btl_chr_height[num] = 175;
			app.btl_chr_pos_ofsz[num] = 0f;
			if (this.btl_mon_model_size[app.btl_chr_img_no[num]] == 1)
			{
				area += 9;
			}
			else if (this.btl_mon_model_size[app.btl_chr_img_no[num]] == 4 || this.btl_mon_model_size[app.btl_chr_img_no[num]] == 6 || this.btl_mon_model_size[app.btl_chr_img_no[num]] == 2 || this.btl_mon_model_size[app.btl_chr_img_no[num]] == 3)
			{
				area += 18;
			}
			else if (this.btl_mon_model_size[app.btl_chr_img_no[num]] == 8)
			{
				area += 36;
			}
		}
		else
		{
			app.btl_chr_width[num] = 70;
			app.btl_chr_height[num] = 114;
			app.btl_chr_pos_ofsz[num] = 0f;
			if (chr_flg == 0)
			{
				app.btl_chr_bp_write[num] = app.scr_hensu[800 + app.scr_hensu[269 + num]];
			}
		}
		// The foot y is the centre plus half the height. For a party member in area 0 that is 160
		// + 57 = 217. For enemies, the half height (87) is scaled by emy_draw_rate_get's
		// percentage, and top_y mirrors it above the centre. chr_flg 2 gets no position here.
		if (chr_flg == 0)
		{
			app.btl_chr_down_x[num] = this.btl_chr_cen_pos_tbl[area][0];
			app.btl_chr_down_y[num] = (short)(this.btl_chr_cen_pos_tbl[area][1] + (app.btl_chr_height[num] >> 1));
			app.btl_chr_cen_x[num] = this.btl_chr_cen_pos_tbl[area][0];
			app.btl_chr_cen_y[num] = this.btl_chr_cen_pos_tbl[area][1];
		}
		else if (chr_flg == 1)
		{
			app.btl_chr_down_x[num] = this.btl_chr_cen_pos_tbl[area][0];
			app.btl_chr_down_y[num] = (short)(this.btl_chr_cen_pos_tbl[area][1] + (app.btl_chr_height[num] >> 1) * this.emy_draw_rate_get(app, num) / 100);
			app.btl_chr_top_y[num] = (short)(this.btl_chr_cen_pos_tbl[area][1] - (app.btl_chr_height[num] >> 1) * this.emy_draw_rate_get(app, num) / 100);
			app.btl_chr_cen_x[num] = this.btl_chr_cen_pos_tbl[area][0];
			app.btl_chr_cen_y[num] = this.btl_chr_cen_pos_tbl[area][1];
		}
		// Advancing btl_chr_max gives the next call the next slot. Slot 11 used by chr_flg 2 is
		// not counted.
		if (chr_flg != 2)
		{
			app.btl_chr_max++;
		}
	}

	/// <summary>
	/// Returns 1 if any boss_tex_chg_monster entry decodes to the given image and colour numbers,
	/// otherwise 0. Entries are decoded like btl_chr_make's img, so the result matches
	/// btl_chr_img_no and btl_chr_col_no.
	/// </summary>
	private int btl_boss_tex_chg_emy_chk(GameLib app, int img_no, int col_no)
	{
		int i = 0;
		int num = this.boss_tex_chg_monster.Length;
		int num2 = 0;
		while (i < num)
		{
			int num3 = (this.boss_tex_chg_monster[i] >= 0) ? (this.boss_tex_chg_monster[i] & 255) : -1;
			int num4 = this.boss_tex_chg_monster[i] >> 8 & 255;
			if (num3 == img_no && num4 == col_no)
			{
				num2 = 1;
				break;
			}
			i++;
		}
		return num2;
	}

	/// <summary>
	/// Reads kachin_tex_chg_monster as pairs of a packed image/colour key and a value. It returns
	/// the value of the first pair whose key matches, or 0 when none does. Length/2 ignores a
	/// trailing unpaired element.
	/// </summary>
	private int btl_kachin_tex_chg_emy_chk(GameLib app, int img_no, int col_no)
	{
		int i = 0;
		int num = this.kachin_tex_chg_monster.Length / 2;
		int result = 0;
		while (i < num)
		{
			int num2 = (this.kachin_tex_chg_monster[i * 2] >= 0) ? (this.kachin_tex_chg_monster[i * 2] & 255) : -1;
			int num3 = this.kachin_tex_chg_monster[i * 2] >> 8 & 255;
			if (num2 == img_no && num3 == col_no)
			{
				result = this.kachin_tex_chg_monster[i * 2 + 1];
				break;
			}
			i++;
		}
		return result;
	}
}
