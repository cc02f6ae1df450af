/*
 * Collects per-frame helper routines that all read and write the shared GameLib state passed in as
 * app. Player movement input goes through spc_key_set, which keeps a small ring buffer holding a
 * key, its remaining hold time, a re-press count and an accumulated vector, and spc_key_chk, which
 * drains that buffer one frame at a time. Web tiles are COBWEB_CTRL pixel rectangles over a grid
 * of COBWEB_TCB cells. cobweb_chr_chk and cobweb_speed_down_chk record the cell a character stands
 * in, so that cobweb_mag_chk spares it, while cobweb_ptn_make and cobweb_draw choose and draw each
 * cell's pattern. The other routines place boss-fight item drops, judge a pushed-box arrangement,
 * snap a character onto an event character, count down per-player timed values, restore HP and MP
 * at intervals, step pattern frame tables and set up and draw the map view from an image or from
 * tiles.
 */
using UnityEngine;

public partial class gameSystem
{
	private int	cobweb_ctrl_cnt;
	private COBWEB_TCB	cobweb_mag_lock;
	private short[]	cobweb_yure_tbl						= {};
	private COBWEB_CTRL[]	cobweb_ctrl_work						= {};	// the map load builds the map's webs from cobweb_tbl (map_load_cobweb_make)
	private COBWEB_TBL[]	cobweb_tbl							= { new COBWEB_TBL(new COBWEB_DAT[] { new COBWEB_DAT(0, 1, 11 * 60, 2 * 60, 60, 60, 1) }, 20 << 2) };	// placeholder: a web on cell (11, 2) of area 20 place 0 (pixels; typ 0 on a floor of height 1, ini 1 spun from the start, ptntyp 1 slows a walk)
	private GCHR_PTN_CTRL[]	gchr_ptn_ctrl_work					= { new GCHR_PTN_CTRL { num = -1 } };	// gchr_ptn_ctrl_idx_get scans one control; num -1 = none
	private long[][]	spc_key_buff							= new long[8][];
	private int	spc_key_ed;
	private int	spc_key_st;
	private long[][]	vect_spd_tbl							= {};
    private int	bos_war_item_parts_make( GameLib app , int x , int y , int item )
    {
        int	ret;
        int	num;
        ret = 0;
            // Finds the first of the eight display slots whose count is 0; num ends at 8 when
            // every slot is busy, and then nothing is written.
            for( num = 0 ; num < 8 ; num++ )
            if( app.itemDspCnt[num] == 0 )
            break;
        if( num < 8 )
        {			
            // The stored index is the item number plus 0x4000, and the table's column 11 for that
            // item supplies the effect value.
            app.itemDspIdx[num] = (short)( 0x4000 + item );
            app.itemDspCnt[num] = 127;		//消えない
            app.itemDspEfe[num] = bos_war_item_stat_tbl[item][11];//装備品同様の統一した確率で使用
            // Tile coordinates become pixels by multiplying by 16, and the base position starts
            // equal to the current one; tile (3,5) gives (48,80).
            app.itemDspPosX[num] = app.itemDspBseX[num] = x * 16;
            app.itemDspPosY[num] = app.itemDspBseY[num] = y * 16;
            ret = 1;
        }
        // 1 when a slot was filled, 0 when all eight were already in use.
        return ret;
    }

    private short hako_nose_chk( GameLib app )
    {
        int	i;
        int	j;
        int	k;
        int	ret1;
        int	talk;
        // Holds the talk_chk result per entry so that two entries reaching the same target can be
        // detected; entries are indexed by i.
        int[] kako = new int[9];
        short	ret;
    
        // With no entries the result is -1; otherwise it is 0 unless every entry passes the loop
        // below.
        if( app.hako_nose_cnt > 0 )
        {
            for( k = 0 ; k < 9 ; k++ )
                kako[k] = 0;
            ret = 0;
            ret1 = 0;
            for( i = 0 ; i < app.hako_nose_cnt ; i++ )
            {
                // Row 1 of hako_nose_chr holds character indices, and only the low 8 bits are
                // used.
                j = ( app.hako_nose_chr[1][i] ) & 0xff;
                // Only characters with flag bit 0 set that are not ply_act_num are checked with
                // talk_chk at their own position and facing; any other character counts as a
                // failure.
                if( ( ( app.gchr_flg[j] & 1 ) != 0 ) && ( app.ply_act_num != j ) )
                {
                    talk = talk_chk( app, j,  app.gchr_x[j], app.gchr_y[j], app.gchr_move_muki[j], 0 );
                } 
                else 
                {
                    talk = -1;
                }
                // A negative talk result ends the loop early, so i stays below the count and the
                // result stays 0.
                if( talk < 0 )
                    break;
                // Looks for the entry whose row 0 value equals the talk result, compared as sbyte;
                // j is reused here and no longer holds the character index.
                for( j = 0 ; j < app.hako_nose_cnt ; j++  )
                    if( app.hako_nose_chr[0][j] == (sbyte)talk )
                        break;
                // No entry matches the talk result, so the loop stops and the result stays 0.
                if( j >= app.hako_nose_cnt )
                    break;
                // A match whose character image differs from the current entry's image still lets
                // the loop go on, but marks the result as 2.
                if( app.gchr_image_num[ app.hako_nose_chr[1][j] ] != app.gchr_image_num[ app.hako_nose_chr[1][i] ] )
                {
                    ret1 = 1;
                } 
                else 
                {
                    kako[i] = talk;
                    // Any earlier entry that reached the same target also marks the result as 2.
                    for( k = 0 ; k < i ; k++ ) 
                        if( kako[k] == talk )
                        {
                            ret1 = 1;
                            break;
                        }
                }
            }
            // i equals the count only when no break happened: 1 means every entry matched cleanly,
            // 2 means every entry matched but with a differing image or a repeated target.
            if( i == app.hako_nose_cnt )
            {
                if( ret1 != 0 )
                    ret = 2;
                else
                    ret = 1;
            }
        }
        else
            ret = -1;
        return ret;
    }

    /// <summary>
    /// -1 in both fields means no pull request is pending; the clear and check routines test both
    /// fields against -1.
    /// </summary>
    private void scr_eve_move_suikomi_init( GameLib app )
    {
        app.scr_eve_move_suikomi_eve = -1;
        app.scr_eve_move_suikomi_chr = -1;
    }

    /// <summary>
    /// Records one pending request, event character eve pulling character idx, and replaces any
    /// earlier one.
    /// </summary>
    private void scr_eve_move_suikomi_req( GameLib app , int eve , int idx )
    {
        app.scr_eve_move_suikomi_eve = (short)eve;
        app.scr_eve_move_suikomi_chr = (short)idx;
    }

    /// <summary>
    /// Drops the pending request only when it belongs to idx, so requests for other characters
    /// survive.
    /// </summary>
    private void scr_eve_move_suikomi_clr( GameLib app , int idx )
    {
        if( app.scr_eve_move_suikomi_eve != -1 &&
            app.scr_eve_move_suikomi_chr != -1 &&
            app.scr_eve_move_suikomi_chr == idx )
        {
            scr_eve_move_suikomi_init( app );
        }
    }

    /// <summary>
    /// When a request for idx is pending, snaps the move target wk_move_pos_x/y[pcnt] onto the
    /// event character's coordinate on each axis whose attribute size is 60 and whose target
    /// differs, then clears the request.
    /// </summary>
    private int scr_eve_move_suikomi_chk( GameLib app , int idx , int pcnt , int vec )
    {
        int	ret = 0;
        if( app.scr_eve_move_suikomi_eve != -1 &&
            app.scr_eve_move_suikomi_chr != -1 &&
            app.scr_eve_move_suikomi_chr == idx   )
        {
            int j;
            // j is copied before any clearing, so the y test below still runs after the x test has
            // already cleared the request.
            j = app.scr_eve_move_suikomi_eve;
            
            if( app.gchr_atr_size_x[j] == 60 &&
                app.wk_move_pos_x[pcnt] != app.gchr_x[j] )
            {
                app.wk_move_pos_x[pcnt] = app.gchr_x[j];
                scr_eve_move_suikomi_init( app );
            }

            if( app.gchr_atr_size_y[j] == 60 &&
                app.wk_move_pos_y[pcnt] != app.gchr_y[j] )
            {
                app.wk_move_pos_y[pcnt] = app.gchr_y[j];
                scr_eve_move_suikomi_init( app );
            }
        }
        // ret is never changed, so the result is 0; callers see the effect only through the
        // rewritten move target.
        return ret;
    }

    private short monster_status_get( GameLib app , int statIdx , int typ )
    {
        short	ret = 0;


        return ret;
    }

    private int	soubi_status_chk( GameLib app , int pidx , int status )
    {
        int	ret = 0;
        return ret;
    }

    private int	chk_ply_spc( GameLib app , int pidx , int zokusei )
    {
        int	ret;
        int	dcnt;
        
        // scr_hensu[269 + pidx] selects the per-player slot used by the indexed values here and in
        // chk_ply_spc_ctrl.
        dcnt = app.scr_hensu[269 + pidx];
        // Only slot values 0 and 1 are looked up; any other value, including negative, gives 0.
        if( dcnt >= 0 && dcnt < 2 )
        {
            // Values are laid out as 3874 + pidx + zokusei*2, the same layout chk_ply_spc_ctrl
            // counts down; pidx 1 with zokusei 3 reads index 3881.
            ret = 3874 + ( pidx + zokusei * 2 );
            if( app.scr_hensu[ret] > 0 )
            {
                // Only a positive value is returned; zero or negative gives 0.
                return app.scr_hensu[ret];
            }
        }
        return 0;
    }

    private void chk_ply_spc_ctrl( GameLib app )
    {
        int	i,j,wk;
        int	dcnt;
        int	bonus;
        int	bonusAll;
        
        // Slot of the controlled player, used for the HP and MP indices below.
        dcnt = app.scr_hensu[269 + app.plyIdx];

        // Recovery runs only on every tenth sysTim tick, and only when none of joy bits 1, 8, 64,
        // 128 or 1024 is set, movKey is 0 and worpWalk is 0.
        if((app.sysTim % 10)==0)
        if( (app.joy&(long)(1|8|64|128|1024)) == 0 )
        if( app.movKey == 0 )
        if( app.worpWalk == 0 )
        {
            bonusAll = soubi_status_chk( app , app.plyIdx , 0x8000	);		//PC回復
            if( bonusAll > 0 )
            {
                // scr_hensu[3720 + dcnt] is the cap for HP and also the base of the percentage.
                wk = app.scr_hensu[3720 + dcnt];
                // The percentage is rounded up, so any positive bonus adds at least 1: cap 250 and
                // bonus 3 give (750 + 99) / 100 = 8.
                bonus = ( wk * bonusAll + 99 ) / 100;
                app.gchr_hp[app.plyIdx] += (short)bonus;
                if(app.gchr_hp[app.plyIdx] > wk)
                    app.gchr_hp[app.plyIdx] = (short)wk;
                // The clamped HP is copied back into scr_hensu[3718 + dcnt], which is the same
                // value the countdown loop below tests.
                app.scr_hensu[3718+dcnt] = app.gchr_hp[app.plyIdx];
            }
            bonusAll = soubi_status_chk( app , app.plyIdx , 0xa000	);		//PC回復MP
            if( bonusAll > 0 )
            {
                // For MP, the cap is at 3724 + dcnt and the current value at 3722 + dcnt, with the
                // same rounding and clamp as HP.
                wk = app.scr_hensu[3724 + dcnt];
                bonus = ( wk * bonusAll + 99 ) / 100;
                app.scr_hensu[3722 + dcnt] += (short)bonus;
                if(app.scr_hensu[3722 + dcnt] > wk)
                    app.scr_hensu[3722 + dcnt] = (short)wk;
            }
        }

        // Walks nine attribute pairs, with index 3874 + i*2 + wk for player wk, and counts each
        // positive value down by one per call.
        for( i = 0 ; i < 9 ; i++ )
        {
            j = 3874 + i * 2;
            for( wk = 0 ; wk < 2 ; wk++ )
            {
                dcnt = app.scr_hensu[269 + wk];
                // Players whose slot value is negative are skipped and their values are left
                // untouched.
                if( dcnt < 0 )
                    continue;
                // 3717 + 1 + dcnt is the same index as 3718 + dcnt: values count down only while
                // that entry is positive and are zeroed when it is 0 or less.
                if( app.scr_hensu[3717 + 1 + dcnt] > 0 )
                {
                    if( app.scr_hensu[j + wk] > 0 )
                    {
                        app.scr_hensu[j + wk]--;
                    }
                } 
                else {
                    app.scr_hensu[j + wk] = 0;
                }
            }
        }

    }

    private void spc_key_init( GameLib app ) 
    {
        // Emptying the queue is done by setting start and end equal; spc_key_chk and spc_key_info
        // treat st == ed as empty.
        spc_key_st = spc_key_ed = 0;							//接続処理｢まとめ」のためのキュー
        app.ply_spd_chg[0] = app.ply_spd_chg[1] = 0;		//主人公の移動速度

        app.chr_ptn_lock[0] = app.chr_ptn_lock[1] = 0;	//入力キーの固定
        app.suberi_key[0] = app.suberi_key[1] = 0;		//移動速度固定
    }

    /// <summary>
    /// Returns the key at the queue head for each call while its hold time lasts, -1 when the queue
    /// is empty or the head has no time, and -2 on the call that uses up the last entry.
    /// </summary>
    private long spc_key_chk( GameLib app )
    {
        int	st;
        int	ed;
        long ret;
        ret = -1;						//接続するキー
        st = spc_key_st;
        ed = spc_key_ed;
        if( st != ed )
        {
            if( spc_key_buff[st][1] > 0 )
            {									//保存時間が経過していない場合
                ret = spc_key_buff[st][0];			//戻り値はキー
                // An entry with time 2 returns its key twice: the first call leaves 1, and the
                // second call reaches 0 and advances the head.
                spc_key_buff[st][1]--;				//時間を減らす
                if( spc_key_buff[st][1] <= 0 )		//保存時間が経過した場合
                {
                    spc_key_buff[st][1] = 0;
                    st++;									//次のキュー
                    if( st >= 8 ) st = 0;					//ラウンドする
                    // -2 replaces the key on the draining call, so the caller can tell that the
                    // buffered input has just run out.
                    if( st == ed ) ret = -2;			//次は未保存
                }
            }
        }
        // Only the head index is written back; the end index belongs to spc_key_set.
        spc_key_st = st;
        return ret;
    }

    /// <summary>
    /// Reports 1 while the head entry still has hold time and 0 otherwise, without using up any
    /// time, unlike spc_key_chk.
    /// </summary>
    private int	spc_key_info( GameLib app )
    {
        int	st;
        int	ed;
        long ret;
        ret = -1;						//接続するキー
        st = spc_key_st;
        ed = spc_key_ed;
        if( st != ed )
        {
            if( spc_key_buff[st][1] > 0 )
            {									//保存時間が経過していない場合
                return 1;
            }
        }
        return 0;
    }

    /// <summary>
    /// Buffers movement input: mode 2 stops everything, mode 4 continues an existing entry, mode 0
    /// overwrites, and other modes extend or restart the head entry. Buffer columns are key,
    /// remaining time, re-press count, last key and a two-part accumulated vector.
    /// </summary>
    private void spc_key_set( GameLib app , long key , int cnt , int mode )
    {
        int	st;
        int	ed;
        int	i;
        int	no;

        long wk1;

        
        no = 0;

        st = spc_key_st;		//保存場所を取得
        ed = spc_key_ed;
        // Stopping also happens whenever the player is the character in a scripted move, whatever
        // the mode; this test comes before the mode 4 test.
        if( mode == 2 				//2:停止
            || ( app.chr_mov_flg != 0 && app.chr_mov_num == app.plyIdx )	//移動中は停止
            )
        {
            app.chr_ptn_lock[0] = app.chr_ptn_lock[1] = 0;	//入力キーの固定
            app.ply_spd_chg[0] = app.ply_spd_chg[1] = 0;		//主人公の移動速度
            app.suberi_key[0] = app.suberi_key[1] = 0;		//移動速度固定
            spc_key_st = spc_key_ed = 0;
            return;
        }

        // Continuing with nothing buffered does nothing, and locks and speeds stay as they were.
        if( mode == 4 && st == ed )
        {											//nop
            return;
        }

        if( mode == 0 )								//上書き
        {
            no = 1;										//全リセットと同じ効果
        } 
        else if( st == ed )
        {											//未保存
            no = 1;										//全リセットと同じ効果
        } 
        else {
            // Continuing clamps the remaining time to at most 2 and then takes one off, never
            // below 1; time 10 becomes 1, and time 1 stays 1.
            if( mode == 4 ) {								//継続はキーを2フレ以上保持しない
                if( spc_key_buff[st][1] > 2 )
                    spc_key_buff[st][1] = 2;
                spc_key_buff[st][1]--;					//時間を減らす
                if( spc_key_buff[st][1] <= 0 )			//時間经过していても1フレ保持
                    spc_key_buff[st][1] = 1;
            }
            
            // Base speed is 60/cel_move_cnt; with cel_move_cnt 6 that gives 10, doubled to 20 when
            // scr_hensu[3871] is positive.
            i = 60/cel_move_cnt;

            if( app.scr_hensu[3871] > 0 )
                i *= 2;
            
            // Speed is halved while the remaining time is below 360/(60/cel_move_cnt) - 2; with
            // cel_move_cnt 6 that threshold is 34.
            if( spc_key_buff[st][1] < (360/(60/cel_move_cnt)-2) )
                i /= 2;

            app.ply_spd_chg[app.plyIdx] = (short)i;							//主人公の移動速度

            // The second character ply_sub_num gets the same speed only when bits 0x02 and 0x80 of
            // scr_hensu[3700] are both set.
            if(((app.scr_hensu[3700] & 0x02) != 0) && ((app.scr_hensu[3700] & 0x80) != 0))
                app.ply_spd_chg[app.ply_sub_num] = (short)i;							//主人公の移動速度

            // Keys with no movement bits skip the rest, and the existing entry stays unchanged.
            if( ( key & DEF_KEY_MOVE ) != 0 )					//移動キーのみ
            {
                wk1 = spc_key_buff[st][0] & DEF_KEY_MOVE;		//方向のみ取り出し
                key &= DEF_KEY_MOVE;							//方向のみ取り出し
                
                // A new direction clears the previous-frame lock memory, locks the new key and
                // starts at half the base speed.
                if( key != wk1 )								//方向が違う
                {
                    app.chr_ptn_lock_wait[0] = -1;					//方向は変わるので前フレの記憶なし
                    app.chr_ptn_lock_wait[1] = -1;					//方向は変わるので前フレの記憶なし
                    
                    app.ply_spd_chg[app.plyIdx] = (short)(60/cel_move_cnt/2);	//方向が変わると移動速度はゆっくり
                    
                    app.chr_ptn_lock[app.plyIdx] = key;			//入力キーの固定
                    if( ( app.scr_hensu[ 3700 ] & 0x04 ) != 0 )
                        app.suberi_key[app.ply_sub_num] = key;		//移動速度固定
                    
                    if(((app.scr_hensu[3700] & 0x02) != 0) && ((app.scr_hensu[3700] & 0x80) != 0))
                    {
                        app.ply_spd_chg[app.ply_sub_num] = (short)(60/cel_move_cnt/2);	//方向が変わると移動速度はゆっくり
                        app.gchr_spd[app.ply_sub_num] = (short)(60/cel_move_cnt/2);	//方向が変わると移動速度はゆっくり
    
                        app.chr_ptn_lock[0] = key;			//入力キーの固定
                        app.chr_ptn_lock[1] = key;			//入力キーの固定
                        
                        // When the second character follows, the head's time is cut by half of one
                        // step, kept at 1 or more.
                        spc_key_buff[st][1] -= 60/(60/cel_move_cnt)/2;//時間を減らす
                        if( spc_key_buff[st][1] <= 0 )			//時間经过していても1フレ保持
                            spc_key_buff[st][1] = 1;
                    }
                    
                    // Counts repeated presses of the same new key; a different key resets the
                    // count and becomes the last key.
                    if( key == spc_key_buff[st][3] )			//何回も押し直しているか？
                    {											//↑何回も押す程素早く移動
                        spc_key_buff[st][2]++;					//押し直し回数
                             
                    } 
                    else 
                    {
                        spc_key_buff[st][2] = 0;				//　回数リセット
                        spc_key_buff[st][3] = key;				//　他のキー　押した場合
                    }

                    // More than nine repeats restarts the buffer with a new entry whose hold time
                    // is halved.
                    if( spc_key_buff[st][2] > 9 )
                    {
                        no = 1;								//全リセットと同じ効果

                        cnt /= 2;							//移動スピード*2
                    }
                } else {						//移動キーに変化無し
                    // Holding the same direction releases the key lock and adds one step of hold
                    // time, so movement keeps sliding.
                    app.chr_ptn_lock[0] = app.chr_ptn_lock[1] = 0;	//入力キーの固定解除
                    
                    spc_key_buff[st][1] += 60/(60/cel_move_cnt);	//スペース分　キー保存時間を延長し滑らかに移動
                    
                    // Hold time is capped at 360/(60/cel_move_cnt); reaching the cap requests
                    // sound 23 only while first_suberi_flg is 0 and then sets that flag to 4.
                    if( spc_key_buff[st][1] > 360/(60/cel_move_cnt) ) 
                    {
                        if( app.first_suberi_flg == 0 )
                            snd_req_sub( app , 23 , 1 );
                        app.first_suberi_flg = 4;					//擦り下駄音
                        spc_key_buff[st][1] = 360/(60/cel_move_cnt);
                    }
                    spc_key_buff[st][2] = 0;						//　回数リセット
                    spc_key_buff[st][3] = key;						//　他のキー　押した場合
                    app.suberi_key[app.plyIdx] = key;						//移動速度固定
                    // The second character copies the slide key only when bit 0x02 of
                    // scr_hensu[3700] is clear.
                    if( ( app.scr_hensu[ 3700 ] & 0x02 ) == 0 )
                        app.suberi_key[app.ply_sub_num] = key;	//移動速度固定
                }
                // Hold time used up by the cuts above makes the next block start a new entry.
                if( spc_key_buff[st][1] <= 0 )		//キー保存　時間が 0　即ち、キー情報　なし
                    no = 1;
            }
        }
        // Starts a new entry: locks and speeds are cleared, the queue is reset, and the key and
        // cnt are written into slot 0.
        if( no != 0 )								//全リセットと同じ
        {
            app.chr_ptn_lock_wait[0] = -1;
            app.chr_ptn_lock_wait[1] = -1;
            app.ply_spd_chg[0] = app.ply_spd_chg[1] = 0;		//主人公の移動速度

            spc_key_st = spc_key_ed = 0;
            ed = 0;
            spc_key_buff[ed][3] = spc_key_buff[ed][0] = key;
            spc_key_buff[ed][1] = cnt;
            spc_key_buff[ed][2] = 0;
            // The vector columns of slot 0 are read before being rewritten, so the accumulated
            // vector carries over from one new entry to the next.
            long[] wk = new long[2];

            wk[0] = spc_key_buff[ed][4];
            wk[1] = spc_key_buff[ed][5];
            spc_key_vect_get( app , key , cnt , wk );

            spc_key_buff[ed][4] = wk[0];
            spc_key_buff[ed][5] = wk[1];
                    
            // End becomes 1, so the queue holds exactly the entry just written.
            ed++;
            if( ed >= 8 ) ed = 0;
            spc_key_ed = ed;
        }
    }

    /// <summary>
    /// Turns movement bits into a direction index: 128 with 1 gives 5, 128 with 8 gives 6, 64 with
    /// 1 gives 4, 64 with 8 gives 7, and single bits 128, 64, 1 and 8 give 2, 0, 1 and 3.
    /// </summary>
    private int	key_vect_get( long key )
    {
        int	vect = -1;

        if( ( key&128 ) != 0 && (key&1) != 0 )
            vect = 5;
        else if( ( key&128 ) != 0 && (key&8) != 0 )
            vect = 6;
        else if( ( key&64 ) != 0 && (key&1) != 0 )
            vect = 4;
        else if( ( key&64 ) != 0 && (key&8) != 0 )
            vect = 7;
        else if( ( key&128 ) != 0 )
            vect = 2;
        else if( ( key&64 ) != 0 )
            vect = 0;
        else if( ( key&1 ) != 0 )
            vect = 1;
        else if( ( key&8 ) != 0 )
            vect = 3;
        
        // With no movement bit set, gameLibWork.jidou_muki is used instead unless it is -1, in
        // which case -1 is returned.
        if( vect == -1 && gameLibWork.jidou_muki != -1 )
            vect = gameLibWork.jidou_muki;

        return vect;
    }
    
    /// <summary>
    /// Adds cnt times the direction's row of vect_spd_tbl to the two values in _p_vect; cnt 10 with
    /// a table entry of 3 adds 30. Nothing changes when there is no direction.
    /// </summary>
    private void spc_key_vect_get( GameLib app , long key , int cnt , long[] _p_vect )
    {
        int	j;
        int	vect;

        vect = key_vect_get( key );

        if( vect != -1 )
        {
            for( j = 0 ; j < 2 ; j++ )
            {
                long	wk = cnt;
                
                wk *= vect_spd_tbl[vect][j];

                wk += _p_vect[j];

                _p_vect[j] = wk;
            }
        }
    }

    /// <summary>
    /// Returns the first web rectangle containing the pixel point, with the right and bottom edges
    /// excluded, or null.
    /// </summary>
    private COBWEB_CTRL	pos_cobweb_ctrl_get( GameLib app , int x , int y )
    {
        if( cobweb_ctrl_cnt > 0 )
        {
            int i;

            COBWEB_CTRL[] p = cobweb_ctrl_work;
            
            for( i = 0 ; i < cobweb_ctrl_cnt ; i++ ) {
                if( x >= (int)p[i].posX && x < (int)(p[i].posX + p[i].sizX) &&
                    y >= (int)p[i].posY && y < (int)(p[i].posY + p[i].sizY	) )
                {
                    return p[i];
                }
            }
        }

        return null;
    }

    /// <summary>
    /// Returns the web cell at a pixel point: the first rectangle containing it decides, even if
    /// that rectangle yields no cell.
    /// </summary>
    private COBWEB_TCB	pos_cobweb_tcb_get( GameLib app , int x , int y )
    {
        int	i;
        COBWEB_CTRL[] wp;

        COBWEB_TCB p_t = null;

        if( cobweb_ctrl_cnt > 0 )
        {
            wp = cobweb_ctrl_work;
            for( i = 0 ; i < cobweb_ctrl_cnt ; i++ ) {
                if( x >= (int)(wp[i].posX) && x < (int)(wp[i].posX + wp[i].sizX) &&
                    y >= (int)(wp[i].posY) && y < (int)(wp[i].posY + wp[i].sizY	) )
                {
                    // Pixels become map tile coordinates by dividing by 60, and cobweb_tcb_get
                    // then makes them relative to the rectangle.
                    short pos = (short)(x / 60);
                    short pos1 = (short)(y / 60);
                    
                    p_t = cobweb_tcb_get( app , wp[i] , pos , pos1 );
                    break;
                }
            }
        }
        
        return p_t;
    }

    private COBWEB_TCB	chr_cobweb_tcb_get( GameLib app , int x , int y)
    {
        // The probe point is moved KEY_DIR_16 to the right and 59 down from the given position
        // before lookup; the other character checks below use the same offset.
        x += KEY_DIR_16;
        y += 59;
        
        COBWEB_TCB	ret = pos_cobweb_tcb_get( app , x , y );

        return ret;
    }

    private int	cobweb_pos_chk( GameLib app , int x , int y)
    {
        int	ret = -1;
        
        x += KEY_DIR_16;
        y += 59;
        
        COBWEB_TCB	p_t = pos_cobweb_tcb_get( app , x , y );

        // A cell counts only when act is 1 and it has a pattern; the result is 0 for such a cell
        // and -1 otherwise.
        if( p_t != null && p_t.act == 1 && p_t.ptn != -1 )
        {
            ret = 0;
        }

        return ret;
    }

    private int	cobweb_chr_chk( GameLib app , int x , int y)
    {
        x += KEY_DIR_16;
        y += 59;
        int	ret = -1;
        // The lock is cleared on every call, so it names only the cell found by the latest chr or
        // speed-down check.
        cobweb_mag_lock = null;

        COBWEB_TCB	p_t = pos_cobweb_tcb_get( app , x , y );

        if( p_t != null && p_t.act == 1 && p_t.ptn != -1 )
        {
            cobweb_mag_lock = p_t;
            ret = 0;
        }
        return ret;
    }

    /// <summary>
    /// Like cobweb_chr_chk, but only rectangles with ptntyp 1 count, and their cell is also
    /// recorded as the lock.
    /// </summary>
    private int cobweb_speed_down_chk( GameLib app , int x , int y )
    {
        x += KEY_DIR_16;
        y += 59;
        int	ret = -1;
        cobweb_mag_lock = null;

        COBWEB_CTRL p_c = pos_cobweb_ctrl_get( app , x , y );

        if( p_c != null && p_c.ptntyp == 1 )
        {
            COBWEB_TCB	p_t = pos_cobweb_tcb_get( app , x , y );

            if( p_t != null && p_t.act == 1 && p_t.ptn != -1 )
            {
                cobweb_mag_lock = p_t;
                ret = 0;
            }
        }

        return ret;
    }

    /// <summary>
    /// Unlike the character checks, uses the point as given with no offset.
    /// </summary>
    private int	cobweb_mag_chk( GameLib app , int x , int y )
    {
        int	ret = -1;

        COBWEB_CTRL	p_c = pos_cobweb_ctrl_get( app , x , y );

        // Applies to every rectangle except typ 2, which cobweb_timer_chk handles.
        if( p_c != null && p_c.typ != 2 )
        {
            COBWEB_TCB	p_t = pos_cobweb_tcb_get( app , x , y );

            if( p_t != null && p_t.ptn != -1 )
            {
                // Removes the cell's pattern unless it is the locked cell, so a web just found
                // under a character stays; the result is still 0 for the locked cell.
                if(	cobweb_mag_lock == null || (object)cobweb_mag_lock != (object)p_t )
                    p_t.ptn = -1;
                ret = 0;
            }
        }
        return ret;
    }

    private int	cobweb_timer_chk( GameLib app , int x , int y )
    {
        int	ret = -1;

        COBWEB_CTRL	p_c = pos_cobweb_ctrl_get( app , x , y );
        
        if( p_c != null && p_c.typ == 2 )
        {
            COBWEB_TCB	p_t = pos_cobweb_tcb_get( app , x , y );

            if( p_t != null && p_t.ptn != -1 )
            {
                // For typ 2 rectangles a patterned cell has its timer set to 1 instead of being
                // removed.
                p_t.timer = 1;
                ret = 0;
            }
        }
        return ret;
    }


    /// <summary>
    /// Draws every web rectangle that overlaps the scroll bounds, cell by cell, using a size and
    /// offset that depend on the cell's state and a draw route chosen by ptntyp.
    /// </summary>
    private void cobweb_draw( GameLib app )
    {
        if( cobweb_ctrl_cnt > 0 ) {
            COBWEB_CTRL[] p = cobweb_ctrl_work;

            {
                COBWEB_TCB	p_t;
                short	sx,sy;
                short	x,y,sx2,sy2;
                short	i;

                for( i = 0 ; i < cobweb_ctrl_cnt ; i++ ) {
                    sx = (short)( p[i].posX + p[i].sizX );
                    sy = (short)( p[i].posY + p[i].sizY );
            
                    // Rectangles lying wholly outside scr_min/scr_max on either axis are skipped.
                    if( ( p[i].posX >= app.scr_max_x ) ||
                        ( app.scr_min_x >= sx ) ||
                        ( p[i].posY >= app.scr_max_y ) ||
                        ( app.scr_min_y >= sy ) )
                        continue;
            
                    sx2 = (short)( p[i].posX - app.scr_x );
                    sy2 = (short)( p[i].posY - app.scr_y );
            
                    short	mx,my;
                    
                    short	psx = 60;
                    short	psy = 60;
    
                    short	ay = sy2;
                    // The rectangle's screen y divided by 60 is passed to each draw call for every
                    // cell of the rectangle.
                    sy2 /= 60;
                    
                    for( y = 0, my = p[i].mapY ; y < p[i].cntY ; y++ , my++ )
                    {
                        // Rows are drawn only while their screen y is in (-60, 640) and columns
                        // while their screen x is in (-60, 960); ax and ay still advance for
                        // skipped cells, so the grid stays aligned.
                        if( ay > ( -60 ) && ay < 480+160 )
                        {
                            short	ax = sx2;
                            
                            for( x = 0 , mx = p[i].mapX ;
                                x < p[i].cntX ; x++ , mx++ )
                            {
                                if( ax > ( -60 ) && ax < 640+320 )
                                {
                                    p_t = cobweb_tcb_get( app , p[i] , mx , my );

                                    if( p_t != null && p_t.ptn != -1 )
                                    {
                                        short ptn;
                                        short pzoomy;
                                        short pzoomx;
                                        short pzoom;
                                        short ax1;
                                        short ay1;

                                        pzoomx = 0;
                                        pzoomy = 0;
                                        pzoom = 100;
                                        if( p_t.act == 2 )
                                        {
                                            // A cell with act 2 is drawn at par percent with
                                            // offsets: par 50 gives 30 added to y and 15 added to
                                            // x.
                                            pzoom = p_t.par;
                                            pzoomx = (short)( ( 100-pzoom ) * 60 / 100 );
                                            pzoomy = (short)( pzoomx / 2 );
                                        } 
                                        else if( p_t.timer >= 4 )
                                        {
                                            // From timer 4 on, the x offset alternates each frame
                                            // between two entries of cobweb_yure_tbl, picked by
                                            // sysTim & 1.
                                            pzoomy = cobweb_yure_tbl[app.sysTim&1] ;
                                        }

                                        if( p[i].ptntyp == 0 )
                                        {
                                            // ptntyp 0 reads a 60-pixel cell from image 32, laid
                                            // out three cells per row after subtracting 3; pattern
                                            // 7 becomes 4, the source at (60,60).
                                            ptn = (short)( p_t.ptn - 3 );
                                            ax1 = (short)( ( ptn % 3 ) * 60 );
                                            ay1 = (short)( ( ptn / 3 ) * 60 );

                                            pzoom *= 1;

                                            SprReq( 
                                                shared_data.all_img[32] , 
                                                ax+pzoomy , ay+pzoomx , 
                                                ax1 , ay1 , 
                                                psx , psy , 0 , 0 ,pzoom+0 ,pzoom+0, 0 , sy2 , 0 );
                                        }
                                        else if( p[i].ptntyp == 1 )
                                        {
                                            // ptntyp 1 drops the offsets and draws fixed pattern
                                            // 433, with zoom still taken from pzoom.
                                            pzoomy = 0;
                                            pzoomx = 0;
                                            
                                            draw_chr_sub( app , 7 , 
                                                ( ax+pzoomy ) , ( ay+pzoomx ) , 433 , sy2 , 100 , pzoom );
                                        }
                                        else
                                        {
                                            int	zzz;
                                            zzz = p[i].ptntyp;
                                            // Other ptntyp values take the low 15 bits of
                                            // image_ptn and the image from chr_ptn_idx_tbl, with
                                            // the offsets halved.
                                            ax1 = (short)( app.image_ptn[zzz] & 0x7fff );
                                            pzoomy /= 2;
                                            pzoomx /= 2;

                                            draw_chr_sub( app , chr_ptn_idx_tbl[zzz][1] , 
                                                ( ax+pzoomy ) , ( ay+pzoomx ) , ax1 , sy2 , 100 , pzoom );
                                        }
                                    }
                                }
                                ax += psx;
                            }
                        }
                        ay += psy;
                    }
                }
            }
        }
    }

    /// <summary>
    /// Chooses a cell's pattern from the map attribute and, when step is non-zero, from which of
    /// the four neighbouring cells have a ptn_mem other than -1; the result is -1 when the tile
    /// lies outside the rectangle or its attribute fits no case.
    /// </summary>
    private short	cobweb_ptn_make( GameLib app , COBWEB_CTRL _p_wctrl , short mx , short my , int step )
    {
        COBWEB_TCB	p_te;
        COBWEB_TCB	p_tw;
        COBWEB_TCB	p_ts;
        COBWEB_TCB	p_tn;

        short	ret = -1;
        
        short	tcbx = (short)( mx - _p_wctrl.mapX );
        short	tcby = (short)( my - _p_wctrl.mapY );

        if( tcbx >= 0 && tcbx < _p_wctrl.cntX &&
            tcby >= 0 && tcby < _p_wctrl.cntY  )
        {
            short	atr;
            // typ 0 accepts tiles with an attribute below atrWlk[1] and a height of exactly 1, and
            // defaults to pattern 7.
            if( _p_wctrl.typ == 0 ) {
                atr = (short)( app.map_data[mx][my] & 0xFFF );
                short	atrh = (short)( app.map_dat_height[mx][my] & 15 );
                
                if( atr < app.atrWlk[1] && atrh == 1 ) 
                {			//岩場床
                    ret = 7;
                    if( step != 0 ) 
                    {
                        // p_te is the cell at mx-1, p_tw the one at mx+1, p_ts the one at my-1 and
                        // p_tn the one at my+1; missing and empty neighbours count the same.
                        p_te = cobweb_tcb_get( app , _p_wctrl , (short)(mx-1) , my );
                        p_tw = cobweb_tcb_get( app , _p_wctrl , (short)(mx+1) , my );
                        p_ts = cobweb_tcb_get( app , _p_wctrl , mx , (short)(my-1) );
                        p_tn = cobweb_tcb_get( app , _p_wctrl , mx , (short)(my+1) );
                        // On the three-wide sheet used by cobweb_draw, a missing mx-1 side gives
                        // column 0 (3, 6, 9) and a missing mx+1 side column 2 (5, 8, 11); my-1
                        // missing gives row 0 (3, 4, 5), and my+1 missing gives row 2 (9, 10, 11)
                        // only for attribute 42.
                        if( p_te == null ||
                            p_te.ptn_mem == -1 ) 
                        {
                            ret = 6;
                            if( p_ts == null  ||
                                p_ts.ptn_mem == -1 )
                            {
                                ret = 3;
                            } 
                            else if( p_tn == null ||
                                p_tn.ptn_mem == -1 )
                            {
                                if( atr == 42 )
                                    ret = 9;
                            }
                        } 
                        else if( p_tw == null ||
                                 p_tw.ptn_mem == -1 )
                        {
                            ret = 8;
                            if( p_ts == null ||
                                p_ts.ptn_mem == -1 )
                            {
                                ret = 5;
                            } 
                            else if( p_tn == null ||
                                p_tn.ptn_mem == -1 )
                            {
                                if( atr == 42 )
                                    ret = 11;
                            }
                        }
                        else if( p_ts == null ||
                                p_ts.ptn_mem == -1 )
                        {
                            ret = 4;
                        }
                        else if( p_tn == null ||
                                p_tn.ptn_mem == -1 )
                        {
                            if( atr == 42 )
                                ret = 10;
                        }
                        
                        // Row-0 patterns 3 to 5 on attributes 43 to 45 shift to 0 to 2.
                        if( ret >= 3 && ret <= 5 && 
                            atr >= 43 && atr <= 45 )
                        {
                            ret = (short)( 0 + ( ret - 3 ) );
                        }
                    }
                } else if( atr >= app.atrWlk[8] && atr < app.atrWlk[9] ) 
                {
                    // A tile with an attribute in [atrWlk[8], atrWlk[9]) gets pattern 10 only when
                    // the cell at my-1 has a ptn_mem other than -1.
                    p_ts = cobweb_tcb_get( app , _p_wctrl , mx , (short)(my-1) );
                    if( p_ts != null && 
                        p_ts.ptn_mem != -1 ) 
                    {
                        ret = 10;
                    }
                } 
                else 
                {
                    ret = -1;
                }
                
            } 
            else if( _p_wctrl.typ == 1 || _p_wctrl.typ == 2 ) 
            {
                atr = (short)( app.map_data[mx][my] & 0xFFF );
                // typ 1 and 2 accept attributes from atrWlk[21] to atrWlk[3], both included, with
                // no height test; the neighbour rules are the same as for typ 0.
                if( atr >= (short)( app.atrWlk[21] ) &&	//平坦床
                    atr <= app.atrWlk[3] ) 
                {			
                    ret = 7;
                    if( step != 0 )
                    {
                        p_te = cobweb_tcb_get( app , _p_wctrl , (short)(mx-1) , my );
                        p_tw = cobweb_tcb_get( app , _p_wctrl , (short)(mx+1) , my );
                        p_ts = cobweb_tcb_get( app , _p_wctrl , mx , (short)(my-1) );
                        p_tn = cobweb_tcb_get( app , _p_wctrl , mx , (short)(my+1) );
                        if( p_te == null ||
                            p_te.ptn_mem == -1 ) 
                        {
                            ret = 6;
                            if( p_ts == null ||
                                p_ts.ptn_mem == -1 ) 
                            {
                                ret = 3;
                            }
                            else if( p_tn == null ||
                                p_tn.ptn_mem == -1 ) 
                            {
                                if( atr == 42 )
                                    ret = 9;
                            }
                        } 
                        else if( p_tw == null ||
                    p_tw.ptn_mem == -1 )
                        {
                            ret = 8;
                            if( p_ts == null ||
                                p_ts.ptn_mem == -1 )
                            {
                                ret = 5;
                            } 
                            else if( p_tn == null ||
                                p_tn.ptn_mem == -1 )
                            {
                                if( atr == 42 )
                                    ret = 11;
                            }
                        }
                        else if( p_ts == null ||
                                p_ts.ptn_mem == -1 ) 
                        {
                            ret = 4;
                        } else 
                            if( p_tn == null ||
                                p_tn.ptn_mem == -1 ) 
                            {
                                if( atr == 42 )
                                    ret = 10;
                            }
                        
                        if( ret >= 3 && ret <= 5 && 
                            atr >= 43 && atr <= 45 )
                        {
                            ret = (short)( 0 + ( ret - 3 ) );
                        }
                    }
                } 
                else if( atr >= app.atrWlk[8] && atr < app.atrWlk[9] ) 
                {
                    p_ts = cobweb_tcb_get( app , _p_wctrl , mx , (short)(my-1) );
                    if( p_ts != null && 
                        p_ts.ptn_mem != -1 ) 
                        {
                        ret = 10;
                        }
                } 
                else 
                {
                    ret = -1;
                }
            }
        }

        return ret;
    }

    /// <summary>
    /// Maps a map tile to the rectangle's cell array, row-major; null when the array is absent or
    /// the tile is outside.
    /// </summary>
    private COBWEB_TCB cobweb_tcb_get( GameLib app , COBWEB_CTRL _p_wctrl , short mx , short my )
    {

        COBWEB_TCB	ret = null;

        if( _p_wctrl.tcb != null ) {
            short tcbx = (short)( mx - _p_wctrl.mapX );
            short tcby = (short)( my - _p_wctrl.mapY );
            if( tcbx >= 0 && tcbx < _p_wctrl.cntX &&
                tcby >= 0 && tcby < _p_wctrl.cntY  )
            {
                // With mapX 10, mapY 4 and cntX 5, tile (12,6) is local (2,2), which is index 2*5
                // + 2 = 12.
                ret = _p_wctrl.tcb[ tcby * _p_wctrl.cntX + tcbx ];
            }
        }

        return ret;
    }


    private int gchr_ptn_ctrl_idx_get( GameLib app , int num )
    {
        int	i;
        int	flg;
        GCHR_PTN_CTRL[] p;
        
        int	p_p = 0;
        
        flg = -1;
        
        // Compares num with the first entry of gchr_ptn_ctrl_work and returns its index on a
        // match, otherwise -1.
        for( i = 0, p = gchr_ptn_ctrl_work ; i < 1 ; i++ ) {
            if( p[p_p].num == num )
                return i;
            p_p++;
        }
        
        return -1;
    }

    /// <summary>
    /// Moves control idx to frame ptn_idx of its table; a frame with negative cnt marks the table's
    /// end, sets num to -1 and returns -1.
    /// </summary>
    private int	gchr_ptn_ctrl_tbl_set( GameLib app , int idx , int ptn_idx )
    {
        GCHR_PTN_CTRL		p_pc;
        PTN_DRAW p_pd;
        int	ret;
        p_pc = gchr_ptn_ctrl_work[ idx ];
        p_pd = p_pc.tbl[ptn_idx];
        if( p_pd.cnt >= 0 )
        {
            p_pc.ptn_idx = (short)ptn_idx;
            p_pc.ptn_cnt = p_pd.cnt;
            ret = 0;
        }
        else
        {
            p_pc.num = -1;
            ret = -1;
        }
        return ret;
    }

    /// <summary>
    /// _p_cut holds six shorts per pattern, so pattern 2 uses elements 12 to 17 as the cut
    /// parameters.
    /// </summary>
    private void gchr_ptn_draw( GameLib app , int img , short[]	_p_cut , int ptn , int x , int y , int pri , int alpha , int zoom )
    {
        short[] param = new short[6];
        param[0] = _p_cut[ptn*6];
        param[1] = _p_cut[ptn*6+1];
        param[2] = _p_cut[ptn*6+2];
        param[3] = _p_cut[ptn*6+3];
        param[4] = _p_cut[ptn*6+4];
        param[5] = _p_cut[ptn*6+5];
    
        draw_chr_cut( app , img , x , y , 
            param[0] , param[1] ,  
            param[2] , param[3] , param[4] , param[5]  ,
            pri , alpha , zoom );
    }

    /// <summary>
    /// Draws up to two pattern layers of the current frame, skipping -1, then counts the frame down
    /// and advances to the next table entry when it runs out.
    /// </summary>
    private void	gchr_ptn_ctrl_draw( GameLib app , int idx , int x , int y , int pri , int alpha , int zoom )
    {
        GCHR_PTN_CTRL p_gpc;
        PTN_DRAW p_ptd;
        int	j;
        int	num;

        p_gpc = gchr_ptn_ctrl_work[ idx ];
        p_ptd = p_gpc.tbl[ p_gpc.ptn_idx ];
        
        for( j = 0 ; j < 2 ; j++ ) {
            num = p_ptd.ptn[j];
            if( num != -1 ) {
                gchr_ptn_draw( app , p_gpc.img , p_gpc.cut , num , 
                                x , y , pri , alpha , zoom );
            }
        }

        // The frame is drawn before the count drops, so a frame with cnt 3 appears on three calls,
        // and a frame with cnt 0 still appears once.
        p_gpc.ptn_cnt--;
        if( p_gpc.ptn_cnt <= 0 )
        {
            if( gchr_ptn_ctrl_tbl_set( app , idx , p_gpc.ptn_idx + 1 )
                == -1 )
            {
            }
        }
    }

    private void mini_map_png_set( GameLib app , int mapNum )
    {
        // The image map stays off unless scr_flg[37] is set and the table lists mapNum.
        app.mini_map_png_act = 0;

        if( app.scr_flg[37] != 0 ) 
        {
            // The table ends with -1 in column 0; column 1 indexes mini_map_png_size_tbl, and
            // columns 2 and 3 give the stored position.
            for( int j = 0 ; mini_map_png_data_tbl[j][0] != -1 ; j++ ) 
            {
                if( mini_map_png_data_tbl[j][0] == (short)mapNum ) 
                {
                    int	i = (int)(mini_map_png_data_tbl[j][1]);
                    app.mini_map_png_px = mini_map_png_data_tbl[j][2];
                    app.mini_map_png_py = mini_map_png_data_tbl[j][3];
                    // Width and height come from image 1, so that image must already be loaded
                    // before this runs.
                    app.mini_map_png_w = (short)( ( Iget_image_width( shared_data.all_img[1] ) ) << 0 );
                    app.mini_map_png_h = (short)( ( Iget_image_height( shared_data.all_img[1] ) ) << 0 );
                    app.mini_map_png_siz = mini_map_png_size_tbl[i];
                    app.mini_map_png_act = 1;
                    break;
                }
            }
        }
    }

    /// <summary>
    /// Turns the image map off and frees image 1, which mini_map_png_set and mini_map_png_draw use.
    /// </summary>
    private void mini_map_png_clr( GameLib app )
    {
        app.mini_map_png_act = 0;
        Iimage_free( 1 );
    }

    private void mini_map_png_draw( GameLib app )
    {
        int j , k;
        
        // Centres the image on the screen; a screen width of 960 with an image width of 600 puts
        // it at x 180.
        j = ( screen_width - app.mini_map_png_w ) / 2;
        k = ( screen_height - app.mini_map_png_h ) / 2;
    
        SprReq( 
            shared_data.all_img[1] , 
            j , k , 
            -1 , -1 , 
            -1 , -1 , 0 , 0 , 
            100 , 100 , 
            0 , 
            -1 , 
            0 );

        // The position marks and the frame are drawn at the image's origin, after the image, so
        // they appear over it.
        mini_map_pos_draw( app , j , k );
    
        mini_map_waku_draw( app , j , k , app.mini_map_png_w , app.mini_map_png_h );
    }

    private void game_map_show_init( GameLib app )
    {
        // The object position from scr_hensu[3708..3710] is set whether or not an image map is
        // found.
        mini_map_png_set( app , app.mapNum );
        mini_map_obj_pos_set( app , 
            app.scr_hensu[3708] , 
            app.scr_hensu[3709] , 
            app.scr_hensu[3710] );

        // With an image map, the tile zoom and size below are not needed.
        if( app.mini_map_png_act != 0 )
            return;
        
        int	mx , my;
        int	nx , ny;
        int	limmx , limmy;

        // Map extent in 60-pixel tiles, taken from the scroll bounds.
        mx = ( app.scr_max_x - app.scr_min_x ) / 60;
        my = ( app.scr_max_y - app.scr_min_y ) / 60;
        
        nx = 3;
        limmx = KEY_DIR_6;
        
        // If either extent exceeds KEY_DIR_6 tiles, the zoom divisor and the shown tile count both
        // double, so twice as many tiles fit in the same pixel size.
        if( mx > limmx || my > limmx ) 
        {
            nx *= 2;
            limmx *= 2;
        }

        app.mini_map_zoom = (short)nx;
        app.mini_map_put_w = app.mini_map_put_h = (short)limmx;
    }

    private void game_map_show( GameLib app )
    {
        //クリッピング設定(子供の方が設定変更しているっぽい)
        shared_data.sys_2d_ofs_x = 0;
        // Clears the 2D draw offset before drawing so the map is placed in plain screen
        // coordinates.
        shared_data.sys_2d_ofs_y = 0;

        if( app.mini_map_png_act != 0 ) 
        {
            mini_map_png_draw( app );
        }
        else 
        {
            int	x , y;
            int	putw , puth;
            int	zw , zh;
            
            putw = app.mini_map_put_w;
            puth = app.mini_map_put_h;

            // Pixel size is tiles*60/zoom: 20 tiles at zoom 3 give 400 pixels.
            zw = putw * 60 / app.mini_map_zoom;
            zh = puth * 60 / app.mini_map_zoom;

            // Centres the tile map on a 960×640 area; a width of 400 gives x = 280.
            x = ( 960-zw ) / 2;
            y = ( 640-zh ) / 2;

            mini_map_write( app , x , y , putw , puth );

            mini_map_waku_draw( app , x , y , zw , zh );
        }
    }
}
