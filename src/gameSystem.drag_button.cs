/*
 * Turns per-frame finger positions into drag offsets, taps on a grid of key cells, or flicks
 * graded by speed, then uses that result to scroll a list of buttons by whole items plus a pixel
 * remainder. drag_ctrl is the lowest layer and is called once per frame by drag_button_ctrl, which
 * updates per-id arrays (top index, fixed-point flick speed, snap-correction offset) that
 * drag_button_draw_ctrl and the status checks read afterwards. A list's state comes from
 * drag_button_init or dram_roll_init, and every control method returns early while drag_set_flg
 * for the id is zero. After a flick the list keeps moving with a decaying speed, then a correction
 * offset steps it onto the nearest item boundary.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Xml.Serialization;

public partial class gameSystem
{
	private int[]	drag_end_x							= new int[3];
	private int[]	drag_end_y							= new int[3];
	private int[]	drag_idx								= new int[3];
	private int[]	drag_mode							= new int[3];
	private int[]	drag_set_flg							= new int[3];
	private int[]	drag_start_x							= new int[3];
	private int[]	drag_start_y							= new int[3];
	private int[]	drag_time							= new int[3];
	private int[]	drag_btn_add_idx						= new int[3];
	private int[]	drag_btn_add_posx					= new int[3];
	private int[]	drag_btn_add_posy					= new int[3];
	private int[]	drag_btn_addx						= new int[3];
	private int[]	drag_btn_addy						= new int[3];
	private int[]	drag_btn_gyo							= new int[3];
	private int[]	drag_btn_hosei_addx					= new int[3];
	private int[]	drag_btn_hosei_addy					= new int[3];
	private int[]	drag_btn_hoseix						= new int[3];
	private int[]	drag_btn_hoseiy						= new int[3];
	private int[]	drag_btn_idx							= new int[3];
	private int[]	drag_btn_mode						= new int[3];
	private int[]	drag_btn_retu						= new int[3];
	private int[]	drag_btn_spdx						= new int[3];
	private int[]	drag_btn_spdy						= new int[3];
	private int[]	drag_btn_stat						= new int[3];
	private int[]	drag_btn_width						= new int[3];
	private int[]	drag_key_area_addx					= new int[3];
	private int[]	drag_key_area_addy					= new int[3];
	private int[]	drag_key_area_xlen					= new int[3];
	//ドラッグ管理
	/*---------------------------------------------------------
	 * work   :ドラッグの座標取得
	 * in     :drag_id	ドラッグ管理番号
	 *        flick_on	ドラッグしてフリックしたかどうかチェックフラグ
	 *        flick_time	フリック判定時間
	 *        dist		移動を判定する距離
	 * out    :*move_add_pos_x	移動末端座標（開始からの移動量）
	 *         *move_add_pos_y
	 *         *key_on_area
	 *         *move_ofs_x		移動末端座標の実座標
	 *         *move_ofs_y
	 * return :０：ドラッグ動作なし
	 *         KEY_DIR_5：移動キー入力でドラッグを解除した
	 *         KEY_DIR_4：キー領域をタップした（*key_on_areaに番号）
	 *        （斜めフリックは移動量の大きい方だけが判定されます）
	 *         １：ドラッグ中
	 *         ２～５：X座標が増える方向へフリックした（速さで＋０～３）
	 *         ６～９：Y座標が減る方向へフリックした（速さで＋０～３）
	 *         １０～１３：X座標が減る方向へフリックした（速さで＋０～３）
	 *         １４～１７：Y座標が増える方向へフリックした（速さで＋０～３）
	 *----------------------------------------------------------*/
	public int drag_ctrl( int drag_id, out int move_add_pos_x, out int move_add_pos_y, out int key_on_area, out int move_ofs_x, out int move_ofs_y, bool flick_on, int flick_time, int dist )
	{
		int		i, j, work, work2, work3, area_wh, area_ht, area_x, area_y;
		int		type = 0;
				// Every output gets a "nothing" value first so each early return leaves them
				// defined; -1 in key_on_area and the offsets means no tap and no position.
				move_add_pos_x = 0;
				move_add_pos_y = 0;
				key_on_area = -1;
				move_ofs_x = -1;
				move_ofs_y = -1;

		if( drag_set_flg[drag_id] == 0 )return( 0 );
		// drag_wait counts down one per call, and input is ignored until it reaches zero.
		if( drag_wait[drag_id] > 0 ){ drag_wait[drag_id]--; return( 0 ); }

		area_x = drag_area_x[drag_id];
		area_y = drag_area_y[drag_id];
		area_wh = drag_area_wh[drag_id];
		area_ht = drag_area_ht[drag_id];
		// The second rectangle is a looser area: a finger that is already bound to this drag may
		// count as touching inside it even when it started outside the main area.
		work = drag_area_x2[drag_id];
		work2 = drag_area_y2[drag_id];
		work3 = drag_area_wh2[drag_id];
		int work4 = drag_area_ht2[drag_id];
		drag_reset_flg[drag_id] = 0;

//移動キー入力があればドラッグを解除する
		if( ( gameLibWork.joy & DEF_KEY_MOVE ) != 0 ){
			// A move key cancels any drag in progress and clears its state so the next touch
			// starts from scratch.
			drag_start_x[drag_id] = -1;
			drag_start_y[drag_id] = -1;
			drag_idx[drag_id] = -1;
			drag_mode[drag_id] = 0;
			drag_time[drag_id] = 0;
			return KEY_DIR_5;
		}

//何かをいずれかの指が触れているか調べる（区画条件を満たしていなければダメにしない）（今選択している指は除く、区画条件が満たされていれば区画外でもいい）
		for( i=0;i<3;i++ ){
			// A slot counts only while it has a current position and last_touch_pos_x is -1; the
			// flick branch later reads last_touch_pos for the same finger once it no longer counts
			// here.
			if( touch_pos_x[i] != -1 && last_touch_pos_x[i] == -1 ){
				//すでにドラッグ中の場合は、その指以外は無視する
				if( drag_idx[drag_id] == -1 || drag_idx[drag_id] == i ){
					//今回指がタッチした座標が、ドラッグ操作領域内なら条件を満たす
					if( first_touch_pos_x[i] > area_x && first_touch_pos_x[i] < area_x + area_wh && first_touch_pos_y[i] > area_y && first_touch_pos_y[i] < area_y + area_ht ){
						break;
					}
					//ドラッグ中なら、今回指がタッチした座標が区画内でも条件を満たす
					if( drag_idx[drag_id] != -1 && touch_pos_x[i] > work && touch_pos_x[i] < work + work3 && touch_pos_y[i] > work2 && touch_pos_y[i] < work2 + work4 ){
						break;
					}
				}
			}
		}
		// The first qualifying finger is bound to the drag; drag_time is capped at 100 and acts as
		// the hold length that the flick test compares with flick_time.
		if( i < 3 ){
			drag_idx[drag_id] = i;
			if( drag_time[drag_id] < 100 )drag_time[drag_id]++;
//ドラッグ中の座標を取ってでてきちゃいますぜ
			work3 = touch_pos_x[i];
			work4 = touch_pos_y[i];
			drag_end_x[drag_id] = work3;
			drag_end_y[drag_id] = work4;
			move_ofs_x = work3 - area_x;
			move_ofs_y = work4 - area_y;
			// On the first frame only the start point is recorded, so both move amounts stay 0.
			if( drag_start_x[drag_id] == -1 ){
				drag_start_x[drag_id] = work3;
				drag_start_y[drag_id] = work4;
			} else {
				move_add_pos_x = work3 - drag_start_x[drag_id];
				move_add_pos_y = work4 - drag_start_y[drag_id];

//ドラッグモードかどうか調べる（一定距離以上動くまでは移動量を０にする）
				if( drag_mode[drag_id] == 0 ){
					// Until the finger is get_distance >= dist away from the start, the move
					// amounts are forced to 0 so a small wobble during a tap does not scroll; once
					// reached, drag_mode stays 1 until release.
					if( get_distance( drag_start_x[drag_id], drag_start_y[drag_id], work3, work4 ) >= dist ){
						drag_mode[drag_id] = 1;
					} else {
						move_add_pos_x = 0;
						move_add_pos_y = 0;
					}
				}
			}
			// Returns 0 while under the distance threshold and 1 once dragging.
			type = drag_mode[drag_id];
		} else {
//ドラッグ開始位置チェック
			if( drag_mode[drag_id] == 0 && drag_start_x[drag_id] != -1 ){
			//単発キー判定
				move_ofs_x = drag_end_x[drag_id] - area_x;
				move_ofs_y = drag_end_y[drag_id] - area_y;

				// Cell j sits at column j % xlen and row j / xlen, spaced by addx/addy and sized
				// width by height, offset from the area by ofx/ofy; xlen must be non-zero. With
				// xlen 3, cell 4 is column 1, row 1. The first cell containing the end point wins,
				// edges excluded.
				if( drag_key_area_max[drag_id] > 0 ){
					area_x = area_x + drag_key_area_ofx[drag_id];
					area_y = area_y + drag_key_area_ofy[drag_id];

					i = drag_key_area_max[drag_id];
					for( j=0; j<i; j++ ){
						if( drag_end_x[drag_id] > area_x + ( j % drag_key_area_xlen[drag_id] ) * drag_key_area_addx[drag_id] &&
							drag_end_x[drag_id] < area_x + ( j % drag_key_area_xlen[drag_id] ) * drag_key_area_addx[drag_id] + drag_key_area_width[drag_id] &&
							drag_end_y[drag_id] > area_y + ( j / drag_key_area_xlen[drag_id] ) * drag_key_area_addy[drag_id] &&
							drag_end_y[drag_id] < area_y + ( j / drag_key_area_xlen[drag_id] ) * drag_key_area_addy[drag_id] + drag_key_area_height[drag_id] ){
							key_on_area = j;
							break;
						}
					}
					// A tap that hits no cell returns 0.
					if( key_on_area >= 0 )type = KEY_DIR_4;
				}
			} else if( flick_on && drag_time[drag_id] < flick_time && drag_mode[drag_id] == 1 ){
		//フリック判定
				for( i=0;i<3;i++ ){
					// Finds the bound finger's slot, which must now have a last position to
					// measure the flick against.
					if( last_touch_pos_x[i] != -1 && drag_idx[drag_id] == i ){
						break;
					}
				}
				if( i < 3 ){
			//最後に指がタッチした場所がドラッグ開始場所から動いているか調べる
					work = drag_start_x[drag_id] - last_touch_pos_x[i];
					if( work < 0 )work*=-1;
					work2 = drag_start_y[drag_id] - last_touch_pos_y[i];
					if( work2 < 0 )work2*=-1;
			//調整分があれば調整
					if( drag_sub_dist_x[drag_id] != 0 ){
						work = work - drag_sub_dist_x[drag_id];
					}
					if( drag_sub_dist_y[drag_id] != 0 ){
						work2 = work2 - drag_sub_dist_y[drag_id];
					}
					// The axis with the larger distance decides, ties go to X. X gives 10, or 2
					// when the finger moved toward larger X; Y gives 6, or 14 toward larger Y.
					// Bonus: +3 over 100, +2 over 70, +1 over KEY_DIR_16. From x=300 to x=180 the
					// distance is 120, toward smaller X, so 10+3 = 13.
					if( work > KEY_DIR_6 || work2 > KEY_DIR_6 ){
						if( work >= work2 ){
							type = 10;
							if( drag_start_x[drag_id] -last_touch_pos_x[i] < 0 )type = 2;
							if( work > 100 ) type += 3;
							else if( work > 70 ) type += 2;
							else if( work > KEY_DIR_16 ) type += 1;
						} else {
							type = 6;
							if( drag_start_y[drag_id] -last_touch_pos_y[i] < 0 )type = 14;
							if( work2 > 100 ) type += 3;
							else if( work2 > 70 ) type += 2;
							else if( work2 > KEY_DIR_16 ) type += 1;
						}
					}
				}
				// The drag amount is returned with a flick as well, so the caller knows where the
				// list was when the finger lifted.
				move_add_pos_x = drag_end_x[drag_id] - drag_start_x[drag_id];
				move_add_pos_y = drag_end_y[drag_id] - drag_start_y[drag_id];
			} else if( drag_mode[drag_id] == 1 ){
				// A drag released without a flick returns type 0 with its final amounts, which the
				// caller uses to snap.
				move_add_pos_x = drag_end_x[drag_id] - drag_start_x[drag_id];
				move_add_pos_y = drag_end_y[drag_id] - drag_start_y[drag_id];
				move_ofs_x = drag_end_x[drag_id] - area_x;
				move_ofs_y = drag_end_y[drag_id] - area_y;
			}

			// Every release clears the drag, whichever branch ran.
			drag_idx[drag_id] = -1;
			drag_time[drag_id] = 0;
			drag_start_x[drag_id] = -1;
			drag_start_y[drag_id] = -1;
			drag_sub_dist_x[drag_id] = 0;
			drag_sub_dist_y[drag_id] = 0;
			drag_mode[drag_id] = 0;
		}
		return( type );
	}

	/*---------------------------------------------------------
	 * work   :ドラッグボタン初期化
	 * in     :drag_id	ドラッグ管理番号
	 *          mode		ドラッグ方向
	 *          width		ボタンの幅
	 *          height	ボタンの高さ
	 *          list_all_num	ボタンのリスト総数
	 *          dsp_max	最大表示数
	 *          retu		列数
	 *          idx		表示させる先頭ボタンの番号
	 *----------------------------------------------------------*/
	void drag_button_init( int drag_id, int mode, int width, int height, int list_all_num, int dsp_max, int retu, int idx )
	{
		// Stores the grid shape (dsp_max as visible rows, retu as columns) and zeroes every speed,
		// offset and correction so the list starts at rest with idx as its top item.
		drag_btn_mode[drag_id] = mode;
		drag_btn_width[drag_id] = width;
		drag_btn_height[drag_id] = height;
		drag_btn_list_all_num[drag_id] = list_all_num;
		drag_btn_retu[drag_id] = retu;
		drag_btn_gyo[drag_id] = dsp_max;
		drag_btn_stat[drag_id] = 0;
		drag_btn_idx[drag_id] = idx;
		drag_btn_add_idx[drag_id] = 0;
		drag_btn_spdx[drag_id] = 0;
		drag_btn_spdy[drag_id] = 0;
		drag_btn_addx[drag_id] = 0;
		drag_btn_addy[drag_id] = 0;
		drag_btn_hoseix[drag_id] = 0;
		drag_btn_hoseiy[drag_id] = 0;
		drag_btn_hosei_addx[drag_id] = 0;
		drag_btn_hosei_addy[drag_id] = 0;
		drag_btn_add_posx[drag_id] = 0;
		drag_btn_add_posy[drag_id] = 0;
	}

	void drag_button_idx_chk( int drag_id, int list_start )
	{
		if( drag_set_flg[drag_id] == 0 )return;

		// Takes the caller's list_start only while the list is fully at rest, so an outside jump
		// never fights a drag, flick or correction.
		if( drag_btn_stat[drag_id] == 0 &&
			drag_btn_spdx[drag_id] == 0 &&
			drag_btn_spdy[drag_id] == 0 &&
			drag_btn_hoseix[drag_id] == 0 &&
			drag_btn_hoseiy[drag_id] == 0 &&
			list_start != drag_btn_idx[drag_id] ){
			drag_btn_idx[drag_id] = list_start;
		}
	}

	int drag_button_stat_chk( int drag_id )
	{
		int ret = 0;
		if( drag_set_flg[drag_id] == 0 )return 0;

		// && binds tighter than ||: status counts only when non-zero and not a key tap, while any
		// speed or correction counts on its own. Returns 1 while the list is moving.
		if( drag_btn_stat[drag_id] != 0 &&
			drag_btn_stat[drag_id] != KEY_DIR_4 ||
			drag_btn_spdx[drag_id] != 0 ||
			drag_btn_spdy[drag_id] != 0 ||
			drag_btn_hoseix[drag_id] != 0 ||
			drag_btn_hoseiy[drag_id] != 0 ){
			ret = 1;
		}
		return ret;
	}


	/*---------------------------------------------------------
	 * work   :ドラッグボタン制御
	 * in     :drag_id	ドラッグ管理番号
	 *         flick_on	フリック判定を行うかどうか（１：行う）
	 *         list_start	動かす前の現在位置
	 *         list_idx		指定位置
	 *         dist			移動判定する距離
	 * out    :list_start現在位置
	 * return :ドラッグボタンの番号
	 *----------------------------------------------------------*/
	int drag_button_ctrl( int drag_id, ref int list_start, ref int list_idx, bool flick_on, int dist )
	{
		int i, j, k, x, y, type;
		int work, work2, work3, work4, work5, work6;
		int pos_x, pos_y, abs_val, abs_add;
		int ret = -1;
		int hour = 0;
		int move_flg = 0;
		int mukou = 0;
		int ukay = 0;

		if( drag_set_flg[drag_id] == 0 )return -1;

		// work is button width, work2 height, work3 item count, work4 columns and work5 visible
		// rows; the rest of the method uses these names.
		work = drag_btn_width[drag_id];
		work2 = drag_btn_height[drag_id];
		work3 = drag_btn_list_all_num[drag_id];
		work4 = drag_btn_retu[drag_id];
		work5 = drag_btn_gyo[drag_id];
		drag_btn_stat[drag_id] = 0;
		// Flick time is fixed at 7 frames; x and y receive the drag amount and j the tapped cell.
		type = drag_ctrl( drag_id, out x, out y, out j, out k, out work6, flick_on, 7, dist );

	//移動の必要がない場合や範囲外のキーの場合は何もしない
		if( ( type == KEY_DIR_5 && drag_btn_hoseix[drag_id] == 0 && drag_btn_hoseiy[drag_id] == 0 ) ||
			work3 <= work5 * work4 && type != KEY_DIR_4 ||
			type == KEY_DIR_4 && drag_btn_idx[drag_id] + j >= work3 ){
			return -1;
		}

		// A move key with a correction pending is handled as a frame with no input so the
		// correction can finish.
		if( type == KEY_DIR_5 )type = 0;
		drag_btn_stat[drag_id] = type;
		i = 0;

		if( drag_btn_spdx[drag_id] != 0 || drag_btn_spdy[drag_id] != 0 ){
		//加速移動中にドラッグ操作した場合は、その位置に合わせたMAX・MINに移動する
			if( drag_start_x[drag_id] != -1 || drag_start_y[drag_id] != -1 ){
				move_flg = 1;
				hour = 1;
				mukou = drag_btn_addx[drag_id];
				ukay = drag_btn_addy[drag_id];
				drag_btn_spdx[drag_id] = 0;
				drag_btn_spdy[drag_id] = 0;
				drag_btn_addx[drag_id] = 0;
				drag_btn_addy[drag_id] = 0;
			} else if( drag_btn_spdx[drag_id] != 0 ){
				// Speed is fixed-point times 65535: each frame adds speed/65535 pixels and decays
				// to 85%. Starting at 40 px it adds 40, 34, 28 and so on until under 5 px per
				// frame.
				drag_btn_addx[drag_id] = drag_btn_addx[drag_id] + drag_btn_spdx[drag_id]/65535;
				drag_btn_spdx[drag_id] = drag_btn_spdx[drag_id] * 85 / 100;
				x = drag_btn_addx[drag_id];
				// On stopping, the offset becomes whole items plus a remainder, snapping toward
				// the nearer boundary. Width 100, pos_x -250: idx += 2, remainder 50 is not over
				// half, so offset -50 steps +10. At -270 the remainder 70 is over half: idx += 3
				// and offset 30 steps -10.
				if( drag_btn_spdx[drag_id]/65535 < 5 && drag_btn_spdx[drag_id]/65535 > -5 ){
					drag_btn_addx[drag_id] = 0;
					drag_btn_spdx[drag_id] = 0;
					pos_x = x;
					x = 0;
					if( pos_x < 0 && drag_btn_idx[drag_id] < work3 - work5 ){
						drag_btn_idx[drag_id] += (pos_x*-1)/work;
						// Past the last top index (count minus visible) it clamps there with no
						// correction.
						if( drag_btn_idx[drag_id] > work3 - work5 ){
							drag_btn_idx[drag_id] = work3 - work5;
						} else {
							if( (pos_x*-1)%work > work/2 ){
								drag_btn_idx[drag_id]++;
								pos_x = work+pos_x%work;
								drag_btn_hosei_addx[drag_id] = -10;
							} else {
								drag_btn_hosei_addx[drag_id] = 10;
							}
							drag_btn_hoseix[drag_id] = pos_x%work;
							x = drag_btn_hoseix[drag_id];
							move_flg = 1;
						}
					} else if( pos_x > 0 && drag_btn_idx[drag_id] > 0 ){
						// Moving back toward the start. Width 100, pos_x 130: idx += -1-1 = -2,
						// pos_x = 30-100 = -70; 70 is over half, so idx rises by one and offset 30
						// steps -10, a net move of one item.
						drag_btn_idx[drag_id] += (pos_x*-1)/work-1;
						pos_x = pos_x%work-work;
						if( drag_btn_idx[drag_id] < 0 ){
							drag_btn_idx[drag_id] = 0;
						} else {
							if( (pos_x*-1)%work > work/2 ){
								drag_btn_idx[drag_id]++;
								pos_x = work+pos_x%work;
								drag_btn_hosei_addx[drag_id] = -10;
							} else {
								drag_btn_hosei_addx[drag_id] = 10;
							}
							drag_btn_hoseix[drag_id] = pos_x%work;
							x = drag_btn_hoseix[drag_id];
							move_flg = 1;
						}
					}
				} else {
					move_flg = 1;
				}
			} else {
				// Vertical flick: same decay, but the shift is counted in rows of work4 items.
				drag_btn_addy[drag_id] = drag_btn_addy[drag_id] + drag_btn_spdy[drag_id]/65535;
				drag_btn_spdy[drag_id] = drag_btn_spdy[drag_id] * 85 / 100;
				y = drag_btn_addy[drag_id];
				if( drag_btn_spdy[drag_id]/65535 < 5 && drag_btn_spdy[drag_id]/65535 > -5 ){
					// The last speed in pixels, made positive and at least 1, becomes the
					// correction step.
					int wari = drag_btn_spdy[drag_id]/65535;
					if( wari < 0 ){
						wari*=-1;
					} else if( wari == 0 ){
						wari = 1;
					}
					drag_btn_addy[drag_id] = 0;
					drag_btn_spdy[drag_id] = 0;
					pos_y = y;
					y = 0;
					if( pos_y < 0 && drag_btn_idx[drag_id] < work3 - work4*work5 ){
						// Forward always lands one row past the rows covered. Height 80, pos_y
						// -100: one row from the division plus one more, and offset 80-20 = 60
						// steps back by the speed.
						drag_btn_idx[drag_id] += ((pos_y*-1)/work2)*work4;
						if( drag_btn_idx[drag_id] > work3 - work4*work5 ){
							drag_btn_idx[drag_id] = work3 - work4*work5;
						} else {
							drag_btn_idx[drag_id] += work4;
							pos_y = work2+pos_y%work2;
							drag_btn_hosei_addy[drag_id] = -wari;
							drag_btn_hoseiy[drag_id] = pos_y%work2;
							y = drag_btn_hoseiy[drag_id];
						}
						move_flg = 1;
					} else if( pos_y > 0 && drag_btn_idx[drag_id] > 0 ){
						// Height 80, pos_y 100: idx drops by two rows and offset -60 steps
						// forward, so the net move is one row back.
						drag_btn_idx[drag_id] += ((pos_y*-1)/work2)*work4-work4;
						pos_y = pos_y%work2-work2;
						if( drag_btn_idx[drag_id] < 0 ){
							drag_btn_idx[drag_id] = 0;
						} else {
							drag_btn_hosei_addy[drag_id] = wari;
							drag_btn_hoseiy[drag_id] = pos_y%work2;
							y = drag_btn_hoseiy[drag_id];
						}
						move_flg = 1;
					}
				} else {
					move_flg = 1;
				}
			}
		} else if( drag_btn_hoseix[drag_id] != 0 || drag_btn_hoseiy[drag_id] != 0 ){
		//補正移動中にドラッグ操作した場合は、その位置に合わせた補正移動にする
			if( drag_start_x[drag_id] != -1 || drag_start_y[drag_id] != -1 ){
				move_flg = 1;
				hour = 2;
				mukou = drag_btn_hoseix[drag_id];
				ukay = drag_btn_hoseiy[drag_id];
				drag_btn_hoseix[drag_id] = 0;
				drag_btn_hoseiy[drag_id] = 0;
				drag_btn_hosei_addx[drag_id] = 0;
				drag_btn_hosei_addy[drag_id] = 0;
			} else {
				if( drag_btn_hoseix[drag_id] != 0 ){
					// X correction steps 10 pixels a frame and ends once under 10 or at a full
					// item width; 30 goes 20, 10, 0.
					drag_btn_hoseix[drag_id] = drag_btn_hoseix[drag_id] + drag_btn_hosei_addx[drag_id];
					abs_val = drag_btn_hoseix[drag_id];
					if( abs_val < 0 )abs_val*=-1;
					if( abs_val < 10 || abs_val >= work ){
						drag_btn_hoseix[drag_id] = 0;
						drag_btn_hosei_addx[drag_id] = 0;
					}
					x = drag_btn_hoseix[drag_id];
					move_flg = 1;
				}
				if( drag_btn_hoseiy[drag_id] != 0 ){
					drag_btn_hoseiy[drag_id] = drag_btn_hoseiy[drag_id] + drag_btn_hosei_addy[drag_id];
					abs_val = drag_btn_hoseiy[drag_id];
					if( abs_val < 0 )abs_val*=-1;
					abs_add = drag_btn_hosei_addy[drag_id];
					if( abs_add < 0 )abs_add *= -1;
					// Y correction ends once the offset is smaller than its step or reaches a full
					// row height.
					if( abs_val < abs_add || abs_val >= work2 ){
						drag_btn_hoseiy[drag_id] = 0;
						drag_btn_hosei_addy[drag_id] = 0;
					}
					y = drag_btn_hoseiy[drag_id];
					move_flg = 1;
				}
			}
		} else if( type == 0 ){
			if( x != 0 || y != 0 ){
				pos_x = x;
				pos_y = y;
				x = 0;
				y = 0;
				if( drag_btn_mode[drag_id] == 0 ){
					if( pos_x < 0 && drag_btn_idx[drag_id] < work3 - work5 ){
						drag_btn_idx[drag_id] += (pos_x*-1)/work;
						if( drag_btn_idx[drag_id] > work3 - work5 ){
							drag_btn_idx[drag_id] = work3 - work5;
						} else {
							if( (pos_x*-1)%work > work/2 ){
								drag_btn_idx[drag_id]++;
								pos_x = work+pos_x%work;
								drag_btn_hosei_addx[drag_id] = -10;
							} else {
								drag_btn_hosei_addx[drag_id] = 10;
							}
							drag_btn_hoseix[drag_id] = pos_x%work;
							x = drag_btn_hoseix[drag_id];
							move_flg = 1;
						}
					} else if( pos_x > 0 && drag_btn_idx[drag_id] > 0 ){
						drag_btn_idx[drag_id] += (pos_x*-1)/work-1;
						pos_x = pos_x%work-work;
						if( drag_btn_idx[drag_id] < 0 ){
							drag_btn_idx[drag_id] = 0;
						} else {
							if( (pos_x*-1)%work > work/2 ){
								drag_btn_idx[drag_id]++;
								pos_x = work+pos_x%work;
								drag_btn_hosei_addx[drag_id] = -10;
							} else {
								drag_btn_hosei_addx[drag_id] = 10;
							}
							drag_btn_hoseix[drag_id] = pos_x%work;
							x = drag_btn_hoseix[drag_id];
							move_flg = 1;
						}
					}
				} else {
					if( pos_y < 0 && drag_btn_idx[drag_id] < work3 - work5*work4 ){
						drag_btn_idx[drag_id] += ((pos_y*-1)/work2)*work4;
						if( drag_btn_idx[drag_id] > work3 - work5*work4 ){
							drag_btn_idx[drag_id] = work3 - work5*work4;
						} else {
							drag_btn_idx[drag_id] += work4;
							pos_y = work2+pos_y%work2;
							drag_btn_hosei_addy[drag_id] = -10;
							drag_btn_hoseiy[drag_id] = pos_y%work2;
							y = drag_btn_hoseiy[drag_id];
							move_flg = 1;
						}
					} else if( pos_y > 0 && drag_btn_idx[drag_id] > 0 ){
						drag_btn_idx[drag_id] += ((pos_y*-1)/work2)*work4-work4;
						pos_y = pos_y%work2-work2;
						if( drag_btn_idx[drag_id] < 0 ){
							drag_btn_idx[drag_id] = 0;
						} else {
							drag_btn_hosei_addy[drag_id] = 10;
							drag_btn_hoseiy[drag_id] = pos_y%work2;
							y = drag_btn_hoseiy[drag_id];
							move_flg = 1;
						}
					}
				}
			}
		} else if( type >= 2 && type <= KEY_DIR_3 ){
		//なめポチモードにして、今いる位置に合わせて値を補正する。
			move_flg = 3;
		} else if( type == 1 ){
		//スワイプモードにして、今いる位置に合わせて値を補正する。
			move_flg = 2;
		} else if( type == KEY_DIR_4 ){
		//キー入力検索
			ret = j;
		}

		// The held offset is folded into the top index, and its negated remainder goes to
		// drag_ctrl_start_pos_set; the status copies drag_mode.
		if( hour != 0 ){
			pos_x = mukou;
			pos_y = ukay;
			move_flg = 1;
			if( drag_btn_mode[drag_id] == 0 ){
				drag_btn_idx[drag_id] = drag_btn_idx[drag_id] + (pos_x*-1)/work;
				x = pos_x%work;
				drag_ctrl_start_pos_set( drag_id, x*-1, 0 );
			} else {
				drag_btn_idx[drag_id] += ((pos_y*-1)/work2)*work4;
				y = pos_y%work2;
				drag_ctrl_start_pos_set( drag_id, 0, y*-1 );
			}
			drag_btn_stat[drag_id] = drag_mode[drag_id];
		}

		// Splits the offset into an item shift i and a remainder. Width 100: x -230 gives i 2 and
		// x -30; x 130 gives i -2 and x -70, so two items earlier are drawn shifted -70.
		if( move_flg != 0 ){
			pos_x = x;
			pos_y = y;
			if( drag_btn_mode[drag_id] == 0 ){
				i = 0;
				if( x < 0 ){
					i = (x*-1)/work;
					x = x%work;
					// At either end the shift clamps and any speed stops; while dragging, the
					// start point moves by the offset so it equals the current finger position,
					// and pulling past the end builds up no hidden distance.
					if( drag_btn_idx[drag_id] +i >= work3 - work5 ){
						x = 0;
						drag_btn_idx[drag_id] = work3 - work5;
						i = 0;
						drag_btn_addx[drag_id] = 0;
						drag_btn_spdx[drag_id] = 0;
						if( move_flg == 2 ){
							drag_start_x[drag_id] = pos_x + drag_start_x[drag_id];
							drag_start_y[drag_id] = pos_y + drag_start_y[drag_id];
						}
					}
				} else if( x > 0 ){
					i = (x*-1)/work-1;
					x = x%work-work;
					if( drag_btn_idx[drag_id] +i < 0 ){
						x = 0;
						drag_btn_idx[drag_id] = 0;
						i = 0;
						drag_btn_addx[drag_id] = 0;
						drag_btn_spdx[drag_id] = 0;
						if( move_flg == 2 ){
							drag_start_x[drag_id] = pos_x + drag_start_x[drag_id];
							drag_start_y[drag_id] = pos_y + drag_start_y[drag_id];
						}
					}
				}
				if( type >= 10 && type <= KEY_DIR_SC_DN ){
					// The level (0 to 3) adds 0, 10, 20 or 30 to KEY_DIR_6 pixels per frame;
					// smaller-X flicks get negative speed, and motion starts from the current drag
					// offset.
					drag_btn_spdx[drag_id] = -(KEY_DIR_6 + (type-10)*10)*65535;
					drag_btn_addx[drag_id] = pos_x;
				} else if( type>=2 && type<=5 ){
					drag_btn_spdx[drag_id] = (KEY_DIR_6 + (type-2)*10)*65535;
					drag_btn_addx[drag_id] = pos_x;
				}
			} else {
				i = 0;
				if( y < 0 ){
					i = (y*-1)/work2*work4;
					y = y%work2;
					// The item count is rounded up to whole rows: 7 items in 3 columns gives 9,
					// and with 2 visible rows the highest top index is 9-6 = 3.
					int ttt = ( work3 + (work4-1) ) / work4 * work4;
					if( drag_btn_idx[drag_id] +i >= ttt - work5*work4 ){
						y = 0;
						drag_btn_idx[drag_id] = ttt - work5*work4;
						i = 0;
						drag_btn_addy[drag_id] = 0;
						drag_btn_spdy[drag_id] = 0;
						if( move_flg == 2 ){
							drag_start_x[drag_id] = pos_x + drag_start_x[drag_id];
							drag_start_y[drag_id] = pos_y + drag_start_y[drag_id];
						}
					}
				} else if( y > 0 ){
					i = (y*-1)/work2*work4-work4;
					y = y%work2-work2;
					if( drag_btn_idx[drag_id] +i < 0 ){
						y = 0;
						drag_btn_idx[drag_id] = 0;
						i = 0;
						drag_btn_addy[drag_id] = 0;
						drag_btn_spdy[drag_id] = 0;
						if( move_flg == 2 ){
							drag_start_x[drag_id] = pos_x + drag_start_x[drag_id];
							drag_start_y[drag_id] = pos_y + drag_start_y[drag_id];
						}
					}
				}
				// 6 to 9 scroll with negative Y speed and 14 up to KEY_DIR_3 with positive,
				// levelled like X.
				if( type >= 6 && type <= 9 ){
					drag_btn_spdy[drag_id] = -(KEY_DIR_6 + (type-6)*10)*65535;
					drag_btn_addy[drag_id] = pos_y;
				} else if( type >= 14 && type <= KEY_DIR_3 ){
					drag_btn_spdy[drag_id] = (KEY_DIR_6 + (type-14)*10)*65535;
					drag_btn_addy[drag_id] = pos_y;
				}
			}
		}
	//機能終了・拡張へ
		list_start = drag_btn_idx[drag_id];

		// At rest, list_idx is moved by whole rows into the visible window. With 2 columns, 3 rows
		// and top 4: index 1 becomes 4+1%2 = 5, and index 12 becomes 12-((12-10)/2+1)*2 = 8.
		if( x == 0 && y == 0 ){
			if( list_idx < list_start + i ){
				list_idx = list_start + i + list_idx%work4;
			} else if( list_idx >= list_start + i + work5*work4 ){
				list_idx = list_idx - ( ( list_idx - ( list_start + i + work5*work4 ) ) / work4 + 1 ) * work4;
			}
		}

		// These three values are read back by drag_button_draw_ctrl.
		drag_btn_add_idx[drag_id] = i;
		drag_btn_add_posx[drag_id] = x;
		drag_btn_add_posy[drag_id] = y;
		return ret;
	}

	int drag_button_draw_ctrl( int drag_id, ref int x, ref int y, ref int list_start )
	{
		int		c, d;
		int		rt = 0;

		if( drag_set_flg[drag_id] == 0 )return 0;

		d = c = 0;
		// Only the offset on the list's scroll axis is applied. While dragging or moving, the
		// caller's position and first item (top index plus shift) are updated and 1 is returned;
		// otherwise nothing changes and 0 is returned.
		if( drag_btn_stat[drag_id] == 1 ||
			drag_btn_spdx[drag_id] != 0 ||
			drag_btn_spdy[drag_id] != 0 ||
			drag_btn_hoseix[drag_id] != 0 ||
			drag_btn_hoseiy[drag_id] != 0 ){
			if( drag_btn_mode[drag_id] == 0 ){
				c = drag_btn_add_posx[drag_id];
			} else {
				d = drag_btn_add_posy[drag_id];
			}
			rt = 1;
		}
		if( rt != 0 || drag_btn_stat[drag_id] == 1 ){
			x = x+c;
			y = y+d;
			list_start = drag_btn_idx[drag_id] + drag_btn_add_idx[drag_id];
			return 1;
		}
		return 0;
	}



//ダイヤルタイプリスト----------------------------
	void dram_roll_init( int drag_id, int mode,
					  int dram_width, int dram_height,
					  short[] dram_list, string[] dram_str_list, short[] dram_icon_list,
					  int width, int height, int list_all_num, int dsp_max, int idx, int select_idx )
	{
		int i, j;
		int work = list_all_num;

		// A list no longer than the visible count is repeated until it is longer, so the drum has
		// items to wrap through; the arrays need room for the copies. 2 items with dsp_max 3
		// become 4; 1 item becomes 4.
		if( list_all_num <= dsp_max ){
			j = list_all_num;
			while( list_all_num <= dsp_max )
			{
				for( i=0; i<j; i++ ){
					dram_list[i+list_all_num] = dram_list[i];
					if( dram_str_list != null )
						dram_str_list[i+list_all_num] = dram_str_list[i];
					if( dram_icon_list != null )
						dram_icon_list[i+list_all_num] = dram_icon_list[i];
				}
				list_all_num += (short)j;
			}
		}

		drag_btn_mode[drag_id] = mode;
		drag_btn_width[drag_id] = width;
		drag_btn_height[drag_id] = height;
		drag_btn_list_all_num[drag_id] = list_all_num;
		drag_btn_retu[drag_id] = 1;
		drag_btn_gyo[drag_id] = dsp_max;
		// A negative idx counts back from the end of the expanded list: -1 with 4 items gives 3.
		if( idx < 0 )idx += list_all_num;
		drag_btn_stat[drag_id] = 0;
		drag_btn_idx[drag_id] = idx;
		drag_btn_add_idx[drag_id] = 0;
		drag_btn_spdx[drag_id] = 0;
		drag_btn_spdy[drag_id] = 0;
		drag_btn_addx[drag_id] = 0;
		drag_btn_addy[drag_id] = 0;
		drag_btn_hoseix[drag_id] = 0;
		drag_btn_hoseiy[drag_id] = 0;
		drag_btn_hosei_addx[drag_id] = 0;
		drag_btn_hosei_addy[drag_id] = 0;
		drag_btn_add_posx[drag_id] = 0;
		drag_btn_add_posy[drag_id] = 0;
		drag_btn_select_idx[drag_id] = select_idx;
		drag_btn_select_roll_cnt[drag_id] = 0;

		dram_roll_list[drag_id] = dram_list;
		dram_roll_str_list[drag_id] = dram_str_list;
		dram_roll_icon_list[drag_id] = dram_icon_list;
		dram_roll_width[drag_id] = dram_width;
		dram_roll_height[drag_id] = dram_height;
		dram_roll_move_flg[drag_id] = 0;
		// work still holds the count from before expansion, so this flag is set only when exactly
		// one item was given.
		if( work == 1 )dram_roll_move_flg[drag_id] = 1;
	}

	public void dram_area_set( int drag_id, int x, int y, int x2, int y2, int wh2, int ht2 )
	{
		// The first computed value centers a button across the drum's width; the second places the
		// middle of gyo rows at the drum's vertical center. Height 300, button 60, gyo 5:
		// 150-30-60*2 = 0, so row 2 spans 120 to 180 around 150.
		drag_area_set_sub( drag_id, x, y, dram_roll_width[drag_id], dram_roll_height[drag_id],
							x2, y2, wh2, ht2,
							( dram_roll_width[drag_id] - drag_btn_width[drag_id] )/2,
							dram_roll_height[drag_id]/2 - drag_btn_height[drag_id]/2 - drag_btn_height[drag_id] * ( drag_btn_gyo[drag_id]/2 ),
							drag_btn_gyo[drag_id],1,
							drag_btn_width[drag_id], drag_btn_height[drag_id],0, drag_btn_height[drag_id] );
	}

}
