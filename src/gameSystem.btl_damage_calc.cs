/*
 * Keeps the battle turn order and works out each attack's hit, critical and damage values for
 * fighters identified by index, with indices below btl_ply_max read as party members and the rest
 * as rows of monster_dat_tbl. btl_que_tbl_set fills btl_act_que_tbl by agility through
 * que_tbl_fset, and btl_que_chr_del and btl_que_chr_pos_set later remove or move a fighter in that
 * queue. For an attack, atk_hit_chk rolls miss and critical into shared fields on app
 * (attack_hit_flg, bit 256 of other_flg) and may call renkei_set for ally follow-ups, and
 * btl_damage_get then reads those fields. All state lives on the GameLib instance, so the hit
 * check must run before the damage is computed.
 */
using UnityEngine;

public partial class gameSystem
{
    /// <summary>
    /// Removes fighter idx from both queues by shifting every later live entry one slot left, where
    /// the live length is btl_chr_max - btl_chr_death. The last live slot keeps its old value.
    /// Example: [3,1,4,0] with live length 4, deleting 1 gives [3,4,0,0].
    /// </summary>
    private void btl_que_chr_del(gameSystem.GameLib app, int idx)
    {
        // An absent idx gives position 12, so the loop starts at 13 and moves nothing while the
        // live length is at most 12.
        int num = this.que_tbl_pos_get(app, idx);
        for (num++; num < app.btl_chr_max - app.btl_chr_death; num++)
        {
            app.btl_act_que_tbl[num - 1] = app.btl_act_que_tbl[num];
        }
        num = this.que_tbl_pos_get2(app, idx);
        for (num++; num < app.btl_chr_max - app.btl_chr_death; num++)
        {
            app.btl_act_que_tbl_back[num - 1] = app.btl_act_que_tbl_back[num];
        }
    }

    /// <summary>
    /// Linear scan of the 12 queue slots; returns 12 when idx is not present, which callers treat
    /// as "not queued".
    /// </summary>
    private int que_tbl_pos_get(gameSystem.GameLib app, int idx)
    {
        int i;
        for (i = 0; i < 12; i++)
        {
            if (app.btl_act_que_tbl[i] == idx)
                break;
        }
        return i;
    }

    /// <summary>
    /// Same scan as que_tbl_pos_get, but over btl_act_que_tbl_back.
    /// </summary>
    private int que_tbl_pos_get2(gameSystem.GameLib app, int idx)
    {
        int i;
        for (i = 0; i < 12; i++)
        {
            if (app.btl_act_que_tbl_back[i] == idx)
                break;
        }
        return i;
    }

    /// <summary>
    /// Moves fighter idx to queue slot set_idx: it is deleted, then entries from the last live slot
    /// down to set_idx are shifted right, and idx is written into the freed slot. Example:
    /// [A,B,C,D] moving D to slot 1: deletion gives [A,B,C,C], the shifts give [A,B,B,C], and the
    /// write gives [A,D,B,C].
    /// </summary>
    private void btl_que_chr_pos_set(gameSystem.GameLib app, int idx, int set_idx)
    {
        int i;
        // Only negative HP skips the move; a fighter at exactly 0 HP is still moved.
        if (app.btl_chr_hp[idx] < 0)
            return;
        if (que_tbl_pos_get(app, idx) >= 12)
            return;
        btl_que_chr_del(app, idx);
        for (i = app.btl_chr_max - app.btl_chr_death - 1; i >= 0; i--)
        {
            if (i <= set_idx)
            {
                app.btl_act_que_tbl[i] = (short)idx;
                break;
            }
            if (i > 0)
                app.btl_act_que_tbl[i] = app.btl_act_que_tbl[i - 1];
        }

        // While btl_tut_flg is set, every queue timer is zeroed after the move.
        if (app.btl_tut_flg != 0)
        {
            for (i = 0; i < 12; i++)
            {
                app.btl_act_que_time_cnt[i] = 0;
            }
        }
    }

    /// <summary>
    /// -1 in btl_que_chr_pos_ini means no placement request for that slot.
    /// </summary>
    private void btl_que_chr_pos_ini_init(gameSystem.GameLib app)
    {
        int i;
        for (i = 0; i < 12; i++)
        {
            app.btl_que_chr_pos_ini[i] = -1;
        }
    }

    /// <summary>
    /// Applies placement requests in ascending slot order, each entry naming the fighter to put in
    /// that slot. Later requests insert below earlier ones, so requests for slots 0 and 1 end with
    /// those two fighters at the head in that order.
    /// </summary>
    private void btl_que_chr_pos_ini_chk(gameSystem.GameLib app)
    {
        int i;
        for (i = 0; i < 12; i++)
        {
            if (app.btl_que_chr_pos_ini[i] != -1)
            {
                btl_que_chr_pos_set(app, app.btl_que_chr_pos_ini[i], i);
            }
        }
    }

    /// <summary>
    /// Resets fighter idx's combat state: flag words cleared except masked bits, all bonuses
    /// zeroed, base stats restored from their _keep copies, full opacity, and all 45 status
    /// counters zeroed.
    /// </summary>
    private void btl_chr_clear(gameSystem.GameLib app, int idx)
    {
        int i;
        app.btl_chr_flg[idx] = 0;
        // Only the bits set in these masks survive in the second and third flag words; all others
        // are cleared.
        app.btl_chr_flg2[idx] = (int)((uint)app.btl_chr_flg2[idx] & 0xD400400);
        app.btl_chr_flg3[idx] = (int)((uint)app.btl_chr_flg3[idx] & 0x10000);
        app.btl_chr_stat[idx] = 0;

        app.btl_chr_add_str[idx]
        = app.btl_chr_add_def[idx]
        = app.btl_chr_add_agl[idx]
        = app.btl_chr_add_mnd[idx]
        = app.btl_chr_add_mdef[idx]
        = app.btl_chr_add_str2[idx]
        = app.btl_chr_add_def2[idx]
        = app.btl_chr_add_agl2[idx]
        = app.btl_chr_add_mnd2[idx]
        = app.btl_chr_add_mdef2[idx]
        = 0;
        app.btl_chr_atk2[idx]
        = app.btl_chr_mnd2[idx]
        = app.btl_chr_mdef2[idx]
        = 0;
        app.btl_chr_alpha[idx] = 100;
        app.btl_chr_alpha_now[idx] = 1f;
        // Any change written only to btl_chr_str, def, mnd, mdef or agl and not to the matching
        // _keep array is lost here.
        app.btl_chr_str[idx] = app.btl_chr_str_keep[idx];
        app.btl_chr_def[idx] = app.btl_chr_def_keep[idx];
        app.btl_chr_mnd[idx] = app.btl_chr_mnd_keep[idx];
        app.btl_chr_mdef[idx] = app.btl_chr_mdef_keep[idx];
        app.btl_chr_agl[idx] = app.btl_chr_agl_keep[idx];
        app.kp_add_fuyuu_ofs_y[idx] = 0f;
        app.kp_add_mini_ofs_x[idx] = 0f;
        app.btl_up_damage[idx] = 0;
        // 45 is the number of status counters cleared through stat_counter_set.
        for (i = 0; i < 45; i++)
        {
            stat_counter_set(app, idx, i, 0, 0);
        }
    }

    /// <summary>
    /// Returns 1 as soon as sint_bit_get reports a nonzero bit for any index 1..173 in the 15-entry
    /// block of scr_hensu starting at 602 + cha * 15, otherwise 0.
    /// </summary>
    private int cha_skill_master_chk(gameSystem.GameLib app, int cha, int skill_no)
    {
        int i;
        int ret = 0;
        for (i = 0; i < 173; i++)
        {
            if (sint_bit_get(app, app.scr_hensu, 602 + cha * 15, 15, i + 1) != 0)
            {
                ret = 1;
                break;
            }
        }
        return ret;
    }

    /// <summary>
    /// Applies innate effects to fighter idx: for party members from equipment effects and script
    /// state, for enemies from bits in column 21 of the fighter's monster_dat_tbl row. jskl_set_flg
    /// stays true for the whole call and is cleared at the end.
    /// </summary>
    private void jskill_chk(gameSystem.GameLib app, int idx)
    {
        app.jskl_set_flg = true;
        if (idx < app.btl_ply_max)
        {
            int pid = app.scr_hensu[269 + idx];
            // When fly_down_chk returns 0, the fighter gets bit 4 of flg2, bit 16384 of stat and
            // counter 31 set to 5; enemies with bit 4096 get the same bits with counter 31 set to
            // 99.
            if (fly_down_chk(app, idx) == 0)
            {
                app.btl_chr_flg2[idx] |= 4;
                app.btl_chr_stat[idx] |= 16384;
                stat_counter_set(app, idx, 31, 5, 5);
            }
            if (soubi_kouka_chk(app, idx, 84) != 0)
            {
                // srnd % 3 is 0..2, so the count set is 3, 4 or 5.
                dcount_dat_set(app, idx, 3 + (int)(srnd(app) % 3), 0);
            }
            if (app.scr_flg[142] == 1)
            {
                // The value scr_hensu[18] * 3 + scr_hensu[19] picks the count: 6 gives 9, 7 gives
                // 7, 8 gives 5, and any other value sets nothing. Example: 2 and 1 give 7.
                if (app.scr_hensu[18] * 3 + app.scr_hensu[19] == 6)
                {
                    dcount_dat_set(app, idx, 9, 0);
                }
                else if (app.scr_hensu[18] * 3 + app.scr_hensu[19] == 7)
                {
                    dcount_dat_set(app, idx, 7, 0);
                }
                else if (app.scr_hensu[18] * 3 + app.scr_hensu[19] == 8)
                {
                    dcount_dat_set(app, idx, 5, 0);
                }
            }
        }
        else
        {
            if ((app.monster_dat_tbl[idx - app.btl_ply_max][21] & 16) != 0)
            {
                app.btl_chr_flg2[idx] |= 262144;
            }
            if ((app.monster_dat_tbl[idx - app.btl_ply_max][21] & 4096) != 0)
            {
                app.btl_chr_flg2[idx] |= 4;
                app.btl_chr_stat[idx] |= 16384;
                stat_counter_set(app, idx, 31, 99, 99);
            }
            if ((app.monster_dat_tbl[idx - app.btl_ply_max][21] & 32) != 0)
            {
                app.btl_chr_flg[idx] |= 8192;
                stat_counter_set(app, idx, 7, 5, 5);
            }
        }
        app.jskl_set_flg = false;
    }

    /// <summary>
    /// Returns the damage use_idx deals to target_idx. mode 0 uses the physical formula attack² /
    /// defense and any other mode uses the magic formula (2 × mind)² / magic defense. Skill kinds
    /// from column 8 of the current skill row can replace the formula with fixed or HP-based
    /// values. Results pass through position reductions, a critical bonus, ±10% variance and
    /// damage_counter_stop.
    /// </summary>
    private int btl_damage_get(gameSystem.GameLib app, int use_idx, int target_idx, int mode)
    {
        int num = app.btl_chr_def[target_idx] + app.btl_chr_def2[target_idx] + this.hinshi_param_get(app, target_idx, app.btl_chr_vit[target_idx]);
        int num2 = app.btl_chr_mnd[use_idx] + app.btl_chr_mnd2[use_idx] + this.hinshi_param_get(app, use_idx, app.btl_chr_mnd[use_idx]);
        int num3 = app.btl_chr_mdef[target_idx] + app.btl_chr_mdef2[target_idx] + this.hinshi_param_get(app, target_idx, app.btl_chr_mdef[target_idx]);
        int num4 = 0;
        int num5;
        int num6 = 0;

        num5 = app.btl_chr_str[use_idx] + app.btl_chr_atk2[use_idx] + this.hinshi_param_get(app, use_idx, app.btl_chr_str2[use_idx]);
        // For commands 9 and 2 with a skill index of 173 or more, the caller's mode is replaced: 1
        // when skill column 9 is 118, column 12 is -9 or the command is 2, otherwise 0.
        if (app.btl_com_dat == 9 || app.btl_com_dat == 2)
        {
            if (app.skillIdxSta >= 173)
            {
                mode = 0;
                if (this.skill_data_tbl[app.skillIdxSta][9] == 118 || this.skill_data_tbl[app.skillIdxSta][12] == -9 || app.btl_com_dat == 2)
                {
                    mode = 1;
                }
            }
        }
        if (mode == 0)
        {
            // A physical hit on a defense of -1 or below, without effect 112 on the attacker,
            // leaves the formula: effect 48 on command 1 or skill kind 79 returns a fixed value,
            // and a non-critical hit does 0 with 70% chance (also clearing attack_hit_flg), else
            // 1.
            if (app.btl_chr_def[target_idx] <= -1 && this.soubi_kouka_chk(app, use_idx, 112) == 0)
            {
                if (app.btl_com_dat == 1)
                {
                    num4 = this.soubi_kouka_chk(app, use_idx, 48);
                    if (num4 != 0)
                    {
                        return num4;
                    }
                }
                if (this.skill_data_tbl[app.skillIdxSta][8] == 79)
                {
                    num4 = this.skill_data_tbl[app.skillIdxSta][7];
                    return num4;
                }
                if ((app.other_flg & 256u) == 0u && !app.renkei_atk_clr_flg[use_idx] && !app.nor_atk_cri_flg[target_idx] && !app.atk_critical_flg)
                {
                    num6 = 1;
                    if (srnd(app) % 100 < 70)
                    {
                        app.attack_hit_flg = false;
                        num6 = 0;
                    }
                    if (app.btl_com_dat == 1 && this.soubi_kouka_chk(app, use_idx, 67) != 0)
                    {
                        // Effect 67 on a normal attack forces the single point of damage even
                        // after a failed roll.
                        num6 = 1;
                    }
                    return num6;
                }
                else
                {
                    // Any critical flag sends this case to the formula with 100 as the defense
                    // divisor, in place of the negative defense.
                    num = 100;
                }
            }
        }
        else if (app.btl_chr_def[target_idx] == -1 && this.soubi_kouka_chk(app, use_idx, 112) == 0 && !app.atk_critical_flg)
        {
            // Magic against a defense of exactly -1 always takes this 0-or-1 roll unless the
            // attack is critical or the attacker has effect 112.
            num6 = 1;
            if (srnd(app) % 100 < 70)
            {
                app.attack_hit_flg = false;
                num6 = 0;
            }
            return num6;
        }
        // Skill kind 38 deals skill column 11 percent of the target's btl_chr_hp_write, applied
        // only when btl_esc_flg is set or the target is a party member. Example: 800 at 25% gives
        // 200, halved to 100 for a party target with flag bit 1.
        if (this.skill_data_tbl[app.skillIdxSta][8] == 38 && (app.btl_esc_flg || target_idx < app.btl_ply_max))
        {
            num6 = this.skill_data_tbl[app.skillIdxSta][11];
            int num7 = app.btl_chr_hp_write[target_idx];
            num6 = num7 * num6 / 100;
            num6 = this.damage_counter_stop(app, num6, 0);
            if ((app.btl_chr_flg[target_idx] & 1) != 0 && target_idx < app.btl_ply_max)
            {
                num6 /= 2;
            }
            return num6;
        }
        if (this.skill_data_tbl[app.skillIdxSta][8] == 51)
        {
            return app.btl_chr_hp_write[use_idx];
        }
        // Fixed damage of 9999 when skill column 11 is 0, otherwise 99999; dam_limit_flg is set
        // first.
        if (this.skill_data_tbl[app.skillIdxSta][8] == 44)
        {
            app.dam_limit_flg = true;
            if (this.skill_data_tbl[app.skillIdxSta][11] == 0)
            {
                return 9999;
            }
            return 99999;
        }
        // Skill kind 70 succeeds with column 11 percent chance and returns btl_chr_hp_write - 1
        // (500 gives 499). A success on a target that fails the side check falls through to the
        // normal formula.
        if (this.skill_data_tbl[app.skillIdxSta][8] == 70 && (int)(srnd(app) % 100) < this.skill_data_tbl[app.skillIdxSta][11])
        {
            if (app.btl_esc_flg || target_idx < app.btl_ply_max)
            {
                app.dam_limit_flg = true;
                app.hinshi_hit_flg = true;
                num6 = (int)(app.btl_chr_hp_write[target_idx] - 1);
                this.btl_msg_log_set(app, "急所に当たった！！", "", 30);
                return num6;
            }
        }
        app.dam_limit_flg = true;
        if (mode != 0)
        {
            // Example: mind total 30 against magic defense 60 gives 60 × 60 / 60 = 60 before
            // corrections.
            num4 = num2 * 2 * (num2 * 2) / num3;
            num4 = this.add_para_hosei_dam_get(app, use_idx, target_idx, num4, mode);
        }
        else
        {
            // Example: attack total 40 against defense 20 gives 1600 / 20 = 80.
            num4 = (int)(num5 * num5) / num;
            num4 = this.add_para_hosei_dam_get(app, use_idx, target_idx, num4, mode);
            if (use_idx < app.btl_ply_max)
            {
                int num7 = app.scr_hensu[269 + use_idx];
                // Position reductions apply when the attacker's scr_hensu[514 + id] entry is
                // negative, or when flg2 bit 1073741824 is clear and column 1 of that item's row
                // is neither 1 nor 3. Position 1 removes a quarter and position 2 a third, once
                // for the attacker and once for the target. Example: 120 from position 2 gives 80,
                // and a target in position 1 makes it 60.
                if (app.scr_hensu[514 + num7] < 0 || ((app.btl_chr_flg2[use_idx] & 1073741824) == 0 && this.item_dat_tbl[app.scr_hensu[514 + num7]][1] != 1 && this.item_dat_tbl[app.scr_hensu[514 + num7]][1] != 3))
                {
                    if (app.btl_chr_pos[use_idx] == 1)
                    {
                        num4 -= num4 / 4;
                    }
                    else if (app.btl_chr_pos[use_idx] == 2)
                    {
                        num4 -= num4 / 3;
                    }
                    // When the target has flg2 bit 4 and the attacker lacks it, another quarter is
                    // removed.
                    if ((app.btl_chr_flg2[use_idx] & 4) == 0 && (app.btl_chr_flg2[target_idx] & 4) != 0)
                    {
                        num4 -= num4 >> 2;
                    }
                    if (app.btl_chr_pos[target_idx] == 2)
                    {
                        num4 -= num4 / 3;
                    }
                    else if (app.btl_chr_pos[target_idx] == 1)
                    {
                        num4 -= num4 / 4;
                    }
                }
                // A party member hitting a party member deals a quarter after all other
                // reductions, whatever the item check decided.
                if (target_idx < app.btl_ply_max)
                {
                    num4 /= 4;
                }
            }
            else
            {
                // Enemy attackers always get the position and flag reductions, with no item check.
                if (app.btl_chr_pos[use_idx] == 2)
                {
                    num4 -= num4 / 3;
                }
                else if (app.btl_chr_pos[use_idx] == 1)
                {
                    num4 -= num4 / 4;
                }
                if (app.btl_chr_pos[target_idx] == 2)
                {
                    num4 -= num4 / 3;
                }
                else if (app.btl_chr_pos[target_idx] == 1)
                {
                    num4 -= num4 / 4;
                }
                if ((app.btl_chr_flg2[use_idx] & 4) == 0 && (app.btl_chr_flg2[target_idx] & 4) != 0)
                {
                    num4 -= num4 >> 2;
                }
            }
        }
        if (app.btl_com_dat == 9 || app.btl_com_dat == 2 || mode != 0)
        {
            num4 = this.zoku_hosei_chk(app, use_idx, target_idx, num4, this.skill_data_tbl[app.skillIdxSta][1]);
        }
        // Critical damage is raised by half, then varied: 100 becomes 150, num4 / 10 is 15, and
        // srnd % 31 - 15 adds -15..+15 for 135..165.
        if ((app.other_flg & 256u) != 0u || app.renkei_atk_clr_flg[use_idx] || app.nor_atk_cri_flg[target_idx] || app.atk_critical_flg)
        {
            num4 += num4 / 2;
            num6 = srnd(app) % (num4 / 10 * 2 + 1) - num4 / 10;
            num4 += num6;
            // The extra damage display request is skipped for the listed values of skill columns 3
            // and 2.
            if (this.skill_data_tbl[app.skillIdxSta][3] != 13 && this.skill_data_tbl[app.skillIdxSta][3] != 15 && this.skill_data_tbl[app.skillIdxSta][3] != 11 && this.skill_data_tbl[app.skillIdxSta][3] != 8 && this.skill_data_tbl[app.skillIdxSta][3] != 6 && this.skill_data_tbl[app.skillIdxSta][2] != 2 && this.skill_data_tbl[app.skillIdxSta][2] != 1)
            {
                this.dam_draw_req(app, target_idx, 0, 3, 4, 0);
            }
        }
        else
        {
            // Normal variance: 80 gives a spread of 8, srnd % 17 - 8, for 72..88. Below 10 the
            // spread is 0 and the damage is unchanged.
            num6 = srnd(app) % (num4 / 10 * 2 + 1) - num4 / 10;
            num4 += num6;
        }
        // Party targets with flag bit 1 take half, applied after variance.
        if ((app.btl_chr_flg[target_idx] & 1) != 0 && target_idx < app.btl_ply_max)
        {
            num4 >>= 1;
        }
        num4 = this.damage_counter_stop(app, num4, 0);
        return num4;
    }


    private int zoku_hosei_chk(gameSystem.GameLib app, int use_idx, int target_idx, int damage, int zoku)
    {
        return damage;
    }

    /// <summary>
    /// Gathers follow-up attacks on target tag from party members other than the queue head and tag
    /// itself. Each one must be alive, have effect 79, be free of the listed status and flag bits
    /// and have vector 0. It joins on a 50% roll, or always with effect 108. Returns the number who
    /// joined. other_flg and atk_btl_wait are saved and restored around the scan.
    /// </summary>
    private int renkei_set(gameSystem.GameLib app, int tag)
    {
        int i, count = 0, renkei_cnt = 0;
        int flg = app.other_flg;
        sbyte wait = app.atk_btl_wait;
        // Each joiner's animations start 6 ticks after the previous one: 6, 12, 18 and so on.
        int ani_time = 6;
        app.atk_btl_wait = 5;
        for (i = 0; i < app.btl_ply_max; i++)
        {
            if (i != app.btl_act_que_tbl[0] && app.btl_chr_hp[i] > 0 && (app.btl_chr_stat[i] & 0x2D00) == 0 && this.soubi_kouka_chk(app, i, 79) != 0 && (app.btl_chr_flg2[i] & 1107820544u) == 0u && tag != i && app.btl_chr_vector[i] == 0 && (app.btl_chr_flg[i] & 17432580) == 0)
            {
                if ((int)(srnd(app) % 100) < 50 || this.soubi_kouka_chk(app, i, 108) != 0)
                {
                    app.btl_chr_flg2[i] |= 524288;
                    // Bit 256 is cleared before each joiner's own roll so an earlier critical is
                    // not carried over. Mode 2 keeps atk_hit_chk from calling back into this
                    // method.
                    app.other_flg &= -257;
                    this.atk_hit_chk(app, i, tag, 2);
                    app.renkei_atk_hit_flg[i] = app.attack_hit_flg;
                    app.renkei_atk_clr_flg[i] = false;
                    if ((app.other_flg & 256) != 0)
                    {
                        app.renkei_atk_clr_flg[i] = true;
                    }
                    app.renkei_atk_chr_idx[i] = (sbyte)tag;

                    // Movement and effects are drawn only for hits, and only when
                    // btl_auto_flg_chg_chk_flg and btl_auto_flg are false and sys_save[22] is 1.
                    if (app.attack_hit_flg && !app.btl_auto_flg_chg_chk_flg && app.sys_save[22] == 1 && !app.btl_auto_flg)
                    {
                        Vector3 pos = GSYS.cobj_data_obj[9 + tag - app.btl_ply_max].transform.position;
                        Vector3 pos2 = GSYS.cobj_data_obj[0 + app.scr_hensu[269 + i]].transform.position;
                        // Each joiner stands 0.7 further along z than the previous one. Its x
                        // offset is 1 + width × 105 / 100 / 200 using integer division first: a
                        // width of 100 gives 1.525.
                        pos.z += 0.7f * (float)(renkei_cnt + 1);
                        pos.x -= 1f + (float)(app.btl_chr_width[tag] * 105 / 100) / 200f;
                        if (app.scr_hensu[317] == 999)
                        {
                            pos.y += 2f;
                        }
                        // Two moves: to the target at ani_time, then back to the joiner's own
                        // object 30 ticks later.
                        this.btl_chr_trans_req_set(app, i, pos, 10f, app.atk_btl_wait, 0 + ani_time);
                        this.btl_chr_trans_req_set(app, i, pos2, 10f, app.atk_btl_wait, 30 + ani_time);
                        renkei_cnt++;
                        app.battle_efe_idx = (short)this.btl_nor_atk_efe_set(app, i, tag + 1, ani_time);
                    }
                    this.btl_animation_req2(app, app.scr_hensu[269 + i], 11, 0, 0, ani_time);
                    this.btl_animation_req2(app, app.scr_hensu[269 + i], 12, 0, 0, ani_time + 3);
                    this.btl_animation_req2(app, app.scr_hensu[269 + i], 0, 0, 0, ani_time + 10);
                    count++;
                    ani_time += 6;
                }
            }
        }
        // attack_hit_flg is forced true, matching the successful hit that atk_hit_chk needs before
        // it calls this method.
        app.other_flg = flg;
        app.attack_hit_flg = true;
        // With any joiners, the queue head's own critical roll (restored bit 256) is moved into
        // renkei_atk_clr_flg and bit 256 is cleared. btl_damage_get still reads that array, but
        // atk_hit_chk then skips the critical gauge gain.
        if (count != 0)
        {
            app.btl_chr_flg[app.btl_act_que_tbl[0]] &= -3;
            app.btl_chr_flg2[app.btl_act_que_tbl[0]] |= 524288;
            app.renkei_atk_clr_flg[app.btl_act_que_tbl[0]] = false;
            if ((app.other_flg & 256) != 0)
            {
                app.renkei_atk_clr_flg[app.btl_act_que_tbl[0]] = true;
            }
            if (!app.btl_auto_flg_chg_chk_flg && app.sys_save[22] == 1 && !app.btl_auto_flg)
            {
                app.battle_efe_idx = (short)this.btl_nor_atk_efe_set(app, app.btl_act_que_tbl[0], tag + 1, 0);
            }
            app.other_flg &= -257;
        }
        app.atk_btl_wait = wait;
        return count;
    }

    /// <summary>
    /// Rolls atk_critical_flg for skills used on enemy targets only; party targets always leave it
    /// false. The base 3% is raised by the weapon parameter (unless it is -1) and the value of
    /// effect 152 for party users. Example: 3 + 5 + 2 gives a 10% chance.
    /// </summary>
    private void skl_critical_chk(gameSystem.GameLib app, int idx, int tag)
    {
        int param_get;

        param_get = 3;
        app.atk_critical_flg = false;

        if (tag >= app.btl_ply_max)
        {
            if (idx < app.btl_ply_max)
            {
                int get_weo_param_chk = get_wep_param_chk(app, app.scr_hensu[1694 + app.scr_hensu[269 + idx]], KEY_DIR_10);
                if (get_weo_param_chk != -1)
                {
                    param_get += get_weo_param_chk;
                }

                int soubi_kouka_chk = this.soubi_kouka_chk(app, idx, 152);
                if (soubi_kouka_chk != 0)
                {
                    param_get += soubi_kouka_chk;
                }
            }

            // Skills 232..238 with taihou_failed_flg equal to 6 are always critical.
            if (app.skillIdxSta >= 232 && app.skillIdxSta <= 238 && app.taihou_failed_flg == 6)
            {
                param_get = 100;
            }

            if (srnd(app) % 100 < param_get)
            {
                app.atk_critical_flg = true;
                this.vib_time_set(app, 3);
            }
        }
    }

    /// <summary>
    /// Rolls a normal attack. param_get2 is the miss chance (2%, 0 with effect 67 or flg3 bit
    /// 4194304) and param_get is the critical chance (3%, or 100 with flg2 bit 536870912, plus
    /// weapon and effect bonuses). The miss is rolled first and the critical only after a hit. The
    /// outcome is left in attack_hit_flg and bit 256 of other_flg.
    /// </summary>
    private void atk_hit_chk(gameSystem.GameLib app, int idx, int target, int mode)
    {
        int param_get = 3;
        int param_get2 = 2;
        if ((app.btl_chr_flg2[idx] & 536870912) != 0)
        {
            param_get = 100;
        }

        if (idx < app.btl_ply_max)
        {
            int weo_param_chk = get_wep_param_chk(app, app.scr_hensu[1694 + app.scr_hensu[269 + idx]], KEY_DIR_10);
            if (weo_param_chk != -1)
            {
                param_get += weo_param_chk;
            }

            int soubi_kouka_chk = this.soubi_kouka_chk(app, idx, 152);
            if (soubi_kouka_chk != 0)
            {
                param_get += soubi_kouka_chk;
            }
        }

        if ((app.btl_chr_flg2[target] & 134217728) != 0)
        {
            // Against a target with flg2 bit 134217728, the attacker's effect 86 value is added to
            // the critical chance.
            param_get += this.soubi_kouka_chk(app, idx, 86);
        }

        if (this.soubi_kouka_chk(app, idx, 67) != 0 || (app.btl_chr_flg3[idx] & 4194304) != 0)
        {
            param_get2 = 0;
        }

        app.other_flg &= -257;
        app.nor_atk_hit_flg[target] = false;
        app.nor_atk_cri_flg[target] = false;
        app.attack_hit_flg = true;
        // In the tutorial every attack hits and none is critical.
        if (app.btl_tut_flg != 0)
        {
            return;
        }

        if (srnd(app) % 100 < param_get2)
        {
            app.attack_hit_flg = false;
        }
        else if (srnd(app) % 100 < param_get)
        {
            app.other_flg |= 256;
        }

        // Target status bits 3328 force a hit after the rolls, but a critical chance lost to the
        // miss roll is not rolled again.
        if ((app.btl_chr_stat[target] & 3328) != 0)
        {
            app.attack_hit_flg = true;
        }

        // Follow-ups are tried only for a party attacker hitting an enemy in mode 0 with other_flg
        // bit 8 clear; the message shows only when at least one ally joined.
        if (idx < app.btl_ply_max && (app.other_flg & 8) == 0 && mode == 0 && app.attack_hit_flg && target >= app.btl_ply_max && this.renkei_set(app, target) != 0)
        {
            this.item_kouka_msg_set(app, app.kouka_hatudou_soubi, 0);
        }

        // A critical adds 1 to the gauge for party attackers and -2 for enemy attackers.
        if ((app.other_flg & 256) != 0)
        {
            if (idx < app.btl_ply_max)
            {
                this.tr_gauge_add(app, 1, idx);
            }
            else
            {
                this.tr_gauge_add(app, -2, idx);
            }
        }
    }

    /// <summary>
    /// Returns idx unchanged while that fighter is alive and lacks flag bit 16777216. Otherwise it
    /// searches the same side: party range 0..btl_ply_max or enemy range btl_ply_max..btl_chr_max.
    /// Mode 3 takes the first usable fighter not in position 1 or 2 and falls back to the random
    /// pick when there is none.
    /// </summary>
    private short target_reset(gameSystem.GameLib app, int idx, int mode)
    {
        int i = 0, j = 0;
        int ofs;
        int cnt;
        int shift = 5;
        int max = shift + 9;
        if (app.btl_chr_hp[idx] <= 0 || (app.btl_chr_flg[idx] & 16777216) != 0)
        {
            i = app.btl_ply_max;
            j = app.btl_chr_max;
            if (idx < app.btl_ply_max)
            {
                i = 0;
                j = app.btl_ply_max;
            }
            ofs = i;
            if (mode == 3)
            {
                for (; i < j; i++)
                {
                    if (app.btl_chr_hp[i] > 0 && (app.btl_chr_flg[i] & 16777216) == 0 && app.btl_chr_pos[i] != 2 && app.btl_chr_pos[i] != 1)
                    {
                        break;
                    }
                }
                if (i != j)
                {
                    return (short)i;
                }
                i = ofs;
            }
            // On the party side this gives the lowest-indexed usable member. On the enemy side it
            // gives the usable enemy with the lowest btl_chr_area from 5 to 13, ties going to the
            // lower index. Example: areas 7, 5, 5 pick the second enemy.
            if (mode == 0)
            {
                idx = 0;
                for (; i < j; i++)
                {
                    cnt = i;
                    if (ofs == app.btl_ply_max)
                    {
                        for (;;)
                        {
                            for (cnt = ofs; cnt < j; cnt++)
                            {
                                if (shift != app.btl_chr_area[cnt])
                                {
                                    continue;
                                }
                                if (app.btl_chr_hp[cnt] <= 0)
                                {
                                    continue;
                                }
                                if ((app.btl_chr_flg[cnt] & 16777216) != 0)
                                {
                                    continue;
                                }
                                break;
                            }

                            if (cnt != j)
                                break;

                            shift++;
                            if (shift >= max)
                            {
                                if (ofs == app.btl_ply_max)
                                {
                                    shift = 5;
                                }
                                else
                                {
                                    shift = 0;
                                }
                                cnt = ofs;
                                break;
                            }
                        }
                    }
                    if (app.btl_chr_hp[cnt] > 0 && (app.btl_chr_flg[cnt] & 16777216) == 0)
                    {
                        idx = cnt;
                        break;
                    }
                }
            }
            else
            {
                // Random pick: each pass walks the side and takes each usable fighter with 50%
                // chance, repeating until one is taken. With three usable fighters the odds are
                // 4/7, 2/7 and 1/7, so lower indices are favoured. With none usable, the first
                // index of the side is returned.
                for (; ; )
                {
                    idx = -1;
                    i = ofs;
                    cnt = 0;
                    for (; i < j; i++)
                    {
                        if (app.btl_chr_hp[i] > 0 && (app.btl_chr_flg[i] & 16777216) == 0)
                        {
                            cnt++;
                            if (srnd(app) % 100 < 50)
                            {
                                idx = i;
                                break;
                            }
                        }
                    }

                    if (idx != -1)
                        break;

                    if (cnt == 0)
                    {
                        idx = ofs;
                        break;
                    }
                }
            }
        }
        return (short)idx;
    }

    /// <summary>
    /// Builds the turn queue. Mode 1 puts the party, sorted by agility, before the enemies. Mode 2
    /// puts the enemies before the party and turns the party around. Any other mode sorts all
    /// fighters together and resets both timer sets. que_tbl_fset needs the first slot of each
    /// block seeded before it runs.
    /// </summary>
    private void btl_que_tbl_set(gameSystem.GameLib app, int mode)
    {
        int num, num2;
        int num3 = 0;
        app.moji_time = 6;
        if (mode == 1)
        {
            app.btl_moji_flg |= 4;
            app.btl_act_que_tbl[0] = 0;
            this.que_tbl_fset(app, 0, 0, app.btl_ply_max);
            app.btl_act_que_tbl[app.btl_ply_max] = app.btl_ply_max;
            this.que_tbl_fset(app, app.btl_ply_max, app.btl_ply_max, app.btl_emy_max);
            this.act_time_ini(app, 2, 0);
            // Enemies whose btl_emy_no is not 999 get vector 1 and a negated x scale, skipped
            // entirely when scr_hensu[317] is 999.
            if (app.scr_hensu[317] != 999 && app.scr_hensu[317] != 999)
            {
                num = app.btl_ply_max;
                while (num < app.btl_chr_max)
                {
                    if (app.btl_emy_no[num - app.btl_ply_max] != 999)
                    {
                        app.btl_chr_vector[num] = 1;
                        this.M_postScale(9 + num - app.btl_ply_max, app.btl_chr_scale[num, 0] * -1f, app.btl_chr_scale[num, 1], app.btl_chr_scale[num, 2]);
                    }
                    num++;
                }
            }
        }
        else if (mode == 2)
        {
            app.btl_moji_flg |= 8;
            app.btl_act_que_tbl[0] = app.btl_ply_max;
            this.que_tbl_fset(app, 0, app.btl_ply_max, app.btl_emy_max);
            app.btl_act_que_tbl[app.btl_emy_max] = 0;
            this.que_tbl_fset(app, app.btl_emy_max, 0, app.btl_ply_max);
            num = 0;
            while (num < app.btl_ply_max)
            {
                app.btl_chr_vector[num] = 1;
                // Position 0 becomes 1 and any other position becomes 0, and the model is moved by
                // -0.35 per position step.
                if (app.btl_chr_pos[num] == 0)
                {
                    app.btl_chr_pos[num] = 1;
                }
                else
                {
                    app.btl_chr_pos[num] = 0;
                }
                // A fighter whose id in scr_hensu[269 + num] is 2 is reset with scale 2.4, all
                // others with 1.495.
                if (app.scr_hensu[269 + num] == 2)
                {
                    this.btl_chr_pos_reset(app, num, 0, app.btl_chr_pos[num] * -0.35f, 2.4f, 2.4f, 2.4f);
                }
                else
                {
                    this.btl_chr_pos_reset(app, num, 0, app.btl_chr_pos[num] * -0.35f, 1.495f, 1.495f, 1.495f);
                }
                this.M_postScale(0 + app.scr_hensu[269 + num], app.btl_chr_scale[num, 0] * -1f, app.btl_chr_scale[num, 1], app.btl_chr_scale[num, 2]);
                num++;
            }
            this.act_time_ini(app, 3, 0);
        }
        else
        {
            app.btlaniTime = 0;
            app.moji_time = 0;
            app.btl_act_que_tbl[0] = 0;
            this.que_tbl_fset(app, 0, 0, app.btl_chr_max);
            this.act_time_ini(app, 0, 1);
            this.act_time_ini(app, 1, 1);
        }
    }

    /// <summary>
    /// Insertion sort that writes fighters min_idx..min_idx + max - 1 into queue slots from str_idx
    /// in descending agility; slot str_idx must already hold min_idx. Entries shift only when
    /// strictly slower, so equal agility keeps the lower index first.
    /// </summary>
    private void que_tbl_fset(gameSystem.GameLib app, int str_idx, int min_idx, int max)
    {
        for (int i = 1; i < max; i++)
        {
            int j;
            for (j = i - 1; j >= 0; j--)
            {
                int num = (int)app.btl_chr_agl[app.btl_act_que_tbl[j + str_idx]];
                int num2 = app.btl_chr_agl[i + min_idx];
                if (num < num2)
                {
                    // The slot index reduces to j + 1, moving entry j one slot right. Example:
                    // agilities 10, 30, 20 for fighters 0..2 give [1,0] after i = 1 and [1,2,0]
                    // after i = 2.
                    app.btl_act_que_tbl[i - (i - (j + 1)) + str_idx] = app.btl_act_que_tbl[j + str_idx];
                }
                else
                {
                    break;
                }
            }
            app.btl_act_que_tbl[j + 1 + str_idx] = (short)(i + min_idx);
        }
    }

    /// <summary>
    /// Logs which equipment item_no set off its effect: mode 0 for the allies' follow-up attacks that
    /// renkei_set gathered, mode 1 for the parameter rises def_action_set gave.
    /// </summary>
    private void item_kouka_msg_set(gameSystem.GameLib app, int item_no, int mode)
    {
        this.btl_msg_log_set2(app, item_nam_tbl[item_no] + (mode == 0 ? "の効果で仲間が追撃！" : "の効果で能力が上がった！"), KEY_DIR_14);
    }

}
