/*
 * Draws the character-name entry screen and the dialogue history view, and keeps the history
 * buffer the history view reads. name_input_draw paints the name grid each frame from shared
 * GameLib state (selGrp, selOptSta, itemIdx, genFlg) and registers touch areas. get_input_info and
 * get_char_to_idx map character indices to button groups and back. msg_rireki_set moves up to four
 * pending lines into a 50-entry history and msg_rireki_init empties it. rireki_init must run
 * before rireki_draw to set the scroll offset and fade counter; rireki_draw then scrolls the
 * history in 32-pixel rows by drag, flick momentum, analog bar or keys.
 */
using System;

public partial class gameSystem {
	private string[][]	name_input_btn_str_tbl				= {new string[] {"ABC", "DEF", "GHI", "JKL", "MNO", "PQR", "STU", "VWX", "YZ"}, new string[] {"abc", "def", "ghi", "jkl", "mno", "pqr", "stu", "vwx", "yz"}, new string[] {"0", "1", "2", "3", "4", "5", "6", "7", "8", "9", "!", "?", ".", "-", "&"}, new string[] {"あ", "か", "さ", "た", "な", "は", "ま", "や", "ら", "わ"}, new string[] {"ア", "カ", "サ", "タ", "ナ", "ハ", "マ", "ヤ", "ラ", "ワ"}, new string[] {}};	// placeholder: key labels of modes 0-5, the letters of each name_input_btn_tbl key (of a kana key its first)
	private string[]	name_input_str2_tbl					= {"かな", "カナ", "その他", "決定"};	// placeholder: labels of modes 3-5 and confirm
	private string[]	name_input_str3_tbl					= {"前へ", "次へ", "戻る", "削除"};	// placeholder: labels of the option page's page back, page forward, close and delete
	private string[]	name_input_str_tbl					= {"ABC", "abc", "123", "ret"};	// placeholder: labels of modes 0-2, then delete
	private string	name_str_tbl = "ABCDEFGHIJKLMNOPQRSTUVWXYZabcdefghijklmnopqrstuvwxyz0123456789!?.-&ぁあぃいぅうぇえぉおかがきぎくぐけげこごさざしじすずせぜそぞただちぢっつづてでとどなにぬねのはばぱひびぴふぶぷへべぺほぼぽまみむめもゃやゅゆょよらりるれろゎわをんァアィイゥウェエォオカガキギクグケゲコゴサザシジスズセゼソゾタダチヂッツヅテデトドナニヌネノハバパヒビピフブプヘベペホボポマミムメモャヤュユョヨラリルレロヮワヲン";	// placeholder: codes 0-25 A-Z, 26-51 a-z, 52-66 digits and signs, 67-147 and 148-228 hiragana and katakana (two slots each; get_input_info's bounds); codes 229 and up unknown

    private void name_input_draw(gameSystem.GameLib app, int input_mode)
    {
        // Number of name slots shown in the name line. Mode 0 gets 10 slots; any other mode uses
        // KEY_DIR_4.
        int num = (input_mode == 0) ? 10 : KEY_DIR_4;
        this.draw_menu_back(app);
        int selGrp = app.selGrp;
        // selGrp 0 skips the grid and shows only the party status and the character chooser. Every
        // other group draws the grid, the name line and whatever overlay that group needs.
        if (selGrp != 0)
        {
            // Held at 1 only while the grid and name line are drawn, and reset to 0 after them.
            app.sys_key_req_hosei_flg = 1;
            this.setFont(0, KEY_DIR_SHARP);
            int num3 = KEY_DIR_10;
            int num4 = 240;
            // selOptSta 0 is the plain 5x5 layout. Any other value dims the grid and lays an
            // option panel and a 5x3 character grid on top of it.
            if (app.selOptSta == 0)
            {
                this.window_draw(app, 6, 8, 948, 74, 4, 1, 100);
                // Index into the character table of the first character button, so itemIdxSta
                // pages through the table. It advances only on columns 1 to 3, which keeps the
                // command columns out of the count.
                int num2 = app.itemIdxSta;
                for (int i = 0; i < 5; i++)
                {
                    for (int j = 0; j < 5; j++)
                    {
                        int num5 = KEY_DIR_2;
                        int gra = 0;
                        // A button is highlighted only when all three hold: it is the focused cell
                        // (itemIdx counts row-major over the 25 cells), selGrp is below 2 so no
                        // dialog is open, and sys_save[KEY_DIR_17] is set.
                        if (app.itemIdx == i * 5 + j && app.selGrp < 2 && app.sys_save[KEY_DIR_17] != 0)
                        {
                            // Bit 16384 marks the highlighted frame. The text color checks below
                            // test the same bit, so frame and label always agree.
                            num5 |= 16384;
                            gra = 4;
                        }
                        if (j == 0 || j == 4)
                        {
                            if (j == 0)
                            {
                                if (i < this.name_input_str_tbl.Length)
                                {
                                    this.window_draw(app, num3, 94 + i * 110, 167, 86, num5, gra, 100);
                                    if (app.selGrp == 1)
                                    {
                                        // Touch areas exist only in selGrp 1. The id 14 + i*5 + j
                                        // follows the same row-major cell numbering as itemIdx, so
                                        // touch and key focus name the same button.
                                        this.sys_key_req(14 + i * 5 + j, num3, 94 + i * 110, 167, 86, 1, 2);
                                    }
                                    this.__setColor(app, 16777215);
                                    if ((num5 & 16384) != 0)
                                    {
                                        this.__setColor(app, 16776960);
                                    }
                                    // The "ret" entry is drawn with a fixed label instead of its
                                    // table text.
                                    if (this.name_input_str_tbl[i] == "ret")
                                    {
                                        this.drawString_sub(app, "削除", num3 + 83, 114 + i * 110, 9);
                                    }
                                    else
                                    {
                                        this.drawString_sub(app, this.name_input_str_tbl[i], num3 + 83, 114 + i * 110, 9);
                                    }
                                }
                            }
                            else if (i < this.name_input_str2_tbl.Length && (japan || i == 3))
                            {
                                this.window_draw(app, num3 + 745, 94 + i * 110, 167, 86, num5, gra, 100);
                                if (app.selGrp == 1)
                                {
                                    this.sys_key_req(14 + i * 5 + j, num3 + 745, 94 + i * 110, 167, 86, 1, 2);
                                }
                                this.__setColor(app, 16777215);
                                if ((num5 & 16384) != 0)
                                {
                                    this.__setColor(app, 16776960);
                                }
                                // Row 3 of the right column is drawn in a dimmed color while
                                // name_input_end_chk is 0.
                                if (i == 3 && app.name_input_end_chk == 0)
                                {
                                    this.__setColor(app, 9737364);
                                }
                                this.drawString_sub(app, this.name_input_str2_tbl[i], num3 + 745 + 83, 114 + i * 110, 9);
                            }
                        }
                        else
                        {
                            this.window_draw(app, num4 + (j - 1) * 162, 94 + i * 110, 155, 86, num5, gra, 100);
                            if (app.selGrp == 1)
                            {
                                this.sys_key_req(14 + i * 5 + j, num4 + (j - 1) * 162, 94 + i * 110, 155, 86, 1, 2);
                            }
                            int num6 = 0;
                            // Picks which row of name_input_btn_str_tbl fills the grid. Mode 5
                            // maps to table 3 in this branch, because selOptSta is always 0 here;
                            // other modes index the table directly.
                            if (app.name_input_mode == 5)
                            {
                                if (app.selOptSta == 0)
                                {
                                    num6 = 3;
                                }
                                else
                                {
                                    num6 = 5;
                                }
                            }
                            else
                            {
                                num6 = app.name_input_mode;
                            }
                            // A page can run past the end of the table. Those cells still get a
                            // frame and a touch area but no label, and num2 still advances.
                            if (num2 < this.name_input_btn_str_tbl[num6].Length)
                            {
                                this.__setColor(app, 16777215);
                                if ((num5 & 16384) != 0)
                                {
                                    this.__setColor(app, 16776960);
                                }
                                this.drawString_sub(app, this.name_input_btn_str_tbl[num6][num2], num4 + 77 + (j - 1) * 162, 114 + i * 110, 9);
                            }
                            num2++;
                        }
                    }
                }
            }
            else
            {
                // Background for the option panel: the first three left command buttons and the
                // top-right button, drawn plain with no highlight or touch area before the whole
                // screen is dimmed over them.
                for (int k = 0; k < 5; k++)
                {
                    for (int l = 0; l < 2; l++)
                    {
                        if (l == 0 && k < 3)
                        {
                            this.window_draw(app, num3, 94 + k * 110, 167, 86, KEY_DIR_2, 0, 100);
                            if (k < this.name_input_str_tbl.Length)
                            {
                                this.__setColor(app, 16777215);
                                if (this.name_input_str_tbl[k] == "ret")
                                {
                                    this.drawString_sub(app, "削除", num3 + KEY_DIR_16, 104 + k * 110, 8);
                                }
                                else
                                {
                                    this.drawString_sub(app, this.name_input_str_tbl[k], num3 + 83, 114 + k * 110, 1);
                                }
                            }
                        }
                        else if (k == 0)
                        {
                            this.window_draw(app, num3 + 745, 94 + k * 110, 167, 86, KEY_DIR_2, 0, 100);
                            if (k < this.name_input_str2_tbl.Length)
                            {
                                this.__setColor(app, 16777215);
                                this.drawString_sub(app, this.name_input_str2_tbl[k], num3 + 745 + 83, 114 + k * 110, 1);
                            }
                        }
                    }
                }
                // Dims the full screen behind the panel. Everything drawn after this line stays at
                // full brightness.
                this.fillRectRGB(-this.screen_ofx, 0, this.screen_width, this.screen_height, -1728053248, 0, 1);
                this.window_draw(app, 6, 8, 948, 74, 4, 1, 100);
                // Four option buttons from name_input_str3_tbl. Entries 0-2 go on right-column
                // rows 1-3 and entry 3 on left-column row 3. Their touch ids are 14-17, just below
                // the grid's ids of 18 and up.
                for (int m = 0; m < 4; m++)
                {
                    int num7 = KEY_DIR_2;
                    int gra = 0;
                    // genFlg chooses where focus sits on this screen. When it is nonzero, the
                    // option button at selUse is highlighted; when it is 0, the grid cell at
                    // itemIdx is highlighted (see the check below).
                    if (app.selUse == m && app.genFlg != 0 && app.sys_save[KEY_DIR_17] != 0)
                    {
                        gra = 4;
                        num7 |= 16384;
                    }
                    int num8;
                    int num9;
                    if (m < 3)
                    {
                        num8 = m + 1;
                        num9 = num3 + 745;
                    }
                    else
                    {
                        num8 = 3;
                        num9 = num3;
                    }
                    this.window_draw(app, num9, 94 + num8 * 110, 167, 86, num7, gra, 100);
                    this.__setColor(app, 16777215);
                    if ((num7 & 16384) != 0)
                    {
                        this.__setColor(app, 16776960);
                    }
                    this.drawString_sub(app, this.name_input_str3_tbl[m], num9 + 83, 114 + num8 * 110, 9);
                    if (app.selGrp == 1)
                    {
                        this.sys_key_req(14 + m, num9, 94 + num8 * 110, 167, 86, 1, 2);
                    }
                }
                // selSys is the first character index shown on this grid. The table row is
                // name_input_mode + selOpt, so selOpt shifts which character set is shown.
                int num10 = app.selSys;
                for (int n = 0; n < 5; n++)
                {
                    for (int num11 = 0; num11 < 3; num11++)
                    {
                        int num5 = KEY_DIR_2;
                        int gra = 0;
                        if (app.itemIdx == n * 3 + num11 && app.selGrp < 2 && app.genFlg == 0 && app.sys_save[KEY_DIR_17] != 0)
                        {
                            num5 |= 16384;
                            gra = 4;
                        }
                        this.window_draw(app, num4 + num11 * 162, 94 + n * 110, 155, 86, num5, gra, 100);
                        if (app.selGrp == 1)
                        {
                            this.sys_key_req(18 + n * 3 + num11, num4 + num11 * 162, 94 + n * 110, 155, 86, 1, 2);
                        }
                        if (num10 < this.name_input_btn_str_tbl[app.name_input_mode + app.selOpt].Length)
                        {
                            this.__setColor(app, 16777215);
                            if ((num5 & 16384) != 0)
                            {
                                this.__setColor(app, 16776960);
                            }
                            this.drawString_sub(app, this.name_input_btn_str_tbl[app.name_input_mode + app.selOpt][num10], num4 + 77 + num11 * 162, 114 + n * 110, 9);
                        }
                        num10++;
                    }
                }
            }
            this.setFont(0, KEY_DIR_10);
            this.__setColor(app, 16777215);
            this.setShadowColor(app, 0);
            this.drawString_sub(app, "名前を決めてください", 480, KEY_DIR_2, 9);
            // Start x for the name line, placed left of the centre line x = 480 by an amount that
            // scales with the slot count.
            int num12 = 480 - KEY_DIR_10 * num / 4;
            for (int num11 = 0; num11 < num; num11++)
            {
                this.__setColor(app, 16777215);
                // The cursor blinks on for 10 ticks and off for 10 (sysTim/10 alternates parity).
                // While it shows, color 0 is set so a character in that slot draws over the block
                // in a different color.
                if (app.name_input_idx == num11 && app.sysTim / 10 % 2 == 0)
                {
                    this.drawString_sub(app, "■", num12, KEY_DIR_MENU, 8);
                    this.__setColor(app, 0);
                }
                // A slot holding -1 is empty. It draws nothing and does not move x, so the filled
                // characters pack together.
                if (app.input_name[num11] != -1)
                {
                    string text = name_str_tbl[app.input_name[num11]].ToString();
                    this.drawString_sub(app, text, num12, KEY_DIR_MENU, 8);
                    // Character indices 67 and above use two slots, so the loop skips the next
                    // slot. 67 is also the upper bound of group 2 in get_input_info.
                    if (app.input_name[num11] >= 67)
                    {
                        num11++;
                    }
                    // x advances by the measured width of the string rather than a fixed pitch.
                    num12 += get_str_width(text);
                }
            }
            app.sys_key_req_hosei_flg = 0;
            app.name_input_on_flg = 0;
            int selGrp2 = app.selGrp;
            // selGrp 4 shows the full-screen "cannot enter more" notice. Groups 2 and 3 (and
            // anything above 4) show a two-choice dialog: 2 uses the KEY_DIR_17 texts and any
            // other group uses the KEY_DIR_18 texts, with selAsk as the current choice.
            if (selGrp2 != 4)
            {
                if (selGrp2 >= 2)
                {
                    this.fillRectRGB(0, 0, 960, 640, 2130706432, 0, 1);
                    if (app.selGrp == 2)
                    {
                        this.sel_window_draw(app, 8, 205, this.menu_sel_str_tbl[KEY_DIR_17], this.menu_sel_ans_str_tbl[KEY_DIR_17], 2, app.selAsk, 14, 0);
                    }
                    else
                    {
                        this.sel_window_draw(app, 8, 205, this.menu_sel_str_tbl[KEY_DIR_18], this.menu_sel_ans_str_tbl[KEY_DIR_18], 2, app.selAsk, 14, 0);
                    }
                }
            }
            else
            {
                this.fillRectRGB(0, 0, 960, 640, 2130706432, 0, 1);
                this.window_draw(app, 8, 205, 944, 230, 8, 5, 100);
                this.__setColor(app, 16777215);
                this.drawString_sub(app, "これ以上入力できません！", 480, 307, 9);
                // Cycles five animation frames starting at pattern 355, one step every 4 ticks.
                this.draw_ptn(app, 214, 860, (355 + app.sysTim / 4 % 5));
                // A single touch area with id 14 covers the whole screen, so a tap anywhere
                // reaches the notice.
                this.sys_key_req(14, -this.screen_ofx, -this.screen_ofy, this.screen_width, this.screen_height, 1, 2);
            }
        }
        else
        {
            this.party_stat_draw(app, -1, -1, 0, 0, 0, 1);
            // Offers one choice per party member (player_max), with show_chr as the current one.
            this.sel_window_draw(app, 8, 205, this.menu_sel_str_tbl[KEY_DIR_16], this.menu_sel_ans_str_tbl[KEY_DIR_16], app.player_max, app.show_chr, 14, 0);
        }
    }

    /// <summary>
    /// Returns which button group a character index belongs to, and puts in btn_pos the row of
    /// name_input_btn_tbl[group] whose list holds that index. Indices 229-252 are forced into group
    /// 0 and 253-276 into group 1; otherwise the group is the first bound the index is below. For
    /// example, 30 gives group 1, 240 gives group 0, and 60 gives group 2.
    /// </summary>
    private int get_input_info(gameSystem.GameLib app, int moji_idx, out int btn_pos)
    {
        int num = 0;
        int num2 = 0;
        int num3 = 0;
        int[] array = new int[]
        {
            26,
            52,
            67,
            148,
            277,
            9999
        };
        int num4 = array.Length;
        for (num2 = 0; num2 < num4; num2++)
        {
            if ((num2 == 0 && moji_idx >= 229 && moji_idx < 253) || (num2 == 1 && moji_idx >= 253 && moji_idx < 277) || moji_idx < array[num2])
            {
                break;
            }
        }
        // For indices below 9999 the result is 0 to 5. Groups 2 and 5 have no button table, so for
        // them btn_pos stays -1.
        num = num2;
        btn_pos = -1;
        if (num != 2 && num != 5)
        {
            num4 = this.name_input_btn_tbl[num].Length;
            for (num2 = 0; num2 < num4; num2++)
            {
                int num5 = this.name_input_btn_tbl[num][num2].Length;
                for (num3 = 0; num3 < num5; num3++)
                {
                    if (this.name_input_btn_tbl[num][num2][num3] == moji_idx)
                    {
                        btn_pos = num2;
                        // Setting num2 to num4 ends the outer loop once the break leaves the inner
                        // one, so the first matching row wins. btn_pos stays -1 if no row holds
                        // the index.
                        num2 = num4;
                        break;
                    }
                }
            }
        }
        return num;
    }

    /// <summary>
    /// Inverse of the name_str_tbl[idx] lookup used when drawing the name. IndexOf returns -1 for a
    /// character not in the table, which is the same value an empty slot holds.
    /// </summary>
    private int get_char_to_idx(char moji)
    {
        return this.name_str_tbl.IndexOf(moji);
    }

    /// <summary>
    /// Empties all 50 history slots and resets the write index. Name marks are set to -1, which
    /// rireki_draw reads as an ordinary line.
    /// </summary>
    private void msg_rireki_init(GameLib app)
    {
        for (int i = 0; i < 50; i++)
        {
            app.scr_keep_msg[i] = string.Empty;
            app.scr_keep_name_idx[i] = -1;
        }
        app.keep_scr_name = string.Empty;
        app.scr_keep_msg_idx = 0;
    }

    /// <summary>
    /// Moves up to four pending lines from save_now_scr_msg into the history. Empty lines and lines
    /// that are a single space are skipped; nothing else is filtered out.
    /// </summary>
    private void msg_rireki_set(GameLib app)
    {
        for (int i = 0; i < 4; i++)
        {
            if (app.save_now_scr_msg[i] != string.Empty && app.save_now_scr_msg[i] != " ")
            {
                // History is full. Everything shifts one slot toward 0, dropping the oldest line
                // and freeing slot 49. With 50 lines stored, adding two lines drops the two
                // oldest.
                if (app.scr_keep_msg_idx == 50)
                {
                    for (int j = 1; j < 50; j++)
                    {
                        app.scr_keep_msg[j - 1] = app.scr_keep_msg[j];
                        app.scr_keep_name_idx[j - 1] = app.scr_keep_name_idx[j];
                    }
                    app.scr_keep_msg_idx--;
                }
                app.scr_keep_msg[app.scr_keep_msg_idx] = app.save_now_scr_msg[i];
                app.scr_keep_name_idx[app.scr_keep_msg_idx] = -1;
                if (i == 0)
                {
                    app.scr_keep_name_idx[app.scr_keep_msg_idx] = 1;
                    app.keep_scr_name = app.save_now_scr_msg[i];
                }
                app.save_now_scr_msg[i] = string.Empty;
                app.scr_keep_msg_idx++;
            }
            // now_scr_msg and key_zero_cnt_time are cleared for all four lines, even skipped ones.
            app.now_scr_msg[i] = string.Empty;
            app.key_zero_cnt_time = 0;
        }
    }

    private void rireki_init(GameLib app)
    {
        app.itemIdx = 0;
        // itemIdxSta is a scroll offset in pixels, 32 per line, with 17 lines visible. The view
        // opens on the newest lines: with 30 lines stored the offset is (30-17)*32 = 416. With 17
        // or fewer lines it clamps to 0.
        app.itemIdxSta = (app.scr_keep_msg_idx - 17) * 32;
        if (app.itemIdxSta < 0)
        {
            app.itemIdxSta = 0;
        }
        app.sftKeyChg2 = 0;
        app.sftKeyChg = 0;
        app.rireki_disp_flg = 1;
        app.genCnt = 0;
        // genFlg 10 starts the fade-in that rireki_draw counts down before it accepts any input.
        app.genFlg = 10;
        app.menu_title = "履歴";
    }

    private void rireki_draw(GameLib app)
    {
        int num = 0;
        int num2 = 0;
        int num3 = 0;
        int num4 = 0;
        int num5 = 0;
        app.not_key_zero_cnt_time = 3;
        app.key_zero_cnt_time = 0;
        app.scr_msg_draw_cnt_old = (app.scr_msg_draw_cnt = 0);
        // Clears bit 1 and sets bit 32 of sys_window_flg on every frame the history is open.
        this.shared_data.sys_window_flg &= -2;
        this.shared_data.sys_window_flg |= 32;
        // Fade-in frames: shading grows 8 per frame, from 8 after the first decrement up to 80,
        // which matches the steady shade drawn below. Drag tracking is reset on the last fade
        // frame, and no input is read until the fade ends.
        if (app.genFlg > 0)
        {
            app.genFlg--;
            this.fillRectGradationRGB(-this.screen_ofx, -this.screen_ofy, this.screen_width, this.screen_height, 0, 0, (10 - app.genFlg) * 8, (10 - app.genFlg) * 8, 0);
            if (app.genFlg == 0)
            {
                this.double_touch_init(false);
            }
            this.cock_waku_draw(app, 0);
            return;
        }
        this.fillRectGradationRGB(-this.screen_ofx, -this.screen_ofy, this.screen_width, this.screen_height, 0, 0, 80, 80, 0);
        int num9 = (app.itemIdxSta + app.itemIdx) / 32;
        int num10 = (app.itemIdxSta + app.itemIdx) % 32;
        int num11 = 17;
        if (num10 != 0)
        {
            num11++;
        }
        this.setClipPush();
        // The clip keeps the shifted lines inside the 800x552 text area.
        this.setClip(120, 28, 800, 552);
        for (int i = 0; i < num11; i++)
        {
            if (i >= app.scr_keep_msg_idx)
            {
                break;
            }
            this.__setColor(app, 16777215);
            if (app.scr_keep_name_idx[i + num9] != -1)
            {
                this.__setColor(app, 16776960);
            }
            this._drawString(app.scr_keep_msg[i + num9], 124, 28 + 32 * i - num10);
        }
        this.setClipPop();
        // The scroll bar and drag area appear only once the history holds at least 17 lines. The
        // bar's content height is 32 per line against a 544-pixel view (17*32).
        if (app.scr_keep_msg_idx >= 17)
        {
            this.draw_item_bar_analog(app, 892, 92, 382, app.scr_keep_msg_idx * 32, 544, app.itemIdxSta + app.itemIdx);
            this.drag_area_set(0, 0 - this.screen_ofx, 0 - this.screen_ofy, 860 + this.screen_ofx, this.screen_height, 0, 0, 0, 0, 0, 0, 0, 0);
        }
        app.sftKeyChg = 3;
        // Closing the history plays a sound and clears rireki_disp_flg. If Scr_lock_chk passes,
        // sftKeyChg2 is set to 41.
        if ((app.joyTrg & 256L) != 0L)
        {
            this.snd_req_sub(app, 23, 1);
            app.rireki_disp_flg = 0;
            if (this.Scr_lock_chk(app))
            {
                app.sftKeyChg = 0;
                app.sftKeyChg2 = 41;
            }
        }
        else
        {
            // num2 returns the drag distance and num12 the drag state. While a drag is live,
            // itemIdx holds the negated distance as a preview on top of itemIdxSta.
            int num12 = this.drag_ctrl(0, out num, out num2, out num3, out num4, out num5, true, 7, 6);
            if (num2 != 0 || app.genCnt != 0)
            {
                if (app.genCnt != 0)
                {
                    if (this.drag_start_y[0] != -1)
                    {
                        app.genCnt = 0;
                    }
                    else
                    {
                        // Momentum is fixed-point with a scale of 65535, and a positive genCnt
                        // lowers the offset. Each frame it keeps 85% and stops once it falls to 5
                        // pixels per frame or less. For example, 20*65535 moves 20, then 17, 14,
                        // 12, 10, 8, 7, then stops. A new touch (drag_start_y not -1) cancels it
                        // at once.
                        app.itemIdxSta += (short)(app.genCnt * -1 / 65535);
                        app.genCnt = app.genCnt * 85 / 100;
                        if (app.genCnt / 65535 <= 5 && app.genCnt / 65535 >= -5)
                        {
                            app.genCnt = 0;
                        }
                    }
                    // Both edges clamp the same way: zero the momentum and the preview, and reset
                    // the drag origin so the next drag starts from the clamped spot. The lower
                    // limit for the offset is lines*32-544.
                    if (app.itemIdxSta + app.itemIdx < 0)
                    {
                        app.itemIdxSta = (app.itemIdx = 0);
                        app.genCnt = 0;
                        this.drag_ctrl_start_pos_set(0, 0, 0);
                    }
                    else if (app.itemIdxSta + app.itemIdx + 544 > app.scr_keep_msg_idx * 32)
                    {
                        app.itemIdxSta = (short)(app.scr_keep_msg_idx * 32 - 544);
                        app.itemIdx = 0;
                        app.genCnt = 0;
                        this.drag_ctrl_start_pos_set(0, 0, 0);
                    }
                }
                else
                {
                    num2 *= -1;
                    app.itemIdx = (short)num2;
                    switch (num12)
                    {
                        // State 0 commits the preview distance into itemIdxSta and then clamps it.
                        case 0:
                            app.itemIdxSta += (short)(app.itemIdx);
                            app.itemIdx = 0;
                            if (app.itemIdxSta < 0)
                            {
                                app.itemIdxSta = 0;
                            }
                            else if (app.itemIdxSta + 544 > app.scr_keep_msg_idx * 32)
                            {
                                app.itemIdxSta = (short)(app.scr_keep_msg_idx * 32 - 544);
                            }
                            break;
                        // State 1 keeps the preview and only clamps when the combined position
                        // passes an edge.
                        case 1:
                            if (app.itemIdxSta + app.itemIdx < 0)
                            {
                                app.itemIdxSta = (app.itemIdx = 0);
                                this.drag_ctrl_start_pos_set(0, 0, 0);
                            }
                            else if (app.itemIdxSta + app.itemIdx + 544 > app.scr_keep_msg_idx * 32)
                            {
                                app.itemIdxSta = (short)(app.scr_keep_msg_idx * 32 - 544);
                                app.itemIdx = 0;
                                this.drag_ctrl_start_pos_set(0, 0, 0);
                            }
                            break;
                        default:
                            switch (num12)
                            {
                                case 6:
                                case 7:
                                case 8:
                                case 9:
                                    // States 6-9 and 14-17 start momentum of 20, 30, 40 or 50
                                    // pixels per frame, in opposite directions. The preview is
                                    // committed first so the glide starts from where the finger
                                    // left.
                                    app.genCnt = -(20 + (num12 - 6) * 10) * 65535;
                                    app.itemIdxSta += (short)(app.itemIdx);
                                    app.itemIdx = 0;
                                    break;
                                default:
                                    if (num12 >= 14 && num12 <= 17)
                                    {
                                        app.genCnt = (20 + (num12 - 14) * 10) * 65535;
                                        app.itemIdxSta += (short)(app.itemIdx);
                                        app.itemIdx = 0;
                                    }
                                    break;
                            }
                            break;
                    }
                }
            }
            else
            {
                if ((app.joy & 4503599627370496L) != 0L)
                {
                    // While the analog bar is held, its cursor position is scaled to 0..65535 and
                    // then mapped onto the full scroll range. With 30 lines, a half-way cursor
                    // gives about 416*32767/65535 = 207.
                    int width = this.get_analog_item_bar_cur_pos(app, 92 + 32, 382 - 65, 0, 2) * 65535 / (382 - 65);
                    app.itemIdxSta = (short)((app.scr_keep_msg_idx - 17) * 32 * width / 65535);
                    if (app.itemIdxSta < 0)
                    {
                        app.itemIdxSta = 0;
                    }
                }
                else if (app.scr_keep_msg_idx > 17)
                {
                    // Key scrolling moves one 32-pixel line and wraps. Bit 1 at the top jumps to
                    // the newest lines, and bit 8 at the bottom jumps to offset 0. It works only
                    // when more than 17 lines are stored.
                    if ((app.joyCnt & 1L) != 0L)
                    {
                        if (app.itemIdxSta > 0)
                        {
                            app.itemIdxSta -= 32;
                            if (app.itemIdxSta < 0)
                            {
                                app.itemIdxSta = 0;
                            }
                        }
                        else
                        {
                            app.itemIdxSta = (short)((app.scr_keep_msg_idx - 17) * 32);
                            if (app.itemIdxSta < 0)
                            {
                                app.itemIdxSta = 0;
                            }
                        }
                        app.itemIdx = 0;
                    }
                    else if ((app.joyCnt & 8L) != 0L)
                    {
                        if (app.itemIdxSta + 544 == app.scr_keep_msg_idx * 32)
                        {
                            app.itemIdxSta = 0;
                        }
                        else
                        {
                            app.itemIdxSta += 32;
                            if (app.itemIdxSta + 544 > app.scr_keep_msg_idx * 32)
                            {
                                app.itemIdxSta = (short)(app.scr_keep_msg_idx * 32 - 544);
                            }
                        }
                        app.itemIdx = 0;
                    }
                }
            }
        }
        this.cock_waku_draw(app, 0);
    }

    /// <summary>
    /// Passes a fixed 4, along with group 0 and the caller's selection, to sel_ctrl_init.
    /// </summary>
    private void kakin_sel_ctrl_init(GameLib app, int sel)
    {
        ushort pos = 4;
        this.sel_ctrl_init(app, 0, sel, pos);
    }

    /// <summary>
    /// Stores name for character chr as name_str_tbl indices in its ten two-byte slots at
    /// scr_flg[1352 + chr * 20], low byte first. A code of 67 or more takes two slots, the second
    /// left empty; empty slots are -1, and characters missing from the table are dropped.
    /// </summary>
    private void name_data_set(GameLib app, string name, int chr)
    {
        short[] work = new short[10];
        int pos = 0;
        for (int i = 0; i < 10; i++)
        {
            work[i] = -1;
        }
        for (int i = 0; i < name.Length && pos < 10; i++)
        {
            int code = this.get_char_to_idx(name[i]);
            if (code < 0)
            {
                continue;
            }
            if (code >= 67 && pos >= 9)
            {
                break;
            }
            work[pos] = (short)code;
            pos += (code >= 67) ? 2 : 1;
        }
        for (int i = 0; i < 10; i++)
        {
            app.scr_flg[1352 + chr * 20 + i * 2] = (sbyte)(work[i] & 255);
            app.scr_flg[1352 + chr * 20 + i * 2 + 1] = (sbyte)((work[i] >> 8) & 255);
        }
    }

    /// <summary>
    /// Rebuilds ply_name_tbl[chr] from the codes name_data_set stored.
    /// </summary>
    private void name_str_set(GameLib app, int chr)
    {
        System.Text.StringBuilder name = new System.Text.StringBuilder();
        int sub = 1352 + chr * 20;
        for (int pos = 0; pos < 10; pos++)
        {
            int code = (short)((app.scr_flg[sub + pos * 2] & 255) | ((app.scr_flg[sub + pos * 2 + 1] & 255) << 8));
            if (code >= 0 && code < this.name_str_tbl.Length)
            {
                name.Append(this.name_str_tbl[code]);
                if (code >= 67)
                {
                    pos++;
                }
            }
        }
        app.ply_name_tbl[chr] = name.ToString();
    }

    /// <summary>
    /// The entered name of character chr, or its default name while it has none.
    /// </summary>
    private string get_chr_name(GameLib app, int chr)
    {
        if (chr >= 0 && chr < app.ply_name_tbl.Length && !string.IsNullOrEmpty(app.ply_name_tbl[chr]))
        {
            return app.ply_name_tbl[chr];
        }
        if (chr >= 0 && chr < this.chr_name_tbl.Length)
        {
            return this.chr_name_tbl[chr];
        }
        return string.Empty;
    }
}
