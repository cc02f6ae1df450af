/*
 * Runs the system menu, the shop menu's entry and exit, a learned-skill filter, and shared helpers
 * that draw and steer scrolling item lists and drum-roll pickers. Each menu is pushed with
 * add_menu as a ctrl, draw and ret triple, and the three coordinate only through GameLib fields
 * such as selSys, genCnt, selAsk, itemIdx and itemIdxSta. A typical list screen calls
 * item_list_ctrl or item_csr_ctrl each frame to move the cursor and raise the select trigger, then
 * item_list_draw to render the visible rows. Drum rolls are driven by drag_id through the per-roll
 * arrays declared here, with dram_item_list_ctrl for input and dram_roll_item_draw for output.
 */
using UnityEngine;
using System;
using System.IO.Compression;
using Object = UnityEngine.Object;

public partial class gameSystem
{
	private long[]	key_def_tbl							= { _KEY_DIR_0, _KEY_DIR_1, _KEY_DIR_2, _KEY_DIR_3, _KEY_DIR_4 };	// entry i: the joy bit of key 14+i (get_sc_key_idx gives i back), the five rows item_list_ctrl's callers read
	/// <summary>
	/// Per-roll geometry and content, indexed by drag_id, so only rolls 0 to 2 exist;
	/// dram_roll_item_draw reads all of these and must find them filled for the drag_id it is
	/// given.
	/// </summary>
	private int[]	drag_btn_height						= new int[3];
	private int[]	drag_key_area_ofy					= new int[3];
	private int[]	dram_roll_height						= new int[3];
	private short[][]	dram_roll_icon_list					= new short[3][];
	private short[][]	dram_roll_list						= new short[3][];
	private int[]	dram_roll_move_flg					= new int[3];
	private string[][]	dram_roll_str_list					= new string[3][];
	private int[]	dram_roll_width						= new int[3];
	/// <summary>
	/// Pattern tables handed to image_ptn_set_name_png when the shop opens; they start empty.
	/// </summary>
	private short[]	sys03_ptn							= {};
	private short[]	sys04_ptn							= {};
	/// <summary>
	/// Looked up by a roll entry's value in draw type 1, and by -v-2 for heading rows (v of -2 or
	/// less) in the zukan-style list types.
	/// </summary>
	private string[]	title_str_tbl						= {};
	private string[]	zukan_kasira_str						= {};
    // ////////////////////            以下システム画面系の関数          //////////////////////

    void menu_sys_init(GameLib app)
    {
        // Enters the system menu with every selection index at zero. It keeps the phase and BGM
        // number it interrupted in bk_gamPha and bk_bgm.
        app.sftKeyChg = 3;
        app.selSys = 0;
        app.selGrp = 0;
        app.selOpt = 0;
        app.bk_gamPha = app.gamPha;
        app.bk_bgm = shared_data.bgm_no;
        // genCnt doubles as the menu's mode: 0 shows the five icons, 1 shows the yes/no window for
        // the fifth icon.
        app.genCnt = 0;
        app.ttlDsp = 0;
        save_item_make(app);
        for (int p_idx = 0; p_idx < 5; p_idx++)
        {
            // ttlDsp becomes 1 as soon as any of the five slots built by save_item_make has a
            // nonzero first value. It gates icon 1 here and entry value 2 in drum-roll type 1.
            if (app.sav_tmp_dat[p_idx][0] != 0)
            {
                app.ttlDsp = 1;
                break;
            }
        }
        sel_ctrl_sub_init(app, 1, app.selSys, 5, 1, 1);
        add_menu(new Delegate(menu_sys_ctrl), new Delegate(menu_sys_draw), new Delegate(menu_sys_ret));
    }
    
    void menu_sys_ctrl(GameLib app)
    {
        int key_flg = 0;
        if (app.efe_draw_flg == 0)
        {
            // Direct-jump keys are only honoured while none of the 1225 bits of joyCnt is held, so
            // held cursor input wins over a tap.
            if ((app.joyCnt & 1225) == 0)
            {
                if (app.genCnt == 0)
                {
                    int key_idx;
                    // The five trigger bits are rows 0 to 4 of key_def_tbl, so get_sc_key_idx
                    // turns them straight into an icon index. Tapping the icon already selected
                    // still sets key_flg, so a tap acts as a confirm either way.
                    if ((app.joyTrg & (16384 | 32768 | 65536 | 131072 | 262144)) != 0)
                    {
                        key_idx = get_sc_key_idx(app.joyTrg & (16384 | 32768 | 65536 | 131072 | 262144));
                        if (app.selSys != key_idx)
                        {
                            app.selSys = key_idx;
                            sel_ctrl_sub_init(app, 1, app.selSys, 5, 1, 1);
                            key_flg = 1;
                        }
                        else
                        {
                            key_flg = 1;
                        }
                    }
                }
                else
                {
                    int key_idx;
                    // Inside the yes/no window only the first two key bits count, giving answer 0
                    // or 1. With touch_mode 0 a new answer just moves the cursor with a sound.
                    // Otherwise the first tap both picks and confirms.
                    if ((app.joyTrg & (16384 | 32768)) != 0)
                    {
                        key_idx = get_sc_key_idx(app.joyTrg & (16384 | 32768));
                        if (app.selAsk != key_idx)
                        {
                            app.selAsk = key_idx;
                            if (touch_mode == 0)
                            {
                                snd_req_sub(app, KEY_DIR_8, 1);
                            }
                            else
                            {
                                key_flg = 1;
                            }
                        }
                        else
                        {
                            key_flg = 1;
                        }
                    }
                }
            }
            if ((app.joyTrg & _KEY_DIR_SELECT) != 0 || key_flg != 0)
            {
                // Confirm is ignored on icon 1 until a save exists (ttlDsp), and on icon 0 while
                // scr_hensu[261] or scr_flg[159] is nonzero. menu_sys_draw dims exactly these two
                // cases.
                if (app.selSys != 1 || app.ttlDsp != 0)
                {
                    if (app.selSys != 0 || (app.scr_hensu[261] == 0 && app.scr_flg[159] == 0))
                    {
                        snd_req_sub(app, KEY_DIR_9, 1);
                        if (app.genCnt == 0)
                        {
                            // Icons 0 to 3 open save, load, menu_rireki and option in that order,
                            // and selMnu records which field-menu entry to return to. Icon 4 opens
                            // the yes/no window with the cursor on answer 0.
                            if (app.selSys < 4)
                            {
                                app.not_flip_cnt = 1;
                                app.selMnu = KEY_DIR_SC_UP + app.selSys;
                                Delegate[] sys_init = { new Delegate(menu_save_init), new Delegate(menu_load_init), new Delegate(menu_rireki_init), new Delegate(menu_option_init) };
                                sys_init[app.selSys](app);
                            }
                            else
                            {
                                app.selAsk = 0;
                                app.genCnt = 1;
                            }
                        }
                        else if (app.selAsk != 0)
                        {
                            efe_set(app, 14, 10, 0, 0, 0);
                        }
                        else
                        {
                            app.genCnt = 0;
                        }
                    }
                }
            }
            else
            {
                if (app.genCnt == 0)
                {
                    app.selSys = sel_ctrl(app);
                }
                else if ((app.joyCnt & 192) != 0)
                {
                    app.selAsk = (app.selAsk + 1) & 1;
                    snd_req_sub(app, KEY_DIR_8, 1);
                }
            }
        }
        else
        {
            // The effect runs to completion before any input is read again. Bit 128 in
            // efe_draw_flg marks its end.
            disp_efe_ctrl(app);
            if ((app.efe_draw_flg & 128) != 0)
            {
                app.efe_draw_flg = 0;
                // A selEqu of 1 only clears itself and stays in the menu. Otherwise the pending
                // btl_shouhi_agp_num is added to kakin_hensu[0], saved and shown before every menu
                // is torn down and gamPha becomes 5.
                if (app.selEqu == 1)
                {
                    app.selEqu = 0;
                }
                else
                {
                    if (app.btl_jump != 0 && app.btl_shouhi_agp_num != 0)
                    {
                        sint_add(app, app.kakin_hensu, 0, app.btl_shouhi_agp_num);
                        data_idx_save_short(app, app.kakin_hensu, 6, 0, app.kakin_hensu.Length);
                        kakin_point_update(app);
                        app.btl_shouhi_agp_num = 0;
                    }
                    kill_menu_ret_all(app);
                    app.gamPha = 5;
                }
            }
        }
    }

    void menu_sys_draw(GameLib app)
    {
        if (app.genCnt == 0)
        {
            // Lays the five icons out 160 apart with odd ones 30 lower. For example, icon 3 lands
            // at (570, 211) and icon 2 at (410, 181). The selected icon pulses through
            // icade_col_par_get only when sys_save[KEY_DIR_17] is set.
            for (int p_idx = 0; p_idx < 5; p_idx++)
            {
                int col_lv;
                int mnu_idx = 90 + p_idx * 160;
                int mnu_idy = 181 + ((p_idx % 2) * 30);
                col_lv = 100;
                if (p_idx == app.selSys && app.sys_save[KEY_DIR_17] != 0)
                {
                    col_lv = icade_col_par_get();
                }
                int icon_no = 14 + p_idx;
                // Disabled icons are drawn at half brightness with icon number 0, which drops
                // their key label; an open dialog drops the labels of all five.
                if ((p_idx == 1 && app.ttlDsp == 0) || (p_idx == 0 && (app.scr_hensu[261] != 0 || app.scr_flg[159] != 0)))
                {
                    col_lv = col_lv * 50 / 100;
                    icon_no = 0;
                }
                if (app.dialogFlg != 0)
                {
                    icon_no = 0;
                }
                draw_menu_icon_button(app, fld_menu_idx_tbl[KEY_DIR_SC_UP + p_idx], mnu_idx, mnu_idy, 100, icon_no, 100, col_lv, 0, 0, 0, 0);
            }
        }
        else
        {
            sel_window_draw(app, 8, 205, menu_sel_str_tbl[4], menu_sel_ans_str_tbl[4], 2, app.selAsk, 14, 0);
        }
        if (app.efe_draw_flg != 0) efe_draw(app);
    }

    void menu_sys_ret(GameLib app)
    {
        // A back press while the end effect plays is swallowed, and only the return sound is
        // cancelled.
        if (app.efe_draw_flg == 0)
        {
            // Back inside the yes/no window just closes it; the menu itself stays.
            if (app.genCnt != 0)
            {
                app.genCnt = 0;
            }
            else
            {
                // Without btl_jump, control returns to the field menu with the cursor on the entry
                // that opened this one. With it, the battle command selection in selBtlBk is
                // restored along with the battle HUD flags.
                if (app.btl_jump == 0)
                {
                    app.sftKeyChg2 = 0;
                    sel_ctrl_sub_init(app, 2, app.selMnu, KEY_DIR_SC_UP, 6, 1);
                    app.selSys = 0;
                    app.selGrp = 0;
                    app.selOpt = 0;
                }
                else
                {
                    app.btl_jump = 0;
                    app.sftKeyChg = 0;
                    app.sftKeyChg2 = 6;
                    sel_ctrl_sub_init(app, 0, app.selBtlBk, 5, 1, 1);
                    app.ply_stat_draw_flg = 1;
                    app.sync_time = 80;
                    app.ply_stat_draw_flg = 2;
                    shared_data.key_spr_not_draw = 1;
                    shared_data.sys_window_flg |= KEY_DIR_18;
                    menu_bup_sub_img_del(app);
                }
                app.menu_title = "MENU";
                kill_menu();
            }
        }
        else
        {
            menu_ret_snd_cancel_flg = 1;
        }
    }

    void menu_kakin_init(GameLib app)
    {
        // selOptSta keeps the caller's selSys so that menu_kakin_ret can put it back; the shop
        // then runs from kakin_shop_flg 1.
        app.selOptSta = app.selSys;
        app.selGrp = 0;
        app.selSys = 0;
        app.itemIdx = 0;
        app.itemIdxSta = 0;
        app.sftKeyChg = 4;
        app.sftKeyChg2 = 0;
        app.player_max = (sbyte)player_num_get(app);
        kakin_sel_ctrl_init(app, 0);
        app.kakin_shop_flg = 1;
        app.gatya_event_flg = 0;
        app.cptDrw |= 67108864;
        add_menu(new Delegate(menu_kakin_ctrl), new Delegate(menu_kakin_draw), new Delegate(menu_kakin_ret));
        analytics_send_idx(app, KEY_DIR_14, 1L);
        app.selEqu = 0; app.menu_title = "ＳＨＯＰ";
        // Loads two pattern images into slots KEY_DIR_SHARP and 58 for the shop screens.
        // menu_kakin_ret deletes both slots on leaving.
        image_ptn_set_name_png(app, "set", KEY_DIR_SHARP, sys03_ptn, 336, KEY_DIR_6, KEY_ALL_WORK_IDX);
        image_ptn_set_name_png(app, "set", 58, sys04_ptn, 339, KEY_DIR_12, KEY_ALL_WORK_IDX);
        app.koukoku_buy_chk = 0;
        app.sub_cock_draw_cancel_flg = 1;
    }

    /// <summary>
    /// All shop logic runs in kakin_chk_ctrl; this menu only hosts it.
    /// </summary>
    void menu_kakin_ctrl(GameLib app)
    {
        kakin_chk_ctrl(app);
    }

    void menu_kakin_draw(GameLib app)
    {
        // Sets bit 67108864 of cptDrw again every frame. It also forces sftKeyChg to 3 while the
        // shop sits at its top level (kakin_shop_flg 1, selSys 0).
        app.cptDrw |= 67108864;
        if (app.kakin_shop_flg == 1 && app.selSys == 0)
        {
            app.sftKeyChg = 3;
        }
    }

    void menu_kakin_ret(GameLib app)
    {
        // Back is fed through kakin_chk_ctrl too, so the shop can step back through its own
        // sub-screens. The menu closes only once that leaves kakin_shop_flg at 99.
        kakin_chk_ctrl(app);
        menu_ret_snd_cancel_flg = 1;
        if (app.kakin_shop_flg == 99)
        {
            app.selOpt = 1;
            app.kakin_shop_flg = 0;
            app.selSys = app.selOptSta;
            image_delete(app, KEY_DIR_SHARP);
            image_delete(app, 58);
            sel_ctrl_sub_init(app, 2, app.selMnu, KEY_DIR_SC_UP, 6, 1);
            app.sub_cock_draw_cancel_flg = 0;
            kill_menu();
        }
    }

    // ////////////////////            以下バトルコンボクロスセーブ系の関数          //////////////////////

    void bcombo_data_init(GameLib app)
    {
    }

    void bcom_name_set(GameLib app, int chr_no, int bcom_idx)
    {
    }

    /// <summary>
    /// Reports 0 for every chr; bcom_parts_set_max_get, combo_cost_get and combo_skill_use_chk
    /// below likewise return 0 whatever they are given.
    /// </summary>
    int bcom_set_max_get(GameLib app, int chr)
    {
        int ret = 0;
        return ret;
    }

    int bcom_parts_set_max_get(GameLib app, int chr, int combo_no)
    {
        int ret = 0;
        return ret;
    }

    void bcname_data_get(GameLib app, int chr_no, int bcon_idx)
    {
    }

    void bskill_data_chk(GameLib app)
    {
    }

    int combo_cost_get(GameLib app, int chr, int combo_sel)
    {
        int cost = 0;
        return cost;

    }

    void combo_setumei_draw(GameLib app, int chr, int combo_sel, int x, int y)
    {
    }

    int combo_skill_use_chk(GameLib app, int chr, int skl_no)
    {
        int ret = 0;
        return ret;
    }

    /// <summary>
    /// Rebuilds have_item_list from index 0 with the skill numbers 0 to 107 that mag_chr may use
    /// for element zoku. That list therefore needs room for 108 entries, and have_item_list_max
    /// ends as the count.
    /// </summary>
    void magic_list_set(GameLib app, int mag_chr, int zoku, int mode)
    {
        app.have_item_list_max = 0;
        for (int idx = 0; idx < 108; idx++)
        {
            // Skill idx is learned when bit idx+1 is set in the 15-value block at scr_hensu[602 +
            // mag_chr*15]. For example, character 1 uses values 617 to 631.
            if (sint_bit_get(app, app.scr_hensu, 602 + mag_chr * 15, 15, idx + 1) == 0) continue;
            // Mode 0 drops skills whose skill_data_tbl column 2 is KEY_DIR_SC_UP or more; mode 1
            // keeps them.
            if (skill_data_tbl[idx][2] >= KEY_DIR_SC_UP && mode == 0) continue;
            // Column 1 is an element mask tested at bit zoku-1, so zoku 1 checks bit 0. Since idx
            // stays below 108 in this loop, every skill lacking that bit is skipped.
            if ((skill_data_tbl[idx][1] & (1 << (zoku - 1))) == 0 || idx >= 108)
            {
                if (zoku != 5 || idx < 108) continue;
            }
            // Kept when zoku is the character's first slot (scr_hensu[864 + mag_chr*4]), or in
            // mode 1. Otherwise zoku must match slot 2, 3 or 4, with that slot's level (840, 848
            // or 856 + mag_chr) at least column 6. Each slot-and-level pair is joined with &&
            // before the ||.
            if (idx >= 108 || zoku == app.scr_hensu[864 + mag_chr * 4] || mode == 1 || (zoku == app.scr_hensu[865 + mag_chr * 4] && app.scr_hensu[840 + mag_chr] >= skill_data_tbl[idx][6] || zoku == app.scr_hensu[866 + mag_chr * 4] && app.scr_hensu[848 + mag_chr] >= skill_data_tbl[idx][6] || zoku == app.scr_hensu[867 + mag_chr * 4] && app.scr_hensu[856 + mag_chr] >= skill_data_tbl[idx][6]))
            {
                app.have_item_list[app.have_item_list_max++] = (short)idx;
            }
        }
    }

    void bcombo_name_input_init(GameLib app, int chr, int idx)
    {
    }

    /// <summary>
    /// Fixed at 3 combos, and below 4 parts per combo, whatever app holds.
    /// </summary>
    int get_now_bcombo_max(GameLib app)
    {
        return 3;
    }

    int get_now_bcombo_parts_max(GameLib app)
    {
        return 4;
    }

    void menu_bcombo_init(GameLib app)
    {
    }

    void menu_bcombo_ctrl(GameLib app)
    {
    }

    void menu_bcombo_draw(GameLib app)
    {
    }

    void menu_bcombo_ret(GameLib app)
    {
    }

    void menu_zukan_init(GameLib app)
    {
    }

    void menu_zukan_ctrl(GameLib app)
    {
    }

    void menu_zukan_draw(GameLib app)
    {
    }

    void menu_zukan_ret(GameLib app)
    {
    }


    /// <summary>
    /// Draws draw_dip_max window cells in x_line columns starting at list position draw_idx_sta,
    /// with a column pitch of xwh and a row pitch of wht. Positions at or past list_max get an
    /// empty frame. A stop_sel of -2 turns off both the highlight and the scroll bars. sys_key_st
    /// registers touch areas sys_key_st+i when it is 0 or more.
    /// </summary>
    void item_list_draw(GameLib app, int x, int y, int wh, int ht, int xwh, int wht, short[] list, string[] draw_str_tbl, ref int draw_idx_sta, int draw_dip_max, int list_max, int x_line, int now_sel, int stop_sel, int draw_type, int sys_key_st)
    {
        int x_pos, y_pos, idx;
        int bw = 0;
        int btn_draw_fin_flg = 1;
        int draw_yy = 0;
        int i;
        int k;
        string str;
        int col_r = 0;
        int col_g = 0;
        int col_b = 0;
        int gcol_r = 0;
        int gcol_g = 0;
        int gcol_b = 0;
        int skey = 0, stxt = 0, back = 0;
        int in_x, in_y, list_yb, temp_base;
        int ofs_tbl_x = 0;
        in_x = x_pos = x;
        in_y = y_pos = y;
        list_yb = draw_dip_max;

        //ドラッグスクロール
        temp_base = drag_button_draw_ctrl(0, ref x, ref y, ref draw_idx_sta);
        if (temp_base != 0)
        {
            if (draw_idx_sta < (list_max - draw_dip_max)) draw_dip_max += x_line;
            btn_draw_fin_flg = 0;
        }

        if (draw_type == 9) ofs_tbl_x = KEY_DIR_2;

        // Clips drawing to the list's own rectangle, sized from the original cell count. For
        // example, 6 cells in 2 columns with wht 100 and ht 90 give 3 rows and a height of
        // 300-10=290. xwh 0 falls back to wh here for the width only. x and y are then moved into
        // the clip's coordinates.
        if (app.list_camera_cancel == 0)
        {
            i = xwh;
            if (xwh == 0) i = wh;
            req_flush(1);
            g2d_req_init(layer_zoom[cam_layer], (float)(x_pos - ofs_tbl_x + screen_ofx), (float)(y_pos - screen_ofy), i * x_line + ofs_tbl_x, wht * list_yb / x_line - (wht - ht), (i * x_line + ofs_tbl_x) / 2, (wht * list_yb / x_line - (wht - ht)) / 2);
            clip_enable_flg = false;
            x -= x_pos - ofs_tbl_x + screen_ofx;
            y -= y_pos + screen_ofy;
        }
        idx = draw_idx_sta;
        for (i = 0; i < draw_dip_max; i++)
        {
            // Cell i sits at column i % x_line and row i / x_line; with 2 columns, cell 3 is
            // column 1, row 1.
            x_pos = x + (i % x_line) * xwh;
            y_pos = y + (i / x_line) * wht;
            back = 100;

            stxt = 0;
            skey = KEY_DIR_2;
            __setColor(app, 0xffffff);
            setShadowColor(app, 0);
            if (idx == now_sel && btn_draw_fin_flg != 0 && stop_sel != -2)
            {
                skey |= 0x4000;
                stxt = 4;
                __setColor(app, 0xffff00);
            }
            // In type 0, the selected row other than the first uses frame style 8 while selGrp is
            // 0 and selOptSta is nonzero.
            if (draw_type == 0 && idx == now_sel && idx != 0 && app.selGrp == 0 && app.selOptSta != 0)
            {
                skey = 8;
                stxt = 4;
            }

            if (idx >= list_max)
            {
                if (bw == 0) window_draw(app, x_pos, y_pos, wh, ht, 1, 4, 100); // 枠のみ
                else fillRectGradationRGB(x_pos, y_pos, wh, ht, (col_b & 0xff) + ((col_r & 0xff) << 8) + ((col_g & 0xff) << 16), (gcol_b & 0xff) + ((gcol_r & 0xff) << 8) + ((gcol_g & 0xff) << 16), 100, 100, 0);
            }
            else
            {
                if (bw == 0) window_draw(app, x_pos, y_pos, wh, ht, skey, stxt, back);
                else fillRectGradationRGB(x_pos, y_pos, wh, ht, (col_b & 0xff) + ((col_r & 0xff) << 8) + ((col_g & 0xff) << 16), (gcol_b & 0xff) + ((gcol_r & 0xff) << 8) + ((gcol_g & 0xff) << 16), 100, 100, 0);
                if (sys_key_st >= 0) sys_key_req(sys_key_st + i, x_pos, y_pos, wh, ht, 1, 2);

                // 名称・ｃｐ表示
                if (draw_type == 0)
                {
                    // Type 0 reads three strings per entry at list value*3 (name), *3+2 (second
                    // line) and *3+1 (right column). For example, value 4 uses strings 12, 14 and
                    // 13. The right column is reset to white, so it never shows the highlight
                    // colour.
                    drawString_sub(app, draw_str_tbl[list[idx] * 3], x_pos + 24, y_pos + 14, 8);
                    drawString_sub(app, draw_str_tbl[list[idx] * 3 + 2], x_pos + 24, y_pos + 50, 8);
                    __setColor(app, 0xffffff);
                    drawString_sub(app, draw_str_tbl[list[idx] * 3 + 1], x_pos + 24 + 400, y_pos + 14, 9);
                }
                else if (draw_type == 9)
                {
                    // Type 9 takes its string by list position, not by list value, and marks
                    // priced entries with pattern 271. A value of -1 shows the placeholder. A
                    // value v of -2 or less shows heading zukan_kasira_str[-v-2], so -2 gives 0
                    // and -5 gives 3; both of these are placed from x rather than the cell's
                    // column.
                    if (list[idx] > -1)
                    {
                        drawString_sub(app, draw_str_tbl[idx], x_pos + 31, y_pos + 17, 8);
                        if (app.shop_price_list[idx] != 0)
                        {
                            draw_ptn(app, 271, x_pos, y_pos);
                        }
                    }
                    else if (list[idx] == -1)
                    {
                        drawString_sub(app, "？？？？？？？？？", x + 31, y_pos + 17 + 4, 8);
                    }
                    else
                    {
                        str = string.Format("【{0}】", zukan_kasira_str[list[idx] * -1 - 2]);
                        drawString_sub(app, str, x + 31, y_pos + 17 + 4, 8);
                    }

                    // While a type 9 entry is highlighted, zukan_draw_chg_time counts up each
                    // frame and wraps to 0 once past 180.
                    if ((skey & 0x4000) != 0)
                    {
                        app.zukan_draw_chg_time++;
                        if (app.zukan_draw_chg_time > 180)
                        {
                            app.zukan_draw_chg_time = 0;
                        }
                    }

                }
                else if (draw_type == 11)
                {
                    chr_draw_scale_half_flg = 1;
                    gchr_draw_chr(app, chr_ptn_idx_tbl[(int)(app.emy_chr_img[list[idx]])][1], x_pos + 29, y_pos + 8 + KEY_DIR_24, (short)chr_pat_get(app, app.emy_chr_img[list[idx]], 3, 0), 100, 100, 0, 0);
                    chr_draw_scale_half_flg = 0;
                    draw_yy = 0;
                    // Type 11 lists up to four battle rows of enemy list[idx], skipping any whose
                    // battle number or area is -1. Each row shows two drop names, or なし for -1.
                    // draw_yy counts only shown rows and feeds the 体数 total.
                    for (k = 0; k < 4; k++)
                    {
                        if (app.emy_btl_no_tbl[list[idx], k] != -1 && app.emy_pos_set_area[list[idx], k] != -1)
                        {
                            if (app.emy_btl_drop_item[list[idx], k, 0] != -1)
                            {
                                str = item_nam_tbl[(int)app.emy_btl_drop_item[list[idx], k, 0]];
                            }
                            else
                            {
                                str = "なし";
                            }
                            drawString_sub(app, str, x_pos + 114, y_pos + 8 + draw_yy * 26, 8);
                            if (app.emy_btl_drop_item[list[idx], k, 1] != -1)
                            {
                                str = item_nam_tbl[(int)app.emy_btl_drop_item[list[idx], k, 1]];
                            }
                            else
                            {
                                str = "なし";
                            }
                            drawString_sub(app, str, x_pos + 114 + 228, y_pos + 8 + draw_yy * 26, 8);
                            draw_yy++;
                        }
                    }
                    drawString_sub(app, "体数　" + get_str_large_num(app, draw_yy, 1), x_pos + 10, y_pos + 88 - 7, 8);
                }
            }
            idx++;
        }

        // Removes the clip so later drawing is unaffected; this must pair with the clip set above.
        if (app.list_camera_cancel == 0)
        {
            req_flush(1);
            g2d_req_init(layer_zoom[cam_layer]);
            clip_enable_flg = true;
        }

        if (stop_sel != -2)
        {
            // Fades a bar over the top cell when rows are hidden above, and over the lower half of
            // the last cell when rows remain below. Both also show during a drag with a nonzero y
            // offset.
            if (draw_idx_sta > 0 || (temp_base != 0 && y != 0)) fillRectGradationRGB(in_x, in_y - 2, wh, ht / 2, 0, 0, 100, 0, 0);
            if (draw_idx_sta + draw_dip_max < list_max || (temp_base != 0 && y != 0)) fillRectGradationRGB(in_x, in_y + wht * (list_yb - 1) + ht - ht / 2 + 2, wh, ht / 2, 0, 0, 0, 100, 0);
        }
    }

    /// <summary>
    /// Returns the new cursor position for a list whose first selectable entry is sel_sta. To
    /// confirm, it ORs _KEY_DIR_SELECT into joyTrg for the caller's select check that follows,
    /// rather than acting itself.
    /// </summary>
    int item_list_ctrl(GameLib app, int now_sel, int sel_sta, int chk_key_str, int chk_key_max, int sel_mode)
    {
        int target_idx, i;
        int temp_base;
        // drag_button_ctrl on drag 0 gives -1 without a tap, or else the tapped offset while
        // updating itemIdxSta and itemIdx. In sel_mode 0 a first tap moves the cursor and a second
        // tap on the same row selects it; any other sel_mode selects on the first tap.
        if ((temp_base = drag_button_ctrl(0, ref app.itemIdxSta, ref app.itemIdx, true, 10)) != -1)
        {
            target_idx = sel_sta + temp_base;
            if (sel_mode == 0)
            {
                if (now_sel != target_idx)
                {
                    snd_req_sub(app, KEY_DIR_8, 1);
                    now_sel = target_idx;
                }
                else 
                {
                    app.joyTrg |= _KEY_DIR_SELECT;
                }
            }
            else 
            {
                now_sel = target_idx;
                app.joyTrg |= _KEY_DIR_SELECT;
            }
            return now_sel;
        }
        // Outside a tap, the cursor follows itemIdx, which drag scrolling or item_csr_ctrl may
        // have moved.
        if (now_sel != app.itemIdx)
        {
            now_sel = app.itemIdx;
        }
        // Checks chk_key_max rows of key_def_tbl from chk_key_str, which must stay within its five
        // rows, and acts on the first trigger only. For example, chk_key_str 2 with row 3 pressed
        // gives get_sc_key_idx 3 and an offset of 1, so sel_sta+1.
        for (i = 0; i < chk_key_max; i++)
        {
            if ((app.joyCnt & 1225) == 0 && (app.joyTrg & key_def_tbl[chk_key_str + i]) != 0)
            {
                target_idx = get_sc_key_idx(app.joyTrg & key_def_tbl[chk_key_str + i]) - chk_key_str;
                if (now_sel != sel_sta + target_idx)
                {
                    snd_req_sub(app, KEY_DIR_8, 1);
                    now_sel = sel_sta + target_idx;
                }
                else
                {
                    app.joyTrg |= _KEY_DIR_SELECT;
                }
                break;
            }
        }
        return now_sel;
    }

    // Moves app.itemIdx by the held keys (up 1, down 8, left 128, right 64) in a list of max
    // entries shown dsp rows of retu from itemIdxSta, which scrolls a row at a time to keep it in
    // view. It stops at the edges, which the callers handle.
    void item_csr_ctrl(GameLib app, int dsp, int max, int retu)
    {
        int top = 0;
        // Passing max as the page size with top 0 makes the whole list one page. item_csr_ctrl3
        // then never turns pages here and only moves within the list. For example, with dsp 4,
        // retu 2 and itemIdx moving to 9 from itemIdxSta 0, the loop below raises itemIdxSta to 2.
        item_csr_ctrl3(app, max, max, retu, ref app.itemIdx, ref top);
        while (app.itemIdx < app.itemIdxSta)
        {
            app.itemIdxSta -= retu;
        }
        while (app.itemIdx >= app.itemIdxSta + dsp * retu)
        {
            app.itemIdxSta += retu;
        }
        if (app.itemIdxSta < 0)
        {
            app.itemIdxSta = 0;
        }
    }

    // Moves idx by the held keys in the page of dsp rows of retu starting at sta, with the key
    // sound. Left past the first column or the turn key KEY_DIR_SC_UP starts the slide to the page
    // before, right past the last column or KEY_DIR_SC_DN the one after (wrapping, as menu_proc
    // does), for the callers' menu_flick_ctrl to finish. Up and down stop at the page and list
    // edges, which the callers handle.
    void item_csr_ctrl3(GameLib app, int dsp, int max, int retu, ref int idx, ref int sta)
    {
        int old = idx;
        // Example: max 25, dsp 3 and retu 4 give 12 per page and 3 pages. sta is expected to be a
        // multiple of per, so sta/per is the current page.
        int per = dsp * retu;
        int pages = (per > 0) ? (max + per - 1) / per : 0;
        // Page turns only apply when there are at least two pages and no slide is in progress
        // (menu_pos_spd_x 0). Pressing left on column 0 counts as previous; pressing right on the
        // last column or the last item counts as next.
        bool prev = (app.joyTrg & _KEY_DIR_SC_UP) != 0 || ((app.joyCnt & 128) != 0 && (idx - sta) % retu == 0);
        bool next = (app.joyTrg & _KEY_DIR_SC_DN) != 0 || ((app.joyCnt & 64) != 0 && ((idx - sta) % retu == retu - 1 || idx + 1 >= max));
        if (pages > 1 && app.menu_pos_spd_x == 0 && (prev || next))
        {
            snd_req_sub(app, KEY_DIR_8, 1);
            if (prev)
            {
                // A slide starts with speed 1 back or -1 forward from add 0. From the first or
                // last page, menu_flick_set jumps to the other end instead. Either way idx is left
                // alone this frame.
                if (sta > 0)
                {
                    app.menu_pos_add_x = 0;
                    app.menu_pos_spd_x = 1;
                }
                else
                {
                    menu_flick_set(app, pages - 1, sta, per, 1);
                }
            }
            else if (sta / per < pages - 1)
            {
                app.menu_pos_add_x = 0;
                app.menu_pos_spd_x = -1;
            }
            else
            {
                menu_flick_set(app, 0, sta, per, 1);
            }
            return;
        }
        // Only one move per frame, checked in the order up, down, left, right. Each move stays
        // within the current page, and down and right also stay below max. For example, with sta
        // 12 and retu 4, left moves idx 13 to 12, and left from 12 is the page turn above.
        if ((app.joyCnt & 1) != 0 && idx - retu >= sta)
        {
            idx -= retu;
        }
        else if ((app.joyCnt & 8) != 0 && idx + retu < sta + dsp * retu && idx + retu < max)
        {
            idx += retu;
        }
        else if ((app.joyCnt & 128) != 0 && (idx - sta) % retu > 0)
        {
            idx--;
        }
        else if ((app.joyCnt & 64) != 0 && (idx - sta) % retu < retu - 1 && idx + 1 < max)
        {
            idx++;
        }
        if (idx != old)
        {
            snd_req_sub(app, KEY_DIR_8, 1);
        }
    }

    /// <summary>
    /// Draws roll drag_id as rows of drag_btn_height, with list positions wrapping so the roll
    /// reads as endless. The background alpha is 75% (255*75/100=191), or 100% when sys_save[63] is
    /// set.
    /// </summary>
    void dram_roll_item_draw(GameLib app, int drag_id, int x, int y, ref int draw_idx_sta, int stop_sel, int draw_type)
    {
        setFont(0, KEY_DIR_12);
        int x_pos, y_pos, px, idx;
        int btn_draw_fin_flg = 1;
        int i;
        int x_line = drag_btn_gyo[drag_id];
        int list_max = drag_btn_list_all_num[drag_id];
        string str;
        int lv;
        int skey = 0, back = 0;
        int cx, cy;
        short[] list = dram_roll_list[drag_id];
        string[] draw_str_tbl = dram_roll_str_list[drag_id];
        short[] draw_icon_tbl = dram_roll_icon_list[drag_id];
        int ofs_key_x = 75;
        if (app.sys_save[63] != 0) ofs_key_x = 100;
        // At rest the whole roll is filled; while dram_roll_move_flg is set, only the selected
        // row's band is filled.
        if (dram_roll_move_flg[drag_id] == 0) fillRectRGB(x + 1, y + 1, dram_roll_width[drag_id] - 2, dram_roll_height[drag_id] - 2, win_col_tbl[4][0] | ((((255 * ofs_key_x) / 100) & 0xff) << 24), 0, 1);
        else fillRectRGB(x + 1, y + drag_key_area_ofy[drag_id] + drag_btn_select_idx[drag_id] * drag_btn_height[drag_id] + 1, dram_roll_width[drag_id] - 2, drag_btn_height[drag_id] - 2, win_col_tbl[4][0] | ((((255 * ofs_key_x) / 100) & 0xff) << 24), 0, 1);

        x_pos = cx = x;
        y_pos = cy = y;
        y += drag_key_area_ofy[drag_id];
        
        // A nonzero result means the roll is being dragged: one extra row is drawn to cover the
        // partial scroll, and the highlight is held off.
        i = dram_button_draw_ctrl(drag_id, ref x, ref y, ref draw_idx_sta);
        if (i != 0)
        {
            x_line++;
            btn_draw_fin_flg = 0;
        }

        if (app.list_camera_cancel == 0)
        {
            req_flush(1);
            g2d_req_init(layer_zoom[cam_layer], (float)(x_pos + screen_ofx), (float)(y_pos + 1 - screen_ofy), dram_roll_width[drag_id], dram_roll_height[drag_id] - 2, dram_roll_width[drag_id] / 2, (dram_roll_height[drag_id] - 2) / 2);
            clip_enable_flg = false;
            x -= x_pos + screen_ofx;
            y -= y_pos + 1 + screen_ofy;
        }
        idx = draw_idx_sta;
        for (i = 0; i < x_line; i++, idx++)
        {
            // While the roll is moving, only its middle row (x_line >> 1) is drawn.
            if (dram_roll_move_flg[drag_id] != 0 && i != (x_line >> 1)) continue;
            x_pos = x;
            y_pos = y + i * drag_btn_height[drag_id];

            // Wraps idx into 0..list_max-1 by repeated steps, so list_max 5 turns 7 into 2 and -1
            // into 4. Later rows keep counting from the wrapped value, and list_max must not be 0.
            if (list_max <= idx) for (; list_max <= idx; idx -= list_max) { }
            else if (idx < 0) while (idx < 0) idx += list_max;

            back = 100;

            skey = 9;
            __setColor(app, 0xffffff);
            setShadowColor(app, 0);
            // A drag_btn_select_idx of -1 lets every row take the highlight colour, not just one.
            if (drag_btn_select_idx[drag_id] == -1 || i == drag_btn_select_idx[drag_id])
            {
                if (btn_draw_fin_flg != 0 && stop_sel != -2) __setColor(app, 0xffff00);
            }

            if (draw_type == 1)
            {
                // Type 1 greys out entry value 2 until ttlDsp is set, matching how menu_sys gates
                // icon 1.
                if (list[idx] == 2 && app.ttlDsp == 0)
                {
                    __setColor(app, 0x949494);
                    back = KEY_DIR_ANA_ALL;
                }
                drawString_sub(app, "" + title_str_tbl[list[idx]], x + dram_roll_width[drag_id] / 2, y_pos + drag_btn_height[drag_id] / 2 - 13, skey);
            }
            else if (draw_type == 2)
            {
                // Type 2 greys out shop positions marked 1 in shop_item_list and takes its string
                // and icon by list value. Types 3, 5 and the default take their string by
                // position, and type 4 prints the value itself as a number.
                if (app.shop_item_list[idx] == 1)
                {
                    __setColor(app, 0x949494);
                    back = KEY_DIR_ANA_ALL;
                }
                str = draw_str_tbl[list[idx]];
                int icon_num = draw_icon_tbl[list[idx]];
                drawString_sub(app, "" + str, x + dram_roll_width[drag_id] / 2, y_pos + drag_btn_height[drag_id] / 2 - 13, skey);
                draw_ptn_sub2(app, icon_num, x + 30 - 5, y_pos + 5, 100, 100, 0, 100, back, 0, 0, 0, 0, 0, 0);
            }
            else if (draw_type == 3) 
            {
                drawString_sub(app, "" + draw_str_tbl[idx], x + dram_roll_width[drag_id] / 2, y_pos + drag_btn_height[drag_id] / 2 - 13, skey);
            }
            else if (draw_type == 4)
            {
                draw_kazu_str_sub(app, list[idx], 1, x + dram_roll_width[drag_id] / 2, y_pos + drag_btn_height[drag_id] / 2 - 13, 1, skey, KEY_DIR_5);
            }
            else if (draw_type == 5)
            {
                // Follows the same rule as item_list_draw's type 9: -1 shows the placeholder, and
                // a value v of -2 or less shows heading zukan_kasira_str[-v-2].
                if (list[idx] > -1)
                {
                    drawString_sub(app, draw_str_tbl[idx], x + dram_roll_width[drag_id] / 2, y_pos + drag_btn_height[drag_id] / 2 - 13, skey);
                }
                else if (list[idx] == -1)
                {
                    drawString_sub(app, "？？？？？？？？？", x + dram_roll_width[drag_id] / 2, y_pos + drag_btn_height[drag_id] / 2 - 13, skey);
                }
                else
                {
                    str = string.Format("【{0}】", zukan_kasira_str[list[idx] * -1 - 2]);
                    drawString_sub(app, str, x + dram_roll_width[drag_id] / 2, y_pos + drag_btn_height[drag_id] / 2 - 13, skey);
                }
            }
            else
            {
                drawString_sub(app, "" + draw_str_tbl[idx], x + dram_roll_width[drag_id] / 2, y_pos + drag_btn_height[drag_id] / 2 - 13, skey);
            }
        }

        if (app.list_camera_cancel == 0)
        {
            req_flush(1);
            g2d_req_init(layer_zoom[cam_layer]);
            clip_enable_flg = true;
        }

        if (dram_roll_move_flg[drag_id] == 0)
        {
            // At rest, dark bands KEY_DIR_16 percent of the roll's height fade the top and bottom
            // before the frame is drawn. While moving, only the selected row is framed.
            i = (dram_roll_height[drag_id] * KEY_DIR_16) / 100;
            fillRectGradationRGB(cx + 2, cy + 2, dram_roll_width[drag_id] - 4, i, 0x28170d, 0x28170d, 100, 0, 0);
            fillRectGradationRGB(cx + 2, cy + dram_roll_height[drag_id] - 2 - i, dram_roll_width[drag_id] - 4, i, 0x28170d, 0x28170d, 0, 100, 0);
            window_draw(app, cx, cy, dram_roll_width[drag_id], dram_roll_height[drag_id], 16, 11, 100);
        }
        else
        {
            window_draw(app, cx, cy + drag_key_area_ofy[drag_id] + drag_btn_select_idx[drag_id] * drag_btn_height[drag_id], dram_roll_width[drag_id], drag_btn_height[drag_id], KEY_DIR_2, 11, 100);
        }
        y_pos = cy + drag_key_area_ofy[drag_id] + drag_btn_select_idx[drag_id] * drag_btn_height[drag_id];

        // Stretches cursor pattern 252 to the roll's width. For example, width 200 gives lv
        // 1654758 and px 2525 percent. lv*100 overflows int once the width passes about 2620.
        lv = ((dram_roll_width[drag_id] + 2) * 65535) / 8;
        px = (((lv) * 100 + (58982)) / 65535);
        draw_ptn_sub2(app, 252, cx - 1, y_pos + 3, px, 100, 0, 100, icade_col_par_get_sub(2, app.sysTim), 0, 0, 0, 0, 0, 0);

        // Patterns 138 and 139 mark the left and right ends of the selected row. The font set at
        // entry is switched back to KEY_DIR_10 here.
        draw_ptn(app, 138, cx - 12, y_pos + 3);
        draw_ptn(app, 139, cx + dram_roll_width[drag_id] - 13, y_pos + 3);
        setFont(0, KEY_DIR_10);
    }

    int dram_item_list_ctrl(GameLib app, int drag_id, long key)
    {
        int target_idx;
        int i;
        int temp_base;
        int temp_idx = 0;
        int temp_base2 = 0;

        // dram_button_ctrl gives -1 without a tap, or else the tapped row offset with temp_idx as
        // the first visible position. A tap makes the selection and raises _KEY_DIR_SELECT for the
        // caller.
        i = dram_button_ctrl(drag_id, ref temp_idx, ref temp_base2, true, key);
        if (i != -1)
        {
            target_idx = temp_idx + i;
            // Wraps only once. For example, with 5 entries, start 3 and offset 4, the target is
            // 7-5=2. Start plus offset must stay below twice the count.
            if (target_idx >= drag_btn_list_all_num[drag_id])
            {
                target_idx -= drag_btn_list_all_num[drag_id];
            }
            temp_base = target_idx;
            app.joyTrg |= _KEY_DIR_SELECT;
            return temp_base;
        }
        // Without a tap, this returns the temp_base2 value dram_button_ctrl wrote, which starts at
        // 0.
        temp_base = temp_base2;
        return temp_base;
    }

    /// <summary>
    /// Leaves the screen unchanged whatever x and y are.
    /// </summary>
    void menu_title_draw(GameLib app, int x, int y)
    {
    }
}
