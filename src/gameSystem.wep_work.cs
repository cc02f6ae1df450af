/*
 * Keeps per-weapon data in the shared short array app.scr_hensu and derives names, attack values,
 * slot icons and sorted menu lists from it. Each weapon is an item number (100 to 0x161) plus a
 * 1-based index into 150 eight-word parameter blocks at 0x73a that hold an attack level and four
 * slots of type and level. An equipped weapon is found through the item array at 0x202 and the
 * block-index array at 0x69e, indexed by character. A held weapon is an entry in the 150-entry
 * list at 0x6a4 that packs item_no - 100 in the low byte and the block index in the high byte,
 * with -1 for empty and filled entries kept at the front. Across these methods a list_idx of 150
 * or more means the weapon equipped by character list_idx - 150. add_have_wep_item allocates a
 * block and a list entry, the delete methods free and compact them, and wep_work_err_chk frees
 * blocks that nothing references.
 */
using System;
using UnityEngine;

public partial class gameSystem
{
	private int[]	col_idx_tbl							= {0, 0, 0, 0, 0};	// placeholder: weapon name colour by open slot count 0-4, all colour 0
	/// <summary>
	/// Rows of {pattern number, scale percent}, indexed by slot type - 1 through the
	/// getPtn*_para_icon_tbl helpers.
	/// </summary>
	private int[][]	para_icon_tbl						= {};
	/// <summary>
	/// Label per slot position 0..3, drawn above each slot by wep_option_draw modes 1 and 2.
	/// </summary>
	private string[]	wepSlotStr							= {};
	/// <summary>
	/// Indexed by item_no - 100; each row is (type, level) pairs that add_have_wep_item mode 0 puts
	/// ahead of the given slots, and pairs with type 0 are skipped.
	/// </summary>
	private short[][]	wep_fast_kouka_tbl					= { new short[] {0, 0}, new short[] {0, 0} };	// placeholder: weapons 100 (the map script's) and 101 (forged from it) have one empty initial slot effect (mode 0)
	/// <summary>
	/// Base attack indexed by item_no - 100, read by every attack method except in mode 2.
	/// </summary>
	private int[]	wep_str_tbl							= {10, 20};	// placeholder: the attack of weapons 100 (the map script's) and 101 (forged from it)
    /// <summary>
    /// Frees block param_idx (1-based): word 0 = -1 marks it unused, and the other seven words are
    /// zeroed. For example, param_idx 3 gives ofs 16 and clears words 0x74a..0x751; ofs outside
    /// 0..0x4af (param_idx below 1 or above 150) does nothing.
    /// </summary>
    private void wep_work_clr(GameLib app, int param_idx)
    {
        int ofs = (param_idx - 1) * 8;
        if ((ofs >= 0) && (ofs < 0x4b0))
        {
            app.scr_hensu[0x73a + ofs] = -1;
            for (int i = 1; i < 8; i++)
            {
                app.scr_hensu[0x73a + ofs + i] = 0;
            }
        }
    }

    /// <summary>
    /// Counts opened slots, meaning types above 0 other than 0x20, so the result is 0..4 and can
    /// index col_idx_tbl. An invalid param_idx makes every read -1, which gives 0.
    /// </summary>
    private int get_wep_slot_num(GameLib app, int param_idx)
    {
        int count = 0;
        for (int i = 0; i < 4; i++)
        {
            int slot = this.get_wep_param(app, param_idx, 10 + i);
            if ((slot > 0) && (slot != 0x20))
            {
                count++;
            }
        }
        return count;
    }

    /// <summary>
    /// Counts slots of type 0; a missing block reads -1 in every slot and counts none.
    /// </summary>
    private int get_wep_slot_num_empty(GameLib app, int param_idx)
    {
        int count = 0;
        for (int i = 0; i < 4; i++)
        {
            if (this.get_wep_param(app, param_idx, 10 + i) == 0)
            {
                count++;
            }
        }
        return count;
    }

    /// <summary>
    /// Frees every parameter block that no equipped weapon and no held list entry references, so
    /// unreferenced blocks can be reused. used[] is indexed by block index - 1.
    /// </summary>
    private void wep_work_err_chk(GameLib app)
    {
        int cur_item = 0;
        int[] used = new int[150];
        for (cur_item = 0; cur_item < 8; cur_item++)
        {
            // An equipped entry counts only when its item is a weapon and its block index is
            // positive.
            if (((app.scr_hensu[0x202 + cur_item] >= 100) && (app.scr_hensu[0x202 + cur_item] < 0x162)) && (app.scr_hensu[0x69e + cur_item] > 0))
            {
                used[app.scr_hensu[0x69e + cur_item] - 1] = 1;
            }
        }
        for (cur_item = 0; cur_item < 150; cur_item++)
        {
            if (app.scr_hensu[0x6a4 + cur_item] != -1)
            {
                // The high byte of a held entry is its 1-based block index; 0 means no block.
                int param = (short)((app.scr_hensu[0x6a4 + cur_item] >> 8) & 0xff);
                if (param > 0)
                {
                    used[param - 1] = 1;
                }
            }
        }
        for (cur_item = 0; cur_item < 150; cur_item++)
        {
            if (app.scr_hensu[0x73a + (cur_item * 8)] != -1)
            {
                int work_idx = 0;
                // Reaches 150 exactly when used[cur_item] is not 1, so this scan is a test of
                // whether block cur_item is unreferenced.
                while (work_idx < 150)
                {
                    if ((work_idx == cur_item) && (used[work_idx] == 1))
                    {
                        break;
                    }
                    work_idx++;
                }
                if (work_idx >= 150)
                {
                    // wep_work_clr takes the 1-based index, hence the + 1.
                    this.wep_work_clr(app, cur_item + 1);
                }
            }
        }
    }

    /// <summary>
    /// Builds the text-markup name: a colour code from col_idx_tbl[slot_num] (slot_num must be
    /// 0..4), the item name, "＋" and the level when atk_lv is not 0, then a reset to colour 0. Mode
    /// 0 also puts % around the name part and after the final code; other modes omit them.
    /// </summary>
    private string get_wep_name_code(GameLib app, int item_no, int atk_lv, int slot_num, int mode)
    {
        if (atk_lv == 0)
        {
            if (mode == 0)
            {
                return string.Format("%C{0}%{1}%C0%", this.col_idx_tbl[slot_num], item_nam_tbl[item_no]);
            }
            return string.Format("%C{0}{1}%C0", this.col_idx_tbl[slot_num], item_nam_tbl[item_no]);
        }
        if (mode == 0)
        {
            return string.Format("%C{0}%{1}＋{2}%C0%", this.col_idx_tbl[slot_num], item_nam_tbl[item_no], this.get_str_large_num(app, atk_lv, 1));
        }
        return string.Format("%C{0}{1}＋{2}%C0", this.col_idx_tbl[slot_num], item_nam_tbl[item_no], this.get_str_large_num(app, atk_lv, 1));
    }

    /// <summary>
    /// Resolves list_idx to an item and block in the same way as wep_name_draw. An equipped slot
    /// that holds no weapon gives item 0 and block -1.
    /// </summary>
    private string get_have_wep_name_code(GameLib app, int list_idx, int mode)
    {
        int item_no;
        int param_idx;
        if (list_idx >= 150)
        {
            list_idx -= 150;
            item_no = app.scr_hensu[0x202 + list_idx];
            if ((app.scr_hensu[0x202 + list_idx] >= 100) && (app.scr_hensu[0x202 + list_idx] < 0x162))
            {
                param_idx = app.scr_hensu[0x69e + list_idx];
            }
            else
            {
                item_no = 0;
                param_idx = -1;
            }
        }
        else
        {
            // For example, entry 0x0301 gives item 101 and block 3.
            item_no = (short)(app.scr_hensu[0x6a4 + list_idx] & 0xff);
            item_no += 100;
            param_idx = (short)((app.scr_hensu[0x6a4 + list_idx] >> 8) & 0xff);
        }
        int atk_lv = this.get_wep_param(app, param_idx, 1);
        return this.get_wep_name_code(app, item_no, atk_lv, this.get_wep_slot_num(app, param_idx), mode);
    }

    /// <summary>
    /// Picks the name colour index by the number of opened slots, 0..4.
    /// </summary>
    private int get_have_wep_col_num(GameLib app, int param_idx)
    {
        return this.col_idx_tbl[this.get_wep_slot_num(app, param_idx)];
    }

    /// <summary>
    /// Draws the weapon name at x, y. With col_mode 0 it tints the name by opened-slot count, then
    /// restores the colour and edging colour that were current before. Other col_mode values draw
    /// in the current colour. Unlike get_wep_name_code, "＋level" is added only when the level is
    /// above 0.
    /// </summary>
    private void wep_name_draw(GameLib app, int list_idx, int x, int y, int col_mode, int mode)
    {
        int item_no;
        int param_idx;
        if (list_idx >= 150)
        {
            list_idx -= 150;
            item_no = app.scr_hensu[0x202 + list_idx];
            if ((app.scr_hensu[0x202 + list_idx] >= 100) && (app.scr_hensu[0x202 + list_idx] < 0x162))
            {
                param_idx = app.scr_hensu[0x69e + list_idx];
            }
            else
            {
                item_no = 0;
                param_idx = -1;
            }
        }
        else
        {
            item_no = (short)(app.scr_hensu[0x6a4 + list_idx] & 0xff);
            item_no += 100;
            param_idx = (short)((app.scr_hensu[0x6a4 + list_idx] >> 8) & 0xff);
        }
        // Captured before __setColor changes them, so that they can be restored at the end.
        int col = this.shared_data.now_col;
        int huti_col = app.huti_col;
        if (col_mode == 0)
        {
            this.__setColor(app, this.col_tbl[this.get_have_wep_col_num(app, param_idx)]);
        }
        int atk_lv = this.get_wep_param(app, param_idx, 1);
        string str2 = (atk_lv > 0) ? string.Format("{0}＋{1}", item_nam_tbl[item_no], this.get_str_large_num(app, atk_lv, 1)) : item_nam_tbl[item_no];
        this.drawString_sub(app, str2, x, y, mode);
        if (col_mode == 0)
        {
            this.__setColor(app, col);
            this.setHutiColor(app, huti_col);
        }
    }

    /// <summary>
    /// Returns the level of the first slot (0..3) whose type equals mode, reading level modes 2..5
    /// paired with type modes 10..13, or -1 if none matches. For example, slot types {0, 7, 7, 0}
    /// with mode 7 give slot 1's level through mode 3.
    /// </summary>
    private int get_wep_param_chk(GameLib app, int param_idx, int mode)
    {
        int wep_param;
        if (this.get_wep_param(app, param_idx, 10) == mode)
        {
            wep_param = this.get_wep_param(app, param_idx, 2);
        }
        else if (this.get_wep_param(app, param_idx, 11) == mode)
        {
            wep_param = this.get_wep_param(app, param_idx, 3);
        }
        else if (this.get_wep_param(app, param_idx, 12) == mode)
        {
            wep_param = this.get_wep_param(app, param_idx, 4);
        }
        else if (this.get_wep_param(app, param_idx, 13) == mode)
        {
            wep_param = this.get_wep_param(app, param_idx, 5);
        }
        else
        {
            wep_param = -1;
        }
        return wep_param;
    }

    /// <summary>
    /// Reads one field of block param_idx (1..150, else -1). Mode 0 is word 0, which is -1 when
    /// free. Mode 1 is the low 12 bits of word 1, the attack level 0..4095, and mode 14 is its top
    /// 4 bits. Modes 2..5 are the high bytes of words 2..5, the slot 0..3 levels, and modes 6..9
    /// are their low bytes. Modes 10..13 are the slot 0..3 types in the high and low bytes of words
    /// 6 and 7. An unknown mode also gives -1.
    /// </summary>
    private int get_wep_param(GameLib app, int param_idx, int mode)
    {
        int index = param_idx - 1;
        int result = -1;
        if ((index >= 0) && (index < 150))
        {
            index = 0x73a + (index * 8);
            switch (mode)
            {
                case 0:
                    result = app.scr_hensu[index];
                    break;

                case 1:
                    result = app.scr_hensu[index + 1] & 0xfff;
                    break;

                case 14:
                    result = (app.scr_hensu[index + 1] & 0xf000) >> 12;
                    break;

                case 2:
                    // Byte fields come back sign-extended through sbyte: 0x7f reads 127 and 0x80
                    // reads -128.
                    result = (sbyte) ((app.scr_hensu[index + 2] >> 8) & 0xff);
                    break;

                case 6:
                    result = (sbyte) (app.scr_hensu[index + 2] & 0xff);
                    break;

                case 3:
                    result = (sbyte) ((app.scr_hensu[index + 3] >> 8) & 0xff);
                    break;

                case 7:
                    result = (sbyte) (app.scr_hensu[index + 3] & 0xff);
                    break;

                case 4:
                    result = (sbyte) ((app.scr_hensu[index + 4] >> 8) & 0xff);
                    break;

                case 8:
                    result = (sbyte) (app.scr_hensu[index + 4] & 0xff);
                    break;

                case 5:
                    result = (sbyte) ((app.scr_hensu[index + 5] >> 8) & 0xff);
                    break;

                case 9:
                    result = (sbyte) (app.scr_hensu[index + 5] & 0xff);
                    break;

                case 10:
                    result = (sbyte) ((app.scr_hensu[index + 6] >> 8) & 0xff);
                    break;

                case 11:
                    result = (sbyte) (app.scr_hensu[index + 6] & 0xff);
                    break;

                case 12:
                    result = (sbyte) ((app.scr_hensu[index + 7] >> 8) & 0xff);
                    break;

                case 13:
                    result = (sbyte) (app.scr_hensu[index + 7] & 0xff);
                    break;
            }
        }
        return result;
    }

    /// <summary>
    /// Writes one field of block param_idx in the layout get_wep_param reads, truncating value to
    /// the field width (&amp;0xfff, &amp;15 or &amp;0xff) and keeping the rest of the word. For
    /// example, word 0x1234 with mode 2 and value 5 becomes 0x0534, and with mode 6 it becomes
    /// 0x1205.
    /// </summary>
    private void set_wep_param(GameLib app, int param_idx, int mode, int value)
    {
        int index = param_idx - 1;
        if (index >= 0)
        {
            index = 0x73a + (index * 8);
            switch (mode)
            {
                case 0:
                    app.scr_hensu[index] = (short) value;
                    break;

                case 1:
                    app.scr_hensu[index + 1] = (short) ((value & 0xfff) | (app.scr_hensu[index + 1] & 0xf000));
                    break;

                case 14:
                    app.scr_hensu[index + 1] = (short) (((value & 15) << 12) | (app.scr_hensu[index + 1] & 0xfff));
                    break;

                case 2:
                {
                    // keep is sign-extended, but & 0xff masks it back to its byte, so the other
                    // half of the word is rewritten unchanged.
                    int keep = (sbyte) (app.scr_hensu[index + 2] & 0xff);
                    app.scr_hensu[index + 2] = (short) (((value & 0xff) << 8) | (keep & 0xff));
                    break;
                }
                case 6:
                {
                    int keep = (sbyte) ((app.scr_hensu[index + 2] >> 8) & 0xff);
                    app.scr_hensu[index + 2] = (short) (((keep & 0xff) << 8) | (value & 0xff));
                    break;
                }
                case 3:
                {
                    int keep = (sbyte) (app.scr_hensu[index + 3] & 0xff);
                    app.scr_hensu[index + 3] = (short) (((value & 0xff) << 8) | (keep & 0xff));
                    break;
                }
                case 7:
                {
                    int keep = (sbyte) ((app.scr_hensu[index + 3] >> 8) & 0xff);
                    app.scr_hensu[index + 3] = (short) (((keep & 0xff) << 8) | (value & 0xff));
                    break;
                }
                case 4:
                {
                    int keep = (sbyte) (app.scr_hensu[index + 4] & 0xff);
                    app.scr_hensu[index + 4] = (short) (((value & 0xff) << 8) | (keep & 0xff));
                    break;
                }
                case 8:
                {
                    int keep = (sbyte) ((app.scr_hensu[index + 4] >> 8) & 0xff);
                    app.scr_hensu[index + 4] = (short) (((keep & 0xff) << 8) | (value & 0xff));
                    break;
                }
                case 5:
                {
                    int keep = (sbyte) (app.scr_hensu[index + 5] & 0xff);
                    app.scr_hensu[index + 5] = (short) (((value & 0xff) << 8) | (keep & 0xff));
                    break;
                }
                case 9:
                {
                    int keep = (sbyte) ((app.scr_hensu[index + 5] >> 8) & 0xff);
                    app.scr_hensu[index + 5] = (short) (((keep & 0xff) << 8) | (value & 0xff));
                    break;
                }
                case 10:
                {
                    int keep = (sbyte) (app.scr_hensu[index + 6] & 0xff);
                    app.scr_hensu[index + 6] = (short) (((value & 0xff) << 8) | (keep & 0xff));
                    break;
                }
                case 11:
                {
                    int keep = (sbyte) ((app.scr_hensu[index + 6] >> 8) & 0xff);
                    app.scr_hensu[index + 6] = (short) (((keep & 0xff) << 8) | (value & 0xff));
                    break;
                }
                case 12:
                {
                    int keep = (sbyte) (app.scr_hensu[index + 7] & 0xff);
                    app.scr_hensu[index + 7] = (short) (((value & 0xff) << 8) | (keep & 0xff));
                    break;
                }
                case 13:
                {
                    int keep = (sbyte) ((app.scr_hensu[index + 7] >> 8) & 0xff);
                    app.scr_hensu[index + 7] = (short) (((keep & 0xff) << 8) | (value & 0xff));
                    break;
                }
            }
        }
    }

    /// <summary>
    /// Mode 1 gives the base attack from wep_str_tbl, mode 2 the block's level, and mode 0 base +
    /// level + four further words for chr. For example, chr holds 101 (base 20) at level 3: mode 1
    /// gives 20, mode 2 gives 3, and mode 0 gives 23 plus those words. With no weapon, modes 1 and
    /// 2 give 0, but mode 0 still sums the four words.
    /// </summary>
    private int get_equ_wep_atk(GameLib app, int chr, int mode)
    {
        int lv;
        int weapon_no = app.scr_hensu[514 + chr];
        int atk = 0;
        if ((weapon_no >= 100) && (weapon_no < 0x162))
        {
            if (mode != 2)
            {
                atk = this.wep_str_tbl[weapon_no - 100];
            }
            if ((app.scr_hensu[0x69e + chr] > 0) && (mode != 1))
            {
                lv = this.get_wep_param(app, app.scr_hensu[0x69e + chr], 1);
                if (mode == 2)
                {
                    atk = lv;
                }
                else
                {
                    atk += lv;
                }
            }
        }
        if (mode == 0)
        {
            atk += app.scr_hensu[0x1da + chr] + app.scr_hensu[0x232 + chr] + app.scr_hensu[0x3a8 + chr] + app.scr_hensu[0x3c8 + chr];
        }
        return atk;
    }

    /// <summary>
    /// Same as the overload above, but it adds add_lv to the level first to preview a raise. For
    /// example, level 3 with add_lv 2 gives 5 in mode 2. add_lv has no effect in mode 1 or when chr
    /// has no block.
    /// </summary>
    private int get_equ_wep_atk(GameLib app, int chr, int mode, int add_lv)
    {
        int lv;
        int weapon_no = app.scr_hensu[514 + chr];
        int atk = 0;
        if ((weapon_no >= 100) && (weapon_no < 0x162))
        {
            if (mode != 2)
            {
                atk = this.wep_str_tbl[weapon_no - 100];
            }
            if ((app.scr_hensu[0x69e + chr] > 0) && (mode != 1))
            {
                lv = this.get_wep_param(app, app.scr_hensu[0x69e + chr], 1);
                lv += add_lv;
                if (mode == 2)
                {
                    atk = lv;
                }
                else
                {
                    atk += lv;
                }
            }
        }
        if (mode == 0)
        {
            atk += app.scr_hensu[0x1da + chr] + app.scr_hensu[0x232 + chr] + app.scr_hensu[0x3a8 + chr] + app.scr_hensu[0x3c8 + chr];
        }
        return atk;
    }

    /// <summary>
    /// Attack for a given item and block, with modes as in get_equ_wep_atk but never with the four
    /// extra words, so mode 0 is base + level (+ add_lv). Items outside 100..0x161 give 0.
    /// </summary>
    private int get_wep_atk(GameLib app, int wep, int param, int mode, int add_lv)
    {
        int lv;
        int atk = 0;
        if ((wep >= 100) && (wep < 0x162))
        {
            if (mode != 2)
            {
                atk = this.wep_str_tbl[wep - 100];
            }
            if ((param > 0) && (mode != 1))
            {
                lv = this.get_wep_param(app, param, 1);
                lv += add_lv;
                if (mode == 2)
                {
                    atk = lv;
                }
                else
                {
                    atk += lv;
                }
            }
        }
        return atk;
    }

    /// <summary>
    /// Decodes list_idx as elsewhere. Equipped slots are not tested for the weapon range here
    /// because get_wep_atk gives 0 outside it.
    /// </summary>
    private int get_have_wep_atk(GameLib app, int list_idx, int mode)
    {
        int wep;
        int param_idx;
        if (list_idx >= 150)
        {
            wep = app.scr_hensu[0x202 + (list_idx - 150)];
            param_idx = app.scr_hensu[0x69e + (list_idx - 150)];
        }
        else
        {
            wep = (short) (app.scr_hensu[0x6a4 + list_idx] & 0xff);
            wep += 100;
            param_idx = (short) ((app.scr_hensu[0x6a4 + list_idx] >> 8) & 0xff);
        }
        return this.get_wep_atk(app, wep, param_idx, mode, 0);
    }

    /// <summary>
    /// Same decoding, with add_lv passed on to preview a raised level.
    /// </summary>
    private int get_have_wep_atk(GameLib app, int list_idx, int mode, int add_lv)
    {
        int wep;
        int param_idx;
        if (list_idx >= 150)
        {
            wep = app.scr_hensu[0x202 + (list_idx - 150)];
            param_idx = app.scr_hensu[0x69e + (list_idx - 150)];
        }
        else
        {
            wep = (short) (app.scr_hensu[0x6a4 + list_idx] & 0xff);
            wep += 100;
            param_idx = (short) ((app.scr_hensu[0x6a4 + list_idx] >> 8) & 0xff);
        }
        return this.get_wep_atk(app, wep, param_idx, mode, add_lv);
    }

    /// <summary>
    /// Counts the equipped weapons (items other than -1 with a block) in the first five character
    /// slots, plus held entries up to the first -1. The second part depends on the held list being
    /// packed at the front. add_have_wep_item compares this count with get_now_wep_have_max.
    /// </summary>
    private int get_have_wep_num(GameLib app)
    {
        int count = 0;
        for (int i = 0; i < 5; i++)
        {
            if ((app.scr_hensu[514 + i] != -1) && (app.scr_hensu[0x69e + i] > 0))
            {
                count++;
            }
        }
        for (int j = 0; j < 150; j++)
        {
            if (app.scr_hensu[0x6a4 + j] == -1)
            {
                break;
            }
            count++;
        }
        return count;
    }

    /// <summary>
    /// Counts copies of item_no. Mode 0 includes equipped copies that have a block, while other
    /// modes count held entries only. Held entries are matched on the low byte, item_no - 100.
    /// </summary>
    private int get_have_wep_num(GameLib app, int item_no, int mode)
    {
        int count = 0;
        if (mode == 0)
        {
            for (int i = 0; i < 5; i++)
            {
                if ((app.scr_hensu[514 + i] == item_no) && (app.scr_hensu[0x69e + i] > 0))
                {
                    count++;
                }
            }
        }
        for (int j = 0; j < 150; j++)
        {
            if (app.scr_hensu[0x6a4 + j] == -1)
            {
                break;
            }
            if (((short) (app.scr_hensu[0x6a4 + j] & 0xff)) == (item_no - 100))
            {
                count++;
            }
        }
        return count;
    }

    /// <summary>
    /// idx must be a filled held index (below the list top) or 150 + character. It is true when a
    /// slot's type is slot_type within 1..0x1f, so slot_type 0 or 0x20 always gives false.
    /// </summary>
    private bool chk_have_wep_slot(GameLib app, int idx, int slot_type)
    {
        int param_idx;
        int model = -1;
        bool flag = false;
        if ((idx < this.get_have_wep_list_top(app)) || (idx >= 150))
        {
            if (idx >= 150)
            {
                param_idx = app.scr_hensu[0x69e + (idx - 150)];
            }
            else
            {
                param_idx = (short) ((app.scr_hensu[0x6a4 + idx] >> 8) & 0xff);
            }
            for (int i = 0; i < 4; i++)
            {
                model = this.get_wep_param(app, param_idx, 10 + i);
                if (((model > 0) && (model < 0x20)) && (model == slot_type))
                {
                    return true;
                }
            }
        }
        return flag;
    }

    /// <summary>
    /// Returns the position 0..3 of the first slot of type slot_type, else -1. Type 0 is allowed
    /// here, so slot_type 0 finds the first empty slot; for example, types {5, 0, 0, 0} give 1.
    /// </summary>
    private int chk_have_wep_slot_pos(GameLib app, int idx, int slot_type)
    {
        int param_idx;
        int model = -1;
        int pos = -1;
        if ((idx < this.get_have_wep_list_top(app)) || (idx >= 150))
        {
            if (idx >= 150)
            {
                param_idx = app.scr_hensu[0x69e + (idx - 150)];
            }
            else
            {
                param_idx = (short) ((app.scr_hensu[0x6a4 + idx] >> 8) & 0xff);
            }
            for (int i = 0; i < 4; i++)
            {
                model = this.get_wep_param(app, param_idx, 10 + i);
                if (((model >= 0) && (model < 0x20)) && (model == slot_type))
                {
                    return i;
                }
            }
        }
        return pos;
    }

    /// <summary>
    /// Index of the first -1 entry, which on a packed list is the number of held weapons and where
    /// the next one goes; 150 when the list is full.
    /// </summary>
    private int get_have_wep_list_top(GameLib app)
    {
        int top = 150;
        for (int i = 0; i < 150; i++)
        {
            if (app.scr_hensu[0x6a4 + i] == -1)
            {
                top = i;
                break;
            }
        }
        return top;
    }

    /// <summary>
    /// item must be the packed entry as an unsigned 16-bit value; for example, block 3 with item
    /// 101 is 0x0301. Returns the first matching index or -1.
    /// </summary>
    private int get_have_wep_list_idx(GameLib app, int item)
    {
        int num = -1;
        for (int i = 0; i < 150; i++)
        {
            if ((app.scr_hensu[0x6a4 + i] != -1) && ((app.scr_hensu[0x6a4 + i] & 0xffff) == item))
            {
                num = i;
                break;
            }
        }
        return num;
    }

    /// <summary>
    /// Adds a held weapon and returns its list index, or -1 when the count would pass
    /// get_now_wep_have_max or no block is free. Modes 0 and 2 build a new block from para =
    /// {attack level, type0, level0, type1, level1, type2, level2, type3, level3}, at most nine
    /// values. Mode 0 first places the item's wep_fast_kouka_tbl pairs ahead of the given ones.
    /// Other modes link an existing block whose index is in the upper 16 bits of item.
    /// </summary>
    private int add_have_wep_item(GameLib app, int item, int mode, params short[] para)
    {
        if (mode == 0 || mode == 2)
        {
            // The sweep is skipped in other modes because a block being re-linked may be
            // referenced by nothing until its entry is written, and the sweep would clear it.
            this.wep_work_err_chk(app);
        }

        if ((this.get_have_wep_num(app) + 1) <= this.get_now_wep_have_max(app))
        {
            int tmp;
            int item_no;
            int list_top = this.get_have_wep_list_top(app);
            if (mode == 0 || mode == 2)
            {
                item_no = item & 0xffff;
                int work_idx = this.get_empty_wep_work(app);
                if ((work_idx >= 0) && (list_top >= 0))
                {
                    short[] destinationArray = new short[] { 0, 0, 0, 0, 0, 0, 0, 0 };
                    if (mode == 0)
                    {
                        // length is the number of table pairs. sourceArray holds para plus those
                        // pairs, capped at nine values.
                        int length = this.wep_fast_kouka_tbl[item_no - 100].Length / 2;
                        tmp = para.Length + (length * 2);
                        if (tmp > 9)
                        {
                            tmp = 9;
                        }
                        short[] sourceArray = new short[tmp];
                        Array.Copy(para, 0, sourceArray, 0, para.Length);
                        // Moves para's slot pairs up by length pairs to make room at the front,
                        // highest first so no pair is overwritten before it is copied. Pair 3 is
                        // skipped because its target would pass nine values. For example, para {5,
                        // 3, 2} with length 1 becomes {5, 3, 2, 3, 2}.
                        tmp = (para.Length - ((length * 2) + 1)) / 2;
                        while (tmp >= 0)
                        {
                            if (tmp != 3)
                            {
                                sourceArray[1 + (tmp * 2) + (length * 2)] = para[1 + (tmp * 2)];
                                sourceArray[1 + (tmp * 2) + (length * 2) + 1] = para[1 + (tmp * 2) + 1];
                            }
                            tmp--;
                        }
                        for (int i = 0; i < length; i++)
                        {
                            if (this.wep_fast_kouka_tbl[item_no - 100][i * 2] != 0)
                            {
                                // With no slot pairs given, table pairs go straight into the
                                // block: the level into the high byte of word 2 + i, and the type
                                // into word 6 for i 0..1 or word 7 for i 2..3, high byte for even
                                // i and low byte for odd i.
                                if (para.Length <= 1)
                                {
                                    destinationArray[2 + i] = (short) ((this.wep_fast_kouka_tbl[item_no - 100][(i * 2) + 1] & 0xff) << 8);
                                    if ((i % 2) == 0)
                                    {
                                        destinationArray[6 + (i / 2)] |= (short) ((this.wep_fast_kouka_tbl[item_no - 100][i * 2] & 0xff) << 8);
                                    }
                                    else
                                    {
                                        destinationArray[6 + (i / 2)] |= (sbyte) (this.wep_fast_kouka_tbl[item_no - 100][i * 2] & 0xff);
                                    }
                                }
                                else
                                {
                                    // Fills the front pairs of the merged copy, so {5, 3, 2, 3, 2}
                                    // becomes {5, T, L, 3, 2} for table pair (T, L).
                                    sourceArray[1 + ((i * 2) + 1)] = this.wep_fast_kouka_tbl[item_no - 100][(i * 2) + 1];
                                    sourceArray[1 + (i * 2)] = this.wep_fast_kouka_tbl[item_no - 100][i * 2];
                                    // para is replaced by the merged copy only when the last table
                                    // pair has been written. If the last pair's type is 0, para
                                    // stays as given.
                                    if (i == (length - 1))
                                    {
                                        para = sourceArray;
                                    }
                                }
                            }
                        }
                    }
                    // Packs para into the block in get_wep_param's layout: para[0] becomes the
                    // attack level, and pair n becomes slot n's level and type.
                    if (para.Length > 0)
                    {
                        destinationArray[1] = (short) (para[0] & 0xfff);
                        if (para.Length > 1)
                        {
                            destinationArray[2] = (short) ((para[2] & 0xff) << 8);
                            destinationArray[6] |= (short) ((para[1] & 0xff) << 8);
                        }
                        if (para.Length > 3)
                        {
                            destinationArray[3] = (short) ((para[4] & 0xff) << 8);
                            destinationArray[6] |= (sbyte) (para[3] & 0xff);
                        }
                        if (para.Length > 5)
                        {
                            destinationArray[4] = (short) ((para[6] & 0xff) << 8);
                            destinationArray[7] |= (short) ((para[5] & 0xff) << 8);
                        }
                        if (para.Length > 7)
                        {
                            destinationArray[5] = (short) ((para[8] & 0xff) << 8);
                            destinationArray[7] |= (sbyte) (para[7] & 0xff);
                        }
                    }
                    // The block is written at 0-based work_idx, which is then made 1-based for the
                    // list entry. For example, work_idx 3 with item 101 stores 0x0401 at list_top.
                    Array.Copy(destinationArray, 0, app.scr_hensu, 0x73a + (work_idx * 8), destinationArray.Length);
                    work_idx++;
                    app.scr_hensu[0x6a4 + list_top] = (short) (((work_idx & 0xff) << 8) | ((item_no - 100) & 0xff));
                    return list_top;
                }
                return -1;
            }
            // Re-link form: item = block << 16 | item_no; for example, (4 << 16) | 101 stores
            // 0x0401.
            item_no = item & 0xffff;
            tmp = (item >> 0x10) & 0xffff;
            app.scr_hensu[0x6a4 + list_top] = (short) (((tmp & 0xff) << 8) | ((item_no - 100) & 0xff));
            return list_top;
        }
        return -1;
    }

    /// <summary>
    /// Removes held entry list_idx. Mode 0 also frees its block; other modes leave the block's
    /// contents in place. The list is then compacted so filled entries stay at the front in order,
    /// which get_have_wep_list_top and get_have_wep_num depend on.
    /// </summary>
    private void del_have_wep_item(GameLib app, int list_idx, int mode)
    {
        if ((list_idx >= 0) && (app.scr_hensu[0x6a4 + list_idx] != -1))
        {
            if (mode == 0)
            {
                int index = ((short) ((app.scr_hensu[0x6a4 + list_idx] >> 8) & 0xff)) - 1;
                index *= 8;
                if ((index >= 0) && (index < 0x4b0))
                {
                    app.scr_hensu[0x73a + index] = -1;
                    for (int i = 1; i < 8; i++)
                    {
                        app.scr_hensu[0x73a + index + i] = 0;
                    }
                }
            }
            app.scr_hensu[0x6a4 + list_idx] = -1;
            int cur = list_idx;
            // Each -1 slot takes the next filled entry after it. For example, {A, -1, B, C}
            // becomes {A, B, -1, C} and then {A, B, C, -1}.
            while (cur < 150)
            {
                if (app.scr_hensu[0x6a4 + cur] == -1)
                {
                    for (int j = cur + 1; j < 150; j++)
                    {
                        if (app.scr_hensu[0x6a4 + j] != -1)
                        {
                            int swap = app.scr_hensu[0x6a4 + cur];
                            app.scr_hensu[0x6a4 + cur] = app.scr_hensu[0x6a4 + j];
                            app.scr_hensu[0x6a4 + j] = (short) swap;
                            break;
                        }
                    }
                }
                cur++;
            }
        }
    }

    /// <summary>
    /// Two-phase deletion. Mode 0 frees the block and marks the entry -1 without compacting, so
    /// other list indexes stay valid while several entries are removed. Any other mode ignores
    /// list_idx and compacts the whole list, which must happen before the list top or count is read
    /// again.
    /// </summary>
    private void del_have_wep_item_list(GameLib app, int list_idx, int mode)
    {
        if (mode == 0)
        {
            if ((list_idx >= 0) && (app.scr_hensu[0x6a4 + list_idx] != -1))
            {
                int index = ((short) ((app.scr_hensu[0x6a4 + list_idx] >> 8) & 0xff)) - 1;
                index *= 8;
                if ((index >= 0) && (index < 0x4b0))
                {
                    app.scr_hensu[0x73a + index] = -1;
                    for (int i = 1; i < 8; i++)
                    {
                        app.scr_hensu[0x73a + index + i] = 0;
                    }
                }
                app.scr_hensu[0x6a4 + list_idx] = -1;
            }
        }
        else
        {
            // The same swap-forward compaction as del_have_wep_item, run over the whole list.
            for (int j = 0; j < 150; j++)
            {
                if (app.scr_hensu[0x6a4 + j] == -1)
                {
                    for (int k = j + 1; k < 150; k++)
                    {
                        if (app.scr_hensu[0x6a4 + k] != -1)
                        {
                            int swap = app.scr_hensu[0x6a4 + j];
                            app.scr_hensu[0x6a4 + j] = app.scr_hensu[0x6a4 + k];
                            app.scr_hensu[0x6a4 + k] = (short) swap;
                            break;
                        }
                    }
                }
            }
        }
    }

    /// <summary>
    /// For each character below player_num_get, the first one with item_no equipped is unequipped
    /// through item_soubi and then passed to remove_ace_chk and ace_skill_reset. After that, the
    /// first held entry of item_no is deleted and its block freed.
    /// </summary>
    private void del_have_wep_item2(GameLib app, int item_no)
    {
        int list_idx = -1;
        for (int i = 0; i < this.player_num_get(app); i++)
        {
            if (app.scr_hensu[514 + i] == item_no)
            {
                this.item_soubi(app, 0, 0x270f, i, -1, 0);
                this.remove_ace_chk(app, i);
                this.ace_skill_reset(app, i);
                break;
            }
        }
        for (int j = 0; j < 150; j++)
        {
            if (app.scr_hensu[0x6a4 + j] == -1)
            {
                break;
            }
            if (((short) (app.scr_hensu[0x6a4 + j] & 0xff)) == (item_no - 100))
            {
                list_idx = j;
                break;
            }
        }
        if (list_idx != -1)
        {
            this.del_have_wep_item(app, list_idx, 0);
        }
    }

    /// <summary>
    /// Returns the pattern number for slot type index idx, or -1 if idx is out of range.
    /// </summary>
    private int getPtnNum_para_icon_tbl(int idx)
    {
        int num = -1;
        if ((idx >= 0) && (idx < this.para_icon_tbl.Length))
        {
            num = this.para_icon_tbl[idx][0];
        }
        return num;
    }

    /// <summary>
    /// Returns row percent × sca / 100; for example, 120 and 80 give 96. Out of range, the result
    /// is 100 whatever sca is.
    /// </summary>
    private int getPtnScale_para_icon_tbl(int idx, int sca)
    {
        int num = 100;
        if ((idx >= 0) && (idx < this.para_icon_tbl.Length))
        {
            num = (this.para_icon_tbl[idx][1] * sca) / 100;
        }
        return num;
    }

    /// <summary>
    /// Draws slots 0..3 of block param_idx, placed pitch[mode] apart, and never draws slots of type
    /// 0x20. Mode 2 starts at slot 1 and labels empty slots; the other modes skip empty slots. Mode
    /// 1 draws a label, icon, level and bonus, mode 3 a compact icon and level, and modes 0 and 4
    /// an 80% icon with the level number.
    /// </summary>
    private void wep_option_draw(GameLib app, int x, int y, int param_idx, int mode)
    {
        int slot;
        int para_icon;
        int param_slot;
        int ofs = 0;
        int[] pitch = new int[] { 0x4e, 0xaf, 0xaf, 120, 0x4e };
        int start = 0;
        if (mode == 2)
        {
            start = 1;
        }
        for (slot = start; slot < 4; slot++)
        {
            para_icon = this.get_wep_param(app, param_idx, 10 + slot);
            if ((mode == 2) || (para_icon > 0))
            {
                if (para_icon != 0x20)
                {
                    int ptn;
                    if (mode == 1)
                    {
                        this.__setColor(app, 0xffffff);
                        this.setShadowColor(app, 0);
                        int lv_max = 100;
                        // Slot type 0x16 caps at level 0x19 instead of 100.
                        if (para_icon == 0x16)
                        {
                            lv_max = 0x19;
                        }
                        string str = this.wepSlotStr[slot];
                        this.drawString_sub(app, str, x + 60 + (slot * pitch[mode]), y + 13, 9);
                        ptn = this.getPtnNum_para_icon_tbl(para_icon - 1);
                        int scale = this.getPtnScale_para_icon_tbl(para_icon - 1, 100);
                        this.draw_ptn_sub(app, ptn, x + (slot * pitch[mode]), y + 0x29, scale, scale, 0);
                        param_slot = this.get_wep_param(app, param_idx, 2 + slot);
                        string str2 = string.Format("ＬＶ{0}", this.get_str_large_num(app, param_slot, 1));
                        this.drawString_sub(app, str2, x + 60 + (slot * pitch[mode]), y + 0x34, 9);
                        this.__setColor(app, 0xffff);
                        // The bonus app.slot_param_lv[slot] is shown cut to the room left below
                        // lv_max. For example, level 95 with bonus 10 and cap 100 shows "＋5", and
                        // level 40 shows "＋10". Nothing is shown at the cap.
                        if ((app.slot_param_lv[slot] > 0) && (param_slot < lv_max))
                        {
                            if ((app.slot_param_lv[slot] + param_slot) > lv_max)
                            {
                                param_slot = lv_max - param_slot;
                            }
                            else
                            {
                                param_slot = app.slot_param_lv[slot];
                            }
                            this.drawString_sub(app, "＋", ((x + 0x8a) - 0x2f) + 0x15 - ofs + (slot * pitch[mode]), y + 0x34, 8);
                            this.draw_kazu_str_sub(app, param_slot, 1, (((x + 0x8a) - 0x2f) + 0x35) - ofs + (slot * pitch[mode]), y + 0x34, 1, 8, 0x10);
                        }
                    }
                    else if (mode == 2)
                    {
                        // Columns are anchored from the right edge: base_x = 480 - 0xaf, and col
                        // counts from slot 1, so slot 1 takes the first column.
                        int base_x = 480 - pitch[mode];
                        int icon_x = base_x - 0x4a;
                        int col = slot - start;
                        this.__setColor(app, 0xffffff);
                        this.setShadowColor(app, 0);
                        string text = this.wepSlotStr[slot];
                        this.drawString_sub(app, text, base_x + (col * pitch[mode]), y + 13, 9);
                        if (para_icon > 0)
                        {
                            ptn = this.getPtnNum_para_icon_tbl(para_icon - 1);
                            int scale = this.getPtnScale_para_icon_tbl(para_icon - 1, 100);
                            this.draw_ptn_sub(app, ptn, icon_x + (col * pitch[mode]), y + 0x29, scale, scale, 0);
                            param_slot = this.get_wep_param(app, param_idx, 2 + slot);
                            text = string.Format("ＬＶ{0}", this.get_str_large_num(app, param_slot, 1));
                            this.drawString_sub(app, text, base_x + (col * pitch[mode]), y + 0x34, 9);
                        }
                        else
                        {
                            this.drawString_sub(app, "空き", base_x + (col * pitch[mode]), y + 0x34, 9);
                        }
                    }
                    else if (mode == 3)
                    {
                        this.__setColor(app, 0xffffff);
                        this.setShadowColor(app, 0);
                        ptn = this.getPtnNum_para_icon_tbl(para_icon - 1);
                        int scale = this.getPtnScale_para_icon_tbl(para_icon - 1, 100);
                        this.draw_ptn_sub(app, ptn, (x - 0x37) + (slot * pitch[mode]), y, scale, scale, 0);
                        param_slot = this.get_wep_param(app, param_idx, 2 + slot);
                        string str3 = string.Format("ＬＶ{0}", this.get_str_large_num(app, param_slot, 1));
                        this.drawString_sub(app, str3, x + 0x12 + (slot * pitch[mode]), y + 11, 9);
                    }
                    else
                    {
                        ptn = this.getPtnNum_para_icon_tbl(para_icon - 1);
                        int scale = this.getPtnScale_para_icon_tbl(para_icon - 1, 80);
                        this.draw_ptn_sub(app, ptn, x + (slot * pitch[mode]), y, scale, scale, 0);
                        this.draw_kazu_str_sub(app, this.get_wep_param(app, param_idx, 2 + slot), 1, ((x + 0x3d) - 4) + (slot * pitch[mode]), (y + 7) - 2, 1, 8, 0x10);
                    }
                }
            }
        }
    }

    /// <summary>
    /// Fills shop_item_list, with every shop_price_list entry 0, for choosing a weapon for chr
    /// other than sel_list_idx. The list starts with the 0x270f entry when mode &gt;= 0 and item 50
    /// is held. Next comes chr's equipped weapon (150 + chr) when sel_list_idx is a held index.
    /// Last come the held weapons that chr may equip. With mode &gt;= 0, only weapons with a
    /// type-mode slot at level 1..30 (any type for mode 0) are kept.
    /// </summary>
    private void wep_list_set2(GameLib app, int chr, int sel_list_idx, int mode)
    {
        int mnuMax = 0;
        app.mnuMax = 0;
        if ((mode >= 0) && (this.get_have_item_num(app, 50, 0) > 0))
        {
            app.shop_price_list[app.mnuMax] = 0;
            app.shop_item_list[app.mnuMax++] = 0x270f;
            // The local mnuMax marks the end of the leading entries, so the sort leaves them
            // first.
            mnuMax = app.mnuMax;
        }
        if (((sel_list_idx < 150) && (app.scr_hensu[514 + chr] >= 100)) && (app.scr_hensu[514 + chr] < 0x162))
        {
            if ((mode < 0) || this.chk_wep_slot_lv(app, 150 + chr, mode, 0x1e, sel_list_idx))
            {
                app.shop_price_list[app.mnuMax] = 0;
                app.shop_item_list[app.mnuMax++] = (short) (150 + chr);
                mnuMax = app.mnuMax;
            }
        }
        for (int i = 0; i < 150; i++)
        {
            if ((sel_list_idx >= 150) || (sel_list_idx != i))
            {
                if (app.scr_hensu[0x6a4 + i] != -1)
                {
                    if ((mode < 0) || this.chk_wep_slot_lv(app, i, mode, 0x1e, sel_list_idx))
                    {
                        int item_no = (short) (app.scr_hensu[0x6a4 + i] & 0xff);
                        item_no += 100;
                        // Bit chr of column 3 of item_dat_tbl marks the item as equippable by chr.
                        if ((this.item_dat_tbl[item_no][3] & (1 << chr)) != 0)
                        {
                            app.shop_price_list[app.mnuMax] = 0;
                            app.shop_item_list[app.mnuMax++] = (short) i;
                        }
                    }
                }
            }
        }
        this.wep_sort_list(app, app.shop_item_list, mnuMax, app.mnuMax);
    }

    /// <summary>
    /// Fills shop_item_list with the 0x270f entry (when item 50 is held) and then each of items
    /// 0x2c..0x30 that is held, in that order. Sorting starts after the leading entry.
    /// </summary>
    private void wep_list_set3(GameLib app, int chr, int sel_list_idx)
    {
        int index = 0;
        int[] items = new int[] { 0x2c, 0x2d, 0x2e, 0x2f, 0x30 };
        app.mnuMax = 0;
        if (this.get_have_item_num(app, 50, 0) > 0)
        {
            app.shop_price_list[app.mnuMax] = 0;
            app.shop_item_list[app.mnuMax++] = 0x270f;
            index = app.mnuMax;
        }
        for (int i = 0; i < items.Length; i++)
        {
            if (this.get_have_item_num(app, items[i], 0) > 0)
            {
                app.shop_price_list[app.mnuMax] = 0;
                app.shop_item_list[app.mnuMax++] = (short) items[i];
            }
        }
        this.wep_sort_list(app, app.shop_item_list, index, app.mnuMax);
    }

    // Every weapon held, equipped ones included, takes one parameter block, so the limit is the
    // number of blocks in the work area (0x4b0 shorts of 8, as wep_work_clr bounds them).
    private int get_now_wep_have_max(GameLib app)
    {
        // 0x4b0 / 8 = 150, which matches the 150 held-list entries and the 1..150 range that
        // get_wep_param accepts.
        return 0x4b0 / 8;
    }

    // Sorts list[sta..max) of weapon list slots (150 + character for an equipped weapon) by item
    // number, then by attack level, highest first. Other entries go to the end in their order.
    private void wep_sort_list(GameLib app, short[] list, int sta, int max)
    {
        int i, j, idx, item, para, kw;
        short lw;
        // The key is item * 1000 + 999 - level, so a lower item number comes first and then a
        // higher level. For example, item 101 at level 5 gives 101994 and at level 7 gives 101992,
        // which sorts ahead. A missing block counts as level 0, and unresolved entries get
        // int.MaxValue.
        int[] key = new int[Math.Max(max - sta, 0)];
        for (i = 0; i < key.Length; i++)
        {
            idx = list[sta + i];
            item = -1;
            para = -1;
            if ((idx >= 150) && (idx < 158))
            {
                item = app.scr_hensu[514 + (idx - 150)];
                para = app.scr_hensu[0x69e + (idx - 150)];
            }
            else if ((idx >= 0) && (idx < 150) && (app.scr_hensu[0x6a4 + idx] != -1))
            {
                item = (app.scr_hensu[0x6a4 + idx] & 0xff) + 100;
                para = (app.scr_hensu[0x6a4 + idx] >> 8) & 0xff;
            }
            key[i] = (item < 0) ? int.MaxValue : (item * 1000) + 999 - Math.Max(this.get_wep_param(app, para, 1), 0);
        }
        // Insertion sort on the keys, moving list entries in step. The strict > keeps equal keys
        // in their order.
        for (i = 1; i < key.Length; i++)
        {
            kw = key[i];
            lw = list[sta + i];
            for (j = i - 1; (j >= 0) && (key[j] > kw); j--)
            {
                key[j + 1] = key[j];
                list[sta + j + 1] = list[sta + j];
            }
            key[j + 1] = kw;
            list[sta + j + 1] = lw;
        }
    }

    // Lists in have_item_list the weapons chr may equip for the custom menu, led by the one chr
    // has equipped (150 + chr). chr -1 (the farm) lists every weapon, led by those of the party.
    private void wep_list_set(GameLib app, int chr)
    {
        int i, c, head;
        app.have_item_list_max = 0;
        for (i = 0; i < 6; i++)
        {
            // For chr -1, the six party slots are read from scr_hensu[269..274]; otherwise only i
            // = 0 yields chr.
            c = (chr == -1) ? app.scr_hensu[269 + i] : ((i == 0) ? chr : -1);
            if ((c >= 0) && (app.scr_hensu[514 + c] >= 100) && (app.scr_hensu[514 + c] < 0x162))
            {
                app.have_item_list[app.have_item_list_max++] = (short) (150 + c);
            }
        }
        // head marks where the equipped entries end, keeping them ahead of the sorted held ones.
        head = app.have_item_list_max;
        for (i = 0; i < 150; i++)
        {
            if ((app.scr_hensu[0x6a4 + i] != -1) && ((chr == -1) || ((item_dat_tbl[(app.scr_hensu[0x6a4 + i] & 0xff) + 100][3] & (1 << chr)) != 0)))
            {
                app.have_item_list[app.have_item_list_max++] = (short) i;
            }
        }
        this.wep_sort_list(app, app.have_item_list, head, app.have_item_list_max);
    }

    // Whether weapon idx (150 + character when equipped) can serve wep_list_set2's list: it is not
    // sel_list_idx and has a slot of type mode (any type for 0) levelled from 1 to lv_max.
    private bool chk_wep_slot_lv(GameLib app, int idx, int mode, int lv_max, int sel_list_idx)
    {
        int i, type, lv;
        // Block index from chr's block array or from the high byte of the held entry.
        int para = (idx >= 150) ? app.scr_hensu[0x69e + (idx - 150)] : ((app.scr_hensu[0x6a4 + idx] >> 8) & 0xff);
        if (idx == sel_list_idx)
        {
            return false;
        }
        for (i = 0; i < 4; i++)
        {
            type = this.get_wep_param(app, para, 10 + i);
            lv = this.get_wep_param(app, para, 2 + i);
            // A missing block reads -1 for both type and level, so it never matches.
            if ((type > 0) && ((mode == 0) || (type == mode)) && (lv > 0) && (lv <= lv_max))
            {
                return true;
            }
        }
        return false;
    }

    // Experience the weapon chr has equipped needs for its next attack level, add_lv levels on:
    // ten points a level, 0 at the 999 cap.
    private int get_equ_wep_next_exp(GameLib app, int chr, int add_lv)
    {
        // A missing block reads -1 and is clamped to level 0, giving 10. For example, level 4
        // gives 50, and level 997 with add_lv 2 reaches 999 and gives 0.
        int lv = Math.Max(this.get_wep_param(app, app.scr_hensu[0x69e + chr], 1), 0) + add_lv;
        return (lv >= 999) ? 0 : ((lv + 1) * 10);
    }

    // The same for the weapon in list slot list_idx.
    private int get_have_wep_next_exp(GameLib app, int list_idx, int add_lv)
    {
        // list_idx must be a held index below 150, since the block is read from the held entry's
        // high byte.
        int lv = Math.Max(this.get_wep_param(app, (app.scr_hensu[0x6a4 + list_idx] >> 8) & 0xff, 1), 0) + add_lv;
        return (lv >= 999) ? 0 : ((lv + 1) * 10);
    }
}
