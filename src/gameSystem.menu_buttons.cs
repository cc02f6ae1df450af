/*
 * Draws menu buttons, window frames and an analog scroll bar, and registers each one's touch
 * rectangle through sys_key_req in the same call, so the drawn position and the tap area stay in
 * step every frame. Small helpers read sprite sizes from the pattern table, turn ranges of tap
 * keys into bitmasks and indices, and look up image sizes. Other routines add the best skill bonus
 * of each kind to a party member's rates, save the on-screen key offset into sys_save, and steer
 * the player toward a tapped point. For that steering, ply_next_pos_set records the target,
 * ply_next_pos_key_get turns it into one direction bit per call, and ply_next_pos_init clears it.
 * When sys_save[KEY_DIR_14] is 1, those three hand off to their "2" counterparts instead.
 */
using UnityEngine;
using System.Security.Cryptography ;

public partial class gameSystem {
	private int[]	image_file_size						= {};
	private int[]	monster_image_size					= {};
	private long[]	sc_key_tbl = System.Linq.Enumerable.ToArray(System.Linq.Enumerable.Select(System.Linq.Enumerable.Range(14, 25), k => 1L << k));	// entry i: the joy bit of key 14+i (tap_key_get counts keys from 14; the option rows' keys 16+k come back as index 2+k), for keys 14..38, the widest mask the code passes (gameSystem.name_input_ctrl.cs:490)
	private short[]	st_bup00_ptn							= {};
	private short[]	st_bup01_ptn							= {};
	private short[]	st_bup02_ptn							= {};
	private short[]	st_bup03_ptn							= {};
	private short[]	st_bup04_ptn							= {};
	
	/// <summary>
	/// Draws the menu item chosen by menu_item and, when key_req is nonzero, registers its touch
	/// area. While the requested key is held, the sprite is drawn at 120% and kept centred on its
	/// normal spot.
	/// </summary>
	void menu_ckpt_item_draw(GameLib app ,int menu_item ,int x ,int y ,int menu_item_type ,int menu_item_sel ,int key_req ) {
		// Every entry is -1, so the fallback branch never draws a type pattern. menu_item_type
		// must still be within 0..5.
		int[] menu_type_ptn_tbl = new int [] { -1 ,-1 ,-1 ,-1 ,-1 ,-1 } ;
		// Each row holds the pattern for the unselected state, the pattern for the selected state,
		// and an index into sftKeyTbl for a text label, with -1 meaning none. menu_item_sel & 1
		// picks column 0 or 1.
		int[][] menu_item_ptn_tbl = new int[][] {
		// ほぞん
		new int [] { -1 ,-1 ,3 } ,
		// よみこみ
		new int [] { -1 ,-1 ,-1 } ,
		// もどる
		new int [] { 76 ,76 ,-1 } ,
		// やめる
		new int [] { -1 ,-1 ,-1 } ,
		// つづける
		new int [] { -1 ,-1 ,-1 } ,
		// みるだけモード
		new int [] { 75 ,75 ,KEY_DIR_27 } ,
		// じかいもどる
		new int [] { 77 ,77 ,-1 } ,
		// はい・いいえ
		new int [] { -1 ,-1 ,-1 } ,
		// ↑
		new int [] { 66 ,66 ,KEY_DIR_SC_UP } ,
		// ↓
		new int [] { 65 ,65 ,KEY_DIR_SC_DN } ,
		new int [] { -1 ,-1 ,-1 } ,
		new int [] { -1 ,-1 ,-1 } ,
		new int [] { -1 ,-1 ,-1 } ,
		new int [] { -1 ,-1 ,-1 } ,
		new int [] { -1 ,-1 ,-1 } ,
		new int [] { -1 ,-1 ,-1 } ,
		new int [] { -1 ,-1 ,-1 } ,
		new int [] { -1 ,-1 ,-1 } ,
		new int [] { -1 ,-1 ,-1 } ,
		new int [] { -1 ,-1 ,-1 } ,
		new int [] { -1 ,-1 ,-1 } ,
		new int [] { -1 ,-1 ,-1 } ,
		new int [] { -1 ,-1 ,-1 } ,
		new int [] { -1 ,-1 ,-1 } ,
		new int [] { -1 ,-1 ,-1 } ,
		new int [] { -1 ,-1 ,-1 } ,
		new int [] { -1 ,-1 ,-1 } ,
		new int [] { -1 ,-1 ,-1 } ,
		new int [] { -1 ,-1 ,-1 } ,
		new int [] { -1 ,-1 ,-1 } ,
		new int [] { -1 ,-1 ,-1 } ,
		new int [] { -1 ,-1 ,-1 } ,
		new int [] { -1 ,-1 ,-1 } ,
		new int [] { -1 ,-1 ,-1 } ,
		} ;
		
		int ptn_h ,ptn_w ,col ;
		int start_alpha = 100 ;
		int scale = 100 ;
		int adj_x = 0 ;
		int adj_y = 0 ;
		
		// While cock_half_wait is below KEY_DIR_26, the current fade alpha is always used. After
		// that it is used only while it has not reached 100.
		if( app.cock_half_wait < KEY_DIR_26 ) {
			start_alpha = app.cock_draw_alpha ;
		} else {
			if( app.cock_draw_alpha != 100 ) {
				start_alpha = app.cock_draw_alpha ;
			}
		}
		// The user's percentage in sys_save[KEY_DIR_30] then scales the alpha, so an alpha of 80
		// with a setting of 50 gives 40.
		start_alpha = start_alpha * app.sys_save[KEY_DIR_30] / 100 ;
		
		// key_idx_flg_tbl maps the request number to its bit in joy.
		if( key_req != 0 && (app.joy & key_idx_flg_tbl[key_req]) != 0 ) {
			scale = 120 ;
		}
		// Items 0 and 3 share the USER_KEY_BUTTON_MAX sprite. While soft_key_ret_hide is nonzero,
		// neither is drawn nor given a touch area.
		if( menu_item == 0 || menu_item == 3 ) {
			if( app.soft_key_ret_hide == 0 ) {
				if( scale != 100 ) {
					ptn_w = get_ptn_width( app ,USER_KEY_BUTTON_MAX ) ;
					ptn_h = get_ptn_height( app ,USER_KEY_BUTTON_MAX ) ;
					
					// The offset keeps the enlarged sprite centred. A sprite 100 wide at scale 120
					// gives (100-120)/2 = -10, shifting it 10 left.
					adj_x = ( ptn_w - ptn_w * scale / 100 ) / 2 ;
					adj_y = ( ptn_h - ptn_h * scale / 100 ) / 2 ;
				}
				if( app.sys_save[KEY_DIR_17] == 0 ) {
					col = icade_col_par_get() ;
				} else {
					col = 100 ;
				}
				draw_ptn_sub2( app ,USER_KEY_BUTTON_MAX ,x + adj_x ,y + adj_y ,scale ,scale ,0 ,100 ,col ,0 ,0 ,0 ,0 ,0 ,0 ) ;
				ptn_w = get_ptn_width( app ,USER_KEY_BUTTON_MAX ) ;
				ptn_h = get_ptn_height( app ,USER_KEY_BUTTON_MAX ) ;
				
				if( key_req != 0 ) {
					// The touch area uses the unscaled size, so it does not grow while the button
					// is pressed.
					sys_key_req( key_req ,x ,y ,ptn_w ,ptn_h ,1 ,2 ) ;
				}
			}
		} else if( menu_item == KEY_DIR_21 ) {
			if( scale != 100 ) {
				ptn_w = get_ptn_width( app ,77 ) ;
				ptn_h = get_ptn_height( app ,77 ) ;
				
				adj_x = ( ptn_w - ptn_w * scale / 100 ) / 2 ;
				adj_y = ( ptn_h - ptn_h * scale / 100 ) / 2 ;
			}
			// This branch and the similar ones below draw the sprite 10 px in from x,y and
			// register a fixed 90x90 area offset by KEY_DIR_6 on x.
			draw_ptn_sub2( app ,77 ,x + 10 + adj_x ,y + 10 + adj_y ,scale ,scale ,0 ,start_alpha ,100 ,0 ,0 ,0 ,0 ,0 ,0 ) ;
			if( key_req != 0 ) {
				sys_key_req( key_req ,x - KEY_DIR_6 ,y ,90 ,90 ,1 ,2 ) ;
			}
		} else if( menu_item == 2 ) {
			int scale_enable_flg = 1 ;
			if( scale != 100 ) {
				ptn_w = get_ptn_width( app ,menu_item_ptn_tbl[menu_item][0] ) ;
				ptn_h = get_ptn_height( app ,menu_item_ptn_tbl[menu_item][0] ) ;
				
				adj_x = ( ptn_w - ptn_w * scale / 100 ) / 2 ;
				adj_y = ( ptn_h - ptn_h * scale / 100 ) / 2 ;
			}
			col = 100 ;
			// When either script value is nonzero, the button is drawn dimmed at 60 and no touch
			// area is registered.
			if( app.scr_hensu[261] != 0 || app.scr_flg[159] != 0 ) {
				col = 60 ;
				scale_enable_flg = 0 ;
			}
			draw_ptn_sub2( app ,menu_item_ptn_tbl[menu_item][0] ,x + 10 + adj_x ,y + 10 + adj_y ,scale ,scale ,0 ,start_alpha ,col ,0 ,0 ,0 ,0 ,0 ,0 ) ;
			if( key_req != 0 && scale_enable_flg != 0 ) {
				sys_key_req( key_req ,x - KEY_DIR_6 ,y ,90 ,90 ,1 ,2 ) ;
			}
		} else if( menu_item == 5 ) {
			if( scale != 100 ) {
				ptn_w = get_ptn_width( app ,menu_item_ptn_tbl[menu_item][0] ) ;
				ptn_h = get_ptn_height( app ,menu_item_ptn_tbl[menu_item][0] ) ;
				
				adj_x = ( ptn_w - ptn_w * scale / 100 ) / 2 ;
				adj_y = ( ptn_h - ptn_h * scale / 100 ) / 2 ;
			}
			// Alpha here ignores the fade and uses only the user setting.
			draw_ptn_sub2( app ,menu_item_ptn_tbl[menu_item][0] ,x + adj_x ,y + adj_y ,scale ,scale ,0 ,100 * app.sys_save[KEY_DIR_30] / 100 ,100 ,0 ,0 ,0 ,0 ,0 ,0 ) ;
			if( key_req != 0 ) {
				sys_key_req( key_req ,x ,y ,90 ,90 ,1 ,2 ) ;
			}
		} else if( menu_item == 8 || menu_item == 9 ) {
			// The scroll arrows never enlarge, and their touch area is exactly the sprite size.
			draw_ptn_sub2( app ,menu_item_ptn_tbl[menu_item][0] ,x ,y ,100 ,100 ,0 ,start_alpha ,100 ,0 ,0 ,0 ,0 ,0 ,0 ) ;
			if( key_req != 0 ) {
				sys_key_req( key_req ,x ,y ,get_ptn_width( app ,menu_item_ptn_tbl[menu_item][0] ) ,get_ptn_height( app ,menu_item_ptn_tbl[menu_item][0] ) ,1 ,2 ) ;
			}
		} else if( menu_item == 1 ) {
			if( scale != 100 ) {
				ptn_w = get_ptn_width( app ,78 ) ;
				ptn_h = get_ptn_height( app ,78 ) ;
				
				adj_x = ( ptn_w - ptn_w * scale / 100 ) / 2 ;
				adj_y = ( ptn_h - ptn_h * scale / 100 ) / 2 ;
			}
			draw_ptn_sub2( app ,78 ,x + 10 + adj_x ,y + 10 + adj_y ,scale ,scale ,0 ,start_alpha ,100 ,0 ,0 ,0 ,0 ,0 ,0 ) ;
			// Request 8 is registered whatever key_req holds.
			sys_key_req( 8 ,x - KEY_DIR_6 ,y ,90 ,90 ,1 ,2 ) ;
		} else {
			// The width and height stay 0 when nothing is drawn, which gives a zero-size touch
			// area.
			ptn_h = ptn_w = 0 ;
			if( menu_type_ptn_tbl[menu_item_type] >= 0 ) {
				draw_ptn( app ,menu_type_ptn_tbl[menu_item_type] ,x ,y ) ;
				
				ptn_w = get_ptn_width( app ,menu_type_ptn_tbl[menu_item_type] ) ;
				ptn_h = get_ptn_height( app ,menu_type_ptn_tbl[menu_item_type] ) ;
			}
			if( menu_item_ptn_tbl[menu_item][menu_item_sel & 1] >= 0 ) {
				draw_ptn( app ,menu_item_ptn_tbl[menu_item][menu_item_sel & 1] ,x ,y ) ;
				
				if( menu_item_ptn_tbl[menu_item][2] >= 0 ) {
					__setColor( app ,0xffffff ) ;
					setHutiColor( app ,0 ) ;
					// The label is drawn in white with outline colour 0, positioned relative to
					// the item's top-left corner.
					drawString_sub( app ,sftKeyTbl[menu_item_ptn_tbl[menu_item][2]] ,x + KEY_DIR_ANA_ALL ,y + KEY_DIR_14 ,9 ) ;
				}
				
				ptn_w = get_ptn_width( app ,menu_item_ptn_tbl[menu_item][menu_item_sel & 1] ) ;
				ptn_h = get_ptn_height( app ,menu_item_ptn_tbl[menu_item][menu_item_sel & 1] ) ;
			}
			if( key_req != 0 ) {
				sys_key_req( key_req ,x ,y ,ptn_w ,ptn_h ,1 ,2 ) ;
			}
		}
	}
	
	/// <summary>
	/// Each pattern takes four ints in all_ptn, with the width at offset 2. Pattern 5, for example,
	/// reads all_ptn[22]. The result is 0 while the pattern's image slot in all_img is -1.
	/// </summary>
	int get_ptn_width( GameLib app ,int ptn )
	{
		int chr_data_idx = ptn * 4 ;
		int image_idx = app.all_idx[ptn] ;
		
		if( shared_data.all_img[image_idx] == -1 ) {
			return 0 ;
		}
		return app.all_ptn[chr_data_idx + 2] * 1 ;
	}
	
	/// <summary>
	/// Same layout as get_ptn_width, with the height at offset 3.
	/// </summary>
	int get_ptn_height( GameLib app ,int ptn )
	{
		int chr_data_idx = ptn * 4 ;
		int image_idx = app.all_idx[ptn] ;
		
		if( shared_data.all_img[image_idx] == -1 ) {
			return 0 ;
		}
		return app.all_ptn[chr_data_idx + 3] * 1 ;
	}
	
	/// <summary>
	/// Each overload draws a window and registers the whole rectangle as one touch area.
	/// sys_key_req_hosei_flg is cleared for that call and always left at 1 afterwards, whatever it
	/// held before.
	/// </summary>
	void draw_win_cur_area( GameLib app ,int x ,int y ,int wh ,int ht ,int mode ,long key_req )
	{
		window_draw3( app ,x ,y ,wh ,ht ,mode ) ;
		if( key_req != 0 ) {
			app.sys_key_req_hosei_flg = 0 ;
			sys_key_req( (int)key_req ,x ,y ,wh ,ht ,1 ,2 ) ;
			app.sys_key_req_hosei_flg = 1 ;
		}
	}
	
	void draw_win_cur_area( GameLib app ,int x ,int y ,int wh ,int ht ,int mode ,int col ,int rgb_alpha ,long key_req )
	{
		window_draw( app ,x ,y ,wh ,ht ,mode ,col ,rgb_alpha ) ;
		if( key_req != 0 ) {
			app.sys_key_req_hosei_flg = 0 ;
			sys_key_req( (int)key_req ,x ,y ,wh ,ht ,1 ,2 ) ;
			app.sys_key_req_hosei_flg = 1 ;
		}
	}
	
	/// <summary>
	/// key_ofsx and key_ofsy shift only the touch area, not the drawn window.
	/// </summary>
	void draw_win_cur_area( GameLib app ,int x ,int y ,int wh ,int ht ,int key_ofsx ,int key_ofsy ,int mode ,int col ,int rgb_alpha ,long key_req )
	{
		window_draw( app ,x ,y ,wh ,ht ,mode ,col ,rgb_alpha ) ;
		if( key_req != 0 ) {
			app.sys_key_req_hosei_flg = 0 ;
			sys_key_req( (int)key_req ,x + key_ofsx ,y + key_ofsy ,wh ,ht ,1 ,2 ) ;
			app.sys_key_req_hosei_flg = 1 ;
		}
	}
	
	/// <summary>
	/// Returns how many of the SYS_KEY_BUTTON_OFF and SYS_KEY_BUTTON_MOVE_END bits are set in stat,
	/// so 0, 1 or 2. Nothing is drawn here.
	/// </summary>
	int sys_stat_ico_draw_sub( GameLib app ,int x ,int y ,int stat ,int mode ,int scale )
	{
		int clip_w = 0 ;
		
		if( (stat & SYS_KEY_BUTTON_OFF) != 0 ) {
			clip_w ++ ;
		}
		if( (stat & SYS_KEY_BUTTON_MOVE_END) != 0 ) {
			clip_w ++ ;
		}
		
		return clip_w ;
	}
	
	/// <summary>
	/// Returns the index of the first sc_key_tbl entry whose bits overlap key, or -1 when none do,
	/// including when key is 0.
	/// </summary>
	int get_sc_key_idx( long key )
	{
		int i ;
		int retu = -1 ;
		for( i=0 ;i<sc_key_tbl.Length ;i++ ) {
			if( (key & sc_key_tbl[i]) != 0 ) {
				retu = i ;
				break ;
			}
		}
		return retu ;
	}
	
	/// <summary>
	/// keySta counts from 14, so keySta 16 with keyCnt 3 ORs entries 2, 3 and 4 together. keySta
	/// must be at least 14, and the range must fit within sc_key_tbl.
	/// </summary>
	long tap_key_get( int keySta ,int keyCnt )
	{
		keySta -= 14 ;
		long retu = 0 ;
		for( int i=keySta ;i<(keySta + keyCnt) ;i++ ) {
			retu |= sc_key_tbl[i] ;
		}
		return retu ;
	}
	
	int get_tap_key_idx( long trg ,int keySta ,int keyCnt )
	{
		// The index is made relative to the range: with keySta 16, a tap on entry 3 gives 1. With
		// no tapped key in the range, the result is -1-(keySta-14), which is negative.
		int retu = get_sc_key_idx( trg & tap_key_get( keySta ,keyCnt ) ) - (keySta - 14) ;
		return retu ;
	}
	
	/// <summary>
	/// The sizes are stored in pairs. size_flg 1 picks the second value and anything else picks the
	/// first, so idx 3 with flag 1 reads entry 7.
	/// </summary>
	int get_mon_image_size( int idx ,int size_flg )
	{
		int retu = 0 ;
		
		if( size_flg == 1 ) {
			retu = 1 ;
		}
		return monster_image_size[idx * 2 + retu] ;
	}
	
	int get_sys_image_size( int idx ,int size_flg )
	{
		int retu = 0 ;
		
		if( size_flg == 1 ) {
			retu = 1 ;
		}
		return image_file_size[idx * 2 + retu] ;
	}
	
	void menu_bup_img_set( GameLib app )
	{
		image_ptn_set_name_png( app ,"set1" ,KEY_DIR_21 ,st_bup00_ptn ,355 ,KEY_DIR_SC_UP ,KEY_ALL_WORK_IDX ) ;
		image_ptn_set_name_png( app ,"set1" ,KEY_DIR_22 ,st_bup01_ptn ,376 ,KEY_DIR_SC_DN ,KEY_ALL_WORK_IDX ) ;
		image_ptn_set_name_png( app ,"set1" ,KEY_DIR_MENU ,st_bup02_ptn ,397 ,14 ,KEY_ALL_WORK_IDX ) ;
		image_ptn_set_name_png( app ,"set1" ,KEY_DIR_ASTER ,st_bup03_ptn ,418 ,KEY_DIR_1 ,KEY_ALL_WORK_IDX ) ;
		image_ptn_set_name_png( app ,"set1" ,KEY_SENSOR_INIT ,st_bup04_ptn ,439 ,KEY_DIR_2 ,KEY_ALL_WORK_IDX ) ;
	}
	
	void menu_bup_sub_img_del( GameLib app )
	{
	}
	
	void menu_bup_img_reset( GameLib app )
	{
		for( int i=5 ;i<6 ;i++ ) {
			int chrIdx = app.scr_hensu[269 + i] ;
		}
	}
	
	void menu_bup_img_delete( GameLib app )
	{
	}
	
	/// <summary>
	/// An rgb_alpha of 100 or less draws once with that colour value. Above 100, the sprite is
	/// drawn at full colour and then a second pass in mode 0x1000 at 70/70 is drawn over it.
	/// </summary>
	void draw_menu_icon_button( GameLib app ,int ptn ,int x ,int y ,int scale ,int key_req ,int alpha ,int rgb_alpha ,int ofx ,int ofy ,int ofw ,int ofh )
	{
		if( rgb_alpha <= 100 ) {
			draw_ptn_sub2( app ,ptn ,x ,y ,scale ,scale ,0 ,alpha ,rgb_alpha ,0 ,0 ,0 ,0 ,0 ,0 ) ;
		} else {
			draw_ptn_sub2( app ,ptn ,x ,y ,scale ,scale ,0 ,alpha ,100 ,0 ,0 ,0 ,0 ,0 ,0 ) ;
			draw_ptn_sub2( app ,ptn ,x ,y ,scale ,scale ,0x1000 ,70 ,70 ,0 ,0 ,0 ,0 ,0 ,0 ) ;
		}
		if( key_req != 0 ) {
			int up = get_ptn_width( app ,ptn ) ;
			int down = get_ptn_height( app ,ptn ) ;
			
			// The touch area follows the scale plus padding: a sprite 80 wide at 150 gives 120 +
			// ofw.
			int _width = up * scale / 100 ;
			int _height = down * scale / 100 ;
			
			sys_key_req( key_req ,x + ofx ,y + ofy ,_width + ofw ,_height + ofh ,1 ,2 ) ;
		}
	}
	
	/// <summary>
	/// Mode 0 reads the touch y, any other mode reads x. The position is taken relative to start
	/// and the screen offset, then clamped to 0..dist.
	/// </summary>
	int get_analog_item_bar_cur_pos( GameLib app ,int start ,int dist ,int mode ,int ana_key_idx )
	{
		int retu ;
		
		if( mode == 0 ) {
			retu = shared_data.analog_gage_y_w[ana_key_idx] - start - screen_ofy ;
		} else {
			retu = shared_data.analog_gage_x_w[ana_key_idx] - start - screen_ofx ;
		}
		if( retu < 0 ) {
			retu = 0 ;
		} else if( retu > dist ) {
			retu = dist ;
		}
		return retu ;
	}
	
	void draw_item_bar_analog( GameLib app ,int x ,int y ,int all_ht ,int base_ht ,int disp_ht ,int now_pos )
	{
		// This is the distance the knob can travel, which is the track height less 57.
		int temp = all_ht - 57 ;
		__setColor( app ,15260331 ) ;
		_fillRect( x ,y ,14 ,all_ht ) ;
		__setColor( app ,0 ) ;
		_fillRect( x + 2 ,y + 2 ,10 ,all_ht - 4 ) ;
		if( base_ht > disp_ht ) {
			// The fraction now_pos / scroll range is held scaled by 65535, then multiplied by the
			// travel. For a range of 100, now_pos 50 and travel 200, this gives 32767*200/65535 =
			// 99 px.
			int bar_pos = now_pos * 65535 / (base_ht - disp_ht) ;
			bar_pos *= temp ;
			__setColor( app ,(0xff << 16) | (67 << 8) | 46 ) ;
			// The y terms cancel, so the filled height is bar_pos/65535 - 4 + KEY_DIR_16, running
			// down to the knob.
			_fillRect( x + 4 ,y + 4 ,6 ,y + bar_pos / 65535 - (y + 4) + KEY_DIR_16 ) ;
			draw_ptn_sub( app ,KEY_DIR_16 ,x - KEY_DIR_7 ,y + bar_pos / 65535 ,90 ,90 ,0 ) ;
			// The drag area is registered only when the content is taller than the view.
			sys_key_req( KEY_DIR_ANA_ALL3 ,x - KEY_DIR_3 ,y - KEY_DIR_31 ,63 ,all_ht + 90 ,1 ,2 ) ;
		} else {
			__setColor( app ,(0xff << 16) | (67 << 8) | 46 ) ;
			// Nothing scrolls, so the whole track is filled.
			_fillRect( x + 4 ,y + 4 ,6 ,all_ht - 8 ) ;
		}
	}
	
	/// <summary>
	/// Maps the knob position to the first visible index, aligned to a multiple of retu items per
	/// row. dist and retu must be nonzero.
	/// </summary>
	void analog_item_start_idx_move( GameLib app ,int ana_key_idx ,int start ,int dist ,int next_dist ,int mode ,int list_max ,int disp_max ,int retu ,ref int idx_start )
	{
		int temp ;
		int pos = get_analog_item_bar_cur_pos( app ,start ,dist ,mode ,ana_key_idx ) ;
		pos = pos * 65535 / dist ;
		temp = list_max - (disp_max - retu) ;
		if( temp < 0 ) {
			temp = 0 ;
		}
		// For example, list_max 20, disp_max 6, retu 2, next_dist 10 and a half-way knob (32767):
		// temp is 16, pos is 8*10*32767/65535 = 39, and idx_start is 39/10*2 = 6.
		pos = temp / retu * next_dist * pos / 65535 ;
		idx_start = pos / next_dist * retu ;
		if( idx_start + disp_max > list_max ) {
			// This rounds list_max up to a whole row and backs off one page. For list_max 21, retu
			// 2 and disp_max 6, that gives 22-6 = 16.
			idx_start = (list_max + (retu - 1)) / retu * retu - disp_max ;
			if( idx_start < 0 ) {
				idx_start = 0 ;
			}
		}
	}
	
	/// <summary>
	/// For each of the six kinds in tbl, adds the largest column-7 value among chr's learned skills
	/// 108..172 whose column 2 matches. base_per needs at least 8 entries, and entries 6 and 7
	/// always receive 0.
	/// </summary>
	void get_skill_per_up( GameLib app ,int chr ,int[] base_per )
	{
		int i ;
		int j ;
		int[] tbl = new int[] { KEY_DIR_SC_DN ,14 ,KEY_DIR_1 ,KEY_DIR_2 ,KEY_DIR_3 ,KEY_DIR_4 } ;
		int[] per_tbl = new int[8] ;
		
		// 計算ワーク初期化
		for( i=0 ;i<8 ;i++ ) {
			per_tbl[i] = 0 ;
		}
		for( j=108 ;j<173 ;j++ ) {
			// A skill counts as learned when bit j+1 is set in chr's bit area of scr_hensu, which
			// starts at 602 + chr*KEY_DIR_1.
			if( sint_bit_get( app ,app.scr_hensu ,602 + chr * KEY_DIR_1 ,KEY_DIR_1 ,j + 1 ) == 0 ) continue ;
			// This skips skills whose kind lies outside the tbl range before the per-kind match.
			if( skill_data_tbl[j][2] < KEY_DIR_SC_DN ) continue ;
			if( skill_data_tbl[j][2] > KEY_DIR_4 ) continue ;
			
			for( i=0 ;i<6 ;i++ ) {
				// 属性が合致
				if( tbl[i] == skill_data_tbl[j][2] ) {
					// 種類ごとに最大値で比較
					if( per_tbl[i] < skill_data_tbl[j][7] ) {
						// UP技が強い場合は
						per_tbl[i] = skill_data_tbl[j][7] ;
						break ;
					}
				}
			}
		}
		// 初期値に上乗せ
		for( i=0 ;i<8 ;i++ ) {
			base_per[i] += per_tbl[i] ;
		}
	}

	// 所持モンスターのNo.からこのモンスターの所持状態のPartyIdx取得
	int get_party_idx( GameLib app ,int chr )
	{
		int i ;
		int retu = -1 ;
		
		for( i=0 ;i<6 ;i++ ) {
			// The party slots are scr_hensu[269..274]. The first match wins, and -1 means chr is
			// not in the party.
			if( app.scr_hensu[269 + i] == chr ) {
				retu = i ;
				break ;
			}
		}
		return retu ;
	}
	
	// スキルIDから所属グループを取得
	int skill_zoku_get( int skill_no )
	{
		int i ;
		int retu = 0 ;
		
		// There is no break, so the last matching group wins. An unmatched skill returns 0, the
		// same as group 0.
		for( i=0 ;i<5 ;i++ ) {
			if( skl_start_tbl[i] <= skill_no && skl_start_tbl[i] + skl_max_tbl[i] > skill_no ) {
				retu = i ;
			}
		}
		return retu ;
	}
	
	void key_pos_chg( int ofx ,int ofy )
	{
		// 9999 leaves that axis unchanged. Other values are cast to short.
		if( ofx != 9999 ) {
			shared_data.key_disp_ofs[0].ofsX = (short)ofx ;
		}
		if( ofy != 9999 ) {
			shared_data.key_disp_ofs[0].ofsY = (short)ofy ;
		}
	}
	
	void key_pos_save( GameLib app ,int x ,int y )
	{
		// Stores x and y as low byte then high byte in sys_save[200..203], keeping only 16 bits
		// each, so x 300 becomes 44 and 1. The whole sys_save array is then saved.
		app.sys_save[200] = (sbyte)(x & 0xff) ;
		app.sys_save[201] = (sbyte)((x >> 8) & 0xff) ;
		app.sys_save[202] = (sbyte)(y & 0xff) ;
		app.sys_save[203] = (sbyte)((y >> 8) & 0xff) ;
		data_idx_save( app ,app.sys_save ,0 ,0 ,SYS_KEY_BUTTON_ON ) ;
	}
	
	// 視界の外はじき補正値取得
	short view_in_hosei_get( GameLib app ,short pos ,sbyte muki )
	{
		// Returns a correction only when pos lies past the visible area on the side given by muki.
		// The low sides use a 60 px margin. The correction is half of how far the view exceeds
		// 240, so a width of 480 gives 120. In every other case it returns 0.
		short base_pos ;
		short retu=0 ;
		
		switch( muki ) {
		case 0 :
			base_pos = (short)(app.scr_x - 60) ;
			if( pos <= base_pos ) {
				retu = (short)((app.scr_put_dot_size_x - 240)/2) ;
			}
			break ;
		case 2 :
			base_pos = (short) (app.scr_x + app.scr_put_dot_size_x) ;
			if( pos >= base_pos ) {
				retu = (short) ((app.scr_put_dot_size_x - 240)/2) ;
			}
			break ;
		case 3 :
			base_pos = (short) (app.scr_y - 60) ;
			if( pos <= base_pos ) {
				retu = (short) ((app.scr_put_dot_size_y - 240)/2) ;
			}
			break ;
		case 1 :
			base_pos = (short) (app.scr_y + app.scr_put_dot_size_y) ;
			if( pos >= base_pos ) {
				retu = (short)((app.scr_put_dot_size_y - 240) / 2) ;
			}
			break ;
		}
		return retu ;
	}
	
	void menu_stat_img_set( GameLib app ,int chr )
	{
		// The image in slot 4 is deleted, and chr is stored ORed with 160 in
		// menu_stat_img_set_flg.
		image_delete( app ,4 ) ;              // モンスター画像DEL
		menu_stat_img_set_flg = (sbyte)(chr | 160) ;
	}

// 次イベントフラグ立て
// x,y:座標
// talk_id:起動するイベント　-3で座標立ちを解除
	void ply_next_pos_set( GameLib app ,int x ,int y ,int talk_id )
	{
		if( app.sys_save[KEY_DIR_14] == 1 ) {
			ply_next_pos_set2( app ,x ,y ,talk_id ) ;
			return ;
		}
		
		// -3 clears the target, the tap marker and the route. ply_next_talk_id and
		// ply_next_pos_key are not reset here, unlike in ply_next_pos_init.
		if( talk_id == -3 ) {
			app.ply_next_pos_x = -1 ;
			app.ply_next_pos_y = -1 ;
			app.ply_next_pos_start_x = -1 ;
			app.ply_next_pos_start_y = -1 ;
			app.ply_next_pos_old_x = -1 ;
			app.ply_next_pos_old_y = -1 ;
			app.ply_next_key_dir = -1 ;

			app.ply_next_pos_disp_x = -1 ;
			app.ply_next_pos_disp_y = -1 ;
			app.ply_next_hosei_x = -1 ;
			app.ply_next_hosei_y = -1 ;
			
			last_touch_pos_x[0] = last_touch_pos_y[0] = -1 ;
			GSYS.route_ctrl_init( 0 ) ;
			return ;
		}
		// This runs for the first target after a clear. The player position is rounded to the
		// nearest 30 px cell, so x 44 gives 59/30*30 = 30. The axis with the larger offset to the
		// tap becomes the preferred one, and ties go to vertical.
		if( app.ply_next_pos_x == -1 ) {
			app.ply_next_hosei_x = (short)(( app.gchr_x[app.plyIdx] + 15) / 30 * 30) ;
			app.ply_next_hosei_y = (short)(( app.gchr_y[app.plyIdx] + 15) / 30 * 30) ;
			app.ply_next_pos_start_x = (short)(x - (( app.gchr_x[app.plyIdx] + 15) / 30 * 30)) ;
			app.ply_next_pos_start_y = (short)(y - (( app.gchr_y[app.plyIdx] + 15) / 30 * 30)) ;
			int x_tmp = app.ply_next_pos_start_x ;
			int y_tmp = app.ply_next_pos_start_y ;
			if( x_tmp < 0 ) x_tmp *= -1 ;
			if( y_tmp < 0 ) y_tmp *= -1 ;
			
			if( x_tmp > y_tmp ) {
				app.ply_next_key_dir = 0 ;
			} else {
				app.ply_next_key_dir = 1 ;
			}
			app.ply_next_key_dir_cnt = 0 ;
		}
		// Tapping the same point again asks next_map_posi_ctrl for a further position when a
		// target is shown, and moves there unless it returns x = -1. talk_id becomes -2, which
		// leaves the displayed point and ply_next_talk_id unchanged.
		if( app.ply_next_pos_x ==  (short)x && app.ply_next_pos_y == (short)y ) {
			if( app.ply_next_pos_disp_x != -1 ) {
				Pnt.Point2D temp = new Pnt.Point2D(0 ,0) ;
				temp = GSYS.next_map_posi_ctrl( app.gchr_x[app.plyIdx] ,app.gchr_y[app.plyIdx] ) ;
				if( temp.x != -1 ) {
					x = temp.x ;
					y = temp.y ;
				}
			}
			talk_id = -2 ;
		}
		app.ply_next_pos_x = (short)x ;
		app.ply_next_pos_y = (short)y ;
		if( talk_id != -2 ) {
			app.ply_next_pos_disp_x = (short)x ;
			app.ply_next_pos_disp_y = (short)y ;
			app.ply_next_talk_id = (short)talk_id ;
		}
	}

// 次イベントフラグ初期化
	void ply_next_pos_init( GameLib app )
	{
		if( app.sys_save[KEY_DIR_14] == 1 ) {
			ply_next_pos_init2( app ) ;
			return ;
		}
		
		app.ply_next_pos_x = -1 ;
		app.ply_next_pos_y = -1 ;
		app.ply_next_pos_start_x = -1 ;
		app.ply_next_pos_start_y = -1 ;
		app.ply_next_key_dir = -1 ;
		app.ply_next_pos_old_x = -1 ;
		app.ply_next_pos_old_y = -1 ;
		app.ply_next_pos_disp_x = -1 ;
		app.ply_next_pos_disp_y = -1 ;
		app.ply_next_talk_id = -1 ;
		app.ply_next_pos_key = 0 ;
		app.ply_next_hosei_x = -1 ;
		app.ply_next_hosei_y = -1 ;
		
		GSYS.route_ctrl_init( 0 ) ;
	}

// 次イベントフラグからキー入力を取得
	int ply_next_pos_key_get( GameLib app )
	{
		if( app.sys_save[KEY_DIR_14] == 1 ) {
			return ply_next_pos_key_get2( app ) ;
		}
		
		// Returns one direction bit per call: 128 or 64 on x, 1 or 8 on y, and 0 for none.
		int retu ,speed ,x_abs ,y_abs ;
		x_abs = y_abs = 0 ;
		int x_dir ,y_dir ;
		x_dir = y_dir = 0 ;
		retu = 0 ;
		speed = app.gchr_spd[app.plyIdx] ;
		// The first phase aligns the player to the snapped cell from ply_next_pos_set, x before y.
		// Once exactly aligned, the snap point is cleared. A remaining distance smaller than speed
		// gives no bit, so control falls through to the second phase.
		if( app.ply_next_hosei_x != -1 && app.ply_next_hosei_y != -1 ) {
			int x_dist = app.ply_next_hosei_x - app.gchr_x[app.plyIdx] ;
			int y_dist = app.ply_next_hosei_y - app.gchr_y[app.plyIdx] ;
			x_abs = x_dist ;
			if( x_abs < 0 ) x_abs *= -1 ;
			y_abs = y_dist ;
			if( y_abs < 0 ) y_abs *= -1 ;
			if( x_abs != 0 ) {
				if( x_dist <= -speed ) {
					x_dir = -1 ;
					retu |= 128 ;
				} else if( x_dist >= speed ) {
					x_dir = 1 ;
					retu |= 64 ;
				}
			} else if( y_abs != 0 ) {
				if( y_dist <= -speed ) {
					    y_dir = -1 ;
					    retu |= 1 ;
				} else if( y_dist >= speed ) {
					y_dir = 1 ;
					retu |= 8 ;
				}
			} else {
				app.ply_next_hosei_x = -1 ;
				app.ply_next_hosei_y = -1 ;
			}
		}
		if( retu != 0 ) {
			return retu ;
		}
		x_dir = y_dir = 0 ;
		if( app.ply_next_pos_x != -1 && app.ply_next_pos_y != -1 ) {
			speed = app.gchr_spd[app.plyIdx] ;
			int pos_x_dist = app.ply_next_pos_x - app.gchr_x[app.plyIdx] ;
			int pos_y_dist = app.ply_next_pos_y - app.gchr_y[app.plyIdx] ;
			
			// If the player is not at the target and has not moved since the last call, the
			// preferred axis is swapped. After 5 such calls in a row, the target is dropped and 0
			// is returned.
			if((pos_x_dist != 0 || pos_y_dist != 0) && app.ply_next_pos_old_x == app.gchr_x[app.plyIdx] && app.ply_next_pos_old_y == app.gchr_y[app.plyIdx] ) {
				app.ply_next_key_dir = (short)((app.ply_next_key_dir + 1) & 1) ;
				app.ply_next_key_dir_cnt ++ ;
				if( app.ply_next_key_dir_cnt >= 5 ) {
					retu = 0 ;
					ply_next_pos_init( app ) ;
					return retu ;
				}
			} else {
				app.ply_next_key_dir_cnt = 0 ;
			}
			app.ply_next_pos_old_x = app.gchr_x[app.plyIdx] ;
			app.ply_next_pos_old_y = app.gchr_y[app.plyIdx] ;
			x_abs = pos_x_dist ;
			if( x_abs < 0 ) x_abs *= -1 ;
			y_abs = pos_y_dist ;
			if( y_abs < 0 ) y_abs *= -1 ;
			int keyDirX = 0 ;
			int keyDirY = 0 ;
			
			// A bit is set only while the remaining distance is at least speed, so the player
			// stops within speed of the target.
			if( x_abs != 0 && app.ply_next_pos_x >= 0 ) {
				if( pos_x_dist <= -speed ) {
					keyDirX |= 128 ;
					x_dir = -1 ;
				} else if( pos_x_dist >= speed ) {
					x_dir = 1 ;
					keyDirX |= 64 ;
				}
			}
			if( y_abs != 0 && app.ply_next_pos_y >= 0 ) {
				if( pos_y_dist <= -speed ) {
					y_dir = -1 ;
					keyDirY |= 1 ;
				} else if( pos_y_dist >= speed ) {
					y_dir = 1 ;
					keyDirY |= 8 ;
				}
			}
			// Only at grid-aligned positions, easy_map_chk decides whether a step on that axis is
			// allowed. A result of 0 cancels that axis.
			if( keyDirX != 0 && app.gchr_x[app.plyIdx] % 30 == 0 && app.gchr_y[app.plyIdx] % 30 == 0 ) {
				if( GSYS.easy_map_chk( app.gchr_x[app.plyIdx] ,app.gchr_y[app.plyIdx] ,x_dir ,0 ) == 0 ) {
					keyDirX = 0 ;
				}
			}
			if( keyDirY != 0 && app.gchr_x[app.plyIdx] % 30 == 0 && app.gchr_y[app.plyIdx] % 30 == 0 ) {
				if( GSYS.easy_map_chk( app.gchr_x[app.plyIdx] ,app.gchr_y[app.plyIdx] ,0 ,y_dir ) == 0 ) {
					keyDirY = 0 ;
				}
			}
			// With neither axis able to move, the target is cleared and the call ends up returning
			// 0.
			if( keyDirX == 0 && keyDirY == 0 ) {
				// フラグ解除
				ply_next_pos_init( app ) ;
			}
			
			// The preferred axis is tried first, then the other one.
			if( app.ply_next_key_dir == 0 && keyDirX != 0 ) {
				return keyDirX ;
			}
			if( app.ply_next_key_dir == 1 && keyDirY != 0 ) {
				return keyDirY ;
			}
			if( keyDirX != 0 ) {
				return keyDirX ;
			}
			if( keyDirY != 0 ) {
				return keyDirY ;
			}
		}
		return retu ;
	}

	// Party size: the filled slots among scr_hensu[269..274], where -1 is empty.
	int player_num_get( GameLib app )
	{
		int i ;
		int retu = 0 ;
		
		for( i=0 ;i<6 ;i++ ) {
			if( app.scr_hensu[269 + i] >= 0 ) {
				retu++ ;
			}
		}
		return retu ;
	}
}
