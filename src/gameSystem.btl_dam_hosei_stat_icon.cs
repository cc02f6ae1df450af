/*
 * Computes the final damage of one hit and draws the status icons beside a fighter in battle.
 * add_para_hosei_dam_get takes a base damage through a fixed chain of percentage and multiplier
 * steps. These steps draw on the attacker's and target's buff arrays, flag bits and stat bits, on
 * soubi_kouka_chk lookups and on skill_data_tbl columns of app.skillIdxSta. The chain then ends in
 * long_damage_counter_stop. It reads element numbers through get_chr_zoku and can bump
 * app.dam_req_num, so the order of calls across targets changes later results. btl_stat_ptn_draw
 * counts icons with st_icon_draw_num_get and draws ailment and parameter icons either together or
 * alternating on a 60-tick sysTim cycle.
 */
using UnityEngine;
using UnityEngine.UI;

public partial class gameSystem
{
	private const long	KEY_MANUVA = 100;	// a percentage: 200 combos add 40% at most
	/// <summary>
	/// Indexed by the character number scr_hensu[269 + target_idx] of a party target, so it needs
	/// one entry for every character number that slot can hold.
	/// </summary>
	private long[]	buturi_dam_bairitu					= {100};	// placeholder: character 0 takes 100% physical damage
	private long[]	mahou_dam_bairitu					= {100};	// placeholder: character 0 takes 100% magic damage
	private int[]	stat_down_flg_list					= new int[4];	// placeholder: the four lowered-parameter bits are unknown (0 shows none)
	/// <summary>
	/// Icon pattern for each parameter slot k; btl_stat_ptn_draw indexes it with k from 0 to 3, so
	/// it must hold four entries before any parameter icon is drawn.
	/// </summary>
	private int[]	stat_icon_list						= {};
	private int[]	stat_up_flg_list						= new int[4];	// placeholder: the four raised-parameter bits are unknown (0 shows none)
	/// <summary>
	/// Damage percentage for each charge level, read at taihou_charge_lv - 1. A level of 0 or one
	/// past the table's length is out of range, so the table needs an entry for every reachable
	/// level.
	/// </summary>
	private long[]	taihou_charge_hosei_tbl				= {};
    /// <summary>
    /// Mode 0 applies the physical steps (str, def), mode 1 the magic steps (mnd, mdef); any other
    /// mode skips both mode blocks but still runs the shared steps and the magic table at the end.
    /// Work is done in a long so chained multipliers such as ×8 and ×3 do not wrap an int before
    /// the result is narrowed.
    /// </summary>
    private int add_para_hosei_dam_get(GameLib app, int use_idx, int target_idx, int dam, int mode)
    {
        int i, l;
        long dam_buf = dam;
        long add_dam = 0;

        // With l fixed at 1 the loop body runs exactly once; it only groups the per-hit steps
        // ahead of the side-specific tables below.
        for (l = 1, i = 0; i < l; i++)
        {
            if (mode == 0)
            {
                if ((app.btl_chr_add_str[use_idx] + app.btl_chr_add_str2[use_idx]) != 0)
                {
                    // Positive buffs count the first array double: add_str 10 and add_str2 5 give
                    // +25%, so 200 becomes 200 + 200*25/100 = 250. A negative total is applied
                    // plain: -10 and 0 turn 200 into 180.
                    if ((app.btl_chr_add_str[use_idx] + app.btl_chr_add_str2[use_idx]) > 0)
                        dam_buf += (dam_buf * ((app.btl_chr_add_str[use_idx] << 1) + app.btl_chr_add_str2[use_idx]) / 100);
                    else
                        dam_buf += (dam_buf * (app.btl_chr_add_str[use_idx] + app.btl_chr_add_str2[use_idx]) / 100);
                }

                // Skills with 174 in column 8 honour only a lowered target defence. A negative
                // total is subtracted, so it raises damage: -20 turns 100 into 100 - (100*-20/100)
                // = 120. A positive defence is ignored here.
                if (skill_data_tbl[app.skillIdxSta][8] == 174)
                {
                    if (app.btl_chr_add_def[target_idx] + app.btl_chr_add_def2[target_idx] < 0)
                    {
                        dam_buf -= (dam_buf * (app.btl_chr_add_def[target_idx] + app.btl_chr_add_def2[target_idx]) / 100);
                    }
                }
                else if ((app.btl_chr_add_def[target_idx] + app.btl_chr_add_def2[target_idx]) != 0)
                    dam_buf -= (dam_buf * (app.btl_chr_add_def[target_idx] + app.btl_chr_add_def2[target_idx]) / 100);

                // Each step works on the already adjusted value, so percentages compound. Two 10%
                // cuts turn 100 into 90 and then 81, not 80. Effect 75 is checked on both fighters
                // and cuts damage, 113 on the target cuts it, and 66 on both fighters raises it.
                add_dam = soubi_kouka_chk(app, use_idx, 75);
                if (add_dam != 0) dam_buf -= (dam_buf * add_dam / 100);

                add_dam = soubi_kouka_chk(app, target_idx, 75);
                if (add_dam != 0) dam_buf -= (dam_buf * add_dam / 100);

                add_dam = soubi_kouka_chk(app, target_idx, 113);
                if (add_dam != 0) dam_buf -= (dam_buf * add_dam / 100);

                add_dam = soubi_kouka_chk(app, use_idx, 66);
                if (add_dam != 0) dam_buf += (dam_buf * add_dam / 100);

                add_dam = soubi_kouka_chk(app, target_idx, 66);
                if (add_dam != 0) dam_buf += (dam_buf * add_dam / 100);

                // Integer division by three: 100 becomes 33, and anything below 3 becomes 0.
                if ((app.btl_chr_flg3[target_idx] & USER_KEY_BUTTON_MAX) != 0)
                {
                    dam_buf /= 3;
                }

                // Commands 9 and 2 get extra scaling: skills 232-238 through the charge table and
                // the element level, and skills 108-172 through the attacker's element.
                if (app.btl_com_dat == 9 || app.btl_com_dat == 2)
                {
                    if ((app.skillIdxSta >= 232 && app.skillIdxSta <= 238))
                    {
                        // Requires taihou_charge_lv of at least 1; the table value is a plain
                        // percentage of the current damage, so 150 turns 100 into 150.
                        dam_buf = dam_buf * taihou_charge_hosei_tbl[app.taihou_charge_lv - 1] / 100;

                        // Element levels 2-5 add 20%, 50%, 200% and 300%: at level 4 a damage of
                        // 100 becomes 300, at level 5 it becomes 400. Any other level leaves it
                        // unchanged.
                        if (app.taihou_zoku_lv_tbl[0] == 2)
                            dam_buf += (dam_buf * 20) / 100;
                        else if (app.taihou_zoku_lv_tbl[0] == 3)
                            dam_buf += (dam_buf * 50) / 100;
                        else if (app.taihou_zoku_lv_tbl[0] == 4)
                            dam_buf += (dam_buf * 200) / 100;
                        else if (app.taihou_zoku_lv_tbl[0] == 5)
                            dam_buf += (dam_buf * 300) / 100;

                        // Every flag value from 1 to 5 cuts damage to 30% (100 becomes 30); 0 or
                        // any other value leaves it. Unlike the magic path, there is no doubling
                        // case for 6 here.
                        if (app.taihou_failed_flg == 1)
                            dam_buf = (dam_buf * 30) / 100;
                        else if (app.taihou_failed_flg == 2)
                            dam_buf = (dam_buf * 30) / 100;
                        else if (app.taihou_failed_flg == 3)
                            dam_buf = (dam_buf * 30) / 100;
                        else if (app.taihou_failed_flg == 4)
                            dam_buf = (dam_buf * 30) / 100;
                        else if (app.taihou_failed_flg == 5)
                            dam_buf = (dam_buf * 30) / 100;

                        // Effect 145 is queried with -1 instead of a fighter index.
                        add_dam = soubi_kouka_chk(app, -1, 145);
                        if (add_dam != 0) dam_buf += (dam_buf * add_dam / 100);
                    }
                    else if ((app.skillIdxSta >= 108 && app.skillIdxSta < 173))
                    {
                        // Element 0 adds 20%. For element 2 the index check comes first, so
                        // monster_dat_tbl is only read for enemies and never at a negative row; a
                        // set 0x1000 bit then adds a quarter (100 becomes 125).
                        if ((get_chr_zoku(app, use_idx, 0)) == 0)
                            dam_buf += (dam_buf * 20) / 100;
                        else if ((get_chr_zoku(app, use_idx, 0)) == 2)
                        {
                            if (target_idx >= app.btl_ply_max && (app.monster_dat_tbl[target_idx - app.btl_ply_max][KEY_DIR_7] & 0x1000) != 0)
                                dam_buf += dam_buf / 4;
                        }
                    }
                }
            }
            else if (mode == 1)
            {
                // Same rule as strength: with positive totals add_mnd counts double, and a
                // negative total is applied plain.
                if (((app.btl_chr_add_mnd[use_idx] + app.btl_chr_add_mnd2[use_idx])) != 0)
                {
                    if (((app.btl_chr_add_mnd[use_idx] + app.btl_chr_add_mnd2[use_idx])) > 0)
                        dam_buf += (dam_buf * ((app.btl_chr_add_mnd[use_idx] << 1) + app.btl_chr_add_mnd2[use_idx]) / 100);
                    else
                        dam_buf += (dam_buf * ((app.btl_chr_add_mnd[use_idx] + app.btl_chr_add_mnd2[use_idx])) / 100);
                }

                // Magic defence is asymmetric. A negative total doubles add_mdef, so -10 and 0
                // give -(-20)% and 100 becomes 120. A positive total cuts plainly, 10 and 0
                // turning 100 into 90. Skill 220 in column 8 applies only the negative case.
                if ((app.btl_chr_add_mdef[target_idx] + app.btl_chr_add_mdef2[target_idx]) != 0)
                {
                    if (skill_data_tbl[app.skillIdxSta][8] == 220)
                    {
                        if ((app.btl_chr_add_mdef[target_idx] + app.btl_chr_add_mdef2[target_idx]) < 0)
                        {
                            dam_buf -= ((dam_buf * ((app.btl_chr_add_mdef[target_idx] << 1) + app.btl_chr_add_mdef2[target_idx])) / 100);
                        }
                    }
                    else if ((app.btl_chr_add_mdef[target_idx] + app.btl_chr_add_mdef2[target_idx]) < 0)
                        dam_buf -= ((dam_buf * ((app.btl_chr_add_mdef[target_idx] << 1) + app.btl_chr_add_mdef2[target_idx])) / 100);
                    else
                        dam_buf -= (dam_buf * (app.btl_chr_add_mdef[target_idx] + app.btl_chr_add_mdef2[target_idx]) / 100);
                }

                // Command 3 skips every step in this block: the per-kind effect bonuses, the
                // KEY_DIR_9 bonus and the charge and element scaling.
                if (app.btl_com_dat != 3)
                {
                    // Column 1 of the skill picks one effect, 1 → 117, 2 → 118, 4 → 136, 8 → 137
                    // and KEY_DIR_2 → 138. Only the first matching branch runs, and other values
                    // add nothing.
                    if (skill_data_tbl[app.skillIdxSta][1] == 1)
                    {
                        add_dam = soubi_kouka_chk(app, use_idx, 117);
                        if (add_dam != 0) dam_buf += (dam_buf * add_dam / 100);
                    }
                    else if (skill_data_tbl[app.skillIdxSta][1] == 2)
                    {
                        add_dam = soubi_kouka_chk(app, use_idx, 118);
                        if (add_dam != 0) dam_buf += (dam_buf * add_dam / 100);
                    }
                    else if (skill_data_tbl[app.skillIdxSta][1] == 4)
                    {
                        add_dam = soubi_kouka_chk(app, use_idx, 136);
                        if (add_dam != 0) dam_buf += (dam_buf * add_dam / 100);
                    }
                    else  if (skill_data_tbl[app.skillIdxSta][1] == 8)
                    {
                        add_dam = soubi_kouka_chk(app, use_idx, 137);
                        if (add_dam != 0)
                            dam_buf += (dam_buf * add_dam / 100);
                    }
                    else  if (skill_data_tbl[app.skillIdxSta][1] == KEY_DIR_2)
                    {
                        add_dam = soubi_kouka_chk(app, use_idx, 138);
                        if (add_dam != 0)
                            dam_buf += (dam_buf * add_dam / 100);
                    }

                    // This effect is applied only outside bcombo_ply_flg turns.
                    if (!app.bcombo_ply_flg)
                    {
                        add_dam = soubi_kouka_chk(app, use_idx, KEY_DIR_9);
                        if (add_dam != 0)
                            dam_buf += (dam_buf * add_dam / 100);
                    }

                    if (app.btl_com_dat == 9 || app.btl_com_dat == 2)
                    {
                        if (app.skillIdxSta >= 232 && app.skillIdxSta <= 238)
                        {
                            dam_buf = dam_buf * taihou_charge_hosei_tbl[app.taihou_charge_lv - 1] / 100;

                            if (app.taihou_zoku_lv_tbl[0] == 2)
                                dam_buf += (dam_buf * 20) / 100;
                            else if (app.taihou_zoku_lv_tbl[0] == 3)
                                dam_buf += (dam_buf * 50) / 100;
                            else if (app.taihou_zoku_lv_tbl[0] == 4)
                                dam_buf += (dam_buf * 200) / 100;
                            else if (app.taihou_zoku_lv_tbl[0] == 5)
                                dam_buf += (dam_buf * 300) / 100;

                            // Same as the physical path, except that flag 6 doubles damage (100
                            // becomes 200).
                            if (app.taihou_failed_flg == 1)
                                dam_buf = (dam_buf * 30) / 100;
                            else if (app.taihou_failed_flg == 2)
                                dam_buf = (dam_buf * 30) / 100;
                            else if (app.taihou_failed_flg == 3)
                                dam_buf = (dam_buf * 30) / 100;
                            else if (app.taihou_failed_flg == 4)
                                dam_buf = (dam_buf * 30) / 100;
                            else if (app.taihou_failed_flg == 5)
                                dam_buf = (dam_buf * 30) / 100;
                            else if (app.taihou_failed_flg == 6)
                                dam_buf += dam_buf;

                            add_dam = soubi_kouka_chk(app, -1, 145);
                            if (add_dam != 0) dam_buf += (dam_buf * add_dam / 100);
                        }
                        else if ((app.skillIdxSta >= 108 && app.skillIdxSta < 173))
                        {
                            if ((get_chr_zoku(app, use_idx, 0)) == 0)
                                dam_buf += (dam_buf * 20) / 100;
                            else if ((get_chr_zoku(app, use_idx, 0)) == 2)
                            {
                                if (target_idx >= app.btl_ply_max && (app.monster_dat_tbl[target_idx - app.btl_ply_max][KEY_DIR_7] & 0x1000) != 0)
                                    dam_buf += dam_buf / 4;
                            }
                        }
                    }
                }

                // The target's effect 153 cut and the halving for flg3 bit 0x80000 apply to any
                // mode other than 0, after all the attacker-side magic bonuses.
                add_dam = soubi_kouka_chk(app, target_idx, 153);
                if (add_dam != 0) dam_buf -= (dam_buf * add_dam / 100);

                if ((app.btl_chr_flg3[target_idx] & 0x80000) != 0)
                {
                    dam_buf /= 2;
                }
            }

            // Applies only to party targets and only when both script values match; damage is then
            // doubled.
            if (target_idx < app.btl_ply_max && app.scr_flg[142] == 1 && (app.scr_hensu[KEY_DIR_4] * 3 + app.scr_hensu[KEY_DIR_5]) == 2)
                dam_buf *= 2;

            // Skills with 190 scale by the attacker's total agility over 200. Agility 100 with no
            // buffs halves damage, and 200 leaves it unchanged. Flag 0x20000000 adds 60% to
            // agility first, so 100 becomes 160 and damage ends at 80%.
            if (skill_data_tbl[app.skillIdxSta][8] == 190)
            {
                int agl_buf = app.btl_chr_agl[use_idx] + app.btl_chr_agl2[use_idx] +
                    (((app.btl_chr_agl[use_idx]) * (app.btl_chr_add_agl[use_idx] + app.btl_chr_add_agl2[use_idx])) / 100) +
                    hinshi_param_get(app, use_idx, app.btl_chr_agl[use_idx]);
                if ((app.btl_chr_flg[use_idx] & 0x20000000) != 0)
                {
                    agl_buf += ((agl_buf * 60) / 100);
                }
                dam_buf = dam_buf * agl_buf / 200;
            }

            // The else-if means the column-9 179 scaling runs only when the target lacks flg2 bit
            // 4. When the bit is set, only the 124 skills gain 50% (100 becomes 150).
            if ((app.btl_chr_flg2[target_idx] & 4) != 0)
            {
                if (skill_data_tbl[app.skillIdxSta][8] == 124 || skill_data_tbl[app.skillIdxSta][9] == 124)
                {
                    dam_buf += dam_buf * 5 / 10;
                }
            }
            else if (skill_data_tbl[app.skillIdxSta][9] == 179)
            {
                // The percentage comes from the skill's own table column, so 50 there halves
                // damage.
                dam_buf = dam_buf * skill_data_tbl[app.skillIdxSta][KEY_DIR_SC_UP] / 100;
            }

            // The attacker flag steps multiply together: +30%, ×3, ×2, ×3 and ×2. With all five
            // set, 100 becomes 130, 390, 780, 2340 and then 4680.
            if ((app.btl_chr_flg2[use_idx] & 2048) != 0)
            {
                dam_buf += dam_buf * 30 / 100;
            }

            if ((app.btl_chr_flg2[use_idx] & SYS_KEY_BUTTON_ON) != 0)
            {
                dam_buf += dam_buf * 2;
            }

            if ((app.btl_chr_flg3[use_idx] & 4096) != 0)
            {
                dam_buf += dam_buf;
            }

            if ((app.btl_chr_flg3[use_idx] & 8192) != 0)
            {
                dam_buf += dam_buf * 2;
            }

            // The same SYS_KEY_BUTTON_ON bit on the target adds half instead of tripling.
            if ((app.btl_chr_flg2[target_idx] & SYS_KEY_BUTTON_ON) != 0)
            {
                dam_buf += dam_buf / 2;
            }

            if ((app.btl_chr_flg3[use_idx] & 0x400000) != 0)
            {
                dam_buf += dam_buf;
            }

            // The attacker's KEY_DIR_23 effect counts only against a target with flg2 bit
            // 0x400000.
            if ((app.btl_chr_flg2[target_idx] & 0x400000) != 0)
            {
                add_dam = soubi_kouka_chk(app, use_idx, KEY_DIR_23);
                if (add_dam != 0)
                    dam_buf += (dam_buf * add_dam / 100);
            }

            // Stat bit 65536 takes priority over 0x100. The latter removes a quarter by shifting:
            // 100 becomes 75 and 3 stays 3.
            if ((app.btl_chr_stat[use_idx] & 65536) != 0)
            {
                dam_buf += dam_buf * 30 / 100;
            }
            else if ((app.btl_chr_stat[use_idx] & 0x100) != 0)
            {
                dam_buf -= dam_buf >> 2;
            }

            if ((app.btl_chr_stat[target_idx] & 65536) != 0)
            {
                dam_buf += dam_buf * 30 / 100;
            }

            // Only hits across sides, party on enemy or enemy on party, are doubled by a nonzero
            // btl_chr_vector on the target. Same-side hits skip this.
            if (target_idx < app.btl_ply_max && use_idx >= app.btl_ply_max ||
                target_idx >= app.btl_ply_max && use_idx < app.btl_ply_max)
            {
                if (app.btl_chr_vector[target_idx] != 0)
                {
                    dam_buf <<= 1;
                }
            }

            if (app.nakama_kougeki_flg)
            {
                dam_buf >>= 1;
            }

            // Integer division drops the remainder: 57 combos give 57/5 = 11, so 100 becomes 111.
            if (app.skl_combo_num > 0)
            {
                int kazu_b = app.skl_combo_num;
                if (kazu_b >= 200) kazu_b = 200;
                dam_buf += dam_buf * (kazu_b / 5) / KEY_MANUVA;
            }

            if (app.btl_com_dat == 9 || app.btl_com_dat == 2)
            {
                // Halves skills with 160 in column 9 only while btl_esc_flg is false.
                if (skill_data_tbl[app.skillIdxSta][9] == 160 && !app.btl_esc_flg)
                {
                    dam_buf >>= 1;
                }
            }

            if (skill_data_tbl[app.skillIdxSta][8] == 189 || skill_data_tbl[app.skillIdxSta][9] == 189)
            {
                // Any nonzero btl_chr_pos on the target halves damage from 189 skills.
                if (app.btl_chr_pos[target_idx] != 0)
                {
                    dam_buf >>= 1;
                }
            }

            if ((app.btl_chr_flg[use_idx] & 0x800000) != 0)
            {
                dam_buf += dam_buf;
            }

            // int.MinValue tests the sign bit. On the attacker it multiplies by 8, or else
            // 0x2000000 halves. On the target the same two bits act the other way round, halving
            // or doubling, and each pair is exclusive.
            if ((app.btl_chr_flg2[use_idx] & int.MinValue) != 0)
            {
                dam_buf *= 8L;
            }
            else if ((app.btl_chr_flg2[use_idx] & 0x2000000) != 0)
            {
                dam_buf /= 2L;
            }

            if ((app.btl_chr_flg2[target_idx] & int.MinValue) != 0)
            {
                dam_buf /= 2L;
            }
            else if ((app.btl_chr_flg2[target_idx] & 0x2000000) != 0)
            {
                dam_buf *= 2L;
            }

            if (app.sensei_flg)
            {
                add_dam = soubi_kouka_chk(app, use_idx, KEY_DIR_6);
                if (add_dam != 0)
                    dam_buf += (dam_buf * add_dam / 100);
            }

            if (app.btl_up_damage[use_idx] != 0)
            {
                dam_buf += dam_buf * app.btl_up_damage[use_idx] / 100;
            }

            // Only whether effect 80 is present matters, not its value. Each combo adds 1%, capped
            // at 400: 150 combos turn 100 into 250, and 500 combos turn it into 500.
            if (soubi_kouka_chk(app, use_idx, 80) != 0)
            {
                int kazu_c = app.skl_combo_num;
                if (kazu_c > 400) kazu_c = 400;
                dam_buf += dam_buf * kazu_c / 100;
            }

            add_dam = soubi_kouka_chk(app, use_idx, KEY_DIR_7);
            if (add_dam != 0)
                dam_buf += (dam_buf * add_dam / 100);

            add_dam = soubi_kouka_chk(app, target_idx, 115);
            if (add_dam != 0)
                dam_buf -= (dam_buf * add_dam / 100);

            if (app.btl_com_dat == 9)
            {
                add_dam = soubi_kouka_chk(app, use_idx, KEY_DIR_14);
                if (add_dam != 0)
                    dam_buf += (dam_buf * add_dam / 100);
            }

            // Command 9 takes both the KEY_DIR_14 and the KEY_DIR_SC_DN bonus. A bcombo turn takes
            // the latter, then loses a sixth: 120 becomes 100.
            if (app.btl_com_dat == 9 || app.bcombo_ply_flg)
            {
                add_dam = soubi_kouka_chk(app, use_idx, KEY_DIR_SC_DN);
                if (add_dam != 0)
                    dam_buf += (dam_buf * add_dam / 100);
            }

            if (app.bcombo_ply_flg)
            {
                dam_buf -= dam_buf / 6L;
            }
        }

        // Side-specific scaling after the loop. Party targets use the physical table for their
        // character number. For enemies the monster bit 0x2000 halves and wins over
        // USER_KEY_BUTTON_MAX, which pins damage to 1 whatever came before.
        if (mode == 0)
        {
            if (target_idx < app.btl_ply_max)
            {
                dam_buf = dam_buf * buturi_dam_bairitu[app.scr_hensu[269 + target_idx]] / 100;
            }
            else if ((app.monster_dat_tbl[target_idx - app.btl_ply_max][KEY_DIR_7] & 0x2000) != 0)
            {
                dam_buf /= 2L;
            }
            else if ((app.monster_dat_tbl[target_idx - app.btl_ply_max][KEY_DIR_7] & USER_KEY_BUTTON_MAX) != 0)
            {
                dam_buf = 1;
            }
        }
        else
        {
            // Enemies get no table scaling on the magic path.
            if (target_idx < app.btl_ply_max)
            {
                dam_buf = dam_buf * mahou_dam_bairitu[app.scr_hensu[269 + target_idx]] / 100;
            }
        }

        // Multi-hit handling through app.dam_req_num, a counter kept on app across calls. This
        // method bumps it but never resets it, so each call for such a skill changes the next
        // call's result.
        if (skill_data_tbl[app.skillIdxSta][8] == 187 || skill_data_tbl[app.skillIdxSta][9] == 187)
        {
            if (skill_data_tbl[app.skillIdxSta][3] == 13 ||
                skill_data_tbl[app.skillIdxSta][3] == 15 ||
                skill_data_tbl[app.skillIdxSta][3] == 11 ||
                skill_data_tbl[app.skillIdxSta][3] == 6 ||
                skill_data_tbl[app.skillIdxSta][3] == 8 ||
                skill_data_tbl[app.skillIdxSta][2] == 2 ||
                skill_data_tbl[app.skillIdxSta][2] == 1)
            {
                if (skill_data_tbl[app.skillIdxSta][9] == 226)
                {
                    // Adds half the damage for each count past the first: with dam_req_num 3, 100
                    // becomes 100 + 50*2 = 200. At 0 the factor is -1 and 100 drops to 50. The
                    // counter is not advanced on this branch.
                    dam_buf += (dam_buf >> 1) * (app.dam_req_num - 1);
                }
                else
                {
                    // A 5% cut per count already taken: counts 0, 1 and 2 give 100, 95 and 90, and
                    // count 20 gives 0.
                    dam_buf -= dam_buf * (app.dam_req_num * 5) / 100;
                    // For 197 skills, and for column-2 skills with a nonzero column 3, the count
                    // advances only on hits against dam_req_idx. Every other matching skill
                    // advances it on every call.
                    if (skill_data_tbl[app.skillIdxSta][9] == 197 ||
                        ((skill_data_tbl[app.skillIdxSta][2] == 2 ||
                          skill_data_tbl[app.skillIdxSta][2] == 1) &&
                          skill_data_tbl[app.skillIdxSta][3] != 0))
                    {
                        if (app.dam_req_idx == target_idx)
                        {
                            app.dam_req_num++;
                        }
                    }
                    else
                    {
                        app.dam_req_num++;
                    }
                }
            }
        }

        // The adjusted long goes through long_damage_counter_stop before it is narrowed to the int
        // return value.
        dam_buf = long_damage_counter_stop(app, dam_buf);

        dam = (int)dam_buf;
        return dam;
    }

    // How many icons btl_stat_ptn_draw draws for stat: mode 0 the raised or lowered parameters
    // (stat_up_flg_list / stat_down_flg_list), mode 1 the ailments (stat_darw_list).
    private int st_icon_draw_num_get(GameLib app, int stat, int mode)
    {
        int i, cnt = 0;
        if (mode == 0)
        {
            for (i = 0; i < 4; i++)
            {
                // A slot counts once if either its raised or its lowered bit is set, so mode 0
                // yields at most 4. Any mode other than 0 counts the ailment list instead.
                if ((stat & (stat_up_flg_list[i] | stat_down_flg_list[i])) != 0)
                    cnt++;
            }
        }
        else
        {
            for (i = 0; i < stat_darw_list.Length; i++)
            {
                if ((stat & stat_darw_list[i]) != 0)
                    cnt++;
            }
        }
        return cnt;
    }

    /// <summary>
    /// Draws fighter idx's icons around x, y. Ailment icons fill a grid four wide, and parameter
    /// icons are drawn as an icon plus an up or down mark. When both groups fit (sel_flg), they are
    /// drawn together. Otherwise ticks 0-29 of each 60 show ailments and ticks 30-59 show
    /// parameters, and a fighter with only one group shows it all the time.
    /// </summary>
    private void btl_stat_ptn_draw(GameLib app, int idx, int x, int y, int stat)
    {
        int j, k;
        int up, al_hosei;
        int i_num;
        bool sel_flg = false;

        i_num = 0;
        int icon_up_st_buf = st_icon_draw_num_get(app, stat, 0);
        int icon_chouhuku_st_buf = st_icon_draw_num_get(app, stat, 1);

        // 0x28000000 equals 671088640, the flag that forces slot 0 to draw in the parameter loop,
        // so the count here matches that extra icon.
        if ((app.btl_chr_flg[idx] & 0x28000000) != 0)
            icon_up_st_buf++;

        // Each test mirrors one drawing block below and adds one icon. Groups drawn through
        // else-if, 0x14000 and 32896 (0x8080), count once even when several of their bits are set.
        if ((app.btl_chr_flg[idx] & 0x2000) != 0 || (app.btl_chr_flg2[idx] & 0x14000) != 0 || ((app.btl_chr_flg3[idx] & 0x8000) != 0))
            icon_chouhuku_st_buf++;
        if ((app.btl_chr_flg2[idx] & 32896) != 0)
            icon_chouhuku_st_buf++;
        if ((app.btl_chr_flg2[idx] & 8) != 0)
            icon_chouhuku_st_buf++;
        if ((app.btl_chr_flg2[idx] & KEY_DIR_2) != 0)
            icon_chouhuku_st_buf++;
        if ((app.btl_chr_flg3[idx] & 0x4000000) != 0)
            icon_chouhuku_st_buf++;
        if ((app.btl_chr_flg3[idx] & 0x8000000) != 0)
            icon_chouhuku_st_buf++;
        if ((app.btl_chr_flg[idx] & 0x2000000) != 0 || (app.btl_chr_flg3[idx] & KEY_DIR_6) != 0)
            icon_chouhuku_st_buf++;
        if ((app.btl_chr_flg3[idx] & 0x400) != 0)
            icon_chouhuku_st_buf++;
        if ((app.btl_chr_flg3[idx] & 2048) != 0)
            icon_chouhuku_st_buf++;
        if ((app.btl_chr_flg3[idx] & 58720256) != 0)
            icon_chouhuku_st_buf++;
        // Flag 0x4000000 draws icon 111 with a number, counted as two slots; it also keeps sel_flg
        // false, so the groups alternate.
        if ((app.btl_chr_flg[idx] & 0x4000000) != 0)
        {
            icon_chouhuku_st_buf++;
            icon_chouhuku_st_buf++;
        }
        else if (icon_up_st_buf <= 2 && icon_chouhuku_st_buf <= 4)
        {
            sel_flg = true;
        }

        // Ailment icons still to place, reduced by 4 each time a row of four fills. For enemies, a
        // row with fewer than 4 left moves left by icon_kazu_dam * KEY_DIR_SC_DN instead of
        // kankaku.
        int icon_kazu_dam = icon_chouhuku_st_buf;

        // kankaku is the left offset, 1 for the party and KEY_DIR_ANA_ALL3 for enemies. kankaku_2
        // is the column step, KEY_DIR_8 on both sides.
        int kankaku = 1;
        int kankaku_2 = KEY_DIR_8;
        if (idx >= app.btl_ply_max)
        {
            kankaku_2 = KEY_DIR_8;
            kankaku = KEY_DIR_ANA_ALL3;
        }

        // Ailments draw in the first half of the cycle, when sel_flg is set, or when no parameter
        // icons exist. Position comes from i_num: column i_num%4 and rows 25 apart. For example,
        // i_num 5 lands at column 1, y + 24.
        if (app.sysTim % 60 < 30 || sel_flg || (icon_up_st_buf == 0 && icon_chouhuku_st_buf != 0))
        {
            i_num = 0;
            for (j = 0; j < stat_darw_list.Length; j++)
            {
                if ((stat & stat_darw_list[j]) != 0)
                {
                    if (icon_kazu_dam < 4 && idx >= app.btl_ply_max)
                    {
                        draw_ptn_sub(app, stat_darw_icon_tbl[j], x + 6 - icon_kazu_dam * KEY_DIR_SC_DN + i_num % 4 * kankaku_2,
                            y - 1 + i_num / 4 * 25, 68, 68, 0);
                    }
                    else
                    {
                        draw_ptn_sub(app, stat_darw_icon_tbl[j], x + 6 - kankaku + i_num % 4 * kankaku_2, y - 1 + i_num / 4 * 25, 68, 68, 0);
                    }
                    i_num++;
                    if ((i_num % 4) == 0)
                    {
                        icon_kazu_dam -= 4;
                    }
                }
            }
        }

        // Counts parameter icons drawn later, giving each one its cell in the two-wide (party) or
        // one-wide (enemy) layout.
        int count_icon = 0;
        // The flag-driven icons continue i_num from the table-driven ones, so they fill the same
        // grid after them.
        if (app.sysTim % 60 < 30 || sel_flg || (icon_up_st_buf == 0 && icon_chouhuku_st_buf != 0))
        {
            // Else-if makes 113 and 114 exclusive, matching the single count at the top.
            if ((app.btl_chr_flg[idx] & 0x2000) != 0 || (app.btl_chr_flg2[idx] & 65536) != 0 || (app.btl_chr_flg3[idx] & 0x8000) != 0)
            {
                if (icon_kazu_dam < 4 && idx >= app.btl_ply_max)
                {
                    draw_ptn_sub(app, 113, x + 6 - icon_kazu_dam * KEY_DIR_SC_DN + i_num % 4 * kankaku_2, y - 1 + i_num / 4 * 25, 68, 68, 0);
                }
                else
                {
                    draw_ptn_sub(app, 113, x + 6 - kankaku + i_num % 4 * kankaku_2, y - 1 + i_num / 4 * 25, 68, 68, 0);
                }
                i_num++;
                if ((i_num % 4) == 0)
                {
                    icon_kazu_dam -= 4;
                }
            }
            else if ((app.btl_chr_flg2[idx] & 0x4000) != 0)
            {
                if (icon_kazu_dam < 4 && idx >= app.btl_ply_max)
                {
                    draw_ptn_sub(app, 114, x + 6 - icon_kazu_dam * KEY_DIR_SC_DN + i_num % 4 * kankaku_2, y - 1 + i_num / 4 * 25, 68, 68, 0);
                }
                else
                {
                    draw_ptn_sub(app, 114, x + 6 - kankaku + i_num % 4 * kankaku_2, y - 1 + i_num / 4 * 25, 68, 68, 0);
                }
                i_num++;
                if ((i_num % 4) == 0)
                {
                    icon_kazu_dam -= 4;
                }
            }

            // Likewise 115 and 116 are exclusive here, while the flg3 blocks below can draw the
            // same patterns again.
            if ((app.btl_chr_flg2[idx] & 0x80) != 0)
            {
                if (icon_kazu_dam < 4 && idx >= app.btl_ply_max)
                {
                    draw_ptn_sub(app, 115, x + 6 - icon_kazu_dam * KEY_DIR_SC_DN + i_num % 4 * kankaku_2, y - 1 + i_num / 4 * 25, 68, 68, 0);
                }
                else
                {
                    draw_ptn_sub(app, 115, x + 6 - kankaku + i_num % 4 * kankaku_2, y - 1 + i_num / 4 * 25, 68, 68, 0);
                }
                i_num++;
                if ((i_num % 4) == 0)
                {
                    icon_kazu_dam -= 4;
                }
            }
            else if ((app.btl_chr_flg2[idx] & 0x8000) != 0)
            {
                if (icon_kazu_dam < 4 && idx >= app.btl_ply_max)
                {
                    draw_ptn_sub(app, 116, x + 6 - icon_kazu_dam * KEY_DIR_SC_DN + i_num % 4 * kankaku_2, y - 1 + i_num / 4 * 25, 68, 68, 0);
                }
                else
                {
                    draw_ptn_sub(app, 116, x + 6 - kankaku + i_num % 4 * kankaku_2, y - 1 + i_num / 4 * 25, 68, 68, 0);
                }
                i_num++;
                if ((i_num % 4) == 0)
                {
                    icon_kazu_dam -= 4;
                }
            }

            if ((app.btl_chr_flg2[idx] & 8) != 0)
            {
                if (icon_kazu_dam < 4 && idx >= app.btl_ply_max)
                {
                    draw_ptn_sub(app, 108, x + 6 - icon_kazu_dam * KEY_DIR_SC_DN + i_num % 4 * kankaku_2, y - 1 + i_num / 4 * 25, 68, 68, 0);
                }
                else
                {
                    draw_ptn_sub(app, 108, x + 6 - kankaku + i_num % 4 * kankaku_2, y - 1 + i_num / 4 * 25, 68, 68, 0);
                }
                i_num++;
                if ((i_num % 4) == 0)
                {
                    icon_kazu_dam -= 4;
                }
            }
            if ((app.btl_chr_flg2[idx] & KEY_DIR_2) != 0)
            {
                if (icon_kazu_dam < 4 && idx >= app.btl_ply_max)
                {
                    draw_ptn_sub(app, 109, x + 6 - icon_kazu_dam * KEY_DIR_SC_DN + i_num % 4 * kankaku_2, y - 1 + i_num / 4 * 25, 68, 68, 0);
                }
                else
                {
                    draw_ptn_sub(app, 109, x + 6 - kankaku + i_num % 4 * kankaku_2, y - 1 + i_num / 4 * 25, 68, 68, 0);
                }
                i_num++;
                if ((i_num % 4) == 0)
                {
                    icon_kazu_dam -= 4;
                }
            }

            if ((app.btl_chr_flg3[idx] & 0x4000000) != 0)
            {
                if (icon_kazu_dam < 4 && idx >= app.btl_ply_max)
                {
                    draw_ptn_sub(app, 115, x + 6 - icon_kazu_dam * KEY_DIR_SC_DN + i_num % 4 * kankaku_2, y - 1 + i_num / 4 * 25, 68, 68, 0);
                }
                else
                {
                    draw_ptn_sub(app, 115, x + 6 - kankaku + i_num % 4 * kankaku_2, y - 1 + i_num / 4 * 25, 68, 68, 0);
                }
                i_num++;
                if ((i_num % 4) == 0)
                {
                    icon_kazu_dam -= 4;
                }
            }
            if ((app.btl_chr_flg3[idx] & 0x8000000) != 0)
            {
                if (icon_kazu_dam < 4 && idx >= app.btl_ply_max)
                {
                    draw_ptn_sub(app, 116, x + 6 - icon_kazu_dam * KEY_DIR_SC_DN + i_num % 4 * kankaku_2, y - 1 + i_num / 4 * 25, 68, 68, 0);
                }
                else
                {
                    draw_ptn_sub(app, 116, x + 6 - kankaku + i_num % 4 * kankaku_2, y - 1 + i_num / 4 * 25, 68, 68, 0);
                }
                i_num++;
                if ((i_num % 4) == 0)
                {
                    icon_kazu_dam -= 4;
                }
            }

            if ((app.btl_chr_flg[idx] & 0x2000000) != 0 || (app.btl_chr_flg3[idx] & KEY_DIR_6) != 0)
            {
                if (icon_kazu_dam < 4 && idx >= app.btl_ply_max)
                {
                    draw_ptn_sub(app, 112, x + 6 - icon_kazu_dam * KEY_DIR_SC_DN + i_num % 4 * kankaku_2, y - 1 + i_num / 4 * 25, 68, 68, 0);
                }
                else
                {
                    draw_ptn_sub(app, 112, x + 6 - kankaku + i_num % 4 * kankaku_2, y - 1 + i_num / 4 * 25, 68, 68, 0);
                }
                i_num++;
                if ((i_num % 4) == 0)
                {
                    icon_kazu_dam -= 4;
                }
            }

            if ((app.btl_chr_flg3[idx] & 0x400) != 0)
            {
                if (icon_kazu_dam < 4 && idx >= app.btl_ply_max)
                {
                    draw_ptn_sub(app, 98, x + 6 - icon_kazu_dam * KEY_DIR_SC_DN + i_num % 4 * kankaku_2, y - 1 + i_num / 4 * 25, 68, 68, 0);
                }
                else
                {
                    draw_ptn_sub(app, 98, x + 6 - kankaku + i_num % 4 * kankaku_2, y - 1 + i_num / 4 * 25, 68, 68, 0);
                }
                i_num++;
                if ((i_num % 4) == 0)
                {
                    icon_kazu_dam -= 4;
                }
            }
            if ((app.btl_chr_flg3[idx] & 2048) != 0)
            {
                if (icon_kazu_dam < 4 && idx >= app.btl_ply_max)
                {
                    draw_ptn_sub(app, 99, x + 6 - icon_kazu_dam * KEY_DIR_SC_DN + i_num % 4 * kankaku_2, y - 1 + i_num / 4 * 25, 68, 68, 0);
                }
                else
                {
                    draw_ptn_sub(app, 99, x + 6 - kankaku + i_num % 4 * kankaku_2, y - 1 + i_num / 4 * 25, 68, 68, 0);
                }
                i_num++;
                if ((i_num % 4) == 0)
                {
                    icon_kazu_dam -= 4;
                }
            }
            if ((app.btl_chr_flg3[idx] & 58720256) != 0)
            {
                if (icon_kazu_dam < 4 && idx >= app.btl_ply_max)
                {
                    draw_ptn_sub(app, 110, x + 6 - icon_kazu_dam * KEY_DIR_SC_DN + i_num % 4 * kankaku_2, y - 1 + i_num / 4 * 25, 68, 68, 0);
                }
                else
                {
                    draw_ptn_sub(app, 110, x + 6 - kankaku + i_num % 4 * kankaku_2, y - 1 + i_num / 4 * 25, 68, 68, 0);
                }
                i_num++;
                if ((i_num % 4) == 0)
                {
                    icon_kazu_dam -= 4;
                }
            }

            // Icon 111 is followed by the number btl_stat_chk_max_cnt minus btl_chr_stat_counter
            // at slot KEY_DIR_2. When it would start in the last column (i_num%4 of 3), kankaku
            // grows by one column step and y_c drops it by kankaku_2 + 2.
            if ((app.btl_chr_flg[idx] & 0x4000000) != 0)
            {
                int y_c = 0;
                if ((i_num % 4) > 2)
                {
                    kankaku += ((i_num % 4) - 2) * kankaku_2;
                    y_c = kankaku_2 + 2;
                }

                // Party members draw it at a fixed offset from x, not at a grid cell. Enemies use
                // the short-row offset only when no y_c shift applies.
                if (idx < app.btl_ply_max)
                {
                    draw_ptn_sub(app, 111, x + 6 + 100 - KEY_DIR_11 - KEY_DIR_13 - 4, y - 1 + i_num / 4 * 25 + y_c, 68, 68, 0);
                    draw_kazu_img_sub(app, app.btl_stat_chk_max_cnt[idx][KEY_DIR_2] - app.btl_chr_stat_counter[idx][KEY_DIR_2], 1, x + 100 - KEY_DIR_13 - 4,
                        y - 1 + i_num / 4 * 25 + y_c + 3, KEY_DIR_ANA_ALL, KEY_DIR_ANA_ALL, 0, 1, KEY_DIR_2);
                }
                else if (icon_kazu_dam < 4 && idx >= app.btl_ply_max && y_c == 0)
                {
                    draw_ptn_sub(app, 111, x + 6 - icon_kazu_dam * KEY_DIR_SC_DN + i_num % 4 * kankaku_2 - 4, y - 1 + i_num / 4 * 25, 68, 68, 0);
                    draw_kazu_img_sub(app, app.btl_stat_chk_max_cnt[idx][KEY_DIR_2] - app.btl_chr_stat_counter[idx][KEY_DIR_2], 1, x - icon_kazu_dam * KEY_DIR_SC_DN + i_num % 4 * kankaku_2 + KEY_DIR_11 - 4,
                        y - 1 + i_num / 4 * 25 + 3, KEY_DIR_ANA_ALL, KEY_DIR_ANA_ALL, 0, 1, KEY_DIR_2);
                }
                else
                {
                    draw_ptn_sub(app, 111, x + 6 - kankaku + i_num % 4 * kankaku_2 - 4, y - 1 + i_num / 4 * 25 + y_c, 68, 68, 0);
                    draw_kazu_img_sub(app, app.btl_stat_chk_max_cnt[idx][KEY_DIR_2] - app.btl_chr_stat_counter[idx][KEY_DIR_2], 1, x - kankaku + i_num % 4 * kankaku_2 + KEY_DIR_11 - 4,
                        y - 1 + i_num / 4 * 25 + y_c + 3, KEY_DIR_ANA_ALL, KEY_DIR_ANA_ALL, 0, 1, KEY_DIR_2);
                }
            }
        }

        // Parameters are skipped in the first half of the cycle unless sel_flg is set or no
        // ailment icons exist, which makes the two groups alternate.
        if (!(app.sysTim % 60 >= 30 || sel_flg || (icon_up_st_buf != 0 && icon_chouhuku_st_buf == 0)))
        {
            return;
        }

        // Enemies shift left by 28 and pass 100 instead of 85 in the two arguments that the
        // ailment icons fill with 68, 68.
        al_hosei = 0;
        int y_pos = 85;
        if (idx >= app.btl_ply_max)
        {
            al_hosei = -28;
            y_pos = 100;
        }

        int hos1, xx, yy;
        up = 0;
        // When both groups show at once, the parameter icons move down 25, the height of one
        // ailment row.
        if (sel_flg && icon_chouhuku_st_buf != 0)
            up = 25;

        for (k = 0; k < 4; k++)
        {
            // The lowered bit wins: with both bits set, mark 216 is drawn, and with only the
            // raised bit (or the forced slot 0), 215.
            if ((stat & (stat_up_flg_list[k] | stat_down_flg_list[k])) != 0 || (!((app.btl_chr_flg[idx] & 671088640) == 0) && k == 0))
            {
                hos1 = 215;
                if ((stat & stat_down_flg_list[k]) != 0)
                {
                    hos1 = 216;
                }

                // Party icons sit two per row, KEY_DIR_ANA_ALL apart, with rows KEY_DIR_6 apart;
                // count_icon 3 lands at x + KEY_DIR_ANA_ALL, y + KEY_DIR_6. Enemies stack in one
                // column KEY_DIR_7 apart.
                xx = x + count_icon % 2 * KEY_DIR_ANA_ALL;
                yy = y + (count_icon / 2) * KEY_DIR_6;
                if (idx >= app.btl_ply_max)
                {
                    xx = x;
                    yy = y + count_icon * KEY_DIR_7;
                }

                draw_ptn_sub(app, stat_icon_list[k], xx + 6 + al_hosei, yy + up, y_pos, y_pos, 0);

                if (idx < app.btl_ply_max)
                    draw_ptn_sub(app, hos1, xx + 6 + al_hosei + 17, yy + up, y_pos, y_pos, 0);
                else
                {
                    draw_ptn_sub(app, hos1, xx + 6 + al_hosei + KEY_DIR_22 - KEY_DIR_1, yy + up, y_pos, y_pos, 0);
                }
                count_icon++;
            }
        }
    }

    // Element of fighter idx: for a party member its element number mode (0-3) of
    // scr_hensu[864 + chr * 4], -1 where none is set, for an enemy btl_mst_zoku.
    private int get_chr_zoku(GameLib app, int idx, int mode)
    {
        // Enemies ignore mode and read btl_mst_zoku at idx - btl_ply_max.
        if (idx >= app.btl_ply_max)
            return app.btl_mst_zoku[idx - app.btl_ply_max];
        // Each character owns four consecutive slots from 864: character 2 in mode 1 reads 864 + 8
        // + 1 = 873.
        return app.scr_hensu[864 + app.scr_hensu[269 + idx] * 4 + mode];
    }
}
