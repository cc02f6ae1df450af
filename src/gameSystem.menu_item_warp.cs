public partial class gameSystem 
{
	private int[][]	air_ship_jump_pos_tbl				= {};
	private int	keyStaMenuGrpSel;
	private int[][]	rikka_jump_pos_tbl					= {};
	private int[][]	ship_jump_pos_tbl					= {};

	private void menu_item_warp_ctrl (GameLib app)
	{
		int i;
		int flg = 0;
		
		// genCnt works as a wait: while it is nonzero, each call only counts it down (see the else
		// branch) and ignores input.
		if ( app.genCnt==0 ) {
			
			if(app.efe_draw_flg==0) {
				// genFlg 0 means the destination list is active. genFlg 1 means the yes/no prompt
				// is showing, where selAsk 0 backs out and 1 confirms.
				if ( app.genFlg==0 ) {
					app.selOpt = dram_item_list_ctrl( app, 0, app.joyCnt);
					if ( ( app.joyTrg & _KEY_DIR_SELECT)!=0 ) {
						snd_req_sub( app, KEY_DIR_9, 1 );
						app.genFlg = 1;
						app.selAsk = 0;
					}
				} else {
					// The 16384/32768 shortcut keys are accepted only when none of the listed held
					// bits are set. get_sc_key_idx turns the key into the answer, and flg makes it
					// confirm at once.
					if ( (app.joyCnt & ( 1|8|64|128|1024))==0
					  && (app.joyTrg & ( 16384|32768 )) != 0 ) {
						app.selAsk = get_sc_key_idx( app.joyTrg & ( 16384|32768 ));
						flg = 1;
					}
					if ( (app.joyTrg & _KEY_DIR_SELECT) != 0 || flg!=0 ) {
						snd_req_sub( app, KEY_DIR_9, 1 );
						if ( app.selAsk==0 ) {
							menu_item_warp_ret( app );
						} else {
							efe_set( app, 14, 10, 0, 0, 0 );
							app.sftKeyChg=0;
						}
					} else if ( ( app.joyCnt & (64|128)) != 0 ) {
						// Toggles between the two answers: (0+1)&1 gives 1 and (1+1)&1 gives 0.
						app.selAsk = (app.selAsk+1)&1;
						snd_req_sub( app, KEY_DIR_8, 1 );
					}
				}
			} else {
				disp_efe_ctrl( app );
				// Bit 0x80 marks the effect as finished. Clearing efe_draw_flg right away makes
				// the cost and the warp happen only once.
				if ( ( app.efe_draw_flg&0x80 ) != 0 ) {
					app.efe_draw_flg = 0;
					if ( app.item_use_mode==1 ) {
						item_chk( app, app.use_item_num, 0 );
					} else {
						// Skill path: the SP cost is subtracted from the caster's
						// scr_hensu[410+use_item_chr] entry, and the skill gains experience.
						i=ace_shouhi_sp_get( app, btl_narabi_idx_get( app, app.use_item_chr ), skill_data_tbl[app.use_item_num][0], app.use_item_num );
						Update_Counter( app, 1101, 1 );
						app.scr_hensu[410+app.use_item_chr] -= (short)i;
						bskill_exp_add( app, btl_narabi_idx_get( app, app.use_item_chr ), app.use_item_num );
					}
					// The chosen list entry gives one destination index i, which is used for the
					// map, ship, airship and rikka tables alike.
					i = app.shop_item_list[app.selOpt];
					kill_menu_ret_all( app );
					app.gamPha = 11;
					// Table values are counted in 60-unit blocks, so an entry of 5 gives 300.
					app.worpPosX = map_jump_pos_tbl[i][0]*60;	/*	区画*/
					app.worpPosY = map_jump_pos_tbl[i][1]*60;	/*	区画*/
					app.worpMuki = 3;
					app.scr_hensu[260] = (short)get_now_world( app );
					app.worpMap = (get_now_world( app )*4);			//	ダンジョンIDして渡さないといけない
					app.worpFlg = 2;
					app.scr_hensu[6] = 6;
					efe_set( app, KEY_DIR_SC_DN, 10, 0, 0, 0 );
					app.map_effect_mode = 2;
					//	ワールドマップの場所を再設定
					if ( world_flg_ride_map_get( app, 1 )!=0 || app.scr_flg[KEY_DIR_23]==1 ) {
						app.scr_flg[KEY_DIR_25] = 3;
						app.scr_flg[KEY_SENSOR_INIT] = 1;
						app.scr_hensu[253] = app.gchr_x[1] = app.gchr_x[app.plyIdx] = (short) ( ship_jump_pos_tbl[i][0]*60 );
						app.scr_hensu[254] = app.gchr_y[1] = app.gchr_y[app.plyIdx] = (short) ( ship_jump_pos_tbl[i][1]*60 );
						world_flg_ride_map_set( app, 1, 1 );
						world_ride_pos_set( app, 0, 0, app.scr_hensu[253] );
						world_ride_pos_set( app, 0, 1, app.scr_hensu[254] );
						world_ride_pos_set( app, 0, 2, app.scr_flg[KEY_DIR_25] );
					}
					// Same placement for the airship, triggered by values 2 to 4: gchr slot 2 and
					// ride slot 1, with the altitude offsets zeroed.
					if ( world_flg_ride_map_get( app, 2 )!=0 || app.scr_flg[KEY_DIR_23]==2 || app.scr_flg[KEY_DIR_23]==3 || app.scr_flg[KEY_DIR_23]==4 ) {
						app.air_ship_addy = 0;	//	着陸
						app.air_ship_ofy = 0;
						app.scr_flg[KEY_DIR_26] = 3;
						app.scr_flg[58] = 1;
						app.scr_hensu[ 93] = app.gchr_x[2] = app.gchr_x[app.plyIdx] = (short) ( air_ship_jump_pos_tbl[i][0]*60 );
						app.scr_hensu[ 94] = app.gchr_y[2] = app.gchr_y[app.plyIdx] = (short) ( air_ship_jump_pos_tbl[i][1]*60 );
						world_flg_ride_map_set( app, 2, 1 );
						world_ride_pos_set( app, 1, 0, app.scr_hensu[ 93] );
						world_ride_pos_set( app, 1, 1, app.scr_hensu[ 94] );
						world_ride_pos_set( app, 1, 2, app.scr_flg[KEY_DIR_26] );
					}
					// Value 5 or ownership places the third vehicle in gchr slot 3 and ride slot
					// 2.
					if ( world_flg_ride_map_get( app, 3 )!=0 || app.scr_flg[KEY_DIR_23]==5 ) {
						app.air_ship_addy = 0;	//	着陸
						app.air_ship_ofy = 0;
						app.scr_flg[KEY_DIR_17] = 3;
						app.scr_flg[65] = 1;
						app.scr_hensu[ 95] = app.gchr_x[3] = app.gchr_x[app.plyIdx] = (short) ( rikka_jump_pos_tbl[i][0]*60 );
						app.scr_hensu[ 96] = app.gchr_y[3] = app.gchr_y[app.plyIdx] = (short) ( rikka_jump_pos_tbl[i][1]*60 );
						world_flg_ride_map_set( app, 3, 1 );
						world_ride_pos_set( app, 2, 0, app.scr_hensu[ 95] );
						world_ride_pos_set( app, 2, 1, app.scr_hensu[ 96] );
						world_ride_pos_set( app, 2, 2, app.scr_flg[KEY_DIR_17] );
					}
				// Reset after use so the pending ride value is applied to only this one warp.
				app.scr_flg[KEY_DIR_23] = 0;
				shared_data.key_spr_not_draw = 0;
				}
			}
		} else {
			app.genCnt--;
		}
	}
	
	/// <summary>
	/// Outside an effect, genFlg 0 leaves the menu and clears the use_item fields to -1. genFlg 1
	/// just returns to the list. During an effect only the cancel-sound flag is set.
	/// </summary>
	private void menu_item_warp_ret (GameLib app)
	{
		
		if ( app.efe_draw_flg == 0 ) {
			
			if ( app.genFlg==0 ) {
				image_delete( app, 1 );
				app.mnuFlg=app.mnuFlg&~0x100000;	//	毎ターン終了時にcsv実行
				app.use_item_num = -1;
				app.item_use_mode = -1;
				app.use_item_chr = -1;
				app.menu_title = "アイテム";
				kill_menu();
			} else {
				app.genFlg = 0;
			}
		} else {
			menu_ret_snd_cancel_flg = 1;
		}
	}
	
	private void menu_custom_init (GameLib app)
	{
		app.sftKeyChg = 3;						//	左右キー変更
		app.sftKeyChg2 = 0;
		app.show_chr_sel = 1;
		app.show_chr = 0;
		app.show_equ_sel = 0;
		app.selEqu = 0;
		app.selGrp = 0;
		app.selOptSta = 1;

		sel_ctrl_init( app, 1, app.show_chr, app.player_max );
		
		keyStaMenuGrpSel = 14;
		keyCntMenuGrpSel = ( 1+3 );
		// The character rows start right after the four group rows: 14+4 = 18.
		keyStaMenuChrSel = keyStaMenuGrpSel+( 1+3 );
		keyCntMenuChrSel = getKeyCntMenuChrSel( app, app.selGrp );
		
		app.menu_title = "CUSTOM";
		menu_flick_init( app );
		page_window_touch_init( app );
		app.sub_cock_draw_cancel_flg = 1;
		
		// The ctrl, draw and ret delegates are registered last, after all the selection and key
		// state has been set.
		add_menu( 
			new Delegate( menu_custom_ctrl ),
			new Delegate( menu_custom_draw ),
			new Delegate( menu_custom_ret )
		);

	}
}
