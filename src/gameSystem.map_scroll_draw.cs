public partial class gameSystem {
	private int[][]	map_sea_ofs_tbl						= {};
	private int[][]	shake_pos_tbl						= {};
	/// <summary>
	/// Moves the main camera and the minimap camera so the point (xpos, ypos) stays near the middle
	/// of each view. A camera moves only when the point drifts more than half a cell from its
	/// centre, and then only by the excess. For example, with a cell size of 60, scr_x 0, view
	/// width 600 and xpos 400, the centre is 300, so a is 100 and scr_x moves by 100 - 30 to 70.
	/// Each result is clamped to the map bounds.
	/// </summary>
	private void scroll_base_pos_get(GameLib app, int xpos, int ypos) {
		// a is the signed distance from the view centre to the point. Positive means the point is
		// to the right of the centre.
		int a = xpos - (app.scr_x + app.scr_put_dot_size_x / 2);
		if (a > app.map_cel_size / 2) {
			app.scr_x += a - app.map_cel_size / 2;
			// The right edge clamp keeps the whole view width inside scr_max_x.
			if (app.scr_x > app.scr_max_x - app.scr_put_dot_size_x) {
				app.scr_x = app.scr_max_x - app.scr_put_dot_size_x;
			}
		}
		if (a < -app.map_cel_size / 2) {
			// a is below minus half a cell here, so this sum is negative and moves the view left
			// by the excess.
			app.scr_x += a - -app.map_cel_size / 2;
			if (app.scr_x < app.scr_min_x) {
				app.scr_x = app.scr_min_x;
			} else if (app.scr_x > app.scr_max_x - app.scr_put_dot_size_x) {
				app.scr_x = app.scr_max_x - app.scr_put_dot_size_x;
			}
		}
		a = ypos - (app.scr_y + app.scr_put_dot_size_y / 2);
		if (a > app.map_cel_size / 2) {
			app.scr_y += a - app.map_cel_size / 2;
			if (app.scr_y > app.scr_max_y - app.scr_put_dot_size_y) {
				app.scr_y = app.scr_max_y - app.scr_put_dot_size_y;
			}
		}
		if (a < -app.map_cel_size / 2) {
			app.scr_y += a - -app.map_cel_size / 2;
			if (app.scr_y < app.scr_min_y) {
				app.scr_y = app.scr_min_y;
			} else if (app.scr_y > app.scr_max_y - app.scr_put_dot_size_y) {
				app.scr_y = app.scr_max_y - app.scr_put_dot_size_y;
			}
		}
		// The minimap camera repeats the same steps with its own position and size. Its left and
		// up threshold is a full cell instead of half a cell.
		a = xpos - (app.mini_scr_x + app.mini_scr_put_dot_size_x / 2);
		if (a > app.map_cel_size / 2) {
			app.mini_scr_x += a - app.map_cel_size / 2;
			if (app.mini_scr_x > app.scr_max_x - app.mini_scr_put_dot_size_x) {
				// When the minimap is wider than the map's right bound, it is pinned to scr_min_x
				// and its dot width is cut to scr_max_x. The width change persists in app.
				if (app.scr_max_x - app.mini_scr_put_dot_size_x < 0) {
					app.mini_scr_x = app.scr_min_x;
					app.mini_scr_put_dot_size_x = app.scr_max_x;
				} else {
					app.mini_scr_x = app.scr_max_x - app.mini_scr_put_dot_size_x;
				}
			}
		}
		if (a < -app.map_cel_size) {
			app.mini_scr_x += a - -app.map_cel_size;
			if (app.mini_scr_x < app.scr_min_x) {
				app.mini_scr_x = app.scr_min_x;
			} else if (app.mini_scr_x > app.scr_max_x - app.mini_scr_put_dot_size_x) {
				if (app.scr_max_x - app.mini_scr_put_dot_size_x < 0) {
					app.mini_scr_x = app.scr_min_x;
					app.mini_scr_put_dot_size_x = app.scr_max_x;
				} else {
					app.mini_scr_x = app.scr_max_x - app.mini_scr_put_dot_size_x;
				}
			}
		}
		a = ypos - (app.mini_scr_y + app.mini_scr_put_dot_size_y / 2);
		if (a > app.map_cel_size / 2) {
			app.mini_scr_y += a - app.map_cel_size / 2;
			if (app.mini_scr_y > app.scr_max_y - app.mini_scr_put_dot_size_y) {
				if (app.scr_max_y - app.mini_scr_put_dot_size_y < 0) {
					app.mini_scr_y = app.scr_min_y;
					app.mini_scr_put_dot_size_y = app.scr_max_y;
				} else {
					app.mini_scr_y = app.scr_max_y - app.mini_scr_put_dot_size_y;
				}
			}
		}
		if (a < -app.map_cel_size) {
			app.mini_scr_y += a - -app.map_cel_size;
			if (app.mini_scr_y < app.scr_min_y) {
				app.mini_scr_y = app.scr_min_y;
			} else if (app.mini_scr_y > app.scr_max_y - app.mini_scr_put_dot_size_y) {
				if (app.scr_max_y - app.mini_scr_put_dot_size_y < 0) {
					app.mini_scr_y = app.scr_min_y;
					app.mini_scr_put_dot_size_y = app.scr_max_y;
				} else {
					app.mini_scr_y = app.scr_max_y - app.mini_scr_put_dot_size_y;
				}
			}
		}
	}

	/// <summary>
	/// Returns the left edge that centres an object of width siz in the view. For example, with
	/// view width 600, siz 60 and xpos 1000, the result is 1000 - 270 = 730. Clamping to the map
	/// bounds is skipped while scr_flg[63] is nonzero.
	/// </summary>
	private int scroll_base_x_get(GameLib app, int xpos, int siz) {
		int a = xpos - (app.scr_put_dot_size_x - siz) / 2;
		if (app.scr_flg[63] == 0) {
			if (a > app.scr_max_x - app.scr_put_dot_size_x) {
				a = app.scr_max_x - app.scr_put_dot_size_x;
			} else if (a < app.scr_min_x) {
				a = app.scr_min_x;
			}
		}
		return a;
	}

	/// <summary>
	/// Vertical counterpart of scroll_base_x_get, with the same centring and the same scr_flg[63]
	/// clamp switch.
	/// </summary>
	private int scroll_base_y_get(GameLib app, int ypos, int siz) {
		int a = ypos - (app.scr_put_dot_size_y - siz) / 2;
		if (app.scr_flg[63] == 0) {
			if (a > app.scr_max_y - app.scr_put_dot_size_y) {
				a = app.scr_max_y - app.scr_put_dot_size_y;
			} else if (a < app.scr_min_y) {
				a = app.scr_min_y;
			}
		}
		return a;
	}

	/// <summary>
	/// Redraws the base map layer only when map_rewrite_flg is set, on odd cptDrw frames, or while
	/// scr_flg[KEY_DIR_MAX] is set. Otherwise the previous frame's map is left as is.
	/// </summary>
	private void scr_map_write(GameLib app) {
		if (app.map_size_x == 0) {
			return;
		}
		if (app.map_rewrite_flg != 0 || (app.cptDrw & 1) != 0 || app.scr_flg[KEY_DIR_MAX] != 0) {
			int a, b;
			int c = ((app.map_put_size_x - app.scr_put_size_x) * app.map_cel_size >> 1);
			int d = ((app.map_put_size_y - app.scr_put_size_y) * app.map_cel_size >> 1);
			__setColor(app, 0);
			// The camera is clamped here, before any cell index is derived, so scr_x /
			// map_cel_size can never start outside the map bounds.
			if (app.scr_x < app.scr_min_x) {
				app.scr_x = app.scr_min_x;
			} else if (app.scr_x > app.scr_max_x - app.scr_put_dot_size_x) {
				app.scr_x = app.scr_max_x - app.scr_put_dot_size_x;
			}
			if (app.scr_y < app.scr_min_y) {
				app.scr_y = app.scr_min_y;
			} else if (app.scr_y > app.scr_max_y - app.scr_put_dot_size_y) {
				app.scr_y = app.scr_max_y - app.scr_put_dot_size_y;
			}
			a = b = 0;
			int e;
			// While the effect-7 timer runs, the shake offset steps through the six rows of
			// shake_pos_tbl as the timer counts down. Otherwise, a nonzero back_shake steps
			// through the same rows by sysTim.
			if (app.efe_draw_flg == 7 && app.efe_draw_time > 1) {
				e = (app.efe_draw_st_time - app.efe_draw_time) % 6;
				a = shake_pos_tbl[e][0];
				b = shake_pos_tbl[e][1];
				__setColor(app, 0);
				// The area is cleared with colour 0 first, so the edges uncovered by the shifted
				// map show no stale pixels.
				_fillRect(0, 0, 960, 640);
			} else if (shared_data.back_shake != 0) {
				e = app.sysTim % 6;
				a = shake_pos_tbl[e][0];
				b = shake_pos_tbl[e][1];
				__setColor(app, 0);
				_fillRect(0, 0, 960, 640);
			}
			// scr_x and scr_y are converted from dots to the first visible cell column and row.
			// The shake offset is passed as ofx and ofy.
			map_write(app, app.map_rewrite_flg, app.scr_x / app.map_cel_size, app.scr_y / app.map_cel_size, app.scr_put_size_x, app.scr_put_size_y, a, b);
		}
	}

	/// <summary>
	/// Draws the map cells starting at cell (sx, sy), one column at a time and top to bottom within
	/// each column. When sml is 0, each cell is a tile image offset by (ofx, ofy). Otherwise each
	/// cell becomes two by two filled rectangles coloured by a land check. The queued sprite
	/// requests are sorted and transferred at the end.
	/// </summary>
	private void map_write(GameLib app, int mode, int sx, int sy, int sizex, int sizey, int ofx, int ofy, int sml = 0) {
		if (app.map_size_x == 0) {
			return;
		}
		int d;
		int e;
		int f;
		int g;
		int h;
		int i;
		int l;
		int n;
		int p;
		int r;
		int u;
		int sea;
		u = -1;
		// One extra column and row are drawn unless the view already touches the far map edge. A
		// partly scrolled view shows part of an extra cell.
		if (sx < app.map_size_x - app.scr_put_size_x) {
			sizex++;
		}
		if (sy < app.map_size_y - app.scr_put_size_y) {
			sizey++;
		}
		i = sx + sizex;
		l = sy + sizey;
		if (sml == 0) {
			// h is the screen x of the first column. Subtracting scr_x % map_cel_size shifts it
			// left by the sub-cell scroll: with scr_x 130 and cell size 60, the tiles start 10
			// dots left of the view origin.
			h = app.scr_ofs_x - (app.scr_x % app.map_cel_size) + app.map_write_ofx + app.map_stop_err_ofx - screen_ofx;
			r = app.scr_ofs_y - (app.scr_y % app.map_cel_size) + app.map_write_ofy - screen_ofy;
		} else {
			h = KEY_ALL_WORK_IDX;
			r = KEY_DIR_26;
		}
		__setColor(app, 0);
		// sea cycles through 0 to 3, advancing once every 16 sysTim ticks.
		sea = (app.sysTim >> 4) & 3;
		set_tex_pofs(0.5f);
		if (sml == 0) {
			g = app.map_cel_size;
			f = app.map_cel_size;
			if (drawAtPointMapBuff_Write_id_init()) {
				for (n = sx; n < i; n++) {
					p = r;
					for (e = sy; e < l; e++) {
						// Only the low byte of a map cell is the tile id. The id 255 draws image
						// -1 instead of a tile.
						int temp2 = app.map_data[n][e] & 255;
						d = temp2;
						if (temp2 < 255) {
							// While scr_hensu[299] is zero or negative, tiles with ids from
							// KEY_DIR_23 to KEY_DIR_SHARP get the offset map_sea_ofs_tbl[0][sea],
							// so they change with the sea phase.
							if (app.scr_hensu[299] <= 0) {
								if (d >= KEY_DIR_23 && d <= KEY_DIR_SHARP) {
									id_drawImageNum(app, d + map_sea_ofs_tbl[0][sea], h + ofx, p + ofy);
								} else {
									id_drawImageNum(app, d, h + ofx, p + ofy);
								}
							} else {
								id_drawImageNum(app, d, h + ofx, p + ofy);
							}
						} else {
							id_drawImageNum(app, u, h + ofx, p + ofy);
						}
						p += f;
					}
					h += g;
				}
				drawAtPointMapBuff_Write_id_end();
			}
		} else {
			// In this mode, each cell shrinks to map_cel_size / 60 dots. The loop bounds double
			// because each cell is sampled twice per axis.
			g = app.map_cel_size / 60;
			f = app.map_cel_size / 60;
			var z = 0;
			sx *= 2;
			i *= 2;
			sy *= 2;
			l *= 2;
			for (n = sx; n < i; n++) {
				p = r;
				for (e = sy; e < l; e++) {
					// A zero result from the land check selects the first colour; any other result
					// selects the second.
					int temp_504 = land_hit_chk4_sub(app, app.plyIdx, n * KEY_DIR_16, e * KEY_DIR_16);
					if (temp_504 == 0) {
						__setColor(app, 8421504);
						_fillRect(h, p, g, f);
					} else {
						__setColor(app, 1052688);
						_fillRect(h, p, g, f);
					}
					z++;
					// Pending requests are flushed every 10000 rectangles, and a new request batch
					// is started with the current camera layer zoom.
					if (z >= 10000) {
						req_flush(1);
						g2d_req_init(layer_zoom[cam_layer]);
						z = 0;
					}
					p += f;
				}
				h += g;
			}
		}
		tex_req_end();
		set_tex_pofs(0f);
		SprReqSort(0, shared_data.spr_req_cnt);
		SprReqTrans(0, shared_data.spr_req_cnt, 0);
	}

	/// <summary>
	/// Draws the overlay layer from map_ex_data over the same visible cells as map_write. It uses
	/// the same sub-cell offset and the same shake, and draws every overlay pattern from the
	/// texture in all_img[KEY_DIR_15].
	/// </summary>
	private void map_write_ex(GameLib app) {
		int sx = app.scr_x / app.map_cel_size;
		int sy = app.scr_y / app.map_cel_size;
		int sizex = app.scr_put_size_x;
		int sizey = app.scr_put_size_y;
		var px = 0;
		var py = 0;
		// The shake offset is chosen before the empty-map check, using the same rules as
		// scr_map_write.
		if (app.efe_draw_flg == 7 && app.efe_draw_time > 1) {
			var a = (app.efe_draw_st_time - app.efe_draw_time) % 6;
			px = shake_pos_tbl[a][0];
			py = shake_pos_tbl[a][1];
		} else if (shared_data.back_shake != 0) {
			var a = app.sysTim % 6;
			px = shake_pos_tbl[a][0];
			py = shake_pos_tbl[a][1];
		}
		if (app.map_size_x == 0) {
			return;
		}
		if (sx < app.map_size_x - app.scr_put_size_x) {
			sizex++;
		}
		if (sy < app.map_size_y - app.scr_put_size_y) {
			sizey++;
		}
		int ey = sx + sizex;
		int ey2 = sy + sizey;
		int ox = app.scr_ofs_x - (app.scr_x % app.map_cel_size) + app.map_write_ofx + app.map_stop_err_ofx - screen_ofx;
		int oy = app.scr_ofs_y - (app.scr_y % app.map_cel_size) + app.map_write_ofy - screen_ofy;
		int offy = oy;
		// Masking with 0x7fff keeps the texture index in 15 bits. Bit 0x8000 is set only for the
		// font selection call.
		shared_data.map_write_texture = shared_data.all_img[KEY_DIR_15] & 0x7fff;
		spr_req_font_set(shared_data.map_write_texture | 0x8000);
		set_tex_pofs(0.5f);
		tex_req_start(shared_data.map_write_texture);
		for (int x = sx; x < ey; x++) {
			int px32 = offy;
			for (int y = sy; y < ey2; y++) {
				if ((app.map_ex_data[x][y] & 255) != 255) {
					// The low 6 bits of an overlay cell pick a pattern numbered from 1299 upward.
					// For example, a value of 5 gives pattern 1304, whose four all_ptn entries
					// start at 5216.
					var level = 1299 + (app.map_ex_data[x][y] & 63);
					var pnum = level * 4;
					// Patterns whose image index is 76 or more are skipped.
					if (app.all_idx[level] < 76) {
						drawAtPointMapBuff_Write(
							shared_data.map_write_texture,
							ox + px, px32 + py,
							app.all_ptn[pnum] & 0xFFFF,
							app.all_ptn[pnum + 1] & 0xFFFF,
							app.all_ptn[pnum + 2] & 0xFFFF,
							app.all_ptn[pnum + 3] & 0xFFFF, 1
						);
					}
				}
				px32 += app.map_cel_size;
			}
			ox += app.map_cel_size;
		}
		tex_req_end();
		set_tex_pofs(0f);
	}

	/// <summary>
	/// Draws each split-screen view from the highest index down to 0. For each view it loads the
	/// view's camera, draws the map layer, characters, the second map layer and fukidasi, then
	/// stores the camera back. After all views it draws the minimap and, when two views are active,
	/// the divider between them.
	/// </summary>
	private void v2_ctrl_draw(GameLib app) {
		int i;
		for (i = app.scr_hensu[290]; i >= 0; i--) {
			app.v2_scr_idx = i;
			app.v2_scr_chr = app.scr_hensu[291 + i];

			gctrl_v2_scr_push(app, i);

			// While map_stop_err_flg is set, the map and view widths are narrowed to
			// map_stop_err_sizex cells for this view. They are restored from c before the view is
			// popped.
			int c = app.map_put_size_x;
			if (app.map_stop_err_flg != 0) {
				app.map_put_size_x = app.map_stop_err_sizex;
				app.scr_put_size_x = app.map_stop_err_sizex;
				app.scr_put_dot_size_x = app.map_stop_err_sizex * app.map_cel_size;
			}
			// On a map rewrite, the camera follows the view's character unless scr_tobi_flg is
			// nonzero. A value of 2 is cleared here instead, so the follow is skipped for one
			// redraw only.
			if (app.map_rewrite_flg != 0) {
				if (app.scr_tobi_flg == 0) {
					gctrl_scroll_map(app, app.gchr_x[app.v2_scr_chr], app.gchr_y[app.v2_scr_chr], 0, 0, screen_width, screen_height, 0);
				} else if (app.scr_tobi_flg == 2) {
					app.scr_tobi_flg = 0;
				}
			}
			gctrl_scr_map_write(app, app.v2_scr_ofs_x[i], app.v2_scr_ofs_y[i], 0);
			char_disp(app);
			gctrl_scr_map_write(app, app.v2_scr_ofs_x[i], app.v2_scr_ofs_y[i], 1);

			fukidasi_draw(app);

			if (app.scr_hensu[299] > 0 && app.scr_stop_cnt > 0) {
				__setColor(app, 0);
				int ox;
				int oy;
				// When the view reaches the right map bound, everything right of the drawn map
				// width is filled with colour 0.
				if (app.scr_x + app.scr_put_dot_size_x >= app.scr_max_x) {
					ox = app.scr_ofs_x - (app.scr_x % app.map_cel_size) + app.map_write_ofx + app.map_stop_err_ofx + app.scr_put_dot_size_x;
					oy = app.scr_ofs_y - (app.scr_y % app.map_cel_size) + app.map_write_ofy;
					_fillRect(ox, oy, 960 - ox, 640);
				}
				// At the left bound, the strip left of the map origin is filled, but only when
				// that origin lies right of x 0.
				if (app.scr_x <= app.scr_min_x) {
					ox = app.scr_ofs_x - (app.scr_x % app.map_cel_size) + app.map_write_ofx + app.map_stop_err_ofx;
					oy = app.scr_ofs_y - (app.scr_y % app.map_cel_size) + app.map_write_ofy;
					if (ox > 0) {
						_fillRect(0, oy, ox, 640);
					}
				}
			}
			if (app.map_stop_err_flg == 1) {
				__setColor(app, 0);
			} else if (app.map_stop_err_flg == 2) {
				__setColor(app, 0);
			}
			if (app.map_stop_err_flg != 0) {
				app.map_put_size_x = (short)c;
				app.scr_put_size_x = c;
				app.scr_put_dot_size_x = c * app.map_cel_size;
			}

			gctrl_v2_scr_pop(app, i);
		}
		if (app.scr_flg[KEY_DIR_MAX] == 0 || app.gamPha != KEY_DIR_SC_DN) {
			// The minimap is drawn only when the script is not locked and no message wait is
			// pending, or when scr_hensu[3] holds one of the four listed values. The whole check
			// is skipped while scr_flg[KEY_DIR_MAX] is set during phase KEY_DIR_SC_DN.
			if (!Scr_lock_chk(app) && app.scr_msg_wait == 0 || app.scr_hensu[3] == KEY_DIR_25 || app.scr_hensu[3] == KEY_DIR_26 || app.scr_hensu[3] == KEY_DIR_12 || app.scr_hensu[3] == KEY_DIR_13) {
				if (app.scr_hensu[290] > 0) {
					i = app.scr_hensu[290];
					for (; i >= 0; i--) {
						app.v2_scr_idx = i;
						app.v2_scr_chr = app.scr_hensu[291 + i];
						v2_scr_push(app, i);
						// With two views, the minimap is drawn once, inside the camera of the view
						// that follows the player.
						if (app.v2_scr_chr == app.plyIdx) {
							mini_map_draw(app);
						}
						v2_scr_pop(app, i);
					}
				} else {
					mini_map_draw(app);
				}
			}
		}
		if (app.scr_hensu[290] != 0) {
			__setColor(app, 0xFFFFFF);
			// The divider is 2 dots wide, centred on view 1's left edge, and as tall as view 1.
			_fillRect(app.v2_scr_ofs_x[1] - 1, app.v2_scr_ofs_y[1], 2, app.v2_scr_put_dot_size_y[1]);
		}
	}

	private void v2_scr_cnt_set(GameLib app, int cnt) {
		// scr_hensu[290] holds the index of the last view, so masking with 1 allows only one or
		// two views.
		app.scr_hensu[290] = (short)(cnt & 1);
	}

	/// <summary>
	/// Copies view idx's saved camera into the working fields that all drawing and scrolling code
	/// reads. It must be paired with v2_scr_pop for the same idx, or changes made while drawing are
	/// lost.
	/// </summary>
	private void v2_scr_push(GameLib app, int idx) {
		app.scr_x = app.v2_scr_x[idx];
		app.scr_y = app.v2_scr_y[idx];
		app.scr_min_x = app.v2_scr_min_x[idx];
		app.scr_min_y = app.v2_scr_min_y[idx];
		app.scr_max_x = app.v2_scr_max_x[idx];
		app.scr_max_y = app.v2_scr_max_y[idx];
		app.scr_put_size_x = app.v2_scr_put_size_x[idx];
		app.scr_put_size_y = app.v2_scr_put_size_y[idx];
		app.scr_put_dot_size_x = app.v2_scr_put_dot_size_x[idx];
		app.scr_put_dot_size_y = app.v2_scr_put_dot_size_y[idx];
		app.scr_ofs_x = app.v2_scr_ofs_x[idx];
		app.scr_ofs_y = app.v2_scr_ofs_y[idx];
		app.mini_scr_x = app.v2_mini_scr_x[idx];
		app.mini_scr_y = app.v2_mini_scr_y[idx];
		app.mini_scr_put_size_x = app.v2_mini_scr_put_size_x[idx];
		app.mini_scr_put_size_y = app.v2_mini_scr_put_size_y[idx];
		app.mini_scr_put_dot_size_x = app.v2_mini_scr_put_dot_size_x[idx];
		app.mini_scr_put_dot_size_y = app.v2_mini_scr_put_dot_size_y[idx];
	}

	/// <summary>
	/// Writes the working camera back into view idx, including any scrolling or size changes made
	/// since the push.
	/// </summary>
	private void v2_scr_pop(GameLib app, int idx) {
		app.v2_scr_x[idx] = app.scr_x;
		app.v2_scr_y[idx] = app.scr_y;
		app.v2_scr_min_x[idx] = app.scr_min_x;
		app.v2_scr_min_y[idx] = app.scr_min_y;
		app.v2_scr_max_x[idx] = app.scr_max_x;
		app.v2_scr_max_y[idx] = app.scr_max_y;
		app.v2_scr_put_size_x[idx] = app.scr_put_size_x;
		app.v2_scr_put_size_y[idx] = app.scr_put_size_y;
		app.v2_scr_put_dot_size_x[idx] = app.scr_put_dot_size_x;
		app.v2_scr_put_dot_size_y[idx] = app.scr_put_dot_size_y;
		app.v2_scr_ofs_x[idx] = app.scr_ofs_x;
		app.v2_scr_ofs_y[idx] = app.scr_ofs_y;
		app.v2_mini_scr_x[idx] = app.mini_scr_x;
		app.v2_mini_scr_y[idx] = app.mini_scr_y;
		app.v2_mini_scr_put_size_x[idx] = app.mini_scr_put_size_x;
		app.v2_mini_scr_put_size_y[idx] = app.mini_scr_put_size_y;
		app.v2_mini_scr_put_dot_size_x[idx] = app.mini_scr_put_dot_size_x;
		app.v2_mini_scr_put_dot_size_y[idx] = app.mini_scr_put_dot_size_y;
	}

	/// <summary>
	/// Sets the camera bounds of view idx. All-zero bounds clear the narrowing state. When the
	/// bounded width is smaller than the map's drawn width, the map is narrowed and centred: for
	/// example, with 16 cells of 60 dots and bounds 0 to 600, the offset is (960 - 600) / 2 = 180.
	/// </summary>
	private void v2_scr_stop_set(GameLib app, int idx, int min_x, int min_y, int max_x, int max_y) {
		app.map_stop_err_flg = 0;
		app.map_stop_err_ofx = 0;
		if (min_x != 0 || max_x != 0 || min_y != 0 || max_y != 0) {
			if (max_x - min_x < app.map_put_size_x * app.map_cel_size) {
				app.map_stop_err_flg = 2;
				// Rounds screen_width up to whole units of 60, so 900 gives 15 and 901 gives 16.
				app.map_stop_err_sizex = (short)((screen_width + 59) / 60);
				app.map_stop_err_ofx = (short)((app.map_put_size_x * app.map_cel_size - (max_x - min_x)) / 2);
				// A nonzero min_x selects flag 1 instead of 2. Both flags narrow the map in
				// v2_ctrl_draw.
				if (min_x != 0) {
					app.map_stop_err_flg = 1;
				}
			}
		}
		app.v2_scr_min_x[idx] = min_x;
		app.v2_scr_min_y[idx] = min_y;
		app.v2_scr_max_x[idx] = max_x;
		app.v2_scr_max_y[idx] = max_y;
	}

	/// <summary>
	/// Assigns character chr to view idx and starts both the view camera and its minimap camera at
	/// the character's position. Cell counts are converted to dot sizes with map_cel_size.
	/// </summary>
	private void v2_scr_data_set(GameLib app, int idx, int chr, int ofs_x, int ofs_y, int put_x, int put_y) {
		app.scr_hensu[291 + idx] = (short)chr;
		app.v2_scr_x[idx] = app.gchr_x[chr];
		app.v2_scr_y[idx] = app.gchr_y[chr];
		app.v2_scr_put_size_x[idx] = put_x;
		app.v2_scr_put_size_y[idx] = put_y;
		app.v2_scr_put_dot_size_x[idx] = put_x * app.map_cel_size;
		app.v2_scr_put_dot_size_y[idx] = put_y * app.map_cel_size;
		app.v2_scr_ofs_x[idx] = ofs_x;
		app.v2_scr_ofs_y[idx] = ofs_y;
		app.v2_mini_scr_x[idx] = app.v2_scr_x[idx];
		app.v2_mini_scr_y[idx] = app.v2_scr_y[idx];
		app.v2_mini_scr_put_size_x[idx] = app.mini_map_put_size_x;
		app.v2_mini_scr_put_size_y[idx] = app.mini_map_put_size_y;
		app.v2_mini_scr_put_dot_size_x[idx] = app.mini_map_put_size_x * app.map_cel_size;
		app.v2_mini_scr_put_dot_size_y[idx] = app.mini_map_put_size_y * app.map_cel_size;
	}

	/// <summary>
	/// Returns the first view whose area overlaps the character's box, or -1 if none does. Each
	/// view's area is widened one cell up and to the left, so a character just past those edges
	/// still counts.
	/// </summary>
	private int v2_chr_view_idx_area_get(GameLib app, int chr) {
		int j;
		int x = app.gchr_x[chr];
		int y = app.gchr_y[chr];
		int wx = app.gchr_atr_size_x[chr];
		int wy = app.gchr_atr_size_y[chr];
		for (j = 0; j <= app.scr_hensu[290]; j++) {
			if (x + wx > app.v2_scr_x[j] - app.map_cel_size && x < app.v2_scr_x[j] + app.v2_scr_put_dot_size_x[j] && y + wy > app.v2_scr_y[j] - app.map_cel_size && y < app.v2_scr_y[j] + app.v2_scr_put_dot_size_y[j]) {
				return j;
			}
		}
		return -1;
	}

	private void char_view_change(GameLib app, int num) {
		gctrl_char_view_change(app, num);
	}

	/// <summary>
	/// Returns 0 when view 0 follows chr, or 1 when a second view is active and follows it.
	/// Otherwise it returns -1. View 0 is checked first when both follow the same character.
	/// </summary>
	private int v2_chr_view_chk(GameLib app, int chr) {
		if (app.scr_hensu[291] == chr) {
			return 0;
		}
		if (app.scr_hensu[290] == 1 && app.scr_hensu[292] == chr) {
			return 1;
		}
		return -1;
	}

	private void image_ptn_set(GameLib app, int name, int imgIdx, short[] ptnTbl, int ptnIdx, int num, int pal) {
		java_image_ptn_set_sub(app, name, imgIdx, ptnTbl, ptnIdx, num, pal, -1, 0);
	}

	private void image_ptn_set_name(GameLib app, string name, int imgIdx, short[] ptnTbl, int ptnIdx, int num, int pal) {
		// The number is zero-padded to three digits, so name "abc" with num 7 loads "abc_007".
		// cut_cen_data_flg selects the last argument of the load.
		var name2 = string.Format("{0}_{1:D3}", name, num);
		if (app.cut_cen_data_flg) {
			java_image_ptn_set_file(app, name2, imgIdx, ptnTbl, ptnIdx, pal, 1);
		} else {
			java_image_ptn_set_file(app, name2, imgIdx, ptnTbl, ptnIdx, pal, 0);
		}
		app.img_type_tbl[imgIdx] = 1;
	}

	private void image_ptn_set_name_png(GameLib app, string name, int imgIdx, short[] ptnTbl, int ptnIdx, int num, int pal) {
		var name2 = string.Format("{0}_{1:D3}", name, num);
		if (app.cut_cen_data_flg) {
			java_image_ptn_set_file_png(app, name2, imgIdx, ptnTbl, ptnIdx, pal, 1);
		} else {
			java_image_ptn_set_file_png(app, name2, imgIdx, ptnTbl, ptnIdx, pal, 0);
		}
		app.img_type_tbl[imgIdx] = 1;
	}

	/// <summary>
	/// The load's result is returned as is. The image is marked as type 1 only when that result is
	/// not -1.
	/// </summary>
	private int image_set(GameLib app, sbyte[] buf, int imgIdx, int size) {
		int a = java_image_set(buf, imgIdx, size);
		if (a != -1) {
			app.img_type_tbl[imgIdx] = 1;
		}
		return a;
	}

	/// <summary>
	/// Returns the stored image handle, which is -1 when loading failed, and marks the slot as type
	/// 1 only on success.
	/// </summary>
	private int image_set_png(GameLib app, string name, int imgIdx) {
		java_image_ptn_set_file_png(app, name, imgIdx, null, 0, 0, 1);
		if (shared_data.all_img[imgIdx] != -1) {
			app.img_type_tbl[imgIdx] = 1;
		}
		return shared_data.all_img[imgIdx];
	}

	private void image_delete(GameLib app, int imgIdx) {
		Iimage_free(imgIdx);
		app.img_type_tbl[imgIdx] = 0;
	}

	/// <summary>
	/// get_size_flg 0 returns the width; any other value returns the height.
	/// </summary>
	private int get_image_size(GameLib app, int imgIdx, int get_size_flg) {
		int a = 0;
		if (get_size_flg == 0) {
			a = Iget_image_width(shared_data.all_img[imgIdx]);
		} else {
			a = Iget_image_height(shared_data.all_img[imgIdx]);
		}
		return a;
	}

	private int chk_use_image(GameLib app, int imgIdx) {
		int a = 0;
		if (shared_data.all_img[imgIdx] != -1) {
			a = 1;
		}
		return a;
	}

	private int tex_image_set(GameLib app, sbyte[] buff, int texIdx, int size) {
		return 0;
	}

	/// <summary>
	/// Queues pattern ptn from image slot img. The pattern's four all_ptn entries start at ptn * 4,
	/// and the same zoom is used on both axes.
	/// </summary>
	private void draw_ptn_sub_old(GameLib app, int ptn, int x, int y, int img, int zoom) {
		if (shared_data.all_img[img] != -1) {
			int a = ptn << 2;
			int b = app.all_ptn[a];
			int c = app.all_ptn[a + 1];
			int d = app.all_ptn[a + 2];
			int e = app.all_ptn[a + 3];
			SprReq(shared_data.all_img[img], x, y, b, c, d, e, 0, 0, zoom, zoom, 0, -1, 0);
		}
	}

	private void draw_ptn(GameLib app, int ptn, int x, int y) {
		draw_ptn_sub(app, ptn, x, y, 100, 100, 0);
	}

	/// <summary>
	/// Queues pattern ptn, with scale given in percent, from the image that all_idx maps it to.
	/// Type-1 images go through SprReqSub and type-2 images go through drawTex3D_img; any other
	/// type draws nothing.
	/// </summary>
	private void draw_ptn_sub(GameLib app, int ptn, int x, int y, int scalex, int scaley, int alpha_flg) {
		int i;
		int a = 0;
		int alpha = 100;
		if (app.img_type_tbl[app.all_idx[ptn]] == 1) {
			i = ptn * 4;
			int cx = 0;
			// trans_mode 1 to 3 rotate by 90, 180 and 270 degrees. Modes 5 to 7 apply the same
			// rotations with sprite_hanten_flg set, and mode 4 sets only that flag.
			switch (app.trans_mode) {
				case 5:
					shared_data.sprite_hanten_flg = 1;
					cx = 90;
					break;
				case 1:
					cx = 90;
					break;
				case 6:
					shared_data.sprite_hanten_flg = 1;
					cx = 180;
					break;
				case 2:
					cx = 180;
					break;
				case 7:
					shared_data.sprite_hanten_flg = 1;
					cx = 270;
					break;
				case 3:
					cx = 270;
					break;
				case 4:
					shared_data.sprite_hanten_flg = 1;
					break;
			}
			// alpha_flg 2 and 4 set a to 512 << 3 and 1024 << 3. Flag 1 sets the alpha to
			// KEY_DIR_ANA_ALL, and flag 5 uses draw_req_alpha.
			if (alpha_flg == 2) {
				a = 512 << 3;
			} else if (alpha_flg == 1) {
				alpha = KEY_DIR_ANA_ALL;
			} else if (alpha_flg == 4) {
				a = 1024 << 3;
			} else if (alpha_flg == 5) {
				alpha = app.draw_req_alpha;
			}
			SprReqSub(
				shared_data.all_img[app.all_idx[ptn]], x, y,
				app.all_ptn[i], app.all_ptn[i + 1], app.all_ptn[i + 2], app.all_ptn[i + 3],
				0, 0, scalex, scaley, cx, -1, a, alpha, 100);
			// The flag is shared with every later request, so it is cleared right after queuing to
			// keep it off the next sprite.
			shared_data.sprite_hanten_flg = 0;
		} else if (app.img_type_tbl[app.all_idx[ptn]] == 2) {
			drawTex3D_img(app, app.all_idx[ptn], ptn, x, y, 0, alpha_flg, 100);
		}
	}

	/// <summary>
	/// Same as draw_ptn_sub, plus a colour argument. Percent scales become factors, so 100 becomes
	/// 1.0.
	/// </summary>
	private void draw_ptn_sub_rgb(GameLib app, int ptn, int x, int y, int scalex, int scaley, int alpha_flg, int rgb) {
		int i;
		int a = 0;
		int alpha = 100;
		if (app.img_type_tbl[app.all_idx[ptn]] == 1) {
			i = ptn * 4;
			int cx = 0;
			switch (app.trans_mode) {
				case 5:
					shared_data.sprite_hanten_flg = 1;
					cx = 90;
					break;
				case 1:
					cx = 90;
					break;
				case 6:
					shared_data.sprite_hanten_flg = 1;
					cx = 180;
					break;
				case 2:
					cx = 180;
					break;
				case 7:
					shared_data.sprite_hanten_flg = 1;
					cx = 270;
					break;
				case 3:
					cx = 270;
					break;
				case 4:
					shared_data.sprite_hanten_flg = 1;
					break;
			}
			if (alpha_flg == 2) {
				a = 512 << 3;
			} else if (alpha_flg == 1) {
				alpha = KEY_DIR_ANA_ALL;
			} else if (alpha_flg == 4) {
				a = 1024 << 3;
			} else if (alpha_flg == 5) {
				alpha = app.draw_req_alpha;
			}
			SprReqSubRGB(
				shared_data.all_img[app.all_idx[ptn]], x, y,
				app.all_ptn[i], app.all_ptn[i + 1], app.all_ptn[i + 2], app.all_ptn[i + 3],
				0, 0, scalex / 100f, scaley / 100f, cx, -1, a, alpha, rgb);
			shared_data.sprite_hanten_flg = 0;
		} else if (app.img_type_tbl[app.all_idx[ptn]] == 2) {
			drawTex3D_img(app, app.all_idx[ptn], ptn, x, y, 0, alpha_flg, 100);
		}
	}

	/// <summary>
	/// Intersects the clip rectangle with the pattern's rectangle at (x, y), using all_ptn entries
	/// 2 and 3 as its width and height. For example, with x 100 and width 50, a clip from 80 with
	/// width 100 becomes a clip from 100 with width 50.
	/// </summary>
	private void draw_ptn_clip(GameLib app, int ptn, int x, int y, int cx, int cy, int cwh, int cht) {
		int i = ptn * 4;
		if (cx < x) {
			cwh -= x - cx;
			cx = x;
		}
		if (cy < y) {
			cht -= y - cy;
			cy = y;
		}
		// The masks read the stored size as unsigned 16-bit values.
		if (cx + cwh > x + ((app.all_ptn[i + 2] & 0xFFFF))) {
			cwh -= cx + cwh - (x + (app.all_ptn[i + 2] & 0xFFFF));
		}
		if (cy + cht > y + (app.all_ptn[i + 3] & 0xFFFF)) {
			cht -= cy + cht - (y + (app.all_ptn[i + 3] & 0xFFFF));
		}
		if (app.img_type_tbl[app.all_idx[ptn]] == 2) {
			drawTex3D_img_sub(app, app.all_idx[ptn], ptn, x, y, 0, 0, 100, cx, cy, cwh, cht);
		} else {
			IdrawImageNumCut(app.all_idx[ptn], cx, cy, app.all_ptn[i], app.all_ptn[i + 1], cwh, cht);
		}
	}

	/// <summary>
	/// Shifts x left by half the scaled pattern width, so x becomes the horizontal centre. For
	/// example, width 64 at scale 150 moves x left by 48. y is left unchanged.
	/// </summary>
	private void draw_ptn_center(GameLib app, int ptn, int x, int y, int scalex, int scaley, int alpha, int rgb_alpha) {
		int a = ptn * 4;
		x -= ((app.all_ptn[a + 2] & 0xFFFF) * scalex / 100 / 2);
		draw_ptn_sub2(app, ptn, x, y, scalex, scaley, 0, alpha, rgb_alpha, 0, 0, 0, 0, 0, 0);
	}

	// Both map engines share the scroll-limit rectangles, so the lookup is gctrl_map_stop_set's.
	private void map_stop_set(GameLib app, short x, short y) {
		gctrl_map_stop_set(app, x, y);
	}
}
