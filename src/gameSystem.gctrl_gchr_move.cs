/*
 * Moves one grid character a step at a time on a map whose cells are 60 units wide, split into
 * sub-steps of 60/cel_move_cnt units. gctrl_gchr_move does the main work: it resolves the
 * direction code and snaps speed and step size to the sub-step grid, then computes the target and
 * tests it with mov_hit_chk. When the target is blocked it tries a corner slide through
 * chr_nuru_move_chk. It then either stores the target in gchr_object_x/y or handles the blocked
 * case: bounce, reverse, trap, jump, turning a bumped character aside or pushing a block. The
 * smaller helpers test footprints, snap positions, check heights, swap dice images and gate touch
 * movement, all through per-character arrays in app indexed by character number.
 */
using UnityEngine;

public partial class gameSystem {
	private int	move_time_cnter;
	private int	move_time_cnter_w;
	private sbyte[][]	saikoro_ptn_chg_tbl					= {};

    /// <summary>
    /// 霧表示 XYのみ
    /// </summary>
    private int kakoi_wlk_chk(GameLib app, int mx, int my) {
        // Walks the kakoi_num list and turns each character's pixel position and size into cells
        // by dividing by 60; the first footprint that covers (mx,my) decides the result, so
        // overlapping footprints resolve in list order. Example: a footprint at (120,180) of size
        // 180x180 covers cells x 2..4 and y 3..5, so cell (3,5) gives 1, cell (2,3) gives 0, and a
        // cell outside every footprint gives -1.
        int	i, mx1, my1, sx, sy;
        for (i = 0; i < app.kakoi_cnt; i++) {
            mx1 = app.gchr_x[app.kakoi_num[i]] / 60;
            my1 = app.gchr_y[app.kakoi_num[i]] / 60;
            sx = app.gchr_atr_size_x[app.kakoi_num[i]] / 60;
            sy = app.gchr_atr_size_y[app.kakoi_num[i]] / 60;
            if ((mx >= mx1 && mx < (mx1 + sx)) && (my >= my1 && my < (my1 + sy))) {
                // Inside a covering footprint, only the cell one column right of and two rows
                // below its top-left cell counts as walkable; every other covered cell is refused.
                if (mx == mx1+1 && my == my1+2) {
                    return 1; //移動OK
                } else {
                    return 0; //移動NG
                }
            }
        }
        return -1; //対象外
    }

    /// <summary>
    /// 足場相対位置補正
    /// 3D移動モデルのX,Zを60ドット単位補正
    /// </summary>
    private void airship_ori_pos_hosei(GameLib app) {
        // Snaps the player's centre down to the origin of its 60-unit cell. Example: x=130 and
        // width 60 give a centre of 160, and 160/60=2, so the result is 120. Y is done the same
        // way.
        app.air_ship_obj_x = (short)(((app.gchr_x[app.plyIdx]+app.gchr_atr_size_x[app.plyIdx]/2)/60)*60);
        app.air_ship_obj_y = (short)(((app.gchr_y[app.plyIdx]+app.gchr_atr_size_y[app.plyIdx]/2)/60)*60);
    }

    /// <summary>
    /// 飛行船底面部分の静止過剰処理
    /// </summary>
    private bool airship_top_chk(GameLib app, int num) {
        bool atop = false;
        // The player and other characters use different tests against the same KEY_DIR_SHARP
        // threshold. For the player, the result comes from a script flag and the air_ship_ofy
        // offset; for anyone else, from image 109 and its height.
        if (num == app.plyIdx) {
            if ( app.scr_flg[gameSystem.KEY_DIR_23] == 2 && app.air_ship_ofy >= gameSystem.KEY_DIR_SHARP ) {
                //飛行船＋ドクロクエスチョン
                atop = true;
            }	
        } else{
            // gchr_z is stored as fixed point with 4096 per unit, so a z of 8192 compares as 2.0.
            if ( app.gchr_image_num[num] == 109 && app.gchr_z[num] / 4096f >= gameSystem.KEY_DIR_SHARP ) {
                //飛行船のみ
                atop = true;
            }	
        }	
        return atop;
    }
    
    private void sai_change_set(GameLib app, int num) {
        int i, j;
        // The row comes from gchr_spc minus 5 and is not range-checked, so gchr_spc must be at
        // least 5 and inside the table. The column comes from the image number minus 87; an
        // out-of-range column falls back to 0. Example: image 89 uses column 2, while image 80
        // gives -7 and uses column 0.
        i = app.gchr_spc[num] - 5;
        j = app.gchr_image_num[num] - 87;
        if ( j < 0 || j >= saikoro_ptn_chg_tbl[i].Length ) {
            j = 0;
        }
        app.gchr_image_num[num] = saikoro_ptn_chg_tbl[i][j];
    }

    private int touch_mov_cel_chk(GameLib app, int num, int movflg) {
        int tmcc = 0;
        // A nonzero sys_save entry turns touch-cell movement off for everyone.
        if ( app.sys_save[gameSystem.KEY_DIR_14] != 0 ) {
            return 0;
        }
        // Touch movement applies only to characters 0 and 1, when no message wait is running and
        // both ply_next_pos coordinates are set to something other than -1.
        if ( num < 2 && movflg!=4 && app.scr_msg_wait == 0 && app.ply_next_pos_x!=-1 && app.ply_next_pos_y!=-1 ) {
            tmcc = 1;
        }
        return tmcc;
    }

    /// <summary>
    /// 移動
    /// </summary>
    private int gctrl_gchr_move(GameLib app, int num, sbyte code, short movesize, int flg, int speed, int chrSiz) {
        // The low nibble of code picks the direction: 0 right, 1 up, 2 left, 3 down, and 4 to 7
        // diagonals. Y grows downward, since up subtracts from y.
        int		j,k,m;
        int		atrWlk, flr0; 
        short	new_x, new_y;
        short	msc;
        short	chk_rx, chk_ry, chk_cx, chk_cy, chk_nx, chk_ny;
        // Keeps the direction code apart from code, because code is later folded from a diagonal
        // to a horizontal facing; a negative code is first resolved to the previous move. This
        // value indexes nuru_chk_tbl and feeds the hit tests.
        sbyte	msc_ori = code;
        sbyte	bnd_muki;
        int		adx = 0;
        int		chk_chr;
        int		gcc_flag;
        int		touch_log;
        int		ply_ke_type;

        if (num==0){
            move_time_cnter_w = move_time_cnter;
        }
        gcc_flag = 0;
        if ( (app.gchr_flg[num] & 0x408) != 0 ) {
            gcc_flag = 1;
        }
        if ( num < 2) {
            player_move_flg = 1;
        }
        touch_log = 0;
        // For characters 0 and 1, a lock wait of -1 is replaced by 6 before movement starts.
        if ( num < 2 && app.chr_ptn_lock_wait[num] == -1 ) {
            app.chr_ptn_lock_wait[num] = 6;		//誤差対策
        }
        msc = 0;
        // A negative code repeats the last stored direction. The value -2 also zeroes size and
        // speed, so the character only keeps its facing and does not move.
        if ( code < 0 ) {
            if ( code == -2 ) {
                movesize = 0;
                speed = 0;
            }
            code = app.gchr_old_move[num]; 
            msc_ori = code;
        }
        app.gchr_spd[num] = (short)speed;
        app.gchr_move_muki[num] = (sbyte)(code & 0x0F);
        //移動可能なタイルか
        new_x = app.gchr_x[num];
        new_y = app.gchr_y[num];
        // In touch mode the step becomes KEY_DIR_16 and the start position is floored to a
        // multiple of it before anything else is computed.
        if ( touch_mov_cel_chk(app,num,0)!=0 ) {
            movesize = gameSystem.KEY_DIR_16;
            new_x = (short)(new_x/gameSystem.KEY_DIR_16*gameSystem.KEY_DIR_16);
            new_y = (short)(new_y/gameSystem.KEY_DIR_16*gameSystem.KEY_DIR_16);
        }
        // flr0 is the map attribute of the cell under a point offset KEY_DIR_16 into the
        // character. It is compared later with the atrWlk thresholds to decide about fast probes
        // and slides.
        flr0 = map_hit_get( app, num, ((new_x+gameSystem.KEY_DIR_16) / 60), ((new_y+gameSystem.KEY_DIR_16) / 60), 0);
        app.now_worp_hit = 0;
        if (num == app.plyIdx){
            //ワープキー設置フラグ
            if (gctrl_ex_worp_hit_chk(app, num, new_x, new_y) == 0) {
                app.now_worp_hit = 1;
            }
        }
        chk_nx = chk_ny = 0;
        app.nuru_xw = app.nuru_yw = -1;
        m = 0;
        ply_ke_type = 0;
        // With zero speed or step nothing moves, because the move block below needs speed != 0;
        // only the facing and the stored speed change.
        if ( speed == 0 || movesize == 0 ) {
            speed = movesize = 0;

        } else if ( touch_log==0 && flg!=4 && movesize == speed ) {
            // When size equals speed, both are rounded up to a multiple of the sub-step. Example:
            // cel_move_cnt 4 gives a sub-step of 15, so 20 becomes (20+14)/15*15 = 30.
            speed =  movesize = (short)(((movesize+(60/cel_move_cnt)-1)/(60/cel_move_cnt))*(60/cel_move_cnt));
        }

        if ( app.move_masu_flg == 0 && flg!=4 && touch_mov_cel_chk(app,num,0)==0) {
            // A speed that is not a multiple of the sub-step is handled in two steps. The step is
            // rounded up to the sub-step, then speed becomes that step divided by the number of
            // frames, rounded up. Example with sub-step 15 and speed 10: movesize is 15,
            // j=(15+9)/10=2, and speed becomes 15/2=7.
            if( (speed%(60/cel_move_cnt)) != 0 ) {
                movesize = (short)(((speed+(60/cel_move_cnt)-1)/(60/cel_move_cnt))*(60/cel_move_cnt));
                j=(movesize + speed - 1)/speed ;
                speed = (short)( movesize / j );
            } else {
                movesize = (short)speed;
            }
        }

        // The target is computed only when code lacks the KEY_DIR_2 bit; otherwise new_x/new_y
        // stay at the start position.
        if ( ( code & gameSystem.KEY_DIR_2 ) == 0 ) {			//方向keyが押されているとき
            if (num < 2) {
                app.ply_fmov_muki[num] = code;
                if (num == app.ply_sub_num) {
                    //移動補正フラグon→スピードは１マス仕様にあわせて予め移動しない
                    if (app.ply_spd_chg[num] != 0 && (app.scr_hensu[3700] & 0x0002)!=0 && (app.scr_hensu[3700]&0x80) != 0) {
                            movesize = (short)(app.ply_spd_chg[num]);
                            speed =  (short)(app.ply_spd_chg[num]);
                    }
                }
            }
            // chk_nx/chk_ny collect the raw offset for each direction. When snapping applies, the
            // axis being moved in the positive direction rounds up and the others round down, so
            // the snapped target never lags behind the direction of travel. Example: x=100 moving
            // right by 15 with sub-step 15 gives 115, which rounds up to 120.
            switch( code ){
            case 0:
                new_x += movesize;
                chk_nx += movesize;
                if (gcc_flag != 0 || (app.move_masu_flg == 2 && num < 2) || (touch_log != 0 && num == app.plyIdx)) {
                    new_x = (short)((((new_x+(60/cel_move_cnt)-1)/(60/cel_move_cnt))*(60/cel_move_cnt)));
                    new_y = (short)(((new_y/(60/cel_move_cnt))*(60/cel_move_cnt)));
                }
                break;
            case 1:
                new_y -= movesize;
                chk_ny -= movesize;
                if (gcc_flag != 0 || (app.move_masu_flg == 2 && num < 2) || (touch_log != 0 && num == app.plyIdx)) {
                    new_x = (short)(((new_x/(60/cel_move_cnt))*(60/cel_move_cnt)));
                    new_y = (short)(((new_y/(60/cel_move_cnt))*(60/cel_move_cnt)));
                }
                break;
            case 2:
                new_x -= movesize;
                chk_nx -= movesize;
                if (gcc_flag != 0 || (app.move_masu_flg == 2 && num < 2) || (touch_log != 0 && num == app.plyIdx)) {
                    new_x = (short)(((new_x/(60/cel_move_cnt))*(60/cel_move_cnt)));
                    new_y = (short)(((new_y/(60/cel_move_cnt))*(60/cel_move_cnt)));
                }
                break;
            case 3:
                new_y += movesize;
                chk_ny += movesize;
                if (gcc_flag != 0 || (app.move_masu_flg == 2 && num < 2) || (touch_log != 0 && num == app.plyIdx)) {
                    new_x = (short)(((new_x/(60/cel_move_cnt))*(60/cel_move_cnt)));
                    new_y = (short)((((new_y+(60/cel_move_cnt)-1)/(60/cel_move_cnt))*(60/cel_move_cnt)));
                }
                break;
            case 4:
                new_x += movesize;
                new_y -= movesize;
                chk_nx += movesize;
                chk_ny -= movesize;
                // Diagonals fold code to 0 or 2. The facing and the stored old move are
                // horizontal, while both axes still move.
                code = 0;
                if (gcc_flag != 0 || (app.move_masu_flg == 2 && num < 2) || (touch_log != 0 && num == app.plyIdx)) {
                    new_x = (short)((((new_x+(60/cel_move_cnt)-1)/(60/cel_move_cnt))*(60/cel_move_cnt)));
                    new_y = (short)(((new_y/(60/cel_move_cnt))*(60/cel_move_cnt)));
                }
                break;
            case 5:
                new_x -= movesize;
                new_y -= movesize;
                chk_nx -= movesize;
                chk_ny -= movesize;
                code = 2;
                if (gcc_flag != 0 || (app.move_masu_flg == 2 && num < 2) || (touch_log != 0 && num == app.plyIdx)) {
                    new_x = (short)(((new_x/(60/cel_move_cnt))*(60/cel_move_cnt)));
                    new_y = (short)(((new_y/(60/cel_move_cnt))*(60/cel_move_cnt)));
                }
                break;
            case 6:
                new_x -= movesize;
                new_y += movesize;
                chk_nx -= movesize;
                chk_ny += movesize;
                code = 2;
                if (gcc_flag != 0 || (app.move_masu_flg == 2 && num < 2) || (touch_log != 0 && num == app.plyIdx)) {
                    new_x = (short)(((new_x/(60/cel_move_cnt))*(60/cel_move_cnt)));
                    new_y = (short)((((new_y+(60/cel_move_cnt)-1)/(60/cel_move_cnt))*(60/cel_move_cnt)));
                }
                break;
            case 7:
                new_x += movesize;
                new_y += movesize;
                chk_nx += movesize;
                chk_ny += movesize;
                if (gcc_flag != 0 || (app.move_masu_flg == 2 && num < 2) || (touch_log != 0 && num == app.plyIdx)) {
                    new_x = (short)((((new_x+(60/cel_move_cnt)-1)/(60/cel_move_cnt))*(60/cel_move_cnt)));
                    new_y = (short)((((new_y+(60/cel_move_cnt)-1)/(60/cel_move_cnt))*(60/cel_move_cnt)));
                }
                code = 0;
                break;
            }
        }
        //移動補正フラグon→スピードは１マス仕様にあわせて中途半端な数字だったら調整
        if ( num < 2 && app.ply_spd_chg[num]!=0 && (speed%(60/cel_move_cnt)) != 0 ) {
            new_x = (short)(((new_x+(60/cel_move_cnt)-1)/(60/cel_move_cnt))*(60/cel_move_cnt));
            new_y = (short)(((new_y+(60/cel_move_cnt)-1)/(60/cel_move_cnt))*(60/cel_move_cnt));
        }
        // When the step differs from speed, it is floored to whole sub-steps.
        if ( movesize != speed && (movesize%(60/cel_move_cnt)) != 0 ) {
            movesize = (short)(movesize/(60/cel_move_cnt)*(60/cel_move_cnt));
        }

        k=1;
        // An off-grid target skips the map test, and j is set to 0, so it is treated as passable.
        if ( (new_x%(60/cel_move_cnt)) != 0 || (new_y%(60/cel_move_cnt)) != 0 ) {
            k=0;
        }

        // The 0x80 flag freezes facing while still allowing movement.
        if ( (app.gchr_flg[num] & 0x80) == 0 ) {
            app.gchr_muki[num] = (sbyte)(code & 0x0F);
        }
        if ( (code & gameSystem.KEY_DIR_2) == 0 && speed != 0 ) {
            if ( k==0 ) {
                j=0;
            } else {
                j = mov_hit_chk(app,num,new_x,new_y,msc_ori,0);
                // A fast move over a floor above atrWlk[22] also probes an intermediate point from
                // nuru_chk_tbl. If that point is blocked, j becomes 8192 (bit 0x2000), which marks
                // the move as stopped even though the final target is free.
                if ( speed > (60/cel_move_cnt) && flr0>app.atrWlk[22] && j<app.atrWlk[1] ) {
                    chk_rx = (short)(((app.gchr_x[num]+nuru_chk_tbl[msc_ori][0][0])/(60/cel_move_cnt))*(60/cel_move_cnt));
                    chk_ry = (short)(((app.gchr_y[num]+nuru_chk_tbl[msc_ori][0][1])/(60/cel_move_cnt))*(60/cel_move_cnt));
                    j = mov_hit_chk( app, num, chk_rx, chk_ry, msc_ori, 0 );
                    if ( j >= app.atrWlk[1] ) {
                        j=8192;
                    }
                }            
            }

            // A move is blocked when the value reaches atrWlk[1] or has bit 0x2000. A pending
            // ply_hit_mst absorbs one block for the player. Otherwise chr_nuru_move_chk looks for
            // a slide around the corner and leaves its target in nuru_xw/nuru_yw and its vector in
            // nuru_vec.
            if ( j>=app.atrWlk[1] || (j & 8192)!=0 ) {
                if ( num == app.plyIdx && app.ply_hit_mst!=0 ) {
                    app.ply_hit_mst = 0;
                } else if ( touch_log==2 && num < 2 ) {
                    m = 0;
                } else if ( num == app.plyIdx && touch_log!=0 ) {
                    m = 0;
                } else {
                    m = chr_nuru_move_chk( app, num, msc_ori, speed );
                    if ( m!=0 ) {
                        // Slides are taken only on floors at or below atrWlk[3] or above
                        // atrWlk[5]. On floors in between, j is set to 8192 and the character
                        // stays put.
                        if ( flr0 <= app.atrWlk[3] || flr0 > app.atrWlk[5] ) {
                            if ( (app.scr_hensu[3700] & 0x000C) != 0 ) {
                                // With the 0x000C bits set, the offsets are recomputed from the
                                // distance between the slide target and the current position.
                                chk_nx = (short)ply_mov_add_get(app,(app.nuru_xw-app.gchr_x[num]),speed);
                                chk_ny = (short)ply_mov_add_get(app,(app.nuru_yw-app.gchr_y[num]),speed);
                            }
                            new_x = app.nuru_xw;
                            new_y = app.nuru_yw;
                            // ply_ke_type 2 is passed on to gctrl_gchr_move_add for a fast player
                            // slide that started from a blocked value.
                            if ( speed > (60/cel_move_cnt) && num < 2 && j>=app.atrWlk[1] ) {
                                ply_ke_type = 2;
                            }
                            app.move_add_muki = (sbyte)app.nuru_vec;
                            if ( (app.gchr_flg[num] & 0x488) == 0 ) {
                                app.gchr_muki[num] = (sbyte)(app.nuru_vec & 3);
                            }
                            // j=3 makes the slide pass as walkable. A result of 2 from the slide
                            // check turns it back into a stop, and nuru_vec is then used as the
                            // talk direction in the blocked branch.
                            j = 3;
    
                            if ( m==2 ) {
                                j = 8192;
                            }
                        } else {
                            //足場対策　
                            j=8192;
                        }
                    }
                }
            }
            // A type-1 mover is refused when gctrl_chr_idx_search returns 256 or finds an occupant
            // of type 2, 9, 11 or 12 at the target.
            if ( app.gchr_char_type[num]==1 && app.gchr_move_type[num]!=14 && (j & 8192)==0) {
                adx = gctrl_chr_idx_search(app,num,new_x,new_y,0);
                if ( adx==256 || (adx != -1 && (app.gchr_char_type[adx]==2||app.gchr_char_type[adx]==9||app.gchr_char_type[adx]==11||app.gchr_char_type[adx]==12)) ) {
                    j = app.atrWlk[1];
                }
            }
            // The target is stored when it is passable, when flag 0x40000 is set, or when flg is
            // 3. Movers of types 2, 9, 11 and 12, and flg 2, reach this test even with the stop
            // bit set.
            if ( (j & 8192)==0 || flg==2 || app.gchr_char_type[num]==2 || app.gchr_char_type[num]==9 ||app.gchr_char_type[num]==11 ||app.gchr_char_type[num]==12 ) {
                if ( (j<app.atrWlk[1] || (app.gchr_flg[num] & 0x40000) != 0) || flg==3 ) {
                    if ( app.gchr_move_type[num] == 0 && app.plyIdx == num ) {
                        app.ply_old_x = app.gchr_x[num];
                        app.ply_old_y = app.gchr_y[num];
                        app.ply_now_x = new_x;
                        app.ply_now_y = new_y;
                    }

                    // The dial floor is checked at the old position before the target is stored,
                    // then recalculated at the new one afterward.
                    if (app.gchr_move_type[num] == 5) {   //ダイアル処理
                        mov_flor_hit_chk(app, num, app.gchr_x[num], app.gchr_y[num], 0);
                    }

                    // gchr_x/gchr_y are left as they are here; only the target goes into
                    // gchr_object_x/y, before the height and movement updates run.
                    app.gchr_old_move[num] = code;
                    app.gchr_object_x[num] = new_x; 
                    app.gchr_object_y[num] = new_y; 
                    chr_height_set( app, num );
                    gctrl_gchr_move_add(app,num,ply_ke_type,-1);
                    if ( app.gchr_move_type[num] == 5 ) { //ダイアル処理
                        mov_flor_think(app,num, new_x, new_y); //ダイアル足場計算
                    } 
                } else if ( app.gchr_move_type[num]==10 ) {
                    // Bounce: the direction is reversed with (muki+2)&3, so up (1) becomes down
                    // (3). The character then walks back one 60-unit cell at a time, with
                    // hitX/hitY giving the next cell, until hit_chk reports at least atrWlk[2]. It
                    // is placed on the last free cell, and genCnt records whoever stands there.
                    bnd_muki = (sbyte)(app.gchr_move_muki[num]+2&3);
                    chk_ry = app.gchr_object_x[num];
                    chk_cx = app.gchr_object_y[num];
                    do{
                        if ( hit_chk(app,chk_ry,chk_cx,bnd_muki,60) >= app.atrWlk[2] ) {
                            break;
                        }
                        chk_ry = app.hitX;
                        chk_cx = app.hitY;
                    }while(true);
                    app.gchr_x[num]=app.gchr_object_x[num]= chk_ry;
                    app.gchr_y[num]=app.gchr_object_y[num]= chk_cx;
                    app.genCnt=gctrl_chr_idx_search(app,num,chk_ry,chk_cx,1);
                } else if ( app.gchr_move_type[num] == 11 ) {
                    // Type 11 only reverses its direction when blocked.
                    app.gchr_move_muki[num] = (sbyte)(app.gchr_move_muki[num]+2&3);
                } else if ( app.gchr_move_type[num] == 12 ){
                    // Type 12 sets flag 0x10 and requests a map redraw.
                    app.gchr_flg[num] |= 0x10;
                    app.map_rewrite_flg = 1;
                } else if ( app.gchr_move_type[num] == 13 ){
                    // Type 13 turns into an inert type 1 with zero hp and bits 0x2000080 cleared.
                    app.gchr_atr_type[num] = 2;
                    app.gchr_move_type[num] = 1;
                    app.gchr_hp[num] = 0;
                    app.gchr_flg[num] &= ~0x2000080;
                } else {
                    // The stop counter counts blocked attempts and saturates at 80.
                    if ( app.gchr_stp_cnt[num] < 80 ) {
                        app.gchr_stp_cnt[num]++;
                    }
                    if ( num==app.plyIdx ) {
                        app.movKey = 0;
                        // A blocked warp walk is finished by setting worpWalk and worpWalkOld to 1
                        // and raising bit 4 of player_walk_end_flg.
                        if ( app.worpWalk!=0 ) {
                            app.worpWalkOld = app.worpWalk = 1;
                            app.player_walk_end_flg |= 4;
                        } else if ( (app.scr_hensu[3700]&0x0010)==0 ) {
                            // A jump is attempted on the third blocked call in a row (the counter
                            // goes 0, 1, 2, then is checked). The counter resets whether or not
                            // ply_jump_chk succeeds. On success, bit 0x0010 is set, which keeps
                            // this check from running again.
                            if ( app.ply_jmp_cnt > 1 ) {
                                atrWlk = app.gchr_muki[num] & 3;
                                app.ply_jmp_cnt = 0;
                                if ( ply_jump_chk( app, new_x, new_y, (sbyte)atrWlk ) > 0 ) {
                                    app.gchr_muki[num] = (sbyte)atrWlk;
                                    app.scr_hensu[3700] |= 0x0010;
                                    app.gchr_flg[num] |= 64;
                                    if ( (app.scr_hensu[3700]&0x0004)!=0 ) {
                                        // With bit 0x0004 set, the ply_act_num character is turned
                                        // to match the jumper.
                                        app.gchr_muki[app.ply_act_num] = app.gchr_move_muki[app.ply_act_num] = app.gchr_muki[num];
                                    }    
                                    app.ply_sub_jmp_vec = app.gchr_muki[num];
                                    ply_status_init( app );
                                    ply_act_init( app, app.plyIdx, 10 );
                                }
                            } else {
                                app.ply_jmp_cnt += 1;
                            }
                        }
                    }  else if ( ( app.gchr_flg[num] & 0x1000000 ) != 0 ) {
                        // Non-player characters with flag 0x1000000 get an out count unless they
                        // are type 9 or have flag 0x4000000; their status bits and damage are then
                        // cleared.
                        if ( app.gchr_move_type[num] != 9 && ( app.gchr_flg[num] & 0x4000000 ) == 0 ) {
                            app.gchr_out_cnt[num] = gameSystem.KEY_DIR_2;
                        }
                        app.gchr_flg[num] &= ~0x5080040;
                        app.gchr_dam_acm[num] = 0;
                        app.mst_mov_typ[num] = 0;
                    }
                }
            } else {
                // Blocked moves are handled only for characters with hp left.
                if ( app.gchr_hp[num] > 0 ) {
                    if ( app.gchr_stp_cnt[num] < 80 ) {
                        app.gchr_stp_cnt[num]++;
                    }
                    if ( num == app.plyIdx ) { //プレイヤー自身
                        app.movKey = 0;
                        if ( (j & 0x2000)!=0 && app.worpWalk > 0 ) {
                            app.worpWalkOld = app.worpWalk = 0;
                        }
                        // The slide vector is used for the talk probe only when the slide check
                        // returned 2; otherwise the move direction is used.
                        adx = (m == 2) ? app.nuru_vec : (int)(app.gchr_move_muki[num]);
                        chk_chr = talk_chk(app,app.plyIdx,app.gchr_x[app.plyIdx],app.gchr_y[app.plyIdx],(sbyte)adx,1);
                        if ( chk_chr!=-1 && (app.gchr_flg[app.plyIdx] & 0xC0)==0) {
                            // Only character 0 turns a live type-1 character aside, and only one
                            // that has been stopped (stp_cnt nonzero), has no out count and is not
                            // type 9. Its facing rotates by 1 or 3 at random: a player facing 0
                            // turns it to 1 or 3. It also gets flag 0x400 and its stop counter
                            // resets.
                            if ( app.gchr_char_type[chk_chr]==1 && app.gchr_hp[chk_chr] > 0 ) {
                                if ( num == 0 ) {
                                    if ( (app.scr_hensu[3700]&0x000C)!=0 || !char_atr_chk(app,num,adx,chk_chr) ) {
                                        if ( app.gchr_stp_cnt[chk_chr] != 0 && app.gchr_out_cnt[chk_chr]==0 && app.gchr_move_type[chk_chr] != 9 ) {
                                            app.gchr_muki[chk_chr] = (sbyte)((app.gchr_muki[app.plyIdx]+(((srnd(app)&1)!=0) ? 1 : 3))&3); 
                                            app.gchr_flg[chk_chr] |= 0x400;
                                            app.gchr_stp_cnt[chk_chr] = 0;
                                        }
                                    }
                                }
                            } else if ( num == 0 && app.ply_efe_num < 0 && (app.scr_hensu[3700]&0x000C)==0 && app.gchr_move_muki[num] < 4 && app.gchr_char_type[chk_chr]==4 && app.gchr_muki[chk_chr] !=0 ) {
                                // Only one block is pushed at a time: a new push starts only when
                                // pshChr is -1, and an ongoing push continues only on the same
                                // block.
                                if ( app.pshChr==-1 || app.pshChr==chk_chr ) {
                                    // Push speed is capped at one sub-step per call.
                                    if ( speed > (int)(60/cel_move_cnt) ) {
                                        speed = (int)(60/cel_move_cnt);
                                    }
                                    new_x = muki_pos_get( app, 0, app.gchr_x[chk_chr], code, speed );
                                    new_y = muki_pos_get( app, 1, app.gchr_y[chk_chr], code, speed );
                                    j = mov_hit_chk( app, chk_chr, new_x, new_y, code, 0 );
                                    // If the block's next position is blocked or psh_chk refuses
                                    // it, the push state is cleared.
                                    if ( j >= app.atrWlk[1] || (j & 0x2000)!=0 || !psh_chk( app, chk_chr)) {
                                        if ( app.pshChr >= 0 ) {
                                            app.pshChr = app.pshCnt = -1;
                                        }
                                    } else {
                                        // The block and the player both aim one full cell (60)
                                        // ahead, while their current positions advance by speed.
                                        // The cross axis of every point is locked to the block's
                                        // new coordinate, so player and block stay in one row or
                                        // column.
                                        chk_cx = muki_pos_get(app,0,app.gchr_x[chk_chr],code,60);
                                        chk_cy = muki_pos_get(app,1,app.gchr_y[chk_chr],code,60);
                                        chk_nx = muki_pos_get(app,0,app.gchr_x[num],code,60);
                                        chk_ny = muki_pos_get(app,1,app.gchr_y[num],code,60);
                                        chk_rx = muki_pos_get(app,0,app.gchr_x[num],code,speed);
                                        chk_ry = muki_pos_get(app,1,app.gchr_y[num],code,speed);
                                        if ( (code & 1)==0 ) {
                                            chk_ry = new_y;
                                            chk_cy = new_y;
                                            chk_ny = new_y;
                                        } else {
                                            chk_rx = new_x;
                                            chk_cx = new_x;
                                            chk_nx = new_x;
                                        }
                                        if ( app.pshChr==-1 ) {
                                            // The sound plays only when a push starts, not while
                                            // it continues.
                                            snd_req_sub(app,gameSystem.KEY_DIR_6,1);  //基本２慣性
                                        }
                                        app.player_walk_end_flg |= 2;
                                        app.gchr_old_move[num] = code;
                                        app.gchr_object_x[num] = chk_nx; 
                                        app.gchr_object_y[num] = chk_ny;
                                        app.gchr_x[num] = chk_rx;
                                        app.gchr_y[num] = chk_ry;
                                        // ply_fmov holds 16.16 fixed point, so a position of 120
                                        // is stored as 120*65536.
                                        app.ply_fmov_x[num] = chk_rx*65536;
                                        app.ply_fmov_y[num] = chk_ry*65536;
                                        app.gchr_think_cnt[num] = 1;
                                        app.gchr_spd[num] = (short)speed;
                                        app.pshChr = chk_chr;
                                        app.gchr_old_move[app.pshChr] = code;
                                        app.gchr_x[app.pshChr] = new_x;
                                        app.gchr_y[app.pshChr] = new_y;
                                        app.gchr_object_x[app.pshChr] = chk_cx;
                                        app.gchr_object_y[app.pshChr] = chk_cy;
                                        app.gchr_think_cnt[app.pshChr] = 1;
                                        app.gchr_spd[app.pshChr] = (short)speed;
                                        chr_height_set( app, num );
                                        chr_height_set( app, app.pshChr );
                                        // pshCnt is set once per push to the frames per cell,
                                        // 60/speed, with a minimum of 1. Example: speed 15 gives
                                        // 4.
                                        if ( app.pshCnt < 0 ) {
                                            if ( speed > 0) {
                                                app.pshCnt = 60/speed;
                                            }
                                            if ( app.pshCnt < 1 ) {
                                                app.pshCnt = 1;
                                            }
                                        }
                                    }
                                } else if ( app.pshChr >= 0 ) {
                                    // Any other bump ends a push that is in progress.
                                    app.pshChr = app.pshCnt = -1;
                                }
                            }
                        }
                    } else if ( ( app.gchr_flg[num] & 0x1000000 ) != 0 ) {
                        if ( app.gchr_move_type[num] != 9 && ( app.gchr_flg[num] & 0x4000000 ) == 0 ) {
                            app.gchr_out_cnt[num] = gameSystem.KEY_DIR_2;
                        }
                        app.gchr_flg[num] &= ~0x5080040;
                        app.mst_mov_typ[num] = 0;
                    } else if( app.gchr_move_type[num] >= 10 && app.gchr_move_type[num] <= 13 ) { 
                        // Blocked types 10 to 13 look up whoever is at the target. A type-4
                        // occupant kills the mover. A live occupant is stored in scr_hensu[11] and
                        // starts the event check.
                        app.worp_on_flg = 1;
                        app.genCnt = gctrl_chr_idx_search(app,num,new_x,new_y,1);
                        if ( app.genCnt != -1 ) {
                            if ( app.gchr_char_type[app.genCnt] == 4 ) {
                                app.gchr_move_type[num] = 1;
                                app.gchr_hp[num] = 0;
                                app.gchr_flg[num] &= ~0x2000080;
                            }
                            if ( app.gchr_hp[app.genCnt] > 0 ) {
                                app.scr_hensu[11] = (short)app.genCnt;
                                Scr_event_go_chk(app,(short)num);
                            }
                        }
                        // A blocked type 13 always ends up as an inert type 1 with zero hp.
                        if ( app.gchr_move_type[num] == 13 ){
                            app.gchr_move_type[num] = 1;
                            app.gchr_hp[num] = 0;
                            app.gchr_flg[num] &= ~0x2000080;
                        }
                    }
                }
            }
        }
        // msc is set to 0 at the start and never changed, so every call returns 0.
        return msc;
    }

}
