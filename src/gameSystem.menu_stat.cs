/*
 * Runs the status screen and the weapon-customize steps of the game menu. It also builds the skill
 * list that opens from the status screen. menu_stat_init resets the cursors and pushes
 * menu_stat_ctrl, menu_stat_draw and menu_stat_ret through add_menu; the control and draw handlers
 * then share the app fields each frame, and the return handler restores the main menu before
 * kill_menu. custom_end commits a customize choice in a fixed order: take the weapon off its
 * owner, rewrite its level, experience and slots, put it back, drop stale accessories and skills,
 * then clamp HP, MP and the list cursor. Almost all game state is read and written through the
 * shared scr_hensu array.
 */
using UnityEngine;

public partial class gameSystem {
	/// <summary>
	/// Indexed by accessory item code minus 424; each row is a run of triples (kind, value matched
	/// against skill_data_tbl[i][6], value matched against skill_type_tbl[i]), so a row holds
	/// Length/3 triples.
	/// </summary>
	private byte[][]	ace_use_skill_type_tbl				= {};
	/// <summary>
	/// Indexed [character, field]: fields 0 to 2 are the texts shown under the three
	/// personal_data_idx headings, 3 is the height and 4 the weight on status page 1.
	/// </summary>
	private string[,]	personal_data						= new string[0,0];
	private string[]	personal_data_idx					= {};
	/// <summary>
	/// Indexed by skill number; compared with the third entry of each ace_use_skill_type_tbl
	/// triple.
	/// </summary>
	private int[]	skill_type_tbl						= {};
	private int[]	skl_max_tbl							= new int[13];	// placeholder: the skill ranges of the five element groups and eight characters are unknown; all empty (each skill reads as group 0)
	private int[]	skl_start_tbl						= new int[13];	// placeholder: as skl_max_tbl

    /// <summary>
    /// Back handler of the customize menu, which steps back one level according to selSys. For
    /// example, selSys 0 with selEqu 0 leaves to the main menu, and selSys 7 only returns to 6.
    /// </summary>
    void menu_custom_ret(gameSystem.GameLib app) {
        if(app.selSys==0) {
            if(app.selEqu==0) {
                app.sftKeyChg2=0;
                app.genCnt=0;
                app.show_chr_sel=0;
                // Puts the main-menu cursor back on selMnu before kill_menu pops this layer.
                sel_ctrl_sub_init(app,2,app.selMnu,KEY_DIR_SC_UP,6,1);
                app.menu_title="MENU";
                app.sub_cock_draw_cancel_flg=0;
                kill_menu();
            }
            else if(app.selGrp==0) {
                if(app.selEqu!=0) {
                    --app.selEqu;
                    app.selOpt=0;
                }
            }
            else if(app.selEqu!=0) {
                --app.selEqu;
                app.selOpt=0;
            }
        }
        else if(app.selSys==1) {
            // Leaving list picking restores the scroll saved in memoItemSta/memoItemIdx and
            // rebuilds the list: accessories for group 1, otherwise the weapons of the shown
            // character.
            app.selSys=0;
            app.itemIdxSta=memoItemSta;
            app.itemIdx=memoItemIdx;
            if(app.selGrp==1) {
                soubi_list_set(app,-1,1);
            }
            else {
                wep_list_set(app,app.scr_hensu[269+app.show_chr]);
            }
        }
        else {
            if(app.selSys==3) {
                // Groups 0 and 1 go through custom_end mode 2, which sets selEqu 1 and rebuilds
                // the list; other groups only reset the cursors. Both then fall through to selSys
                // 0.
                if(app.selGrp==0||app.selGrp==1) {
                    custom_end(app,2);
                }
                else {
                    app.selEqu=1;
                    app.selOpt=0;
                }
            }
            else if(app.selSys==7) {
                app.selSys=6;
                // Returns so that selSys=0 below does not undo the step back to 6.
                return;
            }
            app.selSys=0;
        }
    }

    /// <summary>
    /// Pushes a menu layer whose three handlers have empty bodies, so while it is on top no input
    /// or drawing is handled by it.
    /// </summary>
    void menu_custom_sub_init(gameSystem.GameLib app) {
        add_menu(new gameSystem.Delegate(menu_custom_sub_ctrl), new gameSystem.Delegate(menu_custom_sub_draw), new gameSystem.Delegate(menu_custom_sub_ret));
    }

    void menu_custom_sub_ctrl(gameSystem.GameLib app) {
        
    }

    void menu_custom_sub_draw(gameSystem.GameLib app) {
        
    }

    void menu_custom_sub_ret(gameSystem.GameLib app) {
        
    }

    /// <summary>
    /// Mode 2 only rebuilds the list. Mode 0 commits a level-up from the chosen materials. Any
    /// other mode edits the slot chosen in slot_param_lv[0]: item 9999 clears it, any other item
    /// sets its type. Every branch except mode 2 ends with the HP/MP and cursor clamps.
    /// </summary>
    void custom_end(gameSystem.GameLib app,int mode) {
        if(mode==2) {
            app.selEqu=1;
            app.selOpt=0;
            if(app.selGrp==1) {
                soubi_list_set(app,-1,1);
            }
            else {
                wep_list_set(app,app.scr_hensu[269+app.show_chr]);
            }
        }
        else {
            int slot;
            int wep_idx;
            int slot_lv;
            int slot_type;
            int i;
            int hflg=0;
            int haju=0;
            // List entries of 150 or more stand for the weapon equipped by character (entry-150),
            // and its weapon index is read from 1694+chr. For example, entry 152 reads
            // scr_hensu[1696]. Lower entries take bits 8 to 15 of scr_hensu[1700+entry].
            if(app.have_item_list[app.itemIdx]>=150) {
                wep_idx=app.scr_hensu[1694+(app.have_item_list[app.itemIdx]-150)];
            }
            else {
                wep_idx=app.scr_hensu[1700+app.have_item_list[app.itemIdx]]>>8&255;
            }
            if(mode==0) {
                // An equipped weapon is taken off (9999) before its parameters change; its 514 and
                // 1694 values are kept in haju/hflg so it can be put back afterwards.
                if(app.have_item_list[app.itemIdx]>=150) {
                    haju=app.scr_hensu[514+(app.have_item_list[app.itemIdx]-150)];
                    hflg=app.scr_hensu[1694+(app.have_item_list[app.itemIdx]-150)];
                    item_soubi_sub(app,0,9999,app.have_item_list[app.itemIdx]-150,-1,1,1,false);
                }
                // At a combined level of 999 or more, all experience parts are zeroed so the
                // stored experience is 0 at the cap.
                if(app.custom_base_lv+app.custom_add_lv>=999) {
                    app.custom_base_exp=0;
                    app.custom_add_exp=0;
                    app.custom_sub_exp=0;
                }
                set_wep_param(app,wep_idx,1,app.custom_base_lv+app.custom_add_lv);
                // Parameter 1 is the level and parameter 0 the experience, stored as base+add-sub.
                // For example, 120+50-30 gives 140.
                set_wep_param(app,wep_idx,0,(app.custom_base_exp+app.custom_add_exp)-app.custom_sub_exp);
                // scr_hensu[1078] keeps the highest weapon level reached; trophy_data_chk is run
                // only when it rises.
                if(app.scr_hensu[1078]<app.custom_base_lv+app.custom_add_lv) {
                    app.scr_hensu[1078]=(short)(app.custom_base_lv+app.custom_add_lv);
                    trophy_data_chk(app,1078);
                }
                // The four slots keep their levels in parameters 2 to 5 and their types in 10 to
                // 13. Each slot gains slot_param_lv[slot], capped at lv_max. For example, level 95
                // plus 10 with cap 100 adds only 5; a slot already at the cap is skipped.
                slot=0;
                while(slot<4) {
                    slot_lv=get_wep_param(app,wep_idx,2+slot);
                    slot_type=get_wep_param(app,wep_idx,10+slot);
                    int lv_max=100;
                    if(slot_type==KEY_DIR_8) {
                        lv_max=KEY_DIR_11;
                    }
                    if(app.slot_param_lv[slot]>0&&slot_lv<lv_max) {
                        int add;
                        if(slot_lv+app.slot_param_lv[slot]>lv_max) {
                            add=lv_max-slot_lv;
                        }
                        else {
                            add=app.slot_param_lv[slot];
                        }
                        set_wep_param(app,wep_idx,2+slot,slot_lv+add);
                    }
                    slot++;
                }
                if(app.have_item_list[app.itemIdx]>=150) {
                    // The equip value is rebuilt as the low byte of hflg shifted by KEY_DIR_2,
                    // ORed with the low 16 bits of haju (shift binds before & and |), and then
                    // handed back to the same character.
                    haju=(hflg&255)<<KEY_DIR_2|haju&65535;
                    item_soubi_sub(app,0,haju,app.scr_hensu[269+app.show_chr],-1,1,1,false);
                }
                // Every marked material below 150 is removed from stock. For entries of 150 or
                // more only the last marked one is kept in add_item, and that character's weapon
                // is taken off at 159.
                int add_item=0;
                i=0;
                while(i<app.mnuMax) {
                    if(app.shop_buy_num_list[i]!=0) {
                        if(app.shop_item_list[i]<150) {
                            del_have_wep_item_list(app,app.shop_item_list[i],0);
                        }
                        else {
                            add_item=app.shop_item_list[i];
                        }
                    }
                    i++;
                }
                if(add_item>=150) {
                    item_soubi_sub(app,0,9999,add_item-150,-1,0,2,false);
                }
                del_have_wep_item_list(app,-1,1);
                app.selEqu=1;
                app.selOpt=0;
                wep_list_set(app,app.scr_hensu[269+app.show_chr]);
            }
            else if(app.shop_item_list[app.menu_csr]==9999) {
                if(app.have_item_list[app.itemIdx]>=150) {
                    haju=app.scr_hensu[514+(app.have_item_list[app.itemIdx]-150)];
                    hflg=app.scr_hensu[1694+(app.have_item_list[app.itemIdx]-150)];
                    item_soubi_sub(app,0,9999,app.have_item_list[app.itemIdx]-150,-1,1,1,false);
                }
                slot=app.slot_param_lv[0];
                set_wep_param(app,wep_idx,10+slot,0);
                set_wep_param(app,wep_idx,2+slot,0);
                if(app.have_item_list[app.itemIdx]>=150) {
                    haju=(hflg&255)<<KEY_DIR_2|haju&65535;
                    item_soubi_sub(app,0,haju,app.scr_hensu[269+app.show_chr],-1,1,1,false);
                    remove_ace_chk(app,app.scr_hensu[269+app.show_chr]);
                    ace_skill_reset(app,app.scr_hensu[269+app.show_chr]);
                }
                item_chk(app,KEY_DIR_ANA_ALL,0);
            }
            else {
                if(app.have_item_list[app.itemIdx]>=150) {
                    haju=app.scr_hensu[514+(app.have_item_list[app.itemIdx]-150)];
                    hflg=app.scr_hensu[1694+(app.have_item_list[app.itemIdx]-150)];
                    item_soubi_sub(app,0,9999,app.have_item_list[app.itemIdx]-150,-1,1,1,false);
                }
                // A slot item of the same type raises the slot level by one, while a different
                // type restarts it at 1; the level is capped at 4. For example, type 3 at level 2
                // plus a type 3 item gives 3, and a type 5 item gives type 5 at level 1. When
                // add_type is -1 the slots are left as they are.
                int add_type=getSlotTypeFromSlotTypeAddItem(app.shop_item_list[app.menu_csr]);
                if(add_type!=-1) {
                    int sel_slot=app.slot_param_lv[0];
                    int cur_type=get_wep_param(app,wep_idx,10+sel_slot);
                    int lv=get_wep_param(app,wep_idx,2+sel_slot);
                    if(add_type!=cur_type) {
                        lv=0;
                    }
                    lv++;
                    if(lv>4) {
                        lv=4;
                    }
                    set_wep_param(app,wep_idx,10+sel_slot,add_type);
                    set_wep_param(app,wep_idx,2+sel_slot,lv);
                    if(app.have_item_list[app.itemIdx]>=150) {
                        haju=(hflg&255)<<KEY_DIR_2|haju&65535;
                        item_soubi_sub(app,0,haju,app.scr_hensu[269+app.show_chr],-1,1,1,false);
                        remove_ace_chk(app,app.scr_hensu[269+app.show_chr]);
                        ace_skill_reset(app,app.scr_hensu[269+app.show_chr]);
                    }
                    item_chk(app,app.shop_item_list[app.menu_csr],0);
                }
                del_have_wep_item_list(app,-1,1);
                wep_list_set(app,app.scr_hensu[269+app.show_chr]);
            }
            int chr_idx=app.scr_hensu[269+app.show_chr];
            // Parameter 6 is current HP and 8 its maximum, so HP is lowered to a maximum that the
            // change reduced.
            if(chr_para_get(app,chr_idx,8)<chr_para_get(app,chr_idx,6)) {
                sint_set2(app,app.scr_hensu,394+chr_idx,1115+chr_idx,chr_para_get(app,chr_idx,8));
            }
            // MP is clamped the same way: 410 is current MP and the sum of 418, 554 and 730 is its
            // maximum.
            if(app.scr_hensu[418+chr_idx]+app.scr_hensu[554+chr_idx]+app.scr_hensu[730+chr_idx]<app.scr_hensu[410+chr_idx]) {
                app.scr_hensu[410+chr_idx]=(short)(app.scr_hensu[418+chr_idx]+app.scr_hensu[554+chr_idx]+app.scr_hensu[730+chr_idx]);
            }
            // The list shows 8 rows per page. For example, with 16 entries and a page start of 16,
            // 16/8*8 is 16, which equals the count, so the start moves back to 8 and the cursor
            // moves up one.
            if(app.have_item_list_max<=8) {
                app.itemIdxSta=0;
            }
            else if(app.itemIdxSta+8>app.have_item_list_max) {
                app.itemIdxSta=app.have_item_list_max/8*8;
                if(app.itemIdxSta==app.have_item_list_max) {
                    app.itemIdxSta-=8;
                    app.itemIdx--;
                }
            }
            // Pulls the cursor back inside a list that shrank; an empty list leaves it unchanged.
            while(app.have_item_list_max>0&&app.itemIdx>=app.have_item_list_max) {
                app.itemIdx--;
            }
        }
    }

    // Accessories in slots the equipped weapon no longer opens (no weapon, or slot type 0) go back
    // to stock.
    void remove_ace_chk(gameSystem.GameLib app,int chr) {
        // An accessory in slot s is stored at soubi_idx_tbl[2+s]+chr, and values of 100 or more
        // count as an item. It is removed when scr_hensu[514+chr] is below 100 or the weapon's
        // slot type is 0 or less.
        for(int slot=0;slot<4;slot++) {
            if(app.scr_hensu[soubi_idx_tbl[2+slot]+chr]>=100&&(app.scr_hensu[514+chr]<100||get_wep_param(app,app.scr_hensu[1694+chr],10+slot)<=0)) {
                item_soubi(app,2+slot,9999,chr,-1,0);
            }
        }
    }

    // After the equipment changed: a registered auto command (984: 3 = skill) naming a magic or
    // skill chr can no longer use, such as one an accessory gave, goes back to a plain attack (4).
    void ace_skill_reset(gameSystem.GameLib app,int chr) {
        // Only skill numbers below 173 are checked; registered numbers of 173 or more are kept.
        if(app.scr_hensu[984+chr]==3&&app.scr_hensu[992+chr]<173&&!chr_skill_have_chk(app,chr,app.scr_hensu[992+chr])) {
            app.scr_hensu[984+chr]=4;
            app.scr_hensu[992+chr]=0;
        }
    }

    // Script commands (EQU_SET and the like) change weapons and slots, so the party's accessories
    // are checked against them again after each one.
    void ace_soubi_hensu_chk(gameSystem.GameLib app) {
        // The six party positions are scr_hensu 269 to 274; negative entries are empty and
        // skipped.
        for(int i=0;i<6;i++) {
            int chr=app.scr_hensu[269+i];
            if(chr>=0) {
                remove_ace_chk(app,chr);
                ace_skill_reset(app,chr);
            }
        }
    }

    void menu_stat_init(gameSystem.GameLib app) {
        app.sftKeyChg=3;
        app.sftKeyChg2=0;
        app.show_chr_sel=1;
        app.show_chr=0;
        int ch_idx=app.scr_hensu[269+app.show_chr];
        app.selGrp=0;
        app.selSys=0;
        app.selOpt=0;
        app.selOptSta=1;
        // genCnt is a seconds digit minus one, wrapped into 0–9; for example, at second 40 it is
        // 9. menu_stat_draw advances genFlg (0 to 3) when the clock's last digit reaches genCnt,
        // then sets genCnt from the new time, so that happens again 9 seconds later.
        app.genCnt=System.DateTime.Now.Second%10-1;
        if(app.genCnt<0) {
            app.genCnt+=10;
        }
        app.genFlg=0;
        sel_ctrl_init(app,0,app.selSys,1);
        app.sub_cock_draw_cancel_flg=1;
        menu_stat_img_set(app,ch_idx);
        app.menu_title="ステータス";
        menu_flick_init(app);
        page_window_touch_init(app);
        // After this, ctrl and draw run every frame and ret runs on back.
        add_menu(new gameSystem.Delegate(menu_stat_ctrl), new gameSystem.Delegate(menu_stat_draw), new gameSystem.Delegate(menu_stat_ret));
    }

    void menu_stat_ctrl(gameSystem.GameLib app) {
        int key_idx;
        int ch_idx;
        int type=0;
        // While scr_hensu[305] is 1, no input is read.
        if(app.scr_hensu[305]==1) {
            return;
        }
        int ret;
        int csr_tmp=app.show_chr;
        // Direct touch keys work only while none of the joyCnt bits in this mask are held. One key
        // group picks selSys and sets type 1, which opens the skill screen below; the other picks
        // a character and sets type 2.
        if((app.joyCnt&1225L)==0) {
            if((app.joyTrg&29360128L)!=0) {
                key_idx=get_sc_key_idx(app.joyTrg&29360128L)-8;
                app.selSys=key_idx;
                sel_ctrl_init(app,0,app.selSys,1);
                type=1;
                app.selOptSta=1;
            }
            else if((app.joyTrg&4063232L)!=0) {
                key_idx=get_sc_key_idx(app.joyTrg&4063232L)-3;
                if(key_idx!=app.show_chr) {
                    app.show_chr=(sbyte)key_idx;
                    type=2;
                }
                app.selOptSta=1;
            }
        }
        // selOptSta 0 is the character row, where left and right wrap around player_max (for
        // example, 0 left becomes 3 with four players) and either confirm key moves to page mode.
        // type 2 lets a touched portrait apply even in page mode.
        if(app.selOptSta==0||type==2) {
            if((app.joyTrg&128L)!=0) {
                app.show_chr--;
                if(app.show_chr<0) {
                    app.show_chr+=app.player_max;
                }
            }
            else if((app.joyTrg&64L)!=0) {
                app.show_chr++;
                if(app.show_chr>=app.player_max) {
                    app.show_chr=0;
                }
            }
            else if((app.joyTrg&1L)!=0) {
                snd_req_sub(app,KEY_DIR_8,1);
                app.selOptSta=1;
                app.selSys=0;
                sel_ctrl_init(app,0,app.selSys,1);
            }
            else if((app.joyTrg&8L)!=0) {
                snd_req_sub(app,KEY_DIR_8,1);
                app.selOptSta=1;
                app.selSys=0;
                sel_ctrl_init(app,0,app.selSys,1);
            }
            // Each character change reloads the portrait and resets the flick and touch state, so
            // no slide carries over.
            if(csr_tmp!=app.show_chr) {
                snd_req_sub(app,KEY_DIR_8,1);
                ch_idx=app.scr_hensu[269+app.show_chr];
                app.selOpt=0;
                menu_stat_img_set(app,ch_idx);
                menu_flick_init(app);
                page_window_touch_init(app);
            }
        }
        else {
            int max_page=2;
            // menu_flick_chk returns 0 when no flick is found, and 2 or 3 to jump to the first or
            // last page. Touch results above 0 are 1-based page numbers, and touching the current
            // page only resets the touch state.
            ret=menu_flick_chk(app,app.selGrp,max_page-1);
            if(ret==0) {
                ret=page_window_touch_ctrl(app,480,KEY_DIR_4,KEY_DIR_14,KEY_DIR_22,max_page,app.selGrp);
                if(ret>0) {
                    if(ret-1!=app.selGrp) {
                        snd_req_sub(app,KEY_DIR_9,1);
                        menu_flick_set(app,ret-1,app.selGrp,1,0);
                    }
                    else {
                        page_window_touch_init(app);
                    }
                }
            }
            else if(ret==2) {
                menu_flick_set(app,0,app.selGrp,1,1);
            }
            else if(ret==3) {
                menu_flick_set(app,max_page-1,app.selGrp,1,1);
            }
            if(ret==0) {
                // The select key, or an icon touched at 301, opens the magic and skill screen.
                if((app.joyTrg&_KEY_DIR_SELECT)!=0||type==1) {
                    snd_req_sub(app,KEY_DIR_9,1);
                    menu_stat_skill_init(app);
                }
                else {
                    app.selSys=sel_ctrl(app);
                    if((app.joyTrg&1L)!=0) {
                        snd_req_sub(app,KEY_DIR_8,1);
                        app.selOptSta=0;
                    }
                    else if((app.joyTrg&8L)!=0) {
                        snd_req_sub(app,KEY_DIR_8,1);
                        app.selOptSta=0;
                    }
                    else if((app.joyCnt&128L)!=0||(app.joyTrg&_KEY_DIR_SC_UP)!=0) {
                        snd_req_sub(app,KEY_DIR_8,1);
                        if(app.selGrp>0) {
                            app.menu_pos_add_x=0;
                            app.menu_pos_spd_x=1;
                        }
                        else {
                            menu_flick_set(app,max_page-1,app.selGrp,1,1);
                        }
                    }
                    else if((app.joyCnt&64L)!=0||(app.joyTrg&_KEY_DIR_SC_DN)!=0) {
                        snd_req_sub(app,KEY_DIR_8,1);
                        if(app.selGrp<max_page-1) {
                            app.menu_pos_add_x=0;
                            app.menu_pos_spd_x=-1;
                        }
                        else {
                            menu_flick_set(app,0,app.selGrp,1,1);
                        }
                    }
                }
            }
            // menu_flick_ctrl moves the slide and updates selGrp by ref; when it returns nonzero
            // and a jump target is pending, selGrp takes the target and -1 marks the target as
            // used.
            ret=menu_flick_ctrl(app,ref app.selGrp,1);
            if(ret!=0&&app.menu_flick_jump_idx>=0) {
                app.selGrp=app.menu_flick_jump_idx;
                app.menu_flick_jump_idx=-1;
            }
        }
    }

    void menu_stat_draw(gameSystem.GameLib app) {
        int col;
        int param;
        int val;
        int px;
        int base_x;
        int base_y;
        int panel_x;
        int panel_y;
        int i;
        int w;
        int h;
        int p;
        int tmp_y=60;
        int s=1;
        int p2=1;
        int cc=100;
        int fi=0;
        int fy=0;
        int page;
        // Three scr_hensu bases for each of STR, VIT, INT and SPD; the value shown is the sum of
        // the three entries at base+idx.
        int[][] px_tbl2 = {
            new int[3] {474, 562, 936},
            new int[3] {490, 570, 944},
            new int[3] {498, 586, 960},
            new int[3] {506, 578, 952}
        };

        // Per-character offsets for the portrait position; only rows 1, 2 and 4 move it, and only
        // sideways.
        int[,] text_col_tbl=new int[5,2];
        text_col_tbl[1,0]=-43;
        text_col_tbl[2,0]=-32;
        text_col_tbl[4,0]=46;
        string[] str=new string[4] {"ＳＴＲ","ＶＩＴ","ＩＮＴ","ＳＰＤ"};
        int[] idx_col_tbl={16776192,16747695,65520};
        int[] icon_code_05={59};
        int[] icon_code_05_2={-1};
        int idx=app.scr_hensu[269+app.show_chr];
        int max_page=2;
        // During a jump the page frame is drawn at the target page with no slide offset.
        if(app.menu_flick_jump_idx>=0) {
            page_window_draw(app,480,KEY_DIR_4,KEY_DIR_14,KEY_DIR_22,max_page,app.menu_flick_jump_idx,0,960);
        }
        else {
            page_window_draw(app,480,KEY_DIR_4,KEY_DIR_14,KEY_DIR_22,max_page,app.selGrp,app.menu_pos_add_x,960);
        }
        if(System.DateTime.Now.Second%10==app.genCnt) {
            app.genFlg++;
            if(app.genFlg>3) {
                app.genFlg=0;
            }
            app.genCnt=System.DateTime.Now.Second%10-1;
            if(app.genCnt<0) {
                app.genCnt+=10;
            }
        }
        // While the portrait is still loading, a loading text is drawn in its place.
        if(menu_stat_img_set_flg!=0) {
            __setColor(app,16777215);
            setHutiColor(app,0);
            drawString_sub(app,"Ｎｏｗ Ｌｏａｄｉｎｇ",664,300,9);
        }
        else {
            menu_bup_draw(app,432+text_col_tbl[idx,0],8+text_col_tbl[idx,1],idx,app.genFlg,0,100);
        }
        base_x=0;
        base_y=0;
        drag_area_set(0,-screen_ofx,-screen_ofy,screen_width,screen_height,0,0,0,0,0,0,0,0);
        setFont(0,KEY_DIR_16);
        __setColor(app,16777215);
        setShadowColor(app,0);
        drawString_sub(app,get_chr_name(app,idx),199,72-tmp_y+10,9);
        i=0;
        // One icon only. When its key is held it is scaled to cc percent and recentred by half the
        // lost size; for example, a width of 100 at 90 percent gives an offset of 5.
        while(i<1) {
            param=100;
            cc=100;
            fi=0;
            fy=0;
            // The icon is highlighted only in page mode and only while sys_save[KEY_DIR_17] is
            // set.
            if(i==app.selSys&&app.selOptSta!=0&&app.sys_save[KEY_DIR_17]!=0) {
                param=icade_col_par_get();
            }
            if((app.joy&key_idx_flg_tbl[KEY_DIR_8+i])!=0) {
                cc=KEY_ALL_WORK_IDX;
                w=get_ptn_width(app,icon_code_05[i]);
                h=get_ptn_height(app,icon_code_05[i]);
                fi=(w-w*cc/100)/2;
                fy=(h-h*cc/100)/2;
            }
            draw_ptn_sub2(app,icon_code_05[i],868+fi,KEY_DIR_MENU+i*70+fy,cc,cc,0,100,param,0,0,0,0,0,0);
            if(icon_code_05_2[i]!=-1) {
                draw_ptn_sub2(app,icon_code_05_2[i],868+fi+6,KEY_DIR_MENU+i*70+fy+KEY_DIR_ANA_ALL,cc,cc,0,100,param,0,0,0,0,0,0);
            }
            sys_key_req(KEY_DIR_8+i,868,KEY_DIR_MENU+i*70,get_ptn_width(app,icon_code_05[i]),get_ptn_height(app,icon_code_05[i]),1,2);
            i++;
        }
        i=0;
        while(i<app.player_max) {
            // Centres the portrait row: each portrait is 90 wide, and the row start moves left by
            // KEY_DIR_31 for each extra player.
            px=190-(app.player_max-1)*KEY_DIR_31+i*90;
            param=0;
            if(i==app.show_chr&&app.selOptSta==0&&app.sys_save[KEY_DIR_17]!=0) {
                param=2;
            }
            menu_bup_draw_sub(app,px,564,app.scr_hensu[269+i],0,0,param,0,-1);
            sys_key_req(KEY_DIR_3+i,px,564,90,66,1,2);
            if(i==app.show_chr) {
                window_draw(app,px,564,90,66,SYS_KEY_BUTTON_ON,11,100);
            }
            i++;
        }
        // While a slide runs, drawing goes through a zoom region with clipping off and s=2, so the
        // current page and its neighbour are both drawn; the state is restored at 618.
        if(app.menu_pos_add_x!=0) {
            req_flush(1);
            g2d_req_init(layer_zoom[cam_layer],(float)(KEY_DIR_12+screen_ofx),(float)(base_y-screen_ofy),400f,640f,200f,320f);
            clip_enable_flg=false;
            base_x-=KEY_DIR_12+screen_ofx;
            base_y-=screen_ofy;
            s=2;
        }
        page=app.selGrp;
        p=0;
        while(p<s) {
            panel_x=base_x+KEY_DIR_MAX+app.menu_pos_add_x;
            // On the second pass, p2 is -1 when the slide moves right, so the previous page is
            // drawn at -960; otherwise the next page is drawn at +960.
            if(p!=0&&app.menu_pos_add_x>0) {
                p2=-1;
            }
            if(app.menu_flick_jump_idx>=0&&p>0) {
                page=app.menu_flick_jump_idx;
            }
            else {
                page+=p*p2;
            }
            panel_x+=960*(p*p2);
            panel_y=base_y;
            if(page==0) {
                drawString_sub(app,"ＬＶ",panel_x+4,panel_y+161-tmp_y,8);
                drawString_sub(app,"ＮＥＸＴ",panel_x+8,panel_y+161+KEY_DIR_26-tmp_y,8);
                // The level is stored from 0 and shown plus one. From a stored 98 upward the NEXT
                // value is replaced by minus_draw_str instead of the two-word count at 746+idx*2.
                draw_kazu_str_sub(app,app.scr_hensu[738+idx]+1,1,panel_x+266,panel_y+161-tmp_y,1,8,KEY_DIR_8);
                if(app.scr_hensu[738+idx]<98) {
                    draw_kazu_str_sub(app,sint_get(app,app.scr_hensu,746+idx*2),1,panel_x+266,panel_y+161+KEY_DIR_26-tmp_y,1,8,KEY_DIR_8);
                }
                else {
                    minus_draw_str(app,panel_x+266,panel_y+161+KEY_DIR_26-tmp_y,7,1,8,KEY_DIR_8);
                }
                drawString_sub(app,"ＨＰ",panel_x+8,panel_y+161+80-tmp_y,8);
                val=chr_para_get(app,idx,8);
                col=16777215;
                // The HP numbers turn red when current HP is below a fifth of the maximum. For
                // example, 500/5 = 100 > 99.
                if(val/5>chr_para_get(app,idx,6)) {
                    col=16728878;
                }
                __setColor(app,col);
                stat_gage_draw(app,chr_para_get(app,idx,6),val,panel_x+177+KEY_DIR_6,panel_y+161+105-tmp_y,0);
                draw_kazu_str_sub(app,chr_para_get(app,idx,6),1,panel_x+266,panel_y+161+80-tmp_y,1,8,KEY_DIR_8);
                __setColor(app,16777215);
                drawString_sub(app,"ＭＰ",panel_x+8,panel_y+161+KEY_ALL_WORK_IDX-tmp_y,8);
                val=app.scr_hensu[418+idx]+app.scr_hensu[554+idx]+app.scr_hensu[730+idx];
                col=16777215;
                __setColor(app,col);
                stat_gage_draw(app,app.scr_hensu[410+idx],val,panel_x+177+KEY_DIR_6,panel_y+161+145-tmp_y,1);
                draw_kazu_str_sub(app,app.scr_hensu[410+idx],1,panel_x+266,panel_y+161+KEY_ALL_WORK_IDX-tmp_y,1,8,KEY_DIR_8);
                __setColor(app,16777215);
                drawString_sub(app,"ＥＰ",panel_x+8,panel_y+161+160-tmp_y,8);
                val=app.scr_hensu[792+idx];
                col=16777215;
                __setColor(app,col);
                stat_gage_draw(app,app.scr_hensu[800+idx],val,panel_x+177+KEY_DIR_6,panel_y+161+185-tmp_y,3);
                // EP is shown as a percentage of scr_hensu[792+idx]; for example, 30 of 120 gives
                // 25.
                draw_kazu_str_sub(app,app.scr_hensu[800+idx]*100/val,1,panel_x+266-KEY_DIR_8,panel_y+161+160-tmp_y,1,8,KEY_DIR_8);
                drawString_sub(app,"％",panel_x+266,panel_y+161+160-tmp_y,8);
                __setColor(app,16777215);
                i=0;
                while(i<4) {
                    drawString_sub(app,str[i],panel_x+8,panel_y+161+200+i*KEY_DIR_26-tmp_y,8);
                    val=app.scr_hensu[px_tbl2[i][0]+idx]+app.scr_hensu[px_tbl2[i][1]+idx]+app.scr_hensu[px_tbl2[i][2]+idx];
                    if(val>999) {
                        val=999;
                    }
                    draw_kazu_str_sub(app,val,1,panel_x+266,panel_y+161+200+i*KEY_DIR_26-tmp_y,1,8,KEY_DIR_8);
                    i++;
                }
                drawString_sub(app,"ＡＴＫ",panel_x+8,panel_y+161+360-tmp_y,8);
                val=get_equ_wep_atk(app,idx,0);
                draw_kazu_str_sub(app,val,1,panel_x+266,panel_y+161+360-tmp_y,1,8,KEY_DIR_8);
                drawString_sub(app,"ＤＥＦ",panel_x+8,panel_y+161+400-tmp_y,8);
                // DEF sums three entries, plus amr_def_tbl[code-354] when the item at 522+idx is
                // 354 or higher.
                val=app.scr_hensu[490+idx]+app.scr_hensu[570+idx]+app.scr_hensu[944+idx];
                if(app.scr_hensu[522+idx]>=354) {
                    val+=amr_def_tbl[app.scr_hensu[522+idx]-354];
                }
                draw_kazu_str_sub(app,val,1,panel_x+266,panel_y+161+400-tmp_y,1,8,KEY_DIR_8);
            }
            else if(page==1) {
                // Page 1 shows personal data: height with a cm suffix, weight, and three coloured
                // headings with their texts.
                drawString_sub(app,"身長",panel_x+8,panel_y+211-tmp_y+10,8);
                drawString_sub(app,personal_data[idx,3]+"ｃｍ",panel_x+8+81,panel_y+211-tmp_y+10,8);
                drawString_sub(app,"体重",panel_x+8,panel_y+211+KEY_DIR_26-tmp_y+10,8);
                drawString_sub(app,personal_data[idx,4],panel_x+8+81,panel_y+211+KEY_DIR_26-tmp_y+10,8);
                i=0;
                while(i<3) {
                    __setColor(app,idx_col_tbl[i]);
                    drawString_sub(app,personal_data_idx[i],panel_x+8,panel_y+343+i*88-tmp_y,8);
                    __setColor(app,16777215);
                    drawString_sub(app,get_quest_setumei_chg(app,personal_data[idx,i]),panel_x+8,panel_y+343+KEY_DIR_30+i*88-tmp_y,8);
                    i++;
                }
            }
            p++;
        }
        setFont(0,KEY_DIR_10);
        if(app.menu_pos_add_x!=0) {
            req_flush(1);
            g2d_req_init(layer_zoom[cam_layer]);
            clip_enable_flg=true;
        }
        // The page arrows appear only in page mode; they wobble 0 to 3 pixels with sysTim and act
        // as the scroll-up and scroll-down touch keys.
        if(app.selOptSta!=0) {
            draw_ptn_sub2(app,254,10-app.sysTim/4%4,288,100,100,0,70,100,0,0,0,0,0,0);
            sys_key_req(KEY_DIR_SC_UP,10,290,KEY_DIR_ANA_ALL,60,1,2);
            draw_ptn_sub2(app,255,900+app.sysTim/4%4,288,100,100,0,70,100,0,0,0,0,0,0);
            sys_key_req(KEY_DIR_SC_DN,895,290,KEY_DIR_ANA_ALL,60,1,2);
        }
    }
    
    /// <summary>
    /// Puts the main menu back like menu_custom_ret does and also releases image 4 and genFlg.
    /// </summary>
    void menu_stat_ret(gameSystem.GameLib app) {
        app.sftKeyChg2=0;
        app.selOpt=0;
        app.show_chr_sel=0;
        sel_ctrl_sub_init(app,2,app.selMnu,KEY_DIR_SC_UP,6,1);
        image_delete(app,4);
        app.sub_cock_draw_cancel_flg=0;
        app.genFlg=0;
        app.menu_title="MENU";
        kill_menu();
    }

    void menu_stat_skill_init(gameSystem.GameLib app) {
        // Accessory entries save the list cursor, selEqu and the item code in itemIdxKeep,
        // itemIdxStaKeep and bcombo_work_bk so they can be restored later.
        if(app.selSys==1||app.selSys>=3) {
            app.itemIdxKeep=app.itemIdx;
            app.itemIdxStaKeep=app.itemIdxSta;
            app.bcombo_work_bk[0]=app.selEqu;
            app.bcombo_work_bk[1]=app.have_item_list[app.itemIdxKeep];
        }
        app.itemIdx=0;
        app.itemIdxSta=0;
        app.have_item_list_max=0;
        app.selUse=0;
        app.selPos=1;
        // The status page is kept in selEqu and the shown character in selOpt while selGrp is
        // reused for this screen.
        app.selEqu=app.selGrp;
        app.selGrp=0;
        app.selOpt=app.show_chr;
        app.bcombo_list_show=0;
        app.menu_title="魔法・スキル";
        menu_flick_init(app);
        page_window_touch_init(app);
        app.selPos=0;
        // Entry 0 lists the character's own skills grouped by element.
        if(app.selSys==0) {
            use_zoku_set(app,app.scr_hensu[269+app.show_chr],1);
            use_skill_list_set(app,0,app.scr_hensu[269+app.show_chr],4);
            sel_ctrl_init(app,1,app.selGrp,app.use_zoku_max);
        }
        else if(app.selSys==1||app.selSys>=3) {
            int i;
            int j;
            int max;
            int idx=app.bcombo_work_bk[1];
            bool flg_search;
            bool flg_ignore_search;
            flg_search=flg_ignore_search=false;
            // Kind 0 triples scan the item's group range (group from item_dat_tbl[idx][1]); kind 1
            // triples scan the character's own range at 5+chr. Character matches are added only
            // while no group match has been found yet, and each kind adds its tab (group number or
            // 5) to use_zoku_tbl.
            max = ace_use_skill_type_tbl[idx-424].Length / 3;
            for(j=0;j<max;++j) {
                if(ace_use_skill_type_tbl[idx-424][j*3]==0) {
                    i=skl_start_tbl[item_dat_tbl[idx][1]];
                    while(i<skl_start_tbl[item_dat_tbl[idx][1]]+skl_max_tbl[item_dat_tbl[idx][1]]) {
                        if(skill_type_tbl[i]==ace_use_skill_type_tbl[idx-424][j*3+2]&&skill_data_tbl[i][6]==ace_use_skill_type_tbl[idx-424][j*3+1]) {
                            app.have_item_list[app.have_item_list_max++]=(short)i;
                            flg_search=true;
                        }
                        i++;
                    }
                }
                else if(ace_use_skill_type_tbl[idx-424][j*3]==1) {
                    i=skl_start_tbl[5+app.scr_hensu[269+app.show_chr]];
                    while(i<skl_start_tbl[5+app.scr_hensu[269+app.show_chr]]+skl_max_tbl[5+app.scr_hensu[269+app.show_chr]]) {
                        if(skill_type_tbl[i]==ace_use_skill_type_tbl[idx-424][j*3+2]&&skill_data_tbl[i][6]==ace_use_skill_type_tbl[idx-424][j*3+1]) {
                            if(!flg_search) {
                                app.have_item_list[app.have_item_list_max++]=(short)i;
                            }
                            flg_ignore_search=true;
                        }
                        i++;
                    }
                }
            }
            app.use_zoku_max=0;
            if(flg_search) {
                app.use_zoku_tbl[app.use_zoku_max++]=(short)item_dat_tbl[idx][1];
            }
            if(flg_ignore_search) {
                app.use_zoku_tbl[app.use_zoku_max++]=5;
            }
        }
        // The cursor goes into the list only when it has entries.
        if(app.have_item_list_max>0) {
            app.selPos=1;
        }
        add_menu(new gameSystem.Delegate(menu_stat_skill_ctrl), new gameSystem.Delegate(menu_stat_skill_draw), new gameSystem.Delegate(menu_stat_skill_ret));
    }
}
