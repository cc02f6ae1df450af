/*
 * Runs a touch-and-key options screen through three handlers that share the GameLib state.
 * menu_option_ctrl reads the frame's input bit fields (joy, joyTrg, joyCnt) and updates the
 * selection, the page start, the sub-menu mode and the saved settings in sys_save.
 * menu_option_draw renders every frame from that same state. menu_option_ret handles leaving the
 * screen by saving and resetting the selection. Options come from one of two index tables chosen
 * by a sys_save flag. Four rows make a page, except the first page, which shows three. Rows 0 and
 * 1 are 0–100 volume bars, and the other rows cycle through values and save at once.
 * menu_setting_init hands control to a separate position-setting menu.
 */
using UnityEngine;
using System;

public partial class gameSystem {
	public const long	_KEY_DIR_6							= 1L << KEY_DIR_6;
	public const long	_KEY_DIR_ANA_ALL2					= 1L << KEY_DIR_ANA_ALL2;
	public const int	KEY_DIR_ANA_ALL2 = 51;
	public const long	_KEY_DIR_ANA_ALL3					= 1L << KEY_DIR_ANA_ALL3;
	public const long	_KEY_DIR_ANA_ALL4					= 1L << KEY_DIR_ANA_ALL4;
	private sbyte[]	opt_dat_idx_clr						= {0, 1, 2};	// the table once sys_save[KEY_DIR_5] marks a cleared game: the same rows (what a cleared game adds is unknown)
	private sbyte[]	opt_dat_idx_nor						= {0, 1, 2, 3, 4, 5, 6, 7, 8, 9};	// option ids by row: the two volume bars (ids 0 and 1, as snd_vol_chg_idx takes them) and row 2, back to defaults; ctrl gives the first page three rows, so row 3 is never shown; row 3 a placeholder (unknown option), rows 4 and 5 the share button's setting and the message speed (placeholders: their real rows are unknown), row 6 the difficulty (the save slots show it), row 7 the controls (ctrl's ui type row), row 8 the pad position (ctrl opens menu_setting_init), row 9 the battle effects (a placeholder: sys_save[KEY_DIR_8], which the battle reads and only the full reset sets)
	// Placeholder names, value labels and descriptions (3 lines an id): the real option texts are unknown.
	private string[][]	opt_dat_str							= {null, null, new[] {"実行"}, new[] {""}, new[] {"OFF", "ON"}, new[] {"遅い", "速い", "一括"}, new[] {"さくさく", "", "じっくり"}, new[] {"タッチ", "タッチ2", "パッド", "パッド大"}, new[] {"設定"}, new[] {"OFF", "ON"}};	// value labels by id; the bars show none; 5: txt_spd_chg's two speeds, 2 the whole page at once; 6: the game modes by scr_flg[140] (0 or 2 from the mode screen; 1 unknown); 7: sys_save[KEY_DIR_14]: 0 touch with route, 1 touch without (the "2" movers), 2 pad, 3 pad at 120%
	private int[]	opt_idx_cnt							= {101, 101, 1, 1, 2, 3, 3, 4, 1, 2};	// number of values of each id (a tap on a row cycles through them); 4: off and on
	private string[]	opt_idx_str							= {"BGM音量", "効果音音量", "デフォルトに戻す", "", "ツイッター", "メッセージ速度", "難易度", "操作", "位置設定", "戦闘エフェクト"};
	private string[]	opt_setumei_tbl						= {"BGMの音量を変えます。", "", "", "効果音の音量を変えます。", "", "", "BGMと効果音の音量を初期値に戻します。", "", "", "", "", "", "メニューにツイッター投稿ボタンを表示します。", "", "", "メッセージの表示速度を変えます。", "", "", "", "", "", "移動の操作を切り替えます。", "", "", "パッドの位置を変えます。", "", "", "戦闘の演出を切り替えます。", "", ""};
	private short[]	sound_test_num_tbl					= {};
	private string[]	sound_test_str_tbl					= {};
	private int[]	sys_sav_tbl							= {2, 26, -1, -1, 72, 6, 25, 28, -1, 22};	// sys_save slot of each option id: BGM volume sys_save[2], effects volume sys_save[26] (snd_vol_chg); the reset row has none; 4: sys_save[72], which the field menu's share button and twitter_req read; 6: the game mode, sys_save[KEY_DIR_11] (set with scr_flg[140] on the mode screen); 5: the message speed, sys_save[6] (txt_spd_chg, scr_msg); 7: sys_save[KEY_DIR_14] (ctrl also keeps it in KEY_DIR_28 or 62 for the field's pad switch); 8: none (it opens the position menu); 9: sys_save[KEY_DIR_8], 1 for the battles' own attack and skill effects

    //*****************************************
    // menu option
    //*****************************************
    // system & control menu.
    private void menu_option_ctrl(gameSystem.GameLib app) {
        // sc_ret becomes 1 when a shortcut key confirms something this frame. Every later branch
        // that tests it treats any nonzero value as a confirm, just like the select trigger.
        int sc_ret = 0;
        int apw_ret;
        int _itemPos, line_cnt, by_end, opt_cnt;
        int i, _tapped, _cur_pos, _cur_val, _m;
        // The bar-touch masks are indexed by row number. The loops below read entries 0 and 1
        // against option rows 0 and 1.
        long[] _anaKeyList ={_KEY_DIR_ANA_ALL2, _KEY_DIR_ANA_ALL3, _KEY_DIR_ANA_ALL4};
        _m = 0;
        // The draw method makes the same table choice from sys_save[KEY_DIR_5]. Both must agree,
        // or the row indices used for input won't match the rows drawn.
        sbyte[] opt_tbl = opt_dat_idx_nor;
        if (app.sys_save[KEY_DIR_5] != 0) {
            opt_tbl = opt_dat_idx_clr;
        }
        // by_end becomes the start index of the last page. Example: 14 options gives 14/4*4 = 12,
        // which differs from 14, so a page starting at 12 shows 14 % 4 = 2 rows. With 12 options,
        // 12 equals the count, so by_end drops to 8 and the last page is a full four.
        line_cnt = 4;
        opt_cnt = opt_tbl.Length;
        by_end = opt_cnt / 4 * 4;
        if (by_end == opt_cnt) {
            by_end -= 4;
        } else if (app.selOptSta >= by_end) {
            line_cnt = opt_cnt % 4;
        }
        // The first page always shows three rows, whatever the table length, and draw uses the
        // same rule.
        if (app.selOptSta == 0) {
            line_cnt = 3;
        }

        // Input is handled only when no menu action is running, the screen isn't closing, and the
        // menu has focus (selGrp) or came from the title.
        if (app.menu_act_time == 0) {//menu action field ok.
            if (app.title_menu_end_flg == 0) {
                if (app.selGrp != 0 || app.title_jump != 0) {
                    // While vib_time_cnt is nonzero, the else branch at the end only counts sysTim
                    // down, so no input is read during that time.
                    if (app.vib_time_cnt == 0) {
                        // The loop leaves i below 2 only if the selected row is a volume row and
                        // its bar is being touched. That suppresses page flicks and page-window
                        // taps, so dragging a bar can't swipe the page.
                        for (i=0; i<2; i++) {					//analog full of checks
                            if ((app.selOpt == (0+i)) && ((app.joy & _anaKeyList[i]) != 0)) {
                                break;
                            }
                        }
                        apw_ret = 0;
                        if (i>=2 && app.selSubMnu == 0 && app.selItm == 0) {
                            // menu_flick_chk returns 0 when no flick is detected. It returns 2 to
                            // jump to the first page and 3 to jump to the last page (by_end/4).
                            apw_ret = menu_flick_chk(app, app.selOptSta, by_end);
                            if (apw_ret == 0) {
                                // The page count is a ceiling division: 14 options gives (14+3)/4
                                // = 4 pages. A positive return is the touched page, counted from
                                // 1.
                                apw_ret = page_window_touch_ctrl(app, 480, 127, KEY_DIR_14, KEY_DIR_22, (opt_cnt+4-1)/4, app.selOptSta/4);
                                if (apw_ret > 0) {	//<----
                                    if (apw_ret-1 != app.selOptSta/4) {	// idx same: app.selOptStaタッチによる差分がない場合はスライド処理のキャンセル(0が初期値なので先頭行をタッチすることでスライド中の項目初期値に戻す動作を行う。
                                        snd_req_sub(app, KEY_DIR_9, 1);
                                        // A touch moves to another page with last argument 0. The
                                        // wrap-around jumps from flicks and keys use 1.
                                        menu_flick_set(app, apw_ret-1, app.selOptSta, 4, 0);
                                    } else {
                                        page_window_touch_init(app);
                                    }							
                                }
                            } else if (apw_ret == 2) {
                                menu_flick_set(app, 0, app.selOptSta, 4, 1);
                            } else if (apw_ret == 3) {
                                menu_flick_set(app, by_end/4, app.selOptSta, 4, 1);
                            }
                        }
                        // Keys are read only if no flick or page tap took this frame.
                        if (apw_ret == 0) {
                            if ((app.joyCnt & 1225L) == 0) {//6月3日 メニュー中の長押しによって音設定項目を進める、キー割り当てボタンを押す動作がバグったので長押し時はキー入力不能になるように。
                                //enter -> item decide
                                if (app.selItm != 0) {
                                    // In the music list, the up/down trigger index (0 or 1) is
                                    // doubled. selPos becomes 0 (the stop button) or 2 (the play
                                    // button), and sc_ret confirms it immediately. selPos 1 is the
                                    // list itself.
                                    if ((app.joyTrg & 49152L) != 0) {
                                    	// key UP/DN						
                                    	app.selPos = (short)(get_sc_key_idx(app.joyTrg & 49152L)*2); // key change(0 or 1 / after *2)
                                        sc_ret = 1;
                                    }
                                    // sub menu-> system menu
                                } else if (app.selSubMnu == 0) {
                                    _itemPos = app.selOpt;
                                    // Tapping a volume bar selects that row. _m = 1 records that
                                    // the selection changed this frame, so the drag loop further
                                    // down skips the bar and the tap doesn't also change the
                                    // volume.
                                    for (i=0; i<2; i++) {			//analog keys up/down.
                                        if ((app.joyTrg & _anaKeyList[i]) != 0) {
                                            if (app.selOpt != (0+i)) {
                                                _m = 1;
                                                app.selOpt = (0+i);
                                                snd_req_sub(app, KEY_DIR_8, 1);
                                            }
                                            break;
                                        }
                                    }
                                    if (i >= 2 && (app.joyTrg & 8323072L) != 0) {
                                        // direct select of a visible item
                                        _itemPos = app.selOptSta + get_sc_key_idx(app.joyTrg & 8323072L) - 2;
                                        if (app.selOpt == _itemPos) {
                                            sc_ret = 1;
                                        } else {
                                            app.selOpt = _itemPos;
                                            snd_req_sub(app, KEY_DIR_8, 1);
                                        }
                                    }
                                } else if (app.selSubMnu == 1) {
                                    // yes/no select
                                    if ((app.joyTrg & 49152L) != 0) {
                                        // The yes/no answer is taken from the up/down index and
                                        // confirmed in the same frame.
                                        app.selAsk = get_sc_key_idx(app.joyTrg & 49152L);
                                        sc_ret = 1;
                                    }
                                } else {
                                    // Sub-menu 2 has no choices, so one key press just marks it
                                    // confirmed.
                                    if ((app.joyTrg & _KEY_DIR_6) != 0) {
                                        sc_ret = 1;
                                    }
                                }
                            }
                            if (app.selItm != 0) {
                                // _tapped holds the select trigger from before dram_item_list_ctrl
                                // runs. _m below becomes 1 only if the select bit is set after
                                // that call but wasn't set before it.
                                _tapped = (app.joyTrg & _KEY_DIR_SELECT) == 0 ? 0 : 1;
                                // List 2 receives joyCnt only while selPos is 1, so held keys
                                // scroll the list only when the list has focus. The return value
                                // indexes have_item_list.
                                app.itemIdx = dram_item_list_ctrl(app, 2, app.selPos != (1) ? 0 : app.joyCnt);
                                if ((app.joyTrg & _KEY_DIR_SELECT) != 0 || sc_ret != 0) {
                                	// system menu BGM key up
                                    _m = 0;
                                    if (_tapped == 0 && (app.joyTrg & _KEY_DIR_SELECT) != 0) {
                                        _m = 1;
                                    }
                                    // Play starts the chosen track and keeps it in bk_bgm. Stop
                                    // sets bk_bgm to -1. That matters because the draw method
                                    // re-requests bk_bgm every frame while it is 0 or above, which
                                    // would otherwise restart the music.
                                    if (app.selPos == (2) || _m != 0) {
                                        snd_req_sub(app, KEY_DIR_9, 1);
                                        app.bk_bgm = app.have_item_list[app.itemIdx];
                                        bgm_req(app, app.bk_bgm);
                                    } else if (app.selPos == (0)) {
                                        snd_req_sub(app, KEY_DIR_9, 1);
                                        app.bk_bgm = -1;
                                        bgm_stop(app);
                                    }
                                } else {
                                    // item key change
                                    _itemPos = app.selPos;
                                    // The two trigger bits cycle selPos through 0..2 with
                                    // wrap-around. From 0, the 128 bit gives -1, which wraps to 2.
                                    // A sound plays only when the value actually changed.
                                    if ((app.joyTrg & 128L) != 0) {
                                        app.selPos--;
                                        if (app.selPos < 0) {
                                            app.selPos = 2;
                                        }
                                    } else if ((app.joyTrg & 64L) != 0) {
                                        app.selPos++;
                                        if (app.selPos > 2) {
                                            app.selPos = 0;
                                        }
                                    }

                                    if (_itemPos != app.selPos) {
                                        snd_req_sub(app, KEY_DIR_8, 1);
                                    }
                                }
                            } else if (app.selSubMnu == 0) {
                                if ((app.joyTrg & 33554432L) != 0) {
                                    // toggle build info display
                                    snd_req_sub(app, KEY_DIR_9, 1);
                                    // Increment then mask keeps selEqu alternating 0, 1, 0. Draw
                                    // uses it to choose the text and key width of the bottom info
                                    // line.
                                    app.selEqu++;
                                    app.selEqu &=  1;
                                } else if ((app.joyCnt & 9L) != 0 ) {
                                    // key move scroll system menu
                                    opt_csr_ctrl(app, 4, line_cnt);
                                    app.genCnt = 0;
                                } else if (app.selOpt >= 0 && app.selOpt <= 1 && (app.joyCnt & 192L) != 0) {
                                    // sound system menu - left key, right key
                                    _cur_val = opt_tbl[app.selOpt];    
                                    // genCnt grows by one each frame the key is held, capped at
                                    // KEY_DIR_6. It is used as the step, so holding the key speeds
                                    // the change up: 1, 2, 3… per frame.
                                    app.genCnt++;
                                    if (app.genCnt >= KEY_DIR_6) {
                                        app.genCnt = KEY_DIR_6;
                                    }
                                    if ((app.joyCnt & 128L) != 0) {
                                        // The 128 bit lowers the volume. At 0 it wraps to 100, and
                                        // otherwise it is clamped at 0. Example: at 3 with step 5
                                        // the result is -2, which is clamped to 0. Raising works
                                        // the other way: 100 wraps to 0, and otherwise the value
                                        // is clamped at 100.
                                        if (app.sys_save[sys_sav_tbl[_cur_val]] == 0) {
                                            app.sys_save[sys_sav_tbl[_cur_val]] = 100;
                                        } else {
                                            app.sys_save[sys_sav_tbl[_cur_val]] -= (sbyte)app.genCnt;
                                            if (app.sys_save[sys_sav_tbl[_cur_val]] < 0) {
                                                app.sys_save[sys_sav_tbl[_cur_val]] = 0;
                                            }
                                        }
                                    } else {
                                        if (app.sys_save[sys_sav_tbl[_cur_val]] == 100) {
                                            app.sys_save[sys_sav_tbl[_cur_val]] = 0;
                                        } else {
                                            app.sys_save[sys_sav_tbl[_cur_val]] +=  (sbyte)app.genCnt;
                                            if (app.sys_save[sys_sav_tbl[_cur_val]] > 100) {
                                                app.sys_save[sys_sav_tbl[_cur_val]] = 100;
                                            }
                                        }
                                    }
                                    // The new level is applied as soon as it changes, without
                                    // waiting for a save.
                                    snd_vol_chg_idx(_cur_val, app.sys_save[sys_sav_tbl[_cur_val]]);	// sound volume
                                } else if ((app.joyCnt & 128L) != 0 || sc_ret==2 || (app.joyTrg & _KEY_DIR_SC_UP) != 0) {
                                    // system menu key / volume up key (operation key scroll)
                                    if (app.selOptSta > 0) {
                                        // On any page but the first, the slide is started by
                                        // setting its offset to 0 and its speed to +1.
                                        // menu_flick_ctrl then moves it. On the first page, it
                                        // wraps to the last page instead.
                                        snd_req_sub(app, KEY_DIR_8, 1);
                                        app.menu_pos_add_x = 0;
                                        app.menu_pos_spd_x = 1;
                                    } else {
                                        snd_req_sub(app, KEY_DIR_8, 1);
                                        menu_flick_set(app, by_end/4, app.selOptSta, 4, 1);
                                    }
                                } else if ((app.joyCnt & 64L) != 0 || sc_ret==3 || (app.joyTrg & _KEY_DIR_SC_DN) != 0) {
                                    // system menu key / volume dn key (operation key scroll)
                                    if (app.selOptSta < by_end) {
                                        // This mirrors the branch above: it slides with speed -1
                                        // unless already on the last page (by_end), then wraps to
                                        // page 0.
                                        snd_req_sub(app, KEY_DIR_8, 1);
                                        app.menu_pos_add_x = 0;
                                        app.menu_pos_spd_x = -1;
                                    } else {
                                        snd_req_sub(app, KEY_DIR_8, 1);
                                        menu_flick_set(app, 0, app.selOptSta, 4, 1);
                                    }
                                } else {
                                    // When neither volume key is held, genCnt resets, so the next
                                    // press starts at step 1 again.
                                    if (app.selOpt >= 0 && app.selOpt <= 1 && (app.joy & 192L) == 0) {
                                        app.genCnt = 0;
                                    }
                                    for (i = 0; i < 2; i++) {	// for analog key by opt_mov() 
                                        if (_m == 0 && app.selOpt == (0+i)) {
                                            if ((app.joy & _anaKeyList[i]) != 0) {
                                                // move the system bar bgm/se
                                                _cur_pos = get_analog_item_bar_cur_pos(app, 359, 504, 1, i+1);						// app, x, width, flip, gage of the idx
                                                // The pixel position is converted to a percent
                                                // through a 65535 scale using integer division.
                                                // Example: 252 gives 252*65535/504 = 32767, then
                                                // *100/65535 = 49. The full width of 504 gives 100.
                                                _cur_val = _cur_pos * 65535/504 * 100/65535;
                                                // The old value is kept so the volume is applied and
                                                // the row is flagged only on a real change, not on
                                                // every frame the finger rests on the bar.
                                                _itemPos = app.sys_save[sys_sav_tbl[opt_tbl[0+i]]];		// sound idx backup
                                                app.sys_save[sys_sav_tbl[opt_tbl[0+i]]] = (sbyte)_cur_val;			// set system gage bar value (bgm/se common)
                                                if (_itemPos != app.sys_save[sys_sav_tbl[opt_tbl[0+i]]]) {
                                                    snd_vol_chg_idx(i, _cur_val);
                                                    app.opt_sound_chg_flg[i] = 1;
                                                }
                                                // Setting _m stops the other bar row from also
                                                // reacting in this frame.
                                                _m = 1;
                                            } else if (app.opt_sound_chg_flg[i] != 0) {
                                                // finger off after sound test.
                                                if (i == 1) {
                                                    // After a drag that changed row 1, lifting the
                                                    // finger plays one sample sound, and then the flag
                                                    // is cleared.
                                                    snd_req_sub(app, KEY_DIR_8, 1);		// analog bar se volume
                                                } else if (i == 2) {
                                                    voice_req_trans("voi", 1);		// analog bar voice volume
                                                }
                                                app.opt_sound_chg_flg[i] = 0;
                                            }
                                        }
                                    } // for
                                    if (app.selOpt < 0 || app.selOpt > 1) {
                                        if ((app.joyTrg & _KEY_DIR_SELECT) != 0 || sc_ret != 0) {
                                            // Row 6 makes no sound and isn't changed when the
                                            // screen was opened from battle or the title. The draw
                                            // method greys that row out and shows dashes instead.
                                            if (app.selOpt != (6) || (app.btl_jump==0 && app.title_jump == 0)) /*未接続*/{
                                                snd_req_sub(app, KEY_DIR_9, 1);
                                            }
                                            // Row 8 opens the position-setting menu through
                                            // menu_setting_init.
                                            if (app.selOpt == (8)) {
                                                menu_setting_init(app);
                                            } else if (app.selOpt == (2) || app.selOpt == (99)) {
                                                // These rows open the yes/no confirm box, with the
                                                // answer preset to 0.
                                                app.selSubMnu = 1;
                                                app.selAsk = 0;
                                            } else if (app.selOpt == KEY_DIR_5) {	// sound test
                                                app.selItm = 1;
                                                // Nine fixed track numbers from sound_test_num_tbl
                                                // are copied into have_item_list. List 2 is then
                                                // initialised over them, and the list resets to the
                                                // top.
                                                app.have_item_list_max = 9;
                                                for (_itemPos = 0; _itemPos < app.have_item_list_max; _itemPos++) {
                                                    app.have_item_list[_itemPos] = sound_test_num_tbl[_itemPos];
                                                }
                                                app.itemIdxSta = 0;
                                                app.itemIdx = 0;
                                                dram_roll_init(2, 1, 300, 262, app.have_item_list, sound_test_str_tbl, null, 300, 60, app.have_item_list_max, 5, -2, 2);
                                            } else if (app.selOpt != (6) || (app.btl_jump==0 && app.title_jump == 0)) /*未接続*/{
                                                // Every other row cycles its value and is written
                                                // back and saved right away.
                                                _cur_val = opt_tbl[app.selOpt];
                                                if (app.selOpt == 99 && app.sys_save[KEY_DIR_6] != 0) {
                                                    app.sys_save[KEY_DIR_6] = 0;
                                                    app.sys_save[sys_sav_tbl[_cur_val]] = 0;
                                                    app.sys_save[1] = 1;
                                                    shared_data._soundFlg = 1;
                                                }
                                                _cur_pos = app.sys_save[sys_sav_tbl[_cur_val]];
                                                // The value advances up to opt_idx_cnt - 1 and then
                                                // wraps to 0. Example: with a count of 3, it goes 0,
                                                // 1, 2, 0.
                                                if (_cur_pos < opt_idx_cnt[_cur_val]-1) {		//  -1: search most of the end 
                                                    _cur_pos++;
                                                    // The vibration row stores its value early so
                                                    // vib_time_set(3) runs as a preview with the new
                                                    // setting. Wrapping to 0 calls vib_time_set(99)
                                                    // instead.
                                                    if (app.selOpt == 13) {	// 13:vibration
                                                        app.sys_save[sys_sav_tbl[_cur_val]] = (sbyte)_cur_pos;
                                                        vib_time_set(app, 3);
                                                    } else if (app.selOpt == 6) {
                                                        // For row 6 any step forward lands on 2, so through
                                                        // this path the row takes only 0 or 2.
                                                        _cur_pos = 2;					//system menu -> look of the menu -> shuttle count type of menu
                                                    }
                                                } else {
                                                    _cur_pos = 0;
                                                    if (app.selOpt == 13) {	// 13:vibration
                                                        app.sys_save[sys_sav_tbl[_cur_val]] = (sbyte)_cur_pos;
                                                        vib_time_set(app, 99);
                                                    }
                                                }
                                                if (app.selOpt == 7) {	//7:ui type -> next menu opt reset.												
                                                    ply_next_pos_init(app);		//shuttle count key menu pos set init
                                                    if (_cur_pos == 3) {		//use key menu icade(shuttle count key) use. key position free(screen adjust OK)
                                                        // Value 3 scales the key image size by
                                                        // KEY_ALL_WORK_IDX percent. The saved key offset is
                                                        // then moved back if the key would pass 470 on x or
                                                        // 610 on y. key_pos_chg gets 9999 for the axis that
                                                        // isn't moved, and the result is saved.
                                                        _tapped = get_sys_image_size(2, 0) * KEY_ALL_WORK_IDX/100;
                                                        _m = get_sys_image_size(2, 1) * KEY_ALL_WORK_IDX/100;
                                                        if (KEY_DIR_30 + shared_data.key_disp_ofs[0].ofsX + _tapped > 470) {
                                                            key_pos_chg(426 - _tapped, 9999);			// for esthetic aspects impair concerns large key x pos chg
                                                        }
                                                        if (340 + shared_data.key_disp_ofs[0].ofsY + _m > 610) {
                                                            key_pos_chg(9999, 270 - _m);			// for esthetic aspects impair concerns large key y pos chg
                                                        }
                                                        key_pos_save(app, (int)shared_data.key_disp_ofs[0].ofsX, (int)shared_data.key_disp_ofs[0].ofsY);			// icade key scroll y pos save
                                                    }
                                                    // Values above 1 are stored minus 2 in
                                                    // sys_save[KEY_DIR_28], so 3 stores 1. Values 0 and
                                                    // 1 go to slot 62.
                                                    if (_cur_pos > 1) {
                                                        app.sys_save[KEY_DIR_28] = (sbyte)(_cur_pos-2);
                                                    } else {
                                                        app.sys_save[62] = (sbyte)_cur_pos;					//use key menu icade(shuttle count key) setting backup
                                                    }
                                                } else if (app.selOpt == 99) {					/*初期化動作に画面遷移*/												
                                                    app.selSubMnu = 2;
                                                } else if (app.selOpt == 99 && _cur_pos >= opt_idx_cnt[_cur_val]-1) {
                                                    _cur_pos = 1;
                                                }
                                                // The value is written and the whole sys_save array
                                                // is persisted each time a row changes.
                                                app.sys_save[sys_sav_tbl[_cur_val]] = (sbyte)_cur_pos;
                                                data_idx_save(app, app.sys_save, 0, 0, SYS_KEY_BUTTON_ON);
                                            }
                                        }
                                    }
                                }
                            } else if (app.selSubMnu == 1) {								/*初期化画面用*/
                                if ((app.joyTrg & _KEY_DIR_SELECT) != 0 || sc_ret != 0) {
                                    snd_req_sub(app, KEY_DIR_9, 1);
                                    app.selSubMnu = 0;
                                    // Answer 0 resets the two volumes and applies them at once.
                                    // For row 99 it also resets the other listed settings, clears
                                    // key data slots 200 to 243, and sets the scroll position to 0
                                    // before saving. Either answer closes the box.
                                    if (app.selAsk == 0) {
                                        app.sys_save[2] = KEY_DIR_26;								//bgm volume
                                        app.sys_save[KEY_DIR_12] = 60;								//se volume
                                        app.sys_save[KEY_DIR_13] = 0;
                                        for (_cur_val = 0; _cur_val < 2; _cur_val++) {
                                            snd_vol_chg_idx(_cur_val, app.sys_save[sys_sav_tbl[opt_tbl[0+_cur_val]]]);	// sound volume
                                        }
                                        if (app.selOpt == (99)) {							//system menu init
                                            app.sys_save[3] = 1;					//subtitle on
                                            app.sys_save[KEY_DIR_4] = 0;					//auto on
                                            app.sys_save[KEY_DIR_14] = 0;					//font(0:normal)
                                            app.sys_save[KEY_DIR_16] = 0;					//color flg(0:normal)
                                            app.sys_save[KEY_DIR_31] = 0;					//equ flg off
                                            app.sys_save[KEY_DIR_8] =1;						//button on
                                            app.sys_save[KEY_DIR_30] = 100;					//buttonsize
                                            app.sys_save[KEY_DIR_MENU] = 1;					//menu on
                                            app.sys_save[KEY_DIR_28] = 0;					//menu icade set
                                            app.sys_save[KEY_DIR_15] = 1;					//vd on/off flg
                                            app.sys_save[KEY_DIR_ANA_ALL2] = 0;				//anaHondan
                                            app.sys_save[KEY_DIR_ANA_ALL4] = 0;				//anaIcade
                                            app.sys_save[KEY_SENSOR_INIT] = 2;				//sensor
                                            app.sys_save[KEY_DIR_ALL] = 1;					//vibrator
                                            app.sys_save[KEY_DIR_MAX] = 1;					//clear opt
                                            app.sys_save[61] = 1;					//stop on
                                            app.sys_save[62] = 0;					//use menu icade
                                            app.sys_save[63] = 0;					//icade key color
                                            app.sys_save[USER_KEY_BUTTON_MAX] = 1;					//vcut
                                            app.sys_save[65] = 1;					//bistabil
                                            app.sys_save[67] = 0;					//ttl movie
                                            app.sys_save[6] = 1;					//bistabil			icade
                                            for (_itemPos = 200; _itemPos < 244; _itemPos++) {
                                                app.sys_save[_itemPos] = 0;				        //key data
                                            } // for
                                            key_pos_chg(0, 0);							// scroll x/y pos
                                        }
                                        data_idx_save(app, app.sys_save, 0, 0, SYS_KEY_BUTTON_ON);
                                    }
                                } else if ((app.joyCnt & 192L) != 0) {		//set yes or no to choice explanation
                                    snd_req_sub(app, KEY_DIR_8, 1);
                                    // The test is on joyCnt, key_proc's repeat mask: the answer flips
                                    // on the press and, while the key is held, every 4 frames after 8.
                                    app.selAsk = (app.selAsk+1) & 1;
                                }
                            } else {
                                // Sub-menu 2 closes on confirm and changes no settings.
                                if ((app.joyTrg & _KEY_DIR_SELECT) != 0 || sc_ret != 0) {
                                    snd_req_sub(app, KEY_DIR_9, 1);
                                    app.selSubMnu = 0;
                                }
                            }
                        }
						
						//Flick operation of the page
						apw_ret = menu_flick_ctrl(app, ref app.selOptSta, 4);
						// menu_flick_ctrl moves the slide and updates selOptSta by reference. A
						// nonzero return means a new page was reached, and the selection moves to
						// its first row. A pending jump target is used and then reset to -1, so it
						// applies only once.
						if (apw_ret != 0) {
							if (app.menu_flick_jump_idx >= 0) {
								app.selOpt = app.selOptSta = app.menu_flick_jump_idx;
								app.menu_flick_jump_idx = -1;
							} else {
								app.selOpt = app.selOptSta;
							}
							app.genCnt = 0;
						}
					} else {
						// curTim cycles through sysTim % 3 while sysTim counts down.
						app.sysTim--;
						app.curTim = app.sysTim % 3;
					}
                }
            }
        }
        // Closing from the title takes two steps. The back key sets title_menu_end_flg, and a
        // later call with menu_act_time 0 runs the restore block. That block restores the phase
        // and music, resets the soft keys and selection, saves, reports analytics, and clears the
        // flag.
        if (app.title_jump != 0 && app.menu_act_time == 0) {
            if (app.title_menu_end_flg != 0) {
                app.gamPha = app.bk_gamPha;

                bgm_req(app, app.bk_bgm);
                app.sftKeyChg = 3;
                app.sftKeyChg2 = 0;
                if (app.title_jump != 0) {
                    app.sftKeyChg2 = 0;
                    app.sftKeyChg2 = 7;
                }
                sel_ctrl_sub_init(app, 1, app.selSys, 5, 1, 1);
                vib_time_set(app, 99);
                txt_spd_chg(app);

                // scr_flg[140] is given the current sys_save[KEY_DIR_11], so menu_option_ret's
                // comparison starts from this value.
                app.scr_flg[140] = app.sys_save[KEY_DIR_11];

                app.title_jump = 0;
                data_idx_save(app, app.sys_save, 0, 0, SYS_KEY_BUTTON_ON);


                analytics_setting(app);
                analytics_option_change_chk_exec(app);

                app.title_menu_end_flg = 0;

            } else if (app.selItm != 0 && (app.joyTrg & _KEY_DIR_SOFT1) != 0) {
                // item return
                snd_req_sub(app, KEY_DIR_9, 1);
                app.selItm = 0;
                // Leaving the music list restores bk_bgm from bk_bgm2. Because draw re-requests
                // bk_bgm every frame, the earlier track comes back.
                app.bk_bgm = app.bk_bgm2;
            } else if (app.selSubMnu == 0 && (app.joyTrg & _KEY_DIR_SOFT1) != 0) {
                // all back system ptn
                snd_req_sub(app, KEY_DIR_9, 1);
                // No further action happens here. The flag is read on a later frame by the branch
                // above.
                app.title_menu_end_flg = 1;
                app.sftKeyChg = 0;
            } else if (app.selSubMnu != 0 && (app.joyTrg & _KEY_DIR_SOFT1) != 0) {
                // return
                snd_req_sub(app, KEY_DIR_9, 1);
                app.selSubMnu = 0;
            }
        }
    }

    // system & control draw
    private void menu_option_draw(gameSystem.GameLib app) {
        int opt_idx, by, cur_pos, id, w, h, win_ptn, int_var, k, itm_nxt_x, itm_nxt_y, bar_x, key_x, key_w, uaa, uab;
        string tmp_str;
        // _max is the number of page passes: 1 normally, and 2 during a slide, so the outgoing and
        // incoming pages are both drawn.
        int _max = 1;
        int itm_nxt_init_x = 0;
        int itm_nxt_init_y = 0;
        int pos, slide_flg;
        int opt_mov_flg = 1;
        // This must pick the same table as menu_option_ctrl.
        sbyte[] opt_tbl = opt_dat_idx_nor;
        if (app.sys_save[KEY_DIR_5] != 0) {
            opt_tbl = opt_dat_idx_clr;
        }

        snd_on_off_chk(app);

        by = opt_tbl.Length;
        pos = app.selOptSta;

        // While a jump is pending, the page indicator already shows the target page. Otherwise it
        // shows the current page plus the slide offset.
        if (app.menu_flick_jump_idx >= 0) {
            page_window_draw(app, 480, 127, KEY_DIR_14, KEY_DIR_22, (by+4-1)/4, app.menu_flick_jump_idx/4, 0, 960);
        } else {
            page_window_draw(app, 480, 127, KEY_DIR_14, KEY_DIR_22, (by+4-1)/4, app.selOptSta/4, app.menu_pos_add_x, 960);
        }
		
        window_draw(app, 6, 8, 948, 104, 4, 1, 100);
        __setColor(app, 16777215);
        setShadowColor(app, 0);
        // The three description lines for the selected option are hidden during a slide.
        // opt_setumei_tbl holds three strings per option id, so id 5 uses entries 15, 16 and 17.
        if (app.menu_pos_add_x == 0) {
            if (app.selOpt == 6 && app.title_jump != 0) {
                drawString_sub(app, "タイトルでは変更できません。", 480, 16, 9);
            } else {
                for (k=0; k<3; k++) {
                    drawString_sub(app, opt_setumei_tbl[opt_tbl[app.selOpt]*3+k], 480, 16+k*30, 9);
                }
            }
        }

        // Music is requested every frame while bk_bgm is 0 or above. Stop relies on setting it to
        // -1.
        if (app.bk_bgm >= 0) {
            bgm_req(app, app.bk_bgm);
        }

        drag_area_set(0, -screen_ofx, -screen_ofy, screen_width, screen_height, 0, 0, 0, 0, 0, 0, 0, 0);		// use scroll by some bars

        // During a slide, queued drawing is flushed, the drawing transform is shifted by the
        // screen offsets, and clipping is turned off. The same origin shift is applied to the item
        // coordinates. All of this is undone after the loop.
        if (app.menu_pos_add_x != 0) {
            req_flush(1);
            g2d_req_init(layer_zoom[cam_layer], itm_nxt_init_x + screen_ofx, itm_nxt_init_y - screen_ofy, 960f, 640f, 480f, 320f);

            clip_enable_flg = false;

            itm_nxt_init_x -= (0 + screen_ofx);
            itm_nxt_init_y -= (0 + screen_ofy);
			
            _max = 2;
        }

        for (slide_flg=0; slide_flg<_max; slide_flg++) {
            itm_nxt_x = itm_nxt_init_x + app.menu_pos_add_x;
            // Pass 0 draws the current page at menu_pos_add_x, and pass 1 draws the neighbour page
            // 960 pixels away. A positive offset turns the direction negative, so the previous
            // page is drawn. Example: with page start 4 and offset 200, pass 1 draws start 0 at
            // 200-960 = -760.
            if (slide_flg != 0 && app.menu_pos_add_x > 0) {
                opt_mov_flg = -1;
            }
            if (app.menu_flick_jump_idx >= 0 && slide_flg > 0) {
                pos = app.menu_flick_jump_idx;
            } else {
                pos += 4*slide_flg*opt_mov_flg;
            }
            itm_nxt_x += 960*(slide_flg*opt_mov_flg);
            itm_nxt_y = itm_nxt_init_y;
            // The row count follows the same rules as line_cnt in menu_option_ctrl: three rows on
            // the first page, and the remainder on a short last page.
            h = 4;
            if (pos == 0) {
                h = 3;
            }
            w = opt_tbl.Length;
            cur_pos = w / 4 * 4;
            if (cur_pos == w) {
                cur_pos -= 4;
            } else if (pos >= cur_pos) {
                h = w % 4;
            }
            for (k=0; k<h; k++) {
                by = pos+k;
                opt_idx = opt_tbl[by];
                int_var = 3;
                if (app.selOpt == by) {
                    if (app.selGrp != 0 || app.title_jump != 0) {
                        int_var = 0;
                    }
                }
                bar_x = 0;
                // Rows 0 to 2 are shifted down by KEY_DIR_ANA_ALL2 pixels.
                if (by <= 2) {
                    bar_x = KEY_DIR_ANA_ALL2;
                }
				
                w = 16;
                win_ptn = 0;
                // Touch keys are registered only while the page is still and no box or list is
                // open. A selected bar row gets a key only over its bar (x 309, width 604), so
                // drags land there. Other rows register key KEY_DIR_2+k, so the key id is the
                // visible slot that menu_option_ctrl decodes.
                if (app.menu_pos_add_x == 0) {
                    if (app.selSubMnu == 0 && app.selItm == 0) {
                        if (by == 0) {
                            if (app.selOpt == by) {
                                sys_key_req(KEY_DIR_ANA_ALL2, 309, 185+bar_x, 604, KEY_DIR_28, 1, 2);
                            } else {
                                sys_key_req(KEY_DIR_ANA_ALL2, 0, 185+bar_x, 960, KEY_DIR_28, 1, 2);
                            }
                        } else if (by == 1) {
                            if (app.selOpt == by) {
                                sys_key_req(KEY_DIR_ANA_ALL3, 309, 287+bar_x, 604, KEY_DIR_28, 1, 2);
                            } else {
                                sys_key_req(KEY_DIR_ANA_ALL3, 0, 287+bar_x, 960, KEY_DIR_28, 1, 2);
                            }
                        } else {
                            key_x = 0;
                            key_w = 960;
                            if (app.selOpt == by) {
                                key_x = 443;
                                key_w = 420;
                            }
                            sys_key_req(KEY_DIR_2+k, key_x, 171+k*102+bar_x, key_w, 70, 1, 2);
                        }
                    }
                    // A selected row gets flag 16384 and pattern 4 on its value window. The fill
                    // strength int_var comes from icade_col_par_get() while the page has focus,
                    // and is 100 otherwise.
                    if (app.selOpt == by) {
                        w |= 16384;
                        win_ptn = 4;
                        int_var = 100;
                        if (app.selSubMnu == 0 && app.selItm == 0) {
                            int_var = icade_col_par_get();
                        } else {
                            win_ptn = 0;
                        }
                        if (by >= 0 && by <= 1) {
                            // The colour is built from the percent int_var: 255*int_var/100 in the
                            // low byte and 128*int_var/100 in the next two bytes, OR'ed with a
                            // fixed constant. Example: 100 gives 255, 128 and 128.
                            fillRectRGB(itm_nxt_x+4, itm_nxt_y+171+k*102+bar_x, 948, 70, 255*int_var/100&255|(128*int_var/100&255)<<8|(128*int_var/100&255)<<16|2130706432, 0, 1);
                        } else {
                            fillRectRGB(itm_nxt_x+4, itm_nxt_y+171+k*102+bar_x, 948, 70, 255*int_var/100&255|(128*int_var/100&255)<<8|(128*int_var/100&255)<<16|2130706432, 0, 1);
                        }
                    }
                }
                __setColor(app, 16777215);
                setShadowColor(app, 0);
                id = 100;
                // Row 6 is greyed out, and its window uses another id, when reached from battle or
                // the title. This matches the input lock in menu_option_ctrl.
                if (by == 6) {
                    if (app.btl_jump != 0 || app.title_jump != 0) {
                        __setColor(app, 9737364);
                        id = KEY_DIR_ANA_ALL;
                    }
                }
                // Volume rows draw only their label, because their gauge is drawn below. Other
                // rows also get a value window at x 443.
                if (by >= 0 && by <= 1) {
                    drawString_sub(app, opt_idx_str[opt_idx], itm_nxt_x+105, itm_nxt_y+197+102*k+bar_x, 8);
                } else {
                    window_draw(app, itm_nxt_x+443, itm_nxt_y+171+k*102+bar_x, 420, 70, w, win_ptn, id);
                    drawString_sub(app, opt_idx_str[opt_idx], itm_nxt_x+105, itm_nxt_y+197+102*k+bar_x, 8);
                }
                id = 9;
                setShadowColor(app, 0);
                if (app.selOpt == by) {
                    if (app.selGrp != 0 || app.title_jump != 0) {
                        __setColor(app, 16776960);
                    }
                } else {
                    __setColor(app, 16777215);
                }
                if (by == 6) {
                    if (app.btl_jump != 0 || app.title_jump != 0) {
                        __setColor(app, 9737364);
                    }
                }
                if (by < 0 || by > 1) {
                    uaa = 653;
                    uab = 194 + 102 * k + bar_x;
                    int_var = 0;
                    // A negative sys_sav_tbl entry means the option has no save slot, so its first
                    // value string is shown.
                    if (sys_sav_tbl[opt_idx] >= 0) {
                        int_var = app.sys_save[sys_sav_tbl[opt_idx]];
                    }
                    if (by == 6) {
                        if (app.btl_jump != 0 || app.title_jump != 0) {
                            drawString_sub(app, "－－－", itm_nxt_x+uaa, itm_nxt_y+uab, id);
                        } else {
                            drawString_sub(app, opt_dat_str[opt_idx][int_var], itm_nxt_x+uaa, itm_nxt_y+uab, id);
                        }
                    } else {
                        drawString_sub(app, opt_dat_str[opt_idx][int_var], itm_nxt_x+uaa, itm_nxt_y+uab, id);
                    }
                    
                }
                if (by == 0) {
                    // The gauge geometry must stay equal to the bar drag conversion in
                    // menu_option_ctrl.
                    vol_gage_draw(app, app.sys_save[2], 100, itm_nxt_x+359, itm_nxt_y+185+bar_x, 504);
                }
                if (by == 1) {
                    vol_gage_draw(app, app.sys_save[KEY_DIR_12], 100, itm_nxt_x+359, itm_nxt_y+185+102+bar_x, 504);
                }
            }
        } // for slide
        if (app.menu_pos_add_x != 0) {
            req_flush(1);
            g2d_req_init(layer_zoom[cam_layer]);
            clip_enable_flg = true;
        }
        // The arrows move sysTim/4 % 4 pixels, so they shift every four frames. Their keys
        // KEY_DIR_SC_UP and KEY_DIR_SC_DN feed the page scroll branches in menu_option_ctrl.
        draw_ptn_sub2(app, 254, 10-app.sysTim/4%4, 288, 100, 100, 0, 70, 100, 0, 0, 0, 0, 0, 0);
        sys_key_req(KEY_DIR_SC_UP, 10, 290, KEY_DIR_ANA_ALL, 60, 1, 2);
        draw_ptn_sub2(app, 255, 900+app.sysTim/4%4, 288, 100, 100, 0, 70, 100, 0, 0, 0, 0, 0, 0);
        sys_key_req(KEY_DIR_SC_DN, 895, 290, KEY_DIR_ANA_ALL, 60, 1, 2);
        __setColor(app, 16777215);
        setShadowColor(app, 0);
        tmp_str = "";
        // When crack_flg is set, "a" is appended to ver_str.
        if (shared_data.crack_flg != 0) {
            tmp_str += "a";
        }
        // selEqu picks the line's text and the touch width of key KEY_DIR_11: 150 or 306.
        if (app.selEqu == 0) {
            drawString_sub(app, ver_str+tmp_str, KEY_DIR_26, 610, 0+8);
            sys_key_req(KEY_DIR_11, KEY_DIR_16, 595, 150, KEY_DIR_MENU, 1, 2);
        } else {
            drawString_sub(app, "Build:2016/05/18 16:26", KEY_DIR_26, 610, 0+8);
            sys_key_req(KEY_DIR_11, KEY_DIR_16, 595, 306, KEY_DIR_MENU, 1, 2);
        }
        if (app.selSubMnu != 0) {
            if (app.selSubMnu == 1) {
                // The screen is dimmed behind the confirm box. Row 2 uses message set 8 and other
                // rows set 9. (selAsk+1)&1 is passed, so selAsk 0 appears as index 1.
                fillRectRGB(0, 0, 960, 640, 2130706432, 0, 1);
                if (app.selOpt == 2 /*デフォルトに戻す*/) {
                    sel_window_draw(app, 8, 205, menu_sel_str_tbl[8], menu_sel_ans_str_tbl[8], 2, app.selAsk+1 & 1, KEY_DIR_1, 1);
                } else {
                    sel_window_draw(app, 8, 205, menu_sel_str_tbl[9], menu_sel_ans_str_tbl[9], 2, app.selAsk+1 & 1, KEY_DIR_1, 1);
                }
            }
        } else if (app.selItm != 0) {
            // select BGM draw explanation
            fillRectRGB(0, 0, 960, 640, 2130706432, 0, 1);
            window_draw(app, 0, 190, 960, 345, 1, 5, 100);
            __setColor(app, 16777215);
            setShadowColor(app, 0);
            // The music list area is set and list 2 is drawn, scrolling through itemIdxSta by
            // reference.
            dram_area_set(2, 321, 249, 271, 185, 400, 362);
            dram_roll_item_draw(app, 2, 321, 249, ref app.itemIdxSta, 1, 6);
            __setColor(app, 16777215);
            setFont(0, KEY_DIR_16);
            drawString_sub(app, "選曲してください", 480, 200, 9);
            for (k=0; k<2; k++) {
                w = 16;
                h = 0;
                __setColor(app, 16777215);
                // Button k matches selPos k*2, so stop is selPos 0 and play is selPos 2. A button
                // is highlighted only while sys_save[KEY_DIR_17] is nonzero. Keys 14 and 15 are
                // the touch targets.
                if (k*2 == app.selPos && app.sys_save[KEY_DIR_17] != 0) {
                    w |= 16384;
                    __setColor(app, 16776960);
                    h = 4;
                }
                setFont(0, KEY_DIR_10);
                window_draw(app, 80+k*640, 331, 160, 100, w, h, 100);
                sys_key_req(14+k, 80+k*640, 331, 160, 100, 1, 2);
                if (k == 0) {
                    tmp_str = "停止";
                } else {
                    tmp_str = "再生";
                }
                drawString_sub(app, tmp_str, 160+k*640, 369, 9);
            }	// for
            setFont(0, KEY_DIR_10);
        }
    }

    // sys opt ret
    private void menu_option_ret(gameSystem.GameLib app) {
        // With the music list open, the back action only closes the list and restores the earlier
        // track.
        if (app.selItm != 0) {
            app.selItm = 0;
            app.bk_bgm = app.bk_bgm2;
        } else if (app.selSubMnu == 0) {
            // system menu save option
            data_idx_save(app, app.sys_save, 0, 0, SYS_KEY_BUTTON_ON);

            analytics_setting(app);
            analytics_option_change_chk_exec(app);
            vib_time_set(app, 99);
            txt_spd_chg(app);
            // A change to game level is reported only when sys_save[KEY_DIR_11] differs from the
            // copy in scr_flg[140]. Masking with 0xff passes the signed byte as 0 to 255.
            if (app.scr_flg[140] != app.sys_save[KEY_DIR_11]) {	//game lv
                int _max = get_story_quest_num(app);	// get quest num.
                analytics_gameLV_change(app, app.sys_save[KEY_DIR_11] & 0xff, _max, 1);
            }
            app.scr_flg[140] = app.sys_save[KEY_DIR_11];
            app.chrMakChk = true;
            app.selMnu = 8;
            sel_ctrl_sub_init(app, 1, app.selSys, 5, 1, 1);
            app.sub_cock_draw_cancel_flg = 0;
            app.menu_title = "SYSTEM";
            app.selGrp = 0;
            app.selOpt = 0;
            app.genCnt = 0;
            app.selEqu = 0;
            app.selItm = 0;
            app.selPos = 0;
            kill_menu();
        } else {
            // Inside a sub-menu, the back action only closes it.
            app.selSubMnu = 0;
        }
    }
	
	// position setting menu
    private void menu_setting_init(gameSystem.GameLib app) {
        app.selAsk = 0;
        app.genFlg = 0;
        // selEqu and genCnt are reused as working x and y for the key offset, so the info-line
        // toggle and the volume acceleration state are overwritten.
        app.selEqu = (int)shared_data.key_disp_ofs[0].ofsX;
        app.genCnt = (int)shared_data.key_disp_ofs[0].ofsY;
        app.selItm = 0;
        app.selUse = 0;
        app.menu_title = "位置設定";
        // From the title only sub_menu_flg is set. Otherwise the ctrl, draw and ret delegates of
        // the position menu are pushed.
        if (app.title_jump != 0) {
            app.sub_menu_flg = 1;
        } else {
            add_menu(new Delegate(menu_setting_ctrl), new Delegate(menu_setting_draw), new Delegate(menu_setting_ret));			/*メニューのデリゲート登録*/
        }
    }

    // Moves the option cursor (selOpt) up or down by the held-key repeat over the line_cnt rows of
    // its page, page_size options to a page, wrapping inside the page; page changes are left to
    // the left/right keys and flicks.
    private void opt_csr_ctrl(gameSystem.GameLib app, int page_size, int line_cnt) {
        int top = app.selOpt / page_size * page_size;
        int old = app.selOpt;
        if ((app.joyCnt & 1L) != 0) {
            app.selOpt--;
            if (app.selOpt < top) {
                app.selOpt = top + line_cnt - 1;
            }
        } else if ((app.joyCnt & 8L) != 0) {
            app.selOpt++;
            if (app.selOpt >= top + line_cnt) {
                app.selOpt = top;
            }
        }
        if (app.selOpt != old) {
            snd_req_sub(app, KEY_DIR_8, 1);
        }
    }

    // A volume bar: val of max fills that share of the w-pixel track at (x, y), 42 pixels high to
    // match the touch area menu_option_draw registers for it, with the percent at the right end.
    private void vol_gage_draw(gameSystem.GameLib app, int val, int max, int x, int y, int w) {
        int len = (max > 0) ? w * val / max : 0;
        if (len < 0) {
            len = 0;
        } else if (len > w) {
            len = w;
        }
        fillRectRGB(x, y + 14, w, 14, unchecked((int)0xFF404040), 0, 1);
        fillRectRGB(x, y + 14, len, 14, unchecked((int)0xFF00C0FF), 0, 1);
        fillRectRGB(x + len - 6, y, 12, 42, unchecked((int)0xFFFFFFFF), 0, 1);
        draw_kazu_str_sub(app, val, 1, x + w + 64, y + 8, 1, 8, -1);
    }
}
