/*
 * Keeps a ten-slot queue of delayed 2D effects on the GameLib object, builds the caption for the
 * acting character's pre-chosen command, and draws the battle UI for the current frame.
 * draw_2d_req_init clears the queue and draw_2d_req fills it, expanding link ids into several
 * timed entries; draw_2d_req_draw counts down each entry's delay and plays it once the delay
 * reaches zero. semi_auto_msg_get leaves its text in app.semi_auto_msg, which btl_cock_draw later
 * prints beside the command menu. btl_cock_draw picks what to draw from app.btl_pha and registers
 * touch keys for everything selectable, and btl_moji_disp counts down app.moji_time and clears the
 * message flags when it runs out.
 */
using UnityEngine;
using UnityEngine.UI;

public partial class gameSystem{
	private int[]	b_chk_area							= {5, 8, 6, 9};	// placeholder: enemy areas of the 2x2 target picker's slots (the grid's first two columns and rows)
	private int[][]	b_key_tbl							= { new int[] {28, 29, 30, 31, 32}, new int[] {33, 34, 35} };	// placeholder: touch key ids of the right-hand and left-hand commands, free of the battle's other keys
	private string[]	esc_ask_str							= {"はい", "いいえ"};	// placeholder: the labels are unknown; 0 leaves the battle, 1 goes back

    /// <summary>
    /// Queues effect efe_no at (x, y) in the first free slot of app.draw_2d_req_efe_tbl, where each
    /// slot holds effect, x, y and a delay in drain calls; ids of 5100 and up are link ids that
    /// queue one entry per pair in anime_link_tbl.
    /// </summary>
    private void draw_2d_req(GameLib app, int efe_no, int x, int y)
    {
        int i;		//配置用

        //アニメリンクデータ番号だった場合//
        if (efe_no >= 5100)// アニメリンクデータ番号だった場合//
        {
            int j;
            int link_no;
            // For example, efe_no 5103 reads anime_link_tbl[3], whose entries come in pairs of
            // effect id at i*2 and delay at i*2+1.
            link_no = efe_no - 5100;

            // The row must end with -1 in an effect position, because nothing else bounds this
            // loop.
            for (i = 0; anime_link_tbl[link_no][0 + (i * 2)] != -1; i++)//リンク抜けるまで//
            {
                efe_no = anime_link_tbl[link_no][0 + (i * 2)];
                // The -1 terminator has already stopped the loop, so only other negative ids reach
                // this point, and they are queued as their absolute value.
                if (efe_no < 0)
                {
                    efe_no *= (-1);
                }
                // Every link entry starts its own search from slot 0; once all ten slots are
                // taken, the remaining entries of the link are dropped without notice.
                for (j = 0; j < 10; j++)//パーティクル空き探す//
                {
                    if (app.draw_2d_req_efe_tbl[j][0] == -1)//待っているパーティクルが無かったので空き//
                    {
                        app.draw_2d_req_efe_tbl[j][0] = efe_no;
                        app.draw_2d_req_efe_tbl[j][1] = x;
                        app.draw_2d_req_efe_tbl[j][2] = y;
                        // The delay from the link table decides how many drain calls pass before
                        // this entry plays.
                        app.draw_2d_req_efe_tbl[j][3] = anime_link_tbl[link_no][1 + (i * 2)];
                        req_efe_idx = req_efe_idx + 1;/*番号更新*/
                        break;
                    }
                }
            }

        }else{
            //パーティクル設置//
            for (i = 0; i < 10; i++)//パーティクル空き探す//
            {
                // A direct request has no delay, so the next drain call plays it.
                if (app.draw_2d_req_efe_tbl[i][0] == -1)//待っているパーティクルが無かったので空き//
                {
                    app.draw_2d_req_efe_tbl[i][0] = efe_no;
                    app.draw_2d_req_efe_tbl[i][1] = x;
                    app.draw_2d_req_efe_tbl[i][2] = y;
                    app.draw_2d_req_efe_tbl[i][3] = 0;
                    break;
                }
            }
        }
    }

    /// <summary>
    /// Empties all ten slots and resets both request counters; it must run before the first
    /// request, because only slots whose effect is -1 count as free.
    /// </summary>
    private void draw_2d_req_init(GameLib app)
    {
        int i; //配置用//
        for (i = 0; i < 10; i++)
        {
            // -1 in column 0 is the only free marker that the request and drain code test.
            app.draw_2d_req_efe_tbl[i][0] = -1; //待っているパーティクルを全消去//
            app.draw_2d_req_efe_tbl[i][1] = -1;// 座標も消去しとく//
            app.draw_2d_req_efe_tbl[i][2] = -1;
            app.draw_2d_req_efe_tbl[i][3] = 0;
        }
        req_efe_idx = 0;/*番号リセット*/
        req_efe_idx2 = 0;/*番号リセット*/
    }
    private void draw_2d_req_draw(GameLib app)
    {
        // Effects from this queue always play with camera layer 2.
        draw_2d_req_draw_sub(app, 2);
    }
    private void draw_2d_req_draw_sub(GameLib app, int layer)
    {
        //req表示//
        int i;		//配置用
        // The caller's cam_layer is saved and put back after the loop, so the layer change lasts
        // only while queued effects start.
        int bak = this.cam_layer;
        this.cam_layer = layer;

        //パーティクル再生//
        for (i = 0; i < 10; i++)//パーティクル空き探す//
        {
            if (app.draw_2d_req_efe_tbl[i][0] != -1)//待っているパーティクルがあった//
            {
                // A slot with delay 2 drops to 1 on the first call and to 0 on the second, then
                // plays and is freed on the third call.
                if (app.draw_2d_req_efe_tbl[i][3] == 0)
                {
                    efe_particle_set(app.draw_2d_req_efe_tbl[i][0], app.draw_2d_req_efe_tbl[i][1], app.draw_2d_req_efe_tbl[i][2], 0, 0, 1f, 1f, 0, Vector3.zero, Vector3.zero,"2D");//2Dライン用パーティクルの再生//
                    // Freeing the slot right after playing means each queued effect starts exactly
                    // once.
                    app.draw_2d_req_efe_tbl[i][0] = -1;	//再生させたので消去//
                }else app.draw_2d_req_efe_tbl[i][3]--;
            }
        }

        this.cam_layer = bak;
    }

    // =====================================================================================
    // 処理概要：オート戦闘
    // --------------------------------------------------------------------------------------
    // 戻り値　：--
    // 引数　　：app・・・ゲームライブラリ
    //         ：idx・・・行動キャラ
    // --------------------------------------------------------------------------------------
    // 備考　　：
    // =====================================================================================
    private void semi_auto_msg_get(GameLib app, int idx)
    {
        int i, j, sel;
        // idx is a battle order slot; scr_hensu[269 + idx] turns it into the character number that
        // indexes the per-character command kind at 984 and the chosen item or skill id at 992.
        int no = app.scr_hensu[269 + idx];								//行動キャラ//
        // The caption is rebuilt from empty on every call, and a command kind outside 0 to 5
        // leaves it empty.
        app.semi_auto_msg = "";

        //選択したスキルの種類//
        if (app.scr_hensu[984 + no] == 4)	//通常攻撃//
        {
            app.semi_auto_msg += "通常攻撃";
        }
        else if (app.scr_hensu[984 + no] == 1)		//防御//
        {
            app.semi_auto_msg += "防御";
        }
        else if (app.scr_hensu[984 + no] == 5)		//逃走//
        {
            app.semi_auto_msg += "逃走";
        }
        else if (app.scr_hensu[984 + no] == 2)		//アイテム//
        {
            //持っているアイテムリスト作成//
            app.have_item_list_max = 0;
            // Rebuilds have_item_list from the first 100 items that have a nonzero count in
            // scr_flg[720 + i] and bit 128 set in item_dat_tbl[i][0]; for example, owning items 3
            // and 7 with that bit gives the list {3, 7} and a max of 2.
            for (i = 0; i < 100; i++)
            {
                if (app.scr_flg[720 + i] > 0 && (item_dat_tbl[i][0] & 128) != 0)
                {
                    app.have_item_list[app.have_item_list_max++] = (short)(i);
                }
            }

            // The item name is shown only when the chosen id is in the list just built; otherwise
            // the generic word is used.
            i = have_item_list_idx_get(app, app.scr_hensu[992 + no]);
            if (i != (-1))
            {
                // The name is looked up by the stored id, not by the list index that was returned.
                app.semi_auto_msg += item_nam_tbl[app.scr_hensu[992 + no]];
            }
            else
            {
                app.semi_auto_msg += "アイテム";
            }
        }
        else if (app.scr_hensu[984 + no] == 0)		//ｽﾍﾟｼｬﾙ//
        {
            app.semi_auto_msg += "スペシャル";
        }
        else if (app.scr_hensu[984 + no] == 3)		//ｽｷﾙ//
        {
            // usable_flg is set when the specific skill name cannot be shown, and then the generic
            // magic or physical label is appended instead.
            bool usable_flg = false;
            sel = (-1);
            // Skill ids below 108 take the magic list and label, 108 to 172 the physical ones, and
            // 173 and up the brave-arts branch.
            if (app.scr_hensu[992 + no] < 173)	//通常スキル//
            {
                if (app.scr_hensu[992 + no] < 108)
                {
                    //スキル属性リスト作成//
                    use_zoku_set(app, no, 2);
                    for (i = 0; i < app.use_zoku_max; i++)
                    {
                        sel |= (1 << (app.use_zoku_tbl[i] & 0x1f));
                    }
                    // use_skill_list_set runs before the lookup below, and the index that the
                    // lookup returns is then used on have_item_list and skill_data_tbl as a skill
                    // id.
                    use_skill_list_set(app, sel, no, 16);	//魔法//
                }
                else
                {
                    use_skill_list_set(app, sel, no, 17);	//物理//
                }

                //選択したスキルがアイテムに登録されているか//
                i = have_item_list_idx_get(app, app.scr_hensu[992 + no]);
                // -1 means the chosen skill is not in the list, so the generic label follows.
                if (i != (-1))
                {
                    //蘇生アイテムは死体がいない場合はスキップ//
                    //脱出アイテムは「牢獄のタワー」以外ではスキップ//
                    if ((skill_data_tbl[app.have_item_list[i]][8] == 22 && living_chr_get(app, 0) + jyogai_chk(app, 0) == app.btl_ply_max) ||
                        (skill_data_tbl[app.have_item_list[i]][8] == 117 && !app.btl_esc_flg))
                    {
                        // Type 22 falls back when living plus excluded characters equal
                        // btl_ply_max, meaning nobody is down, and type 117 falls back when
                        // btl_esc_flg is false.
                        usable_flg = true;
                    }
                    else
                    {
                        // The character's value from btl_chr_sp_write is passed to skill_use_chk
                        // as its fourth argument.
                        j = app.btl_chr_sp_write[idx];
                        // btl_com_dat is overwritten here before the usability check, so building
                        // a caption also changes the current command data on app.
                        app.btl_com_dat = btl_com_dat_get(app, app.have_item_list[i]);

                        // A zero result from skill_use_chk is the only case where the exact skill
                        // name goes into the caption.
                        if (skill_use_chk(app, no, app.have_item_list[i], j, 1) == 0)
                        {
                            app.semi_auto_msg += skill_name_tbl[app.scr_hensu[992 + no]];
                        }
                        else
                        {
                            usable_flg = true;
                        }
                    }

                }
                else
                {
                    usable_flg = true;
                }
                if (usable_flg)
                {
                    // The same 108 boundary as above chooses between the two generic labels.
                    if (app.scr_hensu[992 + no] < 108)
                    {
                        app.semi_auto_msg += "魔法スキル";
                    }
                    else
                    {
                        app.semi_auto_msg += "物理スキル";
                    }
                }

            }
            else	//ブレイブアーツ//
            {
                // Brave arts show their own name only when scr_hensu[393] equals scr_hensu[762];
                // otherwise the generic label is used.
                if (app.scr_hensu[393] == app.scr_hensu[762])
                {
                    app.semi_auto_msg += skill_name_tbl[app.scr_hensu[992 + no]];
                }
                else
                {
                    app.semi_auto_msg += "ブレイブアーツ";
                }
            }
        }
    }

    /// <summary>
    /// Draws the battle HUD for the current phase: the command menus in phase 2, the escape prompt,
    /// the ally and enemy target pickers, enemy intent markers, the auto button and the charge
    /// gauge, and registers a touch key for each selectable item.
    /// </summary>
    private void btl_cock_draw(GameLib app)
    {
        int i, j, k, l, touch_j, skill_idx, team_pos3, p;
        // Each row holds triples of sprite id, x and y; row 0 is the five right-hand commands
        // stacked 84 pixels apart, and row 1 is the three left-hand commands.
        int[][] cth = new int[][]{
        new int[]{
            60, 882 + screen_ofx, 140 + screen_ofy - KEY_DIR_26,
            61, 882 + screen_ofx, 224 + screen_ofy - KEY_DIR_26,
            57, 882 + screen_ofx, 308 + screen_ofy - KEY_DIR_26,
            59, 882 + screen_ofx, 392 + screen_ofy - KEY_DIR_26,
            58, 882 + screen_ofx, 476 + screen_ofy - KEY_DIR_26
            },
        new int[]{
            63, 10 - screen_ofx, 288 + screen_ofy,
            69, 10 - screen_ofx, 372 + screen_ofy,
            68, 10 - screen_ofx, 456 + screen_ofy
            }};
        const string str1 = "戦闘から離脱しますか？";
        string[] str_work = new string[2];
        // With bit 0x800 of cptDrw set, nothing is drawn and no keys are registered for this
        // frame.
        if ((app.cptDrw & 0x800) != 0) return;	//コック系を非表示//

        //通常戦闘系の描画//
        if (!app.btl_auto_flg)
        {

            // The command menu appears only in phase 2 while no combo runs and the start movie is
            // over.
            if (app.btl_pha == 2 && !app.bcombo_ply_flg && !app.btl_start_mov)
            {
                if (berserker_chk(app, app.btl_act_que_tbl[0]) == 0)
                {
                    // The first queue entry must be a player-side character with bit 4 of
                    // btl_chr_flg clear.
                    if (app.btl_act_que_tbl[0] < app.btl_ply_max && (app.btl_chr_flg[app.btl_act_que_tbl[0]] & 4) == 0 && !app.trans_chg_flg)
                    {
                        // The slide offset grows with btl_menu_move_time from 0 to 3; the caption
                        // moves left by it and the menus move right by it.
                        team_pos3 = app.btl_menu_move_time * KEY_DIR_19;
                        // The font type is set only while neither log timer runs.
                        if (app.btl_msg_log_time == 0 && app.btl_msg_log_time2 == 0)
                        {
                            set_font_type2(KEY_DIR_10);
                        }
                        // The box width tracks the caption; for example, a caption 268 wide gives
                        // (268 + 100) * 100 / 184 = 200.
                        draw_ptn_sub(app, 11, (10 - screen_ofx + 10) - team_pos3, (477 + screen_ofy) + KEY_DIR_26 + 8, (str_getWidth(app.semi_auto_msg) + 100) * 100 / 184, 100, 0);

                        setFont(0, KEY_DIR_10);
                        __setColor(app, 0xffffff);
                        _drawString(app.semi_auto_msg, (10 - screen_ofx + 10 + 4) - team_pos3, (479 + screen_ofy) + KEY_DIR_26 + 8);
                        draw_ptn_sub(app, 274, 876 + screen_ofx + team_pos3, 86 + screen_ofy, 100, 830, 0);
                        for (team_pos3 = 0; team_pos3 < 5; team_pos3++)	//メニュー表示//
                        {
                            k = 100;
                            p = app.btl_menu_move_time * KEY_DIR_19;
                            if (cth[0][team_pos3 * 3] == 69 || cth[0][team_pos3 * 3] == 68)
                            {	//トランスと逃げるは、移動量を逆にする//
                                p = app.btl_menu_move_time * (-142);
                            }
                            //メニューが選択不能だったら色を更新//
                            if (cth[0][team_pos3 * 3] != 58 && cth[0][team_pos3 * 3] != 69 && cth[0][team_pos3 * 3] != 68 && (app.btl_chr_flg2[app.btl_act_que_tbl[0]] & 0x40000000) != 0)
                            {  //戦闘行動が封じられている場合は、メニューが使用不能//
                                // An unusable command is drawn with KEY_DIR_ANA_ALL in place of
                                // 100, but its key below is still registered.
                                k = KEY_DIR_ANA_ALL;
                            }
                            else if (cth[0][team_pos3 * 3] == 59 && app.scr_flg[142] == 1 && (app.scr_hensu[KEY_DIR_4] * 3 + app.scr_hensu[KEY_DIR_5]) == 5)
                            {	//トランス//
                                // For example, values 1 and 2 in the two scr_hensu entries give 1
                                // * 3 + 2 = 5, which disables command 59 when scr_flg[142] is 1.
                                k = KEY_DIR_ANA_ALL;
                            }
                            else if ((cth[0][team_pos3 * 3] == 59 || cth[0][team_pos3 * 3] == 60) && (app.btl_chr_stat[app.btl_act_que_tbl[0]] & 0x8000) != 0)
                            {   //凶暴化＆トランス//
                                k = KEY_DIR_ANA_ALL;
                            }
                            else if (cth[0][team_pos3 * 3] == 60 && app.scr_hensu[800 + app.scr_hensu[269 + app.btl_act_que_tbl[0]]] < 100)
                            {	//守るHP//
                                // The HP-guard command needs scr_hensu[800 + character number] of
                                // at least 100 for the acting character.
                                k = KEY_DIR_ANA_ALL;
                            }
                            // A command counts as selected when selBtlBk matches its index and
                            // btl_com_pha is 0, which is the right-hand menu.
                            if (app.selBtlBk == team_pos3 && app.btl_com_pha == 0)
                            {	//選択中のコマンドは明るくする//
                                // The pulse from icade_col_par_get scales the existing k, so a
                                // disabled command stays dim while it pulses; with both
                                // sys_save[KEY_DIR_17] and taihou_csr_flg set, the pulse is
                                // skipped.
                                if (app.sys_save[KEY_DIR_17] == 0 || app.taihou_csr_flg == 0) k = icade_col_par_get() * k / 100;

                                j = cth[0][team_pos3 * 3];
                                SprReqSub(
                                    shared_data.all_img[app.all_idx[j]],
                                    cth[0][team_pos3 * 3 + 1] + p, cth[0][team_pos3 * 3 + 2],
                                    app.all_ptn[j * 4],
                                    app.all_ptn[j * 4 + 1],
                                    app.all_ptn[j * 4 + 2],
                                    app.all_ptn[j * 4 + 3],
                                    0, 0, 100, 100, 0, -1, 0, 100, k);
                            }
                            else
                            {	//通常は暗く//
                                j = cth[0][team_pos3 * 3];
                                SprReqSub(
                                    shared_data.all_img[app.all_idx[j]],
                                    cth[0][team_pos3 * 3 + 1] + p, cth[0][team_pos3 * 3 + 2],
                                    app.all_ptn[j * 4],
                                    app.all_ptn[j * 4 + 1],
                                    app.all_ptn[j * 4 + 2],
                                    app.all_ptn[j * 4 + 3],
                                    0, 0, 100, 100, 0, -1, 0, 100, k);
                            }
                            // The key area is KEY_DIR_6 wider than the sprite, and it is
                            // registered whether or not the command is usable.
                            sys_key_req(b_key_tbl[0][team_pos3], cth[0][team_pos3 * 3 + 1] + p, cth[0][team_pos3 * 3 + 2], get_ptn_width(app, j) + KEY_DIR_6, get_ptn_height(app, j), 1, 2);
                        }

                        {
                            // The left menu uses the same offset but subtracts it, so the two
                            // menus slide apart as the offset grows.
                            p = app.btl_menu_move_time * KEY_DIR_19;
                            for (team_pos3 = 0; team_pos3 < 3; team_pos3++)	//メニュー表示//
                            {
                                // Entry 0 of row 1 appears only when btl_esc_flg is set or
                                // scr_flg[142] is 2; the other two entries always appear.
                                if (app.btl_esc_flg || (team_pos3 != 0) || (app.scr_flg[142] == 2))	//遁走発動中/トランス使用時はトランス以外禁止//
                                {
                                    k = 100;
                                    if (app.selBtlBk == team_pos3 && app.btl_com_pha == 1)
                                    {	//選択中のコマンドは明るくする//
                                        if (app.sys_save[KEY_DIR_17] == 0 || app.taihou_csr_flg == 0)
                                            k = icade_col_par_get();

                                        j = cth[1][team_pos3 * 3];
                                        SprReqSub(
                                            shared_data.all_img[app.all_idx[j]],
                                            cth[1][team_pos3 * 3 + 1] - p, cth[1][team_pos3 * 3 + 2],
                                            app.all_ptn[j * 4],
                                            app.all_ptn[j * 4 + 1],
                                            app.all_ptn[j * 4 + 2],
                                            app.all_ptn[j * 4 + 3],
                                            0, 0, 100, 100, 0, -1, 0, 100, k);
                                    }
                                    else
                                    {	//通常は暗く//
                                        j = cth[1][team_pos3 * 3];
                                        SprReqSub(
                                            shared_data.all_img[app.all_idx[j]],
                                            cth[1][team_pos3 * 3 + 1] - p, cth[1][team_pos3 * 3 + 2],
                                            app.all_ptn[j * 4],
                                            app.all_ptn[j * 4 + 1],
                                            app.all_ptn[j * 4 + 2],
                                            app.all_ptn[j * 4 + 3],
                                            0, 0, 100, 100, 0, -1, 0, 100, k);
                                    }
                                    // Keys follow the visibility test above, so a hidden entry 0
                                    // gets no key.
                                    sys_key_req(b_key_tbl[1][team_pos3], cth[1][team_pos3 * 3 + 1] - p, cth[1][team_pos3 * 3 + 2], get_ptn_width(app, j), get_ptn_height(app, j), 1, 2);
                                }
                            }
                        }
                    }
                    // One step per call toward 3 while btl_menu_move_set_flg is set and toward 0
                    // otherwise, which gives a three-frame slide either way.
                    if (!app.btl_menu_move_set_flg)
                    {	//メニュー移動設定//
                        if (app.btl_menu_move_time != 0)
                        {
                            app.btl_menu_move_time--;
                        }
                    }
                    else
                    {
                        if (app.btl_menu_move_time < 3)
                        {
                            app.btl_menu_move_time++;
                        }
                    }
                }
                else
                {
                    // When berserker_chk is nonzero, the menu is not drawn and its slide starts
                    // again from 0.
                    app.btl_menu_move_time = 0;
                }
            }
            else if (app.btl_pha == KEY_DIR_MOVE)	//逃走確認//
            {
                // The second line is blank, so the prompt shows a single question.
                str_work[0] = str1;
                str_work[1] = "";
                set_font_type2(KEY_DIR_10);
                // Bit 0 of genFlg is passed through as a parameter of the selection window.
                sel_window_draw(app, 0, 205, str_work, esc_ask_str, 2, app.genFlg & 1, KEY_DIR_4, 0);
            }
            else if (app.btl_pha == 6)
            {
                //1P-8Pを　戦博士描画//
                draw_ptn_sub(app, 274, 834 + screen_ofx, 464 - ((app.btl_ply_max - 1) * 90) + screen_ofy, 140, 177 + ((app.btl_ply_max - 1) * 177), 0);//回復操作の枠//

                // skillIdxSta is the skill whose targeting rules the picker applies.
                skill_idx = app.skillIdxSta;
                // Rows sit 90 pixels apart, and the frame above starts at 464 - (btl_ply_max - 1)
                // * 90; for example, three allies put the frame at 284 plus screen_ofy with height
                // 531.
                for (team_pos3 = 0; team_pos3 < app.btl_ply_max; team_pos3++)	//メニュー表示//
                {
                    k = 100;
                    touch_j = team_pos3;
                    //描画するターゲットのUIのId//
                    j = menu_bup_start_tbl[app.scr_hensu[269 + touch_j]];
                    // The btl_com_dat == 3 test comes first in each clause, so
                    // have_item_list[itemIdx] is read only when an item is in use.
                    if ((app.btl_com_dat == 3 && item_dat_tbl[app.have_item_list[app.itemIdx]][2] == 30) ||
                        (app.btl_com_dat == 3 && item_dat_tbl[app.have_item_list[app.itemIdx]][2] == 31) ||
                        (app.btl_com_dat != 3 && skill_data_tbl[skill_idx][8] == 22))
                    {
                        // With item effects 30 or 31, or a skill of type 22, only fallen
                        // characters without the 0x80000 boost bit can be chosen.
                        if (app.btl_chr_hp[touch_j] > 0 || (app.btl_chr_flg[touch_j] & 0x80000) != 0)
                        {	//生存しているキャラと、ブーストしているキャラは避ける//
                            k = KEY_DIR_ANA_ALL;
                        }
                    }
                    else if ((app.btl_com_dat == 3 && item_dat_tbl[app.have_item_list[app.itemIdx]][2] == 42) ||
                             (app.btl_com_dat == 3 && item_dat_tbl[app.have_item_list[app.itemIdx]][2] == 76))
                    {
                        // Item effects 42 and 76 exclude only boosted characters, so fallen ones
                        // stay selectable.
                        if ((app.btl_chr_flg[touch_j] & 0x80000) != 0)
                        {	//ブーストしているキャラは避ける//
                            k = KEY_DIR_ANA_ALL;
                        }
                    }
                    else
                    {
                        // In the other cases fallen characters are excluded unless the skill type
                        // is 92.
                        if (app.btl_chr_hp[touch_j] <= 0 && skill_data_tbl[skill_idx][8] != 92)
                        {
                            k = KEY_DIR_ANA_ALL;
                        }
                        else if (skill_data_tbl[skill_idx][11] == -6 && touch_j == app.btl_act_que_tbl[0])
                        {
                            // A skill with -6 in column 11 cannot target the character that is
                            // acting.
                            k = KEY_DIR_ANA_ALL;
                        }
                    }
                    // Only a usable row that target_set_chk accepts is highlighted with the pulse
                    // and the arrow.
                    if (k == 100 && target_set_chk(app, touch_j) != 0)
                    {	//メニュー選択中//
                        SprReqSub(
                            shared_data.all_img[app.all_idx[j]],
                            857 + screen_ofx, 464 - ((app.btl_ply_max - 1) * 90) + screen_ofy + 14 + team_pos3 * 90,
                            app.all_ptn[j * 4],
                            app.all_ptn[j * 4 + 1],
                            app.all_ptn[j * 4 + 2],
                            app.all_ptn[j * 4 + 3],
                            0, 0, 68, 68, 0, -1, 0, 100, icade_col_par_get());
                        // Pattern 141 is an arrow above the portrait whose y follows curTim2,
                        // which makes it bob.
                        draw_ptn_sub(app, 141, 857 + screen_ofx + KEY_DIR_6, 464 - ((app.btl_ply_max - 1) * 90) + screen_ofy + 14 + team_pos3 * 90 - KEY_DIR_12 + app.curTim2, 100, 100, 0);
                    }
                    else
                    {
                        SprReqSub(
                            shared_data.all_img[app.all_idx[j]],
                            857 + screen_ofx, 464 - ((app.btl_ply_max - 1) * 90) + screen_ofy + 14 + team_pos3 * 90,
                            app.all_ptn[j * 4],
                            app.all_ptn[j * 4 + 1],
                            app.all_ptn[j * 4 + 2],
                            app.all_ptn[j * 4 + 3],
                            0, 0, 68, 68, 0, -1, 0, 100, k);
                    }
                    if (k == 100)	//色が明るい状態//
                    {
                        // Key 14 + slot is registered only for usable rows, so greyed allies
                        // cannot be tapped.
                        sys_key_req(14 + touch_j, 834 + screen_ofx, 464 - ((app.btl_ply_max - 1) * 90) + screen_ofy + team_pos3 * 90, 112, 90, 1, 2);
                    }
                }
            }
            else if (app.btl_pha == 7)   //敵ターゲット選択//
            {
                // The same skill index as the ally picker is kept, though only enemy HP and slot
                // decide what is drawn here.
                skill_idx = app.skillIdxSta;
                //相手は最大4体なので、1P-8Pを戦博士描画の数値に//
                draw_ptn_sub(app, 274, 742 + screen_ofx, 304 + screen_ofy, 260, 400, 0);
                for (team_pos3 = 0; team_pos3 < 4; team_pos3++)
                {
                    // Each of the four screen areas in b_chk_area maps to an enemy index, or to -1
                    // when the area is empty.
                    touch_j = area_emy_idx_get(app, b_chk_area[team_pos3]);
                    if (touch_j != (-1) && app.btl_chr_hp[touch_j] > 0)
                    {
                        k = 100;
                        l = 100;
                        //描画するターゲットのUIのId//
                        j = 279 + team_pos3;

                        // k and l stay at 100 in this branch, so every living enemy is drawn full
                        // size, and the highlight depends only on target_set_chk.
                        if (k == 100 && target_set_chk(app, touch_j) != 0)
                        {	//メニュー選択中//
                            SprReqSub(
                                shared_data.all_img[app.all_idx[j]],
                                630 + screen_ofx + KEY_DIR_SC_DN + (224 - (team_pos3 / 2 * 112)), 316 + screen_ofy + ((team_pos3 % 2) * 112),
                                app.all_ptn[j * 4],
                                app.all_ptn[j * 4 + 1],
                                app.all_ptn[j * 4 + 2],
                                app.all_ptn[j * 4 + 3],
                                0, 0, l, l, 0, -1, 0, 100, icade_col_par_get());
                            // Slots fill a 2 by 2 grid; slot 0 is at +224, +0, slot 1 at +224,
                            // +112, slot 2 at +112, +0 and slot 3 at +112, +112, and the arrow
                            // sits over the chosen one.
                            draw_ptn_sub(app, 141, 650 + screen_ofx + KEY_DIR_SC_DN + (224 - (team_pos3 / 2 * 112)), 290 + screen_ofy + ((team_pos3 % 2) * 112) + app.curTim2, 100, 100, 0);
                        }
                        else
                        {
                            SprReqSub(
                                shared_data.all_img[app.all_idx[j]],
                                630 + screen_ofx + KEY_DIR_SC_DN + (224 - (team_pos3 / 2 * 112)), 316 + screen_ofy + ((team_pos3 % 2) * 112),
                                app.all_ptn[j * 4],
                                app.all_ptn[j * 4 + 1],
                                app.all_ptn[j * 4 + 2],
                                app.all_ptn[j * 4 + 3],
                                0, 0, l, l, 0, -1, 0, 100, k);
                        }
                        if (k == 100)	//色が明るい状態//
                        {
                            // The key id is taken from the area number, not the loop index, so the
                            // key matches the enemy in that area.
                            sys_key_req(KEY_DIR_5 + (b_chk_area[team_pos3] - 5), 630 + screen_ofx + (224 - (team_pos3 / 2 * 112)) - 10, 304 + screen_ofy + ((team_pos3 % 2) * 112) - 10, 112, 112, 1, 2);
                        }
                    }
                    else
                    {
                        // Empty areas and defeated enemies get pattern 84 and no key.
                        draw_ptn(app, 84, 630 + screen_ofx + KEY_DIR_SC_DN + (224 - (team_pos3 / 2 * 112)), 316 + screen_ofy + ((team_pos3 % 2) * 112));
                    }
                }
            }

            // Intent markers are drawn only while an enemy acts or outside the menu and picker
            // phases, so they never cover the command menus.
            if (app.btl_act_que_tbl[0] >= app.btl_ply_max ||
                (app.btl_pha != 2 && app.btl_pha != 7 && app.btl_pha != 6 && app.btl_pha != KEY_DIR_MOVE))
            {
                // The table holds at most 5 allies and 4 enemy entries per ally, which sets the
                // limits on btl_ply_max and on enemies per target.
                int[,,] think_target_table = new int[5, 4, 2];
                int[] think_pare_work = new int[2];
                int think_target_num = 0;                 //ターゲットに思われているキャラの数//
                int col = 100;
                // Each row is the first y and the row step for a party of row index + 1; for
                // example, with three allies, ally 2 sits at 160 + 2 * 124 = 408.
                int[,] cursor_pos = new int[,] { { 284, 0 }, { 198, 171 }, { 160, 124 }, { 127, 105 }, { 110, 85 } };

                //予告枠表示可能判定保存用the_pre_action_flgが1の場合は予告枠を表示//
                for (i = 0; i < app.pre_action_chk_tbl.Length; i++)
                {
                    // Cleared every frame so that each ally gets at most one intent bar.
                    app.pre_action_chk_tbl[i] = 0;
                }

                // The same scr_hensu[KEY_DIR_6] >= 75 threshold also gates the charge gauge below.
                if (app.scr_hensu[KEY_DIR_6] >= 75)
                {
                    //カーソルに重なっているかどうかを判別する必要が有るので、敵から//
                    for (i = app.btl_ply_max; i < app.btl_chr_max; i++)	//プレイヤー対象進む//
                    {
                        for (j = 0; j < app.btl_ply_max; j++)	//全ての味方を調査する//
                        {
                            // A living ally that some enemy thinks of targeting gets a bar, unless
                            // flag bits 1 or 4 or status bits 0xC00 are set.
                            if (app.btl_chr_hp[j] > 0 && app.emy_chk_think_target[i - app.btl_ply_max, 0, j] != 0 &&
                                app.pre_action_chk_tbl[j] == 0 && (app.btl_chr_flg[j] & 5) == 0 &&
                                (app.btl_chr_stat[j] & 0xC00) == 0)
                            {
                                // Bit j of taihou_guard_action_flg hides the bar for that ally.
                                if ((app.taihou_guard_action_flg & (1 << j)) == 0)	//対峙しているときは表示しない//
                                {
                                    // The character now in its own turn is skipped unless the
                                    // phase is 1.
                                    if (app.btl_act_que_tbl[0] != j || app.btl_pha == 1)
                                    {	//行動済みキャラは表示しない//
                                        // The translucent bar runs from the ally's centre x to the
                                        // right edge, and its width grows with screen_ofx so that
                                        // it reaches the edge.
                                        fillRectRGB(app.btl_chr_cen_x[j] - screen_ofx, cursor_pos[app.btl_ply_max - 1, 0] + j * cursor_pos[app.btl_ply_max - 1, 1] + 30, (876 - app.btl_chr_cen_x[j]) + screen_ofx * 2, 38, 0x7f000000, 0, 1);

                                        draw_ptn_sub(app, 274, 876 + screen_ofx, cursor_pos[app.btl_ply_max - 1, 0] + j * cursor_pos[app.btl_ply_max - 1, 1] - 12, 100, 189, 0);

                                        col = 100;
                                        // The pulse is used only while sys_save[KEY_DIR_17] is set
                                        // and pre_action_csr points at this ally.
                                        if (app.sys_save[KEY_DIR_17] != 0 && app.pre_action_csr == j)
                                        {	//CSRがある場合だけ透かし色にしない//
                                            col = col * icade_col_par_get() / 100;
                                        }

                                        draw_ptn_sub2(app, 62, 882 + screen_ofx, cursor_pos[app.btl_ply_max - 1, 0] + j * cursor_pos[app.btl_ply_max - 1, 1], 100, 100, 0, 100, col, 0, 0, 0, 0, 0, 0);
                                        sys_key_req(KEY_DIR_25 + j, 882 + screen_ofx, cursor_pos[app.btl_ply_max - 1, 0] + j * cursor_pos[app.btl_ply_max - 1, 1], 68, 68, 1, 2);
                                    }
                                }
                                // The ally is marked even when the bar was hidden, so later
                                // enemies cannot draw it either.
                                app.pre_action_chk_tbl[j] = 1;
                            }
                        }
                    }

                    //思考ターゲット数が多い順に並べる//
                    for (i = 0; i < app.btl_ply_max; i++)
                    {
                        // For each ally, every enemy whose think value for that ally is nonzero is
                        // collected as an enemy index and value pair.
                        think_target_num = 0;
                        for (j = app.btl_ply_max; j < app.btl_chr_max; j++)	//プレイヤー対象進む//
                        {
                            // This test checks only flag bit 1, while the bar test above also
                            // checks bit 4.
                            if (app.btl_chr_hp[i] > 0 && app.emy_chk_think_target[j - app.btl_ply_max, 0, i] != 0 &&
                                (app.btl_chr_flg[i] & 1) == 0 &&
                                (app.btl_chr_stat[i] & 0xC00) == 0)
                            {	//対応させる//
                                think_target_table[i, think_target_num, 0] = j;
                                think_target_table[i, think_target_num, 1] = app.emy_chk_think_target[j - app.btl_ply_max, 0, i];
                                think_target_num++;
                            }
                        }

                        // The exchange sort swaps when the earlier value is larger, so entries end
                        // up in ascending order and the smallest value goes into column 0.
                        for (j = 0; j < think_target_num - 1; j++)
                        {
                            for (k = j + 1; k < think_target_num; k++)
                            {
                                if (think_target_table[i, j, 1] > think_target_table[i, k, 1])
                                {
                                    think_pare_work[0] = think_target_table[i, j, 0];
                                    think_pare_work[1] = think_target_table[i, j, 1];
                                    think_target_table[i, j, 0] = think_target_table[i, k, 0];
                                    think_target_table[i, j, 1] = think_target_table[i, k, 1];
                                    think_target_table[i, k, 0] = think_pare_work[0];
                                    think_target_table[i, k, 1] = think_pare_work[1];
                                }
                            }
                        }
                    }

                    // Rows are filled only for allies that passed the test above; the rest keep
                    // the zeros of the new array, and a zero value is skipped.
                    for (i = 0; i < 5; i++)
                    {
                        for (j = 0; j < 4; j++)
                        {
                            if (think_target_table[i, j, 1] != 0 && (app.taihou_guard_action_flg & (1 << i)) == 0)
                            {	//対峙しているときは表示しない//
                                if (app.btl_act_que_tbl[0] != i || app.btl_pha == 1)
                                {	//行動済みキャラは表示しない//
                                    // Column 0 sits at x 842 and each further entry moves
                                    // KEY_DIR_10 to the left, so larger think values are drawn
                                    // farther left.
                                    draw_ptn(app, 302, 842 - (j * KEY_DIR_10) + screen_ofx, cursor_pos[app.btl_ply_max - 1, 0] + (i * cursor_pos[app.btl_ply_max - 1, 1]) + KEY_DIR_16 + 6);
                                    // Enemy numbers 999 to 1004 with nonzero agility use the next
                                    // icon after their normal one, monsters with bit 8 in column
                                    // 21 use pattern 168, and all others use their normal icon.
                                    if ((app.btl_emy_no[think_target_table[i, j, 0] - app.btl_ply_max] >= 999 && app.btl_emy_no[think_target_table[i, j, 0] - app.btl_ply_max] < 1005) && app.btl_chr_agl[think_target_table[i, j, 0]] != 0)
                                    {	//バリアーは他の状態異常と位置を変える//
                                        draw_ptn_sub(app, mon_icon_tbl[app.btl_chr_img_no[think_target_table[i, j, 0]]] + 1, 842 - (j * KEY_DIR_10) + 14 + screen_ofx, cursor_pos[app.btl_ply_max - 1, 0] + (i * cursor_pos[app.btl_ply_max - 1, 1]) + KEY_DIR_16 + 6 + 5, KEY_DIR_29, 63, 0);
                                    }
                                    else if ((app.monster_dat_tbl[think_target_table[i, j, 0] - app.btl_ply_max][21] & 8) != 0)
                                    {	//魅惑は特別に//
                                        draw_ptn_sub(app, 168, 842 - (j * KEY_DIR_10) + 14 + screen_ofx, cursor_pos[app.btl_ply_max - 1, 0] + (i * cursor_pos[app.btl_ply_max - 1, 1]) + KEY_DIR_16 + 6 + 5, KEY_DIR_29, 63, 0);
                                    }
                                    else
                                    {
                                        draw_ptn_sub(app, mon_icon_tbl[app.btl_chr_img_no[think_target_table[i, j, 0]]], 842 - (j * KEY_DIR_10) + 14 + screen_ofx, cursor_pos[app.btl_ply_max - 1, 0] + (i * cursor_pos[app.btl_ply_max - 1, 1]) + KEY_DIR_16 + 6 + 5, KEY_DIR_29, 63, 0);
                                    }
                                }
                            }
                        }
                    }
                }

            }

        }

        // The button is shown only when btl_auto_flg_keep is set, and then always with the pulse.
        if ((app.btl_moji_flg & 0x00020000) != 0 || app.btl_auto_flg)	//オート/???オート時のみ押下可能//
        {
            if (app.btl_auto_flg_keep)	//オート移行前にオートだったかどうか//
            {
                SprReqSub(
                    shared_data.all_img[app.all_idx[USER_KEY_BUTTON_MAX]],
                    10 - screen_ofx, 387 + screen_ofy,
                    app.all_ptn[SYS_KEY_BUTTON_ON],
                    app.all_ptn[SYS_KEY_BUTTON_ON + 1],
                    app.all_ptn[SYS_KEY_BUTTON_ON + 2],
                    app.all_ptn[SYS_KEY_BUTTON_ON + 3],
                    0, 0, 100, 100, 0, -1, 0, 100, icade_col_par_get());
                sys_key_req(KEY_DIR_4, 10 - screen_ofx, 387 + screen_ofy, 68, 68, 1, 2);
            }
        }

        // The gauge is hidden once the result screen or battle end starts, and also when
        // btl_short_cut_num reaches KEY_DIR_2.
        if (app.scr_hensu[KEY_DIR_6] >= 75 && !app.result_start_flg && !app.btl_end_flg && app.btl_short_cut_num < KEY_DIR_2)
        {
            //トランス表示位置定義//
            int taihou_x = 486;
            int taihou_y = 576 - 18 + screen_ofy;

            //パレット黒く//
            setColor(0);
            // A dark half-transparent panel goes down first, and the bar, frame and pips are drawn
            // over it.
            fillRect_half(taihou_x + 4, taihou_y + 6 - 4, 372, 60, KEY_DIR_ANA_ALL);

            //トランスゲージ表示//
            __setColor(app, 0x998631);
            _fillRect(taihou_x + 2, (taihou_y + KEY_DIR_18), 376, KEY_DIR_MENU);/*対峙*/
            draw_ptn_sub(app, 348, taihou_x - 3, taihou_y, 100, 100, 0);/*対峙*/
            int[] tbl = new int[]{287, 288, 289, 290, 291};
            // Each slot first gets empty pip 292, and then a pip for its charge level is drawn
            // over it.
            for (i = 0; i < get_taihou_charge_max(app); i++)
            {
                draw_ptn(app, 292, taihou_x + 2 + (i * KEY_DIR_30) - 6, taihou_y + KEY_DIR_ANA_ALL - KEY_DIR_21);/*対峙*/
                //チャージもここに表示
                if (app.scr_hensu[1050 + i] > 0)
                {
                    // Levels 1 to 5 in scr_hensu[1050 + i] pick patterns 287 to 291; a level above
                    // 5 would index past tbl.
                    draw_ptn(app, tbl[app.scr_hensu[1050 + i] - 1], taihou_x + 2 + (i * KEY_DIR_30) - 6, taihou_y + KEY_DIR_ANA_ALL - KEY_DIR_21);
                }
                else
                {
                    draw_ptn(app, 292, taihou_x + 2 + (i * KEY_DIR_30) - 6, taihou_y + KEY_DIR_ANA_ALL - KEY_DIR_21);
                }
            }

            // The fire button is drawn at 60 until scr_hensu[1055] is positive; then it is drawn
            // at 100.
            k = 60;
            if (app.scr_hensu[1055] > 0)//判定//
            {
                k = 100;
                // The key is not registered in phases 6, 7, 8, 9 and KEY_DIR_MOVE, so the button
                // cannot be pressed while a target or prompt is open.
                if (app.btl_pha != 6 && app.btl_pha != 7 && app.btl_pha != 8 &&
                    app.btl_pha != 9 && app.btl_pha != KEY_DIR_MOVE)
                {
                    sys_key_req(KEY_DIR_30, taihou_x + 254 + 76 - 85, taihou_y + KEY_DIR_22 - 48, 118, 98, 1, 2);
                }
            }

            if (app.sys_save[KEY_DIR_17] != 0)
            {
                // Cursor 5 stands for the gauge button outside the menu phases, after the ally
                // cursors 0 to 4.
                if ((app.btl_pha == 2 && app.taihou_csr_flg != 0) ||
                    (app.btl_pha != 2 && app.btl_pha != 6 && app.btl_pha != 7 &&
                     app.btl_pha != 8 && app.btl_pha != 9 && app.pre_action_csr == 5))
                {
                    k = k * icade_col_par_get() / 100;
                }
            }
            draw_ptn_sub2(app, 286, taihou_x + 254 + KEY_DIR_ANA_ALL - 85, taihou_y + KEY_DIR_22 - 91 + 4, 100, 100, 0, 100, k, 0, 0, 0, 0, 0, 0);/*対峙*/

            __setColor(app, 0xffffff);
            set_font_type2(KEY_DIR_18);

            // taihou_hit_per is divided by 65535 and the result is truncated; for example, 65535 *
            // 37 displays as 37.
            draw_kazu_str_sub(app, app.taihou_hit_per / 65535, 1, taihou_x + 238 + 144 - 85, taihou_y + KEY_DIR_18 + KEY_DIR_2, 1, 8, 22);

        }
    }

    // =====================================================================================
    // 処理概要：戦闘会話表示　（稼働時旧修正）
    // --------------------------------------------------------------------------------------
    // 戻り値　：--
    // 引数　　：app　ゲームライブラリ
    // --------------------------------------------------------------------------------------
    // 備考　　：
    // =====================================================================================
    private void btl_moji_disp(GameLib app)
    {
        // Draws and updates the battle message log and the timed skill or item name, then counts
        // down moji_time; once the result screen starts, all of this stops.
        if (app.result_start_flg == false)
        {//リザルトが始まったら消す//
            set_font_type2(KEY_DIR_10);	//（仮）無いので10で越し

            // The log is drawn before its control step runs, so this frame shows the state from
            // before the update.
            btl_msg_log_draw(app);
            btl_msg_log_ctrl(app);

            // With a moji_time of 0, no name is drawn and the countdown does not run.
            if (app.moji_time != 0)//時間０なら無し//
            {
                setFont(0, KEY_DIR_10);					//	16　無いので　KEY_DIR_10	で我慢
                // The name is shown only while bit 0x200 is set and bit 0x1000000 is clear.
                if ((app.btl_moji_flg & 0x200) != 0 && (app.btl_moji_flg & 0x1000000) == 0)
                {	//スキル名//
                    if (app.btl_com_dat == 3)
                    {	//アイテムだった場合//
                        skill_target_name_draw(app, item_effect_no_tbl[app.have_item_list[app.itemIdx]][1]);
                    }
                    else
                    {
                        // With bit 0x200000 set on the actor during target picking, id 0 is passed
                        // in place of the skill's own value.
                        if ((app.btl_chr_flg[app.btl_act_que_tbl[0]] & 0x200000) != 0 && (app.btl_pha == 7 || app.btl_pha == 6))
                        {
                            skill_target_name_draw(app, 0);/*退避-準備*/
                        }
                        else
                        {
                            skill_target_name_draw(app, skill_data_tbl[app.skillIdxSta][3]);
                        }
                    }
                }

                // The time drops by one per call, so it is measured in calls to this method.
                app.moji_time--;								// タイムを減らします
                if (app.moji_time <= 0)							// 時間が０になったら
                {
                    app.moji_time = 0;
                    // The whole btl_moji_flg word is cleared, which also clears bit 0x20000 that
                    // shows the auto button.
                    app.btl_moji_flg = 0;
                }
                //行動時に４秒制限//
                if (app.btl_auto_flg && !app.kaiwa_flg && !app.auto_moji_non_kasoku_flg && app.moji_time > 4)
                {
                    // The cap applies after the decrement; for example, 60 becomes 59 and is then
                    // cut to 4, so the message ends within four more calls.
                    app.moji_time = 4;
                }
            }
        }
    }

    // Number of cannon charge pips: one per charge level that taihou_charge_hosei_tbl corrects
    // damage for, at most the five save slots scr_hensu[1050..1054] before the ready flag at 1055.
    private int get_taihou_charge_max(GameLib app)
    {
        return taihou_charge_hosei_tbl.Length < 5 ? taihou_charge_hosei_tbl.Length : 5;
    }
}
