using UnityEngine;
using UnityEngine.Networking;
using UnityEngine.SceneManagement;

public partial class gameSystem {
	private void cock_disp(GameLib app) {
		if (app.map_rewrite_flg != 0) {
			app.map_rewrite_flg = 0;
		}

		int zcptDrw = app.cptDrw;
		app.cptDrw = 0;

		int zcptDrw1 = cock_wrt(app, zcptDrw);
		app.cptDrw |= zcptDrw & ~zcptDrw1;  

		procSetumeiWinCtrl(app);

		if (app.scr_flg[59] != 0) {
			__setColor(app, 0);
			if (app.scr_flg[59] == 1 || app.scr_flg[59] == 5) {
				if (app.scr_flg[59] == 5) {
					_fillRect(0, 0, 960, 480 + screen_ofy);
				} else {
					_fillRect(0, 0, 960, 640);
				}
			} else if (app.scr_flg[59] == 3 || app.scr_flg[59] == 6) {
				__setColor(app, 0xFFFFFF);
				if (app.scr_flg[59] == 6) {
					_fillRect(0, 0, 960, 480 + screen_ofy);
				} else {
					_fillRect(0, 0, 960, 640);
				}
			}
		}

		if (app.btl_pha == KEY_DIR_3) {
			str_canvas_flush();
		}

		if (app.efe_draw_flg != 0 && (app.efe_draw_flg & 128) == 0) {
			efe_draw(app);
		}

		if (app.gamPha != KEY_DIR_20 && app.rireki_disp_flg == 0) {
			cock_waku_draw(app, 0);
		}
	
		map_name_ctrl(app);

		if (app.top_msg_tbl_cnt > 0) {
			top_msg_draw(app);
		}

		if (app.rireki_disp_flg != 0) {
			rireki_draw(app);
		}
		if (twitter_req_stat != 0) {
			twitter_draw(app);
		}
	}

	// Drawn last over a screen. Mode 0 (field and menus) steps the cockpit fade that
	// menu_ckpt_item_draw reads: the buttons dim to half while the player has moved in the last
	// KEY_DIR_26 frames (cock_half_wait) and come back once he stands still. Mode 1 (battle) keeps
	// them opaque. The frame then covers what a wider or taller screen shows outside the 960x640
	// layout.
	private void cock_waku_draw(GameLib app, int mode) {
		int col = unchecked((int)0xFF000000);
		if (mode == 0 && app.cock_half_wait < KEY_DIR_26) {
			if (app.cock_draw_alpha > 50) {
				app.cock_draw_alpha -= 5;
			}
		} else if (app.cock_draw_alpha < 100) {
			app.cock_draw_alpha += 5;
		}
		if (screen_ofx > 0) {
			fillRectRGB(-screen_ofx, -screen_ofy, screen_ofx, screen_height, col, 0, 1);
			fillRectRGB(960, -screen_ofy, screen_ofx, screen_height, col, 0, 1);
		}
		if (screen_ofy > 0) {
			fillRectRGB(0, -screen_ofy, 960, screen_ofy, col, 0, 1);
			fillRectRGB(0, 640, 960, screen_ofy, col, 0, 1);
		}
	}

	// The remarks queued by the script code %T. Slot i shows top_msg[i] over character
	// top_msg_tbl[i][0], moved by [3] and [4], in col_tbl colour [1]. [6] counts the frames left
	// (0 keeps the remark until the message that set it ends) and frees the slot when it runs out.
	private void top_msg_draw(GameLib app) {
		int i, x, y, chr, c;
		int cnt = 0;
		int keep_col = shared_data.now_col;
		for (i = 0; i < KEY_DIR_16; i++) {
			chr = app.top_msg_tbl[i][0];
			if (chr == 9999) {
				continue;
			}
			if (app.top_msg[i].Length > 0 && chr >= 0 && chr < app.eveChrCnt) {
				// The same screen position fukidasi_draw puts a speech bubble at.
				x = app.gchr_x[chr] - app.scr_x + app.map_write_ofx + app.map_stop_err_ofx - screen_ofx + app.gchr_atr_size_x[chr] / 2;
				y = app.gchr_y[chr] - app.scr_y + app.map_write_ofy - screen_ofy - (int)(app.gchr_z[chr] / 4096f) - 60;
				c = app.top_msg_tbl[i][1];
				__setColor(app, (c >= 0 && c < col_tbl.Length) ? col_tbl[c] : 0xffffff);
				setHutiColor(app, 0);
				drawString_sub(app, app.top_msg[i], x + app.top_msg_tbl[i][3], y + app.top_msg_tbl[i][4], 5);
			}
			if (app.top_msg_tbl[i][6] > 0) {
				app.top_msg_tbl[i][6]--;
				if (app.top_msg_tbl[i][6] == 0) {
					app.top_msg_tbl[i][0] = 9999;
					app.top_msg[i] = string.Empty;
					continue;
				}
			}
			cnt++;
		}
		app.top_msg_tbl_cnt = cnt;
		__setColor(app, keep_col);
	}
}
