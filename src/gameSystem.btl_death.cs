/*
 * Handles a battle slot's death and the related battle arithmetic: reflected damage, hit counts
 * for multi-hit skills, and status-ailment hit chances. Slots below btl_ply_max are party members;
 * the rest are enemies, whose enemy index is idx - btl_ply_max. btl_death_set zeroes the slot's HP
 * and takes it out of the action queue. For a party member it clamps stats and destroys attached
 * effect objects. For an enemy it adds experience, gold and item drops to the battle totals and
 * updates counters. Every method works on the shared GameLib state passed in as app, and
 * tag_pos_vec_get restores the shared efe_pos scratch so drop effects can read it and call it in
 * one argument list.
 */
using UnityEngine;

public partial class gameSystem
{
	/// <summary>
	/// Rows as read by btl_death_set: column 1 is a scr_flg index that must equal 1, column 4 is
	/// the enemy number to match, column 3 is the scr_flg index of the kill counter and column 2 is
	/// that counter's cap.
	/// </summary>
	private int[,]	sub_quest_mon_cnt					= new int[0,0];
    /// <summary>
    /// Clears bits 16384 and 8192 of btl_chr_flg and bit 16384 of btl_chr_flg2 for one slot,
    /// leaving every other bit of both words as it was.
    /// </summary>
    private void ref_ere_del(gameSystem.GameLib app,int idx)
    {
        app.btl_chr_flg[idx] &= ~(16384 | 8192);
        app.btl_chr_flg2[idx] &= ~16384;
    }


    /// <summary>
    /// Sends reflected or recoil damage to the current actor, btl_act_que_tbl[0], not to idx.
    /// dam_ref_flg gates the whole method, and both blocks can still run in one call because the
    /// second tests ref_dam_pt on its own.
    /// </summary>
    private void ref_dam_set(gameSystem.GameLib app,int idx)
    {
        int v1;
        int v2;

        if (!app.dam_ref_flg)
        {
            // Skill-driven recoil takes 1/50 of the actor's max HP. For example, 30000 max HP
            // gives 600, and 60000 gives 1200, which is over 950 and becomes 950 + (srnd % 100 -
            // 50), that is 900..999 for a non-negative srnd. 30 max HP gives 0, which is raised to
            // 1.
            if (skill_data_tbl[app.skillIdxSta][9] == 82)
            {
                v1 = app.btl_chr_hp_max[app.btl_act_que_tbl[0]] / 50;

                if (v1 > 950)
                    v1 = 950 + ((srnd(app)) % 100 - 50);
                else
                {
                    if (v1 <= 0)
                        v1 = 1;
                }

                // Enemy actors get the amount negated with mode 8, and party members get it
                // positive with mode 0. So the sign and mode passed to dam_draw_req_sub depend on
                // the side the actor is on.
                if (app.btl_act_que_tbl[0] >= app.btl_ply_max)
                    dam_draw_req_sub(app, app.btl_act_que_tbl[0], v1 * (-1), 3, 8);
                else
                {
                    // Equipment effect 98 on a party member replaces the amount with that
                    // percentage of max HP. For example, a value of 10 with 500 max HP gives 50.
                    v2 = soubi_kouka_chk(app, app.btl_act_que_tbl[0], 98);
                    if (v2 != 0)
                        v1 = app.btl_chr_hp_max[app.btl_act_que_tbl[0]] * v2 / 100;

                    dam_draw_req_sub(app, app.btl_act_que_tbl[0], v1, 3, 0);
                }

                app.dam_ref_flg = true;
            }

            if (app.ref_dam_pt != 0)
            {
                // The stored amount is negated, passed through damage_counter_stop, and negated
                // back, so the stored sign is kept while that call adjusts the size. ref_dam_pt is
                // then zeroed so the same amount is not sent twice.
                app.ref_dam_pt = damage_counter_stop(app, app.ref_dam_pt * (-1), 0) * (-1);
                dam_draw_req_sub(app, app.btl_act_que_tbl[0], app.ref_dam_pt, 3, 8);
                app.dam_ref_flg = true;
                app.ref_dam_pt = 0;
            }
        }
    }


    /// <summary>
    /// Returns the effect position of slot idx as a Vector3 in world units, dividing the integer
    /// efe_pos values by 100. For example, (250, 0, -100) becomes (2.5, 0, -1). efe_pos is saved
    /// first and restored after efe_pos_set overwrites it, so the caller's efe_pos values are left
    /// unchanged.
    /// </summary>
    private Vector3 tag_pos_vec_get(gameSystem.GameLib app, int idx)
    {
        int[] pos_tmp = new int[3];
        pos_tmp[0] = app.efe_pos[0];
        pos_tmp[1] = app.efe_pos[1];
        pos_tmp[2] = app.efe_pos[2];

        efe_pos_set(app, idx, 0);
        Vector3 ret_pos = new Vector3((float)app.efe_pos[0] / 100, (float)app.efe_pos[1] / 100, (float)app.efe_pos[2] / 100);

        app.efe_pos[0] = pos_tmp[0];
        app.efe_pos[1] = pos_tmp[1];
        app.efe_pos[2] = pos_tmp[2];

        return (ret_pos);
    }


    /// <summary>
    /// Works out how many hits skill skl_no makes. Column 11 of skill_data_tbl is the base count,
    /// and columns 8 and 9 pick the rule. The result is never below 1.
    /// </summary>
    private int skl_atk_num_get(gameSystem.GameLib app, int skl_no, int hp, int sp, int mode, int chr_idx)
    {
        int atk_num = skill_data_tbl[skl_no][11];

        if (skill_data_tbl[skl_no][8] == 120 || skill_data_tbl[skl_no][9] == 120 || skill_data_tbl[skl_no][8] == 114)
        {
            // Mode 0 rolls the count, mode 1 takes the lowest value, and any other mode takes the
            // highest. With column 13 equal to 99 the range is 3..5. Otherwise the range is
            // base..base+column 13; for example, base 2 and column 13 equal to 3 gives 2..5 in
            // mode 0, 2 in mode 1 and 5 otherwise.
            if (mode == 0)
            {
                if (skill_data_tbl[skl_no][13] == 99)
                    atk_num = 3 + (srnd(app) % 3);
                else
                    atk_num += srnd(app) % (skill_data_tbl[skl_no][13] + 1);
            }
            else if (mode == 1)
            {
                if (skill_data_tbl[skl_no][13] == 99)
                    atk_num = 3 + (0);
                else
                    atk_num = atk_num + (0);
            }
            else if (skill_data_tbl[skl_no][13] == 99)
                atk_num = 5;
            else
                atk_num += skill_data_tbl[skl_no][13];

            if (skill_data_tbl[skl_no][8] == 114)
            {
                // Adds half the per-character value at scr_hensu[738 + character], with the
                // character number taken from scr_hensu[269 + chr_idx]. The total is then capped
                // at column 12.
                atk_num += app.scr_hensu[738 + app.scr_hensu[269 + chr_idx]] / 2;
                if (atk_num > skill_data_tbl[skl_no][12])
                    atk_num = skill_data_tbl[skl_no][12];
            }


        }
        else if (skill_data_tbl[skl_no][8] == 172)
        {
            // Here column 11 selects a digit of hp and a multiplier instead of giving a count. For
            // hp 1234: 0 gives 4, 1 gives 3, 2 gives 45, 6 gives 8, 8 gives 20, and values past 8
            // give 4.
            if (skill_data_tbl[skl_no][11] == 0)
                atk_num = (hp % 10);
            else if (skill_data_tbl[skl_no][11] == 1)
                atk_num = (hp % 100) / 10;
            else if (skill_data_tbl[skl_no][11] == 2)
                atk_num = (hp % 100) / 10 * 15;
            else if (skill_data_tbl[skl_no][11] == 3)
                atk_num = (hp % 100) / 10 * 20;
            else if (skill_data_tbl[skl_no][11] == 4)
                atk_num = (hp % 100) / 10 + skill_data_tbl[skl_no][13];
            else if (skill_data_tbl[skl_no][11] == 5)
                atk_num = (hp % 100) / 10;
            else if (skill_data_tbl[skl_no][11] == 6)
                atk_num = (hp % 10) * 2;
            else if (skill_data_tbl[skl_no][11] == 7)
                atk_num = (hp % 100) / 10 * 6;
            else if (skill_data_tbl[skl_no][11] == 8)
                atk_num = (hp % 1000) / 100 * 10;
            else
                atk_num = (hp % 1000) / 100 * 2;

            // A zero digit, as in hp 1200 with selector 0, would give no hits, so the count is
            // raised to 1.
            if (atk_num <= 0)
                atk_num = 1;
        }
        else if (skill_data_tbl[skl_no][8] == 188)
            atk_num = (sp % 100) / 10;


        if (atk_num == 0)
            atk_num = 1;

        return atk_num;
    }


    /// <summary>
    /// Adjusts a status chance rnd, as a percentage, for the target idx. Target-side rules come
    /// first, then the current actor's boost, and last any rule that forces the chance to 0.
    /// </summary>
    private int btl_status_rnd_get(gameSystem.GameLib app, int idx, int status_idx, int rnd)
    {
        int soubi_rnd;

        if (idx >= app.btl_ply_max)
        {
            // Enemy targets are capped at 10% unless btl_esc_flg is set or rnd is exactly 200,
            // which passes through unchanged.
            if ((app.btl_esc_flg == false) && (rnd != 200) && (rnd > 10))
                rnd = 10;

            // Enemies whose number is 999 get a chance of 0.
            if (((app.btl_emy_no[idx - app.btl_ply_max] == 999) || (app.btl_emy_no[idx - app.btl_ply_max] == 999)) || ((app.btl_emy_no[idx - app.btl_ply_max] == 999) || (app.btl_emy_no[idx - app.btl_ply_max] == 999)))
                rnd = 0;
        }
        else
        {
            // Each matching equipment effect cuts the chance by its percentage, with integer
            // truncation at each step. For example, rnd 60 with a 50% reduction gives 30, and a
            // further 20% reduction for the status gives 24.
            soubi_rnd = soubi_kouka_chk(app, idx, 70);
            if (soubi_rnd != 0)
                rnd = rnd - ((rnd * soubi_rnd) / 100);

            if (status_idx == 9)
            {
                soubi_rnd = soubi_kouka_chk(app, idx, 140);
                if (soubi_rnd != 0)
                    rnd = rnd - ((rnd * soubi_rnd) / 100);
            }

            if (status_idx == 11)
            {
                soubi_rnd = soubi_kouka_chk(app, idx, 141);
                if (soubi_rnd != 0)
                    rnd = rnd - ((rnd * soubi_rnd) / 100);
            }

            if (status_idx == 10)
            {
                soubi_rnd = soubi_kouka_chk(app, idx, 142);
                if (soubi_rnd != 0)
                    rnd = rnd - ((rnd * soubi_rnd) / 100);
            }

            if (status_idx == 13)
            {
                soubi_rnd = soubi_kouka_chk(app, idx, 143);
                if (soubi_rnd != 0)
                    rnd = rnd - ((rnd * soubi_rnd) / 100);
            }

            if (status_idx == 15)
            {
                soubi_rnd = soubi_kouka_chk(app, idx, 144);
                if (soubi_rnd != 0)
                    rnd = rnd - ((rnd * soubi_rnd) / 100);
            }

            // Statuses 16 and 8 are blocked outright by equipment effect 52 on the target.
            if ((status_idx == 16) || (status_idx == 8))
            {
                if (soubi_kouka_chk(app, idx, 52) != 0)
                    rnd = 0;
            }

        }

        // The actor's effect 49 raises the chance after any target cap. So an enemy capped at 10
        // with a 50% boost ends at 15.
        soubi_rnd = soubi_kouka_chk(app, app.btl_act_que_tbl[0], 49);
        if (soubi_rnd != 0)
            rnd = rnd + ((rnd * soubi_rnd) / 100);

        // These zeroing checks run last, so no boost can undo them.
        if (soubi_kouka_chk(app, idx, 60) != 0)
            rnd = 0;

        if ((app.btl_chr_flg3[idx] & 1) != 0)
            rnd = 0;

        return (rnd);
    }


    /// <summary>
    /// Rolls for the status once, using the adjusted chance: rnd 100 or more always hits for a
    /// non-negative srnd, and 0 never does. On a hit it sets bit 1 &lt;&lt; status_idx through
    /// btl_stat_flg_set and sets attack_hit_flg. On a miss it leaves both unchanged.
    /// </summary>
    private void btl_status_set(gameSystem.GameLib app, int idx, int status_idx, int rnd)
    {
        rnd = btl_status_rnd_get(app, idx, status_idx, rnd);

        if ((srnd(app) % 100) < rnd)
        {
            btl_stat_flg_set(app, idx, 1 << status_idx, 0);
            app.attack_hit_flg = true;
        }
    }


    /// <summary>
    /// Chooses a drop effect from a 3x3 table. The row comes from rare and the column from the item
    /// number's range. Items 100..423 give column 1, items 424..572 give column 2, and anything
    /// else gives column 0. For example, rare 1 with item 500 reads index 5. This file only passes
    /// rare values of 0 and 1.
    /// </summary>
    private int drop_item_efe_no_get(gameSystem.GameLib app, int item_no, int rare)
    {
        int[] efe_no_data = new int[] {
                                                               16,
                                                               400,
                                                               403,
                                                               17,
                                                               401,
                                                               404,
                                                               18,
                                                               402,
                                                               405,
                           };

        int rare_tmp = 0;
        if ((item_no >= 100) && (item_no < 424))
            rare_tmp = 1;
        else if ((item_no >= 424) && (item_no < 573))
            rare_tmp = 2;

        return (efe_no_data[rare * 3 + rare_tmp]);
    }


    /// <summary>
    /// Kills slot idx. mode 2 skips the enemy death effect and all rewards. Some flag bits are
    /// captured before btl_chr_clear and btl_que_chr_del run and are OR-ed back at the end. So
    /// those bits are set afterwards whatever those calls did to the flag words.
    /// </summary>
    private void btl_death_set(gameSystem.GameLib app, int idx, int mode)
    {
        long n;
        long o;
        long tmp_exp;
        int item_rnd = 0;
        int i;
        int tmp;
        int ply_exp_per = 1;
        int ply_gold_per = 1;
        int kill_counter_num = 1;
        int okachon_flg = 0;

        bool blw_flg = false;
        bool swc_flg = false;
        bool vb_flg = false;
        bool nopki_flg = false;
        bool rev_flg = false;
        bool item_get_flg = false;


        switch (app.btl_chr_flg2[idx] & 4)
        {
            // With bit 4 of btl_chr_flg2 set, an enemy has the bit restored at the end, together
            // with stat bit 16384. A party member instead has btl_fuyuu_pos_reset called.
            case 4:
                if (idx >= app.btl_ply_max)
                    rev_flg = true;
                else
                    btl_fuyuu_pos_reset(app, idx);
                break;
        }

        if ((app.btl_chr_flg2[idx] & 33554432) != 0)
            okachon_flg = 1;

        // When the dying slot is the current actor, bit 16 of other_flg is set. While that bit is
        // set the duplicate-drop bonus further down is skipped.
        if (idx == app.btl_act_que_tbl[0])
        {
            app.other_flg |= 16;
            app.bcombo_ply_flg = false;
        }

        if ((app.btl_chr_flg[idx] & 33554432) != 0)
            blw_flg = true;

        if ((app.btl_chr_flg3[idx] & 128) != 0)
            nopki_flg = true;

        if ((app.btl_chr_flg3[idx] & 16) != 0)
            swc_flg = true;

        if ((app.btl_chr_flg3[idx] & 4) != 0)
            vb_flg = true;

        if ((app.btl_chr_flg2[idx] & 256) != 0 || (app.btl_chr_flg[idx] & 8388608) != 0)
        {
            if ((app.btl_chr_flg2[idx] & 16777216) != 0)
                btl_chr_color_req_set(app, idx, 102, 102, 255, 16, 0);
            else
                btl_chr_color_req_set(app, idx, 255, 255, 255, 16, 0);
        }

        // This must run before HP is zeroed: keep_death_hp records the enemy's HP at the moment of
        // death. A party-member actor also gains 10 on tr_gauge_add, or 2 while btl_esc_flg is
        // set.
        if (idx >= app.btl_ply_max)
        {
            app.keep_death_hp[idx - app.btl_ply_max] = app.btl_chr_hp[idx];
            if (app.btl_act_que_tbl[0] < app.btl_ply_max)
            {
                if (app.btl_esc_flg == false)
                    tr_gauge_add(app, 10, app.btl_act_que_tbl[0]);
                else
                    tr_gauge_add(app, 2, app.btl_act_que_tbl[0]);
            }
        }

        app.btl_chr_hp[idx] = 0;
        app.btl_chr_hp_write[idx] = 0;

        btl_chr_clear(app, idx);
        btl_que_chr_del(app, idx);

        app.btl_chr_death++;

        if (idx < app.btl_ply_max)
        {
            app.btl_ply_death++;
            // Zeroes the per-character entry at scr_hensu[800 + character] and the displayed BP,
            // and takes 20 off the gauge.
            app.scr_hensu[800+app.scr_hensu[269+idx]] = 0;
            app.btl_chr_bp_write[idx] = 0;
            tr_gauge_add(app, -20, idx);

            // Enemy target locks are stored per enemy index; any lock pointing at the fallen party
            // member is reset to -1.
            for (i = app.btl_ply_max; i < app.btl_chr_max; i++)
            {
                if (app.tag_lock_idx[i - app.btl_ply_max] == idx)
                    app.tag_lock_idx[i - app.btl_ply_max] = -1;
            }

            btl_obj_animation_req_clear(app, 0 + app.scr_hensu[269 + idx]);
            btl_animation_req(app.scr_hensu[269 + idx], 8, 0.0f, 0);

            // Each attached effect object is destroyed and its slot set to null so it is not
            // destroyed twice. Each destroy also raises the shared resource-unload request.
            if (app.btl_efe_obj_id[app.scr_hensu[269 + idx]] != null)
            {
                GameObject.Destroy(app.btl_efe_obj_id[app.scr_hensu[269 + idx]]);
                app.btl_efe_obj_id[app.scr_hensu[269 + idx]] = null;
                if (GSYS.res_unload_req_flg != 1)
                    GSYS.res_unload_req_flg = 1;
            }

            if (app.btl_efe_obj_id_ijou[idx] != null)
            {
                GameObject.Destroy(app.btl_efe_obj_id_ijou[idx]);
                app.btl_efe_obj_id_ijou[idx] = null;
                if (GSYS.res_unload_req_flg != 1)
                    GSYS.res_unload_req_flg = 1;
            }

            if (app.limit_efe_obj_id[idx] != null)
            {
                GameObject.Destroy(app.limit_efe_obj_id[idx]);
                app.limit_efe_obj_id[idx] = null;
                if (GSYS.res_unload_req_flg != 1)
                    GSYS.res_unload_req_flg = 1;
            }

            // Max HP and max SP are clamped down to the character's base values. Max HP uses
            // chr_para_get parameter 8, and max SP uses the sum of three scr_hensu entries. The
            // displayed SP is then clamped and copied into SP. For example, max SP 150 against a
            // base of 120 gives 120, and a displayed 130 becomes 120.
            if (app.btl_chr_hp_max[idx] > chr_para_get(app, app.scr_hensu[269 + idx], 8))
            {
                app.btl_chr_hp_max[idx] = chr_para_get(app, app.scr_hensu[269 + idx], 8);
            }

            if (app.btl_chr_sp_max[idx] > app.scr_hensu[418 + app.scr_hensu[269 + idx]] + app.scr_hensu[554 + app.scr_hensu[269 + idx]] + app.scr_hensu[730 + app.scr_hensu[269 + idx]])
            {
                app.btl_chr_sp_max[idx] = app.scr_hensu[418 + app.scr_hensu[269 + idx]] + app.scr_hensu[554 + app.scr_hensu[269 + idx]] + app.scr_hensu[730 + app.scr_hensu[269 + idx]];
            }

            if (app.btl_chr_sp_write[idx] > app.btl_chr_sp_max[idx]) {
                app.btl_chr_sp_write[idx] = app.btl_chr_sp_max[idx];
            }

            app.btl_chr_sp[idx] = app.btl_chr_sp_write[idx];

            // When bit 33554432 of btl_chr_flg2 was set, a scale request is sent using the scale
            // stored in btl_chr_scale_kp, times 100.
            if (okachon_flg != 0)
                btl_chr_scale_req_set(app, idx, (int)(app.btl_chr_scale_kp[idx, 0] * 100), 16, 10);
        }
        else
        {
            // A command selection that targeted this enemy is cleared, so it cannot point at a
            // dead slot.
            if (app.com_set_selUse == idx - app.btl_ply_max) {
                app.com_set_selUse = -1;
                app.com_set_area_check = -1;
            }

            if (non_jaaku_mon_chk(app, idx) == 0 && mode != 2)
            {
                // Death effect 7 plays only for enemy numbers below 999 or from 1005 up, and only
                // when non_jaaku_mon_chk returns 0.
                if (app.btl_emy_no[idx - app.btl_ply_max] < 999 || ((app.btl_emy_no[idx - app.btl_ply_max] >= 999) && (app.btl_emy_no[idx - app.btl_ply_max] < 999)) || (app.btl_emy_no[idx - app.btl_ply_max] >= 1005))
                {
                    efe_pos_set(app, idx, 0);
                    effect_request2(7, app.efe_pos[0], app.efe_pos[1], app.efe_pos[2] + 0, idx + 1, 0,
                       btl_efe_size_get(app, idx), new Vector3(0.0f, 0.0f, 000.0f), new Vector3(0.0f, 0.0f, 0.0f));
                }
            }

            app.btl_mst_max--;
            area_data_del(app, idx);

            // Rewards are skipped while hoshoku_flg is set, and for mode 2.
            if ((app.hoshoku_flg == false) && (mode != 2))
            {
                int emy_mst_lv_diff_num = 0;

                // Difficulty flag scr_flg[140]: 2 gives a level allowance of 7 and a 300%
                // multiplier, 3 gives 14 and 110%, and anything else gives 0 and 110%.
                if (app.scr_flg[140] == 2)
                    emy_mst_lv_diff_num = 7;
                else if (app.scr_flg[140] == 3)
                    emy_mst_lv_diff_num = 14;

                if (app.scr_flg[140] == 2)
                    kill_counter_num = 300;
                else
                    kill_counter_num = 110;

                // Each level by which the party average exceeds the enemy level plus the allowance
                // takes 10 points off, with a floor of 50. For example, average 30 against level
                // 20 with no allowance gives 110 - 100 = 10, which is raised to 50.
                if (app.btl_chr_lv_ave > app.btl_emy_lv[idx - app.btl_ply_max] + emy_mst_lv_diff_num)
                {
                    kill_counter_num -= (10 * (app.btl_chr_lv_ave - (app.btl_emy_lv[idx - app.btl_ply_max] + emy_mst_lv_diff_num)));
                    if (kill_counter_num < 50)
                        kill_counter_num = 50;
                }

                n = o = 0;

                // Base experience and gold come from monster columns 14 and 15, and are multiplied
                // by ten when bit 2048 of column 21 is set.
                if ((app.monster_dat_tbl[idx - app.btl_ply_max][21] & 2048) != 0)
                {
                    n = app.monster_dat_tbl[idx - app.btl_ply_max][14] * 100 / 100 * 10;
                    o = app.monster_dat_tbl[idx - app.btl_ply_max][15] * 100 / 100 * 10;
                }
                else
                {
                    n = app.monster_dat_tbl[idx - app.btl_ply_max][14] * 100 / 100;
                    o = app.monster_dat_tbl[idx - app.btl_ply_max][15] * 100 / 100;
                }

                if ((app.btl_esc_flg == true) && ((app.btl_chr_flg2[idx] & 4194304) != 0))
                {
                    n = n * 300 / 100;
                    o = o * 300 / 100;
                }

                // Percent multipliers from emy_nanido_per_tbl, indexed by the low byte of monster
                // column 0, the difficulty flag, and column 6 for experience or 7 for gold.
                n = (n * emy_nanido_per_tbl[app.monster_dat_tbl[idx - app.btl_ply_max][0] >= 0 ? app.monster_dat_tbl[idx - app.btl_ply_max][0] & 0x00ff : -1, app.scr_flg[140], 6]) / 100;
                o = (o * emy_nanido_per_tbl[app.monster_dat_tbl[idx - app.btl_ply_max][0] >= 0 ? app.monster_dat_tbl[idx - app.btl_ply_max][0] & 0x00ff : -1, app.scr_flg[140], 7]) / 100;

                if ((app.btl_chr_flg2[idx] & 134217728) != 0)
                {
                    n = (n * 4000 / 100);
                    o = (o * 4000 / 100);
                }

                // symbol_enc_bonus_mode 0 gives 1.5x experience and 1 gives 2x experience. Mode 4
                // gives 1.5x gold and 5 gives 2x gold. Other modes change neither.
                if (app.symbol_enc_bonus_mode == 0)
                    n += n / 2;
                else
                {
                    if (app.symbol_enc_bonus_mode == 1)
                        n += n;
                    else if (app.symbol_enc_bonus_mode == 4)
                        o += o / 2;
                    else if (app.symbol_enc_bonus_mode == 5)
                        o += o;
                }

                // Worked example: column 14 equal to 40 with multiplier 100 and mode 0 gives 60,
                // and the 110% multiplier gives 66 experience. Experience never ends below 1, but
                // gold can end at 0.
                n = (n * kill_counter_num) / 100;

                if (n == 0)  n = 1;

                if (app.scr_flg[140] == 2)
                    o = (o * 170) / 100;
                else
                    o = (o * 130) / 100;


                // Gold from this kill becomes 0 when scr_flg[159] is set and flag 158 is off. The
                // over-kill gold bonus below uses the opposite condition.
                if ((app.scr_flg[159] != 0) && ((chk_flg_on(app, 158, 158) == 0)))
                    o = 0;

                // Over-kill adds 5% per kill beyond the first, with at least 1. For example,
                // over_kill_num 3 with 66 experience adds 66 * 10 / 100 = 6 bonus.
                if (app.over_kill_num[idx] > 1)
                {
                    tmp_exp = (n * (5 * ((long)app.over_kill_num[idx] - 1))) / 100;
                    if (tmp_exp <= 0) tmp_exp = 1;
                    app.btl_get_exp_bonus += (int)tmp_exp;

                    if ((app.scr_flg[159] == 0) || ((chk_flg_on(app, 158, 158) != 0)))
                    {
                        tmp_exp = (o * (5 * ((long)app.over_kill_num[idx] - 1))) / 100;
                        if (tmp_exp <= 0) tmp_exp = 1;
                        app.btl_get_gold_bonus += (int)tmp_exp;
                    }
                }

                app.btl_get_exp += (int)n;
                app.btl_get_gold += (int)o;

                app.btl_get_exp_bonus += (int)(n * (ply_exp_per - 1));
                app.btl_get_gold_bonus += (int)(o * (ply_gold_per - 1));

                // The battle totals are capped at 9999999 after each kill is added.
                if (app.btl_get_exp > 9999999)
                    app.btl_get_exp = 9999999;
                if (app.btl_get_gold > 9999999)
                    app.btl_get_gold = 9999999;
                if (app.btl_get_exp_bonus > 9999999)
                    app.btl_get_exp_bonus = 9999999;
                if (app.btl_get_gold_bonus > 9999999)
                    app.btl_get_gold_bonus = 9999999;

                // scr_flg[142] equal to 2 zeroes the whole battle's running totals, not just this
                // kill's share.
                if (app.scr_flg[142] == 2)
                {
                    app.btl_get_exp = 0;
                    app.btl_get_gold = 0;
                    app.btl_get_exp_bonus = 0;
                    app.btl_get_gold_bonus = 0;
                }

                if (app.btl_get_skill_point >= 9999)
                    app.btl_get_skill_point = 9999;
                if (app.btl_get_skill_point_bonus >= 9999)
                    app.btl_get_skill_point_bonus = 9999;

                if (app.btl_act_que_tbl[0] < app.btl_ply_max)
                {
                    taihou_ply_charge(app, app.btl_act_que_tbl[0], 1);
                }

                // Drops are attempted only while fewer than 8 items are held and scr_flg[142] is
                // not 1. Column 17 of the monster row is the rare drop with rare level 1, and
                // column 16 is the normal drop with level 0; -1 means none.
                if (app.get_item_cnt < 8 && app.scr_flg[142] != 1)
                {
                    if (app.btl_esc_flg == false)
                    {
                        // With scr_flg[142] equal to 2, a 50/50 roll picks whether the rare or the
                        // normal drop is tried first, and the other is the fallback. Otherwise the
                        // rare drop is tried first. These drops are always granted and play no
                        // effect.
                        if (app.scr_flg[142] == 2)
                        {
                            if (srnd(app) % 100 < 50)
                            {
                                if (app.monster_dat_tbl[idx - app.btl_ply_max][17] != -1)
                                {
                                    app.getItemEmyLv[app.get_item_cnt] = app.btl_emy_lv[idx - app.btl_ply_max];
                                    app.getItemRareLv[app.get_item_cnt] = 1;
                                    app.getItem[app.get_item_cnt++] = (short)app.monster_dat_tbl[idx - app.btl_ply_max][17];
                                    item_get_flg = true;
                                }
                                else if (app.monster_dat_tbl[idx - app.btl_ply_max][16] != -1)
                                {
                                    app.getItemEmyLv[app.get_item_cnt] = app.btl_emy_lv[idx - app.btl_ply_max];
                                    app.getItemRareLv[app.get_item_cnt] = 0;
                                    app.getItem[app.get_item_cnt++] = (short)app.monster_dat_tbl[idx - app.btl_ply_max][16];
                                    item_get_flg = true;
                                }
                            }
                            else
                            {
                                if (app.monster_dat_tbl[idx - app.btl_ply_max][16] != -1)
                                {
                                    app.getItemEmyLv[app.get_item_cnt] = app.btl_emy_lv[idx - app.btl_ply_max];
                                    app.getItemRareLv[app.get_item_cnt] = 0;
                                    app.getItem[app.get_item_cnt++] = (short)app.monster_dat_tbl[idx - app.btl_ply_max][16];
                                    item_get_flg = true;
                                }
                                else if (app.monster_dat_tbl[idx - app.btl_ply_max][17] != -1)
                                {
                                    app.getItemEmyLv[app.get_item_cnt] = app.btl_emy_lv[idx - app.btl_ply_max];
                                    app.getItemRareLv[app.get_item_cnt] = 1;
                                    app.getItem[app.get_item_cnt++] = (short)app.monster_dat_tbl[idx - app.btl_ply_max][17];
                                    item_get_flg = true;
                                }
                            }
                        }
                        else
                        {
                            if (app.monster_dat_tbl[idx - app.btl_ply_max][17] != -1)
                            {
                                app.getItemEmyLv[app.get_item_cnt] = app.btl_emy_lv[idx - app.btl_ply_max];
                                app.getItemRareLv[app.get_item_cnt] = 1;
                                app.getItem[app.get_item_cnt++] = (short)app.monster_dat_tbl[idx - app.btl_ply_max][17];
                                item_get_flg = true;
                            }
                            else if (app.monster_dat_tbl[idx - app.btl_ply_max][16] != -1)
                            {
                                app.getItemEmyLv[app.get_item_cnt] = app.btl_emy_lv[idx - app.btl_ply_max];
                                app.getItemRareLv[app.get_item_cnt] = 0;
                                app.getItem[app.get_item_cnt++] = (short)app.monster_dat_tbl[idx - app.btl_ply_max][16];
                                item_get_flg = true;
                            }
                        }
                    }
                    else
                    {

                        // The bonus item comes from get_big_monster_item for the group at the
                        // player's map cell, given by gchr_x and gchr_y divided by 60. The count
                        // only advances when an item is found. It does not set item_get_flg, so it
                        // cannot trigger the duplicate bonus.
                        if ((app.btl_chr_flg2[idx] & 4194304) != 0)
                        {
                            app.getItemEmyLv[app.get_item_cnt] = app.btl_emy_lv[idx - app.btl_ply_max];
                            app.getItemRareLv[app.get_item_cnt] = 0;
                            item_rnd = get_big_monster_item(app, app.scr_hensu[299], monster_group_get(app, app.gchr_x[app.plyIdx] / 60, app.gchr_y[app.plyIdx] / 60));
                            if (item_rnd != -1)
                            {
                                app.getItem[app.get_item_cnt++] = (short)item_rnd;
                            }
                        }

                        // Rare chance in percent: 5, or 10 in mode 6 and 7 in mode 3. It then adds
                        // the rare drop bonus, 20 when the rare item number is 0..51, equipment
                        // effect 92, and 50 while item 587 is held. For example, 5 + 20 + 50 gives
                        // 75%.
                        item_rnd = 5;
                        if (app.symbol_enc_bonus_mode == 6)
                            item_rnd += item_rnd;
                        else if (app.symbol_enc_bonus_mode == 3)
                            item_rnd += (item_rnd / 2);

                        item_rnd += app.taihou_bonus_rare_drop;

                        tmp = app.monster_dat_tbl[idx - app.btl_ply_max][17];
                        if (tmp >= 0 && tmp < 52)
                            item_rnd += 20;

                        item_rnd += soubi_kouka_chk(app, -1, 92);

                        if (get_have_item_num(app, 587, 1) > 0)
                            item_rnd += 50;

                        if ((srnd(app) % 100) < item_rnd && app.monster_dat_tbl[idx - app.btl_ply_max][17] != -1)
                        {
                            app.getItemEmyLv[app.get_item_cnt] = app.btl_emy_lv[idx - app.btl_ply_max];
                            app.getItemRareLv[app.get_item_cnt] = 1;
                            app.getItem[app.get_item_cnt++] = (short)app.monster_dat_tbl[idx - app.btl_ply_max][17];
                            item_get_flg = true;

                            efe_pos_set(app, idx, 0);
                            // C# evaluates arguments left to right, so the efe_pos values are read
                            // before the tag_pos_vec_get calls. Those calls restore efe_pos
                            // anyway.
                            effect_request2(drop_item_efe_no_get(app, app.monster_dat_tbl[idx - app.btl_ply_max][17], 1), app.efe_pos[0], app.efe_pos[1], app.efe_pos[2], idx + 1, 0, btl_efe_size_get(app, idx),
                                tag_pos_vec_get(app, idx), tag_pos_vec_get(app, idx));
                        }

                        // Normal chance: 16, or 32 in mode 2 and 24 in mode 3, plus the normal
                        // drop bonus and 50 while item 587 is held.
                        item_rnd = 16;
                        if (app.symbol_enc_bonus_mode == 2)
                            item_rnd += item_rnd;
                        else if (app.symbol_enc_bonus_mode == 3)
                            item_rnd += (item_rnd / 2);
                        item_rnd += app.taihou_bonus_nor_drop;

                        if (get_have_item_num(app, 587, 1) > 0)
                            item_rnd += 50;

                        if (((srnd(app) % 100) < item_rnd) && ((app.monster_dat_tbl[idx - app.btl_ply_max][16]) != -1))
                        {
                            int item_num = app.monster_dat_tbl[idx - app.btl_ply_max][16];

                            // Items 603..606 have a 20% chance to step forward srnd % 8 times,
                            // wrapping within 603..606; for example, 605 with 3 steps gives 604.
                            // Otherwise they have a 16% chance to become item 0 or 6 at 50/50. The
                            // effect still uses the unchanged column 16.
                            if (item_num >= 603 && item_num <= 606)
                            {
                                if ((srnd(app) % 100) < 20)
                                {
                                    for (i = srnd(app) % 8; i > 0; i--)
                                    {
                                        item_num++;
                                        if (item_num > 606)
                                            item_num = item_num - 607 + 603;
                                    }
                                }
                                else if (item_num == 603 || item_num == 604 || item_num == 605 || item_num == 606)
                                {
                                    if ((srnd(app) % 100) < 16)
                                    {
                                        if ((srnd(app) % 100) < 50)
                                            item_num = 0;
                                        else
                                            item_num = 6;
                                    }
                                }
                            }

                            app.getItemEmyLv[app.get_item_cnt] = app.btl_emy_lv[idx - app.btl_ply_max];
                            app.getItemRareLv[app.get_item_cnt] = 0;
                            app.getItem[app.get_item_cnt++] = (short)item_num;
                            item_get_flg = true;

                            efe_pos_set(app, idx, 0);
                            effect_request2(drop_item_efe_no_get(app, app.monster_dat_tbl[idx - app.btl_ply_max][16], 0), app.efe_pos[0], app.efe_pos[1], app.efe_pos[2], idx + 1, 0, btl_efe_size_get(app, idx),
                                tag_pos_vec_get(app, idx), tag_pos_vec_get(app, idx));
                        }
                    }

                    // Repeats the newest drop when this kill produced a drop, bit 16 of other_flg
                    // is clear, there is room, and the actor has equipment effect 68. The count is
                    // raised only after the effect request, because that request reads the new
                    // slot.
                    if (item_get_flg == true && (app.other_flg & 16) == 0 && app.get_item_cnt < 8 && soubi_kouka_chk(app, app.btl_act_que_tbl[0], 68) != 0)
                    {
                        app.getItemEmyLv[app.get_item_cnt] = app.getItemEmyLv[app.get_item_cnt - 1];
                        app.getItemRareLv[app.get_item_cnt] = app.getItemRareLv[app.get_item_cnt - 1];
                        app.getItem[app.get_item_cnt] = app.getItem[app.get_item_cnt - 1];


                        efe_pos_set(app, idx, 0);
                        effect_request2(drop_item_efe_no_get(app, app.getItem[app.get_item_cnt], app.getItemRareLv[app.get_item_cnt]), app.efe_pos[0], app.efe_pos[1], app.efe_pos[2], idx + 1, 10, btl_efe_size_get(app, idx),
                            tag_pos_vec_get(app, idx), tag_pos_vec_get(app, idx));
                        app.get_item_cnt++;
                    }

                    // Reset on every reward pass, whether or not anything dropped.
                    app.rare_percentage_up = 0;
                }
                Update_Counter(app, 1099, 1);
            }

            // 死亡扱いにするのだ
            app.btl_chr_flg[idx] |= 32;
            // The timer is 21, or 42 for enemy number 999.
            app.btldeathTime = 21;

            if (((app.btl_emy_no[idx - app.btl_ply_max] == 999) || (app.btl_emy_no[idx - app.btl_ply_max] == 999)) || ((app.btl_emy_no[idx - app.btl_ply_max] == 999) || (app.btl_emy_no[idx - app.btl_ply_max] == 999)))
            {
                app.btldeathTime = 42;
            }

            if (app.scr_hensu[317] == 999)
                app.btl_act_que_time_cnt[app.btl_ply_max + 1] = 0;

            // Only the first row whose flag is on and whose enemy number matches is counted. Its
            // counter goes up by one until it reaches the cap; for example, a cap of 5 takes 4 to
            // 5, and 5 stays at 5.
            for (i = 0; i < sub_quest_mon_cnt.GetLength(0); i++)
            {
                if ((app.scr_flg[sub_quest_mon_cnt[i, 1]] == 1) && (app.btl_emy_no[idx - app.btl_ply_max] == sub_quest_mon_cnt[i, 4]))
                {
                    if (app.scr_flg[sub_quest_mon_cnt[i, 3]] < sub_quest_mon_cnt[i, 2])
                        app.scr_flg[sub_quest_mon_cnt[i, 3]]++;

                    break;
                }
            }

            btl_emy_animation_req(idx - app.btl_ply_max, btl_emy_ani_idx_chk(app, idx, 5), 0.05f, 1);

            if (app.btl_efe_obj_id_emy[idx - app.btl_ply_max] != null)
            {
                GameObject.Destroy(app.btl_efe_obj_id_emy[idx - app.btl_ply_max]);
                app.btl_efe_obj_id_emy[idx - app.btl_ply_max] = null;
                if (GSYS.res_unload_req_flg != 1)
                    GSYS.res_unload_req_flg = 1;
            }


            // Clears the five think-target entries for this enemy and its think skill, so its dead
            // slot does not keep any earlier choice.
            for (i = 0; i < 5; i++)
            {
                app.emy_chk_think_target[idx - app.btl_ply_max, 0, i] = 0;
                app.emy_chk_think_skill[idx - app.btl_ply_max, 0] = -1;
            }
        }

        if (idx < app.btl_ply_max)
        {
            // Passes the now-zero HP, together with two per-character scr_hensu positions, to
            // sint_set2.
            sint_set2(app, app.scr_hensu, 394 + app.scr_hensu[269 + idx], 1115 + app.scr_hensu[269 + idx], app.btl_chr_hp[idx]);
        }

        // Any slot whose bit 67108864 in btl_chr_flg3 is tied to the dying slot through
        // madmaddo_idx has the bit cleared and the index reset to 0.
        for (i = 0; i < app.btl_chr_max; i++)
        {
            if ((app.btl_chr_flg3[i] & 67108864) != 0 && app.madmaddo_idx[i] == idx)
            {
                app.btl_chr_flg3[i] &= ~67108864;
                app.madmaddo_idx[i] = 0;
            }
        }

        if (blw_flg == true)
            app.btl_chr_flg[idx] |= 33554432;
        if (nopki_flg == true)
            app.btl_chr_flg3[idx] |= 128;
        if (swc_flg == true)
            app.btl_chr_flg3[idx] |= 16;
        if (vb_flg == true)
            app.btl_chr_flg3[idx] |= 4;
        if (rev_flg == true)
        {
            app.btl_chr_flg2[idx] |= 4;
            app.btl_chr_stat[idx] |= 16384;
        }

        // Over-kills on enemies add over_kill_num - 1 to counter 1009. over_kill_num is reset for
        // every slot, because the reward code above has already read it.
        if (app.over_kill_num[idx] > 1 && idx >= app.btl_ply_max)
        {
            Update_Counter(app, 1009, app.over_kill_num[idx] - 1);
        }
        app.over_kill_num[idx] = 0;
    }


    // Bonus item of a big enemy beaten on a monster group's ground: the rare drop of one of this
    // battle's monsters, starting from a random one; -1 off any group or when none has a rare drop.
    private int get_big_monster_item(gameSystem.GameLib app, int map_no, int group)
    {
        int i;
        int e;

        if (group < 0 || app.btl_emy_max <= 0)
            return -1;

        // The scan starts at a random enemy slot and wraps around. For example, 3 enemies with a
        // start of 2 check slots 2, 0, 1.
        e = srnd(app) % app.btl_emy_max;
        for (i = 0; i < app.btl_emy_max; i++)
        {
            if (app.monster_dat_tbl[(e + i) % app.btl_emy_max][17] != -1)
                return app.monster_dat_tbl[(e + i) % app.btl_emy_max][17];
        }
        return -1;
    }
}
