/*
 * Battle helpers of the gameSystem class, all reading and writing the shared GameLib state passed
 * in as app. Encounter setup runs in order: now_monster_set fills now_monster_group_tbl with up to
 * four monster numbers, btl_mon_name_get caches their names, and monster_set reads per-monster
 * words from the data file set1_022 into any_buff and scales them by level into monster_dat_tbl.
 * Both name and stat tables are packed over the non-empty slots, so enemy row k is the k-th
 * monster that appeared. During a skill, skl_ran_efe_req queues table-driven effects,
 * plu_hit_dam_set splits one damage value into hits and sums them, and skill_steal_set rolls
 * steals against monster_dat_tbl columns 16 to 18, writing items and messages at steal_msg_idx.
 * Every random roll comes from srnd, so the order of calls changes outcomes.
 */
using System;
using System.Text;
using UnityEngine;

/// <summary>
/// ゲーム システム
/// </summary>

/// <summary>
/// ゲームシステム基本クラス
/// </summary>
public partial class gameSystem {
	private float[]	fuyuu_pos_ofs						= new float[20];	// placeholder: no hover offset over the 20-frame cycle
	private string[]	hako_name_tbl						= {};
	private short[][]	monster_dat_tbl2						= { new short[] {0, 0, 100, 1, 0, 0} };	// placeholder: monster 0: image 0, size type 0, scale 100%, level 1
	private short[][]	monster_group_tbl					= { new short[] {0, 0, 0, 0, 1, 1, -1, -1} };	// placeholder: group 0, one monster 0
	private string[]	monster_name_tbl						= {"MON00"};	// placeholder: monster 0
	private short[][]	monster_skill_tbl					= { new short[] {4, -120, -120, -120, -120} };	// placeholder: skill table 0: skill 4, the other four slots empty (-120)
	private short[][]	monster_stat_tbl						= { new short[] {10, 0, 56, 5, 1, 5, 12, 3, 2} };	// placeholder: level 1 bases (HP, SP, atk, def, mat, mdef, agi, exp, gold)
	private int[][]	ran_dam_draw_wait					= {};
	private int[][]	ran_efe_draw_tbl						= { new int[] {1, 104, 0, 1}, new int[] {2, 104, 0, 1}, new int[] {3, 104, 0, 1}, new int[] {4, 104, 0, 1} };	// placeholder: skills 1-4 (the three skills, the monster's) play the attack's effect 104, no wait offset, mode 1 (frames)
	private int[][]	ran_end_efe_draw_tbl					= { new int[] {1, 101, 0, 1}, new int[] {2, 101, 0, 1}, new int[] {3, 101, 0, 1}, new int[] {4, 101, 0, 1} };	// placeholder: skills 1-4 end with the hit's effect 101 on their last hit

    /// <summary>
    /// 技演出のリクエスト
    /// </summary>
    /// <param name="app">App.</param>
    private void skl_ran_efe_req(GameLib app, int wait, int tag, int atk_num, int max_atk_num) {

        // The actor at the head of the action queue; its position and the target's are passed
        // as the two vectors of every effect request below. Its model, place, size and clip, which
        // the effect scripts read, are set as btl_nor_atk_efe_set does for the attack.
        int idx = app.btl_act_que_tbl[0];
        now_act_ply_obj_idx = (byte)(idx < app.btl_ply_max ? app.scr_hensu[269 + idx] : 9 + idx - app.btl_ply_max);
        now_act_ply_obj = GSYS.cobj_data_obj[now_act_ply_obj_idx];
        if (now_act_ply_obj != null) {
            now_act_ply_pos = now_act_ply_obj.transform.position;
            now_act_ply_scale = now_act_ply_obj.transform.localScale;
            now_ply_motion_name = GSYS.cobj_ply_motion_name[now_act_ply_obj_idx];
        }

        // Effects are requested only when auto battle is off and sys_save[KEY_DIR_8] is 1;
        // otherwise no effect is requested and effect_set_flg is left as it was.
        if (!app.btl_auto_flg && (app.sys_save[KEY_DIR_8]) == 1) {

            int i, max;
            float x;

            // Scale stays 1.0 for skill indices 108 to 172 and is replaced by btl_efe_size_get for
            // all others.
            x = 1.0f;

            // The flag is true only until the reset at the end of this block, so it is set during
            // every effect_request made here.
            app.effect_set_flg = true;

            efe_pos_set(app, tag, 0);

            // Rows hold the skill index in [0], the effect number in [1], a wait offset in [2] and
            // a delay mode in [3]; the break means only the first matching row is used.
            max = ran_efe_draw_tbl.Length;
            for (i = 0; i < max; i++) {

                if (ran_efe_draw_tbl[i][0] == app.skillIdxSta) {

                    //("ギヤﾏﾝの起こす風妖穢無い場合スケールを調整する

                    if (app.skillIdxSta < 108 || app.skillIdxSta >= 173) {

                        x = btl_efe_size_get(app, tag);
                    }

                    // Mode 1 passes wait minus the offset as is; other modes scale it and negate
                    // it, e.g. wait 40 and offset 10 give 30 * 100 / 30 * -1 = -100, and 31 gives
                    // 3100 / 30 = 103, so -103 after integer division.
                    if (ran_efe_draw_tbl[i][3] == 1) {

                        app.battle_efe_idx = (short)effect_request( ran_efe_draw_tbl[i][1] , app.efe_pos[0],app.efe_pos[1],app.efe_pos[2] ,tag + 1, wait - ran_efe_draw_tbl[i][2], x, tag_pos_vec_get( app, idx) , tag_pos_vec_get( app, tag ));
                    } else {
                        app.battle_efe_idx = (short)effect_request(ran_efe_draw_tbl[i][1], app.efe_pos[0], app.efe_pos[1], app.efe_pos[2], tag + 1, (wait - ran_efe_draw_tbl[i][2]) * 100 / 30 * (-1), x, tag_pos_vec_get(app, idx), tag_pos_vec_get(app, tag));
                    }
                    break;
                }
            }
            //	技エフェクト終了用のもの
            if (max_atk_num - 1 == atk_num) {
                // The end effect is added only on the last hit, when atk_num equals max_atk_num -
                // 1, so atk_num counts from 0; its offset is added to wait rather than subtracted,
                // and its scale always comes from btl_efe_size_get.
                max = ran_end_efe_draw_tbl.Length;
                for (i = 0; i < max; i++) {

                    if (ran_end_efe_draw_tbl[i][0] == app.skillIdxSta) {

                        if (ran_end_efe_draw_tbl[i][3] == 1) {
                            app.battle_efe_idx = (short)effect_request(ran_end_efe_draw_tbl[i][1], app.efe_pos[0], app.efe_pos[1], app.efe_pos[2], tag + 1, wait + ran_end_efe_draw_tbl[i][2], btl_efe_size_get(app, tag), tag_pos_vec_get(app, idx), tag_pos_vec_get(app, tag));
                        } else {
                            app.battle_efe_idx = (short)effect_request(ran_end_efe_draw_tbl[i][1], app.efe_pos[0], app.efe_pos[1], app.efe_pos[2], tag + 1, (wait + ran_end_efe_draw_tbl[i][2]) * 100 / 30 * (-1), btl_efe_size_get(app, tag), tag_pos_vec_get(app, idx), tag_pos_vec_get(app, tag));
                        }
                        break;
                    }
                }
            }
            // Cleared on every path through the block, including when no table row matched.
            app.effect_set_flg = false;
        }
    }

    /// <summary>
    /// 技テーブ,winで同じものが跡数にあるか調べて返す
    /// </summary>
    /// <param name="app">App.</param>
    /// <param name="skl_idx">テーブルの技のindex</param>
    /// <param name="wait_idx">どのwaitのテーブルかのindex</param>
    /// <param name="max">スキルテーブ中で、どれだけあるか</param>
    private int skill_draw_dam_wait_get(GameLib app, int skl_idx, int wait_idx,int max) {

        int i;
        int ret = 0;

        // The first row whose [0] equals skl_idx decides the result; no match returns 0 without
        // wait_ofs.
        int max2 = ran_dam_draw_wait.Length;
        for (i = 0; i < max2; i++) {

            if (ran_dam_draw_wait[i][0] == skl_idx) {

                // A -1 in column 1 marks a start and step row: wait = [2] + [3] * wait_idx +
                // wait_ofs, e.g. start 10, step 4, wait_idx 2 and wait_ofs 0 give 18.
                if (ran_dam_draw_wait[i][1] == -1) {
                    return ran_dam_draw_wait[i][2] + ran_dam_draw_wait[i][3] * wait_idx + shared_data.wait_ofs;
                } else {

                    // Otherwise columns from 1 on list explicit waits; a wait_idx past the end of
                    // the row returns 0 without wait_ofs.
                    if (ran_dam_draw_wait[i].Length <= 1 + wait_idx) {
                        return 0;
                    }
                    return ran_dam_draw_wait[i][1 + wait_idx] + shared_data.wait_ofs;
                }
            }

        }
        return 0;
    }

    //	撃破ができなくなるかどうか
    private int non_death_chk(GameLib app, int idx) {

        int ret = 0;

        // The result is 1 when soubi_kouka_chk with code 94 is non-zero for this character, else
        // 0.
        if ( soubi_kouka_chk( app, idx , 94 ) != 0 ) {
            ret = 1;
        }
        return ret;
    }


    /// <summary>
    /// 技がわに、ダメエフェクトやモーンをセット
    /// </summary>
    /// <param name="app">App.</param>
    /// <param name="idx">リクエストする敵キャラの番号</param>
    /// <param name="dam">ダメージ</param>
    /// <param name="wait">実効するまでのフレーム数</param>
    /// <param name="flg">テキストの種類
	/// 	*0:ふつうのダメージ
	/// 	*1:威力0
	/// 	*2:にのくり
	/// 	*3:あたらないダメージがでた
	/// 	*4:氷属性で炎のダメを受けた
	/// 	*5:火
	/// 	*6:徐極やね
	/// 	*7:風哨穢
	/// 	*8:血化,ずじ,闇をけした
    ///     *99:当たったときに</param>
    /// <param name="use_idx">用語対応テーブルの番号の用語のところ(化禁術の下利き確認用</param>
    private void plu_hit_dam_set(GameLib app, int idx, int dam, int wait, int max, int mode, int use_idx, int flg) {

        int i;
        int dam_wk = dam;
        int ofs = 1;


        // With flg 99 the loop body is skipped entirely and only keep_snd_wait is set afterwards;
        // any other flg restarts all_damage_point at 0 so it sums only this call's hits.
        if (flg != 99) {
            app.all_damage_point = 0;
        }

        for (i = 0; i < max; i++) {

            if (flg != 99) {
                // Each hit restarts from the original value in dam_wk, so hits never compound.
                dam = dam_wk;

                // Unless damage is 0 or dam_non_hendou is set, mode 0 halves each hit and other
                // modes divide by the hit count: 100 over 3 hits gives 50 per hit in mode 0 and 33
                // in mode 1; a result of 0 is raised to 1, so a non-zero attack shows at least 1
                // per hit.
                if (dam_wk != 0 && app.dam_non_hendou == false) {
                    if (mode == 0) {
                        dam >>= 1;
                    } else {
                        dam /= max;
                    }
                    if (dam <= 0) {
                        dam = 1;
                    }
                }

                // When btl_chr_def of the target is -1, flg is not 6 and soubi_kouka_chk with code
                // 112 is 0, each hit has a 50 percent roll to become 0.
                if (app.btl_chr_def[idx] == -1 && flg != 6 && (soubi_kouka_chk(app, idx, 112) == 0)) {
                    if ((srnd(app) % 100) < 50) {
                        dam = 0;
                    }
                }

                // 上利きダメ用
		        dam = dam_draw_req_sub( app , idx, dam * ( -1 ), wait + i, flg );
				
				// 合計ダメージに足す
				app.all_damage_point += dam * ( -1 );
				
				// dam_draw_req_sub receives the damage negated with a delay of wait + i per hit;
				// its returned value is negated back into the total, and only a non-zero hit
				// counts toward the combo for use_idx.
				if ( dam != 0 ) {
					skl_combo_num_add( app, use_idx );
				}
				
				// Hits cycle through display positions 0 to 6, and the position carries over
				// between calls.
				app.dam_draw_position++;
                if (app.dam_draw_position >= 7) {
                    app.dam_draw_position = 0;
                }
            }
        }

        if (flg != 99) {
            // After the loop i equals max, so the stored wait is wait + 2 * (max - 1); e.g. wait
            // 10 with 3 hits stores 14, and max 0 gives wait - 2. The sbyte cast truncates values
            // outside -128 to 127.
            app.keep_atk_wait = (sbyte)(wait + ((i - 1) << ofs));
        } else {
            app.keep_snd_wait = (sbyte)(wait + ((i - 1) << ofs));
        }
    }

    //	技を使った場所々
    private void chr_non_draw_req( GameLib app ,int skl_no ,int chr_no) {
    }

    // ダメージ音を鳴らす
    // 引数(num）には 0:敵(one) 1:敵(all) 2:味方
    private void dam_sound_req(gameSystem.GameLib app, int skl_idx, int num, int wait) {
    }


    //	単体モンスター名ゲット
    private void one_btl_mon_name_get(GameLib app, int tbl_idx, StringBuilder name) {
        // Appends instead of replacing, so callers clear the builder first, as btl_mon_name_get
        // does by setting Length to 0.
        name.Append(monster_name_tbl[tbl_idx]);
    }

    //	技のために認識しているモンスター名ゲット
    private void btl_mon_name_get(GameLib app, int tbl_idx) {

        int i, no;
        int reload_idx;

        // One builder is reused for all four slots.
        StringBuilder now_name = new StringBuilder();

        reload_idx = 0;
        // Empty slots (-1) are skipped and names are packed: groups [5, -1, 7, -1] put the names
        // of 5 and 7 at btl_mon_name 0 and 1, and entries after the last written one keep older
        // values.
        for (i = 0; i < 4; i++) {
            if (i < 4) {
                no = app.now_monster_group_tbl[i];
                if (no >= 0) {
                    now_name.Length = 0;
                    one_btl_mon_name_get(app, no, now_name);
                    app.btl_mon_name[reload_idx] = now_name.ToString();
                    reload_idx++;
                }
            }
        }
    }

    //	モンスターの技のテーブルセット
    private void monster_skill_tbl_set(GameLib app, int chr_idx, int tbl_idx, int max) {
        int i;
        // Any skill number that is not a valid index into skill_name_tbl is replaced with 109; max
        // must not exceed the row lengths of monster_skill_tbl and btl_emy_skill.
        int max2 = skill_name_tbl.Length;
        for (i = 0; i < max; i++) {
            app.btl_emy_skill[chr_idx][i] = monster_skill_tbl[tbl_idx][i];
            if (app.btl_emy_skill[chr_idx][i] >= max2) {
                app.btl_emy_skill[chr_idx][i] = 109;
            }
        }
    }

    /// <summary>
    /// 現在のモンスター集団のテーブルをセットする
    /// </summary>
    /// <param name="app">App.</param>
    /// <param name="tbl_idx">集団テーブル</param>
    /// <param name="mode">0:通常　1：逃げられが起こせる乱戦
    ///                    3:6は2のときに技などによって
	/// 変わるときに使う</param>
    private void now_monster_set(GameLib app, int tbl_idx, int mode) {

        int i, no, res, j, per, limit_chk, tag, hantei, countu, btl_set_max;
        sbyte mst_no_keep_tbl_idx = 0;
        short tag_def = 0;
        short tag_agl = 0;
        int only_cnt = 0;
        int last;
        btl_set_max = 4;

        tag_def += (short)soubi_kouka_chk(app, -1, 90);	//民天 起こ下る Tag　需要を上げる
        tag_agl += (short)soubi_kouka_chk(app, -1, 91);	//民天 起こ下る Tag 敏捷を上げる

        // All three tables are reset first, so a slot left at -1 is empty in both the group and
        // area tables.
        for (i = 0; i < 4; i++) {
            app.mst_no_keep_tbl[i] = 0;
        }

        for (i = 0; i < 4; i++) {
            app.now_monster_group_tbl[i] = -1;
            app.mon_set_area_tbl[i] = -1;
        }

        last = 0;

        //	通常モード
        if (mode == 0 && app.scr_hensu[276] == 0) {
            // Mode 0 with scr_hensu[276] at 0 copies the fixed row for btl_emy_pos_num and returns
            // without any random rolls.
            for (i = 0; i < 4; i++) {
                app.now_monster_group_tbl[i] = app.emy_btl_no_tbl[app.btl_emy_pos_num, i];
            }
            return;
        }

        // Indices from 250 copy the group row slot by slot, so such rows must have at most four
        // entries; lower indices roll a group from a row whose [0] to [3] are candidates, [4] and
        // [5] the minimum and maximum count, [6] a capped monster and [7] its cap.
        if (tbl_idx < 250) {	//250以上は直半分

            //	集団の数を求める
            if (monster_group_tbl[tbl_idx][5] == monster_group_tbl[tbl_idx][4]) {
                res = monster_group_tbl[tbl_idx][5];
            } else {
                // The count lies between [4] and [5] inclusive, e.g. 2 and 4 give srnd % 3 + 2, so
                // 2, 3 or 4; it must not exceed 4 since slots are indexed from i + last with last
                // at 0.
                res = (srnd(app) % ((monster_group_tbl[tbl_idx][5] - monster_group_tbl[tbl_idx][4]) + 1)) + monster_group_tbl[tbl_idx][4];

            }

            // One monster number whose count is capped by column 7; -1 in either column turns the
            // cap off.
            limit_chk = monster_group_tbl[tbl_idx][6];

            countu = 0;
            only_cnt = 0;

            // i advances only when a slot is accepted, so a roll that picks -1 or a monster
            // already at its cap retries the same slot.
            for (i = 0; i < res; ) {

                // Candidates are weighted 40, 26, 24 and 10 percent for columns 0 to 3.
                per = srnd(app) % 100;

                if (per < 40) {
                    app.now_monster_group_tbl[i + last] = monster_group_tbl[tbl_idx][0];

                    //	出現する位置を決める
                } else if (per < 66) {
                    app.now_monster_group_tbl[i + last] = monster_group_tbl[tbl_idx][1];
                } else if (per < 90) {
                    app.now_monster_group_tbl[i + last] = monster_group_tbl[tbl_idx][2];
                } else {
                    app.now_monster_group_tbl[i + last] = monster_group_tbl[tbl_idx][3];
                }

                if (app.now_monster_group_tbl[i + last] != -1) {

                    // A capped monster is accepted only while fewer than column 7 copies have been
                    // placed; otherwise the slot is rolled again.
                    if (limit_chk != -1 && monster_group_tbl[tbl_idx][7] != -1 && limit_chk == app.now_monster_group_tbl[i + last]) {

                        if (only_cnt < monster_group_tbl[tbl_idx][7]) {

                            for (j = 0; j < 4; j++) {
                                // mst_no_keep_tbl gathers each monster number once in first-seen
                                // order; the search either finds a match or ends with j at 4, and
                                // only then appends.
                                if (app.mst_no_keep_tbl[j] == app.now_monster_group_tbl[i + last]) {
                                    break;
                                }
                            }
                            if (j == 4) {
                                app.mst_no_keep_tbl[mst_no_keep_tbl_idx++] = app.now_monster_group_tbl[i + last];
                            }

                            only_cnt++;

                            i++;
                        }
                    } else {
                        for (j = 0; j < 4; j++) {
                            if (app.mst_no_keep_tbl[j] == app.now_monster_group_tbl[i + last]) {
                                break;
                            }
                        }
                        if (j == 4) {
                            app.mst_no_keep_tbl[mst_no_keep_tbl_idx++] = app.now_monster_group_tbl[i + last];
                        }
                        i++;
                    }
                }

                // After more than 200 rolls the current slot is set to monster 30 and filling
                // stops, leaving any later slots at -1.
                countu++;
                if (countu > 200) {
                    app.now_monster_group_tbl[i + last] = 30;
                    i++;
                    break;
                }
            }

        } else {
            // The copy starts at slot 0 and stops at the row length, so slots past it keep the -1
            // set above.
            for (i = 0; i < monster_group_tbl[tbl_idx].Length; i++) {
                app.now_monster_group_tbl[i + last] = monster_group_tbl[tbl_idx][i];
            }

        }
    }

    /********************************/
    /* 召還モンスターセット           */
    /********************************/
    private void shoukan_mon_set(GameLib app, int mon_no) {

        string wk_url;
        int i;
        int ran_pt;
        int read_size;
        int ng_flg;
        int mon_cnt, sbc;
        int setup;
        int no_ofs, lv_ofs, bc_ofs;

        wk_url = string.Format("set1_{0:D3}", 22);
        read_size = file_read(wk_url, app.any_buff, 0, 524288);

        // The header holds two little-endian 16-bit values: bytes 0 and 1, and bytes 2 and 3
        // giving mon_cnt, the count of words stored per monster.
        no_ofs = (((app.any_buff[0 + 1] & 0xff) << 8) | (app.any_buff[0 + 0] & 0xff));
        mon_cnt = (((app.any_buff[0 + 3] & 0xff) << 8) | (app.any_buff[0 + 2] & 0xff));
        int[] ofs = new int[mon_cnt];

        //----------
        sbc = mon_no;

        for (i = 0; i <= 5; i++) {
            app.monster_dat_tbl_uni[i] = monster_dat_tbl2[sbc][i];
        }

        // Word i of monster sbc is the little-endian 32-bit value at 4 + (sbc * mon_cnt + i) * 4;
        // e.g. mon_cnt 12, sbc 2 and i 1 read from byte 104.
        for (i = 0; i < mon_cnt; i++) {
            setup = 4 + (sbc * mon_cnt + i) * 4;
            ofs[i] = ((app.any_buff[setup + 3] & 0xff) << 24) |
                ((app.any_buff[setup + 2] & 0xff) << 16) |
                ((app.any_buff[setup + 1] & 0xff) << 8) |
                ((app.any_buff[setup + 0] & 0xff));

            ng_flg = 0;

            // The level in column 3 minus 1 selects the stat row, capped at 98; bc keeps the
            // excess, e.g. level 105 uses row 98 with bc 6.
            int bc = (lv_ofs = (bc_ofs = app.monster_dat_tbl_uni[3] - 1));
            if (bc_ofs > 98) {
                bc_ofs = 98;
            }
            bc -= bc_ofs;

            int ib = 6 + i;
            // Word i goes to column 6 + i; columns 13 and 16 upward, and column 9 when its word is
            // -1, are stored raw without scaling.
            if (ib == 13 || ib >= 16 || (ib == 9 && ofs[i] == -1)) {
                app.monster_dat_tbl_uni[ib] = ofs[i];
            } else {
                int ia = i;
                if (ib >= 13) {
                    --ia;
                }
                // Scaled columns use (stat * word + 50) / 100, rounding to nearest for
                // non-negative values, e.g. stat 40 and word 150 give 6050 / 100 = 60; from column
                // 14 the stat index is one lower, and results below 1 are raised to 1.
                ofs[i] = (System.Int16)((int)monster_stat_tbl[bc_ofs][ia]) * ofs[i] + 50;
                app.monster_dat_tbl_uni[ib] = ofs[i] / 100;
                if (app.monster_dat_tbl_uni[ib] <= 0) {
                    app.monster_dat_tbl_uni[ib] = 1;
                }

                // Levels above 99 add 2 per extra level to every scaled column except 12, e.g. bc
                // 6 adds 12.
                if (bc > 0 && ib != 12) {
                    app.monster_dat_tbl_uni[ib] += (bc << 1);
                }

            }

        }
    }

    /********************************/
    /* モンスターセット             */
    /********************************/
    private void monster_set(GameLib app, int tbl_idx) {
        int i, j, sbc, now_res;
        int ran_pt;
        int read_size;
        int ng_flg;
        int mon_cnt, sbe;
        int no_ofs, lv_ofs, bc_ofs;

        string wk_url;
        int setup;

        wk_url = string.Format("set1_{0:D3}", 22);
        read_size = file_read(wk_url, app.any_buff, 0, 524288);
        // Same header and word layout as in shoukan_mon_set; the file is read into any_buff again
        // on every call.
        no_ofs = (((app.any_buff[0 + 1] & 0xff) << 8) | (app.any_buff[0 + 0] & 0xff));
        mon_cnt = (((app.any_buff[0 + 3] & 0xff) << 8) | (app.any_buff[0 + 2] & 0xff));
        int[] ofs = new int[mon_cnt];

        // now_res counts only non-empty slots, so stat rows are packed in the same order as the
        // names in btl_mon_name.
        now_res = 0;
        for (i = 0; i < 4; i++) {
            sbc = app.now_monster_group_tbl[i];
            if (sbc >= 0) {
                for (j = 0; j <= 5; j++) {
                    app.monster_dat_tbl[now_res][j] = monster_dat_tbl2[sbc][j];
                }
                // Columns 0 to 5 come straight from monster_dat_tbl2, and column 3 is also kept as
                // the enemy's level in btl_emy_lv.
                app.btl_emy_lv[now_res] = monster_dat_tbl2[sbc][3];

                for (j = 0; j < mon_cnt; j++) {
                    // Word j of monster sbc sits at 4 + (sbc * mon_cnt + j) * 4 in little-endian
                    // order.
                    setup = 4 + (sbc * mon_cnt + j) * 4;
                    ofs[j] = ((app.any_buff[setup + 3] & 0xff) << 24) |
                        ((app.any_buff[setup + 2] & 0xff) << 16) |
                        ((app.any_buff[setup + 1] & 0xff) << 8) |
                        ((app.any_buff[setup + 0] & 0xff));

                    ng_flg = 0;

                    // Level minus 1 selects the stat row, capped at 98, with the excess kept in bc
                    // for the bonus below.
                    int bc = (lv_ofs = (bc_ofs = app.monster_dat_tbl[now_res][3] - 1));
                    if (bc_ofs > 98) {
                        bc_ofs = 98;
                    }
                    bc -= bc_ofs;

                    int ib = 6 + j;
                    // Columns 13 and 16 upward, and column 9 holding -1, are copied raw.
                    if (ib == 13 || ib >= 16 || (ib == 9 && ofs[j] == -1)) {
                        app.monster_dat_tbl[now_res][ib] = ofs[j];
                    } else {
                        int ia = j;
                        if (ib >= 13) {
                            --ia;
                        }
                        // Rounded percentage of the stat row entry, shifted down by one from
                        // column 14 on and never below 1; e.g. stat 40, word 150 gives 60.
                        ofs[j] = (System.Int16)((int)monster_stat_tbl[bc_ofs][ia]) * ofs[j] + 50;
                        app.monster_dat_tbl[now_res][ib] = ofs[j] / 100;
                        if (app.monster_dat_tbl[now_res][ib] <= 0) {
                            app.monster_dat_tbl[now_res][ib] = 1;
                        }

                        // Each level past 99 adds 2 to every scaled column except 12.
                        if (bc > 0 && ib != 12) {
                            app.monster_dat_tbl[now_res][ib] += (bc << 1);
                        }
                    }
                }
                now_res++;
            }
        }
    }

    /// <summary>
    /// 戦闘メッセージをセット .
    /// </summary>
    /// <param name="app"><see cref="App.gameSystem.GameLib"/> instance.</param>
    /// <param name="sp_idx">追加モジュールの中で持っているメッセージIndex.</param>
    /// <param name="time">表示時間.</param>
    private void btl_msg_set(GameLib app, int sp_idx, int time) {

        // 追加モジュールのメッセージ
        string[] msg = new string[] {
			"" // Default.
		};

        // msg holds a single entry, so sp_idx must be 0; any other value throws
        // IndexOutOfRangeException.
        btl_msg_log_set(app, "", msg[sp_idx], time);
    }

    //	技の中で使の漬け物使用しているかの観光する
    private int reflect_chk(GameLib app, int idx) {
        int ret = 0;

        //	魔防軽減系技には効かない
        if ((app.btl_com_dat == 2 && (skill_data_tbl[app.skillIdxSta][8] == 41 || skill_data_tbl[app.skillIdxSta][8] == 135)) || (app.skillIdxSta >= 108 && app.skillIdxSta < 173)) {
            // Returns 0 without checking flags when btl_com_dat is 2 and the skill's column 8 is
            // 41 or 135, or for any skill index from 108 to 172.
            return ret;
        }

        // Otherwise the result is 1 only when bit 8192 of btl_chr_flg is set and btl_com_dat is 2.
        if ((app.btl_chr_flg[idx] & 8192) != 0) {
            ret = 1;

            if (app.btl_com_dat != 2) {
                ret = 0;
            }
        }

        return ret;
    }

    //	色々なB最適化(出現する主なもの)の観光する
    private void emy_draw_ptn_sub(GameLib app, int idx, int ptn, int ptn2, int x, int y, int flg, int kage_flg) {

        int i, szr, setup_ofs, f_r, s_r, i_r, t_r, dam, width, continu, num_loop, lv_ofs, rate, rate_ofs, start_font_pos;
        int draw_cnt = 1;

        draw_cnt += app.emy_draw_add_cnt;

        int old_flg;
        
        // Indexed by sysTim % 20, so fuyuu_pos_ofs needs at least 20 entries.
        float ofs = this.fuyuu_pos_ofs[app.sysTim % 20];

        old_flg = flg;

        rate = emy_draw_rate_get( app , idx );

        szr=start_font_pos=i_r=continu=dam = 0;

        width = 0;
        num_loop = 0;

        flg = old_flg;

        if (flg == 0) {
            //	上のTAGを失ったモンスターはうすめの赤やね喜色に
            if ((app.btl_chr_flg2[idx] & 0x0400) != 0) {
                flg = 1;
            }
        }

        // Enemy slot k uses object 9 + k, with k = idx - btl_ply_max, so the first enemy uses
        // cobj_data_obj[9].
        if (GSYS.cobj_data_obj[9 + (idx - app.btl_ply_max)] != null) {
            g3d_req(GSYS.cobj_data_obj[9 + (idx - app.btl_ply_max)]);

            // Animation control is skipped only when all three hold: bit 0x0100 of column 21 is
            // set, btl_emy_no is at least 999 and btl_chr_agl is 0.
            if ((app.monster_dat_tbl[idx - app.btl_ply_max][21] & 0x0100) == 0 || (app.btl_emy_no[idx - app.btl_ply_max] < 999) || (app.btl_chr_agl[idx] != 0)) {
                btl_emy_ani_ctrl(app, idx - app.btl_ply_max, -1);
            }
        }

        // Reset on every call, whether or not an object was drawn.
        app.trans_mode = 0;	//ゴットやね化解除
    }

    //	出現しているモンスターによって rate を返す(1.0F>=rate>0.0F)
    private int emy_draw_rate_get(GameLib app, int idx) {
        // Always 100 whatever the enemy.
        int rate = 100;
        return rate;
    }

    //	モンスター名ゲット
    private string emy_name_get(GameLib app, int idx) {
        // Mode 1 lets emy_name_get_sub add the level suffix.
        return emy_name_get_sub(app, idx, 1);
    }

    //	モンスター名ゲットちょっとわかり難くすれば安くできるが久字にね。
    private string emy_name_get_sub(GameLib app, int idx, int mode) {

        string name = "";

        // Indices below btl_ply_max are party members and get an empty name.
        if (idx >= app.btl_ply_max) {

            // Prefixes apply only while btl_esc_flg is set; bit 0x00400000 wins over 0x01000000,
            // and bit 0x08000000 adds a suffix on its own.
            if (app.btl_esc_flg) {
                if ((app.btl_chr_flg2[idx] & (0x00400000)) != 0) {
                    name = "ギガ";
                } else if ((app.btl_chr_flg2[idx] & (0x01000000)) != 0) {
                    name = "プチ";
                }
                if ((app.btl_chr_flg2[idx] & (0x08000000)) != 0) {
                    name += "かちん";
                }
            }

            // btl_emy_no from 999 to 1004 with btl_chr_agl at 0 takes its name from
            // hako_name_tbl[no - 999]; all others use the cached name for that enemy slot.
            if ((app.btl_emy_no[idx - app.btl_ply_max] >= 999) && (app.btl_emy_no[idx - app.btl_ply_max] < (999 + 6)) && (app.btl_chr_agl[idx] == 0)) {
                name += hako_name_tbl[app.btl_emy_no[idx - app.btl_ply_max] - 999];
            } else {
                name += app.btl_mon_name[idx - app.btl_ply_max];
            }

            //F73にNUM1から３ではない時に番号書出
            if (mode != 0) {
                // The level suffix needs scr_hensu[317] equal to 999 and btl_emy_no not 999; it
                // shows btl_toppa_klv + 1 through get_str_large_num.
                if (((app.scr_hensu[317] == 999) || (app.scr_hensu[317] == 999) || (app.scr_hensu[317] == 999) || (app.scr_hensu[317] == 999))) {
                    if ((app.btl_emy_no[idx - app.btl_ply_max] != 999) && (app.btl_emy_no[idx - app.btl_ply_max] != 999) && (app.btl_emy_no[idx - app.btl_ply_max] != 999) && (app.btl_emy_no[idx - app.btl_ply_max] != 999)) {
                        name = name + "ＬＶ"+get_str_large_num(app, app.btl_toppa_klv + 1, 1);
                    }
                }
            }
        }

        return name;
    }

    //	Judgment on whether your attack will be blocked by an opponent.
    private int datk_rand_get(GameLib app, int idx) {
        int datk_rate = 0;

        // Only 0 or 100 is ever returned: 100 when soubi_kouka_chk with code 72 is non-zero for
        // idx.
        if ((soubi_kouka_chk(app, idx, 72)) != 0) {
            datk_rate = 100;
        }

        return datk_rate;
    }

    private int btl_atk_chk(GameLib app, int tag) {
        int ret = 0;

        int disable = atk_hani_chg_soubi_chk(app, app.btl_act_que_tbl[0], -1);

        //	ランクがCGは80時
        {
            if (app.btl_com_dat != 1) {
                disable = 0;
            }
        }

        // The result depends only on the target's flags: 1 when none of bits 17, 19 and 24 are
        // set.
        if ((app.btl_chr_flg[tag] & ((1 << 24) | (1 << 19) | (1 << 17))) == 0) {
            ret = 1;
        }

        return ret;
    }

    //	現在表示している所持アイテムの高さを抜き出す。
    private int get_item_draw_height(GameLib app) {
        int i, j;
        int ret = 0;

        for (i = 0; i < app.get_item_cnt; i++) {

            for (j = i - 1; j >= 0; j--) {
            }

            if (j < 0) {
                ret++;
            }
        }

        // The result comes out as get_item_cnt plus one row, or 0 with no items; e.g. 3 items give
        // 4.
        if (app.get_item_cnt > 0) {
            ret++;
        }

        return ret;
    }

    //	技回避のために使う TAGヤネオーブ抽出や下位をマスクします
    private int konran_skl_tag_chk(GameLib app, int idx, int tag, int skl_idx) {

        int ret = 0;
        int i;

        // For btl_com_dat 2 or 9 with skill column 11 at -2, the user's own index is returned.
        if (app.btl_com_dat == 2 || app.btl_com_dat == 9) {
            if (skill_data_tbl[skl_idx][11] == -2) {
                return idx;
            }
        }

        // 20 percent of calls keep the original target.
        if (srnd(app) % 100 < 20) {
            return tag;
        }

        if ((srnd(app) % 100) < 50) {
            ret = 1;
        }

        // When tag_emy_chr_chg_chk returns 0 the original target is kept.
        if (tag_emy_chr_chg_chk(app) == 0) {
            return tag;
        }

        // The new target is drawn from the original target's side and then passed through
        // target_reset; btl_emy_max or btl_ply_max must be above 0 or the modulo throws
        // DivideByZeroException.
        if (tag >= app.btl_ply_max) {
            i = (srnd(app) % (app.btl_emy_max)) + app.btl_ply_max;
            tag = target_reset(app, i, 1);
        } else {
            i = srnd(app) % (app.btl_ply_max);
            tag = target_reset(app, i, 1);
        }

        return tag;
    }

    //	技の中の漬け物で盗むのモンスターからいただきパターンセット
    private void skill_steal_set(GameLib app, int idx, int mode) {

        // Defaults: 80 percent success, a rare threshold of 95 and one attempt per call.
        int atk_rate = 80, i;
        int rand_rate;
        int rand_hit_rate = 95;
        int steal_item_no = 0;
        int btl_get_max = 1;
        bool rare_flg = false;
        bool cri_rare_flg = false;

        // A column 13 value of 99 makes success certain.
        if (skill_data_tbl[app.skillIdxSta][13] == 99) {
            //	確率100%
            atk_rate = 100;
        }

        // A column 12 value of 4 makes three certain attempts, each forced to one tier: normal,
        // then rare, then very rare.
        if (skill_data_tbl[app.skillIdxSta][12] == 4) {
            //	盗むパターンを随時追加するのに差をつけないようにする。
            btl_get_max = 3;

            atk_rate = 100;		//失敗しないよ
        }

        for (i = 0; i < btl_get_max; i++) {

            // At most 16 results are kept; once steal_msg_idx reaches 16, further attempts are
            // skipped without a message.
            if (app.steal_msg_idx < 16) {

                // Party members as targets only get the refusal message.
                if ((idx >= app.btl_ply_max)) {
                    //　盗むのモンスターだけ、盗むコーナー,袋を捨てる群れに判定
                    if ((app.monster_dat_tbl[idx - app.btl_ply_max][18] == -1)) {
                        // With no very-rare item the very-rare done flag is cleared each call, so
                        // the all-taken check below never passes for such an enemy.
                        app.steal_end_chk[idx - app.btl_ply_max][2] = false;	//強引処理(出現頭数によって関わることがあるから
                    }

                    // Stealing proceeds only while at least one of the normal, rare and very-rare
                    // done flags is still false.
                    if (!(app.steal_end_chk[idx - app.btl_ply_max][0] && app.steal_end_chk[idx - app.btl_ply_max][1] && app.steal_end_chk[idx - app.btl_ply_max][2])) {

                        // Column 12 of 2 widens the very-rare band: rolls 80 to 90 go rare and 91
                        // to 99 very rare, instead of 80 to 94 and 95 to 99.
                        if (skill_data_tbl[app.skillIdxSta][12] == 2) {
                            //	モンスターが盗むのさにチャンスアップ
                            rand_hit_rate = 91;
                        }

                        // A failed roll gives a no-items message when columns 16 to 18 are all -1,
                        // marking all three flags done, and a failed-steal message otherwise.
                        if ((srnd(app) % 100) < atk_rate) {

                            rand_rate = srnd(app) % 100;

                            // Column 11 of 1 gives a 25 percent rare roll; 2 gives a 15 percent
                            // very-rare roll and, failing that, a separate 25 percent rare roll.
                            if (skill_data_tbl[app.skillIdxSta][11] == 1) {
                                if ((srnd(app) % 100) < 25) {
                                    rare_flg = true;
                                    //	ﾚｱ判定
                                }
                            } else if (skill_data_tbl[app.skillIdxSta][11] == 2) {
                                if ((srnd(app) % 100) < 15) {
                                    cri_rare_flg = true;
                                } else if ((srnd(app) % 100) < 25) {
                                    rare_flg = true;
                                    //	ﾚｱ判定
                                }
                            }

                            //	ﾚｱ判定
                            if (skill_data_tbl[app.skillIdxSta][12] == 3 && (srnd(app) % 100) < skill_data_tbl[app.skillIdxSta][13]) {
                                // Column 12 of 3 forces rare with the percentage held in column
                                // 13.
                                rare_flg = true;
                            }

                            //　習得費1を鈴状態にして、200%まで歌　さよう
                            if (skill_data_tbl[app.skillIdxSta][12] == 4) {
                                // Forced tiers replace the random ones; rand_rate 0 on the first
                                // attempt lands in the normal tier.
                                rare_flg = cri_rare_flg = false;

                                if (i == 0) {
                                    rand_rate = 0;
                                } else if (i == 1) {		//	ﾚｱ判定安くする
                                    rare_flg = true;
                                } else if (i == 2) {		//	鈴無し安くする
                                    cri_rare_flg = true;
                                }
                            }


                            // -1 means nothing was taken; it stays so when the chosen tier's item
                            // is absent or already taken, since no other tier is tried.
                            app.steal_item_no[app.steal_msg_idx] = -1;

                            // Normal tier needs column 12 at 0, 1 or 4, no rare flag, and a roll
                            // below 80 unless column 12 is 0; e.g. roll 85 with column 12 at 1
                            // falls to the rare test, where 85 < 95 picks rare, while 97 picks
                            // very rare.
                            if ((rand_rate < 80 || skill_data_tbl[app.skillIdxSta][12] == 0) &&
                                (skill_data_tbl[app.skillIdxSta][12] < 2 || skill_data_tbl[app.skillIdxSta][12] == 4) &&
                                !rare_flg && !cri_rare_flg) {
                                //	通常の盗む品
                                if ((!app.steal_end_chk[idx - app.btl_ply_max][0]) && (app.monster_dat_tbl[idx - app.btl_ply_max][16] != -1)) {
                                    app.steal_item_no[app.steal_msg_idx] = (short)app.monster_dat_tbl[idx - app.btl_ply_max][16];
                                    app.steal_end_chk[idx - app.btl_ply_max][0] = true;
                                    steal_item_no = 0;
                                    efe_pos_set(app, idx, 0);
                                    // Normal drops use delay 0, while rare and very-rare effects
                                    // use i * 5, staggering the three forced attempts.
                                    effect_request2(drop_item_efe_no_get(app, app.monster_dat_tbl[idx - app.btl_ply_max][16], 0), app.efe_pos[0], app.efe_pos[1], app.efe_pos[2], idx + 1, 0, btl_efe_size_get(app, idx), tag_pos_vec_get(app, idx), tag_pos_vec_get(app, idx));
                                }
                            } else if ((rand_rate < rand_hit_rate || rare_flg) && !cri_rare_flg) {
                                //	ﾚｱの盗む品
                                if ((!app.steal_end_chk[idx - app.btl_ply_max][1]) && (app.monster_dat_tbl[idx - app.btl_ply_max][17] != -1)) {
                                    app.steal_item_no[app.steal_msg_idx] = (short)app.monster_dat_tbl[idx - app.btl_ply_max][17];
                                    app.steal_end_chk[idx - app.btl_ply_max][1] = true;
                                    steal_item_no = 1;
                                    efe_pos_set(app, idx, 0);
                                    effect_request2(drop_item_efe_no_get(app, app.monster_dat_tbl[idx - app.btl_ply_max][17], 1), app.efe_pos[0], app.efe_pos[1], app.efe_pos[2], idx + 1, 0 + i * 5, btl_efe_size_get(app, idx), tag_pos_vec_get(app, idx), tag_pos_vec_get(app, idx));
                                }
                            } else {
                                //	クリティカルレアの盗む品
                                if (skill_data_tbl[app.skillIdxSta][12] != 3 && (!app.steal_end_chk[idx - app.btl_ply_max][2]) && (app.monster_dat_tbl[idx - app.btl_ply_max][18] != -1)) {
                                    // Reached only when column 12 is not 3, so that mode never
                                    // yields the very-rare item.
                                    app.steal_item_no[app.steal_msg_idx] = (short)app.monster_dat_tbl[idx - app.btl_ply_max][18];
                                    app.steal_end_chk[idx - app.btl_ply_max][2] = true;
                                    steal_item_no = 2;
                                    efe_pos_set(app, idx, 0);
                                    effect_request2(drop_item_efe_no_get(app, app.monster_dat_tbl[idx - app.btl_ply_max][18], 2), app.efe_pos[0], app.efe_pos[1], app.efe_pos[2], idx + 1, 0 + i * 5, btl_efe_size_get(app, idx), tag_pos_vec_get(app, idx), tag_pos_vec_get(app, idx));
                                }
                            }

                            // The done flag is already set here, so an item that cannot be carried
                            // is still used up.
                            if (app.steal_item_no[app.steal_msg_idx] != -1) {
                                // Item numbers 100 to 353 are weapons: one is made by btl_wep_get
                                // from the enemy level and tier only while owned weapons are below
                                // get_now_wep_have_max, and counter 1073 goes up by 1.
                                if (((app.steal_item_no[app.steal_msg_idx] >= 100) && (app.steal_item_no[app.steal_msg_idx] < 354))) {

                                    //　盗むのを改善
                                    if (get_have_wep_num(app) < get_now_wep_have_max( app ) ) {

                                        //	武器を使って記号をゲット
                                        app.steal_wep_set_idx[app.steal_msg_idx] = (short)btl_wep_get(app, app.steal_item_no[app.steal_msg_idx], app.btl_emy_lv[idx - app.btl_ply_max], steal_item_no);
                                        app.steal_msg[app.steal_msg_idx] = get_have_wep_name_code(app, app.steal_wep_set_idx[app.steal_msg_idx], 0) + "を盗んだ";
                                        Update_Counter(app, 1073, 1);

                                    } else {
                                        app.steal_msg[app.steal_msg_idx] = item_nam_tbl[app.steal_item_no[app.steal_msg_idx]] + "を盗んだが持ちきれない";
                                    }

                                } else {

                                    // Other items are added by item_chk only while fewer than 99
                                    // are held; skill column 8 of 204 switches every message to
                                    // the drop wording.
                                    if (get_have_item_num(app, app.steal_item_no[app.steal_msg_idx], 0) < 99) {

                                        item_chk(app, app.steal_item_no[app.steal_msg_idx], 1);

                                        if (skill_data_tbl[app.skillIdxSta][8] == 204) {
                                            app.steal_msg[app.steal_msg_idx] = item_nam_tbl[app.steal_item_no[app.steal_msg_idx]] + "を落とした";
                                        } else {
                                            app.steal_msg[app.steal_msg_idx] = item_nam_tbl[app.steal_item_no[app.steal_msg_idx]] + "を盗んだ";
                                        }

                                    } else {
                                        if (skill_data_tbl[app.skillIdxSta][8] == 204) {
                                            app.steal_msg[app.steal_msg_idx] = item_nam_tbl[app.steal_item_no[app.steal_msg_idx]] + "を落としたが持ちきれない";
                                        } else {
                                            app.steal_msg[app.steal_msg_idx] = item_nam_tbl[app.steal_item_no[app.steal_msg_idx]] + "を盗んだが持ちきれない";
                                        }
                                    }
                                }

                            } else {
                                // In the three-attempt mode an empty result says no more items can
                                // be stolen, whether or not the enemy had any.
                                if (skill_data_tbl[app.skillIdxSta][12] != 4) {
                                    if ((app.monster_dat_tbl[idx - app.btl_ply_max][16] != -1) || (app.monster_dat_tbl[idx - app.btl_ply_max][17] != -1) || (app.monster_dat_tbl[idx - app.btl_ply_max][18] != -1)) {
                                        if (skill_data_tbl[app.skillIdxSta][8] == 204) {
                                            app.steal_msg[app.steal_msg_idx] = emy_name_get(app, idx) + "は落とさなかった";
                                        } else {
                                            app.steal_msg[app.steal_msg_idx] = emy_name_get(app, idx) + "から盗めなかった";
                                        }
                                    } else {
                                        if (skill_data_tbl[app.skillIdxSta][8] == 204) {
                                            app.steal_msg[app.steal_msg_idx] = emy_name_get(app, idx) + "は落とす物がない";
                                        } else {
                                            app.steal_msg[app.steal_msg_idx] = emy_name_get(app, idx) + "は盗める物がない";
                                        }
                                    }
                                } else {
                                    app.steal_msg[app.steal_msg_idx] = emy_name_get(app, idx) + "はこれ以上盗める物がない";
                                }
                            }
                        } else {

                            // With no items in columns 16 to 18, all three flags are set so later
                            // calls go straight to the no-items message.
                            if ((app.monster_dat_tbl[idx - app.btl_ply_max][16] == -1) && (app.monster_dat_tbl[idx - app.btl_ply_max][17] == -1) && (app.monster_dat_tbl[idx - app.btl_ply_max][18] == -1)) {
                                app.steal_end_chk[idx - app.btl_ply_max][0] = true;
                                app.steal_end_chk[idx - app.btl_ply_max][1] = true;
                                app.steal_end_chk[idx - app.btl_ply_max][2] = true;

                                if (skill_data_tbl[app.skillIdxSta][8] == 204) {
                                    app.steal_msg[app.steal_msg_idx] = emy_name_get(app, idx) + "は落とす物がない";
                                } else {
                                    app.steal_msg[app.steal_msg_idx] = emy_name_get(app, idx) + "は盗める物がない";
                                }
                            } else {
                                if (skill_data_tbl[app.skillIdxSta][8] == 204) {
                                    app.steal_msg[app.steal_msg_idx] = emy_name_get(app, idx) + "は落とさなかった";
                                } else {
                                    app.steal_msg[app.steal_msg_idx] = emy_name_get(app, idx) + "から盗めなかった";
                                }
                            }
                        }
                    } else {
                        if (skill_data_tbl[app.skillIdxSta][8] == 204) {
                            app.steal_msg[app.steal_msg_idx] = emy_name_get(app, idx) + "は落とす物がない";
                        } else {
                            app.steal_msg[app.steal_msg_idx] = emy_name_get(app, idx) + "は盗める物がない";
                        }
                    }
                } else {
                    app.steal_msg[app.steal_msg_idx] = "仲間から盗むなんてとんでもない！";
                }

                // Every handled attempt takes one message slot, failures included.
                app.steal_msg_idx++;
            }
        }
    }

    //	通常攻撃のモーションを全て元に戻す
    private void nor_atk_flg_reset(GameLib app) {
        int i;
        // Clears the first 12 entries of both flag arrays, so each must hold at least 12.
        for (i = 0; i < 12; i++) {
            app.nor_atk_hit_flg[i] = false;
            app.nor_atk_cri_flg[i] = false;
        }
    }
}
