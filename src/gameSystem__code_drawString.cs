/*
 * Parses one script string, gathering plain characters into a pending run that code_string_draw
 * paints at a running x and y, while %-codes change either drawing state or game state. put_cnt
 * picks the pass: 65534 runs state codes without drawing, 65535 draws and runs them, and smaller
 * values reveal only the first put_cnt characters while skipping most state codes. The string is
 * parsed again on later calls, so most state codes are guarded by per-code bits or one-shot flags
 * on app. Argument lists go through str_num_get and msg_cmd_get, which advance app.str_num_idx;
 * each case then sets pos to str_num_idx - 1.
 */
using System.Text;

public partial class gameSystem
{
	private int[]	item_base_tbl						= {0, 100, 354, 424, 573};	// placeholder: kinds 0-4 at the id ranges the code splits at (items, weapons, armour, accessories, key items); the later kinds unknown
	private int[]	map_escape_ex_idx_tbl				= {};
	private int[][]	map_escape_ex_tbl					= {};
	private int	scr_snd_memo;
    /// <summary>
    /// コード文字列描画メイン.
    /// </summary>
    /// <returns>1 if an effect or notice code was read, -1 at the end of the string, otherwise 0.</returns>
    /// <param name="app">Application.</param>
    /// <param name="menustr">Menustr.</param>
    /// <param name="start">Start.</param>
    /// <param name="len">Length.</param>
    /// <param name="x">The x coordinate.</param>
    /// <param name="y">The y coordinate.</param>
    /// <param name="put_flg">Put flag.</param>
    /// <param name="put_cnt">Put count.</param>
    private int _code_drawString(GameLib app, string menustr, int start, int len, int x, int y, int put_flg, int put_cnt)
    {
        int pos;
        int work;
        int count;
        // keta is never changed in this method, so NumKeta and StrKeta always receive 0 as their
        // digit-width argument here.
        int keta = 0;
        int mask;
        char code;
        char sub;
        int startX;
        int num;
        int value;
        int param3, param4, param5, param6, param7;
        int jmpMap, jmpLabel, jmpX, jmpY, jmpDir;
        int length;
        int color;
        int result;
        string text;
        int center;
        int effect;
        char ch;
        int idx;
        int target;
        int posX, posY;
        int subX, subY;
        int dir;
        int pointCnt;
        int actFlg;
        int loopFlg;
        int moveIdx;
        bool parsing, seeking;
        // charCount counts only plain characters appended in the default case; codes and newlines
        // never add to it. It is the figure compared with put_cnt on reveal-by-count passes, so a
        // code never uses up a revealed character.
        int charCount = 0;
        int offsetY = 0;
        string src;
        // One StringBuilder is reused for every append: text is copied in, the new piece added,
        // the result taken back into text, and Length reset to 0 so the next append starts empty.
        StringBuilder stringBuilder = new StringBuilder();
        // A len of 0 is read as a cap of 255 loop steps. The cap counts steps of the main loop,
        // not visible characters, so codes use it up too.
        if (len == 0)
        {
            len = 255;
        }
        // result stays 0 unless an E, e or T code is met, in which case it becomes 1 and is
        // returned ahead of the end-of-string -1.
        result = 0;
        // startX keeps the x given by the caller before any centring shift, so each newline
        // returns to this uncentred column.
        startX = x;
        // put_flg packs four fields: bits 12 to 14 give effect, bits 8 to 11 give color, the low 8
        // bits give center, and bit 15 is kept in put_flg itself. For example 41729 (32768 + 8192
        // + 768 + 1) gives effect 2, color 3, center 1 and put_flg 32768.
        effect = (put_flg & 28672) >> 12;
        center = put_flg & 255;
        color = (put_flg & 3840) >> 8;
        // After this mask put_flg is either 0 or 32768. Nonzero means each plain character is
        // drawn as soon as it is read (see the flush test at the end of the loop body) instead of
        // being held until a newline or a colour change.
        put_flg &= 32768;
        text = string.Empty;
        // With the piecewise bit and centring both set, x moves left by half of get_str_width of
        // the whole raw string, measured before any code has been stripped or replaced.
        if (put_flg > 0 && center != 0)
        {
            x -= get_str_width(menustr) >> 1;
        }
        // src and menustr hold the same string; length bounds both the main loop and the
        // look-ahead between move-path groups in the m code.
        length = menustr.Length;
        src = menustr;
        pos = start;
        // pos and count advance together once per pass through the body, however many characters a
        // code consumed, so len limits loop steps rather than characters. The breaks in the flush
        // test at the bottom can also end the loop early.
        for (count = 0; pos < length && count < len; pos++, count++)
        {
            code = src[pos];
            switch (code)
            {
                // A newline flushes the pending run at the current x, except on the 65534 pass
                // where nothing is drawn, then drops one font line and puts x back at startX.
                case '\n':
                    if (put_cnt != 65534 && text.Length > 0)
                    {
                        code_string_draw(app, text, x, y, color, center, effect);
                    }
                    y += app.fontHeight;
                    x = startX;
                    text = string.Empty;
                    break;
                case '%':
                    // The character after % selects the code. num becomes the following digit when
                    // there is one, else 0, and pos then moves one further. For %C3 with pos on %,
                    // code is C, num is 3 and pos ends on the 3, which the loop's pos++ then steps
                    // past; for %D(12) num is 0 and pos ends on the opening parenthesis.
                    code = src[pos = pos + 1];
                    if (src.Length > pos + 1 && src[pos + 1] >= '0' && src[pos + 1] <= '9')
                    {
                        num = src[pos + 1] - '0';
                    }
                    else
                    {
                        num = 0;
                    }
                    // After this step pos sits on the digit or on the first character after the
                    // code letter; a code that takes no digit must either treat that character as
                    // its argument or step back, as @ does.
                    pos++;
                    switch (code)
                    {
                        // Records a selection marker. Each uin_posi row holds two x,y pairs, so
                        // even counts write entries 0 and 1 and odd counts entries 2 and 3 of row
                        // uin_cnt / 2; for uin_cnt 3 that is uin_posi[1][2] and [1][3]. The x
                        // stored is the current x plus the width of the run not yet drawn, so it
                        // marks where the marker sits in the line.
                        case '@':
                            if (put_cnt != 65534)
                            {
                                offsetY = 0;
                                int half = (app.uin_cnt & 1) * 2;
                                app.uin_posi[app.uin_cnt / 2][half] = (short)(get_str_width(text) + x);
                                app.uin_posi[app.uin_cnt / 2][half + 1] = (short)y;
                                // On an opening marker (even count) whose row equals sel_idx, the
                                // text after it is drawn with effect 2.
                                if (app.uin_cnt % 2 == 0 && app.sel_idx == app.uin_cnt / 2)
                                {
                                    effect = 2;
                                }
                                app.uin_cnt++;
                                // On a reveal-by-count pass, meeting a marker ends the gradual
                                // reveal: the shared reveal counter is set to its maximum and
                                // put_cnt is raised to 1980, so the flush test lets every
                                // remaining character through.
                                if (put_cnt < 65535)
                                {
                                    app.scr_msg_put_cnt = app.scr_msg_cnt_max;
                                    put_cnt = 1980;
                                }
                            }
                            // @ takes no digit, so the extra pos++ above went one too far;
                            // stepping back keeps the next character from being skipped. This runs
                            // on every pass, including 65534.
                            pos--;
                            break;
                        // ~ consumes its digit slot plus two more characters, so the three
                        // characters after ~ are passed over with no effect.
                        case '~':
                            pos += 2;
                            break;
                        // Flag codes: D and U take one number, F and f take a flag index and a
                        // value. Parsing starts one past pos, which is on the opening parenthesis.
                        case 'D':
                        case 'F':
                        case 'U':
                        case 'f':
                            app.str_num_idx = pos + 1;
                            value = 0;
                            if (code != 'F' && code != 'f')
                            {
                                num = str_num_get(app, menustr, app.str_num_idx, ")");
                            }
                            else
                            {
                                num = str_num_get(app, menustr, app.str_num_idx, ",)");
                                value = str_num_get(app, menustr, app.str_num_idx, ",)");
                            }
                            // pos is set one before str_num_idx so the loop's pos++ lands on the
                            // first character after the argument list; every argument-taking code
                            // below repeats this step.
                            pos = app.str_num_idx - 1;
                            // Applied only on 65534 and 65535 passes and only while the bit for
                            // the current mes_flg_cnt is clear. The bit is set before the counter
                            // moves on, and the counter moves only when a code is applied. C#
                            // takes int shift counts modulo 32, so the unmasked test and the & 31
                            // set address the same bit.
                            if (put_cnt >= 65534 && (app.mes_flg_bit & 1 << app.mes_flg_cnt) == 0)
                            {
                                // D leaves value at 0, U forces 1, F stores its value as given,
                                // and f adds it to the current flag: with flag 40 at 2, %f(40,3)
                                // stores 5. chrMakChk is raised after every applied change.
                                if (code == 'U')
                                {
                                    value = 1;
                                }
                                else if (code == 'f')
                                {
                                    value += app.scr_flg[num];
                                }
                                scr_flg_set(app, num, value);
                                app.chrMakChk = true;
                                app.mes_flg_bit |= 1 << (app.mes_flg_cnt & 31);
                                app.mes_flg_cnt++;
                            }
                            break;
                        // Variable codes: H stores the value, A adds it to the current variable
                        // and passes the sum through hensu_min_max_chk for that index. Both follow
                        // the same once-per-code guard as the flag codes, using mes_hen_bit and
                        // mes_hen_cnt.
                        case 'A':
                        case 'H':
                            app.str_num_idx = pos + 1;
                            num = str_num_get(app, menustr, app.str_num_idx, ",)");
                            value = str_num_get(app, menustr, app.str_num_idx, ",)");
                            pos = app.str_num_idx - 1;
                            if (put_cnt >= 65534 && (app.mes_hen_bit & 1 << app.mes_hen_cnt) == 0)
                            {
                                if (code == 'A')
                                {
                                    // With the variable at 5, %A(num,3) gives 8 before
                                    // hensu_min_max_chk limits it.
                                    value += app.scr_hensu[num];
                                    value = hensu_min_max_chk(num, value);
                                }
                                scr_hensu_set(app, num, value);
                                app.chrMakChk = true;
                                app.mes_hen_bit |= 1 << (app.mes_hen_cnt & 31);
                                app.mes_hen_cnt++;
                            }
                            break;
                        // Appends the number held in code_put_work[num], formatted by NumKeta, to
                        // the pending run; num is the digit after W, so %W2 reads slot 2. Nothing
                        // is drawn here; the flush test decides when.
                        case 'W':
                            stringBuilder.Append(text);
                            stringBuilder.Append(NumKeta(app, app.code_put_work[num], keta));
                            text = stringBuilder.ToString();
                            stringBuilder.Length = 0;
                            break;
                        // Appends a string slot. Digits 0 and 1 select slots 0 and 1 and then move
                        // x left by half the width of the whole pending run; digits 2 and up
                        // select slot num - 2 with no shift, so %w3 reads slot 1 unshifted.
                        case 'w':
                            work = 0;
                            if (num >= 2)
                            {
                                num -= 2;
                                work = 1;
                            }
                            stringBuilder.Append(text);
                            stringBuilder.Append(StrKeta(app, app.code_put_work_str[num], keta));
                            text = stringBuilder.ToString();
                            stringBuilder.Length = 0;
                            if (work == 0)
                            {
                                // The shift uses the width of everything pending, not just the
                                // inserted string, so earlier text in the run is re-centred with
                                // it.
                                x -= get_str_width(text) >> 1;
                            }
                            // When scr_hensu[318] is nonzero on a drawing pass, the run takes the
                            // item colour. If tbox_wep_idx is set, the high byte of scr_hensu[1700
                            // + tbox_wep_idx - 1] goes to get_wep_slot_num, and a positive count
                            // draws wep_option_draw at x = 480 - (count - 1) * 60, y 316; a count
                            // of 3 gives x 360.
                            if (app.scr_hensu[318] != 0 && put_cnt != 65534)
                            {
                                color = app.item_col_idx;
                                if (app.tbox_wep_idx > 0)
                                {
                                    value = get_wep_slot_num(app, (short)(app.scr_hensu[1700 + app.tbox_wep_idx - 1] >> 8 & 255));
                                    if (value > 0)
                                    {
                                        wep_option_draw(app, 480 - (value - 1) * 60, 316, (short)(app.scr_hensu[1700 + app.tbox_wep_idx - 1] >> 8 & 255), 3);
                                    }
                                }
                            }
                            break;
                        // Colour change. If the pass draws, the piecewise bit is off and a run is
                        // pending, that run is drawn first in the old colour and x advances past
                        // it, so only text after the code takes the new colour.
                        case 'C':
                            if (put_cnt != 65534 && put_flg == 0 && text.Length > 0)
                            {
                                // A centred run is placed so its centre falls at x 480, using
                                // cur_msg_len as its width; both assignments give the same x.
                                // Centring then ends and cur_msg_len is reset for the next run.
                                if (center != 0)
                                {
                                    x = 480 - app.cur_msg_len / 2;
                                    if (app.scr_msg_disp_up_flg == 0 && app.scr_msg_wait == 2)
                                    {
                                        x = 480 - app.cur_msg_len / 2;
                                    }
                                    app.cur_msg_len = 0;
                                    center = 0;
                                }
                                code_string_draw(app, text, x, y + offsetY, color, center, effect);
                                x += get_str_width(text);
                                text = string.Empty;
                            }
                            else if (center != 0)
                            {
                                // With nothing to flush, centring still ends here. When
                                // scr_msg_disp_up_flg is 0, scr_msg_wait is 2 and uin_cnt_max is
                                // at least 2, x comes from row uin_cnt_max - 2 of sel_btn_pos_tbl:
                                // column 0, plus column 2 times the option index uin_cnt / 2, plus
                                // half of column 1, minus two halved lengths. With cur_msg_len 101
                                // the two halves subtract 100.
                                center = 0;
                                x = 480 - app.cur_msg_len / 2;
                                if (app.scr_msg_disp_up_flg == 0 && app.scr_msg_wait == 2)
                                {
                                    work = app.uin_cnt_max - 2;
                                    if (work >= 0)
                                    {
                                        x = 0 + sel_btn_pos_tbl[work, 0] + app.uin_cnt / 2 * sel_btn_pos_tbl[work, 2] + sel_btn_pos_tbl[work, 1] / 2 - app.cur_msg_len / 2 - app.cur_msg_len / 2;
                                    }
                                }
                                app.cur_msg_len = 0;
                            }
                            if (num == 7)
                            {
                                if (put_cnt != 65534 && app.item_col_idx2 != -1)
                                {
                                    if (app.scr_hensu[318] == 0)
                                    {
                                        draw_ptn_sub(app, app.item_col_idx2, x, y + offsetY - 8, 60, 60, 0);
                                    }
                                    else
                                    {
                                        draw_ptn_sub(app, app.item_col_idx2, x, y + offsetY - 6 - 8, 60, 60, 0);
                                    }
                                    x += 31;
                                }
                                color = app.item_col_idx;
                            }
                            else
                            {
                                color = num;
                            }
                            // Setting the piecewise bit makes later characters draw one by one at
                            // the running x, so the new colour starts exactly where the code sits.
                            put_flg = 32768;
                            break;
                        // Starts a centred run at x 480; the inner branch assigns the same value.
                        // put_flg is cleared and center set, so characters now gather until a C
                        // code, a newline or the end of the loop draws them together.
                        case 'G':
                            x = 480;
                            if (app.scr_msg_disp_up_flg == 0 && app.scr_msg_wait == 2)
                            {
                                x = 480;
                            }
                            put_flg = 0;
                            center = 1;
                            app.cur_center_flg = 1;
                            // A reveal-by-count pass with digit 0 also sets the shared reveal
                            // counter to its maximum.
                            if (put_cnt < 65534 && num == 0)
                            {
                                app.scr_msg_put_cnt = app.scr_msg_cnt_max;
                            }
                            break;
                        // Effect change: flushes the pending run under the old effect, as C does,
                        // then takes the digit as the effect and turns on piecewise drawing.
                        case 'B':
                            if (put_cnt != 65534 && put_flg == 0 && text.Length > 0)
                            {
                                code_string_draw(app, text, x, y + offsetY, color, center, effect);
                                x += get_str_width(text);
                                text = string.Empty;
                            }
                            effect = num;
                            put_flg = 32768;
                            break;
                        case 'K':
                            // Without a parenthesis nothing is read and the loop simply steps past
                            // the character after K.
                            ch = src[pos];
                            if (ch == '(')
                            {
                                app.str_num_idx = pos + 1;
                                num = str_num_get(app, menustr, app.str_num_idx, ",)");
                                pos = app.str_num_idx - 1;
                                // Reads one signed amount and applies it once per mes_medal_flg,
                                // on state passes only, to the two-part value sint_add2 keeps at
                                // scr_hensu 255 and 1233.
                                if (put_cnt >= 65534 && app.mes_medal_flg == 0)
                                {
                                    sint_add2(app, app.scr_hensu, 255, 1233, num);
                                    // A positive amount is added again multiplied by the number of
                                    // item 586 held: with amount 10 and two held, the total rise
                                    // is 10 + 20 = 30.
                                    if (num > 0 && get_have_item_num(app, 586, 1) > 0)
                                    {
                                        sint_add2(app, app.scr_hensu, 255, 1233, num * get_have_item_num(app, 586, 1));
                                    }
                                    // The two-part value is then held within 0 and 99999999,
                                    // whatever sign the amount had.
                                    if (sint_cmp2(app, app.scr_hensu, 255, 1233, 99999999) >= 0)
                                    {
                                        sint_set2(app, app.scr_hensu, 255, 1233, 99999999);
                                    }
                                    else if (sint_cmp2(app, app.scr_hensu, 255, 1233, 0) < 0)
                                    {
                                        sint_set2(app, app.scr_hensu, 255, 1233, 0);
                                    }
                                    // A negative amount also adds its absolute value to the value
                                    // at scr_hensu 1007, capped at 99999999, so an amount of -50
                                    // adds 50 there.
                                    if (num < 0)
                                    {
                                        sint_add(app, app.scr_hensu, 1007, num * -1);
                                        if (sint_get(app, app.scr_hensu, 1007) > 99999999)
                                        {
                                            sint_set(app, app.scr_hensu, 1007, 99999999);
                                        }
                                    }
                                    app.mes_medal_flg = 1;
                                }
                            }
                            break;
                        // Portrait change, run only on state passes. changeBustupPosition reads
                        // the slot code into num and the portrait into value from the text at pos,
                        // and the change is skipped if either is still -1.
                        case 'h':
                            if (put_cnt >= 65534)
                            {
                                num = value = -1;
                                changeBustupPosition(app, menustr, pos, ref num, ref value);
                                if (num != -1 && value != -1)
                                {
                                    // Slot code 3 clears all three slots and is honoured once per
                                    // bup_all_clr_flg; codes 0 to 2 clear one slot; codes above 3
                                    // clear slot (code - 4) % 3 and then set tere_type for code -
                                    // 4 to 1, so code 5 acts on slot 1.
                                    if (num != 3 || app.bup_all_clr_flg == 0)
                                    {
                                        if (num == 3)
                                        {
                                            for (work = 0; work < 3; work++)
                                            {
                                                app.face_type[work] = 0;
                                                app.mouth_type[work] = 0;
                                                app.tere_type[work] = 0;
                                            }
                                            app.bup_all_clr_flg = 1;
                                        }
                                        else
                                        {
                                            work = num;
                                            if (work > 3)
                                            {
                                                work -= 4;
                                                work %= 3;
                                            }
                                            app.face_type[work] = 0;
                                            app.mouth_type[work] = 0;
                                            app.tere_type[work] = 0;
                                        }
                                        if (num > 3)
                                        {
                                            num -= 4;
                                            app.tere_type[num] = 1;
                                        }
                                        // bup_set runs for code 3 or when the slot shows a
                                        // different portrait. Otherwise only bits 1 and 512 of
                                        // cptDrw are set, and a portrait number from 1 to 10
                                        // already in that slot becomes the active position.
                                        if (num == 3 || app.bupOldNum[num] != value)
                                        {
                                            bup_set(app, value, num);
                                        }
                                        else
                                        {
                                            app.cptDrw |= 513;
                                            if (app.bupOldNum[num] != 0 && app.bupOldNum[num] < 11)
                                            {
                                                app.bup_active_pos = (short)num;
                                            }
                                        }
                                    }
                                }
                            }
                            // The code always consumes three characters after h, whatever the
                            // pass, so the argument text is never drawn.
                            pos += 2;
                            break;
                        // Same as h, but the sub types are cleared too and, for a single slot,
                        // two-digit face and mouth numbers are read from three and five characters
                        // past pos.
                        case 'l':
                            if (put_cnt >= 65534)
                            {
                                num = value = -1;
                                changeBustupPosition(app, menustr, pos, ref num, ref value);
                                if (num != -1 && value != -1)
                                {
                                    if (num != 3 || app.bup_all_clr_flg == 0)
                                    {
                                        if (num == 3)
                                        {
                                            for (work = 0; work < 3; work++)
                                            {
                                                app.face_type[work] = 0;
                                                app.mouth_type[work] = 0;
                                                app.tere_type[work] = 0;
                                                app.face_sub_type[work] = 0;
                                                app.mouth_sub_type[work] = 0;
                                            }
                                            app.bup_all_clr_flg = 1;
                                        }
                                        else
                                        {
                                            work = num;
                                            if (work > 3)
                                            {
                                                work -= 4;
                                                work %= 3;
                                            }
                                            app.face_type[work] = 0;
                                            app.mouth_type[work] = 0;
                                            app.tere_type[work] = 0;
                                            app.face_sub_type[work] = 0;
                                            app.mouth_sub_type[work] = 0;
                                            app.face_type[work] = (sbyte)(int.Parse(menustr.Substring(pos + 3, 2)));
                                            app.mouth_type[work] = (sbyte)(int.Parse(menustr.Substring(pos + 5, 2)));
                                        }
                                        // Codes 7 and up select slot code - 7 with tere_type 2 and
                                        // split each two-digit number into tens, kept as the sub
                                        // type, and units: face 23 gives sub type 2 and face 3.
                                        // Codes 4 to 6 select slot code - 4 with tere_type 1. For
                                        // code 8 the clearing step used (8 - 4) % 3 = 1, the same
                                        // slot as 8 - 7.
                                        if (num > 3)
                                        {
                                            if (num >= 7)
                                            {
                                                num -= 7;
                                                app.tere_type[num] = 2;
                                                app.face_sub_type[num] = (sbyte)(app.face_type[num] / 10);
                                                app.mouth_sub_type[num] = (sbyte)(app.mouth_type[num] / 10);
                                                app.face_type[num] %= 10;
                                                app.mouth_type[num] %= 10;
                                            }
                                            else
                                            {
                                                num -= 4;
                                                app.tere_type[num] = 1;
                                            }
                                        }
                                        if (num == 3 || app.bupOldNum[num] != value)
                                        {
                                            bup_set(app, value, num);
                                        }
                                        else
                                        {
                                            app.cptDrw |= 513;
                                            if (app.bupOldNum[num] != 0 && app.bupOldNum[num] < 11)
                                            {
                                                app.bup_active_pos = (short)num;
                                            }
                                        }
                                    }
                                }
                            }
                            // l always consumes seven characters after the letter, whatever the
                            // pass.
                            pos += 6;
                            break;
                        // Effect start. result becomes 1 on every pass that meets this code, so
                        // the caller sees it even on drawing passes.
                        case 'E':
                            result = 1;
                            ch = src[pos];
                            if (app.efe_draw_flg == 0)
                            {
                                // While no effect is running, the parenthesised form reads five
                                // numbers and the bare form one digit and four two-digit numbers,
                                // nine characters in all; efe_set is called only on state passes.
                                if (ch == '(')
                                {
                                    app.str_num_idx = pos + 1;
                                    value = str_num_get(app, menustr, app.str_num_idx, ",)");
                                    num = str_num_get(app, menustr, app.str_num_idx, ",)");
                                    param3 = str_num_get(app, menustr, app.str_num_idx, ",)");
                                    param4 = str_num_get(app, menustr, app.str_num_idx, ",)");
                                    param5 = str_num_get(app, menustr, app.str_num_idx, ",)");
                                    pos = app.str_num_idx - 1;
                                    if (put_cnt >= 65534)
                                    {
                                        efe_set(app, value, num, param3, param4, param5);
                                    }
                                }
                                else
                                {
                                    if (put_cnt >= 65534)
                                    {
                                        num = int.Parse(menustr.Substring(pos, 1));
                                        efe_set(app, num, int.Parse(menustr.Substring(pos + 1, 2)), int.Parse(menustr.Substring(pos + 3, 2)), int.Parse(menustr.Substring(pos + 5, 2)), int.Parse(menustr.Substring(pos + 7, 2)));
                                    }
                                    pos += 8;
                                }
                                if (put_cnt >= 65534)
                                {
                                    // After a start, a next-background value of 99 becomes 0 and a
                                    // value of 9 is replaced by scr_hensu[1090].
                                    if (app.efe_draw_next_bg == 99)
                                    {
                                        app.efe_draw_next_bg = 0;
                                    }
                                    else if (app.efe_draw_next_bg == 9)
                                    {
                                        app.efe_draw_next_bg = app.scr_hensu[1090];
                                    }
                                }
                            }
                            else
                            {
                                // While an effect is running, state passes call disp_efe_ctrl
                                // until bit 128 of efe_draw_flg appears; if it appears now with a
                                // key wait pending, the wait becomes 2.
                                if (put_cnt >= 65534 && (app.efe_draw_flg & 128) == 0)
                                {
                                    disp_efe_ctrl(app);
                                    if ((app.efe_draw_flg & 128) != 0 && app.efe_draw_key_wait != 0)
                                    {
                                        app.efe_draw_key_wait = 2;
                                    }
                                }
                                // The arguments are then skipped: one str_num_get with only ) as
                                // terminator for the parenthesised form, or eight characters plus
                                // the loop step for the bare form.
                                if (ch == '(')
                                {
                                    app.str_num_idx = pos + 1;
                                    str_num_get(app, menustr, app.str_num_idx, ")");
                                    pos = app.str_num_idx - 1;
                                }
                                else
                                {
                                    pos += 8;
                                }
                            }
                            break;
                        // Sound request: one digit channel then a two-digit number, consumed on
                        // every pass. Only state passes act on it.
                        case 'M':
                            if (put_cnt >= 65534)
                            {
                                num = int.Parse(menustr.Substring(pos, 1));
                                value = int.Parse(menustr.Substring(pos + 1, 2));
                                // Number 97 stores the sound driver's last sound number in
                                // scr_snd_memo and plays nothing; 96 plays the stored number.
                                if (value == 97)
                                {
                                    scr_snd_memo = Slb.SndDrv.last_snd_no;
                                }
                                else
                                {
                                    if (value == 96)
                                    {
                                        value = scr_snd_memo;
                                    }
                                    // Channel 0 is guarded by scr_bgm_req_flg and every other
                                    // channel by scr_snd_req_flg, so at most one request of each
                                    // kind passes per guard.
                                    if (num == 0)
                                    {
                                        if (app.scr_bgm_req_flg == 0)
                                        {
                                            scr_snd_req(app, num, value);
                                            app.scr_bgm_req_flg = 1;
                                        }
                                    }
                                    else if (app.scr_snd_req_flg == 0)
                                    {
                                        scr_snd_req(app, num, value);
                                        app.scr_snd_req_flg = 1;
                                    }
                                }
                            }
                            pos += 2;
                            break;
                        // Reads a three-digit name window code starting at the digit slot; pos +=
                        // 2 plus the loop step consumes all three digits on every pass.
                        case 'N':
                            if (put_cnt >= 65534)
                            {
                                num = int.Parse(menustr.Substring(pos, 3));
                                if (app.name_win_cod != num)
                                {
                                    app.name_win_cod = (short)num;
                                    // Work is done only when the code changes. 999 sets
                                    // bup_active_num to -1; other codes become name_win_idx, and
                                    // codes under 10 also become the active number while larger
                                    // ones set it to 0.
                                    if (app.name_win_cod != 999)
                                    {
                                        app.name_win_idx = app.name_win_cod;
                                        if (app.name_win_cod < 10)
                                        {
                                            app.bup_active_num = app.name_win_cod;
                                        }
                                        else
                                        {
                                            app.bup_active_num = 0;
                                        }
                                    }
                                    else
                                    {
                                        app.bup_active_num = -1;
                                    }
                                }
                            }
                            pos += 2;
                            break;
                        // Item gain. The parenthesised form reads a kind and a number, plus a
                        // count when the number ended with a comma, defaulting to 1; the item id
                        // is item_base_tbl[kind] + number.
                        case 'i':
                            ch = src[pos];
                            if (ch == '(')
                            {
                                app.str_num_idx = pos + 1;
                                param3 = str_num_get(app, menustr, app.str_num_idx, ",)");
                                num = str_num_get(app, menustr, app.str_num_idx, ",)");
                                value = 1;
                                if (app.str_end_cod != ')')
                                {
                                    value = str_num_get(app, menustr, app.str_num_idx, ",)");
                                }
                                pos = app.str_num_idx - 1;
                                // Once per item_set_flg bit: sets the icon and the colour used by
                                // a later %C7, colour 10 + kind or 11 for ids from 100 to 353.
                                // item_chk with mode 1 gets the count through item_chk_cnt and its
                                // result goes into scr_flg[1]. If item_base_tbl[2] were 100,
                                // %i(2,5) would give id 105 and colour 11.
                                if (put_cnt >= 65534 && (app.item_set_flg & 1 << app.item_set_cnt) == 0)
                                {
                                    app.item_col_idx2 = item_icon_ptn_get(app, item_base_tbl[param3] + num);
                                    app.item_col_idx = 10 + param3;
                                    if (item_base_tbl[param3] + num >= 100 && item_base_tbl[param3] + num < 354)
                                    {
                                        app.item_col_idx = 11;
                                    }
                                    app.item_chk_cnt = value;
                                    app.scr_flg[1] = (sbyte)item_chk(app, item_base_tbl[param3] + num, 1);
                                    app.item_set_flg |= 1 << (app.item_set_cnt & 31);
                                    app.item_set_cnt++;
                                }
                            }
                            else
                            {
                                // The bare form takes a two-digit id directly and leaves the icon
                                // and colour as they were; both digits are consumed on every pass.
                                if (put_cnt >= 65534 && (app.item_set_flg & 1 << app.item_set_cnt) == 0)
                                {
                                    num = int.Parse(menustr.Substring(pos, 2));
                                    app.scr_flg[1] = (sbyte)item_chk(app, num, 1);
                                    app.item_set_flg |= 1 << (app.item_set_cnt & 31);
                                    app.item_set_cnt++;
                                }
                                pos++;
                            }
                            break;
                        // Item loss, shaped like i and guarded by item_clr_flg and item_clr_cnt.
                        case 'I':
                            ch = src[pos];
                            if (ch == '(')
                            {
                                app.str_num_idx = pos + 1;
                                param3 = str_num_get(app, menustr, app.str_num_idx, ",)");
                                num = str_num_get(app, menustr, app.str_num_idx, ",)");
                                value = 1;
                                if (app.str_end_cod != ')')
                                {
                                    value = str_num_get(app, menustr, app.str_num_idx, ",)");
                                }
                                pos = app.str_num_idx - 1;
                                if (put_cnt >= 65534 && (app.item_clr_flg & 1 << app.item_clr_cnt) == 0)
                                {
                                    app.item_col_idx2 = item_icon_ptn_get(app, item_base_tbl[param3] + num);
                                    app.item_col_idx = 10 + param3;
                                    // Ids from 100 to 353 go to del_have_wep_item2 without the
                                    // count; other ids go through item_chk with mode 0 and the
                                    // count, and its result goes into scr_flg[1].
                                    if (item_base_tbl[param3] + num >= 100 && item_base_tbl[param3] + num < 354)
                                    {
                                        del_have_wep_item2(app, item_base_tbl[param3] + num);
                                    }
                                    else
                                    {
                                        app.item_chk_cnt = value;
                                        app.scr_flg[1] = (sbyte)item_chk(app, item_base_tbl[param3] + num, 0);
                                    }
                                    app.item_clr_flg |= 1 << (app.item_clr_cnt & 31);
                                    app.item_clr_cnt++;
                                }
                            }
                            else
                            {
                                // Bare form: a two-digit id removed through item_chk, under the
                                // same once-per-code guard.
                                if (put_cnt >= 65534)
                                {
                                    num = int.Parse(menustr.Substring(pos, 2));
                                    if ((app.item_clr_flg & 1 << app.item_clr_cnt) == 0)
                                    {
                                        app.scr_flg[1] = (sbyte)item_chk(app, num, 0);
                                        app.item_clr_flg |= 1 << (app.item_clr_cnt & 31);
                                        app.item_clr_cnt++;
                                    }
                                }
                                pos++;
                            }
                            break;
                        // Conditional jump, evaluated only on state passes while msg_if_jyoken is
                        // -1, before any branch has been picked.
                        case 'j':
                            app.str_num_idx = pos + 1;
                            app.str_end_cod = '\0';
                            jmpLabel = jmpMap = num = value = 0;
                            // num ends as 0 when every condition held and 1 when any failed, and
                            // it then indexes the stored targets, so 0 picks the first target and
                            // 1 the second.
                            if (put_cnt >= 65534 && app.msg_if_jyoken == -1)
                            {
                                app.msg_if_jmp_cnt = 0;
                                // value 0 means conditions are being read; a condition ending in :
                                // switches value to 1 and reading to targets. Each target is
                                // stored in the msg_if_jmp arrays and counted in msg_if_jmp_cnt.
                                while (app.str_end_cod != ')')
                                {
                                    if (value == 0)
                                    {
                                        msg_cmd_get(app, menustr, app.str_num_idx, "&:,)");
                                        if (app.msg_num_cnt > 0)
                                        {
                                            // Each test sets num to 1 when its condition fails.
                                            // FON and FOF test bit 0 of a flag; FEQ, FDE and FSE
                                            // fail when the flag is unequal to, below or above the
                                            // given number.
                                            if (app.msg_cmd_str == "FON")
                                            {
                                                if ((app.scr_flg[app.msg_num[0]] & 1) == 0)
                                                {
                                                    num = 1;
                                                }
                                            }
                                            else if (app.msg_cmd_str == "FOF")
                                            {
                                                if ((app.scr_flg[app.msg_num[0]] & 1) != 0)
                                                {
                                                    num = 1;
                                                }
                                            }
                                            else if (app.msg_cmd_str == "FEQ")
                                            {
                                                if (app.scr_flg[app.msg_num[0]] != app.msg_num[1])
                                                {
                                                    num = 1;
                                                }
                                            }
                                            else if (app.msg_cmd_str == "FDE")
                                            {
                                                if (app.scr_flg[app.msg_num[0]] < app.msg_num[1])
                                                {
                                                    num = 1;
                                                }
                                            }
                                            else if (app.msg_cmd_str == "FSE")
                                            {
                                                if (app.scr_flg[app.msg_num[0]] > app.msg_num[1])
                                                {
                                                    num = 1;
                                                }
                                            }
                                            else if (app.msg_cmd_str == "HEQ")
                                            {
                                                // The H tests do the same on hensu_chk_data_get
                                                // after hen_calc_chk, with HNE failing on equality;
                                                // HBIT fails when the selected bit is clear.
                                                hen_calc_chk(app, app.msg_num[0]);
                                                if (hensu_chk_data_get(app, app.msg_num[0], app.msg_num[1]) != app.msg_num[1])
                                                {
                                                    num = 1;
                                                }
                                            }
                                            else if (app.msg_cmd_str == "HNE")
                                            {
                                                hen_calc_chk(app, app.msg_num[0]);
                                                if (hensu_chk_data_get(app, app.msg_num[0], app.msg_num[1]) == app.msg_num[1])
                                                {
                                                    num = 1;
                                                }
                                            }
                                            else if (app.msg_cmd_str == "HDE")
                                            {
                                                hen_calc_chk(app, app.msg_num[0]);
                                                if (hensu_chk_data_get(app, app.msg_num[0], app.msg_num[1]) < app.msg_num[1])
                                                {
                                                    num = 1;
                                                }
                                            }
                                            else if (app.msg_cmd_str == "HSE")
                                            {
                                                hen_calc_chk(app, app.msg_num[0]);
                                                if (hensu_chk_data_get(app, app.msg_num[0], app.msg_num[1]) > app.msg_num[1])
                                                {
                                                    num = 1;
                                                }
                                            }
                                            else if (app.msg_cmd_str == "HBIT")
                                            {
                                                hen_calc_chk(app, app.msg_num[0]);
                                                if (sint_bit_get(app, app.scr_hensu, app.msg_num[0], app.msg_num[1], app.msg_num[2] + 1) == 0)
                                                {
                                                    num = 1;
                                                }
                                            }
                                            else if (app.msg_cmd_str == "IEQ2")
                                            {
                                                // The tests ending in 2 compare get_have_item_num
                                                // for item_base_tbl[kind] + number with the third
                                                // number.
                                                work = app.msg_num[0];
                                                idx = item_base_tbl[work] + app.msg_num[1];
                                                if (get_have_item_num(app, (short)idx, 0) != app.msg_num[2])
                                                {
                                                    num = 1;
                                                }
                                            }
                                            else if (app.msg_cmd_str == "IDE2")
                                            {
                                                work = app.msg_num[0];
                                                idx = item_base_tbl[work] + app.msg_num[1];
                                                if (get_have_item_num(app, (short)idx, 0) < app.msg_num[2])
                                                {
                                                    num = 1;
                                                }
                                            }
                                            else if (app.msg_cmd_str == "ISE2")
                                            {
                                                work = app.msg_num[0];
                                                idx = item_base_tbl[work] + app.msg_num[1];
                                                if (get_have_item_num(app, (short)idx, 0) > app.msg_num[2])
                                                {
                                                    num = 1;
                                                }
                                            }
                                            else if (app.msg_cmd_str == "IEQ")
                                            {
                                                work = app.msg_num[0];
                                                // IEQ, IDE and ISE compare the low byte of a flag
                                                // instead. Ids below 573 map to flag 720 + id and
                                                // others to 600 + id - 573, so id 10 reads flag 730
                                                // and id 580 reads flag 607.
                                                if (item_base_tbl[work] + app.msg_num[1] < 573)
                                                {
                                                    idx = 720 + item_base_tbl[work] + app.msg_num[1];
                                                }
                                                else
                                                {
                                                    idx = 600 + item_base_tbl[work] + app.msg_num[1] - 573;
                                                }
                                                if ((app.scr_flg[idx] & 255) != app.msg_num[2])
                                                {
                                                    num = 1;
                                                }
                                            }
                                            else if (app.msg_cmd_str == "IDE")
                                            {
                                                work = app.msg_num[0];
                                                if (item_base_tbl[work] + app.msg_num[1] < 573)
                                                {
                                                    idx = 720 + item_base_tbl[work] + app.msg_num[1];
                                                }
                                                else
                                                {
                                                    idx = 600 + item_base_tbl[work] + app.msg_num[1] - 573;
                                                }
                                                if ((app.scr_flg[idx] & 255) < app.msg_num[2])
                                                {
                                                    num = 1;
                                                }
                                            }
                                            else if (app.msg_cmd_str == "ISE")
                                            {
                                                work = app.msg_num[0];
                                                if (item_base_tbl[work] + app.msg_num[1] < 573)
                                                {
                                                    idx = 720 + item_base_tbl[work] + app.msg_num[1];
                                                }
                                                else
                                                {
                                                    idx = 600 + item_base_tbl[work] + app.msg_num[1] - 573;
                                                }
                                                if ((app.scr_flg[idx] & 255) > app.msg_num[2])
                                                {
                                                    num = 1;
                                                }
                                            }
                                            else if (app.msg_cmd_str == "GEQ")
                                            {
                                                // The G tests compare the value sint_get reads at
                                                // scr_hensu 308 with the first number.
                                                if (sint_get(app, app.scr_hensu, 308) != app.msg_num[0])
                                                {
                                                    num = 1;
                                                }
                                            }
                                            else if (app.msg_cmd_str == "GDE")
                                            {
                                                if (sint_get(app, app.scr_hensu, 308) < app.msg_num[0])
                                                {
                                                    num = 1;
                                                }
                                            }
                                            else if (app.msg_cmd_str == "GSE")
                                            {
                                                if (sint_get(app, app.scr_hensu, 308) > app.msg_num[0])
                                                {
                                                    num = 1;
                                                }
                                            }
                                            else if (app.msg_cmd_str == "SKLCHK" && sint_bit_get(app, app.scr_hensu, 602 + app.msg_num[0] * 4, 4, app.msg_num[1] + 1) == 0)
                                            {
                                                num = 1;
                                            }
                                            // SKLCHK, tested just above, fails when the bit SKLSET
                                            // sets is clear.
                                            if (app.str_end_cod == ':')
                                            {
                                                value = 1;
                                            }
                                        }
                                    }
                                    else
                                    {
                                        // Target reading. A leading apostrophe marks the entry as
                                        // a label address.
                                        app.msg_if_jmp_lavel_adr[app.msg_if_jmp_cnt] = 0;
                                        if (menustr[app.str_num_idx] == '\'')
                                        {
                                            app.msg_if_jmp_lavel_adr[app.msg_if_jmp_cnt] = 1;
                                        }
                                        // One number is a label on the current map scr_hensu[299];
                                        // a number ending in a comma is a map, followed by x, y,
                                        // direction and label, with -1 standing for an unset
                                        // position and direction.
                                        jmpMap = app.scr_hensu[299];
                                        jmpLabel = str_num_get(app, menustr, app.str_num_idx, "#:,)");
                                        jmpX = jmpY = jmpDir = -1;
                                        if (app.str_end_cod == ',')
                                        {
                                            jmpMap = jmpLabel;
                                            jmpX = str_num_get(app, menustr, app.str_num_idx, ",)");
                                            jmpY = str_num_get(app, menustr, app.str_num_idx, ",)");
                                            jmpDir = str_num_get(app, menustr, app.str_num_idx, ",)");
                                            jmpLabel = str_num_get(app, menustr, app.str_num_idx, "#:,)");
                                        }
                                        app.msg_if_jmp_map[app.msg_if_jmp_cnt] = jmpMap;
                                        app.msg_if_jmp_lavel[app.msg_if_jmp_cnt] = jmpLabel;
                                        app.msg_if_jmp_x[app.msg_if_jmp_cnt] = jmpX;
                                        app.msg_if_jmp_y[app.msg_if_jmp_cnt] = jmpY;
                                        app.msg_if_jmp_muki[app.msg_if_jmp_cnt] = jmpDir;
                                        app.msg_if_jmp_cnt++;
                                        // A # closes one condition group, which gives an else-if
                                        // chain. If the group held and its label is nonzero, the
                                        // rest up to ) is skipped and only this entry is kept;
                                        // otherwise everything is reset and the next group's
                                        // conditions are read.
                                        if (app.str_end_cod == '#')
                                        {
                                            if (num == 0)
                                            {
                                                if (app.msg_if_jmp_lavel[num] != 0)
                                                {
                                                    str_num_get(app, menustr, app.str_num_idx, ")");
                                                    app.msg_if_jmp_cnt = 1;
                                                }
                                                else
                                                {
                                                    jmpLabel = jmpMap = num = value = 0;
                                                    app.msg_if_jmp_cnt = 0;
                                                }
                                            }
                                            else
                                            {
                                                jmpLabel = jmpMap = num = value = 0;
                                                app.msg_if_jmp_cnt = 0;
                                            }
                                        }
                                    }
                                }
                                // With conditions held num is 0; with one failed it is 1, usable
                                // only when a second target exists. A picked entry whose label is
                                // 0 clears the list instead. For one failing group with a single
                                // target, 1 equals the count, nothing is picked and msg_if_jyoken
                                // stays -1.
                                if (num < app.msg_if_jmp_cnt)
                                {
                                    if (app.msg_if_jmp_lavel[num] != 0)
                                    {
                                        app.msg_if_jyoken = num;
                                    }
                                    else
                                    {
                                        app.msg_if_jmp_cnt = 0;
                                    }
                                }
                            }
                            else
                            {
                                // On drawing passes, or once a branch is picked, the whole list is
                                // skipped.
                                str_num_get(app, menustr, app.str_num_idx, ")");
                            }
                            // This runs on all paths, so pos always lands past the list.
                            pos = app.str_num_idx - 1;
                            break;
                        // Unconditional jump request. One number is a label on the current map;
                        // the comma form is map, x, y, direction and label. Without a parenthesis
                        // nothing is read.
                        case 'J':
                        case 'R':
                            ch = src[pos];
                            if (ch == '(')
                            {
                                int labelAdr = 0;
                                app.str_num_idx = pos + 1;
                                value = app.scr_hensu[299];
                                if (menustr[app.str_num_idx] == '\'')
                                {
                                    labelAdr = 1;
                                }
                                num = str_num_get(app, menustr, app.str_num_idx, ",)");
                                jmpX = jmpY = jmpDir = -1;
                                if (app.str_end_cod == ',')
                                {
                                    value = num;
                                    jmpX = str_num_get(app, menustr, app.str_num_idx, ",)");
                                    jmpY = str_num_get(app, menustr, app.str_num_idx, ",)");
                                    jmpDir = str_num_get(app, menustr, app.str_num_idx, ",)");
                                    num = str_num_get(app, menustr, app.str_num_idx, ",)");
                                }
                                pos = app.str_num_idx - 1;
                                // Only the first request is kept while msg_jmp_flg is 0. Its mode
                                // is 3 for an apostrophe label, 2 for R and 1 for J.
                                if (put_cnt >= 65534 && app.msg_jmp_flg == 0)
                                {
                                    if (labelAdr != 0)
                                    {
                                        app.msg_jmp_flg = 3;
                                    }
                                    else if (code == 'R')
                                    {
                                        app.msg_jmp_flg = 2;
                                    }
                                    else
                                    {
                                        app.msg_jmp_flg = 1;
                                    }
                                    app.msg_jmp_lavel = num;
                                    app.msg_jmp_map = value;
                                    app.msg_jmp_x = jmpX;
                                    app.msg_jmp_y = jmpY;
                                    app.msg_jmp_muki = jmpDir;
                                }
                            }
                            break;
                        // Named command list, read with msg_cmd_get until ) is met. Each command
                        // runs only on state passes and only when it carries at least one number.
                        case 'c':
                            app.str_num_idx = pos + 1;
                            app.str_end_cod = '\0';
                            // Many commands below reuse pos as a loop counter, which is why pos is
                            // rebuilt from str_num_idx once the list ends.
                            while (app.str_end_cod != ')')
                            {
                                msg_cmd_get(app, menustr, app.str_num_idx, ",)");
                                if (put_cnt >= 65534 && app.msg_num_cnt > 0)
                                {
                                    if (app.msg_cmd_str == "YAD")
                                    {
                                        // Once per scr_yad_flg, refreshes members listed in
                                        // scr_hensu 269 to 274, where negative entries are empty
                                        // slots. With exactly one number every member is
                                        // refreshed; with more, only members whose ids appear from
                                        // the second number on.
                                        if (app.scr_yad_flg == 0)
                                        {
                                            if (app.msg_num_cnt == 1)
                                            {
                                                for (pos = 0; pos < 6; pos++)
                                                {
                                                    work = app.scr_hensu[269 + pos];
                                                    if (work >= 0)
                                                    {
                                                        // Each refresh stores chr_para_get(member, 8) into
                                                        // the two-part value at 394 and 1115, stores the sum
                                                        // of entries 418, 554 and 730 into 410, and copies
                                                        // entry 792 into 800, all offset by the member id.
                                                        sint_set2(app, app.scr_hensu, 394 + work, 1115 + work, chr_para_get(app, work, 8));
                                                        app.scr_hensu[410 + work] = (short)(app.scr_hensu[418 + work] + app.scr_hensu[554 + work] + app.scr_hensu[730 + work]);
                                                        app.scr_hensu[1040 + work] &= (sbyte)(mask = 16384);
                                                        app.scr_hensu[800 + work] = app.scr_hensu[792 + work];
                                                    }
                                                }
                                            }
                                            else
                                            {
                                                for (idx = 1; idx < app.msg_num_cnt; idx++)
                                                {
                                                    for (pos = 0; pos < 6; pos++)
                                                    {
                                                        work = app.scr_hensu[269 + pos];
                                                        if (work >= 0 && work == app.msg_num[idx])
                                                        {
                                                            sint_set2(app, app.scr_hensu, 394 + work, 1115 + work, chr_para_get(app, work, 8));
                                                            app.scr_hensu[410 + work] = (short)(app.scr_hensu[418 + work] + app.scr_hensu[554 + work] + app.scr_hensu[730 + work]);
                                                            app.scr_hensu[1040 + work] &= (sbyte)(mask = 16384);
                                                            app.scr_hensu[800 + work] = app.scr_hensu[792 + work];
                                                        }
                                                    }
                                                }
                                            }
                                            app.scr_yad_flg = 1;
                                        }
                                    }
                                    else if (app.msg_cmd_str == "CSTC")
                                    {
                                        // CSTC finds the slot holding the given member and zeroes
                                        // scr_hensu[1040 + slot]; only the first match is touched.
                                        for (pos = 0; pos < 6; pos++)
                                        {
                                            if (app.scr_hensu[269 + pos] == app.msg_num[0])
                                            {
                                                app.scr_hensu[1040 + pos] = 0;
                                                break;
                                            }
                                        }
                                    }
                                    else if (app.msg_cmd_str == "COF")
                                    {
                                        // COF removes a member: later slots shift left one place
                                        // and slot 5 becomes -1. If the member is absent, pos
                                        // reaches 6 and nothing changes.
                                        for (pos = 0; pos < 6; pos++)
                                        {
                                            if (app.scr_hensu[269 + pos] == app.msg_num[0])
                                            {
                                                break;
                                            }
                                        }
                                        if (pos < 6)
                                        {
                                            for (work = pos; work < 5; work++)
                                            {
                                                app.scr_hensu[269 + work] = app.scr_hensu[269 + work + 1];
                                            }
                                            app.scr_hensu[269 + work] = -1;
                                            // Then it counts, among the first five slots up to the
                                            // first empty one, members whose value at 394/1115 is
                                            // 0 or less. If all of them are, the first slot's
                                            // member gets 1. For a party [3, 5, -1, ...] with both
                                            // at 0, pos and work are both 2 and member 3 gets 1.
                                            work = 0;
                                            for (pos = 0; pos < 5; pos++)
                                            {
                                                if (app.scr_hensu[269 + pos] < 0)
                                                {
                                                    break;
                                                }
                                                if (sint_get2(app, app.scr_hensu, 394 + app.scr_hensu[269 + pos], 1115 + app.scr_hensu[269 + pos]) <= 0)
                                                {
                                                    work++;
                                                }
                                            }
                                            if (pos == work)
                                            {
                                                sint_set2(app, app.scr_hensu, 394 + app.scr_hensu[269], 1115 + app.scr_hensu[269], 1);
                                            }
                                        }
                                    }
                                    else if (app.msg_cmd_str == "CON")
                                    {
                                        // CON adds a member at the first empty slot. Finding the
                                        // member already present forces pos to 6, as does a full
                                        // party with no empty slot, and in both cases nothing is
                                        // added.
                                        for (pos = 0; pos < 6; pos++)
                                        {
                                            if (app.scr_hensu[269 + pos] == app.msg_num[0])
                                            {
                                                pos = 6;
                                                break;
                                            }
                                            if (app.scr_hensu[269 + pos] < 0)
                                            {
                                                break;
                                            }
                                        }
                                        if (pos < 6)
                                        {
                                            int[] equipTbl = new int[]
                                            {
                                                514,
                                                522,
                                                530,
                                                466,
                                                594,
                                                1219
                                            };
                                            // After adding, for the first four equipTbl entries,
                                            // an item id read at entry + member that is held more
                                            // than 99 times goes through item_chk with mode 0.
                                            app.scr_hensu[269 + pos] = (short)app.msg_num[0];
                                            for (pos = 0; pos < 4; pos++)
                                            {
                                                if (app.scr_hensu[equipTbl[pos] + app.msg_num[0]] >= 0 && get_have_item_num(app, app.scr_hensu[equipTbl[pos] + app.msg_num[0]], 0) > 99)
                                                {
                                                    item_chk(app, app.scr_hensu[equipTbl[pos] + app.msg_num[0]], 0);
                                                }
                                            }
                                        }
                                    }
                                    else if (app.msg_cmd_str == "PSAV")
                                    {
                                        // PSAV mode 0 copies the six slots into scr_flg 827 to
                                        // 832, each filled slot's scr_hensu[538 + member] into
                                        // scr_flg 837 onward, and scr_hensu[1000] into 1072. Mode
                                        // 1 copies them back; -1 for an empty slot survives the
                                        // sbyte storage.
                                        if (app.msg_num[0] == 0)
                                        {
                                            for (pos = 0; pos < 6; pos++)
                                            {
                                                app.scr_flg[827 + pos] = (sbyte)app.scr_hensu[269 + pos];
                                                if (app.scr_hensu[269 + pos] >= 0)
                                                {
                                                    app.scr_flg[837 + pos] = (sbyte)app.scr_hensu[538 + app.scr_hensu[269 + pos]];
                                                }
                                            }
                                            app.scr_hensu[1072] = app.scr_hensu[1000];
                                        }
                                        else if (app.msg_num[0] == 1)
                                        {
                                            for (pos = 0; pos < 6; pos++)
                                            {
                                                app.scr_hensu[269 + pos] = app.scr_flg[827 + pos];
                                                if (app.scr_hensu[269 + pos] >= 0)
                                                {
                                                    app.scr_hensu[538 + app.scr_hensu[269 + pos]] = app.scr_flg[837 + pos];
                                                }
                                            }
                                            app.scr_hensu[1000] = app.scr_hensu[1072];
                                        }
                                    }
                                    else if (app.msg_cmd_str == "CSET")
                                    {
                                        // CSET sets image_ptn[1] through get_ply_ptn: ids below 8
                                        // are used directly, anything else uses the first party
                                        // slot.
                                        if (app.msg_num[0] < 8)
                                        {
                                            app.image_ptn[1] = get_ply_ptn(app, app.msg_num[0]);
                                        }
                                        else
                                        {
                                            app.image_ptn[1] = get_ply_ptn(app, app.scr_hensu[269]);
                                        }
                                    }
                                    else if (app.msg_cmd_str == "VLOCK")
                                    {
                                        // VLOCK changes scr_flg[973] only when the argument
                                        // differs from it. From 0 it becomes 1 and the view and
                                        // view target snap to the scroll position; from any
                                        // nonzero value it becomes 0, so VLOCK 2 while it is 1
                                        // turns it off.
                                        if (app.scr_flg[973] != (sbyte)app.msg_num[0])
                                        {
                                            if (app.scr_flg[973] == 0)
                                            {
                                                app.scr_flg[973] = 1;
                                                app.view_x = app.view_object_x = app.scr_x;
                                                app.view_y = app.view_object_y = app.scr_y;
                                            }
                                            else
                                            {
                                                app.scr_flg[973] = 0;
                                            }
                                        }
                                    }
                                    else if (app.msg_cmd_str == "VCHAR")
                                    {
                                        // VCHAR points view target (second number, default 0) at
                                        // character msg_num[0] when it is not already. The map
                                        // stop and scroll base are taken at that character's
                                        // position, the resulting scr and mini_scr positions are
                                        // stored for the target, then gctrl_v2_scr_stop_set stores
                                        // the scroll limits (as the map load does: the room is
                                        // centred by its scroll, not by map_stop_err_ofx).
                                        target = 0;
                                        if (app.msg_num_cnt >= 2)
                                        {
                                            target = app.msg_num[1];
                                        }
                                        if (app.scr_hensu[291 + target] != (short)app.msg_num[0])
                                        {
                                            idx = app.msg_num[0];
                                            map_stop_set(app, app.gchr_x[idx], app.gchr_y[idx]);
                                            scroll_base_pos_get(app, app.gchr_x[idx], app.gchr_y[idx]);
                                            app.v2_scr_x[target] = app.scr_x;
                                            app.v2_scr_y[target] = app.scr_y;
                                            app.v2_mini_scr_x[target] = app.mini_scr_x;
                                            app.v2_mini_scr_y[target] = app.mini_scr_y;
                                            app.scr_hensu[291 + target] = (short)idx;
                                            gctrl_v2_scr_stop_set(app, 0, app.scr_min_x, app.scr_min_y, app.scr_max_x, app.scr_max_y);
                                        }
                                    }
                                    else if (app.msg_cmd_str == "LSET")
                                    {
                                        // LSET adjusts scr_hensu[738 + id] for ids below 8, with
                                        // msg_num[1] as mode and msg_num[2] as amount. A result of
                                        // -1 means no change; otherwise the entry is stored and
                                        // lvup_dat_set runs with 2.
                                        if (app.msg_num[0] < 8)
                                        {
                                            value = app.msg_num[2];
                                            if (app.msg_num[1] == 0)
                                            {
                                                // Mode 0 finds the highest entry among party
                                                // members. If it exceeds this id's entry, the new
                                                // value is that highest plus the amount, capped at
                                                // 98 and refused when not above the current one:
                                                // current 10, highest 15, amount -2 gives 13, while
                                                // amount -6 gives 9 and is refused.
                                                idx = app.scr_hensu[738 + app.msg_num[0]];
                                                for (work = 0; work < 6; work++)
                                                {
                                                    if (app.scr_hensu[269 + work] >= 0 && idx < app.scr_hensu[738 + app.scr_hensu[269 + work]])
                                                    {
                                                        idx = app.scr_hensu[738 + app.scr_hensu[269 + work]];
                                                    }
                                                }
                                                if (idx > app.scr_hensu[738 + app.msg_num[0]])
                                                {
                                                    idx += value;
                                                    if (idx <= app.scr_hensu[738 + app.msg_num[0]])
                                                    {
                                                        idx = -1;
                                                    }
                                                    else if (idx >= 98)
                                                    {
                                                        idx = 98;
                                                    }
                                                    value = idx;
                                                }
                                                else
                                                {
                                                    value = -1;
                                                }
                                            }
                                            else if (app.msg_num[1] == 1)
                                            {
                                                // Mode 1 copies the entry of the id given as amount,
                                                // refused when lower than the current one; any other
                                                // mode stores the amount as given.
                                                value = app.scr_hensu[738 + value];
                                                if (value < app.scr_hensu[738 + app.msg_num[0]])
                                                {
                                                    value = -1;
                                                }
                                            }
                                            if (value >= 0)
                                            {
                                                app.scr_hensu[738 + app.msg_num[0]] = (short)value;
                                                lvup_dat_set(app, app.msg_num[0], 2);
                                            }
                                        }
                                    }
                                    else if (app.msg_cmd_str == "YDPLT")
                                    {
                                        app.yad_plate_flg = (sbyte)app.msg_num[0];
                                    }
                                    else if (app.msg_cmd_str == "MWIN")
                                    {
                                        if (app.scr_msg_disp_up_flg != app.msg_num[0])
                                        {
                                            app.scr_msg_disp_up_flg = (sbyte)app.msg_num[0];
                                        }
                                    }
                                    else if (app.msg_cmd_str == "MBIT")
                                    {
                                        // MBIT and MBITCLR set and clear bit n of the field at
                                        // scr_hensu 312 through sint_bit_set.
                                        sint_bit_set(app, app.scr_hensu, 312, 3, app.msg_num[0], 1);
                                    }
                                    else if (app.msg_cmd_str == "CLRSAV")
                                    {
                                        // CLRSAV copies all 2000 flags and 6000 variables into the
                                        // mem arrays, once per mes_clear_save_flg. In the copy,
                                        // indices 0 to 4 get the two-part value at 394/1115
                                        // rebuilt as the sum of the pairs at 402/1123, 546/1131
                                        // and 722/1139, and entry 410 as the sum of 418, 554 and
                                        // 730; then fixed entries are overwritten.
                                        if (app.mes_clear_save_flg == 0)
                                        {
                                            for (pos = 0; pos < 2000; pos++)
                                            {
                                                app.mem_flg[pos] = app.scr_flg[pos];
                                            }
                                            for (pos = 0; pos < 6000; pos++)
                                            {
                                                app.mem_hensu[pos] = app.scr_hensu[pos];
                                            }
                                            for (pos = 0; pos < 5; pos++)
                                            {
                                                sint_set2(app, app.mem_hensu, 394 + pos, 1115 + pos, sint_get2(app, app.mem_hensu, 402 + pos, 1123 + pos) + sint_get2(app, app.mem_hensu, 546 + pos, 1131 + pos) + sint_get2(app, app.mem_hensu, 722 + pos, 1139 + pos));
                                                app.mem_hensu[410 + pos] = (short)(app.mem_hensu[418 + pos] + app.mem_hensu[554 + pos] + app.mem_hensu[730 + pos]);
                                                app.mem_hensu[1040 + pos] &= (sbyte)(mask = 16384);
                                            }
                                            app.mem_hensu[3] = 0;
                                            app.mem_hensu[0] = 0;
                                            app.mem_hensu[2] = 0;
                                            app.mem_flg[12] = 0;
                                            app.mem_hensu[10] = 200;
                                            app.mem_hensu[11] = 200;
                                            app.mem_hensu[7] = 1;
                                            app.mem_hensu[294] = 780;
                                            app.mem_hensu[295] = 4920;
                                            app.mem_hensu[1110] = 1;
                                            app.mem_hensu[90] = 1;
                                            app.mem_hensu[91] = 1;
                                            app.mes_clear_save_flg = 1;
                                        }
                                    }
                                    else if (app.msg_cmd_str == "TKSAV")
                                    {
                                        // TKSAV makes the same copy without the per-index rebuild
                                        // and with different fixed entries. It shares
                                        // mes_clear_save_flg with CLRSAV, so while that flag is
                                        // set neither runs again.
                                        if (app.mes_clear_save_flg == 0)
                                        {
                                            for (pos = 0; pos < 2000; pos++)
                                            {
                                                app.mem_flg[pos] = app.scr_flg[pos];
                                            }
                                            for (pos = 0; pos < 6000; pos++)
                                            {
                                                app.mem_hensu[pos] = app.scr_hensu[pos];
                                            }
                                            app.mem_hensu[3] = 0;
                                            app.mem_hensu[0] = 0;
                                            app.mem_hensu[2] = 0;
                                            app.mem_flg[12] = 0;
                                            app.mem_hensu[10] = 200;
                                            app.mem_hensu[11] = 200;
                                            app.mem_hensu[7] = 1;
                                            app.mem_hensu[294] = 1620;
                                            app.mem_hensu[295] = 1380;
                                            app.mem_hensu[1110] = 0;
                                            app.mes_clear_save_flg = 1;
                                        }
                                    }
                                    else if (app.msg_cmd_str == "SKLSET")
                                    {
                                        // SKLSET sets the bit SKLCHK tests; the test first leaves
                                        // an already set bit alone.
                                        if (sint_bit_get(app, app.scr_hensu, 602 + app.msg_num[0] * 4, 4, app.msg_num[1] + 1) == 0)
                                        {
                                            sint_bit_set(app, app.scr_hensu, 602 + app.msg_num[0] * 4, 4, app.msg_num[1] + 1, 1);
                                        }
                                    }
                                    else if (app.msg_cmd_str == "EQU_SET")
                                    {
                                        // EQU_SET works for member ids below 8. Kinds 1, 2 and 3
                                        // map to slots 0, 1 and 2; kind 8 maps to slot 3 but takes
                                        // its base from item_base_tbl[3]. Other kinds do nothing.
                                        target = app.msg_num[0];
                                        if (target < 8)
                                        {
                                            int itemNo = app.msg_num[2];
                                            int itemKind = app.msg_num[1];
                                            int equipSlot = -1;
                                            if (itemKind == 1)
                                            {
                                                equipSlot = 0;
                                            }
                                            else if (itemKind == 2)
                                            {
                                                equipSlot = 1;
                                            }
                                            else if (itemKind == 3)
                                            {
                                                equipSlot = 2;
                                            }
                                            else if (itemKind == 8)
                                            {
                                                equipSlot = 3;
                                                itemKind = 3;
                                            }
                                            if (equipSlot != -1)
                                            {
                                                // Item 9999 goes to item_soubi in the third argument
                                                // with -1 as the fifth; any other number becomes
                                                // item_base_tbl[kind] + number in the fifth with -1
                                                // as the third.
                                                if (itemNo != 9999)
                                                {
                                                    itemNo = item_base_tbl[itemKind] + app.msg_num[2];
                                                    item_soubi(app, equipSlot, -1, target, itemNo, 0);
                                                }
                                                else
                                                {
                                                    item_soubi(app, equipSlot, itemNo, target, -1, 0);
                                                }
                                            }
                                        }
                                    }
                                    else if (app.msg_cmd_str == "MSG_UP")
                                    {
                                        app.scr_msg_up_flg = 1;
                                    }
                                    else if (app.msg_cmd_str == "JIN_SET")
                                    {
                                        jinkei_set(app, app.msg_num[0]);
                                    }
                                    else if (app.msg_cmd_str == "HALF")
                                    {
                                        // HALF acts only when something differs: the mode in
                                        // scr_flg[91], or, with mode 1 or more, the value at 262
                                        // or, when at least two numbers are given, the level in
                                        // scr_flg[90]. Any pending fade is cancelled first.
                                        if (app.scr_flg[91] != app.msg_num[0] || (app.msg_num_cnt >= 2 && app.msg_num[0] >= 1 && (sint_cmp(app, app.scr_hensu, 262, app.msg_num[1]) != 0 || app.scr_flg[90] != app.msg_num[2]) || app.msg_num[0] >= 1 && sint_cmp(app, app.scr_hensu, 262, app.msg_num[1]) != 0))
                                        {
                                            app.data_FlgHalfDrawAlphaWait = 0;
                                            app.scr_flg[91] = (sbyte)app.msg_num[0];
                                            // A nonzero mode stores the second number at 262. With
                                            // three numbers the third, held within 0 to 100,
                                            // becomes the level; with two, mode 1 gives level 90
                                            // and other modes 100.
                                            if (app.scr_flg[91] != 0)
                                            {
                                                sint_set(app, app.scr_hensu, 262, app.msg_num[1]);
                                                if (app.msg_num_cnt > 2)
                                                {
                                                    app.scr_flg[90] = (sbyte)app.msg_num[2];
                                                    if (app.scr_flg[90] < 0)
                                                    {
                                                        app.scr_flg[90] = 0;
                                                    }
                                                    else if (app.scr_flg[90] > 100)
                                                    {
                                                        app.scr_flg[90] = 100;
                                                    }
                                                    app.data_FlgHalfDrawAlphaObj = app.scr_flg[90];
                                                    // Five numbers start a fade in 8.8 fixed point from
                                                    // the level to the fourth number over the fifth
                                                    // number of steps. From 20 to 80 over 30: work 5120,
                                                    // add (20480 - 5120) / 30 = 512, that is 2 per step.
                                                    // A step count of 0 or less means no fade.
                                                    if (app.msg_num_cnt > 4)
                                                    {
                                                        app.data_FlgHalfDrawAlphaWork = app.data_FlgHalfDrawAlphaObj << 8;
                                                        app.data_FlgHalfDrawAlphaObj = app.msg_num[3];
                                                        if (app.data_FlgHalfDrawAlphaObj < 0)
                                                        {
                                                            app.data_FlgHalfDrawAlphaObj = 0;
                                                        }
                                                        else if (app.data_FlgHalfDrawAlphaObj > 100)
                                                        {
                                                            app.data_FlgHalfDrawAlphaObj = 100;
                                                        }
                                                        app.data_FlgHalfDrawAlphaAdd = (app.data_FlgHalfDrawAlphaObj << 8) - app.data_FlgHalfDrawAlphaWork;
                                                        app.data_FlgHalfDrawAlphaWait = app.msg_num[4];
                                                        if (app.data_FlgHalfDrawAlphaWait > 0)
                                                        {
                                                            app.data_FlgHalfDrawAlphaAdd /= app.data_FlgHalfDrawAlphaWait;
                                                        }
                                                        else
                                                        {
                                                            app.data_FlgHalfDrawAlphaWait = 0;
                                                        }
                                                    }
                                                }
                                                else if (app.scr_flg[91] == 1)
                                                {
                                                    app.scr_flg[90] = 90;
                                                }
                                                else
                                                {
                                                    app.scr_flg[90] = 100;
                                                }
                                            }
                                            else if (app.msg_num_cnt > 1)
                                            {
                                                // Mode 0 with a step count fades from the current
                                                // level to 0 over that many steps and keeps
                                                // scr_flg[91] at 1 meanwhile; level 100 over 50
                                                // steps gives work 25600 and add -512. A count of 0
                                                // or less leaves the mode off.
                                                app.data_FlgHalfDrawAlphaWait = app.msg_num[1];
                                                if (app.data_FlgHalfDrawAlphaWait > 0)
                                                {
                                                    app.data_FlgHalfDrawAlphaWork = (app.scr_flg[90] & 255) << 8;
                                                    app.data_FlgHalfDrawAlphaObj = 0;
                                                    app.data_FlgHalfDrawAlphaAdd = (0 - app.data_FlgHalfDrawAlphaWork) / app.data_FlgHalfDrawAlphaWait;
                                                    app.scr_flg[91] = 1;
                                                }
                                                else
                                                {
                                                    app.data_FlgHalfDrawAlphaWait = 0;
                                                }
                                            }
                                        }
                                    }
                                    else if (app.msg_cmd_str == "WIN_PUT")
                                    {
                                        if (app.scr_msg_win_put_flg != app.msg_num[0])
                                        {
                                            app.scr_msg_win_put_flg = (sbyte)app.msg_num[0];
                                        }
                                    }
                                    else if (app.msg_cmd_str == "SH_MSG")
                                    {
                                        // SH_MSG: a change to a nonzero value sets not_flip_cnt to
                                        // 2, and while the value is nonzero every state pass also
                                        // sets the shared reveal counter to its maximum.
                                        if (app.scr_msg_shop_msg_flg != (sbyte)app.msg_num[0])
                                        {
                                            app.scr_msg_shop_msg_flg = (sbyte)app.msg_num[0];
                                            if (app.scr_msg_shop_msg_flg != 0)
                                            {
                                                app.not_flip_cnt = 2;
                                            }
                                        }
                                        if (app.scr_msg_shop_msg_flg != 0)
                                        {
                                            app.scr_msg_put_cnt = app.scr_msg_cnt_max;
                                        }
                                    }
                                    else if (app.msg_cmd_str == "ENC_LOK")
                                    {
                                        if (app.scr_hensu[1088] != app.msg_num[0])
                                        {
                                            app.scr_hensu[1088] = (short)app.msg_num[0];
                                        }
                                    }
                                    else if (app.msg_cmd_str == "TRE_LOK")
                                    {
                                        if (app.scr_hensu[1089] != app.msg_num[0])
                                        {
                                            app.scr_hensu[1089] = (short)app.msg_num[0];
                                        }
                                    }
                                    else if (app.msg_cmd_str == "ESCNUM")
                                    {
                                        if (app.scr_hensu[268] != app.msg_num[0])
                                        {
                                            app.scr_hensu[268] = (short)app.msg_num[0];
                                        }
                                    }
                                    else if (app.msg_cmd_str == "B_OFF")
                                    {
                                        // B_OFF acts only when scr_flg[983] is nonzero. Values 1
                                        // and 2 copy the player's position and facing into gchr
                                        // entries 1 and 2 and into ride records 0 and 1; other
                                        // values fill ride record 2 with the player's position and
                                        // a fixed facing of 2.
                                        if (app.scr_flg[983] != 0)
                                        {
                                            switch (app.scr_flg[983])
                                            {
                                                case 1:
                                                    app.scr_flg[994] = 1;
                                                    app.scr_flg[1003] = app.gchr_muki[app.plyIdx];
                                                    app.scr_hensu[253] = app.gchr_x[1] = app.gchr_x[app.plyIdx];
                                                    app.scr_hensu[254] = app.gchr_y[1] = app.gchr_y[app.plyIdx];
                                                    world_flg_ride_map_set(app, 1, 1);
                                                    world_ride_pos_set(app, 0, 0, app.scr_hensu[253]);
                                                    world_ride_pos_set(app, 0, 1, app.scr_hensu[254]);
                                                    world_ride_pos_set(app, 0, 2, app.scr_flg[1003]);
                                                    break;
                                                case 2:
                                                    app.air_ship_ofy = 0;
                                                    app.scr_flg[58] = 1;
                                                    app.scr_flg[1004] = app.gchr_muki[app.plyIdx];
                                                    app.scr_hensu[93] = app.gchr_x[2] = app.gchr_x[app.plyIdx];
                                                    app.scr_hensu[94] = app.gchr_y[2] = app.gchr_y[app.plyIdx];
                                                    world_flg_ride_map_set(app, 2, 1);
                                                    world_ride_pos_set(app, 1, 0, app.scr_hensu[93]);
                                                    world_ride_pos_set(app, 1, 1, app.scr_hensu[94]);
                                                    world_ride_pos_set(app, 1, 2, app.scr_flg[1004]);
                                                    break;
                                                default:
                                                    app.scr_flg[65] = 1;
                                                    app.scr_flg[1017] = 2;
                                                    app.scr_hensu[95] = app.gchr_x[app.plyIdx];
                                                    app.scr_hensu[96] = app.gchr_y[app.plyIdx];
                                                    world_flg_ride_map_set(app, 3, 1);
                                                    world_ride_pos_set(app, 2, 0, app.scr_hensu[95]);
                                                    world_ride_pos_set(app, 2, 1, app.scr_hensu[96]);
                                                    world_ride_pos_set(app, 2, 2, app.scr_flg[1017]);
                                                    break;
                                            }
                                            // Afterwards 983 is cleared, the player image is
                                            // rebuilt from the first party slot and chrMakChk
                                            // raised.
                                            app.scr_flg[983] = 0;
                                            app.image_ptn[1] = get_ply_ptn(app, app.scr_hensu[269]);
                                            app.chrMakChk = true;
                                        }
                                    }
                                    else if (app.msg_cmd_str == "FUKI")
                                    {
                                        // FUKI, once per mes_fuki bit, sets the gchr_fuk value,
                                        // its mode and a move count of 16 for character
                                        // msg_num[0]; ids of 180 and above are ignored but still
                                        // use up the bit.
                                        if ((app.mes_fuki_bit & 1 << app.mes_fuki_cnt) == 0)
                                        {
                                            idx = app.msg_num[0];
                                            if (idx < 180)
                                            {
                                                app.gchr_fuk[idx] = (sbyte)app.msg_num[1];
                                                app.gchr_fuk_mode[idx] = (sbyte)app.msg_num[2];
                                                app.gchr_fuk_move_cnt[idx] = 16;
                                            }
                                            app.mes_fuki_bit |= 1 << (app.mes_fuki_cnt & 31);
                                            app.mes_fuki_cnt++;
                                        }
                                    }
                                    else if (app.msg_cmd_str == "MCKL")
                                    {
                                        // MCKL stops a character on the move list: it is removed,
                                        // cleared as move_aft_eve if it held that, and its target
                                        // x and y are set to where it stands. A nonzero old z
                                        // resets z to 0 and the z target to gchr_make_z.
                                        if (app.move_chr_cnt > 0 && move_chr_chk(app, app.msg_num[0]) != -1)
                                        {
                                            if (app.move_aft_eve == app.msg_num[0])
                                            {
                                                app.move_aft_eve = -1;
                                            }
                                            move_chr_kill(app, app.msg_num[0]);
                                            if (app.gchr_object_x[app.msg_num[0]] != app.gchr_x[app.msg_num[0]])
                                            {
                                                app.gchr_object_x[app.msg_num[0]] = app.gchr_x[app.msg_num[0]];
                                            }
                                            if (app.gchr_object_y[app.msg_num[0]] != app.gchr_y[app.msg_num[0]])
                                            {
                                                app.gchr_object_y[app.msg_num[0]] = app.gchr_y[app.msg_num[0]];
                                            }
                                            if (app.gchr_old_z[app.msg_num[0]] != 0)
                                            {
                                                app.gchr_old_z[app.msg_num[0]] = 0;
                                                app.gchr_z[app.msg_num[0]] = 0;
                                                app.gchr_object_z[app.msg_num[0]] = app.gchr_make_z[app.msg_num[0]];
                                            }
                                        }
                                    }
                                    else if (app.msg_cmd_str == "MYCS")
                                    {
                                        // MYCS registers the character with the mov_yuka control
                                        // only when it is not yet registered; MYCC removes it only
                                        // when it is.
                                        if (mov_yuka_ctrl_idx_get(app, app.msg_num[0]) == -1)
                                        {
                                            mov_yuka_ctrl_chr_set(app, app.msg_num[0]);
                                        }
                                    }
                                    else if (app.msg_cmd_str == "MYCC")
                                    {
                                        if (mov_yuka_ctrl_idx_get(app, app.msg_num[0]) != -1)
                                        {
                                            mov_yuka_ctrl_chr_clr(app, app.msg_num[0]);
                                        }
                                    }
                                    else if (app.msg_cmd_str == "MSG_F_POS")
                                    {
                                        // MSG_F_POS: values above 240 cancel the position; others
                                        // set its x.
                                        if (app.msg_num[0] > 240)
                                        {
                                            app.scr_msg_fuki_cancel_flg = 1;
                                        }
                                        else
                                        {
                                            app.scr_msg_fuki_cancel_flg = 0;
                                            app.scr_msg_fuki_pos_x = (short)app.msg_num[0];
                                        }
                                    }
                                    else if (app.msg_cmd_str == "PTRST")
                                    {
                                        // PTRST copies the pattern counter of the second character
                                        // onto the first, so both run in step.
                                        app.gchr_ptn_cnt[app.msg_num[0]] = app.gchr_ptn_cnt[app.msg_num[1]];
                                    }
                                    else if (app.msg_cmd_str == "ICH")
                                    {
                                        int chrNo = app.msg_num[0];
                                        int imageNo = app.msg_num[1];
                                        if (app.gchr_image_num[chrNo] != imageNo)
                                        {
                                            app.gchr_image_num[chrNo] = (sbyte)imageNo;
                                        }
                                    }
                                    else if (app.msg_cmd_str == "KP_ADD")
                                    {
                                        // KP_ADD adds to the two-part value at kakin_hensu 0,
                                        // capped at 99999, saves the array through
                                        // data_idx_save_short and calls kakin_point_update. Its
                                        // guard mes_kakin_point_flg is shared with ST_ADD, so
                                        // while it is set neither runs again.
                                        if (app.mes_kakin_point_flg == 0)
                                        {
                                            sint_add(app, app.kakin_hensu, 0, app.msg_num[0]);
                                            if (sint_get(app, app.kakin_hensu, 0) >= 99999)
                                            {
                                                sint_set(app, app.kakin_hensu, 0, 99999);
                                            }
                                            data_idx_save_short(app, app.kakin_hensu, 6, 0, app.kakin_hensu.Length);
                                            kakin_point_update(app);
                                            app.mes_kakin_point_flg = 1;
                                        }
                                    }
                                    else if (app.msg_cmd_str == "FRND" || app.msg_cmd_str == "HRND")
                                    {
                                        // Passes 0 for FRND and -1 for HRND to flg_hen_rnd_set
                                        // with the first three numbers; a nonzero fourth raises
                                        // chrMakChk. Guarded per code by the mes_flg_hen_rnd bits.
                                        if ((app.mes_flg_hen_rnd_bit & 1 << app.mes_flg_hen_rnd_cnt) == 0)
                                        {
                                            flg_hen_rnd_set(app, app.msg_cmd_str == "FRND" ? 0 : -1, app.msg_num[0], app.msg_num[1], app.msg_num[2]);
                                            if (app.msg_num[3] != 0)
                                            {
                                                app.chrMakChk = true;
                                            }
                                            app.mes_flg_hen_rnd_bit |= 1 << (app.mes_flg_hen_rnd_cnt & 31);
                                            app.mes_flg_hen_rnd_cnt++;
                                        }
                                    }
                                    else if (app.msg_cmd_str == "ENC_RESET")
                                    {
                                        if (app.encounter_init_flg == 0)
                                        {
                                            app.encounter_init_flg = 1;
                                        }
                                    }
                                    else if (app.msg_cmd_str == "MBITCLR")
                                    {
                                        sint_bit_set(app, app.scr_hensu, 312, 3, app.msg_num[0], 0);
                                    }
                                    else if (app.msg_cmd_str == "SAVPOS")
                                    {
                                        // SAVPOS saves the player's position and facing at
                                        // scr_hensu 265 to 267. The e code uses 265 and 266 for -1
                                        // arguments, and the t code returns to all three when
                                        // scr_flg[62] or [13] is set.
                                        app.scr_hensu[265] = app.gchr_x[app.plyIdx];
                                        app.scr_hensu[266] = app.gchr_y[app.plyIdx];
                                        app.scr_hensu[267] = app.gchr_muki[app.plyIdx];
                                    }
                                    else if (app.msg_cmd_str == "MAPOBJCLR")
                                    {
                                        map_top_obj_init(app);
                                    }
                                    else if (app.msg_cmd_str == "ST_ADD")
                                    {
                                        // ST_ADD needs more than two numbers: the first is a
                                        // member and the rest are taken in pairs for stat_add_set,
                                        // so ST_ADD,2,0,5,3,1 makes calls with (0,5) and (3,1).
                                        if (app.mes_kakin_point_flg == 0)
                                        {
                                            if (app.msg_num_cnt > 2)
                                            {
                                                for (pos = 1; pos < app.msg_num_cnt; pos += 2)
                                                {
                                                    stat_add_set(app, app.msg_num[0], 0 + app.msg_num[pos], app.msg_num[pos + 1], 1);
                                                }
                                            }
                                            app.mes_kakin_point_flg = 1;
                                        }
                                    }
                                    else if (app.msg_cmd_str == "SETUMEI")
                                    {
                                        setSetumeiWinCtrl(app, app.msg_num, app.msg_num_cnt, screen_ofx);
                                    }
                                    // Runs after every applied command in the list, whichever it
                                    // was.
                                    ace_soubi_hensu_chk(app);
                                }
                            }
                            // Restores pos after the list, undoing its use as a loop counter
                            // inside the commands.
                            pos = app.str_num_idx - 1;
                            break;
                        // Two-digit vibration time, sent once per mes_vib_flg on state passes;
                        // both digits are consumed on every pass.
                        case 'V':
                            if (put_cnt >= 65534)
                            {
                                num = int.Parse(menustr.Substring(pos, 2));
                                if (app.mes_vib_flg == 0)
                                {
                                    vib_time_set(app, num);
                                    app.mes_vib_flg = 1;
                                }
                            }
                            pos++;
                            break;
                        // View layout: the digit picks split (0) or single (other), and an
                        // optional parenthesis right after the digit gives map numbers, so parsing
                        // starts at pos + 2. This runs on every pass.
                        case 'X':
                            num = int.Parse(menustr.Substring(pos, 1));
                            ch = src[pos + 1];
                            if (num == 0)
                            {
                                int[] maps = new int[2];
                                maps[0] = 0;
                                maps[1] = 1;
                                if (ch == '(')
                                {
                                    app.str_num_idx = pos + 2;
                                    maps[0] = str_num_get(app, menustr, app.str_num_idx, ",)");
                                    maps[1] = str_num_get(app, menustr, app.str_num_idx, ",)");
                                    pos = app.str_num_idx - 1;
                                }
                                // The comparison with scr_hensu 290 to 292 keeps an unchanged
                                // split layout from being set up again on each pass.
                                if (app.scr_hensu[290] == 0 || app.scr_hensu[291] != maps[0] || app.scr_hensu[292] != maps[1])
                                {
                                    v2_scr_cnt_set(app, 1);
                                    // Each split half is sized in 60-pixel cells, rounded up and
                                    // then halved rounding up: a width of 960 gives (960 + 59) /
                                    // 60 = 16 cells and (16 + 1) / 2 = 8 per half. The second half
                                    // starts at offset 140.
                                    v2_scr_data_set(app, 0, maps[0], 0, 0, ((short)((screen_width + 59) / 60) + 1) / 2, (short)((screen_height + 59) / 60));
                                    v2_scr_data_set(app, 1, maps[1], 140, 0, ((short)((screen_width + 59) / 60) + 1) / 2, (short)((screen_height + 59) / 60));
                                    char_view_change(app, maps[0]);
                                    char_view_change(app, maps[1]);
                                    app.scr_flg[973] = 0;
                                    app.map_rewrite_flg = 1;
                                }
                            }
                            else
                            {
                                // The single view defaults to map 0 and spans the full rounded-up
                                // cell width.
                                int mapNo = 0;
                                if (ch == '(')
                                {
                                    app.str_num_idx = pos + 2;
                                    mapNo = str_num_get(app, menustr, app.str_num_idx, ",)");
                                    pos = app.str_num_idx - 1;
                                }
                                if (app.scr_hensu[290] != 0 || app.scr_hensu[291] != mapNo)
                                {
                                    v2_scr_cnt_set(app, 0);
                                    v2_scr_data_set(app, 0, mapNo, 0, 0, (short)((screen_width + 59) / 60), (short)((screen_height + 59) / 60));
                                    char_view_change(app, mapNo);
                                    app.map_rewrite_flg = 1;
                                }
                            }
                            break;
                        // Effect lock bookkeeping; result becomes 1 on every pass that meets this
                        // code.
                        case 'e':
                            result = 1;
                            ch = src[pos];
                            if (ch == '(')
                            {
                                app.str_num_idx = pos + 1;
                                value = str_num_get(app, menustr, app.str_num_idx, ",)");
                                num = str_num_get(app, menustr, app.str_num_idx, ",)");
                                param3 = str_num_get(app, menustr, app.str_num_idx, ",)");
                                param4 = str_num_get(app, menustr, app.str_num_idx, ",)");
                                param5 = str_num_get(app, menustr, app.str_num_idx, ",)");
                                pos = app.str_num_idx - 1;
                                // Second and third numbers of -1 take the position saved by SAVPOS
                                // at scr_hensu 265 and 266.
                                if (num == -1)
                                {
                                    num = app.scr_hensu[265];
                                }
                                if (param3 == -1)
                                {
                                    param3 = app.scr_hensu[266];
                                }
                                if (put_cnt >= 65534 && (app.tefe_set_flg & 1 << app.tefe_set_cnt) == 0)
                                {
                                    // Once per tefe bit, value 9999 kills the effect held in lock
                                    // slot param5 - 1, resets back_shake and frees the slot; any
                                    // other value with param5 above 0 stores battle_efe_idx in
                                    // that slot.
                                    if (value == 9999)
                                    {
                                        if (app.tefe_lock_tbl[param5 - 1] >= 0)
                                        {
                                            efe_kill(app.tefe_lock_tbl[param5 - 1]);
                                            shared_data.back_shake = 0;
                                            app.tefe_lock_tbl[param5 - 1] = -1;
                                            app.tefe_lock_cnt--;
                                        }
                                    }
                                    else if (param5 > 0)
                                    {
                                        app.tefe_lock_tbl[param5 - 1] = app.battle_efe_idx;
                                        app.tefe_lock_cnt++;
                                    }
                                    app.tefe_set_flg |= 1 << (app.tefe_set_cnt & 31);
                                    app.tefe_set_cnt++;
                                }
                            }
                            break;
                        // Warp. Defaults are map 207, the player's current cell (pixel / 60) and
                        // the player's facing.
                        case 't':
                            app.str_num_idx = pos + 1;
                            target = 207;
                            posX = app.gchr_x[app.plyIdx] / 60;
                            posY = app.gchr_y[app.plyIdx] / 60;
                            subX = subY = 0;
                            dir = app.gchr_muki[app.plyIdx];
                            app.str_end_cod = '\0';
                            // Letters are read one at a time until ) is met. Direction letters
                            // carry no number, so they take the next character as the terminator
                            // by hand.
                            while (app.str_end_cod != ')')
                            {
                                app.str_end_cod = src[app.str_num_idx];
                                app.str_num_idx++;
                                switch (app.str_end_cod)
                                {
                                    case '0':
                                        ch = src[app.str_num_idx];
                                        // A token starting 0x, read by str_num_get from the 0,
                                        // sets the map; other numbers starting with 0 are read and
                                        // discarded.
                                        value = str_num_get(app, menustr, app.str_num_idx - 1, ",)");
                                        if (ch == 'x')
                                        {
                                            target = value;
                                        }
                                        break;
                                    case 'X':
                                        // X and Y give cells with a fraction: if str_num_dec were
                                        // 5 and str_num_car 10, X3 with that fraction gives 3 * 60
                                        // + 30 = 210.
                                        posX = str_num_get(app, menustr, app.str_num_idx, ",)");
                                        subX = app.str_num_dec * 60 / app.str_num_car;
                                        break;
                                    case 'Y':
                                        posY = str_num_get(app, menustr, app.str_num_idx, ",)");
                                        subY = app.str_num_dec * 60 / app.str_num_car;
                                        break;
                                    case 'R':
                                        dir = 0;
                                        app.str_end_cod = src[app.str_num_idx];
                                        app.str_num_idx++;
                                        break;
                                    case 'U':
                                        dir = 1;
                                        app.str_end_cod = src[app.str_num_idx];
                                        app.str_num_idx++;
                                        break;
                                    case 'L':
                                        dir = 2;
                                        app.str_end_cod = src[app.str_num_idx];
                                        app.str_num_idx++;
                                        break;
                                    case 'D':
                                        dir = 3;
                                        app.str_end_cod = src[app.str_num_idx];
                                        app.str_num_idx++;
                                        break;
                                }
                            }
                            pos = app.str_num_idx - 1;
                            // Applied once per mes_worp_flg on state passes. The plain map is
                            // stored as given, while the overrides below shift their map numbers
                            // left by 2, so map 5 becomes 20.
                            if (put_cnt >= 65534 && app.mes_worp_flg == 0)
                            {
                                app.worpPosX = posX * 60 + subX;
                                app.worpPosY = posY * 60 + subY;
                                app.worpMuki = (sbyte)dir;
                                app.worpMap = target;
                                app.worpFlg = 2;
                                app.mes_worp_flg = 1;
                                // scr_flg[911] at 1 selects escape table row scr_hensu[260]. A row
                                // whose first column is 9999 points into the extended table: from
                                // the row in column 1, column 2 rows are searched for one whose
                                // index + 1 equals scr_hensu[268], which ESCNUM sets.
                                if (app.scr_flg[911] == 1)
                                {
                                    if (map_escape_tbl[app.scr_hensu[260]][0] == 9999)
                                    {
                                        work = map_escape_tbl[app.scr_hensu[260]][1];
                                        for (idx = 0; idx < map_escape_tbl[app.scr_hensu[260]][2]; idx++)
                                        {
                                            if (map_escape_ex_idx_tbl[work + idx] + 1 == app.scr_hensu[268])
                                            {
                                                break;
                                            }
                                        }
                                        // A match supplies map, cell and an optional new row; no
                                        // match keeps the player where they stand on the current
                                        // map.
                                        if (idx < map_escape_tbl[app.scr_hensu[260]][2])
                                        {
                                            app.worpMap = map_escape_ex_tbl[work + idx][0] << 2;
                                            app.worpPosX = map_escape_ex_tbl[work + idx][1] * 60;
                                            app.worpPosY = map_escape_ex_tbl[work + idx][2] * 60;
                                            // A non-negative fourth column becomes the new row in
                                            // scr_hensu[260], copied to 1114 when it is from 1 to
                                            // 9.
                                            if (map_escape_ex_tbl[work + idx][3] >= 0)
                                            {
                                                app.scr_hensu[260] = (short)map_escape_ex_tbl[work + idx][3];
                                                if (app.scr_hensu[260] <= 9 && app.scr_hensu[260] > 0)
                                                {
                                                    app.scr_hensu[1114] = app.scr_hensu[260];
                                                }
                                            }
                                        }
                                        else
                                        {
                                            app.worpPosX = app.gchr_x[app.plyIdx];
                                            app.worpPosY = app.gchr_y[app.plyIdx];
                                            app.worpMuki = app.gchr_muki[app.plyIdx];
                                            app.worpMap = app.scr_hensu[299] << 2;
                                        }
                                    }
                                    else
                                    {
                                        app.worpMap = map_escape_tbl[app.scr_hensu[260]][0] << 2;
                                        app.worpPosX = map_escape_tbl[app.scr_hensu[260]][1] * 60;
                                        app.worpPosY = map_escape_tbl[app.scr_hensu[260]][2] * 60;
                                        if (map_escape_tbl[app.scr_hensu[260]][3] >= 0)
                                        {
                                            app.scr_hensu[260] = (short)map_escape_tbl[app.scr_hensu[260]][3];
                                            if (app.scr_hensu[260] <= 9 && app.scr_hensu[260] > 0)
                                            {
                                                app.scr_hensu[1114] = app.scr_hensu[260];
                                            }
                                        }
                                    }
                                    // 911 becomes 2 after the escape route is set.
                                    app.scr_flg[911] = 2;
                                }
                                else if (app.scr_flg[62] != 0)
                                {
                                    // Flag 62 or 13 returns to the position saved at 265 to 267,
                                    // keeping the requested map; 62 sets 911 to 3 and 13 is
                                    // cleared.
                                    app.worpPosX = app.scr_hensu[265];
                                    app.worpPosY = app.scr_hensu[266];
                                    app.worpMuki = (sbyte)app.scr_hensu[267];
                                    app.scr_flg[911] = 3;
                                }
                                else if (app.scr_flg[13] != 0)
                                {
                                    app.worpPosX = app.scr_hensu[265];
                                    app.worpPosY = app.scr_hensu[266];
                                    app.worpMuki = (sbyte)app.scr_hensu[267];
                                    app.scr_flg[13] = 0;
                                }
                                else if (app.scr_flg[66] != 0)
                                {
                                    // Flag 66 restores a saved set at 1227 to 1232: map, x, y, the
                                    // row for 260, the value for 1114 and scr_flg[983]; then 66 is
                                    // cleared and 911 set to 2.
                                    app.worpMap = app.scr_hensu[1229] << 2;
                                    app.worpPosX = app.scr_hensu[1227];
                                    app.worpPosY = app.scr_hensu[1228];
                                    app.scr_hensu[260] = app.scr_hensu[1231];
                                    app.scr_hensu[1114] = app.scr_hensu[1230];
                                    app.scr_flg[983] = (sbyte)app.scr_hensu[1232];
                                    app.scr_flg[66] = 0;
                                    app.scr_flg[911] = 2;
                                }
                                // Unless scr_hensu[275] is 9999, flg_eve_sys_set runs with it
                                // after a warp is set here.
                                if (app.scr_hensu[275] != 9999)
                                {
                                    flg_eve_sys_set(app, app.scr_hensu[275]);
                                }
                            }
                            break;
                        // Move path for the target number read before the parenthesis. Each
                        // parenthesised group becomes one point in the shared wk_move scratch
                        // arrays; groups are joined by +( and may be followed by +A, +E or +L
                        // options. Parsing runs on every pass, but points are copied into a move
                        // slot only on state passes.
                        case 'm':
                            {
                                int battleIdx = 0;
                                int[] paraCnt = new int[2];
                                int afterEve = 0;
                                int chain = 0;
                                int cmdCnt = 0;
                                int slot, elem, grp;
                                app.str_num_idx = pos;
                                loopFlg = actFlg = pointCnt = 0;
                                target = str_num_get(app, menustr, app.str_num_idx, "(");
                                parsing = true;
                                while (parsing)
                                {
                                    if (pointCnt == 0)
                                    {
                                        // The first point starts at the target: 210 to 219 are
                                        // battle positions through btl_narabi_idx_get, 220 to 223
                                        // battle indices 0 to 3, both at speed 8; 200 and 201 are
                                        // the view, which also snaps view and view target to its
                                        // scroll position, at speed 60 / cel_move_cnt; anything
                                        // else is a map character at its base speed.
                                        if (target >= 210 && target <= 223)
                                        {
                                            if (target < 220)
                                            {
                                                battleIdx = btl_narabi_idx_get(app, target - 210);
                                            }
                                            else
                                            {
                                                battleIdx = target - 220;
                                            }
                                            app.wk_move_pos_x[pointCnt] = app.btl_chr_cen_x[battleIdx];
                                            app.wk_move_pos_y[pointCnt] = app.btl_chr_cen_y[battleIdx];
                                            app.wk_move_spd[pointCnt] = 8;
                                        }
                                        else if (target == 200 || target == 201)
                                        {
                                            app.wk_move_pos_x[pointCnt] = (short)app.v2_scr_x[0];
                                            app.view_x = app.view_object_x = app.wk_move_pos_x[pointCnt];
                                            app.wk_move_pos_y[pointCnt] = (short)app.v2_scr_y[0];
                                            app.view_y = app.view_object_y = app.wk_move_pos_y[pointCnt];
                                            app.wk_move_spd[pointCnt] = (short)(60 / cel_move_cnt);
                                        }
                                        else
                                        {
                                            app.wk_move_pos_x[pointCnt] = app.gchr_x[target];
                                            app.wk_move_pos_y[pointCnt] = app.gchr_y[target];
                                            app.wk_move_spd[pointCnt] = app.gchr_bas_spd[target];
                                        }
                                    }
                                    else
                                    {
                                        // Later points start where the previous point ended, with
                                        // its speed, so a group that only gives Y moves
                                        // vertically.
                                        app.wk_move_pos_x[pointCnt] = app.wk_move_pos_x[pointCnt - 1];
                                        app.wk_move_pos_y[pointCnt] = app.wk_move_pos_y[pointCnt - 1];
                                        app.wk_move_spd[pointCnt] = app.wk_move_spd[pointCnt - 1];
                                    }
                                    // Every other field is reset for the new point: facing 127
                                    // unless a bare direction letter sets it, no jump, wait 0,
                                    // sound 99, alpha and blend -1, z speed 1.
                                    app.wk_move_muki[pointCnt] = 127;
                                    app.wk_move_ang[pointCnt] = 0;
                                    app.wk_move_wait[pointCnt] = 0;
                                    app.wk_move_jmp[pointCnt] = 0;
                                    app.wk_move_flg_set[pointCnt] = app.wk_move_flg_clr[pointCnt] = 0;
                                    app.wk_move_pyon_cnt[pointCnt] = 0;
                                    app.wk_move_pyon_rot[pointCnt] = 0;
                                    app.wk_move_pyon_rot_frame[pointCnt] = 0;
                                    app.wk_move_draw_ofx[pointCnt] = 0;
                                    app.wk_move_draw_ofy[pointCnt] = 0;
                                    app.wk_move_ang_cnt[pointCnt] = 0;
                                    app.wk_move_pru_cnt[pointCnt] = 0;
                                    app.wk_move_efe_para[pointCnt][0] = 0;
                                    app.wk_move_snd_para[pointCnt][0] = 99;
                                    app.wk_move_alpha[pointCnt] = -1;
                                    app.wk_move_alpha_time[pointCnt] = 0;
                                    app.wk_move_blend_add[pointCnt] = -1;
                                    app.wk_move_blend_add_cnt[pointCnt] = 0;
                                    app.wk_move_blend_add_time[pointCnt] = 0;
                                    app.wk_move_pos_z[pointCnt] = 0;
                                    app.wk_move_zspd[pointCnt] = 1;
                                    for (slot = 0; slot < 1; slot++)
                                    {
                                        app.wk_move_fset_para[pointCnt][slot][0] = -1;
                                        app.wk_move_hset_para[pointCnt][slot][0] = -1;
                                    }
                                    for (slot = 0; slot < 2; slot++)
                                    {
                                        paraCnt[slot] = 0;
                                    }
                                    for (slot = 0; slot < 1; slot++)
                                    {
                                        app.wk_move_cmd_para[pointCnt][slot][0] = 0;
                                    }
                                    cmdCnt = 0;
                                    app.wk_move_ptn_num[pointCnt] = -1;
                                    // A PC in the previous group carries into this point: it
                                    // starts at 0,0 with the jump flag, and str_end_cod keeps the
                                    // terminator read after PC, so a ) there leaves this point
                                    // with defaults only.
                                    if (chain != 0)
                                    {
                                        chain = 0;
                                        app.wk_move_pos_x[pointCnt] = 0;
                                        app.wk_move_pos_y[pointCnt] = 0;
                                        app.wk_move_jmp[pointCnt] = 1;
                                    }
                                    else
                                    {
                                        app.str_end_cod = '\0';
                                    }
                                    // Reads one letter at a time until a ) is consumed; letters
                                    // this switch does not know are stepped over.
                                    while (app.str_end_cod != ')')
                                    {
                                        ch = src[app.str_num_idx];
                                        app.str_num_idx++;
                                        switch (ch)
                                        {
                                            // V plus a direction places the point just outside the
                                            // visible screen: R at scr_x + scr_put_dot_size_x + n
                                            // cells, L at scr_x - 60 - n cells, U and D likewise
                                            // on y. With scr_x 600, width 960 and VR2, x is 600 +
                                            // 960 + 120 = 1680.
                                            case 'V':
                                                ch = src[app.str_num_idx];
                                                app.str_num_idx++;
                                                value = str_num_get(app, menustr, app.str_num_idx, ",)");
                                                switch (ch)
                                                {
                                                    case 'R':
                                                        app.wk_move_pos_x[pointCnt] = (short)(app.scr_x + app.scr_put_dot_size_x);
                                                        app.wk_move_pos_x[pointCnt] += (short)(value * 60);
                                                        app.wk_move_pos_x[pointCnt] += (short)(app.str_num_dec * 60 / app.str_num_car);
                                                        break;
                                                    case 'U':
                                                        app.wk_move_pos_y[pointCnt] = (short)(app.scr_y - 60);
                                                        app.wk_move_pos_y[pointCnt] -= (short)(value * 60);
                                                        app.wk_move_pos_y[pointCnt] -= (short)(app.str_num_dec * 60 / app.str_num_car);
                                                        break;
                                                    case 'L':
                                                        app.wk_move_pos_x[pointCnt] = (short)(app.scr_x - 60);
                                                        app.wk_move_pos_x[pointCnt] -= (short)(value * 60);
                                                        app.wk_move_pos_x[pointCnt] -= (short)(app.str_num_dec * 60 / app.str_num_car);
                                                        break;
                                                    case 'D':
                                                        app.wk_move_pos_y[pointCnt] = (short)(app.scr_y + app.scr_put_dot_size_y);
                                                        app.wk_move_pos_y[pointCnt] += (short)(value * 60);
                                                        app.wk_move_pos_y[pointCnt] += (short)(app.str_num_dec * 60 / app.str_num_car);
                                                        break;
                                                }
                                                break;
                                            // G plus R, U, L or D gives angles 1, 0, 3, 2, and GM
                                            // plus a direction gives 5, 4, 7, 6.
                                            case 'G':
                                                ch = src[app.str_num_idx];
                                                app.str_num_idx++;
                                                switch (ch)
                                                {
                                                    case 'R':
                                                        app.wk_move_ang[pointCnt] = 1;
                                                        break;
                                                    case 'U':
                                                        app.wk_move_ang[pointCnt] = 0;
                                                        break;
                                                    case 'L':
                                                        app.wk_move_ang[pointCnt] = 3;
                                                        break;
                                                    case 'D':
                                                        app.wk_move_ang[pointCnt] = 2;
                                                        break;
                                                    case 'M':
                                                        ch = src[app.str_num_idx];
                                                        app.str_num_idx++;
                                                        switch (ch)
                                                        {
                                                            case 'R':
                                                                app.wk_move_ang[pointCnt] = 5;
                                                                break;
                                                            case 'U':
                                                                app.wk_move_ang[pointCnt] = 4;
                                                                break;
                                                            case 'L':
                                                                app.wk_move_ang[pointCnt] = 7;
                                                                break;
                                                            case 'D':
                                                                app.wk_move_ang[pointCnt] = 6;
                                                                break;
                                                        }
                                                        break;
                                                }
                                                // An optional number after the angle is its count;
                                                // without one the terminator is consumed by hand.
                                                if (src[app.str_num_idx] != ',' && src[app.str_num_idx] != ')')
                                                {
                                                    app.wk_move_ang_cnt[pointCnt] = (sbyte)str_num_get(app, menustr, app.str_num_idx, ",)");
                                                }
                                                else
                                                {
                                                    app.str_end_cod = src[app.str_num_idx];
                                                    app.str_num_idx++;
                                                }
                                                break;
                                            // For battle targets X is a pixel value and 255 means
                                            // the battle centre; for others it is a cell times 60
                                            // plus fraction, and 255 means the player's current x.
                                            // Y below works the same way.
                                            case 'X':
                                                posX = str_num_get(app, menustr, app.str_num_idx, ",)");
                                                if (target >= 210 && target <= 223)
                                                {
                                                    if (posX != 255)
                                                    {
                                                        app.wk_move_pos_x[pointCnt] = (short)posX;
                                                    }
                                                    else
                                                    {
                                                        app.wk_move_pos_x[pointCnt] = app.btl_chr_cen_x[battleIdx];
                                                    }
                                                }
                                                else if (posX != 255)
                                                {
                                                    app.wk_move_pos_x[pointCnt] = (short)(posX * 60);
                                                    app.wk_move_pos_x[pointCnt] += (short)(app.str_num_dec * 60 / app.str_num_car);
                                                }
                                                else
                                                {
                                                    app.wk_move_pos_x[pointCnt] = app.gchr_x[app.plyIdx];
                                                }
                                                break;
                                            case 'Y':
                                                posY = str_num_get(app, menustr, app.str_num_idx, ",)");
                                                if (target >= 210 && target <= 223)
                                                {
                                                    if (posY != 255)
                                                    {
                                                        app.wk_move_pos_y[pointCnt] = (short)posY;
                                                    }
                                                    else
                                                    {
                                                        app.wk_move_pos_y[pointCnt] = app.btl_chr_cen_y[battleIdx];
                                                    }
                                                }
                                                else if (posY != 255)
                                                {
                                                    app.wk_move_pos_y[pointCnt] = (short)(posY * 60);
                                                    app.wk_move_pos_y[pointCnt] += (short)(app.str_num_dec * 60 / app.str_num_car);
                                                }
                                                else
                                                {
                                                    app.wk_move_pos_y[pointCnt] = app.gchr_y[app.plyIdx];
                                                }
                                                break;
                                            case 'S':
                                                app.wk_move_spd[pointCnt] = (short)str_num_get(app, menustr, app.str_num_idx, ",)");
                                                break;
                                            case 'W':
                                                app.wk_move_wait[pointCnt] = (short)str_num_get(app, menustr, app.str_num_idx, ",)");
                                                break;
                                            // R, U, L and D with a number move relative to the
                                            // point by that many cells plus fraction, after a
                                            // correction from view_in_hosei_get; without a number
                                            // they only set the facing to 0, 1, 2 or 3.
                                            case 'R':
                                                if (src[app.str_num_idx] != ',' && src[app.str_num_idx] != ')')
                                                {
                                                    app.wk_move_pos_x[pointCnt] += view_in_hosei_get(app, app.wk_move_pos_x[pointCnt], 0);
                                                    posX = str_num_get(app, menustr, app.str_num_idx, ",)");
                                                    app.wk_move_pos_x[pointCnt] += (short)(posX * 60);
                                                    app.wk_move_pos_x[pointCnt] += (short)(app.str_num_dec * 60 / app.str_num_car);
                                                }
                                                else
                                                {
                                                    app.wk_move_muki[pointCnt] = 0;
                                                    app.str_end_cod = src[app.str_num_idx];
                                                    app.str_num_idx++;
                                                }
                                                break;
                                            case 'U':
                                                if (src[app.str_num_idx] != ',' && src[app.str_num_idx] != ')')
                                                {
                                                    app.wk_move_pos_y[pointCnt] -= view_in_hosei_get(app, app.wk_move_pos_y[pointCnt], 1);
                                                    posY = str_num_get(app, menustr, app.str_num_idx, ",)");
                                                    app.wk_move_pos_y[pointCnt] -= (short)(posY * 60);
                                                    app.wk_move_pos_y[pointCnt] -= (short)(app.str_num_dec * 60 / app.str_num_car);
                                                }
                                                else
                                                {
                                                    app.wk_move_muki[pointCnt] = 1;
                                                    app.str_end_cod = src[app.str_num_idx];
                                                    app.str_num_idx++;
                                                }
                                                break;
                                            case 'L':
                                                if (src[app.str_num_idx] != ',' && src[app.str_num_idx] != ')')
                                                {
                                                    app.wk_move_pos_x[pointCnt] -= view_in_hosei_get(app, app.wk_move_pos_x[pointCnt], 2);
                                                    posX = str_num_get(app, menustr, app.str_num_idx, ",)");
                                                    app.wk_move_pos_x[pointCnt] -= (short)(posX * 60);
                                                    app.wk_move_pos_x[pointCnt] -= (short)(app.str_num_dec * 60 / app.str_num_car);
                                                }
                                                else
                                                {
                                                    app.wk_move_muki[pointCnt] = 2;
                                                    app.str_end_cod = src[app.str_num_idx];
                                                    app.str_num_idx++;
                                                }
                                                break;
                                            case 'D':
                                                if (src[app.str_num_idx] != ',' && src[app.str_num_idx] != ')')
                                                {
                                                    app.wk_move_pos_y[pointCnt] += view_in_hosei_get(app, app.wk_move_pos_y[pointCnt], 3);
                                                    posY = str_num_get(app, menustr, app.str_num_idx, ",)");
                                                    app.wk_move_pos_y[pointCnt] += (short)(posY * 60);
                                                    app.wk_move_pos_y[pointCnt] += (short)(app.str_num_dec * 60 / app.str_num_car);
                                                }
                                                else
                                                {
                                                    app.wk_move_muki[pointCnt] = 3;
                                                    app.str_end_cod = src[app.str_num_idx];
                                                    app.str_num_idx++;
                                                }
                                                break;
                                            // F loads position and facing from scr_hensu 1111,
                                            // 1112 and 316, then falls into J.
                                            case 'F':
                                                app.wk_move_pos_x[pointCnt] = app.scr_hensu[1111];
                                                app.wk_move_pos_y[pointCnt] = app.scr_hensu[1112];
                                                app.wk_move_muki[pointCnt] = (sbyte)app.scr_hensu[316];
                                                goto case 'J';
                                            case 'J':
                                                // J marks the point as a jump and sets
                                                // quick_save_flg to 2; it takes no number, so the
                                                // terminator is consumed by hand.
                                                app.wk_move_jmp[pointCnt] = 1;
                                                app.str_end_cod = src[app.str_num_idx];
                                                app.str_num_idx++;
                                                app.quick_save_flg = 2;
                                                break;
                                            // T, Q, C, H and r each take 1 to set, or any other
                                            // number to clear, one bit of the point's flags: 4,
                                            // USER_KEY_BUTTON_MAX, 32, 1073741824 and 8388608
                                            // respectively.
                                            case 'T':
                                                value = str_num_get(app, menustr, app.str_num_idx, ",)");
                                                if (value == 1)
                                                {
                                                    app.wk_move_flg_set[pointCnt] |= 4;
                                                }
                                                else
                                                {
                                                    app.wk_move_flg_clr[pointCnt] |= 4;
                                                }
                                                break;
                                            // PT sets a pattern number; PC chains a new point, PCN
                                            // keeping this point's position and plain PC first
                                            // snapping it to the player; PO snaps to the player
                                            // and jumps; PR sets pru_cnt; P followed directly by a
                                            // number sets pyon_cnt.
                                            case 'P':
                                                sub = src[app.str_num_idx];
                                                if (sub == 'T')
                                                {
                                                    app.str_num_idx++;
                                                    app.wk_move_ptn_num[pointCnt] = (short)str_num_get(app, menustr, app.str_num_idx, ",)");
                                                }
                                                else if (sub == 'C')
                                                {
                                                    chain = 1;
                                                    if (src[app.str_num_idx + 1] == 'N')
                                                    {
                                                        app.str_num_idx++;
                                                    }
                                                    else
                                                    {
                                                        app.wk_move_pos_x[pointCnt] = app.gchr_x[app.plyIdx];
                                                        app.wk_move_pos_y[pointCnt] = app.gchr_y[app.plyIdx];
                                                    }
                                                    app.str_num_idx++;
                                                    app.str_end_cod = src[app.str_num_idx];
                                                    app.str_num_idx++;
                                                }
                                                else if (sub == 'O')
                                                {
                                                    app.wk_move_pos_x[pointCnt] = app.gchr_x[app.plyIdx];
                                                    app.wk_move_pos_y[pointCnt] = app.gchr_y[app.plyIdx];
                                                    app.wk_move_jmp[pointCnt] = 1;
                                                    app.str_num_idx++;
                                                    app.str_end_cod = src[app.str_num_idx];
                                                    app.str_num_idx++;
                                                }
                                                else if (sub == 'R')
                                                {
                                                    app.str_num_idx++;
                                                    app.wk_move_pru_cnt[pointCnt] = (sbyte)str_num_get(app, menustr, app.str_num_idx, ",)");
                                                }
                                                else
                                                {
                                                    app.wk_move_pyon_cnt[pointCnt] = (sbyte)str_num_get(app, menustr, app.str_num_idx, ",)");
                                                }
                                                break;
                                            // K and k set pyon rotation and its frame count.
                                            case 'K':
                                                app.wk_move_pyon_rot[pointCnt] = (sbyte)str_num_get(app, menustr, app.str_num_idx, ",)");
                                                break;
                                            case 'k':
                                                app.wk_move_pyon_rot_frame[pointCnt] = (sbyte)str_num_get(app, menustr, app.str_num_idx, ",)");
                                                break;
                                            case 'Q':
                                                value = str_num_get(app, menustr, app.str_num_idx, ",)");
                                                if (value == 1)
                                                {
                                                    app.wk_move_flg_set[pointCnt] |= USER_KEY_BUTTON_MAX;
                                                }
                                                else
                                                {
                                                    app.wk_move_flg_clr[pointCnt] |= USER_KEY_BUTTON_MAX;
                                                }
                                                break;
                                            case 'C':
                                                value = str_num_get(app, menustr, app.str_num_idx, ",)");
                                                if (value == 1)
                                                {
                                                    app.wk_move_flg_set[pointCnt] |= 32;
                                                }
                                                else
                                                {
                                                    app.wk_move_flg_clr[pointCnt] |= 32;
                                                }
                                                break;
                                            // AL sets alpha and AAN the additive blend amount,
                                            // both held within 0 to 100; AS, AAC and AAS set times
                                            // and counts, with negatives raised to 0.
                                            case 'A':
                                                sub = src[app.str_num_idx];
                                                if (sub == 'L')
                                                {
                                                    app.str_num_idx++;
                                                    value = str_num_get(app, menustr, app.str_num_idx, ",)");
                                                    if (value > 100)
                                                    {
                                                        value = 100;
                                                    }
                                                    else if (value < 0)
                                                    {
                                                        value = 0;
                                                    }
                                                    app.wk_move_alpha[pointCnt] = (sbyte)value;
                                                }
                                                else if (sub == 'S')
                                                {
                                                    app.str_num_idx++;
                                                    value = str_num_get(app, menustr, app.str_num_idx, ",)");
                                                    if (value < 0)
                                                    {
                                                        value = 0;
                                                    }
                                                    app.wk_move_alpha_time[pointCnt] = (sbyte)value;
                                                }
                                                else if (sub == 'A')
                                                {
                                                    app.str_num_idx++;
                                                    sub = src[app.str_num_idx];
                                                    if (sub == 'N')
                                                    {
                                                        app.str_num_idx++;
                                                        value = str_num_get(app, menustr, app.str_num_idx, ",)");
                                                        if (value > 100)
                                                        {
                                                            value = 100;
                                                        }
                                                        else if (value < 0)
                                                        {
                                                            value = 0;
                                                        }
                                                        app.wk_move_blend_add[pointCnt] = (sbyte)value;
                                                    }
                                                    else if (sub == 'C')
                                                    {
                                                        app.str_num_idx++;
                                                        value = str_num_get(app, menustr, app.str_num_idx, ",)");
                                                        if (value < 0)
                                                        {
                                                            value = 0;
                                                        }
                                                        app.wk_move_blend_add_cnt[pointCnt] = (sbyte)value;
                                                    }
                                                    else if (sub == 'S')
                                                    {
                                                        app.str_num_idx++;
                                                        value = str_num_get(app, menustr, app.str_num_idx, ",)");
                                                        if (value < 0)
                                                        {
                                                            value = 0;
                                                        }
                                                        app.wk_move_blend_add_time[pointCnt] = (sbyte)value;
                                                    }
                                                }
                                                break;
                                            case 'H':
                                                value = str_num_get(app, menustr, app.str_num_idx, ",)");
                                                if (value == 1)
                                                {
                                                    app.wk_move_flg_set[pointCnt] |= 1073741824;
                                                }
                                                else
                                                {
                                                    app.wk_move_flg_clr[pointCnt] |= 1073741824;
                                                }
                                                break;
                                            // *E, *D, *U, *F and *H hand parsing to
                                            // scr_eve_move_para_set, with *D, *U and *F sharing
                                            // one slot counter and *H using another.
                                            case '*':
                                                ch = src[app.str_num_idx];
                                                app.str_num_idx++;
                                                switch (ch)
                                                {
                                                    case 'E':
                                                        scr_eve_move_para_set(app, menustr, src, ch, pointCnt, 0, 5);
                                                        break;
                                                    case 'M':
                                                        value = str_num_get(app, menustr, app.str_num_idx, ",)");
                                                        // *M splits one number into hundreds and remainder:
                                                        // 1234 gives 12 and 34.
                                                        app.wk_move_snd_para[pointCnt][0] = (sbyte)(value / 100 & 255);
                                                        app.wk_move_snd_para[pointCnt][1] = (sbyte)(value % 100 & 255);
                                                        break;
                                                    case 'D':
                                                    case 'U':
                                                        scr_eve_move_para_set(app, menustr, src, ch, pointCnt, paraCnt[0], 1);
                                                        paraCnt[0] += 1;
                                                        break;
                                                    case 'F':
                                                        scr_eve_move_para_set(app, menustr, src, ch, pointCnt, paraCnt[0], 2);
                                                        paraCnt[0] += 1;
                                                        break;
                                                    case 'H':
                                                        scr_eve_move_para_set(app, menustr, src, ch, pointCnt, paraCnt[1], 2);
                                                        paraCnt[1]++;
                                                        break;
                                                    case 'V':
                                                        value = str_num_get(app, menustr, app.str_num_idx, ",)");
                                                        // *V stores the letter and a value as one command
                                                        // pair, counted by cmdCnt.
                                                        app.wk_move_cmd_para[pointCnt][cmdCnt][0] = (short)ch;
                                                        app.wk_move_cmd_para[pointCnt][cmdCnt][1] = (short)value;
                                                        cmdCnt++;
                                                        break;
                                                }
                                                break;
                                            // O and o set the draw offsets for this point.
                                            case 'O':
                                                app.wk_move_draw_ofx[pointCnt] = (sbyte)str_num_get(app, menustr, app.str_num_idx, ",)");
                                                break;
                                            case 'o':
                                                app.wk_move_draw_ofy[pointCnt] = (sbyte)str_num_get(app, menustr, app.str_num_idx, ",)");
                                                break;
                                            // za and zs set z position and z speed in 8.8 fixed
                                            // point: with str_num_dec 5 and str_num_car 10, za1
                                            // gives 256 + 1280 / 10 = 384.
                                            case 'z':
                                                sub = src[app.str_num_idx];
                                                app.str_num_idx++;
                                                if (sub == 'a')
                                                {
                                                    app.wk_move_pos_z[pointCnt] = str_num_get(app, menustr, app.str_num_idx, ",)") << 8;
                                                    app.wk_move_pos_z[pointCnt] += (app.str_num_dec << 8) / app.str_num_car;
                                                }
                                                else if (sub == 's')
                                                {
                                                    app.wk_move_zspd[pointCnt] = str_num_get(app, menustr, app.str_num_idx, ",)") << 8;
                                                    app.wk_move_zspd[pointCnt] += (app.str_num_dec << 8) / app.str_num_car;
                                                }
                                                break;
                                            case 'r':
                                                value = str_num_get(app, menustr, app.str_num_idx, ",)");
                                                if (value == 1)
                                                {
                                                    app.wk_move_flg_set[pointCnt] |= 8388608;
                                                }
                                                else
                                                {
                                                    app.wk_move_flg_clr[pointCnt] |= 8388608;
                                                }
                                                break;
                                        }
                                    }
                                    // A map character whose point differs from where it stands
                                    // never keeps speed 0; 16 is put in.
                                    if (target < 180)
                                    {
                                        if (app.wk_move_pos_x[pointCnt] != app.gchr_x[target] || app.wk_move_pos_y[pointCnt] != app.gchr_y[target])
                                        {
                                            if (app.wk_move_spd[pointCnt] == 0)
                                            {
                                                app.wk_move_spd[pointCnt] = 16;
                                            }
                                        }
                                    }
                                    // The seek loop decides what follows the group: a pending PC
                                    // goes straight to the next point; +( starts another; +A, +E
                                    // and +L each skip four characters and set the act,
                                    // after-event and loop options; anything else, or the end of
                                    // the string, ends the path.
                                    pointCnt++;
                                    seeking = true;
                                    while (seeking)
                                    {
                                        if (chain != 0)
                                        {
                                            seeking = false;
                                        }
                                        else if (app.str_num_idx >= length)
                                        {
                                            parsing = seeking = false;
                                        }
                                        else
                                        {
                                            ch = src[app.str_num_idx];
                                            if (ch == '+')
                                            {
                                                ch = src[app.str_num_idx + 1];
                                                switch (ch)
                                                {
                                                    case '(':
                                                        app.str_num_idx += 2;
                                                        seeking = false;
                                                        break;
                                                    case 'E':
                                                        afterEve = 1;
                                                        goto case 'A';
                                                    case 'A':
                                                        app.str_num_idx += 4;
                                                        actFlg = 1;
                                                        break;
                                                    case 'L':
                                                        app.str_num_idx += 4;
                                                        loopFlg = 1;
                                                        break;
                                                    default:
                                                        parsing = seeking = false;
                                                        break;
                                                }
                                            }
                                            else
                                            {
                                                parsing = seeking = false;
                                            }
                                        }
                                    }
                                }
                                // Same as pos = str_num_idx - 1, leaving the loop's pos++ on the
                                // first character after the path.
                                pos += app.str_num_idx - pos - 1;
                                if (put_cnt >= 65534)
                                {
                                    // move_chr_make_idx_get gives the move slot for the target; a
                                    // negative result drops the parsed path.
                                    moveIdx = move_chr_make_idx_get(app, target);
                                    if (moveIdx >= 0)
                                    {
                                        if (afterEve != 0)
                                        {
                                            app.move_aft_eve = target;
                                        }
                                        // The act option is OR'd into move_act_flg, so an earlier
                                        // path's act flag is not cleared here.
                                        app.move_act_flg |= actFlg;
                                        app.move_lop_flg[moveIdx] = loopFlg;
                                        if (loopFlg != 0)
                                        {
                                            app.move_lop_chr = target;
                                        }
                                        app.move_wait_time[moveIdx] = 0;
                                        app.move_pos_idx[moveIdx] = 0;
                                        app.move_pos_cnt[moveIdx] = pointCnt;
                                        // Map characters keep their current speed in
                                        // move_chr_spd_mem; view targets set scr_flg[973], the
                                        // same flag VLOCK toggles.
                                        if (target < 180)
                                        {
                                            app.move_chr_spd_mem[moveIdx] = app.gchr_spd[target];
                                        }
                                        else if (target == 200 || target == 201)
                                        {
                                            app.scr_flg[973] = 1;
                                        }
                                        // Copies every point from the scratch arrays into the
                                        // slot, nested parameter arrays included, so the scratch
                                        // arrays are free for the next m code.
                                        for (idx = 0; idx < pointCnt; idx++)
                                        {
                                            app.move_pos_x[moveIdx][idx] = app.wk_move_pos_x[idx];
                                            app.move_pos_y[moveIdx][idx] = app.wk_move_pos_y[idx];
                                            app.move_spd[moveIdx][idx] = app.wk_move_spd[idx];
                                            app.move_ang[moveIdx][idx] = app.wk_move_ang[idx];
                                            app.move_ang_cnt[moveIdx][idx] = app.wk_move_ang_cnt[idx];
                                            app.move_muki[moveIdx][idx] = app.wk_move_muki[idx];
                                            app.move_wait[moveIdx][idx] = app.wk_move_wait[idx];
                                            app.move_jmp[moveIdx][idx] = app.wk_move_jmp[idx];
                                            app.move_flg_set[moveIdx][idx] = app.wk_move_flg_set[idx];
                                            app.move_flg_clr[moveIdx][idx] = app.wk_move_flg_clr[idx];
                                            app.move_pyon_cnt[moveIdx][idx] = app.wk_move_pyon_cnt[idx];
                                            app.move_pyon_rot[moveIdx][idx] = app.wk_move_pyon_rot[idx];
                                            app.move_pyon_rot_frame[moveIdx][idx] = app.wk_move_pyon_rot_frame[idx];
                                            app.move_draw_ofx[moveIdx][idx] = app.wk_move_draw_ofx[idx];
                                            app.move_draw_ofy[moveIdx][idx] = app.wk_move_draw_ofy[idx];
                                            app.move_pru_cnt[moveIdx][idx] = app.wk_move_pru_cnt[idx];
                                            app.move_ptn_num[moveIdx][idx] = app.wk_move_ptn_num[idx];
                                            app.move_alpha[moveIdx][idx] = app.wk_move_alpha[idx];
                                            app.move_alpha_time[moveIdx][idx] = app.wk_move_alpha_time[idx];
                                            app.move_blend_add[moveIdx][idx] = app.wk_move_blend_add[idx];
                                            app.move_blend_add_cnt[moveIdx][idx] = app.wk_move_blend_add_cnt[idx];
                                            app.move_blend_add_time[moveIdx][idx] = app.wk_move_blend_add_time[idx];
                                            app.move_pos_z[moveIdx][idx] = app.wk_move_pos_z[idx];
                                            app.move_zspd[moveIdx][idx] = app.wk_move_zspd[idx];
                                            for (elem = 0; elem < 7; elem++)
                                            {
                                                app.move_efe_para[moveIdx][idx][elem] = app.wk_move_efe_para[idx][elem];
                                            }
                                            for (elem = 0; elem < 2; elem++)
                                            {
                                                app.move_snd_para[moveIdx][idx][elem] = app.wk_move_snd_para[idx][elem];
                                            }
                                            for (grp = 0; grp < 1; grp++)
                                            {
                                                for (elem = 0; elem < 2; elem++)
                                                {
                                                    app.move_fset_para[moveIdx][idx][grp][elem] = app.wk_move_fset_para[idx][grp][elem];
                                                }
                                                for (elem = 0; elem < 2; elem++)
                                                {
                                                    app.move_hset_para[moveIdx][idx][grp][elem] = app.wk_move_hset_para[idx][grp][elem];
                                                }
                                            }
                                            for (grp = 0; grp < 1; grp++)
                                            {
                                                for (elem = 0; elem < 2; elem++)
                                                {
                                                    app.move_cmd_para[moveIdx][idx][grp][elem] = app.wk_move_cmd_para[idx][grp][elem];
                                                }
                                            }
                                        }
                                    }
                                }
                                break;
                            }
                        // Adds the amount once per mes_gold_flg through hen_gold_add on state
                        // passes.
                        case 'y':
                            ch = src[pos];
                            if (ch == '(')
                            {
                                app.str_num_idx = pos + 1;
                                num = str_num_get(app, menustr, app.str_num_idx, ",)");
                                pos = app.str_num_idx - 1;
                                if (put_cnt >= 65534 && app.mes_gold_flg == 0)
                                {
                                    hen_gold_add(app, num);
                                    app.mes_gold_flg = 1;
                                }
                            }
                            break;
                        // Notice queue entry; result becomes 1 on every pass that meets this code.
                        // Seven numbers are always read.
                        case 'T':
                            result = 1;
                            ch = src[pos];
                            if (ch == '(')
                            {
                                app.str_num_idx = pos + 1;
                                value = str_num_get(app, menustr, app.str_num_idx, ",)");
                                num = str_num_get(app, menustr, app.str_num_idx, ",)");
                                param3 = str_num_get(app, menustr, app.str_num_idx, ",)");
                                param4 = str_num_get(app, menustr, app.str_num_idx, ",)");
                                param5 = str_num_get(app, menustr, app.str_num_idx, ",)");
                                param6 = str_num_get(app, menustr, app.str_num_idx, ",)");
                                param7 = str_num_get(app, menustr, app.str_num_idx, ",)");
                                pos = app.str_num_idx - 1;
                                // Once per top_msg bit and only when get_top_msg_idx returns an
                                // index of 0 or more, the entry stores the first two numbers, its
                                // own index, the fourth to sixth, and the seventh twice.
                                if (put_cnt >= 65534 && (app.top_msg_set_flg & 1 << app.top_msg_set_cnt) == 0)
                                {
                                    moveIdx = get_top_msg_idx(app);
                                    if (moveIdx >= 0)
                                    {
                                        app.top_msg_tbl[moveIdx][0] = (short)value;
                                        app.top_msg_tbl[moveIdx][1] = (short)num;
                                        app.top_msg_tbl[moveIdx][2] = (short)moveIdx;
                                        app.top_msg_tbl[moveIdx][3] = (short)param4;
                                        app.top_msg_tbl[moveIdx][4] = (short)param5;
                                        app.top_msg_tbl[moveIdx][5] = (short)param6;
                                        app.top_msg_tbl[moveIdx][6] = app.top_msg_tbl[moveIdx][7] = (short)param7;
                                        app.top_msg_tbl_cnt++;
                                        app.top_msg_set_flg |= 1 << (app.top_msg_set_cnt & 31);
                                        app.top_msg_set_cnt++;
                                        // The key idle counters are reset to 0 and 200 whenever a
                                        // notice is queued.
                                        app.key_zero_cnt_time = 0;
                                        app.not_key_zero_cnt_time = 200;
                                    }
                                }
                            }
                            break;
                        // Sets gamPha to 5 on every pass, drawing passes included.
                        case 'd':
                            app.gamPha = 5;
                            break;
                        // Font change on drawing passes only; the argument is consumed on all
                        // passes.
                        case 'O':
                            ch = src[pos];
                            if (ch == '(')
                            {
                                app.str_num_idx = pos + 1;
                                num = str_num_get(app, menustr, app.str_num_idx, ",)");
                                if (put_cnt != 65534)
                                {
                                    setFont(0, num);
                                }
                                pos = app.str_num_idx - 1;
                            }
                            break;
                        // Places the text. On state passes the values are kept in scr_msg_user_x
                        // and scr_msg_user_y, and x and y move to num and 480 + screen_ofy +
                        // value; reveal-by-count passes read the numbers but keep drawing at the
                        // old place.
                        case 'p':
                            ch = src[pos];
                            if (ch == '(')
                            {
                                app.str_num_idx = pos + 1;
                                num = str_num_get(app, menustr, app.str_num_idx, ",)");
                                value = str_num_get(app, menustr, app.str_num_idx, ",)");
                                if (put_cnt >= 65534)
                                {
                                    app.scr_msg_user_x = num;
                                    app.scr_msg_user_y = value;
                                    x = 0 + num;
                                    y = 480 + screen_ofy + value;
                                }
                                pos = app.str_num_idx - 1;
                            }
                            break;
                        // Voice request through voice_req_trans with the prefix evoi, once per
                        // scr_voice_req_flg on state passes.
                        case 'o':
                            ch = src[pos];
                            if (ch == '(')
                            {
                                app.str_num_idx = pos + 1;
                                num = str_num_get(app, menustr, app.str_num_idx, ",)");
                                if (put_cnt >= 65534 && app.scr_voice_req_flg == 0)
                                {
                                    voice_req_trans("evoi", num);
                                    app.scr_voice_req_flg = 1;
                                }
                                pos = app.str_num_idx - 1;
                            }
                            break;
                    }
                    break;
                // Every other character joins the pending run and counts toward the reveal limit.
                default:
                    stringBuilder.Append(text);
                    stringBuilder.Append(code);
                    text = stringBuilder.ToString();
                    stringBuilder.Length = 0;
                    charCount++;
                    break;
            }
            // Piecewise drawing applies when the bit is set or the pass reveals by count, and
            // never inside a centred run, which must be drawn whole to be placed.
            if (put_flg > 0 && center == 0 || put_cnt < 65534 && center == 0)
            {
                if (put_cnt != 65534 && text.Length > 0)
                {
                    // A full pass, or a count not yet passed, draws the run now and moves x past
                    // it. Reaching exactly put_cnt characters ends the loop: with put_cnt 3 and
                    // Hello, H, e and l are drawn and the loop stops.
                    if (put_cnt == 65535 || charCount <= put_cnt)
                    {
                        code_string_draw(app, text, x, y + offsetY, color, center, effect);
                        x += get_str_width(text);
                        text = string.Empty;
                        if (put_cnt != 65535 && charCount == put_cnt)
                        {
                            break;
                        }
                    }
                    else if (charCount > put_cnt)
                    {
                        // A count already passed drops the run and stops; put_cnt 0 therefore
                        // shows nothing.
                        text = string.Empty;
                        break;
                    }
                }
            }
        }
        // Draws whatever remains, including a centred run never closed by C or a newline.
        if (put_cnt != 65534 && text.Length > 0)
        {
            code_string_draw(app, text, x, y + offsetY, color, center, effect);
        }
        // An effect or notice code outranks the end-of-string result.
        if (result != 0)
        {
            return result;
        }
        // -1 only when the loop ran off the end of the string; a stop by len or by the reveal
        // limit returns 0. With Hello and put_cnt 3, pos stays on the first l, so 0 is returned.
        if (pos >= length)
        {
            return -1;
        }
        return 0;
    }

    /// <summary>
    /// Sets a script flag. The vehicle flags 54 (ship), 58 (airship) and 65 (third vehicle) are read
    /// through world_flg_ride_map_get, so they are also written to the current world's ride flag.
    /// </summary>
    private void scr_flg_set(GameLib app, int num, int value)
    {
        app.scr_flg[num] = (sbyte)value;
        if (num == KEY_SENSOR_INIT)
        {
            world_flg_ride_map_set(app, 1, value);
        }
        else if (num == 58)
        {
            world_flg_ride_map_set(app, 2, value);
        }
        else if (num == 65)
        {
            world_flg_ride_map_set(app, 3, value);
        }
    }

    // Message and movement scripts store variables here; the engine-reserved ones keep their side
    // effects in script opcode 0x18 alone.
    private void scr_hensu_set(GameLib app, int num, int value)
    {
        app.scr_hensu[num] = (short)value;
    }

    // A sum built by %A stays within what a non-negative 16-bit variable holds.
    private int hensu_min_max_chk(int num, int value)
    {
        if (value < 0)
        {
            return 0;
        }
        if (value > short.MaxValue)
        {
            return short.MaxValue;
        }
        return value;
    }

    /// <summary>
    /// Reads up to cnt numbers of a move point's *E, *D, *U, *F or *H code into slot of that point;
    /// a ')' ends the list early. *E keeps the five efe_set arguments as low bytes, with the high
    /// bytes that kinds 11, 12 and 17 read in bytes 5 and 6.
    /// </summary>
    private void scr_eve_move_para_set(GameLib app, string menustr, string src, char ch, int pointCnt, int slot, int cnt)
    {
        int[] para = new int[5];
        for (int i = 0; i < cnt && app.str_end_cod != ')'; i++)
        {
            para[i] = str_num_get(app, menustr, app.str_num_idx, ",)");
        }
        switch (ch)
        {
            case 'E':
                for (int i = 0; i < 5; i++)
                {
                    app.wk_move_efe_para[pointCnt][i] = (sbyte)para[i];
                }
                if (para[0] == 17)
                {
                    app.wk_move_efe_para[pointCnt][5] = (sbyte)(para[3] >> 8);
                    app.wk_move_efe_para[pointCnt][6] = (sbyte)(para[3] >> 16);
                }
                else
                {
                    app.wk_move_efe_para[pointCnt][5] = (sbyte)(para[2] >> 8);
                    app.wk_move_efe_para[pointCnt][6] = (sbyte)(para[3] >> 8);
                }
                break;
            case 'D':
            case 'U':
            case 'F':
                if (slot < app.wk_move_fset_para[pointCnt].Length)
                {
                    app.wk_move_fset_para[pointCnt][slot][0] = (short)para[0];
                    app.wk_move_fset_para[pointCnt][slot][1] = (short)(ch == 'U' ? 1 : para[1]);
                }
                break;
            case 'H':
                if (slot < app.wk_move_hset_para[pointCnt].Length)
                {
                    app.wk_move_hset_para[pointCnt][slot][0] = (short)para[0];
                    app.wk_move_hset_para[pointCnt][slot][1] = (short)para[1];
                }
                break;
        }
    }

    /// <summary>
    /// Draws one line whose colour changes are written as %Cn% (n indexes col_tbl), the form
    /// get_wep_name_code gives in mode 0, starting in colour col. cen 1 centres the visible text on
    /// x; type goes to drawString_sub. The caller's colour is restored afterwards.
    /// </summary>
    private void _code_drawString2(GameLib app, string str, int x, int y, int col, int cen, int type)
    {
        int i;
        int keep_col = shared_data.now_col;
        // Splitting on '%' leaves text at even indexes and code bodies at odd ones.
        string[] part = str.Split('%');
        if (cen != 0)
        {
            int w = 0;
            for (i = 0; i < part.Length; i += 2)
            {
                w += get_str_width(part[i]);
            }
            x -= w / 2;
        }
        for (i = 0; i < part.Length; i++)
        {
            if ((i & 1) != 0)
            {
                if (part[i].Length > 1 && part[i][0] == 'C')
                {
                    int.TryParse(part[i].Substring(1), out col);
                }
                continue;
            }
            if (part[i].Length == 0)
            {
                continue;
            }
            __setColor(app, (col >= 0 && col < col_tbl.Length) ? col_tbl[col] : keep_col);
            drawString_sub(app, part[i], x, y, type & ~1);
            x += get_str_width(part[i]);
        }
        __setColor(app, keep_col);
    }
}
