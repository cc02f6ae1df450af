/*
 * Loads per-map data into the shared GameLib state and draws the map from it. gctrl_map_png_set
 * builds the chip tables chgWlk, atrWlk and atrWlkCnt, and gctrl_map_ptn_tbl_get then needs chgWlk
 * to translate the tile layout; the stop, warp and height readers each fill their own arrays from
 * app.any_buff through map_data_read. gctrl_map_stop_set picks the scroll-limit rectangle that
 * contains a point and sets scr_min/scr_max. gctrl_scroll_map and the base-position helpers use
 * those bounds to clamp or wrap the target camera scr_now. gctrl_scr_map_write eases the drawn
 * position scr_x/scr_y toward that target, adds shake, and hands it to gctrl_map_write, which
 * walks the visible cells for the base map, the overlay layers or the mini map.
 */
using UnityEngine;

public partial class gameSystem
{
	private int[][]	kakusi_yuka_tbl						= {new int[] {-1, -1}};	// placeholder: no hidden floor in group 0
	private int	kumo_stop;
	private int[][][][]	map_ani_ofs_tbl						= {new int[][][] {new int[][] {new int[] {-1}}, new int[][] {new int[] {-1}}, new int[][] {new int[] {-1}}}};	// placeholder: no animated chips in group 0
	private string[][]	map_atr_file_table					= {null, null, null, null, null, null, null, null, null, null, null, null, null, null, null, null, null, null, null, null, new string[] {"map_chip_atr", "map_chip", "map_chip_up"}, null, null, null, null, null, null, null, null, new string[] {"map_chip_atr", "map_chip", "map_chip_up"}};	// placeholder: only rows 20 (area 20) and 29 (the arena, the same chips) are used
	private int[][]	map_file_chg_tbl						= {new int[] {-1, 0}};	// no remapped maps
	private int[]	map_kabuse_start_tbl					= {0};	// placeholder: every overlay chip drawn above the characters
	private int[]	map_null_parts_idx_tbl				= {0};	// placeholder: chip 0 for empty cells
	private short[][]	map_over_ptn_tbl						= {null, null, null, null, null, null, null, null, null, null, null, null, null, null, null, null, null, null, null, null, new short[] {}, null, null, null, null, null, null, null, null, new short[] {}};	// placeholder: areas 20 and 29 have no out-of-area chips
	private int[]	worp_data_get_tbl					= {0, 1, 2, 3, 4, 5, 6, 7, 8, 9, 10};	// placeholder: byte j to column j
    /// <summary>
    /// Reads the scroll-limit rectangles (data kind 3) for a map and place into app.scr_stop. Each
    /// stored value is multiplied by 60, the cell size in dots that gctrl_map_write steps by.
    /// scr_stop_idx is left at -1, so no rectangle counts as selected until gctrl_map_stop_set or
    /// its _sub variant runs.
    /// </summary>
    private void gctrl_map_stop_get(GameLib app, int map_no, int pla_no)
    {
        int i;
        int j;
        // any_buff is shared scratch space. Byte 0 holds the record count, and each record follows
        // as four 2-byte values read by bdat_get.
        int res = this.map_data_read(app, 3, this.gctrl_map_idx_get(app, map_no, pla_no), app.any_buff);
        app.map_stop_no = ((sbyte)pla_no);
        app.scr_stop_cnt = 0;
        if (res > 0)
        {
            // Records are parsed only when the count is at most 50.
            app.scr_stop_cnt = app.any_buff[0];
            if (app.scr_stop_cnt <= 50)
            {
                int ofs = 1;
                i = 0;
                while (i < app.scr_stop_cnt)
                {
                    j = 0;
                    while (j < 4)
                    {
                        app.scr_stop[i][j] = ((short)this.bdat_get(app, app.any_buff, ofs, 2));
                        // Example: a stored value of 20 becomes 1200. The set methods read the
                        // four values as min x, min y, exclusive max x and exclusive max y.
                        app.scr_stop[i][j] = (short)(app.scr_stop[i][j] * 60);
                        ofs += 2;
                        j++;
                    }
                    i++;
                }
            }
        }
        app.scr_stop_idx = -1;
    }

    /// <summary>
    /// Finds the first rectangle whose half-open area [min_x,max_x) × [min_y,max_y) holds the point
    /// and stores its index, without changing the scroll bounds. When nothing matches, or there are
    /// no rectangles, the index stays 0 rather than -1. Example: rectangle (0,0,1200,900) with
    /// point (600,300) gives index 0, while point (1200,300) misses because max x is exclusive.
    /// </summary>
    private void gctrl_map_stop_set_sub(GameLib app, short x, short y)
    {
        int i;
        app.scr_stop_idx = 0;
        i = 0;
        while (i < app.scr_stop_cnt)
        {
            if ((((x >= app.scr_stop[i][0]) && (x < app.scr_stop[i][2])) && (y >= app.scr_stop[i][1])) && (y < app.scr_stop[i][3]))
            {
                app.scr_stop_idx = i;
                break;
            }
            i++;
        }
    }

    /// <summary>
    /// Same search as gctrl_map_stop_set_sub, but it also copies the matching rectangle into
    /// scr_min/scr_max, which every camera clamp in this class reads.
    /// </summary>
    private void gctrl_map_stop_set(GameLib app, short x, short y)
    {
        int i;
        app.scr_stop_idx = 0;
        i = 0;
        while (i < app.scr_stop_cnt)
        {
            if ((((x >= app.scr_stop[i][0]) && (x < app.scr_stop[i][2])) && (y >= app.scr_stop[i][1])) && (y < app.scr_stop[i][3]))
            {
                app.scr_stop_idx = i;
                app.scr_min_x = app.scr_stop[i][0];
                app.scr_min_y = app.scr_stop[i][1];
                app.scr_max_x = app.scr_stop[i][2];
                app.scr_max_y = app.scr_stop[i][3];
                break;
            }
            i++;
        }
        // Reached when the loop ends without a break. The bounds fall back to the whole map,
        // map_size times 60 dots, while scr_stop_idx stays 0.
        if (i >= app.scr_stop_cnt)
        {
            app.scr_min_x = app.scr_min_y = 0;
            app.scr_max_x = (int)(app.map_size_x * 60);
            app.scr_max_y = (int)(app.map_size_y * 60);
        }
    }

    /// <summary>
    /// Reads warp records (data kind 4), 11 bytes each. worp_data_get_tbl maps byte position j to a
    /// field of map_worp[i]. A negative entry drops that byte, but the offset still advances, so
    /// the stride stays 11. Records are parsed only when the count byte is at most 102, and
    /// map_worp_make_flg is reset on every call.
    /// </summary>
    private void gctrl_map_worp_get(GameLib app, int map_no, int pla_no)
    {
        int i;
        int j;
        int k;
        int ofs;
        int res = this.map_data_read(app, 4, this.gctrl_map_idx_get(app, map_no, pla_no), app.any_buff);
        app.map_worp_make_flg = 0;
        app.map_worp_cnt = 0;
        if (res > 0)
        {
            app.map_worp_cnt = app.any_buff[0];
            if (app.map_worp_cnt <= 102)
            {
                ofs = 1;
                i = 0;
                while (i < app.map_worp_cnt)
                {
                    j = 0;
                    while (j < 11)
                    {
                        k = this.worp_data_get_tbl[j];
                        if (k >= 0)
                        {
                            app.map_worp[i][k] = app.any_buff[ofs];
                        }
                        ofs++;
                        j++;
                    }
                    i++;
                }
            }
        }
    }

    /// <summary>
    /// Reads per-cell heights (data kind 7) into map_dat_height, indexed [x][y].
    /// </summary>
    private void gctrl_map_height_get(GameLib app, int map_no, int pla_no)
    {
        int x;
        int y;
        int tm;
        int check;
        int wp;
        int sx;
        int sy;
        int sgyo;
        int pt;
        int res;
        res = check = 0;
        sx = sy = 0;
        // The read is retried up to 50 times while map_data_read returns 0, and any other result
        // ends the loop. Only a positive result sets the width and height, from bytes 0 and 1.
        while ((res == 0) && (check < 50))
        {
            res = this.map_data_read(app, 7, this.gctrl_map_idx_get(app, map_no, pla_no), app.any_buff);
            if (res > 0)
            {
                sx = (short)(app.any_buff[0] & 255);
                sy = (short)(app.any_buff[1] & 255);
            }
            else
            {
                check++;
            }
        }
        // Cells are packed two per byte starting at byte 2, high nibble first. sgyo counts cells
        // over the whole grid rather than per row, so with an odd width a row can start in the low
        // nibble of a byte shared with the previous row. Example: byte 0x3A gives 3, then 10.
        pt = 0;
        wp = 2;
        sgyo = 0;
        for (y = 0; y < sy; y++)
        {
            for (x = 0; x < sx; x++)
            {
                if ((sgyo & 1) == 0)
                {
                    pt = (int)(app.any_buff[wp++] & 255);
                    tm = pt >> 4;
                }
                else
                {
                    tm = pt & 15;
                }
                sgyo++;
                // A nibble of 0 is stored as 14, so stored heights range from 1 to 15.
                if (tm == 0)
                {
                    tm = 14;
                }
                app.map_dat_height[x][y] = (sbyte)tm;
            }
        }
    }

    /// <summary>
    /// Reads the tile layout (data kind 0). map_data_put gets the raw 16-bit chip number per cell,
    /// and map_data gets it translated through chgWlk, so gctrl_map_png_set must already have built
    /// chgWlk for this map.
    /// </summary>
    private void gctrl_map_ptn_tbl_get(GameLib app, int map_no, int pla_no)
    {
        int x;
        int y;
        int check;
        int rpos;
        int res;
        res = check = 0;
        // Same retry rule as the height reader: up to 50 attempts while the result is 0. The sizes
        // come from bytes 0 and 2, masked to 0–255, and the cells start at byte 4.
        while ((res == 0) && (check < 50))
        {
            res = this.map_data_read(app, 0, this.gctrl_map_idx_get(app, map_no, pla_no), app.any_buff);
            if (res > 0)
            {
                app.map_size_x = (short)(app.any_buff[0] & 255);
                app.map_size_y = (short)(app.any_buff[2] & 255);
            }
            else
            {
                check++;
            }
        }
        rpos = 4;
        for (y = 0; y < app.map_size_y; y++)
        {
            for (x = 0; x < app.map_size_x; x++)
            {
                // Two bytes per cell, low byte first: bytes 0x34, 0x12 give 0x1234. The value
                // 65535 is translated through chgWlk slot 599, the last of its 600 entries.
                app.map_data_put[x][y] = (int)((((app.any_buff[rpos + 1] & 255) << 8) | (app.any_buff[rpos] & 255)));
                if (app.map_data_put[x][y] == 65535)
                {
                    app.map_data[x][y] = app.chgWlk[599];
                }
                else
                {
                    app.map_data[x][y] = app.chgWlk[app.map_data_put[x][y]];
                }
                rpos += 2;
            }
        }
    }

    /// <summary>
    /// Maps a map/place pair to the row index used for map_atr_file_table. The key puts pla_no in
    /// the low two bits, so places 0–3 get distinct keys: map 5, place 1 gives 21. map_file_chg_tbl
    /// is scanned until a row whose first column is -1, and with no match the map number itself is
    /// returned.
    /// </summary>
    private int map_file_tbl_idx_get(GameLib app, int map_no, int pla_no)
    {
        int i;
        int res = map_no;
        int num = (map_no << 2) | pla_no;
        i = 0;
        while (this.map_file_chg_tbl[i][0] != -1)
        {
            if (num == this.map_file_chg_tbl[i][0])
            {
                res = this.map_file_chg_tbl[i][1];
                break;
            }
            i++;
        }
        return res;
    }

    /// <summary>
    /// Rebuilds the chip tables for a map. chgWlk maps raw chip codes to renumbered chips, atrWlk
    /// holds per-attribute chip indices and atrWlkCnt per-attribute chip counts. The attribute
    /// images are reloaded into image slots 50, 51 and 57. A map_no of 0 or below marks the map as
    /// looping, which gctrl_scroll_map reads.
    /// </summary>
    private void gctrl_map_png_set(GameLib app, int map_no, int pla_no)
    {
        GSYS.route_ctrl_init(1);
        game_q_save_wait = 3L;
        app.scr_loop_flg = 0;
        if (map_no <= 0)
        {
            app.scr_loop_flg = 1;
        }
        // sys_flag_3gs is cleared during the load and restored from flg at the end.
        // sys_spc_col_flg is likewise 2 during the load and 0 afterwards.
        int flg = this.shared_data.sys_flag_3gs;
        this.shared_data.sys_flag_3gs = 0;
        this.shared_data.sys_spc_col_flg = 2;
        this.kumo_stop = this.mini_map_wait = 0;
        int w_no = this.map_file_tbl_idx_get(app, map_no, pla_no);
        int i;
        int eff = 0;
        app.map_png_num = (sbyte)w_no;
        this.Iimage_free(50);
        // Attributes are processed in this order, up to the -1 terminator. The order fixes which
        // attribute groups receive the lowest renumbered chip indices.
        int[] chk_tbl = new int[] { 23, 0, 2, 21, 3, 4, 5, 6, 7, 1, 20, 22, 8, 9, 10, 11, 12, 13, 14, 15, 16, 17, 18, 19, -1 };
        int siz = 0;
        int fl_idx = this.file_cash_set(this.map_atr_file_table[w_no][0]);
        sbyte[] cpt_wk = null;
        if (fl_idx != -1)
        {
            siz = this.file_cash_size_get(fl_idx);
            cpt_wk = this.file_cash_buff_get(fl_idx);
        }
        app.chgWlkCnt = 0;
        // Every slot is reset to -1. Slot i is then filled from byte i+123 of the cached attribute
        // file while the file has that byte, so chgWlkCnt ends as the number of bytes past offset
        // 123, capped at 600.
        i = 0;
        while (i < 600)
        {
            app.atrWlk[i] = 0;
            app.atrWlkCnt[i] = 0;
            app.chgWlk[i] = -1;
            if (((fl_idx != -1) && (i < (siz - 123))))
            {
                app.chgWlk[app.chgWlkCnt] = (short)(cpt_wk[i + 123] & 255);
                app.chgWlkCnt++;
            }
            i++;
        }
        int chip_cnt = 0;
        i = 0;
        while (chk_tbl[i] != -1)
        {
            // A chip belongs to attribute atr if its raw code is atr or atr+34. The second form
            // also gets bit 16384 when renumbered, which survives the later clearing of bit 32768.
            int atr = chk_tbl[i];
            int atr_alt = atr + 34;
            int hit_cnt = 0;
            int first_idx = -1;
            app.atrWlk[atr] = 0;
            app.atrWlkCnt[atr] = 0;
            // Matching slots get consecutive indices from chip_cnt, marked with bit 32768. As a
            // short that value is negative, so an already renumbered slot can never match a later
            // attribute code. Example: if 23 matches three slots they become 0, 1, 2, and two
            // slots for 0 then become 3 and 4.
            for (int j = 0; j < 600; j++)
            {
                if ((app.chgWlk[j] == atr) || (app.chgWlk[j] == atr_alt))
                {
                    // Attribute 1 comes before 20 in chk_tbl, so this only fills atrWlk[1] when
                    // group 1 had no chips. It then gets the first index used by group 20,
                    // provided that index is above 0.
                    if (((atr == 20) && (app.atrWlk[1] == 0)) && (chip_cnt > 0))
                    {
                        app.atrWlk[1] = (short)chip_cnt;
                    }
                    if (first_idx == -1)
                    {
                        first_idx = chip_cnt;
                    }
                    if (app.chgWlk[j] == atr_alt)
                    {
                        app.chgWlk[j] = (short)((((chip_cnt | 32768) | 16384)));
                    }
                    else
                    {
                        app.chgWlk[j] = (short)(((chip_cnt | 32768)));
                    }
                    chip_cnt++;
                    hit_cnt++;
                }
            }
            // For most groups atrWlk keeps the last index of the group (4 for group 0 in the
            // example above). For 23 it keeps the index after the group (3), and atrWlkStiStart
            // keeps the first (0). atrWlkCnt keeps the group size.
            if (hit_cnt > 0)
            {
                switch (atr)
                {
                    case 23:
                        app.atrWlkStiStart = (short)first_idx;
                        app.atrWlk[atr] = (short)chip_cnt;
                        break;
                    case 22:
                        app.atrWlk[atr] = (short)((chip_cnt - 1));
                        break;
                    case 20:
                    case 21:
                    case 1:
                        app.atrWlk[atr] = (short)((chip_cnt - 1));
                        break;
                    case 8:
                    case 9:
                    case 10:
                    case 11:
                        app.atrWlk[atr] = (short)((chip_cnt - 1));
                        break;
                    default:
                        app.atrWlk[atr] = (short)((chip_cnt - 1));
                        break;
                }
                app.atrWlkCnt[atr] = (short)hit_cnt;
            }
            else if (atr == 22)
            {
                // With no hits first_idx is -1, so group 22 takes chip_cnt, the next free index.
                if (first_idx != -1)
                {
                    app.atrWlk[atr] = (short)first_idx;
                }
                else
                {
                    app.atrWlk[atr] = (short)chip_cnt;
                }
            }
            i++;
        }
        // Fallback chain for groups left at 0. 21 borrows 3's index minus one, then 7's, then 599.
        // 20 borrows 7's, then 21's. 1 borrows 20's, or 0's if that is 599. 2 borrows 1's. Each
        // step reads values set by the one before it, so the order matters.
        if (app.atrWlk[21] == 0)
        {
            app.atrWlk[21] = (short)((app.atrWlk[3] - 1));
            if (app.atrWlk[21] <= 0)
            {
                app.atrWlk[21] = app.atrWlk[7];
                if (app.atrWlk[21] == 0)
                {
                    app.atrWlk[21] = 599;
                }
            }
        }
        if (app.atrWlk[20] == 0)
        {
            app.atrWlk[20] = app.atrWlk[7];
            if (app.atrWlk[20] == 0)
            {
                app.atrWlk[20] = app.atrWlk[21];
            }
        }
        if (app.atrWlk[1] == 0)
        {
            app.atrWlk[1] = app.atrWlk[20];
            if (app.atrWlk[1] == 599)
            {
                app.atrWlk[1] = app.atrWlk[0];
            }
        }
        if (app.atrWlk[2] == 0)
        {
            app.atrWlk[2] = app.atrWlk[1];
        }
        // Clears the 32768 marker so renumbered entries become plain indices, keeping bit 16384 on
        // alternate-code chips. Untouched slots stay -1.
        i = 0;
        while (i < 600)
        {
            if (((app.chgWlk[i] != -1) && ((app.chgWlk[i] & 32768) != 0)))
            {
                app.chgWlk[i] &= 32767;
            }
            i++;
        }
        // When group 12's index is above group 15's, every zero index in 12–15 is replaced by the
        // largest index in that range.
        if (app.atrWlk[12] > app.atrWlk[15])
        {
            short max_atr = -1;
            int atr_idx = 12;
            while (atr_idx <= 15)
            {
                if (max_atr < app.atrWlk[atr_idx])
                {
                    max_atr = app.atrWlk[atr_idx];
                }
                atr_idx++;
            }
            atr_idx = 12;
            while (atr_idx <= 15)
            {
                if (app.atrWlk[atr_idx] == 0)
                {
                    app.atrWlk[atr_idx] = max_atr;
                }
                atr_idx++;
            }
        }
        // Empty groups 8–19 inherit from the nearest filled group before them, starting at one
        // past group 22. Example: atrWlk[22] = 40, with 8 and 9 at 0, 10 at 45 and 11 at 0, gives
        // 41, 41, 45, 45.
        short next_atr = (short)((app.atrWlk[22] + 1));
        int hit_idx = 8;
        while (hit_idx <= 19)
        {
            if (app.atrWlk[hit_idx] == 0)
            {
                app.atrWlk[hit_idx] = next_atr;
            }
            else
            {
                next_atr = app.atrWlk[hit_idx];
            }
            hit_idx += 1;
        }
        // Totals over groups 8–11, 12–15 and 16–19, summed from the hit counts, not from the
        // filled-in indices.
        app.atrCnt_hedge_hit = ((((app.atrWlkCnt[8] + app.atrWlkCnt[9]) + app.atrWlkCnt[10]) + app.atrWlkCnt[11]));
        app.atrCnt_L_hit = ((((app.atrWlkCnt[12] + app.atrWlkCnt[13]) + app.atrWlkCnt[14]) + app.atrWlkCnt[15]));
        app.atrCnt_blk_hit = ((((app.atrWlkCnt[16] + app.atrWlkCnt[17]) + app.atrWlkCnt[18]) + app.atrWlkCnt[19]));
        // Slot 51 is freed before reloading, and slot 50 was freed at the start. Slot 57 is
        // deleted and reloaded only when the file table row has a fourth column.
        this.Iimage_free(51);
        this.image_set_png(app, this.map_atr_file_table[w_no][2 + eff], 51);
        this.image_set_png(app, this.map_atr_file_table[w_no][1 + eff], 50);
        this.image_delete(app, 57);
        if (this.map_atr_file_table[w_no].Length > 3)
        {
            this.image_set_png(app, this.map_atr_file_table[w_no][3 + eff], 57);
        }
        app.map_haba = 17;
        this.shared_data.sys_flag_3gs = flg;
        this.shared_data.sys_spc_col_flg = 0;
    }

    /// <summary>
    /// Sets the target camera scr_now_x/y, which gctrl_scr_map_write then eases toward. Mode 0 with
    /// scr_flg[13] set follows view_x/view_y; otherwise the camera centres on (xpos, ypos). A
    /// nonzero scr_flg[0x3f] turns off the bound clamps. The method ends by forcing a redraw and
    /// clearing the pending scroll work offsets.
    /// </summary>
    private void gctrl_scroll_map(GameLib app, int xpos, int ypos, int sofsx, int sofsy, int ssizex, int ssizey, int mode)
    {
        int prev_x;
        // Only the edge in the direction of travel is clamped: moving right checks scr_max minus
        // the screen size, moving left checks scr_min. With no change, scr_now keeps its value.
        if (((mode == 0) && (app.scr_flg[13] != 0)))
        {
            prev_x = app.scr_now_x;
            int diff = app.view_x - app.scr_now_x;
            if (diff > 0)
            {
                app.scr_now_x = app.view_x;
                if (((app.scr_flg[0x3f] == 0) && (app.scr_now_x > ((int)(app.scr_max_x - app.scr_put_dot_size_x)))))
                {
                    app.scr_now_x = (int)(app.scr_max_x - app.scr_put_dot_size_x);
                }
            }
            else if (diff < 0)
            {
                app.scr_now_x = app.view_x;
                if (((app.scr_flg[0x3f] == 0) && (app.scr_now_x < (app.scr_min_x))))
                {
                    app.scr_now_x = app.scr_min_x;
                }
            }
            diff = app.view_y - app.scr_now_y;
            if (diff > 0)
            {
                app.scr_now_y = app.view_y;
                if (((app.scr_flg[0x3f] == 0) && (app.scr_now_y > ((int)(app.scr_max_y - app.scr_put_dot_size_y)))))
                {
                    app.scr_now_y = (int)(app.scr_max_y - app.scr_put_dot_size_y);
                }
            }
            else if (diff < 0)
            {
                app.scr_now_y = app.view_y;
                if (((app.scr_flg[0x3f] == 0) && (app.scr_now_y < (app.scr_min_y))))
                {
                    app.scr_now_y = app.scr_min_y;
                }
            }
        }
        else
        {
            prev_x = app.scr_now_x;
            // The +30 centres on the middle of the 60-dot cell at xpos. Example: xpos 600 with
            // scr_put_dot_size_x 900 gives 600 - 450 + 30 = 180.
            app.scr_now_x = (int)(((xpos - (app.scr_put_dot_size_x / 2)) + 30));
            app.scr_now_y = (int)(((ypos - (app.scr_put_dot_size_y / 2)) + 30));
            int wrap_flg = 0;
            int wrap_ofs = 600;
            int px = app.gchr_x[app.plyIdx];
            int py = app.gchr_y[app.plyIdx];
            // On looping maps the camera is not clamped. Instead, when the player comes within 600
            // dots of an edge, px/py is wrapped to the opposite side by the same overshoot.
            // Example: scr_min_x 0, scr_max_x 6000, px 550 gives over 50 and px 5350. Bits 1 and 4
            // record x wraps; bits 2 and 8 record y wraps.
            if (app.scr_loop_flg != 0)
            {
                if (px < ((int)((app.scr_min_x + 600))))
                {
                    int over = (int)(((app.scr_min_x + 600) - px));
                    px = (int)((app.scr_max_x - 600) - over);
                    wrap_flg |= 1;
                }
                else if (px > ((int)((app.scr_max_x - 600))))
                {
                    int over = (int)(px - ((int)((app.scr_max_x - 600))));
                    px = (int)(((app.scr_min_x + 600) + over));
                    wrap_flg |= 4;
                }
            }
            else if (app.scr_flg[0x3f] == 0)
            {
                if (app.scr_now_x < (app.scr_min_x))
                {
                    app.scr_now_x = app.scr_min_x;
                }
                else if ((app.scr_now_x + app.scr_put_dot_size_x) >= app.scr_max_x)
                {
                    app.scr_now_x = (int)(app.scr_max_x - app.scr_put_dot_size_x);
                }
            }
            if (app.scr_loop_flg != 0)
            {
                if (py < ((int)((app.scr_min_y + 600))))
                {
                    int over = (int)(((app.scr_min_y + 600) - py));
                    py = (int)((app.scr_max_y - 600) - over);
                    wrap_flg |= 2;
                }
                else if (py > ((int)((app.scr_max_y - 600))))
                {
                    int over = (int)(py - ((int)((app.scr_max_y - 600))));
                    py = (int)(((app.scr_min_y + 600) + over));
                    wrap_flg |= 8;
                }
            }
            else if (app.scr_flg[0x3f] == 0)
            {
                if (app.scr_now_y < (app.scr_min_y))
                {
                    app.scr_now_y = app.scr_min_y;
                }
                else if ((app.scr_now_y + app.scr_put_dot_size_y) >= app.scr_max_y)
                {
                    app.scr_now_y = (int)(app.scr_max_y - app.scr_put_dot_size_y);
                }
            }
            // After a wrap, the same offset is applied to the top-layer objects, and also to the
            // pending next position when sys_save[0x1c] is 1. The player is then warped to the
            // wrapped spot. When sys_save[0x1c] is 0, route_search_loop gets the wrap flags and
            // 600.
            if (wrap_flg != 0)
            {
                int ofs_y;
                int ofs_x = ofs_y = 0;
                if ((wrap_flg & 5) != 0)
                {
                    ofs_x = px - app.gchr_x[app.plyIdx];
                }
                if ((wrap_flg & 10) != 0)
                {
                    ofs_y = py - app.gchr_y[app.plyIdx];
                }
                map_top_obj_ofs_add(app, ofs_x, ofs_y);
                if (app.sys_save[0x1c] == 1)
                {
                    if ((app.ply_next_pos_x != -1) || (app.ply_next_pos_y != -1))
                    {
                        ply_next_pos_add(app, ofs_x, ofs_y);
                    }
                }
                gctrl_chara_worp(app, app.plyIdx, (short)px, (short)py, app.gchr_muki[app.plyIdx]);
                if (app.sys_save[0x1c] == 0)
                {
                    route_search_loop(app, wrap_flg, wrap_ofs);
                }
            }
        }
        // When the bounded area is no larger than ssizex, the camera is centred on it and starts
        // before scr_min. Example: a 600-dot area with ssizex 900 gives rest -300, halved to -150,
        // so scr_now_x = scr_min_x - 150. This overrides every earlier clamp.
        int rest_x = ((app.scr_max_x - app.scr_min_x) - ssizex);
        int rest_y = ((app.scr_max_y - app.scr_min_y) - ssizey);
        if (rest_x <= 0)
        {
            rest_x /= 2;
            app.scr_now_x = (int)(app.scr_min_x + rest_x);
        }
        if (rest_y <= 0)
        {
            rest_y /= 2;
            app.scr_now_y = (int)(app.scr_min_y + rest_y);
        }
        // Wind on the top-layer objects is refreshed only when the horizontal camera position
        // changed.
        if (((app.map_top_obj_wind_flg != 0) && (prev_x != app.scr_now_x)))
        {
            map_top_obj_wind_set(app, app.map_top_obj_wind_flg - 1);
        }
        app.add_scr_x_work = 0;
        app.add_scr_y_work = 0;
        if (app.next_sroll_init > 0)
        {
            app.add_scr_x = app.add_scr_y = 0;
        }
        this.mini_map_posi = -1;
        if (mode != 0)
        {
            app.add_scr_x_work = 0;
            app.add_scr_y_work = 0;
            app.add_scr_x = 0;
            app.add_scr_y = 0;
        }
        app.map_rewrite_flg = 1;
    }

    /// <summary>
    /// Moves the target camera only when (xpos, ypos) leaves a dead zone of half a cell around the
    /// screen centre. It moves just the distance past that zone, then clamps to the scroll bounds.
    /// Example: map_cel_size 60 with the point 50 dots right of centre moves scr_now_x by 20.
    /// </summary>
    private void gctrl_scroll_base_pos_get(GameLib app, int xpos, int ypos)
    {
        int diff = xpos - (app.scr_now_x + (app.scr_put_dot_size_x / 2));
        if (diff > (app.map_cel_size / 2))
        {
            app.scr_now_x += diff - (app.map_cel_size / 2);
            if (app.scr_now_x > (app.scr_max_x - app.scr_put_dot_size_x))
            {
                app.scr_now_x = (int)(app.scr_max_x - app.scr_put_dot_size_x);
            }
        }
        // Subtracting the negative half-cell adds it back, so a leftward move also stops at the
        // zone edge.
        if (diff < -(app.map_cel_size / 2))
        {
            app.scr_now_x += diff - -(app.map_cel_size / 2);
            if (app.scr_now_x < app.scr_min_x)
            {
                app.scr_now_x = app.scr_min_x;
            }
        }
        diff = ypos - (app.scr_now_y + (app.scr_put_dot_size_y / 2));
        if (diff > (app.map_cel_size / 2))
        {
            app.scr_now_y += diff - (app.map_cel_size / 2);
            if (app.scr_now_y > (app.scr_max_y - app.scr_put_dot_size_y))
            {
                app.scr_now_y = (int)(app.scr_max_y - app.scr_put_dot_size_y);
            }
        }
        if (diff < -(app.map_cel_size / 2))
        {
            app.scr_now_y += diff - -(app.map_cel_size / 2);
            if (app.scr_now_y < app.scr_min_y)
            {
                app.scr_now_y = app.scr_min_y;
            }
        }
    }

    /// <summary>
    /// Returns the camera x that centres a span of width siz starting at xpos, clamped to the
    /// scroll bounds with the upper limit tested first. Example: xpos 1000, siz 60 and a 900-dot
    /// screen give 1000 - 420 = 580.
    /// </summary>
    private int gctrl_scroll_base_x_get(GameLib app, int xpos, int siz)
    {
        int pos = xpos - ((app.scr_put_dot_size_x - siz) / 2);
        if (pos > (app.scr_max_x - app.scr_put_dot_size_x))
        {
            pos = (int)(app.scr_max_x - app.scr_put_dot_size_x);
        }
        else if (pos < app.scr_min_x)
        {
            pos = app.scr_min_x;
        }
        return pos;
    }

    /// <summary>
    /// Vertical counterpart of gctrl_scroll_base_x_get, using the screen height and
    /// scr_min_y/scr_max_y.
    /// </summary>
    private int gctrl_scroll_base_y_get(GameLib app, int ypos, int siz)
    {
        int pos = ypos - ((app.scr_put_dot_size_y - siz) / 2);
        if (pos > (app.scr_max_y - app.scr_put_dot_size_y))
        {
            pos = (int)(app.scr_max_y - app.scr_put_dot_size_y);
        }
        else if (pos < app.scr_min_y)
        {
            pos = app.scr_min_y;
        }
        return pos;
    }

    /// <summary>
    /// Moves the drawn position scr_x/scr_y toward the target scr_now plus add_scr, applies screen
    /// shake, and draws the layer chosen by put_mode. Nothing is drawn until a map is loaded
    /// (map_size_x nonzero). Even then it draws only when put_mode is 999, a rewrite is flagged, or
    /// bit 1 of cptDrw is set.
    /// </summary>
    private void gctrl_scr_map_write(GameLib app, int xpos, int ypos, int put_mode)
    {
        // libra_mode_flg 2 restores the saved camera once and leaves the mode. Any other nonzero
        // value pins both the target and drawn positions to the libra camera on every call.
        if (app.libra_mode_flg != 0)
        {
            if (app.libra_mode_flg == 2)
            {
                app.scr_x = app.scr_now_x = app.libra_scr_x_bk;
                app.scr_y = app.scr_now_y = app.libra_scr_y_bk;
                app.libra_mode_flg = 0;
            }
            else
            {
                app.scr_x = app.scr_now_x = app.libra_cam_x;
                app.scr_y = app.scr_now_y = app.libra_cam_y;
            }
        }
        if (app.map_size_x != 0)
        {
            if ((((put_mode == 999) || (app.map_rewrite_flg != 0)) || ((app.cptDrw & 1) != 0)))
            {
                int diff_x;
                int diff_y;
                int shake_y;
                // Only modes 0 and 999 ease the drawn position; overlay modes 1–3 reuse
                // scr_x/scr_y as already set.
                if (((put_mode == 0) || (put_mode == 0x3e7)))
                {
                    int dist_x = diff_x = (int)(app.scr_now_x + app.add_scr_x) - app.scr_x;
                    int dist_y = diff_y = (int)(app.scr_now_y + app.add_scr_y) - app.scr_y;
                    if (dist_x < 0)
                    {
                        dist_x *= -1;
                    }
                    if (dist_y < 0)
                    {
                        dist_y *= -1;
                    }
                    // The drawn position jumps straight to the target in three cases: a scroll
                    // reset is pending (next_sroll_init, counted down on each jump), scr_x holds
                    // -9999, or either axis is more than 300 dots away.
                    if (((((app.next_sroll_init != 0) || (app.scr_x == -9999)) || (dist_x > 300)) || (dist_y > 300)))
                    {
                        app.scr_x = (int)(app.scr_now_x + app.add_scr_x);
                        app.scr_y = (int)(app.scr_now_y + app.add_scr_y);
                        if (app.next_sroll_init > 0)
                        {
                            app.next_sroll_init--;
                        }
                    }
                    else
                    {
                        // Otherwise each call moves at most step_max dots per axis, and a
                        // remaining distance within the step snaps onto the target. step_max is
                        // 600 when following the view, else 60/cel_move_cnt. It is doubled when
                        // worpWalk is 0, Scr_lock_chk is false, pshChr is -1, and one of
                        // speed_max_chk, scr_flg[37] or player flag 1024 holds. Example:
                        // cel_move_cnt 4 gives 15, or 30 doubled.
                        int step_max;
                        if (((put_mode == 0) && (app.scr_flg[13] != 0)))
                        {
                            step_max = 600;
                        }
                        else
                        {
                            step_max = (int)(60 / cel_move_cnt);
                            if ((((app.worpWalk == 0) && !Scr_lock_chk(app)) && (app.pshChr == -1)) && ((speed_max_chk(app) != 0) || (app.scr_flg[37] != 0) || ((app.gchr_flg[app.plyIdx] & 1024) != 0)))
                            {
                                step_max = (int)((60 / cel_move_cnt) * 2);
                            }
                        }
                        if (((dist_x + app.add_scr_x_work)) <= step_max)
                        {
                            app.scr_x = (int)(app.scr_now_x + app.add_scr_x);
                        }
                        else
                        {
                            if (((dist_x + app.add_scr_x_work)) > step_max)
                            {
                                dist_x = (int)(step_max - app.add_scr_x_work);
                            }
                            if (diff_x < 0)
                            {
                                dist_x *= -1;
                            }
                            app.scr_x = (int)((app.scr_x + dist_x) + app.add_scr_x_work);
                        }
                        if (((dist_y + app.add_scr_y_work)) <= step_max)
                        {
                            app.scr_y = (int)(app.scr_now_y + app.add_scr_y);
                        }
                        else
                        {
                            if (((dist_y + app.add_scr_y_work)) > step_max)
                            {
                                dist_y = (int)(step_max - app.add_scr_y_work);
                            }
                            if (diff_y < 0)
                            {
                                dist_y *= -1;
                            }
                            app.scr_y = (int)((app.scr_y + dist_y) + app.add_scr_y_work);
                        }
                    }
                }
                int shake_x = shake_y = 0;
                // Shake applies to modes 0–3 while efe_draw_flg is 7 and efe_draw_time is above 1.
                // The offset cycles through six shake_pos_tbl rows by elapsed time. Mode 0 first
                // fills the whole screen with color 0, so the strip the offset uncovers shows that
                // color.
                if ((((((put_mode == 0) || (put_mode == 1)) || (put_mode == 2)) || (put_mode == 3)) && ((app.efe_draw_flg == 7) && (app.efe_draw_time > 1))))
                {
                    int sc;
                    sc = (app.efe_draw_st_time - app.efe_draw_time) % 6;
                    shake_x = this.shake_pos_tbl[sc][0];
                    shake_y = this.shake_pos_tbl[sc][1];
                    if (put_mode == 0)
                    {
                        this.__setColor(app, 0);
                        this.shared_data.fill_tex_no = -1;
                        this._fillRect(-screen_ofx, -screen_ofy, screen_width, screen_height);
                    }
                }
                // Passes the shaken position in dots together with the screen size in cells;
                // gctrl_map_write converts both into cell terms.
                this.gctrl_map_write(app, app.map_rewrite_flg, xpos, ypos,
                    (int)(((app.scr_x + shake_x))), (int)(((app.scr_y + shake_y))), (int)(app.scr_put_size_x), (int)(app.scr_put_size_y), put_mode);
            }
        }
    }

    /// <summary>
    /// Draws one layer cell by cell: mode 0 the base map from map_data_put, 1 and 2 the map_ex_data
    /// layer split by chip number, 3 the map_ex2_data layer, and 999 the mini map shrunk by
    /// mini_map_zoom. sx/sy arrive as the top-left position in dots and become cell indices. wx/wy
    /// is the screen origin, and sizex/sizey become the screen end coordinates. The first row and
    /// column start from the offset inside their cell.
    /// </summary>
    private void gctrl_map_write(GameLib app, int mode, int wx, int wy, int sx, int sy, int sizex, int sizey, int put_mode)
    {
        int eX;
        int eY;
        int lx;
        int wrk;
        int aniCh;
        int aniStp;
        int aniWrk;
        int aniWidth;
        int aniOfsWrk;
        int last_y;
        int last_sizex;
        int last_sizey;
        int l3x;
        int hs;
        int zofs;
        int err_chip;
        int x;
        int y;
        int rw;
        int lh;
        int wh;
        int b_x;
        int b_y;
        int b_sx;
        int b_sy;
        int aniNum;
        int dwk;
        int t_fil_xs;
        int sw;
        int i;

        // The local names are reused here. last_y and last_sizex keep the screen size in cells for
        // the zoom margin. last_sizey is the chip drawn outside the scroll-limit area: 65535,
        // unless mode 0 picks another below.
        last_y = sizex;
        last_sizex = sizey;
        last_sizey = 65535;
        hs = put_mode;
        aniNum = 9999;
        aniCh = 0;

        if (app.map_size_x == 0)
        {
            return;
        }
        wx -= screen_ofx;
        wy -= screen_ofy;
        sizex = wx + 60 * sizex;
        sizey = wy + 60 * sizey;
        rw = lh = 60;
        if (sx < 0)
        {
            // The offset within the cell is floored for negative positions: sx -70 gives 60 - 10 =
            // 50, and sx -60 gives 60, which the second % turns into 0. rw is the visible width of
            // the first column, 10 for sx -70.
            lx = 60 - -sx % 60;
            lx %= 60;
        }
        else
        {
            lx = sx % 60;
        }
        if (lx != 0)
        {
            rw = 60 - lx;
        }
        if (sy < 0)
        {
            wrk = 60 - -sy % 60;
            wrk %= 60;
        }
        else
        {
            wrk = sy % 60;
        }
        if (wrk != 0)
        {
            lh = 60 - wrk;
        }
        wh = lh;
        // Floor division for negative dots, since C# division truncates toward zero: (-70 - 59) /
        // 60 = -2, the cell covering -120 to -61.
        if (sx < 0)
        {
            sx = (sx - 59) / 60;
        }
        else
        {
            sx /= 60;
        }
        if (sy < 0)
        {
            sy = (sy - 59) / 60;
        }
        else
        {
            sy /= 60;
        }
        eX = wy;
        eY = sy;
        l3x = wrk;
        // Scroll-limit bounds in cells. Cells outside [b_x,b_sx) × [b_y,b_sy) are drawn with the
        // fallback chip instead of map data.
        b_x = app.scr_min_x / 60;
        b_sx = app.scr_max_x / 60;
        b_y = app.scr_min_y / 60;
        b_sy = app.scr_max_y / 60;
        __setColor(app, 0);
        // For the mini map the screen end is scaled down by mini_map_zoom and sys_flag_3gs is
        // forced to 0 or 1; all other modes clear it. The value saved in sw is restored at the
        // end.
        if (put_mode == 999)
        {
            sizex /= app.mini_map_zoom;
            sizey /= app.mini_map_zoom;
        }
        sw = shared_data.sys_flag_3gs;
        if (put_mode == 999)
        {
            if (sw != 0)
            {
                shared_data.sys_flag_3gs = 1;
            }
            else
            {
                shared_data.sys_flag_3gs = 0;
            }
        }
        else
        {
            shared_data.sys_flag_3gs = 0;
            // hs picks the animation table row, with mode 3 sharing row 2. Animation is off
            // (aniNum 9999) when scr_flg[139] is set or when the table has no entry for the
            // current image index.
            if (hs >= 2) hs = 2;

            aniCh = gctrl_map_png_idx_get(app);
            if (app.scr_flg[139] == 0)
            {
                if ((aniCh >= 0 && aniCh < map_ani_ofs_tbl.Length) &&
                    map_ani_ofs_tbl[aniCh][hs][0][0] != -1)
                {
                    aniNum = aniCh;
                }
                else
                {
                    aniNum = 9999;
                }
            }
            else
            {
                aniNum = 9999;
            }
        }
        // When zoomed, the drawn area grows by half the screen size in cells, rounded up, on each
        // side. Example: 11 cells wide gives 6 cells, so 360 dots are added on both left and
        // right.
        if (layer_zoom[1] != 1f || zoom_normal_flg != 0)
        {
            zofs = (last_y + 1) / 2;
            zofs *= 60;
            wx -= zofs;
            sx -= zofs / 60;
            sizex += zofs;
            zofs = (last_sizex + 1) / 2;
            zofs *= 60;
            wy -= zofs;
            sy -= zofs / 60;
            sizey += zofs;
            eX = wy;
            eY = sy;
        }
        // In mode 0 the out-of-area chip comes from map_over_ptn_tbl row scr_hensu[299], a flat
        // list of pairs. The first element of each pair is matched against map_stop_area_chk for
        // the player position.
        if (put_mode == 0)
        {
            err_chip = map_stop_area_chk(app, app.gchr_x[app.plyIdx], app.gchr_y[app.plyIdx]);
            i = 0;
            int map_ptn = app.scr_hensu[299];
            short[] ptnArr = map_over_ptn_tbl[map_ptn];
            for (; i < ptnArr.Length; i += 2)
            {
                if (ptnArr[i] == err_chip)
                {
                    last_sizey = map_over_ptn_tbl[map_ptn][i + 1];
                    break;
                }
            }
        }
        set_tex_pofs(0.5f);
        x = wx;
        while (x < sizex)
        {
            wy = eX;
            sy = eY;
            wrk = l3x;
            lh = wh;
            y = wy;
            while (y < sizey)
            {
                // Cells outside the scroll area use -1 in overlay modes, which draws nothing, and
                // last_sizey in modes 0 and 999.
                if (((sy < b_y || sy >= b_sy) || (sx < b_x || sx >= b_sx)))
                {
                    if ((((put_mode == 1) || (put_mode == 2)) || (put_mode == 3)))
                    {
                        aniWrk = -1;
                    }
                    else
                    {
                        aniWrk = last_sizey;
                    }
                }
                else
                {
                    if (((put_mode == 1) || (put_mode == 2)))
                    {
                        aniWrk = app.map_ex_data[sx][sy];
                        if (aniWrk != -1)
                        {
                            aniWrk &= 255;
                        }
                    }
                    else if ((put_mode == 3))
                    {
                        aniWrk = app.map_ex2_data[sx][sy];
                        if (aniWrk != -1)
                        {
                            aniWrk &= 255;
                        }
                    }
                    else
                    {
                        // A positive scr_hensu[1096] swaps one chip number for another through
                        // kakusi_yuka_tbl row aniCh.
                        aniWrk = app.map_data_put[sx][sy] & 65535;
                        if (((app.scr_hensu[1096] > 0) && (aniWrk == kakusi_yuka_tbl[aniCh][0])))
                        {
                            aniWrk = kakusi_yuka_tbl[aniCh][1];
                        }
                    }
                }
                // 65535 is first replaced by the map's null-parts chip. If it is still 65535,
                // modes 0 and 999 draw an empty cell (-1) and the overlay modes draw nothing.
                if ((aniWrk == 65535))
                {
                    aniWrk = (map_null_parts_idx_tbl[app.null_parts_map_num] & 255);
                }
                if ((aniWrk == 65535))
                {
                    if (put_mode == 0)
                    {
                        drawImageMap(app, -1, x, y, lx, wrk, rw, lh);
                    }
                    else if (put_mode == 999)
                    {
                        drawImageMapSml(app, -1, x, y, lx, wrk, rw, lh);
                    }
                }
                else
                {
                    // Each animation entry is {base chip, frame period, frame chips...}, and
                    // aniStp is its length minus 1. A dwk of 0 keeps the base chip; otherwise
                    // frame dwk is used. Example: {40, 8, 41, 42} gives aniStp 3, and sysTim 20
                    // gives 20 / 8 = 2, 2 % 3 = 2, so chip 42 is drawn.
                    if ((((put_mode != 999) && (aniNum != 9999))))
                    {
                        int k = 0;
                        for (; k < map_ani_ofs_tbl[aniNum][hs].Length; k++)
                        {
                            aniStp = map_ani_ofs_tbl[aniNum][hs][k].Length - 2 + 1;
                            aniOfsWrk = map_ani_ofs_tbl[aniNum][hs][k][0];
                            aniWidth = map_ani_ofs_tbl[aniNum][hs][k][1];
                            if ((aniOfsWrk == aniWrk))
                            {
                                dwk = app.sysTim / aniWidth % aniStp;
                                if ((dwk != 0))
                                {
                                    aniWrk = map_ani_ofs_tbl[aniNum][hs][k][2 + dwk - 1];
                                    break;
                                }
                            }
                        }
                    }
                    if ((put_mode == 0))
                    {
                        drawImageMap(app, aniWrk, x, y, lx, wrk, rw, lh);
                    }
                    else if ((put_mode == 999))
                    {
                        drawImageMapSml(app, aniWrk, x, y, lx, wrk, rw, lh);
                    }
                    else if ((sx >= 0 && sy >= 0 && aniWrk != -1))
                    {
                        // Overlay chips are drawn only at non-negative cell indices. Mode 1 takes
                        // chips at or above the map_kabuse_start_tbl entry times 17 and mode 2
                        // those below, so the two modes split one layer; mode 3 draws every chip.
                        if ((((put_mode == 1) && (aniWrk >= (map_kabuse_start_tbl[app.null_parts_map_num] * 17)))))
                        {
                            drawImageMapUP(app, aniWrk, x, y, lx, wrk, rw, lh);
                        }
                        else if ((((put_mode == 2) && (aniWrk < (map_kabuse_start_tbl[app.null_parts_map_num] * 17)))))
                        {
                            drawImageMapUP(app, aniWrk, x, y, lx, wrk, rw, lh);
                        }
                        else if ((put_mode == 3))
                        {
                            drawImageMapUP(app, aniWrk, x, y, lx, wrk, rw, lh);
                        }
                    }
                }
                // After the first row, wrk is 0 and each cell is 60 dots tall except the last,
                // which is trimmed so drawing ends at sizey. On the mini map the screen step is
                // the source height divided by mini_map_zoom, and the trimmed amount is scaled
                // back up to source dots.
                wrk = 0;
                if ((put_mode == 999))
                {
                    y += (lh / app.mini_map_zoom);
                    lh = 60;
                    if ((y + (60 / app.mini_map_zoom)) > sizey)
                    {
                        t_fil_xs = (y + (60 / app.mini_map_zoom)) - sizey;
                        t_fil_xs *= app.mini_map_zoom;
                        lh -= t_fil_xs;
                    }
                }
                else
                {
                    y += lh;
                    lh = 60;
                    if ((y + 60) > sizey)
                    {
                        t_fil_xs = (y + 60) - sizey;
                        lh -= t_fil_xs;
                    }
                }
                sy++;
            }
            // Column stepping works the same way: lx returns to 0 after the first column, and rw
            // is trimmed for the last one.
            lx = 0;
            if ((put_mode == 999))
            {
                x += (rw / app.mini_map_zoom);
                rw = 60;
                if ((x + (60 / app.mini_map_zoom)) > sizex)
                {
                    t_fil_xs = (x + (60 / app.mini_map_zoom)) - sizex;
                    t_fil_xs *= app.mini_map_zoom;
                    rw -= t_fil_xs;
                }
            }
            else
            {
                x += rw;
                rw = 60;
                if ((x + 60) > sizex)
                {
                    t_fil_xs = (x + 60) - sizex;
                    rw -= t_fil_xs;
                }
            }
            sx++;
        }
        // set_tex_pofs(0.5f) spans only the tile loop and is reset to 0 here.
        set_tex_pofs(0f);
        // In mode 0 the queued sprite requests are sorted and transferred after all tiles are
        // drawn.
        if ((put_mode == 0))
        {
            SprReqSort(0, this.shared_data.spr_req_cnt);
            SprReqTrans(0, this.shared_data.spr_req_cnt, 0);
        }
        this.shared_data.sys_flag_3gs = sw;
    }
}
