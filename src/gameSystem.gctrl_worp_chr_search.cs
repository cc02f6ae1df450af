/*
 * Helpers for a tile-based game world, all working on one shared GameLib state whose parallel
 * arrays are indexed by character number and hold pixel positions, where dividing by 60 gives a
 * cell. Moving platforms carry riders and turn around at their endpoints. A weight-balance puzzle
 * moves two platforms and watches for the solved position. A matching event pairs up touched
 * objects. Warp detection runs first inside the character search, and its hits overwrite the warp
 * event character's position and the makParDat arguments. Smaller helpers pick the nearest enemy,
 * derive a talk facing and per-direction speeds, and read keys.
 */
using UnityEngine;

public partial class gameSystem
{
	private sbyte[][]	mst_think_tbl						= {};
	private short[]	sikake_pos							= {};
	private int[]	sikake_wit							= {};
  #region 変数定義

  /// <summary>
  /// 触れたら止まる足場の当たり判定
  /// </summary>
  /// <param name="app"></param>
  /// <param name="num">対象キャラ</param>
  /// <param name="x">X位置</param>
  /// <param name="y">Y位置</param>
  /// <returns>0=未成功、1=成功</returns>
  private int mov_flor_hit_chk(GameLib app, int num, int x, int y, int mode)
  {
    // Finds characters standing on platform num and, when mode is 0, carries them with it; a
    // nonzero mode only asks whether any rider exists and returns 1 at the first one without
    // moving anything. With mode 0 the result is always 0, even after carrying.
    int i, xx, yy, sx, ex, ey;
    sbyte mov = app.gchr_move_muki[num];

    // The platform footprint is taken as 60 by 60 pixels from its top-left corner, inclusive, so
    // 59 is added; xx holds the bottom edge even though it is computed from y.
    sx = app.gchr_x[num] + 59;
    xx = app.gchr_y[num] + 59;
    // Scans from the highest character index down, so every rider in the footprint is handled in
    // one call.
    i = app.eveChrCnt - 1;
    while (i >= 0)
    {
      if (i == num || i == app.ply_act_num ||
            app.gchr_move_type[i] == 5 ||     //画面スクロールイベントは無視
            (i == app.ply_sub_num && (app.scr_hensu[3700] & 2) == 0) ||            //主人公と相方が同じ方向に歩いているときは無視
            (i == 0 && app.ply_efe_num == 1 && app.ply_efe_cnt > 0))//寝ているときの主人公は無視
      {
        i--;
        continue;
      }
      // Only characters that gchr_chk_life accepts, and whose gchr_flg has none of the KEY_DIR_18
      // bits set, can ride.
      if (gchr_chk_life(app, i) && (app.gchr_flg[i] & KEY_DIR_18) == 0)
      {
        ex = app.gchr_x[i] + KEY_DIR_16;
        // The probe point is near the rider's feet: for example, a cel_move_cnt of 4 gives a
        // vertical offset of 60 - 15 = 45.
        ey = app.gchr_y[i] + (60 - 60 / cel_move_cnt);

        if (ex >= app.gchr_x[num] && ex <= sx &&
              ey >= app.gchr_y[num] && ey <= xx)
        {
          if (mode != 0)
          {
            return 1;
          }

          // Bit 0x0080 is set only for the duration of the carried move, so gctrl_gchr_move sees
          // this rider as being lifted, and it is cleared right after.
          app.now_mov_flg = 4;  // 同じ足場のキャラ持ち上げフラグ
          app.gchr_flg[i] |= 0x0080; //	持ち上げ用

          if (app.plyIdx == i)
          {
            app.flo_ply_sub_flg = 2;
          }
          // The rider moves in the platform's current direction at the platform's speed, so it
          // stays in step with the platform.
          gctrl_gchr_move(app, i, mov, app.gchr_spd[num], 4, app.gchr_spd[num], 1);
          app.gchr_flg[i] &= ~0x0080;  // 持ち上げ用

          // When character 0 is carried and status check 0 holds, the active player character is
          // re-seated on top of it: same x, and y = char0 y - (height - 1) + 8; a height of 60 and
          // a y of 300 give 249.
          if ((i == 0) && (ply_status_chk(app, 0)))
          {
            yy = app.gchr_y[i] - (app.gchr_atr_size_y[app.ply_act_num] - 1) + 8;
            app.gchr_x[app.ply_act_num] = app.gchr_object_x[app.ply_act_num] = app.gchr_x[i];
            app.gchr_y[app.ply_act_num] = app.gchr_object_y[app.ply_act_num] = (short)yy;

            if (app.ply_act_num < 2)
            {
              // Only indices 0 and 1 have 16.16 fixed-point positions, and they are rewritten so
              // later sub-pixel movement starts from the new spot rather than snapping back.
              app.ply_fmov_x[app.ply_act_num] = app.gchr_x[app.ply_act_num] * 0x10000;
              app.ply_fmov_y[app.ply_act_num] = app.gchr_y[app.ply_act_num] * 0x10000;
            }
          }

          if (i == app.ply_sub_num)
          {
            app.ply_sub_mov_flg = 1;
          }
        }
      }
      i--;
    }
    return 0;
  }
  /// <summary>
  /// Turns a moving platform around at its current target. Row flo_thk_tbl[thk] selects the axis
  /// with [2] (0 = horizontal), gives two endpoint cells in [3] and [4], and gives the think_cnt
  /// reload in [5]. gchr_bef_x or gchr_bef_y holds the target in pixels.
  /// </summary>
  private void mov_flor_think(GameLib app, int num, int x, int y)
  {
    int i;
    int thk = app.gchr_think_val[num];
    sbyte mov = app.gchr_move_muki[num];

    if (flo_thk_tbl[thk][2] == 0)             // 左右に動く床
    {
      i = app.gchr_bef_x[num];
      // Direction 2 moves toward smaller x and direction 0 toward larger x (see muki_spd_x_get),
      // so reaching or passing the target is checked on the side the platform approaches from.
      if ((mov == 2 && x <= i) || (mov == 0 && x >= i))
      {
        // Snapping to the target removes any overshoot from the last step before the next leg
        // starts.
        app.gchr_x[num] = app.gchr_object_x[num] = (short)i;
        i = i / 60;
        // The next target is whichever endpoint the platform is not on; with endpoints 3 and 8,
        // arriving at 480 (cell 8) gives the new target cell 3, which is 180 pixels.
        i = i == flo_thk_tbl[thk][3]
                ? flo_thk_tbl[thk][4] : flo_thk_tbl[thk][3];
        app.gchr_think_cnt[num] = (sbyte)flo_thk_tbl[thk][5];
        app.gchr_bef_x[num] = (short)(i * 60);
        // Adding 2 and masking with 3 flips 0↔2 and 1↔3.
        app.gchr_move_muki[num] = (sbyte)(((app.gchr_move_muki[num] + 2) & 3)); // 反対方向に進む
      }
    }
    else // 上下に動く床
    {
      i = app.gchr_bef_y[num];
      // Direction 1 moves up (smaller y) and direction 3 moves down, matching muki_spd_y_get.
      if ((mov == 1 && y <= i) || (mov == 3 && y >= i))
      {
        app.gchr_y[num] = app.gchr_object_y[num] = (short)i;
        i = i / 60;
        i = i == flo_thk_tbl[thk][3]
                ? flo_thk_tbl[thk][4] : flo_thk_tbl[thk][3];
        app.gchr_think_cnt[num] = (sbyte)flo_thk_tbl[thk][5];
        app.gchr_bef_y[num] = (short)(i * 60);
        app.gchr_move_muki[num] = (sbyte)(((app.gchr_move_muki[num] + 2) & 3)); // 反対方向に進む
      }
    }
  }
  /// <summary>
  /// 成功判定処理
  /// </summary>
  /// <param name="app"></param>
  /// <param name="num">元キャラ</param>
  /// <param name="idx">対象キャラ</param>
  /// <param name="mod">判定方法(0=円,１＝矩形</param>
  /// <returns>0=未成功、1=成功</returns>
  private int chr_succes_chk(GameLib app, int num, int idx, int mod)
  {
    int dx, dy;
    int w, h, xx, yy;
    int dis;
    // Mode 0 compares centre points and succeeds when the sub_dis_get distance is 16 or less. Any
    // other mode is an inclusive rectangle overlap, and only that path requires idx to be alive
    // and without KEY_DIR_18 bits.
    if (mod == 0)
    {
      // A size of 0 or less falls back to 60 instead of 59, so the centre offset becomes 30; a
      // size of 60 gives 59 / 2 = 29.
      w = (app.gchr_atr_size_x[num] > 0) ? app.gchr_atr_size_x[num] - 1 : 60;
      h = (app.gchr_atr_size_y[num] > 0) ? app.gchr_atr_size_y[num] - 1 : 60;
      dx = app.gchr_x[num] + (w / 2);
      dy = app.gchr_y[num] + (h / 2);
      w = (app.gchr_atr_size_x[idx] > 0) ? app.gchr_atr_size_x[idx] - 1 : 60;
      h = (app.gchr_atr_size_y[idx] > 0) ? app.gchr_atr_size_y[idx] - 1 : 60;
      xx = app.gchr_x[idx] + (w / 2);
      yy = app.gchr_y[idx] + (h / 2);
      dis = sub_dis_get(app, dx, dy, xx, yy);
      if (dis <= 16)
      {
        return 1;
      }
    }
    else
    {
      dx = app.gchr_x[num] + (app.gchr_atr_size_x[num] - 1);
      dy = app.gchr_y[num] + (app.gchr_atr_size_y[num] - 1);

      if (gchr_chk_life(app, idx) && (app.gchr_flg[idx] & KEY_DIR_18) == 0)
      {
        xx = app.gchr_x[idx] + (app.gchr_atr_size_x[idx] - 1);
        yy = app.gchr_y[idx] + (app.gchr_atr_size_y[idx] - 1);
        if ((app.gchr_x[num] <= xx) && (dx >= app.gchr_x[idx]) && (app.gchr_y[num] <= yy) && (dy >= app.gchr_y[idx]))
        {
          return 1;
        }
      }
    }

    return 0;
  }
  /// <summary>
  /// 仕掛け床制御
  /// </summary>
  /// <param name="app"></param>
  private void eve_sikake_ctrl(GameLib app)
  {
    // Sums the weight of non-player characters standing far enough inside the fixed zone x
    // 432..576, y 288..432. It then moves the two balance platforms by that sum in opposite
    // directions and checks for the solved state.
    int i, k = 0;
    int wit = 0;
    int ttl_wit = 0;
    for (i = app.eveChrCnt - 1; i >= 0; i--)
    {
      // 人物じゃないの除く
      if (app.gchr_char_type[i] == 0) continue;
      // Only characters whose weight ends in a digit 1 to 9 count, and that last digit indexes
      // sikake_wit.
      if (app.gchr_weight[i] % 10 <= 0) continue;
      // 主人公は含まない
      if (i == app.ply_act_num) continue;
      int x, y, sx, sy;
      sx = sy = 0;
      x = app.gchr_x[i] + (app.gchr_atr_size_x[i] - 1);
      y = app.gchr_y[i] + (app.gchr_atr_size_y[i] - 1);
      // Overlap depth is measured from the edge that lies inside the zone; a box spanning x
      // 400..459 gives sx = 459 - 432 = 27. A box wider than the whole zone scores 0 on that axis.
      if (x > 432 && x < 576)
      {
        sx = x - 432;
      }
      else if (app.gchr_x[i] > 432 && app.gchr_x[i] < 576)
      {
        sx = 576 - app.gchr_x[i];
      }
      if (y > 288 && y < 432)
      {
        sy = y - 288;
      }
      else if (app.gchr_y[i] > 288 && app.gchr_y[i] < 432)
      {
        sy = 432 - app.gchr_y[i];
      }
      // ちょうど半分
      if (sx >= KEY_DIR_18 && sy >= KEY_DIR_18)
      {
        // A character counts only when it overlaps at least KEY_DIR_18 pixels on both axes.
        ttl_wit += sikake_wit[app.gchr_weight[i] % 10];
      }
    }
    for (i = 0; i < app.sikake_idx_max; i++)
    {
      // k keeps the last platform index after the loop, and the solved check below relies on that.
      k = app.sikake_num[i];
      if (ttl_wit > 0)
      {
        wit = ttl_wit;
        if (i == 1)
        {
          // The second platform gets the negated weight, so the pair moves in opposite directions
          // by the same amount.
          wit = wit * -1;
        }
        app.sikake_chk_y[i] = (short)(sikake_pos[i] + wit);
      }
      else
      {
        app.sikake_chk_y[i] = sikake_pos[i];
      }
      // Platforms step one pixel per call toward their target, so a change of weight shows as a
      // gradual slide.
      if (app.gchr_y[k] != app.sikake_chk_y[i])
      {
        if (app.gchr_y[k] < app.sikake_chk_y[i])
        {
          app.gchr_y[k] = ++app.gchr_object_y[k];
        }
        else
        {
          app.gchr_y[k] = --app.gchr_object_y[k];
        }
      }
    }
    // The solved check is skipped once flag 1707 is set, when there are no platforms, or while
    // flag 1700 is clear.
    if ((app.scr_flg[1707] != 0) || (app.sikake_idx_max == 0) || (app.scr_flg[1700] == 0))
    {
      return;
    }
    app.omori_wit = ttl_wit;
    // Solved means the last platform sits at the midpoint of the two rest positions (300 and 420
    // give 360), and the weight equals KEY_DIR_4 and is unchanged since the previous call.
    if ((app.scr_flg[1707] == 0) && (app.gchr_y[k] == (sikake_pos[0] + sikake_pos[1]) / 2) && (app.omori_wit_old == app.omori_wit) && (app.omori_wit == KEY_DIR_4))
    {
      if (ply_status_chk(app, 2))
      {
        ply_act_end(app, app.ply_act_num);
      }

      app.scr_hensu[0] = 0x0003;
      // Flag 1707 makes the early return above fire on every later call, so success happens once.
      app.scr_flg[1707] = 1;
      return;
    }

    // Recording the weight only on unsolved calls is what requires the same weight on two calls in
    // a row.
    app.omori_wit_old = app.omori_wit;
  }
  /// <summary>
  /// 神経衰弱イベント制御
  /// </summary>
  /// <param name="app"></param>
  /// <param name="num">キャラ番号</param>
  /// <param name="img">触った物の認識用画像番号</param>
  private void eve_sinkei_ctrl(GameLib app, int num, int img, sbyte thk)
  {
    // An even count means the first pick of a pair, which is always accepted. An odd count means
    // the second pick, accepted only if its image matches the previous pick. The short-circuit
    // keeps index -1 from being read when the count is 0.
    if (app.mst_eve_cnt % 2 == 0 || img == app.mst_eve_pat[app.mst_eve_cnt - 1])
    {
      app.mst_eve_num[app.mst_eve_cnt] = num;
      app.mst_eve_thk[app.mst_eve_cnt] = thk;
      app.mst_eve_pat[app.mst_eve_cnt] = img;
      // Accepted picks are frozen with move type 1 and think value 0; their original think value
      // is kept in mst_eve_thk for a later restore.
      app.gchr_move_type[num] = 1;
      app.gchr_think_val[num] = 0;
      if (app.mst_eve_cnt % 2 != 0)
      {
        snd_req_sub(app, KEY_DIR_9, 1);
        app.mst_eve_suc++;
        // Four matched pairs finish the event, for example four successful pairs of equal images.
        if (app.mst_eve_suc >= 4)
        {
          app.scr_hensu[3702] = 4;
          app.scr_hensu[0] = 0x0003;
        }
      }
      app.mst_eve_cnt++;
    } 
    else 
    {
      // On a mismatch every stored pick gets back its think value and the move type from
      // mst_think_tbl, and the progress counters are reset. The rejected pick itself was never
      // stored.
      app.scr_hensu[3702] = 2;
      for (int i = app.mst_eve_cnt - 1; i >= 0; i--)
      {
        app.gchr_think_val[app.mst_eve_num[i]] = app.mst_eve_thk[i];
        app.gchr_move_type[app.mst_eve_num[i]] = mst_think_tbl[app.mst_eve_thk[i]][0];
        app.mst_mov_typ[app.mst_eve_num[i]] = 0;
      }
      app.mst_eve_cnt = app.mst_eve_suc = 0;
      for (int i = 0; i < 20; i++)
      {
        app.mst_eve_pat[i] = 0;
      }
    }
  }
  /// <summary>
  /// 主人公の状態を確認
  /// </summary>
  /// <param name="app"></param>
  /// <param name="flg">確認方法</param>
  /// <returns>
  /// 0=よこたおし状態か
  /// 1=しゃがみ状態か
  /// 2=たちあがり確認
  /// 3=おきあがり確認
  /// 4=よこたおし状態確認
  /// </returns>
  private bool ply_status_chk(GameLib app, int flg)
  {
    // Each mode tests one bit of scr_hensu[3700]; mode 0 uses the KEY_DIR_SC_UP mask, and any mode
    // other than 0 to 4 returns false.
    if (flg == 0)
    {
      if ((app.scr_hensu[3700] & KEY_DIR_SC_UP) != 0)
      {
        return true;
      }
    }
    else if (flg == 1)
    {
      if ((app.scr_hensu[3700] & 0x04) != 0)
      {
        return true;
      }
    }
    else if (flg == 2)
    {
      if ((app.scr_hensu[3700] & 0x08) != 0)
      {
        return true;
      }
    }
    else if (flg == 3)
    {
      if ((app.scr_hensu[3700] & 0x02) != 0)
      {
        return true;
      }
    }
    else if (flg == 4)
    {
      if ((app.scr_hensu[3700] & 0x80) != 0)
      {
        return true;
      }
    }
    return false;
  }
  /// <summary>
  /// マップ外に出よう事をしているかのチェック
  /// </summary>
  /// <param name="app"></param>
  /// <param name="num"></param>
  /// <param name="x"></param>
  /// <param name="y"></param>
  /// <returns></returns>
  private bool map_over_chk(GameLib app, int num, int x, int y)
  {
    // x and y are cell coordinates. The default bounds are the whole map; if the character is
    // inside a view area, that area's pixel bounds divided by 60 are used instead. Maximums are
    // exclusive, so a max of 1200 gives 20 and x = 20 is outside.
    int i, ewx, ewy;
    ewx = ewy = 0;
    int ex = app.map_size_x;
    int ey = app.map_size_y;

    i = gctrl_v2_chr_view_idx_area_get(app, num);
    if (i >= 0)
    {
      ewx = app.v2_scr_min_x[i] / 60;
      ewy = app.v2_scr_min_y[i] / 60;
      ex = app.v2_scr_max_x[i] / 60;
      ey = app.v2_scr_max_y[i] / 60;
    }
    if ((x < ewx || x >= ex) || (y < ewy || y >= ey))
    {
      return true;
    }
    return false;
  }
  /// <summary>
  /// ワープエリア内に入っているかのチェック
  /// </summary>
  /// <param name="app"></param>
  /// <param name="num">対象キャラ</param>
  /// <param name="i">対象ワープ</param>
  /// <returns></returns>
  private bool worp_area_in_chk(GameLib app, int num, int i)
  {
    bool ret = false;
    int afty, chr_tmp, hit_flg, wall_hit;
    hit_flg = chr_tmp = wall_hit = 0;
    // Centres of the character and the warp are compared, not corners.
    int x = app.gchr_x[num] + (app.gchr_atr_size_x[num] / 2);
    int y = app.gchr_y[num] + (app.gchr_atr_size_y[num] / 2);
    afty = x;
    chr_tmp = y;

    int dx, dy, wrx, wry, dis, disMin;
    int wsx = app.worp_atr_size_x[i] / 2;
    int wsy = app.worp_atr_size_y[i] / 2;
    wrx = app.worp_x[i] + wsx;
    wry = app.worp_y[i] + wsy;
    dx = x - wrx;
    if (dx < 0) dx *= -1;
    dy = y - wry;
    if (dy < 0) dy *= -1;
    // The centres must be closer than the warp's half-size on both axes, strictly, before the
    // distance test runs.
    if ((dx < wsx) && (dy < wsy))
    {
      int chrSx = app.gchr_atr_size_x[num] / 2 + wsx;
      int chrSy = app.gchr_atr_size_y[num] / 2 + wsy;
      disMin = sub_dis_get(app, 0, 0, chrSx, chrSy);
      dis = sub_dis_get(app, x, y, wrx, wry);
      // The centre distance must also be less than the sub_dis_get length of the combined
      // half-sizes; a 60x60 character and a 120x60 warp give the length of (90, 60).
      if ((dis >= 0) && (dis < disMin))
      {
        hit_flg = wall_hit = 1;
      }
    }
    if (hit_flg == 1 && wall_hit == 1)
    {
      ret = true;
    }
    else if (hit_flg != 0 && chr_tmp == app.worp_y[i] - KEY_DIR_16)
    {
      int mapSx, mapSy, mapTop;
      int wlkIdx = app.atrWlk[9];
      int wlkCnt = app.atrWlkCnt[9];

      if (wlkCnt > 0)
      {
        mapSx = afty / 60;
        mapSy = (chr_tmp + 59) / 60;
        mapTop = map_hit_get(app, num, mapSx, mapSy, 0);

        if ((mapTop >= wlkIdx) && (mapTop < (wlkIdx + wlkCnt)))
        {
          ret = true;
        }
      }
    }
    return ret;
  }

  /// <summary>
  /// ワープデータから出現情報を取得する
  /// </summary>
  /// <param name="app"></param>
  /// <param name="x">ユニットX座標</param>
  /// <param name="y">ユニットY座標</param>
  /// <returns>出てくるキャラの命令番号</returns>
  private int gctrl_worp_hit_chk(GameLib app, int num, short x, short y, int mode)
  {
    int eveIdx, flg;
    int x2;

    // Only the player or characters of type 1 use warps. For anyone else the warp event
    // character's flags are set to 17 and the search ends.
    if ((num != app.plyIdx) && (app.gchr_char_type[num] != 1))
    {
      app.gchr_flg[app.worp_chr_idx] = 17;

      return -1;
    }
    // Warps are scanned from the highest index, and the first hit is returned, so later warps win
    // where they overlap.
    for (int i = app.worp_chr_cnt - 1; i >= 0; i--)
    {
      if (app.worp_flg[i] != 0)
      {
        // The point must lie inside the warp rectangle grown by KEY_DIR_1 on every side and meet
        // the extra condition. Because && binds tighter than ||, a mode 1 worp_hani_chk hit
        // qualifies on its own.
        if ((x >= (app.worp_x[i] - KEY_DIR_1)) && (x < (app.worp_x[i] + app.worp_atr_size_x[i] + KEY_DIR_1)) &&
            (y >= (app.worp_y[i] - KEY_DIR_1)) && (y < (app.worp_y[i] + app.worp_atr_size_y[i] + KEY_DIR_1))
            && ((app.worp_para_cnt[i] == 3) || ((app.scr_hensu[3700] & 0x0008) == 0) || (app.gchr_char_type[num] == 1)) ||
            (mode == 1 && worp_hani_chk(app, x, y, i)))
        {
          // Type 1 characters get the warp index itself; all other callers get the event character
          // index below.
          if (app.gchr_char_type[num] == 1)
          {
            return i;
          }
          if (!worp_area_in_chk(app, num, i))
          {
            return -1;
          }
          // Under flag KEY_DIR_23 with scr_hensu[3871] > 0, a special-2 character covering the
          // point blocks the player's warp. It does so when the player's move direction has a
          // component opposite to that character's facing; for example, facing 0 (+x) blocks moves
          // 2, 5 and 6, which all have -x. Only the first such character is checked.
          if ((num == app.plyIdx) && (app.scr_flg[KEY_DIR_23] != 0) && (app.scr_hensu[3871] > 0))
          {
            for (int j = app.eveChrCnt - 1; j >= 2; j--)
            {
              if ((app.gchr_spc[j] == 2) && gchr_chk_life(app, j) && (app.gchr_flg[j] & KEY_DIR_18) == 0 &&
                  x >= app.gchr_x[j] && x < (app.gchr_x[j] + app.gchr_atr_size_x[j]) &&
                  y >= app.gchr_y[j] && y < (app.gchr_y[j] + app.gchr_atr_size_y[j]))
              {
                flg = 0;

                switch ((app.gchr_muki[j] & 3))
                {
                  case 0:
                    if (app.gchr_move_muki[num] == 2 || app.gchr_move_muki[num] == 5 || app.gchr_move_muki[num] == 6) { flg = 1; }
                    break;
                  case 2:
                    if (app.gchr_move_muki[num] == 0 || app.gchr_move_muki[num] == 4 || app.gchr_move_muki[num] == 7) { flg = 1; }
                    break;
                  case 3:
                    if (app.gchr_move_muki[num] == 1 || app.gchr_move_muki[num] == 5 || app.gchr_move_muki[num] == 4) { flg = 1; }
                    break;
                  case 1:
                    if (app.gchr_move_muki[num] == 3 || app.gchr_move_muki[num] == 6 || app.gchr_move_muki[num] == 7) { flg = 1; }
                    break;
                }
                if (flg != 0) { return -1; }
                break;
              }
            }
          }
          // Mode 4 only records the hit and skips rewriting the warp event character.
          eveIdx = app.worp_chr_idx;
          app.worp_on_flg = 1;
          app.worp_hit_idx = i;
          if (mode != 4)
          {
            app.gchr_flg[eveIdx] = 1;
            app.gchr_make_x[eveIdx] = app.gchr_old_x[eveIdx] = app.gchr_object_x[eveIdx] = app.gchr_x[eveIdx] = app.worp_x[i];
            app.gchr_make_y[eveIdx] = app.gchr_old_y[eveIdx] = app.gchr_object_y[eveIdx] = app.gchr_y[eveIdx] = app.worp_y[i];
            app.gchr_muki[eveIdx] = app.worp_muki[i];
            // Warp facings above 3 are reduced by 4 to fit the four basic directions.
            if (app.gchr_muki[eveIdx] > 3)
            {
              app.gchr_muki[eveIdx] -= 4;
            }
            if (eveIdx < 2)
            {
              app.ply_fmov_x[eveIdx] = app.gchr_x[eveIdx] * 0x10000;
              app.ply_fmov_y[eveIdx] = app.gchr_y[eveIdx] * 0x10000;
              app.ply_fmov_muki[eveIdx] = app.gchr_muki[eveIdx];
            }

            for (int j = 0; j < 4; j++)
            {
              app.gchr_height[eveIdx][j] = app.worp_height[i];
            }

            app.makParCnt = app.worp_para_cnt[i];
            for (int j = 0; j < app.makParCnt; j++)
            {
              app.makParDat[j] = app.worp_para[i][j];
            }

            if (app.worp_para[i][2] > 3)
            {
              app.makParDat[2] -= 4;
            }

            // Flag 2 takes the destination column from the character's current cell and flag 4
            // takes the row; only the first set flag applies.
            if ((app.worp_flg[i] & 2) != 0)
            {
              app.makParDat[0] = app.gchr_object_x[num] / 60;
            }
            else if ((app.worp_flg[i] & 4) != 0)
            {
              app.makParDat[1] = app.gchr_object_y[num] / 60;
            }
            else if ((app.worp_flg[i] & 8) != 0)
            {
              // Flag 8 offsets the destination along direction makParDat[2]. A target wider or
              // taller than 60 uses (size + 60) / 2, so 180 gives 120; otherwise the offset is 60.
              if (app.makParDat[2] == 2 || app.makParDat[2] == 0)
              {
                if (app.worp_target_atr_size_x[i] > 60)
                {
                  x2 = (app.worp_target_atr_size_x[i] + 60) / 2;
                }
                else
                {
                  x2 = 60;
                }
              }
              else if (app.makParDat[2] == 1 || app.makParDat[2] == 3)
              {
                if (app.worp_target_atr_size_y[i] > 60)
                {
                  x2 = (app.worp_target_atr_size_y[i] + 60) / 2;
                }
                else
                {
                  x2 = 60;
                }
              }
              else
              {
                x2 = 60;
              }
              app.makParDat[0] = muki_pos_get(app, 0, (short)app.makParDat[0], (sbyte)app.makParDat[2], x2);
              app.makParDat[1] = muki_pos_get(app, 1, (short)app.makParDat[1], (sbyte)app.makParDat[2], x2);
            }

            app.gchr_atr_size_x[eveIdx] = app.worp_atr_size_x[i];
            app.gchr_atr_size_y[eveIdx] = app.worp_atr_size_y[i];
            app.worpPosAddX = app.worp_x_ofs[i];
            app.worpPosAddY = app.worp_y_ofs[i];

            if (app.worp_map_name[i] > 0)
            {
              app.worp_name_bk = (sbyte)(app.worp_map_name[i] - 1);
            }
            if (app.worp_bit_num[i] > 0)
            {
              app.worp_bit_bk = app.worp_bit_num[i];
            }
          }
          return eveIdx;
        }
      }
    }
    return -1;
  }
  /// <summary>
  /// ワープの当たり判定
  /// </summary>
  /// <param name="app"></param>
  /// <param name="num">対象キャラ番号</param>
  /// <param name="x"></param>
  /// <param name="y"></param>
  /// <returns>当たっていれば0/当たってなければ-1</returns>
  private int gctrl_ex_worp_hit_chk(GameLib app, int num, short x, short y)
  {
    // Returns 0 only when no warp hit is pending, the character box touches a warp whose facing is
    // above 3, no movement key is held, and the pending talk id is not 1000 plus that warp's
    // index.
    int tmp;
    int ret = -1;
    if (app.now_worp_hit != 0) return -1;
    tmp = gctrl_worp_idx_search(app, num, x, y);
    int idx = tmp;
    if (tmp >= 0 && app.worp_muki[idx] > 3 && (app.joy & DEF_KEY_MOVE) == 0 && (app.ply_next_talk_id - 1000) != idx)
    {
      ret = 0;
    }
    return ret;
  }
  /// <summary>
  /// ワープ検索
  /// </summary>
  /// <param name="app"></param>
  /// <param name="num">検索キャラ</param>
  /// <param name="x"></param>
  /// <param name="y"></param>
  /// <returns></returns>
  private int gctrl_worp_idx_search(GameLib app, int num, short x, short y)
  {
    // Box overlap where touching the warp's left or top edge counts (>=) but its far edge does
    // not; the highest matching index is returned.
    for (int i = app.worp_chr_cnt - 1; i >= 0; i--)
    {
      if (app.worp_flg[i] != 0)
      {
        if ((x + app.gchr_atr_size_x[num] >= app.worp_x[i]) && (x < (app.worp_x[i] + app.worp_atr_size_x[i])) &&
              (y + app.gchr_atr_size_y[num] >= app.worp_y[i]) && (y < (app.worp_y[i] + app.worp_atr_size_y[i])))
        {
          return i;
        }
      }
    }
    return -1;
  }
  /// <summary>
  ///  ワープチェック
  /// </summary>
  /// <param name="app"></param>
  /// <param name="x"></param>
  /// <param name="y"></param>
  /// <returns></returns>
  public int map_worp_chk(GameLib app, short x, short y)
  {
    // Same test as gctrl_worp_idx_search with a fixed 60-pixel box in place of a character size.
    for (int i = app.worp_chr_cnt - 1; i >= 0; i--)
    {
      if (app.worp_flg[i] != 0)
      {
        if ((x + 60 >= app.worp_x[i]) && (x < (app.worp_x[i] + app.worp_atr_size_x[i])) &&
            (y + 60 >= app.worp_y[i]) && (y < (app.worp_y[i] + app.worp_atr_size_y[i])))
        {
          return i;
        }
      }
    }
    return -1;
  }

  /// <summary>
  /// 有効なキャラ検索
  /// </summary>
  /// <param name="app"></param>
  /// <param name="num"></param>
  /// <param name="x"></param>
  /// <param name="y"></param>
  /// <param name="mode"></param>
  /// <returns></returns>
  private int gctrl_chr_idx_search(GameLib app, int num, short x, short y, int mode)
  {
    // Sub 0 is the normal search, including the warp check and the edge-retry logic.
    return gctrl_chr_idx_search_sub(app, num, x, y, mode, 0);
  }

  /// <summary>
  /// chr_00などの番号を返す
  /// </summary>
  /// <param name="app"></param>
  /// <param name="num"></param>
  /// <param name="x"></param>
  /// <param name="y"></param>
  /// <param name="mode"></param>
  /// <param name="sub"></param>
  /// <returns></returns>
  private int gctrl_chr_idx_search_sub(GameLib app, int num, short x, short y, int mode, int sub)
  {
    // Returns the first character num touches or faces, a warp result, or -1. The sub bits 1, 2, 4
    // and 8 shift the probe point by one pixel to +x, -x, +y and -y; only the call with sub 0 can
    // recurse, so the depth is at most one.
    int j, k, ents, entd, mex, mey, scx, scy;
    int ptOnly = 0;
    int useOld = 0;
    int wex, wey, tmpFlg;
    int dx, dy, sdx, sdy;
    int ply = num;
    int x_org, y_org;
    int md_org;

    tmpFlg = 0;
    x_org = x;
    y_org = y;
    md_org = mode;

    // The probe point is the centre of a 60-pixel box at num's position.
    wex = app.gchr_x[ply] + 30;
    wey = app.gchr_y[ply] + 30;

    // Bit 0x0080 makes the search a point test at (x, y) instead of num's full box, and bit
    // SYS_KEY_BUTTON_ON skips the warp check.
    if ((mode & 0x0080) != 0)
    {
      mode &= ~0x0080;
      ptOnly = 1;
    }

    if ((mode & SYS_KEY_BUTTON_ON) != 0)
    {
      mode &= ~SYS_KEY_BUTTON_ON;
      useOld = 1;
    }

    if ((sub == 0) && (useOld == 0))
    {
      j = gctrl_worp_hit_chk(app, num, x, y, 0);
      if (j >= 0)
      {
        if (app.gchr_char_type[num] == 1)
        {
          // A warp hit by a type 1 character is reported as SYS_KEY_BUTTON_ON instead of a warp
          // index.
          j = SYS_KEY_BUTTON_ON;
        }

        app.worp_ret = 1;

        return j;
      }
    }
    // Mode 1 scans upward from 0 and other modes scan downward, which decides which character wins
    // when several match.
    if (mode == 1)
    {
      j = 0;
      entd = 1;
      ents = app.eveChrCnt;
    }
    else
    {
      j = app.eveChrCnt - 1;
      entd = -1;
      ents = -1;
    }
    mex = x;
    mey = y;

    if (ptOnly == 0)
    {
      mex += (app.gchr_atr_size_x[num] - 1);
      mey += (app.gchr_atr_size_y[num] - 1);
    }

    scx = app.gchr_x[num] + (app.gchr_atr_size_x[num] / 2);
    scy = app.gchr_y[num] + (app.gchr_atr_size_y[num] / 2);

    if ((sub & 0x0001) != 0)
    {
      wex++;
    }
    else if ((sub & 0x0002) != 0)
    {
      wex--;
    }
    if ((sub & 0x0004) != 0)
    {
      wey++;
    }
    else if ((sub & 0x0008) != 0)
    {
      wey--;
    }

    do
    {
      // Skipped: num itself, the active player, the warp event character, dead characters, those
      // with KEY_DIR_18 bits, and type 14.
      if ((j != num) && (j != app.ply_act_num) && (j != app.worp_chr_idx) && gchr_chk_life(app, j) && (app.gchr_flg[j] & KEY_DIR_18) == 0 && app.gchr_char_type[j] != 14)
      {
        if (app.gchr_move_type[j] == 5)
        {
          // Move type 5 entries match when num's centre lies inside them, and only on the
          // top-level call.
          if ((sub == 0) && (scx >= app.gchr_x[j] && scx <= (app.gchr_x[j] + (app.gchr_atr_size_x[j] - 1)) && scy >= app.gchr_y[j] && scy <= app.gchr_y[j] + (app.gchr_atr_size_y[j] - 1)))
          {   // 条件合致
            return j;
          }
        }
        else if ((app.gchr_char_type[j] == 2) || (app.gchr_char_type[j] == 9) || (app.gchr_char_type[j] == 11) ||
      (app.gchr_char_type[j] == 12))
        {
          if (num < 2)
          {
            int wrx;
            int wsx = app.gchr_atr_size_x[j] / 2;
            wrx = app.gchr_x[j] + wsx;
            sdx = dx = wex - wrx;
            if (dx < 0)
            {
              dx *= -1;
            }
            int wsy = app.gchr_atr_size_y[j] / 2;
            int wry;
            wry = app.gchr_y[j] + wsy;
            sdy = dy = wey - wry;
            if (dy < 0)
            {
              dy *= -1;
            }
            // For the player pair (indices 0 and 1), the probe must lie strictly within half the
            // target's size on both axes.
            if ((dx < wsx) && (dy < wsy))
            { //押し戻らない場合面積の半分で判定が終わるのでココで抜ける。
              return j;
            }
            if (sub == 0)
            {
              if ((dx <= wsx) && (dy <= wsy))
              {
                // A probe exactly on an edge records the side it lies on, for example a centre at
                // 330 with half-size 30 and a probe at 300 gives flag 2. The retry then probes one
                // pixel further out, into a neighbour across that edge.
                if ((dx == wsx) || (dy == wsy))
                {
                  int bUpAl = -1;
                  if ((dx == wsx) && (dy == wsy))
                  {
                    if (sdx < 0)
                    {
                      tmpFlg |= 0x0002;
                    }
                    else
                    {
                      tmpFlg |= 0x0001;
                    }
                    if (sdy < 0)
                    {
                      tmpFlg |= 0x0008;
                    }
                    else
                    {
                      tmpFlg |= 0x0004;
                    }
                  }
                  else if (dx == wsx)
                  {
                    if (sdx < 0)
                    {
                      tmpFlg |= 0x0002;
                    }
                    else
                    {
                      tmpFlg |= 0x0001;
                    }
                  }
                  else if (sdy < 0)
                  {
                    tmpFlg |= 0x0008;
                  }
                  else
                  {
                    tmpFlg |= 0x0004;
                  }
                }
              }
              if (tmpFlg != 0)
              {
                if (sub == 0)
                {
                  k = gctrl_chr_idx_search_sub(app, num, (short)x_org, (short)y_org, md_org, tmpFlg);
                  // The neighbour is returned only if it differs from j; otherwise the flags are
                  // cleared and the scan goes on.
                  if ((k != -1) && (k != j))
                  {
                    return k;
                  }
                  tmpFlg = 0;
                }
              }
            }
          }
          else
          {
            if (sub == 0)
            {
              // Other characters use an inclusive point-in-box test with the same probe point.
              if ((wex >= app.gchr_x[j] && wex <= (app.gchr_x[j] + (app.gchr_atr_size_x[j] - 1)) && wey >= app.gchr_y[j] && wey <= app.gchr_y[j] + (app.gchr_atr_size_y[j] - 1)))
              {   // 条件合致
                return j;
              }
            }
          }
        }
        else
        {
          // All remaining types use an inclusive overlap between (x, y)..(mex, mey) and the
          // character's box.
          if ((x <= (app.gchr_x[j] + (app.gchr_atr_size_x[j] - 1))) && (mex >= app.gchr_x[j]) && (y <= (app.gchr_y[j] + (app.gchr_atr_size_y[j] - 1))) && (mey >= app.gchr_y[j]))
          {
            if (sub == 0)
            {
              return j;
            }
          }
        }
      }

      j += entd;
    } while (j != ents);

    return -1;
  }
  /// <summary>
  /// 最も近い敵キャラを求める
  /// </summary>
  /// <param name="app"></param>
  /// <param name="posX"></param>
  /// <param name="posY"></param>
  /// <param name="height"></param>
  /// <param name="disChk"></param>
  /// <returns></returns>
  private int near_mst_get(GameLib app, short posX, short posY, int height, short disChk)
  {
    // Bit 16 of height turns off the height match, and the low four bits give the height. The
    // distance is the Manhattan distance between top-left corners, so an enemy at (400, 300) seen
    // from (340, 240) is 120 away.
    int hit_idx, dis_sav, mask, dis, x, y;
    mask = height & 16;
    height &= 15;
    hit_idx = -1;
    dis_sav = int.MaxValue;
    // A positive disChk caps the search: only enemies strictly closer than it are returned.
    if (disChk > 0) dis_sav = disChk;

    //キャラクターの接近チェック
    for (int i = app.mst_idx_sta; i <= app.mst_idx_max; i++)
    {
      if (gchr_chk_life(app, i) && scroll_area_chk(app, app.gchr_x[i], app.gchr_y[i]) != 0 && chk_scr_area(app, i, app.gchr_x[i], app.gchr_y[i], 0, 0) && app.gchr_hp[i] > 0 && (app.gchr_char_type[i] == 1))
      {
        if ((mask == 0) && (app.gchr_height[i][(app.gchr_muki[i] & 3)] != height))
        {
          continue;
        }
        x = app.gchr_x[i] - posX;
        y = app.gchr_y[i] - posY;
        if (x < 0) x *= -1;
        if (y < 0) y *= -1;
        dis = x + y;
        // The strict comparison keeps the lower index when two enemies are at the same distance.
        if (dis_sav > dis)
        {
          dis_sav = dis;
          hit_idx = i;
        }
      }
    }

    return hit_idx;
  }

  /// <summary>
  /// キャラを判定
  /// </summary>
  /// <param name="app"></param>
  /// <param name="num">キャラ番号</param>
  /// <param name="muki">向き</param>
  /// <param name="chk">比較番号</param>
  /// <returns>キャラが見えたか</returns>
  private bool char_atr_chk(GameLib app, int num, int muki, int chk)
  {
    // キャラを判定
  	bool chr_flg = false;
    sbyte mag_flg = app.gchr_mtk_cnt[chk];

    // Sight needs chk's mtk counter and num's act counter both at 0, and equal heights on each
    // one's current facing. Direction 9999 skips the range test.
    if ((mag_flg == 0)
          && (app.gchr_act_cnt[num] == 0))
    {
      if (app.gchr_height[num][(app.gchr_muki[num] & 3)] != app.gchr_height[chk][(app.gchr_muki[chk] & 3)])
      {
        return false;
      }
      if (muki == 9999)
      {
        return true;
      }
      if (chr_wid_range_chk(app, num, chk, muki, 8) != 0)
      {
        return true;
      }
    }

    return chr_flg;
  }

  /// <summary>
  /// 指定したtarDis内に近い敵がいたかチェック
  /// </summary>
  /// <param name="app"></param>
  /// <param name="num"></param>
  /// <param name="tarDis"></param>
  /// <returns></returns>
  private int char_atr_chk2(GameLib app, int num, int tarDis)
  {
    // Returns the index of the first qualifying enemy within range, counting down from the highest
    // index. When none qualifies the loop runs out and returns -1.
    int chr_idx = app.eveChrCnt - 1;
    int i;
    for (i = chr_idx; i >= 0; i--)
    {
      // 敵じゃない
      if (app.gchr_char_type[i] != 1) continue;
      // 自分自身、主人公たちは除く
      if (i == num || i == app.ply_act_num || i == app.ply_sub_num) continue;

      // 同じ高さか
      if (app.gchr_height[i][(app.gchr_muki[i] & 3)] != app.gchr_height[num][(app.gchr_muki[num] & 3)]) continue;
      // カメラに映ってるか
      if (chk_scr_area(app, i, app.gchr_x[i], app.gchr_y[i], 0, 0) == false) continue;
      // 生きているか、描画されているか
      if (gchr_chk_life(app, i) == false || (app.gchr_flg[i] & KEY_DIR_18) != 0) continue;
      if (chr_wid_range_chk(app, num, i, 0x007f, tarDis) != 0) break;
    }
    return i;
  }


  /// <summary>
	/// スクロールの制御に必要な変数を初期化
  /// </summary> 
  /// <param name="app"></param>
  private void run_scr_work_clr(GameLib app)
  {
    // Resets per-frame scroll state; the two counters count down toward 0 and never go below it.
    app.spd_mul = 0;
    app.gchr_main_sub_flg = 0;

    if (app.scr_move_flg > 0)
    {
      app.scr_move_flg--;
    }

    if (app.move_add_lock > 0)
    {
      app.move_add_lock--;
    }

    // Main動作のためのクリア情報
    for (int i = 0; i < app.map_size_x; i++)
    {
      for (int j = 0; j < app.map_size_y; j++)
      {
        // Bit 0x2000 is dropped only on cells whose count is still 0, so the test must come before
        // the counts are zeroed below.
        if ((app.map_data[i][j] & 0x2000) != 0 && app.map_atr_cnt[i][j] == 0)
        {
          app.map_data[i][j] &= ~0x2000;
        }
        app.map_atr_cnt[i][j] = 0;
      }
    }
    app.map_top_obj_wind_flg = 0;

    //船の上下制御初期化
    ship_btn_ctrl_init(app);
  }
  /// <summary>
  /// Gives the facing that makes chr_id face ply_id, or -1 for flagged characters or images outside
  /// 0..57. Only 60x60 characters are turned; others keep their own facing.
  /// </summary>
  private int talk_dir_chk(GameLib app, int chr_id, int ply_id)
  {
    int set = -1;
    int dx, dy;
    int ax, ay;

    if (((app.gchr_flg[chr_id] & 0x0080) == 0) && (app.gchr_image_num[chr_id] >= 0) && (app.gchr_image_num[chr_id] <= 57))
    {
      if ((app.gchr_atr_size_x[chr_id] == 60) && (app.gchr_atr_size_y[chr_id] == 60))
      {
        ax = dx = app.gchr_x[chr_id] - app.gchr_x[ply_id];
        ay = dy = app.gchr_y[chr_id] - app.gchr_y[ply_id];
        if (ax < 0) ax *= -1;
        if (ay < 0) ay *= -1;

        // Only the larger axis is kept, and a tie goes to y. For example chr (420, 300) and player
        // (300, 330) give dx 120 and dy -30, so the result is 2. Equal positions give -1.
        if (ax > ay)
        {
          dy = 0;
        }
        else
        {
          dx = 0;
        }

        if (dx > 0)
        {
          set = 2;
        }
        else if (dx < 0)
        {
          set = 0;
        }

        if (dy > 0)
        {
          set = 1;
        }
        else if (dy < 0)
        {
          set = 3;
        }
      }
      else
      {
        set = app.gchr_muki[chr_id];
      }
    }

    return set;
  }

  /// <summary>
  /// 向いた方向に同じ速度分移動する（X）
  /// </summary>
  /// <param name="app"></param>
  /// <param name="muki"></param>
  /// <param name="spd"></param>
  /// <returns></returns>
  private int muki_spd_x_get(GameLib app, int muki, int spd)
  {
    int x = 0;

    // Directions 0 and 2 are ±x. Diagonals 4 and 7 have +x and 5 and 6 have -x, scaled by
    // 0xC000/0x10000 = 0.75 with truncation: a speed of 8 gives 6 and a speed of 3 gives 2.
    // Directions 1 and 3 give 0.
    switch (muki)
    {
      case 0:
        x = spd;
        break;
      case 2:
        x = 0 - spd;
        break;
      case 4:
      case 7:
        x = spd * 0xC000 / 0x10000;
        break;
      case 5:
      case 6:
        x = 0 - (spd * 0xC000 / 0x10000);
        break;
    }

    return x;
  }

  /// <summary>
  /// 向いた方向に同じ速度分移動する（Y）
  /// </summary>
  /// <param name="app"></param>
  /// <param name="muki"></param>
  /// <param name="spd"></param>
  /// <returns></returns>
  private int muki_spd_y_get(GameLib app, int muki, int spd)
  {
    int y = 0;

    // Directions 3 and 1 are ±y. Diagonals 6 and 7 have +y and 4 and 5 have -y, scaled by 0.75
    // like the x helper.
    switch (muki)
    {
      case 3:
        y = spd;
        break;
      case 1:
        y = 0 - spd;
        break;
      case 6:
      case 7:
        y = spd * 0xC000 / 0x10000;
        break;
      case 4:
      case 5:
        y = 0 - (spd * 0xC000 / 0x10000);
        break;
    }

    return y;
  }

  /// <summary>
  /// スイッチOFF床とON床の座標チェック
  /// </summary>
  /// <param name="app"></param>
  /// <param name="talk_id"></param>
  /// <param name="bk_talk_id"></param>
  /// <returns></returns>
  private int swt_on_off_chr_chk(GameLib app, int talk_id, int bk_talk_id)
  {
    int ret = 0;

    // Returns 1 only when both ids are set, their images are 66 and 67 in either order, and they
    // sit at exactly the same position.
    if (talk_id != -1 && bk_talk_id != -1)
    {
      if ((app.gchr_image_num[talk_id] == 66 && app.gchr_image_num[bk_talk_id] == 67) ||
          (app.gchr_image_num[talk_id] == 67 && app.gchr_image_num[bk_talk_id] == 66))
      {
        if ((app.gchr_x[talk_id] == app.gchr_x[bk_talk_id]) && (app.gchr_y[talk_id] == app.gchr_y[bk_talk_id]))
        {
          ret = 1;
        }
      }
    }

    return ret;
  }

  private bool hp_history_btn_chk(int mode)
  {
    bool ret = false;

    // Mode 0 reads Right Shift, mode 1 Left Shift, and mode 2 button 5 through
    // Input_GetButtonDown; any other mode returns false.
    if (mode == 0)
    {
      ret = xplay_key_down_chk(KeyCode.RightShift);
    }
    else if (mode == 1)
    {
      ret = xplay_key_down_chk(KeyCode.LeftShift);
    }
    else if (mode == 2) 
    {
      ret = Input_GetButtonDown(5);
    }

    return ret;
  }
  #endregion
}
