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
}
