/*
 * Turns game-space drawing requests into calls to the shared texture, shape and text primitives,
 * and runs the save-file, random-number and sound-gating helpers for the game state held in
 * GameLib. Nearly every draw path does the same things in the same order: it doubles positions
 * when draw_pos_bai_flg is set, doubles cut rectangles when draw_cut_bai_flg is set, and adds the
 * 2D offsets in shared_data before it hands off. Texture handles live in shared_data.all_img,
 * where -1 marks an empty slot, and img_load_type tells how each slot is released. The random
 * generator keeps four 32-bit words per stream in GameLib, and stream 1 is written back into
 * sys_save each time it advances. Save files are written under mem_path, and each open, read or
 * write is tried up to five times before -1 is returned.
 */
using UnityEngine;
using System;
using System.Xml.Serialization;
using System.Xml.Schema;
using UnityEngine.UI;
using System.IO;

#pragma warning disable 169

public partial class gameSystem
{
    /// <summary>
    /// Each KEY_DIR_n constant equals n plus 14, so the values run as one numeric range offset from
    /// the direction number.
    /// </summary>
    public const int KEY_DIR_12 = 26;

    /// <summary>
    /// Set only through set_tex_pofs; nothing shown here reads it.
    /// </summary>
    private float pofs;

    /// <summary>
    /// Actual screen size, used by fillRectRGB to widen a full-screen fill beyond the 960x640
    /// layout when screen_ofx or screen_ofy is nonzero.
    /// </summary>
    private int fonty;

    public gameSystem.GameLib gameLibWork;
    public int draw_pos_bai_flg;	//!< 描画座標を倍にするフラグ (Low Performance)
    public int draw_cut_bai_flg;	//!< 切り出しを倍にするフラグ (Low Performance)
    /// <summary>
    /// Holds the state the draw paths share: the 2D offsets, the current color, the alpha mode, the
    /// texture slot table and the sprite flip flag.
    /// </summary>

    private sbyte chr_draw_scale_half_flg;

    private string mem_path;

    /// <summary>
    /// Runs parallel to shared_data.all_img and is indexed by the same slot number; a value of 1
    /// sends Iimage_free to deleteTexture2 instead of deleteTexture.
    /// </summary>
    private sbyte[] img_load_type;

    /// <summary>
    /// _setSoftLabel turns a label string into its position in this table, so entries must not be
    /// reordered; where the same text appears twice, the lower index wins.
    /// </summary>
    public static string[] sftKeyTbl = new string[]{
"",
"",
"",
"戻る",	// 3: the sub-screens' back label (they set sftKeyChg 3 and go back on _KEY_DIR_SOFT1, which key_ctrl gives the back key for "戻る")
"",
"",
"OK（はい）",
"キャンセル（いいえ）",
"ＯＫ",
"キャンセル",
"",
"",
"やめる",
"つづける",
"取得",
"取得しない",
"解除",
"解除しない",
"見る",
"見ない",
"プレゼントする",
"プレゼントしない",
"買う",
"買わない",
"購入する",
"購入しない",
"閉じる",
"消す",
"消す(すべて)",
"次",
"前",
"やる",
"やめる",
"使う",
"使わない",
"引退した馬として登録する",
"引退した馬として登録しない",
"結婚相手に贈る",
"贈らない",
"はい(次の選手をトレーニング)",
"いいえ(選手を選びなおす)",
"はい(このレースへ出走登録)",
"いいえ(出走登録をとりやめる)"
};

    /// <summary>
    /// Draws a texture cut from (wx,wy) with size (szx,szy) and stretches it to (dsx,dsy). Zoom is
    /// computed after cut doubling, so szx=32 and dsx=64 give zoom 2, but with draw_cut_bai_flg set
    /// szx becomes 64 and zoom becomes 1, because the destination size is never doubled.
    /// </summary>
    private void drawAtPointMapBuff_WriteScale(int tex_idx, int x, int y, int wx, int wy, int szx, int szy, int dsx, int dsy, int mode)
    {
        if (this.draw_pos_bai_flg != 0)
        {
            x *= 2;
            y *= 2;
        }
        if (this.draw_cut_bai_flg != 0)
        {
            wx *= 2;
            wy *= 2;
            szx *= 2;
            szy *= 2;
        }
        // With mode 0 the position is used raw; any other mode adds the 2D offset plus
        // offwidth/offheight.
        if (mode != 0)
        {
            x += this.shared_data.sys_2d_ofs_x + this.shared_data.offwidth;
            y += this.shared_data.sys_2d_ofs_y + this.shared_data.offheight;
        }

        // A tex_idx of -1 draws nothing, although the coordinate changes above still run.
        if(tex_idx != -1)
        {
            float zoomx, zoomy;
            zoomx = zoomy = 1.0f;
            if (szx != dsx || szy != dsy)
            {
                zoomx = dsx / (float)szx;
                zoomy = dsy / (float)szy;
            }

            Color setColor = new Color(1f, 1f, 1f, 1f);
            drawImage(tex_idx, x, y, wx, wy, szx, szy, zoomx, zoomy, 0.0f, 0, 0, setColor, setColor, setColor, setColor, 0, 0);
        }
    }

    /// <summary>
    /// Hands the rectangle to drawRoundRectPoly in that method's argument order (size and arc
    /// first, then position) and always uses the current color in shared_data.now_col.
    /// </summary>
    private void drawRoundRect(int x, int y, int sx, int sy, int aw, int ah)
    {
        this.drawRoundRectPoly(sx, sy, aw, ah, x, y, 0, this.shared_data.now_col, 1);
    }

    /// <summary>
    /// Fills only for flg 1 or 2, and any other value draws nothing. The byte masks rebuild
    /// 0xRRGGBB from color and put an alpha byte on top: int.MinValue sets alpha to 128, and
    /// -16777216 sets it to 255.
    /// </summary>
    private void fillRectPolyAng(int x, int y, int z, int wh, int ht, int color, int flg, int ang)
    {
        if (flg == 1)
        {
            this.fillRectRGB(x, y, wh, ht, (color >> 0 & int.MaxValue & 255) | ((color >> 8 & int.MaxValue & 255) << 8) | ((color >> 16 & int.MaxValue & 255) << 16) | int.MinValue, 0, 1);
            return;
        }
        if (flg == 2)
        {
            // alpha_mode 1 makes fillRectRGB use additive blending; it is reset to 0 right after,
            // so later fills go back to normal blending.
            this.shared_data.alpha_mode = 1;
            this.fillRectRGB(x, y, wh, ht, (color >> 0 & int.MaxValue & 255) | ((color >> 8 & int.MaxValue & 255) << 8) | ((color >> 16 & int.MaxValue & 255) << 16) | -16777216, 0, 1);
            this.shared_data.alpha_mode = 0;
        }
    }

    /// <summary>
    /// Same rules as fillRectPolyAng, but only col[0] is used: blend_mode 1 gives a normal fill at
    /// alpha 128, blend_mode 2 gives an additive fill at alpha 255, and any other mode draws
    /// nothing.
    /// </summary>
    private void drawPoly_col(int x, int y, int szx, int szy, int deg, int[] col, int col_cnt, int blend_mode)
    {
        if (blend_mode == 1)
        {
            this.fillRectRGB(x, y, szx, szy, (col[0] >> 0 & int.MaxValue & 255) | ((col[0] >> 8 & int.MaxValue & 255) << 8) | ((col[0] >> 16 & int.MaxValue & 255) << 16) | int.MinValue, 0, 1);
            return;
        }
        if (blend_mode == 2)
        {
            this.shared_data.alpha_mode = 1;
            this.fillRectRGB(x, y, szx, szy, (col[0] >> 0 & int.MaxValue & 255) | ((col[0] >> 8 & int.MaxValue & 255) << 8) | ((col[0] >> 16 & int.MaxValue & 255) << 16) | -16777216, 0, 1);
            this.shared_data.alpha_mode = 0;
        }
    }

    /// <summary>
    /// Uses the first six entries of point as three x,y pairs. When draw_pos_bai_flg is set, the
    /// caller's array is doubled in place for the first point_cnt entries, so a caller that reuses
    /// the array sees the doubled values.
    /// </summary>
    private void drawTriangle_col(int[] point, int point_cnt, int deg, int[] col, int col_cnt, int blend_mode)
    {
        int i = 0;
        int alpha = 100;
        int blend = Glb.Def.SPR_BLEND_NORMAL;
        if (this.draw_pos_bai_flg != 0)
        {
            for (i = 0; i < point_cnt; i++)
            {
                point[i] *= 2;
            }
        }
        // blend_mode 1 halves opacity, blend_mode 2 switches to additive blending at full opacity,
        // and any other mode draws normal and opaque.
        if (blend_mode == 1)
        {
            alpha = 50;
        }
        else if (blend_mode == 2)
        {
            blend = Glb.Def.SPR_BLEND_ADD;
        }
        // col[0] is read as 0xRRGGBB; for example 0xFF8000 gives red 1, green about 0.5 and blue
        // 0.
        Color color = new Color((float)(col[0] >> 16 & 255) / 255f, (float)(col[0] >> 8 & 255) / 255f, (float)(col[0] >> 0 & 255) / 255f, alpha / 100f);

        fillTriangle(point[0], point[1], point[2], point[3], point[4], point[5], blend, color, color, color);
    }

    /// <summary>
    /// Packs the channels into 0xRRGGBB with each one masked to 8 bits, so r=300 becomes 44 (300
    /// &amp; 255).
    /// </summary>
    private void setColor(int r, int g, int b, int a)
    {
        setColor((r & 255) << 16 | (g & 255) << 8 | (b & 255));
    }

    /// <summary>
    /// Counts from application start using real time, not from an epoch, so the values only compare
    /// with others taken in the same run.
    /// </summary>
    public long currentTimeMillis()
    {
        return (long)(Time.realtimeSinceStartup * 1000);
    }

    /// <summary>
    /// Only size reaches set_font_type2; fno has no effect.
    /// </summary>
    private void setFont(int fno, int size)
    {
        this.set_font_type2(size);
    }

    /// <summary>
    /// Mode 0 sets the left soft-key slot (index 0), and any other mode sets slot 1. The label text
    /// is always stored, but c_menu_return changes only when the text is found in sftKeyTbl;
    /// otherwise the previous index stays.
    /// </summary>
    private void _setSoftLabel(gameSystem.GameLib app, int mode, string msg)
    {
        if (mode == 0)
        {
            app.soft_label[0] = msg;
            for (int i = 0; i < gameSystem.sftKeyTbl.Length; i++)
            {
                if (msg == gameSystem.sftKeyTbl[i])
                {
                    app.c_menu_return[0] = (sbyte)i;
                    return;
                }
            }
            return;
        }
        app.soft_label[1] = msg;
        for (int j = 0; j < gameSystem.sftKeyTbl.Length; j++)
        {
            if (msg == gameSystem.sftKeyTbl[j])
            {
                app.c_menu_return[1] = (sbyte)j;
                break;
            }
        }
    }

    /// <summary>
    /// BGM requests are gated on sys_save[2] and all other channels on sys_save[26]; both also need
    /// sys_save[20] to be zero, or the request is dropped.
    /// </summary>
    private void snd_req_sub(GameLib app, int no, int ch)
    {
        int idx = 2;
        if (ch != Slb.AudioTable.CH_BGM)
        {
            idx = 26;
        }
        if (app.sys_save[idx] != 0 && app.sys_save[20] == 0)
        {
            Slb.SndDrv.se_req(no, ch);
        }
    }

    /// <summary>
    /// col is 0xAARRGGBB, and the alpha byte is passed on as a separate 0-255 value.
    /// </summary>
    public void fillRectRGB(int sx, int sy, int szx, int szy, int col, int pri, int buff_mode)
    {
        // A fill of exactly the 960x640 layout area is widened to the real screen: with
        // screen_ofx=40 and screen_width=1040, sx becomes -40 and szx becomes 1040. This happens
        // before doubling, so the widened size is doubled too.
        if (sx == 0 && sy == 0 && szx == 960 && szy == 640)
        {
            if (this.screen_ofx != 0)
            {
                sx = -this.screen_ofx;
                szx = this.screen_width;
            }
            if (this.screen_ofy != 0)
            {
                sy = -this.screen_ofy;
                szy = this.screen_height;
            }
        }
        if (this.draw_pos_bai_flg != 0)
        {
            sx *= 2;
            sy *= 2;
            szx *= 2;
            szy *= 2;
        }
        sx += this.shared_data.sys_2d_ofs_x;
        sy += this.shared_data.sys_2d_ofs_y;
        // alpha_mode 1 selects additive blending, and any other value selects normal blending.
        if (this.shared_data.alpha_mode == 1)
        {
            this.fillRect_halfRGB(sx, sy, szx, szy, col & 16777215, col >> 24 & 255, Glb.Def.SPR_BLEND_ADD);
            return;
        }
        this.fillRect_halfRGB(sx, sy, szx, szy, col & 16777215, col >> 24 & 255, Glb.Def.SPR_BLEND_NORMAL);
    }

    /// <summary>
    /// Same scaling, offset and blend selection as fillRectRGB, without the full-screen widening;
    /// the two colors, two alphas and vec go to fill_gradation unchanged.
    /// </summary>
    private void fillRectGradationRGB(int sx, int sy, int szx, int szy, int rgb0, int rgb1, int alpha0, int alpha1, int vec)
    {
        if (this.draw_pos_bai_flg != 0)
        {
            sx *= 2;
            sy *= 2;
            szx *= 2;
            szy *= 2;
        }
        sx += this.shared_data.sys_2d_ofs_x;
        sy += this.shared_data.sys_2d_ofs_y;

        if (this.shared_data.alpha_mode == 1)
        {
            this.fill_gradation(sx, sy, szx, szy, rgb0, rgb1, alpha0, alpha1, Glb.Def.SPR_BLEND_ADD, vec);
        }
        else
        {
            this.fill_gradation(sx, sy, szx, szy, rgb0, rgb1, alpha0, alpha1, Glb.Def.SPR_BLEND_NORMAL, vec);
        }
    }

    private void java_string_field_get(string field_name, int static_flg, string data)
    {
    }

    private void snd_stop(gameSystem.GameLib app, int ch)
    {
        Slb.SndDrv.se_stop(ch);
    }

    /// <summary>
    /// bgm_no is recorded even when the gate blocks playback, so the requested track is remembered
    /// while sound is off; bgm_stop sets it back to -1.
    /// </summary>
    private void bgm_req(gameSystem.GameLib app, int no)
    {
        if (app.sys_save[2] != 0 && app.sys_save[20] == 0)
        {
            Slb.SndDrv.bgm_req(no);
        }
        this.shared_data.bgm_no = no;
    }

    /// <summary>
    /// Uses the same gate as non-BGM channels in snd_req_sub: sys_save[26] nonzero and sys_save[20]
    /// zero.
    /// </summary>
    private void jingle_play_chk()
    {
        if (this.gameLibWork.sys_save[26] != 0 && this.gameLibWork.sys_save[20] == 0)
        {
            Slb.SndDrv.jingle_play_chk();
        }
    }

    private void voi_stop(gameSystem.GameLib app)
    {
    }

    private void voice_req_trans(string name, int no)
    {
    }

    private int boss_voi_tbl_idx_get(int boss_idx)
    {
        int result = -1;
        return result;
    }

    private void voice_req(int no)
    {
    }

    private void btl_voi_all_release()
    {
    }

    private void btl_voi_data_set(gameSystem.GameLib app, int btl_no)
    {
    }

    /// <summary>
    /// This and the other string helpers below apply the same doubling and 2D offset, then hand off
    /// to the matching primitive.
    /// </summary>
    private void _drawString(string str, int x, int y)
    {
        if (this.draw_pos_bai_flg != 0)
        {
            x *= 2;
            y *= 2;
        }
        x += this.shared_data.sys_2d_ofs_x;
        y += this.shared_data.sys_2d_ofs_y;

        drawString(str, x, y);
    }

    private void drawStringCenter(string str, int x, int y)
    {
        if (this.draw_pos_bai_flg != 0)
        {
            x *= 2;
            y *= 2;
        }
        x += this.shared_data.sys_2d_ofs_x;
        y += this.shared_data.sys_2d_ofs_y;
        this._drawStringCenter(str, x, y);
    }

    private void _drawStringRight(string str, int x, int y)
    {
        if (this.draw_pos_bai_flg != 0)
        {
            x *= 2;
            y *= 2;
        }
        x += this.shared_data.sys_2d_ofs_x;
        y += this.shared_data.sys_2d_ofs_y;
        drawStringRight(str, x, y);
    }

    /// <summary>
    /// When bit 8 of type is set, the text is drawn twice: first in shadow_col one pixel right and
    /// down, then in now_col on top. The order matters, since reversing it would hide the main text
    /// under its shadow. Both copies are lowered by app.fonty; without the bit there is no fonty
    /// shift and no shadow.
    /// </summary>
    private void drawStringRight_sub(gameSystem.GameLib app, string str, int x, int y, int type)
    {
        if ((type & 8) != 0)
        {
            this._setColor(app.shadow_col);
            this._drawStringRight(str, x + 1, y + 1 + app.fonty);
            this.__setColor(app, this.shared_data.now_col);
            this._drawStringRight(str, x, y + app.fonty);
            return;
        }
        this._drawStringRight(str, x, y);
    }

    private void str_canvas_flush()
    {
    }

    /// <summary>
    /// Advances stream 0 by one xorshift step on 32-bit words held in longs. The masks stand in for
    /// unsigned 32-bit arithmetic: (x &lt;&lt; 11) is cut to 32 bits, and the right shifts are
    /// masked to 13 and 24 bits so no sign bits come in. The 31-bit mask keeps the result
    /// non-negative.
    /// </summary>
    private int srnd(gameSystem.GameLib app)
    {
        long t;
        t = (app.srnd_x[0] ^ (app.srnd_x[0] << 11) & 4294967295L);
        app.srnd_x[0] = app.srnd_y[0];
        app.srnd_y[0] = app.srnd_z[0];
        app.srnd_z[0] = app.srnd_w[0];
        app.srnd_w[0] = (app.srnd_w[0] ^ (app.srnd_w[0] >> 19 & 8191L)) ^ (t ^ (t >> 8 & 16777215L));
        return (int)(app.srnd_w[0] & 2147483647L);
    }

    /// <summary>
    /// Same step on stream 0, but the result is reduced modulo max, so max must be nonzero. Because
    /// w stays in 32 bits and is non-negative, the result falls in 0..max-1.
    /// </summary>
    private int srnd_i(gameSystem.GameLib app, long max)
    {
        long t;
        t = (app.srnd_x[0] ^ (app.srnd_x[0] << 11) & 4294967295L);
        app.srnd_x[0] = app.srnd_y[0];
        app.srnd_y[0] = app.srnd_z[0];
        app.srnd_z[0] = app.srnd_w[0];
        app.srnd_w[0] = (app.srnd_w[0] ^ (app.srnd_w[0] >> 19 & 8191L)) ^ (t ^ (t >> 8 & 16777215L));
        return (int)(app.srnd_w[0] % max);
    }

    /// <summary>
    /// Saves stream 0 on a stack bounded by the length of the push arrays. A push onto a full stack
    /// is dropped without notice, so the next pop returns an older state.
    /// </summary>
    private void srnd_push(gameSystem.GameLib app)
    {
        if (app.srnd_push_idx < app.push_srnd_x.Length)
        {
            app.push_srnd_x[app.srnd_push_idx] = app.srnd_x[0];
            app.push_srnd_y[app.srnd_push_idx] = app.srnd_y[0];
            app.push_srnd_z[app.srnd_push_idx] = app.srnd_z[0];
            app.push_srnd_w[app.srnd_push_idx] = app.srnd_w[0];
            app.srnd_push_idx++;
        }
    }

    /// <summary>
    /// Restores the most recently pushed stream-0 state; on an empty stack it does nothing and the
    /// current state stays.
    /// </summary>
    private void srnd_pop(gameSystem.GameLib app)
    {
        if (app.srnd_push_idx > 0)
        {
            app.srnd_push_idx--;
            app.srnd_x[0] = app.push_srnd_x[app.srnd_push_idx];
            app.srnd_y[0] = app.push_srnd_y[app.srnd_push_idx];
            app.srnd_z[0] = app.push_srnd_z[app.srnd_push_idx];
            app.srnd_w[0] = app.push_srnd_w[app.srnd_push_idx];
        }
    }

    /// <summary>
    /// Copies stream 0 in x, y, z, w order, so ret needs at least four elements.
    /// </summary>
    private void get_seed(gameSystem.GameLib app, long[] ret)
    {
        ret[0] = app.srnd_x[0];
        ret[1] = app.srnd_y[0];
        ret[2] = app.srnd_z[0];
        ret[3] = app.srnd_w[0];
    }

    /// <summary>
    /// Builds all four words of one stream from a single int. Each word multiplies the previous
    /// word xored with itself shifted right by 30, masks to 32 bits and adds 0, 1, 2 or 3. An idx
    /// past the stream count is ignored.
    /// </summary>
    private void set_seed(gameSystem.GameLib app, int idx, int seed)
    {
        if (idx >= app.srnd_x.Length)
        {
            return;
        }
        app.srnd_x[idx] = 1812433253L * (long)(seed ^ seed >> 30) & 4294967295L;
        app.srnd_y[idx] = (1812433253L * (long)(app.srnd_x[idx] ^ app.srnd_x[idx] >> 30) & 4294967295L) + 1L;
        app.srnd_z[idx] = (1812433253L * (long)(app.srnd_y[idx] ^ app.srnd_y[idx] >> 30) & 4294967295L) + 2L;
        app.srnd_w[idx] = (1812433253L * (long)(app.srnd_z[idx] ^ app.srnd_z[idx] >> 30) & 4294967295L) + 3L;
    }

    /// <summary>
    /// Sets the four words of one stream directly, for example to restore values saved earlier; an
    /// idx past the stream count is ignored.
    /// </summary>
    private void set_seed(gameSystem.GameLib app, int idx, long seed_x, long seed_y, long seed_z, long seed_w)
    {
        if (idx >= app.srnd_x.Length)
        {
            return;
        }
        app.srnd_x[idx] = seed_x;
        app.srnd_y[idx] = seed_y;
        app.srnd_z[idx] = seed_z;
        app.srnd_w[idx] = seed_w;
    }

    /// <summary>
    /// Advances stream idx and returns w modulo max; an idx out of range returns 0 and leaves every
    /// stream as it was.
    /// </summary>
    private int srnd_i(gameSystem.GameLib app, int idx, long max)
    {
        if (idx >= app.srnd_x.Length)
        {
            return 0;
        }
        long t;
        t = (app.srnd_x[idx] ^ (app.srnd_x[idx] << 11) & 4294967295L);
        app.srnd_x[idx] = app.srnd_y[idx];
        app.srnd_y[idx] = app.srnd_z[idx];
        app.srnd_z[idx] = app.srnd_w[idx];
        app.srnd_w[idx] = (app.srnd_w[idx] ^ (app.srnd_w[idx] >> 19 & 8191L)) ^ (t ^ (t >> 8 & 16777215L));

        // Stream 1 is mirrored into sys_save right after each step, as four 4-byte fields at
        // offsets 110, 114, 118 and 122, so saved data always holds its current state.
        if (idx == 1)
        {
            this.bdat_set(app, app.sys_save, 110, (int)(app.srnd_x[1] & 0xffffffff), 4);
            this.bdat_set(app, app.sys_save, 114, (int)(app.srnd_y[1] & 0xffffffff), 4);
            this.bdat_set(app, app.sys_save, 118, (int)(app.srnd_z[1] & 0xffffffff), 4);
            this.bdat_set(app, app.sys_save, 122, (int)(app.srnd_w[1] & 0xffffffff), 4);
        }

        return (int)(app.srnd_w[idx] % max);
    }

    /// <summary>
    /// Stops the BGM channel through the generic channel stop and clears bgm_no, so the current
    /// track reads as none.
    /// </summary>
    private void bgm_stop(gameSystem.GameLib app)
    {
        Slb.SndDrv.se_stop(Slb.AudioTable.CH_BGM);
        this.shared_data.bgm_no = -1;
    }

    private int get_str_width(string str)
    {
        return this.str_getWidth(str);
    }

    private int get_sqrt(gameSystem.GameLib app, long r)
    {
        return get_sqrt(r);
    }

    /// <summary>
    /// Copies size bytes from sbuf[sofs..] to dbuf[dofs..]; a size of zero copies nothing.
    /// </summary>
    private void data_move_byte2byte(sbyte[] dbuf, sbyte[] sbuf, int dofs, int sofs, int size)
    {
        int pos = dofs;
        for (int i = sofs; i < sofs + size; i++)
        {
            dbuf[pos++] = sbuf[i];
        }
    }

    /// <summary>
    /// size counts shorts, and each one becomes two little-endian bytes, so 2*size bytes are
    /// written. For example 0x1234 is stored as 0x34, then 0x12.
    /// </summary>
    private void data_move_short2byte(sbyte[] bbuf, short[] sbuf, int bofs, int sofs, int size)
    {
        int pos = bofs;
        for (int i = sofs; i < sofs + size; i++)
        {
            bbuf[pos++] = (sbyte)(sbuf[i] & 255);
            bbuf[pos++] = (sbyte)(sbuf[i] >> 8 & 255);
        }
    }

    /// <summary>
    /// Reverses data_move_short2byte: each pair of bytes becomes one short, low byte first. The
    /// &amp; 255 stops sign extension of sbyte, so bytes 0xFF and 0x01 give 255 + 256 = 511.
    /// </summary>
    private void data_move_byte2short(short[] sbuf, sbyte[] bbuf, int sofs, int bofs, int size)
    {
        int pos = bofs;
        for (int i = sofs; i < sofs + size; i++)
        {
            sbuf[i] = (short)((int)(bbuf[pos++] & 255) + (int)(bbuf[pos++] & 255) * 256);
        }
    }

    /// <summary>
    /// Writes the first len bytes of data to mem_path + name. The name is appended without a
    /// separator, so mem_path must end with one. FileMode.Create truncates any existing file.
    /// </summary>
    public int setRecordName(gameSystem.GameLib app, string name, sbyte[] data, int len)
    {
        byte[] array = new byte[len];
        Buffer.BlockCopy(data, 0, array, 0, len);
        string path = mem_path + name;
        int i;
        // Up to five attempts. A failure while opening, writing or closing marks the attempt as
        // failed, and the loop ends early on the first success, so i reaches 5 only when every
        // attempt has failed.
        for (i = 0; i < 5; i++)
        {
            int result = 0;
            FileStream fileStream = null;
            try
            {
                fileStream = new FileStream(path, FileMode.Create, FileAccess.Write);
                fileStream.Write(array, 0, len);
            }
            catch (Exception)
            {
                result = 1;
            }
            finally
            {
                try
                {
                    if (fileStream != null)
                    {
                        fileStream.Close();
                        fileStream.Dispose();
                    }
                }
                catch (Exception)
                {
                    result = 1;
                }
            }
            if (result == 0)
            {
                break;
            }
        }
        // Returns -1 after five failures, otherwise len.
        if (i >= 5)
        {
            return -1;
        }
        return len;
    }

    /// <summary>
    /// Reads the whole file at mem_path + name and copies at most len bytes into data. It returns
    /// the count copied, which may be less than len for a shorter file, or -1 when all five
    /// attempts fail, as for a missing file.
    /// </summary>
    public int getRecordName(gameSystem.GameLib app, string name, sbyte[] data, int len)
    {
        byte[] array = null;
        string path = mem_path + name;
        int i;
        for (i = 0; i < 5; i++)
        {
            int err = 0;
            FileStream fileStream = null;
            try
            {
                fileStream = new FileStream(path, FileMode.Open, FileAccess.Read);
                int j = (int)fileStream.Length;
                if (array != null)
                {
                    array = null;
                }
                array = new byte[j];
                int pos = 0;
                // Read may return fewer bytes than asked, so the loop goes on until the whole file
                // length has been read.
                while (j > 0)
                {
                    int read = fileStream.Read(array, pos, j);
                    pos += read;
                    j -= read;
                }
            }
            catch (Exception)
            {
                err = 1;
            }
            finally
            {
                if (fileStream != null)
                {
                    fileStream.Close();
                    fileStream.Dispose();
                }
            }
            if (err == 0)
            {
                break;
            }
        }
        if (i >= 5)
        {
            return -1;
        }
        // Copies no more than the file holds, so a file shorter than len leaves the rest of data
        // untouched.
        if (len > array.Length)
        {
            len = array.Length;
        }
        Buffer.BlockCopy(array, 0, data, 0, len);
        return len;
    }

    /// <summary>
    /// Same write and retry rules as setRecordName, with the file named "savedata" plus the number;
    /// num 3 writes mem_path + "savedata3".
    /// </summary>
    private int setRecord(gameSystem.GameLib app, int num, sbyte[] data, int len)
    {
        FileStream fileStream = null;
        byte[] array = new byte[len];
        Buffer.BlockCopy(data, 0, array, 0, len);
        string path = mem_path + string.Format("savedata{0}", num);
        int i;
        for (i = 0; i < 5; i++)
        {
            int result = 0;
            try
            {
                fileStream = new FileStream(path, FileMode.Create, FileAccess.Write);
                fileStream.Write(array, 0, len);
            }
            catch (Exception)
            {
                result = 1;
            }
            finally
            {
                try
                {
                    if (fileStream != null)
                    {
                        fileStream.Close();
                        fileStream.Dispose();
                    }
                }
                catch (Exception)
                {
                    result = 1;
                }
            }
            if (result == 0)
            {
                break;
            }
        }
        if (i >= 5)
        {
            return -1;
        }
        return len;
    }

    /// <summary>
    /// Same read, retry and clamping rules as getRecordName, for the "savedata" plus number file
    /// that setRecord writes.
    /// </summary>
    private int getRecord(gameSystem.GameLib app, int num, sbyte[] data, int len)
    {
        FileStream fileStream = null;
        byte[] array = null;
        string path = mem_path + string.Format("savedata{0}", num);
        int i;
        for (i = 0; i < 5; i++)
        {
            int err = 0;
            try
            {
                fileStream = new FileStream(path, FileMode.Open, FileAccess.Read);
                int j = (int)fileStream.Length;
                if (array != null)
                {
                    array = null;
                }
                array = new byte[j];
                int pos = 0;
                while (j > 0)
                {
                    int read = fileStream.Read(array, pos, j);
                    pos += read;
                    j -= read;
                }
            }
            catch (Exception)
            {
                err = 1;
            }
            finally
            {
                if (fileStream != null)
                {
                    fileStream.Close();
                    fileStream.Dispose();
                }
            }
            if (err == 0)
            {
                break;
            }
        }
        if (i >= 5)
        {
            return -1;
        }
        if (len > array.Length)
        {
            len = array.Length;
        }
        Buffer.BlockCopy(array, 0, data, 0, len);
        return len;
    }

    // The record store is the folder mem_path; records are made on their first save, so only the
    // folder has to exist. A folder that cannot be made is reported as missing storage.
    private void _initRecordStore(gameSystem.GameLib app)
    {
        try
        {
            Directory.CreateDirectory(mem_path);
        }
        catch (Exception)
        {
            this.shared_data.err_code = 1;
        }
    }

    // Free bytes on the drive that holds mem_path; 0 when it cannot be read.
    private long file_free_size(gameSystem.GameLib app)
    {
        try
        {
            return new DriveInfo(Path.GetPathRoot(Path.GetFullPath(mem_path))).AvailableFreeSpace;
        }
        catch (Exception)
        {
            return 0;
        }
    }

    // Memory check before a resource load: 1 when at least size bytes are still available.
    private int check_free_size(gameSystem.GameLib app, int size)
    {
        long free = GC.GetGCMemoryInfo().TotalAvailableMemoryBytes - GC.GetTotalMemory(false);
        return free >= size ? 1 : 0;
    }

    // Record idx is the file "savedata" + idx; len bytes of buf from ofs are written.
    private int data_idx_save(gameSystem.GameLib app, sbyte[] buf, int idx, int ofs, int len)
    {
        sbyte[] work = new sbyte[len];
        Array.Copy(buf, ofs, work, 0, len);
        return setRecord(app, idx, work, len);
    }

    // A missing record reads as zeros, which the callers take for "no data".
    private int data_idx_load(gameSystem.GameLib app, sbyte[] buf, int idx, int len)
    {
        int ret = getRecord(app, idx, buf, len);
        if (ret < 0)
        {
            Array.Clear(buf, 0, len);
        }
        return ret;
    }

    // len counts shorts, each stored low byte first.
    private int data_idx_save_short(gameSystem.GameLib app, short[] buf, int idx, int ofs, int len)
    {
        sbyte[] work = new sbyte[len * 2];
        data_move_short2byte(work, buf, 0, ofs, len);
        return setRecord(app, idx, work, len * 2);
    }

    // Here len counts bytes, as the caller passes twice the array length.
    private int data_idx_load_short(gameSystem.GameLib app, short[] buf, int idx, int len)
    {
        sbyte[] work = new sbyte[len];
        int ret = getRecord(app, idx, work, len);
        data_move_byte2short(buf, work, 0, 0, len / 2);
        return ret;
    }

    private int java_get_bar_data(gameSystem.GameLib app, int name, sbyte[] buff, int pack, int ofs)
    {
        int result = 0;
        return result;
    }

    /// <summary>
    /// Same scaling and offset rules as drawAtPointMapBuff_WriteScale, but always draws at zoom 1
    /// with no destination size.
    /// </summary>
    private void drawAtPointMapBuff_Write_id(int tex_idx, int x, int y, int wx, int wy, int szx, int szy, int mode)
    {
        if (this.draw_pos_bai_flg != 0)
        {
            x *= 2;
            y *= 2;
        }
        if (this.draw_cut_bai_flg != 0)
        {
            wx *= 2;
            wy *= 2;
            szx *= 2;
            szy *= 2;
        }
        if (mode != 0)
        {
            x += this.shared_data.sys_2d_ofs_x + this.shared_data.offwidth;
            y += this.shared_data.sys_2d_ofs_y + this.shared_data.offheight;
        }

        if (tex_idx != -1)
        {
            Color setColor = new Color(1f, 1f, 1f, 1f);
            drawImage(tex_idx, x, y, wx, wy, szx, szy, 1f, 1f, 0.0f, 0, 0, setColor, setColor, setColor, setColor, 0, 0);
        }
    }

    /// <summary>
    /// Unlike the sprite paths, this doubles the rectangle size along with its position when
    /// draw_pos_bai_flg is set.
    /// </summary>
    private void _drawRect(int x, int y, int sx, int sy)
    {
        if (this.draw_pos_bai_flg != 0)
        {
            x *= 2;
            y *= 2;
            sx *= 2;
            sy *= 2;
        }
        x += this.shared_data.sys_2d_ofs_x;
        y += this.shared_data.sys_2d_ofs_y;

        drawRect(x, y, sx, sy);
    }

    /// <summary>
    /// num is a slot index into all_img. An empty slot (-1) is left alone, so calling this twice is
    /// harmless. Otherwise the texture is deleted the way img_load_type says, the slot is reset to
    /// empty with type 0, and GSYS.res_unload_req_flg is raised.
    /// </summary>
    private void Iimage_free(int num)
    {
        if (this.shared_data.all_img[num] != -1)
        {
            if (this.img_load_type[num] == 1)
            {
                deleteTexture2(this.shared_data.all_img[num]);
            }
            else
            {
                deleteTexture(this.shared_data.all_img[num]);
            }
            this.shared_data.all_img[num] = -1;
            this.img_load_type[num] = 0;
            GSYS.res_unload_req_flg = 1;
        }
    }

    private void spr_req_font_set(int no)
    {
    }

    private void set_tex_pofs(float _pofs)
    {
        this.pofs = _pofs;
    }

    private void tex_req_start(int num)
    {
    }

    private void tex_req_end()
    {
    }

    private void java_image_ptn_set_sub(gameSystem.GameLib app, int name, int imgIdx, short[] ptnTbl, int ptnIdx, int num, int pal, int pat_cnt, int cen_flg)
    {
    }

    /// <summary>
    /// Frees whatever the slot held before building a new texture from the first size bytes of buf,
    /// so reloading a slot never leaves the old texture behind. The slot's load type stays 0 after
    /// the free, so a later Iimage_free uses deleteTexture.
    /// </summary>
    private int java_image_set(sbyte[] buf, int imgIdx, int size)
    {
        this.Iimage_free(imgIdx);
        byte[] array = new byte[size];
        Buffer.BlockCopy(buf, 0, array, 0, size);
        this.shared_data.all_img[imgIdx] = makeTexture(imgIdx, array, 1);
        return this.shared_data.all_img[imgIdx];
    }

    /// <summary>
    /// Returns 0 for the empty handle -1 instead of asking the texture layer.
    /// </summary>
    private int Iget_image_width(int no)
    {
        if (no != -1)
        {
            return this.tex_getWidth(no);
        }
        return 0;
    }

    private int Iget_image_height(int no)
    {
        if (no != -1)
        {
            return this.tex_getHeight(no);
        }
        return 0;
    }

    /// <summary>
    /// no is a texture handle, not a slot index. A cutx of -1 means the whole texture, and its size
    /// is taken before cut doubling, so it is doubled too when draw_cut_bai_flg is set. zoomx and
    /// zoomy are percentages: 100 draws at 1.0 and 50 at 0.5.
    /// </summary>
    private void SprReq(int no, int x, int y, int cutx, int cuty, int sizex, int sizey, int cenx, int ceny, int zoomx, int zoomy, int turn, int pri, int flg)
    {
        if (this.draw_pos_bai_flg != 0)
        {
            x *= 2;
            y *= 2;
        }
        x += this.shared_data.sys_2d_ofs_x;
        y += this.shared_data.sys_2d_ofs_y;
        if (no != -1)
        {
            if (cutx == -1)
            {
                cutx = 0;
                cuty = 0;
                sizex = tex_getWidth(no);
                sizey = tex_getHeight(no);
            }
            if (this.draw_cut_bai_flg != 0)
            {
                cutx *= 2;
                cuty *= 2;
                sizex *= 2;
                sizey *= 2;
                cenx *= 2;
                ceny *= 2;
            }

            Color setColor = new Color(1f, 1f, 1f, 1f);
            drawImage(no, x, y, cutx, cuty, sizex, sizey, zoomx / 100f, zoomy / 100f, 0.0f, 0, 0, setColor, setColor, setColor, setColor, 0, this.shared_data.sprite_hanten_flg);
        }
    }

    /// <summary>
    /// rgb_alpha scales all three color channels as a percentage and alpha sets opacity; for
    /// example rgb_alpha 50 and alpha 80 give a tint of (0.5, 0.5, 0.5, 0.8). The sprite rotates by
    /// turn around the centre of the cut size after doubling.
    /// </summary>
    private void SprReqSub(int no, int x, int y, int cutx, int cuty, int sizex, int sizey, int cenx, int ceny, int zoomx, int zoomy, int turn, int pri, int flg, int alpha, int rgb_alpha)
    {
        if (this.draw_pos_bai_flg != 0)
        {
            x *= 2;
            y *= 2;
        }
        x += this.shared_data.sys_2d_ofs_x;
        y += this.shared_data.sys_2d_ofs_y;
        if (no != -1)
        {
            if (cutx == -1)
            {
                cutx = 0;
                cuty = 0;
                sizex = tex_getWidth(no);
                sizey = tex_getHeight(no);
            }
            if (this.draw_cut_bai_flg != 0)
            {
                cutx *= 2;
                cuty *= 2;
                sizex *= 2;
                sizey *= 2;
                cenx *= 2;
                ceny *= 2;
            }

            float a = 1f;
            float b, c;
            b = c = 1f;
            float r = b;

            if(rgb_alpha != 100)
            {
                float rate = rgb_alpha / 100f;
                r = rate;
                b = rate;
                c = rate;
            }
            if (alpha != 100)
            {
                a = alpha / 100f;
            }

            // Only three flag values reach drawImage: 4096 is passed as 16, 8192 is passed
            // unchanged with the tint forced to 0.3 whatever rgb_alpha was, and any other value
            // becomes 0.
            if (flg == 4096)
            {
                flg = 16;
            }
            else if (flg == 8192)
            {
                float dark = 0.3f;
                r = dark;
                b = dark;
                c = dark;
            }
            else
            {
                flg = 0;
            }

            Color setColor = new Color(c, b, r, a);
            drawImage(no, x, y, cutx, cuty, sizex, sizey, zoomx / 100f, zoomy / 100f, turn, sizex / 2, sizey / 2, setColor, setColor, setColor, setColor, flg, this.shared_data.sprite_hanten_flg);
        }
    }

    /// <summary>
    /// Like SprReqSub, but takes zoom as direct float factors, and the flag mapping runs only when
    /// alpha is exactly 100; with any other alpha, flg is passed to drawImage unchanged.
    /// </summary>
    private void SprReqSubF(int no, int x, int y, int cutx, int cuty, int sizex, int sizey, int cenx, int ceny, float zoomx, float zoomy, int turn, int pri, int flg, int alpha, int rgb_alpha)
    {
        if (this.draw_pos_bai_flg != 0)
        {
            x *= 2;
            y *= 2;
        }
        x += this.shared_data.sys_2d_ofs_x;
        y += this.shared_data.sys_2d_ofs_y;
        if (no != -1)
        {
            if (cutx == -1)
            {
                cutx = 0;
                cuty = 0;
                sizex = tex_getWidth(no);
                sizey = tex_getHeight(no);
            }
            if (this.draw_cut_bai_flg != 0)
            {
                cutx *= 2;
                cuty *= 2;
                sizex *= 2;
                sizey *= 2;
                cenx *= 2;
                ceny *= 2;
            }

            float a = 1f;
            float b, c;
            b = c = 1f;
            float r = b;

            if (rgb_alpha != 100)
            {
                float rate = rgb_alpha / 100f;
                r = rate;
                b = rate;
                c = rate;
            }
            if (alpha != 100)
            {
                a = alpha / 100f;
            }
            else
            {
                if (flg == 4096)
                {
                    flg = 16;
                }
                else if (flg == 8192)
                {
                    float dark = 0.3f;
                    r = dark;
                    b = dark;
                    c = dark;
                }
                else
                {
                    flg = 0;
                }
            }

            Color setColor = new Color(c, b, r, a);
            drawImage(no, x, y, cutx, cuty, sizex, sizey, zoomx, zoomy, turn, sizex / 2, sizey / 2, setColor, setColor, setColor, setColor, flg, this.shared_data.sprite_hanten_flg);
        }
    }

    /// <summary>
    /// rgb is a 0xRRGGBB tint that replaces the white multiplier; 0xFF8000 gives about (1, 0.5, 0).
    /// With alpha other than 100, flg is passed unchanged; otherwise 4096 becomes 16 and every
    /// other value, 8192 included, becomes 0.
    /// </summary>
    private void SprReqSubRGB(int no, int x, int y, int cutx, int cuty, int sizex, int sizey, int cenx, int ceny, float zoomx, float zoomy, int turn, int pri, int flg, int alpha, int rgb)
    {
        if (this.draw_pos_bai_flg != 0)
        {
            x *= 2;
            y *= 2;
        }
        x += this.shared_data.sys_2d_ofs_x;
        y += this.shared_data.sys_2d_ofs_y;

        if(no != -1)
        {
            if(cutx == -1)
            {
                cutx = 0;
                cuty = 0;
                sizex = tex_getWidth(no);
                sizey = tex_getHeight(no);
            }
            if(draw_cut_bai_flg != 0)
            {
                cutx *= 2;
                cuty *= 2;
                sizex *= 2;
                sizey *= 2;
                cenx *= 2;
                ceny *= 2;
            }

            float a = 1f;

            if(alpha != 100)
            {
                a = alpha / 100f;
            }
            else if(flg == 4096)
            {
                flg = 16; 
            }
            else
            {
                flg = 0;
            }

            float b = (float)(rgb >> 16 & 255) / 255;
            float c = (float)(rgb >> 8 & 255) / 255;
            float r = (float)(rgb & 255) / 255;

            Color setColor = new Color(b, c, r, a);
            drawImage(no, x, y, cutx, cuty, sizex, sizey, zoomx, zoomy, turn, sizex / 2, sizey / 2, setColor, setColor, setColor, setColor, flg, shared_data.sprite_hanten_flg);
        }
    }

    /// <summary>
    /// Draws with a two-color gradient: the first pair of corner colors gets col1, built from
    /// rgb_alpha and alpha, and the second pair gets col2, built from rgb_alpha2 and alpha2.
    /// </summary>
    private void SprReqSubGrad(int no, int x, int y, int cutx, int cuty, int sizex, int sizey, int cenx, int ceny, int zoomx, int zoomy, int turn, int pri, int flg, int alpha, int alpha2, int rgb_alpha, int rgb_alpha2)
    {
        if (this.draw_pos_bai_flg != 0)
        {
            x *= 2;
            y *= 2;
        }
        x += this.shared_data.sys_2d_ofs_x;
        y += this.shared_data.sys_2d_ofs_y;
        if (no != -1)
        {
            if (cutx == -1)
            {
                cutx = 0;
                cuty = 0;
                sizex = tex_getWidth(no);
                sizey = tex_getHeight(no);
            }
            if (this.draw_cut_bai_flg != 0)
            {
                cutx *= 2;
                cuty *= 2;
                sizex *= 2;
                sizey *= 2;
                cenx *= 2;
                ceny *= 2;
            }

            float pa1 = 1f;
            float pa2 = 1f;

            float pc1, pc2, pc3 ;
            float pd1, pd2, pd3;

            pc1 = pc2 = pc3 = 1f;
            pd1 = pd2 = pd3 = 1f;

            if (rgb_alpha != 100)
            {
                float rate1 = rgb_alpha / 100f;
                pc1 = rate1;
                pc2 = rate1;
                pc3 = rate1;
            }
            if (rgb_alpha2 != 100)
            {
                float rate2 = rgb_alpha2 / 100f;
                pd1 = rate2;
                pd2 = rate2;
                pd3 = rate2;
            }
            // alpha2 counts only when alpha is not 100; with alpha at 100 both ends stay fully
            // opaque whatever alpha2 holds.
            if (alpha != 100)
            {
                pa1 = alpha / 100f;
                pa2 = alpha2 / 100f;
            }
            else
            {
                if (flg == 4096)
                {
                    flg = 16;
                }
                else if (flg == 8192)
                {
                    // Flag 8192 darkens both gradient ends to 0.3 and overrides both rgb_alpha
                    // values.
                    float dark = 0.3f;
                    pd1 = dark;
                    pd2 = dark;
                    pd3 = dark;
                    pc1 = dark;
                    pc2 = dark;
                    pc3 = dark;
                }
                else
                {
                    flg = 0;
                }
            }

            Color col1;
            Color col2;
            col1 = new Color(pc1, pc2, pc3, pa1);
            col2 = new Color(pd1, pd2, pd3, pa2);

            drawImage(no, x, y, cutx, cuty, sizex, sizey, zoomx / 100f, zoomy / 100f, turn, sizex / 2, sizey / 2, col1, col1, col2, col2, flg, this.shared_data.sprite_hanten_flg);
        }
    }

    /// <summary>
    /// Unlike the Spr paths, num is a slot index that is looked up in all_img, and an empty slot
    /// draws nothing. The low two bits of trans_mode pick a rotation in 90-degree steps about the
    /// centre of the cut: trans_mode 6 gives 6 &amp; 3 = 2, which is 180 degrees.
    /// </summary>
    private void IdrawImageNumCut(int num, int x, int y, int px, int py, int sx, int sy)
    {
        float scale = 1f;
        if (this.draw_pos_bai_flg != 0)
        {
            x *= 2;
            y *= 2;
        }
        if (this.draw_cut_bai_flg != 0)
        {
            px *= 2;
            py *= 2;
            sx *= 2;
            sy *= 2;
        }
        x += this.shared_data.sys_2d_ofs_x;
        y += this.shared_data.sys_2d_ofs_y;
        int rot = 0;
        int cenx, ceny;
        cenx = ceny = 0;
        rot = (this.gameLibWork.trans_mode & 3);
        // The pivot is only needed when rotating, so it stays at 0,0 for unrotated draws; it is
        // taken from the cut size after doubling.
        if (rot != 0)
        {
            rot *= 90;
            cenx = sx / 2;
            ceny = sy / 2;
        }
        if (this.shared_data.all_img[num] != -1)
        {
            Color setColor = new Color(1f, 1f, 1f, 1f);

            // While chr_draw_scale_half_flg is set, the image is drawn at half scale on both axes,
            // which offsets a doubled cut.
            if (this.chr_draw_scale_half_flg != 0)
            {
                scale = 0.5f;
            }
            drawImage(this.shared_data.all_img[num], x, y, px, py, sx, sy, scale, scale, rot, cenx, ceny, setColor, setColor, setColor, setColor, 0, this.shared_data.sprite_hanten_flg);
        }
    }
    /// <summary>
    /// Keeps the music channel in step with the sound switches: while the music volume
    /// (sys_save[2]) is 0 or sound is off (sys_save[20]) the channel is stopped once, and when
    /// both allow sound again, or the option screen asks for it (_soundFlg), the remembered
    /// bgm_no is started again.
    /// </summary>
    private void snd_on_off_chk(gameSystem.GameLib app)
    {
        if (app.sys_save[2] == 0 || app.sys_save[20] != 0)
        {
            if (this.shared_data.sound_all_stop_flg == 0)
            {
                Slb.SndDrv.se_stop(Slb.AudioTable.CH_BGM);
                this.shared_data.sound_all_stop_flg = 1;
            }
        }
        else if (this.shared_data.sound_all_stop_flg != 0 || this.shared_data._soundFlg != 0)
        {
            this.shared_data.sound_all_stop_flg = 0;
            this.shared_data._soundFlg = 0;
            if (this.shared_data.bgm_no >= 0)
            {
                Slb.SndDrv.bgm_req(this.shared_data.bgm_no);
            }
        }
    }

    /// <summary>
    /// Hands both saved volumes to the sound device: music from sys_save[2], effects from
    /// sys_save[26].
    /// </summary>
    private void snd_vol_chg(gameSystem.GameLib app)
    {
        this.snd_vol_chg_idx(0, app.sys_save[2]);
        this.snd_vol_chg_idx(1, app.sys_save[26]);
    }

    /// <summary>
    /// idx 0 is the music volume and 1 the effects volume, vol a percent clamped to 0..100.
    /// Slb.SndDrv has no volume call, so the level goes straight to its device.
    /// </summary>
    private void snd_vol_chg_idx(int idx, int vol)
    {
        if (vol < 0)
        {
            vol = 0;
        }
        else if (vol > 100)
        {
            vol = 100;
        }
        SoundDevice.set_volume(idx, vol);
    }
#pragma warning restore 169
}
