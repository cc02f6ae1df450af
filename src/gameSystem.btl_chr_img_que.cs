/*
 * Sets up the characters of a turn-based battle and runs its action-order queue, with all shared
 * state kept on the GameLib instance passed in. btl_chr_img_init clears the previous battle's
 * images, objects, textures and effects. btl_emy_model_set loads each enemy's model with a palette
 * chosen from its flags, adds a shadow and tint, and starts its first clip. In battle,
 * que_tbl_move_chk drains every living character's time counter by its speed and que_tbl_reset
 * sorts the living characters into btl_act_que_tbl, whose slot 0 is the next actor.
 * que_tbl_move_draw shows that queue as icons along a bar. btl_attack_dat_set and
 * btl_skill_use_dat_set record the command of the actor in slot 0 and move the battle phase to 4.
 */
using UnityEngine;


public partial class gameSystem : MonoBehaviour
{
	/// <summary>
	/// Layer for each enemy clip, indexed by the same slot k as emy_anime_name_tbl; normally
	/// entries 0 to 5 are applied, and entry 1 is also given to clips 2 and 3 when the caller's
	/// flag bits ask for it.
	/// </summary>
	private int[]	emy_anime_layer_tbl					= new int[7];	// placeholder: layer 0 for each enemy clip
	/// <summary>
	/// Layers applied to all seven clips, in place of emy_anime_layer_tbl, when scr_hensu[317] is
	/// 999.
	/// </summary>
	private int[]	emy_anime_layer_tbl2					= new int[7];	// placeholder: as emy_anime_layer_tbl
	/// <summary>
	/// Names used to look up AnimationStates on an enemy model; entry 0 is the clip that is played
	/// and given a random start time.
	/// </summary>
	private string[]	emy_anime_name_tbl					= {"e0", "e1", "e2", "e3", "e4", "e5", "e6"};	// placeholder: enemy clip names, as in the mon prefabs
	/// <summary>
	/// Indexed by btl_chr_img_no in que_tbl_move_draw; the value, or the value plus 1, is the
	/// pattern number drawn as an enemy's queue icon.
	/// </summary>
	private int[]	mon_icon_tbl							= {0};	// placeholder: image 0, icon pattern unknown
	/// <summary>
	/// idx is a combined character index, so idx - btl_ply_max is the enemy slot: its model goes to
	/// object 9 + slot and its shadow to object 56 + slot. The palette comes from the flags: bit 27
	/// uses the kachin check result, or 13 when that is 0; bit 22 uses 14 with a 1,1,1 tint when
	/// the boss check is nonzero; otherwise btl_chr_col_no is used.
	/// </summary>
	private void btl_emy_model_set(GameLib app, int idx, int area, int flg)
	{
		// Bit 27 is tested first, so it wins when bits 27 and 22 are both set.
		if((app.btl_chr_flg2[idx] & (1<<27)) != 0)
		{
			int pal = btl_kachin_tex_chg_emy_chk(app, app.btl_chr_img_no[idx], app.btl_chr_col_no[idx]);
			if(pal != 0)
			btl_mon_fbx_road(app, app.btl_chr_img_no[idx], pal, idx - app.btl_ply_max, area - 5);
			else
			btl_mon_fbx_road(app, app.btl_chr_img_no[idx], 13, idx - app.btl_ply_max, area - 5);
		}
		else if((app.btl_chr_flg2[idx] & (1<<22)) != 0)
		{
			if(btl_boss_tex_chg_emy_chk(app, app.btl_chr_img_no[idx], app.btl_chr_col_no[idx]) != 0)
			{
				// All three tint channels become 1 here because the g3d_col_set_chr call below
				// reads btl_chr_col for this enemy.
				app.btl_chr_col[idx,0] = 1;
				app.btl_chr_col[idx,1] = 1;
				app.btl_chr_col[idx,2] = 1;
				btl_mon_fbx_road(app, app.btl_chr_img_no[idx], 14, idx - app.btl_ply_max, area - 5);
			}
			else
			btl_mon_fbx_road(app, app.btl_chr_img_no[idx], app.btl_chr_col_no[idx], idx - app.btl_ply_max, area - 5);
		}
		else
		btl_mon_fbx_road(app, app.btl_chr_img_no[idx], app.btl_chr_col_no[idx], idx - app.btl_ply_max, area - 5);
		
		// When scr_hensu[317] is not 999, the generic "cha/S" shadow is loaded only if
		// shadow_use_flg is false. When it is 999, only images 12 and 13 get their own shadow
		// models.
		if(app.scr_hensu[317]!=999 && app.scr_hensu[317]!=999 && app.scr_hensu[317]!=999 )
		{
			if(app.shadow_use_flg == false)
			{
				GSYS.fbx_data_read((int)(56 + (idx - app.btl_ply_max)), "cha/S");
				GSYS.obj_parent_set((int)(9 + (idx - app.btl_ply_max)), (int)(56 + (idx - app.btl_ply_max)),"shadow");
			}
		}
		else if(app.btl_chr_img_no[idx] == 12)
		{				
			GSYS.fbx_data_read((int)(56 + (idx - app.btl_ply_max)), "mon/shadow0");
			GSYS.obj_parent_set((int)(9 + (idx - app.btl_ply_max)), (int)(56 + (idx - app.btl_ply_max)),"shadow");
		}
		else if(app.btl_chr_img_no[idx] == 13)
		{				
			GSYS.fbx_data_read((int)(56 + (idx - app.btl_ply_max)), "mon/shadow1");
			GSYS.obj_parent_set((int)(9 + (idx - app.btl_ply_max)), (int)(56 + (idx - app.btl_ply_max)),"shadow");
		}
		
		// Runs for every enemy, whatever branch chose the palette, so the tint is applied after
		// the model and shadow exist.
		g3d_col_set_chr(app,idx,app.btl_chr_col[idx,0],app.btl_chr_col[idx,1],app.btl_chr_col[idx,2],1.0f,0);			
		
		// Autoplay is turned off and the clip is stopped so that the layers can be set before Play
		// starts the idle clip below.
		if(GSYS.cobj_data_obj[9+(idx - app.btl_ply_max)] != null)
		{
			GSYS.cobj_data_obj[9+(idx - app.btl_ply_max)].GetComponent<Animation>().playAutomatically = false;
			GSYS.cobj_data_obj[9+(idx - app.btl_ply_max)].GetComponent<Animation>().Stop(anime_name_tbl[0]);
		}
		if(GSYS.cobj_data_obj[9+(idx - app.btl_ply_max)] != null)
		{
			// With 999 all seven clips take layers from the second table; otherwise only clips 0
			// to 5 are set, so clip 6 keeps its layer.
			if(app.scr_hensu[317]==999 || app.scr_hensu[317]==999 || app.scr_hensu[317]==999)
			{
				for(int k=0;k<7;k++)
				{
					GSYS.cobj_data_obj[9+(idx - app.btl_ply_max)].GetComponent<Animation>()[emy_anime_name_tbl[k]].layer	= emy_anime_layer_tbl2[k];	
				}
			}
			else
			{
				for(int k=0;k<6;k++)
				{
					GSYS.cobj_data_obj[9+(idx - app.btl_ply_max)].GetComponent<Animation>()[emy_anime_name_tbl[k]].layer	= emy_anime_layer_tbl[k];	
				}
					
			}
			// 16640 is bits 8 and 14; either one makes clips 2 and 3 share the layer of entry 1,
			// overriding the loop above.
			if((flg & 16640) != 0)
			{
				GSYS.cobj_data_obj[9+(idx - app.btl_ply_max)].GetComponent<Animation>()[emy_anime_name_tbl[2]].layer	= emy_anime_layer_tbl[1];
				GSYS.cobj_data_obj[9+(idx - app.btl_ply_max)].GetComponent<Animation>()[emy_anime_name_tbl[3]].layer	= emy_anime_layer_tbl[1];
			}
		}
		if(GSYS.cobj_data_obj[9+(idx - app.btl_ply_max)] != null)
		{
			GSYS.cobj_data_obj[9+(idx - app.btl_ply_max)].GetComponent<Animation>().Play(emy_anime_name_tbl[0]);
		}
		
		if(GSYS.cobj_data_obj[9+(idx - app.btl_ply_max)] != null)
		{
			AnimationState ani = GSYS.cobj_data_obj[9+(idx - app.btl_ply_max)].GetComponent<Animation>()[emy_anime_name_tbl[0]];
			// The start time is srnd(app) % 20 hundredths of a second; a result of 17 gives 0.17
			// s. Enemies sharing a model therefore start their idle clip out of step.
			ani.time = (float)(srnd(app) % 20) / 100.0f;
		}
	}
	
	/// <summary>
	/// Fills btl_chr_pos for players from the saved row setting and for enemies from their
	/// placement area.
	/// </summary>
	private void btl_chr_pos_set(GameLib app)
	{
		int i;
		// The row setting is read at scr_hensu[538 + member id], where the member id comes from
		// scr_hensu[269 + slot].
		for(i=0;i<app.btl_ply_max;i++)
		{
			if(app.scr_hensu[538 + app.scr_hensu[269 + i]] == 0)//後列
			app.btl_chr_pos[i] = 0;
			else //前列
			app.btl_chr_pos[i] = 1;
		}
		// An enemy slot whose btl_chr_ptn is negative is skipped and keeps its previous
		// btl_chr_pos. Areas up to 7 give 0, areas 8 to 10 give 1, and higher areas give 2.
		for(i=0;i<app.btl_emy_max;i++)
		{
			if(app.btl_chr_ptn[i] >= 0)
			{
				if(app.btl_chr_area[i + app.btl_ply_max] <= 7)
				app.btl_chr_pos[i + app.btl_ply_max] = 0;
				else if(app.btl_chr_area[i + app.btl_ply_max] <= 10)
				app.btl_chr_pos[i + app.btl_ply_max] = 1;
				else
				app.btl_chr_pos[i + app.btl_ply_max] = 2;
			}
		}
	}
	
	/// <summary>
	/// Call this before a battle's images are set up: it frees image slots 23 to 26 and marks them
	/// empty in mst_img_tbl, which btl_chr_img_set relies on. Images 17, 18, 32, 7 and 37 survive
	/// only when tougijyou_next_flg is nonzero.
	/// </summary>
	private void btl_chr_img_init(GameLib app)
	{
		if(app.tougijyou_next_flg == 0)
		{
			image_delete(app, 17);
			image_delete(app, 18);
			image_delete(app, 32);
			image_delete(app, 7);
			image_delete(app, 37);
		}
		
		int i;
		for(i=0;i<4;i++)
		{
			image_delete(app, 23 + i);
		}
		 
		for(i=0;i<4;i++)
		{
			app.mst_img_tbl[i] = -1;
		}
		
		for(i=0;i<6;i++)
		{
			// Objects 0 to 5 at or above the count in sys_save[43] are removed; lower slots are
			// left as they are.
			if(i >= app.sys_save[43])
			deleteGameObjectRec(0 + i);
			
			if(i < 6)
			{
				deleteGameObjectRec(15 + i);
				deleteGameObjectRec(21 + i*4);
				deleteGameObjectRec(22 + i*4);
				deleteGameObjectRec(23 + i*4);
				if(app.shadow_use_flg == false)
					deleteGameObjectRec(48 + i);
				
				deleteTexRec(100 + i);
				deleteTexRec(114 + i);
				deleteTexRec(119 + i);
			}
		}
		
		deleteGameObjectRec(8);
		if(app.shadow_use_flg == false)
		{
			deleteGameObjectRec(62);
			deleteGameObjectRec(63);
			deleteGameObjectRec(64);
		}
		
		// Enemy models 9 to 12, their shadows and textures are removed only while
		// btl_short_cut_num is below 16. With shadows in use, the shadows are removed only when
		// scr_hensu[317] is not 999.
		if(app.btl_short_cut_num < 16)
		{
			for(i=0;i<4;i++)
			{
				deleteGameObjectRec(9 + i);
				if(app.shadow_use_flg == false)
					deleteGameObjectRec(56 + i);
				else
				{
					if(app.scr_hensu[317]!=999 && app.scr_hensu[317]!=999 && app.scr_hensu[317]!=999 )
						deleteGameObjectRec(56 + i);
				}
				deleteTexRec(108 + i);
			}
		}
		
		
		deleteGameObjectRec(39);
		
		for(i=0;i<22;i++)
		app.btl_obj_ani_req[i] = null;
		
		// Each effect object is destroyed and its reference set to null, so later null checks see
		// an empty slot.
		for(i=0;i<9;i++)
		{
			if(app.btl_efe_obj_id_tag[i] != null)
			{
				Destroy(app.btl_efe_obj_id_tag[i]);
				app.btl_efe_obj_id_tag[i] = null;
			}
		}
		
		for(i=0;i<8;i++)
		{
			if(app.btl_efe_obj_id[i] != null)
			{
				Destroy(app.btl_efe_obj_id[i]);
				app.btl_efe_obj_id[i] = null;
			}
			if(app.btl_efe_obj_id_ijou[i] != null)
			{
				Destroy(app.btl_efe_obj_id_ijou[i]);
				app.btl_efe_obj_id_ijou[i] = null;
			}
			if(app.limit_efe_obj_id[i] != null)
			{
				Destroy(app.limit_efe_obj_id[i]);
				app.limit_efe_obj_id[i] = null;
			}
		}
		
		for(i=0;i<4;i++)
		{
			if(app.btl_efe_obj_id_emy[i] != null)
			{
				Destroy(app.btl_efe_obj_id_emy[i]);
				app.btl_efe_obj_id_emy[i] = null;
			}
		}
		keep_read_tex_name_reset();
		
		gobj2d_tbl[1].transform.localScale = new Vector3(1f,1f,1f);
		
	}
	
	
	/// <summary>
	/// Returns the image number for img_no: 17 for a negative number, 23 + i when slot i of
	/// mst_img_tbl already holds it, or a newly claimed free slot. Claiming a slot records img_no,
	/// zeroes its four all_ptn entries and returns 23 + i; -1 is returned when all four slots are
	/// taken.
	/// </summary>
	private short btl_chr_img_set(GameLib app, int img_no, int pal_flg, int idx)
	{
		int i;
		short val = -1;
		
		int btl_img_max = 4;
		int btl_img_ofs = 23;
		
		if(img_no < 0)
		{
			val = 17;
		}
		else
		{
				for(i = 0;i<btl_img_max;i++)
				{
					if(pal_flg == 0)
					{
						if(app.mst_img_tbl[i] == img_no)
						{
							break;
						}
					}
					else if(app.mst_img_tbl[i] == img_no)
					break;
				}
				
				// A nonzero pal_flg discards any match, so a new free slot is always claimed.
				if(pal_flg != 0)
				{
					i = btl_img_max;
				}
				
				// Example: pal_flg 0 and img_no 5 found in slot 2 gives 23 + 2 = 25.
				if(i < btl_img_max)//ある。2d画像テーブルから探したセルの番号が見つかった
				{
					val = (short)(btl_img_ofs + i + pal_flg * btl_img_max);
				}
				else
				{
					for(i = 0;i<btl_img_max;i++)
					{
						if(app.mst_img_tbl[i] < 0)
						{
							break;
						}
					}
					
					if(i < btl_img_max)
					{
						app.mst_img_tbl[i] = (short)img_no;
						
						// For slot 1, the zeroed entries are all_ptn[1868] to all_ptn[1871].
						app.all_ptn[(466+i*1) * 4 + 0] = 0;
						app.all_ptn[(466+i*1) * 4 + 1] = 0;
						app.all_ptn[(466+i*1) * 4 + 2] = 0;
						app.all_ptn[(466+i*1) * 4 + 3] = 0;
						
						val = (short)(btl_img_ofs + i);
					}
				}
		}
		
		return val;
	}
	
	/// <summary>
	/// Sets up a normal attack for the character in btl_act_que_tbl[0]: command 1, effect 13 and
	/// phase 4. It also sets bit 2 in that character's flags and adds 2 BP through ply_charge.
	/// </summary>
	private void btl_attack_dat_set(GameLib app)
	{
		int flg, targ;
		
		flg = targ = -1;
		
		int no = app.scr_hensu[269 + app.btl_act_que_tbl[0]];
		
		if(app.scr_hensu[514 + app.scr_hensu[269 + app.btl_act_que_tbl[0]]] >= 100)
		{
			flg = item_dat_tbl[app.scr_hensu[514 + no]][1];
		}
		
		app.skillIdxSta	= 0;
		app.startbtlaniTime	= (sbyte)(app.btlaniTime = (sbyte)(15));
		
		// A wait of 5 is used only when sys_save[22] is 1 and auto battle is off and was not just
		// toggled. Otherwise the animation time drops to 3, the wait is 0 and atk_auto_flg is set.
		if(app.btl_auto_flg_chg_chk_flg == false && app.sys_save[22] == 1 && app.btl_auto_flg == false)
		{
			app.atk_btl_wait = 5;
		}
		else
		{
			app.btlaniTime = 3;
			app.atk_btl_wait = 0;
			app.atk_auto_flg = true;
		}
		
		app.selBtl		= 4;
		
		app.btl_com_dat = (byte)(1);
		
		app.btl_effect = (byte)(13);
			
		app.btl_pha = (byte)(4);
		
		app.btl_chr_flg[app.btl_act_que_tbl[0]] |= 2;
		ply_charge(app, app.btl_act_que_tbl[0], 2);
	}
	
	/// <summary>
	/// s_idx indexes have_item_list, as filled by btl_item_list_set, and the chosen entry is the
	/// skill number stored for the actor in slot 0.
	/// </summary>
	private void btl_skill_use_dat_set(GameLib app, int s_idx,  int tag)//tag1だとスキルそのものが属性
	{
		app.btl_com_dat = (byte)(2);
		app.k_skl_idx = app.have_item_list[s_idx];
		app.skillIdxSta = app.have_item_list[s_idx];
		app.btl_chr_flg[app.btl_act_que_tbl[0]] |= 4;
		app.btl_chr_skill[app.btl_act_que_tbl[0]] = (short)app.k_skl_idx;
		
		app.btl_moji_flg |= 2048;
		
		app.btlaniTime = 12;
		
		app.moji_time = 11;
		
		app.btl_chr_skill_tag[app.btl_act_que_tbl[0]] = (sbyte)tag;
		
		app.btl_effect = (byte)(24);
		app.btl_pha = (byte)(4);
		
		int i;
		// i is the member id, not the queue slot, so the effect is stored in btl_efe_obj_id by
		// member.
		i = app.scr_hensu[269 + app.btl_act_que_tbl[0]];
		
		////////////////////////attack オブジェクト生成　エフェクトが　ｗａｉｔ　と　無い　ときは生成しないように
		if(skill_data_tbl[app.skillIdxSta][4] - 10 != 0)	//エフェクトがる場合
		{
			// The particle is created under this name and then looked up by name, so
			// btl_efe_obj_id[i] is null if efe_particle_set created nothing under it.
			string a_name = string.Format("efe_wait{0}", i);
			
			efe_pos_set(app, app.btl_act_que_tbl[0], 1);
			efe_particle_set(5, app.efe_pos[0] / 100.0f, app.efe_pos[1] / 100.0f, app.efe_pos[2] / 100.0f, 0, 1.0f, 1.0f, 0.0f,
		                 new Vector3(0.0f,0.0f,0.0f), new Vector3(0.0f,0.0f,0.0f), a_name);
			
			app.btl_efe_obj_id[i] = GameObject.Find(a_name);
		}
		else//エフェクトがない場合
		{
			// With no effect object, only non_pos_reset_flg is raised for later code.
			app.non_pos_reset_flg = true;
		}
	}
	
	/// <summary>
	/// Appends each held item (count in scr_hensu[1237], ids from scr_hensu[1238]) whose id is
	/// below no_max and whose item_dat_tbl[id][2] lies from efe_min to efe_max inclusive.
	/// have_item_list_max is not reset here, so new entries follow any already listed.
	/// </summary>
	private void btl_item_list_set(GameLib app, int no_max, int efe_min, int efe_max)
	{
		for( var i = 0 ; i < app.scr_hensu[1237] ; ++ i )//持っているアイテムの数だけ
		{
			if(app.scr_hensu[1238 + i] < no_max 
			&& item_dat_tbl[app.scr_hensu[1238 + i]][2] >= efe_min && item_dat_tbl[app.scr_hensu[1238 + i]][2] <= efe_max
			)
			{
				app.have_item_list[app.have_item_list_max++] = app.scr_hensu[1238 + i];
			}
		}
	}
	
	/// <summary>
	/// Draws the action bar: a half-filled rectangle, two end caps with the middle piece tiled
	/// between them, then one icon per living character placed by its time counter.
	/// </summary>
	private void que_tbl_move_draw(GameLib app)
	{
		int i, j, max, val;
		int stx, sty, wid, ofs, dat;
		int width = 0,height = 0;
		UnityEngine.Color tmp_col;
		
		int mon_n;
		
		int[] texd = new int[]
		{
			143, 144, 145, 146, 306,
		};
		
		stx = -screen_ofx;
		sty = 480+78 + screen_ofy;
		
		dat = 480+6;
		wid = dat + screen_ofx;
		
		tmp_col = req_col2;
		
		setColor(0);
		fillRect_half(stx + 4, sty + 6 - 4, wid - 8, 82, 50);
		
		req_col2 = tmp_col;
		
		dat = get_ptn_width(app, 345);
		val = get_ptn_width(app, 346);
		ofs = get_ptn_width(app, 347);
		
		draw_ptn_sub(app, 345, stx          , sty, 100, 100, 0);
		draw_ptn_sub(app, 346, stx + wid - val , sty, 100, 100, 0);
		
		width = wid - (dat + val);
		// This rounds up to whole tiles: a 486 px bar with 20 px caps and a 32 px middle piece
		// gives (446 + 31) / 32 = 14 tiles.
		width = (width + ofs - 1) / ofs;
		
		for(i = 0;i<width;i++)
		{
			draw_ptn_sub(app, 347, stx + dat + i*ofs, sty, 100, 100, 0);
		}
		
		
		// While a turn-through or copied actor is active, that character is put in slot 0 just for
		// drawing and restored afterwards.
		if(app.turn_through_chr != -1)//ターン貫通時のみ、ユニット位置記憶入れ替え
		{
			j = app.btl_act_que_tbl[0];
			app.btl_act_que_tbl[0] = app.turn_through_chr;
		}
		else if(app.active_copy_chr != -1)
		{
			j = app.btl_act_que_tbl[0];
			app.btl_act_que_tbl[0] = (short)app.active_copy_chr;
		}
		else
		j = 0;
		
		
		// An icon's x offset is (434 + screen_ofx) * counter / (btl_act_stn_time * 50), capped at
		// the bar end. With screen_ofx 0, a station time of 20 and a counter of 500, that is 434 *
		// 500 / 1000 = 217.
		max = app.btl_act_stn_time*50;
		height = app.btl_chr_max - 1;
		// Slots are drawn from last to first, so the actor in slot 0 is drawn on top.
		while(height >= 0)
		{
			if(app.btl_act_que_tbl[height] < app.btl_chr_max && app.btl_chr_hp[app.btl_act_que_tbl[height]] > 0)
			{
				dat = (478 + screen_ofx - 44)*app.btl_act_que_time_cnt[app.btl_act_que_tbl[height]]/max;
				
				if(dat > 478 + screen_ofx - 44)
				dat = 478 + screen_ofx - 44;
				
				// Players use the top row with an icon from texd by member id; enemies are drawn
				// 45 px lower with an attribute frame (147 + zoku - 1, or 149) and a monster icon.
				if(app.btl_act_que_tbl[height] < app.btl_ply_max)
				{
					draw_ptn(app, texd[app.scr_hensu[269 + app.btl_act_que_tbl[height]]], stx + dat + 5, sty + 4);
					
					if(((app.btl_chr_flg[app.btl_act_que_tbl[height]]) & 4) != 0)
					{
						if(height != 0)
						draw_ptn(app, 151, stx + dat + 4, sty + 3);
					}
				}
				else
				{
					mon_n = 100;
					if(app.btl_mst_zoku[ app.btl_act_que_tbl[height] - app.btl_ply_max ] != 0)
					{
						draw_ptn(app, 147 + app.btl_mst_zoku[ app.btl_act_que_tbl[height] - app.btl_ply_max ] - 1, stx + dat + 5, sty + 4 + 30 + 15);
					}
					else
					draw_ptn(app, 149, stx + dat + 5, sty + 4 + 30 + 15);
					
					if(app.btl_emy_no[ app.btl_act_que_tbl[height] - app.btl_ply_max ] >= 999 && app.btl_emy_no[ app.btl_act_que_tbl[height] - app.btl_ply_max ] < 1005 
						&& app.btl_chr_agl[app.btl_act_que_tbl[height]] != 0)
					draw_ptn_sub(app, mon_icon_tbl[(int)app.btl_chr_img_no[app.btl_act_que_tbl[height]]]+1, stx + dat + 5 + 6, sty + 5 + 30 + 2 + 15, mon_n, mon_n, 0);
					else if((app.monster_dat_tbl[app.btl_act_que_tbl[height] - app.btl_ply_max][21]&8)!=0)
					draw_ptn_sub(app, 168, stx + dat + 5 + 10, sty + 4 + 30 + 2 + 15, mon_n, mon_n, 0);
					else
					draw_ptn_sub(app, mon_icon_tbl[(int)app.btl_chr_img_no[app.btl_act_que_tbl[height]]], stx + dat + 5 + 6, sty + 5 + 30 + 2 + 15, mon_n, mon_n, 0);
					
					if(((app.btl_chr_flg[app.btl_act_que_tbl[height]]) & 4) != 0)
					{
						if(height != 0)
						draw_ptn(app, 151, stx + dat + 4, sty + 3 + 30 + 15);
					}
				}
			}
			height--;
		}
		
		if(app.turn_through_chr != -1 || app.active_copy_chr != -1)//入れ替えた記憶位置を、戻す
		{
			app.btl_act_que_tbl[0] = (short)j;
		}
		
		// In phase 2, an enemy being chosen as a target is drawn at its own counter position. Its
		// marker blinks, visible for 6 frames of every 12.
		if(app.btl_pha == 2 && app.com_set_selUse != -1 && ((app.btl_chr_flg[app.btl_act_que_tbl[0]] & 4) == 0))//敵選択の予備　てんめつ
		{
			dat = (478 + screen_ofx - 44)*app.btl_act_que_time_cnt[app.com_set_selUse + app.btl_ply_max]/max;

			if(dat > 478 + screen_ofx - 44)
			dat = 478 + screen_ofx - 44;
			
			mon_n = 100;
			
			if(app.btl_mst_zoku[ app.com_set_selUse ] != 0)
			{
				draw_ptn(app, 147 + app.btl_mst_zoku[ app.com_set_selUse ] - 1, stx + dat + 5, sty + 4 + 30 + 15);
			}
			else
			draw_ptn(app, 149, stx + dat + 5, sty + 4 + 30 + 15);
			
			if(app.btl_emy_no[ app.com_set_selUse ] >= 999 && app.btl_emy_no[ app.com_set_selUse ] < 1005 
				&& app.btl_chr_agl[app.com_set_selUse + app.btl_ply_max] != 0)
			draw_ptn_sub(app, mon_icon_tbl[app.btl_chr_img_no[app.com_set_selUse + app.btl_ply_max]]+1, stx + dat + 5 + 6, sty + 5 + 30 + 2 + 15, mon_n, mon_n, 0);
			else
			draw_ptn_sub(app, mon_icon_tbl[app.btl_chr_img_no[app.com_set_selUse + app.btl_ply_max]], stx + dat + 5 + 6, sty + 5 + 30 + 2 + 15, mon_n, mon_n, 0);
			
			if((app.sysTim % 12) < 6)
			draw_ptn(app, 152, stx + dat + 4, sty + 3 + 30 + 15);
			
		}
		else if((app.btl_pha == 7 || app.btl_pha == 6 || app.btl_pha == 4) )
		{
			if(app.turn_through_chr != -1)//ターン貫通時のみ、ユニット位置記憶入れ替え
			{
				j = app.btl_act_que_tbl[0];
				app.btl_act_que_tbl[0] = app.turn_through_chr;
			}
			else if(app.active_copy_chr != -1)
			{
				j = app.btl_act_que_tbl[0];
				app.btl_act_que_tbl[0] = (short)app.active_copy_chr;
			}
			
			if(app.Attack_Target != -1)
			{
				height = app.btl_chr_max - app.btl_chr_death - 1;
				while(height >= 0)
				{
					for(i = 0;i<4000;i++)
					{
						if(app.btl_act_que_tbl[height] == app.btl_tag_set_tbl[i])
						break;
					}
					
					if(i < 4000)
					{
						dat = (478 + screen_ofx - 44)*app.btl_act_que_time_cnt[app.btl_act_que_tbl[height]]/max;
						
						if(dat > 478 + screen_ofx - 44)
						dat = 478 + screen_ofx - 44;
						
						if(app.btl_act_que_tbl[height] < app.btl_ply_max)
						{
							draw_ptn(app, texd[app.scr_hensu[269 + app.btl_act_que_tbl[height]]], stx + dat + 5, sty + 4);
							
							if((app.sysTim % 12) < 6)
							draw_ptn(app, 152, stx + dat + 4, sty + 3);
						}
						else
						{
							mon_n = 100;
							if(app.btl_mst_zoku[ app.btl_act_que_tbl[height] - app.btl_ply_max ] != 0)
							{
								draw_ptn(app, 147 + app.btl_mst_zoku[ app.btl_act_que_tbl[height] - app.btl_ply_max ] - 1, stx + dat + 5, sty + 4 + 30 + 15);
							}
							else
							draw_ptn(app, 149, stx + dat + 5, sty + 4 + 30 + 15);
							
							if(app.btl_emy_no[ app.btl_act_que_tbl[height] - app.btl_ply_max ] >= 999 && app.btl_emy_no[ app.btl_act_que_tbl[height] - app.btl_ply_max ] < 1005 
								&& app.btl_chr_agl[app.btl_act_que_tbl[height]] != 0)
							draw_ptn_sub(app, mon_icon_tbl[(int)app.btl_chr_img_no[app.btl_act_que_tbl[height]]]+1, stx + dat + 5 + 6, sty + 5 + 30 + 2 + 15, mon_n, mon_n, 0);
							else if((app.monster_dat_tbl[app.btl_act_que_tbl[height] - app.btl_ply_max][21]&8)!=0)
							draw_ptn_sub(app, 168, stx + dat + 5 + 10, sty + 4 + 30 + 2 + 15, mon_n, mon_n, 0);
							else
							draw_ptn_sub(app, mon_icon_tbl[(int)app.btl_chr_img_no[app.btl_act_que_tbl[height]]], stx + dat + 5 + 6, sty + 5 + 30 + 2 + 15, mon_n, mon_n, 0);
							
							if((app.sysTim % 12) < 6)
							draw_ptn(app, 152, stx + dat + 4, sty + 3 + 30 + 15);
						}
					}
					height--;
				}
			}
			
			if(app.turn_through_chr != -1 || app.active_copy_chr != -1)//入れ替えた記憶位置を、戻す
			{
				app.btl_act_que_tbl[0] = (short)j;
			}
		}
	}
	
	/// <summary>
	/// Advances time until someone may act; it runs only while no actor is chosen and
	/// kakure_end_flg is false.
	/// </summary>
	private void que_tbl_move_chk(GameLib app)
	{
		int t, i = 0;
		int mul, tim;
		bool flg = false;
		
		if(app.act_chr_flg == false && app.kakure_end_flg == false)
		{
			while(true)
			{
				flg = act_que_time_cnt_zero_chk(app);
				
				if(flg == false)
				{
					for(t = 0;t<app.btl_chr_max;t++)
					{
						if(app.btl_chr_hp[t] > 0 && (app.btl_chr_flg[t] & (1<<24)) == 0)
						{
							// Effective speed: agl 50, agl2 0 and bonuses totalling 20 give 50 +
							// 50*20/100 = 60 before the near-death term. Flag bit 29 then adds
							// 60%, else bit 27 doubles it; leader effect 8 adds 15% for enemies,
							// and flag2 bit 31 doubles again.
							mul = app.btl_chr_agl[t] + app.btl_chr_agl2[t] + app.btl_chr_agl[t] * (app.btl_chr_add_agl[t] + app.btl_chr_add_agl2[t]) / 100 + hinshi_param_get(app, t, app.btl_chr_agl[t]);
							
							if((app.btl_chr_flg[t] & (1<<29)) != 0)
							mul += mul*6/10;
							else if((app.btl_chr_flg[t] & (1<<27)) != 0)
							mul += mul;
							
							if(app.leader_kouka == 8 && t >= app.btl_ply_max)
							mul += mul*15/100;
							
							if((app.btl_chr_flg2[t] & (1<<31)) != 0)
							{
								mul += mul;
							}
							
							// Counters stop at 0; the character reaching 0 becomes the actor
							// through act_que_time_cnt_zero_chk.
							app.btl_act_que_time_cnt[t] -= mul;
							
							if(app.btl_act_que_time_cnt[t] <= 0)
							app.btl_act_que_time_cnt[t] = 0;
						}
					}
					
					// Character 11's speed also fills taihou_hit_per, kept in units of 65535 per
					// percent. With a station time of 20 and speed 10, tim is 100 and each tick
					// adds 65535*20/100 = 13107, capped at 65535*100.
					if(app.scr_hensu[20] >= 75 && app.taihou_hit_per/65535 < 100)
					{
						mul = app.btl_chr_agl[11] + app.btl_chr_agl2[11] + app.btl_chr_agl[11] * (app.btl_chr_add_agl[11] + app.btl_chr_add_agl2[11]) / 100;
						
						if(mul == 0)
						mul = 1;
						
						tim = app.btl_act_stn_time*50/mul;
								
						tim = (65535*20) / tim;
								
						app.taihou_hit_per += tim;
						if(app.taihou_hit_per > (65535*100))
						app.taihou_hit_per = (65535*100);
					}
					
					act_que_time_cnt_zero_chk(app);
					
				}
				
				que_tbl_reset(app);
				
				// Without auto battle, one tick is done per call; in auto battle the loop runs
				// until an actor exists, for at most 201 passes, after which an actor is forced.
				if(app.act_chr_flg != false || flg || app.btl_auto_flg == false)
				break;
				
				if(++i > 200)
				{
					app.act_chr_flg = true;
					break;
				}
			}
		}
	}
	
	/// <summary>
	/// Finds the lowest-index living character whose counter is at or below 0, clamps it to 0,
	/// re-sorts the queue and marks an actor chosen. It returns false if there is none.
	/// </summary>
	private bool act_que_time_cnt_zero_chk(GameLib app)
	{
		int i;
		bool bl = false;
		
		for(i = 0;i<app.btl_chr_max;i++)
		{
			if(app.btl_chr_hp[i] > 0 && app.btl_act_que_time_cnt[i] <= 0)
			{
				app.btl_act_que_time_cnt[i] = 0;
				que_tbl_reset(app);
				app.act_chr_flg = true;
				
				bl = true;
				break;
			}
		}
		
		return bl;
	}
	
	/// <summary>
	/// Insertion-sorts the living characters by ascending counter into btl_act_que_tbl; slots past
	/// the living count keep their old values, and slot 0 stays -1 when nobody is alive.
	/// </summary>
	private void que_tbl_reset(GameLib app)
	{
		if(app.scr_btl_wait_idx != -1 && app.btl_tut_flg != 0)//wait前の移動しないティーチにひっかけるため
		{
			return;
		}
		
		int v, t;
		int max = 0 + 1;
		
		app.btl_act_que_tbl[0] = -1;
		
		for(v = 0;v<app.btl_chr_max;v++)
		{
			if(app.btl_chr_hp[v] > 0)
			{
				if(app.btl_act_que_tbl[0] == -1)
				{
					app.btl_act_que_tbl[0] = (short)v;
				}
				else
				{
					for(t = max - 1;t>=0;t--)
					{
						// Equal counters stop the shift, so the lower index stays ahead. Counters
						// 300, 100, 300 for characters 0, 1, 2 give the order 1, 0, 2.
						if(app.btl_act_que_time_cnt[app.btl_act_que_tbl[t]] == app.btl_act_que_time_cnt[v])
						{
							break;
						}
						else if(app.btl_act_que_time_cnt[app.btl_act_que_tbl[t]] > app.btl_act_que_time_cnt[v])
						{
							app.btl_act_que_tbl[t + 1] = app.btl_act_que_tbl[t];
						}
						else
						break;
					}
					
					app.btl_act_que_tbl[t + 1] = (short)v;
					
					max++;
				}
			}
		}
	}

	// Adds add (negative to spend) to the BP gauge of the member in slot idx, scr_hensu[800 + chr],
	// kept between 0 and its maximum scr_hensu[792 + chr] and mirrored in btl_chr_bp_write.
	private void ply_charge(GameLib app, int idx, int add)
	{
		// Enemy slots and negative indices are ignored, so only party members gain or spend BP.
		if(idx < 0 || idx >= app.btl_ply_max)
		{
			return;
		}
		int chr = app.scr_hensu[269 + idx];
		int bp = app.scr_hensu[800 + chr] + add;
		// The maximum is applied before the floor, so a negative maximum still ends at 0; 3 BP
		// with a maximum of 5 and add 2 gives 5.
		if(bp > app.scr_hensu[792 + chr])
		{
			bp = app.scr_hensu[792 + chr];
		}
		if(bp < 0)
		{
			bp = 0;
		}
		app.scr_hensu[800 + chr] = (short)bp;
		app.btl_chr_bp_write[idx] = bp;
	}
}
