/*
 * Runs one frame of input handling for the shop screen, and all its results are written back into
 * the GameLib it receives. selSys chooses between the top menu (0) and an open sub-screen (1),
 * selGrp chooses which sub-screen is open, and selItm, genCnt and genFlg step through each
 * sub-screen's stages. Each call reads the current stage, reacts to this frame's joyTrg and joyCnt
 * bits, and sets the stage for the next call. A draw passes through a list screen, a start
 * confirmation, an effect screen, the call to gatya_play and a result screen; eleven-draw results
 * are then shown one by one from the renzoku_* arrays. A purchase first snapshots the stored point
 * value and scr_flg so that the player's state can be rolled back when the external record is
 * declined.
 */
using UnityEngine;

public partial class gameSystem
{
	public const long	_KEY_DIR_SC_DN						= 1L << KEY_DIR_SC_DN;
	public const long	_KEY_DIR_SC_UP						= 1L << KEY_DIR_SC_UP;
	private int[]	gatya_10_price_tbl					= {};
	private int[,]	gatya_category_tbl					= new int[0,0];
	private short[][][][]	gatya_item_tbl						= {};
	private int[]	gatya_price_tbl						= {};
	private short[][][][]	gatya_seed_item_tbl					= {};
    /// <summary>
    /// Called once per frame while the shop is shown. Every call ORs bit 67108864 into cptDrw, and
    /// only the end of an event draw below clears that bit again. A common pattern runs through
    /// every screen: when the index from get_sc_key_idx equals the current choice, akey is set and
    /// the press counts as a confirm, so touching an already highlighted button acts on it.
    /// </summary>
    private void kakin_chk_ctrl(GameLib app)
    {
        // These locals are reused with different meanings from branch to branch. sel holds a touch
        // index in one place, a previous cursor position in another and a "play the move sound"
        // flag in a third. flg holds a flick result, a stop flag or a packed result from
        // get_have_seed_max, depending on the branch.
        int i, tikara, kakin, point, j, flg, k, idx, sel, page_max, cat, ofs;
        // akey is 0 for no extra input, 1 when a touch on the current choice should count as a
        // confirm, and 2 when the back key was pressed on a yes/no screen; that last value makes
        // the confirm run with the choice forced to 1.
        int akey = 0;

        //-------------------------------------
        // 課金画面
        //-------------------------------------
        app.cptDrw |= 67108864;                     // 課金画面フラグ追加
        // The shop logic runs only when the shop was opened through kakin_shop_flg or from the
        // title (title_jump set). Otherwise, while another menu is open (mnuFlg nonzero), the
        // whole frame goes to menu_ctrl and nothing below runs.
        if (app.kakin_shop_flg == 0 && app.mnuFlg != 0 && app.title_jump == 0)
        {
            menu_ctrl(app);
            return;
        }
        // メニュー
        if (app.selSys == 0)
        {
            //購入完了後、戻すために、フラグを0に戻す
            if (app.koukoku_buy_chk == 1)
            {
                // A value of 1 is cleared at once. Because the else-if chain below still runs in
                // the same frame, the top menu takes input again right away.
                app.koukoku_buy_chk = 0;
            }
            // A value of 2 blocks the top menu. genCnt counts down first, one frame per call, and
            // only after it reaches 0 does a key in mask 17664 clear the block. Both branches
            // inside request the same sound.
            if (app.koukoku_buy_chk == 2)
            {
                if (app.genCnt > 0) app.genCnt--;
                else if ((app.joyTrg & 17664) != 0)
                {
					if((app.joyTrg & _KEY_DIR_SOFT1) != 0)
					{
						snd_req_sub(app, KEY_DIR_9, 1);
					}
					else
					{
						snd_req_sub(app, KEY_DIR_9, 1);
					}
                    app.koukoku_buy_chk = 0;
                }
            }
            else if ((app.joyTrg & _KEY_DIR_SOFT1) != 0)
            {
                // Leaving the top menu with the back key has two outcomes. When the shop was
                // entered without kakin_shop_flg, scr_hensu 276/277 are set for the map. Otherwise
                // kakin_shop_flg becomes 99, as the comment below states.
                snd_req_sub(app, KEY_DIR_9, 1);
                if (app.kakin_shop_flg == 0)
                {
                    app.scr_hensu[276] = 1;                                 //大陸地図表示指定
                    app.scr_hensu[277] = 0;                                 //ストーリー状態
                }
                else app.kakin_shop_flg = 99;                               //おしらせ画面に戻る

                app.not_flip_cnt = 1;                                       //選択しなおしカウント
            }
            else if (app.sys_save[KEY_DIR_ASTER] == 0)
            {
                // Until sys_save[KEY_DIR_ASTER] is nonzero, the top menu ignores cursor and touch
                // input. The first key in mask 17408 sets the flag and saves it at once through
                // data_idx_save, so this gate is passed only once per save data.
                if ((app.joyTrg & 17408) != 0)
                {
                    snd_req_sub(app, KEY_DIR_9, 1);
                    app.sys_save[KEY_DIR_ASTER] = 1;
                    data_idx_save(app, app.sys_save, 0, 0, SYS_KEY_BUTTON_ON);
                }
            }
            else
            {
                //左右
                if ((app.joyCnt & 1225) == 0 &&
                     (app.joyTrg & 507904) != 0)
                {
                    // Touch keys in mask 507904 are read only when no bit of 1225 is set in
                    // joyCnt. A new index moves the cursor and re-runs kakin_sel_ctrl_init for
                    // that entry. Touching the entry that is already selected sets akey, which
                    // falls into the confirm below in the same frame.
                    sel = get_sc_key_idx(app.joyTrg & 507904);
                    if (app.selGrp != sel)
                    {
                        app.selGrp = sel;
                        kakin_sel_ctrl_init(app, app.selGrp);
                        snd_req_sub(app, KEY_DIR_8, 1);
                    }
                    else akey = 1;
                }
                //確認selItm?
                if ((app.joyTrg & _KEY_DIR_SELECT) != 0 || akey != 0)
                {
                    // Entry 2 is refused while the stored value from sint_get(kakin_hensu, 0) is
                    // 15000 or more. For example, 14999 opens the screen, while 15000 does
                    // nothing, and no sound plays either. Every other entry always opens.
                    if (app.selGrp != 2 || sint_get(app, app.kakin_hensu, 0) < 15000)
                    {

                        snd_req_sub(app, KEY_DIR_9, 1);
                        // These four assignments are the shared entry state for every sub-screen:
                        // selSys 1 routes later frames to the selGrp branches, selItm 0 is the
                        // first stage, and selAsk 1 preselects the second choice on the yes/no
                        // screens of entries 2, 3 and 5.
                        app.sftKeyChg = 3;
                        app.selSys = 1;
                        app.selItm = 0;
                        app.selAsk = 1;
                        if (app.selGrp == 0)
                        {
                            // Entry 0 builds its item list through shop_menu_make with list code
                            // 9. The same code 9 is passed to select_shop_item, which later
                            // handles stages 2 to 4 of this entry.
                            shop_menu_make(app, 9, 0);
                        }
                        else if (app.selGrp == 1)
                        {
                            app.selItm = 0;
                            app.kakin_gatya_flg = 1;
                            // Entry 1 overrides the shared setup: selSys is put back to 0, and
                            // selOpt copies that 0. kakin_gatya_flg 1 and the cleared
                            // selCurSubPos, selBtl and itemIdxSta are the starting values that the
                            // draw list reads.
                            app.selSys = 0;
                            app.selOpt = app.selSys;
                            app.selUse = app.selGrp;
                            app.selCurSubPos = 0;
                            app.selBtl = 0;
                            app.itemIdxSta = 0;
                            //聖なる武器の塔：レベル設定
                            app.kakin_gatya_level = 0;
                            // The draw level is chosen from two story values, and the first test
                            // wins. For example, when scr_hensu[KEY_DIR_8] is 70 or more, the
                            // level is 2 even if the second condition also holds. Level 1 needs
                            // only scr_hensu[KEY_DIR_7] >= KEY_DIR_31, and otherwise the level
                            // stays 0. The level later picks the table row through selOpt.
                            if (app.scr_hensu[KEY_DIR_8] >= 70)         //世界崩壊後
                            {
                                app.kakin_gatya_level = 2;
                            }
                            else if (app.scr_hensu[KEY_DIR_7] >= KEY_DIR_31)    //魔王討伐後
                            {
                                app.kakin_gatya_level = 1;
                            }
                            menu_save_init(app);
                        }
                        //お問い合わせフォーム
                        else if (app.selGrp == 4)
                        {
                            int wv_x, wv_y, wv_w, wv_h;
                            // The web view is 900 by 500 and centered horizontally. For example,
                            // on a 1280-wide screen its x is (1280 - 900) / 2 = 190. Its y comes
                            // from KEY_DIR_26.
                            wv_w = 900;
                            wv_h = 500;
                            wv_x = (screen_width - wv_w) / 2;
                            wv_y = KEY_DIR_26;

                            // After this request, selSys is 1 and selGrp is 4, so on later frames
                            // web_view_ctrl is polled until it reports that the view has closed.
                            web_view_req("http://www.publisher.example/asct/asct.html", wv_x, wv_y, wv_w, wv_h);
                        }
                    }
				}
                else
                {
                    // Without a confirm, sel_ctrl moves the cursor and returns the new entry
                    // index, which is narrowed to sbyte for selGrp.
                    app.selGrp = (sbyte)sel_ctrl(app);
                }
				
			}
        }
        else if (app.selSys == 1)
        {
            //リストコード設定
            if (app.selGrp == 0)
            {
                //項目選択時
                if (app.selItm == 0)
                {
                    // Stage 0 of the item purchase: the back key returns to the top menu, and a
                    // key in mask 17408 starts the purchase at stage 2.
                    if ((app.joyTrg & _KEY_DIR_SOFT1) != 0)
                    {
                        snd_req_sub(app, KEY_DIR_9, 1);
                        app.selSys = 0;
                        app.menu_title = "ＳＨＯＰ";
                    }
                    else if ((app.joyTrg & 17408) != 0)
                    {
                        snd_req_sub(app, KEY_DIR_9, 1);
                        app.selItm = 2;
                        app.selAsk = 0;
                        // The snapshot is taken before select_shop_item can change anything. The
                        // stored point value goes to keep_kakin_point and scr_flg[0..1999] goes to
                        // mem_flg_btl. Stages 1 and 5 compare against this snapshot and restore
                        // it, so it must stay untouched until the purchase ends.
                        app.keep_kakin_point = sint_get(app, app.kakin_hensu, 0);
                        //予備退避
                        for (i = 0; i < 2000; i++)
                        {
                            // Both arrays need at least 2000 entries. A shorter one throws
                            // IndexOutOfRangeException here or in the restore loop.
                            app.mem_flg_btl[i] = app.scr_flg[i];
                        }
                    }
                }
                //キー発行申請
                else if (app.selItm == 1)
                {
                    // The back key sets akey to 2. That skips the touch check, and the confirm
                    // block below then forces selAsk to 1, so going back behaves like choosing the
                    // second option.
                    if ((app.joyTrg & _KEY_DIR_SOFT1) != 0) akey = 2;
                    //左右
                    if ((app.joyCnt & 1225) == 0 &&
                         akey == 0 &&
                         (app.joyTrg & 49152) != 0)
                    {
                        // The two touch buttons in mask 49152 give index 0 or 1. A new index only
                        // moves the highlight, while the same index confirms it.
                        sel = get_sc_key_idx(app.joyTrg & 49152);
                        if (app.selAsk != sel)
                        {
                            app.selAsk = sel;
                            snd_req_sub(app, KEY_DIR_8, 1);
                        }
                        else akey = 1;
                    }
                    //確認selItm?
                    if ((app.joyTrg & _KEY_DIR_SELECT) != 0 || akey != 0)
                    {
                        //戻る
                        if (akey == 2)
                        {
                            app.selAsk = 1;
                            snd_req_sub(app, KEY_DIR_9, 1);
                        }
                        else
                        {
                            snd_req_sub(app, KEY_DIR_9, 1);
                        }
                        //戻る？
                        if (app.selAsk == 0)
                        {
                            // Choice 0 goes back to the selection stages (2) handled by
                            // select_shop_item, with the same snapshot still in place.
                            app.selItm = 2;
                            app.sftKeyChg = 3;
                        }
                        //FAP減ってたら申請
                        else if (app.keep_kakin_point != sint_get(app, app.kakin_hensu, 0))
                        {
                            // When the stored point value now differs from the snapshot, points
                            // were spent, so the flow moves to stage 5 to record the purchase
                            // externally. selAsk 1 preselects the second button there.
                            app.selItm = 5;
                            app.selAsk = 1;
                            app.sftKeyChg = 3;
                        }
                        //それ以外は内部の記録を上書きしないよう復旧して、リストコードの決定画面に戻る
                        else
                        {
                            // With no change to the stored value, there is nothing to record. The
                            // shop returns to the top menu without restoring the snapshot, because
                            // nothing was spent.
                            app.sftKeyChg = 4;
                            app.selSys = 0;
                            app.menu_title = "ＳＨＯＰ";
                            kakin_sel_ctrl_init(app, app.selGrp);
                        }
                    }
                    else if ((app.joyTrg & 9) != 0)
                    {
                        snd_req_sub(app, KEY_DIR_8, 1);
                        // Keys in mask 9 flip the choice: (0 + 1) & 1 = 1 and (1 + 1) & 1 = 0.
                        app.selAsk = (app.selAsk + 1) & 1;
                    }
                }
                //キー発行後
                else if (app.selItm == 2 || app.selItm == 3 || app.selItm == 4)
                {
                    // select_shop_item owns stages 2, 3 and 4 of the purchase. Stage 1 is reached
                    // only when that function sets selItm to 1.
                    select_shop_item(app, 9);
                }
                //外部記録成功
                else if (app.selItm == 5)
                {
                    if ((app.joyTrg & _KEY_DIR_SOFT1) != 0) akey = 2;
                    //左右
                    if ((app.joyCnt & 1225) == 0 &&
                         akey == 0 &&
                         (app.joyTrg & 49152) != 0)
                    {
                        sel = get_sc_key_idx(app.joyTrg & 49152);
                        if (app.selAsk != sel)
                        {
                            app.selAsk = sel;
                            snd_req_sub(app, KEY_DIR_8, 1);
                        }
                        else akey = 1;
                    }
                    //確認selItm?
                    if ((app.joyTrg & _KEY_DIR_SELECT) != 0 || akey != 0)
                    {
                        //戻る
                        if (akey == 2)
                        {
                            app.selAsk = 1;
                            snd_req_sub(app, KEY_DIR_9, 1);
                        }
                        else
                        {
                            snd_req_sub(app, KEY_DIR_9, 1);
                        }
                        //戻らない
                        if (app.selAsk == 0)
                        {
                            //主メニュー；FAP記録画面
                            kakin_menu_save_init(app, 3);
                        }
                        else
                        {
                            // Choosing the second option at stage 5 abandons the purchase. The
                            // stored point value and all 2000 scr_flg entries are set back to the
                            // stage-0 snapshot, and the failure notice (stage 6) is shown. For
                            // example, if 500 was held before buying and 300 after, 500 is written
                            // back.
                            app.selItm = 6;
                            // sint_set writes keep_kakin_point back into kakin_hensu through the
                            // same accessor pair used for reading, so the value round-trips in the
                            // format sint_get expects.
                            sint_set(app, app.kakin_hensu, 0, app.keep_kakin_point);
                            //予備退避
                            for (i = 0; i < 2000; i++)
                            {
                                app.scr_flg[i] = app.mem_flg_btl[i];
                            }
                            // have_item_list_reset runs after the flags are restored, so the
                            // rebuilt list reflects the restored state rather than the purchase.
                            have_item_list_reset(app);
                        }
                    }
                    else if ((app.joyTrg & 9) != 0)
                    {
                        snd_req_sub(app, KEY_DIR_8, 1);
                        app.selAsk = (app.selAsk + 1) & 1;
                    }
                }
                //外部記録失敗
                else if (app.selItm == 6)
                {
                    // Stage 6 closes on any key in mask 17664 and goes back to the top menu with
                    // kakin_sel_ctrl_init, the same way as the no-change case of stage 1.
                    if ((app.joyTrg & 17664) != 0)
                    {
                        if ((app.joyTrg & _KEY_DIR_SOFT1) != 0)
                        {
                            snd_req_sub(app, KEY_DIR_9, 1);
                        }
                        else
                        {
                            snd_req_sub(app, KEY_DIR_9, 1);
                        }
                        app.sftKeyChg = 4;
                        app.selSys = 0;
                        app.menu_title = "ＳＨＯＰ";
                        kakin_sel_ctrl_init(app, app.selGrp);
                    }
                }
            }
            //課金ガチャ
            //------------------------------
            //１タイプ
            //武器の塔
            else if (app.selGrp == 1)
            {
                //ガチャ対象を１回と１０回の状態で切り替える
                if (app.selItm == 8)
                {
                    // Stage 8 switches kakin_gatya_mode between 0 and 1 with the two touch
                    // buttons. Touching the current one confirms and moves to stage 0.
                    if ((app.joyCnt & 1225) == 0 &&
                         (app.joyTrg & 49152) != 0)
                    {
                        sel = get_sc_key_idx(app.joyTrg & 49152);
                        if (app.kakin_gatya_mode != sel)
                        {
                            app.kakin_gatya_mode = (byte)sel;
                            snd_req_sub(app, KEY_DIR_8, 1);
                        }
                        else akey = 1;
                    }
                    if ((app.joyTrg & _KEY_DIR_SOFT1) != 0)
                    {
                        snd_req_sub(app, KEY_DIR_9, 1);
                        app.selSys = 0;
                        app.menu_title = "ＳＨＯＰ";
                        app.sftKeyChg = 4;
                        kakin_sel_ctrl_init(app, app.selGrp);
                    }
                    else if ((app.joyTrg & _KEY_DIR_SELECT) != 0 || akey != 0)
                    {
                        snd_req_sub(app, KEY_DIR_9, 1);
                        app.selItm = 0;
                        app.selAsk = 0;
                    }
                    else if ((app.joyCnt & 9) != 0)
                    {
                        // This toggle checks joyCnt rather than joyTrg, so it flips the mode on
                        // every frame in which a bit of mask 9 is set in joyCnt.
                        snd_req_sub(app, KEY_DIR_8, 1);
                        app.kakin_gatya_mode = (byte)((app.kakin_gatya_mode + 1) & 1);
                    }
                }
                //確認selItm or 無料ガチャ
                else if (app.selItm == 1 || app.selItm == 7)
                {
                    //無料ガチャ開始に設定
                    if (app.selItm == 7)
                    {
                        // Stage 7 is turned into stage 1 within the same frame. Only a mode-0 draw
                        // with kakin_gatya_flg 2 first copies kakin_gatya_level into selOpt, so
                        // the price and table index follow the level.
                        if (app.kakin_gatya_mode == 0 &&
                            app.kakin_gatya_flg == 2)
                        {
                            //武器１種の場合は内容インデックスを変更
                            app.selOpt = app.kakin_gatya_level;
                        }
                        //開始ボタン設定に
                        app.selItm = 1;
                    }

                    // While genFlg is 0, stage 1 ignores every input. The list screen sets genFlg
                    // to 1 when it opens this stage with the start button focused (selEqu 1).
                    if (app.genFlg == 0)
                    {
                    	//何もしなくていい
                    }
                    else
                    {
                        //左右
                        if ((app.joyCnt & 1225) == 0 &&
                             (app.joyTrg & 114688) != 0)
                        {
                            // Touch buttons in mask 114688 set selEqu directly and always confirm,
                            // even when the index does not change.
                            app.selEqu = get_sc_key_idx(app.joyTrg & 114688);
                            akey = 1;
                        }
                        //確認selItm?
                        if ((app.joyTrg & _KEY_DIR_SOFT1) != 0)
                        {
                            snd_req_sub(app, KEY_DIR_9, 1);
                            app.genFlg = 0;                                             //他に移れるようにする
                            app.selEqu = 0;                                             //先頭を選択している状態に戻し
                            app.selItm = 0;                                             //初期画面へ
                        }
                        else if ((app.joyTrg & _KEY_DIR_SELECT) != 0 || akey != 0)
                        {
                            snd_req_sub(app, KEY_DIR_9, 1);
                            app.genFlg = 0;                                             //他に移れるようにする
                            // selEqu 0 is the cancel button and goes back to the list. Any other
                            // value starts the draw.
                            if (app.selEqu == 0)
                            {
                                app.selEqu = 0;                                         //先頭を選択している状態に戻し
                                app.selItm = 0;                                         //初期画面へ
                            }
                            else if (app.selEqu >= 1)                                      //ｘｙガチャ開始
                            {
                                flg = 0;
                                if (flg == 0)
                                {
                                    // kakin_gatya_flg 1 and event draws go straight to the effect
                                    // screen (stage 10). Other draws first pass the extra
                                    // confirmation at stage 9, and choosing button 2 turns on the
                                    // eleven-draw before selEqu is reset to 1.
                                    if (app.kakin_gatya_flg == 1 ||
                                        app.gatya_event_flg != 0)
                                    {
                                        app.genCnt = 0;
                                        app.selItm = 10;                                //光エフェクト表示へ
                                        draw_2d_req_init(app);
                                        // Effect 255 is requested at the screen center plus the
                                        // screen offset, and req_efe_idx is raised so that stage
                                        // 10 waits for the player. Stage 10 destroys the
                                        // "ef255(Clone)" object that this request creates.
                                        draw_2d_req(app, 255, 480 + screen_ofx, 320 + screen_ofy);
                                        req_efe_idx++;                                    //得たアイテム表示用エフェクトをリクエストでセット
                                    }
                                    else
                                    {
                                        app.selItm = 9;                                 //おぼろげな光確認画面へ
                                        if (app.selEqu == 2)
                                        {
                                            app.gatya_renzoku_flg = 1;                  //連続ガチャ開始
                                        }
                                        app.selEqu = 1;
                                    }
                                }
                            }
                        }
                        else if ((app.joyCnt & 128) != 0)
                        {
                            snd_req_sub(app, KEY_DIR_8, 1);
                            // The cursor wraps upward. With kakin_gatya_flg 1 or an event there
                            // are two buttons, so 0 goes to 1; otherwise there are three, so 0
                            // goes to 2.
                            app.selEqu--;
                            if (app.selEqu < 0)
                            {
                                if (app.kakin_gatya_flg == 1 ||
                                    app.gatya_event_flg != 0)
                                {
                                    app.selEqu = 1;
                                }
                                else
                                {
                                    app.selEqu = 2;
                                }
                            }
                        }
                        else if ((app.joyCnt & 64) != 0)
                        {
                            snd_req_sub(app, KEY_DIR_8, 1);
                            // The cursor wraps downward with the same limit idx: with
                            // kakin_gatya_flg 2 and no event, 2 + 1 = 3 is above 2 and becomes 0.
                            app.selEqu++;
                            if (app.kakin_gatya_flg == 1 ||
                                app.gatya_event_flg != 0)
                            {
                                idx = 1;
                            }
                            else
                            {
                                idx = 2;
                            }
                            if (app.selEqu > idx) app.selEqu = 0;
                        }
                    }
                }
                //おぼろげな光確認画面
                else if (app.selItm == 9)
                {
                    // Stage 9 is a yes/no screen. Only selEqu 1 starts the effect, and any other
                    // confirm, or the back key, sets flg and cancels.
                    if ((app.joyCnt & 1225) == 0 &&
                         (app.joyTrg & 49152) != 0)
                    {
                        app.selEqu = get_sc_key_idx(app.joyTrg & 49152);
                        akey = 1;
                    }
                    flg = 0;
                    if ((app.joyTrg & _KEY_DIR_SOFT1) != 0)
                    {
                        snd_req_sub(app, KEY_DIR_9, 1);
                        flg = 1;                                                                //他に移れるようにする
                    }
                    else if ((app.joyTrg & _KEY_DIR_SELECT) != 0 || akey != 0)
                    {
                        snd_req_sub(app, KEY_DIR_9, 1);
                        if (app.selEqu == 1)
                        {
                            app.genCnt = 0;
                            app.selItm = 10;                                //光エフェクト表示へ
                            draw_2d_req_init(app);
                            draw_2d_req(app, 255, 480 + screen_ofx, 320 + screen_ofy);
                            req_efe_idx++;                                    //得たアイテム表示用エフェクトをリクエストでセット
                        }
                        else flg = 1;                                                           //他に移れるようにする
                    }
                    else if ((app.joyCnt & 192) != 0)
                    {
                        snd_req_sub(app, KEY_DIR_8, 1);
                        app.selEqu = (app.selEqu + 1) & 1;                              //左右交互
                    }
                    // Cancelling also clears gatya_renzoku_flg, so an eleven-draw chosen at stage
                    // 1 or at the list does not carry over to the next attempt.
                    if (flg != 0)
                    {
                        app.gatya_renzoku_flg = 0;
                        app.genFlg = 0;                                                 //他に移れるようにする
                        app.selEqu = 0;                                                 //先頭を選択している状態に戻し
                        app.selItm = 0;                                                 //初期画面へ
                    }
                }
                //実行確認画面
                else if (app.selItm == 6)
                {
                    // Stage 6 follows a result that left no room. genCnt was set to 5, so the
                    // first five calls only count down, and keys in mask 17664 are read from the
                    // sixth call on. That frame gap keeps the key that showed the result from
                    // closing this notice at once.
                    if (app.genCnt > 0) app.genCnt--;
                    //決定or戻る
                    else if ((app.joyTrg & 17664) != 0)
                    {
                        snd_req_sub(app, KEY_DIR_9, 1);
                        app.selItm = 0;
                        app.kakin_gatya_flg = 1;
                        app.genFlg = 0;                                                 //他に移れるようにする
                        app.selEqu = 0;                                                 //先頭を選択している状態に戻し
                    }
                }
                //独自なエリアの出力
                else if (app.selItm == 4)
                {
                    // Stage 4 is the detail list. Its page count is mnuMax, which is set when the
                    // list opens and reset whenever the sub-category changes.
                    page_max = app.mnuMax;
                    cat = 1;
                    // menu_flick_chk returns 0 when no flick is in progress, and then a tap on a
                    // page button is checked. A return of 2 sends the view to the first page and 3
                    // to the last. Any nonzero value skips the key handling below for this frame.
                    flg = menu_flick_chk(app, app.itemIdxSta, page_max - 1);
                    if (flg == 0)
                    {
                        // page_window_touch_ctrl returns a 1-based page number. For example, a
                        // return of 2 while on page 0 flicks to page 1, while tapping the page
                        // already shown only resets the touch state.
                        flg = page_window_touch_ctrl(app, 480, KEY_DIR_9, KEY_DIR_14, KEY_DIR_22, page_max, app.itemIdxSta);
                        if (flg > 0)
                        {
                            if (flg - 1 != app.itemIdxSta)
                            {
                                snd_req_sub(app, KEY_DIR_9, 1);
                                menu_flick_set(app, flg - 1, app.itemIdxSta, 1, 0);
                            }
                            else
                            {
                                page_window_touch_init(app);
                            }
                        }
                    }
                    else if (flg == 2)
                    {
                        menu_flick_set(app, 0, app.itemIdxSta, 1, 1);
                    }
                    else if (flg == 3)
                    {
                        menu_flick_set(app, page_max - 1, app.itemIdxSta, 1, 1);
                    }
                    if (flg == 0)
                    {
                        sel = app.selOdr;
                        // The sub-category index selOdr is saved in sel first, so that a touch
                        // that changes it rebuilds the list further down in this frame.
                        if ((app.joyCnt & 1225) == 0 && (app.joyTrg & 507904) != 0)
                        {
                            app.selOdr = get_sc_key_idx(app.joyTrg & 507904);
                        }
                        if ((app.joyTrg & _KEY_DIR_SOFT1) != 0)
                        {
                            snd_req_sub(app, KEY_DIR_9, 1);
                            // The back key restores the list screen. selAsk comes from selSubMnu,
                            // and itemIdxSta comes from selEqu, which held the list page when this
                            // detail list was opened.
                            app.selItm = 0;
                            app.kakin_gatya_flg = 1;
                            app.selAsk = app.selSubMnu;
                            app.itemIdxSta = app.selEqu;
                        }
                        else if (page_max > 1)
                        {
                            // The up and down keys act only when there is more than one page.
                            // Inside the range they start a slide by setting menu_pos_spd_x to 1
                            // or -1; at either end they jump to the opposite end instead.
                            if ((app.joyCnt & 128) != 0 || (app.joyTrg & _KEY_DIR_SC_UP) != 0)
                            {
                                snd_req_sub(app, KEY_DIR_8, 1);
                                if (app.itemIdxSta > 0)                    //上に項目がある
                                {
                                    app.menu_pos_add_x = 0;               //移動開始用ワークをリセットして
                                    app.menu_pos_spd_x = 1;               //指定方向に移動させる
                                }
                                else
                                {
                                    menu_flick_set(app, page_max - 1, app.itemIdxSta, 1, 1);              //表示位置を逆へ
                                }
                            }
                            else if ((app.joyCnt & 64) != 0 || (app.joyTrg & _KEY_DIR_SC_DN) != 0)
                            {
                                snd_req_sub(app, KEY_DIR_8, 1);
                                if (app.itemIdxSta < page_max - 1)     //下に項目がある
                                {
                                    app.menu_pos_add_x = 0;               //移動開始用ワークをリセットして
                                    app.menu_pos_spd_x = -1;              //指定方向に移動させる
                                }
                                else
                                {
                                    menu_flick_set(app, 0, app.itemIdxSta, 1, 1);              //表示位置を逆へ
                                }
                            }
                        }
                        //種類が切り替わったら一覧を作り直す
                        if (sel != app.selOdr)
                        {
                            snd_req_sub(app, KEY_DIR_8, 1);
                            // The table row follows the category of the saved page. Category 0
                            // uses kakin_gatya_level + 1, category 1 uses row 1, and anything else
                            // uses row 0. For example, level 2 in category 0 reads row 3.
                            if (gatya_category_tbl[cat, app.selEqu] == 0)
                            {
                                app.selOpt = app.kakin_gatya_level + 1;
                            }
                            else if (gatya_category_tbl[cat, app.selEqu] == 1)
                            {
                                app.selOpt = 1;
                            }
                            else
                            {
                                app.selOpt = 0;
                            }
                            ofs = app.selOdr;
                            app.have_item_list_max = 0;
                            app.mnuMax = 0;
                            // All KEY_DIR_2 counters are zeroed first, so a sub-category with
                            // fewer groups leaves no stale counts from the previous one.
                            for (i = 0; i < KEY_DIR_2; i++) app.shop_price_list[i] = 0;
                            // Categories 0 and 2 copy each group of gatya_item_tbl into
                            // have_item_list. The entries of group i start at have_item_list_max,
                            // and shop_price_list[i] ends up holding that group's entry count.
                            if (gatya_category_tbl[cat, app.selEqu] == 0 || gatya_category_tbl[cat, app.selEqu] == 2)
                            {
                                for (i = 0; i < gatya_item_tbl[app.selOpt][ofs].Length; i++)
                                {
                                    point = 0;
                                    for (j = 0; j < gatya_item_tbl[app.selOpt][ofs][i].Length; j++)
                                    {
                                        app.have_item_list[app.have_item_list_max + point] = gatya_item_tbl[app.selOpt][ofs][i][j];
                                        app.shop_price_list[i] = app.shop_price_list[i] + 1;
                                        point++;
                                    }
                                    // After each group, have_item_list_max jumps to a fixed stride
                                    // of (i + 1) * KEY_DIR_6, so group i always starts at slot i *
                                    // KEY_DIR_6 however many entries the previous group had. A
                                    // group longer than KEY_DIR_6 would run into the next one.
                                    app.have_item_list_max = (short)((i + 1) * KEY_DIR_6);                       //リストの項目数確定
                                    // Only groups whose gatya_rare_tbl[0] entry is positive add a
                                    // page, so mnuMax can be smaller than the number of groups
                                    // that were copied.
                                    if (gatya_rare_tbl[0][app.selOpt][i] > 0)
                                    {
                                        app.mnuMax++;
                                    }
                                }
                            }
                            else
                            {
                                // Category 1 copies gatya_seed_item_tbl into blocks of 7 slots:
                                // each row i of block k fills one block, have_item_list_max counts
                                // the blocks, and ofs moves to the start of the next block.
                                ofs = 0;
                                for (k = 0; k < gatya_seed_item_tbl[app.selOpt].Length; k++)
                                {
                                    point = 0;
                                    for (i = 0; i < gatya_seed_item_tbl[app.selOpt][k].Length; i++)
                                    {
                                        for (j = 0; j < gatya_seed_item_tbl[app.selOpt][k][i].Length; j++)
                                        {
                                            app.have_item_list[ofs + j] = gatya_seed_item_tbl[app.selOpt][k][i][j];
                                        }
                                        //７個未満の場合は、７個目のＩＤまで−１を詰める
                                        for (; j < 7; j++)
                                        {
                                            // Short rows are padded with -1 up to 7 slots. For
                                            // example, a row with 4 ids fills slots 0 to 3 with
                                            // ids and 4 to 6 with -1, and the next row starts at
                                            // slot 7. A row longer than 7 would spill into the
                                            // following block.
                                            app.have_item_list[ofs + j] = -1;
                                        }
                                        //詰めたブロック分を加算
                                        app.have_item_list_max++;
                                        ofs = app.have_item_list_max * 7;
                                        point++;
                                    }
                                    // shop_price_list[k] gets the row count of block k, and a page
                                    // is added, only when gatya_rare_tbl[3] is positive for that
                                    // block. Otherwise the block is still copied but gets no page
                                    // and no count.
                                    if (gatya_rare_tbl[3][app.selOpt][k] > 0)   //０食べられない・・以外なら
                                    {
                                        app.shop_price_list[k] = point;
                                        app.mnuMax++;
                                    }
                                }
                            }
                            // The page count may have changed, so the flick and page-touch state
                            // are reset to match the rebuilt list.
                            menu_flick_init(app);
                            page_window_touch_init(app);
                        }
                    }
                    // menu_flick_ctrl advances any slide in progress through the ref to
                    // itemIdxSta. When it reports a finished move and menu_flick_jump_idx is set,
                    // the page jumps there, and the field is set back to -1 so that the jump
                    // happens only once.
                    flg = menu_flick_ctrl(app, ref app.itemIdxSta, 1);
                    if (flg != 0 && app.menu_flick_jump_idx >= 0)
                    {
                        app.itemIdxSta = app.menu_flick_jump_idx;
                        app.menu_flick_jump_idx = -1;
                    }
                }
                //ガチャ詳細画面
                else if (app.selItm == 3)
                {
                    // Stage 3 is the plain detail screen. Only the back key does anything, and it
                    // returns to the list with kakin_gatya_flg reset to 1.
                    if ((app.joyTrg & _KEY_DIR_SOFT1) != 0)
                    {
                        snd_req_sub(app, KEY_DIR_9, 1);
                        app.selItm = 0;
                        app.kakin_gatya_flg = 1;
                    }
                }
                //光エフェクト表示
                else if (app.selItm == 10)
                {
                    flg = 0;
                    // When no effect is pending (req_efe_idx 0), the stage ends in the same frame.
                    // Otherwise it waits for a key in mask 263424.
                    if (req_efe_idx != 0)
                    {
                        if ((app.joyTrg & 263424) != 0)
                        {
                            snd_req_sub(app, KEY_DIR_9, 1);
                            draw_2d_req_init(app);
                            // Objects created by Instantiate carry a "(Clone)" suffix on their
                            // names. GameObject.Find returns one active match at most, so only a
                            // single copy of the effect is destroyed.
                            GameObject req_efe = GameObject.Find("ef255(Clone)");
                            if (req_efe != null)
                            {
                                GameObject.Destroy(req_efe); //リクエストで生成されたエフェクトは、消去する
                            }
                            req_efe_idx = 0;                       //画面表示終了
                            req_efe_idx2 = 0;                      //エフェクト回転カウント初期化
                            req_efe = null;
                            flg = 1;                               //終了判定
                        }
                    }
                    else flg = 1;                                  //終了判定

                    if (flg != 0)
                    {
                        app.selItm = 5;
                        app.genCnt = 0;
                        app.selEqu = 0;
                        // The draw itself happens only here, after the effect has been dismissed.
                        // gatya_play returns the rarity and writes its result index to selUse, and
                        // stage 5 starts with genCnt 0 to wait for the result effect.
                        app.gatya_rare = gatya_play(app, app.kakin_gatya_flg, out app.selUse, false);
                    }
                }
                //出力
                else if (app.selItm == 5)
                {
                    //演出表示終了待ち
                    if (app.genCnt == 0)
                    {
                        // With genCnt 0, stage 5 waits for the result effect to be dismissed. The
                        // result text is built in the same frame in which genCnt becomes 1.
                        if (req_efe_idx != 0)
                        {
                            if ((app.joyTrg & 263424) != 0)
                            {
                                snd_req_sub(app, KEY_DIR_9, 1);

                                //演出終了
                                draw_2d_req_init(app);
                                // The effect names to remove are picked by kakin_gatya_mode and by
                                // gatya_rare plus idx. The two mode rows hold the same names, so
                                // in practice only the rarity and kakin_gatya_flg decide which
                                // pair is destroyed.
                                string[][][] list_tbl = {
                                    new string[][] {
                                        new string[]{"ef256","ef261",},        //FAP：武
                                        new string[]{"ef257","ef262",},        //無料：武
                                        new string[]{"ef258","ef263",},        //無料：[聖]
                                        new string[]{"ef259","ef264",},        //無料：[封]
                                        new string[]{"ef260","ef265",}         //無料：システム
                                    },
                                    new string[][] {
                                        new string[]{"ef256","ef261",},        //FAP：武
                                        new string[]{"ef257","ef262",},        //無料：武
                                        new string[]{"ef258","ef263",},        //無料：[聖]
                                        new string[]{"ef259","ef264",},        //無料：[封]
                                        new string[]{"ef260","ef265",}         //無料：システム
                                    }
                                };
                                idx = 0;
                                // idx shifts the row by one for every flag other than 1. For
                                // example, kakin_gatya_flg 2 with gatya_rare 1 reads row 2, which
                                // is "ef258" and "ef263". gatya_rare + idx must stay within 0 to
                                // 4, or the lookup throws.
                                if (app.kakin_gatya_flg != 1)
                                {
                                    idx = 1;
                                }

                                GameObject req_efe;
                                for (i = 0; i < list_tbl[app.kakin_gatya_mode][app.gatya_rare + idx].Length; i++)
                                {
                                    req_efe = GameObject.Find(list_tbl[app.kakin_gatya_mode][app.gatya_rare + idx][i] + "(Clone)");
                                    if (req_efe != null)
                                    {
                                        GameObject.Destroy(req_efe);       //リクエストで生成されたエフェクトは、消去する
                                    }
                                }
                                req_efe_idx = 0;                           //画面表示終了
                                req_efe_idx2 = 0;                          //エフェクト回転カウント初期化
                                req_efe = null;
                                // genCnt 1 marks the result as shown. When no effect was pending,
                                // the else branch below does the same thing at once, so the text
                                // is built in the same frame.
                                app.genCnt = 1;
                            }
                        }
                        else
                        {
                            app.genCnt = 1;
                        }
                        //ガチャ結果の生成を表示
                        if (app.genCnt == 1)
                        {
                            //武器
                            if (app.kakin_gatya_mode == 0)
                            {
                                if (app.gatya_renzoku_flg != 0)
                                {
                                    // For an eleven-draw, the weapon comes from scr_hensu[1700 +
                                    // selUse]: the low byte plus 100 is the weapon id and the next
                                    // byte is the second parameter. For example, 0x0203 gives 103
                                    // and 2. Those two values drive the name, the slot count and
                                    // the attack value shown.
                                    tikara = (short)(app.scr_hensu[1700 + app.selUse] & 0xff) + 100;     //何で撃たれた武器か
                                    kakin = (short)((app.scr_hensu[1700 + app.selUse] >> 8) & 0xff); //何に吸われた武器か。０カス１魔王２闇
                                    app.code_put_work_str[0] = string.Format("{0}を手に入れました！攻撃値{1}", get_wep_name_code(app, tikara, get_wep_param(app, kakin, 1),
                                                           get_wep_slot_num(app, kakin), 0), get_str_large_num(app,
                                                        get_wep_atk(app, tikara, kakin, 3, 0), 1));
                                }
                                else
                                {
                                    // A single draw reads generate_data: [0] is the weapon id, [1]
                                    // a value that is also added to the attack, and [2] a third
                                    // name parameter. The attack shown is generate_data[1] +
                                    // wep_str_tbl[generate_data[0] - 100], so an id below 100
                                    // would index out of range.
                                    app.code_put_work_str[0] = string.Format("{0}を手に入れました！攻撃値{1}", get_wep_name_code(app, app.generate_data[0], app.generate_data[1],
                                        app.generate_data[2], 0), get_str_large_num(app, app.generate_data[1] + wep_str_tbl[app.generate_data[0] - 100], 1));
                                }
                            }
                            else
                            {
                                //課金ガチャのみ
                                point = 0;
                                if (app.gatya_renzoku_flg != 0)
                                {
                                    // For an eleven-draw of items, the count for result selUse is
                                    // copied into generate_data[0]. Each name comes from
                                    // renzoku_item_no_save, and each amount is stored at
                                    // generate_data[3 + i * 2], the same layout a single draw
                                    // uses.
                                    app.generate_data[0] = (short)app.renzoku_wep_idx_save[app.selUse];          //連続ガチャ結果の個数を取得
                                    for (i = 0; i < app.generate_data[0]; i++)
                                    {
                                        app.code_put_work_str[i] = item_nam_tbl[app.renzoku_item_no_save[app.selUse, i]];
                                        app.generate_data[3 + i * 2] = app.renzoku_item_num_save[app.selUse, i];
                                    }
                                }
                                else
                                {
                                    for (i = 0; i < app.generate_data[0]; i++)
                                    {
                                        // A single item draw already holds its results in
                                        // generate_data: [0] is the count and pair i sits at 2 + i
                                        // * 2 (item id) and 3 + i * 2 (amount). For example, the
                                        // second result's id is at index 4 and its amount at 5.
                                        app.code_put_work_str[i] = item_nam_tbl[app.generate_data[2 + i * 2]];
                                    }
                                }
                            }
                        }
                    }
                    //ガチャ結果リザルト表示後
                    else if (app.genCnt == 1)
                    {
                        //決定確認
                        if ((app.joyTrg & 17664) != 0)
                        {
                            snd_req_sub(app, KEY_DIR_9, 1);
                            //連続ガチャ処理中
                            flg = 0;
                            // While an eleven-draw is still running and gatya_renzoku_idx is below
                            // 11, a key loads the next stored result, returns to the effect wait
                            // (genCnt 0) and increments the index. Once it reaches 11, the closing
                            // logic below runs instead.
                            if (app.gatya_renzoku_flg != 0 && app.gatya_renzoku_idx < 11)   //順番にガチャ
                            {
                                app.selItm = 5;
                                app.genFlg = 0;                                 //他に移れるようにする
                                app.genCnt = 0;                                 //演出表示終了待ち
                                app.selEqu = 0;                                 //先頭を選択している状態に戻し
                                //--------------
                                //次データ
                                //--------------
                                if (app.kakin_gatya_mode == 0)
                                {
                                    app.gatya_rare = app.renzoku_wep_rare_save[app.gatya_renzoku_idx];
                                    // For weapons, selUse becomes the stored result index, which
                                    // then selects scr_hensu[1700 + selUse]. For items, selUse is
                                    // the draw position itself, and it indexes the renzoku_item_*
                                    // rows.
                                    app.selUse = app.renzoku_wep_idx_save[app.gatya_renzoku_idx];
                                    draw_2d_req_init(app);
                                    if (app.kakin_gatya_flg == 1)
                                    {
                                        // The rarity effect id follows the same rule as list_tbl:
                                        // 5163 + gatya_rare for kakin_gatya_flg 1 and one higher
                                        // otherwise. For example, rarity 2 gives 5165 or 5166.
                                        draw_2d_req(app, 5163 + app.gatya_rare, 480 + screen_ofx, 320 + screen_ofy);
                                    }
                                    else
                                    {
                                        draw_2d_req(app, 5163 + app.gatya_rare + 1, 480 + screen_ofx, 320 + screen_ofy);//レアリティ演出(「枝」「稲」「光」「闇」まったりタイ)を入れる
                                    }
                                    //--------------
                                    //武器
                                    //--------------
                                    tikara = (short)(app.scr_hensu[1700 + app.selUse] & 0xff) + 100;    //何で撃たれた武器か
                                    kakin = (short)((app.scr_hensu[1700 + app.selUse] >> 8) & 0xff);    //何に吸われた武器か。０カス１魔王２闇
                                    app.code_put_work_str[0] = string.Format("{0}を手に入れました！攻撃値{1}", get_wep_name_code(app, tikara, get_wep_param(app, kakin, 1),
                                                           get_wep_slot_num(app, kakin), 0), get_str_large_num(app,
                                                        get_wep_atk(app, tikara, kakin, 3, 0), 1));
                                }
                                else
                                {
                                    //--------------
                                    //次データ
                                    //--------------
                                    app.gatya_rare = app.renzoku_wep_rare_save[app.gatya_renzoku_idx];
                                    app.selUse = app.gatya_renzoku_idx;
                                    draw_2d_req_init(app);
                                    if (app.kakin_gatya_flg == 1)
                                    {
                                        draw_2d_req(app, 5163 + app.gatya_rare, 480 + screen_ofx, 320 + screen_ofy);
                                    }
                                    else
                                    {
                                        draw_2d_req(app, 5163 + app.gatya_rare + 1, 480 + screen_ofx, 320 + screen_ofy);//レアリティ演出(「枝」「稲」「光」「闇」まったりタイ)を入れる
                                    }
                                }
                                flg = 1;
                                app.gatya_renzoku_idx++;
                            }
                            //チュートリアルから一度きり。４０を獲得
                            if (flg == 0)
                            {
                                // An event draw ends the whole shop. The continuation flags are
                                // cleared, scr_hensu 276/277 are set for the map, and the cptDrw
                                // bit set on every call is removed. This is the only place where
                                // that bit is cleared.
                                if (app.gatya_event_flg != 0)
                                {
                                    app.selSys = 0;
                                    app.kakin_gatya_flg = 0;                    //課金ガチャ画面を消すため継続判定をオフに
                                    app.kakin_shop_flg = 0;                     //課金画面を消すため継続判定をオフに
                                    app.gatya_event_flg = 0;                    //イベントガチャ終了
                                    app.genFlg = 0;                                 //他に移れるようにする
                                    app.scr_hensu[276] = 1;                     //大陸地図を表示する
                                    app.scr_hensu[277] = 0;                     //ストーリー状態初期化
                                    app.cptDrw &= ~67108864;                     //フラグを落として全要素出力を復旧
                                    app.not_flip_cnt = 1;
                                }
                                else
                                {
                                    //空の場合は消す、武器
                                    if (app.kakin_gatya_mode == 0)
                                    {
                                        // When the weapon count is already at the limit after the
                                        // draw, the no-room notice (stage 6) is shown with a
                                        // five-frame wait. Otherwise genCnt 2 opens the follow-up
                                        // choice with button 1 preselected.
                                        if (get_have_wep_num(app) >= get_now_wep_have_max(app))
                                        {
                                            app.selItm = 6;
                                            app.genFlg = 1;             //他に移れないように保存確認状態に移る
                                            app.genCnt = 5;
                                            app.sftKeyChg = 3;          //キーチェンジ中
                                        }
                                        else
                                        {
                                            app.genCnt = 2;                  //実行メニューに進む
                                            app.selPos = 1;                  //とどける
                                        }
                                    }
                                    else
                                    {
                                        //空の場合は消す、キーアイテム
                                        point = get_have_seed_max(app, app.kakin_gatya_flg - 1, 1);
                                        // A nonzero result from get_have_seed_max (flag 1 passes 0
                                        // and flag 2 passes 1) means some item would not fit. This
                                        // leads to the same notice as a full weapon inventory.
                                        if (point != 0)
                                        {
                                            app.selItm = 6;
                                            app.genFlg = 1;             //他に移れないように保存確認状態に移る
                                            app.genCnt = 5;
                                            app.sftKeyChg = 3;          //キーチェンジ中
                                        }
                                        else
                                        {
                                            app.genCnt = 2;                  //実行メニューに進む
                                            app.selPos = 1;                  //とどける
                                        }
                                    }
                                    //レア９以上を獲得した場合にｔｗｉｔｔｅｒ投稿誘導
                                    if (app.gatya_renzoku_flg == 0)      //単発ガチャ中
                                    {
                                        // After a single draw, twitter_req is requested only for
                                        // rarity 2 or higher, with 1 + rarity - 2, so rarity 2
                                        // sends 1 and rarity 3 sends 2. After an eleven-draw, any
                                        // nonzero gatya_rare_cnt sends 3.
                                        if (app.gatya_rare >= 2)
                                        {
                                            twitter_req(app, 1 + app.gatya_rare - 2);
                                        }
                                    }
                                    else
                                    {
                                        //連続ガチャ時は１回でも９以上を獲得したら最後に判定する
                                        if (app.gatya_rare_cnt > 0)
                                        {
                                            twitter_req(app, 1 + 2);
                                        }
                                    }
                                }
                            }
                        }
                    }
                    else
                    {
                        if ((app.joyCnt & 1225) == 0 &&
                             (app.joyTrg & 49152) != 0)
                        {
                            // genCnt 2 is the follow-up choice. selPos 1 draws again under the
                            // same settings, and 0 or the back key leaves to the list.
                            app.selPos = (short)get_sc_key_idx(app.joyTrg & 49152);
                            akey = 1;
                        }
                        //決定
                        if ((app.joyTrg & 1280) != 0 || akey != 0)
                        {
                            // The mask 1280 includes the back key as well as confirm. The repeat
                            // runs only when _KEY_DIR_SOFT1 is clear and selPos is 1; every other
                            // press leaves.
                            snd_req_sub(app, KEY_DIR_9, 1);
                            //戻る約束
                            if ((app.joyTrg & _KEY_DIR_SOFT1) == 0 && app.selPos == 1)
                            {
                                //連続ガチャ可能
                                if (app.gatya_renzoku_flg != 0)
                                {
                                    //武器の塔
                                    if (app.kakin_gatya_mode == 0)
                                    {
                                        //回数の右にＤＴ表示
                                        if (app.kakin_gatya_flg == 1 && get_have_item_num(app, 599, 0) - gatya_10_price_tbl[0] < 0)
                                        {
                                            // The ticket test subtracts the eleven-draw price from
                                            // the count of item 599. For example, with a price of
                                            // 10 and 9 tickets, 9 - 10 = -1 refuses the draw. The
                                            // test applies only to kakin_gatya_flg 1.
                                            app.dialogFlg = 4;                                                              //４回ＤＴなし
                                            dialog(app, "ドリームチケットが足りません！");
                                            app.not_flip_cnt = 1;                            //選択しなおしカウント
                                        }
                                        else if (get_have_wep_num(app) + 11 > get_now_wep_have_max(app))
                                        {
                                            // Room is checked for all 11 weapons up front. For
                                            // example, 90 held against a limit of 100 gives 101 >
                                            // 100, so the draw is refused even though 10 slots are
                                            // free.
                                            app.dialogFlg = 4;                                                              //１１回武器あふれ
                                            dialog(app, "武器が持ちきれません！");
                                            app.not_flip_cnt = 1;                            //選択しなおしカウント
                                        }
                                        //回数の右にＦＡＰ表示
                                        else if (app.kakin_gatya_flg == 2 && sint_get(app, app.kakin_hensu, 0) < gatya_10_price_tbl[1])
                                        {
                                            app.dialogFlg = 4;                                                              //１１回ＦＡＰなし
                                            app.diaSubStr = string.Format("【武器の塔】{0}回で{1}ＦＡＰ必要です。", get_str_large_num(app, 11, 1), get_str_large_num(app, gatya_10_price_tbl[1], 1));
                                            dialog(app, "ＦＡＰが足りません！");
                                            app.not_flip_cnt = 1;                            //選択しなおしカウント
                                        }
                                        else
                                        {
                                            app.selItm = 5;
                                            app.genFlg = 0;                                 //他に移れるようにする
                                            app.genCnt = 0;                                 //演出表示終了待ち
                                            app.selEqu = 0;                                 //先頭を選択している状態に戻し
                                            // A repeat calls gatya_play directly and skips the
                                            // stage-10 effect screen. The result waits at genCnt 0
                                            // as before.
                                            app.gatya_rare = gatya_play(app, app.kakin_gatya_flg, out app.selUse, false);
                                        }
                                    }
                                    else
                                    {
                                        //アイテムの塔：空の場合は枠オーバー
                                        flg = get_have_seed_max(app, app.kakin_gatya_flg - 1, 11);
                                        // get_have_seed_max packs its answer: the low 16 bits
                                        // index item_nam_tbl for the message, and the bits above
                                        // KEY_DIR_2 hold a count. With a count above 1 the plural
                                        // wording is used.
                                        if (flg != 0)
                                        {
                                            app.dialogFlg = 4;                         //７個アイテム持てない
                                            app.diaSubStr = "可能性があります！";
                                            // Shift binds tighter than &, so this reads (flg >>
                                            // KEY_DIR_2) & 0xffff.
                                            if ((flg >> KEY_DIR_2 & 0xffff) > 1)
                                                dialog(app, item_nam_tbl[flg & 0xffff] + "等が持ちきれなくなる");
                                            else dialog(app, item_nam_tbl[flg & 0xffff] + "が持ちきれなくなる");
                                            app.not_flip_cnt = 1;             //選択しなおしカウント
                                        }
                                        //回数の右にＦＡＰ表示
                                        else if (app.kakin_gatya_flg == 2 && sint_get(app, app.kakin_hensu, 0) < gatya_10_price_tbl[2])
                                        {
                                            app.dialogFlg = 4;                                                              //１１回ＦＡＰなし
                                            app.diaSubStr = string.Format("【結晶石・防具の塔】{0}回で{1}ＦＡＰ必要です。", get_str_large_num(app, 11, 1), get_str_large_num(app, gatya_10_price_tbl[2], 1));
                                            dialog(app, "ＦＡＰが足りません！");
                                            app.not_flip_cnt = 1;                            //選択しなおしカウント
                                        }
                                        else
                                        {
                                            app.selItm = 5;
                                            app.genFlg = 0;                                 //他に移れるようにする
                                            app.genCnt = 0;                                 //演出表示終了待ち
                                            app.selEqu = 0;                                 //先頭を選択している状態に戻し
                                            app.gatya_rare = gatya_play(app, app.kakin_gatya_flg, out app.selUse, false);
                                        }
                                    }
                                }
                                //単発ガチャ
                                else
                                {
                                    if (app.kakin_gatya_mode == 0)
                                    {
                                        //回数の右にガチャ画面でＤＴは要らない。ゆだねる
                                        if (app.kakin_gatya_flg == 1 && get_have_item_num(app, 599, 0) <= 0)
                                        {
                                            app.dialogFlg = 4;                                                              //ドリームチケットなし
                                            dialog(app, "ドリームチケットが足りません！");
                                            app.not_flip_cnt = 1;                            //選択しなおしカウント
                                        }
                                        //回数の右にＦＡＰ表示
                                        else if (app.kakin_gatya_flg == 2 && sint_get(app, app.kakin_hensu, 0) < gatya_price_tbl[app.selOpt])
                                        {
                                            // A single weapon draw is priced from
                                            // gatya_price_tbl[selOpt]. selOpt was set to
                                            // kakin_gatya_level when the draw was chosen, so the
                                            // price follows the level. The item draw always uses
                                            // entry 3.
                                            app.dialogFlg = 4;                                                              //ガチャなし
                                            app.diaSubStr = string.Format("【武器の塔】１回で{0}ＦＡＰ必要です。", get_str_large_num(app, gatya_price_tbl[app.selOpt], 1));
                                            dialog(app, "ＦＡＰが足りません！");
                                            app.not_flip_cnt = 1;                            //選択しなおしカウント
                                        }
                                        else
                                        {
                                            app.selItm = 5;
                                            app.genFlg = 0;                                 //他に移れるようにする
                                            app.genCnt = 0;                                 //演出表示終了待ち
                                            app.selEqu = 0;                                 //先頭を選択している状態に戻し
                                            app.gatya_rare = gatya_play(app, app.kakin_gatya_flg, out app.selUse, false);
                                        }
                                    }
                                    else
                                    {
                                        //アイテムの塔：+状態なら１のみ
                                        if (app.kakin_gatya_flg == 2 && sint_get(app, app.kakin_hensu, 0) < gatya_price_tbl[3])
                                        {
                                            app.dialogFlg = 4;                                                              //ガチャなし
                                            app.diaSubStr = string.Format("【結晶石・防具の塔】１回で{0}ＦＡＰ必要です。", get_str_large_num(app, gatya_price_tbl[3], 1));
                                            dialog(app, "ＦＡＰが足りません！");
                                            app.not_flip_cnt = 1;                            //選択しなおしカウント
                                        }
                                        else
                                        {
                                            app.selItm = 5;
                                            app.genFlg = 0;                                 //他に移れるようにする
                                            app.genCnt = 0;                                 //演出表示終了待ち
                                            app.selEqu = 0;                                 //先頭を選択している状態に戻し
                                            app.gatya_rare = gatya_play(app, app.kakin_gatya_flg, out app.selUse, false);
                                        }
                                    }
                                }

                            }
                            else
                            {
                                // Leaving resets gatya_renzoku_flg, genFlg and selEqu and returns
                                // to the list (selItm 0), while kakin_gatya_flg keeps its value.
                                app.sftKeyChg = 3;                                  //キーチェンジ中
                                app.gatya_renzoku_flg = 0;                          //単発に戻す
                                app.genFlg = 0;                                 //他に移れるようにする
                                app.selEqu = 0;                                 //先頭を選択している状態に戻し
                                app.selItm = 0;                                 //初期画面へ
                            }
                        }
                        else if ((app.joyCnt & 192) != 0)
                        {
                            snd_req_sub(app, KEY_DIR_8, 1);
                            // Keys in mask 192 flip between the two buttons: (1 + 1) & 1 = 0.
                            app.selPos = (short)((app.selPos + 1) & 1);
                        }
                    }
                }
                //２タイプ
                //アイテムの塔
                else
                {
                    //独自なエリアの出力
                    page_max = 3;
                    // Every selItm not handled above, which includes 0 and 2, lands on this list
                    // of three pages. gatya_category_tbl[1, page] gives the category of each page.
                    cat = 1;
                    // During an event draw, flicks and page taps are not processed and flg stays
                    // 0, so the page cannot change while the input below still runs.
                    if (app.gatya_event_flg == 0)
                    {
                        flg = menu_flick_chk(app, app.itemIdxSta, page_max - 1);
                        if (flg == 0)
                        {
                            flg = page_window_touch_ctrl(app, 480, KEY_DIR_9, KEY_DIR_14, KEY_DIR_22, page_max, app.itemIdxSta);
                            if (flg > 0)
                            {
                                if (flg - 1 != app.itemIdxSta)
                                {
                                    snd_req_sub(app, KEY_DIR_9, 1);
                                    menu_flick_set(app, flg - 1, app.itemIdxSta, 1, 0);
                                }
                                else
                                {
                                    page_window_touch_init(app);
                                }
                            }
                        }
                        else if (flg == 2)
                        {
                            menu_flick_set(app, 0, app.itemIdxSta, 1, 1);
                        }
                        else if (flg == 3)
                        {
                            menu_flick_set(app, page_max - 1, app.itemIdxSta, 1, 1);
                        }
                    }
                    else flg = 0;
                    if (flg == 0)
                    {
                        // sel keeps the cursor position from before this frame. The up/down branch
                        // further down compares against it to decide on the sound and the selBtl
                        // reset.
                        sel = app.selCurSubPos;
                        //決定確認
                        if ((app.joyCnt & 1225) == 0 && (app.joyTrg & 507904) != 0)
                        {
                            // Touch index 0 or 1 selects that button, and index 4 is stored as it
                            // is. Indexes 2 and 3 both mean the detail row, with selBtl = idx - 2.
                            // For example, touching index 3 gives selCurSubPos 2 and selBtl 1, and
                            // because akey is set, the detail list (stage 4) opens in the same
                            // frame.
                            idx = get_sc_key_idx(app.joyTrg & 507904);
                            if (idx < 2 || idx == 4)
                            {
                                app.selCurSubPos = (short)idx;
                            }
                            else
                            {
                                app.selCurSubPos = 2;
                                app.selBtl = (short)(idx - 2);
                            }
                            akey = 1;
                        }
                        if ((app.joyTrg & _KEY_DIR_SOFT1) != 0)
                        {
                            // The back key does nothing during an event draw, so that draw cannot
                            // be left until it finishes.
                            if (app.gatya_event_flg == 0)
                            {
                                snd_req_sub(app, KEY_DIR_9, 1);
                                app.selSys = 0;
                                app.kakin_gatya_flg = 0;            //課金ガチャ画面を消すため継続判定をオフに
                                app.menu_title = "ＳＨＯＰ";
                                app.sftKeyChg = 4;                  //キーチェンジ中
                                kakin_sel_ctrl_init(app, app.selGrp);
                            }
                        }
                        else if ((app.joyTrg & _KEY_DIR_SELECT) != 0 || akey != 0)
                        {
                            snd_req_sub(app, KEY_DIR_9, 1);
                            //一つを選んだ
                            flg = 0;
                            // The single draw checks depend on the page's category. Category 0
                            // checks weapon room and the stored value against gatya_price_tbl[0].
                            // Category 1 checks item room and entry 3. Other categories check
                            // weapon room and item 599. For categories 0 and 1, the checks are
                            // skipped during an event.
                            if (app.selCurSubPos == 0)
                            {
                                //交換情報をゆだねる
                                if (gatya_category_tbl[cat, app.itemIdxSta] == 0)
                                {
                                    //空の場合は消す
                                    if (app.gatya_event_flg == 0 && get_have_wep_num(app) >= get_now_wep_have_max(app))
                                    {
                                        app.dialogFlg = 4;                                                              //武器なし
                                        dialog(app, "武器が持ちきれません！");
                                    }
                                    //回数の右にＦＡＰ表示
                                    else if (app.gatya_event_flg == 0 && sint_get(app, app.kakin_hensu, 0) < gatya_price_tbl[0])
                                    {
                                        app.dialogFlg = 4;                                                              //ガチャなし
                                        app.diaSubStr = string.Format("【武器の塔】１回で{0}ＦＡＰ必要です。", get_str_large_num(app, gatya_price_tbl[0], 1));
                                        dialog(app, "ＦＡＰが足りません！");
                                    }
                                    else
                                    {
                                        // A draw paid with the stored value is marked with
                                        // kakin_gatya_flg 2, while the item-599 draw below uses 1.
                                        // Later stages read this flag to choose prices, effect ids
                                        // and confirmation steps.
                                        app.kakin_gatya_flg = 2;
                                        app.genFlg = 1;                                 //他に移れないようにする
                                        app.selEqu = 1;                                 //開始メニューにフォーカスを当てる
                                        flg = 1;
                                    }
                                }
                                else if (gatya_category_tbl[cat, app.itemIdxSta] == 1)
                                {
                                    //空の場合は消す、アイテムの塔：結晶石・防具は「知恵の水晶」獲得のため７個アイテムを持てない条件あり
                                    k = get_have_seed_max(app, 1, 1);
                                    if (app.gatya_event_flg == 0 && k != 0)
                                    {
                                        app.dialogFlg = 4;                         //７個アイテム持てない
                                        app.diaSubStr = "可能性があります！";
                                        if ((k >> KEY_DIR_2 & 0xffff) > 1) dialog(app, item_nam_tbl[k & 0xffff] + "等が持ちきれなくなる");
                                        else dialog(app, item_nam_tbl[k & 0xffff] + "が持ちきれなくなる");
                                    }
                                    //回数の右にＦＡＰ表示
                                    else if (app.gatya_event_flg == 0 && sint_get(app, app.kakin_hensu, 0) < gatya_price_tbl[3])
                                    {
                                        app.dialogFlg = 4;                                                              //ガチャなし
                                        app.diaSubStr = string.Format("【結晶石・防具の塔】１回で{0}ＦＡＰ必要です。", get_str_large_num(app, gatya_price_tbl[3], 1));
                                        dialog(app, "ＦＡＰが足りません！");
                                    }
                                    else
                                    {
                                        app.kakin_gatya_flg = 2;
                                        app.genFlg = 1;                                 //他に移れないようにする
                                        app.selEqu = 1;                                 //開始メニューにフォーカスを当てる
                                        flg = 1;
                                    }
                                }
                                else
                                {
                                    // This category checks weapon room and item 599 even during an
                                    // event, unlike categories 0 and 1.
                                    if (get_have_wep_num(app) >= get_now_wep_have_max(app))
                                    {
                                        app.dialogFlg = 4;                                                              //武器なし
                                        dialog(app, "武器が持ちきれません！");
                                    }
                                    //回数の右にガチャ画面でＹＰは要らない。ゆだねる
                                    else if (get_have_item_num(app, 599, 0) <= 0)
                                    {
                                        app.dialogFlg = 4;                                                              //ドリームチケットなし
                                        dialog(app, "ドリームチケットが足りません！");
                                    }
                                    else
                                    {
                                        app.kakin_gatya_flg = 1;
                                        app.genFlg = 1;                                 //他に移れないようにする
                                        app.selEqu = 1;                                 //開始メニューにフォーカスを当てる
                                        flg = 1;
                                    }
                                }
                                // On success the draw screen starts clean, with the table indexes,
                                // the eleven-draw flag and the mode reset. Flag 2 moves to stage 9
                                // with genFlg 0, since that stage ignores genFlg. Flag 1 waits at
                                // stage 1 with the start button focused.
                                if (flg != 0)
                                {
                                    app.selOpt = 0;                                 //保存情報インデックスを初期化
                                    app.selOdr = 0;                                 //保存情報インデックスを初期化
                                    app.selItm = 1;                                 //各ガチャの初期画面にフォーカスを当てる
                                    app.gatya_renzoku_flg = 0;                      //連続ガチャ状態の保存切り替えフラグ。各ガチャの初期画面で勝手にオフになる
                                    app.kakin_gatya_mode = 0;
                                    if (app.kakin_gatya_flg == 2)
                                    {
                                        //魔王のかけらガチャに移行
                                        app.selItm = 9;
                                        app.genFlg = 0;                                 //他に移れるようにする
                                    }
                                    if (gatya_category_tbl[cat, app.itemIdxSta] == 0)
                                    {
                                        // Category 0 reads the table row of the current level, and
                                        // category 1 switches kakin_gatya_mode to 1. Both values
                                        // then drive result text and prices on later stages.
                                        app.selOpt = app.kakin_gatya_level;  //勇－４安－５で聖なる武器の塔（聖）内容インデックスに合わせる
                                    }
                                    else if (gatya_category_tbl[cat, app.itemIdxSta] == 1)
                                    {
                                        app.kakin_gatya_mode = 1;                       //結晶石・防具の塔のガチャ対象を１回から１０回に変更
                                    }
                                }
                            }
                            else if (app.selCurSubPos == 1)
                            {
                                //交換情報をゆだねる
                                //空の場合は消す
                                if (gatya_category_tbl[cat, app.itemIdxSta] == 0)
                                {
                                    //空の場合は消す
                                    if (get_have_wep_num(app) + 11 > get_now_wep_have_max(app))
                                    {
                                        // The eleven-draw for category 0 needs room for all 11
                                        // weapons and the stored value of gatya_10_price_tbl[1].
                                        // On failure genFlg is also set to 1.
                                        app.dialogFlg = 4;                                                              //１１回武器あふれ
                                        dialog(app, "武器が持ちきれません！");
                                        app.not_flip_cnt = 1;                            //選択しなおしカウント
                                        app.genFlg = 1;                                 //他に移れないようにする
                                    }
                                    //回数の右にＦＡＰ表示
                                    else if (sint_get(app, app.kakin_hensu, 0) < gatya_10_price_tbl[1])
                                    {
                                        app.dialogFlg = 4;                                                              //１１回ＦＡＰなし
                                        app.diaSubStr = string.Format("【武器の塔】{0}回で{1}ＦＡＰ必要です。", get_str_large_num(app, 11, 1), get_str_large_num(app, gatya_10_price_tbl[1], 1));
                                        dialog(app, "ＦＡＰが足りません！");
                                        app.not_flip_cnt = 1;                            //選択しなおしカウント
                                        app.genFlg = 1;                                 //他に移れないようにする
                                    }
                                    else
                                    {
                                        app.kakin_gatya_flg = 2;
                                        app.genFlg = 1;                                 //他に移れないようにする
                                        app.selEqu = 1;                                 //開始メニューにフォーカスを当てる
                                        flg = 1;
                                    }
                                }
                                //アイテムの塔：空の場合は消す、アイテムの塔：結晶石・防具は「知恵の水晶」獲得のため７個アイテムを持てない条件あり
                                else if (gatya_category_tbl[cat, app.itemIdxSta] == 1)
                                {
                                    // Item room is tested for eleven results (second argument 11)
                                    // against the category-1 table (first argument 1), and the
                                    // failure message is unpacked as above.
                                    k = get_have_seed_max(app, 1, 11);
                                    if (k != 0)
                                    {
                                        app.dialogFlg = 4;                         //７個アイテム持てない
                                        app.diaSubStr = "可能性があります！";
                                        if ((k >> KEY_DIR_2 & 0xffff) > 1) dialog(app, item_nam_tbl[k & 0xffff] + "等が持ちきれなくなる");
                                        else dialog(app, item_nam_tbl[k & 0xffff] + "が持ちきれなくなる");
                                    }
                                    //回数の右にＦＡＰ表示
                                    else if (sint_get(app, app.kakin_hensu, 0) < gatya_10_price_tbl[2])
                                    {
                                        app.dialogFlg = 4;                                                              //１１回ＦＡＰなし
                                        app.diaSubStr = string.Format("【結晶石・防具の塔】{0}回で{1}ＦＡＰ必要です。", get_str_large_num(app, 11, 1), get_str_large_num(app, gatya_10_price_tbl[2], 1));
                                        dialog(app, "ＦＡＰが足りません！");
                                    }
                                    else
                                    {
                                        app.kakin_gatya_flg = 2;
                                        app.genFlg = 1;                                 //他に移れないようにする
                                        app.selEqu = 1;                                 //開始メニューにフォーカスを当てる
                                        flg = 1;
                                    }
                                }
                                else
                                {
                                    //空の場合は消す、武器
                                    if (get_have_wep_num(app) + 11 > get_now_wep_have_max(app))
                                    {
                                        // Other categories use the item-599 ticket with the
                                        // eleven-draw price gatya_10_price_tbl[0]; the ticket
                                        // count must be at least that price.
                                        app.dialogFlg = 4;                                                              //１１回武器あふれ
                                        dialog(app, "武器が持ちきれません！");
                                    }
                                    //回数の右にＤＴ表示
                                    else if (get_have_item_num(app, 599, 0) - gatya_10_price_tbl[0] < 0)
                                    {
                                        app.dialogFlg = 4;                                                              //４回ＤＴなし
                                        dialog(app, "ドリームチケットが足りません！");
                                    }
                                    else
                                    {
                                        app.kakin_gatya_flg = 1;
                                        app.genFlg = 1;                                 //他に移れないようにする
                                        app.selEqu = 1;                                 //開始メニューにフォーカスを当てる
                                        flg = 1;
                                    }
                                }
                                if (flg != 0)
                                {
                                    app.selOpt = 0;                                 //保存情報インデックスを初期化
                                    app.selOdr = 0;                                 //保存情報インデックスを初期化
                                    app.selItm = 1;                                 //各ガチャの初期画面にフォーカスを当てる
                                    // Unlike the single draw, gatya_renzoku_flg is set here, so
                                    // the result screen replays the stored results and the price
                                    // checks use the eleven-draw tables.
                                    app.gatya_renzoku_flg = 1;                      //連続ガチャ２タイプは１回から１０回が保存情報。各ガチャの初期画面で勝手にオフになる
                                    app.kakin_gatya_mode = 0;
                                    if (app.kakin_gatya_flg == 2)
                                    {
                                        //魔王のかけらガチャに移行
                                        app.selItm = 9;
                                        app.genFlg = 0;                                 //他に移れるようにする
                                    }
                                    if (gatya_category_tbl[cat, app.itemIdxSta] == 0)
                                    {
                                        app.selOpt = app.kakin_gatya_level;  //勇－４安－５で聖なる武器の塔（聖）内容インデックスに合わせる
                                    }
                                    else if (gatya_category_tbl[cat, app.itemIdxSta] == 1)
                                    {
                                        app.kakin_gatya_mode = 1;                       //結晶石・防具の塔のガチャ対象を１回から１０回に変更
                                    }
                                }
                            }
                            else
                            {
                                // The detail row opens stage 3 when selBtl is 0 and stage 4
                                // otherwise. Stage 4 builds its first list here from sub-category
                                // 0.
                                if (app.selBtl == 0)
                                {
                                    app.selItm = 3;                                 //ガチャ詳細画面にフォーカスを当てる
                                }
                                else
                                {
                                    app.selItm = 4;                                 //ガチャ詳細画面にフォーカスを当てる
                                    app.selAsk = 0;                                 //対象別個数があるガチャはリセットしとく
                                    app.selOpt = 0;                                 //保存情報インデックスを初期化
                                    app.selOdr = 0;                                 //保存情報インデックスを初期化
                                    // selEqu keeps the page of the list, and the stage-4 back key
                                    // restores itemIdxSta from it. The category lookups below also
                                    // use selEqu, because itemIdxSta is reset to 0 on the next
                                    // lines.
                                    app.selEqu = app.itemIdxSta;                       //前の画面で選んでた時用の保存情報に選択した場所を置くとこ
                                    menu_flick_init(app);
                                    page_window_touch_init(app);

                                    app.itemIdx = 0;                       //呼んだ時からの相対位置
                                    app.itemIdxSta = 0;                    //開始位置
                                    // The list is rebuilt from an empty state: have_item_list_max
                                    // 0 and one page to start with.
                                    app.have_item_list_max = 0;     //初期化し、LDタブだけにあるシス種等を11として設定する
                                    app.mnuMax = 1;                       //親装備を持った状態にならないので初期値は１
                                                                    //聖なる武器の塔：
                                    if (gatya_category_tbl[cat, app.selEqu] == 0)
                                    {
                                        // The row follows the category, as in the rebuild at stage
                                        // 4: level + 1 for category 0, row 1 for category 1 and
                                        // row 0 otherwise. For example, level 0 in category 0
                                        // reads row 1.
                                        app.selOpt = app.kakin_gatya_level + 1;  //勇－４安－５で聖なる武器の塔（聖）内容インデックスに合わせる
                                    }
                                    else if (gatya_category_tbl[cat, app.selEqu] == 1)
                                    {
                                        app.selOpt = 1;                     //武器の塔→結晶石・防具の塔で、ガチャ対象が、判定一回目だけは+に固定する 
                                    }
                                    else
                                    {
                                        app.selOpt = 0;                     //課金ガチャ時開始メニューに戻る場合は、種類選択インデックスを0に
                                    }
                                    ofs = app.selOdr;
                                    for (i = 0; i < KEY_DIR_2; i++) app.shop_price_list[i] = 0;
                                    //回数の右にガチャ画面でＦＡＰは要らない。ゆだねる
                                    if (gatya_category_tbl[cat, app.selEqu] != 1)
                                    {
                                        // Every category except 1 fills groups at the fixed stride
                                        // of KEY_DIR_6. For example, a second group with 3 entries
                                        // fills slots KEY_DIR_6 to KEY_DIR_6 + 2 and sets
                                        // shop_price_list[1] to 3.
                                        for (i = 0; i < gatya_item_tbl[app.selOpt][app.selOdr].Length; i++)
                                        {
                                            point = 0;
                                            for (j = 0; j < gatya_item_tbl[app.selOpt][app.selOdr][i].Length; j++)
                                            {
                                                app.have_item_list[app.have_item_list_max + point] = gatya_item_tbl[app.selOpt][app.selOdr][i][j];
                                                app.shop_price_list[i] = app.shop_price_list[i] + 1;
                                                point++;
                                            }
                                            app.have_item_list_max = (short)((i + 1) * KEY_DIR_6);                       //リストの項目数確定
                                        }
                                        // This first build always offers two pages, whatever
                                        // gatya_rare_tbl holds. The rebuild after a sub-category
                                        // change counts pages from that table instead.
                                        app.mnuMax = 2;                       //リストが２項目分でる状態を初期
                                    }
                                    else
                                    {
                                        // Category 1 uses the same 7-slot blocks padded with -1 as
                                        // the rebuild at stage 4. Here the first block starts at
                                        // selOdr, which is 0.
                                        for (k = 0; k < gatya_seed_item_tbl[app.selOpt].Length; k++)
                                        {
                                            point = 0;
                                            for (i = 0; i < gatya_seed_item_tbl[app.selOpt][k].Length; i++)
                                            {
                                                for (j = 0; j < gatya_seed_item_tbl[app.selOpt][k][i].Length; j++)
                                                {
                                                    app.have_item_list[ofs + j] = gatya_seed_item_tbl[app.selOpt][k][i][j];
                                                }
                                                //７個未満の場合は、７個目のＩＤまで−１を詰める
                                                for (; j < 7; j++)
                                                {
                                                    app.have_item_list[ofs + j] = -1;
                                                }
                                                //詰めたブロック分を加算
                                                app.have_item_list_max++;
                                                ofs = app.have_item_list_max * 7;
                                                point++;
                                            }
                                            // This first build does not add pages, so mnuMax stays
                                            // 1 for category 1 until the sub-category changes.
                                            if (gatya_rare_tbl[3][app.selOpt][k] > 0)   //０食べられない・・以外なら
                                            {
                                                app.shop_price_list[k] = point;
                                            }
                                        }
                                    }
                                }
                            }
                        }
                        else if ((app.joyCnt & 128) != 0 || (app.joyTrg & _KEY_DIR_SC_UP) != 0)
                        {
                            // An up press with the cursor on the detail row flips selBtl between
                            // the two detail screens. Any other up press moves the cursor to the
                            // single-draw button and pages upward, wrapping from the first page to
                            // the last. During an event nothing happens and no sound plays.
                            sel = 0;
                            //ガチャプレイできない状況
                            if (app.gatya_event_flg == 0)
                            {
                                //（＋→ー）と一つ目・二つ目
                                if ((app.joyCnt & 128) != 0 && app.selCurSubPos == 2)
                                {
                                    app.selBtl = (app.selBtl + 1) & 1;
                                    sel = 1;
                                }//十字でたどり着いたとき
                                else
                                {
                                    // Paging always resets the cursor to the first button, so a
                                    // new page never opens with the eleven-draw or detail row
                                    // already focused.
                                    app.selCurSubPos = 0;                       //先頭の一つを選択している状態に;
                                    if (app.itemIdxSta > 0)                    //上に項目がある
                                    {
                                        app.menu_pos_add_x = 0;               //移動開始用ワークをリセットして
                                        app.menu_pos_spd_x = 1;               //指定方向に移動させる
                                    }
                                    else
                                    {
                                        menu_flick_set(app, page_max - 1, app.itemIdxSta, 1, 1);              //表示位置を逆へ
                                    }
                                    sel = 1;
                                }
                            }//十字でタップしたとき
                            if (sel != 0)
                            {
                                snd_req_sub(app, KEY_DIR_8, 1);
                            }
                        }
                        else if ((app.joyCnt & 64) != 0 || (app.joyTrg & _KEY_DIR_SC_DN) != 0)
                        {
                            sel = 0;
                            //ガチャプレイできない状況
                            if (app.gatya_event_flg == 0)
                            {
                                //（＋→ー）と一つ目・二つ目
                                if ((app.joyCnt & 64) != 0 && app.selCurSubPos == 2)
                                {
                                    app.selBtl = (app.selBtl + 1) & 1;
                                    sel = 1;
                                }//十字でたどり着いたとき
                                else
                                {
                                    app.selCurSubPos = 0;                       //先頭の一つを選択している状態に;
                                    if (app.itemIdxSta < page_max - 1)     //下に項目がある
                                    {
                                        app.menu_pos_add_x = 0;               //移動開始用ワークをリセットして
                                        app.menu_pos_spd_x = -1;              //指定方向に移動させる
                                    }
                                    else
                                    {
                                        menu_flick_set(app, 0, app.itemIdxSta, 1, 1);              //表示位置を逆へ
                                    }
                                    sel = 1;
                                }
                            }//十字でタップしたとき
                            if (sel != 0)
                            {
                                snd_req_sub(app, KEY_DIR_8, 1);
                            }
                        }
                        else
                        {
                            //上下だけど「十字でタップした」以外のとき
                            //上
                            if ((app.joyCnt & 1) != 0)
                            {
                                // Up moves through the three rows with wrap-around, and during an
                                // event the eleven-draw row (1) is skipped. For example, going up
                                // from 2 during an event gives 1, which is skipped to 0; going up
                                // from 0 gives -1, which wraps to 2.
                                app.selCurSubPos--;
                                if (app.gatya_event_flg != 0 && app.selCurSubPos == 1)
                                {
                                    app.selCurSubPos--;
                                }
                                if(app.selCurSubPos < 0)
								{
									app.selCurSubPos = 2;
								}
                            }
                            //下
                            else if ((app.joyCnt & 8) != 0)
                            {
                                // Down works the same way in the other direction. For example,
                                // during an event 0 goes to 1, which is skipped to 2, and 2 goes
                                // to 3, which wraps to 0.
                                app.selCurSubPos++;
                                if (app.gatya_event_flg != 0 && app.selCurSubPos == 1)
                                {
                                    app.selCurSubPos++;
                                }
                                if(app.selCurSubPos >= 3)
								{
									app.selCurSubPos = 0;
								}
                            }
                            // Arriving on the detail row from another row always selects the first
                            // detail screen, and any change of row plays the move sound.
                            if (sel != app.selCurSubPos)
                            {
                                if (sel != 2 && app.selCurSubPos == 2)
                                {
                                    app.selBtl = 0;                     //神●は一つ目から
                                }
                                snd_req_sub(app, KEY_DIR_8, 1);
                            }
                        }
                    }
                    // As on stage 4, a finished flick may carry a jump target, which is applied
                    // once and then cleared to -1.
                    flg = menu_flick_ctrl(app, ref app.itemIdxSta, 1);
                    if (flg != 0 && app.menu_flick_jump_idx >= 0)
                    {
                        app.itemIdxSta = app.menu_flick_jump_idx;
                        app.menu_flick_jump_idx = -1;
                    }
                }
            }
            //課金モード
            else if (app.selGrp == 2)
            {
                //左右
                if ((app.joyCnt & 1225) == 0 &&
                     (app.joyTrg & 49152) != 0)
                {
                    // Entry 2 is a yes/no screen. Choice 0 goes to kakin_menu_save_init with mode
                    // 1, and choice 1 returns to the top menu.
                    sel = get_sc_key_idx(app.joyTrg & 49152);
                    if (app.selAsk != sel)
                    {
                        app.selAsk = sel;
                        snd_req_sub(app, KEY_DIR_8, 1);
                    }
                    else akey = 1;
                }
                //確認selItm?
                if ((app.joyTrg & _KEY_DIR_SOFT1) != 0)
                {
                    snd_req_sub(app, KEY_DIR_9, 1);
                    app.selSys = 0;
                    app.menu_title = "ＳＨＯＰ";
                    app.sftKeyChg = 4;          //キーチェンジ中
                }
                else if ((app.joyTrg & _KEY_DIR_SELECT) != 0 || akey != 0)
                {
                    snd_req_sub(app, KEY_DIR_9, 1);
                    if (app.selAsk == 0)
                    {
                        //主メニュー；課金モード
                        kakin_menu_save_init(app, 1);
                    }
                    else
                    {
                        app.selSys = 0;
                        app.sftKeyChg = 4;          //キーチェンジ中
                        app.menu_title = "ＳＨＯＰ";

                        // Only the decline path sends analytics_send_idx, with index KEY_DIR_15
                        // and count 1. The back key returns without sending anything.
                        analytics_send_idx(app, KEY_DIR_15, 1L);
                    }
                }
                else if ((app.joyTrg & 9) != 0)
                {
                    snd_req_sub(app, KEY_DIR_8, 1);
                    app.selAsk = (app.selAsk + 1) & 1;
                }
            }
            //支援ＦＡＰＰ
            else if (app.selGrp == 3)
            {
                //左右
                if ((app.joyCnt & 1225) == 0 &&
                     (app.joyTrg & 49152) != 0)
                {
                    // Entry 3 follows the same yes/no pattern, passing mode 2 to
                    // kakin_menu_save_init. No analytics are sent when it is declined.
                    sel = get_sc_key_idx(app.joyTrg & 49152);
                    if (app.selAsk != sel)
                    {
                        app.selAsk = sel;
                        snd_req_sub(app, KEY_DIR_8, 1);
                    }
                    else akey = 1;
                }
                //確認
                if ((app.joyTrg & _KEY_DIR_SOFT1) != 0)
                {
                    snd_req_sub(app, KEY_DIR_9, 1);
                    app.selSys = 0;
                    app.sftKeyChg = 4;          //キーチェンジ中
                    app.menu_title = "ＳＨＯＰ";
                }
                else if ((app.joyTrg & _KEY_DIR_SELECT) != 0 || akey != 0)
                {
                    snd_req_sub(app, KEY_DIR_9, 1);
                    if (app.selAsk == 0)
                    {
                        //主メニュー；支援ＦＡＰＰ
                        kakin_menu_save_init(app, 2);
                    }
                    else
                    {
                        app.selSys = 0;
                        app.sftKeyChg = 4;          //キーチェンジ中
                        app.menu_title = "ＳＨＯＰ";
                    }
                }
                else if ((app.joyTrg & 9) != 0)
                {
                    snd_req_sub(app, KEY_DIR_8, 1);
                    app.selAsk = (app.selAsk + 1) & 1;
                }
            }
            //お問い合わせフォーム
            else if (app.selGrp == 4)
            {
                // Entry 4 only waits until web_view_ctrl reports a nonzero value, then returns to
                // the top menu.
                if (web_view_ctrl(app) != 0)
                {
                    snd_req_sub(app, KEY_DIR_9, 1);
                    app.selSys = 0;
                    app.sftKeyChg = 4;          //キーチェンジ中
                    app.menu_title = "ＳＨＯＰ";
                }
            }
            //引継コード
            else if (app.selGrp == 5)
            {
                //左右
                if ((app.joyCnt & 1225) == 0 &&
                     (app.joyTrg & 49152) != 0)
                {
                    sel = get_sc_key_idx(app.joyTrg & 49152);
                    if (app.selAsk != sel)
                    {
                        app.selAsk = sel;
                        snd_req_sub(app, KEY_DIR_8, 1);
                    }
                    else akey = 1;
                }
                //確認
                if ((app.joyTrg & _KEY_DIR_SOFT1) != 0)
                {
                    snd_req_sub(app, KEY_DIR_9, 1);
                    // How entry 5 is left depends on how the shop was opened. With title_jump 0,
                    // scr_hensu[277] value 9 goes to the map and anything else to the top menu.
                    // With title_jump set, the saved game phase and BGM are restored instead.
                    if (app.title_jump == 0)
                    {
                        if (app.scr_hensu[277] == 9)        //「出る」メニュー
                        {
                            app.scr_hensu[276] = 1;         //大陸地図を表示する
                            app.scr_hensu[277] = 0;         //ストーリー状態初期化
                        }
                        else
                        {
                            app.selSys = 0;
                            app.sftKeyChg = 4;          //キーチェンジ中
                        }
                    }
                    else
                    {
                        // Leaving to the title restores gamPha from bk_gamPha and requests bk_bgm
                        // again. Both soft-key change fields are cleared and title_jump is reset,
                        // so later frames use the menu_ctrl gate again.
                        app.title_jump = 0;
                        app.gamPha = app.bk_gamPha;        //復元
                        bgm_req(app, app.bk_bgm);       //戻っても曲流し直しをしたくないから
                        app.selSys = 0;
                        app.sftKeyChg = 0;
                        app.sftKeyChg2 = 0;
                    }
                }
                else if ((app.joyTrg & _KEY_DIR_SELECT) != 0 || akey != 0)
                {
                    snd_req_sub(app, KEY_DIR_9, 1);
                    if (app.selAsk == 0)
                    {
                        // Choice 0 starts the transfer through kakin_menu_save_init with mode 0
                        // only during play. When opened from the title, it calls review_jump_set
                        // and then restores the title state the same way as leaving.
                        if (app.title_jump == 0)
                        {
                            //主メニュー；引継ぎモード
                            kakin_menu_save_init(app, 0);
                        }
                        else
                        {
                            review_jump_set(app);
                            app.title_jump = 0;
                            app.gamPha = app.bk_gamPha;        //復元
                            bgm_req(app, app.bk_bgm);       //戻っても曲流し直しをしたくないから
                            app.selSys = 0;
                            app.sftKeyChg = 0;
                            app.sftKeyChg2 = 0;
                        }
                    }
                    else
                    {
                        // Choice 1 repeats the back-key branch exactly, so declining and pressing
                        // back always end in the same state.
                        if (app.title_jump == 0)
                        {
                            if (app.scr_hensu[277] == 9)        //「出る」メニュー
                            {
                                app.scr_hensu[276] = 1;         //大陸地図を表示する
                                app.scr_hensu[277] = 0;         //ストーリー状態初期化
                            }
                            else
                            {
                                app.selSys = 0;
                                app.sftKeyChg = 4;          //キーチェンジ中
                            }
                        }
                        else
                        {
                            app.title_jump = 0;
                            app.gamPha = app.bk_gamPha;        //復元
                            bgm_req(app, app.bk_bgm);       //戻っても曲流し直しをしたくないから
                            app.selSys = 0;
                            app.sftKeyChg = 0;
                            app.sftKeyChg2 = 0;
                        }
                    }
                }
                else if ((app.joyTrg & 9) != 0)
                {
                    // Keys in mask 9 flip the yes/no choice between 0 and 1, as on the other
                    // confirmation screens.
                    snd_req_sub(app, KEY_DIR_8, 1);
                    app.selAsk = (app.selAsk + 1) & 1;
                }
            }
        }
    }

}
