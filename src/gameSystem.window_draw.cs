/*
 * Draws each frame's scene and the game's UI boxes, and loads the image sheets they use. paint_scr
 * either clears the screen or runs the scene pass. That pass draws the 3D effect flush and
 * cock_disp in an order set by the menu flag. char_disp collects visible characters and enemy
 * markers and sorts them by vertical position. char_disp_sub and char_disp_sub2 draw the
 * characters char_disp leaves out, and all three use chk_scr_area as their visibility test.
 * window_draw turns mode bits plus the colour and pattern tables below into framed boxes, and the
 * name, message and selection windows are built on it.
 */
using System;
using UnityEngine;

public partial class gameSystem{
	/// <summary>
	/// Empty pattern tables passed to image_ptn_set_name_png for "set1" loads in char_font_set:
	/// kumo01 under flag bit KEY_DIR_18, kumo00 and kumo02 under bit 64.
	/// </summary>
	private short[]	kumo00_ptn							= {};
	private short[]	kumo01_ptn							= {};
	private short[]	kumo02_ptn							= {};
	// Placeholder rects {x, y, w, h} = 16 on the blank UI sheets, as many records as each table has ids.
	private short[]	sys00_ptn = System.Linq.Enumerable.ToArray(System.Linq.Enumerable.Repeat((short)16, 320 * 4));
	/// <summary>
	/// char_font_set passes this table with 320, right after sys00's 320 records at 0. sys05 (one
	/// record) goes with 344 and sys06 (four records) with 345, so the ranges do not overlap.
	/// </summary>
	private short[]	sys01_ptn = System.Linq.Enumerable.ToArray(System.Linq.Enumerable.Repeat((short)16, 10 * 4));
	private short[]	sys05_ptn = System.Linq.Enumerable.ToArray(System.Linq.Enumerable.Repeat((short)16, 1 * 4));
	private short[]	sys06_ptn = System.Linq.Enumerable.ToArray(System.Linq.Enumerable.Repeat((short)16, 4 * 4));
	/// <summary>
	/// Indexed by col_num in window_draw, like the 12 rows of win_col_tbl, so col_num must stay
	/// within 0..11.
	/// </summary>
	private int[]	win_col_ptn_tbl = new int[12];	// placeholder: pattern 0 for every window kind until the UI sheet has its rects
	// Placeholder colours (fill top, fill bottom, frame top, frame bottom), one scheme for every kind.
	private int[][]	win_col_tbl							= { new int[] { 0x402000, 0x100800, 0xFFFFFF, 0xA0A0A0 }, new int[] { 0x402000, 0x100800, 0xFFFFFF, 0xA0A0A0 }, new int[] { 0x402000, 0x100800, 0xFFFFFF, 0xA0A0A0 }, new int[] { 0x402000, 0x100800, 0xFFFFFF, 0xA0A0A0 }, new int[] { 0x402000, 0x100800, 0xFFFFFF, 0xA0A0A0 }, new int[] { 0x402000, 0x100800, 0xFFFFFF, 0xA0A0A0 }, new int[] { 0x402000, 0x100800, 0xFFFFFF, 0xA0A0A0 }, new int[] { 0x402000, 0x100800, 0xFFFFFF, 0xA0A0A0 }, new int[] { 0x402000, 0x100800, 0xFFFFFF, 0xA0A0A0 }, new int[] { 0x402000, 0x100800, 0xFFFFFF, 0xA0A0A0 }, new int[] { 0x402000, 0x100800, 0xFFFFFF, 0xA0A0A0 }, new int[] { 0x402000, 0x100800, 0xFFFFFF, 0xA0A0A0 } };
	//-----------------------------------------------------------
	void paint_scr(GameLib app){
		// With no event characters the whole 960x640 screen is filled and nothing else is drawn.
		// It is white when scr_flg[101] is 2 and black otherwise.
		int i;
		// Entries are run in sequence: 1 is the effect and 3D flush pass, 0 is cock_disp. By
		// default the flush runs first; a nonzero mnuFlg swaps the order so cock_disp runs first.
		int[] order = { 1, 0 };
		if(app.eveChrCnt == 0){
			if(app.scr_flg[101] == 2){
				__setColor(app, 0xffffff);
			} else {
				__setColor(app, 0x000000);
			}
			_fillRect(0, 0, 960, 640);
			return;
		}
		gctrl_v2_ctrl_draw(app);

		if(msg_game_ctrl(app) != 0){
			if(app.mnuFlg != 0){
				order[0] = 0;
				order[1] = 1;
			}
			for(i = 0;i < 2;i++){
				if(order[i] == 0){
					cock_disp(app);
				} else {
					efe_control();
					// draw_3d_flg is cleared before effect groups 0 and 3 are requested, and
					// draw_counter is reset only after i3d_flush has run.
					shared_data.draw_3d_flg = 0;
					draw_req_effect(0, 500);
					draw_req_effect(3, 500);
					i3d_flush(app);
					shared_data.draw_counter = 0;
				}
			}
		} else {
			// When msg_game_ctrl returns 0, only cock_disp runs, with no effect requests and no
			// flush.
			cock_disp(app);
		}
	}

	//ｬｬｬｬｬｬｬｬｬｬｬｬｬｬｬｬｬｬｬｬｬｬｬｬｬｬｬｬｬｬｬｬｬｬｬｬｬｬｬｬｬｬｬｬｬｬｬｬｬｬｬｬｬｬｬｬｬｬｬｬｬｬｬｬｬｬｬｬ
	// ｮｮｮｮｮｮｮｮｮｮｮｮｮｮｮｮｮｮｮｮｮｮｮｮｮｮｮｮｮｮｮｮｮｮｮｮｮｮｮｮｮｮｮｮｮｮｮｮｮｮｮｮｮｮｮｮｮｮｮｮｮｮｮｮｮｮｮｮｮｮｮｮｮｮｮｮｮ
	void char_disp(GameLib app){
		// sort_tbl holds one entry per drawable. Enemies are tagged 20000 + slot and characters
		// are stored as their plain index. Its size leaves room for every enemy slot plus 150
		// characters.
		int i, j, x, y, z;
		int err;
		short[] sort_tbl = new short[KEY_DIR_16 + 150];
		i = 0;
		// ｱｶｰｻｰｻｰｻﾊｩｾｿｿｯｻｧｲﾄｵﾘｵﾑ 
		emy_sight_draw(app);
		// ｵﾐｩｿｰｿﾗﾟﾓﾄ
		for(y = 0;y < KEY_DIR_16;y++){
			// Only enemies with a group (not -1) that are also active get an entry. For example,
			// enemy slot 3 is stored as 20003.
			if(app.emy_group_no[y] != -1 && app.emy_active[y] != 0){
				sort_tbl[i++] = (short)(20000 + y);
			}
		}
		// ｷｦｩｯｸ
		for(j = app.eveChrCnt - 1;j >= 0;j--){
			// ｮｯｲｷｱﾉｦﾝｦﾆｬｿｸｰ
			if(gchr_chk_life(app, j) && chk_scr_area(app, j, app.gchr_x[j], app.gchr_y[j], 0)
				&& app.gchr_image_num[j] != 92 && app.gchr_char_type[j] != KEY_DIR_1){
				// µ屑ｸﾏｸｸｱ 
				if(j != app.plyIdx || app.scr_flg[KEY_DIR_23] != 2){
					// Characters pass if atr_size_x / 60 is 1 (widths 60..119) and their type is
					// none of 2, KEY_DIR_SC_UP, 11 or 14; these join the sort. Image 92, type
					// KEY_DIR_1 and the hidden player were filtered out above for the sub passes.
					// Any other character is drawn at once, before every sorted entry.
					if(app.gchr_atr_size_x[j] / 60 == 1
					&& app.gchr_char_type[j] != 2 && app.gchr_char_type[j] != KEY_DIR_SC_UP
					&& app.gchr_char_type[j] != 11 && app.gchr_char_type[j] != 14){
						//ｮｦｱｰｦ
						sort_tbl[i++] = (short)j;
					} else {
						//ｮｦｱｰｨｱ
						gchr_disp(app, j);
					}
				}
			}
		}
		//ｳ｡ｽ
		for(j = 0;j < i - 1;j++){
			// This is a bubble sort. Each pass over z moves the entry with the smaller y toward
			// the front, so the list ends in ascending y and entries higher on screen are drawn
			// first.
			for(z = i - 1;z > j;z--){
				if(sort_tbl[z] >= 20000){
					// Enemy rows are kept in cells, so they are multiplied by 60 to compare with
					// gchr_y. For example, emy_pos_y 2 gives 120, which sorts before a character
					// at y 150.
					err = (int)app.emy_pos_y[sort_tbl[z] - 20000] * 60;
				} else {
					err = app.gchr_y[sort_tbl[z]];
				}
				if(sort_tbl[z - 1] >= 20000){
					y = (int)app.emy_pos_y[sort_tbl[z - 1] - 20000] * 60;
				} else {
					y = app.gchr_y[sort_tbl[z - 1]];
				}
				//ｩｿｽｵｵｲｳｦﾏﾆ
				if(err < y || (sort_tbl[z - 1] < 9999 && app.gchr_image_num[sort_tbl[z - 1]] == 92)){
					// This swap uses x as temporary storage. x is otherwise unused in this method.
					x = sort_tbl[z];
					sort_tbl[z] = sort_tbl[z - 1];
					sort_tbl[z - 1] = (short)x;
				}
			}
		}
		//ｵﾐｩｿｾｯｻｯｯｻｷﾉﾊｻﾌﾞｰ
		for(j = 0;j < i;j++){
			// A value of 20000 or more is decoded back to an enemy slot; anything lower is a
			// character index.
			if(sort_tbl[j] >= 20000){
				emy_pos_draw(app, sort_tbl[j] - 20000);
			} else {
				gchr_disp(app, sort_tbl[j]);
			}
		}
	}


	//ｬｬｬｬｬｬｬｬｬｬｬｬｬｬｬｬｬｬｬｬｬｬｬｬｬｬｬｬｬｬｬｬｬｬｬｬｬｬｬｬｬｬｬｬｬｬｬｬｬｬｬｬｬｬｬｬｬｬｬｬｬｬｬｬｬｬｬｬｬ
	// ｪｦｱｰｦｵｨﾆﾉｱﾞ ｣ｬﾔｶﾉ喆
	// ｮｮｮｮｮｮｮｮｮｮｮｮｮｮｮｮｮｮｮｮｮｮｮｮｮｮｮｮｮｮｮｮｮｮｮｮｮｮｮｮｮｮｮｮｮｮｮｮｮｮｮｮｮｮｮｮｮｮｮｮｮｮｮｮｮｮｮｮｮｮｮｮｮｮｮ
	void char_disp_sub(GameLib app){
		// Draws only characters that char_disp skips: those with image 92, and the player while
		// scr_flg[KEY_DIR_23] is 2. They are walked from the highest index down, with the same
		// life and screen checks.
		int j;
		//入山ｦｦｦｲﾉｦｱｰｦ
		for(j = app.eveChrCnt - 1;j >= 0;j--){
			// ﾎﾞｻｽｱｦｲｮﾎ
			if((app.gchr_image_num[j] == 92) || (j == app.plyIdx && app.scr_flg[KEY_DIR_23] == 2)){
				// ｮｯｲｷｱﾉｦﾝｦﾆｬｿｸｰ
				if(gchr_chk_life(app, j) && chk_scr_area(app, j, app.gchr_x[j], app.gchr_y[j], 0)){
					//ｨｱ
					gchr_disp(app, j);
				}
			}
		}
	}


	//ｬｬｬｬｬｬｬｬｬｬｬｬｬｬｬｬｬｬｬｬｬｬｬｬｬｬｬｬｬｬｬｬｬｬｬｬｬｬｬｬｬｬｬｬｬｬｬｬｬｬｬｬｬｬｬｬｬｬｬｬｬｬｬｬｬｬｬｬｬ
	// ﾌｦｱｶｻｰｷｲﾉﾗﾝｦﾔｦｲﾉｦｱｰｦ喆
	// ｮｮｮｮｮｮｮｮｮｮｮｮｮｮｮｮｮｮｮｮｮｮｮｮｮｮｮｮｮｮｮｮｮｮｮｮｮｮｮｮｮｮｮｮｮｮｮｮｮｮｮｮｮｮｮｮｮｮｮｮｮｮｮｮｮｮｮｮｮｮｮｮｮｮｮ
	void char_disp_sub2(GameLib app){
		// Draws every living, on-screen character of type KEY_DIR_1, highest index first.
		// char_disp always leaves this type out.
		int j;
		//入山ｦｦｦｲﾉｦｱｰｦ
		for(j = app.eveChrCnt - 1;j >= 0;j--){
			if(app.gchr_char_type[j] == KEY_DIR_1 && gchr_chk_life(app, j)
			&& chk_scr_area(app, j, app.gchr_x[j], app.gchr_y[j], 0)){
				gchr_disp(app, j);
			}
		}
	}


	// ｨｰ ｷﾆｨﾏ喆
	void chara_worp(GameLib app, short chipx, short chipy, sbyte muki){
		// q_save_flg is raised only while scr_hensu[261] is 0. It is raised on both the deferred
		// and the immediate path.
		if(app.scr_hensu[261] == 0){
			app.q_save_flg = true;
		}
		// While efe_wait_pha is 1, the target cell and facing are only stored for later use, and
		// the player is not moved.
		if(app.efe_wait_pha == 1){
			app.efe_wait_worp_x = chipx;
			app.efe_wait_worp_y = chipy;
			app.efe_wait_worp_muki = muki;
		} else {
			// The immediate path moves the player, reinitialises the next-position data, and then
			// sets scr_flg[KEY_DIR_14].
			gctrl_chara_worp(app, app.plyIdx, chipx, chipy, muki);
			ply_next_pos_init(app);
			app.scr_flg[KEY_DIR_14] = KEY_DIR_2;
		}
	}


	//ｬｬｬｬｬｬｬｬｬｬｬｬｬｬｬｬｬｬｬｬｬｬｬｬｬｬｬｬｬｬｬｬｬｬｬｬｬｬｬｬｬｬｬｬｬｬｬｬｬｬｬｬｬｬｬｬｬｬｬｬｬｬｬｬｬｬｬｬｬ
	// ﾇｰﾎﾄﾄﾞ扁ﾊｰｼｰﾄ
	void worp_pos_para_set(GameLib app){
		// Copies the player's make position and facing into makParDat as three parameters and sets
		// makParCnt to 3 to match.
		app.makParCnt = 3;
		app.makParDat[0] = app.gchr_make_x[app.plyIdx];
		app.makParDat[1] = app.gchr_make_y[app.plyIdx];
		app.makParDat[2] = app.gchr_make_muki[app.plyIdx];
	}


	//ｬｬｬｬｬｬｬｬｬｬｬｬｬｬｬｬｬｬｬｬｬｬｬｬｬｬｬｬｬｬｬｬｬｬｬｬｬｬｬｬｬｬｬｬｬｬｬｬｬｬｬｬｬｬｬｬｬｬｬｬｬｬｬｬｬｬｬｬｬ
	// ｷｬｲﾉﾊｦﾙｽﾃｨﾝｦ喆
	// ｮｮｮｮｮｮｮｮｮｮｮｮｮｮｮｮｮｮｮｮｮｮｮｮｮｮｮｮｮｮｮｮｮｮｮｮｮｮｮｮｮｮｮｮｮｮｮｮｮｮｮｮｮｮｮｮｮｮｮｮｮｮｮｮｮｮｮｮｮｮｮｮｮｮｮ
	bool chk_scr_area(GameLib app, int num, int x, int y, int ofs){
		// Returns true when the character's box, with a 60-dot margin plus ofs on every side,
		// overlaps any view rect or, when scr_flg[KEY_DIR_SC_DN] is set, the main scroll rect.
		int i, sx, sy, ofsx, ofsy, wx, wy;
		sx = app.gchr_atr_size_x[num];
		sy = app.gchr_atr_size_y[num];
		// A width of zero or less replaces both sizes with 60, even if the height was valid.
		if(sx <= 0){
			sx = sy = 60;
		}
		// The bound is inclusive, so scr_hensu[290] is the last view index; a value of 0 still
		// checks one view.
		for(i = 0;i <= app.scr_hensu[290];i++){
			ofsx = app.v2_scr_x[i];
			ofsy = app.v2_scr_y[i];
			wx = app.v2_scr_put_dot_size_x[i];
			wy = app.v2_scr_put_dot_size_y[i];
			// While zoomed, each view is widened. For example, v2_scr_x 600 with screen_width 960
			// gives ofsx 120 and wx of the put size plus 960. The result is then clamped to the
			// scroll limits.
			if(layer_zoom[1] != 1.0f || zoom_normal_flg != 0){
				ofsx = app.v2_scr_x[i] - screen_width / 2;
				ofsy = app.v2_scr_y[i] - 380;
				wx = app.v2_scr_put_dot_size_x[i] + screen_width;
				wy = app.v2_scr_put_dot_size_y[i] + 640;
				if(ofsx < app.scr_min_x){
					ofsx = app.scr_min_x;
				}
				if(ofsy < app.scr_min_y){
					ofsy = app.scr_min_y;
				}
				if(ofsx + wx > app.scr_max_x){
					wx = app.scr_max_x - ofsx;
				}
				if(ofsy + wy > app.scr_max_y){
					wy = app.scr_max_y - ofsy;
				}
			}
			// This is a strict overlap test. For a view at 0 with width 960 and ofs 0, a 60-wide
			// character at x -100 has x + sx = -40 > -60, so it still counts as visible.
			if(x + sx > ofsx - ofs - 60 && x < ofsx + ofs + wx + 60
			&& y + sy > ofsy - ofs - 60 && y < ofsy + ofs + wy + 60){
				return true;
			}
		}
		// The main scroll rect is checked only after every view has failed, and only when its flag
		// is set.
		if(app.scr_flg[KEY_DIR_SC_DN] != 0){
			if(x + sx > app.scr_x - ofs - 60
			&& x < app.scr_x + ofs + app.scr_put_dot_size_x + 60
			&& y + sy > app.scr_y - ofs - 60
			&& y < app.scr_y + ofs + app.scr_put_dot_size_y + 60){
				return true;
			}
		}
		return false;
	}




	//ｬｬｬｬｬｬｬｬｬｬｬｬｬｬｬｬｬｬｬｬｬｬｬｬｬｬｬｬｬｬｬｬｬｬｬｬｬｬｬｬｬｬｬｬｬｬｬｬｬｬｬｬｬｬｬｬｬｬｬｬｬｬｬｬｬｬｬｬｬ
	// ｼｯｼｿﾙｽﾎﾞｳｽﾉｦｨﾔｦﾌﾟﾎﾝﾊﾟﾎﾗﾕﾏｲﾉﾉｹﾄﾄﾞﾆﾉﾗﾝｦ 
	// ｮｮｮｮｮｮｮｮｮｮｮｮｮｮｮｮｮｮｮｮｮｮｮｮｮｮｮｮｮｮｮｮｮｮｮｮｮｮｮｮｮｮｮｮｮｮｮｮｮｮｮｮｮｮｮｮｮｮｮｮｮｮｮｮｮｮｮｮｮｮｮ喆
	void bonus_status_up(GameLib app, int up_no, int idx){
		// Each up_no from 0 to 5 maps to one stat_add_set call. Cases 3 and 5 pass 2 as the fourth
		// argument and the others pass 1. Any other value changes nothing.
		switch(up_no)
		{
		case 0:
			// ﾎﾟｸｸ
			stat_add_set(app, idx, 2, 1, 1);
			break;
		case 1:
			// ｷﾜﾆ
			stat_add_set(app, idx, 3, 1, 1);
			break;
		case 2:
			// 个ｸｸﾀｲ
			stat_add_set(app, idx, 5, 1, 1);
			break;
		case 3:
			// ｳｸ
			stat_add_set(app, idx, 0, 2, 1);
			break;
		case 4:
			// 卯ｼ
			stat_add_set(app, idx, 4, 1, 1);
			break;
		case 5:
			// ｼ
			stat_add_set(app, idx, 1, 2, 1);
			break;
		}
	}

	//-----------------------------------------------------------
	void char_font_set(GameLib app, int flg){
		// Flag bits are handled in a fixed order: 1, 128, KEY_DIR_2, 2, KEY_DIR_18, 64. Several
		// bits in one call load all of their sheets in that sequence.
		if((flg & 1) != 0){
			// ﾌｩﾝﾄ
			image_ptn_set_name_png(app, "set", KEY_DIR_ANA_ALL3, sys00_ptn, 0, 6, KEY_ALL_WORK_IDX);
			image_ptn_set_name_png(app, "set", KEY_DIR_30, sys01_ptn, 320, 5, KEY_ALL_WORK_IDX);
			image_ptn_set_name_png(app, "set", KEY_DIR_17, sys05_ptn, 344, KEY_DIR_5, KEY_ALL_WORK_IDX);
			image_ptn_set_name_png(app, "set", 59, sys06_ptn, 345, KEY_DIR_11, KEY_ALL_WORK_IDX);
			// ﾊｶﾒﾝ
			image_ptn_set_name_png(app, "set1", KEY_DIR_25, null, -1, KEY_DIR_11, KEY_ALL_WORK_IDX);
		}
		if((flg & 128) != 0){
			// The map grid is rounded up to whole 60-dot cells. For example, 960 gives (1019) / 60
			// = 16 and 640 gives 699 / 60 = 11.
			app.map_put_size_x = (short)((screen_width + 59) / 60);
			app.map_put_size_y = (short)((screen_height + 59) / 60);
			app.map_cel_size = 60;
			app.map_cel_line_x = (short)((screen_width + 59) / 60);
			mov_yuka_chk_init(app);
			app_image_load();
			menu_bup_img_set(app);
		}
		//ﾓﾃﾞﾙﾃﾞｰﾀええ
		if((flg & KEY_DIR_2) != 0){ //16
			// cut_cen_data_flg is true only for the duration of the btl_chr_fbx_road_idx call and
			// is cleared right after it.
			shared_data.cut_cen_idx = 0;
			app.cut_cen_data_flg = true;
			// ﾍｲｲｰｲﾃｨｼｲｸｸﾎﾟﾎﾏｳ
			if(app.scr_hensu[269 + app.ply_fbx_load_idx] != -1
			&& app.scr_hensu[269 + app.ply_fbx_load_idx] >= app.sys_save[KEY_DIR_29]){
				btl_chr_fbx_road_idx(app, 0, app.ply_fbx_load_idx, 2);
			} else {
				btl_chr_fbx_road_idx(app, 0, app.ply_fbx_load_idx, 1);
			}
			app.cut_cen_data_flg = false;
		}
		// ｯｯｵｸﾜﾆ
		if((flg & 2) != 0){
			//入山ｦ
			{
				int i;
				// Fills image_ptn[1..Length-1] from the first column of chr_ptn_idx_tbl and leaves
				// index 0 untouched. Index 1 is then overwritten with KEY_DIR_MAX.
				int num = chr_ptn_idx_tbl.Length;
				for(i = 1;i < num;i++){
					app.image_ptn[i] = chr_ptn_idx_tbl[i][0];
				}
			}
			app.image_ptn[1] = KEY_DIR_MAX;
		}
		if((flg & KEY_DIR_18) != 0){
			// ｦｯｸﾊｶﾒﾝ
			image_ptn_set_name_png(app, "set1", 11, null, -1, KEY_DIR_7, KEY_ALL_WORK_IDX);
			image_ptn_set_name_png(app, "set1", KEY_DIR_MOVE, kumo01_ptn, 350, KEY_DIR_10, KEY_ALL_WORK_IDX);
			// ﾊｲﾝﾜﾆ
			if(app.map_op_del_flg){
				image_ptn_set_name_png(app, "set1", KEY_DIR_25, null, -1, KEY_DIR_11, KEY_ALL_WORK_IDX);
				image_ptn_set_name_png(app, "set", KEY_DIR_30, sys01_ptn, 320, 5, KEY_ALL_WORK_IDX);
				menu_bup_img_reset(app);
				app_image_load();
			}
		}
		if((flg & 64) != 0){ // USER_KEY_BUTTON_MAX
			// ｦｯｸﾊｶﾒﾝ
			image_ptn_set_name_png(app, "set1", 11, null, -1, KEY_DIR_5, KEY_ALL_WORK_IDX);
			//ｶｳﾍｱｷﾏﾆﾊﾔﾖｯｸｯﾞﾉﾏﾆﾊ喆
			if(top_obj_make_area_tbl[app.scr_hensu[299] - 1][0] == 2){
				image_ptn_set_name_png(app, "set1", KEY_DIR_MOVE,  kumo02_ptn, 353, KEY_DIR_12, KEY_ALL_WORK_IDX);
			}else{
				image_ptn_set_name_png(app, "set1", KEY_DIR_MOVE,  kumo00_ptn, 350, KEY_DIR_9, KEY_ALL_WORK_IDX);
			}
			// ﾊｲﾝﾜﾆ
			if(app.map_op_del_flg){
				image_ptn_set_name_png(app, "set1", KEY_DIR_25, null, -1, KEY_DIR_11, KEY_ALL_WORK_IDX);
				image_ptn_set_name_png(app, "set", KEY_DIR_30, sys01_ptn, 320, 5, KEY_ALL_WORK_IDX);
				menu_bup_img_reset(app);
				app_image_load();
			}
		}
	}

	//-----------------------------------------------------------
	void window_draw(GameLib app, int x, int y, int wh, int ht, int mode, int col_num, int rgb_alpha){
		// a is the fill opacity in percent. It starts at 100, and the blink, cursor and half bits
		// below can change it before any drawing.
		int a = 100;
		int c1, c2;
		int sc;
		int yw, yh, xw, xh;
		sc = 0;
		xh = 0;

		//vﾍﾠRｲﾌﾞﾜﾆﾊﾏﾄﾞﾙﾗ
		if((mode & 1048576) != 0){
			// The blink bit alternates every two sysTim ticks. Ticks 0 and 1 give KEY_DIR_ANA_ALL,
			// and ticks 2 and 3 give twice that.
			a = KEY_DIR_ANA_ALL + ((app.sysTim / 2) & 1) * KEY_DIR_ANA_ALL;
		}
		//ｵｯｸｽｷﾉﾑﾄﾞﾎﾗﾂ
		else if((mode & 16384) != 0){
			a = icade_col_par_get();
		}
		//ﾌﾞﾚﾝﾄｱﾙﾌｧｶｲｼｬｸｲｳﾉ
		if((mode & 32768) != 0){
			// Bit 32768 halves a when the cursor bit 16384 is also set; otherwise it forces a to
			// KEY_DIR_16.
			a = ((mode & 16384) != 0) ? (a / 2) : KEY_DIR_16;
		}
		//ﾊｲﾏｸ
		if((mode & 129) != 0){
			//vmode:KEY_DIR_2Q?ﾃｽﾄ
			if((mode & 128) == 0){
				//ﾃ｡ﾞﾌﾞﾘｵｼ
				c1 = win_col_tbl[col_num][0];
				c2 = win_col_tbl[col_num][1];
				// Both gradient colours are darkened channel by channel by a * rgb_alpha / 100.
				// For example, a 100 with rgb_alpha 50 gives 50, so the 0x20 (32) byte of 0x402000
				// becomes 16.
				a = a * rgb_alpha / 100;
				c1 = ((c1 & 0xff) * a / 100) | (((c1 >> 8) & 0xff) * a / 100) << 8 | (((c1 >> KEY_DIR_2) & 0xff) * a / 100) << KEY_DIR_2;
				c2 = ((c2 & 0xff) * a / 100) | (((c2 >> 8) & 0xff) * a / 100) << 8 | (((c2 >> KEY_DIR_2) & 0xff) * a / 100) << KEY_DIR_2;
				//ﾊｺﾊﾞﾆﾑﾄﾞﾔﾒﾖﾃ
				fillRectGradationRGB(x + 2, y + 2, wh - 4, ht - 4, c1, c2, 75, 75, 0);
			}
			//ノﾊｺﾊﾞｷ・・
			else if(col_num != 11){
				//ﾊ・ｦｼﾖｰ・

				yw = (wh - 8) * 65535 / 10;
				yh = (ht - 8) * 65535 / 62;
				xw = (yw * 100 + 58982) / 65535;
				xh = (yh * 100 + 58982) / 65535;
				draw_ptn_sub2(app, win_col_ptn_tbl[col_num],
					x + 4, y + 4, xw, xh, 0, 100, a * rgb_alpha / 100, 0, 0, 0, 0, 0, 0);
			}
			//ｳﾜｸ
			yw = (wh - 8) * 65535 / KEY_DIR_8;
			yh = (ht - 8) * 65535 / KEY_DIR_8;
			xw = (yw * 100 + 58982) / 65535;
			xh = (yh * 100 + 58982) / 65535;
			draw_ptn_sub2(app, 178, x + 4, y, xw, 100, 0, 100, rgb_alpha, 0, 0, 0, 0, 0, 0);
			draw_ptn_sub2(app, 184, x + 4, y + ht - KEY_DIR_8, xw, 100, 0, 100, rgb_alpha, 0, 0, 0, 0, 0, 0);
			draw_ptn_sub2(app, 180, x, y + 4, 100, xh, 0, 100, rgb_alpha, 0, 0, 0, 0, 0, 0);
			draw_ptn_sub2(app, 182, x + wh - KEY_DIR_8, y + 4, 100, xh, 0, 100, rgb_alpha, 0, 0, 0, 0, 0, 0);
			draw_ptn_sub2(app, 191, x, y + 4, 100, xh, 0, 100, rgb_alpha, 0, 0, 0, 0, 0, 0);
			draw_ptn_sub2(app, 192, x + wh - KEY_DIR_8, y + 4, 100, xh, 0, 100, rgb_alpha, 0, 0, 0, 0, 0, 0);
			draw_ptn_sub2(app, 177, x, y, 100, 100, 0, 100, rgb_alpha, 0, 0, 0, 0, 0, 0);
			draw_ptn_sub2(app, 188, x + wh - KEY_DIR_8, y, 100, 100, 0, 100, rgb_alpha, 0, 0, 0, 0, 0, 0);
			draw_ptn_sub2(app, 190, x + wh - KEY_DIR_8, y + ht - KEY_DIR_8, 100, 100, 0, 100, rgb_alpha, 0, 0, 0, 0, 0, 0);
			draw_ptn_sub2(app, 189, x, y + ht - KEY_DIR_8, 100, 100, 0, 100, rgb_alpha, 0, 0, 0, 0, 0, 0);
		}
		//ﾊｲﾊﾞｺﾆﾉｷｯ
		else if((mode & 1028) != 0){
			// Fills the whole box with the frame colours (columns 2 and 3). Strip 203 is drawn for
			// col_num 1 and strip 204 for every other colour; the top and bottom strips are drawn
			// unless SYS_KEY_BUTTON_MOVE_END is set.
			c1 = win_col_tbl[col_num][2];
			c2 = win_col_tbl[col_num][3];
			fillRectGradationRGB(x, y, wh, ht, c1, c2, 75, 75, 0);
			yw = wh * 65535 / 948;
			xw = (yw * 100 + 58982) / 65535;
			//foot_hab_kyodaute
			if(col_num != 1) sc = 1;
			if((mode & SYS_KEY_BUTTON_MOVE_END) == 0){
				draw_ptn_sub(app, 203 + sc, x, y, xw, 100, 0);
				draw_ptn_sub(app, 203 + sc, x, y + ht - 4, xw, 100, 0);
			}
		}
		//ｷｪﾖﾜｸ
		else if((mode & 8) != 0){
			// ｦ微ｲﾊﾞ
			//ﾄ个ｻﾊ刄
			if(col_num != 11){
				//ﾓﾊｵｽまﾃｽﾄ
				if(col_num == 6){
					// Colour 6 scales to pattern 205's measured size instead of the fixed 10x62,
					// so that box's fill follows whatever size its sheet has.
					yw = (wh - 8) * 65535 / get_ptn_width(app, 205);
					yh = (ht - 8) * 65535 / get_ptn_height(app, 205);
					xw = (yw * 100 + 58982) / 65535;
					xh = (yh * 100 + 58982) / 65535;
				}else{
					yw = (wh - 8) * 65535 / 10;
					yh = (ht - 8) * 65535 / 62;
					xw = (yw * 100 + 58982) / 65535;
					xh = (yh * 100 + 58982) / 65535;
				}
				draw_ptn_sub2(app, win_col_ptn_tbl[col_num],
					x + 4, y + 4, xw, xh, 0, 100, a * rgb_alpha / 100, 0, 0, 0, 0, 0, 0);
			}
			//ｳﾜｸ
			yw = (wh - 8) * 65535 / KEY_DIR_8;
			yh = (ht - 8) * 65535 / KEY_DIR_8;
			xw = (yw * 100 + 58982) / 65535;
			xh = (yh * 100 + 58982) / 65535;
			draw_ptn_sub2(app, 178, x + 4, y, xw, 100, 0, 100, rgb_alpha, 0, 0, 0, 0, 0, 0);
			draw_ptn_sub2(app, 184, x + 4, y + ht - KEY_DIR_8, xw, 100, 0, 100, rgb_alpha, 0, 0, 0, 0, 0, 0);
			draw_ptn_sub2(app, 180, x, y + 4, 100, xh, 0, 100, rgb_alpha, 0, 0, 0, 0, 0, 0);
			draw_ptn_sub2(app, 182, x + wh - KEY_DIR_8, y + 4, 100, xh, 0, 100, rgb_alpha, 0, 0, 0, 0, 0, 0);
			draw_ptn_sub2(app, 191, x, y + 4, 100, xh, 0, 100, rgb_alpha, 0, 0, 0, 0, 0, 0);
			draw_ptn_sub2(app, 177, x, y, 100, 100, 0, 100, rgb_alpha, 0, 0, 0, 0, 0, 0);
			draw_ptn_sub2(app, 179, x + wh - KEY_DIR_8, y, 100, 100, 0, 100, rgb_alpha, 0, 0, 0, 0, 0, 0);
			draw_ptn_sub2(app, 185, x + wh - KEY_DIR_8, y + ht - KEY_DIR_8, 100, 100, 0, 100, rgb_alpha, 0, 0, 0, 0, 0, 0);
			draw_ptn_sub2(app, 189, x, y + ht - KEY_DIR_8, 100, 100, 0, 100, rgb_alpha, 0, 0, 0, 0, 0, 0);
		}
		//降ｨﾝｰﾜｸ
		else if((mode & KEY_DIR_2) != 0){
			// ノﾊｺﾊﾞ
			//ﾄ个ｻﾊ刄
			if(col_num != 11){
				//ﾓﾊｵｽまﾃｽﾄ
				if(col_num == 6){
					yw = (wh - 8) * 65535 / get_ptn_width(app, 205);
					yh = (ht - 8) * 65535 / get_ptn_height(app, 205);
					xw = (yw * 100 + 58982) / 65535;
					xh = (yh * 100 + 58982) / 65535;
				}else{
					yw = (wh - 8) * 65535 / 10;
					yh = (ht - 8) * 65535 / 62;
					xw = (yw * 100 + 58982) / 65535;
					xh = (yh * 100 + 58982) / 65535;
				}
				draw_ptn_sub2(app, win_col_ptn_tbl[col_num],
					x + 4, y + 4, xw, xh, 0, 100, a * rgb_alpha / 100, 0, 0, 0, 0, 0, 0);
			}
			//ｳﾜｸ
			yw = (wh - 8) * 65535 / KEY_DIR_8;
			yh = (ht - 8) * 65535 / KEY_DIR_8;
			xw = (yw * 100 + 58982) / 65535;
			xh = (yh * 100 + 58982) / 65535;
			// This frame matches the bit-8 style except for two corners (186 and 183), and it has
			// no extra left edge overlay.
			draw_ptn_sub2(app, 178, x + 4, y, xw, 100, 0, 100, rgb_alpha, 0, 0, 0, 0, 0, 0);
			draw_ptn_sub2(app, 184, x + 4, y + ht - KEY_DIR_8, xw, 100, 0, 100, rgb_alpha, 0, 0, 0, 0, 0, 0);
			draw_ptn_sub2(app, 180, x, y + 4, 100, xh, 0, 100, rgb_alpha, 0, 0, 0, 0, 0, 0);
			draw_ptn_sub2(app, 182, x + wh - KEY_DIR_8, y + 4, 100, xh, 0, 100, rgb_alpha, 0, 0, 0, 0, 0, 0);
			draw_ptn_sub2(app, 186, x, y, 100, 100, 0, 100, rgb_alpha, 0, 0, 0, 0, 0, 0);
			draw_ptn_sub2(app, 179, x + wh - KEY_DIR_8, y, 100, 100, 0, 100, rgb_alpha, 0, 0, 0, 0, 0, 0);
			draw_ptn_sub2(app, 185, x + wh - KEY_DIR_8, y + ht - KEY_DIR_8, 100, 100, 0, 100, rgb_alpha, 0, 0, 0, 0, 0, 0);
			draw_ptn_sub2(app, 183, x, y + ht - KEY_DIR_8, 100, 100, 0, 100, rgb_alpha, 0, 0, 0, 0, 0, 0);
		}
		//ｾｪｯｨﾝｰﾜｸ
		else if((mode & 544) != 0){
			//kaiwa_waku_tousei
			if((mode & SYS_KEY_BUTTON_OFF) == 0){
				// The gradient is skipped when SYS_KEY_BUTTON_OFF is set. The frame below always
				// uses alpha 100 and ignores rgb_alpha.
				fillRectGradationRGB(x, y, wh, ht, 0x36007F, 0, 80, 80, 0);
			}
			// ﾊ・ｦｼﾖｰ・
			yw = (wh - 8) * 65535 / KEY_DIR_8;
			yh = (ht - 8) * 65535 / KEY_DIR_8;
			xw = (yw * 100 + 58982) / 65535;
			xh = (yh * 100 + 58982) / 65535;
			draw_ptn_sub2(app, 178, x + 4, y, xw, 100, 0, 100, 100, 0, 0, 0, 0, 0, 0);
			draw_ptn_sub2(app, 184, x + 4, y + ht - KEY_DIR_8, xw, 100, 0, 100, 100, 0, 0, 0, 0, 0, 0);
			draw_ptn_sub2(app, 180, x, y + 4, 100, xh, 0, 100, 100, 0, 0, 0, 0, 0, 0);
			draw_ptn_sub2(app, 182, x + wh - KEY_DIR_8, y + 4, 100, xh, 0, 100, 100, 0, 0, 0, 0, 0, 0);
			draw_ptn_sub2(app, 186, x, y, 100, 100, 0, 100, 100, 0, 0, 0, 0, 0, 0);
			draw_ptn_sub2(app, 179, x + wh - KEY_DIR_8, y, 100, 100, 0, 100, 100, 0, 0, 0, 0, 0, 0);
			draw_ptn_sub2(app, 185, x + wh - KEY_DIR_8, y + ht - KEY_DIR_8, 100, 100, 0, 100, 100, 0, 0, 0, 0, 0, 0);
			draw_ptn_sub2(app, 183, x, y + ht - KEY_DIR_8, 100, 100, 0, 100, 100, 0, 0, 0, 0, 0, 0);
		}
		//メニュウー
		else if((mode & SYS_KEY_BUTTON_ON) != 0){
			//vﾞﾞｰﾌﾄﾞﾏﾝﾎﾞｳﾉﾊｦﾄﾞﾈ
			yw = (wh - 62) * 65535 / 4;
			yh = (ht - 62) * 65535 / 4;
			xw = (yw * 100 + 58982) / 65535;
			xh = (yh * 100 + 58982) / 65535;
			if(xw > 0){
				draw_ptn_sub2(app, 260, x + KEY_DIR_17, y, xw, 100, 0, 100, 100, 0, 0, 0, 0, 0, 0);
				draw_ptn_sub2(app, 262, x + KEY_DIR_17, y + ht - KEY_DIR_21, xw, 100, 0, 100, 100, 0, 0, 0, 0, 0, 0);
			}
			if(xh > 0){
				draw_ptn_sub2(app, 261, x, y + KEY_DIR_17, 100, xh, 0, 100, 100, 0, 0, 0, 0, 0, 0);
				draw_ptn_sub2(app, 263, x + wh - KEY_DIR_21, y + KEY_DIR_17, 100, xh, 0, 100, 100, 0, 0, 0, 0, 0, 0);
			}
			draw_ptn_sub2(app, 256, x, y, 100, 100, 0, 100, 100, 0, 0, 0, 0, 0, 0);
			draw_ptn_sub2(app, 257, x + wh - KEY_DIR_21, y, 100, 100, 0, 100, 100, 0, 0, 0, 0, 0, 0);
			draw_ptn_sub2(app, 259, x + wh - KEY_DIR_21, y + ht - KEY_DIR_21, 100, 100, 0, 100, 100, 0, 0, 0, 0, 0, 0);
			draw_ptn_sub2(app, 258, x, y + ht - KEY_DIR_21, 100, 100, 0, 100, 100, 0, 0, 0, 0, 0, 0);
		}
		//dｲｼﾟ
		else if((mode & 64) != 0){ // USER_KEY_BUTTON_MAX
			//sｶｺ
			if((mode & 1064960) != 0){
				//cｲﾓﾉﾔｦﾃﾝｦﾆｬ
				fillRectRGB(x, y, wh, ht, ((255 * a / 100) & 255) | ((((124 * a / 100)) & 255) << 8) | ((((93 * a / 100)) & 255) << KEY_DIR_2) | 0x7F000000, 0, 1);
			}else{
				fillRectRGB(x, y, wh, ht, 0x7F000000, 0, 1);
			}
		}
		//test...
		else if((mode & 4096) != 0){
			yw = wh * 65535 / 948;
			xw = (yw * 100 + 58982) / 65535;
			if(col_num != 1) sc = 1;
			// The same strip choice as the 1028 style, plus end caps 316 and 317 at each side.
			draw_ptn_sub(app, 203 + sc, x, y, xw, 100, 0);
			draw_ptn_sub(app, 203 + sc, x, y + ht - 4, xw, 100, 0);
			draw_ptn_sub(app, 316, x - 6, y, 100, 100, 0);
			draw_ptn_sub(app, 317, x + wh - 4, y, 100, 100, 0);
		}
	}

	//ｬｬｬｬｬｬｬｬｬｬｬｬｬｬｬｬｬｬｬｬｬｬｬｬｬｬｬｬｬｬｬｬｬｬｬｬｬｬｬｬｬｬｬｬｬｬｬｬｬｬｬｬｬｬｬｬｬｬｬｬｬｬｬｬｬｬｬｬｬ
	// ﾊｪＦｰﾆｫﾉﾂﾆｨﾏ喆
	// ｮｮｮｮｮｮｮｮｮｮｮｮｮｮｮｮｮｮｮｮｮｮｮｮｮｮｮｮｮｮｮｮｮｮｮｮｮｮｮｮｮｮｮｮｮｮｮｮｮｮｮｮｮｮｮｮｮｮｮｮｮｮｮｮｮｮｮｮｮｮｮｮ
	void name_window_draw(GameLib app, int x, int y, int wh, int ht){
		// The width and height arguments are not used. The box is always 366 by KEY_DIR_ANA_ALL3,
		// with mode 1 and colour 7.
		window_draw(app, x, y, 366, KEY_DIR_ANA_ALL3, 1, 7, 100);
	}


	//ｬｬｬｬｬｬｬｬｬｬｬｬｬｬｬｬｬｬｬｬｬｬｬｬｬｬｬｬｬｬｬｬｬｬｬｬｬｬｬｬｬｬｬｬｬｬｬｬｬｬｬｬｬｬｬｬｬｬｬｬｬｬｬｬｬｬｬｬｬ
	// ﾒﾞｻﾞｵﾞｸｸｷﾄﾞ喆
	// ｮｮｮｮｮｮｮｮｮｮｮｮｮｮｮｮｮｮｮｮｮｮｮｮｮｮｮｮｮｮｮｮｮｮｮｮｮｮｮｮｮｮｮｮｮｮｮｮｮｮｮｮｮｮｮｮｮｮｮｮｮｮｮｮｮｮｮｮｮｮｮｮ
	void msg_window_draw(GameLib app, int x, int y, int mode){
		//ﾃ｡ﾞﾌﾞﾘｵｼ
		fillRectGradationRGB(x, y, screen_width, 160, 0x38495A, 0x1E2533, 70, 70, 0);
		int ww = screen_width * 65535 / 948;
		// Strip 203 is scaled to the screen width over 948. For example, 960 gives ww 66364 and xw
		// 102. It is drawn along the top and bottom edges of the 160-high box.
		int xw = (ww * 100 + 58982) / 65535;
		//foot_hab_kyodaute
		draw_ptn_sub(app, 203, x, y, xw, 100, 0);
		draw_ptn_sub(app, 203, x, y + 160 - 4, xw, 100, 0);
	}
	void msg_window_draw2(GameLib app, int x, int y, int mode, int heigth){
		//ﾃ｡ﾞﾌﾞﾘｵｼ
		fillRectGradationRGB(x, y, screen_width, heigth, 0x38495A, 0x1E2533, 70, 70, 0);
		// Same as msg_window_draw, but the height comes from the caller and the bottom strip sits
		// at heigth - 4.
		int ww = screen_width * 65535 / 948;
		int xw = (ww * 100 + 58982) / 65535;
		//foot_hab_kyodaute
		draw_ptn_sub(app, 203, x, y, xw, 100, 0);
		draw_ptn_sub(app, 203, x, y + heigth - 4, xw, 100, 0);
	}

	//ｴｰｬｩﾄﾞ
	void sel_window_draw(GameLib app, int x, int y,string[] str_tbl, string[] btn_str_tbl, int sel_max, int sel, int key_start, int key_add){
		// Forwards to sel_window_draw_sub with no enable table, cursor use off, and icon mode 0.
		sel_window_draw_sub(app, x, y, str_tbl, btn_str_tbl, null, sel_max, sel, key_start, key_add, 0, 0);
	}
	//eｴｰｬｩﾄﾞ
	void sel_window_draw_sub(GameLib app, int x, int y,string[] str_tbl, string[] btn_str_tbl, int[] btn_enable_tbl, int sel_max, int sel, int key_start, int key_add, int cur_use, int ico_mode){
		int i, mode, wc;		
		int p;
		int bw;
		int ofs;
		string[] btn_str_tbl_wk = new string[6];
		// ｱｰｯ弱ﾞﾆｨﾏｳ。
		ofs = sel_max - 1;
		// A first entry of "%P" or "%P2" replaces the labels with player icons, at most six to fit
		// btn_str_tbl_wk. With "%P2", players whose scr_hensu[269 + i] is 0 become "%P0" and are
		// greyed.
		if(btn_str_tbl[0] == "%P" || btn_str_tbl[0] == "%P2"){
			// ﾃｨﾖｺｲｲﾆｶｱｽ
			if(ico_mode == 0) p = player_num_get(app);
			else p = sel_max;
			for(i = 0;i < p;i++){
				if(btn_str_tbl[0] == "%P2" && app.scr_hensu[269 + i] == 0){
					btn_str_tbl_wk[i] = "%P0";
				}else{
					btn_str_tbl_wk[i] = "%P";
				}
			}
			btn_str_tbl = btn_str_tbl_wk;
			ofs += 5;
		}
		// ｦｯｸﾊｶﾒﾝ
		window_draw(app, x, y, 944, 230, 1, 5, 100);
		__setColor(app, 0xffffff);
		setShadowColor(app, 0x000000);
		for(i = 0;i < str_tbl.Length;i++){
			drawString_sub(app, str_tbl[i], 480, y + KEY_DIR_8 + i * KEY_DIR_18, 9);	
		}
		for(i = 0;i < sel_max;i++){
			__setColor(app, 0xffffff);
			wc = 0;
			mode = KEY_DIR_2;
			bw = 100;
			// The selected button is highlighted only when sys_save[KEY_DIR_17] or cur_use is
			// nonzero. It then gets colour 4, the cursor bit and yellow text.
			if(i == sel){
				if(app.sys_save[KEY_DIR_17] != 0 || cur_use != 0){
					wc = 4;
					mode |= 16384;
					__setColor(app, 0xffff00);
				}
			}
			// A nonzero enable entry dims the button to KEY_DIR_ANA_ALL and greys its text. Such
			// buttons also get no key further down.
			if(btn_enable_tbl != null &&
				btn_enable_tbl[i] != 0){
				bw = KEY_DIR_ANA_ALL;
				__setColor(app, 0x949494);
			}
			// ﾋｷﾖｼﾏｺﾆﾖｼ
			if(btn_str_tbl[i].IndexOf("%P") >= 0){
				if(btn_str_tbl[i] == "%P0"){
					bw = KEY_DIR_ANA_ALL;
					__setColor(app, 0x949494);
				}
				// For icons, bw is recoded as a state: 0 normal, 1 dimmed, 2 cursor, 3 cursor
				// dimmed. wc then carries the alpha: the cursor fade when highlighted, otherwise
				// the old bw.
				if((mode & 16384) != 0){
					wc = icade_col_par_get();
					if(bw == 100){
						bw = 2;
					}else{
						bw = 3;
					}
				}else{
					wc = bw;
					if(bw == 100){
						bw = 0;
					}else{
						bw = 1;
					}
				}
				//4・?dkens_t...dkens_tb[sel_max]
				//vstate:KEY_DIR_2
				//vcol:wc
				if(ico_mode == 0){
					menu_bup_draw_sub(app, x + sel_btn_pos_tbl[ofs,0] + i * sel_btn_pos_tbl[ofs,2], y + 124, app.scr_hensu[269 + i], 7, 0, bw, 0, -1);
				}else if(ico_mode == 2){
					draw_ptn_sub2(app, KEY_SENSOR_INIT, x + sel_btn_pos_tbl[ofs,0] + i * sel_btn_pos_tbl[ofs,2] + 5, y + 124, 133, 133, 0, 100, wc, 0,0,0,0,0,0);
				}else{
					draw_ptn_sub2(app, KEY_DIR_MOVE + i, x + sel_btn_pos_tbl[ofs,0] + i * sel_btn_pos_tbl[ofs,2] + 5, y + 124, 133, 133, 0, 100, wc, 0,0,0,0,0,0);
				}
				// mode is reused here as a flag, 1 for icon buttons and 0 for text buttons. It
				// sets the touch height below: 90 for icons, 70 for text.
				mode = 1;
			}else{
				//dkens_tbkens_t[vcounn]
				window_draw(app, x + sel_btn_pos_tbl[ofs,0] + i * sel_btn_pos_tbl[ofs,2], y + 124 - 1, sel_btn_pos_tbl[ofs,1], 70, mode, wc, bw);
				drawString_sub(app, btn_str_tbl[i], x + sel_btn_pos_tbl[ofs,0] + i * sel_btn_pos_tbl[ofs,2] + sel_btn_pos_tbl[ofs,1] / 2, y + 124 - 1 + KEY_DIR_10, 9);
				mode = 0;
			}
			// A key_start of -1 registers no keys. Otherwise ids step up by i, or down when
			// key_add is nonzero; for example, key_start 10 with key_add 1 gives the third button
			// id 8.
			if(key_start != -1){
				if(btn_enable_tbl == null || btn_enable_tbl[i] == 0){
					if(mode == 0){
						if(key_add == 0){
							sys_key_req(key_start + i, x + sel_btn_pos_tbl[ofs,0] + i * sel_btn_pos_tbl[ofs,2], y + 124 - 1, sel_btn_pos_tbl[ofs,1], 70, 1, 2);
						}else{
							sys_key_req(key_start - i, x + sel_btn_pos_tbl[ofs,0] + i * sel_btn_pos_tbl[ofs,2], y + 124 - 1, sel_btn_pos_tbl[ofs,1], 70, 1, 2);
						}
					}else{
						if(key_add == 0){
							sys_key_req(key_start + i, x + sel_btn_pos_tbl[ofs,0] + i * sel_btn_pos_tbl[ofs,2], y + 124 - 1, sel_btn_pos_tbl[ofs,1], 90, 1, 2);
						}else{
							sys_key_req(key_start - i, x + sel_btn_pos_tbl[ofs,0] + i * sel_btn_pos_tbl[ofs,2], y + 124 - 1, sel_btn_pos_tbl[ofs,1], 90, 1, 2);
						}
					}
				}
			}
		}
	}

	// window_draw in its plain colour; a frame with the cursor bit (16384) takes colour 4, as the
	// title's selected boxes do.
	void window_draw3(GameLib app, int x, int y, int wh, int ht, int mode){
		window_draw(app, x, y, wh, ht, mode, ((mode & 16384) != 0) ? 4 : 0, 100);
	}

	// Dims whatever lies under a full-screen menu (map, battle or title) to a quarter.
	void draw_menu_back(GameLib app){
		fillRectRGB(0, 0, 960, 640, unchecked((int)0xC0000000), 0, 1);
	}
}
