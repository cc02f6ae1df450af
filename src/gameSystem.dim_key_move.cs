/*
 * Each call, icade_key_ctrl lays the active entries of sys_button_key out as a row-major grid,
 * then dim_key_move_ctrl turns the analog stick and pad buttons into direction bits, merges
 * external-button and tag-driven bits into the gameLibWork joy masks, and moves the grid cursor
 * with an initial delay and then repeats. Cursor moves wrap around rows and columns, and can emit
 * a page-over direction trigger instead of a plain move. Button presses hit-test a point against
 * rectangles that sys_key_resize first grows into free space. External-controller buttons reach
 * icade_joy_tbl rows through save slots 102 to 108 of sys_save. dim_key_flg and tag_typ_flg are
 * cleared at the end of every dim_key_move_ctrl call, so sys_key_req_num_tag must set them again
 * before each call.
 */
using UnityEngine;

public partial class gameSystem
{
	private int	battle_auto_cancel;
	private int	battle_auto_trg;
	private int	battle_auto_wait;
	private int	battle_semi_auto_trg;
	private int	battle_waza_trg;
	private int	check_dim_key_csr_num;
	private int	check_dim_key_csr_num_chg_wait;
	private int	check_dim_key_csr_x;
	private int	check_dim_key_csr_y;
	private int	check_key_dim_min_idx;
	private int	check_key_dim_min_y;
	private int[][]	check_key_dim_tbl					= new int[10][];
	private int	check_key_dim_x;
	private int	check_key_dim_x_max;
	private int	check_key_dim_y;
	private int	check_key_dim_y_max;
	private bool	code_escape_on;
	private bool	code_menu_on;
	private int	dim_key_flg;
	private long	global_joy;
	private long	global_trg;
	private int	icade_btn_num;
	private int	icade_btn_on_cnt;
	private bool[]	icade_button_selected				= new bool[12];
	private int	icade_cur_loop_typ;
	private int	icade_cur_snd_ok;
	private int[]	icade_joy_act						= new int[12];
	private sbyte[]	icade_joy_act_chk					= new sbyte[12];
	private int[]	icade_joy_data_idx					= new int[12];
	private long	icade_joy_mem;
	// Joy bits of each button (-2 back, -3 menu): rows 0-3 the direction buttons, 4-10 the buttons
	// in save slots 102-108; rows 7-10 are read only on an action request, at the column of its type.
	private long[][]	icade_joy_tbl						= {
		new long[] { 1 }, new long[] { 64 }, new long[] { 8 }, new long[] { 128 },
		new long[] { _KEY_DIR_SELECT }, new long[] { -2 }, new long[] { -3 },	// placeholder: 102 confirm (as icade_setState takes it), 103 back, 104 menu
		new long[] { 0 }, new long[] { 0 }, new long[] { 0 }, new long[] { 0 },	// placeholder: 105-108, no action requests are made
	};
	private int	icade_not_flip_flg;
	private int	icade_opt_chg_num;
	private int	icade_page_over;
	private int	icade_page_over_x;
	private int	icade_page_over_y;
	private int	ios_btag_scut_flg;
	private int	ios_save_scut_flg;
	private bool	l_code_escape_on;
	private int	map_trb_button_ret;
	private int	menu_ok_wait;
	private long	new_gpad_key;
	private int	not_game_pad_time;
	private long	old_gpad_key;
	private int	real_ana_key;
	private int	real_ana_key_old;
	private int	real_ana_key_trg;
	private long	reset_gpad_key;
	private int	st_select_key;
	private int	sys_key_clr_time;
	private int	sys_key_flg;
	private int	sys_key_wait;
	private int	sys_menu_csr_add_x;
	private int	sys_menu_csr_add_y;
	private int	sys_menu_csr_select;
	private int	sys_menu_csr_select_idx;
	private int	sys_move_key_timer;
	private int	tag_typ_flg;
	private int	trb_button_ret;
	private int	zoom_down_flg;
	private int	zoom_up_down_flg_old;
	private int	zoom_up_flg;

	private void dim_key_move_ctrl()
	{
	    int sys_key_flg_old;
	    long d;
	    long ldir = 0;
	    long joy_data = 0;
	    int snd_flg = 0;
	    long pad_key;
	    int key_code;
	    int p = 0;
	    // These per-call countdowns stop at zero, so a value of 2 lasts exactly two calls.
	    if (menu_ok_wait > 0) menu_ok_wait--;
	    if (sys_key_clr_time > 0) sys_key_clr_time--;
	    l_code_escape_on = false;
	    bool l_code_menu_on = false;
	    code_escape_on = false;
	    code_menu_on = false;
	/* PAD情報取得 */
	    int escape_flg = 0;
	    int bClear = 0;
	    gameSystem.GameLib mgr = gameLibWork;
	    real_ana_key_old = real_ana_key;
	    real_ana_key = 0;
	    // This holds the previous call's dim_key_flg, not sys_key_flg; the press and release
	    // branches below use it to choose between a grid hit-test and raw button data.
	    sys_key_flg_old = dim_key_flg;
	    trb_button_ret = 0;
	    map_trb_button_ret = 0;
	    icade_opt_chg_btn = -1;
	    icade_page_over = 0;
	    icade_joy_mem = 0;
	    // When this is set the stick block is skipped and fPosX and fPosY stay zero, so p stays 0
	    // and only the pad buttons are read.
	    if (mgr.kakin_save_flg != 0) snd_flg = 1;
	    int cur_pos;
	    int cur_pos_y;
	    int cur_pos_x;
	    int sec = cur_pos = cur_pos_y = cur_pos_x = 0;
	    float fPosX, fPosY;
	    fPosX = fPosY = 0.0f;
	    if (snd_flg == 0 && fPosX == 0 && fPosY == 0)
	    {
	/* スティックデータ */
		fPosX = get_ana_key_x() * 1000;
		fPosY = get_ana_key_y() * 1000;
		if (not_game_pad_time > 0) { fPosX = fPosY = 0; }
		sec = cur_pos_x = (int)fPosX; cur_pos_y = cur_pos = (int)fPosY;
		if (cur_pos_x < 0) cur_pos_x *= -1;
		if (cur_pos_y < 0) cur_pos_y *= -1;
		if (cur_pos_x < 100 && cur_pos_y < 100)
		    fPosX = fPosY = 0;
	    }
	    if (fPosX != 0 || fPosY != 0)
	    {
		if (cur_pos_x >= 100 || cur_pos_y >= 100)
		{
		    p = 1;
		    // Both axes are shifted from -1000..1000 into 0..200 so they are measured around the
		    // point (100,100); the result is treated as a 4096-step angle.
		    cur_pos = search_deg4096(100, 100, ((sec) + 1000) / 10, ((cur_pos) + 1000) / 10);
		    cur_pos = (4096) - cur_pos;
		    cur_pos += SYS_KEY_BUTTON_OFF;
		    const int KEY_DIR_22 = 417;
		    const int KEY_DIR_26 = 607;
		    // These two loops bring the angle back into 0..4095 after the offset is added.
		    for (; cur_pos < 0; cur_pos += 4096) { }
		    for (; cur_pos >= 4096; cur_pos -= 4096) { }
		    // Eight sectors alternate between 607 and 417 steps (4*607 + 4*417 = 4096). Wide
		    // sectors set a single bit and narrow ones set two bits together. For example, 700
		    // falls in 607..1023 and gives 72; a raw -100 wraps to 3996, which is at least 3679,
		    // and gives 65.
		    if (cur_pos < KEY_DIR_26) real_ana_key |= 64;
		    else if (cur_pos < KEY_DIR_26 + KEY_DIR_22) real_ana_key |= 72;
		    else if (cur_pos < KEY_DIR_26 + KEY_DIR_22 + KEY_DIR_26)
			real_ana_key |= 8;
		    else if (cur_pos < KEY_DIR_26 + KEY_DIR_22 + KEY_DIR_26 + KEY_DIR_22)
			real_ana_key |= 136;
		    else if (cur_pos < KEY_DIR_26 + KEY_DIR_22 + KEY_DIR_26 + KEY_DIR_22 + KEY_DIR_26)
			real_ana_key |= 128;
		    else if (cur_pos < KEY_DIR_26 + KEY_DIR_22 + KEY_DIR_26 + KEY_DIR_22 + KEY_DIR_26 + KEY_DIR_22)
			real_ana_key |= 129;
		    else if (cur_pos < KEY_DIR_26 + KEY_DIR_22 + KEY_DIR_26 + KEY_DIR_22 + KEY_DIR_26 + KEY_DIR_22 + KEY_DIR_26)
			real_ana_key |= 1;
		    else real_ana_key |= 65;
		}
	    }
	    // Pad buttons 0 to 3 are read only when the stick did not produce a direction, so the
	    // stick wins when both are used. Button 4 only sets bClear, which drives the repeating
	    // select pulse at the end.
	    if (p == 0)
	    {
		if (Input_GetButton(0) || Input_GetButtonDown(0))
		    real_ana_key |= 1;
		if (Input_GetButton(1) || Input_GetButtonDown(1))
		    real_ana_key |= 8;
		if (Input_GetButton(2) || Input_GetButtonDown(2))
		    real_ana_key |= 64;
		if (Input_GetButton(3) || Input_GetButtonDown(3))
		    real_ana_key |= 128;
		if (Input_GetButton(4))
		    bClear = 1;
	    }
	    // Only bits that are newly down since the last call. For example, old 8 and now 72 gives a
	    // trigger of 64.
	    real_ana_key_trg = real_ana_key & ~real_ana_key_old;
	    chk_real_ana_key_trg = real_ana_key_trg;
	    chk_real_ana_key = real_ana_key;
	    chk_real_ana_key_old = real_ana_key_old;
	    if (battle_auto_wait > 0) battle_auto_wait--;
	    if (battle_auto_trg > 0) battle_auto_trg--;
	    if (battle_semi_auto_trg > 0) battle_semi_auto_trg--;
	    if (battle_waza_trg > 0) battle_waza_trg--;
	    if (battle_auto_cancel > 0) battle_auto_cancel--;
	    // With tag bit 4096 set, while a cursor press is pending on an external button numbered 4
	    // or more, the cell under the cursor is checked. If its KEY_DIR_SC_DN column holds the
	    // value KEY_DIR_SC_UP, its number is recorded in icade_opt_chg_num/btn and sys_key_flg is
	    // cleared, so the repeat block below does not move the cursor.
	    if ((tag_typ_flg & 4096) != 0 && sys_key_flg == 1 && icade_btn_num >= 4)
	    {
		key_code = check_key_dim_tbl[check_dim_key_csr_x][check_dim_key_csr_y];
		if (key_code != -1)
		{
		    cur_pos = (int)sys_button_key[key_code, KEY_DIR_SC_DN];
		    if (cur_pos == KEY_DIR_SC_UP)
		    {
			cur_pos = (int)sys_button_key[key_code, KEY_DIR_SC_UP];
			icade_opt_chg_num = cur_pos;
			icade_opt_chg_btn = icade_btn_num;
			sys_key_flg = 0;
		    }
		}
	    }
	    // State 1 is a press: it moves to 2 and blocks any cursor step this call. With a grid
	    // active last call, the cell under the cursor is hit-tested with action 1. Otherwise the
	    // selected external button's bits are taken directly.
	    if (sys_menu_csr_select == 1)
	    {
		sys_key_clr_time = 2;
		sys_key_flg = 0;
		sys_menu_csr_select = 2;
		if (sys_key_flg_old != 0)
		{
		    sys_menu_csr_select_idx = key_code = check_key_dim_tbl[check_dim_key_csr_x][check_dim_key_csr_y];
		    sys_key_chk((int)sys_button_key[key_code, 0], (int)sys_button_key[key_code, 1], 1);
			
		}
		else
		{
		    joy_data = icade_joy_data_get(icade_btn_num);
		    // Triggers are added only while icade_btn_on_cnt shows recent input, but icade_joy_mem
		    // is filled regardless.
		    if (icade_btn_on_cnt > 0)
		    {
			gameLibWork.joyTrg |= joy_data;
			gameLibWork.joyNowTrg |= joy_data;
		    }
		    icade_joy_mem |= joy_data; /* wait待ち用に、常に保存しておく */
		}
		sys_menu_csr_add_x = sys_menu_csr_add_y = 0;
	    }
	    else if (sys_menu_csr_select < 0)
	    {
		sys_key_flg = 0;
		sys_menu_csr_select = 0;
		if (sys_key_flg_old != 0)
		    sys_key_chk((int)sys_button_key[sys_menu_csr_select_idx,  0],
			    (int)sys_button_key[sys_menu_csr_select_idx,  1], 2);
		sys_menu_csr_add_x = sys_menu_csr_add_y = 0;
	    }
	    reset_gpad_key = 0;
	    old_gpad_key = new_gpad_key;
	    ios_save_scut_flg = 0;
	    ios_btag_scut_flg = 0;
	    global_joy = pad_key = ldir;
	    // 201 is 1|8|64|128, the four direction bits, so new_gpad_key keeps only the non-direction
	    // bits.
	    pad_key &= ~201L;
	    d = old_gpad_key;
	    d = ~d;
	    d &= ldir;
	    global_trg = d;
	    // The mask has a zero bit exactly where a key was down last call and is up now. For
	    // example, old 9 and pad 1 gives old&~pad = 8, so bit 8 is later cleared from joy and
	    // joyAdd.
	    reset_gpad_key = ~(old_gpad_key & ~pad_key);
	    new_gpad_key = pad_key;
	    if ((ldir & _KEY_DIR_SELECT) == 0)
	    {
		if (l_code_menu_on || l_code_escape_on || d != 0 || sys_key_flg == 1)
		{
		    // Resetting the timer makes the repeat block below move the cursor at once on this
		    // trigger.
		    sys_move_key_timer = 0;
		    if (sys_key_flg == 1)
		    {
			sys_key_flg = 2;
		    }
		    joy_data = global_trg | icade_joy_data_get(icade_btn_num);
		    // Each of tag bits 8192, 16384, 32768 and 65536 removes one direction bit (64, 128, 8,
		    // 1). dim_key_csr_move emits those same bits only as page-over triggers.
		    if ((tag_typ_flg & 8192) != 0) joy_data &= ~64L;
		    if ((tag_typ_flg & 16384) != 0) joy_data &= ~128L;
		    if ((tag_typ_flg & 32768) != 0) joy_data &= ~8L;
		    if ((tag_typ_flg & 65536) != 0) joy_data &= ~1L;
		    gameLibWork.joyTrg |= joy_data;
		    gameLibWork.joyAddTrg |= joy_data;
		    gameLibWork.joyNowTrg |= joy_data;
		    icade_joy_mem |= joy_data; /* wait待ち用に、常に保存しておく */
		    btntrg_tag_typ_set();
		    // While menu_ok_wait counts down, escape and menu are ignored; firing either one sets
		    // it to 2, so the back or menu event cannot fire on the next call.
		    if (menu_ok_wait > 0)
		    {
			l_code_escape_on = code_escape_on = false;
			l_code_menu_on = code_menu_on = false;
		    }
		    if (l_code_escape_on || code_escape_on)
		    {
			menu_ok_wait = 2;
			onKeyEventBack(1);
		    }
		    if (l_code_menu_on || code_menu_on)
		    {
			menu_ok_wait = 2;
			onKeyEventMenu();
		    }
		}
	    }
	    // KEY_DIR_SC_UP or higher selects all twelve external buttons (mask 0xfff), giving their
	    // held bits. This call also clears code_escape_on and code_menu_on again.
	    joy_data = icade_joy_data_get(KEY_DIR_SC_UP);
	    joy_data |= dim_key_tag_dir_btn_get(1920);
	    joy_data |= pad_key;
	    joy_data &= reset_gpad_key;
	    // While any of these is set, the direction bits are dropped and DEF_KEY_MOVE is added to
	    // the reset mask so the held movement bits are cleared too.
	    if (trb_button_ret != 0 || escape_flg != 0 || zoom_up_down_flg_old != 0)
	    {
		joy_data &= ~64L;
		joy_data &= ~128L;
		joy_data &= ~8L;
		joy_data &= ~1L;
		reset_gpad_key |= DEF_KEY_MOVE;
	    }
	    // The counter is tested above before it is decremented here, so escape suppresses for two
	    // calls and a set trb_button_ret for one.
	    if (zoom_up_down_flg_old > 0) zoom_up_down_flg_old--;
	    if (escape_flg != 0)
	    {
		zoom_up_down_flg_old = 2;
	    }
	    else if (trb_button_ret != 0 && zoom_up_down_flg_old == 0)
	    {
		zoom_up_down_flg_old = 1;
	    }
	    if ((tag_typ_flg & 8192) != 0) joy_data &= ~64L;
	    if ((tag_typ_flg & 16384) != 0) joy_data &= ~128L;
	    if ((tag_typ_flg & 32768) != 0) joy_data &= ~8L;
	    if ((tag_typ_flg & 65536) != 0) joy_data &= ~1L;
	    // Released keys are cleared from the held masks before this call's bits are added.
	    gameLibWork.joy &= reset_gpad_key;
	    gameLibWork.joyAdd &= reset_gpad_key;
	    gameLibWork.joy |= joy_data;
	    gameLibWork.joyAdd |= joy_data;
	    icade_joy_mem |= joy_data; /* wait待ち用に、常に保存しておく */
	    if (sys_key_flg != 0)
	    {
		// The first move happens at timer 0. At 8 the timer drops back to 4 and the stored step is
		// replayed, so repeats come every 4 calls after an 8-call delay.
		if (sys_move_key_timer == 0 || sys_move_key_timer >= 8)
		{
		    if (sys_move_key_timer >= 8)
		    {
			sys_move_key_timer = 4;
			sys_menu_csr_add_x = sys_menu_csr_add_x_old;
			sys_menu_csr_add_y = sys_menu_csr_add_y_old;
			btntrg_tag_typ_set();
		    }
		    else
		    {
			sys_menu_csr_add_x_old = sys_menu_csr_add_x;
			sys_menu_csr_add_y_old = sys_menu_csr_add_y;
		    }
		    dim_key_csr_move(sys_menu_csr_add_x, sys_menu_csr_add_y);
		    sys_menu_csr_add_x = sys_menu_csr_add_y = 0;
		}
	    }
	    if (sys_key_flg == 3) sys_key_flg = 0;
	    if (sys_key_flg == 0 && sys_key_wait > 0) sys_key_wait--;
	    sys_move_key_timer++;
	    // Per-call request state is cleared here, so tag bits and dim_key_flg count only if
	    // sys_key_req_num_tag runs again before the next call.
	    dim_key_flg = 0;
	    tag_typ_flg = 0;
	    icade_cur_snd_ok = 1;
	    icade_cur_loop_typ = 0;
	    icase_joy_act_clr();
	    // 99999 marks a pad or keys in use and is not counted down; only a touch (sys_key_button_on
	    // caps it at 2) lets it run out.
	    if (icade_joy_mem != 0) icade_btn_on_cnt = 99999;
	    else if (icade_btn_on_cnt > 0 && icade_btn_on_cnt != 99999) icade_btn_on_cnt--;
	    if (zoom_down_flg != 0 || zoom_up_flg != 0)
	    {
		// While zooming, all four direction bits are stripped from every output mask.
		global_trg &= ~201L;
		global_joy &= ~201L;
		global_trg &= ~201L;
		gameLibWork.joy &= ~201L;
		gameLibWork.joyAdd &= ~201L;
		gameLibWork.joyTrg &= ~201L;
		gameLibWork.joyAddTrg &= ~201L;
		icade_joy_mem &= ~201L;
	    }
	    mgr.joyCntPad = mgr.joyPad = 0;
	    if (mgr.joyCntPadCnt > 0) mgr.joyCntPadCnt--;
	    // Held button 4 keeps joyPad set and pulses joyCntPad. The count is decremented before the
	    // test, so pulses come on the first call, the seventh, and then every fifth (1, 7, 12, 17
	    // and so on).
	    if (bClear != 0)
	    {
		if (mgr.joyCntPadCnt == 0)
		{
		    mgr.joyCntPad = _KEY_DIR_SELECT;
		    mgr.joyCntPadCnt = 10;
		}
		else if (mgr.joyCntPadCnt < 5)
		{
		    mgr.joyCntPadCnt += 5;
		    mgr.joyCntPad = _KEY_DIR_SELECT;
		}
		mgr.joyPad = _KEY_DIR_SELECT;
	    }
	    st_select_key = 0;
	}


	/// <summary>
	/// The cursor step is turned into a direction index: x&lt;0 is 3, x&gt;0 is 1, y&lt;0 is 0,
	/// y&gt;0 is 2, with x taking priority. If the matching tag bit is set, the bits of the tagged
	/// button for that direction are added as triggers. Tag bit 2048 also records the index in
	/// icade_btn_num_trg.
	/// </summary>
	private void btntrg_tag_typ_set()
	{
	    long ret;
	    int key_dir;
	    gameSystem.GameLib mgr = gameLibWork;
	    key_dir = -1;
	    if (sys_menu_csr_add_x < 0) key_dir = 3;
	    else if (sys_menu_csr_add_x > 0) key_dir = 1;
	    else if (sys_menu_csr_add_y < 0) key_dir = 0;
	    else if (sys_menu_csr_add_y > 0) key_dir = 2;
	    if ((tag_typ_flg & 2048) != 0)
	    {
		if (key_dir == 3 || key_dir == 1
		    || key_dir == 0 || key_dir == 2)
		{
		    icade_btn_num_trg = key_dir;
		}
	    }
	    if ((tag_typ_flg & 128) != 0 && key_dir == 0)
	    {
		ret = dim_key_tag_dir_btn_get(128);
		gameLibWork.joyTrg |= ret;
		gameLibWork.joyAddTrg |= ret;
		gameLibWork.joyNowTrg |= ret;
		icade_joy_mem |= ret;
	    }
	    else if ((tag_typ_flg & SYS_KEY_BUTTON_OFF) != 0 && key_dir == 2)
	    {
		ret = dim_key_tag_dir_btn_get(SYS_KEY_BUTTON_OFF);
		gameLibWork.joyTrg |= ret;
		gameLibWork.joyAddTrg |= ret;
		gameLibWork.joyNowTrg |= ret;
		icade_joy_mem |= ret;
	    }
	    if ((tag_typ_flg & SYS_KEY_BUTTON_MOVE_END) != 0 && key_dir == 3)
	    {
		ret = dim_key_tag_dir_btn_get(SYS_KEY_BUTTON_MOVE_END);
		gameLibWork.joyTrg |= ret;
		gameLibWork.joyAddTrg |= ret;
		gameLibWork.joyNowTrg |= ret;
		icade_joy_mem |= ret;
	    }
	    else if ((tag_typ_flg & SYS_KEY_BUTTON_ON) != 0 && key_dir == 1)
	    {
		ret = dim_key_tag_dir_btn_get(SYS_KEY_BUTTON_ON);
		gameLibWork.joyTrg |= ret;
		gameLibWork.joyAddTrg |= ret;
		gameLibWork.joyNowTrg |= ret;
		icade_joy_mem |= ret;
	    }
	}

	/// <summary>
	/// The grid is 10 columns by check_key_dim_y rows, with -1 marking empty cells. Rows wrap both
	/// ways, and a negative column wraps to 9. In an empty cell, a right move goes to column 0, and
	/// any other move steps left to the last filled cell. For example, from x=0 moving left reaches
	/// 9, then steps down to 2 in a row with three buttons. icade_cur_loop_typ 1 also adjusts the
	/// row.
	/// </summary>
	private void dim_key_csr_move(int addx, int addy)
	{
	    int old_csr_x, old_csr_y;
	    int se_idx_x = 0;
	    int se_idx_y = 0;
	    if (check_key_dim_y > 0)
	    {
		if (addx != 0 || addy != 0)
		{
		    int i;
		    old_csr_x = check_dim_key_csr_x;
		    old_csr_y = check_dim_key_csr_y;
		    check_dim_key_csr_x += addx;
		    check_dim_key_csr_y += addy;
		    while (check_dim_key_csr_y < 0) check_dim_key_csr_y += check_key_dim_y;
		    while (check_dim_key_csr_y >= check_key_dim_y) check_dim_key_csr_y = 0;
		    while (check_dim_key_csr_x < 0) check_dim_key_csr_x += 10;
		    // The loop ends at a filled cell or once x reaches -1 after stepping left; the clamps
		    // below turn -1 into 0.
		    while (check_dim_key_csr_x >= 0 && check_dim_key_csr_y >= 0 &&
			    check_key_dim_tbl[check_dim_key_csr_x][check_dim_key_csr_y] == -1)
		    {
			if (addx > 0)
			{
			    check_dim_key_csr_x = 0;
			    se_idx_x = 1;
			}
			else if (addx < 0 || icade_cur_loop_typ == 0)
			{
			    check_dim_key_csr_x--;
			    se_idx_x = -1;
			}
			if (icade_cur_loop_typ == 1)
			{
			    if (addy > 0)
			    {
				check_dim_key_csr_y = 0;
				se_idx_y = 1;
			    }
			    else if (addy < 0)
			    {
				check_dim_key_csr_y--;
				se_idx_y = -1;
			    }
			}
		    }
		    if (check_dim_key_csr_x < 0) check_dim_key_csr_x = 0;
		    if (check_dim_key_csr_y < 0) check_dim_key_csr_y = 0;
		    i = icade_cur_snd_ok;
		    // A wrap or step-back with its tag bit set emits that direction bit as a trigger and
		    // records the page-over cell. Setting i to 0 then silences the move sound.
		    if (se_idx_x != 0 || se_idx_y != 0)
		    {
			gameSystem.GameLib mgr = gameLibWork;
			long ret = 0;
			if (se_idx_x > 0 && (tag_typ_flg & 8192) != 0) ret |= 64;
			else if (se_idx_x < 0 && (tag_typ_flg & 16384) != 0) ret |= 128;
			if (se_idx_y > 0 && (tag_typ_flg & 32768) != 0) ret |= 8;
			else if (se_idx_y < 0 && (tag_typ_flg & 65536) != 0) ret |= 1;
			if (ret != 0)
			{
			    gameLibWork.joyTrg |= ret;
			    gameLibWork.joyAddTrg |= ret;
			    gameLibWork.joyNowTrg |= ret;
			    icade_joy_mem |= ret;
			    icade_page_over = 1;
			    icade_page_over_x = check_dim_key_csr_x;
			    icade_page_over_y = check_dim_key_csr_y;
			    i = 0;
			}
		    }
		    if (old_csr_x != check_dim_key_csr_x || old_csr_y != check_dim_key_csr_y)
		    {
			// Selection and sound are updated only when tag 1 was requested this call.
			if (dim_key_flg != 0)
			{
			    icade_csr_move_num_set(check_dim_key_csr_x, check_dim_key_csr_y, i);
			}
		    }
		}
	    }
	}

	/// <summary>
	/// Active buttons are visited in row-major order through chk_dim_near_idx. A new grid row
	/// starts whenever a button's y/4 exceeds the previous button's, and the rest of the finished
	/// row is filled with -1. x_max and y_max end up as the widest row and the number of rows.
	/// </summary>
	private void check_dim_key_get()
	{
	    int x, y, key_code;
	    int next_flg = 0;
	    check_key_dim_min_idx = -1;
	    check_key_dim_x = check_key_dim_y = 0;
	    check_key_dim_x_max = check_key_dim_y_max = 0;
	    while (next_flg == 0)
	    {
		key_code = chk_dim_near_idx(check_key_dim_min_idx);
		if (check_key_dim_min_idx == -1 && key_code != -1)
		{
		    check_key_dim_sx = check_key_dim_sy = 0;
		    check_key_dim_min_idx = key_code;
		}
		else if (key_code != -1)
		{
		    x = (int)sys_button_key[key_code, 0] / 4;
		    y = (int)sys_button_key[key_code, 1] / 4;
		    if (y > check_key_dim_min_y)
		    {
			int dim_loop;
			for (dim_loop = check_key_dim_x; dim_loop < 10; dim_loop++)
			    check_key_dim_tbl[dim_loop][check_key_dim_y] = -1;
			check_key_dim_y++;
			check_key_dim_y_max = check_key_dim_y;
			if (check_key_dim_x_max < check_key_dim_x) check_key_dim_x_max = check_key_dim_x;
			check_key_dim_x = 0;
		    }
		    check_key_dim_min_idx = key_code;
		}
		else
		{
		    next_flg = 1;
		}
		if (next_flg == 0 && check_key_dim_min_idx != -1)
		{
		    check_key_dim_tbl[check_key_dim_x][check_key_dim_y] = check_key_dim_min_idx;
		    check_key_dim_min_x = (int)sys_button_key[check_key_dim_min_idx, 0] / 4;
		    check_key_dim_min_y = (int)sys_button_key[check_key_dim_min_idx, 1] / 4;
		    check_key_dim_x++;
		}
	    }
	    // This closes the last row, which the loop leaves open.
	    if (check_key_dim_x > 0)
	    {
		int dim_loop;
		for (dim_loop = check_key_dim_x; dim_loop < 10; dim_loop++)
		    check_key_dim_tbl[dim_loop][check_key_dim_y] = -1;
		check_key_dim_y++;
		check_key_dim_y_max = check_key_dim_y;
		if (check_key_dim_x_max < check_key_dim_x) check_key_dim_x_max = check_key_dim_x;
	    }

	    // A requested button number puts the cursor on its cell once the wait reaches 0. A
	    // negative wait turns to 0 only once the grid is non-empty. If the number is not found,
	    // the cursor goes to 0,0; either way the request is then cleared.
	    if (check_dim_key_csr_num != -1)
	    {
		if (check_dim_key_csr_num_chg_wait < 0 && check_key_dim_x_max > 0 && check_key_dim_y_max > 0)
		    check_dim_key_csr_num_chg_wait = 0;
		if (check_dim_key_csr_num_chg_wait == 0)
		{
		    if (check_key_dim_x_max > 0 && check_key_dim_y_max > 0)
		    {
			int tx, ty, f;
			int flg = 0;
			tx = ty = 0;
			for (y = 0; y < check_key_dim_y_max; y++)
			{
			    for (x = 0; x < check_key_dim_x_max; x++)
			    {
				check_key_dim_min_idx = check_key_dim_tbl[x][y];
				if (check_key_dim_min_idx != -1)
				{
				    f = (int)sys_button_key[check_key_dim_min_idx, KEY_DIR_SC_UP];
				    if (f == check_dim_key_csr_num)
				    {
					tx = x;
					ty = y;
					flg = 1;
					break;
				    }
				}
			    }
			    if (flg != 0) break;
			}
			check_dim_key_csr_x = tx;
			check_dim_key_csr_y = ty;
		    }
		    else
		    {
			check_dim_key_csr_x = check_dim_key_csr_y = 0;
		    }
		    check_dim_key_csr_num = -1;
		}
		else if (check_dim_key_csr_num_chg_wait > 0)
		    check_dim_key_csr_num_chg_wait--;
	    }
	}

	/// <summary>
	/// Only buttons whose column 11 holds 10 or 14..44 are considered. Each gets the key
	/// (y/4)*SYS_KEY_BUTTON_MOVE_END + x/4, and the index with the smallest key strictly above the
	/// given button's key is returned, or -1. Among equal keys the lowest index wins and the others
	/// are never returned.
	/// </summary>
	private int chk_dim_near_idx(int idx)
	{
	    int x, y;
	    int dist = 9999999;
	    int nx, ny;
	    nx = ny = 0;
	    x = -1;
	    if (idx != -1)
	    {
		nx = (int)sys_button_key[idx, 0] / 4;
		ny = (int)sys_button_key[idx, 1] / 4;
		idx = ny * SYS_KEY_BUTTON_MOVE_END + nx;
	    }
	    for (y = 0; y < KEY_ALL_WORK_IDX; y++)
	    {
		if (sys_button_key[y, KEY_DIR_SC_UP] != -1)
		{
		    switch ((int)sys_button_key[y, 11])
		    {
			case 10:
			case 14: case 15: case 16: case 17: case 18: case 19: case 20: case 21: case 22:
			case 23: case 24: case 25: case 26: case 27: case 28: case 29: case 30: case 31:
			case 32: case 33: case 34: case 35: case 36: case 37: case 38: case 39: case 40:
			case 41: case 42: case 43: case 44:
			    nx = (int)sys_button_key[y, 0] / 4;
			    ny = (int)sys_button_key[y, 1] / 4;
			    nx = ny * SYS_KEY_BUTTON_MOVE_END + nx;
			    if (nx < dist && nx > idx)
			    {
				dist = nx;
				x = y;
			    }
			    break;
		    }
		}
	    }
	    return x;
	}

	/// <summary>
	/// Every active rectangle is first reset from its base copy in columns 4-7. Then KEY_DIR_1
	/// passes grow each side by one unit, but only if the grown rectangle would not overlap another
	/// active button; type 5 buttons are ignored in that test. Lower indices claim shared gaps
	/// first.
	/// </summary>
	private void sys_key_resize()
	{
	    int y, x, n;
	    for (y = 0; y < KEY_ALL_WORK_IDX; y++)
	    {
		int kwork = (int)sys_button_key[y, KEY_DIR_SC_UP];
		if (kwork != -1)
		{
		    sys_button_key[y, 0] = sys_button_key[y, 4];
		    sys_button_key[y, 1] = sys_button_key[y, 5];
		    sys_button_key[y, 2] = sys_button_key[y, 6];
		    sys_button_key[y, 3] = sys_button_key[y, 7];
		}
	    }
	    int loop;
	    for(y = 0; y < KEY_DIR_1; y++){
		for( x = 0; x < KEY_ALL_WORK_IDX; x++){
		    int kwork = (int)sys_button_key[x, KEY_DIR_SC_UP];
		    if(kwork != -1){
			for(loop = 0; loop < 4; loop++){
			    long tx1, ty1, tx2, ty2;
			    int flg;
			    tx1 = sys_button_key[x, 0];
			    ty1 = sys_button_key[x, 1];
			    tx2 = sys_button_key[x, 0] + sys_button_key[x, 2];
			    ty2 = sys_button_key[x, 1] + sys_button_key[x, 3];
			    flg = 0;
			    switch(loop){
				case 0:
				    tx1--;
				    break;
				case 1:
				    ty1--;
				    break;
				case 2:
				    tx2++;
				    break;
				case 3:
				    ty2++;
				    break;
			    }
			    for(n = 0; n < KEY_ALL_WORK_IDX; n++){
				int kwork2 = (int)sys_button_key[n, KEY_DIR_SC_UP];
				int pflg = (int)sys_button_key[n, KEY_DIR_SC_DN];
				if(kwork2 != -1 && x != n && pflg != 5){
				    long tx3, ty3, tx4, ty4;
				    tx3 = sys_button_key[n, 0];
				    ty3 = sys_button_key[n, 1];
				    tx4 = sys_button_key[n, 0] + sys_button_key[n, 2];
				    ty4 = sys_button_key[n, 1] + sys_button_key[n, 3];
				    // This is a half-open overlap test, so rectangles that only touch edges do not
				    // count as overlapping.
				    if(tx1 < tx4 && tx2 > tx3 && ty1 < ty4 && ty2 > ty3){
					flg = 1;
					break;
				    }
				}
			    }
			    if(flg == 0){
				sys_button_key[x, 0] = tx1;
				sys_button_key[x, 1] = ty1;
				sys_button_key[x, 2] = tx2 - tx1;
				sys_button_key[x, 3] = ty2 - ty1;
			    }
			}
		    }
		}
	    }
	}

	/// <summary>
	/// Rectangles are re-grown before the point test, so a point in a gap near a button still hits
	/// it. Action 1 adds held bits and triggers, and action 3 adds held bits only. Each hit adds
	/// the bit 1 &lt;&lt; column 11, and a type 1 hit also updates selNum.
	/// </summary>
	private void sys_key_chk(int x, int y, int action)
	{
		int loop;
		int flg = 0;
		gameSystem.GameLib mgr = gameLibWork;
		if(action != 1 && action != 3 && action != 2) return;
		sys_key_resize();
		for(loop = 0; loop < KEY_ALL_WORK_IDX; loop++){
			int kwork = (int)sys_button_key[loop, KEY_DIR_SC_UP];
			if(kwork != -1 &&
					x >= sys_button_key[loop, 0] &&
					x < sys_button_key[loop, 0] + sys_button_key[loop, 2] &&
					y >= sys_button_key[loop, 1] &&
					y < sys_button_key[loop, 1] + sys_button_key[loop, 3]){
				if(action == 1 || action == 3){
						int kwork2 = (int)sys_button_key[loop, KEY_DIR_SC_DN];
						bool mflag = false;
						if(kwork2 == 1){
							mgr.selNum = shared_data._selNum = kwork;
							mflag = true;
						}
						mflag = true;
						// After one hit has already added bits, a type 5 button under the same
						// point ends the search.
						if(flg > 0 && sys_button_key[loop, KEY_DIR_SC_DN] == 5) break;
						if(mflag && icade_not_flip_flg == 0){
							long tkey = 1L << (int)sys_button_key[loop, 11];
						    if (icade_btn_on_cnt > 0){
						        gameLibWork.joy |= tkey;
						        gameLibWork.joyAdd |= tkey;
						        if (action == 1){
						            gameLibWork.joyTrg |= tkey;
						            gameLibWork.joyAddTrg |= tkey;
						            gameLibWork.joyNowTrg |= tkey;
						            shared_data.menu_select_flg = 1;
						        }
						        flg++;
						    }
						    icade_joy_mem |= tkey; /* wait待ち用に、常に保存しておく */
						}
					}
			}
		}
	}

	/// <summary>
	/// Column 14 is a lifetime counted down on each call; a button reaching 0 or below is
	/// deactivated, so a value of 1 is removed on the first call.
	/// </summary>
	private void sys_key_time_chk()
	{
		int loop;
		for(loop = 0; loop < KEY_ALL_WORK_IDX; loop++){
			int kwork = (int)sys_button_key[loop, KEY_DIR_SC_UP];
			if(kwork != -1){
				sys_button_key[loop, 14]--;
				if(sys_button_key[loop, 14] <= 0){
					sys_button_key[loop, KEY_DIR_SC_UP] = -1;
				}
			}
		}
	}

	private void sys_key_req_num_tag(int num, int tag)
	{
		if(tag != 0){
			switch(tag){
				case 1:
					dim_key_flg = 1;
					break;
			}
			// Only the low bits of the tag (masked by KEY_DIR_17) pick the tag_typ_flg bit, which
			// stays set until the end of dim_key_move_ctrl.
			tag_typ_flg |= (1 << (tag & KEY_DIR_17));
		}
		sys_key_req_num = num;
		sys_key_req_tag = tag;
	}

	private void icade_btn_data_init()
	{
		// The -1 entry ends the table, so exactly seven defaults go into slots 102..108.
		short[] kcw_table = { 9, 11, 4, 8, 10, 7, 5, -1 };
		gameSystem.GameLib mgr = gameLibWork;
		int loop;
		for(loop = 0; kcw_table[loop] != -1; loop++){
			gameLibWork.sys_save [102 + loop] = (sbyte)kcw_table[loop];
		}
	}

	private bool icade_btn_data_init_chk()
	{
		bool ret = false;
		// Zero in any of slots 102..108 means the assignments still need to be set.
		if(gameLibWork.sys_save[102] == 0){
			ret = true;
		}
		else{
			for(int n = 102; n <= 108; n++){
				if(gameLibWork.sys_save[n] == 0){
					ret = true;
					break;
				}
			}
		}
		return ret;
	}


	private void icade_key_ctrl()
	{
		// This frame's key and pad events set the buttons (icade_setState) that the moves below read.
		icade_key_event_chk();
		// The grid must be rebuilt first, because cursor moves and presses read check_key_dim_tbl.
		check_dim_key_get();
		dim_key_move_ctrl();
	}

	private void icase_joy_act_clr()
	{
		for(int n = 0; n < KEY_DIR_SC_UP; n++) icade_joy_act[n] = 0;
	}

	private void xplay_btn_act_req(int keyCode, int type)
	{
		int ret;
		ret = icade_key_code_tbl_idx_get(keyCode);
		if(ret != -1){
			int csave = icade_key_code_idx_get(ret);
			icase_joy_act_req_set(csave, type);
		}
	}

	private void icase_joy_act_req(int idx, int type)
	{
		if(idx >= 102 && idx <= 108){
			int csave = gameLibWork.sys_save[idx];
			icase_joy_act_req_set(csave, type);
		}
	}

	/// <summary>
	/// Only buttons 4 and up that are marked for action checks accept a request. Storing type+1
	/// leaves 0 to mean no request.
	/// </summary>
	private void icase_joy_act_req_set(int idx, int type)
	{
		if(idx >= 4 && idx < KEY_DIR_SC_UP && icade_joy_act_chk[idx] != 0){
			icade_joy_act[idx] = (sbyte) (type + 1);
		}
	}

	/// <summary>
	/// Action-checked buttons return a table entry only when an action was requested since the last
	/// clear; the request picks the column. Other buttons always return column 0.
	/// </summary>
	private long icase_joy_act_chk(int idx)
	{
		int dt;
		long ret = 0;
		dt = icade_joy_data_idx[idx];
		if(icade_joy_act_chk[idx] != 0){
			int act = icade_joy_act[idx];
			if(act > 0){
				ret = icade_joy_tbl[dt][act - 1];
			}
		}
		else{
			ret = icade_joy_tbl[dt][0];
		}
		return ret;
	}

	/// <summary>
	/// Buttons 0..3 are fixed to table rows 0..3. Each button 4 and up finds the first save slot
	/// holding its number and uses row 4 plus the slot offset. Slots 105..108 mark their buttons as
	/// action-checked.
	/// </summary>
	private void icade_joy_data_work_set()
	{
		int n;
		int loop;
		int chk_sv;
		gameSystem.GameLib mgr = gameLibWork;
		sbyte[] ichk = { 0, 0, 0, 1, 1, 1, 1 };
		icade_joy_data_idx[0] = 0;
		icade_joy_data_idx[1] = 1;
		icade_joy_data_idx[2] = 2;
		icade_joy_data_idx[3] = 3;
		icade_joy_act_chk[0] = 0;
		icade_joy_act_chk[1] = 0;
		icade_joy_act_chk[2] = 0;
		icade_joy_act_chk[3] = 0;
		for(n = 4; n < KEY_DIR_SC_UP; n++){
			chk_sv = -1;
			for(loop = 102; loop <= 108; loop++){
				if(gameLibWork.sys_save[loop] == n){
					chk_sv = loop;
					break;
				}
			}
			if(chk_sv != -1){
				int w = chk_sv - 102;
				icade_joy_data_idx[n] = (sbyte)(4 + w);
				icade_joy_act_chk[n] = ichk[w];
			}
		}
		icase_joy_act_clr();
	}

	/// <summary>
	/// Only buttons that are currently selected contribute. Table values -2 and -3 set the escape
	/// and menu flags rather than bits, and both flags are cleared at entry, so they reflect only
	/// the latest call. For example, button 5 gives the mask 32 and only loop index 5 is checked.
	/// </summary>
	private long icade_joy_data_get(int btnNum)
	{
		int loop, tn;
		long ret = 0;
		code_escape_on = code_menu_on = false;
		if(btnNum < 0 || icade_not_flip_flg != 0) return 0;
		if(btnNum >= KEY_DIR_SC_UP) tn = 0xfff;
		else tn = (1 << btnNum);
		for(loop = 0; loop < KEY_DIR_SC_UP; loop++){
			if((tn & (1 << loop)) != 0 && icade_button_selected[loop] == true){
				long idx = icase_joy_act_chk(loop);
				long mk;
				if(idx == -2){
					mk = 0;
					code_escape_on = true;
				}
				else if(idx == -3){
					mk = 0;
					code_menu_on = true;
				}
				else if(idx != 0){
					mk = idx;
				}
				else mk = 0;
				ret |= mk;
			}
		}
		return ret;
	}

	private int sys_button_key_idx_get(int typ, int dat)
	{
		int loop, idx;
		idx = -1;
		for(loop = 0; loop < KEY_ALL_WORK_IDX; loop++)
		{
			if(sys_button_key[loop,KEY_DIR_SC_UP] != -1 && sys_button_key[loop,typ] == dat){
				idx = loop;
				break;
			}
		}
		return idx;
	}

	/// <summary>
	/// The first active button whose KEY_DIR_SC_DN column equals the tag gives the bit 1 &lt;&lt;
	/// column 11. For example, 12 gives 4096. Tag 0, no match, or column 0 all give 0.
	/// </summary>
	private long dim_key_tag_joy_get(int tag)
	{
		int idx;
		long ret = 0;
		if(tag != 0){
			idx = sys_button_key_idx_get(KEY_DIR_SC_DN, tag);
			if(idx != -1){
				int w = (int)sys_button_key[idx, 11];
				if(w != 0) ret = (1L << w);
			}
		}
		return ret;
	}

	/// <summary>
	/// Each pair of tag bits is resolved separately, so one vertical and one horizontal tagged
	/// button can both contribute. Each pair's first tag bit wins when both are set and selected.
	/// </summary>
	private long dim_key_tag_dir_btn_get(int tagFlg)
	{
		long ret = 0;
		int n = 0;
		if((tagFlg & 128) != 0 && icade_button_selected[0] == true){
			n = 7;
		}
		else
		if((tagFlg & SYS_KEY_BUTTON_OFF) != 0 && icade_button_selected[2] == true){
			n = 9;
		}
		ret |= dim_key_tag_joy_get(n);
		n = 0;
		if((tagFlg & SYS_KEY_BUTTON_MOVE_END) != 0 && icade_button_selected[3] == true){
			n = 10;
		}
		else
		if((tagFlg & SYS_KEY_BUTTON_ON) != 0 && icade_button_selected[1] == true){
			n = 8;
		}
		ret |= dim_key_tag_joy_get(n);
		return ret;
	}

	private int icade_pos_num_get(int x, int y)
	{
		int idx, ret;
		gameSystem.GameLib mgr = gameLibWork;
		idx = check_key_dim_tbl[x][y];
		ret = -1;
		if(idx != -1){
			ret = (int)sys_button_key[idx, KEY_DIR_SC_UP];
		}
		return ret;
	}

	/// <summary>
	/// Empty cells leave the selection unchanged; the sound plays only when snd is nonzero.
	/// </summary>
	private void icade_csr_move_num_set(int x, int y, int snd)
	{
		int kwork;
		gameSystem.GameLib mgr = gameLibWork;
		kwork = icade_pos_num_get(x, y);
		if(kwork >= 0){
			mgr.selNum = shared_data._selNum = kwork;
			if(snd != 0) snd_req_sub(mgr, KEY_DIR_8, 1);
		}
	}

}
