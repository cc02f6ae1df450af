/*
 * Draws and tracks the mini-map markers, shows the floor-name banner, runs a shop opened during
 * pause, and resolves map tiles (with animation frames) and vehicle button states. It also keeps a
 * stack of menu delegates, draws character portraits with face overlays, checks seed items that
 * would overflow, and resets weapon slots. The methods share state through the GameLib object and
 * shared_data rather than return values, so call order matters. For example, mini_map_obj_pos_set
 * stores a marker that mini_map_pos_draw reads each frame. Likewise, map_floor_num_get and
 * map_floor_num_sp_get fill the floor fields that map_floor_num_draw renders, and ship_btn_ctrl
 * sets the type that select_btn_typ_get turns into the button drawn by select_btn_draw.
 */
using System;
using UnityEngine;

public partial class gameSystem {
	private int	cock_draw_alpha;
	private int	delegate_idx;
	private string[]	eng_map_str							= {};
	private int[][]	home_map_pos_tbl						= {new int[] {-1}};	// placeholder: no home maps
	private int[][][]	map_floor_num_sp_data				= {};
	private int[][]	map_floor_num_sp_tbl					= {};
	private int[][]	map_floor_num_tbl					= {};
	private int	map_name_pos_y;
	private string[][]	map_png_name_tbl						= {new string[] {"map_chip"}};	// placeholder: one chip sheet group
	private int	menu_ret_cancel_flg;
	private int[][]	mini_map_png_data_tbl				= {};
	private short[]	mini_map_png_size_tbl				= {};
	private sbyte[]	file_cash_buff;
	private int[]	file_cash_buff_size					= new int[1];
	private Delegate[][]	menu_func_tbl						= new Delegate[18][];	// menu stack: one slot per screen that add_menu pushes (18), so any nesting fits
	private int[]	stat_bup_start_tbl					= { 704 };	// the first character's portrait starts at the pattern menu_bup_draw gives it (ptn_char)
	private int[,]	stat_hyoujyou_ofs_tbl				= new int[0,0];
	private int[]	stat_hyoujyou_start_tbl				= {};
    /// <summary>
    /// Converts a tile position on map mapNum into a pixel offset on the mini-map image and stores
    /// it as the object marker. For example, if map_size_x is 100, msx is 6000; with mx 50 and an
    /// image width ww of 120, wmx = 50*60*120/6000 = 60, so the marker sits 60 pixels right of the
    /// table's origin sx.
    /// </summary>
    private void mini_map_obj_pos_set(GameLib app, int mapNum, int mx, int my) {
        // The marker is cleared first, so every early return below leaves it inactive.
        app.mini_map_obj_act = 0;
        // A position of 0,0 means there is no object to mark.
        if (mx == 0 && my == 0) return;
        // This is the same flag that get_ride_num returns, so the marker is only placed while that
        // value is nonzero.
        if (app.scr_flg[KEY_DIR_23] == 0) return;
        int i_cnt;
        // Linear scan of a table ended by a -1 row. Each row holds the map number, an index into
        // mini_map_png_size_tbl, and the marker origin x and y on the image.
        for (i_cnt = 0; mini_map_png_data_tbl[i_cnt][0] != -1; i_cnt++) {
            if (mini_map_png_data_tbl[i_cnt][0] == mapNum) break;
        }
        // Maps missing from the table get no marker.
        if (mini_map_png_data_tbl[i_cnt][0] == -1) return;
        int ptn = mini_map_png_data_tbl[i_cnt][1];
        int ww = mini_map_png_size_tbl[ptn];
        int sx = mini_map_png_data_tbl[i_cnt][2];
        int sy = mini_map_png_data_tbl[i_cnt][3];
        int msx = app.map_size_x * 60;
        int msy = app.map_size_y * 60;
        int wmx = mx * 60 * ww / msx;
        int wmy = my * 60 * ww / msy;

        // Stored relative to the image, because mini_map_pos_draw adds the window position later.
        app.mini_map_obj_px = (short)(sx + wmx);
        app.mini_map_obj_py = (short)(sy + wmy);
        app.mini_map_obj_act = 1;
    }

    /// <summary>
    /// Draws the blinking player square and then the object marker. gchr_x and gchr_y are map
    /// pixels scaled to the image, so with gchr_x 3000, mini_map_png_siz 120 and msx 6000, mx is
    /// 60.
    /// </summary>
    private void mini_map_pos_draw(GameLib app, int wx, int wy) {
        int ww, mx, my, msx, msy, lx, ly, rr, fill_tex_no;

        // The current fill texture is saved because it is set to -1 below for a solid fill and
        // must be restored at the end.
        fill_tex_no = shared_data.fill_tex_no;
        msx = app.map_size_x * 60;
        msy = app.map_size_y * 60;

        mx = app.gchr_x[app.v2_scr_chr] * app.mini_map_png_siz;
        mx /= msx;
        my = app.gchr_y[app.v2_scr_chr] * app.mini_map_png_siz;
        my /= msy;
        lx = wx + mx + app.mini_map_png_px;
        ly = wy + my + app.mini_map_png_py;

        // Bit 2 of sysTim flips every 4 ticks, so the square alternates between two colors.
        if (((app.sysTim >> 2) & 1) != 0) {
            shared_data.fill_tex_no = -1;
            __setColor(app, 0x00FF19E7);
        }
        else {
            __setColor(app, 0x00000000);
            shared_data.fill_tex_no = -1;
        }

        // ww is one tile's size on the image. With 60*120/6000 = 1 it is below 8, so rr = (8-1)/2
        // = 3 shifts the square up and left by 3, and it is drawn 8 by 8, roughly centered on the
        // tile.
        ww = (60 * app.mini_map_png_siz) / msx;
        if (ww < 8) {
            rr = (8 - ww) / 2;
            lx -= rr;
            ly -= rr;
            ww = 8;
        }
        _fillRect(lx, ly, ww, ww);

        __setColor(app, 0x00000000);
        shared_data.fill_tex_no = fill_tex_no;

        // The object marker offset already includes the table origin, so only the window position
        // is added here. It reuses ww, so it has the same minimum size as the player square.
        if (app.mini_map_obj_act != 0) {
            lx = wx + app.mini_map_obj_px;
            ly = wy + app.mini_map_obj_py;
            mini_map_obj_pos_draw(app, lx, ly, ww);
        }
    }

    /// <summary>
    /// Draws three nested squares whose colors come from one of four rows of col_tbl. The row steps
    /// every 4 ticks, which makes the rings cycle. With ww 8, mg is 8/3/2 = 1, giving squares of 8,
    /// 6 and 4 pixels, each inset by one more pixel.
    /// </summary>
    private void mini_map_obj_pos_draw(GameLib app, int wx, int wy, int ww) {
        int i_cnt, idx, mg;
        int[,] col_tbl = {
        {0x00FF0000, 0x00FFFFFF, 0x00FF8181 },
        {0x00FF8181, 0x00FF8181, 0x00FFFFFF },
        {0x00FFFFFF, 0x00FF0000, 0x00FF8181 },
        {0x00FF8181, 0x00FF8181, 0x00FF0000 }
    };
        idx = (app.sysTim >> 2) % 4;

        // The inset is about a sixth of the size, but never less than one pixel, so small markers
        // still show three rings.
        mg = ww / 3 / 2; if (mg <= 0) mg = 1;

        __setColor(app, col_tbl[idx, 0]);
        _fillRect(wx, wy, ww, ww);

        for (i_cnt = 0; i_cnt < 2; i_cnt++) {
            wx += mg;
            wy += mg;
            ww -= mg * 2;

            // Keeps the innermost squares at least one pixel wide when a large inset would shrink
            // them to nothing.
            if (ww <= 0) ww = 1;

            __setColor(app, col_tbl[idx, i_cnt + 1]);
            _fillRect(wx, wy, ww, ww);
        }
    }

    /// <summary>
    /// Draws a frame around a rectangle as rings that grow outward. Each data row gives a ring
    /// thickness and a color, and a -1 row ends the list.
    /// </summary>
    private void mini_map_waku_draw(GameLib app, int x, int y, int w, int h) {
        int i_loop;
        int[][] data =	{
	new int[] {2,	0x808080},
	new int[] {2,	0x00FFFFFF},
	new int[] {-1}
		};
        // Each pass widens the rectangle by mg on every side, so the second ring lies outside the
        // first. Its four strips (top, left, bottom, right) are each mg thick.
        for (i_loop = 0; data[i_loop][0] != -1; i_loop++) {
            int mg = data[i_loop][0];
            x -= mg;
            y -= mg;
            w += mg * 2;
            h += mg * 2;
            __setColor(app, data[i_loop][1]);
            _fillRect(x, y, w, mg);
            _fillRect(x, y, mg, h);
            _fillRect(x, y + h - mg, w, mg);
            _fillRect(x + w - mg, y, mg, h);
        }
    }

    /// <summary>
    /// Resetting through the request path sets mode 0 and clears the kill flag.
    /// </summary>
    private void scr_go_pause_init(GameLib app) {
        scr_go_pause_req(app, 0);
    }
    /// <summary>
    /// Mode 2 only raises the kill flag and keeps the current mode, so the running handler can
    /// clean up on its next call. Any other mode replaces the mode and clears the kill flag.
    /// </summary>
    private void scr_go_pause_req(GameLib app, int mode) {
        if (mode == 2) {
            app.scr_go_pause_kill = 1;
        }
        else {
            app.scr_go_pause_mode = (short)mode;
            app.scr_go_pause_kill = 0;
        }
    }
    /// <summary>
    /// Called every frame. Only mode 1 (the shop) has a handler; other modes do nothing.
    /// </summary>
    private void scr_go_pause_ctrl(GameLib app) {
        short mode = app.scr_go_pause_mode;
        switch (mode) {
            case 1: scr_go_pause_shop_exec(app); break;
        }
    }
    private void scr_go_pause_shop_exec(GameLib app) {
        // A kill request clears the shop selection in scr_hensu[303], returns to mode 0 and clears
        // both key-change flags.
        if (app.scr_go_pause_kill != 0) {
            app.scr_hensu[303] = 0;
            scr_go_pause_init(app);
            app.chg_key_flg = app.chg_key_flgw = 0;
        }
        else {
            // Runs the shop each frame with the selection in scr_hensu[303]. Once that value reads
            // 0 after the call, the pause mode drops back to 0.
            app.sftKeyChg = 3;
            select_shop_item(app, app.scr_hensu[303]);
            if (app.scr_hensu[303] == 0) {
                scr_go_pause_init(app);
            }
        }
    }
    /// <summary>
    /// The low 2 bits of mapNum pick a column (0 to 3) for the floor number, and bits 2 to 7 pick
    /// the row. Column 9 of the row holds the name index. For example, mapNum 13 gives column 1 of
    /// row 3.
    /// </summary>
    private void map_floor_num_get(GameLib app, int mapNum) {
        int i_cnt, mg, hen;

        mg = mapNum & 3;
        hen = (mapNum >> 2) & 63;

        app.map_floor_num_flo = map_floor_num_tbl[hen][mg];
        app.map_floor_num_nam = map_floor_num_tbl[hen][9];
        // Type and index default to 0, so a map that is not in the special table keeps the plain
        // floor values.
        app.map_floor_num_typ = 0;
        app.map_floor_num_idx = 0;

        // The special table is ended by -1, and each row holds a map number, a type and an index
        // into map_floor_num_sp_data. The first match wins.
        for (i_cnt = 0; map_floor_num_sp_tbl[i_cnt][0] != -1; i_cnt++) {
            if (map_floor_num_sp_tbl[i_cnt][0] == mapNum) {
                app.map_floor_num_typ = map_floor_num_sp_tbl[i_cnt][1];
                app.map_floor_num_idx = map_floor_num_sp_tbl[i_cnt][2];
                break;
            }
        }
    }
    /// <summary>
    /// Overrides the floor number and name with an entry chosen at run time. Type 1 picks the entry
    /// by scr_stop_idx, and type 2 picks it by the player's height value for the direction given by
    /// the low 2 bits of gchr_muki.
    /// </summary>
    private void map_floor_num_sp_get(GameLib app) {
        int typ = app.map_floor_num_typ;
        int idx = app.map_floor_num_idx;
        int sp = -1;
        int w = 0;

        // Counts entries up to the 99 sentinel. With type 0, w stays 0, so the range check below
        // rejects every choice.
        if (typ != 0 && idx >= 0) {
            /* 個数カウント */
            for (w = 0; map_floor_num_sp_data[idx][w][0] != 99; w++) { }
        }

        switch (typ) {
            case 1:                         /* request */
                sp = app.scr_stop_idx;
                break;
            case 2:                         /* player */
                sp = app.gchr_height[app.plyIdx][app.gchr_muki[app.plyIdx] & 3];
                break;
        }

        // An out-of-range or negative choice leaves the values from map_floor_num_get in place.
        if (sp >= 0 && sp < w) {
            app.map_floor_num_flo = map_floor_num_sp_data[idx][sp][0];
            app.map_floor_num_nam = map_floor_num_sp_data[idx][sp][1];
        }
    }

    /// <summary>
    /// Draws the floor banner centered at the top of the screen. It is skipped when the floor is 0,
    /// when scr_msg_wait is 3, while the screen is locked, or while scr_flg[KEY_DIR_1] is set.
    /// </summary>
    private void map_floor_num_draw(GameLib app) {
        /* 表示チェック */
        int flg = 1;
        if (app.map_floor_num_flo == 0 ||
            app.scr_msg_wait == 3 ||
            Scr_lock_chk(app) || app.scr_flg[KEY_DIR_1] != 0) {
            flg = 0;
        }

        if (flg > 0) {
            string buff;
            int num = app.map_floor_num_flo;
            int nam = app.map_floor_num_nam;
            if (japan)
                buff = map_str[nam];
            else
                buff = eng_map_str[nam];
            /* 階数セット */
            if (num > 0) {
                // Positive floors read as "name : 3F". Negative floors are made positive and shown
                // as basements, so -2 gives "name : B2F".
                buff = buff + " : " + num + "F";
            }
            else {
                num *= -1;
                buff = buff + " : B" + num + "F";
            }

            // The 2D offset is zeroed so the banner is placed in screen coordinates.
            shared_data.sys_2d_ofs_x = 0;
            shared_data.sys_2d_ofs_y = 0;

            int ww, hh, xx, yy;
            int px, py, pw, ph, mg;
            // The box width is the text width plus padding, and xx centers the box horizontally.
            ww = get_str_width(buff) + KEY_DIR_18;
            hh = KEY_DIR_26;
            xx = (screen_width - ww) / 2;
            yy = cock_draw_alpha - 100;
            // Records the bottom edge of the banner in map_name_pos_y.
            map_name_pos_y = yy + hh;
            // The fill colors are written as unsigned hex and cast unchecked, because values with
            // the top bit set do not fit in an int.
            fillRectRGB(xx, yy, ww, hh, unchecked((int)0x80202020), unchecked((int)0xFFFFFFFF), 1);
            // Two end caps come from font texture 2. The left one uses the strip at row 0 and the
            // right one uses the strip directly below it, and each is centered on its edge by
            // subtracting half its width.
            px = 0; py = 0; pw = 160; ph = KEY_DIR_ANA_ALL;
            SprReqSub(shared_data.sys_tex_font[2], xx - (pw / 2), yy, px / 1, py / 1, pw / 1, ph / 1, 0, 0, 100, 100, 0, -1, 0, 100, 100);
            py = ph;
            SprReqSub(shared_data.sys_tex_font[2], xx + ww - (pw / 2), yy, px / 1, py / 1, pw / 1, ph / 1, 0, 0, 100, 100, 0, -1, 0, 100, 100);
            __setColor(app, 0x00FFFFFF);
            // The x passed is the horizontal center of the box.
            drawString_sub(app, buff, xx + (ww / 2), yy + 4, 1);
        }
    }

    /// <summary>
    /// Records mapNum in scr_hensu[3707] as the home map, but only when scr_flg[1710] is clear and
    /// the map appears in home_map_pos_tbl.
    /// </summary>
    private void home_map_set(GameLib app, int mapNum) {
        /* 封印チェック */
        if (app.scr_flg[1710] != 0) return;

        /* 不正チェック */
        if (home_map_idx_get(app, mapNum) == -1) return;

        /* 全MAP共通 */
        app.scr_hensu[3707] = (short)mapNum;
    }

    /// <summary>
    /// Returns the row index of mapNum in home_map_pos_tbl (a table ended by -1), or -1 when the
    /// map is absent.
    /// </summary>
    private int home_map_idx_get(GameLib app, int mapNum) {
        int i_cnt;
        int ret;
        ret = -1;
        for (i_cnt = 0; home_map_pos_tbl[i_cnt][0] != -1; i_cnt++) {
            int tmp = home_map_pos_tbl[i_cnt][0];
            if (tmp == mapNum) {
                ret = i_cnt;
                break;
            }
        }
        return ret;
    }

    /// <summary>
    /// Allocates the inner rows of the jagged work arrays. It must run before any code indexes
    /// them, because until then the rows are null. gchr_height gets 4 entries per character, one
    /// for each facing direction (see gchr_muki &amp; 3). The map arrays are square and indexed
    /// [x][y].
    /// </summary>
    private void gctrl_mem_init(GameLib app) {
        int i_c;
        for (i_c = 0; i_c < 180; i_c++) {
            app.gchr_height[i_c] = new sbyte[4];
        }
        for (i_c = 0; i_c < KEY_DIR_SC_UP; i_c++) {
            app.ply_pos_buf[i_c] = new short[2];
        }
        for (i_c = 0; i_c < SYS_KEY_BUTTON_ON; i_c++) {
            app.map_data[i_c] = new int[SYS_KEY_BUTTON_ON];
            app.map_data_put[i_c] = new int[SYS_KEY_BUTTON_ON];
            app.map_atr_cnt[i_c] = new sbyte[SYS_KEY_BUTTON_ON];
            app.map_dat_height[i_c] = new sbyte[SYS_KEY_BUTTON_ON];
        }
        for (i_c = 0; i_c < 8; i_c++) {
            spc_key_buff[i_c] = new long[6];
        }
        for (i_c = 0; i_c < 2; i_c++) {
            app.hako_nose_chr[i_c] = new sbyte[9];
        }
        // Battle damage queue: columns 0-7 of req_dam_tbl; six digits (value, frame, delay) a slot.
        for (i_c = 0; i_c < 4000; i_c++) {
            app.req_dam_tbl[i_c] = new short[8];
            app.btl_dam_moji[i_c] = new sbyte[6][];
            for (int d = 0; d < 6; d++) {
                app.btl_dam_moji[i_c][d] = new sbyte[3];
            }
        }
        // Route points: 20 a slot as in wk_move_*; one flag, variable and command group a point (the
        // loops run to 1). A command row is 6: gctrl_gchr_think reads [1]-[5]; the m code stores 2.
        for (i_c = 0; i_c < 16; i_c++) {
            app.move_efe_para[i_c] = new sbyte[20][];
            app.move_snd_para[i_c] = new sbyte[20][];
            app.move_fset_para[i_c] = new short[20][][];
            app.move_hset_para[i_c] = new short[20][][];
            app.move_cmd_para[i_c] = new short[20][][];
            for (int p = 0; p < 20; p++) {
                app.move_efe_para[i_c][p] = new sbyte[7];
                app.move_snd_para[i_c][p] = new sbyte[2];
                app.move_fset_para[i_c][p] = new short[][] { new short[2] };
                app.move_hset_para[i_c][p] = new short[][] { new short[2] };
                app.move_cmd_para[i_c][p] = new short[][] { new short[6] };
            }
        }
        for (i_c = 0; i_c < 20; i_c++) {
            app.wk_move_fset_para[i_c] = new short[][] { new short[2] };
            app.wk_move_hset_para[i_c] = new short[][] { new short[2] };
            app.wk_move_cmd_para[i_c] = new short[][] { new short[2] };
        }
    }
    /// <summary>
    /// Reads up to 524288 bytes into the shared any_buff and keeps a reference to that array, not a
    /// copy. Later writes to any_buff therefore change the cached data. It returns slot 0 on
    /// success, or -1 when the read returned 0 or less.
    /// </summary>
    private int file_cash_set(string fname) {
        sbyte[] buf = Glb.Wk.game_system.gameLibWork.any_buff;
        int sz = this.file_read(fname, buf, 0, 524288);

        int ret = -1;
        if (sz > 0) {
            int wk = 0;
            file_cash_buff = buf;
            file_cash_buff_size[wk] = sz;
            ret = wk;
        }
        return ret;
    }
    /// <summary>
    /// Returns the single cached buffer, whatever index is passed.
    /// </summary>
    private sbyte[] file_cash_buff_get(int fidx) {
        sbyte[] ret = file_cash_buff;

        return ret;
    }
    private int file_cash_size_get(int fidx) {
        return file_cash_buff_size[fidx];
    }
    /// <summary>
    /// Returns the tile value at pixel position x,y for a layer, with animation applied. Positions
    /// outside the visible tile range scr_min..scr_max (exclusive upper bound) return 0.
    /// </summary>
    private int map_ptn_no_get(GameLib app, int x, int y, int layer) {
        int i_cnt;
        int ani_ptn = 9999;

        int px = app.scr_min_x / 60;
        int px2 = app.scr_max_x / 60;
        int py = app.scr_min_y / 60;
        int py2 = app.scr_max_y / 60;

        int map_png_idx = gctrl_map_png_idx_get(app);
        // Animation is turned on only when the current map belongs to a group whose table for this
        // layer does not begin with -1.
        if (map_png_idx >= 0 && map_png_idx < map_ani_ofs_tbl.Length && map_ani_ofs_tbl[map_png_idx][layer][0][0] != -1) {
            ani_ptn = map_png_idx;
        }

        /* position */
        int wk_x = x / 60;
        int wk_y = y / 60;

        /* data-get */
        int ret;
        if (wk_y < py || wk_y >= py2 || wk_x < px || wk_x >= px2) {
            ret = 0;
        }
        else {
            if (layer == 0) {
                // Layer 0 uses the low 16 bits of the placed map data. Other layers use the low 8
                // bits of map_ex_data, but -1 (no tile) is kept as it is.
                ret = app.map_data_put[wk_x][wk_y];
                ret &= 0xFFFF;
            }
            else {
                ret = app.map_ex_data[wk_x][wk_y];
                if (ret != -1) ret &= 0xFF;
            }
        }

        /* 動き用 変換 */
        if (ani_ptn != 9999) {
            // Each animation row is laid out as tile, speed, then the replacement frames, so loop
            // counts the base tile plus those frames. For example, with row {5, 10, 6, 7}, loop is
            // 3, and (sysTim/10) % 3 gives 0 to keep 5, 1 for 6 and 2 for 7.
            for (i_cnt = 0; i_cnt < map_ani_ofs_tbl[ani_ptn][layer].Length; i_cnt++) {
                int loop = map_ani_ofs_tbl[ani_ptn][layer][i_cnt].Length - 2 + 1;
                int wk = map_ani_ofs_tbl[ani_ptn][layer][i_cnt][0];
                int sp = map_ani_ofs_tbl[ani_ptn][layer][i_cnt][1];

                if (wk == ret) {
                    map_png_idx = (app.sysTim / sp) % loop;
                    // Frame 0 keeps the original tile and keeps scanning. Any other frame replaces
                    // the tile and stops at the first matching row.
                    if (map_png_idx != 0) {
                        ret = map_ani_ofs_tbl[ani_ptn][layer][i_cnt][2 + map_png_idx - 1];
                        break;
                    }
                }
            }
        }

        return ret;
    }

    /// <summary>
    /// Finds which group of map_png_name_tbl holds the image name of the current map
    /// (scr_hensu[299]) and returns the group index, or -1. Setting x to the length ends the outer
    /// loop after the inner break.
    /// </summary>
    private int gctrl_map_png_idx_get(GameLib app) {
        int x, y, ret;
        ret = -1;
        for (x = 0; x < map_png_name_tbl.Length; x++) {
            for (y = 0; y < map_png_name_tbl[x].Length; y++) {
                if (map_atr_file_table[app.scr_hensu[299]][1] == map_png_name_tbl[x][y]) {
                    ret = x;
                    x = map_png_name_tbl.Length;
                    break;
                }
            }
        }
        return ret;
    }

    private void ship_btn_ctrl_init(GameLib app) {
        app.ship_btn_ctrl_typ = 0;
    }

    /// <summary>
    /// Sets ship_btn_ctrl_typ for the current vehicle. On any map other than 0 it is always
    /// cleared.
    /// </summary>
    private void ship_btn_ctrl(GameLib app, int tid) {
        if (app.scr_hensu[299] > 0) {
            if (app.ship_btn_ctrl_typ != 0) app.ship_btn_ctrl_typ = 0;
            return;
        }

        // The low 8 bits select the vehicle. On foot (0), tid 2 gives type 2, and tid 1 or 3 gives
        // type 3. Vehicles 1, 2 and 5 get type 1 only when their own disembark check passes. Other
        // values leave type 0.
        int idx = app.scr_flg[KEY_DIR_23] & 255;
        app.ship_btn_ctrl_typ = 0;
        switch (idx) {
            case 0:
                if (tid == 2) {
                    app.ship_btn_ctrl_typ = 2;
                }
                else if (tid == 1) {
                    app.ship_btn_ctrl_typ = 3;
                }
                else if (tid == 3) {
                    app.ship_btn_ctrl_typ = 3;
                }
                break;
            case 1:
                if (ship_oriru_chk(app) != 0) {
                    app.ship_btn_ctrl_typ = 1;
                }
                break;
            case 2:
                if (airship_oriru_chk(app, 2) != 0) {
                    app.ship_btn_ctrl_typ = 1;
                }
                break;
            case 5:
                if (rikka_oriru_chk(app, 2) != 0) {
                    app.ship_btn_ctrl_typ = 1;
                }
                break;
        }
    }

    /// <summary>
    /// Chooses the select-button icon. The base result is 1 when the sys_save conditions hold. A
    /// vehicle whose disembark type is 1 overrides it (vehicle 2 gives 5, vehicles 1 and 5 give 7),
    /// and on foot types 2 and 3 give 2 and 6.
    /// </summary>
    private int select_btn_typ_get(GameLib app) {
        int ret = 0;
        if (app.sys_save[KEY_DIR_14] > 1 && app.sys_save[KEY_DIR_17] == 0) {
            ret = 1;
        }

        int idx = app.scr_flg[KEY_DIR_23] & 255;
        switch (idx) {
            case 2:
                if (app.ship_btn_ctrl_typ == 1) ret = 5;
                break;
            case 1:
            case 5:
                if (app.ship_btn_ctrl_typ == 1) ret = 7;
                break;
            default:
                if (app.ship_btn_ctrl_typ == 2) ret = 2;
                else if (app.ship_btn_ctrl_typ == 3) ret = 6;
                break;
        }
        return ret;
    }

    private void select_btn_draw(GameLib app, int btnTyp, int wx, int wy, int alpha) {
        int tex_no;
        int flg = 0;
        // The pressed look is used only while select is held and not_flip_cnt is 0.
        if (app.not_flip_cnt == 0 && (app.joy & _KEY_DIR_SELECT) != 0) flg = 1;

        // Type 1 draws a font texture, either the pressed image at index 1 or the normal image at
        // index 0.
        if (btnTyp == 1) {
            if (flg != 0) {
                tex_no = shared_data.sys_tex_font[1];
            }
            else {
                tex_no = shared_data.sys_tex_font[0];
            }
            SprReqSub(tex_no, wx, wy, -1, -1, -1, -1, 0, 0, 100, 100, 0, -1, 0, alpha, 100);
        }
        else if (btnTyp != 0) {
            // Indexed by button type. Types 2 and 6 map to pattern 285, 5 and 7 map to 287, and -1
            // entries draw nothing. Type 0 draws nothing at all.
            int[] file_no = {
                -1, -1, 285, -1, -1, 287, 285, 287
            };
            tex_no = file_no[btnTyp];
            if (tex_no != -1) {
                draw_ptn_sub2(app, tex_no, wx + 3, wy + 7, 100, 100, 0, alpha, 100, 0, 0, 0, 0, 0, 0);
            }
        }
    }

    /// <summary>
    /// Returns the group number (0 to 11) of the first group whose bound atrWlk is at least hit and
    /// whose count atrWlkCnt is above zero. Groups with a zero count are skipped. It returns -1
    /// when hit is not above atrWlk[KEY_DIR_8] or when no group qualifies.
    /// </summary>
    public int map_hit_grp_chk(GameLib app, int hit) {
        int ret = -1;
        if (hit > app.atrWlk[KEY_DIR_8]) {
            if (hit <= app.atrWlk[8] && app.atrWlkCnt[8] > 0) ret = 0;
            else if (hit <= app.atrWlk[9] && app.atrWlkCnt[9] > 0) ret = 1;
            else if (hit <= app.atrWlk[10] && app.atrWlkCnt[10] > 0) ret = 2;
            else if (hit <= app.atrWlk[11] && app.atrWlkCnt[11] > 0) ret = 3;
            else if (hit <= app.atrWlk[KEY_DIR_SC_UP] && app.atrWlkCnt[KEY_DIR_SC_UP] > 0) ret = 4;
            else if (hit <= app.atrWlk[KEY_DIR_SC_DN] && app.atrWlkCnt[KEY_DIR_SC_DN] > 0) ret = 5;
            else if (hit <= app.atrWlk[14] && app.atrWlkCnt[14] > 0) ret = 6;
            else if (hit <= app.atrWlk[KEY_DIR_1] && app.atrWlkCnt[KEY_DIR_1] > 0) ret = 7;
            else if (hit <= app.atrWlk[KEY_DIR_2] && app.atrWlkCnt[KEY_DIR_2] > 0) ret = 8;
            else if (hit <= app.atrWlk[KEY_DIR_3] && app.atrWlkCnt[KEY_DIR_3] > 0) ret = 9;
            else if (hit <= app.atrWlk[KEY_DIR_4] && app.atrWlkCnt[KEY_DIR_4] > 0) ret = 10;
            else if (hit <= app.atrWlk[KEY_DIR_5] && app.atrWlkCnt[KEY_DIR_5] > 0) ret = 11;
        }
        return ret;
    }

    public int map_num_get(GameLib app) {
        return app.scr_hensu[299];
    }

    public int get_ride_num(GameLib app) {
        return app.scr_flg[KEY_DIR_23];
    }

    /// <summary>
    /// Shifts the stored next-step markers when the view moves by a whole screen. Bit 1 (or else
    /// bit 4) shifts horizontally, and bit 2 (or else bit 8) shifts vertically. For example, with
    /// flg 1, norisiro 3 and scr_max_x 1200, every x gets -6 + 1200 = 1194 added. Fields holding -1
    /// are unset and are not shifted.
    /// </summary>
    public void route_search_loop(GameLib app, int flg, int norisiro) {
        // Nothing is done while sys_save[KEY_DIR_14] is exactly 1.
        if (app.sys_save[KEY_DIR_14] == 1) return;
        int wxa, wya;
        wxa = wya = 0;
        int wxo, wyo;
        wxo = wyo = 0;
        norisiro *= 2;
        if ((flg & 1) != 0) {
            wxo = -norisiro;
            wxa = app.scr_max_x;
        }
        else if ((flg & 4) != 0) {
            wxo = norisiro;
            wxa = -app.scr_max_x;
        }
        if ((flg & 2) != 0) {
            wyo = -norisiro;
            wya = app.scr_max_y;
        }
        else if ((flg & 8) != 0) {
            wyo = norisiro;
            wya = -app.scr_max_y;
        }
        if (app.ply_next_pos_x != -1) {
            app.ply_next_pos_x += (short)(wxo + wxa);
            app.ply_next_pos_y += (short)(wyo + wya);
            app.ply_next_pos_start_x += (short)(wxo + wxa);
            app.ply_next_pos_start_y += (short)(wyo + wya);
            if (app.ply_next_pos_disp_x != -1) {
                app.ply_next_pos_disp_x += (short)(wxo + wxa);
                app.ply_next_pos_disp_y += (short)(wyo + wya);
            }
            if (app.ply_next_pos_old_x != -1) {
                app.ply_next_pos_old_x += (short)(wxo + wxa);
                app.ply_next_pos_old_y += (short)(wyo + wya);
            }
            if (app.ply_next_hosei_x != -1) {
                app.ply_next_hosei_x += (short)(wxo + wxa);
                app.ply_next_hosei_y += (short)(wyo + wya);
            }
            int dx, dy;
            Pnt.Point2D next = new Pnt.Point2D(0, 0);
            next = GSYS.next_map_posi_get(app.gchr_x[app.plyIdx], app.gchr_y[app.plyIdx], app.ply_next_pos_disp_x, app.ply_next_pos_disp_y, app.ply_next_talk_id);
            // A negative x from next_map_posi_get means the route changed. The point is negated
            // back to positive and passed to ply_next_pos_set with mode -2, and the display point
            // is cleared.
            if (next.x < 0) {
                next.x *= -1;
                next.y *= -1;
                app.ply_next_pos_x = -1;
                app.ply_next_pos_y = -1;
                this.ply_next_pos_set(app, next.x, next.y, -2);
                app.ply_next_pos_disp_x = -1;
                app.ply_next_pos_disp_y = -1;
            }
            else {
                // Otherwise the next point is recomputed from the player's current position.
                next = GSYS.next_map_posi_ctrl(app.gchr_x[app.plyIdx], app.gchr_y[app.plyIdx]);
                dx = next.x;
                dy = next.y;
                app.ply_next_pos_x = (short)dx;
                app.ply_next_pos_y = (short)dy;
            }
        }
    }
    /// <summary>
    /// Gives each stack entry three delegate slots (control, draw, return) and empties the stack.
    /// It must run before menu_work_init, which only clears the slots.
    /// </summary>
    private void menu_init() {
        for (int i = 0; i < menu_func_tbl.Length; i++) {
            menu_func_tbl[i] = new Delegate[3];
        }
        this.delegate_idx = 0;
        this.menu_ret_snd_cancel_flg = 0;
        this.menu_ret_cancel_flg = 0;
        this.menu_ret_req_flg = 0;
    }
    private void menu_work_init() {
        for (int i = 0; i < menu_func_tbl.Length; i++) {
            menu_func_tbl[i][0] = null;
            menu_func_tbl[i][1] = null;
            menu_func_tbl[i][2] = null;
        }

        this.delegate_idx = 0;
        this.menu_ret_snd_cancel_flg = 0;
        this.menu_ret_cancel_flg = 0;
        this.menu_ret_req_flg = 0;
    }

    /* ----------------------------------------------------------------
	func	: add-menu
	brief	: メニューをadd
	date	: 2014.12.01 一本化作業
	------------------------------------------------------------------ */
    private void add_menu(Delegate func_ctrl, Delegate func_draw, Delegate func_ret) {
        // Pushes only when there is room and the top slot is empty. Otherwise the call is ignored,
        // with no error.
        if (this.delegate_idx < menu_func_tbl.Length && menu_func_tbl[this.delegate_idx][0] == null) {
            menu_func_tbl[this.delegate_idx][0] = func_ctrl;
            menu_func_tbl[this.delegate_idx][1] = func_draw;
            menu_func_tbl[this.delegate_idx][2] = func_ret;
            this.delegate_idx++;
        }
    }

    /* ----------------------------------------------------------------
	func	: kill-menu
	brief	: メニューをkill
	date	: 2014.12.01 一本化作業
	------------------------------------------------------------------ */
    private void kill_menu() {
        // Pops the top entry and clears its delegates. It does nothing when the stack is empty.
        if (this.delegate_idx > 0) {
            menu_func_tbl[this.delegate_idx - 1][0] = null;
            menu_func_tbl[this.delegate_idx - 1][1] = null;
            menu_func_tbl[this.delegate_idx - 1][2] = null;
            this.delegate_idx--;
        }
    }

    /* ----------------------------------------------------------------
	func	: menu-exec
	brief	: メニューの送処を実行
	date	: 2014.12.01 一本化作業
	------------------------------------------------------------------ */
    private void menu_exec(GameLib app, int idx) {
        // Calls delegate idx of the top menu: 0 for control, 1 for draw, 2 for return.
        if (this.delegate_idx > 0) {
            menu_func_tbl[this.delegate_idx - 1][idx](app);
        }
    }

    /* ----------------------------------------------------------------
	func	: kill-menu-all
	brief	: メニューをkill
	date	: 2014.12.01 一本化作業
	------------------------------------------------------------------ */
    private void kill_menu_all() {
        // Pops every entry without running its return callback.
        while (this.delegate_idx > 0)
            this.kill_menu();
    }

    /* ----------------------------------------------------------------
	func	: kill-menu-ret-all
	brief	: メニューをkill-retまで実行
	date	: 2014.12.01 一本化作業
	------------------------------------------------------------------ */
    private void kill_menu_ret_all(GameLib app) {
        // Runs the return callback of the top menu repeatedly. Only that callback can shrink the
        // stack, so each return callback must remove its own entry for this loop to advance.
        while (this.delegate_idx > 0) {
            menu_func_tbl[this.delegate_idx - 1][2](app);
        }
        // After all menus close, bit 0x10 of mnuFlg is cleared, the map is marked for redraw and
        // both soft-key modes are reset.
        app.mnuFlg &= ~0x10;
        app.map_rewrite_flg = 1;
        app.sftKeyChg = 0;
        app.sftKeyChg2 = 0;
    }

    /* ----------------------------------------------------------------
	func	: para-num-draw
	brief	: パラ数値を描画
	date	: 2015.02.19 
	------------------------------------------------------------------ */
    private void para_num_draw(GameLib app, int num, int num2, int x, int y, int size) {
        // Draws the size of the change between num and num2. flg is 1 when num is lower and 2 when
        // num is higher. For example, 5 against 8 draws 3 with flg 1. When they are equal, num
        // itself is drawn with flg 0.
        int flg = 0;
        if (num - num2 < 0) {
            flg = 1;
            num = num2 - num;
        }
        else if (num - num2 > 0) {
            flg = 2;
            num = num - num2;
        }
        draw_kazu_img(app, num, 1/*keta*/, x, y, flg, size);
    }
    private void para_num_str_draw(GameLib app, int num, int num2, int x, int y, int size, int mode, int ofx) {
        // Works out the drawn value the same way as para_num_draw, for example 10 against 4 gives
        // 6.
        int nCol = 0x00FFFFFF;
        if (num - num2 < 0) {
            nCol = 0x00FF432E;
            num = num2 - num;
        }
        else if (num - num2 > 0) {
            nCol = 0x000000FF;
            num = num - num2;
        }
        draw_kazu_str_sub(app, num, 1/*keta*/, x, y, size, mode, ofx);
    }

    /// <summary>
    /// Draws a character portrait, then up to two face parts. The body pattern is
    /// stat_bup_start_tbl[chr] plus an offset set by mode. Each pattern has four values in all_ptn,
    /// and the first two are subtracted from the draw point to find the origin x2,y2 that the face
    /// offsets are added to. f_hyoujyou and m_hyoujyou are 1-based, and 0 means none.
    /// </summary>
    private void menu_bup_draw_sub2(GameLib app, int x, int y, int chr, int mode, int f_hyoujyou, int m_hyoujyou, int gray_flg, int ofs_w, int sin) {
        int hyoujyou, hyoujyou2, ptn_sp, ptn, x2, y2;
        int col_par, ex, all_idx, chr_ptn, hinkaku;

        hyoujyou = hyoujyou2 = -1;
        col_par = 100;
        hinkaku = 0;

        all_idx = app.all_idx[stat_bup_start_tbl[chr]];
        if (shared_data.all_img[all_idx] == -1) return;

        // gray_flg 1 uses a fixed tint. gray_flg 2 and above use icade_col_par_get, and gray_flg 3
        // scales that value again.
        if (gray_flg == 1) {
            col_par = KEY_DIR_ANA_ALL;
        }
        else if (gray_flg >= 2) {
            col_par = (int)icade_col_par_get();
            if (gray_flg == 3) {
                col_par = col_par * KEY_DIR_ANA_ALL / 100;
            }
        }
        chr_ptn = stat_bup_start_tbl[chr];
        switch (mode) {
            case 6: chr_ptn += KEY_DIR_SC_UP; break;
            case 5: chr_ptn += KEY_DIR_SC_DN; break;
            case 8: chr_ptn += 14; break;
            case 0: chr_ptn += 8; break;
            case 2: chr_ptn += 1; break;
            default: break;
        }
        ptn = chr_ptn * 4;
        x2 = x - (app.all_ptn[ptn] - ofs_w / 2);
        y2 = y - app.all_ptn[ptn + 1];
        draw_ptn_sub2(app, chr_ptn/*ptn_no*/, x, y, 100, 100, 0, 100, col_par, ofs_w / -2, 0, ofs_w, 0, 0, 0);
        if (f_hyoujyou != 0) hyoujyou = f_hyoujyou - 1;
        if (m_hyoujyou != 0) {
            // The second part starts at 8 in mode 0 and at 7 otherwise. For example, m_hyoujyou 2
            // gives part 9 in mode 0.
            if (mode == 0) hyoujyou2 = 8 + (m_hyoujyou - 1);
            else hyoujyou2 = 7 + (m_hyoujyou - 1);
        }
        /* 表情 -------------------- */
        if (chr > 0) {
            // sin -1 reads the value for character chr-1 from scr_hensu, -2 keeps 0, and any other
            // sin is used directly. Character 0 is never changed.
            if (sin == -1) {
                hinkaku = app.scr_hensu[KEY_DIR_25 + chr - 1];
            }
            else if (sin != -2) {
                hinkaku = sin;
            }
            // At 85 or more, a chosen first part moves 4 patterns further on (f_hyoujyou 2 becomes
            // part 5). With no part chosen, part 3 is drawn.
            if (hinkaku >= 85) {/* 激昂 */
                if (hyoujyou >= 0) {
                    hyoujyou += 4;
                }
                else {
                    hyoujyou = 3;
                }
            }
        }
        if (hyoujyou >= 0) {
            ptn_sp = stat_hyoujyou_start_tbl[chr] + hyoujyou;
            draw_ptn_sub2(app, ptn_sp/*ptn_no*/, x2 + stat_hyoujyou_ofs_tbl[chr, 0], y2 + stat_hyoujyou_ofs_tbl[chr, 1], 100, 100, 0, 100, col_par, 0, 0, 0, 0, 0, 0);
        }
        if (hyoujyou2 >= 0) {
            ptn_sp = stat_hyoujyou_start_tbl[chr] + hyoujyou2;
            draw_ptn_sub2(app, ptn_sp/*ptn_no*/, x2 + stat_hyoujyou_ofs_tbl[chr, 2], y2 + stat_hyoujyou_ofs_tbl[chr, 3], 100, 100, 0, 100, col_par, 0, 0, 0, 0, 0, 0);
        }
        /* ------------------------- */
    }

    /// <summary>
    /// Works like menu_bup_draw_sub2, but one 1-based hyoujyou drives both face parts. Modes 3 and
    /// 1 add further body offsets. For example, hyoujyou 2 in mode 0 draws parts 1 and 9.
    /// </summary>
    private void menu_bup_draw_sub(GameLib app, int x, int y, int chr, int mode, int hyoujyou, int gray_flg, int ofs_w, int sin) {
        int hyoujyou1, hyoujyou2, ptn_sp, ptn, x2, y2;
        int col_par, ex, all_idx, chr_ptn, hinkaku;

        hyoujyou1 = hyoujyou2 = -1;
        col_par = 100;
        hinkaku = 0;

        all_idx = app.all_idx[stat_bup_start_tbl[chr]];
        if (shared_data.all_img[all_idx] == -1) return;

        if (gray_flg == 1) {
            col_par = KEY_DIR_ANA_ALL;
        }
        else if (gray_flg >= 2) {
            col_par = (int)icade_col_par_get();
            if (gray_flg == 3) {
                col_par = col_par * KEY_DIR_ANA_ALL / 100;
            }
        }
        chr_ptn = stat_bup_start_tbl[chr];
        switch (mode) {
            case 6: chr_ptn += KEY_DIR_SC_UP; break;
            case 5: chr_ptn += KEY_DIR_SC_DN; break;
            case 8: chr_ptn += 14; break;
            case 0: chr_ptn += 8; break;
            case 2: chr_ptn += 1; break;
            /* 表情 */
            case 3: chr_ptn += KEY_DIR_5; break;
            case 1: chr_ptn += KEY_DIR_6; break;
            default: break;
        }
        ptn = chr_ptn * 4;
        x2 = x - (app.all_ptn[ptn] - ofs_w / 2);
        y2 = y - app.all_ptn[ptn + 1];
        draw_ptn_sub2(app, chr_ptn/*ptn_no*/, x, y, 100, 100, 0, 100, col_par, ofs_w / -2, 0, ofs_w, 0, 0, 0);
        if (hyoujyou != 0) {
            hyoujyou1 = hyoujyou - 1;
            if (mode == 0) hyoujyou2 = 8 + (hyoujyou - 1);
            else hyoujyou2 = 7 + (hyoujyou - 1);
        }
        /* 表情 -------------------- */
        if (chr > 0) {
            if (sin == -1) {
                hinkaku = app.scr_hensu[KEY_DIR_25 + chr - 1];
            }
            else if (sin != -2) {
                hinkaku = sin;
            }
            if (hinkaku >= 85) { /* 激昂 */
                if (hyoujyou1 >= 0) {
                    hyoujyou1 += 4;
                }
                else {
                    hyoujyou1 = 3;
                }
            }
        }
        if (hyoujyou1 >= 0) {
            ptn_sp = stat_hyoujyou_start_tbl[chr] + hyoujyou1;
            draw_ptn_sub2(app, ptn_sp/*ptn_no*/, x2 + stat_hyoujyou_ofs_tbl[chr, 0], y2 + stat_hyoujyou_ofs_tbl[chr, 1], 100, 100, 0, 100, col_par, 0, 0, 0, 0, 0, 0);
        }
        if (hyoujyou2 >= 0) {
            ptn_sp = stat_hyoujyou_start_tbl[chr] + hyoujyou2;
            draw_ptn_sub2(app, ptn_sp/*ptn_no*/, x2 + stat_hyoujyou_ofs_tbl[chr, 2], y2 + stat_hyoujyou_ofs_tbl[chr, 3], 100, 100, 0, 100, col_par, 0, 0, 0, 0, 0, 0);
        }
        /* ------------------------- */
    }

    /// <summary>
    /// Draws a portrait for chr 0 to 4 using a body pattern at start + KEY_DIR_ANA_ALL4. The draw
    /// point is then moved by the difference between the body's anchor and the start pattern's
    /// anchor, so the face offsets in face_pos_tbl line up.
    /// </summary>
    private void menu_bup_draw(GameLib app, int x, int y, int chr, int hyoujyou, int tere, int alpha) {
        int[] ptn_char = { 704, 758, 812, 866, 920 };
        int[,] ptn_hyoujyou = { {0,0}, {1,1}, {2,2}, {3,3}, {1,1} };

        int start, ptn, tere_ptn, hyoujyou1, hyoujyou2, all_idx;
        tere_ptn = hyoujyou1 = hyoujyou2 = -1;
        start = ptn_char[chr];


        all_idx = app.all_idx[start];
        if (shared_data.all_img[all_idx] == -1) return;

        draw_ptn_sub2(app, start + KEY_DIR_ANA_ALL4, x, y, 100, 100, 0, alpha, 100, 0, 0, 0, 0, 0, 0);

        ptn = (start + KEY_DIR_ANA_ALL4) * 4;
        int bx = app.all_ptn[ptn];
        int by = app.all_ptn[ptn + 1];
        ptn = ptn_char[chr] * 4;
        x -= bx - app.all_ptn[ptn];
        y -= by - app.all_ptn[ptn + 1];

        // With tere set, the first part comes from the block at KEY_DIR_22, which is also used
        // when column 0 is 0. Without tere, a column 0 value of 0 draws no first part.
        if (tere != 0) {
            tere_ptn = start + face_ptn_ofs_tbl[KEY_DIR_22 + ptn_hyoujyou[hyoujyou, 0]];
        }
        else if (ptn_hyoujyou[hyoujyou, 0] > 0) {
            tere_ptn = start + face_ptn_ofs_tbl[0 + (ptn_hyoujyou[hyoujyou, 0] - 1)];
        }
        // For example, hyoujyou 2 has column 1 equal to 2, which selects
        // face_ptn_ofs_tbl[KEY_DIR_4 + 1].
        if (ptn_hyoujyou[hyoujyou, 1] > 0) {
            hyoujyou1 = start + face_ptn_ofs_tbl[KEY_DIR_4 + (ptn_hyoujyou[hyoujyou, 1] - 1)];
        }
        if (tere_ptn >= 0) {
            int hx = x + face_pos_tbl[chr][0];
            int hy = y + face_pos_tbl[chr][1];
            draw_ptn_sub2(app, tere_ptn/*ptn_no*/, hx, hy, 100, 100, 0, 100, 100, 0, 0, 0, 0, 0, 0);
        }
        if (hyoujyou1 >= 0) {
            int hx = x + face_pos_tbl[chr][2];
            int hy = y + face_pos_tbl[chr][3];
            draw_ptn_sub2(app, hyoujyou1/*ptn_no*/, hx, hy, 100, 100, 0, 100, 100, 0, 0, 0, 0, 0, 0);
        }
    }
    /// <summary>
    /// Reports whether rolling play_num times could push any seed item past 99. The result is 0
    /// when none would overflow. Otherwise it holds the first overflowing item id, with the number
    /// of overflowing items shifted left by KEY_DIR_2 and combined in.
    /// </summary>
    private int get_have_seed_max(GameLib app, int mode, int play_num) {
        int i_cnt, i_cnt2, i_cnt3, i_cnt4;
        int ret = 0;
        int i_num, i_num2;
        int[,] max_work = new int[KEY_DIR_ANA_ALL, 2];
        for (i_cnt = 0; i_cnt < max_work.GetLength(0); i_cnt++) {
            max_work[i_cnt, 0] = -1;
            max_work[i_cnt, 1] = 0;
        }
        // Only entries whose gatya_rare_tbl[3] value is positive can hold seeds. Their data is
        // read as item/count pairs.
        for (i_cnt = 0; i_cnt < gatya_seed_item_tbl[mode].Length; i_cnt++) {
            if (gatya_rare_tbl[3][mode][i_cnt] > 0) {	/* シードが入る場所は、４固定に設定されている */
                for (i_cnt2 = 0; i_cnt2 < gatya_seed_item_tbl[mode][i_cnt].Length; i_cnt2++) {
                    for (i_cnt3 = 0; i_cnt3 < gatya_seed_item_tbl[mode][i_cnt][i_cnt2].Length; i_cnt3 += 2) {
                        for (i_cnt4 = 0; i_cnt4 < max_work.GetLength(0); i_cnt4++) {
                            // Each pair goes into the first slot that holds the same item with a
                            // lower count, or else into the first empty (-1) slot, so a slot keeps
                            // the highest count seen for it. A slot that already holds the item with
                            // an equal or higher count ends the search.
                            if (max_work[i_cnt4, 0] == gatya_seed_item_tbl[mode][i_cnt][i_cnt2][i_cnt3]
                            && max_work[i_cnt4, 1] >= gatya_seed_item_tbl[mode][i_cnt][i_cnt2][i_cnt3 + 1]) break;
                            if (max_work[i_cnt4, 0] == gatya_seed_item_tbl[mode][i_cnt][i_cnt2][i_cnt3]
                            && max_work[i_cnt4, 1] < gatya_seed_item_tbl[mode][i_cnt][i_cnt2][i_cnt3 + 1]
                            || (max_work[i_cnt4, 0] != gatya_seed_item_tbl[mode][i_cnt][i_cnt2][i_cnt3]
                                && max_work[i_cnt4, 0] == -1)) {
                                max_work[i_cnt4, 0] = gatya_seed_item_tbl[mode][i_cnt][i_cnt2][i_cnt3];
                                max_work[i_cnt4, 1] = gatya_seed_item_tbl[mode][i_cnt][i_cnt2][i_cnt3 + 1];
                                break;
                            }
                        }
                    }
                }
            }
        }
        i_num2 = 0;
        for (i_cnt = 0; i_cnt < max_work.GetLength(0); i_cnt++) {
            if (max_work[i_cnt, 0] != -1) {
                i_num = get_have_item_num(app, max_work[i_cnt, 0], 1);
                // Adds one roll's count per play. For example, with 95 owned, a count of 3 and
                // play_num 2, the total is 101, which counts as an overflow.
                for (i_cnt2 = 0; i_cnt2 < play_num; i_cnt2++) {
                    i_num += max_work[i_cnt, 1];
                }
                if (i_num > 99) {
                    if (ret == 0) ret = max_work[i_cnt, 0];
                    i_num2++;
                }
            }
        }
        if (ret != 0) {
            ret = i_num2 << KEY_DIR_2 | ret;
        }
        return ret;
    }

    /// <summary>
    /// Empties 150 weapon slots of 8 values starting at scr_hensu[1850]. The first value -1 marks a
    /// slot as free and the other seven are zeroed. The 150 values from scr_hensu[1700] are also
    /// set to -1.
    /// </summary>
    private void wep_work_init(GameLib app) {
        int i_cnt, i_cnt2;
        for (i_cnt = 0; i_cnt < 150; i_cnt++) {
            app.scr_hensu[1850 + (8 * i_cnt)] = -1;
            for (i_cnt2 = 1; i_cnt2 < 8; i_cnt2++) {
                app.scr_hensu[1850 + (8 * i_cnt) + i_cnt2] = 0;
            }
        }
        for (i_cnt = 0; i_cnt < 150; i_cnt++) {
            app.scr_hensu[1700 + i_cnt] = -1;
        }
    }

    /// <summary>
    /// Returns the first slot whose first value is -1 (slot 3 starts at scr_hensu[1874]), or -1
    /// when all 150 are in use.
    /// </summary>
    private int get_empty_wep_work(GameLib app) {
        int i_cnt, ret;
        ret = -1;
        for (i_cnt = 0; i_cnt < 150; i_cnt++) {
            if (app.scr_hensu[1850 + (8 * i_cnt)] == -1) {
                ret = i_cnt;
                break;
            }
        }
        return ret;
    }
}
