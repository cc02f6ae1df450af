/*
 * Moves game characters toward their target positions one frame at a time and decides whether the
 * player may carry on into the next grid cell. gctrl_gchr_move_add is the per-frame step: the
 * player moves on a 65536-scaled fixed-point position (ply_fmov_x/y) while others move in whole
 * units on gchr_x/y, and on arrival the held direction is tested against the cell ahead with
 * talk_chk, map_fal_chk and mov_hit_chk. land_hit_chk, squ_hit_chk and chr_nuru_move_chk test map
 * corner points, character rectangles and the look-ahead rows of nuru_chk_tbl, all reading the
 * same GameLib arrays and scr_hensu flags. ply_act_chk and ply_act_init choose and start the
 * throw, fall and pull-up actions, storing targets in ply_act_mov_pos and ply_act_mov_sub and the
 * action state in ply_act_flg, ply_act_num and bits of scr_hensu[3700].
 */
using UnityEngine;

public partial class gameSystem 
{	
	private int[][]	move_point_tbl2						= {new int[] {0, 1, 2, 3}, new int[] {0, 1, 2, 3}, new int[] {0, 1, 2, 3}, new int[] {0, 1, 2, 3}};	// placeholder: all four corners for each of the four directions
	private short[][][]	nuru_chk_tbl;
	private int	player_old_mov;
	private int[]	ply_act_kyori_tbl					= {};

    //***************************************************
    //*キャラクター移動処理
    //***************************************************
    private int gctrl_gchr_move_add(GameLib app, int num, int mode, int eve)
    {
        // Advances character num by one frame toward gchr_object_x/y and returns 255 while it is
        // still moving, 2 once it stands on its target, or 0 when the player arrived, held the
        // same direction and the cell ahead was refused by the talk, event or fall checks. eve
        // other than -1 skips the speed overrides and all arrival handling; mode 1 and mode 2 only
        // change what happens to the player's fixed-point position on arrival.
        int chk = 2;
		int	ret;
        short	ChrX, ChrY, ax, ay;
        int	speed, cnt, cnty;
        int posw_x, posw_y, ofs_x = 0, ofs_y = 0;
        int	mov_x = 0;
        int	mov_y = 0;

        if (eve == -1 && num == app.plyIdx)
        {            
            player_old_mov = 2;
        }

        cnt = cnty = 0;

        // Speed chain for eve == -1: the player records its speed in old_speed; the partner, when
        // the screen is not locked, no character move is pending and the low two bits of
        // scr_hensu[3700] are clear, reuses that speed, or half a grid step when old_speed is -1
        // (a step of 15 gives 7); a non-zero ply_spd_chg for index 0 or 1 overrides both.
        speed = app.gchr_spd[num];
        //移動スピード加算チェック
        if (eve == -1)
        {
            if (app.plyIdx == num)
            {
                app.old_speed = speed;
            }
            if (app.ply_sub_num == num && !Scr_lock_chk(app) && app.move_chr_cnt == 0)
            {
                if ((app.scr_hensu[3700] & 3) == 0)
                {
                    if (app.old_speed != -1)
                    {
                        speed = app.old_speed;
                    }
                    else
                    {
                        speed = 60 / cel_move_cnt / 2;
                    }
                }
            }
            if (num < 2 && app.ply_spd_chg[num] != 0)
            {
                speed = app.ply_spd_chg[num];
            }
        }

        chk = 2;

        // A pushed character still counting down gchr_think_cnt spends this frame waiting: the
        // count drops by one and 255 reports it as still moving without touching its position.
        if (app.pshChr == num && app.gchr_think_cnt[num] != 0)
        {
            app.gchr_think_cnt[num]--;
            return 255;
        }

        // ax/ay keep the signed distance to the target and ChrX/ChrY its absolute value; the signs
        // are put back after clamping in the non-player branch.
        ChrX = ax = (short)(app.gchr_object_x[num] - app.gchr_x[num]);		//現在位置から目的地
        ChrY = ay = (short)(app.gchr_object_y[num] - app.gchr_y[num]);		//
        if (ChrX < 0)
        {
            ChrX *= -1;
        }
        if (ChrY < 0)
        {
            ChrY *= -1;
        }
        if (num == app.plyIdx && eve == -1)
        {
            int posx_w, posy_w, md;
            // The player path works in units scaled by 65536: posw is the target, mov the current
            // fixed-point position, ofs the remaining signed distance, and md the per-frame step,
            // taken from ply_fmov_spd when set or else speed * 65536.
            posw_x = app.gchr_object_x[num] * 65536;	//目的地
            posw_y = app.gchr_object_y[num] * 65536;	//
            mov_x = app.ply_fmov_x[num];	//現在位置
            mov_y = app.ply_fmov_y[num];	//#xef,#xf0
            posx_w = ofs_x = posw_x - app.ply_fmov_x[num];
            posy_w = ofs_y = posw_y - app.ply_fmov_y[num];
            if (app.ply_fmov_spd[num] != 0)
            {
                md = app.ply_fmov_spd[num];
            }
            else
            {
                md = speed * 65536;
            }

            if (app.chg_key_flg == 0 && !((app.ply_efe_num >= 3 && app.ply_efe_num <= 5) && app.ply_efe_cnt >= 0))
            {
                // When both axes still have distance left, the step is multiplied by 49152 and
                // divided by _KEY_DIR_2 in 64 bits, since the 65536-scaled step times 49152 can
                // exceed an int, and it never drops below 49152, three quarters of one unit.
                if (ofs_x != 0 && ofs_y != 0)
                {
                    long mdw = md;
                    int	mw = 49152;
                    mdw *= mw;
                    mdw /= _KEY_DIR_2;
                    md = (int)mdw;
                    if (md < mw)
                    {
                        md = mw;
                    }
                    app.ply_buf_chk = 0;
                }
            }
            // cnt/cnty are the full signed step on each moving axis; they are added to ply_fmov
            // unclamped and reused later to look one step past the target.
            if (ofs_x > 0)
            {
                cnt = md;
            }
            else if (ofs_x < 0)
            {
                cnt = md * -1;
            }
            if (ofs_y > 0)
            {
                cnty = md;
            }
            else if (ofs_y < 0)
            {
                cnty = md * -1;
            }
            app.ply_fmov_x[num] += cnt;
            app.ply_fmov_y[num] += cnty;
            // posx_w/posy_w are the same step clamped to the remaining distance, so mov_x/mov_y
            // land exactly on the target while ply_fmov may run past it; with 2 units left and a
            // 4-unit step, mov gains 2 and ply_fmov gains 4, and that difference is what the
            // arrival code tests.
            if (posx_w < 0)
            {
                posx_w *= -1;
            }
            if (posy_w < 0)
            {
                posy_w *= -1;
            }
            if (posx_w > md)
            {
                posx_w = md;
            }
            if (posy_w > md)
            {
                posy_w = md;
            }
            if (ofs_x < 0)
            {
                posx_w *= -1;
            }
            if (ofs_y < 0)
            {
                posy_w *= -1;
            }

            mov_x += posx_w;
            mov_y += posy_w;
            // gchr_x/y take the whole-unit part of the clamped position, truncated by the integer
            // division.
            app.gchr_x[num] = (short)(mov_x / 65536);
            app.gchr_y[num] = (short)(mov_y / 65536);

            // Not yet on the target: the window flag is raised, 255 is reported and, when
            // atrWlk[5] is positive, a talk_chk mode-3 result in the range (atrWlk[3], atrWlk[5]]
            // with spike_chk false starts srip_spc_key_set.
            if (mov_x != posw_x || mov_y != posw_y)
            {
                shared_data.sys_window_flg |= KEY_DIR_2;
                chk = 255;
                if (app.atrWlk[5] > 0)
                {
                    ret = talk_chk(app, num, app.gchr_x[num], app.gchr_y[num], app.ply_fmov_muki[num], 3);
                    if (ret > app.atrWlk[3] 
                        && ret <= app.atrWlk[5] 
                    && spike_chk(app) == false)
                    {
                        srip_spc_key_set(app);
                    }
                }
            }
            else
            {
                // Mode 2 snaps ply_fmov back onto the whole-unit position, dropping the overshoot
                // so the arrival code below sees no leftover movement and does not continue into
                // the next cell.
                if (mode == 2)
                {
                    app.ply_fmov_x[num] = app.gchr_x[num] * 65536;
                    app.ply_fmov_y[num] = app.gchr_y[num] * 65536;
                }

                if (app.chg_key_flg != 0)
                {
                    app.chg_key_flgw = -1;
                }
            }
        }
        else
        {

            //-------目標地点との差分が速度以上だったらスピードで固定
            if (ChrX > speed)
            {
                ChrX = (short)speed;
            }
            if (ChrY > speed)
            {
                ChrY = (short)speed;
            }
            if (ax < 0)
            {
                ChrX *= -1;
            }
            if (ay < 0)
            {
                ChrY *= -1;
            }

            app.gchr_x[num] += ChrX;
            app.gchr_y[num] += ChrY;
            // Still short of the target: 255 is reported, and a partner moving on the normal path
            // resets old_speed to -1, which selects the half-step fallback in the speed chain
            // above.
            if (app.gchr_x[num] != app.gchr_object_x[num] || app.gchr_y[num] != app.gchr_object_y[num])
            {
                //PLAYERの座標位置記憶
                if (num == app.ply_sub_num && eve == -1)
                {
                    app.old_speed = -1;
                }
                chk = 255;
            }

            // Party indices 0 and 1 keep ply_fmov in step with the whole-unit position, so the
            // fixed-point path starts from the current place if this index is moved that way.
            if (num < 2)
            {
                app.ply_fmov_x[num] = app.gchr_x[num] * 65536;
                app.ply_fmov_y[num] = app.gchr_y[num] * 65536;
            }
        }



		//---座標情報書き込み
		if(eve != -1)
		{
			//現在イベント中
			return(chk);
		}
		// Arrival handling runs only on the normal path (eve == -1) and only when this frame
		// reached the target.
		if(chk == 2)
		{
			if(num == app.plyIdx)
			{
				//-----移動完了時のフラグ OFF
				app.player_walk_end_flg|=4;
				//-----動いていないかチェック移動していた時はキー消去しない
				if(app.scr_hensu[304] == 0 && !Scr_lock_chk(app) && app.scr_msg_wait == 0)
				{					
					app.dmg_yuka_chk = 1;
				}
				
				// Leftover movement means the step ran past the target; only then is the next cell
				// considered, and only when the direction read from input equals the current
				// ply_fmov_muki.
				if(mov_x != app.ply_fmov_x[num] || mov_y != app.ply_fmov_y[num])
				{
                    int ply_key_muki = -1;

                    // With SYS_KEY_BUTTON_MOVE_END set no direction is read and ply_key_muki stays
                    // -1, so no continuation happens; otherwise app.joy is used when sys_save[28]
                    // is above 1 or a move key is pressed, which also drops any pending
                    // ply_next_pos target, and ply_next_pos_key_get supplies the direction in all
                    // other cases.
                    if((app.gchr_flg[num]&SYS_KEY_BUTTON_MOVE_END) == 0)
                    {
                        if(app.sys_save[28] > 1 || (app.joy & DEF_KEY_MOVE) != 0)
                        {
                            ply_key_muki = key_vect_get(app.joy);
						    if(app.ply_next_pos_x != -1 || app.ply_next_pos_y != -1)
                            {
                                ply_next_pos_init(app);
                            }
                        }
                        else 
						{
                            ply_key_muki = key_vect_get(ply_next_pos_key_get(app));
                        }
                    }

                    if(ply_key_muki == app.ply_fmov_muki[num])
                    {
                        int old_ofsx, posw3, posw4;
                        bool ijc;
                        int posw_x2, posw_y2;
                        
                        // posw_x2 becomes the new whole-unit target: the current fixed-point x
                        // rounded to the grid step 60 / cel_move_cnt, upward when ofs_x is
                        // positive and downward when negative. posw3 is the same rounding one step
                        // further on, used to test the cell ahead; with a step of 15 and x = 47
                        // moving in positive x, (47 + 14) / 15 * 15 = 60.
                        posw_x2 = old_ofsx = app.ply_fmov_x[num];
                        if(cnt != 0)
                        {
                            old_ofsx += cnt;
                            posw3 = old_ofsx / 65536;
                        }
                        else
                        {
                            posw3 = old_ofsx / 65536;
                        }
                        posw_x2 /= 65536;
                        if(ofs_x > 0)
                        {
                            posw3 = (posw3 + (60 / cel_move_cnt - 1)) / (60 / cel_move_cnt) * (60 / cel_move_cnt);
                            posw_x2 = (posw_x2 + (60 / cel_move_cnt - 1)) / (60 / cel_move_cnt) * (60 / cel_move_cnt);
                        }
                        else if(ofs_x < 0)
                        {
                            posw3 = posw3 / (60 / cel_move_cnt) * (60 / cel_move_cnt);
                            posw_x2 = posw_x2 / (60 / cel_move_cnt) * (60 / cel_move_cnt);
                        }
                        
                        // posw_y2Org and posw4 repeat the same rounding on the y axis, using cnty
                        // for the look-ahead.
                        int posw_y2Org;

                        posw_y2Org = posw_y2 = app.ply_fmov_y[num];
                        if(cnty != 0)
                        {
                            posw_y2 += cnty;
                            posw4 = posw_y2 / 65536;
                        }
                        else
                        {
                            posw4 = posw_y2 / 65536;
                        }
                        posw_y2Org /= 65536;

                        if(ofs_y > 0)
                        {
                            posw4 = (posw4 + (60 / cel_move_cnt - 1)) / (60 / cel_move_cnt) * (60 / cel_move_cnt);
                            posw_y2Org = (posw_y2Org + (60 / cel_move_cnt - 1)) / (60 / cel_move_cnt) * (60 / cel_move_cnt);
                        }
                        else if(ofs_y < 0)
                        {
                            posw4 = posw4 / (60 / cel_move_cnt) * (60 / cel_move_cnt);
                            posw_y2Org = posw_y2Org / (60 / cel_move_cnt) * (60 / cel_move_cnt);
                        }
                        ijc = false;

                        // talk_chk mode 0 at the look-ahead point returns a character index or -1;
                        // a character whose gchr_move_type is KEY_DIR_2, or for which
                        // Scr_event_go_chk_sub returns true, blocks the move, while -1 sets
                        // bk_talk_id to -1 and makParCnt to 0.
                        ret = talk_chk(app, num, (short)posw3, (short)posw4, (sbyte)ply_key_muki, 0);									//移動した場合の地形情報チェック
                        if (ret != -1)
                        {
                            if (app.gchr_move_type[ret] == KEY_DIR_2)
                            {
                                ijc = true;
                            }
                            else
                            {
                                ijc = Scr_event_go_chk_sub(app, (short)ret, 1);
                            }
                        }
                        else
                        {
                            app.bk_talk_id = ret;
                            app.makParCnt = 0;
                        }

                        // Further refusals: a non-zero map_fal_chk, or a talk_chk mode-99 result
                        // from 0 up to atrWlk[3] when atrWlk[3] is positive.
                        if (ijc == false)
                        {
                            if (map_fal_chk(app, num) != 0)
                            {
                                ijc = true;
                            }
                            else
                            {
                                ret = talk_chk(app, num, (short)posw3, (short)posw4, (sbyte)ply_key_muki, 99);
                                if (ret >= 0 && app.atrWlk[3] > 0 && ret <= app.atrWlk[3])
                                {
                                    ijc = true;
                                }
                            }
                        }

                        if(ijc == false)
                        {
                            // mov_hit_chk gives the terrain value ahead; values below atrWlk[1]
                            // without bit 0x2000 are passable, the same test chr_nuru_move_chk
                            // uses.
                            ret = mov_hit_chk(app, num, (short)posw3, (short)posw4, app.ply_fmov_muki[num], 0);							//移動先情報取得
                            // When bit 2 of ply_fmov_muki is set, a passable result is checked
                            // again at the first nuru_chk_tbl row for that value, grid-aligned
                            // downward from gchr_x/y; if that point reads atrWlk[1] or more, ret
                            // is forced to 0x2000 so the move is refused.
                            if((app.ply_fmov_muki[num] & (1<<2)) != 0)
                            {
                                if(ret < app.atrWlk[1] && (ret & 0x2000) == 0)
                                {
                                    int xw, yw;

                                    sbyte img_num = app.ply_fmov_muki[num];

                                    xw = (app.gchr_x[num] +nuru_chk_tbl[img_num][0][0]) / (60 / cel_move_cnt) * (60 / cel_move_cnt);
                                    yw = (app.gchr_y[num] +nuru_chk_tbl[img_num][0][1]) / (60 / cel_move_cnt) * (60 / cel_move_cnt);
                                    ret = mov_hit_chk(app, num, (short)xw, (short)yw, img_num, 0);							//移動先情報取得
                                    if(ret >= app.atrWlk[1])
                                    {
                                        ret = 0x2000;				//PLAYERはヒットしない。
                                    }
                                }
                            }


                            // Accepted: gchr_x/y follow ply_fmov, the rounded posw_x2/posw_y2Org
                            // become the new target, bit 4 of player_walk_end_flg set above is
                            // cleared again and chk 255 keeps the character moving without
                            // stopping on this cell; the mode-3 talk check and boots_ctrl then run
                            // for the cell ahead.
                            if(ret < app.atrWlk[1] && (ret & 0x2000) == 0)
                            {
                                app.gchr_x[num] = (short)(app.ply_fmov_x[num] / 65536);
                                app.gchr_y[num] = (short)(app.ply_fmov_y[num] / 65536);
                                app.gchr_object_x[num] = (short)posw_x2;
                                app.gchr_object_y[num] = (short)posw_y2Org;
                                app.player_walk_end_flg &= ~4;
                                shared_data.sys_window_flg |= KEY_DIR_2;
                                chk = 255;
                                if (app.atrWlk[5] > 0)
                                {
                                    ret = talk_chk(app, num, (short)posw3, (short)posw4, app.ply_fmov_muki[num], 3);
                                    if (ret > app.atrWlk[3] 
                                        && ret <= app.atrWlk[5] 
                                    && spike_chk(app) == false)
                                    {
                                        srip_spc_key_set(app);
                                    }
                                }
                                boots_ctrl(app);
                            }
                        }
                        else
                        {
                            // A refusal from the talk, event, fall or mode-99 checks reports 0
                            // instead of 2, while a mov_hit_chk refusal leaves chk at 2.
                            chk = 0;
                        }
                    }
                }
                // Whenever the player stops here (chk 2 or 0), ply_fmov is snapped onto the
                // whole-unit position so no overshoot carries into the next frame; mode 1 also
                // runs the mode-3 talk check and boots_ctrl on the stopping cell.
                if(chk != 255)
                {
                    app.ply_fmov_x[num] = app.gchr_x[num] * 65536;
                    app.ply_fmov_y[num] = app.gchr_y[num] * 65536;
                    if(mode == 1)
                    {
                        if(app.atrWlk[5] > 0)
                        {
                            ret = talk_chk(app, num, app.gchr_x[num], app.gchr_y[num], app.ply_fmov_muki[num], 3);
                            if(ret > app.atrWlk[3] 
                                && ret <= app.atrWlk[5] 
                            && spike_chk(app) == false)
                            {
                                srip_spc_key_set(app);
                            }
                        }
                        boots_ctrl(app);
                    }
                }
            }
            else if(app.gchr_char_type[num] == 4 && (app.gchr_flg[num] & 0x2000000) != 0)
            {
                ret = hit_chk(app, app.gchr_x[num], app.gchr_y[num], 0, 0);
                if(ret >= app.atrWlk[5])
                {
                    app.gchr_move_type[num] = 1;
                    app.gchr_hp[num] = 0;
                    app.gchr_flg[num] &= ~0x2000080;
                }
            }
            //***ここまで****
        }

        // While the player is still moving and bits 1 and 7 of scr_hensu[3700] are both set, its
        // speed and ply_fmov_muki are copied to chr_ind_spd and chr_ind_muki.
        if(chk == 255 && num == app.plyIdx && (app.scr_hensu[3700] & 0x82) == 0x82)
        {
            app.chr_ind_spd = speed;
            app.chr_ind_muki = app.ply_fmov_muki[num];
        }

        //キー入力中は、自動前進をしない
        if(app.gchr_move_type[num] == 0 && num == app.plyIdx)
        {
            app.ply_buf_chk = 0;
        }

        return(chk);
    }

    //***************************************************
    //*キャラクターの先読み用マップチェック
    //***************************************************
	private int chr_nuru_move_chk(GameLib app, int num, int vec, int speed)
    {
        // Looks ahead along nuru_chk_tbl[vec] and returns 0 when nothing applies, 1 when an open
        // cell or a warp point is found, or 2 when an object with gchr_image_num 1 and char type 1
        // is met and char_atr_chk accepts it for the player. Each row holds an x offset, a y
        // offset and a value copied to nuru_vec; rows whose first entry is -1 are markers, with -2
        // in the second entry meaning a mov_hit_chk test and -1 ending the scan. nuru_xw, nuru_yw
        // and nuru_vec stay set for the caller.
        int	ret = 0;
        int	x, y;
        int	map;

        //足止めベルトに乗っているときは何もしない
        if((app.sys_save[28] == 0 && app.ply_next_pos_x != -1) || app.gchr_char_type[num] != 0 || (app.gchr_flg[num] & SYS_KEY_BUTTON_MOVE_END) != 0 || app.worpWalkOld > 0)
        {
            return(0);
        }

        //---スクロールを読み込む時は自分だけ
        if(app.gchr_char_type[num] == 0)
        {
            if(app.ply_fal_flg >= 2 || (app.scr_hensu[3700] & 128) != 0)
            {
                return(0);
            }
        }
        
        if((app.gchr_flg[num] & 262144) != 0)
        {
            return(0);
        }
        
        app.nuru_vec = 0;
        int range;
        int hit = 0;
        // A speed above one grid step starts the scan at row 0, otherwise at row 2; row 0 is never
        // tested for land or characters and only sets nuru_xw/nuru_yw for a later mov_hit_chk.
        if(speed > 60 / cel_move_cnt)
        {
            range = 0;
        }
        else
        {
            range = 2;
        }

        while(true)
        {
            if(hit == 0)
            {
                // Each point is the character position plus the row offset, rounded down to the
                // grid step; for rows after row 0 a gchr_move_muki of 3 or less shifts the tested
                // point one grid step further with muki_pos_get, while nuru_xw/nuru_yw keep the
                // unshifted point.
                x = app.nuru_xw = (short)((app.gchr_x[num] + nuru_chk_tbl[vec][range][0]) / (60 / cel_move_cnt) * (60 / cel_move_cnt));
                y = app.nuru_yw = (short)((app.gchr_y[num] + nuru_chk_tbl[vec][range][1]) / (60 / cel_move_cnt) * (60 / cel_move_cnt));
                app.nuru_vec = nuru_chk_tbl[vec][range][2];
                //****移動量によって変更 無かったら判定先を進行方向に(x,y)を起点にして
                if (range > 0)
                {
                    if (app.gchr_move_muki[num] <= 3)
                    {
                        x = muki_pos_get(app, 0, app.nuru_xw, app.gchr_move_muki[num], 60 / cel_move_cnt);
                        y = muki_pos_get(app, 1, app.nuru_yw, app.gchr_move_muki[num], 60 / cel_move_cnt);
                    }
                    // Only points that pass land_hit_chk are tested against characters: -1 from
                    // squ_hit_chk with no warp hit ends the scan with 0, and -1 with a warp hit
                    // keeps hit at -1, which skips point tests until the next marker row.
                    if (land_hit_chk(app, num, x, y) != 0)
                    {
                        hit = squ_hit_chk(app, num, x, y, 0);
                        if (hit == -1)
                        {
                            if (gctrl_ex_worp_hit_chk(app,  num, (short)x, (short)y) == 0)
                            {
                                return (0);
                            }
                        }
                        else if (hit >= 0)//Worp以外での当たり判定
                        {
                            // A character of type 4, or any hit while scr_flg[15] is set, ends the
                            // scan with 0.
                            if (app.gchr_char_type[hit] == 4 || app.scr_flg[15] != 0)
                            {
                                return (0);
                            }

                            //---障害物と判定
                            map = app.gchr_image_num[hit];
                            if (map == 1)
                            {
                                if (app.gchr_char_type[num] == 0 && app.gchr_char_type[hit] == 1 && char_atr_chk(app, app.plyIdx, app.nuru_vec, hit))
                                {
                                    return (2);
                                }
                                return (0);
                            }
                            // Any other hit character does not stop the scan; hit is reset to 0 so
                            // the next row is tested.
                            hit = 0;
                        }
                    }
                }
            }


            // After each row the next one is inspected; a -1 first entry marks a control row
            // rather than an offset.
            range++;
            if (nuru_chk_tbl[vec][range][0] == -1)
            {
                // A -2 marker tests the last grid point with mov_hit_chk in direction vec & 3
                // unless a warp hit is pending; a passable value (0 up to atrWlk[1] without bit
                // 0x2000) returns 1, anything else skips the marker and scanning goes on.
                if (nuru_chk_tbl[vec][range][1] == -2)
                {
                    if (hit == 0)
                    {
                        hit = mov_hit_chk(app, num, app.nuru_xw, app.nuru_yw, (sbyte)(vec & 3), 0);
                    }
                    if (hit < 0 || hit >= app.atrWlk[1] || (hit & 0x2000) != 0)
                    {
                        range++;
                        hit = 0;
                    }
                    else
                    {
                        ret = 1;
                        break;
                    }
                }
                else
                {
                    // Other markers return 1 when a warp hit is pending, end the scan with 0 when
                    // their second entry is -1, and are skipped otherwise.
                    if (hit < 0)
                    {
                        ret = 1;
                        break;
                    }
                    else if (nuru_chk_tbl[vec][range][1] == -1)
                    {
                        break;
                    }
                    else
                    {
                        range++;
                        hit = 0;
                    }
                }
            }
        }
        return(ret);
    }


    //***************************************************
    //*四角の当たり判定
    //***************************************************
 	private int squ_hit_chk(GameLib app, int num, int x, int y, int mod)
    {
        // Scans characters from eveChrCnt - 1 down to 0 for one whose box overlaps a box for num
        // placed at x, y, and returns the first index found, or -1 when none does since the loop
        // counter then ends at -1. num's box is shrunk by one unit on each side, so a 30-unit
        // character at x = 100 covers 101 to 128; the other box spans its gchr_atr_size, or a full
        // 60 units for char types 2, 9, 11 and 12. With mod 2 the scan goes on, squ_hit_cnt counts
        // every overlap and the first, highest index is returned.
        int	loop, xw, yw, xw2, yw2, chrlen_x, chrlen_y, flg_w;
        int hit_num = -1;

        chrlen_x = xw = x + (app.gchr_atr_size_x[num] - 2);			//キャラサイズ+-1
        chrlen_y = yw = y + (app.gchr_atr_size_y[num] - 2);
        x++;
        y++;

        flg_w = 0;
        if(num == app.plyIdx && (app.scr_hensu[3700] & 12) != 0)
        {
            flg_w = 1;
        }

        //----当たり判定の回数リセット
        app.squ_hit_cnt = 0;
        for (loop = app.eveChrCnt - 1; loop >= 0; loop--)
        {
            // num itself, the acting character, the partner and char type 14 are never tested;
            // others only when chk_scr_area and gchr_chk_life accept them and flag 32 is clear.
            if (loop == num || loop == app.ply_act_num || loop == app.ply_sub_num || app.gchr_char_type[loop] == 14)
            {
                continue;
            }
            else
            {
                xw2 = chrlen_x;
                yw2 = chrlen_y;
                if (chk_scr_area(app,  loop, app.gchr_x[loop], app.gchr_y[loop], 0, 0) && gchr_chk_life(app, loop) && (app.gchr_flg[loop] & 32) == 0)
                {
                    //判定範囲だったら判定する
                    if (mod != 0 || (app.gchr_char_type[loop] != 2 && app.gchr_char_type[loop] != 9 && app.gchr_char_type[loop] != KEY_DIR_SC_UP && app.gchr_char_type[loop] != 11))
                    {
                        int xw1 = app.gchr_x[loop];
                        int yw1 = app.gchr_y[loop];
                        int xw1w, yw1w;
                        if (app.gchr_char_type[loop] != 2 && app.gchr_char_type[loop] != 9 && app.gchr_char_type[loop] != 11 && app.gchr_char_type[loop] != 12)
                        {
                            xw1w = app.gchr_x[loop] + (app.gchr_atr_size_x[loop] - 1);	//6の辺が地点判定にひっかからない
                            yw1w = app.gchr_y[loop] + (app.gchr_atr_size_y[loop] - 1);
                        }
                        else
                        {
                            xw1w = app.gchr_x[loop] + 60 - 1;	//6の辺が地点判定にひっかからない
                            yw1w = app.gchr_y[loop] + 60 - 1;
                        }
                        //---------四角の当たり判定
                        if (x <= xw1w && xw2 >= xw1 && y <= yw1w && yw2 >= yw1)
                        {
                            if (mod == 2)
							{
								if(app.squ_hit_cnt == 0)
								{
                                	hit_num = loop;
								}
								app.squ_hit_cnt++;
							}
							else
							{
							    // Outside mod 2, break leaves loop at the hit index, which is
							    // returned.
							    break;
							}
						}
					}
				}
			}
		}

        if(mod == 2)
        {
            loop = hit_num;
        }
		//----主導権のワークへ格納
		return loop;
	}

    //***************************************************
    //*落下チェック
    //***************************************************
	private int land_hit_chk(GameLib app, int num, int x, int y)
    {
        // Returns 1 when all four test points of num's footprint placed at x, y pass the map
        // checks, and 0 when any point is off the map or blocked, or when a cell accepted by
        // toti_kaidan_chk was met. The points come in the order move_point_tbl2 gives for
        // gchr_muki & 3: value 0 is x, y itself, 1 adds width - 1, 2 adds height - 1 and 3 adds
        // both; xwf/ywf are the matching points at the character's current position. Map cells are
        // 60 units, so a point at 125 reads cell 2.
        int loop, xw, xw2, yw2, sx, sy, tmpscope, map;
        int	tmpscope2, hit, xwf, ywf, hy_t;
        int map_x_dmi;
        int hit_zzsak = 0;
        map_x_dmi = app.gchr_atr_size_x[num] - 1;
        hy_t = app.gchr_atr_size_y[num] - 1;	//足元計算用
        
        xw = app.gchr_muki[num];
        xw &= 3;
        for (loop = 0; loop < 4; loop++)
        {
            xw2 = x;
            yw2 = y;

            xwf = app.gchr_x[num];
            ywf = app.gchr_y[num];
            switch (move_point_tbl2[xw][loop])
            {
                case 1:
                    xw2 += map_x_dmi;
                    xwf += map_x_dmi;
                    break;
                case 2:
                    yw2 += hy_t;
                    ywf += hy_t;
                    break;
                case 3:
                    xw2 += map_x_dmi;
                    yw2 += hy_t;
                    xwf += map_x_dmi;
                    ywf += hy_t;
                    break;
            }

            sx = xw2 / 60;
            sy = yw2 / 60;
            //---範囲内チェック
            if (xw2 < 0 || yw2 < 0 || map_over_chk(app, num, sx, sy))
            {
                map = app.atrWlk[1];
                break;
            }

            tmpscope = map_hit_get(app, num, sx, sy, 0);
            tmpscope2 = app.map_dat_height[sx][sy] & 0x0f;
            hit = map_hit_get(app, num, xwf / 60, ywf / 60, 0);
            // When both the current and the target cell read atrWlk[23] or more, the target's
            // height (low four bits of map_dat_height) must equal gchr_height for this point, or
            // the point is blocked.
            if (hit >= app.atrWlk[23] && tmpscope >= app.atrWlk[23] && tmpscope2 != app.gchr_height[num][move_point_tbl2[xw][loop]])
            {
                map = app.atrWlk[1];
                break;
            }
            // Values above atrWlk[22] with a height below 15 get a shape test by range: up to
            // atrWlk[11] hedge_hit_chk, up to atrWlk[KEY_DIR_1] L_hit_chk, up to atrWlk[KEY_DIR_5]
            // blk_hit_chk; a negative result clears the value to 0 so the point passes.
            if (tmpscope > app.atrWlk[22] && tmpscope2 < 15)
            {
                if (tmpscope <= app.atrWlk[11])
                {
                    if (hedge_hit_chk(app, tmpscope, move_point_tbl2[xw][loop], xwf, ywf, xw2, yw2, sx, sy) < 0)
                    {
                        tmpscope = 0;
                    }
                }
                else if (tmpscope <= app.atrWlk[KEY_DIR_1])
                {
                    if (L_hit_chk(app, tmpscope, move_point_tbl2[xw][loop], xwf, ywf, xw2, yw2, sx, sy) < 0)
                    {
                        tmpscope = 0;
                    }
                }
                else if (tmpscope <= app.atrWlk[KEY_DIR_5])
                {
                    if (blk_hit_chk(app, tmpscope, move_point_tbl2[xw][loop], x, y, map_x_dmi, hy_t, sx, sy) < 0)
                    {
                        tmpscope = 0;
                    }
                }
            }
            else if (tmpscope2 >= 15)
            {
                if (toti_kaidan_chk(app, tmpscope) == true)
                {
                    hit_zzsak = 1;
                }
            }
            // A value of atrWlk[1] or more after those tests blocks the point and ends the scan
            // early, leaving loop below 4.
            if (tmpscope >= app.atrWlk[1])
            {
                map = tmpscope;
                break;
            }
        }
        if (loop == 4)
        {
            if (hit_zzsak != 0)
            {
                return 0;
            }
            return 1;
        }
        return 0;
    }

	//***************************************************
	//*位置チェック用
	//***************************************************
 	private int presence_chk(GameLib app, int num)
 	{
		// Returns 1 when the position one full 60-unit cell away along gchr_muki passes
		// land_hit_chk and no character overlaps it there, else 0.
		int x, y;

        x = muki_pos_get(app, 0, app.gchr_x[num], app.gchr_muki[num], 60);
        y = muki_pos_get(app, 1, app.gchr_y[num], app.gchr_muki[num], 60);

        if(land_hit_chk(app, num, x, y) != 0 && squ_hit_chk(app, num, x, y, 0) < 0)
        {
            return 1;
        }
        return 0;
    }

	//***************************************************
	//*plyの移動量を取得
	//***************************************************
 	private int ply_mov_add_get(GameLib app, int pos, int spd)
 	{
		// Clamps the signed distance pos to at most spd in magnitude while keeping its sign, the
		// rule the non-player branch of gctrl_gchr_move_add applies inline: pos -25 with spd 10
		// gives -10, pos 6 gives 6.
		int ret, pos_w;

		ret = pos_w = pos;
		if(ret < 0)
		{
			ret *= -1;
		}

		//--スピード以下の時はスピード分
		if(ret > spd)
		{
			ret = spd;
		}
		if(pos_w < 0)
		{
			ret *= -1;
		}

		return ret;
	}

    //---主人公のステータスをシステム変数にセット---
    //---(pidx=0:1人目の主人公 pidx=1:2人目の主人公 mode=1:変更時のみ[常時])
    private void ply_status_set(GameLib app, int pidx, int mode)
    {
        // Writes hero pidx's hp into scr_hensu[3718 + sc], where sc comes from scr_hensu[269 +
        // pidx] and only 0 and 1 are written; nothing happens unless bit 0 of gchr_flg is set. For
        // the partner while bit 1 of scr_hensu[3700] is set, its position also goes to
        // scr_hensu[3714 + pidx] and [3716 + pidx] and ply_sub_mov_flg is cleared, the same slots
        // ply_act_init fills for act 8.
        int sc;

        sc = app.scr_hensu[269 + pidx];

        if((app.gchr_flg[pidx] & 1) != 0)
        {
            if (sc >= 0 && sc < 2)
		    {
                app.scr_hensu[3718 + sc] = app.gchr_hp[pidx];
            }

            if(pidx == app.ply_sub_num && (app.scr_hensu[3700] & 2) != 0)
            {
                app.scr_hensu[3714 + pidx] = app.gchr_x[pidx];
                app.scr_hensu[3716 + pidx] = app.gchr_y[pidx];
                app.ply_sub_mov_flg = 0;
            }
        }
    }
    
	//***************************************************
	//*影表示
	//***************************************************
	private int gchr_shadow_disp(GameLib app, int num, int ChrX, int ChrY)
	{
	    // Returns 1 on every call without drawing anything.
	    return(1);
	}
	
	//***************************************************
	//*主人公動作チェック
	//***************************************************
	private int ply_act_chk(GameLib app, int num)
	{
		// Chooses the player's next action code: -1 for none, 2 when partner 1 stands close, 3 for
		// another non-zero char type, 4 in place of 2 or 3 when the player's gchr_muki is 1, 5
		// when a throw started by bits 2 or 3 of scr_hensu[3700] found a landing place, and 100
		// when it did not. The partner check runs only for plyIdx 0, and nothing is chosen when
		// those bits are clear but ply_fal_flg is 2.
		int ret, num_w, deg;
		int ax;
		int ret_get = -1;

		if(num < 2)
		{
			//----動作者のワーク情報のアドレス値（シーケンサ作業用ワーク等）
			num_w = num * 2 + 2;
		}
		else
		{
			//----動作者のワーク情報のアドレス値（シーケンサ作業用ワーク等）
			num_w = 0;
		}

        if ((app.scr_hensu[3700] & 12) == 0 && app.ply_fal_flg != 2)
        {
            if (app.plyIdx == 0)
            {
                if (num == 1)
                {
                    deg = sub_deg_get(app,
                    app.gchr_x[app.plyIdx],
                    app.gchr_y[app.plyIdx], 
                    app.gchr_x[num], 
                    app.gchr_y[num]);

				    // The angle is reduced to 0..3 as ((deg / 45 + 1) & 7) / 2, so deg 100 gives
				    // (2 + 1) / 2 = 1 and deg 350 gives 8 & 7 = 0.
				    ret = (deg / 45 + 1 & 7) / 2;
					if (chr_dis_get(app, app.plyIdx, num, 1) <= 68)
					{
						// The two +16 terms cancel, so ax is the plain x distance; under 60 clears
						// bit 1 of scr_hensu[3700] and turns the player to the reduced angle in
						// gchr_muki, gchr_move_muki and ply_fmov_muki.
						ax = app.gchr_x[app.plyIdx] + 16 - (app.gchr_x[num] + 16);
						if (ax < 0)
						{
							ax *= -1;
						}

						if (ax < 60)
						{
							app.scr_hensu[3700] &= ~2;
							ret_get = 2;
							app.gchr_muki[app.plyIdx] = app.gchr_move_muki[app.plyIdx] = app.ply_fmov_muki[app.plyIdx] = (sbyte)ret;
						}
					}
                }
                else if (app.gchr_char_type[num] != 0)
                {
                    ret_get = 3;
                }
                if (app.gchr_muki[app.plyIdx] == 1)
                {
                    if (ret_get == 2 || ret_get == 3)
                    {
                        ret_get = 4;
                    }
                }
			}
		}
        else if ((app.scr_hensu[3700] & 12) != 0)
        {
            // With bit 2 or 3 set, chr_throw_chk is tried with the distance from ply_act_kyori_tbl
            // for the actor's gchr_weight % 10 (weight 23 uses entry 3), then for actors 2 and up
            // once more with an offset of minus one grid step, then with distance 0 for the
            // partner or bomb_chr_idx; a positive result clears bits 2, 3 and 10 and returns 5.
            ply_status_init(app);		//$$$$前ターン値クリア
            ret = chr_throw_chk(app, app.ply_act_num, ply_act_kyori_tbl[app.gchr_weight[app.ply_act_num] % 10], 0);
            if(ret <= 0)
            {
                if(app.ply_act_num >= 2)
                {
                    ret = chr_throw_chk(app, app.ply_act_num, ply_act_kyori_tbl[app.gchr_weight[app.ply_act_num] % 10], -(60 / cel_move_cnt));
                }
                if(ret <= 0)
                {
                    if(app.ply_act_num == app.ply_sub_num || (app.bomb_chr_idx != -1 && app.ply_act_num == app.bomb_chr_idx))
                    {
                        ret = chr_throw_chk(app, app.ply_act_num, 0, 0);
                    }
                }
            }
            if(ret > 0)
            {
                ret_get = 5;
                app.scr_hensu[3700] &= ~12;
                app.scr_hensu[3700] &= ~1024;
            }
            //******主人公のキャラクターフラグから方向キー情報の更新******
            else
            {
                ret_get = 100;
            }
		}
		return ret_get;
	}

	//***************************************************
    //*主人公動作イニシャル
	//***************************************************
	private void ply_act_init(GameLib app, int num, int act)
	{
        // Starts action act for character num by setting ply_act_flg and targets in
        // ply_act_mov_pos and ply_act_mov_sub; num_w picks the x/y pair, 2 for index 0, 4 for
        // index 1 and 0 for others. syswindow_key_on_wait grows by 4 on every call, including the
        // early return for act 10 on the partner while bit 2 of scr_hensu[3700] is set or for a
        // player with 0 hp.
        shared_data.syswindow_key_on_wait += 4;
		short cnt1, x1, y1, x2, num_w, spx;
		int time;

		if(num < 2)
		{
			//----動作者のワーク情報のアドレス値（シーケンサ作業用ワーク等）
			num_w = (short)((num + 1) * 2);

			//--------主人公の動作実効者がPLAYERのとき
			if((act == 10 && num == app.ply_sub_num && (app.scr_hensu[3700] & 4) != 0) || (num == app.plyIdx && app.gchr_hp[num] == 0))
			{
				return;
			}
		}
		else
		{
			//----動作者のワーク情報のアドレス値（主人公用）
			num_w = 0;
		}
		app.ply_act_time_out = 0;
		if(act == 4)
		{
			// Act 4 marks num with USER_KEY_BUTTON_MAX and stores a y target a quarter of num's
			// height before the player's target y.
			app.ply_act_flg = act;
			app.ply_act_num = num;

			app.gchr_flg[num] |= USER_KEY_BUTTON_MAX;
			app.ply_act_mov_pos[num_w + 1] = (short)(app.gchr_object_y[app.plyIdx] - app.gchr_atr_size_y[num] / 4);
		}
		else if(act == 2 || act == 3)
		{
			//-----主人公のスイカをはじく動作（瞬きまでのキー入力禁止）
			if((app.scr_hensu[3700] & 12) == 0)
			{
				// Acts 2 and 3 start only when bits 2 and 3 are both clear and set bit 2 or 3
				// respectively, which ply_act_chk reads later; the target is the player's
				// horizontal centre at its target y plus 8, and num heads there from its own
				// bottom centre at the sub_deg_get angle with speed value 10 * 32 = 320.
				app.ply_act_flg = act;
				app.ply_act_num = num;

				if(act == 2)
				{
					app.scr_hensu[3700] |= 4;
				}
				else
				{
					app.scr_hensu[3700] |= 8;
				}

				x1 = (short)(app.gchr_object_x[num] + app.gchr_atr_size_x[num] / 2);
				y1 = (short)(app.gchr_object_y[num] + (app.gchr_atr_size_y[num] - 1));
                app.ply_act_mov_pos[num_w] = (short)(app.gchr_object_x[app.plyIdx] + app.gchr_atr_size_x[app.plyIdx] / 2);
                app.ply_act_mov_pos[num_w + 1] = (short)(app.gchr_object_y[app.plyIdx] + 8);

                x2 = sub_deg_get(app, x1, y1, app.ply_act_mov_pos[num_w], app.ply_act_mov_pos[num_w + 1]);
				cnt1 = 10;
				chr_spd_set(app, num, x2, cnt1 * 32);

                app.ply_fmov_muki[app.plyIdx] = app.gchr_muki[app.plyIdx];
                app.ply_fmov_muki[app.ply_sub_num] = app.gchr_muki[app.ply_sub_num];
            }
		}
		//--５：通常のお手玉
		//--１０：同士討ち用のお手玉・自分の相棒が自分の事を投げる事がある．
		else if(act == 5 || act == 10)
		{
			// Acts 5 and 10 hold syswindow_key_on_wait at 22 or more, play sound 27 and branch on
			// the player's gchr_muki: odd values use ply_act_flg 6 with a lift point in
			// ply_act_mov_sub, even values use 7 with a horizontal speed.
			if (shared_data.syswindow_key_on_wait < 22)
			{
				shared_data.syswindow_key_on_wait = 22;
			}

			//-----お手玉se
			snd_req_sub(app, 27, 1);
            time = app.gchr_muki[app.plyIdx];
			app.throw_ofs = 0;
			//----０，１，２，３，４（所定の位置にお手玉を持っていく。お手玉が出きる判定は有）
			if((time & 1) == 1)
			{
				app.ply_act_flg = 6;
				// For gchr_muki 1 the lift point is the player's x and a y of 60 plus two steps
				// above it for act 10, or 120 plus one step with gchr_spd_y -10 otherwise; the
				// partner gets a low lift of one step with -5 when its ply_act_mov_pos entry is
				// within 8 units of the player on both axes. With a step of 15 the high lift is
				// 135 above.
				if(time == 1)
				{
					if(act == 10)
					{
						app.ply_act_mov_sub[num_w + 1] = (short)(app.gchr_y[app.plyIdx] - 60 - 60 / cel_move_cnt  * 2);
						app.ply_act_mov_sub[num_w] = app.gchr_x[app.plyIdx];
						app.gchr_spd_y[num] = -10;
					}
					else if(num == app.ply_sub_num)
					{
						//---動いていないときはそのまま
						cnt1 = (short)(app.ply_act_mov_pos[(num + 1) *2] - app.gchr_x[app.plyIdx]);
						y1 = (short)(app.ply_act_mov_pos[(num + 1) *2 + 1] - app.gchr_y[app.plyIdx]);
						if(cnt1 < 0)
						{
							cnt1 *= -1;
						}
						if(y1 < 0)
						{
							y1 *= -1;
						}
						if(cnt1 > 8 || y1 > 8)
						{
							app.ply_act_mov_sub[num_w + 1] = (short)(app.gchr_y[app.plyIdx] - 120 - 60 / cel_move_cnt);
                            app.ply_act_mov_sub[num_w] = app.gchr_x[app.plyIdx];
							app.gchr_spd_y[num] = -10;
						}
						else
						{
							app.ply_act_mov_sub[num_w] = app.gchr_x[app.plyIdx];
							app.ply_act_mov_sub[num_w + 1] = (short)(app.gchr_y[app.plyIdx] - 60 / cel_move_cnt);
							app.gchr_spd_y[num] = -5;
						}
					}
					else
					{
						app.ply_act_mov_sub[num_w + 1] = (short)(app.gchr_y[app.plyIdx] - 120 - 60 / cel_move_cnt);
						app.ply_act_mov_sub[num_w] = app.gchr_x[app.plyIdx];
						app.gchr_spd_y[num] = -10;
					}
				}
                else if (time == 3)
				{
					// gchr_muki 3 always uses the low lift of one step with gchr_spd_y -5.
					app.ply_act_mov_sub[num_w] = app.gchr_x[app.plyIdx];
					app.ply_act_mov_sub[num_w + 1] = (short)(app.gchr_y[app.plyIdx] - 60 / cel_move_cnt);
					app.gchr_spd_y[num] = -5;
				}
			}
			//-----５，６，７（相手を所定の位置に持っていく）
			else
			{
				//---相棒のオテダマを投げそこなった時（主人公の選択を行えるようにする）
				app.throw_ofs = app.gchr_y[app.plyIdx] - app.gchr_y[num];
				app.ply_act_flg = 7;
				app.ply_act_ach_cnt = 0;
				//----主人公はお手玉をコケさせない（値変更口は有）
				if(num == app.plyIdx)
				{
					app.ply_act_ach_max = 4;
				}
				else
				{
					//----相棒のキャラお手玉到達までの時間を指定 投げる予定距離より+-30の重さになる様に
                    x1 = (short)(app.gchr_x[num] - app.ply_act_mov_pos[num_w]);
					if(x1 < 0)
					{
						x1 *= -1;
					}
					x1 /= 60;
					app.ply_act_ach_max = 5;	//5てん
					if(x1 >= 4)
					{
						app.ply_act_ach_max = 7;	//3てん
					}
                    else if(x1 >= 3)
                    {
						app.ply_act_ach_max = 6;	//4てん	原則
                    }
                }
                // The horizontal speed splits the distance from the player's target x to
                // ply_act_mov_pos evenly over ply_act_ach_max with truncation: 240 units over 6
                // gives 40.
                app.gchr_spd_x[num] = (short)((app.ply_act_mov_pos[num_w] - app.gchr_object_x[app.plyIdx]) / app.ply_act_ach_max);
			}
		}
		else if(act == 9)
		{
			app.ply_act_flg = act;
		}
		else if(act == 8)
		{
			//主人公名の取得
			int ret = app.scr_hensu[269 + app.ply_sub_num];
			// Act 8 sets bit 1 of scr_hensu[3700], stores the low six bits of scr_hensu[299]
			// shifted left by two and ORed with scr_hensu[300] in both heroes' 3730 slots, and
			// saves the partner's hp and target position in the slots ply_status_set uses.
			app.scr_hensu[3700] |= (1 << 1);			//	相棒お手玉世界広げフラグ

			//app.scr_hensu[3730 + plyIdx]=主人公のチッパ位置
			app.scr_hensu[3730 + app.plyIdx] = (short)((app.scr_hensu[299] & 63) << 2 | app.scr_hensu[300]);

			app.scr_hensu[3730 + app.ply_sub_num] = app.scr_hensu[3730 + app.plyIdx];

			//app.scr_hensu[3718+主人公名]=主人公のHP
			if(ret >= 0 && ret < 2)
			{
                app.scr_hensu[3718 + ret] = app.gchr_hp[app.ply_sub_num];
			}

			//app.scr_hensu[3714]=主人公引っ張りあげX
			//app.scr_hensu[3716]=主人公引っ張りあげY
			
			//で落下させながら相棒の世界　主人公の世界（お手玉がヒットチェックで呼び出される）
			app.scr_hensu[3714+app.ply_sub_num] = app.gchr_object_x[app.ply_sub_num];
			app.scr_hensu[3716+app.ply_sub_num] = app.gchr_object_y[app.ply_sub_num];
		}
		else if(act >= 11 && act <= 13)
		{
			// Acts 11 to 13 run only when num or ply_act_flg differs from the running action, so
			// repeating the same call changes nothing; sys_key_req_wait becomes 15.
			if(num != app.ply_act_num || app.ply_act_flg != act)
			{
				shared_data.sys_key_req_wait = 15;
				// When a party member (index 0 or 1) gets this while action 11 runs, no sound
				// plays and, if it is not the current actor, bit 4096 of scr_hensu[3700] is set;
				// every other call plays sound 23.
				if(num < 2 && app.ply_act_flg == 11)
				{
					if(num != app.ply_act_num)
					{
						app.scr_hensu[3700] |= 4096;
					}
                }
                else
				{
					//----お落としse
					snd_req_sub(app, 23, 1);
				}

                // The target is chr_eve_pos_x/y, replaced for that different party member by its
                // chr_eve_pos_fall point, which is also written back to chr_eve_pos so the angle
                // below uses it.
                app.ply_act_mov_pos[num_w] = app.chr_eve_pos_x;
                app.ply_act_mov_pos[num_w + 1] = app.chr_eve_pos_y;

				if(num < 2 && app.ply_act_flg == 11 && num != app.ply_act_num)
				{
					app.chr_eve_pos_x = app.ply_act_mov_pos[num_w] = app.chr_eve_pos_fall_x[num];
					app.chr_eve_pos_y = app.ply_act_mov_pos[num_w + 1] = app.chr_eve_pos_fall_y[num];
				}
				app.ply_act_flg = act;
				// num heads for the target at the sub_deg_get angle with speed value one grid step
				// times 32, and the zoom and fall-line drawing values restart at 100 and 0.
				spx = sub_deg_get(app, app.gchr_x[num], app.gchr_y[num], app.chr_eve_pos_x, app.chr_eve_pos_y);
				chr_spd_set(app, num, spx, 60 / cel_move_cnt * 32);
				app.draw_chr_zoom = 100;
				app.draw_chr_zoom_fall[0] = app.draw_chr_zoom_fall[1] = 100;
				app.draw_fall_line = 0;
				app.draw_fall_line_fall[0] = app.draw_fall_line_fall[1] = 0;
				//---主人公がお手玉に連れて行かれた時の中の子供の床判定の変更
				app.chr_eve_fal_siz = -1;
				//---子供が吸い込まれる時相棒の顔色を変更
				app.inhala_dis = 100;
                // Without bit 4096, num becomes ply_act_num and bit 5 (32) is set, with the
                // previous actor kept in old_ply_act_num only when bit 3 is set and -1 otherwise;
                // with bit 4096, a non-player num takes over ply_act_num while the player only
                // sets bit 5.
                if((app.scr_hensu[3700] & 4096) == 0)
				{
					if((app.scr_hensu[3700] & 8) != 0)
					{
						app.old_ply_act_num = app.ply_act_num;
					}
					else
					{
						app.old_ply_act_num = -1;
					}
					app.ply_act_num = (short)num;

                    //---前回位置クリア（主人公の吸われる動作）
					app.scr_hensu[3700] |= 32;
				}
				else
				{
					if(num != app.plyIdx)
					{
						app.ply_act_num = (short)num;
					}
					else
					{
						//---前回位置クリア（この時だけは相棒出現しない）
						app.scr_hensu[3700] |= 32;
					}
				}
			}
		}
	}

}
