public partial class gameSystem {
	private int[][]	chr_stat_hosei						= {new int[]{0, 0, 0, 0, 0, 0}, new int[]{0, 0, 0, 0, 0, 0}, new int[]{0, 0, 0, 0, 0, 0}, new int[]{0, 0, 0, 0, 0, 0}, new int[]{0, 0, 0, 0, 0, 0}, new int[]{0, 0, 0, 0, 0, 0}, new int[]{0, 0, 0, 0, 0, 0}, new int[]{0, 0, 0, 0, 0, 0}};	// placeholder: no bonus
	private int[][]	chr_up_rank							= {new int[]{0, 0, 0, 0, 0, 0}, new int[]{0, 0, 0, 0, 0, 0}, new int[]{0, 0, 0, 0, 0, 0}, new int[]{0, 0, 0, 0, 0, 0}, new int[]{0, 0, 0, 0, 0, 0}, new int[]{0, 0, 0, 0, 0, 0}, new int[]{0, 0, 0, 0, 0, 0}, new int[]{0, 0, 0, 0, 0, 0}};	// placeholder: rank 0 for all
	private int[][]	equ_up_stat_tbl						= { new int[8], new int[8] };	// placeholder: weapons 100 (the map script's) and 101 (forged from it) add no percentages
	private int[]	lvup_par_tbl							= {100};	// placeholder: rank 0 = 100%
	private int[]	map_monster_lv_tbl					= {};
	private int[][]	stat_tbl								= System.Linq.Enumerable.ToArray(System.Linq.Enumerable.Select(System.Linq.Enumerable.Range(0, 99), lv => new int[] {90 + lv * 10, 9 + lv, 9 + lv, 9 + lv, 9 + lv, 9 + lv}));	// placeholder: levels 0-98, level 1 at 100 HP and 10 for the rest, 10 HP and 1 more a level
	/// <summary>
	/// Copies one map cell from the cell sheet into map_write_texture at (x, y) through the _id
	/// variant of the buffer writer. Any idx at or above SYS_KEY_BUTTON_ON draws nothing.
	/// </summary>
	private void id_drawImageNum(GameLib app, int idx, int x, int y) {
		if (idx >= SYS_KEY_BUTTON_ON) {
			return;
		}

		// The sheet is read row by row with map_cel_line_x cells per row, so the column is idx %
		// map_cel_line_x and the row is idx / map_cel_line_x, each scaled to pixels by
		// map_cel_size. For example, with 16 cells per row, size 32 and idx 35: column 3 gives x
		// 96 and row 2 gives y 64.
		int i = idx % app.map_cel_line_x * app.map_cel_size;
		int j = idx / app.map_cel_line_x * app.map_cel_size;

		drawAtPointMapBuff_Write_id(shared_data.map_write_texture, x, y, i, j, app.map_cel_size, app.map_cel_size, 1); 
	}
	/// <summary>
	/// Returns the level-based value of stat get_stat for character idx. It takes the stat_tbl row
	/// for lv, scales it by the percent found through the character's growth rank, then adds the
	/// character's flat correction.
	/// </summary>
	private int lv_base_data_get(GameLib app, int get_stat, int idx, int lv) {
		int stat;

		// 99Lv以下
		if (lv < 99) {
			// stat_tbl is indexed by lv directly, so only levels 0 to 98 reach this row lookup.
			stat = stat_tbl[lv][get_stat];
			// Integer percent scaling truncates: a table value of 250 at a rate of 90 gives 225.
			stat = stat * lvup_par_tbl[chr_up_rank[idx][get_stat]] / 100;
			stat += chr_stat_hosei[idx][get_stat];
		}
		else {
			// From level 99 on, row 98 stays fixed and a linear bonus per level is added: 50 for
			// stat 0, 7 for stat 1 and 2 for the rest. For lv 101 and stat 0 that is (101+1-99)*50
			// = 150.
			stat = stat_tbl[98][get_stat];
			stat = stat * lvup_par_tbl[chr_up_rank[idx][get_stat]] / 100;
			stat += chr_stat_hosei[idx][get_stat];

			if (get_stat == 0) {
				stat += (lv + 1 - 99) * 50;
			}
			else if (get_stat == 1) {
				stat += (lv + 1 - 99) * 7;
			}
			else {
				stat += (lv + 1 - 99) * 2;
			}
		}

		return stat;
	}

	// 次のレベルまでに必要な経験値計算 idx=0～2
	private void lvup_dat_set(GameLib app, int idx, int exp_flg) {
		// Rebuilds every stat of character idx from the level in scr_hensu[738 + idx]. Each base
		// value is written, then stat_add_set runs in mode 1 with num 0. That adds nothing, but it
		// reapplies the caps and reruns all_stat_add. The slot-394 refill and the 410 sum come
		// afterwards, so they read the freshly recomputed values.
		int up, uv, uaa;
		int para;

		// 最大HP
		para = lv_base_data_get(app, 0, idx, app.scr_hensu[738 + idx]);
		// Stat 0 is raised 10% before it is stored, so 500 becomes 550.
		para = para * 110 / 100;
		sint_set2(app, app.scr_hensu, 402 + idx, 1123 + idx, para);
		// It is called right after each base write so the cap trimming and the equipment
		// recalculation see the new base.
		stat_add_set(app, idx, 0, 0, 1);

		// 素早さ
		app.scr_hensu[418 + idx] = (short)lv_base_data_get(app, 1, idx, app.scr_hensu[738 + idx]);
		stat_add_set(app, idx, 1, 0, 1);

		// 力
		app.scr_hensu[474 + idx] = (short)lv_base_data_get(app, 2, idx, app.scr_hensu[738 + idx]);
		stat_add_set(app, idx, 2, 0, 1);

		// 賢さ
		app.scr_hensu[490 + idx] = (short)lv_base_data_get(app, 3, idx, app.scr_hensu[738 + idx]);
		stat_add_set(app, idx, 3, 0, 1);

		// 守り
		app.scr_hensu[498 + idx] = (short)lv_base_data_get(app, 4, idx, app.scr_hensu[738 + idx]);
		stat_add_set(app, idx, 4, 0, 1);

		// The sixth stat follows the same base-then-rebalance pattern.
		app.scr_hensu[506 + idx] = (short)lv_base_data_get(app, 5, idx, app.scr_hensu[738 + idx]);
		stat_add_set(app, idx, 5, 0, 1);

		// MP
		sint_set2(app, app.scr_hensu, 394 + idx, 1115 + idx, chr_para_get(app, idx, 8));

		// FORCE
		app.scr_hensu[410 + idx] = (short)(app.scr_hensu[418 + idx] + app.scr_hensu[554 + idx] + app.scr_hensu[730 + idx]);

		// 次レベルまでの経験値計算
		if (app.scr_hensu[738 + idx] < 98) {
			// The counter at 746 + idx*2 uses two slots per character. exp_flg 0 adds the
			// ply_next_lv entry for the current level, 2 overwrites the counter with it, and any
			// other value leaves it unchanged.
			if (exp_flg == 0) {
				sint_add(app, app.scr_hensu, 746 + idx * 2, ply_next_lv[app.scr_hensu[738 + idx]]);
			}
			else if (exp_flg == 2) {
				sint_set(app, app.scr_hensu, 746 + idx * 2, ply_next_lv[app.scr_hensu[738 + idx]]);
			}
		}
		else if(app.scr_hensu[738+idx] < 99) {
			int up1_idx = (app.scr_hensu[738+idx] - 99) / 100;
			if (up1_idx < 0) up1_idx = 0;
			else if (up1_idx >= ply_next_lv2.Length) up1_idx = ply_next_lv2.Length-1;
	
			if (exp_flg == 0) {
				sint_add(app, app.scr_hensu, 746 + idx * 2, ply_next_lv2[up1_idx]);
			}
			else if (exp_flg == 2) {
				sint_set(app, app.scr_hensu, 746 + idx * 2, ply_next_lv2[up1_idx]);
			}
		}
		else {
			// Every character at level 99 or higher gets the counter set to 0, whatever exp_flg
			// is.
			sint_set(app, app.scr_hensu, 746 + idx * 2, 0);
		}
	}

	/// <summary>
	/// Recomputes the equipment-derived bonuses of character chr. Percentages from equipped items
	/// (slot 0 weapon, slots 1 to 5 armour), from weapon parameters and from get_skill_per_up are
	/// summed into soubi_par. These are applied to base plus kou to fill the soubi column, and
	/// indices 6 and 7 overwrite the kou entries 968 and 976. hp_mode 0 also pulls current values
	/// down to the new totals.
	/// </summary>
	private void all_stat_add(GameLib app, int chr, int hp_mode) {
		int stat_num;
		int para, comp;
		int i, k;
		// Eight percentages: entries 0 to 5 follow stat_base_tbl order, and 6 and 7 feed
		// stat_kou_tbl[6] and [7].
		int[] soubi_par = new int[8];
		// Each table gives a per-stat start offset in scr_hensu, plus chr. Stat 0 also uses second
		// slots (1123, 1131, 1139) through sint_get2 and sint_set2.
		int[] stat_kou_tbl = {
			546, 554, 562, 570, 586, 578, 968, 976
		};
		int[] stat_soubi_tbl = {
			722, 730, 936, 944, 960, 952
		};
		int[] stat_base_tbl = {
			402, 418, 474, 490, 498, 506
		};
	
		stat_num = 6;
	
		for (i = 0; i < 8; i++) {
			soubi_par[i] = 0;
		}
	
		for (i = 0; i < stat_num; i++) {
			if (i == 0) {
				// 武器
				if (app.scr_hensu[soubi_idx_tbl[i] + chr] >= 100 && app.scr_hensu[soubi_idx_tbl[i] + chr] < 354) {
					// Weapon ids from 100 to 353 are accepted. The id minus 100 picks the
					// equ_up_stat_tbl row whose eight entries are added, so id 105 reads row 5.
					for (k = 0; k < 8; k++) {
						soubi_par[k] += equ_up_stat_tbl[app.scr_hensu[ soubi_idx_tbl[i] + chr]-100][k];
					}
					// scr_hensu[1694 + chr] is passed to get_wep_param as the weapon position. For
					// each of four slots k, parameter 10+k chooses a kind and parameter 2+k the
					// amount. Kinds 1 to 4 feed soubi_par 2 to 5, kind 5 feeds 0 and kind 6 feeds
					// 1; any other kind adds nothing.
					int tpos = app.scr_hensu[1694 + chr];
					for (k = 0; k < 4; k++) {
						switch (get_wep_param(app, tpos, 10+k)) {
						case 1:
							comp = get_wep_param(app, tpos,2+k);
							soubi_par[2] += comp;
							break;
						case 2:
							comp = get_wep_param(app, tpos,2+k);
							soubi_par[3] += comp;
							break;
						case 3:
							comp = get_wep_param(app, tpos,2+k);
							soubi_par[4] += comp;
							break;
						case 4:
							comp = get_wep_param(app, tpos,2+k);
							soubi_par[5] += comp;
							break;
						case 5:
							comp = get_wep_param(app, tpos,2+k);
							soubi_par[0] += comp;
							break;
						case 6:
							comp = get_wep_param(app, tpos,2+k);
							soubi_par[1] += comp;
							break;
						}
					}
			
				}
			}
			else if (i >= 1 && i < 6) {
				// 防具
				if (app.scr_hensu[soubi_idx_tbl[i] + chr] >= 100 && app.scr_hensu[soubi_idx_tbl[i] + chr] < 573) {
					// Armour slots accept ids from 100 to 572 and use the same row lookup (id
					// minus 100) as the weapon.
					for (k = 0; k < 8; k++) {
						soubi_par[k] += equ_up_stat_tbl[app.scr_hensu[ soubi_idx_tbl[i] + chr]-100][k];
					}
				}
			}
		}
	
		// Skill percentages are merged into soubi_par in place, so they stack with the equipment
		// ones before anything is applied.
		get_skill_per_up(app, chr, soubi_par);
		for (i = 0; i < 8; i++) {
			// A total below -100 is raised to -100. At that floor the bonus equals minus (base
			// plus kou), so the stat cannot go below zero this way.
			if (soubi_par[i] < -100) soubi_par[i] = -100;
			if (i < 6) {
				// 各ステータス
				if (i == 0) {
					para = sint_get2(app, app.scr_hensu, stat_base_tbl[i] + chr, 1123+chr) + sint_get2(app, app.scr_hensu, stat_kou_tbl[i] + chr, 1131+chr);
					// A positive product with any remainder rounds up: 333 at 10% is 33.3, which
					// becomes 34.
					comp = (para * soubi_par[i]) / 100;
					if((para * soubi_par[i]) % 100 != 0) comp += 1;
					sint_set2(app, app.scr_hensu, stat_soubi_tbl[i] + chr, 1139+chr, comp);
				}
				else {
					// Stats 1 to 5 are single short entries and use the same rounding.
					para = app.scr_hensu[stat_base_tbl[i] + chr] + app.scr_hensu[stat_kou_tbl[i] + chr];
					comp = (para * soubi_par[i]) / 100;
					if((para * soubi_par[i]) % 100 != 0) comp += 1;
					app.scr_hensu[stat_soubi_tbl[i] + chr] = (short)comp;
				}
				if (i == 0) {
					// If the value chr_para_get returns for 8 reaches 9999, the bonus is rewritten
					// as 9999 minus base and kou so the total lands on exactly 9999. For example,
					// base plus kou of 9500 turns the bonus into 499.
					comp = chr_para_get(app, chr, 8);
					if (comp >= 9999) {
						sint_set2(app, app.scr_hensu, stat_soubi_tbl[i] + chr, 1139+chr,
							9999-(sint_get2(app, app.scr_hensu, stat_base_tbl[i] + chr, 1123+chr)
							+ sint_get2(app, app.scr_hensu, stat_kou_tbl[i] + chr, 1131+chr)));
					}

					// With hp_mode 0, when chr_para_get reports 8 below 6, slot 394 is set to the
					// 8 value.
					if (hp_mode == 0 && chr_para_get(app, chr, 8) < chr_para_get(app, chr, 6)) {
						sint_set2(app, app.scr_hensu, 394 + chr, 1115+chr, chr_para_get(app, chr, 8));
					}
				}
				else if (i == 1) {
					// The speed total is capped at 999 by shrinking only the soubi bonus: base
					// 600, kou 300 and soubi 200 give soubi 99.
					comp = app.scr_hensu[stat_kou_tbl[i] + chr] + app.scr_hensu[stat_base_tbl[i] + chr] + app.scr_hensu[stat_soubi_tbl[i] + chr];
					if (comp > 999) {
						app.scr_hensu[stat_soubi_tbl[i] + chr] =
						(short)(999-(app.scr_hensu[stat_kou_tbl[i] + chr]+app.scr_hensu[stat_base_tbl[i] + chr]));

					}

					// With hp_mode 0, the value at 410 is pulled down to the new speed total if it
					// exceeds it.
					if (hp_mode == 0 && app.scr_hensu[stat_kou_tbl[i] + chr] + app.scr_hensu[stat_base_tbl[i] + chr]
						+ app.scr_hensu[stat_soubi_tbl[i] + chr] < app.scr_hensu[410 + chr]) {

						app.scr_hensu[410 + chr] = (short)(
							app.scr_hensu[stat_kou_tbl[i] + chr] + app.scr_hensu[stat_base_tbl[i] + chr]+ app.scr_hensu[stat_soubi_tbl[i] + chr]);
					}
				}
				else {
					// The remaining stats get only the 999 cap, with no current-value clamp.
					comp = app.scr_hensu[stat_kou_tbl[i] + chr] + app.scr_hensu[stat_base_tbl[i] + chr] + app.scr_hensu[stat_soubi_tbl[i] + chr];
					if (comp > 999) {
						app.scr_hensu[stat_soubi_tbl[i] + chr] =
						(short)(999-(app.scr_hensu[stat_kou_tbl[i] + chr]+app.scr_hensu[stat_base_tbl[i] + chr]));

					}
				}
			}
			else {
				// 防御力・攻撃力
				para = app.scr_hensu[stat_base_tbl[(i-6) + 2] + chr] + app.scr_hensu[stat_kou_tbl[(i-6) + 2] + chr] + app.scr_hensu[stat_soubi_tbl[(i-6) + 2] + chr];
				// For i 6 and 7, para starts as the full total of stat i-4. If slot i-6 holds an
				// id from 100 to 572, i 6 adds the weapon attack from get_equ_wep_atk and i 7 adds
				// the amr_def_tbl entry for the id minus 354.
				if (app.scr_hensu[soubi_idx_tbl[i-6] + chr] >= 100 && app.scr_hensu[soubi_idx_tbl[i-6] + chr] < 573) {
					if (i == 6) {
						para += get_equ_wep_atk(app, chr, 3);
					}
					else {
						para += amr_def_tbl[app.scr_hensu[soubi_idx_tbl[i-6] + chr]-354];
					}
				}

				// The percent is applied to all of para, and the result replaces the kou entry
				// outright instead of adding to it.
				comp = (para * soubi_par[i]) / 100;
				if((para * soubi_par[i]) % 100 != 0) comp += 1;
				app.scr_hensu[stat_kou_tbl[i] + chr] = (short)comp;
			}
		}
	}

	/// <summary>
	/// Changes the kou bonus of stat idx for chr and enforces the caps; any idx of 6 or more
	/// returns at once. Mode 0 overwrites kou with num. Mode 1 adds num, trims base, then reruns
	/// all_stat_add. Any other mode only refreshes base from the level, and only for idx above 1.
	/// Every mode then trims base so the full total fits 9999 for stat 0 or 999 for the rest.
	/// </summary>
	private void stat_add_set(GameLib app, int chr, int idx, int num, int mode) {
		int comp;
		int[] stat_soubi_tbl = {
			722, 730, 936, 944, 960, 952
		};
		int[] stat_kou_tbl = {
			546, 554, 562, 570, 586, 578
		};
		int[] stat_base_tbl = {
			402, 418, 474, 490, 498, 506
		};
	
		if (idx >= 6) return;
		if (mode == 0) {
			// セットのみ
			if (idx == 0) {
				// Stat 0 goes through sint_set2 with the second slot 1131+chr. The other stats are
				// shorts, so num is cast to short.
				sint_set2(app, app.scr_hensu, stat_kou_tbl[idx] + chr, 1131+chr, num);
			}
			else {
				app.scr_hensu[stat_kou_tbl[idx] + chr] = (short)num;
			}
		}
		else if (mode == 1) {
			// 加算&キャップ付き
			if (idx == 0) {
				// Here the cap shrinks base, not kou. With base 9800, kou 150 and num 100, kou
				// becomes 250, the sum is 10050, and base becomes 9749.
				sint_add2(app, app.scr_hensu, stat_kou_tbl[idx] + chr, 1131+chr, num);
				comp = sint_get2(app, app.scr_hensu, stat_base_tbl[idx] + chr, 1123+chr) + sint_get2(app, app.scr_hensu, stat_kou_tbl[idx] + chr, 1131+chr);
				if (comp > 9999) {
					sint_set2(app, app.scr_hensu, stat_base_tbl[idx] + chr, 1123+chr, 9999 - (sint_get2(app, app.scr_hensu, stat_kou_tbl[idx] + chr, 1131+chr)));
				}
			}
			else {
				app.scr_hensu[stat_kou_tbl[idx] + chr] += (short)num;
				comp = app.scr_hensu[stat_base_tbl[idx] + chr] + app.scr_hensu[stat_kou_tbl[idx] + chr];
				if (comp > 999) {
					app.scr_hensu[stat_base_tbl[idx] + chr] =
					(short)(999-(app.scr_hensu[stat_kou_tbl[idx] + chr]));
				}
			}
			// all_stat_add recomputes soubi from the new base plus kou, so the final cap below
			// sees the fresh equipment bonus.
			all_stat_add(app, chr, 0);
		}
		else {
			// ベース計算のみ
			if (idx > 1) {
				// 攻撃力防御力
				app.scr_hensu[stat_base_tbl[idx] + chr] = (short)lv_base_data_get(app, idx, chr, app.scr_hensu[738+chr]);
			}
		}
	
		// This final cap applies to every mode and again lowers base, leaving kou and soubi
		// untouched.
		if (idx == 0) {
			comp = sint_get2(app, app.scr_hensu, stat_base_tbl[idx] + chr, 1123+chr) + sint_get2(app, app.scr_hensu, stat_kou_tbl[idx] + chr, 1131+chr) + sint_get2(app, app.scr_hensu, stat_soubi_tbl[idx] + chr, 1139+chr);
			if (comp > 9999) {
				sint_set2(app, app.scr_hensu, stat_base_tbl[idx] + chr, 1123+chr, 9999 - (sint_get2(app, app.scr_hensu, stat_kou_tbl[idx] + chr, 1131+chr) + sint_get2(app, app.scr_hensu, stat_soubi_tbl[idx] + chr, 1139+chr)));
			}

			// Slot 394 is pulled down to the full stat-0 total when it is above it.
			if (sint_get2(app, app.scr_hensu, stat_base_tbl[idx] + chr, 1123+chr) + sint_get2(app, app.scr_hensu, stat_kou_tbl[idx] + chr, 1131+chr)
				+ sint_get2(app, app.scr_hensu, stat_soubi_tbl[idx] + chr, 1139+chr)
				< sint_get2(app, app.scr_hensu, 394 + chr, 1115+chr)) {

				sint_set2(app, app.scr_hensu, 394 + chr, 1115+chr,
				sint_get2(app, app.scr_hensu, stat_base_tbl[idx] + chr, 1123+chr)
				+ sint_get2(app, app.scr_hensu, stat_kou_tbl[idx] + chr, 1131+chr)
				+ sint_get2(app, app.scr_hensu, stat_soubi_tbl[idx] + chr, 1139+chr));
			}
		}
		else if (idx == 1) {
			comp = app.scr_hensu[stat_base_tbl[idx] + chr] + app.scr_hensu[stat_kou_tbl[idx] + chr] + app.scr_hensu[stat_soubi_tbl[idx] + chr];
			if (comp > 999) {
				app.scr_hensu[stat_base_tbl[idx] + chr] =
				(short)(999-(app.scr_hensu[stat_kou_tbl[idx] + chr]+app.scr_hensu[stat_soubi_tbl[idx] + chr]));

			}

			// The value at 410 is pulled down to the full speed total in the same way.
			if (app.scr_hensu[stat_base_tbl[idx] + chr] + app.scr_hensu[stat_kou_tbl[idx] + chr]
				+ app.scr_hensu[stat_soubi_tbl[idx] + chr] < app.scr_hensu[410 + chr]) {

				app.scr_hensu[410 + chr] = (short)(
					app.scr_hensu[stat_base_tbl[idx] + chr] + app.scr_hensu[stat_kou_tbl[idx] + chr]+ app.scr_hensu[stat_soubi_tbl[idx] + chr]);
			}
		}
		else {
			comp = app.scr_hensu[stat_base_tbl[idx] + chr] + app.scr_hensu[stat_kou_tbl[idx] + chr] + app.scr_hensu[stat_soubi_tbl[idx] + chr];
			if (comp > 999) {
				app.scr_hensu[stat_base_tbl[idx] + chr] =
				(short)(999-(app.scr_hensu[stat_kou_tbl[idx] + chr]+app.scr_hensu[stat_soubi_tbl[idx] + chr]));
			}
		}
	}

	/// <summary>
	/// Returns stat idx of chr. Mode 0 gives base plus kou plus soubi. Mode 2 gives the same sum
	/// read while all six equipment slots are temporarily replaced, then puts them back. Any other
	/// mode gives lv_base_data_get plus kou, ignoring the stored base and soubi.
	/// </summary>
	private int get_stat(GameLib app, int chr, int idx, int mode) {
		int[] stat_soubi_tbl = {
			722, 730, 936, 944, 960, 952
		};
		int[] stat_kou_tbl = {
			546, 554, 562, 570, 586, 578
		};
		int[] stat_base_tbl = {
			402, 418, 474, 490, 498, 506
		};
	
		if (mode == 0) {
			if (idx == 0) {
				return sint_get2(app, app.scr_hensu, stat_base_tbl[idx] + chr, 1123+chr)
				+ sint_get2(app, app.scr_hensu, stat_kou_tbl[idx] + chr, 1131+chr)
				+ sint_get2(app, app.scr_hensu, stat_soubi_tbl[idx] + chr, 1139+chr);
			}
			else {
				return app.scr_hensu[stat_base_tbl[idx] + chr] + app.scr_hensu[stat_kou_tbl[idx] + chr] + app.scr_hensu[stat_soubi_tbl[idx] + chr];
			}
		}
		else if (mode == 2) {
			// 武器補正値除外
			int[] soubi_para = new int[6];
			int i;
			int w_pos = 0;
			for (i = 0; i < 6; i++) {
				// Every slot id is saved before it is replaced, and the weapon position is saved
				// for slot 0 only.
				soubi_para[i] = app.scr_hensu[soubi_idx_tbl[i] + chr];
				if (i == 0) {
					w_pos = app.scr_hensu[1694 + chr];
				}
				// 9999 is passed as the item for each of the six slots. The sum below is read
				// after all six calls and before anything is restored.
				item_soubi_sub(app, i, 9999, chr, -1, 1, 1, false);
			}
	
			int ret;
			if (idx == 0) {
				ret = sint_get2(app, app.scr_hensu, stat_base_tbl[idx] + chr, 1123+chr) + sint_get2(app, app.scr_hensu, stat_kou_tbl[idx] + chr, 1131+chr) + sint_get2(app, app.scr_hensu, stat_soubi_tbl[idx] + chr, 1139+chr);
			}
			else {
				ret = (app.scr_hensu[stat_base_tbl[idx] + chr] + app.scr_hensu[stat_kou_tbl[idx] + chr] + app.scr_hensu[stat_soubi_tbl[idx] + chr]);
			}

			for (i = 0; i < 6; i++) {
				// Only saved ids that are zero or above are passed back to item_soubi_sub.
				if (soubi_para[i] >= 0) {
					if (i == 0 && w_pos > 0) {
						// When w_pos is positive, its low 8 bits are packed into bits 16 to 23
						// above the id's low 16 bits. For w_pos 3 and id 120 that gives
						// (3<<16)|120 = 196728.
						soubi_para[i] = ((w_pos & 255) << 16) | (soubi_para[i] & 65535);
					}
					item_soubi_sub(app, i, soubi_para[i], chr, -1, 1, 1, false);
				}
			}
			return ret;
		}
		else {
			if (idx == 0) {
				return lv_base_data_get(app, idx, chr, app.scr_hensu[738+chr]) + sint_get2(app, app.scr_hensu, stat_kou_tbl[idx] + chr, 1131+chr);
			}
			else {
				return lv_base_data_get(app, idx, chr, app.scr_hensu[738+chr]) + app.scr_hensu[stat_kou_tbl[idx] + chr];
			}
		}
	}

	/// <summary>
	/// Picks a chest-placement index for the player's cell. tbl_hensu holds one pair per group: the
	/// first value is the starting index and the second is stored in emy_takara_num. At sea
	/// (scr_flg[KEY_DIR_23] is 1) the group comes from sea_monster_group_get instead. A negative
	/// land group without sea returns -1.
	/// </summary>
	int haichi_kibako_idx(GameLib app) {
		int ret = -1;
		int num;
		sbyte[] tbl_hensu = {
			-1, 1, -1, 1,
			0, 1, 0, 1, 0, 1,
			1, 1, 1, 1, 1, 1,
			2, 1, 2, 1, 2, 1,
			3, 1, 4, 1,
			5, 1, 5, 1, 5, 1, 5, 1, 5, 1, 5, 1, 5, 1,
			-1, 1, -1, 1,
			0, 1, 0, 1, 0, 1, 0, 1,
			1, 1, 1, 1, 1, 1, 1, 1,
			2, 1, 2, 1,
			3, 1, 3, 1, 3, 1, 3, 1,
			4, 1, 4, 1, 4, 1, 4, 1, 4, 1,
			5, 1, 5, 1, 5, 1,
			2, 1, 3, 1,
			-1, 1, -1, 1, -1, 1, -1, 1
		};

		int emx,emy,rate;
		int gmap_roop;
		// Pixel position divided by map_cel_size gives the cell, so x 100 at size 32 is cell 3.
		emx = app.gchr_x[app.plyIdx] / app.map_cel_size;
		emy = app.gchr_y[app.plyIdx] / app.map_cel_size;
		rate = monster_group_get(app, emx, emy);

		if (rate >= 0 || app.scr_flg[KEY_DIR_23] == 1) {
			if (app.scr_flg[KEY_DIR_23] == 1) {
				rate = sea_monster_group_get(app, emx, emy);
			}
	
			sbyte tmp;
			tmp = tbl_hensu[rate*2];
			ret = tmp;
			gmap_roop = tmp;
			app.emy_takara_num = tbl_hensu[rate*2+1];

			// The start is stepped down at most start times. Each step stops on a draw below 75
			// and never goes past 0. Starting at 3, the result stays 3 unless the first draw is 75
			// or more. A start of -1 never enters the loop and returns -1.
			for (num = 0; num < gmap_roop; num++) {
				if(srnd(app) % 100 < 75 || ret == 0) break;
				ret--;
			}

		}

		return ret;
	}

	/// <summary>
	/// Makes the same pick as haichi_kibako_idx with an identical table, but it reads map_emy_data
	/// directly and stores the pair's second value in emy_iwa_num.
	/// </summary>
	int haichi_iwa_idx(GameLib app) {
		int ret = -1;
		int num;
		sbyte[] tbl_hensu = {
			-1, 1, -1, 1,
			0, 1, 0, 1, 0, 1,
			1, 1, 1, 1, 1, 1,
			2, 1, 2, 1, 2, 1,
			3, 1, 4, 1,
			5, 1, 5, 1, 5, 1, 5, 1, 5, 1, 5, 1, 5, 1,
			-1, 1, -1, 1,
			0, 1, 0, 1, 0, 1, 0, 1,
			1, 1, 1, 1, 1, 1, 1, 1,
			2, 1, 2, 1,
			3, 1, 3, 1, 3, 1, 3, 1,
			4, 1, 4, 1, 4, 1, 4, 1, 4, 1,
			5, 1, 5, 1, 5, 1,
			2, 1, 3, 1,
			-1, 1, -1, 1, -1, 1, -1, 1
		};

		int emx,emy,rate;
		int gmap_roop;
		emx = app.gchr_x[app.plyIdx] / app.map_cel_size;
		emy = app.gchr_y[app.plyIdx] / app.map_cel_size;
		// map_emy_data is indexed as [x][y].
		rate = app.map_emy_data[emx][emy];

		if (rate >= 0 || app.scr_flg[KEY_DIR_23] == 1) {
			if (app.scr_flg[KEY_DIR_23] == 1) {
				rate = sea_monster_group_get(app, emx, emy);
			}
	
			sbyte tmp;
			tmp = tbl_hensu[rate*2];
			ret = tmp;
			gmap_roop = tmp;
			app.emy_iwa_num = tbl_hensu[rate*2+1];

			for (num = 0; num < gmap_roop; num++) {
				if(srnd(app) % 100 < 75 || ret == 0) break;
				ret--;
			}

		}

		return ret;
	}

	/// <summary>
	/// Averages the party level and compares it with map_monster_lv_tbl[area], scaled by the
	/// slv_late percent chosen by scr_flg[140]. The result is 0 when the average reaches that
	/// threshold. For stored levels 9 and 11 the average is (10+12)/2 = 11; a table value of 20 at
	/// rate 50 gives a threshold of 10, so the result is 0.
	/// </summary>
	int monster_lv_chk(GameLib app, int area) {
		// 0:エンカウントする
		// 1:エンカウントしない
		int ret = 1;
		int n;
		int lv = 0;
		int cnt = 0;

		// At sea with scr_hensu[299] at 0 or below, the passed area is replaced by the sea group.
		if (app.scr_flg[KEY_DIR_23] == 1 && app.scr_hensu[299] <= 0) {
			area = sea_monster_group_get(app, app.gchr_x[app.plyIdx] / app.map_cel_size, app.gchr_y[app.plyIdx] / app.map_cel_size);
		}
		
		if(area >= 0){
			for (n = 0; n < 6; n++) {
				// Negative entries in 269 to 274 mark empty party slots. The others index a
				// character, whose stored level is one below the counted one.
				if (app.scr_hensu[269 + n] >= 0) {
					lv += app.scr_hensu[738 + app.scr_hensu[269 + n]]+1;
					cnt++;
				}
			}
			// cnt is the number of filled slots, and the average truncates.
			lv /= cnt;
			// An area past the end of the table always gives 1.
			if (area < map_monster_lv_tbl.Length && lv >= map_monster_lv_tbl[area] * slv_late[app.scr_flg[140]] / 100) {
				ret = 0;
			}
		}

		return ret;
	}

	/// <summary>
	/// Returns twice the gap between the average party level and the scaled area level. It is 0 for
	/// a negative or out-of-range area. With an average of 11 and a threshold of 10 it returns 2;
	/// with 8 it returns -4.
	/// </summary>
	int monster_lv_chk_sub(GameLib app, int area) {
		int ret = 0;
		int n;
		int lv = 0;
		int cnt = 0;

		if (app.scr_flg[KEY_DIR_23] == 1 && app.scr_hensu[299] <= 0) {
			area = sea_monster_group_get(app, app.gchr_x[app.plyIdx] / app.map_cel_size, app.gchr_y[app.plyIdx] / app.map_cel_size);
		}
		
		if(area >= 0){
			for (n = 0; n < 6; n++) {
				if (app.scr_hensu[269 + n] >= 0) {
					lv += app.scr_hensu[738 + app.scr_hensu[269 + n]]+1;
					cnt++;
				}
			}
			lv /= cnt;
			if (area < map_monster_lv_tbl.Length) {
				ret = lv - (map_monster_lv_tbl[area] * slv_late[app.scr_flg[140]] / 100);
			}
		}
		return ret * 2;
	}

	/// <summary>
	/// The result depends only on scr_hensu[299] and scr_hensu[23]. It is the table entry minus 1
	/// (44 for indices 0 to 3), or 45 once scr_hensu[23] reaches 85. scr_hensu[299] must be between
	/// 0 and 3 to index the table.
	/// </summary>
	int sea_monster_group_get(GameLib app, int emx, int emy) {
		int[] sm_rate_tbl = {
			45, 45, 45, 45
		};
	
		int rate = sm_rate_tbl[app.scr_hensu[299]] - 1;
	
		if (app.scr_hensu[23] >= 85) {
			rate = 45;
		}
	
		return rate;
	}

	int monster_group_get(GameLib app, int emx, int emy) {
		int rate = app.map_emy_data[emx][emy];
		return rate;
	}
	
	int abs(int num) {
		if (num < 0) num *= -1;
		return num;
	}

	float absf(float num) {
		if (num < 0) num *= -1;
		return num;
	}

	/// <summary>
	/// Fixed-point multiply: the 64-bit product is shifted right by KEY_DIR_2 bits and truncated to
	/// int.
	/// </summary>
	int fixmul(GameLib app, long x, long y) {
		return (int)((long)(x * y) >> KEY_DIR_2);
	}

	/// <summary>
	/// The dividend is shifted left by the same count first, so the quotient keeps the fixed-point
	/// scale. A y of 0 throws DivideByZeroException.
	/// </summary>
	int fixdiv(GameLib app, long x, long y) {
		return (int)((x << KEY_DIR_2) / y);
	}

	/// <summary>
	/// Bit 0 of flg selects the centred width variant. Every other bit is ignored.
	/// </summary>
	void j_drawString(GameLib app, string str, int x, int y, int flg) {
		if ((flg & 1) != 0) {
			_drawStringWidthCenter(str, x, y);
		}
		else {
			_drawStringWidth(str, x, y);
		}
	}

	/// <summary>
	/// Type bits are checked as an else-if chain, so 2 wins over 4 and 4 over 8. Bit 2 draws twice,
	/// one pixel apart. Bit 4 draws four huti_col copies offset by one pixel, then the text itself.
	/// Bit 8 draws a shadow_col copy at (+1, +1). All draws move y down by fonty.
	/// </summary>
	void drawString_sub(GameLib app, string str, int x, int y, int type) {
		int flg = 0;
		if ((type & 1) != 0) flg |= 1;

		if ((type & 2) != 0) {
			j_drawString(app, str, x, y + app.fonty, flg);
			j_drawString(app, str, x + 1, y + app.fonty, flg);
		}
		else if ((type & 4) != 0) {
			_setColor(app.huti_col);
			j_drawString(app, str, x - 1, y + app.fonty, flg);
			j_drawString(app, str, x, y + app.fonty - 1, flg);
			j_drawString(app, str, x + 1, y + app.fonty, flg);
			j_drawString(app, str, x, y + app.fonty + 1, flg);
			// The colour is restored to now_col after the outline so the main text and later calls
			// use it.
			__setColor(app, shared_data.now_col);
			j_drawString(app, str, x, y + app.fonty, flg);
		}
		else if ((type & 8) != 0) {
			_setColor(app.shadow_col);
			j_drawString(app, str, x + 1, y + 1 + app.fonty, flg);
			__setColor(app, shared_data.now_col);
			j_drawString(app, str, x, y + app.fonty, flg);
		}
		else {
			j_drawString(app, str, x, y + app.fonty, flg);
		}
	}

	/// <summary>
	/// Draws one character at a time at a fixed pitch of ofx. Bit 1 moves the start left by half of
	/// length times ofx, so 4 characters at pitch 10 from x 100 start at 80. The outline offset
	/// here is 2 pixels, and each glyph is drawn left-aligned.
	/// </summary>
	void drawString_sub(GameLib app, string str, int x, int y, int type, int ofx) {
		int i;
		int flg = 0;
		if ((type & 1) != 0) x -= str.Length * ofx / 2;
		for (i = 0; i < str.Length; i++) {

			if ((type & 2) != 0) {
				j_drawString(app, str.Substring(i,1), x, y + app.fonty, flg);
				j_drawString(app, str.Substring(i,1), x + 1, y + app.fonty, flg);
			}
			else if ((type & 4) != 0) {
				_setColor(app.huti_col);
				j_drawString(app, str.Substring(i,1), x - 2, y + app.fonty, flg);
				j_drawString(app, str.Substring(i,1), x, y + app.fonty - 2, flg);
				j_drawString(app, str.Substring(i,1), x + 2, y + app.fonty, flg);
				j_drawString(app, str.Substring(i,1), x, y + app.fonty + 2, flg);
				__setColor(app, shared_data.now_col);
				j_drawString(app, str.Substring(i,1), x, y + app.fonty, flg);
			}
			else if ((type & 8) != 0) {
				_setColor(app.shadow_col);
				j_drawString(app, str.Substring(i,1), x + 1, y + 1 + app.fonty, flg);
				__setColor(app, shared_data.now_col);
				j_drawString(app, str.Substring(i,1), x, y + app.fonty, flg);
			}
			else {
				j_drawString(app, str.Substring(i,1), x, y + app.fonty, flg);
			}
			x += ofx;
		}
	}

	/// <summary>
	/// Uses the same cell lookup as id_drawImageNum, but writes through drawAtPointMapBuff_Write.
	/// </summary>
	void drawImageNum(GameLib app, int idx, int x, int y) {
		if (idx >= SYS_KEY_BUTTON_ON) return;

		int ix = idx % app.map_cel_line_x * app.map_cel_size;
		int iy = idx / app.map_cel_line_x * app.map_cel_size;
		drawAtPointMapBuff_Write(shared_data.map_write_texture, x, y, ix, iy, app.map_cel_size, app.map_cel_size, 1);
	}
	/// <summary>
	/// Passes idx and the position straight to java__drawImageNum.
	/// </summary>
	void _drawImageNum(GameLib app, int idx, int x, int y) {
		java__drawImageNum(idx, x, y);
	}

	// 円
	void fillCircle(GameLib app, int x, int y, int rx, int ry) {
		// The ellipse is a rounded rectangle whose corner arcs span the whole box, centred on (x,
		// y). x 50 with rx 10 covers 40 to 60.
		fillRoundRect(x - rx, y - ry, rx * 2, ry * 2, rx * 2, ry * 2);
	}
	// 円枠
	void drawCircle(GameLib app, int x, int y, int rx, int ry) {
		drawRoundRect(x - rx, y - ry, rx * 2, ry * 2, rx * 2, ry * 2);
	}

	// 縦グラデーション
	void fillRectGradationY(GameLib app, int x1, int y1, int sx, int sy, int col, int col2, int dankai) {
		int y2, dy;
		// The colours are packed RGB: blue in the low 8 bits, green in bits 8 to 15, and red
		// shifted by KEY_DIR_2.
		int r1 = col>> KEY_DIR_2 & 255;
		int g1 = col>> 8 & 255;
		int b1 = col & 255;
		int r2 = col2>> KEY_DIR_2 & 255;
		int g2 = col2>> 8 & 255;
		int b2 = col2 & 255;
		int r, g, b;
		int a;

		y2 = y1 + sy;
		// The band height a is sy / dankai, and at least 1. Each band is filled with one colour
		// interpolated by n / dy, where n is the band's offset from the top and dy is sy - 1, at
		// least 1. With sy 100, dankai 10 and red going from 0 to 255, the band at n 10 gets
		// 255*10/99 = 25.
		a = sy / dankai;
		if (a < 1) a = 1;
		dy = (sy > 1) ? sy - 1 : 1;
		int n = 0;
		for (; y1 < y2; y1 += a) {

			r = r1 + (r2 - r1) * n / dy;
			g = g1 + (g2 - g1) * n / dy;
			b = b1 + (b2 - b1) * n / dy;
			__setColor(app, (r<< KEY_DIR_2) + (g << 8) + b);
			_fillRect(x1, y1, sx, System.Math.Min(a, y2 - y1));
			n += a;
		}
	}

	// 指定の半透明フラグたてて半透明矩形入力
	void fillRectHalf(GameLib app, int x, int y, int z, int wh, int ht, int color) {
		// alpha_mode 0 maps to flag 1, mode 1 to flag 2, and any other value to 3. The angled and
		// triangle variants below use the same mapping.
		if (shared_data.alpha_mode == 0) fillRectPoly(x, y, z, wh, ht, color, 1);
		else if (shared_data.alpha_mode == 1) fillRectPoly(x, y, z, wh, ht, color, 2);
		else fillRectPoly(x, y, z, wh, ht, color, 3);
	}
	void fillRectHalfAng(GameLib app, int x, int y, int z, int wh, int ht, int color, int ang) {
		if (shared_data.alpha_mode == 0) fillRectPolyAng(x, y, z, wh, ht, color, 1, ang);
		else if (shared_data.alpha_mode == 1) fillRectPolyAng(x, y, z, wh, ht, color, 2, ang);
		else fillRectPolyAng(x, y, z, wh, ht, color, 3, ang);
	}

	// 矩形ポリゴン描画
	void fillRectPoly(int x, int y, int z, int wh, int ht, int color, int flg) {
		// The colour is passed as a one-entry array together with its count.
		int[] col = { color };
		drawPoly_col(x, y, wh, ht, 0, col, col.Length, flg);
	}

	void fillTriangleHalf(GameLib app, int x1, int y1, int x2, int y2, int x3, int y3, int z, int color) {
		if (shared_data.alpha_mode == 0) fillTrianglePoly(x1, y1, x2, y2, x3, y3, z, color, 1);
		else if (shared_data.alpha_mode == 1) fillTrianglePoly(x1, y1, x2, y2, x3, y3, z, color, 2);
		else fillTrianglePoly(x1, y1, x2, y2, x3, y3, z, color, 3);
	}
	void fillTrianglePoly(int x1, int y1, int x2, int y2, int x3, int y3, int z, int color, int flg) {
		int[] col = { color };
		// The vertices are flattened into x, y pairs, six ints in all.
		int[] pos = { x1, y1, x2, y2, x3, y3 };
		drawTriangle_col(pos, pos.Length, 0, col, col.Length, flg);
	}

	void drawTex3D(GameLib app, int img_idx, int x, int y, int z, int alpha_flg, int size) {
		// all_idx maps an image index to the texture that holds it.
		drawTex3D_img(app, app.all_idx[img_idx], img_idx, x, y, z, alpha_flg, size);
	}

	void drawTex3D_img(GameLib app, int tex_idx, int img_idx, int x, int y, int z, int alpha_flg, int size) {
		drawTex3D_img_sub(app, tex_idx, img_idx, x, y, z, alpha_flg, size, 0, 0, 0, 0);
	}

	void drawTex3D_img_sub(GameLib app, int tex_idx, int img_idx, int x, int y, int z, int alpha_flg, int size, int cx, int cy, int cw, int ch) {
		// all_ptn stores four ints per image, and only their low 16 bits are used. They are passed
		// as the source rectangle.
		img_idx = img_idx * 4;
		int w = app.all_ptn[img_idx + 2] & 65535;
		int h = app.all_ptn[img_idx + 3] & 65535;
		// size is a percent: width 64 at size 150 gives 96.
		int w2 = w * size / 100;
		int h2 = h * size / 100;
		if (tex_idx >= 0 && app.texture_load_flg[tex_idx])
		{
			int x2 = x;
			int y2 = y;
			if (app.trans_mode == 1 || app.trans_mode == 3 || app.trans_mode == 5 || app.trans_mode == 7) {
				w = w2;
				w2 = h2;
				h2 = w;
			}

			if (x < 0) {
				w2 += x;
				x = 0;
			}
			if (y < 0) {
				h2 += y;
				y = 0;
			}
			// Only textures already marked as loaded are drawn. drawTex_base gets the position as
			// passed, the unscaled source rectangle and size.
			drawTex_base(app, tex_idx, x2, y2, z, alpha_flg, app.all_ptn[img_idx + 0] & 65535, app.all_ptn[img_idx + 1] & 65535, app.all_ptn[img_idx + 2] & 65535, app.all_ptn[img_idx + 3] & 65535, size);

			// The draw is flushed right after each image.
			i3d_flush(app);
		}
	}

	// 画像描画
	void drawTex(GameLib app, int tex_idx, int x, int y, int alpha_flg, int center_flg, int clip_flg) {
		// Draws the whole texture. center_flg shifts it by half its size, so 64x32 at (100, 100)
		// starts at (68, 84). The scale comes from draw_tex_scale. A clip_flg of 2 skips
		// i3d_flush.
		if (tex_idx >= 0 && app.texture_load_flg[tex_idx]) {
			int w = app._tex_size[tex_idx][0];
			int h = app._tex_size[tex_idx][1];

			if (center_flg != 0) {
				x -= w / 2;
				y -= h / 2;
			}
			drawTex_base(app, tex_idx, x, y, 0, alpha_flg, 0, 0, w, h, app.draw_tex_scale);
			if (clip_flg != 2) {
				i3d_flush(app);
			}
		}
	}

	// Draws the cut (cx, cy, cw, ch) of the texture in image slot tex_idx at size percent, with the
	// alpha flags of draw_ptn_sub (1 half, 2 additive, 4 dark, 5 draw_req_alpha) and the turn and
	// mirror of app.trans_mode. z has no use in 2D.
	void drawTex_base(GameLib app, int tex_idx, int x, int y, int z, int alpha_flg, int cx, int cy, int cw, int ch, int size) {
		int a = 0;
		int alpha = 100;
		if (app.trans_mode >= 4) shared_data.sprite_hanten_flg = 1;
		if (alpha_flg == 2) a = 512 << 3;
		else if (alpha_flg == 1) alpha = KEY_DIR_ANA_ALL;
		else if (alpha_flg == 4) a = 1024 << 3;
		else if (alpha_flg == 5) alpha = app.draw_req_alpha;
		SprReqSub(shared_data.all_img[tex_idx], x, y, cx, cy, cw, ch, 0, 0, size, size, (app.trans_mode & 3) * 90, -1, a, alpha, 100);
		shared_data.sprite_hanten_flg = 0;
	}

	// drawTex for the cut rect {x, y, w, h} of the texture instead of the whole of it.
	void drawTex_cut(GameLib app, int tex_idx, int x, int y, int alpha_flg, int center_flg, int clip_flg, int[] rect) {
		if (tex_idx >= 0 && app.texture_load_flg[tex_idx]) {
			if (center_flg != 0) {
				x -= rect[2] / 2;
				y -= rect[3] / 2;
			}
			drawTex_base(app, tex_idx, x, y, 0, alpha_flg, rect[0], rect[1], rect[2], rect[3], app.draw_tex_scale);
			if (clip_flg != 2) {
				i3d_flush(app);
			}
		}
	}

}
