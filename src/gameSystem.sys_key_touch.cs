/*
 * Turns keyboard, gamepad and touch input into key numbers and bit flags. Input_GetButtonDown and
 * Input_GetButtonUp map numbers 0 to 12 to arrow and letter keys when GetPlatformPrefix yields
 * null, and otherwise to prefixed Unity button and axis names. For touch, registered rectangles
 * sit in sys_button_key; sys_key_button_on, sys_key_button_move and sys_key_button_off hit-test a
 * point, call the rectangle's handler and set or clear its bit in two alternating on/off buffers.
 * Once per frame sys_key_ctrl merges both buffers into held and released masks, then
 * sys_key_ctrl_end drops keys pressed and released inside the same window.
 */
using UnityEngine;
using UnityEngine.UI;

public partial class gameSystem
{
	public const long	_KEY_DIR_MOVE						= 1L << KEY_DIR_MOVE;
	public const int	KEY_DIR_MOVE = 49;
	public const int	SYS_KEY_BUTTON_MOVE = 2048;	// a bit apart from ON, OFF and MOVE_END
	private int	SysScreenSizeX;
	private int	SysScreenSizeY;
	private const int	TOUCH_CTRL_MAX = 2;	// touch_posi_idx_chk gives slot 0 (move pad) or 1
	private string[]	ama_key								= { "", "", "", "", "A", "B", "X", "Y", "R", "L", "Trigger", "Menu", "Home" };	// placeholder: pad button names after the prefix for numbers 4-12 (10 an axis; 0-3 read DpadX/DpadY)
	private string	ama_key_str;
	private long	end_off_key;
	private long	in_key_work;
	private long[]	key_idx_flg_tbl						= new long[KEY_ALL_WORK_IDX];	// key number -> its joy bit, 1L << i; the start code fills it
	private int	l2r2_flg;
	private static long[]	last_sys_key_buff					= new long[2];
	private int[,]	sys_buton_old_posi					= new int[TOUCH_CTRL_MAX,3];
	private int[]	sys_req_release_req					= new int[KEY_ALL_WORK_IDX];
	private int[,]	touch_posi_work						= new int[TOUCH_CTRL_MAX,5];
	private long	out_key_work;
	private long[,]	sys_button_key						= new long[120,15];
	private static int[]	sys_button_set_idx					= new int[120];
	private static int[,,]	sys_button_set_move					= new int[120,3,2];
	private static int[,]	sys_key_ana							= new int[120,2];
	private static long	sys_key_buff_idx;
	private static int[]	sys_key_draw_proc					= new int[120];
	private static long	sys_key_old_cnt;
	private static long	sys_key_old_cnt_w;
	private static int[]	sys_key_proc							= new int[120];
	private int	sys_key_req_num;
	private int	sys_key_req_tag;
	private int	sys_key_spd_x;
	private int	sys_key_spd_y;
	private static long[]	sys_off_key_buff						= new long[2];
	private static long[]	sys_on_key_buff						= new long[2];
	private int	touch_time;
	private static long[]	up_sys_key_buff						= new long[2];
	bool Input_GetButtonDown(int no)
	{
		// The prefix is looked up once and cached in ama_key_str. While it stays null, each call
		// asks again and the keyboard path below is used.
		if (ama_key_str == null) {
			ama_key_str = GetPlatformPrefix ();
		}
		if (ama_key_str == null) {
			// Keyboard path: 0 to 3 are the arrows (up, down, right, left), 4 to 12 are letter
			// keys. Any other number reads as not pressed.
			switch (no) {
			case 0: if (Input.GetKeyDown (KeyCode.UpArrow)) {
					return true;
				}
				return false;
			case 1: if (Input.GetKeyDown (KeyCode.DownArrow)) {
					return true;
				}
				return false;
			case 2: if (Input.GetKeyDown (KeyCode.RightArrow)) {
					return true;
				}
				return false;
			case 3: if (Input.GetKeyDown (KeyCode.LeftArrow)) {
					return true;
				}
				return false;
			case 4: if (Input.GetKeyDown (KeyCode.A)) {
					return true;
				}
				return false;
			case 5: if (Input.GetKeyDown (KeyCode.B)) {
					return true;
				}
				return false;
			case 6: if (Input.GetKeyDown (KeyCode.X)) {
					return true;
				}
				return false;
			case 7: if (Input.GetKeyDown (KeyCode.Y)) {
					return true;
				}
				return false;
			case 8: if (Input.GetKeyDown (KeyCode.R)) {
					return true;
				}
				return false;
			case 9: if (Input.GetKeyDown (KeyCode.L)) {
					return true;
				}
				return false;
			case 10: if (Input.GetKeyDown (KeyCode.P)) {
					return true;
				}
				return false;
			case 11: if (Input.GetKeyDown (KeyCode.M)) {
					return true;
				}
				return false;
			case 12: if (Input.GetKeyDown (KeyCode.H)) {
					return true;
				}
				return false;
			default: return false;
			}
		}
		if(	sys_key_clr_time > 0 )	return false;	// 無効化中
		// Numbers 4 and up other than 10 and 11 are read as named buttons, built from the cached
		// prefix plus the ama_key entry for that number.
		if (no >= 4) {
			if ( (no != 11)&&(no != 10) ) {
				if (Input.GetButtonDown (ama_key_str + ama_key [no])) {
					return true;
				}
				return false;
			}else

			// LT/RT
			if(no==10){
				float ana = Input.GetAxisRaw(ama_key_str+ama_key[no]);
				// The trigger axis is made positive and scaled to a percentage, so any direction
				// counts. For example, a raw value of -0.35 becomes 35, which passes the 20
				// threshold, while the bit for this number in l2r2_flg must still be clear.
				if(ana<0)ana*=-1;
				ana*=100;
				if( (ana>=20) && (l2r2_flg & (1<<no))==0 ){
					l2r2_flg|=(1<<no);
					return true;
				}
				return false;
			}
			return false;
		} 
		// Dpad
		float pad_x=Input.GetAxisRaw(ama_key_str+"DpadX");
		float pad_y=Input.GetAxisRaw(ama_key_str+"DpadY");
		switch(no){
			case 0: if( pad_y>0 ){
					return true;
				} 
				break;
			case 1: if( pad_y<0 ){
					return true;
				} 
				break;
			case 2: if( pad_x>0 ){
					return true;
				}
				break;
			case 3: if( pad_x<0 ){
					return true;
				}
				break;
			default:
				return false;
			}
		return false;
	}
	bool Input_GetButtonUp(int no)
	{
		if (ama_key_str == null) {
			ama_key_str = GetPlatformPrefix ();
		}
		if (ama_key_str == null) {
			switch (no) {
			case 0: if (Input.GetKeyUp (KeyCode.UpArrow)) {
					return true;
				}
				return false;
			case 1: if (Input.GetKeyUp (KeyCode.DownArrow)) {
					return true;
				}
				return false;
			case 2: if (Input.GetKeyUp (KeyCode.RightArrow)) {
					return true;
				}
				return false;
			case 3: if (Input.GetKeyUp (KeyCode.LeftArrow)) {
					return true;
				}
				return false;
			case 4: if (Input.GetKeyUp (KeyCode.A)) {
					return true;
				}
				return false;
			case 5: if (Input.GetKeyUp (KeyCode.B)) {
					return true;
				}
				return false;
			case 6: if (Input.GetKeyUp (KeyCode.X)) {
					return true;
				}
				return false;
			case 7: if (Input.GetKeyUp (KeyCode.Y)) {
					return true;
				}
				return false;
			case 8: if (Input.GetKeyUp (KeyCode.R)) {
					return true;
				}
				return false;
			case 9: if (Input.GetKeyUp (KeyCode.L)) {
					return true;
				}
				return false;
			case 10: if (Input.GetKeyUp (KeyCode.P)) {
					return true;
				}
				return false;
			case 11: if (Input.GetKeyUp (KeyCode.M)) {
					return true;
				}
				return false;
			case 12: if (Input.GetKeyUp (KeyCode.H)) {
					return true;
				}
				return false;
			default: return false;
			}
		}
		// While the clear timer is positive, every number reports as released on the gamepad path,
		// including the directions.
		if(	sys_key_clr_time > 0 )	return true;
		if (no >= 4) {
			if ( (no != 11)&&(no != 10) ) {
				if (Input.GetButtonUp (ama_key_str + ama_key [no])) {
					return true;
				}
			} else
			if(no==10){
				float ana = Input.GetAxisRaw(ama_key_str+ama_key[no]);
				if(ana<0)ana*=-1;
				ana*=100;
				// A trigger counts as released once it drops below 20 percent, and only if its bit
				// in l2r2_flg was set. The bit is cleared here, so the release is reported once.
				// The &31 keeps the shift count inside an int's 32 bits.
				if( ana<20 && (l2r2_flg & (1<<no))!=0 ){
					l2r2_flg&=~(1<<(no&31));
					return true;
				}
			}
			return false;
		} else {
			return false;
		}
	}
	/// <summary>
	/// Returns the raw left-stick X axis, or 0 on the keyboard path where no prefix exists.
	/// get_ana_key_y works the same way for Y.
	/// </summary>
	float get_ana_key_x(){
		if (ama_key_str == null) {
			ama_key_str = GetPlatformPrefix ();
		}
		if (ama_key_str == null) {
			return 0;
		}
		float ana = Input.GetAxisRaw(ama_key_str+"LeftStickX");
		return ana;
	}
	float get_ana_key_y(){
		if (ama_key_str == null) {
			ama_key_str = GetPlatformPrefix ();
		}
		if (ama_key_str == null) {
			return 0;
		}
		float ana = Input.GetAxisRaw(ama_key_str+"LeftStickY");
		return ana;
	}

	/// <summary>
	/// Frees every touch slot by putting -1 in column 0 of touch_posi_work. It also resets the
	/// touch frame counter, the pending same-window release mask and the four flick records, where
	/// -1 marks a start point that has not been set.
	/// </summary>
	public void touch_ctrl_init() {
	for( int i=0;i<TOUCH_CTRL_MAX;i++ ) {
		touch_posi_work[i,0] = -1;
	}
	touch_time = 0;
	end_off_key = 0;
	gameLibWork.next_key_trg = 0;

	for( int i=0;i<4;i++ ) {
		flick_start_x[i] = -1;
		flick_start_y[i] = -1;
		flick_time[i] = 0;
	}

	double_touch_init(false);
    }

/// <summary>
/// Returns the first registered rectangle containing the point, or -1 if none does. Column 0 equal
/// to -1 marks an unused entry. Both edges count as inside, so x=100 with width 50 covers 100
/// through 150.
/// </summary>
public int touch_posi_key_chk(int xw, int yw) {
	for (int i = 0; i < KEY_ALL_WORK_IDX; i++) {
		
		if (sys_button_key [i, 0] != -1 && sys_button_key[i, 0] <= xw && xw <= sys_button_key [i, 0] + sys_button_key [i, 2] && sys_button_key [i, 1] <= yw && yw <= sys_button_key [i, 1] + sys_button_key [i, 3]) {
			return i;
		}
	}
	return -1;
    }
/// <summary>
/// Picks the touch slot: 0 when the point lies on the KEY_DIR_MOVE rectangle, 1 otherwise. Callers
/// use this value to index the per-slot arrays sys_buton_old_posi, last_sys_key_buff and
/// up_sys_key_buff.
/// </summary>
public int touch_posi_idx_chk(int x,int y,int mode) {
		int key=touch_posi_key_chk(x , y);
		if( key==KEY_DIR_MOVE ){
			return 0;
		}
		return 1;
    }
public void touch_posi_idx_free(int idx) {
	touch_posi_work[idx,0] = -1;
	touch_posi_work[idx,1] = -1;
	touch_posi_work[idx,2] = -1;
	touch_posi_work[idx,3] = -1;
	touch_posi_work[idx,4] = -1;
    }

/// <summary>
/// Returns 0 only when sys_key_old_cnt was zero both now and on the previous call, meaning no touch
/// across two frames. It then remembers the current count for the next call and advances
/// touch_time.
/// </summary>
public int touch_posi_ctrl() {
	int ret = 1;
	if( sys_key_old_cnt_w==0 && sys_key_old_cnt==0 ){
		ret=0;
	}
	sys_key_old_cnt_w = sys_key_old_cnt;
	touch_time++;
	return ret;
    }

/// <summary>
/// Returns the current buffer index and flips it between 0 and 1. For example, 0 is returned and
/// the index becomes 1, and the next call returns 1 and sets it back to 0.
/// </summary>
public int sys_key_buff_idx_chg() {
	int ret = (int)sys_key_buff_idx;
	sys_key_buff_idx = (sys_key_buff_idx+1) & 1;
	return ret;
    }
    /// <summary>
    /// Returns 1 while a KEY_DIR_MOVE rectangle is registered.
    /// </summary>
    public int chk_key_req_ana() {
	if (sys_button_key [KEY_DIR_MOVE, 0] != -1) {
	return 1;
	}
	return 0;
	}
public long sys_key_ctrl(int idx , out long up_key ) {
	long on_key_flag = 0;
	long off_key_flag = 0;
	long up_key_flag = 0;

	// After two frames without touches, the analog direction state and both on buffers are wiped,
	// so no touch key stays held.
	if( touch_posi_ctrl()==0 ){
        shared_data.analog_key_dir_flg = 0;
        shared_data.analog_key_dir_flg_old = 0;
        shared_data.analog_key_dir_idx_old = 0;
		for (int i = 0; i < 2; i++) {
			sys_on_key_buff [i] = 0;
		}
	}
	for( int i=0;i<2;i++ ) {
		on_key_flag |= sys_on_key_buff[i];
		off_key_flag |= sys_off_key_buff[i];
		up_key_flag |= up_sys_key_buff[i];
	}
	// A key with both on and off bits in this window was pressed and released quickly. It is kept
	// in the on mask for this frame and remembered in end_off_key, so sys_key_ctrl_end can clear
	// it after the frame has seen it.
	end_off_key = (on_key_flag & off_key_flag);
	// Any remaining off bit removes the key from the held mask. up_key then holds only keys that
	// are held and were lifted while still over their button.
	off_key_flag &= ~end_off_key;
	on_key_flag &= ~off_key_flag;
	up_key = on_key_flag & up_key_flag;
	// Off bits are applied to both on buffers, and the off and up buffers start empty for the next
	// window.
	for( int i=0;i<2;i++ ) {
		sys_on_key_buff[i] &= ~off_key_flag;
		sys_off_key_buff[i] = 0;
		up_sys_key_buff[i] = 0;
	}
    // While a wait count is pending, each call uses up one frame and returns -1, which has every
    // bit set. up_key has already been filled and the buffers already updated.
    if( shared_data.sys_key_req_wait>0 ) {
        shared_data.sys_key_req_wait--;
        return -1;
    }

	return on_key_flag;
}
/// <summary>
/// Must run after the frame has used the result of sys_key_ctrl, so quick taps show as held for
/// exactly one frame.
/// </summary>
public void sys_key_ctrl_end() {
	for( int i=0;i<2;i++ ) {
		sys_on_key_buff[i] &= ~end_off_key;
	}
}

public void sys_key_work_init() {
	touch_ctrl_init();

	sys_on_key_buff[0] = 0;
	// Off buffers start with every bit set, so the first sys_key_ctrl reports every key as
	// released.
	sys_off_key_buff[0] = ~(0);
	sys_on_key_buff[1] = 0;
	sys_off_key_buff[1] = ~(0);
	last_sys_key_buff[0] = 0;
	last_sys_key_buff[1] = 0;
	up_sys_key_buff[0] = 0;
	up_sys_key_buff[1] = 0;
	sys_key_buff_idx = 0;

	// The loop clears columns 0 to 7 of each rectangle. Column KEY_DIR_SC_UP is cleared on its own
	// at the end of the loop.
	for( int i=0;i<KEY_ALL_WORK_IDX;i++ ) {
		for( int ii=0;ii<8;ii++ ) {
			sys_button_key[i,ii] = -1;
		}
		sys_key_ana[i,0] = 0;
		sys_key_ana[i,1] = 0;

		for( int ii=0;ii<3;ii++ ) {
			for( int iii=0;iii<2;iii++ ) {
				sys_button_set_move[i, ii, iii] = -1;
			}
		}
		sys_key_proc[i] = 0;
		sys_key_draw_proc[i] = 0;
		sys_button_set_idx[i] = -1;
		sys_button_key[i,KEY_DIR_SC_UP] = -1;
	}

	sys_key_req_num_tag( -1 , 0 );
	check_dim_key_init();
	check_dim_key_csr_init();

    }
/// <summary>
/// Screen size is stored before sys_key_work_init runs. sys_key_work_init calls touch_ctrl_init
/// again, so touch slots end up freed either way.
/// </summary>
public void sys_key_init(int sx,int sy){
	dim_key_work_init();
	icade_init ();
	touch_ctrl_init();
	SysScreenSizeX=sx;
	SysScreenSizeY=sy;
	sys_key_work_init();

	drag_area_init();

    sys_key_spd_x = sys_key_spd_y = 0;
    sys_katamuki_init(11, 9);
}
public void sys_key_all_draw_proc() {
	for( int i=0;i<KEY_ALL_WORK_IDX;i++ ) {
		switch( sys_key_draw_proc[i] ) {
		case 0:		break;
		case 1:		break;
		case 2:		break;
		}
	}
    }

public void sys_key_req(int key_dir,int x,int y,int szx,int szy,int draw_prog,int proc_prog) {
	// With the adjustment flag on, a side smaller than USER_KEY_BUTTON_MAX is grown to that size
	// and shifted by half the difference to keep it centred. For example, with a maximum of 80,
	// x=100 and szx=40 become x=80 and szx=80. A release request (-1) is left untouched because
	// the size must be positive.
	if( gameLibWork.sys_key_req_hosei_flg!=0 ){
		int size=USER_KEY_BUTTON_MAX;
		if( szx>0 && szx<size ){
			x-=(size-szx)/2;
			szx=size;
		}
		if( szy>0 && szy<size ){
			y-=(size-szy)/2;
			szy=size;
		}
	}
	sys_key_req_sub(key_dir,x,y,szx,szy,0,0,draw_prog,proc_prog);
    }

public void sys_key_reqS(int key_dir,int x,int y,int szx,int szy,int draw_prog,int proc_prog) {
	// Takes coordinates at half scale. For example, (10,20,30,40) is registered as (20,40,60,80).
	sys_key_req(key_dir,x*2,y*2,szx*2,szy*2,draw_prog,proc_prog);
    }

public void sys_key_req_ana(int key_dir,int x,int y,int szx,int szy,int ana_x,int ana_y,int draw_prog,int proc_prog) {
	sys_key_req_sub(key_dir,x,y,szx,szy,ana_x,ana_y,draw_prog,proc_prog);
    }

    public void sys_key_req_sub(int key_dir, int x, int y, int szx, int szy, int ana_x, int ana_y, int draw_prog, int proc_prog) {
        int ii, idx, sxw, oxw;
        int xw = x, yw = y, wmaxw = szx, hmaxw = szy;
        int ana_xw = ana_x, ana_yw = ana_y;

	// Negative key_dir acts on every index below KEY_DIR_MAX. -1 and -5 apply the same rectangle
	// to all of them. -2 only marks them for release. -3 releases the marked ones one by one
	// through sys_key_req with all -1 values.
	if( key_dir<0 ){
		idx=0;
		sxw=KEY_DIR_MAX;
		switch( key_dir ){
		case -5:
		case -1:
            break;
		case -2:
            for (; idx < sxw; idx++) {
                sys_req_release_req[idx] = 1;
            }
			return;
		case -3:
            for (; idx < sxw; idx++) {
                if (sys_req_release_req[idx] != 0) {
                    sys_key_req(idx, -1, -1, -1, -1, 0, 0);
                    sys_req_release_req[idx] = 0;
                }
            }
			return;
		}
	}else{
		// Only a single-key request is shifted by the draw offset. Group requests use the
		// coordinates as given.
		x += (int)draw_ofx;
		y += (int)draw_ofy;
		idx=key_dir;
		sxw = key_dir+1;
	}
	for (; idx < sxw; idx++) {
		int xcw, ycw;
		xcw = ycw = 0;
        xw = x;yw = y;
        wmaxw = szx;hmaxw = szy;
        ana_xw = ana_x;ana_yw = ana_y;
        sys_req_release_req[idx] = 0;

		ii=0;
		// ii records that the entry was unused before, so its press state is reset below.
		if( sys_button_key[idx,0]==-1 ){
			ii=1;
		}
		// All four values equal to -1 mean the entry is being cleared. Any other values register
		// it, clipped to the visible area.
		if( xw!=-1 || yw!=-1 || wmaxw!=-1 || hmaxw!=-1 ){

				// A rectangle starting left of -screen_ofx is cut at that edge. For example, with
				// screen_ofx 0, x=-10 and width 60 become x=0 and width 50, and xcw=-10 keeps the
				// amount cut. Y is handled the same way.
				if(xw<-screen_ofx){
					wmaxw+=xw-(-screen_ofx);
					xcw=xw-(-screen_ofx);
					xw=-screen_ofx;
				}
				if(yw<-screen_ofy){
					hmaxw+=yw-(-screen_ofy);
					ycw=yw-(-screen_ofy);
					yw=-screen_ofy;
				}

		} else {
			// Clearing an analog stick entry resets its gauges and its last-position record.
			// Clearing KEY_DIR_MOVE resets the direction state.
			if( idx>=KEY_DIR_ANA_ALL && idx<=KEY_DIR_ANA_ALL4 ){
                oxw = idx - KEY_DIR_ANA_ALL;
                gameWork.analog_gage_x = 0;
                shared_data.analog_gage_y = 0;
                shared_data.analog_gage_x_w[oxw] = 0;
                shared_data.analog_gage_y_w[oxw] = 0;
				sys_button_set_move[ idx, 2, 0 ]=-1;
				sys_button_set_move[ idx, 2, 1 ]=-1;
			} else if (idx == KEY_DIR_MOVE) {
                shared_data.analog_key_dir_flg = 0;
                shared_data.analog_key_dir_flg_old = 0;
                shared_data.analog_key_dir_idx_old = 0;
			}
			// Unless key_dir is -5, a cleared key is forced to released in both buffers. With -5
			// its bits are left as they were.
			if( key_dir!=-5 ){
				sys_off_key_buff[0] |= key_idx_flg_tbl[ idx ];
				sys_off_key_buff[1] |= key_idx_flg_tbl[ idx ];
				sys_on_key_buff[0] &= ~key_idx_flg_tbl[ idx ];
				sys_on_key_buff[1] &= ~key_idx_flg_tbl[ idx ];
			}
		}
		// Columns 4 to 7 copy the clipped rectangle, 8 and 9 hold the clipped amount as a positive
		// number, 11 the requested key_dir, and the SC_UP and SC_DN columns the current number and
		// tag. Clearing writes -1 into column 0, which hit tests treat as unused.
		sys_button_key[idx,4] = xw;
		sys_button_key[idx,5] = yw;
		sys_button_key[idx,6] = wmaxw;
		sys_button_key[idx,7] = hmaxw;
		sys_button_key[idx,8] = -xcw;
		sys_button_key[idx,9] = -ycw;

		sys_button_key[idx,0] = xw;
		sys_button_key[idx,1] = yw;
		sys_key_ana[idx,0] = ana_xw;
		sys_key_ana[idx,1] = ana_yw;
		sys_button_key[idx,2] = wmaxw;
		sys_button_key[idx,3] = hmaxw;
        if (ii != 0) {
            sys_button_set_idx[idx] = -1;
        }
		sys_key_proc[idx] = proc_prog;
		sys_key_draw_proc[idx] = draw_prog;
		sys_button_key[ idx , 11 ]=key_dir;
		sys_button_key[ idx , KEY_DIR_SC_UP ]=sys_key_req_num;
		sys_button_key[ idx , KEY_DIR_SC_DN ]=sys_key_req_tag;
		sys_button_key[ idx , 14 ]=2;
	}
	sys_key_req_num_tag(-1,0);
    }

/// <summary>
/// Sends an off event to the handler of every registered key, chosen by its proc kind, then resets
/// the buffers the same way sys_key_work_init does. The rectangles themselves stay registered.
/// </summary>
public void sys_key_req_init() {
	touch_ctrl_init();
	for( int i=0;i<KEY_ALL_WORK_IDX;i++ ) {
		if( sys_button_key[i,0]!=-1 ){
			switch( sys_key_proc[i] ) {
			case 0:		break;
			case 1:
					key_on_proc_menu(i,SYS_KEY_BUTTON_OFF );
					break;
			case 2:
					key_on_proc(i,SYS_KEY_BUTTON_OFF );
					break;
			case 3:
					key_on_proc_ana(i,SYS_KEY_BUTTON_OFF );
					break;
			}
		}
	}

	sys_on_key_buff[0] = 0;
	sys_off_key_buff[0] = ~(0);
	sys_on_key_buff[1] = 0;
	sys_off_key_buff[1] = ~(0);
	last_sys_key_buff[0] = 0;
	last_sys_key_buff[1] = 0;
	up_sys_key_buff[0] = 0;
	up_sys_key_buff[1] = 0;

	shared_data.sys_key_req_wait = 0;
}
/// <summary>
/// Clears columns 0 to 7 and the move records of one entry, and sets its proc to 0. Key bits
/// already in the buffers are left as they are.
/// </summary>
public void sys_key_release(int key_dir) {
	int key = key_dir;

	if( key>=0 && key<KEY_ALL_WORK_IDX ){
		for( int ii=0;ii<8;ii++ ) {
			sys_button_key[ key,ii] = -1;
		}
		for( int ii=0;ii<3;ii++ ) {
			for( int iii=0;iii<2;iii++ ) {
				sys_button_set_move[key, ii, iii] = -1;
			}
		}
		sys_key_proc[key] = 0;
	}
}
	public void sys_key_button_on(int x, int y, int mode) {
		int i, ii,iii;

	int id=touch_posi_idx_chk(x,y,mode);
		if( id==-1  )
			return;
		if(	shared_data.sys_key_req_wait!=0 )
		{
			return;
		}

        ii = x; iii = y;

        	if(id!=-1){		

				// Mode nonzero is a real press: the slot remembers the point, and no button is
				// linked yet (-1). icade_btn_on_cnt is capped at 2.
				if( mode!=0 ){
 				sys_buton_old_posi[id,0] = ii;
				sys_buton_old_posi[id,1] = iii;
				sys_buton_old_posi[id,2] = -1;
				if(icade_btn_on_cnt>2) {
					icade_btn_on_cnt = 2;
				}
				}
				for (i = 0; i < KEY_ALL_WORK_IDX; i++) {
					// The first rectangle containing the point takes the press. In
					// sys_button_set_move, [i,0] is where it started, [i,1] where it ended (-1
					// while held) and [i,2] the latest point. The latest point is reset only if
					// the key was not already down.
					if( sys_button_key[i, 0] != -1 && sys_button_key[i, 0] <= ii && ii <= sys_button_key[i, 0] + sys_button_key[i, 2] && sys_button_key[i, 1] <= iii && iii <= sys_button_key[i, 1] + sys_button_key[i, 3] ) {
                    if( mode!=0 ){
					sys_buton_old_posi[id,2]=i;
					sys_button_set_move[ i, 0, 0 ]=x;
					sys_button_set_move[ i, 0, 1 ]=y;
					sys_button_set_move[ i, 1, 0 ]=-1;
					sys_button_set_move[ i, 1, 1 ]=-1;
					if( sys_button_set_idx[i]==-1) {
						sys_button_set_move[ i, 2, 0 ]=x;
						sys_button_set_move[ i, 2, 1 ]=y;
					}
					switch( sys_key_proc[i] ) {
					case 0:		break;
					case 1:
							key_on_proc_menu(i,SYS_KEY_BUTTON_ON );
							break;
					case 2:
							key_on_proc(i,SYS_KEY_BUTTON_ON );
							break;
					case 3:
							key_on_proc_ana(i,SYS_KEY_BUTTON_ON );
							break;

					}
					// The key's off bit is cleared in both buffers and its on bit set in the
					// current one, so a pending release from earlier in the window cannot cancel
					// this press. The flag is also kept per slot for a later release.
					sys_off_key_buff[(int)sys_key_buff_idx] &= ~( key_idx_flg_tbl[ i ]);
					sys_off_key_buff[ (int)(( sys_key_buff_idx+1 )&1) ] &= ~( key_idx_flg_tbl[ i ]);
					sys_on_key_buff[(int)sys_key_buff_idx] |= key_idx_flg_tbl[ i ];
					last_sys_key_buff[id] = key_idx_flg_tbl[ i ];
					sys_button_set_idx[i] = SYS_KEY_BUTTON_ON;
					return;
					}
					// With mode 0, no state changes. Instead, every rectangle under the point adds
					// its flag to in_key_work.
					in_key_work |= key_idx_flg_tbl[i];
				}
				}
			}
        return;
	}
	public void sys_key_button_move(int x, int y, int mode) {
		int i,ii,iii, char_key;

		int id=touch_posi_idx_chk(x,y,mode);
		if( id==-1  )
			return;
		if(	shared_data.sys_key_req_wait!=0 )
		{
			return;
		}

        ii = x; iii = y;
		char_key = id;

		int char_kk=-1;

		int cn=0;
			// Finds the first rectangle under the touch. char_kko will hold a button that has to
			// be released because the touch moved off it.
			for (i = 0; i < KEY_ALL_WORK_IDX && char_kk==-1 ; i++) {
				if( sys_button_key[i, 0] != -1 && sys_button_key[i, 0] <= ii && ii <= sys_button_key[i, 0] + sys_button_key[i, 2] && sys_button_key[i, 1] <= iii && iii <= sys_button_key[i, 1] + sys_button_key[i, 3] ) {
 				char_kk = i;
				}
			}
	int char_kko=-1;
	if(char_kk == -1){
		char_kko = touch_posi_work[char_key,4];
		if(	char_kko != KEY_DIR_MOVE ){
			if(char_kko == -1 ) {
				// When no button is remembered, every button whose gap to the point is under 320
				// on both axes is released. The gap is 0 on an axis where the point lies inside
				// the rectangle's range. For example, a touch at x=480 beside a rectangle spanning
				// 100 to 150 has a gap of 330, so that button stays down.
				for (i = 0; i < KEY_ALL_WORK_IDX; i++) {
					if( sys_button_key[i, 0] != -1 ) {
						int rx=0;
						int ry=0;
						if(ii<sys_button_key[i, 0]) {
							rx=(int)(sys_button_key[i, 0] - ii);
						}else if( ii> sys_button_key[i, 0] + sys_button_key[i, 2] ) {
							rx=(int)(ii-(sys_button_key[i, 0] + sys_button_key[i, 2]));
						}
						if(iii<sys_button_key[i, 1]) {
							ry=(int)(sys_button_key[i, 1] - iii);
						}else if( iii> sys_button_key[i, 1] + sys_button_key[i, 3] ) {
							ry=(int)(iii-(sys_button_key[i, 1] + sys_button_key[i, 3]));
						}
						
						if( rx<320 && ry<320 ){
						sys_button_set_move[ i, 1, 0 ]=x;
						sys_button_set_move[ i, 1, 1 ]=y;
						sys_button_set_move[ i, 2, 0 ]=x;
						sys_button_set_move[ i, 2, 1 ]=y;
						switch( sys_key_proc[i] ) {
						case 0:		break;
						case 1:
								key_on_proc_menu(i,SYS_KEY_BUTTON_OFF );
								break;
						case 2:
								key_on_proc(i,SYS_KEY_BUTTON_OFF );
								break;
						case 3:
								key_on_proc_ana(i,SYS_KEY_BUTTON_OFF );
								break;
						}
						sys_off_key_buff[(int)sys_key_buff_idx] |= key_idx_flg_tbl[ i ] | last_sys_key_buff[id] ;
						last_sys_key_buff[id ] = 0;
						sys_button_set_idx[i] = -1;
						sys_buton_old_posi[id,2] = -1;
						}
					}
				}
			}
		}
	}else if( touch_posi_work[char_key,4] != char_kk ){
		char_kko = touch_posi_work[char_key,4];
	}
		// A touch that began on the move pad keeps the move pad as its target, so it is not
		// released here.
		if( char_kko==KEY_DIR_MOVE ){
			char_kko=-1;
			char_kk=KEY_DIR_MOVE;
		}
        sys_buton_old_posi[id,0] = ii;
		sys_buton_old_posi[id,1] = iii;
		sys_buton_old_posi[id,2] = -1;
        if( char_kko!=-1 ){
			if( mode!=0 ){
			i=char_kko;
				sys_button_set_move[ i, 1, 0 ]=x;
				sys_button_set_move[ i, 1, 1 ]=y;
				sys_button_set_move[ i, 2, 0 ]=x;
				sys_button_set_move[ i, 2, 1 ]=y;
				switch( sys_key_proc[i] ) {
				case 0:		break;
				case 1:
						key_on_proc_menu(i,SYS_KEY_BUTTON_OFF );
						break;
				case 2:
						key_on_proc(i,SYS_KEY_BUTTON_OFF );
						break;
				case 3:
						key_on_proc_ana(i,SYS_KEY_BUTTON_OFF );
						break;
				}
				sys_off_key_buff[(int)sys_key_buff_idx] |= key_idx_flg_tbl[ i ] | last_sys_key_buff[id];
				last_sys_key_buff[id] = 0;
				sys_button_set_idx[i] = -1;
				sys_buton_old_posi[id,2] = -1;
			}
        }
        if(char_kk!=-1 ){
			i=char_kk;
            if( sys_button_key[i, 0] <= ii && ii <= sys_button_key[i, 0] + sys_button_key[i, 2] ) {
                if( sys_button_key[i, 1] <= iii && iii <= sys_button_key[i, 1] + sys_button_key[i, 3] ) {
                    if( mode!=0 ){
                    // A move-pad key that is not yet in move state is handled as a new press. A
                    // key already in move state, or any move-pad key, stays on, is marked as
                    // moving, records the latest point and calls its handler with
                    // SYS_KEY_BUTTON_MOVE.
                    if( ( key_idx_flg_tbl[ i ]& _KEY_DIR_MOVE )!=0 && ( sys_button_set_idx[i]==-1 || (sys_button_set_idx[i]&SYS_KEY_BUTTON_MOVE)==0 ) ) {
						sys_key_button_on(ii,iii,mode);
					} else if ( (( key_idx_flg_tbl[ i ]& _KEY_DIR_MOVE )!=0) || (sys_button_set_idx[i]!=-1 && (sys_button_set_idx[i]&SYS_KEY_BUTTON_MOVE)!=0) ) {
						sys_on_key_buff[(int)sys_key_buff_idx] |= key_idx_flg_tbl[ i ];
						last_sys_key_buff[id] = key_idx_flg_tbl[ i ];
						sys_button_set_idx[i] = SYS_KEY_BUTTON_MOVE;
						sys_button_set_move[ i, 2, 0 ]=x;
						sys_button_set_move[ i, 2, 1 ]=y;
						switch( sys_key_proc[i] ) {
						case 0:		break;
						case 1:
								key_on_proc_menu(i,SYS_KEY_BUTTON_MOVE );
								break;
						case 2:
								key_on_proc(i,SYS_KEY_BUTTON_MOVE );
								break;
						case 3:
								key_on_proc_ana(i,SYS_KEY_BUTTON_MOVE );
								break;
						}
						sys_buton_old_posi[id,2] = i;
					}
					return;
					}else{
					// With mode 0, the flag goes to in_key_work and nothing else changes.
					in_key_work |= key_idx_flg_tbl[i];
					}
				}
                }
            }
			if( mode!=0 ){
			sys_buton_old_posi[id,0] = ii;
			sys_buton_old_posi[id,1] = iii;
			sys_buton_old_posi[id,2] = -1;
			}


        return;
	}

	public void sys_key_button_off(int x, int y, int mode) {
		int i,ii,iii, char_key, char_kk;

		int id=touch_posi_idx_chk(x,y,mode);
		if( id==-1  )
			return;
		if(	shared_data.sys_key_req_wait!=0 )
		{
			return;
		}
		ii = x; iii = y;
		if( mode!=0 ){
		sys_buton_old_posi[id,0] = ii;
		sys_buton_old_posi[id,1] = iii;
		}

        char_key = id;
		char_kk = -1;
		int char_kdd =-1;


			// char_kdd is set only when the release lands over a rectangle. This alone decides
			// whether the release counts as an up event below.
			for (i = 0; i < KEY_ALL_WORK_IDX && char_kk==-1 ; i++) {
				if( sys_button_key[i, 0] != -1 && sys_button_key[i, 0] <= ii && ii <= sys_button_key[i, 0] + sys_button_key[i, 2] && sys_button_key[i, 1] <= iii && iii <= sys_button_key[i, 1] + sys_button_key[i, 3] ) {
 				char_kk = i;
					char_kdd=i;
				}
			}

        // Otherwise the button linked to this slot at press or move time is released.
        if( char_kk==-1 ) {
			char_kk = sys_buton_old_posi[id,2];
		}
		if(char_kk == -1 ) {
			// The gap on each axis starts at 9999 and is replaced only when the point lies outside
			// the rectangle on that axis. A button is released only when both gaps are under 160.
			for (i = 0; i < KEY_ALL_WORK_IDX; i++) {
				if( sys_button_key[i, 0] != -1 ) {
					int rx=9999;
					int ry=9999;
					if(ii<sys_button_key[i, 0]) {
						rx=(int)(sys_button_key[i, 0] - ii);
					}else if( ii> sys_button_key[i, 0] + sys_button_key[i, 2] ) {
						rx=(int)(ii-(sys_button_key[i, 0] + sys_button_key[i, 2]));
					}
					if(iii<sys_button_key[i, 1]) {
						ry=(int)(sys_button_key[i, 1] - iii);
					}else if( iii> sys_button_key[i, 1] + sys_button_key[i, 3] ) {
						ry=(int)(iii-(sys_button_key[i, 1] + sys_button_key[i, 3]));
					}
					
					if( rx<160 && ry<160 ){
					sys_button_set_move[ i, 1, 0 ]=x;
					sys_button_set_move[ i, 1, 1 ]=y;
					sys_button_set_move[ i, 2, 0 ]=x;
					sys_button_set_move[ i, 2, 1 ]=y;
					switch( sys_key_proc[i] ) {
					case 0:		break;
					case 1:
							key_on_proc_menu(i,SYS_KEY_BUTTON_OFF );
							break;
					case 2:
							key_on_proc(i,SYS_KEY_BUTTON_OFF );
							break;
					case 3:
							key_on_proc_ana(i,SYS_KEY_BUTTON_OFF );
							break;
					}
					sys_off_key_buff[(int)sys_key_buff_idx] |= key_idx_flg_tbl[ i ] | last_sys_key_buff[id] ;
					last_sys_key_buff[id ] = 0;
					sys_button_set_idx[i] = -1;
					sys_buton_old_posi[id,2] = -1;
					}
				}
			}
			return;
		}

        if( char_kk!=-1 ){
			i=char_kk;
			if( id!=-1 ){
                // The touch slot is freed before the button's off event is sent.
                touch_posi_idx_free(id);
            }
            if( mode!=0 ){
			sys_button_set_move[ i, 1, 0 ]=x;
			sys_button_set_move[ i, 1, 1 ]=y;
			sys_button_set_move[ i, 2, 0 ]=x;
			sys_button_set_move[ i, 2, 1 ]=y;
			switch( sys_key_proc[i] ) {
			case 0:		break;
			case 1:
					key_on_proc_menu(i,SYS_KEY_BUTTON_OFF );
					break;
			case 2:
					key_on_proc(i,SYS_KEY_BUTTON_OFF );
					break;
			case 3:
					key_on_proc_ana(i,SYS_KEY_BUTTON_OFF );
					break;
			}
			// The off bit goes into the current buffer along with the slot's last pressed flag, so
			// the key shows as released at the next sys_key_ctrl.
			sys_off_key_buff[(int)sys_key_buff_idx] |= key_idx_flg_tbl[ i ] | last_sys_key_buff[id];
			last_sys_key_buff[id] = 0;
			sys_button_set_idx[i] = -1;
			sys_buton_old_posi[id,2] = -1;
			// Only a release over the button itself is reported through up_sys_key_buff. For
			// example, pressing a button, sliding off and lifting outside releases it without
			// reporting it in up_key.
			if(char_kdd!=-1 ){
			up_sys_key_buff[id] |= key_idx_flg_tbl[ i ];
			}
			}else{
            // With mode 0, the released key's flag goes to out_key_work instead.
            out_key_work |= key_idx_flg_tbl[char_kk];
            }
        }
		return;
	}
	/// <summary>
	/// Held state of the numbers Input_GetButtonDown reads, on the same two paths: the arrow and
	/// letter keys while GetPlatformPrefix yields null, else the prefixed pad buttons and axes.
	/// </summary>
	bool Input_GetButton(int no)
	{
		KeyCode[] key_tbl = { KeyCode.UpArrow, KeyCode.DownArrow, KeyCode.RightArrow, KeyCode.LeftArrow, KeyCode.A, KeyCode.B, KeyCode.X, KeyCode.Y, KeyCode.R, KeyCode.L, KeyCode.P, KeyCode.M, KeyCode.H };
		if (ama_key_str == null) {
			ama_key_str = GetPlatformPrefix ();
		}
		if (ama_key_str == null) {
			return no >= 0 && no < key_tbl.Length && Input.GetKey (key_tbl [no]);
		}
		if (sys_key_clr_time > 0) return false;
		if (no >= 4) {
			if (no == 10) {
				// The trigger axis counts as held from 20 percent either way, as in Input_GetButtonDown.
				float ana = Input.GetAxisRaw(ama_key_str + ama_key[no]);
				return ana * 100 >= 20 || ana * 100 <= -20;
			}
			return no != 11 && Input.GetButton (ama_key_str + ama_key [no]);
		}
		float pad_x = Input.GetAxisRaw(ama_key_str + "DpadX");
		float pad_y = Input.GetAxisRaw(ama_key_str + "DpadY");
		switch (no) {
		case 0: return pad_y > 0;
		case 1: return pad_y < 0;
		case 2: return pad_x > 0;
		default: return pad_x < 0;
		}
	}

	/// <summary>
	/// The prefix of the pad's axis and button names (the controller map whose buttons ama_key
	/// names), or null while no controller is connected, which keeps input on the keyboard path.
	/// </summary>
	string GetPlatformPrefix()
	{
		foreach (string name in Input.GetJoystickNames ()) {
			if (!string.IsNullOrEmpty (name)) {
				return "Amazon_";
			}
		}
		return null;
	}
}
