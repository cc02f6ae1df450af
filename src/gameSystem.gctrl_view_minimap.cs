/*
 * Draws the map screens and the minimap, and resets or seeds the character and projectile state
 * that drawing reads. gctrl_v2_ctrl_draw runs one pass per screen, either one full-width screen or
 * two, bracketing each pass with v2_scr_push and v2_scr_pop. gctrl_v2_scr_push and
 * gctrl_v2_scr_pop copy one screen's scroll state between the per-screen v2_ arrays and the
 * working fields of app. mini_map_write overwrites those same working fields to render a shrunken
 * view, then puts every one of them back before returning. draw_chr_sub_sub clips a sprite against
 * the working screen size and draw line before queuing it with SprReqSub.
 */
using UnityEngine;
using UnityEngine.UI;

public partial class gameSystem
{
	private int[]	mark_alpha_tbl						= {0, 10, 20, 30, 40, 50, 40, 30, 20, 10};	// placeholder: blink of the tap-target marker
	private int	mini_map_posi;
	private int	mini_map_posi_w;
	private int	mini_map_point_map = -1;	// area << 2 | place the marks below belong to
	private int	mini_map_point_cnt;
	private int[,]	mini_map_point = new int[64, 5];	// x, y, w, h (dots), kind
	//*******************************************************************************
	//	マップ描画
	//*******************************************************************************

	//-------------------------------------------------------------------------------
	//	ミニマップ描画
	//-------------------------------------------------------------------------------
	void mini_map_write( gameSystem.GameLib app, int x, int y, int szx, int szy )
	{
		// Copies of every working scroll field this pass overwrites, written back at the end so
		// the normal screen resumes with its own state; a field added to the overwrites below
		// needs a backup and a restore too.
		int			backupView_x, backupView_y;
		int			backupScr_now_x, backupScr_now_y;
		int			backupScr_put_dot_size_x, backupScr_put_dot_size_y;
		int			backupScr_max_x, backupScr_max_y;
		int			backupScr_min_x, backupScr_min_y;
		int			backupAdd_scr_x, backupAdd_scr_y;
		int			backupAdd_scr_x_work, backupAdd_scr_y_work;
		int			backupScr_x, backupScr_y;
		int			backupScr_put_size_x, backupScr_put_size_y;
		int[]		v2_scr_ofs_x_backup = new int[2];
		int[]		v2_scr_ofs_y_backup = new int[2];
		int			backupNext_sroll_init;

		int			view_dot_x, view_dot_y;

		// The minimap is skipped whenever scr_hensu[290] is nonzero; the draw loop treats that
		// value as the index of the last screen, so nonzero means split mode.
		if( app.scr_hensu[ 290 ] != 0 ) {
			return ;
		}

		backupScr_put_size_x = app.scr_put_size_x;
		backupScr_put_size_y = app.scr_put_size_y;
		v2_scr_ofs_x_backup[0] = app.v2_scr_ofs_x[0];
		v2_scr_ofs_y_backup[0] = app.v2_scr_ofs_y[0];
		v2_scr_ofs_x_backup[1] = app.v2_scr_ofs_x[1];
		v2_scr_ofs_y_backup[1] = app.v2_scr_ofs_y[1];
		backupNext_sroll_init = app.next_sroll_init;

		backupView_x = app.view_x;
		backupView_y = app.view_y;
		backupScr_now_x = app.scr_now_x;
		backupScr_now_y = app.scr_now_y;
		backupScr_put_dot_size_x = app.scr_put_dot_size_x;
		backupScr_put_dot_size_y = app.scr_put_dot_size_y;

		backupScr_max_x = app.scr_max_x;
		backupScr_max_y = app.scr_max_y;
		backupScr_min_x = app.scr_min_x;
		backupScr_min_y = app.scr_min_y;

		backupAdd_scr_x = app.add_scr_x;
		backupAdd_scr_y = app.add_scr_y;
		backupAdd_scr_x_work = app.add_scr_x_work;
		backupAdd_scr_y_work = app.add_scr_y_work;
		backupScr_x = app.scr_x;
		backupScr_y = app.scr_y;

		// The view becomes szx by szy cells of 60 dots each; for example szx = 8 gives a
		// 480-dot-wide view.
		app.scr_put_size_x = szx;
		app.scr_put_size_y = szy;

		app.scr_put_dot_size_x = szx * 60;
		app.scr_put_dot_size_y = szy * 60;

		// Scroll steps are zeroed so no pending step is applied during this pass.
		app.add_scr_x = app.add_scr_y = 0;
		app.add_scr_x_work = app.add_scr_y_work = 0;

		// Centres the view on the followed character: with a 480-dot view and the character at x =
		// 1200, scr_now_x becomes 1200 - 240 = 960.
		app.scr_now_x = app.gchr_x[app.v2_scr_chr] - (app.scr_put_dot_size_x / 2);
		app.scr_now_y = app.gchr_y[app.v2_scr_chr] - (app.scr_put_dot_size_y / 2);

		app.scr_x = app.scr_now_x;
		app.scr_y = app.scr_now_y;

		gctrl_scroll_base_pos_get( app, app.gchr_x[app.v2_scr_chr], app.gchr_y[app.v2_scr_chr] );

		// next_sroll_init is forced to 1 only for this scroll call; the saved value is restored at
		// the end.
		app.next_sroll_init = 1;
		gctrl_scroll_map( app, app.gchr_x[ app.v2_scr_chr ], app.gchr_y[ app.v2_scr_chr ],
							0, 0, app.scr_put_size_x * 60, app.scr_put_size_y * 60, 1 );

		// scr_x and scr_y are read again after the scroll call because both marker positions below
		// are measured from them.
		app.scr_x = app.scr_now_x;
		app.scr_y = app.scr_now_y;

		// The 2D draw offset moves the map write to one dot up and left of the minimap origin, and
		// is zeroed right after so later drawing is not shifted.
		shared_data.sys_2d_ofs_x = x - 1;
		shared_data.sys_2d_ofs_y = y - 1;

		gctrl_scr_map_write( app, 0, 0, 999 );
		shared_data.sys_2d_ofs_x = 0;
		shared_data.sys_2d_ofs_y = 0;

		// Queued sprite requests are sorted and sent here, after the map write and before the
		// marker rectangles are filled.
		SprReqSort(0, shared_data.spr_req_cnt);
		SprReqTrans(0, shared_data.spr_req_cnt, 1 );

		// プレイヤー位置描画
		int aX, aY;
		int beforeTex;

		// fill_tex_no is saved because the marker fill sets it to -1; it is put back once the
		// marker is drawn.
		beforeTex = shared_data.fill_tex_no;

		// Player position in minimap pixels: the offset from the view origin plus KEY_DIR_16,
		// divided by mini_map_zoom, then shifted by the minimap origin x, y.
		aX = x + ( app.gchr_x[ app.v2_scr_chr ] - app.scr_x + KEY_DIR_16) / app.mini_map_zoom;
		aY = y + ( app.gchr_y[ app.v2_scr_chr ] - app.scr_y + KEY_DIR_16) / app.mini_map_zoom;

		// Bit 2 of sysTim picks the colour, so the marker alternates between the coloured fill and
		// black every four sysTim ticks.
		if( (( app.sysTim >> 2) & 1 ) != 0 ) {
			shared_data.fill_tex_no = -1;
			__setColor( app, 255 << 16 | 25 << 8 | 231 );
		} else {
			__setColor( app, 0 << 16 | 0 << 8 | 0 );
			shared_data.fill_tex_no = -1;
		}

		// The marker is one cell scaled by the zoom and centred on aX, aY; with mini_map_zoom = 4
		// it is 15 pixels square and starts 7 pixels left of aX, because of integer division.
		_fillRect( aX - (( ( 60 / app.mini_map_zoom ) / 2 )), aY - ((( 60 / app.mini_map_zoom) / 2 )),
					( 60 / app.mini_map_zoom), (60 / app.mini_map_zoom ));

		__setColor( app, 0 << 16 | 0 << 8 | 0 );
		shared_data.fill_tex_no = beforeTex;

		// The goal marker appears only when the current map number equals scr_hensu[3708];
		// scr_hensu[3709] and [3710] hold its cell coordinates, turned into dots here.
		if( app.mapNum == app.scr_hensu[ 3708 ] ) {
			view_dot_x = app.scr_hensu[ 3709 ] * 60;
			view_dot_y = app.scr_hensu[ 3710 ] * 60;

			view_dot_x -= app.scr_x;
			view_dot_y -= app.scr_y;

			// Overlap test in unscaled view dots, with a marker size of 60 / mini_map_zoom allowed
			// past the left and top edges.
			if( view_dot_x + ( 60 / app.mini_map_zoom ) > 0 && view_dot_x < app.scr_put_dot_size_x &&
				view_dot_y + ( 60 / app.mini_map_zoom ) > 0 && view_dot_y < app.scr_put_dot_size_y ) {

					aX = x + view_dot_x / app.mini_map_zoom;
					aY = y + view_dot_y / app.mini_map_zoom;

					mini_map_obj_pos_draw( app, aX, aY, ( 60 / app.mini_map_zoom ));
			}
		}

		// Plain field copies back from the backups, so their order does not matter.
		app.next_sroll_init = backupNext_sroll_init;
		app.view_x = backupView_x;
		app.view_y = backupView_y;
		app.scr_now_x = backupScr_now_x;
		app.scr_now_y = backupScr_now_y;
		app.scr_put_dot_size_x = backupScr_put_dot_size_x;
		app.scr_put_dot_size_y = backupScr_put_dot_size_y;

		app.scr_max_x = backupScr_max_x;
		app.scr_max_y = backupScr_max_y;
		app.scr_min_x = backupScr_min_x;
		app.scr_min_y = backupScr_min_y;

		app.add_scr_x = backupAdd_scr_x;
		app.add_scr_y = backupAdd_scr_y;
		app.add_scr_x_work = backupAdd_scr_x_work;
		app.add_scr_y_work = backupAdd_scr_y_work;
		app.scr_x = backupScr_x;
		app.scr_y = backupScr_y;

		app.v2_scr_ofs_x[0] = v2_scr_ofs_x_backup[0];
		app.v2_scr_ofs_y[0] = v2_scr_ofs_y_backup[0];
		app.v2_scr_ofs_x[1] = v2_scr_ofs_x_backup[1];
		app.v2_scr_ofs_y[1] = v2_scr_ofs_y_backup[1];
		app.scr_put_size_x = backupScr_put_size_x;
		app.scr_put_size_y = backupScr_put_size_y;
	}

	//-------------------------------------------------------------------------------
	//	マップ描画制御
	//-------------------------------------------------------------------------------
	void gctrl_v2_ctrl_draw( gameSystem.GameLib app )
	{
		int	i;

		// Called once per frame, before the screen loop, not once per screen.
		top_draw_chr_init( app );

		// i runs from 0 to scr_hensu[290], so 0 gives one pass and 1 gives two; scr_hensu[291 + i]
		// names the character screen i follows.
		for( i = 0; i <= app.scr_hensu[ 290 ]; i ++ ) {
			app.v2_scr_idx = i;
			app.v2_scr_chr = app.scr_hensu[ 291 + i ];

			// Everything up to v2_scr_pop runs for screen i, with v2_scr_idx and v2_scr_chr
			// already set to it.
			v2_scr_push( app, i );

			// Clipping is switched off while the layer zoom is not 1.0 or zoom_normal_flg is set,
			// and switched back on after the pass under the same test.
			if( layer_zoom[ 1 ] != 1.0f || zoom_normal_flg != 0 ) {
				clip_enable_flg = false;
			}

			// A single screen scrolls over the whole screen area; in split mode the call gets a
			// half-width area starting at screen_width / 2, e.g. x from 320 with width 320 on a
			// 640-wide screen.
			if( app.scr_hensu[ 290 ] == 0 ) {
				gctrl_scroll_map( app, app.gchr_x[ app.v2_scr_chr ], app.gchr_y[ app.v2_scr_chr ],
									0, 0, screen_width - 0, screen_height - 0, 0 );
			} else {
				gctrl_scroll_map( app, app.gchr_x[ app.v2_scr_chr ], app.gchr_y[ app.v2_scr_chr ],
									screen_width / 2, 0, screen_width / 2, screen_height, 0 );
			}

			// mini_map_posi_w keeps the value from before this pass, since mini_map_posi is set to
			// -1 once the screen is drawn.
			mini_map_posi_w = mini_map_posi;

			// With scr_flg[59] zero the screen is drawn in a fixed order: map layer 0,
			// char_disp_sub2, layer 2, a sprite transfer, cobwebs, characters, layers 1 and 3,
			// then char_disp_sub; otherwise only a 1x1 black fill is made.
			if( app.scr_flg[ 59 ] == 0 ) {
				gctrl_scr_map_write( app, app.v2_scr_ofs_x[ i ], app.v2_scr_ofs_y[ i ], 0 );
				char_disp_sub2( app );

				gctrl_scr_map_write( app, app.v2_scr_ofs_x[ i ], app.v2_scr_ofs_y[ i ], 2 );
				SprReqSort(0, shared_data.spr_req_cnt);
				SprReqTrans(0, shared_data.spr_req_cnt, 1);
				cobweb_draw( app );
				char_disp( app );
				gctrl_scr_map_write( app, app.v2_scr_ofs_x[ i ], app.v2_scr_ofs_y[ i ], 1 );
				gctrl_scr_map_write( app, app.v2_scr_ofs_x[ i ], app.v2_scr_ofs_y[ i ], 3 );
				char_disp_sub( app );

				// The next-position marker needs both coordinates non-negative and a talk id other
				// than 9999; its screen position applies the same scroll and write offsets as the
				// map.
				if( (app.ply_next_pos_disp_x >= 0) && (app.ply_next_pos_disp_y >= 0) && app.ply_next_talk_id != 9999 ){
					int PosX, PosY;

					PosX = app.ply_next_pos_disp_x - app.scr_x + app.map_write_ofx + app.map_stop_err_ofx - screen_ofx;
					PosY = app.ply_next_pos_disp_y - app.scr_y + app.map_write_ofy - screen_ofy;

					// Alpha comes from mark_alpha_tbl at (sysTim / 4) % 10, so the marker steps
					// through ten table entries, one every four ticks.
					draw_ptn_sub2( app, 140, PosX, PosY + KEY_DIR_18, 100, 100, 0, 100 - mark_alpha_tbl[ ( app.sysTim / 4 ) % 10 ],
									100, 0, 0, 0, 0, 0, 0 );
				}

				// sys_flag_3gs is cleared only around this sort and transfer and then restored, so
				// later code still sees its value.
				if( shared_data.sys_flag_3gs != 0) {
					int temp		= shared_data.sys_flag_3gs;
					shared_data.sys_flag_3gs = 0;

					SprReqSort(0, shared_data.spr_req_cnt);
					SprReqTrans(0, shared_data.spr_req_cnt, 1 );
					shared_data.sys_flag_3gs = temp;
				}
				fukidasi_draw( app );

				map_top_obj_chk( app );
				map_top_obj_draw( app );
				top_draw_chr_disp( app );

				SprReqSort(0, shared_data.spr_req_cnt);
				SprReqTrans(0, shared_data.spr_req_cnt, 1 );

				mini_map_posi = -1;
			} else {
				__setColor( app, 0 << 16 | 0 << 8 | 0 );
				_fillRect( 0, 0, 1, 1 );
			}

			if( layer_zoom[ 1 ] != 1.0f || zoom_normal_flg != 0 ) {
				clip_enable_flg = true;
			}

			v2_scr_pop( app, i );
		}

		// The minimap is drawn only outside phase KEY_DIR_27, with scr_hensu[301] zero, and when
		// the screen is unlocked with no message waiting or scr_hensu[3] is one of the four listed
		// values.
		if( app.gamPha != KEY_DIR_27 ) {
			if( ( app.mnuFlg == 0 && app.scr_flg[ KEY_DIR_MAX ] == 0 ) || app.gamPha != KEY_DIR_SC_DN ) {
				if( app.scr_hensu[ 301 ] == 0) {

					if( ( Scr_lock_chk( app ) == false && app.scr_msg_wait == 0 ) ||
						( app.scr_hensu[ 3 ] == KEY_DIR_25) ||
						( app.scr_hensu[ 3 ] == KEY_DIR_26 ) ||
						( app.scr_hensu[ 3 ] == KEY_DIR_12 ) ||
						( app.scr_hensu[ 3 ] == KEY_DIR_13  )) {

						// In split mode screens are visited from last to first and pushed and
						// popped again, but the minimap is drawn only for the screen that follows
						// plyIdx, so it uses that screen's scroll.
						if( app.scr_hensu[ 290 ] > 0 ) {
							for( i = app.scr_hensu[ 290 ]; i >= 0; i -- ) {
								app.v2_scr_idx = i;
								app.v2_scr_chr = app.scr_hensu[ 291 + i ];

								v2_scr_push( app, i );

								if( app.v2_scr_chr == app.plyIdx ) {
									mini_map_draw( app );
								}

								v2_scr_pop( app, i );
							}
						} else {
							mini_map_draw( app );
						}
					}
				}
			}
		}

		// A 2-dot white bar starting one dot left of screen 1's x offset divides the two halves.
		if( app.scr_hensu[ 290 ] != 0 ) {
			__setColor( app, 255 << 16 | 255 << 8 | 255 );
			_fillRect( app.v2_scr_ofs_x[ 1 ] - 1, app.v2_scr_ofs_y[ 1 ], 2, app.v2_scr_put_dot_size_y[ 1 ] );
		}

		map_floor_num_sp_get( app );

		if( app.map_floor_num_flo != 0 ) {
			map_floor_num_draw( app );
		}

		// The queued requests are flushed before g2d_req_init sets up the cam_layer zoom for the
		// top objects and top_half_draw.
		req_flush(1);

		g2d_req_init(layer_zoom[cam_layer]);
		map_top_obj_draw2( app );
		top_half_draw( app );
	}

	//-------------------------------------------------------------------------------
	//	画面情報取得
	//-------------------------------------------------------------------------------
	void gctrl_v2_scr_push( gameSystem.GameLib app, int idx )
	{
		// scr_x and scr_y are set to -1 and then overwritten two steps later, so the saved v2_old
		// values are what remain.
		app.add_scr_x = app.v2_add_scr_x[ idx ];
		app.add_scr_y = app.v2_add_scr_y[ idx ];

		app.scr_x = app.scr_y = -1;

		app.scr_now_x = app.v2_scr_x[ idx ];
		app.scr_now_y = app.v2_scr_y[ idx ];

		app.scr_x = app.v2_old_scr_x[ idx ];
		app.scr_y = app.v2_old_scr_y[ idx ];

		app.scr_min_x = app.v2_scr_min_x[ idx ];
		app.scr_min_y = app.v2_scr_min_y[ idx ];

		app.scr_max_x = app.v2_scr_max_x[ idx ];
		app.scr_max_y = app.v2_scr_max_y[ idx ];

		app.scr_put_size_x = app.v2_scr_put_size_x[ idx ];
		app.scr_put_size_y = app.v2_scr_put_size_y[ idx ];

		app.scr_put_dot_size_x = app.v2_scr_put_dot_size_x[ idx ];
		app.scr_put_dot_size_y = app.v2_scr_put_dot_size_y[ idx ];

		app.scr_ofs_x = app.v2_scr_ofs_x[ idx ];
		app.scr_ofs_y = app.v2_scr_ofs_y[ idx ];
	}

	void gctrl_v2_scr_pop( gameSystem.GameLib app, int idx )
	{
		// Mirrors push field by field, so the next push of this screen resumes where this pass
		// ended; scr_now is stored in both v2_scr_x, which push reads, and v2_scr_now_x.
		app.v2_old_scr_x[ idx ] = app.scr_x;
		app.v2_old_scr_y[ idx ] = app.scr_y;
		app.v2_scr_x[ idx ] = app.scr_now_x;
		app.v2_scr_y[ idx ] = app.scr_now_y;
		app.v2_add_scr_x[ idx ] = app.add_scr_x;
		app.v2_add_scr_y[ idx ] = app.add_scr_y;

		app.v2_scr_now_x[ idx ] = app.scr_now_x;
		app.v2_scr_now_y[ idx ] = app.scr_now_y;
		app.v2_scr_min_x[ idx ] = app.scr_min_x;
		app.v2_scr_min_y[ idx ] = app.scr_min_y;
		app.v2_scr_max_x[ idx ] = app.scr_max_x;
		app.v2_scr_max_y[ idx ] = app.scr_max_y;
		app.v2_scr_put_size_x[ idx ] = app.scr_put_size_x;
		app.v2_scr_put_size_y[ idx ] = app.scr_put_size_y;
		app.v2_scr_put_dot_size_x[ idx ] = app.scr_put_dot_size_x;
		app.v2_scr_put_dot_size_y[ idx ] = app.scr_put_dot_size_y;
		app.v2_scr_ofs_x[ idx ] = app.scr_ofs_x;
		app.v2_scr_ofs_y[ idx ] = app.scr_ofs_y;
	}

	//-------------------------------------------------------------------------------
	//	スクロール停止範囲を設定
	//-------------------------------------------------------------------------------
	void gctrl_v2_scr_stop_set( gameSystem.GameLib app, int idx, int min_x, int min_y, int max_x, int max_y )
	{
		// Only the limits of screen idx are stored; they reach the working fields on the next push
		// of that screen.
		app.v2_scr_min_x[ idx ] = min_x;
		app.v2_scr_min_y[ idx ] = min_y;
		app.v2_scr_max_x[ idx ] = max_x;
		app.v2_scr_max_y[ idx ] = max_y;
	}

	//-------------------------------------------------------------------------------
	//	マップデータセット
	//-------------------------------------------------------------------------------
	void gctrl_v2_scr_data_set( gameSystem.GameLib app, int idx, int chr, int ofs_x, int ofs_y,
									int put_x, int put_y, int put_dot_x, int put_dot_y )
	{
		// Layout fields are replaced unless bit 11 of scr_hensu[3700] is set while
		// map_continue_flg is zero; the scroll centre is always reset to the character's position.
		if( app.map_continue_flg != 0 || ( app.scr_hensu[ 3700 ] & ( 1 << 11 )) == 0 ) {
			app.scr_hensu[ 291 + idx ] = (short)chr;
			app.v2_scr_put_size_x[ idx ] = put_x;
			app.v2_scr_put_size_y[ idx ] = put_y;
			app.v2_scr_put_dot_size_x[ idx ] = put_dot_x;
			app.v2_scr_put_dot_size_y[ idx ] = put_dot_y;
			app.v2_scr_ofs_x[ idx ] = ofs_x;
			app.v2_scr_ofs_y[ idx ] = ofs_y;
		}

		app.v2_scr_x[ idx ] = app.gchr_x[ chr ];
		app.v2_scr_y[ idx ] = app.gchr_y[ chr ];
	}

	//-------------------------------------------------------------------------------
	//	表示画面idx取得
	//-------------------------------------------------------------------------------
	int gctrl_v2_chr_view_idx_get( gameSystem.GameLib app, int chr )
	{
		// 分割モード中、今のブロックではなく、次のブロックだったらフラグを立てておく
		/* ブロック２のキャラクタが画面外にいて、ブロック２が倒れていないと、フリーズしてしまう。 */
		/* だから、自分のいるブロック以外なら拒否しちゃう。*/
		if( app.scr_hensu[ 292 ] == chr && app.scr_hensu[ 291 ] != chr ) {
			// Returns 1 only when chr follows screen 1 and not screen 0; a character on both
			// screens, or on neither, gives 0.
			return 1;
		}

		return 0;
	}

	//-------------------------------------------------------------------------------
	//	現在呼び出しているキャラクタのidxを取得
	//-------------------------------------------------------------------------------
	int gctrl_v2_chr_view_idx_area_get( gameSystem.GameLib app, int chr )
	{
		int		i;

		int		x, y;
		int		sx, sy;

		// Returns the first screen whose area, widened by 60 dots to the left and top, overlaps
		// the character's rectangle, or -1; screen 0 wins when both match. Example: screen 0 at x
		// 960 with width 480 accepts a 40-wide character with x from 861 to 1439.
		x = app.gchr_x[ chr ];
		y = app.gchr_y[ chr ];
		sx = app.gchr_atr_size_x[ chr ];
		sy = app.gchr_atr_size_y[ chr ];

		for( i = 0; i <= app.scr_hensu[ 290 ]; i++  ) {
			if( x + sx > app.v2_scr_x[ i ] - 60
				&& x < app.v2_scr_x[ i ] + app.v2_scr_put_dot_size_x[ i ]
				&& y + sy > app.v2_scr_y[ i ] - 60
				&& y < app.v2_scr_y[ i ] + app.v2_scr_put_dot_size_y[ i ] ) {

				return i;
			}
		}
		return -1;
	}

	//-------------------------------------------------------------------------------
	//	スムーズにキャラクタの表示位置を変更
	//-------------------------------------------------------------------------------
	void gctrl_char_view_change( gameSystem.GameLib app, int num )
	{
		// The scroll base is recomputed for the character and the resulting scr_now and limits are
		// copied into the screen that follows it; in single mode screen 0 is also reassigned to
		// num, while in split mode no screen changes if num follows neither.
		gctrl_map_stop_set( app, app.gchr_x[ num ], app.gchr_y[ num ] );

		if( app.scr_hensu[ 290 ] == 0 ) {
			gctrl_scroll_base_pos_get( app, app.gchr_x[ num ], app.gchr_y[ num ] );

			app.v2_scr_x[ 0 ] = app.scr_now_x;
			app.v2_scr_y[ 0 ] = app.scr_now_y;
			app.scr_hensu[ 291 ] = (short)num;
			gctrl_v2_scr_stop_set( app, 0, app.scr_min_x, app.scr_min_y, app.scr_max_x, app.scr_max_y );
		} else {
			for( int i = 0; i < 2; i ++ ) {
				if( app.scr_hensu[ 291 + i ] == num ) {
					gctrl_scroll_base_pos_get( app, app.gchr_x[ num ], app.gchr_y[ num ] );

					app.v2_scr_x[ i ] = app.scr_now_x;
					app.v2_scr_y[ i ] = app.scr_now_y;

					gctrl_v2_scr_stop_set( app, i, app.scr_min_x, app.scr_min_y, app.scr_max_x, app.scr_max_y );

					break;
				}
			}
		}

		// next_sroll_init is raised by 5 rather than set, so repeated calls add up.
		app.next_sroll_init += 5;
	}

	//-------------------------------------------------------------------------------
	//	キャラクタがどこを表示しているかチェック
	//-------------------------------------------------------------------------------
	int gctrl_v2_chr_view_chk( gameSystem.GameLib app, int chr )
	{
		// Returns 0 when chr follows screen 0, 1 when split mode is on and chr follows screen 1,
		// otherwise -1; screen 0 is checked first.
		if( app.scr_hensu[ 291 ] == chr ) {
			return 0;
		} else if( app.scr_hensu[ 290 ] == 1 && app.scr_hensu[ 292 ] == chr ) {
			return 1;
		}

		return -1;
	}

	/* mapgmain用のバッファ塩梅はここから */
	/*	初期化   */
	//----------------------------------------------------------------
	//	ゲーム開始時の初期化
	//----------------------------------------------------------------
	void gctrl_gchr_init( gameSystem.GameLib app )
	{
		int		i, j;

		// Puts player, menu, event, projectile and character state back to its starting values.
		app.move_masu_flg = 0;
		app.chr_disp_off_x = app.chr_disp_off_y = 0;

		// NPC番地初期化
		app.omori_wit_old = app.omori_wit = -1;

		// アイテム取得表示消去（一時呼出）初期化
		for( i = 0; i < 8; i ++ ) {
			app.itemDspCnt[ i ] = 0;
		}

		// 玉処理初期化
		for( i = 0; i < 1; i ++ ) {
			app.tama_flg[ i ] = 0;
		}

		ply_efe_draw_clr( app );

		app.movKey = app.magTrg = app.play_lock_cnt = app.lif_idx_max = app.sikake_idx_max = 0;
		app.mst_idx_sta = 0;
		app.mst_idx_max = -1;
		app.brk_idx_sta = 0;
		app.brk_idx_max = -1;

		app.flo_idx_max = 0;
		app.flo_ply_sub_flg = 0;
		app.scr_flg[ KEY_DIR_1 ] = 0;

		app.iniMesFlg = 0;
		app.selSys = app.selMnu = app.selItm = app.selEqu = 0;
		app.mnuFlg = 0;
		app.plyDth = 0;

		app.magSelFlg = 0;

		app.squ_hit_cnt = 0;
		app.brkChrIdx = -1;

		app.item_chk_cnt = 1;

		for( i = 0; i < 2; i ++ ) {
			app.ply_rep_pos_flg[ i ] = 0;
		}

		// キャラクター表示フラグの初期化
		for( i = 0; i < 180; i ++ ) {
			app.gchr_flg[ i ] = 0 ;
			app.gchr_flg2[ i ] = 0 ;
		}

		// 描画デプス情報の初期化
		app.draw_chr_zoom = 100;
		// The draw line rounds screen_height up to a whole cell: 700 becomes ((700 + 59) / 60) *
		// 60 = 720; draw_chr_sub_sub clips sprite bottoms at this line.
		app.draw_chr_line = (short)((( screen_height + 59 ) / 60 ) * 60);
		app.draw_fall_line = 0;

		app.draw_chr_line_fall[ 0 ] = app.draw_chr_line_fall[ 1 ] = (short)(((screen_height + 59 ) / 60 ) * 60);
		app.draw_chr_zoom_fall[ 0 ] = app.draw_chr_zoom_fall[ 1 ] = 100;

		app.draw_chr_zoom_idx = app.draw_chr_zoom_idx_sub = -1;

		app.draw_fall_line_fall[ 0 ] = app.draw_fall_line_fall[ 1 ] = 0;

		app.pshChr = app.pshCnt = -1;
		app.eveChrCnt = 0;
		app.tboxIdx = -1;
		app.mov_vec = app.mov_joy_old = 0;
		move_chr_init( app );

		// The backed-up walk-end flag moves into the live flag and the backup is cleared, so it
		// carries over exactly once.
		app.player_walk_end_flg = app.player_walk_end_flg_bk;
		app.player_walk_end_flg_bk = 0;

		// Bit 13 is cleared in every map cell; the first index runs over map_size_x, the second
		// over map_size_y.
		for( i = 0; i < app.map_size_x; i ++ ) {
			for( j = 0; j < app.map_size_y; j ++ ) {
				app.map_data[ i ][ j ] &= ~ ( 1 << 13 );
			}
		}

		app.next_sroll_init = 2;
		app.scr_x = app.scr_y = -9999;
		app.add_scr_x = app.add_scr_y = 0;

		app.ply_sub_jmp_flg_wait = 0;
		app.ply_sub_num = app.ply_sub_jmp_flg = app.ply_sub_mov_flg = app.ply_sub_jmp_vec = app.ply_chg_flg =
		app.ply_ent_flg = app.ply_srp_flg = app.ply_sub_srp_flg = app.ply_buf_chk = 0;
		app.ply_act_flg = app.ply_act_num = -1;
		app.old_ply_act_num = -1;
		app.ply_efe_dis = 0;
		app.chr_eve_num = app.chr_eve_num_sub = -1;

		app.ply_jmp_cnt = 0;
		app.ply_hit_mst = 0;

		app.ply_srp_cnt = app.ply_sub_srp_cnt = app.ply_wit_cnt = 0;

		app.chr_eve_fal_siz = 0;
		// Effect state survives when ply_efe_num is 5; any other effect number is cleared.
		if( app.ply_efe_num != 5 ) {
			app.ply_efe_num = app.ply_efe_cnt = -1;
			app.ply_efe_level = app.ply_efe_vec = 0;
		}

		app.mag_atk_cnt = 0;
		app.not_mag_cnt = 0;

		app.worp_chr_idx = -1;
		app.ship_chr_idx = -1;
		app.ship_ori_idx = -1;
		app.bomb_chr_idx = -1;
		app.bom_act_pha = 0;

		app.flo_start_idx = get_map_item_num2( app, app.scr_hensu[ 299 ], app.scr_hensu[ 300 ], 0 );

		app.lif_thw_flg = 0;

		app.mst_eve_cnt = app.mst_eve_suc = 0;

		for( i = 0; i < KEY_DIR_6; i ++ ) {
			app.mst_eve_pat[ i ] = 0;
		}

		for( i = 0; i < 10; i ++ ) {
			app.brk_hit_atr[ i ] = app.brk_hit_cnt[ i ] = 0;
		}

		for( i = 0; i < KEY_ALL_WORK_IDX; i ++ ) {
			app.worp_flg[ i ] = 0;
		}

		app.scr_hensu[ 84 ] = -1;

		app.bk_talk_id = -1;
		app.now_hit_worp_idx = -1;
		app.now_hit_chr_num = -1;
		app.worpMukiSub = -1;
		app.worpPosXSub = app.worpPosYSub = -1;
		app.worpPosAddX = app.worpPosAddY = 0;

		ply_npc_init( app );

		app.worp_name_bk = -1;
		app.worp_bit_bk = -1;

		ply_next_pos_init( app );

		app.top_chg_flg = 0;
		app.top_chg_x = app.top_chg_y = -1;

		app.yuka_dam_posx = app.yuka_dam_posy = app.yuka_dam_ptn = -1;
		// A positive scr_hensu[1082] hands its pattern and position to the yuka_dam fields and is
		// then zeroed, so one init consumes it.
		if( app.scr_hensu[ 1082 ] > 0 ) {
			app.yuka_dam_posx = app.scr_hensu[ 1083 ];
			app.yuka_dam_posy = app.scr_hensu[ 1084 ];
			app.yuka_dam_ptn = app.scr_hensu[ 1082 ];

			app.scr_hensu[ 1082 ] = 0;
		}

		// A pending talk id sets that character's talk flag to -1 before the id is cleared.
		if( app.gchr_talk_id != -1 ) {
			app.gchr_talk_flg[ app.gchr_talk_id ] = -1;
			app.gchr_talk_id = -1;
		}

		app.btl_emy_pos_num = -1;	// FLD戦闘フィールド敵の座標番号初期化
	}

	void gctrl_game_init( gameSystem.GameLib app )
	{
		// chr_make_pos_typ 0 makes gctrl_play_make keep the character's own position.
		app.mst_lok_fall = 0;

		app.map_png_num = -1;

		app.worpMuki2 = 3;

		// ローカルマップジャンプ有効
		app.local_map_jmp = 0;

		// キャラクター初期位置取得方法
		app.chr_make_pos_typ = 0;
	}

	void gctrl_play_make( gameSystem.GameLib app, int num )
	{
		int		x, y;
		int		i;

		x = app.gchr_x[ num ];
		y = app.gchr_y[ num ];
		// 凸移動位置に出現
		if( app.chr_make_pos_typ == 1 ) {
			x = app.worpPosX;
			y = app.worpPosY;
		}
		// The type is reset after one use, so a position set by worp_char_make_set applies to a
		// single creation.
		app.chr_make_pos_typ = 0;

		// Snaps the position down to a multiple of 60 / cel_move_cnt; with cel_move_cnt = 4 the
		// step is 15 and x = 137 becomes 135.
		x = ( x / ( 60 / cel_move_cnt )) * ( 60 / cel_move_cnt );
		y = ( y / ( 60 / cel_move_cnt )) * ( 60 / cel_move_cnt );

		// Old, object, current and spawn positions all receive the same snapped value as a short.
		app.gchr_old_x[ num ] = app.gchr_object_x[ num ] = app.gchr_x[ num ] = app.gchr_make_x[ num ] = (short)x;
		app.gchr_old_y[ num ] = app.gchr_object_y[ num ] = app.gchr_y[ num ] = app.gchr_make_y[ num ] = (short)y;
		// chara_worp picked the view's scroll rectangle at the first place; a move to worpPosX/Y needs it again.
		if( num == app.scr_hensu[ 3701 ] ) {
			gctrl_char_view_change( app, num );
		}

		// 初期モーション設定
		if( num == app.plyIdx ) {
			app.ply_sub_num = 179;
		}

		// Fine positions are stored scaled by 65536, so gchr_x = 135 becomes 8847360.
		app.ply_fmov_x[ num ] = app.gchr_x[ num ] * 65536;
		app.ply_fmov_y[ num ] = app.gchr_y[ num ] * 65536;
		app.ply_fmov_muki[ num ] = app.gchr_muki[ num ];

		// scr_hensu[299] masked to 6 bits and shifted left by 2 is ORed with scr_hensu[300]: 5 and
		// 2 give 22. The result and position go to 3730, 3732 and 3734 + num, which stay separate
		// only for num 0 or 1.
		i = ( ( app.scr_hensu[ 299 ] & 0x3f ) << 2 ) | app.scr_hensu[ 300 ];
		app.scr_hensu[ 3730 + num ] = (short)i;
		app.scr_hensu[ 3732 + num ] = app.gchr_x[ num ];
		app.scr_hensu[ 3734 + num ] = app.gchr_y[ num ];
	}

	void gctrl_play_pos_set( gameSystem.GameLib app, int num )
	{
		// Only indices 0 and 1 are synced; the fine position is rescaled from gchr_x/gchr_y before
		// gchr_hig_get is called with the same position.
		if( num < 2 ) {
			app.ply_fmov_x[ num ] = app.gchr_x[ num ] * 65536;
			app.ply_fmov_y[ num ] = app.gchr_y[ num ] * 65536;

			gchr_hig_get( app, num, app.gchr_x[ num ], app.gchr_y[ num ] );
		}
	}

	void gctrl_play_muki_set( gameSystem.GameLib app, int num )
	{
		if( num < 2 ) {
			app.ply_fmov_muki[ num ] = app.gchr_muki[ num ];
		}
	}
	/* mapgmain用のバッファ塩梅はここまて*/

	void worp_char_make_set( gameSystem.GameLib app )
	{
		// Makes the next gctrl_play_make place the character at worpPosX/worpPosY.
		app.chr_make_pos_typ = 1;
		GSYS.route_ctrl_init( 1 );

		ply_next_pos_init( app );
	}

	/* mapgmain20070405 */ /*============================================*/ 	/* mapgmain20070405 */
	short muki_pos_get2( gameSystem.GameLib app, int cod, short pos, sbyte muki, int size )
	{
		// When bit 0 of muki equals cod, (muki + 1) & 2 picks the sign: with cod 1, muki 1 gives
		// -size and muki 3 gives +size. Otherwise pos moves only when bit 2 is set, minus with bit
		// 1 clear (muki 4) and plus with it set (muki 6).
		if(( muki & 1 ) == cod ) {
			if(( muki + 1 & 2 ) == 0) {
				pos += (short)size;
			} else {
				pos -= (short)size;
			}
		} else {
			if(( muki & 4 ) != 0 ) {
				if(( muki & 2 ) == 0 ) {
					pos -= (short)size;
				} else {
					pos += (short)size;
				}
			}
		}

		return pos;
	}

	// Straight-line distance, rounded by get_sqrt: (0,0) to (3,4) gives 5.
	int sub_dis_get( gameSystem.GameLib app, int x1, int y1, int x2, int y2 )
	{
		long subX = x2 - x1;
		long subY = y2 - y1;

		return get_sqrt( subX * subX + subY * subY );
	}

	// Distance without the root: the longer side plus half the shorter, at most about 12 percent
	// over the true distance; (0,0) to (3,4) gives 5.
	int sub_dis_get_light( gameSystem.GameLib app, int x1, int y1, int x2, int y2 )
	{
		int		subX, subY;

		subX = x2 - x1;
		if( subX < 0 ) {
			subX *= -1;
		}
		subY = y2 - y1;
		if( subY < 0 ) {
			subY *= -1;
		}
		if( subX > subY ) {
			return ( subX + subY / 2 );
		}
		return ( subY + subX / 2 );
	}

	// Direction from (x1,y1) to (x2,y2) in whole degrees 0..359, counted the way chr_spd_set
	// splits a speed: 0 toward larger x, 90 toward smaller y (up the screen), 180 left, 270 down.
	short sub_deg_get( gameSystem.GameLib app, int x1, int y1, int x2, int y2 )
	{
		int deg = (int)System.Math.Round( System.Math.Atan2( y1 - y2, x2 - x1 ) * 180 / System.Math.PI );

		if( deg < 0 ) {
			deg += 360;
		}
		if( deg >= 360 ) {
			deg -= 360;
		}
		return (short)deg;
	}

	// Product of a speed and a sin_get/cos_get value, whose 1.0 is 65536 (_KEY_DIR_2).
	int mulFX( gameSystem.GameLib app, int a, int b )
	{
		return (int)( (long)a * b / _KEY_DIR_2 );
	}

	int sub_dis_get2( gameSystem.GameLib app, int x1, int y1, int x2, int y2 )
	{
		int		subX, subY;

		// Returns |x1 - x2| + |y1 - y2|; for example (0,0) to (3,-4) gives 7.
		subX = x1 - x2;
		if( subX < 0 ) {
			subX *= -1;
		}
		subY = y2 - y1;
		if( subY < 0 ) {
			subY *= -1;
		}

		return ( subX + subY );
	}

	void chr_spd_set( gameSystem.GameLib app, int num, short deg, int spd )
	{
		// Speed is split into components with mulFX against cos_get and sin_get of deg; the y
		// component is negated and then cut to a short.
		app.gchr_spd_x[ num ] = mulFX( app, spd, cos_get( deg ));
		app.gchr_spd_y[ num ] = (short)( mulFX( app, spd, sin_get( deg )) * -1 );
	}

	void tama_spd_set( gameSystem.GameLib app, int num, short deg, int sped )
	{
		// Same split as chr_spd_set, written to the projectile speed arrays.
		app.tama_spd_x[ num ] = mulFX( app, sped, cos_get( deg ));
		app.tama_spd_y[ num ] = (short)( mulFX( app, sped, sin_get( deg )) * -1 );
	}

	/* 玉初期化処理ここから */
	int tama_make( gameSystem.GameLib app )
	{
		int		i, idx;
		idx = -1;

		// Only slot 0 is searched, so the result is 0 or -1; callers must check for -1 before
		// indexing.
		for( i = 0; i < 1; i ++ ) {
			if( app.tama_flg[ i ] == 0 ) {
				idx = i;
				break;
			}
		}

		if( idx != -1 ) {
			app.tama_near_search_cnt[ idx ] = 0;
			app.tama_near_search_deg[ idx ] = -1;

			app.tama_lv[ idx ] = 0;
			app.tama_flg[ idx ] = 1;
			app.tama_next[ idx ] = 0;
			app.tama_tim[ idx ] = 0;
			app.tama_sch[ idx ] = -1;
			app.tama_ofs_chr[ idx ] = -1;
			app.tama_img[ idx ] = 76;
			app.tama_zan_pat[ idx ] = -1;
			app.tama_zan_pat2[ idx ] = -1;
			app.tama_zof_x[ idx ] = app.tama_zof_y[ idx ] = 0;
			app.tama_deg_add[ idx ] = 0;
			app.tama_blink[ idx ] = 0;
			app.tama_height[ idx ] = 0;
			app.tama_map_not_hit_cnt[ idx ] = 1;
			app.tama_efe[ idx ] = 99;
			app.tama_img_pat_base[ idx ] = 0;
			app.tama_wait[ idx ] = 0;
			app.tama_life_cnt[ idx ] = 0;
			app.tama_make_chr[ idx ] = 0;

			app.tama_alpha[ idx ] = 100;
			app.tama_zoom[ idx ] = 100;

			app.tama_search_wait[ idx ] = 0;
			app.tama_search_dis[ idx ] = 0;
			app.tama_data[ idx ] = 0;
		}

		return idx;
	}

	int time_tama_make( gameSystem.GameLib app, short posX, short posY, short sizX, short sizY, short str, short tim, int flg )
	{
		int		idx;

		idx = tama_make( app );
		if( idx != -1 ) {
			// Coordinates are stored multiplied by KEY_DIR_18, while the height lookup uses the
			// raw cell posX / 60, posY / 60, so the position must lie inside the map.
			app.tama_x[ idx ] = posX * KEY_DIR_18;
			app.tama_y[ idx ] = posY * KEY_DIR_18;
			app.tama_size_x[ idx ] = sizX;
			app.tama_size_y[ idx ] = sizY;
			app.tama_str[ idx ] = str;
			app.tama_height[ idx ] = (sbyte)( app.map_dat_height[ posX / 60 ][ posY / 60 ] & KEY_DIR_1 );
			app.tama_spd[ idx ] = app.tama_spd_x[ idx ] = app.tama_spd_y[ idx ] = 0;
			app.tama_tim[ idx ] = tim;
			// The 1 set by tama_make stays and flg plus the fixed bits are added on top.
			app.tama_flg[ idx ] |= ( flg | KEY_DIR_2 | 2 | KEY_DIR_18 );

			app.tama_near_search_cnt[ idx ] = 1;
			app.tama_near_search_deg[ idx ] = -1;
		}

		return idx;
	}
	/* 玉初期化処理ここまで */

	//*******************************************************************************
	//	キャラクタ表示
	//*******************************************************************************

	/*------------------------------*/
	//	キャラクタ描画
	/*------------------------------*/
	void draw_chr( gameSystem.GameLib app, int idx, int x, int y, int pat, int pri )
	{
		draw_chr_sub( app, idx, x, y, pat, pri, 100, 100 );
	}

	void draw_chr_center( gameSystem.GameLib app, int idx, int x, int y, int pat, int pri, int alpha, int zoom )
	{
		int			patUnit;
		int			patX, patY;

		// Each pattern has four chr_ptn entries; entries 2 and 3, masked to 8 bits and doubled,
		// give width and height, and x, y move back by half so the sprite is centred. A width
		// entry of 20 gives 40 dots and shifts x left by 20.
		patUnit = pat * 4;
		patX = (int)( chr_ptn[ patUnit + 2 ] & 0xFF ) * 2;
		patY = (int)( chr_ptn[ patUnit + 3 ] & 0xFF ) * 2;

		x -= patX / 2;
		y -= patY / 2;

		draw_chr_sub_sub( app, idx, x, y, pat, pri, alpha, zoom, zoom, 0 );
	}

	void draw_chr_sub( gameSystem.GameLib app, int idx, int x, int y, int pat, int pri, int alpha, int zoom )
	{
		draw_chr_sub_sub( app, idx, x, y, pat, pri, alpha, zoom, zoom, 0 );
	}

	void draw_chr_sub_sub( gameSystem.GameLib app, int idx, int x, int y, int pat, int pri, int alpha, int zoomX, int zoomY, int zoomFlg )
	{
		// 描画処理
		int		i, j;

		int		w, h;
		int		chr_ofs_x, chr_ofs_y;
		int		drawLine;

		chr_ofs_x = app.chr_disp_off_x;
		chr_ofs_y = app.chr_disp_off_y;

		drawLine = app.draw_chr_line;

		// Priorities below -10000 become -1, zero becomes y before clipping, positive values are
		// raised by 0x2400, and -10000 to -1 pass through unchanged.
		if( pri < -10000 ) {
			// 0以下を負の数に正規化
			pri = -1;
		} else if( pri >= 0 ) {
			// 0以上は第二プライオリティの値に
			if( pri == 0 ) {
				pri = y;
			} else {
				pri += 0x2400;
			}
		}

		// pat now indexes the pattern's first chr_ptn entry, four entries per pattern.
		pat = ( int )( pat << 2 );
		w = chr_ptn[ pat + 2 ] * 2;
		j = 0;

		// With zoomFlg 0 the width is cut at scr_put_dot_size_x, fully off-screen sprites return,
		// and j counts dots cut from the left: x = -10, w = 40 gives j = 10 and x = 0, leaving 30
		// dots drawn.
		if( zoomFlg == 0 ) {
			// 可変ウインドウ内ですか？
			if( x + w > app.scr_put_dot_size_x ) {
				// 矩形の範囲を超えた右座標をはじく
				w = app.scr_put_dot_size_x - x;
				if( w <= 0 ) {
					return;
				}
			} else {
				if( x + w <= 0 ) {
					return;
				}
			}

			j = 0;
			if( x < 0 ) {
				// 左
				j = 0 - x;
				x = 0;
			}
		}

		h = chr_ptn[ pat + 3 ] * 2;
		i = 0;

		// Vertical clipping works the same way but against draw_chr_line, with i counting rows cut
		// from the top.
		if( zoomFlg == 0 ) {
			if( y + h > drawLine )            {	/* ﾏｯﾌﾟｸﾞﾗﾌｨｯｸｻｲｽﾞﾖｺﾞｰｴﾓﾝ?            */
				// 矩形の範囲を超えた下座標をはじく
				h = drawLine - y;
				if( h <= 0 ) {
					return;
				}
			} else {
				if( y + h <= 0 ) {
					return;
				}
			}

			i = 0;
			if( y < 0 ) {
				// 上
				i = 0 - y;
				y = 0;
			}
		}

		// The screen offset is added after clipping, so clipping works in screen-local
		// coordinates.
		x = x + app.scr_ofs_x;
		y = y + app.scr_ofs_y;

		// Zoom below 100 on either axis keeps the sprite centred horizontally and bottom-aligned,
		// and zoom below 1 draws nothing; w = 40, j = 0, zoomX = 50 gives x += 20 - 10 = 10.
		if( zoomX < 100 || zoomY < 100 ) {
			// 拡縮をする時の座標調整。
			if( zoomX < 1 || zoomY < 1 ) {
				return;
			}

			if( zoomFlg == 0 ) {
				x += w / 2 - ( w / 2 - j ) * zoomX / 100;
				y += h - ( h - i ) * zoomY / 100;
			}
		}

		// A sprite is queued only when more than one dot remains on each axis and all_img[idx] is
		// not -1; source offsets and sizes are halved back to chr_ptn units and the zoom is
		// doubled for SprReqSub.
		if( (j >= 0) && (i >= 0) && ((h - i) > 1) && ((w - j) > 1) ) {
			if( (idx >= 0) && (shared_data.all_img[ idx ] != -1 ) ) {

				SprReqSub(shared_data.all_img[ idx ],
						x,
						y,
						(chr_ptn[ pat ] * 2 + j + chr_ofs_x) / 2,
						(chr_ptn[ pat + 1] * 2 + i + chr_ofs_y) / 2,
						(w - j) / 2,
						(h - i) / 2,
						0,
						0,
						zoomX * 2,
						zoomY * 2,
						0,
						pri,
						0,
						alpha,
						100
				);

			}
		}
	}

	//-------------------------------------------------------------------------------
	//	Minimap marks of the current map in dots: kind 2 an exit, 3 an unopened chest, -1 an opened
	//	chest; kind 1 removes the mark at x, y. The marks start over when the map changes.
	//-------------------------------------------------------------------------------
	void mini_map_point_set( gameSystem.GameLib app, int x, int y, int w, int h, int kind )
	{
		int i, j;
		int map = app.scr_hensu[ 299 ] << 2 | app.scr_hensu[ 300 ];

		if( mini_map_point_map != map ) {
			mini_map_point_map = map;
			mini_map_point_cnt = 0;
		}
		for( i = 0; i < mini_map_point_cnt; i ++ ) {
			if( mini_map_point[ i, 0 ] == x && mini_map_point[ i, 1 ] == y ) {
				break;
			}
		}
		if( kind == 1 ) {
			// The last mark takes the place of the removed one.
			if( i < mini_map_point_cnt ) {
				mini_map_point_cnt --;
				for( j = 0; j < 5; j ++ ) {
					mini_map_point[ i, j ] = mini_map_point[ mini_map_point_cnt, j ];
				}
			}
			return;
		}
		if( i == mini_map_point_cnt ) {
			if( i >= mini_map_point.GetLength( 0 ) ) {
				return;
			}
			mini_map_point_cnt ++;
		}
		mini_map_point[ i, 0 ] = x;
		mini_map_point[ i, 1 ] = y;
		mini_map_point[ i, 2 ] = w;
		mini_map_point[ i, 3 ] = h;
		mini_map_point[ i, 4 ] = kind;
	}

	//-------------------------------------------------------------------------------
	//	Minimap in the top right corner: the map around the followed character shrunk by
	//	mini_map_zoom (sized by game_map_show_init when the map loads), the marks, then the
	//	frame. Image maps (mini_map_png_act) are shown by game_map_show instead.
	//-------------------------------------------------------------------------------
	void mini_map_draw( gameSystem.GameLib app )
	{
		int i, x, y, zw, zh, dw, dh, ox, oy, px, py, beforeTex;

		if( app.mini_map_zoom <= 0 || app.mini_map_png_act != 0 ) {
			return;
		}
		zw = app.mini_map_put_w * 60 / app.mini_map_zoom;
		zh = app.mini_map_put_h * 60 / app.mini_map_zoom;
		x = 960 + screen_ofx - zw - 16;
		y = 16 - screen_ofy;
		mini_map_write( app, x, y, app.mini_map_put_w, app.mini_map_put_h );

		// The view origin as mini_map_write's scroll puts it: centred on the character, then
		// held inside the scroll limits.
		dw = app.mini_map_put_w * 60;
		dh = app.mini_map_put_h * 60;
		ox = app.gchr_x[ app.v2_scr_chr ] - dw / 2 + 30;
		oy = app.gchr_y[ app.v2_scr_chr ] - dh / 2 + 30;
		if( ox < app.scr_min_x ) {
			ox = app.scr_min_x;
		} else if( ox + dw >= app.scr_max_x ) {
			ox = app.scr_max_x - dw;
		}
		if( oy < app.scr_min_y ) {
			oy = app.scr_min_y;
		} else if( oy + dh >= app.scr_max_y ) {
			oy = app.scr_max_y - dh;
		}
		beforeTex = shared_data.fill_tex_no;
		shared_data.fill_tex_no = -1;
		if( mini_map_point_map == ( app.scr_hensu[ 299 ] << 2 | app.scr_hensu[ 300 ] ) ) {
			for( i = 0; i < mini_map_point_cnt; i ++ ) {
				px = mini_map_point[ i, 0 ] - ox;
				py = mini_map_point[ i, 1 ] - oy;
				if( px + mini_map_point[ i, 2 ] <= 0 || px >= dw || py + mini_map_point[ i, 3 ] <= 0 || py >= dh ) {
					continue;
				}
				__setColor( app, mini_map_point[ i, 4 ] == 2 ? 0x00FFFF : mini_map_point[ i, 4 ] == 3 ? 0xFFFF00 : 0x808080 );
				_fillRect( x + px / app.mini_map_zoom, y + py / app.mini_map_zoom,
							System.Math.Max( 4, mini_map_point[ i, 2 ] / app.mini_map_zoom ), System.Math.Max( 4, mini_map_point[ i, 3 ] / app.mini_map_zoom ) );
			}
		}
		shared_data.fill_tex_no = beforeTex;
		mini_map_waku_draw( app, x, y, zw, zh );
	}
}
