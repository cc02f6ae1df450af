/*
 * Resolves what a battle action does to one character slot and queues the numbers drawn for it.
 * btl_efe_draw branches on app.btl_effect: one branch applies the item found through
 * have_item_list[itemIdx] and item_effect_no_tbl to target idx, and the other runs each hit of a
 * normal attack between an attacker and a target. Both branches share state on the GameLib
 * instance, mainly btl_damage_point, all_damage_point, dam_draw_position, attack_hit_flg and
 * btl_pha, and most paths end by setting btl_pha to 0x20 or KEY_DIR_18. Slots below btl_ply_max
 * are the player side; enemy-only tables are indexed by slot minus btl_ply_max. jyogai_set takes a
 * character out of battle, and btl_skl_act_cha_get returns the slot at the head of the action
 * queue.
 */
using UnityEngine;

public partial class gameSystem
{
	private void btl_efe_draw(GameLib app, int idx)
	{
		// Returns without drawing only when all of these hold: btlemyTime is nonzero, the acting
		// character at the queue head is on the enemy side, idx is an enemy with HP at or below 0,
		// auto battle is off and sys_save[KEY_DIR_8] is nonzero.
		if (app.btlemyTime != 0 && app.btl_act_que_tbl[0] >= app.btl_ply_max && app.btl_chr_hp[idx] <= 0 && idx >= app.btl_ply_max && !app.btl_auto_flg && app.sys_save[KEY_DIR_8] != 0)
		{
			return;
		}
		
		int chr_down_x = app.btl_chr_down_x[idx];
		int chr_down_y = app.btl_chr_down_y[idx] - (app.btl_chr_height[idx] >> 1);
		// drawWait starts at keep_atk_wait and grows as each number or effect is queued, so later
		// draws in the same action appear after earlier ones.
		int drawWait = app.keep_atk_wait;
		int healScale = 1;
		// Set when at least one hit of a normal attack lands; read after the hit loop.
		bool anyHit = false;
		switch (app.btl_effect)
		{
		case 0x0e:
			// The item is applied only once its animation has finished, when btlaniTime is 0.
			if (app.btlaniTime == 0)
			{
				// Goes on only when no buff effect is pending, meaning battle_efe_idx is -1 or its
				// efe_buff_data_efe_no entry is -1.
				if (app.battle_efe_idx == -1 || shared_data.efe_buff_data_efe_no[app.battle_efe_idx] == -1)
				{
					// An enemy using the item it had requested gets bit 0x4000 set in
					// btl_chr_flg3.
					if (idx >= app.btl_ply_max && app.emy_req_use_item[idx - app.btl_ply_max] == app.have_item_list[app.itemIdx])
					{
						app.btl_chr_flg3[idx] |= 0x4000;
					}
					app.attack_hit_flg = true;
					// For a target whose btl_chr_def is -1, a zero is drawn unless column 2 of the
					// current skill's skill_data_tbl row is 1 or 2, and the phase ends at 0x20.
					if (app.btl_chr_def[idx] == -1)
					{
						if (skill_data_tbl[app.skillIdxSta][2] != 2 && skill_data_tbl[app.skillIdxSta][2] != 1)
						{
							dam_draw_req(app, idx, 0, 0, 10, 0);
						}
						app.btl_pha = 0x20;
					}
					else if (app.btl_chr_hp[idx] > 0)
					{
						// Resets the draw slot so the numbers for this item start at the first
						// position.
						app.dam_draw_position = 0;
						// A btl_damage_point of -1 with none of bits 0x40480000 set sends the item
						// through the effect-bit chain below, where the first matching bit wins;
						// otherwise the numeric branch runs.
						if (app.btl_damage_point == -1 && (item_effect_no_tbl[app.have_item_list[app.itemIdx]][2] & 0x40480000) == 0)
						{
							app.btl_pha = KEY_DIR_18;
							// Items with bit 0x200 skip the chain on a living target, so they only
							// clear the actor's 0x10000000 flag below.
							if ((item_effect_no_tbl[app.have_item_list[app.itemIdx]][2] & 0x200) == 0)
							{
								if ((item_effect_no_tbl[app.have_item_list[app.itemIdx]][2] & 0x10000000) != 0)
								{
									int up_value = item_effect_no_tbl[app.have_item_list[app.itemIdx]][3];
									para_all_up_set(app, idx, up_value, 0);
								}
								else if ((item_effect_no_tbl[app.have_item_list[app.itemIdx]][2] & 0x200000) != 0)
								{
									// Bit 0x200000 toggles a state: if flg2 bit 4 is clear, it
									// sets that bit, stat bit 0x4000 and a counter; if it is
									// already set and fly_down_chk returns nonzero, the position
									// is reset and both bits are cleared (-5 is ~4 and -16385 is
									// ~0x4000); otherwise a zero is drawn.
									if ((app.btl_chr_flg2[idx] & 4) == 0)
									{
										app.btl_chr_flg2[idx] |= 4;
										app.btl_chr_stat[idx] |= 0x4000;
										stat_counter_set(app, idx, KEY_DIR_17, 5, 5);
									}
									else if (fly_down_chk(app, idx) != 0)
									{
										btl_fuyuu_pos_reset(app, idx);
										app.btl_chr_flg2[idx] &= -5;
										app.btl_chr_stat[idx] &= -16385;
									}
									else
									{
										dam_draw_req(app, idx, 0, 0, 10, 0);
									}
									app.btl_pha = KEY_DIR_18;
								}
								else if ((item_effect_no_tbl[app.have_item_list[app.itemIdx]][2] & 0x10000) != 0)
								{
									// Adds column 3 to rare_percentage_up, capped at 100; for
									// example 90 + 20 = 110 becomes 100.
									app.rare_percentage_up += (short)item_effect_no_tbl[app.have_item_list[app.itemIdx]][3];
									if (app.rare_percentage_up > 100)
									{
										app.rare_percentage_up = 100;
									}
									btl_target_reset(app);
								}
								else if ((item_effect_no_tbl[app.have_item_list[app.itemIdx]][2] & 0x80) != 0)
								{
									// Bits 0x80 and 0x100 pass column 3 to kyoutuu_stat_set, with
									// KEY_DIR_2 or 8 as the second argument.
									kyoutuu_stat_set(app, idx, KEY_DIR_2, 0, item_effect_no_tbl[app.have_item_list[app.itemIdx]][3], 0, 1);
								}
								else if ((item_effect_no_tbl[app.have_item_list[app.itemIdx]][2] & 0x100) != 0)
								{
									kyoutuu_stat_set(app, idx, 8, 0, item_effect_no_tbl[app.have_item_list[app.itemIdx]][3], 0, 1);
								}
								else if ((item_effect_no_tbl[app.have_item_list[app.itemIdx]][2] & 0x40) != 0)
								{
									// -1040187392 is 0xC2000000, and 0x3dffffff is its complement,
									// so the AND clears exactly the bits that were tested before
									// the scale is restored from btl_chr_scale_kp as a percentage.
									if ((app.btl_chr_flg2[idx] & -1040187392) != 0)
									{
										app.btl_chr_flg2[idx] &= 0x3dffffff;
										btl_mini_pos_reset(app, idx);
										btl_chr_scale_req_set(app, idx, (int)(app.btl_chr_scale_kp[idx, 0] * 100f), KEY_DIR_16, 10);
									}
								}
								else if ((item_effect_no_tbl[app.have_item_list[app.itemIdx]][2] & 0x800) != 0)
								{
									// Bit 0x800 adds column 4 to a reward bonus chosen by column
									// 3: 0 for EXP, 1 for SP and 2 for GOLD. EXP and GOLD cap at
									// 9999999 and SP at 9999. Any other column 3 value adds
									// nothing, but the target is still reset.
									if (item_effect_no_tbl[app.have_item_list[app.itemIdx]][3] == 0)
									{
										app.btl_get_exp_bonus += item_effect_no_tbl[app.have_item_list[app.itemIdx]][4];
										if (app.btl_get_exp_bonus > 9999999)
										{
											app.btl_get_exp_bonus = 9999999;
										}
										btl_msg_log_set2(app, "ボーナスＥＸＰが増加した！", KEY_DIR_14);
										app.exp_up_item_use = true;
									}
									else if (item_effect_no_tbl[app.have_item_list[app.itemIdx]][3] == 1)
									{
										app.btl_get_skill_point_bonus += item_effect_no_tbl[app.have_item_list[app.itemIdx]][4];
										if (app.btl_get_skill_point_bonus >= 9999)
										{
											app.btl_get_skill_point_bonus = 9999;
										}
										btl_msg_log_set2(app, "ボーナスＳＰが増加した！", KEY_DIR_14);
										app.sp_up_item_use = true;
									}
									else if (item_effect_no_tbl[app.have_item_list[app.itemIdx]][3] == 2)
									{
										app.btl_get_gold_bonus += item_effect_no_tbl[app.have_item_list[app.itemIdx]][4];
										if (app.btl_get_gold_bonus > 9999999)
										{
											app.btl_get_gold_bonus = 9999999;
										}
										btl_msg_log_set2(app, "ボーナスＧＯＬＤが増加した！", KEY_DIR_14);
										app.gold_up_item_use = true;
									}
									btl_target_reset(app);
								}
								else
								{
									// An item with no matching bit passes column 3 to
									// btl_statu_reset.
									btl_statu_reset(app, idx, item_effect_no_tbl[app.have_item_list[app.itemIdx]][3]);
								}
							}
							// -268435457 is ~0x10000000, so bit 0x10000000 is cleared on the
							// acting character at the queue head.
							app.btl_chr_flg[app.btl_act_que_tbl[0]] &= -268435457;
						}
						else
						{
							// Bit 2 draws btl_damage_point on channel 1. When bit 1 is also set,
							// an amount from item_heal_hmp_add_tbl is drawn first on channel 0,
							// indexed by the item's item_dat_tbl column 2 minus KEY_DIR_3, and the
							// channel 1 draw is delayed by 8.
							if ((item_effect_no_tbl[app.have_item_list[app.itemIdx]][2] & 2) != 0)
							{
								if ((item_effect_no_tbl[app.have_item_list[app.itemIdx]][2] & 1) != 0)
								{
									dam_draw_req(app, idx, item_heal_hmp_add_tbl[0][item_dat_tbl[app.have_item_list[app.itemIdx]][2] - KEY_DIR_3] * healScale, 0, 10, 0);
									app.dam_draw_position = 0;
									dam_draw_req(app, idx, app.btl_damage_point * healScale, 1, KEY_DIR_6, 8);
								}
								else
								{
									dam_draw_req(app, idx, app.btl_damage_point * healScale, 1, KEY_DIR_6, 0);
								}
							}
							else if ((item_effect_no_tbl[app.have_item_list[app.itemIdx]][2] & 0x20000000) != 0)
							{
								dam_draw_req(app, idx, app.btl_damage_point, KEY_DIR_13, KEY_DIR_6, 0);
							}
							else if ((item_effect_no_tbl[app.have_item_list[app.itemIdx]][2] & 0x40080000) != 0)
							{
								// A full restore: heal_rate defaults to 100 when column 3 is 0.
								// Integer division applies, so with hp_max 850 and column 3 = 30
								// the HP drawn is 850*30/100 = 255.
								int heal_rate = 100;
								if (item_effect_no_tbl[app.have_item_list[app.itemIdx]][3] != 0)
								{
									heal_rate = item_effect_no_tbl[app.have_item_list[app.itemIdx]][3];
								}
								dam_draw_req(app, idx, app.btl_chr_hp_max[idx] * heal_rate / 100, 0, 10, 0);
								app.dam_draw_position = 0;
								dam_draw_req(app, idx, app.btl_chr_sp_max[idx] * heal_rate / 100, 1, KEY_DIR_6, 8);
								btl_statu_reset(app, idx, 0xbf00);
								// -67108865 is ~0x4000000; clearing that flag also resets its
								// counter through stat_counter_set.
								if ((app.btl_chr_flg[idx] & 0x4000000) != 0)
								{
									app.btl_chr_flg[idx] &= -67108865;
									stat_counter_set(app, idx, KEY_DIR_2, 0, 0);
								}
								if ((app.btl_chr_flg2[idx] & -1040187392) != 0)
								{
									app.btl_chr_flg2[idx] &= 0x3dffffff;
									btl_mini_pos_reset(app, idx);
									btl_chr_scale_req_set(app, idx, (int)(app.btl_chr_scale_kp[idx, 0] * 100f), KEY_DIR_16, 10);
								}
								// Negative statuses are removed only when bit 0x80000 is set, not
								// for every full-restore item.
								if ((item_effect_no_tbl[app.have_item_list[app.itemIdx]][2] & 0x80000) != 0)
								{
									bad_stat_del(app, idx);
								}
							}
							else
							{
								// Any other numeric item draws btl_damage_point on channel 0.
								dam_draw_req(app, idx, app.btl_damage_point * healScale, 0, KEY_DIR_6, 0);
							}
							app.btl_pha = KEY_DIR_18;
						}
					}
					else if ((item_effect_no_tbl[app.have_item_list[app.itemIdx]][2] & 0x200) != 0 && (app.btl_chr_flg3[idx] & 0x10000) == 0)
					{
						int death_recovery = item_effect_no_tbl[app.have_item_list[app.itemIdx]][3];
						revival_set(app, idx, death_recovery);
						app.btl_pha = KEY_DIR_18;
						btl_msg_log_clear(app);
						app.btl_chr_flg[app.btl_act_que_tbl[0]] &= -268435457;
					}
					else if ((item_effect_no_tbl[app.have_item_list[app.itemIdx]][2] & 0x40080000) != 0)
					{
						// A full-restore item on a fallen target revives with 100 and draws the
						// whole max SP on channel 1.
						revival_set(app, idx, 100);
						dam_draw_req(app, idx, app.btl_chr_sp_max[idx], 1, KEY_DIR_6, 8);
						app.btl_pha = KEY_DIR_18;
					}
					else
					{
						// An item that matches nothing on a fallen target just ends the phase.
						app.btl_pha = 0x20;
					}
				}
			}
			break;
		case KEY_DIR_SC_DN:
		case 0x14:
			// By default the queue head attacks idx. When other_flg bit 8 is set the roles swap,
			// so Attack_Target attacks the queue head, and the branch stops unless that attacker
			// is btl_counter_use_idx.
			int monsterSelfUsing = app.btl_act_que_tbl[0];
			int monsterTarget = idx;
			if ((app.other_flg & 8) != 0)
			{
				monsterSelfUsing = app.Attack_Target;
				monsterTarget = app.btl_act_que_tbl[0];
				if (monsterSelfUsing != app.btl_counter_use_idx)
				{
					break;
				}
			}
			// -513 is ~0x200, so bit 0x200 of other_flg is cleared before each resolve.
			app.other_flg &= -513;
			// While a hit is being drawn, or at animation frame 6 for an enemy attacker, a
			// critical marker sets the SYS_KEY_BUTTON_OFF bit and, for a player attacker, clears
			// atk_critical_flg.
			if (app.atk_hit_draw_flg || app.atk_hit_draw_flg2 || (monsterSelfUsing >= app.btl_ply_max && app.btlaniTime == 6))
			{
				if ((app.other_flg & SYS_KEY_BUTTON_ON) != 0 || app.nor_atk_cri_flg[monsterTarget])
				{
					app.other_flg |= SYS_KEY_BUTTON_OFF;
					if (monsterSelfUsing < app.btl_ply_max && app.atk_critical_flg)
					{
						app.atk_critical_flg = false;
					}
				}
			}
			// While the animation runs, hits are resolved only when atk_hit_draw_flg2 is set.
			if (app.btlaniTime != 0 && !app.atk_hit_draw_flg2)
			{
				break;
			}
			// Hit count: equipment effect 0x07 replaces nor_atk_num with 2, then only the first
			// set flg3 bit among 0x800000, 0x1000000 and 0x2000000 adds 1, 2 or 3. For example,
			// effect 0x07 with bit 0x1000000 gives 4 hits.
			int hitCount = app.nor_atk_num;
			int stun_rate = 0;
			int chance_to_return = 0;
			int param2 = 0;
			// Percent chance used for the KEY_DIR_26 count effect below; a weapon stun sets it to
			// 0.
			int skill_rate = 0x13;
			if (soubi_kouka_chk(app, monsterSelfUsing, 0x07) != 0)
			{
				hitCount = 2;
			}
			if ((app.btl_chr_flg3[monsterSelfUsing] & 0x800000) != 0)
			{
				hitCount++;
			}
			else if ((app.btl_chr_flg3[monsterSelfUsing] & 0x1000000) != 0)
			{
				hitCount += 2;
			}
			else if ((app.btl_chr_flg3[monsterSelfUsing] & 0x2000000) != 0)
			{
				hitCount += 3;
			}
			for (int i = 0; i < hitCount; i++)
			{
				app.btl_damage_point = btl_damage_get(app, monsterSelfUsing, monsterTarget, 0);
				app.atk_dam_late = 1;
				// A missed hit, a target with any of flag bits 0x1080000, or a nonzero
				// ace_shade_chk forces 0 damage; a hit that lands deals at least 1.
				if (!app.nor_atk_hit_flg[monsterTarget] || (app.btl_chr_flg[monsterTarget] & 0x1080000) != 0 || ace_shade_chk(app, monsterTarget, 0) != 0)
				{
					app.btl_damage_point = 0;
				}
				else
				{
					anyHit = true;
					if (app.btl_damage_point <= 0)
					{
						app.btl_damage_point = 1;
					}
				}
				if (app.btl_damage_point > 1)
				{
					app.btl_damage_point = nor_atk_dam_chk_chk(app, monsterSelfUsing, monsterTarget, app.btl_damage_point);
					if (!app.nor_atk_hit_flg[monsterTarget] || (app.btl_chr_flg[monsterTarget] & 0x1080000) != 0)
					{
						app.btl_damage_point = damage_counter_stop(app, app.btl_damage_point, 0);
					}
				}
				// dam_non_hendou marks damage rolled by effect 0x5d; it lets that damage pass the
				// param2 threshold further down.
				app.dam_non_hendou = false;
				if (app.btl_damage_point >= 1)
				{
					if (app.btl_chr_def[monsterTarget] != -1)
					{
						// Effect 0x5d replaces damage with a random value. A 5% roll picks the
						// high tier, and a separate roll under KEY_DIR_11 picks the larger cap
						// within a tier, giving ranges 1..999999, 1..499999, 1..99999 or 1..9999
						// from % n + 1.
						chance_to_return = soubi_kouka_chk(app, monsterSelfUsing, 0x5d);
						if (chance_to_return != 0)
						{
							if (srnd(app) % 100 < 5)
							{
								if (srnd(app) % 100 < KEY_DIR_11)
								{
									app.btl_damage_point = srnd(app) % 999999 + 1;
								}
								else
								{
									app.btl_damage_point = srnd(app) % 499999 + 1;
								}
							}
							else if (srnd(app) % 100 < KEY_DIR_11)
							{
								app.btl_damage_point = srnd(app) % 99999 + 1;
							}
							else
							{
								app.btl_damage_point = srnd(app) % 9999 + 1;
							}
							app.dam_non_hendou = true;
						}
					}
					// A nonzero effect 0x0a sets damage to its value and cancels the
					// dam_non_hendou mark.
					chance_to_return = soubi_kouka_chk(app, monsterSelfUsing, 0x0a);
					if (chance_to_return != 0)
					{
						app.btl_damage_point = chance_to_return;
						app.dam_non_hendou = false;
					}
					// The attacker's effect 0x19 is a percent chance, and the target's effect 0x35
					// always applies. Either makes the damage negative, so the check below sends
					// it to the lower-than-1 path without any on-hit effects.
					if (app.btl_damage_point >= 1 && srnd(app) % 100 < soubi_kouka_chk(app, monsterSelfUsing, 0x19))
					{
						app.btl_damage_point *= -1;
						btl_msg_log_set2(app, item_nam_tbl[app.kouka_hatudou_soubi] + "の効果でダメージが回復になってしまった…", KEY_DIR_14);
					}
					else if (soubi_kouka_chk(app, monsterTarget, 0x35) != 0)
					{
						app.btl_damage_point *= -1;
						btl_msg_log_set2(app, item_nam_tbl[app.kouka_hatudou_soubi] + "の効果でダメージが回復になった", KEY_DIR_14);
					}
				}
				int effectSpeed = 2;
				// A critical, a renkei clear or a critical flag on the target adds vibration,
				// raises effectSpeed from 2 to 6 and adds 8 to drawWait.
				if ((app.other_flg & SYS_KEY_BUTTON_ON) != 0 || app.renkei_atk_clr_flg[monsterSelfUsing] || app.nor_atk_cri_flg[monsterTarget])
				{
					vib_time_set(app, 3);
					effectSpeed = 6;
					drawWait += 8;
				}
				if (app.btl_damage_point >= 1)
				{
					// Only a player attacker's first hit rolls weapon effects. The weapon is
					// looked up through scr_hensu[1694 + scr_hensu[269 + attacker]], with
					// KEY_DIR_9 giving the steal chance and KEY_DIR_8 the stun chance.
					if (monsterSelfUsing < app.btl_ply_max && i == 0)
					{
						stun_rate = get_wep_param_chk(app, app.scr_hensu[1694 + app.scr_hensu[269 + monsterSelfUsing]], KEY_DIR_9);
						if (srnd(app) % 100 < stun_rate)
						{
							app.skillIdxSta = KEY_DIR_18;
							skill_steal_set(app, monsterTarget, 1);
							btl_msg_log_set2(app, "武器の盗む効果が発動した！", KEY_DIR_14);
						}
						stun_rate = get_wep_param_chk(app, app.scr_hensu[1694 + app.scr_hensu[269 + monsterSelfUsing]], KEY_DIR_8);
						// Effect 0x69 against an enemy whose btl_mst_zoku is 1 forces the stun
						// chance to 0x32, replacing the weapon value.
						if (monsterTarget >= app.btl_ply_max && soubi_kouka_chk(app, monsterSelfUsing, 0x69) != 0 && app.btl_mst_zoku[monsterTarget - app.btl_ply_max] == 1)
						{
							stun_rate = 0x32;
						}
					}
					// The stun check runs only on the first hit and against a target whose def is
					// not -1; an enemy target also needs btl_esc_flg. Success calls btl_death_set
					// and sets skill_rate to 0.
					if (srnd(app) % 100 < stun_rate && i == 0 && (app.btl_esc_flg || monsterTarget < app.btl_ply_max) && app.btl_chr_def[monsterTarget] != -1)
					{
						btl_death_set(app, monsterTarget, 0);
						btl_msg_log_set(app, "武器の気絶効果が発動した！", string.Empty, KEY_DIR_14);
						skill_rate = 0;
					}
					else
					{
						param2 = soubi_kouka_chk(app, monsterSelfUsing, 0x51);
						// With effect 0x51, damage not above param2 is zeroed before
						// plu_hit_dam_set unless it came from the 0x5d roll; for example param2
						// 500 and damage 300 pass 0.
						if (param2 != 0)
						{
							if (app.btl_damage_point > param2 || app.dam_non_hendou)
							{
								plu_hit_dam_set(app, monsterTarget, app.btl_damage_point, drawWait, param2, 1, monsterSelfUsing, effectSpeed);
							}
							else
							{
								app.btl_damage_point = 0;
								plu_hit_dam_set(app, monsterTarget, app.btl_damage_point, drawWait, param2, 1, monsterSelfUsing, effectSpeed);
							}
						}
						else
						{
							if (monsterSelfUsing < app.btl_ply_max)
							{
								// The damage is passed as a negative number, and the returned
								// value is negated back into btl_damage_point and
								// all_damage_point. An enemy attacker's draw is delayed by another
								// KEY_DIR_1.
								app.btl_damage_point = dam_draw_req_sub(app, monsterTarget, app.btl_damage_point * -1, drawWait, effectSpeed);
							}
							else
							{
								app.btl_damage_point = dam_draw_req_sub(app, monsterTarget, app.btl_damage_point * -1, drawWait + KEY_DIR_1, effectSpeed);
							}
							drawWait += 5;
							app.btl_damage_point *= -1;
							app.all_damage_point = app.btl_damage_point;
							if (app.btl_damage_point != 0)
							{
								skl_combo_num_add(app, monsterSelfUsing);
							}
						}
						// The draw position cycles through 0..6.
						app.dam_draw_position++;
						if (app.dam_draw_position >= 7)
						{
							app.dam_draw_position = 0;
						}
					}
					// On-hit extras need btl_com_dat 1 and nonzero all_damage_point; they run even
					// after a stun.
					if (app.btl_com_dat == 1 && app.all_damage_point != 0)
					{
						chance_to_return = soubi_kouka_chk(app, monsterSelfUsing, KEY_DIR_ASTER);
						if (chance_to_return != 0)
						{
							int combo_add;
							// An effect value of 1 adds 10..20 combo hits, and any other nonzero
							// value adds 5 up to 5+KEY_DIR_MENU-1. Both counters cap at 999.
							if (chance_to_return == 1)
							{
								combo_add = srnd(app) % 11 + 10;
							}
							else
							{
								combo_add = srnd(app) % KEY_DIR_MENU + 5;
							}
							app.skl_combo_draw_num_sub += (short)combo_add;
							app.skl_combo_num += (short)combo_add;
							if (app.skl_combo_num > 999)
							{
								app.skl_combo_num = 999;
							}
							if (app.skl_combo_draw_num_sub > 999)
							{
								app.skl_combo_draw_num_sub = 999;
							}
							btl_msg_log_set2(app, item_nam_tbl[app.kouka_hatudou_soubi] + "の効果でヒット数が増加！", KEY_DIR_11);
							app.attack_hit_flg = true;
							app.skl_combo_num_flg = true;
						}
						if (app.btl_chr_def[monsterTarget] != -1)
						{
							// -25 is passed as the same argument to every para_chg_dat_set call
							// made on the target here.
							int chg_limit = -25;
							chance_to_return = soubi_kouka_chk(app, monsterSelfUsing, 95);
							if (chance_to_return != 0)
							{
								para_all_down_set(app, monsterTarget, chance_to_return, 100, drawWait + 1, 0);
								drawWait += KEY_DIR_10;
							}
							chance_to_return = soubi_kouka_chk(app, monsterSelfUsing, KEY_DIR_22);
							// KEY_DIR_22 applies only to enemy targets whose btl_mst_zoku is 0;
							// its two changes are queued 7 frames apart, at drawWait+1 and +8.
							if (chance_to_return != 0 && monsterTarget >= app.btl_ply_max && app.btl_mst_zoku[monsterTarget - app.btl_ply_max] == 0)
							{
								para_chg_dat_set(app, monsterTarget, chance_to_return * -1, drawWait + 1, 4, 5, 8, KEY_DIR_1, chg_limit, 1);
								para_chg_dat_set(app, monsterTarget, chance_to_return * -1, drawWait + 8, 6, 5, 8, KEY_DIR_3, chg_limit, 1);
								drawWait += KEY_DIR_2;
							}
							chance_to_return = soubi_kouka_chk(app, monsterSelfUsing, KEY_DIR_24);
							if (chance_to_return != 0)
							{
								para_chg_dat_set(app, monsterTarget, chance_to_return * -1, drawWait + 1, 5, 5, 8, KEY_DIR_2, chg_limit, 1);
								para_chg_dat_set(app, monsterTarget, chance_to_return * -1, drawWait + 8, 7, 5, 8, KEY_DIR_4, chg_limit, 1);
								drawWait += KEY_DIR_2;
							}
							chance_to_return = soubi_kouka_chk(app, monsterSelfUsing, KEY_DIR_31);
							if (chance_to_return != 0)
							{
								para_chg_dat_set(app, monsterTarget, chance_to_return * -1, drawWait + 1, 6, 5, 8, KEY_DIR_3, chg_limit, 1);
								drawWait += 8;
							}
							chance_to_return = soubi_kouka_chk(app, monsterSelfUsing, KEY_DIR_27);
							if (chance_to_return != 0)
							{
								// KEY_DIR_27 raises the attacker's own parameters, using
								// KEY_DIR_11 where the target calls pass -25.
								para_chg_dat_set(app, monsterSelfUsing, chance_to_return, drawWait + 1, 1, 5, 8, KEY_DIR_SC_UP, KEY_DIR_11, 1);
								para_chg_dat_set(app, monsterSelfUsing, chance_to_return, drawWait + 8, 2, 5, 8, KEY_DIR_SC_DN, KEY_DIR_11, 1);
								drawWait += KEY_DIR_2;
							}
							if (monsterSelfUsing < app.btl_ply_max)
							{
								efe_pos_set(app, monsterTarget, 0);
								// get_wep_param_chk returns -1 when the weapon lacks that
								// parameter. Otherwise the value plus 1 goes to kyoutuu_stat_set,
								// so a parameter of 0 still passes 1.
								int wep_param = get_wep_param_chk(app, app.scr_hensu[1694 + app.scr_hensu[269 + monsterSelfUsing]], KEY_DIR_SC_UP);
								if (wep_param != -1)
								{
									kyoutuu_stat_set(app, monsterTarget, 9, 0, wep_param + 1, 0, 0);
								}
								wep_param = get_wep_param_chk(app, app.scr_hensu[1694 + app.scr_hensu[269 + monsterSelfUsing]], KEY_DIR_SC_DN);
								if (wep_param != -1)
								{
									kyoutuu_stat_set(app, monsterTarget, 10, 0, wep_param + 1, 0, 0);
								}
								wep_param = get_wep_param_chk(app, app.scr_hensu[1694 + app.scr_hensu[269 + monsterSelfUsing]], 14);
								if (wep_param != -1)
								{
									kyoutuu_stat_set(app, monsterTarget, 11, 0, wep_param + 1, 0, 0);
								}
								wep_param = get_wep_param_chk(app, app.scr_hensu[1694 + app.scr_hensu[269 + monsterSelfUsing]], KEY_DIR_1);
								if (wep_param != -1)
								{
									kyoutuu_stat_set(app, monsterTarget, KEY_DIR_SC_UP, 0, wep_param + 1, 0, 0);
								}
								wep_param = get_wep_param_chk(app, app.scr_hensu[1694 + app.scr_hensu[269 + monsterSelfUsing]], KEY_DIR_5);
								if (wep_param != -1 && (app.btl_esc_flg || monsterTarget < app.btl_ply_max))
								{
									// The KEY_DIR_5 roll uses btl_status_rnd_get and needs both
									// flg2 bits 0x1000000 and 0x2000000 clear on the target before
									// the effect and btl_mini_dat_set run.
									if ((app.btl_chr_flg2[monsterTarget] & 0x1000000) == 0 && srnd(app) % 100 < btl_status_rnd_get(app, monsterTarget, KEY_DIR_12, wep_param) && (app.btl_chr_flg2[monsterTarget] & 0x2000000) == 0)
									{
										app.attack_hit_flg = true;
										effect_request2(KEY_DIR_SC_UP, app.efe_pos[0], app.efe_pos[1], app.efe_pos[2], monsterTarget + 1, 0, btl_efe_size_get(app, monsterTarget), new Vector3(0f, 0f, 0f), new Vector3(0f, 0f, 0f));
										btl_mini_dat_set(app, monsterTarget);
									}
								}
								wep_param = get_wep_param_chk(app, app.scr_hensu[1694 + app.scr_hensu[269 + monsterSelfUsing]], KEY_DIR_6);
								if (wep_param != -1 && (app.btl_esc_flg || monsterTarget < app.btl_ply_max))
								{
									// A KEY_DIR_6 percent roll sets a count of 3..5 through
									// dcount_dat_set on a target without flag 0x4000000.
									if ((app.btl_chr_flg[monsterTarget] & 0x4000000) == 0 && srnd(app) % 100 < wep_param)
									{
										dcount_dat_set(app, monsterTarget, 3 + srnd(app) % 3, 0);
									}
								}
								// Effects 147..151 pass their value directly, unlike the weapon
								// parameters above, which add 1.
								chance_to_return = soubi_kouka_chk(app, monsterSelfUsing, 147);
								if (chance_to_return != 0)
								{
									kyoutuu_stat_set(app, monsterTarget, 9, 0, chance_to_return, 0, 0);
								}
								chance_to_return = soubi_kouka_chk(app, monsterSelfUsing, 148);
								if (chance_to_return != 0)
								{
									kyoutuu_stat_set(app, monsterTarget, 11, 0, chance_to_return, 0, 0);
								}
								chance_to_return = soubi_kouka_chk(app, monsterSelfUsing, 149);
								if (chance_to_return != 0)
								{
									kyoutuu_stat_set(app, monsterTarget, 10, 0, chance_to_return, 0, 0);
								}
								chance_to_return = soubi_kouka_chk(app, monsterSelfUsing, 150);
								if (chance_to_return != 0)
								{
									kyoutuu_stat_set(app, monsterTarget, KEY_DIR_SC_DN, 0, chance_to_return, 0, 0);
								}
								chance_to_return = soubi_kouka_chk(app, monsterSelfUsing, 151);
								if (chance_to_return != 0)
								{
									kyoutuu_stat_set(app, monsterTarget, KEY_DIR_1, 0, chance_to_return, 0, 0);
								}
							}
							else if (monsterTarget < app.btl_ply_max && (app.btl_chr_flg[monsterTarget] & 1) != 0)
							{
								// An enemy hitting a player who has flag bit 1 calls
								// taihou_ply_charge for that player.
								taihou_ply_charge(app, monsterTarget, 0);
							}
						}
						chance_to_return = soubi_kouka_chk(app, monsterSelfUsing, 3);
						if (chance_to_return != 0)
						{
							// Drains a percent of all_damage_point, at least 1: effect 3 on
							// channel 0 and effect 9 on channel 1. For example 1234*10/100 = 123.
							// The i*9 term staggers draws across hits.
							int drain_amount = app.all_damage_point * chance_to_return / 100;
							if (drain_amount <= 0)
							{
								drain_amount = 1;
							}
							dam_draw_req(app, monsterSelfUsing, drain_amount, 0, 14, drawWait + 1 + i * 9);
							drawWait += 9;
						}
						chance_to_return = soubi_kouka_chk(app, monsterSelfUsing, 9);
						if (chance_to_return != 0)
						{
							int drain_amount = app.all_damage_point * chance_to_return / 100;
							if (drain_amount <= 0)
							{
								drain_amount = 1;
							}
							dam_draw_req(app, monsterSelfUsing, drain_amount, 1, 14, drawWait + 1 + i * 9);
							drawWait += 9;
						}
						chance_to_return = soubi_kouka_chk(app, monsterSelfUsing, KEY_DIR_11);
						if (chance_to_return != 0)
						{
							// KEY_DIR_11 and 97 restore a percent of the attacker's own max HP or
							// SP, independent of the damage, and do not advance drawWait.
							dam_draw_req(app, monsterSelfUsing, app.btl_chr_hp_max[monsterSelfUsing] * chance_to_return / 100, 0, 14, drawWait + 1 + i * 9);
						}
						chance_to_return = soubi_kouka_chk(app, monsterSelfUsing, 97);
						if (chance_to_return != 0)
						{
							dam_draw_req(app, monsterSelfUsing, app.btl_chr_sp_max[monsterSelfUsing] * chance_to_return / 100, 1, 14, drawWait + 1 + i * 9);
						}
						chance_to_return = soubi_kouka_chk(app, monsterSelfUsing, 14);
						if (chance_to_return != 0)
						{
							if (monsterTarget < app.btl_ply_max || app.btl_emy_no[monsterTarget - app.btl_ply_max] != 999)
							{
								// The delay is a percent of a full turn
								// (btl_act_stn_time*KEY_DIR_ANA_ALL), halved for enemies unless
								// btl_esc_flg is set. The counter is capped at one full turn.
								// Targets with btl_emy_no 999 are skipped.
								int delay = app.btl_act_stn_time * KEY_DIR_ANA_ALL * soubi_kouka_chk(app, monsterSelfUsing, 14) / 100;
								if (monsterTarget >= app.btl_ply_max && !app.btl_esc_flg)
								{
									delay /= 2;
								}
								app.btl_act_que_time_cnt[monsterTarget] += delay;
								if (app.btl_act_que_time_cnt[monsterTarget] >= app.btl_act_stn_time * KEY_DIR_ANA_ALL)
								{
									app.btl_act_que_time_cnt[monsterTarget] = app.btl_act_stn_time * KEY_DIR_ANA_ALL;
								}
								if (monsterTarget < app.btl_ply_max)
								{
									btl_msg_log_set(app, "行動順番が遅れてしまった…", string.Empty, KEY_DIR_16);
								}
								else
								{
									btl_msg_log_set(app, "行動順番を遅らせた", string.Empty, KEY_DIR_16);
								}
							}
						}
						// After a stun, skill_rate is 0, so this count effect cannot trigger.
						if (srnd(app) % 100 < skill_rate && (app.btl_esc_flg || monsterTarget < app.btl_ply_max) && (app.btl_chr_flg[monsterTarget] & 0x4000000) == 0)
						{
							chance_to_return = soubi_kouka_chk(app, monsterSelfUsing, KEY_DIR_26);
							if (chance_to_return != 0)
							{
								dcount_dat_set(app, monsterTarget, chance_to_return, 0);
							}
						}
					}
				}
				else
				{
					// Damage below 1 (a miss, or damage turned into healing) is drawn here without
					// any on-hit effects.
					if (monsterSelfUsing < app.btl_ply_max)
					{
						app.btl_damage_point = dam_draw_req_sub(app, monsterTarget, -1 * app.btl_damage_point, drawWait, effectSpeed);
					}
					else
					{
						app.btl_damage_point = dam_draw_req_sub(app, monsterTarget, -1 * app.btl_damage_point, drawWait + KEY_DIR_1, effectSpeed);
					}
					drawWait += 5;
					app.btl_damage_point *= -1;
					app.all_damage_point = app.btl_damage_point;
				}
				// Every hit but the last re-runs atk_hit_chk, so each later hit gets its own hit
				// check stored in nor_atk_hit_flg.
				if (i + 1 < hitCount)
				{
					atk_hit_chk(app, monsterSelfUsing, monsterTarget, 1);
					app.nor_atk_hit_flg[monsterTarget] = app.attack_hit_flg;
				}
			}
			if (app.btl_chr_hp[monsterTarget] > 0)
			{
				// A living target hit by a player attacker, with def not -1, clears
				// attack_hit_flg.
				if (anyHit && app.btl_chr_def[monsterTarget] != -1 && monsterSelfUsing < app.btl_ply_max)
				{
					app.attack_hit_flg = false;
				}
				app.dam_draw_position = 0;
			}
			// While the animation continues, position 1 is prepared with a new hit check. After it
			// ends, flg2 bit 0x80000 on the attacker calls renkei_dam_set.
			if (app.btlaniTime != 0)
			{
				app.dam_draw_position = 1;
				atk_hit_chk(app, monsterSelfUsing, monsterTarget, 1);
				app.nor_atk_hit_flg[monsterTarget] = app.attack_hit_flg;
			}
			else if ((app.btl_chr_flg2[monsterSelfUsing] & 0x80000) != 0 && app.btlaniTime == 0)
			{
				renkei_dam_set(app, monsterTarget);
			}
			app.Attack_Target = (short)monsterTarget;
			if (monsterTarget >= app.btl_ply_max)
			{
				// selUse is stored relative to the enemy table.
				app.selUse = monsterTarget - app.btl_ply_max;
			}
			if (app.btlaniTime == 0)
			{
				// When not in btl_effect 0x0d, a hit sets dam_ani_time to 4 and a miss plays a
				// sound, then the phase ends at 0x20.
				if (app.btl_effect != 0x0d)
				{
					if (app.nor_atk_hit_flg[monsterTarget])
					{
						app.dam_ani_time = 4;
					}
					else
					{
						snd_req_sub(app, KEY_DIR_25, 1);
					}
				}
				app.btl_pha = 0x20;
				break;
			}
			break;
		}
	}
	
	/// <summary>
	/// Takes idx out of battle: zeroes both HP fields, removes it from the queue and counts the
	/// death. An enemy also loses its area data and lowers btl_mst_max.
	/// </summary>
	private void jyogai_set(GameLib app, int idx)
	{
		app.btl_chr_hp[idx] = (app.btl_chr_hp_write[idx] = 0);
		btl_que_chr_del(app, idx);
		app.btl_chr_death++;
		if (idx < app.btl_ply_max)
		{
			app.btl_ply_death++;
		}
		else
		{
			area_data_del(app, idx);
			app.btl_mst_max--;
		}
		// Any character whose flg3 bit 0x4000000 links to idx through madmaddo_idx loses that
		// link.
		for (int i = 0; i < app.btl_chr_max; i++)
		{
			if ((app.btl_chr_flg3[i] & 0x4000000) != 0 && app.madmaddo_idx[i] == idx)
			{
				app.btl_chr_flg3[i] &= -67108865;
				app.madmaddo_idx[i] = 0;
			}
		}
		// Together, the two masks keep only flag bits within 0x2d9a0000 (-1111515137 is
		// ~0x42406000), and 0x80000 is then set. -1067265 clears flg2 bits 0x104900.
		app.btl_chr_flg[idx] &= 0x2fda6000;
		app.btl_chr_flg[idx] &= -1111515137;
		app.btl_chr_flg2[idx] &= -1067265;
		app.btl_chr_flg[idx] |= 0x80000;
		app.bcombo_ply_flg = false;
		// The log wording depends on whether the acting character at the queue head is on the
		// player side.
		if (app.btl_act_que_tbl[0] < app.btl_ply_max)
		{
			btl_msg_log_set2(app, "弾き飛ばした！", KEY_DIR_16);
		}
		else
		{
			btl_msg_log_set2(app, "弾き飛ばされた！", KEY_DIR_16);
		}
		// Scales the first axis to 0 and keeps the other two, using slot 9 + idx - btl_ply_max.
		M_postScale(9 + idx - app.btl_ply_max, 0f, app.btl_chr_scale[idx, 1], app.btl_chr_scale[idx, 2]);
	}
	
	/// <summary>
	/// The slot at the head of the action queue is the character currently acting.
	/// </summary>
	private int btl_skl_act_cha_get(GameLib app)
	{
		return app.btl_act_que_tbl[0];
	}

	/// <summary>
	/// Float has ended for idx (or a floater fell): the model goes back down onto its battle spot,
	/// party members shifted by btl_chr_pos like btl_alpha_pos_reset, enemies at their area.
	/// </summary>
	private void btl_fuyuu_pos_reset(GameLib app, int idx)
	{
		if (idx < app.btl_ply_max)
		{
			btl_chr_pos_reset(app, idx, 1, app.btl_chr_pos[idx] * -0.35f, app.btl_chr_scale[idx, 0], app.btl_chr_scale[idx, 1], app.btl_chr_scale[idx, 2]);
		}
		else
		{
			M_postTranslate2(9 + idx - app.btl_ply_max, emy_pos_get(app, idx, app.btl_chr_area[idx] - 5, 0), emy_pos_get(app, idx, app.btl_chr_area[idx] - 5, 1), emy_pos_get(app, idx, app.btl_chr_area[idx] - 5, 2) + app.btl_chr_pos_ofsz[idx]);
		}
		app.kp_add_fuyuu_ofs_y[idx] = 0f;
	}

	/// <summary>
	/// The shrink on idx is lifted: its offset is dropped and the model put back on its spot, unless
	/// it floats. The caller restores the scale.
	/// </summary>
	private void btl_mini_pos_reset(GameLib app, int idx)
	{
		app.kp_add_mini_ofs_x[idx] = 0f;
		if ((app.btl_chr_flg2[idx] & 4) == 0)
		{
			btl_fuyuu_pos_reset(app, idx);
		}
	}

	/// <summary>
	/// Shrinks idx: flg2 bit 0x2000000 (one of the 0xC2000000 bits the cure clears) marks it, and the
	/// model eases to half its kept scale.
	/// </summary>
	private void btl_mini_dat_set(GameLib app, int idx)
	{
		app.btl_chr_flg2[idx] |= 0x2000000;
		btl_chr_scale_req_set(app, idx, (int)(app.btl_chr_scale_kp[idx, 0] * 50f), KEY_DIR_16, 10);
	}

	/// <summary>
	/// Normal-attack corrections btl_damage_get leaves out: an attacker holding a charge
	/// (btl_chr_charged_flg) hits half as hard again. At least 1 is returned.
	/// </summary>
	private int nor_atk_dam_chk_chk(GameLib app, int idx, int tag, int dam)
	{
		if (idx < app.btl_ply_max && app.btl_chr_charged_flg[idx] != 0)
		{
			dam += dam / 2;
		}
		return dam < 1 ? 1 : dam;
	}

	/// <summary>
	/// The follow-up hits of the allies renkei_set sent after tag: each one that joined against tag
	/// deals its own normal-attack damage 6 frames after the previous one, or shows a 0 on a miss.
	/// </summary>
	private void renkei_dam_set(GameLib app, int tag)
	{
		int dam;
		int wait = app.keep_atk_wait + 6;
		for (int i = 0; i < app.btl_ply_max; i++)
		{
			if (i == app.btl_act_que_tbl[0] || (app.btl_chr_flg2[i] & 0x80000) == 0 || app.renkei_atk_chr_idx[i] != tag)
			{
				continue;
			}
			dam = 0;
			if (app.renkei_atk_hit_flg[i] && app.btl_chr_hp[tag] > 0)
			{
				dam = btl_damage_get(app, i, tag, 0);
				if (dam < 1)
				{
					dam = 1;
				}
			}
			if (dam_draw_req_sub(app, tag, dam * -1, wait, 0) != 0)
			{
				skl_combo_num_add(app, i);
			}
			wait += 6;
		}
	}

	/// <summary>
	/// Charges the cannon once the gauge is open (scr_hensu[20] at 75 or more): the first empty pip
	/// in scr_hensu[1050..] gets level 1, or 2 for a kill (mode 1), and with every pip full the lowest
	/// one goes up a level, to 5. scr_hensu[1055] marks the cannon ready once all pips are filled.
	/// </summary>
	private void taihou_ply_charge(GameLib app, int idx, int mode)
	{
		int i;
		int low = -1;
		int max = get_taihou_charge_max(app);
		if (app.scr_hensu[20] < 75 || idx >= app.btl_ply_max || max == 0)
		{
			return;
		}
		for (i = 0; i < max; i++)
		{
			if (app.scr_hensu[1050 + i] == 0)
			{
				app.scr_hensu[1050 + i] = (short)(1 + mode);
				break;
			}
			if (app.scr_hensu[1050 + i] < 5 && (low == -1 || app.scr_hensu[1050 + i] < app.scr_hensu[1050 + low]))
			{
				low = i;
			}
		}
		if (i == max && low != -1)
		{
			app.scr_hensu[1050 + low]++;
		}
		if (app.scr_hensu[1050 + max - 1] != 0)
		{
			app.scr_hensu[1055] = 1;
		}
	}

	/// <summary>
	/// Counts one landed hit of a party member towards the combo (equipment effect 127 adds more),
	/// capped at 999 like the other combo counters.
	/// </summary>
	private void skl_combo_num_add(GameLib app, int idx)
	{
		if (idx >= app.btl_ply_max)
		{
			return;
		}
		app.skl_combo_num += 1 + soubi_kouka_chk(app, idx, 127);
		if (app.skl_combo_num > 999)
		{
			app.skl_combo_num = 999;
		}
		app.skl_combo_num_flg = true;
	}
}
