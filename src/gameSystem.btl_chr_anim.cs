/*
 * Keeps battle characters' rotation, scale, placement and animation in step over successive
 * frames, and picks the battle background for where the player stands. The rotate, scale and
 * animation "set" or "req2" methods only store a request in a free slot of a fixed table on
 * GameLib, each with a frame delay. The matching "chk" methods must be called once per frame: they
 * count delays down, apply the next eased step to the character's object, then free the slot.
 * Party slots below btl_ply_max map to objects through scr_hensu[269 + slot], and enemy slots map
 * to object 9 + slot - btl_ply_max. Looping animations picked through btl_animation_req are
 * remembered in cobj_ani_type so that chr_ani_chg_chk can restart them.
 */
using UnityEngine;

public partial class gameSystem
{
	private string[]	anime_name_tbl						= {"a00", "a01", "a02", "a03", "a04", "a05", "a06", "a07", "a08", "a09", "a10", "a11", "a12", "a13", "a14", "a15", "a16", "a17", "a18", "a19", "a20", "a21"};	// placeholder: party clip names (22, the layer loop's count), as in the cha prefabs
	private short[]	btbg00_ptn							= {};
	private short[]	btbg01_ptn							= {};
	private short[]	btbg02_ptn							= {};
	private short[]	btbg03_ptn							= {};
	private short[]	btbg04_ptn							= {};
	private short[]	btbg05_ptn							= {};
	private short[]	btbg06_ptn							= {};
	private short[]	btbg07_ptn							= {};
	private short[]	btbg08_ptn							= {};
	private short[]	btbg09_ptn							= {};
	private short[]	btbg10_ptn							= {};
	private short[]	btbg11_ptn							= {};
	private short[]	btbg12_ptn							= {};
	private short[]	btbg13_ptn							= {};
	private short[]	btbg14_ptn							= {};
	private short[]	btbg15_ptn							= {};
	private short[]	btbg16_ptn							= {};
	private short[]	btbg17_ptn							= {};
	private short[]	btbg18_ptn							= {};
	private int[][]	btl_btbg_chg_tbl						= System.Linq.Enumerable.ToArray(System.Linq.Enumerable.Repeat(new int[] {-1}, 29));	// placeholder: no area changes its background by place (areas 1-29)
	private int[]	btl_btbg_tbl							= new int[29];	// placeholder: background 0 for the battles of areas 1-29 that name no fixed one (the arena's)
	private int[]	chk_ani_name_tbl_idx_list			= {};
	private float[][]	monster_pos_hosei					= { new float[] {0f, 0f, 0f} };	// placeholder: image 0, no correction
	private int[]	cobj_ani_type						= new int[65];	// one per GSYS.cobj_data_obj slot
	/// <summary>
	/// Queues an eased turn of a character toward the Euler angles vec over time frames, starting
	/// after wait frames. It uses the first slot whose index is -1; when all KEY_DIR_16 slots are
	/// taken, the request is dropped silently. The start rotation is left as identity here and is
	/// captured by btl_chr_rotate_req_chk on the first active frame.
	/// </summary>
	private void btl_chr_rotate_req_set(GameLib app,int idx,Vector3 vec,int time,int wait )
	{
		for (int a = 0; a < KEY_DIR_16; a ++ )
		{
			if (app.btl_chr_rotate_req[a, 0] == -1 )
			{
				app.btl_chr_rotate_req[a, 0] = (short)idx;
				app.btl_chr_rotate_req[a, 1] = (short)time;
				app.btl_chr_rotate_req[a, 2] = (short)wait;
				app.btl_chr_rotate_req[a, 3] = 0;
				app.btl_chr_rotate_reqf[a, 0] = Quaternion.Euler( vec );
				app.btl_chr_rotate_reqf[a, 1] = Quaternion.identity;
				app.chr_move_flg = true;
				break;
			}

		}

	}
	/// <summary>
	/// Same as btl_chr_rotate_req_set but takes the target as a ready quaternion.
	/// </summary>
	private void btl_chr_rotate_req_set2(GameLib app,int idx,Quaternion qua,int time,int wait )
	{
		for (int a = 0; a < KEY_DIR_16; a ++ )
		{
			if (app.btl_chr_rotate_req[a, 0] == -1 )
			{
				app.btl_chr_rotate_req[a, 0] = (short)idx;
				app.btl_chr_rotate_req[a, 1] = (short)time;
				app.btl_chr_rotate_req[a, 2] = (short)wait;
				app.btl_chr_rotate_req[a, 3] = 0;
				app.btl_chr_rotate_reqf[a, 0] = qua;
				app.btl_chr_rotate_reqf[a, 1] = Quaternion.identity;
				app.chr_move_flg = true;
				break;
			}

		}

	}
	/// <summary>
	/// Advances every active rotation request by one frame. Column 0 holds the character, 1 the
	/// length, 2 the remaining delay and 3 the frame counter. Row 0 of reqf holds the target and
	/// row 1 the start.
	/// </summary>
	private void btl_chr_rotate_req_chk(GameLib app)
	{
		int a, b, c;
		int chr_idx = 0;
		float set_time, cnt_f;
		Quaternion rotation = Quaternion.identity;
		for (a = 0; a < KEY_DIR_16; a ++ )
		{
			if (app.btl_chr_rotate_req[a, 0] != -1 )
			{
				// Any live request, including one still waiting, keeps chr_move_flg raised.
				app.chr_move_flg = true;
				if (app.btl_chr_rotate_req[a, 2] == 0 )
				{
					c = app.btl_chr_rotate_req[a, 0];
					// A KEY_DIR_8 request turns no character: it eases from kp_qua and writes its
					// result to _rot.
					if (c == KEY_DIR_8 )
					{
						// The start is captured only on the first active frame, so it is the
						// rotation at the end of the delay, not at request time.
						if (app.btl_chr_rotate_req[a, 3] == 0 )
						{
							app.btl_chr_rotate_reqf[a, 1] = app.kp_qua;
						}

					}
					else
					{
						if (c < app.btl_ply_max )
						{
							chr_idx = app.scr_hensu[269 + c];
						}
						else
						{
							chr_idx = 9 + c - app.btl_ply_max;
						}

						if (app.btl_chr_rotate_req[a, 3] == 0 && GSYS.cobj_data_obj[chr_idx] != null )
						{
							app.btl_chr_rotate_reqf[a, 1] = GSYS.cobj_data_obj[chr_idx].transform.rotation;
						}

					}

					// Eased progress is the sum, over the frames done, of 1.5/T - b/T², so each
					// step is smaller than the last. With T=4 the progress is 0, 0.375, 0.6875 and
					// 0.9375 on counters 0 to 3, then the snap below. Lerp clamps any value above
					// 1.
					cnt_f = 1.0f / app.btl_chr_rotate_req[a, 1];
					set_time = 0.0f;
					for (b = 0;b < app.btl_chr_rotate_req[a, 3] ;b ++ )
					{
						set_time += cnt_f * 1.5f - cnt_f * b / app.btl_chr_rotate_req[a, 1];
					}

					rotation = Quaternion.Lerp( app.btl_chr_rotate_reqf[a, 1],app.btl_chr_rotate_reqf[a, 0],set_time );
					// When the counter reaches the length, the rotation snaps exactly to the
					// target and the slot is freed. A length of 0 therefore finishes on the first
					// active frame.
					if (app.btl_chr_rotate_req[a, 3] >= app.btl_chr_rotate_req[a, 1] )
					{
						rotation = app.btl_chr_rotate_reqf[a, 0];
						app.btl_chr_rotate_req[a, 0] = -1;
						app.btl_chr_rotate_req[a, 1] = -1;
						app.btl_chr_rotate_req[a, 2] = -1;
						app.btl_chr_rotate_req[a, 3] = -1;
						app.btl_chr_rotate_reqf[a, 0] = Quaternion.identity;
						app.btl_chr_rotate_reqf[a, 1] = Quaternion.identity;
					}
					else
					{
						app.btl_chr_rotate_req[a, 3] ++;
					}

					if (c == KEY_DIR_8 )
					{
						_rot = rotation;
					}
					else if (GSYS.cobj_data_obj[chr_idx] != null )
					{
						GSYS.cobj_data_obj[chr_idx].transform.rotation = rotation;
					}

				}
				else
				{
					app.btl_chr_rotate_req[a, 2] --;
				}

			}

		}

	}
	/// <summary>
	/// Queues a uniform x/y resize to scale percent over time frames after wait frames. Unlike
	/// rotation, the start percent is taken now from btl_chr_scale[idx, 0]. Scales travel as shorts
	/// in hundredths.
	/// </summary>
	private void btl_chr_scale_req_set(GameLib app,int idx,int scale,int time,int wait )
	{
		for (int a = 0; a < KEY_DIR_16; a ++ )
		{
			if (app.btl_chr_scale_req[a, 0] == -1 )
			{
				app.btl_chr_scale_req[a, 0] = (short)idx;
				app.btl_chr_scale_req[a, 1] = (short)time;
				app.btl_chr_scale_req[a, 2] = (short)wait;
				app.btl_chr_scale_req[a, 3] = 0;
				app.btl_chr_scale_req[a, 4] = (short)scale;
				app.btl_chr_scale_req[a, 5] = (short)(app.btl_chr_scale[idx, 0] * 100f);
				app.chr_move_flg = true;
				break;
			}

		}

	}
	/// <summary>
	/// Steps every active percent-scale request linearly. The base values in btl_chr_scale stay
	/// fixed until the end, and only the running offset a2 is added to x and y.
	/// </summary>
	private void btl_chr_scale_req_chk(GameLib app)
	{
		int a, b;
		int chr_idx = 0;
		for (a = 0; a < KEY_DIR_16; a ++ )
		{
			if (app.btl_chr_scale_req[a, 0] != -1 )
			{
				app.chr_move_flg = true;
				if (app.btl_chr_scale_req[a, 2] == 0 )
				{
					b = app.btl_chr_scale_req[a, 0];
					if (b < app.btl_ply_max )
					{
						chr_idx = app.scr_hensu[269 + b];
					}
					else
					{
						chr_idx = 9 + b - app.btl_ply_max;
					}

					// a1 is the change in scale per frame. For example, start 100, target 150 and
					// length 5 give 0.1 per frame, so counter 2 adds 0.2 to the base x and y.
					float a1 = (float)(app.btl_chr_scale_req[a, 4] - app.btl_chr_scale_req[a, 5]) / app.btl_chr_scale_req[a, 1] / 100.0f;
					float a2 = a1 * app.btl_chr_scale_req[a, 3];
					// On completion, the gap between the target and the base x is added to both
					// base x and y, so x reaches the target exactly. y moves by the same amount
					// and keeps its own offset from x.
					if (app.btl_chr_scale_req[a, 3] >= app.btl_chr_scale_req[a, 1] )
					{
						a2 = app.btl_chr_scale_req[a, 4] / 100.0f - app.btl_chr_scale[b, 0];
						app.btl_chr_scale[b, 0] += a2;
						app.btl_chr_scale[b, 1] += a2;
						a2 = 0.0f;
						app.btl_chr_scale_req[a, 0] = -1;
						app.btl_chr_scale_req[a, 1] = -1;
						app.btl_chr_scale_req[a, 2] = -1;
						app.btl_chr_scale_req[a, 3] = -1;
						app.btl_chr_scale_req[a, 4] = 0;
						app.btl_chr_scale_req[a, 5] = 0;
					}
					else
					{
						app.btl_chr_scale_req[a, 3] ++;
					}

					M_postScale( chr_idx,app.btl_chr_scale[b, 0] + a2,app.btl_chr_scale[b, 1] + a2,app.btl_chr_scale[b, 2] );
				}
				else
				{
					app.btl_chr_scale_req[a, 2] --;
				}

			}

		}

	}
	/// <summary>
	/// Queues an eased resize to an explicit x/y/z scale. The start is captured at request time.
	/// When btl_chr_vector[idx] is non-zero, x is negated, so a character facing the other way
	/// starts from its mirrored scale.
	/// </summary>
	private void btl_chr_scale_req_set2(GameLib app,int idx,float scale_x,float scale_y,float scale_z,int time,int wait )
	{
		for (int a = 0; a < KEY_DIR_16; a ++ )
		{
			if (app.btl_chr_scale_req2[a, 0] == -1 )
			{
				app.btl_chr_scale_req2[a, 0] = (short)idx;
				app.btl_chr_scale_req2[a, 1] = (short)time;
				app.btl_chr_scale_req2[a, 2] = (short)wait;
				app.btl_chr_scale_req2[a, 3] = 0;
				app.btl_chr_scale_req2f[a, 0] = new Vector3( scale_x,scale_y,scale_z );
				if (app.btl_chr_vector[idx] == 0 )
				{
					app.btl_chr_scale_req2f[a, 1] = new Vector3( app.btl_chr_scale[idx, 0],app.btl_chr_scale[idx, 1],app.btl_chr_scale[idx, 2] );
				}
				else
				{
					app.btl_chr_scale_req2f[a, 1] = new Vector3( app.btl_chr_scale[idx, 0] * -1.0f,app.btl_chr_scale[idx, 1],app.btl_chr_scale[idx, 2] );
				}

				app.chr_move_flg = true;
				break;
			}

		}

	}
	/// <summary>
	/// Steps every active vector-scale request with the same decelerating curve as the rotation
	/// requests. Only x and y follow the eased vector; z always comes from the stored base.
	/// </summary>
	private void btl_chr_scale_req_chk2(GameLib app)
	{
		int a, b, c;
		int chr_idx = 0;
		for (a = 0; a < KEY_DIR_16; a ++ )
		{
			if (app.btl_chr_scale_req2[a, 0] != -1 )
			{
				app.chr_move_flg = true;
				if (app.btl_chr_scale_req2[a, 2] == 0 )
				{
					c = app.btl_chr_scale_req2[a, 0];
					if (c < app.btl_ply_max )
					{
						chr_idx = app.scr_hensu[269 + c];
					}
					else
					{
						chr_idx = 9 + c - app.btl_ply_max;
					}

					float a1 = 1.0f / app.btl_chr_scale_req2[a, 1];
					float a2 = 0.0f;
					for (b = 0;b < app.btl_chr_scale_req2[a, 3] ;b ++ )
					{
						a2 += a1 * 1.5f - a1 * b / app.btl_chr_scale_req2[a, 1];
					}

					Vector3 pos = Vector3.Lerp( app.btl_chr_scale_req2f[a, 1],app.btl_chr_scale_req2f[a, 0],a2 );
					// On completion, the base scale keeps the absolute target x and the target y.
					// Re-mirroring by facing is then left to later code such as btl_chr_pos_reset.
					if (app.btl_chr_scale_req2[a, 3] >= app.btl_chr_scale_req2[a, 1] )
					{
						app.btl_chr_scale[c, 0] = absf(app.btl_chr_scale_req2f[a, 0].x);
						app.btl_chr_scale[c, 1] = app.btl_chr_scale_req2f[a, 0].y;
						a2 = 0.0f;
						app.btl_chr_scale_req2[a, 0] = -1;
						app.btl_chr_scale_req2[a, 1] = -1;
						app.btl_chr_scale_req2[a, 2] = -1;
						app.btl_chr_scale_req2[a, 3] = -1;
						app.btl_chr_scale_req2f[a, 0] = Vector3.zero;
						app.btl_chr_scale_req2f[a, 1] = Vector3.zero;
					}
					else
					{
						app.btl_chr_scale_req2[a, 3] ++;
					}

					M_postScale( chr_idx,pos.x,pos.y,app.btl_chr_scale[c, 2] );
				}
				else
				{
					app.btl_chr_scale_req2[a, 2] --;
				}

			}

		}

	}
	/// <summary>
	/// Looks up an enemy's battlefield coordinate, passing the monster's size code from column 1 of
	/// its monster_dat_tbl row.
	/// </summary>
	private float emy_pos_get(GameLib app,int emy_idx,int area,int pos )
	{
		return this.emy_pos_get_sub( app, emy_idx, area, pos, app.monster_dat_tbl[emy_idx - app.btl_ply_max][1] );
	}
	/// <summary>
	/// Returns coordinate pos, read from btl_mon_pos_dat for an area. Size codes 1, 4, 2 and 8 read
	/// from row blocks shifted from the area row, but only for areas below 9. Any other size or
	/// area reads the plain row.
	/// </summary>
	private float emy_pos_get_sub(GameLib app,int emy_idx,int area,int pos,int size )
	{
		float ret = btl_mon_pos_dat[area, pos];
		if (size == 1 && area < 9 )
		{
			ret = btl_mon_pos_dat[area + 9, pos];
		}
		else if (size == 4 && area < 9 )
		{
			ret = btl_mon_pos_dat[area + KEY_DIR_4, pos];
		}
		else if (size == 2 && area < 9 )
		{
			ret = btl_mon_pos_dat[area + KEY_DIR_13, pos];
		}
		else if (size == 8 && area < 9 )
		{
			ret = btl_mon_pos_dat[area + KEY_DIR_22, pos];
		}

		// Only the first three coordinates get the per-image correction from monster_pos_hosei.
		if (pos < 3 )
		{
			ret += this.monster_pos_hosei[app.btl_chr_img_no[emy_idx]][pos];
		}

		return ret;
	}
	/// <summary>
	/// Unless soubi_kouka_chk returns non-zero for effect 124, raises the character's flag bit and
	/// starts stat counter KEY_DIR_2 at num. Otherwise it only queues a damage display after wait
	/// frames.
	/// </summary>
	private void dcount_dat_set(GameLib app,int idx,int num,int wait )
	{
		if (this.soubi_kouka_chk( app, idx, 124 ) == 0 )
		{
			btl_chr_flg_set( app, idx, 67108864 );
			this.stat_counter_set( app, idx, KEY_DIR_2, num, num );
		}
		else
		{
			this.dam_draw_req( app, idx, 0, 0, 14, wait );
		}

	}
	private void btl_chr_material_load()
	{
	}
	/// <summary>
	/// Moves every visible party member (alpha non-zero) and every enemy 60 units below their
	/// battle spot. Enemies are moved only while btl_short_cut_num is below KEY_DIR_2.
	/// btl_end_fbx_mov_reset puts them back.
	/// </summary>
	private void btl_end_fbx_mov(GameLib app)
	{
		int a = 0;
		for (;a < app.btl_ply_max ;a ++ )
		{
			if (app.btl_chr_alpha[a] != 0 )
			{
				// The party x is the stored position shifted by btl_chr_pos times -0.35, the same
				// offset the reset uses.
				M_postTranslate2( app.scr_hensu[269 + a],app.btl_chr_pos_dat[a, 0] + app.btl_chr_pos[a] * -0.35f,app.btl_chr_pos_dat[a, 1] - 60.0f,app.btl_chr_pos_dat[a, 2] );
			}

		}

		if (app.btl_short_cut_num < KEY_DIR_2 )
		{
			a = app.btl_ply_max;
			for (;a < app.btl_chr_max ;a ++ )
			{
				// Enemy spots are looked up with btl_chr_area minus 5 as the area index.
				M_postTranslate2( 9 + a - app.btl_ply_max,this.emy_pos_get( app, a, app.btl_chr_area[a] - 5, 0 ),this.emy_pos_get( app, a, app.btl_chr_area[a] - 5, 1 ) - 60.0f,this.emy_pos_get( app, a, app.btl_chr_area[a] - 5, 2 ) + app.btl_chr_pos_ofsz[a] );
			}

		}

	}
	/// <summary>
	/// Puts party members and enemies back at their normal battle spots without the downward
	/// offset. Unlike btl_end_fbx_mov, it moves enemies whatever btl_short_cut_num is.
	/// </summary>
	private void btl_end_fbx_mov_reset(GameLib app)
	{
		int a = 0;
		for (;a < app.btl_ply_max ;a ++ )
		{
			if (app.btl_chr_alpha[a] != 0 )
			{
				M_postTranslate2( app.scr_hensu[269 + a],app.btl_chr_pos_dat[a, 0] + app.btl_chr_pos[a] * -0.35f,app.btl_chr_pos_dat[a, 1],app.btl_chr_pos_dat[a, 2] );
			}

		}

		a = app.btl_ply_max;
		for (;a < app.btl_chr_max ;a ++ )
		{
			M_postTranslate2( 9 + a - app.btl_ply_max,this.emy_pos_get( app, a, app.btl_chr_area[a] - 5, 0 ),this.emy_pos_get( app, a, app.btl_chr_area[a] - 5, 1 ),this.emy_pos_get( app, a, app.btl_chr_area[a] - 5, 2 ) + app.btl_chr_pos_ofsz[a] );
		}

	}
	private void btl_3d_map_read(int field_num,int mode)
	{
	}
	/// <summary>
	/// Loads the background pattern set for field_num into the shared image slots. A field_num
	/// matching none of the branches loads nothing and leaves the previous background.
	/// </summary>
	private void btl_map_png_set(GameLib app,int field_num)
	{
		if (field_num == 0 )
		{
			image_ptn_set_name_png( app, "set", KEY_DIR_18, this.btbg00_ptn, 1209, KEY_DIR_ANA_ALL, KEY_ALL_WORK_IDX );
		}
		else if (field_num == 1 )
		{
			image_ptn_set_name_png( app, "set", KEY_DIR_18, this.btbg01_ptn, 1209, KEY_DIR_ANA_ALL2, KEY_ALL_WORK_IDX );
		}
		else if (field_num == 2 )
		{
			image_ptn_set_name_png( app, "set", KEY_DIR_18, this.btbg02_ptn, 1209, KEY_DIR_ANA_ALL3, KEY_ALL_WORK_IDX );
		}
		else if (field_num == 3 )
		{
			image_ptn_set_name_png( app, "set", KEY_DIR_18, this.btbg03_ptn, 1209, KEY_DIR_ANA_ALL4, KEY_ALL_WORK_IDX );
		}
		else if (field_num == 4 )
		{
			image_ptn_set_name_png( app, "set", KEY_DIR_18, this.btbg04_ptn, 1209, KEY_SENSOR_INIT, KEY_ALL_WORK_IDX );
		}
		else if (field_num == 5 )
		{
			image_ptn_set_name_png( app, "set", KEY_DIR_18, this.btbg05_ptn, 1209, KEY_DIR_ALL, KEY_ALL_WORK_IDX );
		}
		else if (field_num == 6 )
		{
			image_ptn_set_name_png( app, "set", KEY_DIR_18, this.btbg06_ptn, 1209, KEY_DIR_MAX, KEY_ALL_WORK_IDX );
		}
		else if (field_num == 7 )
		{
			image_ptn_set_name_png( app, "set", KEY_DIR_18, this.btbg07_ptn, 1209, 57, KEY_ALL_WORK_IDX );
		}
		else if (field_num == 8 )
		{
			image_ptn_set_name_png( app, "set", KEY_DIR_18, this.btbg08_ptn, 1209, 58, KEY_ALL_WORK_IDX );
		}
		else if (field_num == 9 )
		{
			image_ptn_set_name_png( app, "set", KEY_DIR_18, this.btbg09_ptn, 1209, 59, KEY_ALL_WORK_IDX );
		}
		else if (field_num == 10 )
		{
			image_ptn_set_name_png( app, "set", KEY_DIR_18, this.btbg10_ptn, 1209, 60, KEY_ALL_WORK_IDX );
		}
		else if (field_num == 11 )
		{
			image_ptn_set_name_png( app, "set", KEY_DIR_18, this.btbg11_ptn, 1209, 61, KEY_ALL_WORK_IDX );
		}
		else if (field_num == KEY_DIR_SC_UP )
		{
			image_ptn_set_name_png( app, "set", KEY_DIR_18, this.btbg12_ptn, 1209, 62, KEY_ALL_WORK_IDX );
		}
		else if (field_num == KEY_DIR_SC_DN )
		{
			image_ptn_set_name_png( app, "set", KEY_DIR_18, this.btbg13_ptn, 1209, 63, KEY_ALL_WORK_IDX );
		}
		else if (field_num == 14 )
		{
			image_ptn_set_name_png( app, "set", KEY_DIR_18, this.btbg14_ptn, 1209, USER_KEY_BUTTON_MAX, KEY_ALL_WORK_IDX );
		}
		else if (field_num == KEY_DIR_1 )
		{
			image_ptn_set_name_png( app, "set", KEY_DIR_18, this.btbg15_ptn, 1209, 65, KEY_ALL_WORK_IDX );
		}
		else if (field_num == KEY_DIR_2 )
		{
			image_ptn_set_name_png( app, "set", KEY_DIR_18, this.btbg16_ptn, 1209, 66, KEY_ALL_WORK_IDX );
		}
		else if (field_num == KEY_DIR_3 )
		{
			image_ptn_set_name_png( app, "set", KEY_DIR_18, this.btbg17_ptn, 1209, 67, KEY_ALL_WORK_IDX );
		}
		else if (field_num == KEY_DIR_4 )
		{
			image_ptn_set_name_png( app, "set", KEY_DIR_18, this.btbg18_ptn, 1209, 68, KEY_ALL_WORK_IDX );
		}

	}
	/// <summary>
	/// Chooses the background number for map_num, starting from the default in btl_btbg_tbl. The
	/// override applies only when the map's change table starts with a value of 0 or more.
	/// </summary>
	private int btl_map_num_set(GameLib app,int map_num)
	{
		int a, b;
		int ret = btl_btbg_tbl[map_num];
		int d;
		int e = 9999;
		if (btl_btbg_chg_tbl[map_num][0] >= 0 )
		{
			a = 0;
			for (;a < app.scr_stop_cnt ;a ++ )
			{
				// Finds the first scroll-stop rectangle holding the player. Its left and top edges
				// count as inside and its right and bottom edges do not. If none matches, e stays
				// 9999 and the default is returned.
				if (app.gchr_x[app.plyIdx] >= app.scr_stop[a][0] && app.gchr_x[app.plyIdx] < app.scr_stop[a][2] && app.gchr_y[app.plyIdx] >= app.scr_stop[a][1] && app.gchr_y[app.plyIdx] < app.scr_stop[a][3] )
				{
					e = a;
					break;
				}

			}

			if (e < app.scr_stop_cnt )
			{
				a = 0;
				b = 0;
				// The change table is a run of groups, each a background number, then region
				// indices, then -1; every group must end with -1. For example, {3, 0, 2, -1, 5, 1,
				// -1} with e = 1 skips the first group and returns 5.
				while (a < btl_btbg_chg_tbl[map_num].Length)
				{
					d = btl_btbg_chg_tbl[map_num][a++];
					while (btl_btbg_chg_tbl[map_num][a++] != -1 )
					{
						if (btl_btbg_chg_tbl[map_num][a - 1] == e )
						{
							b = -1;
							break;
						}

					}

					if (b == -1 )
					{
						ret = d;
						break;
					}

				}

			}

		}

		return ret;
	}
	/// <summary>
	/// Schedules a named clip on an object to be stopped after wait frames, in one of KEY_DIR_8
	/// slots. A request is dropped when all slots are taken.
	/// </summary>
	private void obj_ani_end_set2(GameLib app,int obj_idx,string ani_name,int wait )
	{
		for (int a = 0; a < KEY_DIR_8; a ++ )
		{
			if (app.obj_ani_end_req_dat[a, 0] == -1 )
			{
				app.obj_ani_end_req_dat[a, 0] = obj_idx;
				app.obj_ani_end_req_dat[a, 1] = wait;
				app.obj_ani_end_req_name[a] = ani_name;
				break;
			}

		}

	}
	/// <summary>
	/// Counts down the pending named stops. When a delay reaches 0, it stops that clip if the
	/// object exists and frees the slot either way.
	/// </summary>
	private void obj_ani_end_set_chk(GameLib app)
	{
		for (int a = 0; a < KEY_DIR_8; a ++ )
		{
			if (app.obj_ani_end_req_dat[a, 0] != -1 )
			{
				if (app.obj_ani_end_req_dat[a, 1] == 0 )
				{
					if (GSYS.cobj_data_obj[app.obj_ani_end_req_dat[a, 0]] != null )
					{
						GSYS.cobj_data_obj[app.obj_ani_end_req_dat[a, 0]].GetComponent<Animation>().Stop( app.obj_ani_end_req_name[a] );
					}

					app.obj_ani_end_req_dat[a, 0] = -1;
					app.obj_ani_end_req_dat[a, 1] = 0;
					app.obj_ani_end_req_name[a] = string.Empty;
				}
				else
				{
					app.obj_ani_end_req_dat[a, 1] --;
				}

			}

		}

	}
	/// <summary>
	/// Returns the motion index unchanged.
	/// </summary>
	private int motion_chg_chk(GameLib app,int idx,int mmode)
	{
		int ret = mmode;

		return ret;
	}
	/// <summary>
	/// Keeps each living party member's remembered looping clip playing. Members with flag bit 4
	/// set, or with no remembered clip (type 0), are skipped.
	/// </summary>
	private void chr_ani_chg_chk(GameLib app)
	{
		for (int a = 0; a < app.btl_ply_max; a ++ )
		{
			int b;
			int c = app.scr_hensu[269 + a];
			if ((app.btl_chr_flg[a] & 4 ) == 0 && app.btl_chr_hp[a] > 0 && this.cobj_ani_type[c] > 0 )
			{
				int d = 0;
				{
					int e = this.chk_ani_name_tbl_idx_list.Length;
					b = 0;
					for (;b < e ;b ++ )
					{
						// d counts every listed clip that differs from the remembered one, whether
						// it was playing or not. Any such entry therefore also triggers the replay
						// below.
						if (GSYS.cobj_data_obj[c] != null && this.motion_chg_chk( app, a, this.chk_ani_name_tbl_idx_list[b] ) != this.cobj_ani_type[c] )
						{
							GSYS.cobj_data_obj[c].GetComponent<Animation>().Stop( this.anime_name_tbl[this.motion_chg_chk( app, a, this.chk_ani_name_tbl_idx_list[b] )] );
							d ++;
						}

					}

				}
				// The remembered clip is started with a plain Play when something was stopped or
				// it is no longer playing.
				if (d != 0 || GSYS.cobj_data_obj[c] != null && GSYS.cobj_data_obj[c].GetComponent<Animation>().IsPlaying( this.anime_name_tbl[this.cobj_ani_type[c]] ) == false )
				{
					this.btl_obj_animation_req( c, this.anime_name_tbl[this.cobj_ani_type[c]], 0.0f, 0 );
				}

			}

		}

	}
	/// <summary>
	/// Stops the named clip at once if the object exists.
	/// </summary>
	private void obj_ani_end_set(GameLib app,int obj_idx,string ani_name)
	{
		if (GSYS.cobj_data_obj[obj_idx] != null )
		{
			GSYS.cobj_data_obj[obj_idx].GetComponent<Animation>().Stop( ani_name );
		}

	}
	/// <summary>
	/// Counts down queued index-based stops. Column 0 holds the clip index, 1 the object and 2 the
	/// delay. At 0 it stops the clip and frees the slot.
	/// </summary>
	private void obj_ani_end_chk(GameLib app)
	{
		for (int a = 0; a < KEY_DIR_8; a ++ )
		{
			if (app.chr_ani_end_req[a, 0] != -1 )
			{
				if (app.chr_ani_end_req[a, 2] != 0 )
				{
					app.chr_ani_end_req[a, 2] --;
				}
				else
				{
					this.obj_ani_end_set( app, app.chr_ani_end_req[a, 1], this.anime_name_tbl[app.chr_ani_end_req[a, 0]] );
					app.chr_ani_end_req[a, 0] = -1;
					app.chr_ani_end_req[a, 1] = app.chr_ani_end_req[a, 2] = 0;
				}

			}

		}

	}
	/// <summary>
	/// Queues a delayed stop of clip index no on obj_idx. The values are stored as sbyte, so each
	/// must fit in -128 to 127.
	/// </summary>
	private void obj_ani_end_set(GameLib app,int no,int obj_idx,int wait )
	{
		for (int a = 0; a < KEY_DIR_8; a ++ )
		{
			if (app.chr_ani_end_req[a, 0] == -1 )
			{
				app.chr_ani_end_req[a, 0] = (sbyte)no;
				app.chr_ani_end_req[a, 1] = (sbyte)obj_idx;
				app.chr_ani_end_req[a, 2] = (sbyte)wait;
				// Clearing the remembered type keeps chr_ani_chg_chk from restarting the clip that
				// is being ended.
				if (this.cobj_ani_type[obj_idx] == no )
				{
					this.cobj_ani_type[obj_idx] = 0;
				}

				break;
			}

		}

	}
	/// <summary>
	/// Puts a party member back on its stored spot shifted by ofsx and applies the given scale,
	/// with x negated when btl_chr_vector marks the reversed facing. It also zeroes its two extra
	/// display offsets.
	/// </summary>
	private void btl_chr_pos_reset(GameLib app,int idx,int mode,float ofsx,float sx,float sy,float sz )
	{
		M_postTranslate2( app.scr_hensu[269 + idx],app.btl_chr_pos_dat[idx, 0] + ofsx,app.btl_chr_pos_dat[idx, 1],app.btl_chr_pos_dat[idx, 2] );
		if (app.btl_chr_vector[idx] != 0 )
		{
			M_postScale( app.scr_hensu[269 + idx],sx * -1.0f,sy,sz );
		}
		else
		{
			M_postScale( app.scr_hensu[269 + idx],sx,sy,sz );
		}

		app.kp_add_mini_ofs_x[idx] = 0.0f;
		app.kp_add_fuyuu_ofs_y[idx] = 0.0f;
	}
	/// <summary>
	/// Cancels every pending animation request for obj_idx, not just the first.
	/// </summary>
	private void btl_obj_animation_req_clear(GameLib app,int obj_idx )
	{
		for (int a = 0; a < KEY_DIR_8; a ++ )
		{
			if (app.btl_obj_ani_req[a].obj_idx == obj_idx )
			{
				app.btl_obj_ani_req[a].obj_idx = -1;
				app.btl_obj_ani_req[a].mode = 0;
				app.btl_obj_ani_req[a].wait = 0;
				app.btl_obj_ani_req[a].fade_time = 0.0f;
				app.btl_obj_ani_req[a].ani_name = string.Empty;
			}

		}

	}
	/// <summary>
	/// Queues a clip to be played after wait frames through btl_obj_animation_req, in the first
	/// free of KEY_DIR_8 slots. A request is dropped when all slots are taken.
	/// </summary>
	private void btl_obj_animation_req2(GameLib app,int obj_idx,string ani_name,float fade_time,int mode,int wait )
	{
		for (int a = 0; a < KEY_DIR_8; a ++ )
		{
			if (app.btl_obj_ani_req[a].obj_idx == -1 )
			{
				app.btl_obj_ani_req[a].obj_idx = obj_idx;
				app.btl_obj_ani_req[a].mode = mode;
				app.btl_obj_ani_req[a].wait = wait;
				app.btl_obj_ani_req[a].fade_time = fade_time;
				app.btl_obj_ani_req[a].ani_name = ani_name;
				break;
			}

		}

	}
	/// <summary>
	/// Counts down the queued plays; each fires once its delay reaches 0, then its slot is emptied.
	/// </summary>
	private void btl_obj_animation_chk(GameLib app)
	{
		for (int a = 0; a < KEY_DIR_8; a ++ )
		{
			if (app.btl_obj_ani_req[a].obj_idx != -1 )
			{
				if (app.btl_obj_ani_req[a].wait == 0 )
				{
					this.btl_obj_animation_req( app.btl_obj_ani_req[a].obj_idx, app.btl_obj_ani_req[a].ani_name, app.btl_obj_ani_req[a].fade_time, app.btl_obj_ani_req[a].mode );
					app.btl_obj_ani_req[a].obj_idx = -1;
					app.btl_obj_ani_req[a].mode = 0;
					app.btl_obj_ani_req[a].wait = 0;
					app.btl_obj_ani_req[a].fade_time = 0.0f;
					app.btl_obj_ani_req[a].ani_name = string.Empty;
				}
				else
				{
					app.btl_obj_ani_req[a].wait --;
				}

			}

		}

	}
	/// <summary>
	/// Returns the index of the last entry in anime_name_tbl equal to ani_name. An unknown name
	/// returns 0, which cannot be told apart from a match at index 0.
	/// </summary>
	private int btl_chr_ani_name_idx_get(string ani_name)
	{
		int a, b;
		int ret = 0;
		b=anime_name_tbl.Length;
		for (a = 0; a < b; a ++ )
		{
			if (string.Compare( ani_name, this.anime_name_tbl[a] ) == 0 )
			{
				ret = a;
			}

		}

		return ret;
	}
	private void btl_animation_gobj_set(int chr_idx)
	{
	}
	private void btl_animation_gobj_set2(int chr_idx,int model_idx)
	{
	}
	/// <summary>
	/// Acts only for objects below index 9, forwarding the name's table index.
	/// </summary>
	public void btl_animation_obj_chg_sub(int obj_idx,string anime_name)
	{
		if (obj_idx < 9 )
		{
			this.btl_animation_obj_chg( obj_idx, this.btl_chr_ani_name_idx_get( anime_name ) );
		}

	}
	private void btl_animation_obj_chg(int obj_idx,int anime_idx)
	{
	}
	/// <summary>
	/// Starts a clip according to mode: 0 plays it, 2 queues it after the others finish, 3 blends
	/// it to full weight over fade_time, and 4 rewinds it. Any other mode, including 1, cross-fades
	/// over fade_time. The name is recorded as the object's current motion in every mode, but only
	/// when the object exists.
	/// </summary>
	private void btl_obj_animation_req(int obj_idx,string ani_name,float fade_time,int mode )
	{
		if (GSYS.cobj_data_obj[obj_idx] != null )
		{
			if (mode == 0 )
			{
				GSYS.cobj_data_obj[obj_idx].GetComponent<Animation>().Play( ani_name );
			}
			else if (mode == 2 )
			{
				GSYS.cobj_data_obj[obj_idx].GetComponent<Animation>().PlayQueued( ani_name, QueueMode.CompleteOthers );
			}
			else if (mode == 3 )
			{
				GSYS.cobj_data_obj[obj_idx].GetComponent<Animation>().Blend( ani_name, 1.0f, fade_time );
			}
			else if (mode == 4 )
			{
				GSYS.cobj_data_obj[obj_idx].GetComponent<Animation>().Rewind( ani_name );
			}
			else
			{
				GSYS.cobj_data_obj[obj_idx].GetComponent<Animation>().CrossFade( ani_name, fade_time );
			}

			GSYS.cobj_ply_motion_name[obj_idx] = ani_name;
		}

	}
	/// <summary>
	/// Stops every playing clip from anime_name_tbl on the object except index non_ani_idx. Passing
	/// -1 stops them all.
	/// </summary>
	private void chr_btl_animation_all_stop(GameLib app,int chr,int non_ani_idx )
	{
		for (int a = 0; a < this.anime_name_tbl.Length; a ++ )
		{
			if (GSYS.cobj_data_obj[chr] != null && GSYS.cobj_data_obj[chr].GetComponent<Animation>().IsPlaying( anime_name_tbl[a] ) )
			{
				if (non_ani_idx == -1 || non_ani_idx != a )
				{
					GSYS.cobj_data_obj[chr].GetComponent<Animation>().Stop( anime_name_tbl[a] );
				}

			}

		}

	}
	/// <summary>
	/// Stops playing clips on an enemy's object, which is found at 9 + idx - btl_ply_max. Only the
	/// first six table entries are checked unless the monster has any of the tested data bits or
	/// scr_hensu[317] is 999.
	/// </summary>
	private void emy_btl_animation_all_stop(GameLib app,int idx)
	{
		int a;
		int b = this.anime_name_tbl.Length;
		if ((app.monster_dat_tbl[idx - app.btl_ply_max][KEY_DIR_7] & 16640 ) == 0 && app.scr_hensu[317] != 999 && app.scr_hensu[317] != 999 && app.scr_hensu[317] != 999 )
		{
			b = 6;
		}

		{
			int c = b;
			a = 0;
			for (;a < c ;a ++ )
			{
				if (GSYS.cobj_data_obj[9 + idx - app.btl_ply_max] != null && GSYS.cobj_data_obj[9 + idx - app.btl_ply_max].GetComponent<Animation>().IsPlaying( this.anime_name_tbl[a] ) )
				{
					GSYS.cobj_data_obj[9 + idx - app.btl_ply_max].GetComponent<Animation>().Stop( this.anime_name_tbl[a] );
				}

			}

		}
	}
	/// <summary>
	/// Returns ani_idx unchanged.
	/// </summary>
	private int btl_obj_animation_idx_chk(GameLib app,int chr,int ani_idx )
	{
		int a = this.btl_narabi_idx_get( app, chr );
		return ani_idx;
	}
	/// <summary>
	/// Queues the clip with a delay, but records it as the remembered looping clip at once if its
	/// wrap mode is Loop or ClampForever. The clip must exist on the object's Animation, since its
	/// state is read directly.
	/// </summary>
	private void btl_animation_req2(GameLib app,int chr,int ani_idx,float fade_time,int mode,int wait )
	{
		ani_idx = this.btl_obj_animation_idx_chk( Glb.Wk.game_system.gameLibWork, chr, ani_idx );
		this.btl_obj_animation_req2( app, chr, this.anime_name_tbl[ani_idx], fade_time, mode, wait );
		if (GSYS.cobj_data_obj[chr] != null )
		{
			if (GSYS.cobj_data_obj[chr].GetComponent<Animation>()[this.anime_name_tbl[ani_idx]].wrapMode == WrapMode.Loop || GSYS.cobj_data_obj[chr].GetComponent<Animation>()[this.anime_name_tbl[ani_idx]].wrapMode == WrapMode.ClampForever )
			{
				this.cobj_ani_type[chr] = (byte)ani_idx;
			}

		}

	}
	/// <summary>
	/// Plays the clip at once. A Loop or ClampForever clip is recorded in cobj_ani_type, which
	/// chr_ani_chg_chk later keeps alive.
	/// </summary>
	private void btl_animation_req(int chr,int ani_idx,float fade_time,int mode )
	{
		ani_idx = this.btl_obj_animation_idx_chk( Glb.Wk.game_system.gameLibWork, chr, ani_idx );
		this.btl_obj_animation_req( chr, this.anime_name_tbl[ani_idx], fade_time, mode );
		if (GSYS.cobj_data_obj[chr] != null )
		{
			if (GSYS.cobj_data_obj[chr].GetComponent<Animation>()[this.anime_name_tbl[ani_idx]].wrapMode == WrapMode.Loop || GSYS.cobj_data_obj[chr].GetComponent<Animation>()[this.anime_name_tbl[ani_idx]].wrapMode == WrapMode.ClampForever )
			{
				this.cobj_ani_type[chr] = (byte)ani_idx;
			}

		}

	}
}
