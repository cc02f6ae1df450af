/*
  「ガールズ ブレイク」ゲームシステム定義
*/

using UnityEngine;

using System;

using System.Xml.Serialization;
using System.Xml.XPath;

public partial class gameSystem {
	/// <summary>
	/// Shared store that the methods here read and write. Party models sit in object slots 0 plus
	/// the character number, enemy models in slots 9 plus the enemy number. It also holds the
	/// last-read model names and the release flags that btl_fbx_tex_release and btl_fbx_tex_reset
	/// hand between each other.
	/// </summary>
	private GSys	GSYS;
	/// <summary>
	/// Indexed by scr_hensu[530+c]-424 in btl_chr_fbx_road_idx; the value becomes the number after
	/// "p" in the character texture name.
	/// </summary>
	private int[]	ace_tex_chg_tbl						= {};
	/// <summary>
	/// Indexed by scr_hensu[522+c]-354; the value is passed through NumKeta with 2 to build the
	/// armor texture name.
	/// </summary>
	private int[]	amr_tex_chg_tbl						= {};
	/// <summary>
	/// Gives the animation layer for each clip index 0..KEY_DIR_8-1 when party models are
	/// initialised; every entry starts at 0.
	/// </summary>
	private int[]	anime_layer_tbl						= new int[22];	// placeholder: layer 0 for each party clip
	/// <summary>
	/// Each row is read as [scr_flg index, value that triggers the chart, image number passed to
	/// image_ptn_set_name_png] by btl_chart_draw_chk.
	/// </summary>
	private int[][]	chart_chk_tbl						= {};
	/// <summary>
	/// Indexed by scr_hensu[514+c]-100; the value becomes the number after "p" in the weapon
	/// texture name.
	/// </summary>
	private int[]	wep_tex_chg_tbl						= {};
	//---------------------------------------
	// 戦闘のグラフィック定義
	//---------------------------------------

	// ボス戦用ＣＧ編集チェック関数
	void btl_emy_animation_req(int chr, int ani_idx, float fade_time, int mode){
		// Enemy models live at object slot 9+chr, so chr is counted from the first enemy, not from
		// the battle index.
		btl_obj_animation_req(9+chr, emy_anime_name_tbl[ani_idx], fade_time, mode);
		// cobj_ani_type is overwritten only for Loop or ClampForever clips. After a one-shot clip
		// it still holds the last lasting clip.
		if(GSYS.cobj_data_obj[9+chr] != null){
			if(GSYS.cobj_data_obj[9+chr].GetComponent<Animation>()[emy_anime_name_tbl[ani_idx]].wrapMode == WrapMode.Loop ||
				GSYS.cobj_data_obj[9+chr].GetComponent<Animation>()[emy_anime_name_tbl[ani_idx]].wrapMode == WrapMode.ClampForever){
				cobj_ani_type[9+chr] = (byte)ani_idx;
			}
		}
	}

	// 敵グラフィックオフセット
	void efe_pos_set(GameLib app, int idx, int mode){
		// Positions are stored as ints scaled by 100. For a party member, x is shifted by row
		// btl_chr_pos times -0.35; e.g. a base x of 2.0 in row 1 gives (2.0-0.35)*100 = 165.
		if(idx < app.btl_ply_max){
			app.efe_pos[0] = (int)((app.btl_chr_pos_dat[idx,0]+app.btl_chr_pos[idx]*-0.35f)*100);
			app.efe_pos[1] = (int)(app.btl_chr_pos_dat[idx,1]*100);
			app.efe_pos[2] = (int)(app.btl_chr_pos_dat[idx,2]*100);
			// Mode 2 replaces the table position with the live world position of the model. The
			// model slot comes from scr_hensu[269+idx], the same character-number table the
			// loaders use.
			if(mode == 2){
				if(GSYS.cobj_data_obj[0+app.scr_hensu[269+idx]] != null){
					app.efe_pos[0] = (int)((GSYS.cobj_data_obj[0+app.scr_hensu[269+idx]].transform.position.x)*100);
					app.efe_pos[1] = (int)((GSYS.cobj_data_obj[0+app.scr_hensu[269+idx]].transform.position.y)*100);
					app.efe_pos[2] = (int)((GSYS.cobj_data_obj[0+app.scr_hensu[269+idx]].transform.position.z)*100);
				}
			}
		}else if(idx < app.btl_chr_max ){
			// Enemy positions come from emy_pos_get with the area number minus 5. Only z gets the
			// per-enemy btl_chr_pos_ofsz offset.
			app.efe_pos[0] = (int)(emy_pos_get(app, idx, app.btl_chr_area[idx]-5, 0)*100);
			app.efe_pos[1] = (int)(emy_pos_get(app, idx, app.btl_chr_area[idx]-5, 1)*100);
			app.efe_pos[2] = (int)((emy_pos_get(app, idx, app.btl_chr_area[idx]-5, 2)+app.btl_chr_pos_ofsz[idx])*100);
			// When scr_hensu[317] holds 999, the effect point is raised by 200, which is 2.0 in
			// world units.
			if(app.scr_hensu[317] == 999){
				app.efe_pos[1] += 200;
			}
		}
	}

	/// <summary>
	/// Mode 0 covers the party range [0, btl_ply_max), mode 1 the enemy range [btl_ply_max,
	/// btl_chr_max), and mode 2 everyone. Each covered character gets its stored colour at alpha 1
	/// and btl_chr_alpha 100.
	/// </summary>
	void btl_cha_alpha_reset(GameLib app, int mode){
		int a;
		int c = 0;
		int d = app.btl_ply_max;

		if(mode == 1){
			c = app.btl_ply_max;
			d = app.btl_chr_max;
		}else if(mode == 2){
			d = app.btl_chr_max;
		}
		for(a = c; a < d; a++){
			// Party members are always restored. Enemies are restored only while alive or when
			// non_jaaku_mon_chk is nonzero, so defeated ones stay as they are.
			if(	non_jaaku_mon_chk(app, a) != 0		
				|| app.btl_chr_hp[a] > 0
				|| a < app.btl_ply_max
			){
				g3d_col_set_chr(app, a, app.btl_chr_col[a,0], app.btl_chr_col[a,1], app.btl_chr_col[a,2], 1f, 0);
				app.btl_chr_alpha[a] = 100;
			}
		}
	}

	// キャラ配置位置リセット
	void btl_alpha_pos_reset(GameLib app){
		int a;
		for(a = 0; a < app.btl_ply_max; a++){
			if(a < app.btl_ply_max){
				if((app.btl_chr_flg[a] & 0x80000) == 0){
					btl_chr_alpha_req_set(app, a, 100, 1, 0);
				}else{
					btl_chr_alpha_req_set(app, a, 0, 1, 0);		// 闇モード
				}
			}
		}
		// The second pass repositions only party members whose btl_chr_alpha is nonzero and whose
		// bit 0x1000000 is clear.
		for(a = 0; a < app.btl_ply_max; a++){
			if(app.btl_chr_alpha[a] != 0 && (app.btl_chr_flg[a] & 0x1000000) == 0){			// 連携効果中じゃない
				btl_chr_pos_reset(app, a, 1, app.btl_chr_pos[a] * -0.35f, app.btl_chr_scale[a,0], app.btl_chr_scale[a,1], app.btl_chr_scale[a,2]);
				// Only the acting character, at the head of btl_act_que_tbl, is turned, to the
				// rotation in btl_chr_pos_dat columns 3–5, and only while btl_efe_cam_roll_flg is
				// set.
				if(app.btl_efe_cam_roll_flg && a == app.btl_act_que_tbl[0]){
					btl_chr_rotate_req_set(app, a, new Vector3(	app.btl_chr_pos_dat[a,3],
																app.btl_chr_pos_dat[a,4],
																app.btl_chr_pos_dat[a,5]), 8, 0);
				}
			}
		}
	}

	// キャラ配置位置リセット
	void btl_alpha_pos_rreset(GameLib app){
		// For these three camera types only the acting character is recoloured; nobody is moved.
		// Otherwise the work is done only in battle phase 6.
		if(app.btl_gcam_type == KEY_DIR_17 || app.btl_gcam_type == KEY_DIR_22 || app.btl_gcam_type == KEY_DIR_21){
			g3d_col_set_chr(app, app.btl_act_que_tbl[0], app.btl_chr_col[app.btl_act_que_tbl[0],0], app.btl_chr_col[app.btl_act_que_tbl[0],1], app.btl_chr_col[app.btl_act_que_tbl[0],2], 1f, 0);
		}else if(app.btl_pha == 6){
			int a;
			for(a = 0; a < app.btl_ply_max; a++){
				if(app.btl_chr_alpha[a] != 0){
					if((app.btl_chr_flg[a] & 0x80000) == 0){
						// The blue argument is not the stored btl_chr_col[a,2] but 1, or 0 when
						// bit 0x80000 is set.
						g3d_col_set_chr(app, a, app.btl_chr_col[a,0], app.btl_chr_col[a,1], 1f, 1f, 0);
					}else{
						g3d_col_set_chr(app, a, app.btl_chr_col[a,0], app.btl_chr_col[a,1], 0f, 1f, 0);
					}
					if((app.btl_chr_flg[a] & 0x1000000) == 0){			// 連携効果中じゃない
						btl_chr_pos_reset(app, a, 1, app.btl_chr_pos[a] * -0.35f, app.btl_chr_scale[a,0], app.btl_chr_scale[a,1], app.btl_chr_scale[a,2]);
						if(app.btl_efe_cam_roll_flg && a == app.btl_act_que_tbl[0]){
							btl_chr_rotate_req_set(app, a, new Vector3(	app.btl_chr_pos_dat[a,3],
																		app.btl_chr_pos_dat[a,4],
																		app.btl_chr_pos_dat[a,5]), 8, 0);
						}
					}
				}
			}
		}
	}

	// キャラ配置位置リセット
	void btl_cam_alpha_tra_reset(GameLib app, int mode){
		int a;
		for(a = 0; a < app.btl_chr_max; a++){
			// When btl_short_cut_num reaches KEY_DIR_2, enemies are left out of the alpha pass
			// here and also out of the enemy repositioning below.
			if(app.btl_short_cut_num >= KEY_DIR_2 && a >= app.btl_ply_max){
				continue;
			}

			if((app.btl_chr_flg[a] & 0x80000) == 0){
				if(app.btl_chr_hp[a] > 0  || a < app.btl_ply_max){
					// Mode 1 re-requests the current alpha instead of forcing full opacity.
					if(mode != 1){
						btl_chr_alpha_req_set(app, a, 100, 1, 0);
					}else{
						btl_chr_alpha_req_set(app, a, app.btl_chr_alpha[a], 1, 0);
					}
				}else{
					btl_chr_alpha_req_set(app, a, 0, 1, 0);
				}
			}else{
				btl_chr_alpha_req_set(app, a, 0, 1, 0);		// 闇モード
			}
		}
		for(a = 0; a < app.btl_ply_max; a++){
			// Mask 0x01080000 holds both bits tested elsewhere, so a member is skipped if either
			// is set.
			if(app.btl_chr_alpha[a] != 0 && (app.btl_chr_flg[a] & 0x01080000) == 0){			// 連携効果中じゃない
				btl_chr_pos_reset(app, a, 1, app.btl_chr_pos[a] * -0.35f, app.btl_chr_scale[a,0], app.btl_chr_scale[a,1], app.btl_chr_scale[a,2]);
				if(app.btl_efe_cam_roll_flg && a == app.btl_act_que_tbl[0]){
					btl_chr_rotate_req_set(app, a, new Vector3(	app.btl_chr_pos_dat[a,3],
																app.btl_chr_pos_dat[a,4],
																app.btl_chr_pos_dat[a,5]), 8, 0);
				}
			}
		}
		if(app.btl_short_cut_num < KEY_DIR_2){
			for(a = app.btl_ply_max; a < app.btl_chr_max; a++){
				if(app.btl_chr_hp[a] > 0  && (app.btl_chr_flg[a] & 0x80000) == 0){
					// Enemy model slots run from 9 in enemy order. Defeated enemies, or ones with
					// bit 0x80000 set, differ only by +7 on y.
					M_postTranslate2(9+a-app.btl_ply_max,emy_pos_get(app, a, app.btl_chr_area[a]-5,0),emy_pos_get(app, a, app.btl_chr_area[a]-5,1),emy_pos_get(app, a, app.btl_chr_area[a]-5,2)+app.btl_chr_pos_ofsz[a]);
				}else{
					// 撃破演出中はかがみこむ
					M_postTranslate2(9+a-app.btl_ply_max,emy_pos_get(app, a, app.btl_chr_area[a]-5,0),emy_pos_get(app, a, app.btl_chr_area[a]-5,1)+7,emy_pos_get(app, a, app.btl_chr_area[a]-5,2)+app.btl_chr_pos_ofsz[a]);
				}
				// stat_icon_draw_time is indexed per enemy from 0, hence the subtraction of
				// btl_ply_max.
				app.kp_add_fuyuu_ofs_y[a] = 0;
				app.stat_icon_draw_time[a-app.btl_ply_max] = 0;
			}
		}
		// A pending attack rotation is used once and its flag cleared. It applies only when the
		// actor is a party member and other_flg lacks the KEY_DIR_2 bit.
		if((app.other_flg & KEY_DIR_2) == 0 && app.atk_rot_req_flg && app.btl_act_que_tbl[0] < app.btl_ply_max){
			btl_chr_rotate_req_set(app, app.btl_act_que_tbl[0], new Vector3(	app.btl_chr_pos_dat[app.btl_act_que_tbl[0],3],
																	app.btl_chr_pos_dat[app.btl_act_que_tbl[0],4],
																	app.btl_chr_pos_dat[app.btl_act_que_tbl[0],5]), 5, 0);
			app.atk_rot_req_flg = false;
		}
		if(mode != 1){
			int d,e;

			// d is the current default camera. e comes from btl_default_cam_type_get, which
			// returns 0. With the roll flag set, object KEY_DIR_8 is turned to row e of
			// btl_cam_dat and the flag is cleared. Otherwise set_3d_camera gets 1 as its second
			// argument only in mode 2 when the type changed.
			d = app.now_def_cam_type;
			e = btl_default_cam_type_get(app, 1);
			if(app.btl_efe_cam_roll_flg){
				btl_chr_rotate_req_set(app, KEY_DIR_8, new Vector3(	btl_cam_dat[e,3],
															btl_cam_dat[e,4],
															btl_cam_dat[e,5]), 8, 0);
				app.btl_efe_cam_roll_flg = false;
				app.btl_gcam_type = e;
			}else if(mode == 2 && e != d){
				set_3d_camera(app, e, 1, 0, 0);
			}else{
				set_3d_camera(app, e, 0, 0, 0);
			}


		}
		// The ambient-light timer starts only if a skill effect was active; the flag is then
		// cleared either way.
		if(app.skl_effect_on){
			app.ambient_light_chg_tim = 10;		// 背景が赤から戻る時間
		}
		app.skl_effect_on = false;
	}

	// スキルカードの後アイテムカードの時
	void skl_item_act_set(GameLib app, int mode, byte top_target_flg, int skl_tag, int wait){
	}

	/// <summary>
	/// Returns 1 for every idx.
	/// </summary>
	float btl_efe_size_get(GameLib app, int idx){
		float dx;
		dx = 1f;
		return dx;
	}

	// チュートリアルチェック関数
	int btl_chart_draw_chk(GameLib app, int chk_no){
		int up;
		up = 0;
		// The chart shows when the scr_flg entry equals the trigger value. The entry is then set
		// to 1, so with a trigger value other than 1 it shows only once. The phase is saved to
		// kepp_btl_pha for btl_chart_draw to restore. The call returns 1 when the chart was
		// started.
		if(app.scr_flg[chart_chk_tbl[chk_no][0]] == chart_chk_tbl[chk_no][1]){
			// Check 4 is skipped when the battle has at most one enemy.
			if(chk_no == 4 && app.btl_emy_max <= 1){
				return 0;
			}
			app.soft_label[0] = string.Empty;
			app.c_menu_return[0] = 0;
			app.kepp_btl_pha = app.btl_pha;
			app.btl_pha = KEY_DIR_24;
			app.btl_chart_draw_cnt = 5;
			app.scr_flg[chart_chk_tbl[chk_no][0]] = 1;
			image_ptn_set_name_png(app, "set1", KEY_DIR_16, null, -1, chart_chk_tbl[chk_no][2], KEY_ALL_WORK_IDX);
			up = 1;
		}
		return up;
	}

	// 戦闘チャート表示
	void btl_chart_draw(GameLib app){
		int dx;
		int dy;
		int ddx;
		// ddx is the draw scale in percent. It starts at 100-5*KEY_DIR_6 and grows by KEY_DIR_6
		// per frame until the counter reaches 0 and it is 100. dx and dy scale the image size, so
		// the image stays centred on (480, 320).
		ddx = 100-(KEY_DIR_6*app.btl_chart_draw_cnt);
		dx = SYS_KEY_BUTTON_MOVE_END*ddx/100;
		dy = SYS_KEY_BUTTON_OFF*ddx/100;
		SprReq(shared_data.all_img[KEY_DIR_16],480-dx/2,320-dy/2,-1, -1, -1, -1, 0,0,ddx,ddx, 0, -1, 0);
		// Input is only accepted once the zoom counter has reached 0.
		if(app.btl_chart_draw_cnt != 0){
			app.btl_chart_draw_cnt--;
		}else{
			sys_key_req(14-0, -screen_ofx,-screen_ofy, screen_width, screen_height, 1, 2);
			// sysTim/4%5 moves the prompt 0–4 pixels, advancing every 4 ticks.
			draw_ptn(app, 214, 480+dx/2-88, 320+dy/2-70+app.sysTim/4%5);
			// 17408 is 0x4400, so either trigger bit 0x4000 or 0x400 closes the chart. That frees
			// the image, restores the saved phase and plays a sound.
			if((app.joyTrg & 17408L) != 0){
				app.sftKeyChg = app.sftKeyNum;
				app.sftKeyNum = 0;
				image_delete(app, KEY_DIR_16);
				app.btl_pha = app.kepp_btl_pha;
				app.not_flip_cnt = 1;
				snd_req_sub(app, KEY_DIR_9, 1);
			}
		}
	}

	// 全滅チェック
	int emy_zenmetu_chk(GameLib app){
		// emy_death counts every character at 0 HP or below, party included; emy_hit_max counts
		// living enemies. Returns 1 only when the living enemy count differs from btl_mst_max,
		// which is then updated, and more enemies remain than takara_num. E.g. 3 enemies with one
		// dying gives 2, and it returns 1 if takara_num is below 2.
		int a;
		int stet;
		int rcnt=0;
		short emy_hit_max,emy_death;
		emy_death = (short)rcnt;
		emy_hit_max = (short)rcnt;
		emy_hit_max = (short)rcnt;
		stet = rcnt;
		for(a = 0; a < app.btl_chr_max; a++){
			if(app.btl_chr_hp[a] <= 0){
				emy_death++;
			}
		}
		for(a = app.btl_ply_max; a < app.btl_chr_max; a++){
			if(app.btl_chr_hp[a] > 0){
				emy_hit_max++;
			}
		}
		if(app.btl_mst_max != emy_hit_max){
			app.btl_mst_max = emy_hit_max;
			if(app.btl_chr_death != emy_death){
				app.btl_chr_death = emy_death;
			}
			stet = 1;
		}
		if(stet != 0 && app.btl_mst_max - app.takara_num <= 0){
			stet = 0;
		}
		return stet;
	}

	// 狙うために使う関数２
	int get_fast_chr_idx(GameLib app, int idx_mode, int chk_mode){
		// idx_mode 0 searches areas 0–4, otherwise areas 5 to KEY_DIR_4-1. chk_mode 0 returns the
		// first occupied area from the front. Any other value scans from the back and rejects
		// candidates by the skill rules. The result is -1 when nothing is found.
		int idx;
		int a, st, ed;
		idx = -1;
		st = 0;
		ed = 5;
		if(idx_mode != 0){
			st = 5;
			ed = KEY_DIR_4;
		}
		if(chk_mode == 0){		// 先頭から
			for(a = st; a < ed;a ++){
				idx = area_chr_idx_get(app, a);
				if(idx != -1){
					break;
				}
			}
		}else{
			for(a = ed-1; a >= st;a --){
				idx = area_chr_idx_get(app, a);
				if(idx != -1 && app.btl_com_dat != 3){
					// && binds tighter than ||. A candidate is dropped if (user command or skill
					// type 5) and btl_atk_chk is 0, or if not user command, size not 2, skill type
					// 4 or 6 and row not 0. btl_com_dat 3 disables the filter.
					if(
						(app.btl_com_dat == 1 || 		// 使用者
						skill_data_tbl[app.skillIdxSta][3] == 5  
						) 
						&& btl_atk_chk(app, idx) == 0 
						||(app.btl_com_dat != 1 && app.btl_chr_size[idx] != 2 && (
							skill_data_tbl[app.skillIdxSta][3] == 4 || 			// 列攻撃につき前衛後衛限定の場合
							skill_data_tbl[app.skillIdxSta][3] == 6				// 列攻撃につき前衛後衛限定の場合
							 ) && app.btl_chr_pos[idx] != 0)
					){
						idx = -1;
					}
				}
				if(idx != -1){
					break;
				}
			}
		}
		return idx;
	}

	/// <summary>
	/// Always 0, so btl_cam_alpha_tra_reset always picks camera type 0.
	/// </summary>
	int btl_default_cam_type_get(GameLib app, int mode){
		return 0;
	}

//-----------------------------------------------------------------------------
// 戦闘中リソース読み込み開放

	// 戦闘リソース読み込み開放
	public void btl_fbx_tex_release(GameLib app){
		int a;

		// In battle, texture slots 100–107 are always unloaded. If non_tex_load_flg is false,
		// slots 108–133 and enemy model slots 9–14 are freed too, plus shadow slots KEY_DIR_MAX to
		// KEY_DIR_MAX+5 when shadow_use_flg is false.
		if(GSYS.game_btl_flg){
			for(a = 100; a < 108; a++){
				if(tex_tbl[a] != null){
					Resources.UnloadAsset(tex_tbl[a]);
					tex_tbl[a] = null;
				}
			}
			if(!app.non_tex_load_flg){
				for(a = 108; a <= 113; a++){
					if(tex_tbl[a] != null){
						Resources.UnloadAsset(tex_tbl[a]);
						tex_tbl[a] = null;
					}
				}
				for(a = 9; a <= 14; a++){
					// WORKデータ配列解放
					if(GSYS.gobj3d_tbl[a] != null){
						GSYS.gobj3d_tbl[a] = null;
					}
					if(GSYS.cobj_data_obj[a] != null){
						UnityEngine.Object.Destroy(GSYS.cobj_data_obj[a]);
						GSYS.cobj_data_obj[a] = null;
					}
					GSYS.keep_read_fbx_name[a] = "\0";		// 解放済み設定
					GSYS.cobj_ply_motion_name[a] = string.Empty;
				}

				for(a = 114; a <= 118; a++){
					if(tex_tbl[a] != null){
						Resources.UnloadAsset(tex_tbl[a]);
						tex_tbl[a] = null;
					}
				}
				for(a = 119; a <= 123; a++){
					if(tex_tbl[a] != null){
						Resources.UnloadAsset(tex_tbl[a]);
						tex_tbl[a] = null;
					}
				}
				for(a = 124; a < 134; a++){
					if(tex_tbl[a] != null){
						Resources.UnloadAsset(tex_tbl[a]);
						tex_tbl[a] = null;
					}
				}
				if(!app.shadow_use_flg){
					for(a = KEY_DIR_MAX; a <= KEY_DIR_MAX+5; a++){
						// WORKデータ配列解放
						if(GSYS.gobj3d_tbl[a] != null){
							GSYS.gobj3d_tbl[a] = null;
						}
						if(GSYS.cobj_data_obj[a] != null){
							UnityEngine.Object.Destroy(GSYS.cobj_data_obj[a]);
							GSYS.cobj_data_obj[a] = null;
						}
						GSYS.keep_read_fbx_name[a] = "\0";		// 解放済み設定
					}
				}
			}
			keep_read_tex_name_reset();
			// btl_release_tex_flg tells btl_fbx_tex_reset that everything must be rebuilt.
			GSYS.btl_release_tex_flg = true;
			GSYS.btl_release_tex_flg2 = false;
			GSYS.emy_tex_png_flg = false;
			// 未使用リソースとメモリの解放
			Resources.UnloadUnusedAssets();
			System.GC.Collect();
			System.GC.WaitForPendingFinalizers();
			System.GC.Collect();
		}else{
			// Outside battle, only party slots 0 up to sys_save[KEY_DIR_29]-1 are freed.
			for(a = 0; a < app.sys_save[KEY_DIR_29]; a++){
				// WORKデータ配列解放
				if(GSYS.gobj3d_tbl[0+a] != null){
					GSYS.gobj3d_tbl[0+a] = null;
				}
				if(GSYS.cobj_data_obj[0+a] != null){
					UnityEngine.Object.Destroy(GSYS.cobj_data_obj[0+a]);
					GSYS.cobj_data_obj[0+a] = null;
				}
				GSYS.keep_read_fbx_name[0+a] = "\0";		// 解放済み設定
				GSYS.cobj_ply_motion_name[0+a] = string.Empty;
				if(!app.shadow_use_flg){
					GSYS.keep_read_fbx_name[a] = "\0";		// 解放済み設定
				}
			}
			// 未使用リソースとメモリの解放
			Resources.UnloadUnusedAssets();
			System.GC.Collect();
			System.GC.WaitForPendingFinalizers();
			System.GC.Collect();
		}
	}

	// 戦闘リソース読み込み
	public void btl_fbx_tex_reset(GameLib app){
		int a;
		// This runs only after btl_fbx_tex_release set the flag. It reloads the party in mode 1,
		// rebuilds each enemy's model, clip, position, scale and colour, then the map, then the
		// camera-dependent reset, and finally clears the flag.
		if(GSYS.btl_release_tex_flg){
			// メモリ解放
			System.GC.Collect();
			System.GC.WaitForPendingFinalizers();
			System.GC.Collect();

			btl_chr_fbx_road(app, 1);
			for(a = 0; a < app.btl_ply_max; a++){
				g3d_col_set_chr(app, a, app.btl_chr_col[a,0], app.btl_chr_col[a,1], app.btl_chr_col[a,2], app.btl_chr_alpha_now[a], 0);
			}
			for(a = app.btl_ply_max; a < app.btl_chr_max; a++){
				btl_emy_model_set(app, a, app.btl_chr_area[a], app.monster_dat_tbl[a-app.btl_ply_max][KEY_DIR_7]);
				// With bit 0x4000 set in the monster data, clip 2 plays first, clip 0 is queued
				// for its end, and cobj_ani_type is set to 2.
				if((app.monster_dat_tbl[a-app.btl_ply_max][KEY_DIR_7] & 0x4000) != 0){
					btl_obj_animation_req(9+a-app.btl_ply_max, emy_anime_name_tbl[2], 0, 0);
					obj_ani_end_set(app, 9+a-app.btl_ply_max, emy_anime_name_tbl[0]);
					cobj_ani_type[9+a-app.btl_ply_max] = 2;
				}
				M_postTranslate2(9+a-app.btl_ply_max, emy_pos_get(app, a, app.btl_chr_area[a]-5,0), emy_pos_get(app, a, app.btl_chr_area[a]-5,1), emy_pos_get(app, a, app.btl_chr_area[a]-5,2)+app.btl_chr_pos_ofsz[a]);
				// A nonzero btl_chr_vector mirrors the enemy by negating the x scale.
				if(app.btl_chr_vector[a] == 0){
					M_postScale(9+a-app.btl_ply_max,app.btl_chr_scale[a,0], app.btl_chr_scale[a,1], app.btl_chr_scale[a,2]);
				}else{
					M_postScale(9+a-app.btl_ply_max,app.btl_chr_scale[a,0]*-1f, app.btl_chr_scale[a,1], app.btl_chr_scale[a,2]);
				}
				g3d_col_set_chr(app, a, app.btl_chr_col[a,0], app.btl_chr_col[a,1], app.btl_chr_col[a,2], app.btl_chr_alpha_now[a], 0);
			}
			btl_map_png_set(app,app.keep_btl_field);
			// 各視点ごとにセットし直し
			btl_alpha_pos_rreset(app);
			GSYS.btl_release_tex_flg = false;
		}else{
			// 必ず味方のみ
			for(a = 0; a < app.sys_save[KEY_DIR_29]; a++){
				// In this branch the model slot and the file number are both the loop index, not
				// the scr_hensu character number.
				GSYS.fbx_data_read(0+a, "cha/cha0"+a);
				btl_animation_gobj_set(a);
			}
		}
	}

	// モデル、テクスチャー読み込み
	void btl_chr_fbx_road(GameLib app, int mode){		// mode 0:全体　1:同期途中
		int a,b;
		
		// Up to six party positions are handled. scr_hensu[269+a] is the character number, -1
		// means empty, and the model slot is that number rather than the position a.
		for(a = 0; a < 6; a++){
			if(app.scr_hensu[269+a] != -1){
				short d = app.scr_hensu[269+a];
				int c;
				c = d;
				// Models are read only on a fresh battle in mode 0. On retry the existing model is
				// kept and only its rotation is set.
				if(app.btl_retry_flg == 0){
					if(mode == 0){
						GSYS.fbx_data_read(0+c, "cha/cha0"+d);
						btl_animation_gobj_set(c);
					}
				}else{
					if(GSYS.cobj_data_obj[0+c] != null){
						GSYS.cobj_data_obj[0+c].transform.rotation = new Quaternion(0f, 0f, 0f, 0f);
					}
				}
				if(mode == 0){
					// 座標のリセット
					if(a < 5){
						// Character 2 uses scale 2.4 and everyone else 1.495. Position 5 is placed
						// at row offset 0.
						if(app.scr_hensu[269+a] == 2){
							btl_chr_pos_reset(app, a, 0, app.btl_chr_pos[a] * -0.35f, 2.4f, 2.4f, 2.4f);
						}else{
							btl_chr_pos_reset(app, a, 0, app.btl_chr_pos[a] * -0.35f, 1.495f, 1.495f, 1.495f);		// 第４引数はプレイヤー限定
						}
					}else{
						btl_chr_pos_reset(app, a, 0, 00f, 1.495f, 1.495f, 1.495f);		// 第４引数はプレイヤー限定
					}
				}
				if(mode == 0){
					g3d_col_set_chr(app, a, 1f, 1f, 1f, 1.0f, 6);
					// アニメーションの初期化 自動再生オフ＆最初の待機モーションに設定
					if(GSYS.cobj_data_obj[0+c] != null){
						GSYS.cobj_data_obj[0+c].GetComponent<Animation>().playAutomatically = false;
						for(b = 0; b < KEY_DIR_8; b++){		// 初期のアニメーション設定＆レイヤー設定
							GSYS.cobj_data_obj[0+c].GetComponent<Animation>()[anime_name_tbl[b]].layer = anime_layer_tbl[b];
						}
					}
					// 参加してない行動部は削除
					if(a >= 5){
						if(GSYS.cobj_data_obj[0+c] != null){
							g3d_del_req(GSYS.cobj_data_obj[0+c]);
							GSYS.cobj_data_obj[0+c].GetComponent<Animation>().cullingType = AnimationCullingType.BasedOnRenderers;
						}
					}else{
						app.btl_chr_alpha_now[a] = 1f;
						if(app.btl_retry_flg != 0){
							// On retry, the clip is also stored, played directly, and clip 8 is
							// stopped.
							btl_animation_req(c,motion_chg_chk(app,a,0),0,3);
							cobj_ani_type[0+c] = (byte)motion_chg_chk(app,a,0);
							if(GSYS.cobj_data_obj[0+c] != null){
								GSYS.cobj_data_obj[0+c].GetComponent<Animation>().Play(anime_name_tbl[motion_chg_chk(app,a,0)]);
								GSYS.cobj_data_obj[0+c].GetComponent<Animation>().Stop(anime_name_tbl[8]);		// 空同期防止キー
							}
						}else{
							btl_animation_req(c,motion_chg_chk(app,a,0),0,3);
						}
						if(GSYS.cobj_data_obj[0+c] != null){
							GSYS.cobj_data_obj[0+c].GetComponent<Animation>().cullingType = AnimationCullingType.AlwaysAnimate;
						}
					}
				}else{
					// Mode 1 only restores the saved colour and alpha and replays the stored clip.
					g3d_col_set_chr(app, a, app.btl_chr_col[a,0], app.btl_chr_col[a,1], app.btl_chr_col[a,2], app.btl_chr_alpha_now[a], 2);
					btl_animation_req(c,cobj_ani_type[0+c],0,3);
				}
			}
		}
	}

	// モデル、テクスチャー読み込み
	void btl_chr_fbx_road_idx(GameLib app, int mode, int idx, int read_mode){		// mode 0:全体　1:同期途中 idx=味方のみ
		int c,d;
		int b;
		int mc;
		Renderer[] rend_objSet;
		string amr_name;

		{
			// モデル保存クリア対策
			{
				// Handles one party position, idx. read_mode 1 skips the model read, and read_mode
				// 0 skips all placement and animation setup.
				int a = idx;
				if(app.scr_hensu[269+a] != -1){
					d = app.scr_hensu[269+a];
					c = d;
					if(app.btl_retry_flg == 0){
						if(read_mode != 1){
							if(mode == 0){
								GSYS.fbx_data_read(0+c, "cha/cha0"+d);
							}
							btl_animation_gobj_set(c);
						}else{
							btl_animation_gobj_set(c);
						}
						// E.g. scr_hensu[530+c] = 425 uses ace_tex_chg_tbl[1] as the "p" number;
						// values below 424 use "p0".
						if(app.scr_hensu[530+c] >= 424){		// アクセまたはキャラテクスチャ変更
							makeTexture_png(100+c, "cha/cha0"+d+"p"+ace_tex_chg_tbl[app.scr_hensu[530+c]-424], 1);
						}else{
							makeTexture_png(100+c, "cha/cha0"+d+"p0", 1);
						}
						if(app.scr_hensu[514+c] >= 100){		// 武器の場合
							makeTexture_png(114+c, "cha/w0"+d+"p"+wep_tex_chg_tbl[app.scr_hensu[514+c]-100], 1);
						}else{
							makeTexture_png(114+c, "cha/cha0"+d+"wp0", 1);
						}
						if(app.scr_hensu[522+c] >= 354){		// アーマーの場合
							amr_name = "cha/a"+NumKeta(app, amr_tex_chg_tbl[app.scr_hensu[522+c]-354],2);
						}else{
							amr_name = "cha/a00";
						}
						// Character 2 takes the "p1" armor sheet and all others "p0", whatever
						// armor is equipped.
						if(c != 2){
							amr_name += "p0";
						}else{
							amr_name += "p1";
						}
						makeTexture_png(119+c, amr_name, 1);

						// マテリアルを再生成
						GSYS.set_material(0+c, -2, 0, 1, mode);
						if(!app.shadow_use_flg){
							// 影モデル読み込み
							GSYS.fbx_data_read(KEY_DIR_SHARP+c, "cha/S");
							GSYS.obj_parent_set(0+c, KEY_DIR_SHARP+c, "shadow");
						}
					}else{
						btl_animation_req(c,motion_chg_chk(app,a,0),0,3);
						if(GSYS.cobj_data_obj[0+c] != null){
							GSYS.cobj_data_obj[0+c].transform.rotation = new Quaternion(0f, 0f, 0f, 0f);
						}
					}
					// 座標のリセット
					if(read_mode != 0){
						if(mode == 0){
							if(a < 5){
								if(app.scr_hensu[269+a] == 2){
									btl_chr_pos_reset(app, a, 0, app.btl_chr_pos[a] * -0.35f, 2.4f, 2.4f, 2.4f);
								}else{
									btl_chr_pos_reset(app, a, 0, app.btl_chr_pos[a] * -0.35f, 1.495f, 1.495f, 1.495f);		// 第４引数はプレイヤー限定
								}
							}else{
								btl_chr_pos_reset(app, a, 0, 00f, 1.495f, 1.495f, 1.495f);		// 第４引数はプレイヤー限定
							}
							g3d_col_set_chr(app, a, 1f, 1f, 1f, 1.0f, 6);
							// アニメーションの初期化 自動再生オフ＆最初の待機モーションに設定
							if(GSYS.cobj_data_obj[0+c] != null){
								GSYS.cobj_data_obj[0+c].GetComponent<Animation>().playAutomatically = false;
								for(b = 0; b < KEY_DIR_8; b++){		// 初期のアニメーション設定＆レイヤー設定
									GSYS.cobj_data_obj[0+c].GetComponent<Animation>()[anime_name_tbl[b]].layer = anime_layer_tbl[b];
								}
							}
							// 参加してない行動部は削除
							if(a >= 5){
								if(GSYS.cobj_data_obj[0+c] != null){
									g3d_del_req(GSYS.cobj_data_obj[0+c]);
									GSYS.cobj_data_obj[0+c].GetComponent<Animation>().cullingType = AnimationCullingType.BasedOnRenderers;
								}
							}else{
								app.btl_chr_alpha_now[a] = 1f;
								if(app.btl_retry_flg != 0){
									cobj_ani_type[0+c] = (byte)motion_chg_chk(app,a,0);
									if(GSYS.cobj_data_obj[0+c] != null){
										GSYS.cobj_data_obj[0+c].GetComponent<Animation>().Play(anime_name_tbl[motion_chg_chk(app,a,0)]);
										GSYS.cobj_data_obj[0+c].GetComponent<Animation>().Stop(anime_name_tbl[8]);		// 空同期防止キー

									}
								}else{
									btl_animation_req(c,motion_chg_chk(app,a,0),0,3);
								}
								if(GSYS.cobj_data_obj[0+c] != null){
									GSYS.cobj_data_obj[0+c].GetComponent<Animation>().cullingType = AnimationCullingType.AlwaysAnimate;
								}
								// シャドー設定
								if(GSYS.cobj_data_obj[0+c] != null)
								{
									// Turns off Unity shadow casting and receiving on every
									// renderer in the model hierarchy.
									rend_objSet = GSYS.cobj_data_obj[0+c].GetComponentsInChildren<Renderer>();
									mc = rend_objSet.Length;
									for(b = 0; b < mc; b++)
									{
										rend_objSet[b].castShadows = false;
										rend_objSet[b].receiveShadows = false;
									}
								}
							}
						}else{
							g3d_col_set_chr(app, a, app.btl_chr_col[a,0], app.btl_chr_col[a,1], app.btl_chr_col[a,2], app.btl_chr_alpha_now[a], 2);
							btl_animation_req(c,motion_chg_chk(app,a,0),0,3);
						}
					}
				}
			}
		}
		// Set at the end even when the position was empty.
		GSYS.res_unload_req_flg = 1;		// 不要リソースの解放をマネージャに通達する
	}
}
