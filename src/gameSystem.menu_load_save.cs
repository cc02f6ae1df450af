/*
 * Drives the load screen and the exits from the save and option menus, with each screen registered
 * as a control, draw and return callback trio through add_menu when entered from the game, or run
 * as a game phase (gamPha 21 or 19) when title_jump is set. The selection-cursor state is copied
 * into the bk_ fields on entry and copied back on exit, so the parent menu's cursor survives. The
 * load screen moves through sys_menu_pha 21, for browsing pages of saved slots, and 22, for the
 * yes/no confirmation, with the return callbacks stepping back one phase at a time.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public partial class gameSystem
{
    /// <summary>
    /// Phase 25 closes the save screen and routes back to the shop, review, gacha or system menu;
    /// phase 26 only steps back to 25 and keeps the menu open.
    /// </summary>
    private void menu_save_ret(gameSystem.GameLib app)
	{
		this.kakin_point_henkou = false;
		if (app.kakin_shop_flg == 2 || app.kakin_shop_flg == 3 || app.kakin_gatya_flg > 0)
		{
			app.cptDrw |= 67108864;
		}
		if (app.sys_menu_pha == 25)
		{
			app.selNum = app.bk_selNum;
			app.selVec = app.bk_selVec;
			app.selMax = app.bk_selMax;
			app.selXlen = app.bk_selXlen;
			app.selLoopMode = app.bk_selLoopMode;
			// The selection state must be restored before this re-init, or the parent menu reopens
			// with the save screen's cursor limits.
			this.sel_ctrl_sub_init(app, 1, app.selSys, 5, 1, 1);
			app.sub_cock_draw_cancel_flg = 0;
			if (app.kakin_shop_flg == 2)
			{
				app.kakin_shop_flg = 1;
				app.sftKeyChg = 3;
				app.sftKeyChg2 = 0;
				if (app.selUse == 0)
				{
					app.menu_title = "購入";
				}
				else
				{
					app.menu_title = "ＳＨＯＰ";
					app.koukoku_buy_chk = 0;
				}
				app.review_flg = 0;
				app.kakin_jump_flg = 0;
				app.map_rewrite_flg = 1;
				// selOpt, selUse and selSubMnu hold the shop's own cursor, so copying them back
				// before kakin_sel_ctrl_init reopens the shop where it was left.
				app.selSys = app.selOpt;
				app.selGrp = app.selUse;
				app.selAsk = app.selSubMnu;
				this.kakin_sel_ctrl_init(app, app.selGrp);
			}
			else if (app.review_flg != 0)
			{
				app.menu_title = "レビュー";
			}
			else if (app.kakin_gatya_flg > 0)
			{
				app.selSys = app.selOpt;
				app.selGrp = app.selUse;
				// Leaving gacha mode happens only when its restored top-level cursor is 0;
				// otherwise gacha stays active and its selector is rebuilt.
				if (app.selSys == 0)
				{
					app.kakin_gatya_flg = 0;
				}
				this.kakin_sel_ctrl_init(app, app.selGrp);
			}
			else
			{
				app.selMnu = 8;
				if (app.kakin_shop_flg == 3)
				{
					app.selMnu = 11;
				}
			}
			kill_menu();
		}
		else if (app.sys_menu_pha == 26)
		{
			app.sys_menu_pha = 25;
			if (app.clr_save_flg != 0)
			{
				app.sftKeyChg = 9;
			}
			app.sftKeyChg2 = 0;
		}
	}

	/// <summary>
	/// Backs up the caller's cursor first so that menu_load_ret or the title exit path can restore
	/// it exactly.
	/// </summary>
	private void menu_load_init(gameSystem.GameLib app)
	{
		app.bk_selNum = app.selNum;
		app.bk_selVec = app.selVec;
		app.bk_selMax = app.selMax;
		app.bk_selXlen = app.selXlen;
		app.bk_selLoopMode = app.selLoopMode;
		// The starting page comes from sys_save[4]; menu_idx_start records the page shown when no
		// flick is in progress.
		app.menu_csr = app.sys_save[4];
		app.selSys = 1;
		app.menu_idx_start = app.menu_csr;
		this.save_item_make(app);
		app.sftKeyChg = 3;
		app.genFlg = 0;
		app.selGrp = 1;
		app.loadAsk = 0;
		if (app.title_jump == 0)
		{
			add_menu(new gameSystem.Delegate(this.menu_load_ctrl), new gameSystem.Delegate(this.menu_load_draw), new gameSystem.Delegate(this.menu_load_ret));
			app.sub_cock_draw_cancel_flg = 1;
		}
		else
		{
			app.sftKeyChg2 = 0;
			app.gamPha = 21;
		}
		app.selEqu = 3;
		// The final selEqu of 5 is the page count, so a stored cursor of 5 or more falls back to
		// page 0.
		app.selEqu = 5;
		if (app.menu_csr >= app.selEqu)
		{
			app.menu_csr = 0;
		}
		app.menu_title = "ロード";
		this.menu_flick_init(app);
		this.page_window_touch_init(app);
		app.sys_menu_pha = 21;
	}

	/// <summary>
	/// Runs once per frame, and only while no menu animation is timing out.
	/// </summary>
	private void menu_load_ctrl(gameSystem.GameLib app)
	{
		int num = 0;
		int num3 = 0;
		if (app.menu_act_time == 0 && app.title_menu_end_flg == 0)
		{
			if (app.sys_menu_pha == 21)
			{
				// A flick result of 0 means no swipe, so a tap on the page indicator is checked
				// instead: a tap on another page animates there and a tap on the current page just
				// resets touch tracking; 2 and 3 jump to the first and last page.
				int num4 = this.menu_flick_chk(app, app.menu_csr, app.selEqu - 1);
				if (num4 == 0)
				{
					num4 = this.page_window_touch_ctrl(app, 480, 83, 28, 36, app.selEqu, app.menu_csr);
					if (num4 > 0)
					{
						if (num4 - 1 != app.menu_idx_start)
						{
							this.snd_req_sub(app, 23, 1);
							this.menu_flick_set(app, num4 - 1, app.menu_idx_start, 1, 0);
						}
						else
						{
							this.page_window_touch_init(app);
						}
					}
				}
				else if (num4 == 2)
				{
					this.menu_flick_set(app, 0, app.menu_idx_start, 1, 1);
				}
				else if (num4 == 3)
				{
					this.menu_flick_set(app, app.selEqu - 1, app.menu_idx_start, 1, 1);
				}
				if (app.genCnt == 0 && (app.selGrp != 0 || app.title_jump != 0))
				{
					// Slots can be picked only once genCnt has reached 0 and the menu is either
					// selected or opened from the title.
					app.menu_sel = this.menu_proc(app, app.menu_one_page_data, app.selEqu, app.selEqu, -1, -1, 95, 0, -1, app.cur_col, -1, 64, 3);
				}
				else
				{
					app.menu_sel = -1;
				}
				// When a flick finishes, menu_idx_start is moved to the new page; a pending jump
				// target overrides the plain cursor and is then cleared to -1.
				num4 = this.menu_flick_ctrl(app, ref app.menu_csr, 1);
				if (num4 != 0)
				{
					if (app.menu_flick_jump_idx >= 0)
					{
						app.menu_idx_start = (app.menu_csr = app.menu_flick_jump_idx);
						app.menu_flick_jump_idx = -1;
					}
					else
					{
						app.menu_idx_start = app.menu_csr;
					}
				}
				// An empty slot, with element 0 at 0, is ignored; a slot whose element 4 is 0 is
				// refused with a dialog while ttl_btl_flg is set.
				if ((app.selGrp != 0 || app.title_jump != 0) && app.menu_sel != -1 && (app.joyTrg & 768L) == 0L && app.sav_tmp_dat[app.menu_sel][0] != 0)
				{
					if (app.sav_tmp_dat[app.menu_sel][4] == 0 && app.ttl_btl_flg)
					{
						app.dialogFlg = 4;
						dialog(app, "どこでもバトルに使用できないセーブデータです。");
					}
					else
					{
						app.selAsk = 0;
						this.sel_ctrl_init(app, 1, app.selAsk, 2);
						app.sys_menu_pha = 22;
						app.sftKeyChg2 = 0;
					}
				}
			}
			else if (app.sys_menu_pha == 22)
			{
				if ((app.joyTrg & 786432L) != 0L)
				{
					// A direct key sets the answer; pressing the already chosen answer, or any
					// change in touch mode, confirms at once through num.
					int num5 = get_sc_key_idx(app.joyTrg & 786432L);
					int num6 = num5 - 4;
					if (app.selAsk != num6)
					{
						app.selAsk = num6;
						this.sel_ctrl_init(app, 1, app.selAsk, 2);
						if (this.touch_mode == 0)
						{
							this.snd_req_sub(app, 22, 1);
						}
						else
						{
							num = 1;
						}
					}
					else
					{
						num = 1;
					}
				}
				else
				{
					app.selAsk = this.sel_ctrl(app);
				}
				if ((app.joyTrg & 256L) != 0L)
				{
					this.snd_req_sub(app, 23, 1);
					app.sys_menu_pha = 21;
					// num3 marks this cancel as handled, so the title exit check below does not
					// also fire on the same press.
					num3 = 1;
					app.sftKeyChg2 = 0;
				}
				else if ((app.joyTrg & 1024L) != 0L || num != 0)
				{
					this.snd_req_sub(app, 23, 1);
					num3 = 1;
					// Answer 1 is the second choice and returns to browsing; any other answer
					// loads.
					if (app.selAsk == 1)
					{
						app.sys_menu_pha = 21;
						app.sftKeyChg2 = 0;
					}
					else
					{
						app.sync_time = 55;
						this.snd_stop(app, 0);
						this.image_delete(app, 1);
						this.image_delete(app, 2);
						this.image_delete(app, 9);
						this.image_delete(app, 3);
						this.image_delete(app, 10);
						// The pending btl_shouhi_agp_num is added into kakin_hensu, saved and
						// zeroed before loading, so it is applied once and not lost to the loaded
						// state.
						if (app.btl_jump != 0 && app.btl_shouhi_agp_num != 0)
						{
							this.sint_add(app, app.kakin_hensu, 0, app.btl_shouhi_agp_num);
							this.data_idx_save_short(app, app.kakin_hensu, 6, 0, app.kakin_hensu.Length);
							this.kakin_point_update(app);
							app.btl_shouhi_agp_num = 0;
						}
						// Slot numbers skip index 3: selections 0 to 2 load slots 0 to 2, while 3
						// and 4 load slots 4 and 5 (3 becomes 4).
						if (app.menu_sel < 3)
						{
							this.game_load(app, app.menu_sel);
						}
						else
						{
							this.game_load(app, app.menu_sel + 1);
						}
						app.not_flip_cnt = 1;
						if (app.title_jump == 0)
						{
							kill_menu_all();
						}
						if (app.ttl_btl_flg)
						{
							// The current values are copied to 1227–1232 before being overwritten,
							// and only when 299 is not already 29, so a second pass cannot
							// overwrite the backup with the forced values.
							if (app.scr_hensu[299] != 29)
							{
								app.scr_hensu[1227] = app.scr_hensu[294];
								app.scr_hensu[1228] = app.scr_hensu[295];
								app.scr_hensu[1229] = app.scr_hensu[299];
								app.scr_hensu[1230] = app.scr_hensu[1114];
								app.scr_hensu[1231] = app.scr_hensu[260];
								app.scr_hensu[1232] = app.scr_flg[37];
								app.scr_hensu[294] = 540;
								app.scr_hensu[295] = 960;
								app.scr_hensu[1110] = 1;
								app.scr_hensu[299] = 29;
								app.scr_hensu[260] = 29;
								if (app.scr_hensu[260] <= 9 && app.scr_hensu[260] > 0)
								{
									app.scr_hensu[1114] = app.scr_hensu[260];
								}
								app.scr_flg[37] = 0;
							}
							app.ttl_btl_flg = false;
						}
					}
				}
			}
		}
		if (app.title_jump != 0 && app.menu_act_time == 0)
		{
			// A cancel on the previous frame set title_menu_end_flg; this frame restores the
			// cursor, game phase and background music and clears both title flags.
			if (app.title_menu_end_flg != 0)
			{
				app.selNum = app.bk_selNum;
				app.selVec = app.bk_selVec;
				app.selMax = app.bk_selMax;
				app.selXlen = app.bk_selXlen;
				app.selLoopMode = app.bk_selLoopMode;
				app.gamPha = app.bk_gamPha;
				this.bgm_req(app, app.bk_bgm);
				app.sftKeyChg = 3;
				app.sftKeyChg2 = 0;
				if (app.title_jump != 0)
				{
					app.sftKeyChg2 = 0;
					app.sftKeyChg2 = 7;
				}
				this.sel_ctrl_sub_init(app, 1, app.selSys, 5, 1, 1);
				app.map_rewrite_flg = 1;
				app.title_jump = 0;
				app.title_menu_end_flg = 0;
			}
			else if (num3 == 0 && app.sys_menu_pha == 21 && app.genCnt == 0 && (app.joyTrg & 256L) != 0L)
			{
				this.snd_req_sub(app, 23, 1);
				app.title_menu_end_flg = 1;
				app.sftKeyChg = 0;
			}
		}
	}

	private void menu_load_draw(gameSystem.GameLib app)
	{
		string[] array = new string[2];
		int num = 1;
		int num2 = 0;
		int num3 = 0;
		this.snd_on_off_chk(app);
		int menu_csr = app.menu_csr;
		this.window_draw(app, 6, 66, 948, 456, 4, 1, 100);
		if (app.menu_flick_jump_idx >= 0)
		{
			this.page_window_draw(app, 480, 83, 28, 36, app.selEqu, app.menu_flick_jump_idx, 0, 960);
		}
		else
		{
			this.page_window_draw(app, 480, 83, 28, 36, app.selEqu, app.menu_csr, app.menu_pos_add_x, 960);
		}
		drag_area_set(0, -this.screen_ofx, -this.screen_ofy, this.screen_width, this.screen_height, 0, 0, 0, 0, 0, 0, 0, 0);
		// During a flick (menu_pos_add_x not 0) two pages are drawn with clipping off and an
		// offset camera; otherwise only the current page is drawn.
		if (app.menu_pos_add_x != 0)
		{
			req_flush(1);
			this.g2d_req_init(this.layer_zoom[this.cam_layer], (float)(num2 + this.screen_ofx), (float)(num3 - this.screen_ofy), 960f, 640f, 480f, 320f);
			this.clip_enable_flg = false;
			num2 -= 0 + this.screen_ofx;
			num3 -= 0 + this.screen_ofy;
			num = 2;
		}
		for (int i = 0; i < num; i++)
		{
			int num4 = num2 + 480 + app.menu_pos_add_x;
			int num5 = 1;
			// A positive offset means the neighbour is the previous page, placed 960 to the left:
			// cursor 2 with offset 100 draws page 2 at x 580 and page 1 at x −380.
			if (i != 0 && app.menu_pos_add_x > 0)
			{
				num5 = -1;
			}
			if (app.menu_flick_jump_idx >= 0 && i > 0)
			{
				menu_csr = app.menu_flick_jump_idx;
			}
			else
			{
				menu_csr += i * num5;
			}
			num4 += 960 * (i * num5);
			int num6 = num3 + 106 - 40;
			this.save_item_draw(app, menu_csr, num4, num6, menu_csr);
		}
		if (app.menu_pos_add_x != 0)
		{
			req_flush(1);
			this.g2d_req_init(this.layer_zoom[this.cam_layer]);
			this.clip_enable_flg = true;
		}
		// sysTim / 4 % 4 moves each arrow by 0 to 3 pixels, changing every four ticks.
		this.draw_ptn_sub2(app, 254, 10 - app.sysTim / 4 % 4, 288, 100, 100, 0, 70, 100, 0, 0, 0, 0, 0, 0);
		this.sys_key_req(12, 10, 290, 50, 60, 1, 2);
		this.draw_ptn_sub2(app, 255, 900 + app.sysTim / 4 % 4, 288, 100, 100, 0, 70, 100, 0, 0, 0, 0, 0, 0);
		this.sys_key_req(13, 895, 290, 50, 60, 1, 2);
		if (app.sys_menu_pha == 22)
		{
			// menu_sel is zero-based, so the prompt shows slot number menu_sel + 1; the second
			// line is left empty when opened from the title.
			array[0] = string.Format("データ．{0}をロードしますか？", this.get_str_large_num(app, app.menu_sel + 1, 1));
			if (app.title_jump == 0)
			{
				array[1] = "注意：現在のプレイ状況は失われます！";
			}
			else
			{
				array[1] = string.Empty;
			}
			fillRectRGB(0, 0, 960, 640, 2130706432, 0, 1);
			// selAsk + 1 & 1 inverts the answer, passing 1 for selAsk 0 and 0 for selAsk 1.
			this.sel_window_draw(app, 8, 205, array, this.menu_sel_ans_str_tbl[7], 2, app.selAsk + 1 & 1, 19, 1);
		}
	}

	/// <summary>
	/// In phase 21 this closes the load menu and returns to the system menu on item 8; in phase 22
	/// it only dismisses the confirmation.
	/// </summary>
	private void menu_load_ret(gameSystem.GameLib app)
	{
		if (app.sys_menu_pha == 21)
		{
			app.selNum = app.bk_selNum;
			app.selVec = app.bk_selVec;
			app.selMax = app.bk_selMax;
			app.selXlen = app.bk_selXlen;
			app.selLoopMode = app.bk_selLoopMode;
			this.sel_ctrl_sub_init(app, 1, app.selSys, 5, 1, 1);
			app.title_jump = 0;
			app.sub_cock_draw_cancel_flg = 0;
			app.menu_title = "SYSTEM";
			app.selMnu = 8;
			kill_menu();
		}
		else if (app.sys_menu_pha == 22)
		{
			app.sys_menu_pha = 21;
		}
	}

	/// <summary>
	/// Resets the option cursors and the two sound-change flags before the menu appears.
	/// </summary>
	private void menu_option_init(gameSystem.GameLib app)
	{
		this.sel_ctrl_init(app, 0, 0, 20);
		app.selOptSta = 0;
		app.selOpt = 0;
		app.sftKeyChg = 3;
		app.sftKeyChg2 = 0;
		app.selGrp = 4;
		app.selSubMnu = 0;
		app.genCnt = 0;
		app.selEqu = 0;
		// The current background music number is stored in both bk_bgm and bk_bgm2 when the menu
		// opens.
		app.bk_bgm = this.shared_data.bgm_no;
		app.selItm = 0;
		app.selPos = 0;
		app.bk_bgm2 = app.bk_bgm;
		for (int i = 0; i < 2; i++)
		{
			app.opt_sound_chg_flg[i] = 0;
		}
		if (app.title_jump == 0)
		{
			add_menu(new gameSystem.Delegate(this.menu_option_ctrl), new gameSystem.Delegate(this.menu_option_draw), new gameSystem.Delegate(this.menu_option_ret));
			app.sub_cock_draw_cancel_flg = 1;
		}
		else
		{
			app.sftKeyChg2 = 0;
			app.gamPha = 19;
		}
		app.menu_title = "オプション";
		this.menu_flick_init(app);
		this.page_window_touch_init(app);
		this.analytics_option_change_chk_start(app);
	}

	/// <summary>
	/// Save screen, built like the load screen: sys_menu_pha 25 browses the five slots and 26 asks
	/// for confirmation. Opened from the title side (title_jump, the clear data save) it runs as
	/// game phase 25 instead of a menu.
	/// </summary>
	private void menu_save_init(gameSystem.GameLib app)
	{
		app.bk_selNum = app.selNum;
		app.bk_selVec = app.selVec;
		app.bk_selMax = app.selMax;
		app.bk_selXlen = app.selXlen;
		app.bk_selLoopMode = app.selLoopMode;
		app.menu_csr = app.sys_save[4];
		// selSys 0 is the save entry of the system menu; save_item_draw shows every slot usable.
		app.selSys = 0;
		this.save_item_make(app);
		app.sftKeyChg = 3;
		if (app.clr_save_flg != 0)
		{
			app.sftKeyChg = 9;
		}
		app.genFlg = 0;
		app.selGrp = 1;
		if (app.title_jump == 0)
		{
			add_menu(new gameSystem.Delegate(this.menu_save_ctrl), new gameSystem.Delegate(this.menu_save_draw), new gameSystem.Delegate(this.menu_save_ret));
			app.sub_cock_draw_cancel_flg = 1;
		}
		else
		{
			app.sftKeyChg2 = 0;
			app.gamPha = 25;
		}
		app.selEqu = 5;
		if (app.menu_csr < 0 || app.menu_csr >= app.selEqu)
		{
			app.menu_csr = 0;
		}
		app.menu_idx_start = app.menu_csr;
		app.menu_title = "セーブ";
		this.menu_flick_init(app);
		this.page_window_touch_init(app);
		app.sys_menu_pha = 25;
	}

	private void menu_save_ctrl(gameSystem.GameLib app)
	{
		int num = 0;
		int num3 = 0;
		if (app.menu_act_time == 0 && app.title_menu_end_flg == 0)
		{
			if (app.sys_menu_pha == 25)
			{
				int num4 = this.menu_flick_chk(app, app.menu_csr, app.selEqu - 1);
				if (num4 == 0)
				{
					num4 = this.page_window_touch_ctrl(app, 480, 83, 28, 36, app.selEqu, app.menu_csr);
					if (num4 > 0)
					{
						if (num4 - 1 != app.menu_idx_start)
						{
							this.snd_req_sub(app, 23, 1);
							this.menu_flick_set(app, num4 - 1, app.menu_idx_start, 1, 0);
						}
						else
						{
							this.page_window_touch_init(app);
						}
					}
				}
				else if (num4 == 2)
				{
					this.menu_flick_set(app, 0, app.menu_idx_start, 1, 1);
				}
				else if (num4 == 3)
				{
					this.menu_flick_set(app, app.selEqu - 1, app.menu_idx_start, 1, 1);
				}
				if (app.genCnt == 0)
				{
					app.menu_sel = this.menu_proc(app, app.menu_one_page_data, app.selEqu, app.selEqu, -1, -1, 95, 0, -1, app.cur_col, -1, 64, 3);
				}
				else
				{
					app.menu_sel = -1;
				}
				num4 = this.menu_flick_ctrl(app, ref app.menu_csr, 1);
				if (num4 != 0)
				{
					if (app.menu_flick_jump_idx >= 0)
					{
						app.menu_idx_start = (app.menu_csr = app.menu_flick_jump_idx);
						app.menu_flick_jump_idx = -1;
					}
					else
					{
						app.menu_idx_start = app.menu_csr;
					}
				}
				// Empty slots and used ones alike can be saved to.
				if (app.menu_sel != -1 && (app.joyTrg & 768L) == 0L)
				{
					app.selAsk = 0;
					this.sel_ctrl_init(app, 1, app.selAsk, 2);
					app.sys_menu_pha = 26;
					app.sftKeyChg2 = 0;
				}
			}
			else if (app.sys_menu_pha == 26)
			{
				if ((app.joyTrg & 786432L) != 0L)
				{
					int num6 = get_sc_key_idx(app.joyTrg & 786432L) - 4;
					if (app.selAsk != num6)
					{
						app.selAsk = num6;
						this.sel_ctrl_init(app, 1, app.selAsk, 2);
						if (this.touch_mode == 0)
						{
							this.snd_req_sub(app, 22, 1);
						}
						else
						{
							num = 1;
						}
					}
					else
					{
						num = 1;
					}
				}
				else
				{
					app.selAsk = this.sel_ctrl(app);
				}
				if ((app.joyTrg & 256L) != 0L)
				{
					this.snd_req_sub(app, 23, 1);
					app.sys_menu_pha = 25;
					num3 = 1;
					app.sftKeyChg2 = 0;
				}
				else if ((app.joyTrg & 1024L) != 0L || num != 0)
				{
					this.snd_req_sub(app, 23, 1);
					num3 = 1;
					app.sys_menu_pha = 25;
					app.sftKeyChg2 = 0;
					if (app.selAsk != 1)
					{
						// Menu entries 3 and 4 are save numbers 4 and 5, as in the load screen.
						int ret = this.game_save(app, this.now_get_game_time(app), app.menu_sel < 3 ? app.menu_sel : app.menu_sel + 1);
						this.save_item_make(app);
						app.dialogFlg = 4;
						dialog(app, ret > 0 ? "セーブしました。" : "セーブできませんでした。");
						if (app.title_jump != 0)
						{
							app.title_menu_end_flg = 1;
						}
						else
						{
							// The point shop and the review prompt saved first and go on here: the
							// review opens the store page, a purchase finds no store and so stays
							// unpaid. The return path (menu_save_ret, then menu_ctrl) reopens the
							// shop while review_flg is still set, so it is kept for it.
							if (ret > 0 && app.review_flg != 0)
							{
								this.review_jump_set(app);
								app.review_flg = 1;
							}
							menu_ret_snd_cancel_flg = 1;
							menu_ret_req_flg = 1;
						}
					}
				}
			}
		}
		if (app.title_jump != 0 && app.menu_act_time == 0)
		{
			if (app.title_menu_end_flg != 0)
			{
				app.selNum = app.bk_selNum;
				app.selVec = app.bk_selVec;
				app.selMax = app.bk_selMax;
				app.selXlen = app.bk_selXlen;
				app.selLoopMode = app.bk_selLoopMode;
				// The clear data save comes from the ending, so it leaves to the title.
				app.gamPha = app.clr_save_flg != 0 ? 5 : app.bk_gamPha;
				this.bgm_req(app, app.bk_bgm);
				app.sftKeyChg = 3;
				app.sftKeyChg2 = 7;
				this.sel_ctrl_sub_init(app, 1, app.selSys, 5, 1, 1);
				app.map_rewrite_flg = 1;
				app.title_jump = 0;
				app.title_menu_end_flg = 0;
			}
			else if (num3 == 0 && app.sys_menu_pha == 25 && app.genCnt == 0 && (app.joyTrg & 256L) != 0L)
			{
				this.snd_req_sub(app, 23, 1);
				app.title_menu_end_flg = 1;
				app.sftKeyChg = 0;
			}
		}
	}

	// The slot pages are the load screen's; only the confirmation differs.
	private void menu_save_draw(gameSystem.GameLib app)
	{
		this.menu_load_draw(app);
		if (app.sys_menu_pha == 26)
		{
			string[] array = new string[2];
			array[0] = string.Format("データ．{0}にセーブしますか？", this.get_str_large_num(app, app.menu_sel + 1, 1));
			array[1] = app.sav_tmp_dat[app.menu_sel][0] != 0 ? "注意：データは上書きされます！" : string.Empty;
			fillRectRGB(0, 0, 960, 640, 2130706432, 0, 1);
			this.sel_window_draw(app, 8, 205, array, this.menu_sel_ans_str_tbl[7], 2, app.selAsk + 1 & 1, 19, 1);
		}
	}

	/// <summary>
	/// The input side of a paged list with one entry on each of page_max pages (the save slots):
	/// left/right or the arrow keys slide to the neighbouring page, wrapping at the ends, and the
	/// select key or the slot's button (KEY_DIR_4) picks the entry under app.menu_csr, which is
	/// returned; otherwise -1. The position, size and colour arguments set the list's own
	/// drawing, which the save screens do themselves through save_item_draw.
	/// </summary>
	private int menu_proc(gameSystem.GameLib app, string[] item_str, int item_max, int page_max, int x, int y, int w, int h, int title, int col, int sel_col, int item_h, int line_max)
	{
		if (app.menu_pos_spd_x != 0 || app.menu_pos_add_x != 0 || page_max <= 0)
		{
			return -1;
		}
		if ((app.joyCnt & 128L) != 0L || (app.joyTrg & gameSystem._KEY_DIR_SC_UP) != 0L)
		{
			this.snd_req_sub(app, gameSystem.KEY_DIR_8, 1);
			if (app.menu_csr > 0)
			{
				app.menu_pos_spd_x = 1;
			}
			else
			{
				this.menu_flick_set(app, page_max - 1, app.menu_csr, 1, 1);
			}
			return -1;
		}
		if ((app.joyCnt & 64L) != 0L || (app.joyTrg & gameSystem._KEY_DIR_SC_DN) != 0L)
		{
			this.snd_req_sub(app, gameSystem.KEY_DIR_8, 1);
			if (app.menu_csr < page_max - 1)
			{
				app.menu_pos_spd_x = -1;
			}
			else
			{
				this.menu_flick_set(app, 0, app.menu_csr, 1, 1);
			}
			return -1;
		}
		if ((app.joyTrg & (gameSystem._KEY_DIR_SELECT | gameSystem._KEY_DIR_4)) != 0L && app.menu_csr >= 0 && app.menu_csr < item_max && !string.IsNullOrEmpty(item_str[app.menu_csr]))
		{
			return app.menu_csr;
		}
		return -1;
	}
}
