/*
 * Draws one frame's overlay layers on top of the scene. cock_wrt takes a bit mask of requested
 * layers, draws them in the order the code checks them, and returns a mask of the layers it
 * handled. Several handlers clear bits of the working mask, so layers checked later are skipped.
 * Message text runs in two passes over the three lines in scr_msg: scr_msg_code_set first runs the
 * embedded codes without drawing, then scr_msg_draw types out the visible part and registers touch
 * keys. Both passes place text through scr_msg_pos_x/y and reset the same per-code counters on
 * app. scr_name_draw then draws the speaker name and sends a finished page to the history.
 */
using System;
using UnityEngine;
using System.Security.Cryptography;
using UnityEngine.UI;
using UnityEngine.Rendering;

public partial class gameSystem {
	public const int	KEY_DIR_MAX = 56;	// enemy shadows are model slots 56+e (gameSystem.btl_chr_img_que.cs:35-46, gameSystem.btl_retry_exp.cs:286)
	public const int	SYS_KEY_BUTTON_MOVE_END = 1024;	// next bit after SYS_KEY_BUTTON_ON 256 and _OFF 512
	/// <summary>
	/// Row per shop entry, indexed by menu_csr. Column 3 is the number of units one purchase adds
	/// (hh below). Column 4 is the holding limit checked before buying. GetLength(0) bounds which
	/// entries can be bought while scr_hensu[90] is zero.
	/// </summary>
	private static short[,]	kakin_item_para						= new short[0,0];
	/// <summary>
	/// Rows are indexed by genFlg-1. Each row holds line pairs: pair selOptSta is read from indexes
	/// 2*selOptSta and 2*selOptSta+1.
	/// </summary>
	private string[][]	pre_response_tbl						= {};
	/// <summary>
	/// flg is a bit mask of layers. Each handled bit is OR'd into ret, so the caller learns which
	/// layers were drawn. Some blocks clear bits of the local flg (8, 32, 1024, 16384) before later
	/// checks, so layers checked afterwards are suppressed. The block at 805 ORs app.cptDrw back
	/// in. clrDrw is zeroed on entry and OR'd into ret on exit, so any bits set in it during this
	/// call are also reported.
	/// </summary>
	private int cock_wrt(gameSystem.GameLib app,int flg) {
		int ret=0;
		{
			int tmp,xx,yy;
			int gage_val;
			int face_no;
			int cnt;
			int work;

			// Cleared here and collected at the end, so only bits set during this call reach ret.
			app.clrDrw=0;

			app.draw_name_flg=false;

			if((flg&1)!=0) {//１に戻る
				ret|=1;
			}
			if((flg&2)!=0) {//ステータス窓
				// The status row is drawn only in these phases, and only while the battle is not
				// showing results, jumping (btl_jump 1) or ending.
				if (app.gamPha == KEY_DIR_20 || app.gamPha == KEY_DIR_ALL || app.gamPha == KEY_DIR_MAX) {
					if (app.btl_result_flg == false && app.btl_jump != 1 && app.btl_end_flg == false) {
						// In battle phases 8 and 9 a full-screen backing window is drawn first. It
						// is stretched by screen_ofy above and below, so it still covers screens
						// taller than 640.
						if(app.btl_pha==9 || app.btl_pha==8) {
							window_draw(app,0,-5-screen_ofy,960,650+screen_ofy*2,KEY_DIR_18,11,100);
						}
						// x is centred on the party size: 384-(n-1)*96, width 187*n. For 3 players
						// x starts at 192 (plus KEY_DIR_SC_DN) and the width is 561. The row
						// slides up by 70 px per unit of command_ini_wait_time.
						window_draw(app,384-(app.btl_ply_max-1)*96+KEY_DIR_SC_DN,-screen_ofy-app.command_ini_wait_time*70,187*app.btl_ply_max,90,SYS_KEY_BUTTON_MOVE_END,1,100);
						ply_stat_one_draw_sub(app,384-(app.btl_ply_max-1)*96-3,-screen_ofy-app.command_ini_wait_time*70,1);
						// The same rectangle as the first window_draw, with a different style
						// value, drawn after the status so the status sits between the two layers.
						window_draw(app,384-(app.btl_ply_max-1)*96+KEY_DIR_SC_DN,-screen_ofy-app.command_ini_wait_time*70,187*app.btl_ply_max,90,4096,1,100);
						// Counts down once per frame while the row is shown and stops at zero.
						if (app.draw_stat_str_chg_tim != 0) {
							app.draw_stat_str_chg_tim--;
						}
					}
				}
				// When the KEY_DIR_2 layer is also requested, the conversation window bit 8 is
				// dropped here. The window then draws at 792 only if scr_msg_win_put_flg forces
				// it, while 8 is still reported as handled.
				if((flg&KEY_DIR_2)!=0) {
					flg&=~8;
					ret|=8;
				}
				ret|=2;
			}
			if((flg&SYS_KEY_BUTTON_MOVE_END)!=0) {
				// The code pass runs before any drawing in this frame, so the effects of flag and
				// variable codes are in place before the text and name are drawn at 805 and 810.
				scr_msg_code_set(app);
				// Only the low seven bits of efe_draw_flg are compared. For the listed effect
				// values the conversation window is hidden unless mov_next_flg is set.
				if ((app.efe_draw_flg & 127) == 2 ||
					(app.efe_draw_flg & 127) == 3 ||
					(app.efe_draw_flg & 127) == 1 ||
					(app.efe_draw_flg & 127) == 14 ||
					(app.efe_draw_flg & 127) == KEY_DIR_SC_DN ||
					(app.efe_draw_flg & 127) == KEY_DIR_2 ||
					(app.efe_draw_flg & 127) == KEY_DIR_1)
				{
					if(app.mov_next_flg==false) {
						flg&=~8;
					}
				}
				ret|=SYS_KEY_BUTTON_MOVE_END;
			}
			//	alpha消去
			if (app.scr_flg[KEY_DIR_MAX] != 0) {
				// scr_flg[KEY_DIR_MAX] turns the fill on, and its value minus one becomes
				// alpha_mode for the fill only. alpha_mode is reset to 0 right after.
				if (app.gamPha == KEY_DIR_SC_DN || app.gamPha == KEY_DIR_26) {
					// Skipped while cptDrw has bit 4096 set.
					if ((app.cptDrw & 4096) == 0) {
						shared_data.alpha_mode = (sbyte) (0 + (app.scr_flg[KEY_DIR_MAX] - 1));
						tmp = sint_get(app, app.scr_hensu, 262);
						// The colour is built from the low bytes of the 32-bit value read from
						// scr_hensu at 262, each masked to 8 bits. The alpha byte comes from
						// scr_flg[USER_KEY_BUTTON_MAX] as a percentage: 50 gives 50*255/100 = 127.
						fillRectRGB(0, 0, 960, 640, ((tmp & 0x000000ff) | (((tmp >> 8) & 0x000000ff) << 8) | (((tmp >> KEY_DIR_2) & 0x000000ff) << KEY_DIR_2) | (((app.scr_flg[USER_KEY_BUTTON_MAX] * 255 / 100) & 0x000000ff) << KEY_DIR_10)), 0, 1);
						// A fade runs over data_FlgHalfDrawAlphaWait frames. Work is 20.12 fixed
						// point, so an Add of 40960 raises the percentage by 10 per frame. On the
						// last frame (Wait == 1) the percentage snaps to Obj, and if Obj is 0 the
						// whole fill switches off.
						if (app.data_FlgHalfDrawAlphaWait > 0) {
							if (app.data_FlgHalfDrawAlphaWait == 1) {
								app.scr_flg[USER_KEY_BUTTON_MAX] = (sbyte) app.data_FlgHalfDrawAlphaObj;
								if (app.scr_flg[USER_KEY_BUTTON_MAX] == 0) {
									app.scr_flg[KEY_DIR_MAX] = 0;
								}
							} else {
								app.data_FlgHalfDrawAlphaWork += app.data_FlgHalfDrawAlphaAdd;
								app.scr_flg[USER_KEY_BUTTON_MAX] = (sbyte) (app.data_FlgHalfDrawAlphaWork / 4096.0f);
							}
							app.data_FlgHalfDrawAlphaWait--;
						}
						shared_data.alpha_mode = 0;
						// Flushed after the fill so the mini map is drawn over it, not under it.
						i3d_flush(app);
						//	mini map
						if (app.mnuFlg == 0 && Scr_lock_chk(app) == false && app.scr_msg_wait == 0 && app.scr_hensu[301] == 0) {
							mini_map_draw(app);
						}
					}
				}
			}
			// scr_flg[59] set to 2 paints the screen black and set to 4 paints it white, in the
			// same phases and only while no menu is open.
			if(app.scr_flg[59]==2 || app.scr_flg[59]==4) {
				if (app.gamPha == KEY_DIR_SC_DN || app.gamPha == KEY_DIR_26) {
					if(app.mnuFlg==0) {
						if(app.scr_flg[59]==2) {
							__setColor(app,0x000000);
						} else {
							__setColor(app,0xffffff);
						}
						_fillRect(0,0,960,640);
					}
				}
			}
			if((flg&67108864)!=0) {
				// The kakin menu suppresses the conversation window (8), the message and name
				// layers (1024) and bit 32. It receives the reduced mask.
				flg&=~(32|8|1024);
				kakin_menu_draw(app, flg);
				ret|=67108864;
			}
			if((flg&KEY_DIR_18)!=0) {//その他
				// The main menu is hidden while kakin_shop_flg is set. Its bit is reported here
				// only when KEY_DIR_2 is not also requested, because that block reports its own
				// bit.
				if(app.kakin_shop_flg==0) {
					menu_main_draw(app,0,flg);
					if((flg&KEY_DIR_2)==0) {
						ret|=KEY_DIR_18;
					}
				}
			}
			if((flg&KEY_DIR_2)!=0) {//メニューの開閉含む
				menu_exec(app,1);
				ret|=KEY_DIR_2;
			}
			// The mask 268443776 is bits 128, 8192 and 1<<28 together. The 1<<28 bit alone also
			// selects the branch at 177.
			if((flg&268443776)!=0) {//アイテム使用
				string str_work;

				int[] LEFT_END_POS = new int[] {396,318,238,160,80};
				int HEIGH_POS=538;

				for(cnt=0 ; cnt<app.player_max ; cnt++) {
					// Slots are centred by party size: with 2 players the x values are 318 and
					// 476, and with 1 player the x value is 396.
					xx=LEFT_END_POS[player_num_get(app)-1]+cnt*158;
					yy=HEIGH_POS;
					tmp=0;
					// The highlight (tmp = 1) goes on the selected player. In all-target modes 2
					// and 6 it goes on every player, and only when sys_save[KEY_DIR_17] is set.
					if(app.selUse==cnt || app.item_use_mode==6 || app.item_use_mode==2) {
						if(app.sys_save[KEY_DIR_17]!=0) {
							tmp=1;
						}
					}
					if(app.item_use_mode==6 || app.item_use_mode==2) {
						ply_stat_one_draw(app,xx,yy,cnt,6,1);
					} else {
						ply_stat_one_draw(app, xx, yy,cnt,6,tmp);
					}
					// In modes 5 and 6 the slot of show_chr gets an extra frame.
					if(app.item_use_mode==5 || app.item_use_mode==6) {
						if(cnt==app.show_chr) {
							window_draw(app,xx,yy,60,92,SYS_KEY_BUTTON_ON,11,100);
						}
					}
				}
				// While use_item_wait_cnt runs, a notice covers the screen: item modes 1 and 2 say
				// the named item was used up, and other modes say MP ran out. The whole screen
				// becomes touch key KEY_DIR_1.
				if(app.use_item_wait_cnt!=0) {
					fillRectRGB(0,0,960,544,0x7f000000,0,1);
					window_draw(app,8,205,944,230,8,5,100);
					setFont(0,KEY_DIR_18);
					__setColor(app,0xff432e);
					setShadowColor(app,0);
					if(app.item_use_mode==1 || app.item_use_mode==2) {
						str_work = String.Format("{0}を使い切りました｡",item_nam_tbl[app.use_item_num]);
						drawString_sub(app,str_work,960/2,307,9);
					} else {
						drawString_sub(app,"ＭＰが足りなくなりました。",960/2,307,9);
					}
					// The cursor animates over patterns 355 to 359, each held for 4 ticks. sysTim
					// 0-3 shows 355, 4-7 shows 356, and 20 wraps back to 355.
					draw_ptn(app,214,860,355+app.sysTim/4%5);
					sys_key_req(KEY_DIR_1,-screen_ofx,-screen_ofy,screen_width,screen_height,1,2);
					setFont(0,KEY_DIR_10);
				} else {
					if(app.dialogFlg==0) {
						fillRectRGB(0,0,960,534,0x7f000000,0,1);

						if(app.item_use_mode==6 || app.item_use_mode==2) {//コマンドのスキルやアイテム
							cnt=app.selUse;
							// With max_use_flg 2, -1 is passed in place of selUse.
							if(app.max_use_flg==2) {
								cnt=-1;
							}
							// Items whose type column (item_dat_tbl[n][2]) equals KEY_DIR_30 use
							// prompt set KEY_DIR_SC_UP. All others use set 11.
							if(app.item_use_mode==2 && item_dat_tbl[app.use_item_num][2]==KEY_DIR_30) {
								sel_window_draw(app,8,205,menu_sel_str_tbl[KEY_DIR_SC_UP],menu_sel_ans_str_tbl[KEY_DIR_SC_UP],2,cnt,14,0);
							} else {
								sel_window_draw(app,8,205,menu_sel_str_tbl[11],menu_sel_ans_str_tbl[11],2,cnt,14,0);
							}
						} else if((flg&268435456)!=0) {
							if(app.genFlg!=0) {
								window_draw(app,8,205,944,230,8,5,100);
								// The portrait's face follows the sign of selOpt: positive gives
								// face 3, negative gives 1, zero gives 0.
								if(app.selOpt>0) {
									face_no=3;
								} else if(app.selOpt<0) {
									face_no=1;
								} else {
									face_no=0;
								}
								menu_bup_draw_sub(app,14,211,app.genFlg,5,face_no,0,0,-1);
								__setColor(app,0xffffff);
								setShadowColor(app,0);
								drawString_sub(app,get_chr_name(app,app.genFlg),281,250,8);
								for(cnt=0; cnt<2; cnt++) {
									drawString_sub(app,get_pname_chg(app,pre_response_tbl[app.genFlg-1][(app.selOptSta<<1)+cnt]),281,284+cnt*KEY_DIR_20,8);
								}
								draw_ptn(app,212,282,356);
								draw_ptn(app,213,468,356);
								// Shows the stored value plus the pending change genCnt, clamped
								// to 0..100. 95 plus 10 shows 100, and 5 minus 20 shows 0.
								gage_val=app.scr_hensu[KEY_DIR_25+app.genFlg-1]+app.genCnt;
								if(gage_val<0) {
									gage_val=0;
								} else if(gage_val>100) {
									gage_val=100;
								}
								stat_gage_draw(app,gage_val,100,326,363,4);
								draw_kazu_str_sub(app,gage_val,1,548,362,1,8,KEY_DIR_8);

								// The continue cursor and screen key appear only once genCnt has
								// reached selOpt while selEqu holds 9999.
								if(app.selEqu==9999 && app.genCnt==app.selOpt) {
									draw_ptn(app,214,860,355+app.sysTim/4%5);
									sys_key_req(KEY_DIR_1,-screen_ofx,0,screen_width,640,1,2);
								}
							} else {
								sel_window_draw(app,8,205,menu_sel_str_tbl[KEY_DIR_24],menu_sel_ans_str_tbl[KEY_DIR_24],app.player_max,app.selUse,14,0);
							}
						} else {
							//使用
							cnt=app.selUse;
							if(app.max_use_flg==2) {
								cnt=-1;
							}
							sel_window_draw(app,8,205,menu_sel_str_tbl[10],menu_sel_ans_str_tbl[10],app.player_max,cnt,14,0);
						}
						//全品使用モード
						if(app.max_use_flg!=0) {
							if(app.item_use_mode==1 || app.item_use_mode==2) {
								if(app.max_use_mode==0) {
									draw_ptn_sub(app,66,833,217,100,100,0);
									sys_key_req(KEY_DIR_7,833,217,get_ptn_width(app,66),get_ptn_height(app,66),1,2);
									__setColor(app,0xffffff);
									setShadowColor(app,0);
									drawString_sub(app,"単品使用モード",733,293,8);
									cnt=100;
									if(app.max_use_flg==2 && app.sys_save[KEY_DIR_17]!=0) {
										cnt=icade_col_par_get();
									}
									draw_ptn_sub2(app,65,733,217,100,100,0,100,cnt,0,0,0,0,0,0);
									window_draw(app,727,211,80,80,SYS_KEY_BUTTON_ON,11,100);
								} else {
									draw_ptn_sub(app,65,733,217,100,100,0);
									sys_key_req(KEY_DIR_6,733,217,get_ptn_width(app,65),get_ptn_height(app,65),1,2);
									__setColor(app,0xffffff);
									setShadowColor(app,0);
									drawString_sub(app,"全品使用モード",733,293,8);
									cnt=100;
									if(app.max_use_flg==2 && app.sys_save[KEY_DIR_17]!=0) {
										cnt=icade_col_par_get();
									}
									draw_ptn_sub2(app,66,833,217,100,100,0,100,cnt,0,0,0,0,0,0);
									window_draw(app,827,211,80,80,SYS_KEY_BUTTON_ON,11,100);
								}
							}
						}
					}
					//	draw item explanation窓
					xx=299;
					yy=437;
					// The explanation box below the picker shows the item icon, name and count, or
					// the skill data for skill modes.
					window_draw(app,xx,yy,389,74,8,0,100);
					__setColor(app,0xffffff);
					setShadowColor(app,0);
					if(app.item_use_mode==1 || app.item_use_mode==2) {
						draw_ptn_sub2(app,get_item_icon(app.use_item_num),xx+KEY_DIR_7,yy+KEY_DIR_3,60,60,0,100,100,0,0,0,0,0,0);
						// Item counts live in two ranges of scr_flg. Ids below 573 use 720+id, and
						// later ids restart at 600, so id 575 reads scr_flg[602].
						if(app.use_item_num<573) {
							cnt=app.scr_flg[720+app.use_item_num];
						} else {
							cnt=app.scr_flg[600+app.use_item_num-573];
						}
						draw_kazu_str_sub(app,cnt,1,xx+358,yy+KEY_DIR_11,1,8,KEY_DIR_3);
						drawString_sub(app,item_nam_tbl[app.use_item_num],xx+68,yy+KEY_DIR_11,8);
					} else {
						skill_data_draw(app,xx+8,yy,app.show_chr,app.use_item_num,100);
					}
				}
				ret|=268443776;
			}
			if((flg&2048)!=0) {//リザルト終了
				btl_draw_result(app);
				// Bit 16384 is removed from the working mask once the result is drawn.
				flg&=~16384;
				ret|=2048;
			}
			if((flg&4)!=0) {
				btl_skill_item_menu(app);
				ret|=4;
			}
			if((flg&65536)!=0) {
				flg&=~(8|1024);
				name_input_draw(app,0);
				ret|=65536;
			}
			// A shop screen. shop_mode selects the verb from nam_tbl (0 buy, 1 sell, 2 upgrade, 3
			// create, 4 and 7 exchange) and the currency. Mode 8 uses kakin_hensu and
			// kakin_item_para.
			if((flg&4096)!=0) {//ショップ目録
				string[] nam_tbl=new string[] {"購入","売却","強化","生成","交換","","","交換"};
				string[,] select_tbl = new string[,] {{"全選択","売却"},{"全選択","交換"}};
				int UNIT_MAX=6;
				int page_max;
				int booX = 0;
				string str_work = String.Empty;
				int key_no;
				int list_mode;
				int kei;
				int hh,ii;
				int group_bai;
				int cl,cn;
				int coin_ctrl_sta;
				int coin_ctrl_end;
				int compare_posy;

				coin_ctrl_sta=KEY_DIR_14;
				coin_ctrl_end=KEY_DIR_22;
				// Selling or exchanging with shop_sell_type set passes KEY_DIR_7..KEY_DIR_12 to
				// page_window_draw instead of KEY_DIR_14..KEY_DIR_22.
				if(app.shop_mode==1 || app.shop_mode==7) {
					if(app.shop_sell_type!=0) {
						coin_ctrl_sta=KEY_DIR_7;
						coin_ctrl_end=KEY_DIR_12;
					}
				}

				draw_menu_back(app);
				window_draw(app,6,102,948,74,4,1,100);
				__setColor(app,16777215);
				setShadowColor(app,0);

				//	所持金窓
				if(app.shop_mode==0 || app.shop_mode==1) {
					// Gold for modes 0 and 1 is read from scr_hensu at 308. Coins for modes 4 and
					// 7 come from sint_get2 at 255 and 1233. Mode 8 shows kakin_hensu[0] beside
					// icon 277.
					__setColor(app,0xffba00);
					drawString_sub(app,"所持金",582,577,8);

					__setColor(app, 0xffffff);
					draw_kazu_str_sub(app, sint_get(app, app.scr_hensu, 308), 1, 786, 577, 1, 8, KEY_DIR_2);

					__setColor(app, 0xffba00);
					drawString_sub(app, "Ｇ", 807, 577, 8);
				} else if(app.shop_mode==4 || app.shop_mode==7) {
					__setColor(app,0xffba00);
					drawString_sub(app,"所持コイン",552,577,8);

					__setColor(app,0xffffff);
					draw_kazu_str_sub(app,sint_get2(app,app.scr_hensu, 255, 1233),1,786,577,1,8,KEY_DIR_2);

					__setColor(app, 0xffba00);
					drawString_sub(app, "枚", 809, 577, 8);
				}
				else if(app.shop_mode==8) {
					__setColor(app,0xffba00);
					window_draw(app,627,581,194,KEY_DIR_ALL,1,4,100);
					draw_ptn(app,277,655,593);

					__setColor(app,0xffffff);
					draw_kazu_str_sub(app, sint_get(app, app.kakin_hensu, 0), 1, 770, 597, 1, 8, KEY_DIR_5);
				}

				__setColor(app,0xffffff);
				setShadowColor(app,0);

				//	売却方法
				if(app.shop_mode==1 || app.shop_mode==7) {
					if(app.shop_sell_type==0) {
						// Two bulk buttons: "select all" in white and "sell/exchange" in red. The
						// second is drawn dimmed (KEY_DIR_ANA_ALL) while the bulk total is zero or
						// less.
						for(cnt=0; cnt<2; cnt++) {
							if(cnt==0) {
								__setColor(app,0xffffff);
							} else {
								__setColor(app,0xff432e);
							}
							kei=KEY_DIR_2;
							cl=0;
							cn=100;
							// The keyboard highlight follows selGrp when selOdr is set. With a
							// confirmation open, the 16384 style bit is dropped again.
							if(app.selOdr!=0 && cnt==app.selGrp && app.sys_save[KEY_DIR_17]!=0) {
								kei|=16384;
								cl=4;
								__setColor(app,0xffff00);
								if(app.shop_sel_flg!=0) {
									kei&=~16384;
								}
							}
							if(cnt==1 && app.shop_all_price<=0) {
								cn=KEY_DIR_ANA_ALL;
								__setColor(app,0x7f0000);
							}
							key_no=0;
							// Touch keys KEY_DIR_10 and KEY_DIR_10+1 are registered only while no
							// confirmation or dialog is open. Key 0 is passed otherwise.
							if(app.shop_sel_flg==0 && app.dialogFlg==0) {
								key_no=KEY_DIR_10+cnt;
							}
							draw_win_cur_area(app,KEY_DIR_25+cnt*230,555,200,70,kei,cl,cn,key_no);
							if(app.shop_mode==1) {
								drawString_sub(app,select_tbl[0,cnt],139+cnt*230,577,9);
							} else {
								drawString_sub(app,select_tbl[1,cnt],139+cnt*230,577,9);
							}
						}
					}
				}

				// Rounded-up page count at six entries per page: 13 entries give (13+5)/6 = 3
				// pages, and 0 entries give 0.
				page_max=(app.mnuMax+UNIT_MAX-1)/UNIT_MAX;

				// During a flick jump, the page comes from the jump target with no slide offset.
				// Otherwise it comes from menu_idx_start with the current slide offset
				// menu_pos_add_x.
				if(app.menu_flick_jump_idx>=0) {
					page_window_draw(app,480,184,coin_ctrl_sta,coin_ctrl_end,page_max,app.menu_flick_jump_idx/UNIT_MAX,0,960);
				} else {
					page_window_draw(app,480,184,coin_ctrl_sta,coin_ctrl_end,page_max,app.menu_idx_start/UNIT_MAX,app.menu_pos_add_x,960);
				}
				if(app.mnuMax>0) {
					drag_area_set(0,-screen_ofx,-screen_ofy,screen_width,screen_height,0,0,0,0,0,0,0,0);
				}

				list_mode=0;
				if(app.shop_sel_flg!=0) {
					list_mode=2;
				}
				//	品名一覧
				item_list_draw2(app,KEY_DIR_25,221,430,102,451,111,app.shop_item_list,app.menu_one_page_data,
					app.menu_idx_start,UNIT_MAX,app.mnuMax,2,app.menu_csr,list_mode,6,0,14);
				// Page arrows show only with more than one page and no confirmation open. Each
				// arrow bobs outward 0-3 px with sysTim.
				if(app.mnuMax>UNIT_MAX && app.shop_sel_flg==0) {
					draw_ptn_sub2(app,254,10-app.sysTim/4%4,288,100,100,0,70,100,0,0,0,0,0,0);
					sys_key_req(KEY_DIR_SC_UP,10,290,KEY_DIR_ANA_ALL,60,1,2);
					draw_ptn_sub2(app,255,900+app.sysTim/4%4,288,100,100,0,70,100,0,0,0,0,0,0);
					sys_key_req(KEY_DIR_SC_DN,895,290,KEY_DIR_ANA_ALL,60,1,2);
				}

				//	解説
				if(app.mnuMax>0 && app.menu_pos_spd_x==0) {
					// In mode 8, holding at least the entry's limit (column 4) replaces the
					// description with a limit notice. The second line about selling or using some
					// first appears only when item_price_tbl is not negative.
					if(app.shop_mode==8 && get_have_item_num(app,app.shop_item_list[app.menu_csr],0)>=kakin_item_para[app.menu_csr,4]) {
						__setColor(app,0xff432e);
						if(app.shop_item_list[app.menu_csr]<693) {
							drawString_sub(app,"所持限界数を超えるため購入する事が出来ません。",960/2,110,9);
							if(item_price_tbl[app.shop_item_list[app.menu_csr]]>=0) {
								drawString_sub(app,"再度購入するには一定個数を売却または消費する必要があります。",960/2,140,9);
							}
						}
					} else {
						__setColor(app,0xffffff);
						if(app.shop_item_list[app.menu_csr]<693 && app.menu_pos_spd_x==0) {
							for(cnt=0 ; cnt<2 ; cnt++) {
								drawString_sub(app,get_quest_setumei_chg(app,item_setumei_tbl[(app.shop_item_list[app.menu_csr]<<1)+cnt]),
									960/2,110+cnt*KEY_DIR_16,9);
							}
						}
					}
				}

				//	確認窓
				if(app.shop_sel_flg!=0) {
					// Values below KEY_DIR_7 are steps of an open dialog. Larger values show the
					// finished-trade notice at 722.
					if(app.shop_sel_flg<KEY_DIR_7) {
						// Bulk selling or exchanging asks only for the total. Every other case
						// goes through the quantity dialog below.
						if((app.shop_mode==1 || app.shop_mode==7) && app.shop_sell_type==0) {
							fillRectRGB(0,176,960,464,0x7f000000,0,1);
							window_draw(app,8,205,940,230,1,5,100);
							__setColor(app,0xffffff);
							if(app.shop_mode==7) {
								drawString_sub(app,"本当に交換しますか？",480,227,9);
								__setColor(app,0xffff00);
								drawString_sub(app,"合計枚数",480,257,9);
							} else {
								drawString_sub(app,"本当に売却しますか？",480,227,9);
								__setColor(app,0xffff00);
								drawString_sub(app,"合計金額",480,257,9);
							}
							__setColor(app,0xffffff);
							draw_kazu_str_sub(app,app.shop_all_price,1,520,289,1,8,KEY_DIR_2);
							__setColor(app,0xffba00);
							if(app.shop_mode==8) {
							} else if(app.shop_mode==4) {
							} else if(app.shop_mode==7) {
								drawString_sub(app,"枚",541,289,8);
							} else {
								drawString_sub(app,"Ｇ",541,289,8);
							}
							for(cnt=0; cnt<2; cnt++) {
								__setColor(app,0xffffff);
								kei=KEY_DIR_2;
								cl=0;
								if(cnt==app.selAsk && app.sys_save[KEY_DIR_17]!=0) {
									kei|=16384;
									cl=4;
									__setColor(app,0xffff00);
								}
								draw_win_cur_area(app,sel_btn_pos_tbl[1,0]+cnt*sel_btn_pos_tbl[1,2],335,sel_btn_pos_tbl[1,1],70,kei,cl,100,14+cnt);
								if(app.shop_mode==1) {
									drawString_sub(app,menu_sel_ans_str_tbl[KEY_DIR_5][cnt],
										sel_btn_pos_tbl[1,0]+cnt*sel_btn_pos_tbl[1,2]+sel_btn_pos_tbl[1,1]/2,359,9);
								} else {
									drawString_sub(app,menu_sel_ans_str_tbl[KEY_DIR_6][cnt],
										sel_btn_pos_tbl[1,0]+cnt*sel_btn_pos_tbl[1,2]+sel_btn_pos_tbl[1,1]/2,359,9);
								}
							}
						} else {
							if(app.shop_mode==8) {
								fillRectRGB(0,176,960,368,0x7f000000,0,1);
							} else {
								fillRectRGB(0,176,960,464,0x7f000000,0,1);
							}
							window_draw(app,10,176,940,350,1,5,100);

							__setColor(app,0xffbb00);
							setShadowColor(app,0);

							if(app.shop_mode==8) {
							} else if(app.shop_mode==4 || app.shop_mode==7) {
								drawString_sub(app,"所持コイン",641,484,8);
								drawString_sub(app,"枚",898,484,8,KEY_DIR_4);

								__setColor(app,0xffffff);
								draw_kazu_str_sub(app,sint_get2(app,app.scr_hensu, 255, 1233),1,875,484,1,8,KEY_DIR_2);
							} else {
								drawString_sub(app,"所持金",682,494,9);
								drawString_sub(app,"Ｇ",896,494,8);

								__setColor(app,0xffffff);
								draw_kazu_str_sub(app,sint_get(app,app.scr_hensu, 308),1,875,494,1,8,KEY_DIR_2);
							}

							__setColor(app,0xffff00);
							setShadowColor(app,0);

							if(app.shop_mode==8) {
								drawString_sub(app,"合計個数",780,294,9);
							} else if(app.shop_mode==4 || app.shop_mode==7) {
								drawString_sub(app,"合計枚数",780,294,9);
							} else {
								drawString_sub(app,"合計金額",780,294,9);
							}

							if(app.shop_mode==8) {
								if(drag_button_stat_chk(2)==0) {
									draw_ptn(app,277,780-(kazu_keta_get(app,app.shop_all_price)*KEY_DIR_2+KEY_DIR_16)/2-3,324);
								}
							} else if(app.shop_mode==4 || app.shop_mode==7) {
								__setColor(app,0xffba00);
								drawString_sub(app,"枚",827,326,8);
							} else {
								__setColor(app,0xffba00);
								drawString_sub(app,"Ｇ",825,326,8);
							}

							__setColor(app,0xffffff);
							if(app.shop_sel_flg>=11 || drag_button_stat_chk(2)==0) {
								if(app.shop_mode==8) {
									draw_kazu_str_sub(app,app.shop_all_price,1,
										780+((kazu_keta_get(app,app.shop_all_price)*KEY_DIR_2+KEY_DIR_16)/2-KEY_DIR_2)-3,326,1,8,KEY_DIR_2);
								} else {
									draw_kazu_str_sub(app,app.shop_all_price,1,804,326,1,8,KEY_DIR_2);
								}
							}

							if(app.shop_sel_flg<KEY_DIR_7) {
								// hh is the number of units one step adds: 1, or the set size in
								// mode 8. group_bai is the holding cap: 99, or set size plus limit
								// minus one in mode 8. A set of 5 with limit 10 gives 14.
								hh=1;
								group_bai=99;
								if(app.shop_mode==8) {
									hh=kakin_item_para[app.menu_csr,3];
									group_bai=hh+kakin_item_para[app.menu_csr,4]-1;
								}
								ii=0;
								if(app.shop_mode==0) {
									// Buying needs money for the queued total plus hh more units.
									// The held count after the step must stay at most 99 for
									// normal items, or within get_now_wep_have_max for weapons
									// (bit 1).
									if(sint_cmp(app,app.scr_hensu, 308, app.shop_all_price+app.shop_price_list[app.menu_csr]*hh)>=0) {
										if(((item_dat_tbl[app.shop_item_list[app.menu_csr]][0]&1)==0 &&
											get_have_item_num(app,app.shop_item_list[app.menu_csr],0)+(app.shop_buy_num_list[app.menu_csr]+hh)<=99
											) ||
											((item_dat_tbl[app.shop_item_list[app.menu_csr]][0]&1)!=0 &&
											get_have_wep_num(app) + (app.shop_buy_num_list[app.menu_csr] + hh)<=get_now_wep_have_max(app)
											)
										) {

											ii=1;
										}
									}
								}
								else if(app.shop_mode==1  || app.shop_mode==7) {
									// Selling or exchanging requires the queued amount plus hh to
									// stay within what is owned.
									if(get_have_item_num(app,app.shop_item_list[app.menu_csr],1)-(app.shop_buy_num_list[app.menu_csr]+hh)>=0) {
										ii=1;
									}
								}
								else if(app.shop_mode==4) {
									if(sint_cmp2(app,app.scr_hensu, 255, 1233, app.shop_all_price+app.shop_price_list[app.menu_csr]*hh)>=0
										 && get_have_item_num(app,app.shop_item_list[app.menu_csr],0)+(app.shop_buy_num_list[app.menu_csr]+hh)<=99) {
										ii=1;
									}
								}
								else if(app.shop_mode==8) {
									if(sint_get(app,app.kakin_hensu, 0)>=app.shop_all_price+app.shop_price_list[app.menu_csr] &&
										get_have_item_num(app,app.shop_item_list[app.menu_csr],0)+(app.shop_buy_num_list[app.menu_csr]+hh)<=group_bai) {
										if(app.scr_hensu[90]!=0 || app.menu_csr<kakin_item_para.GetLength(0)) {
											ii=1;
										}
									}
								}
								if(ii!=0) {
								} else {
									booX=hh;
								}
								// booX picks the prompt. 0 asks "how many". 1 asks about one unit.
								// Any other value names the set size hh. booX stays 0 when another
								// step fits or more than one step is already queued.
								if(app.shop_buy_num_list[app.menu_csr]>hh) {
									booX=0;
								}
								dram_area_set(2,321,235,271,185,400,362);
								dram_roll_item_draw(app,2,321,235,ref app.itemIdxSta,1,4);
								__setColor(app,0xffffff);
								if(booX==0) {
									if(app.shop_mode==8) {
										str_work = "いくつ購入しますか？";
									} else {
										str_work = String.Format("いくつ{0}しますか？", nam_tbl[app.shop_mode]);
									}
								} else if(hh==1) {
									if(app.shop_mode==8) {
										str_work = "１つ購入しますか？";
									} else {
										str_work = String.Format("１つ{0}しますか？", nam_tbl[app.shop_mode]);
									}
								} else {
									 if(app.shop_mode==8) {
										str_work = String.Format("{0}個購入しますか？",get_str_large_num(app,hh,1));
									} else {
										str_work = String.Format("１つ{0}しますか？", nam_tbl[app.shop_mode]);
									}
								}
								drawString_sub(app,str_work,480,188,9);
								// The loop runs once, so only the cancel button is drawn, as touch
								// key 14.
								for(cnt=0; cnt<1; cnt++) {
									kei=KEY_DIR_2;
									cl=0;
									__setColor(app,0xffffff);
									if(cnt==app.selMnu && app.sys_save[KEY_DIR_17]!=0) {
										kei|=16384;
										cl=4;
										__setColor(app,0xffff00);
									}
									window_draw(app,73+cnt*600,330,200,70,kei,cl,100);
									sys_key_req(14+cnt,73+cnt*600,330,200,70,1,2);
									str_work = "キャンセル";
									drawString_sub(app,str_work,173+cnt*600,354,9);
								}
								__setColor(app,0xffffff);
								// Below, yy is passed as the horizontal and xx as the vertical
								// coordinate. Mode 8 moves the item box to the top edge (xx = 0).
								yy=265;
								xx=528;
								if(app.shop_mode==8) {
									xx=0;
								}
								cnt=app.shop_item_list[app.menu_csr];
								window_draw(app,yy-10,xx,450,102,128,0,100);
								draw_ptn_sub2(app,get_item_icon(cnt),yy+KEY_DIR_5,xx+KEY_DIR_17,60,60,0,100,100,0,0,0,0,0,0);
								if(app.shop_mode==8 && kakin_item_para[app.menu_csr,3]>1) {
									drawString_sub(app,app.menu_one_page_data[app.menu_csr],yy+60,xx+14,8);
								} else {
									drawString_sub(app,app.menu_one_page_data[app.menu_csr],yy+60,xx+KEY_DIR_9,8);
								}
								// Bit 1 marks weapons, read from wep_str_tbl at id-100. Bit 2
								// marks armour, read from amr_def_tbl at id-354. Both show hh to
								// the right of a slash and ii to its left.
								if((item_dat_tbl[cnt][0]&3)!=0) {
									if((item_dat_tbl[cnt][0]&1)!=0) {
										hh=get_have_wep_num(app,cnt,0);
										ii=get_have_wep_num(app,cnt,1);
										drawString_sub(app,"ＡＴＫ",yy+265,xx+60,8,KEY_DIR_6);
										draw_kazu_str_sub(app,wep_str_tbl[cnt-100],1,yy+367,xx+60,1,8,KEY_DIR_2);
									} else {
										drawString_sub(app,"ＤＥＦ",yy+265,xx+60,8,KEY_DIR_6);
										draw_kazu_str_sub(app,amr_def_tbl[cnt-354],1,yy+367,xx+60,1,8,KEY_DIR_2);
										hh=get_have_item_num(app,cnt,0);
										ii=get_have_item_num(app,cnt,1);
									}
									draw_kazu_str_sub(app,hh,1,yy+240,xx+60,1,8,KEY_DIR_2);
									drawString_sub(app,"／",yy+240-KEY_DIR_18-4,xx+60,8);
									draw_kazu_str_sub(app,ii,1,yy+240-KEY_DIR_SHARP-8,xx+60,1,8,KEY_DIR_2);
									drawString_sub(app,"所持数",yy+84,xx+60,8);
								} else {
									draw_kazu_str_sub(app,get_have_item_num(app,cnt,0),1,yy+240,xx+60,1,8,KEY_DIR_2);
									// + binds tighter than &, so the mask here is 260 (bits 4 and
									// 256). Those items show a second count after a slash. Mode 8
									// sets larger than one show their set size instead.
									if((item_dat_tbl[cnt][0]&4+256)!=0) {
										drawString_sub(app,"／",yy+240-KEY_DIR_18-4,xx+60,8);
										draw_kazu_str_sub(app,get_have_item_num(app,cnt,1),1,yy+240-KEY_DIR_SHARP-8,xx+60,1,8,KEY_DIR_2);
									}
									else if(app.shop_mode==8 && kakin_item_para[app.menu_csr,3]>1) {
										drawString_sub(app,""+kakin_item_para[app.menu_csr,3]+"個セット",yy+84,xx+KEY_DIR_23,8);
									}
									drawString_sub(app,"所持数",yy+84,xx+60,8);
								}
								if(app.shop_mode==8) {
									draw_kazu_str_sub(app,app.shop_price_list[app.menu_csr],1,yy+367+KEY_DIR_2,xx+KEY_DIR_13,1,8,KEY_DIR_2);
								} else {
									draw_kazu_str_sub(app,app.shop_price_list[app.menu_csr],1,yy+367,xx+KEY_DIR_13,1,8,KEY_DIR_2);
								}

								if(app.shop_mode==8) {
									__setColor(app,0xffba00);
									draw_ptn(app,277,yy+367-KEY_DIR_MENU,xx+KEY_DIR_9);
								} else if(app.shop_mode==4 || app.shop_mode==7) {
									__setColor(app,0xffba00);
									drawString_sub(app,"枚",yy+367+KEY_DIR_2+7,xx+KEY_DIR_13,8);
								} else {
									__setColor(app,0xffba00);
									drawString_sub(app,"Ｇ",yy+367+KEY_DIR_2+5,xx+KEY_DIR_13,8);
								}
							}
							// From 11 up the final yes/no overlay is drawn. Mode 1 uses prompt set
							// KEY_DIR_5, modes 4 and 7 use set KEY_DIR_6, and the rest use set
							// KEY_DIR_4.
							if(app.shop_sel_flg>=11) {
								if(app.shop_mode==8) {
									fillRectRGB(0,176,960,368,0x7f000000,0,1);
								} else {
									fillRectRGB(0,176,960,464,0x7f000000,0,1);
								}
								if(app.shop_mode==1) {
									sel_window_draw(app,8,205,menu_sel_str_tbl[KEY_DIR_5],menu_sel_ans_str_tbl[KEY_DIR_5],2,app.selAsk,14,0);
								} else if(app.shop_mode==7) {
									sel_window_draw(app,8,205,menu_sel_str_tbl[KEY_DIR_6],menu_sel_ans_str_tbl[KEY_DIR_6],2,app.selAsk,14,0);
								} else if(app.shop_mode==4) {
									sel_window_draw(app,8,205,menu_sel_str_tbl[KEY_DIR_6],menu_sel_ans_str_tbl[KEY_DIR_6],2,app.selAsk,14,0);
								} else {
									sel_window_draw(app,8,205,menu_sel_str_tbl[KEY_DIR_4],menu_sel_ans_str_tbl[KEY_DIR_4],2,app.selAsk,14,0);
								}
								__setColor(app,0xffff00);
								setShadowColor(app,0);
								if(app.shop_mode==8) {
									drawString_sub(app,"合計個数",480,259,9);
								} else if(app.shop_mode==4 || app.shop_mode==7) {
									drawString_sub(app,"合計枚数",480,259,9);
								} else {
									drawString_sub(app,"合計金額",480,259,9);
								}
								__setColor(app,0xffffff);
								if(app.shop_mode==8) {
									// In mode 8 the total and the icon are centred on x 480. half
									// = (digits*KEY_DIR_2+KEY_DIR_16)/2. The icon goes at
									// 480-half-3 and the number's right edge at
									// 480+half-KEY_DIR_2-3.
									draw_kazu_str_sub(app,app.shop_all_price,1,
										480+((kazu_keta_get(app,app.shop_all_price)*KEY_DIR_2+KEY_DIR_16)/2-KEY_DIR_2)-3,291,1,8,KEY_DIR_2);
								} else {
									draw_kazu_str_sub(app,app.shop_all_price,1,520,291,1,8,KEY_DIR_2);
								}

								__setColor(app,0xffba00);
								if(app.shop_mode==8) {
									draw_ptn(app,277,480-(kazu_keta_get(app,app.shop_all_price)*KEY_DIR_2+KEY_DIR_16)/2-3,290);
								} else if(app.shop_mode==4 || app.shop_mode==7) {
									drawString_sub(app,"枚",543,291,8,KEY_DIR_4);
								} else {
									drawString_sub(app,"Ｇ",541,291,8);
								}
							}
						}
					} else {
						fillRectRGB(0,0,960,640,0x7f000000,0,1);
						window_draw(app,8,205,944,230,1,5,100);
						__setColor(app,0xffffff);
						// The finished-trade notice picks its text from shop_sel_flg: KEY_DIR_7 or
						// KEY_DIR_14 mean bought, KEY_DIR_10 or KEY_DIR_13 mean exchanged, and
						// KEY_DIR_8 means sold. Other values show only the cursor. The whole
						// screen is touch key 14.
						if(app.shop_sel_flg==KEY_DIR_7 || app.shop_sel_flg==KEY_DIR_14) {
							drawString_sub(app,"購入しました。",960/2,307,9);
						} else if(app.shop_sel_flg==KEY_DIR_10 || app.shop_sel_flg==KEY_DIR_13) {
							drawString_sub(app,"交換しました。",960/2,307,9);
						} else if(app.shop_sel_flg==KEY_DIR_8) {
							drawString_sub(app,"売却しました。",960/2,307,9);
						}
						draw_ptn(app,214,860,355+app.sysTim/4%5);
						sys_key_req(14,-screen_ofx,-screen_ofy,screen_width,screen_height,1,2);
					}
				}

				// The party comparison is hidden only while a mode 8 dialog is open. Its base
				// position is 386-(n-1)*94, so 3 players give 198, and each player is 188 further
				// on.
				if(app.shop_sel_flg==0 || app.shop_mode!=8) {
					compare_posy=386-(player_num_get(app)-1)*47*2;
					ply_stat_one_draw_sub(app,compare_posy,7,7);
					if(app.mnuMax>0 && app.shop_item_list[app.menu_csr]<573 && app.menu_pos_spd_x==0 &&
						(item_dat_tbl[app.shop_item_list[app.menu_csr]][0]&1+2+4+256)!=0) {
						for(cnt=0; cnt<app.player_max; cnt++) {
							work=0;
							// The last argument depends on the item id: 2 from id 424 up, 1 from
							// id 354 up. Below that, bulk selling passes 150 plus the entry's
							// have_item_list value; otherwise it stays 0.
							if(app.shop_item_list[app.menu_csr]>=424) {
								work=2;
							} else if(app.shop_item_list[app.menu_csr]>=354) {
								work=1;
							} else if(app.shop_mode==1 || app.shop_mode==7) {
								if(app.shop_sell_type==0) {
									work=150+app.have_item_list[app.menu_csr];
								}
							}
							soubi_para_draw(app,app.scr_hensu[269+cnt],app.shop_item_list[app.menu_csr],compare_posy+KEY_DIR_16+cnt*94*2,7,work);
						}
					}
				}
				drawIconChangePhaCustom(app);

				ret|=4096;
			}
			if((flg&SYS_KEY_BUTTON_OFF)!=0) {
				int bup_alpha;
				// Slots are drawn from 2 down to 0, so slot 0 ends up on top. Slot values of 11
				// and above draw image 4 unshifted.
				for(cnt=2; cnt>=0; cnt--) {
					if(app.bupNum[cnt]!=0) {
						xx=app.bupPosX[cnt];
						yy=app.bupPosY[cnt];
						if(app.bupImg[cnt]>=11) {
							_drawImageNum(app,4,xx,yy);
						} else {
							// Slot 2 is pushed right and slot 1 left by screen_ofx, keeping them
							// at the screen edges on wide screens. Slot 1 is also mirrored, and
							// the mirror flag is cleared after each draw.
							if(cnt==2) {
								xx+=screen_ofx;
							} else if(cnt==1) {
								xx-=screen_ofx;
							}
							if(cnt==1) {
								//左向き
								shared_data.sprite_hanten_flg=1;
							}

							// The active speaker is drawn at full alpha 100. The other portraits
							// use KEY_DIR_ANA_ALL.
							if(app.bup_active_pos==cnt){
								bup_alpha = 100;
							}
							else{
								bup_alpha = KEY_DIR_ANA_ALL;
							}
							msg_bup_draw(app,xx,yy,app.bupChr[cnt],app.bupNum[cnt],app.face_type[cnt],app.mouth_type[cnt],app.tere_type[cnt],app.bupCnt[cnt],bup_alpha);
							shared_data.sprite_hanten_flg=0;
						}
					}
				}
			}
			if((flg&8)!=0 || app.scr_msg_win_put_flg!=0) {//会話窓
				//	message window
				if(isHideMessageWindow(app) == false) {
					// In text-box mode the window is centred and hidden while a choice waits
					// (scr_msg_wait 2). Otherwise the bottom message window is drawn, shifted by
					// the screen offsets.
					if(app.scr_tbox_msg_flg!=0) {
						if(app.scr_msg_wait!=2) {
							window_draw(app,80,160,800,242,8,5,100);
						}
					} else {
	                    msg_window_draw(app,0-screen_ofx,480+screen_ofy,0);
					}
				}
				ret|=8;
			}
			if((flg&SYS_KEY_BUTTON_MOVE_END)!=0) {//メッセージ
				scr_msg_draw(app);
				// Bits the message drawing left in cptDrw are merged into the working mask.
				flg|=app.cptDrw;
				ret|=SYS_KEY_BUTTON_MOVE_END;
			}
			if((flg&SYS_KEY_BUTTON_MOVE_END)!=0) {//名前
				// The name is drawn after the text, so the page's history slots 1-3 are filled
				// before scr_name_draw may hand the page to msg_rireki_set.
				scr_name_draw(app);
				ret|=SYS_KEY_BUTTON_MOVE_END;
			}
			if((flg&32768)!=0) {
				for(cnt=0; cnt<4; cnt++) {
					// Four free text lines are drawn, one font height apart, from y 186.
					_code_drawString(app,app.any_str[cnt],0,65535,USER_KEY_BUTTON_MAX,186+cnt*app.fontHeight,0,0xffff);
				}
				// The continue cursor shows when no effect runs or bit 128 of efe_draw_flg is set.
				if(app.efe_draw_flg==0 || (app.efe_draw_flg&128)!=0) {
					draw_ptn(app,214,894+screen_ofx,480+screen_ofy+104+app.sysTim/4%5);
				}
				ret|=32768;
			}
			// The mini map delay counts down once per call and stops at zero.
			if(app.mini_map_wait>0) {
				app.mini_map_wait--;
			}
			ret|=app.clrDrw;
			app.clrDrw=0;
		}
		return ret;
	}

	//	Top-left of the message text: the window's text area, or where a %p code put it.
	private int scr_msg_pos_x(gameSystem.GameLib app) {
		// In text-box mode text starts at 480. Otherwise a position set by a code wins, or
		// scr_msg_x is used when scr_msg_user_x is -1.
		return app.scr_tbox_msg_flg!=0 ? 480 : app.scr_msg_user_x!=-1 ? app.scr_msg_user_x : app.scr_msg_x;
	}
	private int scr_msg_pos_y(gameSystem.GameLib app) {
		// The y position checks scr_msg_user_x, not scr_msg_user_y, to decide whether a user
		// position is set. Without one, text starts 46 px into the bottom window.
		return app.scr_tbox_msg_flg!=0 ? 210 : 480+screen_ofy+(app.scr_msg_user_x!=-1 ? app.scr_msg_user_y : 46);
	}

	//	State pass (65534) over the page's lines: flag, variable, item and command codes run without
	//	drawing. The per-code counters restart each pass, so codes whose bit is already set are not
	//	applied again.
	private void scr_msg_code_set(gameSystem.GameLib app) {
		app.mes_flg_cnt=app.mes_hen_cnt=app.item_set_cnt=app.item_clr_cnt=app.mes_fuki_cnt=app.mes_flg_hen_rnd_cnt=app.tefe_set_cnt=app.top_msg_set_cnt=0;
		for(int line=0; line<3; line++) {
			if(!string.IsNullOrEmpty(app.scr_msg[line])) {
				// Each line sits 38 px below the last. Style 0 is used, and 65534 is passed as the
				// character count so codes run without drawing text.
				_code_drawString(app,app.scr_msg[line],0,65535,scr_msg_pos_x(app),scr_msg_pos_y(app)+line*38,0,65534);
			}
		}
	}

	//	Draws the page typed so far: scr_msg_put_cnt/KEY_DIR_6 characters, filled line by line; a
	//	line drawn whole also runs its codes. Each line is recorded into history slot line+1, and
	//	during a choice each option's marked span becomes touch key 14+option; while typing or
	//	waiting for the key, the whole screen is the select key (10), as on the other tap-to-go-on screens.
	private void scr_msg_draw(gameSystem.GameLib app) {
		int line,put,i,w;
		// rest is the number of characters revealed so far across the page.
		int rest=app.scr_msg_put_cnt/KEY_DIR_6;
		int flg=app.scr_tbox_msg_flg!=0 ? 1 : 32768;
		msg_show_flg=1;		// a message shows: paint_sub lets msg_skip_wait run down, so keys reach it
		app.mes_flg_cnt=app.mes_hen_cnt=app.item_set_cnt=app.item_clr_cnt=app.mes_fuki_cnt=app.mes_flg_hen_rnd_cnt=app.tefe_set_cnt=app.top_msg_set_cnt=0;
		for(line=0; line<3; line++) {
			// Characters are handed out line by line. With line lengths 10, 8 and 5 and rest 14,
			// the lines get 10, 4 and 0: rest turns to -4 and is clamped. Once put_cnt reaches the
			// page length, 65535 draws every line whole.
			put=app.scr_msg_put_cnt>=app.scr_msg_cnt_max ? 65535 : Math.Max(0,Math.Min(rest,app.scr_msg_cnt[line]));
			rest-=app.scr_msg_cnt[line];
			// Each line writes into history slot line+1 and starts that slot empty.
			app.scr_keep_msg_idx2=line+1;
			app.scr_keep_msg_line[line+1]=0;
			if(!string.IsNullOrEmpty(app.scr_msg[line])) {
				_code_drawString(app,app.scr_msg[line],0,65535,scr_msg_pos_x(app),scr_msg_pos_y(app)+line*38,flg,put);
				app.scr_msg_draw_cnt++;
			}
		}
		if(app.scr_msg_wait==2) {
			// uin_cnt/2 options are made, at most three. Each span runs from uin_posi[i][0] to
			// [2]. A span of zero or negative width falls back to 240, so [100,500,340] gives a
			// 240-wide key at (100,500).
			for(i=0; i<app.uin_cnt/2 && i<3; i++) {
				w=app.uin_posi[i][2]-app.uin_posi[i][0];
				sys_key_req(14+i,app.uin_posi[i][0],app.uin_posi[i][1],w>0 ? w : 240,38,1,2);
			}
		} else if(app.scr_msg_wait<=1) {
			sys_key_req(10,-screen_ofx,-screen_ofy,screen_width,screen_height,1,2);
		}
	}

	//	Speaker name set by %N (codes below 10 are party members), drawn into history slot 0, which
	//	msg_rireki_set keeps as the name. Once scr_go has marked the page as fully shown (999), the
	//	page goes to the history and keys are let through again.
	private void scr_name_draw(gameSystem.GameLib app) {
		// The name is drawn only for the %N indexes below 10, not for code 999, and not in
		// text-box mode. Slot 0 is selected before drawing so the name lands there.
		if(app.name_win_cod!=999 && app.name_win_idx<10 && app.scr_tbox_msg_flg==0) {
			app.scr_keep_msg_idx2=0;
			app.scr_keep_msg_line[0]=0;
			code_string_draw(app,get_chr_name(app,app.name_win_idx),app.scr_msg_x,480+screen_ofy+8,0,0,2);
		}
		// The four current lines are copied before msg_rireki_set runs. The marker is then reset
		// so the page is recorded once.
		if(app.scr_msg_draw_chk==999) {
			for(int i=0; i<4; i++) {
				app.save_now_scr_msg[i]=app.now_scr_msg[i];
			}
			msg_rireki_set(app);
			app.scr_msg_draw_chk=0;
		}
	}
}
