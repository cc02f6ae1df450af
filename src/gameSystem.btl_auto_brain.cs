/*
 * Loads and places enemy models, loops enemy and party animations, and times attack hit flags. It
 * also picks each automatic party action and scans the party's health, mana and status ailments to
 * choose heal or skill targets. Party members use object slots from 0 and enemies use slots from
 * 9, while combat indices put enemies after btl_ply_max. The auto-action code communicates through
 * shared GameLib fields (Attack_Target, itemIdx, have_item_list, bh_item_list, skillIdxSta,
 * k_skl_idx), so helpers that write them must run in the order auto_brain_set calls them.
 */
using UnityEngine;

public partial class gameSystem {
	private float[,]	btl_atk_snd_req_tbl					= { {0f, -1f} };	// placeholder: character 0: the hit at the attack clip's start, no second hit
	private string[]	c_ani_name							= {"a00", "a01"};	// placeholder: mode 0: the idle loop and its follow-up (anime_name_tbl 0 and 1, motion_chg_chk 0 and 1)
	private int[]	heel_item_tbl						= {};
	private int[]	heel_skill_tbl						= {};
	private int[]	ijyou_tbl							= {};
	private int[]	jidou_non_use_skill_kouka_list		= {};
	private int[]	sup_skill_tbl						= {};
	private int[]	zen_heel_skill_tbl					= {};

/// <summary>
/// Reads enemy model into slot 9+no and builds its texture into slot 108+no. With img_no below
/// KEY_DIR_12, img_no 3 and col 1 give model "mon/mon03" and texture "mon/mon03p1"; higher numbers
/// read "mon/boss" files counted from img_no - KEY_DIR_12 and make no texture. A pos of -1 skips
/// model reading and placement.
/// </summary>
void btl_mon_fbx_road(GameLib app, int img_no, int col, int no, int pos) {
	
	int			i, j, k, x;
	int			dispsw = 0;
	
	// dispsw goes to makeTexture_png_sub as its last argument; it is set when no placement happens
	// or when btl_release_tex_flg2 is on.
	if(pos == -1 || GSYS.btl_release_tex_flg2) {
		dispsw = 1;
	}
	if(img_no < KEY_DIR_12)	{
		if(pos != -1) {
			GSYS.fbx_data_read(9 + no, "mon/mon" + string.Format("{0:D2}", img_no));
		}
		// Number KEY_DIR_10 reuses the texture of the previous model number.
		if(img_no == KEY_DIR_10) {
			makeTexture_png_sub(9 + no, 108 + no, "mon/mon" + string.Format("{0:D2}", img_no - 1) +"p"+ col, 0, 1, dispsw);
		}
		else {
			makeTexture_png_sub(9 + no, 108 + no, "mon/mon" + string.Format("{0:D2}", img_no) +"p"+ col, 0, 1, dispsw);
		}
	}
	else {
		if(pos != -1) {
			GSYS.fbx_data_read(9 + no, "mon/boss" + string.Format("{0:D2}", img_no - KEY_DIR_12));
		}
	}
	
	// Placement starts the animation at a random value below KEY_DIR_16, resets the animation type
	// to 0 and applies the six emy_pos_get components (position then rotation) and the scale row
	// for combat index no + btl_ply_max.
	if(pos >= 0) {
		
		M_animate2_sub(9 + no, srnd(app) % KEY_DIR_16, true);
		cobj_ani_type[9 + no] = 0;
		M_postTranslate2(9 + no, emy_pos_get(app, no + app.btl_ply_max, pos, 0) ,
			emy_pos_get(app, no + app.btl_ply_max, pos, 1) , emy_pos_get(app, no + app.btl_ply_max, pos, 2));
		M_postRotate2(9 + no, emy_pos_get(app, no + app.btl_ply_max, pos, 3) ,
			emy_pos_get(app, no + app.btl_ply_max, pos, 4) , emy_pos_get(app, no + app.btl_ply_max, pos, 5));
		M_postScale(9 + no, app.btl_chr_scale[no + app.btl_ply_max, 0] , 
			app.btl_chr_scale[no + app.btl_ply_max, 1] , app.btl_chr_scale[no + app.btl_ply_max, 2]);
		
		// The slot can still be empty after reading, so the component calls are guarded;
		// AlwaysAnimate keeps the animation advancing even while the model is off screen, and
		// every child renderer has shadows turned off.
		if(GSYS.cobj_data_obj[9 + no] != null) {
			GSYS.cobj_data_obj[9 + no].GetComponent<Animation>().cullingType = AnimationCullingType.AlwaysAnimate;
			Renderer [] _renders = GSYS.cobj_data_obj[9 + no].GetComponentsInChildren<Renderer>();
			for(j = 0, k = _renders.Length; j < k; j++) {
				_renders[j].castShadows     = false;
				_renders[j].receiveShadows  = false;
			}
		}
	}
	
}

void obj_size_set(GameLib app) {
}

/// <summary>
/// Returns eani_idx as given, so callers' animation indices map directly into emy_anime_name_tbl.
/// </summary>
int		btl_emy_ani_idx_chk(GameLib app, int eidx, int eani_idx) {
	int		pos = eani_idx;
	return(pos);
}

/// <summary>
/// Restarts a finished enemy loop. Without the KEY_DIR_7 bit in the monster data, the index 0
/// animation is rewound when it is current and done. With the bit set, index 2 is rewound instead,
/// and each time it ends there is a KEY_DIR_1 percent chance to blend into index 3 over 0.1, unless
/// index 3 is already playing.
/// </summary>
void btl_emy_ani_ctrl(GameLib app, int emy_idx, int type) {

	int	_num;
	AnimationState  anim;
	
	if(GSYS.cobj_data_obj[9 + emy_idx] != null) {
		anim = GSYS.cobj_data_obj[9 + emy_idx].GetComponent<Animation>()[emy_anime_name_tbl[btl_emy_ani_idx_chk(app, emy_idx + app.btl_ply_max, 0)]];
		if(cobj_ani_type[9 + emy_idx] == btl_emy_ani_idx_chk(app, emy_idx + app.btl_ply_max, 0) && anim.time >= anim.length && (app.monster_dat_tbl[emy_idx][KEY_DIR_7] & SYS_KEY_BUTTON_ON) == 0) {
			if(app.scr_hensu[317] != 999 && app.scr_hensu[317] != 999 && app.scr_hensu[317] != 999) {
				anim.time = 0;
			}
		}
		else {
			if((app.monster_dat_tbl[emy_idx][KEY_DIR_7] & SYS_KEY_BUTTON_ON) != 0) {
				
				anim = GSYS.cobj_data_obj[9 + emy_idx].GetComponent<Animation>()[emy_anime_name_tbl[btl_emy_ani_idx_chk(app, emy_idx + app.btl_ply_max, 2)]];
				if(cobj_ani_type[9 + emy_idx] == btl_emy_ani_idx_chk(app, emy_idx + app.btl_ply_max, 2)) {
					if(anim.time >= anim.length) {
						anim.time = 0;
						if(!GSYS.cobj_data_obj[9 + emy_idx].GetComponent<Animation>().IsPlaying(emy_anime_name_tbl[btl_emy_ani_idx_chk(app, emy_idx + app.btl_ply_max, 3)]) && srnd(app) % 100 < KEY_DIR_1) {
							btl_emy_animation_req(emy_idx, btl_emy_ani_idx_chk(app, emy_idx + app.btl_ply_max, 3), 0.1f, 1); 
						}
					}
				}
			}
		}
	}
}

/// <summary>
/// Hands the five party slots 0 to 4 to g3d_del_req, skipping empty ones.
/// </summary>
void btl_chr_obj_layer_reset() {

	int i;
	
	for(i = 0; i < 5; i++) {
		if(GSYS.cobj_data_obj[0 + i] != null) {
			g3d_del_req(GSYS.cobj_data_obj[0 + i]);
		}
	}
}

/// <summary>
/// Looks the animation state up by name on the given slot; an empty slot reads as time 0.
/// </summary>
float obj_ani_time_get(int obj_idx, string ani_name) {
	
	if(GSYS.cobj_data_obj[obj_idx] != null) {
		AnimationState  anime = GSYS.cobj_data_obj[obj_idx].GetComponent<Animation>()[ani_name];
		return(anime.time);
	}
	return(0.0f);
}

/// <summary>
/// c_ani_name holds two names per mode: the even entry is the loop and the odd entry the follow-up.
/// When the loop is the current motion and has ended, it is rewound, and with a KEY_DIR_1 percent
/// chance the follow-up from motion_chg_chk is requested. This happens only while the follow-up is
/// not playing and learning_msg_wait is 0.
/// </summary>
void btl_chr_ani_ctrl(GameLib app, int cha, int mode) {

	AnimationState  _anime;
	int 			_idx;
	
	if(GSYS.cobj_data_obj[0 + cha] != null) {
		_anime = GSYS.cobj_data_obj[0 + cha].GetComponent<Animation>()[c_ani_name[mode * 2]];
		_idx = btl_narabi_idx_get(app, cha);
		if(cobj_ani_type[0 + cha] == motion_chg_chk(app, _idx, 0)) {
			if(_anime.time >= _anime.length) {
				_anime.time = 0;
				if(!GSYS.cobj_data_obj[0 + cha].GetComponent<Animation>().IsPlaying(c_ani_name[mode * 2 + 1])) {
					if( srnd(app) % 100 < KEY_DIR_1 && app.learning_msg_wait == 0) {
						btl_animation_req(cha, motion_chg_chk(app, _idx, 1), 0, 0); 
					}
				}
			}
		}
	}

}

/// <summary>
/// Latches hit flags once the acting character's attack animation passes the times in
/// btl_atk_snd_req_tbl. Column 0 drives atk_hit_draw_flg and column 1 drives atk_hit_draw_flg2,
/// with -1 turning the second hit off. Each _chk flag stops the pair from firing twice.
/// </summary>
void btl_atk_snd_flg_set(GameLib app, int idx) {
	
	int		no;
	float	anime_time;
	float	rate = 1.0f;
	
	// Auto battle halves the thresholds; a table time of 0.8 fires at 0.4.
	if(app.btl_auto_flg) {
		rate = 2.0f;
	}

	// Maps the party position to the character number, which is also that character's object slot.
	no = app.scr_hensu[269 + idx];
	anime_time = obj_ani_time_get(0 + no , anime_name_tbl[10]);

	if(btl_atk_snd_req_tbl[no, 1] != -1) {
		if(app.atk_hit_draw_flg_chk2 == false) {
			if(anime_time >= btl_atk_snd_req_tbl[no, 1] / rate) {
				app.atk_hit_draw_flg_chk2 = true;
				app.atk_hit_draw_flg2     = true;
			}
		}
	}
	
	if(app.atk_hit_draw_flg_chk == false) {
		if(anime_time >= btl_atk_snd_req_tbl[no, 0] / rate) {
			app.atk_hit_draw_flg_chk = true;
			app.atk_hit_draw_flg = true;
		}
	}
	
}

/// <summary>
/// Chooses the automatic action for party member chr_idx. save_us 0 is attack, 6 defend, 1 and 2
/// skills from the element list, 3 skills from the KEY_DIR_3 list paid with BP, and 5 items. The
/// outer loop repeats until a case commits: 0 and 6 always do, and the others leave save_us set
/// only when a use was recorded. Otherwise the code falls back to a random choice and tries again.
/// </summary>
void auto_brain_set(GameLib app, int chr_idx) {
	int i, j, k, m, no, sakusen_no, save_us = -1, sp_done, jbt, brain_cnt, use_zoku;
	int use_num = 100, skl_no = KEY_DIR_2;
	j = app.scr_hensu[269 + chr_idx];
	
	app.skillIdxSta = 0;
	app.k_skl_idx = 0;
	save_us = -1;
	btl_target_reset(app);
	 
	no = 5;
	short tag = -1;
	
	use_zoku = -1;
	// Fills use_zoku_tbl for character j; the loop ORs each entry's low bits into use_zoku, which
	// later filters the skill list.
	use_zoku_set(app, j, 2);
	m = 0;
	while(m < app.use_zoku_max) {
		use_zoku = use_zoku | (1 << (app.use_zoku_tbl[m] & KEY_DIR_17));
		m++;
	}
	// Tries enemy area slots from 5 upward until area_emy_idx_get returns something other than -1;
	// if slot 9 also gives -1, tag becomes btl_ply_max instead.
	do {
		tag = (short)area_emy_idx_get(app, no);
		no++;
		if(no > 9 && tag == -1) {
			no = 5;
			tag = app.btl_ply_max;
			break;
		}
	}while(tag == -1);
	
	app.Attack_Target = tag = target_reset(app, tag, 0);
	for(;;) {
		// Under tactic 0 or 6 with a positive correction count, the job's second-slot action
		// job_brain_tbl[j,1] is taken directly and the count cleared. The count rises at the end
		// of this method whenever another action was chosen.
		if(app.bcombo_ply_flg == false && (app.scr_hensu[1013 + j] == 0 || app.scr_hensu[1013 + j] == 6) && app.auto_brain_hosei_chk[chr_idx] > 0) {
			save_us = app.job_brain_tbl[j, 1];
			app.auto_brain_hosei_chk[chr_idx] = 0;
			if(app.bcombo_ply_flg == false && save_us == 3) {
				// Flag bit 0x2000000 in btl_chr_flg2, or the scenario check on scr_flg[142] and
				// scr_hensu, turns actions 3, 1 and 2 into a plain attack.
				if((app.btl_chr_flg2[chr_idx] & 0x2000000) != 0 || 
					(app.scr_flg[142] == 1 && app.scr_hensu[KEY_DIR_4] * 3 + app.scr_hensu[KEY_DIR_5] == 5)) {
					save_us = 0;
				}
			}
			if(app.bcombo_ply_flg == false) {
				if(save_us == 1 || save_us == 2) {
					if((app.btl_chr_flg2[chr_idx] & 0x2000000) != 0 || 
						(app.scr_flg[142] == 1 && app.scr_hensu[KEY_DIR_4] * 3 + app.scr_hensu[KEY_DIR_5] == 5)) {
						save_us = 0;
					}
				}
			}
		}
		else {
			// Walks the job's seven (weight, action) pairs, scaling each weight by the tactic
			// factor. The action is taken when a roll from 1 to 100 is below the result, so weight
			// 30 with factor 1 wins about 29 times in 100. The whole pass repeats until an action
			// sticks.
			while(save_us == -1) {
				for(k = 0; k < 7; k++) {
					no = app.job_brain_tbl[j, k * 2];
					sakusen_no = app.job_brain_tbl[j, k * 2 + 1];
					no *= sakusen_num_chg_get(app, sakusen_no, 4, chr_idx);
					if(srnd(app) % 100 + 1 < no) {
						save_us = sakusen_no;
						// Under the scenario check, skill actions 1, 2 and 3 are rejected and the
						// next pair is tried.
						if(save_us == 3 && app.scr_flg[142] == 1 && app.scr_hensu[KEY_DIR_4] * 3 + app.scr_hensu[KEY_DIR_5] == 5) {
							save_us = -1;
						}
						else {
							if(save_us == 1 || save_us == 2) {
								if(app.scr_flg[142] == 1 && app.scr_hensu[KEY_DIR_4] * 3 + app.scr_hensu[KEY_DIR_5] == 5) {
									save_us = -1;
									continue;
								}
							}
							break;
						}
					}
				}
			}
		}
	
		// The flag bit forces attack every time; tactics 4 and 10 turn an attack into defend.
		if((app.btl_chr_flg2[chr_idx] & 0x2000000) != 0) {
			save_us = 0;
		}
		else if(app.scr_hensu[1013 + j] == 4 || app.scr_hensu[1013 + j] == 10) {
			if(save_us == 0) {
				save_us = 6;
			}
		}
		if(save_us != -1) {
			// Clears the item and list cursors so each attempt starts from empty lists.
			app.itemIdx = app.itemIdxSta = app.have_item_list_max = 0;
			use_num = 100;
			switch(save_us) {
				case 0:
					btl_attack_dat_set(app);
					btl_target_reset(app);
					fast_tag_set(app, 1);
					// Target comes from selUse shifted into enemy combat indices, then is adjusted
					// for the first queued actor by nor_atk_tag_set.
					app.Attack_Target = target_reset(app, app.selUse + app.btl_ply_max, 0);
					app.Attack_Target = (short)nor_atk_tag_set(app, app.btl_act_que_tbl[0], app.Attack_Target);
				break;
				case 6:
					def_action_set(app);
					// Defend charges the first queued actor by 10 and moves the battle phase to 5.
					ply_charge(app, app.btl_act_que_tbl[0], 10);
					app.btl_pha = 5;
				break;
				// Healing and support skills: the usable list is narrowed to skill types 10 to 11,
				// then one pass tries targets in priority order, and each success breaks out with
				// no holding a list index.
				case 2:
					app.have_item_list_max = 0;
					use_skill_list_set(app, use_zoku, j, skl_no);
					if(app.have_item_list_max != 0) {
						have_skill_list_data_get(app, 10 , 11);
						if(app.bh_item_list_max != 0) {
							app.skillIdxSta = -1;
							app.k_skl_idx = -1;
							no = -1;
							for(;;) {
								// First priority: the ally with the lowest HP percent below
								// KEY_DIR_16 percent, if a heal skill suits them.
								k = hp_down_chr_get(app, KEY_DIR_16, -1);
								if(k != -1) {
									sakusen_no = sakusen_num_chg_get(app, 0, 3, chr_idx);
									no = -1;
									no = best_heel_skill_get(app, k, 0, chr_idx);
									if(no != -1) {
										app.Attack_Target = (short)k;
										tag = app.Attack_Target;
										break;
									}
								}
								// Percent 0 selects an ally at 0 HP, since the threshold becomes
								// 0; the list entries for skill numbers 0x56, then 0x53, are tried
								// for them.
								k = hp_down_chr_get(app, 0, -1);
								if(k != -1) {
									no = have_item_list_idx_get(app, 0x56);
									if(no != -1) {
										app.Attack_Target = (short)k;
										tag = app.Attack_Target;
										break;
									}
									no = have_item_list_idx_get(app, 0x53);
									if(no != -1) {
										app.Attack_Target = (short)k;
										tag = app.Attack_Target;
										break;
									}
								}
								// stat_abnormal_chr_get sets Attack_Target and itemIdx itself when
								// an ailing ally has a cure skill.
								if(stat_abnormal_chr_get(app, 1) != -1) {
									no = app.itemIdx;
									break;
								}
								// Then an ally under the tactic's HP threshold, then any target
								// skill_all_up_kouka_tag_chk reports.
								k = hp_down_chr_get(app, sakusen_num_chg_get(app, 0, 1, chr_idx), -1);
								if(k != -1) {
									no = best_heel_skill_get(app, k, 0, chr_idx);
									if(no != -1) {
										app.Attack_Target = (short)k;
										tag = app.Attack_Target;
										break;
									}
								}
								k = skill_all_up_kouka_tag_chk(app, 0);
								if(k != -1) {
									app.Attack_Target = (short)k;
									tag = app.Attack_Target;
									no = app.itemIdx;
									break;
								}
								break;
							}
							// have_item_list[no] turns the list index into a skill number. In
							// combo mode the skill is only recorded, without target or use data,
							// yet it still ends the search.
							if(no != -1) {
								app.skillIdxSta = app.have_item_list[no];
								app.k_skl_idx = app.skillIdxSta;
								if(koudou_ply_chk(app, save_us, app.Attack_Target, chr_idx) != 0) {
									if(app.bcombo_ply_flg == false) {
										app.selUse = app.Attack_Target;
										btl_target_set(app, app.Attack_Target);
										btl_skill_use_dat_set(app, no, app.Attack_Target);
									}
									break;
								}
							}
						}
					}
					// Reaching here means no skill was committed, so the cursors are cleared and
					// the fallback below runs.
					app.k_skl_idx = 0;
					app.skillIdxSta = 0;
					save_us = -1;
				break;
			
				case 1:
				case 3:
					// Action 1 uses the element filter with list KEY_DIR_2; action 3 takes every
					// element from list KEY_DIR_3.
					if(save_us == 1) {
						app.have_item_list_max = 0;
						use_skill_list_set(app, use_zoku, j, skl_no);
					}
					else {
						app.have_item_list_max = 0;
						use_skill_list_set(app, -1, j, KEY_DIR_3);
					}
					if(app.have_item_list_max != 0) {
						brain_cnt = 6;
						sp_done = 0;
						// Self-targeted support skills (type 11) are tried outside combo mode on
						// the first turn or after six counted turns, when not escaping and on a 60
						// percent roll, or always under tactic 4. Otherwise attack skills of types
						// 0 to 8 are tried, strongest first.
						if(app.bcombo_ply_flg == false && ((app.brain_action_time[chr_idx] >= brain_cnt || app.btl_chr_turn[chr_idx] == 1) && app.btl_esc_flg == false && srnd(app) % 100 < 60) || 
							(app.scr_hensu[1013 + j] == 4)) {
							have_skill_list_data_get_sub(app, save_us, 0, chr_idx);
							app.brain_action_time[chr_idx] = 0;
							sp_done = 1;
						}
						else {
							have_skill_list_data_get_sub(app, save_us, 1, chr_idx);
						}
						if(app.bh_item_list_max != 0) {
							app.k_skl_idx = -1;
							app.skillIdxSta = -1;
							jbt = sakusen_num_chg_get(app, 0, 2, chr_idx);
							// Each of the first jbt candidates gets a tactic-given percent chance,
							// and the final list entry is always tried, so the strongest skill is
							// favoured.
							for(m = 0; m < jbt; m++) {
								no = sakusen_num_chg_get(app, m, 0, chr_idx);
								if(srnd(app) % 100 < no || m == (app.bh_item_list_max - 1)) {
									app.k_skl_idx = app.skillIdxSta = app.have_item_list[app.bh_item_list[m]];
									if(app.Attack_Target != -1 && koudou_ply_chk(app, save_us, app.Attack_Target, chr_idx) != 0) {
										// Skills whose column 8 is KEY_DIR_8 are refused here even
										// when koudou_ply_chk allows them.
										if(skill_data_tbl[app.skillIdxSta][8] != KEY_DIR_8) {
											if(app.bcombo_ply_flg == false) {
												if(sp_done == 0) {
													// selUse holds the enemy index without the party
													// offset; support skills aim at the user instead.
													app.selUse = app.Attack_Target - app.btl_ply_max;
												}else {
													app.selUse = app.Attack_Target = (short)chr_idx;
												}
												
												btl_skill_use_dat_set(app, app.bh_item_list[m], app.Attack_Target);
											}
											break;
										}else {
											app.k_skl_idx = -1;
											app.skillIdxSta = -1;
										}
									}else {
										app.k_skl_idx = -1;
										app.skillIdxSta = -1;
									}
								}
							}
							if(app.skillIdxSta != -1) {
								break;
							}
						}
						else if(app.scr_hensu[1013 + j] != 3 && app.scr_hensu[1013 + j] != 9) {
							use_num = 0;
						}
					}
					else if(app.scr_hensu[1013 + j] != 3 && app.scr_hensu[1013 + j] != 9) {
						use_num = 0;
					}
					app.k_skl_idx = 0;
					app.skillIdxSta = 0;
					save_us = -1;
				break;
			
				// Items follow a similar chain: a low-HP ally and heal item type 0, then ailments,
				// then the lowest SP below KEY_DIR_ANA_ALL percent with item type 1, then the
				// tactic HP threshold, then a 0 HP ally with item KEY_DIR_7 or KEY_DIR_6.
				case 5:
					app.have_item_list_max = 0;
					btl_item_list_set(app, 100, 1, KEY_DIR_16);
					app.itemIdx = -1;
					if(app.have_item_list_max != 0) {
						for(;;) {
							k = hp_down_chr_get(app, KEY_DIR_16, -1);
							if(k != -1) {
								app.itemIdx = best_heel_item_get(app, k, 0);
								if(app.itemIdx != -1) {
									app.Attack_Target = (short)k;
									tag = app.Attack_Target;
									break;
								}
							}
							if(stat_abnormal_chr_get(app, 0) != -1) {
								break;
							}
							k = sp_down_chr_get(app, KEY_DIR_ANA_ALL, -1);
							if(k != -1) {
								app.itemIdx = best_heel_item_get(app, k, 1);
								if(app.itemIdx != -1) {
									app.Attack_Target = (short)k;
									tag = app.Attack_Target;
									break;
								}
							}
							k = hp_down_chr_get(app, sakusen_num_chg_get(app, 0, 1, chr_idx), -1);
							if(k != -1) {
								app.itemIdx = best_heel_item_get(app, k, 0);
								if(app.itemIdx != -1) {
									app.Attack_Target = (short)k;
									tag = app.Attack_Target;
									break;
								}
							}
							k = hp_down_chr_get(app, 0, -1);
							if(k != -1) {
								app.itemIdx = have_item_list_idx_get(app, KEY_DIR_7);
								if(app.itemIdx == -1) {
									app.itemIdx = have_item_list_idx_get(app, KEY_DIR_6);
								}
								if(app.itemIdx != -1) {
									app.Attack_Target = (short)k;
									tag = app.Attack_Target;
									break;
								}
							}
							
							// Support items need brain_action_time of at least 2 turns, or 4 while
							// escaping.
							brain_cnt = 4;
							if(app.btl_esc_flg == false) {
								brain_cnt = 2;
							}
							if(app.brain_action_time[chr_idx] >= brain_cnt) {
								app.itemIdx = support_item_tag_set(app);
								if(app.itemIdx != -1) {
									tag = app.Attack_Target;
									break;
								}
							}
							// The chain runs once; without a pick, the loop ends with itemIdx -1.
							if(app.itemIdx == -1) {
								break;
							}
						}
						if(app.itemIdx != -1) {
							app.selUse = app.Attack_Target;
							btl_target_set(app, app.Attack_Target);
							btl_item_use_dat_set(app, app.itemIdx, 1, app.Attack_Target);
							app.itemIdxKeep = app.itemIdx;
							break;
						}
					}
					save_us = -1;
				break;
			}
			// A committed case ends the search with tag matching the chosen target.
			if(save_us != -1) {
				tag = app.Attack_Target;
				break;
			}
			// stat_abnormal_chr_get clears Attack_Target when it finds nothing, so the enemy
			// target saved in tag is restored here.
			app.Attack_Target = tag;
			if(app.bcombo_ply_flg == false) {
				// Fallback outside combo mode: 90 percent attack, or forced attack when use_num is
				// 0, else a small defend chance. Otherwise save_us stays -1 and the loop picks
				// again. A tactic whose factor 6/4 equals 2 adds its own defend chance.
				if(srnd(app) % 100 < 90 || use_num == 0) {
					save_us = 0;
				}
				else if(srnd(app) % 100 < 5 && srnd(app) % 100 < KEY_DIR_ANA_ALL) {
					save_us = 6;
				}
				if(sakusen_num_chg_get(app, 6, 4, chr_idx) == 2) {
					no = sakusen_num_chg_get(app, 0, 5, chr_idx);
					if(srnd(app) % 100 < no) {
						save_us = 6;
					}
				}
			}
		}
	}
	// Counts turns that committed a skill or item; it is reset only when the support skill branch
	// fires.
	if(app.bcombo_ply_flg == false && save_us != 0 && save_us != 6) {
		app.brain_action_time[chr_idx]++;
	}
	if(app.bcombo_ply_flg == false) {
		if(app.scr_hensu[1013 + j] == 0 || app.scr_hensu[1013 + j] == 6)
		if(save_us != app.job_brain_tbl[j, 1]) {
			app.auto_brain_hosei_chk[chr_idx]++;
		}
	}
}

/// <summary>
/// Estimates a skill's power for ranking: base column 7 times the hit count from skl_atk_num_get
/// for certain skill types. An effect code in column 8 then adjusts the value. Outside battle the
/// stats come from the saved variables: i HP, j max HP as a sum of three parts, k SP, l max SP and
/// m BP. In battle they come from the btl_chr arrays.
/// </summary>
int skl_pw_data_get(GameLib app, int skl_no, int chr_idx, int mode) {
	
	int		_num	= 1;
	int		i, j, k, l, m;
	int		j_no	= app.scr_hensu[269 + chr_idx];
	long	_lnum;
	
	if(app.battle_flg == false) {
		i = sint_get2(app, app.scr_hensu, 394 + j_no, 1115 + j_no);
		j = sint_get2(app, app.scr_hensu, 402 + j_no, 1123 + j_no) + 
				sint_get2(app, app.scr_hensu, 546 + j_no, 1131 + j_no) + sint_get2(app, app.scr_hensu, 722 + j_no, 1139 + j_no);
		k = app.scr_hensu[410 + j_no];
		l = app.scr_hensu[418 + j_no];
		m = app.scr_hensu[800 + j_no];
	}
	else {
		i = app.btl_chr_hp_write[chr_idx];
		j = app.btl_chr_hp_max[chr_idx];
		k = app.btl_chr_sp_write[chr_idx];
		l = app.btl_chr_sp_max[chr_idx];
		m = app.btl_chr_bp_write[chr_idx];
	}
	
	if(skill_data_tbl[skl_no][2] == 2 || skill_data_tbl[skl_no][3] == KEY_DIR_SC_DN || skill_data_tbl[skl_no][3] == 11 || skill_data_tbl[skl_no][3] == 8 || skill_data_tbl[skl_no][3] == 6 || skill_data_tbl[skl_no][2] == 1) {
		_num = skl_atk_num_get(app, skl_no, i, k, mode, chr_idx);
	}
	j_no = 0;
	j_no = skill_data_tbl[skl_no][7] * _num;
	if(skill_data_tbl[skl_no][8] == 112) {
		if(mode == 2) {
			j_no = j_no + skill_data_tbl[skl_no][KEY_DIR_SC_DN];
		}
	}else if(skill_data_tbl[skl_no][8] == 143) {
		if(mode == 2) {
			j_no = j_no * skill_data_tbl[skl_no][KEY_DIR_SC_DN] / 100;
		}
	}else if(skill_data_tbl[skl_no][8] == 132) {
		
		// Scales by the SP ratio in a long so the product cannot overflow int: base 200 with SP 30
		// of 60 gives 100.
		_lnum = j_no;
		_lnum = _lnum * k / l;
		j_no = (int)_lnum;
	}else if(skill_data_tbl[skl_no][8] == 169) {
		j_no = skill_data_tbl[skl_no][KEY_DIR_SC_DN];
	}else if(skill_data_tbl[skl_no][8] == 233) {
		_num = 0;
		// Scales by the missing HP ratio: base 500 with HP 300 of 1000 gives 500 * 700 / 1000 =
		// 350.
		_lnum = j_no;
		_lnum = _lnum * (j - i) / j;
		j_no = (int)_lnum;
	}else if(skill_data_tbl[skl_no][8] == 168) {
		j_no = 3 * m;
	}else if(skill_data_tbl[skl_no][8] == 247) {
		if((i % 2) == 0) {
			j_no = j_no * 2;
		}
	}else if(skill_data_tbl[skl_no][8] == 121) {
		if(chr_idx < app.btl_ply_max) {
			// Party members add (level + 1) times column 11, capped at KEY_DIR_SC_DN * 100.
			j_no = j_no + (app.scr_hensu[738 + app.scr_hensu[269 + chr_idx]] + 1) * skill_data_tbl[skl_no][11];
			if(j_no > skill_data_tbl[skl_no][KEY_DIR_SC_DN] * 100) {
				j_no = skill_data_tbl[skl_no][KEY_DIR_SC_DN] * 100;
			}
		}
	}
	
	// Code 122 in column 9 replaces the value with column KEY_DIR_SC_DN while HP and SP are both
	// full.
	if(skill_data_tbl[skl_no][9] == 122) {
		if(i == j && k == l) {
			j_no = skill_data_tbl[skl_no][KEY_DIR_SC_DN];
		}
	}
	
	return(j_no);
}

/// <summary>
/// Sorts bh_item_list by descending power in mode 0. After a swap, i takes the new value so later
/// entries are compared against the current best. Powers 40, 90, 60 end as 90, 60, 40.
/// </summary>
void bh_item_list_sort(GameLib app, int chr_idx) {
	int		i, j, k, l, m;
	
	for(m = 0; m < app.bh_item_list_max - 1; m++) {
		i = skl_pw_data_get(app, app.have_item_list[app.bh_item_list[m]], chr_idx, 0);
		for(k = m + 1; k < app.bh_item_list_max; k++) {
			j = skl_pw_data_get(app, app.have_item_list[app.bh_item_list[k]], chr_idx, 0);
			if(i < j) {
				l = app.bh_item_list[m];
				app.bh_item_list[m] = app.bh_item_list[k];
				app.bh_item_list[k] = (short)l;
				i = j;
			}
		}
	}
}

/// <summary>
/// Mode 0 keeps only type 11 support skills; mode 1 keeps types 0 to 8 and sorts them strongest
/// first.
/// </summary>
void have_skill_list_data_get_sub(GameLib app, int koudou, int mode, int chr_idx) {
	if(mode == 0) {
		have_skill_list_data_get(app, 11 , 11);
	}
	else if(mode == 1) {
		have_skill_list_data_get(app, 0 , 8);
		bh_item_list_sort(app, chr_idx);
	}
}

/// <summary>
/// Stores positions in have_item_list, not skill numbers, scanning from the end so positions come
/// out descending. Type 11 entries are kept only when found in sup_skill_tbl.
/// </summary>
void have_skill_list_data_get(GameLib app, int type_min, int type_max) {
	int		i, j, k;
	int		num;
	app.bh_item_list_max = 0;
	for(i = app.have_item_list_max - 1; i >= 0; i--) {
		if(skill_data_tbl[app.have_item_list[i]][2] >= type_min && skill_data_tbl[app.have_item_list[i]][2] <= type_max) {
			if(skill_data_tbl[app.have_item_list[i]][2] != 11) {
				app.bh_item_list[app.bh_item_list_max++] = (short)i;
			}else {
				num = sup_skill_tbl.Length;
				for(j = 0; j < num; j++) {
					if(sup_skill_tbl[j] == app.have_item_list[i]) {
						app.bh_item_list[app.bh_item_list_max++] = (short)i;
						break;
					}
				}
			}
		}
	}
}

int btl_skl_sp_get(GameLib app, int skl_no) {
	return(skill_data_tbl[skl_no][0]);
}

/// <summary>
/// Returns 1 to allow the action. Actions 0, 5 and 6 pass unchecked, and -1 is refused. Skill
/// actions fail when the first queued actor lacks SP (actions 1 and 2) or BP (action 3), or when
/// the target check fails. They also fail for column 3 types 14 and KEY_DIR_1, or when column 8 or
/// 9 is in jidou_non_use_skill_kouka_list.
/// </summary>
int koudou_ply_chk(GameLib app, int koudou, int tag, int chr_idx) {
	
	int		rtn = 1;
	
	if(koudou == -1) {
		return(0);
	}
	if(koudou == 1 || koudou == 2 || koudou == 3) {
		if(koudou == 1 || koudou == 2) {
			if(skill_use_chk(app, app.scr_hensu[269 + app.btl_act_que_tbl[0]], app.k_skl_idx , app.btl_chr_sp_write[app.btl_act_que_tbl[0]], 1) != 0) {
				rtn = 0;
			}
		}else {
			if(skill_use_chk(app, app.scr_hensu[269 + app.btl_act_que_tbl[0]], app.k_skl_idx , app.btl_chr_bp_write[app.btl_act_que_tbl[0]], 1) != 0) {
				rtn = 0;
			}
		}
		if(skill_kouka_tag_chk(app, app.skillIdxSta, tag, chr_idx) != 0) {
			rtn = 0;
		}
		if(skill_data_tbl[app.skillIdxSta][3] == 14 || skill_data_tbl[app.skillIdxSta][3] == KEY_DIR_1) {
			rtn = 0;
		}
		int		i, k = jidou_non_use_skill_kouka_list.Length;
		for(i = 0; i < k; i++) {
			if(skill_data_tbl[app.skillIdxSta][8] == jidou_non_use_skill_kouka_list[i] || skill_data_tbl[app.skillIdxSta][9] == jidou_non_use_skill_kouka_list[i]) {
				rtn = 0;
				break;
			}
		}
	}
	
	return(rtn);
}

/// <summary>
/// Counts party members in the same btl_chr_pos as idx whose HP is at most percent of max; with max
/// 200 and percent 50, HP 80 counts. Members at 0 HP count only when percent is 0.
/// </summary>
int hp_down_chr_tate_get(GameLib app, int percent, int idx) {
	
	int		i;
	int		_num = 0;
	
	for(i = 0; i < app.btl_ply_max; i++) {
		if(app.btl_chr_pos[idx] == app.btl_chr_pos[i]) {
			if((app.btl_chr_hp_max[i] * percent / 100) >= app.btl_chr_hp_write[i]) {
				if(app.btl_chr_hp_write[i] != 0 || percent == 0) {
					_num++;
				}
			}
		}
	}
	return(_num);
}

/// <summary>
/// dat 0 counts qualifying members, dat -1 returns the one with the lowest HP percent, and any
/// other dat checks member dat-1 alone. Members with flag 0x10000 in btl_chr_flg3 are always
/// skipped. With percent 30, HP 50/200 (25%) and 20/100 (20%) both qualify and the second is
/// chosen; ties keep the earlier member.
/// </summary>
int hp_down_chr_get(GameLib app, int percent, int dat) {
	
	int		i;
	int		_num = 100;
	int		num = 0;
	int		now = 0;
	int		idx = -1;

	if(dat == 0) {
		idx = 0;
		for(i = 0; i < app.btl_ply_max; i++) {
			if((app.btl_chr_hp_max[i] * percent / 100) >= app.btl_chr_hp_write[i]) {
				if(app.btl_chr_hp_write[i] != 0 || percent == 0) {
					if((app.btl_chr_flg3[i] & 0x10000) == 0) {
						idx++;
					}
				}
			}
		}
	}
	else if(dat == -1) {
		for(i = 0; i < app.btl_ply_max; i++) {
			num = app.btl_chr_hp_max[i] * percent / 100;
			now = app.btl_chr_hp_write[i] * 100 / app.btl_chr_hp_max[i];
			if(num >= app.btl_chr_hp_write[i] && now < _num) {
				if(app.btl_chr_hp_write[i] != 0 || percent == 0) {
					if((app.btl_chr_flg3[i] & 0x10000) == 0) {
						idx = i;
						_num = now;
					}
				}
			}
		}
	}
	else {
		num = app.btl_chr_hp_max[dat - 1] * percent / 100;
		if(num >= app.btl_chr_hp_write[dat - 1]) {
			if(app.btl_chr_hp_write[dat - 1] != 0 || percent == 0) {
				if((app.btl_chr_flg3[dat - 1] & 0x10000) == 0) {
					idx = dat - 1;
				}
			}
		}
	}
	return(idx);
}

/// <summary>
/// Same selection over SP, without the zero-value or flag exclusions.
/// </summary>
int sp_down_chr_get(GameLib app, int percent, int dat) {
	
	int		i;
	int		_num = 100;
	int		num = 0;
	int		now = 0;
	int		idx = -1;

	if(dat == 0) {
		idx = 0;
		for(i = 0; i < app.btl_ply_max; i++) {
			if((app.btl_chr_sp_max[i] * percent / 100) >= app.btl_chr_sp_write[i]) {
				idx++;
			}
		}
	}
	else if(dat == -1) {
		for(i = 0; i < app.btl_ply_max; i++) {
			num = app.btl_chr_sp_max[i] * percent / 100;
			now = app.btl_chr_sp_write[i] * 100 / app.btl_chr_sp_max[i];
			if(num >= app.btl_chr_sp_write[i] && now < _num) {
				idx = i;
				_num = now;
			}
		}
	}
	else {
		num = app.btl_chr_sp_max[dat - 1] * percent / 100;
		if(num >= app.btl_chr_sp_write[dat - 1]) {
			idx = dat - 1;
		}
	}
	return(idx);
}

/// <summary>
/// Goes through ijyou_tbl in order, so earlier ailments win, and picks the first member with one
/// for which a cure exists. The cure is an item from heel_item_tbl in mode 0, or a skill from
/// heel_skill_tbl in mode 1, falling back to the all-cure zen_heel_skill_tbl[0]. It returns 1 with
/// Attack_Target and itemIdx set, or -1 with Attack_Target cleared.
/// </summary>
int stat_abnormal_chr_get(GameLib app, int mode) {
	
	int		i, j, k;
	int		rtn = -1;
	int		item_idx = -1;
	int		max = ijyou_tbl.Length;
	
	app.Attack_Target = -1;
	if(app.Attack_Target == -1) {
		for(j = 0; j < max; j++) {
			if(mode == 0) {
				item_idx = have_item_list_idx_get(app, heel_item_tbl[j]);
				if(item_idx != -1) {
					for(i = 0; i < app.btl_ply_max; i++) {
						if((app.btl_chr_stat[i] & ijyou_tbl[j]) != 0) {
							app.Attack_Target = (short)i;
							break;
						}
					}
				}
			}
			else {
				item_idx = have_item_list_idx_get(app, heel_skill_tbl[j]);
				if(item_idx == -1 && heel_skill_tbl[j] != -1) {
					item_idx = have_item_list_idx_get(app, zen_heel_skill_tbl[0]);
				}
				if(item_idx != -1) {
					for(i = 0; i < app.btl_ply_max; i++) {
						if((app.btl_chr_stat[i] & ijyou_tbl[j]) != 0) {
							app.Attack_Target = (short)i;
							break;
						}
					}
				}
			}
			if(app.Attack_Target != -1) {
				rtn = 1;
				app.itemIdx = item_idx;
				// If the same member also has a later ailment and the all-cure is owned, the
				// all-cure replaces the single cure.
				item_idx = have_item_list_idx_get(app, zen_heel_skill_tbl[0]);
				if(item_idx != -1) {
					for(k = j + 1; k < max; k++) {
						if((app.btl_chr_stat[app.Attack_Target] & ijyou_tbl[k]) != 0) {
							app.itemIdx = item_idx;
							break;
						}
					}
				}
				break;
			}
		}
	}
	return(rtn);
}

/// <summary>
/// A number of the tactic chosen for party member chr_idx (scr_hensu[1013 + chr] % 6: 0 all-out, 1
/// balanced, 2 attacks only, 3 mind the HP, 4 defend and heal, as menu_tactics_draw describes
/// them). Mode 4 is the weight factor of action a (0 forbids it), 0 the percent chance of the a-th
/// strongest skill, 1 the HP percent under which an ally is healed, 2 how many skill candidates are
/// tried, 3 the heal-skill factor and 5 the defend percent.
/// </summary>
int sakusen_num_chg_get(GameLib app, int a, int mode, int chr_idx) {
	// actions 0 attack, 1 element skill, 2 heal skill, 3 BP skill, 4 (none), 5 item, 6 defend
	int[,]	fac		= { { 2, 3, 2, 3, 0, 0, 0 }, { 2, 2, 2, 2, 0, 1, 1 }, { 3, 0, 0, 0, 0, 0, 0 }, { 1, 1, 3, 1, 0, 2, 2 }, { 0, 0, 3, 0, 0, 2, 3 } };
	int[]	heel	= { 30, 40, 20, 60, 70 };
	int[]	cand	= { 4, 3, 1, 3, 2 };
	int[]	per		= { 60, 50, 30, 50, 50 };
	int		t		= app.scr_hensu[1013 + app.scr_hensu[269 + chr_idx]] % 6;
	
	if(t < 0 || t > 4) {
		t = 1;
	}
	switch(mode) {
		case 4:
			return((a >= 0 && a < 7) ? fac[t, a] : 0);
		case 0:
			return(per[t] - a * 10 < 10 ? 10 : per[t] - a * 10);
		case 1:
			return(heel[t]);
		case 2:
			return(cand[t] < app.bh_item_list_max ? cand[t] : app.bh_item_list_max);
		case 3:
			return(fac[t, 2]);
	}
	return(t == 4 ? 40 : (t == 3 ? 20 : 10));
}

/// <summary>
/// The heal skill of bh_item_list (indices into have_item_list) that suits ally tag: among those the
/// acting member chr_idx can pay for, the smallest heal that covers the HP tag lacks, else the
/// largest. Returns its have_item_list index, or -1.
/// </summary>
int best_heel_skill_get(GameLib app, int tag, int mode, int chr_idx) {
	int		i, s, v;
	int		best	= -1;
	int		best_v	= 0;
	int		need	= app.btl_chr_hp_max[tag] - app.btl_chr_hp_write[tag];
	
	for(i = 0; i < app.bh_item_list_max; i++) {
		s = app.have_item_list[app.bh_item_list[i]];
		if(skill_use_chk(app, app.scr_hensu[269 + chr_idx], s, app.btl_chr_sp_write[chr_idx], 1) != 0) {
			continue;
		}
		v = heel_hp_damage_get(app, app.btl_chr_mnd[chr_idx] + app.btl_chr_mnd2[chr_idx], s, chr_idx);
		if(v > 0 && (best == -1 || (v >= need ? (best_v < need || v < best_v) : (best_v < need && v > best_v)))) {
			best = app.bh_item_list[i];
			best_v = v;
		}
	}
	return(best);
}

/// <summary>
/// The item of have_item_list that suits ally tag: mode 0 for HP, 1 for SP, read from the heal
/// tables the way btl_item_use_dat_set does; the smallest that covers what tag lacks, else the
/// largest. Returns its list index, or -1.
/// </summary>
int best_heel_item_get(GameLib app, int tag, int mode) {
	int		i, it, v;
	int		best	= -1;
	int		best_v	= 0;
	int		need	= mode == 0 ? app.btl_chr_hp_max[tag] - app.btl_chr_hp_write[tag] : app.btl_chr_sp_max[tag] - app.btl_chr_sp_write[tag];
	
	for(i = 0; i < app.have_item_list_max; i++) {
		it = app.have_item_list[i];
		if((item_effect_no_tbl[it][2] & 3) == 3) {
			v = item_heal_hmp_add_tbl[mode][item_dat_tbl[it][2] - KEY_DIR_3];
		}else if((item_effect_no_tbl[it][2] & 3) == 1 + mode) {
			v = mode == 0 ? item_heal_hp_add_tbl[item_dat_tbl[it][2] - 1] : item_heal_mp_add_tbl[item_dat_tbl[it][2] - 11];
		}else {
			continue;
		}
		if(best == -1 || (v >= need ? (best_v < need || v < best_v) : (best_v < need && v > best_v))) {
			best = i;
			best_v = v;
		}
	}
	return(best);
}

/// <summary>
/// A support skill of bh_item_list that raises a parameter (column 8 code 0-3, shown by status bit
/// 1 << code) and a living ally still without that rise. Sets itemIdx to the skill's have_item_list
/// index and returns the ally, or -1.
/// </summary>
int skill_all_up_kouka_tag_chk(GameLib app, int mode) {
	int		i, s, t;
	int		chr_idx	= app.btl_act_que_tbl[0];
	
	for(i = 0; i < app.bh_item_list_max; i++) {
		s = app.have_item_list[app.bh_item_list[i]];
		if(skill_data_tbl[s][2] != 11 || skill_data_tbl[s][8] < 0 || skill_data_tbl[s][8] > 3 ||
			skill_use_chk(app, app.scr_hensu[269 + chr_idx], s, app.btl_chr_sp_write[chr_idx], 1) != 0) {
			continue;
		}
		for(t = 0; t < app.btl_ply_max; t++) {
			if(app.btl_chr_hp[t] > 0 && (app.btl_chr_stat[t] & (1 << skill_data_tbl[s][8])) == 0) {
				app.itemIdx = app.bh_item_list[i];
				return(t);
			}
		}
	}
	return(-1);
}

/// <summary>
/// Returns 1 when skill skl would do nothing on tag: a revival on a standing target, anything else
/// on a fallen one, a rise (ally skills, code 0-3) or a lowering or ailment (code 4-16) that tag
/// already shows as status bit 1 << code, or a heal on full HP.
/// </summary>
int skill_kouka_tag_chk(GameLib app, int skl, int tag, int chr_idx) {
	int		code	= skill_data_tbl[skl][8];
	
	if(tag < 0 || tag >= app.btl_chr_max) {
		return(1);
	}
	if(code == KEY_DIR_8) {
		return(app.btl_chr_hp[tag] > 0 ? 1 : 0);
	}
	if(app.btl_chr_hp[tag] <= 0) {
		return(1);
	}
	if((skill_data_tbl[skl][2] >= 10 ? code >= 0 && code <= 3 : code >= 4 && code <= KEY_DIR_2 && code != 14) && (app.btl_chr_stat[tag] & (1 << code)) != 0) {
		return(1);
	}
	if(skill_data_tbl[skl][2] == 10 && app.btl_chr_hp_write[tag] >= app.btl_chr_hp_max[tag] &&
		heel_hp_damage_get(app, app.btl_chr_mnd[chr_idx] + app.btl_chr_mnd2[chr_idx], skl, chr_idx) > 0) {
		return(1);
	}
	return(0);
}

/// <summary>
/// An item of have_item_list that raises every parameter (item_effect_no_tbl bit 0x10000000) and a
/// living ally whose attack is not raised yet. Sets Attack_Target and returns the list index, or
/// -1.
/// </summary>
int support_item_tag_set(GameLib app) {
	int		i, t;
	
	for(i = 0; i < app.have_item_list_max; i++) {
		if((item_effect_no_tbl[app.have_item_list[i]][2] & 0x10000000) == 0) {
			continue;
		}
		for(t = 0; t < app.btl_ply_max; t++) {
			if(app.btl_chr_hp[t] > 0 && app.btl_chr_add_str[t] <= 0) {
				app.Attack_Target = (short)t;
				return(i);
			}
		}
	}
	return(-1);
}

}
