public partial class gameSystem
{
	public const long	_KEY_DIR_14							= 1L << KEY_DIR_14;
	public const long	_KEY_DIR_15							= 1L << KEY_DIR_15;
	public const long	_KEY_DIR_17							= 1L << KEY_DIR_17;
	public const long	_KEY_DIR_20							= 1L << KEY_DIR_20;
	public const long	_KEY_DIR_21							= 1L << KEY_DIR_21;
	public const long	_KEY_DIR_3							= 1L << KEY_DIR_3;
	public const long	_KEY_DIR_4							= 1L << KEY_DIR_4;
	public const long	_KEY_DIR_5							= 1L << KEY_DIR_5;
	public const long	_KEY_DIR_8							= 1L << KEY_DIR_8;
	public const long	_KEY_DIR_9							= 1L << KEY_DIR_9;
	public const long	_KEY_DIR_MENU						= 1L << KEY_DIR_MENU;
	private int	event_key_wait_cnt;
	private int	game_synch_timer;
	private int	game_synch_timer_old;
	private int	mag_trg_cnt;
	private int	mag_trg_flg;
	private int[,]	map_dmg_ptn_tbl						= new int[,] {{2, 2, 0}};	// placeholder: chip 2 of group 0 is a damage floor (layer 0)
	private short[][][]	nuru_chk_tbl_base					= {new short[][] {new short[] {15, 0, 0}, new short[] {-1, -1, 0}, new short[] {0, 0, 0}, new short[] {-1, -1, 0}}, new short[][] {new short[] {0, -15, 1}, new short[] {-1, -1, 0}, new short[] {0, 0, 1}, new short[] {-1, -1, 0}}, new short[][] {new short[] {-15, 0, 2}, new short[] {-1, -1, 0}, new short[] {0, 0, 2}, new short[] {-1, -1, 0}}, new short[][] {new short[] {0, 15, 3}, new short[] {-1, -1, 0}, new short[] {0, 0, 3}, new short[] {-1, -1, 0}}, new short[][] {new short[] {15, -15, 4}, new short[] {-1, -1, 0}, new short[] {0, 0, 4}, new short[] {-1, -1, 0}}, new short[][] {new short[] {-15, -15, 5}, new short[] {-1, -1, 0}, new short[] {0, 0, 5}, new short[] {-1, -1, 0}}, new short[][] {new short[] {-15, 15, 6}, new short[] {-1, -1, 0}, new short[] {0, 0, 6}, new short[] {-1, -1, 0}}, new short[][] {new short[] {15, 15, 7}, new short[] {-1, -1, 0}, new short[] {0, 0, 7}, new short[] {-1, -1, 0}}};	// placeholder: no sliding rows (the real look-ahead rows are unknown); per direction (right, up, left, down, then the diagonals as muki_pos_get2 moves them) row 0 one grid step ahead (the fast-move probe), row 2 the mover's own point, each closed by an end marker
	private int	old_select_out_flg;
	private int	pinch_flg;
   // プレイヤー自走
    private int gctrl_player_main(GameLib app){
    // w is the character index that a button action aims at. It starts at -1 and is filled from
    // the 67108864 branch, from ply_act_num or from ply_sub_num before ply_act_chk reads it. i is
    // reused as a loop counter and as the action number returned by ply_act_chk.
    int i = 0, w = 0 ;
    bool eve_go_flg ;
    int ret, move_muki, mov_spd, skill_check, flo_dis, ofx, ofy, tlkFlg, tlkNum, act3, face_muki, srp_spd ;
    int srp_mov_flg, town_flg, hit_speed_chk, key_bits, mov_ret, yuka_x, yuka_y ;
    int mh, ms, mw, mx, my, no, hit_wait, masu_flg_bk, heal_ret ;
    // All locals are reset on every call, so nothing carries over between frames through them.
    // State that must last is kept on app or on gameSystem fields such as game_synch_timer,
    // event_key_wait_cnt and mag_trg_flg. spc_flg and update are the gates the walk and
    // continuation branches test.
    sbyte spc_flg, update, ilGetFlg, flo_flg, talk_muki ;

    // Frame count with several uses. It is the delay before a click is accepted after the wake-up
    // event, and the chg_key_flgw lockout after a party action or button press. The split/rejoin
    // branch uses it plus 2, which is 7.
    const int      CHG_KEY_ON_WAIT_CNT = 5;

    // Entries in eat_keep_data are drained from the end, one per call. While any remain, the
    // method returns right after handing one over and does nothing else for the player, so every
    // entry gets its own handler run before control comes back.
    if( app.eat_keep_max != 0 )
    {
        app.scr_hensu[1095] = 0 ;
        // Column 1 is a table index and column 0 picks the table: 0 selects item_nam_tbl and any
        // other value selects skill_name_tbl. A negative index empties both text slots and sets
        // scr_hensu[1095] to 1, so the handler can tell that case from a named one.
        if( app.eat_keep_data[ (int)( app.eat_keep_max - 1 ), 1 ] >= 0 )
        {
            if( app.eat_keep_data[ (int)( app.eat_keep_max - 1 ), 0 ] == 0 )
            {
                app.code_put_work_str[ 0 ] = item_nam_tbl[ app.eat_keep_data[ (int)( app.eat_keep_max - 1 ), 1 ]] ;
            }
            else
            {
                app.code_put_work_str[ 0 ] = skill_name_tbl[ app.eat_keep_data[ (int)( app.eat_keep_max - 1 ), 1 ]] ;
            }
        }
        else
        {
            app.code_put_work_str[ 0 ] = string.Empty ;
            app.code_put_work_str[ 1 ] = string.Empty ;
            app.scr_hensu[1095] = 1 ;
        }
        // Hands over to handler KEY_DIR_24 by writing scr_hensu[3] and raising scr_hensu[0]. Every
        // handler start in this method uses this same pair of writes. Example with eat_keep_max 3:
        // row 2 is used now and the count drops to 2, so rows 1 and 0 follow on the next two
        // calls.
        app.eve_chr_num = 0 ;
        app.scr_hensu[3] = KEY_DIR_24 ;
        app.scr_hensu[0] = 1 ;

        app.eat_keep_max -- ;

        return 0 ;
    }

    // 選択中はプレイヤーの処理は行わない
    if( app.libra_mode_flg != 0 )
    {
             // While libra mode is on, only the enemy-position view is advanced and no player
             // input is read. libra_mode_flg is raised by the libra branch further down in this
             // method.
             emy_pos_libra_ctrl( app ) ;
             return 0 ;
    }

    // genCnt counts down first. Only once it reaches 0 does a trigger in mask 17664 play the sound
    // and clear zenmetu_bonus_item_cnt. Returning in every case keeps the player still for as long
    // as the bonus display stays up.
    if( app.zenmetu_bonus_item_cnt != 0 )
    {
        // 出現アイテム表示中の処理
        if( app.genCnt > 0 )
        {
            app.genCnt -- ;
        }
        else if( ( app.joyTrg & 17664L ) != 0 )
        {
            snd_req_sub( app, KEY_DIR_9, 1 ) ;

            app.zenmetu_bonus_item_cnt = 0 ;
        }

        return 0 ;
    }

    // Wake-up event: while flag 158 is on and Scr_lock_chk is false, triggers are ignored until
    // event_key_wait_cnt runs out, and then a trigger in 17664 clears flag 158. Every frame that
    // gets past this block resets the counter to CHG_KEY_ON_WAIT_CNT, so each new wake-up starts
    // with the full 5-frame delay.
    if( !Scr_lock_chk( app ) && chk_flg_on( app, 158, 158 ) != 0 )
    {
        // 目が覚めるイベント中は処理を止める

        // 数フレームクリック入力効かない
        if( event_key_wait_cnt > 0 )
        {
            event_key_wait_cnt -- ;
        }
        else if( (app.joyTrg & 17664L) != 0 )
        {
            chk_flg_set( app, 158, 158, 0 ) ;
            snd_req_sub( app, KEY_DIR_9, 1 ) ;
        }

        return 0 ;
    }

    // 数フレームクリック入力効かないのをリセット
    event_key_wait_cnt = CHG_KEY_ON_WAIT_CNT ;

    // ply_next_pos_set_wait is clamped to 8, counted down and then floored at 0. Example: 12
    // becomes 8 and then 7 on this frame. A value of -3 is untouched by the decrement and is then
    // set to 0.
    if( app.ply_next_pos_set_wait > 8 )
    {
        app.ply_next_pos_set_wait = 8 ;
    }

    // 指定座標へ移動依頼
    if( app.ply_next_pos_set_wait > 0 )
    {
        app.ply_next_pos_set_wait -- ;
    }

    // マイナス値は無効
    if( app.ply_next_pos_set_wait < 0 )
    {
        app.ply_next_pos_set_wait = 0 ;
    }

    // init
    spc_flg = update = ilGetFlg = flo_flg = 0 ;
    // tlkFlg -1 means there is no talk target. -2 is used later to mark that ply_act_init already
    // started an action from the hole or hidden checks, which keeps the normal talk path below
    // from running.
    tlkFlg = w = -1 ;
    ret = 0 ;
    srp_mov_flg = 0 ;

    // Counts calls. The walk branch compares it with game_synch_timer_old to see whether calls
    // were skipped between walking frames.
    game_synch_timer ++ ;

    app.map_top_obj_wind = 0 ;
    app.dmg_yuka_chk = 0 ;
    if( old_select_out_flg > 0 )
    {
        old_select_out_flg = 0 ;
    }
    // mag_trg_flg records a _KEY_DIR_SELECT trigger. On the first frame with select neither held
    // nor triggered, the flag is dropped and mag_trg_cnt goes up, capped at 2. Example: press,
    // release, press, release gives 1 and then 2, and later releases leave it at 2.
    if( ( (app.joyTrg | app.joy) & _KEY_DIR_SELECT ) == 0 )
    {
        if( mag_trg_flg != 0 )
        {
        mag_trg_flg = 0 ;
        mag_trg_cnt ++ ;
        if( mag_trg_cnt > 1 )
        {
            mag_trg_cnt = 2 ;
        }
        }
    }
    else if( (app.joyTrg & _KEY_DIR_SELECT) != 0 )
    {
        mag_trg_flg = 1 ;
    }

    // chg_key_flgw is a cooldown set by the party and action branches. At 0 it clears chg_key_flg,
    // but only once chg_not_cnt and last_sepa_cnt have also run out. A positive value just counts
    // down, and a negative value is treated as finished and clears both.
    if( app.chg_key_flgw == 0 )
    {
        if( app.chg_not_cnt == 0 && app.last_sepa_cnt == 0 )
        {
            app.chg_key_flg = 0 ;
        }
    }
    else if( app.chg_key_flgw > 0 )
    {
        app.chg_key_flgw -- ;
    }
    else
    {
        app.chg_key_flgw = 0 ;
        app.chg_key_flg = 0 ;
    }

    // Counts down to 0 and is held there. The wall-bump code reads a positive value and then uses
    // the short wait of 1 instead of 6 or 7.
    if( app.now_mov_flg > 0 )
    {
        app.now_mov_flg -- ;
    }
    else
    {
        app.now_mov_flg = 0 ;
    }

    if( app.first_suberi_flg > 0 )
    {
        app.first_suberi_flg -- ;
    }

    app.chr_ind_spd = 0 ;
    app.move_masu_flg = 0 ;

    // move_masu_flg is cleared every frame and set to 2 only while bits 2 and 128 of
    // scr_hensu[3700] are both on. The same pair of bits later moves the sub character along with
    // the player.
    if( ( app.scr_hensu[3700] & 2 ) != 0 &&
        ( app.scr_hensu[3700] & 128 ) != 0 )
    {
        app.move_masu_flg = 2 ;
    }

    // select_cnt restarts as soon as select is not held.
    if( ( app.joy & _KEY_DIR_SELECT ) == 0 )
    {
        app.select_cnt = 0 ;
    }


    // Raised on every call that gets past the early exits above, before any player or airship
    // handling.
    app.map_rewrite_flg = 1 ;


    if( app.last_sepa_cnt > 0 )
    {
        app.last_sepa_cnt -- ;
    }


    if( app.ply_next_pos_wait > 0 )
    {
        app.ply_next_pos_wait -- ;
    }



    // The controlled party index is read again from scr_hensu[3701] on every call. Every gchr_*
    // access below is indexed by it.
    app.plyIdx = ( sbyte )app.scr_hensu[3701] ;

    // One cell step: 60 / cel_move_cnt. For example it is 15 when cel_move_cnt is 4, the value set
    // on boarding a flying vehicle. Later mov_srp_chk may replace it, and it goes to
    // gctrl_gchr_move together with mov_spd.
    srp_spd = 60 / cel_move_cnt ;

    // town_flg starts from town_in_flg and is forced to 1 when chk_ply_spc reports mode 0 or 4 for
    // the player. It is read only when the player cannot act, where a select trigger sets magTrg
    // only outside towns.
    town_flg = app.town_in_flg ;
    if( chk_ply_spc( app, app.plyIdx, 0 ) != 0 || chk_ply_spc( app, app.plyIdx, 4 ) != 0 )
    {
        town_flg = 1 ;
    }

    // These two checks end the frame before any airship, input or encounter work: move_play_chk
    // reporting true, or an after-move event still waiting with exactly one moving character and
    // scr_msg_wait at 3.
    if( move_play_chk( app, app.plyIdx ) )
    {
        return ret ;
    }

    if( app.move_aft_eve != -1 && app.move_chr_cnt == 1 && app.scr_msg_wait == 3 )
    {
        return ret ;
    }

    if( app.scr_flg[59] != 0 )
    {
        app.scr_flg[59] = 0 ;
    }

    // One-shot: it records the character found at the player's own position in now_hit_chr_num, so
    // the talk checks below do not fire that character again at once. If the first hit is the warp
    // character, the warp hit index is stored and the search is repeated with the extra argument 1
    // to find a second character there.
    if( app.ply_atr_now_eve_set_flg )
    {
        int hit_chr ;

        hit_chr = gctrl_chr_idx_search( app, app.plyIdx, app.gchr_x[app.plyIdx], app.gchr_y[app.plyIdx], 4 ) ;
        if( hit_chr == app.worp_chr_idx )
        {
            app.now_hit_worp_idx = ( short )app.worp_hit_idx ;
            hit_chr = gctrl_chr_idx_search_sub( app, app.plyIdx, app.gchr_x[app.plyIdx], app.gchr_y[app.plyIdx], 4, 1 ) ;
        }
        if( hit_chr >= 0 )
        {
            app.now_hit_chr_num = ( short )hit_chr ;
            app.makParCnt = 0 ;
        }
        app.ply_atr_now_eve_set_flg = false ;
    }

    // 飛空艇の移動と上昇・下降
    if( app.air_ship_addy != 0 || app.air_ship_obj_x != 0 || app.air_ship_obj_y != 0 )
    {
        // While a target x or y or a vertical speed is pending, the player moves at most one cell
        // step per axis toward air_ship_obj_x and air_ship_obj_y, and the rest of the frame is
        // skipped. A target of 0 means none is pending.
        app.sftKeyChg = 0 ;
        app.sftKeyChg2 = 0 ;
        if( app.air_ship_obj_x != 0 )
        {
            int dis_x, new_x, step_x ;

            // Example with cel_move_cnt 4: x 300 and target 345 give a distance of 45, so x
            // becomes 315 and then 330. At 330 the distance is 15, which is not more than one
            // step, so x snaps to 345 and the target is cleared. Facing becomes 0 toward larger x
            // and 2 toward smaller x.
            dis_x = app.air_ship_obj_x - app.gchr_x[app.plyIdx] ;
            step_x = 60 / cel_move_cnt ;
            if( dis_x < 0 )
            {
                dis_x *= -1 ;
                step_x *= -1 ;
                app.gchr_muki[app.plyIdx] = 2 ;
            }
            else if( dis_x > 0 )
            {
                app.gchr_muki[app.plyIdx] = 0 ;
            }
            if( dis_x <= 60 / cel_move_cnt )
            {
                new_x = app.air_ship_obj_x ;
                app.air_ship_obj_x = 0 ;
            }
            else
            {
                new_x = app.gchr_x[app.plyIdx] + step_x ;
            }
            app.gchr_x[app.plyIdx] = app.gchr_object_x[app.plyIdx] = ( short )new_x ;
            app.ply_fmov_x[app.plyIdx] = new_x * 65536 ;
        }
        if( app.air_ship_obj_y != 0 )
        {
            int dis_y, new_y, step_y ;

            // The same stepping is used for y. Facing becomes 1 toward smaller y and 3 toward
            // larger y. ply_fmov_y is kept at y * 65536, as for x, so the fine position agrees
            // with the whole-pixel one.
            dis_y = app.air_ship_obj_y - app.gchr_y[app.plyIdx] ;
            step_y = 60 / cel_move_cnt ;
            if( dis_y < 0 )
            {
                dis_y *= -1 ;
                step_y *= -1 ;
                app.gchr_muki[app.plyIdx] = 1 ;
            }
            else if( dis_y > 0 )
            {
                app.gchr_muki[app.plyIdx] = 3 ;
            }
            if( dis_y <= 60 / cel_move_cnt )
            {
                new_y = app.air_ship_obj_y ;
                app.air_ship_obj_y = 0 ;
            }
            else
            {
                new_y = app.gchr_y[app.plyIdx] + step_y ;
            }
            app.gchr_y[app.plyIdx] = app.gchr_object_y[app.plyIdx] = ( short )new_y ;
            app.ply_fmov_y[app.plyIdx] = new_y * 65536 ;
        }
        // Height changes only after both targets are reached. air_ship_ofy moves by air_ship_addy
        // each frame and is clamped to the range 0 to 96, and reaching 96 stops the climb.
        if( app.air_ship_obj_x == 0 && app.air_ship_obj_y == 0 )
        {
            app.air_ship_ofy += app.air_ship_addy ;
            // Reaching height 0: if airship_oriru_chk(app, 0) returns 0, addy goes back to
            // KEY_DIR_SC_UP and the ship rises again. Otherwise it lands. In vehicle mode 5 the
            // position goes to slot 3, scr_hensu[95] and [96], and world_ride_pos_set index 2. Any
            // other mode uses slot 2, scr_hensu[93] and [94], and index 1, and also requests map
            // BGM. encounter_init runs in both cases.
            if( app.air_ship_ofy <= 0 )
            {
                app.air_ship_ofy = 0 ;
                if( airship_oriru_chk( app, 0 ) == 0 )
                {
                    app.air_ship_addy = KEY_DIR_SC_UP ;
                }
                else
                {
                    app.air_ship_addy = 0 ;
                    if( app.scr_flg[KEY_DIR_23] == 5 )
                    {
                        app.scr_hensu[3] = KEY_DIR_26 ;
                        app.scr_hensu[0] = 1 ;
                        app.scr_hensu[95] = app.gchr_x[3] = app.gchr_x[app.plyIdx] ;
                        app.scr_hensu[96] = app.gchr_y[3] = app.gchr_y[app.plyIdx] ;
                        world_ride_pos_set( app, 2, 0, app.scr_hensu[95] ) ;
                        world_ride_pos_set( app, 2, 1, app.scr_hensu[96] ) ;
                    }
                    else
                    {
                        app.scr_hensu[3] = KEY_DIR_15 ;
                        app.scr_hensu[0] = 1 ;
                        app.scr_hensu[93] = app.gchr_x[2] = app.gchr_x[app.plyIdx] ;
                        app.scr_hensu[94] = app.gchr_y[2] = app.gchr_y[app.plyIdx] ;
                        world_ride_pos_set( app, 1, 0, app.scr_hensu[93] ) ;
                        world_ride_pos_set( app, 1, 1, app.scr_hensu[94] ) ;
                        map_bgm_req_set( app ) ;
                    }
                    encounter_init( app ) ;
                }
            }
            else if( app.air_ship_ofy >= 96 )
            {
                app.air_ship_ofy = 96 ;
                app.air_ship_addy = 0 ;
            }
        }
        // Returning here keeps walking, encounters and damage floors from running while the
        // airship moves or changes height.
        return ret ;
    }

    // When the player is free (no 3072 bits in gchr_flg, no auto-heal prompt, no libra mode and no
    // bonus display), the soft-key layout is reset every frame. sftKeyChg is 2, or 0 when
    // scr_flg[219] is set, and sftKeyChg2 is 5 on ride maps.
    if( ( app.gchr_flg[app.plyIdx] & 3072 ) == 0 && app.heal_auto_pha == 0 &&
        app.libra_mode_flg == 0 && app.zenmetu_bonus_item_cnt == 0 )
    {
        app.sftKeyChg = 2 ;
        app.sftKeyChg2 = 0 ;
        if( world_flg_ride_map_get( app, 0 ) != 0 )
        {
            app.sftKeyChg2 = 5 ;
        }
        if( app.scr_flg[219] != 0 )
        {
            app.sftKeyChg = 0 ;
        }
    }

    // 201 is 1+8+64+128, the four bits the walk code turns into directions, and -202 is its
    // complement. Any other key bit, when route_ctrl_init(3) is nonzero, stores this frame's
    // trigger in next_key_trg and clears the touch target.
    if( ( ( app.joy | app.joyTrg ) & -202L ) != 0 && GSYS.route_ctrl_init( 3 ) != 0 )
    {
        app.next_key_trg = app.joyTrg ;
        ply_next_pos_init( app ) ;
    }

    // The player acts only when gctrl_gchr_think returns 0 and HP is above 0. Otherwise the else
    // branch near the end handles the frame.
    if( gctrl_gchr_think( app, app.plyIdx, 1 ) == 0 && app.gchr_hp[app.plyIdx] > 0 )
    {
        // A trigger stored by the route check above is replayed once as both joy and joyTrg, and
        // then forgotten.
        if( app.next_key_trg != -1 )
        {
            app.joy = app.joyTrg = app.next_key_trg ;
        }
        app.next_key_trg = -1 ;

        // scr_hensu[251] and [252] follow the player's position only while scr_hensu[299] is 0 or
        // less.
        if( app.scr_hensu[299] <= 0 )
        {
            app.scr_hensu[251] = app.gchr_x[app.plyIdx] ;
            app.scr_hensu[252] = app.gchr_y[app.plyIdx] ;
        }

        // -193 is the complement of 192, so this clears exactly the bits that the continuation and
        // follower code set with 192. It is done only while ply_efe_cnt is negative.
        if( app.ply_efe_cnt < 0 )
        {
            app.gchr_flg[app.plyIdx] &= -193 ;
        }

        // Stores plyIdx plus one, so the stored value is never 0 for a real index. ply_fal_flg is
        // zeroed here, so any nonzero value below comes from the checks that follow.
        app.scr_flg[10] = ( sbyte )( 1 + app.plyIdx ) ;
        app.ply_fal_flg = 0 ;

        // One-shot start message: value 1 starts handler 4, and any other value starts KEY_DIR_8
        // and calls eve_msg_go_chk. The flag is cleared and the frame ends either way.
        if( app.iniMesFlg != 0 )
        {
            if( app.iniMesFlg == 1 )
            {
                app.scr_hensu[3] = 4 ;
            }
            else
            {
                app.scr_hensu[3] = KEY_DIR_8 ;

                eve_msg_go_chk( app  ) ;
            }

            app.scr_hensu[0] = 1 ;
            app.iniMesFlg = 0 ;
            return ret ;
        }

        // A positive floor distance sets flo_flg. flo_flg keeps the action-9 branch of the party
        // keys from running and clears sftKeyChg2.
        if( app.flo_idx_max > 0 && ply_status_chk( app, 2 ) == true )
        {
            flo_dis = mov_flo_dis_chk( app, app.plyIdx, 0, 0 ) ;

            if( flo_dis > 0 )
            {
                flo_flg = 1 ;
                app.sftKeyChg2 = 0 ;
            }
        }

        // If ply_fal_flg became nonzero during map_fal_chk, it is promoted to 2, and
        // SYS_KEY_BUTTON_ON is added to scr_hensu[3700] unless bit 2 is on. A negative floor
        // distance sets ilGetFlg instead, which later starts action 11.
        if( map_fal_chk( app, app.plyIdx ) != 0 )
        {
            if( app.ply_fal_flg != 0 )
            {
                app.ply_fal_flg = 2 ;
                if( ( app.scr_hensu[ 3700 ] & 2 ) == 0 )
                {
                    app.scr_hensu[ 3700 ] |= SYS_KEY_BUTTON_ON ;
                }
            }
            else if( mov_flo_dis_chk( app, app.plyIdx, 0, 0 ) < 0 )
            {
                ilGetFlg = 1 ;
            }
        }
        else if( app.ply_fal_flg != 0 ||
                 ( app.ply_slw_cnt[app.plyIdx] <= 0 &&
                 app.scr_flg[KEY_DIR_3] != 0) )
        {
            // Pulls the position back onto the cell-step grid. Example with cel_move_cnt 4: x 127
            // gives 127 % 15 = 7, so x and object x both become 120. This needs gchr_x to be
            // non-negative, or the remainder would push the position the other way.
            ofx = app.gchr_x[app.plyIdx] % ( 60 / cel_move_cnt ) ;
            ofy = app.gchr_y[app.plyIdx] % ( 60 / cel_move_cnt ) ;

            if( ofx != 0 )
            {
                app.gchr_x[app.plyIdx] = app.gchr_object_x[app.plyIdx] -= ( short )ofx ;
            }
            if( ofy != 0 )
            {
                app.gchr_y[app.plyIdx] = app.gchr_object_y[app.plyIdx] -= ( short )ofy ;
            }
        }

        // scr_flg[2] is cleared under the same condition as the snapping above: slow count used up
        // while scr_flg[KEY_DIR_3] is set.
        if( app.ply_slw_cnt[app.plyIdx] <= 0 && app.scr_flg[KEY_DIR_3] != 0)
        {
            app.scr_flg[2] = 0 ;
        }

        app.worpWalkOld = app.worpWalk ;

        // Runs only while nothing is being pushed and bit 4 of player_walk_end_flg is on. The flag
        // is cleared inside, so the talk, hidden-character and encounter checks run once for each
        // time the bit is raised.
        if( app.pshChr == -1 &&
            ( app.player_walk_end_flg & 4 ) != 0 )
        {
            // worpWalk counts forced steps. When touch_mov_cel_chk reports a hit, a count above 2
            // is cut to 2 before the decrement, so at most one more forced step follows. Example:
            // 5 becomes 2 and then 1.
            if( app.worpWalk != 0 )
            {
                if( touch_mov_cel_chk( app, app.plyIdx, 0 ) != 0 && app.worpWalk > 2 )
                {
                    app.worpWalk = 2 ;
                }
                app.worpWalk -- ;
            }

            app.player_walk_end_flg = 0 ;

            if( app.gchr_hp[app.plyIdx] <= 0 )
            {
                return ret ;
            }

            app.worp_on_flg = 0 ;

            // 話し掛け判定( ドア判定含む )
            if( app.ms_lock_cnt > 0 )
            {
                // While ms_lock_cnt is positive, no talk target is searched for at all.
                tlkFlg = -1 ;
            }
            else
            {
                tlkFlg = talk_chk( app, 
                                    app.plyIdx, 
                                    app.gchr_x[app.plyIdx], app.gchr_y[app.plyIdx], 
                                    app.gchr_move_muki[app.plyIdx], 0 ) ;

                // Vehicle filter: in modes 2 and 5 of scr_flg[KEY_DIR_23] only char_type 11
                // counts, and in every other mode char_type 11 is excluded. A character with
                // move_type KEY_DIR_3 is never a target.
                if( tlkFlg > 0 )
                {
                    if( ( app.scr_flg[KEY_DIR_23] != 2 && app.scr_flg[KEY_DIR_23] != 5 &&
                          app.gchr_char_type[tlkFlg] == 11 ) )
                    {
                        tlkFlg = -1 ;
                    }
                    else if( ( app.scr_flg[KEY_DIR_23] == 2 || app.scr_flg[KEY_DIR_23] == 5 ) &&
                             app.gchr_char_type[tlkFlg] != 11 )
                    {
                        tlkFlg = -1 ;
                    }
                    else if( app.gchr_move_type[tlkFlg] == KEY_DIR_3 )
                    {
                        tlkFlg = -1 ;
                    }
                }
            }

            // tlkNum keeps the raw talk_chk result for the comparisons below, because tlkFlg may
            // be cleared along the way.
            tlkNum = tlkFlg ;

            // Repeat suppression: the warp character is ignored while now_hit_worp_idx still
            // equals worp_hit_idx, and the character stored in now_hit_chr_num is ignored. Each
            // record is dropped once the player touches nothing or something else, so a character
            // fires again only after the player has left it.
            if( tlkFlg == app.worp_chr_idx )
            {
                if( app.now_hit_worp_idx == app.worp_hit_idx )
                {
                    tlkFlg = -1 ;
                }
            }
            else if( tlkNum < 0 || tlkNum != app.now_hit_chr_num )
            {
                app.now_hit_worp_idx = -1 ;
            }

            if( tlkFlg == app.now_hit_chr_num )
            {
                tlkFlg = -1 ;
            }
            else if( tlkNum < 0 || tlkNum != app.worp_chr_idx || app.now_hit_worp_idx != app.worp_hit_idx )
            {
                app.now_hit_chr_num = -1 ;
            }

            // bk_talk_id holds the last target handled. With no target it takes the negative
            // value, so the same character can fire on the next arrival. With a target,
            // scr_move_flg becomes 4, and a target equal to bk_talk_id, or paired with it by
            // swt_on_off_chr_chk, is dropped.
            if( tlkFlg < 0 )
            {
                app.bk_talk_id = tlkFlg ;
                app.makParCnt = 0 ;
            }
            else  // 話しかけられる状態
            {
                app.scr_move_flg = 4 ;
                if( tlkFlg == app.bk_talk_id ||
                    swt_on_off_chr_chk( app, tlkFlg, app.bk_talk_id ) != 0 )
                {
                    tlkFlg = -1 ;
                }
            }

            // A new target that is move_type 5 with image other than 8 starts nothing and only
            // sets flo_ply_sub_flg to 2 when it has speed. A nonzero map_floor_chk in mode 2 also
            // cancels. move_type KEY_DIR_2 starts handler 58 with scr_hensu[10] set to the target.
            // Other targets go to Scr_event_go_chk, and a failure clears both ids.
            if( tlkFlg != -1 && tlkFlg != app.bk_talk_id )
            {
                app.bk_talk_id = tlkFlg ;
                if( app.gchr_move_type[tlkFlg] == 5 && app.gchr_image_num[tlkFlg] != 8 )
                {
                    if( app.gchr_spd[tlkFlg] > 0 )
                    {
                        app.flo_ply_sub_flg = 2 ;
                    }
                    tlkFlg = app.bk_talk_id = -1 ;
                }
                else if( map_floor_chk( app, app.plyIdx, 
                                        app.gchr_x[app.plyIdx], 
                                        app.gchr_y[app.plyIdx],
                                        app.gchr_muki[app.plyIdx], 2 ) != 0 )
                {
                    tlkFlg = app.bk_talk_id = -1 ;
                }
                else
                {
                    app.scr_hensu[11] = ( short )app.plyIdx ;
                    if( app.gchr_move_type[tlkFlg] == KEY_DIR_2 )
                    {
                        app.scr_hensu[10] = ( short )tlkFlg ;
                        app.scr_hensu[3] = 58 ;
                        app.scr_hensu[0] = 1 ;
                    }
                    else if( Scr_event_go_chk( app, (short)tlkFlg ) )          // イベント発生
                    {
                        app.msg_next_lock = 1 ;

                        app.ply_plt_cnt = 0 ;
                        app.map_name_pha = 0 ;
                        app.jidou_muki = -1 ;

                        if( tlkFlg != app.worp_chr_idx )
                        {
                            scr_eve_move_suikomi_req( app, tlkFlg, app.plyIdx ) ;
                        }
                    }
                    else
                    { 
                        tlkFlg = app.bk_talk_id = -1 ;
                    }
                }
            }
            else if( app.ply_fal_flg == 2 )
            {
                // (scr_hensu[3700] & 5) == 4 means bit 4 is on and bit 1 is off. For example 6 & 5
                // = 4 passes and 5 & 5 = 5 fails. Either that or bit 8 lets action 9 start, and
                // tlkFlg -2 then keeps the talk path below from running.
                if( ( app.scr_hensu[ 3700 ] & 5 ) == 4 ||
                    ( app.scr_hensu[ 3700 ] & 8 ) != 0 )
                {
                    ply_act_init( app, app.plyIdx, 9 ) ;
                    tlkFlg = -2 ;
                }
            }
            else
            {
                // 隠れている人出現判定
                act3 = talk_chk( app, 
                                  app.plyIdx, 
                                  app.gchr_x[app.plyIdx], app.gchr_y[app.plyIdx], 
                                  app.gchr_muki[app.plyIdx], 3 ) ;

                // Before this, talk_chk mode 3 searched in the facing direction. -32769 is the
                // complement of 32768, so this clears that one flag bit each time this branch
                // runs.
                app.gchr_flg[app.plyIdx] &= -32769 ;

                // act3 is compared with atrWlk limits. A value up to atrWlk[3] starts action 11,
                // or action 9 under the scr_hensu[3700] test when ply_fal_flg is 1. Only otherwise
                // does a value up to atrWlk[5] call srip_spc_key_set, and only when spike_chk is
                // false.
                if( act3 >= 0 )
                {
                    if( app.atrWlk[3] > 0 && act3 <= app.atrWlk[3] )
                    {
                        if( app.ply_fal_flg == 1 )
                        {
                            if( ( app.scr_hensu[ 3700 ] & 5 ) == 4 ||
                                ( app.scr_hensu[ 3700 ] & 8 ) != 0 )
                            {
                                ply_act_init( app, app.plyIdx, 9 ) ;
                                tlkFlg = -2 ;
                            }
                        }
                        else
                        {
                            ply_act_init( app, app.plyIdx, 11 ) ;
                            tlkFlg = -2 ;
                        }
                    }
                    else if( app.atrWlk[5] > 0 &&
                        act3 <= app.atrWlk[5] && !spike_chk(app))
                    {
                        srip_spc_key_set(app);
                    }
                }

                // The encounter check runs only while ply_act_flg is -1.
                if( app.ply_act_flg == -1 )
                {
                    encounter_chk( app ) ;
                }
            }


            // spc_key_set(app, 0, 0, 2) runs on every fifth pass: counts 1 to 4 do nothing, and at
            // 5 the count returns to 0 and the call is made.
            app.not_srip_cnt ++ ;
            if( app.not_srip_cnt > 4 )
            {
                app.not_srip_cnt = 0 ;
                spc_key_set( app, 0, 0, 2 ) ;
            }

            // The cobweb check uses the centre of the attribute box. For example x 120 with
            // gchr_atr_size_x 30 gives 135, since integer division halves the size.
            int posx = app.gchr_x[app.plyIdx] + app.gchr_atr_size_x[app.plyIdx] / 2 ;
            int posy = app.gchr_y[app.plyIdx] + app.gchr_atr_size_y[app.plyIdx] / 2 ;

            cobweb_timer_chk( app, posx, posy ) ;
            boots_ctrl( app ) ;
        }

        // Dispatch after the arrival checks. With the KEY_DIR_SHARP bit or a sub jump, only
        // ply_buf_chk is reset, and only when the KEY_DIR_18 bit is off. A pending ilGetFlg starts
        // action 11 at the event position. Otherwise the input path runs, but only with no talk
        // target and map_effect_mode 0.
        if( ( app.scr_hensu[3700] & KEY_DIR_SHARP ) != 0 ||
            app.ply_sub_jmp_flg != 0 )
        {
            if( ( app.scr_hensu[3700] & KEY_DIR_18 ) == 0 )
            {
                app.ply_buf_chk = 0 ;
            }
        }
        else if( ilGetFlg != 0 )
        {
            app.chr_eve_pos_x = app.gchr_x[app.plyIdx];
            app.chr_eve_pos_y = app.gchr_y[app.plyIdx];

            ply_act_init( app, app.plyIdx, 11 ) ;
        }
        else if( tlkFlg == -1 && app.map_effect_mode == 0 )
        {
            // 話しかけてないなら解除
            if( app.gchr_talk_id != -1 )
            {
                // Releases the previous talk partner's facing lock before looking for a new one.
                app.gchr_talk_flg[app.gchr_talk_id] = -1 ; 
                app.gchr_talk_id = -1 ;
            }

            // talk_chk mode 1 searches along the move direction first. When not sliding
            // (ply_srp_cnt 0) it falls back to the facing direction. ship_btn_ctrl gets the target
            // found, or, when none is found, the result of the SYS_KEY_BUTTON_ON search.
            tlkFlg = talk_chk( app, 
                                app.plyIdx, 
                                app.gchr_x[app.plyIdx], app.gchr_y[app.plyIdx], 
                                app.gchr_move_muki[app.plyIdx], 1 ) ;

            if( app.ply_srp_cnt == 0 && tlkFlg == -1 )
            {
                tlkFlg = talk_chk( app, 
                                    app.plyIdx, 
                                    app.gchr_x[app.plyIdx], app.gchr_y[app.plyIdx], 
                                    app.gchr_muki[app.plyIdx], 1 ) ;
            }

            if( tlkFlg == -1 )
            {
                ship_btn_ctrl( app, talk_chk( app, 
                                             app.plyIdx, 
                                             app.gchr_x[app.plyIdx], app.gchr_y[app.plyIdx], 
                                             app.gchr_move_muki[app.plyIdx], SYS_KEY_BUTTON_ON ) ) ;
            }
            else
            {
                // その場で調べる
                ship_btn_ctrl( app, tlkFlg ) ;
            }

            // && binds tighter than ||, so this reads: think count 0, or (tnk_act_chk true and
            // nothing pushed).
            if( app.gchr_think_cnt[app.plyIdx] == 0 || tnk_act_chk( app, app.plyIdx ) &&
                app.pshChr == -1 )
            {
              // A looping mover exists and scr_msg_wait is 3: select on that character ends its
              // loop. genFlg 0 keeps the player from walking on this frame.
              if( app.move_lop_chr >= 0 &&
                  app.scr_msg_wait == 3 && 
                  ( app.joyTrg & _KEY_DIR_SELECT ) != 0 )
              {
                  tlkFlg = chr_touch_chk( app, app.plyIdx, app.gchr_x[app.plyIdx], app.gchr_y[app.plyIdx] ) ;
                  if( tlkFlg == app.move_lop_chr )
                  {
                      move_lop_end_set( app, app.move_lop_chr ) ;
                  }

                  app.genFlg = 0 ;
              }
              else if( app.scr_msg_wait == 0 &&
                  app.play_lock_cnt == 0 &&
                  spc_flg == 0 &&
                  app.ply_efe_cnt < 0 &&
                  update == 0 )
              {
                // 通常の歩き処理
                shared_data.sys_window_flg |= KEY_DIR_2 ;

                // Reached only with no message wait, no play lock, no effect (ply_efe_cnt
                // negative), spc_flg 0 and update 0. If more than one tick passed since the last
                // walking frame, the timer gets one extra tick. Example: old 10 and timer 13 give
                // a difference of 3, so the timer becomes 14 and old becomes 14.
                hit_speed_chk = ( int )( game_synch_timer - game_synch_timer_old ) ;
                if( hit_speed_chk > 1 )
                {
                    game_synch_timer ++ ;
                }
                game_synch_timer_old = game_synch_timer ;


                app.genFlg = 0 ;

                // For party index 1, any trigger in 201326592 (the 67108864 and 134217728 bits)
                // adds _KEY_DIR_17 and clears ply_nor_skill_button, unless move_add_lock is set.
                if( app.plyIdx == 1 && ( app.joyTrg & 201326592L ) != 0 &&
                    app.move_add_lock == 0 )
                {
                    app.ply_nor_skill_button = 0 ;
                    app.joyTrg |= _KEY_DIR_17 ;
                }

                // With sys_save[KEY_DIR_SC_DN] at 0, holding 67108864 strips both it and 134217728
                // (the negative mask is the complement of 201326592) and counts ply_up_cnt up. The
                // count stops at KEY_DIR_6, and on that one frame, on foot, 16777216 is injected.
                // Any release with a nonzero count injects 67108864 for party index 0.
                if( app.sys_save[KEY_DIR_SC_DN] == 0 )
                {
                    if( ( app.joy & 67108864L ) != 0 ||
                        ( app.joyTrg & 67108864L ) != 0 ||
                        ( app.joyAddTrg & 67108864L ) != 0 ||
                        ( app.joyAdd & 67108864L ) != 0 )
                    {
                        app.joy &= -201326593L ;
                        app.joyTrg &= -201326593L ;
                        app.joyAddTrg &= -201326593L ;
                        app.joyAdd &= -201326593L ;

                        if( app.ply_up_cnt < KEY_DIR_6 )
                        {
                            app.ply_up_cnt ++ ;
                            if( app.ply_up_cnt == KEY_DIR_6 &&
                                app.scr_flg[KEY_DIR_23] == 0 )
                            {
                                app.joy |= 16777216L ;
                                app.joyTrg |= 16777216L ;
                                app.joyAddTrg |= 16777216L ;
                                app.joyAdd |= 16777216L ;
                            }
                        }
                    }
                    else if( app.ply_up_cnt > 0 )
                    {
                        app.ply_up_cnt = 0 ;

                        if( app.plyIdx == 0 )
                        {
                        app.joyTrg |= 67108864L ;
                        app.joy |= 67108864L ;
                        }
                    }
                }
                else
                {
                    // キー入力クリア
                    app.joy &= -67108865L ;
                    // In the other setting 67108864 is always stripped. A 134217728 trigger is
                    // turned into 67108864 in all four words, or else a _KEY_DIR_14 trigger is
                    // turned into 16777216. There is no hold counting.
                    app.joyTrg &= -67108865L ;
                    app.joyAddTrg &= -67108865L ;
                    app.joyAdd &= -67108865L ;

                    if( ( app.joyTrg & 134217728L ) != 0 )
                    {
                        app.joy |= 67108864L ;
                        app.joyTrg |= 67108864L ;
                        app.joyAddTrg |= 67108864L ;
                        app.joyAdd |= 67108864L ;
                    }
                    else if( ( app.joyTrg & _KEY_DIR_14 ) != 0 )
                    {
                        app.joy |= 16777216L ;
                        app.joyTrg |= 16777216L ;
                        app.joyAddTrg |= 16777216L ;
                        app.joyAdd |= 16777216L ;
                    }
                }

                // For party index 0 with a select trigger while scr_hensu[3700] has KEY_DIR_SC_UP
                // bits, bit 1024 is removed from joyTrg (-1025 is its complement) and 67108864 is
                // added in its place.
                if( app.plyIdx == 0 && ( app.joyTrg & _KEY_DIR_SELECT ) != 0 &&
                    ( app.scr_hensu[ 3700 ] & KEY_DIR_SC_UP ) != 0 )
                {
                    app.joyTrg &= -1025L ;
                    app.joyTrg |= 67108864L ;
                }

                // パーティ返還禁止判定
                if( ( app.scr_hensu[ 3700 ] & 76 ) != 0 ||
                    app.ply_act_flg == 3 || app.ply_act_flg == 2 ||
                    app.scr_flg[ 1702 ] != 0 )
                {
                    // -566231041 is the complement of 566231040, so the party keys are removed
                    // from the trigger and add words. joy itself is kept. chg_not_cnt is set to 5
                    // and also keeps chg_key_flg from clearing at the top of the method.
                    app.joyTrg &= -566231041L ;
                    app.joyAddTrg &= -566231041L ;
                    app.joyAdd &= -566231041L ;
                    app.chg_not_cnt = 5 ;
                }

                // The stripping continues while chg_not_cnt is positive. Example: set to 5, it
                // becomes 4 on this frame, and the next four frames still strip, counting 4, 3, 2
                // and 1 down to 0.
                if( app.chg_not_cnt > 0 )
                {
                    app.joyTrg &= -566231041L ;
                    app.joyAddTrg &= -566231041L ;
                    app.joyAdd &= -566231041L ;
                }

                if( app.chg_not_cnt > 0 )
                {
                    app.chg_not_cnt -- ;
                }

                // menuKeyChk is set only when nothing moves: no movKey, no warp walk and no move
                // bits held.
                if( app.movKey == 0 && app.worpWalk == 0 &&
                    ( app.joy & DEF_KEY_MOVE ) == 0 )
                {
                    shared_data.menuKeyChk = _KEY_DIR_SOFT1 ;
                }

                // While layer 1 is zoomed, any trigger in 230144 resets the zoom through efe_set
                // and is consumed (-230145 is its complement), so it does not also act as a button
                // below.
                if( layer_zoom[1] != 1.0F && ( app.joyTrg & 230144L ) != 0 )
                {
                    efe_set( app, KEY_DIR_7, 3, 100, 0, 0 ) ;
                    pinch_flg = 0 ;
                    app.joyTrg &= -230145L ;
                }

                // Auto-heal prompt. A 192 press in joyCnt toggles selAsk, since (0+1)&1 is 1 and
                // (1+1)&1 is 0. A confirm in 263424 without SOFT1 during phase 1 runs hp_auto_heal
                // when _KEY_DIR_4 is pressed or selAsk is 0. Any other confirm, or _KEY_DIR_5 in
                // phase 1, cancels back to 0.
                if( app.heal_auto_pha != 0 )
                {
                    if( ( app.joyCnt & 192L ) != 0 )
                    {
                        snd_req_sub( app, KEY_DIR_8, 1 ) ;
                        app.selAsk = ( app.selAsk + 1 ) & 1 ;
                    }
                    else if( ( app.joyTrg & 263424L ) != 0 )
                    {
                        // hp_auto_heal returning 1 or 2 selects phase 3 or 4, and any other result
                        // leaves phase 2. Later phases do not pass this phase-1 test, so a confirm
                        // while in them only plays the sound and cancels.
                        if( ( app.joyTrg & _KEY_DIR_SOFT1 ) == 0 && app.heal_auto_pha == 1 )
                        {
                            snd_req_sub( app, KEY_DIR_9, 1 ) ;

                            if( ( app.joyTrg & _KEY_DIR_4 ) != 0 || app.selAsk == 0 )
                            {
                                heal_ret = hp_auto_heal( app ) ;

                                // 自動回復開始
                                app.heal_auto_pha = 2 ;

                                if( heal_ret == 1 )
                                {
                                    // HP回復不要
                                    app.heal_auto_pha = 3 ;
                                }
                                else if( heal_ret == 2 )
                                {
                                    // MP回復不要
                                    app.heal_auto_pha = 4 ;
                                }
                            }
                            else
                            {
                                // キャンセル
                                app.heal_auto_pha = 0 ;
                            }
                        }
                        else
                        {
                            snd_req_sub( app, KEY_DIR_9, 1 ) ;
                            // キャンセル
                            app.heal_auto_pha = 0 ;
                        }
                    }
                    else if( app.heal_auto_pha == 1 && ( app.joyTrg & _KEY_DIR_5 ) != 0 )
                    {
                        // キャンセル
                        snd_req_sub( app, KEY_DIR_9, 1 ) ;
                        app.heal_auto_pha = 0 ;
                    }

                    // On leaving the prompt the soft keys are restored the same way as at the top,
                    // and ply_next_pos_wait gets 5 frames.
                    if( app.heal_auto_pha == 0 )
                    {
                        app.sftKeyChg = 2 ;
                        if( world_flg_ride_map_get( app, 0 ) != 0 )
                        {
                            app.sftKeyChg2 = 5 ;
                        }

                        app.ply_next_pos_wait = 5 ;
                    }
                }
                else if( app.libra_mode_flg != 0 )
                {
                }
                // メニュー選択
                else if( app.movKey == 0 &&
                    app.ply_next_pos_x == -1 && app.ply_next_pos_y == -1 &&
                    ( ( app.joy & _KEY_DIR_SOFT1 ) != 0 || ( app.joyTrg & _KEY_DIR_SOFT1 ) != 0 ) &&
                    app.scr_flg[219] == 0 )
                {
                    // The branches from here on form one chain: the first condition that matches
                    // wins, so a held key that is earlier in the chain blocks the later ones. The
                    // main menu opens only on the trigger, and holding the key just keeps the
                    // lower branches from running. Position and facing are saved in
                    // scr_hensu[294], [295] and [1110].
                    if( ( app.joyTrg & _KEY_DIR_SOFT1 ) != 0 )
                    {
                        snd_req_sub( app, KEY_DIR_9, 1 ) ;

                        app.mnuFlg = KEY_DIR_18 ;
                        app.sftKeyChg2 = 0 ;
                        app.sftKeyChg = 0 ;
                        app.scr_hensu[7] = 1 ;
                        app.selMnu = 0 ;
                        draw_2d_req_init( app ) ;
                        syuukaku_time_err_chk( app ) ;
                        sel_ctrl_sub_init(app, 2, app.selMnu, KEY_DIR_SC_UP, 6, 1);

                        app.scr_hensu[ 294 ] = app.gchr_object_x[app.plyIdx] ;
                        app.scr_hensu[ 295 ] = app.gchr_object_y[app.plyIdx] ;
                        app.scr_hensu[1110] = app.gchr_muki[app.plyIdx];

                        app.cur_col = 0 ;
                        app.show_stat_sel = 0 ;
                        app.show_chr = 0 ;
                        app.show_skill_flg = 0 ;
                        app.show_chr_sel = 0 ;

                        app.sub_menu_flg = 0 ;
                        app.item_chg_flg = 0 ;
                        app.player_max = ( sbyte )player_num_get( app ) ;
                        app.map_name_pha = 0 ;
                        app.show_item_sel = 0 ;
                        app.show_quest_sel = 0 ;
                        app.jidou_muki = -1 ;
                        app.genCnt = 0 ;
                        app.menu_btl_flg = 0;
                        app.menu_act_time = -10 ;
                        // The four loops give each group of three menu_move_time entries the
                        // values 5, 3 and 1: indices 0,1,2, then 5,4,3, then 8,7,6, then 9,10,11.
                        // For example i = 4 gives 5 - (5-4)*2 = 3.
                        for( i = 0; i <= 2; i ++ )
                        {
                            app.menu_move_time[i] = 5 - (i)*2 ;
                        }
                        for( i = 5; i > 2; i -- )
                        {
                            app.menu_move_time[i] = 5 -  (5-i)*2;
                        }
                        for( i = 8; i > 5; i -- )
                        {
                            app.menu_move_time[i] = 5 -  (8-i)*2;
                        }
                        for( i = 9; i <= 11; i ++ )
                        {
                            app.menu_move_time[i] = 5 -  (i-9)*2;
                        }
                        app.sub_cock_draw_cancel_flg = 0;
                        app.menu_title = "MENU";
                        shared_data.key_spr_not_draw = 1 ;
                        cock_half_wait_init( app ) ;
                        ply_next_pos_init( app ) ;
                        sp_chr_save( app, app.scr_hensu[299], app.scr_hensu[300] ) ;

                        wep_work_err_chk( app ) ;
                        app.top_change_menu_flg = 0 ;
                    }
                }
                else if( app.movKey == 0 &&
                    app.ply_next_pos_x == -1 && app.ply_next_pos_y == -1 &&
                    ( app.joy & _KEY_DIR_2 ) != 0  && app.sys_save[KEY_DIR_ALL] != 0 )
                {
                    // The system menu needs sys_save[KEY_DIR_ALL] to be nonzero. It is blocked by
                    // scr_flg[KEY_DIR_1], scr_hensu[261], btl_jump or scr_flg[159]. selCurPos,
                    // selCurSubPos, use_item_num and use_item_chr start at -1.
                    if( ( app.joyTrg & _KEY_DIR_2 ) != 0 &&
                        app.scr_flg[KEY_DIR_1] == 0 && app.scr_hensu[261] == 0 &&
                        app.btl_jump == 0 && app.scr_flg[159] == 0 )
                    {
                        snd_req_sub( app, KEY_DIR_9, 1 ) ;
                        app.mnuFlg = KEY_DIR_SHARP ;
                        app.sftKeyChg2 = 0 ;
                        app.scr_hensu[7] = 1 ;
                        app.scr_hensu[ 294 ] = app.gchr_object_x[app.plyIdx] ;
                        app.scr_hensu[ 295 ] = app.gchr_object_y[app.plyIdx] ;
                        app.scr_hensu[1110] = app.gchr_muki[app.plyIdx];
                        app.selMnu = KEY_DIR_SC_UP ;
                        app.selSys = 0 ;
                        app.player_max = ( sbyte )player_num_get( app ) ;
                        app.map_name_pha = 0 ;
                        app.itemIdxSta = 0 ;
                        app.itemIdx = 0 ;
                        app.show_stat_sel = 0 ;
                        app.show_chr = 0 ;
                        app.selGrp = 0 ;
                        app.selCurPos = -1 ;
                        app.selCurSubPos = -1 ;
                        app.item_use_mode = 0 ;
                        app.use_item_num = -1 ;
                        app.use_item_chr = -1 ;
                        app.selEqu = 0 ;
                        app.selUse = 0 ;
                        app.selSubMnu = 0 ;
                        app.jidou_muki = -1 ;
                        app.menu_act_time = -1;
                        app.sub_cock_draw_cancel_flg = 0;
                        app.scut_save_flg = 1 ;
                        shared_data.key_spr_not_draw = 1 ;
                        cock_half_wait_init( app ) ;
                        draw_2d_req_init( app ) ;
                        ply_next_pos_init( app ) ;
                        menu_save_init( app ) ;
                        app.sftKeyChg = 0 ;
                    }
                }
                else if( app.scr_hensu[KEY_DIR_6] >= KEY_DIR_11 && 
                    app.movKey == 0 && app.ply_next_pos_x == -1 && app.ply_next_pos_y == -1 &&
                    ( ( app.joy & _KEY_DIR_3 ) != 0 ||
                    hp_history_btn_chk( 1 ) ) )
                {
                    // The libra branch is entered when scr_hensu[KEY_DIR_6] is at least KEY_DIR_11
                    // and either _KEY_DIR_3 is held or hp_history_btn_chk(1) is true. It opens
                    // only when the map has enemies, sys_save[KEY_DIR_15] is set and
                    // get_emy_pop_cnt is positive. The view is built from the current scroll
                    // position.
                    if( app.sys_save[ KEY_DIR_15 ] != 0 &&
                        app.map_emy_flg != 0 &&
                        get_emy_pop_cnt( app ) > 0 )
                    {
                        if( ( app.joyTrg & _KEY_DIR_3 ) != 0 ||
                            hp_history_btn_chk( 1 ) )
                        {
                            if( app.libra_mode_flg == 0 )
                            {
                                snd_req_sub( app, KEY_DIR_9, 1 ) ;
                                app.libra_mode_flg = 1 ;
                                app.selAsk = 0 ;

                                ply_next_pos_init( app ) ;

                                app.sftKeyChg = 3 ;
                                app.sftKeyChg2 = 0 ;
                                app.map_name_pha = 0 ;
                                emy_pos_libra_set( app, app.scr_x, app.scr_y ) ;
                            }
                        }
                    }
                }
                else if( app.movKey == 0 && app.ply_next_pos_x == -1 && app.ply_next_pos_y == -1 &&
                    ( app.joy & _KEY_DIR_21 ) != 0 )
                {
                    // A _KEY_DIR_21 trigger only clears the touch target, but holding the key
                    // still blocks every branch below.
                    if( ( app.joyTrg & _KEY_DIR_21 ) != 0 )
                    {
                        ply_next_pos_init( app ) ;
                    }
                }
                else if( app.movKey == 0 &&  app.ply_next_pos_x == -1 && app.ply_next_pos_y == -1 &&
                    ( app.joy & _KEY_DIR_20 ) != 0 )
                {
                    // Needs a map size and image 57 to be loaded. sys_save[65] toggles between 1
                    // and 2, and any other value becomes 1. data_idx_save then stores sys_save.
                    if( app.map_size_x != 0 && shared_data.all_img[57] != -1 && 
                        ( app.joyTrg & _KEY_DIR_20 ) != 0 )
                    {
                        snd_req_sub( app, KEY_DIR_9, 1 ) ;

                        if( app.sys_save[ 65 ] == 1 )
                        {
                            app.sys_save[ 65 ] = 2 ;
                        }
                        else
                        {
                            app.sys_save[ 65 ] = 1 ;
                        }

                        data_idx_save( app, app.sys_save, 0, 0, SYS_KEY_BUTTON_ON ) ;
                    }
                }
                else if( app.movKey == 0 && ( app.scr_hensu[3700] & 1 ) == 0 &&
                    app.scr_hensu[269] >= 0 && app.scr_hensu[269] < 2 &&
                    app.scr_hensu[270] >= 0 && app.scr_hensu[270] < 2 &&
                    app.ply_fal_flg != 2 && app.last_sepa_cnt == 0 &&
                    ( ( app.joyAddTrg | app.joyAdd ) & 16777216L ) == 16777216L )
                {
                    // 切り替え
                    if( ( app.scr_hensu[ 3700 ] & 2 ) != 0 &&
                        chr_dis_get( app, app.plyIdx, app.ply_sub_num, 0 ) < 60 )
                    {
                        // Split or rejoin, entered on 16777216 with scr_hensu[3700] bit 1 off,
                        // scr_hensu[269] and [270] both 0 or 1, and no hole state or cooldown.
                        // When bit 2 (split) is on and the partner is closer than 60, the pair
                        // rejoins: -3 is the complement of 2. When split but 60 or farther, only
                        // the cooldowns are set.
                        app.scr_hensu[ 3700 ] &= -3 ;
                        app.ply_sub_mov_flg = 0 ;
                        app.last_sepa_cnt = 7 ;
                        snd_req_sub( app, KEY_DIR_9, 1 ) ;
                    }
                    else if( ( app.scr_hensu[ 3700 ] & 2 ) == 0 )
                    {
                        // When not split, action 8 starts on the player and the partner faces 3.
                        // last_sepa_cnt 7 blocks this branch and the party-change branch for the
                        // next 7 frames.
                        ply_act_init( app, app.plyIdx, 8 ) ;
                        app.gchr_muki[app.ply_sub_num] = 3 ;
                        app.last_sepa_cnt = 7 ;
                        snd_req_sub( app, KEY_DIR_9, 1 ) ;
                    }
                    app.chg_key_flg = 0 ;
                    app.chg_key_flgw = CHG_KEY_ON_WAIT_CNT + 2 ;
                }
                else if( app.movKey == 0 && ( app.joyTrg & ( _KEY_DIR_MENU ) ) != 0 )
                {
                    snd_req_sub( app, KEY_DIR_8, 1 ) ;
                    app.magSelFlg = 1 ;
                    ply_efe_draw_clr( app ) ;
                    app.map_name_pha = 0  ;
                    app.sftKeyChg = 3 ;
                    app.sftKeyChg2 = 0 ;

                    shared_data._selNum = -1 ;
                    shared_data.syswindow_key_on_wait = 1 ;

                    shared_data.sys_window_flg &= -17 ;
                }
                else if( app.movKey == 0 && 
                         app.ply_next_pos_x == -1 && app.ply_next_pos_y == -1 &&
                         ( app.joy & 512L ) != 0 && app.sys_save[KEY_DIR_MAX] != 0 )
                {
                    if( ( app.joyTrg & 512L ) != 0 )
                    {
                        snd_req_sub( app, KEY_DIR_9, 1 ) ;

                        efe_set( app, 14, 5, 0, 0, 0 ) ;
                        app.efe_end_next_pha = KEY_DIR_26 ;
                        app.bk_gamPha = app.gamPha ;
                        app.jidou_muki = -1 ;
                    }
                }
                else if( app.movKey == 0 && app.worpWalk == 0 && app.last_sepa_cnt == 0 &&
                    ( ( app.joyAddTrg & 566231040L ) == _KEY_DIR_8 ||
                      ( app.joyAddTrg & 566231040L ) == _KEY_DIR_9 ||
                      ( app.joyAddTrg & 566231040L ) == _KEY_DIR_15 ) )
                {
                    // joyAddTrg masked with 566231040 must equal exactly one of _KEY_DIR_8,
                    // _KEY_DIR_9 or _KEY_DIR_15, so pressing two of them together matches none.
                    // The swap itself also needs the USER_KEY_BUTTON_MAX bits off, scr_hensu[269]
                    // and [270] both 0 or 1, and scr_flg[1702] at 0.
                    app.chg_key_flg = 0 ;
                    app.chg_key_flgw = CHG_KEY_ON_WAIT_CNT ;

                    if( ( app.scr_hensu[3700] & USER_KEY_BUTTON_MAX ) == 0 &&
                        app.scr_hensu[269] >= 0 && app.scr_hensu[269] < 2 &&
                        app.scr_hensu[270] >= 0 && app.scr_hensu[270] < 2 &&
                        app.scr_flg[1702] == 0 )
                    {
                        // A 16777216 trigger under the bit 4/8 test starts action 9 instead, and
                        // only when there is no floor distance (flo_flg 0). All input words are
                        // zeroed so nothing else reacts this frame.
                        if( ( app.joyTrg & 16777216L ) != 0 &&
                            ( ( app.scr_hensu[ 3700 ] & 5 ) == 4 ||
                              ( app.scr_hensu[ 3700 ] & 8 ) != 0 ) )
                        {
                            if( flo_flg == 0 )
                            {
                                app.last_sepa_cnt = 6 ;
                                ply_act_init( app, app.plyIdx, 9 ) ;
                                snd_req_sub( app, KEY_DIR_9, 1 ) ;
                                app.joyTrg = app.joy = app.joyAdd = app.joyAddTrg = 0 ;
                            }
                        }
                        else if( ( app.scr_hensu[3700] & 1 ) == 0 )
                        {
                            // Precedence groups this as (index 0 and _KEY_DIR_9) or (index 1 and
                            // _KEY_DIR_8) or _KEY_DIR_15. So _KEY_DIR_15 swaps from either side,
                            // and each of the other two works only from one side.
                            if( app.plyIdx == 0 && ( app.joyAddTrg & _KEY_DIR_9 ) != 0 ||
                                ( app.plyIdx == 1 && ( app.joyAddTrg & _KEY_DIR_8 ) != 0 ||
                                  ( app.joyAddTrg & _KEY_DIR_15 ) != 0 ) )
                            {
                                app.last_sepa_cnt = 6 ;
                                ply_main_chg( app ) ;
                                // With continue_flg 2 the sp_chr_save call is skipped and the
                                // cooldown becomes KEY_DIR_6. ret 10 tells the caller that control
                                // changed hands on this frame.
                                if( app.continue_flg != 2 )
                                {
                                sp_chr_save( app, app.scr_hensu[299], app.scr_hensu[300] ) ;
                                }
                                else
                                {
                                app.last_sepa_cnt = KEY_DIR_6 ;
                                }
                                app.joyTrg = app.joy = app.joyAdd = app.joyAddTrg = 0 ;
                                snd_req_sub( app, KEY_DIR_9, 1 ) ;
                                ret = 10 ;
                            }
                        }
                    }
                }
                else if( app.movKey == 0 &&
                    ( ( app.joyTrg & 2348810240L ) != 0 || ( app.joy & _KEY_DIR_SELECT ) != 0 ||
                      ( app.ply_next_talk_id != -1 && app.ply_next_talk_id == tlkFlg &&
                        app.gchr_x[app.plyIdx] % 60 == 0 && app.gchr_y[app.plyIdx] % 60 == 0 ) ||
                      app.magTrg != 0 || app.mag_atk_cnt != 0 ) )
                {
                    // While layer 1 is zoomed, the action button only resets the zoom and drops
                    // any touch target.
                    if( layer_zoom[1] != 1.0F )
                    {
                        efe_set( app, KEY_DIR_7, 3, 100, 0, 0 ) ;
                        pinch_flg = 0 ;
                        if( app.ply_next_pos_x != -1 || app.ply_next_pos_y != -1 )
                        {
                            ply_next_pos_init( app ) ;
                        }
                    }
                    else
                    {
                        // Entered on a trigger in 2348810240, on select held, on a stored
                        // auto-talk target reached on the 60 grid (x 120 and y 180 both give
                        // remainder 0), or on magTrg or mag_atk_cnt. genFlg 1 lets walking
                        // continue unless an event starts.
                        eve_go_flg = false ;
                        app.genFlg = 1 ;
                        app.chg_key_flg = 0 ;
                        app.chg_key_flgw = CHG_KEY_ON_WAIT_CNT ;

                        // A 67108864 trigger picks an action target instead of talking, and only
                        // for party index 0.
                        if( ( app.joyTrg & 67108864L ) != 0 )
                        {
                            if( tlkFlg != -1 && app.plyIdx == 0 )
                            {
                                // && binds tighter, so type 1 needs gchr_flg bit 8 off and
                                // gchr_dmg at -1, while types 3, 8 and 10 need nothing more.
                                if( app.gchr_char_type[tlkFlg] == 3 || app.gchr_char_type[tlkFlg] == 8 ||
                                    app.gchr_char_type[tlkFlg] == 10 ||
                                    app.gchr_char_type[tlkFlg] == 1 && ( app.gchr_flg[tlkFlg] & 8 ) == 0 &&
                                    app.gchr_dmg[tlkFlg] == -1 )
                                {
                                    // Only weights whose last decimal digit is not 0 qualify. For
                                    // example 23 gives 3 and is taken, while 20 gives 0 and is
                                    // refused.
                                    if( app.gchr_weight[tlkFlg] % 10 > 0 )
                                    {
                                        w = tlkFlg ;
                                    }
                                }
                            }
                        }
                        else if( ( app.joyNowTrg & _KEY_DIR_SELECT ) != 0 ||
                                 app.ply_next_talk_id != -1 && app.ply_next_talk_id == tlkFlg )
                        {
                            app.jidou_muki = -1 ;
                            // Talking happens only on foot (scr_flg[KEY_DIR_23] 0). scr_hensu[11]
                            // records who speaks.
                            if( tlkFlg != -1 && app.scr_flg[KEY_DIR_23] == 0 )
                            {
                                app.scr_hensu[11] = ( short )app.plyIdx ;
                                eve_go_flg = Scr_event_go_chk( app, (short)tlkFlg ) ;
                                if( eve_go_flg )
                                {
                                    app.genFlg = 0 ;
                                    app.gchr_talk_id = tlkFlg ;
                                    // talk_dir_chk gives the partner's facing, or -1.
                                    app.gchr_talk_flg[tlkFlg] = ( sbyte )talk_dir_chk( app, tlkFlg, app.plyIdx ) ;
                                    if( app.gchr_talk_flg[tlkFlg] != -1 )
                                    {
                                        // The player faces the opposite way via (dir + 2) & 3, so
                                        // 1 gives 3 and 2 gives 0. With -1, the player is turned
                                        // toward the partner only when the move direction and the
                                        // facing differ.
                                        app.gchr_muki[app.plyIdx] = ( sbyte )( ( app.gchr_talk_flg[tlkFlg] + 2 ) & 3 ) ;
                                    }
                                    else if( app.gchr_move_muki[app.plyIdx] != app.gchr_muki[app.plyIdx] )
                                    {
                                        talk_muki = move_muki_get( app,
                                                                   app.gchr_x[app.plyIdx], app.gchr_y[app.plyIdx],
                                                                   app.gchr_x[tlkFlg], app.gchr_y[tlkFlg] ) ;
                                        app.gchr_move_muki[app.plyIdx] = app.gchr_muki[app.plyIdx] = talk_muki ;
                                    }
                                    app.map_name_pha = 0 ;
                                }
                            }
                            else if( app.scr_hensu[299] <= 0 )
                            {
                                // 乗り物の乗り降り
                                if( app.scr_flg[KEY_DIR_23] == 0 )
                                {
                                    // With no talk target and scr_hensu[299] at 0 or less, the
                                    // button boards or leaves vehicles. On foot, talk_chk with
                                    // SYS_KEY_BUTTON_ON returns the vehicle number: 2 with ride
                                    // map 2 starts KEY_DIR_14, and 3 with ride map 3 starts
                                    // KEY_DIR_25.
                                    tlkFlg = talk_chk( app, app.plyIdx,
                                                       app.gchr_x[app.plyIdx], app.gchr_y[app.plyIdx],
                                                       app.gchr_move_muki[app.plyIdx], SYS_KEY_BUTTON_ON ) ;
                                    if( tlkFlg == 2 && world_flg_ride_map_get( app, 2 ) != 0 )
                                    {
                                        app.scr_hensu[3] = KEY_DIR_14 ;
                                        app.scr_hensu[0] = 1 ;
                                        app.air_ship_ofy = 0 ;
                                        app.air_ship_addy = KEY_DIR_SC_UP ;
                                        app.jidou_muki = -1 ;
                                        // The climb starts from height 0 at KEY_DIR_SC_UP per
                                        // frame through the airship block above. cel_move_cnt 4
                                        // makes each cell step 15 from the next frame on.
                                        cel_move_cnt = 4 ;
                                        nuru_chk_tbl = nuru_chk_tbl_base ;
                                    }
                                    else if( tlkFlg == 3 && world_flg_ride_map_get( app, 3 ) != 0 )
                                    {
                                        app.scr_hensu[3] = KEY_DIR_25 ;
                                        app.scr_hensu[0] = 1 ;
                                        app.air_ship_ofy = 0 ;
                                        app.air_ship_addy = KEY_DIR_SC_UP ;
                                        app.jidou_muki = -1 ;
                                        cel_move_cnt = 4 ;
                                        nuru_chk_tbl = nuru_chk_tbl_base ;
                                    }
                                }
                                else if( app.scr_flg[KEY_DIR_23] == 1 )
                                {
                                    // Leaving the ship, only when ship_oriru_chk allows it, stores
                                    // the landing position in slot 1, scr_hensu[253] and [254],
                                    // and world_ride_pos_set index 0, then starts handler
                                    // KEY_DIR_13.
                                    if( ship_oriru_chk( app ) != 0 )
                                    {
                                        app.scr_hensu[3] = KEY_DIR_13 ;
                                        app.scr_hensu[0] = 1 ;
                                        app.scr_hensu[253] = app.gchr_x[1] = app.gchr_x[app.plyIdx] ;
                                        app.scr_hensu[254] = app.gchr_y[1] = app.gchr_y[app.plyIdx] ;
                                        world_ride_pos_set( app, 0, 0, app.scr_hensu[253] ) ;
                                        world_ride_pos_set( app, 0, 1, app.scr_hensu[254] ) ;
                                        app.jidou_muki = -1 ;
                                    }
                                }
                                else if( app.scr_flg[KEY_DIR_23] == 2 )
                                {
                                    if( airship_oriru_chk( app, 2 ) != 0 )
                                    {
                                        airship_ori_pos_hosei( app ) ;
                                        // A negative speed makes the airship block descend from
                                        // the next frame, 12 per frame. For example 96 reaches 0
                                        // after 8 frames, and the landing check then runs. Mode 5
                                        // does the same after rikka_oriru_chk.
                                        app.air_ship_addy = -12 ;
                                        app.jidou_muki = -1 ;
                                    }
                                }
                                else if( app.scr_flg[KEY_DIR_23] == 5 && rikka_oriru_chk( app, 2 ) != 0 )
                                {
                                    airship_ori_pos_hosei( app ) ;
                                    app.air_ship_addy = -12 ;
                                    app.jidou_muki = -1 ;
                                }
                            }
                        }

                        // Runs when no event started and the player is not in the hole. The action
                        // target is ply_act_num when positive, else the w chosen above, else the
                        // sub character.
                        if( !eve_go_flg && app.ply_fal_flg != 2 )
                        {
                            if( app.ply_act_num > 0 )
                            {
                                w = app.ply_act_num ;
                            }
                            else if( w < 0 )
                            {
                                w = app.ply_sub_num ;
                            }
                            // Actions start only for a party index other than 1 with no magic
                            // attack running, and only when ply_act_chk returns a positive action
                            // number.
                            if( ( app.joyTrg & 67108864L ) != 0 && app.plyIdx != 1 && app.mag_atk_cnt == 0 )
                            {
                                i = ply_act_chk( app, w ) ;
                                if( i > 0 )
                                {
                                    ply_act_init( app, w, i ) ;
                                }
                            }
                            app.spCnt = 0 ;
                        }
                    }
                }
                else if( ( app.gchr_flg[app.plyIdx] & SYS_KEY_BUTTON_MOVE_END ) == 0 )
                {
                    // With no button matched and the SYS_KEY_BUTTON_MOVE_END flag off, walking is
                    // allowed, and a pending quick save is written at the current position and
                    // facing.
                    app.genFlg = 1 ;
                    if( app.q_save_flg )
                    {
                        q_save( app, app.gchr_x[app.plyIdx], app.gchr_y[app.plyIdx], app.gchr_muki[app.plyIdx] ) ;
                        app.q_save_flg = false ;
                    }
                }
              }
              else
              {
                // Locked frames (message wait, play lock or effect) still allow walking. A quick
                // save is written only with no 3072 bits, no play lock, no movement in progress
                // and no update.
                app.genFlg = 1 ;
                if( ( app.gchr_flg[app.plyIdx] & 3072 ) == 0 && app.play_lock_cnt == 0 )
                {
                    if( spc_flg == 0 || app.ply_srp_cnt == 0 )
                    {
                        if( update == 0 && app.movKey == 0 && app.q_save_flg )
                        {
                            q_save( app, app.gchr_x[app.plyIdx], app.gchr_y[app.plyIdx], app.gchr_muki[app.plyIdx] ) ;
                            app.q_save_flg = false ;
                        }
                    }
                }
              }

              // 歩く処理
              if( app.genFlg == 1 )
              {
                // Walking: move_muki -1 means no step yet. mov_spd starts at one cell step, 15
                // when cel_move_cnt is 4.
                app.gchr_think_cnt[app.plyIdx] = 0 ;
                move_muki = -1 ;
                mov_spd = 60 / cel_move_cnt ;

                // speed_max_chk doubles the step unless both players fly together. It does not
                // apply during warp walking, under a script lock or while pushing.
                if( ( app.scr_hensu[3700] & 2 ) == 0 || ( app.scr_hensu[3700] & 128 ) == 0 )
                {
                    if( app.worpWalk == 0 && !Scr_lock_chk( app ) && app.pshChr == -1 &&
                        speed_max_chk( app ) != 0 )
                    {
                        mov_spd *= 2 ;
                    }
                }

                // In any vehicle the step is doubled (30 with cel_move_cnt 4). Mode 1 in the low
                // byte keeps the single step.
                if( app.scr_flg[KEY_DIR_23] != 0 )
                {
                    mov_spd = 60 / cel_move_cnt * 2 ;
                    if( ( app.scr_flg[KEY_DIR_23] & 255 ) == 1 )
                    {
                        mov_spd = 60 / cel_move_cnt ;
                    }
                }

                if( spc_flg == 0 )
                {
                    app.ply_srp_cnt = 0 ;
                }

                // Warp walking keeps going in the facing direction, and joy_wait is raised to at
                // least 3.
                if( app.worpWalk != 0 )
                {
                    move_muki = app.gchr_muki[app.plyIdx] ;
                    if( app.joy_wait < 3 )
                    {
                        app.joy_wait = 3 ;
                    }
                }
                else if( app.play_lock_cnt == 0 &&
                         ( spc_flg == 0 || app.ply_srp_cnt == 0 ) &&
                         update == 0 && app.movKey == 0 && pinch_flg == 0 &&
                         ( app.joy & 50176L ) == 0 )
                {
                    // Keys are read only with no lock, no movement in progress, no pinch and none
                    // of the 50176 bits held.
                    app.itemIdx = app.itemIdxSta = 0 ;
                    app.player_walk_end_flg_bk = 0 ;

                    chk_ply_spc_ctrl( app ) ;

                    shared_data.sys_window_flg |= KEY_DIR_2 ;

                    if( app.sys_save[ KEY_DIR_14 ] > 1 )
                        {
                        // (joy ^ mov_joy_old) & joy keeps the move bits down now but not last
                        // frame. Example: old 64 and joy 65 give 1. Both settings compute the same
                        // value. With sys_save[KEY_DIR_14] at 1 or less, touch_pos_chg_key may add
                        // bits toward the touch target, and jidou_muki is cleared while a target
                        // exists.
                        skill_check = ( int )( ( app.joy ^ app.mov_joy_old ) & app.joy & DEF_KEY_MOVE ) ;
                        }
                    else
                        {
                        skill_check = ( int )( ( app.joy ^ app.mov_joy_old ) & app.joy & DEF_KEY_MOVE ) ;
                        touch_pos_chg_key( app, ref skill_check, mov_spd ) ;
                        if( app.ply_next_pos_x != -1 || app.ply_next_pos_y != -1 )
                            {
                            app.jidou_muki = -1 ;
                            }
                        }

                    // While zoomed, a new move input or an active touch resets the zoom, and joy
                    // is cleared so no step is taken.
                    if( ( skill_check != 0 || app.sys_save[ KEY_DIR_14 ] <= 1 && touch_pos_x[0] != -1 ) &&
                        layer_zoom[1] != 1.0F )
                    {
                        skill_check = 0 ;
                        app.joy = 0 ; // 右クリックと衝突回避
                        efe_set( app, KEY_DIR_7, 3, 100, 0, 0 ) ;
                        pinch_flg = 0 ;
                        if( app.ply_next_pos_x != -1 || app.ply_next_pos_y != -1 )
                            {
                            ply_next_pos_init( app ) ;
                            }
                    }
                    else if( ( skill_check & DEF_KEY_MOVE ) == 0  && ( app.joy & DEF_KEY_MOVE ) != 0 && 
                        ( app.mov_joy_old & DEF_KEY_MOVE ) == ( app.joy & DEF_KEY_MOVE ) )
                    {
                        // No new bits with the same move bits held as last frame keeps last
                        // frame's direction, mov_vec. So a held diagonal stays diagonal even after
                        // one of its keys was pressed first.
                        move_muki = app.mov_vec ;
                    }
                    else
                    {
                        // key_bits is the held-over bits plus the new ones. Diagonals come first:
                        // 128+1 gives 5, 128+8 gives 6, 64+1 gives 4 and 64+8 gives 7. Otherwise
                        // only new bits are used, in the order 128, 64, 1, 8, giving 2, 0, 1 and
                        // 3. Example: 128 held and 1 newly pressed give 129, so 5.
                        key_bits = ( int )( ( app.mov_joy_old & app.joy | skill_check ) & DEF_KEY_MOVE ) ;
                        if( ( key_bits & 128 ) != 0 && ( key_bits & 1 ) != 0 )
                        {
                            move_muki = 5 ;
                        }
                        else if( ( key_bits & 128 ) != 0 && ( key_bits & 8 ) != 0 )
                        {
                            move_muki = 6 ;
                        }
                        else if( ( key_bits & 64 ) != 0 && ( key_bits & 1 ) != 0 )
                        {
                            move_muki = 4 ;
                        }
                        else if( ( key_bits & 64 ) != 0 && ( key_bits & 8 ) != 0 )
                        {
                            move_muki = 7 ;
                        }
                        else if( ( skill_check & 128 ) != 0 )
                        {
                            move_muki = 2 ;
                        }
                        else if( ( skill_check & 64 ) != 0 )
                        {
                            move_muki = 0 ;
                        }
                        else if( ( skill_check & 1 ) != 0 )
                        {
                            move_muki = 1 ;
                        }
                        else if( ( skill_check & 8 ) != 0 )
                        {
                            move_muki = 3 ;
                        }
                        // Quick save on stopping. Each frame with a direction raises
                        // game_q_save_flg and sets the wait to 1. On the first idle frame the wait
                        // drops to 0, and on the second, with scr_hensu[261] at 0, game_save runs
                        // in mode 3 and the flag clears.
                        if( move_muki == -1 )
                        {
                            if( game_q_save_wait > 0 )
                            {
                                game_q_save_wait -- ;
                            }
                            else if( game_q_save_flg > 0 && app.scr_hensu[261] == 0 )
                            {
                                game_q_save_flg = 0 ;
                                game_save( app, now_get_game_time(app), 3 ) ;
                            }
                        }
                        else
                        {
                            game_q_save_flg ++ ;
                            game_q_save_wait = 1 ;
                        }
                    }

                    // Falls back to key_vect_get on the raw joy word when the edge logic chose
                    // nothing.
                    if( move_muki == -1 )
                    {
                        move_muki = key_vect_get( app.joy ) ;
                    }

                    // Stored for the next frame's new-bit and same-bits tests.
                    app.mov_joy_old = ( int )app.joy ;
                    app.mov_vec = move_muki ;
                }

                // With sys_save[KEY_DIR_ANA_ALL2] set, a frame with no input keeps walking in
                // jidou_muki. -1 there means stop.
                if( move_muki == -1 &&
                    app.sys_save[ KEY_DIR_ANA_ALL2 ] != 0 )
                {
                    move_muki = app.jidou_muki ;
                }

                if( move_muki >= 0 )
                {
                    // A direction was chosen. With scr_flg[KEY_DIR_2] set, movKey 1 keeps the
                    // movement going on later frames through the continuation branch.
                    if( app.scr_flg[KEY_DIR_2] != 0 )
                    {
                        app.movKey = 1 ;
                    }

                    app.ply_srp_flg = 0 ;

                    // 穴の中からの移動
                    if( app.ply_fal_flg == 2 )
                    {
                        // In the hole diagonals are reduced by 4: 4 becomes 0, 5 becomes 1, 6
                        // becomes 2 and 7 becomes 3. Handler KEY_DIR_MENU or ply_ent_flg blocks
                        // the step here and in the normal case alike.
                        if( move_muki > 3 )
                        {
                            move_muki -= 4 ;
                        }

                        if( app.scr_hensu[ 3 ] == KEY_DIR_MENU ||
                            app.ply_ent_flg != 0 )
                        {
                            move_muki  = -1 ;
                        }
                    }
                    else if( app.scr_hensu[ 3 ] == KEY_DIR_MENU ||
                             app.ply_ent_flg != 0 )
                    {
                        move_muki = -1 ;
                    }
                    else if( app.gchr_move_muki[app.plyIdx] != move_muki )
                    {
                        // A change of direction turns the player first. Diagonals face the
                        // horizontal side: 4 and 7 face 0, and 5 and 6 face 2.
                        face_muki = move_muki ;
                        if( move_muki > 3 )
                        {
                            switch( move_muki )
                            {
                            case 4 :
                                face_muki = 0 ;
                                break ;
                            case 5 :
                                face_muki = 2 ;
                                break ;
                            case 6 :
                                face_muki = 2 ;
                                break ;
                            case 7 :
                                face_muki = 0 ;
                                break ;
                            }
                        }

                        app.ply_fmov_muki[app.plyIdx] = app.gchr_move_muki[app.plyIdx] = ( sbyte )move_muki ;
                        app.gchr_muki[app.plyIdx] = ( sbyte )face_muki ;

                        // With player_old_mov at 0, turning uses up the frame: no step is taken
                        // and movKey is cleared.
                        if( player_old_mov == 0 )
                        {
                            move_muki = -1 ;
                            app.movKey = 0 ;
                        }
                    }

                    // Auto-walk follows the chosen direction only when no touch target is set.
                    if( app.sys_save[ KEY_DIR_ANA_ALL2 ] != 0 &&
                        app.ply_next_pos_x == -1 && app.ply_next_pos_y == -1 )
                    {
                        app.jidou_muki = ( sbyte )move_muki ;
                    }
                }
                else
                {
                    // No direction: movement continues when movKey is 1, or during a special slide
                    // (spc_flg with ply_srp_cnt above 0), or when update is set. The 192 flag bits
                    // and srp_mov_flg are set, and srp_mov_flg later lets ply_srp_cnt count down.
                    if( app.movKey == 1 ||
                        ( spc_flg != 0 && app.ply_srp_cnt > 0 || update != 0 ) )
                    {
                        app.gchr_flg[app.plyIdx] |= 192 ;

                        srp_mov_flg = 1 ;

                        if( spc_flg != 0 )
                        {
                            mov_spd = 60 / cel_move_cnt ;

                            move_muki = app.gchr_move_muki[app.plyIdx] ;

                            mov_spd *= 2 ;

                            if( app.gchr_move_muki[app.plyIdx] <= 3 )
                            {
                                // A special slide uses the move direction at a double step. (dir +
                                // 2) & 3 is the opposite direction: 1 gives 3. Facing 0 while
                                // sliding 1 is neither one, so the face turns to 1.
                                int ud = ( app.gchr_move_muki[app.plyIdx] + 2 ) & 3 ;
                                if( app.gchr_muki[app.plyIdx] != app.gchr_move_muki[app.plyIdx] &&
                                    app.gchr_muki[app.plyIdx] != ud )
                                {
                                // 横歩き中で上下に引っ張られたら正面に向く
                                app.gchr_muki[app.plyIdx] = app.gchr_move_muki[app.plyIdx] ;
                                }
                            }
                        }
                        else
                        {
                            move_muki = app.gchr_muki[app.plyIdx] ;
                            mov_spd = 60 / cel_move_cnt ;
                        }

                        // Without a special slide, the step follows the facing at a single step.
                        // mov_srp_chk then gives the final step, with its last argument 1 in that
                        // case and 0 for a special slide.
                        srp_spd = mov_srp_chk( app, app.plyIdx, mov_spd, spc_flg != 0 ? 0 : 1 ) ;
                        mov_spd = srp_spd ;
                    }

                    // Stopping clears the step and jump counters.
                    app.gchr_stp_cnt[app.plyIdx] = 0 ;
                    app.ply_jmp_cnt = 0 ;
                }

                // scr_hensu[92] mirrors the facing on every walking frame, whether or not a step
                // is taken.
                app.scr_hensu[92] = app.gchr_muki[app.plyIdx] ;

                if( move_muki >= 0 )
                {
                    // Cobweb slowdown: an even step is halved and an odd one divided by 3. For
                    // example 30 becomes 15 and 15 becomes 5, so the result is always a whole
                    // number.
                    if( cobweb_ctrl_cnt > 0 &&
                        cobweb_speed_down_chk( app, app.gchr_x[app.plyIdx], 
                            app.gchr_y[app.plyIdx] ) != -1 )
                    {
                        if( mov_spd / 2 * 2 == mov_spd )
                        {
                            mov_spd /= 2 ;
                        }
                        else
                        {
                            mov_spd /= 3 ;
                        }
                    }

                    // ply_pos_correct runs only on normal walking: not in the hole and not
                    // sliding.
                    app.player_walk_end_flg = 1 ;
                    if( app.ply_fal_flg == 0 && spc_flg == 0 )
                    {
                        ply_pos_correct( app, app.plyIdx, mov_spd ) ;
                    }

                    // The evade flag clears on a step once its clear wait is 0. This lets the
                    // evade countdown at the end start.
                    if( app.symbol_enc_kaihi_clr_wait == 0 )
                    {
                        app.symbol_enc_kaihi_flg = 0 ;
                    }

                    // Position before the move. It is used to detect no progress and to undo the
                    // step on a wall bump.
                    yuka_x = app.gchr_x[app.plyIdx] ;
                    yuka_y = app.gchr_y[app.plyIdx] ;

                    app.move_add_muki = ( sbyte )move_muki ;

                    mov_ret = gctrl_gchr_move( app, app.plyIdx, 
                        ( sbyte )move_muki, ( short )srp_spd, 0, mov_spd, 1 ) ;
                    // mov_ret 0: gctrl_gchr_move accepted the call. No progress calls spc_key_set
                    // in mode 4. Any x change stores the direction plus one in
                    // map_top_obj_wind_flg.
                    if( mov_ret == 0 )
                    {
                        if( app.gchr_x[app.plyIdx] == yuka_x && app.gchr_y[app.plyIdx] == yuka_y )
                            spc_key_set( app, 0, 0, 4 ) ;

                        if( app.gchr_x[app.plyIdx] != yuka_x )
                        {
                            app.map_top_obj_wind_flg = (sbyte)( move_muki + 1 );
                        }

                        // In touch mode (sys_save[KEY_DIR_14] 1) the target is dropped on the
                        // sixth stuck frame in a row, after the count has gone past 5. Any
                        // progress resets the count.
                        if( app.sys_save[KEY_DIR_14] == 1 && app.gchr_x[app.plyIdx] == yuka_x && app.gchr_y[app.plyIdx] == yuka_y )
                        {
                            app.ply_next_move_not_cnt ++ ;
                            if( app.ply_next_move_not_cnt > 5 )
                            {
                                ply_next_pos_init( app ) ;
                                app.ply_next_move_not_cnt = 0 ;
                            }
                        }
                        else
                        {
                            app.ply_next_move_not_cnt = 0 ;
                        }

                        // Wall probe, run only when scr_move_flg is 0 and the player is out of the
                        // hole or in action 11. It moves to the object position, sets the speed to
                        // two cell steps (three for directions 6 and 7, e.g. 30 or 45 with
                        // cel_move_cnt 4), runs talk_chk mode 99 and restores the speed.
                        if( app.scr_move_flg == 0 )
                        {
                            if( app.ply_fal_flg != 2 ||
                                app.ply_act_flg == 11 )
                            {
                                mx = app.gchr_spd[app.plyIdx] ;
                                ms = app.gchr_x[app.plyIdx] ;
                                app.gchr_x[app.plyIdx] = app.gchr_object_x[app.plyIdx] ;
                                mw = app.gchr_y[app.plyIdx] ;
                                app.gchr_y[app.plyIdx] = app.gchr_object_y[app.plyIdx] ;
                                no = move_muki ;

                                switch( app.move_add_muki )
                                {
                                case 3 :
                                    my = app.gchr_spd[app.plyIdx] = ( short )( 60 / cel_move_cnt * 2 ) ;
                                    break ;
                                case 6 :
                                case 7 :
                                    my = app.gchr_spd[app.plyIdx] = ( short )( 60 / cel_move_cnt * 3 ) ;
                                    break ;
                                default :
                                    my = app.gchr_spd[app.plyIdx] = ( short )( 60 / cel_move_cnt * 2 ) ;
                                    break ;
                                }

                                // ms and mw hold the position the move reached, before the probe
                                // put in the object position. Every branch that does not step
                                // through restores them.
                                mh = talk_chk( app, app.plyIdx, 
                                    app.gchr_object_x[app.plyIdx], app.gchr_object_y[app.plyIdx],
                                      ( sbyte )no, 99 ) ;

                                app.gchr_spd[app.plyIdx] = ( short )mx ;

                                if( mh >= 0 )
                                {
                                    if( app.atrWlk[3] > 0 && mh <= app.atrWlk[3] )
                                    {
                                        // A result up to atrWlk[3] is a bump. The position returns
                                        // to yuka_x and yuka_y, and a wait is counted. The wait is
                                        // 1 when now_mov_flg is positive, otherwise 6 when japan
                                        // is true and 7 when not. spc_key_info adds 10, and the
                                        // total is doubled. Example: 7 plus 10, doubled, gives 34.
                                        if( app.now_mov_flg > 0 )
                                        {
                                            if( japan )
                                            {
                                                hit_wait = 1 ;
                                            }
                                            else
                                            {
                                                hit_wait = 1 ;
                                            }
                                        }
                                        else if( japan )
                                        {
                                            hit_wait = 6 ;
                                        }
                                        else
                                        {
                                            hit_wait = 7 ;
                                        }

                                        if( spc_key_info( app ) != 0 )
                                        {
                                            hit_wait += 10 ;
                                        }

                                        app.gchr_x[app.plyIdx] = ( short )yuka_x ;
                                        app.gchr_y[app.plyIdx] = ( short )yuka_y ;
                                        app.ply_fmov_x[app.plyIdx] = yuka_x * 65536 ;
                                        app.ply_fmov_y[app.plyIdx] = yuka_y * 65536 ;

                                        hit_wait *= 2 ;

                                        // Each bump frame raises ply_hit_mv_cnt until it reaches
                                        // hit_wait. The random and spc_key calls can knock 10 off,
                                        // floored at 0, which extends the wait.
                                        if( app.ply_hit_mv_cnt < hit_wait )
                                        {
                                            app.ply_hit_mv_cnt ++ ;
                                            // The random release is tried only after the count
                                            // passes KEY_DIR_SC_UP and srnd(app) & KEY_DIR_1 is 0.
                                            // Otherwise, past 6, spc_key_chk is tried.
                                            if( app.ply_hit_mv_cnt > KEY_DIR_SC_UP && ( srnd(app ) & KEY_DIR_1 ) == 0 )
                                            {
                                                if( spc_key_info( app ) != 0 )
                                                {
                                                    spc_key_set( app, 0, 0, 4 ) ;

                                                    if( spc_key_info( app ) == 0 )
                                                    {
                                                        app.ply_hit_mv_cnt -= 10 ;
                                                    }

                                                    if( app.ply_hit_mv_cnt < 0 )
                                                    {
                                                        app.ply_hit_mv_cnt = 0 ;
                                                    }
                                                }
                                            }
                                            else if( app.ply_hit_mv_cnt > 6 && spc_key_info( app ) != 0 )
                                            {
                                                spc_key_chk( app ) ;

                                                if( spc_key_info( app ) == 0 )
                                                {
                                                    app.ply_hit_mv_cnt -= 10 ;
                                                }

                                                if( app.ply_hit_mv_cnt < 0 )
                                                {
                                                    app.ply_hit_mv_cnt = 0 ;
                                                }
                                            }


                                            app.gchr_object_x[app.plyIdx] = ( short )yuka_x ;
                                            app.gchr_object_y[app.plyIdx] = ( short )yuka_y ;
                                        }
                                        else
                                        {
                                            app.gchr_object_x[app.plyIdx] = ( short )yuka_x ;
                                            app.gchr_object_y[app.plyIdx] = ( short )yuka_y ;

                                            // Once the wait is used up, the player is forced one
                                            // step through with move_masu_flg 1 and my * 2 as the
                                            // step. The old move_masu_flg is restored and the
                                            // count restarts.
                                            masu_flg_bk = app.move_masu_flg ;
                                            app.move_masu_flg = 1 ;
                                            mov_ret = gctrl_gchr_move( app, app.plyIdx,
                                                ( sbyte )no, ( short )( my * 2 ), 0, 
                                                60 / cel_move_cnt, 1 ) ;
                                            app.move_masu_flg = masu_flg_bk ;

                                            app.ply_hit_mv_cnt = 0 ;
                                        }
                                    }
                                    else if( app.atrWlk[5] > 0 && mh <= app.atrWlk[5] )
                                    {
                                        // A result up to atrWlk[5] starts a special slide with the
                                        // held move bits and KEY_ALL_WORK_IDX divided by the cell
                                        // step as the count. This happens only when no special key
                                        // is active and spike_chk is false.
                                        if( app.spc_key_on == 0 && spike_chk( app ) == false )
                                        {
                                            spc_key_set( app, app.joy & DEF_KEY_MOVE, 
                                                KEY_ALL_WORK_IDX / ( 60 / cel_move_cnt ), 1 ) ;
                                        }
                                        app.ply_hit_mv_cnt = 0 ;

                                        app.gchr_x[app.plyIdx] = ( short )ms ;
                                        app.gchr_y[app.plyIdx] = ( short )mw ;
                                    }
                                    else
                                    {
                                        app.ply_hit_mv_cnt = 0 ;

                                        app.gchr_x[app.plyIdx] = ( short )ms ;
                                        app.gchr_y[app.plyIdx] = ( short )mw ;
                                    }
                                }
                                else
                                {
                                    // Nothing ahead: the moved position stands and mini_map_wait
                                    // is set so the mini map updates.
                                    app.ply_hit_mv_cnt = 0 ;

                                    app.gchr_x[app.plyIdx] = ( short )ms ;
                                    app.gchr_y[app.plyIdx] = ( short )mw ;
                                    app.mini_map_wait = KEY_DIR_2 ;
                                }
                            }
                            else
                            {
                                app.ply_hit_mv_cnt = 0 ;
                            }
                        }
                        else
                        {
                            // With scr_move_flg set there is no probe. The mini map updates only
                            // if the position changed.
                            app.ply_hit_mv_cnt = 0 ;

                            if( app.gchr_x[app.plyIdx] != yuka_x || app.gchr_y[app.plyIdx] != yuka_y )
                            {
                                app.mini_map_wait = KEY_DIR_2 ;
                            }
                        }
                    }
                    else
                    {
                        app.ply_hit_mv_cnt = 0 ;
                    }

                    // While both players fly together, the sub character takes the same direction
                    // and speed.
                    if( ( app.scr_hensu[ 3700 ] & 2 ) != 0 && 
                        ( app.scr_hensu[ 3700 ] & 128 ) != 0 )
                    {
                        // そら飛ぶ時は一緒に移動
                        gctrl_gchr_move( app, app.ply_sub_num, ( sbyte )move_muki, ( short )srp_spd, 0, mov_spd, 1 ) ;
                    }
                }

                // The skill button count goes down for party index 0 only while ply_nor_skill is
                // 0, and for any other index whenever it is nonzero.
                if( app.ply_nor_skill == 0 && app.ply_nor_skill_button != 0 && app.plyIdx == 0 ||
                    app.ply_nor_skill_button != 0 && app.plyIdx != 0 )
                {
                    if( app.ply_nor_skill_button > 0 )
                    {
                        app.ply_nor_skill_button -- ;
                    }
                }
              }
            }
        }

        // magTrg lasts one frame. It is set only in the branch where the player cannot act.
        app.magTrg = 0 ;

        // The damage floor check is armed only while the player stands exactly on the object
        // position, with no script lock, no message and scr_hensu[304] at 0.
        if( app.scr_hensu[ 304 ] == 0 &&
            !Scr_lock_chk( app ) && app.scr_msg_wait == 0 &&
            app.gchr_x[app.plyIdx] == app.gchr_object_x[app.plyIdx] &&
            app.gchr_y[app.plyIdx] == app.gchr_object_y[app.plyIdx] )
        {
            app.dmg_yuka_chk = 2 ;
        }

        // When scr_hensu[3700] has neither bit 2 nor bit 4, the follower's 192 bits are cleared.
        // They are set again when the other character has bit 8, in which case its facing is
        // copied, or during a slide or update.
        if( ( app.scr_hensu[3700] & 6 ) == 0 )
        {
            int sub_idx, other_idx ;

            app.gchr_flg[app.ply_sub_num] &= -193 ;
            // ply_sub_num & 1 picks slot 0 or 1, and the other slot is its partner. For example 1
            // gives 1 and 0, and 2 gives 0 and 1.
            sub_idx = app.ply_sub_num & 1 ;
            other_idx = ( sub_idx + 1 ) & 1 ;
            if( ( app.gchr_flg[other_idx] & 8 ) != 0 )
            {
                app.gchr_flg[sub_idx] |= 192 ;
                app.gchr_muki[sub_idx] = app.gchr_muki[other_idx] ;
            }
            if( app.ply_srp_cnt > 0 || update != 0 )
            {
                app.gchr_flg[app.ply_sub_num] |= 192 ;
            }
        }
    }
    else
    {
        // The player cannot act on this frame. Select outside towns right after a walk end sets
        // magTrg for the next frame.
        if( town_flg == 0 && app.player_walk_end_flg != 0 && ( app.joyTrg & _KEY_DIR_SELECT ) != 0 )
        {
            app.magTrg = 1 ;
        }
        // chr_ind_spd is zeroed at the top of every frame, so only a value set during this frame's
        // calls moves the sub character.
        if( app.chr_ind_spd != 0 )
        {
            gctrl_gchr_move( app, app.ply_sub_num, app.chr_ind_muki, ( short )app.chr_ind_spd, 0, app.chr_ind_spd, 1 ) ;
        }
        // In a vehicle the ship button is still updated while the player cannot act.
        if( app.scr_flg[KEY_DIR_23] != 0 )
        {
            ship_btn_ctrl( app, talk_chk( app, app.plyIdx, app.gchr_x[app.plyIdx], app.gchr_y[app.plyIdx],
                                          app.gchr_move_muki[app.plyIdx], SYS_KEY_BUTTON_ON ) ) ;
        }
    }

    // シンボルエンカウント
    if( app.map_emy_flg != 0 && !Scr_lock_chk( app ) && app.scr_msg_wait == 0 && app.map_effect_mode != 1 )
    {
        // Symbol encounters need map enemies, no lock or message, and map_effect_mode other than
        // 1. Setting mode 1 on a hit keeps this block from firing again during the transition. The
        // evade count must also be 0.
        if( app.symbol_enc_kaihi_cnt == 0 && get_emy_pop_cnt( app ) > 0 )
        {
            int emy_hit ;

            app.symbol_sensei_flg = 0 ;
            // emy_hit is a 1-based enemy slot, with bit 4096 as an extra marker. Example: 4099 &
            // 4095 gives 3, so slot 2 is used. If the player faces the same way as the enemy,
            // symbol_sensei_flg becomes 3, or 1 without the marker. It becomes 4 or 2 when
            // srnd(app) % 100 is below KEY_DIR_19 or KEY_DIR_ANA_ALL.
            emy_hit = emy_pos_hit_chk( app, app.gchr_x[app.plyIdx], app.gchr_y[app.plyIdx] ) ;
            if( emy_hit != 0 )
            {
                int cel_x, cel_y ;

                if( ( emy_hit & 4096 ) != 0 )
                {
                    if( app.gchr_muki[app.plyIdx] == app.emy_pos_muki[( emy_hit & 4095 ) - 1] )
                    {
                        app.symbol_sensei_flg = 3 ;
                        if( srnd( app ) % 100 < KEY_DIR_19 )
                        {
                            app.symbol_sensei_flg = 4 ;
                        }
                    }
                    emy_hit &= 4095 ;
                }
                else if( app.gchr_muki[app.plyIdx] == app.emy_pos_muki[emy_hit - 1] )
                {
                    app.symbol_sensei_flg = 1 ;
                    if( srnd( app ) % 100 < KEY_DIR_ANA_ALL )
                    {
                        app.symbol_sensei_flg = 2 ;
                    }
                }

                app.btl_emy_pos_num = emy_hit - 1 ;
                // Map cell of the player, found by integer division by map_cel_size, used for the
                // sea group and the level filter.
                cel_x = app.gchr_x[app.plyIdx] / app.map_cel_size ;
                cel_y = app.gchr_y[app.plyIdx] / app.map_cel_size ;
                app.scr_hensu[317] = -1 ;
                // -1 in scr_hensu[317] means no battle. On a ship the group comes from
                // sea_monster_group_get, and an entry is drawn with srnd(app) modulo the group
                // length. On land the enemy's own group and index are used, and only when its
                // group is 0 or more.
                if( app.scr_flg[KEY_DIR_23] == 1 )
                {
                    int sea_grp, grp_idx ;

                    app.scr_hensu[1107] = 0 ;
                    sea_grp = sea_monster_group_get( app, cel_x, cel_y ) ;
                    grp_idx = srnd( app ) % map_monster_group_tbl[sea_grp].Length ;
                    app.scr_hensu[317] = map_monster_group_tbl[sea_grp][grp_idx] ;
                }
                else if( app.emy_btl_group[app.btl_emy_pos_num] >= 0 )
                {
                    int grp, grp_idx ;

                    app.scr_hensu[1107] = 0 ;
                    grp = app.emy_btl_group[app.btl_emy_pos_num] ;
                    grp_idx = app.emy_btl_group_idx[app.btl_emy_pos_num] ;
                    app.scr_hensu[317] = map_monster_group_tbl[grp][grp_idx] ;
                }

                // With scr_hensu[1094] set, a failed monster_lv_chk for the enemy data in this
                // cell cancels the battle.
                if( app.scr_hensu[1094] != 0 && monster_lv_chk( app, app.map_emy_data[cel_x][cel_y] ) == 0 )
                {
                    app.scr_hensu[317] = -1 ;
                }

                // Battle start: the effect plays, map_effect_mode becomes 1, the sound plays and
                // the touch target is cleared. A bonus mode other than -1 is copied.
                if( app.scr_hensu[317] >= 0 )
                {
                    efe_set( app, KEY_DIR_8, KEY_DIR_SC_UP, 0, 0, 0 ) ;
                    app.map_effect_mode = 1 ;
                    snd_req_sub( app, KEY_DIR_15, 1 ) ;
                    ply_next_pos_init( app ) ;
                    if( app.emy_btl_bonus_flg[app.btl_emy_pos_num] != -1 )
                    {
                        app.symbol_enc_bonus_mode = app.emy_btl_bonus_flg[app.btl_emy_pos_num] ;
                    }
                    // The evade count is set together with the evade flag. The countdown at the
                    // end waits until the flag is cleared on a later step.
                    app.symbol_enc_kaihi_cnt = KEY_DIR_6 ;
                    app.symbol_enc_kaihi_flg = 1 ;
                }
            }
        }

        // When emy_pos_area_set reports a new area and scr_hensu[299] is 0 or less, enemy data is
        // reset and all enemies are placed again.
        if( app.scr_hensu[299] <= 0 && emy_pos_area_set( app, app.gchr_x[app.plyIdx], app.gchr_y[app.plyIdx] ) != 0 )
        {
            emy_data_init( app, 1 ) ;
            emy_all_pop( app ) ;
        }
    }

    // The slide count drops only on frames that actually continued a movement.
    if( srp_mov_flg != 0 && app.ply_srp_cnt > 0 )
    {
        app.ply_srp_cnt -- ;
    }

    // ダメージ床
    if( app.dmg_yuka_chk != 0 )
    {
        // dmg_yuka_chk is zeroed at the top of the method and again after this block, so the check
        // runs only on frames that armed it above.
        int dmg_hit, dmg_x, dmg_y, png_idx, ptn_no, ps ;

        dmg_hit = 0 ;
        dmg_x = 0 ;
        dmg_y = 0 ;
        // There is one table row per map image. Column 0 set to -1 means that image has no damage
        // patterns. Columns 0 and 1 are the inclusive range, and column 2 is passed to
        // map_ptn_no_get.
        png_idx = gctrl_map_png_idx_get( app ) ;
        ptn_no = -1 ;
        if( map_dmg_ptn_tbl[png_idx, 0] != -1 )
        {
            // There are four sample points. ps % 2 adds KEY_DIR_15 to x and ps / 2 adds KEY_DIR_6
            // to y, so ps 0 to 3 give (0,0), (X,0), (0,Y) and (X,Y). The first point in range
            // wins.
            for( ps = 0; ps < 4; ps ++ )
            {
                ptn_no = map_ptn_no_get( app,
                    app.gchr_x[app.plyIdx] + KEY_DIR_16 - KEY_DIR_1 + ps % 2 * KEY_DIR_15,
                    app.gchr_y[app.plyIdx] + KEY_DIR_ANA_ALL - KEY_DIR_1 + ps / 2 * KEY_DIR_6,
                    map_dmg_ptn_tbl[png_idx, 2] ) ;
                if( ptn_no >= map_dmg_ptn_tbl[png_idx, 0] && ptn_no <= map_dmg_ptn_tbl[png_idx, 1] )
                {
                    dmg_hit = 1 ;
                    // The 60-unit cell of that point, recorded so the same tile does not hurt
                    // again.
                    dmg_x = ( app.gchr_x[app.plyIdx] + KEY_DIR_16 - KEY_DIR_1 + ps % 2 * KEY_DIR_15 ) / 60 ;
                    dmg_y = ( app.gchr_y[app.plyIdx] + KEY_DIR_ANA_ALL - KEY_DIR_1 + ps / 2 * KEY_DIR_6 ) / 60 ;
                    break ;
                }
            }
        }

        if( dmg_hit != 0 )
        {
            // yuka_dam_ptn -1 means no tile is remembered. Damage applies only then, and the tile
            // is remembered only when party_dmg returns nonzero.
            if( app.yuka_dam_ptn == -1 )
            {
                if( party_dmg( app, -1, KEY_DIR_1 ) != 0 )
                {
                    snd_req_sub( app, KEY_DIR_1, 1 ) ;
                    efe_set( app, 1, 1, 1, 2, 0 ) ;
                    app.yuka_dam_ptn = ( short )ptn_no ;
                    app.yuka_dam_posx = ( short )dmg_x ;
                    app.yuka_dam_posy = ( short )dmg_y ;
                }
            }
            else
            {
                // While a tile is remembered no damage is dealt. It is forgotten only once none of
                // the four points lies in its cell. Example: remembered cell (4,7), all points
                // move to x cell 5, the tile is forgotten, and stepping on a damage tile again
                // hurts again.
                dmg_hit = 0 ;
                for( int ck = 0; ck < 4; ck ++ )
                {
                    if( app.yuka_dam_posx == ( app.gchr_x[app.plyIdx] + KEY_DIR_16 - KEY_DIR_1 + ck % 2 * KEY_DIR_15 ) / 60 &&
                        app.yuka_dam_posy == ( app.gchr_y[app.plyIdx] + KEY_DIR_ANA_ALL - KEY_DIR_1 + ck / 2 * KEY_DIR_6 ) / 60 )
                    {
                        dmg_hit = 1 ;
                        break ;
                    }
                }
                if( dmg_hit == 0 )
                {
                    app.yuka_dam_posx = -1 ;
                    app.yuka_dam_posy = -1 ;
                    app.yuka_dam_ptn = -1 ;
                }
            }
        }
        else
        {
            // Off every damage tile, the remembered tile is cleared, so the next damage tile hurts
            // at once.
            app.yuka_dam_ptn = -1 ;
            app.yuka_dam_posx = -1 ;
            app.yuka_dam_posy = -1 ;
        }
        app.dmg_yuka_chk = 0 ;
    }

    // The evade count runs down only outside menus, auto-heal and libra mode, and only with no
    // lock, no message and the evade flag cleared. The clear wait counts down under the same outer
    // condition.
    if( app.symbol_enc_kaihi_cnt > 0 && app.heal_auto_pha == 0 && app.mnuFlg == 0 && app.libra_mode_flg == 0 )
    {
        if( !Scr_lock_chk( app ) && app.scr_msg_wait == 0 && app.symbol_enc_kaihi_flg == 0 )
        {
            app.symbol_enc_kaihi_cnt -- ;
        }
        if( app.symbol_enc_kaihi_clr_wait > 0 )
        {
            app.symbol_enc_kaihi_clr_wait -- ;
        }
    }

    // ret stays 0 except after a party swap, where it is 10.
    return ret ;
  }

  //-------------------------------------------------------------------------------
  //  Damage floor: takes dmg HP from party slot idx (-1: every member). The damage never
  //  knocks anyone out, and only members still above 1 HP count; returns how many were hurt.
  //-------------------------------------------------------------------------------
  int party_dmg( GameLib app, int idx, int dmg )
  {
    int i, chr, hp ;
    int ret = 0 ;

    for( i = 0; i < 6; i ++ )
    {
      chr = app.scr_hensu[ 269 + i ] ;
      if( chr < 0 || ( idx != -1 && idx != i ) )
      {
        continue ;
      }
      hp = sint_get2( app, app.scr_hensu, 394 + chr, 1115 + chr ) ;
      if( hp > 1 )
      {
        sint_set2( app, app.scr_hensu, 394 + chr, 1115 + chr, System.Math.Max( 1, hp - dmg ) ) ;
        ret ++ ;
      }
    }
    return ret ;
  }
}
