/*
 * Decides hits between characters, treasure boxes, event objects and moving floors by scanning the
 * shared character arrays on app against positions in map units, where one map cell is 60 units
 * square. It also decides floor-switch triggers, falling through the floor and movement speed near
 * walls. A group of routines keeps a table in app.scr_hensu with each registered main character's
 * position, image and facing, plus slots for moving floors. Area changes save into that table, and
 * sp_chr_req and mov_flor_init restore from it. Floors with no table row go into the kotei_flo
 * list, which kotei_flo_chk tests by map cell.
 */
using UnityEngine;

public partial class gameSystem {
	private int[][]	flo_thk_tbl							= {};
	private int[][]	map_flo_max_tbl						= {null, null, null, null, null, null, null, null, null, null, null, null, null, null, null, null, null, null, null, null, new int[] {0, 0}, null, null, null, null, null, null, null, null, new int[] {0}};	// placeholder: no moving floors in area 20 (places 0 and 1) and 29

	//================================================================
	//	投げモードでのヒットチェック
	//================================================================
	int chr_hit_chk_throw(GameLib app, int num, short x, short y, int mod)
	{
		// Passing chk_mode 1 makes the general check scan from the last event character down to
		// index 0; not_chk -1 excludes no index by that rule.
		return chr_hit_chk_sub(app, num, x, y, mod, 1, -1);
	}

	//================================================================
	//	ヒットチェック
	//================================================================
	int chr_hit_chk_sub( GameLib app, int num, short x, short y, int mod, int chk_mode, int not_chk )
	{
		// a doubles as the result: it is the loop index where a break happened, or the value the
		// loop leaves when nothing hit.
		int a, b, c, top, sta, end, fw;
		int flg = 1;
		// Only chk_mode 1 scans downward; for example, with eveChrCnt 10 it visits 9 down to 0,
		// while any other mode visits 0 up to 9.
		if (chk_mode == 1) {
			flg = 0;
		}

		//チェック向きによる検索方向の決定
		if( flg == 0 ){
			sta = app.eveChrCnt - 1;
			end = 0;
			fw = -1;
			// top records the first index visited; the later test top == 1 lets a scan that begins
			// at index 1 skip the area, life and flag filters.
			top = sta;
		}
		else{
			sta = 0;
			end = app.eveChrCnt - 1;
			fw = 1;
			top = end;
		}

		// A checker with move type 11 scans only indices 1 and 0, downward, and because top
		// becomes 1 those candidates bypass the area and life filters.
		if( app.gchr_move_type[num] == 11 ){
			sta = 1;
			end = 0;
			fw = -1;
			top = sta;
		}

		// One loop serves both directions: fw sets the step and which bound test applies.
		for( a = sta; (fw > 0 && a <= end) || (fw < 0 && a >= end); a += fw )
		{
			if( a == not_chk ){
				continue;
			}

			// Candidates with move type 9 are ignored unless chk_mode is 0.
			if( app.gchr_move_type[a] == 9 && chk_mode != 0 ){
				continue;
			}

			// Skips the checker itself, ply_act_num, the player when ply_sub_num checks, the index
			// from ply_npc_get when the player checks and ply_npc_chk is nonzero, and char type
			// 14.
			if( a == num || a == app.ply_act_num
						 || (num == app.ply_sub_num && a == app.plyIdx)
						 || (ply_npc_chk(app) != 0 && ply_npc_get(app) == a && num == app.plyIdx)
				||  app.gchr_char_type[a] == 14 ){
				continue;
			}

			// ply_sub_num stays a candidate only when the checker has move type 5 or char type 4,
			// or when mod is neither 0 nor 2 and bit value 2 of scr_hensu[3700] is set.
			if( a == app.ply_sub_num && app.gchr_move_type[num] != 5 && app.gchr_char_type[num] != 4
				&& (mod == 0 || mod == 2 || (app.scr_hensu[3700]&2) == 0) ){
				continue;
			}

			//背中に乗ったキャラは除外
			if( (app.gchr_flg[num]&(1<<17)) != 0 && app.gchr_bur_chr[num] == a ){
				continue;
			}

			// A checker with bit 128 set in gchr_flg2 skips every candidate, so the scan ends with
			// no hit and the method returns -1.
			if( (app.gchr_flg2[num]&128) != 0 )
				continue;

			//エンエミと通常キャラ同士の判定
			if( top == 1 || 
					( chk_scr_area( app, a, app.gchr_x[a], app.gchr_y[a], gameSystem.KEY_ALL_WORK_IDX, 0 )
						&& gchr_chk_life( app, a ) 
						&& (app.gchr_flg[a]&(1<<5)) == 0
						&& (app.gchr_flg2[a]&128) == 0
					)
			)
			{
				// b and c hold positions from bos_correc_pos, where 0 means no position was
				// produced; at most one is nonzero, since x is only produced for odd move
				// directions and y only for even ones.
				b = c = 0;

				if( app.gchr_move_type[num] == 9 )
				{
					// For example, with move direction 1 and x = gchr_x + 30, b becomes x - 60, so
					// a candidate one cell behind the probe also counts as hit, whatever its char
					// type.
					b = bos_correc_pos( app, num, 0, x );
					c = bos_correc_pos( app, num, 1, y );

					if( b != 0 ){
						if( b >= app.gchr_x[a] && b < app.gchr_x[a]+app.gchr_atr_size_x[a] 
									&& y >= app.gchr_y[a] && y < app.gchr_y[a]+app.gchr_atr_size_y[a] )
							break;
					}
					else if( c != 0 ){
						if( x >= app.gchr_x[a] && x < app.gchr_x[a]+app.gchr_atr_size_x[a] 
									&& c >= app.gchr_y[a] && c < app.gchr_y[a]+app.gchr_atr_size_y[a] )
							break;
					}
				}

				// Point-in-box test with half-open bounds against the candidate's attribute size;
				// char types 2, 9, 11 and KEY_DIR_SC_UP never hit here and are handled only by the
				// branch below.
				if( (app.gchr_char_type[a]!= 2 && app.gchr_char_type[a]!= 9 && app.gchr_char_type[a]!= 11 && app.gchr_char_type[a]!= KEY_DIR_SC_UP) &&
					x >= app.gchr_x[a] && x < app.gchr_x[a]+app.gchr_atr_size_x[a] 
                                            && y >= app.gchr_y[a] && y < app.gchr_y[a]+app.gchr_atr_size_y[a] 
				){
					bool f = false;
					// When either side has SYS_KEY_BUTTON_OFF in gchr_flg2, a hit also needs one
					// of the checker's four corner heights, as stored by chr_height_set, to equal
					// one of the candidate's four.
					if( (app.gchr_flg2[num]&gameSystem.SYS_KEY_BUTTON_OFF) != 0
					|| (app.gchr_flg2[a]&gameSystem.SYS_KEY_BUTTON_OFF) != 0 
					){
						for( int l = 0; l < 4; l++ ){
							for( int m = 0; m < 4; m++ ){
								if( app.gchr_height[num][l] == app.gchr_height[a][m] ){
									f = true;
								}
							}
						}
					}else{
						f = true;
					}

					// A matching candidate still counts only if it has a nonzero image, is char
					// type 3 or 10, or nul_floor_chk returns true at its position.
					if( f && (app.gchr_image_num[a] != 0 || app.gchr_char_type[a] == 3 || app.gchr_char_type[a] == 10 || nul_floor_chk( app, app.gchr_x[a], app.gchr_y[a] )) )
					{
						break;
					}
				}
				else if( app.gchr_char_type[num] == 1 && mod == 2
				    && ( (app.gchr_char_type[a]== 2 || app.gchr_char_type[a]== 9 || app.gchr_char_type[a]== 11 || app.gchr_char_type[a]== KEY_DIR_SC_UP)
					&& (x >= app.gchr_x[a] && x < app.gchr_x[a]+app.gchr_atr_size_x[a] 
                                            && y >= app.gchr_y[a] && y < app.gchr_y[a]+app.gchr_atr_size_y[a] ) )
				   )
				{
					// The char types excluded above still stop a char type 1 checker when mod is
					// 2.
					break;
				}
			}
		}

		// An upward scan with no hit leaves a at end + 1, which becomes -1 here; a downward scan
		// already ends at -1.
		if( fw > 0 && a > end )
			a = -1;

		// While air_ship_ofy is positive, the player is checking and scr_flg[KEY_DIR_23] is 2, any
		// hit other than char type 10 is reported as -1.
		if (app.air_ship_ofy > 0 && num == app.plyIdx && app.scr_flg[gameSystem.KEY_DIR_23] == 2) {
			if (a >= 0 && app.gchr_char_type [a] == 10) {
				return a;
			} else {
				return -1;
			}
		}

		return a;
	}

	//================================================================
	//	ヒットチェック
	//================================================================
	int chr_hit_chk2( GameLib app, int num, int x, int y)
	{
		// Box-overlap test with strict bounds: the checker's own attribute size is placed at x, y.
		// For example, a 60-wide box at x 0 and a candidate at x 60 only touch, since 60 > 60
		// fails, so there is no hit.
		int a;
		int chkRight = x + app.gchr_atr_size_x[num];
		int chkBottom = y + app.gchr_atr_size_y[num];
		int chkX;
		int chkY;
		int objRight;
		int objBottom;

		// Scans downward, so the highest overlapping index wins, and the loop leaves a at -1 when
		// none overlaps.
		for( a = app.eveChrCnt - 1; a >= 0; a-- )
		{
			if( a == num || a == app.ply_act_num 	|| a == app.ply_sub_num || app.gchr_char_type[a] == 14 ){
				continue;
			}

			chkX = chkRight;
			chkY = chkBottom;

			if( gchr_chk_life( app, a ) && (app.gchr_flg[a]&(1<<5)) == 0 
				&& (app.gchr_char_type[a]!= 2 && app.gchr_char_type[a]!= 9 && app.gchr_char_type[a]!= 11 && app.gchr_char_type[a]!= KEY_DIR_SC_UP) 
			){
				objRight  = app.gchr_x[a] + app.gchr_atr_size_x[a];
				objBottom = app.gchr_y[a] + app.gchr_atr_size_y[a];

				if( x < objRight && chkX > app.gchr_x[a] && y < objBottom && chkY > app.gchr_y[a] )
				{
					break;
				}
			}
		}

		return a;
	}

	//================================================================
	//	宝箱エリア限定チェック
	//================================================================
	public int chr_box_hit_chk(GameLib app, int num, int x, int y)
	{
		int chk_x, chk_y;
		int b;
		chk_x = x + 60;
		chk_y = y + 60;

		// Both boxes here are a fixed 60 by 60, whatever the attribute sizes.
		for (b = app.eveChrCnt - 1; b >= 0; b--) {
			if (b == num || b == app.ply_act_num
				|| b == app.ply_sub_num || app.gchr_char_type [b] == 14) {
				continue;
			}

			int img = app.gchr_image_num [b];
			int hitting = 0;

			int pnt_x = chk_x;
			int pnt_y = chk_y;

			if (gchr_chk_life (app, b)) {
				hitting = 0;
				// Only image numbers 62 to 67 can hit; every other live character is passed over.
				switch (img) {
				case 62:
					hitting = 1;
					break;
				case 63:
					hitting = 1;
					break;
				case 64:
					hitting = 1;
					break;
				case 65:
					hitting = 1;
					break;
				case 66:
					hitting = 1;
					break;
				case 67:
					hitting = 1;
					break;
				}
				if (hitting != 0) {
					int obj_x = app.gchr_x [b] + 60;
					int obj_y = app.gchr_y [b] + 60;
					// Strict overlap: for x 100 and a box at 150, 100 < 210 and 160 > 150, so they
					// hit; a box at 160 does not.
					if (x < obj_x && pnt_x > app.gchr_x [b] && y < obj_y && pnt_y > app.gchr_y [b]) {
						return b;
					}
				}
			}
		}

		return -1;
	}

	//================================================================
	//	イベントヒットチェック
	//================================================================
	public int chr_hit_chk3( GameLib app, int num, int x, int y)
	{
		int a;
		int chk_x, chk_y;
		int obj_x, obj_y;

		// Same scan and filters as chr_hit_chk2, but both boxes are a fixed 60 by 60.
		chk_x = x + 60;
		chk_y = y + 60;

		for( a = app.eveChrCnt - 1; a >= 0; a-- )
		{
			if( a == num || a == app.ply_act_num || a == app.ply_sub_num || app.gchr_char_type[a] == 14 ){
				continue;
			}

			int pnt_x = chk_x;
			int pnt_y = chk_y;

			if( gchr_chk_life( app, a ) && (app.gchr_flg[a]&(1<<5)) == 0 
				&& (app.gchr_char_type[a]!= 2 && app.gchr_char_type[a]!= 9 && app.gchr_char_type[a]!= 11 && app.gchr_char_type[a]!= KEY_DIR_SC_UP) 
			){
				obj_x = app.gchr_x[a] + 60;
				obj_y = app.gchr_y[a] + 60;

				if( x < obj_x && pnt_x > app.gchr_x[a] && y < obj_y && pnt_y > app.gchr_y[a] )
				{
					break;
				}
			}
		}

		return a;
	}

	//================================================================
	//	エリア周りのヒットチェック
	//================================================================
	int chr_area_hit_chk( GameLib app, int num, int x, int y, int chk, int par )
	{
		int a, b, c, d, e, f;
		int ret = -1;

		if( gchr_chk_life( app, chk ) && (app.gchr_flg[chk]&(1<<5)) == 0 
			&& (app.gchr_char_type[chk]!= 2 && app.gchr_char_type[chk]!= 9 && app.gchr_char_type[chk]!= 11 && app.gchr_char_type[chk]!= KEY_DIR_SC_UP) 
		){
			// The hit radius is par percent of the mean width: two 60-wide characters with par 50
			// give 60 * 50 / 100 = 30, and integer division truncates.
			f = (app.gchr_atr_size_x[num]+app.gchr_atr_size_x[chk])/2;
			f = f*par/100;

			// a, b and c, d are the centres of the two boxes, and e is the distance sub_dis_get
			// returns between them; chk is returned when e is within the radius, otherwise -1.
			a = x + app.gchr_atr_size_x[num]/2;
			b = y + app.gchr_atr_size_y[num]/2;
			c = app.gchr_x[chk] + app.gchr_atr_size_x[chk]/2;
			d = app.gchr_y[chk] + app.gchr_atr_size_y[chk]/2;

			e = sub_dis_get( app, a, b, c, d );

			if( e <= f )
				ret = chk;
		}

		return ret;
	}

	//================================================================
	//	スイッチチェック
	//================================================================
	void switch_on_chr_chk( GameLib app, int num )
	{
		int a, b = 0, c, d = 0;
		//コード無しの場合は、位置の補正を行う
		int scr_num = 6;
		// plynum only decides whether both characters 0 and 1 are tested below.
		int plynum = app.scr_hensu[269+app.ply_sub_num];	//269= 3780に対応している

		// Returns early unless the player's ply_fmov values equal its whole position scaled by
		// 65536, so switches are only judged when the player is on an exact position.
		int ply_fmov_x = app.gchr_x[app.plyIdx] * 65536;
		int ply_fmov_y = app.gchr_y[app.plyIdx] * 65536;

		if (app.ply_fmov_x[app.plyIdx] != ply_fmov_x
		 || app.ply_fmov_y[app.plyIdx] != ply_fmov_y) {
			return;
		}

		for( a = 0; a < 2; a++ )
		{
			// Character 0 or 1 is tested when it is the player, or when plynum is 0 or 1 and bit
			// value 2 of scr_hensu[3700] is set.
			if( a == app.plyIdx || (plynum >= 0 && plynum < 2 && (app.scr_hensu[3700]&2) != 0) )
			{
				int flo_par = 50;

				// A character already recorded as on the switch gets an 80 percent radius instead
				// of 50, so it stays on until it moves farther off than it had to come to press
				// it.
				if( (app.scr_flg[scr_num]&(1<<(1+a))) != 0 )
					flo_par = 80;

				if( chr_area_hit_chk( app, num, app.gchr_x[num], app.gchr_y[num], a, flo_par ) != -1 ){
					// Character 0 sets bit value 2 and character 1 sets bit value 4.
					b |= 1 << ((1+a)&31);
				}

				d = 1;
			}
		}

		if( d != 0 )
		{
			c = -1;

			// The event fires only when the state goes from nobody to somebody or back; a change
			// such as 2 to 6 updates scr_flg without firing.
			if( app.scr_flg[scr_num] == 0  )
			{
				if( b != 0 )
					c = num;

			}
			else if( b == 0 )
				c = num;

			app.scr_flg[scr_num] = (sbyte)b;

			if( c != -1 )
			{
				// scr_hensu[KEY_DIR_SC_DN] is set to 1 before Scr_event_go_chk runs.
				app.scr_hensu[gameSystem.KEY_DIR_SC_DN] = 1;
				Scr_event_go_chk( app, (short)num);
			}
		}

	}

	//================================================================
	//	宝箱のお色気状態をチェック
	//================================================================
	void tbox_tmp_think(GameLib app, int num)
	{
		// Each call while bit 4 is clear counts gchr_think_cnt down and sets bit 5 only on even
		// counts below 6. From 6 that gives 5 off, 4 on, 3 off, 2 on, 1 off, 0 on. At 0, bit 4
		// stops further calls and bit 5 stays set, which the hit checks treat as a reason to skip
		// the box.
		if ((app.gchr_flg [num] & (1 << 4)) == 0 && app.gchr_think_cnt [num] > 0) {
			app.gchr_think_cnt [num]--;
			app.gchr_flg [num] &= ~(1 << 5);
			if (app.gchr_think_cnt [num] < 6 && (app.gchr_think_cnt [num] & 1) == 0) {
				app.gchr_flg [num] |= (1 << 5);
			}
			if (app.gchr_think_cnt [num] == 0) {
				app.gchr_flg [num] |= (1 << 4);
			}
		}
	}	

	//================================================================
	//	床取得
	//================================================================
	bool nul_floor_chk( GameLib app, int x, int y )
	{
		// Coordinates must lie inside the map, since the cell indices are used unchecked; the
		// lower 12 bits of the cell give the attribute compared with the atrWlk range.
		int mapnum_x = x/60;
		int mapnum_y = y/60;

		int a = app.map_data[mapnum_x][mapnum_y]&4095;

		if( (a >= app.atrWlk[ KEY_DIR_7 ] && a <= app.atrWlk[ 3 ]) )
		{
			return false;
		}

		return true;
	}

	//================================================================
	//	なんちゃって床の距離チェック
	//================================================================
	int mov_flo_dis_chk( GameLib app, int num, int ofsx, int ofsy )
	{
		int a;
		// The probe point is the horizontal centre plus ofsx, and its y is the top plus ofsy when
		// ofsy is negative; otherwise it is one step of 60/cel_move_cnt above the bottom, plus
		// ofsy.
		int x = app.gchr_x[num]+app.gchr_atr_size_x[num]/2 + ofsx;
		int y, dis_y;
	
		if( ofsy < 0 ){
			y = app.gchr_y[num] + ofsy;
			// A dis_y of -1 always passes the player's distance limits below, so upward probes
			// need only the box test.
			dis_y = -1;
		}
		else{
			y = app.gchr_y[num] + (app.gchr_atr_size_y[num] - 60/cel_move_cnt) + ofsy;
			dis_y = app.gchr_y[num] + app.gchr_atr_size_y[num];
		}

		for( a = app.eveChrCnt - 1; a >= 0; a-- )
		{
			// Only live characters with move type 5 are candidates; the result is the first one
			// found from the highest index down.
			if( app.gchr_move_type[a] == 5 && gchr_chk_life( app, a ) )
			{
				int size_x, size_y;

				if( app.plyIdx == num )
				{
					size_x = app.gchr_atr_size_x[a];
					size_y = app.gchr_atr_size_y[a];

					if( x >= app.gchr_x[a] && x <= app.gchr_x[a]+size_x  && y >= app.gchr_y[a] && y <= app.gchr_y[a]+size_y )
					{
						if( app.now_mov_flg == 0 )
						{
							// The player's bottom may be up to three steps below the floor's
							// bottom while now_mov_flg is 0, and only one step otherwise.
							if( dis_y <= app.gchr_y[a] + size_y + 60/cel_move_cnt*3 )
								return a;
						}
						else
						{
							if( dis_y <= app.gchr_y[a] + size_y + 60/cel_move_cnt*1 )
								return a;
						}
					}
				}
				else if( app.lif_thw_flg == 0 )
				{
					size_x = app.gchr_atr_size_x[a];
					size_y = app.gchr_atr_size_y[a];

					// With lif_thw_flg 0, the other characters match on the horizontal test plus a
					// vertical test that is usually one step below the probe point.
					if( x >= app.gchr_x[a] && x <= app.gchr_x[a]+size_x )
					{
						if( num == app.plyIdx || num == app.ply_sub_num )
						{
							if( ofsy == 0 && ofsx == 0 )
							{
								// With no offset, a probe in the upper half of the floor looks one
								// step down and one in the lower half looks one step up, allowing
								// two extra steps past the middle.
								if( y <= app.gchr_y[a]+size_y/2 ){
									if( y + 60/cel_move_cnt >= app.gchr_y[a] && y + 60/cel_move_cnt <= app.gchr_y[a]+size_y )
										return a;
								}
								else{
									if( y - 60/cel_move_cnt >= app.gchr_y[a] && y - 60/cel_move_cnt <= app.gchr_y[a]+size_y/2+ 60/cel_move_cnt*2 )
										return a;
								}
							}
							else
							{
								if( y + 60/cel_move_cnt >= app.gchr_y[a] && y + 60/cel_move_cnt <= app.gchr_y[a]+size_y )
									return a;
							}
						}
						else
						{
							if( y + 60/cel_move_cnt >= app.gchr_y[a] && y + 60/cel_move_cnt <= app.gchr_y[a]+size_y )
								return a;
						}
					}
				}
				else if( app.gchr_char_type[num] == 0 )
				{
					size_x = app.gchr_atr_size_x[a];
					size_y = app.gchr_atr_size_y[a];

					if( x > app.gchr_x[a] && x < app.gchr_x[a]+size_x && y > app.gchr_y[a] && y < app.gchr_y[a]+size_y )
					{
						return a;
					}
				}
				else
					return -1;
			}
		}

		// The loop ends with a at -1 when no floor matched.
		return a;
	}

	//================================================================
	//	床抜け判定
	//================================================================
	int map_fal_chk(gameSystem.GameLib app, int num)
	{
		// The fall check is off while scr_hensu[3] equals KEY_DIR_MENU or ply_entr_flg is set.
		if( app.scr_hensu[3] == KEY_DIR_MENU || app.ply_ent_flg != 0 )
		{
			return 0;
		}

		int mapnum_x = (app.gchr_x[num]+app.gchr_atr_size_x[num]/2) / 60;
		int mapnum_y = (app.gchr_y[num]+app.gchr_atr_size_y[num]/2) / 60;

		int ma = map_hit_get( app, num, mapnum_x, mapnum_y, 0 );

		// A fall needs the cell under the centre to have an attribute in the same atrWlk range for
		// which nul_floor_chk returns false.
		if( ma >= app.atrWlk[ KEY_DIR_7 ] && ma <= app.atrWlk[ 3 ] )
		{
			// A second probe three quarters down the box must also be in range; for a 60-high box
			// at y 100 that is y 145, which is cell 2.
			int mapnum_y2 = (app.gchr_y[num]+app.gchr_atr_size_y[num]*3/4) / 60;
			int ma2 = map_hit_get( app, num, mapnum_x, mapnum_y2, 0 );

			if( ma2 < app.atrWlk[ KEY_DIR_7 ] || ma2 > app.atrWlk[ 3 ] )
				return 0;

			// A hit from cobweb_pos_chk at the cell origin stops the fall.
			if( cobweb_pos_chk( app, mapnum_x*60, mapnum_y*60 ) != -1 ){
				return 0;
			}

			return 1;
		}

		return 0;
	}

	//================================================================
	//	通常移動
	//================================================================
	int mov_srp_chk( GameLib app, int num, int spd, int mod)
	{
		int mapx, mapy, ma, mo, x, y;
		// mod 0 probes along gchr_move_muki from the centre of the moved box; other mods probe
		// along gchr_muki at the leading edge.
		int mov = mod == 0 ? app.gchr_move_muki[num] : app.gchr_muki[num];
		{
			// mapx and mapy first hold the moved position from muki_pos_get2, then the probe
			// point, and finally its cell.
			mapx = muki_pos_get2( app, 0, app.gchr_x[num], (sbyte)mov, spd );
			y = 1;
			mapy = muki_pos_get2( app, 1, app.gchr_y[num], (sbyte)mov, spd );

			if( mod == 0 )
			{
				if( mov == 1 || mov == 5 || mov == 4 ){
					mapy -= y;
				}

				if( mov == 2 || mov == 5 || mov == 6 ){
					mapx -= y;
				}

				if( mov == 4 )
					mapx += 1;	//斜めの座標は、右下に合わせて設定しているため、足元の座標をメッシュに合わせる

				x = mapx + app.gchr_atr_size_x[num]/2;
				y = mapy + app.gchr_atr_size_y[num]/2;
			}
			else
			{
				// Even directions probe the vertical middle and odd ones the horizontal middle;
				// direction 0 moves the probe to the right edge and 3 to the bottom edge, both
				// with size - 1 so they stay in the box's own cell.
				if( (mov&1) == 0 )
				{
					mapy += app.gchr_atr_size_y[num]/2;
				}
				else
				{
					mapx += app.gchr_atr_size_x[num]/2;
				}

				if( mov == 0 )
				{
					mapx += app.gchr_atr_size_x[num]-1;
				}

				if( mov == 3 )
				{
					mapy += app.gchr_atr_size_y[num]-1;
				}

				x = mapx;
				y = mapy;
			}

			mapx = x/60;
			mapy = y/60;
		}

		// The mask 8447 keeps the low 8 bits and bit 13, unlike the 4095 used by nul_floor_chk.
		ma = app.map_data[mapx][mapy]&8447;

		if( mod == 0 ){
			// With mod 0, full speed is kept only for attributes above atrWlk[3] and up to
			// atrWlk[5]; all others fall through to half speed.
			if( ma > app.atrWlk[ 3 ] && ma <= app.atrWlk[ 5 ] ){
				return spd;
			}
		}
		else{
			if( ma > app.atrWlk[ 3 ] ){
				if( ( mov&1) == 0 )
				{
					// Next to an attribute above atrWlk[3], speed becomes the distance to the cell
					// edge. For example, x 130 gives 10: direction 2 moves 10 to reach 120, and
					// direction 0 moves 60 - 10 = 50 to reach 180. An aligned character gets 0.
					spd = app.gchr_x[num]/60*60 - app.gchr_x[num];
				}
				else{
					spd = app.gchr_y[num]/60*60 - app.gchr_y[num];
				}

				if( spd < 0 )
					spd *= -1;

				if( mov == 0 || mov == 3 )
				{
					if( spd > 0 )
						spd = 60 - spd;
				}
			}

			return spd;

		}

		return spd/2;
	}

	//================================================================
	//	ボスが通れない位置は詰める
	//================================================================
	int bos_correc_pos( GameLib app, int num, int cod, int pos )
	{
		int ret = 0;

		// Returns pos - 60 only when pos lies ahead of the character on the axis it moves along;
		// otherwise it returns 0.
		if( cod == 0 && (app.gchr_move_muki[num]&1) == 1 )
		{
			if( pos - app.gchr_x[num] > 0 )
			{
				ret = pos - 60;
			}
		}
		else if( cod == 1 && (app.gchr_move_muki[num]&1) == 0)
		{
			if( pos - app.gchr_y[num] > 0 )
			{
				ret = pos - 60;
			}
		}

		return ret;
	}

	//================================================================
	//	各頂点側の床の高さ情報を格納
	//================================================================
	void chr_height_set( GameLib app, int num )
	{
		// Heights are left as they are while SYS_KEY_BUTTON_MOVE_END is set.
		if( (app.gchr_flg2[num]&gameSystem.SYS_KEY_BUTTON_MOVE_END) != 0 )
			return;

		int i, sj, ax;
		// Adding size - 1 keeps each corner in the box's own cells, so a 60-wide box at x 120
		// reads cell 2 for both its left and right corners.
		int size = app.gchr_atr_size_x[num]-1;
		int size_y = app.gchr_atr_size_y[num]-1;

		// Slot 0 is the top left corner, 1 the top right, 2 the bottom left and 3 the bottom
		// right.
		for( i = 0; i < 4; i++ )
		{
			ax = app.gchr_object_x[num];
			sj = app.gchr_object_y[num];

			switch( i )
			{
				case 1:
					ax += size;
					break;
				case 2:
					sj += size_y;
					break;
				case 3:
					ax += size;
					sj += size_y;
					break;
			}

			int mapx = ax/60;
			int mapy = sj/60;

			// Corners outside the map keep their earlier height.
			if( mapx >= 0 && mapx < app.map_size_x && mapy >= 0 && mapy < app.map_size_y )
			{
				app.gchr_height[num][i] = (sbyte)(app.map_dat_height[mapx][mapy] & gameSystem.KEY_DIR_1);
			}
		}
	}

	//================================================================
	//	マップ番号と、プレイヤー番号から、アイテム情報を取得するために必要なオフセットを返す
	//================================================================
	int get_map_item_num2(GameLib app, int map, int pla, int mod)
	{
		int i;
		int flo_startNo = 0;
		// Sums map_flo_max_tbl[map][0] up to [pla - 1]; for a row of 2, 3, 1 and pla 2 the result
		// is 5. Any mod other than 0 gives 0.
		for( i = 0; i < pla; i++ )
		{
			if( mod == 0 ){
				flo_startNo += map_flo_max_tbl[map][i];
			}
		}

		return flo_startNo;
	}

	//================================================================
	//	メインキャラの再配置データを初期化
	//================================================================
	void sp_chr_init( GameLib app )
	{
		int a;
		// Only the 20 id slots and the count at 3736 are cleared; the position, image and facing
		// columns keep old values until they are overwritten.
		for( a = 0; a < 20; a++ ){
			app.scr_hensu[3780+a] = 0;
		}
		app.scr_hensu[3736] = 0;
	}

	//================================================================
	//	メインキャラの再配置データの作成
	//	登録した際に、そのキャラの今の位置などを記憶させ、切り替わり後のロードで、
	//	ロード前の位置から、メインキャラを表示させることが目的
	//	座標、向き
	//================================================================
	void sp_chr_req( GameLib app, int num )
	{
		int i, max, idx = 0;
		{
			max = app.scr_hensu[3736];
			// A registered num gets its saved position, image and facing copied back into both its
			// live and object fields; the break leaves i below max, so it is not appended again.
			for( i = 0; i < max; i++ )
			{
				idx = i;
				if( app.scr_hensu[3780+idx] == num )
				{
					app.gchr_x[num] = app.gchr_object_x[num] = app.scr_hensu[3740+idx];
					app.gchr_y[num] = app.gchr_object_y[num] = app.scr_hensu[3760+idx];
					app.gchr_image_num[num] = (sbyte)(app.scr_hensu[3800+idx]&255);
					app.gchr_move_muki[num] = app.gchr_muki[num] = (sbyte)(app.scr_hensu[3820+idx]&255);
					break;
				}
			}

			// Otherwise num is appended with its current object position, if fewer than 20 are
			// registered; a full table leaves num unrecorded.
			if( i == max && i < 20 )
			{
				idx = i;
				app.scr_hensu[3780+idx] = (short)num;
				app.scr_hensu[3740+idx] = app.gchr_object_x[num];
				app.scr_hensu[3760+idx] = app.gchr_object_y[num];
				app.scr_hensu[3800+idx] = (short)(app.gchr_image_num[num]&255);
				app.scr_hensu[3820+idx] = (short)(app.gchr_muki[num]&255);
				app.scr_hensu[3736]++;
			}
		}
	}

	//================================================================
	//	番号の取得
	//================================================================
	int sp_chr_idx_get( GameLib app, int num )
	{
		int i, idx = -1;
		{
			int max = app.scr_hensu[3736];
			for( i = 0; i < max; i++ )
			{
				int chk = app.scr_hensu[3780+i];
				// An id of 0 is treated as an empty slot, so character 0 is never found.
				if( chk != 0 && chk == num )
				{
					idx = i;
					break;
				}
			}
		}
		return idx;
	}

	//================================================================
	//	メインキャラの再配置データの変更
	//================================================================
	void sp_chr_hensu_set( GameLib app, int num )
	{
		int idx = sp_chr_idx_get( app, num );

		if( idx >= 0 )
		{
			app.scr_hensu[3740+idx] = app.gchr_x[num];
			app.scr_hensu[3760+idx] = app.gchr_y[num];
			app.scr_hensu[3800+idx] = (short)(app.gchr_image_num[num]&255);
			app.scr_hensu[3820+idx] = (short)(app.gchr_muki[num]&255);
		}
	}

	//================================================================
	//	位置から、イベントエリアを変更した際のセーブが必要かをチェック
	//================================================================
	int sp_chr_save_chk( GameLib app )
	{
		int flo_startNo;
		int i, max, chr;
		int n = 0, fi;

		//床にいる人
		int map, pla;

		// scr_hensu[299] and [300] are the same map and pla values that mov_flor_init packs into
		// its table key.
		map = app.scr_hensu[299];
		pla = app.scr_hensu[300];

		flo_startNo = map_flo_max_tbl[map][pla];

		if( flo_startNo > 0 )
		{
			// The walk over floors must match sp_chr_save so each floor compares against the slot
			// it was saved to. Indices 0 and 1 are skipped, and floors beyond flo_idx_max are
			// passed over.
			for( i = 2; i < app.eveChrCnt; i++ )
			{
				if( app.gchr_move_type[i] == 5 && gchr_chk_life( app, i ) )
				{
					if( n == app.flo_idx_max ){
						continue;
					}

					fi = app.flo_start_idx + flo_thk_tbl[app.gchr_think_val[i]][1];

					// Speed and direction are packed into one word; speed 4 and direction 3 give 4
					// << 8 | 3 = 1027.
					if( app.scr_hensu[3737+fi] != app.gchr_x[i] 
						|| app.scr_hensu[3738+fi] != app.gchr_y[i] 
						|| app.scr_hensu[3739+fi] != (short)((app.gchr_spd[i]<<8)|app.gchr_move_muki[i]) 
					){
						// Returns 1 at the first difference, so a single moved floor or character
						// is enough to call for a save.
						return 1;
					}

					n++;
				}
			}
		}

		//出現している人
		{
			max = app.scr_hensu[3736];
			for( i = 0; i < max; i++ )
			{
				int idx = i;
				chr = app.scr_hensu[3780+idx];
				if( chr > 0 )
				{
					if( app.scr_hensu[3740+idx] != app.gchr_x[chr] 
						|| app.scr_hensu[3760+idx] != app.gchr_y[chr] 
						|| app.scr_hensu[3800+idx] != (short)(app.gchr_image_num[chr]&255) 
						|| app.scr_hensu[3820+idx] != (short)(app.gchr_muki[chr]&255) 
					){
						return 1;
					}
				}
			}
		}
		return 0;
	}

	//================================================================
	//	位置から、イベントエリアを変更した際のセーブ (床用)
	//================================================================
	void sp_chr_save( GameLib app, int map, int pla )
	{
		int flo_startNo;
		int i, max, chr;
		int n = 0, fi;

		//床にいる人
		flo_startNo = map_flo_max_tbl[map][pla];
		if( flo_startNo > 0 )
		{
			for( i = 2; i < app.eveChrCnt; i++ )
			{
				// Writes the same three words that sp_chr_save_chk compares, so a check straight
				// after this returns 0.
				if( app.gchr_move_type[i] == 5 && gchr_chk_life( app, i )  )
				{
					if( n == app.flo_idx_max ){
						continue;
					}

					fi = app.flo_start_idx + flo_thk_tbl[app.gchr_think_val[i]][1];
					app.scr_hensu[3737+fi] = app.gchr_x[i];
					app.scr_hensu[3738+fi] = app.gchr_y[i];
					app.scr_hensu[3739+fi] = (short)((app.gchr_spd[i]<<8)|app.gchr_move_muki[i]);

					n++;
				}
			}
		}

		//出現している人
		{
			max = app.scr_hensu[3736];
			for( i = 0; i < max; i++ )
			{
				int idx = i;
				chr = app.scr_hensu[3780+idx];
				if( chr > 0 )
				{
					app.scr_hensu[3740+idx] = app.gchr_x[chr];
					app.scr_hensu[3760+idx] = app.gchr_y[chr];
					app.scr_hensu[3800+idx] = (short)(app.gchr_image_num[chr]&255);
					app.scr_hensu[3820+idx] = (short)(app.gchr_muki[chr]&255);
				}
			}
		}
	}

	//================================================================
	//	メインキャラの再配置データの変更 (床、土台用)
	//================================================================
	void chr_lift_save(GameLib app, int map, int pla, int num, int mode)
	{
		int max;
		int i = 0, idx;
		int chr;

		max = app.scr_hensu[3736];
		for( i = 0; i < max; i++ )
		{
			idx = i;
			chr = app.scr_hensu[3780+idx];
			// Mode 0 refreshes every registered character from its live position; any other mode
			// refreshes only num and stops there.
			if( mode == 0 )
			{
				if( chr != 0 )
				{
					app.scr_hensu[3740+idx] = app.gchr_x[chr];
					app.scr_hensu[3760+idx] = app.gchr_y[chr];
					app.scr_hensu[3800+idx] = (short)(app.gchr_image_num[chr]&255);
					app.scr_hensu[3820+idx] = (short)(app.gchr_muki[chr]&255);
				}
			}
			else
			{
				if( chr != 0 && chr == num )
				{
					app.scr_hensu[3740+idx] = app.gchr_x[chr];
					app.scr_hensu[3760+idx] = app.gchr_y[chr];
					app.scr_hensu[3800+idx] = (short)(app.gchr_image_num[chr]&255);
					app.scr_hensu[3820+idx] = (short)(app.gchr_muki[chr]&255);
					break;
				}
			}
		}
	}

	//================================================================
	//	土台の保存チェック
	//================================================================
	bool lift_suc_chk(GameLib app, int num, int x, int y, int sizX, int sizY)
	{
		int i, j, chr, max;
	
		int chr_h, chr_w;
		int chr_left, chr_right, chr_top, chr_bottom;

		int zz_left, zz_right, zz_top, zz_bottom;

		// The tested rectangle includes both edges, so one that only touches a saved 60-wide
		// character at its right edge still collides.
		zz_left = x;
		zz_right = zz_left + sizX;
		zz_top = y;
		zz_bottom = zz_top + sizY;

		for( max = app.scr_hensu[3736], i = 0; i < max; i++ )
		{
			j = i;
			chr = app.scr_hensu[3780+j];
			if( chr != 0 && chr != num )
			{
				chr_h = 60-1;
				chr_w = 60-1;

				// Uses the saved positions of the registered characters other than num, not their
				// live ones.
				chr_left	= app.scr_hensu[3740+j];
				chr_right	= chr_left + chr_w;
				chr_top		= app.scr_hensu[3760+j];
				chr_bottom	= chr_top + chr_h;

				if( zz_left <= chr_right && zz_right >= chr_left && zz_top <= chr_bottom && zz_bottom >= chr_top ){
					return false;
				}
			}
		}

		// The player's live box is also tested unless num is the player.
		if( num != app.plyIdx )
		{
			chr_left	= app.gchr_x[app.plyIdx];
			chr_right	= chr_left + (app.gchr_atr_size_x[app.plyIdx]-1);
			chr_top		= app.gchr_y[app.plyIdx];
			chr_bottom	= chr_top + (app.gchr_atr_size_y[app.plyIdx]-1);

			if( zz_left <= chr_right && zz_right >= chr_left && zz_top <= chr_bottom && zz_bottom >= chr_top ){
				return false;
			}
		}

		return true;
	}

	//================================================================
	//	床移動中の床は固定できないので、リストを作成しておく
	//================================================================
	void kotei_flo_init(GameLib app)
	{
		app.kotei_flo_cnt = 0;
		// KEY_DIR_2 is the number of slots, and -1 marks a slot as free.
		for( int a = 0; a < KEY_DIR_2; a++ ){
			app.kotei_flo_num[a] = -1;
		}
	}

	//================================================================
	//	床移動中から固定の床の作成 (申請)
	//================================================================
	void kotei_flo_req(GameLib app, int num)
	{
		int i, idx;
		idx = -1;
		for( i = 0; i < KEY_DIR_2; i++ )
		{
			// Records the first free slot but breaks when num is already listed; then i stays
			// below KEY_DIR_2, so a floor is never added twice.
			if( app.kotei_flo_num[i] == -1 && idx == -1 ){
				idx = i;
			}else if( app.kotei_flo_num[i] == num ){
				idx = i;
				break;
			}
		}
		if( i == KEY_DIR_2 && idx != -1 )
		{
			app.kotei_flo_num[idx] = (short)num;
			// Position and size are kept in cells, truncated; x 250 with width 120 gives cell 4
			// and a width of 2.
			app.kotei_flo_x[idx] = (short)(app.gchr_x[num] / 60);
			app.kotei_flo_y[idx] = (short)(app.gchr_y[num] / 60);
			app.kotei_flo_sx[idx] = (short)(app.gchr_atr_size_x[num] / 60);
			app.kotei_flo_sy[idx] = (short)(app.gchr_atr_size_y[num] / 60);
			app.kotei_flo_cnt++;
		}
	}

	//================================================================
	//	固定にした床から開放する
	//	削除
	//================================================================
	void kotei_flo_free(GameLib app, int num)
	{
		int i;
		int idx = -1;
		for( i = 0; i < KEY_DIR_2; i++ )
		{
			if( app.kotei_flo_num[i] == num )
			{
				idx = i;
				break;
			}
		}
		if( idx != -1 )
		{
			app.kotei_flo_num[idx] = -1;
			app.kotei_flo_cnt--;
			// A count below zero resets the whole list.
			if( app.kotei_flo_cnt < 0 ){
				kotei_flo_init(app);
			}
		}
	}

	//================================================================
	//	固定位置チェック
	//================================================================
	int kotei_flo_chk(GameLib app, int mx, int my)
	{
		int i, n;
		int ret = 0;

		// Stops after visiting kotei_flo_cnt used slots, so the count must equal the number of
		// slots not holding -1; mx and my are cell indices.
		for( i = n = 0; n < app.kotei_flo_cnt && i < KEY_DIR_2; i++ )
		{
			if( app.kotei_flo_num[i] != -1 )
			{
				if( mx >= app.kotei_flo_x[i] && mx < app.kotei_flo_x[i]+app.kotei_flo_sx[i] 
				 && my >= app.kotei_flo_y[i] && my < app.kotei_flo_y[i]+app.kotei_flo_sy[i] )
				{
					ret = 1;
					break;
				}
				n++;
			}
		}

		return ret;
	}

	//================================================================
	//	なんちゃって床移動情報の格納
	//================================================================
	void mov_flor_init(GameLib app, int num)
	{
		int i, h, muk, neart, a;
		int flag = 0;
		// Packs the low 6 bits of the map number above the 2-bit pla; map 5 with pla 1 gives 21.
		// The table ends at a row whose first column is -1.
		int key = ((app.scr_hensu[299]&0x3f) << 2) | app.scr_hensu[300];
		for( i = 0; flo_thk_tbl[i][0] != -1; i++ )
		{
			// Rows are taken in call order: the nth floor initialised in an area gets the row
			// whose column 1 equals n, and that becomes its save slot offset.
			if( flo_thk_tbl[i][0] == key && flo_thk_tbl[i][1] == app.flo_idx_max )
			{
				flag = 1;
				app.gchr_think_val[num] = (short)i;

				app.gchr_think_cnt[num] = (sbyte)flo_thk_tbl[i][5];
				app.gchr_bas_spd[num] = (short)(flo_thk_tbl[i][6]*2);//(場面の解像度変更したため。)
				app.gchr_flg[num] |= (1<<7);
				app.gchr_spd[num] = app.gchr_bas_spd[num];

				// A floor whose column 7 is not 999 starts stopped until scr_flg at that index
				// becomes nonzero; mov_flor_flg_chk then starts it.
				if( flo_thk_tbl[i][7] != 999 && app.scr_flg[flo_thk_tbl[i][7]] == 0 ){
					app.gchr_spd[num] = 0;
				}

				// The parity of column 2 picks the axis, and comparing columns 3 and 4 picks the
				// way along it; neart is the column 4 cell in units.
				if( (flo_thk_tbl[i][2]&1) == 0 ){
					muk = (flo_thk_tbl[i][3] > flo_thk_tbl[i][4]) ? 2 : 0;
				}
				else{
					muk = (flo_thk_tbl[i][3] > flo_thk_tbl[i][4]) ? 1 : 3;
				}

				app.gchr_move_muki[num] = (sbyte)muk;

				neart = flo_thk_tbl[i][4]*60;

				//初期状態床から、終点で止めて、マイルームへ行き、戻る
				a = app.flo_start_idx + app.flo_idx_max;
				h = (app.scr_hensu[3739+a]>>8)&255;
				// A slot whose saved x is -1 or whose speed byte is not above 0 is filled with the
				// current position; only x and y are written, not the speed word.
				if( app.scr_hensu[3737+a] == -1 || h <= 0 )
				{
					app.scr_hensu[3737+a] = app.gchr_object_x[num];
					app.scr_hensu[3738+a] = app.gchr_object_y[num];
				}
				else
				{
					app.gchr_x[num] = app.gchr_object_x[num] = app.scr_hensu[3737+a];
					app.gchr_y[num] = app.gchr_object_y[num] = app.scr_hensu[3738+a];
					app.gchr_move_muki[num] = (sbyte)(app.scr_hensu[3739+a]&255);
					app.gchr_think_cnt[num] = 0;

					// When the restored direction differs from the initial one, neart comes from
					// column 3 instead.
					if( muk != app.gchr_move_muki[num] ){
						neart = flo_thk_tbl[i][3]*60;
					}
				}

				//上下移動持ち上げる用の初期値求めるのに使用
				if( flo_thk_tbl[i][2] == 0 ){
					app.gchr_bef_x[num] = (short)neart;
				}
				else{
					app.gchr_bef_y[num] = (short)neart;
				}

				app.flo_idx_max++;
				break;
			}
		}

		if( flag == 0 ){
			// A floor with no matching row is listed as fixed instead.
			kotei_flo_req( app, num );
		}
	}

	//================================================================
	//	なんちゃって床のイベント起動
	//================================================================
	int mov_flor_flg_chk(GameLib app, int num)
	{
		int ret;
		int key;

		ret = 0;
		key = app.gchr_think_val[num];

		// Restores base speed to a stopped floor once its scr_flg becomes nonzero; returns 1 only
		// on the call that restarts it.
		if( flo_thk_tbl[key][7] != 999 && app.gchr_spd[num] == 0 && app.scr_flg[flo_thk_tbl[key][7]] != 0 ){
			app.gchr_spd[num] = app.gchr_bas_spd[num];
			ret = 1;
		}

		return ret;
	}

	//================================================================
	//	Chest numbering of a map: the places of an area share the area's opened-chest bits, so a
	//	place's first bit is the count of chests (map_item_max_tbl) in the places before it.
	//================================================================
	int get_map_item_num(GameLib app, int map, int pla)
	{
		int i;
		int item_startNo = 0;
		for( i = 0; i < pla && map >= 0 && map < map_item_max_tbl.Length && i < map_item_max_tbl[map].Length; i++ )
		{
			if( map_item_max_tbl[map][i] > 0 ){
				item_startNo += map_item_max_tbl[map][i];
			}
		}
		return item_startNo;
	}

	// Number of chests in the place; 0 for a place the table does not list.
	int get_map_item_cnt(GameLib app, int map, int pla)
	{
		if( map < 0 || map >= map_item_max_tbl.Length || pla < 0 || pla >= map_item_max_tbl[map].Length || map_item_max_tbl[map][pla] < 0 )
		{
			return 0;
		}
		return map_item_max_tbl[map][pla];
	}
}
