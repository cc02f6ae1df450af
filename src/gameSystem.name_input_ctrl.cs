public partial class gameSystem {
	private int	flick_end_flg;
	private bool	japan;
	private int[]	last_touch_pos_x						= new int[3];
	private int[]	last_touch_pos_y						= new int[3];
	private float[]	layer_zoom							= new float[7];
	private short[][][]	name_input_btn_tbl					= {new short[][] {new short[] {0, 1, 2}, new short[] {3, 4, 5}, new short[] {6, 7, 8}, new short[] {9, 10, 11}, new short[] {12, 13, 14}, new short[] {15, 16, 17}, new short[] {18, 19, 20}, new short[] {21, 22, 23}, new short[] {24, 25}}, new short[][] {new short[] {26, 27, 28}, new short[] {29, 30, 31}, new short[] {32, 33, 34}, new short[] {35, 36, 37}, new short[] {38, 39, 40}, new short[] {41, 42, 43}, new short[] {44, 45, 46}, new short[] {47, 48, 49}, new short[] {50, 51}}, new short[][] {new short[] {52}, new short[] {53}, new short[] {54}, new short[] {55}, new short[] {56}, new short[] {57}, new short[] {58}, new short[] {59}, new short[] {60}, new short[] {61}, new short[] {62}, new short[] {63}, new short[] {64}, new short[] {65}, new short[] {66}}, new short[][] {new short[] {68, 70, 72, 74, 76, 67, 69, 71, 73, 75}, new short[] {77, 79, 81, 83, 85, 78, 80, 82, 84, 86}, new short[] {87, 89, 91, 93, 95, 88, 90, 92, 94, 96}, new short[] {97, 99, 102, 104, 106, 101, 98, 100, 103, 105, 107}, new short[] {108, 109, 110, 111, 112}, new short[] {113, 116, 119, 122, 125, 114, 117, 120, 123, 126, 115, 118, 121, 124, 127}, new short[] {128, 129, 130, 131, 132}, new short[] {134, 136, 138, 133, 135, 137}, new short[] {139, 140, 141, 142, 143}, new short[] {145, 146, 147, 144}}, new short[][] {new short[] {149, 151, 153, 155, 157, 148, 150, 152, 154, 156}, new short[] {158, 160, 162, 164, 166, 159, 161, 163, 165, 167}, new short[] {168, 170, 172, 174, 176, 169, 171, 173, 175, 177}, new short[] {178, 180, 183, 185, 187, 182, 179, 181, 184, 186, 188}, new short[] {189, 190, 191, 192, 193}, new short[] {194, 197, 200, 203, 206, 195, 198, 201, 204, 207, 196, 199, 202, 205, 208}, new short[] {209, 210, 211, 212, 213}, new short[] {215, 217, 219, 214, 216, 218}, new short[] {220, 221, 222, 223, 224}, new short[] {226, 227, 228, 225}}, new short[][] {}};	// placeholder: the keys of modes 0-5 (name_str_tbl codes a key cycles through) are unknown; A-Z and a-z three to a key, one digit or sign a key, hiragana (3) and katakana (4) by consonant row with their small and voiced forms; the option page's (5) none
	private int[]	touch_pos_x							= new int[3];
	private int[]	touch_pos_y							= new int[3];

    /// <summary>
    /// Turns the first touch point into a 60-pixel target tile and sorts out what is on it: a
    /// character, a warp or a tile at or above atrWlk[1]. It asks GSYS for a route step and stores
    /// it as the next position. When mjoy is still zero, it derives direction bits from that
    /// position, so a tap drives the same movement path as held keys. A non-zero mjoy passed in
    /// cancels any pending target.
    /// </summary>
    private void touch_pos_chg_key(gameSystem.GameLib app, ref int mjoy, int spd) {
        int hitAttr;
        int targetId = -1;
        int targetX = -1;
        int targetY = -1;
        // When sys_save[KEY_DIR_14] is 1, the route-free variant handles the whole frame instead.
        if (app.sys_save[KEY_DIR_14] == 1) {
            this.touch_pos_chg_key2(app, ref mjoy, spd);
            return;
        }
        var routePos = new Pnt.Point2D(0, 0);
        // The route origin is reset only when the character stands exactly on a KEY_DIR_16 grid
        // point; mid-step positions would give a fractional tile.
        if ((app.gchr_x[app.plyIdx] % KEY_DIR_16 == 0) && (app.gchr_y[app.plyIdx] % KEY_DIR_16 == 0)) {
            this.GSYS.next_map_posi_set_old(app.gchr_x[app.plyIdx] / KEY_DIR_16, app.gchr_y[app.plyIdx] / KEY_DIR_16);
        }
        // The key is cleared every call and set again at the end only while a target remains, so a
        // stale key never outlives its target.
        app.ply_next_pos_key = 0L;
        // A flick that ended with no live touch is replayed from the last touch position, so
        // releasing a flick still acts as a tap.
        if ((this.flick_end_flg != 0) && (this.touch_pos_x[0] == -1) && (this.last_touch_pos_x[0] != -1)) {
            this.touch_pos_x[0] = this.last_touch_pos_x[0];
            this.touch_pos_y[0] = this.last_touch_pos_y[0];
        }
        // Entered either when the zoom is back at 1 while a zoomed-in target is still pending, or
        // for a fresh tap that is not part of a flick.
        if (((this.layer_zoom[1] == 1f) && (this.zoom_tx != -1)) || ((this.touch_pos_x[0] != -1) && (this.flick_start_x[0] == -1))) {
            if ((this.touch_pos_x[0] != -1) && (this.flick_start_x[0] == -1)) {
                // A fresh tap overrides any target remembered from an earlier zoomed tap.
                this.zoom_tx = this.zoom_ty = -1;
            }
            // A pending zoom target (neither -1 nor 0) is consumed only once the zoom is exactly
            // 1, and both wait counters are cleared so the route request below runs at once.
            if ((this.zoom_tx != -1) && (this.zoom_tx != 0)) {
                if (this.layer_zoom[1] == 1f) {
                    targetX = this.zoom_tx;
                    targetY = this.zoom_ty;
                    this.zoom_tx = -1;
                    this.zoom_ty = -1;
                    app.ply_next_pos_set_wait = 0;
                    this.GSYS.route_key_wait = 0;
                }
            }
            else {
                // Undoes the zoom around the point (480, 320). For example, touch x 600 at zoom 2
                // gives (600-480)/2+480 = 540; with scr_x 100 that is 640, which snaps down to
                // tile pixel 600.
                float zoomX = this.touch_pos_x[0] - 480f;
                float zoomY = this.touch_pos_y[0] - 320f;
                zoomX = zoomX / this.layer_zoom[1] + 480f;
                zoomY = zoomY / this.layer_zoom[1] + 320f;
                targetX = ((int)zoomX + app.scr_x) / 60 * 60;
                targetY = ((int)zoomY + app.scr_y) / 60 * 60;
                // While zoomed, the snapped target is also stored in zoom_tx/zoom_ty, so the first
                // branch replays it once the zoom returns to 1.
                if (this.layer_zoom[1] != 1f) {
                    this.zoom_tx = targetX;
                    this.zoom_ty = targetY;
                }
            }
            // map_hit_get takes tile indices, so the pixel target is divided by 60 here.
            hitAttr = this.map_hit_get(app, app.plyIdx, targetX / 60, targetY / 60, 0);
            // When scr_flg[KEY_DIR_23] is zero, boxes, then characters, then warps are checked;
            // otherwise only the tile attribute matters.
            if (app.scr_flg[KEY_DIR_23] == 0) {
                // A box hit takes priority; character hits are checked only if no box was found.
                targetId = this.chr_box_hit_chk(app, app.plyIdx, (short)(targetX / 60 * 60), (short)(targetY / 60 * 60));
                if (targetId == -1) {
                    targetId = this.chr_hit_chk(app, app.plyIdx, (short)(targetX / 60 * 60), (short)(targetY / 60 * 60), 0);
                    if (targetId < 0) {
                        // With no character there, a tile at or above atrWlk[1] gives no target
                        // id, and only a lower tile is searched for a warp.
                        if (hitAttr >= app.atrWlk[1]) {
                            targetId = -1;
                        }
                        else {
                            // Warp hits are encoded as 1000 plus the warp index, so warp 2 becomes
                            // target id 1002.
                            int warpIdx = this.gctrl_worp_idx_search(app, app.plyIdx, (short)(targetX / 60 * 60), (short)(targetY / 60 * 60));
                            if (warpIdx >= 0) {
                                targetId = 1000 + warpIdx;
                            }
                        }
                    }
                    else if ((app.scr_hensu[299] <= 0) && (targetId == 1)) {
                        if (hitAttr >= app.atrWlk[1]) {
                            targetId = -1;
                        }
                        else {
                            targetId = -1;
                        }
                    }
                }
            }
            else if (hitAttr >= app.atrWlk[1]) {
                // In this mode, a tile at or above atrWlk[1] is marked with id 9999 instead of a
                // character id.
                targetId = 9999;
            }
            // The current pixel position is recorded as the old position before the route query
            // uses it.
            this.GSYS.next_map_old_set(app.gchr_x[app.plyIdx], app.gchr_y[app.plyIdx]);
            // A positive ply_next_pos_set_wait skips new route queries; it is set to 8 after each
            // accepted route below.
            if (app.ply_next_pos_set_wait <= 0) {
                Pnt.Point2D nextPos = new Pnt.Point2D(0, 0);
                // Returns -1 coordinates when no route step exists; such a result falls through to
                // clearing the touch.
                nextPos = this.GSYS.next_map_posi_get(app.gchr_x[app.plyIdx], app.gchr_y[app.plyIdx], targetX, targetY, targetId);
                if ((nextPos.x != -1) && (nextPos.y != -1) && (app.ply_next_pos_wait == 0)) {
                    // Negative coordinates carry a flag. They are negated back, e.g. (-120, -180)
                    // becomes (120, 180), and the target is set with its on-screen marker hidden.
                    if (nextPos.x < 0) {
                        nextPos.x *= -1;
                        nextPos.y *= -1;
                        this.ply_next_pos_set(app, nextPos.x, nextPos.y, targetId);
                        app.ply_next_pos_disp_x = -1;
                        app.ply_next_pos_disp_y = -1;
                    }
                    else {
                        this.ply_next_pos_set(app, nextPos.x, nextPos.y, targetId);
                    }
                    targetX = nextPos.x;
                    targetY = nextPos.y;
                    // Right after the goal is set, the first step toward it replaces it as the
                    // immediate next position with id -2.
                    routePos = this.GSYS.next_map_posi_ctrl(app.gchr_x[app.plyIdx], app.gchr_y[app.plyIdx]);
                    if (routePos.x != -1) {
                        this.ply_next_pos_set(app, routePos.x, routePos.y, -2);
                    }
                    app.ply_next_pos_wait = 0;
                    app.ply_next_pos_set_wait = 8;
                }
                else {
                    // A rejected or blocked request drops every stored touch so it is not retried
                    // each frame.
                    this.touch_pos_x[0] = this.touch_pos_y[0] = this.last_touch_pos_x[0] = this.last_touch_pos_y[0] = -1;
                }
            }
            // While ply_next_pos_wait is set, route control is reset and the touch is discarded.
            if (app.ply_next_pos_wait != 0) {
                this.GSYS.route_ctrl_init(0);
                this.touch_pos_x[0] = -1;
                this.touch_pos_y[0] = -1;
            }
        }
        // A new route step is fetched either when no target is set and the character is
        // grid-aligned, or when it stands exactly on its current target.
        if ((((app.ply_next_pos_x == -1) || (app.ply_next_pos_y == -1)) && (app.gchr_x[app.plyIdx] % KEY_DIR_16 == 0) && (app.gchr_y[app.plyIdx] % KEY_DIR_16 == 0)) || ((app.ply_next_pos_x == app.gchr_x[app.plyIdx]) && (app.ply_next_pos_y == app.gchr_y[app.plyIdx]))) {
            routePos = this.GSYS.next_map_posi_ctrl(app.gchr_x[app.plyIdx], app.gchr_y[app.plyIdx]);
            if (routePos.x != -1) {
                // The step is skipped when it equals the tile the character already occupies,
                // which would produce no movement.
                if ((routePos.x != app.gchr_x[app.plyIdx] / KEY_DIR_16 * KEY_DIR_16) || (routePos.y != app.gchr_y[app.plyIdx] / KEY_DIR_16 * KEY_DIR_16)) {
                    this.ply_next_pos_set(app, routePos.x, routePos.y, -2);
                }
            }
            else {
                // With no further step, -1 coordinates with id -3 are stored.
                this.ply_next_pos_set(app, routePos.x, routePos.y, -3);
            }
        }
        // Direction bits come from the target only when no other input set mjoy and no wait is
        // pending; otherwise any target is dropped and route control is reset.
        if ((mjoy == 0) && (app.ply_next_pos_wait == 0)) {
            mjoy = this.ply_next_pos_key_get(app);
        }
        else if ((app.ply_next_pos_x != -1) || (app.ply_next_pos_y != -1)) {
            this.ply_next_pos_init(app);
            this.GSYS.route_ctrl_init(1);
        }
        // With no target left, the marker and talk id are cleared; otherwise the bits used this
        // frame are kept in ply_next_pos_key.
        if ((app.ply_next_pos_x == -1) && (app.ply_next_pos_y == -1)) {
            app.ply_next_pos_disp_x = -1;
            app.ply_next_pos_disp_y = -1;
            app.ply_next_talk_id = -1;
        }
        else {
            app.ply_next_pos_key = mjoy;
        }
    }
    /// <summary>
    /// Sets the target and its displayed marker to the same coordinates and records the talk id.
    /// All three are narrowed to short.
    /// </summary>
    private void ply_next_pos_set2(gameSystem.GameLib app, int x, int y, int talk_id) {
        app.ply_next_pos_x = (short)x;
        app.ply_next_pos_y = (short)y;
        app.ply_next_pos_disp_x = app.ply_next_pos_x;
        app.ply_next_pos_disp_y = app.ply_next_pos_y;
        app.ply_next_talk_id = (short)talk_id;
    }
    /// <summary>
    /// Shifts the target and its marker by the same pixel offset, so the marker stays on the
    /// target.
    /// </summary>
    private void ply_next_pos_add(gameSystem.GameLib app, int ofx, int ofy) {
        app.ply_next_pos_x += (short)ofx;
        app.ply_next_pos_y += (short)ofy;
        app.ply_next_pos_disp_x += (short)ofx;
        app.ply_next_pos_disp_y += (short)ofy;
    }
    /// <summary>
    /// Clears the target, marker, talk id, saved key and ply_next_move_not_cnt in one step.
    /// </summary>
    private void ply_next_pos_init2(gameSystem.GameLib app) {
        app.ply_next_pos_x = -1;
        app.ply_next_pos_y = -1;
        app.ply_next_pos_disp_x = -1;
        app.ply_next_pos_disp_y = -1;
        app.ply_next_talk_id = -1;
        app.ply_next_pos_key = 0L;
        app.ply_next_move_not_cnt = 0;
    }
    /// <summary>
    /// Builds direction bits from the distance to the target, using the character's speed as a dead
    /// zone. For example, at speed 4 a dx of 3 sets no horizontal bit, while a dx of -4 sets 128.
    /// An axis with a negative target coordinate is ignored.
    /// </summary>
    private int ply_next_pos_key_get2(gameSystem.GameLib app) {
        int key = 0;
        int moveSpd = app.gchr_spd[app.plyIdx];
        if (app.ply_next_pos_x >= 0) {
            int dx = app.ply_next_pos_x - app.gchr_x[app.plyIdx];
            if (dx <= -moveSpd) {
                key |= 128;
            }
            else if (dx >= moveSpd) {
                key |= USER_KEY_BUTTON_MAX;
            }
        }
        if (app.ply_next_pos_y >= 0) {
            int dy = app.ply_next_pos_y - app.gchr_y[app.plyIdx];
            if (dy <= -moveSpd) {
                key |= 1;
            }
            else if (dy >= moveSpd) {
                key |= 8;
            }
        }
        return key;
    }
    /// <summary>
    /// Route-free variant. The tapped tile itself becomes the target, with no zoom correction and
    /// no GSYS pathing, and each axis is driven until it is within spd of the target.
    /// </summary>
    private void touch_pos_chg_key2(gameSystem.GameLib app, ref int mjoy, int spd) {
        int hitAttr;
        int targetId = -1;
        app.ply_next_pos_key = 0L;
        if ((this.flick_end_flg != 0) && (this.touch_pos_x[0] == -1) && (this.last_touch_pos_x[0] != -1)) {
            this.touch_pos_x[0] = this.last_touch_pos_x[0];
            this.touch_pos_y[0] = this.last_touch_pos_y[0];
        }
        int targetX;
        int targetY;
        int diff;
        if ((this.touch_pos_x[0] != -1) && (this.flick_start_x[0] == -1)) {
            // Only scroll is added before snapping. Touch (250, 130) with scroll (0, 0) gives tile
            // pixel (240, 120).
            targetX = (this.touch_pos_x[0] + app.scr_x) / 60 * 60;
            targetY = (this.touch_pos_y[0] + app.scr_y) / 60 * 60;
            hitAttr = this.map_hit_get(app, app.plyIdx, targetX / 60, targetY / 60, 0);
            if (app.scr_flg[KEY_DIR_23] == 0) {
                // Unlike the routed variant, there is no box check, and a tile at or above
                // atrWlk[1] yields 9999 rather than -1 when no character is there.
                targetId = this.chr_hit_chk(app, app.plyIdx, (short)targetX, (short)targetY, 0);
                if (targetId < 0) {
                    if (hitAttr >= app.atrWlk[1]) {
                        targetId = 9999;
                    }
                    else {
                        int warpIdx = this.gctrl_worp_idx_search(app, app.plyIdx, (short)targetX, (short)targetY);
                        if (warpIdx >= 0) {
                            targetId = 1000 + warpIdx;
                        }
                    }
                }
                else if ((app.scr_hensu[299] <= 0) && (targetId == 1)) {
                    if (hitAttr >= app.atrWlk[1]) {
                        targetId = 9999;
                    }
                    else {
                        targetId = -1;
                    }
                }
            }
            else if (hitAttr >= app.atrWlk[1]) {
                targetId = 9999;
            }
            // The target is accepted only when no wait is pending; otherwise the touch is
            // discarded.
            if (app.ply_next_pos_wait == 0) {
                this.ply_next_pos_set(app, targetX, targetY, targetId);
            }
            else {
                this.touch_pos_x[0] = -1;
                this.touch_pos_y[0] = -1;
            }
        }
        // Each axis is finished separately: once its distance drops below spd it is set to -1. For
        // example, with spd 4, target x 240 and character x 238, the difference of 2 clears x.
        if (mjoy == 0) {
            if (app.ply_next_pos_x >= 0) {
                diff = app.ply_next_pos_x - app.gchr_x[app.plyIdx];
                if (diff <= -spd) {
                    mjoy = mjoy | 128;
                }
                else if (diff >= spd) {
                    mjoy = mjoy | USER_KEY_BUTTON_MAX;
                }
                else {
                    app.ply_next_pos_x = -1;
                }
            }
            if (app.ply_next_pos_y >= 0) {
                diff = app.ply_next_pos_y - app.gchr_y[app.plyIdx];
                if (diff <= -spd) {
                    mjoy = mjoy | 1;
                }
                else if (diff >= spd) {
                    mjoy = mjoy | 8;
                }
                else {
                    app.ply_next_pos_y = -1;
                }
            }
        }
        else if ((app.ply_next_pos_x != -1) || (app.ply_next_pos_y != -1)) {
            this.ply_next_pos_init2(app);
        }
        // The target counts as gone only when both axes have been cleared.
        if ((app.ply_next_pos_x == -1) && (app.ply_next_pos_y == -1)) {
            app.ply_next_pos_disp_x = -1;
            app.ply_next_pos_disp_y = -1;
            app.ply_next_talk_id = -1;
        }
        else {
            app.ply_next_pos_key = mjoy;
        }
    }
    /// <summary>
    /// Resets the name-entry menu state. A chr of -1 starts at member selection (selGrp 0); any
    /// other value goes straight to letter entry for that member's formation slot, with the stored
    /// name loaded.
    /// </summary>
    private void name_input_init(gameSystem.GameLib app, int chr) {
        app.selGrp = 0;
        app.selEqu = 0;
        app.show_chr = 0;
        app.selOpt = 0;
        app.selOptSta = 0;
        app.genCnt = 0;
        app.genFlg = 0;
        app.selUse = 0;
        app.selSys = 0;
        app.itemIdx = 0;
        app.itemIdxSta = 0;
        app.name_input_on_flg = 0;
        app.name_input_cnt = 0;
        this.shared_data.key_spr_not_draw = 1;
        // The member count is stored as sbyte and bounds the selection cursor set up next.
        app.player_max = (sbyte)this.player_num_get(app);
        this.sel_ctrl_init(app, 1, app.selEqu, app.player_max);
        app.sftKeyChg = 3;
        app.name_input_end_chk = 0;
        app.input_chr_no = (short)chr;
        if (app.input_chr_no != -1) {
            app.show_chr = (sbyte)this.btl_narabi_idx_get(app, chr);
            app.selGrp = 1;
            app.name_input_idx = 0;
            for (int idx = 0; idx < 10; idx++) {
                // Each stored name takes 10 codes of two flag bytes, low byte first, in a record
                // of 20 flags starting at 1352. Record 2 starts at 1392, so slot 3 reads flags
                // 1398 and 1399. Two 255 bytes make 0xFFFF, which narrows to short -1, the empty
                // marker.
                int flagBase = 1352 + app.scr_hensu[269 + app.show_chr] * 10 * 2;
                app.input_name[idx] = (short)((app.scr_flg[flagBase + (idx * 2)] & 255) | ((app.scr_flg[flagBase + (idx * 2) + 1] & 255) << 8));
                // The cursor counts filled slots plus the slot after any code of 67 or more,
                // because such codes occupy two slots; it ends up just past the last stored
                // character.
                if (((idx > 0) && (app.input_name[idx - 1] >= 67)) || (app.input_name[idx] != -1)) {
                    app.name_input_idx++;
                }
            }
            // The starting letter table is mode 3 when japan is set and mode 0 otherwise.
            if (japan) {
                app.name_input_mode = 3;
            }
            else {
                app.name_input_mode = 0;
            }
            // A non-zero name_input_end_chk is what lets the confirm button open the confirmation
            // question.
            app.name_input_end_chk = 1;
        }
    }
    /// <summary>
    /// One frame of the name screen as a state machine on selGrp: 0 is member choice, 1 is letter
    /// entry, 4 is the full-name notice, and any other value is a yes/no question (3 asks about
    /// leaving, 2 asks to confirm the name). Input mode 0 allows 10 slots; other modes allow
    /// KEY_DIR_4 slots and end through bcombo_name_end.
    /// </summary>
    private void name_input_ctrl(gameSystem.GameLib app, int input_mode) {
        int pos, sub, num, info, infoSub, curInfo, curInfoSub, curChr;
        int decide = 0;
        int full = 0;
        int nameMax = 10;
        if (input_mode == 0) {
            app.cptDrw |= 65536;
        }
        else {
            nameMax = KEY_DIR_4;
        }
        if (app.selGrp == 0) {
            // Touch selection works only when none of the joyCnt bits in 1225 are held. A touch on
            // a new entry moves the cursor (or decides at once in touch mode); a touch on the
            // current entry decides.
            if (((app.joyCnt & 1225) == 0) && ((app.joyTrg & 507904) != 0)) {
                pos = this.get_sc_key_idx(app.joyTrg & 507904);
                if (pos != app.show_chr) {
                    app.show_chr = (sbyte)pos;
                    if (this.touch_mode == 0) {
                        this.snd_req_sub(app, KEY_DIR_8, 1);
                    }
                    else {
                        decide = 1;
                    }
                }
                else {
                    decide = 1;
                }
            }
            // The soft key leaves the screen without entering a name and restores the key sprites.
            if ((app.joyTrg & _KEY_DIR_SOFT1) != 0) {
                this.snd_req_sub(app, KEY_DIR_9, 1);
                app.scr_hensu[276] = 1;
                app.scr_hensu[277] = 0;
                app.not_flip_cnt = 1;
                this.shared_data.key_spr_not_draw = 0;
            }
            else if (((app.joyTrg & _KEY_DIR_SELECT) != 0) || (decide == 1)) {
                this.snd_req_sub(app, KEY_DIR_9, 1);
                app.selGrp = 1;
                app.selEqu = 0;
                app.itemIdx = 0;
                app.itemIdxSta = 0;
                app.name_input_idx = 0;
                for (pos = 0; pos < 10; pos++) {
                    sub = 1352 + app.scr_hensu[269 + app.show_chr] * 10 * 2;
                    app.input_name[pos] = (short)((app.scr_flg[sub + (pos * 2)] & 255) | ((app.scr_flg[sub + (pos * 2) + 1] & 255) << 8));
                    if (((pos > 0) && (app.input_name[pos - 1] >= 67)) || (app.input_name[pos] != -1)) {
                        app.name_input_idx++;
                    }
                }
                if (japan) {
                    app.name_input_mode = 3;
                }
                else {
                    app.name_input_mode = 0;
                }
                app.name_input_end_chk = 1;
            }
            else if (app.player_max > 1) {
                app.show_chr = (sbyte)this.sel_ctrl(app);
            }
        }
        else if (app.selGrp == 1) {
            // Grid touches are read only on the letter page (selOptSta 0).
            if (((app.joyCnt & 1225) == 0) && (app.selOptSta == 0) && ((app.joyTrg & 549755797504) != 0)) {
                pos = this.get_sc_key_idx(app.joyTrg & 549755797504);
                if (pos != app.itemIdx) {
                    app.itemIdx = (sbyte)pos;
                    if (this.touch_mode == 0) {
                        this.snd_req_sub(app, KEY_DIR_8, 1);
                    }
                    else {
                        decide = 1;
                    }
                }
                else {
                    decide = 1;
                }
            }
            // pos marks a frame in which a pending letter was committed; such a frame handles no
            // other input.
            pos = 0;
            // genCnt is the commit timer started when a letter is placed. While it runs, presses
            // on the same button cycle letters in the same slot; when it reaches zero, the cursor
            // moves past the letter.
            if (app.genCnt > 0) {
                app.genCnt--;
                if (app.genCnt == 0) {
                    app.name_input_cnt = 0;
                    sub = app.input_name[app.name_input_idx];
                    if (app.name_input_idx < nameMax) {
                        app.name_input_idx++;
                        // A code of 67 or more takes two slots, so index 3 holding code 70 moves
                        // the cursor to 5.
                        if (sub >= 67) {
                            app.name_input_idx++;
                        }
                    }
                    if ((app.selOptSta == 0) && (app.name_input_idx > 0)) {
                        app.name_input_end_chk = 1;
                    }
                    pos = 1;
                }
            }
            if (pos == 0) {
                // On the letter page the soft key asks about leaving (input mode 0) or ends the
                // entry (other modes). On the option page it closes the page and restores the
                // saved cursor and mode.
                if ((app.joyTrg & _KEY_DIR_SOFT1) != 0) {
                    if (input_mode == 0) {
                        this.snd_req_sub(app, KEY_DIR_9, 1);
                    }
                    if (app.selOptSta == 0) {
                        if (input_mode == 0) {
                            app.selGrp = 3;
                            app.selAsk = 1;
                            app.name_input_end_chk = 0;
                        }
                        else {
                            app.not_flip_cnt = 1;
                            app.bcombo_name_end = 1;
                        }
                    }
                    else {
                        app.genFlg = 0;
                        app.selOptSta = 0;
                        app.itemIdx = app.menu_csr;
                        app.itemIdxSta = 0;
                        app.name_input_mode = (short)app.menu_idx_start;
                        if (app.name_input_idx > 0) {
                            app.name_input_end_chk = 1;
                        }
                    }
                }
                else if ((app.genFlg != 0) && ((app.joyCnt & DEF_KEY_MOVE) != 0)) {
                    // From genFlg 1, bit 128 moves to the side button selUse 2 and bit 64 returns
                    // to grid cell 9.
                    if (app.genFlg == 1) {
                        if ((app.joyCnt & 128) != 0) {
                            app.selUse = 2;
                            app.genFlg = 2;
                            this.snd_req_sub(app, KEY_DIR_8, 1);
                        }
                        else if ((app.joyCnt & 64) != 0) {
                            app.itemIdx = 9;
                            app.genFlg = 0;
                            this.snd_req_sub(app, KEY_DIR_8, 1);
                        }
                    }
                    else {
                        // Bits 1 and 8 cycle selUse through 0 to 2 with wraparound, so moving from
                        // 0 with bit 1 gives 2.
                        if ((app.joyCnt & 1) != 0) {
                            app.selUse--;
                            if (app.selUse < 0) {
                                app.selUse = 2;
                            }
                        }
                        else if ((app.joyCnt & 8) != 0) {
                            app.selUse++;
                            if (app.selUse >= 3) {
                                app.selUse = 0;
                            }
                        }
                        else if ((app.joyCnt & 128) != 0) {
                            // Bit 128 returns to the grid at 3*(selUse+2)-1; selUse 1 gives cell
                            // 8.
                            app.itemIdx = 3 * (app.selUse + 2) - 1;
                            app.genFlg = 0;
                        }
                        else if (app.selUse == 2) {
                            app.selUse = 3;
                            app.genFlg = 1;
                        }
                        else {
                            // Any other movement returns to the grid at 3*(selUse+1); selUse 0
                            // gives cell 3.
                            app.itemIdx = 3 * (app.selUse + 1);
                            app.genFlg = 0;
                        }
                        this.snd_req_sub(app, KEY_DIR_8, 1);
                    }
                }
                else if (app.selOptSta == 0) {
                    if (((app.joyTrg & _KEY_DIR_SELECT) != 0) || (decide != 0)) {
                        // The grid has 5 columns. Column 0 holds mode buttons in rows 0 to 2 and
                        // delete in row 3; column 4 holds further mode buttons and, from row 3 on,
                        // confirm. Columns 1 to 3 hold letters. For example, cell 10 is column 0,
                        // row 2, which selects mode 2.
                        pos = app.itemIdx % 5;
                        if (pos == 0) {
                            sub = app.itemIdx / 5;
                            if (sub < 3) {
                                app.name_input_mode = (short)sub;
                                this.snd_req_sub(app, KEY_DIR_9, 1);
                                app.name_input_on_flg = 1;
                            }
                            else if ((sub == 3) && (app.name_input_idx > 0)) {
                                if (app.genCnt == 0) {
                                    app.name_input_idx--;
                                    app.input_name[app.name_input_idx] = -1;
                                    if ((app.name_input_idx > 0) && (app.input_name[app.name_input_idx - 1] >= 67)) {
                                        app.name_input_idx--;
                                        app.input_name[app.name_input_idx] = -1;
                                    }
                                }
                                else {
                                    app.genCnt = 0;
                                    app.input_name[app.name_input_idx] = -1;
                                }
                                // An empty name disables the confirm button.
                                if (app.name_input_idx == 0) {
                                    app.name_input_end_chk = 0;
                                }
                                this.snd_req_sub(app, KEY_DIR_9, 1);
                                app.name_input_on_flg = 1;
                            }
                        }
                        else if (pos == 4) {
                            sub = app.itemIdx / 5;
                            if (sub < 3) {
                                // pos briefly holds the previous mode, saved in menu_idx_start so
                                // closing the option page can restore it.
                                pos = app.name_input_mode;
                                app.name_input_mode = (short)(sub + 3);
                                this.snd_req_sub(app, KEY_DIR_9, 1);
                                app.name_input_on_flg = 1;
                                // Row 2 of column 4 opens the option page (selOptSta 1), saving
                                // the grid cursor in menu_csr.
                                if (sub == 2) {
                                    app.selOptSta = 1;
                                    app.menu_csr = app.itemIdx;
                                    app.itemIdx = 0;
                                    app.selOpt = 0;
                                    app.menu_idx_start = pos;
                                    app.name_input_on_flg = 0;
                                    app.name_input_end_chk = 0;
                                }
                            }
                            else if (app.name_input_end_chk != 0) {
                                this.snd_req_sub(app, KEY_DIR_9, 1);
                                app.selGrp = 2;
                                app.selAsk = 1;
                            }
                        }
                        else {
                            // The letter button index is row*3 + column-1. Cell 13 is row 2,
                            // column 3, giving button 8.
                            pos = app.itemIdx / 5;
                            sub = app.itemIdx % 5 - 1;
                            pos = pos * 3 + sub;
                            num = this.name_input_btn_tbl[app.name_input_mode].Length;
                            full = 0;
                            // A button beyond the current table, an entry starting with -1 in mode
                            // 2, or a button at or past KEY_DIR_1 in mode 5 is treated as empty,
                            // and the press does nothing.
                            if (((app.name_input_mode == 0) && (pos >= num)) || ((app.name_input_mode == 1) && (pos >= num)) || ((app.name_input_mode == 2) && ((pos >= num) || (this.name_input_btn_tbl[app.name_input_mode][pos][0] == -1))) || ((app.name_input_mode >= 3) && (app.name_input_mode < 5) && (pos >= num)) || ((app.name_input_mode == 5) && (pos >= KEY_DIR_1))) {
                                full = 1;
                            }
                            if (full == 0) {
                                // Modes below 3 need one free slot; modes 3 and up need two.
                                if (((app.name_input_mode < 3) && (app.name_input_idx < nameMax)) || ((app.name_input_mode >= 3) && ((app.name_input_idx + 1) < nameMax))) {
                                    num = this.name_input_btn_tbl[app.name_input_mode][pos].Length;
                                    curInfoSub = curInfo = -1;
                                    curChr = app.input_name[app.name_input_idx];
                                    if (curChr != -1) {
                                        curInfo = this.get_input_info(app, curChr, out curInfoSub);
                                    }
                                    // An empty slot starts at the button's first letter. In modes
                                    // below 3, a wide first letter in the last slot counts as no
                                    // room.
                                    if (curChr == -1) {
                                        app.name_input_cnt = 0;
                                        if ((app.name_input_mode < 3) && (this.name_input_btn_tbl[app.name_input_mode][pos][app.name_input_cnt] >= 67) && ((app.name_input_idx + 1) >= nameMax)) {
                                            full = 1;
                                        }
                                    }
                                    else {
                                        // The cycle index is reset when it exceeds the length of
                                        // the button now pressed.
                                        if (app.name_input_cnt >= num) {
                                            app.name_input_cnt = 0;
                                        }
                                        info = this.get_input_info(app, this.name_input_btn_tbl[app.name_input_mode][pos][app.name_input_cnt], out infoSub);
                                        // When the pending letter belongs to the same button
                                        // group, as reported by get_input_info (and that group is
                                        // not 2 or 5), the next letter of the button replaces it
                                        // cyclically. Otherwise the cycle restarts and room is
                                        // checked from the cursor position after the pending
                                        // letter.
                                        if ((info != 2) && (info != 5) && (curInfo == info) && (infoSub == curInfoSub)) {
                                            app.name_input_cnt++;
                                            if (app.name_input_cnt >= num) {
                                                app.name_input_cnt = 0;
                                            }
                                        }
                                        else {
                                            app.name_input_cnt = 0;
                                            num = app.name_input_idx;
                                            if (num < nameMax) {
                                                num++;
                                                if (curChr >= 67) {
                                                    num++;
                                                }
                                            }
                                            if ((num >= nameMax) || ((this.name_input_btn_tbl[app.name_input_mode][pos][app.name_input_cnt] >= 67) && ((num + 1) >= nameMax))) {
                                                full = 1;
                                            }
                                        }
                                    }
                                    if (full == 0) {
                                        // A wide code also clears the following slot, which it
                                        // occupies.
                                        app.input_name[app.name_input_idx] = this.name_input_btn_tbl[app.name_input_mode][pos][app.name_input_cnt];
                                        if (app.input_name[app.name_input_idx] >= 67) {
                                            app.input_name[app.name_input_idx + 1] = -1;
                                        }
                                        this.snd_req_sub(app, KEY_DIR_9, 1);
                                        // The commit timer restarts with each placed or cycled
                                        // letter.
                                        app.genCnt = KEY_DIR_6;
                                        app.name_input_on_flg = 1;
                                    }
                                    else {
                                        // With no room, the full-name notice (selGrp 4) is shown
                                        // and confirming is disabled.
                                        this.snd_req_sub(app, KEY_DIR_9, 1);
                                        app.selGrp = 4;
                                        app.name_input_end_chk = 0;
                                    }
                                }
                                else {
                                    this.snd_req_sub(app, KEY_DIR_9, 1);
                                    app.selGrp = 4;
                                    app.name_input_end_chk = 0;
                                }
                            }
                        }
                    }
                    else {
                        // Grid navigation moves the cursor across the 5 columns. Outside japan, it
                        // is suppressed in column 4 while bit 1 or 8 is held.
                        pos = app.itemIdx;
                        if (japan || (pos % 5 != 4) || ((app.joyCnt & 9) == 0)) {
                            this.item_csr_ctrl(app, 5, KEY_DIR_11, 5);
                            sub = pos / 5;
                            num = pos % 5;
                            if (japan) {
                                // In columns 0 and 4, bit 1 from row 4 moves up one row, and bit 8
                                // from row 4 wraps to the top of that column (cell 0 or 4).
                                if (num == 0) {
                                    if (((app.joyCnt & 1) != 0) && ((app.itemIdx / 5) == 4)) {
                                        app.itemIdx -= 5;
                                    }
                                    else if (((app.joyCnt & 8) != 0) && ((app.itemIdx / 5) == 4)) {
                                        app.itemIdx = 0;
                                    }
                                }
                                else if (num == 4) {
                                    if (((app.joyCnt & 1) != 0) && ((app.itemIdx / 5) == 4)) {
                                        app.itemIdx -= 5;
                                    }
                                    else if (((app.joyCnt & 8) != 0) && ((app.itemIdx / 5) == 4)) {
                                        app.itemIdx = 4;
                                    }
                                }
                                else if (sub == 4) {
                                    // In row 4, bit 128 from column 0 jumps to column 3, and bit
                                    // 64 from column 4 to column 1; cell 20 becomes 23.
                                    if (((app.joyCnt & 128) != 0) && ((app.itemIdx % 5) == 0)) {
                                        app.itemIdx = app.itemIdx / 5 * 5 + 3;
                                    }
                                    else if (((app.joyCnt & 64) != 0) && ((app.itemIdx % 5) == 4)) {
                                        app.itemIdx = app.itemIdx / 5 * 5 + 1;
                                    }
                                }
                            }
                            else if (num == 0) {
                                if (((app.joyCnt & 1) != 0) && ((app.itemIdx / 5) == 4)) {
                                    app.itemIdx -= 5;
                                }
                                else if (((app.joyCnt & 8) != 0) && ((app.itemIdx / 5) == 4)) {
                                    app.itemIdx = 0;
                                }
                            }
                            else if (sub == 4) {
                                if (((app.joyCnt & 128) != 0) && ((app.itemIdx % 5) == 0)) {
                                    app.itemIdx = app.itemIdx / 5 * 5 + 3;
                                }
                                else if (((app.joyCnt & 64) != 0) && ((app.itemIdx % 5) == 4)) {
                                    app.itemIdx = app.itemIdx / 5 * 5 + 1;
                                }
                            }
                            else if (((app.joyCnt & 128) != 0) && ((app.itemIdx % 5) == 4)) {
                                app.itemIdx = KEY_DIR_5;
                            }
                            else if (((app.joyCnt & 64) != 0) && ((app.itemIdx % 5) == 4)) {
                                if ((app.itemIdx / 5) == 4) {
                                    app.itemIdx = app.itemIdx / 5 * 5 + 1;
                                }
                                else {
                                    app.itemIdx = KEY_DIR_5;
                                }
                            }
                        }
                    }
                }
                else {
                    // Option page: touches pick either a side button (genFlg 1 while _KEY_DIR_3 is
                    // held, otherwise 2) or a grid cell, offset by 4 from the touch index.
                    if ((app.joyCnt & 1225) == 0) {
                        if ((app.joyTrg & 245760) != 0) {
                            app.selUse = this.get_sc_key_idx(app.joyTrg & 245760);
                            decide = 1;
                            if ((app.joyCnt & _KEY_DIR_3) != 0) {
                                app.genFlg = 1;
                            }
                            else {
                                app.genFlg = 2;
                            }
                        }
                        else if ((app.joyTrg & 8589672448) != 0) {
                            app.itemIdx = this.get_sc_key_idx(app.joyTrg & 8589672448) - 4;
                            app.genFlg = 0;
                            decide = 1;
                        }
                    }
                    if (((app.joyTrg & _KEY_DIR_SELECT) != 0) || (decide != 0)) {
                        if (app.genFlg == 0) {
                            // Option letters always need two free slots, and a -1 is written after
                            // each one.
                            if ((app.name_input_idx + 1) < nameMax) {
                                pos = app.selSys + app.itemIdx;
                                app.name_input_cnt = 0;
                                // The entry is selSys + cursor in table name_input_mode + selOpt;
                                // an index past the table end is ignored.
                                if (pos < this.name_input_btn_tbl[app.name_input_mode + app.selOpt].Length) {
                                    app.input_name[app.name_input_idx] = this.name_input_btn_tbl[app.name_input_mode + app.selOpt][pos][app.name_input_cnt];
                                    app.input_name[app.name_input_idx + 1] = -1;
                                    this.snd_req_sub(app, KEY_DIR_9, 1);
                                    app.genCnt = KEY_DIR_6;
                                    app.name_input_on_flg = 1;
                                }
                            }
                            else {
                                this.snd_req_sub(app, KEY_DIR_9, 1);
                                app.selGrp = 4;
                            }
                            app.genFlg = 0;
                        }
                        else {
                            this.snd_req_sub(app, KEY_DIR_9, 1);
                            // Side buttons: selUse 0 pages back by KEY_DIR_1 (wrapping to
                            // KEY_DIR_16), 1 pages forward (wrapping to 0 at KEY_DIR_31), 2 closes
                            // the page and restores the cursor and mode, and 3 deletes like the
                            // grid delete.
                            if (app.selUse == 0) {
                                app.selSys -= KEY_DIR_1;
                                if (app.selSys < 0) {
                                    app.selSys = KEY_DIR_16;
                                }
                                app.name_input_on_flg = 1;
                            }
                            else if (app.selUse == 1) {
                                app.selSys += KEY_DIR_1;
                                if (app.selSys >= KEY_DIR_31) {
                                    app.selSys = 0;
                                }
                                app.name_input_on_flg = 1;
                            }
                            else if (app.selUse == 2) {
                                app.genFlg = 0;
                                app.selOptSta = 0;
                                app.itemIdx = app.menu_csr;
                                app.selSys = 0;
                                app.name_input_mode = (short)app.menu_idx_start;
                                if (app.name_input_idx > 0) {
                                    app.name_input_end_chk = 1;
                                }
                            }
                            else if (app.name_input_idx > 0) {
                                if (app.genCnt == 0) {
                                    app.name_input_idx--;
                                    app.input_name[app.name_input_idx] = -1;
                                    if ((app.name_input_idx > 0) && (app.input_name[app.name_input_idx - 1] >= 67)) {
                                        app.name_input_idx--;
                                        app.input_name[app.name_input_idx] = -1;
                                    }
                                }
                                else {
                                    app.genCnt = 0;
                                    app.input_name[app.name_input_idx] = -1;
                                }
                                app.name_input_on_flg = 1;
                            }
                        }
                    }
                    else {
                        pos = app.itemIdx;
                        // 3-column navigation. Leaving column 0 with bit 128 enters the side
                        // column at selUse 3. Leaving column 2 with bit 64 picks selUse by row:
                        // rows 0 and 1 give 0, row 2 gives 1, and rows 3 and up give 2.
                        this.item_csr_ctrl(app, 5, KEY_DIR_1, 3);
                        if ((((app.joyCnt & 128) != 0) && ((pos % 3) == 0)) || (((app.joyCnt & 64) != 0) && ((pos % 3) == 2))) {
                            if ((pos % 3) == 0) {
                                app.genFlg = 1;
                                app.selUse = 3;
                            }
                            else {
                                app.genFlg = 2;
                                if ((pos / 3) < 2) {
                                    app.selUse = 0;
                                }
                                else if ((pos / 3) >= 3) {
                                    app.selUse = 2;
                                }
                                else {
                                    app.selUse = 1;
                                }
                            }
                        }
                    }
                }
            }
        }
        else if (app.selGrp == 4) {
            // Any trigger bit in 17664 dismisses the full-name notice and returns to letter entry.
            if ((app.joyTrg & 17664) != 0) {
                this.snd_req_sub(app, KEY_DIR_9, 1);
                app.selGrp = 1;
                if (app.name_input_idx > 0) {
                    app.name_input_end_chk = 1;
                }
            }
        }
        else {
            // Yes/no question: selAsk 1 is taken as yes when the decision did not come from the
            // soft key.
            if (((app.joyCnt & 1225) == 0) && ((app.joyTrg & 49152) != 0)) {
                pos = this.get_sc_key_idx(app.joyTrg & 49152);
                if (pos != app.selAsk) {
                    app.selAsk = (sbyte)pos;
                    if (this.touch_mode == 0) {
                        this.snd_req_sub(app, KEY_DIR_8, 1);
                    }
                    else {
                        decide = 1;
                    }
                }
                else {
                    decide = 1;
                }
            }
            if (((app.joyTrg & 1280) != 0) || (decide != 0)) {
                this.snd_req_sub(app, KEY_DIR_9, 1);
                if (((app.joyTrg & _KEY_DIR_SOFT1) == 0) && (app.selAsk == 1)) {
                    // Confirming the leave question returns to member choice when no member was
                    // preset; otherwise it leaves the screen.
                    if (app.selGrp == 3) {
                        if (app.input_chr_no == -1) {
                            app.selGrp = 0;
                            app.name_input_end_chk = 0;
                        }
                        else {
                            app.scr_hensu[276] = 1;
                            app.scr_hensu[277] = 0;
                            app.not_flip_cnt = 1;
                            this.shared_data.key_spr_not_draw = 0;
                            app.sftKeyChg = 0;
                        }
                    }
                    else if (input_mode == 0) {
                        System.Text.StringBuilder name = new System.Text.StringBuilder();
                        for (pos = 0; pos < nameMax; pos++) {
                            if (app.input_name[pos] != -1) {
                                name.Append(this.name_str_tbl[app.input_name[pos]].ToString());
                                if (app.input_name[pos] >= 67) {
                                    pos++;
                                }
                            }
                        }
                        this.name_data_set(app, name.ToString(), app.scr_hensu[269 + app.show_chr]);
                        this.name_str_set(app, app.scr_hensu[269 + app.show_chr]);
                        // Without a preset member, the screen restarts at member choice for the
                        // next name.
                        if (app.input_chr_no == -1) {
                            this.name_input_init(app, -1);
                        }
                        else {
                            app.scr_hensu[276] = 1;
                            app.scr_hensu[277] = 0;
                            app.not_flip_cnt = 1;
                            this.shared_data.key_spr_not_draw = 0;
                            app.sftKeyChg = 0;
                        }
                    }
                    else {
                        app.not_flip_cnt = 1;
                    }
                }
                else {
                    // Answering no, or deciding with the soft key, returns to letter entry.
                    app.selGrp = 1;
                    if (app.name_input_idx > 0) {
                        app.name_input_end_chk = 1;
                    }
                }
            }
            else if ((app.joyCnt & 192) != 0) {
                this.snd_req_sub(app, KEY_DIR_8, 1);
                // Addition binds tighter than &, so (selAsk+1)&1 toggles between 0 and 1.
                app.selAsk = app.selAsk + 1 & 1;
            }
        }
    }
}
