/*
 * Draws the magic kettle screen and its weapon-choice subscreen, handles backing out of them, and
 * provides battle helpers that run timed colour, alpha and movement requests one frame at a time.
 * menu_farm_draw reads the per-kettle save slots (usable flag at sys_save[130+n], level at
 * sys_save[137+n], cooldown at scr_hensu[3594+n]) and registers key ids for the buttons it draws.
 * The mnuFlg bit 0x20000000 marks an open question or result dialog; menu_farm_ret clears it
 * first, then steps genCnt back, and only then leaves the menu. Each battle *_req_set call claims
 * a free row in one of the 16-row tables, and the matching *_req_chk advances that row every frame
 * until it finishes and frees it.
 */
using UnityEngine;
using System;
using s32 = System.Int32;

public partial class gameSystem {
    void menu_farm_draw(GameLib app) {
        int	up, a, b, c, d, e, f;

        // Cumulative kettle prices by level. Buying a kettle at level n shows anKazu[n], and an
        // upgrade shows anKazu[n+1] - anKazu[n]; for example, level 1 to 2 costs 400 - 200 = 200.
        int[]	anKazu = { 0, 100, 200, 400 };
        // Attack bonus by row (0 quick, 1 full) and kettle level column 0..2. At level 1 the quick
        // run gives +3 and the full run gives +20.
        int[,]	anRes = { { 1, 3, 4 }, { 8, 20, 30 } };
        // Kettle names indexed by level 0..2. Index 3 is never read, because the level-2 branches
        // below show the max text instead.
        string[]	farm_nam = { "釜ＬＶ１", "釜ＬＶ２", "釜ＬＶ３" };

        // A genCnt of 0 means the three-kettle overview; any other value means the weapon list
        // opened from a kettle.
        if (app.genCnt == 0) {
            window_draw(app, 6, 8, 948, 104, 4, 1, 100);

            // A height of (3-1)*25+24 = 74 holds the two counter lines drawn at y 46 and 72.
            window_draw(app, 708, 32, 244, (3 - 1) * 25 + 24, 1, 3 - 1, 100);
            draw_ptn(app, 277, 752, 42);

            __setColor(app, 0xffffff);
            setShadowColor(app, 0);
            draw_kazu_str_sub(app, sint_get(app, app.kakin_hensu, 0), 1, 892, 46, 1, 8, 5);
            drawString_sub(app, "冷却材Ｚ", 752, 72, 8);
            // Item 591 is the coolant; its held count sits under the label drawn on the line
            // above.
            draw_kazu_str_sub(app, get_have_item_num(app, 591, 1), 1, 892, 72, 1, 8, 5);

            drawString_sub(app, "■　魔法釜　■", 480, 16, 9);

            drawString_sub(app, "武器に攻撃力を追加します。使用すると待機時間が発生しますが", 6, 44, 8);
            drawString_sub(app, "冷却材Ｚを消費すると時間経過を待たずに連続使用ができます。", 6, 30 + 46, 8);

            for (a = 0; a < 3; a++) {
                // Column x positions are 104, 384 and 664 for kettles 0, 1 and 2.
                f = 104 + a * 280;
                window_draw(app, f - 10, 120, 188, 120, 4, 6, 100);
                __setColor(app, 0xffffff);
                // The kettle's level picks the anRes column, so a level-1 kettle lists quick +3
                // and full +20.
                drawString_sub(app, "すばやく：＋" + get_str_large_num(app, anRes[0, app.sys_save[137 + a]], 1), f + 4 + 80, 130, 9);
                drawString_sub(app, "（冷却１時間）", f + 4 + 80, 154, 9);
                drawString_sub(app, "全力：＋" + get_str_large_num(app, anRes[1, app.sys_save[137 + a]], 1), f + 4 + 80, 178, 9);
                drawString_sub(app, "（冷却６時間）", f + 4 + 80, 202, 9);

                window_draw(app, f + 4, 406, 160, 60, 4, 6, 100);
                // The base picture is 330 + level; the branches below may draw pattern 333, 334 or
                // 335 over it.
                draw_ptn(app, 330 + app.sys_save[137 + a], f, 232);

                // A zero at sys_save[130+a] makes the kettle usable; any other value leads to the
                // purchase branch.
                if (app.sys_save[130 + a] == 0) {
                    // A non-zero scr_hensu[3594+a] means the kettle is cooling. The value minus
                    // one is handed to ueki_time_get, whose components 0, 1 and 2 are shown as
                    // hh:mm:ss.
                    if (app.scr_hensu[3594 + a] != 0) {
                        __setColor(app, 0xffff00);
                        drawString_sub(app, "冷却時間", f + 4 + 80, 412, 9);

                        s32 xh = (s32)ueki_time_get(app, a, app.scr_hensu[3594 + a] - 1, 0);
                        s32 xm = (s32)ueki_time_get(app, a, app.scr_hensu[3594 + a] - 1, 1);
                        s32 xs = (s32)ueki_time_get(app, a, app.scr_hensu[3594 + a] - 1, 2);
                        string str = string.Format("{0:D2}：{1:D2}：{2:D2}", xh, xm, xs);
                        drawString_sub(app, str, f + 4 + 80, 436, 9);

                        // If the countdown reads 00:00:00, the column ends here with no overlay
                        // and no buttons until the cooldown value is cleared elsewhere.
                        if (xm == 0 && xh == 0 && xs == 0) {
                            continue;
                        }

                        draw_ptn(app, 334, f, 232);

                        // While the forge effect plays on the selected kettle, a status line
                        // replaces both buttons so no new key is registered for it.
                        if (app.farm_efe_set != 0 && req_efe_idx != 0 && a == app.selCurPos) {
                            __setColor(app, 0xffff00);
                            setShadowColor(app, 0);

                            drawString_sub(app, "強化中・・・", f - 23 + 105, 563, 9);

                        } else {
                            // The coolant cost is the hours rounded up by any leftover minutes or
                            // seconds: 1:20:05 costs 2, 0:00:30 costs 1, and 3:00:00 costs 3.
                            s32 quantity = xh;
                            if (xm != 0 || xs != 0) {
                                quantity++;
                            }

                            str = "冷却材Ｚ" + get_str_large_num(app, quantity, 1) + "個";
                            for (b = 0; b < 2; b++) {
                                c = 100;
                                d = 0;
                                e = 0x10;

                                __setColor(app, 0xffffff);
                                setShadowColor(app, 0);

                                // The focused button (column selCurPos, row selPos) gets frame
                                // style 4, flag 0x4000 and yellow text, but only when sys_save[31]
                                // is set.
                                if (a == app.selCurPos && b == app.selPos && app.sys_save[31] != 0) {
                                    d = 4;
                                    e |= 0x4000;
                                    __setColor(app, 0xffff00);
                                }
                                // At the top level 2 the upgrade button is drawn at strength 50 in
                                // grey and shows the max text, which keeps level + 1 from indexing
                                // farm_nam.
                                if (b == 1 && app.sys_save[137 + a] == 2) {
                                    c = 50;
                                    __setColor(app, 0x949494);
                                }

                                // The rows sit at y 468 and 544, each 68 high, with a 76 step.
                                window_draw(app, f - 18, 468 + b * 76, 212, 68, e, d, c);

                                if (b == 0) {
                                    drawString_sub(app, "すぐに冷却！", f - 18 + 106, 468 + b * 76 + 7 - 2 + 4, 9);
                                    drawString_sub(app, str, f - 18 + 106, 468 + b * 76 + 7 + 31 - 10 + 4, 9);
                                } else {
                                    if (c != 100) {
                                        drawString_sub(app, "釜ＬＶは最大です", f - 18 + 106, 468 + b * 76 + 5 + 11 + 4, 9);
                                    } else {
                                        draw_ptn(app, 277, f - 18 + 66, 468 + b * 76 + 38 - 10);
                                        drawString_sub(app, farm_nam[app.sys_save[137 + a] + 1] + "にＵＰ", f - 18 + 106, 468 + b * 76 + 7 - 3 + 4, 9);
                                        draw_kazu_str_sub(app, anKazu[app.sys_save[137 + a] + 1] - anKazu[app.sys_save[137 + a]], 1, f - 18 + 134, 468 + b * 76 + 38 - 8 + 4, 1, 8, 5);
                                    }
                                }

                                // Keys are registered only when no dialog is open, no forge effect
                                // is running and no dialog is up. Top buttons get ids 14..16 and
                                // bottom buttons 17..19, computed as 14 + column + row*3.
                                if ((app.mnuFlg & 0x20000000) == 0 && app.farm_efe_set == 0 && app.dialogFlg == 0) {
                                    sys_key_req(14 + a + b * 3, f - 18, 468 + b * 76, 212, 68, 1, 2);
                                }
                            }
                        }

                    } else {
                        // While the effect runs, the selected ready kettle shows pattern 333 over
                        // its base picture.
                        if (app.farm_efe_set != 0 && a == app.selCurPos) {
                            draw_ptn(app, 333, f, 232);
                        }

                        __setColor(app, 0xffffff);
                        drawString_sub(app, "使用可能", f + 4 + 80, 422, 9);

                        // This is the same two-button layout as the cooling case, except the top
                        // button starts forging instead of cooling.
                        for (b = 0; b < 2; b++) {
                            c = 100;
                            d = 0;
                            e = 0x10;

                            __setColor(app, 0xffffff);
                            setShadowColor(app, 0);

                            if (a == app.selCurPos && b == app.selPos && app.sys_save[31] != 0) {
                                d = 4;
                                e |= 0x4000;
                                __setColor(app, 0xffff00);
                            }
                            if (b == 1 && app.sys_save[137 + a] == 2) {
                                c = 50;
                                __setColor(app, 0x949494);
                            }

                            window_draw(app, f - 18, 468 + b * 76, 212, 68, e, d, c);

                            setShadowColor(app, 0);
                            if (b == 0) {
                                drawString_sub(app, "武器を鍛える", f - 18 + 106, 468 + b * 76 + 20 - 2 + 2, 9);
                            } else {
                                if (c != 100) {
                                    drawString_sub(app, "釜ＬＶは最大です", f - 18 + 106, 468 + b * 76 + 7 + 15, 9);
                                } else {
                                    draw_ptn(app, 277, f - 18 + 66, 468 + b * 76 + 38 - 10);
                                    drawString_sub(app, farm_nam[app.sys_save[137 + a] + 1] + "にＵＰ", f - 18 + 106, 468 + b * 76 + 7 - 3 + 4, 9);
                                    draw_kazu_str_sub(app, anKazu[app.sys_save[137 + a] + 1] - anKazu[app.sys_save[137 + a]], 1, f - 18 + 134, 468 + b * 76 + 38 - 8 + 4, 1, 8, 5);
                                }
                            }

                            if ((app.mnuFlg & 0x20000000) == 0 && app.farm_efe_set == 0 && app.dialogFlg == 0) {
                                sys_key_req(14 + a + b * 3, f - 18, 468 + b * 76, 212, 68, 1, 2);
                            }
                        }
                    }

                } else {
                    // The locked kettle gets pattern 335 and a single purchase button in the top
                    // row position.
                    draw_ptn(app, 335, f, 232);

                    __setColor(app, 0xffffff);
                    drawString_sub(app, "使用不可", f + 4 + 80, 422, 9);

                    c = 100;
                    d = 0;
                    e = 0x10;

                    // Only the frame is highlighted here; the text keeps the white set further
                    // down.
                    if (a == app.selCurPos && app.sys_save[31] != 0) {
                        d = 4;
                        e |= 0x4000;
                    }

                    window_draw(app, f - 18, 468, 212, 68, e, d, c);

                    draw_ptn(app, 277, f - 18 + 66, 468 + 24 + 4);

                    __setColor(app, 0xffffff);
                    setShadowColor(app, 0);

                    // The purchase price is the level's cumulative anKazu entry itself, so level 0
                    // shows 0 and level 1 shows 100.
                    drawString_sub(app, farm_nam[app.sys_save[137 + a]] + "　購入", f - 18 + 106, 476, 9);
                    draw_kazu_str_sub(app, anKazu[app.sys_save[137 + a]], 1, f - 18 + 134, 468 + 24 + 10, 1, 8, 5);

                    if ((app.mnuFlg & 0x20000000) == 0 && app.farm_efe_set == 0 && app.dialogFlg == 0) {
                        // Purchase reuses id 14 + column, the same id as the top button of a
                        // usable kettle.
                        sys_key_req(14 + a, f - 18, 468, 212, 68, 1, 2);
                    }
                }
            }

            // An open dialog dims the whole screen at alpha 0x7f over the columns drawn above.
            if ((app.mnuFlg & 0x20000000) != 0) {
                fillRectRGB(0, 0, 960, 640, 0x7f000000, 0, 1);

                if (app.selAsk == 1) {
                    string[] wk = new string[2];
                    if (app.selOpt == 1) {
                        // The time is recomputed for the selected kettle, and the same round-up
                        // rule as the button text gives the count put into question row 53.
                        s32 xh = (s32)ueki_time_get(app, app.selCurPos, app.scr_hensu[3594 + app.selCurPos] - 1, 0);
                        s32 xm = (s32)ueki_time_get(app, app.selCurPos, app.scr_hensu[3594 + app.selCurPos] - 1, 1);
                        s32 xs = (s32)ueki_time_get(app, app.selCurPos, app.scr_hensu[3594 + app.selCurPos] - 1, 2);

                        int anRes1 = xh;
                        if (xm != 0 || xs != 0) {
                            anRes1++;
                        }

                        wk[0] = string.Format(menu_sel_str_tbl[53][0], anRes1);
                        wk[1] = menu_sel_str_tbl[53][1];

                        sel_window_draw(app, 8, 205, wk, menu_sel_ans_str_tbl[53], 2, app.selOdr, 21, 0);

                    } else if (app.selOpt == 2) {
                        // A usable kettle asks with row 63 and a locked one with row 54. Both show
                        // the one-step difference anKazu[level+1] - anKazu[level].
                        if (app.sys_save[130 + app.selCurPos] == 0) {
                            a = 63;
                        } else {
                            a = 54;
                        }

                        wk[0] = string.Format(menu_sel_str_tbl[a][0], get_str_large_num(app, anKazu[app.sys_save[137 + app.selCurPos] + 1] - anKazu[app.sys_save[137 + app.selCurPos]], 1));
                        wk[1] = menu_sel_str_tbl[a][1];

                        sel_window_draw(app, 8, 205, wk, menu_sel_ans_str_tbl[a], 2, app.selOdr, 21, 0);
                    }

                } else if (app.selAsk == 2) {
                    window_draw(app, 8, 205, 944, 230, 1, 5, 100);
                    __setColor(app, 0xffffff);
                    setShadowColor(app, 0);
                    
                    if (app.selOpt == 1) {
                        drawString_sub(app, "冷却材Ｚで急速冷却した！", 480, 307, 9);
                    } else if (app.selOpt == 2) {
                        // The result text depends on whether the kettle's level equals its column
                        // index.
                        if (app.sys_save[137 + app.selCurPos] == app.selCurPos) {
                            drawString_sub(app, "魔法釜を購入しました！", 480, 307, 9);
                        } else {
                            drawString_sub(app, "魔法釜をＵＰしました！", 480, 307, 9);
                        }
                    }
                    // The prompt icon bobs 0..4 pixels, moving one step every 4 sysTim ticks.
                    draw_ptn(app, 214, 902, 355 + ((app.sysTim >> 2) % 5));

                    // A rectangle offset by the negative screen origin and sized to the screen
                    // makes any touch hit id 23.
                    sys_key_req(23, -screen_ofx, -screen_ofy, screen_width, screen_height, 1, 2);
                }

                // This is the same bit as the dialog flag, set in clrDrw whenever a dialog was
                // drawn this frame.
                app.clrDrw |= 0x20000000;
            }

            draw_2d_req_draw_sub(app, 3);

        } else {
            // The weapon-choice subscreen: a description header, a page bar, and either the list
            // or the forge-mode dialog.
            window_draw(app, 6, 8, 948, 74, 4, 1, 100);

            // With an empty list, no description is read, so itemIdx is never used as an index.
            if (app.have_item_list_max != 0) {
                __setColor(app, 0xffffff);
                setShadowColor(app, 0);

                // Item ids of 150 and above take their description row from scr_hensu[514 + id -
                // 150]; lower ids take the low byte of scr_hensu[1700 + id] plus 100.
                if (app.have_item_list[app.itemIdx] >= 150) {
                    up = app.scr_hensu[514 + (app.have_item_list[app.itemIdx] - 150)];
                } else {
                    up =  (app.scr_hensu[1700 + app.have_item_list[app.itemIdx]] & 0xff) + 100;
                }

                for (a = 0; a < 2; a++) {
                    // Each description row has two lines, at entries up*2 and up*2 + 1; row 100
                    // reads entries 200 and 201.
                    drawString_sub(app, get_quest_setumei_chg(app, item_setumei_tbl[(up << 1) + a]), 480, 16 + a * 30, 9);
                }
            }

            if (app.menu_flick_jump_idx >= 0) {
                // The page count is the list size rounded up to pages of 6, so 13 items give
                // (13+5)/6 = 3. A pending flick jump index wins over itemIdxSta as the current
                // page.
                page_window_draw(app, 480, 119, 28, 36, (app.have_item_list_max + 6 - 1) / 6, app.menu_flick_jump_idx / 6, 0, 960);
            } else {
                page_window_draw(app, 480, 119, 28, 36, (app.have_item_list_max + 6 - 1) / 6, app.itemIdxSta / 6, app.menu_pos_add_x, 960);
            }

            if ((app.mnuFlg & 0x20000000) != 0) {
                // The list is drawn first so that the dim and the dialog cover it.
                item_list_draw2(app, 39, 186, 430, 102, 451, 111, app.have_item_list, item_nam_tbl, app.itemIdxSta, 6, app.have_item_list_max, 2, app.itemIdx, 2, 21, 0, -1);

                fillRectRGB(0, 0, 960, 640, 0x7f000000, 0, 1);

                window_draw(app, 8, 205, 944, 230, 1, 5, 100);

                // Cooling time captions for buttons 1 and 2; button 0 has none.
                string[] anStr = { "（冷却１時間）", "（冷却６時間）" };

                setShadowColor(app, 0);
                __setColor(app, 0xffffff);

                drawString_sub(app, menu_sel_str_tbl[52][0], 480, 227, 9);

                drawString_sub(app, "すばやく加工", 310, 259, 8);
                drawString_sub(app, "全力加工", 310, 291, 8);

                // The dialog lists the selected kettle's quick and full bonuses from the same
                // anRes columns as the overview.
                drawString_sub(app, "：ＡＴＫ付加＋" + get_str_large_num(app, anRes[0, app.sys_save[137 + app.selCurPos]], 1), 480, 259, 8);
                drawString_sub(app, "：ＡＴＫ付加＋" + get_str_large_num(app, anRes[1, app.sys_save[137 + app.selCurPos]], 1), 480, 291, 8);

                // Three buttons; the highlight follows selOdr instead of selPos.
                for (a = 0; a < 3; a++) {
                    __setColor(app, 0xffffff);
                    d = 0;
                    e = 0x10;
                    c = 100;
                    if (a == app.selOdr && app.sys_save[31] != 0) {
                        d = 4;
                        e |= 0x4000;
                        __setColor(app, 0xffff00);
                    }

                    // Button x is 8 plus row 2 of sel_btn_pos_tbl: the offset, plus the button
                    // index times the spacing, with the table's width.
                    window_draw(app, 8 + sel_btn_pos_tbl[2, 0] + a * sel_btn_pos_tbl[2, 2], 328, sel_btn_pos_tbl[2, 1], 90, e, d, c);

                    // Button 0 has one centred line at y 358, while buttons 1 and 2 stack their
                    // label and cooling caption at y 342 and 373.
                    if (a == 0) {
                        drawString_sub(app, menu_sel_ans_str_tbl[52][a], 8 + sel_btn_pos_tbl[2, 0] + a * sel_btn_pos_tbl[2, 2] + (sel_btn_pos_tbl[2, 1] >> 1), 358, 9);
                    } else {
                        drawString_sub(app, menu_sel_ans_str_tbl[52][a], 8 + sel_btn_pos_tbl[2, 0] + a * sel_btn_pos_tbl[2, 2] + (sel_btn_pos_tbl[2, 1] >> 1), 342, 9);
                        drawString_sub(app, anStr[a - 1], 8 + sel_btn_pos_tbl[2, 0] + a * sel_btn_pos_tbl[2, 2] + (sel_btn_pos_tbl[2, 1] >> 1), 373, 9);
                    }

                    e = 0;
                    // The three buttons register ids 21, 22 and 23.
                    sys_key_req(21 + a, 8 + sel_btn_pos_tbl[2, 0] + a * sel_btn_pos_tbl[2, 2], 328, sel_btn_pos_tbl[2, 1], 90, 1, 2);
                }

                app.clrDrw |= 0x20000000;
            } else {
                // Without a dialog, a full-screen drag area is set before the list so the list can
                // be flicked.
                drag_area_set(0, -screen_ofx, -screen_ofy, screen_width, screen_height, 0, 0, 0, 0, 0, 0, 0, 0);
                // This call passes 0 and 14 where the dialog-time call above passes 2 and -1.
                item_list_draw2(app, 39, 186, 430, 102, 451, 111, app.have_item_list, item_nam_tbl, app.itemIdxSta, 6, app.have_item_list_max, 2, app.itemIdx, 0, 21, 0, 14);

                if (app.have_item_list_max > 6) {    // 上下にスライドブロック追加
                    // The arrows move outward 0..3 pixels, one step every 4 ticks. They appear
                    // only when more than one page exists.
                    draw_ptn_sub2(app, 254, 10 - (app.sysTim >> 2) % 4, 233, 40 + 60, 40 + 60, 0, 70, 100, 0, 0, 0, 0, 0, 0);
                    // Ids 12 and 13 are the values of KEY_DIR_SC_UP and KEY_DIR_SC_DN.
                    sys_key_req(12, 10, 240 - 5, 50, 25 + 35, 1, 2);

                    draw_ptn_sub2(app, 255, 900 + (app.sysTim >> 2) % 4, 233, 40 + 60, 40 + 60, 0, 70, 100, 0, 0, 0, 0, 0, 0);
                    sys_key_req(13, 896 - 1, 240 - 5, 50, 25 + 35, 1, 2);
                }
            }
        }
    }

    /// <summary>
    /// Handles backing out in layers: an open dialog closes first, then genCnt drops one level. At
    /// genCnt 0 the soft keys and the MENU title are restored, the selection is set up again, the
    /// menu and image 45 are released, a resource unload is requested, and garbage is collected
    /// twice around the finaliser wait. syuukaku_time_err_chk runs on every path.
    /// </summary>
    void menu_farm_ret(GameLib app) {
        if ((app.mnuFlg & 0x20000000) != 0) {
            // Closing the dialog leaves genCnt as it is, so one back press never both closes a
            // dialog and changes level.
            app.mnuFlg &= ~0x20000000;
        } else {
            if (app.genCnt != 0) {
                app.genCnt--;
            } else {
                app.sftKeyChg = 3;
                app.sftKeyChg2 = 0;
                app.sub_cock_draw_cancel_flg = 0;
                app.genCnt = 0;
                app.menu_title = "MENU";
                sel_ctrl_sub_init(app, 2, app.selMnu, 12, 6, 1);

                kill_menu();

                image_delete(app, 45);
                GSYS.res_unload_req_flg = 1;

                // The second Collect reclaims objects whose finalisers ran during
                // WaitForPendingFinalizers.
                System.GC.Collect();
                System.GC.WaitForPendingFinalizers();
                System.GC.Collect();
            }
        }

        syuukaku_time_err_chk(app);
    }

    /// <summary>
    /// Returns 1 when scr_hensu[3593] is set and at least one kettle is both usable and not
    /// cooling; otherwise 0, including when scr_hensu[3593] is 0.
    /// </summary>
    int farm_syuukaku_chk(GameLib app) {
        int ret = 0;
        if (app.scr_hensu[3593] != 0) {
            for (int a = 0; a < 3; a++) {
                if (app.sys_save[130 + a] == 0 && app.scr_hensu[3594 + a] == 0) {
                    ret = 1;
                    break;
                }
            }
        }
        
        return ret;
    }

    /// <summary>
    /// Camera position, rotation and field of view set from btl_cam_dat rows; btl_chr_trans_req_chk
    /// moves _cam and field_of_view for target 22.
    /// </summary>
    public Vector3 _cam;
    public Quaternion _rot;
    public float field_of_view;
    /// <summary>
    /// While non-zero together with farm_efe_set, the selected cooling kettle shows its busy text
    /// instead of buttons.
    /// </summary>
    public int req_efe_idx;
    /// <summary>
    /// Used as the size of full-screen key and drag rectangles whose origin is (-screen_ofx,
    /// -screen_ofy).
    /// </summary>
    int screen_width, screen_height;
    int screen_ofx;
    float [,] btl_cam_dat = { {0f, 5f, -10f, 20f, 0f, 0f, 45f}, {0f, 5f, -10f, 20f, 0f, 0f, 45f}, {0f, 5f, -10f, 20f, 0f, 0f, 45f}, {0f, 5f, -10f, 20f, 0f, 0f, 45f}, {0f, 5f, -10f, 20f, 0f, 0f, 45f}, {0f, 5f, -10f, 20f, 0f, 0f, 45f}, {0f, 5f, -10f, 20f, 0f, 0f, 45f}, {0f, 5f, -10f, 20f, 0f, 0f, 45f}, {0f, 5f, -10f, 20f, 0f, 0f, 45f}, {0f, 5f, -10f, 20f, 0f, 0f, 45f}, {0f, 5f, -10f, 20f, 0f, 0f, 45f}, {0f, 5f, -10f, 20f, 0f, 0f, 45f} };	// placeholder: cameras 0-11 (dam_draw reads 11) all the same; x, y, z, rotation x, y, z, field of view
    // Placeholder layout {x offset, width, spacing} of button rows inside the 944-wide window (row = button count - 1; +5 for party portraits); the real rows are unknown.
    short [,] sel_btn_pos_tbl = { { 142, 300, 360 }, { 142, 300, 360 }, { 142, 300, 360 }, { 142, 300, 360 }, { 142, 300, 360 }, { 372, 200, 0 } };

    /// <summary>
    /// Shorthand for set_3d_camera_sub with a zero offset vector.
    /// </summary>
    private void set_3d_camera(GameLib app, int type, int mode, int time, int wait) {
        set_3d_camera_sub(app, type, mode, time, wait, Vector3.zero);
    }

    private void set_3d_camera_sub(GameLib app, int type, int mode, int time, int wait, Vector3 ofs_tvec) {
        // Only a type change reloads the row, so repeated calls with the current type keep any
        // _cam or field_of_view changes made by a running camera request.
        if (app.btl_gcam_type != type) {
            int up;
            int a = 0, b = 0;
            float c = 0f, d = 0f, e = 0f, f = 0f;
            // Columns 0..2 give the position, 3..5 the Euler angles in degrees, and 6 the field of
            // view; c, d and e stay 0.
            _cam = new Vector3(btl_cam_dat[type, 0] + c, btl_cam_dat[type, 1] + d, btl_cam_dat[type, 2] + e);
            _rot = Quaternion.Euler(btl_cam_dat[type, 3], btl_cam_dat[type, 4], btl_cam_dat[type, 5]);
            field_of_view = btl_cam_dat[type, 6];
            app.btl_gcam_type = type;
        }
    }

    /// <summary>
    /// area_emy_idx_tbl is a 3-by-3 grid, indexed row*3 + column, of enemy indices with -1 meaning
    /// empty. Callers pass area numbers starting at 5.
    /// </summary>
    private void area_emy_idx_set(GameLib app, int area, int idx, int size) {
        area -= 5;  // アリエス MOD:4010 とかで最大8までしか指定されていない、場所の指定の仕方が間違えている
        // An area below 5 or an idx of 9 or more logs the error and falls back to the first empty
        // cell. With no empty cell the request is dropped.
        if (area < 0 || idx >= 9) {
            Debug.LogError("area_emy_idx_set error area=" + (area + 5));
            int a;
            for (a = 0; a < 9; a++) {
                if (app.area_emy_idx_tbl[a] == -1) {
                    area = a;
                    break;
                }
            }
            if (a >= 9) {
                return; // アリエス MOD:4010 とかで最大8までしか指定されていない
            }
        }
        // Size 4 fills the cell and the one below it (+3, next row); size 3 fills the cell and the
        // one to its left; size 2 fills all nine cells; any other size fills one cell.
        if (size == 4) {
            app.area_emy_idx_tbl[area] = (sbyte)idx;
            app.area_emy_idx_tbl[area + 3] = (sbyte)idx;
        } else if (size == 2) {
            for (s32 i = 0; i < 9; i++)
                app.area_emy_idx_tbl[i] = (sbyte)idx;
        } else if (size == 3) {
            app.area_emy_idx_tbl[area] = (sbyte)idx;
            app.area_emy_idx_tbl[area - 1] = (sbyte)idx;
        } else {
            app.area_emy_idx_tbl[area] = (sbyte)idx;
        }
    }

    /// <summary>
    /// Returns 1 if a placement for the given size fits, judged by area_chr_chk returning 0 at area
    /// 5 + cell; otherwise 0.
    /// </summary>
    private int area_free_chk(GameLib app, int size, int cnt) {
        int ret = 0;            // 空き無し
        int a = 0, max = 9;

        // Sizes 4 and 2 only scan the first two rows, cells 0..5.
        if (size == 4 || size == 2) {
            max = 6;
        }

        for (a = 0; a < max; a++) {
            // Column 2 (cells 2, 5, 8) is never tried as a starting cell.
            if (a % 3 == 2) {
                continue;
            }
            
            // Size 4 only starts in row 0, and the cell below must be free too; cell 1 checks
            // areas 6 and 9.
            if (size == 4) {
                if (a / 3 == 0	// 横4マスキャラ
                    && area_chr_chk(app, 5 + a, 1) == 0 && area_chr_chk(app, 5 + a + 3, 1) == 0) {
                        break;
                }
            } else if (size == 3) {	// 横3マスキャラ
                // Size 3 only starts in column 1 (cells 1, 4, 7) and also needs the cell to its
                // left, so cell 4 checks areas 9 and 8.
                if (a % 3 == 1 && area_chr_chk(app, 5 + a, 1) == 0 && area_chr_chk(app, 5 + a - 1, 1) == 0) {
                    break;
                }
            } else if (size == 1) {	// 前列
                // Size 1 skips cell 7, leaving cells 0, 1, 3, 4 and 6.
                if (a != 7 && area_chr_chk(app, 5 + a, 1) == 0) {
                    break;
                }
            } else {
                if (area_chr_chk(app, 5 + a, 1) == 0) {
                    break;
                }
            }
        }
        // The loop reaches max only when no candidate broke out early.
        if (a != max) {
            ret = 1;
        }

        return ret;
    }

    /// <summary>
    /// Clears every grid cell holding idx; an idx of -1 empties the whole grid.
    /// </summary>
    private void area_data_del(GameLib app, int idx) {
        int a;

        for (a = 0; a < 9; a++) {
            if (app.area_emy_idx_tbl[a] == idx || idx == -1) {
                app.area_emy_idx_tbl[a] = -1;
            }
        }
    }

    /// <summary>
    /// Queues a colour fade in the first free row (column 0 is -1). Columns hold target, rgb
    /// 0..255, frames, delay and elapsed. With all 16 rows busy the request is dropped.
    /// </summary>
    private void btl_chr_color_req_set(GameLib app, int idx, int r, int g, int b, int time, int wait) {
        int a;

        for (a = 0; a < 16; a++) {
            if (app.btl_chr_color_req[a, 0] == -1) {
                app.btl_chr_color_req[a, 0] = (short)idx;
                app.btl_chr_color_req[a, 1] = (short)r;
                app.btl_chr_color_req[a, 2] = (short)g;
                app.btl_chr_color_req[a, 3] = (short)b;
                app.btl_chr_color_req[a, 4] = (short)time;
                app.btl_chr_color_req[a, 5] = (short)wait;
                app.btl_chr_color_req[a, 6] = 0;
                break;
            }
        }
    }

    /// <summary>
    /// Run once per frame: the delay counts down first, then the elapsed count advances until it
    /// reaches the frame count.
    /// </summary>
    private void btl_chr_color_req_chk(GameLib app) {
        int a;

        for (a = 0; a < 16; a++) {
            if (app.btl_chr_color_req[a, 0] != -1) {
                if (app.btl_chr_color_req[a, 5] == 0) {
                    int up, uv;
                    Color c1, c2, c3;
                    int idx = app.btl_chr_color_req[a, 0];
                    // The step per frame is 1/time. For time 10, elapsed 5 gives ratio 0.5.
                    float r = 1f / app.btl_chr_color_req[a, 4];

                    float ratio = r * app.btl_chr_color_req[a, 6];

                    // The start colour is the stored btl_chr_col, which is only overwritten on the
                    // last frame, so the fade is linear from a fixed start.
                    c1 = new Color(app.btl_chr_col[idx, 0], app.btl_chr_col[idx, 1], app.btl_chr_col[idx, 2], app.btl_chr_alpha[idx] / 100f);
                    c2 = new Color(app.btl_chr_color_req[a, 1] / 255f, app.btl_chr_color_req[a, 2] / 255f, app.btl_chr_color_req[a, 3] / 255f, app.btl_chr_alpha[idx] / 100f);

                    c3 = Color.Lerp(c1, c2, ratio);

                    // On the final frame Color.Lerp already returns the target, since ratio is 1.
                    // The target is stored for in-range characters and the row is freed.
                    if (app.btl_chr_color_req[a, 6] >= app.btl_chr_color_req[a, 4]) {
                        if (idx < app.btl_chr_max) {
                            app.btl_chr_col[idx, 0] = c2.r;
                            app.btl_chr_col[idx, 1] = c2.g;
                            app.btl_chr_col[idx, 2] = c2.b;
                        }
                        app.btl_chr_color_req[a, 0] = -1;
                        app.btl_chr_color_req[a, 1] = -1;
                        app.btl_chr_color_req[a, 2] = -1;
                        app.btl_chr_color_req[a, 3] = -1;
                        app.btl_chr_color_req[a, 4] = -1;
                        app.btl_chr_color_req[a, 5] = -1;
                        app.btl_chr_color_req[a, 6] = 0;
                    } else {
                        app.btl_chr_color_req[a, 6]++;
                    }

                    // The blended colour is applied every active frame, using the character's
                    // stored alpha as a 0..1 value.
                    g3d_col_set_chr(app, idx, c3.r, c3.g, c3.b, app.btl_chr_alpha[idx] / 100f, 0);
                } else {
                    app.btl_chr_color_req[a, 5]--;
                }
            }
        }
    }

    /// <summary>
    /// Queues an alpha fade in percent: target, frames, delay, elapsed, same slot rules and 16-row
    /// limit as the colour queue.
    /// </summary>
    private void btl_chr_alpha_req_set(GameLib app, int idx, int alpha, int time, int wait) {
        int a;

        for (a = 0; a < 16; a++) {
            if (app.btl_chr_alpha_req[a, 0] == -1) {
                app.btl_chr_alpha_req[a, 0] = (short)idx;
                app.btl_chr_alpha_req[a, 1] = (short)alpha;
                app.btl_chr_alpha_req[a, 2] = (short)time;
                app.btl_chr_alpha_req[a, 3] = (short)wait;
                app.btl_chr_alpha_req[a, 4] = 0;
                break;
            }
        }
    }

    private void btl_chr_alpha_req_chk(GameLib app) {
        int a;

        for (a = 0; a < 16; a++) {
            if (app.btl_chr_alpha_req[a, 0] != -1) {
                if (app.btl_chr_alpha_req[a, 3] == 0) {
                    int b;
                    int idx = app.btl_chr_alpha_req[a, 0];
                    float f;

                    if (idx < app.btl_chr_max) {
                        // Integer maths truncates: going from 100 to 0 over 4 frames, elapsed 1
                        // gives b = -100*1/4 = -25 and alpha 0.75.
                        b = (app.btl_chr_alpha_req[a, 1] - app.btl_chr_alpha[idx]) * app.btl_chr_alpha_req[a, 4] / app.btl_chr_alpha_req[a, 2];
                        f = (app.btl_chr_alpha[idx] + b) / (float)(100);
                    } else {
                        // Indices at or above btl_chr_max have no stored alpha, so the fade starts
                        // from 100.
                        b = (app.btl_chr_alpha_req[a, 1] - 100) * app.btl_chr_alpha_req[a, 4] / app.btl_chr_alpha_req[a, 2];
                        f = (100 + b) / (float)(100);
                    }

                    // The last frame uses the exact target, avoiding truncation, and records it
                    // for in-range characters.
                    if (app.btl_chr_alpha_req[a, 4] >= app.btl_chr_alpha_req[a, 2]) {
                        f = app.btl_chr_alpha_req[a, 1] / (float)(100);
                        if (idx < app.btl_chr_max) {
                            app.btl_chr_alpha[idx] = app.btl_chr_alpha_req[a, 1];
                        }
                        app.btl_chr_alpha_req[a, 0] = -1;
                        app.btl_chr_alpha_req[a, 1] = -1;
                        app.btl_chr_alpha_req[a, 2] = -1;
                        app.btl_chr_alpha_req[a, 3] = -1;
                        app.btl_chr_alpha_req[a, 4] = 0;
                    } else {
                        app.btl_chr_alpha_req[a, 4]++;
                    }

                    g3d_col_set_chr(app, idx, app.btl_chr_col[idx, 0], app.btl_chr_col[idx, 1], app.btl_chr_col[idx, 2], f, 0);
                } else {
                    app.btl_chr_alpha_req[a, 3]--;
                }
            }
        }
    }

    /// <summary>
    /// Queues a move of character idx, or of the camera for idx 22, toward vec. The target fov is
    /// kept as fov*100 in a short; the start position is captured on the first active frame.
    /// </summary>
    private void btl_chr_trans_req_set(GameLib app, int idx, Vector3 vec, float fov, int time, int wait) {
        int a;

        for (a = 0; a < 16; a++) {
            if (app.btl_chr_trans_req[a, 0] == -1) {
                app.btl_chr_trans_req[a, 0] = (short)idx;
                app.btl_chr_trans_req[a, 1] = (short)time;
                app.btl_chr_trans_req[a, 2] = (short)wait;
                app.btl_chr_trans_req[a, 4] = (short)(fov * 100);
                app.btl_chr_trans_reqf[a, 0] = vec;
                app.btl_chr_trans_reqf[a, 1].x = 0;
                app.btl_chr_trans_reqf[a, 1].y = 0;
                app.btl_chr_trans_reqf[a, 1].z = 0;
                app.btl_chr_trans_req[a, 3] = 0;
                app.chr_move_flg = true;
                break;
            }
        }
    }

    /// <summary>
    /// Runs active move rows once per frame. It sets chr_move_flg while any row is active and eases
    /// each target from its captured start toward the goal.
    /// </summary>
    private void btl_chr_trans_req_chk(GameLib app) {
        float f;
        int a, b, up, objno = 0;
        Vector3 v3 = new Vector3(0, 0, 0);

        for (a = 0; a < 16; a++) {
            if (app.btl_chr_trans_req[a, 0] != -1) {
                app.chr_move_flg = true;
                if (app.btl_chr_trans_req[a, 2] == 0) {
                    int idx = app.btl_chr_trans_req[a, 0];
                    float rate, rr;

                    // For the camera the start is kp_cam, and the per-frame fov step is (target -
                    // current)*100 / frames, stored truncated to a short.
                    if (idx == 22) {
                        if (app.btl_chr_trans_req[a, 3] == 0) {
                            app.btl_chr_trans_reqf[a, 1] = app.kp_cam;
                            app.btl_chr_trans_req[a, 5] = (short)(((app.btl_chr_trans_req[a, 4]) - (field_of_view * 100)) / app.btl_chr_trans_req[a, 1]);
                        }
                    } else {
                        // Player indices map through scr_hensu[269 + idx]; others map to object 9
                        // onward, counted from btl_ply_max.
                        if (idx < app.btl_ply_max) {	// idx キャラの番号
                            objno = 0 + app.scr_hensu[269 + idx];
                        } else {
                            objno = 9 + idx - app.btl_ply_max;
                        }
                        if (app.btl_chr_trans_req[a, 3] == 0) {
                            if (GSYS.cobj_data_obj[objno] != null) {
                                app.btl_chr_trans_reqf[a, 1] = GSYS.cobj_data_obj[objno].transform.position;
                            }
                        }
                    }

                    rate = 1f / app.btl_chr_trans_req[a, 1];
                    rr = 0;
                    // rr sums steps of 1.5/T - b/T^2, which shrink each frame. For T = 4 the steps
                    // are .375, .3125, .25 and .1875, giving .375, .6875, .9375 and then 1.125 in
                    // total.
                    for (b = 0; b < app.btl_chr_trans_req[a, 3]; b++) {
                        rr += rate * 1.5f - rate * b / app.btl_chr_trans_req[a, 1];
                    }

                    // Vector3.Lerp clamps rr to 1, and the final frame below replaces v3 with the
                    // target anyway.
                    v3 = Vector3.Lerp(app.btl_chr_trans_reqf[a, 1], app.btl_chr_trans_reqf[a, 0], rr);

                    // The fov step is added on every active frame, including the last; the exact
                    // target then overwrites it.
                    if (idx == 22 && app.btl_chr_trans_req[a, 5] != 0) {
                        f = app.btl_chr_trans_req[a, 5] / (float)(100);
                        field_of_view += f;
                    }

                    // Freeing sets column 0 to -1. The set call rewrites columns 1 to 4, and
                    // column 5 is recomputed on the camera's first frame.
                    if (app.btl_chr_trans_req[a, 3] >= app.btl_chr_trans_req[a, 1]) {
                        v3 = app.btl_chr_trans_reqf[a, 0];
                        if (idx == 22) {
                            field_of_view = app.btl_chr_trans_req[a, 4] / (float)(100);
                        }
                        app.btl_chr_trans_req[a, 0] = -1;
                        app.btl_chr_trans_req[a, 1] = -1;
                        app.btl_chr_trans_req[a, 2] = -1;
                        app.btl_chr_trans_req[a, 3] = -1;
                        app.btl_chr_trans_reqf[a, 0].x = 0;
                        app.btl_chr_trans_reqf[a, 0].y = 0;
                        app.btl_chr_trans_reqf[a, 0].z = 0;
                        app.btl_chr_trans_reqf[a, 1].x = 0;
                        app.btl_chr_trans_reqf[a, 1].y = 0;
                        app.btl_chr_trans_reqf[a, 1].z = 0;
                    } else {
                        app.btl_chr_trans_req[a, 3]++;
                    }

                    // Camera moves write _cam; character moves write the object's world position,
                    // if that object exists.
                    if (idx == 22) {
                        _cam = v3;
                    } else {
                        if (GSYS.cobj_data_obj[objno] != null) {
                            GSYS.cobj_data_obj[objno].transform.position = v3;
                        }
                    }
                } else {
                    app.btl_chr_trans_req[a, 2]--;
                }
            }
        }
    }

    /// <summary>
    /// Key ids for sys_key_req. Ids 21 to 23 match the forge dialog buttons and the full-screen
    /// dismiss id drawn above.
    /// </summary>
    public const int KEY_DIR_SC_UP = 12;
    public const int KEY_DIR_SC_DN = 13;
    public const int KEY_DIR_1 = 15;
    public const int KEY_DIR_2 = 16;
    public const int KEY_DIR_4 = 18;
    public const int KEY_DIR_5 = 19;
    public const int KEY_DIR_6 = 20;
    public const int KEY_DIR_7 = 21;
    public const int KEY_DIR_8 = 22;
    public const int KEY_DIR_9 = 23;
    public const int KEY_DIR_17 = 31;
    public const int KEY_DIR_18 = 32;
    public const int KEY_DIR_20 = 34;
    public const int KEY_DIR_22 = 36;
    public const int KEY_DIR_24 = 38;
    public const int KEY_DIR_25 = 39;
    public const int KEY_DIR_28 = 42;
    public const int KEY_DIR_30 = 44;
    public const int KEY_DIR_31 = 45;
    public const int KEY_DIR_MENU = 46;
    public const int KEY_DIR_ANA_ALL = 50;
    public const int KEY_DIR_ANA_ALL3 = 52;
    public const int KEY_DIR_ANA_ALL4 = 53;
    public const int KEY_SENSOR_INIT = 54;

    static string[] item_nam_tbl = System.Linq.Enumerable.ToArray(System.Linq.Enumerable.Select(System.Linq.Enumerable.Range(0, 600), i => i == 1 ? "回復薬" : i == 100 ? "剣" : i == 101 ? "鋼の剣" : "")), item_setumei_tbl = System.Linq.Enumerable.ToArray(System.Linq.Enumerable.Select(System.Linq.Enumerable.Range(0, 1200), i => i == 2 ? "ＨＰを５０回復する。" : i == 200 ? "ふつうの剣。" : i == 202 ? "剣から錬成した剣。" : ""));	// placeholder: names and two description lines of items 0-599, only the map script's items 1 and 100 and the weapon 101 forged from 100 named
    string[][] menu_sel_str_tbl = System.Linq.Enumerable.ToArray(System.Linq.Enumerable.Select(System.Linq.Enumerable.Range(0, 66), i => i == 4 ? new string[] { "タイトルに戻りますか？" } : i == 8 ? new string[] { "音量を初期値に戻しますか？" } : i == 9 ? new string[] { "設定を初期値に戻しますか？" } : i == 13 ? new string[] { "装備を最強にしますか？" } : i == 14 ? new string[] { "全員の装備を最強にしますか？" } : i == 10 ? new string[] { "だれに使いますか？" } : i == 18 ? new string[] { "購入しますか？" } : i == 19 ? new string[] { "売却しますか？" } : i == 20 ? new string[] { "交換しますか？" } : i == 31 ? new string[] { "この名前でよろしいですか？" } : i == 32 ? new string[] { "名前の入力をやめますか？" } : i == 33 || i == 34 || i == 49 ? new string[] { "だれの装備にしますか？" } : i == 51 ? new string[] { "よろしいですか？" } : i == 58 ? new string[] { "次の戦いに進みますか？" } : i == 59 ? new string[] { "防具を選んでください。" } : i == 64 ? new string[] { "錬成しますか？" } : i == 65 ? new string[] { "転生しますか？" } : null)), menu_sel_ans_str_tbl = System.Linq.Enumerable.ToArray(System.Linq.Enumerable.Select(System.Linq.Enumerable.Range(0, 66), i => i == 4 || i == 7 || i == 8 || i == 9 || i == 13 || i == 14 || i == 18 || i == 19 || i == 20 || i == 31 || i == 32 || i == 51 || i == 58 || i == 64 || i == 65 ? new string[] { "いいえ", "はい" } : i == 10 || i == 33 || i == 34 || i == 49 || i == 59 ? new string[] { "%P" } : i == 21 ? new string[] { "陣形", "作戦" } : null));	// most rows unknown; 4: System's return to title, 13, 14: Equipment's best gear for the member and for all, no and yes; 21: the formation and tactics buttons; 7: the save/load question's buttons, no (0, left) and yes; 8, 9: Options' back-to-defaults questions (the volumes row, and any other reset row), no and yes; 31, 32: the name screen's confirm and leave questions, 51: the field menu's slot 4 question, 64, 65: the custom menu's forge and rebirth questions, 18, 19, 20: the shop's buy, sell and exchange questions, no and yes; the party member choice of 10 the field item's target and 33, 59, 34, 49 the custom menu's groups (placeholder questions)
}
