using UnityEngine;
public partial class gameSystem
{
	private void select_shop_item(gameSystem.GameLib app, int mode)
	{
		int idx = 0;
		int work = 0;
		// Six rows per page; every page-start and cursor calculation below rounds to this value.
		int pageSize = 6;
		int touchSel = 0;
		int pageTouchArg1 = gameSystem.KEY_DIR_14;
		int pageTouchArg2 = gameSystem.KEY_DIR_22;
		// Item sales and exchanges (`shop_sell_type` not 0) give the page touch control a
		// different pair of arguments from the other screens.
		if ((app.shop_mode == 1 || app.shop_mode == 7) && app.shop_sell_type != 0)
		{
			pageTouchArg1 = gameSystem.KEY_DIR_7;
			pageTouchArg2 = gameSystem.KEY_DIR_12;
		}
		// Bit 4096 of `cptDrw` is set on every call and only cleared on the exit path, where
		// `-4097` masks the same bit back out.
		app.cptDrw |= 4096;
		// While a message dialog is open (for example the "cannot sell" one set below with
		// `dialogFlg` 2), all shop input is ignored.
		if (app.dialogFlg != 0)
		{
			return;
		}
		// Touch buttons are only handled when none of the `joyCnt` bits in mask 1225 are held, so
		// a held key is not mixed with a tap.
		if ((app.joyCnt & 1225L) == 0L)
		{
			if (app.shop_sel_flg == 0 && app.menu_pos_spd_x == 0)
			{
				if (app.shop_mode == 1 || app.shop_mode == 7)
				{
					// Touching one of the two group buttons in weapon mode sets `selGrp` and
					// raises `touchSel` to 10, which the list code below reads as "run the bar
					// action" rather than a row tap.
					if (app.shop_sell_type == 0 && (app.joyTrg & 50331648L) != 0L)
					{
						int grpIdx = get_sc_key_idx(app.joyTrg & 50331648L) - 10;
						if (app.selGrp != grpIdx)
						{
							app.selGrp = (short)grpIdx;
							touchSel = 10;
						}
						else
						{
							touchSel = 10;
						}
					}
				}
			}
			else if (app.shop_sel_flg < 11)
			{
				// In the quantity state, a tap on a different option only moves `selMnu` (with a
				// cursor sound in key mode); in touch mode, or on a second tap of the same option,
				// `touchSel` 1 confirms it as if SELECT were pressed.
				if ((app.joyTrg & 49152L) != 0L)
				{
					int selIdx = get_sc_key_idx(app.joyTrg & 49152L);
					if (app.selMnu != selIdx)
					{
						app.selMnu = (short)selIdx;
						this.sel_ctrl_init(app, 1, app.selMnu, 2);
						if (touch_mode == 0)
						{
							this.snd_req_sub(app, gameSystem.KEY_DIR_8, 1);
						}
						else
						{
							touchSel = 1;
						}
					}
					else
					{
						touchSel = 1;
					}
				}
			}
			else if (app.shop_sel_flg < gameSystem.KEY_DIR_7 && (app.joyTrg & 49152L) != 0L)
			{
				app.selAsk = (short)get_sc_key_idx(app.joyTrg & 49152L);
				touchSel = 1;
			}
		}
		// This trigger leaves the shop from any state, as long as the page is not mid-scroll.
		if ((app.joyTrg & gameSystem._KEY_DIR_20) != 0L && app.menu_pos_spd_x == 0)
		{
			this.snd_req_sub(app, gameSystem.KEY_DIR_9, 1);
			this.changePhaCustom(app);
			return;
		}
		// SOFT1 steps back one level: out of the shop from the list, from confirm back to
		// quantity, and from quantity or a result state back to the list.
		if ((app.joyTrg & gameSystem._KEY_DIR_SOFT1) != 0L && app.menu_pos_spd_x == 0)
		{
			this.snd_req_sub(app, gameSystem.KEY_DIR_9, 1);
			if (app.shop_sel_flg < gameSystem.KEY_DIR_7)
			{
				if (app.shop_sel_flg == 0)
				{
					if (app.shop_mode == 8)
					{
						app.selItm = 1;
						app.sftKeyChg = 3;
						if (app.kakin_shop_flg != 0)
						{
							app.selMnu = 11;
						}
					}
					else
					{
						// A value of 3 in `scr_hensu[276]` takes a separate exit that resets these
						// two script values instead of setting the return values used by the other
						// modes.
						if (app.scr_hensu[276] == 3)
						{
							app.scr_hensu[301] = 0;
							app.scr_hensu[276] = 1;
							app.not_flip_cnt = 1;
						}
						else
						{
							if (app.shop_mode == 4 || app.shop_mode == 5 || app.shop_mode == 6 || app.shop_mode == 7 || app.shop_mode == 3 || app.shop_mode == 2)
							{
								app.scr_hensu[3] = gameSystem.KEY_DIR_18;
								app.scr_hensu[0] = 1;
								app.not_flip_cnt = 3;
								app.scr_flg[gameSystem.KEY_DIR_12] = 0;
								if (app.shop_mode == 7)
								{
									app.scr_flg[gameSystem.KEY_DIR_12] = 1;
								}
							}
							else
							{
								app.scr_hensu[3] = gameSystem.KEY_DIR_11;
								app.scr_hensu[0] = 1;
								app.not_flip_cnt = 3;
								app.shop_sel_wait = 3;
								app.scr_flg[gameSystem.KEY_DIR_12] = 0;
								if (app.shop_mode == 1)
								{
									app.scr_flg[gameSystem.KEY_DIR_12] = 1;
								}
							}
						}
					}
					// The redraw flag is raised and the `cptDrw` bit from the top is cleared
					// before returning, so the shop stops being drawn on exit.
					app.map_rewrite_flg = 1;
					app.cptDrw &= -4097;
					return;
				}
				else
				{
					// Every mode except weapon sales has a quantity state, so confirm (11 and up)
					// drops back to it by subtracting 10; weapon sales go straight back to the
					// list.
					if (((app.shop_mode != 1 && app.shop_mode != 7) || app.shop_sell_type != 0) && app.shop_sel_flg >= 11 && app.shop_sel_flg < gameSystem.KEY_DIR_7)
					{
						app.shop_sel_flg -= 10;
					}
					else
					{
						app.shop_sel_flg = 0;
						if ((app.shop_mode == 1 || app.shop_mode == 7) && app.shop_sell_type == 0)
						{
							// Weapon-sale marks stay in `shop_buy_num_list` when backing out.
							// `selOdr` (bottom-bar focus) is cleared only when
							// `sys_save[KEY_DIR_17]` is 0.
							if (app.selOdr != 0 && app.sys_save[gameSystem.KEY_DIR_17] == 0)
							{
								app.selOdr = 0;
							}
						}
						else
						{
							// Other modes drop the pending count on the current row and the total,
							// so a new selection starts from zero.
							app.shop_buy_num_list[app.menu_csr] = 0;
							app.shop_all_price = 0;
						}
					}
				}
			}
			else
			{
				app.shop_sel_flg = 0;
			}
		}
		else
		{
			// `unitNum` is the bundle size sold per price in the premium shop (`kakin_item_para`
			// column 3); in every other mode it stays 1.
			int unitNum = 1;
			if (app.shop_mode == 8 && app.menu_pos_spd_x == 0)
			{
				unitNum = (int)gameSystem.kakin_item_para[app.menu_csr, 3];
			}
			if (app.shop_sel_flg != 0)
			{
				if (app.shop_sel_flg < gameSystem.KEY_DIR_7)
				{
					if (app.shop_sel_flg < 11)
					{
						// `dram_item_list_ctrl` returns the roll position as an index into
						// `have_item_list`, which here holds the selectable quantities. Key input
						// reaches the roll only while the second option (`selMnu` 1) is chosen.
						app.itemIdx = this.dram_item_list_ctrl(app, 2, (app.selMnu == 0) ? 0L : app.joyCnt);
						if (app.shop_mode == 8)
						{
							// Premium totals are counted per bundle. Example: price 100, `unitNum`
							// 5 and a roll value of 10 give 100 * (10 / 5) = 200.
							app.shop_buy_num_list[app.menu_csr] = app.have_item_list[app.itemIdx];
							app.shop_all_price = app.shop_price_list[app.menu_csr] * (app.have_item_list[app.itemIdx] / unitNum);
						}
						else
						{
							app.shop_buy_num_list[app.menu_csr] = app.have_item_list[app.itemIdx];
							app.shop_all_price = (int)(app.shop_price_list[app.menu_csr] * app.have_item_list[app.itemIdx]);
						}
						if ((app.joyTrg & gameSystem._KEY_DIR_SELECT) != 0L || touchSel != 0)
						{
							this.snd_req_sub(app, gameSystem.KEY_DIR_9, 1);
							// Option 0 cancels the quantity choice; option 1 moves to confirm by
							// adding 10, with the answer starting on 0.
							if (app.selMnu == 0)
							{
								app.shop_buy_num_list[app.menu_csr] = 0;
								app.shop_all_price = 0;
								app.shop_sel_flg = 0;
							}
							else
							{
								app.shop_sel_flg += 10;
								app.selAsk = 0;
							}
						}
						else
						{
							// Only bits 128 and 64 of `joyTrg` switch between the two options; a
							// sound plays only when the option actually changed.
							int prevSel = app.selMnu;
							if ((app.joyTrg & 128L) != 0L)
							{
								app.selMnu = 0;
								this.sel_ctrl_init(app, 1, app.selMnu, 2);
							}
							else if ((app.joyTrg & 64L) != 0L)
							{
								app.selMnu = 1;
								this.sel_ctrl_init(app, 1, app.selMnu, 2);
							}
							if (prevSel != app.selMnu)
							{
								this.snd_req_sub(app, gameSystem.KEY_DIR_8, 1);
							}
						}
					}
					else if ((app.joyTrg & gameSystem._KEY_DIR_SELECT) != 0L || touchSel != 0)
					{
						if (app.selAsk >= 0)
						{
							this.snd_req_sub(app, gameSystem.KEY_DIR_9, 1);
							// `selAsk` 1 is "yes" and runs the deal; any other non-negative answer
							// backs out in the same way as SOFT1.
							if (app.selAsk == 1)
							{
								int boughtItem = 0;
								int boughtNum = 0;
								// For buying modes the total is negated, so the balance add calls
								// below subtract the price while sell and exchange modes add it.
								if (app.shop_mode == 0 || app.shop_mode == 4 || app.shop_mode == 8)
								{
									app.shop_all_price *= -1;
								}
								// Every row with a positive count is settled, not only the cursor
								// row, so all weapon-sale marks are paid out in one pass.
								for (idx = 0; idx < app.mnuMax; idx++)
								{
									if (app.shop_buy_num_list[idx] > 0)
									{
										if (app.shop_mode == 0 || app.shop_mode == 4 || app.shop_mode == 6 || app.shop_mode == 8)
										{
											boughtItem = app.shop_item_list[idx];
											boughtNum = app.shop_buy_num_list[idx];
											// `item_chk` reads the count from the shared field
											// `item_chk_cnt`, so this field must be set before
											// each call. Mode 0 passes work 4, the other buying
											// modes pass 1, and item sales and exchanges pass 0.
											app.item_chk_cnt = app.shop_buy_num_list[idx];
											work = 1;
											if (app.shop_mode == 0)
											{
												work = 4;
											}
											this.item_chk(app, app.shop_item_list[idx], work);
										}
										else if (app.shop_mode == 1 || app.shop_mode == 5 || app.shop_mode == 7)
										{
											// Marked weapons are passed to
											// `del_have_wep_item_list` one at a time with flag 0;
											// the call with -1 and 1 comes after this loop, when
											// the list is rebuilt.
											if ((app.shop_mode == 1 || app.shop_mode == 7) && app.shop_sell_type == 0)
											{
												this.del_have_wep_item_list(app, app.have_item_list[idx], 0);
											}
											else
											{
												app.item_chk_cnt = app.shop_buy_num_list[idx];
												this.item_chk(app, app.shop_item_list[idx], 0);
											}
										}
										// Clearing the count as each row is handled means a row is
										// never settled twice.
										app.shop_buy_num_list[idx] = 0;
									}
								}
								// Modes 0 and 1 settle in gold through `hen_gold_add`; the other
								// modes use the counters handled in the branches below.
								if (app.shop_mode != 4 && app.shop_mode != 5 && app.shop_mode != 6 && app.shop_mode != 7 && app.shop_mode != 8)
								{
									this.hen_gold_add(app, app.shop_all_price);
								}
								else if (app.shop_mode == 4 || app.shop_mode == 6)
								{
									// Modes 4 and 6 change the two-part counter at `scr_hensu`
									// 255/1233. A purchase also adds the amount spent to
									// `scr_hensu` 1007, capped at 99999999.
									this.sint_add2(app, app.scr_hensu, 255, 1233, app.shop_all_price);
									if (app.shop_all_price < 0)
									{
										this.sint_add(app, app.scr_hensu, 1007, app.shop_all_price * -1);
										if (this.sint_get(app, app.scr_hensu, 1007) > 99999999)
										{
											this.sint_set(app, app.scr_hensu, 1007, 99999999);
										}
									}
								}
								else if (app.shop_mode == 8)
								{
									// A premium purchase takes the (negated) total from
									// `kakin_hensu` and reports the item, count and bundle size
									// from the last row settled.
									this.sint_add(app, app.kakin_hensu, 0, app.shop_all_price);
									this.analytics_item_req(boughtItem, boughtNum, unitNum);
								}
								else if (app.shop_mode == 7)
								{
									// An exchange credits the same counter used by mode 4, capped
									// at 99999999.
									this.sint_add2(app, app.scr_hensu, 255, 1233, app.shop_all_price);
									if (this.sint_cmp2(app, app.scr_hensu, 255, 1233, 99999999) >= 0)
									{
										this.sint_set2(app, app.scr_hensu, 255, 1233, 99999999);
									}
								}
								app.shop_all_price = 0;
								if (app.shop_mode == 0)
								{
									// Each mode ends in its own result state, at or above
									// `KEY_DIR_7`, which waits in the branch near the end of the
									// confirm handling for a key to return to the list.
									app.shop_sel_flg = gameSystem.KEY_DIR_7;
								}
								else if (app.shop_mode == 1)
								{
									if (app.shop_mode == 1 && app.shop_sell_type == 0)
									{
										this.del_have_wep_item_list(app, -1, 1);
									}
									// After a sale the list is rebuilt from the current inventory,
									// because sold rows must disappear and row indices change.
									this.have_item_list_reset(app);
									app.mnuMax = 0;
									if (app.shop_sell_type == 0)
									{
										// Weapon slots holding -1 in `scr_hensu[1700 + slot]` are
										// empty and skipped; the remaining slot numbers are
										// collected and then sorted by `wep_sort_list`.
										for (idx = 0; idx < this.get_now_wep_have_max(app); idx++)
										{
											if (app.scr_hensu[1700 + idx] != -1)
											{
												app.have_item_list[app.mnuMax] = (short)idx;
												app.mnuMax++;
											}
										}
										this.wep_sort_list(app, app.have_item_list, 0, app.mnuMax);
										for (idx = 0; idx < app.mnuMax; idx++)
										{
											// The low byte of a slot value plus 100 is the row's
											// index into the item tables; bits 8 to 15 are the
											// value passed to the weapon helpers.
											work = (short)(app.scr_hensu[1700 + app.have_item_list[idx]] & 255) + 100;
											app.shop_item_list[idx] = (short)work;
											if (gameSystem.item_price_tbl[work] >= 0)
											{
												app.shop_price_list[idx] = (short)(gameSystem.item_price_tbl[work] / 2);
												// The sell price is half the table price plus 5% per
												// slot count from `get_wep_slot_num`. Example: 1000
												// becomes 500, and 3 slots add 500 * 15 / 100 = 75,
												// giving 575.
												app.shop_price_list[idx] = (short)(app.shop_price_list[idx] + app.shop_price_list[idx] * (this.get_wep_slot_num(app, (short)(app.scr_hensu[1700 + app.have_item_list[idx]] >> 8 & 255)) * 5) / 100);
											}
											else
											{
												app.shop_price_list[idx] = -1;
											}
											app.shop_buy_num_list[idx] = 0;
										}
										app.selOdr = 0;
									}
									else
									{
										// First range: 573 owned-item flags at `scr_flg[720 +
										// idx]`. Entries with bit 0 set in `item_dat_tbl` (which
										// the buy check counts against weapon capacity) and
										// entries with a negative price are left out.
										for (idx = 0; idx < 573; idx++)
										{
											if (app.scr_flg[720 + idx] != 0 && (item_dat_tbl[idx][0] & 1) == 0)
											{
												if (gameSystem.item_price_tbl[idx] >= 0)
												{
													app.menu_one_page_data[app.mnuMax] = gameSystem.item_nam_tbl[idx];
													app.shop_item_list[app.mnuMax] = (short)idx;
													if (gameSystem.item_price_tbl[idx] >= 0)
													{
														app.shop_price_list[app.mnuMax] = (short)(gameSystem.item_price_tbl[idx] / 2);
													}
													else
													{
														app.shop_price_list[app.mnuMax] = -1;
													}
													app.shop_buy_num_list[app.mnuMax] = 0;
													app.mnuMax++;
												}
											}
										}
										// Second range: flags at `scr_flg[600 + idx]` map to item
										// ids from 573 upward and are listed at half price when
										// the price is not negative.
										for (idx = 0; idx < gameSystem.KEY_ALL_WORK_IDX; idx++)
										{
											if (app.scr_flg[600 + idx] != 0)
											{
												if (gameSystem.item_price_tbl[idx + 573] < 0)
												{
													continue;
												}
												app.shop_item_list[app.mnuMax] = (short)(idx + 573);
												app.menu_one_page_data[app.mnuMax] = gameSystem.item_nam_tbl[app.shop_item_list[app.mnuMax]];
												if (gameSystem.item_price_tbl[app.shop_item_list[app.mnuMax]] >= 0)
												{
													app.shop_price_list[app.mnuMax] = (short)(gameSystem.item_price_tbl[app.shop_item_list[app.mnuMax]] / 2);
												}
												else
												{
													app.shop_price_list[app.mnuMax] = -1;
												}
												app.shop_buy_num_list[app.mnuMax] = 0;
												app.mnuMax++;
											}
										}
									}
									// This keeps the page start valid for the shorter list.
									// Example: 13 rows with a start of 18 moves to 13 / 6 * 6 =
									// 12. With 12 rows and a start of 12, 12 equals the row count,
									// so the start drops to 6 and the cursor steps back one.
									if (app.mnuMax <= pageSize)
									{
										app.menu_idx_start = 0;
									}
									else
									{
										if (app.menu_idx_start + pageSize > app.mnuMax)
										{
											app.menu_idx_start = (short)(app.mnuMax / pageSize * pageSize);
											if (app.menu_idx_start == app.mnuMax)
											{
												app.menu_idx_start -= (short)pageSize;
												app.menu_csr -= 1;
											}
										}
									}
									// The cursor is pulled back onto the last row if the list
									// shrank under it.
									while (app.mnuMax > 0 && app.menu_csr >= app.mnuMax)
									{
										app.menu_csr -= 1;
									}
									app.shop_sel_flg = gameSystem.KEY_DIR_8;
								}
								else if (app.shop_mode == 4)
								{
									app.shop_sel_flg = gameSystem.KEY_DIR_10;
								}
								else if (app.shop_mode == 8)
								{
									app.shop_sel_flg = gameSystem.KEY_DIR_14;
								}
								else if (app.shop_mode == 7)
								{
									if (app.shop_mode == 7 && app.shop_sell_type == 0)
									{
										this.del_have_wep_item_list(app, -1, 1);
									}
									this.have_item_list_reset(app);
									app.mnuMax = 0;
									if (app.shop_sell_type == 0)
									{
										for (idx = 0; idx < this.get_now_wep_have_max(app); idx++)
										{
											if (app.scr_hensu[1700 + idx] != -1)
											{
												app.have_item_list[app.mnuMax] = (short)idx;
												app.mnuMax++;
											}
										}
										this.wep_sort_list(app, app.have_item_list, 0, app.mnuMax);
										for (idx = 0; idx < app.mnuMax; idx++)
										{
											// The exchange price is built from `get_wep_param`
											// values, not the table price. The table is only used
											// to decide whether the row can be exchanged at all (a
											// negative entry gives -1).
											work = (short)(app.scr_hensu[1700 + app.have_item_list[idx]] & 255) + 100;
											app.shop_item_list[idx] = (short)work;
											if (gameSystem.item_price_tbl[work] >= 0)
											{
												app.shop_price_list[idx] = 0;
												work = (short)(app.scr_hensu[1700 + app.have_item_list[idx]] >> 8 & 255);
												int wepParam = this.get_wep_param(app, work, 1);
												if (wepParam > 0)
												{
													app.shop_price_list[idx] = (short)(app.shop_price_list[idx] + wepParam);
													// For each of the four slots whose parameter `10 +
													// slot` passes the `KEY_DIR_12`/`KEY_DIR_18` test,
													// five times parameter `2 + slot` is added to the
													// price.
													for (int slot = 0; slot < 4; slot++)
													{
														wepParam = this.get_wep_param(app, work, 10 + slot);
														if (wepParam > gameSystem.KEY_DIR_12 && wepParam != gameSystem.KEY_DIR_18 && wepParam != 0)
														{
															app.shop_price_list[idx] = (short)(app.shop_price_list[idx] + this.get_wep_param(app, work, 2 + slot) * 5);
														}
													}
													// When item 586 is held, the price is multiplied by
													// that held count; this applies to both weapon and
													// item exchange prices.
													if (this.get_have_item_num(app, 586, 1) > 0)
													{
														app.shop_price_list[idx] = (short)(app.shop_price_list[idx] * this.get_have_item_num(app, 586, 1));
													}
												}
												else
												{
													app.shop_price_list[idx] = -1;
												}
											}
											else
											{
												app.shop_price_list[idx] = -1;
											}
											app.shop_buy_num_list[idx] = 0;
										}
										app.selOdr = 0;
									}
									else
									{
										for (idx = 0; idx < 573; idx++)
										{
											if (app.scr_flg[720 + idx] != 0 && (item_dat_tbl[idx][0] & 1) == 0)
											{
												// Item exchange uses `item_coin_price_tbl` as the
												// price itself, not halved as in a sale.
												if (gameSystem.item_coin_price_tbl[idx] >= 0)
												{
													app.menu_one_page_data[app.mnuMax] = gameSystem.item_nam_tbl[idx];
													app.shop_item_list[app.mnuMax] = (short)idx;
													if (gameSystem.item_coin_price_tbl[idx] >= 0)
													{
														app.shop_price_list[app.mnuMax] = (short)gameSystem.item_coin_price_tbl[idx];
														if (this.get_have_item_num(app, 586, 1) > 0)
														{
															app.shop_price_list[app.mnuMax] = (short)(app.shop_price_list[app.mnuMax] * this.get_have_item_num(app, 586, 1));
														}
													}
													else
													{
														app.shop_price_list[app.mnuMax] = -1;
													}
													app.shop_buy_num_list[app.mnuMax] = 0;
													app.mnuMax++;
												}
											}
										}
										for (idx = 0; idx < gameSystem.KEY_ALL_WORK_IDX; idx++)
										{
											if (app.scr_flg[600 + idx] != 0)
											{
												if (gameSystem.item_coin_price_tbl[idx + 573] < 0)
												{
													continue;
												}
												app.shop_item_list[app.mnuMax] = (short)(idx + 573);
												app.menu_one_page_data[app.mnuMax] = gameSystem.item_nam_tbl[app.shop_item_list[app.mnuMax]];
												if (gameSystem.item_coin_price_tbl[app.shop_item_list[app.mnuMax]] >= 0)
												{
													app.shop_price_list[app.mnuMax] = (short)gameSystem.item_coin_price_tbl[app.shop_item_list[app.mnuMax]];
												}
												else
												{
													app.shop_price_list[app.mnuMax] = -1;
												}
												app.shop_buy_num_list[app.mnuMax] = 0;
												app.mnuMax++;
											}
										}
									}
									if (app.mnuMax <= pageSize)
									{
										app.menu_idx_start = 0;
									}
									else
									{
										if (app.menu_idx_start + pageSize > app.mnuMax)
										{
											app.menu_idx_start = (short)(app.mnuMax / pageSize * pageSize);
											if (app.menu_idx_start == app.mnuMax)
											{
												app.menu_idx_start -= (short)pageSize;
												app.menu_csr -= 1;
											}
										}
									}
									while (app.mnuMax > 0 && app.menu_csr >= app.mnuMax)
									{
										app.menu_csr -= 1;
									}
									app.shop_sel_flg = gameSystem.KEY_DIR_13;
								}
							}
							else if (((app.shop_mode != 1 && app.shop_mode != 7) || app.shop_sell_type != 0))
							{
								app.shop_sel_flg -= 10;
							}
							else
							{
								app.shop_sel_flg = 0;
							}
						}
					}
					else if ((app.joyTrg & 192L) != 0L)
					{
						// Adding one and masking with 1 toggles the answer between 0 and 1.
						app.selAsk += 1;
						app.selAsk &= 1;
						this.snd_req_sub(app, gameSystem.KEY_DIR_8, 1);
					}
				}
				else if ((app.joyTrg & 17408L) != 0L)
				{
					app.sftKeyChg = 3;
					this.snd_req_sub(app, gameSystem.KEY_DIR_9, 1);
					app.shop_sel_flg = 0;
				}
				return;
			}
			// While a page scroll is in motion `sftKeyChg` is 0, otherwise 3.
			if (app.menu_pos_spd_x != 0)
			{
				app.sftKeyChg = 0;
			}
			else
			{
				app.sftKeyChg = 3;
			}
			// `lastPageStart` is the first row of the last page. Example: 13 rows give 12; 12 rows
			// give 12, which equals the row count, so it becomes 6.
			int lastPageStart = app.mnuMax / pageSize * pageSize;
			if (lastPageStart == app.mnuMax)
			{
				lastPageStart -= pageSize;
			}
			int touchRes = this.menu_flick_chk(app, app.menu_idx_start, lastPageStart);
			if (touchRes == 0)
			{
				// The page control receives the page count, rounded up ((13 + 5) / 6 = 3), and the
				// current page. It returns the tapped page plus one, or 0 or less when nothing was
				// tapped.
				touchRes = this.page_window_touch_ctrl(app, 480, 184, pageTouchArg1, pageTouchArg2, (app.mnuMax + 6 - 1) / pageSize, app.menu_idx_start / pageSize);
				if (touchRes > 0)
				{
					// Tapping a different page starts a scroll toward it; tapping the current page
					// just resets the touch control.
					if (touchRes - 1 != app.menu_idx_start / pageSize)
					{
						this.snd_req_sub(app, gameSystem.KEY_DIR_9, 1);
						this.menu_flick_set(app, touchRes - 1, app.menu_idx_start, pageSize, 0);
					}
					else
					{
						this.page_window_touch_init(app);
					}
				}
			}
			else if (touchRes == 2)
			{
				this.menu_flick_set(app, 0, app.menu_idx_start, pageSize, 1);
			}
			else if (touchRes == 3)
			{
				this.menu_flick_set(app, lastPageStart / pageSize, app.menu_idx_start, pageSize, 1);
			}
			if (touchRes == 0)
			{
				if ((app.joyCnt & 1225L) == 0L && (app.joyTrg & 4177920L) != 0L)
				{
					// A tapped slot on the page is converted to a list row by adding the page
					// start. A first tap moves the cursor; a tap on the row already under the
					// cursor selects it.
					idx = get_sc_key_idx(app.joyTrg & 4177920L) + app.menu_idx_start;
					if (app.menu_csr != idx)
					{
						this.snd_req_sub(app, gameSystem.KEY_DIR_8, 1);
						app.menu_csr = (short)idx;
					}
					else
					{
						touchSel = 1;
					}
				}
				if ((app.joyTrg & gameSystem._KEY_DIR_SELECT) != 0L || touchSel != 0)
				{
					if (app.mnuMax > 0)
					{
						// Tapping a row while the weapon bottom bar has focus gives focus back to
						// the list, so the tap acts on the row.
						if (touchSel == 1 && (app.shop_mode == 1 || app.shop_mode == 7) && app.shop_sell_type == 0 && app.selOdr != 0)
						{
							app.selOdr = 0;
						}
						if ((app.shop_mode == 1 || app.shop_mode == 7) && app.shop_sell_type == 0 && (app.selOdr != 0 || touchSel == 10))
						{
							// Group 0 marks every unmarked weapon row whose price is not negative
							// and whose parameter 14 is 0, adding each price to the total.
							if (app.selGrp == 0)
							{
								if (app.mnuMax > 0)
								{
									this.snd_req_sub(app, gameSystem.KEY_DIR_9, 1);
									for (idx = 0; idx < app.mnuMax; idx++)
									{
										if (app.shop_price_list[idx] >= 0)
										{
											// Row values from 150 upward take their weapon value
											// from `scr_hensu[1694 + (value - 150)]`, lower values
											// from bits 8 to 15 of the weapon slot.
											if (app.have_item_list[idx] >= 150)
											{
												work = (int)app.scr_hensu[1694 + (app.have_item_list[idx] - 150)];
											}
											else
											{
												work = (int)(app.scr_hensu[1700 + app.have_item_list[idx]] >> 8 & 255);
											}
											if (this.get_wep_param(app, work, 14) == 0 && app.shop_buy_num_list[idx] == 0)
											{
												app.shop_buy_num_list[idx] = 1;
												app.shop_all_price += app.shop_price_list[idx];
											}
										}
									}
								}
							}
							else if (app.selGrp == 1 && app.shop_all_price > 0)
							{
								app.shop_sel_flg = gameSystem.KEY_DIR_SC_UP;
								this.snd_req_sub(app, gameSystem.KEY_DIR_9, 1);
								app.selMnu = 1;
								this.sel_ctrl_init(app, 1, app.selMnu, 2);
							}
						}
						else if ((app.shop_mode == 0 && this.sint_cmp(app, app.scr_hensu, 308, app.shop_price_list[app.menu_csr]) >= 0 && ((((int)item_dat_tbl[app.shop_item_list[app.menu_csr]][0] & 1) == 0 && this.get_have_item_num(app, app.shop_item_list[app.menu_csr], 0) < 99) || (((int)item_dat_tbl[app.shop_item_list[app.menu_csr]][0] & 1) != 0 && this.get_have_wep_num(app) < this.get_now_wep_have_max(app)))) || ((app.shop_mode == 1 || app.shop_mode == 7) && (int)app.shop_price_list[app.menu_csr] >= 0))
						{
							if ((app.shop_mode == 1 || app.shop_mode == 7) && app.shop_sell_type == 0)
							{
								if (app.have_item_list[app.menu_csr] >= 150)
								{
									work = (int)app.scr_hensu[1694 + (app.have_item_list[app.menu_csr] - 150)];
								}
								else
								{
									work = (int)(app.scr_hensu[1700 + app.have_item_list[app.menu_csr]] >> 8 & 255);
								}
								// Weapons with a non-zero parameter 14 cannot be marked; a tap on
								// one does nothing and plays no sound.
								if (this.get_wep_param(app, work, 14) == 0)
								{
									this.snd_req_sub(app, gameSystem.KEY_DIR_9, 1);
									// Tapping a marked weapon unmarks it and takes its price back
									// out of the total.
									if (app.shop_buy_num_list[app.menu_csr] == 0)
									{
										app.shop_buy_num_list[app.menu_csr] = 1;
										app.shop_all_price += app.shop_price_list[app.menu_csr];
									}
									else
									{
										app.shop_buy_num_list[app.menu_csr] = 0;
										app.shop_all_price -= app.shop_price_list[app.menu_csr];
									}
								}
							}
							else
							{
								this.snd_req_sub(app, gameSystem.KEY_DIR_9, 1);
								// Other modes start at a quantity of one with the option cursor on
								// 1 and open the quantity roll for the chosen mode's state.
								app.shop_buy_num_list[app.menu_csr] = 1;
								app.shop_all_price = app.shop_price_list[app.menu_csr];
								app.selMnu = 1;
								this.sel_ctrl_init(app, 1, app.selMnu, 2);
								if (app.shop_mode == 0)
								{
									app.shop_sel_flg = 1;
									work = app.shop_all_price;
									idx = app.shop_buy_num_list[app.menu_csr];
									// The loop finds the largest affordable quantity. Example:
									// price 100, gold 350 and 97 already held: quantity 2 still
									// fits (200 of gold, 99 held), and 3 fails both tests, so the
									// maximum is 2.
									while (this.sint_cmp(app, app.scr_hensu, 308, work + app.shop_price_list[app.menu_csr]) >= 0 && ((((int)item_dat_tbl[app.shop_item_list[app.menu_csr]][0] & 1) == 0 && this.get_have_item_num(app, app.shop_item_list[app.menu_csr], 0) + idx < 99) || (((int)item_dat_tbl[app.shop_item_list[app.menu_csr]][0] & 1) != 0 && this.get_have_wep_num(app) + idx < this.get_now_wep_have_max(app))))
									{
										idx++;
										work += app.shop_price_list[app.menu_csr];
									}
									app.have_item_list_max = (short)idx;
								}
								else if (app.shop_mode == 1)
								{
									app.shop_sel_flg = 2;
									// Sales and exchanges can choose at most the number of that
									// item held.
									app.have_item_list_max = (short)this.get_have_item_num(app, app.shop_item_list[app.menu_csr], 1);
								}
								else if (app.shop_mode == 7)
								{
									app.shop_sel_flg = 7;
									app.have_item_list_max = (short)this.get_have_item_num(app, app.shop_item_list[app.menu_csr], 1);
								}
								// `have_item_list` is reused to hold the roll values 1 to max, and
								// the roll reads its entries through `itemIdx`.
								for (idx = 0; idx < app.have_item_list_max; idx++)
								{
									app.have_item_list[idx] = (short)(idx + 1);
								}
								app.itemIdxSta = 0;
								app.itemIdx = 0;
								this.dram_roll_init(2, 1, 300, 262, app.have_item_list, null, null, 300, 60, app.have_item_list_max, 5, -2, 2);
							}
						}
						else if (app.shop_mode == 1 && app.shop_price_list[app.menu_csr] < 0)
						{
							// A sale of a row priced below zero opens a dialog saying the item
							// cannot be sold; `dialogFlg` 2 blocks input until the dialog closes.
							this.snd_req_sub(app, gameSystem.KEY_DIR_9, 1);
							app.dialogFlg = 2;
							this.dialog(app, "このアイテムは売却できません！");
						}
						else if (app.shop_mode == 7 && app.shop_price_list[app.menu_csr] < 0)
						{
							this.snd_req_sub(app, gameSystem.KEY_DIR_9, 1);
							app.dialogFlg = 2;
							this.dialog(app, "このアイテムは交換できません！");
						}
						else if (app.shop_mode == 4 && this.sint_cmp2(app, app.scr_hensu, 255, 1233, app.shop_price_list[app.menu_csr]) >= 0 && this.get_have_item_num(app, app.shop_item_list[app.menu_csr], 0) < 99)
						{
							app.shop_sel_flg = 4;
							this.snd_req_sub(app, gameSystem.KEY_DIR_9, 1);
							app.selMnu = 1;
							this.sel_ctrl_init(app, 1, app.selMnu, 2);
							app.shop_buy_num_list[app.menu_csr] = 1;
							app.shop_all_price = app.shop_price_list[app.menu_csr];
							work = app.shop_all_price;
							idx = app.shop_buy_num_list[app.menu_csr];
							while (this.sint_cmp2(app, app.scr_hensu, 255, 1233, work + app.shop_price_list[app.menu_csr]) >= 0 && ((((int)item_dat_tbl[app.shop_item_list[app.menu_csr]][0] & 1) == 0 && this.get_have_item_num(app, app.shop_item_list[app.menu_csr], 0) + idx < 99) || (((int)item_dat_tbl[app.shop_item_list[app.menu_csr]][0] & 1) != 0 && this.get_have_wep_num(app) + idx < this.get_now_wep_have_max(app))))
							{
								idx++;
								work += app.shop_price_list[app.menu_csr];
							}
							app.have_item_list_max = (short)idx;
							for (idx = 0; idx < app.have_item_list_max; idx++)
							{
								app.have_item_list[idx] = (short)(idx + 1);
							}
							app.itemIdxSta = 0;
							app.itemIdx = 0;
							this.dram_roll_init(2, 1, 300, 262, app.have_item_list, null, null, 300, 60, app.have_item_list_max, 5, -2, 2);
						}
						else if (app.shop_mode == 8 && this.sint_get(app, app.kakin_hensu, 0) >= app.shop_price_list[app.menu_csr] && this.get_have_item_num(app, app.shop_item_list[app.menu_csr], 0) < (int)gameSystem.kakin_item_para[app.menu_csr, 4])
						{
							if (app.scr_hensu[90] != 0 || app.menu_csr < gameSystem.kakin_item_para.GetLength(0))
							{
								app.shop_sel_flg = 8;
								this.snd_req_sub(app, gameSystem.KEY_DIR_9, 1);
								app.selMnu = 1;
								this.sel_ctrl_init(app, 1, app.selMnu, 2);
								app.shop_buy_num_list[app.menu_csr] = (short)unitNum;
								app.shop_all_price = app.shop_price_list[app.menu_csr];
								work = app.shop_all_price;
								idx = app.shop_buy_num_list[app.menu_csr];
								// The quantity grows in bundles. Example: price 100, balance 250,
								// bundle 5 and none held gives 5, then 10; 300 is over the
								// balance, so the maximum is 10 / 5 = 2 roll entries, holding 5
								// and 10.
								while (this.sint_cmp(app, app.kakin_hensu, 0, work + app.shop_price_list[app.menu_csr]) >= 0 && this.get_have_item_num(app, app.shop_item_list[app.menu_csr], 0) + idx < (int)gameSystem.kakin_item_para[app.menu_csr, 4])
								{
									idx += unitNum;
									work += app.shop_price_list[app.menu_csr];
								}
								app.have_item_list_max = (short)(idx / unitNum);
								idx = 0;
								while (idx < app.have_item_list_max)
								{
									app.have_item_list[idx] = (short)((idx + 1) * unitNum);
									idx++;
								}
								app.itemIdxSta = 0;
								app.itemIdx = 0;
								this.dram_roll_init(2, 1, 300, 262, app.have_item_list, null, null, 300, 60, app.have_item_list_max, 5, -2, 2);
							}
						}
					}
				}
				else if ((app.shop_mode == 1 || app.shop_mode == 7) && app.shop_sell_type == 0 && app.selOdr != 0)
				{
					// With the bottom bar focused, held bits 128 and 64 move between its two
					// buttons, limited to 0 and 1.
					if ((app.joyCnt & 128L) != 0L)
					{
						if (app.selGrp > 0)
						{
							app.selGrp -= 1;
							this.snd_req_sub(app, gameSystem.KEY_DIR_8, 1);
						}
					}
					else if ((app.joyCnt & 64L) != 0L)
					{
						if (app.selGrp < 1)
						{
							app.selGrp += 1;
							this.snd_req_sub(app, gameSystem.KEY_DIR_8, 1);
						}
					}
					else if ((app.joyCnt & 1L) != 0L)
					{
						// Bit 1 leaves the bar for the last row of the page with the same column
						// parity, stepping up by 2 while that row is past the end of the list. Bit
						// 8 leaves it for the first row of the page.
						app.selOdr = 0;
						this.snd_req_sub(app, gameSystem.KEY_DIR_8, 1);
						app.menu_csr = (short)(app.menu_idx_start + pageSize - 2);
						while (app.menu_csr >= app.mnuMax)
						{
							app.menu_csr -= 2;
						}
					}
					else if ((app.joyCnt & 8L) != 0L)
					{
						app.selOdr = 0;
						this.snd_req_sub(app, gameSystem.KEY_DIR_8, 1);
						app.menu_csr = app.menu_idx_start;
					}
				}
				else
				{
					int prevCsr = app.menu_csr;
					// `item_csr_ctrl3` moves the cursor and page start in place; comparing with
					// `prevCsr` tells whether it hit an edge.
					this.item_csr_ctrl3(app, 3, app.mnuMax, 2, ref app.menu_csr, ref app.menu_idx_start);
					if ((app.shop_mode == 1 || app.shop_mode == 7) && app.shop_sell_type == 0)
					{
						// In weapon mode, pushing past an edge with held bits 9 moves focus to the
						// bottom bar on group 0 and keeps the cursor where it was.
						if (app.mnuMax > 0 && (app.joyCnt & 9L) != 0L && prevCsr == app.menu_csr)
						{
							if (prevCsr == app.menu_csr)
							{
								this.snd_req_sub(app, gameSystem.KEY_DIR_8, 1);
							}
							app.selOdr = 1;
							app.selGrp = 0;
							app.menu_csr = (short)prevCsr;
						}
					}
					else if (prevCsr == app.menu_csr && app.mnuMax > 0)
					{
						if ((app.joyCnt & 1L) != 0L)
						{
							this.snd_req_sub(app, gameSystem.KEY_DIR_8, 1);
							// Elsewhere, bit 1 at an edge wraps the cursor to the page bottom
							// (moved down by pageSize - 2, then stepped up by 2 while past the
							// list end), and bit 8 wraps it to the page top in the same column.
							app.menu_csr = (short)(app.menu_csr + pageSize - 2);
							while (app.menu_csr >= app.mnuMax)
							{
								app.menu_csr -= 2;
							}
						}
						else if ((app.joyCnt & 8L) != 0L)
						{
							this.snd_req_sub(app, gameSystem.KEY_DIR_8, 1);
							app.menu_csr = (short)(app.menu_idx_start + app.menu_csr % 2);
						}
					}
				}
			}
			int prevStart = app.menu_idx_start;
			// `menu_flick_ctrl` advances any running scroll and moves `menu_idx_start` in place; a
			// non-zero result means the start changed this frame.
			touchRes = this.menu_flick_ctrl(app, ref app.menu_idx_start, pageSize);
			if (touchRes != 0)
			{
				// A pending jump from a page tap sets both the start and the cursor, optionally to
				// a given cursor row, and the jump values are reset to -1 so it runs only once.
				if (app.menu_flick_jump_idx >= 0)
				{
					app.menu_csr = app.menu_idx_start = app.menu_flick_jump_idx;
					if (app.menu_flick_jump_csr >= 0)
					{
						app.menu_csr = app.menu_flick_jump_csr;
					}
					app.menu_flick_jump_idx = -1;
					app.menu_flick_jump_csr = -1;
				}
				else
				{
					// Without a jump, the cursor moves by the same amount as the page start so it
					// stays on the same slot of the page.
					app.menu_csr = (short)(app.menu_csr + app.menu_idx_start - prevStart);
				}
				// This clamp keeps the cursor on a real row when the last page is only partly
				// filled.
				if (app.menu_csr >= app.mnuMax)
				{
					app.menu_csr = (short)(app.mnuMax - 1);
				}
			}
		}
	}
}
