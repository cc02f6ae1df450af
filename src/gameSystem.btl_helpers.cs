/*
 * Battle helpers that read and change the shared GameLib battle state, where fighter arrays hold
 * party members at indices 0 to btl_ply_max-1 and enemies from btl_ply_max to btl_chr_max-1, and
 * enemy areas 5 to 13 map to area_emy_idx_tbl slots 0 to 8. Counting, area lookup and usability
 * checks only read that state, while the flag setters, revival_set and the sound queue write it.
 * Damage digits are split by damage_bunkai_set into btl_dam_moji and then animated by
 * btl_kazu_ani_draw on each later call. A sound queued with snd_req_set plays only once
 * snd_req_chk has counted its wait down.
 */
using UnityEngine;
using UnityEngine.UI;

public partial class gameSystem
{
	private int[]	btl_mon_atk_efe_dat					= {104, 0};	// placeholder: image 0: effect 104 (the one used in auto battle), no extra delay
	private int[]	buki_effect_no_tbl					= {};
	private int[]	dam_move2							= {};
	private int[,]	num_size_tbl2						= { {100, 20} };	// placeholder: digit image 0 only; scale percent, digit pitch
	private int[]	ptn_col_tbl							= {0xffffff, 0xffffff, 0xffffff, 0xffffff, 0xffffff, 0xffffff, 0xffffff};	// placeholder: colours 0-6 (dam_draw picks 0, 1 and 6), all white
    //生存,死亡チェック
    int living_chr_get(GameLib app, int mode)
    {
        // Counts fighters with HP above 0 on one side: mode 1 scans the enemy range, every other
        // mode scans the party range; the starting values set here are always overwritten by the
        // branch below.
        int cnt = 0;
        int i;
        int chr_start = app.btl_ply_max;
        int chr_max = app.btl_chr_max;

        if (mode == 1)
        {
            chr_start = app.btl_ply_max; //敵
            chr_max = app.btl_chr_max; //敵
        }
        else
        {
            chr_start = 0; //味方
            chr_max = app.btl_ply_max; //味方
        }

        for (i = chr_start; i < chr_max; i++)
        {
            if (app.btl_chr_hp[i] > 0)
            { //生存
                // Only mode 2 applies the status mask, so it counts party members who can still
                // act. Example: four members, one at 0 HP and one with a masked status bit, gives
                // 3 in mode 0 and 2 in mode 2.
                if (mode != 2 || (app.btl_chr_stat[i] & 0x00040c00) == 0)		//直接攻撃パッシブチェック、石化、混乱
                { //生存
                    cnt++;
                }
            }
        }
        return cnt; //存在するキャラクターの総数
    }

    int jyogai_chk(GameLib app, int mode)
    {
        int i;
        int chr_start = app.btl_ply_max;
        int chr_max = app.btl_chr_max;

        // Counts fighters on one side whose btl_chr_flg has bit 0x00080000 set, whatever their HP;
        // the side is chosen the same way as in living_chr_get.
        int cnt = 0;

        if (mode == 1)
        {
            chr_start = app.btl_ply_max; //敵
            chr_max = app.btl_chr_max; //敵
        }
        else
        {
            chr_start = 0; //味方
            chr_max = app.btl_ply_max; //味方
        }

        for (i = chr_start; i < chr_max; i++)
        {
            if ((app.btl_chr_flg[i] & 0x00080000) != 0)
            {
                cnt++;
            }
        }
        return cnt;
    }

    void btl_chr_flg_set(GameLib app, int idx, int flg)
    {
        // Flags are OR-ed in, so this only adds bits and never clears ones already set.
        app.btl_chr_flg[idx] |= flg;
        app.attack_hit_flg = true;
        // The phase changes only when the damage request table is empty (first entry -1): the
        // animation timer restarts and the battle moves to phase 5, unless a level-up effect is
        // pending, in which case the phase stays as it is.
        if (app.req_dam_tbl[0][0] == -1)
        {
            app.btlaniTime = 0;
            if (!app.blvup_efe_req_flg)
            {
                app.btl_pha = 5;
            }
        }
    }

    void btl_chr_flg_set2(GameLib app, int idx, int flg)
    {
        // Same hit handling as btl_chr_flg_set, applied to the second flag array.
        app.btl_chr_flg2[idx] |= flg;
        app.attack_hit_flg = true;
        if (app.req_dam_tbl[0][0] == -1)
        {
            app.btlaniTime = 0;
            if (!app.blvup_efe_req_flg)
            {
                app.btl_pha = 5;
            }
        }
    }

    void btl_chr_flg_set3(GameLib app, int idx, int flg)
    {
        // Same hit handling as btl_chr_flg_set, applied to the third flag array.
        app.btl_chr_flg3[idx] |= flg;
        app.attack_hit_flg = true;
        if (app.req_dam_tbl[0][0] == -1)
        {
            app.btlaniTime = 0;
            if (!app.blvup_efe_req_flg)
            {
                app.btl_pha = 5;
            }
        }
    }

    //エリアから前移動判定
    void btl_emy_pos_chg_chk(GameLib app)
    {

    }

    //前後移動位置対象エリア取得
    int emy_pos_sel_get(GameLib app, int mode, int add)
    {
        int area_w = 0;
        // Returned unchanged, as area_check - 1, when no living fighter matches any column or row
        // tried below.
        int tAry = app.area_check - 1;
        int tW;
        int i;

        if (mode == 0)
        { //前衛更新用
            // The starting column is derived from area_check % 3. With add other than 1, a
            // remainder of 0 gives column 2, 1 gives 0 and 2 gives 1. With add equal to 1, 0 gives
            // 1, 1 gives 2 and 2 keeps 0.
            if (add != 1)
            { //前詰め
                area_w = 1;
                if (app.area_check % 3 == 0)
                {
                    area_w = 2;
                }
                else if (app.area_check % 3 == 1)
                {
                    area_w = 0;
                }
            }
            else
            { //後ろ詰め
                if (app.area_check % 3 == 0)
                {
                    area_w = 1;
                }
                else if (app.area_check % 3 == 1)
                {
                    area_w = 2;
                }
            }
            // Tries up to three columns. The first living enemy found in the current column
            // decides the result, which is its area minus 5 plus add. Example: area_check 4 with
            // add 0 starts at column 0, and a living enemy in area 8 returns 3.
            for (tW = 0; tW < 3; tW++)
            {
                for (i = app.btl_ply_max; i < app.btl_chr_max; i++)
                {
                    if ((app.btl_chr_area[i] - 5) % 3 == area_w && app.btl_chr_hp[i] > 0)
                    {
                        tAry = app.btl_chr_area[i] - 5 + add;
                        break;
                    }
                }
                // The inner loop only stops early on a match, so an index short of btl_chr_max
                // means a result was found.
                if (i != app.btl_chr_max)
                {
                    break;
                }
                // On a miss the column steps down cyclically (0→2→1) with add other than 1, and up
                // cyclically (0→1→2) with add equal to 1, so all three columns are tried once.
                if (add != 1)
                {
                    if (area_w % 3 == 0)
                    {
                        area_w = 2;
                    }
                    else if (area_w % 3 == 1)
                    {
                        area_w = 0;
                    }
                    else
                    {
                        area_w = 1;
                    }
                }
                else
                {
                    if (area_w % 3 == 0)
                    {
                        area_w = 1;
                    }
                    else if (area_w % 3 == 1)
                    {
                        area_w = 2;
                    }
                    else
                    {
                        area_w = 0;
                    }
                }
            }
        }
        else if (mode == 1)
        {//後衛更新用

            // Enemy rows are (area - 5) / 3: area_check 0 to 2 starts with row 1, otherwise with
            // row 0, and the other row is tried second. A match returns its area minus 6.
            area_w = 0;
            if (app.area_check / 3 == 0)
            {
                area_w = 1;
            }
            for (tW = 0; tW < 2; tW++)
            {
                for (i = app.btl_ply_max; i < app.btl_chr_max; i++)
                {
                    if ((app.btl_chr_area[i] - 5) / 3 == area_w && app.btl_chr_hp[i] > 0)
                    {
                        tAry = app.btl_chr_area[i] - 5 - 1;
                        break;
                    }
                }
                if (i != app.btl_chr_max)
                {
                    break;
                }
                if (area_w == 0)
                {
                    area_w = 1;
                }
                else if (area_w == 1)
                {
                    area_w = 0;
                }
            }
        }
        else if (mode == 2)
        { //隊列チェック用
            if (add != 1)
            { //前詰め
                area_w = 1;
                // Here the start column comes from the selected party member's position, and the
                // search runs over party members. The result is the index of the first living
                // member in that column, not an area.
                if (app.btl_chr_pos[app.selUse] == 0)
                {
                    area_w = 2;
                }
                else if (app.btl_chr_pos[app.selUse] == 1)
                {
                    area_w = 0;
                }
            }
            else
            { //後ろ詰め
                area_w = 0;
                if (app.btl_chr_pos[app.selUse] == 0)
                {
                    area_w = 1;
                }
                else if (app.btl_chr_pos[app.selUse] == 1)
                {
                    area_w = 2;
                }
            }
            for (tW = 0; tW < 3; tW++)
            {
                for (i = 0; i < app.btl_ply_max; i++)
                {
                    if (app.btl_chr_pos[i] % 3 == area_w && app.btl_chr_hp[i] > 0)
                    {
                        tAry = i;
                        break;
                    }
                }
                if (i != app.btl_ply_max)
                {
                    break;
                }
                if (add != 1)
                {
                    if (area_w % 3 == 0)
                    {
                        area_w = 2;
                    }
                    else if (area_w % 3 == 1)
                    {
                        area_w = 0;
                    }
                    else
                    {
                        area_w = 1;
                    }
                }
                else
                {
                    if (area_w % 3 == 0)
                    {
                        area_w = 1;
                    }
                    else if (area_w % 3 == 1)
                    {
                        area_w = 2;
                    }
                    else
                    {
                        area_w = 0;
                    }
                }
            }
        }
        else
        {
            // Same search as mode 2, for any mode other than 0, 1 or 2.
            if (add != 1)
            { //前詰め
                area_w = 1;
                if (app.btl_chr_pos[app.selUse] == 0)
                {
                    area_w = 2;
                }
                else if (app.btl_chr_pos[app.selUse] == 1)
                {
                    area_w = 0;
                }
            }
            else
            { //後ろ詰め
                area_w = 0;
                if (app.btl_chr_pos[app.selUse] == 0)
                {
                    area_w = 1;
                }
                else if (app.btl_chr_pos[app.selUse] == 1)
                {
                    area_w = 2;
                }
            }
            for (tW = 0; tW < 3; tW++)
            {
                for (i = 0; i < app.btl_ply_max; i++)
                {
                    if (app.btl_chr_pos[i] % 3 == area_w && app.btl_chr_hp[i] > 0)
                    {
                        tAry = i;
                        break;
                    }
                }
                if (i != app.btl_ply_max)
                {
                    break;
                }
                if (add != 1)
                {
                    if (area_w % 3 == 0)
                    {
                        area_w = 2;
                    }
                    else if (area_w % 3 == 1)
                    {
                        area_w = 0;
                    }
                    else
                    {
                        area_w = 1;
                    }
                }
                else
                {
                    if (area_w % 3 == 0)
                    {
                        area_w = 1;
                    }
                    else if (area_w % 3 == 1)
                    {
                        area_w = 2;
                    }
                    else
                    {
                        area_w = 0;
                    }
                }
            }
        }
        return tAry;
    }

    //SE,VOICE要求
    void snd_req_set(GameLib app, int no, int wait)
    {
        if (app.btl_auto_flg)
        {
            // In auto battle the delay is quartered with integer division, so a wait of 10 becomes
            // 2.
            wait /= 4;
        }
        // Only one request slot exists, so a new request replaces one still waiting. Both values
        // are stored as sbyte and must fit -128 to 127.
        app.req_sound[0] = (sbyte)no;
        app.req_sound[1] = (sbyte)wait;
    }

    //サウンドのチェック
    void snd_req_chk(GameLib app)
    {
        // Slot value -1 means nothing is queued. A wait of 2 is counted down on the next two calls
        // and the sound plays on the third, after which the slot is cleared.
        if (app.req_sound[0] != -1)
        {
            if (app.req_sound[1] <= 0)
            {
                app.req_sound[1] = 0;
                snd_req_sub(app, app.req_sound[0], 1);
                app.req_sound[0] = -1;
            }
            else
            {
                app.req_sound[1]--;
            }
        }
        // A delayed BGM request counts down once per call, and keep_bgm_no is requested on the
        // call that reaches 0; a value of 1 plays on the next call.
        if (app.keep_bgm_wait != 0)
        {
            app.keep_bgm_wait--;
            if (app.keep_bgm_wait == 0)
            {
                bgm_req(app, app.keep_bgm_no);
            }
        }
    }

    //HSBのPTN変更
    void btl_chr_ptn_chg_chk(GameLib app)
    {
        int chr;
        int chr_no;
    
        // Only party members whose btl_chr_flg has its top bit set are handled.
        for (chr = 0; chr < app.btl_ply_max; chr++)
        {
            if ((app.btl_chr_flg[chr] & 0x80000000)!=0)
            {
                int wep;
    
                chr_no = app.btl_chr_ptn[chr];
                wep = get_wep_type(app, app.scr_hensu[269 + chr], 0);
                // While the pattern change target is neither base pattern + 4 nor + 6, a request
                // value of 5 is kept. Once it matches, both the change and the request reset to
                // -1, the top bit is cleared with all other bits kept, and SYS_KEY_BUTTON_OFF is
                // added to other_flg.
                if (app.btl_chr_ptn_chg[chr] != chr_no + 4 && app.btl_chr_ptn_chg[chr] != chr_no + 6)
                {
                    app.btl_chr_ptn_chg_req[chr] = 5;
                }
                else
                {
                    app.btl_chr_ptn_chg[chr] = -1;
                    app.btl_chr_ptn_chg_req[chr] = -1;
                    app.btl_chr_flg[chr] &= 0x7fffffff;
                    app.other_flg |= SYS_KEY_BUTTON_OFF;
                }
            }
        }
    }

    long long_damage_counter_stop(GameLib app, long damage)
    {
        // Clamps to 1 to 999999, so 1234567 becomes 999999 and -50 becomes 1.
        if (damage > 999999)
        {
            damage = 999999;
        }
        if (damage <= 0)
        {
            damage = 1;
        }
        return damage;
    }

    int damage_counter_stop(GameLib app, int damage, int mode)
    {
        if (damage > 999999)
        {
            damage = 999999;
        }
        // Mode 1 lets zero and negative values through unchanged (-300 stays -300); other modes
        // raise them to 1. The upper cap of 999999 always applies.
        if (mode != 1 && damage <= 0)
        {
            damage = 1;
        }
        return damage;
    }

    //対象名表示
    void skill_target_name_draw(GameLib app, int target)
    {
        int pX;
        int pY;
        int sizeX = 0; //グラフィックのサイズX
        int sizeY = 0; //グラフィックのサイズY
        int ofsY = 0; //オフセットY
        int sizeFlg = 0; //サイズフラグ
        string tag_name;
        string tag_name2;
        string sp_name = string.Empty;
        int z_flg = 1; //Zバッファ
        Color orig_col;

        // The banner starts at the left screen edge with the offset undone; the text line sits 2
        // pixels below the band top at 92.
        pX = -screen_ofx;
        pY = 92 - screen_ofy + 2;

        // While either message log timer runs, the text moves down by one band height.
        if (app.btl_msg_log_time != 0 || app.btl_msg_log_time2 != 0)
        {
            ofsY += KEY_DIR_14;
        }
        pY += sizeFlg;

        // The band is drawn with color 0 through fillRect_half at 70, spanning 960 pixels plus the
        // horizontal offset on both sides; req_col2 is saved and put back so the caller's color
        // survives.
        orig_col = req_col2;
        setColor(0);
        fillRect_half(pX, 92 - screen_ofy, 960 + screen_ofx * 2, KEY_DIR_14, 70);
        req_col2 = orig_col;
        // Text is drawn from the screen center, x 480.
        pX = 960 / 2;

        __setColor(app, 0x00ffffff);

        // The prefix is 味方 (party) by default and 敵 (enemy) only in phase 7.
        tag_name = "味方";
        if (app.btl_pha == 7)
        {
            tag_name = "敵";
        }
        // When btl_com_dat is 1 and the first queued actor is a party member, equipment range
        // checks replace the target type in priority order: check 1 gives 12, check 0 gives 7,
        // check 2 gives 10, and with none of them it is 0 (single).
        if (app.btl_com_dat == 1)
        {
            if (app.btl_act_que_tbl[0] < app.btl_ply_max)
            {
                target = 0;
                if (atk_hani_chg_soubi_chk(app, app.btl_act_que_tbl[0], 1) != 0)
                {
                    target = 12;
                }
                else if (atk_hani_chg_soubi_chk(app, app.btl_act_que_tbl[0], 0) != 0)
                {
                    target = 7;
                }
                else if (atk_hani_chg_soubi_chk(app, app.btl_act_que_tbl[0], 2) != 0)
                {
                    target = 10;
                }
            }
        }
        // In phase 2, for an actor without flag bit 0x4 and with a command cursor set, the
        // cursor's enemy name is shown whatever the target type.
        if (app.btl_pha == 2 && (app.btl_chr_flg[app.btl_act_que_tbl[0]] & 0x4) == 0 && app.com_set_selUse != -1)
        {
            tag_name2 = sp_name;
            tag_name2 += emy_name_get(app, app.com_set_selUse + app.btl_ply_max);
            drawString_sub(app, tag_name2, pX + sizeX, pY + ofsY, z_flg);
        }
        else if (target == 0 || target == 5 || target == 1)
        {
            // Single targets (types 0, 1 and 5) show a party member's name in phase 6, read
            // through scr_hensu[269 + selUse], and otherwise the selected enemy's name.
            if (app.btl_pha == 6)
            {
                tag_name2 = string.Format("{0}{1}", sp_name, get_chr_name(app, app.scr_hensu[269 + app.selUse]));
                drawString_sub(app, tag_name2, pX + sizeX, pY + ofsY, z_flg);
            }
            else
            {
                tag_name2 = sp_name;
                tag_name2 += emy_name_get(app, app.selUse + app.btl_ply_max);
                drawString_sub(app, tag_name2, pX + sizeX, pY + ofsY, z_flg);
            }
        }
        else if (target == 12 || target == 13)
        {
            // Types 12 and 13 show the side prefix plus 全体 (whole side); target types not listed
            // in this chain draw only the empty band.
            tag_name += "全体";
            drawString_sub(app, tag_name, pX + sizeX, pY + ofsY, z_flg);
        }
        else if (target == 14 || target == 15)
        {
            // Types 14 and 15 name both sides together, with no prefix.
            tag_name2 = string.Format("{0}敵味方全体", sp_name);
            drawString_sub(app, tag_name2, pX + sizeX, pY + ofsY, z_flg);
        }
        else if (target == 4 || target == 6)
        {
            // Types 4 and 6 show the front row; types 10 and 11 show a column; types 7 and 8 show
            // a row.
            tag_name += "前列";
            drawString_sub(app, tag_name, pX + sizeX, pY + ofsY, z_flg);
        }
        else if (target == 10 || target == 11)
        {
            tag_name += "縦列";
            drawString_sub(app, tag_name, pX + sizeX, pY + ofsY, z_flg);
        }
        else if (target == 7 || target == 8)
        {
            tag_name += "横列";
            drawString_sub(app, tag_name, pX + sizeX, pY + ofsY, z_flg);
        }
    }

    //data分解
    int damage_bunkai_set(GameLib app, int idx, int dam)
    {
        int num;
        int cnt = 0;

        // The sign is dropped, so healing and damage give the same digits.
        if (dam < 0)
        {
            dam *= -1;
        }
        // Digits are stored lowest first as entries of value, animation frame and start delay. The
        // ones digit starts at frame 1 with no delay, and digit n waits n-1 calls. Example: 305
        // gives (5,1,0), (0,0,0), (3,0,1) and returns 3. An input of 0 writes nothing and returns
        // 0.
        while (dam != 0)
        {
            num = dam % 10;
            dam /= 10;
            app.btl_dam_moji[idx][cnt][0] = (sbyte)num;
            app.btl_dam_moji[idx][cnt][1] = 0;
            app.btl_dam_moji[idx][cnt][2] = (sbyte)(cnt - 1);
            if (cnt == 0)
            {
                app.btl_dam_moji[idx][cnt][1] = 1;
                app.btl_dam_moji[idx][cnt][2] = 0;
            }
            cnt++;
        }
        return cnt;
    }

    //数値の表示  戦闘レベルUP、HPUP、SPUP
    void draw_btl_kazu_img(GameLib app, int data, int zketa, int psX, int psY, int col, int img_no, int ofs_size)
    {
        //文字の配置を修正
        int num;

        // Shifts the start to the rightmost digit so the number is centered about psX minus half a
        // digit width. Example: width 20, ofs_size 0 and data 123 puts the digits at +10, -10 and
        // -30. The centering counts only the digits of data, so zero padding grows to the left.
        psX += (num_size_tbl2[img_no, 1] * (kazu_keta_get(app, data) - 1) >> 1)
            - (num_size_tbl2[img_no, 1] >> 1) - ofs_size * num_size_tbl2[img_no, 1] / 2 + ofs_size * num_size_tbl2[img_no, 1] / 2 * (kazu_keta_get(app, data) - 1);
        // The do-while draws at least one digit, so 0 shows as "0". Each digit is scaled and
        // spaced by ofs_size.
        do
        {
            num = data % 10;
            data /= 10;

            draw_ptn_sub_rgb(app, 0 + num, psX, psY, num_size_tbl2[img_no, 0] + ofs_size, num_size_tbl2[img_no, 0] + ofs_size, 0, ptn_col_tbl[col]);
            psX -= num_size_tbl2[img_no, 1] + ofs_size * num_size_tbl2[img_no, 1];
            // zketa sets a minimum width, padded with leading zeros: data 7 with zketa 3 draws 7,
            // then 0 and 0, giving "007".
            if (zketa != 0)
            {
                zketa--;
            }
        } while (data != 0 || zketa != 0);
    }

    int kazu_keta_get(GameLib app, int num)
    {
        // Counts decimal digits of the absolute value: -4500 gives 4, and 0 gives 0.
        int cnt = 0;

        if (num < 0)
        {
            num *= -1;
        }
        while (num != 0)
        {
            num /= 10;
            cnt++;
        }
        return cnt;
    }

    int kazu_keta_getL(GameLib app, long num)
    {
        // Long version of kazu_keta_get, with the same results.
        int cnt = 0;

        if (num < 0)
        {
            num *= -1;
        }
        while (num != 0)
        {
            num /= 10;
            cnt++;
        }
        return cnt;
    }

    //数値の表示
    //idx,座標x,y,桁指定,白のみ対応 バウンドアニメ付
    void btl_kazu_ani_draw(GameLib app, int idx, int psX, int psY, int keta, int col, int img_no)
    {
        int i = 0;
        int y = 0;
        int bm_w = 1; //ジャンプ再計算用

        // Digits come from btl_dam_moji as filled by damage_bunkai_set and are drawn right to
        // left, 32 pixels apart. The start is shifted right by half of (keta - 1) * 32 so the
        // group is centered.
        psX += ((keta - 1) * 32) >> 1;
        do
        {
            // Frame-0 digits are still waiting to bounce. Each one found is drawn lower than the
            // last by a gap that doubles, at +0, +1, +3 and +7.
            if (app.btl_dam_moji[idx][i][1] == 0)
            { //バウンドアニメ中
                draw_ptn_sub_rgb(app, 0 + app.btl_dam_moji[idx][i][0], psX - 16, psY - dam_move2[app.btl_dam_moji[idx][i][1]] + y, num_size_tbl2[img_no, 0], num_size_tbl2[img_no, 0], 0, ptn_col_tbl[col]);
                y += bm_w;
                bm_w += bm_w;
            }
            else
            {
                draw_ptn_sub_rgb(app, 0 + app.btl_dam_moji[idx][i][0], psX - 16, psY - dam_move2[app.btl_dam_moji[idx][i][1]], num_size_tbl2[img_no, 0], num_size_tbl2[img_no, 0], 0, ptn_col_tbl[col]);
            }

            // A digit's frame advances only once its delay is used up, and it stops at 14, so
            // dam_move2 is read at frames 0 to 14. The delay is tested before it is counted down,
            // so a delay of 1 starts moving on the following call.
            if (app.btl_dam_moji[idx][i][1] < 14 && app.btl_dam_moji[idx][i][1] != -1 && app.btl_dam_moji[idx][i][2] <= 0)
            {
                app.btl_dam_moji[idx][i][1]++;
            }
            if (app.btl_dam_moji[idx][i][2] > 0)
            {
                app.btl_dam_moji[idx][i][2]--;
            }
            psX -= 32;
            if (keta != 0)
                keta--;
            i++;
            // Caps drawing at six digits, matching the 999999 damage cap.
            if (i == 6)
                break; //6桁しか表示できない
        } while (keta != 0);
    }

    void monster_data_copy(GameLib app, int idx, int tag, int mode)
    {
        int i;

        // Copies the 22 monster fields into slot idx: mode 0 takes them from slot tag, and any
        // other mode takes them from monster_dat_tbl_uni, ignoring tag.
        if (mode == 0)
        {
            for (i = 0; i < 22; i++)
            {
                app.monster_dat_tbl[idx][i] = app.monster_dat_tbl[tag][i];
            }
        }
        else
        {
            for (i = 0; i < 22; i++)
            {
                app.monster_dat_tbl[idx][i] = app.monster_dat_tbl_uni[i];
            }
        }
    }

    //エリアのキャラとインデックス取得
    int area_chr_idx_get(GameLib app, int area)
    {
        int idx = -1;
        int i;
        // Areas below 5 belong to the party and are found by a linear search of btl_chr_area,
        // giving -1 when nobody stands there. Enemy areas read the slot table directly.
        if (area < 5)
        { //味方
            for (i = 0; i < app.btl_ply_max; i++)
            {
                if (area == app.btl_chr_area[i])
                { //対応するエリアがあれば
                    idx = i;
                    break;
                }
            }
        }
        else if (area >= 5)
        { //敵
            idx = app.area_emy_idx_tbl[area - 5];
        }
        return idx;
    }

    //エリアのキャラインデックス取得
    int area_emy_idx_get(GameLib app, int area)
    {
        // Enemy areas 5 to 13 return their table slot. A party area below btl_ply_max is returned
        // as the index itself. Anything else returns btl_ply_max: with 4 party members, area 3
        // gives 3 and area 4 or 14 gives 4.
        if (area >= 5 && area < 14)
        {
            return app.area_emy_idx_tbl[area - 5];
        }
        else if (area < 5 && area < app.btl_ply_max)
        {
            return area;
        }
        return app.btl_ply_max;
    }

    //エリアにキャラがいるかいないか	
    int area_chr_chk(GameLib app, int area, int mode)
    {
        int chk = 0;

        // An enemy area is occupied when its slot is not -1; a party area always counts as
        // occupied.
        if (area >= 5)
        { //敵
            if (app.area_emy_idx_tbl[area - 5] != -1)
            {
                chk = 1;
            }
            return chk;
        }
        else
        {
            return 1;
        }

    }

    int btl_nor_atk_efe_set(GameLib app, int use_idx, int tag_idx, int wait_ofs)
    {
        int efe_idx = -1;
        int wpn;

        int offset1 = 10 + wait_ofs;
        int offset2 = 10;

        // tag_idx is one-based: the position, size and target vector use tag_idx - 1, while
        // effect_request receives it unchanged.
        efe_pos_set(app, tag_idx - 1, 0);

        // For party attacks, btl_chr_flg2 bit 0x40000000 forces effect 8; otherwise the effect
        // follows the weapon type. The delay is atk_btl_wait + 10 + wait_ofs.
        if (use_idx < app.btl_ply_max)
        { //味方
            // A party member's model is the slot of its character number.
            now_act_ply_obj_idx = (byte)(0 + app.scr_hensu[269 + use_idx]);
            now_act_ply_obj = GSYS.cobj_data_obj[0 + app.scr_hensu[269 + use_idx]];
            wpn = get_wep_type(app, app.scr_hensu[269 + use_idx], 0);
            if ((app.btl_chr_flg2[use_idx] & 0x40000000) != 0)
            {
                efe_idx = effect_request(8, app.efe_pos[0], app.efe_pos[1], app.efe_pos[2],
                    tag_idx, app.atk_btl_wait + offset1, btl_efe_size_get(app, tag_idx - 1), tag_pos_vec_get(app, use_idx), tag_pos_vec_get(app, tag_idx - 1));
            }
            else
            {
                efe_idx = effect_request(get_btl_atk_efe_no(app, wpn), app.efe_pos[0], app.efe_pos[1], app.efe_pos[2],
                    tag_idx, app.atk_btl_wait + offset1, btl_efe_size_get(app, tag_idx - 1), tag_pos_vec_get(app, use_idx), tag_pos_vec_get(app, tag_idx - 1));
            }
        }
        else
        { //モンスター
            if (app.btl_emy_no[use_idx - app.btl_ply_max] == 999 || app.btl_emy_no[use_idx - app.btl_ply_max] == 999)
            {
                offset2 = 30;
                app.btlaniTime += 20;
            }
            if (app.btl_emy_no[use_idx - app.btl_ply_max] == 999 || app.btl_emy_no[use_idx - app.btl_ply_max] == 999 || app.btl_emy_no[use_idx - app.btl_ply_max] == 999)
            {
                offset2 = 20;
                app.btlaniTime += 10;
            }

            // Enemy objects start at object slot 9, so enemy index n acts through slot 9 + n.
            now_act_ply_obj_idx = (byte)(9 + (use_idx - app.btl_ply_max));
            now_act_ply_obj = GSYS.cobj_data_obj[9 + (use_idx - app.btl_ply_max)];

            // btl_mon_atk_efe_dat holds pairs per image number: effect number, then extra delay.
            // In auto battle, or when sys_save[22] is not 1, effect 104 is used instead, but the
            // pair's delay still applies.
            if (!app.btl_auto_flg && app.sys_save[22] == 1)
            {

                efe_idx = effect_request(btl_mon_atk_efe_dat[app.btl_chr_img_no[use_idx] * 2], app.efe_pos[0], app.efe_pos[1], app.efe_pos[2]
                        , tag_idx, offset2 + btl_mon_atk_efe_dat[app.btl_chr_img_no[use_idx] * 2 + 1], btl_efe_size_get(app, tag_idx - 1), tag_pos_vec_get(app, use_idx), tag_pos_vec_get(app, tag_idx - 1));
            }
            else
            {
                efe_idx = effect_request(104, app.efe_pos[0], app.efe_pos[1], app.efe_pos[2]
                        , tag_idx, offset2 + btl_mon_atk_efe_dat[app.btl_chr_img_no[use_idx] * 2 + 1], btl_efe_size_get(app, tag_idx - 1), tag_pos_vec_get(app, use_idx), tag_pos_vec_get(app, tag_idx - 1));
            }
        }
        // The actor's place and size as the effect scripts (chr_mov, chr_scale) start from them.
        if (now_act_ply_obj != null)
        {
            now_act_ply_pos = now_act_ply_obj.transform.position;
            now_act_ply_scale = now_act_ply_obj.transform.localScale;
            now_ply_motion_name = GSYS.cobj_ply_motion_name[now_act_ply_obj_idx];
        }
        return efe_idx;
    }

    int get_btl_atk_efe_no(GameLib app, int ply)
    {
        int idx;
        // Weapon types 0 to 4 map through buki_effect_no_tbl when the table is long enough; other
        // types give 8. Auto battle, or sys_save[22] other than 1, always gives 104.
        if (!app.btl_auto_flg && app.sys_save[22] == 1)
        {
            idx = 8;
            if (ply < 5)
            {
                //バッファオーバーラン対策
                if (ply >= buki_effect_no_tbl.Length)
                    idx = 8;
                else
                    idx = buki_effect_no_tbl[ply];
            }
        }
        else
        {
            idx = 104;
        }
        return idx;
    }

    //指定キャラ蘇生
    void revival_set(GameLib app, int idx, int dat)
    {
        int chr;

        // A positive dat restores that percent of max HP with integer math (max 5000 with dat 25
        // gives 1250); otherwise the fixed 12000 is capped at max HP.
        if (dat > 0)
        {
            app.btl_chr_hp[idx] = app.btl_chr_hp_max[idx] * dat / 100;
        }
        else
        {
            app.btl_chr_hp[idx] = 12000;
            if (app.btl_chr_hp[idx] > app.btl_chr_hp_max[idx])
            {
                app.btl_chr_hp[idx] = app.btl_chr_hp_max[idx];
            }
        }
        app.btl_chr_hp_write[idx] = app.btl_chr_hp[idx];
        // The masks keep only the listed bits of each flag word and clear every other state; all
        // status is reset as well.
        app.btl_chr_flg[idx] &= 0x02000000;
        app.btl_chr_flg2[idx] &= 0x0d400400;
        app.btl_chr_flg3[idx] &= 0x00010094;

        app.btl_chr_stat[idx] = 0;
        app.btl_act_que_time_cnt[idx] = app.btl_act_stn_time * 50;
        // The revived fighter must have been counted in btl_chr_death. After the decrement it
        // takes the last living slot of the action queue: with btl_chr_max 10 and the death count
        // going from 3 to 2, it goes into slot 7.
        app.btl_chr_death--;	//マイナス
        app.btl_act_que_tbl[app.btl_chr_max - app.btl_chr_death - 1] = (short)idx;
        if (idx < app.btl_ply_max)
        {
            if (app.btl_chr_vector[idx] != 0)
            {
                app.btl_chr_vector[idx] = 0;
                // Party members are addressed through their object number in scr_hensu[269 + idx];
                // the stored scale is reapplied after the vector is reset.
                M_postScale(0 + app.scr_hensu[269 + idx], app.btl_chr_scale[idx, 0], app.btl_chr_scale[idx, 1], app.btl_chr_scale[idx, 2]);
            }
            chr = app.scr_hensu[269 + idx];
            // The new HP is written back into the scr_hensu entries for that character, alongside
            // the battle arrays.
            sint_set2(app, app.scr_hensu, 394 + chr, 1115 + chr, app.btl_chr_hp[idx]);
            btl_animation_req(chr, motion_chg_chk(app, idx, 0), 0, 0);
            obj_ani_end_set(app, 8, 0 + chr, 5); //8呼び出しのテクスチャに対応
            app.btl_ply_death--;	//マイナス

            // Equipment effect 111, when present, raises all parameters by its value on revival.
            int ketsugou_effect = soubi_kouka_chk(app, idx, 111);
            if (ketsugou_effect != 0)
            {
                para_all_up_set(app, idx, ketsugou_effect, 0);
            }
        }
        else
        {
            if (app.btl_chr_vector[idx] != 0)
            {
                app.btl_chr_vector[idx] = 0;
            }
            // Enemy scale is field 2 of the monster data times 1.5 percent, so 80 gives 1.2. The x
            // scale is negated when hanten_emy_chk accepts the low byte of field 0, or -1 when
            // field 0 is negative.
            app.btl_chr_scale[idx, 0] = app.monster_dat_tbl[idx - app.btl_ply_max][2] * 1.5f / 100;
            app.btl_chr_scale[idx, 1] = app.monster_dat_tbl[idx - app.btl_ply_max][2] * 1.5f / 100;
            if (hanten_emy_chk(app.monster_dat_tbl[idx - app.btl_ply_max][0] >= 0 ? app.monster_dat_tbl[idx - app.btl_ply_max][0] & 0xff : -1) != 0)
            {
                app.btl_chr_scale[idx, 0] *= -1;
            }
            M_postScale(9 + idx - app.btl_ply_max, app.btl_chr_scale[idx, 0], app.btl_chr_scale[idx, 1], app.btl_chr_scale[idx, 2]);
            // The living enemy count, death turn, attribute and area registration are restored,
            // and all 20 event counters and checks are cleared so the enemy's events can fire
            // again.
            app.btl_mst_max++;	//プラス
            app.btl_chr_death_turn[idx - app.btl_ply_max] = 0;
            app.btl_mst_zoku[idx - app.btl_ply_max] = (sbyte)app.monster_dat_tbl[idx - app.btl_ply_max][13];
            area_emy_idx_set(app, app.btl_chr_area[idx], idx, app.btl_chr_size[idx]);
            for (chr = 0; chr < 20; chr++)
            {
                app.btl_mon_ev_cnt[idx - app.btl_ply_max][chr] = 0;
                app.btl_mon_ev_chk[idx - app.btl_ply_max][chr] = false;
            }
        }
        act_tbl_copy(app);
        // The back-up queue gets the same slot as the live queue, written after act_tbl_copy.
        app.btl_act_que_tbl_back[app.btl_chr_max - app.btl_chr_death - 1] = (short)idx;

        jskill_chk(app, idx);
    }

    //スキル使用判定
    int skill_use_chk(GameLib app, int chr, int skill_no, int sp, int mode)
    {
        int shouhi_sp;
        int chk = 0;
        int z_flg = 1;

        // While a single skill is locked in, any other skill is rejected with 1 at once.
        if (app.btl_skl_use_select != -1)
        {
            if (app.btl_skl_use_select != skill_no)
            {
                return z_flg;
            }
        }
        if (chk == 0)
        {
            // Returns 0 when usable and 1 when blocked. Items can also give 2 for lack of SP, or 3
            // when chr_zoku_chk fails. For skills the three checks are independent and each can
            // only set 1.
            if (mode == 1)
            { //スキル
                int idx;
                // The SP cost is worked out from the character's place in the party order, not
                // from the battle index.
                idx = btl_narabi_idx_get(app, chr);
                shouhi_sp = ace_shouhi_sp_get(app, idx, skill_data_tbl[skill_no][0], skill_no);
                if (sp < shouhi_sp)
                { //sp不足   
                    chk = z_flg;
                }
                // Skills with field 11 equal to -6 need at least two living party members unless
                // field 8 is 22.
                if (skill_data_tbl[skill_no][11] == -6 && living_chr_get(app, 0) <= 1 && skill_data_tbl[skill_no][8] != 22)
                { //PartyAbiliMin
                    chk = z_flg;
                }
                // Skills whose field 8 equals SYS_KEY_BUTTON_ON also need scr_hensu[20] to be at
                // least 75.
                if (skill_data_tbl[skill_no][8] == SYS_KEY_BUTTON_ON && app.scr_hensu[20] < 75)
                { //FullV
                    chk = z_flg;
                }
            }
            else
            { //道具
                // Only items with type field 2 equal to 10 or 12, or with field 8 or 9 equal to
                // 250 or 133, pass this first check; all others are blocked.
                if (skill_data_tbl[skill_no][2] != 10 && skill_data_tbl[skill_no][2] != 12 && skill_data_tbl[skill_no][8] != 250 && skill_data_tbl[skill_no][9] != 250 &&
                    skill_data_tbl[skill_no][8] != 133 && skill_data_tbl[skill_no][9] != 133
                )
                { //Tool中使用可能なアイテムのみ
                    chk = z_flg;
                }
                else
                {
                    // Type-10 items with field 8 equal to 257 or 258 are blocked. Otherwise
                    // lacking SP gives 2 instead of 1.
                    if (skill_data_tbl[skill_no][2] == 10 && (skill_data_tbl[skill_no][8] == 257 || skill_data_tbl[skill_no][8] == 258))
                    {
                        chk = z_flg;
                    }
                    else if (sp < ace_shouhi_sp_get(app, btl_narabi_idx_get(app, chr), skill_data_tbl[skill_no][0], skill_no))
                    { //spチェック
                        chk = 2;
                    }
                }
                // The attribute check runs unless the item is already blocked, and its 3 replaces
                // a 2, so an item short of SP that also fails the check returns 3.
                if (chk != z_flg && chr_zoku_chk(app, chr, skill_no) == 0)
                {
                    chk = 3;
                }
            }
        }
        return chk;
    }
}
