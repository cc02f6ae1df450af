/*
 * Runs one frame of the game. paint_sub is called once a frame; after first-frame setup, a
 * black-out countdown and a check that can skip the frame, it runs one of three modes in priority
 * order: an open dialog, a staged resource load, or the main dispatch on app.gamPha. That dispatch
 * holds the start-up path: save and seed loading, the first-start greeting and usage question, the
 * logo, the title screen, mode select and the prologue. It also hands battle, menu and other
 * phases to their own methods. Many cases set gamPha and jump on with goto, so a phase's set-up
 * and its per-frame loop run in the same frame. State passes through the GameLib argument,
 * shared_data and the fields here, and most screens count fades and waits in frames through
 * app.genCnt, app.fade_cnt and app.logo_cnt, with soft-key label requests applied after the
 * switch.
 */
using System;

public partial class gameSystem
{
	public const int	KEY_DIR_0 = 14;
	/// <summary>
	/// Mask form of KEY_DIR_0: 1L &lt;&lt; 14 = 16384. The title tests app.joyTrg against it to
	/// move to the New Game button, which is registered with touch key 14.
	/// </summary>
	public const long	_KEY_DIR_0							= 1L << KEY_DIR_0;
	/// <summary>
	/// Mask form of KEY_DIR_1. The title tests it to move to the Help button (cursor index 4),
	/// which is registered with touch key KEY_DIR_1.
	/// </summary>
	public const long	_KEY_DIR_1							= 1L << KEY_DIR_1;
	/// <summary>
	/// The title's contact box passes KEY_LADDER as its touch key, and a press there sends the
	/// title to phase 106.
	/// </summary>
	public const int	KEY_LADDER = 24;	// tested as bit 24 (16777216) where its button is read
	// Placeholder wording and address for the first-start screens (analytics question, intro); the real ones are unknown.
	private string	analytics_privacy_url = "https://example.invalid/privacy";
	/// <summary>
	/// Question lines, drawn centred one under another from y KEY_DIR_ANA_ALL in steps of
	/// KEY_DIR_22.
	/// </summary>
	private string[]	analytics_qes_msg_str				= { "利用状況を送信しますか？", "送信する内容は下記をご覧ください。" };
	/// <summary>
	/// Labels of the two answer buttons. Confirming index 0 stores 0 in sys_save[KEY_DIR_SHARP],
	/// index 1 stores 1.
	/// </summary>
	private string[]	analytics_qes_str					= { "送信しない", "送信する" };
	/// <summary>
	/// Frames left to cover the screen black. While it is above 0 at the start of a frame, that
	/// frame does nothing else but count it down; if the switch sets it, the tail paints black over
	/// that frame too.
	/// </summary>
	private int	back_draw_cnt;
	/// <summary>
	/// Set to 1 when phase 11 queues the map load; phase 12 waits for it and coroutine_pha both to
	/// be 0 before entering the field.
	/// </summary>
	private int	coroutine_make_flg;
	/// <summary>
	/// Only read here: loading step 8 repeats while it is 1, and phase 12 needs it at 0.
	/// </summary>
	private int	coroutine_pha;
	/// <summary>
	/// Cleared when the title menu is built; while it is nonzero the title takes no button choice
	/// and no select press on the corner boxes.
	/// </summary>
	private int	daily_bonus_flg;
	/// <summary>
	/// Prologue lines used when this.japan is false, scrolled by the same rules as prologue_str.
	/// </summary>
	private string[]	e_prologue_str						= {};
	/// <summary>
	/// Quick-save state for the title: -1 asks phase 7 to run quick_save_chk again, giving 0 (none:
	/// Continue greyed and refused) or 1 (present).
	/// </summary>
	private long	game_q_save_data;
	/// <summary>
	/// Step lists for app.get_res_mode 1 and 2, walked by app.get_res_mode_idx one entry a frame.
	/// Entry 4 ends a list and is held until the frame counters line up; 8 is held while
	/// coroutine_pha is 1.
	/// </summary>
	private int[][]	get_res_mode_tbl						= { new int[] { 1, 3, 4 }, new int[] { 1, 8, 4 } };
	/// <summary>
	/// Mirrors sys_save[101]; set again when start-up finishes and each time the title menu is
	/// built.
	/// </summary>
	private bool	icade_active;
	/// <summary>
	/// Pattern table passed with title image slot 9.
	/// </summary>
	private short[]	kumo03_ptn							= {};
	private int[]	logo_cnt_tim							= { 90 };	// one logo, shown 3 s
	/// <summary>
	/// Phase to enter after each logo. Reaching 5 counts sys_save[KEY_DIR_23] down and sends the
	/// version to analytics.
	/// </summary>
	private int[]	logo_pha_chg							= { 5 };
	/// <summary>
	/// Indexed [map from scr_hensu[299]][bonus row][item]; phase 71 grants every item of one row
	/// when a map's enemies are all cleared.
	/// </summary>
	private short[][][]	map_emy_bonus_tbl					= {};
	/// <summary>
	/// Rows indexed by area scr_hensu[260]: {map, tile x, tile y, area or negative}, or 9999 first
	/// to look the exit up in map_escape_ex_tbl. A negative first value disables escaping in that
	/// area.
	/// </summary>
	private int[][]	map_escape_tbl						= {};
	/// <summary>
	/// Set to UnityEngine.Time.realtimeSinceStartup when the title menu is built.
	/// </summary>
	private float	movie_loop_cnt;
	/// <summary>
	/// Counted down one a frame; once it is 0, every frame resets msg_skip_wait to 5.
	/// </summary>
	private int	msg_show_flg;
	/// <summary>
	/// Passability table chosen, with cel_move_cnt 6, when phase 12 enters map 0 outside
	/// scr_flg[KEY_DIR_23] value 2.
	/// </summary>
	private short[][][]	nuru_chk_tbl_world					= {};
	/// <summary>
	/// Frames after a contact request during which the title hides the contact box and discards all
	/// input.
	/// </summary>
	private int	otoiawase_wait;
	/// <summary>
	/// Zeroed at the start of each field frame and read after paint_scr to decide whether the idle
	/// counter cock_half_wait may grow.
	/// </summary>
	private int	player_move_flg;
	/// <summary>
	/// Rows of the second prologue: [0] is an index into col_tbl written as digits and read with
	/// int.Parse; [1] is the line's text.
	/// </summary>
	private string[][]	prologue2_str						= {};
	/// <summary>
	/// Rows of prologue_img_tbl[0]: [0] -1 for no picture, [1] start and [2] length in genCnt/2
	/// units, [3],[4] a point, [5] 0 for a picture stretched to 1136 x 768 around that point,
	/// otherwise one at its own size centred there.
	/// </summary>
	private int[][][]	prologue_img_tbl						= {new int[][] {}};	// placeholder: no prologue pictures
	/// <summary>
	/// Shown nine at a time and scrolled upward as genCnt grows, when this.japan is true.
	/// </summary>
	private string[]	prologue_str							= {"これはプロローグの仮の文章です。", "本来の物語はまだありません。", "冒険が始まります。"};	// placeholder: the prologue's lines unknown
	/// <summary>
	/// Greeting page: entry 0 is the heading drawn in yellow at y 186, and the rest follow in
	/// white.
	/// </summary>
	private string[]	shokai_msg_str						= { "ごあいさつ", "タップで次へ進みます。" };
	/// <summary>
	/// Pattern table passed with title image slot 1.
	/// </summary>
	private short[]	title_new_ptn						= {};
	/// <summary>
	/// Built as "Ver:" plus Binding.ver_str_get() in phase 2, then sent with the logo-end analytics
	/// event.
	/// </summary>
	private string	ver_str;

	/// <summary>
	/// Called once a frame with the shared GameLib. Several paths return early: a dialog still
	/// open, Continue chosen, an error code set, or too little free space. Only frames that reach
	/// the switch's end apply soft-key changes and the equipment check.
	/// </summary>
	private void paint_sub(GameLib app)
	{
		// While msg_show_flg counts down, msg_skip_wait is left alone; once it is 0, msg_skip_wait
		// is held at 5 every frame.
		if (msg_show_flg > 0)
		{
			msg_show_flg--;
		}
		else
		{
			msg_skip_wait = 5;
		}
		// The very first frame only draws the start picture; the phase machine starts on the next
		// frame.
		if (app.init_flg == 0)
		{
			app.init_flg = 1;
			init_start_draw();
		}
		else if (back_draw_cnt > 0)
		{
			__setColor(app, 0);
			_fillRect(0, 0, 960, 640);
			// Each black-out frame skips input and phase work entirely.
			back_draw_cnt--;
		}
		else if (game_center_ctrl(app) == 0)
		{
			// Input is read here, before the dialog, loading and phase branches, which all test
			// app.joyTrg.
			setFont(0, KEY_DIR_10);
			key_proc(app);
			// chr_soubi_keep runs before the phase work, and ijyou_soubi_chk after it at the
			// frame's end, while keep_data_chk_start is set.
			if (app.keep_data_chk_start != 0)
			{
				chr_soubi_keep(app);
			}
			zoom_normal_flg = 0;
			// An open dialog takes the whole frame: it is drawn, and the frame ends until a press
			// in mask 33792 closes it.
			if (app.dialogFlg != 0)
			{
				dialog(app, "rewrite");
				if ((app.joyTrg & 33792L) == 0L)
				{
					return;
				}
				// Only for the field phase KEY_DIR_SC_DN and phase 10.
				if (app.gamPha == KEY_DIR_SC_DN || app.gamPha == 10)
				{
					app.not_flip_cnt = 2;
				}
				// Closing clears both dialog text buffers and their colour indices, asks the map
				// to redraw and blocks input for 5 frames.
				app.diaSubStr = string.Empty;
				for (int i = 0; i < 2; i++)
				{
					app.dia_sub_str[i] = string.Empty;
				}
				app.dia_sub_str_col_num = 0;
				app.dia_str_col_num = 0;
				app.map_rewrite_flg = 1;
				app.dialogFlg = 0;
				app.dialog_disp_flg = 0;
				app.joy_wait = 5L;
				app.sysTim = app.diaTim;
				// With menu flag 524288, the closing dialog returns to a character selection over
				// player_max entries with both soft keys at KEY_DIR_7. Otherwise the soft keys are
				// restored and any pending item or skill use is checked.
				if ((app.mnuFlg & 524288) != 0)
				{
					app.sftKeyChg = app.sftKeyNum;
					app.sftKeyNum = 0;
					app.sftKeyChg2 = KEY_DIR_7;
					app.sftKeyNum2 = KEY_DIR_7;
					sel_ctrl_init(app, 2, app.selUse, app.player_max);
					drag_ctrl_wait_set(0, 5);
				}
				else
				{
					app.sftKeyChg = app.sftKeyNum;
					app.sftKeyNum = 0;
					app.sftKeyChg2 = app.sftKeyNum2;
					app.sftKeyNum2 = 0;
					drag_ctrl_wait_set(0, 5);
					snd_req_sub(app, KEY_DIR_9, 1);
					// Item use mode 0 means the dialog was not part of a use, so nothing more is
					// done.
					if (app.item_use_mode == 0)
					{
						return;
					}
					// use_ok decides whether the use goes on to target selection; left at 0, the
					// whole use is cancelled below.
					int use_ok = 0;
					// Modes 1, 2 and 7 need the item still held. Mode 2 selects from 2 entries,
					// the others from player_max.
					if (app.item_use_mode == 1 || app.item_use_mode == 2 || app.item_use_mode == 7)
					{
						if (get_have_item_num(app, app.use_item_num, 0) != 0)
						{
							use_ok = 1;
							if (app.item_use_mode == 2)
							{
								sel_ctrl_init(app, 1, app.selUse, 2);
							}
							else
							{
								sel_ctrl_init(app, 1, app.selUse, app.player_max);
							}
						}
					}
					else if (app.item_use_mode == 5 || app.item_use_mode == 6)
					{
						// Modes 5 and 6: if the shown character's parameter 6 is 0 or less, or its
						// word at scr_hensu[1040 + id] has any bit of 0x48400, the use goes on
						// without re-initialising selection. Otherwise the user's scr_hensu[410 +
						// user] must reach what ace_shouhi_sp_get returns.
						if (chr_para_get(app, app.scr_hensu[269 + app.show_chr], 6) <= 0 || (app.scr_hensu[1040 + app.scr_hensu[269 + app.show_chr]] & 0x48400) != 0)
						{
							use_ok = 1;
						}
						else if (app.scr_hensu[410 + app.use_item_chr] >= ace_shouhi_sp_get(app, btl_narabi_idx_get(app, app.use_item_chr), skill_data_tbl[app.use_item_num][0], app.use_item_num))
						{
							use_ok = 1;
							if (app.item_use_mode == 6)
							{
								sel_ctrl_init(app, 1, app.selUse, 2);
							}
							else
							{
								sel_ctrl_init(app, 1, app.selUse, app.player_max);
							}
						}
					}
					// Cancelling clears menu bits 0x80 and 0x2000 (mask -8321) and every use
					// field. An empty item list also resets selSys.
					if (use_ok == 0)
					{
						app.mnuFlg &= -8321;
						app.use_item_num = -1;
						app.use_item_chr = -1;
						app.item_use_mode = 0;
						app.use_item_wait_cnt = 0;
						if (app.have_item_list_max <= 0)
						{
							app.selSys = 0;
						}
						app.sub_cock_draw_cancel_flg = 0;
					}
				}
			}
			else if (app.get_res_mode != 0)
			{
				// Staged loading runs one get_res_mode_tbl step a frame under a progress gauge.
				// Only steps present in the table run, and the gauge rises 0, 90, 180, 270, 360
				// with them.
				shared_data.sys_window_flg = KEY_DIR_18;
				// Mode 2 example, list {1, 8, 4}: the first frame runs step 1. At step 8 with
				// coroutine_pha 1, the index is lowered here and raised again below, so step 8
				// repeats until coroutine_pha changes; then step 4 is held.
				switch (get_res_mode_tbl[app.get_res_mode - 1][app.get_res_mode_idx])
				{
				// Step 1 starts curTim from sysTim; the end test below compares the two.
				case 1:
					app.curTim = app.sysTim;
					app.draw_gage_len = 0;
					break;
				case 2:
					app.draw_gage_len = 90;
					break;
				case 3:
					// Step 3 needs 409600 bytes (400 KiB) free. Without them err_code 2 is set and
					// the frame ends with the index not advanced.
					if (check_free_size(app, 409600) == 0)
					{
						shared_data.err_code = 2;
						return;
					}
					char_font_set(app, 1);
					char_font_set(app, 2);
					app.datIni = 1;
					app.draw_gage_len = 180;
					break;
				case 7:
					app.draw_gage_len = 270;
					break;
				case 9:
					app.draw_gage_len = 360;
					break;
				case 8:
					// Lowering the index here cancels the raise below, keeping it on step 8.
					if (coroutine_pha == 1)
					{
						app.get_res_mode_idx--;
					}
					break;
				}
				// Every step except 4 advances the index; step 4 stays until the end test passes.
				if (get_res_mode_tbl[app.get_res_mode - 1][app.get_res_mode_idx] != 4)
				{
					app.get_res_mode_idx++;
				}
				// Mode 1 keeps drawing the start picture. Mode 2 fills white when scr_flg[101] is
				// 2 and black otherwise, and shows the loading animation only when it is 0.
				if (app.get_res_mode == 1)
				{
					init_start_draw();
				}
				else
				{
					if (app.scr_flg[101] == 2)
					{
						__setColor(app, 16777215);
					}
					else
					{
						__setColor(app, 0);
					}
					_fillRect(0, 0, 960, 640);
					if (app.scr_flg[101] == 0)
					{
						draw_now_loading(app, app.curTim, icade_col_par_get_sub(1, app.curTim));
					}
				}
				// Ends once curTim's low three bits match sysTim's. Mode 1 example: step 1 sets
				// curTim to sysTim S, and curTim then rises by 1 a frame, so the match comes at
				// curTim S + 8. sysTim takes that value and the normal loop resumes.
				if (get_res_mode_tbl[app.get_res_mode - 1][app.get_res_mode_idx] == 4 && app.sysTim % 8 == app.curTim % 8)
				{
					app.get_res_mode = 0;
					app.get_res_mode_idx = 0;
					// Clears bit 0x20 of sys_window_flg (mask -33).
					shared_data.sys_window_flg &= -33;
					app.sysTim = app.curTim;
				}
				app.curTim++;
			}
			else
			{
				// sysTim counts frames in the normal loop. curTim cycles 0, 1, 2, changing every 2
				// frames, and curTim2 every 4; e.g. sysTim 7 gives curTim 3 % 3 = 0 and curTim2 1.
				app.sysTim++;
				app.curTim = app.sysTim / 2 % 3;
				app.curTim2 = app.sysTim / 4 % 3;
				app.key_pad_chg_draw = 0;
				// For pad_chg_wait frames after a pad change, touches and the planned move target
				// are cleared.
				if (app.pad_chg_wait != 0)
				{
					touch_pos_clr();
					ply_next_pos_init(app);
					app.pad_chg_wait--;
				}
				// When no request is running, the script is unlocked, there is no message wait and
				// scr_flg[227] is 1, the first of four events goes out as request type 4 to 7.
				// That event is the first whose sys_save entry 77 to 80 is 0 and whose scr_flg 223
				// to 226 is 1. scr_flg[227] is cleared either way, so at most one goes out per
				// raise.
				if (twitter_req_stat == 0 && !Scr_lock_chk(app) && app.scr_msg_wait == 0 && app.scr_flg[227] == 1)
				{
					if (app.sys_save[77] == 0 && app.scr_flg[223] == 1)
					{
						twitter_req(app, 4);
					}
					else if (app.sys_save[78] == 0 && app.scr_flg[224] == 1)
					{
						twitter_req(app, 5);
					}
					else if (app.sys_save[79] == 0 && app.scr_flg[225] == 1)
					{
						twitter_req(app, 6);
					}
					else if (app.sys_save[80] == 0 && app.scr_flg[226] == 1)
					{
						twitter_req(app, 7);
					}
					app.scr_flg[227] = 0;
				}
				else if (twitter_req_stat != 0)
				{
					// While a request is running, twitter_ctrl advances it each frame.
					twitter_ctrl(app);
				}
				// Cases ending in goto run their set-up and then the target case in the same
				// frame.
				switch (app.gamPha)
				{
				// Boot: clears both soft labels, paints the start picture and moves app.gamMod on
				// by one step a frame.
				case 0:
				{
					_setSoftLabel(app, 0, string.Empty);
					app.sftKeyChg = -1;
					app.sftKeyNum = 0;
					_setSoftLabel(app, 1, string.Empty);
					app.sftKeyChg2 = -1;
					app.sftKeyNum2 = 0;
					__setColor(app, 0);
					_fillRect(0, 0, 960, 640);
					init_start_draw();
					__setColor(app, 16777215);
					switch (app.gamMod)
					{
					case 0:
						shared_data.sys_window_flg = 2;
						// gamMod 0 stops with err_code 1 when file_free_size reports 0, unless an
						// error is already set.
						if (shared_data.err_code == 0 && file_free_size(app) == 0)
						{
							shared_data.err_code = 1;
							return;
						}
						app.gamMod = KEY_DIR_6;
						break;
					case 20:
						// On any error code the frame ends with gamMod left at 20.
						this._initRecordStore(app);
						if (shared_data.err_code != 0)
						{
							return;
						}
						app.gamMod = 3;
						break;
					case 3:
					{
						// Reads the head of the save into any_buff. A first byte of 0, or
						// gamIniFlg, means no usable save, so all 2000 script flags, 6000
						// variables, the 5 x 121 temporary block and kakin_hensu are zeroed, and
						// boot goes to gamMod 1.
						data_idx_load(app, app.any_buff, 0, app.sys_save.Length);
						if (app.gamIniFlg || app.any_buff[0] == 0)
						{
							app.gamIniFlg = false;
							for (int flg_idx = 0; flg_idx < 2000; flg_idx++)
							{
								app.scr_flg[flg_idx] = 0;
							}
							for (int hensu_idx = 0; hensu_idx < 6000; hensu_idx++)
							{
								app.scr_hensu[hensu_idx] = 0;
							}
							for (int blk = 0; blk < 5; blk++)
							{
								for (int pos = 0; pos < 121; pos++)
								{
									app.tmp_hensu[blk * 121 + pos] = 0;
								}
							}
							for (int j = 0; j < app.kakin_hensu.Length; j++)
							{
								app.kakin_hensu[j] = 0;
							}
							app.gamMod = 1;
							snd_vol_chg(app);
						}
						else
						{
							// With a save present, this loads sys_save and the sound volume. It
							// also loads key positions from two 16-bit little-endian pairs: e.g.
							// sys_save[200] 0x34 with [201] 0x12 gives 0x1234.
							data_idx_load(app, app.sys_save, 0, app.sys_save.Length);
							snd_vol_chg(app);
							key_pos_chg(((app.sys_save[201] & 0xFF) << 8) | (app.sys_save[200] & 0xFF), ((app.sys_save[203] & 0xFF) << 8) | (app.sys_save[202] & 0xFF));
							// Four 32-bit random seed words at offsets 110, 114, 118 and 122,
							// masked to unsigned.
							long seed_x = (long)bdat_get(app, app.sys_save, 110, 4) & 0xFFFFFFFFL;
							long seed_y = (long)bdat_get(app, app.sys_save, 114, 4) & 0xFFFFFFFFL;
							long seed_z = (long)bdat_get(app, app.sys_save, 118, 4) & 0xFFFFFFFFL;
							long seed_w = (long)bdat_get(app, app.sys_save, 122, 4) & 0xFFFFFFFFL;
							// All four at zero means no seed was stored. One is made from the
							// current millisecond plus 1, so the value passed is 1 to 1000, and it
							// is saved for later starts to reuse.
							if (seed_x == 0L && seed_y == 0L && seed_z == 0L && seed_w == 0L)
							{
								set_seed(app, 1, DateTime.Now.Millisecond + 1);
								bdat_set(app, app.sys_save, 110, (int)(app.srnd_x[1] & 0xFFFFFFFFL), 4);
								bdat_set(app, app.sys_save, 114, (int)(app.srnd_y[1] & 0xFFFFFFFFL), 4);
								bdat_set(app, app.sys_save, 118, (int)(app.srnd_z[1] & 0xFFFFFFFFL), 4);
								bdat_set(app, app.sys_save, 122, (int)(app.srnd_w[1] & 0xFFFFFFFFL), 4);
								data_idx_save(app, app.sys_save, 0, 0, SYS_KEY_BUTTON_ON);
							}
							else
							{
								set_seed(app, 1, seed_x, seed_y, seed_z, seed_w);
							}
							// sys_save[0] stays 0 until gamMod 1 sets it, so a save that was never
							// marked also passes through gamMod 1.
							if (app.sys_save[0] == 0)
							{
								app.gamMod = 1;
							}
							else
							{
								app.gamMod = 2;
							}
						}
						app.gage_disp_flg = 1;
						break;
					}
					case 1:
						// Marks the save as started, writing it only when the value was not
						// already 1.
						if (app.sys_save[0] != 1)
						{
							app.sys_save[0] = 1;
							data_idx_save(app, app.sys_save, 0, 0, SYS_KEY_BUTTON_ON);
						}
						app.gamMod = 2;
						break;
					case 2:
						// Starts staged load mode 1. sys_save[KEY_DIR_MOVE] stays 0 until the
						// usage question is answered, so a first start goes 78, 79, 110, 111, then
						// 9; later starts go straight to 9.
						app.get_res_mode = 1;
						app.get_res_mode_idx = 0;
						app.draw_gage_len = 0;
						if (app.sys_save[KEY_DIR_MOVE] == 0)
						{
							app.gamPha = 78;
						}
						else
						{
							app.gamPha = 9;
						}
						app.gage_disp_flg = 0;
						// Starting at -1 lets phase 9 draw one plain frame before its font load.
						app.fade_cnt = -1;
						shared_data.key_spr_not_draw = 1;
						analytics_setting(app);
						// Button data for the external pad is re-initialised when
						// icade_btn_data_init_chk asks for it.
						if (icade_btn_data_init_chk())
						{
							icade_btn_data_init();
						}
						icade_joy_data_work_set();
						if (app.sys_save[101] != 0)
						{
							icade_active = true;
						}
						else
						{
							icade_active = false;
						}
						icade_key_csr_init();
						break;
					}
					break;
				}
				case 78:
				{
					// Greeting set-up: stamps the start time used for the 3 second wait.
					_setSoftLabel(app, 0, string.Empty);
					app.sftKeyChg = -1;
					app.sftKeyNum = 0;
					app.time_f = UnityEngine.Time.time;
					app.gamPha = 79;
					app.genCnt = 0;
					app.gamIniFlg2 = false;
					goto case 79;
				}
				case 79:
				{
					// Window at x KEY_DIR_ANA_ALL, y 160, 860 x 320, laid over two vertical
					// gradients that meet at its middle row.
					int win_x = KEY_DIR_ANA_ALL;
					int win_y = 160;
					this.fillRectGradationRGB(win_x + KEY_DIR_4, win_y, 824, 160, 16728878, 0, 100, 100, 0);
					this.fillRectGradationRGB(win_x + KEY_DIR_4, win_y + 160, 824, 160, 0, 16728878, 100, 100, 0);
					this.window_draw(app, win_x, win_y, 860, 320, 1, 5, 100);
					__setColor(app, 16776960);
					this.setShadowColor(app, 0);
					this.drawString_sub(app, this.shokai_msg_str[0], 480, 186, 9);
					int msg_max = this.shokai_msg_str.Length;
					for (int line = 1; line < msg_max; line++)
					{
						__setColor(app, 16777215);
						// Lines from index 10 on are drawn in the other colour.
						if (line >= 10)
						{
							__setColor(app, 16728878);
						}
						this.drawString_sub(app, this.shokai_msg_str[line], 480, 154 + line * KEY_DIR_22, 9);
					}
					// For the first 3 seconds only the text shows. After that, a prompt appears,
					// touch key 14 covers the screen, and a press in mask 17408 starts a 5-frame
					// fade.
					if (UnityEngine.Time.time - app.time_f >= 3f)
					{
						if (app.genCnt == 0)
						{
							this.sys_key_req(14, -screen_ofx, -screen_ofy, screen_width, screen_height, 1, 2);
							this.draw_ptn(app, 214, 850, 400 + app.sysTim / 4 % 5);
							if ((app.joyTrg & 17408L) != 0L)
							{
								app.genCnt = 5;
							}
						}
						else
						{
							// Fade out: (5 - genCnt) grows each frame, so the fill byte is 0 at
							// genCnt 5, 51 at 4 and 204 at 1, before the phase moves to 110.
							this.fillRectRGB(0, 0, 960, 640, (0 | (255 * (5 - app.genCnt) / 5 & 255)) << KEY_DIR_10, 0, 1);
							app.genCnt--;
							if (app.genCnt == 0)
							{
								app.gamPha = 110;
							}
						}
					}
					break;
				}
				case 110:
					// Usage question set-up: genFlg 1 with genCnt 5 starts a 5-frame fade in, and
					// the cursor starts on answer 0 of 2.
					_setSoftLabel(app, 0, string.Empty);
					app.sftKeyChg = -1;
					app.sftKeyNum = 0;
					app.gamPha = 111;
					app.genFlg = 1;
					app.genCnt = 5;
					app.selAsk = 0;
					sel_ctrl_init(app, 0, app.selAsk, 2);
					goto case 111;
				case 111:
				{
					// flag marks an answer confirmed this frame. tap_id stays 0 during fades, so
					// the answer buttons carry no touch key until genCnt is 0.
					bool flag = false;
					long tap_id = 0L;
					int win_x = -screen_ofx;
					int win_y = 0;
					int w = screen_width;
					int h = 640;
					// Full-height window across the screen, between the screen offsets.
					this.fillRectGradationRGB(win_x + KEY_DIR_8, win_y, w - KEY_DIR_30, h / 2, 16728878, 0, 100, 100, 0);
					this.fillRectGradationRGB(win_x + KEY_DIR_8, win_y + h / 2, w - KEY_DIR_30, h / 2, 0, 16728878, 100, 100, 0);
					this.window_draw(app, win_x, win_y, w, h, 1, 5, 100);
					int msg_y = KEY_DIR_ANA_ALL;
					int line_h = KEY_DIR_22;
					__setColor(app, 16777215);
					this.setShadowColor(app, 0);
					int msg_max = this.analytics_qes_msg_str.Length;
					for (int line = 0; line < msg_max; line++)
					{
						this.drawString_sub(app, this.analytics_qes_msg_str[line], 480, msg_y + line * line_h, 9);
					}
					// The link sits 5 line heights below the first question line. Its touch area,
					// key KEY_DIR_10, reaches 10 past the text on each side and starts 4 above it.
					int url_y = msg_y + 5 * line_h;
					int pad_x = 10;
					int pad_y = 4;
					int width = get_str_width(this.analytics_privacy_url);
					w = width + pad_x * 2;
					h = line_h;
					int x = (960 - w) / 2;
					int y = url_y - pad_y;
					this.sys_key_req(KEY_DIR_10, x, y, w, h, 1, 2);
					__setColor(app, 65535);
					this.drawString_sub(app, this.analytics_privacy_url, 480, url_y, 9);
					// Underline: as wide as the text, 2 high, 4 below the text's height.
					w = width;
					h = 2;
					pad_y = 4;
					x = (960 - w) / 2;
					y = url_y + str_getHeight() + pad_y;
					_fillRect(x, y, w, h);
					// Answer buttons are 684 x 60, centred at x 138 and stacked from y 460 with
					// KEY_DIR_6 between them. The chosen one is highlighted once genFlg is 0 or at
					// least 3; from 3 on it also gets frame bit 1048576.
					for (int sel = 0; sel < app.selMax; sel++)
					{
						int waku_mode = KEY_DIR_2;
						int velX = 0;
						__setColor(app, 16777215);
						if (sel == app.selAsk && (app.genFlg == 0 || app.genFlg >= 3))
						{
							waku_mode = 16400;
							if (app.genFlg >= 3)
							{
								waku_mode |= 1048576;
							}
							__setColor(app, 16776960);
							velX = 4;
						}
						if (app.genCnt == 0)
						{
							tap_id = 14L + sel;
						}
						w = 684;
						h = 60;
						x = (960 - w) / 2;
						y = 460 + sel * (h + KEY_DIR_6);
						this.draw_win_cur_area(app, x, y, w, h, waku_mode, velX, 100, tap_id);
						this.drawString_sub(app, this.analytics_qes_str[sel], x + w / 2, y + h / 2 - 10, 9);
					}
					if (app.genCnt == 0)
					{
						// A tap on an answer (mask 49152) counts only when nothing in mask 1225 is
						// held. Tapping the highlighted answer confirms it. Tapping the other
						// moves the cursor, and in genFlg 2, before any key has moved the cursor,
						// also confirms.
						if ((app.joyCnt & 1225L) == 0L && (app.joyTrg & 49152L) != 0L)
						{
							int selAsk = app.selAsk;
							app.selAsk = get_sc_key_idx(app.joyTrg & 49152L);
							if (selAsk == app.selAsk)
							{
								flag = true;
							}
							else
							{
								snd_req_sub(app, KEY_DIR_8, 1);
								sel_ctrl_init(app, 0, app.selAsk, app.selMax);
								if (app.genFlg == 2)
								{
									flag = true;
								}
							}
						}
						// The select key confirms only in genFlg 0.
						if ((app.joyTrg & _KEY_DIR_SELECT) != 0L && app.genFlg == 0)
						{
							flag = true;
						}
						// Confirming stores the answer and sets sys_save[KEY_DIR_MOVE] to 1, so
						// this screen is skipped on later starts. It then saves, applies the
						// choice through analytics_setting and enters genFlg 3.
						if (flag)
						{
							snd_req_sub(app, KEY_DIR_9, 1);
							if (app.selAsk == 0)
							{
								app.sys_save[KEY_DIR_SHARP] = 0;
							}
							else
							{
								app.sys_save[KEY_DIR_SHARP] = 1;
							}
							app.sys_save[KEY_DIR_MOVE] = 1;
							data_idx_save(app, app.sys_save, 0, 0, SYS_KEY_BUTTON_ON);
							app.genCnt = 5;
							analytics_setting(app);
							app.genFlg = 3;
						}
						else if ((app.joyTrg & 16777216L) != 0L)
						{
							UnityEngine.Application.OpenURL(this.analytics_privacy_url);
						}
						else if (app.genFlg == 2)
						{
							// In genFlg 2, the first press of key bit 1 or 8 picks answer 0 or 1
							// and hands the cursor to sel_ctrl in genFlg 0.
							if ((app.joyTrg & 1L) != 0L)
							{
								app.selAsk = 0;
								app.genFlg = 0;
							}
							else if ((app.joyTrg & 8L) != 0L)
							{
								app.selAsk = 1;
								app.genFlg = 0;
							}
							if (app.genFlg == 0)
							{
								snd_req_sub(app, KEY_DIR_8, 1);
								sel_ctrl_init(app, 0, app.selAsk, 2);
							}
						}
						else if (app.genFlg == 0)
						{
							app.selAsk = sel_ctrl(app);
						}
					}
					else if (app.genFlg == 1)
					{
						// Fade in over 5 frames: the fill byte is 255 at genCnt 5, falling to 51
						// at 1; then genFlg 2 waits for input.
						this.fillRectRGB(0, 0, 960, 640, (0 | (255 * app.genCnt / 5 & 255)) << KEY_DIR_10, 0, 1);
						app.genCnt--;
						if (app.genCnt == 0)
						{
							app.genFlg = 2;
						}
					}
					else if (app.genFlg >= 3)
					{
						// After a confirm, genFlg counts up each frame until it reaches KEY_DIR_2
						// and then drops to 0. With genCnt still 5, that leads into the fade-out
						// branch below.
						app.genFlg++;
						if (app.genFlg >= KEY_DIR_2)
						{
							app.genFlg = 0;
						}
					}
					else
					{
						// Fade out as on the greeting, then on to phase 9.
						this.fillRectRGB(0, 0, 960, 640, (0 | (255 * (5 - app.genCnt) / 5 & 255)) << KEY_DIR_10, 0, 1);
						app.genCnt--;
						if (app.genCnt == 0)
						{
							app.gamPha = 9;
						}
					}
					break;
				}
				case 9:
				{
					// Example with fade_cnt starting at -1: frame 1 raises it to 0 and draws
					// plainly. Frame 2 loads font set 128 and fills at 51, and frames 3 to 5 fill
					// at 102, 153 and 204. Frame 6 reaches 5 and moves to phase 2 without drawing.
					int draw_flg = 1;
					if (app.fade_cnt == 0)
					{
						char_font_set(app, 128);
					}
					app.fade_cnt++;
					if (app.fade_cnt >= 5)
					{
						app.gamPha = 2;
						draw_flg = 0;
					}
					if (draw_flg != 0)
					{
						init_start_draw();
						if (app.fade_cnt > 0)
						{
							this.fillRectRGB(0, 0, 960, 640, (0 | (255 * app.fade_cnt / 5 & 255)) << KEY_DIR_10, 0, 1);
						}
					}
					break;
				}
				case 2:
					// Logo set-up: the quick-save state is marked for a recheck, the logo index
					// and fade reset, and the version text built.
					game_q_save_data = -1L;
					_setSoftLabel(app, 0, string.Empty);
					app.sftKeyChg = -1;
					app.sftKeyNum = 0;
					app.logo_idx = 0;
					app.fade_cnt = 0;
					ver_str = "Ver:" + Binding.ver_str_get();
					init_start_end();
					goto case 3;
				case 3:
				{
					// Image number for each logo index, loaded into image slot 1.
					int[] array = new int[1] { 1 };
					image_ptn_set_name_png(app, "set", 1, null, -1, array[app.logo_idx], KEY_ALL_WORK_IDX);
					// Each logo starts fully covered (fade_cnt 5) for its logo_cnt_tim frames.
					app.logo_cnt = logo_cnt_tim[app.logo_idx];
					app.fade_cnt = 5;
					app.gamPha = 4;
					break;
				}
				case 4:
				{
					__setColor(app, 16777215);
					_fillRect(0, 0, 960, 640);
					clip_enable_flg = false;
					// The logo is stretched to 1136 x 640 and drawn from x -88, so it overhangs
					// the 960-wide screen by 88 on each side; clipping is off only for this draw.
					SprReqSubF(shared_data.all_img[1], -88, 0, -1, -1, -1, -1, 0, 0, 1136f / (float)Iget_image_width(1), 640f / (float)Iget_image_height(1), 0, -1, 0, 100, 100);
					clip_enable_flg = true;
					this.fillRectRGB(0, 0, 960, 640, (0 | (255 * app.fade_cnt / 5 & 255)) << KEY_DIR_10, 0, 1);
					i3d_flush(app);
					if (app.logo_cnt == 0)
					{
						// At logo_cnt 0 the phase moves to this logo's logo_pha_chg entry and the
						// index advances.
						app.gamPha = logo_pha_chg[app.logo_idx];
						app.logo_idx++;
						if (app.gamPha == 5)
						{
							// sys_save[KEY_DIR_23] counts down each time the logo ends: 0 becomes
							// 2, 2 becomes 1 and 1 becomes 0, while values above 2 are left alone.
							// The save is written only on these changes.
							if (app.sys_save[KEY_DIR_23] <= 2)
							{
								if (app.sys_save[KEY_DIR_23] == 0)
								{
									app.sys_save[KEY_DIR_23] = 2;
								}
								else
								{
									app.sys_save[KEY_DIR_23]--;
								}
								data_idx_save(app, app.sys_save, 0, 0, SYS_KEY_BUTTON_ON);
							}
							__setColor(app, 0);
							_fillRect(0, 0, 960, 640);
							app.gamPha = 5;
							app.genCnt = 0;
							string empty = string.Empty;
							if (shared_data.crack_flg != 0)
							{
								empty += "a";
							}
							// The version goes out with a one-letter suffix when
							// shared_data.crack_flg is set.
							this.analytics_send_idx(app, KEY_DIR_25, ver_str + empty, 1L);
						}
					}
					else
					{
						// On the first logo frame only, this loads battle character material and
						// one model per character up to sys_save[KEY_DIR_29]. Each model that
						// loaded gets a shadow object under "shadow" unless shadow_use_flg is set.
						if (app.logo_cnt == logo_cnt_tim[app.logo_idx])
						{
							btl_chr_material_load();
							app.def_chr_obj_num = app.sys_save[KEY_DIR_29];
							for (int chr_idx = 0; chr_idx < app.sys_save[KEY_DIR_29]; chr_idx++)
							{
								GSYS.fbx_data_read(0 + chr_idx, "cha/cha0" + chr_idx);
								if (!app.shadow_use_flg && GSYS.cobj_data_obj[0 + chr_idx] != null)
								{
									GSYS.fbx_data_read(KEY_DIR_SHARP + chr_idx, "cha/S");
									GSYS.obj_parent_set(0 + chr_idx, KEY_DIR_SHARP + chr_idx, "shadow");
								}
							}
						}
						this.sys_key_req(14, -screen_ofx, -screen_ofy, screen_width, screen_height, 1, 2);
						// A tap once the fade-in is over jumps to the last 5 frames, i.e. the fade
						// out.
						if (app.fade_cnt == 0 && (app.joyTrg & 17408L) != 0L)
						{
							app.logo_cnt = 5;
						}
						app.logo_cnt--;
						// With more than 5 frames left, fade_cnt falls toward 0; in the last 5 it
						// rises back to 5. With 90 frames, frames 1 to 5 take it from 4 down to 0,
						// and frames 86 to 90 take it from 1 to 5.
						if (app.logo_cnt < 5)
						{
							app.fade_cnt++;
						}
						else if (app.fade_cnt != 0)
						{
							app.fade_cnt--;
						}
					}
					break;
				}
				case 100:
					// Releases the news window and opens the social page straight away through
					// phase 102.
					news_window_release();
					app.gamPha = 102;
					goto case 102;
				case 101:
				{
					// Two-button prompt over background image 2, stretched to 1136 x 768 from -88,
					// -64.
					clip_enable_flg = false;
					SprReqSubF(shared_data.all_img[2], -88, -64, -1, -1, -1, -1, 0, 0, 1136f / (float)Iget_image_width(2), 768f / (float)Iget_image_height(2), 0, -1, 0, 100, 100);
					clip_enable_flg = true;
					int win_w = 700;
					int win_h = 250;
					int win_x = (960 - win_w) / 2;
					int win_y = 640 - win_h - KEY_DIR_2;
					fillRectRGB(win_x, win_y, win_w, win_h, -2147192900, 0, 1);
					__setColor(app, 2434341);
					_drawRect(win_x, win_y, win_w, win_h);
					__setColor(app, 13618653);
					_drawRect(win_x + 1, win_y + 1, win_w - 2, win_h - 2);
					__setColor(app, 7828625);
					_drawRect(win_x + 2, win_y + 2, win_w - 4, win_h - 4);
					int text_y = win_y + KEY_DIR_2;
					int line_h = KEY_DIR_16;
					__setColor(app, 16777215);
					setHutiColor(app, 0);
					drawString_sub(app, "KEMCOのFacebookページを「いいね！」して", 480, text_y, 5);
					drawString_sub(app, "最新情報やセール情報をゲット！", 480, text_y + line_h, 5);
					int btn_w = 660;
					int btn_h = 80;
					int btn_x = (960 - btn_w) / 2;
					int btn_y = win_y + 76;
					int btn_step = 90;
					for (int l = 0; l < 2; l++)
					{
						int w_cockWakuAreaNum = 1;
						if (app.selNum == l)
						{
							w_cockWakuAreaNum = 16400;
						}
						draw_win_cur_area(app, btn_x, btn_y + l * btn_step, btn_w, btn_h, w_cockWakuAreaNum, (long)(14 + l));
						__setColor(app, 16777215);
						int w_strMode = 1;
						if (app.selNum == l)
						{
							__setColor(app, 16776960);
							setHutiColor(app, 0);
							w_strMode |= 4;
						}
						if (l == 0)
						{
							drawString_sub(app, "KEMCOのFacebookページへ", 480, btn_y + l * btn_step + (btn_h - KEY_DIR_10) / 2, w_strMode);
						}
						else
						{
							drawString_sub(app, "戻る", 480, btn_y + l * btn_step + (btn_h - KEY_DIR_10) / 2, w_strMode);
						}
					}
					shared_data.key_spr_not_draw = 1;
					cock_waku_draw(app, 0);
					int decide = 0;
					// A tap on the highlighted button decides it, while a tap on the other only
					// moves the highlight. A decision sets selNum 2 (open the page, phase 102) or
					// 3 (back to the title, phase 5); soft key 1 always means back.
					if ((app.joyTrg & tap_key_get(14, 2)) != 0L)
					{
						int tapKeyIdx = get_tap_key_idx(app.joyTrg, 14, 2);
						if (tapKeyIdx == app.selNum)
						{
							decide = 1;
							if (app.selNum == 0)
							{
								app.selNum = 2;
							}
							else
							{
								app.selNum = 3;
							}
						}
						else
						{
							app.selNum = tapKeyIdx;
							snd_req_sub(app, KEY_DIR_8, 1);
						}
					}
					else if ((app.joyTrg & _KEY_DIR_SOFT1) != 0L)
					{
						decide = 1;
						app.selNum = 3;
					}
					else if ((app.joyTrg & _KEY_DIR_SELECT) != 0L)
					{
						decide = 1;
						if (app.selNum == 0)
						{
							app.selNum = 2;
						}
						else
						{
							app.selNum = 3;
						}
					}
					else
					{
						sel_ctrl(app);
					}
					if (decide != 0)
					{
						snd_req_sub(app, KEY_DIR_9, 1);
						if (app.selNum == 2)
						{
							app.gamPha = 102;
						}
						else
						{
							app.gamPha = 5;
						}
					}
					break;
				}
				case 102:
				{
					// Sets the return to phase 5 first and paints black. Then it hands
					// jump_web_page2 two addresses, chosen by this.japan.
					app.gamPha = 5;
					__setColor(app, 0);
					_fillRect(0, 0, 960, 640);
					string url;
					string url2;
					if (this.japan)
					{
						url = "fb://profile/000000000000001";
						url2 = "https://social.example/publisher.japan";
					}
					else
					{
						url = "fb://profile/000000000000002";
						url2 = "https://social.example/publisher.global";
					}
					this.jump_web_page2(url, url2);
					break;
				}
				case 106:
					// Releases news window 2 and starts the contact request. The title loop then
					// runs with input discarded for 8 frames.
					news_window_release2();
					app.gamPha = 107;
					goto case 107;
				case 107:
					app.gamPha = 7;
					otoiawase_wait = 8;
					otoiawase_req();
					goto case 7;
				case 5:
					// Title set-up. After a map session (map_op_del_flg), points used in battle
					// are added to kakin_hensu and saved, and shared images are loaded again.
					if (app.map_op_del_flg)
					{
						if (app.btl_shouhi_agp_num != 0)
						{
							sint_add(app, app.kakin_hensu, 0, app.btl_shouhi_agp_num);
							data_idx_save_short(app, app.kakin_hensu, 6, 0, app.kakin_hensu.Length);
							kakin_point_update(app);
							app.btl_shouhi_agp_num = 0;
						}
						image_ptn_set_name_png(app, "set1", KEY_DIR_25, null, -1, KEY_DIR_11, KEY_ALL_WORK_IDX);
						image_ptn_set_name_png(app, "set", KEY_DIR_30, sys01_ptn, 320, 5, KEY_ALL_WORK_IDX);
						menu_bup_img_reset(app);
						app_image_load();
						app.map_op_del_flg = false;
					}
					game_q_save_data = -1L;
					// Reloads kakin_hensu from save area 6, with a byte length of twice the
					// element count.
					data_idx_load_short(app, app.kakin_hensu, 6, app.kakin_hensu.Length * 2);
					shared_data.sys_window_flg = 4;
					app.joy_wait = 6L;
					app.joyTrg = 0L;
					app.selOpt = 0;
					app.selOptSta = 0;
					// Stops sound and frees the map, battle, event and voice resources left from
					// play.
					snd_stop(app, 0);
					snd_stop(app, 1);
					delete_eve_field_map_tbl(app);
					ctl_img_free(app);
					btl_chr_img_init(app);
					map_chr_img_free(app);
					btl_voi_all_release();
					GSYS.game_btl_flg = false;
					app.fldNum = -1;
					app.plaNum = -1;
					app.startGameTime = (app.suspendTime = 0L);
					app.cur_col = 0;
					app.clr_save_flg = 0;
					if (icade_btn_data_init_chk())
					{
						icade_btn_data_init();
					}
					icade_joy_data_work_set();
					// Needs 307200 bytes (300 KiB) free; otherwise err_code 2 ends the frame.
					if (check_free_size(app, 307200) == 0)
					{
						shared_data.err_code = 2;
						return;
					}
					app.keep_data_chk_start = 0;
					// Title images go into slots 1, 2, 9, 3 and 10. Continue and the mode select
					// delete exactly these slots before leaving the title.
					image_ptn_set_name_png(app, "set", 1, title_new_ptn, 349, 0, KEY_ALL_WORK_IDX);
					image_ptn_set_name_png(app, "set", 2, null, -1, 3, KEY_ALL_WORK_IDX);
					image_ptn_set_name_png(app, "set", 9, kumo03_ptn, 354, 7, KEY_ALL_WORK_IDX);
					image_ptn_set_name_png(app, "set", 3, null, -1, 10, KEY_ALL_WORK_IDX);
					image_ptn_set_name_png(app, "set", 10, null, -1, 8, KEY_ALL_WORK_IDX);
					app.title_bg_cnt = 0;
					app.title_bg_cnt2 = 0;
					app.title_bg_add = 32767;
					app.title_bg_add_hugo = 1;
					draw_title_init(app);
					app.logo_cnt = 0;
					// logo_cnt 0 makes the title wait for a press before showing its buttons, and
					// fade_cnt 5 fades it in.
					app.fade_cnt = 5;
					for (int layer = 1; layer < 7; layer++)
					{
						layer_zoom[layer] = 1f;
					}
					app.bk_layer_zoom = 0f;
					app.game_load_flg = 0;
					app.kakin_shop_flg = 0;
					app.review_flg = 0;
					app.kakin_jump_flg = 0;
					menu_ret_cancel_flg = 0;
					chr_draw_scale_half_flg = 0;
					back_enable_flg = 1;
					cock_half_wait_init(app);
					// Forces a collection and waits for finalisers after the frees above.
					GC.Collect();
					GC.WaitForPendingFinalizers();
					app.now_loading_type = 0;
					app.menu_pos_add_x = 0;
					app.menu_pos_spd_x = 0;
					app.soft_key_ret_hide = 0;
					app.zukan_jump_flg = 0;
					app.kakin_gatya_flg = 0;
					menu_work_init();
					app.tougijyou_next_flg = 0;
					app.zenmetu_bonus_item_cnt = 0;
					app.symbol_enc_bonus_mode = -1;
					goto case 6;
				case 6:
				{
					// Title menu: decides which buttons are live and where the cursor starts.
					game_q_save_flg = 1L;
					game_q_save_data = -1L;
					int roll_pos = 0;
					int sel_init = 0;
					app.ttlDsp = 0;
					app.worpWalk = 0;
					app.mini_map_wait = 0;
					app.mini_map_pos = 255;
					int has_save = 0;
					save_item_make(app);
					// Any of the 5 save slots with a nonzero first value enables Load Game (ttlDsp
					// 1) and puts the cursor on it.
					for (int slot = 0; slot < 5; slot++)
					{
						if (app.sav_tmp_dat[slot][0] != 0)
						{
							has_save = 1;
							break;
						}
					}
					if (has_save != 0)
					{
						app.ttlDsp = 1;
						sel_init = 2;
						roll_pos = 2;
					}
					sel_ctrl_init(app, 0, sel_init, 6);
					// A quick save overrides that and puts the cursor on Continue.
					if (quick_save_chk(app) != 0)
					{
						app.selNum = 1;
						roll_pos = 1;
					}
					if (app.sys_save[101] != 0)
					{
						icade_active = true;
					}
					else
					{
						icade_active = false;
					}
					icade_key_csr_init();
					app.endFlg = 0;
					app.genFlg = 0;
					app.genCnt = 0;
					app.sftKeyChg = 0;
					app.sftKeyChg2 = 0;
					app.taiken_save_flg = 0;
					app.efe_wait_pha = 0;
					app.efe_wait_worp_x = -1;
					app.debComIdx = 0;
					app.bk_bgm = 0;
					app.bk_gamPha = 6;
					app.gamPha = 7;
					app.keep_data_chk_start = 0;
					shared_data.sys_window_flg = KEY_DIR_2;
					shared_data.key_spr_not_draw = 1;
					app.menu_act_time = 0;
					gctrl_game_init(app);
					app.review_flg = 0;
					movie_loop_cnt = UnityEngine.Time.realtimeSinceStartup;
					app.mnuFlg = 0;
					app.efe_end_next_pha = 0;
					if (quick_save_chk(app) != 0)
					{
						// The drum list holds entries 0 to 6 with a quick save, and 0 and 2 to 6
						// without one. A set crack_flg drops the last entry.
						for (int j2 = 0; j2 < 7; j2++)
						{
							app.have_item_list[j2] = (short)j2;
						}
						app.have_item_list_max = 7;
						if (shared_data.crack_flg != 0)
						{
							app.have_item_list_max--;
						}
					}
					else
					{
						app.have_item_list[0] = 0;
						app.have_item_list[1] = 2;
						app.have_item_list[2] = 3;
						app.have_item_list[3] = 4;
						app.have_item_list[4] = 5;
						app.have_item_list[5] = 6;
						app.have_item_list_max = 6;
						// roll_pos ends as 1 with a quick save or any save slot, 0 otherwise, and
						// dram_roll_init receives it minus 2: -1 or -2.
						if (roll_pos != 0)
						{
							roll_pos = 1;
						}
						if (shared_data.crack_flg != 0)
						{
							app.have_item_list_max--;
						}
					}
					app.itemIdxSta = 0;
					app.itemIdx = 0;
					dram_roll_init(0, 1, 300, 262, app.have_item_list, null, null, 300, 60, app.have_item_list_max, 5, roll_pos - 2, 2);
					daily_bonus_flg = 0;
					goto case 7;
				}
				case 7:
				{
					// Rechecks the quick save once after any phase that set it to -1.
					if (game_q_save_data == -1)
					{
						game_q_save_data = 0L;
						if (quick_save_chk(app) != 0)
						{
							game_q_save_data = 1L;
						}
					}
					shared_data.enable_vol = 1;
					app.ttl_btl_flg = false;
					app.title_jump = (app.btl_jump = 0);
					app.kakin_jump_flg = 0;
					app.sync_time = 90;
					bgm_req(app, 0);
					// selNum passes through icade_key_csr_get every frame before the buttons are
					// drawn with it.
					app.selNum = icade_key_csr_get(app.selNum);
					__setColor(app, 786487);
					draw_title(app);
					i3d_flush(app);
					__setColor(app, 16776960);
					setHutiColor(app, 0);
					int skip_input = 0;
					// At logo_cnt -1 the buttons are shown. Before that, the whole screen is touch
					// key 10 and a select press reveals them; skip_input keeps that press from
					// also picking a button.
					if (app.logo_cnt == -1)
					{
						// Without crack_flg the lower row has four buttons including Review; with
						// it there are three, spaced wider.
						if (shared_data.crack_flg == 0)
						{
							draw_ptn_key(app, "ヘルプ", KEY_DIR_18, 514, KEY_DIR_1, 4, app.selNum);
							draw_ptn_key(app, "オプション", 264, 514, KEY_DIR_3, 3, app.selNum);
							draw_ptn_key(app, "レビュー", 496, 514, KEY_DIR_5, 5, app.selNum);
							draw_ptn_key(app, "バトル", 728, 514, KEY_DIR_6, 6, app.selNum);
						}
						else
						{
							draw_ptn_key(app, "ヘルプ", KEY_DIR_18, 515, KEY_DIR_1, 4, app.selNum);
							draw_ptn_key(app, "オプション", 347, 515, KEY_DIR_3, 3, app.selNum);
							draw_ptn_key(app, "バトル", 662, 515, KEY_DIR_6, 6, app.selNum);
						}
						// Continue is greyed and untouchable without a quick save, and Load Game
						// without any save slot.
						draw_ptn_key2(app, "コンティニュー", KEY_DIR_18, 395, KEY_DIR_12, 1, app.selNum, (game_q_save_data != 0L) ? 0 : 1);
						draw_ptn_key(app, "ニューゲーム", 347, 395, 14, 0, app.selNum);
						draw_ptn_key2(app, "ロードゲーム", 662, 395, KEY_DIR_2, 2, app.selNum, (app.ttlDsp != 0) ? 0 : 1);
						if (app.fade_cnt == 0)
						{
							news_window_ctrl();
						}
						// Contact box at the top right. It is highlighted when the cursor is on
						// number 7 and sys_save[KEY_DIR_17] is nonzero.
						if (otoiawase_wait == 0)
						{
							int box_w = 220;
							int box_h = KEY_DIR_26;
							int box_x = screen_ofx + (960 - (box_w + 4 + KEY_DIR_1));
							int box_y = 2 - screen_ofy;
							int waku_mode = KEY_DIR_2;
							int arg_velX_ = 0;
							__setColor(app, 16777215);
							setShadowColor(app, 0);
							if (app.selNum == 7 && app.sys_save[KEY_DIR_17] != 0)
							{
								waku_mode = 16400;
								arg_velX_ = 4;
								__setColor(app, 16776960);
							}
							sys_key_req_num_tag(7, 1);
							draw_win_cur_area(app, box_x, box_y, box_w, box_h, waku_mode, arg_velX_, 100, KEY_LADDER);
							setFont(0, KEY_DIR_4);
							drawString_sub(app, "攻略／お問い合わせ", box_x + box_w / 2, box_y + (box_h - font_size) / 2 - 2, 9);
							setFont(0, KEY_DIR_10);
						}
						else
						{
							otoiawase_wait--;
							app.joyTrg = 0L;
						}
						// Icon at the top left, with touch key KEY_DIR_11 and cursor number 8.
						// When it is selected, its alpha follows icade_col_par_get.
						int icon_x = KEY_DIR_5 - screen_ofx;
						int icon_y = 2 - screen_ofy;
						__setColor(app, 16777215);
						setShadowColor(app, 0);
						int icon_alpha = 100;
						if (app.selNum == 8 && app.sys_save[KEY_DIR_17] != 0)
						{
							icon_alpha = icade_col_par_get();
							__setColor(app, 16776960);
						}
						sys_key_req_num_tag(8, 1);
						SprReqSub(shared_data.all_img[10], icon_x, icon_y, -1, -1, -1, -1, 0, 0, 100, 100, 0, -1, 0, 100, icon_alpha);
						sys_key_req(KEY_DIR_11, icon_x, icon_y, 150, KEY_DIR_ANA_ALL, 1, 2);
					}
					else
					{
						skip_input = 1;
						this.sys_key_req(10, -screen_ofx, -screen_ofy, screen_width, screen_height, 1, 2);
						if ((app.joyTrg & _KEY_DIR_SELECT) != 0L)
						{
							app.logo_cnt = -1;
						}
					}
					bool key_done = false;
					// A choice is taken only with no menu animation running and no daily bonus
					// pending. It needs either endFlg, which forces the current choice, or a press
					// in mask 69189632 after the fade that is not the press that revealed the
					// buttons.
					if (app.menu_act_time == 0 && (app.endFlg != 0 || ((app.joyTrg & 69189632L) != 0L && app.fade_cnt == 0 && skip_input == 0)) && daily_bonus_flg == 0)
					{
						key_done = true;
						// sel_res 0 starts the choice, 1 only moves the cursor and 2 refuses
						// (nothing to continue or load). Pressing the button already selected
						// leaves 0; a different one gives 1.
						int sel_res = 0;
						if ((app.joyTrg & _KEY_DIR_0) != 0L)
						{
							if (app.selNum != 0)
							{
								app.selNum = 0;
								shared_data._selNum = 0;
								sel_res = 1;
							}
						}
						else if ((app.joyTrg & _KEY_DIR_1) != 0L)
						{
							if (app.selNum != 4)
							{
								app.selNum = 4;
								shared_data._selNum = 4;
								sel_res = 1;
							}
						}
						else if ((app.joyTrg & _KEY_DIR_2) != 0L)
						{
							if (app.selNum != 2)
							{
								app.selNum = 2;
								shared_data._selNum = 2;
								sel_res = 1;
							}
							if (app.ttlDsp == 0)
							{
								sel_res = 2;
							}
						}
						else if ((app.joyTrg & _KEY_DIR_3) != 0L)
						{
							if (app.selNum != 3)
							{
								app.selNum = 3;
								shared_data._selNum = 3;
								sel_res = 1;
							}
						}
						else if ((app.joyTrg & _KEY_DIR_5) != 0L)
						{
							if (app.selNum != 5)
							{
								app.selNum = 5;
								shared_data._selNum = 5;
								sel_res = 1;
							}
						}
						else if ((app.joyTrg & _KEY_DIR_6) != 0L)
						{
							if (app.selNum != 6)
							{
								app.selNum = 6;
								shared_data._selNum = 6;
								sel_res = 1;
							}
						}
						else if ((app.joyTrg & 0x4000000L) != 0L)
						{
							if (app.selNum != 1)
							{
								app.selNum = 1;
								shared_data._selNum = 1;
								sel_res = 1;
							}
							if (game_q_save_data == 0L)
							{
								sel_res = 2;
							}
						}
						// In touch mode a move counts as a start, so one tap on any live button
						// acts at once.
						if (touch_mode != 0 && sel_res == 1)
						{
							sel_res = 0;
						}
						// Starting a choice clears both soft labels, blocks input for 2 frames and
						// resets continue and warp state.
						if (sel_res == 0)
						{
							news_window_release();
							_setSoftLabel(app, 1, string.Empty);
							app.sftKeyChg2 = -1;
							app.sftKeyNum2 = 0;
							_setSoftLabel(app, 0, string.Empty);
							app.sftKeyChg = -1;
							app.sftKeyNum = 0;
							app.joy_wait = 2L;
							snd_req_sub(app, KEY_DIR_9, 1);
							app.continue_flg = 0;
							app.con_mst_flg = 0;
							app.worpFlg = 0;
							app.efe_draw_flg = 0;
							switch (app.selNum)
							{
							case 1:
								// Continue frees the title's image slots, loads the quick save and
								// returns before the end-of-frame soft-key steps.
								bgm_stop(app);
								snd_stop(app, 0);
								image_delete(app, 1);
								image_delete(app, 2);
								image_delete(app, 9);
								image_delete(app, 3);
								image_delete(app, 10);
								game_load(app, 3);
								app.not_flip_cnt = 2;
								return;
							case 3:
								app.sftKeyChg = 0;
								app.selOpt = 0;
								app.selOptSta = 0;
								app.gamPha = KEY_DIR_3;
								app.selMnu = 8;
								app.title_jump = 1;
								app.selGrp = (app.selSys = 4);
								break;
							case 4:
								app.help_sub_idx = 0;
								app.help_idx = 0;
								app.help_idx_sta = 0;
								app.sftKeyChg = 0;
								app.selMnu = 8;
								app.gamPha = 14;
								app.title_jump = 1;
								app.selGrp = (app.selSys = 3);
								break;
							case 2:
								app.gamPha = KEY_DIR_6;
								app.selMnu = 8;
								app.title_jump = 1;
								app.selGrp = (app.selSys = 1);
								break;
							case 5:
								app.gamPha = 80;
								app.title_jump = 1;
								break;
							case 6:
								app.gamPha = 82;
								app.selMnu = 8;
								app.title_jump = 1;
								app.selGrp = (app.selSys = 1);
								break;
							default:
								// The default covers New Game (selNum 0) and leads on to the mode
								// select.
								app.gamPha = 57;
								app.sftKeyChg = 3;
								icade_key_csr_init();
								sel_ctrl_init(app, 1, 1, 2);
								app.genFlg = 0;
								break;
							}
						}
						else if (sel_res == 1)
						{
							snd_req_sub(app, KEY_DIR_8, 1);
						}
					}
					if (!key_done)
					{
						// With no choice this frame, a press on the contact box, or select while
						// on it, goes to phase 106. The icon does the same for phase 100.
						if (app.fade_cnt == 0)
						{
							if (app.gamPha == 7)
							{
								if ((app.joyTrg & 16777216L) != 0L || (app.selNum == 7 && (app.joyTrg & _KEY_DIR_SELECT) != 0L && daily_bonus_flg == 0))
								{
									snd_req_sub(app, KEY_DIR_9, 1);
									app.gamPha = 106;
								}
								else if ((app.joyTrg & 33554432L) != 0L || (app.selNum == 8 && (app.joyTrg & _KEY_DIR_SELECT) != 0L && daily_bonus_flg == 0))
								{
									snd_req_sub(app, KEY_DIR_9, 1);
									app.gamPha = 100;
								}
							}
							snd_on_off_chk(app);
						}
						if (app.fade_cnt != 0)
						{
							// A positive fade_cnt counts down to 0 with the fill byte at 255 *
							// fade_cnt / 5, e.g. 255 at 5 and 51 at 1. A negative one counts up
							// using 255 * (5 + fade_cnt) / 5 and is set to 9999 on reaching 0.
							if (app.fade_cnt > 0)
							{
								str_canvas_flush();
								this.fillRectRGB(0, 0, 960, 640, (0 | (255 * app.fade_cnt / 5 & 255)) << KEY_DIR_10, 0, 1);
								i3d_flush(app);
								app.fade_cnt--;
							}
							else
							{
								str_canvas_flush();
								this.fillRectRGB(0, 0, 960, 640, (0 | (255 * (5 + app.fade_cnt) / 5 & 255)) << KEY_DIR_10, 0, 1);
								i3d_flush(app);
								app.fade_cnt++;
								if (app.fade_cnt == 0)
								{
									app.fade_cnt = 9999;
								}
							}
						}
					}
					// After returning from a sub-menu, menu_act_time runs the dimming back out
					// over the title.
					if (app.menu_act_time != 0)
					{
						title_menu_back(app);
						title_menu_back_end(app);
					}
					break;
				}
				case 57:
				{
					// Mode select offers buttons 0 and 2 (touch keys 14 and KEY_DIR_2) above a
					// text panel at the bottom.
					bgm_req(app, 0);
					app.selNum = icade_key_csr_get(app.selNum);
					__setColor(app, 786487);
					draw_title(app);
					draw_ptn_key_sub(app, "さくさく", 142, 385, 202, 72, 14, 0, app.selNum, 0);
					draw_ptn_key_sub(app, "じっくり", 592, 385, 202, 72, KEY_DIR_2, 2, app.selNum, 0);
					fillRectRGB(-screen_ofx, 480 + screen_ofy, screen_width, 160, -872415232, -1, 1);
					__setColor(app, 16774950);
					drawStringCenter("ゲームモードを選択してください。", 480, 490 + screen_ofy);
					__setColor(app, 16777215);
					drawStringCenter("さくさく: 敵の難易度は低めなので、ＲＰＧ初心者におすすめ！", 480, 535 + screen_ofy);
					__setColor(app, 16746649);
					drawStringCenter("じっくり: 敵は強くヒトクセ有り！\u3000戦闘をジックリ、プレイ！", 480, 580 + screen_ofy);
					// Runs on a press in mask 0x3C000, or on any frame while genFlg is set. The
					// first confirm only plays the sound and sets genFlg 1; the game starts on the
					// next frame.
					if ((app.joyTrg & 0x3C000L) != 0L || app.genFlg != 0)
					{
						int sel_res = 0;
						if (app.genFlg == 0)
						{
							if ((app.joyTrg & _KEY_DIR_0) != 0L)
							{
								if (app.selNum != 0)
								{
									app.selNum = 0;
									shared_data._selNum = 0;
									sel_res = 1;
								}
							}
							else if ((app.joyTrg & _KEY_DIR_2) != 0L && app.selNum != 2)
							{
								app.selNum = 2;
								shared_data._selNum = 2;
								sel_res = 1;
							}
							if (touch_mode != 0 && sel_res == 1)
							{
								sel_res = 0;
							}
						}
						if (sel_res == 0)
						{
							if (app.genFlg == 0)
							{
								snd_req_sub(app, KEY_DIR_9, 1);
								app.genFlg = 1;
								app.sftKeyChg = 0;
							}
							else
							{
								snd_stop(app, 0);
								image_delete(app, 1);
								app.sync_time = KEY_DIR_ALL;
								image_delete(app, 2);
								image_delete(app, 9);
								image_delete(app, 3);
								image_delete(app, 10);
								__setColor(app, 0);
								_fillRect(0, 0, 960, 640);
								game_data_init(app);
								// The chosen index, 0 or 2, is kept in scr_flg[140] and saved in
								// sys_save[KEY_DIR_11].
								app.scr_flg[140] = (sbyte)app.selNum;
								app.sys_save[KEY_DIR_11] = app.scr_flg[140];
								data_idx_save(app, app.sys_save, 0, 0, SYS_KEY_BUTTON_ON);
								analytics_gameLV_change(app, app.selNum, 0, 0);
								app.map_name_idx = app.scr_hensu[260];
								app.map_name_cancel = 0;
								app.battle_flg = false;
								app.jskl_set_flg = false;
								app.sftKeyChg = 0;
								// The prologue begins at proPha 1, and game time starts counting
								// now.
								app.gamPha = KEY_DIR_29;
								prologue_img_set(app, 0);
								app.pro_fill_ht = 320;
								app.proPha = 1;
								app.genCnt = 0;
								app.genFlg = 0;
								app.image_ptn[1] = get_ply_ptn(app, app.scr_hensu[269]);
								app.startGameTime = currentTimeMillis();
								app.suspendTime = 0L;
								msg_rireki_init(app);
							}
						}
						else if (sel_res == 1)
						{
							snd_req_sub(app, KEY_DIR_8, 1);
						}
					}
					else if ((app.joyTrg & _KEY_DIR_SOFT1) != 0L)
					{
						// Soft key 1 goes back to phase 6, which rebuilds the title menu.
						snd_req_sub(app, KEY_DIR_9, 1);
						app.gamPha = 6;
						app.sftKeyChg = 0;
					}
					cock_waku_draw(app, 0);
					break;
				}
				case 42:
					// Prologue entry at proPha 1.
					app.gamPha = KEY_DIR_29;
					app.proPha = 1;
					goto case 43;
				case 43:
				{
					// draw_pos_bai_flg is forced to 0 while the prologue draws and restored
					// afterwards.
					int saved_bai = draw_pos_bai_flg;
					draw_pos_bai_flg = 0;
					snd_on_off_chk(app);
					__setColor(app, 788026);
					_fillRect(0, 0, 960, 640);
					this.sys_key_req(10, -screen_ofx, -screen_ofy, screen_width, screen_height, 1, 2);
					// Time base: genCnt grows by 1 a frame, by KEY_DIR_2 while select is held, and
					// by 1 more in proPha 6. Stage 3 uses genCnt / 2 and stage 6 uses genCnt
					// itself.
					if ((app.joy & _KEY_DIR_SELECT) != 0L || (app.joyPad & _KEY_DIR_SELECT) != 0L)
					{
						app.genCnt += KEY_DIR_2;
					}
					else
					{
						app.genCnt++;
						if (app.proPha == 6)
						{
							app.genCnt++;
						}
					}
					switch (app.proPha)
					{
					case 1:
						bgm_req(app, 0);
						app.proPha = 2;
						goto case 2;
					case 2:
						// Text starts at pro_str_idx -9, so the first line enters at the bottom of
						// the 9-line view.
						app.genCnt = 0;
						app.pro_str_idx = -9;
						app.proPha = 3;
						goto case 3;
					case 3:
					{
						int img_time;
						int alpha;
						int pos_x;
						int pos_y;
						__setColor(app, 16777215);
						// When time reaches the next row's start, the current picture becomes the
						// old one and the row becomes current, or none for -1. Both are drawn, so
						// one can fade out while the next fades in.
						if (app.pro_img_pha_idx < prologue_img_tbl[0].Length)
						{
							if (app.genCnt / 2 >= prologue_img_tbl[0][app.pro_img_pha_idx][1])
							{
								app.pro_img_old_idx = app.pro_img_idx;
								if (prologue_img_tbl[0][app.pro_img_pha_idx][0] != -1)
								{
									app.pro_img_idx = app.pro_img_pha_idx;
									app.pro_img_pha_idx++;
								}
								else
								{
									app.pro_img_idx = -1;
									app.pro_img_pha_idx++;
								}
							}
							// Only picture indices below KEY_DIR_1 are drawn; the pictures sit in
							// all_img from slot 60.
							if (app.pro_img_old_idx >= 0 && app.pro_img_old_idx < KEY_DIR_1)
							{
								// Alpha by img_time: 3 per unit for the first KEY_DIR_19 units,
								// 100 in the middle, and falling 3 per unit over the last
								// KEY_DIR_19. For example, img_time 10 gives 30 when it is under
								// KEY_DIR_19.
								img_time = app.genCnt / 2 - prologue_img_tbl[0][app.pro_img_old_idx][1];
								if (img_time < prologue_img_tbl[0][app.pro_img_old_idx][2])
								{
									alpha = 100;
									if (img_time < KEY_DIR_19)
									{
										alpha = img_time * 3;
									}
									else if (img_time > prologue_img_tbl[0][app.pro_img_old_idx][2] - KEY_DIR_19)
									{
										alpha -= (img_time - (prologue_img_tbl[0][app.pro_img_old_idx][2] - KEY_DIR_19)) * 3;
									}
									if (alpha > 0)
									{
										// Flag 0 draws full screen, 1136 x 768 centred on the
										// row's point; any other value draws at the picture's own
										// size centred there.
										if (prologue_img_tbl[0][app.pro_img_old_idx][5] == 0)
										{
											pos_x = prologue_img_tbl[0][app.pro_img_old_idx][3] - 568;
											pos_y = prologue_img_tbl[0][app.pro_img_old_idx][4] - 384;
											SprReqSubF(shared_data.all_img[60 + app.pro_img_old_idx], pos_x, pos_y, -1, -1, -1, -1, 0, 0, 1136f / (float)Iget_image_width(60 + app.pro_img_old_idx), 768f / (float)Iget_image_height(60 + app.pro_img_old_idx), 0, -1, 0, alpha, 100);
										}
										else
										{
											pos_x = prologue_img_tbl[0][app.pro_img_old_idx][3] - Iget_image_width(60 + app.pro_img_old_idx) / 2;
											pos_y = prologue_img_tbl[0][app.pro_img_old_idx][4] - Iget_image_height(60 + app.pro_img_old_idx) / 2;
											SprReqSub(shared_data.all_img[60 + app.pro_img_old_idx], pos_x, pos_y, -1, -1, -1, -1, 0, 0, 100, 100, 0, -1, 0, alpha, 100);
										}
									}
								}
							}
							if (app.pro_img_idx >= 0 && app.pro_img_idx < KEY_DIR_1)
							{
								img_time = app.genCnt / 2 - prologue_img_tbl[0][app.pro_img_idx][1];
								if (img_time < prologue_img_tbl[0][app.pro_img_idx][2])
								{
									alpha = 100;
									if (img_time < KEY_DIR_19)
									{
										alpha = img_time * 3;
									}
									else if (img_time > prologue_img_tbl[0][app.pro_img_idx][2] - KEY_DIR_19)
									{
										alpha -= (img_time - (prologue_img_tbl[0][app.pro_img_idx][2] - KEY_DIR_19)) * 3;
									}
									if (alpha > 0)
									{
										if (prologue_img_tbl[0][app.pro_img_idx][5] == 0)
										{
											pos_x = prologue_img_tbl[0][app.pro_img_idx][3] - 568;
											pos_y = prologue_img_tbl[0][app.pro_img_idx][4] - 384;
											SprReqSubF(shared_data.all_img[60 + app.pro_img_idx], pos_x, pos_y, -1, -1, -1, -1, 0, 0, 1136f / (float)Iget_image_width(60 + app.pro_img_idx), 768f / (float)Iget_image_height(60 + app.pro_img_idx), 0, -1, 0, alpha, 100);
										}
										else
										{
											pos_x = prologue_img_tbl[0][app.pro_img_idx][3] - Iget_image_width(60 + app.pro_img_idx) / 2;
											pos_y = prologue_img_tbl[0][app.pro_img_idx][4] - Iget_image_height(60 + app.pro_img_idx) / 2;
											SprReqSub(shared_data.all_img[60 + app.pro_img_idx], pos_x, pos_y, -1, -1, -1, -1, 0, 0, 100, 100, 0, -1, 0, alpha, 100);
										}
									}
								}
							}
						}
						else if (app.pro_img_old_idx >= 0)
						{
							// After the last row, only the outgoing picture keeps fading.
							img_time = app.genCnt / 2 - prologue_img_tbl[0][app.pro_img_old_idx][1];
							if (img_time < prologue_img_tbl[0][app.pro_img_old_idx][2])
							{
								alpha = 100;
								if (img_time < KEY_DIR_19)
								{
									alpha = img_time * 3;
								}
								else if (img_time > prologue_img_tbl[0][app.pro_img_old_idx][2] - KEY_DIR_19)
								{
									alpha -= (img_time - (prologue_img_tbl[0][app.pro_img_old_idx][2] - KEY_DIR_19)) * 3;
								}
								if (alpha > 0)
								{
									if (prologue_img_tbl[0][app.pro_img_old_idx][5] == 0)
									{
										pos_x = prologue_img_tbl[0][app.pro_img_old_idx][3] - 568;
										pos_y = prologue_img_tbl[0][app.pro_img_old_idx][4] - 384;
										SprReqSubF(shared_data.all_img[60 + app.pro_img_old_idx], pos_x, pos_y, -1, -1, -1, -1, 0, 0, 1136f / (float)Iget_image_width(60 + app.pro_img_old_idx), 768f / (float)Iget_image_height(60 + app.pro_img_old_idx), 0, -1, 0, alpha, 100);
									}
									else
									{
										pos_x = prologue_img_tbl[0][app.pro_img_old_idx][3] - Iget_image_width(60 + app.pro_img_old_idx) / 2;
										pos_y = prologue_img_tbl[0][app.pro_img_old_idx][4] - Iget_image_height(60 + app.pro_img_old_idx) / 2;
										SprReqSub(shared_data.all_img[60 + app.pro_img_old_idx], pos_x, pos_y, -1, -1, -1, -1, 0, 0, 100, 100, 0, -1, 0, alpha, 100);
									}
								}
							}
						}
						setClipPush();
						// Text is clipped to y 115 through 543.
						setClip(0, 115, 960, 429);
						__setColor(app, 16777215);
						setHutiColor(app, 0);
						// A new line enters every KEY_DIR_12 units: pro_str_idx -9 becomes -8 at
						// time KEY_DIR_12 and -7 at twice that.
						if (app.genCnt / 2 >= (app.pro_str_idx + 10) * KEY_DIR_12)
						{
							app.pro_str_idx++;
						}
						if (this.japan)
						{
							for (int m = 0; m < 9; m++)
							{
								if (m + app.pro_str_idx >= 0 && m + app.pro_str_idx < this.prologue_str.Length)
								{
									// Line m sits m * KEY_DIR_12 below USER_KEY_BUTTON_MAX, less
									// the time's remainder, all doubled. As the remainder wraps,
									// pro_str_idx steps, so the text scrolls without a jump.
									drawString_sub(app, this.prologue_str[m + app.pro_str_idx], 480, (USER_KEY_BUTTON_MAX + m * KEY_DIR_12 - app.genCnt / 2 % KEY_DIR_12) * 2, 1);
								}
							}
						}
						else
						{
							for (int n = 0; n < 9; n++)
							{
								if (n + app.pro_str_idx >= 0 && n + app.pro_str_idx < this.e_prologue_str.Length)
								{
									drawString_sub(app, this.e_prologue_str[n + app.pro_str_idx], 480, (USER_KEY_BUTTON_MAX + n * KEY_DIR_12 - app.genCnt / 2 % KEY_DIR_12) * 2, 1);
								}
							}
						}
						setClipPop();
						// Ends KEY_DIR_16 units after the last line has moved 8 more line steps,
						// then starts effect 14 and waits for it in stage 4.
						if ((this.japan && app.genCnt / 2 > (this.prologue_str.Length + 8) * KEY_DIR_12 + KEY_DIR_16) || (!this.japan && app.genCnt / 2 > (this.e_prologue_str.Length + 8) * KEY_DIR_12 + KEY_DIR_16))
						{
							app.proPha = 4;
							this.efe_set(app, 14, 10, 2, 0, 0);
						}
						break;
					}
					case 4:
						this.disp_efe_ctrl(app);
						// When the effect finishes (bit 128), the prologue moves to phase 11,
						// which loads the map.
						if ((app.efe_draw_flg & 128) != 0)
						{
							__setColor(app, 0);
							_fillRect(0, 0, 960, 640);
							image_delete(app, 1);
							app.gamPha = 11;
							app.efe_draw_flg = 0;
							snd_stop(app, 0);
							app.sftKeyChg = 0;
						}
						else
						{
							this.efe_draw(app);
						}
						break;
					case 0:
						// Second prologue: BGM 8 and a KEY_DIR_SC_DN effect over background image
						// 1, then prologue2_str scrolls in stage 6.
						bgm_req(app, 8);
						app.proPha = 5;
						app.pro_fill_ht = KEY_DIR_26;
						this.efe_set(app, KEY_DIR_SC_DN, 10, 0, 0, 0);
						goto case 5;
					case 5:
						SprReqSubF(shared_data.all_img[1], -88, -64, -1, -1, -1, -1, 0, 0, 1136f / (float)Iget_image_width(1), 768f / (float)Iget_image_height(1), 0, -1, 0, 100, 100);
						this.disp_efe_ctrl(app);
						if ((app.efe_draw_flg & 128) != 0)
						{
							app.genCnt = 0;
							app.pro_str_idx = -9;
							app.proPha = 6;
						}
						else
						{
							this.efe_draw(app);
						}
						break;
					case 6:
						SprReqSubF(shared_data.all_img[1], -88, -64, -1, -1, -1, -1, 0, 0, 1136f / (float)Iget_image_width(1), 768f / (float)Iget_image_height(1), 0, -1, 0, 100, 100);
						setClipPush();
						setClip(0, 115, 960, 429);
						if (app.genCnt >= (app.pro_str_idx + 10) * KEY_DIR_12)
						{
							app.pro_str_idx++;
						}
						for (int line = 0; line < 9; line++)
						{
							if (line + app.pro_str_idx >= 0 && line + app.pro_str_idx < this.prologue2_str.Length)
							{
								// Each row's first cell picks the line colour from col_tbl.
								int col_idx = int.Parse(this.prologue2_str[line + app.pro_str_idx][0]);
								__setColor(app, this.col_tbl[col_idx]);
								drawString_sub(app, this.prologue2_str[line + app.pro_str_idx][1], 480, (USER_KEY_BUTTON_MAX + line * KEY_DIR_12 - app.genCnt % KEY_DIR_12) * 2, 1);
							}
						}
						setClipPop();
						if (app.genCnt > (this.prologue2_str.Length + 8) * KEY_DIR_12 + KEY_DIR_16)
						{
							app.proPha = 7;
							this.efe_set(app, 14, 10, 0, 0, 0);
						}
						break;
					case 7:
						SprReqSubF(shared_data.all_img[1], -88, -64, -1, -1, -1, -1, 0, 0, 1136f / (float)Iget_image_width(1), 768f / (float)Iget_image_height(1), 0, -1, 0, 100, 100);
						this.disp_efe_ctrl(app);
						if ((app.efe_draw_flg & 128) != 0)
						{
							__setColor(app, 0);
							_fillRect(0, 0, 960, 640);
							image_delete(app, 1);
							// After the second prologue the game returns to title set-up, phase 5.
							app.gamPha = 5;
							app.efe_draw_flg = 0;
							snd_stop(app, 0);
							app.sftKeyChg = 0;
						}
						else
						{
							this.efe_draw(app);
						}
						break;
					case 8:
						// Stage 8 skips straight to the map load.
						__setColor(app, 0);
						_fillRect(0, 0, 960, 640);
						image_delete(app, 1);
						app.gamPha = 11;
						app.efe_draw_flg = 0;
						snd_stop(app, 0);
						app.sftKeyChg = 0;
						break;
					}
					draw_pos_bai_flg = saved_bai;
					break;
				}
				case 44:
				{
					// Two pages of notes chosen by credit_idx; input waits while genCnt counts
					// down above 0.
					__setColor(app, 0);
					_fillRect(0, 0, 960, 640);
					this.msg_window_draw2(app, 0 - screen_ofx, -screen_ofy, 0, screen_height);
					setFont(0, KEY_DIR_10);
					__setColor(app, 16777215);
					if (app.credit_idx == 0)
					{
						drawStringCenter("クリアデータをセーブすると「◆」マークがつきます。", 480, 160);
						drawStringCenter("「◆」マークのついたセーブデータをロードすると、", 480, 190);
						drawStringCenter("ラストボスイベント直前の状態から始まります。", 480, 220);
						drawStringCenter("ラストボスを倒した後に出てくる選択肢で「アルマを斬らない」を", 480, 250);
						drawStringCenter("選択すると新しいストーリーが始まります。", 480, 280);
						__setColor(app, 65535);
						drawStringCenter("■■■新しいストーリーでの追加要素■■■", 480, 340);
						__setColor(app, 16777215);
						drawStringCenter("闘技場の交換所に新たな交換アイテムの追加", 480, 400);
						drawStringCenter("ストーリーを進めてゆくことにより特殊な町が開放", 480, 430);
						drawStringCenter("特殊な町に特殊な闘技場などやりこみ施設が開放", 480, 460);
						drawStringCenter("\u3000", 480, 430);
						drawStringCenter(" ", 480, 460);
						drawStringCenter(" ", 480, 490);
						drawStringCenter(" ", 480, 520);
					}
					else
					{
						__setColor(app, 16776960);
						drawStringCenter("クリアデータをセーブする際の注意事項", 480, 100);
						__setColor(app, 16777215);
						drawStringCenter("新しいストーリーを進めていくと", 480, 160);
						drawStringCenter("ノーマルエンディングを見る機会がなくなってしまいます。", 480, 190);
						drawStringCenter("ノーマルエンディングはキャラ別とノーマルエンディングの４種が", 480, 220);
						drawStringCenter("用意されておりますので、クリアデータをセーブする際は ", 480, 250);
						drawStringCenter("クリア前のセーブデータを残しつつ", 480, 280);
						drawStringCenter("クリアデータをセーブすることをお勧めします。 ", 480, 310);
						drawStringCenter("それではクリアデータをセーブする画面へ移行します。", 480, 400);
						drawStringCenter(" ", 480, 580);
					}
					draw_ptn(app, 214, 894 + screen_ofx, 480 + screen_ofy + 104 - KEY_DIR_SC_UP + app.sysTim / 4 % 5);
					this.sys_key_req(10, -screen_ofx, -screen_ofy, screen_width, screen_height, 1, 2);
					if (app.genCnt > 0)
					{
						app.genCnt--;
					}
					else if ((app.joyTrg & _KEY_DIR_SELECT) != 0L)
					{
						snd_req_sub(app, KEY_DIR_9, 1);
						app.credit_idx++;
						// After the second page, the game moves to the clear-save screen, phase
						// KEY_DIR_10. clear_save_make is prepared and sys_save[KEY_DIR_5] is set
						// to 1 and saved.
						if (app.credit_idx == 2)
						{
							app.gamPha = KEY_DIR_10;
							app.clr_save_flg = 1;
							app.title_jump = 1;
							clear_save_make(app);
							app.sys_save[KEY_DIR_5] = 1;
							data_idx_save(app, app.sys_save, 0, 0, SYS_KEY_BUTTON_ON);
							app.sftKeyChg = 9;
						}
					}
					break;
				}
				case 82:
					// Load menu reached from the Battle button, with ttl_btl_flg marking that.
					menu_load_init(app);
					app.ttl_btl_flg = true;
					goto case 21;
				case 20:
					menu_load_init(app);
					goto case 21;
				case 21:
					draw_title(app);
					menu_load_ctrl(app);
					// Draws only while the control step left gamPha at KEY_DIR_7; any other value
					// means the menu has already left.
					if (app.gamPha == KEY_DIR_7)
					{
						title_menu_back(app);
						if (app.menu_act_time != 0 || app.title_menu_end_flg == 0)
						{
							menu_load_draw(app);
						}
						title_menu_back_end(app);
						if (app.title_jump != 0)
						{
							cock_waku_draw(app, 0);
						}
					}
					break;
				case 24:
					menu_save_init(app);
					goto case 25;
				case 25:
					__setColor(app, 0);
					_fillRect(0, 0, 960, 640);
					menu_save_ctrl(app);
					if (app.gamPha == KEY_DIR_11)
					{
						title_menu_back(app);
						if (app.menu_act_time != 0 || app.title_menu_end_flg == 0)
						{
							menu_save_draw(app);
						}
						title_menu_back_end(app);
						// The cursor frame is drawn when the menu was reached from the title, the
						// clear save or with taiken_save_flg set.
						if (app.title_jump != 0 || app.clr_save_flg != 0 || app.taiken_save_flg != 0)
						{
							cock_waku_draw(app, 0);
						}
					}
					break;
				case 11:
				{
					// Before a map load, frees battle, voice, character and several image slots.
					// Then it starts staged load mode 2 and moves to KEY_DIR_SC_UP.
					ctl_img_free(app);
					btl_chr_img_init(app);
					btl_voi_all_release();
					map_chr_img_free(app);
					image_delete(app, KEY_DIR_ANA_ALL);
					image_delete(app, KEY_DIR_ANA_ALL2);
					image_delete(app, 57);
					image_delete(app, 11);
					image_delete(app, KEY_DIR_MOVE);
					// A continue with scr_flg[60] clear sets efe_wait_pha 2 and no warp walk.
					if (app.continue_flg != 0 && app.scr_flg[60] == 0)
					{
						app.worpWalk = 0;
						app.efe_wait_pha = 2;
					}
					app.get_res_mode = 2;
					app.get_res_mode_idx = 0;
					app.draw_gage_len = 0;
					app.gamPha = KEY_DIR_SC_UP;
					app.sftKeyChg = 0;
					app.bk_sftKeyChg = (app.bk_sftKeyChg2 = -1);
					app.niku_reset_cancel_flg = 0;
					shared_data.key_spr_not_draw = 0;
					app.sub_cock_draw_cancel_flg = 0;
					app.game_load_flg = 0;
					layer_zoom[1] = 1f;
					// Asks for resources to be unloaded and collects twice around the finaliser
					// wait.
					GSYS.res_unload_req_flg = 1;
					GC.Collect();
					GC.WaitForPendingFinalizers();
					GC.Collect();
					key_buf_clear();
					if (app.scr_flg[101] == 2)
					{
						__setColor(app, 16777215);
					}
					else
					{
						__setColor(app, 0);
					}
					_fillRect(0, 0, 960, 640);
					// Marks a load as pending; phase 12 waits until this and coroutine_pha are
					// both 0.
					coroutine_make_flg = 1;
					break;
				}
				case 12:
				{
					layer_zoom[1] = 1f;
					if (app.scr_flg[101] == 2)
					{
						__setColor(app, 16777215);
					}
					else
					{
						__setColor(app, 0);
					}
					_fillRect(0, 0, 960, 640);
					if (app.scr_flg[101] == 0)
					{
						draw_now_loading(app, app.sysTim, icade_col_par_get());
					}
					// Entering the field: on map 0 outside scr_flg[KEY_DIR_23] value 2, the world
					// table with cel_move_cnt 6; everywhere else, the base table with 4.
					if (coroutine_pha == 0 && coroutine_make_flg == 0)
					{
						GSYS.route_ctrl_init(1);
						zoom_tx = (zoom_ty = -1);
						app.gamPha = KEY_DIR_SC_DN;
						app.scr_flg[KEY_DIR_14] = KEY_DIR_2;
						app.scr_flg[63] = 0;
						app.now_loading_type = 0;
						if (app.scr_hensu[299] == 0)
						{
							if (app.scr_flg[KEY_DIR_23] == 2)
							{
								cel_move_cnt = 4;
								nuru_chk_tbl = nuru_chk_tbl_base;
							}
							else
							{
								cel_move_cnt = 6;
								nuru_chk_tbl = nuru_chk_tbl_world;
							}
						}
						else
						{
							cel_move_cnt = 4;
							nuru_chk_tbl = nuru_chk_tbl_base;
						}
						map_bgm_req_set(app);
						wep_work_err_chk(app);
					}
					shared_data.sys_window_flg = KEY_DIR_2;
					break;
				}
				case 32:
					pha_btl_ini(app);
					GSYS.route_ctrl_init(1);
					zoom_tx = (zoom_ty = -1);
					ply_next_pos_init(app);
					break;
				case 49:
					pha_btl_retry_ini(app);
					break;
				case 33:
					pha_btl_ini_map(app);
					break;
				case 52:
					pha_btl_ini_map2(app);
					break;
				case 75:
					GSYS.game_btl_flg = true;
					char_font_set(app, KEY_DIR_2);
					__setColor(app, 0);
					_fillRect(0, 0, 960, 640);
					draw_now_loading(app, app.sysTim, icade_col_par_get());
					// Spends 6 frames on the loading screen, counted in ply_fbx_load_idx, then
					// goes to phase 76.
					app.ply_fbx_load_idx++;
					if (app.ply_fbx_load_idx >= 6)
					{
						app.gamPha = 76;
						app.ply_fbx_load_idx = 0;
					}
					break;
				case 76:
					pha_btl_ini2(app);
					break;
				case 77:
					pha_btl_ini3(app);
					break;
				case 34:
					pha_btl(app);
					break;
				case 13:
				{
					player_move_flg = 0;
					shared_data.sys_window_flg |= KEY_DIR_2;
					snd_on_off_chk(app);
					app.sync_time = KEY_DIR_ALL;
					// While the message history shows, the script does not run; only capture flags
					// and message waits are kept in step.
					if (app.rireki_disp_flg != 0)
					{
						app.cptDrw |= app.msgFlg;
						// During effects of type 1 to 3, or with more effects requested than
						// tefe_lock_cnt, capture bits 0x200 and 0x8 are cleared (mask -521) unless
						// mov_next_flg is set.
						if (((app.efe_draw_flg & 0x7F) == 2 || (app.efe_draw_flg & 0x7F) == 3 || (app.efe_draw_flg & 0x7F) == 1 || (shared_data.effect_req_cnt > app.tefe_lock_cnt && app.gamPha != KEY_DIR_MAX)) && !app.mov_next_flg)
						{
							app.cptDrw &= -521;
						}
						if (app.scr_msg_wait == 2)
						{
							if (app.uin_cnt > 0)
							{
								app.uin_cnt_copy = app.uin_cnt;
							}
							app.uin_cnt = 0;
						}
						if (app.scr_msg_wait == 3 || app.scr_msg_wait == 4)
						{
							cptDraw_clr(app, app.bup_not_clr);
						}
					}
					else
					{
						// Route movement runs only with the script free, no message wait, no
						// effect or a finished one (bit 0x80) and no menu; otherwise the route and
						// move target are reset.
						if (!Scr_lock_chk(app) && app.scr_msg_wait == 0 && (app.efe_draw_flg == 0 || (app.efe_draw_flg & 0x80) != 0) && app.mnuFlg == 0)
						{
							GSYS.route_ctrl_exec();
							if (app.sys_save[KEY_DIR_17] == 0)
							{
								app.key_pad_chg_draw = 1;
							}
							if (app.heal_auto_pha != 0 || app.libra_mode_flg != 0)
							{
								GSYS.route_ctrl_init(1);
								ply_next_pos_init(app);
								zoom_tx = (zoom_ty = -1);
							}
						}
						else
						{
							GSYS.route_ctrl_init(1);
							ply_next_pos_init(app);
						}
						run_scr(app);
						// A load during run_scr ends the field frame before painting.
						if (app.game_load_flg != 0)
						{
							app.game_load_flg = 0;
							break;
						}
						// sync_time is 90 with a menu or capture bits 0x1408, and 60 while the
						// script is locked or waiting on a message.
						if (app.mnuFlg != 0 || (app.cptDrw & 0x1408) != 0)
						{
							app.sync_time = 90;
						}
						else if (Scr_lock_chk(app) || app.scr_msg_wait != 0)
						{
							app.sync_time = 60;
						}
					}
					paint_scr(app);
					game_end_chk(app);
					// cock_half_wait counts up to KEY_DIR_26 while nothing moves and no direction
					// is pressed. It drops to 0 on direction input or a move target.
					if (player_move_flg == 0 && shared_data.key_deg == -1 && !icade_move_key_on())
					{
						if (app.cock_half_wait < KEY_DIR_26)
						{
							app.cock_half_wait++;
						}
					}
					else if (shared_data.key_deg != -1 || icade_move_key_on() || app.ply_next_pos_x >= 0 || app.ply_next_pos_y >= 0)
					{
						app.cock_half_wait = 0;
					}
					break;
				}
				case 47:
					pha_btl_end_ini(app);
					break;
				case 37:
					pha_btl_end(app);
					break;
				case 71:
				{
					// Return from battle to the map, first waiting genCnt frames on the loading
					// screen.
					__setColor(app, 0);
					_fillRect(0, 0, 960, 640);
					if (app.genCnt > 0)
					{
						app.genCnt--;
						draw_now_loading(app, app.sysTim, icade_col_par_get());
						break;
					}
					map_chr_img_set(app, app.scr_hensu[299]);
					// Font set reloaded after a map session: KEY_DIR_18 on map 0 or below,
					// USER_KEY_BUTTON_MAX on others.
					if (app.map_op_del_flg)
					{
						if (app.scr_hensu[299] <= 0)
						{
							char_font_set(app, KEY_DIR_18);
						}
						else
						{
							char_font_set(app, USER_KEY_BUTTON_MAX);
						}
						app.map_op_del_flg = false;
					}
					// A fade-in effect plays when scr_hensu[261] is 2 or scr_flg[159] is set; 261
					// is cleared only when 159 is not.
					if (app.scr_hensu[261] == 2 || app.scr_flg[159] != 0)
					{
						if (app.scr_flg[159] == 0)
						{
							app.scr_hensu[261] = 0;
						}
						this.efe_set(app, KEY_DIR_SC_DN, 5, 0, 0, 0);
					}
					app.mnuFlg = 0;
					app.selMnu = 0;
					app.map_rewrite_flg = 1;
					app.gamPha = KEY_DIR_SC_DN;
					app.bk_gamPha = KEY_DIR_SC_DN;
					shared_data.sys_window_flg &= -33;
					shared_data.key_spr_not_draw = 0;
					if (app.bk_layer_zoom != 0f)
					{
						layer_zoom[1] = app.bk_layer_zoom;
						app.bk_layer_zoom = 0f;
					}
					key_buf_clear();
					// Points used in battle are added to kakin_hensu and saved, as in title
					// set-up.
					if (app.btl_shouhi_agp_num != 0)
					{
						sint_add(app, app.kakin_hensu, 0, app.btl_shouhi_agp_num);
						data_idx_save_short(app, app.kakin_hensu, 6, 0, app.kakin_hensu.Length);
						kakin_point_update(app);
						app.btl_shouhi_agp_num = 0;
					}
					app.tougijyou_next_flg = 0;
					// A beaten map enemy is removed. When none are left and a wipe flag is on, one
					// bonus row is granted.
					if (app.btl_emy_pos_num != -1 && !app.ply_escape_flg)
					{
						emy_pop_kill(app, app.btl_emy_pos_num);
						app.btl_emy_pos_num = -1;
						if (chk_flg_on_senmetu(app) > 0 && get_emy_pop_cnt(app) == 0 && chk_flg_on_senmetu(app) != 0)
						{
							// Flag 1 asks for a random row: chk_flg_rnd_senmetu picks among the
							// map's rows, and a result of 0 becomes 100, i.e. row 0. From 100 up,
							// the row is value - 100, clamped to the last row; 103 on a map with 2
							// rows gives row 1. Values 2 to 99 grant nothing but still clear the
							// flag.
							int bonus_idx = chk_flg_on_senmetu(app);
							if (bonus_idx == 1)
							{
								chk_flg_rnd_senmetu(app, map_emy_bonus_tbl[app.scr_hensu[299]].Length);
								bonus_idx = chk_flg_on_senmetu(app);
								if (bonus_idx == 0)
								{
									bonus_idx = 100;
								}
							}
							if (bonus_idx >= 100)
							{
								bonus_idx -= 100;
								app.zenmetu_bonus_item_cnt = 0;
								if (map_emy_bonus_tbl[app.scr_hensu[299]].Length <= bonus_idx)
								{
									bonus_idx = map_emy_bonus_tbl[app.scr_hensu[299]].Length - 1;
								}
								// Each item is granted and also listed in zenmetu_bonus_item, with
								// genCnt 5 and soft key 0 set alongside.
								for (int i = 0; i < map_emy_bonus_tbl[app.scr_hensu[299]][bonus_idx].Length; i++)
								{
									item_chk(app, map_emy_bonus_tbl[app.scr_hensu[299]][bonus_idx][i], 1);
									app.zenmetu_bonus_item[app.zenmetu_bonus_item_cnt] = map_emy_bonus_tbl[app.scr_hensu[299]][bonus_idx][i];
									app.zenmetu_bonus_item_cnt++;
								}
								app.sftKeyChg = 0;
								app.genCnt = 5;
							}
							chk_flg_set_senmetu(app, 0);
							app.scr_flg[159] = 0;
						}
						emy_data_save(app);
						// The remaining enemy count is stored in scr_hensu[KEY_DIR_24].
						app.scr_hensu[KEY_DIR_24] = (short)get_emy_pop_cnt(app);
					}
					app.symbol_enc_bonus_mode = -1;
					app.scr_flg[142] = 0;
					if (app.scr_hensu[317] == 250)
					{
						app.not_flip_cnt = 1;
					}
					break;
				}
				case 38:
					app.gamPha = KEY_DIR_25;
					app.genCnt = 0;
					app.sftKeyChg = 0;
					app.sftKeyChg2 = 0;
					app.q_active = 0;
					app.q_active2 = 0;
					goto case 39;
				case 39:
					pha_btl_game_over(app);
					break;
				case 40:
				{
					// World map set-up: selOdr 0 offers town warps (map 0 or below), 1 an escape
					// (other maps), and -1 neither.
					app.gamPha = KEY_DIR_27;
					app.sftKeyChg2 = 0;
					app.sftKeyChg = 3;
					app.map_name_pha = 0;
					if (all_warp_use_chk(app) == 0)
					{
						app.sftKeyChg2 = 0;
					}
					app.player_max = (sbyte)player_num_get(app);
					app.show_chr = 0;
					app.selCurPos = 0;
					world_map_show_init(app);
					shared_data.key_spr_not_draw = 1;
					app.selEqu = 0;
					app.genCnt = 0;
					app.selOpt = 0;
					app.selMnu = 0;
					if (app.scr_hensu[299] <= 0)
					{
						app.selOdr = 0;
					}
					else
					{
						app.selOdr = 1;
					}
					// Disabled on map 0 or below when scr_hensu[SYS_KEY_BUTTON_ON] is set, and on
					// other maps when the area's escape row starts negative or scr_hensu[264] is
					// set.
					if ((app.scr_hensu[299] <= 0 && app.scr_hensu[SYS_KEY_BUTTON_ON] != 0) || (app.scr_hensu[299] > 0 && (map_escape_tbl[app.scr_hensu[260]][0] < 0 || app.scr_hensu[264] != 0)))
					{
						app.selOdr = -1;
					}
					break;
				}
				case 41:
				{
					app.sync_time = 90;
					snd_on_off_chk(app);
					// Animates event characters whose flag is nonzero and lacks the KEY_DIR_SHARP
					// bit.
					for (int chr = 0; chr < app.eveChrCnt; chr++)
					{
						if (app.gchr_flg[chr] != 0 && (app.gchr_flg[chr] & KEY_DIR_SHARP) == 0)
						{
							gchr_cnt_ctrl(app, chr);
						}
					}
					paint_scr(app);
					world_map_show(app);
					cock_waku_draw(app, 0);
					if (app.efe_draw_flg == 0)
					{
						int sc_key = 0;
						// Soft key 1 at the top level leaves with effect 14 back to bk_gamPha;
						// inside, it steps back one level, from the confirm to the list or from
						// the list to the top.
						if ((app.joyTrg & _KEY_DIR_SOFT1) != 0L)
						{
							if (app.selMnu == 0)
							{
								snd_req_sub(app, KEY_DIR_9, 1);
								this.efe_set(app, 14, 5, 0, 0, 0);
								app.efe_end_next_pha = (short)app.bk_gamPha;
								app.sync_time = KEY_DIR_ALL;
							}
							else
							{
								snd_req_sub(app, KEY_DIR_9, 1);
								if (app.genFlg == 0)
								{
									app.selMnu = 0;
									app.mnuFlg = 0;
								}
								else
								{
									app.genFlg = 0;
								}
							}
						}
						else if (app.selMnu == 0)
						{
							// A press in mask 0x4400 on a warp map opens the town list.
							if (app.selOdr == 0 && (app.joyTrg & 0x4400L) != 0L)
							{
								snd_req_sub(app, KEY_DIR_9, 1);
								app.selMnu = 1;
								app.selAsk = 1;
								if (app.selOdr == 0)
								{
									app.mnuFlg = 0x100000;
									int world = this.get_now_world(app);
									app.mnuMax = 0;
									// For each town point of the current world, the first of its
									// two map bits that is not negative, and for which
									// sint_bit_get on scr_hensu from 312 with that bit + 1 is
									// nonzero, adds an entry. A town {-1, 12} is listed when the
									// call with 13 returns nonzero.
									for (int town = 0; town < this.mini_map_town_point[world].Length; town++)
									{
										for (int bit = 0; bit < 2; bit++)
										{
											if (this.map_bit_tbl[this.mini_map_town_point[world][town]][bit] >= 0 && sint_bit_get(app, app.scr_hensu, 312, 3, this.map_bit_tbl[this.mini_map_town_point[world][town]][bit] + 1) != 0)
											{
												app.shop_item_list[app.mnuMax] = this.map_bit_tbl[this.mini_map_town_point[world][town]][bit];
												app.menu_one_page_data[app.mnuMax++] = this.map_str[(int)this.map_bit_tbl[this.mini_map_town_point[world][town]][bit] + 1];
												break;
											}
										}
									}
									dram_roll_init(0, 1, 300, 262, app.shop_item_list, app.menu_one_page_data, null, 300, 60, app.mnuMax, 5, -2, 2);
								}
							}
						}
						else if (app.selMnu == 1)
						{
							if (app.selOdr == 0)
							{
								if (app.genFlg == 0)
								{
									app.selOpt = dram_item_list_ctrl(app, 0, app.joyCnt);
									if ((app.joyTrg & _KEY_DIR_SELECT) != 0L)
									{
										snd_req_sub(app, KEY_DIR_9, 1);
										app.genFlg = 1;
										app.selAsk = 1;
									}
								}
								else
								{
									// Yes/no: taps in mask 0xC000 choose directly when nothing in
									// 0x4C9 is held, and keys in 0xC0 toggle between 0 and 1.
									// Answer 0 returns to the list, while 1 starts the fade that
									// ends in the warp.
									if ((app.joyCnt & 0x4C9L) == 0L && (app.joyTrg & 0xC000L) != 0L)
									{
										app.selAsk = get_sc_key_idx(app.joyTrg & 0xC000L);
										sc_key = 1;
									}
									if ((app.joyTrg & _KEY_DIR_SELECT) != 0L || sc_key != 0)
									{
										snd_req_sub(app, KEY_DIR_9, 1);
										if (app.selAsk == 0)
										{
											app.genFlg = 0;
										}
										else
										{
											this.efe_set(app, 14, 10, 0, 0, 0);
											app.sftKeyChg = 0;
										}
									}
									else if ((app.joyCnt & 0xC0L) != 0L)
									{
										app.selAsk = (app.selAsk + 1) & 1;
										snd_req_sub(app, KEY_DIR_8, 1);
									}
								}
							}
							else
							{
								// Escape confirm: answer 1 calls efe_wait_set with 4, and 0
								// closes.
								if ((app.joyCnt & 0x4C9L) == 0L && (app.joyTrg & 0xC000L) != 0L)
								{
									app.selAsk = get_sc_key_idx(app.joyTrg & 0xC000L);
									sc_key = 1;
								}
								if ((app.joyTrg & _KEY_DIR_SELECT) != 0L || sc_key != 0)
								{
									snd_req_sub(app, KEY_DIR_9, 1);
									if (app.selAsk == 1)
									{
										efe_wait_set(app, 4);
									}
									else
									{
										app.selMnu = 0;
									}
								}
								else if ((app.joyTrg & 0xC0L) != 0L)
								{
									app.selAsk = (app.selAsk + 1) & 1;
									snd_req_sub(app, KEY_DIR_8, 1);
								}
							}
						}
					}
					else
					{
						this.disp_efe_ctrl(app);
						// A negative efe_end_next_pha resets the menu state and frees image slot
						// 1; a -1 is cleared after the switch.
						if (app.efe_end_next_pha < 0)
						{
							image_delete(app, 1);
							shared_data.key_spr_not_draw = 0;
							app.sftKeyChg = 2;
							app.sftKeyChg2 = 5;
							app.selEqu = 0;
							app.genCnt = 0;
							app.selOpt = 0;
							app.selMnu = 0;
							app.selSys = 0;
							app.selGrp = 0;
						}
						if ((app.efe_draw_flg & 0x80) != 0)
						{
							// A finished effect of type KEY_DIR_SC_DN only clears the flag; other
							// finished effects carry out the warp or the escape.
							if ((app.efe_draw_flg & 0x7F) == KEY_DIR_SC_DN)
							{
								app.efe_draw_flg = 0;
							}
							else if (app.selOdr == 0)
							{
								app.mnuFlg = 0;
								image_delete(app, 1);
								image_delete(app, 2);
								// Town warp: the position is map_jump_pos_tbl tiles times 60, and
								// the map is the world number shifted left by 2. Ships in use are
								// moved to their own tables as well.
								int town_idx = app.shop_item_list[app.selOpt];
								app.gamPha = 11;
								app.worpPosX = this.map_jump_pos_tbl[town_idx][0] * 60;
								app.worpPosY = this.map_jump_pos_tbl[town_idx][1] * 60;
								app.worpMuki = 3;
								app.scr_hensu[260] = (short)this.get_now_world(app);
								app.worpMap = this.get_now_world(app) << 2;
								app.worpFlg = 2;
								app.scr_hensu[6] = 6;
								this.efe_set(app, KEY_DIR_SC_DN, 10, 0, 0, 0);
								app.map_effect_mode = 2;
								if (app.scr_flg[KEY_SENSOR_INIT] != 0 || app.scr_flg[KEY_DIR_23] == 1)
								{
									app.scr_flg[KEY_DIR_25] = 3;
									app.scr_flg[KEY_SENSOR_INIT] = 1;
									app.scr_hensu[253] = (app.gchr_x[1] = (app.gchr_x[app.plyIdx] = (short)(this.ship_jump_pos_tbl[town_idx][0] * 60)));
									app.scr_hensu[254] = (app.gchr_y[1] = (app.gchr_y[app.plyIdx] = (short)(this.ship_jump_pos_tbl[town_idx][1] * 60)));
								}
								if (app.scr_flg[58] != 0 || app.scr_flg[KEY_DIR_23] == 2 || app.scr_flg[KEY_DIR_23] == 3 || app.scr_flg[KEY_DIR_23] == 4)
								{
									app.air_ship_addy = 0;
									app.air_ship_ofy = 0;
									app.scr_flg[KEY_DIR_26] = 3;
									app.scr_flg[58] = 1;
									app.scr_hensu[93] = (app.gchr_x[2] = (app.gchr_x[app.plyIdx] = (short)(this.air_ship_jump_pos_tbl[town_idx][0] * 60)));
									app.scr_hensu[94] = (app.gchr_y[2] = (app.gchr_y[app.plyIdx] = (short)(this.air_ship_jump_pos_tbl[town_idx][1] * 60)));
								}
								app.scr_flg[KEY_DIR_23] = 0;
								app.scr_flg[65] = 0;
								shared_data.key_spr_not_draw = 0;
								app.selEqu = 0;
								app.genCnt = 0;
								app.selOpt = 0;
								app.selMnu = 0;
								app.selSys = 0;
								app.selGrp = 0;
							}
							else
							{
								int pos_x = -1;
								int pos_y;
								int map_no;
								int area_no = -1;
								int muki = app.gchr_muki[app.plyIdx];
								// A row starting 9999 searches map_escape_ex_idx_tbl from the
								// row's base over its count for scr_hensu[268] - 1, and with no
								// match keeps the current place. Otherwise the row is used
								// directly: {5, 10, 7, -1} gives map 20 (5 << 2), position 600,
								// 420, and no area change.
								if (this.map_escape_tbl[app.scr_hensu[260]][0] == 9999)
								{
									int ex_base = this.map_escape_tbl[app.scr_hensu[260]][1];
									int ex_idx;
									for (ex_idx = 0; ex_idx < this.map_escape_tbl[app.scr_hensu[260]][2]; ex_idx++)
									{
										if (this.map_escape_ex_idx_tbl[ex_base + ex_idx] + 1 == app.scr_hensu[268])
										{
											break;
										}
									}
									if (ex_idx < this.map_escape_tbl[app.scr_hensu[260]][2])
									{
										map_no = this.map_escape_ex_tbl[ex_base + ex_idx][0] << 2;
										pos_x = this.map_escape_ex_tbl[ex_base + ex_idx][1] * 60;
										pos_y = this.map_escape_ex_tbl[ex_base + ex_idx][2] * 60;
										if (this.map_escape_ex_tbl[ex_base + ex_idx][3] >= 0)
										{
											area_no = this.map_escape_ex_tbl[ex_base + ex_idx][3];
										}
									}
									else
									{
										pos_x = app.gchr_x[app.plyIdx];
										pos_y = app.gchr_y[app.plyIdx];
										map_no = app.scr_hensu[299] << 2;
									}
								}
								else
								{
									map_no = this.map_escape_tbl[app.scr_hensu[260]][0] << 2;
									pos_x = this.map_escape_tbl[app.scr_hensu[260]][1] * 60;
									pos_y = this.map_escape_tbl[app.scr_hensu[260]][2] * 60;
									if (this.map_escape_tbl[app.scr_hensu[260]][3] >= 0)
									{
										area_no = this.map_escape_tbl[app.scr_hensu[260]][3];
									}
								}
								if (pos_x >= 0)
								{
									app.gamPha = KEY_DIR_SC_DN;
									image_delete(app, 1);
									shared_data.key_spr_not_draw = 0;
									app.sftKeyChg = 2;
									app.sftKeyChg2 = 5;
									app.selEqu = 0;
									app.genCnt = 0;
									app.selOpt = 0;
									app.selMnu = 0;
									app.selSys = 0;
									app.selGrp = 0;
									// Another map goes through the warp fields, while the same map
									// moves the character at once and waits on effect 3.
									if (map_no >> 2 != app.scr_hensu[299])
									{
										app.worpPosX = pos_x;
										app.worpPosY = pos_y;
										app.worpMuki = (sbyte)muki;
										app.worpMap = map_no;
										app.scr_hensu[6] = 6;
									}
									else
									{
										this.chara_worp(app, (short)pos_x, (short)pos_y, (sbyte)muki);
										efe_wait_set(app, 3);
									}
									if (area_no >= 0)
									{
										app.scr_hensu[260] = (short)area_no;
										// Areas 1 to 9 are also kept in scr_hensu[1114].
										if (app.scr_hensu[260] <= 9 && app.scr_hensu[260] > 0)
										{
											app.scr_hensu[1114] = app.scr_hensu[260];
										}
									}
								}
							}
						}
						else
						{
							this.efe_draw(app);
						}
					}
					game_end_chk(app);
					break;
				}
				case 58:
					icade_config_init(app);
					app.gamPha = 59;
					goto case 59;
				case 59:
				{
					// Pad configuration is drawn with draw_pos_bai_flg at 0.
					int saved_bai = draw_pos_bai_flg;
					draw_pos_bai_flg = 0;
					icade_config_ctrl(app);
					draw_pos_bai_flg = saved_bai;
					break;
				}
				case 14:
					menu_help_init(app);
					goto case 18;
				case 18:
					draw_title(app);
					menu_help_ctrl(app);
					if (app.gamPha == KEY_DIR_4)
					{
						title_menu_back(app);
						if (app.menu_act_time != 0 || app.title_menu_end_flg == 0)
						{
							menu_help_draw(app);
						}
						title_menu_back_end(app);
						if (app.title_jump != 0)
						{
							cock_waku_draw(app, 0);
						}
					}
					break;
				case 17:
					menu_option_init(app);
					goto case 19;
				case 19:
					draw_title(app);
					// sub_menu_flg picks options (0) or settings (1), for both control and
					// drawing.
					if (app.sub_menu_flg == 0)
					{
						menu_option_ctrl(app);
					}
					else if (app.sub_menu_flg == 1)
					{
						menu_setting_ctrl(app);
					}
					if (app.gamPha == KEY_DIR_5)
					{
						title_menu_back(app);
						if (app.menu_act_time != 0 || app.title_menu_end_flg == 0)
						{
							if (app.sub_menu_flg == 0)
							{
								menu_option_draw(app);
							}
							else if (app.sub_menu_flg == 1)
							{
								menu_setting_draw(app);
							}
						}
						title_menu_back_end(app);
						if (app.title_jump != 0)
						{
							cock_waku_draw(app, 0);
						}
					}
					break;
				case 80:
					// Review from the title opens the shop check screen with its menu title set.
					app.selGrp = 5;
					app.selSys = 1;
					app.sftKeyChg = 4;
					app.sftKeyChg2 = 0;
					app.gamPha = 81;
					app.menu_title = "レビュー";
					goto case 81;
				case 81:
					draw_title(app);
					kakin_chk_ctrl(app);
					if (app.gamPha == 81)
					{
						kakin_menu_draw(app, 0);
						cock_waku_draw(app, 0);
					}
					break;
				case 50:
					// Credits start with the timer at -6, genCnt at KEY_DIR_16 and the BGM
					// stopped.
					app.gamPha = KEY_DIR_30;
					app.sftKeyChg = KEY_DIR_4;
					app.sftKeyChg2 = 0;
					app.credit_timer = -6;
					app.credit_img_idx = 0;
					app.credit_img_idx2 = 0;
					app.credit_idx = 0;
					__setColor(app, 0);
					_fillRect(0, 0, 960, 640);
					bgm_stop(app);
					app.genCnt = KEY_DIR_16;
					break;
				case 200:
					initPhaCustom(app);
					app.gamPha = 201;
					goto case 201;
				case 201:
					procPhaCustom(app);
					break;
				}
				// Every frame that reaches this point applies pending soft-key changes and the
				// equipment check.
				pad_chg_chk(app);
				if (back_draw_cnt > 0)
				{
					__setColor(app, 0);
					_fillRect(0, 0, 960, 640);
				}
				// The -1 marker lasts a single frame.
				if (app.efe_end_next_pha == -1)
				{
					app.efe_end_next_pha = 0;
				}
				// A nonzero soft_all_chg_chk sets both labels to entry 0.
				if (soft_all_chg_chk(app) != 0)
				{
					_setSoftLabel(app, 1, sftKeyTbl[0]);
					_setSoftLabel(app, 0, sftKeyTbl[0]);
				}
				// sftKeyChg is a request, with -1 meaning none. The label is set only when it
				// differs from sftKeyNum, and the request is then cleared.
				if (app.sftKeyChg != -1)
				{
					if (app.sftKeyNum != app.sftKeyChg)
					{
						_setSoftLabel(app, 0, sftKeyTbl[app.sftKeyChg]);
						app.sftKeyNum = app.sftKeyChg;
					}
					app.sftKeyChg = -1;
				}
				if (app.sftKeyChg2 != -1)
				{
					// During a battle tutorial, label 6 on the second soft key is replaced with 0.
					if (app.btl_tut_flg != 0 && app.sftKeyChg2 == 6)
					{
						app.sftKeyChg2 = 0;
					}
					if (app.sftKeyNum2 != app.sftKeyChg2)
					{
						_setSoftLabel(app, 1, sftKeyTbl[app.sftKeyChg2]);
						app.sftKeyNum2 = app.sftKeyChg2;
					}
					app.sftKeyChg2 = -1;
				}
				if (app.keep_data_chk_start != 0)
				{
					ijyou_soubi_chk(app);
				}
				return;
			}
		}
	}

	// A title button: the label on a window frame, highlighted while sel equals idx, with touch key
	// key and pad-cursor number idx. off 1 greys it out and gives it no touch area (nothing to
	// continue or load).
	private void draw_ptn_key_sub(GameLib app, string str, int x, int y, int w, int h, int key, int idx, int sel, int off)
	{
		int keep_col = shared_data.now_col;
		int mode = KEY_DIR_2;
		int col = 0;
		int rgb_alpha = 100;
		int str_col = 16777215;
		// Off draws at 50% with grey text; selected adds frame bit 16384 and colour 4 and draws
		// the text in yellow.
		if (off != 0)
		{
			rgb_alpha = 50;
			str_col = 8421504;
		}
		else if (sel == idx)
		{
			mode |= 16384;
			col = 4;
			str_col = 16776960;
		}
		window_draw(app, x, y, w, h, mode, col, rgb_alpha);
		__setColor(app, str_col);
		setHutiColor(app, 0);
		drawString_sub(app, str, x + w / 2, y + (h - font_size) / 2, 5);
		// Puts back the colour that was current on entry, so the caller's colour survives.
		__setColor(app, keep_col);
		// Only live buttons register a cursor number and a touch area.
		if (off == 0)
		{
			sys_key_req_num_tag(idx, 1);
			sys_key_req(key, x, y, w, h, 1, 2);
		}
	}

	// The title's buttons are 200 x 72.
	private void draw_ptn_key2(GameLib app, string str, int x, int y, int key, int idx, int sel, int off)
	{
		draw_ptn_key_sub(app, str, x, y, 200, 72, key, idx, sel, off);
	}

	private void draw_ptn_key(GameLib app, string str, int x, int y, int key, int idx, int sel)
	{
		// Always live.
		draw_ptn_key2(app, str, x, y, key, idx, sel, 0);
	}

	// Between these two the title draws a sub-screen (load, save, help, options) over its own
	// picture: title_menu_back dims the picture, the dimming fading in while a negative
	// menu_act_time (opening) and out while a positive one (closing) runs to 0, and
	// title_menu_back_end counts menu_act_time toward 0, which nothing else does on the title.
	private void title_menu_back(GameLib app)
	{
		// Worked values: menu_act_time -4 gives t 6 and top byte 96, and 3 gives 48. A value of 0,
		// or above 10, gives 10 and 160 for full dimming, while values below -10 give 0.
		int t = (app.menu_act_time < 0) ? 10 + app.menu_act_time : app.menu_act_time;
		if (app.menu_act_time == 0 || t > 10)
		{
			t = 10;
		}
		else if (t < 0)
		{
			t = 0;
		}
		// Alpha goes in the top byte with RGB 0. For t 10 the int turns negative, but the top byte
		// still reads 160.
		fillRectRGB(0, 0, 960, 640, (16 * t) << 24, 0, 1);
	}

	private void title_menu_back_end(GameLib app)
	{
		// Both directions end at 0, where title_menu_back draws full dimming.
		if (app.menu_act_time > 0)
		{
			app.menu_act_time--;
		}
		else if (app.menu_act_time < 0)
		{
			app.menu_act_time++;
		}
	}
}
