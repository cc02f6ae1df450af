/*
 * Applies the pending HP and SP changes at the end of an action, resolves deaths, and then decides
 * whether a counterattack or a follow-up attack on a new target starts. It also builds the list of
 * characters an attack or skill hits. btl_act_end walks req_dam_tbl, applies and clamps each
 * amount, clears the entry, and passes at most one character index to btl_tuigeki_chk.
 * btl_tuigeki_chk either starts a counter by setting phase 4 and per-enemy hit flags, or, when
 * that target died, may start a follow-up attack against a new target. skl_target_set_sub picks
 * characters by range code and hands each one to btl_target_set_sub, which stores it in the first
 * free slot of btl_tag_set_tbl; btl_target_reset refills that table with -1 so a new list starts
 * empty. All state lives on the GameLib instance: player slots are indices below btl_ply_max, and
 * enemy slots run from there up to btl_chr_max.
 */
using UnityEngine;
using System;

public partial class gameSystem {

	/**/		/**/		/*=====================================================================================*/
	void  btl_act_end(GameLib  app, int mode) {
		// Sets phase 5 and, unless a combo is still running (bcombo_num_idx below bcombo_num_max
		// while bcombo_ply_flg is set), applies every queued entry. Each entry holds the target in
		// [0], a type in [2] and a signed amount in req_dam_tbl_num. A mode of 1 skips the
		// end-of-action flag clearing at the bottom.
		int  n;
		int  up;
		int  end_aft_kill_flg;
		// Holds the target's HP before this entry is applied, so equipment effect 116 only saves a
		// target that had more than 1 HP.
		int  dam0;
		int  kill_flg;

		// up stays -1 when no character is handed to btl_tuigeki_chk. end_aft_kill_flg is 0 until
		// a character is chosen, 1 once one is chosen, and 2 once a living counter candidate is
		// chosen.
		up = -1;
		end_aft_kill_flg = 0;
		kill_flg = 0;
		app.btl_pha = 5;
		if( app.bcombo_num_idx >= app.bcombo_num_max || app.bcombo_ply_flg == false ) {
			// Scans all 4000 slots because free slots are marked by a target of -1 and skipped,
			// not by a count.
			for( n=0; n<4000; n++ ) {
				if( app.req_dam_tbl[n][0] != -1 ) {
					dam0 = app.btl_chr_hp[app.req_dam_tbl[n][0]];
					// Changes only land on a target with HP above zero and without flag bit
					// 131072. KEY_DIR_6 and KEY_DIR_14 are kept out of this branch, and KEY_DIR_6
					// is handled as an uncapped SP change further down.
					if( app.btl_chr_hp[app.req_dam_tbl[n][0]] > 0 && (app.btl_chr_flg[app.req_dam_tbl[n][0]] & 131072) == 0 && app.req_dam_tbl[n][2] != KEY_DIR_6 && app.req_dam_tbl[n][2] != KEY_DIR_14 ) {
						// Types 1, KEY_DIR_13 and KEY_DIR_15 are not HP changes: 1 and KEY_DIR_15
						// fall to the SP branch, and KEY_DIR_13 changes neither value.
						if( app.req_dam_tbl[n][2] != 1 && app.req_dam_tbl[n][2] != KEY_DIR_13 && app.req_dam_tbl[n][2] != KEY_DIR_15 ) {
							// The amount is signed, negative for damage and positive for healing.
							// Example: with HP 50 and max 80, -70 gives -20, clamped to 0, while
							// +40 gives 90, clamped to 80.
							app.btl_chr_hp[app.req_dam_tbl[n][0]] += app.req_dam_tbl_num[n];
							if( app.btl_chr_hp[app.req_dam_tbl[n][0]] > app.btl_chr_hp_max[app.req_dam_tbl[n][0]] ) {
								app.btl_chr_hp[app.req_dam_tbl[n][0]] = app.btl_chr_hp_max[app.req_dam_tbl[n][0]];
							}
							if( app.btl_chr_hp[app.req_dam_tbl[n][0]] < 0 ) {
								app.btl_chr_hp[app.req_dam_tbl[n][0]] = 0;
							}
							if( app.req_dam_tbl[n][0] >= app.btl_ply_max ) {
								// For enemy slots, subtracting btl_ply_max gives the btl_emy_no
								// index. If scr_hensu[317] or the enemy number is 999, HP is put
								// back to max after every change, so that enemy never loses HP.
								if( app.scr_hensu[317] == 999 || app.btl_emy_no[app.req_dam_tbl[n][0] - app.btl_ply_max] == 999 || app.btl_emy_no[app.req_dam_tbl[n][0] - app.btl_ply_max] == 999 || app.btl_emy_no[app.req_dam_tbl[n][0] - app.btl_ply_max] == 999 || app.btl_emy_no[app.req_dam_tbl[n][0] - app.btl_ply_max] == 999 ) {
									app.btl_chr_hp[app.req_dam_tbl[n][0]] = app.btl_chr_hp_max[app.req_dam_tbl[n][0]];
								}
							}
							if( app.req_dam_tbl_num[n] < 0 ) {
								if( (app.other_flg & USER_KEY_BUTTON_MAX) == 0 ) {
									// The mask 10240 is 2048 plus 8192. Each of the two bits is
									// cleared through btl_statu_reset unless flag bit 262144 or
									// 65536 protects it.
									if( (app.btl_chr_stat[app.req_dam_tbl[n][0]] & 10240) != 0 ) {
										if( (app.btl_chr_flg[app.req_dam_tbl[n][0]] & 262144) == 0 ) {
											btl_statu_reset(app,app.req_dam_tbl[n][0],2048);
										}
										if( (app.btl_chr_flg[app.req_dam_tbl[n][0]] & 65536) == 0 ) {
											btl_statu_reset(app,app.req_dam_tbl[n][0],8192);
										}
									}
									// Resets btl_chr_vector and reapplies the stored scale, but
									// only when the previously written HP was positive. Players
									// use the model slot scr_hensu[269 + idx]; enemies use 9 plus
									// their enemy offset.
									if( (app.btl_chr_flg[app.req_dam_tbl[n][0]] & 32768) == 0 && app.btl_chr_hp_write[app.req_dam_tbl[n][0]] > 0 && app.btl_chr_vector[app.req_dam_tbl[n][0]] != 0 ) {
										app.btl_chr_vector[app.req_dam_tbl[n][0]] = 0;
										if( app.req_dam_tbl[n][0] < app.btl_ply_max ) {
											M_postScale(0 + app.scr_hensu[269 + app.req_dam_tbl[n][0]], app.btl_chr_scale[app.req_dam_tbl[n][0],0], app.btl_chr_scale[app.req_dam_tbl[n][0],1], app.btl_chr_scale[app.req_dam_tbl[n][0],2]);
										} else {
											M_postScale(9 + app.req_dam_tbl[n][0] - app.btl_ply_max, app.btl_chr_scale[app.req_dam_tbl[n][0],0], app.btl_chr_scale[app.req_dam_tbl[n][0],1], app.btl_chr_scale[app.req_dam_tbl[n][0],2]);
										}
									}
								}
								if( app.req_dam_tbl[n][0] >= app.btl_ply_max ) {
									// Any damage cancels an enemy's pending item use.
									app.emy_req_use_item[app.req_dam_tbl[n][0] - app.btl_ply_max] = -1;
								}
								// Damage of any type except 8 clears SYS_KEY_BUTTON_OFF and flag
								// bit 4. For a player, it also destroys the effect object stored
								// for that model slot and requests a resource unload.
								if( (app.req_dam_tbl[n][2] != 8) && (app.btl_chr_flg2[app.req_dam_tbl[n][0]] & SYS_KEY_BUTTON_OFF) != 0 ) {
									app.btl_chr_flg2[app.req_dam_tbl[n][0]] &= ~SYS_KEY_BUTTON_OFF;
									app.btl_chr_flg[app.req_dam_tbl[n][0]] &= ~4;
									if( app.req_dam_tbl[n][0] < app.btl_ply_max && app.btl_efe_obj_id[app.scr_hensu[269 + app.req_dam_tbl[n][0]]] != null ) {
										UnityEngine.Object.Destroy(app.btl_efe_obj_id[app.scr_hensu[269 + app.req_dam_tbl[n][0]]]);
										app.btl_efe_obj_id[app.scr_hensu[269 + app.req_dam_tbl[n][0]]] = null;
										GSYS.res_unload_req_flg = 1;
									}
								}
							}
							// btl_chr_hp_write is the clamped HP. The checks above and the motion
							// loop after the scan read it.
							app.btl_chr_hp_write[app.req_dam_tbl[n][0]] = app.btl_chr_hp[app.req_dam_tbl[n][0]];
						} else if( app.req_dam_tbl[n][2] != KEY_DIR_13 ) {
							// Types 1 and KEY_DIR_15 change SP, clamped to the range 0 to
							// btl_chr_sp_max.
							app.btl_chr_sp[app.req_dam_tbl[n][0]] += app.req_dam_tbl_num[n];
							if( app.btl_chr_sp[app.req_dam_tbl[n][0]] > app.btl_chr_sp_max[app.req_dam_tbl[n][0]] ) {
								app.btl_chr_sp[app.req_dam_tbl[n][0]] = app.btl_chr_sp_max[app.req_dam_tbl[n][0]];
							}
							if( app.btl_chr_sp[app.req_dam_tbl[n][0]] < 0 ) {
								app.btl_chr_sp[app.req_dam_tbl[n][0]] = 0;
							}
							app.btl_chr_sp_write[app.req_dam_tbl[n][0]] = app.btl_chr_sp[app.req_dam_tbl[n][0]];
						}
						// Type 8 can never kill and leaves 1 HP. Otherwise non_death_chk or
						// equipment effect 116 also leaves 1 HP, but 116 only works when dam0 was
						// above 1, so a target that started at exactly 1 HP still dies. Every
						// other case calls btl_death_set, and kill_flg records enemy deaths.
						if( app.btl_chr_hp[app.req_dam_tbl[n][0]] <= 0 ) {
							if( app.req_dam_tbl[n][2] == 8 ) {
								app.btl_chr_hp[app.req_dam_tbl[n][0]] = 1;
								app.btl_chr_hp_write[app.req_dam_tbl[n][0]] = 1;
							} else if( non_death_chk(app,app.req_dam_tbl[n][0]) != 0 || (dam0 > 1 && soubi_kouka_chk(app,app.req_dam_tbl[n][0],116) != 0) ) {
								app.btl_chr_hp[app.req_dam_tbl[n][0]] = 1;
								app.btl_chr_hp_write[app.req_dam_tbl[n][0]] = 1;
							} else {
								btl_death_set(app,app.req_dam_tbl[n][0],0);
								if( app.req_dam_tbl[n][0] >= app.btl_ply_max ) {
									kill_flg = 1;
								}
							}
						}
						if( app.req_dam_tbl[n][0] < app.btl_ply_max ) {
							// Copies the player's HP and SP back into scr_hensu at offsets chosen
							// by the party slot in scr_hensu[269 + idx]; SP is narrowed to short.
							sint_set2(app,app.scr_hensu,394 + app.scr_hensu[269 + app.req_dam_tbl[n][0]],1115 + app.scr_hensu[269 + app.req_dam_tbl[n][0]],app.btl_chr_hp[app.req_dam_tbl[n][0]]);
							app.scr_hensu[410 + app.scr_hensu[269 + app.req_dam_tbl[n][0]]] = (short)(app.btl_chr_sp[app.req_dam_tbl[n][0]]);
						}
					} else if( app.req_dam_tbl[n][2] == KEY_DIR_6 ) {
						app.btl_chr_sp[app.req_dam_tbl[n][0]] += app.req_dam_tbl_num[n];
						if( app.btl_chr_sp[app.req_dam_tbl[n][0]] < 0 ) {
							app.btl_chr_sp[app.req_dam_tbl[n][0]] = 0;
						}
						if( app.req_dam_tbl[n][0] < app.btl_ply_max ) {
							app.scr_hensu[410 + app.scr_hensu[269 + app.req_dam_tbl[n][0]]] = (short)(app.btl_chr_sp[app.req_dam_tbl[n][0]]);
						}
					}
					// For types 2 and 6, or when nor_atk_heel_flg is set, under command 1, an
					// entry can choose the follow-up character. It qualifies when the target is on
					// the opposite side from the actor btl_act_que_tbl[0], or when a follow-up is
					// already running.
					if( app.req_dam_tbl[n][2] == 2 || app.nor_atk_heel_flg == true || app.req_dam_tbl[n][2] == 6 ) {
						if( app.btl_com_dat == 1 ) {
							if( (app.btl_act_que_tbl[0] < app.btl_ply_max && app.req_dam_tbl[n][0] >= app.btl_ply_max) || (app.btl_act_que_tbl[0] >= app.btl_ply_max && app.req_dam_tbl[n][0] < app.btl_ply_max) || app.atk_tuigeki_flg == true ) {
								// With range-changing equipment, several entries can qualify. A
								// running follow-up passes keep_tuigeki_idx once and ends the
								// chain. Otherwise the first dead target is chosen and every dead
								// target is added to tuigeki_tag_keep. A living target with stat
								// bit 65536 and none of 3328 replaces an earlier choice of 1,
								// provided other_flg bit 8 is clear.
								if( atk_hani_chg_soubi_chk(app,app.btl_act_que_tbl[0],-1) != 0 ) {
									if( end_aft_kill_flg == 0 && app.atk_tuigeki_flg == true ) {
										up = app.keep_tuigeki_idx;
										app.other_flg &= ~32;
										end_aft_kill_flg = 1;
										app.atk_tuigeki_flg = false;
									} else if( app.btl_chr_hp[app.req_dam_tbl[n][0]] <= 0 || (app.btl_chr_flg[app.req_dam_tbl[n][0]] & 131072) != 0 ) {
										if( end_aft_kill_flg == 0 ) {
											up = app.req_dam_tbl[n][0];
											app.other_flg &= ~32;
											end_aft_kill_flg = 1;
										}
										app.keep_tuigeki_idx = (sbyte)(app.req_dam_tbl[n][0]);
										app.tuigeki_tag_keep[app.tuigeki_tag_keep_idx++] = app.req_dam_tbl[n][0];
										app.atk_tuigeki_flg = true;
									} else if( end_aft_kill_flg != 2 && (app.other_flg & 8) == 0 && (app.btl_chr_stat[app.req_dam_tbl[n][0]] & 3328) == 0 && (app.btl_chr_stat[app.req_dam_tbl[n][0]] & 65536) != 0 ) {
										up = app.req_dam_tbl[n][0];
										app.Attack_Target = (short)(up);
										app.other_flg &= ~32;
										end_aft_kill_flg = 2;
									}
								} else if( end_aft_kill_flg == 0 ) {
									up = app.req_dam_tbl[n][0];
									app.other_flg &= ~32;
									end_aft_kill_flg = 1;
								}
							}
						}
						app.nor_atk_heel_flg = false;
					}
					// Clearing the entry marks the slot free for the next scan.
					app.req_dam_tbl[n][0] = -1;
					app.req_dam_tbl[n][1] = 0;
					app.req_dam_tbl_num[n] = 0;
					app.req_dam_tbl[n][2] = 0;
				}
			}
			// btl_tuigeki_chk runs once, after every entry is applied, so it sees final HP values.
			app.dam_req_idx_max = 0;
			app.stan_chk_dam_idx = -1;
			if( up != -1 ) {
				btl_tuigeki_chk(app,up);
			}
			// Player slots whose written HP is positive and that lack flag bit 16777216 switch to
			// motion 7 when stat bits 48896 are set or HP is below a fifth of max; otherwise they
			// switch back. Example: max 100 gives a threshold of 20, so HP 19 uses motion 7 and HP
			// 20 returns to the motion from motion_chg_chk.
			for( n=0; n<app.btl_chr_max; n++ ) {
				if( app.btl_chr_hp_write[n] > 0 && n < app.btl_ply_max ) {
					if( (app.btl_chr_flg[n] & 16777216) == 0 ) {
						if( cobj_ani_type[0 + app.scr_hensu[269 + n]] == motion_chg_chk(app,n,0) ) {
							if( (app.btl_chr_stat[n] & 48896) != 0 || app.btl_chr_hp[n] < app.btl_chr_hp_max[n] / 5 ) {
								btl_animation_req(app.scr_hensu[269 + n],7,0.0f,0);
							}
						}
						if( cobj_ani_type[0 + app.scr_hensu[269 + n]] == 7 && (app.btl_chr_stat[n] & 48896) == 0 && app.btl_chr_hp[n] >= app.btl_chr_hp_max[n] / 5 ) {
							btl_animation_req(app.scr_hensu[269 + n],motion_chg_chk(app,n,0),0.0f,0);
						}
					}
				}
			}
		}
		// btl_tuigeki_chk may have moved the phase to 4. In that case this cleanup is skipped, so
		// the counter keeps its action flags.
		if( mode != 1 && app.btl_pha == 5 ) {
			if( (app.other_flg & KEY_DIR_2) == 0 ) {
				app.btl_chr_flg[app.btl_act_que_tbl[0]] &= ~4;
				app.btl_chr_flg2[app.btl_act_que_tbl[0]] &= ~SYS_KEY_BUTTON_OFF;
			}
			for( n=0; n<app.btl_chr_max; n++ ) {
				// -268435459 equals ~268435458, so this clears bits 2 and 268435456 on every
				// character.
				app.btl_chr_flg[n] &= -268435459;
				app.btl_chr_flg2[n] &= ~524288;
			}
			app.other_flg &= ~256;
			nor_atk_flg_reset(app);
			if( app.bcombo_num_idx >= app.bcombo_num_max || app.bcombo_ply_flg == false ) {
				app.dam_req_idx_max = 0;
			}
		}
		app.ply_stat_draw_flg = 1;
	}

	/// <summary>
	/// Returns 1 when both indices are on the same side, both below btl_ply_max or both at or above
	/// it.
	/// </summary>
	int  chr_grp_chk(GameLib  app, int  idx, int  idx2) {
		int  rc = 0;

		if( idx < app.btl_ply_max && idx2 < app.btl_ply_max || idx >= app.btl_ply_max && idx2 >= app.btl_ply_max ) {
			rc = 1;
		}

		return rc;
	}

	/// <summary>
	/// Clears the given stat bits, then zeros the counter or stat bonus tied to each cleared bit.
	/// Masks 68 and 136 each match two bits. Example: flg 2048 clears that bit and resets counter
	/// 4.
	/// </summary>
	void  btl_statu_reset(GameLib  app, int  idx, int  flg) {
		btl_stat_flg_set(app,idx,flg,1);
		if( (flg & SYS_KEY_BUTTON_OFF) != 0 ) {
			stat_counter_set(app,idx,1,0,0);
		}
		if( (flg & SYS_KEY_BUTTON_MOVE_END) != 0 ) {
			stat_counter_set(app,idx,2,0,0);
		}
		if( (flg & 2048) != 0 ) {
			stat_counter_set(app,idx,4,0,0);
		}
		if( (flg & 4096) != 0 ) {
			stat_counter_set(app,idx,6,0,0);
		}
		if( (flg & 32768) != 0 ) {
			stat_counter_set(app,idx,KEY_DIR_24,0,0);
		}
		if( (flg & 8192) != 0 ) {
			stat_counter_set(app,idx,KEY_DIR_23,0,0);
		}
		if( (flg & KEY_DIR_3) != 0 ) {
			app.btl_chr_add_agl[idx] = 0;
		}
		if( (flg & KEY_DIR_20) != 0 ) {
			app.btl_chr_add_str[idx] = 0;
		}
		if( (flg & 68) != 0 ) {
			app.btl_chr_add_def[idx] = 0;
		}
		if( (flg & 136) != 0 ) {
			app.btl_chr_add_mnd[idx] = 0;
		}
	}

	void  btl_tuigeki_chk(GameLib  app, int  idx) {
		int  v;
		int  m;
		int  uv;
		int  up;
		string  msg;

		// The counter branch needs a living character with other_flg KEY_DIR_2 clear and any one
		// source: flag 2048, equipment effect 77, stat 65536 or flag 1048576. other_flg bit 8 is
		// then set, so only one counter starts per action.
		if( app.btl_chr_hp[idx] > 0 && (app.other_flg & KEY_DIR_2) == 0 ) {
			if( (app.btl_chr_flg[idx] & 2048) != 0 || soubi_kouka_chk(app,idx,77) != 0 || (app.btl_chr_stat[idx] & 65536) != 0 || (app.btl_chr_flg[idx] & 1048576) != 0 ) {
				if( (app.other_flg & 8) == 0 && app.btl_chr_vector[idx] == 0 && (app.btl_chr_stat[idx] & 3328) == 0 ) {
					{m = 0;uv = m;app.skl_combo_num = (short)m;app.skl_combo_draw_num_sub = app.skl_combo_draw_num = (short)uv;}
					{long a=0;app.btl_total_dam2 = a;};
					app.btl_pha = 4;
					app.other_flg |= 8;
					app.keep_Target = app.Attack_Target;
					app.btl_act_chr_idx = app.Attack_Target;
					app.btl_com_dat = 1;
					app.moji_time = 6;
					// Range 1 hits every enemy, range 0 the enemies whose (area - 5) % 3 matches
					// the actor's, range 2 the enemies sharing the actor's btl_chr_pos, and
					// anything else only the actor. Example: areas 5 and 8 both give 0. The loops
					// only cover enemy slots.
					if( atk_hani_chg_soubi_chk(app,idx,1) != 0 ) {
						for( v=app.btl_ply_max; v<app.btl_chr_max; v++ ) {
							app.nor_atk_hit_flg[v] = false;
							if( zen_tag_chk(app,v) != 0 ) {
								atk_hit_chk(app,idx,v,1);
								app.nor_atk_hit_flg[v] = app.attack_hit_flg;
							}
						}
					} else if( atk_hani_chg_soubi_chk(app,idx,0) != 0 ) {
						for( v=app.btl_ply_max; v<app.btl_chr_max; v++ ) {
							app.nor_atk_hit_flg[v] = false;
							if( ((app.btl_chr_area[app.btl_act_que_tbl[0]] - 5) % 3 == (app.btl_chr_area[v] - 5) % 3) && zen_tag_chk(app,v) != 0 ) {
								atk_hit_chk(app,idx,v,1);
								app.nor_atk_hit_flg[v] = app.attack_hit_flg;
							}
						}
					} else if( atk_hani_chg_soubi_chk(app,idx,2) != 0 ) {
						for( v=app.btl_ply_max; v<app.btl_chr_max; v++ ) {
							app.nor_atk_hit_flg[v] = false;
							if( app.btl_chr_pos[v] == app.btl_chr_pos[app.btl_act_que_tbl[0]] && zen_tag_chk(app,v) != 0 ) {
								atk_hit_chk(app,idx,v,1);
								app.nor_atk_hit_flg[v] = app.attack_hit_flg;
							}
						}
					} else {
						atk_hit_chk(app,idx,app.btl_act_que_tbl[0],1);
						app.nor_atk_hit_flg[app.btl_act_que_tbl[0]] = app.attack_hit_flg;
					}
					{int a=8;app.btlaniTime = (sbyte)(a);app.startbtlaniTime = (sbyte)(a);}
					app.atk_btl_wait = 10;
					if( app.btl_auto_flg == true ) {
						app.startbtlaniTime = 8;
						app.btlaniTime = 4;
						app.atk_btl_wait = 0;
					}
					// A player counter spawns one effect per enemy that was hit, logs the message,
					// and queues motions 11 and KEY_DIR_SC_UP and then the saved motion v at
					// increasing delays.
					if( idx < app.btl_ply_max ) {
						app.btl_chr_flg[idx] |= 2;
						app.btl_effect = KEY_DIR_SC_DN;
						if( atk_hani_chg_soubi_chk(app,idx,-1) != 0 ) {
							for( v=app.btl_ply_max; v<app.btl_chr_max; v++ ) {
								if( app.nor_atk_hit_flg[v] == true ) {
									app.battle_efe_idx = (short)btl_nor_atk_efe_set(app,idx,v + 1,0);
								}
							}
						} else {
							app.battle_efe_idx = (short)btl_nor_atk_efe_set(app,idx,app.btl_act_que_tbl[0] + 1,0);
						}
						app.btl_keep_sp = app.btl_chr_sp_write[idx];
						msg = string.Format("{0}の",get_chr_name(app,app.scr_hensu[269 + idx]));
						btl_msg_log_set(app,msg,"カウンター！",KEY_DIR_6);
						app.act_chr_idx = (short)(idx);
						{app.non_pos_reset_flg = false;v = cobj_ani_type[0 + app.scr_hensu[269 + idx]];};
						btl_animation_req2(app,app.scr_hensu[269 + idx],11,0.0f,0,0);
						btl_animation_req2(app,app.scr_hensu[269 + idx],KEY_DIR_SC_UP,0.0f,0,3);
						btl_animation_req2(app,app.scr_hensu[269 + idx],v,0.0f,0,10);
					} else {
						app.btl_effect = KEY_DIR_6;
						app.btl_chr_flg[app.btl_act_que_tbl[0]] &= ~2;
						app.btlemyTime = 4;
						if( app.btl_auto_flg == true ) {
							app.btlemyTime = 2;
						}
						app.battle_efe_idx = (short)btl_nor_atk_efe_set(app,idx,app.btl_act_que_tbl[0] + 1,0);
						msg = string.Format("{0}の",emy_name_get(app,idx));
						btl_msg_log_set(app,msg,"カウンター！",KEY_DIR_6);
						app.act_chr_idx = (short)(idx);
					}
					// Returning here means a counter and a follow-up never start from the same
					// call.
					app.btl_counter_use_idx = (short)(idx);
					return;
				}
			}
		}
		// The follow-up only considers a dead or flagged target. It fires when srnd(app) % 100 is
		// below datk_rand_get for the actor; for example, a value of 30 lets remainders 0 to 29
		// through.
		if( app.btl_chr_hp[idx] <= 0 || (app.btl_chr_flg[idx] & 131072) != 0 ) {
			if( (app.other_flg & KEY_DIR_SHARP) == 0 && srnd(app) % 100 < datk_rand_get(app,app.btl_act_que_tbl[0]) ) {
				// Needs living_chr_get(app,1) to be nonzero. Each kept dead target fades out and
				// is stretched over KEY_DIR_7, and then the list is emptied.
				up = living_chr_get(app,1);
				if( up != 0 ) {
					for( v=0; v<app.tuigeki_tag_keep_idx; v++ ) {
						{btl_chr_alpha_req_set(app,app.tuigeki_tag_keep[v],0,KEY_DIR_7,0);btl_chr_scale_req_set2(app,app.tuigeki_tag_keep[v],0.0f,app.btl_chr_scale[app.tuigeki_tag_keep[v],1] * 2,app.btl_chr_scale[app.tuigeki_tag_keep[v],2],KEY_DIR_7,0);}
					}
					app.tuigeki_tag_keep_idx = 0;
					app.btl_chr_flg3[idx] |= KEY_DIR_18;
					// Clears the per-character damage tracking and flg2 bit 524288 (-524289 is
					// ~524288) before btl_attack_dat_set.
					for( v=0; v<app.btl_chr_max; v++ ) {
						app.dam_keep_tbl[v] = 0;
						app.over_kill_num[v] = 0;
						app.renkei_atk_chr_idx[v] = 0;
						app.btl_chr_flg2[v] &= -524289;
					}
					btl_attack_dat_set(app);
					app.other_flg |= KEY_DIR_18;
					app.other_flg &= -9;
					app.atk_tuigeki_flg = false;
					// Falls back to keep_Target, saved when a counter began. If that character is
					// also down, fast_tag_set picks a new one and its selUse becomes the target,
					// offset by btl_ply_max for enemies.
					if( app.keep_Target != -1 ) {
						idx = app.keep_Target;
					}
					app.atk_btl_wait = 0;
					app.damage_wait = 0;
					app.keep_Target = -1;
					if( app.btl_chr_hp[idx] <= 0 || (app.btl_chr_flg[idx] & 131072) != 0 ) {
						if( idx < app.btl_ply_max ) {
							fast_tag_set(app,0);
							app.Attack_Target = (short)(app.selUse);
						} else {
							fast_tag_set(app,1);
							app.Attack_Target = (short)(app.selUse + app.btl_ply_max);
						}
					}
					app.btl_chr_flg[app.btl_act_que_tbl[0]] |= 2;
					app.Attack_Target = (short)nor_atk_tag_set(app,app.btl_act_que_tbl[0],app.Attack_Target);
				}
			}
		}
	}

	/// <summary>
	/// Mode 0 never spawns the reflection effect.
	/// </summary>
	short  btl_target_set(GameLib  app, int  idx) {
		return btl_target_set_sub(app,idx,0);
	}

	/// <summary>
	/// Stores idx in the first free slot of btl_tag_set_tbl and returns the index actually stored.
	/// When all 4000 slots are used, nothing is stored. Outside phases 7, 6 and KEY_DIR_8, a target
	/// other than the actor that passes reflect_chk is replaced by the actor, so the caller sees
	/// the actor returned.
	/// </summary>
	short  btl_target_set_sub(GameLib  app, int  idx, int  mode) {
		int  n;
		int  dam;
		bool  ref_flg;

		ref_flg = false;
		// Marks that a player is targeting an enemy. btl_target_reset clears this mark except in
		// phase 5.
		if( idx >= app.btl_ply_max && app.btl_act_que_tbl[0] < app.btl_ply_max ) {
			app.emy_attack_flg = true;
		}
		for( n=0; n<4000; n++ ) {
			if( app.btl_tag_set_tbl[n] == -1 ) {
				if( app.btl_pha != 7 && app.btl_pha != 6 && app.btl_pha != KEY_DIR_8 ) {
					if( idx < app.btl_ply_max && idx != app.btl_act_que_tbl[0] ) {
						if( app.btl_com_dat == 9 || app.btl_com_dat == 2 || app.btl_com_dat == 1 ) {
							if( app.btl_com_dat == 1 || skill_data_tbl[app.skillIdxSta][2] < 10 ) {
								dam = idx;
							}
						}
					}
					if( idx != app.btl_act_que_tbl[0] && reflect_chk(app,idx) != 0 ) {
						if( mode != 0 ) {
							efe_pos_set(app,idx,0);
							if( idx < app.btl_ply_max ) {
								// Effect 438 plays for players and 439 for enemies, both at the
								// reflecting character's position.
								effect_request(438,app.efe_pos[0],app.efe_pos[1],app.efe_pos[2],idx + 1,0,btl_efe_size_get(app,idx),tag_pos_vec_get(app,idx),tag_pos_vec_get(app,idx));
							} else {
								effect_request(439,app.efe_pos[0],app.efe_pos[1],app.efe_pos[2],idx + 1,0,btl_efe_size_get(app,idx),tag_pos_vec_get(app,idx),tag_pos_vec_get(app,idx));
							}
						}
						app.btl_ref_draw_time[idx] = 3;
						idx = app.btl_act_que_tbl[0];
						// Each reflection adds 5 to reflect_cnt; btl_target_reset zeros it.
						app.reflect_cnt += 5;
						ref_flg = true;
					}
				}
				app.btl_tag_set_tbl[n] = (short)(idx);
				if( app.tag_set_idx_max < n + 1 ) {
					app.tag_set_idx_max = (short)(n + 1);
				}
				// top_tag_idx keeps the stored target with the smallest (area - 5) % 3, and the
				// first target stored wins ties.
				if( app.top_tag_idx == -1 || ((app.btl_chr_area[idx] - 5) % 3 < (app.btl_chr_area[app.top_tag_idx] - 5) % 3) ) {
					app.top_tag_idx = (sbyte)(idx);
				}
				break;
			}
		}

		return (short)(idx);
	}

	void  btl_target_reset(GameLib  app) {
		int  n;

		app.reflect_cnt = 0;
		app.reflect_cnt_keep = 0;
		if( app.btl_pha != 5 ) {
			app.emy_attack_flg = false;
		}
		for( n=0; n<4000; n++ ) {
			app.btl_tag_set_tbl[n] = -1;
		}
		app.tag_set_idx_max = 0;
		app.top_tag_idx = -1;
	}

	void  skl_target_set(GameLib  app, int  idx, int  tag) {
		skl_target_set_sub(app,idx,tag,0);
	}

	/// <summary>
	/// A mode above 1 switches to think mode: instead of filling the target table, it writes
	/// get_chk_think_target_cnt results into emy_chk_think_target for the acting enemy. btl_pos_max
	/// and but bound the slot range to idx's side.
	/// </summary>
	void  skl_target_set_sub(GameLib  app, int  idx, int  tag, int  mode) {
		int  n;
		int  dam;
		int  but;
		int  btl_pos_max;
		int  flg;

		btl_pos_max = 0;
		but = app.btl_ply_max;
		flg = 0;
		if( mode > 1 ) {
			flg = 1;
			mode = 0;
		}
		if( idx >= app.btl_ply_max ) {
			btl_pos_max = app.btl_ply_max;
			but = app.btl_chr_max;
		}
		// A player's normal attack takes its range from equipment: 1 becomes KEY_DIR_SC_UP, 0
		// becomes 7, 2 becomes 10, and none becomes 0.
		if( app.btl_com_dat == 1 && app.btl_act_que_tbl[0] < app.btl_ply_max ) {
			tag = 0;
			if( atk_hani_chg_soubi_chk(app,app.btl_act_que_tbl[0],1) != 0 ) {
				tag = KEY_DIR_SC_UP;
			} else if( atk_hani_chg_soubi_chk(app,app.btl_act_que_tbl[0],0) != 0 ) {
				tag = 7;
			} else if( atk_hani_chg_soubi_chk(app,app.btl_act_que_tbl[0],2) != 0 ) {
				tag = 10;
			}
		} else {
			// Flag bit 2097152 in phase 7 or 6 forces range 0. Skill column 9 equal to 254 in
			// phase 4 takes the range from tag_tbl by moshasu_chg_idx, which must be 0 to 2.
			if( (app.btl_chr_flg[app.btl_act_que_tbl[0]] & 2097152) != 0 && (app.btl_pha == 7 || app.btl_pha == 6) ) {
				tag = 0;
			} else if( skill_data_tbl[app.skillIdxSta][9] == 254 && app.btl_pha == 4 ) {
				int[]  tag_tbl = new int[3]{0,7,KEY_DIR_SC_UP};
				tag = tag_tbl[app.moshasu_chg_idx];
			}
		}
		if( tag == 0 || tag == 2 || tag == 5 || tag == 1 ) {
			if( flg == 0 ) {
				btl_target_set_sub(app,idx,mode);
			} else {
				app.emy_chk_think_target[app.btl_act_que_tbl[0] - app.btl_ply_max,0,idx] = get_chk_think_target_cnt(app,app.btl_act_que_tbl[0],idx);
			}
		} else if( tag == 14 || tag == KEY_DIR_1 ) {
			for( n=0; n<app.btl_chr_max; n++ ) {
				if( zen_tag_chk(app,n) != 0 ) {
					if( flg == 0 ) {
						btl_target_set_sub(app,n,mode);
					} else {
						app.emy_chk_think_target[app.btl_act_que_tbl[0] - app.btl_ply_max,0,n] = get_chk_think_target_cnt(app,app.btl_act_que_tbl[0],n);
					}
				}
			}
		} else if( tag >= KEY_DIR_SC_UP ) {
			// Skills whose column 2 is 10 or more stay on idx's side.
			if( skill_data_tbl[app.skillIdxSta][2] >= 10 ) {
				if( idx < app.btl_ply_max ) {
					btl_pos_max = 0;
					but = app.btl_ply_max;
				} else {
					btl_pos_max = app.btl_ply_max;
					but = app.btl_chr_max;
				}
			}
			dam = 0;
			for( n=btl_pos_max; n<but; n++ ) {
				if( zen_tag_chk(app,n) != 0 ) {
					if( flg == 0 ) {
						btl_target_set_sub(app,n,mode);
					} else {
						app.emy_chk_think_target[app.btl_act_que_tbl[0] - app.btl_ply_max,0,n] = get_chk_think_target_cnt(app,app.btl_act_que_tbl[0],n);
					}
				}
			}
		} else if( tag == 10 || tag == 11 ) {
			for( n=btl_pos_max; n<but; n++ ) {
				// && binds before ||, so a size-2 character always qualifies, while size 4 needs a
				// matching row. Example: area 8 gives (8 + 3 - 5) / 3 = 2, which matches idx area
				// 11, since (11 - 5) / 3 = 2.
				if( app.btl_chr_pos[idx] == app.btl_chr_pos[n] || app.btl_chr_size[n] == 2 || app.btl_chr_size[n] == 4 && (app.btl_chr_area[n] + 3 - 5) / 3 == (app.btl_chr_area[idx] - 5) / 3 ) {
					if( zen_tag_chk(app,n) != 0 ) {
						if( flg == 0 ) {
							btl_target_set_sub(app,n,mode);
						} else {
							app.emy_chk_think_target[app.btl_act_que_tbl[0] - app.btl_ply_max,0,n] = get_chk_think_target_cnt(app,app.btl_act_que_tbl[0],n);
						}
					}
				}
			}
		} else if( tag == 7 || tag == 8 ) {
			// Range 7 or 8 aimed at a player hits only that player.
			if( idx < app.btl_ply_max ) {
				if( flg == 0 ) {
					btl_target_set_sub(app,idx,mode);
				} else {
					app.emy_chk_think_target[app.btl_act_que_tbl[0] - app.btl_ply_max,0,idx] = get_chk_think_target_cnt(app,app.btl_act_que_tbl[0],idx);
				}
			} else if( tag == 7 || tag == 8 ) {
				for( n=btl_pos_max; n<but; n++ ) {
					// Matches on column (area - 5) % 3. A size-3 character one column lower also
					// counts. Example: idx area 7 gives 2, and a size-3 character at area 6 gives
					// 1, so it is included.
					dam = (app.btl_chr_area[idx] - 5) % 3;
					if( dam == (app.btl_chr_area[n] - 5) % 3 || dam != 0 && dam - 1 == (app.btl_chr_area[n] - 5) % 3 && app.btl_chr_size[n] == 3 ) {
						if( zen_tag_chk(app,n) != 0 ) {
							if( flg == 0 ) {
								btl_target_set_sub(app,n,mode);
							} else {
								app.emy_chk_think_target[app.btl_act_que_tbl[0] - app.btl_ply_max,0,n] = get_chk_think_target_cnt(app,app.btl_act_que_tbl[0],n);
							}
						}
					}
				}
			}
		} else if( tag == 4 || tag == 6 ) {
			for( n=btl_pos_max; n<but; n++ ) {
				// Ranges 4 and 6 take characters with btl_chr_pos 0, or of size 2, that are alive
				// and lack flag bits 17301504, skipping the kibako slot while it is open.
				if( app.btl_chr_pos[n] == 0 || app.btl_chr_size[n] == 2 ) {
					if( app.btl_chr_hp[n] > 0 && (app.btl_chr_flg[n] & 17301504) == 0 ) {
						if( app.kibako_open_flg == false || app.kibako_idx != n ) {
							if( flg == 0 ) {
								btl_target_set_sub(app,n,mode);
							} else {
								app.emy_chk_think_target[app.btl_act_que_tbl[0] - app.btl_ply_max,0,n] = get_chk_think_target_cnt(app,app.btl_act_que_tbl[0],n);
							}
						}
					}
				}
			}
		}
	}

	/// <summary>
	/// Mode 0 sets the bits and, for enemies, restarts the status icon timer; any other mode clears
	/// them.
	/// </summary>
	void  btl_stat_flg_set(GameLib  app, int  idx, int  flg, int  mode) {
		if( mode == 0 ) {
			app.btl_chr_stat[idx] |= flg;
			if( idx >= app.btl_ply_max ) {
				app.stat_icon_draw_time[idx - app.btl_ply_max] = KEY_DIR_26;
			}
		} else {
			app.btl_chr_stat[idx] &= ~flg;
		}
	}

	/// <summary>
	/// Counts learned skills up to the first 0 entry, to at most KEY_DIR_16.
	/// </summary>
	int  now_get_skill_max(GameLib  app, int  idx) {
		int  n;

		for( n=0; n<KEY_DIR_16; n++ ) {
			if( app.btl_get_skill[idx][n] == 0 ) {
				break;
			}
		}

		return n;
	}

	/// <summary>
	/// The order in which enemy idx's planned action on tag comes: 1 plus the number of other living
	/// fighters whose gauge runs out before idx's. Never 0, which emy_chk_think_target reads as no
	/// plan; btl_cock_draw draws the smallest value nearest the bar.
	/// </summary>
	int  get_chk_think_target_cnt(GameLib  app, int  idx, int  tag) {
		int  n;
		int  cnt = 1;

		for( n=0; n<app.btl_chr_max; n++ ) {
			if( n != idx && app.btl_chr_hp[n] > 0 && app.btl_act_que_time_cnt[n] < app.btl_act_que_time_cnt[idx] ) {
				cnt++;
			}
		}

		return cnt;
	}
}
