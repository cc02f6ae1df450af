/*
 * Runs the farm pot menu, which has three slots, each with a level, a flag and a growing-state
 * value, plus a paged weapon list from which an item is fed to a slot to raise that weapon's ATK.
 * menu_farm_init resets the shared app fields and registers menu_farm_ctrl. Each frame,
 * menu_farm_ctrl acts in one of four modes, chosen by mnuFlg bit 29, farm_efe_set and genCnt: a
 * confirmation dialog, a wait for the feeding effect, the slot picker, or the item list. A
 * confirmed choice is recorded in selOpt and raises bit 29. The dialog branch then spends item 591
 * or the kakin_hensu value, or starts the effect, and the gain is applied once that effect ends.
 * The item list pages sideways through the menu_flick_* helpers and page_window_touch_ctrl, which
 * keep their state in app fields and in page_window_touch_id and page_window_touch_idx.
 */
using System;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using UnityEngine.Rendering;
using Random = UnityEngine.Random;



public partial class gameSystem
    {
	/// <summary>
	/// Start positions of up to three simultaneous touches, indexed like touch_pos_x.
	/// page_window_touch_ctrl hit-tests new presses against these.
	/// </summary>
	private int[]	first_touch_pos_x					= new int[3];
	private int[]	first_touch_pos_y					= new int[3];
	private int[]	mag_iryoku_tbl						= {};
	/// <summary>
	/// Touch slot (0 to 2) that pressed a page button, or -1 when none is tracked.
	/// </summary>
	private int	page_window_touch_id;
	/// <summary>
	/// Page button that the tracked touch pressed, or -1. It is cleared when the touch moves onto
	/// another button, so that such a touch selects nothing.
	/// </summary>
	private int	page_window_touch_idx;
	/// <summary>
	/// skl_star_num_get walks this table, and mag_iryoku_tbl, in order and stops at the first entry
	/// that reaches the skill's power.
	/// </summary>
	private int[]	skl_iryoku_tbl						= {};
	private short[]	sys02_ptn							= {};
        /// <summary>
        /// Draws one skill row at (xw, yw): the MP label, the cost from ace_shouhi_sp_get, the
        /// skill name and, when get_skill_icon finds one, the icon tinted by rgb_col.
        /// </summary>
        void skill_data_draw(GameLib app, int xw, int yw, int show_chr, int skill_no, int rgb_col)
        {
            int tmp2;
            int w = app.scr_hensu[269 + show_chr];

            drawString_sub(app, "ＭＰ", xw + 291 - KEY_DIR_2, yw + KEY_DIR_11 - KEY_DIR_2, 8, KEY_DIR_6);
            draw_kazu_str_sub(app, ace_shouhi_sp_get(app, app.show_chr, skill_data_tbl[skill_no][0], skill_no), 1, xw + 360 - KEY_DIR_2 + 4, yw + KEY_DIR_11 - KEY_DIR_2, 1, 8, KEY_DIR_2);

            drawString_sub(app, skill_name_tbl[skill_no], xw + 60 - 8, yw + KEY_DIR_11 - 14, 8);

            tmp2 = get_skill_icon(skill_no);
            if (tmp2 != -1)
            {
                draw_ptn_sub2(app, tmp2, xw + KEY_DIR_SC_DN, yw + KEY_DIR_3, 60, 60, 0, 100, rgb_col, 0, 0, 0, 0, 0, 0);
            }
        }

        /// <summary>
        /// Rates a skill in stars. The kind in skill_data_tbl[skl_no][8] picks the rule. KEY_DIR_24
        /// skills use entry 11 divided by 10. KEY_DIR_30 skills get half the table length when
        /// entry 11 is 0, and the full length otherwise. Any other skill gets one more than the
        /// index of the first threshold its power reaches.
        /// </summary>
        int skl_star_num_get(GameLib app, int skl_no, int pow_mode, int chr_idx)
        {
            int ret = 0;
            int tmp;
            int i;
            int tbl_num = skl_iryoku_tbl.Length;

            if (skill_data_tbl[skl_no][8] == KEY_DIR_24)
            {
                ret = skill_data_tbl[skl_no][11] / 10;
            }
            else if (skill_data_tbl[skl_no][8] == KEY_DIR_30)
            {
                if (skill_data_tbl[skl_no][11] == 0)
                {
                    ret = tbl_num / 2;
                }
                else
                {
                    ret = tbl_num;
                }
            }
            else
            {
                // A btl_com_dat_get value of 9 picks skl_iryoku_tbl as the threshold table; any
                // other value picks mag_iryoku_tbl. Both are bounded by skl_iryoku_tbl's length.
                int chk_dat = btl_com_dat_get(app, skl_no);

                tmp = skl_pw_data_get(app, skl_no, chr_idx, pow_mode);
                for (i = 0; i < tbl_num; i++)
                {
                    if (chk_dat == 9)
                    {
                        if (skl_iryoku_tbl[i] >= tmp)
                        {
                            break;
                        }
                    }
                    else
                    {
                        if (mag_iryoku_tbl[i] >= tmp)
                        {
                            break;
                        }
                    }
                }
                // After a break, i is the first threshold at or above tmp. Without one, i equals
                // tbl_num, so a power above every threshold gives tbl_num + 1.
                ret = i + 1;
            }

            return (ret);
        }

        int chr_zoku_chk(GameLib app, int chr, int skill_no)
        {
            int[] chr_zoku_tbl = new int[5]{
			896,904,912,920,928
		};

            int tmp, zoku;
            int chr_buff = 0;
            int i;
            int chk_dat;
            tmp = btl_narabi_idx_get(app, chr);
            zoku = skill_zoku_get(skill_no);

            chk_dat = 0;

            i = 0;
            return 1;
        }

        /// <summary>
        /// Draws max page buttons of pattern 187, scaled to width pixels and spaced ofx apart, as a
        /// row centred on x. Each button's left edge is x - width/2 - (max-1)*(ofx/2) + i*ofx. With
        /// x 480, width 40, ofx 50 and max 3, the edges are 410, 460 and 510, so the middle button
        /// is centred on 480.
        /// </summary>
        void page_window_draw(GameLib app, int x, int y, int width, int ofx, int max, int sel, int add, int dist)
        {
            int i;
            // Horizontal scale in percent that stretches pattern 187 to width pixels.
            int scale = width * 100 / get_ptn_width(app, 187);

            // While a slide runs, add is its progress out of dist. The green bar under button sel
            // is moved by about ofx*add/dist in 65535 fixed point. With ofx 50, dist 960 and add
            // 480, this is 3276750/960 = 3413, then 3413*480/65535 = 24 pixels, so the bar moves
            // half a step left.
            if (add != 0)
            {
                __setColor(app, 0x00ff00);
                _fillRect(x - width / 2 - (max - 1) * (ofx / 2) + sel * ofx - ofx * 65535 / dist * add / 65535 + 6, y + 6, width - KEY_DIR_SC_UP, KEY_DIR_2);
            }
            for (i = 0; i < max; i++)
            {
                // At rest, the selected button gets a bar that is fully opaque in the top byte,
                // with a green channel scaled to icade_col_par_get percent of 255.
                if (i == sel && add == 0)
                {
                    fillRectRGB(x - width / 2 - (max - 1) * (ofx / 2) + i * ofx + 6, y + 6, width - KEY_DIR_SC_UP, KEY_DIR_2, (((255 * icade_col_par_get() / 100) & 255) << 8) | -16777216, 0, 1);
                }
                draw_ptn_sub2(app, 187, x - width / 2 - (max - 1) * (ofx / 2) + i * ofx, y, scale, 100, 0, 100, 100, 0, 0, 0, 0, 0, 0);
            }
        }

        /// <summary>
        /// Drops any tracked page-button press. Call it when the list or page changes, so that a
        /// stale press cannot select a page.
        /// </summary>
        void page_window_touch_init(GameLib app)
        {
            page_window_touch_id = -1;
            page_window_touch_idx = -1;
        }

        /// <summary>
        /// Hit-tests touches against the button row laid out as in page_window_draw. It returns 0,
        /// or the pressed button's index plus 1. Across frames it tracks one touch slot in
        /// page_window_touch_id and the button it first hit in page_window_touch_idx. It reports
        /// that button on a frame with no new press, when the tracked slot's last_touch_pos still
        /// lies on the same button. In every other case the tracked state is cleared.
        /// </summary>
        int page_window_touch_ctrl(GameLib app, int x, int y, int width, int ofx, int max, int sel)
        {
            int ret = 0;
            int i, j = 0, w;

            // Shifts the layout position by the screen offset so it matches the coordinate space
            // of the touch arrays.
            x += screen_ofx;
            y += screen_ofy;

            for (i = 0; i < 3; i++)
            {
                // Only touches that are down now and were up on the previous frame count as new
                // presses.
                if (touch_pos_x[i] != -1 && last_touch_pos_x[i] == -1)
                {
                    if (page_window_touch_id == -1 || page_window_touch_id == i)
                    {
                        for (j = 0; j < max; j++)
                        {
                            w = x - width / 2 - (max - 1) * (ofx / 2) + j * ofx;
                            // A press hits a button when its start point lies inside the button,
                            // or, once a touch is tracked, when its current point does. The button
                            // is width wide and KEY_DIR_14 high.
                            if ((first_touch_pos_x[i] > w && first_touch_pos_x[i] < (w + width) && first_touch_pos_y[i] > y && first_touch_pos_y[i] < (y + KEY_DIR_14)) ||
                                (page_window_touch_id != -1 && touch_pos_x[i] > w && touch_pos_x[i] < (w + width) && touch_pos_y[i] > y && touch_pos_y[i] < (y + KEY_DIR_14)))
                            {
                                break;
                            }
                        }
                        // Leaving the outer loop early keeps i as the touching slot and j as its
                        // button. When no button is hit, i ends at 3.
                        if (j < max)
                        {
                            break;
                        }
                    }
                }
            }
            if (i < 3)
            {
                // The first hit starts tracking. A later hit by the tracked touch on a different
                // button cancels the pending selection, but the slot stays tracked.
                if (page_window_touch_id == -1)
                {
                    page_window_touch_id = i;
                    page_window_touch_idx = j;
                }
                else
                {
                    if (page_window_touch_idx != -1 && page_window_touch_idx != j)
                    {
                        page_window_touch_idx = -1;
                    }
                }
            }
            else
            {
                // Without a new press, a pending selection is reported only when the tracked
                // slot's last position is on the button it first hit. In this check the button is
                // 28 pixels high.
                if (page_window_touch_idx != -1)
                {
                    for (i = 0; i < 3; i++)
                    {
                        if (last_touch_pos_x[i] != -1 && page_window_touch_id == i)
                        {
                            for (j = 0; j < max; j++)
                            {
                                w = x - width / 2 - (max - 1) * (ofx / 2) + j * ofx;
                                if (last_touch_pos_x[i] > w && last_touch_pos_x[i] < (w + width) && last_touch_pos_y[i] > y && last_touch_pos_y[i] < (y + 28))
                                {
                                    break;
                                }
                            }
                            if (j < max && page_window_touch_idx == j)
                            {
                                break;
                            }
                        }
                    }
                    if (i < 3)
                    {
                        ret = page_window_touch_idx + 1;
                    }
                }
                // Tracking ends on every frame without a new press, whether or not a button was
                // reported.
                page_window_touch_id = -1;
                page_window_touch_idx = -1;
            }

            return ret;
        }

        /// <summary>
        /// Resets the farm menu state in app, loads the pattern set into sys02_ptn and registers
        /// the per-frame control, draw and return handlers.
        /// </summary>
        void menu_farm_init(GameLib app)
        {
            app.show_quest = (sbyte)app.selSys;
            app.sftKeyChg = 3;
            app.sftKeyChg2 = 0;
            app.selCurPos = 0;
            app.selPos = 0;
            app.itemIdx = 0;
            app.itemIdxSta = 0;

            app.genCnt = 0;
            app.genFlg = 0;
            app.selAsk = 0;
            app.selOdr = 0;
            app.selOpt = 0;
            app.farm_efe_set = 0;
            app.menu_title = "魔法釜";

            menu_flick_init(app);
            page_window_touch_init(app);

            draw_2d_req_init(app);
            app.sub_cock_draw_cancel_flg = 1;
            // Sets the slot cursor over three positions, starting at selCurPos 0.
            sel_ctrl_sub_init(app, 1, app.selCurPos, 3, 1, 1);
            ueki_time_reset_chk(app);

            image_ptn_set_name_png(app, "set", KEY_DIR_31, sys02_ptn, 330, KEY_DIR_4, KEY_ALL_WORK_IDX);
            add_menu(menu_farm_ctrl, menu_farm_draw, menu_farm_ret);
        }

        /// <summary>
        /// Per-frame input handler. genCnt 0 is the slot picker and genCnt 1 is the weapon list.
        /// mnuFlg bit 29 switches to the confirmation dialog, in which selAsk 1 asks and selAsk 2
        /// shows a result. selOpt records the question: 1 spends item 591 on a growing slot, 2 pays
        /// to level up or to clear the slot flag, 3 opens the list, and 4 picks the feed grade for
        /// the chosen weapon.
        /// </summary>
        void menu_farm_ctrl(GameLib app)
        {
            int i;
            int cent = 0;
            int tmp;
            int t;
            int cent2;

            // Cumulative cost table indexed by pot level. The price of the next level is the
            // difference of neighbouring entries: level 0 to 1 costs 100 - 0 = 100, and level 1 to
            // 2 costs 200 - 100 = 100.
            int[] mp_param = new int[4] { 0, 100, 200, 400 };
            // ATK gain indexed by [genFlg, pot level]. Grade 0 gives 1, 3 or 4, and grade 1 gives
            // 8, 20 or 30.
            int[,] gen_val = new int[2, 3]{
			{1,3,4},{8,20,30}
		};
            int[] add_top_num = new int[] { 5, 10, 25 };

            int ueki_time_sta;
            int ueki_time_end;
            int ueki_time_sai;

            bool touch_ok = false;

            // Every frame, each usable slot that holds a grow state is checked. Once all three
            // ueki_time_get values are 0, the state is cleared. An open coolant question for the
            // slot is also closed, so that item 591 is not spent on a finished slot.
            for (i = 0; i < 3; i++)
            {
                // scr_hensu[3594 + slot] is 0 for an empty slot, and otherwise 1 + the grade fed
                // into it. This is why ueki_time_get receives the value minus 1.
                if (app.sys_save[130 + i] == 0 && app.scr_hensu[3594 + i] != 0)
                {
                    ueki_time_sta = ueki_time_get(app, i, app.scr_hensu[3594 + i] - 1, 0);
                    ueki_time_end = ueki_time_get(app, i, app.scr_hensu[3594 + i] - 1, 1);
                    ueki_time_sai = ueki_time_get(app, i, app.scr_hensu[3594 + i] - 1, 2);
                    if (ueki_time_sta == 0 && ueki_time_end == 0 && ueki_time_sai == 0)
                    {
                        app.scr_hensu[3594 + i] = 0;

                        if ((app.mnuFlg & (1 << 29)) != 0 && app.selAsk == 1 && app.selOpt == 1)
                        {
                            app.mnuFlg &= ~(1 << 29);
                        }
                    }
                }
            }

            if ((app.mnuFlg & (1 << 29)) == 0)
            {
                // Waits for the two effect requests started on confirmation. When req_efe_idx is
                // back at 0, the ATK gain is applied once and farm_efe_set is cleared.
                if (app.farm_efe_set != 0)
                {
                    app.sftKeyChg = 0;
                    if (req_efe_idx == 0)
                    {
                        app.selOpt = 0;

                        app.dialogFlg = 4;

                        app.farm_efe_set = 0;
                        app.sftKeyChg = 3;
                        tmp = app.have_item_list[app.itemIdx];
                        // List entries of 150 and above index scr_hensu[514 + n] for the name and
                        // scr_hensu[1694 + n] for the weapon, where n is the entry minus 150.
                        // Lower entries read one packed value at scr_hensu[1700 + entry]: the name
                        // index is the low byte plus 100, and the weapon is the high byte. For
                        // example, 0x0305 gives name 105 and weapon 3.
                        if (tmp >= 150)
                        {
                            tmp -= 150;
                            cent = app.scr_hensu[514 + tmp];
                            cent2 = app.scr_hensu[1694 + tmp];
                        }
                        else
                        {
                            cent = (short)(app.scr_hensu[1700 + tmp] & 255) + 100;
                            cent2 = (short)((app.scr_hensu[1700 + tmp] >> 8) & 255);
                        }

                        // The gain is picked by the chosen grade and this slot's level, then
                        // capped so the weapon's ATK tops out at 999. For example, grade 1 at
                        // level 2 gives 30, but a weapon at 980 rises only by 19.
                        tmp = gen_val[app.genFlg, app.sys_save[137 + app.selCurPos]];

                        if (get_wep_param(app, cent2, 1) + tmp > 999)
                        {
                            tmp = 999 - get_wep_param(app, cent2, 1);
                        }
                        dialog(app, item_nam_tbl[cent] + "\u3000のＡＴＫが" + get_str_large_num(app, tmp, 1) + "上昇した！");
                        set_wep_param(app, cent2, 1, get_wep_param(app, cent2, 1) + tmp);

                        set_ueki_time(app, app.selCurPos);

                        app.itemIdx = app.itemIdxSta = 0;
                        // Marks the slot as growing with grade genFlg; the per-frame check above
                        // clears it when its times run out.
                        app.scr_hensu[3594 + app.selCurPos] = (short)(1 + app.genFlg);

                        if (app.scr_hensu[3593] == 0)
                        {
                            app.scr_hensu[3593] = 1;
                        }
                        Update_Counter(app, 1037, 1);
                        syuukaku_time_keep(app);
                    }
                }
                else
                if (app.genCnt == 0)
                {
                    // A tap on one of six screen keys (bits 14 to 19) is accepted only when no
                    // select or direction key is held. Its index t picks the row and the slot: t =
                    // 4 gives selPos 1 and selCurPos 1. The tap then acts as a select press.
                    if ((app.joyCnt & (_KEY_DIR_SELECT | (1 << 7) | (1 << 6) | (1 << 3) | 1)) == 0 && (app.joyTrg & (63L << 14)) != 0)
                    {
                        tmp = app.selCurPos;
                        t = (short)get_sc_key_idx(app.joyTrg & (63L << 14));
                        app.selPos = (short)(t / 3);
                        app.selCurPos = (short)(t % 3);

                        sel_ctrl_sub_init(app, 1, app.selCurPos, 3, 1, 1);
                        cent = 1;
                    }
                    if ((app.joyTrg & _KEY_DIR_SELECT) != 0 || cent != 0)
                    {
                        snd_req_sub(app, KEY_DIR_9, 1);

                        // A slot whose sys_save[130 + slot] flag is 0 and whose top row is
                        // selected either spends coolant on a growing slot, or opens the weapon
                        // list when the slot is empty. The bottom row, or a slot whose flag is
                        // set, goes to the paid level-up below.
                        if (app.sys_save[130 + app.selCurPos] == 0 && app.selPos == 0)
                        {
                            if (app.scr_hensu[3594 + app.selCurPos] != 0 && app.selPos == 0)
                            {
                                ueki_time_sta = ueki_time_get(app, app.selCurPos, app.scr_hensu[3594 + app.selCurPos] - 1, 0);
                                ueki_time_end = ueki_time_get(app, app.selCurPos, app.scr_hensu[3594 + app.selCurPos] - 1, 1);
                                ueki_time_sai = ueki_time_get(app, app.selCurPos, app.scr_hensu[3594 + app.selCurPos] - 1, 2);

                                // The coolant needed is the start count, plus 1 when either of the
                                // other two ueki_time_get values is nonzero. The dialog branch
                                // recomputes the same count before it spends the item.
                                tmp = ueki_time_sta;
                                if (ueki_time_end != 0 || ueki_time_sai != 0)
                                {
                                    tmp++;
                                }
                                if (get_have_item_num(app, 591, 1) >= tmp)
                                {
                                    app.selOpt = 1;
                                    app.selAsk = 1;
                                    app.selOdr = 0;
                                    app.mnuFlg |= (1 << 29);
                                }
                                else
                                {
                                    app.dialogFlg = 2;
                                    app.dia_str_col_num = 1;
                                    app.diaSubStr = "冷却材Ｚは【メニュー】⇒【ＳＨＯＰ】から購入できます。";
                                    dialog(app, "所持している冷却材Ｚが足りません！");
                                }
                            }
                            else if (app.selPos == 0)
                            {
                                app.selOpt = 3;
                                app.genCnt = 1;
                                app.itemIdx = 0;
                                app.itemIdxSta = 0;
                                app.have_item_list_max = 0;
                                // Fills have_item_list for the weapon list; have_item_list_max was
                                // zeroed first and is expected to hold the count afterwards.
                                wep_list_set(app, -1);

                                menu_flick_init(app);
                                page_window_touch_init(app);
                            }
                            else if (app.sys_save[137 + app.selCurPos] >= 2)
                            {
                                app.dialogFlg = 4;
                                dialog(app, "釜ＬＶは最大です！");
                            }
                            else if (sint_get(app, app.kakin_hensu, 0) >= mp_param[app.sys_save[137 + app.selCurPos] + 1] - mp_param[app.sys_save[137 + app.selCurPos]])
                            {
                                app.selOpt = 2;
                                app.selAsk = 1;
                                app.selOdr = 0;
                                app.mnuFlg |= (1 << 29);
                            }
                            else
                            {
                                app.dialogFlg = 4;
                                dialog(app, "所持しているＦＡＰが足りません！");
                            }
                        }
                        else if (app.sys_save[130 + app.selCurPos] == 0 && app.sys_save[137 + app.selCurPos] >= 2)
                        {
                            app.dialogFlg = 4;
                            dialog(app, "釜ＬＶは最大です！");
                        }
                        else if (sint_get(app, app.kakin_hensu, 0) >= mp_param[app.sys_save[137 + app.selCurPos] + 1] - mp_param[app.sys_save[137 + app.selCurPos]])
                        {
                            app.selOpt = 2;
                            app.selAsk = 1;
                            app.selOdr = 0;
                            app.mnuFlg |= (1 << 29);
                        }
                        else
                        {
                            app.dialogFlg = 4;
                            dialog(app, "所持しているＦＡＰが足りません！");
                        }
                    }
                    else if ((app.joyCnt & ((1 << 7) | (1 << 6))) != 0)
                    {
                        app.selCurPos = (short)sel_ctrl(app);
                        if (app.sys_save[130 + app.selCurPos] == 1)
                        {
                            app.selPos = 0;
                        }
                    }
                    else if (app.sys_save[130 + app.selCurPos] == 0 && (app.joyCnt & (1 | (1 << 3))) != 0)
                    {
                        snd_req_sub(app, KEY_DIR_8, 1);
                        // Up and down toggle between the two rows, but only on a usable slot.
                        app.selPos = (short)((app.selPos + 1) & 1);
                    }
                }
                else
                {
                    // t becomes the first index of the last page of six. A count of 13 gives 12.
                    // An exact multiple such as 12 gives 6, because 12 would start an empty page.
                    // A count of 0 gives -6, which menu_flick_chk treats as having no pages.
                    t = app.have_item_list_max / 6 * 6;

                    if (t == app.have_item_list_max)
                    {
                        t = t - 6;
                    }

                    tmp = menu_flick_chk(app, app.itemIdxSta, t);
                    if (tmp == 0)
                    {
                        // The page buttons are shown only when no slide is running. Tapping the
                        // current page's button just drops the press, while any other button
                        // starts a slide to that page.
                        tmp = page_window_touch_ctrl(app, 480, 119, KEY_DIR_14, KEY_DIR_22, (app.have_item_list_max + 6 - 1) / 6, app.itemIdxSta / 6);
                        if (tmp > 0)
                        {
                            if ((tmp - 1) != app.itemIdxSta / 6)
                            {
                                snd_req_sub(app, KEY_DIR_9, 1);
                                menu_flick_set(app, tmp - 1, app.itemIdxSta, 6, 0);
                            }
                            else
                            {
                                page_window_touch_init(app);
                            }
                        }
                    }
                    else
                    {
                        // A flick past either end wraps around: result 2, past the last page,
                        // jumps to page 0, and result 3 jumps to the last page. Mode 1 makes the
                        // slide continue in the flick's direction.
                        if (tmp == 2)
                        {
                            menu_flick_set(app, 0, app.itemIdxSta, 6, 1);
                        }
                        else if (tmp == 3)
                        {
                            menu_flick_set(app, t / 6, app.itemIdxSta, 6, 1);
                        }
                    }

                    if (tmp == 0 && app.have_item_list_max > 0)
                    {
                        // Eight screen keys (bits 14 to 21) map to items of the current page.
                        // Tapping the item already under the cursor confirms it.
                        if ((app.joyCnt & (_KEY_DIR_SELECT | (1 << 7) | (1 << 6) | (1 << 3) | 1)) == 0 && (app.joyTrg & (255L << 14)) != 0)
                        {
                            t = get_sc_key_idx(app.joyTrg & (255L << 14)) + app.itemIdxSta;
                            if (app.itemIdx != t)
                            {
                                snd_req_sub(app, KEY_DIR_8, 1);
                                app.itemIdx = t;
                            }
                            else
                            {
                                cent = 1;
                            }
                        }
                        if ((app.joyTrg & _KEY_DIR_SELECT) != 0 || cent != 0)
                        {
                            snd_req_sub(app, KEY_DIR_9, 1);

                            // Resolves the weapon behind the chosen entry in the same way as in
                            // the effect branch above, to check that its ATK is below the 999 cap.
                            if (app.have_item_list[app.itemIdx] >= 150)
                            {
                                cent2 = app.scr_hensu[1694 + (app.have_item_list[app.itemIdx] - 150)];
                            }
                            else
                            {
                                cent2 = (short)((app.scr_hensu[1700 + app.have_item_list[app.itemIdx]] >> 8) & 255);
                            }

                            if (get_wep_param(app, cent2, 1) >= 999)
                            {
                                app.dialogFlg = 4;
                                dialog(app, "これ以上鍛えられません！");
                            }
                            else
                            {
                                app.selOpt = 4;
                                app.selAsk = 1;
                                app.selOdr = 0;
                                app.mnuFlg |= (1 << 29);
                            }
                        }
                        else
                        {
                            t = app.itemIdx;
                            // item_csr_ctrl3 moves the cursor across a two-column grid. If it did
                            // not move, the two direction bits below are handled here: one adds 4
                            // (two rows) and then steps back a row at a time until it is inside
                            // the list; the other returns to the page's top row in the same
                            // column.
                            item_csr_ctrl3(app, 3, app.have_item_list_max, 2, ref app.itemIdx, ref app.itemIdxSta);

                            if (t == app.itemIdx)
                            {
                                if ((app.joyCnt & 1L) != 0)
                                {
                                    snd_req_sub(app, KEY_DIR_8, 1);
                                    // For example, with itemIdxSta 6, itemIdx 7 and 9 items, 7 + 4
                                    // = 11 is pulled back to 9 and then to 7, so the cursor stays
                                    // put.
                                    app.itemIdx = app.itemIdx + 6 - 2;
                                    while (app.itemIdx >= app.have_item_list_max)
                                        app.itemIdx -= 2;
                                }
                                else if ((app.joyCnt & 8L) != 0)
                                {
                                    snd_req_sub(app, KEY_DIR_8, 1);
                                    app.itemIdx = app.itemIdxSta + app.itemIdx % 2;
                                }
                            }
                        }
                    }


                    t = app.itemIdxSta;
                    // Advances any running slide. When it ends, a jump target set by
                    // menu_flick_set wins over the one-page step. The cursor either lands on the
                    // jump's first index or keeps its position within the page, and is then
                    // clamped to the last item.
                    tmp = menu_flick_ctrl(app, ref app.itemIdxSta, 6);
                    if (tmp != 0)
                    {
                        if (app.menu_flick_jump_idx >= 0)
                        {
                            app.itemIdx = app.itemIdxSta = app.menu_flick_jump_idx;
                            if (app.menu_flick_jump_csr >= 0)
                            {
                                app.itemIdx = app.menu_flick_jump_csr;
                            }
                            app.menu_flick_jump_idx = -1;
                            app.menu_flick_jump_csr = -1;
                        }
                        else
                        {
                            app.itemIdx += (app.itemIdxSta - t);
                        }
                        if (app.itemIdx >= app.have_item_list_max)
                        {
                            app.itemIdx = app.have_item_list_max - 1;
                        }
                    }
                }
            }
            else
            {
                cent = 0;
                // Dialog input is read only when no select or direction key is held, so that taps
                // and keys do not mix.
                if ((app.joyCnt & (_KEY_DIR_SELECT | (1 << 7) | (1 << 6) | (1 << 3) | 1)) == 0)
                {
                    if (app.selAsk == 1)
                    {
                        if (app.selOpt == 4)
                        {
                            // The feed-grade question has three on-screen choices (bits 21 to 23);
                            // the other questions have two. Subtracting 7 from the key index gives
                            // the selOdr value. In touch mode a tap confirms at once; otherwise a
                            // tap on a new choice only moves the cursor, and a second tap
                            // confirms.
                            if ((app.joyTrg & (7L << 21)) != 0)
                            {
                                t = get_sc_key_idx(app.joyTrg & (7L << 21)) - 7;
                                if (app.selOdr != t)
                                {
                                    app.selOdr = t;
                                    if (touch_mode == 0)
                                    {
                                        snd_req_sub(app, KEY_DIR_8, 1);
                                    }
                                    else
                                    {
                                        cent = 1;
                                    }
                                }
                                else
                                {
                                    cent = 1;
                                }
                            }
                        }
                        else if ((app.joyTrg & (3 << 21)) != 0)
                        {
                            t = get_sc_key_idx(app.joyTrg & (3 << 21)) - 7;
                            if (app.selOdr != t)
                            {
                                app.selOdr = t;
                                if (touch_mode == 0)
                                {
                                    snd_req_sub(app, KEY_DIR_8, 1);
                                }
                                else
                                {
                                    cent = 1;
                                }
                            }
                            else
                            {
                                cent = 1;
                            }
                        }
                    }
                    else
                    {
                        // In the result stage (selAsk 2), the on-screen key _KEY_DIR_9 dismisses
                        // the message.
                        if ((app.joyTrg & _KEY_DIR_9) != 0)
                        {
                            cent = 1;
                        }
                    }
                }
                if ((app.joyTrg & (_KEY_DIR_SELECT | _KEY_DIR_SOFT1)) != 0 || cent != 0)
                {
                    if ((app.joyTrg & _KEY_DIR_SELECT) != 0 || cent != 0)
                    {
                        snd_req_sub(app, KEY_DIR_9, 1);

                        if (app.selAsk == 1)
                        {
                            // In every question, choice 0 declines and closes the dialog.
                            if (app.selOdr == 0)
                            {
                                app.mnuFlg &= ~(1 << 29);
                            }
                            else if (app.selOpt != 4)
                            {
                                app.selAsk = 2;
                                // Spends the coolant counted as in the slot picker. item_chk_cnt
                                // tells item_chk how many of item 591 to take before
                                // use_seichouzai acts on the slot and its grow state is cleared.
                                if (app.selOpt == 1)
                                {
                                    ueki_time_sta = ueki_time_get(app, app.selCurPos, app.scr_hensu[3594 + app.selCurPos] - 1, 0);
                                    ueki_time_end = ueki_time_get(app, app.selCurPos, app.scr_hensu[3594 + app.selCurPos] - 1, 1);
                                    ueki_time_sai = ueki_time_get(app, app.selCurPos, app.scr_hensu[3594 + app.selCurPos] - 1, 2);
                                    tmp = ueki_time_sta;
                                    if (ueki_time_end != 0 || ueki_time_sai != 0)
                                    {
                                        tmp++;
                                    }
                                    app.item_chk_cnt = tmp;
                                    item_chk(app, 591, 0);
                                    use_seichouzai(app, app.selCurPos);
                                    app.scr_hensu[3594 + app.selCurPos] = 0;
                                }
                                else if (app.selOpt == 2)
                                {
                                    // Subtracts the same price that was checked before asking.
                                    // Paying clears a set slot flag, and otherwise raises the
                                    // level. Both the system data and kakin_hensu are then saved.
                                    sint_add(app, app.kakin_hensu, 0, (mp_param[app.sys_save[137 + app.selCurPos] + 1] - mp_param[app.sys_save[137 + app.selCurPos]]) * -1);

                                    if (app.sys_save[130 + app.selCurPos] != 0)
                                    {
                                        app.sys_save[130 + app.selCurPos] = 0;
                                    }
                                    else
                                    {
                                        app.sys_save[137 + app.selCurPos]++;
                                    }

                                    data_idx_save(app, app.sys_save, 0, 0, SYS_KEY_BUTTON_ON);
                                    data_idx_save_short(app, app.kakin_hensu, 6, 0, app.kakin_hensu.Length);
                                }
                            }
                            else
                            {
                                // Confirms the feed grade: choice 1 or 2 becomes genFlg 0 or 1.
                                // The menu goes back to the slot view and queues two effect
                                // requests at the chosen slot. The slots sit 280 pixels apart
                                // around the centre at 480. req_efe_idx counts these requests, and
                                // the effect branch waits until it is back to 0.
                                app.mnuFlg &= ~(1 << 29);

                                app.genFlg = (sbyte)(app.selOdr - 1);
                                app.selAsk = 0;
                                app.selOdr = 0;
                                app.genCnt = 0;
                                app.sftKeyChg = 0;
                                app.farm_efe_set = 1;
                                draw_2d_req_init(app);
                                draw_2d_req(app, 1, 480 + screen_ofx + (app.selCurPos * 280 - 280), 320 + screen_ofy + 80);
                                req_efe_idx++;
                                draw_2d_req(app, 1, 480 + screen_ofx + (app.selCurPos * 280 - 280), 320 + screen_ofy + 80);
                                req_efe_idx++;

                                if (app.have_item_list[app.itemIdx] >= 150)
                                {
                                    cent2 = app.scr_hensu[1694 + (app.have_item_list[app.itemIdx] - 150)];
                                }
                                else
                                {
                                    cent2 = (short)((app.scr_hensu[1700 + app.have_item_list[app.itemIdx]] >> 8) & 255);
                                }

                                // Holds off input for 5 frames, so the confirming press does not
                                // act on the slot view.
                                app.joy_wait = 5;
                            }
                        }
                        else if (app.selAsk == 2)
                        {
                            app.mnuFlg &= ~(1 << 29);

                            app.selAsk = 0;
                            app.selOdr = 0;
                        }
                    }
                    else
                    {
                        // The soft key cancels any question or result without acting.
                        snd_req_sub(app, KEY_DIR_9, 1);
                        app.mnuFlg &= ~(1 << 29);
                    }
                }
                else if ((app.joyCnt & (1 << 7 | 1 << 6)) != 0 && app.selAsk == 1)
                {
                    snd_req_sub(app, KEY_DIR_8, 1);
                    if (app.selOpt == 4)
                    {
                        if ((app.joyCnt & 1 << 7) != 0)
                        {
                            app.selOdr--;
                            if (app.selOdr < 0)
                            {
                                app.selOdr += 3;
                            }
                        }
                        else
                        {
                            app.selOdr++;
                            if (app.selOdr >= 3)
                            {
                                app.selOdr = 0;
                            }
                        }
                    }
                    else
                    {
                        app.selOdr = ((app.selOdr + 1) & 1);
                    }
                }
            }
        }
    
        // Paged menus slide sideways a page at a time. menu_pos_add_x is the slide so far in pixels
        // and menu_pos_spd_x its direction: 1 moves the page right to bring in the previous one, -1
        // brings in the next. menu_flick_jump_idx holds the first index of a page set as a target
        // (-1 for the neighbour), menu_flick_jump_csr a cursor to land on there (-1: the caller's
        // default).
        void menu_flick_init(GameLib app)
        {
            app.menu_pos_add_x = 0;
            app.menu_pos_spd_x = 0;
            app.menu_flick_jump_idx = -1;
            app.menu_flick_jump_csr = -1;
            flick_start_x[0] = flick_start_y[0] = -1;
            flick_time[0] = 0;
        }

        // Reads a sideways flick over the screen for a paged menu whose current page starts at
        // index now and whose last page starts at last. Returns 0 when nothing happened, 1 while a
        // slide runs or a flick has started one toward a neighbour, 2 for a flick past the last
        // page and 3 for one before the first, which the caller turns into a jump to the other end.
        int menu_flick_chk(GameLib app, int now, int last)
        {
            int dir;
            if (app.menu_pos_spd_x != 0)
            {
                return 1;
            }
            dir = flick_chk(KEY_DIR_ANA_ALL, 0, 0, 0, 0, -screen_ofx, -screen_ofy, screen_width, screen_height);
            if (last <= 0 || (dir != 0 && dir != 2))
            {
                return 0;
            }
            snd_req_sub(app, KEY_DIR_8, 1);
            if (dir == 0)
            {
                // The finger moved right: the previous page.
                if (now <= 0)
                {
                    return 3;
                }
                app.menu_pos_spd_x = 1;
            }
            else
            {
                // The finger moved left: the next page, which wraps when already on the last page.
                if (now >= last)
                {
                    return 2;
                }
                app.menu_pos_spd_x = -1;
            }
            app.menu_pos_add_x = 0;
            return 1;
        }

        // Starts a slide to page page from the page holding index now, page_size indexes to a page.
        // mode 0 slides toward it; mode 1, a wrap from one end to the other asked for by a key or
        // flick, slides on in the asked direction, which is the opposite one.
        void menu_flick_set(GameLib app, int page, int now, int page_size, int mode)
        {
            // Returns without changing anything when the target is already the current page. For
            // example, with page_size 6, now 14 is page 2, and a target of page 0 slides right by
            // setting menu_pos_spd_x to 1.
            int now_page = now / page_size;
            if (page == now_page)
            {
                return;
            }
            app.menu_flick_jump_idx = page * page_size;
            app.menu_flick_jump_csr = -1;
            app.menu_pos_add_x = 0;
            // Mode 1 reverses the direction. A wrap from the last page to page 0 thus keeps
            // sliding left, like the flick that asked for it.
            app.menu_pos_spd_x = (page < now_page) ? 1 : -1;
            if (mode != 0)
            {
                app.menu_pos_spd_x = -app.menu_pos_spd_x;
            }
        }

        // Runs the slide, 120 pixels a frame. When the page has moved all 960 pixels, idx moves by
        // step (back for a slide to the right) and 1 is returned; the caller then takes
        // menu_flick_jump_idx instead if one is set. Otherwise 0.
        int menu_flick_ctrl(GameLib app, ref int idx, int step)
        {
            if (app.menu_pos_spd_x == 0)
            {
                return 0;
            }
            // The slide lasts 8 frames (8 × 120 = 960). Only then is idx moved by one step: spd -1
            // adds step, and spd 1 subtracts it.
            app.menu_pos_add_x += app.menu_pos_spd_x * 120;
            if (app.menu_pos_add_x > -960 && app.menu_pos_add_x < 960)
            {
                return 0;
            }
            idx -= app.menu_pos_spd_x * step;
            app.menu_pos_add_x = 0;
            app.menu_pos_spd_x = 0;
            return 1;
        }
}
