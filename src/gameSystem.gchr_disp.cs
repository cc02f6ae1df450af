/*
 * Draws one map character per gchr_disp call, choosing a path by image number: 62 and up use the
 * pattern table, with special cases for tiled groups, floating objects, the airship and the
 * gondola; 58–61 draw placed monsters from map_mon_put_dat; lower numbers draw event characters,
 * including the player riding a vehicle. gchr_cnt_ctrl and gchr_ptn_add advance the per-character
 * animation counter that chr_pat_get later reads. fukidasi_ctrl clears or counts down bubble state
 * in gchr_fuk, gchr_fuk_mode and gchr_fuk_move_cnt, and fukidasi_draw reads that state through
 * check_up_ptn to draw bubbles and the proximity alert icon. Shared state (app.trans_mode,
 * shared_data.alpha_mode, chr_draw_scale_half_flg) is set just before a draw and reset after it,
 * so every branch must restore it.
 */
using UnityEngine;

public partial class gameSystem
{
	private short[][]	chr_ptn_idx_tbl						= System.Linq.Enumerable.ToArray(System.Linq.Enumerable.Select(System.Linq.Enumerable.Range(0, 64), i => i == 1 ? new short[] {KEY_DIR_MAX, 0} : i >= 62 ? new short[] {(short)(0x8000 | i - 62), 0} : new short[] {0, 0}));	// placeholder: image 1 (the player) on the field character sheet (slot 0); the chest images 62 (closed) and 63 (opened) there as the fixed patterns 0 and 1 (bit 0x8000); images 2-61 unknown
	private int[,]	hukidasi_ptn_tbl						= new int[0,0];
    void gchr_disp(GameLib app, int num)
    {
        int up, x, y, ptn, alpha, alpha2, ani, i, pat_num, px, py, pz;
        int flg = 0;
        i = app.gchr_image_num[num];
        // Characters with the KEY_DIR_18 flag or image number 0 are skipped entirely.
        if ((app.gchr_flg[num] & KEY_DIR_18) == 0 && i != 0)
        {
            // A character at exactly (0,0) counts as not placed and is never drawn.
            if (app.gchr_x[num] == 0 && app.gchr_y[num] == 0) return;
            // With SYS_KEY_BUTTON_ON set, returning on even sysTim values draws the character only
            // every other frame, so it blinks.
            if ((app.gchr_flg[num] & SYS_KEY_BUTTON_ON) != 0) if ((app.sysTim & 1) == 0) return;
            alpha = app.gchr_alpha[num] & 255;
            alpha2 = 100;
            // Screen x is world x minus scroll, plus the map write and stop offsets, minus
            // screen_ofx; y works the same way.
            x = app.gchr_x[num] - app.scr_x;
            x += app.map_write_ofx;
            x += app.map_stop_err_ofx;
            x -= screen_ofx;
            y = app.gchr_y[num] - app.scr_y;
            y += app.map_write_ofy;
            y -= screen_ofy;
            // gchr_z holds height scaled by 4096, so a z of 16384 lifts the figure 4 pixels; pz
            // keeps that pixel height for the airship shadow and for gchr_draw_chr.
            y -= (int)(app.gchr_z[num] / 4096f);
            x += app.gchr_ofs_x[num];
            y += app.gchr_ofs_y[num];
            pz = (int)(app.gchr_z[num] / 4096f);
            if (app.gchr_add_pru_cnt[num] != 0)
            {
                x += app.gchr_add_pru[num];
            }
            // Flag 4194304 forces alpha 10 and raises it with layer_zoom[1]: a zoom of 1.2 gives
            // 10 + 40 = 50, zoom 1.45 or more reaches the cap of 100, and below 1.05 it stays 10.
            if ((app.gchr_flg[num] & 4194304) != 0)
            {
                alpha = 10;
                if (layer_zoom[1] >= 1.05f)
                {
                    alpha += (int)((layer_zoom[1] - 1f) * 200f);
                    if (alpha > 100) alpha = 100;
                }
            }
            if (i >= 62)
            {
                up = chr_ptn_idx_tbl[i][1];
                ptn = chr_pat_get(app, i, app.gchr_muki[num], app.gchr_ptn_cnt[num]);

                if (i >= 83 && i <= 86)
                {
                    // Images 83–86 repeat the same pattern every 60 pixels over the
                    // gchr_atr_size_x by gchr_atr_size_y area; a 120 by 60 area draws copies at x
                    // and x + 60, and a zero size draws nothing.
                    for (int a = 0; a < app.gchr_atr_size_x[num]; a += 60) for (int b = 0; b < app.gchr_atr_size_y[num]; b += 60)
                        {
                            gchr_draw_chr(app, up, x + a, y + b, (short)ptn, alpha, alpha2, 0, 0);
                        }
                }
                else
                {
                    app.trans_mode = 0;
                    if (app.gchr_ang[num] != 0) app.trans_mode = app.gchr_ang[num];
                    if (i == 71 || i == 73 || i == 75 || i == 80)
                    {	//風車、フワフワ、浮遊ジュウタン、月
                        // For these four images the animation pattern only picks the transparency
                        // (260 gives 70, 261 gives KEY_DIR_26); ptn is then replaced by a fixed
                        // pattern per image.
                        alpha2 = 100;
                        if (ptn == 260) alpha2 = 70;
                        else if (ptn == 261) alpha2 = KEY_DIR_26;
                        if (i == 73) ptn = 209;
                        else if (i == 71) ptn = 208;
                        else if (i == 75) ptn = 210;
                        else if (i == 80) ptn = 214;
                    }
                    else if (i == 109)
                    {	//飛空挺
                        // The shadow uses pattern 273 at offset (10, 0) and switches to 275 at
                        // (KEY_DIR_4, 4) once the height exceeds 36 pixels.
                        int pt = 273;
                        px = 10;
                        py = 0;
                        if ((app.gchr_z[num] / 4096f) > 36f)
                        {
                            pt = 275;
                            px = KEY_DIR_4;
                            py = 4;
                        }
                        // Facing 0 adds 4 to trans_mode, on top of gchr_ang when it is set.
                        if (app.gchr_muki[num] == 0)
                        {
                            app.trans_mode = 4;
                            if (app.gchr_ang[num] != 0) app.trans_mode = (short)(app.gchr_ang[num] + 4);
                        }
                        // On the top-draw path both shadow and ship are queued through
                        // top_draw_chr_req, and flg = 1 stops the ordinary draw below. Otherwise
                        // only the shadow is drawn here and the ship falls through. Adding pz back
                        // keeps the shadow at ground level while the ship is lifted.
                        if (app.scr_hensu[299] <= 0 && airship_top_chk(app, num))
                        {
                            top_draw_chr_req(app, KEY_DIR_ANA_ALL4, x + px, y + py + KEY_DIR_22 + pz, (short)pt, 70, 100, 0, 1);
                            top_draw_chr_req(app, up, x, y, (short)ptn, 100, 100, 0, 0);	//飛空挺
                            flg = 1;
                        }
                        else { draw_ptn_sub2(app, pt, x + px, y + py + KEY_DIR_22 + pz, 100, 100, 0, 70, 100, 0, 0, 0, 0, 0, 0); }
                    }
                    else if (i == 108 || i == 1082)
                    {	//ゴンドラ
                        if (app.gchr_muki[num] == 0)
                        {
                            app.trans_mode = 4;
                            if (app.gchr_ang[num] != 0) app.trans_mode = (short)(app.gchr_ang[num] + 4);
                        }
                    }
                    if (flg == 0)
                    {
                        gchr_draw_chr(app, up, x, y, (short)ptn, alpha, alpha2, 0, 0);
                        chr_draw_scale_half_flg = 0;
                    }
                    app.trans_mode = 0;
                }
                // Extra copies are drawn with alpha_mode 1, each at gchr_blend_add_num percent of
                // alpha, so alpha 100 with 50 gives 50 per copy; alpha_mode is reset to 0
                // afterward so later draws are not affected.
                if (app.gchr_blend_add_cnt[num] != 0)
                {
                    shared_data.alpha_mode = 1;
                    app.trans_mode = 0;
                    if (app.gchr_ang[num] != 0) app.trans_mode = app.gchr_ang[num];
                    for (int a = 0; a < app.gchr_blend_add_cnt[num]; a++)
                    {
                        gchr_draw_chr(app, up, x, y, (short)ptn, app.gchr_blend_add_num[num] * alpha / 100, alpha2, 0, 0);
                    }
                    app.trans_mode = 0;
                    shared_data.alpha_mode = 0;
                }
            }
            else if (i >= 58)
            {
                // Images 58–61 select rows 0–3 of map_mon_put_dat; a first entry of 9999 marks an
                // empty slot.
                int ano = i - 58;

                if (app.map_mon_put_dat[ano][0] != 9999)
                {
                    int mon_pat_num = 0, mon_cls = 0, mon_ext = 0;

                    mon_pat_num = app.map_mon_put_dat[ano][0];
                    // The second entry is split into a low-byte class and a masked, unshifted high
                    // byte, which is only tested for zero.
                    mon_cls = app.map_mon_put_dat[ano][1] & 255;
                    mon_ext = app.map_mon_put_dat[ano][1] & (255 * 256);
                    pat_num = -1;


                    if (pat_num < 0)
                    {
                        // The pattern table row is the pattern number minus 14. Class 0 draws
                        // through draw_chr_tbl; other classes use draw_chr_trans with a last
                        // argument of 0 or 1, depending on whether the high byte is set.
                        short[] buf = app.map_mon_pat_tbl[mon_pat_num - 14];
                        if (mon_cls == 0)
                        {
                            draw_chr_tbl(app, mon_pat_num, x, y, buf);
                        }
                        else if (mon_ext == 0)
                        {
                            draw_chr_trans(app, mon_pat_num, x, y, buf, 8, 0);
                        }
                        else
                        {
                            draw_chr_trans(app, mon_pat_num, x, y, buf, 8, 1);
                        }
                    }
                    else
                    {	//メガビルド以降
                        pat_num = chr_pat_get(app, app.image_ptn[58] + pat_num, app.gchr_muki[num], app.gchr_ptn_cnt[num]);
                        gchr_draw_chr(app, mon_pat_num, x, y, (short)pat_num, alpha, alpha2, 0, 0);
                    }
                }
            }
            else
            {	//イベチャ


                up = chr_ptn_idx_tbl[i][1];
                ani = app.gchr_muki[num];
                px = 0;
                // A talk value other than -1 replaces the facing used for animation.
                if (app.gchr_talk_flg[num] != -1) ani = app.gchr_talk_flg[num];
                // Flag 8388608 turns the character one step per draw, cycling facing 0, 1, 2, 3
                // and back to 0.
                if ((app.gchr_flg[num] & 8388608) != 0)
                {
                    app.gchr_muki[num]++;
                    if (app.gchr_muki[num] > 3) app.gchr_muki[num] = 0;
                    ani = app.gchr_muki[num];
                }
                ptn = chr_pat_get(app, i, ani, app.gchr_ptn_cnt[num]);
                if (num == app.plyIdx && app.scr_flg[KEY_DIR_23] != 0 && app.scr_hensu[299] <= 0)
                {	//乗物
                    app.trans_mode = 0;
                    // Here facing 0 sets trans_mode 4 without adding gchr_ang.
                    if (ani == 0) app.trans_mode = 4;
                    if (app.scr_flg[KEY_DIR_23] == 1)
                    {
                        // Value 1 draws the gondola image 108 and value 2 the airship image 109,
                        // both through up 11.
                        int num2 = 108;
                        up = 11;
                        ptn = chr_pat_get(app, num2, ani, app.gchr_ptn_cnt[num]);
                        draw_chr(app, up, x, y, (short)ptn, 0, 0);
                    }
                    else if (app.scr_flg[KEY_DIR_23] == 2)
                    {
                        int pt = 273;
                        px = 10;
                        py = 0;
                        // For the player's airship the lift comes from air_ship_ofy rather than
                        // gchr_z, and the shadow switches once it exceeds KEY_DIR_22.
                        if (app.air_ship_ofy > KEY_DIR_22)
                        {
                            pt = 275;
                            px = KEY_DIR_4;
                            py = 4;
                        }
                        int num2 = 109;
                        up = 11;
                        ptn = chr_pat_get(app, num2, ani, app.gchr_ptn_cnt[num]); //飛空挺
                        if (app.scr_flg[121] != 0) alpha = 60;	//暗闇
                        if (airship_top_chk(app, num))
                        {
                            top_draw_chr_req(app, KEY_DIR_ANA_ALL4, x + px, y + py + KEY_DIR_22, (short)pt, 70, 100, 0, 1);
                            // The ship is raised by air_ship_ofy; the last argument is 2 unless
                            // the half-scale flag is set.
                            top_draw_chr_req(app, up, x, y - app.air_ship_ofy, (short)ptn, alpha, 100, 0, chr_draw_scale_half_flg == 0 ? 2 : 0);	//飛空挺
                        }
                        else
                        {
                            draw_ptn_sub2(app, pt, x + px, y + py + KEY_DIR_22, 100, 100, 0, 70, 100, 0, 0, 0, 0, 0, 0);
                            gchr_draw_chr(app, up, x, y - app.air_ship_ofy, (short)ptn, alpha, alpha2, 0, 0);	//飛空挺
                        }
                        chr_draw_scale_half_flg = 0;
                    }
                    app.trans_mode = 0;
                }
                else
                {	//通常


                    int ipri = i;
                    if (i != KEY_DIR_28 && (i < KEY_DIR_31))
                    {
                        // Recomputes up and ptn with the same calls as above; for other images the
                        // earlier values stand.
                        up = chr_ptn_idx_tbl[i][1];
                        ptn = chr_pat_get(app, i, ani, app.gchr_ptn_cnt[num]);
                    }
                    else
                    {
                        if (ipri != i)
                        {
                            up = chr_ptn_idx_tbl[i][1];
                            ptn = chr_pat_get(app, i, ani, app.gchr_ptn_cnt[num]);
                        }
                    }
                    app.trans_mode = 0;
                    if (app.gchr_ang[num] != 0) app.trans_mode = app.gchr_ang[num];
                    if (ani == 0)
                    {//後ろ
                        // Back-facing images 1–57 and 109 get trans_mode 4, or gchr_ang + 4.
                        if ((i >= 1 && i <= 57) || (i == 109))
                        {
                            app.trans_mode = 4;
                            if (app.gchr_ang[num] != 0) app.trans_mode = (short)(app.gchr_ang[num] + 4);
                        }
                    }
                    // Images up to 10 that stand on their target (position equals gchr_object_x/y)
                    // take their pattern from image_ptn[i] + KEY_DIR_2 through chr_pat_get_sub.
                    if (i <= 10 && (app.gchr_x[num] == app.gchr_object_x[num] && app.gchr_y[num] == app.gchr_object_y[num]))
                    {	//タイルチップの歩行タイルチップ入れ替え
                        if (app.gchr_image_num[num] != 1 || app.mini_map_wait == 0)	//引きずり中のイベントは除く
                        {
                            ptn = chr_pat_get_sub(app, app.image_ptn[i] + KEY_DIR_2, ani, app.gchr_ptn_cnt[num]);	//walk[i]
                        }
                    }
                    // flg is passed to gchr_draw_chr for images 1 to KEY_DIR_30, unless flag
                    // 1073741824 is set.
                    if (i >= 1 && i <= KEY_DIR_30 && (app.gchr_flg[num] & 1073741824) == 0) flg = 1;	//チップの透かし表示
                    // Set for this draw only and cleared again at the end of the branch.
                    chr_draw_scale_half_flg = 1;
                    if (num == app.plyIdx && app.scr_flg[121] != 0) alpha = 60;	//暗闇
                    // While symbol_enc_kaihi_cnt is positive, the player is drawn at alpha 60 when
                    // free. When locked or a message is waiting, the count is halved on each draw
                    // instead: 40, 20, 10, 5, 2, 1, then 0.
                    if (num == app.plyIdx && app.symbol_enc_kaihi_cnt > 0)
                    {
                        if (Scr_lock_chk(app) || app.scr_msg_wait != 0)
                        {	//移動不可orメッセージウインドウ表示
                            app.symbol_enc_kaihi_cnt /= 2;
                        }
                        else
                        {
                            alpha = 60;
                        }
                    }
                    gchr_draw_chr(app, up, x, y, (short)ptn, alpha, alpha2, flg, pz);
                    // Copies reuse the same position and pattern as the main draw.
                    if (app.gchr_blend_add_cnt[num] != 0)
                    {	//master以降位置ズレ・アニメパターン非対応
                        shared_data.alpha_mode = 1;
                        for (int a = 0; a < app.gchr_blend_add_cnt[num]; a++)
                        {
                            gchr_draw_chr(app, up, x, y, (short)ptn, app.gchr_blend_add_num[num] * alpha / 100, alpha2, 0, 0);
                        }
                        shared_data.alpha_mode = 0;
                    }

                    app.trans_mode = 0;
                    chr_draw_scale_half_flg = 0;
                }
            }
        }
    }
    void gchr_cnt_ctrl(GameLib app, int num)
    {
        // Advances one step per call unless KEY_DIR_18 is set, the same flag that hides the
        // character in gchr_disp.
        if ((app.gchr_flg[num] & KEY_DIR_18) == 0) gchr_ptn_add(app, num, 1);
    }
    void gchr_ptn_add(GameLib app, int num, int add)
    {
        // i is the row of chr_ptn_tbl; bit 32768 on it, or USER_KEY_BUTTON_MAX on the character,
        // freezes the counter.
        int i = app.image_ptn[app.gchr_image_num[num]];
        if ((i & 32768) == 0 && (app.gchr_flg[num] & USER_KEY_BUTTON_MAX) == 0)
        {	//透かしは繰り返しなし・装備品は繰り返しなし
            if ((app.gchr_flg[num] & 16777216) != 0) add *= 2; //巻き戻しパターンの時はスピードアップ
            // The counter wraps modulo KEY_DIR_10 and is read as column muki * 4 + cnt / 6.
            app.gchr_ptn_cnt[num] = (sbyte)((app.gchr_ptn_cnt[num] + add) % KEY_DIR_10);
            // A -1 entry ends the sequence early, so the counter restarts at 0; for example, a
            // count of 12 reads column muki * 4 + 2, and if that is -1 the animation loops back.
            if (chr_ptn_tbl[app.image_ptn[app.gchr_image_num[num]]][app.gchr_muki[num] * 4 + app.gchr_ptn_cnt[num] / 2 / 3] == -1) app.gchr_ptn_cnt[num] = 0;
        }
    }
    void fukidasi_ctrl(GameLib app, int mode)
    {	//noをモード0、anaを1、!をモード2、?をモード3として検索対象と一致したら消す
        int i;
        // mode -1 clears all 180 slots, a matching mode clears those slots, and mode 100 runs the
        // per-tick countdown.
        for (i = 0; i < 180; i++)
        {	//mode=100はいじらない
            if ((app.gchr_fuk_mode[i] == (sbyte)mode && mode != 100) || mode == -1)
            {
                app.gchr_fuk[i] = -1;
                app.gchr_fuk_move_cnt[i] = 0;
            }
            else if (mode == 100 && app.gchr_fuk[i] != -1 && app.gchr_fuk_mode[i] < 100)
            {
                if ((short)(app.gchr_fuk_mode[i] & 255) != 254 && (short)(app.gchr_fuk_mode[i] & 255) != 253)
                {
                    // When the count drops below 0, both the mode and the bubble become -1, so the
                    // bubble disappears.
                    app.gchr_fuk_mode[i]--; //254/253は時間経過で表示が変化する
                    if (app.gchr_fuk_mode[i] < 0)
                    {
                        app.gchr_fuk_mode[i] = -1;
                        app.gchr_fuk[i] = -1;
                    }
                }
                if (app.gchr_fuk_move_cnt[i] > 0)
                {
                    // The pop-in counter also runs down toward 0 here.
                    app.gchr_fuk_move_cnt[i]--;
                }
            }
        }

    }
    void fukidasi_draw(GameLib app)
    {
        int i, ptn, frame, j, k, l;
        int[] jmp = new int[] { 0, 1, 2, 3 };
        // exc moves frame 2 up by 4 pixels. Index sysTim / 4 % 2 reads ani[0] or ani[1], so the
        // idle frame alternates between 3 and 4 every 4 ticks.
        int[][] exc = new int[][] { new int[2], new int[2], new int[] { 0, 4 }, new int[2], new int[2] };
        int[] ani = new int[] { 3, 4, 3, 2 };
        // Walks characters from the highest index down.
        for (i = app.eveChrCnt - 1; i >= 0; i--)
        {
            if (gchr_chk_life(app, i) == true && chk_scr_area(app, i, app.gchr_x[i], app.gchr_y[i], 0) && (app.gchr_flg[i] & KEY_DIR_18) == 0)
            {
                if (app.gchr_image_num[i] != 0)
                {
                    ptn = check_up_ptn(app, i);
                    if (ptn != -1)
                    {
                        j = app.gchr_x[i] - app.scr_x;
                        j += app.map_write_ofx;
                        j += app.map_stop_err_ofx;
                        j -= screen_ofx;
                        // Bubbles sit 3 pixels right of the alert icon, which has no shift.
                        j += 3;
                        k = app.gchr_y[i] - app.scr_y;
                        k += app.map_write_ofy;
                        k -= screen_ofy;
                        k -= (int)(app.gchr_z[i] / 4096f);
                        l = 0;
                        if (app.gchr_fuk_move_cnt[i] > 0)
                        {
                            // The pop-in frame follows the counter: 12 gives frame 0, 8 gives 1, 4
                            // gives 2, and 1–3 give 3, drawn as pattern 127 + frame.
                            frame = jmp[3 - app.gchr_fuk_move_cnt[i] / 4 % 4];
                            draw_ptn(app, 127 + frame, j - exc[frame][0], k - 60 - l - exc[frame][1]);
                        }
                        else
                        {
                            frame = ani[app.sysTim / 4 % 2];
                            draw_ptn(app, 127 + frame, j - exc[frame][0], k - 60 - l - exc[frame][1]);
                        }
                        // The inner icon appears only once the pop-in reaches frame 3 or has
                        // finished.
                        if (frame >= 3 || app.gchr_fuk_move_cnt[i] == 0)
                        {
                            frame = hukidasi_ptn_tbl[ptn - 1, 0];
                            // Row ptn - 1 of hukidasi_ptn_tbl; when column 1 is not -1, the icon
                            // alternates between columns 0 and 1 every 4 ticks.
                            if (hukidasi_ptn_tbl[ptn - 1, 1] != -1) frame = hukidasi_ptn_tbl[ptn - 1, app.sysTim / 4 % 2];
                            draw_ptn(app, frame, j + 1, k - 60 - l);
                        }
                    }
                }
                // Flag 2097152 shows alert icon 132 while the player is closer than
                // KEY_ALL_WORK_IDX.
                if ((app.gchr_flg[i] & 2097152) != 0)
                {
                    if (get_distance(app.gchr_x[app.plyIdx], app.gchr_y[app.plyIdx], app.gchr_x[i], app.gchr_y[i]) < KEY_ALL_WORK_IDX)
                    {
                        if (app.gchr_fuk_move_cnt[i] == 0)
                        {
                            // The count starts at KEY_DIR_SC_UP, runs down, then parks at -1 so
                            // the pop-in plays once per approach; leaving range resets it to 0 so
                            // it replays next time.
                            app.gchr_fuk_move_cnt[i] = KEY_DIR_SC_UP;
                        }
                        else if (app.gchr_fuk_move_cnt[i] > 0)
                        {
                            app.gchr_fuk_move_cnt[i]--;
                            if (app.gchr_fuk_move_cnt[i] == 0)
                            {
                                app.gchr_fuk_move_cnt[i] = -1;
                            }

                        }
                        j = app.gchr_x[i] - app.scr_x;
                        j += app.map_write_ofx;
                        j += app.map_stop_err_ofx;
                        j -= screen_ofx;
                        k = app.gchr_y[i] - app.scr_y;
                        k += app.map_write_ofy;
                        k -= screen_ofy;
                        k -= (int)(app.gchr_z[i] / 4096f);
                        if (app.gchr_fuk_move_cnt[i] > 0)
                        {
                            frame = jmp[3 - app.gchr_fuk_move_cnt[i] / 4 % 4];
                            draw_ptn(app, 127 + frame, j - exc[frame][0], k - 60 - exc[frame][1]);
                        }
                        else
                        {
                            frame = ani[app.sysTim / 4 % 2];
                            draw_ptn(app, 127 + frame, j - exc[frame][0], k - 60 - exc[frame][1]);
                        }
                        if (frame >= 3 || app.gchr_fuk_move_cnt[i] <= 0)
                        {
                            draw_ptn(app, 132, j, k - 60);
                        }
                    }
                    else
                    {
                        app.gchr_fuk_move_cnt[i] = 0;
                    }
                }
            }
        }
    }
    int check_up_ptn(GameLib app, int chr_num)
    {	//装備による表示チェック
        // Returns a bubble pattern or -1 for none. A nonzero gchr_eve reads scr_hensu[61 + eve -
        // 1] (eve 1 reads scr_hensu[61]), where 0 means none; a set gchr_fuk overrides it, and a
        // negative chr_num gives -1.
        int i = -1;
        if (chr_num >= 0)
        {
            if (app.gchr_eve[chr_num] != 0)
            {
                i = app.scr_hensu[61 + app.gchr_eve[chr_num] - 1];
                if (i == 0) i = -1;
            }
            if (app.gchr_fuk[chr_num] != -1) i = app.gchr_fuk[chr_num];
        }
        return i;
    }

}
