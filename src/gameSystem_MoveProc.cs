/*
 * Moves one game character a frame at a time and answers tile collision and leave-vessel questions
 * for the player. gctrl_gchr_think first decides whether the character is skipped this frame.
 * Otherwise it steps the character toward its object position and plays any hop, pulse or
 * quarter-turn spin. Once the character has arrived, it reads the next point of its route slot:
 * new target, facing, speed, wait, flags and one command. map_data_get and map_hit_get turn a tile
 * into a hit value, with extra rules for the player depending on scr_flg[37]. The oriru checks and
 * the kakoi list build on those lookups.
 */
using UnityEngine;

public partial class gameSystem : MonoBehaviour 
{
	/// <summary>
	/// Runs one frame for character num. It returns 1 when the character is skipped or only
	/// checked; otherwise it returns d, taken from ply_act_go, gctrl_gchr_move_add or the arrival
	/// handling.
	/// </summary>
	private int gctrl_gchr_think(GameLib app, int num, int flg)
	{
		sbyte	a;
		int		b,c,d,e,f,g,p,i,l,spd;
		short	m;
		int		muki_ngo_sw;

		p = 1;
		
		// muki_ngo_sw equal to 1 makes the character skip this frame. It is set for a char type 1
		// character with index 2 or above that is not the acting one and lies outside the scroll
		// area.
		muki_ngo_sw = 0;
		if(num >= 2 && app.gchr_move_type[num] != 9 && app.gchr_char_type[num] == 1)
		{
			if(app.ply_act_num != num)
			{
				if(scroll_area_chk(app,app.gchr_x[num],app.gchr_y[num]) == 0)
				{	//特殊移動はなし？
					muki_ngo_sw = 1;
				}
			}
		
		}
		
		if(app.gchr_move_type[num] != 9)
		{
			//思考ありの場合は通常考慮しない
			if((app.gchr_flg[num] & 0x10000) == 0)
			{
			//半透明設定は除外
				if(app.gchr_atr_type[num] != 1)
				{
					if(!chk_scr_area(app,num, app.gchr_x[num], app.gchr_y[num] , KEY_ALL_WORK_IDX, 0))
					{	//オブジェクトからNULLへの以降
						// Characters whose index parity matches the low bit of game_think_cnt skip
						// the frame, so an out-of-area object runs only on alternate frames. With
						// a counter of 6, index 4 skips and index 5 runs.
						if((app.game_think_cnt & 1) == (num & 1))
						{
							muki_ngo_sw = 1;		//移動無し
						}
						else
						{
							muki_ngo_sw = -1;	//移動もとのエリア表示OFF
						}
					}
				}
			}
		}
			
		// l is the route slot driving this character, and -1 when it has none; every later route
		// step reads the move_* arrays at l.
		l = move_chr_chk(app,num);
		
		// The character is skipped when the flag above is set, when it is not alive, or when it
		// has no route, no 0x2000 flag, is not type 5 and is out of the area. A pending out_cnt
		// then restarts its thinking from KEY_ALL_WORK_IDX.
		if(muki_ngo_sw == 1 || (gchr_chk_life(app,num) == false) ||
			(((app.gchr_flg[num] & 0x2000) == 0) &&
			 (l == -1 && app.gchr_move_type[num] != 5 && !chk_scr_area(app,num, app.gchr_x[num], app.gchr_y[num] , KEY_ALL_WORK_IDX, 0)		//アウトエリア
			)))
		{
			if(app.gchr_out_cnt[num] > 0)
			{
				app.gchr_flg[num] |= 0x10;	//最初からやり直し
				app.gchr_think_cnt[num] = KEY_ALL_WORK_IDX;
				app.gchr_out_cnt[num] = 0;
			}
			return 1;
		}
		
		// Type 5 characters keep their previous bef position; all others record where they stood
		// before this frame's step.
		if(app.gchr_move_type[num] != 5)
		{
			app.gchr_bef_x[num]  = app.gchr_x[num];
			app.gchr_bef_y[num]  = app.gchr_y[num];
		}
		d = 0;
		
		// f is the scale passed to gctrl_gchr_move, 1 by default and 2 for image numbers below 62
		// wider than 60.
		f = 1;
		if(app.gchr_image_num[num] < 62 && app.gchr_atr_size_x[num] > 60)
		{	//ディティラトリマテクスチャ
			f = 2;
		}
		
		// While a player action runs, most characters return 1 here and only the chosen ones reach
		// ply_act_go.
		if(app.ply_act_flg > 0)
		{	//==================================================================
			//＝＝＝＝＝＝＝＝＝＝＝＝＝＝＝＝ＳＴＡＲＴ＝＝＝＝＝＝＝＝＝＝＝＝＝＝
			
			if(app.ply_act_flg == 10 && num >= 2 && app.ply_act_num != num)
			{
				return 1;	//チェックのみ
			}
			
			// With KEY_DIR_SHARP in scr_hensu[3700], both the acting character and the player run,
			// except for indices 0 and 1 under action 11. Otherwise only the acting character
			// runs. The one exception is action 11 with move_masu_flg 2, where indices 0 and 1 run
			// and index 2 and above are cut off.
			if((app.ply_act_flg != 11 || num >= 2) && (app.scr_hensu[3700] & KEY_DIR_SHARP) != 0)
			{	//5月追加
				if(num != app.ply_act_num && num != app.plyIdx)
				{
					return 1;	//チェックのみ
				}
			}
			else
			{
				if(app.ply_act_flg != 11 || app.move_masu_flg != 2)
				{
					if(num != app.ply_act_num)
					{
						return 1;	//チェックのみ
					}
				}
				if(app.ply_act_flg == 11 && num >= 2)
				{
					return 1;	//チェックのみ
				}
			}
			
			d = ply_act_go(app,num);
		}else
		{	//==================================================================
			// During ply_efe_num 3 to 5 with a non-negative counter, every character but the
			// player is held still.
			if(app.ply_efe_num >= 3 && app.ply_efe_num <= 5 && app.ply_efe_cnt >= 0)
			{
				if(num != app.plyIdx)
				{
					return 1;
				}
			}else
			if(app.gchr_move_type[num] == 5)
			{	//マップチップ自由移動
				// Only while plyDth is 0 does a type 5 character with positive speed step in
				// move_muki once think_cnt has counted down to 0. The count is clamped so it never
				// goes negative. With speed 0, mov_flor_flg_chk runs instead.
				if(app.plyDth == 0)
				{
					g = app.gchr_spd[num];
					if(g > 0)
					{
						if(app.gchr_think_cnt[num] == 0)
						{
							gctrl_gchr_move(app,num,	app.gchr_move_muki[num],	(short)g ,3, app.gchr_spd[num], f);
						}else
						{
							app.gchr_think_cnt[num]--;
							if(app.gchr_think_cnt[num] < 0)
							{
								app.gchr_think_cnt[num] = 0;
							}
						}
					}else
					{
						mov_flor_flg_chk(app,num);
					}
				}
			}else
			if((num == app.plyIdx && (app.ply_fmov_x[num] != app.gchr_object_x[num]<<16 || app.ply_fmov_y[num] != app.gchr_object_y[num]<<16)) ||
				(num != app.plyIdx && 
				(app.gchr_x[num] != app.gchr_object_x[num] || app.gchr_y[num] != app.gchr_object_y[num])) || 
				(app.gchr_old_z[num] != 0 || app.gchr_add_pru_cnt[num] != 0 || app.gchr_rot_add[num] != 0))
			{
				// This branch is taken when the character is not yet at its target. The player is
				// compared in 16.16 fixed point (object_x 120 becomes 7864320), others in whole
				// units, and an active hop, pulse or spin also counts. p = 0 keeps the arrival
				// handling below from running.
				p = 0;
				if(num == app.plyIdx && app.sys_save[28] <= 1)
				{
					// When the player is within one step of ply_next_pos on an axis, that axis's
					// key bits are cleared: bits 6 and 7 for x, bits 0 and 3 for y. With speed 4
					// and 3 units left on x, x is no longer requested.
					if(app.ply_next_pos_key != 0)
					{
						b = app.ply_next_pos_x - app.gchr_x[num];
						c = app.ply_next_pos_y - app.gchr_y[num];
						
						if(b < 0) b *= -1;
						if(c < 0) c *= -1;
						
						if(b < app.gchr_spd[num])
						{
							app.ply_next_pos_key &= ~((long)( ( 1 << 6 ) | ( 1 << 7 ) ));
						}
						if(c < app.gchr_spd[num])
						{
							app.ply_next_pos_key &= ~((long)( 1 << 0 | 1 << 3 ));
						}
					}
				}

				// The step toward the target uses route slot l, and its result becomes the return
				// value.
				d = gctrl_gchr_move_add(app,num,1,l);

				app.gchr_stp_cnt[num] = 0;
				// A pending direct change (chg_key_flgw -1) runs only when scr_hensu 269 and 270
				// are each 0 or 1. It swaps the main character, saves unless continue_flg is 2,
				// clears all joystick state and plays sound 23. Both outcomes set chg_key_flgw to
				// 6, so the request is consumed once.
				if(num == app.plyIdx && app.chg_key_flgw == -1)
				{	//ダイレクトチェンジ
					if((app.chg_key_flg & (0x20C00000)) != 0 && 
						app.scr_hensu[ 269 ] >= 0 && app.scr_hensu[ 269 ] < 2 &&
						app.scr_hensu[ 270 ] >= 0 && app.scr_hensu[ 270 ] < 2)
					{
						app.chg_key_flgw = 6;
						app.chg_key_flg = 0;
						app.last_sepa_cnt = 6;

						if((app.scr_hensu[3700] & (4 | 8 | 64)) == 0 && app.scr_flg[1702] == 0)
						{
							ply_main_chg(app);
							if(app.continue_flg != 2)
							{
								sp_chr_save(app,app.scr_hensu[299],app.scr_hensu[300]);
							}else
							{
								app.last_sepa_cnt = 20;
							}
							app.joyAddTrg = app.joyTrg = app.joyAdd = app.joy = 0;
							snd_req_sub(app,23,1);
							d = 0;
						}
					}else
					{
						app.chg_key_flgw = 6;
						app.joyTrg = 0;
						app.joy = 0;
						d = 0;
					}
				}
				app.gchr_stp_cnt[num] = 0;
	
				// The pulse toggles add_pru between 3 and 0 each frame and spends one count on
				// each 0 frame. Started at count 2 with pru 3, it runs 3,0,3,0 and ends on the
				// fourth frame.
				if(app.gchr_add_pru_cnt[num] != 0)
				{	//飛び跳ねのみの場合はREQが有効
					if(app.gchr_add_pru[num] == 0)
					{
						app.gchr_add_pru_cnt[num]--;
						if(app.gchr_add_pru_cnt[num] == 0)
						{
							app.gchr_add_pru[num] = 0;
						}else
						{
							app.gchr_add_pru[num] = 3;
						}
					}else
					{
						app.gchr_add_pru[num] = 0;
					}
				}
				// The ones digit of rot_add is the frame delay between quarter turns; values below
				// 20 turn by -1, the rest by +1, wrapping through &3. rot_add 13 turns left once
				// every 4 frames until muki is back at rot_muki.
				if(app.gchr_rot_add[num] != 0)
				{
					e = app.gchr_rot_add[num] % 10;
					
					g = 1;
					if(app.gchr_rot_add[num] < 20)
					{
						g = -1;
					}

					if((app.gchr_rot_cnt[num] & 0xff) >= e)
					{
						app.gchr_muki[num] += (sbyte)g;
						app.gchr_muki[num] &= 3;

						if(app.gchr_muki[num] == app.gchr_rot_muki[num])
						{
							app.gchr_rot_add[num] = 0;
						}

						app.gchr_rot_cnt[num] = 0;
					}else
					{
						app.gchr_rot_cnt[num]++;
					}
				}
				// old_z counts the hops left and object_z is the vertical speed, losing 0x100 each
				// frame. From 576, z goes 320, 384, 192 and then lands on the fourth frame, when a
				// further hop restarts at make_z. bef_z 1 spins the character -1 per frame while
				// airborne; any other nonzero value spins it +1.
				if(app.gchr_old_z[num] != 0)
				{
					if(app.gchr_bef_z[num] != 0)
					{
						g = 1;
						if(app.gchr_bef_z[num] == 1)
						{
							g = -1;
						}
						app.gchr_muki[num] += (sbyte)g;
						app.gchr_muki[num] &= 3;
					}

					app.gchr_object_z[num] -= 0x100;
					app.gchr_z[num] += app.gchr_object_z[num];
					
					if(app.gchr_z[num] <= 0)
					{
						app.gchr_z[num] = 0;
						app.gchr_old_z[num]--;
						if(app.gchr_old_z[num] > 0)
						{
							app.gchr_object_z[num] = app.gchr_make_z[num];
						}
					}
				}else
				if(l != -1 && app.gchr_x[num] == app.gchr_object_x[num] && app.gchr_y[num] == app.gchr_object_y[num] && 
					app.gchr_old_z[num] == 0 && app.gchr_add_pru_cnt[num] == 0 && app.gchr_rot_add[num] == 0)
				{
					p = 1;
				}
			}else
			if(app.ply_act_num == num && ply_status_chk(app,0))
			{
				// The acting character is pinned on top of the player: y = player y - (height - 1)
				// + 8, so player y 300 with height 60 gives 249. Indices 0 and 1 also resync their
				// fixed-point position.
				if(app.ply_act_num == 1)
				{
					app.gchr_muki[num] = app.gchr_move_muki[num] = app.gchr_muki[app.plyIdx];
				}
				b = app.gchr_y[app.plyIdx] - (app.gchr_atr_size_y[app.ply_act_num] - 1) + 8;
				app.gchr_x[app.ply_act_num] = app.gchr_object_x[app.ply_act_num] = app.gchr_x[app.plyIdx];
				app.gchr_y[app.ply_act_num] = app.gchr_object_y[app.ply_act_num] = (short)b;
				if(app.ply_act_num < 2)
				{
					app.ply_fmov_x[app.ply_act_num] = app.gchr_x[app.ply_act_num] << 16;
					app.ply_fmov_y[app.ply_act_num] = app.gchr_y[app.ply_act_num] << 16;
				}
			}
		}		//ここで終了		

		// Arrival handling runs when p is set and flag 0x2 is clear.
		if(p != 0 && (app.gchr_flg[num] & 0x2) == 0)
		{//目的地に到着
			app.gchr_flg[num] &= ~0x200;
			// After a single step, the character gets a quick turn to the opposite facing, (muki +
			// 2) & 3, moving 60 / cel_move_cnt units; a cel_move_cnt of 4 gives 15. c stays -1 for
			// anyone but the player.
			if((app.gchr_flg[num] & 0x400) != 0)
			{	//一歩移動したところ
				c = -1;
				app.gchr_flg[num] |= 0xc0;
				{	//早い振り向き
					a = (sbyte)(app.gchr_muki[num] + 2 & 3);
					e = 60 / cel_move_cnt;
					gctrl_gchr_move(app,num,
						a,
						(short)e ,1, e, f);
				}

				// The player's talk_chk result picks action 11 when it falls within atrWlk[3], or
				// the srp state for 8 frames when it falls within atrWlk[5].
				if(num == app.plyIdx)
				{
					c = talk_chk(app,num,app.gchr_x[num],app.gchr_y[num],app.gchr_muki[num],3);
					if(app.atrWlk[3] > 0 && c >= 0 && c <= app.atrWlk[3])
					{
						ply_act_init(app,num,11);
					}else
					if(app.atrWlk[5] > 0 && c >= 0 && c <= app.atrWlk[5])
					{
						app.ply_srp_flg = 1;
						app.ply_srp_cnt = 8;
					}
					d = 1;
				}
				// A non-player with 0x100000 keeps its step flags until stp_cnt is positive.
				// Otherwise they are cleared, move_muki follows muki unless srp is active, and
				// dam_cnt is capped at 6.
				if(c < 0 && (app.gchr_flg[num] & 0x100000) != 0)
				{
					if(app.gchr_stp_cnt[num] > 0)
					{
						app.gchr_flg[num] &= ~0x1004C0;
					}
				}else
				{
					app.gchr_flg[num] &= ~0x1004C0;
					{
						if(app.ply_srp_flg == 0)
						{
							app.gchr_move_muki[num] = app.gchr_muki[num];
						}
					}
					if(app.gchr_dam_cnt[num] > 6)
					{
						app.gchr_dam_cnt[num] = 6;
					}
				}
			}else
			{
				// While out_cnt is nonzero, the character turns a quarter clockwise whenever
				// out_cnt is a multiple of 4.
				if(app.gchr_out_cnt[num] != 0)
				{
					if((app.gchr_out_cnt[num] & 3) == 0)
					{
						app.gchr_muki[num] = app.gchr_move_muki[num] = (sbyte)(app.gchr_muki[num]+1 & 3);
					}
				}
			}
			// A route point is read only after the wait time has counted down to 0. During the
			// wait, player 0 holding select with scr_flg[59] set raises shared_data.frate_high to
			// 200.
			if(l != -1)
			{
				if(app.move_wait_time[l] > 0)
				{
					app.move_wait_time[l]--;
					if((app.joy & _KEY_DIR_SELECT) != 0 && app.scr_flg[59] != 0 && num == 0)
					{
						shared_data.frate_high = 200;
					}
				}else
				if(app.move_pos_idx[l] < app.move_pos_cnt[l])
				{
					spd = 0;
					
					i = 0;

					// The next route point becomes the target. A jmp value of 2 places the
					// character there at once. Any other nonzero jmp places a non-player there and
					// refreshes its view; for the player it instead queues a local map jump
					// through the worp fields and scr_hensu[6]. i = 1 records that a jump
					// happened.
					app.gchr_object_x[num] = app.move_pos_x[l][app.move_pos_idx[l]];
					app.gchr_object_y[num] = app.move_pos_y[l][app.move_pos_idx[l]];
					
					if(app.move_jmp[l][app.move_pos_idx[l]] == 2)
					{	//キャラ押し出し  jmp 2
						app.gchr_x[num] = app.move_pos_x[l][app.move_pos_idx[l]];
						app.gchr_y[num] = app.move_pos_y[l][app.move_pos_idx[l]];
						if(num < 2)
						{
							app.ply_fmov_x[num] = app.gchr_x[num] << 16;
							app.ply_fmov_y[num] = app.gchr_y[num] << 16;
						}
					}else
					if(app.move_jmp[l][app.move_pos_idx[l]] != 0)
					{	//キャラ移動処理。この処理は通常ありえない(当たり判定での影響を考えていない
						if(app.plyIdx == num)
						{
							app.player_walk_end_flg_bk = app.player_walk_end_flg;
							app.worpPosX = app.move_pos_x[l][app.move_pos_idx[l]];
							app.worpPosY = app.move_pos_y[l][app.move_pos_idx[l]];
							app.worpMuki = app.gchr_muki[num];
							app.worpMap = app.mapNum;
							app.local_map_jmp = 2;
							app.scr_hensu[6] = 6;
							if(app.scr_hensu[261] == 0)
							{
								app.q_save_flg = true;
							}
						}else
						{
							app.gchr_x[num] = app.move_pos_x[l][app.move_pos_idx[l]];
							app.gchr_y[num] = app.move_pos_y[l][app.move_pos_idx[l]];
							if(num < 2)
							{
								app.ply_fmov_x[num] = app.gchr_x[num] << 16;
								app.ply_fmov_y[num] = app.gchr_y[num] << 16;
							}
							
							c = v2_chr_view_chk(app,num);
							if(c != -1)
							{
								gctrl_char_view_change(app,num);
							}
						}
						i = 1;
					}
					app.gchr_spd[num] = app.move_spd[l][app.move_pos_idx[l]];

					// Route facing is applied only when flag bit 7 is clear or flg2 bit 3 is set.
					// Facing 127 means face the target, with the angle rounded to the nearest
					// quarter: 100 degrees gives (145 / 90) & 3 = 1, and 330 gives 4 & 3 = 0.
					if((app.gchr_flg[num] & (1 << 7)) == (0) || (app.gchr_flg2[num] & (1 << 3)) != (0))
					{
						if(app.move_muki[l][app.move_pos_idx[l]] == 127)
						{
							if(app.gchr_x[num] != app.move_pos_x[l][app.move_pos_idx[l]] ||
								app.gchr_y[num] != app.move_pos_y[l][app.move_pos_idx[l]])
							{
								m = sub_deg_get(app,app.gchr_x[num],app.gchr_y[num],
									app.gchr_object_x[num],app.gchr_object_y[num]);
								app.gchr_muki[num] = (sbyte)((m + 45) / 90 & 3);
								app.gchr_move_muki[num] = app.gchr_muki[num];
								if(num == app.plyIdx)
								{
									app.worpMuki = app.gchr_move_muki[num];
								}
								app.gchr_talk_flg[num] = -1;
								if(num < 2)
								{
									app.ply_fmov_muki[num] = app.gchr_move_muki[num];
								}
								spd = 1;
							}
						}else
						{
							app.gchr_muki[num] = app.gchr_move_muki[num] = app.move_muki[l][app.move_pos_idx[l]];
							if(num == app.plyIdx)
							{
								app.worpMuki = app.gchr_move_muki[num];
								if(app.gchr_talk_id != -1)
								{	//会話可能判定
									app.gchr_talk_flg[app.gchr_talk_id] = -1;
									app.gchr_talk_id = -1;
								}
							}
							if(num < 2)
							{
								app.ply_fmov_muki[num] = app.gchr_move_muki[num];
							}
							spd = 1;
						}
					}
					
					// The sub character's position and facing after a jump are copied into the
					// worpSub fields.
					if(i != 0 && num == app.ply_sub_num)
					{
						app.worpMukiSub = app.gchr_move_muki[num];
						app.worpPosXSub = app.gchr_x[num];
						app.worpPosYSub = app.gchr_y[num];
					}
					
					c = ply_npc_get(app);
					if(c > 0 && c == num)
					{
						app.ply_npc_muki = app.gchr_muki[num];
					}
					
					
					// The wait loaded here is counted down before the next point is read.
					app.move_wait_time[l] = app.move_wait[l][app.move_pos_idx[l]];//少し止まる

					if(app.move_flg_set[l][app.move_pos_idx[l]] != 0)
					{
						app.gchr_flg[num] |= app.move_flg_set[l][app.move_pos_idx[l]];
						if((app.move_flg_set[l][app.move_pos_idx[l]] & 0x20) != 0)
						{
							spd = 1;
						}
					}
					if(app.move_flg_clr[l][app.move_pos_idx[l]] != 0)
					{
						app.gchr_flg[num] &= ~app.move_flg_clr[l][app.move_pos_idx[l]];
						spd = 1;
					}
					
					// A hop count starts hops at speed 9 << 6 = 576, with pyon_rot reused as the
					// spin direction while airborne. Without hops, pyon_rot alone starts a spin;
					// values below 10 are scaled by 10, so 2 becomes 20, a right turn every frame.
					if(app.move_pyon_cnt[l][app.move_pos_idx[l]] != 0)
					{
						app.gchr_old_z[num] = app.move_pyon_cnt[l][app.move_pos_idx[l]];
						app.gchr_object_z[num] = app.gchr_make_z[num] = 9 << 6;
						app.gchr_bef_z[num] = app.move_pyon_rot[l][app.move_pos_idx[l]];
						spd = 1;
					}else
					if(app.move_pyon_rot[l][app.move_pos_idx[l]] != 0)
					{
						g = app.move_pyon_rot[l][app.move_pos_idx[l]] & 0xff;
						if(g < 10)
						{
							g *= 10;
						}
						app.gchr_rot_add[num] = (sbyte)g;
						app.gchr_rot_cnt[num] = 0;
						app.gchr_rot_muki[num] = app.gchr_muki[num];
						spd = 1;
					}
					
					if(app.move_pru_cnt[l][app.move_pos_idx[l]] != 0)
					{
						app.gchr_add_pru_cnt[num] = app.move_pru_cnt[l][app.move_pos_idx[l]];
						app.gchr_add_pru[num] = 3;
						spd = 1;
					}

					// Only the first command slot of each route point runs. Its letter selects an
					// effect with five parameters, a sound, a flag, a script variable or a
					// vibration time.
					for(i = 0;i < 1;i++)
					{
						switch((char)app.move_cmd_para[l][app.move_pos_idx[l]][i][0])
						{
							case 'E':	//EFE
								efe_set(app,app.move_cmd_para[l][app.move_pos_idx[l]][i][1],app.move_cmd_para[l][app.move_pos_idx[l]][i][2],
									app.move_cmd_para[l][app.move_pos_idx[l]][i][3],app.move_cmd_para[l][app.move_pos_idx[l]][i][4],app.move_cmd_para[l][app.move_pos_idx[l]][i][5]);
								break;
							case 'M':	//SND
								scr_snd_req(app,app.move_cmd_para[l][app.move_pos_idx[l]][i][1],app.move_cmd_para[l][app.move_pos_idx[l]][i][2]);
								break;
							case 'D':	//DFG　D0　D1
	  						case 'F':	//SFG　ON / OFF
							case 'U':
								scr_flg_set(app,app.move_cmd_para[l][app.move_pos_idx[l]][i][1],app.move_cmd_para[l][app.move_pos_idx[l]][i][2]);
								break;
							case 'H':	//scr_hensu[ 3600 ]
								scr_hensu_set(app,app.move_cmd_para[l][app.move_pos_idx[l]][i][1],app.move_cmd_para[l][app.move_pos_idx[l]][i][2]);
								break;
							case 'V':
								vib_time_set(app,app.move_cmd_para[l][app.move_pos_idx[l]][i][1]);
								break;
						}
					}

					// The index advances only after every field of this point has been applied.
					app.move_pos_idx[l]++;
					
					// A non-looping route is released as soon as its last point is read, provided
					// there is no wait, the character already stands on the target, and no hop,
					// pulse or spin is active.
					if(app.move_lop_flg[l] == 0 && app.move_wait_time[l] == 0 && app.move_pos_idx[l] >= app.move_pos_cnt[l] &&
						app.gchr_object_x[num] == app.gchr_x[num] && app.gchr_object_y[num] == app.gchr_y[num] &&
						app.gchr_old_z[num] == 0 && app.gchr_add_pru_cnt[num] == 0 && app.gchr_rot_add[num] == 0)
					{
						move_chr_kill(app,num);
					}
				}else
				{
					// Past the last point, a looping route starts again from index 0; otherwise
					// the slot is released.
					if(app.move_lop_flg[l] != 0)
					{
						app.move_pos_idx[l] = 0;
					}else
					{
						move_chr_kill(app,num);
					}
				}
			}else
			{
				// Without a route, type 17 and type 19 characters get their own think step, but
				// only after tnk_act_chk passes and the facing-change delay has run out.
				if(tnk_act_chk(app,num) && muki_chg_chk(app,num))
				{
					if(app.gchr_move_type[num] == 17)
					{
						switch_on_chr_chk(app,num);
					}else
					if(app.gchr_move_type[num] == 19)
					{	//宝箱
						tbox_tmp_think(app,num);
					}else
					{
						i = 0;
						if(app.gchr_move_type[num] > 1 && (app.gchr_flg[num] & 0x200) == 0 && app.worpWalkOld == 0)
						{
							f = g = 0;
							if(app.gchr_move_type[num] >= 10 && app.gchr_move_type[num] <= 12)
							{	//判定補正値が固定値の場合
								f = (short)((app.gchr_spd[num]));
								g = (short)((app.gchr_spd[num]));
							}else
							if(app.gchr_move_type[num] <= 13)
							{
								f = 12;
							}
						}
					}
				}
			}
		}
		return(d);
	}

	/// <summary>
	/// Spends one frame of the gchr_muki_chg delay: a delay of 2 returns false, false and then
	/// true.
	/// </summary>
	private bool muki_chg_chk(GameLib app,int num)
	{
		if(app.gchr_muki_chg[num] != 0)
		{
			app.gchr_muki_chg[num]--;
			return(false);
		}
		return(true);
	}
	
	/// <summary>
	/// Returns one below atrWlk[1], clamped at 0: 5 gives 4 and 0 gives 0. map_hit_get and
	/// map_toti_hanten substitute this value for a tile's own hit.
	/// </summary>
	private int move_ok_hit_get(GameLib app)
	{
		int	hit;
		
		hit = app.atrWlk[1]-1;
		if(hit < 0)
		{
			hit = 0;
		}
		return(hit);
	}
	
	/// <summary>
	/// True for hit in [atrWlkStiStart, atrWlk[23]). Otherwise it retries with map_hit_base, the
	/// raw tile value left by the latest map_data_get, so that lookup must come first.
	/// </summary>
	public bool toti_kaidan_chk(GameLib app, int hit)
	{
		var bRet = false;
		if(hit >= app.atrWlkStiStart && hit< app.atrWlk[23])
		{	//地面以外の場所で
			bRet = true;
		}else
		{	//上から落下時のチェック
			if(hit != app.map_hit_base)
			{
				hit = app.map_hit_base;
				if(hit >= app.atrWlkStiStart && hit< app.atrWlk[23])
				{	//地面以外の場所で
					bRet = true;
				}
			}
		}
		return(bRet);
	}

	/// <summary>
	/// Returns atrWlk[1] off the map without touching map_hit_base or map_hit_umi. On the map it
	/// keeps the low 12 bits of the tile and records the raw value in map_hit_base.
	/// </summary>
	public int map_data_get(GameLib app,int mx,int my)
	{
		int	a;
		
		if(mx < 0 || my < 0 || mx >= app.map_size_x || my >= app.map_size_y)
		{
			a = app.atrWlk[1];
			return(a);
		}
		
		a = app.map_data[mx][my] & 0xfff;
		
		app.map_hit_base = a;
		app.map_hit_umi = 0;
		
		// map_hit_umi is set for values above atrWlk[1] up to atrWlk[3], and only when
		// atrWlkCnt[3] is positive; map_hit_get reads it right after this call.
		if(app.atrWlkCnt[3] > 0 && a > app.atrWlk[1] && a <= app.atrWlk[3])
		{	//壁メインの判定--------------たんさん胴体用取得
			app.map_hit_umi = 1;
		}
		
		// Below atrWlk[1], or with umi set, the lower-layer hit replaces the tile value unless the
		// low byte of map_ex_data is 0xff.
		if(a < app.atrWlk[1] || app.map_hit_umi != 0)
		{	//下層エリアにデータが存在する		/壁は特殊判定
			if((app.map_ex_data[mx][my] & 0xff) != 0xff)
			{	//壁以外の判定
				a = app.map_ex_data_hit[mx][my] & 0xfff;
			}
		}
		return(a);
	}

	/// <summary>
	/// Non-players get the raw map value. For the player, a kotei floor becomes the passable value.
	/// When mode is nonzero or scr_flg[37] is 0, the kakoi_wlk_chk result decides: -1 keeps the
	/// value, 0 gives atrWlk[1], anything else gives the passable value. The vessel rules are
	/// skipped while ship_chk_cancel is set.
	/// </summary>
	public int map_hit_get(GameLib app,int num,int mx,int my,int mode = 0)
	{
		var	a = map_data_get(app,mx,my);//壁判定ありのチップを無視

		if(num == app.plyIdx)
		{
			if(kotei_flo_chk(app,mx,my) != 0)
			{
				a = move_ok_hit_get(app);
			}
			
			if(mode != 0 || app.scr_flg[37] == 0)
			{	//特殊判定では特別処理解除
				var v = kakoi_wlk_chk(app,mx,my);
				if(v != -1)
				{
					if(v != 0)
					{
						a = move_ok_hit_get(app);
					}else
					{
						a = app.atrWlk[1];
					}
				}
			}else if(app.ship_chk_cancel == 0)
			{	//船判定
				// scr_flg[37] 2 makes every tile passable; 5 does so only for atrWlk[21] to [3]
				// and atrWlk[16] to [19].
				if(app.scr_flg[37] == 2)
				{	//船チェック
					a = move_ok_hit_get(app);
				}else if(app.scr_flg[37] == 5)
				{	//船チェック　移動船取得
					if((a >= app.atrWlk[21] && a <= app.atrWlk[3]) || (a >= app.atrWlk[16] && a <= app.atrWlk[19]))
					{
						a = move_ok_hit_get(app);
					}
				}else
				{
					// For other vessel states, atrWlk[21] to [3] becomes passable, an umi tile
					// above [3] up to [19] is mirrored, and other values become atrWlk[1]. Exactly
					// atrWlk[1] is kept as it is.
					if(a >= app.atrWlk[21] && a <= app.atrWlk[3])
					{
						a = move_ok_hit_get(app);
					}else
					if(app.map_hit_umi != 0 && a > app.atrWlk[3] && a <= app.atrWlk[19])
					{
						a = map_toti_hanten(app,a);
					}else
					if(a < app.atrWlk[1] || (a > app.atrWlk[1] && app.map_hit_umi == 0))
					{
						a = app.atrWlk[1];
					}
				}
			}
		}
		return(a);
	}

	/// <summary>
	/// Maps hit to the partner of the first band whose bound is at least hit and whose count is
	/// positive. The pairs are 8↔9, 10↔11 and 12..15 ↔ 19..16; a hit past every band is returned
	/// unchanged.
	/// </summary>
	private int map_toti_hanten(GameLib app,int hit)
	{//地面地電
		if(hit <= app.atrWlk[22] && app.atrWlkCnt[22] > 0)
		{
			hit = move_ok_hit_get(app);
		}else if(hit <= app.atrWlk[8] && app.atrWlkCnt[8] > 0)
		{	//上 判定 
			hit = app.atrWlk[9];
		}else if(hit <= app.atrWlk[9] && app.atrWlkCnt[9] > 0)
		{	//下
			hit = app.atrWlk[8];
		}else if(hit <= app.atrWlk[10] && app.atrWlkCnt[10] > 0)
		{	//右
			hit = app.atrWlk[11];
		}else if(hit <= app.atrWlk[11] && app.atrWlkCnt[11] > 0)
		{	//左
			hit = app.atrWlk[10];
		}else if(hit <= app.atrWlk[12] && app.atrWlkCnt[12] > 0)
		{
			hit = app.atrWlk[19];
		}else if(hit <= app.atrWlk[13] && app.atrWlkCnt[13] > 0)
		{
			hit = app.atrWlk[18];
		}else if(hit <= app.atrWlk[14] && app.atrWlkCnt[14] > 0)
		{
			hit = app.atrWlk[17];
		}else if(hit <= app.atrWlk[15] && app.atrWlkCnt[15] > 0)
		{
			hit = app.atrWlk[16];
		}else if(hit <= app.atrWlk[16] && app.atrWlkCnt[16] > 0)
		{
			hit = app.atrWlk[15];
		}else if(hit <= app.atrWlk[17] && app.atrWlkCnt[17] > 0)
		{
			hit = app.atrWlk[14];
		}else if(hit <= app.atrWlk[18] && app.atrWlkCnt[18] > 0)
		{
			hit = app.atrWlk[13];
		}else if(hit <= app.atrWlk[19] && app.atrWlkCnt[19] > 0)
		{
			hit = app.atrWlk[12];
		}	
		return(hit);
	}

	/// <summary>
	/// Returns 1 when the player may leave the vessel onto the tile 60 units ahead in its facing.
	/// The tile must pass land_hit_chk and be empty or hold a type 11 character. Its map_data_put
	/// value must also fall outside 0 to 59; d / 60 turns 185 into tile 3. ship_chk_cancel is 1
	/// only for the duration of the check.
	/// </summary>
	private int ship_oriru_chk(GameLib app)
	{
		int a = 0;
		int b;
		int c,	d,	e;	//座標
		int f;
		
		app.ship_chk_cancel = 1;//下船チェック用
		
		b = app.plyIdx;
		
		d = muki_pos_get(app,0,app.gchr_x[b],app.gchr_muki[b],60);
		e = muki_pos_get(app,1,app.gchr_y[b],app.gchr_muki[b],60);
		
		if(land_hit_chk(app,b,d,e) != 0)
		{
			c = chr_idx_search(app,b,(short)d,(short)e,1);
			if(c < 0 || app.gchr_char_type[c] == 11)
			{	//船出航時に下船位置に人がいる場合があるため
				a = 1;
				
				int[,] tbl = new int [,]
				{
					{0,59,59}				//陸海地
				};
				int htbl = tbl.GetLength(0);
				
				f = app.map_data_put[d/60][e/60] & 0xffff;//壁の方をみる
				for(c = 0;c < htbl;c++)
				{
					if(tbl[c,0] != 0){
						continue;
					}
					if(f >= tbl[c,1] && f <= tbl[c,2]){
						a = 0;
						break;
					}
				}
			}
		}
		
		app.ship_chk_cancel = 0;
		return(a);
	}

	/// <summary>
	/// scr_flg[37] is zeroed only around land_hit_chk and then restored. Mode 2 tests the tile
	/// under the player's centre: x 100 with width 60 gives (130 / 60) * 60 = 120. The spot must
	/// pass land_hit_chk, with no character hit and no talk target there.
	/// </summary>
	private int airship_oriru_chk(GameLib app,int mode)
	{
		int	a = 0;
		short	b,	c;	//座標
		int	d,x,y;
		int	e;
		sbyte h;

		int[,] tbl = new int [,]
		{
			{0,22,47},
			{0,49,49},				//湖
			{0,51,52},
			{0,54,54}
		};
		int htbl = tbl.GetLength(0);

		h = app.scr_flg[37];
		app.scr_flg[37] = 0;
		
		b = app.gchr_x[app.plyIdx];	//座
		c = app.gchr_y[app.plyIdx];
		if(mode == 2)
		{
			b = (short)((app.gchr_x[app.plyIdx] + app.gchr_atr_size_x[app.plyIdx]/2)/60*60);	//座標
			c = (short)((app.gchr_y[app.plyIdx] + app.gchr_atr_size_y[app.plyIdx]/2)/60*60);
		}
		d = land_hit_chk(app,app.plyIdx,b,c);
		
		app.scr_flg[37] = h;
		
		if(d != 0 && chr_hit_chk2(app,app.plyIdx,b,c) == -1 && talk_chk(app,app.plyIdx,b,c,app.gchr_move_muki[app.plyIdx],0) == -1)
		{
			x = b / 60;
			y = c / 60;
			d = app.map_data_put[x][y] & 0xffff;//壁の方をみる
			for(e = 0;e < htbl;e++)
			{
				if(tbl[e,0] != 0)
				{
					continue;
				}
				if(d >= tbl[e,1] && d <= tbl[e,2])
				{
					e = -1;
					break;
				}
			}
			
			// Only a map_data_put value inside one of the table ranges reaches this point. No row
			// has 1 in its first column, so the result is 1 only when map_ex_data is -1.
			if(e == -1)
			{	//壁が当たっている場合は拡張データを取得
				d = app.map_ex_data[x][y];
				for(e = 0;e < htbl;e++)
				{
					if(d == -1 || (tbl[e,0] == 1 && d >= tbl[e,1] && d <= tbl[e,2]))
					{
						e = -1;
						break;
					}
				}
				if(e == -1)
				{
					a = 1;
				}
			}
		}
		return(a);//降りる
	}

	/// <summary>
	/// This follows the same steps as airship_oriru_chk, but the answer starts at 1 and is cleared
	/// when the map_data_put value lies in any row marked 0. Rows marked 1 are skipped.
	/// </summary>
	private int rikka_oriru_chk(GameLib app,int mode)
	{
		int	a = 0;
		short	b,	c;	//座標
		int	d,x,y;
		int	e;
		sbyte i;

		int[,] tbl = new int[,]
		{
			{0,1,21},				//全般
			{0 ,48 ,48},
			{0 ,50 ,50},
			{0 ,53 ,53},
			{0 ,55 ,59},
			{0 ,110,115},			//乗船地点
			{1 ,14 ,16},			//扉
			{1 ,24,24}
		};
		int htbl = tbl.GetLength(0);

		i = app.scr_flg[37];
		app.scr_flg[37] = 0;
		
		b = app.gchr_x[app.plyIdx];	//座標
		c = app.gchr_y[app.plyIdx];
		if(mode == 2)
		{
			b = (short)((app.gchr_x[app.plyIdx] + app.gchr_atr_size_x[app.plyIdx]/2)/60*60);	//座標
			c = (short)((app.gchr_y[app.plyIdx] + app.gchr_atr_size_y[app.plyIdx]/2)/60*60);
		}
		d = land_hit_chk(app,app.plyIdx,b,c);
		
		app.scr_flg[37] = i;
		
		if(d != 0 && chr_hit_chk2(app,app.plyIdx,b,c) == -1 && talk_chk(app,app.plyIdx,b,c,app.gchr_move_muki[app.plyIdx],0) == -1)
		{
			x = b / 60;
			y = c / 60;
			a = 1;
			d = app.map_data_put[x][y] & 0xffff;//壁の方をみる
			for(e = 0;e < htbl;e++)
			{
				if(tbl[e,0] != 0)
				{
					continue;
				}
				if(d >= tbl[e,1] && d <= tbl[e,2])
				{
					a = 0;
					break;
				}
			}

		}
		return(a);//降りる
	}

		/// <summary>
		/// Always returns 2.
		/// </summary>
		private int airship_typ_get(GameLib app)
	{
		int a = 2;
		return(a);
	}

	/// <summary>
	/// Empties the kakoi list; call it before a new set of kakoi_req calls.
	/// </summary>
	private void kakoi_init(GameLib app)
	{
		app.kakoi_cnt = 0;
	}
	
	/// <summary>
	/// Appends num at kakoi_cnt for kakoi_hit_chk to test.
	/// </summary>
	private void kakoi_req(GameLib app,int num)
	{
		var	a = app.kakoi_cnt;
		app.kakoi_num[a] = num;
		app.kakoi_cnt++;
	}

	/// <summary>
	/// Returns the first listed character whose rectangle [x, x + width) × [y, y + height) holds
	/// num's origin, or -1 if none does. A character at x 120 and width 60 covers 120 to 179, so x
	/// 180 misses.
	/// </summary>
	private int kakoi_hit_chk(GameLib app,int num)
	{
		int	hit = -1;
		int	i,	n;
		int	x,	y;
		
		x = app.gchr_x[num];
		y = app.gchr_y[num];
		
		for(i = 0;i < app.kakoi_cnt;i++)
		{
			n = app.kakoi_num[i];
			if(x >= app.gchr_x[n] &&  x < app.gchr_x[n] + app.gchr_atr_size_x[n] &&
				y >= app.gchr_y[n] &&  y < app.gchr_y[n] + app.gchr_atr_size_y[n])
			{
				hit = n;
				break;
			}
		}
		
		return(hit);
	}
		

}
