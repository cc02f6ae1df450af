/*
 * Keeps inventory counts and weapon entries, checks what a character has equipped, drives
 * full-screen transition effects and parses event field map tables out of the script byte buffer.
 * item_chk adds, removes or queries an item, then reports the result through scr_flg[2] and resets
 * the shared item_chk_cnt. efe_set loads the effect state on app, efe_draw renders one frame from
 * that state, and disp_efe_ctrl counts the timer down once per frame and acts when it reaches
 * zero. efe_wait_set uses these to close an iris on the player, do a pending warp and then open
 * the iris again. calc_eve_field_map_tbl reads 16-bit script words up to a label marker, either
 * measuring row and column counts or filling eve_field_map_tbl.
 */
using UnityEngine;

public partial class gameSystem
{
	private short[][][]	eve_field_map_tbl;
    /// <summary>
    /// flg picks the mode: 1 and 4 add, 0 removes, 2 and 3 only query. Modes 2 and 3 skip the name
    /// and code export below. Stackable items (below 100, or 354 and up) are counted in scr_flg
    /// slots, while 100..353 are weapons held as separate entries through the weapon helpers.
    /// Returns 1, or 0 when nothing is held or, for a query, fewer than item_chk_cnt are held.
    /// </summary>
    private int item_chk(gameSystem.GameLib app, int num, int flg)
    {
        int index;
        int wep_idx = -1;
        int cnt;
        int flg_base;
        // item_no holds the item number, taken again below if num is replaced, while num may be
        // rebased into a flag offset.
        int item_no = num;
        int j;
        int result = 1;
        int have_num = 0;
        int stat = 0;
        // Default stack cap. Every stored count is clamped to max_num, so it always fits in the
        // sbyte flag slot.
        int max_num = 99;
        flg_base = 720;
        if (flg == 1 || flg == 4)
        {
            // In add modes a zero item number is read from scr_hensu[302]. That slot is then
            // cleared, so each stored number is used only once.
            if (num == 0)
            {
                num = app.scr_hensu[302];
                item_no = num;
                app.scr_hensu[302] = 0;
            }
        }
        // For 354..572 the cap drops by what get_have_item_num reports, so the two counts together
        // stay within 99. For example, a report of 3 gives a cap of 96.
        if (num >= 354 && num < 573)
        {
            max_num = 99 - get_have_item_num(app, item_no, 2);
        }
        // Numbers from 573 up are stored from scr_flg[600], so 575 uses scr_flg[602]. All others
        // use scr_flg[720 + num].
        if (num >= 573)
        {
            flg_base = 600;
            num -= 573;
        }
        if (flg == 1 || flg == 4)
        {
            if (app.item_chk_cnt > 0)
            {
                // A new item below 100 or from 573 up is added to the have-item list when its slot
                // is empty or the list check finds it missing. Items 354..572 are never added
                // here.
                if (app.scr_flg[flg_base + num] == 0 || have_item_list_chk(app, item_no) == 0)
                {
                    if (item_no < 100 || item_no >= 573)
                    {
                        have_item_list_add(app, item_no);
                    }
                }
                // Weapons are added one entry per count, clamped to the free slots. For example,
                // with a maximum of 50 and 48 held, a request for 5 adds 2. When already full the
                // loop does not run, wep_idx stays -1 and tbox_wep_idx becomes 0.
                if (item_no >= 100 && item_no < 354)
                {
                    cnt = app.item_chk_cnt;
                    if (get_have_wep_num(app) + cnt > get_now_wep_have_max(app))
                    {
                        cnt = get_now_wep_have_max(app) - get_have_wep_num(app);
                    }
                    index = 0;
                    while (index < cnt)
                    {
                        // Mode 4 rebuilds the parameter block on every pass, so each weapon gets
                        // its own random value in field 2, taken from KEY_DIR_13 plus srnd modulo
                        // 5.
                        if (flg == 4)
                        {
                            for (j = 0; j < app.tbox_wep_param.Length; j++)
                            {
                                app.tbox_wep_param[j] = 0;
                            }
                            app.tbox_wep_param[0] = 1;
                            app.tbox_wep_param[1] = 0;
                            app.tbox_wep_param[2] = (short)(KEY_DIR_13 + srnd(app) % 5);
                            app.tbox_wep_param[3] = 1;
                        }
                        // A nonzero tbox_wep_param[0] means fields 1..9 are passed as the weapon's
                        // parameters. Otherwise the weapon is added with an empty parameter array.
                        if (app.tbox_wep_param[0] != 0)
                        {
                            wep_idx = add_have_wep_item(app, item_no, 0, new short[]
                            {
                                app.tbox_wep_param[1],
                                app.tbox_wep_param[2],
                                app.tbox_wep_param[3],
                                app.tbox_wep_param[4],
                                app.tbox_wep_param[5],
                                app.tbox_wep_param[6],
                                app.tbox_wep_param[7],
                                app.tbox_wep_param[8],
                                app.tbox_wep_param[9]
                            });
                        }
                        else
                        {
                            wep_idx = add_have_wep_item(app, item_no, 0, new short[0]);
                        }
                        index++;
                    }
                    // Clearing the marker stops a later add from reusing these parameters.
                    // tbox_wep_idx stores the last returned index plus one, so 0 means nothing was
                    // added.
                    app.tbox_wep_param[0] = 0;
                    app.tbox_wep_idx = (short)(wep_idx + 1);
                }
                else
                {
                    // The count is stored as an sbyte, and masking with 255 reads it as 0..255
                    // before the requested amount is added.
                    cnt = (int)(app.scr_flg[flg_base + num] & 255) + app.item_chk_cnt;
                    if (cnt > max_num)
                    {
                        cnt = max_num;
                    }
                    app.scr_flg[flg_base + num] = (sbyte)cnt;
                }
            }
        }
        else if (flg == 0 && app.item_chk_cnt > 0)
        {
            // Removal only touches stackable counts. Weapon entries are not removed by this path.
            if (item_no < 100 || item_no >= 354)
            {
                cnt = (int)(app.scr_flg[flg_base + num] & 255) - app.item_chk_cnt;
                // A count that falls to zero or below clears the slot. For items below 100 or from
                // 573 up it also calls have_item_list_reset.
                if (cnt <= 0)
                {
                    app.scr_flg[flg_base + num] = 0;
                    if (item_no < 100 || item_no >= 573)
                    {
                        have_item_list_reset(app);
                    }
                }
                else
                {
                    // The cap is applied on removal too, so a 354..572 stack above its lowered cap
                    // is cut down to it.
                    if (cnt > max_num)
                    {
                        cnt = max_num;
                    }
                    app.scr_flg[flg_base + num] = (sbyte)cnt;
                }
            }
        }
        // Add and remove modes set chrMakChk and put the item's display name in
        // code_put_work_str[0]. For weapons the name comes from the entry just added, and it is
        // set only if one was added.
        if (flg != 2 && flg != 3)
        {
            app.chrMakChk = true;
            if (item_no >= 100 && item_no < 354)
            {
                if (wep_idx >= 0)
                {
                    app.code_put_work_str[0] = get_have_wep_name_code(app, wep_idx, 1);
                }
            }
            else
            {
                app.code_put_work_str[0] = item_nam_tbl[item_no];
            }
            // Finds the first item_base_tbl entry above item_no and steps back one to get the
            // category. If item_no exceeds all five entries, the last one is used. item_no must be
            // at least item_base_tbl[0].
            index = 0;
            while (index < 5)
            {
                if (item_no < item_base_tbl[index])
                {
                    break;
                }
                index++;
            }
            // Packs the category in the high byte and the offset within the category in the low
            // byte. With hypothetical bases 0 and 100, item 105 gives 1 << 8 | 5 = 261.
            app.scr_hensu[288] = (short)((index - 1 << 8 | item_no - item_base_tbl[index - 1]));
        }
        // For weapons the status uses the total number of weapons held, not copies of this one: 2
        // when at the slot maximum, 1 when any are held, otherwise 0 with result 0.
        if (item_no >= 100 && item_no < 354)
        {
            index = get_have_wep_num(app);
            if (index >= get_now_wep_have_max(app))
            {
                stat = 2;
            }
            else if (index > 0)
            {
                stat = 1;
            }
            else
            {
                result = 0;
            }
            have_num = index;
            if (flg == 2 || flg == 3)
            {
                if (have_num < app.item_chk_cnt)
                {
                    result = 0;
                }
            }
        }
        else
        {
            // For stackables the status is 2 at or above the cap, 1 when any are held, otherwise 0
            // with result 0.
            if (app.scr_flg[flg_base + num] >= max_num)
            {
                stat = 2;
            }
            else if (app.scr_flg[flg_base + num] > 0)
            {
                stat = 1;
            }
            else
            {
                result = 0;
            }
            have_num = app.scr_flg[flg_base + num];
            if (flg == 2 && have_num < app.item_chk_cnt)
            {
                result = 0;
            }
            else if (flg == 3 && app.scr_flg[flg_base + num] + app.item_chk_cnt > max_num)
            {
                stat = 2;
            }
        }
        // Publishes the status for script use. item_chk_cnt goes back to 1 after every call, so a
        // caller must set it again before each counted request.
        app.scr_flg[2] = (sbyte)stat;
        app.item_chk_cnt = 1;
        return result;
    }

    private void draw_item_bar_sub(gameSystem.GameLib app, int x, int y, int idx, int dsp_max, int line_max, int retu, int all_ht)
    {
    }

    private void cur_disp(gameSystem.GameLib app, int x, int y, int wh, int ht, int mode)
    {
    }

    private void tr_gauge_add(gameSystem.GameLib app, int add, int idx)
    {
    }

    /// <summary>
    /// Routes by item range: below 354 to the weapon check, 354..423 to the armor check, and
    /// everything else to ace_soubi_chk. Weapon and armor checks return 0 or 1.
    /// </summary>
    private int chr_soubi_chk(gameSystem.GameLib app, int idx, int item_no)
    {
        int cnt = 0;
        if (item_no < 354)
        {
            cnt = chr_wep_chk(app, idx, item_no);
        }
        else
        {
            if (item_no < 424)
            {
                cnt = chr_amr_chk(app, idx, item_no);
            }
            else
            {
                cnt = ace_soubi_chk(app, idx, item_no);
            }
        }
        return cnt;
    }

    /// <summary>
    /// scr_hensu[269 + idx] gives the character number for party slot idx, and scr_hensu[514 +
    /// that] holds its equipped weapon. In battle only slots below btl_ply_max are checked, so
    /// other slots return 0.
    /// </summary>
    private int chr_wep_chk(gameSystem.GameLib app, int idx, int wep_no)
    {
        int cnt = 0;
        if (!app.battle_flg || idx < app.btl_ply_max)
        {
            if ((int)app.scr_hensu[514 + app.scr_hensu[269 + idx]] == wep_no)
            {
                cnt++;
            }
        }
        return cnt;
    }

    /// <summary>
    /// Works like chr_wep_chk, but reads the equipped armor from scr_hensu[522 + character number].
    /// </summary>
    private int chr_amr_chk(gameSystem.GameLib app, int idx, int amr_no)
    {
        int cnt = 0;
        if (!app.battle_flg || idx < app.btl_ply_max)
        {
            if ((int)app.scr_hensu[522 + app.scr_hensu[269 + idx]] == amr_no)
            {
                cnt++;
            }
        }
        return cnt;
    }

    /// <summary>
    /// Works like chr_amr_chk over the four accessory slots (soubi_idx_tbl[2..5]), counting each
    /// slot that holds ace_no.
    /// </summary>
    private int ace_soubi_chk(gameSystem.GameLib app, int idx, int ace_no)
    {
        int cnt = 0;
        if (!app.battle_flg || idx < app.btl_ply_max)
        {
            for (int i = 2; i < 6; i++)
            {
                if ((int)app.scr_hensu[soubi_idx_tbl[i] + app.scr_hensu[269 + idx]] == ace_no)
                {
                    cnt++;
                }
            }
        }
        return cnt;
    }

    /// <summary>
    /// time is doubled because disp_efe_ctrl removes one tick per call, so an effect set with 4
    /// runs 8 frames. For the iris flags (KEY_DIR_SC_UP and 11), spd and bg carry the center x and
    /// y. A value of 9999 selects 480 or 320, and 9998 selects the center of character v2_scr_chr
    /// relative to the current scroll.
    /// </summary>
    private void efe_set(gameSystem.GameLib app, int flg, int time, int spd, int bg, int key_wait)
    {
        time *= 2;
        if (flg == KEY_DIR_SC_UP || flg == 11)
        {
            if (spd == 9999)
            {
                spd = 480;
            }
            else if (spd == 9998)
            {
                spd = app.gchr_x[app.v2_scr_chr] + app.gchr_atr_size_x[app.v2_scr_chr] / 2 - app.scr_now_x;
            }
            if (bg == 9999)
            {
                bg = 320;
            }
            else if (bg == 9998)
            {
                bg = app.gchr_y[app.v2_scr_chr] + app.gchr_atr_size_y[app.v2_scr_chr] / 2 - app.scr_now_y;
            }
        }
        app.efe_draw_flg = flg;
        app.efe_draw_st_time = (app.efe_draw_time = time);
        app.efe_draw_spd = spd;
        app.efe_draw_next_bg = bg;
        // This check comes after bg is stored and applies to every flag. bg 9 takes the next
        // background value from scr_hensu[1090].
        if (bg == 9)
        {
            app.efe_draw_next_bg = app.scr_hensu[1090];
        }
        app.efe_draw_key_wait = key_wait;
        int i;
        // Each of the KEY_DIR_18 rows gets a random negative start and a speed that carries it
        // 1048 pixels from that start over the run. The speed is scaled by KEY_DIR_18 to keep
        // fractional precision, and efe_draw divides it back out.
        if (flg == 5 || flg == 4)
        {
            i = 0;
            while (i < KEY_DIR_18)
            {
                app.efe_draw_slide_x[i] = (short)(-(int)(KEY_DIR_26 + srnd(app) % KEY_DIR_16 * 5));
                app.efe_draw_slide_spd[i] = (short)(((int)(1048 - app.efe_draw_slide_x[i]) * KEY_DIR_18 / time));
                i++;
            }
        }
        else if (flg == KEY_DIR_6 || flg == KEY_DIR_5)
        {
            i = 0;
            while (i < KEY_DIR_2)
            {
                app.efe_draw_slide_x[i] = (short)(-(int)((short)(8 * i)));
                app.efe_draw_slide_spd[i] = (short)(1440 / time);
                i++;
            }
            i = KEY_DIR_2;
            while (i < KEY_DIR_18)
            {
                app.efe_draw_slide_x[i] = (short)(-128 + 8 * (i - KEY_DIR_2));
                app.efe_draw_slide_spd[i] = (short)(1440 / time);
                i++;
            }
        }
        else if (flg == KEY_DIR_SC_UP || flg == 11)
        {
            // The center now lives in efe_para_fix, so spd and next_bg are zeroed. The four
            // entries are per-frame growth rates for the top, bottom, left and right borders,
            // shifted up before dividing by time. time is forced to at least 1 so these divisions
            // never divide by zero.
            app.efe_draw_spd = (app.efe_draw_next_bg = 0);
            if (time <= 0)
            {
                time = 1;
            }
            app.efe_para_fix[0] = bg << KEY_DIR_SC_UP;
            app.efe_para_fix[0] /= time;
            app.efe_para_fix[1] = screen_height - bg << KEY_DIR_SC_UP;
            app.efe_para_fix[1] /= time;
            app.efe_para_fix[2] = spd << KEY_DIR_SC_UP;
            app.efe_para_fix[2] /= time;
            app.efe_para_fix[3] = screen_width - spd << KEY_DIR_SC_UP;
            app.efe_para_fix[3] /= time;
        }
        else if (flg == KEY_DIR_7)
        {
            // next_bg is reused as a 16.16 step per frame from the current zoom to spd/100, and
            // efe_para_fix[0] holds the starting zoom. For example, going from 1.0 to 150 over 20
            // frames gives 0.5 * 65536 / 20 = 1638 per frame.
            app.efe_draw_next_bg = (int)((spd / (float)100 - this.layer_zoom[1]) * 65536 / time);
            app.efe_para_fix[0] = (int)(this.layer_zoom[1] * 65536);
        }
    }

    /// <summary>
    /// Draws one frame of the current effect from the state set by efe_set. The elapsed frame count
    /// is always efe_draw_st_time minus efe_draw_time. The fill area defaults to 960x640 at the
    /// origin; when the screen is offset, it starts at the negated offset and uses the screen size.
    /// </summary>
    private void efe_draw(gameSystem.GameLib app)
    {
        int i;
        int len;
        int val;
        int ofs;
        int fill_ht;
        int ox = 0;
        int oy = 0;
        int width = 960;
        int height = 640;
        if (screen_ofx != 0)
        {
            ox = -screen_ofx;
            width = screen_width;
        }
        if (screen_ofy != 0)
        {
            oy = -screen_ofy;
            height = screen_height;
        }
        // In game phase KEY_DIR_20 the pending string canvas is flushed before the effect is drawn
        // over it.
        if (app.gamPha == KEY_DIR_20)
        {
            str_canvas_flush();
        }
        switch (app.efe_draw_flg)
        {
            case 10:
            case 1:
                fill_ht = screen_height;
                // The color fill shows while the halved timer, taken modulo twice spd, is below 2.
                // That is 4 frames in every 4 * spd frames, so spd 3 flashes 4 frames out of every
                // 12. spd must not be 0.
                if (app.efe_draw_time / 2 % (app.efe_draw_spd * 2) < 2)
                {
                    __setColor(app, this.col_tbl[app.efe_draw_next_bg]);
                    _fillRect(ox, oy, width, fill_ht);
                }
                // Asks for the map to be redrawn, so the area under the effect is rebuilt next
                // frame.
                app.map_rewrite_flg = 1;
                break;
            case 2:
                {
                    __setColor(app, 0);
                    // Each of the KEY_DIR_SC_UP bars sits flush right in its KEY_DIR_6-wide cell.
                    // Its width starts at the cell width minus 2 and shrinks by spd each elapsed
                    // frame, stopping at 0.
                    len = width / KEY_DIR_SC_UP - (app.efe_draw_st_time - app.efe_draw_time) * app.efe_draw_spd - 2;
                    if (len < 0)
                    {
                        len = 0;
                    }
                    // A nonzero next_bg limits the bars to that height instead of the full screen.
                    if (app.efe_draw_next_bg != 0)
                    {
                        height = app.efe_draw_next_bg;
                    }
                    i = 0;
                    while (i < KEY_DIR_SC_UP)
                    {
                        _fillRect(ox + (i * KEY_DIR_6 + KEY_DIR_6 - len), oy, len, height);
                        i++;
                    }
                    app.map_rewrite_flg = 1;
                    break;
                }
            case 3:
                {
                    __setColor(app, 0);
                    // The reverse of case 2: bars flush left that start 2 wide, grow by spd each
                    // frame and stop at the cell width.
                    len = (app.efe_draw_st_time - app.efe_draw_time) * app.efe_draw_spd + 2;
                    if (len > width / KEY_DIR_SC_UP)
                    {
                        len = width / KEY_DIR_SC_UP;
                    }
                    if (app.efe_draw_next_bg != 0)
                    {
                        height = app.efe_draw_next_bg;
                    }
                    i = 0;
                    while (i < KEY_DIR_SC_UP)
                    {
                        _fillRect(ox + i * KEY_DIR_6, oy, len, height);
                        i++;
                    }
                    app.map_rewrite_flg = 1;
                    break;
                }
            case 5:
                {
                    i = 0;
                    while (i < KEY_DIR_18)
                    {
                        __setColor(app, 0);
                        // val moves each row's stepped leading edge by slide_spd / KEY_DIR_18 per
                        // elapsed frame. The seven strips of different widths form the notched
                        // edge, and the last rectangle fills the row behind it.
                        val = app.efe_draw_slide_x[i] + 8 + (app.efe_draw_st_time - app.efe_draw_time) * app.efe_draw_slide_spd[i] / KEY_DIR_18;
                        _fillRect(ox + val, i * KEY_DIR_6, 8, 2);
                        _fillRect(ox + val, i * KEY_DIR_6 + 2, KEY_DIR_2, 3);
                        _fillRect(ox + val, i * KEY_DIR_6 + 5, KEY_DIR_10, 3);
                        _fillRect(ox + val, i * KEY_DIR_6 + 8, KEY_DIR_18, 4);
                        _fillRect(ox + val, i * KEY_DIR_6 + KEY_DIR_SC_UP, KEY_DIR_10, 3);
                        _fillRect(ox + val, i * KEY_DIR_6 + KEY_DIR_1, KEY_DIR_2, 3);
                        _fillRect(ox + val, i * KEY_DIR_6 + KEY_DIR_4, 8, 2);
                        _fillRect(ox + app.efe_draw_slide_x[i], i * KEY_DIR_6, 8 + (app.efe_draw_st_time - app.efe_draw_time) * app.efe_draw_slide_spd[i] / KEY_DIR_18, KEY_DIR_6);
                        i++;
                    }
                    break;
                }
            case 4:
                {
                    i = 0;
                    while (i < KEY_DIR_18)
                    {
                        __setColor(app, 0);
                        // The stepped edge is drawn to the left of val, and the row is then filled
                        // from val to the right edge. A negative remaining width is clamped to 0.
                        val = app.efe_draw_slide_x[i] + (app.efe_draw_st_time - app.efe_draw_time) * app.efe_draw_slide_spd[i] / KEY_DIR_18;
                        _fillRect(ox + val - 8, i * 8, 8, 1);
                        _fillRect(ox + val - KEY_DIR_2, i * 8 + 1, KEY_DIR_2, 1);
                        _fillRect(ox + val - KEY_DIR_10, i * 8 + 2, KEY_DIR_10, 1);
                        _fillRect(ox + val - KEY_DIR_18, i * 8 + 3, KEY_DIR_18, 1);
                        _fillRect(ox + val - KEY_DIR_10, i * 8 + 4, KEY_DIR_10, 1);
                        _fillRect(ox + val - KEY_DIR_2, i * 8 + 5, KEY_DIR_2, 1);
                        _fillRect(ox + val - 8, i * 8 + 6, 8, 1);
                        _fillRect(ox + val, i * 8, (width - val >= 0) ? (width - val) : 0, 8);
                        i++;
                    }
                    break;
                }
            case 6:
                {
                    __setColor(app, 0);
                    // Bands start one per elapsed frame from the top and, mirrored, from the
                    // bottom. A band's thickness grows by 2 each frame after it starts, up to
                    // KEY_DIR_6, and every band is also shifted up by the elapsed count, up to 14.
                    val = (screen_height + KEY_DIR_25) / KEY_DIR_26;
                    i = 0;
                    while (i < val)
                    {
                        if (1 + app.efe_draw_st_time - app.efe_draw_time <= i)
                        {
                            break;
                        }
                        len = 1 + (1 + app.efe_draw_st_time - app.efe_draw_time - i - 1) * 2;
                        if (len > KEY_DIR_6)
                        {
                            len = KEY_DIR_6;
                        }
                        ofs = 1 + app.efe_draw_st_time - app.efe_draw_time - 1;
                        if (ofs > 14)
                        {
                            ofs = 14;
                        }
                        _fillRect(ox, -screen_ofy + 14 + i * KEY_DIR_6 - ofs, width, len);
                        _fillRect(ox, 640 + screen_ofy - 6 - i * KEY_DIR_6 - ofs, width, len);
                        i++;
                    }
                    break;
                }
            case 8:
                {
                    __setColor(app, 0);
                    // 7864320 is 120 * 65536, so the border is (remaining / total) * 120 pixels,
                    // worked in 16.16. With a total of 8 and 4 remaining, 983040 * 4 / 65536 gives
                    // 60. The border shrinks from 120 toward 0.
                    len = app.efe_draw_time * (7864320 / app.efe_draw_st_time) / 65536;
                    i = 0;
                    while (i < 2)
                    {
                        _fillRect(ox, 0, width, len);
                        _fillRect(ox, 640 - len, width, len);
                        i++;
                    }
                    i = 0;
                    while (i < 2)
                    {
                        _fillRect(ox, len, len, 640 - len * 2);
                        _fillRect(ox + width - len, len, len, 640 - len * 2);
                        i++;
                    }
                    app.map_rewrite_flg = 1;
                    break;
                }
            case 9:
                {
                    __setColor(app, 0);
                    // Same arithmetic as case 8 but based on elapsed frames, so the border grows
                    // from 0 toward 120 as the effect runs.
                    len = (app.efe_draw_st_time - app.efe_draw_time) * (7864320 / app.efe_draw_st_time) / 65536;
                    i = 0;
                    while (i < 2)
                    {
                        _fillRect(ox, 0, width, len);
                        _fillRect(ox, 640 - len, width, len);
                        i++;
                    }
                    i = 0;
                    while (i < 2)
                    {
                        _fillRect(ox, len, len, 640 - len * 2);
                        _fillRect(ox + width - len, len, len, 640 - len * 2);
                        i++;
                    }
                    app.map_rewrite_flg = 1;
                    break;
                }
            case 11:
            case 12:
                {
                    __setColor(app, 0);
                    // For KEY_DIR_SC_UP the borders grow with elapsed frames and close in on the
                    // center. For the other flag they use the remaining frames and pull back. The
                    // +1 makes the first frame draw a visible border.
                    val = ((app.efe_draw_flg == KEY_DIR_SC_UP) ? (app.efe_draw_st_time - app.efe_draw_time) : app.efe_draw_time);
                    val++;
                    i = (int)(app.efe_para_fix[1] * val / 4096f);
                    len = (int)(app.efe_para_fix[3] * val / 4096f);
                    // Each border thickness is its efe_para_fix rate times the frame count,
                    // divided by 4096f. The rectangles are drawn top, bottom, left, right.
                    _fillRect(ox, oy, width, (int)(app.efe_para_fix[0] * val / 4096f));
                    _fillRect(ox, oy + height - i, width, i);
                    _fillRect(ox, oy, (int)(app.efe_para_fix[2] * val / 4096f), height);
                    _fillRect(ox + (width - len), oy, len, height);
                    break;
                }
            case 13:
            case 14:
                // The alpha step is worked out first with integer division, so the end value can
                // fall short of 255. With 20 frames the step is 12, which reaches 240.
                if (app.efe_draw_flg == KEY_DIR_SC_DN)
                {
                    val = 255 / app.efe_draw_st_time * app.efe_draw_time;
                }
                else
                {
                    i = app.efe_draw_st_time - app.efe_draw_time;
                    val = 255 / app.efe_draw_st_time * i;
                    if (val > 255)
                    {
                        val = 255;
                    }
                }
                // The blend mode is changed only for this fill and set back to 0 afterwards, and
                // i3d_flush pushes the draw out before later drawing.
                this.shared_data.alpha_mode = 2;
                if (app.efe_draw_next_bg != 0)
                {
                    height = app.efe_draw_next_bg;
                }
                // Black with val as the alpha in the high byte. A nonzero next_bg limits the fill
                // height as in the bar effects.
                fillRectRGB(ox, oy, width, height, 0 | (val & 255) << KEY_DIR_10, 0, 1);
                this.shared_data.alpha_mode = 0;
                i3d_flush(app);
                break;
            case 15:
            case 16:
                if (app.efe_draw_flg == KEY_DIR_1)
                {
                    val = 255 / app.efe_draw_st_time * app.efe_draw_time;
                }
                else
                {
                    i = app.efe_draw_st_time - app.efe_draw_time;
                    val = 255 / app.efe_draw_st_time * i;
                    if (val > 255)
                    {
                        val = 255;
                    }
                }
                this.shared_data.alpha_mode = 1;
                if (app.efe_draw_next_bg != 0)
                {
                    height = app.efe_draw_next_bg;
                }
                // Same fade arithmetic as case 13/14, but with white 0xFFFFFF and blend mode 1.
                fillRectRGB(ox, oy, width, height, 16777215 | (val & 255) << KEY_DIR_10, 0, 1);
                this.shared_data.alpha_mode = 0;
                i3d_flush(app);
                break;
            case 17:
            case 18:
                // The angle runs from 0 toward 180 over the effect. sin_get's result is treated as
                // 16.16, so spd is the peak alpha, reached at the midpoint.
                val = 180 / app.efe_draw_st_time * (app.efe_draw_st_time - app.efe_draw_time);
                val = app.efe_draw_spd * sin_get(val) / 65536;
                int color;
                if (app.efe_draw_flg == KEY_DIR_3)
                {
                    this.shared_data.alpha_mode = 2;
                    // For KEY_DIR_3 the color is the RGB in next_bg with blend mode 2. Otherwise
                    // it is white with mode 1. In both cases val goes in the high byte as alpha.
                    color = ((app.efe_draw_next_bg & 255 & 255 | ((app.efe_draw_next_bg >> 8 & 255 & 255) << 8) | ((app.efe_draw_next_bg >> KEY_DIR_2 & 255 & 255) << KEY_DIR_2) | ((val & 255) << KEY_DIR_10)));
                }
                else
                {
                    this.shared_data.alpha_mode = 1;
                    color = (16777215 | (val & 255) << KEY_DIR_10);
                }
                fillRectRGB(ox, oy, width, height, color, 0, 1);
                this.shared_data.alpha_mode = 0;
                i3d_flush(app);
                break;
            case 20:
                {
                    // Even rows grow in from the left and odd rows from the right. Each row is
                    // three strips whose extra widths of 8, 4 and 0 give a jagged edge, and the
                    // covered width grows by slide_spd each frame, with +1 so the first frame
                    // already shows.
                    __setColor(app, 0);
                    i = 0;
                    while (i < KEY_DIR_18)
                    {
                        if (i < KEY_DIR_2)
                        {
                            _fillRect(ox + app.efe_draw_slide_x[i], i * KEY_DIR_6, (app.efe_draw_st_time - app.efe_draw_time + 1) * app.efe_draw_slide_spd[i] + 8, 7);
                            _fillRect(ox + app.efe_draw_slide_x[i], i * KEY_DIR_6 + 7, (app.efe_draw_st_time - app.efe_draw_time + 1) * app.efe_draw_slide_spd[i] + 4, 7);
                            _fillRect(ox + app.efe_draw_slide_x[i], i * KEY_DIR_6 + 14, (app.efe_draw_st_time - app.efe_draw_time + 1) * app.efe_draw_slide_spd[i], 6);
                        }
                        else
                        {
                            _fillRect(ox + app.efe_draw_slide_x[i], i * KEY_DIR_6, (app.efe_draw_st_time - app.efe_draw_time + 1) * app.efe_draw_slide_spd[i], 6);
                            _fillRect(ox + app.efe_draw_slide_x[i], i * KEY_DIR_6 + 6, (app.efe_draw_st_time - app.efe_draw_time + 1) * app.efe_draw_slide_spd[i] + 4, 7);
                            _fillRect(ox + app.efe_draw_slide_x[i], i * KEY_DIR_6 + KEY_DIR_SC_DN, (app.efe_draw_st_time - app.efe_draw_time + 1) * app.efe_draw_slide_spd[i] + 8, 7);
                        }
                        i += 2;
                    }
                    i = 1;
                    while (i < KEY_DIR_18)
                    {
                        if (i < KEY_DIR_2)
                        {
                            _fillRect(ox + width + app.efe_draw_slide_x[i] * -1 - (app.efe_draw_st_time - app.efe_draw_time + 1) * app.efe_draw_slide_spd[i] - 8, i * KEY_DIR_6, (app.efe_draw_st_time - app.efe_draw_time + 1) * app.efe_draw_slide_spd[i] + 8, 7);
                            _fillRect(ox + width + app.efe_draw_slide_x[i] * -1 - (app.efe_draw_st_time - app.efe_draw_time + 1) * app.efe_draw_slide_spd[i] - 4, i * KEY_DIR_6 + 7, (app.efe_draw_st_time - app.efe_draw_time + 1) * app.efe_draw_slide_spd[i] + 4, 7);
                            _fillRect(ox + width + app.efe_draw_slide_x[i] * -1 - (app.efe_draw_st_time - app.efe_draw_time + 1) * app.efe_draw_slide_spd[i], i * KEY_DIR_6 + 14, (app.efe_draw_st_time - app.efe_draw_time + 1) * app.efe_draw_slide_spd[i], 6);
                        }
                        else
                        {
                            _fillRect(ox + width + app.efe_draw_slide_x[i] * -1 - (app.efe_draw_st_time - app.efe_draw_time + 1) * app.efe_draw_slide_spd[i], i * KEY_DIR_6, (app.efe_draw_st_time - app.efe_draw_time + 1) * app.efe_draw_slide_spd[i], 6);
                            _fillRect(ox + width + app.efe_draw_slide_x[i] * -1 - (app.efe_draw_st_time - app.efe_draw_time + 1) * app.efe_draw_slide_spd[i] - 4, i * KEY_DIR_6 + 6, (app.efe_draw_st_time - app.efe_draw_time + 1) * app.efe_draw_slide_spd[i] + 4, 7);
                            _fillRect(ox + width + app.efe_draw_slide_x[i] * -1 - (app.efe_draw_st_time - app.efe_draw_time + 1) * app.efe_draw_slide_spd[i] - 8, i * KEY_DIR_6 + KEY_DIR_SC_DN, (app.efe_draw_st_time - app.efe_draw_time + 1) * app.efe_draw_slide_spd[i] + 8, 7);
                        }
                        i += 2;
                    }
                    break;
                }
            case 19:
                {
                    // The reverse of case 20: the covered width of each row shrinks by slide_spd
                    // per elapsed frame, uncovering the screen from alternate sides.
                    __setColor(app, 0);
                    i = 0;
                    while (i < KEY_DIR_18)
                    {
                        if (i < KEY_DIR_2)
                        {
                            _fillRect(ox + app.efe_draw_slide_x[i], i * KEY_DIR_6, width + KEY_ALL_WORK_IDX - (app.efe_draw_st_time - app.efe_draw_time) * app.efe_draw_slide_spd[i] + 8, 7);
                            _fillRect(ox + app.efe_draw_slide_x[i], i * KEY_DIR_6 + 7, width + KEY_ALL_WORK_IDX - (app.efe_draw_st_time - app.efe_draw_time) * app.efe_draw_slide_spd[i] + 4, 7);
                            _fillRect(ox + app.efe_draw_slide_x[i], i * KEY_DIR_6 + 14, width + KEY_ALL_WORK_IDX - (app.efe_draw_st_time - app.efe_draw_time) * app.efe_draw_slide_spd[i], 6);
                        }
                        else
                        {
                            _fillRect(ox + app.efe_draw_slide_x[i], i * KEY_DIR_6, width + KEY_ALL_WORK_IDX - (app.efe_draw_st_time - app.efe_draw_time) * app.efe_draw_slide_spd[i], 6);
                            _fillRect(ox + app.efe_draw_slide_x[i], i * KEY_DIR_6 + 6, width + KEY_ALL_WORK_IDX - (app.efe_draw_st_time - app.efe_draw_time) * app.efe_draw_slide_spd[i] + 4, 7);
                            _fillRect(ox + app.efe_draw_slide_x[i], i * KEY_DIR_6 + KEY_DIR_SC_DN, width + KEY_ALL_WORK_IDX - (app.efe_draw_st_time - app.efe_draw_time) * app.efe_draw_slide_spd[i] + 8, 7);
                        }
                        i += 2;
                    }
                    i = 1;
                    while (i < KEY_DIR_18)
                    {
                        if (i < KEY_DIR_2)
                        {
                            _fillRect(ox - KEY_ALL_WORK_IDX + app.efe_draw_slide_x[i] * -1 + (app.efe_draw_st_time - app.efe_draw_time) * app.efe_draw_slide_spd[i], i * KEY_DIR_6, 1080 - (app.efe_draw_st_time - app.efe_draw_time) * app.efe_draw_slide_spd[i], 7);
                            _fillRect(ox - KEY_ALL_WORK_IDX + app.efe_draw_slide_x[i] * -1 + (app.efe_draw_st_time - app.efe_draw_time) * app.efe_draw_slide_spd[i] + 4, i * KEY_DIR_6 + 7, 1080 - (app.efe_draw_st_time - app.efe_draw_time) * app.efe_draw_slide_spd[i] - 4, 7);
                            _fillRect(ox - KEY_ALL_WORK_IDX + app.efe_draw_slide_x[i] * -1 + (app.efe_draw_st_time - app.efe_draw_time) * app.efe_draw_slide_spd[i] + 8, i * KEY_DIR_6 + 14, 1080 - (app.efe_draw_st_time - app.efe_draw_time) * app.efe_draw_slide_spd[i] - 8, 6);
                        }
                        else
                        {
                            _fillRect(ox - KEY_ALL_WORK_IDX + app.efe_draw_slide_x[i] * -1 + (app.efe_draw_st_time - app.efe_draw_time) * app.efe_draw_slide_spd[i] + 8, i * KEY_DIR_6, 1080 - (app.efe_draw_st_time - app.efe_draw_time) * app.efe_draw_slide_spd[i] - 8, 6);
                            _fillRect(ox - KEY_ALL_WORK_IDX + app.efe_draw_slide_x[i] * -1 + (app.efe_draw_st_time - app.efe_draw_time) * app.efe_draw_slide_spd[i] + 4, i * KEY_DIR_6 + 6, 1080 - (app.efe_draw_st_time - app.efe_draw_time) * app.efe_draw_slide_spd[i] - 4, 7);
                            _fillRect(ox - KEY_ALL_WORK_IDX + app.efe_draw_slide_x[i] * -1 + (app.efe_draw_st_time - app.efe_draw_time) * app.efe_draw_slide_spd[i], i * KEY_DIR_6 + KEY_DIR_SC_DN, 1080 - (app.efe_draw_st_time - app.efe_draw_time) * app.efe_draw_slide_spd[i], 7);
                        }
                        i += 2;
                    }
                    break;
                }
            case 21:
                // The zoom moves in a straight line from the start to the target, using the 16.16
                // values from efe_set. disp_efe_ctrl sets the exact target when the effect ends.
                this.layer_zoom[1] = (float)(app.efe_para_fix[0] / 65536f) + (float)(app.efe_draw_next_bg / 65536f) * (float)(app.efe_draw_st_time - app.efe_draw_time);
                break;
            case 22:
                // Animation frames advance every two ticks. Frames 0..2 draw nothing, frames 3..10
                // draw one cell of the sheet at a time, two cells per sheet row, stretched over
                // the screen, and from frame 11 the screen is filled black.
                i = (app.efe_draw_st_time - app.efe_draw_time) / 2;
                if (i >= 11)
                {
                    __setColor(app, 0);
                    _fillRect(0, 0, 960, 640);
                }
                else if (i >= 3)
                {
                    i -= 3;
                    SprReqSubF(shared_data.all_img[KEY_DIR_25], ox, oy, i % 2 * SYS_KEY_BUTTON_ON, i / 2 * 128, SYS_KEY_BUTTON_ON, 128, 0, 0, ((width + 2) / 256f), ((height + 2) / 128f), 0, -1, 0, 100, 100);
                }
                break;
        }
    }

    /// <summary>
    /// Call once per frame after efe_draw. Returns true on the call where the timer reaches zero.
    /// On the first call of some closing effects, scr_flg[59] is cleared, and scr_flg[177] is
    /// cleared too when it is 2.
    /// </summary>
    private bool disp_efe_ctrl(gameSystem.GameLib app)
    {
        bool result = false;
        if (app.efe_draw_time == app.efe_draw_st_time && (app.efe_draw_flg == 2 || app.efe_draw_flg == 4 || app.efe_draw_flg == 8 || app.efe_draw_flg == 11 || app.efe_draw_flg == KEY_DIR_SC_DN || app.efe_draw_flg == KEY_DIR_1 || app.efe_draw_flg == KEY_DIR_5))
        {
            app.scr_flg[59] = 0;
            if (app.scr_flg[177] == 2)
            {
                app.scr_flg[177] = 0;
            }
        }
        // One tick per call, which is why efe_set doubled the requested time.
        app.efe_draw_time--;
        if (app.efe_draw_time == 0)
        {
            result = true;
            // When these effects finish, not_flip_cnt is set to 1 and scr_flg[59] records the end:
            // 3 for KEY_DIR_2, 1 for the others.
            if (app.efe_draw_flg == 3 || app.efe_draw_flg == 6 || app.efe_draw_flg == 5 || app.efe_draw_flg == 9 || app.efe_draw_flg == KEY_DIR_SC_UP || app.efe_draw_flg == 14 || app.efe_draw_flg == KEY_DIR_2 || app.efe_draw_flg == KEY_DIR_6 || app.efe_draw_flg == KEY_DIR_8)
            {
                app.not_flip_cnt = 1;
                if (app.efe_draw_flg != KEY_DIR_2)
                {
                    app.scr_flg[59] = 1;
                }
                else
                {
                    app.scr_flg[59] = 3;
                }
            }
            else if (app.efe_draw_flg == KEY_DIR_7)
            {
                // Sets the exact target zoom, so drift from the per-frame steps does not remain. A
                // target of 100 also sets zoom_normal_flg.
                this.layer_zoom[1] = app.efe_draw_spd / (float)100;
                if (app.efe_draw_spd == 100)
                {
                    this.zoom_normal_flg = 1;
                }
            }
            // Bit 128 marks the effect as finished. The low seven bits are kept, so the finished
            // effect can still be found with & 127.
            app.efe_draw_flg |= 128;
            if (app.game_end_flg <= 1)
            {
                // Phase 1 was set by efe_wait_set(1), the closing iris. At its end the pending
                // warp runs, and enemies are reset and spawned when emy_pos_area_set returns
                // nonzero. x is then set back to -1 so the warp runs once. If scr_hensu[6] is 0,
                // the opening iris starts, which sets phase 3.
                if (app.efe_wait_pha == 1)
                {
                    app.efe_wait_pha = 2;
                    if (app.efe_wait_worp_x != -1)
                    {
                        chara_worp(app, app.efe_wait_worp_x, app.efe_wait_worp_y, app.efe_wait_worp_muki);
                        if (emy_pos_area_set(app, app.efe_wait_worp_x, app.efe_wait_worp_y) != 0)
                        {
                            emy_data_init(app, 1);
                            emy_all_pop(app);
                        }
                        app.efe_wait_worp_x = -1;
                    }
                    if (app.scr_hensu[6] == 0)
                    {
                        efe_wait_set(app, 3);
                    }
                }
                else if (app.efe_wait_pha == 3)
                {
                    // The end of the opening iris finishes the sequence and clears the effect flag
                    // completely.
                    app.efe_wait_pha = 0;
                    app.efe_draw_flg = 0;
                }
                // A queued game phase is applied once, and the queue then holds -1. If the effect
                // that just ended was 14, another KEY_DIR_SC_DN effect runs for 10 frames.
                if (app.efe_end_next_pha != 0)
                {
                    app.gamPha = app.efe_end_next_pha;
                    app.efe_end_next_pha = -1;
                    if ((app.efe_draw_flg & 127) == 14)
                    {
                        this.efe_set(app, KEY_DIR_SC_DN, 5, 0, 0, 0);
                    }
                }
            }
        }
        return result;
    }

    /// <summary>
    /// Finds the player's position on screen and starts an iris there. With split views
    /// (scr_hensu[290] above 0), it searches down from that index for the view whose scr_hensu[291
    /// + i] is the player and uses that view's scroll and offsets. Otherwise it uses character
    /// v2_scr_chr and the main scroll.
    /// </summary>
    private void efe_wait_set(gameSystem.GameLib app, int pha)
    {
        int x;
        int y;
        if (app.scr_hensu[290] > 0)
        {
            int scr_idx;
            int ply = app.plyIdx;
            for (scr_idx = app.scr_hensu[290]; scr_idx >= 0; scr_idx--)
            {
                if (app.scr_hensu[291 + scr_idx] == ply)
                {
                    break;
                }
            }
            x = app.gchr_x[ply] - app.v2_scr_x[scr_idx] + KEY_DIR_16 + app.v2_scr_ofs_x[scr_idx];
            y = app.gchr_y[ply] - app.v2_scr_y[scr_idx] + KEY_DIR_16 + app.v2_scr_ofs_y[scr_idx];
        }
        else
        {
            x = app.gchr_x[app.v2_scr_chr] - app.scr_now_x + KEY_DIR_16;
            y = app.gchr_y[app.v2_scr_chr] - app.scr_now_y + KEY_DIR_16;
        }
        // pha 1 closes the iris and marks the wait phase, and pha 3 opens it with flag 11. pha 4
        // closes it without touching efe_wait_pha, so disp_efe_ctrl does no warp afterwards. Any
        // other value only computes the position.
        switch (pha)
        {
            case 1:
                {
                    this.efe_set(app, KEY_DIR_SC_UP, 4, x, y, 0);
                    app.efe_wait_pha = 1;
                    break;
                }
            case 3:
                {
                    this.efe_set(app, 11, 4, x, y, 0);
                    app.efe_wait_pha = 3;
                    break;
                }
            case 4:
                {
                    this.efe_set(app, KEY_DIR_SC_UP, 4, x, y, 0);
                    break;
                }
        }
    }

    private bool isScrLabelData(gameSystem.GameLib app, int idx)
    {
        // A byte 255 followed by 252 marks a label, which ends the table that
        // calc_eve_field_map_tbl is reading. An index outside the checked range is never treated
        // as a label.
        return idx >= 0 && idx < 140998 && (app.scr_data[idx] & 255) == 255 && (app.scr_data[idx + 1] & 255) == 252;
    }

    private int getScrShortData(gameSystem.GameLib app, int idx)
    {
        int result = 0;
        if (idx >= 0 && idx < 140998)
        {
            // Reads a little-endian 16-bit word, so bytes 0x34 then 0x12 give 0x1234. An index
            // outside the checked range returns 0.
            result = (int)(app.scr_data[idx] & 255);
            result |= (int)((int)(app.scr_data[idx + 1] & 255) << 8);
        }
        return result;
    }

    private void init_eve_field_map_tbl(gameSystem.GameLib app)
    {
        this.eve_field_map_tbl = null;
    }

    private void delete_eve_field_map_tbl(gameSystem.GameLib app)
    {
        if (this.eve_field_map_tbl != null)
        {
            this.eve_field_map_tbl = null;
        }
    }

    /// <summary>
    /// Used in two passes. With mapNum -1 it only counts rows, raising itemMax, and fills paraMax
    /// with column counts. With a map number it writes every code into
    /// eve_field_map_tbl[mapNum][row][col], so that table must already be allocated to the measured
    /// size.
    /// </summary>
    private void calc_eve_field_map_tbl(gameSystem.GameLib app, int idx, ref int itemMax, ref int[] paraMax, int mapNum)
    {
        int ext = 0;
        int col = 0;
        int row = 0;
        int code = 0;
        while (!isScrLabelData(app, idx))
        {
            code = getScrShortData(app, idx);
            // Word 42405 ends a row. Its column count is stored when paraMax is given and the row
            // is below the incoming itemMax. For words 5, 7, 42405, 3, 42405, then a label,
            // paraMax gets 2 and 1, and the row count is 2.
            if (code == 42405)
            {
                if (paraMax != null && row < itemMax)
                {
                    paraMax[row] = col;
                }
                col = 0;
                row++;
            }
            else
            {
                // A word with any bit under 0xFE00 set takes the next word as well, ORed into it,
                // and the pair counts as one column. The stored value is cut to 16 bits.
                if ((code & 65024) != 0)
                {
                    idx += 2;
                    ext = getScrShortData(app, idx);
                    code |= ext;
                    if (mapNum != -1)
                    {
                        this.eve_field_map_tbl[mapNum][row][col] = (short)code;
                    }
                    col++;
                }
                else
                {
                    if (mapNum != -1)
                    {
                        this.eve_field_map_tbl[mapNum][row][col] = (short)code;
                    }
                    col++;
                }
            }
            idx += 2;
        }
        // itemMax only grows, so it holds the largest row count seen over several calls. Words
        // after the last row terminator are not counted as a row.
        if (itemMax < row)
        {
            itemMax = row;
        }
    }

    /// <summary>
    /// Script special function 0: the table at adr is a run of blocks, each closed by a label
    /// definition, and an empty block ends the run. Block k becomes eve_field_map_tbl[k], one row per
    /// event (16-bit words closed by 0xA5A5): the event number, then the values (areas and the
    /// like) it is shown for.
    /// </summary>
    private void make_eve_field_map_tbl(gameSystem.GameLib app, int adr)
    {
        int kind_max = 0;
        int idx = adr;
        int end = this.eve_field_map_blk_end(app, idx);
        while (end > idx)
        {
            kind_max++;
            idx = end + 3;
            end = this.eve_field_map_blk_end(app, idx);
        }
        this.eve_field_map_tbl = new short[kind_max][][];
        idx = adr;
        for (int k = 0; k < kind_max; k++)
        {
            int rows = 0;
            int[] cols = null;
            this.calc_eve_field_map_tbl(app, idx, ref rows, ref cols, -1);
            cols = new int[rows];
            this.calc_eve_field_map_tbl(app, idx, ref rows, ref cols, -1);
            this.eve_field_map_tbl[k] = new short[rows][];
            for (int r = 0; r < rows; r++)
            {
                this.eve_field_map_tbl[k][r] = new short[cols[r]];
            }
            this.calc_eve_field_map_tbl(app, idx, ref rows, ref cols, k);
            idx = this.eve_field_map_blk_end(app, idx) + 3;
        }
    }

    // Position of the label closing the block at idx, or idx when the block is empty or unclosed.
    private int eve_field_map_blk_end(gameSystem.GameLib app, int idx)
    {
        int pos = idx;
        while (pos < 140998 && !this.isScrLabelData(app, pos))
        {
            pos += 2;
        }
        return pos < 140998 ? pos : idx;
    }

    /// <summary>
    /// The first event of table kind, in table order, that lists value and whose done flag
    /// (scr_flg[230 + event]) is still clear; 9999 when there is none.
    /// </summary>
    private short chk_event(gameSystem.GameLib app, int kind, int value)
    {
        if (this.eve_field_map_tbl != null && kind >= 0 && kind < this.eve_field_map_tbl.Length)
        {
            foreach (short[] row in this.eve_field_map_tbl[kind])
            {
                if (row.Length == 0 || row[0] < 0 || row[0] >= 170 || app.scr_flg[230 + row[0]] != 0)
                {
                    continue;
                }
                for (int i = 1; i < row.Length; i++)
                {
                    if (row[i] == value)
                    {
                        return row[0];
                    }
                }
            }
        }
        return 9999;
    }
}
