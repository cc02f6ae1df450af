/*
 * Runs the equipment customise menu. On each call, menu_custom_ctrl reads app.joyCnt and
 * app.joyTrg and moves a small state machine kept on app. app.selEqu picks the stage: 0 chooses a
 * group and a party member, 1 pages through the item list built for them, and higher values run a
 * per-group flow whose sub-state is app.selSys. Groups 0 and 1 pick a source, a destination and
 * materials and then call calcCustomEquip. The other groups pick an entry from a second list and a
 * slot before custom_end; from the item list, group 3 toggles a weapon parameter instead of going
 * further. The private fields carry grid cursors, tap-key ranges and a saved list position from
 * one call to the next, and taps are read only while none of the joyCnt bits 1024, 128, 64, 8 and
 * 1 are set.
 */
using System;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

public partial class gameSystem
{
	/// <summary>
	/// True while focus is on the separate base button instead of grid entry selIdxCustomEquip;
	/// selecting there passes selSourceItemNum back to setupCustomEquip.
	/// </summary>
	private bool	actSelBaseButtom;
	/// <summary>
	/// Number of tap keys in the customise grid, starting at key keyStaCustomEquip; a second range
	/// of the same size at keyStaCustomEquip + 4 picks the follow-on entries.
	/// </summary>
	private int	keyCntCustomEquip;
	/// <summary>
	/// Member-row entry count, recomputed from getKeyCntMenuChrSel at the start of every
	/// menu_custom_ctrl call and again whenever selGrp changes.
	/// </summary>
	private int	keyCntMenuChrSel;
	private int	keyCntMenuGrpSel;
	private int	keyStaCustomEquip;
	private int	keyStaMenuChrSel;
	/// <summary>
	/// Item list cursor and page start saved on entering the material list and restored on leaving
	/// it, because that list overwrites have_item_list.
	/// </summary>
	private int	memoItemIdx;
	private int	memoItemSta;
	/// <summary>
	/// Only its source field is read here: bit 128 on grid entry 0 follows follow-on entry 0 only
	/// when source is not -1.
	/// </summary>
	private CustomEquip	nextIdxCustomEquip;
	/// <summary>
	/// Destination item picked in the grid; it is passed with selSourceItemNum to calcCustomEquip
	/// when the confirmation is answered with 1.
	/// </summary>
	private int	selDestItemNum;
	/// <summary>
	/// Flat grid index: 0 is the single entry of the first column, and 1 and up are rows of the
	/// second column.
	/// </summary>
	private int	selIdxCustomEquip;
	/// <summary>
	/// Filter values cycled by selUse in the other-groups list: selUse 0 means no filter and selUse
	/// n uses entry n - 1, so one cycle has Length + 1 steps.
	/// </summary>
	private int[]	wep_para_use_tbl						= {};
    //--------------------

    // Entries of the member window per custom group: armour is listed for the whole party, so one;
    // the others one per member.
    int getKeyCntMenuChrSel(GameLib app, int grp)
    {
        return (grp == 1) ? 1 : app.player_max;
    }

    /// <summary>
    /// Handles one round of input: it branches on app.selEqu, app.selGrp and app.selSys, changes
    /// cursors and state fields, and plays snd_req_sub sounds on visible changes. A new state is
    /// acted on only from the next call onward.
    /// </summary>
    void menu_custom_ctrl(GameLib app)
    {
        Int32 i;
        Int32 j, k, a, b, c, d, e;
        Int64 key_stk;
        Boolean fl_tach_check;
        Int32 wep_idx;
        Int32 wk, DEF_USE, max_idx_data, list_csr;

        // Set when a tap must act as a select, usually a second tap on the focused entry; the
        // select tests check it next to _KEY_DIR_SELECT.
        Int32 firstSel = 0;

        // Recomputed on every call so the member row matches selGrp even if selGrp was changed
        // outside this method.
        keyCntMenuChrSel = getKeyCntMenuChrSel(app, app.selGrp);

        // 武器選択1
        if (app.selEqu == 0)
        {
            // Taps are read only when none of the joyCnt bits in this mask are set, so those
            // inputs win over a tap in the same call.
            if ((app.joyCnt & (1024 + 128 + 64 + 8 + 1)) == 0)
            {
                // GRP変更
                if ((app.joyTrg & tap_key_get(keyStaMenuGrpSel, keyCntMenuGrpSel)) != 0)
                {
                    // The tapped group index comes from get_tap_key_idx over the group key range.
                    a = get_tap_key_idx(app.joyTrg, keyStaMenuGrpSel, keyCntMenuGrpSel);
                    // The sound and group change happen only for a new group, but sel_ctrl_init
                    // below resets the member selector either way.
                    if (a != app.selGrp)
                    {
                        snd_req_sub(app, KEY_DIR_8, 1);
                        app.selGrp = a;
                        keyCntMenuChrSel = getKeyCntMenuChrSel(app, app.selGrp);
                    }
                    sel_ctrl_init(app, 1, app.show_chr, keyCntMenuChrSel);

                    //chr変更
                }
                else if ((app.joyTrg & tap_key_get(keyStaMenuChrSel, keyCntMenuChrSel)) != 0)
                {
                    // A member tap also sets firstSel, so the member branch below opens that
                    // member's item list in this same call rather than waiting for a select.
                    app.show_chr = (sbyte)get_tap_key_idx(app.joyTrg, keyStaMenuChrSel, keyCntMenuChrSel);
                    app.selOptSta = 1;
                    firstSel = 1;

                }

            }

            // selOptSta 0 means focus is on the group row and 1 means it is on the member row.
            if (app.selOptSta == 0)
            {
                // GRP機能
                max_idx_data = getMaxCustomMenu(app);

                // Bits 8 or 1 move focus to the member row; bits 128 and 64 step the group back or
                // forward, wrapping over the getMaxCustomMenu group count.
                if ((app.joyCnt & (8 | 1)) != 0)
                {
                    snd_req_sub(app, KEY_DIR_8, 1);
                    app.selOptSta = 1;
                }
                else if ((app.joyCnt & 128) != 0)
                {
                    snd_req_sub(app, KEY_DIR_8, 1);
                    app.selGrp--;
                    if (app.selGrp < 0)
                    {
                        // Wraps to the last group: with max_idx_data 4, stepping back from 0 gives
                        // 3.
                        app.selGrp = (short)(max_idx_data - 1);
                    }
                    keyCntMenuChrSel = getKeyCntMenuChrSel(app, app.selGrp);
                    sel_ctrl_init(app, 1, app.show_chr, keyCntMenuChrSel);
                }
                else if ((app.joyCnt & 64) != 0)
                {
                    snd_req_sub(app, KEY_DIR_8, 1);
                    app.selGrp++;
                    if (app.selGrp >= max_idx_data)
                    {
                        // Stepping past the last group wraps to 0.
                        app.selGrp = (short)(0);
                    }
                    keyCntMenuChrSel = getKeyCntMenuChrSel(app, app.selGrp);
                    sel_ctrl_init(app, 1, app.show_chr, keyCntMenuChrSel);
                }

            }
            else
            {

                //---------------------------
                // chr機能
                if (((app.joyTrg & _KEY_DIR_SELECT) != 0) || firstSel != 0)
                {
                    // Opening the list resets both item cursors, sets selEqu 1 and builds
                    // have_item_list for the group; the selEqu 1 branch then pages through that
                    // list.
                    snd_req_sub(app, KEY_DIR_9, 1);
                    app.itemIdx = 0;
                    app.itemIdxSta = 0;
                    app.selEqu = 1;
                    app.selSys = 0;
                    app.genCnt = 0;
                    app.selOpt = 0;

                    // Clears the toggle animation target that group 3 sets when it flips a weapon
                    // parameter in the item list.
                    app.lock_ani_wep_idx = -1;
                    app.lock_ani_time = 0;

                    // Group 1 lists armour for the whole party with soubi_list_set. Group 3 passes
                    // show_chr itself as the weapon index, and the remaining groups look it up in
                    // scr_hensu[269 + show_chr].
                    if (app.selGrp == 1)
                    {
                        //防具リスト生成
                        soubi_list_set(app, -1, 1);
                    }
                    else if (app.selGrp != 3)
                    {
                        //武器リスト生成
                        wep_list_set(app, app.scr_hensu[269 + app.show_chr]);
                    }
                    else if (app.selGrp == 3)
                    {
                        wep_idx = app.show_chr;
                        //wakuwaku武器で使用するWK的なもの
                        wep_list_set(app, wep_idx);
                    }

                }
                else
                {
                    // sel_ctrl moves the member cursor; if the cursor stayed put while bit 8 or 1
                    // is set, focus goes back to the group row.
                    a = app.show_chr;
                    app.show_chr = (sbyte)sel_ctrl(app);
                    if ((a == app.show_chr) && ((app.joyCnt & (8 | 1)) != 0))
                    {
                        snd_req_sub(app, KEY_DIR_8, 1);

                        app.selOptSta = 0;

                    }

                }
            }
        }
        else if (app.selEqu == 1)
        {

            // a is the first index of the last page of 8: 20 items give 16, and exactly 16 items
            // give 8, because 16 would start an empty page.
            a = (app.have_item_list_max / 8) * 8;
            if (a == app.have_item_list_max)
            {
                a -= 8;
            }

            // menu_flick_chk returning 0 means no flick is running, which enables the page buttons
            // and item input; results 2 and 3 set a flick to the first page or to page a / 8.
            d = menu_flick_chk(app, app.itemIdxSta, a);
            if (d == 0)
            {
                // The page count rounds up, so 20 items give (20 + 7) / 8 = 3, and the current
                // page is itemIdxSta / 8; a positive result is the touched page plus one.
                d = page_window_touch_ctrl(app, 480, 174, KEY_DIR_14, KEY_DIR_22, (app.have_item_list_max + 8 - 1) / 8, app.itemIdxSta / 8);
                if (d > 0)
                {
                    // Only a different page starts a flick; touching the current page just resets
                    // the page buttons.
                    if ((d - 1) != (app.itemIdxSta / 8))
                    {
                        snd_req_sub(app, KEY_DIR_9, 1);
                        menu_flick_set(app, d - 1, app.itemIdxSta, 8, 0);
                    }
                    else
                    {
                        page_window_touch_init(app);
                    }
                }
            }
            else if (d == 2)
            {
                menu_flick_set(app, 0, app.itemIdxSta, 8, 1);
            }
            else if (d == 3)
            {
                menu_flick_set(app, a / 8, app.itemIdxSta, 8, 1);
            }

            // Item input is taken only while no flick runs and the list has entries, so
            // have_item_list is never indexed for an empty list here.
            if ((d == 0) && (app.have_item_list_max > 0))
            {

                if ((app.joyCnt & (1024 + 128 + 64 + 8 + 1)) == 0)
                {
                    // The eight tap keys from 14 map onto the visible page, so the tapped item is
                    // the key index plus itemIdxSta; tapping the item already under the cursor
                    // counts as select.
                    if ((app.joyTrg & tap_key_get(14, 8)) != 0)
                    {
                        a = get_tap_key_idx(app.joyTrg, 14, 8) + app.itemIdxSta;
                        if (app.itemIdx != a)
                        {
                            snd_req_sub(app, KEY_DIR_8, 1);
                            app.itemIdx = a;
                        }
                        else
                        {
                            firstSel = 1;
                        }
                    }
                }

                if (((app.joyTrg & _KEY_DIR_SELECT) != 0) || firstSel != 0)
                {
                    snd_req_sub(app, KEY_DIR_9, 1);

					bool doContinue;
					bool defLock;

                    // Groups 0 and 1 enter the customise stage (selEqu 2) only if
                    // isThereTableCustomEquip accepts the item and, for weapons, isLockCustomEquip
                    // reports no lock; otherwise only the select sound plays.
                    if ((app.selGrp == 0) || (app.selGrp == 1))
                    {
						doContinue = true;
						defLock = false;
						var idx = app.have_item_list[app.itemIdx];
						int tmp_wep_idx,noCostPara;
						int srcItemNum;
						
						if (app.selGrp == 1)
						{
							//防具
							tmp_wep_idx = -1;
							defLock = false;
							noCostPara = getItemNumHaveAmrList(app,idx);
						}
						else
						{
							//武器
							tmp_wep_idx = app.scr_hensu[269 + app.show_chr];
							defLock = isLockCustomEquip (app, idx);
							noCostPara = getItemNumHaveWepList(app,idx);
						}
						
						// The value from getItemNumHaveAmrList or getItemNumHaveWepList decides
						// whether a customise table exists for this item.
						doContinue  = isThereTableCustomEquip(app,noCostPara);
						
						
						if ((doContinue != false) && (defLock == false)) {
	                        // The list cursor, price total and experience totals of the customise
	                        // stage are cleared before setupCustomEquip is called.
	                        app.menu_csr = 0;
	                        app.menu_idx_start = 0;
	                        app.selEqu = 2;
	                        app.selOpt = 0;

	                        app.selUse = 0;
	
							app.shop_all_price = 0;
						
						
	                        app.custom_add_exp = 0;
	                        app.custom_sub_exp = 0;
	                        app.custom_base_exp = 0;
	                        app.custom_base_lv = 0;

	                        app.show_equ_sel = 0;

	                       
	                        // show_equ_sel becomes 1 for every weapon here, but for armour only
	                        // when idx is 9990 or higher.
	                        if (app.selGrp == 1)
	                        {
	                            //防具
	                            if (idx >= 9990)
	                            {
	                                app.show_equ_sel = 1;
	                            }

	                            srcItemNum = getItemNumHaveAmrList(app, idx);
	                            setupCustomEquip(app, srcItemNum, idx, tmp_wep_idx, true);
	                        }
	                        else if (idx >= 150)
	                        {
	                            //オリジナル
	                            srcItemNum = app.scr_hensu[514 + (idx - 150)];
	                            // Items from 150 up read their source number from scr_hensu[514 +
	                            // idx - 150].
	                            app.show_equ_sel = 1;

	                            setupCustomEquip(app, srcItemNum, idx, tmp_wep_idx, true);
	                        }
	                        else
	                        {
	                            app.show_equ_sel = 1;
	                            // Lower items pack two bytes into scr_hensu[1700 + idx]: the low
	                            // byte plus 100 is the source number here, and the high byte is
	                            // the weapon index used elsewhere. For 0x0305 this gives source
	                            // 105 and weapon 3.
	                            srcItemNum = (short)((app.scr_hensu[1700 + idx]) & 0xff) + 100;


	                            setupCustomEquip(app, srcItemNum, idx, tmp_wep_idx, true);
	                        }
						}

                    }
                    else if (app.selGrp == 2)
                    {
                        // Group 2 checks only the lock and not the table. It then clears all four
                        // slot_param_lv entries and builds the second list for the selection
                        // stage.
                        var idx = app.have_item_list[app.itemIdx];
                        defLock = isLockCustomEquip(app, idx);


                        if (defLock == false)
                        {
                            app.menu_csr = 0;
                            app.menu_idx_start = 0;
                            app.selEqu = 2;
                            app.selOpt = 0;

                            app.selUse = 0;
                            

                            app.shop_all_price = 0;
                            app.custom_add_exp = 0;
                            app.custom_sub_exp = 0;
                            app.custom_base_exp = 0;
                            app.custom_base_lv = 0;


							a = 0;
							while (a < 4)
							{
							    app.slot_param_lv[a] = 0;
							    a++;
							}
						

                            app.menu_csr = 0;
                            app.menu_idx_start = 0;

                            // wep_list_set3 gets the member's weapon slot and the chosen item; the
                            // other-groups branch below then pages a list of mnuMax entries with
                            // menu_csr.
                            wep_list_set3(app, app.scr_hensu[269 + app.show_chr], app.have_item_list[app.itemIdx]);

                        }
                    }
                    else if (app.selGrp == 3)
                    {
                        //武器ループのカスタム選択
                        if (app.have_item_list[app.itemIdx] >= 150)
                        {
                            // Same item-to-weapon mapping as elsewhere: ids from 150 use
                            // scr_hensu[1694 + id - 150], and lower ids use the high byte of
                            // scr_hensu[1700 + id].
                            wep_idx = app.scr_hensu[1694 + (app.have_item_list[app.itemIdx] - 150)];
                        }
                        else
                        {
                            wep_idx = (short)((app.scr_hensu[1700 + app.have_item_list[app.itemIdx]] >> 8) & 0xff);
                        }

                        // C# binds + before &, so this stores (value + 1) & 1, flipping parameter
                        // 14 between 0 and 1. The item list stays open, and the lock animation is
                        // set to this weapon with lock_ani_time 4.
                        set_wep_param(app, (Int16)wep_idx, 14, get_wep_param(app, (Int16)wep_idx, 14) + 1 & 1);
                        app.lock_ani_wep_idx = (short)wep_idx;
                        app.lock_ani_time = 4;
                    }
                }
                else
                {
                    a = app.itemIdx;
                    item_csr_ctrl3(app, 4, app.have_item_list_max, 2, ref app.itemIdx, ref app.itemIdxSta);
                    if (a == app.itemIdx)
                    {
                        // item_csr_ctrl3 moves the cursor in a 2-column grid. When it did not
                        // move, bit 1 jumps 6 ahead (three rows of two) and then steps back by 2
                        // until inside the list: with 5 items and itemIdx 1 this gives 7, then 5,
                        // then 3.
                        if ((app.joyCnt & 1) != 0)
                        {
                            snd_req_sub(app, KEY_DIR_8, 1);
                            app.itemIdx = app.itemIdx + (8 - 2);
                            while (app.itemIdx >= app.have_item_list_max)
                            {
                                app.itemIdx -= 2;
                            }

                        }
                        else if ((app.joyCnt & 8) != 0)
                        {
                            snd_req_sub(app, KEY_DIR_8, 1);
                            // Bit 8 returns to the first row of the page while keeping the column
                            // itemIdx % 2.
                            app.itemIdx = app.itemIdxSta + (app.itemIdx % 2);
                        }


                    }
                }
            }
            // Runs on every call. While a flick moves itemIdxSta, the cursor either takes the
            // flick's jump target, which is then cleared to -1, or shifts by the same amount as
            // the page start; either way it is then clamped to the last item.
            a = app.itemIdxSta;
            d = menu_flick_ctrl(app, ref app.itemIdxSta, 8);
            if (d != 0)
            {
                if (app.menu_flick_jump_idx >= 0)
                {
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
                    // For example, if the page start moves from 0 to 8 with the cursor on 3, the
                    // cursor lands on 11.
                    app.itemIdx += app.itemIdxSta - a;
                }
                // The clamp is needed because the last page may be only partly filled.
                if (app.itemIdx >= app.have_item_list_max)
                {
                    app.itemIdx = app.have_item_list_max - 1;
                }
            }

        }
        else if ((app.selGrp == 0) || (app.selGrp == 1))
        {

            // This is the customise grid for groups 0 and 1. A tap on the grid, on the follow-on
            // keys or on KEY_DIR_10 clears fl_tach_check, so the bit-driven movement below is
            // skipped in the same call.
            if (app.selSys == 0)
            {
                fl_tach_check = true;
                // j picks a follow-on entry to step to and k an item number to pass to
                // setupCustomEquip; -1 means none.
                j = -1;
                k = -1;
                if ((app.joyCnt & (1024 + 128 + 64 + 8 + 1)) == 0)
                {
                    if ((app.joyTrg & tap_key_get(keyStaCustomEquip, keyCntCustomEquip)) != 0)
                    {
                        a = get_tap_key_idx(app.joyTrg, keyStaCustomEquip, keyCntCustomEquip);
                        // Tapping the focused entry selects it, unless focus was on the base
                        // button; in that case the tap only moves focus into the grid.
                        if ((a != selIdxCustomEquip) || actSelBaseButtom)
                        {
                            snd_req_sub(app, KEY_DIR_8, 1);
                            selIdxCustomEquip = a;
                            actSelBaseButtom = false;
                        }
                        else
                        {
                            firstSel = 1;
                        }
                        fl_tach_check = false;
                    }
                    else if ((app.joyTrg & tap_key_get(keyStaCustomEquip + 4, keyCntCustomEquip)) != 0)
                    {
                        j = get_tap_key_idx(app.joyTrg, keyStaCustomEquip + 4, keyCntCustomEquip);
                        fl_tach_check = false;
                    }
                    else if ((app.joyTrg & tap_key_get(KEY_DIR_10, 1)) != 0)
                    {
                        // The KEY_DIR_10 tap sets up again from the current source item.
                        k = this.selSourceItemNum;
                        fl_tach_check = false;
                    }
                }
                if ((fl_tach_check != false) && (app.joyCnt & DEF_KEY_MOVE) != 0)
                {
                    // On the base button only bits 8 or 1 act, returning focus to the grid at
                    // selIdxCustomEquip.
                    if (actSelBaseButtom)
                    {
                        if ((app.joyCnt & (8 + 1)) != 0)
                        {
                            snd_req_sub(app, KEY_DIR_8, 1);
                            actSelBaseButtom = false;
                        }
                    }
                    else
                    {
                        // The grid is handled as two columns: c is the column (column 0 holds only
                        // entry 0), e is the row count of that column and d is the row within it.
                        // Adding c to d gives the flat index back.
                        c = (selIdxCustomEquip > 0) ? 1 : 0;
                        e = (selIdxCustomEquip > 0) ? keyCntCustomEquip - 1 : 1;
                        d = selIdxCustomEquip - c;

                        // In column 0, bits 1 and 8 move focus to the base button; in column 1
                        // they step the row with wraparound. With keyCntCustomEquip 4 and
                        // selIdxCustomEquip 3, c is 1, e is 3 and d is 2; bit 8 wraps d to 0, and
                        // the result is index 1.
                        if ((app.joyCnt & 1) != 0)
                        {
                            if (selIdxCustomEquip == 0)
                            {
                                snd_req_sub(app, KEY_DIR_8, 1);
                                actSelBaseButtom = true;
                            }
                            else
                            {
                                d--;
                                if (d < 0)
                                {
                                    d = e - 1;
                                }
                            }
                        }
                        else if ((app.joyCnt & 8) != 0)
                        {
                            if (selIdxCustomEquip == 0)
                            {
                                snd_req_sub(app, KEY_DIR_8, 1);
                                actSelBaseButtom = true;
                            }
                            else
                            {

                                d++;
                                if (d >= e)
                                {
                                    d = 0;
                                }
                            }
                        }
                        else if ((app.joyCnt & 128) != 0)
                        {
                            // Bit 128 moves from column 1 back to entry 0, or from entry 0 follows
                            // follow-on entry 0 through j.
                            if (c > 0)
                            {
                                c--;
                                d = 0;
                            }
                            else if (nextIdxCustomEquip.source != -1)
                            {
                                j = 0;
                            }
                        }
                        else if ((app.joyCnt & 64) != 0)
                        {
                            // Bit 64 moves from entry 0 to the first row of column 1 if that
                            // column exists. From column 1 it follows the entry of row d as j = 1
                            // + d, but only when isNextIdxCustomEquip(d) allows it.
                            if (c == 0)
                            {
                                if (keyCntCustomEquip > 1)
                                {
                                    c++;
                                    d = 0;
                                }
                            }
                            else if (isNextIdxCustomEquip(d))
                            {
                                j = c + d;
                            }
                        }

                        d += c;

                        // The move sound plays only when the flat index actually changed.
                        if (selIdxCustomEquip != d)
                        {
                            snd_req_sub(app, KEY_DIR_8, 1);

                            selIdxCustomEquip = d;
                        }
                    }

                }



                // A follow-on step takes priority over select: getNextItemNumCustomEquip(j) gives
                // the item number passed to setupCustomEquip.
                if (j != -1)
                {
                    b = getNextItemNumCustomEquip(j);
                    setupCustomEquip(app, b, -1, -1, false);
                    snd_req_sub(app, KEY_DIR_9, 1);

                }
                else if (k == -1)
                {
                    // Select on the base button sets up again from selSourceItemNum. On a grid
                    // entry, and only when isPhaCustom is false, it opens the material list if
                    // isAfterCustomEquip accepts that entry.
                    if (((app.joyTrg & _KEY_DIR_SELECT) != 0) || firstSel != 0)
                    {
                        if (actSelBaseButtom)
                        {
                            k = selSourceItemNum;
                        }
                        else if (isPhaCustom(app) == false)
                        {
                            var nowCtrlData = getNowCtrlItemNumCustomEquip(selIdxCustomEquip);
                            if (isAfterCustomEquip(nowCtrlData))
                            {
                                // The list cursor is saved because setListMaterialCustomEquip
                                // overwrites have_item_list, its count and shop_buy_num_list with
                                // the materials for selDestItemNum.
                                memoItemSta = app.itemIdxSta;
                                memoItemIdx = app.itemIdx;

                                snd_req_sub(app, KEY_DIR_9, 1);

                                this.selDestItemNum = nowCtrlData;
                                setListMaterialCustomEquip(selDestItemNum, ref app.have_item_list_max, ref app.have_item_list, ref app.shop_buy_num_list);


                                //相手側ソートList生成
                                app.itemIdx = 0;
                                app.itemIdxSta = 0;
                                // selSys 1 is the material list, with focus starting off the list
                                // (selOptSta 0).
                                app.selSys = 1;
                                app.selAsk = 1;
                                app.selOptSta = 0;

                            }
                        }
                    }
                }

                // k comes either from the KEY_DIR_10 tap or from a select on the base button; both
                // pass that item to setupCustomEquip with no list index.
                if (k != -1)
                {
                    setupCustomEquip(app, k, -1, -1, false);
                    snd_req_sub(app, KEY_DIR_9, 1);

                }



            }
            else if (app.selSys == 1)
            {

                // The material list is paged 8 at a time like the item list. selOptSta 1 means
                // focus is in the list and 0 means it is on the KEY_DIR_10 key; tapping a list
                // item only moves the cursor and never confirms.
                a = (app.have_item_list_max / 8) * 8;
                if (a == app.have_item_list_max)
                {
                    a -= 8;
                }

                d = menu_flick_chk(app, app.itemIdxSta, a);
                if (d == 0)
                {
                    d = page_window_touch_ctrl(app, 480, 174, KEY_DIR_14, KEY_DIR_22, (app.have_item_list_max + 8 - 1) / 8, app.itemIdxSta / 8);
                    if (d > 0)
                    {
                        if ((d - 1) != (app.itemIdxSta / 8))
                        {
                            snd_req_sub(app, KEY_DIR_9, 1);
                            menu_flick_set(app, d - 1, app.itemIdxSta, 8, 0);
                            // A page jump also puts focus into the list.
                            app.selOptSta = 1;

                        }
                        else
                        {
                            page_window_touch_init(app);
                        }
                    }
                }
                else if (d == 2)
                {
                    menu_flick_set(app, 0, app.itemIdxSta, 8, 1);
                }
                else if (d == 3)
                {
                    menu_flick_set(app, a / 8, app.itemIdxSta, 8, 1);
                }
                if ((d == 0) && (app.have_item_list_max > 0))
                {
                    // With focus off the list, a trigger in mask 12480 first brings focus into the
                    // list, and nothing else is read in that call.
                    if ((app.selOptSta == 0) && ((app.joyTrg & 12480) != 0))
                    {
                        app.selOptSta = 1;
                    }
                    else if ((app.joyCnt & (1024 + 128 + 64 + 8 + 1)) == 0)
                    {
                        if ((app.joyTrg & tap_key_get(14, 8)) != 0)
                        {
                            app.selOptSta = 1;
                            a = get_tap_key_idx(app.joyTrg, 14, 8) + app.itemIdxSta;
                            if (app.itemIdx != a)
                            {
                                snd_req_sub(app, KEY_DIR_8, 1);
                                app.itemIdx = a;
                            }
                        }
                        else if ((app.joyTrg & tap_key_get(KEY_DIR_10, 1)) != 0)
                        {
                            app.selOptSta = 0;
                            firstSel = 1;
                        }

                    }
                    else if ((app.selOptSta == 0) && ((app.joyTrg & _KEY_DIR_SELECT) != 0))
                    {
                        firstSel = 1;
                    }

                    // If isActCustomEquip rejects the materials, the state stays at selSys 1.
                    // Otherwise the saved cursor is restored and the weapon or armour list is
                    // rebuilt, because the material list replaced it, before the confirmation at
                    // selSys 2.
                    if (firstSel != 0)
                    {
                        //素材に使っているかのチェック

                        if (isActCustomEquip(app))
                        {

                            snd_req_sub(app, KEY_DIR_9, 1);

                            app.selSys = 2;
                            app.selAsk = 1;

                            app.itemIdxSta = memoItemSta;
                            app.itemIdx = memoItemIdx;

                            if (app.selGrp == 1)
                            {
                                soubi_list_set(app, -1, 1);
                            }
                            else
                            {
                                wep_list_set(app, app.scr_hensu[269 + app.show_chr]);
                            }
                        }
                    }
                    else if (app.selOptSta == 0)
                    {
                        // From focus 0, bit 1 or 8 enters the list through moveItemCursor, using
                        // that bit as the direction.
                        key_stk = 0;
                        if ((app.joyCnt & 1) != 0)
                        {
                            key_stk = 1;
                        }
                        else if ((app.joyCnt & 8) != 0)
                        {
                            key_stk = 8;
                        }

                        if (key_stk != 0)
                        {
                            moveItemCursor(app, key_stk, 8, app.have_item_list_max, 2, ref app.itemIdx, ref app.itemIdxSta);
                            snd_req_sub(app, KEY_DIR_8, 1);
                            app.selOptSta = 1;
                        }
                    }
                    else
                    {
                        a = app.itemIdx;
                        item_csr_ctrl3(app, 4, app.have_item_list_max, 2, ref app.itemIdx, ref app.itemIdxSta);
                        if (a == app.itemIdx)
                        {
                            // b is the position on the page, 0 to 7. Bit 1 from the first row (b <
                            // 2), or bit 8 from the last row or from one of the last two items,
                            // hands focus back to the KEY_DIR_10 key instead of moving.
                            b = app.itemIdx - app.itemIdxSta;
                            if ((app.joyCnt & 1) != 0)
                            {
                                snd_req_sub(app, KEY_DIR_8, 1);
                                if (b < (2))
                                {
                                    app.selOptSta = 0;
                                }
                                else
                                {
                                    moveItemCursor(app, 1, 8, app.have_item_list_max, 2, ref app.itemIdx, ref app.itemIdxSta);
                                }
                            }
                            else if ((app.joyCnt & 8) != 0)
                            {
                                snd_req_sub(app, KEY_DIR_8, 1);
                                if ((b >= 6) || ((app.itemIdx) >= (app.have_item_list_max - 2)))
                                {
                                    app.selOptSta = 0;
                                }
                                else
                                {
                                    moveItemCursor(app, 8, 8, app.have_item_list_max, 2, ref app.itemIdx, ref app.itemIdxSta);
                                }
                            }
                        }
                    }

                }
                // Same flick follow-up as in the item list, applied to the material list.
                a = app.itemIdxSta;
                d = menu_flick_ctrl(app, ref app.itemIdxSta, 8);
                if (d != 0)
                {
                    if (app.menu_flick_jump_idx >= 0)
                    {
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
                        app.itemIdx += app.itemIdxSta - a;
                    }
                    if (app.itemIdx >= app.have_item_list_max)
                    {
                        app.itemIdx = app.have_item_list_max - 1;
                    }
                }

            }

            else if (app.selSys < 3)
            {
                // In the confirmation, a tap on the keys at joyTrg bits 14 and 15 picks and
                // confirms in one step, and bits 128 and 64 toggle selAsk with (selAsk + 1) & 1.
                if (((app.joyCnt & (1024 + 128 + 64 + 8 + 1)) == 0) && ((app.joyTrg & (3 << 14)) != 0))
                {
                    app.selAsk = get_sc_key_idx(app.joyTrg & (3 << 14));
                    firstSel = 1;
                }


                if (((app.joyTrg & _KEY_DIR_SELECT) != 0) || firstSel != 0)
                {
                    snd_req_sub(app, KEY_DIR_9, 1);

                    // Any answer first returns to the grid; only selAsk 1 runs calcCustomEquip on
                    // the saved source and destination and moves to state 3.
                    app.selSys = 0;
                    if (app.selAsk == 1)
                    {
                        calcCustomEquip(app, selSourceItemNum, selDestItemNum);
                        app.selSys = 3;
                    }
                }
                else if ((app.joyCnt & (128 + 64)) != 0)
                {
                    app.selAsk = ((app.selAsk + 1) & 1);
                    snd_req_sub(app, KEY_DIR_8, 1);
                }

            }
            else
            {
                // In the result state, the trigger mask 17408 resets selSys and ends through
                // custom_end(app, 2).
                if ((app.joyTrg & 17408) != 0)
                {
                    app.selSys = 0;
                    snd_req_sub(app, KEY_DIR_9, 1);
                	
					custom_end(app,2);
                }
            }

        }
        else
        {
            // The other groups use a list of mnuMax entries paged 8 at a time by menu_csr and
            // menu_idx_start, with the same flick handling; selOpt 1 puts focus on the selUse
            // filter control.
            if (app.selSys == 0)
            {

                a = (app.mnuMax / 8) * 8;
                if (a == app.mnuMax)
                {
                    a -= 8;
                }
                d = menu_flick_chk(app, app.menu_idx_start, a);
                if (d == 0)
                {
                    d = page_window_touch_ctrl(app, 480, 174, KEY_DIR_14, KEY_DIR_22, (app.mnuMax + 8 - 1) / 8, app.menu_idx_start / 8);
                    if (d > 0)
                    {
                        if ((d - 1) != (app.menu_idx_start / 8))
                        {
                            snd_req_sub(app, KEY_DIR_9, 1);
                            menu_flick_set(app, d - 1, app.menu_idx_start, 8, 0);
                        }
                        else
                        {
                            page_window_touch_init(app);
                        }
                    }
                }
                else if (d == 2)
                {
                    menu_flick_set(app, 0, app.menu_idx_start, 8, 1);
                }
                else if (d == 3)
                {
                    menu_flick_set(app, a / 8, app.menu_idx_start, 8, 1);
                }
                if (d == 0)
                {
                    if ((app.joyCnt & (1024 + 128 + 64 + 8 + 1)) == 0)
                    {
                        // A tap from mask 1032192 picks an entry on the page, and tapping it again
                        // selects it. The _KEY_DIR_6 tap cycles the filter, but only when a filter
                        // is active or the list has entries.
                        if ((app.joyTrg & 1032192) != 0)
                        {
                            a = get_sc_key_idx(app.joyTrg & 1032192) + app.menu_idx_start;
                            if (app.menu_csr != a)
                            {
                                snd_req_sub(app, KEY_DIR_8, 1);
                                app.menu_csr = a;
                            }
                            else
                            {
                                firstSel = 1;
                            }
                            app.selOpt = 0;
                        }
                        else if ((app.selUse != 0) || (app.mnuMax > 0))
                        {
                            if ((app.joyTrg & _KEY_DIR_6) != 0)
                            {
                                app.selOpt = 1;
                                firstSel = 1;
                            }
                        }
                    }

                    // Select with focus on the list moves to the slot choice (selSys 2) with all
                    // four slot_param_lv set to -1; with focus on the filter, select cycles selUse
                    // instead.
                    if (((app.joyTrg & _KEY_DIR_SELECT) != 0) || firstSel != 0)
                    {
                        if (app.selOpt == 0)
                        {
                            if (app.mnuMax > 0)
                            {
                                snd_req_sub(app, KEY_DIR_9, 1);
                                app.selSys = 2;
                                app.selAsk = 1;
                                for (a = 0; a < 4; a++)
                                {
                                    app.slot_param_lv[a] = -1;
                                }
                                //武器idx
                                if (app.have_item_list[app.itemIdx] >= 150)
                                {
                                    list_csr = app.scr_hensu[1694 + (app.have_item_list[app.itemIdx] - 150)];
                                }
                                else
                                {
                                    list_csr = (short)((app.scr_hensu[1700 + app.have_item_list[app.itemIdx]] >> 8) & 0xff);
                                }
                                // Item 9999 needs a weapon with at least one slot; in every other
                                // case selAsk is reset to 0, the first of the three slot choices.
                                if (app.shop_item_list[app.menu_csr] == 9999)
                                {
                                    if (get_wep_slot_num(app, (Int16)list_csr) == 0)
                                    {
                                        // State 5 has no branch of its own and is left by the last
                                        // branch of this method, which returns to selSys 0.
                                        app.selSys = 5; //--適用不可			
                                    }
                                    else
                                    {
                                        app.selAsk = 0; //--選択確認をスキップ	
                                    }
                                }
                                else
                                {
                                    app.selAsk = 0; //--選択確認をスキップ	
                                }
                            }
                        }
                        else
                        {
                            snd_req_sub(app, KEY_DIR_9, 1);
                            // Cycles selUse over Length + 1 values and skips once past an entry
                            // equal to KEY_DIR_8; with three entries, selUse 3 wraps to 0.
                            app.selUse = (sbyte)((app.selUse + 1) % (wep_para_use_tbl.Length + 1));
                            if ((app.selUse != 0) && (wep_para_use_tbl[app.selUse - 1] == KEY_DIR_8))
                            {
                                app.selUse = (sbyte)((app.selUse + 1) % (wep_para_use_tbl.Length + 1));
                            }

                            // DEF_USE 0 means no filter. The cursor is reset because wep_list_set2
                            // rebuilds the list with the new filter.
                            DEF_USE = (app.selUse == 0 ? 0 : wep_para_use_tbl[app.selUse - 1]);

                            app.menu_csr = 0;
                            app.menu_idx_start = 0;
                            wep_list_set2(app, app.scr_hensu[269 + app.show_chr], app.have_item_list[app.itemIdx], DEF_USE);
                        }
                    }
                    else if (app.selOpt == 0)
                    {
                        i = app.menu_csr;
                        item_csr_ctrl3(app, 4, app.mnuMax, 2, ref app.menu_csr, ref app.menu_idx_start);
                        // When the cursor could not move and bit 8 or 1 is set, focus goes to the
                        // filter control.
                        if ((app.mnuMax > 0) && ((app.joyCnt & (8 | 1)) != 0) && (i == app.menu_csr))
                        {
                            snd_req_sub(app, KEY_DIR_8, 1);
                            app.selOpt = (sbyte)(1);
                        }
                    }
                    else if (app.mnuMax > 0)
                    {
                        if ((app.joyCnt & 1) != 0)
                        {
                            snd_req_sub(app, KEY_DIR_8, 1);
                            // From the filter, bit 1 lands on the page's last row in the
                            // remembered column and steps back by 2 while past the end; with start
                            // 8, column 1 and mnuMax 12 this gives 15, 13, then 11. Bit 8 lands on
                            // the first row instead.
                            app.menu_csr = app.menu_idx_start + (8 - 2) + app.menu_csr % 2;
                            while (app.menu_csr >= app.mnuMax)
                            {
                                app.menu_csr -= 2;
                            }
                            app.selOpt = 0;
                        }
                        else if ((app.joyCnt & 8) != 0)
                        {
                            snd_req_sub(app, KEY_DIR_8, 1);
                            app.menu_csr = app.menu_idx_start + app.menu_csr % 2;
                            app.selOpt = 0;
                        }
                    }
                }
                // Same flick follow-up as the item list, applied to menu_csr and menu_idx_start.
                a = app.menu_idx_start;
                d = menu_flick_ctrl(app, ref app.menu_idx_start, 8);
                if (d != 0)
                {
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
                        app.menu_csr += app.menu_idx_start - a;
                    }
                    if (app.menu_csr >= app.mnuMax)
                    {
                        app.menu_csr = app.mnuMax - 1;
                    }
                }

            }
            //詳細表示
            else if ((app.selSys < 3) || (app.selSys == 7))
            {
                // selSys 2 offers three slot choices and selSys 7 offers two; in state 7, choice 1
                // goes ahead and 0 returns to state 6.
                a = 2;
                if (app.selSys == 2)
                {
                    a = 3;
                }

                if (((app.joyCnt & (1024 + 128 + 64 + 8 + 1)) == 0) && ((app.joyTrg & tap_key_get(14, a)) != 0))
                {
                    app.selAsk = get_tap_key_idx(app.joyTrg, 14, a);
                    firstSel = 1;
                }
                if (((app.joyTrg & _KEY_DIR_SELECT) != 0) || firstSel != 0)
                {
                    snd_req_sub(app, KEY_DIR_9, 1);
                    //--２段階選択の場合は戻る先を可変で指定
                    if (app.selSys == 7)
                    {
                        app.selSys = 6;
                    }
                    else
                    {
                        app.selSys = 0;
                    }

                    // In the three-choice step every choice goes ahead. wk = selAsk + 1 (1 to 3)
                    // is stored as the slot and in shop_all_price, and weapon parameters 10 + wk
                    // and 2 + wk decide the next state; choice 0 reads parameters 11 and 3.
                    if (a == 3)
                    {
                        wk = 1 + app.selAsk;
                        app.slot_param_lv[0] = (Int16)(wk);
                        app.shop_all_price = (wk);
                        
                        app.selSys = (sbyte)(3);
                        wep_idx = getParaNumHaveItem(app, app.have_item_list[app.itemIdx]);

                        i = get_wep_param(app, wep_idx, 10 + wk);
                        j = get_wep_param(app, wep_idx, 2 + wk);

                        // For item 9999, only a zero parameter 10 + wk leads to state 8; otherwise
                        // the state stays 3.
                        if (app.shop_item_list[app.menu_csr] == 9999) //--特殊改造アイテムか?
                        {
                            if (i == 0)
                            {
                                //--改造不可（このスロットに装着可能な改造屋ではない）
                                app.selSys = (sbyte)(8);
                            }
                        }
                        else
                        {
                        	Int32 max_slot_num;
                            // For other items, if parameter 10 + wk equals the item's slot type
                            // and parameter 2 + wk is 4 or more, the state becomes 9. Every other
                            // case goes to the two-choice state 11 with selItm 1 preselected.
                            max_slot_num = getSlotTypeFromSlotTypeAddItem(app.shop_item_list[app.menu_csr]); //--武器に適用可能なスロットタイプ（１～４）
                            if (i == max_slot_num)
                            {
                                if (j >= 4)
                                {
                                    //--追加可能スロットなし
                                    app.selSys = (sbyte)(9);
                                }
                                else
                                {
                                    //--武属性追加可能スロット
                                    app.selSys = 11;
                                    app.selItm = 1;
                                }
                            }
                            else
                            {
                                app.selSys = (sbyte)(11);
                                app.selItm = 1;
                            }
                        }
                    }
                    else if (app.selAsk == 1)
                    {
                        //--はい
                        app.selSys = (sbyte)(3);
                    }
                }
                else if ((app.joyCnt & 128) != 0)
                {
                    // Bits 128 and 64 step selAsk with wraparound over a choices; in the
                    // three-choice step, stepping back from 0 gives 2.
                    app.selAsk--;
                    if (app.selAsk < 0)
                    {
                        app.selAsk = (sbyte)(a - 1);
                    }
                    snd_req_sub(app, KEY_DIR_8, 1);
                }
                else if ((app.joyCnt & 64) != 0)
                {
                    app.selAsk++;
                    if (app.selAsk >= a)
                    {
                        app.selAsk = 0;
                    }
                    snd_req_sub(app, KEY_DIR_8, 1);
                }

            }
            //--2段階選択
            else if (app.selSys == 6)
            {
                // Two-step pick among selPos choices held in selItm; tapping the same choice twice
                // selects it. Selecting moves to state 7 with selAsk 1, whose answer leads to 3 or
                // back here.
                b = app.selItm;
                if (((app.joyCnt & (1024 + 128 + 64 + 8 + 1)) == 0) && ((app.joyTrg & (15 << 14)) != 0))
                {
                    app.selItm = (sbyte)(get_sc_key_idx(app.joyTrg & (15 << 14)));
                    if (b == app.selItm)
                    {
                        firstSel = 1;
                    }
                    else
                    {
                        snd_req_sub(app, KEY_DIR_8, 1);
                    }

                }
                if (((app.joyTrg & _KEY_DIR_SELECT) != 0) || firstSel != 0)
                {
                    snd_req_sub(app, KEY_DIR_9, 1);

                    app.selSys = 7;
                    app.selAsk = 1;
                }
                else if ((app.joyCnt & 128) != 0)
                {
                    app.selItm--;
                    if (app.selItm < 0)
                    {
                        app.selItm += app.selPos;
                    }

                    snd_req_sub(app, KEY_DIR_8, 1);
                }
                else if ((app.joyCnt & 64) != 0)
                {
                    app.selItm++;
                    if (app.selItm >= app.selPos)
                    {
                        app.selItm = 0;
                    }

                    snd_req_sub(app, KEY_DIR_8, 1);
                }

                // Each change of selItm is copied into slot_param_lv[0] and shop_all_price at
                // once.
                if (b != app.selItm)
                {
                    app.slot_param_lv[0] = (short)(app.selItm);
                    app.shop_all_price = (app.selItm);
                }




            }
            //--選択不可、改造不可、こいつは使えない
            else if ((app.selSys == 8) || (app.selSys == 9) || (app.selSys == 10))
            {
                // States 8, 9 and 10 wait for the trigger mask 17408 and then return to the
                // three-choice step.
                if ((app.joyTrg & 17408) != 0)
                {
                    snd_req_sub(app, KEY_DIR_9, 1);
                    app.selSys = (sbyte)(2);
                }
            }
            else if (app.selSys == 11)
            {
                // Two choices in selItm: 1 goes on to state 3, and 0 goes back to the slot choice
                // at selSys 2.
                a = 2;
                b = app.selItm;
                if (((app.joyCnt & (1024 + 128 + 64 + 8 + 1)) == 0) && ((app.joyTrg & (3 << 14)) != 0))
                {
                    app.selItm = (sbyte)(get_sc_key_idx(app.joyTrg & (3 << 14)));
                    if (b == app.selItm)
                    {
                        firstSel = 1;
                    }
                    else
                    {
                        snd_req_sub(app, KEY_DIR_8, 1);
                    }
                }
                if (((app.joyTrg & _KEY_DIR_SELECT) != 0) || firstSel != 0)
                {
                    snd_req_sub(app, KEY_DIR_9, 1);
                    if (app.selItm == 1)
                    {
                        app.selSys = (sbyte)(3);
                    }
                    else
                    {
                        app.selSys = (sbyte)(2);
                    }
                }
                else if ((app.joyCnt & 128) != 0)
                {
                    app.selItm--;
                    if (app.selItm < 0)
                    {
                        app.selItm += a;
                    }

                    snd_req_sub(app, KEY_DIR_8, 1);
                }
                else if ((app.joyCnt & 64) != 0)
                {
                    app.selItm++;
                    if (app.selItm >= a)
                    {
                        app.selItm = 0;
                    }

                    snd_req_sub(app, KEY_DIR_8, 1);
                }
            }
            else if ((app.joyTrg & 17408) != 0)
            {
                // Every remaining state, including 3 and 5, waits for the trigger mask 17408. From
                // state 3 it returns to the item list (selEqu 1) through custom_end(app, 1), and
                // in every case selSys goes back to 0.
                snd_req_sub(app, KEY_DIR_9, 1);
                if (app.selSys == 3)
                {
                    app.selEqu = (sbyte)(1);
                    app.selOpt = (sbyte)(0);
                    custom_end(app, 1);
                }
                app.selSys = (sbyte)(0);
            }

        }



    }
}
