/*
 * Moves a character over ice floor tiles, works out skill point costs, reads capped character
 * stats and draws the money and play-time panel. It also validates and restores equipment, counts
 * treasure items per place, keeps the gold totals, snapshots quick-save data, and resets and reads
 * event scripts. Every method works on the shared GameLib passed as app, mainly its scr_hensu
 * variable array and scr_flg flag array, so index meanings such as 308 for the balance
 * hen_gold_add changes, or 514/522/530 for equipment blocks, are shared across methods. The ice
 * check first stores a slide offset per slot in mov_yuka_x/y and then, in the same call, adds it
 * to the character's position. scr_init clears message state through scr_msg_clr, then scans
 * scr_data for label markers whose positions get_scr_code later uses to resolve label references.
 */
using UnityEngine;

public partial class gameSystem
{
	private int[][]	KyukaTbl								= {new int[] {4, 0}};	// placeholder: chip 4 of group 0's sheet is ice (layer 0)
	private int[][]	chr_soubi_wep_tbl					= { new int[] {1} };	// placeholder: character 0 equips weapon type 1 (sword)
	// 氷床移動チェック
	void ice_yuka_mov_chk_sub(GameLib app,int cidx,int midx)  {
		
		// Nothing moves or changes while mnuFlg has the KEY_DIR_18 bit set.
		if((app.mnuFlg & KEY_DIR_18) != 0)
			return;
		
		// Cells are 60 units square: the tile is sampled at the character's centre (x+30, y+30), a
		// full slide step is 60, and positions are snapped to multiples of 60.
		int eve_size = 60;
		
		// The whole check, including applying an already stored slide, is skipped unless
		// scr_hensu[299] is positive.
		if(app.scr_hensu[299] <= 0)
			return;
		
		int png_idx = gctrl_map_png_idx_get(app);
		// KyukaTbl[png_idx] gives, for the current map image, the ice pattern number in entry 0
		// (-1 for none) and the layer to read in entry 1.
		int now_ptn = map_ptn_no_get(app,app.gchr_x[cidx] + eve_size / 2,app.gchr_y[cidx] + eve_size / 2,KyukaTbl[png_idx][1]);
		int ptn2 = 0;
		int ptn3 = 0;
		int ptn4 = 0;
		
		// Entered when the map has an ice pattern or a slide from an earlier call is still stored
		// in slot midx, so a slide can be stopped once the character leaves the ice.
		if(KyukaTbl[png_idx][0] != -1 || app.mov_yuka_x[midx] != 0 || app.mov_yuka_y[midx] != 0)
		{
			if(now_ptn == KyukaTbl[png_idx][0] || ptn2 == KyukaTbl[png_idx][0] ||
				ptn3 == KyukaTbl[png_idx][0] || ptn4 == KyukaTbl[png_idx][0])
			{
				int mx = 0;
				int my = 0;
				int hit = 0;
				int cnt;
				
				GSYS.route_ctrl_init(1);
				ply_next_pos_init(app);
				
				// 向きから滑る量を決める
				switch(app.gchr_move_muki[cidx])
				{
				// Direction codes: 0 is +x, 1 is -y, 2 is -x, 3 is +y, and 4 to 7 are the
				// diagonals combining them.
				case 0:	mx = 60;	my = 0;		break;
				case 1:	mx = 0;		my = -60;	break;
				case 2:	mx = -60;	my = 0;		break;
				case 3:	mx = 0;		my = 60;	break;
				case 4:	mx = 60;	my = -60;	break;
				case 5:	mx = -60;	my = -60;	break;
				case 6:	mx = -60;	my = 60;	break;
				case 7:	mx = 60;	my = 60;	break;
				}
				
				// 進めるところまで縮める
				for(cnt = 0;cnt < cel_move_cnt;cnt++)
				{
					// Tries the full offset first and shrinks both axes toward zero by 60 /
					// cel_move_cnt after each blocked try; a spot is free when the hit value is
					// below atrWlk[1] and bit 8192 is clear. With cel_move_cnt 4 the tries are 60,
					// 45, 30 and 15, and if all fail hit stays 1.
					hit = mov_hit_chk(app,cidx,(short)(app.gchr_x[cidx] + mx),(short)(app.gchr_y[cidx] + my),app.gchr_move_muki[cidx],0);
					if(hit < app.atrWlk[1] && (hit & 8192) == 0)
					{
						hit = 0;
						break;
					}
					hit = 1;
					if(mx > 0)
						mx -= 60 / cel_move_cnt;
					else if(mx < 0)
						mx += 60 / cel_move_cnt;
					if(my > 0)
						my -= 60 / cel_move_cnt;
					else if(my < 0)
						my += 60 / cel_move_cnt;
				}
				
				// 斜め移動で止まった場合は縦か横に逃がす
				if(hit != 0 && 4 <= app.gchr_move_muki[cidx] && app.gchr_move_muki[cidx] <= 7)
				{
					// A blocked diagonal probes one step along x alone, then one step along y
					// alone; the first free axis wins, the facing turns to that straight direction
					// and the other offset is zeroed.
					int step_x, step_y, muki_y, muki_x;
					
					if(app.gchr_move_muki[cidx] == 4)
					{
						mx = 60;
						my = -60;
						step_x = 60 / cel_move_cnt;
						step_y = -(60 / cel_move_cnt);
						muki_y = 1;
						muki_x = 0;
					}
					else if(app.gchr_move_muki[cidx] == 7)
					{
						mx = 60;
						my = 60;
						step_x = 60 / cel_move_cnt;
						step_y = 60 / cel_move_cnt;
						muki_y = 3;
						muki_x = 0;
					}
					else if(app.gchr_move_muki[cidx] == 5)
					{
						mx = -60;
						my = -60;
						step_x = -(60 / cel_move_cnt);
						step_y = -(60 / cel_move_cnt);
						muki_y = 1;
						muki_x = 2;
					}
					else
					{
						mx = -60;
						my = 60;
						step_x = -(60 / cel_move_cnt);
						step_y = 60 / cel_move_cnt;
						muki_y = 3;
						muki_x = 2;
					}
					
					// Only a single step is probed here; the full distance is checked again by the
					// shrink loop below.
					hit = mov_hit_chk(app,cidx,(short)(app.gchr_x[cidx] + step_x),app.gchr_y[cidx],app.gchr_move_muki[cidx],0);
					if(hit >= app.atrWlk[1] || (hit & 8192) != 0)
					{
						hit = mov_hit_chk(app,cidx,app.gchr_x[cidx],(short)(app.gchr_y[cidx] + step_y),app.gchr_move_muki[cidx],0);
						if(hit >= app.atrWlk[1] || (hit & 8192) != 0)
						{
							hit = 1;
						}
						else
						{
							hit = 0;
							// x was blocked but y is free: the character now faces 1 or 3 and
							// slides only vertically.
							app.gchr_move_muki[cidx] = (sbyte)muki_y;
							mx = 0;
						}
					}
					else
					{
						hit = 0;
						app.gchr_move_muki[cidx] = (sbyte)muki_x;
						my = 0;
					}
					
					if(hit == 0)
					{
						// Same shrink loop as before, now on a single axis.
						for(cnt = 0;cnt < cel_move_cnt;cnt++)
						{
							hit = mov_hit_chk(app,cidx,(short)(app.gchr_x[cidx] + mx),(short)(app.gchr_y[cidx] + my),app.gchr_move_muki[cidx],0);
							if(hit < app.atrWlk[1] && (hit & 8192) == 0)
							{
								hit = 0;
								break;
							}
							hit = 1;
							if(mx > 0)
								mx -= 60 / cel_move_cnt;
							else if(mx < 0)
								mx += 60 / cel_move_cnt;
							if(my > 0)
								my -= 60 / cel_move_cnt;
							else if(my < 0)
								my += 60 / cel_move_cnt;
						}
					}
				}
				
				// A found offset is kept for this and later calls; when every try fails the slide
				// ends, route_key_wait is cleared and flag bits 2048 and 64 are cleared (-2113 is
				// the complement of 2112).
				if(hit == 0)
				{
					app.mov_yuka_x[midx] = (short)mx;
					app.mov_yuka_y[midx] = (short)my;
				}
				else
				{
					GSYS.route_key_wait = 0;
					app.mov_yuka_x[midx] = 0;
					app.mov_yuka_y[midx] = 0;
					app.gchr_flg[cidx] &= -2113;
				}
			}
			else if((app.gchr_flg[cidx] & 2048) != 0)
			{
				// Off the ice while still flagged as sliding with bit 2048: the slide is dropped
				// and the current position saved into ply_old_x/y.
				app.mov_yuka_x[midx] = 0;
				app.mov_yuka_y[midx] = 0;
				app.gchr_flg[cidx] &= -2113;
				app.ply_old_x = app.gchr_object_x[cidx];
				app.ply_old_y = app.gchr_object_y[cidx];
			}
		}
		
		// The stored offset is applied only while the SYS_KEY_BUTTON_MOVE_END bit is clear.
		if((app.gchr_flg[cidx] & SYS_KEY_BUTTON_MOVE_END) == 0)
		{
			if(app.mov_yuka_x[midx] != 0 || app.mov_yuka_y[midx] != 0)
			{
				app.gchr_object_x[cidx] += app.mov_yuka_x[midx];
				app.gchr_object_y[cidx] += app.mov_yuka_y[midx];
				if(app.gchr_move_muki[cidx] == 0 || 
					app.gchr_move_muki[cidx] == 2)
				{
					// Straight slides snap the moving axis to the nearest multiple of 60: x 95
					// becomes (95 + 30) / 60 * 60 = 120. Diagonal facings are not snapped.
					app.gchr_object_x[cidx] = (short)((app.gchr_object_x[cidx] + eve_size / 2) / eve_size * eve_size);
				}
				else if(app.gchr_move_muki[cidx] == 1 || 
						app.gchr_move_muki[cidx] == 3)
				{
					app.gchr_object_y[cidx] = (short)((app.gchr_object_y[cidx] + eve_size / 2) / eve_size * eve_size);
				}
				// 移動退避
				app.gchr_flg[cidx] |= 2112;
				// SetScrollParameter() を呼び出すため
				app.sftKeyChg = 0;
				app.sftKeyChg2 = 0;
			}
		}
	}
	
	// 剣技消費sp取得
	int ace_shouhi_sp_get(GameLib app,int idx,int sp,int skl_idx) {
		
		// sp -1 asks for a base cost: in battle from btl_chr_sp_write[idx], otherwise
		// scr_hensu[410 + chr], where scr_hensu[269 + idx] is the character in party slot idx; 410
		// + chr is the same value chr_para_get returns for mode 7.
		if(sp == -1)
		{
			if (app.battle_flg)
				sp = app.btl_chr_sp_write[idx];
			else
				sp = app.scr_hensu[410 + app.scr_hensu[269+idx]];
		}
		// 燃費消費増加・削減
		if((skl_idx < 108 || (173 <= skl_idx && skl_idx < 183)))
		{
			// Only skills below 108 and from 173 to 182 use effects 99 (percent added) and 135
			// (percent taken off); integer division truncates and the cut applies to the raised
			// cost. Example: sp 20 with 50 and 10 gives 20 + 10 = 30, then 30 - 3 = 27.
			sp += sp * soubi_kouka_chk(app,idx,99) / 100;
			sp -= sp * soubi_kouka_chk(app,idx,135) / 100;
		}
// 蓄魔の装備効果がある場合追加
		sp -= sp * soubi_kouka_chk(app,idx,63) / 100;
		// Effect 63 applies to every skill, so a value of 100 or more would take sp below zero; it
		// is clamped to 0.
		if(sp < 0)
			sp = 0;
		
// 魔法消費減のスキル効果
		if(app.battle_flg && 108 <= skl_idx && skl_idx < 173)
		{ 
			// 魔法消費減の装備効果がある場合追加
			sp -= sp * soubi_kouka_chk(app,idx,1) / 100; 
			// In battle, skills 108 to 172 are cut again by effect 1, with the same clamp.
			if(sp < 0) 
				sp = 0; 
		} 
		// The final adjustment by bskill_pw_get runs outside battle and, in battle, only for
		// indices below btl_ply_max.
		if(!app.battle_flg || idx < app.btl_ply_max)
		{
			sp = bskill_pw_get(app,app.scr_hensu[269+idx],skl_idx,sp,3);
		}
		return sp;
	}
	
	/// <summary>
	/// 装備されている武器種別を得る
	/// </summary>
	/// <returns>
	/// 0     : free hand（配列はクリアされて0になるが、flushで1以上になるので問題ないはず）
	/// 1     : 剣
	/// 2     : 斧
	/// 3     : 槍
	/// 4     : 短剣
	/// 5     : 弓
	/// 6     : 杖
	/// </returns>
	int get_wep_type(GameLib app,int chr,int mode)
	{
		// app and mode are not used; the type is the first entry of the character's weapon table.
		return chr_soubi_wep_tbl[chr][0];
	}
	
	/// <summary>
	/// 武器データ変換
	/// </summary>
	/// <returns>
	/// 装備武器テーブルのインデックス（0～2、見つからない時は0）
	/// </returns>
	int get_wep_type_tbl_idx(GameLib app,int chr,int type)
	{
		// type -1 takes the equipped type, which is entry 0 of the same table, so that call
		// returns 0. Otherwise the first of the three entries equal to type is returned, and 0
		// when none matches.
		int shr = -1;
		
		if(type == -1)
			type = get_wep_type(app,chr,0);
		
		for(shr = 0;shr < 3;shr++)
		{
			if(chr_soubi_wep_tbl[chr][shr] == type)
				break;
		}
		
		if(shr == 3)
			shr = 0;
		
		return shr;
	}
	
// 時間用関数
	void time_draw(GameLib app,int x,int y,int mode,int hour,int minute,int second) {
		// Mode 0 draws the 212 by 54 window at (x, y) and moves x 170 right so it marks the right
		// end of the digits; other modes draw only the digits, aligned to the given x.
		if(mode == 0)
		{
			window_draw(app,x,y,212,54,1,2,100);
			x += 170;
		}
		
		__setColor(app,0x00FFFFFF);
		
		// Hours sit at x-114, minutes at x-57 and seconds at x, glyphs 19 apart. hour -1 replaces
		// all three fields with dashes (three for hours, two each for the others) and minute and
		// second are then ignored.
		if(hour == -1)
		{
			for(int w = 0;w < 3;w++)
				drawString_sub(app,"－",x-114-w*19,y+14,8);
		}
		else
			draw_kazu_str_sub(app,hour,1,x-114,y+14,1,8,19);
		drawString_sub(app,"：",x-95,y+14,8);
		
		if(hour == -1)
		{
			for(int w = 0;w < 2;w++)
				drawString_sub(app,"－",x-57-w*19,y+14,8);
		}
		else
			draw_kazu_str_sub(app,minute,2,x-57,y+14,1,8,19);
		drawString_sub(app,"：",x-38,y+14,8);
		
		if(hour == -1)
		{
			for(int w = 0;w < 2;w++)
				drawString_sub(app,"－",x-w*19,y+14,8);
		}
		else
			draw_kazu_str_sub(app,second,2,x,y+14,1,8,19);
		
	}
	
	void time_gold_draw(GameLib app,int x,int y)
	{
		int t_sec, hour, minute, second;
		int yy = 0;
		int xx = 0;
		
		window_draw(app,x - 104,y - 12,227,74,1,2,100);
		
		__setColor(app,0x00FFFFFF);
		setShadowColor(app,0);
		
		if(!app.battle_flg)
		{
			// The lower row (y+28) shows kakin_hensu slot 0; in battle btl_shouhi_agp_num is added
			// to it.
			draw_kazu_str_sub(app,sint_get(app,app.kakin_hensu,0),1,x - 14 + 95,y + 28,1,8,19);
		}
		else
		{
			draw_kazu_str_sub(app,sint_get(app,app.kakin_hensu,0) + app.btl_shouhi_agp_num,1,x - 14 + 95,y + 28,1,8,19);
		}
		draw_ptn(app,276,x - 14 + 95 - 180 + 17,y - 4);
		draw_ptn(app,277,x - 14 + 95 - 180 + 17,y + 12);
		
		__setColor(app,0x00FFFFFF);
		// The upper row shows the scr_hensu[308] balance that hen_gold_add changes.
		draw_kazu_str_sub(app,sint_get(app,app.scr_hensu,308),1,x - 14 + 95,y,1,8,19);
		
		// Game time in milliseconds becomes whole seconds and is split: 3725 s gives 1 h, 2 min, 5
		// s.
		t_sec = (int)(now_get_game_time(app) / 1000);
		
		hour = (int)(t_sec / 3600);
		t_sec %= 3600;
		
		minute = (int)(t_sec/60);
		t_sec %= 60;
		
		second = (int)(t_sec);
		
		// Subtracting screen_ofx and screen_ofy keeps the clock fixed on screen when the view is
		// offset; its y is always 468 plus this offset, whatever y was passed.
		yy = 0 - screen_ofy;
		xx = 0 - screen_ofx;
		
		int tmp_x;
// 通常時に隅に押し付けるためにメニュー脱出時の動きを使う
		int move_cal;

		move_cal = 0;
		
		// A positive menu_act_time gives 10 minus its value, a negative one gives itself; the
		// result is squared, times 4 and capped at 200, then pushes the clock left. menu_act_time
		// 3 gives 7 and 196; 2 gives 8 and 256, capped to 200; -5 gives 100; 0 leaves the clock at
		// x 2.
		if(app.menu_act_time > 0)
		{
			move_cal = 10 - app.menu_act_time;
			if(move_cal < 0)
				move_cal = 0;
		}
		else if(app.menu_act_time < 0)
		{
			move_cal = app.menu_act_time;
			if(move_cal > 0)
				move_cal = 0;
		}

		move_cal = move_cal * move_cal * 4;
		
		if(move_cal > 200)
			move_cal = 200;
		
		tmp_x = 2- move_cal + xx;
		
		time_draw(app,tmp_x,460+yy+8,0,hour,minute,second);
	}
	
	// 不正装備をクリア
	void ijyou_soubi_chk(GameLib app)
	{
		// Each of the six slots in every equipment block is checked; a negative entry means empty
		// and is left alone. Valid numbers are 100 to 353 at 514, 354 to 423 at 522, and 424 to
		// 572 for the four blocks at 530, 466, 594 and 1219.
		for(int w = 0;w < 6;w++)
		{
			if(0 <= app.scr_hensu[514+w])
			{
				if(app.scr_hensu[514+w] < 100 || app.scr_hensu[514+w] >= 354)
				{
					// An out-of-range entry is put back from the copy made by chr_soubi_keep if
					// that copy is in range, otherwise it is emptied with -1.
					if(app.keep_wep_tbl[w] < 100 || app.keep_wep_tbl[w] >= 354)
						app.scr_hensu[514+w] = -1;
					else
						app.scr_hensu[514+w] = app.keep_wep_tbl[w];
				}
			}
			if(0 <= app.scr_hensu[522+w])
			{
				if(app.scr_hensu[522+w] < 354 || app.scr_hensu[522+w] >= 424)
				{
					if(app.keep_amr_tbl[w] < 354 || app.keep_amr_tbl[w] >= 424)
						app.scr_hensu[522+w] = -1;
					else
						app.scr_hensu[522+w] = app.keep_amr_tbl[w];
				}
			}
			if(0 <= app.scr_hensu[530+w])
			{
				if(app.scr_hensu[530+w] < 424 || app.scr_hensu[530+w] >= 573)
				{
					if(app.keep_ace_tbl[w] < 424 || app.keep_ace_tbl[w] >= 573)
						app.scr_hensu[530+w] = -1;
					else
						app.scr_hensu[530+w] = app.keep_ace_tbl[w];
				}
			}
			
			if(0 <= app.scr_hensu[466+w])
			{
				if(app.scr_hensu[466+w] < 424 || app.scr_hensu[466+w] >= 573)
				{
					if(app.keep_ace2_tbl[w] < 424 || app.keep_ace2_tbl[w] >= 573)
						app.scr_hensu[466+w] = -1;
					else
						app.scr_hensu[466+w] = app.keep_ace2_tbl[w];
				}
			}
			if(0 <= app.scr_hensu[594+w])
			{
				if(app.scr_hensu[594+w] < 424 || app.scr_hensu[594+w] >= 573)
				{
					if(app.keep_ace3_tbl[w] < 424 || app.keep_ace3_tbl[w] >= 573)
						app.scr_hensu[594+w] = -1;
					else
						app.scr_hensu[594+w] = app.keep_ace3_tbl[w];
				}
			}
			if(0 <= app.scr_hensu[1219+w])
			{
				if(app.scr_hensu[1219+w] < 424 || app.scr_hensu[1219+w] >= 573)
				{
					if(app.keep_ace4_tbl[w] < 424 || app.keep_ace4_tbl[w] >= 573)
						app.scr_hensu[1219+w] = -1;
					else
						app.scr_hensu[1219+w] = app.keep_ace4_tbl[w];
				}
			}
		}
	}
	
	void chr_soubi_keep(GameLib app)
	{
		// Snapshot of all six equipment blocks that ijyou_soubi_chk restores from; entries are
		// copied as they are, out-of-range ones included.
		for(int w = 0;w < 6;w++)
		{
			app.keep_wep_tbl[w] = app.scr_hensu[514+w];
			app.keep_amr_tbl[w] = app.scr_hensu[522+w];
			app.keep_ace_tbl[w] = app.scr_hensu[530+w];
			
			app.keep_ace2_tbl[w] = app.scr_hensu[466+w];
			app.keep_ace3_tbl[w] = app.scr_hensu[594+w];
			app.keep_ace4_tbl[w] = app.scr_hensu[1219+w];
		}
	}
	
	int chr_para_get(GameLib app,int chr,int mode)
	{
		// Per-character arrays are eight entries apart, so chr is expected in 0 to 7. A mode not
		// listed returns 0.
		int retu = 0;
		/*
			mode:
			0 = str
			1 = def
			2 = 装備補正のstr
			3 = 装備補正のdef
			4 = agi
			5 = int
			6 = 限界ＨＰ
			7 = 限界ＭＰ
			8 = 現状ＨＰ
			9 = 現状ＭＰ
		*/
		if(mode == 6)
		{
			retu = sint_get2(app,app.scr_hensu,394+chr,1115+chr);
		}
		else if(mode == 8)
		{
			retu = sint_get2(app,app.scr_hensu,402+chr,1123+chr)
					+ sint_get2(app,app.scr_hensu,546+chr,1131+chr)
					+ sint_get2(app,app.scr_hensu,722+chr,1139+chr);
		}
		else if(mode == 7)
		{
			retu = app.scr_hensu[410+chr];
		}
		else if(mode == 9)
		{
			retu = app.scr_hensu[418+chr]
				+ app.scr_hensu[554+chr] + app.scr_hensu[730+chr];
		}
		else if(mode == 0 || mode == 2)
		{
			retu = app.scr_hensu[474+chr]
				+ app.scr_hensu[562+chr] + app.scr_hensu[936+chr];
			// Mode 0 adds the weapon's strength, indexed by item number minus 100 (the weapon
			// range checked in ijyou_soubi_chk); mode 2 leaves it out. An empty slot (-1) fails
			// the 100 test.
			if(mode == 0 && 100 <= app.scr_hensu[514+chr])
				retu += wep_str_tbl[app.scr_hensu[514+chr]-100];
		}
		else if(mode == 1 || mode == 3)
		{
			retu = app.scr_hensu[490+chr] 
				+ app.scr_hensu[570+chr] + app.scr_hensu[944+chr];

			// Mode 1 adds armour defence indexed by item number minus 354 in the same way.
			if(mode == 1 && 354 <= app.scr_hensu[522+chr])
				retu += amr_def_tbl[app.scr_hensu[522+chr]-354];
		}
		else if(mode == 4)
		{
			retu = app.scr_hensu[498+chr]
				+ app.scr_hensu[586+chr]
				+ app.scr_hensu[960+chr];
		}
		else if(mode == 5)
		{
			retu = app.scr_hensu[506+chr]
				+ app.scr_hensu[578+chr]
				+ app.scr_hensu[952+chr];
		}

		// Modes 6 and 8 are capped at 9999 and every other mode at 999; there is no lower bound.
		if(mode == 2 || mode == 3 || mode == 4 || mode == 5)
		{
			if(retu > 999)
				retu = 999;
		}
		else if(mode == 6 || mode == 8)
		{
			if(retu > 9999)
				retu = 9999;
		}
		else
		{
			if(retu > 999)
				retu = 999;
		}
		return retu;
	}
	
	int sys_stat_ico_draw(GameLib app,int x,int y,int stat)
	{
		return sys_stat_ico_draw_sub(app,x,y,stat,0,100);
	}
	
	// ＭＡＰアイテムＭＡＸテーブルＳＥＴ
	void map_item_max_add(GameLib app,int tbox_pla_no,int tbox_idx) {
		
		// Rows of map_item_max_keep_tbl hold a place number and a count. The first row that is
		// free (place 0) or already has the place gets its count raised; with -1 the first row is
		// used whatever it holds and the place becomes scr_hensu[260]. If all four rows hold other
		// places nothing is recorded.
		for(int w = 0;w < 4;w++){
			if(app.map_item_max_keep_tbl[w][0] == 0 ||
				app.map_item_max_keep_tbl[w][0] == tbox_pla_no ||
				tbox_pla_no == -1){
				if(tbox_pla_no == -1)
					tbox_pla_no = app.scr_hensu[260];
				// tbox_map_idx_tbl remembers which place box tbox_idx belongs to; place numbers
				// are stored as sbyte.
				app.tbox_map_idx_tbl[tbox_idx] = (sbyte)tbox_pla_no;
				app.map_item_max_keep_tbl[w][0] = (sbyte)tbox_pla_no;
				app.map_item_max_keep_tbl[w][1]++;
				break;
			}
		}
	}
	
	// ＭＡＰアイテムＭＡＸテーブルＧＥＴ
	int map_item_max_get(GameLib app,int sav_pla_no) 
	{
		int max = 0;
		
		// Returns the count of the first row holding the place, or 0 when none does.
		for(int w = 0;w < 4;w++)
		{
			if(app.map_item_max_keep_tbl[w][0] == sav_pla_no)
			{
				max = app.map_item_max_keep_tbl[w][1];
				break;
			}
		}
		
		return max;
	}
	
	// Adds add to the play record counter at scr_hensu[idx] (the records screen lists them) and
	// lets trophy_data_chk look at it. Counters read through sint_get take two words and stop at
	// 99999999, the rest one word; 1012, the best combo, keeps the larger value instead of adding.
	void Update_Counter(GameLib app,int idx,long add)
	{
		int[] two_word_tbl = {1005, 1007, 1010, 1073, 1075, 1085, 1097, 1099, 1101, 1103};
		long w;
		
		if(System.Array.IndexOf(two_word_tbl, idx) >= 0)
		{
			w = sint_get(app,app.scr_hensu,idx) + add;
			if(w > 99999999)
				w = 99999999;
			sint_set(app,app.scr_hensu,idx,(int)w);
		}
		else
		{
			w = app.scr_hensu[idx];
			if(idx == 1012)
			{
				if(add > w)
					w = add;
			}
			else
			{
				w += add;
			}
			if(w > short.MaxValue)
				w = short.MaxValue;
			app.scr_hensu[idx] = (short)w;
		}
		trophy_data_chk(app, idx);
	}
	
	void hen_gold_add(GameLib app,int gold)
	{
		int w;
		
		// The new balance is capped at 99999999.
		w = (sint_get(app,app.scr_hensu,308));
		w += gold;
		
		if(w >= 99999999)
			w = 99999999;
		
		// 金の総消費額加算
		if(gold < 0)
		{
			// Spending more than the balance clamps it to 0 and counts only what was there:
			// balance 300 and gold -500 give 0, and 300 is added to the total at scr_hensu[1005].
			if(w <= 0)
			{
				w = 0;
				gold = sint_get(app,app.scr_hensu,308) * -1;
			}

			// The total is capped at 99999999 before trophy_data_chk reads it.
			sint_add(app,app.scr_hensu,1005,gold * -1);
			if(sint_get(app,app.scr_hensu,1005) > 99999999)
				sint_set(app,app.scr_hensu,1005,99999999);
			trophy_data_chk(app, 1005);
		}

		sint_set(app,app.scr_hensu,308,w);
	}
	
	void mon_zukan_set(GameLib app,int mon_num,int flg)
	{
	}
	
	/// <summary>
	/// Qセーブでセーブされるワークエリアのコピー
	/// </summary>
	void q_save(GameLib app,int x,int y,int muki)
	{
		// Copies 2000 flags and 6000 variables into the quick-save buffers; position and facing
		// are then written only into the copy at 294, 295 and 1110, leaving scr_hensu unchanged.
		int w = 0;
		
		for(w = 0;w < 2000;w++)
			app.mem_flg_q[w] = app.scr_flg[w];
		for(w = 0;w < 6000;w++)
			app.mem_hensu_q[w] = app.scr_hensu[w];
		
		app.mem_hensu_q[294] = (short)x;
		app.mem_hensu_q[295] = (short)y;
		app.mem_hensu_q[1110] = (short)muki;
	}
	
	/// <summary>
	/// 並び状態を調べる
	/// </summary>
	void narabi_chk(GameLib app)
	{
		// The party is read from scr_hensu[269] to [273] up to the first negative entry; for each
		// member the value at 538 plus the member number is lowered to 2 when above it.
		int a;
		for(a = 0;a < 5;a++)
		{
			if(app.scr_hensu[269+a] < 0)
				break;
		}
		for(int w = 0;w < a;w++)
		{
			if(app.scr_hensu[538+app.scr_hensu[269+w]] >= 2)
				app.scr_hensu[538+app.scr_hensu[269+w]] = 2;
		}
	}
	
	/// <summary>
	/// 初期化
	/// </summary>
	/// <param name="app"></param>
	/// <param name="datIdx"></param>
	/// <param name="scr_size"></param>
	void scr_init(GameLib app,int datIdx,int scr_size)
	{
		// scr_msg_clr runs first and still sees the old scr_hensu[7], because that is reset to 0
		// only further down, so it must already be 0 or 1.
		int i,j,w;
		int c1;
		
		// 初期化
		scr_msg_clr(app);
		
		app.uin_cnt_copy = 0;
		app.uin_sindo = app.sel_idx = app.uin_cnt = app.uin_cnt_max = 0;
		
		app.scr_idx = -1;
		app.scr_msg_idx_mem = -1;
		app.scr_msg_idx = -1;
		app.scr_msg_wait_cnt = 0;
		app.scr_msg_wait = app.old_scr_msg_wait = 0;	// スクリプト側から設定された値
		app.scr_msg_spd = 0;	// 文字表示メッセージ送り時間
		app.mes_fuki_bit = 0;
		app.mes_fuki_cnt = 0;
		
		app.mes_flg_bit = app.mes_hen_bit = app.mes_befe_cnt = app.item_set_cnt = app.item_clr_cnt = app.top_msg_set_cnt = app.tefe_set_cnt = 0;
		app.mes_flg_cnt = app.mes_hen_cnt = app.mes_befe_bit = app.item_set_flg = app.item_clr_flg = app.top_msg_set_flg = app.tefe_set_flg = 0;
		
		app.mes_flg_hen_rnd_bit = app.mes_flg_hen_rnd_cnt = 0;
		
		app.mes_medal_flg = app.mes_vib_flg = app.mes_gold_flg = 0;
		app.scr_snd_req_flg = app.scr_bgm_req_flg = app.scr_voice_req_flg = app.scr_voice_req_flg_bk = 0;
		app.mes_clear_save_flg = 0;
		app.mes_kakin_point_flg = 0;
		
		for(i = 0;i < 200;i++)
		{
			app.tefe_lock_tbl[i] = -1;
		}
		app.tefe_lock_cnt = 0;
		
		for(i = 0;i < 30;i++)
		{
			app.top_msg_tbl[i][0] = 9999;
			app.top_msg[i] = "";
		}
		app.top_msg_tbl_cnt = 0;
		app.top_msg_flg = 0;
		app.top_msg_id = 0;
		
		app.mes_worp_flg = 0;
		app.msg_null_flg = 1;
		app.mini_map_wait = 0;
		
		txt_spd_chg(app);
		

		int scr_size2 = scr_size;
		
		// スクリプト スキャン for label
		for(w = 0;w < 200;w++)
			app.scr_label[w] = 0;

		for(w = 0;w < 4;w++)
		{
			app.now_scr_msg[w] = "";
			app.save_now_scr_msg[w] = "";
			app.scr_keep_msg_line[w] = 0;
		}
		app.scr_keep_msg_idx2 = 0;

		i = 0;
		j = 0;
		// Label definitions are the bytes 255, 252, n: the position after these three bytes is
		// stored under label n, and the first label found also becomes the start position scr_idx
		// and scr_idxw. The loop stops at scr_size-3 so i+2 stays in range, and i += 2 with i++
		// jumps past the marker.
		while(i < scr_size2-3)
		{
			if((app.scr_data[i] & 255) == 255 && (app.scr_data[i+1] & 255) == 252){
				
				// The second byte is exactly 252, so its low two bits are 0 and c1 is just the
				// third byte.
				c1 = (app.scr_data[i+1] & 3) * SYS_KEY_BUTTON_ON + (app.scr_data[i+2] & 255);
				app.scr_label[c1] = i + 3;
				
				if(app.scr_idx == -1)
				{
					app.scr_idxw = app.scr_idx = i+3;
				}
				i += 2;
			}
			i++;
		}
		
		// スクリプトフラグ初期化
		app.chrMakChk = false;
		app.mov_next_chk = false;
		app.mov_next_flg = false;
		app.bup_not_clr = false;
		app.ret_cnt = 0;

		app.scr_flg[36] = app.scr_flg[0] = app.scr_flg[13] = app.scr_flg[16] = 
		app.scr_flg[17] = 0;
		for(w = 6;w <= 9;w++)
		app.scr_flg[w] = 0;
		
		
		app.scr_hensu[0] = app.scr_hensu[6] = app.scr_hensu[7] = 0;
		app.scr_hensu[278] = 9999;
		
		app.makParCnt = 0;
		app.set_par_flg = 0;
		app.name_win_cod = 999;
		app.yad_plate_flg = 0;
		app.scr_msg_disp_up_flg = 0;
		app.scr_msg_win_put_flg = 0;
		// メッセージ演出関連初期化
		app.msg_jmp_flg = 0;
		app.msg_if_jyoken = -1;
		app.msg_jmp_x = app.msg_jmp_y = app.msg_jmp_muki = -1;
		app.ply_atr_now_eve_set_flg = true;
		app.scr_msg_fuki_cancel_flg = 0;
		app.scr_msg_fuki_pos_x = 0;
		app.scr_hensu[250] = 0;			// ＷＯＲＫ[地図１画面単位の横座標[０無効０）
		app.scr_unprotect_flg = 0;
		app.scr_work32 = 0;
		app.scr_hensu[318 ]=0;			// キーストップ[０  キー有効[１　キー無効]
		app.data_FlgHalfDrawAlphaWait = 0;
		app.rireki_disp_flg = 0;
		
		app.symbol_enc_kaihi_cnt = 0;
		
		app.scr_msg_shop_msg_flg = 0;
		
		initScrSub(app);
		
		delete_eve_field_map_tbl(app);
	}
	
	// メッセージ表示コード
	void set_scr_work(GameLib app,int idx,int num)
	{
		// Writes num as two little-endian bytes, the layout get_scr_code mode 1 reads; bytes from
		// 128 to 255 become negative sbyte and are masked back with 255 when read.
		app.scr_data[idx]   = (sbyte)((num     ) & 255);
		app.scr_data[idx+1] = (sbyte)((num >> 8) & 255);
	}
	
	/// <summary>
	/// 
	///	スクリプト用 2byte get
	/// </summary>
	/// <param name="app"></param>
	/// <param name="idx"></param>
	/// <param name="mode">
	///	0 : ラベルジャンプ
	///	1 : 通常get
	///	2 : ラベル番地get
	/// </param>
	int get_scr_code(GameLib app,int idx,int mode){
		
		// The bytes and any label index are also left in app.get_w, get_w2 and get_lidx.
		app.get_w  = app.scr_data[idx] & 255;
		app.get_w2 = app.scr_data[idx+1] & 255;
		
		if(mode == 0){
			// Mode 0 returns 255 for a label definition; otherwise it gives the first byte, or for
			// a reference the first byte at the label's position.
			if(app.get_w == 255 && app.get_w2 == 252){
				return 255;
			}
			// A first byte of 252 to 254 is a label reference whose index is its low two bits
			// times 256 plus the second byte: 252, 7 refers to label 7.
			if(app.get_w != 255 && app.get_w >= 252){
				app.get_lidx = ((app.get_w & 3) << 8) + app.get_w2;
				app.get_w = app.scr_data[app.scr_label[app.get_lidx]] & 255;
			}
		}else{
			
			// An inline value whose low byte is 252, 253 or 254 is therefore always read as a
			// reference; mode 1 then reads the 16-bit value stored at the label.
			if(app.get_w != 255 && app.get_w >= 252){
				app.get_lidx = ((app.get_w & 3) << 8) + app.get_w2;
				if(mode == 2){
					return app.scr_label[app.get_lidx];
				}
				app.get_w = app.scr_data[app.scr_label[app.get_lidx]] & 255;
				app.get_w += (app.scr_data[app.scr_label[app.get_lidx]+1] & 255) << 8;
				app.get_w &= 0xffff;
			}else{
				// Mode 2 gives the label position for a reference and -1 otherwise.
				if(mode == 2){
					return -1;
				}
				// Inline values are little-endian: bytes 0x34, 0x12 give 0x1234, which is 4660.
				app.get_w += app.get_w2  << 8;
				app.get_w &= 0xffff;
			}
		}
		return app.get_w;
	}
	
	// スクリプト用 1byte get
	int get_byte_code(GameLib app,int idx){
		int code = -1;
		
		// Masking turns the sbyte back into 0 to 255.
		code = app.scr_data[idx] & 255;
		
		return code;
	}
	
	void scr_msg_clr(GameLib app) 
	{
		int w;
		
		// Message position and msgFlg come from these two-entry tables indexed by scr_hensu[7],
		// which must be 0 or 1.
		int[] x_tbl = new int[]{64,76};
		int[] y_tbl = new int[]{186,191};
		short[] msg_flg_tbl = new short[]{1544,1072};
		
		app.bk_scr_msg_up_flg = 0;
		app.bk_scr_msg_user_x = -1;
		app.bk_scr_msg_user_y = -1;
		msg_skip_wait = 5;
		msg_show_flg = 0;

		app.scr_msg_draw_cnt_old = 0;
		app.scr_msg_draw_cnt = 0;
		app.scr_msg_record = 0;
		app.scr_msg_draw_chk = 0;
		app.scr_msg_draw_flg_cnt = 0;
		app.scr_msg_draw_flg_cnt_max = 0;
		
		for(w = 0;w < 4;w++)
		{
			app.now_scr_msg[w] = "";
			app.save_now_scr_msg[w] = "";
			app.scr_keep_msg_line[w] = 0;
			app.scr_msg_draw_flg[w] = 0;
		}

		for(w = 0;w < 3;w++)
		{
			app.bk_scr_msg[w] = "";
			app.bk_a_msg[w] = "";
			
			// Each non-null line and its a_msg text are copied into the bk_ backups with the
			// window position before being cleared; bk_ entries are emptied first, so null lines
			// leave empty backups. This must precede the a_msg clears below.
			if(app.scr_msg[w] != null)
			{
				app.bk_scr_msg[w] = app.scr_msg[w];
				app.bk_a_msg[w] = app.a_msg[w].ToString();
				app.bk_scr_msg_up_flg = app.scr_msg_up_flg;
				app.bk_scr_msg_user_x = app.scr_msg_user_x;
				app.bk_scr_msg_user_y = app.scr_msg_user_y;
			}
			app.scr_msg[w] = "";
			app.scr_msg_cnt[w] = 0;
		}
	
		fukidasi_ctrl(app,0xfe);

		app.scr_msg_put_cnt = 0;
		app.scr_msg_cnt_max = 0;
		app.rnd_line_sta = 10;
		app.rnd_line_end = 0;	// リターンするジャンプの行数・・・
		app.rnd_idx = -1;
		app.can_idx = -1;
		app.kaiwa_sel_flg = 0;
		app.sel_cnt = app.sel_idx = 
		app.uin_cnt = app.uin_cnt_max = 0;
		app.scr_msg_wait_cnt = 0;
		app.scr_msg_wait = 0;
		app.scr_msg_line = 0;
		app.scr_msg_x = x_tbl[app.scr_hensu[7]];
		app.scr_msg_y = y_tbl[app.scr_hensu[7]];
		app.uin_posi[0][2] = 0;		// y座標で判定する為に
		app.msgFlg = msg_flg_tbl[app.scr_hensu[7]];
		app.cur_center_flg = 0;
		app.cur_msg_len = 0;
		app.msg_null_flg = 1;
		app.scr_msg_up_flg = 0;
		
		app.a_msg[0].Length = 0;
		app.a_msg[1].Length = 0;
		app.a_msg[2].Length = 0;

		// Integer division gives 90 ms per frame.
		app.sync_time = 1000/ 11;	// 11ＦＰＳで実行
		// 宿屋フラグ初期化
		app.scr_yad_flg = 0;
		app.scr_tp_add_flg = 0;
		app.scr_font_size = -1;
		app.scr_msg_user_x = -1;

		app.scr_work32 = app.scr_msg_sel_wait = 0;
		
		// 宝箱/宝箱メモリ用パラメータセット
		for(w = 0;w < app.tbox_wep_param.Length;w++){
			// The whole tbox_wep_param array is cleared, whatever its length.
			app.tbox_wep_param[w] = 0;
		}
		app.bup_all_clr_flg = 0;
	}
}
