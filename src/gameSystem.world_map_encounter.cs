using UnityEngine;
using UnityEngine.UI;

using UnityEngine.SceneManagement;
#if UNITY_EDITOR || UNITY_IOS || UNITY_ANDROID || UNITY_WSA
#endif
#if UNITY_WEBGL
#else
#endif

//ゲームのメイン処理クラス
public partial class gameSystem
{
	private const int	SYSTEM_FONT_DEF = KEY_DIR_10;	// the size paint_sub sets each frame
	private const int	SYSTEM_FONT_SIZE = KEY_DIR_10;	// the code fixes no other size for its list
	private enum eWorldPointTbl { eWORLD_IDX = 2, eCOLOR, eDISP }	// world_point_tbl columns after the point's x and y
	private int	keyitem_dat_max;
	private int[][]	map_floor_tbl						= {new int[] {1}};	// placeholder: place 1 is numbered as floor 1 (its one scroll rectangle)
	private int[][]	map_jump_pos_tbl						= {};
	private int[][]	map_mon_png_tbl						= {new int[] {-1}, new int[] {-1}, new int[] {-1}, new int[] {-1}, new int[] {-1}, new int[] {-1}, new int[] {-1}, new int[] {-1}, new int[] {-1}, new int[] {-1}, new int[] {-1}, new int[] {-1}, new int[] {-1}, new int[] {-1}, new int[] {-1}, new int[] {-1}, new int[] {-1}, new int[] {-1}, new int[] {-1}, new int[] {-1}, new int[] {-1}, new int[] {-1}, new int[] {-1}, new int[] {-1}, new int[] {-1}, new int[] {-1}, new int[] {-1}, new int[] {-1}, new int[] {-1}, new int[] {-1}};	// placeholder: no field monster sheets (areas 0-29)
	private short[][]	map_monster_group_tbl				= {new short[] {0}};	// placeholder: map monster group 0 fights monster_group_tbl row 0
	private int[][]	map_pos_tbl							= System.Linq.Enumerable.ToArray(System.Linq.Enumerable.Repeat(new int[] {0, 0}, 29));	// placeholder: the world map cell (0, 0) for map names 1-29 (the arena's exit warps to name 20)
	private string[]	map_str								= new string[42] { "", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "最初のマップ", "次のマップ", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "" };	// placeholder: the map names are unknown (index scr_hensu[260]; an empty save slot shows [41]); rows 20 and 21 name the two placeholder maps
	private string[]	mini_map_str							= {};
	private int[]	point_col_tb							= {};
	private string[]	seisoku_point_name					= {};
	private int[,]	seisoku_point_tbl					= new int[0,0];
	private int[,]	world_point_str_pos_tbl				= new int[0,0];
	private int[][]	world_point_tbl						= {};
	private int[,]	world_ptn_enc_tbl					= new int[0,0];
    private void world_map_show(GameLib app)
	{
		int loop1, loop2, loop3;
		int view_x = 75;
		int view_y = 94 + 25;
		int bgm_loop_count = 0;
		int wrld_off_x=20;
		int wrld_off_y=22;
		string[] world_map_text = { "現在地","目的地","街・拠点","ダンジョン" };
		float fKeisuX, fKeisuZ;
		int fOffX = 0, fOffZ = 0;
		int world_num;
		int draw_xx, draw_yy;
		int menu_cnt_back;

		fKeisuX = fKeisuZ = 1.0f;

		int[] wrld_img_x_tbl = new int[] { 0x9b, 0x9d, 0xce,0xcf };
		int[,] wrld_img_y_tbl = new int[,] {{0x5f,0x254}, { 0x131,0x258 }, {0x1fe,0x25b},{0x2c6,0x25b} };

		int[] wrld_img_x_tbl2 = new int[] { 140, 340, 540, 740 };

		world_num = get_now_world(app);
		if (app.zukan_jump_flg != 0)
		{
			world_num = app.zukan_jump_flg - 1;
		}


		menu_cnt_back = 100;
		////メニュー開
		if ((app.mnuFlg & (long)GameLib.MnuFlag.WorldMap) != 0 || app.zukan_jump_flg!=0)
		{
			draw_menu_back(app);
		}
		else
		{
			draw_menu_back(app);

			bgm_loop_count = 0;

		}

		fKeisuX = 0.0496f;
		fKeisuZ = 0.0496f;

		if ((app.mnuFlg & (long)GameLib.MnuFlag.WorldMap) == 0)
		{
			SprReqSub(shared_data.all_img[1], view_x - 1, view_y, -1, -1, -1, -1, 0, 0, 100, 100, 0, -1, 0, menu_cnt_back, 100);
		}
		else
		{
			SprReqSub(shared_data.all_img[1], 140, 6, -1, -1, -1, -1, 0, 0, 80, 80, 0, -1, 0, menu_cnt_back, 100);
			fOffX = 140 - 75;
			fOffZ = 5;
		}

		//ウインドウ表示
		if ((app.mnuFlg & (long)GameLib.MnuFlag.WorldMap) == 0)
		{
			window_draw(app, 6, 8, 948, 102, 4, 1, 100);

			__setColor(app, 0xFFFFFF);//色をセット
			setShadowColor( app, 0);
			if (app.zukan_jump_flg == 0)
			{
				if (app.scr_hensu[765] >= 0)
				{

					for (loop1 = 0; loop1 < quest_setumei_tbl[app.scr_hensu[765]].Length; loop1++)
					{
						drawString_sub(app, get_quest_setumei_chg(app, quest_setumei_tbl[app.scr_hensu[765]][loop1]), 480, 0x22 + loop1 * 0x10, 9);
					}
				}
			}
			else
			{
				if (app.monster_dat_tbl[0][5] != -1)
				{
					drawString_sub(app, seisoku_point_name[app.monster_dat_tbl[0][5]], 480, 65, 9);
				}
			}
		}
		__setColor(app, 0xf1e1c7);//色をセット
		setShadowColor( app, 0);

		////ワールドマップ表示
		///
		int size_world = world_point_tbl.Length;
		if ((app.mnuFlg & (long)GameLib.MnuFlag.WorldMap) == 0)
		{

			for (loop1 = 0; loop1 < size_world; loop1++)
			{

				if (world_point_tbl[loop1][0] >= 0 && world_point_tbl[loop1][1] >= 0 && world_num == world_point_tbl[loop1][(int)eWorldPointTbl.eWORLD_IDX] &&
					sint_bit_get(app, app.scr_hensu, 312, 3, loop1+1) != 0)
				{
					draw_xx = map_jump_pos_tbl[loop1][0] * 60;
					draw_yy = map_jump_pos_tbl[loop1][1] * 60;

					draw_xx = (int)((draw_xx - 600 + 30) * fKeisuX + 130 + fOffX);
					draw_yy = (int)((draw_yy - 600 + 30) * fKeisuZ + 122 + fOffZ);

					if (world_point_tbl[loop1][(int)eWorldPointTbl.eCOLOR] >= 0)
					{
						draw_ptn(app, point_col_tb[world_point_tbl[loop1][(int)eWorldPointTbl.eCOLOR]],
							draw_xx - get_ptn_width(app, point_col_tb[world_point_tbl[loop1][(int)eWorldPointTbl.eCOLOR]]) / 2,
							draw_yy - get_ptn_height(app, point_col_tb[world_point_tbl[loop1][(int)eWorldPointTbl.eCOLOR]]) / 2);
					}
				}
			}

			for (loop1 = 0; loop1 < size_world; loop1++)
			{

			if (world_point_tbl[loop1][0] >= 0 && world_point_tbl[loop1][1] >= 0 && world_num == world_point_tbl[loop1][(int)eWorldPointTbl.eWORLD_IDX] &&
				sint_bit_get(app, app.scr_hensu, 312, 3, loop1 + 1) != 0)
			{
					draw_xx = map_jump_pos_tbl[loop1][0] * 60;
					draw_yy = map_jump_pos_tbl[loop1][1] * 60;

					draw_xx = (int)((draw_xx - 600 + 30) * fKeisuX+130+fOffX);
					draw_yy = (int)((draw_yy - 600 + 30) * fKeisuZ + 122+fOffZ);

					if (world_point_tbl[loop1][(int)eWorldPointTbl.eDISP] != 0)
					{
						drawString_sub(app, mini_map_str[loop1],
							draw_xx + world_point_str_pos_tbl[loop1, 0],
							draw_yy + world_point_str_pos_tbl[loop1, 1],
							9);
					}
				}
			}
		}
		else
		{
			///場所移動
			dram_area_set(0, 330 , 370, 280,  330, 400, 362);
			 dram_roll_item_draw(app, 0, 330,370, ref app.menu_idx_start, 0, 0 );	//アイテムの描画
			setFont(0, SYSTEM_FONT_SIZE);

			loop1 = 0;
			for (; loop1 < app.mnuMax; loop1++)
			{

				draw_xx = map_jump_pos_tbl[app.shop_item_list[loop1]][0] * 60;
				draw_yy = map_jump_pos_tbl[app.shop_item_list[loop1]][1] * 60;

				draw_xx = (int)((draw_xx - 600 + 30) * fKeisuX + (int)(130*fKeisuX) + fOffX);
				draw_yy = (int)((draw_yy - 600 + 30) * fKeisuZ + (int)(122*fKeisuZ) +fOffZ);

				draw_xx =(int)(wrld_off_x +75 + draw_xx*80/100);
				draw_yy = (int)((draw_yy+(( 94) - ( wrld_off_y)) )*80/100 + wrld_off_y);

				loop2 = 100;
				if (app.shop_item_list[loop1] == app.shop_item_list[app.selOpt] && drag_button_stat_chk(0) == 0)
				{
					loop2 = icade_col_par_get();
				}

				if (world_point_tbl[app.shop_item_list[loop1]][(int)eWorldPointTbl.eCOLOR] >= 0)
				{
					draw_ptn_sub2(app, point_col_tb[world_point_tbl[app.shop_item_list[loop1]][(int)eWorldPointTbl.eCOLOR]],
						draw_xx - get_ptn_width(app, point_col_tb[world_point_tbl[app.shop_item_list[loop1]][(int)eWorldPointTbl.eCOLOR]])*80/100 / 2,
						draw_yy - get_ptn_height(app, point_col_tb[world_point_tbl[app.shop_item_list[loop1]][(int)eWorldPointTbl.eCOLOR]])*80/100 / 2
						, 80,80, 0

						, 100, loop2, 0, 0, 0, 0, 0, 0
						);

					if (world_point_tbl[app.shop_item_list[loop1]][(int)eWorldPointTbl.eDISP] != 0)
					{
						drawString_sub(app, mini_map_str[app.shop_item_list[loop1]],
							draw_xx + world_point_str_pos_tbl[app.shop_item_list[loop1], 2]*0/100,
							draw_yy + world_point_str_pos_tbl[app.shop_item_list[loop1], 3] * 80/100,
							5);
					}
				}
			}

			setFont(0, SYSTEM_FONT_DEF);

		}
		////ルーラの場所取得
		////
		if ((app.mnuFlg & (long)GameLib.MnuFlag.WorldMap) == 0)
		{
			if (app.zukan_jump_flg == 0 && world_flg_ride_map_get(app, 1) != 0)
			{
				if (app.scr_flg[703] != 1)
				{

					draw_xx = (short)(0 + (world_ride_pos_get(app, 0, 0) - 360) * app.map_scale_f + view_x + wrld_off_x);

					draw_yy = (short)(0 + (world_ride_pos_get(app, 0, 1) - 360) * app.map_scale_f2 + view_y + wrld_off_y);

					draw_ptn(app, 156, draw_xx - get_ptn_width(app, 156) / 2, draw_yy - get_ptn_height(app, 156) / 2);
				}
			}

			if (app.zukan_jump_flg == 0 && world_flg_ride_map_get(app, 2) != 0)
			{
				if (app.scr_flg[703] != 2)
				{
					draw_xx = (short)(0 + (world_ride_pos_get(app, 1, 0) - 360) * app.map_scale_f + view_x + wrld_off_x);

					draw_yy = (short)(0 + (world_ride_pos_get(app, 1, 1) - 360) * app.map_scale_f2 + view_y + wrld_off_y);

					draw_ptn(app, 196, draw_xx - get_ptn_width(app, 196) / 2, draw_yy - get_ptn_height(app, 196) / 2);
				}
			}

			///自分の場所表示
			if (app.zukan_jump_flg == 0 && app.scr_hensu[251] != -1 && app.scr_hensu[252] != -1)
			{
				draw_xx = (int)((app.scr_hensu[251] - 600 + 30) * fKeisuX + 128 + fOffX);
				draw_yy = (int)((app.scr_hensu[252] - 600 + 30) * fKeisuZ + 120 + fOffZ);
				draw_ptn(app, 155, draw_xx - get_ptn_width(app, 155) / 2, draw_yy - get_ptn_height(app, 155) / 2);
			}

			///ワールドマップ上の場所
			///
			if (app.zukan_jump_flg == 0 && app.scr_hensu[258] >= 0 && app.scr_hensu[258] < size_world &&
				world_num == world_point_tbl[app.scr_hensu[258]][(int)eWorldPointTbl.eWORLD_IDX])
			{
					draw_xx = map_jump_pos_tbl[app.scr_hensu[258]][0] * 60;
					draw_yy = map_jump_pos_tbl[app.scr_hensu[258]][1] * 60;

					draw_xx = (int)((draw_xx - 600 + 30) * fKeisuX + 130 + fOffX);
					draw_yy = (int)((draw_yy - 600 + 30) * fKeisuZ + 122 + fOffZ);

				loop1 = (157 + (app.sysTim / 3 % 3));
				draw_ptn(app, loop1, 0 + draw_xx - get_ptn_width(app, loop1) / 2, 0 + draw_yy - get_ptn_height(app, loop1) / 2);
			}

			if (app.zukan_jump_flg == 0 && app.scr_hensu[619] != 0 )
			{

				draw_xx = world_point_tbl[31][0] + view_x + wrld_off_x;
				draw_yy = world_point_tbl[31][1] + view_y + wrld_off_y;

				loop1 = 157 + (app.sysTim / 3 % 3);
				draw_ptn(app, loop1, 0 + draw_xx - get_ptn_width(app, loop1) / 2, 0 + draw_yy - get_ptn_height(app, loop1) / 2);
			}
		}
		else
		//場所移動
		if ((app.mnuFlg &  (long)GameLib.MnuFlag.WorldMap) != 0)
		{
			if (app.genFlg != 0)
			{
				string[] msg_str_tbl2 = new string[2];
				msg_str_tbl2[0] = string.Format(menu_sel_str_tbl[1][0], mini_map_str[app.shop_item_list[app.selOpt]]);
				msg_str_tbl2[1] = menu_sel_str_tbl[1][1];
				fillRectRGB(0, 0, 960, 640, 2130706432, 0, 1);
				sel_window_draw(app, 8, 0xcd, msg_str_tbl2, menu_sel_ans_str_tbl[1], 2, app.selAsk, 14, 0);
			}
		}
		if (app.zukan_jump_flg != 0 && app.monster_dat_tbl[0][5] != -1)
		{
			draw_xx = (int)(0 + seisoku_point_tbl[app.monster_dat_tbl[0][5], 0] + view_x + wrld_off_x);
			draw_yy =(int)( 0 + seisoku_point_tbl[app.monster_dat_tbl[0][5], 1] + view_y + wrld_off_y);


			shared_data.alpha_mode = 0;
			drawCircleHalf(app.genFlg, app.genFlg, 0 + draw_xx, 0 + draw_yy, 0
				, 0xffffff, 0, 360);
			i3d_flush(app);
			app.genFlg += 2;
			if (app.genFlg > 16)
			{
				app.genFlg = 0;
			}
		}

		///ロード中状態の場合は表示しない
		///
		if (app.scr_hensu[299] <= 0)
		{
			///場所移動していない時だけ表示する

			if (app.selMnu == 0)
			{
				///ロード中状態の場合は表示しない
				///
				if (app.scr_hensu[299] <= 0)
				{
					loop1 = 0x52;
				}
				else
				{
					loop1 = 0x52;
				}
				loop2 = 14;
				loop3 = 100;
				if (app.sys_save[13] != 0)
				{
					loop3 = icade_col_par_get();
				}

				if (app.selOdr == -1)
				{
					loop2 = 0;
					loop3 = 50;
				}

				draw_menu_icon_button(app, loop1, 860, 0x0a, 100, loop2, 100, loop3, 0, 0, 0, 0);
			}
			else
			{
				if (app.selOdr == 1)
				{
					fillRectRGB(0, 0, 960, 640, 2130706432, 0, 1);
					sel_window_draw(app, 0, 0xcd, menu_sel_str_tbl[0], menu_sel_ans_str_tbl[0], 2, app.selAsk, 14, 0);
				}
			}
		}
	}

	private void set_map_pos(GameLib app, int worp_num)
	{
		if (worp_num <= 0)
		{
			return;
		}
		app.scr_hensu[251] = (short)(map_pos_tbl[worp_num - 1][0] * 60);
		app.scr_hensu[252] = (short)(map_pos_tbl[worp_num - 1][1] * 60);
	}


	private void encounter_init(GameLib app)
	{
		app.encounter_init_flg = 0;

		if (app.enco_chk_flg == 1)
		{
			app.enco_chk_flg = 0;
		}
		app.scr_hensu[1106] = 0;
		app.scr_hensu[1092] = 0;
		app.scr_hensu[310] = 0;
	}

	///敵情報エンカウント用
	private void encounter_chk(GameLib app)
	{
		int loop1, yy, yy_work = 1;
		int chk;
		int group, loop3;
		int xx, yy_para;
		int cel_para = 8;
		int move_flg = 0;
		int enc_hit = 0;


		if ( app.scr_hensu[3]!= 0)
		{
			return;
		}

		///ロード中状態の場合は表示しない
		///

		if (app.scr_hensu[299] <= 0)
		{
			xx = app.gchr_x[app.plyIdx]/60;
			yy = app.gchr_y[app.plyIdx] / 60;

			yy_para = (int)(app.map_data_put[xx][yy] & 0xffff);
			loop1 = 0;
			for (loop1 = 0; loop1 < world_ptn_enc_tbl.GetLength(0); loop1++)
			{
				if (yy_para >= world_ptn_enc_tbl[loop1, 0] &&
					yy_para <= world_ptn_enc_tbl[loop1, 1])
				{
					cel_para += world_ptn_enc_tbl[loop1, 2];
					break;
				}
			}
		}
		loop1 = 0;

		if (app.sys_save[23] == 1)
		{
			cel_para /= 2;
			if (cel_para == 0)
			{
				cel_para = 1;
			}
		}
		else
		if (app.sys_save[23] == 3)
		{
			cel_para = cel_para * 2;
		}

		yy = encount_off_chk(app);
		////敵が出ない場合
		if (yy == 0 && app.scr_msg_wait == 0 && app.chr_mov_flg == 0 &&
			app.map_emy_flg != 0 && app.scr_flg[703] != 2 && app.scr_flg[703] != 5)
		{
			if ( app.ply_old_x != app.gchr_x[app.plyIdx] && app.ply_old_y != app.gchr_y[app.plyIdx])
			{
				move_flg=1;
			}
			else
			{
				move_flg=0;
			}

			app.enco_chk_flg = 1;

			loop1 = (int)(gctrl_chr_idx_search(app, app.plyIdx, app.gchr_x[app.plyIdx], app.gchr_y[app.plyIdx], 4));
			chk = 0;
			if (loop1 >= 0)
			{
				chk = 1;
			}
			if (chk == 0)
			{
				///敵状態更新
				loop1 = (int)(app.gchr_x[app.plyIdx] / app.map_cel_size);
				yy = (int)(app.gchr_y[app.plyIdx] / app.map_cel_size);

				if (monster_group_get(app, loop1, yy) < 0 && (app.scr_flg[703] != 1))
				{
					chk = 2;

					yy = 1;
					if (move_flg == 1)
					{
						xx = (int)((app.gchr_x[app.plyIdx] - app.ply_old_x) / (60 / cel_move_cnt));
						if (xx < 0)
						{
							xx *= -1;
						}
						else
						if (xx == 0)
						{
							xx = 1;
						}

						yy_para = (int)((app.gchr_y[app.plyIdx] - app.ply_old_y) / (60 / cel_move_cnt));
						if (yy_para < 0)
						{
							yy_para *= -1;
						}
						else
						if (yy_para == 0)
						{
							yy_para = 1;
						}

						yy = xx + yy_para;
					}

					if (app.scr_flg[622]<98)
					{
						yy_work = 0;
						for (loop1 = 0; loop1 < yy; loop1++)
						{
							app.scr_flg[622]++;
							yy_work++;
						}
					}
					else
					{
						yy_work = yy;
					}
				}

				if (chk == 0)
				{
					app.scr_flg[622]=0;

					if (app.debBtlFlg == 0)
					{
						loop1 = 0;
						yy = 0;
						yy_para = 1;
						if (move_flg == 1)
						{
							xx = (int)((app.gchr_x[app.plyIdx] - app.ply_old_x) / (60 / cel_move_cnt));
							if (xx < 0)
							{
								xx *= -1;
							}
							else if (xx == 0)
							{
								xx = 1;
							}

							yy_para = (int)((app.gchr_y[app.plyIdx] - app.ply_old_y) / (60 / cel_move_cnt));
							if (yy_para < 0)
							{
								yy_para *= -1;
							}
							else if (yy_para == 0)
							{
								yy_para = 1;
							}

							yy_para = xx + yy_para;

						}


						yy_work = 0;
						for (loop1 = 0; loop1 < yy_para; loop1++)
						{
							yy_work++;
						}


						app.symbol_sensei_flg = 0;
						yy = emy_pos_hit_chk(app, app.gchr_x[app.plyIdx], app.gchr_y[app.plyIdx]);
						if (yy != 0)
						{
							if ((yy & 0x1000) != 0)
							{
								if (app.gchr_muki[app.plyIdx] == app.emy_pos_muki[(yy & 0xfff) - 1])
								{
									app.symbol_sensei_flg = 3;
									if (srnd(app) % 100 < (5 * 3 + 5))
									{
										app.symbol_sensei_flg = 4;
									}
								}
								yy &= 0xfff;
							}
							else if (app.gchr_muki[app.plyIdx] == app.emy_pos_muki[yy - 1])
							{
								app.symbol_sensei_flg = 1;

								if (srnd(app)%100 < (5 * 4 + 4))
								{
									app.symbol_sensei_flg = 2;
								}
							}

							app.btl_emy_pos_num = yy - 1;///戦闘で登場する敵インデックス

							loop1 = (int)(app.gchr_x[app.plyIdx] / app.map_cel_size);
							yy = (int)(app.gchr_y[app.plyIdx] / app.map_cel_size);
							app.scr_hensu[317] = -1;
							if (app.scr_flg[703] == 1)
							{
								app.scr_hensu[1107] = 0;
								//海
								group = sea_monster_group_get(app, loop1, yy);
								loop3 = srnd(app) % map_monster_group_tbl[group].Length;
								app.scr_hensu[317] = map_monster_group_tbl[group][loop3];
							}
							else
							if (app.emy_btl_group[app.btl_emy_pos_num] >= 0)
							{
								app.scr_hensu[1107] = 0;
								group = app.emy_btl_group[app.btl_emy_pos_num];
								loop3 = app.emy_btl_group_idx[app.btl_emy_pos_num];

								app.scr_hensu[317] = map_monster_group_tbl[group][loop3];
							}

							///Lvで出現させないロジック
							///
							if ((app.scr_hensu[1094] != 0) && (monster_lv_chk(app, app.map_emy_data[loop1][yy]) == 0))
							{
								app.scr_hensu[317] = -1;
							}
							
							
							
							if (app.scr_hensu[317] >= 0)
							{
								efe_set(app, 8, 0x18, 0, 0, 0);
								app.map_effect_mode = 1;
								snd_req_sub(app, 15, 1);

								enc_hit = 1;
								ply_next_pos_init(app);

								if (app.emy_btl_bonus_flg[app.btl_emy_pos_num] != -1)
								{
									app.symbol_enc_bonus_mode = app.emy_btl_bonus_flg[app.btl_emy_pos_num];
								}

								/////////////////////////////////////////
								///カウンタをセットしてエンカウント回避を無効にする///
								///
								app.symbol_enc_kaihi_cnt = 6 * 2;
								app.symbol_enc_kaihi_clr_wait = 6;
								app.symbol_enc_kaihi_flg = 1;
							}
						}

					}
				}
			}
		}

	///バトルポイント処理をする
	///
	if (app.scr_msg_wait == 0 && app.chr_mov_flg == 0)
	{
			Update_Counter(app, 1097, yy_work);

			////通常エンカウント
			///
			if (app.scr_hensu[1094] > 0 && enc_hit == 0)
			{
				app.scr_hensu[1094] -= (short)yy_work;
				if (app.scr_hensu[1094] <= 0)
				{
					set_eat_data(app, 1, 3 * 4 + 1);
					app.scr_hensu[1094] = 0;

					app.encount_off_mode = 0;
					encounter_init(app);
				}
			}
		}
	}
	private void map_name_chk(GameLib app, int idx)
	{
		if ((app.map_name_idx != idx) && (app.map_name_cancel == 0))
		{
			app.map_name_idx = idx;
			if (idx > 0)
			{
				app.map_name_pos_x = 480;
				app.map_name_pos_x2 = 0;
				app.map_disp_col = 0;
				app.map_disp_col_time = 0;
				app.map_name_x = 79;
				app.map_name_y = 264 - 38;
				app.map_name_pha = 1;
				app.map_name_cnt = 80 - 2;
				app.map_name_alpha = 0;
			}
			else
			{
				app.map_name_pha = 0;
			}
		}
		else
		{
			app.map_name_pha = 0;
			app.map_name_idx = idx;
			app.map_name_cancel = 0;
		}
	}

	private void map_name_ctrl(GameLib app)
	{
		int col, col2;
		if (app.map_name_pha != 0 && app.eveChrCnt > 0)
		{
			///マップ上での指定座標ドアに入ったらマップ名称は表示しない
			///
			if( app.scr_flg[71] > 0 )
			{
				app.scr_flg[71]--;
				return;
			}


			if (app.map_name_pha == 1)
			{
				if (app.map_name_cnt < 80 - 16 - 4)
				{
					app.map_name_x = app.map_name_pos_x;
					app.map_name_pha = 2;

					app.map_disp_col = 0xffffff;
					app.map_disp_col_time = 14;
					app.map_name_alpha = 100;

				}
				else
				{
					app.map_name_x +=  2*8;
					if (app.map_name_x > app.map_name_pos_x)
					{
						app.map_name_x = app.map_name_pos_x;
					}
					app.map_name_cnt--;
					col = (0xff/14) * app.map_disp_col_time;
					col2 = col << 16 | col << 8 | col;
					app.map_disp_col = col2;
					app.map_disp_col_time++;
					app.map_name_alpha += 10;
					if (app.map_name_alpha > 100)
					{
						app.map_name_alpha = 100;
					}
				}
			}
			else
			if (app.map_name_pha == 2)
			{
				if (app.map_name_cnt < 80 - 66)
				{
					app.map_name_pha = 3;
				}
				else
				{
					app.map_name_cnt--;
				}
			}
			else
			if (app.map_name_pha == 3)
			{
				if (app.map_name_cnt < -0)
				{
					app.map_name_pha = 0;
					app.map_disp_col=0;
				}
				else
				{
					app.map_name_x -=  2 * 8;
					app.map_name_cnt--;

					col = (0xff / 14) * app.map_disp_col_time;
					col2 = col << 16 | col << 8 | col;
					app.map_disp_col = col2;

					app.map_disp_col_time--;
					if (app.map_name_cnt < 10)
					{
						app.map_name_alpha -= 10;
						if (app.map_name_alpha < 0)
						{
							app.map_name_alpha = 0;
						}
					}
				}
			}
			if (app.map_name_pha != 0)
			{

				map_name_draw(app, app.map_name_idx, app.map_name_x, 0, app.map_name_y);
				app.map_rewrite_flg = 1;
			}
		}
	}

	private void map_name_draw(GameLib app, int idx, int x, int x2, int y)
	{	//x:横幅
		int loop1, loop2, loop3;
		string str_tmp;
		string work;

		__setColor(app, 0xFFFFFF);
		//横線
		fillRectRGB(480 - (x >> 1), y, x >> 1, 2, 0xffffff | ((0xff * app.map_name_alpha / 100) & 0xff) << 24, 0, 1);
		fillRectRGB(480, y, x >> 1, 2, 0xffffff | ((0xff * app.map_name_alpha / 100) & 0xff) << 24, 0, 1);
		fillRectRGB(480 - (x >> 1), y + 24 - 20 + 4, x >> 1, 2, 0xffffff | ((0xff * app.map_name_alpha / 100) & 0xff) << 24, 0, 1);
		fillRectRGB(480, y + 24 - 20 + 4, x >> 1, 2, 0xffffff | ((0xff * app.map_name_alpha / 100) & 0xff) << 24, 0, 1);

		__setColor(app, 0x000000);
		fillRectRGB(480 - (x >> 1), y + 2, x >> 1, 2, 0x000000 | ((0xff * app.map_name_alpha / 100) & 0xff) << 24, 0, 1);
		fillRectRGB(480, y + 2, x >> 1, 2, 0x000000 | ((0xff * app.map_name_alpha / 100) & 0xff) << 24, 0, 1);
		fillRectRGB(480 - (x >> 1), y + 24 - 20 + 2 + 4, x >> 1, 2, 0x000000 | ((0xff * app.map_name_alpha / 100) & 0xff) << 24, 0, 1);
		fillRectRGB(480, y + 24 - 20+2+4, x >> 1, 2, 0x000000 | ((0xff * app.map_name_alpha / 100) & 0xff) << 24, 0, 1);

		//マップ名を取得
		if (app.map_name_cnt >= 1)
		{
			str_tmp = map_str[idx];
			///ダンジョンの場合は階数表記に変更
			///
				if (app.map_name_floor_flg >= 0)
				{

					loop3 = map_stop_area_chk(app, app.gchr_x[app.plyIdx], app.gchr_y[app.plyIdx]);
					if (loop3 < map_floor_tbl[app.map_name_floor_flg].Length)
					{
						if (map_floor_tbl[app.map_name_floor_flg][loop3] < 0)
						{
							if (map_floor_tbl[app.map_name_floor_flg][loop3] == -99)
							{
								str_tmp = map_str[idx] + "最下層";
							}
							else
							{
								str_tmp = string.Format("{0}地下{1}階", map_str[idx], get_str_large_num(app, map_floor_tbl[app.map_name_floor_flg][loop3] * -1, 1));
							}
						}
						else if (map_floor_tbl[app.map_name_floor_flg][loop3] == 99)
						{
							str_tmp = map_str[idx] + "最上階";
						}
						else
						{
							str_tmp = string.Format("{0}{1}階", map_str[idx], get_str_large_num(app, map_floor_tbl[app.map_name_floor_flg][loop3], 1));
						}
					}

				}

			__setColor(app, app.map_disp_col);//色をセット

			setHutiColor( app, 0);

			if (app.map_disp_col_time < 14)
			{
				loop2 = str_tmp.Length;
				loop1 = 0;
				for (; loop1 < loop2 >> 1; loop1++)
				{
					work = str_tmp.Substring(loop1, 1);
					drawString_sub(app, work, 480+(loop1 * 10 - (loop2-1)*5)* app.map_disp_col_time /14, 224 + 10, 5);
					work = str_tmp.Substring((loop2 - loop1 - 1), 1);
					drawString_sub(app, work, 480+((loop2 - loop1 - 1) * 10 - (loop2-1)*5)* app.map_disp_col_time /14, 224 + 10, 5);
				}
				if( (loop2&1)!= 0)
				{
					work = str_tmp.Substring((loop2 >> 1), 1);
					drawString_sub(app, work, 480, 224 + 10, 5);
				}
			}
			else
			{
				drawString_sub(app, str_tmp, 480, 224+10, 5);
			}

		}
	}

	private void map_chr_img_free(GameLib app)
	{
		image_delete(app, 0);
		image_delete(app, 4);
		image_delete(app, 5);
		image_delete(app, 14);
		image_delete(app, 15);
		image_delete(app, 21);
	}
	private void map_chr_img_set2(GameLib app, int map_num)
	{
		///画像解放
		int loop1 = 0;
		for (; loop1 < 6; loop1++)
		{
			app.map_mon_put_dat[loop1][0] = 9999;
		}
		loop1 = 0;
		for (; loop1 < 3; loop1++)
		{
			app.map_mon_use_img[loop1] = 9999;		//使っている画像番号を初期化
		}
		loop1 = 0;
		while ((loop1 / 3 < 6) && map_num < map_mon_png_tbl.Length && (map_mon_png_tbl[map_num][loop1] != -1))
		{
			int pal_idx, pal_num;
			int loop2 = 9999 + map_mon_png_tbl[map_num][loop1];
			pal_idx = map_mon_png_tbl[map_num][loop1 + 2];
			if (pal_idx == 0xff)
			{
				pal_num = 0;
			}
			else
			{
				pal_num = pal_idx + 1;
			}
			int loop3 = 0;
			for (;loop3<3; loop3++)
			{
				if (app.map_mon_use_img[loop3] == 9999 || app.map_mon_use_img[loop3] == (map_mon_png_tbl[map_num][loop1] | (pal_num << 8)))
				{
					{
						break;
					}
				}	
			}

			if (loop3 < 3)
			{
				if (pal_idx != 0xff)
				{
					if (map_mon_png_tbl[map_num][loop1] < 12)
					{
						pal_idx = 0 + ((loop2 - (9999))) + pal_idx * 2;
					}
					else
					if (map_mon_png_tbl[map_num][loop1] < 15)
					{
						pal_idx = bos_pal_num_get(app, map_mon_png_tbl[map_num][loop1] - 12, pal_idx);
						if (pal_idx == -1)
						{
							pal_idx = 0xff;
						}
					}
					else
					{
						pal_idx = 0xff;
					}
				}

				//画像取得
				if (app.map_mon_use_img[loop3] == 9999)
				{
					image_ptn_set_name(app, "set", 14 + loop3, null, -1, loop2, pal_idx);
					app.map_mon_use_img[loop3] = (short)(map_mon_png_tbl[map_num][loop1] | (pal_num << 8));
				}
				app.map_mon_put_dat[loop1 / 3][0] = ((short)(14 + loop3));
				app.map_mon_put_dat[loop1 / 3][1] = ((short)map_mon_png_tbl[map_num][loop1 + 1]);
				app.map_mon_pat_tbl[loop3][0] = (short)(0);
				app.map_mon_pat_tbl[loop3][1] = (short)(0);
				app.map_mon_pat_tbl[loop3][2] = (short)get_mon_image_size(loop2 - 9999, 0);
				app.map_mon_pat_tbl[loop3][3] = (short)get_mon_image_size(loop2 - 9999, 1);
				app.map_mon_pat_tbl[loop3][4] = (short)(0);
				app.map_mon_pat_tbl[loop3][5] = (short)(0);

				loop1 += 3;
			}
			else
			{
				break;
			}
		}
	}
	private void map_chr_img_set(GameLib app, int map_num)
	{
		int loop2;
		image_ptn_set_name_png(app, "set", 0, null, -1, 2, 0xff);
		image_ptn_set_name_png(app, "set1", 5, null, -1, 6, 0xff);

		///画像解放
		int loop1 = 0;
		for (; loop1 < 6; loop1++)
		{
			app.map_mon_put_dat[loop1][0] = 9999;
		}
		loop1 = 0;
		for (; loop1 < 3; loop1++)
		{
			app.map_mon_use_img[loop1] = 9999;		//使っている画像番号を初期化
		}
		loop1 = 0;
		while ((loop1 / 3 < 6) && (map_mon_png_tbl[map_num][loop1] != -1))
		{
			int pal_idx, pal_num;
			int loop3 = 9999 + map_mon_png_tbl[map_num][loop1];
			pal_idx = map_mon_png_tbl[map_num][loop1 + 2];
			if (pal_idx == 0xff)
			{
				pal_num = 0;
			}
			else
			{
				pal_num = pal_idx + 1;
			}
			loop2 = 0;
			for (; loop2 < 3; loop2++)
			{
				if (app.map_mon_use_img[loop2] == 9999 || app.map_mon_use_img[loop2] == (map_mon_png_tbl[map_num][loop1] | (pal_num << 8)))
				{
					break;
				}
			}

			if (loop2 < 3)
			{
				if (pal_idx != 0xff)
				{
					if (map_mon_png_tbl[map_num][loop1] < 12)
					{
						pal_idx = 0 + (loop3 - (9999)) + pal_idx * 2;
					}
					else if (map_mon_png_tbl[map_num][loop1] < 15)
					{
						pal_idx = bos_pal_num_get(app, map_mon_png_tbl[map_num][loop1] - 12, pal_idx);
						if (pal_idx == -1)
						{
							pal_idx = 0xff;
						}
					}
					else
					{
						pal_idx = 0xff;
					}
				}

				//画像取得
				if (app.map_mon_use_img[loop2] == 9999)
				{
					image_ptn_set_name(app, "set", 14 + loop2, null, -1, loop3, pal_idx);
					app.map_mon_use_img[loop2] = (short)(map_mon_png_tbl[map_num][loop1] | (pal_num << 8));
				}
				app.map_mon_put_dat[loop1 / 3][0] = ((short)(14 + loop2));
				app.map_mon_put_dat[loop1 / 3][1] = ((short)map_mon_png_tbl[map_num][loop1+1]);
				app.map_mon_pat_tbl[loop2][0] = 0;
				app.map_mon_pat_tbl[loop2][1] = 0;
				app.map_mon_pat_tbl[loop2][2] = (short)get_mon_image_size(loop3 - 9999, 0);
				app.map_mon_pat_tbl[loop2][3] = (short)get_mon_image_size(loop3 - 9999, 1);
				app.map_mon_pat_tbl[loop2][4] = (short)(0);
				app.map_mon_pat_tbl[loop2][5] = (short)(0);
				loop1 += 3;
			}
			else
			{
				break;
			}
		}
	}

	/// <summary>
	/// 持ってるアイテムリスト
	/// </summary>
	private void have_item_list_init(GameLib app)
	{
		int loop3, loop4 = 0;

		app.scr_hensu[1237] = 0;
		for (loop3 = 0; loop3 < 573; loop3++)
		{
			if (app.scr_flg[720 + loop3] != 0 && (item_dat_tbl[loop3][0] & 0xb0) != 0)
			{
				app.scr_hensu[1238 + loop4] = (short)loop3;
				app.scr_hensu[1237]++;
				loop4++;
			}
		}
		for (loop3 = 0; loop3 < keyitem_dat_max; loop3++)
		{
			if (app.scr_flg[600 + loop3] != 0)
			{
				app.scr_hensu[1238 + loop4] = (short)(loop3 + 573);
				app.scr_hensu[1237]++;
				loop4++;
			}
		}
	}

	/// <summary>
	/// 持ってるアイテムリストにあるか: 1 when item_no is in the owned-item list, else 0.
	/// </summary>
	private int have_item_list_chk(GameLib app, int item_no)
	{
		for (int i = 0; i < app.scr_hensu[1237]; i++)
		{
			if (app.scr_hensu[1238 + i] == item_no)
			{
				return 1;
			}
		}
		return 0;
	}

	/// <summary>
	/// Appends item_no to the owned-item list unless it is there, so the list keeps the order in
	/// which items were first obtained.
	/// </summary>
	private void have_item_list_add(GameLib app, int item_no)
	{
		if (have_item_list_chk(app, item_no) == 0)
		{
			app.scr_hensu[1238 + app.scr_hensu[1237]] = (short)item_no;
			app.scr_hensu[1237]++;
		}
	}

	/// <summary>
	/// Brings the owned-item list back in line with the counts: entries whose count is 0 are
	/// dropped, the rest keep their order, and owned items missing from it are appended by the
	/// rules of have_item_list_init.
	/// </summary>
	private void have_item_list_reset(GameLib app)
	{
		int i, no, cnt = 0;
		for (i = 0; i < app.scr_hensu[1237]; i++)
		{
			no = app.scr_hensu[1238 + i];
			if ((no < 573 ? app.scr_flg[720 + no] : app.scr_flg[600 + no - 573]) != 0)
			{
				app.scr_hensu[1238 + cnt++] = (short)no;
			}
		}
		app.scr_hensu[1237] = (short)cnt;
		for (i = 0; i < 573 + keyitem_dat_max; i++)
		{
			if (i < 573 ? (app.scr_flg[720 + i] != 0 && (item_dat_tbl[i][0] & 0xb0) != 0) : app.scr_flg[600 + i - 573] != 0)
			{
				have_item_list_add(app, i);
			}
		}
	}

	/// <summary>
	/// Position of item_no in the list on screen (have_item_list), or -1.
	/// </summary>
	private int have_item_list_idx_get(GameLib app, int item_no)
	{
		for (int i = 0; i < app.have_item_list_max; i++)
		{
			if (app.have_item_list[i] == item_no)
			{
				return i;
			}
		}
		return -1;
	}

}
