/*
 * Runs each battle frame and the moves out of battle. pha_btl may run the battle logic, then draws
 * the map, the models through btl_char_disp, the hit and damage counters, screen flashes, effects
 * and frames, and then checks for the end of the game. pha_btl_end_ini blanks the screen and
 * clears the battle flags. pha_btl_end then sets the music, frees enemy effect objects, caps each
 * party member's stored values and picks the next phase. pha_btl_game_over drives a two-row
 * confirm through q_active, q_active2 and q_selAsk, which persist across frames.
 */
using UnityEngine;
using UnityEngine.UI;

public partial class gameSystem : MonoBehaviour
{
	private string[]	ask_str2								= {"はい", "いいえ"};	// placeholder: the labels are unknown; 0 carries the choice out, 1 goes back
	private Color[]	cam_flush_col						= {};
	/// <summary>
	/// The three cam_flush arrays share one index per flash slot: the flag marks the slot active,
	/// num counts the fills left and tim counts frames, and the fill color comes from
	/// cam_flush_col.
	/// </summary>
	private bool[]	cam_flush_flg						= new bool[3];
	private int[]	cam_flush_num						= new int[3];
	private int[]	cam_flush_tim						= new int[3];
	void pha_btl(GameLib app)
	{
		snd_on_off_chk(app);
		app.cptDrw |= 2;
		int i;
		// btl_main is skipped while the KEY_DIR_SC_UP bit of btl_moji_flg is set, unless
		// btl_retry_flg forces it.
		if ((app.btl_moji_flg & KEY_DIR_SC_UP) == 0 || app.btl_retry_flg != 0)
		{
			srnd(app);
			i = 0;
			btl_main(app);
			++i;
		}
		// On a frame where game_load_flg is set, the flag is cleared and nothing else is drawn.
		if (app.game_load_flg != 0)
		{
			app.game_load_flg = 0;
		}
		else
		{
			if (app.gamPha != KEY_DIR_ASTER)
			{
				int ss1 = 100;
				ran_critical_flash_chk(app);
				// The bit is cleared below, so the white half-fill that takes the map's place
				// lasts one frame. req_col2 is put back after the fill's calls.
				if ((app.other_flg & SYS_KEY_BUTTON_OFF) != 0 && app.atk_btl_wait == 0)
				{
					Color btl_color = req_col2;
					req_flush(1);
					g2d_req_init(1.00f);
					setColor(0xffffff);
					fillRect_half(-screen_ofx, 0 - screen_ofy, screen_width, 640 + screen_ofy * 2, 70);
					req_col2 = btl_color;
					app.other_flg &= ~SYS_KEY_BUTTON_OFF;
					draw3d_start(0, 0, 960, 640);
					draw3d_camera2(_cam, _rot, app._up, field_of_view);
				}
				else
				{
					req_flush(1);
					g2d_req_init(1.00f);
					app.chr_move_flg = false;
					if (app.skl_effect_on)
					{
						// While the skill effect is on, ss1 falls as the timer counts down: tim 10
						// gives 100, and each step removes about 7. The timer stops at 0, so the
						// level then holds near 30.
						float chg_par1 = 1.00f - (10 - app.ambient_light_chg_tim) * 0.07f;
						ss1 = (int)(chg_par1 * 100);

						if (app.ambient_light_chg_tim != 0)
						{
							--app.ambient_light_chg_tim;
						}
					}
					else if (app.ambient_light_chg_tim != 0)
					{
						// This is the reverse ramp: tim 10 gives about 30, and each step adds
						// about 7. Once the timer reaches 0, ss1 keeps its default of 100.
						float chg_par2 = 0.30f + (10 - app.ambient_light_chg_tim) * 0.07f;
						ss1 = (int)(chg_par2 * 100);
						--app.ambient_light_chg_tim;
					}
					// The map is drawn in two passes at the same ss1, with mode 0 here and mode 1
					// after the characters.
					btl_map_draw(app, 0, ss1, 0);
					draw3d_start(0, 0, 960, 640);
					draw3d_camera2(_cam, _rot, app._up, field_of_view);
				}
				app.chr_move_flg = false;
				// These checks run before btl_char_disp, so whatever state they change is in place
				// when the models are drawn.
				btl_chr_color_req_chk(app);
				btl_chr_alpha_req_chk(app);
				btl_chr_trans_req_chk(app);
				btl_chr_rotate_req_chk(app);
				btl_chr_scale_req_chk(app);
				btl_chr_scale_req_chk2(app);
				obj_ani_end_set_chk(app);
				btl_obj_animation_chk(app);
				btl_char_disp(app);
				btl_map_draw(app, 0, ss1, 1);
				// The combo counter appears only from two hits upward.
				if (app.skl_combo_draw_num > 1)
				{
					string str3 = get_str_large_num(app, app.skl_combo_draw_num, 1);
					set_font_type2(KEY_DIR_10);
					i = 57;
					int j = 0;
					if (app.btl_total_dam2 > 1)
					{
						j = KEY_DIR_12;
					}
					draw_ptn_sub(app, 10, 762 + screen_ofx, KEY_ALL_WORK_IDX + screen_ofy, i, 100, 0);
					__setColor(app, 0xffffff);
					draw_kazu_str_sub(app, app.skl_combo_draw_num, 1, 784 + screen_ofx, 122 + screen_ofy, 1, 0, KEY_DIR_4);
					drawString_sub(app, "ＨＩＴ", 806 + screen_ofx, 122 + screen_ofy, 0, KEY_DIR_6);
				}
				if (app.btl_total_dam2 > 1)
				{
					string str4 = "総ダメージ：";
					string str5 = get_str_large_numL(app, app.btl_total_dam2, 1);
					set_font_type2(KEY_DIR_10);
					i = 145;
					int j = 0;
					draw_ptn_sub(app, 10, screen_ofx + 600, screen_ofy + 92, i, 100, 0);
					__setColor(app, 0xffffff);
					_drawString(str4, screen_ofx + 608, screen_ofy + 94);
					draw_kazu_str_sub(app, app.btl_total_dam2, 1, 844 + screen_ofx, screen_ofy + 94, 1, 0, KEY_DIR_4);
				}

				// An active slot fills the screen on frames where tim % 4 is 0. Example: num 2
				// with tim 0 fills at tim 0 and tim 4; num then reaches 0 and the slot turns off.
				for (i = 0; i < 3; ++i)
				{
					if (cam_flush_flg[i])
					{
						if (cam_flush_tim[i] % 4 == 0)
						{
							__setColor(app, (((int)(cam_flush_col[i].r * 255)) << KEY_DIR_2) | (((int)(cam_flush_col[i].g * 255)) << 8) | ((int)(cam_flush_col[i].b * 255)));
							_fillRect(-screen_ofx, -screen_ofy, screen_width, screen_height);
							--cam_flush_num[i];
						}
						if (cam_flush_num[i] != 0)
						{
							++cam_flush_tim[i];
						}
						else
						{
							cam_flush_flg[i] = false;
						}
					}
				}

				efe_control();
				dam_draw(app);
				// The shown combo catches up to skl_combo_draw_num_sub by at most two per frame
				// and never passes it.
				if (app.skl_combo_draw_num_sub > app.skl_combo_draw_num)
				{
					++app.skl_combo_draw_num;
					if (app.skl_combo_draw_num_sub > app.skl_combo_draw_num)
					{
						++app.skl_combo_draw_num;
					}
				}
				if (!app.result_start_flg)
				{
					if (!app.btl_end_flg)
					{
						if (app.btl_short_cut_num < KEY_DIR_2)
						{
							que_tbl_move_draw(app);
						}
					}
				}
				app.dram_draw_flg = false;
				if (app.btl_jump != 1)
				{
					btl_cock_draw(app);
				}
			}
			// In phase KEY_DIR_14, btl_moji_disp is drawn before the frames so they cover it. In
			// other phases it is drawn after them (below).
			if (app.btl_pha == KEY_DIR_14 && app.btl_retry_flg == 0)
			{
				btl_moji_disp(app);
			}
			cock_disp(app);
			cock_waku_draw(app, 1);
			if (app.btl_pha == KEY_DIR_24)
			{
				btl_chart_draw(app);
			}
			obj_ani_end_chk(app);
			if (app.btl_pha != KEY_DIR_14 && app.btl_retry_flg == 0)
			{
				btl_moji_disp(app);
			}

			if (app.gamPha != KEY_DIR_ASTER)
			{
				btl_chr_ptn_chg_chk(app);
				snd_req_chk(app);
				keep_act_tbl_chk(app, 1);
			}
			else if (app.gamPha == KEY_DIR_ASTER)
			{
				__setColor(app, 0x000000);
				_fillRect(0, 0, 960, 640);
				btl_eve_work_init(app);
			}
			game_end_chk(app);
			// btl_pause_flg is cleared only after game_end_chk has run, so any pause set during
			// the frame lasts just that frame.
			app.btl_pause_flg = 0;
		}
	}

	void pha_btl_end_ini(GameLib app)
	{
		// The phase, the black fill and the loading graphic are set in one call, before
		// pha_btl_end runs.
		app.gamPha = KEY_DIR_23;
		__setColor(app, 0x000000);
		_fillRect(0, 0, 960, 640);
		GSYS.game_btl_flg = false;
		app.battle_flg = false;	// the field's menus read it (a victory leaves it set)
		draw_now_loading(app, app.sysTim, icade_col_par_get());
	}

	void pha_btl_end(GameLib app)
	{
		app.sync_time = KEY_DIR_ALL;
		snd_stop(app, 1);
		app.result_start_flg = false;
		app.snow_btl_map_flg = false;
		// When scr_hensu[0x114] is 0, the field music is restored, and sftKeyChg2 becomes 5 on a
		// ride map. Otherwise, unless the next tougijyou fight is chosen, the entry is set to 1
		// and the music stops.
		if (app.scr_hensu[0x114] == 0)
		{
			app.sftKeyChg = 2;
			app.sftKeyChg2 = 0;
			if (world_flg_ride_map_get(app, 0) != 0)
			{
				app.sftKeyChg2 = 5;
			}
			map_bgm_req_set(app);
			app.joy_wait = 6;
		}
		else if (app.tougijyou_next_flg == 0 || app.selAsk == 0)
		{
			app.scr_hensu[0x114] = 1;
			bgm_stop(app);
		}
		// Enemy effect objects are stored from index 0, so battle slot i maps to i - btl_ply_max.
		// Each one is destroyed and nulled.
		int i = app.btl_ply_max;
		while (i < app.btl_chr_max)
		{
			if (app.btl_efe_obj_id_emy[i - app.btl_ply_max] != null)
			{
				UnityEngine.Object.Destroy(app.btl_efe_obj_id_emy[i - app.btl_ply_max]);
				app.btl_efe_obj_id_emy[i - app.btl_ply_max] = null;
			}
			++i;
		}
		for (i = 0; i < app.btl_ply_max; ++i)
		{
			// When parameter 6 exceeds parameter 8, the stored value is capped at parameter 8. The
			// short at 0x19a is likewise capped at the sum of the three entries.
			if (chr_para_get(app, app.scr_hensu[0x10d + i], 6) > chr_para_get(app, app.scr_hensu[0x10d + i], 8))
			{
				sint_set2(app, app.scr_hensu, 0x18a + app.scr_hensu[0x10d + i], 0x45b + app.scr_hensu[0x10d + i], chr_para_get(app, app.scr_hensu[0x10d + i], 8));
			}
			if (app.scr_hensu[0x19a + app.scr_hensu[0x10d + i]] > app.scr_hensu[0x1a2 + app.scr_hensu[0x10d + i]] + app.scr_hensu[0x22a + app.scr_hensu[0x10d + i]] + app.scr_hensu[0x2da + app.scr_hensu[0x10d + i]])
			{
				app.scr_hensu[0x19a + app.scr_hensu[0x10d + i]] = (short)(app.scr_hensu[0x1a2 + app.scr_hensu[0x10d + i]] + app.scr_hensu[0x22a + app.scr_hensu[0x10d + i]] + app.scr_hensu[0x2da + app.scr_hensu[0x10d + i]]);
			}
			// A value of zero or less is raised to 1. Otherwise a nonzero soubi_kouka_chk
			// percentage rescales both values: for example, b 50 with a cap of 300 gives 150.
			if (sint_get2(app, app.scr_hensu, 0x18a + app.scr_hensu[0x10d + i], 0x45b + app.scr_hensu[0x10d + i]) <= 0)
			{
				sint_set2(app, app.scr_hensu, 0x18a + app.scr_hensu[0x10d + i], 0x45b + app.scr_hensu[0x10d + i], 1);
			}
			else
			{
				int b = soubi_kouka_chk(app, i, KEY_SENSOR_INIT);
				if (b != 0)
				{
					sint_set2(app, app.scr_hensu, 0x18a + app.scr_hensu[0x10d + i], 0x45b + app.scr_hensu[0x10d + i], chr_para_get(app, app.scr_hensu[0x10d + i], 8) * b / 100);
					app.scr_hensu[0x19a + app.scr_hensu[0x10d + i]] = (short)((app.scr_hensu[0x1a2 + app.scr_hensu[0x10d + i]] + app.scr_hensu[0x22a + app.scr_hensu[0x10d + i]] + app.scr_hensu[0x2da + app.scr_hensu[0x10d + i]]) * b / 100);
				}
			}
			app.scr_hensu[0x10d + i] = app.keep_chr_narabi[i];
		}
		GSYS.res_unload_req_flg = 1;
		// Going on to the next tougijyou fight keeps the battle resources through
		// btl_retry_data_init. Any other choice releases them and returns to phase 71 with genCnt
		// 5.
		if (app.tougijyou_next_flg != 0 && app.selAsk != 0)
		{
			app.gamPha = KEY_DIR_MOVE;
			app.scr_hensu[0x13d] = (short)get_toubijyou_group(app, app.scr_hensu[KEY_DIR_14]);
			btl_retry_data_init(app);
		}
		else
		{
			btl_chr_img_init(app);
			btl_voi_all_release();
			// The battle's effect requests end with it, or the field's messages wait on them.
			effect_req_cnt_reset();
			app.gamPha = 71;
			app.genCnt = 5;
			if (app.scr_hensu[0x13d] == 250)
			{
				app.scr_flg[0x48] = 1;
				app.chrMakChk = true;
			}
			if (app.scr_flg[0x8f] != 0)
			{
				app.scr_flg[0x8f] = 0;
			}
		}
		__setColor(app, 0x000000);
		_fillRect(0, 0, 960, 640);
		draw_now_loading(app, app.sysTim, icade_col_par_get());
	}

	void pha_btl_game_over(GameLib app)
	{
		shared_data.sys_window_flg = KEY_DIR_2;
		snd_on_off_chk(app);
		// genCnt counts frames. After five of them the question opens, with row 1 preselected.
		++app.genCnt;
		if (app.q_active == 0 && app.genCnt > 5)
		{
			app.q_active = 1;
			app.selAsk = 0;
			app.q_selAsk = 1;
		}
		__setColor(app, 0x000000);
		_fillRect(0, 0, 960, 640);
		req_flush(1);
		g2d_req_init(1.00f);
		__setColor(app, 0xffffff);
		setFont(0, KEY_DIR_18);
		if (app.q_active2 == 0)
		{
			_drawStringWidthCenter("ゲームオーバー", 480, 188 + app.fonty);
		}
		// The FAP shown is the stored kakin_hensu amount plus btl_shouhi_agp_num.
		_drawStringWidthCenter("現在の所持ＦＡＰ：" + (sint_get(app, app.kakin_hensu, 0) + app.btl_shouhi_agp_num), 480, 468 + app.fonty);
		setFont(0, KEY_DIR_10);
		if (app.q_active == 1)
		{
			// q_select runs while no confirm is open, or while an effect plays.
			if (app.q_active2 == 0 || app.efe_draw_flg != 0)
			{
				q_select(app);
			}
			if (app.q_active2 != 0)
			{
				int i;
				int j;
				int k = j = i = 0;
				int d = 0;
				setFont(0, KEY_DIR_16);
				if (app.q_active2 == 1)
				{
					_drawStringWidthCenter("５０ＦＡＰで全回復し、途中から戦闘を再開します。", 480, 188 + app.fonty);
				}
				else if (app.q_active2 == 2)
				{
					_drawStringWidthCenter("この戦闘の始めから再挑戦します。", 480, 188 + app.fonty);
				}
				else if (app.q_active2 == 3)
				{
					if (app.scr_flg[0x8e] == 2)
					{
						_drawStringWidthCenter("戦闘を終了します。", 480, 188 + app.fonty);
					}
					else
					{
						_drawStringWidthCenter("タイトルへ戻ります。", 480, 188 + app.fonty);
					}
				}
				_drawStringWidthCenter("よろしいですか？", 480, 250 + app.fonty);
				i = 0;
				// The two rows are drawn 82 pixels apart. The selected row gets yellow text, the
				// 0x4000 style bit and outline color 0.
				while (i < 2)
				{
					int u8b = 8;
					j = 0;
					k = 1;
					__setColor(app, 0xffffff);
					if (i == app.q_selAsk)
					{
						u8b |= 0x4000;
						__setColor(app, 0xffff00);
						j = 4;
						k |= 4;
						setHutiColor(app, 0);
					}
					app.sys_key_req_hosei_flg = 0;
					draw_win_cur_area(app, 80, 322 + i * 82 - 7, 800, KEY_DIR_MENU, u8b, j, 100, (long)(14 + i));
					app.sys_key_req_hosei_flg = 1;
					drawString_sub(app, ask_str2[i], 480, 322 + i * 82, k);
					++i;
				}
				setFont(0, KEY_DIR_10);
				// A trigger in the 49152 bits, with none of the 1225 bits held, picks a row
				// through get_sc_key_idx. Picking the selected row confirms it (d = 1). Picking
				// the other row moves the cursor (d = 2), and the rest of this frame's input is
				// skipped.
				if ((app.joyCnt & 1225) == 0 && (app.joyTrg & 49152) != 0)
				{
					i = app.q_selAsk;
					app.q_selAsk = (sbyte)get_sc_key_idx(app.joyTrg & 49152);
					if (i == app.q_selAsk)
					{
						d = 1;
					}
					else
					{
						snd_req_sub(app, KEY_DIR_8, 1);
						d = 2;
					}
				}
				if (d != 2)
				{
					if ((app.joyTrg & _KEY_DIR_SELECT) != 0 || d != 0)
					{
						snd_req_sub(app, KEY_DIR_9, 1);
						// Row 0 starts effect 14. Row 1 closes the confirm and returns to
						// q_select.
						if (app.q_selAsk == 0)
						{
							efe_set(app, 14, 5, 0, 0, 0);
						}
						else
						{
							app.q_active2 = 0;
						}
					}
					else if ((app.joyCnt & 9) != 0)
					{
						snd_req_sub(app, KEY_DIR_8, 1);
						app.q_selAsk = (sbyte)((app.q_selAsk + 1) & 1);
					}
				}
			}
		}
		cock_waku_draw(app, 1);
		if (app.efe_draw_flg != 0)
		{
			disp_efe_ctrl(app);
			// Bit 128 of efe_draw_flg shows black in place of the effect.
			if ((app.efe_draw_flg & 128) != 0)
			{
				__setColor(app, 0x000000);
				_fillRect(0, 0, 960, 640);
			}
			else
			{
				efe_draw(app);
			}
		}
		else if (app.gamPha != KEY_DIR_25)
		{
			__setColor(app, 0x000000);
			_fillRect(0, 0, 960, 640);
			app.scr_flg[0x3b] = 0;
		}
	}

	void btl_skill_item_menu(GameLib app)
	{
		if (app.item_show_mode == 1)
		{
			menu_item_draw(app);
		}
		else
		{
			menu_stat_skill_draw(app);
		}
	}

	// Puts this frame's battle models on the camera layer (shadows are their children): the party,
	// the living enemies with their HP bars and the fallen ones while their death animation plays,
	// then the target marks of the choosing phases.
	void btl_char_disp(GameLib app)
	{
		int i, chr;
		for (i = 0; i < app.btl_ply_max; i++)
		{
			// Scr_hensu index 269 is the same 0x10d party table. A model with alpha 0 is not
			// drawn, but its animation still advances while HP is above 0.
			chr = app.scr_hensu[269 + i];
			if (chr < 0 || GSYS.cobj_data_obj[chr] == null)
			{
				continue;
			}
			if (app.btl_chr_alpha[i] != 0)
			{
				g3d_req(GSYS.cobj_data_obj[chr]);
			}
			if (app.btl_chr_hp[i] > 0)
			{
				btl_chr_ani_ctrl(app, chr, 0);
			}
		}
		draw3d_end();	// the party's models end the 3D pass; the rest goes to the 2D layer
		for (i = app.btl_ply_max; i < app.btl_chr_max; i++)
		{
			// A fallen enemy is drawn only while flag bit 32 is set and btldeathTime is positive.
			// An enemy's HP bar is shown only while it is alive.
			if (app.btl_chr_hp[i] <= 0 && ((app.btl_chr_flg[i] & 32) == 0 || app.btldeathTime <= 0))
			{
				continue;
			}
			emy_draw_ptn_sub(app, i, 0, 0, app.btl_chr_down_x[i], app.btl_chr_down_y[i], 0, 0);
			if (app.btl_chr_hp[i] > 0 && app.btl_short_cut_num < KEY_DIR_2 && !app.result_start_flg)
			{
				emy_hp_bar_draw(app, i);
			}
		}
		// Target marks appear in phases 6, 7 and 23, and in phase 2 only when the first queued
		// actor is a party slot.
		if (app.btl_pha == 6 || app.btl_pha == 7 || app.btl_pha == 23 || (app.btl_pha == 2 && app.btl_act_que_tbl[0] < app.btl_ply_max))
		{
			tag_sel_draw(app);
		}
		chr_ani_chg_chk(app);
	}
}
