/*
 * Runs three option screens as ctrl, draw and ret callbacks that share one GameLib state object.
 * The pad placement screen keeps the pad offset in selEqu and genCnt, the move mode flag in selItm
 * and the step acceleration in selUse. It commits the offset through key_pos_chg and key_pos_save
 * only on confirm or return. The help screen uses sys_menu_pha to switch between a ten-entry topic
 * grid and a clipped text view scrolled in pixels through help_idx_sta. When title_jump is set,
 * each ctrl method also handles its own exit instead of going through the registered ret callback.
 */
using System;
using System.Xml.Serialization;

public partial class gameSystem
{
	private int	disp_size_ofs;
	// Placeholder help, the real topics and texts unknown: the grid's ten topics, two description lines each, and a text of one line padded with blank lines to the 15 a page shows (the scroll sums take no fewer).
	private static string[]	help_head							= {"項目１", "項目２", "項目３", "項目４", "項目５", "項目６", "項目７", "項目８", "項目９", "項目１０"};
	private string[]	help_head_setumei					= {"この項目の説明は未作成です。", "", "この項目の説明は未作成です。", "", "この項目の説明は未作成です。", "", "この項目の説明は未作成です。", "", "この項目の説明は未作成です。", "", "この項目の説明は未作成です。", "", "この項目の説明は未作成です。", "", "この項目の説明は未作成です。", "", "この項目の説明は未作成です。", "", "この項目の説明は未作成です。", ""};
	private short[]	help_ptn								= {};
	private int[][]	help_ptn_tbl							= {};
	private static string[][]	help									= System.Linq.Enumerable.ToArray(System.Linq.Enumerable.Repeat(System.Linq.Enumerable.ToArray(System.Linq.Enumerable.Prepend(System.Linq.Enumerable.Repeat("", 14), "この項目の本文は未作成です。")), 10));
	private void menu_setting_ctrl(gameSystem.GameLib app)
	{
		// num becomes 1 when a touch shortcut should act as a confirm press this frame; num3 and
		// num4 are the fixed base offsets of the pad, and the clamps below keep the pad inside the
		// area x 30..470, y 170..610.
		int num = 0;
		int num3 = 44;
		int num4 = 340;
		int num5;
		bool flag;
		// Input is handled only while no menu animation runs and no exit is pending, and only when
		// selGrp is set or the screen was opened from the title.
		if (app.menu_act_time == 0 && app.title_menu_end_flg == 0 && (app.selGrp != 0 || app.title_jump != 0))
		{
			// A shortcut hit on the already selected entry always confirms it. With touch_mode
			// nonzero, a hit on another entry selects it and confirms it in the same frame.
			// Otherwise the hit only moves the cursor, with a sound.
			if ((app.joyCnt & 1225L) == 0L && (app.joyTrg & 114688L) != 0L)
			{
				num5 = this.get_sc_key_idx(app.joyTrg & 114688L);
				if (num5 != app.selAsk)
				{
					app.selAsk = num5;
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
			// This branch runs on a touch/analog position, or on held direction bits while move
			// mode (selItm) is on.
			if ((app.joy & 2251799813685248L) != 0L || (app.selItm != 0 && (app.joy & 201L) != 0L))
			{
				int num6 = this.get_sys_image_size(2, 0);
				int num7 = this.get_sys_image_size(2, 1);
				// When either enlarged-pad setting is on, the pad is drawn at 120%, so the clamp
				// size grows too. For example, 100 becomes 120.
				if (app.sys_save[28] == 3 || app.sys_save[42] == 1)
				{
					num6 = num6 * 120 / 100;
					num7 = num7 * 120 / 100;
				}
				if ((app.joy & 2251799813685248L) != 0L)
				{
					// Centres the pad on the touch point by subtracting half its size and the base
					// offset.
					app.selEqu = (int)this.shared_data.analog_gage_x_w[1] - num6 / 2 - num3;
					app.genCnt = (int)this.shared_data.analog_gage_y_w[1] - num7 / 2 - num4 - this.screen_ofy * 2;
				}
				else
				{
					// Each held direction steps 10 + selUse and then raises selUse up to 10, so a
					// held key moves 10, 11, ... and settles at 20 per frame. Two bits held
					// together raise selUse twice.
					if ((app.joy & 1L) != 0L)
					{
						app.genCnt -= 10 + app.selUse;
						app.selUse++;
						if (app.selUse > 10)
						{
							app.selUse = 10;
						}
					}
					if ((app.joy & 8L) != 0L)
					{
						app.genCnt += 10 + app.selUse;
						app.selUse++;
						if (app.selUse > 10)
						{
							app.selUse = 10;
						}
					}
					if ((app.joy & 128L) != 0L)
					{
						app.selEqu -= 10 + app.selUse;
						app.selUse++;
						if (app.selUse > 10)
						{
							app.selUse = 10;
						}
					}
					if ((app.joy & 64L) != 0L)
					{
						app.selEqu += 10 + app.selUse;
						app.selUse++;
						if (app.selUse > 10)
						{
							app.selUse = 10;
						}
					}
				}
				// Clamp example: with a pad width of 100, selEqu stays within -14..326, because 44
				// + selEqu must lie in 30..370.
				if (num3 + app.selEqu < 30)
				{
					app.selEqu = 30 - num3;
				}
				else if (num3 + app.selEqu + num6 > 470)
				{
					app.selEqu = 470 - num3 - num6;
				}
				if (num4 + app.genCnt < 170)
				{
					app.genCnt = 170 - num4;
				}
				else if (num4 + app.genCnt + num7 > 610)
				{
					app.genCnt = 610 - num4 - num7;
				}
			}
			else if (app.selItm == 0 || num == 1)
			{
				// Confirm comes from the trigger bit or from a touch shortcut that set num above.
				flag = (app.joyTrg & 1024L) != 0L;
				if (flag || num == 1)
				{
					this.snd_req_sub(app, 23, 1);
					if (app.selAsk == 0)
					{
						// genFlg marks that the new position must be committed. From the title it
						// is committed here directly; otherwise menu_setting_ret commits it,
						// because genFlg is already 1 and selItm was cleared first.
						app.genFlg = 1;
						if (app.title_jump != 0)
						{
							app.genFlg = 0;
							app.sub_menu_flg = 0;
							app.selItm = 0;
							app.selUse = 0;
							this.key_pos_chg(app.selEqu, app.genCnt);
							this.key_pos_save(app, app.selEqu, app.genCnt);
							app.menu_title = "オプション";
						}
						else
						{
							app.selItm = 0;
							app.selUse = 0;
							this.menu_setting_ret(app);
						}
					}
					else if (app.selAsk == 1)
					{
						// Reset puts the pad back at the base offset. For an enlarged pad, genCnt
						// is set so the pad's bottom meets the area bottom. For example, height
						// 100 gives 610 - (340 + 120) = 150.
						app.selEqu = 0;
						app.genCnt = 0;
						if (app.sys_save[28] == 3 || app.sys_save[42] == 1)
						{
							app.genCnt = 610 - (340 + this.get_sys_image_size(2, 1) * 120 / 100);
						}
					}
					else
					{
						// Transparency cycles 10, 20, ... 100 and then back to 10, and is saved
						// straight away with the rest of sys_save.
						app.sys_save[44] += 10;
						if (app.sys_save[44] > 100)
						{
							app.sys_save[44] = 10;
						}
						this.data_idx_save(app, app.sys_save, 0, 0, 256);
					}
				}
				else if ((app.joyCnt & 128L) != 0L)
				{
					this.snd_req_sub(app, 22, 1);
					// Enters move mode, where the held direction bits above move the pad.
					app.selItm = 1;
				}
				else if ((app.joyCnt & 9L) != 0L)
				{
					this.snd_req_sub(app, 22, 1);
					if ((app.joyCnt & 8L) != 0L)
					{
						// The cursor wraps over the three entries: place, reset and transparency.
						app.selAsk++;
						if (app.selAsk > 2)
						{
							app.selAsk = 0;
						}
					}
					else
					{
						app.selAsk--;
						if (app.selAsk < 0)
						{
							app.selAsk = 2;
						}
					}
				}
			}
			else if ((app.joy & 201L) == 0L)
			{
				// When no direction bit is held in move mode, selUse drops to 0, so the next press
				// starts again at a step of 10.
				app.selUse = 0;
			}
		}
		// When opened from the title, this method handles leaving the screen itself. Once
		// title_menu_end_flg is set, it clears the sub-menu state and hands control to
		// menu_option_ctrl.
		if (app.title_jump != 0 && app.menu_act_time == 0)
		{
			if (app.title_menu_end_flg != 0)
			{
				app.sub_menu_flg = 0;
				app.genFlg = 0;
				app.genCnt = 0;
				this.menu_option_ctrl(app);
			}
			else if ((app.joyTrg & 256L) != 0L)
			{
				flag = (app.joyTrg & 256) == 0;
				if (flag)
				{
					this.snd_req_sub(app, 23, 1);
					app.title_menu_end_flg = 1;
				}
				else
				{
					this.snd_req_sub(app, 23, 1);
					// Back first leaves move mode. A second back clears the offset and closes the
					// sub-menu.
					if (app.selItm != 0)
					{
						app.selItm = 0;
					}
					else
					{
						app.genFlg = 0;
						app.genCnt = 0;
						app.selEqu = 0;
						app.sub_menu_flg = 0;
						app.menu_title = "オプション";
					}
				}
			}
		}
	}
	private void menu_setting_draw(gameSystem.GameLib app)
	{
		// Labels for the two lower buttons, indexed by selAsk 0 and 1.
		string[] array = new string[]
		{
			"決\u3000定",
			"やりなおし"
		};
		this.window_draw(app, 6, 8, 948, 74, 4, 1, 100);
		// The filled square is the 440×440 placement area that the clamps in menu_setting_ctrl
		// enforce.
		this.fillRectRGB(30 - this.disp_size_ofs, 170 + this.screen_ofy, 440, 440, -855694593, 0, 1);
		// The same base offsets as in ctrl plus the live offset, so the preview follows the pad
		// while it is being moved.
		int num = 44 + app.selEqu - this.disp_size_ofs;
		int num2 = 340 + app.genCnt + this.screen_ofy;
		int sprSize = 100;
		if (app.sys_save[28] == 3 || app.sys_save[42] == 1)
		{
			sprSize = sprSize * 120 / 100;
		}
		// The pad preview is drawn at 100 or 120 percent size, with sys_save[44] passed as its
		// opacity.
		this.SprReqSub(this.shared_data.sys_tex_font[2], num, num2, -1, -1, -1, -1, 0, 0, sprSize, sprSize, 0, -1, 0, app.sys_save[44], 100);
		// Registers the placement area as touch region 51, which menu_setting_ctrl reads through
		// analog_gage_x_w and analog_gage_y_w.
		this.sys_key_req(51, 30 - this.disp_size_ofs, 170 + this.screen_ofy, 440, 440, 1, 2);
		this.__setColor(app, 16777215);
		this.setShadowColor(app, 0);
		this.drawString_sub(app, "操作パッド、ボタンの透明度設定", 710, 128, 9);
		int drawOption = 16;
		int drawEffect = 0;
		this.__setColor(app, 16777215);
		// An entry is highlighted only when it is selected, sys_save[31] is nonzero and move mode
		// is off. The transparency button uses touch id 16.
		if (app.selAsk == 2 && app.sys_save[31] != 0 && app.selItm == 0)
		{
			drawOption |= 16384;
			this.__setColor(app, 16776960);
			drawEffect = 4;
		}
		this.draw_win_cur_area(app, 614, 163, 208, 70, drawOption, drawEffect, 100, 16L);
		// Shows the current transparency value as a percentage inside that button.
		this.drawString_sub(app, string.Empty + this.get_str_large_num(app, app.sys_save[44], 1) + "%", 718, 186, 9);
		this.__setColor(app, 16777215);
		this.drawString_sub(app, "画面左下の操作パッドをお好みの位置へタップ、もしくはドラッグしてください。", 480, 16, 9);
		this.drawString_sub(app, "左の四角いエリア内であればどこでも自由に配置できます。", 480, 46, 9);
		int i = 0;
		while (i < 2)
		{
			int num3 = 564;
			// The two buttons stack 110 px apart at y 343 and 453 and use touch ids 14 and 15,
			// which match selAsk 0 and 1.
			int num4 = 343 + i * 110;
			drawOption = 16;
			drawEffect = 0;
			this.__setColor(app, 16777215);
			if (i == app.selAsk && app.sys_save[31] != 0 && app.selItm == 0)
			{
				drawOption |= 16384;
				this.__setColor(app, 16776960);
				drawEffect = 4;
			}
			this.draw_win_cur_area(app, num3, num4, 310, 70, drawOption, drawEffect, 100, (long)(14 + i));
			this.drawString_sub(app, array[i], num3 + 155, num4 + 23, 9);
			i++;
		}
	}
	private void menu_setting_ret(gameSystem.GameLib app)
	{
		// Back in move mode only leaves move mode. Otherwise any pending position is committed
		// before the offset is cleared and the menu is removed.
		if (app.selItm != 0)
		{
			app.selItm = 0;
		}
		else
		{
			if (app.genFlg != 0)
			{
				this.key_pos_chg(app.selEqu, app.genCnt);
				this.key_pos_save(app, app.selEqu, app.genCnt);
			}
			app.menu_title = "オプション";
			app.genFlg = 0;
			app.genCnt = 0;
			app.selEqu = 0;
			this.kill_menu();
		}
	}
	private void menu_help_init(gameSystem.GameLib app)
	{
		app.sftKeyChg = 3;
		app.sftKeyChg2 = 0;
		// Both the topic index and the line index start at 0.
		sbyte b = 0;
		app.help_sub_idx = b;
		app.help_idx = b;
		app.help_idx_sta = 0;
		app.selGrp = 3;
		GSYS.res_unload_req_flg = 1;
		// From the in-game menu, the help callbacks are pushed onto the menu stack. From the
		// title, only the phase and soft key state change, and menu_help_ctrl handles the exit.
		if (app.title_jump == 0)
		{
			this.add_menu(new gameSystem.Delegate(this.menu_help_ctrl), new gameSystem.Delegate(this.menu_help_draw), new gameSystem.Delegate(this.menu_help_ret));
			app.sub_cock_draw_cancel_flg = 1;
		}
		else
		{
			app.sftKeyChg2 = 31;
			app.gamPha = 18;
		}
		// Sets up cursor control over the ten topics in two columns, starting at the current
		// topic.
		this.sel_ctrl_sub_init(app, 2, app.help_sub_idx, 10, 2, 1);
		app.sys_menu_pha = 0;
		// help_idx_ana_y = -1 means no drag is in progress, and a speed of 0 means no fling
		// momentum.
		app.help_idx_ana_y = -1;
		app.help_idx_ana_spd = 0;
		app.genCnt = 0;
		app.menu_title = "ヘルプ";
	}
	private void menu_help_ctrl(gameSystem.GameLib app)
	{
		int num2 = 0;
		int num3 = 0;
		if (app.menu_act_time == 0 && app.title_menu_end_flg == 0 && (app.selGrp != 0 || app.title_jump != 0))
		{
			if (app.sys_menu_pha == 0)
			{
				// In the topic grid, a shortcut hit on the current topic opens it (num3 = 1). A
				// hit on another topic only selects it and sets num2, so this frame's confirm and
				// cursor steps are skipped.
				if ((app.joyCnt & 1225L) == 0L && (app.joyTrg & 16760832L) != 0L)
				{
					int num5 = this.get_sc_key_idx(app.joyTrg & 16760832L);
					if (num5 == app.help_sub_idx)
					{
						num3 = 1;
					}
					else
					{
						this.snd_req_sub(app, 22, 1);
						num2 = 1;
						app.help_sub_idx = (sbyte)num5;
						this.sel_ctrl_sub_init(app, 2, app.help_sub_idx, 10, 2, 1);
					}
				}
				if (num2 == 0)
				{
					if ((app.joyTrg & 1024L) != 0L || num3 != 0)
					{
						this.snd_req_sub(app, 23, 1);
						// Opening a topic switches to the text phase from its first line and loads
						// that topic's image set into image slot 40, which ret or back frees
						// again.
						app.sys_menu_pha = 1;
						app.help_idx = 0;
						app.help_idx_sta = 0;
						app.help_idx_ana_spd = 0;
						app.menu_title = this.get_pname_chg(app, gameSystem.help_head[app.help_sub_idx]);
						int[] array = new int[]
						{
							4,
							4,
							4,
							12,
							12,
							12,
							13,
							13,
							13,
							14
						};
						this.image_ptn_set_name_png(app, "set", 40, this.help_ptn, 1239, array[app.help_sub_idx], 120);
					}
					else
					{
						app.help_sub_idx = (sbyte)this.sel_ctrl(app);
					}
				}
			}
			else
			{
				// In the text phase, num3 maps four shortcut keys to page up, page down, line up
				// and line down. It is read further below together with the held direction bits.
				if ((app.joyCnt & 1225L) == 0L)
				{
					if ((app.joyTrg & 262144L) != 0L)
					{
						num3 = 1;
					}
					else if ((app.joyTrg & 524288L) != 0L)
					{
						num3 = 2;
					}
					else if ((app.joyCnt & 4096L) != 0L)
					{
						num3 = 3;
					}
					else if ((app.joyCnt & 8192L) != 0L)
					{
						num3 = 4;
					}
				}
				int num6;
				int num7;
				int num8;
				int num9;
				int num10;
				// drag_ctrl returns a flick code in num4 and the drag distance in num7.
				int num4 = this.drag_ctrl(0, out num6, out num7, out num8, out num9, out num10, true, 7, 6);
				// Scrolling follows either an active drag or leftover fling speed. Otherwise the
				// buttons and the scroll bar drive it.
				if (num7 != 0 || app.help_idx_ana_spd != 0)
				{
					if (app.help_idx_ana_spd != 0)
					{
						// A new touch stops the fling and makes the current position the base for
						// the next drag.
						if (this.drag_start_y[0] != -1)
						{
							app.help_idx_ana_y = 0;
							app.help_idx_sta_bk = app.help_idx_sta;
							app.help_idx_ana_spd = 0;
						}
						else
						{
							// Speed is fixed-point, with 65535 per pixel. Each frame the position
							// moves by -speed and the speed decays to 85%, so a fling of 35 px
							// goes 35, 29, 25, ... and stops once it is 5 px or less.
							app.help_idx_sta += (short)(app.help_idx_ana_spd * -1 / 65535);
							app.help_idx_ana_spd = app.help_idx_ana_spd * 85 / 100;
							if (app.help_idx_ana_spd / 65535 <= 5 && app.help_idx_ana_spd / 65535 >= -5)
							{
								app.help_idx_ana_spd = 0;
							}
						}
					}
					else
					{
						// The drag distance is inverted, so dragging up scrolls forward from the
						// position saved when the drag began.
						num7 *= -1;
						if (app.help_idx_ana_y == -1)
						{
							app.help_idx_ana_y = 0;
							app.help_idx_sta_bk = app.help_idx_sta;
							app.help_idx_ana_spd = 0;
						}
						else
						{
							app.help_idx_sta = (short)(app.help_idx_sta_bk + num7);
							// Flick codes 6..9 set a forward fling of 20, 35, 50 or 65 px per
							// frame, and codes 14..17 set the same speeds backward.
							if (num4 >= 6 && num4 <= 9)
							{
								app.help_idx_ana_spd = -(20 + (num4 - 6) * 15) * 65535;
							}
							else if (num4 >= 14 && num4 <= 17)
							{
								app.help_idx_ana_spd = (20 + (num4 - 14) * 15) * 65535;
							}
						}
					}
					// The scroll range is 0..(lines − 15) × 30, because 15 lines of 30 px are
					// visible. For example, 40 lines allow 750 px. Hitting either end stops the
					// fling and resets the drag origin.
					if (app.help_idx_sta < 0)
					{
						app.help_idx_sta = 0;
						app.help_idx_sta_bk = app.help_idx_sta;
						app.help_idx_ana_spd = 0;
						this.drag_ctrl_start_pos_set(0, 0, 0);
					}
					else if (app.help_idx_sta > (gameSystem.help[app.help_sub_idx].Length - 15) * 30)
					{
						app.help_idx_sta = (short)((gameSystem.help[app.help_sub_idx].Length - 15) * 30);
						app.help_idx_sta_bk = app.help_idx_sta;
						app.help_idx_ana_spd = 0;
						this.drag_ctrl_start_pos_set(0, 0, 0);
					}
				}
				else
				{
					app.help_idx_ana_y = -1;
					if ((app.joy & 4503599627370496L) != 0L)
					{
						// The bar position 0..322 is scaled to 0..65535 and then to the scroll
						// range. For example, 161 gives 32767, which is about half of the maximum.
						num2 = this.get_analog_item_bar_cur_pos(app, 160, 322, 0, 2);
						num10 = num2 * 65535 / 322;
						app.help_idx_sta = (short)((gameSystem.help[app.help_sub_idx].Length - 15) * 30 * num10 / 65535);
					}
					else if ((app.joyCnt & 1L) != 0L || num3 == 3)
					{
						// Holding a line key speeds the step up by 12 px each frame, from 12 to
						// 168 px. Pressing at the very top wraps to the end.
						app.genCnt += 2;
						if (app.genCnt > 28)
						{
							app.genCnt = 28;
						}
						if (app.help_idx_sta > 0)
						{
							app.help_idx_sta -= (short)(6 * app.genCnt);
							if (app.help_idx_sta < 0)
							{
								app.help_idx_sta = 0;
							}
						}
						else
						{
							app.help_idx_sta = (short)((gameSystem.help[app.help_sub_idx].Length - 15) * 30);
							if (app.help_idx_sta < 0)
							{
								app.help_idx_sta = 0;
							}
						}
					}
					else if ((app.joyCnt & 8L) != 0L || num3 == 4)
					{
						app.genCnt += 2;
						if (app.genCnt > 28)
						{
							app.genCnt = 28;
						}
						// At the exact end, a forward press wraps to the top. Otherwise the step
						// is clamped so the last line sits at the bottom of the 450 px window.
						if (app.help_idx_sta + 450 == gameSystem.help[app.help_sub_idx].Length * 30)
						{
							app.help_idx_sta = 0;
						}
						else
						{
							app.help_idx_sta += (short)(6 * app.genCnt);
							if (app.help_idx_sta + 450 > gameSystem.help[app.help_sub_idx].Length * 30)
							{
								app.help_idx_sta = (short)(gameSystem.help[app.help_sub_idx].Length * 30 - 450);
							}
						}
					}
					else if ((app.joyCnt & 128L) != 0L || num3 == 1)
					{
						if (app.help_idx_sta > 0)
						{
							// Page keys move 210 px, which is seven lines, with the same wrap at
							// each end.
							app.help_idx_sta -= 210;
							if (app.help_idx_sta < 0)
							{
								app.help_idx_sta = 0;
							}
						}
						else
						{
							app.help_idx_sta = (short)((gameSystem.help[app.help_sub_idx].Length - 15) * 30);
							if (app.help_idx_sta < 0)
							{
								app.help_idx_sta = 0;
							}
						}
					}
					else if ((app.joyCnt & 64L) != 0L || num3 == 2)
					{
						if (app.help_idx_sta + 450 == gameSystem.help[app.help_sub_idx].Length * 30)
						{
							app.help_idx_sta = 0;
						}
						else
						{
							app.help_idx_sta += 210;
							if (app.help_idx_sta + 450 > gameSystem.help[app.help_sub_idx].Length * 30)
							{
								app.help_idx_sta = (short)(gameSystem.help[app.help_sub_idx].Length * 30 - 450);
							}
						}
					}
					// When no line key is held, the speed-up resets.
					if ((app.joy & 9L) == 0L)
					{
						app.genCnt = 0;
					}
				}
			}
		}
		if (app.title_jump != 0 && app.menu_act_time == 0)
		{
			if (app.title_menu_end_flg != 0)
			{
				// Leaving help from the title restores the saved game phase, background music and
				// system cursor, and asks for resources to be unloaded.
				app.gamPha = app.bk_gamPha;
				this.bgm_req(app, app.bk_bgm);
				app.sftKeyChg = 3;
				app.sftKeyChg2 = 0;
				app.not_flip_cnt = 1;
				if (app.title_jump != 0)
				{
					app.sftKeyChg2 = 0;
					app.sftKeyChg2 = 7;
				}
				this.sel_ctrl_sub_init(app, 1, app.selSys, 5, 1, 1);
				app.title_jump = 0;
				app.sys_menu_pha = 0;
				app.title_menu_end_flg = 0;
				GSYS.res_unload_req_flg = 1;
			}
			else if ((app.joyTrg & 256L) != 0L)
			{
				this.snd_req_sub(app, 23, 1);
				if (app.sys_menu_pha == 0 || (app.joyTrg & 256L) == 0L)
				{
					app.title_menu_end_flg = 1;
					app.sftKeyChg = 0;
				}
				else
				{
					// Back in the text phase returns to the topic grid and frees the topic's
					// images.
					this.image_delete(app, 40);
					app.menu_title = "ヘルプ";
					app.sys_menu_pha = 0;
				}
			}
		}
	}
	private void menu_help_draw(gameSystem.GameLib app)
	{
		int num2 = 94;
		int num3 = 0;
		// Colour table picked by the '@N' markup in help lines.
		int[] array = new int[]
		{
			15980288,
			8478253,
			10150400,
			17873919,
			4975871,
			4975871
		};
		this.snd_on_off_chk(app);
		if (app.sys_menu_pha == 0)
		{
			for (int i = 0; i < 10; i++)
			{
				// Topics go in two columns, 394 px apart, with rows 105 px apart. For example,
				// topic 3 sits at x 483, y 220.
				int num4 = 89 + i % 2 * 394;
				num2 = 115 + i / 2 * 105;
				int drawOption = 16;
				int drawEffect = 0;
				this.__setColor(app, 16777215);
				this.setShadowColor(app, 0);
				if (i == app.help_sub_idx)
				{
					drawEffect = 4;
					drawOption |= 16384;
					this.__setColor(app, 16776960);
				}
				
				this.draw_win_cur_area(app, num4, num2, 376, 70, drawOption, drawEffect, 100, (long)(14 + i));
				this.drawString_sub(app, this.get_pname_chg(app, gameSystem.help_head[i]), num4 + 200 - 12, num2 + 23, 9);
				
			}
			this.window_draw(app, 6, 8, 948, 74, 4, 1, 100);
			this.__setColor(app, 16777215);
			this.setShadowColor(app, 0);
			for (int j = 0; j < 2; j++)
			{
				// Each topic has two description lines, stored at index topic × 2 and topic × 2 +
				// 1.
				this.drawString_sub(app, this.get_pname_chg(app, this.help_head_setumei[app.help_sub_idx * 2 + j]), 480, 16 + j * 30, 9);
			}
			return;
		}
		// num5 is the first visible line and num6 is the pixel offset inside it. Any nonzero
		// offset draws a sixteenth line so the bottom edge stays filled.
		int num5 = (int)(app.help_idx_sta / 30);
		int num6 = (int)(app.help_idx_sta % 30);
		// Registers the text area as drag region 0 for drag_ctrl in menu_help_ctrl.
		this.drag_area_set(0, 4, 70, 863, 516, 0, 0, 0, 0, 0, 0, 0, 0);
		this.setClipPush();
		this.setClip(0, num2, 960, 450);
		int num7 = 15;
		if (num6 != 0)
		{
			num7++;
		}
		int num8 = 463;
		for (int k = 0; k < num7; k++)
		{
			if (k >= gameSystem.help[app.help_sub_idx].Length)
			{
				break;
			}
			int num9 = 0;
			num8 = 463;
			if (gameSystem.help[app.help_sub_idx][k + num3 + num5].Length > 0)
			{
				this.__setColor(app, 16777215);
				// Markup prefixes are read in this order: any number of '#NNN' image patterns
				// drawn at their table offsets, '$N$' extra x indent from 463, and '@N' colour.
				// After that, '*' gives a centred line, '&' gives text with inline '%CN' colour
				// switches, and anything else is plain text.
				while (gameSystem.help[app.help_sub_idx][k + num3 + num5][num9] == '#')
				{
					int num10 = int.Parse(gameSystem.help[app.help_sub_idx][k + num3 + num5].Substring(num9 + 1, 3));
					if (this.help_ptn_tbl[num10][0] >= 0)
					{
						this.draw_ptn(app, this.help_ptn_tbl[num10][0], this.help_ptn_tbl[num10][1], num2 + this.help_ptn_tbl[num10][2] - num6);
					}
					
					num9 += 4;
				}
				if (gameSystem.help[app.help_sub_idx][k + num3 + num5][num9] == '$')
				{
					int num11 = 1;
					while (gameSystem.help[app.help_sub_idx][k + num3 + num5][num9 + num11] != '$')
					{
						num11++;
						if (num9 + num11 >= gameSystem.help[app.help_sub_idx][k + num3 + num5].Length)
						{
							break;
						}
					}
					int num10 = int.Parse(gameSystem.help[app.help_sub_idx][k + num3 + num5].Substring(num9 + 1, num11 - 1));
					num8 += num10;
					
					num9 += num11 + 1;
				}
				if (gameSystem.help[app.help_sub_idx][k + num3 + num5][num9] == '@')
				{
					int num10 = int.Parse(gameSystem.help[app.help_sub_idx][k + num3 + num5].Substring(num9 + 1, 1));
					this.__setColor(app, array[num10]);
					num9 += 2;
				}
				if (gameSystem.help[app.help_sub_idx][k + num3 + num5][num9] == '*')
				{
					this.drawStringCenter(this.get_pname_chg(app, gameSystem.help[app.help_sub_idx][k + num3 + num5].Substring(num9 + 1)), 479, num2 - num6);
				}
				else if (gameSystem.help[app.help_sub_idx][k + num3 + num5][num9] == '&')
				{
					int num12 = num9 + 1;
					
					for (int i = num12; i < gameSystem.help[app.help_sub_idx][k + num3 + num5].Length; i++)
					{
						if (gameSystem.help[app.help_sub_idx][k + num3 + num5][i] == '%' && gameSystem.help[app.help_sub_idx][k + num3 + num5][i + 1] == 'C')
						{
							this._drawString(this.get_pname_chg(app, (gameSystem.help[app.help_sub_idx][k + num3 + num5].Substring(num12, i - num12))), num8, num2 - num6);
							// Each segment before a '%CN' code is drawn and its width added to x,
							// so the next segment continues after it in the new colour.
							num8 += this.get_str_width((gameSystem.help[app.help_sub_idx][k + num3 + num5].Substring(num12, i - num12)));
							int num10 = int.Parse(gameSystem.help[app.help_sub_idx][k + num3 + num5].Substring(i + 2, 1));
							this.__setColor(app, this.col_tbl[num10]);
							i += 2;
							num12 = i + 1;
						}
					}
					if (gameSystem.help[app.help_sub_idx][k + num3 + num5].Length - num12 > 0)
					{
						this._drawString(this.get_pname_chg(app, (gameSystem.help[app.help_sub_idx][k + num3 + num5].Substring(num12))), num8, num2 - num6);
					}
				}
				else
				{
					this._drawString(this.get_pname_chg(app, gameSystem.help[app.help_sub_idx][k + num3 + num5].Substring(num9)), num8, num2 - num6);
				}
			}
			// Rows are 30 px apart, which matches the scroll units used in menu_help_ctrl.
			num2 += 30;
		}
		this.setClipPop();
		// The scroll bar shows the 450 px view against the whole text height, at the current
		// offset.
		this.draw_item_bar_analog(app, 910, 130, 382, gameSystem.help[app.help_sub_idx].Length * 30, 450, app.help_idx_sta);
	}
	private void menu_help_ret(gameSystem.GameLib app)
	{
		// From the grid, return restores the main menu cursor and closes help. From a topic,
		// return goes back to the grid and frees the topic's images.
		bool flag2 = app.sys_menu_pha == 0;
		if (flag2)
		{
			this.sel_ctrl_sub_init(app, 2, app.selMnu, 12, 6, 1);
			app.sub_cock_draw_cancel_flg = 0;
			app.genCnt = 0;
			app.menu_title = "MENU";
			this.kill_menu();
		}
		else
		{
			this.image_delete(app, 40);
			app.menu_title = "ヘルプ";
			app.sys_menu_pha = 0;
		}
	}
	private void menu_item_init(gameSystem.GameLib app)
	{
		app.sftKeyChg = 3;
		app.sftKeyChg2 = 0;
		app.have_item_list_max = 0;
		app.show_item_sel = 0;
		app.selGrp = 0;
		app.selSys = 0;
		app.itemIdx = 0;
		app.itemIdxSta = 0;
		// Builds the owned item list first, so that selSys can start at 1 only when at least one
		// item exists.
		app.player_max = (sbyte)this.player_num_get(app);
		this.item_list_make(app, 0);
		if (app.have_item_list_max > 0)
		{
			app.selSys = 1;
		}
		this.sel_ctrl_init(app, 1, app.selGrp, 5);
		GSYS.res_unload_req_flg = 1;
		app.genCnt = 0;
		app.menu_title = "アイテム";
		this.menu_flick_init(app);
		this.page_window_touch_init(app);
		app.item_dust_flg = 0;
		app.genFlg = 0;
		// Registers the item menu callbacks last, after all the state they read has been set.
		this.add_menu(new gameSystem.Delegate(this.menu_item_ctrl), new gameSystem.Delegate(this.menu_item_draw), new gameSystem.Delegate(this.menu_item_ret));
	}

	/// <summary>
	/// Puts the current names into a fixed text: the message name code *n&lt;slot&gt;&lt;len&gt;* (len 1 to 9,
	/// A for 10) becomes that party member's name cut to len characters, as in script messages.
	/// </summary>
	private string get_pname_chg(GameLib app, string str)
	{
		if (str == null)
		{
			return string.Empty;
		}
		int s;
		while ((s = str.IndexOf("*n")) >= 0 && s + 4 < str.Length && str[s + 4] == '*')
		{
			int slot = str[s + 2] - '0';
			int len = (str[s + 3] == 'A') ? 10 : str[s + 3] - '0';
			string name = (slot >= 0 && slot < app.ply_name_tbl.Length && app.ply_name_tbl[slot] != null) ? app.ply_name_tbl[slot] : string.Empty;
			if (len >= 0 && len < name.Length)
			{
				name = name.Substring(0, len);
			}
			str = str.Substring(0, s) + name + str.Substring(s + 5);
		}
		return str;
	}
}
