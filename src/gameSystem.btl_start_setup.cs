/*
 * Sets up a battle in two phase steps and picks each party member's default action weights.
 * pha_btl_ini2 builds the party and cannon combatants, places each enemy group on a grid of cells
 * 5–13, and may turn one enemy into a big or small variant. It then scales enemy stats by
 * difficulty and special flags, builds the enemies, and decides preemptive strike, ambush or an
 * instant skip of the battle. It ends by setting gamPha to 77 and drawing the loading screen.
 * pha_btl_ini3 sets gamPha to 34, slides the party in, resets the camera and picks the battle BGM.
 * Both steps read and write the shared GameLib state, mostly the scr_hensu and scr_flg arrays.
 */
using UnityEngine;

using UnityEngine.UI;

using System;



public partial class gameSystem
{
	/// <summary>
	/// Rows of (value compared with scr_hensu[317], BGM number), searched in pha_btl_ini3; when no
	/// row matches, BGM 1 is requested, so an empty table always gives BGM 1.
	/// </summary>
	private int[,]	btl_bgm_bos_tbl						= new int[0,0];
	/// <summary>
	/// Each row holds (percent, target) pairs that are rolled in order until one roll succeeds, so
	/// a row must contain a pair whose percent is 100.
	/// </summary>
	private sbyte[][]	btl_mon_tag_thk_tbl					= { new sbyte[] {100, 6} };	// placeholder: target row 0: always a random front member
	private int[]	btl_ptn_start						= {0};	// placeholder: character 0 only
	/// <summary>
	/// Indexed as [low byte of the monster kind, difficulty scr_flg[140], stat]; stats 0–5 are the
	/// HP, attack, defence, magic attack, magic defence and agility percentages, and columns 6–7
	/// are not read here.
	/// </summary>
	private int[,,]	emy_nanido_per_tbl					= { { {100, 100, 100, 100, 100, 100, 100, 100}, {100, 100, 100, 100, 100, 100, 100, 100}, {100, 100, 100, 100, 100, 100, 100, 100} } };	// placeholder: monster kind 0, difficulties 0-2 (2: じっくり), all 100%
	/// <summary>
	/// This table and the three below are percentages indexed by difficulty scr_flg[140]; 100
	/// leaves a value unchanged.
	/// </summary>
	private int[]	game_lv_def_late						= {100, 100, 100};	// placeholder: difficulties 0-2 (2: じっくり) at 100%
	private int[]	game_lv_late							= {100, 100, 100};	// placeholder: difficulties 0-2 (2: じっくり) at 100%
	private int[]	game_lv_spd_late						= {100, 100, 100};	// placeholder: difficulties 0-2 (2: じっくり) at 100%
	private int[]	slv_late								= {100, 100, 100};	// placeholder: difficulties 0-2 (2: じっくり) at 100%
	/// <summary>
	/// Cannon attack strength, indexed by scr_hensu[743].
	/// </summary>
	private int[]	taihou_str_tbl						= {1, 1};	// placeholder: cannon levels 0-1
    /// <summary>
    /// First setup step: creates all combatants, places enemies, applies variant and difficulty
    /// scaling, fills the action queue and decides how the battle opens. It must run before
    /// pha_btl_ini3, which reads btl_short_cut_num and fuiuchi_flg set here.
    /// </summary>
    void pha_btl_ini2(GameLib app)
    {
        int cnt, main, grp, idx, atk, atk_base, wep, wep_base, def, def_base, mdef, para_hp, para_hp_max, sp_max, sp, do_chk, taihou_str, mons, group_num, enemy_num, pos_try, max_lv, big_per, lv_sum, mon_hp, mon_sp, mon_agi, mon_type, hp_late, sp_late, spd_late, def_late, mdef_late, hp_per, atk_per, def_per, mat_per, mdef_per, agi_per, skill_no, tag_idx, tag_per, down_lv, up_type, rnd, sensei_per, fuiuti_per;

        bool chk_btl1 = false;

        narabi_chk(app);

        app.nor_atk_num = 1;

        app.battle_flg = false;

        // Builds one combatant per party slot, stopping at player_max or 5 slots, whichever comes
        // first.
        for (cnt = 0; cnt < 5; cnt += 1)
        {
            if (cnt == app.player_max)
            {
                break;
            }

            // scr_hensu[269 + slot] gives the character number; every per-character array below is
            // indexed by that number, not by the slot.
            main = app.scr_hensu[269 + cnt];

            // Attack, weapon, defence and magic defence are sums of several stat blocks. The
            // *_base copies keep the uncapped sums, and only the working values are capped at 999
            // below.
            atk = atk_base = app.scr_hensu[474 + main] + app.scr_hensu[562 + main] + app.scr_hensu[936 + main] + app.scr_hensu[968 + main];

            wep = wep_base = app.scr_hensu[498 + main] + app.scr_hensu[586 + main] + app.scr_hensu[960 + main];

            def = def_base = app.scr_hensu[490 + main] + app.scr_hensu[570 + main] + app.scr_hensu[944 + main] + app.scr_hensu[976 + main];

            mdef = app.scr_hensu[506 + main] + app.scr_hensu[578 + main] + app.scr_hensu[952 + main];

            if (def > 999)
            {
                def = 999;
            }

            if (atk > 999)
            {
                atk = 999;
            }

            if (wep > 999)
            {
                wep = 999;
            }

            // Equipment effect 74 halves the uncapped defence base and adds it to attack; e.g.
            // def_base 300 gives def 150 and attack +150.
            if (soubi_kouka_chk(app, cnt, 74) != 0)
            {
                def = def_base = def_base / 2;

                atk += def_base;
            }

            // The weapon's attack and the armour defence below are added after the 999 caps, so
            // the final values can exceed 999.
            if (app.scr_hensu[514 + main] >= 100)
            {
                atk += get_equ_wep_atk(app, main, 0);
            }

            if (app.scr_hensu[522 + main] >= 354)
            {
                // Armour ids start at 354 in amr_def_tbl; e.g. id 356 reads entry 2.
                def += amr_def_tbl[app.scr_hensu[522 + main] - 354];
            }

            para_hp = chr_para_get(app, main, 8);

            para_hp_max = chr_para_get(app, main, 6);

            sp_max = app.scr_hensu[418 + main] + app.scr_hensu[554 + main] + app.scr_hensu[730 + main];

            sp = app.scr_hensu[410 + main];

            // Kind 0 is a party member. The id -(1+main) is negative, e.g. -1 for character 0, and
            // the character level at scr_hensu[738+main] is passed as well.
            btl_chr_make(app, 0, para_hp, para_hp_max, sp_max, sp, atk, atk_base, def, def_base, wep, wep_base, mdef, -(1 + main), btl_ptn_start[main], app.scr_hensu[1040 + main], 1, cnt, app.scr_hensu[738 + main], 0);

            jskill_chk(app, cnt);

            // Equipment effect 82 returns 1 or 2, which set bit 16 or bit 4 of btl_chr_flg3; any
            // other value sets neither.
            do_chk = soubi_kouka_chk(app, cnt, 82);

            if (do_chk == 1)
            {
                app.btl_chr_flg3[cnt] |= 16;
            }
            else if (do_chk == 2)
            {
                app.btl_chr_flg3[cnt] |= 4;
            }

            // Effect 18 restores full HP and SP, then writes them back to the persistent stats so
            // the restored values outlast the battle.
            if (soubi_kouka_chk(app, cnt, 18) != 0)
            {
                app.btl_chr_hp[cnt] = app.btl_chr_hp_write[cnt] = app.btl_chr_hp_max[cnt];

                app.btl_chr_sp[cnt] = app.btl_chr_sp_write[cnt] = app.btl_chr_sp_max[cnt];

                sint_set2(app, app.scr_hensu, 394 + main, 1115 + main, app.btl_chr_hp[cnt]);

                app.scr_hensu[410 + main] = (short)(app.btl_chr_sp[cnt]);
            }

            do_chk = soubi_kouka_chk(app, cnt, 19);

            if (do_chk != 0)
            {
                para_all_up_set(app, cnt, do_chk, 20);
            }

            // Character 2 is drawn larger. Scale grows by 0.0575 per slot, from 2.17 in slot 0 up
            // to 2.4 in slot 4; other characters go from 1.265 to 1.495. The _kp arrays keep the
            // base scale.
            if (main == 2)
            {
                app.btl_chr_scale_kp[cnt, 0] = app.btl_chr_scale_kp[cnt, 1] = app.btl_chr_scale[cnt, 0] = app.btl_chr_scale[cnt, 1] = 2.4f - 0.0575f * (5 - (cnt + 1));
            }
            else
            {
                app.btl_chr_scale_kp[cnt, 0] = app.btl_chr_scale_kp[cnt, 1] = app.btl_chr_scale[cnt, 0] = app.btl_chr_scale[cnt, 1] = 1.495f - 0.0575f * (5 - (cnt + 1));
            }

            app.btl_chr_scale_kp[cnt, 2] = app.btl_chr_scale[cnt, 2] = 1.0f;
        }

        // The cannon is made as kind 2 with 9999999 HP and 9999 SP, so its attack comes from
        // taihou_str_tbl.
        taihou_str = taihou_str_tbl[app.scr_hensu[743]];

        btl_chr_make(app, 2, 9999999, 9999999, 9999, 9999, taihou_str, taihou_str, 1, 1, 1, 1, 30, -1, -1, 0, 1, 0, 99, 0);

        // Action weights depend on the mind and strength values just set by btl_chr_make, so this
        // must follow the party loop.
        btl_brain_set(app);

        app.battle_flg = true;

        mons = app.scr_hensu[317] ;

        enemy_num = 0;

        int address = 0 ;

        // On a retry, now_monster_set is skipped, so the previous battle's monster groups are
        // kept.
        if (app.btl_retry_flg == 0)
        {
            now_monster_set(app, mons, 0) ;
        }

        monster_set(app, mons) ;
        btl_mon_name_get(app, mons);
        area_data_del(app, -1);

        group_num = 0;

        app.wlong_emy_num = 0;

        // Counts the groups in use (not -1); group_num decides below whether a lone group is
        // centred.
        for (grp = 0; grp < 4; grp += 1)
        {
            if (app.now_monster_group_tbl[grp] != -1)
            {
                group_num += 1;
            }
        }

        max_lv = 0;

        app.leader_kouka = -1;

        app.middle_emy_flg = false;

        app.big_emy_flg = app.emy_heni_flg = app.emy_taru_iwa_flg = app.leader_emy_flg = false;

        // Counts battles since the last variant enemy; the variant chance below grows with it, and
        // it is reset to 0 once a variant appears.
        app.scr_hensu[1058]++;

        for (grp = 0; grp < 4; grp += 1)
        {
            // enemy_num only grows at the end of this block, so when a group is skipped with
            // continue, the next group reuses the same monster_dat_tbl row and slot.
            if (app.now_monster_group_tbl[grp] >= 0)
            {
                idx = enemy_num;

                // Values below 250 get random or preset placement; 250 and above use fixed cells
                // 5, 6, 8, 9 by group.
                if (app.scr_hensu[317] < 250)
                {
                    if (app.btl_retry_flg == 0)
                    {
                        // A preset placement table is used when scr_hensu[276] is 0 and
                        // btl_emy_pos_num is set; a -1 entry leaves that group out.
                        if (app.scr_hensu[276] == 0 && app.btl_emy_pos_num >= 0)
                        {
                            if (app.emy_pos_set_area[app.btl_emy_pos_num, grp] == -1)
                            {
                                continue ;
                            }

                            address = app.emy_pos_set_area[app.btl_emy_pos_num, grp] ;
                        }
                        else
                        {
                            pos_try = 0;

                            if (area_free_chk(app, app.monster_dat_tbl[idx][1], group_num) == 0)
                            {
                                continue ;
                            }

                            if (app.monster_dat_tbl[idx][1] == 4)
                            {
                                // Size 4 accepts only offset 0 (address 5), where both row and
                                // column are 0, and needs cells 5 and 8 free; a roll of 0–5 gives
                                // 0 one time in six.
                                do
                                {
                                    address = 5 + (int)((double)srnd(app) % 6) ;
                                    pos_try ++ ;

                                    if(pos_try >= 200)
                                    {
                                        break ;
                                    }
                                }
                                while ((address - 5) % 3 != 0 || (address - 5) / 3 != 0 || area_chr_chk(app, address, 1) != 0 || area_chr_chk(app, address + 3, 1) != 0) ;
                            }
                            else if (app.monster_dat_tbl[idx][1] == 3)
                            {
                                // Size 3 accepts column 1 only, so address 6 or 9; cells address
                                // and address-1 must both be free.
                                do
                                {
                                    address = 5 + (int)((double)srnd(app) % 6) ;
                                    pos_try ++ ;

                                    if(pos_try >= 200)
                                    {
                                        break ;
                                    }
                                }
                                while ((address - 5) % 3 != 1 || area_chr_chk(app, address, 1) != 0 || area_chr_chk(app, address - 1, 1) != 0) ;
                            }
                            else if (idx == 0)
                            {
                                // The first monster goes to cell 5 or 6 without any occupancy
                                // check.
                                address = 5 + (int)((double)srnd(app) % 2) ;
                            }
                            else if (app.monster_dat_tbl[idx][1] == 1)
                            {
                                // Offsets in column 2 or row 2 are rejected, leaving cells 5, 6, 8
                                // and 9; the chosen cell must be empty.
                                do
                                {
                                    address = 5 + (int)((double)srnd(app) % 9) ;
                                    pos_try ++ ;

                                    if(pos_try >= 200)
                                    {
                                        break ;
                                    }
                                }
                                while ((address - 5) % 3 == 2 || (address - 5) / 3 == 2 || area_chr_chk(app, address, 1) != 0) ;
                            }
                            else
                            {
                                do
                                {
                                    address = 5 + (int)((double)srnd(app) % 9) ;
                                    pos_try ++ ;

                                    if(pos_try >= 200)
                                    {
                                        break ;
                                    }
                                }
                                while ((address - 5) % 3 == 2 || (address - 5) / 3 == 2 || area_chr_chk(app, address, 1) != 0) ;
                            }

                            // A battle with a single group puts it at cell 9, even over a found
                            // cell.
                            if (group_num <= 1 && grp == 0)
                            {
                                address = 9 ;
                            }

                            if (pos_try >= 200)
                            {
                                continue ;
                            }
                        }
                    }
                    else if (app.mon_set_area_tbl[idx] >= 0)
                    {
                        address = app.mon_set_area_tbl[idx] ;
                    }
                    else
                    {
                        continue ;
                    }
                }
                else
                {
                    // Only grp 0–3 are reached, so only cells 5, 6, 8 and 9 are used.
                    int[] position_num = { 0, 1, 3, 4, 6, 7 } ;

                    address = 5 + position_num[grp] ;
                }

                app.big_emy_flg = app.big_emy_flg2 = false;

                // Saves the cell for retries and for the stat loop below, which reads placement
                // from this table.
                app.mon_set_area_tbl[idx] = (short)address;

                // The table scale is a percentage, raised by 1.5× except for value 999; e.g. 80
                // gives 1.2.
                if (app.scr_hensu[317] == 999 || app.scr_hensu[317] == 999)
                {
                    app.btl_chr_scale[(idx + app.btl_ply_max), 0] = app.monster_dat_tbl[idx][2] / 100f;

                    app.btl_chr_scale[(idx + app.btl_ply_max), 1] = app.monster_dat_tbl[idx][2] / 100f;
                }
                else
                {
                    app.btl_chr_scale[(idx + app.btl_ply_max), 0] = (app.monster_dat_tbl[idx][2] * 1.5f) / 100f;

                    app.btl_chr_scale[(idx + app.btl_ply_max), 1] = (app.monster_dat_tbl[idx][2] * 1.5f) / 100f;
                }

                app.btl_chr_scale[(idx + app.btl_ply_max), 2] = 1.0f;

                // Enemy combatant indices follow the party, so monster idx is combatant idx +
                // btl_ply_max.
                area_emy_idx_set(app, address, (idx + app.btl_ply_max), app.monster_dat_tbl[idx][1]);

                if (app.btl_retry_flg == 0)
                {
                    app.kp_small_emy_flg[idx] = app.kp_big_emy_flg[idx] = app.kp_leader_emy_flg[idx] = app.kp_kachin_emy_flg[idx] = false;
                }

                // Under scr_flg[142] with scr_hensu[18]*3 + scr_hensu[19] equal to 11, every enemy
                // gets the 134217728 flag, whose stats are reworked below.
                if (app.scr_flg[142] == 1 && (app.scr_hensu[18] * 3 + app.scr_hensu[19] == 11))
                {
                    app.btl_chr_flg2[(idx + app.btl_ply_max)] |= 134217728 ;

                    app.kp_kachin_emy_flg[idx] = true;

                    app.emy_heni_flg = true;
                }
                else
                {
                    if (app.btl_esc_flg && player_num_get(app) >= 3 && app.now_monster_group_tbl[grp] != 999)
                    {
                        // chk_btl1 allows at most one variant enemy per battle.
                        if (!chk_btl1)
                        {
                            do_chk = 0;

                            bool kp_tire = false;
                            bool kp_iwa = false;

                            if (do_chk != -1)
                            {
                                if (app.btl_retry_flg == 0)
                                {
                                    // Equipment effect 85 gives a flat percent chance to force the
                                    // big variant.
                                    if (srnd(app) % 100 < soubi_kouka_chk(app, -1, 85))
                                    {
                                        kp_tire = true;
                                    }

                                    // After more than two battles without a variant the chance is
                                    // 4% per battle, capped at 100; e.g. 10 battles gives 40%. A
                                    // roll below KEY_DIR_ANA_ALL picks big, otherwise small.
                                    if (!kp_tire && app.scr_hensu[1058] > 2)
                                    {
                                        big_per = app.scr_hensu[1058] * 4;

                                        if (big_per < 0)
                                        {
                                            app.scr_hensu[1058] = 0;
                                        }

                                        if (big_per >= 100)
                                        {
                                            big_per = 100;
                                        }

                                        if (srnd(app) % 100 < big_per)
                                        {
                                            if (srnd(app) % 100 < KEY_DIR_ANA_ALL)
                                            {
                                                kp_tire = true;
                                            }
                                            else
                                            {
                                                kp_iwa = true;
                                            }
                                        }
                                    }
                                }

                                // On a retry the check only repeats a variant this monster had
                                // before, so the same enemy returns changed.
                                if (srnd(app) % KEY_DIR_16 <= do_chk && app.btl_retry_flg == 0 || (app.btl_retry_flg != 0 && (app.kp_big_emy_flg[idx] || app.kp_small_emy_flg[idx]) || (kp_tire || kp_iwa)))
                                {
                                    chk_btl1 = true;

                                    // Big variant: 70% by default, never if it was small before or
                                    // small was forced, always if it was big before or big was
                                    // forced.
                                    if ((srnd(app) % 100 < 70 && !app.kp_small_emy_flg[idx] && !kp_iwa) || (app.kp_big_emy_flg[idx] || kp_tire))
                                    {
                                        // Big variants lower btl_short_cut_num by 5, pushing
                                        // against the instant-skip check, and are tinted red (1,
                                        // 0.1, 0.1).
                                        app.btl_short_cut_num -= 5;

                                        app.btl_chr_flg2[(idx + app.btl_ply_max)] |= 4194304 ;

                                        app.btl_chr_col[(idx + app.btl_ply_max), 0] = 1.0f;

                                        app.btl_chr_col[(idx + app.btl_ply_max), 1] = app.btl_chr_col[(idx + app.btl_ply_max), 2] = 0.1f;

                                        // Sizes 1, 2 and 4 grow by 1.1×, the others by 1.2×.
                                        if (app.monster_dat_tbl[idx][1] == 1)
                                        {
                                            app.btl_chr_scale[(idx + app.btl_ply_max), 0] *= 1.1f;
                                            app.btl_chr_scale[(idx + app.btl_ply_max), 1] *= 1.1f;
                                        }
                                        else if (app.monster_dat_tbl[idx][1] == 4)
                                        {
                                            app.btl_chr_scale[(idx + app.btl_ply_max), 0] *= 1.1f;
                                            app.btl_chr_scale[(idx + app.btl_ply_max), 1] *= 1.1f;
                                        }
                                        else if (app.monster_dat_tbl[idx][1] == 2)
                                        {
                                            app.btl_chr_scale[(idx + app.btl_ply_max), 0] *= 1.1f;
                                            app.btl_chr_scale[(idx + app.btl_ply_max), 1] *= 1.1f;
                                        }
                                        else
                                        {
                                            app.btl_chr_scale[(idx + app.btl_ply_max), 0] *= 1.2f;
                                            app.btl_chr_scale[(idx + app.btl_ply_max), 1] *= 1.2f;
                                        }

                                        app.big_emy_flg = true;

                                        app.emy_heni_flg = true;

                                        app.kp_big_emy_flg[idx] = true;
                                    }
                                    else
                                    {
                                        // Small variant: 16777216 flag, blue tint (0.4, 0.4, 1.0)
                                        // and 0.75× scale.
                                        app.btl_chr_flg2[(idx + app.btl_ply_max)] |= 16777216 ;

                                        app.btl_chr_col[(idx + app.btl_ply_max), 0] = app.btl_chr_col[(idx + app.btl_ply_max), 1] = 0.4f;

                                        app.btl_chr_col[(idx + app.btl_ply_max), 2] = 1.0f;

                                        app.btl_chr_scale[(idx + app.btl_ply_max), 0] *= 0.75f;

                                        app.btl_chr_scale[(idx + app.btl_ply_max), 1] *= 0.75f;

                                        app.kp_small_emy_flg[idx] = true;

                                        app.emy_heni_flg = true;
                                    }

                                    app.scr_hensu[1058] = 0;
                                }
                            }
                        }
                    }
                }

                // Copies the final scale into the kept scale so later changes can be undone.
                app.btl_chr_scale_kp[(idx + app.btl_ply_max), 0] = app.btl_chr_scale[(idx + app.btl_ply_max), 0];
                app.btl_chr_scale_kp[(idx + app.btl_ply_max), 1] = app.btl_chr_scale[(idx + app.btl_ply_max), 1];
                app.btl_chr_scale_kp[(idx + app.btl_ply_max), 2] = app.btl_chr_scale[(idx + app.btl_ply_max), 2];

                if (max_lv < app.btl_emy_lv[enemy_num])
                {
                    max_lv = app.btl_emy_lv[enemy_num];
                }

                enemy_num += 1;
            }
        }

        app.takara_num = 0;

        // More party members than enemies raises the skip score; e.g. 4 players against 2 enemies
        // adds 2.
        app.btl_short_cut_num += (short)(app.btl_ply_max - enemy_num);

        lv_sum = 0;

        for (cnt = 0; cnt < app.btl_ply_max; cnt += 1)
        {
            // Levels are stored 0-based, hence +1; e.g. levels 9 and 19 average to (10+20)/2 = 15.
            lv_sum += app.scr_hensu[738 + app.scr_hensu[269 + cnt]] + 1;
        }

        app.btl_chr_lv_ave = (sbyte)(lv_sum / app.btl_ply_max);

        // Enemy maximum level scaled by the difficulty's slv_late percentage.
        app.btl_emy_max_lv = (sbyte)(max_lv * slv_late[(int)(app.scr_flg[140])] / 100);

        // The level gap is added only when btl_esc_flg is set and save bit 1 of
        // sys_save[KEY_DIR_31] is on; otherwise the whole score, including the variant's -5, is
        // reset to 0.
        if (app.btl_esc_flg && (app.sys_save[KEY_DIR_31] & 1) != 0)
        {
            app.btl_short_cut_num += (short)(lv_sum / app.btl_ply_max - max_lv * slv_late[(int)(app.scr_flg[140])] / 100);
        }
        else
        {
            app.btl_short_cut_num = 0;
        }

        app.fast_emy_num = 0;

        for (grp = 0; grp < 4; grp += 1)
        {
            // idx is taken from btl_chr_max - btl_ply_max rather than from grp, so each pass uses
            // the next monster row only as btl_chr_max grows; enemies with no saved cell are left
            // out.
            if (app.now_monster_group_tbl[grp] >= 0 && app.mon_set_area_tbl[app.btl_chr_max - app.btl_ply_max] >= 0)
            {
                idx = app.btl_chr_max - app.btl_ply_max;

                mon_hp = app.monster_dat_tbl[idx][6];

                mon_sp = app.monster_dat_tbl[idx][7];

                mon_agi = app.monster_dat_tbl[idx][KEY_DIR_SC_UP];

                address = app.mon_set_area_tbl[idx];

                mon_type = app.monster_dat_tbl[idx][1];

                // A lone group is centred on cell 9 unless its type is 8.
                if (group_num <= 1 && grp == 0 && mon_type != 8)
                {
                    address = 9;
                }

                // Bit 1 of the KEY_DIR_7 column multiplies HP and SP by 10.
                if ((app.monster_dat_tbl[idx][KEY_DIR_7] & 1) != 0)
                {
                    mon_hp *= 10;

                    mon_sp *= 10;
                }

                int monster_str_kp = 100 ;

                mdef_late = monster_str_kp;
                def_late = monster_str_kp;
                hp_late = monster_str_kp;
                spd_late = monster_str_kp;
                sp_late = monster_str_kp;

                int emy_nanido = 100 ;

                agi_per = emy_nanido;
                mdef_per = emy_nanido;
                mat_per = emy_nanido;
                def_per = emy_nanido;
                atk_per = emy_nanido;
                hp_per = emy_nanido;

                // Per-stat difficulty percentages, read from the low byte of the monster kind and
                // the difficulty.
                hp_per = emy_nanido_per_tbl[app.monster_dat_tbl[idx][0] >= 0 ? app.monster_dat_tbl[idx][0] & 0xff : -1, app.scr_flg[140], 0];

                atk_per = emy_nanido_per_tbl[app.monster_dat_tbl[idx][0] >= 0 ? app.monster_dat_tbl[idx][0] & 0xff : -1, app.scr_flg[140], 1];

                def_per = emy_nanido_per_tbl[app.monster_dat_tbl[idx][0] >= 0 ? app.monster_dat_tbl[idx][0] & 0xff : -1, app.scr_flg[140], 2];

                mat_per = emy_nanido_per_tbl[app.monster_dat_tbl[idx][0] >= 0 ? app.monster_dat_tbl[idx][0] & 0xff : -1, app.scr_flg[140], 3];

                mdef_per = emy_nanido_per_tbl[app.monster_dat_tbl[idx][0] >= 0 ? app.monster_dat_tbl[idx][0] & 0xff : -1, app.scr_flg[140], 4];

                agi_per = emy_nanido_per_tbl[app.monster_dat_tbl[idx][0] >= 0 ? app.monster_dat_tbl[idx][0] & 0xff : -1, app.scr_flg[140], 5];

                // The rate values start at 100 and are scaled by the difficulty tables; e.g. a 150
                // entry gives 150.
                sp_late = sp_late * game_lv_late[(int)(app.scr_flg[140])] / 100;

                spd_late = spd_late * game_lv_spd_late[(int)(app.scr_flg[140])] / 100;

                hp_late = hp_late * game_lv_late[(int)(app.scr_flg[140])] / 100;

                def_late = def_late * game_lv_def_late[(int)(app.scr_flg[140])] / 100;

                mdef_late = mdef_late * game_lv_def_late[(int)(app.scr_flg[140])] / 100;

                mdef_late = mdef_late * 100 / 100;

                def_late = def_late * 100 / 100;

                // 20971520 is 4194304 + 16777216, so this matches either variant flag; the big one
                // is tested inside.
                if ((app.btl_chr_flg2[(idx + app.btl_ply_max)] & 20971520) != 0)
                {
                    if ((app.btl_chr_flg2[(idx + app.btl_ply_max)] & 4194304) != 0)
                    {
                        // Big variant: HP, attack and magic attack ×2, defences ×1.35 and agility
                        // ×0.75; e.g. hp_per 100 becomes 200. Type 0 is raised to 1.
                        hp_per = hp_per * 200 / 100;

                        atk_per = atk_per * 200 / 100;

                        def_per = def_per * 135 / 100;

                        mat_per = mat_per * 200 / 100;

                        mdef_per = mdef_per * 135 / 100;

                        agi_per = agi_per * 75 / 100;

                        sp_late = 200;

                        spd_late = 75;

                        hp_late = 200;

                        def_late = 135;

                        mdef_late = 200;

                        if (mon_type == 0)
                        {
                            mon_type = 1;
                        }
                    }
                    else
                    {
                        // Small variant: defences ×0.75 and agility ×2.
                        def_per = def_per * 75 / 100;

                        mdef_per = mdef_per * 75 / 100;

                        agi_per = agi_per * 200 / 100;

                        def_late = 75;

                        spd_late = 200;
                    }
                }

                // Under scr_flg[142], each point of scr_hensu[19] adds 8 to every rate.
                if (app.scr_flg[142] == 1)
                {
                    sp_late += app.scr_hensu[19] * 8;

                    spd_late += app.scr_hensu[19] * 8;

                    hp_late += app.scr_hensu[19] * 8;

                    def_late += app.scr_hensu[19] * 8;

                    mdef_late += app.scr_hensu[19] * 8;
                }

                if ((app.btl_chr_flg2[(idx + app.btl_ply_max)] & 134217728) != 0)
                {
                    app.monster_dat_tbl[idx][9] = -1;

                    if (mon_hp >= 10)
                    {
                        hp_late = 10;
                    }
                }

                if (app.scr_hensu[317] == 999 || app.scr_hensu[317] == 999 || app.scr_hensu[317] == 999 || app.scr_hensu[317] == 999)
                {
                    def_late = hp_late = spd_late = sp_late = monster_str_kp;

                    if (mon_hp == 0)
                    {
                        mon_hp = 9999999;
                    }
                }

                // With scr_flg[29] set and value 253, the stats are multiplied hugely; e.g. hp_per
                // 2000000 is 20000×.
                if (app.scr_flg[29] != 0 && app.scr_hensu[317] == 253)
                {
                    agi_per = 1000000;

                    hp_per = 2000000;

                    def_per = 10000;

                    mdef_per = 10000;

                    atk_per = 100000;

                    mat_per = 100000;

                    sp_late = 1000000;

                    spd_late = 1000000;

                    hp_late = 2000000;

                    def_late = 10000;

                    mdef_late = 100000;
                }

                if (app.monster_dat_tbl[idx][9] == -1)
                {
                    def_per = 100;

                    mdef_per = 100;

                    def_late = 100;
                }

                mon_zukan_set(app, app.now_monster_group_tbl[grp], 1);

                // Enemies reported by hanten_emy_chk are mirrored by negating the x scale before
                // it is kept.
                if (hanten_emy_chk(app.monster_dat_tbl[idx][0] >= 0 ? app.monster_dat_tbl[idx][0]&0xff : -1) != 0)
                {
                    app.btl_chr_scale[(idx + app.btl_ply_max), 0] *= -1.0f;
                }

                app.btl_chr_scale_kp[(idx + app.btl_ply_max), 0] = app.btl_chr_scale[(idx + app.btl_ply_max), 0];

                app.btl_chr_scale_kp[(idx + app.btl_ply_max), 1] = app.btl_chr_scale[(idx + app.btl_ply_max), 1];

                app.btl_chr_scale_kp[(idx + app.btl_ply_max), 2] = app.btl_chr_scale[(idx + app.btl_ply_max), 2];

                // Kind 1 is an enemy. Each stat is the table value times its percentage / 100;
                // e.g. 500 HP at hp_per 200 gives 1000.
                btl_chr_make(app, 1, mon_hp * hp_per / 100, mon_hp * hp_per / 100, mon_sp * sp_late / 100, mon_sp * sp_late / 100, app.monster_dat_tbl[idx][8] * atk_per / 100, app.monster_dat_tbl[idx][8] * atk_per / 100, app.monster_dat_tbl[idx][9] * def_per / 100, 0, app.monster_dat_tbl[idx][10] * mat_per / 100, app.monster_dat_tbl[idx][11] * mdef_per / 100, mon_agi * agi_per / 100, app.monster_dat_tbl[idx][0], 0, 0, mon_type, address, 0, app.monster_dat_tbl[idx][KEY_DIR_7]);

                // btl_chr_max - 1 is the combatant just made.
                area_emy_idx_set(app, address, app.btl_chr_max - 1, app.monster_dat_tbl[idx][1]);

                app.btl_emy_no[idx] = app.now_monster_group_tbl[grp];

                // A skill column of 0 means no skill; otherwise the skill number is the value
                // minus 1.
                skill_no = app.monster_dat_tbl[idx][KEY_DIR_6] - 1;

                if (app.monster_dat_tbl[idx][KEY_DIR_6] != 0)
                {
                    monster_skill_tbl_set(app, idx, skill_no, 5);
                }

                app.btl_mst_thk[idx] = (short)(app.monster_dat_tbl[idx][KEY_DIR_5]);

                tag_idx = 0;

                // Rolls each (percent, target) pair of the row in turn; the first success picks
                // the target at tag_idx + 1.
                while (true)
                {
                    tag_per = btl_mon_tag_thk_tbl[btl_mon_thk_tbl[app.btl_mst_thk[idx]][0]][tag_idx];

                    if (srnd(app) % 100 < tag_per)
                    {
                        break;
                    }

                    tag_idx += 2;
                }

                app.btl_mst_tag_thk[idx] = btl_mon_tag_thk_tbl[btl_mon_thk_tbl[app.btl_mst_thk[idx]][0]][(tag_idx + 1)];

                app.btl_mst_zoku[idx] = (sbyte)(app.monster_dat_tbl[idx][KEY_DIR_SC_DN]);

                jskill_chk(app, (idx + app.btl_ply_max));

                app.btl_mst_max += 1;

                app.fast_emy_num += 1;
            }
        }

        // Equipment effect 50 lowers every enemy, and it makes the up_type passed below 24.
        down_lv = soubi_kouka_chk(app, -1, 50);

        up_type = 0 ;

        if (down_lv != 0)
        {
            for (cnt = app.btl_ply_max; cnt < app.btl_chr_max; cnt += 1)
            {
                para_all_down_set(app, cnt, down_lv, 100, 0, 0);

                up_type = 24 ;
            }
        }

        // Under scr_flg[142], code 1 raises every enemy by 25; code 4 turns the party around by
        // negating their x scale.
        if (app.scr_flg[142] == 1)
        {
            if (app.scr_hensu[18] * 3 + app.scr_hensu[19] == 1)
            {
                for (cnt = (app.btl_ply_max); cnt < app.btl_chr_max; cnt += 1)
                {
                    para_all_up_set(app, cnt, 25, up_type);
                }
            }
            else if (app.scr_hensu[18] * 3 + app.scr_hensu[19] == 4)
            {
                for (cnt = 0; cnt < (app.btl_ply_max); cnt += 1)
                {
                    app.btl_chr_vector[cnt] = (sbyte)(1);

                    M_postScale(0 + app.scr_hensu[269 + cnt], app.btl_chr_scale[cnt, 0]*-1.0f, app.btl_chr_scale[cnt, 1], app.btl_chr_scale[cnt, 2]);
                }
            }
        }

        btl_chr_pos_set(app);

        obj_size_set(app);

        btl_cam_alpha_tra_reset(app, 0);

        que_tbl_fset(app, 0, 0, (app.btl_chr_max));

        // The start time is the mean agility of the first and last queued combatants; e.g. 40 and
        // 60 give 50. Every counter starts at that value times KEY_DIR_ANA_ALL.
        app.btl_act_stn_time = (short)((app.btl_chr_agl[app.btl_act_que_tbl[0]] + app.btl_chr_agl[(int)app.btl_act_que_tbl[(app.btl_chr_max - 1)]]) / 2);

        for (cnt = 0; cnt < (app.btl_chr_max); cnt += 1)
        {
            app.btl_act_que_time_cnt[cnt] = app.btl_act_stn_time * KEY_DIR_ANA_ALL;

            // One extra random draw per combatant, which moves the random sequence on before the
            // opening roll.
            srnd(app);
        }

        // With the default 10 and 2, a roll of 0–9 gives a preemptive strike and 10–11 an ambush.
        rnd = srnd(app) % 100;

        if (app.btl_esc_flg && app.btl_retry_flg == 0 && app.btl_short_cut_num < KEY_DIR_2)
        {
            sensei_per = 10;
            fuiuti_per = 2;

            // Equipment effect 2 sets the threshold above the roll, which guarantees a preemptive
            // strike.
            if (srnd(app) % 100 < soubi_kouka_chk(app, -1, 2))
            {
                sensei_per = rnd + 1;
            }

            // symbol_sensei_flg: 1 removes the ambush, 2 forces a preemptive strike, 3 removes it,
            // and 4 sets the roll to 11, which forces an ambush.
            if (app.symbol_sensei_flg == 1)
            {
                fuiuti_per = 0;
            }
            else if (app.symbol_sensei_flg == 2)
            {
                sensei_per = rnd + 1;
            }
            else if (app.symbol_sensei_flg == 3)
            {
                sensei_per = 0;
            }
            else if (app.symbol_sensei_flg == 4)
            {
                rnd = sensei_per + 1;
            }
        }
        else
        {
            // Without the conditions neither opening can happen: rolls 0–99 are never below -200.
            sensei_per = -200;
            fuiuti_per = 0;
        }

        // A retry repeats the last opening; e.g. with -200 the roll becomes -201 for a preemptive
        // strike, or -199 < -198 for an ambush.
        if (app.btl_retry_flg != 0)
        {
            if (app.sensei_flg)
            {
                rnd = sensei_per - 1;
            }
            else if (app.fuiuchi_flg)
            {
                rnd = sensei_per + 1;
                fuiuti_per = 2;
            }
        }

        if (rnd < sensei_per)
        {
            btl_que_tbl_set(app, 1);

            btl_msg_log_set(app, string.Empty, "先制攻撃！", 20);

            app.sensei_flg = true;
        }
        else if (rnd < sensei_per + fuiuti_per && !app.big_emy_flg && player_num_get(app) >= 4)
        {
            btl_que_tbl_set(app, 2);

            btl_msg_log_set(app, string.Empty, "不意をつかれた！", 20);

            app.fuiuchi_flg = true;
        }
        else
        {
            btl_que_tbl_set(app, 0);
        }

        act_tbl_copy(app);

        // Effect 83 lets that member act at once. Members with a 48896 status bit or under a fifth
        // of max HP (e.g. below 100 of 500) play animation 7.
        for (cnt = 0; cnt < app.btl_ply_max; cnt += 1)
        {
            if (soubi_kouka_chk(app, cnt, 83) != 0)
            {
                app.btl_act_que_time_cnt[cnt] = 0;
            }

            if ((app.btl_chr_stat[cnt] & 48896) != 0 || app.btl_chr_hp[cnt] < app.btl_chr_hp_max[cnt] / 5)
            {
                btl_animation_req(app.scr_hensu[269 + cnt], 7, 0.0f, 0) ;
            }
        }

        app.result_start_flg = false;

        app.btl_menu_move_time = 0;

        app.btl_pha = 0;

        // A skip score of KEY_DIR_2 or more ends the battle at once: every enemy is set dead and
        // the phase jumps to 5.
        if (app.btl_short_cut_num >= KEY_DIR_2)
        {
            btl_data_ini(app);

            for (cnt = app.btl_ply_max; cnt < (app.btl_chr_max); cnt += 1)
            {
                btl_death_set(app, cnt, 1);

                app.btl_chr_flg[cnt] &= -33;

                app.btl_chr_flg3[cnt] &= -33;
            }

            app.btldeathTime = 0;

            shared_data.btl_scr_ofs_x = shared_data.btl_scr_ofs_spd = 0;

            app.btl_pha = 5;

            btl_msg_log_clear(app);

            app.kibako_set_flg = false;

            app.kibako_open_flg = false;

            app.takara_num = 0;

            app.sftKeyChg2 = 0;

            app.get_exp_late = app.get_gold_late = app.get_exp_late2 = app.get_gold_late2 = 1;
        }

        app.sync_time = 80;

        app.command_ini_wait_time = 4;

        GSYS.res_unload_req_flg = 1;

        app.gamPha = 77;

        __setColor(app, 0);

        // Clears the 960×640 screen in the colour chosen by __setColor before the loading display.
        _fillRect(0, 0, 960, 640);

        draw_now_loading(app, app.sysTim, icade_col_par_get());
    }

    /// <summary>
    /// Second setup step, run after pha_btl_ini2: starts the entry motion, voice, camera and battle
    /// BGM, and sets gamPha to 34.
    /// </summary>
    void pha_btl_ini3(GameLib app)
    {
        app.gamPha = 34;

        int time, cnt ;

        // Unless the battle was skipped, each party model is moved 5 units left and
        // btl_chr_trans_req_set moves it back to its old position after a wait of 8.
        if (app.btl_short_cut_num < KEY_DIR_2)
        {
            app.btl_start_mov_wait = 8;

            for (time = 0; time < app.btl_chr_max; time += 1)
            {
                if (time < app.btl_ply_max)
                {
                    if (GSYS.cobj_data_obj[(0 + app.scr_hensu[269 + time])] != null)
                    {
                        Vector3 position = GSYS.cobj_data_obj[(0 + app.scr_hensu[269 + time])].transform.position ;

                        GSYS.cobj_data_obj[(0 + app.scr_hensu[269 + time])].transform.position = new Vector3(position.x - 5f, position.y, position.z);

                        btl_chr_trans_req_set(app, time, position, 20, app.btl_start_mov_wait, 0);
                    }
                }
            }
        }
        else
        {
            app.btl_start_mov_wait = 0;
        }

        // Voice data is loaded only on a fresh battle, not on a retry.
        if (app.btl_retry_flg == 0)
        {
            btl_voi_data_set(app, app.scr_hensu[317]);
        }

        app.btl_in_voi_req_flg = false;

        // An ambush requests the battle-entry voice.
        if (app.fuiuchi_flg)
        {
            app.btl_in_voi_req_flg = true;
        }

        app.btl_gcam_type = -1;

        app._up = new Vector3(0, 1.0f, 0);

        set_3d_camera(app, 0, 0, 0, 0);
        // The battle's default camera, which the effects' camera scripts go back to.
        def_cam_pos = _cam;
        def_cam_rot = _rot;

        app.btl_start_mov = true;

        app.gcam_angle = 6;

        app.gcam_angle_add = -0.01f;

        app.chr_move_flg = false;

        app.kp_ye_cam = new Vector3(0, 0, 0);

        player_move_flg = 0;

        GSYS.btl_release_tex_flg2 = false;

        btl_chr_icade_reset(app);

        // Finalizers run between the two collections, so objects they release are freed by the
        // second pass.
        System.GC.Collect();

        System.GC.WaitForPendingFinalizers();
        System.GC.Collect();

        draw_now_loading(app, app.sysTim, icade_col_par_get());

        GSYS.res_unload_req_flg = 1;

        // Keeps the BGM playing before the battle so it can be restored afterwards.
        app.bk_bgm2 = shared_data.bgm_no;

        time = btl_bgm_bos_tbl.GetLength(0);

        // Linear search for the first row whose column 0 matches scr_hensu[317]; cnt equals time
        // when none matches.
        for (cnt = 0; cnt < time; cnt += 1)
        {
            if (btl_bgm_bos_tbl[cnt, 0] == app.scr_hensu[317])
            {
                break;
            }
        }

        if (cnt < time)
        {
            bgm_req(app, btl_bgm_bos_tbl[cnt, 1]);

            app.keep_bgm_no = (sbyte)(btl_bgm_bos_tbl[cnt, 1]);
        }
        else
        {
            bgm_req(app, 1);

            app.keep_bgm_no = 1;
        }

        app.now_loading_type = 0;
    }

    // Fills job_brain_tbl for each party member: seven (weight, action) pairs that auto_brain_set
    // rolls in order (0 attack, 1 element skill, 2 heal or support skill, 3 BP skill, 5 item, 6
    // defend); the first pair is the member's preferred action. A member whose magic outweighs its
    // attack leans on skills, the others on attacks.
    void btl_brain_set(GameLib app)
    {
        sbyte[] mag = { 40, 1, 30, 0, 25, 2, 15, 5, 10, 3, 10, 6, 5, 0 };
        sbyte[] atk = { 45, 0, 20, 3, 20, 1, 15, 2, 10, 5, 10, 6, 5, 0 };

        for (int cnt = 0; cnt < app.btl_ply_max; cnt += 1)
        {
            int chr = app.scr_hensu[269 + cnt];
            // Mind plus mind bonus above strength plus attack bonus picks the skill table; e.g.
            // 30+10 = 40 against 25+10 = 35 picks mag, and a tie picks atk.
            sbyte[] tbl = app.btl_chr_mnd[cnt] + app.btl_chr_mnd2[cnt] > app.btl_chr_str[cnt] + app.btl_chr_atk2[cnt] ? mag : atk;

            for (int i = 0; i < tbl.Length; i += 1)
            {
                // The table is stored per character number, so it follows the character whatever
                // slot it is in.
                app.job_brain_tbl[chr, i] = tbl[i];
            }
        }
    }
}
