/*
 * Collision and landing checks run on a grid of 60-pixel tiles, where a pixel coordinate divided
 * by 60 gives its tile index into map_data and map_dat_height. talk_chk_sub probes two to four
 * corners of a walker's box and records tile attributes or other characters in a small table, then
 * keeps the entry nearest the walker's centre. ply_jump_chk_sub and chr_throw_chk_sub step forward
 * from a character to predict a jump or throw, and use hedge_hit_chk, L_hit_chk and blk_hit_chk to
 * test partial-tile obstacles. Results come back as return codes and in shared GameLib fields:
 * chr_eve_pos, throw_chk_pos, ply_act_mov_pos, and oldMapX/oldMapY, which ply_status_init resets.
 */
using UnityEngine;

public partial class gameSystem
{
	private int[][]	chr_ver_chk_tbl						= {new int[] {-1, 1, 2, -1}, new int[] {1, -1, -1, 0}, new int[] {2, -1, -1, 3}, new int[] {-1, 0, 3, -1}};	// placeholder: [corner][corner] (0 top left, 1 top right, 2 bottom left, 3 bottom right): two corners of one edge snap to that edge's cell (0 right, 1 top, 2 left, 3 bottom), others not (-1)
	private int[][]	jmp_chk_hosei_tbl					= {};
	private int[][]	move_point_tbl						= {new int[] {1, 3}, new int[] {0, 1}, new int[] {0, 2}, new int[] {2, 3}, new int[] {0, 1, 3}, new int[] {1, 0, 2}, new int[] {0, 2, 3}, new int[] {1, 3, 2}};	// leading corners (0 top left, 1 top right, 2 bottom left, 3 bottom right) per direction (right, up, left, down, then diagonals as muki_pos_get2 moves them), the leading one in the middle
	private int	warp_chk_flg;

void gchr_hig_get(GameLib app, int num, short x, short y)
{
    int i;
    // Reads the height byte of the tile under (x, y), masked with KEY_DIR_1. Tile index is pixel /
    // 60, so x = 130 reads column 2.
    sbyte rom = (sbyte)(app.map_dat_height[x/60][y/60] & KEY_DIR_1);

    // All four corner heights get the same value. The jump and throw checks later read gchr_height
    // by a corner index from move_point_tbl, so every corner starts equal to this tile's height.
    for(i=0;i<4;i++){
        app.gchr_height[num][i] = rom;
    }
}

// キャラクタ話判定 //
int talk_chk(GameLib app,int num,short x,short y,sbyte vec,int mode)
{
    int ret;
    // The last two arguments are -1: chr_hit_chk_sub gets no excluded character, and the distance
    // limit is worked out from the box sizes of the walker and the target.
    ret = talk_chk_sub(app,num,x,y,vec,mode,-1,-1);
    // Mode 99 only queries. Other modes with a positive result, for characters 0 and 1, copy
    // chr_eve_pos (which talk_chk_sub writes only in mode 3) into that character's fall position.
    if(mode != 99)
    {
        if(ret > 0)
        {
            if(num < 2) {
                app.chr_eve_pos_fall_x[num] = app.chr_eve_pos_x; app.chr_eve_pos_fall_y[num] = app.chr_eve_pos_y;
            }
        }
    }
    return ret;
}

/// <summary>
/// Probes the corners of num's box at (x, y). Any map attribute or character found at a corner goes
/// into boxData, then the candidate whose centre is closest to num's centre is kept. Modes 3 and 99
/// look at map attributes and return a tile attribute or -1. Other modes look for characters and
/// return a character index or -1.
/// </summary>
int talk_chk_sub(GameLib app,int num,short x,short y,sbyte vec,int mode,int not_chk,int dist)
{
    int i;
    // One row per probed corner: [0] is the hit value (-1 for none), [1] and [2] are tile or pixel
    // coordinates, [3] is 0 for a map tile, 1 for a character, 2 for the character matching
    // worp_chr_idx.
    int[][] boxData = new int[4][];
    int getChrIdx, chkChrIdx;
    // Records, in order of detection, which corner point numbers hit the first attribute range.
    // The value 4 means empty, which the correction step after the loop relies on.
    sbyte[] move_hit_flg_r = new sbyte[4];
    int datX,datY,bufX,bufY,holdX,holdY,chrX,chrY,hitSuu;
    int check, saveHit = 0;
    int loopSuu, scrollWidth, weakPtY, weakPtX;
    int chk, hit, pointNo;
    int flg, tmp, mapX, mapY, hitFoot;
    int top,ret;
    int k,l,m,n,o,s,w,af,ai;
    int warp_over_flg;

    for(i = 0; i < 4; i++)
    {
        boxData[i] = new int[4];
    }

    chrX = chrY = 0;
    holdX = holdY = 0;
    hitFoot = hitSuu = 0;

    // 当たり判定サイズ get

    m = app.gchr_atr_size_x[num] - 1;
    // m and n are size minus one, so corner offsets land on the last pixel inside the box rather
    // than one past it.
    n = app.gchr_atr_size_y[num] - 1;

    int initvalue = 0;
    k = initvalue;
    flg = initvalue;
    top = initvalue;
    ret = initvalue;
    check = initvalue;
    // chk is the result of mov_flo_dis_chk when all four corners are probed. A positive value
    // stops recording of first-range tiles in the probe loop.
    chk = hit = -1;
    // Number of corners probed: 2 by default, raised to 3 or 4 below.
    loopSuu = 2;
    warp_over_flg = -1;

    // The button bit is stripped before any mode comparison and kept in saveHit, so it is only
    // passed on to gctrl_chr_idx_search.
    if((mode & SYS_KEY_BUTTON_ON) != 0)
    {
        mode &= ~SYS_KEY_BUTTON_ON;
        saveHit = SYS_KEY_BUTTON_ON;
    }

    // Mode 1 keeps the original position in chrX/chrY and probes at the position muki_pos_get2
    // gives for vec and num's speed.
    if(mode == 1)
    {
        chrX = x;
        chrY = y;

        x = muki_pos_get2(app,0,x,vec,app.gchr_spd[num]);
        y = muki_pos_get2(app,1,y,vec,app.gchr_spd[num]);
    }

    // The player with effect 1 still counting down is treated like the four-corner case below.
    if(num == 0 && app.ply_efe_num == 1 && app.ply_efe_cnt > 0) {
        k = 1;
    }


    // Four-corner probing uses move_point_tbl2 with the facing from gchr_muki reduced to 0..3. Bit
    // 15 of gchr_flg, which this method itself sets later for the player, also forces it.
    if(mode >= 3 || ((app.gchr_flg[num] & (1<<15)) != 0) || k != 0)
    {
        loopSuu = 4;
        vec = (sbyte)(app.gchr_muki[num] & 3);
        chk = mov_flo_dis_chk(app,num,0,0);
    }
    else if(vec >= 4 && mode != 0)
    {
        // Facing values of 4 or more in a nonzero mode probe a third corner.
        loopSuu = 3;
    }

    for(i = 0;i < loopSuu; i++)
    {
        datX = x;
        datY = y;
        // Reset per corner so that an unhit corner is skipped in the selection loop.
        boxData[i][0] = -1;
        move_hit_flg_r[i] = 4;
        // pointNo picks the corner: 0 is top-left (no offset), 1 is right, 2 is bottom, 3 is
        // bottom-right.
        pointNo = (loopSuu == 4) ? move_point_tbl2[vec & 3][i] : move_point_tbl[vec][i];

        switch(pointNo)
        {
        case 1:		// 右端
            datX += m;
            break;
        case 2:		// 下端
            datY += n;
            break;
        case 3:		// 右下端
            datX += m;
            datY += n;
            break;
        default:
            break;
        }

        // Example: datX = 179 gives mapX = 2 and datX = 180 gives mapX = 3.
        mapX = datX / 60;
        mapY = datY / 60;

        // 画面外はスルー
        if(mapX < 0 || mapX >= app.map_size_x || mapY < 0 || mapY >= app.map_size_y)
        {
            // Off-map corners are skipped. warp_over_flg is set here but not read later in this
            // method.
            warp_over_flg = 1;
            continue;
        }

        //マップ属性判定
        if(mode == 3 || mode == 99)
        {
            // Only hits inside the attribute band that starts at atrWlk[21] are handled. That band
            // has three sub-ranges bounded by atrWlk[3], [5] and [7]; when atrWlk[7] is 0, only
            // the first two apply.
            hit = map_hit_get(app,num,mapX,mapY,0);

            if(hit > 0){
                if(hit >= app.atrWlk[21] && hit <= app.atrWlk[7] || app.atrWlk[7] == 0 && hit >= app.atrWlk[21] && (hit <= app.atrWlk[3] || hit <= app.atrWlk[5]))
                {
                    if(mode != 99)
                    {
                        // 向き補正かけない用
                        bufX = app.gchr_x[num] + (m + 1) / 2;
                        // Centre of the walker. Outside mode 99 it is taken from the current gchr
                        // position, not the probed one, so the facing offset from mode 1 does not
                        // shift it.
                        bufY = app.gchr_y[num] + (n + 1) / 2;
                    }
                    else
                    {
                        bufX = x + (m + 1) / 2;
                        bufY = y + (n + 1) / 2;
                    }
                    // The reference point is moved down a further quarter of the height, toward
                    // the walker's feet.
                    bufY += (n + 1) / 4;
                    scrollWidth = mapY * 60 + 30;

                    // getChrIdx and chkChrIdx are the x-only and y-only results of sub_dis_get2
                    // between that point and the tile centre (mapX * 60 + 30, mapY * 60 + 30).
                    // Each is compared against a limit below.
                    getChrIdx = sub_dis_get2(app, bufX, 0, mapX * 60 + 30, 0);
                    chkChrIdx = sub_dis_get2(app, 0, bufY, 0, scrollWidth);

                    if(hit <= app.atrWlk[3])
                    {
                        // worp_on_flg is set as soon as any first-range tile is seen, before the
                        // distance test.
                        app.worp_on_flg = 1;

                        // A first-range hit on corner 1 after a grass run has started clears
                        // corner 0's entry.
                        if(i == 1 && top > 0){
                            boxData[0][0] = -1;
                        }

                        // When mov_flo_dis_chk returned a positive value, probing ends at the
                        // first first-range tile.
                        if(chk > 0)
                        {
                            break;
                        }

                        if(num < 2)
                        {
                            if(app.now_mov_flg > 0)
                            {
                                // For the player and partner while moving, the limit shrinks by
                                // one movement step. If cel_move_cnt were 4, the limit would be 30
                                // - 15 = 15 pixels instead of half a tile.
                                weakPtY = 30 - 60/cel_move_cnt;
                                weakPtX = 30 - 60/cel_move_cnt;
                            }
                            else
                            {
                                weakPtY = 30;
                                weakPtX = 30;
                            }
                        }
                        else
                        {
                            weakPtY = weakPtX = 30;
                        }

                        // Once one corner has counted (ret > 0), later corners count without the
                        // distance test.
                        if(getChrIdx <= weakPtY && chkChrIdx <= weakPtX || ret > 0)
                        {
                            move_hit_flg_r[flg] = (sbyte)pointNo;
                            flg++;
                            boxData[i][0] = hit;
                            boxData[i][1] = mapX;
                            boxData[i][2] = mapY;
                            boxData[i][3] = 0;					// ブロックではない
                            check = 1;
                            ret++;
                            // For the player, a hit on any corner after the first makes ret at
                            // least 2. ret is later compared with 2 and 4 to choose the position
                            // correction.
                            if(num == app.plyIdx && i > 0)
                            {
                                if(ret < 2)
                                {
                                    ret++;
                                }
                            }
                        }
                    }else if(hit <= app.atrWlk[5])
                    {
                        // 草
                        if(i == 0 && (loopSuu != 4))
                        {
                            if(vec >= 4)
                            {
                                // Facings of 4 or more are reduced to 0..3 so that they can index
                                // move_point_tbl2.
                                vec = (sbyte)(app.gchr_muki[num] & 3);
                            }
                            // The first grass hit with fewer than four corners restarts the loop
                            // over all four. Setting i to -1 makes the loop increment bring it
                            // back to 0.
                            loopSuu = 4;
                            i = -1;
                        }else if(i == 0 || top > 0)
                        {
                            // Grass is recorded only on corner 0 or while a run of consecutive
                            // grass corners is open. top counts that run.
                            boxData[i][0] = hit;
                            boxData[i][1] = mapX;
                            boxData[i][2] = mapY;
                            boxData[i][3] = 0;						// ブロックではない
                            check = 1;
                            top++;
                        }else
                        {
                            // A non-grass corner ends the run. check is cleared only when no
                            // first-range tile has been counted.
                            if(ret == 0)
                            {
                                check = 0;
                            }
                            top =0;
                        }
                    }else if(hit <= app.atrWlk[7])
                    {
                        // ワープ
                        if(mode == 3 && warp_chk_flg != 0)
                        {
                            // Warp tiles in mode 3 with warp_chk_flg set use a looser window of 24
                            // by 40. Otherwise both axes must be within 16. The first warp hit
                            // ends probing.
                            if(getChrIdx <= 24 && chkChrIdx <= 40)
                            {
                                boxData[i][0] = hit;
                                boxData[i][1] = mapX;
                                boxData[i][2] = mapY;
                                boxData[i][3] = 0;					// ブロックではない
                                check = 1;
                                hitFoot = 1;
                                break;
                            }
                        }
                        else
                        {
                            if(getChrIdx <= 16 && chkChrIdx <= 16)
                            {
                                boxData[i][0] = hit;
                                boxData[i][1] = mapX;
                                boxData[i][2] = mapY;
                                boxData[i][3] = 0;					// ブロックではない
                                check = 1;
                                hitFoot = 1;
                                break;
                            }
                        }
                    }
                }
            }
        }else if(mode != 99)
        {
            // worp_ret is reset before the character search; the search may set it together with
            // worp_chr_idx, which marks the hit as type 2.
            app.worp_ret = -1;
            // Mode 0, or a tile with bit 0x2000 set, uses gctrl_chr_idx_search. Other modes use
            // chr_hit_chk_sub with not_chk as the excluded index.
            if(mode == 0 || (app.map_data[mapX][mapY] & 0x2000) != 0)
            {
                // Bit 7 is passed together with the saved button bit and the mode.
                hit = gctrl_chr_idx_search(app,num,(short)datX,(short)datY,(1<<7) | saveHit | mode);	// 自分以外
                if(hit != -1)
                {
                    // Mode 0 accepts only character types 2, 9, 11 and KEY_DIR_SC_UP. Other modes
                    // accept every type except these.
                    if(mode != 0 && app.gchr_char_type[hit] != 2 && app.gchr_char_type[hit] != 9 &&
                        app.gchr_char_type[hit] != 11 && app.gchr_char_type[hit] != KEY_DIR_SC_UP ||
                        mode == 0 && (app.gchr_char_type[hit] == 2 || app.gchr_char_type[hit] == 9 ||
                        app.gchr_char_type[hit] == 11 || app.gchr_char_type[hit] == KEY_DIR_SC_UP))
                    {
                        // A character is recorded only if chk_scr_area accepts its current
                        // position.
                        if(chk_scr_area(app,hit,app.gchr_x[hit],app.gchr_y[hit],0,0)){
                            check = 1;
                            // For characters, [1] and [2] hold pixel coordinates, not tile
                            // coordinates.
                            boxData[i][3] = 1;
                            if(app.worp_ret != -1 && app.worp_chr_idx == hit){
                                boxData[i][3] = 2;
                            }
                            boxData[i][0] = hit;
                            boxData[i][1] = datX;
                            boxData[i][2] = datY;
                        }
                    }
                }
            }else if((hit = chr_hit_chk_sub(app, num, (short)datX, (short)datY, 0, 0, not_chk)) >= 0)
            {
                // Same recording as above, for characters found by chr_hit_chk_sub.
                check = 1;
                boxData[i][3] = 1;
                if(app.worp_ret != -1 && app.worp_chr_idx == hit)
                {
                    boxData[i][3] = 2;
                }
                boxData[i][0] = hit;
                boxData[i][1] = datX;
                boxData[i][2] = datY;
            }
        }
    }

    // No corner recorded anything, so nothing is in front.
    if(check <= 0){
        return -1;
    }

    // hitSuu is the distance to beat. With dist = -1 it is set from the first candidate's box
    // sizes.
    hitSuu = dist;

    hit = -1;
    chk = -1;
    // Centre of num's box at its current position, used as the origin for every candidate
    // distance.
    bufX = app.gchr_x[num] + app.gchr_atr_size_x[num] / 2;
    bufY = app.gchr_y[num] + app.gchr_atr_size_y[num] / 2;
    for(i = 0; i < loopSuu; i++)
    {
        tmp = boxData[i][0];
        if(tmp == -1){ continue; }	// ヒットなし

        // Map entries are 60 by 60 squares at tile origin. Character entries use the target's
        // object position and box size.
        if(mode == 99 || mode == 3 || boxData[i][3] == 0)
        {
            datX = boxData[i][1] * 60;
            datY = boxData[i][2] * 60;
            w = 60;
            af = 60;
        }
        else
        {
            datX = app.gchr_object_x[tmp];
            datY = app.gchr_object_y[tmp];
            w = app.gchr_atr_size_x[tmp];
            af = app.gchr_atr_size_y[tmp];
        }

        if(hitSuu == -1)
        {
            int tmp1, tmp2;
            tmp1 = app.gchr_atr_size_x[num] / 2 + w / 2;
            tmp2 = app.gchr_atr_size_y[num] / 2 + af / 2;
            // Example: a 40-wide walker and a 60-wide tile give tmp1 = 20 + 30 = 50, the centre
            // distance at which the two boxes just touch.
            hitSuu = sub_dis_get(app, 0, 0, tmp1, tmp2);
        }

        // Only a strictly smaller distance replaces the current best, so on a tie the earlier
        // corner wins.
        ai = sub_dis_get(app, bufX, bufY,
                datX + w / 2,
                datY + af / 2);

        if(ai >= 0 && ai < hitSuu)
        {
            hitSuu = ai;
            hit = tmp;
            chk = boxData[i][3];
            if(mode == 3)
            {
                // Mode 3 reports the origin of the chosen tile as the event position.
                app.chr_eve_pos_x = (short)datX;
                app.chr_eve_pos_y = (short)datY;
            }

            // ダミー保持
            holdX = datX;
            // The chosen origin is kept for the cobweb test below.
            holdY = datY;
        }
    }

    // Map modes return here with a tile attribute or -1. Only character modes go on to the type
    // checks.
    if(mode == 3 || mode == 99)
    {
        // A first-range result is rejected when cobweb_pos_chk finds something at the chosen tile.
        if(hit <= app.atrWlk[3])
        {
            // The position tested is the origin of the chosen tile.
            if(cobweb_pos_chk(app,holdX,holdY) != -1){
                return -1;
            }
            if(mode == 3)
            {
                // With ret of 4 or more, the event position snaps back to the walker's own
                // position.
                if(ret >= 4)
                {
                    app.chr_eve_pos_x = app.gchr_x[num];
                    app.chr_eve_pos_y = app.gchr_y[num];
                }else if(ret > 1 && move_hit_flg_r[0] < 4 && move_hit_flg_r[1] < 4)
                {
                    // When two corners hit the first range, chr_ver_chk_tbl maps the pair of
                    // corner numbers to an axis and a direction for snapping to a tile edge.
                    app.chr_eve_pos_x = app.gchr_x[num];
                    app.chr_eve_pos_y = app.gchr_y[num];

                    // Both values are below 4 here, so they index valid table rows.
                    pointNo = chr_ver_chk_tbl[move_hit_flg_r[0]][move_hit_flg_r[1]];

                    switch(pointNo)
                    {
                    case 0:	///X補正
                        // Example: gchr_x = 130 and m = 39 give (169) / 60 * 60 = 120, the left
                        // edge of the tile holding the walker's right edge.
                        app.chr_eve_pos_x = (short)((app.gchr_x[num] + m) / 60 * 60);
                        break;
                    case 1:	//Y補正
                        app.chr_eve_pos_y = (short)((app.gchr_y[num]) / 60 * 60);
                        break;
                    case 2:	//X補正マイナス
                        app.chr_eve_pos_x = (short)((app.gchr_x[num]) / 60 * 60);
                        break;
                    case 3: //Y補正マイナス
                        app.chr_eve_pos_y = (short)((app.gchr_y[num] + n) / 60 * 60);
                        break;
                    default:
                        break;
                    }
                }
            }
        }else if(hit <= app.atrWlk[5])
        {
            // Facing 0 or 2 needs all four corners in the grass run. Other facings need two.
            if(vec == 2 || vec == 0)
            {
                if(top < 4)
                {
                    hit = -1;
                }
            }
            else if(top < 2)
            {
                hit = -1;
            }
        }
        // In map modes this is a tile attribute, not a character index.
        return hit;
    }else if(hit != -1 && chk > 0)
    {	// 当たり判定
        // Character types 2, 9, 11 and KEY_DIR_SC_UP are handled here; the existing comment marks
        // them as people.
        if(app.gchr_char_type[hit] == 2 || app.gchr_char_type[hit] == 9 || app.gchr_char_type[hit] == 11 || app.gchr_char_type[hit] == KEY_DIR_SC_UP)
        {	// 人
            // Move type 5 sets bit 15 on the player. That bit forces four-corner probing on the
            // next call.
            if(app.gchr_move_type[hit] == 5)
            {
                if(num == app.plyIdx)
                {
                    app.gchr_flg[num] |= (1<<15);				// 今毒ガスの中だよフラグ
                }
            }else if(chk == 2)
            {
                //距離をチェック
                m = app.gchr_atr_size_x[hit] / 2;
                // Type-2 entries (matching worp_chr_idx) are kept only if num's centre lies within
                // the target's half-size on both axes. Example: a 40-wide target centred at 200
                // accepts bufX from 180 to 220.
                n = app.gchr_atr_size_y[hit] / 2;
                k = app.gchr_x[hit]  + m;
                l = app.gchr_y[hit]  + n;
                o = bufX - k;
                if(o < 0){ o *= -1; }
                s = bufY - l;
                if(s < 0){ s *= -1; }
                // A centre outside that range on either axis rejects the hit.
                if(o > m || s > n){
                    hit = -1;
                }
            }
        }else if(app.gchr_char_type[hit] != 1){
            // Other non-type-1 characters that are farther than their size plus half a movement
            // step on both axes are dropped when gchr_weight is a multiple of 10.
            if(hitSuu > app.gchr_atr_size_x[hit] + 60 / cel_move_cnt/2 && hitSuu > app.gchr_atr_size_y[hit] + 60 / cel_move_cnt/2)
            {
                if(app.gchr_weight[hit] % 10 == 0){
                    hit = -1;
                }
            }
        }
    }
    // Character index, or -1 when nothing counts as hit.
    return hit;
}

// マップ属性地形チェック //
int map_floor_chk(GameLib app,int num,int x,int y,int vec,int flg)
{
    // Tests the four corners of num's box at (x, y) against the map attribute ranges. flg 1 asks
    // whether all four corners are grass; flg 2 asks whether any corner is a warp tile. Returns 1
    // for yes and 0 otherwise.
    int i;
    int datX,datY;
    int counter = 0;
    int moveR,moveY,mapHit;

    // Size minus one puts the offsets on the last pixel inside the box.
    moveR = app.gchr_atr_size_x[num] - 1;
    moveY = app.gchr_atr_size_y[num] - 1;

    for(i = 0; i < 4; i++)
    {
        datX = x;
        datY = y;

        // move_point_tbl2 takes only the low two bits of vec, so every call probes four corners.
        switch(move_point_tbl2[vec & 3][i])
        {
        case 1:		// 右端
            datX += moveR;
            break;
        case 2:		// 下端
            datY += moveY;
            break;
        case 3:		// 右下端
            datX += moveR;
            datY += moveY;
            break;
        default:
            break;
        }
        // Only the low 12 bits of a map cell hold the attribute compared here.
        mapHit = app.map_data[datX/60][datY/60] & 0xfff;

        // The same attribute band as in talk_chk_sub: from atrWlk[21] to atrWlk[7], or to
        // atrWlk[5] when atrWlk[7] is 0.
        if((mapHit >= app.atrWlk[21] && mapHit <= app.atrWlk[7]) ||
            ((app.atrWlk[7] == 0) && mapHit >= app.atrWlk[21] && mapHit <= app.atrWlk[5]))
        {
            // First-range tiles count neither as grass nor as warp.
            if(mapHit <= app.atrWlk[3])
            {
                continue;	// 地形は草扱いでスルー
            }
            else if(mapHit <= app.atrWlk[5])
            {
                // counter reaches 4 only when every corner is grass, because the loop has four
                // passes.
                counter++;
                if((flg == 1) && (counter >= 4))
                {
                    return 1;
                }
            }
            else if(app.atrWlk[7] != -1 && (mapHit <= app.atrWlk[7]) && (flg == 2))
            {
                // flg 2 returns on the first warp corner. The test is skipped when atrWlk[7] is
                // -1.
                return 1;
            }
        }
    }
    // flg 0 always ends here with 0.
    return 0;
}

// 横スクロールヒットチェック //
// toti	- ヒットデータ
// point	- 判定用向きデータ 横0 縦1
// souX	- 左端
// souY	- 上端
// disX	- 右端
// disY	- 下端
// mapX	- 判定したいマップX座標格納
// mapY	- 判定したいマップY座標格納
int hedge_hit_chk(GameLib app,int toti,int point,int souX,int souY,int disX,int disY,int mapX,int mapY)
{
    // Returns -1 when the probed box misses the hedge strip of tile (mapX, mapY), and toti when it
    // touches it. chr_throw_chk_sub treats -1 as passable.
    int tmp;

    // The two corner points may come in either order, so they are sorted into left/right and
    // top/bottom first.
    if(souX > disX)
    {
        tmp = disX;
        disX = souX;
        souX = tmp;
    }

    if(souY > disY)
    {
        tmp = disY;
        disY = souY;
        souY = tmp;
    }

    // From here on mapX and mapY are pixel origins of the tile.
    mapX *= 60;	// 判定用に常時かける
    mapY *= 60;	// 判定用に常時かける

    // Each hedge kind is tested only when its atrWlkCnt entry is positive. The first kind is a
    // strip one movement step high along the tile's top edge.
    if(toti <= app.atrWlk[8] && app.atrWlkCnt[8] > 0)
    {
        // Example: mapY = 120 with cel_move_cnt 4 gives the strip 120..135. A box spanning
        // 140..179 misses it.
        if(souY > mapY + 60 / cel_move_cnt ||disY < mapY)
        {
            // A miss still counts as a hit when the probe is a bottom corner (point bit 2) less
            // than a tile below the strip.
            if((point & 2) == 0 || (souY - (mapY + 60 / cel_move_cnt)) > 60)
            {
                return -1;
            }//下向き
        }
    }else if(toti <= app.atrWlk[9] && app.atrWlkCnt[9] > 0)
    {
        // The second kind is a strip two steps high along the bottom edge. With cel_move_cnt 4 and
        // mapY = 120, that is 150..180.
        if(souY > mapY + 60 || disY < mapY + (60 - 60 / cel_move_cnt * 2))
        {
            // A miss still counts as a hit when the probe is a top corner less than a tile above
            // the strip.
            if((point & 2) == 2 || ((mapY + (60 - 60 / cel_move_cnt * 2)) - souY ) > 60)
            {
                return -1;
            }//上
        }
    }else if(toti <= app.atrWlk[10] && app.atrWlkCnt[10] > 0)
    {
        // The third kind is a strip along the left edge. Bit 1 of point marks a right-edge probe,
        // which still counts within one tile.
        if(souX > mapX + 60 / cel_move_cnt ||disX < mapX)
        {
            if((point & 1) == 0 || (souX - (mapX + 60 / cel_move_cnt)) > 60)
            {
                return -1;
            }//右向き
        }
    }else if(toti <= app.atrWlk[11] && app.atrWlkCnt[11] > 0)
    {
        // The fourth kind is a strip along the right edge. Left-edge probes within one tile of it
        // still count.
        if(souX > mapX + 60 || disX < mapX + (60 - 60 / cel_move_cnt * 2))
        {
            if((point & 1) == 1 || ((mapX + (60 - 60/cel_move_cnt * 2)) - souX ) > 60)
            {
                return -1;
            }//左
        }
    }

    // A non-hedge toti, or a hedge kind whose count is zero, comes back unchanged.
    return toti;	// 当たらないよ
}

// L時ヒットチェック //
// toti	- ヒットデータ
// point	- 判定用向きデータ 横0 縦1
// souX	- 左端
// souY	- 上端
// disX	- 右端
// disY	- 下端
// mapX	- 判定したいマップX座標格納
// mapY	- 判定したいマップY座標格納
int L_hit_chk(GameLib app,int toti,int point,int souX,int souY,int disX,int disY,int mapX,int mapY)
{
    // Ledges are made of one horizontal strip and one vertical strip. -1 is returned only when the
    // box misses both; any other case returns toti.
    int tmp;

    if(souX > disX){
        tmp = disX;
        disX = souX;
        souX = tmp;
    }

    if(souY > disY){
        tmp = disY;
        disY = souY;
        souY = tmp;
    }

    mapX *= 60;
    mapY *= 60;

    // Top-strip ledges: atrWlk[12] and below pair the top strip with a left strip, and up to
    // atrWlk[13] they pair it with a right strip. The same bottom-corner tolerance as in
    // hedge_hit_chk applies.
    if(toti <= app.atrWlk[13] && app.atrWlkCnt[13] > 0)
    {
        // Example: mapY = 60 and cel_move_cnt 4 give a top strip of 60..75.
        if(souY > mapY + 60 / cel_move_cnt ||disY < mapY)
        {
            if((point & 2) == 0 || (souY - (mapY + 60 / cel_move_cnt)) > 60)
            {
                // Only after the vertical test misses is the horizontal strip tested.
                if(toti <= app.atrWlk[12])
                {
                    // Left strip from mapX to mapX + 60 / cel_move_cnt, with the right-probe
                    // tolerance.
                    if(souX > mapX + 60 / cel_move_cnt ||disX < mapX)
                    {
                        if((point & 1) == 0 || (souX - (mapX + 60 / cel_move_cnt)) > 60)
                        {
                            return -1;
                        }
                    }
                }else
                {
                    // Right strip from mapX + 60 - 2 * 60 / cel_move_cnt to mapX + 60, with the
                    // left-probe tolerance.
                    if(souX > mapX + 60 || disX < mapX + (60 - 60 / cel_move_cnt * 2))
                    {
                        if((point & 1) == 1 || (mapX + (60 - 60 / cel_move_cnt * 2) - souX ) > 60)
                        {
                            return -1;
                        }
                    }
                }
                //下向き横チェック
            }
        }
    }else if(toti <= app.atrWlk[15] && app.atrWlkCnt[15] > 0)
    {
        // Bottom-strip ledges: up to atrWlk[14] pair the bottom strip with a left strip, and up to
        // atrWlk[15] with a right strip.
        if(souY > mapY + 60 || disY < mapY + (60 - 60 / cel_move_cnt * 2))
        {
            if((point & 2) == 2 || ((mapY + (60 - 60 / cel_move_cnt * 2)) - souY ) > 60)
            {
                // Horizontal strips are tested exactly as in the top-strip branch.
                if(toti <= app.atrWlk[14])
                {
                    if(souX > mapX + 60 / cel_move_cnt ||disX < mapX)
                    {
                        if((point & 1) == 0 || (souX - (mapX + 60 / cel_move_cnt)) > 60)
                        {
                            return -1;
                        }
                    }
                }else
                {
                    if(souX > mapX + 60 || disX < mapX + (60 - 60 / cel_move_cnt * 2))
                    {
                        if((point & 1) == 1 || (mapX + (60 - 60 / cel_move_cnt * 2) - souX ) > 60)
                        {
                            return -1;
                        }
                    }
                }
                //上向き横チェック
            }
        }
    }

    // A missed ledge returns -1 above. Every other case reaches here with toti.
    return toti;	// 当たらないよ
}

// 四ブロック用ヒットチェック //
// toti	- ヒットデータ
// point	- 判定用向きデータ 横0 縦1
// x	- 判定srcX
// y	- 判定ｓｒｃｙ
// sizX	- 判定srcサイズX
// sizY	- 判定ｓｒｃサイズY
// mapX	- 判定したいマップX座標格納
// mapY	- 判定したいマップY座標格納
int blk_hit_chk(GameLib app,int toti,int point,int x,int y,int sizX,int sizY,int mapX,int mapY)
{
    // Checks whether the box from (x, y) of size sizX by sizY overlaps the small square in one
    // corner of tile (mapX, mapY). Returns -1 on no overlap, otherwise toti.
    mapX *= 60;	// 判定用に常時かける
    mapY *= 60;	// 判定用に常時かける

    // atrWlk[16] selects the top-left square. With cel_move_cnt 4, that is tile origin to origin +
    // 15 on both axes.
    if(toti <= app.atrWlk[16] && app.atrWlkCnt[16] > 0){
        // Touching edges count as overlap, because the tests use strict comparisons.
        if(x > mapX + 60/cel_move_cnt || (x + sizX) < mapX || y > mapY + 60/cel_move_cnt || (y + sizY) < mapY)
        {
            return -1;
        }
    }else if(toti <= app.atrWlk[17] && app.atrWlkCnt[17] > 0)
    {
        // atrWlk[17] selects the top-right square: two steps wide at the right edge, one step high
        // at the top.
        if(x > mapX + 60 || (x + sizX) < mapX + (60 - 60 / cel_move_cnt * 2) || y > mapY + 60 / cel_move_cnt || (y + sizY) < mapY)
        {
            return -1;
        }
    }else if(toti <= app.atrWlk[18] && app.atrWlkCnt[18] > 0)
    {
        // atrWlk[18] selects the bottom-left square: one step wide at the left, two steps high at
        // the bottom.
        if(x > mapX + 60 / cel_move_cnt || (x + sizX) < mapX || y > mapY + 60 || (y + sizY) < mapY + (60 - 60 / cel_move_cnt * 2))
        {
            return -1;
        }
    }else if(toti <= app.atrWlk[19] && app.atrWlkCnt[19] > 0)
    {
        // atrWlk[19] selects the bottom-right square: two steps on both axes.
        if(x > mapX + 60 || (x + sizX) < mapX + (60 - 60 / cel_move_cnt * 2) || y > mapY + 60 || (y + sizY) < mapY + (60 - 60 / cel_move_cnt * 2))
        {
            return -1;
        }
    }

    // Other attributes, or corner kinds whose count is zero, pass through as toti.
    return toti;	// 当たらないよ
}

///////// 以下ジャンプ予測モードを統合したもの //////////

int ply_jump_chk(GameLib app,int x,int y,
    sbyte vec)
{
    // Mode 0 writes the landing point into ply_act_mov_pos when the jump succeeds.
    return ply_jump_chk_sub(app,x,y,vec,0);

}

/// <summary>
/// Predicts a jump by the player from (x, y) facing vec, using the two leading corners from
/// move_point_tbl. Results: 1 means a jump over windows to lower ground, 2 means both corners step
/// down to equal lower ground, -1 means no jump, -2 means blocked or falling terrain, -3 means
/// another character is in the way.
/// </summary>
public int ply_jump_chk_sub(GameLib app,int x,int y,
    sbyte vec,int mode)
{
    int i;
    int getX,getY;
    int src,datX,datY,mapX,mapY,mapHeight;
    int[] pointHeight = new int[2];
    int step;
    int moveR,moveY,putX,putY;
    int res=-1,over1;
    int tostep;

    // Character 0 with an effect number of 0 or more never jumps.
    if(app.plyIdx == 0 && app.ply_efe_num >= 0){
        return -1;	// 主人公は飛ばないよおおおおおお
    }

    // 当たり判判定サイズ
    moveR = app.gchr_atr_size_x[app.plyIdx] - 1;
    moveY = app.gchr_atr_size_y[app.plyIdx] - 1;

    int initvalue = 0;
    putX = initvalue;
    putY = initvalue;
    tostep = initvalue;
    over1 = initvalue;
    mapX = initvalue;
    mapY = initvalue;

    // over1 is shared by both corners. Its ones digit counts corners that cleared windows, and its
    // tens digit counts corners standing on lower ground.
    for(i = 0; i < 2; i++)
    {
        datX = x;
        datY = y;
        // tostep returns to 1 for each corner, so only the corner that completes the window jump
        // sets the final distance.
        step = tostep = 1;
        switch(move_point_tbl[vec][i])
        {
        case 1:		// 右端
            datX += moveR;
            break;
        case 2:		// 下端
            datY += moveY;
            break;
        case 3:		// 右下端
            datX += moveR;
            datY += moveY;
            break;
        default:
            break;
        }
        mapX = datX / 60;
        mapY = datY / 60;
        putX = datX;
        putY = datY;

        // Leaving the map stops the check with res unchanged.
        if(datX < 0 || datY < 0 || map_over_chk(app,app.plyIdx,mapX,mapY))
        {
            break;
        }

        // The low 12 bits of the cell are the attribute.
        src = app.map_data[mapX][mapY] & 0xfff;

        // 落ちる地形チェック
        if(app.atrWlk[20] == 599 || src > app.atrWlk[20] || ((vec & 1) == 0 && (src >= app.atrWlk[1]) ))
        {
            // -2 when atrWlk[20] is 599, when the attribute is above atrWlk[20], or when an even
            // facing meets a window-range tile (atrWlk[1] or more).
            res = -2;
            break;
        }

        // Tile heights use the low four bits. They are compared with the player's stored height
        // for this corner.
        mapHeight = app.map_dat_height[mapX][mapY] & 0x0f;
        pointHeight[i] = app.gchr_height[app.plyIdx][move_point_tbl[vec][i]];

        if(pointHeight[i] != mapHeight)
        {
            // A negative difference means the tile is higher than the corner.
            mapHeight = pointHeight[i] - mapHeight;

            if(mapHeight < 0)
            {
                // Going up is possible only facing an odd direction into a window-range tile.
                // Anything else ends with -1.
                if((vec & 1) == 1 && (src >= app.atrWlk[1] && src <= app.atrWlk[20]))
                {
                    // Scans forward one tile (60 pixels) at a time from the object position. It
                    // passes window tiles at distances 1 and 2 and stops on the first non-window
                    // tile.
                    while(true)
                    {
                        res = 0;

                        getX = app.gchr_object_x[app.plyIdx];
                        getY = app.gchr_object_y[app.plyIdx];
                        // The second corner is offset by jmp_chk_hosei_tbl for this facing.
                        if(i > 0)
                        {
                            getX += jmp_chk_hosei_tbl[vec][0];
                            getY += jmp_chk_hosei_tbl[vec][1];
                        }

                        // muki_pos_get gives the coordinate 60 * step pixels along vec.
                        putX = muki_pos_get(app,0,(short)getX,vec,60 * step);
                        putY = muki_pos_get(app,1,(short)getY,vec,60 * step);
                        mapX = putX / 60;
                        mapY = putY / 60;

                        if(putX < 0 || putY < 0 || map_over_chk(app,app.plyIdx,mapX,mapY)) // マップ範囲外はダメ
                        {
                            res = -2;
                            break;
                        }

                        src = app.map_data[mapX][mapY] & 0xfff;	// ブロック属性上書き
                        // Every attribute from atrWlk[1] upward ends the scan unless it is a
                        // window. A third window in a row also ends it with -2.
                        if(src >= app.atrWlk[1])
                        {
                            if(src <= app.atrWlk[20])
                            {
                                step++;	// 落ちる属性なら進めていく
                                if(step <= 2)
                                {
                                    continue;
                                }
                            }
                            res = -2;
                            break;	// 落ちる属性じゃないのでダメじゃよ
                        }

                        // Landing needs ground lower than the corner's height. Example: corner
                        // height 3 and tile height 1 give 2 > 0, so the corner counts as cleared.
                        if((pointHeight[i] - (app.map_dat_height[mapX][mapY] & 0x0f)) > 0)
                        {
                            over1++;
                            break;
                        }
                        // Ground that is not lower gives -1, and the outer loop stops.
                        res = -1;
                        break;
                    }

                    // Any failed scan ends the whole check.
                    if(res < 0){
                        break;
                    }
                    // putX and putY are moved to the last window tile, step - 1 tiles from this
                    // corner. The character scan below starts there.
                    putX = muki_pos_get(app,0,(short)datX,vec,60 * (step - 1));
                    putY = muki_pos_get(app,1,(short)datY,vec,60 * (step - 1));
                    // Both corners have cleared windows only when the ones digit reaches 2.
                    if(over1 % 10 == 2)
                    {
                        tostep = step;
                        res = 1;
                    }
                }else
                {
                    res = -1;
                    break;	// 高低差あり窓属性じゃないので駄目
                }
            }else
            {
                // The second corner on lower ground with the first also lower gives result 2.
                // over1 += 10 counts this corner.
                if(over1 / 10 == 1){ res = 2; }	// 高い場所なら高い判定を保持
                over1 += 10;	// 行き来確認用に保持
            }
        }

        // この地点がジャンプ予定先
        for(step=0; step < 60/(60/cel_move_cnt); step++)
        {

            // Checks every movement step across one tile from putX/putY for other characters. If
            // cel_move_cnt were 4, that means offsets 0, 15, 30 and 45.
            datX = muki_pos_get(app,0,(short)putX,vec,60/cel_move_cnt * step);
            datY = muki_pos_get(app,1,(short)putY,vec,60/cel_move_cnt * step);

            // Any character index of 0 or more means the spot is taken.
            if(chr_hit_chk(app,app.plyIdx,(short)datX,(short)datY,0) >= 0)
            {
                res = -3;	// ジャンプ予定地点に他キャラが居る
                break;
            }
        }
        if(res == -3){ break; }

    }

    // A drop of both corners counts only when both corners have the same stored height.
    if(res == 2 && pointHeight[0] != pointHeight[1])
    {
        res = -1;
    }

    // Only mode 0 writes the target. Slot (plyIdx + 1) * 2 is used, so player 0 writes indices 2
    // and 3.
    if(res > 0 && mode == 0)
    {
        // The target is tostep tiles ahead of the object position. Result 2 moves one tile.
        app.ply_act_mov_pos[(app.plyIdx+1) * 2] = muki_pos_get(app,0,app.gchr_object_x[app.plyIdx],vec,60*tostep);
        app.ply_act_mov_pos[(app.plyIdx+1) * 2+1] = muki_pos_get(app,1,app.gchr_object_y[app.plyIdx],vec,60*tostep);
    }

    // A result of 0 can come back when one corner finishes its window scan but the other does not.
    return res;
}


/// <summary>
/// Runs the throw prediction with the player as the thrower. When it succeeds, the landing point is
/// copied into ply_act_mov_pos: slot (num + 1) * 2 for characters 0 and 1, so num 1 uses indices 4
/// and 5, and slot 0 for everyone else.
/// </summary>
int chr_throw_chk(GameLib app,int num,
    int masu,int ofsy)
{

    int ret = chr_throw_chk_sub(app,num,masu,ofsy,app.plyIdx);

    if(ret == 1)
    {
        if(num < 2)
        {
            app.ply_act_mov_pos[(num+1)*2] = app.throw_chk_pos[0];
            app.ply_act_mov_pos[(num+1)*2+1] = app.throw_chk_pos[1];
        }else
        {
            app.ply_act_mov_pos[0] = app.throw_chk_pos[0];
            app.ply_act_mov_pos[1] = app.throw_chk_pos[1];
        }
    }

    return ret;
}

/// <summary>
/// Steps character num forward from the thrower oya's position, in oya's facing, for up to masu
/// tiles, checking terrain, heights and other characters at two leading corners. It returns 1 with
/// the landing point in throw_chk_pos, or a negative code: -1 off map, -4 stopped at a one-level
/// rise, -5 too short or no movement. A single failing corner can also return its hit_map value,
/// -1.
/// </summary>
int chr_throw_chk_sub(GameLib app,int num,
    int masu,int ofsy,int oya)
{

    int jmpx,jmpy,hit;
    int i;
    int datX,datY,fromX,fromY,tosrc;
    int setFlg,sotiCheck;// 当られチェック用
    int jumpRes;
    int step,moving_bub;
    int moveR,moveY,mapX,mapY,oldstep;
    int[] pointHeight = new int[2];
    int[] hit_set = new int[2];
    int[] md_data = new int[2];
    int[] hit_map = new int[2];
    int j,muki,chipsize;
    int ch_x_num,bozax,setx;
    int ch_y_num,bozay,sety;

    jmpx = jmpy = 0;
    jumpRes = 0;
    int initvalue = 0;
    j = initvalue;
    moving_bub = initvalue;
    oldstep = initvalue;
    sotiCheck = initvalue;
    tosrc = initvalue;

    // The facing and the start position come from oya. The box size comes from num.
    muki    = app.gchr_muki[oya];
    moveR   = app.gchr_atr_size_x[num]   - 1;	// 横サイズ - 1
    moveY   = app.gchr_atr_size_y[num]  - 1;	// 縦サイズ - 1

    ch_x_num    = app.gchr_object_x[oya];
    ch_y_num    = app.gchr_object_y[oya];

    // The start is rounded to the nearest multiple of chipsize (30, half a tile) before stepping.
    chipsize = 30;

    if(num == app.ply_sub_num){
        chipsize = 30;
    }

    // bozax is the distance down to the lower multiple and bozay the distance up to the next one.
    // Example: x = 44 gives 14 and 16, so it rounds down to 30. x = 50 gives 20 and 10, so it
    // rounds up to 60.
    bozax    = ch_x_num - ch_x_num / chipsize * chipsize;
    if(bozax < 0){ bozax *= -1; }
    bozay = (ch_x_num / chipsize + 1) * chipsize - ch_x_num;
    if(bozay < 0){ bozay *= -1; }
    if(bozax < bozay){
        if(bozax < chipsize){
            ch_x_num = ch_x_num / chipsize * chipsize;
        }
    }else if(bozay < chipsize){
        ch_x_num = (ch_x_num + chipsize - 1) / chipsize * chipsize;
    }
    // setx and sety hold the last accepted position. Positions are reset to them when a step is
    // refused.
    setx = ch_x_num;

    // The y offset is added before rounding, so the rounded start includes it.
    ch_y_num += ofsy;    // 階段ジャンプ補正用

    sety    = ch_y_num - ch_y_num / chipsize * chipsize;
    if(sety < 0){sety *= -1;}
    bozay   = (ch_y_num / chipsize + 1) * chipsize - ch_y_num;
    if(bozay < 0){ bozay *= -1; }

    if(sety < bozay){
        if(sety < chipsize){
            ch_y_num = ch_y_num / chipsize * chipsize;
        }
    }else if(bozay < chipsize){
        ch_y_num = (ch_y_num + chipsize - 1) / chipsize * chipsize;
    }

    sety = ch_y_num;

    // A zero-tile throw of characters 0 and 1, or of the character in bomb_chr_idx, lands straight
    // on oya's current position.
    if(masu == 0)
    {
        if(num < 2 || (app.bomb_chr_idx != -1 && num == app.bomb_chr_idx))
        {
            app.throw_chk_pos[0] = app.gchr_x[oya];
            app.throw_chk_pos[1] = app.gchr_y[oya];
            return 1;
        }
    }

    // hit is the loop limit. It starts at six iterations per tile plus two, so masu = 2 gives 14.
    // Any block sets it to the current i, which ends the loop after this pass.
    hit = masu * 6 + 2;

    for(i = 0; i < hit; i++)
    {
        // ジャンプ予測 + 移動制御
        step = 60 / cel_move_cnt * (i + oldstep);

        // The distance is capped at masu tiles, so extra iterations repeat the final point.
        if(step >= (masu * 60))
        {
            step = masu * 60;			// 保険
        }

        jmpx = muki_pos_get(app,0,(short)ch_x_num,(sbyte)muki,step);
        jmpy = muki_pos_get(app,1,(short)ch_y_num,(sbyte)muki,step);
        // Flags for each corner: 0 is clear, negative is blocked, 99 means clear over a window,
        // 888 means a one-level rise, 999 means lower ground.
        hit_map[0] = hit_map[1] = 0;
        sotiCheck = 0;

        // 地形判定チーーーーーーーーーーーーーーーー
        for(j = 0; j < 2; j++)
        {
            datX = jmpx;
            datY = jmpy;
            // fromX/fromY is the same corner at the last accepted position. The strip tests use it
            // as the other end of the swept box.
            fromX = setx;
            fromY = sety;

            switch(move_point_tbl[muki][j])
            {
            case 1:		// 右端
                datX += moveR;
                fromX += moveR;
                break;
            case 2:		// 下端
                datY += moveY;
                fromY += moveY;
                break;
            case 3:		// 右下端
                datX += moveR;
                datY += moveY;
                fromX += moveR;
                fromY += moveY;
                break;
            default:
                break;
            }

            mapX = datX / 60;
            mapY = datY / 60;

            // Off the map on the first pass (oldstep 0) breaks the corner loop early. The method
            // then returns that corner's -1.
            if(datX < 0 || datY < 0 || map_over_chk(app,num,mapX,mapY)) // 範囲外なら
            {
                if(oldstep == 0)
                {
                    hit_map[j] = jumpRes = -1;
                    break;
                }

                // After window steps have pushed the path forward, leaving the map only blocks at
                // this step.
                hit = i;
                sotiCheck = -1;	// 上向き不良でダメじゃよ
                continue;
            }

            // The low 12 bits of the cell are the attribute.
            md_data[j] = app.map_data[mapX][mapY] & 0xfff;

            // Attributes above atrWlk[20] block (-2) unless they are partial obstacles above
            // atrWlk[22] that the swept box misses.
            if(md_data[j] > app.atrWlk[20])	// 落ちる地形
            {
                hit_map[j] = -2;
                if(md_data[j] > app.atrWlk[22])
                {
                    // Up to atrWlk[11] are hedges, up to atrWlk[15] are ledges, and up to
                    // atrWlk[19] are corner squares. A -1 from these checks makes the corner
                    // clear.
                    if(md_data[j] <= app.atrWlk[11])
                    {
                        if(hedge_hit_chk(app,md_data[j],move_point_tbl[muki][j],fromX,fromY,datX,datY,mapX,mapY) < 0)	// ここで判定して
                        {
                            hit_map[j] = 0;
                        }
                    }else if(md_data[j] <= app.atrWlk[15])
                    {
                        if(L_hit_chk(app,md_data[j],move_point_tbl[muki][j],fromX,fromY,datX,datY,mapX,mapY) < 0)	// ここで判定して
                        {
                            hit_map[j] = 0;
                        }
                    }else if(md_data[j] <= app.atrWlk[19])
                    {
                        // The corner-square test uses the current jump position with the size
                        // minus one.
                        if(blk_hit_chk(app,md_data[j],move_point_tbl[muki][j],jmpx,jmpy,moveR,moveY,mapX,mapY) < 0)
                        {
                            hit_map[j] = 0;
                        }
                    }
                }
                // A blocked corner records this step as the loop limit.
                if(hit_map[j] < 0)
                {
                    hit = i;
                    sotiCheck = -1;	// 上向き不良でダメじゃよ
                }
            }

            // On steps after the first, another character at the corner blocks. When num is 2 or
            // more, the thrower, ply_sub_num and type-1 characters are ignored.
            if(num >= 2)
            {
                if(i > 0)
                {
                    if((setFlg = chr_hit_chk_throw(app, num, (short)datX, (short)datY, 1)) >= 0)
                    {
                        // ジャンプ予定地点に他キャラが居る
                        if(setFlg != oya && setFlg != app.ply_sub_num && app.gchr_char_type[setFlg] != 1)
                        {
                            hit = i;
                            sotiCheck = -2;
                        }
                    }
                }
            }else
            {
                if(i > 0 && chr_hit_chk_throw(app, num, (short)datX, (short)datY, 1) >= 0)
                {
                    hit = i;
                    sotiCheck = -2;
                }
            }

            // ここで落ちる判定

            pointHeight[j] = app.map_dat_height[mapX][mapY] & 0x0f;
            // Height handling applies only where the tile height differs from oya's stored height
            // for this corner. It is skipped entirely once tosrc has become 888.
            if(pointHeight[j] != app.gchr_height[oya][move_point_tbl[muki][j]])
            {
                if(tosrc != 888)
                {
                    if(hit_map[j] >= 0)
                    {
                        if(sotiCheck >= 0)
                        {
                            // Positive tosrc means the tile is higher than oya's corner.
                            tosrc = pointHeight[j] - app.gchr_height[oya][move_point_tbl[muki][j]];
                            if(tosrc > 0)
                            {
                                // A higher window tile can be cleared facing an odd direction with
                                // at least six iterations left before the limit; otherwise it
                                // blocks with -3.
                                if(md_data[j] >= app.atrWlk[1] && md_data[j] <= app.atrWlk[20])	// 地形が窓の場合
                                {
                                    if(hit - i >= 6 && (muki & 1) == 1)
                                    {
                                        hit_map[j] = 99;	// 飛び越えOK
                                    }else
                                    {
                                        hit = i;	// 窓なら判定させる
                                        sotiCheck = -3;
                                    }
                                }
                                else if(i > 1 || tosrc != 1)
                                {
                                    hit = i;
                                    sotiCheck = -4;
                                }	// その他は破棄する

                                // A one-level rise is flagged 888. The code after the corner loop
                                // turns that into tosrc = 888 and an early stop.
                                if(tosrc == 1)
                                {
                                    hit_map[j] = 888;
                                }
                            }else
                            {
                                // Lower ground is judged only when the corner enters a new tile.
                                // app.oldMapX/oldMapY keep the last tile across calls until
                                // ply_status_init resets them.
                                if(app.oldMapX[j] != mapX || app.oldMapY[j] != mapY)
                                {
                                    if(hit_set[j] != pointHeight[j])
                                    {
                                        // A change to a different lower height with fewer than six
                                        // iterations left blocks with -5.
                                        if(hit - i < 6)
                                        {
                                            hit = i;
                                            sotiCheck = -5;
                                        }
                                    }
                                    // The tile and its height are remembered, and moving_bub
                                    // starts counting again.
                                    app.oldMapX[j] = mapX;
                                    app.oldMapY[j] = mapY;
                                    hit_set[j] = pointHeight[j];
                                    moving_bub = 0;
                                }
                                // 999 marks a corner standing on lower ground. It increments
                                // moving_bub below.
                                hit_map[j] = 999;	// 落ちる地形ならOK
                            }
                        }
                    }
                }
            }
        }	// 地形判定チいいいいい

        // j is below 2 only when the off-map break left the corner loop.
        if(j < 2)
        {
            return hit_map[j];			// 地形判定
        }
        else
        {
            // j is reused as a marker: atrWlk[23], or one less when a clear step has either corner
            // on an attribute below atrWlk[23].
            j = app.atrWlk[23];
            if(sotiCheck >= 0)
            {
                if(md_data[0] < app.atrWlk[23] || md_data[1] < app.atrWlk[23])
                {
                    j = app.atrWlk[23] - 1;
                }
            }

            if(sotiCheck >= 0)
            {
                // A one-level rise at a clear step makes tosrc 888. That stops all later height
                // checks and leads to a -4 stop.
                if(hit_map[0] == 888 || hit_map[1] == 888){		// 飛び越え
                    tosrc = 888;
                }
            }

            // moving_bub counts iterations spent on lower ground since the last new tile.
            if(hit_map[0] == 999 || hit_map[1] == 999)
            {
                moving_bub++;
            }

            // heightGap means the corners differ in height but the stop below did not fire. In
            // that case the last accepted position is not updated.
            bool heightGap = false;
            if(pointHeight[0] != pointHeight[1])
            {	// 高低差
                // The corner heights differ, and either fewer than six iterations remain or both
                // corners are below atrWlk[23].
                if(hit - i < 6 || (md_data[0] < app.atrWlk[23] && md_data[1] < app.atrWlk[23]))
                {	// 木に囲まれたり草の中だったら初期設定
                    // Without the lower marker, or with a rise flagged, the jump falls back to the
                    // last accepted position and the loop ends.
                    if(j == app.atrWlk[23] || tosrc == 888)
                    {
                        jmpx = setx;
                        jmpy = sety;
                        if(tosrc == 888){ jumpRes = -4; }
                        break;
                    }
                    heightGap = true;
                }
            }

            if(!heightGap)
            {
                // A blocked step falls back to the last accepted position. The loop then continues
                // to the limit set at the block, unless a rise is flagged.
                if(sotiCheck < 0)
                {
                    jmpx = setx;
                    jmpy = sety;
                    if(tosrc == 888)
                    {	// 二ピタ以下はそのまま飛び越える
                        tosrc = 0;
                        jumpRes = -4;
                        break;
                    }
                }
                else if(pointHeight[0] == pointHeight[1] && hit_map[0] != 99 && hit_map[1] != 99)
                {
                    // With both corners level and no window clearance, the accepted position
                    // advances only when not on lower ground, or after six iterations there.
                    if(moving_bub == 0 || moving_bub >= 6)
                    {
                        setx = jmpx;
                        sety = jmpy;
                    }
                }
            }

            // Window clearance facing 1 or 3 advances oldstep so the next distance moves one step
            // further.
            if(hit_map[0] == 99 || hit_map[1] == 99)
            {
                if(muki == 1 || muki == 3)
                {
                    // i-- and hit-- cancel the loop increment, so i stays the same and only
                    // oldstep moves the path forward.
                    oldstep++;
                    hit--;	// hit最大数に強制的に届かせるため
                    i--;		// for分ループカウンタを再設定
                }
            }else if(tosrc == 888)
            {
                // A flagged rise sets the limit to 7. The loop continues while i is below 7.
                hit = 7;
            }
        }
    }	// ジャンプ予測ーーーーーーーーー

    // The -1 off-map result and the -4 rise results are returned without writing a position.
    if(jumpRes < 0)
    {
        return jumpRes;
    }

    // ジャンプ可能判定ーーーーーーー

    if(hit * (60 / cel_move_cnt) < 60)
    {
        // The limit times the step length must reach one tile. Example: with cel_move_cnt 4, a
        // block at i = 3 gives 3 * 15 = 45 < 60.
        return -5;// 進める分が一マス分に達していない
    }

    // A result equal to oya's object position counts as not moving.
    if(jmpx == app.gchr_object_x[oya] && jmpy == app.gchr_object_y[oya])
    {
        return -5;		// 動いてない
    }

    // 目的地設定
    app.throw_chk_pos[0] = (short)jmpx;
    // Both coordinates are cast to short for throw_chk_pos.
    app.throw_chk_pos[1] = (short)jmpy;
    return 1;
}
///////////////////////////////////////////////////////////////////////////////////////////

// プレイヤーステータスリセット //
void ply_status_init(GameLib app)
{
    // Resets the tile memory that chr_throw_chk_sub compares against on each call, together with
    // six ply_act_mov_sub entries.
    int i;
    // Both probed corners start from tile (0, 0).
    for(i = 0; i < 2; i++) app.oldMapX[i] = app.oldMapY[i] = 0;

    // Indices 0 to 5 of ply_act_mov_sub are cleared.
    for(i=0; i<6; i++) {
        app.ply_act_mov_sub[i] = 0;
    }
}

// 押し引きチェック //
bool psh_chk(GameLib app,int num)
{
    // Returns true for every num.
    return true;
}

// ちゃんとキャラクタあたり判定チェック //
// num : 	判定したいキャラクタ番号
// x	: 判定したい X座標
// y	: 判定したい Y座標
// mod	: 0 相手側の接している辺の不確定要素を未チェック
//		: 1 全体チェック
public int chr_hit_chk(GameLib app,int num,short x,short y,int mod)
{
    // Forwards with a trailing 0 argument and -1 as the not_chk index, the same value talk_chk_sub
    // passes as its own not_chk.
    return chr_hit_chk_sub(app,num,x,y,mod,0,-1);
}

}
