/*
 * Draws one frame of the shop menu in which ＦＡＰ and item 599 are spent. What it draws depends only
 * on state fields of `app`. `selSys` 0 is the top menu and `selSys` 1 is a sub-screen chosen by
 * `selGrp`, with `selItm` choosing the step inside that sub-screen. Besides drawing, it registers
 * touch areas through `sys_key_req` and the last argument of `draw_win_cur_area`. It assigns no
 * field of `app`; the only class field it writes is `clip_enable_flg`, around a page swipe. The
 * `gatya_*` tables on this partial class, plus price and item-name tables, supply the text and
 * numbers for the lottery pages. While `menu_pos_add_x` is nonzero, the current page and its
 * neighbour are drawn 960 pixels apart inside a 2D request that is set up before the page loop and
 * reset after it.
 */
using UnityEngine;

using UnityEngine.UI;
using System.Security.Cryptography;

public partial class gameSystem {
	/// <summary>
	/// Used as an index into `sys_save` and `menu_sel_str_tbl`, and as the y coordinate of the 冒険中
	/// text, so changing it moves all three uses.
	/// </summary>
	public const int	KEY_DIR_ASTER = 47;
	private string[]	ask_str = { "いいえ", "はい" };	// [1] labels button 0, the yes of the callers
	/// <summary>
	/// Set false just before the two-page swipe drawing and true again after `g2d_req_init` resets
	/// the layer; this method only writes it.
	/// </summary>
	private bool	clip_enable_flg;
	/// <summary>
	/// Each line is drawn when the description page (`selItm` 3) shows a category other than 0 or
	/// 1; an empty array draws no lines.
	/// </summary>
	private string[]	gatya_ace_help						= {};
	/// <summary>
	/// Indexed by `selOpt`; the length of the inner row sets how many strength/rarity rows the
	/// detail page lists.
	/// </summary>
	private short[][]	gatya_atk_tbl						= {};
	private string[]	gatya_free_help						= {};
	private string[]	gatya_help							= {};
	private short[][]	gatya_op_lv_tbl						= {};
	/// <summary>
	/// Indexed by `selOpt`; the length of the inner row sets how many sub-slot-count rows are
	/// drawn.
	/// </summary>
	private int[][]	gatya_op_num_tbl						= {};
	/// <summary>
	/// Indexed directly by rarity as `i`, `i + 1`, `selOpt + i` and `gatya_rare + m`, so it needs
	/// entries up to the highest of these offsets.
	/// </summary>
	private string[]	gatya_rare_str_tbl					= {};
    /// <summary>
    /// The `flg` bits are only checked for 4096. Drawing order is background, the header and
    /// balance boxes (only when `title_jump` is 0), then the body for the current
    /// `selSys`/`selGrp`/`selItm`. Touch ids 14 and up name the buttons of the current screen, row
    /// by row.
    /// </summary>
    private void kakin_menu_draw(gameSystem.GameLib app, int flg) 
    {
		int n;
		int i, j, l, m, sx, sy;
		int wx = 0;
		int wy = 0;
		int k = 0;

        // Two entries per top-menu row: `help_image[i*2]` is drawn left of the label and
        // `help_image[i*2+1]` to its right. -1 means the row has no icons, which is row 3 here.
        int[] help_image = new int[]{314, 314, 85, 85, 277, 277, -1, -1, 75, 75};
        string str;

        // Row labels of the top menu; rows 2 and 3 are replaced by shorter text when drawn.
        string[] menu_str_tbl = new string[]{"アイテムを購入する", "塔に挑戦！！", "広告の消去、ＦＡＰを購入する","「広告消去」購入の復元/ＦＡＰ情報の更新", "レビューを投稿する" };
		// Three help lines per top-menu row, read at `selGrp*3`, `selGrp*3+1` and `selGrp*3+2`, so
		// 15 entries cover rows 0 to 4; for example `selGrp` 3 reads entries 9, 10 and 11.
		string[] help_str1 = new string[15] {"ＦＡＰを使用してアイテムを購入します。", "セーブすると情報が保存されます。", "", "ドリームチケットやＦＡＰを使用して", "強力な武器・防具・結晶石を自動で手に入れることができます。", "データセーブ後に、挑戦画面にうつります。", "データセーブ後に、購入画面にうつります。", "ＦＡＰの購入は有料コンテンツです。", "", "データセーブ後に、情報取得のため通信を行い、", "未反映のＦＡＰがあればアプリへ"+"反映させます。", "", "Google Playにアクセスします。", "", ""};
		string[] help_str2 = new string[3] {"ドリームチケットやＦＡＰで、強力な防具・結晶石などを", "入手できます。データセーブ後に、挑戦画面にうつります。", "ＦＡＰをつかった【武器の塔】は、後ほど解放されます。"};
		// Labels of the two rows of the review screen (`selGrp` 5), in row order.
		string[] h_str = new string[2] {"レビューを書く", "戻る"};
		// Entries 0 and 1 label the two tabs of the lottery page; entries 2 and 3 label the
		// buttons of a category-2 page.
		string[] genre_str = new string[4]{"説明", "リスト" , "ドリームチケット１枚で１回挑戦！", "ドリームチケット１０枚で１１回挑戦！"};


        int mojiSize;
        // 1 means only the current page is drawn; it becomes 2 while a swipe is in progress so the
        // neighbour page is drawn too.
        int page_max = 1;
        // +1 draws the next page to the right; it is switched to -1 when the drag offset is
        // positive, which draws the previous page to the left.
        int page_add = 1;


		// Returns before even the background when bit 4096 of `flg` is set.
		if ((flg & 4096) != 0) { return; }

        draw_menu_back(app);

        // When `title_jump` is nonzero, no header window, balance box or early return applies, and
        // the body is drawn straight after the background.
        if (app.title_jump == 0)
        {
            // The top header window appears only after the notice screen has been acknowledged,
            // that is once `sys_save[KEY_DIR_ASTER]` is nonzero.
            if (app.selSys == 0 && app.sys_save[KEY_DIR_ASTER] != 0)
            {
                if ((app.kakin_shop_flg == 0 && app.mnuFlg == 0)
                    || (app.kakin_shop_flg == 1 && app.kakin_gatya_flg == 0))
                {
                    window_draw(app, 6, 8, 948, 102, 4, 1, 100);
                }
            }

            // A value of 9 in `scr_hensu[277]` hides the balance box in every mode.
            if (app.scr_hensu[277] != 9)
            {
                // The balance shows in shop mode 1 outside the lottery or on lottery sub-screens
                // other than `selItm` 3 and 4 away from the top menu, and in shop mode 0 when no
                // menu is open.
                if ((app.kakin_shop_flg == 1 && (
                    app.kakin_gatya_flg == 0
                    || ( app.selGrp == 1
                        && app.selItm != 4 && app.selItm != 3 && app.selSys != 0)
                    ))
                    || (app.kakin_shop_flg == 0 && app.mnuFlg == 0))
                {
                    // Outside the lottery, a box at the bottom shows the ＦＡＰ balance from slot 0
                    // of `kakin_hensu`.
                    if (!(app.selGrp == 1 && app.kakin_gatya_flg != 0))
                    {
                        window_draw(app, 627, 581, 194, KEY_DIR_ALL, 1, 4, 100);
                        draw_ptn(app, 277, 655, (581 + 12));
                        __setColor(app, 16777215);
                        draw_kazu_str_sub(app, sint_get(app, app.kakin_hensu, 0), 1, 770, (581 + 16), 1, 8, KEY_DIR_5);
                    }
                    else
                    {
                        // Inside the lottery, a small top-right box is drawn only when no swipe is
                        // under way, because its content depends on the category of the page at
                        // `itemIdxSta`.
                        if (app.menu_pos_add_x == 0)
                        {
                            window_draw(app, 766, 0, 194, 62, 1, 4, 100);
                            int SLOT_NUM = 1;
                            // Category-2 pages show the held count of item 599 with the 枚 suffix;
                            // other categories show the ＦＡＰ balance with a different icon.
                            if (gatya_category_tbl[SLOT_NUM, app.itemIdxSta] == 2)
                            {
                                draw_ptn(app, 278, 792, KEY_DIR_3);
                                __setColor(app, 16777215);
                                draw_kazu_str_sub(app, get_have_item_num(app, 599, 0), 1, 878, KEY_DIR_7, 1, 8, KEY_DIR_5);
                                drawString_sub(app, "枚", 902, KEY_DIR_7, 8);
                            }
                            else
                            {
                                draw_ptn(app, 277, 792, KEY_DIR_6);
                                __setColor(app, 16777215);
                                draw_kazu_str_sub(app, sint_get(app, app.kakin_hensu, 0), 1, 902, KEY_DIR_7, 1, 8, KEY_DIR_5);
                            }
                        }
                    }
                }
            }

            // In these states only the background and header boxes are drawn: mode 0 with a menu
            // open, modes 2 and 3, or the top menu with `selGrp` 1, `selItm` 0 and an active
            // lottery.
            if ((app.kakin_shop_flg == 0 && app.mnuFlg != 0)
                || (app.kakin_shop_flg == 2) || (app.kakin_shop_flg == 3)
                || (app.selGrp == 1 && app.selItm == 0 && app.selSys == 0 && app.kakin_gatya_flg > 0))
            {
                return;
            }
        }

            // メニュー項目
            if (app.selSys == 0)
        {
			// First visit: a notice page with a single ＯＫ button registered as touch id 14
			// replaces the menu rows until `sys_save[KEY_DIR_ASTER]` is set.
			if (app.sys_save[KEY_DIR_ASTER] == 0) {
                __setColor(app, 16777215);
                setShadowColor(app, 0);
                drawString_sub(app, "ここでは、ゲームをより楽しんでいただくためのアイテムを入手できます。", 480, 106, 9);
                str = string.Format("アイテム入手には「{0}」を消費します。", "ＦＡＰ");
                drawString_sub(app, str, 480, 132, 9);
                str = string.Format("「{0}」はゲーム内で入手されるほか、追加でご購入いただくこともできます。", "ＦＡＰ");
                drawString_sub(app, str, 480, 158, 9);
                // The warning heading uses its own color and the color is reset for the lines that
                // follow.
                __setColor(app, 16728878);
                drawString_sub(app, "【ご注意】", 480, 210, 9);
                __setColor(app, 16777215);
                str = string.Format("{0}ご購入時には通信が発生しますが、通信トラブルなどの原因により、", "ＦＡＰ");
                drawString_sub(app, str, 480, 262, 9);
                str = string.Format("まれに{0}の購入が失敗することがあります。", "ＦＡＰ");
				drawString_sub(app, str, 480, 288, 9);
                drawString_sub(app, "この場合はお手数ですが、タイトル画面の「攻略／お問い合わせ」などから", 480, 314, 9);
                drawString_sub(app, "KEMCOユーザサポートにご連絡下さい。トラブル解決のご案内を致します。", 480, 340, 9);

				draw_win_cur_area(app, 138, 420, 684, 80, 16400, 4, 100, 14);
                __setColor(app, 16776960);
                drawString_sub(app, "ＯＫ", 480, 448, 9);
    		}
            else
            {
            // 通信ボタン群
            int sel_max2 = app.selMax;
			// Row spacing is 90 when `selMax` is 5 and `KEY_ALL_WORK_IDX` otherwise; with 5 rows,
			// row 3 sits at y = 135 + 3*90 = 405.
			int dy2 = (sel_max2 == (6 - 1)) ? 90 : KEY_ALL_WORK_IDX;

			wy = 135;

			for (i = 0; i < sel_max2; i++) {
				n = wy + i * dy2;
				int f = KEY_DIR_2;
				int col2 = 0;
				int ff = 100;
                __setColor(app, 16777215);
                setShadowColor(app, 0);


				// The selected row adds bit 16384 to the window flags, uses frame color 4 and the
				// highlight text color.
				if (i == app.selGrp) {
                    f |= 16384;
                    __setColor(app, 16776960);
					col2 = 4;
				}
                
                // ここで数値上限
                if ( (i==2) && sint_get(app, app.kakin_hensu, 0) >= 15000) {
                    __setColor(app, 9737364);
                    f = KEY_DIR_2 | (f & 16384);
                    ff = KEY_DIR_ANA_ALL;
				}
                
				// The row's touch id is 14 + row, but 0 while a dialog is open or
				// `koukoku_buy_chk` is nonzero, so the rows take no taps under a popup.
				draw_win_cur_area(app, 138, n, 684, 80, f, col2, ff, ((app.dialogFlg == 0 && app.koukoku_buy_chk == 0)?(14 + i):0));

                string str_MENU_STR = menu_str_tbl[ i] ;
                if( (i == 2))
                {
                    str_MENU_STR = "ＦＡＰを購入する";
                }
                else if( (i == 3))
                {
                    str_MENU_STR  = "ＦＡＰ情報の更新";
                }

                drawString_sub(app, str_MENU_STR, 480, n + KEY_DIR_14, 9);
                // The icons sit 10 pixels outside the centred label. With a label 200 wide, the
                // right icon starts at x = 480 + 100 + 10 = 590, and the left one at 480 - 100 -
                // `KEY_SENSOR_INIT` - 10. Row 2 uses scale 130 and a `KEY_DIR_4` offset, while the
                // other rows use scale 80 and a 10-pixel offset.
                if( help_image [ i*2] != -1)
                {
                    if( (i == 2))
                    {
                        draw_ptn_sub(app, help_image [ i*2], 480 - str_getWidth(str_MENU_STR)/2 - KEY_SENSOR_INIT - 10, n + KEY_DIR_4, 130, 130, 0);
                        draw_ptn_sub(app, help_image [(i*2)+1], 480 + str_getWidth(str_MENU_STR)/2 + 10, n + KEY_DIR_4, 130, 130, 0);
                    }
                    else
                    {
                        draw_ptn_sub(app, help_image [ i*2], 480 - str_getWidth(str_MENU_STR)/2 - KEY_SENSOR_INIT - 10 , n + 10, 80, 80, 0);
                        draw_ptn_sub(app, help_image [(i*2)+1], 480 + str_getWidth(str_MENU_STR)/2 + 10, n + 10, 80, 80, 0);
                    }
                }
                
            }
            
            // 説明
            __setColor(app, 16777215);
            setShadowColor(app, 0);
            // This replaces the normal help lines of row 2 with the over-limit message, matching
            // the greyed row above.
            if( (app.selGrp == 2)
                && (sint_get( app, app.kakin_hensu, 0) >= 15000)
              )
            {
                drawString_sub( app, "ＦＡＰの所持制限を超えています。", 480, KEY_DIR_4, 9);
                drawString_sub( app, "ＦＡＰを消費した後、新たにＦＡＰを", 480, KEY_DIR_MENU, 9);
                drawString_sub( app, "ご購入ください。", 480, 74, 9);
            }
            else
            {
                // The first help line keeps the normal color; for rows 2 and up, the second and
                // third lines switch to another color.
                drawString_sub(app, help_str1[app.selGrp*3+0], 480, KEY_DIR_4, 9);
                if (app.selGrp > 1)
                {
                    __setColor(app, 16775047);
                }
                drawString_sub(app, help_str1[app.selGrp * 3 + 1], 480, KEY_DIR_MENU, 9);
                drawString_sub(app, help_str1[app.selGrp * 3 + 2], 480, 74, 9);
            }
            }

            // State 2 of `koukoku_buy_chk` dims the whole screen and shows a result popup, even
            // when the notice page is the body.
            if (app.koukoku_buy_chk == 2) {
				fillRectRGB(0, 0, 960, 640, -1308622848, 0, 1);
				// While `genCnt` counts down, the popup grows from the centre (480, 320) by a
				// factor of (5 - genCnt) * `KEY_DIR_6` / 100. At `genCnt` 4 the factor is 1 *
				// `KEY_DIR_6` / 100 of the full 718 x 280 size.
				if (app.genCnt > 0) {
                    window_draw(app,
                                480 - 359 * (5 - app.genCnt) * KEY_DIR_6 / 100,
                                320 - 140 * (5 - app.genCnt) * KEY_DIR_6 / 100,
                                718 * (5 - app.genCnt) * KEY_DIR_6 / 100,
                                280 * (5 - app.genCnt) * KEY_DIR_6 / 100, 0 + 128, 2, 100);
				} else {
					window_draw(app, 121, 180, 718, 280, 0 + 128, 2, 100);
					// Once the popup is full size, the whole screen width is registered as touch
					// id 14, so any tap reaches the handler for this popup.
					sys_key_req(14, -screen_ofx, 0, screen_width, 640, 1, 2);
                    
                    __setColor(app, 16777215);
                    setShadowColor(app, 0);
					int draw_y = 239;
					drawString_sub(app, "広告表示が消去されました。", 480, draw_y, 9); 
                    drawString_sub(app, "どこでもバトルでＨＰやＭＰを回復できる", 480, draw_y + 60, 9); 
					__setColor(app, 16711680);
					drawString_sub(app, "動画広告は、広告を解除しても表示されます。", 480, draw_y + 60 + 30, 9);
                    __setColor(app, 16777215);
					drawString_sub(app, "（オプションで動画広告を非表示にすることも可能です）", 480, draw_y + KEY_ALL_WORK_IDX, 9);
				}
			}
        }
        else if (app.selSys == (0+1))
        {	
            // Item purchase flow, step by `selItm`: 0 is the intro with one button, 1 is the
            // buy-or-finish choice, 2 to 4 draw nothing here, 5 is the save confirmation and 6
            // reports the cancellation.
            if (app.selGrp == 0)
            {
                if (app.selItm == 0)
                {
                    window_draw(app, 6, 192, 948, 62, 4, 1, 100);
                    __setColor(app, 16777215);
                    drawStringCenter("ＦＡＰでの買い物終了後", 480, 200);
                    drawStringCenter("データのセーブが必要となります｡", 480, 192 + 32);

                    int type = 16400;
                    draw_win_cur_area(app, 138, 320, 684, 80, type, 4, 100, 14);
                    __setColor(app, 16776960);
                    setShadowColor(app, 0);
                    drawString_sub(app, "買い物画面へ進む", 480, 320+28, 9);
                }
                else if (app.selItm == 1)
                {
                    string[] tmpstr = new string[2]{"アイテム購入", "買い物終了"};

                    // Two buttons registered as touch ids 14 and 15; `selAsk` picks which one is
                    // highlighted.
                    for (j = 0; j < 2; j++)
                    {
                        int col2 = 0;
                        int col1 = KEY_DIR_2;
                        __setColor(app, 16777215);
                        setShadowColor(app, 0);

                        if (app.selAsk == j) {
                            __setColor(app, 16776960);
                            col1 |= 16384;
                            col2 = 4;
                        }

                        draw_win_cur_area(app, 138, 270 + j*90, 684, 80, col1, col2, 100, 14 + j);
                        drawString_sub(app, tmpstr [j], 480, 298 + j*90, 9);
                    }
                }
                else if( (app.selItm >= 2) && (app.selItm <= 4)) {}
                else if (app.selItm == (4+1))
            	{
					__setColor(app, 16777215);
					drawStringCenter("現在のデータをセーブします｡", 480, 150);
					drawStringCenter("｢いいえ｣を選ぶと購入結果は", 480, 280);
					drawStringCenter("全てキャンセルされます。　", 480, 304);

                    // Row 0 of this yes/no pair is touch id 14 and row 1 is id 15.
                    for (j = 0; j < 2; j++) {

						int col22 = 0;
						int col11 = KEY_DIR_2;
                        __setColor(app, 16777215);
                        setShadowColor(app, 0);
						if (app.selAsk == j) {
							__setColor(app, 16776960);
							col11 |= 16384;
							col22 = 4;
						}

						draw_win_cur_area(app, 138, 370 + j*90, 684, 80, col11, col22, 100, 14 + j);
						drawString_sub(app, ask_str[1-j], 480, 398 + j*90, 9);
					}
				}
                else if( (app.selItm == (6)))
                {
					__setColor(app, 16777215);
					drawStringCenter("データのセーブを", 480, 150);
					drawStringCenter("キャンセルしました｡", 480, 174);

					__setColor(app, 16776960);
					setHutiColor(app, 0);
					// Size 5 is used for this notice and for the button label below, instead of
					// the size 9 used elsewhere.
					mojiSize = 5;
					drawString_sub(app, "アイテムの購入は", 480, 250, mojiSize);
					drawString_sub(app, "キャンセルされました｡", 480, 274, mojiSize);

					draw_win_cur_area(app, 138, 420, 684, 80, 16400, 4, 100, 14);
					__setColor(app, 16776960);
					setHutiColor(app, 0);
					drawString_sub(app, "購入選択画面に戻る", 480, 448, 5);
				}
			}
            else if (app.selGrp == 1)	// 抽選アイテム
            {
                // Lottery group; `selItm` 8 draws nothing beyond the background and header.
                if (app.selItm == 8) {}
                else
                {
                    int SLOT_NUM = 1;
    				// Description page: the help text set is chosen by the category of the page at
    				// `itemIdxSta`. When `gatya_event_flg` is set, an extra highlighted note is
    				// drawn at y 496 for category 0 and y 376 for the others.
    				if (app.selItm == 3)
                    {
                        __setColor(app, 16777215);
                        setShadowColor(app, 0);

                        if (gatya_category_tbl[SLOT_NUM, app.itemIdxSta] == 0) {
							for (i = 0; i < gatya_help.Length; i++)
								drawString_sub(app, gatya_help[i], 480, 76 + i * KEY_DIR_16, 9);
                            if (app.gatya_event_flg != 0)
                            {
                                __setColor(app, 16776960);
                                drawString_sub(app, "初回サービスの【武器の塔】ではレアのアイテムしか当たりません。", 480, 496, 9);
                            }
						} else if (gatya_category_tbl[SLOT_NUM, app.itemIdxSta] == 1) {
							for (i = 0; i < gatya_ace_help.Length; i++)
								drawString_sub(app, gatya_ace_help[i], 480, 76 + i * KEY_DIR_16, 9);
                            if (app.gatya_event_flg != 0)
                            {
                                __setColor(app, 16776960);
                                drawString_sub(app, "初回サービスの【武器の塔】ではレアのアイテムしか当たりません。", 480, 376, 9);
                            }
						} else {
							for (i = 0; i < gatya_free_help.Length; i++)
								drawString_sub(app, gatya_free_help[i], 480, 76 + i * KEY_DIR_16, 9);
                            if (app.gatya_event_flg != 0)
                            {
                                __setColor(app, 16776960);
                                drawString_sub(app, "初回サービスの【武器の塔】ではレアのアイテムしか当たりません。", 480, 376, 9);
                            }
						}
					}
                    else if( (app.selItm == 4))
                    {
                        // 出現アイテム
                        int page_max2 = app.mnuMax;
	    				if (app.menu_flick_jump_idx >= 0)
	        				page_window_draw(app, 480, KEY_DIR_9, KEY_DIR_14, KEY_DIR_22, page_max2, app.menu_flick_jump_idx, 0, 960);
	    				else
	    					page_window_draw(app, 480, KEY_DIR_9, KEY_DIR_14, KEY_DIR_22, page_max2, app.itemIdxSta, app.menu_pos_add_x, 960);

						window_draw(app, 6, USER_KEY_BUTTON_MAX, 948, 570, 4, 1, 100);

						wx = 0;
						wy = 0;
						sx = 0; sy = 0;
						k = 0;

		            	// The drag area covers the whole screen, shifted by the screen offsets so
		            	// it lines up with the visible area.
		            	drag_area_set(0, -screen_ofx, -screen_ofy, screen_width, screen_height, 0, 0, 0, 0, 0, 0, 0, 0);

						// During a swipe, pending requests are flushed first and the 2D request is
						// re-initialised shifted by the screen offsets. `wx`/`wy` are shifted back
						// by the same amounts, so page coordinates stay in screen space. The
						// matching reset follows the page loop.
						if (app.menu_pos_add_x != 0) {
					    	req_flush(1);
							g2d_req_init(layer_zoom[cam_layer], (float)(wx + screen_ofx), (float)(wy - screen_ofy), 960, 640, 480, 320);
							clip_enable_flg = false;
							wx -= 0 + screen_ofx;
							wy -= 0 + screen_ofy;
							page_max = 2;
                        }

						__setColor(app, 16777215);
						setShadowColor(app, 0);

						int selItmStaWork = app.itemIdxSta;

						// Pass 0 draws the current page at the drag offset and pass 1 draws its
						// neighbour one screen away. With `itemIdxSta` 3 and an offset of -200,
						// page 3 is drawn at x -200 and page 4 at 760. With an offset of +200, the
						// neighbour is page 2 at -760. A pending flick jump replaces the neighbour
						// with the jump target.
						for (j = 0; j < page_max; j++) {
							sx = wx + app.menu_pos_add_x;
							if ((j != 0) && (app.menu_pos_add_x > 0))
								page_add = -1;

							if ((app.menu_flick_jump_idx >= 0 && j > 0))
								selItmStaWork = app.menu_flick_jump_idx;
							else
								selItmStaWork += j * page_add;

							sx += 960 * (j * page_add);
							sy = wy;
							// On this page the category comes from `selEqu`, not from the page
							// index. Category 1 lists crystals and armour; the other categories
							// list weapons on page 0 and attributes on the later pages.
							if (gatya_category_tbl[SLOT_NUM, app.selEqu] != 1)
                            {
								if (selItmStaWork == 0) {
									__setColor(app, 16776960);

									drawString_sub(app, "出現する武器", sx + 480, sy + (76 - 2), 9);

									// `shop_price_list[0..3]` holds how many items each rarity
									// has, and each rarity's item ids start `i*KEY_DIR_6` into
									// `have_item_list`. `cnt` counts cells of a 4-column grid, and
									// a rarity heading takes a whole row (`cnt += 4`).
									k = selItmStaWork;
                                    int cnt = 0;
									for (i = 0; i < 4; i++)
                                    {
										if (app.shop_price_list [k + i] > 0)
                                        {
                                            string rareStr = gatya_rare_str_tbl[i];
                                            // For category 0 the rarity label is shifted by one
                                            // entry, so labels start at `gatya_rare_str_tbl[1]`.
                                            if (gatya_category_tbl[SLOT_NUM, app.selEqu] == 0)
                                            {
                                                rareStr = gatya_rare_str_tbl[i+1];
                                            }
                                            __setColor(app, 16776960);
                                            drawString_sub(app, rareStr + "出現確率【" + get_str_large_num(app, gatya_rare_tbl[0][app.selOpt][i], 1) + "％】", sx + 480, sy + 100 + (cnt/4)*KEY_DIR_14, 9);
											cnt += 4;
											// Names are drawn in a smaller font that is restored
											// after each rarity. Each name goes in column `cnt %
											// 4` at x 80 + col*205 and row `cnt / 4`.
											setFont(0, KEY_DIR_4);
                                            __setColor(app, 16777215);
											for (l = 0; l < app.shop_price_list [k + i]; l++)
                                            {
                                                drawString_sub(app, item_nam_tbl [((int)(app.have_item_list [ i*KEY_DIR_6 + l]))], sx+80+(cnt%4)*205, sy + 100 + (cnt/4)*KEY_DIR_14, 8);
                                                cnt += 1;
											}
											setFont(0, KEY_DIR_10);
                                            // Rounds `cnt` up to a whole row. For a heading
                                            // followed by 5 names, `cnt` runs 4 to 9 and becomes
                                            // 12, so the next heading starts on row 3.
                                            cnt = ((cnt + 3) /4)*4;	// 整列させる
										}
                                    }
                                
							    }
                                else
                                {
									__setColor(app, 16776960);

									drawString_sub(app, "付与される強さ", sx + 400 - KEY_DIR_ANA_ALL, sy + 76, 9);
									drawString_sub(app, "付与されるレア度", sx + 400 - KEY_DIR_ANA_ALL + 260, sy + 76, 9);

									// As with the weapon list, category 0 reads rarity labels one
									// entry further on.
									int sel = 0;
									
									if( gatya_category_tbl[SLOT_NUM, app.selEqu] == 0)
                                    {
										sel = 1;
									}

									__setColor(app, 16777215);
									for (i = 0; i < gatya_atk_tbl[app.selOpt].Length; i++)
                                    {
										drawString_sub(app, gatya_rare_str_tbl[i+sel], sx +400 - KEY_DIR_ANA_ALL + 260, sy + 76 + KEY_DIR_15 + i*KEY_DIR_15, 9);
										drawString_sub(app, "＋" + get_str_large_num(app, gatya_atk_tbl[app.selOpt][i], 1), sx + 400 - KEY_DIR_ANA_ALL, sy + 76 + KEY_DIR_15 + i * KEY_DIR_15, 9);
									}
                                    
									__setColor(app, 16776960);
									drawString_sub(app, "付与サブスロットの数", sx + 400 - KEY_DIR_ANA_ALL, sy + 76 + 174, 9);
									drawString_sub(app, "付与されるレア度", sx + 400 - KEY_DIR_ANA_ALL + 260, sy + 76 + 174, 9);
                                    
									__setColor(app, 16777215);
									for (i = 0; i < gatya_op_num_tbl[app.selOpt].Length; i++)
                                    {
										drawString_sub(app, gatya_rare_str_tbl[i+sel], sx +400 - KEY_DIR_ANA_ALL + 260, sy + 76 + 203 + i * KEY_DIR_15, 9);
                                        int num2 = gatya_op_num_tbl [app.selOpt] [ i];
										drawString_sub(app, get_str_large_num(app, num2, 1), sx + 400 - KEY_DIR_ANA_ALL, sy + 76 + 203 + i * KEY_DIR_15, 9);
									}
                                    
									__setColor(app, 16776960);
									drawString_sub(app, "付与サブスロットのレベル", sx + 400 - KEY_DIR_ANA_ALL, sy + 76 + 174 + 174, 9);
									drawString_sub(app, "付与確率", sx + 400 - KEY_DIR_ANA_ALL + 260, sy + 76 + 174 + 174, 9);

									__setColor(app, 16777215);
									// If the first three sub-slot levels are equal, a single row
									// with 100% is shown. Otherwise one row is drawn per rarity
									// that has a nonzero chance in `gatya_rare_tbl[2]`. Skipped
									// rarities leave their row position empty, because the y
									// coordinate uses `i`.
									if ((gatya_op_lv_tbl[app.selOpt][0] == gatya_op_lv_tbl[app.selOpt][1]) && (gatya_op_lv_tbl[app.selOpt][1] == gatya_op_lv_tbl[app.selOpt][2]))
                                    {
										drawString_sub(app, "１００％", sx + 400 - KEY_DIR_ANA_ALL + 260, sy + 76 + 174 + 174 + 29, 9);
										drawString_sub(app, get_str_large_num(app, gatya_op_lv_tbl[app.selOpt][0], 1), sx + 400 - KEY_DIR_ANA_ALL, sy + 76 + 174 + 174 + 29, 9);
									}
                                    else
                                    {
										for (i = 0; i < (gatya_rare_tbl [2] [app.selOpt].Length); i++) {
											if (gatya_rare_tbl [2] [app.selOpt] [i] > 0)
                                            {
												drawString_sub(app, get_str_large_num(app, (gatya_rare_tbl [2] [app.selOpt] [i]), 1) + "％", sx + 400 - KEY_DIR_ANA_ALL + 260, sy + 76 + 174 + 174 + 29 + i * KEY_DIR_15, 9);
												drawString_sub(app, get_str_large_num(app, gatya_op_lv_tbl[app.selOpt][i], 1),sx + 400 - KEY_DIR_ANA_ALL, sy + 76 + 174 + 174 + 29 + i * KEY_DIR_15, 9);
											}
										}
									}
								}
							}
                            else
                            {
								// Crystal/armour list: `have_item_list` holds one entry every 7
								// slots, and `cnt2` counts the names already used. If rarity 0 has
								// 3 items, it reads indices 0, 7 and 14; `cnt2` then becomes 3 and
								// rarity 1 starts at index 21.
								int cnt = 0;
								int cnt2 = 0;
								k = 0;

								for (i = 0; i < 4; i++)
                                {
									if (app.shop_price_list [k + i] > 0) {
										__setColor(app, 16776960);

										// The heading is redrawn at the same place for each rarity
										// that has items, so it appears once only if at least one
										// count is positive.
										drawString_sub(app, "出現する結晶石・防具", sx + 480, sy + (76 - 2), 9);

                                        string rareStr = gatya_rare_str_tbl[app.selOpt+i];
										drawString_sub(app, rareStr + "の出現確率【" + get_str_large_num(app, gatya_rare_tbl[3][ app.selOpt][i],1) + "％】", sx + 480, sy + 100 + (cnt/4)*KEY_DIR_14, 9);
										cnt += 4;
										
										__setColor(app, 16777215);

										setFont(0, KEY_DIR_4);
										
										for (l = 0; l < app.shop_price_list [k + i]; l++) {
											drawString_sub(app, item_nam_tbl [((int)(app.have_item_list [ cnt2 * 7 + l * 7]))], sx+80+(cnt%4)*205, sy + 100 + (cnt/4)*KEY_DIR_14, 8);
											cnt += 1;
										}

										// After the inner loop `l` equals `shop_price_list[k +
										// i]`, so this adds the number of names just drawn.
										cnt2 += l;
										setFont(0, KEY_DIR_10);
                                        cnt = ((cnt + 3) /4)*4;	// 整列させる
									}
								}
							}
						}

						// Undoes the swipe setup: flushes the two pages, resets the 2D request for
						// the layer and restores `clip_enable_flg`.
						if (app.menu_pos_add_x != 0) {
							req_flush(1);

							g2d_req_init (layer_zoom [cam_layer]);
							clip_enable_flg = true;
                        }


						// Page arrows appear only outside category 1. `(sysTim / 4) % 4` moves
						// each arrow 0 to 3 pixels outward, one step every 4 ticks.
						if (gatya_category_tbl[SLOT_NUM, app.selEqu] != 1) {
							__setColor(app, 16777215);
                            draw_ptn_sub2(app, 254, 10  - (((app.sysTim / 4) % 4)), 288, 100, 100, 0, 70, 100, 0, 0, 0, 0, 0, 0);
							sys_key_req(KEY_DIR_SC_UP, 10, 290, KEY_DIR_ANA_ALL, 60, 1, 2);	// ← ← アイコン

                            draw_ptn_sub2(app, 255, 900 + (((app.sysTim / 4) % 4)), 288, 100, 100, 0, 70, 100, 0, 0, 0, 0, 0, 0);
							sys_key_req(KEY_DIR_SC_DN, 895, 290, KEY_DIR_ANA_ALL, 60, 1, 2);	// → → アイコン
						}
					}

                    // 当選確認画面
					else if( (app.selItm == 5 || app.selItm == 6 || app.selItm == 10))
                    {
                        drawString_sub(app, "冒険中････", 480, KEY_DIR_ASTER, 9);
						if(app.selItm == 6)
                        {
							fillRectRGB(0, 0, 960, 640, 2130706432, 0, 1);
							window_draw(app, 8, 205, 944, 230, 1, 5, 100);
							__setColor(app, 16777215);
							drawString_sub(app, "武器がいっぱいなので、これ以上塔に挑戦できません。", 480, 307, 9);
							// The indicator bobs 0 to 4 pixels down, one step every 4 ticks.
							draw_ptn(app, 214, 860, 355 + (((app.sysTim / 4) % 5)));
							sys_key_req(14, -screen_ofx, -screen_ofy, screen_width, screen_height, 1, 2);
						} else {
							if (app.genCnt == 0) {
								int col2 = 0;
								int col1 = KEY_DIR_2;
								__setColor(app, 16777215);
                                setShadowColor(app, 0);
								if (app.sys_save [KEY_DIR_17] != 0) {
									__setColor(app, 16776960);
									col1 |= 16384;
									col2 = 4;
								}

								draw_win_cur_area(app, 750, 480, 200, 70, col1, col2, 100, 18);
								drawString_sub(app, "スキップ", 850, 480+22, 9);
                            }
							else if (app.genCnt == 1)
                            {
								fillRectRGB(0, 0, 960, 640, 2130706432, 0, 1);
								window_draw(app, 8, 205, 944, 230, 1, 5, 100);
								// `m` shifts the rarity label and the pattern 324 + rarity by one
								// entry unless `kakin_gatya_flg` is 1.
								m = 0;
                                if (app.kakin_gatya_flg != 1)
                                {
									m = 1;
								}
                                __setColor(app, 16776960);
								drawString_sub(app, "【" + gatya_rare_str_tbl [app.gatya_rare + m] + "】", 480, 227, 9);
								draw_ptn(app, 324 + app.gatya_rare + m , KEY_DIR_MOVE, 281);
                                __setColor(app, 16777215);
								// Mode 0 shows one result packed in `scr_hensu[1700 + selUse]`.
								// Bits 8 to 15 give the value for slot count and options; the low
								// byte plus 100 picks two description lines at `(m << 1)` and `(m
								// << 1) + 1`. A low byte of 5 gives entries 210 and 211. Three
								// slots start the options at x 480 - 2*60 = 360.
								if (app.kakin_gatya_mode == 0)
                                {
									_code_drawString2(app, app.code_put_work_str[0] , 480, 279, 0, 1, 0);

									draw_ptn(app, 214, 860, 355 + (((app.sysTim / 4) % 5)));
									l = get_wep_slot_num(app, ((short)((app.scr_hensu [1700 + app.selUse] >> 8) & 255)));
									if (l > 0) {
										wep_option_draw(app, 480 - (l - 1) * 60, 316, (short)((app.scr_hensu [1700 + app.selUse] >> 8) & 255), 3);
									}
									window_draw(app, 6, 123, 948, 74, 4, 1, 100);

									m = ((short)(app.scr_hensu [1700 + app.selUse] & 255)) + 100;
									for (l = 0; l < 2; l++) {
										drawString_sub(app, get_quest_setumei_chg(app, item_setumei_tbl[((m)<<(1))+(l)]), 480, 132 + l * KEY_DIR_18 , 9);
									}
									
								}
                                else
                                {
                                    // Several results: `generate_data[0]` lines step down by
                                    // `KEY_DIR_18`, starting `(cntMax - 1) * KEY_DIR_2` above y
                                    // 279 so the block stays near that line.
                                    int cntMax;
                                    cntMax = app.generate_data[0];
                                    for (i = 0; i < cntMax; i++) {
										drawString_sub(app, app.code_put_work_str[i] , 480, 279-(cntMax-1)*KEY_DIR_2+i*KEY_DIR_18, 9);
									}
									drawString_sub(app, "を手に入れました！", 480, 327, 9);
									draw_ptn(app, 214, 860, 355 + (((app.sysTim / 4) % 5)));
								}
								sys_key_req(14, -screen_ofx, -screen_ofy, screen_width, screen_height, 1, 2);
							}
                            else if (app.dialogFlg == 0)
                            {
								fillRectRGB(0, 0, 960, 640, 2130706432, 0, 1);
								// The cost line follows the prompt. Tickets are shown when
								// `kakin_gatya_flg` is 1: `gatya_10_price_tbl[0]` for a run,
								// otherwise one. ＦＡＰ is shown otherwise: for a run,
								// `gatya_10_price_tbl[1]` in mode 0 and `[2]` in other modes; for
								// a single try, `gatya_price_tbl[selOpt]` in mode 0 and
								// `gatya_price_tbl[3]` in other modes.
								sel_window_draw(app, 8, 205, menu_sel_str_tbl [KEY_DIR_26], menu_sel_ans_str_tbl [KEY_DIR_26], 2, app.selPos, 14, 0);
								__setColor(app, 16777215);
								drawString_sub(app, "続けて、挑戦しますか？", 480, 227, 9);
								__setColor(app, 16775047);
								if (app.kakin_gatya_flg == 1)
                                {
                                    if (app.gatya_renzoku_flg != 0)
                                    {
                                        drawString_sub(app, string.Format("ドリームチケット{0}枚消費", get_str_large_num(app, gatya_10_price_tbl [0], 1)), 480, 259, 9);
                                    }
                                    else
                                    {
                                        drawString_sub(app, "ドリームチケット１枚消費", 480, 259, 9);
                                    }
								}
                                else if (app.kakin_gatya_mode == 0)
                                {
									if (app.gatya_renzoku_flg != 0)
                                    {
                                        drawString_sub(app, string.Format("{0}ＦＡＰ消費", get_str_large_num(app, gatya_10_price_tbl [1], 1)), 480, 259, 9);
									} else {
									
                                        drawString_sub(app, string.Format("{0}ＦＡＰ消費", get_str_large_num(app, gatya_price_tbl [app.selOpt], 1)), 480, 259, 9);
									}
								}
                                else
                                {
									if (app.gatya_renzoku_flg != 0)
                                    {
                                        drawString_sub(app, string.Format("{0}ＦＡＰ消費", get_str_large_num(app, gatya_10_price_tbl [2], 1)), 480, 259, 9);
									}
                                    else
                                    {
                                        drawString_sub(app, string.Format("{0}ＦＡＰ消費", get_str_large_num(app, gatya_price_tbl [3], 1)), 480, 259, 9);
                                    }
								}
							}
                            // Reached for `selItm` 5 and 10 whatever `genCnt` is, but not for the
                            // full-inventory screen.
                            draw_2d_req_draw( app);
						}
					}
                    else
                    {
						// Main lottery page list with a fixed count of three pages, used for every
						// `selItm` not handled above.
						int page_max2 = 3;
						wx = 0;
						wy = 0;
						sx = 0; sy = 0;
						k = 0;

						// Tabs are drawn only when no swipe is under way. With `gatya_event_flg`
						// set, only the first tab appears. Tab touch ids `KEY_DIR_2 + i` are
						// registered only on step 0 with no dialog.
						if (app.menu_pos_add_x == 0) {
							for (i = 0; i < 2; i++) {
								if (i > 0 && app.gatya_event_flg != 0)
                                    break;

                               __setColor(app, 16777215);
								int f = KEY_DIR_2;
								int col2 = 0;
								// A tab is highlighted only when `selCurSubPos` is 2; values 0 and
								// 1 of `selCurSubPos` select the two buttons on the page instead.
								if (app.selBtl == i && app.selCurSubPos == 2 && app.sys_save [KEY_DIR_17] != 0) {
									col2 = 4;
									f |= 16384;
									__setColor(app, 16776960);
								}

								window_draw(app, 14 + i * KEY_ALL_WORK_IDX, KEY_DIR_SC_DN, 116, 62, f, col2, 100);
								drawString_sub(app, genre_str [i], 14 + 58 + i * KEY_ALL_WORK_IDX, KEY_DIR_17, 9);

								if (app.selItm == 0 && app.dialogFlg == 0) {
									sys_key_req(KEY_DIR_2 + i, 14 + i * KEY_ALL_WORK_IDX, KEY_DIR_SC_DN, 116, 62, 1, 2);
								}
							}
						}

						if (app.menu_flick_jump_idx >= 0)
        					page_window_draw(app, 480, KEY_DIR_9, KEY_DIR_14, KEY_DIR_22, page_max2, app.menu_flick_jump_idx, 0, 960);
    					else
    						page_window_draw(app, 480, KEY_DIR_9, KEY_DIR_14, KEY_DIR_22, page_max2, app.itemIdxSta, app.menu_pos_add_x, 960);
            
		            	drag_area_set(0, -screen_ofx, -screen_ofy, screen_width, screen_height, 0, 0, 0, 0, 0, 0, 0, 0);

						if (app.menu_pos_add_x != 0) {
					    	req_flush(1);
							g2d_req_init (layer_zoom [cam_layer], (float)(wx + screen_ofx), (float)(wy - screen_ofy), 960, 640, 480, 320);
							clip_enable_flg = false;
							wx -= 0 + screen_ofx;
							wy -= 0 + screen_ofy;
							page_max = 2;
                        }

                        __setColor(app, 16777215);
						setShadowColor(app, 0);

                        int selItmStaWork  = app.itemIdxSta;

						for (j = 0; j < page_max; j++) {
							sx = wx + app.menu_pos_add_x;
							if ((j != 0) && (app.menu_pos_add_x > 0))
								page_add = -1;

							if ((app.menu_flick_jump_idx >= 0 && j > 0))
								selItmStaWork = app.menu_flick_jump_idx;
							else
								selItmStaWork += j * page_add;

							sx += 960 * (j * page_add);
							sy = wy;
							
							// Here the category comes from each drawn page (`selItmStaWork`), so
							// the neighbour page of a swipe shows its own background and buttons.
							draw_ptn(app, 336 + gatya_category_tbl[SLOT_NUM, selItmStaWork], sx + KEY_ALL_WORK_IDX, sy + 84);

							// Categories 0 and 1 use image buttons 339/340 and 341/342. The event
							// flag swaps the first for 343, draws the second with value
							// `KEY_DIR_16` and drops its touch id. The cursor button gets its
							// value from `icade_col_par_get`.
							if (gatya_category_tbl[SLOT_NUM, selItmStaWork] == 0) {
								for (i = 0; i < 2; i++)
                                {
									int col2 = 100;
									if (app.selCurSubPos == i && app.sys_save [KEY_DIR_17] != 0) {
										col2 = icade_col_par_get();
									}
									if (i == 1 && app.gatya_event_flg != 0)
                                    {
										col2 = KEY_DIR_16;
									}
									int bb = 339 + i;
									if (i == 0 && app.gatya_event_flg != 0)
                                    {
										bb = 343;
									}

									draw_ptn_sub2(app, bb, sx + 172, sy + 390 + i * KEY_ALL_WORK_IDX, 100, 100, 0, col2, 100, 0, 0, 0, 0, 0, 0);
	
									// Button touch ids 14 and 15 exist only at rest: step 0, no
									// drag offset and no dialog.
									if (app.selItm == 0 && app.menu_pos_add_x == 0 && app.dialogFlg == 0) {
										if (i == 0 || app.gatya_event_flg == 0){
											sys_key_req(14 + i, sx + 172, sy + 390 + i * KEY_ALL_WORK_IDX, 616, 100, 1, 2);
                                        }
									}
								}
							} else if (gatya_category_tbl[SLOT_NUM, selItmStaWork] == 1) {
								for (i = 0; i < 2; i++) {
									int col2 = 100;
									if (app.selCurSubPos == i && app.sys_save [KEY_DIR_17] != 0) {
										col2 = icade_col_par_get();
									}
									if (i == 1 && app.gatya_event_flg != 0) {
										col2 = KEY_DIR_16;
									}
									int bb = 341 + i;
									if (i == 0 && app.gatya_event_flg != 0) {
										bb += 2;
									}
									draw_ptn_sub2(app, bb, sx + 172, sy + 390 + i * KEY_ALL_WORK_IDX, 100, 100, 0, col2, 100, 0, 0, 0, 0, 0, 0);
	
									if (app.selItm == 0 && app.menu_pos_add_x == 0 && app.dialogFlg == 0) {
										if (i == 0 || app.gatya_event_flg == 0){
											sys_key_req(14 + i, sx + 172, sy + 390 + i * KEY_ALL_WORK_IDX, 616, 100, 1, 2);
                                        }
									}
								}
							} else {
								// Category 2 draws framed text buttons labelled `genre_str[2]` and
								// `genre_str[3]`, highlighted like the menu rows.
								for (i = 0; i < 2; i++) {
                                    __setColor(app, 16777215);
    								int f = KEY_DIR_2;
									int col2 = 0;
									if (app.selCurSubPos == i && app.sys_save [KEY_DIR_17] != 0) {
										col2 = 4;
										f  |= 16384;
    									__setColor(app, 16776960);
									}
									window_draw(app, sx + 172, sy + 390 + i * KEY_ALL_WORK_IDX, 616, 100, f, col2, 100);
									drawString_sub(app, genre_str [2 + i], sx + 172 + 308, sy + 390 + i * KEY_ALL_WORK_IDX + KEY_DIR_24, 9);

									if (app.selItm == 0 && app.menu_pos_add_x == 0 && app.dialogFlg == 0) {
										sys_key_req(14 + i, sx + 172, sy + 390 + i * KEY_ALL_WORK_IDX, 616, 100, 1, 2);
									}
								}
							}
						}
					
						if (app.menu_pos_add_x != 0) {
							req_flush(1);

							g2d_req_init (layer_zoom [cam_layer]);
							clip_enable_flg = true;
						}

						// Arrows are hidden in event mode, and their touch ids are registered only
						// at rest, at the same y as the tabs.
						if (app.gatya_event_flg == 0) {
							draw_ptn_sub2(app, 254, 10  - (((app.sysTim / 4) % 4)), 170, 100, 100, 0, 70, 100, 0, 0, 0, 0, 0, 0);
							draw_ptn_sub2(app, 255, 900 + (((app.sysTim / 4) % 4)), 170, 100, 100, 0, 70, 100, 0, 0, 0, 0, 0, 0);
							if (app.selItm == 0 && app.menu_pos_add_x == 0 && app.dialogFlg == 0) {
								sys_key_req(KEY_DIR_SC_UP, 10, 172, KEY_DIR_ANA_ALL, 60, 1, 2);	// ← ← アイコン
								sys_key_req(KEY_DIR_SC_DN, 895, 172, KEY_DIR_ANA_ALL, 60, 1, 2);	// → → アイコン
							}
						}

						// Confirmation over the page for `selItm` 1 or 9. With `genFlg` set, a
						// dialog appears only for tickets. Step 9 uses the `KEY_DIR_SHARP` dialog,
						// whose text depends on ticket use, event mode, `kakin_gatya_mode` and
						// whether a run of tries is selected.
						if ((app.selItm == 1) || (app.selItm == (8+1))) {	// 決定ボタンを押した時

							if (app.dialogFlg == 0) {
								if (app.genFlg != 0) {
									fillRectRGB(0, 0, 960, 640, 2130706432, 0, 1);
									if (app.kakin_gatya_flg == 1)
                                    {
										sel_window_draw(app, 8, 205, menu_sel_str_tbl [KEY_DIR_ASTER], menu_sel_ans_str_tbl [KEY_DIR_ASTER], 2, app.selEqu, 14, 0);
										__setColor(app, 16777215);
										drawString_sub(app, "ドリームチケットを消費して挑戦しますか？", 480, 227, 9);
										__setColor(app, 16776960);
										drawString_sub(app, "（挑戦するを選択するとチケットを消費します。）", 480, 259, 9);
									}
								} else if (app.selItm == (8+1)) {
									fillRectRGB(0, 0, 960, 640, 2130706432, 0, 1);
									sel_window_draw(app, 8, 205, menu_sel_str_tbl [KEY_DIR_SHARP], menu_sel_ans_str_tbl [KEY_DIR_SHARP], 2, app.selEqu, 14, 0);
									if (app.kakin_gatya_flg == 1)
                                    {
										__setColor(app, 16777215);
										drawString_sub(app, "ドリームチケットを消費して挑戦しますか？", 480, 227, 9);
										__setColor(app, 16776960);
										drawString_sub(app, "（挑戦するを選択するとチケットを消費します。）", 480, 259, 9);
									} else {
										__setColor(app, 16777215);
										if (app.gatya_event_flg == 0) {
											if (app.kakin_gatya_mode == 0) {
												if (app.gatya_renzoku_flg == 0) {
                                                    str = string.Format("{0}ＦＡＰを消費して１回挑戦しますか？", get_str_large_num(app, gatya_price_tbl [app.selOpt], 1));
												} else {
                                                    // The run price buys 11 tries, so the count is shown
                                                    // as 11.
                                                    str = string.Format("{0}ＦＡＰを消費して{1}回挑戦しますか？", get_str_large_num(app, gatya_10_price_tbl [1], 1), get_str_large_num(app, 11, 1));
												}
											} else {
												if (app.gatya_renzoku_flg == 0) {
                                                    str = string.Format("{0}ＦＡＰを消費して１回挑戦しますか？", get_str_large_num(app, gatya_price_tbl [3], 1));
												} else {
                                                    str = string.Format("{0}ＦＡＰを消費して{1}回挑戦しますか？", get_str_large_num(app, gatya_10_price_tbl [2], 1), get_str_large_num(app, 11, 1));
												}
											}
                                            drawString_sub(app, str, 480, 227, 9);
											__setColor(app, 16776960);
											drawString_sub(app, "（挑戦するを選択するとＦＡＰを消費します。）", 480, 259, 9);
										} else {
											__setColor(app, 16777215);
											drawString_sub(app, "挑戦しますか？", 480, 243, 9);
										}
									}
								}
							}
						}
					}
                }
            }
            else if (app.selGrp == (0+2))
            {
				// ＦＡＰ purchase explanation with a yes/no pair; row 0 shows `ask_str[1]` and is
				// touch id 14.
				window_draw(app, 6, 85, 948, 290, 4, 1, 100);
				__setColor(app, 16777215);
				drawStringCenter("ＦＡＰを購入するには､通信を行い", 480, 85 +   8);
				drawStringCenter("購入画面で手続きを行う必要があります。", 480, 85 + 1 * 30 + 8);
				drawStringCenter("｢は　い｣を選択すると､セーブ画面に移行し､", 480, 85 + 2 * 30 + 8);
				drawStringCenter("セーブ完了後に通信を行います。", 480, 85 + 3 * 30 + 8);
				drawStringCenter("ＦＡＰ購入後に､ＦＡＰの確認の為､", 480, 85 + 4 * 30 + 20);
				drawStringCenter("再度通信を行います。", 480, 85 + 5 * 30 + 20);
				drawStringCenter("通信後､ＦＡＰが確認できない場合は", 480, 85 + 6 * 30 + 20);
				drawStringCenter("｢ＦＡＰ情報の更新｣を選択し､", 480, 85 + 7 * 30 + 20);
				drawStringCenter("手動で行って下さい｡", 480, 85 + 8 * 30 + 20);


				for (i = 0; i < 2; i++) {
                    __setColor(app, 16777215);
                    setShadowColor(app, 0);
					int col1 = KEY_DIR_2;
					int col2 = 0;
					if (app.selAsk == i) {
						__setColor(app, 16776960);
						col1 |= 16384;
						col2 = 4;
					}

					draw_win_cur_area(app, 138, 405 + i * 90, 684, 80, col1, col2, 100, 14 + i);
					drawString_sub(app, ask_str [1 - i], 480, 433 + i * 90, 9);
				}
            }
            else if (app.selGrp == (0+3))
            {	// 情報の更新
    			// ＦＡＰ refresh explanation, with the same yes/no rows as the purchase screen placed
    			// lower.
    			window_draw(app, 6, 100, 948, 134, 4, 1, 100);
				__setColor(app, 16777215);
				drawStringCenter("ＦＡＰ情報の確認をするには", 480, 100 + 8);
				drawStringCenter("通信を行う必要があります｡", 480, 100 + 1 * 24 + 8);
				drawStringCenter("｢は　い｣を選択すると､セーブ画面に移行し､", 480, 100 +  3 * 24 + 8);
				drawStringCenter("セーブ完了後に通信を行います。", 480, 100 + 4  * 24 + 8);
				for (i = 0; i < 2; i++) {
                    __setColor(app, 16777215);
                    setShadowColor(app, 0);
					int col1 = KEY_DIR_2;
					int col2 = 0;
					if (app.selAsk == i) {
						__setColor(app, 16776960);
						col1 |= 16384;
						col2 = 4;
					}

					draw_win_cur_area(app, 138, 320 + i * 90, 684, 80, col1, col2, 100, 14 + i);
					drawString_sub(app, ask_str [1 - i], 480, 348 + i * 90, 9);
				}
            }
            else if (app.selGrp == (0+4))
            {
                // This screen's drawing is handled entirely by `web_view_ctrl_draw`.
                web_view_ctrl_draw(app);
            }
            else if (app.selGrp == (0+5))
            {
                // レビュー書く
                if (app.title_jump == 0)
                {
                    // Outside the title path the window is taller, to hold the two extra lines
                    // about saving before connecting.
                    window_draw(app, 6, 130, 948, 158, 4, 1, 100);
                }
                else
                {
                    window_draw(app, 6, 130, 948, 62, 4, 1, 100);
                }
                    
                __setColor(app, 16777215);
                drawStringCenter("このアプリのレビューを書いてみませんか？", 480, (130+8));
                drawStringCenter("あなたのご意見・ご感想はゲームの発展に役立てられます！", 480, 130+32);
                if( (app.title_jump == 0))
                {
                    drawStringCenter("｢レビューを書く｣を選択すると､セーブ画面に移行し､", 480, 320-86);
                    drawStringCenter("セーブ完了後に通信を行います。", 480, 320-62);
                }
                for (i = 0; i < 2; i++) {
                    __setColor(app, 16777215);
                    setShadowColor(app, 0);
                    int col1 = KEY_DIR_2;
                    int col2 = 0;
                    if (app.selAsk == i) {
                        __setColor(app, 16776960);
                        col1 |= 16384;
                        col2 = 4;
                    }

                    // Row 0 (`h_str[0]`, the review action) is touch id 14 and row 1 is id 15.
                    draw_win_cur_area(app, 138, 320 + i * 90, 684, 80, col1, col2, 100, 14 + i);
                    drawString_sub(app, h_str [i], 480, 348 + i * 90, 9);
                }
            }
		}
	}
}
