/*
 * Runs the flow around a battle. q_select draws and handles the three-entry menu shown after a
 * party wipe. Entry 0 revives in place when the stored points plus the pending btl_shouhi_agp_num
 * reach KEY_DIR_ANA_ALL. Entry 1 rewinds through btl_retry, and entry 2 leaves the battle; both
 * fold the pending value back into kakin_hensu, except on the final-battle path. pha_btl_ini takes
 * the snapshot that btl_retry restores, and btl_retry_flg tells pha_btl_retry_ini and
 * pha_btl_ini_map to skip reloading character images. Setup moves through the gamPha value each
 * pha_ method leaves, and exp_dat_set and magic_lv_up_chk turn gained points into level counts.
 */
using UnityEngine;
using System;
using System.IO.Compression;
using System.Security.Cryptography;

public partial class gameSystem
{
	private int[][]	bt_map_kousei_dat_sub				= { new int[] {0} };	// placeholder: background 0, layout 0 only
	private int[][]	bt_map_kousei_dat_sub2				= System.Linq.Enumerable.ToArray(System.Linq.Enumerable.Repeat(new int[] {0}, 29));	// placeholder: layout 0 for the backgrounds of areas 1-29
	private float[][][]	btl_chr_pos_dat_sub = { new float[][] { new float[] {3f, 0f, 0f, 0f, 270f, 0f} } };	// placeholder: a party of one; x, y, z, rotation x, y, z
	private float[][][]	btl_riku_pos_dat_sub = { new float[][] { new float[] {3f, 0f, 0f, 0f, 270f, 0f} } };	// placeholder: as btl_chr_pos_dat_sub
	private bool	cam_shake_flg;
	private int[]	ply_next_lv							= System.Linq.Enumerable.ToArray(System.Linq.Enumerable.Repeat(10, 98));	// placeholder: 10 EXP a level for levels 0-97
	private int[]	ply_next_lv2							= {10};	// placeholder: the row read on reaching level 98, the cap
	private short[]	ply_next_skill_lv = {};
	public float	req_efe_delay;
	private float	req_efe_size;
	private float	req_efe_speed;
	private string[]	retry_str							= {"５０ＦＡＰで全回復して続ける", "戦闘の始めから再挑戦する", "タイトルへ戻る"};	// placeholder: the labels are unknown; these follow the texts pha_btl_game_over asks with
	private int[][]	world_ptn_btl_btbg_tbl				= {};
    // 戦闘クエスト終了時に戦闘継続or終了or復活状態にする
    private void q_select(GameLib app)
    {
        // key_fl is 0 when no shortcut was pressed. It is 1 when the press should confirm at once,
        // and 2 when a key press only moved the cursor, which blocks confirming in the same frame.
        int key_fl = 0;
        int retry_end_bak = 0;

        // While efe_draw_flg is zero the menu takes input. Once it is nonzero, the already chosen
        // entry is carried out.
        if (app.efe_draw_flg == 0)
        {
            // Addition binds tighter than &, so the held-key mask is the whole sum. Shortcut
            // triggers are taken only when none of those keys is held.
            if (((app.joyCnt & 1024 + 128 + 64 + 8 + 1) == 0) && ((app.joyTrg & (16384L + 32768L + 65536L)) != 0))
            {
                retry_end_bak = app.selAsk;
                app.selAsk = get_sc_key_idx(app.joyTrg & (16384L + 32768L + 65536L));
                // Pressing the shortcut of the entry already highlighted confirms it. In touch
                // mode any shortcut confirms directly.
                if (retry_end_bak == app.selAsk) {
                    key_fl = 1;
                } else {
                    if (touch_mode == 0) {
                        snd_req_sub(app, KEY_DIR_8, 1);
                        key_fl = 2;
                    } else {
                        key_fl = 1;
                    }
                }
            }
            if (key_fl != 2)
            {
                if ((app.joyTrg & _KEY_DIR_SELECT) != 0 || key_fl != 0)
                {
                    // Entry 0 can only be confirmed when the points are enough and
                    // llboss_death_flg is false. Entries 1 and 2 always pass this check.
                    if (app.selAsk != 0 || sint_get(app, app.kakin_hensu, 0) + app.btl_shouhi_agp_num >= KEY_DIR_ANA_ALL && !app.llboss_death_flg)
                    {
                        snd_req_sub(app, KEY_DIR_9, 1);
                        // q_active2 becomes 1 to 3, and any nonzero value stops the menu drawing
                        // below. The effect that follows is expected to set bit 128 of
                        // efe_draw_flg to run the branch further down.
                        app.q_active2 = (short)(1 + app.selAsk);		// 戦闘継続&&再挑戦(SELECT ・・・ 戦闘継続001return! (KABEPT)	さいちょうせん002return!) / 戦闘終了
                        app.q_selAsk = 1;
                        // Removes the confirm and shortcut bits from this frame's trigger input
                        // after the choice is taken.
                        app.joyTrg &= ~(1024L + 16384L + 32768L + 65536L);
                        app.not_flip_cnt = 2;
                    }
                }
                else if ((app.joyCnt & 1L) != 0)
                {
                    snd_req_sub(app, KEY_DIR_8, 1);
                    // The cursor wraps across the three entries: moving up from 0 gives 2, and
                    // moving down from 2 gives 0.
                    if (--app.selAsk < 0) {
                        app.selAsk = 2;
                    }
                }
                else if ((app.joyCnt & 8L) != 0)
                {
                    snd_req_sub(app, KEY_DIR_8, 1);
                    if (++app.selAsk > 2)
                        app.selAsk = 0;
                }
            }
        }
        else
        {
            // Only bit 128 of efe_draw_flg starts the action. Other nonzero values keep waiting,
            // with no input handled.
            if ((app.efe_draw_flg & 128) != 0)
            {
                if (app.selAsk == 1)   // さいちょうせん002return!【元の戦闘画面に戻る】
                {
                    // 進行不能の為、戦闘開始位置、仲間の移動をキャンセル
                    btl_end_fbx_mov_reset(app);
                    // Any pending point change is added back into kakin_hensu, saved, and shown
                    // before the rewind, so a retry leaves no pending value.
                    if (app.btl_shouhi_agp_num != 0)
                    {
                        sint_add(app, app.kakin_hensu, 0, app.btl_shouhi_agp_num);
                        data_idx_save_short(app, app.kakin_hensu, 6, 0 , app.kakin_hensu.Length);
                        kakin_point_update(app);
                        app.btl_shouhi_agp_num = 0;
                    }
                    btl_retry(app);
                }
                else if (app.selAsk == 0) // 戦闘継続001return!【戦闘開始fromfieldtrigger】
                {
                    // The affordability check is repeated here. If it fails, no revive happens,
                    // but efe_draw_flg is still cleared below.
                    if (sint_get(app, app.kakin_hensu, 0) + app.btl_shouhi_agp_num >= KEY_DIR_ANA_ALL && !app.llboss_death_flg)
                    {
                        app.gamPha = KEY_DIR_20;
                        app.btl_pha = 5;
                        btl_end_fbx_mov_reset(app);
                        for (int i = 0; i < app.btl_ply_max; i++)
                        {
                            // Bit 7 of btl_chr_flg3 is set on every party member, which marks them
                            // for the revive handling in battle.
                            app.btl_chr_flg3[i] |= 1 << 7;
                        }
                        tr_gauge_add(app, app.scr_hensu[762], 0);
                        app.zenmetu_flg = false;
                        app.battle_flg = true;
                        app.battle_end_flg = false;
                        app.scr_flg[KEY_DIR_24] = 0;
                        btl_msg_log_set(app, "全回復で復活！！", "", KEY_DIR_16);
                        app.btl_auto_flg = app.btl_auto_flg_keep = false;
                        // Lowers the pending adjustment by 50. Because this value is later added
                        // into kakin_hensu and is part of the affordability sum, each revive cuts
                        // the usable balance. For example, with 120 stored and a pending value of
                        // 0, one revive leaves 120 + (-50) = 70 usable.
                        app.btl_shouhi_agp_num -= 50;

                        bgm_stop(app);
                        bgm_req(app, app.keep_bgm_no);              //戦闘BGM req
                        analytics_send_idx_label_num(app, KEY_DIR_27, 1, app.scr_hensu[317]);
                    }
                }
                else if (app.scr_flg[142] == 2)     // 最終戦闘
                {
                    // In the final battle, leaving skips the point write-back and the map reload
                    // of the normal exit.
                    app.gamPha = KEY_DIR_ASTER;                     // 最終の「おわり画面」へ
                }
                else
                {
                    // The normal exit goes back to phase 5 with a fade. Map images freed in
                    // pha_btl_ini are loaded again only when map_op_del_flg shows they were
                    // removed.
                    app.gamPha = 5;
                    app.fade_cnt = 5;

                    // マップ用画像の再読込
                    if (app.map_op_del_flg)
                    {
                        image_ptn_set_name_png(app, "set1", KEY_DIR_25, null, -1, KEY_DIR_11, KEY_ALL_WORK_IDX);
                        image_ptn_set_name_png(app, "set", KEY_DIR_30, sys01_ptn, 320, 5, KEY_ALL_WORK_IDX);
                        menu_bup_img_reset(app);
                        app_image_load();
                        app.map_op_del_flg = false;
                    }

                    // 復活しなかった場合
                    if (app.btl_shouhi_agp_num != 0)	// Aジェムを戻す
                    {
                        sint_add(app, app.kakin_hensu, 0, app.btl_shouhi_agp_num);
                        data_idx_save_short(app, app.kakin_hensu, 6, 0 , app.kakin_hensu.Length);
                        kakin_point_update(app);
                        app.btl_shouhi_agp_num = 0;
                    }
                }
                
                // Retry and quit discard this battle's rewards and combo counters, while a revive
                // keeps them. Slots from btl_ply_max upward hold enemies, so slot i maps to enemy
                // effect index i - btl_ply_max.
                if(app.selAsk != 0){
					app.skl_combo_draw_num_sub = app.skl_combo_draw_num = app.skl_combo_num = 0;    //N_SKL_COMBO
					app.btl_get_exp_bonus = app.btl_get_gold_bonus = app.btl_get_skill_point_bonus = 0;
					app.btl_get_exp = 0;
					app.btl_get_gold = 0;
					app.get_item_cnt = 0;
                    for (int i = 0; i < app.btl_chr_max; i++)
                    {
                        if (i >= app.btl_ply_max && app.btl_efe_obj_id_emy[i - app.btl_ply_max] != null)
                        {
                            UnityEngine.Object.Destroy(app.btl_efe_obj_id_emy[i - app.btl_ply_max]);
                            app.btl_efe_obj_id_emy[i - app.btl_ply_max] = null;
                            // Flags a resource unload after enemy effect objects are destroyed.
                            GSYS.res_unload_req_flg = 1;
                        }
                    }
					efe_all_reset(0, 0);							                                    //エフェクト完全初期化
                }
                // Clearing efe_draw_flg makes the chosen action run exactly once.
                app.efe_draw_flg = 0;
            }
        }

        if (app.q_active2 == 0)
        {
            setFont(0, KEY_DIR_12);
            for (int i = 0; i < 3; i++)
            {
                int type = 0;
                int keyReqType = 8;
                int drawType = 1;

                // 文字表示
                __setColor(app, 0xffffff); 
                // The highlighted row uses type 4, key-request bit 14, yellow text and draw bit 4.
                if (i == app.selAsk)
                {
                    type = 4;
                    keyReqType |= 1 << 14;
                    __setColor(app, 0xffff00); 
                    setHutiColor(app, 0); 
                    drawType |= 4;
                }

                // AGP不足で継続できないのは暗く
                if (i == 0)
                {
                    // Entry 0 is greyed when revive is unaffordable. If it is also highlighted,
                    // draw bit 4 is dropped, so it stays dim.
                    if (sint_get(app, app.kakin_hensu, 0) + app.btl_shouhi_agp_num < KEY_DIR_ANA_ALL || app.llboss_death_flg) 
                    {
                        if (i == app.selAsk)
                            drawType &= ~4;
                        __setColor(app, (0x80<<16) + (0x80<<8) + 0x80); 
                    }
                }

                // The correction flag is off only while the row's window and key area are
                // registered, and is switched back on for the text.
                app.sys_key_req_hosei_flg = 0;
                // Rows are 82 pixels apart from y 250. For example, row 2 puts its window at 250 +
                // 164 - 7 = 407, its key area at 405, and its text at 416. Row i registers key
                // number 14 + i.
                window_draw(app, 80, 250 + i * 82 - 7, 800, KEY_DIR_31, keyReqType, type, 100);
                sys_key_req(14 + i, 80, 250 + i * 82 - 9, 800, KEY_DIR_MOVE, 1, 2);
                app.sys_key_req_hosei_flg = 1;
                string cont_str;
                // The third row's label is replaced in the final battle, where quitting leads to
                // the ending screen.
                if (i == 2 && app.scr_flg[142] == 2)
                    cont_str = "戦闘を終了する";
                else
                    cont_str = retry_str[i];
                drawString_sub(app, cont_str, 480, 252 + i * 82, drawType); 
            }
            setFont(0, KEY_DIR_10);
        }
    }

    // 戦いに負けても復活している場合の復元処理用（必要な部分だけ）
    private void btl_retry_data_init(GameLib app)
    {
        // Copies all 2000 flags and 6000 (30 * 8 * 25) variables. btl_retry restores exactly these
        // ranges, so both loops must keep the same sizes.
        for (int i = 0; i < 2000; i++)               app.mem_flg_btl[i] = app.scr_flg[i];                 //ローカルフラグ
        for (int i = 0; i < 30 * 8 * 25; i++)        app.mem_hensu_btl[i] = app.scr_hensu[i];             //ローカル変数
        app.mem_scr_btl_field   = app.scr_btl_field;                                                      //キーワードでの戦闘フィールド指定
        // Clearing btl_retry_flg marks the coming battle as a normal start until btl_retry sets it
        // again.
        app.btl_retry_flg = 0;
    }
    void btl_retry(GameLib app)
    {
        // 戦闘開始時に戻す
        for (int i = 0; i < 2000; i++)              app.scr_flg  [i] = app.mem_flg_btl [i];              //ローカルフラグ
        for (int i = 0; i < 30 * 8 * 25; i++)       app.scr_hensu[i] = app.mem_hensu_btl[i];             //ローカル変数
        // KEY_DIR_MOVE is the same phase pha_btl_ini leaves, so a retry re-enters setup right
        // after the snapshot was taken.
        app.gamPha = KEY_DIR_MOVE; // 戦闘前へ
        app.scr_btl_field = app.mem_scr_btl_field;
        bgm_stop(app);
        // btl_retry_flg = 1 makes pha_btl_retry_ini and pha_btl_ini_map skip btl_chr_img_init and
        // the voice release.
        app.btl_retry_flg = 1;
        // テクスチャ破棄リクエスト
        for (int i = 0; i < 4; i++)
        {
            // Removes objects 9 to 12 and textures 108 to 111, one of each per loop pass.
            deleteGameObjectRec(9 + i);
            if (app.shadow_use_flg == false)
                deleteGameObjectRec(KEY_DIR_MAX + i);
            else if (app.scr_hensu[317] != 999 && app.scr_hensu[317] != 999 && app.scr_hensu[317] != 999)
                deleteGameObjectRec(KEY_DIR_MAX + i);
            deleteTexRec(108 + i);
        }
        // Puts the scale of gobj2d_tbl[1] back to 1 on every axis before the battle is rebuilt.
        gobj2d_tbl[1].transform.localScale = new Vector3(1.0f, 1.0f, 1.0f);
    }

    // タッグ場切り替え選択ｃｈｋ
    private int tag_sel_chk(GameLib app, int tag)
    {
        int ret = 0;
        // Scans all 4000 entries and returns 1 at the first match of tag, or 0 if none matches.
        for(int i = 0; i < 4000; i++)
        {
            if(app.btl_tag_set_tbl[i] == tag) {
                ret = 1; break;
            }
        }
        return ret;
    }

    private int party_lvup_ani_end_chk(GameLib app, int time)
    {
        int ret = 0;
        for (int i = 0; i < app.btl_ply_max; i++)
        {
            // With time -1, the result is 1 while any player has a nonzero animation value or
            // pending level count on any of the four tracks. Any other time matches track 0's
            // animation value exactly.
            if (time == -1)
            {
                if (app.lvup_ani[0][i] > 0 || app.lvup_cnt[0][i] > 0 ||
                    app.lvup_ani[1][i] > 0 || app.lvup_cnt[1][i] > 0 ||
                    app.lvup_ani[2][i] > 0 || app.lvup_cnt[2][i] > 0 ||
                    app.lvup_ani[3][i] > 0 || app.lvup_cnt[3][i] > 0)
                {
                    ret = 1;
                    break;
                }
            }
            else
            {
                if (app.lvup_ani[0][i] == time)
                {
                    ret = 1;
                    break;
                }
            }
        }
        return ret;
    }

    // スキルを得ていない人がいる
    private int party_skill_get_chk(GameLib app, int mode)
    {
        int ret = 0;
        // Mode 0 returns 1 if any party member has something from now_get_skill_max. Other modes
        // instead count the members whose get_skill_tbl_idx has reached that maximum.
        if (mode == 0)
        {
            for (int i = 0; i < app.btl_ply_max; i++)
            {
                if (now_get_skill_max(app, i) != 0)
                {
                    ret = 1;
                    break;
                }
            }
        }
        else 
        {
            for (int i = 0; i < app.btl_ply_max; i++)
            {
                if (app.get_skill_tbl_idx[i] >= now_get_skill_max(app, i)) {
                    ret++;
                }
            }
        }
        return ret;
    }

    private void mov_rol_req_reset(GameLib app)
    {
        // reset table
        for (int i = 0; i < KEY_DIR_16; i++)
        {
            for (int j = 0; j < 6; j++) {
                // -1 marks an empty move request, and the float halves are zeroed. The same is
                // done for rotation requests below, with identity rotations.
                app.btl_chr_trans_req[i, j] = -1;
            }
            for (int j = 0; j < 2; j++) {
                app.btl_chr_trans_reqf[i, j] = new Vector3(0, 0, 0);
            }
        }
        // reset table
        for (int i = 0; i < KEY_DIR_16; i++)
        {
            for (int j = 0; j < 4; j++) {
                app.btl_chr_rotate_req[i, j] = -1;
            }
            for (int j = 0; j < 2; j++) {
                app.btl_chr_rotate_reqf[i, j] = Quaternion.identity;
            }
        }
    }

    private void act_tbl_copy(GameLib app)
    {
        for (int i = 0; i < KEY_DIR_SC_UP; i++)
        {
            // Column 0 holds the copy of the action queue, and column 1 counts calls where that
            // entry has differed.
            app.keep_act_que_tbl[i, 0] = app.btl_act_que_tbl[i];
            app.keep_act_que_tbl[i, 1] = 0;
        }
    }

    private int keep_act_tbl_chk(GameLib app, int mode)
    {
        int ret = 0;
        // In auto battle the copy is always resynced, and the result is 0.
        if (app.btl_auto_flg)
        {
            act_tbl_copy(app);
            return 0;
        }
        for (int i = 0; i < KEY_DIR_SC_UP; i++)
        {
            // Any differing entry makes the result 1. In mode 1 an entry is resynced on the sixth
            // counted mismatch, for example on the sixth mode-1 call with a changed queue. Its
            // counter is reset only then.
            if (app.keep_act_que_tbl[i, 0] != app.btl_act_que_tbl[i])
            {
                ret = 1;
                if (mode == 1) {
                    app.keep_act_que_tbl[i, 1]++;
                    if (app.keep_act_que_tbl[i, 1] >= 6)
                    {
                        app.keep_act_que_tbl[i, 0] = app.btl_act_que_tbl[i];
                        app.keep_act_que_tbl[i, 1] = 0;
                    }
                }
            }
        }
        return ret;
    }

    private int keep_act_tbl_idx_get(GameLib app, int dat)
    {
        int ret = 0;
        // Returns the first matching slot, or KEY_DIR_SC_UP when dat is not present.
        for (; ret < KEY_DIR_SC_UP; ret++)
        {
            if (app.keep_act_que_tbl[ret, 0] == dat)
            {
                break;
            }
        }
        return ret;
    }

    // レベルアップ増加ポイントｃｈｋ ※0=ＬＶ/1=魔法/2=特技
    private int lv_up_cap_chk(GameLib app, int chr, int lv, int mode)
    {
        int ret = 0;
        // Mode 0 caps at level 99. Modes 1 and 2 read a per-character limit from scr_hensu[840 +
        // chr], with 8 entries per mode.
        if (mode == 0)
        {
            if (lv >= 99)
                ret = 1;
        }
        else
        {
            // Returns 1 when lv has reached the limit, so the caller stops raising.
            if (app.scr_hensu[840 + chr + (mode - 1) * 8] <= lv)
            {
                ret = 1;
            }
        }

        return ret;
    }

    private int bskill_pw_get(GameLib app, int chr, int skl_idx, int pow, int mode) 
    {
        int ret = pow;

        return ret;
    }

    // 戦闘用スキル所持経験値加算
    private void bskill_exp_add(GameLib app, int idx, int skl_idx)
    {

    }

    private void bskill_master_chk(GameLib app, int idx, int mode)
    {
    }

    // 魔力獲得
    private int magic_lv_up_chk(GameLib app, int chr, int h_zoku, int cnt, int mode)
    {
        int def_lv = 0;
        // Each h_zoku value uses a block of 8 characters. Points are kept at 426 + chr + offset
        // and the current level at 896 + chr + offset.
        int csk_offs = h_zoku * 8;

        // Spends points while they cover the cost for the current level plus cnt. The stored level
        // is not changed, and the number of gained steps is returned as cnt. For example, with
        // level 3, cnt 0, 25 points and costs 10 then 20: 25 - 10 leaves 15 and cnt 1, then 15 <
        // 20 stops the loop, and 1 is returned.
        while (true)
        {
            def_lv = app.scr_hensu[426 + chr + csk_offs];// 取得済ポイント
            if (def_lv >= ply_next_skill_lv[app.scr_hensu[896 + chr + csk_offs] + cnt])
            {
                // Once the next level would reach 99 or hit lv_up_cap_chk's limit, the leftover
                // points are cleared instead of being carried.
                if ((app.scr_hensu[896 + chr + csk_offs] + cnt + 1) < 99)
                {
                    if (lv_up_cap_chk(app, chr, app.scr_hensu[896 + chr + csk_offs] + cnt + 1, mode) == 0)
                    {
                        app.scr_hensu[426 + chr + csk_offs] -= ply_next_skill_lv[app.scr_hensu[896 + chr + csk_offs] + cnt];
                        cnt++;
                        if ((app.scr_hensu[896 + chr + csk_offs] + cnt + 1) < 99)
                        {
                            if (lv_up_cap_chk(app, chr, app.scr_hensu[896 + chr + csk_offs] + cnt + 1, mode) == 0)
                            {
                                continue;
                            }
                            else
                            {
                                app.scr_hensu[426 + chr + csk_offs] = 0;
                                break;
                            }
                        }
                        else
                        {
                            app.scr_hensu[426 + chr + csk_offs] = 0;
                            break;
                        }
                    } 
                    else
                    {
                        app.scr_hensu[426 + chr + csk_offs] = 0;
                        break;
                    }
                }
                else
                {
                    app.scr_hensu[426 + chr + csk_offs] = 0;
                    break;
                }
            }
            else
            {
                break;
            }
        }
        return cnt;
    }

    private void skl_point_dat_set(GameLib app, int idx, int num)
    {
    }

    private int exp_dat_set(GameLib app, int i, int num)
    {
        int ply_idx;
        int ret = 0;

        // Index 11 always uses character 5 and writes its level directly. Other slots map through
        // scr_hensu[269 + i] and collect level-ups in lvup_cnt[0][i] for the level-up animation.
        if (i == 11)
        {
            ply_idx = 5;
        }
        else
        {
            ply_idx = app.scr_hensu[269 + i];
        }

        // Experience is applied only when sint_get2 over 394 + ply_idx and 1115 + ply_idx is
        // positive and bit 0x80000 of btl_chr_flg is clear. Otherwise 0 is returned and nothing
        // changes.
        if (sint_get2(app, app.scr_hensu, 394 + ply_idx, 1115 + ply_idx) > 0 && (app.btl_chr_flg[i] & 0x80000) == 0)
        {
            // Slot 746 + ply_idx * 2 holds the experience still needed for the next level. For
            // example, 30 remaining and num 100 give -70, which loops, adds the next cost, and
            // counts one level for each pass that stays at or below zero.
            sint_add(app, app.scr_hensu, 746 + ply_idx * 2, -num);

            while (sint_get(app, app.scr_hensu, 746 + ply_idx * 2) <= 0)
            {
                if (i == 11)
                {
                    // At level 98 or above, the remaining value is set to 0 and no more levels are
                    // counted.
                    if (app.scr_hensu[738 + ply_idx] >= 98)// カンスト
                    {
                        sint_set(app, app.scr_hensu, 746 + ply_idx * 2, 0);
                        break;
                    }
                    else
                    {
                        app.scr_hensu[738 + ply_idx]++;
                        if ((app.scr_hensu[738 + ply_idx]) < 98)
                            sint_add(app, app.scr_hensu, 746 + ply_idx * 2, ply_next_lv[app.scr_hensu[738 + ply_idx]]);
                        else
                        {
                            // At level 98 this gives (98 - 99) / 100 = 0 under integer truncation,
                            // so ply_next_lv2[0] is used. Higher values are clamped to the table's
                            // last entry.
                            int val = (app.scr_hensu[738 + ply_idx] - 99) / 100;
                            if (val < 0) { val = 0; }
                            else if (val >= ply_next_lv2.Length) { val = ply_next_lv2.Length - 1; }
                            sint_add(app, app.scr_hensu, 746 + ply_idx * 2, ply_next_lv2[val]);
                        }
                        ret++;
                    }
                }
                else
                {
                    // Pending lvup_cnt levels count toward the 98 cap, so levels not yet shown
                    // cannot pass it.
                    if (app.scr_hensu[738 + ply_idx] + app.lvup_cnt[0][i] >= 98)// カンスト
                    {
                        sint_set(app, app.scr_hensu, 746 + ply_idx * 2, 0);
                        break;
                    }
                    else
                    {
                        app.lvup_cnt[0][i]++;
                        if (app.scr_hensu[738 + ply_idx] + app.lvup_cnt[0][i] < 98)
                            sint_add(app, app.scr_hensu, 746 + ply_idx * 2, ply_next_lv[app.scr_hensu[738 + ply_idx] + app.lvup_cnt[0][i]]);
                        else
                        {
                            int val = (app.scr_hensu[738 + ply_idx] + app.lvup_cnt[0][i] - 99) / 100;
                            if (val < 0) { val = 0; }
                            else if (val >= ply_next_lv2.Length) { val = ply_next_lv2.Length - 1; }
                            sint_add(app, app.scr_hensu, 746 + ply_idx * 2, ply_next_lv2[val]);
                        }
                        ret++;
                    }
                }
            }
            // Total experience at 808 + ply_idx * 2 grows by num and is clamped to 999999999.
            sint_add(app, app.scr_hensu, 808 + ply_idx * 2, num);
            if (sint_get(app, app.scr_hensu, 808 + ply_idx * 2) > 999999999)
            {
                sint_set(app, app.scr_hensu, 808 + ply_idx * 2, 999999999);
            }
        }
        return ret;
    }

    private void magic_master_chk(GameLib app, int idx, int h_zoku)
    {
    }
    private void get_skill_tbl_clear(GameLib app)
    {
        // Clears skill gains for 5 party slots, with KEY_DIR_16 entries each.
        for (int i = 0; i < 5; i++)
        {
            app.get_skill_tbl_idx[i] = 0;
            for (int j = 0; j < KEY_DIR_16; j++)
            {
                app.btl_get_skill[i][j] = 0;
            }
        }
    }

    private void pha_btl_ini(GameLib app)
    {
        btl_chr_obj_layer_reset();  // 戦闘キャラobjレイヤー初期化

        GSYS.route_ctrl_init(1); // ルート検索用マップ情報をリセット
        ply_next_pos_init(app);
        shared_data.sys_window_flg |= KEY_DIR_18;
        shared_data.key_spr_not_draw = 1;

        // The retry snapshot is taken here, before any battle change, so btl_retry returns to this
        // state.
        btl_retry_data_init(app);       //戦いに負けても復活している場合用

        ctl_img_free(app);
        map_chr_img_free(app);
        keep_read_tex_name_reset();

        image_delete(app, 11);
        image_delete(app, KEY_DIR_MOVE); // マップ文字
        image_delete(app, KEY_DIR_25);
        image_delete(app, KEY_DIR_30);

        menu_bup_sub_img_del(app);  // メニュー戦闘不能キャラ画像削除
        app_image_delate(app);

        // Tells q_select's normal exit to load the map images deleted above again.
        app.map_op_del_flg = true;

        GSYS.res_unload_req_flg = 1;
        
        // A non-default zoom on layer 1 is saved in bk_layer_zoom and reset to 1 for the battle.
        if (layer_zoom[1] != 1f)
        {
            app.bk_layer_zoom = layer_zoom[1];
            layer_zoom[1] = 1f;
        }

        draw_now_loading(app, app.sysTim, icade_col_par_get());
        app.gamPha = KEY_DIR_MOVE;
        // Collects twice around the finalizer wait, so objects freed by finalizers are reclaimed
        // after the images are released.
        GC.Collect();
        GC.WaitForPendingFinalizers();
        GC.Collect();

        // ##### 余ったgobjは削除、足りないものは生成 #####
        if (app.def_chr_obj_num > app.sys_save[KEY_DIR_29])  // 余りがある
        {
            for (int pc = app.sys_save[KEY_DIR_29]; pc < app.def_chr_obj_num; pc++)
            {
                deleteGameObjectRec(pc);
            }
        }
        else if (app.def_chr_obj_num < app.sys_save[KEY_DIR_29])   // 足りない
        {
            for (int pc = app.def_chr_obj_num; pc < app.sys_save[KEY_DIR_29]; pc++)
            {
                GSYS.fbx_data_read(pc, "cha/cha0" + pc);
                btl_animation_gobj_set(pc);
            }
        }
        app.def_chr_obj_num = app.sys_save[KEY_DIR_29];
    }

    private void pha_btl_retry_ini(GameLib app)
    {
        app.jidou_muki = -1;    // 自動戦闘判定リセット
        // A terrain value of 0 is replaced by 2, which the comment calls plain.
        if (app.scr_hensu[16 + 245] == 0)	// 前回地形が指定されていない場合は平原
            app.scr_hensu[16 + 245] = 2;
        app.scr_flg[59] = 0;
        app.snow_btl_map_flg = false;
        app.btl_pause_flg = 0;
        app.gamPha = KEY_DIR_19;
        app.sftKeyChg = 0;
        app.ply_stat_draw_flg = 1;
        // Character images and voices are rebuilt only on a normal start. A retry keeps the loaded
        // ones.
        if (app.btl_retry_flg == 0) // 通常
        {
            btl_chr_img_init(app);
            btl_voi_all_release();
        }
        draw_now_loading(app, app.sysTim, icade_col_par_get());
        for (int cnt = 0; cnt < 6; cnt++)
        {
            // Only the first sys_save[KEY_DIR_29] objects, up to 6, are stopped, reset and queued
            // for deletion, and null entries are skipped.
            if (cnt < app.sys_save[KEY_DIR_29] && GSYS.cobj_data_obj[cnt] != null)
            {
                chr_btl_animation_all_stop(app, cnt, -1);
                GSYS.cobj_data_obj[cnt].transform.rotation = new Quaternion(0f, 0f, 0f, 0f);
                GSYS.cobj_data_obj[cnt].transform.position = new Vector3(0f, 0f, 0f);
                g3d_del_req(GSYS.cobj_data_obj[cnt]);
                GSYS.cobj_data_obj[cnt].GetComponent<Animation>().cullingType = AnimationCullingType.BasedOnRenderers;
            }
        }
        GC.Collect();
        GC.WaitForPendingFinalizers();
        GC.Collect();
    }

    private void pha_btl_ini_map(GameLib app)
    {
        app.sftKeyChg2 = 0;
        if (app.btl_retry_flg != 0) // 戦闘リトライの場合
        {
            app.sftKeyChg2 = 0;
        }
 
        int btbg_num = 1;
        // With no fixed field, the field comes either from the tile under the player or from the
        // battle type in scr_hensu[299].
        if (app.scr_btl_field < 0)  // 固定番号指定なし
        {
            if (app.scr_hensu[16 + 283] < 1)	// 戦闘系統が指定されていない場合
            {
                int tile_num;
                int offs;
                int idx;
                // 固定番号指定なし
                offs = app.gchr_x[app.plyIdx] / 60;
                idx = app.gchr_y[app.plyIdx] / 60;
                tile_num = app.map_data_put[offs][idx] & 65535;
                if (app.scr_flg[KEY_DIR_23] == 1) // 洞窟.ワールドマップ２使用
                    btbg_num = 9;
                else
                {
                    int max = world_ptn_btl_btbg_tbl.Length;
                    int cnt;
                    for (cnt = 0; cnt < max; cnt++)
                    {
                        // Each table row is [min tile, max tile, background]. The first row
                        // containing the tile wins, and falling through all rows leaves background
                        // 1.
                        if (tile_num >= world_ptn_btl_btbg_tbl[cnt][0] && tile_num <= world_ptn_btl_btbg_tbl[cnt][1])
                        {
                            btbg_num = world_ptn_btl_btbg_tbl[cnt][2];
                            break;
                        }
                    }
                    if (cnt == max) // それ以外のパターンは平原
                    {
                        btbg_num = 1;
                    }
                }
                // The layout index is picked at random from that background's list.
                app.btbg_kousei_tbl_idx = bt_map_kousei_dat_sub[btbg_num][srnd(app) % bt_map_kousei_dat_sub[btbg_num].Length];
            }
            else // 戦闘系統が指定されている場合
            {
                btbg_num = btl_map_num_set(app, app.scr_hensu[16 + 283] - 1);
                // If btl_map_num_set gives a background other than the type's default in
                // btl_btbg_tbl, a layout from the general list is used. Otherwise the type's own
                // list is used.
                if (btbg_num != btl_btbg_tbl[app.scr_hensu[16 + 283] - 1])
                {
                    app.btbg_kousei_tbl_idx = bt_map_kousei_dat_sub[btbg_num][srnd(app) % bt_map_kousei_dat_sub[btbg_num].Length];
                }
                else
                {
                    app.btbg_kousei_tbl_idx = bt_map_kousei_dat_sub2[app.scr_hensu[16 + 283] - 1][srnd(app) % bt_map_kousei_dat_sub2[app.scr_hensu[16 + 283] - 1].Length];
                }
            }
        }
        else // 固定番号指定あり
        {
            btbg_num = 0 + app.scr_btl_field; // btl_background.csv参照
            // A fixed field is used once and then cleared, but btl_retry puts back the value saved
            // in mem_scr_btl_field, so a retry repeats it. Its layout is always the list's first
            // entry.
            app.scr_btl_field = -1;
            app.btbg_kousei_tbl_idx = bt_map_kousei_dat_sub[btbg_num][0];
        }
        app.keep_btl_field = (short)btbg_num;

        if (app.btl_retry_flg == 0) // 通常
        {
            btl_chr_img_init(app);
            btl_voi_all_release();
            // A nonzero tougijyou_next_flg skips loading the background image and is then cleared.
            if (app.tougijyou_next_flg == 0)
                btl_map_png_set(app, btbg_num);
        }
        app.tougijyou_next_flg = 0;
        app.gamPha = KEY_DIR_ANA_ALL3;
        draw_now_loading(app, app.sysTim, icade_col_par_get());
    }

    private void pha_btl_ini_map2(GameLib app)
    {
        req_efe_idx = 0;
        req_efe_idx2 = 0;
        req_efe_speed = 1f;
        req_efe_delay = 0f;
        req_efe_size = 1f;
        cam_shake_flg = false;
        app.now_def_cam_type = 0;
        app.mnuFlg = 0;
        app.selMnu = 0;
        app.selBtl = 0;
        app.map_rewrite_flg = 1;
        app.gamPha = KEY_DIR_20;
        app.btl_pha = 0;
        app.joy_wait = 2;
        app.btl_mst_max = 0;
        app.efe_draw_flg = 0;
        app.worpWalk = 0;
        app.player_max = (sbyte)player_num_get(app);
        app.btl_jinkei_type = 0;
        btl_init(app);

        app.btl_esc_flg = false;
        // Escape is allowed when scr_hensu[276] is 0, or when scr_hensu[277] is set to something
        // other than 2 or 11.
        if (app.scr_hensu[276] == 0 || (app.scr_hensu[277] != 0 && app.scr_hensu[277] != 2 && app.scr_hensu[277] != 11))
            app.btl_esc_flg = true;

        // キャラ配置
        for (int i = 0; i < app.player_max; i++)
        {
            // Negative party entries are empty slots and get no position.
            if (app.scr_hensu[269 + i] < 0)
                continue;

            // Members whose entry is 2 use btl_riku_pos_dat_sub. Rows are chosen by party size, so
            // a party of 3 reads table [2][i] with six values per member.
            float[][][] pos_tbl = (app.scr_hensu[269 + i] == 2) ? btl_riku_pos_dat_sub : btl_chr_pos_dat_sub;
            for (int j = 0; j < 6; j++)
            {
                app.btl_chr_pos_dat[i, j] = pos_tbl[app.player_max - 1][i][j];
            }
        }

        app.btl_short_cut_num = 0;
        app.btl_chr_lv_ave = 0;
        app.btl_emy_max_lv = 0;
        app.emy_iwa_num = 0;
        app.emy_takara_num = 0;
        // Setup ends in phase 75 with the model load index starting at 0, after the per-battle
        // counters above are cleared.
        app.gamPha = 75;
        app.ply_fbx_load_idx = 0;
        draw_now_loading(app, app.sysTim, icade_col_par_get());
    }
}
