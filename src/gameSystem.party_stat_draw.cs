public partial class gameSystem
{
	/// <summary>
	/// soubi_list_set and soubi_list_set_sub read this through soubi_type_tbl, so equipment mode 0
	/// tests item_dat_tbl[t][0] against 1 and mode 1 against 2.
	/// </summary>
	private int[]	item_type_tbl						= {1, 2};	// placeholder: the item_dat_tbl[..][0] mask of each type is unknown (rows 0 and 1 for the weapon and armour slots)
	private int[]	soubi_type_tbl						= {0, 1};	// placeholder: the item type of each equipment slot is unknown (rows 0 and 1, the weapon and armour slots)
	/// <summary>
	/// Parallel to stat_darw_list: entry i is the icon drawn when bit stat_darw_list[i] is set, so
	/// both arrays must keep the same length because the drawing loops run over
	/// stat_darw_list.Length and index this table with the same i.
	/// </summary>
	private int[]	stat_darw_icon_tbl					= {110, 111, 112};	// placeholder: the icons of the ailments below are unknown (taken beside the status icons 113-116)
	/// <summary>
	/// Bits tested against the low 16 bits of a status word, in icon order; with stat_knd = 1024 |
	/// 2048 the icons 111 and 112 land in the first two icon cells.
	/// </summary>
	private int[]	stat_darw_list						= {512, 1024, 2048};	// placeholder: only the three ailments rand_ijyou_set gives in its pool of three (status 9, 10, 11)
	/// <summary>
	/// Image numbers indexed by world number; world_map_show_init passes the selected entry to
	/// image_ptn_set_name_png.
	/// </summary>
	private int[]	world_map_img_tbl					= {};
    /// <summary>
    /// Draws one member panel, choosing the data source by mode: 10 reads a save-file preview row,
    /// 1 and KEY_DIR_SC_UP (and any mode during battle) read the btl_ arrays by slot, and the rest
    /// read scr_hensu by character number. The layout is also chosen by mode: 6 is a bust with
    /// gauges or four stats, 1 and KEY_DIR_SC_UP are the two battle passes, 7 is a bust only, 2
    /// draws nothing, and the others give the menu panel.
    /// </summary>
    private void ply_stat_one_draw(gameSystem.GameLib app, int x, int y, int party_idx, int mode, int act_flg)
    {
        int num = 0, i, j, k, l, m, up, hp_num, sp_num, hp_knd, sp_knd,stat_knd,str_len2, uv;
        int img_num = 0;
        string name,str;
        string buf = string.Empty;

        // In mode 10 party_idx already is the character number; every other mode maps the party
        // slot to a character through scr_hensu[269 + slot].
        if (mode == 10)
        {
            m = party_idx;
        }
        else
        {
            m = app.scr_hensu[269 + party_idx];
        }

        // uv keeps the character number for menu_bup_draw_sub, because m is not changed after this
        // point but num and i are reused.
        uv = m;

        str_len2 = 0;
        // A negative character number marks an empty party slot, and the whole panel is then
        // skipped.
        if (m >= 0)
        {
            if (mode == 10)
            {
                // The save preview reads the record selected by menu_csr, and its per-character
                // columns are offset by save_item_chr_idx rather than by party_idx.
                num = app.save_item_chr_idx;
                hp_num = sint_get2(app, app.sav_tmp_dat[app.menu_csr], KEY_DIR_10 + num, 89 + num);
                sp_num = app.sav_tmp_dat[app.menu_csr][KEY_DIR_18 + num];
                hp_knd = sint_get2(app, app.sav_tmp_dat[app.menu_csr], KEY_DIR_SHARP + num, 97 + num);
                sp_knd = app.sav_tmp_dat[app.menu_csr][KEY_DIR_MAX + num];
                stat_knd = app.sav_tmp_dat[app.menu_csr][KEY_DIR_26 + num] & 0xffff;
                str_len2 = app.sav_tmp_dat[app.menu_csr][KEY_DIR_2 + num] + 1;

                // i and j are the third gauge's current and maximum values; the panel prints them
                // as the percentage i * 100 / j.
                i = app.sav_tmp_dat[app.menu_csr][105 + num];
                j = app.sav_tmp_dat[app.menu_csr][113 + num];
                // img_num is only filled here; the menu branch forces it to -1 for every other
                // mode before drawing the bust.
                img_num = app.sav_tmp_dat[app.menu_csr][65 + num];
            }
            else if (mode != 1 && mode != KEY_DIR_SC_UP && !app.battle_flg)
            {
                // Field-menu source: every value is taken per character from scr_hensu, and the MP
                // maximum is the sum of three separate columns.
                hp_num = sint_get2(app, app.scr_hensu, 394 + m, 1115 + m);
                sp_num = app.scr_hensu[410 + m];
                hp_knd = chr_para_get(app, m, 8); // 最大HPを求める
                sp_knd = app.scr_hensu[418 + m] + app.scr_hensu[554 + m] + app.scr_hensu[730 + m];
                stat_knd = app.scr_hensu[1040 + m] & 0xffff;
                str_len2 = app.scr_hensu[738 + m] + 1;
                i = app.scr_hensu[800 + m];
                j = app.scr_hensu[792 + m];
            }
            else
            {
                // Battle source: HP, MP and their maxima come from the btl_ arrays indexed by
                // party slot, while the third gauge's maximum still comes from scr_hensu by
                // character number.
                hp_num = app.btl_chr_hp_write[party_idx];
                sp_num = app.btl_chr_sp_write[party_idx];
                hp_knd = app.btl_chr_hp_max[party_idx];
                sp_knd = app.btl_chr_sp_max[party_idx];
                stat_knd = app.btl_chr_stat[party_idx] & 0xffff;
                str_len2 = app.scr_hensu[738 + m] + 1;

                i = app.btl_chr_bp_write[party_idx];
                j = app.scr_hensu[792 + m];
            }

            if (mode == 10)
            {
                name = app.sav_tmp_dat_name[app.menu_csr][num];
            }
            else
            {
                name = get_chr_name(app, m);
            }

            // Mode 6 draws the bust first, then a darkened box to its right that holds either the
            // four stat totals or the gauges.
            if (mode == 6)
            {
                menu_bup_draw_sub(app, x, y, uv, 8, 0, 0, 0, -1);

                __setColor(app, 16777215);
                setShadowColor(app, 0);
                bool para_draw = false;
                // The four-stat block replaces the gauges only when menu flag 0x0080 is set and
                // the item in use has an effect code (column 2) in the range KEY_DIR_22 up to but
                // not including KEY_DIR_27, or equal to 77 or KEY_DIR_26.
                if ((app.mnuFlg & 0x0080) != 0)
                {
                    if ((item_dat_tbl[app.use_item_num][2] >= KEY_DIR_22 && item_dat_tbl[app.use_item_num][2] < KEY_DIR_27) || (item_dat_tbl[app.use_item_num][2] == 77 || item_dat_tbl[app.use_item_num][2] == KEY_DIR_26))
                    {
                        fillRectRGB(x + 60, y, 98, 92, 0x7f000000, 0, 1);

                        __setColor(app, 16777215);
                        setFont(0, KEY_DIR_6);

                        drawString_sub(app, "ＳＴＲ", x + 60 + 2, y + 2, 8, 14);
                        // Each stat shown is the sum of three scr_hensu columns for the character,
                        // for example 474, 562 and 936 for the first line.
                        num = app.scr_hensu[474 + m] + app.scr_hensu[562 + m] + app.scr_hensu[936 + m];
                        draw_kazu_str_sub(app, num, 1, x + 140, y + 2, 1, 8, KEY_DIR_SC_UP);
                        drawString_sub(app, "ＶＩＴ", x + 60 + 2, y + 2 + KEY_DIR_8, 8, 14);
                        num = app.scr_hensu[490 + m] + app.scr_hensu[570 + m] + app.scr_hensu[944 + m];
                        draw_kazu_str_sub(app, num, 1, x + 140, y + 2 + KEY_DIR_8, 1, 8, KEY_DIR_SC_UP);
                        drawString_sub(app, "ＩＮＴ", x + 60 + 2, y + 2 + KEY_DIR_30, 8, 14);
                        num = app.scr_hensu[498 + m] + app.scr_hensu[586 + m] + app.scr_hensu[960 + m];
                        draw_kazu_str_sub(app, num, 1, x + 140, y + 2 + KEY_DIR_30, 1, 8, KEY_DIR_SC_UP);
                        drawString_sub(app, "ＳＰＤ", x + 60 + 2, y + 2 + 66, 8, 14);
                        num = app.scr_hensu[506 + m] + app.scr_hensu[578 + m] + app.scr_hensu[952 + m];
                        draw_kazu_str_sub(app, num, 1, x + 140, y + 2 + 66, 1, 8, KEY_DIR_SC_UP);
                        para_draw = true;
                    }
                }

                // para_draw stops the gauges from being drawn over the four-stat block.
                if (!para_draw)
                {
                    fillRectRGB(x + 60, y, 98, 92, 0x7f000000, 0, 1);
                    setFont(0, KEY_DIR_6);

                    stat_gage_draw(app, hp_num, hp_knd, x + 60 + 2, y + KEY_DIR_4, 0);
                    stat_gage_draw(app, sp_num, sp_knd, x + 60 + 2, y + KEY_DIR_SHARP, 1);
                    stat_gage_draw(app, i, j, x + 60 + 2, y + 78, 3);

                    __setColor(app, 16768512);

                    drawString_sub(app, "Ｈ", x + 60 + 2, y + 2, 8);
                    drawString_sub(app, "Ｐ", x + 60 + 2 + 14, y + 2, 8);
                    drawString_sub(app, "Ｍ", x + 60 + 2, y + KEY_DIR_18, 8);
                    drawString_sub(app, "Ｐ", x + 60 + 2 + 14, y + KEY_DIR_18, 8);
                    drawString_sub(app, "Ｅ", x + 60 + 2, y + 62, 8);
                    drawString_sub(app, "Ｐ", x + 60 + 2 + 14, y + 62, 8);

                    // Picks the figure colour from HP: 9737364 when HP is at or below zero, and
                    // 16728878 when HP is under a fifth of the maximum by integer division (a
                    // maximum of 103 gives 20, so HP 19 or less); otherwise the default 16777215.
                    l = 16777215;
                    if (hp_num <= 0)
                    {
                        l = 9737364;
                    }
                    else if (hp_knd / 5 > hp_num)
                    {
                        l = 16728878;
                    }
                    __setColor(app, l);
                    draw_kazu_str_sub(app, hp_num, 1, x + 140, y + 2, 1, 8, KEY_DIR_SC_UP);
                    // Only the HP-zero colour carries over to the MP and third-gauge figures; the
                    // low-HP colour goes back to the default.
                    if (l != 9737364) { l = 16777215; }
                    __setColor(app, l);
                    draw_kazu_str_sub(app, sp_num, 1, x + 140, y + KEY_DIR_18, 1, 8, KEY_DIR_SC_UP);
                    if (l != 9737364) { l = 16777215; }
                    __setColor(app, l);
                    // The percentage truncates, so i = 37 and j = 120 give 3700 / 120 = 30,
                    // printed just left of the "％" sign.
                    draw_kazu_str_sub(app, i * 100 / j, 1, x + 140 - KEY_DIR_4, y + 62, 1, 8, KEY_DIR_SC_UP);
                    drawString_sub(app, "％", x + 140, y + 62, 8);
                }

                // Status icons fill a grid four per row, KEY_DIR_6 apart, below the panel; the
                // num-th icon drawn goes to column num % 4 and row num / 4, so the order follows
                // stat_darw_list and not the bit values.
                num = 0;
                l = stat_darw_list.Length;

                for (i = 0; i < l; i++)
                {
                    if ((stat_knd & stat_darw_list[i]) != 0)
                    {
                        draw_ptn_sub(app, stat_darw_icon_tbl[i],
                          x + (num % 4) * KEY_DIR_6, y + 2 + 66 + 2 + (num / 4) * KEY_DIR_6, 66, 66, 0);
                        num++;
                    }
                }
                // Restores the KEY_DIR_10 font after the KEY_DIR_6 text, since later drawing
                // expects that font.
                setFont(0, KEY_DIR_10);
            }
            else if (mode != 2)
            {
                // The plain menu panel is used for every mode other than 1, KEY_DIR_SC_UP, 7, 8, 2
                // and 6.
                if (mode != 1 && mode != KEY_DIR_SC_UP && mode != 7 && mode != 8)
                {
                    num = 0;
                    // act_flg marks the member under the cursor (or all members); the bust is then
                    // drawn with palette argument 2 instead of 0.
                    if (act_flg != 0)
                    {
                        num = 2;
                    }
                    if (mode != 10)
                    {
                        img_num = -1;
                    }
                    menu_bup_draw_sub(app, x, y, uv, 8, 0, num, 0, img_num);

                    fillRectRGB(x + 60, y, 98, 92, 0x7f000000, 0, 1);

                    setFont(0, KEY_DIR_6);
                    setShadowColor(app, 0);

                    stat_gage_draw(app, hp_num, hp_knd, x + 60 + 2, y + KEY_DIR_4, 0);
                    stat_gage_draw(app, sp_num, sp_knd, x + 60 + 2, y + KEY_DIR_SHARP, 1);
                    stat_gage_draw(app, i, j, x + 60 + 2, y + 78, 3);

                    __setColor(app, 16768512);

                    drawString_sub(app, "Ｈ", x + 60 + 2, y + 2, 8);
                    drawString_sub(app, "Ｐ", x + 60 + 2 + 14, y + 2, 8);
                    drawString_sub(app, "Ｍ", x + 60 + 2, y + KEY_DIR_18, 8);
                    drawString_sub(app, "Ｐ", x + 60 + 2 + 14, y + KEY_DIR_18, 8);
                    drawString_sub(app, "Ｅ", x + 60 + 2, y + 62, 8);
                    drawString_sub(app, "Ｐ", x + 60 + 2 + 14, y + 62, 8);

                    l = 16777215;
                    if (hp_num <= 0)
                    {
                        l = 9737364;
                    }
                    else if (hp_knd / 5 > hp_num)
                    {
                        l = 16728878;
                    }
                    __setColor(app, l);
                    draw_kazu_str_sub(app, hp_num, 1, x + 140, y + 2, 1, 8, KEY_DIR_SC_UP);
                    if (l != 9737364) { l = 16777215; }
                    __setColor(app, l);
                    draw_kazu_str_sub(app, sp_num, 1, x + 140, y + KEY_DIR_18, 1, 8, KEY_DIR_SC_UP);
                    if (l != 9737364) { l = 16777215; }
                    __setColor(app, l);
                    draw_kazu_str_sub(app, i * 100 / j, 1, x + 140 - KEY_DIR_4, y + 62, 1, 8, KEY_DIR_SC_UP);
                    drawString_sub(app, "％", x + 140, y + 62, 8);

                    num = 0;
                    l = stat_darw_list.Length;

                    for (i = 0; i < l; i++)
                    {
                        if ((stat_knd & stat_darw_list[i]) != 0)
                        {
                            draw_ptn_sub(app, stat_darw_icon_tbl[i],
                              x + (num % 4) * KEY_DIR_6, y + 2 + 66 + 2 + (num / 4) * KEY_DIR_6, 66, 66, 0);
                            num++;
                        }
                    }
                    setFont(0, KEY_DIR_10);
                }
                else if (mode != 7)
                {
                    // A member with btl_chr_flg bit 0x00080000 set gets no battle panel at all.
                    if ((app.btl_chr_flg[party_idx] & 0x00080000) == 0)
                    {
                        int pha_pal;
                        pha_pal = 0;
                        if (act_flg != 0)
                        {
                            pha_pal = 2;
                        }

                        // Zeroing hp_num empties the HP gauge and its figure and switches on the
                        // HP-zero colour, but it does not change the bust, which reads btl_chr_hp.
                        if ((app.btl_chr_flg2[party_idx] & 0x00200000) != 0/* mirror */)
                        {
                            hp_num = 0;
                        }
                        
                        // The bust expression argument is chosen in order: 2 with palette 1 when
                        // HP is at or below zero, 1 when this member heads the action queue during
                        // phase 4 or KEY_DIR_18 or a combo, 3 once the battle has ended, 2 when HP
                        // is under a fifth or any status bit in 0xbf00 is set, and 0 otherwise.
                        if (mode == 1)
                        {
                            if (app.btl_chr_hp[party_idx] <= 0)
                            {  // 気絶
                                menu_bup_draw_sub(app, x, y, uv, 3, 2, 1, 0, -2);
                            }
                            else
                            {
                                if ((app.btl_pha == 4 || app.btl_pha == KEY_DIR_18 || app.bcombo_ply_flg) && app.btl_act_que_tbl[0] == party_idx)
                                {  // 行動選択
                                    // 行動するので
                                    menu_bup_draw_sub(app, x, y, uv, 3, 1, pha_pal, 0, -2);
                                }
                                else if (app.btl_end_flg)
                                {
                                    menu_bup_draw_sub(app, x, y, uv, 3, 3, pha_pal, 0, -2); // 負けちゃた
                                }
                                else if ((app.btl_chr_hp_max[party_idx] / 5) > app.btl_chr_hp[party_idx] || ((stat_knd & 0xbf00) != 0))
                                {
                                    menu_bup_draw_sub(app, x, y, uv, 3, 2, pha_pal, 0, -2);
                                }
                                else
                                {
                                    menu_bup_draw_sub(app, x, y, uv, 3, 0, pha_pal, 0, -2);
                                }
                            }
                            // Battle gauges sit at x + 91, to the right of the bust, using the
                            // same three value pairs as the menu panel.
                            stat_gage_draw(app, hp_num, hp_knd, x + 68 + 23, y + KEY_DIR_4, 0);
                            stat_gage_draw(app, sp_num, sp_knd, x + 68 + 23, y + KEY_DIR_MENU, 1);
                            stat_gage_draw(app, i, j, x + 68 + 23, y + 74, 3);
                        }

                        // This pass runs after the mode 1 pass for the same slot (see
                        // ply_stat_one_draw_sub), so its text lands on top of the gauges already
                        // drawn.
                        if (mode == KEY_DIR_SC_UP)
                        {
                            setFont(0, KEY_DIR_6);
                            __setColor(app, 16768512);
                            setShadowColor(app, 0);
                            drawString_sub(app, "Ｈ", x + 68 + 23, y + 4, 8);
                            drawString_sub(app, "Ｐ", x + 68 + 23 + 14, y + 4, 8);
                            drawString_sub(app, "Ｍ", x + 68 + 23, y + KEY_DIR_18, 8);
                            drawString_sub(app, "Ｐ", x + 68 + 23 + 14, y + KEY_DIR_18, 8);
                            drawString_sub(app, "Ｅ", x + 68 + 23, y + 60, 8);
                            drawString_sub(app, "Ｐ", x + 68 + 23 + 14, y + 60, 8);

                            l = 16777215;
                            if (hp_num <= 0)
                            {
                                l = 9737364;
                            }
                            else if (hp_knd / 5 > hp_num)
                            {
                                l = 16728878;
                            }
                            __setColor(app, l);
                            draw_kazu_str_sub(app, hp_num, 1, x + 88 + 80, y + 4, 1, 8, KEY_DIR_SC_UP);
                            if (l != 9737364) { l = 16777215; }
                            __setColor(app, l);
                            draw_kazu_str_sub(app, sp_num, 1, x + 88 + 80, y + KEY_DIR_18, 1, 8, KEY_DIR_SC_UP);
                            if (l != 9737364) { l = 16777215; }
                            __setColor(app, l);
                            // The same truncated percentage as the menu panel, drawn with the "％"
                            // sign shifted 3 pixels left of its column.
                            draw_kazu_str_sub(app, i * 100 / j, 1, x + 88 + 80 - KEY_DIR_4, y + 60, 1, 8, KEY_DIR_SC_UP);
                            drawString_sub(app, "％", x + 88 + 80 - 3, y + 60, 8);
                            setFont(0, KEY_DIR_10);
                        }

                        if (mode == 1)
                        {
                            // In mode 1 the battle status icons are drawn by btl_stat_ptn_draw
                            // from the same 16-bit status word.
                            btl_stat_ptn_draw(app, party_idx, x, y + 7, stat_knd);
                        }

                    }
                }
                else
                {
                    // Mode 7 draws the bust alone, with type argument 1 and no gauges or figures.
                    menu_bup_draw_sub(app, x, y, uv, 1, 0, 0, 0, -2);
                }
            }
        }
    }
    /// <summary>
    /// One ply_stat_one_draw panel per member in a row from x: mode 1 is the battle window (187
    /// per member), drawn again in mode KEY_DIR_SC_UP for the numbers over the gauges; mode 7 the
    /// busts above a shop list, 188 apart like the soubi_para_draw boxes under them.
    /// </summary>
    private void ply_stat_one_draw_sub(gameSystem.GameLib app, int x, int y, int mode)
    {
        int i, act;
        // The member count is btl_ply_max in battle and player_num_get otherwise, so the row
        // length follows the current context.
        int max = app.battle_flg ? app.btl_ply_max : player_num_get(app);
        int pitch = (mode == 7) ? 188 : 187;
        for (i = 0; i < max; i++)
        {
            // Only the member at the head of the battle action queue is highlighted; outside
            // battle act is always 0.
            act = (app.battle_flg && app.btl_act_que_tbl[0] == i) ? 1 : 0;
            ply_stat_one_draw(app, x + i * pitch, y, i, mode, act);
            if (mode == 1)
            {
                ply_stat_one_draw(app, x + i * pitch, y, i, KEY_DIR_SC_UP, act);
            }
        }
    }
    /// <summary>
    /// The party panels along the bottom of a menu. csr is the party slot under the cursor (99 all,
    /// -1 none), sel the member whose screen is open, framed; ofy slides the row down. cdir 2 makes
    /// the panels switch the member (keys 28 up); on the field menu itself (mode 0, flg 0) they pick
    /// the member or the target (keys 14 up). mode 1 is a status screen.
    /// </summary>
    private void party_stat_draw(gameSystem.GameLib app, int csr, int sel, int mode, int cdir, int ofy, int flg)
    {
        int i, x;
        int y = 540 + ofy;
        int max = app.player_max;
        for (i = 0; i < max; i++)
        {
            // The row is centred on the slot at 386: with three members x is 198, 386 and 574 (188
            // apart), and a single member sits at 386.
            x = 386 - (max - 1) * 94 + i * 188;
            // The panels always use mode 0, and a csr of 99 highlights every member at once.
            ply_stat_one_draw(app, x, y, i, 0, (csr == 99 || csr == i) ? 1 : 0);
            if (i == sel)
            {
                // Frames the member whose screen is open, with a window the size of the 158 x 92
                // panel.
                window_draw(app, x, y, 158, 92, SYS_KEY_BUTTON_ON, 11, 100);
            }
            // No touch keys are registered while a dialog is up, so the panels cannot be tapped
            // behind it.
            if (app.dialogFlg == 0)
            {
                if (cdir == 2)
                {
                    sys_key_req(28 + i, x, y, 158, 92, 1, 2);
                }
                else if (mode == 0 && flg == 0 && (app.show_chr_sel != 0 || (app.mnuFlg & (0x80 | 0x2000)) != 0))
                {
                    sys_key_req(14 + i, x, y, 158, 92, 1, 2);
                }
            }
        }
    }
    /// <summary>
    /// Builds have_item_list as the candidates for equipment slot mode. Header entries come first:
    /// 9990 + character for each member with that slot filled when soubi_chr is -1, or a single
    /// 9999 for one character. Mode 0 then adds held weapon slot indices, and the other modes add
    /// item numbers in stock. Each candidate must match the slot's type mask and, for a single
    /// character, have bit soubi_chr set in column 3 (character 2 needs bit 4).
    /// </summary>
    void soubi_list_set(gameSystem.GameLib app, int soubi_chr, int mode)
    {
        int i, j;
        int head_flg = 0;

        // j is the type mask for this slot; mode 0 gives soubi_type_tbl[0] = 0, and so
        // item_type_tbl[0] = 1.
        j = item_type_tbl[soubi_type_tbl[mode]];

        app.have_item_list_max = 0;
        if (soubi_chr == -1)
        {
            for (i = 0; i < app.player_max; i++)
            {
                int chr_idx;
                chr_idx = app.scr_hensu[269 + i];
                if (app.scr_hensu[soubi_idx_tbl[mode] + chr_idx] != -1)
                {
                    app.have_item_list[app.have_item_list_max++] = (short)(9990 + chr_idx);
                    // head_flg counts the header entries so that wep_sort_list leaves them at the
                    // top and sorts only the entries after them.
                    head_flg++;
                }
            }
        }
        else
        {
            if (app.scr_hensu[soubi_idx_tbl[mode] + soubi_chr] != -1)
            {
                app.have_item_list[app.have_item_list_max++] = (short)(9999);
                head_flg = 1;
            }
        }

        if (mode == 0)
        {
            for (i = 0; i < get_now_wep_have_max(app); i++)
            {
                short t;
                if (app.scr_hensu[1700 + i] == -1)
                {
                    continue;
                }
                // A held weapon stores its item number in the low byte, offset by 100; the list
                // keeps the slot index i, not the item number.
                t = (short)((app.scr_hensu[1700 + i] & 0xff) + 100);
                if ((item_dat_tbl[t][0] & j) != 0)
                {
                    if (soubi_chr == -1 || (item_dat_tbl[t][3] & (1 << soubi_chr)) != 0)
                    {
                        app.have_item_list[app.have_item_list_max++] = (short)i;
                    }
                }
            }
            wep_sort_list(app, app.have_item_list, head_flg, app.have_item_list_max);
        }
        else
        {
            // Non-weapon items are scanned over numbers 0 to 572 and kept when their stock count
            // scr_flg[720 + i] is positive.
            for (i = 0; i < 573; i++)
            {
                if (app.scr_flg[720 + i] <= 0)
                {
                    continue;
                }
                if ((item_dat_tbl[i][0] & j) != 0)
                {
                    if (soubi_chr == -1 || (item_dat_tbl[i][3] & (1 << soubi_chr)) != 0)
                    {
                        app.have_item_list[app.have_item_list_max++] = (short)i;
                    }
                }
            }
        }
    }
    /// <summary>
    /// Builds the candidate list for one character. It always starts with the 9999 header, even
    /// when the slot is empty, and it is not sorted. Because of the 1 &lt;&lt; soubi_chr test,
    /// soubi_chr must be a character number of zero or more.
    /// </summary>
    void soubi_list_set_sub(gameSystem.GameLib app, int soubi_chr, int mode)
    {
        int i, j;

        j = item_type_tbl[soubi_type_tbl[mode]];

        app.have_item_list_max = 0;
        app.have_item_list[app.have_item_list_max++] = (short)(9999);

        if (mode == 0)
        {
            for (i = 0; i < get_now_wep_have_max(app); i++)
            {
                short t;
                if (app.scr_hensu[1700 + i] == -1)
                {
                    continue;
                }
                t = (short)((app.scr_hensu[1700 + i] & 0xff) + 100);
                if ((item_dat_tbl[t][0] & j) != 0 && (item_dat_tbl[t][3] & (1 << soubi_chr)) != 0)
                {
                    // In slots up to 1 a candidate must share column 1 of item_dat_tbl with the
                    // item now equipped, unless the slot is empty (negative); slots above 1 accept
                    // any matching item.
                    if (mode > 1 || app.scr_hensu[soubi_idx_tbl[mode] + soubi_chr] < 0 || item_dat_tbl[t][1] == item_dat_tbl[(int)app.scr_hensu[soubi_idx_tbl[mode] + soubi_chr]][1])
                    {
                        app.have_item_list[app.have_item_list_max++] = (short)i;
                    }
                }
            }
        }
        else
        {
            for (i = 0; i < 573; i++)
            {
                if (app.scr_flg[720 + i] <= 0)
                {
                    continue;
                }
                if ((item_dat_tbl[i][0] & j) != 0 && (item_dat_tbl[i][3] & (1 << soubi_chr)) != 0)
                {
                    if (mode > 1 || app.scr_hensu[soubi_idx_tbl[mode] + soubi_chr] < 0 || item_dat_tbl[i][1] == item_dat_tbl[(int)app.scr_hensu[soubi_idx_tbl[mode] + soubi_chr]][1])
                    {
                        app.have_item_list[app.have_item_list_max++] = (short)i;
                    }
                }
            }
        }
    }
    /// <summary>
    /// Returns -1 for every skill number.
    /// </summary>
    int get_mag_zoku(gameSystem.GameLib app, int skl_no)
    {
        int ret = -1;
        return ret;
    }
    /// <summary>
    /// Both branches leave use_zoku_tbl holding the single entry 0, with use_zoku_max at 1.
    /// </summary>
    private void use_zoku_set(gameSystem.GameLib app, int chr, int mode)
    {
        int i;
        int[] chr_data_lst = { 864, 865, 866, 867 };
        int pos;
        app.use_zoku_max = 0;

        if (mode != 2)
        {
            app.use_zoku_tbl[app.use_zoku_max++] = 0;
        }
        else
        {
            app.use_zoku_tbl[app.use_zoku_max++] = 0;
        }
    }
    /// <summary>
    /// Rebuilds the item list for the selGrp tab, then pulls the cursor itemIdx and the first shown
    /// entry itemIdxSta back inside the new list. dsp is the number of visible rows and retu the
    /// number of columns. Mode 0 scrolls by rows; the other modes page by whole screens.
    /// </summary>
    private void item_reset(gameSystem.GameLib app, int dsp, int retu, int mode)
    {

        int i, total_dsp;
        int[] spMenuChk = { 0, 1, 2, 3, 4 };

        app.have_item_list_max = 0;
        item_list_make(app, spMenuChk[app.selGrp]); // 持ってるリスト作る

        if (mode == 0)
        {
            if (retu == 1)
            {
                total_dsp = app.have_item_list_max;
            }
            else
            {
                // Rounds the item count up to whole rows: 7 items in 2 columns give (7 + 1) / 2 *
                // 2 = 8.
                total_dsp = ((app.have_item_list_max + (retu - 1)) / retu) * retu;
            }
            if (total_dsp < dsp * retu)
            { // 画面より少ない場合
                // When the list fits on one screen, only a cursor left one past the end (after its
                // item was used up) steps back by one.
                if (app.itemIdx > 0 && app.itemIdx == app.have_item_list_max)
                { // 余白の統合
                    app.itemIdx--;
                }
            }
            else
            {
                if (app.itemIdxSta + dsp * retu >= total_dsp)
                {
                    // When the window would end past the last row and the last row is full, the
                    // view scrolls up one row and the cursor moves with it: 10 items, 4 rows of 2
                    // and itemIdxSta 4 give 4 + 8 = 12, so itemIdxSta becomes 2 and itemIdx drops
                    // by 2.
                    if (app.itemIdxSta + dsp * retu != total_dsp && (app.have_item_list_max % retu) == 0)
                    { // 余白を作らない
                        app.itemIdxSta -= retu;
                        app.itemIdx -= retu;
                    }
                    if (app.itemIdx > 0 && app.itemIdx >= app.have_item_list_max)
                    { // 余白の吸収
                        app.itemIdx--;
                    }
                }
            }
        }
        else
        {
            if (app.have_item_list_max <= dsp * retu)
            { // 画面より少ない場合
                app.itemIdxSta = 0;
            }
            else if (app.itemIdxSta + dsp * retu > app.have_item_list_max)
            {
                // Snaps to the first page that holds the last item: 20 items with 8 per page give
                // 20 / 8 * 8 = 16; with exactly 16 items this gives 16 itself, so the view steps
                // back a page to 8.
                app.itemIdxSta = ((app.have_item_list_max / (dsp * retu)) * (dsp * retu));
                if (app.itemIdxSta == app.have_item_list_max)
                {
                    app.itemIdxSta -= dsp * retu;
                    app.itemIdx--;
                }
            }
            // The cursor ends on the last item when it points past the end; an empty list leaves
            // it unchanged.
            while (app.have_item_list_max > 0 && app.itemIdx >= app.have_item_list_max)
            {
                app.itemIdx--;
            }
        }


    }
    /// <summary>
    /// Builds have_item_list for item menu tab mode: 0 the usable items and 4 the key items, in the
    /// order of the owned-item list; 1 the weapons held, sorted, with their list slots in
    /// shop_item_list and the discard marks in shop_price_list cleared; 2 armour and 3 accessories
    /// in stock.
    /// </summary>
    private void item_list_make(gameSystem.GameLib app, int mode)
    {
        int i, no;
        app.have_item_list_max = 0;
        if (mode == 1)
        {
            // Scans 150 held weapon slots, with -1 marking an empty slot.
            for (i = 0; i < 150; i++)
            {
                if (app.scr_hensu[1700 + i] != -1)
                {
                    app.shop_item_list[app.have_item_list_max++] = (short)i;
                }
            }
            wep_sort_list(app, app.shop_item_list, 0, app.have_item_list_max);
            for (i = 0; i < app.have_item_list_max; i++)
            {
                // shop_item_list keeps the sorted slot indices, and have_item_list holds the
                // matching item numbers at the same positions (low byte plus 100).
                app.have_item_list[i] = (short)((app.scr_hensu[1700 + app.shop_item_list[i]] & 0xFF) + 100);
                app.shop_price_list[i] = 0;
            }
        }
        else if (mode == 0 || mode == 4)
        {
            // scr_hensu[1237] holds the count of the owned-item list, which starts at 1238;
            // comparing the two booleans sends numbers below 573 to mode 0 and the rest to mode 4.
            for (i = 0; i < app.scr_hensu[1237]; i++)
            {
                no = app.scr_hensu[1238 + i];
                if ((no < 573) == (mode == 0))
                {
                    app.have_item_list[app.have_item_list_max++] = (short)no;
                }
            }
        }
        else
        {
            // Mode 2 takes item numbers 354 to 423 and every other mode here takes 424 to 572,
            // each kept only while its stock count is positive.
            for (i = (mode == 2) ? 354 : 424; i < ((mode == 2) ? 424 : 573); i++)
            {
                if (app.scr_flg[720 + i] > 0)
                {
                    app.have_item_list[app.have_item_list_max++] = (short)i;
                }
            }
        }
    }
    /// <summary>
    /// Counts one item: stock only for flg 1 and other values, stock plus copies equipped by the
    /// party for flg 0, and equipped copies only for flg 2. A negative item number returns 0.
    /// </summary>
    int get_have_item_num(gameSystem.GameLib app, int item_no, int flg)
    {

        int num;

        if (item_no < 0)
        {
            return 0;
        }

        // Numbers below 573 keep their counts from scr_flg[720]; higher numbers keep them from
        // scr_flg[600], renumbered from zero.
        if (item_no < 573)
        {
            num = app.scr_flg[720 + item_no];
        }
        else
        {
            num = app.scr_flg[600 + item_no - 573];
        }

        if (flg == 2)
        {
            num = 0;
        }

        // Equipped copies are only counted for items whose type column has any of the bits 0x1,
        // 0x2, 0x4 or 0x100.
        if ((item_dat_tbl[item_no][0] & (0x1 | 0x2 | 0x4 | 0x100)) != 0)
        {
            if (flg == 0 || flg == 2)
            {
                int i, j;
                // The first matching type bit picks the scr_hensu column block of the slot to
                // compare, and 514 is used when none of the later tests match.
                int start = 514;

                if ((item_dat_tbl[item_no][0] & 0x2) != 0)
                {
                    start = 522;
                }
                else if ((item_dat_tbl[item_no][0] & 0x4) != 0)
                {
                    start = 530;
                }
                else if ((item_dat_tbl[item_no][0] & SYS_KEY_BUTTON_ON) != 0)
                {
                    start = 466;
                }
                else if ((item_dat_tbl[item_no][0] & SYS_KEY_BUTTON_OFF) != 0)
                {
                    start = 594;
                }
                else if ((item_dat_tbl[item_no][0] & SYS_KEY_BUTTON_MOVE_END) != 0)
                {
                    start = 1219;
                }
                // Walks up to 6 party slots and stops at the first empty one, so members listed
                // after a gap are not counted.
                for (i = 0; i < 6; i++)
                {
                    int chr;
                    chr = app.scr_hensu[269 + i];
                    if (chr < 0)
                    {
                        break;
                    }

                    if (app.scr_hensu[start + chr] == item_no)
                    {	// 装備
                        num++;
                    }

                    // An item in the 530 block is also looked for in the 466, 594 and 1219 blocks,
                    // so one member can add up to four copies.
                    if (start == 530)
                    {
                        if (app.scr_hensu[466 + chr] == item_no)
                        {	// 装備
                            num++;
                        }

                        if (app.scr_hensu[594 + chr] == item_no)
                        {	// 装備
                            num++;
                        }

                        if (app.scr_hensu[1219 + chr] == item_no)
                        {	// 装備
                            num++;
                        }
                    }
                }
            }
        }

        return num;

    }
    /// <summary>
    /// Returns a palette number for a boss image, where pal_ofs picks one of the row's
    /// alternatives, or -1 when there is none. Image numbers from KEY_DIR_12 upward use table_data1
    /// after subtracting KEY_DIR_12, and lower ones use table_data2. For example, KEY_DIR_12 + 1
    /// with pal_ofs 0 gives 65, and with pal_ofs 1 gives -1 because that row has a single entry.
    /// </summary>
    int bos_pal_num_get(gameSystem.GameLib app, int img_no, int pal_ofs)
    {
        // ボス
        int[][] table_data1 = {
            new int[]  {	USER_KEY_BUTTON_MAX,73	},//  // 0 ハムルド
            new int[]  {	65	},//	// 1 リリアス
            new int[]  {	-1	},//	// 2
            new int[]  {	-1	},//	// 3
            new int[]  {	-1	},//	// 4
            new int[]  {	-1	},//	// 5
            new int[]  {	-1	},//	// 6
            new int[]  {	-1	},//	// 7
            new int[]  {	-1	},//	// 8
            new int[]  {	-1	},//	// 9

        };

        int[][] table_data2 = {
            new int[]  {	KEY_DIR_SHARP},//	//	ボス用  // 12	リリアス１
            new int[]  {	67,	72	},//	 // 13	ハムルド２続
            new int[]  {	-1	},
            new int[]  {	68	},//	// 15	ハルパス竜
            new int[]  {	-1	},
            new int[]  {	-1	},
            new int[]  {	69	},//	// 18	ハルパス
            new int[]  {	-1	},
            new int[]  {	-1	},//	//	キセル
            new int[]  {	-1	},//	//	フクロ
            new int[]  {	-1	},
            new int[]  {	-1	},//	//	ラミア１
            new int[]  {	70	},//	// 24	ラミア２
            new int[]  {	-1	},//	//	ラミア３
            new int[]  {	71	},//	// 26	？？？
            new int[]  {	-1	},//	//	３Ｄ動物

        };
        // Below KEY_DIR_12 only images under KEY_DIR_2 have a row; the rest return -1.
        if (img_no < KEY_DIR_12)
        {
            if (img_no >= KEY_DIR_2) { return -1; }
            if (table_data2[img_no].Length <= pal_ofs) { return -1; }
            return table_data2[img_no][pal_ofs];
        }

        img_no -= KEY_DIR_12;
        // Only the first ten rows of table_data1 can be reached, and the count must be kept in
        // step with the table if rows are added.
        if (img_no >= 10) { return -1; }
        if (table_data1[img_no].Length <= pal_ofs) { return -1; }
        return table_data1[img_no][pal_ofs];
    }
    /// <summary>
    /// True only while scr_msg_wait is 3 or mov_next_flg is set, and then either when no scripted
    /// movement is active, or when num is plyIdx and plyIdx holds a movement slot.
    /// </summary>
    private bool move_play_chk(gameSystem.GameLib app, int num)
    {
        if (app.scr_msg_wait == 3 || app.mov_next_flg)
        {
            if (app.move_act_flg == 0 || (move_chr_chk(app, app.plyIdx) >= 0 && num == app.plyIdx))
            {
                return true;
            }
        }
        return false;
    }
    /// <summary>
    /// Under the same message condition, true when any scripted movement is active or num itself
    /// holds a movement slot.
    /// </summary>
    private bool move_char_chk(gameSystem.GameLib app, int num)
    {
        if (app.scr_msg_wait == 3 || app.mov_next_flg)
        {
            if (app.move_act_flg != 0 || move_chr_chk(app, num) >= 0)
            {
                return true;
            }
        }
        return false;
    }
    /// <summary>
    /// Empties all KEY_DIR_2 movement slots (MoveChr -1 marks a free slot) and clears the per-slot
    /// path state, the counters and the pending event numbers.
    /// </summary>
    void move_chr_init(gameSystem.GameLib app)
    {
        for (int i = 0; i < KEY_DIR_2; i++)
        {
            app.MoveChr[i] = -1;
            app.move_pos_idx[i] = 0;
            app.move_pos_cnt[i] = 0;
            app.move_lop_flg[i] = 0;
            app.move_wait_time[i] = 0;
            app.move_alpha_spd[i] = 0;
        }
        app.move_act_flg = app.move_chr_cnt = 0;
        app.move_lop_chr = -1;
        app.move_aft_eve = -1;
        app.npc_eve_req = -1;
    }
    /// <summary>
    /// Gives num a free movement slot and returns its index. It returns -1 when num already has a
    /// slot, when num is below 180 and gchr_flg bit 0x0001 is clear, or when every slot is taken.
    /// </summary>
    int move_chr_make_idx_get(gameSystem.GameLib app, int num)
    {
        int chkIdx = move_chr_chk(app, num);
        if (chkIdx == -1)
        {
            if (num < 180 && (app.gchr_flg[num] & 0x0001) == 0)
            {   // ＯＦＦの場合は無視することにしておく
                return -1;
            }
            for (int i = 0; i < KEY_DIR_2; i++)
            {
                if (app.MoveChr[i] == -1)
                {
                    app.MoveChr[i] = num;
                    app.move_chr_cnt++;

                    return i;
                }
            }
        }
        return -1;
    }
    /// <summary>
    /// Returns the first slot that holds num, or -1; callers rely on -1 meaning no scripted
    /// movement.
    /// </summary>
    int move_chr_chk(gameSystem.GameLib app, int num)
    {
        for (int i = 0; i < KEY_DIR_2; i++)
        {
            if (app.MoveChr[i] == num)
            {
                return i;
            }
        }
        return -1;
    }
    /// <summary>
    /// Frees every slot that holds num and recounts move_chr_cnt from zero over the remaining
    /// slots. For numbers below 180 it restores the saved speed, sets the move direction to the
    /// facing, clears worpWalk for the player and passes a waiting move_aft_eve on to npc_eve_req.
    /// </summary>
    void move_chr_kill(gameSystem.GameLib app, int num)
    {

        app.move_chr_cnt = 0;

        for (int i = 0; i < KEY_DIR_2; i++)
        {
            if (app.MoveChr[i] == num)
            {
                if (num < 180)
                {//ＮＰＣは昔の値に戻す（かなり無理矢理だけど）
                    if (num == app.plyIdx && app.worpWalk != 0)
                    {
                        app.worpWalk = 0;
                    }
                    if (app.move_aft_eve == num)
                    {
                        app.npc_eve_req = app.move_aft_eve;
                        app.move_aft_eve = -1;
                    }
                    app.gchr_spd[num] = app.move_chr_spd_mem[i];
                    app.gchr_move_muki[num] = app.gchr_muki[num];
                }
                app.MoveChr[i] = -1;
                app.move_pos_idx[i] = app.move_pos_cnt[i] = 0;
                app.move_alpha_spd[i] = 0;
            }
            else if (app.MoveChr[i] != -1)
            {
                app.move_chr_cnt++;
            }
        }

        // When no slot remains in use, the movement system as a whole is switched off.
        if (app.move_chr_cnt == 0)
        {
            app.move_act_flg = 0;
            app.move_lop_chr = -1;
        }
    }

    /// <summary>
    /// Moves the camera along the path held in the movement slot of 201, or of 200 when 201 has
    /// none. Each call does one of these: steps toward the target, counts down a wait, takes the
    /// next waypoint, restarts a looping path, or frees the slot at the end. It only runs while
    /// scr_msg_wait is 3 or mov_next_flg is set.
    /// </summary>
    void view_scrl_ctrl(gameSystem.GameLib app)
	{
        if (app.scr_msg_wait != 3 && !app.mov_next_flg)
        {
            return;
        }

        int i, spdx, spdy, spdx2, spdy2;
        int chr = 201;

        i = move_chr_chk(app, chr); // 201のチェックを
        if (i == -1)
        {
            chr = 200;
            i = move_chr_chk(app, chr);
        }
        if (i != -1)
        {
            if (app.view_x != app.view_object_x || app.view_y != app.view_object_y)
            {
                // The distance is cut to 16 bits, then limited to view_spd on each axis with its
                // sign kept: a gap of -13 at speed 4 moves the view by -4.
                spdx2 = (short)(app.view_object_x - app.view_x);
                spdx = spdx2;
                spdy2 = (short)(app.view_object_y - app.view_y);
                spdy = spdy2;

                if (spdx < 0)
                {
                    spdx = -spdx;
                }
                if (spdy < 0)
                {
                    spdy = -spdy;
                }
                if (spdx > app.view_spd)
                {
                    spdx = app.view_spd;
                }
                if (spdy > app.view_spd)
                {
                    spdy = app.view_spd;
                }

                if (spdx2 < 0)
                {
                    spdx = -spdx;
                }
                if (spdy2 < 0)
                {
                    spdy = -spdy;
                }

                app.view_x += spdx;
                app.view_y += spdy;
            }
            else if (app.move_wait_time[i] > 0)
            {
                app.move_wait_time[i]--;
                // Game speed setting 2 in scr_flg[136] skips the remaining wait.
                if (app.scr_flg[136] == 2)
                {  // ゲームスピード
                    app.move_wait_time[i] = 0;
                }
            }
            else if (app.move_pos_idx[i] < app.move_pos_cnt[i])
            {
                int tx, ty;
                tx = app.move_pos_x[i][app.move_pos_idx[i]];
                ty = app.move_pos_y[i][app.move_pos_idx[i]];
                // Waypoints for 201 are map positions and are turned into the scroll base that
                // puts them 60 pixels in; waypoints for 200 are used as they are.
                if (chr == 201)
                {
                    // 指定位置示すよ
                    tx = scroll_base_x_get(app, tx, 60); // 指定X座標がtxになるように
                    ty = scroll_base_y_get(app, ty, 60); // 指定Y座標がtyになるように
                }
                app.view_object_x = tx;
                app.view_object_y = ty;
                // A jump waypoint snaps the view to the target at once instead of stepping toward
                // it.
                if (app.move_jmp[i][app.move_pos_idx[i]] != 0)
                {
                    app.view_x = tx;
                    app.view_y = ty;
                }
                app.view_spd = app.move_spd[i][app.move_pos_idx[i]];
                app.move_wait_time[i] =
              app.move_wait[i][app.move_pos_idx[i]];
                app.move_pos_idx[i]++;
                // The slot is freed at once only on the last waypoint of a path that does not
                // loop, has no wait and is already on target (as after a jump); otherwise the
                // final else frees it on a later call.
                if ((app.move_lop_flg[i] == 0 &&
                  app.move_wait_time[i] == 0 &&
                  app.move_pos_idx[i] >= app.move_pos_cnt[i]) &&
                  app.view_x == app.view_object_x &&
                  app.view_y == app.view_object_y)
                {
                    move_chr_kill(app, chr);
                }
            }
            else if (app.move_lop_flg[i] != 0)
            {
                app.move_pos_idx[i] = 0;
            }
            else
            {
                move_chr_kill(app, chr);
            }
        }
    }
    /// <summary>
    /// Picks the world to show from get_now_world, or from zukan_jump_flg - 1 when that flag is
    /// positive, and loads its image from world_map_img_tbl into KEY_ALL_WORK_IDX. It then sets
    /// both map scales and the menu title, and stores the current quest in scr_hensu[765].
    /// </summary>
    void world_map_show_init(gameSystem.GameLib app)
    {
        int i, uv;
        i = get_now_world(app);

        if (app.zukan_jump_flg > 0)
        {
            i = app.zukan_jump_flg - 1;
        }
        image_ptn_set_name_png(app, "set", 1, null, -1, world_map_img_tbl[i], KEY_ALL_WORK_IDX);

        app.map_scale_f = 3.121f;
        app.map_scale_f2 = 2.7682118f;
        app.menu_title = "世界地図";

        app.scr_hensu[765] = get_now_quest(app, app.scr_flg, 0);
    }

    // A status gauge: num of num_max fills that share of a 94 x 8 bar at (x, y). type picks the
    // colour: 0 HP (red once at a fifth or less), 1 MP, 3 EP, 4 the response gauge.
    private void stat_gage_draw(gameSystem.GameLib app, int num, int num_max, int x, int y, int type)
    {
        this.stat_gage_draw_sub(app, num, num_max, x, y, type, 100, 100);
    }

    // stat_gage_draw at x_scale and y_scale percent of the bar's size. The current colour is left
    // alone, since callers draw the figures next to the bar in it.
    private void stat_gage_draw_sub(gameSystem.GameLib app, int num, int num_max, int x, int y, int type, int x_scale, int y_scale)
    {
        // One colour per type; a type outside the table falls back to entry 0.
        int[] gage_col_tbl = { 0x20e040, 0x40a0ff, 0xe0e040, 0xffb000, 0xff8000 };
        // The 94 x 8 bar is scaled by percentage, so an x_scale of 50 gives a width of 47.
        int w = 94 * x_scale / 100;
        int h = 8 * y_scale / 100;
        int len = 0;
        int col = gage_col_tbl[(type >= 0 && type < gage_col_tbl.Length) ? type : 0];
        if (num_max > 0 && num > 0)
        {
            // The product is widened to long so that large values cannot overflow: 350 of 1000 on
            // a 94-pixel bar gives 32. The result is capped at the full width when num exceeds
            // num_max.
            len = (int)((long)w * num / num_max);
            if (len > w)
            {
                len = w;
            }
        }
        // The HP bar turns red at or below a fifth of the maximum, which includes an HP of zero or
        // less and a maximum of zero.
        if (type == 0 && num * 5 <= num_max)
        {
            col = 0xff3020;
        }
        // The full-width background is drawn first, and the fill goes over it, forced opaque by
        // setting the top byte.
        this.fillRectRGB(x, y, w, h, unchecked((int)0xFF202020), 0, 1);
        if (len > 0)
        {
            this.fillRectRGB(x, y, len, h, col | unchecked((int)0xFF000000), 0, 1);
        }
    }
}
