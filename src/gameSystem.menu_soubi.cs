/*
 * Draws and drives the equipment screen: a row of party portraits, six item slots for the shown
 * character, two auto-equip buttons and a stats panel, with a pick list pushed on top when a slot
 * is opened. menu_soubi_draw paints each slot from the scr_hensu cell found through soubi_idx_tbl
 * plus the character number, then calls soubi_param_draw for the stats. menu_soubi_sub_init builds
 * the list with soubi_list_set and registers the sub_ctrl, sub_draw and sub_ret handlers with
 * add_menu; kill_menu in menu_soubi_sub_ret pops them again. While show_equ_sel is set,
 * soubi_param_draw equips the candidate with item_soubi_sub, measures the change and equips the
 * old item back. Item numbers are read by range: below 100 empty, from 100 a weapon, from 354
 * armour, from 424 items whose level comes from ace_use_skill_type_tbl, and 9999 means take the
 * item off.
 */
using System;
public partial class gameSystem
{
	/// <summary>
	/// Defence of each armour, indexed by item number minus 354, so item 354 reads entry 0; it
	/// feeds the DEF shown on a slot and the DEF in the stats panel.
	/// </summary>
	private int[]	amr_def_tbl							= {};
	/// <summary>
	/// Passed with selSourceItemNum to getAtkLvCustomEquip when a chkItem preview outside selGrp 1
	/// adds to ATK.
	/// </summary>
	private int	selSourceAtkLvAdd;
	/// <summary>
	/// For slot j, soubi_idx_tbl[j] plus the character number gives the scr_hensu cell holding that
	/// slot's item; entries 0 and 1 are the two large slots, 2 to 5 the four small ones.
	/// </summary>
	private int[]	soubi_idx_tbl						= {514, 522, 530, 466, 594, 1219};	// placeholder: the -1 columns game_data_init sets, order guessed
	/// <summary>
	/// Icon per attribute, indexed by item_dat_tbl[item][1] of the item in a small slot.
	/// </summary>
	private int[]	zoku_icon_tbl						= {};
	/// <summary>
	/// selEqu 0 to 5 are the slots and 6 and 7 the buttons; slot highlights show only while
	/// selOptSta is nonzero, and with it zero and sys_save[31] set the shown character's portrait
	/// is drawn in mode 2.
	/// </summary>
	private void menu_soubi_draw(GameLib app)
	{
		// Character number of the shown party member, the offset added to every per-character
		// scr_hensu base below.
		int num = app.scr_hensu[269 + app.show_chr];
		this.window_draw(app, 6, 8, 948, 74, 4, 1, 100);
		this.window_draw(app, 6, 88, 948, 110, 4, 4, 100);
		for (int i = 0; i < app.player_max; i++)
		{
			// Centres the portraits 136 px apart, starting 78 px further left per extra member;
			// with player_max 3 the x values are 338, 474 and 610.
			int num2 = 494 - (app.player_max - 1) * 78 + i * 136;
			int num3 = 0;
			if (i == app.show_chr && app.selOptSta == 0 && app.sys_save[31] != 0)
			{
				num3 = 2;
			}
			menu_bup_draw_sub(app, num2, 559, app.scr_hensu[269 + i], 0, 0, num3, 0, -1);
			// Each portrait gets touch key 24+i.
			this.sys_key_req(24 + i, num2, 559, 90, 66, 1, 2);
			if (i == app.show_chr)
			{
				this.window_draw(app, num2, 559, 90, 66, 256, 11, 100);
			}
		}
		for (int j = 0; j < 6; j++)
		{
			int num4;
			int num5;
			int num6;
			int num7;
			// Slots 0 and 1 are 400x106 boxes at x 34, y 210 and 331; slots 2 to 5 are 398x58
			// boxes at x 526, y 240, 316, 392 and 468.
			if (j == 0 || j == 1)
			{
				num4 = 34;
				num5 = 210 + j * 121;
				num6 = 400;
				num7 = 106;
			}
			else
			{
				num4 = 526;
				num5 = 240 + (j - 2) * 76;
				num6 = 398;
				num7 = 58;
			}
			int num8 = 16;
			int num9 = 0;
			__setColor(app, 16777215);
			setShadowColor(app, 0);
			// The selected slot gets another text colour and frame style 4; style bit 16384 is
			// only added when neither overlay bit of 655360 nor a dialog is up.
			if (j == app.selEqu && app.selOptSta != 0)
			{
				if ((app.mnuFlg & 655360) == 0 && app.dialogFlg == 0)
				{
					num8 |= 16384;
				}
				num9 = 4;
				__setColor(app, 16776960);
			}
			int num10 = 100;
			// A small slot is dimmed to alpha 50 when the weapon cell at 514 is below 100 (no
			// weapon) or weapon parameter 10+(j-2), read from the cell at 1694, is 0.
			if (j >= 2 && (app.scr_hensu[514 + num] < 100 || get_wep_param(app, app.scr_hensu[1694 + num], 10 + (j - 2)) == 0))
			{
				__setColor(app, 9737364);
				num10 = 50;
			}
			// Touch key 14+j is registered only for an undimmed slot with no overlay or dialog;
			// otherwise 0 is passed.
			this.draw_win_cur_area(app, num4, num5, num6, num7, num8, num9, num10, (long)(((app.mnuFlg & 655360) == 0 && app.dialogFlg == 0 && num10 == 100) ? (14 + j) : 0));
			int num11 = app.scr_hensu[this.soubi_idx_tbl[j] + num];
			// Values below 100 mean the slot is empty.
			if (num11 >= 100)
			{
				if (j < 2)
				{
					this.draw_ptn_sub2(app, get_item_icon(num11), num4 + 13, num5 + 17, 60, 60, 0, 100, 100, 0, 0, 0, 0, 0, 0);
				}
				else
				{
					this.draw_ptn_sub2(app, get_item_icon(num11), num4 + 11, num5 + 7, 60, 60, 0, 100, 100, 0, 0, 0, 0, 0, 0);
				}
				// Below 354 a weapon: name through wep_name_draw with 150+num, base ATK from
				// wep_str_tbl[item-100], and a bonus from get_equ_wep_atk mode 2 drawn only when
				// positive.
				if (num11 < 354)
				{
					this.wep_name_draw(app, 150 + num, num4 + 60, num5 + 26, 0, 8);
					this.drawString_sub(app, "ＡＴＫ", num4 + 98, num5 + 66, 8);
					this.draw_kazu_str_sub(app, this.wep_str_tbl[num11 - 100], 1, num4 + 214, num5 + 66, 1, 8, 16);
					int equ_wep_atk = this.get_equ_wep_atk(app, num, 2);
					if (equ_wep_atk > 0)
					{
						this.drawString_sub(app, "＋", num4 + 296 - 40, num5 + 66, 8);
						this.draw_kazu_str_sub(app, equ_wep_atk, 1, num4 + 362 - 40, num5 + 66, 1, 8, 16);
					}
				}
				else if (num11 < 424)
				{
					// Items 354 to 423 are armour, DEF taken from amr_def_tbl[item-354].
					this.drawString_sub(app, gameSystem.item_nam_tbl[num11], num4 + 60, num5 + 10, 8);
					this.drawString_sub(app, "ＤＥＦ", num4 + 98, num5 + 66, 8);
					this.draw_kazu_str_sub(app, this.amr_def_tbl[num11 - 354], 1, num4 + 214, num5 + 66, 1, 8, 16);
				}
				else
				{
					// From 424 up the level shown is ace_use_skill_type_tbl[item-424][1]; item 430
					// reads row 6.
					this.drawString_sub(app, "ＬＶ" + get_str_large_num(app, this.ace_use_skill_type_tbl[num11 - 424][1], 1), num4 + 52, num5 + 16, 8);
					this.drawString_sub(app, gameSystem.item_nam_tbl[num11], num4 + 128, num5 + 16, 8);
				}
			}
			else if (j == 0)
			{
				// Empty slots draw their own blank icon: 85 for slot 0, 86 for slot 1, 84 for the
				// small slots.
				this.draw_ptn_sub2(app, 85, num4 + 12, num5 + 18, 60, 60, 0, 100, 100, 0, 0, 0, 0, 0, 0);
				this.drawString_sub(app, "未装備", num4 + 62, num5 + 28, 8);
			}
			else if (j == 1)
			{
				this.draw_ptn_sub2(app, 86, num4 + 12, num5 + 18, 60, 60, 0, 100, 100, 0, 0, 0, 0, 0, 0);
				this.drawString_sub(app, "未装備", num4 + 62, num5 + 28, 8);
			}
			else
			{
				this.draw_ptn_sub2(app, 84, num4 + 11, num5 + 7, 60, 60, 0, 100, 100, 0, 0, 0, 0, 0, 0);
				// Same test as the dimming above, so a dimmed empty slot reads 装備不可 and an open
				// one 未装備.
				if (app.scr_hensu[514 + num] < 100 || get_wep_param(app, app.scr_hensu[1694 + num], 10 + (j - 2)) == 0)
				{
					this.drawString_sub(app, "装備不可", num4 + 52, num5 + 16, 8);
				}
				else
				{
					this.drawString_sub(app, "未装備", num4 + 52, num5 + 16, 8);
				}
			}
			if (j >= 2)
			{
				__setColor(app, 16777215);
				if (j == 2)
				{
					this.drawString_sub(app, "メイン", num4 - 80, num5 + 4, 8);
					if (app.scr_hensu[514 + num] >= 100)
					{
						this.drawString_sub(app, "ＬＶ" + get_str_large_num(app, get_wep_param(app, app.scr_hensu[1694 + num], 2), 1), num4 - 80, num5 + 4 + 26, 8);
					}
					else
					{
						this.drawString_sub(app, "な　し", num4 - 80, num5 + 4 + 26, 8);
					}
				}
				else if (get_wep_param(app, app.scr_hensu[1694 + num], 10 + (j - 2)) >= 27 && get_wep_param(app, app.scr_hensu[1694 + num], 10 + (j - 2)) <= 31)
				{
					// For slots 3 to 5 a weapon parameter 10+(j-2) of 27 to 31 picks zoku_name_tbl
					// entry value-27 and the level from parameter 2+(j-2); 29 on slot 4 gives
					// entry 2 and level parameter 4.
					this.drawString_sub(app, this.zoku_name_tbl[get_wep_param(app, app.scr_hensu[1694 + num], 10 + (j - 2)) - 27], num4 - 80, num5 + 4, 8);
					this.drawString_sub(app, "ＬＶ" + get_str_large_num(app, get_wep_param(app, app.scr_hensu[1694 + num], 2 + (j - 2)), 1), num4 - 80, num5 + 4 + 26, 8);
				}
				else
				{
					// Any other value labels the slot サブ with its number 1 to 3.
					this.drawString_sub(app, "サブ" + get_str_large_num(app, j - 2, 1), num4 - 80, num5 + 4, 8);
					this.drawString_sub(app, "な　し", num4 - 80, num5 + 4 + 26, 8);
				}
			}
		}
		// Buttons 6 and 7 sit at x 34 and 246 with touch keys 20 and 21; their unselected styles
		// are 2 and 1, and both become 4 when selected.
		for (int k = 0; k < 2; k++)
		{
			int num12;
			if (k == 0)
			{
				num12 = 2;
			}
			else
			{
				num12 = 1;
			}
			int num13 = 16;
			__setColor(app, 16777215);
			setShadowColor(app, 0);
			if (k + 6 == app.selEqu && app.selOptSta != 0)
			{
				if ((app.mnuFlg & 655360) == 0 && app.dialogFlg == 0)
				{
					num13 |= 16384;
				}
				num12 = 4;
				__setColor(app, 16776960);
			}
			this.draw_win_cur_area(app, 34 + k * 212, 454, 190, 82, num13, num12, 100, (long)(((app.mnuFlg & 655360) == 0 && app.dialogFlg == 0) ? (20 + k) : 0));
			if (k == 0)
			{
				// Button 6 names the shown character, button 7 reads 全員; both read 最強装備 below.
				this.drawString_sub(app, this.get_chr_name(app, app.scr_hensu[269 + app.show_chr]), 130 + k * 212, 466, 9);
			}
			else
			{
				this.drawString_sub(app, "全員", 130 + k * 212, 466, 9);
			}
			this.drawString_sub(app, "最強装備", 130 + k * 212, 498, 9);
		}
		// The two-line description comes from item_setumei_tbl at item*2 and item*2+1, only for
		// item numbers 100 to 692; an empty slot says nothing is equipped.
		if (app.selEqu < 6 && app.selOptSta != 0)
		{
			int num14 = app.scr_hensu[this.soubi_idx_tbl[app.selEqu] + num];
			__setColor(app, 16777215);
			setShadowColor(app, 0);
			if (num14 >= 100)
			{
				if (num14 < 693)
				{
					for (int l = 0; l < 2; l++)
					{
						this.drawString_sub(app, this.get_quest_setumei_chg(app, gameSystem.item_setumei_tbl[(num14 << 1) + l]), 480, 16 + l * 30, 9);
					}
				}
			}
			else if (app.selEqu < 6)
			{
				this.drawString_sub(app, "何も装備されていません。", 480, 16, 9);
			}
		}
		// chkItem -1 makes the stats preview follow the list cursor when the pick list is open.
		this.soubi_param_draw(app, 6, 88, num, -1);
		int ace = app.selEqu;
		int key = 29;
		// The skill button is live, with key 29, only for a small slot holding an item of 424 or
		// above.
		if (app.selEqu < 2 || app.selEqu >= 6 || app.scr_hensu[this.soubi_idx_tbl[app.selEqu] + num] < 424)
		{
			ace = -1;
			key = -1;
		}
		this.skill_chk_btn_draw(app, 8, 580, ace, key);
		// With either overlay bit set the screen is dimmed and a confirm box (selAsk 1) or result
		// box (selAsk 2) is drawn; selEqu 6 uses table row 13 and the single-character message,
		// any other value row 14 and the whole-party message.
		if ((app.mnuFlg & 655360) != 0)
		{
			this.fillRectRGB(0, 0, 960, 640, 2130706432, 0, 1);
			if (app.selAsk == 1)
			{
				if (app.selEqu == 6)
				{
					this.sel_window_draw(app, 8, 205, this.menu_sel_str_tbl[13], this.menu_sel_ans_str_tbl[13], 2, app.selOdr, 22, 0);
				}
				else
				{
					this.sel_window_draw(app, 8, 205, this.menu_sel_str_tbl[14], this.menu_sel_ans_str_tbl[14], 2, app.selOdr, 22, 0);
				}
			}
			else if (app.selAsk == 2)
			{
				this.window_draw(app, 8, 205, 944, 230, 1, 5, 100);
				__setColor(app, 16777215);
				setShadowColor(app, 0);
				if (app.selEqu == 6)
				{
					this.drawString_sub(app, "装備を最強にしました。", 480, 307, 9);
				}
				else
				{
					this.drawString_sub(app, "全員の装備を最強にしました。", 480, 307, 9);
				}
				// The prompt frame cycles through 355 to 359, advancing every 4 ticks of sysTim.
				this.draw_ptn(app, 214, 902, 355 + app.sysTim / 4 % 5);
				// Key 23 covers the whole screen, so any touch reaches the result box.
				this.sys_key_req(23, -this.screen_ofx, -this.screen_ofy, this.screen_width, this.screen_height, 1, 2);
			}
			// Sets clrDrw bit 524288 while an overlay is shown.
			app.clrDrw |= 524288;
		}
	}
	/// <summary>
	/// Draws the 140x48 skill button at x,y; ace -1 draws it disabled (style bit 32768, half alpha,
	/// grey text) and key -1 leaves it without a touch area. Only -1 is tested, so any other ace
	/// value shows it enabled.
	/// </summary>
	private void skill_chk_btn_draw(GameLib app, int x, int y, int ace, int key)
	{
		int num = 16;
		int num2 = 0;
		int alp = 100;
		int color = 16777215;
		if (ace == -1)
		{
			num |= 32768;
			color = 8421504;
			alp = 50;
		}
		this.window_draw(app, x, y, 140, 48, num, num2, alp);
		if (key != -1)
		{
			this.sys_key_req(key, x, y, 140, 48, 1, 2);
		}
		__setColor(app, color);
		this.drawString_sub(app, "スキル確認", x + 70, y + 12, 9);
	}
	/// <summary>
	/// Draws the eight stats of chr and the four small-slot icons; in preview mode it also marks
	/// the change the candidate item would make. A chkItem other than -1 previews that item instead
	/// of the list cursor.
	/// </summary>
	private void soubi_param_draw(GameLib app, int x, int y, int chr, int chkItem = -1)
	{
		// For each stat after HP, three scr_hensu bases whose cells for chr are summed; HP's row
		// is not read, since HP comes from chr_para_get(chr, 8).
		int[][] array = new int[][]
		{
			new int[]
			{
				402
			},
			new int[]
			{
				418,
				554,
				730
			},
			new int[]
			{
				474,
				562,
				936
			},
			new int[]
			{
				490,
				570,
				944
			},
			new int[]
			{
				498,
				586,
				960
			},
			new int[]
			{
				506,
				578,
				952
			}
		};
		string[] array2 = new string[]
		{
			"ＨＰ",
			"ＭＰ",
			"ＳＴＲ",
			"ＶＩＴ",
			"ＩＮＴ",
			"ＳＰＤ"
		};
		// array4 keeps the values before the tentative equip (0 to 5 stats, 6 ATK, 7 DEF); array5
		// keeps the attribute and level of each small slot's item, -1 and 0 when empty.
		int[] array4 = new int[8];
		int[] array5 = new int[8];
		__setColor(app, 16777215);
		setShadowColor(app, 0);
		for (int i = 0; i < 6; i++)
		{
			// Six stats in 3 columns 300 px apart and 2 rows 33 px apart; i=4 (INT) lands in
			// column 1, row 1, at x+379, y+41.
			this.drawString_sub(app, array2[i], x + 79 + i % 3 * 300, y + 8 + i / 3 * 33, 9, 20);
			int num;
			if (i == 0)
			{
				num = chr_para_get(app, chr, 8);
			}
			else
			{
				num = app.scr_hensu[array[i][0] + chr] + app.scr_hensu[array[i][1] + chr] + app.scr_hensu[array[i][2] + chr];
				// Summed stats are capped at 999; HP is not capped here.
				if (num > 999)
				{
					num = 999;
				}
			}
			array4[i] = num;
			this.draw_kazu_str_sub(app, num, 1, x + 298 - 4 - 112 + i % 3 * 300, y + 8 + i / 3 * 33, 1, 8, 16);
		}
		this.drawString_sub(app, "ＡＴＫ", x + 79, y + 80, 9, 20);
		int equ_wep_atk = this.get_equ_wep_atk(app, chr, 0);
		array4[6] = equ_wep_atk;
		this.draw_kazu_str_sub(app, equ_wep_atk, 1, x + 298 - 4 - 112, y + 80, 1, 8, 16);
		this.drawString_sub(app, "ＤＥＦ", x + 79 + 300, y + 80, 9, 20);
		// DEF is the sum of the cells at 490, 570 and 944, plus the armour's table value when slot
		// 522 holds item 354 or above.
		int num2 = app.scr_hensu[490 + chr] + app.scr_hensu[570 + chr] + app.scr_hensu[944 + chr];
		if (app.scr_hensu[522 + chr] >= 354)
		{
			num2 += (int)this.amr_def_tbl[app.scr_hensu[522 + chr] - 354];
		}
		array4[7] = num2;
		this.draw_kazu_str_sub(app, num2, 1, x + 298 - 4 - 112 + 300, y + 80, 1, 8, 16);
		// The preview runs only with a non-empty list, show_equ_sel set and no page slide in
		// progress (menu_pos_add_x 0).
		if (app.have_item_list_max > 0 && app.show_equ_sel != 0 && app.menu_pos_add_x == 0)
		{
			// num3 remembers what the selected slot holds now, so it can be put back after
			// measuring.
			int num3 = app.scr_hensu[this.soubi_idx_tbl[app.selEqu] + chr];
			int num4;
			int num5 = 0;
			if (chkItem != -1)
			{
				// selGrp 1 maps chkItem through getItemNumHaveAmrList, values from 10000 go
				// through getItemRebirth with the custom equip base, and others are used as item
				// numbers; the final true argument marks this path for item_soubi_sub.
				if (app.selGrp == 1)
				{
					num4 = this.getItemNumHaveAmrList(app, chkItem);
				}
				else if (chkItem >= 10000)
				{
					num4 = this.getItemRebirth(chkItem, this.nowCtrlCustomEquip.baseNum);
				}
				else
				{
					num4 = chkItem;
				}
				this.item_soubi_sub(app, app.selEqu, num4, chr, -1, 1, 1, true);
			}
			else
			{
				// Weapon list entries are storage indices; the cell at 1700+index holds the item
				// number minus 100 in its low byte and another value in the next byte, which moves
				// to bits 16 and up. A cell of 0x0305 gives 3<<16 | 105.
				num4 = app.have_item_list[app.itemIdx];
				if (app.selEqu == 0)
				{
					// num5 keeps the current weapon cell at 1694 so its high part can be rebuilt
					// when restoring.
					num5 = app.scr_hensu[1694 + chr];
					if (num4 != 9999)
					{
						int num6 = app.scr_hensu[1700 + app.have_item_list[app.itemIdx]] & 255;
						int num7 = app.scr_hensu[1700 + app.have_item_list[app.itemIdx]] >> 8 & 255;
						num4 = (num7 << 16 | num6 + 100);
					}
				}
				// Tentatively equips the candidate for the shown character; every stat read after
				// this reflects it.
				this.item_soubi_sub(app, app.selEqu, num4, app.scr_hensu[269 + app.show_chr], -1, 1, 1, false);
			}
			// array5 is filled after the tentative equip, so the icons show the slots as they
			// would be with the candidate on.
			for (int j = 0; j < 4; j++)
			{
				if (app.scr_hensu[this.soubi_idx_tbl[2 + j] + chr] >= 424)
				{
					array5[j * 2] = this.item_dat_tbl[app.scr_hensu[this.soubi_idx_tbl[2 + j] + chr]][1];
					array5[j * 2 + 1] = (int)this.ace_use_skill_type_tbl[app.scr_hensu[this.soubi_idx_tbl[2 + j] + chr] - 424][1];
				}
				else
				{
					array5[j * 2] = -1;
					array5[j * 2 + 1] = 0;
				}
			}
			for (int k = 0; k < 6; k++)
			{
				int num;
				if (k == 0)
				{
					num = chr_para_get(app, chr, 8);
				}
				else
				{
					num = app.scr_hensu[array[k][0] + chr] + app.scr_hensu[array[k][1] + chr] + app.scr_hensu[array[k][2] + chr];
					if (num > 999)
					{
						num = 999;
					}
				}
				// Only changed stats are marked, with ＋ or － in two colours and para_num_str_draw
				// given both the new and old value.
				if (num - array4[k] != 0)
				{
					if (num - array4[k] > 0)
					{
						__setColor(app, 65535);
						this.drawString_sub(app, "＋", x + 298 - 12 - 80 + k % 3 * 300, y + 8 + k / 3 * 33, 8);
					}
					else
					{
						__setColor(app, 16728878);
						this.drawString_sub(app, "－", x + 298 - 12 - 80 + k % 3 * 300, y + 8 + k / 3 * 33, 8);
					}
					this.para_num_str_draw(app, num, array4[k], x + 298 - 8 + k % 3 * 300, y + 8 + k / 3 * 33, 1, 8, 16);
				}
			}
			// ATK with the candidate on, plus getAtkLvCustomEquip for a chkItem preview outside
			// selGrp 1.
			equ_wep_atk = this.get_equ_wep_atk(app, chr, 0);
			if (chkItem != -1 && app.selGrp != 1)
			{
				equ_wep_atk += this.getAtkLvCustomEquip(app, this.selSourceItemNum, chkItem, this.selSourceAtkLvAdd);
			}
			if (equ_wep_atk - array4[6] != 0)
			{
				if (equ_wep_atk - array4[6] > 0)
				{
					__setColor(app, 65535);
					this.drawString_sub(app, "＋", x + 298 - 12 - 80, y + 80, 8);
				}
				else
				{
					__setColor(app, 16728878);
					this.drawString_sub(app, "－", x + 298 - 12 - 80, y + 80, 8);
				}
				this.para_num_str_draw(app, equ_wep_atk, array4[6], x + 298 - 8, y + 80, 1, 8, 16);
			}
			// The preview DEF adds the cell at 976 to the three cells summed for the baseline.
			num2 = (app.scr_hensu[490 + chr] + app.scr_hensu[570 + chr] + app.scr_hensu[944 + chr] + app.scr_hensu[976 + chr]);
			if (app.scr_hensu[522 + chr] >= 354)
			{
				num2 += (int)this.amr_def_tbl[app.scr_hensu[522 + chr] - 354];
			}
			if (num2 - array4[7] != 0)
			{
				if (num2 - array4[7] > 0)
				{
					__setColor(app, 65535);
					this.drawString_sub(app, "＋", x + 298 - 12 - 80 + 300, y + 80, 8);
				}
				else
				{
					__setColor(app, 16728878);
					this.drawString_sub(app, "－", x + 298 - 12 - 80 + 300, y + 80, 8);
				}
				this.para_num_str_draw(app, num2, array4[7], x + 298 - 8 + 300, y + 80, 1, 8, 16);
			}
			// An icon is drawn in full when weapon parameter 10+l is 26 or equals the item's
			// attribute plus 27, and the item's level is no higher than weapon parameter 2+l;
			// otherwise it is half alpha with grey digits. Empty slots show icon 84 and a dash.
			for (int l = 0; l < 4; l++)
			{
				if (app.scr_hensu[this.soubi_idx_tbl[2 + l] + chr] >= 424)
				{
					if ((get_wep_param(app, app.scr_hensu[1694 + chr], 10 + l) == 26 || array5[l * 2] == get_wep_param(app, app.scr_hensu[1694 + chr], 10 + l) - 27) && array5[l * 2 + 1] <= get_wep_param(app, app.scr_hensu[1694 + chr], 2 + l))
					{
						this.draw_ptn_sub(app, this.zoku_icon_tbl[this.item_dat_tbl[app.scr_hensu[this.soubi_idx_tbl[2 + l] + chr]][1]], x + 104 + 600 - 60 + l * 68, y + 66 + 6, 50, 50, 0);
						__setColor(app, 16777215);
						this.draw_kazu_str_sub(app, (int)this.ace_use_skill_type_tbl[app.scr_hensu[this.soubi_idx_tbl[2 + l] + chr] - 424][1], 1, x + 144 + 600 - 60 + l * 68, y + 66 + 5 + 6, 1, 8, 16);
					}
					else
					{
						this.draw_ptn_sub2(app, this.zoku_icon_tbl[this.item_dat_tbl[app.scr_hensu[this.soubi_idx_tbl[2 + l] + chr]][1]], x + 104 + 600 - 60 + l * 68, y + 66 + 6, 50, 50, 0, 100, 50, 0, 0, 0, 0, 0, 0);
						__setColor(app, 9737364);
						this.draw_kazu_str_sub(app, (int)this.ace_use_skill_type_tbl[app.scr_hensu[this.soubi_idx_tbl[2 + l] + chr] - 424][1], 1, x + 144 + 600 - 60 + l * 68, y + 66 + 5 + 6, 1, 8, 16);
					}
				}
				else
				{
					this.draw_ptn_sub(app, 84, x + 104 + 600 - 60 + l * 68, y + 66 + 6, 50, 50, 0);
					__setColor(app, 16777215);
					minus_draw_str(app, x + 154 + 600 - 60 + l * 68, y + 66 + 5 + 6, 2, 0, 8, 12);
				}
			}
			// Puts the original back: a non-negative value is equipped again, and a negative one
			// is replaced by 9999, the take-off value.
			if (num3 >= 0)
			{
				if (chkItem != -1)
				{
					this.item_soubi_sub(app, app.selEqu, num3, chr, -1, 1, 1, true);
				}
				else
				{
					// The weapon slot rejoins num5's low byte at bits 16 with num3's low 16 bits;
					// a low byte of 3 with num3 105 gives 3<<16 | 105.
					if (app.selEqu == 0)
					{
						num3 = ((num5 & 255) << 16 | num3 & 65535);
					}
					this.item_soubi_sub(app, app.selEqu, num3, app.scr_hensu[269 + app.show_chr], -1, 1, 1, false);
				}
			}
			else
			{
				this.item_soubi_sub(app, app.selEqu, 9999, app.scr_hensu[269 + app.show_chr], -1, 1, 1, false);
			}
		}
		else
		{
			// Without a preview the same icon rule is applied to the current slots, all digits in
			// one colour.
			for (int m = 0; m < 4; m++)
			{
				if (app.scr_hensu[this.soubi_idx_tbl[2 + m] + chr] >= 424)
				{
					array5[m * 2] = this.item_dat_tbl[app.scr_hensu[this.soubi_idx_tbl[2 + m] + chr]][1];
					array5[m * 2 + 1] = (int)this.ace_use_skill_type_tbl[app.scr_hensu[this.soubi_idx_tbl[2 + m] + chr] - 424][1];
				}
				else
				{
					array5[m * 2] = -1;
					array5[m * 2 + 1] = 0;
				}
			}
			__setColor(app, 16777215);
			for (int n = 0; n < 4; n++)
			{
				if (app.scr_hensu[this.soubi_idx_tbl[2 + n] + chr] >= 424)
				{
					if ((get_wep_param(app, app.scr_hensu[1694 + chr], 10 + n) == 26 || array5[n * 2] == get_wep_param(app, app.scr_hensu[1694 + chr], 10 + n) - 27) && array5[n * 2 + 1] <= get_wep_param(app, app.scr_hensu[1694 + chr], 2 + n))
					{
						this.draw_ptn_sub(app, this.zoku_icon_tbl[this.item_dat_tbl[app.scr_hensu[this.soubi_idx_tbl[2 + n] + chr]][1]], x + 104 + 600 - 60 + n * 68, y + 66 + 6, 50, 50, 0);
						this.draw_kazu_str_sub(app, (int)this.ace_use_skill_type_tbl[app.scr_hensu[this.soubi_idx_tbl[2 + n] + chr] - 424][1], 1, x + 144 + 600 - 60 + n * 68, y + 66 + 5 + 6, 1, 8, 16);
					}
					else
					{
						this.draw_ptn_sub2(app, this.zoku_icon_tbl[this.item_dat_tbl[app.scr_hensu[this.soubi_idx_tbl[2 + n] + chr]][1]], x + 104 + 600 - 60 + n * 68, y + 66 + 6, 50, 50, 0, 100, 50, 0, 0, 0, 0, 0, 0);
						this.draw_kazu_str_sub(app, (int)this.ace_use_skill_type_tbl[app.scr_hensu[this.soubi_idx_tbl[2 + n] + chr] - 424][1], 1, x + 144 + 600 - 60 + n * 68, y + 66 + 5 + 6, 1, 8, 16);
					}
				}
				else
				{
					this.draw_ptn_sub(app, 84, x + 104 + 600 - 60 + n * 68, y + 66 + 6, 50, 50, 0);
					minus_draw_str(app, x + 154 + 600 - 60 + n * 68, y + 66 + 5 + 6, 2, 0, 8, 12);
				}
			}
		}
	}
	/// <summary>
	/// Back key in three stages: an open overlay is closed by clearing both bits of 655360; else an
	/// open pick list is closed and the slot cursor re-initialised on selEqu; else the screen is
	/// left, the main menu cursor is set back on selMnu and kill_menu pops this menu.
	/// </summary>
	private void menu_soubi_ret(GameLib app)
	{
		if ((app.mnuFlg & 655360) != 0)
		{
			app.mnuFlg &= -655361;
		}
		else if (app.show_equ_sel != 0)
		{
			app.show_equ_sel = 0;
			this.sel_ctrl_init(app, 0, app.selEqu, 7);
		}
		else
		{
			app.sftKeyChg2 = 0;
			app.genCnt = 0;
			this.image_delete(app, 4);
			app.sub_cock_draw_cancel_flg = 0;
			app.menu_title = "MENU";
			app.show_chr_sel = 0;
			this.sel_ctrl_sub_init(app, 2, app.selMnu, 12, 6, 1);
			this.kill_menu();
		}
	}
	/// <summary>
	/// Opens the pick list for slot selEqu: cursor and page top go to 0, show_equ_sel turns the
	/// stats preview on, soubi_list_set fills have_item_list, and then the three handlers are
	/// pushed with add_menu.
	/// </summary>
	private void menu_soubi_sub_init(GameLib app)
	{
		app.joy_wait = 5L;
		app.itemIdx = 0;
		app.itemIdxSta = 0;
		app.genCnt = 0;
		app.show_equ_sel = 1;
		this.soubi_list_set(app, app.scr_hensu[269 + app.show_chr], app.selEqu);
		this.menu_flick_init(app);
		this.page_window_touch_init(app);
		this.add_menu(new gameSystem.Delegate(this.menu_soubi_sub_ctrl), new gameSystem.Delegate(this.menu_soubi_sub_draw), new gameSystem.Delegate(this.menu_soubi_sub_ret));
	}
	/* 装備品選択 制御: picks what goes into slot selEqu from the list soubi_list_set made (weapon list
	 * slots, item numbers, 9999 to take it off); keys 14-21 the list, 29 the skills of an ACE item. */
	private void menu_soubi_sub_ctrl(GameLib app)
	{
		int idx, ret, last_top, item;
		int chr = app.scr_hensu[269 + app.show_chr];
		int touch_flg = 0;
		if ((app.mnuFlg & 0x400000) != 0)
		{
			// Back from the skill view, menu_stat_skill_ret having made the list again.
			app.mnuFlg &= ~0x400000;
			app.selSys = 0;
			app.menu_title = "装備";
		}
		// Nothing runs while a dialog is up or the list is empty, so have_item_list[itemIdx] below
		// is read only when there is at least one entry.
		if (app.dialogFlg != 0 || app.have_item_list_max <= 0)
		{
			return;
		}
		item = app.have_item_list[app.itemIdx];
		// Taps and the skill key are taken only when none of the joyCnt bits 0x4C9 are held and no
		// page slide is running.
		if ((app.joyCnt & 0x4C9L) == 0L && app.menu_pos_add_x == 0)
		{
			if ((app.joyTrg & 0x3FC000L) != 0L)
			{
				// A tapped row maps to a list index by get_sc_key_idx plus the page top; tapping
				// the row already under the cursor selects it through touch_flg.
				idx = this.get_sc_key_idx(app.joyTrg & 0x3FC000L) + app.itemIdxSta;
				if (idx != app.itemIdx)
				{
					this.snd_req_sub(app, KEY_DIR_8, 1);
					app.itemIdx = idx;
				}
				else
				{
					touch_flg = 1;
				}
			}
			else if ((app.joyTrg & _KEY_DIR_15) != 0L && item >= 424 && item < 573)
			{
				// The skill key opens the skill view only for items 424 to 572; selSys 1 marks it,
				// and the 0x400000 branch above resets it on return.
				this.snd_req_sub(app, KEY_DIR_9, 1);
				app.selSys = 1;
				this.menu_stat_skill_init(app);
				return;
			}
		}
		// last_top is the first index of the last page of 8: 20 entries give 16, while exactly 16
		// gives 16-8 = 8, so no blank page is reachable.
		last_top = app.have_item_list_max / 8 * 8;
		if (last_top == app.have_item_list_max)
		{
			last_top -= 8;
		}
		// menu_flick_chk returns 0 when no flick runs, in which case the page tabs are checked; 2
		// jumps to the first page and 3 to the last.
		ret = this.menu_flick_chk(app, app.itemIdxSta, last_top);
		if (ret == 0)
		{
			// The page count is the entries rounded up to 8 (20 gives 3); ret is the tapped page
			// plus 1, and a tap on the current page only resets the tab state.
			ret = this.page_window_touch_ctrl(app, 480, 206, KEY_DIR_14, KEY_DIR_22, (app.have_item_list_max + 8 - 1) / 8, app.itemIdxSta / 8);
			if (ret > 0)
			{
				if (ret - 1 != app.itemIdxSta / 8)
				{
					this.snd_req_sub(app, KEY_DIR_9, 1);
					this.menu_flick_set(app, ret - 1, app.itemIdxSta, 8, 0);
				}
				else
				{
					this.page_window_touch_init(app);
				}
			}
		}
		else if (ret == 2)
		{
			this.menu_flick_set(app, 0, app.itemIdxSta, 8, 1);
		}
		else if (ret == 3)
		{
			this.menu_flick_set(app, last_top / 8, app.itemIdxSta, 8, 1);
		}
		if (ret == 0)
		{
			if ((app.joyTrg & _KEY_DIR_SELECT) != 0L || touch_flg != 0)
			{
				item = app.have_item_list[app.itemIdx];
				// For small slots, except removal, an item is refused when item_dat_tbl[item][2]
				// is 0, chr_soubi_chk is nonzero and the item is not already in this slot, or when
				// ring_soubi_ok_chk is not 1.
				if (app.selEqu >= 2 && item != 9999 && ((item_dat_tbl[item][2] == 0 && chr_soubi_chk(app, app.show_chr, item) != 0 && app.scr_hensu[this.soubi_idx_tbl[app.selEqu] + chr] != item) || this.ring_soubi_ok_chk(app, app.show_chr, app.selEqu - 2, item) != 1))
				{
					app.dialogFlg = 2;
					this.dialog(app, "装備できません！");
					return;
				}
				this.snd_req_sub(app, KEY_DIR_9, 1);
				if (app.selEqu == 0 && item != 9999)
				{
					// Same storage-index conversion as soubi_param_draw: the low byte of cell
					// 1700+index plus 100, with the next byte moved to bits 16 and up.
					item = ((app.scr_hensu[1700 + item] >> 8) & 255) << 16 | ((app.scr_hensu[1700 + item] & 255) + 100);
				}
				// Equips for real (final argument 0), then runs remove_ace_chk and ace_skill_reset
				// for the character before closing the list.
				this.item_soubi(app, app.selEqu, item, chr, -1, 0);
				this.remove_ace_chk(app, chr);
				this.ace_skill_reset(app, chr);
				this.menu_soubi_sub_ret(app);
				return;
			}
			// Arrow-key movement of cursor and page top while no flick is running.
			this.item_csr_ctrl3(app, 4, app.have_item_list_max, 2, ref app.itemIdx, ref app.itemIdxSta);
		}
		// idx keeps the old top so a plain scroll can move the cursor by the same amount.
		idx = app.itemIdxSta;
		ret = this.menu_flick_ctrl(app, ref app.itemIdxSta, 8);
		if (ret != 0)
		{
			if (app.menu_flick_jump_idx >= 0)
			{
				// A pending jump sets the top and cursor to the jump index, optionally moving the
				// cursor to jump_csr; both are then set to -1 so the jump is applied once.
				app.itemIdx = app.itemIdxSta = app.menu_flick_jump_idx;
				if (app.menu_flick_jump_csr >= 0)
				{
					app.itemIdx = app.menu_flick_jump_csr;
				}
				app.menu_flick_jump_idx = -1;
				app.menu_flick_jump_csr = -1;
			}
			else
			{
				// Top moving from 8 to 16 with the cursor at 10 gives 18; the clamp below pulls it
				// to the last index when the list is shorter.
				app.itemIdx += app.itemIdxSta - idx;
			}
			if (app.itemIdx >= app.have_item_list_max)
			{
				app.itemIdx = app.have_item_list_max - 1;
			}
		}
	}
	/* 装備品選択 描画: the text of the item under the cursor, the stats with it on (soubi_param_draw
	 * previews it while show_equ_sel is set) and the list. */
	private void menu_soubi_sub_draw(GameLib app)
	{
		int chr = app.scr_hensu[269 + app.show_chr];
		int max = app.have_item_list_max;
		int item = -1;
		this.window_draw(app, 6, 8, 948, 74, 4, 1, 100);
		this.window_draw(app, 6, 88, 948, 110, 4, 4, 100);
		__setColor(app, 16777215);
		setShadowColor(app, 0);
		// With an empty list nothing is read and item stays -1, so the skill button is drawn
		// disabled.
		if (max > 0)
		{
			item = app.have_item_list[app.itemIdx];
			if (item == 9999)
			{
				this.drawString_sub(app, "装備を外します。", 480, 16, 9);
			}
			else
			{
				if (app.selEqu == 0)
				{
					// For the weapon slot the entry is a storage index; the low byte of cell
					// 1700+index plus 100 gives the item number for the text table. This is at
					// most 355, so the skill button is never live for slot 0.
					item = (app.scr_hensu[1700 + item] & 255) + 100;
				}
				for (int l = 0; l < 2; l++)
				{
					this.drawString_sub(app, this.get_quest_setumei_chg(app, gameSystem.item_setumei_tbl[(item << 1) + l]), 480, 16 + l * 30, 9);
				}
			}
		}
		this.soubi_param_draw(app, 6, 88, chr, -1);
		// While a flick jump is pending, the page tabs show the target page with no slide offset.
		if (app.menu_flick_jump_idx >= 0)
		{
			this.page_window_draw(app, 480, 206, KEY_DIR_14, KEY_DIR_22, (max + 8 - 1) / 8, app.menu_flick_jump_idx / 8, 0, 960);
		}
		else
		{
			this.page_window_draw(app, 480, 206, KEY_DIR_14, KEY_DIR_22, (max + 8 - 1) / 8, app.itemIdxSta / 8, app.menu_pos_add_x, 960);
		}
		// Eight rows from itemIdxSta, with names from item_nam_tbl.
		this.item_list_draw2(app, 86, 226, 383, 74, 404, 80, app.have_item_list, gameSystem.item_nam_tbl, app.itemIdxSta, 8, max, 2, app.itemIdx, 0, 5, 0, 14);
		// Scroll arrows appear only with more than 8 entries and bob 0 to 3 px with sysTim/4%4.
		if (max > 8)
		{
			this.draw_ptn_sub2(app, 254, 10 - app.sysTim / 4 % 4, 288, 100, 100, 0, 70, 100, 0, 0, 0, 0, 0, 0);
			this.sys_key_req(KEY_DIR_SC_UP, 10, 290, KEY_DIR_ANA_ALL, 60, 1, 2);
			this.draw_ptn_sub2(app, 255, 900 + app.sysTim / 4 % 4, 288, 100, 100, 0, 70, 100, 0, 0, 0, 0, 0, 0);
			this.sys_key_req(KEY_DIR_SC_DN, 895, 290, KEY_DIR_ANA_ALL, 60, 1, 2);
		}
		// The skill button takes key 29 only for items 424 to 572 under the cursor.
		if (item >= 424 && item < 573)
		{
			this.skill_chk_btn_draw(app, 8, 580, app.selEqu, 29);
		}
		else
		{
			this.skill_chk_btn_draw(app, 8, 580, -1, -1);
		}
	}
	/* 装備品選択 戻り: back to the slots; the preview stops with show_equ_sel. */
	private void menu_soubi_sub_ret(GameLib app)
	{
		app.show_equ_sel = 0;
		// Clears the skill-view return bit before kill_menu pops the list handlers.
		app.mnuFlg &= ~0x400000;
		this.kill_menu();
	}
}
