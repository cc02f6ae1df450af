/*
 * Turns keyboard keys, analog stick directions and pad buttons into presses and releases of twelve
 * virtual buttons, and keeps menu cursor state in step with them; it also holds plain data classes
 * used elsewhere in gameSystem. icade_key_event_chk is the entry point. icade_key_idx_get finds
 * the first icade_key_code_tbl row whose key event fires, icade_key_code_idx_get resolves that
 * row's button (directly or through sys_save), and icade_setState records the change in
 * icade_button_selected and icade_button_type and sets sys_key_flg and cursor deltas. When no row
 * fires, icade_key_err_release_chk releases held buttons whose keys are no longer down.
 * icade_opt_chk applies cursor moves and swaps button numbers saved in sys_save between rows of a
 * cursor grid, and the *_get helpers return animation values driven by sysTim.
 */
using UnityEngine;
using UnityEngine.UI;

public partial class gameSystem : MonoBehaviour
{
	/// <summary>
	/// Bit set of analog directions as last sampled. key_code_event_now_chk reads bit 1 for code
	/// 24, bit 64 for 25, bit 8 for 26 and bit 128 for 27.
	/// </summary>
	private int	chk_real_ana_key;
	/// <summary>
	/// Previous sample of chk_real_ana_key. key_code_event_up_chk reports a release when a bit is
	/// set here and clear in chk_real_ana_key.
	/// </summary>
	private int	chk_real_ana_key_old;
	/// <summary>
	/// Newly set direction bits, read by key_code_event_down_chk using the same bit for each code
	/// as chk_real_ana_key.
	/// </summary>
	private int	chk_real_ana_key_trg;
	/// <summary>
	/// Pending cursor move that icade_opt_chk consumes once and then resets to -1; -1 means nothing
	/// is pending.
	/// </summary>
	private int	icade_btn_num_trg;
	/// <summary>
	/// Type number of the table row being handled, which icade_setState shifts into
	/// icade_button_type. The value -1, set by icade_init, leaves icade_button_type untouched.
	/// </summary>
	private int	icade_button_type_now;
	// {code of key_code_event_*_chk, 0 press / 1 release, button (4096 + n: the button in sys_save[n]),
	// 0 read as the code's down / 1 as its up, type}, ended by -1.
	private static int[][]	icade_key_code_tbl					= {
		new int[] { 24, 0, 0, 0, 0 }, new int[] { 24, 1, 0, 1, 0 },	// the stick or arrow keys: up, right, down, left
		new int[] { 25, 0, 1, 0, 0 }, new int[] { 25, 1, 1, 1, 0 },
		new int[] { 26, 0, 2, 0, 0 }, new int[] { 26, 1, 2, 1, 0 },
		new int[] { 27, 0, 3, 0, 0 }, new int[] { 27, 1, 3, 1, 0 },
		new int[] { 28, 0, 9, 0, 0 }, new int[] { 28, 1, 9, 1, 0 },	// placeholder: pad A, B, X, Y, L, R on the default buttons of slots 102-107 (icade_btn_data_init)
		new int[] { 31, 0, 11, 0, 0 }, new int[] { 31, 1, 11, 1, 0 },
		new int[] { 29, 0, 4, 0, 0 }, new int[] { 29, 1, 4, 1, 0 },
		new int[] { 30, 0, 8, 0, 0 }, new int[] { 30, 1, 8, 1, 0 },
		new int[] { 32, 0, 10, 0, 0 }, new int[] { 32, 1, 10, 1, 0 },
		new int[] { 33, 0, 7, 0, 0 }, new int[] { 33, 1, 7, 1, 0 },
		new int[] { 34, 0, 4096 + 102, 0, 0 }, new int[] { 34, 1, 4096 + 102, 1, 0 },	// placeholder: Return is the confirm button
		new int[] { -1, 0, 0, 0, 0 },
	};
	/// <summary>
	/// Button number to assign in icade_opt_chk, or -1 for none. icade_opt_chk reads it but does
	/// not clear it.
	/// </summary>
	private int	icade_opt_chg_btn;
	/// <summary>
	/// For each virtual button, a bit mask of the row types whose press is holding it. A press ORs
	/// in 1 &lt;&lt; icade_button_type_now, and a release clears the whole mask.
	/// </summary>
	private short[]	icade_button_type					= new short[12];
	/// <summary>
	/// Mutable record with a source, a rebirth value, three destinations, a slot type, two
	/// level/add pairs and baseNum. After clear(), -1 marks an unused source, rebirth or
	/// destination.
	/// </summary>
	private class CustomEquip
    {
        //装備カスタム
        public int source;
        public int rebirth;
        public int[] dest = new int[3];
        public int slotType;
        public int[] slotLv = new int[2];
        public int[] slotAdd = new int[2];
        public int baseNum;

        /// <summary>
        /// Leaves source and rebirth at 0 and the arrays zero-filled, unlike clear(), which writes
        /// -1 into those markers.
        /// </summary>
        public CustomEquip()
        {
        }

        /// <summary>
        /// Sets every field from the arguments except baseNum, which starts at 0. The slot
        /// arguments come as level and add for slot 0, then for slot 1.
        /// </summary>
        public CustomEquip(int source, int rebirth, int dest0, int dest1, int dest2, int slotType
            , int slotLv0, int slotAdd0, int slotLv1, int slotAdd1)
        {
            this.source = source;
            this.rebirth = rebirth;
            this.dest[0] = dest0;
            this.dest[1] = dest1;
            this.dest[2] = dest2;
            this.slotType = slotType;
            this.slotLv[0] = slotLv0;
            this.slotAdd[0] = slotAdd0;
            this.slotLv[1] = slotLv1;
            this.slotAdd[1] = slotAdd1;
            this.baseNum = 0;
        }

        /// <summary>
        /// Short form with a single destination. rebirth, dest[1] and dest[2] get -1 and the slot
        /// fields get 0, which matches what clear() writes except for source and dest[0].
        /// </summary>
        public CustomEquip(int source, int dest0)
        {
            this.source = source;
            this.rebirth = -1;
            this.dest[0] = dest0;
            this.dest[1] = -1;
            this.dest[2] = -1;
            this.slotType = 0;
            this.slotLv[0] = 0;
            this.slotAdd[0] = 0;
            this.slotLv[1] = 0;
            this.slotAdd[1] = 0;
            this.baseNum = 0;
        }

        /// <summary>
        /// Returns the record to its empty state: -1 in source, rebirth and every dest entry, and 0
        /// in the slot fields and baseNum.
        /// </summary>
        public void clear()
        {
            this.source = -1;
            this.rebirth = -1;
            for (int i = 0; i < 3; i++)
            {
                this.dest[i] = -1;
            }
            this.slotType = 0;
            for (int i = 0; i < 2; i++)
            {
                this.slotLv[i] = 0;
                this.slotAdd[i] = 0;
            }
            this.baseNum = 0;
        }

        /// <summary>
        /// Copies element by element into this object's own arrays, so later changes to wclass's
        /// arrays do not reach this object. wclass must not be null.
        /// </summary>
        public void copy(CustomEquip wclass)
        {
            this.source = wclass.source;
            this.rebirth = wclass.rebirth;
            for (int i = 0; i < 3; i++)
            {
                this.dest[i] = wclass.dest[i];
            }
            this.slotType = wclass.slotType;
            for (int i = 0; i < 2; i++)
            {
                this.slotLv[i] = wclass.slotLv[i];
                this.slotAdd[i] = wclass.slotAdd[i];
            }
            this.baseNum = wclass.baseNum;
        }
    }

    /// <summary>
    /// Holds two title strings and eight item values, each paired with an rnd value.
    /// </summary>
    public class SetumeiWinTbl
    {
        public string[] title = new string[2];
        public int[] item = new int[8];
		public int[] rnd = new int[8];

        public SetumeiWinTbl() { }

        /// <summary>
        /// The arguments interleave each item with its rnd value (item0, rnd0, item1, rnd1 and so
        /// on), and the constructor splits them into the two arrays.
        /// </summary>
        public SetumeiWinTbl(string title0, string title1, int item0, int rnd0, int item1, int rnd1,
                                      int item2, int rnd2, int item3, int rnd3, int item4, int rnd4,
                                      int item5, int rnd5, int item6, int rnd6, int item7, int rnd7 )
        {
            this.title[0] = title0; this.title[1] = title1;
            this.item[0] = item0; this.item[1] = item1; this.item[2] = item2; this.item[3] = item3;
            this.item[4] = item4; this.item[5] = item5; this.item[6] = item6; this.item[7] = item7;
            this.rnd[0] = rnd0; this.rnd[1] = rnd1; this.rnd[2] = rnd2; this.rnd[3] = rnd3;
            this.rnd[4] = rnd4; this.rnd[5] = rnd5; this.rnd[6] = rnd6; this.rnd[7] = rnd7;
        }

        /// <summary>
        /// Builds a new table with fresh arrays and copies every title, item and rnd slot across,
        /// so the clone shares no array with this one. The strings themselves are shared, as
        /// strings are immutable.
        /// </summary>
        public SetumeiWinTbl CloneWinTbl()
        {
            SetumeiWinTbl wClass = new SetumeiWinTbl();

            wClass.title[0] = this.title[0]; wClass.title[1] = this.title[1];
            wClass.item[0] = this.item[0]; wClass.item[1] = this.item[1]; wClass.item[2] = this.item[2]; wClass.item[3] = this.item[3];
            wClass.item[4] = this.item[4]; wClass.item[5] = this.item[5]; wClass.item[5] = this.item[5]; wClass.item[5] = this.item[5];
            wClass.item[6] = this.item[6]; wClass.item[7] = this.item[7];

            wClass.rnd[0] = this.rnd[0]; wClass.rnd[1] = this.rnd[1]; wClass.rnd[2] = this.rnd[2]; wClass.rnd[3] = this.rnd[3];
            wClass.rnd[4] = this.rnd[4]; wClass.rnd[5] = this.rnd[5]; wClass.rnd[5] = this.rnd[5]; wClass.rnd[5] = this.rnd[5];
            wClass.rnd[6] = this.rnd[6]; wClass.rnd[7] = this.rnd[7];

            return wClass;
        }
    }

    /// <summary>
    /// Material list for one itemNum: three num entries, each paired with a cnt.
    /// </summary>
    private class CustomMaterial
    {
        //装備カスタム
        public int itemNum;
        public int[] num = new int[3];
        public int[] cnt = new int[3];

		public CustomMaterial(){
		}

        /// <summary>
        /// The arguments pair each num with its cnt: num0 and cnt0, then num1 and cnt1, then num2
        /// and cnt2.
        /// </summary>
        public CustomMaterial(int itemNum, int num0, int cnt0, int num1, int cnt1, int num2, int cnt2)
        {
            this.itemNum = itemNum;
            this.num[0] = num0;
            this.num[1] = num1;
            this.num[2] = num2;
            this.cnt[0] = cnt0;
            this.cnt[1] = cnt1;
            this.cnt[2] = cnt2;
        }

        /// <summary>
        /// Marks the record empty with -1 in itemNum and in every num, and 0 in every cnt.
        /// </summary>
        public void clear()
        {
            this.itemNum = -1;
            for (int i = 0; i < 3; i++)
            {
                this.num[i] = -1;
                this.cnt[i] = 0;
            }
        }
    }

    /// <summary>
    /// Layout of one window: content number, position code, rectangle, text and item offsets, font
    /// size and two colours, all written by set().
    /// </summary>
    public class SetumeiWinCtrl
    {
        public int type;
        public int num;
        public int pos;
        public int x, y, w, h;
        public int tofy, tady;
        public int iofy, iady;

        public int fsize;
        public int fcol, tcol;

		public SetumeiWinCtrl() {
		}

        /// <summary>
        /// Same as clear(). Only num is reset, so the other fields keep their last values until
        /// set() runs.
        /// </summary>
        public void init()
        {
            this.clear();
        }

        /// <summary>
        /// num -1 marks the control as unused; no other field is touched.
        /// </summary>
        public void clear()
        {
            this.num = -1;
        }

        /// <summary>
        /// para holds up to six values in the order num, pos, y, w, h, type. cnt says how many are
        /// valid, and the rest keep their defaults. ofx only matters for the two position codes
        /// below. Example: para {5, 10001, 120} with cnt 3 and ofx 40 gives num 5, pos 10001, y
        /// 120, x 638, w 362, h 392 and type 0.
        /// </summary>
        public void set(int[] para, int cnt, int ofx)
        {
            int pos;
            int x, y, w, h, type;
            int tofy, tady, iofy, iady, fsize;
            int fcol, tcol;

            int[] para_buf;
            int num;

            // Defaults for a short para. With cnt 0, num and pos stay -1, so x also ends as -1.
            num = -1; pos = -1; x = 0; y = 88; w = 362; h = 392; type = 0;
            // The offsets, font size and colours are never read from para; every call writes these
            // same values.
            tofy = 14; tady = KEY_DIR_22; iofy = 92; iady = KEY_DIR_22; fsize = KEY_DIR_18; fcol = 16777215; tcol = 65535;

            para_buf = para;
            if (cnt > 0)
            {
                num = para_buf[0];
            }

            if (cnt > 1)
            {
                pos = para_buf[1];
            }

            if (cnt > 2)
            {
                y = para_buf[2];
            }

            if (cnt > 3)
            {
                w = para_buf[3];
            }

            if (cnt > 4)
            {
                h = para_buf[4];
            }

            if (cnt > 5)
            {
                type = para_buf[5];
            }

            // 10000 and 10001 are position codes rather than coordinates. 10000 puts x at -ofx and
            // 10001 puts it at 598 + ofx; any other pos is used as x directly.
            if (pos == 10000)
            {
                x = -ofx;
            }
            else if (pos == 10001)
            {
                x = 598 + ofx;
            }
            else
            {
                x = pos;
            }

            this.type = type;
            this.num = num;
            this.pos = pos;
            this.x = x;
            this.y = y;
            this.w = w;
            this.h = h;
            this.tofy = tofy;
            this.tady = tady;
            this.iofy = iofy;
            this.iady = iady;
            this.fsize = fsize;
            this.fcol = fcol;
            this.tcol = tcol;
        }
    }

    /// <summary>
    /// Pairs two picture numbers with the start and end of an item range.
    /// </summary>
    private class ItemTbxPicChangeTbl
    {
        public int picCl, picOp, itemSt, itemEd;

        public ItemTbxPicChangeTbl()
        {
        }

        /// <summary>
        /// Without an end argument, itemEd is 0.
        /// </summary>
        public ItemTbxPicChangeTbl(int picCl, int picOp, int itemSt)
        {
            this.picCl = picCl;
            this.picOp = picOp;
            this.itemSt = itemSt;
            this.itemEd = 0;
        }

        public ItemTbxPicChangeTbl(int picCl, int picOp, int itemSt, int itemEd)
        {
            this.picCl = picCl;
            this.picOp = picOp;
            this.itemSt = itemSt;
            this.itemEd = itemEd;
        }

    }

    /// <summary>
    /// Holds a command string together with an index and a data value.
    /// </summary>
    public class MessageGameWaitPara
    {
        public string cmd;
        public int idx;
        public int dat;

        public MessageGameWaitPara(string cmd, int idx, int dat)
        {
            this.cmd = cmd;
            this.idx = idx;
            this.dat = dat;
        }
    }

    private partial class SHARED_DATA
    {
        public long menuKeyChk;
        public long analog_key_dir_flg;
        public long analog_key_dir_flg_old;
        public float sound_main_vol;
        public int sound_init_flg;
        public int se_not_req;
        public int sound_all_stop_flg;
        public int _soundFlg;
        public int bgm_no;
        public int bgm_wait;
        public int offwidth;
        public int offheight;
        public int err_code;
        public int enable_vol;
        public int dialog_put_flg;
        public int crack_flg;
        public int spc_record_flg;
        public int touch_sensor_flg;
        public int sys_key_req_wait;
        public int analog_gage_y;
        public int analog_key_dir_idx_old;
        public int spr_req_cnt;
        public int frate_high;
        public int system_nor_font;
        public int system_small_font;
        public int system_font;
        public int sys_window_flg;
        public int syswindow_key_on_wait;
        public int chr_key_icon_flg;
        public int key_spr_not_draw;
        public int not_chg_bgm;
        public int menu_select_flg;
        public int StringEdgeFlg;
        public sbyte alpha_mode;
        public sbyte back_shake;
        public sbyte precious_menu_flg;
        public sbyte result_menu_flg;
        public sbyte pause_flg;
        public sbyte scr_bgm_set_flg;
        public sbyte system_key_wait;
        public bool gamIniFlg;
        public short menu_ply_idx;
        public sbyte sprite_hanten_flg;
        public int texture_spr_zoom;
        public int main_menu_flg;
        public int menu_str_num;
        public int menu_spr_start_no;
        public int sys_spc_col_flg;
        public int sys_2d_ofs_x;
        public int sys_2d_ofs_y;
        public int fill_tex_no;
        public int map_write_texture;
        public int old_color_r;
        public int old_color_g;
        public int old_color_b;
        public int old_color_a;
        public int now_col;
        public int draw_string_add_x;
        public int code_string_add_x_w;
        public int sys_flag_3gs;
        public int dl_file_per;
        public int dl_file_mode;
        public int chg_bgm;
        public int scr_bgm_stop;
        public int menu_one_select;
        public int _cur_sel_wait;
        /// <summary>
        /// Cursor index kept by icade_key_csr_init, icade_key_csr_get and icade_key_csr_set; -1
        /// means no cursor is chosen yet.
        /// </summary>
        public int _selNum;
        public int _cur_next;
        public int _cur;
        public int not_sel_cnt;
        public int key_off_stop_cnt;
        public int menu_timer;
        public int key_deg;
        public sbyte effect_data_num;
        public int efe_pri;
        public sbyte now_effect_draw_flg;
        public short draw_counter;
        public sbyte efe_chr_draw_flg;
        public short efe_req_idx_start;
        public int eve_skip_adr;
        public int kyu_timer;
        public short cut_cen_idx;
        public sbyte wait_ofs;
        public sbyte draw_3d_flg;
        public int btl_scr_ofs_x;
        public int btl_scr_ofs_x_sub;
        public int btl_scr_ofs_spd;
        public sbyte effect_req_cnt;
    }

    /// <summary>
    /// Holds a count and two pattern numbers.
    /// </summary>
    private class PTN_DRAW
    {
        public short cnt;
        public short[] ptn = new short[2];

        /// <summary>
        /// The casts to short are unchecked in the default C# context, so arguments outside -32768
        /// to 32767 wrap instead of failing.
        /// </summary>
        public PTN_DRAW(int _cnt, int ptn1, int ptn2)
        {
            this.cnt = (short)_cnt;
            this.ptn[0] = (short)ptn1;
            this.ptn[1] = (short)ptn2;
        }
    }

    /// <summary>
    /// Stores the COBWEB_DAT array by reference together with a map number narrowed to short.
    /// </summary>
    private class COBWEB_TBL
    {
        public COBWEB_DAT[] adr;
        public short mapNum;

        public COBWEB_TBL(COBWEB_DAT[] _adr, int _mapNum)
        {
            this.adr = _adr;
            this.mapNum = (short)_mapNum;
        }
    }

    private class COBWEB_DAT
    {
        public sbyte typ;
        public sbyte ini;
        public short posX;
        public short posY;
        public short sizX;
        public short sizY;
        public short ptntyp;

        /// <summary>
        /// Each argument is cast down without a check: typ and ini keep only -128 to 127, the other
        /// fields -32768 to 32767, and larger values wrap.
        /// </summary>
        public COBWEB_DAT(int _typ, int _ini, int _posX, int _posY, int _sizX, int _sizY, int _ptntyp)
        {
            this.typ = (sbyte)_typ;
            this.ini = (sbyte)_ini;
            this.posX = (short)_posX;
            this.posY = (short)_posY;
            this.sizX = (short)_sizX;
            this.sizY = (short)_sizY;
            this.ptntyp = (short)_ptntyp;
        }
    }

    /// <summary>
    /// Has no constructor, so every field starts at 0.
    /// </summary>
    private class COBWEB_TCB
    {
        public sbyte act;
        public sbyte ptn;
        public sbyte ptn_mem;
        public sbyte par;
        public short timer;
    }

    /// <summary>
    /// Holds the fields of a COBWEB_DAT plus map and count values. tcb stays null until it is
    /// assigned.
    /// </summary>
    private class COBWEB_CTRL
    {
        public COBWEB_TCB[] tcb;
        public sbyte typ;
        public sbyte ini;
        public short ptntyp;
        public short posX;
        public short posY;
        public short sizX;
        public short sizY;
        public short mapX;
        public short mapY;
        public short cntX;
        public short cntY;
    }

    /// <summary>
    /// tbl and cut start null; this class never allocates them.
    /// </summary>
    private class GCHR_PTN_CTRL
    {
        public PTN_DRAW[] tbl;
        public short[] cut;
        public short num;
        public short img;
        public short ptn_idx;
        public short ptn_cnt;
    }

    /// <summary>
    /// Drives a cursor grid described by three parallel tables. idx_cnt_tbl gives the column count
    /// of each row, syssave_idx_tbl the sys_save slot holding the row's value, and typ_tbl each
    /// row's type. A null typ_tbl treats every row as type 0 and disables assignment. A pending
    /// icade_btn_num_trg is applied to check_dim_key_csr_x/y first, then a pending
    /// icade_opt_chg_btn is written into sys_save by swapping it with another row.
    /// </summary>
    private void icade_opt_chk(sbyte[] idx_cnt_tbl, sbyte[] syssave_idx_tbl, sbyte[] typ_tbl)
    {
        int chg_type;
        gameSystem.GameLib gameLib;
        int total_cnt;
        int s_cnt;
        int cnt_num;
        int save_idx_num;
        int idx_dat;
        int check_sel;
        int save_idx_num2;
        int idx_dat2;

        // The trigger is handled once: it is cleared to -1 at the end of this block, whatever its
        // value.
        if (this.icade_btn_num_trg != -1)
        {
            // Trigger 1 at column 0 jumps to the row's last column; otherwise the unchanged cursor
            // goes to icade_csr_move_num_set. Example: a row count of 4 at column 0 gives column
            // 3.
            if (this.icade_btn_num_trg == 1)
            {
                if (this.check_dim_key_csr_x == 0)
                {
                    this.check_dim_key_csr_x = (int)idx_cnt_tbl[(this.check_dim_key_csr_y)] - 1;
                }
                else
                {
                    this.icade_csr_move_num_set(this.check_dim_key_csr_x, this.check_dim_key_csr_y, 0);
                }
            }
            else if (this.icade_btn_num_trg == 3)
            {
                // Trigger 3 at the last column wraps to column 0, the mirror of the case above.
                if (this.check_dim_key_csr_x == ((int)idx_cnt_tbl[(this.check_dim_key_csr_y)] - 1))
                {
                    this.check_dim_key_csr_x = 0;
                }
                else
                {
                    this.icade_csr_move_num_set(this.check_dim_key_csr_x, this.check_dim_key_csr_y, 0);
                }
            }

            // For triggers 0 and 2, the column is re-derived for the new row. Type 1 rows start at
            // column 0, and other rows at the value stored in sys_save for that row, so the cursor
            // lands on the saved choice.
            if (this.icade_btn_num_trg == 0 || this.icade_btn_num_trg == 2)
            {
                gameLib = this.gameLibWork;

				chg_type = 0;
				if (typ_tbl != null) {
					chg_type = (int)typ_tbl[(this.check_dim_key_csr_y)];
				}

                save_idx_num = (int)syssave_idx_tbl[(this.check_dim_key_csr_y)];
                switch (chg_type)
                {
                    case 1:
                        this.check_dim_key_csr_x = 0;
                        break;

                    default:
                        this.check_dim_key_csr_x = (int)this.gameLibWork.sys_save[(save_idx_num)];
                        break;
                }

                this.icade_csr_move_num_set(this.check_dim_key_csr_x, this.check_dim_key_csr_y, 0);
            }
            
            this.icade_btn_num_trg = -1;
        }


        if (this.icade_opt_chg_btn != -1)
        {
            if (typ_tbl != null)
            {
            
                gameLib = this.gameLibWork;
                check_sel = 0;
                total_cnt = s_cnt = 0;

                // Finds the row holding icade_opt_chg_num by summing column counts. Example: with
                // counts {3, 4, 2} and number 5, row 0 fails (5 < 3 is false, total becomes 3) and
                // the loop stops at row 1 (5 < 7). The loop has no other exit, so the counts must
                // add up past icade_opt_chg_num.
                while (true)
                {
                    s_cnt = idx_cnt_tbl[check_sel];

                    if (this.icade_opt_chg_num < (total_cnt + s_cnt))
                    {
                        break;
                    }

                    total_cnt += s_cnt;
                    check_sel++;
                }

                cnt_num = check_sel;

                save_idx_num = (int)syssave_idx_tbl[(cnt_num)];
                idx_dat = (int)this.gameLibWork.sys_save[(save_idx_num)];

                // Nothing happens when the row already holds the chosen button.
                if (idx_dat != this.icade_opt_chg_btn)
                {
                check_sel = 0;
                // syssave_idx_tbl is read until it reaches a 0 entry, so 0 ends the row list and
                // cannot name a real slot here.
                while (syssave_idx_tbl[(check_sel)] != 0)
                {
                    // Only other type 1 rows that already hold the chosen button take part, and
                    // such a row swaps values with this one, so two type 1 rows do not keep the
                    // same button. If no other row holds the button, this row is left unchanged.
                    if (cnt_num != check_sel && (int)typ_tbl[(check_sel)] == 1)
                    {
                        save_idx_num2 = (int)syssave_idx_tbl[(check_sel)];
                        idx_dat2 = (int)this.gameLibWork.sys_save[(save_idx_num2)];

                        if (idx_dat2 == this.icade_opt_chg_btn)
                        {
                            this.gameLibWork.sys_save[(save_idx_num2)] = (sbyte)idx_dat;
                            this.gameLibWork.sys_save[(save_idx_num)] = (sbyte)this.icade_opt_chg_btn;
                            // Each swap plays a sound, passes sys_save to data_idx_save with a
                            // count of 256 and then calls icade_joy_data_work_set.
                            snd_req_sub(gameLib, KEY_DIR_9, 1);
                            this.data_idx_save(gameLib, this.gameLibWork.sys_save, 0, 0, 256);
                            this.icade_joy_data_work_set();
                        }
                    }
                    check_sel++;
                }
            }
            }
        }
    }

    /// <summary>
    /// Returns a zoom percentage from a 12-step table that rises from 100 to 105 and falls back,
    /// moving one step per sysTim tick.
    /// </summary>
    private int icade_csr_zoom_get()
    {
        int i;
		int data_num;
        int[] zoom_table = { 100, 101, 102, 103, 104, 105, 105, 104, 103, 102, 101, 100, -1 };
        gameSystem.GameLib gameLib = this.gameLibWork;

        data_num = 0;
        // Counts the entries before the -1 end mark. Each pass tests the entry at the previous
        // index, so data_num ends at 12 here. Example: sysTim 15 gives index 3, which is 103.
        for (i = 0; zoom_table[(data_num)] != -1; i++)
        {
            data_num = i;
        }

        return zoom_table[(gameLib.sysTim % data_num)];
    }

    /// <summary>
    /// Same pulse as icade_col_par_get_sub, with each step held for 2 ticks.
    /// </summary>
    private int icade_col_par_get()
    {
        int wait = 2;

        return this.icade_col_par_get_sub(wait, gameLibWork.sysTim);
    }

    /// <summary>
    /// Maps time to a percentage from a 10-entry table that falls from 100 to 50 and rises back.
    /// time / wait picks the step, so each value lasts wait ticks and a full cycle takes 10 * wait.
    /// Example: wait 2 and time 13 give step 6, which is 62. wait must not be 0.
    /// </summary>
    private int icade_col_par_get_sub(int wait, int time)
    {
        int i;
        int data_num;
        int[] col_par_table = { 100, 87, 75, 62, 50, 50, 62, 75, 87, 100, -1 };
        gameSystem.GameLib gameLib = this.gameLibWork;

        data_num = 0;
        for (i = 0; col_par_table[(data_num)] != -1; i++)
        {
            data_num = i;
        }

        return col_par_table[(time / wait % data_num)];
    }

    /// <summary>
    /// Cycles through the 10 values before the -1 mark, one per sysTim tick, moving down to the
    /// middle entries and back up.
    /// </summary>
    private int icade_fnt_col_get()
    {
        int i;
        int data_num;
        int[] fnt_col = { 16777215, 14737632, 12632256, 10526880, 8421504, 8421504, 10526880, 12632256, 14737632, 16777215, -1 };
        gameSystem.GameLib gameLib = this.gameLibWork;

        data_num = 0;
        for (i = 0; fnt_col[(data_num)] != -1; i++)
        {
            data_num = i;
        }

        return fnt_col[(gameLib.sysTim % data_num)];
    }

    /// <summary>
    /// True while any of virtual buttons 0 to 3 is held; these are the four slots icade_setState
    /// turns into cursor directions.
    /// </summary>
    private bool icade_move_key_on()
    {
        int i;
        bool ret;

        ret = false;

        i = 0;
        while (i <= 3)
        {
            if ((bool)this.icade_button_selected[(i)] == true)
            {
                ret = true;
                break;
            }
            i++;
        }

        return ret;
    }

    /// <summary>
    /// Sets -1 to mark the shared cursor as unset, so the next icade_key_csr_get adopts its
    /// argument.
    /// </summary>
    private void icade_key_csr_init()
    {
        this.shared_data._selNum = -1;
    }

    /// <summary>
    /// Takes csr only when no cursor is set yet. Once a cursor is set, the stored value wins and
    /// csr is ignored.
    /// </summary>
    private int icade_key_csr_get(int csr)
    {
        if (this.shared_data._selNum == -1)
        {
            this.icade_key_csr_set(csr);
        }

        return this.shared_data._selNum;
    }

    /// <summary>
    /// Stores csr and passes it on to check_dem_key_csr_pos_set, with -1 as the second argument.
    /// </summary>
    private void icade_key_csr_set(int csr)
    {
        this.shared_data._selNum = csr;
        this.check_dem_key_csr_pos_set(csr, -1);
    }

    /// <summary>
    /// Clears the selection flag and type mask of all 12 buttons and resets the escape and menu
    /// flags and the related counters. Setting icade_button_type_now to -1 stops type bits from
    /// being recorded until a table row sets a type again.
    /// </summary>
    private void icade_init()
    {
        int i;

        i = 0;
        while (i < 12)
        {
            this.icade_button_selected[(i)] = false;
            this.icade_button_type[(i)] = 0;
            i++;
        }

        this.dim_key_reset();

        this.code_escape_on = (this.code_menu_on = false);
        this.icade_button_type_now = -1;
        this.icade_btn_on_cnt = 0;

        this.icade_joy_mem = 0L;
    }

    /// <summary>
    /// button must be a single bit 1 &lt;&lt; n, with n from 0 to 11. Any other value, including
    /// combined bits, maps to no index and is ignored, and so is every call made while icade_active
    /// is false.
    /// </summary>
    private void icade_setState(bool state, int button)
    {
        int idx;
        idx = -1;
        switch (button)
        {
            case 1:
                idx = 0;
                break;
            case 2:
                idx = 1;
                break;
            case 4:
                idx = 2;
                break;
            case 8:
                idx = 3;
                break;
            case 16:
                idx = 4;
                break;
            case 32:
                idx = 5;
                break;
            case 64:
                idx = 6;
                break;
            case 128:
                idx = 7;
                break;
            case 256:
                idx = 8;
                break;
            case 512:
                idx = 9;
                break;
            case 1024:
                idx = 10;
                break;
            case 2048:
                idx = 11;
                break;
        }
        if (idx >= 0 && this.icade_active == true)
        {
            // A press adds the current row type to the button's mask. Any release clears the mask
            // completely, even if other types still hold the button.
            if (this.icade_button_type_now != -1)
            {
                if (state == true)
                {
                    this.icade_button_type[(idx)] = (short)(this.icade_button_type[(idx)] | (short)(1 << this.icade_button_type_now));
                }
                else
                {
                    this.icade_button_type[(idx)] = 0;
                }
            }

            // Only real changes of state go further, so a repeated press of a held button or a
            // repeated release of a free one is dropped.
            if ((bool)this.icade_button_selected[(idx)] != state)
            {
                this.icade_button_selected[(idx)] = state;
                // A new press starts a key cycle only when sys_key_flg is 0: the flag becomes 1
                // with an 8-count wait, and icade_btn_num records the button. A press while
                // sys_key_flg is non-zero falls into the else branch below and is handled like a
                // release for these flags.
                if (state == true && this.sys_key_flg == 0)
                {
                    this.sys_key_flg = 1;
                    this.sys_key_wait = 8;

                    this.icade_btn_num = idx;

                    if (idx >= 4)
                    {
                        gameSystem.GameLib gameLib = this.gameLibWork;

                        // Buttons 4 and up only set the select state when they match the confirm
                        // button saved in sys_save[102].
                        if (idx == (int)this.gameLibWork.sys_save[102])
                        {
                           this.sys_menu_csr_select = 1;
                        }
                    }
                    else
                    {
                        // Buttons 0 to 3 set a one-unit cursor step: 0 is up (y -1), 1 is right (x
                        // +1), 2 is down (y +1) and 3 is left (x -1).
                        switch (idx)
                        {
                            case 0:
                                this.sys_menu_csr_add_x = 0;
                                this.sys_menu_csr_add_y = -1;
                                break;
                            case 2:
                                this.sys_menu_csr_add_x = 0;
                                this.sys_menu_csr_add_y = 1;
                                break;
                            case 3:
                                this.sys_menu_csr_add_x = -1;
                                this.sys_menu_csr_add_y = 0;
                                break;
                            case 1:
                                this.sys_menu_csr_add_x = 1;
                                this.sys_menu_csr_add_y = 0;
                                break;
                        }
                    }
                }
                else
                {
                    // A running key cycle moves to state 3.
                    if (this.sys_key_flg != 0)
                    {
                        this.sys_key_flg = 3;
                    }

                    // For buttons 4 and up, a select state of 2 becomes -1, and any other state
                    // becomes 0.
                    if (idx >= 4)
                    {
                        if (this.sys_menu_csr_select == 2)
                        {
                            this.sys_menu_csr_select = -1;
                        }
                        else
                        {
                            this.sys_menu_csr_select = 0;
                        }
                    }
                }
            }
        }
    }

    /// <summary>
    /// Press side of icade_setState. button is a bit mask, not an index.
    /// </summary>
    private void icade_buttonDown(int button)
    {
        this.icade_setState(true, button);
    }

    /// <summary>
    /// Release side of icade_setState, also taking a bit mask.
    /// </summary>
    private void icade_buttonUp(int button)
    {
        this.icade_setState(false, button);
    }

    /// <summary>
    /// Returns the first row whose code equals keyCode, or -1 if none does. In the table shown,
    /// each code's press row comes before its release row, so a match is always a press row; code
    /// 26 gives 4.
    /// </summary>
    private int icade_key_code_tbl_idx_get(int keyCode)
    {
        int i;
        int result;

        result = -1;

        i = 0;
        while (icade_key_code_tbl[(i)][0] != -1)
        {
            if ((int)gameSystem.icade_key_code_tbl[(i)][0] == keyCode)
            {
                result = i;
                break;
            }
            i++;
        }

        return result;
    }

    /// <summary>
    /// Reports a key-down for one table code. Letter and function keys go to Unity's GetKeyDown,
    /// codes 24 to 27 read a bit of chk_real_ana_key_trg, and codes 28 to 33 call
    /// Input_GetButtonDown with the numbers shown, which do not follow code order. Unknown codes
    /// return false.
    /// </summary>
    private bool key_code_event_down_chk(int code)
    {
        bool result;

        result = false;

        switch (code)
        {
            case 4:
                result = Input.GetKeyDown(KeyCode.Y);
                break;
            case 5:
                result = Input.GetKeyDown(KeyCode.H);
                break;
            case 6:
                result = Input.GetKeyDown(KeyCode.U);
                break;
            case 7:
                result = Input.GetKeyDown(KeyCode.J);
                break;
            case 8:
                result = Input.GetKeyDown(KeyCode.I);
                break;
            case 9:
                result = Input.GetKeyDown(KeyCode.K);
                break;
            case 10:
                result = Input.GetKeyDown(KeyCode.O);
                break;
            case 11:
                result = Input.GetKeyDown(KeyCode.L);
                break;
            case 16:
                result = Input.GetKeyDown(KeyCode.T);
                break;
            case 17:
                result = Input.GetKeyDown(KeyCode.R);
                break;
            case 18:
                result = Input.GetKeyDown(KeyCode.F);
                break;
            case 19:
                result = Input.GetKeyDown(KeyCode.N);
                break;
            case 20:
                result = Input.GetKeyDown(KeyCode.M);
                break;
            case 21:
                result = Input.GetKeyDown(KeyCode.P);
                break;
            case 22:
                result = Input.GetKeyDown(KeyCode.G);
                break;
            case 23:
                result = Input.GetKeyDown(KeyCode.V);
                break;
            case 24:
                if ((this.chk_real_ana_key_trg & 1) != 0)
                {
                    result = true;
                }
                break;
            case 25:
                if ((this.chk_real_ana_key_trg & 64) != 0)
                {
                    result = true;
                }
                break;
            case 26:
                if ((this.chk_real_ana_key_trg & 8) != 0)
                {
                    result = true;
                }
                break;
            case 27:
                if ((this.chk_real_ana_key_trg & 128) != 0)
                {
                    result = true;
                }
                break;
            case 28:
                result = this.Input_GetButtonDown(4);
                break;
            case 31:
                result = this.Input_GetButtonDown(5);
                break;
            case 29:
                result = this.Input_GetButtonDown(6);
                break;
            case 30:
                result = this.Input_GetButtonDown(7);
                break;
            case 32:
                result = this.Input_GetButtonDown(9);
                break;
            case 33:
                result = this.Input_GetButtonDown(8);
                break;
            case 34:
                result = Input.GetKeyDown(KeyCode.Return);
                break;
            case 35:
                result = Input.GetKeyDown(KeyCode.F1);
                break;
            case 36:
                result = Input.GetKeyDown(KeyCode.F2);
                break;
            case 37:
                result = Input.GetKeyDown(KeyCode.F3);
                break;
            case 38:
                result = Input.GetKeyDown(KeyCode.F4);
                break;
            case 39:
                result = Input.GetKeyDown(KeyCode.F5);
                break;
            case 40:
                result = Input.GetKeyDown(KeyCode.F6);
                break;
        }

        return result;
    }

    /// <summary>
    /// Release counterpart of key_code_event_down_chk. Keys use GetKeyUp, pad codes use
    /// Input_GetButtonUp, and direction codes see a release when the bit was set in
    /// chk_real_ana_key_old and is clear in chk_real_ana_key.
    /// </summary>
    private bool key_code_event_up_chk(int code)
    {
        bool result;
        result = false;

        switch (code)
        {
            case 4:
                result = Input.GetKeyUp(KeyCode.Y);
                break;
            case 5:
                result = Input.GetKeyUp(KeyCode.H);
                break;
            case 6:
                result = Input.GetKeyUp(KeyCode.U);
                break;
            case 7:
                result = Input.GetKeyUp(KeyCode.J);
                break;
            case 8:
                result = Input.GetKeyUp(KeyCode.I);
                break;
            case 9:
                result = Input.GetKeyUp(KeyCode.K);
                break;
            case 10:
                result = Input.GetKeyUp(KeyCode.O);
                break;
            case 11:
                result = Input.GetKeyUp(KeyCode.L);
                break;
            case 16:
                result = Input.GetKeyUp(KeyCode.T);
                break;
            case 17:
                result = Input.GetKeyUp(KeyCode.R);
                break;
            case 18:
                result = Input.GetKeyUp(KeyCode.F);
                break;
            case 19:
                result = Input.GetKeyUp(KeyCode.N);
                break;
            case 20:
                result = Input.GetKeyUp(KeyCode.M);
                break;
            case 21:
                result = Input.GetKeyUp(KeyCode.P);
                break;
            case 22:
                result = Input.GetKeyUp(KeyCode.G);
                break;
            case 23:
                result = Input.GetKeyUp(KeyCode.V);
                break;
            case 24:
                // Example: an old value of 65 and a current value of 64 report a release for code
                // 24 but not for code 25.
                if ((this.chk_real_ana_key_old & 1) != 0 && (this.chk_real_ana_key & 1) == 0)
                {
                    result = true;
                }
                break;
            case 25:
                if ((this.chk_real_ana_key_old & 64) != 0 && (this.chk_real_ana_key & 64) == 0)
                {
                    result = true;
                }
                break;
            case 26:
                if ((this.chk_real_ana_key_old & 8) != 0 && (this.chk_real_ana_key & 8) == 0)
                {
                    result = true;
                }
                break;
            case 27:
                if ((this.chk_real_ana_key_old & 128) != 0 && (this.chk_real_ana_key & 128) == 0)
                {
                    result = true;
                }
                break;
            case 28:
                result = this.Input_GetButtonUp(4);
                break;
            case 31:
                result = this.Input_GetButtonUp(5);
                break;
            case 29:
                result = this.Input_GetButtonUp(6);
                break;
            case 30:
                result = this.Input_GetButtonUp(7);
                break;
            case 32:
                result = this.Input_GetButtonUp(9);
                break;
            case 33:
                result = this.Input_GetButtonUp(8);
                break;
            case 34:
                result = Input.GetKeyUp(KeyCode.Return);
                break;
            case 35:
                result = Input.GetKeyUp(KeyCode.F1);
                break;
            case 36:
                result = Input.GetKeyUp(KeyCode.F2);
                break;
            case 37:
                result = Input.GetKeyUp(KeyCode.F3);
                break;
            case 38:
                result = Input.GetKeyUp(KeyCode.F4);
                break;
            case 39:
                result = Input.GetKeyUp(KeyCode.F5);
                break;
            case 40:
                result = Input.GetKeyUp(KeyCode.F6);
                break;
        }

        return result;
    }

    /// <summary>
    /// Held-state check with the same code mapping, which icade_key_err_release_chk uses to tell
    /// whether a key is still down. Direction codes test chk_real_ana_key itself.
    /// </summary>
    private bool key_code_event_now_chk(int code)
    {
        bool result;

        result = false;

        switch (code)
        {
            case 4:
                result = Input.GetKey(KeyCode.Y);
                break;
            case 5:
                result = Input.GetKey(KeyCode.H);
                break;
            case 6:
                result = Input.GetKey(KeyCode.U);
                break;
            case 7:
                result = Input.GetKey(KeyCode.J);
                break;
            case 8:
                result = Input.GetKey(KeyCode.I);
                break;
            case 9:
                result = Input.GetKey(KeyCode.K);
                break;
            case 10:
                result = Input.GetKey(KeyCode.O);
                break;
            case 11:
                result = Input.GetKey(KeyCode.L);
                break;
            case 16:
                result = Input.GetKey(KeyCode.T);
                break;
            case 17:
                result = Input.GetKey(KeyCode.R);
                break;
            case 18:
                result = Input.GetKey(KeyCode.F);
                break;
            case 19:
                result = Input.GetKey(KeyCode.N);
                break;
            case 20:
                result = Input.GetKey(KeyCode.M);
                break;
            case 21:
                result = Input.GetKey(KeyCode.P);
                break;
            case 22:
                result = Input.GetKey(KeyCode.G);
                break;
            case 23:
                result = Input.GetKey(KeyCode.V);
                break;
            case 24:
                if ((this.chk_real_ana_key & 1) != 0)
                {
                    result = true;
                }
                break;
            case 25:
                if ((this.chk_real_ana_key & 64) != 0)
                {
                    result = true;
                }
                break;
            case 26:
                if ((this.chk_real_ana_key & 8) != 0)
                {
                    result = true;
                }
                break;
            case 27:
                if ((this.chk_real_ana_key & 128) != 0)
                {
                    result = true;
                }
                break;
            case 28:
                result = this.Input_GetButton(4);
                break;
            case 31:
                result = this.Input_GetButton(5);
                break;
            case 29:
                result = this.Input_GetButton(6);
                break;
            case 30:
                result = this.Input_GetButton(7);
                break;
            case 32:
                result = this.Input_GetButton(9);
                break;
            case 33:
                result = this.Input_GetButton(8);
                break;
            case 34:
                result = Input.GetKey(KeyCode.Return);
                break;
            case 35:
                result = Input.GetKey(KeyCode.F1);
                break;
            case 36:
                result = Input.GetKey(KeyCode.F2);
                break;
            case 37:
                result = Input.GetKey(KeyCode.F3);
                break;
            case 38:
                result = Input.GetKey(KeyCode.F4);
                break;
            case 39:
                result = Input.GetKey(KeyCode.F5);
                break;
            case 40:
                result = Input.GetKey(KeyCode.F6);
                break;
        }

        return result;
    }

    /// <summary>
    /// Returns the first row, in table order, whose event fires. Rows with 0 in their fourth value
    /// test for a key-down, and rows with 1 test for a key-up. Only one row is reported per call,
    /// so table order decides which of several simultaneous events wins.
    /// </summary>
    private int icade_key_idx_get()
    {
        int i;
        int ret;

        ret = -1;

        i = 0;
        while (icade_key_code_tbl[(i)][0] != -1)
        {
            if ((int)gameSystem.icade_key_code_tbl[(i)][3] == 0)
            {
                if (this.key_code_event_down_chk((int)gameSystem.icade_key_code_tbl[(i)][0]) == true)
                {
                    ret = i;
                    break;
                }
            }
            else
            {
                if (this.key_code_event_up_chk((int)gameSystem.icade_key_code_tbl[(i)][0]) == true)
                {
                    ret = i;
                    break;
                }
            }

            i++;
        }

        return ret;
    }

    /// <summary>
    /// Reads the row's button value. A value with bit 4096 set names a sys_save slot in its low 12
    /// bits, and the button stored in that slot is returned. Example: 4096 + 102 reads
    /// sys_save[102], while a plain 9 is returned as 9.
    /// </summary>
    private int icade_key_code_idx_get(int id)
    {
        int ret;

        ret = (int)gameSystem.icade_key_code_tbl[(id)][2];

        if ((ret & 4096) != 0)
        {
            ret &= 4095;
            ret = (int)this.gameLibWork.sys_save[(ret)];
        }

        return ret;
    }

    /// <summary>
    /// Releases buttons that are still marked as held after their keys have gone up unseen. Only
    /// release rows read as key-ups take part, and a row counts for a button only if the button is
    /// held and its type mask has the row's type bit. no collects the buttons to release, and dat
    /// collects the buttons found still held.
    /// </summary>
    private void icade_key_err_release_chk()
    {
        int i;
        int idx;
        int no;
        int dat;
        int type_tmp;

        no = dat = 0;

        i = 0;
        while (gameSystem.icade_key_code_tbl[(i)][0] != -1)
        {
            if ((int)gameSystem.icade_key_code_tbl[(i)][1] == 1 && (int)gameSystem.icade_key_code_tbl[(i)][3] == 1)
            {
                idx = this.icade_key_code_idx_get(i);

                type_tmp = (int)gameSystem.icade_key_code_tbl[(i)][4];

                // With the rows shown, every type is 0, so this tests bit 1 of the mask.
                if ((bool)this.icade_button_selected[(idx)] == true && ((int)this.icade_button_type[(idx)] & 1 << type_tmp) != 0)
                {
                    int dat_tmp;
                    dat_tmp = 1 << idx;

                    // A held key on any counted row keeps its button, in either row order.
                    // Example: button 9 is fed by two rows. If the first row's key is up, the
                    // button is marked in no; if the second row's key is down, dat is set and the
                    // mark in no is removed, so button 9 stays held.
                    if ((dat & dat_tmp) == 0 && this.key_code_event_now_chk((int)gameSystem.icade_key_code_tbl[(i)][0]) == false)
                    {
                        // Set before icade_buttonUp is called, so the release path sees a type and
                        // clears that button's mask.
                        this.icade_button_type_now = (short)type_tmp;
                        no |= dat_tmp;
                    }
                    else
                    {
                        dat |= dat_tmp;
                        no &= ~dat_tmp;
                    }
                }
            }
            i++;
        }

        // Each marked bit is released on its own, because icade_setState only accepts single-bit
        // masks.
        if (no != 0)
        {
            i = 0;
            while (i < 12)
            {
                if ((no & 1 << i) != 0)
                {
                    this.icade_buttonUp(1 << i);
                }
                i++;
            }
        }
    }

    /// <summary>
    /// Handles at most one table event per call: the row's type becomes icade_button_type_now, and
    /// its button is pressed or released as a bit mask. When no event fires, stale holds are
    /// checked instead.
    /// </summary>
    public void icade_key_event_chk()
    {
        int idx;
        int btn_num;

        idx = this.icade_key_idx_get();

        if (idx >= 0)
        {
            btn_num = this.icade_key_code_idx_get(idx);
            this.icade_button_type_now = (short)gameSystem.icade_key_code_tbl[(idx)][4];
            // The second value of the row chooses the action, 0 for press and 1 for release. The
            // fourth value only chose how the event was detected.
            if ((int)gameSystem.icade_key_code_tbl[(idx)][1] == 0)
            {
                this.icade_buttonDown(1 << btn_num);
            }
            else
            {
                this.icade_buttonUp(1 << btn_num);
            }
        }
        else
        {
            this.icade_key_err_release_chk();
        }

        // icade_setState ignores input while icade_active is false, so if the flag starts false,
        // the event handled in the first call is dropped.
        if (this.icade_active != true)
        {
            this.icade_active = true;
        }
    }

}
