/*
 * Turns script and flag state into shop menus, advances the script message system, and gates
 * controller input around each script step. shop_menu_make chooses a mode from num and fills the
 * parallel lists menu_one_page_data, shop_item_list, shop_price_list and shop_buy_num_list, using
 * mnuMax as both the write index and the final count. next_msg_set clears the per-message state,
 * and when no message follows it also ends the dialogue. scr_go saves joyTrg and joyCnt, zeroes
 * them while its timers run, calls scr_go_sub, and then puts them back.
 */
using UnityEngine;
using UnityEngine.UI;

public partial class gameSystem{
	/// <summary>
	/// Indices 0-572 are ordinary items, and each key item k sits at 573 + k, as in the sale lists.
	/// A negative entry keeps that item out of coin sale lists.
	/// </summary>
	private static int[]	item_coin_price_tbl					= System.Linq.Enumerable.ToArray(System.Linq.Enumerable.Select(System.Linq.Enumerable.Range(0, 573 + KEY_ALL_WORK_IDX), i => i == 1 ? 1 : -1));	// placeholder: exchange (sale for the medals of scr_hensu 255/1233) prices unknown; items 0-692, only the healing item 1 taken
	private short[]	item_guild_shop_tbl					= {1, 1};	// placeholder: the exchange list ({medals, item} pairs) is unknown; the healing item 1 for 1
	private static int[]	item_price_tbl						= System.Linq.Enumerable.ToArray(System.Linq.Enumerable.Select(System.Linq.Enumerable.Range(0, 573 + KEY_ALL_WORK_IDX), i => i == 1 ? 10 : i == 100 ? 100 : -1));	// placeholder: gold prices unknown (items 0-692; -1 not for sale), but for the healing item 1 and the weapon 100
	/// <summary>
	/// Bit n of an entry means shop n sells that item. The table covers only the 573 ordinary
	/// items, so key items never appear in buy lists.
	/// </summary>
	private int[]	item_shop_tbl						= System.Linq.Enumerable.ToArray(System.Linq.Enumerable.Select(System.Linq.Enumerable.Range(0, 573), i => i == 1 || i == 100 ? 1 : 0));	// placeholder: which shops (bit n: shop n) sell items 0-572 is unknown; shop 0 sells the healing item 1 and the weapon 100
	/// <summary>
	/// Input block counter shared with scr_go. It gains 2 when a message has been fully put out,
	/// and then counts down, with input zeroed, only while msg_null_flg is 0.
	/// </summary>
	private int	msg_skip_wait;

	/// <summary>
	/// num picks the mode: 1 buys, 2 sells for gold, 7 exchanges, 8 sells for coin price and 9 is
	/// the paid list, setting shop_mode 0, 1, 4, 7 and 8 in that order. Any other num leaves every
	/// list empty (mnuMax 0) but still runs the common cursor reset at the end.
	/// </summary>
	void shop_menu_make(GameLib app, int num, int shop_no) {
		short a, b, c, e;
		int d;

		setupPhaCustom(app, num, shop_no);
		app.mnuMax= 0;
		// Marks which shop mode is open. Mode 9 sets it back to 0 further down.
		app.scr_hensu[301]= (short)num;
		if (num == 1) {
			for (a= 0; a < 573; a++) {
				if ((item_shop_tbl[a] & (0x1 << shop_no)) != 0) {
					// scr_hensu[303] picks the item class. With 0, any of the flag bits 0x10, 0x20
					// or 0x80 lets an item in, so flags 0x20 pass. With 1, it needs bit 0x01, 0x02
					// or 0x04. Any other value lists nothing.
					if ((app.scr_hensu[303] == 0 && (item_dat_tbl[a][0] & (0x10 + 0x20 + 0x80)) != 0) || (app.scr_hensu[303] == 1 && (item_dat_tbl[a][0] & (0x01 + 0x02 + 0x04)) != 0)) {
						app.menu_one_page_data[app.mnuMax]= item_nam_tbl[a];
						app.shop_item_list[app.mnuMax]= a;
						app.shop_price_list[app.mnuMax]= item_price_tbl[a];
						app.shop_buy_num_list[app.mnuMax]= 0;
						app.mnuMax++;
					}
				}
			}
			app.shop_mode= 0;
			app.shop_all_price= 0;
			app.selSubMnu= 0;
			app.menu_title= "購入";
		}
		else if (num == 2) {
			app.selGrp= 0;
			app.selOdr= 0;
			// scr_hensu[287] is 1-based. A value of 1 sells weapons, and any other value sells
			// items and key items.
			app.shop_sell_type= (sbyte)(app.scr_hensu[287] - 1);
			if (app.shop_sell_type == 0) {
				// have_item_list gets the numbers of the occupied weapon slots (the entry is not
				// -1). These are sorted before the prices are worked out, so the list order
				// follows wep_sort_list.
				for (a= 0; a < get_now_wep_have_max(app); a++) {
					if (app.scr_hensu[1700 + a] != -1) {
						app.have_item_list[app.mnuMax++]= a;
					}
				}
				wep_sort_list(app, app.have_item_list, 0, app.mnuMax);
				for (a= 0; a < app.mnuMax; a++) {
					// The low byte of a slot word gives the weapon number, which is offset by 100
					// into the item tables. The high byte is what is passed on for the slot count.
					b= (short)(((app.scr_hensu[1700 + app.have_item_list[a]]) & 0xff) + 100);
					app.shop_item_list[a]= b;
					if (item_price_tbl[b] >= 0) {
						app.shop_price_list[a]= item_price_tbl[b] / 2;
						// Gold resale is half the price, plus 5% of that half for each slot, with
						// integer division. For example, weapon 100 at 100 gives 50, and with 2
						// slots 50*10/100 = 5 is added, for 55.
						app.shop_price_list[a]+= (int)((app.shop_price_list[a] * (get_wep_slot_num(app, (short)(((app.scr_hensu[1700 + app.have_item_list[a]]) >> 8) & 0xff)) * 5)) / 100);
					}
					else {
						app.shop_price_list[a]= -1;
					}
					app.shop_buy_num_list[a]= 0;
				}
			}
			else {
				// An item is listed only if its flag at 720 + index is set, bit 0x01 is clear and
				// it has a price. The price is then halved, so item 1 at 10 sells for 5.
				for (a= 0; a < 573; a++) {
					if ((app.scr_flg[720 + a] != 0) && ((item_dat_tbl[a][0] & 0x01) == 0x00)) {
						if (item_price_tbl[a] < 0) {
							continue;
						}
						app.menu_one_page_data[app.mnuMax]= item_nam_tbl[a];
						app.shop_item_list[app.mnuMax]= a;
						if (item_price_tbl[a] >= 0) {
							app.shop_price_list[app.mnuMax]= item_price_tbl[a] / 2;
						}
						else {
							app.shop_price_list[app.mnuMax]= -1;
						}
						app.shop_buy_num_list[app.mnuMax]= 0;
						app.mnuMax++;
					}
				}
				// Key items use flags at 600 + k and table index k + 573.
				for (a= 0; a < KEY_ALL_WORK_IDX; a++) {
					if (app.scr_flg[600 + a] != 0) {
						if (item_price_tbl[a + 573] < 0) {
							continue;
						}
						app.shop_item_list[app.mnuMax]= (short)(a + 573);
						app.menu_one_page_data[app.mnuMax]= item_nam_tbl[app.shop_item_list[app.mnuMax]];
						if (item_price_tbl[app.shop_item_list[app.mnuMax]] >= 0) {
							app.shop_price_list[app.mnuMax]= item_price_tbl[app.shop_item_list[app.mnuMax]] / 2;
						}
						else {
							app.shop_price_list[app.mnuMax]= -1;
						}
						app.shop_buy_num_list[app.mnuMax]= 0;
						app.mnuMax++;
					}
				}
			}
			app.shop_mode= 1;
			app.shop_all_price= 0;
			app.sftKeyChg2= KEY_DIR_16;
			app.menu_title= "売却";
		}
		else if (num == 7) {
			// Entries are read as {price, item} pairs, so an odd trailing element is ignored. For
			// example, {1, 1} gives one line: item 1 for 1.
			b = (short)(item_guild_shop_tbl.Length / 2);
			for (a= 0; a < b; a++) {
				app.menu_one_page_data[app.mnuMax]= item_nam_tbl[item_guild_shop_tbl[a * 2 + 1]];
				app.shop_item_list[app.mnuMax]= item_guild_shop_tbl[a * 2 + 1];
				app.shop_price_list[app.mnuMax]= item_guild_shop_tbl[a * 2 + 0];
				app.shop_buy_num_list[app.mnuMax]= 0;
				app.mnuMax++;
			}
			app.shop_mode= 4;
			app.shop_all_price= 0;
			app.menu_title= "交換";
		}
		else if (num == 8) {
			app.selGrp= 0;
			app.selOdr= 0;
			app.shop_sell_type= (sbyte)(app.scr_hensu[287] - 1);
			if (app.shop_sell_type == 0) {
				for (a= 0; a < get_now_wep_have_max(app); a++) {
					if (app.scr_hensu[1700 + a] != -1) {
						app.have_item_list[app.mnuMax++]= a;
					}
				}
				wep_sort_list(app, app.have_item_list, 0, (short)(app.mnuMax));
				for (a= 0; a < app.mnuMax; a++) {
					b= (short)((app.scr_hensu[1700 + app.have_item_list[a]]) & 0xff);
					app.shop_item_list[a]= (short)(b + 100);
					if (item_price_tbl[app.shop_item_list[a]] >= 0) {
						app.shop_price_list[a]= 0;
						// The high byte of the slot word is passed to get_wep_param. Parameter 1
						// is the base price, and a base of 0 or less makes the weapon unsellable
						// (-1).
						c= (short)(((app.scr_hensu[1700 + app.have_item_list[a]]) >> 8) & 0xff);
						d= get_wep_param(app, c, 1);
						if (d > 0) {
							app.shop_price_list[a]+= d;
							for (e= 0; e < 4; e++) {
								d= get_wep_param(app, c, 10 + e);
								// For each of the four e, parameter 10+e is tested. It must be
								// above KEY_DIR_12, not KEY_DIR_18 and not 0 to add five times
								// parameter 2+e.
								if (d > KEY_DIR_12 && d != KEY_DIR_18 && d != 0x0) {
									app.shop_price_list[a]+= get_wep_param(app, c, 2 + e) * 5;
								}
							}
							// The held count of item 749 - 163 multiplies the price when it is
							// positive. For example, a base of 40 with one qualifying bonus of 3
							// gives 55, and holding 2 of that item makes it 110.
							if (get_have_item_num(app, 749- 163, 1) > 0) {
								app.shop_price_list[a] *= get_have_item_num(app, 749- 163, 1);
							}
						}
						else {
							app.shop_price_list[a]= -1;
						}
					}
					else {
						app.shop_price_list[a]= -1;
					}
					app.shop_buy_num_list[a]= 0;
				}
			}
			else {
				for (a= 0; a < 573; a++) {
					if ((app.scr_flg[720 + a] != 0) && ((item_dat_tbl[a][0] & 0x01) == 0x00)) {
						if (item_coin_price_tbl[a] < 0) {
							continue;
						}
						app.menu_one_page_data[app.mnuMax]= item_nam_tbl[a];
						app.shop_item_list[app.mnuMax]= a;
						if (item_coin_price_tbl[a] >= 0) {
							app.shop_price_list[app.mnuMax]= item_coin_price_tbl[a];
							// The same held-count multiplier is applied to the coin price of
							// ordinary items. Item 1 at 1 with 3 held sells for 3.
							if (get_have_item_num(app, 749- 163, 1) > 0) {
								app.shop_price_list[app.mnuMax] *= get_have_item_num(app, 749- 163, 1);
							}
						}
						else {
							app.shop_price_list[app.mnuMax]= -1;
						}
						app.shop_buy_num_list[app.mnuMax]= 0;
						app.mnuMax++;
					}
				}
				for (a= 0; a < KEY_ALL_WORK_IDX; a++) {
					if (app.scr_flg[600 + a] != 0) {
						if (item_coin_price_tbl[a + 573] < 0) {
							continue;
						}
						app.shop_item_list[app.mnuMax]= (short)(a + 573);
						app.menu_one_page_data[app.mnuMax]= item_nam_tbl[app.shop_item_list[app.mnuMax]];
						if (item_coin_price_tbl[app.shop_item_list[app.mnuMax]] >= 0) {
							app.shop_price_list[app.mnuMax]= (int)item_coin_price_tbl[app.shop_item_list[app.mnuMax]];
							if (get_have_item_num(app, 749- 163, 1) > 0) {
								app.shop_price_list[app.mnuMax] *= get_have_item_num(app, 749- 163, 1);
							}
						}
						else {
							app.shop_price_list[app.mnuMax]= -1;
						}
						app.shop_buy_num_list[app.mnuMax]= 0;
						app.mnuMax++;
					}
				}
			}
			app.shop_mode= 7;
			app.shop_all_price= 0;
			app.sftKeyChg2= KEY_DIR_16;
			app.menu_title= "売却";
		}
		else if (num == 9) {
			// Each kakin_item_para row gives column 2 as the item and column 0 as the price.
			b= (short)kakin_item_para.GetLength(0);
			for (a= 0; a < b; a++) {
				app.menu_one_page_data[app.mnuMax]= item_nam_tbl[kakin_item_para[a, 2]];
				app.shop_item_list[app.mnuMax]= kakin_item_para[a, 2];
				app.shop_price_list[app.mnuMax]= kakin_item_para[a, 0];
				app.shop_buy_num_list[app.mnuMax]= 0;
				app.mnuMax++;
			}
			app.shop_mode= 8;
			app.shop_all_price= 0;
			app.selSubMnu= 0;
			app.scr_hensu[301]= 0;
			analytics_item_init();
			app.menu_title= "購入";
		}
		// This applies to every mode: selection, cursor and page start are reset, and the flick
		// and touch handlers are set up again for the new list.
		app.shop_sel_flg= 0;
		app.shop_sel_wait= 0;
		app.menu_csr= 0;
		app.menu_idx_start= 0;
		app.player_max= (sbyte)player_num_get(app);
		menu_flick_init(app);
		page_window_touch_init(app);
	}


	// 次のメッセージ設定
	void next_msg_set(GameLib app ,int snd_flg) {
		//voice
		app.scr_voice_req_flg_bk= app.scr_voice_req_flg;
		// The previous voice request is kept only in scr_voice_req_flg_bk, and the sound, BGM,
		// vibration and reward flags are cleared for the next message.
		app.scr_voice_req_flg= 0;
		//snd
		app.scr_snd_req_flg= app.scr_bgm_req_flg= 0;
		//vib flg
		app.mes_vib_flg= 0;
		//meat 取得
		app.mes_gold_flg= 0;
		app.mes_medal_flg= 0;
		app.mes_clear_save_flg= 0;
		app.mes_kakin_point_flg= 0;
		app.bup_not_clr= false;
		if (app.mov_next_flg == false) {
			app.efe_draw_flg= 0; // エフェクト非描画
			app.efe_draw_key_wait= 0;
		}
		// While msg_null_flg is 1, scr_go stops counting msg_skip_wait down.
		app.msg_null_flg= 1;
		// Message attributes are reset only when the message has a wait level. Otherwise only the
		// text speed is cleared.
		if (app.scr_msg_wait != 0) {
			if (app.gamPha == KEY_DIR_SC_DN) {
				app.joy_wait = 3;
			}
			else {
				app.not_flip_cnt= 2; // msg level update
			}
			app.mes_fuki_bit= 0; //吹き出し位置設定(必ずメッセージコントロールで指定する
			//文章表示属性
			app.mes_flg_bit= app.mes_hen_bit= app.mes_befe_bit= app.item_set_flg= app.item_clr_flg= app.top_msg_set_flg= app.tefe_set_flg=0; //flg情報
			app.mes_flg_hen_rnd_bit= app.mes_flg_hen_rnd_cnt=0;//ランダム
			app.old_scr_msg_wait= 1; // MSG level保存
			scr_msg_clr(app );       // MSGクリア
			// An index of -1 means no message follows. The dialogue is torn down: balloon,
			// bust-ups and window are closed, and phase-specific images are released.
			if (app.scr_msg_idx == -1) {
				app.cptDrw  &=~ 0x08; // 吹き出しFLG消去
				if (app.scr_hensu[7] == 0) {
					app.map_rewrite_flg= 1; // MAP再描画、パレット再描画
				}
				app.name_win_cod= 999;
				bup_set(app,  0, 3); //handicap(誰も強調しない)
				app.scr_hensu[286]= 0; // １世代前の文字列は無し
				app.yad_plate_flg= 0; // 宿看板
				app.scr_msg_disp_up_flg= 0; // 表示位置上下FLG初期化
				app.scr_msg_win_put_flg= 0; // MSGウィンドウ非表示
				fukidasi_ctrl(app, 253); //吹き出し終了
				app.scr_hensu[84]= -1; // １世代前の顔表示は無し
				app.scr_msg_fuki_cancel_flg= 0; //吹き出しキャンセル
				app.scr_msg_fuki_pos_x= 0;
				// The event character turns back to its facing from creation only if it is not the
				// player, has neither bit of 0xc0 set and has an image number from 0 to 57.
				if (app.eve_chr_num != app.plyIdx
				    && (app.gchr_flg[app.eve_chr_num] & 0xc0) == 0
				    && app.gchr_image_num[app.eve_chr_num] >= 0 && app.gchr_image_num[app.eve_chr_num] <= 57) {
					app.gchr_muki[app.eve_chr_num]= app.gchr_make_muki[app.eve_chr_num];
				}
				if (app.gamPha == 0x0A) {		// 各町 0x0A(10)
					app.not_flip_cnt= 3;
					image_delete(app,4);
				}
				else if (app.gamPha == KEY_DIR_SC_DN) {	// battleの場合 0x0D
					ctl_img_free(app);
					if (shared_data.all_img[KEY_DIR_20] != -1) {
						image_delete(app, KEY_DIR_20);
					}
					if (shared_data.all_img[8] != -1) {
						image_delete(app, 8);
					}
				}
				// When a forced move is pending (more than one mover, or one with no follow-up
				// event), the wait level 3 keeps the script waiting for it.
				if (app.move_chr_cnt > 0 && (app.move_aft_eve == -1 || app.move_chr_cnt > 1)) {
					app.scr_msg_wait= 3; // 強制移動体がいるときはLevel3
				}
				else if (app.scr_flg[KEY_DIR_SC_DN] != 0) {
					app.scr_flg[KEY_DIR_SC_DN]= 0;
				}
				app.scr_unprotect_flg= 0; // 保護解除
				// -33 is ~0x20, so only that window bit is cleared.
				shared_data.sys_window_flg &= -33;
				app.ply_next_pos_wait= 5; // 主人公進行不可時間(歩き目飛ばし：short版のみ)
				app.scr_hensu[318]= 0; // スライド退出
				// The save runs only when sp_chr_save_chk is nonzero and scr_hensu[261] is 0.
				// game_q_save_flg is cleared first.
				if (sp_chr_save_chk(app)!=0 && app.scr_hensu[261] == 0) { // 雪像
					game_q_save_flg= 0L;
					game_save(app, now_get_game_time(app ),3);
				}
				app.player_walk_end_flg_bk= 0;
				app.player_walk_end_flg= 0;
				// The talk target is worked out again from the player's tile and facing, so the
				// next action does not reuse a target from before the event.
				app.bk_talk_id= talk_chk(app,
				                                app.plyIdx,
				                                app.gchr_x[app.plyIdx], app.gchr_y[app.plyIdx],
				                                app.gchr_move_muki[app.plyIdx], 0); // 話しかけ改め
				// A warp under the player is not held back: the event came before the step that would have taken it, so the next step does.
				if (app.bk_talk_id == app.worp_chr_idx) {
					app.bk_talk_id= -1;
				}
				//voice
				app.scr_voice_req_flg= 0;
				app.scr_tbox_msg_flg= 0;

				clearUpdateBustupPosition();
				clearHideScrWindow();
			}
			mes_worp_chk(app); // ワーピングチェック
			msg_jmp_chk(app); // 前方JMPチェック
			app.scr_now_chk_msg= -1; // 処理中コントロールの管理番号無し
			app.tbox_wep_idx= 0; // wep表示なし
		}
		else if (app.scr_msg_spd > 0) {
			app.scr_msg_spd= 0; //速度0
		}
		// This runs on every path, including when there is no wait level.
		checkClearSetumeiWinCtrl(app );
	}


	/// <summary>
	/// The msgFlg bits are removed from cptDrw. When bupNotClr is true, the SYS_KEY_BUTTON_OFF bits
	/// are set afterwards, so they survive even if they overlap msgFlg.
	/// </summary>
	void cptDraw_clr(GameLib app ,bool bupNotClr) {
		app.cptDrw &=~ app.msgFlg;
		if (bupNotClr) {
			app.cptDrw |= SYS_KEY_BUTTON_OFF;
		}
	}


	int scr_go(GameLib app, int mode) {
		int a, put_cnt_bk;
		long joy_trg_bk, joy_1_bk;

		// Text started drawing on the last call after a call with none. Input is then zeroed for
		// this call and the next two, because the counter is decremented right below.
		if (app.scr_msg_draw_cnt_old == 0
		    && app.scr_msg_draw_cnt != 0) {
			app.spc_key_zero_cnt_time = 3;
		}

		joy_trg_bk= app.joyTrg;
		joy_1_bk= app.joyCnt;

		// The countdown is capped at 10 while nothing was drawn on the previous call.
		if (app.not_key_zero_cnt_time > 0) {
			app.not_key_zero_cnt_time--;
			if (app.scr_msg_draw_cnt_old == 0
			    && app.not_key_zero_cnt_time > 10) {
				app.not_key_zero_cnt_time = 10;
			}
		}
		// Counts calls without drawing, up to 2, and resets on any call that drew.
		if (app.scr_msg_draw_cnt_old == 0) {
			if (app.not_scr_msg_draw_cnt < 2) {
				app.not_scr_msg_draw_cnt++;
			}
		}
		else {
			app.not_scr_msg_draw_cnt = 0;
		}


		put_cnt_bk= app.scr_msg_put_cnt;

		// When nothing has been put yet, no other timer runs and drawing stopped less than two
		// calls ago, input is zeroed for two calls.
		if (app.scr_msg_put_cnt <= 0 && app.not_key_zero_cnt_time == 0 && app.not_scr_msg_draw_cnt < 2) {
			app.key_zero_cnt_time= 2;
		}

		if (app.key_zero_cnt_time > 0 || (app.scr_msg_draw_flg_cnt != 0 && app.scr_msg_draw_flg_cnt_max > 0)) {
			if (app.scr_msg_draw_flg_cnt_max > 0) {
				app.scr_msg_draw_flg_cnt_max--;
			}
			app.key_zero_cnt_time--;
			app.joyTrg= 0; //key 入力受け付けない
			app.joyCnt= 0;
		}
		if (app.spc_key_zero_cnt_time > 0) {
			app.spc_key_zero_cnt_time--;
			app.joyTrg = 0;
			app.joyCnt = 0;
		}

		if (app.msg_null_flg == 0 && msg_skip_wait > 0) {
			msg_skip_wait--;
			app.joyTrg = 0;
			app.joyCnt = 0;
		}


		// scr_go_sub sees the masked input. Other code sees the real keys again after the restore
		// below.
		a= scr_go_sub(app,  mode);

		// The message became fully put out during this call. Two calls of blocked input then keep
		// the same press from also skipping the finished text.
		if (put_cnt_bk != app.scr_msg_cnt_max && app.scr_msg_put_cnt == app.scr_msg_cnt_max) {
			msg_skip_wait += 2;
		}

		// Records a fully put-out message once, and sets scr_msg_draw_chk to 999 so the test does
		// not fire again until it is reset elsewhere.
		if (app.scr_msg_record == 0 || put_cnt_bk != app.scr_msg_cnt_max) {
			if (app.scr_msg_put_cnt != 0 && app.scr_msg_put_cnt == app.scr_msg_cnt_max
				&& app.scr_msg_draw_chk == 0) {
				app.scr_msg_record = 1;
				app.scr_msg_draw_chk = 999;
			}
		}

		app.joyTrg= joy_trg_bk;   //Key trigger情報復帰
		app.joyCnt= joy_1_bk;


		// scr_msg_draw_cnt must be set again by drawing before the next call. Here it becomes the
		// "old" value that the timers above test.
		app.scr_msg_draw_cnt_old = app.scr_msg_draw_cnt;
		app.scr_msg_draw_cnt = 0;

		return a;

	}
}
