/**
 * 雲海の王者
 */
using UnityEngine;

public partial class gameSystem {
	private short[][][]	gatya_op_tbl							= {};
	private int[][][]	gatya_rare_tbl						= {};
	private int[]	kumo2_col_tbl						= {};
	private int[,,]	kumo2_ctrl_tbl						= new int[0,0,0];
	private int	pack_name;
	private int[][]	top_obj_make_area_tbl				= {new int[] {0}, new int[] {0}, new int[] {0}, new int[] {0}, new int[] {0}, new int[] {0}, new int[] {0}, new int[] {0}, new int[] {0}, new int[] {0}, new int[] {0}, new int[] {0}, new int[] {0}, new int[] {0}, new int[] {0}, new int[] {0}, new int[] {0}, new int[] {0}, new int[] {0}, new int[] {0}, new int[] {0}, new int[] {0}, new int[] {0}, new int[] {0}, new int[] {0}, new int[] {0}, new int[] {0}, new int[] {0}, new int[] {0}};	// placeholder: no weather objects (areas 1-29)
	private int[,]	top_obj_make_tbl						= new int[0,0];
	private int[,]	world_snow_area_tbl					= new int[0,0];
	private int	zoom_normal_flg;

/// <summary>
/// Opens the store page with Application.OpenURL on a market URL built from pack_name, then clears
/// review_flg (which kakin_menu_save_init sets to 1 in mode 0). It records the visit in sys_save
/// and writes both the system block and the paid-point block to storage. Finally it reports the
/// point total through kakin_point_update, so the outside value matches what was just saved.
/// </summary>
private	void review_jump_set( GameLib app )
{
	Application.OpenURL( "market://details?id="+pack_name );

	app.review_flg = 0;
	back_draw_cnt = 3;
	// The script flag here and the script-variable changes further down apply only when title_jump
	// is 0.
	if( app.title_jump == 0 ){
		app.scr_flg[185] = 1;
	}
	app.sys_save[KEY_DIR_18] = 1;
	data_idx_save( app, app.sys_save, 0, 0, SYS_KEY_BUTTON_ON );

	// Slot 6 always receives the whole kakin_hensu array. Every point change in this class ends
	// with this same call.
	data_idx_save_short( app, app.kakin_hensu, 6, 0, app.kakin_hensu.Length );

	kakin_point_update( app );
	if( app.title_jump == 0 ){
		// Only the value 9 in scr_hensu[277] is remapped: it becomes 0 and scr_hensu[276] becomes
		// 1. Any other value is left as it is.
		if( app.scr_hensu[277] == 9 ){
			app.scr_hensu[276] = 1;
			app.scr_hensu[277] = 0;
		}
		// Clears just the single 0x4000000 bit of cptDrw and keeps every other drawing bit.
		app.cptDrw &= ~0x4000000;
	}
}
/// <summary>
/// Prepares the menu for the paid-point shop. Mode 0 raises a review request. Any other mode is
/// kept in kakin_jump_flg, and mode 3 also marks that the point total may change. When
/// kakin_shop_flg is 0 the whole field menu state is reset and the player's position is recorded.
/// Otherwise only menu_save_init runs, and the shop flag moves to 2.
/// </summary>
private	void kakin_menu_save_init( GameLib app, short mode )
{
	// The current cursors are copied into other selection fields first, because the branch below
	// sets selSys and selGrp to 0.
	app.selOpt = app.selSys;
	app.selUse = app.selGrp;
	app.selSubMnu = app.selAsk;

	if( mode==0 ){
		app.review_flg = 1;
	} else {
		app.kakin_jump_flg = mode;
		if( mode==3 ){
			kakin_point_henkou = true;
		}
	}

	if( app.kakin_shop_flg==0 ){
		app.selMnu= 8;
		app.selSys= 0;

		app.not_flip_cnt = 2;
		// The player's object position and facing are taken at plyIdx and stored in script
		// variables. Three other script variables are kept in keep_msg_game slots 0 to 2.
		app.scr_hensu[294] = app.gchr_object_x[app.plyIdx];
		app.scr_hensu[295] = app.gchr_object_y[app.plyIdx];
		app.scr_hensu[1110] = app.gchr_muki[app.plyIdx];
		app.keep_msg_game[0] = app.scr_hensu[276];
		app.keep_msg_game[1] = app.scr_hensu[277];
		app.keep_msg_game[2] = app.scr_hensu[7];
		
		app.mnuFlg = KEY_DIR_SHARP;
		app.player_max = (sbyte)player_num_get( app );
		app.map_name_pha = 0;
		app.itemIdxSta	= 0;
		app.itemIdx	= 0;
		app.show_stat_sel = 0;
		app.show_chr = 0;
		app.selGrp	= 0;
		app.selCurPos = -1;
		app.selCurSubPos = -1;
		app.item_use_mode= 0;
		app.use_item_num = -1;
		app.use_item_chr = -1;

		app.sub_cock_draw_cancel_flg = 0;

		// menu_save_init runs in both branches. The branches differ only in the field resets above
		// and in the kakin_shop_flg value.
		menu_save_init( app );
		app.sftKeyChg = 0;
	} else {
		menu_save_init( app );
		app.kakin_shop_flg = 2;
	}
}

/// <summary>
/// Only positive amounts are passed on. Zero or a negative setPoint leaves the balance and the save
/// untouched.
/// </summary>
private	void kakin_point_set( GameLib app, int setPoint )
{
	if( setPoint>0 ){
		kakin_point_add( app, setPoint );
	}
}

/// <summary>
/// The balance is an int stored in kakin_hensu at offset 0 and read with sint_get. The sum is
/// capped at 99999 before it is written back, so 99950 plus 100 stores 99999. It is then saved and
/// reported, in that order.
/// </summary>
private	void kakin_point_add( GameLib app, int addPoint )
{
	int	point = sint_get( app, app.kakin_hensu, 0 );

	point += addPoint;
	if( point>99999 ){
		point = 99999;
	}
	sint_set( app, app.kakin_hensu, 0, point );

	//課金情報を保存
	data_idx_save_short( app, app.kakin_hensu, 6, 0, app.kakin_hensu.Length );

	kakin_point_update( app );
}

/// <summary>
/// Reads the balance back from kakin_hensu rather than taking it as an argument. That way the value
/// reported to Binding is always the stored one.
/// </summary>
private	void kakin_point_update( GameLib app )
{
	int	points = sint_get( app, app.kakin_hensu, 0 );

	Binding.user_priritec_point_update( points );
}

/// <summary>
/// Rolls one lottery result into wep_data and returns the rarity tier f that was drawn. With
/// kakin_gatya_mode 0 it builds a weapon: an item, an attack value, and up to four effect pairs.
/// Any other mode picks a seed-item bundle. Tier choice walks a weight row and subtracts each
/// weight from the roll until the roll falls below one. For example, with weights {60,30,10} and a
/// roll of 75: 75 is not below 60, so 15 is left; 15 is below 30, so f is 1. A nonzero
/// gatya_event_flg forces tier 0.
/// </summary>
private	int gatya_item_generate( GameLib app, int wep_type, int rank, short[] wep_data )
{
	int 	a, b, c, d, e, f, g, h;
	short	wep_item, op_val, op_tbl;
	short[,]	wep_ui	= new short[4,2];
	short[,]	wep_op	= new short[3,KEY_DIR_6];
	int[]	wep_op_num	= new int[3];
	short	uaa;

	e = srnd_i( app, 1, 100 );
	if( app.kakin_gatya_mode == 0 ){
		for( f=0; f<gatya_rare_tbl[0][rank].Length; f++ ){
			if( e<gatya_rare_tbl[0][rank][f] )	break;
			e -= gatya_rare_tbl[0][rank][f];
		}
		if( app.gatya_event_flg!=0 ){
			f = 0;
		}
		g = gatya_item_tbl[rank][wep_type][f].Length;
		e = srnd_i( app, 1, g );
		wep_item	= gatya_item_tbl[rank][wep_type][f][e];
		op_val		= gatya_atk_tbl[rank][f];
		// Each of the three option pools for this rank is copied into wep_op, up to KEY_DIR_6
		// entries. Unused slots are padded with -1, and wep_op_num keeps the real count of each
		// pool, so options can be removed without touching the tables.
		for( b=0; b<3; b++ ){
			g = gatya_op_tbl[rank][b].Length;
			wep_op_num[b] = 0;
			for( a=0; a<KEY_DIR_6; a++ ){
				if( a<g ){
					wep_op[b,a] = gatya_op_tbl[rank][b][a];
					wep_op_num[b]++;	
				} else {
					wep_op[b,a] = -1;
				}
			}
		}

		// The fixed effects of the chosen item fill wep_ui first. They come as (id, level) pairs
		// indexed by wep_item-100, and pairs with id 0 are skipped. h counts the filled rows, and
		// wep_ui has room for four.
		h = 0;
		for( a=0; a<wep_fast_kouka_tbl[wep_item-100].Length/2; a++ ){
			if( wep_fast_kouka_tbl[wep_item-100][a*2]!=0 ){
				wep_ui[h,0] = wep_fast_kouka_tbl[wep_item-100][a*2];
				wep_ui[h,1] = wep_fast_kouka_tbl[wep_item-100][a*2+1];
				h++;
			}
		}
		// Each extra option first rolls a pool b by the weights in gatya_rare_tbl[1], then picks
		// an entry c from that pool.
		for( a=0; a<gatya_op_num_tbl[rank][f]; a++ ){
			e = srnd_i( app, 1, 100 );
			for( b=0; b<gatya_rare_tbl[1][rank].Length; b++ ){
				if( e<gatya_rare_tbl[1][rank][b] ){
					c = srnd_i( app, 1, wep_op_num[b] );
					wep_ui[h,0] = wep_op[b,c];
					op_tbl = wep_op[b,c];
					// The picked option id is removed from all three pools, so the same effect
					// cannot be drawn twice on one weapon. The entry is set to -1 and swapped
					// toward the end, and the count drops by one. For example, removing 7 from
					// {5,7,9} leaves {5,9,-1} with a count of 2.
					for( d=0; d<3; d++ ){
						for( c=0; c<wep_op_num[d]; c++ ){
							if( wep_op[d,c]==op_tbl ){
								break;
							}
						}
						if( c<wep_op_num[d] ){	//見つかったらつめる
							wep_op[d,c] = -1;
							for( ; c<wep_op_num[d]-1; c++ ){
								uaa = wep_op[d,c];
								wep_op[d,c] = wep_op[d,c+1];
								wep_op[d,c+1]	= uaa;
							}
							wep_op_num[d]--;
						}
					}
					// The option level is rolled with the same subtract-the-weights walk, over
					// gatya_rare_tbl[2], and maps to gatya_op_lv_tbl.
					e = srnd_i( app, 1, 100 );
					for( d=0; d<gatya_rare_tbl[2][rank].Length; d++ ){
						if( e<gatya_rare_tbl[2][rank][d] ){
							wep_ui[h,1] = gatya_op_lv_tbl[rank][d];
							break;
						}
						e -= gatya_rare_tbl[2][rank][d];
					}
					// Options whose id equals KEY_DIR_8 keep a quarter of the rolled level, with
					// at least 1. A roll of 12 becomes 3, and a roll of 3 becomes 1.
					if( wep_ui[h,0]==KEY_DIR_8 ){
						wep_ui[h,1] /= 4;
						if( wep_ui[h,1]==0 ){
							wep_ui[h,1] = 1;
						}
					}
					h++;
					break;
				}
				e -= gatya_rare_tbl[1][rank][b];
			}

		}

		// The output layout is: [0] item, [1] attack value, [2] pair count h, then (id, level)
		// pairs from index 3. Unfilled pairs get -1. gatya_play reads index 2 to decide how many
		// pairs to pass on.
		wep_data[0] = wep_item;
		wep_data[1] = op_val;
		wep_data[2] = (short)h;
		b = 0;
		for( a=3; a<wep_data.Length; a+=2 ){
			if( b<h ){
				wep_data[a] = wep_ui[b,0];
				wep_data[a+1] = wep_ui[b,1];
				b++;
			} else {
				wep_data[a] = -1;
				wep_data[a+1] = -1;
			}
		}
	} else {
		// The seed path uses weight row 3 and fills wep_data with zeros first. [0] becomes the
		// number of (item, count) pairs in the chosen bundle.
		for( f=0; f<gatya_rare_tbl[3][rank].Length; f++ ){
			if( e<gatya_rare_tbl[3][rank][f] )	break;
			e -= gatya_rare_tbl[3][rank][f];
		}
		if( app.gatya_event_flg!=0 ){
			f = 0;
		}
		g = gatya_seed_item_tbl[rank][f].Length;
		wep_item	= (short)srnd_i( app, 1, g );
		for( a=0; a<wep_data.Length; a++ ){
			wep_data[a] = 0;
		}
		wep_data[0] = (short)(gatya_seed_item_tbl[rank][f][wep_item].Length/2);
		// [1] is a flat bundle number: the sizes of all lower tiers plus the pick. For example,
		// with tier lengths 4 and 3, f=1 and pick 2, it is 4+2=6. The pairs are copied from index
		// 2.
		b = 0;
		for( a=0; a<f; a++ ){
			b += gatya_seed_item_tbl[rank][a].Length;
		}
		wep_data[1] = (short)(b+wep_item);
		for( a=0; a<gatya_seed_item_tbl[rank][f][wep_item].Length; a++ ){
			wep_data[2+a] = gatya_seed_item_tbl[rank][f][wep_item][a];
		}
	}

	return	f;
}

/// <summary>
/// Runs one lottery draw. With test_flg set it only generates: nothing is charged, added or saved,
/// and ret_wep_idx is -1. Otherwise gatya_renzoku_flg selects the batch path, which charges once
/// for the whole batch, or the single path. mode 1 draws from rank 0 and goes through item_chk with
/// 599 instead of deducting points. The returned rank is the tier of the first result.
/// </summary>
private	short gatya_play( GameLib app, byte mode, out int ret_wep_idx, bool test_flg )
{
	short	rank = 0;
	long	total_game_time;
	int		a;

	if( !test_flg ){
		// The batch path resets the rare counter and the 2D draw requests before anything is
		// generated. The loops below fill 11 result slots.
		if( app.gatya_renzoku_flg != 0 ){
			app.gatya_renzoku_idx = 1;
			app.gatya_rare_cnt = 0;
			draw_2d_req_init( app );
			if( app.kakin_gatya_mode == 0 ){
				for( a=0; a<11; a++ ){
					if( mode==1 ){
						app.renzoku_wep_rare_save[a] = (short)gatya_item_generate( app, 0, 0, app.generate_data );
					} else {
						app.renzoku_wep_rare_save[a] = (short)gatya_item_generate( app, app.selOdr, app.selOpt+1, app.generate_data );
					}
					// generate_data[2] decides how many (id, level) pairs follow the attack value
					// in the call to add_have_wep_item. Any other count takes the last branch with
					// four pairs, and the unused pairs carry -1 from the generator.
					if( app.generate_data[2] == 1 ){
						app.renzoku_wep_idx_save[a] = add_have_wep_item( app, app.generate_data[0], 2, new short[]{ app.generate_data[1], app.generate_data[3], app.generate_data[4] });
					} else if( app.generate_data[2] == 2 ){
						app.renzoku_wep_idx_save[a] = add_have_wep_item( app, app.generate_data[0], 2, new short[]{ app.generate_data[1], app.generate_data[3], app.generate_data[4],
							app.generate_data[5], app.generate_data[6] });
					} else if( app.generate_data[2] == 3 ){
						app.renzoku_wep_idx_save[a] = add_have_wep_item( app, app.generate_data[0], 2, new short[]{ app.generate_data[1], app.generate_data[3], app.generate_data[4],
							app.generate_data[5], app.generate_data[6], app.generate_data[7], app.generate_data[8] });
					} else {
						app.renzoku_wep_idx_save[a] = add_have_wep_item( app, app.generate_data[0], 2, new short[]{ app.generate_data[1], app.generate_data[3], app.generate_data[4],
							app.generate_data[5], app.generate_data[6], app.generate_data[7], app.generate_data[8], app.generate_data[9], app.generate_data[10] });
					}
					// Every result of tier 2 or higher is counted in gatya_rare_cnt.
					if( app.renzoku_wep_rare_save[a] >= 2 ){
						app.gatya_rare_cnt++;
					}
				}
				rank = app.renzoku_wep_rare_save[0];
				ret_wep_idx = app.renzoku_wep_idx_save[0];

				// The price is taken once per batch. In mode 1, gatya_10_price_tbl[0] becomes the
				// item_chk count. Otherwise entry 1 is subtracted from the balance, and the seed
				// batch below uses entry 2.
				if( mode==1 ){
					app.item_chk_cnt = gatya_10_price_tbl[0];
					item_chk( app, 599, 0 );
				} else {
					sint_add( app, app.kakin_hensu, 0, gatya_10_price_tbl[1]*-1 );
					
					analytics_send_idx( app, KEY_DIR_13, 1 );
				}
				// The result image is pattern 5163 plus rank, one higher when kakin_gatya_flg is
				// not 1. It is drawn at 480,320 shifted by the screen offsets.
				if( app.kakin_gatya_flg == 1 ){
					draw_2d_req( app, 5163+rank, 480+screen_ofx, 320+screen_ofy );
				} else {
					draw_2d_req( app, 5163+rank+1, 480+screen_ofx, 320+screen_ofy );
				}
			} else {
				// In a seed batch, renzoku_wep_idx_save holds each result's pair count rather than
				// a weapon index. Every (item, count) pair is stored and granted through item_chk
				// with item_chk_cnt set to its count.
				for( a=0; a<11; a++ ){
					if( mode==1 ){
						app.renzoku_wep_rare_save[a] = (short)gatya_item_generate( app, 0, 0, app.generate_data );
					} else {
						app.renzoku_wep_rare_save[a] = (short)gatya_item_generate( app, 0, app.selOpt+1, app.generate_data );
					}
					if( app.renzoku_wep_rare_save[a] >= 2 ){
						app.gatya_rare_cnt++;
					}
					app.renzoku_wep_idx_save[a] = app.generate_data[0];
					for( int i = 0; i < app.generate_data[0]; ++i ){
						app.renzoku_item_no_save[a,i] = app.generate_data[2+i*2];
						app.renzoku_item_num_save[a,i] = app.generate_data[3+i*2];
						app.item_chk_cnt = app.generate_data[3+i*2];
						item_chk( app, app.generate_data[2+i*2], 1 );
					}
				}
				rank = app.renzoku_wep_rare_save[0];
				ret_wep_idx = 0;
				sint_add( app, app.kakin_hensu, 0, gatya_10_price_tbl[2]*-1 );
				
				analytics_send_idx( app, KEY_DIR_13, 1 );
				if( app.kakin_gatya_flg == 1 ){
					draw_2d_req( app, 5163+rank, 480+screen_ofx, 320+screen_ofy );
				} else {
					draw_2d_req( app, 5163+rank+1, 480+screen_ofx, 320+screen_ofy );
				}
			}

			// The game time is taken before startGameTime is overwritten, and the same value goes
			// to both saves. The first slot is sys_save[4] below 3, or one past it from 3 up: a
			// value of 2 saves to slot 2, and 3 saves to slot 4. Slot 3 is always written as well,
			// then the paid-point block.
			total_game_time = now_get_game_time(app);
			app.startGameTime = currentTimeMillis();
			if( app.sys_save[4] < 3 ){
				game_save( app, total_game_time, app.sys_save[4] );
			} else {
				game_save( app, total_game_time, app.sys_save[4]+1 );
			}
			game_save( app, total_game_time, 3 );

			//課金情報を保存
			data_idx_save_short( app, app.kakin_hensu, 6, 0, app.kakin_hensu.Length );
		} else {
			draw_2d_req_init( app );
			if( app.kakin_gatya_mode == 0 ){
				if( mode==1 ){
					rank = (short)gatya_item_generate( app, 0, 0, app.generate_data );
					item_chk( app, 599, 0 );
					analytics_send_idx( app, KEY_DIR_11, 1 );
				} else {
					rank = (short)gatya_item_generate( app, app.selOdr, app.selOpt+1, app.generate_data );
					// In a single draw, a nonzero gatya_event_flg skips the charge here and also
					// the saves at the end of this branch.
					if( app.gatya_event_flg == 0 ){
						sint_add( app, app.kakin_hensu, 0, gatya_price_tbl[app.selOpt]*-1 );
						
						analytics_send_idx( app, KEY_DIR_12, 1 );
					}
				}
				if( app.kakin_gatya_flg == 1 ){
					draw_2d_req( app, 5163+rank, 480+screen_ofx, 320+screen_ofy );
				} else {
					draw_2d_req( app, 5163+rank+1, 480+screen_ofx, 320+screen_ofy );
				}
				if( app.generate_data[2] == 1 ){
					ret_wep_idx = add_have_wep_item( app, app.generate_data[0], 2, new short[]{ app.generate_data[1], app.generate_data[3], app.generate_data[4] });
				} else if( app.generate_data[2] == 2 ){
					ret_wep_idx = add_have_wep_item( app, app.generate_data[0], 2, new short[]{ app.generate_data[1], app.generate_data[3], app.generate_data[4],
						app.generate_data[5], app.generate_data[6] });
				} else if( app.generate_data[2] == 3 ){
					ret_wep_idx = add_have_wep_item( app, app.generate_data[0], 2, new short[]{ app.generate_data[1], app.generate_data[3], app.generate_data[4],
						app.generate_data[5], app.generate_data[6], app.generate_data[7], app.generate_data[8] });
				} else {
					ret_wep_idx = add_have_wep_item( app, app.generate_data[0], 2, new short[]{ app.generate_data[1], app.generate_data[3], app.generate_data[4],
						app.generate_data[5], app.generate_data[6], app.generate_data[7], app.generate_data[8], app.generate_data[9], app.generate_data[10] });
				}
			} else {
				// Seed mode with mode 1 generates nothing, so rank stays 0.
				if( mode==1 ){
					/* 使わない */
				} else {
					rank = (short)gatya_item_generate( app, 0, 1, app.generate_data );
					if( app.gatya_event_flg == 0 ){
						sint_add( app, app.kakin_hensu, 0, gatya_price_tbl[3]*-1 );
						
						analytics_send_idx( app, KEY_DIR_12, 1 );
					}
				}
				if( app.kakin_gatya_flg == 1 ){
					draw_2d_req( app, 5163+rank, 480+screen_ofx, 320+screen_ofy );
				} else {
					draw_2d_req( app, 5163+rank+1, 480+screen_ofx, 320+screen_ofy );
				}
				// Every (item, count) pair of the seed bundle is granted through item_chk, with
				// item_chk_cnt set to the count first.
				for( a=0; a<app.generate_data[0]; a++ ){
					app.item_chk_cnt = app.generate_data[3+a*2];
					item_chk( app, app.generate_data[2+a*2], 1 );
				}
				ret_wep_idx = 0;
			}
			if( app.gatya_event_flg == 0 ){
				total_game_time = now_get_game_time(app);
				app.startGameTime = currentTimeMillis();
				if( app.sys_save[4] < 3 ){
					game_save( app, total_game_time, app.sys_save[4] );
				} else {
					game_save( app, total_game_time, app.sys_save[4]+1 );
				}
				game_save( app, total_game_time, 3 );

				//課金情報を保存
				data_idx_save_short( app, app.kakin_hensu, 6, 0, app.kakin_hensu.Length );
			}
		}
	} else {
		if( app.kakin_gatya_mode == 0 ){
			if( mode==1 ){
				rank = (short)gatya_item_generate( app, 0, 0, app.generate_data );
			} else {
				rank = (short)gatya_item_generate( app, app.selOdr, app.selOpt+1, app.generate_data );
			}
		} else {
			if( mode==1 ){

/* 使わない */
			} else {
				rank = (short)gatya_item_generate( app, 0, 1, app.generate_data );
			}
		}
		ret_wep_idx = -1;
	}
	return	rank;
}

/// <summary>
/// Sets the sideways wind applied to type 1 map objects. Only vec 0 or 2 produces wind. Its
/// strength is 4 or 8, chosen by the KEY_DIR_23 script flag, when scr_hensu[299] is not positive,
/// and 5 otherwise. vec 0 turns the direction negative: vec 0 with the flag set gives -8.
/// </summary>
private	void	map_top_obj_wind_set( GameLib app, int vec )
{
	app.map_top_obj_wind = 0;
	if( vec==0 || vec==2 ){
		if( app.scr_hensu[299] <= 0 ){
			if( app.scr_flg[KEY_DIR_23] == 0 ){
				app.map_top_obj_wind = 4;
			} else {
				app.map_top_obj_wind = 8;
			}
		} else {
			app.map_top_obj_wind = 5;
		}
		if( vec==0 )	app.map_top_obj_wind *= -1;
	}
}

/// <summary>
/// Rows of world_snow_area_tbl are x0, y0, x1, y1. The test includes the low edges and excludes the
/// high ones. The result is 1 on the first row that contains the point, else 0.
/// </summary>
private	int	snow_area_chk( GameLib app, int x, int y )
{
	int		i, n;
	int		ret = 0;
	
	n = world_snow_area_tbl.GetLength(0);
	for( i=0; i<n; i++ ){
		if( x>=world_snow_area_tbl[i,0]
		 && x<world_snow_area_tbl[i,2]
		 && y>=world_snow_area_tbl[i,1]
		 && y<world_snow_area_tbl[i,3] ){
			ret = 1;
			break;
		}
	}
	return ret;
}

/// <summary>
/// Returns the index of the first scr_stop rectangle containing the point, with the same edge rule
/// as snow_area_chk. A point inside no rectangle also yields 0.
/// </summary>
private	int		map_stop_area_chk( GameLib app, int x, int y )
{
	int		i;
	int		ret = 0;

	for( i=0; i<app.scr_stop_cnt; i++ ){
		if( x>=app.scr_stop[i][0]
		 && x<app.scr_stop[i][2]
		 && y>=app.scr_stop[i][1]
		 && y<app.scr_stop[i][3] ){
			ret = i;
			break;
		}
	}
	return	ret;
}

/// <summary>
/// Marks all 400 slots free with -1, the value map_top_obj_make searches for. It then lets
/// map_top_obj_chk decide whether effects run at the player's spot.
/// </summary>
private	void	map_top_obj_init( GameLib app )
{
	app.map_top_obj_on = 0;
	app.map_top_obj_make_time = 0;
	app.map_top_obj_make_time_max = 0;
	app.map_top_obj_type = 0;
	app.map_top_obj_mode = 0;
	app.map_top_obj_sub_time = 0;

	for( int i=0; i<400; i++ ){
		app.map_top_obj_use[i] = -1;
		app.map_top_obj_x[i] = 0;
		app.map_top_obj_y[i] = 0;
		app.map_top_obj_ptn[i] = -1;
	}
	map_top_obj_chk(app);
}

/// <summary>
/// Takes the first free slot out of 400, or returns -1 when every slot is in use. Positions and
/// speeds arrive already multiplied by 65535, and alpha starts at 100.
/// </summary>
private int	map_top_obj_make( GameLib app, int type, int x, int y, int ptn, int spdx, int spdy )
{
	int	i;

	for( i=0; i<400; i++ ){
		if( app.map_top_obj_use[i] == -1 )	break;
	}
	if( i<400 ){
		app.map_top_obj_use[i] = (sbyte)type;
		app.map_top_obj_x[i] = x;
		app.map_top_obj_y[i] = y;
		app.map_top_obj_ptn[i] = ptn;
		app.map_top_obj_spdx[i] = spdx;
		app.map_top_obj_spdy[i] = spdy;
		app.map_top_obj_time[i] = 0;
		app.map_top_obj_alpha[i] = 100;
		app.map_top_obj_work[i] = 0;
		return i;
	}
	return -1;
}

/// <summary>
/// When scr_hensu[299] is not positive, effects are always on with type 0. Otherwise row
/// scr_hensu[299]-1 of top_obj_make_area_tbl holds the type in element 0 and the allowed stop-area
/// indices after it. For example, with row {2,4,7} and the player in area 7, the type is 2 and
/// effects are on.
/// </summary>
private	void	map_top_obj_chk( GameLib app )
{
	int	a, b;
	sbyte	ret;

	if( app.scr_hensu[299] <= 0 ){
		app.map_top_obj_on = 1;
		app.map_top_obj_type = 0;
	} else {
		b = map_stop_area_chk( app, app.gchr_x[app.plyIdx], app.gchr_y[app.plyIdx] );
		ret = 0;
		for( a=1; a<top_obj_make_area_tbl[app.scr_hensu[299]-1].Length; a++ ){
			if( top_obj_make_area_tbl[app.scr_hensu[299]-1][a]==b ){
				ret = 1;
				app.map_top_obj_type = top_obj_make_area_tbl[app.scr_hensu[299]-1][0];
				break;
			}
		}
		app.map_top_obj_on = ret;
	}
}

/// <summary>
/// Called once per frame. It spawns new objects, moves every live slot, frees the slots that leave
/// the screen or fade out, and draws the rest. Nothing happens while scr_flg[139] is set. While
/// rireki_disp_flg is set, spawning and some motion stop.
/// </summary>
private	void	map_top_obj_draw( GameLib app )
{
	int		a, b;
	int		ofx = 0, ofy = 0;
	int		i = 0;
	int		spd_ofx;
	int[]	gomi_ofx = {-32767, 0, 32767};
	int		wind;
	int		p1, p3, p0;
	int[]	col = new int[3];

	if( app.map_top_obj_on != 0 ){
		if( app.scr_flg[139] == 0 ){
			if( app.rireki_disp_flg==0 ){
				app.map_top_obj_make_time++;

				if( app.map_top_obj_type == 0 || app.map_top_obj_type == 3 ){
					// Types 0 and 3 spawn one object every 600 frames. It comes from a random row
					// 0 to 7 of top_obj_make_tbl: x offset, base pattern plus 0 to 2, and x and y
					// speed. The zoomed case doubles the offset and starts half a screen left.
					if( app.map_top_obj_make_time % 600 == 0 && app.scr_flg[182]==0 ){
						// The type 3 sequence runs 0 to 1 to 2 to 3 and back to 0. It leaves 0 on
						// a 600th frame with a random chance below KEY_DIR_16 in 100, if no script
						// lock or message wait is active. Mode 1 lasts 10 frames. Mode 2 lasts
						// until a lock, a wait, or a roll every 300 frames. Mode 3 lasts KEY_DIR_6
						// frames.
						if( app.map_top_obj_type == 3 && app.map_top_obj_mode == 0 &&
							srnd(app) % 100 < KEY_DIR_16 && !Scr_lock_chk(app) && app.scr_msg_wait == 0 ){
							app.map_top_obj_mode = 1;
						}
						if( app.map_top_obj_type == 0 || app.map_top_obj_mode==0 ){
							i = srnd(app) & 7;
							a = top_obj_make_tbl[i,1] + srnd(app) % 3;
							
							if( layer_zoom[1] != 1.0f || zoom_normal_flg != 0 ){
								ofx = app.scr_x-screen_width/2 + top_obj_make_tbl[i,0]*2 + srnd(app) % KEY_ALL_WORK_IDX - 60;
								ofy = app.scr_y-320 - get_ptn_height( app, a )*2;
							} else {
								ofx = app.scr_x + top_obj_make_tbl[i,0] + srnd(app) % KEY_ALL_WORK_IDX - 60;
								ofy = app.scr_y - get_ptn_height( app, a )*2;
							}
							map_top_obj_make( app, 0, ofx * 65535, ofy * 65535, a, top_obj_make_tbl[i,2], top_obj_make_tbl[i,3] );
						}
					}
					if( app.map_top_obj_type == 3 ){
						if( app.map_top_obj_mode >= 1 ){
							if( app.map_top_obj_mode == 3 ){
								app.map_top_obj_sub_time++;
								if( app.map_top_obj_sub_time >= KEY_DIR_6 ){
									app.map_top_obj_mode = 0;
									app.map_top_obj_sub_time = 0;
								}
							} else if( app.map_top_obj_mode == 1 ){
								app.map_top_obj_sub_time++;
								if( app.map_top_obj_sub_time >= 10 ){
									app.map_top_obj_mode = 2;
									app.map_top_obj_sub_time = 0;
								}
							} else if( app.map_top_obj_mode == 2 ){
								if( Scr_lock_chk(app) || app.scr_msg_wait != 0 ){
									app.map_top_obj_mode = 3;
									app.map_top_obj_sub_time = 0;
								} else if( app.map_top_obj_make_time % 300 == 0 && srnd(app) % 100 < KEY_DIR_26 ){
									app.map_top_obj_mode = 3;
									app.map_top_obj_sub_time = 0;
								}

								// In mode 2, every fifth frame spawns a row of KEY_DIR_10 type 3
								// objects across one and a half screen widths. Because the frame
								// is a multiple of 5, a is always 0 or 5, so the row alternates
								// between two shifts. They get no pattern (-1), so the loop below
								// moves them but never draws them.
								if( app.map_top_obj_make_time % 5 == 0 ){
									a = app.map_top_obj_make_time % 10;
									b = KEY_DIR_10;
									for( i=0; i<b; i++ ){
										ofx = -screen_ofx-screen_width/2 + (screen_width+screen_width/2) / b * i + srnd(app) % KEY_DIR_6 - 10 - (screen_width+screen_width/2) / b / 10 * a;
										ofy = -screen_ofy-KEY_DIR_ANA_ALL + srnd(app) % KEY_DIR_16;
										spd_ofx = map_top_obj_make( app, 3, ofx * 65535, ofy * 65535, -1, 
											(KEY_DIR_6 - (srnd(app) % KEY_DIR_6-10)) * 65535, (KEY_DIR_26 - (srnd(app) % KEY_DIR_6-10)) * 65535 );
										if( spd_ofx >= 0 ){
											app.map_top_obj_work[spd_ofx] = 330;
										}
									}
								}
							}
						}
					}
				} else if( app.map_top_obj_type == 2 && app.map_top_obj_make_time % 600 == 0 ){
					// Type 2 uses rows 8 to 15. A random variant from 0 to 7 is packed into the
					// pattern from bit KEY_DIR_10 upward. The low 24 bits keep the pattern number,
					// and the variant is taken back out when the object is drawn.
					i = (srnd(app) & 7) + 8;
					a = top_obj_make_tbl[i,1] | ((srnd(app) & 7) << KEY_DIR_10);
					if( layer_zoom[1] != 1.0f || zoom_normal_flg != 0 ){
						ofx = app.scr_x-screen_width/2 + top_obj_make_tbl[i,0]*2 + srnd(app) % KEY_ALL_WORK_IDX - 60;
						ofy = app.scr_y-320 - get_ptn_height( app, a&0xffffff );
					} else {
						ofx = app.scr_x + top_obj_make_tbl[i,0] + srnd(app) % KEY_ALL_WORK_IDX - 60;
						ofy = app.scr_y - get_ptn_height( app, a&0xffffff );
					}
					map_top_obj_make( app, 2, ofx * 65535, ofy * 65535, a, top_obj_make_tbl[i,2], top_obj_make_tbl[i,3] );
				}
			}
			wind = app.map_top_obj_wind * 65535;
			clip_enable_flg = false;
			// Positions are fixed point with 65535 per pixel. Types 0 and 2 live in world space
			// and subtract scr_x and scr_y. Types 1 and 3 are already screen positions.
			for( a=0; a<400; a++ ){
				if( app.map_top_obj_use[a] >= 0 ){
					if( app.map_top_obj_use[a] == 0 ){
						app.map_top_obj_x[a] += app.map_top_obj_spdx[a];
						app.map_top_obj_y[a] += app.map_top_obj_spdy[a];

						ofx = app.map_top_obj_x[a] / 65535 - app.scr_x;
						ofy = app.map_top_obj_y[a] / 65535 - app.scr_y;

						// Whenever the type 3 sequence is active, type 0 objects lose 10 alpha per
						// frame. They are gone within 10 frames, because alpha 0 frees the slot
						// below.
						if( app.map_top_obj_mode >= 1 ){
							app.map_top_obj_alpha[a] -= 10;
							if( app.map_top_obj_alpha[a] <= 0 ){
								app.map_top_obj_alpha[a] = 0;
							}
						}
					} else if( app.map_top_obj_use[a] == 1 ){
						if( app.rireki_disp_flg==0 ){
							// Type 1 jitters by about half a pixel sideways and falls 0 to 2
							// pixels plus its speed. Wind is added only while the object is inside
							// the visible width.
							app.map_top_obj_x[a] += gomi_ofx[srnd(app) % 3];
							app.map_top_obj_y[a] += (srnd(app) % 3 * 65535) + app.map_top_obj_spdy[a];

							if( app.map_top_obj_x[a] / 65535 >= -screen_ofx && app.map_top_obj_x[a] / 65535 < 960+screen_ofx ){
								app.map_top_obj_x[a] += wind;
							}

						}
						ofx = app.map_top_obj_x[a] / 65535;
						ofy = app.map_top_obj_y[a] / 65535;
						
						// With wind, an object that has just crossed an edge, within 10 pixels, is
						// moved to the opposite edge, so it stays on screen.
						if( app.map_top_obj_wind != 0 ){
							/* 風による位置修正 */
							if( app.map_top_obj_x[a] / 65535 >= 960+screen_ofx && app.map_top_obj_x[a] / 65535 < 960+screen_ofx+10 ){
								app.map_top_obj_x[a] = -screen_ofx * 65535;
							} else if( app.map_top_obj_x[a] / 65535 < -screen_ofx && app.map_top_obj_x[a] / 65535 > -screen_ofx-10 ){
								app.map_top_obj_x[a] = (960+screen_ofx-1) * 65535;
							}
						}
					} else if( app.map_top_obj_use[a] == 2 ){
						if( app.rireki_disp_flg==0 ){
							app.map_top_obj_x[a] += app.map_top_obj_spdx[a];
							app.map_top_obj_y[a] += app.map_top_obj_spdy[a];
						}
						ofx = app.map_top_obj_x[a] / 65535 - app.scr_x;
						ofy = app.map_top_obj_y[a] / 65535 - app.scr_y;
					} else if( app.map_top_obj_use[a] == 3 ){
						app.map_top_obj_x[a] += app.map_top_obj_spdx[a];
						app.map_top_obj_y[a] += app.map_top_obj_spdy[a];
						ofx = app.map_top_obj_x[a] / 65535;
						ofy = app.map_top_obj_y[a] / 65535;
					}
					if( app.rireki_disp_flg==0 ){
						app.map_top_obj_time[a]++;
					}
					// && binds before ||, so the edge test applies only to type 3. Any object is
					// freed once it is one and a half screens down or its alpha reaches 0.
					if( app.map_top_obj_use[a] == 3 && (ofy >= 640+screen_ofy || ofx >= 960+screen_ofx) 
						|| (ofy >= screen_height + screen_height / 2 || app.map_top_obj_alpha[a]==0) ){
						app.map_top_obj_use[a] = -1;
					} else {
						if( app.map_top_obj_ptn[a] >= 0 ){
							if( app.map_top_obj_use[a] == 2 ){
								p0 = (app.map_top_obj_ptn[a] >> KEY_DIR_10) & 255;
								i = app.map_top_obj_ptn[a] & 0xffffff;

								/* 雲の動き方 */
								for( b=0; b<3; b++ ){
									p1 = app.map_top_obj_time[a] % kumo2_ctrl_tbl[p0,b,2];
									p3 = kumo2_ctrl_tbl[p0,b,2];
									if( p1<p3/2 ){
										col[b] = kumo2_ctrl_tbl[p0,b,0] 
											+ (kumo2_ctrl_tbl[p0,b,1]-kumo2_ctrl_tbl[p0,b,0])*p1/(p3/2);
									} else {
										p1 -= p3/2;
										col[b] = kumo2_ctrl_tbl[p0,b,1] 
											+ (kumo2_ctrl_tbl[p0,b,0]-kumo2_ctrl_tbl[p0,b,1])*p1/(p3/2);
									}
								}

								// all_ptn holds four values per pattern at i*4. The width and
								// height entries are scaled by col[2] and col[1] percent, and half
								// of the scaled size is subtracted so the cloud grows around its
								// position.
								b = app.all_idx[i];
								p0 = i*4;
								p3 = kumo2_col_tbl[app.scr_hensu[299]-1];
								SprReqSubRGB( shared_data.all_img[b],
									ofx - app.all_ptn[p0+2]*col[2]/100/2, ofy - app.all_ptn[p0+3]*col[1]/100/2, 
									app.all_ptn[p0+0], app.all_ptn[p0+1],
									app.all_ptn[p0+2], app.all_ptn[p0+3], 0, 0,
									col[2]/100f, col[1]/100f, 0, 0, 0, col[0], p3 );
							}
							else if( app.map_top_obj_use[a] == 0 ){
								draw_ptn_sub2( app, app.map_top_obj_ptn[a], ofx, ofy, 200, 200, 0, app.map_top_obj_alpha[a], 100, 0, 0, 0, 0, 0, 0 );
							} else {
								draw_ptn( app, app.map_top_obj_ptn[a], ofx, ofy );
							}
						}
					}
				}
			}
			clip_enable_flg = true;
		}
	}
}

/// <summary>
/// Dims the whole screen with black for the type 3 sequence, with the alpha value placed in the top
/// byte. Mode 1 ramps up with a = sub_time/2, reaching 4*10*255/100 = 102. Mode 2 holds 127. Mode 3
/// holds 127 for 10 frames and then lowers it by 25.5 for every 2 frames.
/// </summary>
private	void	map_top_obj_draw2( GameLib app )
{
	int	a;
	int x = 0, y = 0;
	if( app.map_top_obj_on != 0 ){
		if( app.scr_flg[139] == 0 ){
			if( app.map_top_obj_mode == 1 ){
				a = app.map_top_obj_sub_time / 2;
				fillRectRGB( -screen_ofx, -screen_ofy, screen_width, screen_height, 0 | (a*10*255/100) << 24, 0, 1 );
			} else if( app.map_top_obj_mode == 3 ){
				a = 0;
				if( app.map_top_obj_sub_time >= 10 ){
					a = (app.map_top_obj_sub_time-10) / 2;
				}
				fillRectRGB( -screen_ofx, -screen_ofy, screen_width, screen_height, 0 | ((5-a)*10*255/100) << 24, 0, 1 );
			} else if( app.map_top_obj_mode == 2 ){
				fillRectRGB( -screen_ofx, -screen_ofy, screen_width, screen_height, 0 | 127 << 24, 0, 1 );
			}

			clip_enable_flg = false;
			for( a=0; a<400; a++ ){
				if( app.map_top_obj_use[a] >= 0 && app.map_top_obj_use[a] == 3 ){
					x = app.map_top_obj_x[a] / 65535;
					y = app.map_top_obj_y[a] / 65535;
				}
			}
			clip_enable_flg = true;
		}
	}
}

/// <summary>
/// Moves the live type 0 objects by a pixel offset, scaled to fixed point. This happens only in the
/// mode where scr_hensu[299] is not positive.
/// </summary>
private	void	map_top_obj_ofs_add( GameLib app, int ofx, int ofy )
{
	int	i;
	if( app.scr_hensu[299] <= 0 ){
		if( app.map_top_obj_on != 0 ){
			if( app.scr_flg[139] == 0 ){
				for( i=0; i<400; i++ ){
					if( app.map_top_obj_use[i] >= 0 ){
						if( app.map_top_obj_use[i] == 0 ){
							app.map_top_obj_x[i] += ofx * 65535;
							app.map_top_obj_y[i] += ofy * 65535;
						}
					}
				}
			}
		}
	}
}

}
