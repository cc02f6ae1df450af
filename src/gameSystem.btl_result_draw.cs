/*
 * Draws the post-battle result screen once per call and advances its level-up, rank-up,
 * skill-learned and item-list animations. It also draws the layered battle background with camera
 * shake and provides small battle rule checks. btl_draw_result reads and writes party state held
 * on app: the per-member HP/SP arrays, flag words, and the lvup_cnt and lvup_ani counters. Those
 * counters step by one per call, and when one passes 8 the matching gain is applied to scr_hensu.
 * btl_map_draw reads per-layer records from bt_map_kousei_dat, and only its mode 1 pass advances
 * the shared btbg_act_koma frame counters, so a mode 0 pass made after it in the same frame sees
 * the next frame. def_action_set applies equipment-triggered stat changes for the character at the
 * head of the action queue, and the last three methods return small codes or 0/1 flags.
 */
using System;

public partial class gameSystem {
	public const int	KEY_DIR_27							= 41;
	public const int	KEY_DIR_ALL = 55;
	/// <summary>
	/// Row btbg_kousei_tbl_idx holds a layer count at element 0, then ten shorts per layer from
	/// offset 1 + layer * 10: a signed frame count, a base pattern, start x/y, end x/y, a repeat
	/// count, a pattern cycle length and frames per pattern.
	/// </summary>
	private short[][]	bt_map_kousei_dat					= { new short[] {0} };	// placeholder: layout 0, no background layers
	/// <summary>
	/// Looked up with a learned skill id minus 1, so skill id 1 reads entry 0.
	/// </summary>
	private string[]	skill_name_tbl						= {"", "攻撃の術", "回復の術", "異常の術", "MON00の技"};	// placeholder: skills 0-4
	/// <summary>
	/// Indexed by scr_hensu[KEY_DIR_14] in the arena variant of the header.
	/// </summary>
	private string[]	tougijyou_level_tbl					= {"初級", "中級"};	// placeholder: the arena's course names (the map script's choices)
	/// <summary>
	/// Indexed by the attribute numbers gathered into zokuTbl during the rank-up phase.
	/// </summary>
	private string[]	zoku_name_tbl						= {};
	/// <summary>
	/// Draws the header, one window per shown member and each member's portrait, gauges, status
	/// icons and level. The result_phase bits then select extra passes: bit 1 for rank-up banners,
	/// bit 4 for skill-learned banners and bit 2 for the item list. Because it changes counters and
	/// stats as it draws, the animation speed is one step per call.
	/// </summary>
	private void btl_draw_result(gameSystem.GameLib app) {
		int chrNo = 0;
		int color = 0;
		int idx = 0;
		int work = 0;
		int j = 0;
		int zoku = 0;
		int baseX = 0;
		int baseY = 0;
		int iconCnt = 0;
		int rankOfsY = 0;
		int statCnt = 0;
		int plyMax = 0;
		int winCnt = 0;
		int winTop = 0;
		int itemRows = 0;
		int itemOfsY = 0;
		int itemRow = 0;
		string dmgText = string.Empty;
		string skillText = string.Empty;
		string itemName = string.Empty;
		// Four attribute slots per member, declared once per call. A slot whose scr_hensu value is
		// -1 keeps whatever an earlier member in the same call wrote, or 0.
		int[] zokuTbl = new int[]
		{
			0,
			0,
			0,
			0
		};
		// -33 clears only bit value 32, leaving the other window flags as they are.
		if (app.gamPha != KEY_DIR_ASTER) {
			shared_data.sys_window_flg |= KEY_DIR_18;
		} else {
			shared_data.sys_window_flg &= -33;
		}
		// The full-screen key region is requested only while the arena's continue prompt is not
		// shown.
		if (app.tougijyou_next_flg == 0) {
			sys_key_req(14, -screen_ofx, -screen_ofy, screen_width, screen_height, 1, 2);
		}
		window_draw(app, 0, 0, 960, 73, 1, 3, 100);
		plyMax = app.btl_ply_max;
		winCnt = app.btl_ply_max;
		winTop = KEY_ALL_WORK_IDX;
		// With five or more members the windows start at y 74 and only five are drawn. plyMax
		// keeps the full count, so a sixth member is still drawn at 74 + 5 * 92 = 534 inside the
		// clip.
		if (app.btl_ply_max >= 5) {
			winTop = 74;
			winCnt = 5;
		}
		idx = 0;
		while (idx < winCnt) {
			window_draw(app, 70, winTop + idx * 92, 820, 92, KEY_DIR_2, 3, 100);
			idx++;
		}
		// scr_flg[142] == 2 selects the arena header, with course name and battle number in place
		// of EXP and GOLD.
		if (app.scr_flg[142] == 2) {
			__setColor(app, 16777215);
			drawString_sub(app, "ＭＡＸＨＩＴ", 796, 11, 8);
			drawString_sub(app, "ＨＩＴ", 868, KEY_DIR_24, 8);
			set_font_type2(KEY_DIR_16);
			drawString_sub(app, "どこでもバトル\u3000コース：" + tougijyou_level_tbl[app.scr_hensu[KEY_DIR_14]] + "\u3000" + get_str_large_numL(app, app.tougijyou_btl_cnt, 1) + "戦目", KEY_DIR_ALL, KEY_DIR_7, 8);
			set_font_type2(KEY_DIR_6);
			draw_kazu_str_sub(app, app.skl_combo_draw_num_max, 1, 848, KEY_DIR_27, 1, 8, KEY_DIR_2);
		}
		else {
			set_font_type2(KEY_DIR_10);
			__setColor(app, 16777215);
			drawString_sub(app, "ＲＥＳＵＬＴ", KEY_DIR_11, 11, 8);
			drawString_sub(app, "ＥＸＰ", 197, 11, 8);
			dmgText = "１行動最大与ダメージ：" + app.btl_high_total_dam2;
			// Absolute difference between the text width and 184 (plus KEY_DIR_6). Text that is
			// either wider or narrower than 184 widens the backing pattern.
			idx = str_getWidth(dmgText) - 184 + KEY_DIR_6;
			if (idx < 0) {
				idx *= -1;
			}
			// Scale percent for pattern 11. For example, a pattern width of 200 and a difference
			// of 50 give (200 + 50) * 100 / 200 = 125.
			work = (get_ptn_width(app, 11) + idx) * 100 / get_ptn_width(app, 11);
			draw_ptn_sub(app, 11, 882 - str_getWidth(dmgText) - 4, 536 + screen_ofy, work, 143, 0);
			drawStringRight_sub(app, dmgText, 882, 544 + screen_ofy, 8);
			drawString_sub(app, "ＧＯＬＤ", 486, 10, 8);
			drawString_sub(app, "ＭＡＸＨＩＴ", 796, 11, 8);
			drawString_sub(app, "ＨＩＴ", 868, KEY_DIR_24, 8);
			set_font_type2(KEY_DIR_6);
			draw_kazu_str_sub(app, app.btl_get_exp, 1, 375, KEY_DIR_SC_UP, 1, 8, KEY_DIR_2);
			draw_kazu_str_sub(app, app.btl_get_gold, 1, 689, KEY_DIR_SC_UP, 1, 8, KEY_DIR_2);
			draw_kazu_str_sub(app, app.skl_combo_draw_num_max, 1, 848, KEY_DIR_27, 1, 8, KEY_DIR_2);
			__setColor(app, 16773120);
			drawString_sub(app, "ＢＯＮＵＳＰＯＩＮＴ", KEY_DIR_11, KEY_DIR_27, 8);
			draw_kazu_str_sub(app, app.btl_get_exp_bonus, 1, 375, KEY_DIR_27, 1, 8, KEY_DIR_2);
			draw_kazu_str_sub(app, app.btl_get_gold_bonus, 1, 688, KEY_DIR_27, 1, 8, KEY_DIR_2);
		}
		setClipPush();
		// The clip spans the member windows horizontally and the whole screen plus both vertical
		// offsets. setClipPop near the end of the method restores it.
		setClip(70, 0 - screen_ofy, 820, 640 + screen_ofy * 2);
		idx = 0;
		while (idx < plyMax) {
			set_font_type2(KEY_DIR_14);
			// Members with bit value 524288 set in their flag word are skipped entirely, but they
			// keep their row position.
			if ((app.btl_chr_flg[idx] & 524288) == 0) {
				chrNo = app.scr_hensu[269 + idx];
				baseX = 70;
				baseY = winTop + idx * 92;
				work = 0;
				// Portrait variant: one for HP of 0 or less, one for HP under a fifth of max or
				// any status bit in 1536, and a default otherwise. With max 250, 250 / 5 = 50, so
				// HP 49 counts as low.
				if (app.btl_chr_hp[idx] <= 0) {
					menu_bup_draw_sub(app, baseX + KEY_DIR_MENU + work, baseY + 6 + 1, chrNo, 2, 2, 1, 0, -2);
				}
				else if (app.btl_chr_hp_max[idx] / 5 > app.btl_chr_hp[idx] || (app.btl_chr_stat[idx] & 1536) != 0) {
					menu_bup_draw_sub(app, baseX + KEY_DIR_MENU + work, baseY + 6 + 1, chrNo, 2, 2, 0, 0, -2);
				}
				else {
					menu_bup_draw_sub(app, baseX + KEY_DIR_MENU + work, baseY + 6 + 1, chrNo, 2, 3, 0, 0, -2);
				}
				stat_gage_draw(app, app.btl_chr_hp[idx], app.btl_chr_hp_max[idx], baseX + 206, baseY + 66, 0);
				stat_gage_draw(app, app.btl_chr_sp[idx], app.btl_chr_sp_max[idx], baseX + 206 + 122, baseY + 66, 1);
				// The third gauge and the percentage below read current and max from scr_hensu
				// slots 800 + chrNo and 792 + chrNo.
				stat_gage_draw(app, app.scr_hensu[800 + chrNo], app.scr_hensu[792 + chrNo], baseX + 206 + 244, baseY + 66, 3);
				// work is the number of icons that will be drawn for the masked status bits. Each
				// icon's x is shifted left by work steps so the row grows leftward as more icons
				// appear.
				work = st_icon_draw_num_get(app, app.btl_chr_stat[idx] & 17920, 1);
				statCnt = stat_darw_list.Length;
				iconCnt = 0;
				j = 0;
				while (j < statCnt) {
					if ((app.btl_chr_stat[idx] & 17920 & stat_darw_list[j]) != 0) {
						draw_ptn_sub(app, stat_darw_icon_tbl[j], baseX + 637 - work * KEY_DIR_SC_DN + iconCnt * KEY_DIR_12 - KEY_DIR_ANA_ALL, baseY + 66 - KEY_DIR_SC_UP, 80, 80, 0);
						iconCnt++;
					}
					j++;
				}
				__setColor(app, 16777215);
				set_font_type2(KEY_DIR_6);
				drawString_sub(app, "ＮＥＸＴ", baseX + 404, baseY + 14, 8);
				// The two-slot value at 746 + chrNo * 2 is read through sint_get.
				draw_kazu_str_sub(app, sint_get(app, app.scr_hensu, 746 + chrNo * 2), 1, baseX + 556, baseY + 14, 1, 8, KEY_DIR_SC_UP);
				drawString_sub(app, "Ｌｖ．", baseX + 300, baseY + 14, 8);
				// The stored level is zero-based and is shown plus one.
				draw_kazu_str_sub(app, app.scr_hensu[738 + chrNo] + 1, 1, baseX + 372, baseY + 14, 1, 8, KEY_DIR_SC_UP);
				setHutiColor(app, 0);
				setShadowColor(app, 0);
				color = 16768512;
				if (app.btl_chr_hp[idx] <= 0) {
					color = 9737364;
				}
				__setColor(app, color);
				drawString_sub(app, "Ｈ", baseX + 204, baseY + KEY_DIR_ANA_ALL3, 8);
				drawString_sub(app, "Ｐ", baseX + 204 + 14, baseY + KEY_DIR_ANA_ALL3, 8);
				drawString_sub(app, "Ｍ", baseX + 204 + 122, baseY + KEY_DIR_ANA_ALL3, 8);
				drawString_sub(app, "Ｐ", baseX + 204 + 122 + 14, baseY + KEY_DIR_ANA_ALL3, 8);
				drawString_sub(app, "Ｅ", baseX + 204 + 244, baseY + KEY_DIR_ANA_ALL3, 8);
				drawString_sub(app, "Ｐ", baseX + 204 + 244 + 14, baseY + KEY_DIR_ANA_ALL3, 8);
				// Name and HP share one color choice: a downed color, a low-HP color under one
				// fifth of max, or the normal color.
				if (app.btl_chr_hp[idx] <= 0) {
					color = 9737364;
				}
				else if (app.btl_chr_hp_max[idx] / 5 > app.btl_chr_hp[idx]) {
					color = 16711680;
				}
				else {
					color = 16777215;
				}
				__setColor(app, color);
				drawString_sub(app, get_chr_name(app, chrNo), baseX + 238, baseY + KEY_DIR_SC_UP, 9);
				draw_kazu_str_sub(app, app.btl_chr_hp[idx], 1, baseX + 286, baseY + KEY_DIR_ANA_ALL3, 1, 8, KEY_DIR_SC_UP);
				// SP and the percentage keep only the downed color; a low-HP color falls back to
				// the normal one.
				if (color != 9737364) {
					color = 16777215;
				}
				__setColor(app, color);
				draw_kazu_str_sub(app, app.btl_chr_sp[idx], 1, baseX + 286 + 122, baseY + KEY_DIR_ANA_ALL3, 1, 8, KEY_DIR_SC_UP);
				// Integer percentage, so scr_hensu[792 + chrNo] must be nonzero. For example, 45
				// of 60 shows 75.
				draw_kazu_str_sub(app, app.scr_hensu[800 + chrNo] * 100 / app.scr_hensu[792 + chrNo], 1, baseX + 286 + 244 - KEY_DIR_4, baseY + KEY_DIR_ANA_ALL3, 1, 8, KEY_DIR_SC_UP);
				drawString_sub(app, "％", baseX + 286 + 244, baseY + KEY_DIR_ANA_ALL3, 8);
				set_font_type2(KEY_DIR_10);
				// USER_KEY_BUTTON_MAX in the flag word marks a member whose level rose this
				// screen. The banner here is the static one shown after the slide-in.
				if ((app.btl_chr_flg[idx] & USER_KEY_BUTTON_MAX) != 0) {
					window_draw(app, baseX + 630, baseY + KEY_DIR_MENU, 190, KEY_DIR_MENU, 1, 4, 100);
					__setColor(app, 16777215);
					_drawString("レベルＵＰ！", baseX + 630 + KEY_DIR_8, baseY + KEY_DIR_MENU + 10);
				}
				// Set by the skill phase once its slide reaches 8. Before lvup_ani[0] reaches 8
				// again, the previous learned entry is shown, and only if the table index is above
				// 0.
				if ((app.btl_chr_flg[idx] & SYS_KEY_BUTTON_MOVE_END) != 0) {
					skillText = string.Empty;
					if (app.lvup_ani[0][idx] >= 8) {
						skillText = string.Format("{0}を習得！", skill_name_tbl[app.btl_get_skill[idx][app.get_skill_tbl_idx[idx]] - 1]);
						window_draw(app, baseX - KEY_DIR_ANA_ALL + 442, baseY + 62, 478, KEY_DIR_ANA_ALL, 1, 4, 100);
						draw_ptn_sub2(app, get_skill_icon(app.btl_get_skill[idx][app.get_skill_tbl_idx[idx]] - 1), baseX - KEY_DIR_ANA_ALL + 442 + KEY_DIR_26 + KEY_DIR_27 - KEY_DIR_ASTER, baseY + 62 + 14 - 8, KEY_DIR_ALL, KEY_DIR_ALL, 0, 100, 100, 0, 0, 0, 0, 0, 0);
						__setColor(app, 16776960);
						drawString_sub(app, skillText, baseX - KEY_DIR_ANA_ALL + 442 + KEY_DIR_26 + KEY_DIR_27, baseY + 62 + 14, 0);
					}
					else if (app.get_skill_tbl_idx[idx] - 1 != -1) {
						skillText = string.Format("{0}を習得！", skill_name_tbl[app.btl_get_skill[idx][app.get_skill_tbl_idx[idx] - 1] - 1]);
						window_draw(app, baseX - KEY_DIR_ANA_ALL + 442, baseY + 62, 478, KEY_DIR_ANA_ALL, 1, 4, 100);
						__setColor(app, 16776960);
						draw_ptn_sub2(app, get_skill_icon(app.btl_get_skill[idx][app.get_skill_tbl_idx[idx] - 1] - 1), baseX - KEY_DIR_ANA_ALL + 442 + KEY_DIR_26 + KEY_DIR_27 - KEY_DIR_ASTER, baseY + 62 + 14 - 8, KEY_DIR_ALL, KEY_DIR_ALL, 0, 100, 100, 0, 0, 0, 0, 0, 0);
						drawString_sub(app, skillText, baseX - KEY_DIR_ANA_ALL + 442 + KEY_DIR_26 + KEY_DIR_27, baseY + 62 + 14, 0);
					}
				}
				// The level-up pass runs only while result_phase bit 1 is clear, which keeps it
				// from sharing lvup_ani[0] with the rank-up pass in the same call.
				if ((app.result_phase & 1) == 0 && app.lvup_cnt[0][idx] > 0) {
					if ((app.btl_chr_flg[idx] & USER_KEY_BUTTON_MAX) == 0) {
						// The slide-in banner is drawn only until the first level is applied.
						// After that the flag is set and the static banner at the top of the row
						// takes over.
						window_draw(app, baseX + 630 + USER_KEY_BUTTON_MAX - app.lvup_ani[0][idx] * 8, baseY + KEY_DIR_MENU, 190, KEY_DIR_ANA_ALL, 1, 4, 100);
						__setColor(app, 16777215);
						_drawString("レベルＵＰ！", baseX + 630 + KEY_DIR_8 + USER_KEY_BUTTON_MAX - app.lvup_ani[0][idx] * 8, baseY + KEY_DIR_MENU + 10);
					}
					app.lvup_ani[0][idx]++;
					// Applied on the call that takes the counter from 8 to 9, so each level costs
					// nine calls. The counter then restarts at 0 for any further queued level.
					if (app.lvup_ani[0][idx] > 8) {
						app.lvup_cnt[0][idx]--;
						app.lvup_ani[0][idx] = 0;
						app.btl_chr_flg[idx] |= USER_KEY_BUTTON_MAX;
						app.scr_hensu[738 + chrNo]++;
						bskill_master_chk(app, idx, 0);
						lvup_dat_set(app, chrNo, 1);
						// After the level rises and lvup_dat_set runs, HP current, max and written
						// values are refilled from the two-slot value at 394 / 1115 + chrNo. SP
						// follows from slot 410 + chrNo.
						app.btl_chr_hp[idx] = app.btl_chr_hp_max[idx] = app.btl_chr_hp_write[idx] = sint_get2(app, app.scr_hensu, 394 + chrNo, 1115 + chrNo);
						short spMax = app.scr_hensu[410 + chrNo];
						app.btl_chr_sp_write[idx] = spMax;
						app.btl_chr_sp[idx] = app.btl_chr_sp_max[idx] = spMax;
					}
				}
			}
			idx++;
		}
		str_canvas_flush();
		// Rank-up phase. Rows here are spaced 115 apart, not 92, and a living member whose chrNo
		// is 1 is skipped.
		if ((app.result_phase & 1) != 0) {
			idx = 0;
			while (idx < app.btl_ply_max) {
				chrNo = app.scr_hensu[269 + idx];
				if (app.btl_chr_hp[idx] > 0 && chrNo != 1) {
					baseX = 70;
					baseY = 77 + idx * 115;
					if (app.scr_hensu[864 + chrNo * 4] != -1) {
						zokuTbl[0] = app.scr_hensu[864 + chrNo * 4];
					}
					if (app.scr_hensu[865 + chrNo * 4] != -1) {
						zokuTbl[1] = app.scr_hensu[865 + chrNo * 4];
					}
					if (app.scr_hensu[866 + chrNo * 4] != -1) {
						zokuTbl[2] = app.scr_hensu[866 + chrNo * 4];
					}
					if (app.scr_hensu[867 + chrNo * 4] != -1) {
						zokuTbl[3] = app.scr_hensu[867 + chrNo * 4];
					}
					rankOfsY = 0;
					// A member who leveled up has its rank banner raised 50 pixels above the level
					// banner.
					if ((app.btl_chr_flg[idx] & USER_KEY_BUTTON_MAX) != 0) {
						rankOfsY = -50;
					}
					// Only one of the four attribute slots animates at a time. Each branch
					// requires the other three counters to be 0, and the else-if order gives slot
					// 0 priority.
					if (app.lvup_cnt[0][idx] > 0 && app.lvup_ani[1][idx] == 0 && app.lvup_ani[2][idx] == 0 && app.lvup_ani[3][idx] == 0) {
						window_draw(app, baseX - 62 + app.lvup_ani[0][idx] * 8, baseY + 62 + rankOfsY, 262, KEY_DIR_ANA_ALL, 1, 4, 100);
						__setColor(app, 16777215);
						_drawString(zoku_name_tbl[zokuTbl[0]] + "ランクＵＰ！", baseX + KEY_DIR_6 - USER_KEY_BUTTON_MAX + app.lvup_ani[0][idx] * 8, baseY + 62 + 14 + rankOfsY);
						app.lvup_ani[0][idx]++;
						if (app.lvup_ani[0][idx] > 8) {
							zoku = zokuTbl[0];
							app.lvup_cnt[0][idx]--;
							app.lvup_ani[0][idx] = 0;
							// -4865 clears bit values 4096, 512 and 256 before 128 is set, so
							// exactly one of the four slot bits remains.
							app.btl_chr_flg[idx] &= -4865;
							app.btl_chr_flg[idx] |= 128;
							// Ranks are stored eight character slots per attribute. For example,
							// chrNo 2 and attribute 3 give 896 + 2 + 24 = 922.
							app.scr_hensu[896 + chrNo + zoku * 8] += 1;
							magic_master_chk(app, idx, zoku);
						}
					}
					else if (app.lvup_cnt[1][idx] > 0 && app.lvup_ani[0][idx] == 0 && app.lvup_ani[2][idx] == 0 && app.lvup_ani[3][idx] == 0) {
						window_draw(app, baseX - USER_KEY_BUTTON_MAX + app.lvup_ani[1][idx] * 8, baseY + 62 + rankOfsY, 262, KEY_DIR_ANA_ALL, 1, 4, 100);
						__setColor(app, 16777215);
						_drawString(zoku_name_tbl[zokuTbl[1]] + "ランクＵＰ！", baseX + KEY_DIR_6 - USER_KEY_BUTTON_MAX + app.lvup_ani[1][idx] * 8, baseY + 62 + 14 + rankOfsY);
						app.lvup_ani[1][idx]++;
						if (app.lvup_ani[1][idx] > 8) {
							zoku = zokuTbl[1];
							app.lvup_cnt[1][idx]--;
							app.lvup_ani[1][idx] = 0;
							// Clears 4096, 512 and 128, then sets slot 1's bit.
							app.btl_chr_flg[idx] &= -4737;
							app.btl_chr_flg[idx] |= SYS_KEY_BUTTON_ON;
							app.scr_hensu[896 + chrNo + zoku * 8] += 1;
							magic_master_chk(app, idx, zoku);
						}
					}
					else if (app.lvup_cnt[2][idx] > 0 && app.lvup_ani[0][idx] == 0 && app.lvup_ani[1][idx] == 0 && app.lvup_ani[3][idx] == 0) {
						window_draw(app, baseX - USER_KEY_BUTTON_MAX + app.lvup_ani[2][idx] * 8, baseY + 62 + rankOfsY, 262, KEY_DIR_ANA_ALL, 1, 4, 100);
						__setColor(app, 16777215);
						_drawString(zoku_name_tbl[zokuTbl[2]] + "ランクＵＰ！", baseX + KEY_DIR_6 - USER_KEY_BUTTON_MAX + app.lvup_ani[2][idx] * 8, baseY + 62 + 14 + rankOfsY);
						app.lvup_ani[2][idx]++;
						if (app.lvup_ani[2][idx] > 8) {
							zoku = zokuTbl[2];
							app.lvup_cnt[2][idx]--;
							app.lvup_ani[2][idx] = 0;
							// Clears 4096, 256 and 128, then sets slot 2's bit.
							app.btl_chr_flg[idx] &= -4481;
							app.btl_chr_flg[idx] |= SYS_KEY_BUTTON_OFF;
							app.scr_hensu[896 + chrNo + zoku * 8] += 1;
							magic_master_chk(app, idx, zoku);
						}
					}
					else if (app.lvup_cnt[3][idx] > 0 && app.lvup_ani[0][idx] == 0 && app.lvup_ani[1][idx] == 0 && app.lvup_ani[2][idx] == 0) {
						window_draw(app, baseX - USER_KEY_BUTTON_MAX + app.lvup_ani[3][idx] * 8, baseY + 62 + rankOfsY, 262, KEY_DIR_ANA_ALL, 1, 4, 100);
						__setColor(app, 16777215);
						_drawString(zoku_name_tbl[zokuTbl[3]] + "ランクＵＰ！", baseX + KEY_DIR_6 - USER_KEY_BUTTON_MAX + app.lvup_ani[3][idx] * 8, baseY + 62 + 14 + rankOfsY);
						app.lvup_ani[3][idx]++;
						if (app.lvup_ani[3][idx] > 8) {
							zoku = zokuTbl[3];
							app.lvup_cnt[3][idx]--;
							app.lvup_ani[3][idx] = 0;
							// Clears 512, 256 and 128, then sets 4096.
							app.btl_chr_flg[idx] &= -897;
							app.btl_chr_flg[idx] |= 4096;
							app.scr_hensu[896 + chrNo + zoku * 8] += 1;
							magic_master_chk(app, idx, zoku);
						}
					}
				}
				idx++;
			}
		}
		// Skill-learned phase for living members whose table index is below now_get_skill_max.
		// Each banner is clipped to its member's row.
		if ((app.result_phase & 4) != 0) {
			set_font_type2(KEY_DIR_10);
			idx = 0;
			while (idx < app.btl_ply_max) {
				if (app.btl_chr_hp[idx] > 0 && app.get_skill_tbl_idx[idx] < now_get_skill_max(app, idx)) {
					baseX = 70;
					baseY = 77 + idx * 115;
					setClipPush();
					setClip(baseX, baseY, 860, KEY_ALL_WORK_IDX);
					// A -1 entry means no skill in that slot, so nothing is drawn, but the counter
					// below still advances.
					if (app.btl_get_skill[idx][app.get_skill_tbl_idx[idx]] != -1 && app.lvup_ani[0][idx] < 8) {
						skillText = string.Format("{0}を習得！", skill_name_tbl[app.btl_get_skill[idx][app.get_skill_tbl_idx[idx]] - 1]);
						// The banner moves down 6 pixels per call from its start offset until the
						// counter reaches 8.
						window_draw(app, baseX + 442 - 100, baseY + 62 - KEY_DIR_SHARP + app.lvup_ani[0][idx] * 6, 478, KEY_DIR_ANA_ALL, 1, 4, 100);
						draw_ptn_sub2(app, get_skill_icon(app.btl_get_skill[idx][app.get_skill_tbl_idx[idx]] - 1), baseX + 442 + KEY_DIR_26 + KEY_DIR_27 - KEY_DIR_ASTER - 100, baseY + 62 + 14 - KEY_DIR_SHARP + app.lvup_ani[0][idx] * 6 - 8, KEY_DIR_ALL, KEY_DIR_ALL, 0, 100, 100, 0, 0, 0, 0, 0, 0);
						__setColor(app, 16776960);
						drawString_sub(app, skillText, baseX + 442 + KEY_DIR_26 + KEY_DIR_27 - 100, baseY + 62 + 14 - KEY_DIR_SHARP + app.lvup_ani[0][idx] * 6, 0);
					}
					app.lvup_ani[0][idx]++;
					// The counter goes 7 to 8 once, which sets the finished flag and clears
					// lvup_ani[1]. Later calls go 8 to 9 and are clamped back to 8 without setting
					// them again.
					if (app.lvup_ani[0][idx] >= 8) {
						if (app.lvup_ani[0][idx] == 8) {
							app.lvup_ani[1][idx] = 0;
							app.btl_chr_flg[idx] |= SYS_KEY_BUTTON_MOVE_END;
						}
						app.lvup_ani[0][idx] = 8;
					}
					setClipPop();
				}
				idx++;
			}
		}
		// Item phase, skipped while a battle effect is active (battle_efe_idx or its effect number
		// not -1).
		if ((app.result_phase & 2) != 0 && app.get_item_cnt > 0) {
			itemRows = 0;
			itemOfsY = KEY_DIR_26;
			if (app.battle_efe_idx == -1 || shared_data.efe_buff_data_efe_no[app.battle_efe_idx] == -1) {
				// More than 7 items lift the list by 120 pixels, and 6 or 7 items lift it by 40.
				if (app.get_item_cnt > 7) {
					itemOfsY = -120;
				}
				else if (app.get_item_cnt > 5) {
					itemOfsY = -40;
				}
				if (app.btlaniTime != 0) {
					itemRows = get_item_draw_height(app) - 1;
					// The window opens over btlaniTime values 1 to 4. Its height is the full
					// height minus (4 - t) quarters of (KEY_DIR_ANA_ALL + rows * KEY_DIR_22), so
					// it is full at t = 4. At t = 0 nothing is drawn.
					work = (KEY_DIR_ANA_ALL + itemRows * KEY_DIR_22) / 4;
					window_draw(app, 80, 226 + itemOfsY, 800, 70 + itemRows * KEY_DIR_22 - work * (4 - app.btlaniTime), 8, 1, 100);
					set_font_type2(KEY_DIR_22);
					__setColor(app, 16776960);
					drawStringCenter("獲得アイテム", 480, 240 + itemOfsY);
				}
				// Item names appear only once the window is fully open.
				if (app.btlaniTime == 4) {
					itemRow = 0;
					itemName = string.Empty;
					set_font_type2(KEY_DIR_10);
					__setColor(app, 16777215);
					idx = 0;
					while (idx < app.get_item_cnt) {
						// Ids below 100 or from 354 up are plain items. Ids 100 to 353 take their
						// name from the owned weapon slot, or get a "cannot carry" suffix when no
						// slot was assigned (a negative index).
						if (app.getItem[idx] < 100 || app.getItem[idx] >= 354) {
							itemName = item_nam_tbl[app.getItem[idx]];
						}
						else if (app.getWepSetIdx[idx] >= 0) {
							itemName = get_have_wep_name_code(app, app.getWepSetIdx[idx], 0);
						}
						else {
							itemName = item_nam_tbl[app.getItem[idx]] + " は持ちきれない";
						}
						if (app.getItem[idx] < 100 || app.getItem[idx] >= 354) {
							// Rows are 32 pixels apart (itemRow << 5).
							drawStringCenter(itemName, 480, 290 + (itemRow << 5) + itemOfsY);
						}
						else {
							_code_drawString2(app, itemName, 480, 290 + (itemRow << 5) + itemOfsY, 0, 1, 0);
						}
						itemRow++;
						idx++;
					}
				}
				app.btlaniTime++;
				if (app.btlaniTime > 4) {
					app.btlaniTime = 4;
				}
			}
		}
		// Pairs with the setClipPush before the member loop.
		setClipPop();
		// Arena continue prompt: a translucent full-screen fill followed by selection window 58.
		if (app.tougijyou_next_flg == 1) {
			fillRectRGB(0, 0, 960, 640, 2130706432, 0, 1);
			sel_window_draw(app, 8, 205, menu_sel_str_tbl[58], menu_sel_ans_str_tbl[58], 2, app.selAsk, 14, 0);
		}
		shared_data.draw_counter = 0;
	}

	/// <summary>
	/// Draws every background layer whose frame-count sign matches mode: 0 draws non-negative
	/// counts and 1 draws negative ones. ofs_x gets camera shake, and mode 1 advances each layer's
	/// frame counter afterward.
	/// </summary>
	private void btl_map_draw(gameSystem.GameLib app, int ofs_x, int ab_col, int mode) {
		if (cam_shake_flg) {
			// Division binds before &, so the phase steps every 2 ticks over a cycle of 8. Ticks
			// 0-1 give +5, ticks 4-5 give -5, and the others give 0.
			int shakePhase = cam_shake_time / 2 & 3;
			if (shakePhase == 0) {
				ofs_x += 5;
			}
			else {
				if (shakePhase == 2) {
					ofs_x -= 5;
				}
			}
		}
		else {
			if (cam_shake_time2 != 0) {
				// The mild shake uses only bit 2 of the timer, alternating +1 and -1 every 2
				// ticks.
				int shakePhase = cam_shake_time2 & 2;
				if (shakePhase == 0) {
					ofs_x++;
				}
				else {
					if (shakePhase == 2) {
						ofs_x--;
					}
				}
			}
		}
		int baseOfs = 0;
		for (int layer = 0; layer < bt_map_kousei_dat[app.btbg_kousei_tbl_idx][0]; layer++) {
			int frameCnt = Math.Abs(bt_map_kousei_dat[app.btbg_kousei_tbl_idx][1 + layer * 10]);
			if ((mode == 0 && bt_map_kousei_dat[app.btbg_kousei_tbl_idx][1 + layer * 10] >= 0) || (mode == 1 && bt_map_kousei_dat[app.btbg_kousei_tbl_idx][1 + layer * 10] < 0)) {
				int posX;
				int posY;
				// At or past the last frame the layer holds its end position. A frame count of 0
				// always lands here, so the division below never sees 0.
				if (app.btbg_act_koma[layer] >= frameCnt - 1) {
					posX = bt_map_kousei_dat[app.btbg_kousei_tbl_idx][1 + layer * 10 + 4];
					posY = bt_map_kousei_dat[app.btbg_kousei_tbl_idx][1 + layer * 10 + 5];
				}
				else {
					// Linear interpolation. For example, start 0, end 100, 10 frames and counter 5
					// give a step of 10 and a position of 50.
					float stepX = (float)(bt_map_kousei_dat[app.btbg_kousei_tbl_idx][1 + layer * 10 + 4] - bt_map_kousei_dat[app.btbg_kousei_tbl_idx][1 + layer * 10 + 2]) / frameCnt;
					float stepY = (float)(bt_map_kousei_dat[app.btbg_kousei_tbl_idx][1 + layer * 10 + 5] - bt_map_kousei_dat[app.btbg_kousei_tbl_idx][1 + layer * 10 + 3]) / frameCnt;
					posX = bt_map_kousei_dat[app.btbg_kousei_tbl_idx][1 + layer * 10 + 2] + (int)(stepX * (float)((int)app.btbg_act_koma[layer]));
					posY = bt_map_kousei_dat[app.btbg_kousei_tbl_idx][1 + layer * 10 + 3] + (int)(stepY * (float)((int)app.btbg_act_koma[layer]));
				}
				int ptnNo = 0;
				// A frames-per-pattern value of 0 means a static pattern. Otherwise the pattern
				// cycles; for example, base 20, 3 frames each, cycle 4 and counter 7 give 20 + (7
				// / 3) % 4 = 22. The cycle length must be nonzero in that case.
				if (bt_map_kousei_dat[app.btbg_kousei_tbl_idx][1 + layer * 10 + 8] == 0) {
					ptnNo = bt_map_kousei_dat[app.btbg_kousei_tbl_idx][1 + layer * 10 + 1];
				}
				else {
					ptnNo = (int)(bt_map_kousei_dat[app.btbg_kousei_tbl_idx][1 + layer * 10 + 1] + app.btbg_act_koma[layer] / bt_map_kousei_dat[app.btbg_kousei_tbl_idx][1 + layer * 10 + 8] % bt_map_kousei_dat[app.btbg_kousei_tbl_idx][1 + layer * 10 + 7]);
				}
				// all_ptn holds four values per pattern. The third is used both as the draw width
				// and as the horizontal step when the layer is tiled rep times.
				for (int rep = 0; rep < bt_map_kousei_dat[app.btbg_kousei_tbl_idx][1 + layer * 10 + 6]; rep++) {
					SprReqSub(shared_data.all_img[app.all_idx[ptnNo]], posX + ofs_x + (int)shared_data.btl_scr_ofs_x - baseOfs + rep * app.all_ptn[ptnNo * 4 + 2], posY, app.all_ptn[ptnNo * 4], app.all_ptn[ptnNo * 4 + 1], app.all_ptn[ptnNo * 4 + 2], app.all_ptn[ptnNo * 4 + 3], 0, 0, 100, 100, 0, -1, 0, 100, ab_col);
				}
			}
			// Counters advance for every layer in the row, whichever sign it has, and wrap to 0 at
			// frameCnt.
			if (mode == 1) {
				app.btbg_act_koma[layer] += 1;
				if (app.btbg_act_koma[layer] >= frameCnt) {
					app.btbg_act_koma[layer] = 0;
				}
			}
		}
	}

	/// <summary>
	/// Handles the defend action for the first queued actor: it sets flag bit 1 and requests
	/// animation 3. Then, for each stat whose add value is not KEY_DIR_11, it applies any equipment
	/// effect.
	/// </summary>
	private void def_action_set(gameSystem.GameLib app) {
		int chrNo = (int)app.scr_hensu[269 + app.btl_act_que_tbl[0]];
		app.btl_chr_flg[app.btl_act_que_tbl[0]] |= 1;
		btl_animation_req(chrNo, 3, 0f, 0);
		// Each applied effect pushes the next message 6 further down. The agility effect, checked
		// last among the four, does not advance it.
		int msgOfs = 0;
		bool effectOn = false;
		if ((int)app.btl_chr_add_str[app.btl_act_que_tbl[0]] != KEY_DIR_11) {
			int kouka = soubi_kouka_chk(app, app.btl_act_que_tbl[0], KEY_DIR_17);
			if (kouka != 0) {
				para_chg_dat_set(app, app.btl_act_que_tbl[0], kouka, 0, 1, 5, 8, KEY_DIR_SC_UP, KEY_DIR_11, 1);
				effectOn = true;
				msgOfs += 6;
			}
		}
		if ((int)app.btl_chr_add_def[app.btl_act_que_tbl[0]] != KEY_DIR_11) {
			int kouka = soubi_kouka_chk(app, app.btl_act_que_tbl[0], KEY_DIR_18);
			if (kouka != 0) {
				para_chg_dat_set(app, app.btl_act_que_tbl[0], kouka, msgOfs, 2, 5, 8, KEY_DIR_SC_DN, KEY_DIR_11, 1);
				effectOn = true;
				msgOfs += 6;
			}
		}
		if ((int)app.btl_chr_add_mnd[app.btl_act_que_tbl[0]] != KEY_DIR_11) {
			int kouka = soubi_kouka_chk(app, app.btl_act_que_tbl[0], KEY_DIR_19);
			if (kouka != 0) {
				para_chg_dat_set(app, app.btl_act_que_tbl[0], kouka, msgOfs, 3, 5, 8, 14, KEY_DIR_11, 1);
				effectOn = true;
				msgOfs += 6;
			}
		}
		if ((int)app.btl_chr_add_agl[app.btl_act_que_tbl[0]] != KEY_DIR_11) {
			int kouka = soubi_kouka_chk(app, app.btl_act_que_tbl[0], KEY_DIR_20);
			if (kouka != 0) {
				para_chg_dat_set(app, app.btl_act_que_tbl[0], kouka, msgOfs, 0, 5, 8, 11, KEY_DIR_11, 1);
				effectOn = true;
			}
		}
		// The all-stats equipment check runs when any of the four add values differs from
		// KEY_DIR_11.
		if ((int)app.btl_chr_add_agl[app.btl_act_que_tbl[0]] != KEY_DIR_11 || (int)app.btl_chr_add_str[app.btl_act_que_tbl[0]] != KEY_DIR_11 || (int)app.btl_chr_add_def[app.btl_act_que_tbl[0]] != KEY_DIR_11 || (int)app.btl_chr_add_mnd[app.btl_act_que_tbl[0]] != KEY_DIR_11) {
			int kouka = soubi_kouka_chk(app, app.btl_act_que_tbl[0], KEY_DIR_21);
			if (kouka != 0) {
				para_all_up_set(app, app.btl_act_que_tbl[0], kouka, 0);
				effectOn = true;
			}
		}
		// One effect message is shown for all triggered effects, and only if at least one applied.
		if (effectOn) {
			item_kouka_msg_set(app, app.kouka_hatudou_soubi, 1);
		}
		app.not_flip_cnt = 2;
	}

	/// <summary>
	/// Returns 2 or 9. Ids below 108 give 2 and ids 108 to 172 give 9. Other ids are decided by
	/// skill_data_tbl: column 2 equal to 2 or 4 gives 9 unless column 9 is 118 or column
	/// KEY_DIR_SC_UP is -9. Otherwise the result is 9 only when column 2 is 9 or 11 with column 1
	/// equal to 0, or when column 9 is 119.
	/// </summary>
	private int btl_com_dat_get(gameSystem.GameLib app, int skl_dat) {
		int result = 2;
		if (skl_dat < 108) {
			result = 2;
		}
		else {
			if (skl_dat >= 108 && skl_dat < 173) {
				result = 9;
			}
			else {
				if (skill_data_tbl[skl_dat][2] != 2 && skill_data_tbl[skl_dat][2] != 4) {
					if ((skill_data_tbl[skl_dat][2] == 9 || skill_data_tbl[skl_dat][2] == 11) && skill_data_tbl[skl_dat][1] == 0) {
						result = 9;
					}
					else {
						if (skill_data_tbl[skl_dat][9] == 119) {
							result = 9;
						}
					}
				}
				else {
					result = 9;
					if (skill_data_tbl[skl_dat][9] == 118 || skill_data_tbl[skl_dat][KEY_DIR_SC_UP] == -9 || skill_data_tbl[skl_dat][2] == 1) {
						result = 2;
					}
				}
			}
		}
		return result;
	}
	/// <summary>
	/// Returns 1 unless the item has bit value 2048 in column 2. Then it returns 0 when
	/// scr_hensu[317] is 999, when scr_flg[142] is 1, or when column 3 is 0, 1 or 2, and 1 for any
	/// other column 3 value.
	/// </summary>
	private int exp_up_item_use_chk(gameSystem.GameLib app, int item_no) {
		int result = 1;
		if ((item_effect_no_tbl[item_no][2] & 2048) != 0) {
			if (app.scr_hensu[317] == 999 || app.scr_hensu[317] == 999 || app.scr_hensu[317] == 999 || app.scr_hensu[317] == 999 || app.scr_hensu[317] == 999 || app.scr_flg[142] == 1) {
				result = 0;
			}
			else {
				if (item_effect_no_tbl[item_no][3] == 0) {
					result = 0;
				}
				else {
					if (item_effect_no_tbl[item_no][3] == 1) {
						result = 0;
					}
					else {
						if (item_effect_no_tbl[item_no][3] == 2) {
							result = 0;
						}
					}
				}
			}
		}
		return result;
	}
	/// <summary>
	/// Returns 0 at the first table entry matching the skill's column 8 or 9, and 1 when neither
	/// column matches any entry.
	/// </summary>
	private int non_repeat_skill_chk(gameSystem.GameLib app, int skill_no) {
		int result = 1;
		short[] noRepeatTbl = new short[]
		{
			84,
			KEY_DIR_18,
			202,
			92,
			60,
			161,
			KEY_DIR_17,
			99,
			159,
			147,
			156,
			178,
			150,
			227,
			139,
			103,
			KEY_DIR_27
		};
		for (int cnt = noRepeatTbl.Length, i = 0; i < cnt; i++) {
			if (skill_data_tbl[skill_no][8] == noRepeatTbl[i] || skill_data_tbl[skill_no][9] == noRepeatTbl[i]) {
				result = 0;
				break;
			}
		}
		return result;
	}
}
