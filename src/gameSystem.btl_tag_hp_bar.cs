/*
 * Battle-screen helpers that read and write the shared GameLib state passed in as app. The target
 * marker and the enemy health bar both build the same enemy anchor point from the foot position,
 * the draw-rate percent, the per-image offset row and the scale, then clamp it. The health bar
 * passes that point to stat_emy_hp_draw, which places the element icon and the gauge. The critical
 * flash is a countdown: ran_critical_flash_req stores the wait, and each ran_critical_flash_chk
 * call ticks it down and fires a flag and vibration on reaching zero.
 */
using UnityEngine;

public partial class gameSystem {

	/// <summary>
	/// Bit 9, set on btl_moji_flg and other_flg below; the KEY_DIR values are used in this class
	/// only as plain numbers for offsets and indices.
	/// </summary>
	public const int KEY_DIR_3 = 17;
	public const int KEY_DIR_13 = 27;
	public const int KEY_DIR_26 = 40;
	
	/// <summary>
	/// Rows are indexed by enemy image number: columns 0 and 1 shift the anchor, column 2 adds
	/// width, and column 4 is an extra y shift used only above scale 1.5.
	/// </summary>
	private short[][] btl_mon_tap_aera_ofs_tbl = { new short[5] };	// placeholder: image 0, no offsets
	
	// Columns as the code reads them: 0 MP cost, 2 type (below 10 on foes, 10 heals allies), 3 range
	// (0 one target), 4 charge effect (10 none: it goes off at once), 7 power (% of the damage, or the
	// heal's base), 8 effect code (-1 none), 11 its parameter (code 100: rand_ijyou_set's pool, 1 for
	// statuses 1024 and 2048, which cost turns, and 512). Columns 1, 5, 6, 9, 10, 12 and 13 stay 0,
	// their meaning for these rows unknown.
	private short[][] skill_data_tbl = { new short[14],	// placeholder: one skill row (0), columns 0-13 read
		new short[] {4, 0, 0, 0, 10, 0, 0, 100, -1, 0, 0, 0, 0, 0},	// placeholder: 1, damage on one enemy
		new short[] {2, 0, 10, 0, 10, 0, 0, 30, -1, 0, 0, 0, 0, 0},	// placeholder: 2, heals one party member
		new short[] {2, 0, 0, 0, 10, 0, 0, 1, 100, 0, 0, 1, 0, 0},	// placeholder: 3, an ailment on one enemy, little damage
		new short[] {0, 0, 0, 0, 10, 0, 0, 0, 38, 0, 0, 25, 0, 0} };	// placeholder: 4, the monster's own skill: code 38 takes column 11's 25% of the target's HP
	
	
	
	private SHARED_DATA shared_data;
	
	private short[] skl_hatudou_motion_type = { 0, 0, 0, 0, 0 };	// placeholder: skills 0-4; both branches of btl_skl_motion_reset pick the same motion
	
	/// <summary>
	/// Flat pairs of skill number and model, read two entries at a time.
	/// </summary>
	private short[] emy_skill_chg_model;

	private void tag_area_draw(GameLib app, int idx)
	{
		
		int num = 0;
		if (idx < app.btl_ply_max) {
			// Player markers are placed with a zero draw offset; the screen offset is put back at
			// the end, so these two calls must stay paired.
			set_draw_ofs(0f, 0f);
		}
		if (((app.btl_pha == 7 || app.btl_pha == KEY_DIR_9) || app.btl_pha == 2) || (((app.btl_pha == 6 && skill_data_tbl[app.skillIdxSta][11] != -2) && skill_data_tbl[app.skillIdxSta][3] != 2) || ((app.btl_pha == 4 && (app.btl_moji_flg & 2048) != 0)))) {
			int x = pos_x_get(app, idx, app.btl_chr_down_x[idx]);
			int y = pos_y_get(app, idx, app.btl_chr_down_y[idx]);
			// Set whenever the phase test passes, including phase 4, where no marker is drawn.
			app.Attack_Target = (sbyte) idx;
			if (((app.btl_pha == 7 || app.btl_pha == KEY_DIR_9) || app.btl_pha == 6) || app.btl_pha == 2) {
				// Raises bit 9 and restarts moji_time only when no bit of the mask is already set
				// and the phase is not 23.
				if (((app.btl_moji_flg & 16785408) == 0) && (app.btl_pha != KEY_DIR_9)) {
					app.btl_moji_flg = app.btl_moji_flg | SYS_KEY_BUTTON_OFF;
					app.moji_time = 1;
				}
				if (idx < app.btl_ply_max) {
					y = (y - app.btl_chr_height[idx]) - 90;
				}
				else {
					// Left edge of the enemy: with foot x 200, width 80, rate 100 and offset 0, x
					// is 200 - 40 = 160.
					x = (((app.btl_chr_down_x[idx] - ((app.btl_chr_width[idx] >> 1) * emy_draw_rate_get(app, idx)) / 100) + btl_mon_tap_aera_ofs_tbl[app.btl_chr_img_no[idx]][0]));
					y = (((((app.btl_chr_down_y[idx] - (app.btl_chr_height[idx] * emy_draw_rate_get(app, idx)) / 100) + btl_mon_tap_aera_ofs_tbl[app.btl_chr_img_no[idx]][1]) + KEY_DIR_6)));
					int x_size = (btl_mon_tap_aera_ofs_tbl[app.btl_chr_img_no[idx]][2]);
					if (app.btl_chr_scale[idx, 0] <= 1.5f) {
						y -= (int) (app.btl_chr_pos_ofsz[idx] * 90f);
						num = app.btl_chr_width[idx] + x_size;
					}
					else {
						if ((app.btl_chr_flg2[idx] & (1 << 22)) != 0) {
							y += (btl_mon_tap_aera_ofs_tbl[app.btl_chr_img_no[idx]][4]);
						}
						if (((app.big_emy_flg && (app.monster_dat_tbl[idx - app.btl_ply_max][KEY_DIR_7] & (1 << 12)) != 0))) {
							y -= (KEY_DIR_26);
						}
						// Above scale 1.5, shifts left by half the growth: scale 2.0 and width 80
						// give (0.5 * 80) / 2 = 20.
						x -= (int) ((((app.btl_chr_scale[idx, 0] - 1.5f) * (app.btl_chr_width[idx]))) / 2);
						y -= (int) ((app.btl_chr_scale[idx, 1] - 1.5f) * (app.btl_chr_height[idx])) / 2 - (int) (app.btl_chr_pos_ofsz[idx] * 90f);
						num = (app.btl_chr_width[idx] + x_size + ((int) ((app.btl_chr_scale[idx, 0] - 1.5f) * ((app.btl_chr_width[idx] + x_size)))));
					}
					x += num / 2;
					// Floors y at 146 before the 90 lift, so an enemy marker is never above 56 at
					// this point.
					if (y < 146) {
						y = 146;
					}
					y -= 90;
				}
				// This floor of 69 applies to players and enemies and overrides the enemy floor of
				// 56.
				if (y < 69) {
					y = 69;
				}
				draw_ptn_sub(app, 253, x - KEY_DIR_3, y + KEY_DIR_16 + app.curTim2, 100, 100, 0);
			}
			float param = 1f;
			// A param of 1 leaves the stored colour and alpha unchanged.
			g3d_col_set_chr(app, idx, app.btl_chr_col[idx, 0] * param, app.btl_chr_col[idx, 1] * param, app.btl_chr_col[idx, 2] * param, app.btl_chr_alpha_now[idx], 0);
		}
		if (idx < app.btl_ply_max) {
			set_draw_ofs(this.screen_ofx, this.screen_ofy);
		}
	}

	private void stat_emy_hp_draw(GameLib app, int num, int num_max, int zoku, int x, int y, int idx)
	{
		int x_size;
		int x_siz2 = 100;
		int y_siz2 = x_siz2;
		x_size = KEY_DIR_4;
		// Negative x is drawn from the left edge.
		if (x < 0) {
			x = 0;
		}
		if (zoku != 0) {
			// Element 3 picks pattern 72; with an element, the gauge moves 18 pixels right to
			// clear the icon, and without one it moves 9.
			draw_ptn_sub(app, 70 + (zoku - 1), x, y - 4, KEY_DIR_13, KEY_DIR_13, 0);
			this.stat_gage_draw_sub(app, num, num_max, x + x_size, y, 0, x_siz2, y_siz2);
		}
		else {
			this.stat_gage_draw_sub(app, num, num_max, x + x_size / 2, y, 0, x_siz2, y_siz2);
		}
	}

	private void emy_hp_bar_draw(GameLib app, int idx)
	{
		// Same anchor as tag_area_draw, but with btl_scr_ofs_x added and no 90-pixel lift.
		int offset_x = app.btl_chr_down_x[idx] - ((app.btl_chr_width[idx] >> 1) * emy_draw_rate_get(app, idx)) / 100 + this.shared_data.btl_scr_ofs_x + btl_mon_tap_aera_ofs_tbl[app.btl_chr_img_no[idx]][0];
		int offset_y = ((app.btl_chr_down_y[idx] - (app.btl_chr_height[idx] * emy_draw_rate_get(app, idx)) / 100 + btl_mon_tap_aera_ofs_tbl[app.btl_chr_img_no[idx]][1]) + KEY_DIR_6);
		int x_size;
		int num3 = btl_mon_tap_aera_ofs_tbl[app.btl_chr_img_no[idx]][2];
		if (app.btl_chr_scale[idx, 0] <= 1.5f) {
			offset_y -= (int) (app.btl_chr_pos_ofsz[idx] * 90f);
			x_size = app.btl_chr_width[idx] + num3;
		}
		else {
			if ((app.btl_chr_flg2[idx] & (1 << 22)) != 0) {
				offset_y += (btl_mon_tap_aera_ofs_tbl[app.btl_chr_img_no[idx]][4]);
			}
			if (((app.big_emy_flg && (app.monster_dat_tbl[idx - app.btl_ply_max][KEY_DIR_7] & (1 << 12)) != 0))) {
				offset_y -= (KEY_DIR_26);
			}
			offset_x -= (int) (((app.btl_chr_scale[idx, 0] - 1.5f) * app.btl_chr_width[idx]) / 2);
			offset_y -= (int) ((app.btl_chr_scale[idx, 1] - 1.5f) * app.btl_chr_height[idx]) / 2 - (int) (app.btl_chr_pos_ofsz[idx] * 90f);
			x_size = app.btl_chr_width[idx] + num3 + (int) ((app.btl_chr_scale[idx, 0] - 1.5f) * (app.btl_chr_width[idx] + num3));
		}
		offset_x += x_size / 2 - KEY_DIR_ANA_ALL4;
		if (offset_y < 146) {
			offset_y = 146;
		}
		// With either flag set and bcombo_ply_flg false, the gauge shows 0 of max.
		if ((((app.btl_chr_flg2[idx] & (1 << 21)) != 0) || ((app.btl_chr_flg[idx] & (1 << 17)) != 0)) && !app.bcombo_ply_flg) {
			this.stat_emy_hp_draw(app, 0, app.btl_chr_hp_max[idx], app.btl_mst_zoku[idx - app.btl_ply_max], offset_x, offset_y, idx);
		}
		else {
			this.stat_emy_hp_draw(app, app.btl_chr_hp_write[idx], app.btl_chr_hp_max[idx], app.btl_mst_zoku[idx - app.btl_ply_max], offset_x, offset_y, idx);
		}
		// Status marks go 65 pixels right and 13 down from the gauge point.
		btl_stat_ptn_draw(app, idx, offset_x + 65, offset_y + KEY_DIR_SC_DN, app.btl_chr_stat[idx]);
	}

	private void btl_skl_motion_reset(GameLib app)
	{
		// Runs only when the first queued actor is a player and bit 4 of other_flg is clear.
		if (((app.btl_act_que_tbl[0] < app.btl_ply_max) && ((app.other_flg & KEY_DIR_2) == 0))) {
			if (this.skl_hatudou_motion_type [app.skillIdxSta] == 0) {
				// Both motion-type branches apply the same test: motion 7 when any status bit in
				// the mask is set or HP is below a fifth of max. With max 100, HP 19 gives motion
				// 7 and HP 20 does not; with max 9 the limit is 1, so only HP 0 qualifies.
				if (((app.btl_chr_stat [app.btl_act_que_tbl [0]] & 48896) != 0) || ((app.btl_chr_hp_write [app.btl_act_que_tbl [0]]) < ((app.btl_chr_hp_max [app.btl_act_que_tbl [0]]) / 5))) {
					btl_animation_req (app.scr_hensu [269 + app.btl_act_que_tbl [0]], 7, 0f, 0);
				} else {
					btl_animation_req(app.scr_hensu [269 + app.btl_act_que_tbl [0]], this.motion_chg_chk (app, app.btl_act_que_tbl [0], 0), 0f, 0);
				}
			} else if (((app.btl_chr_stat [app.btl_act_que_tbl [0]] & 48896) != 0) || ((app.btl_chr_hp_write [app.btl_act_que_tbl [0]]) < ((app.btl_chr_hp_max [app.btl_act_que_tbl [0]]) / 5))) {
				btl_animation_req (app.scr_hensu [269 + app.btl_act_que_tbl [0]], 7, 0f, 0);
			} else {
				btl_animation_req (app.scr_hensu [269 + app.btl_act_que_tbl [0]], this.motion_chg_chk (app, app.btl_act_que_tbl [0], 0), 0f, 0);
			}
		}
	}

	private void cha_btl_trans_obj_reset(GameLib app, int chr)
	{
	}

	private int berserker_chk(GameLib app, int idx)
	{
		int num = 0;
		// Returns 1 when bit 8 or bit 11 of btl_chr_flg2 is set, or when the equipment check for
		// effect 22 is nonzero.
		if (((app.btl_chr_flg2[idx] & 2304) != 0) || (this.soubi_kouka_chk(app, idx, KEY_DIR_8) != 0)) {
			num = 1;
		}
		return num;
	}

	private void ran_critical_flash_req(GameLib app, int wait)
	{
		// The byte cast keeps only the low 8 bits of wait.
		app.ran_critical_flash_wait = (byte) wait;
	}

	private void ran_critical_flash_chk(GameLib app)
	{
		// Zero means no flash is pending; a wait of 3 fires on the third call.
		if (app.ran_critical_flash_wait != 0) {
			app.ran_critical_flash_wait--;
			if (app.ran_critical_flash_wait == 0) {
				app.other_flg = app.other_flg | SYS_KEY_BUTTON_OFF;
				vib_time_set(app, 3);
			}
		}
	}

	private int rupi_emy_model_chg_skl_chk(GameLib app, int skl_no)
	{
		int num;
		int num2 = -1;
		// Integer halving ignores a trailing unpaired entry.
		int num3 = ((int) this.emy_skill_chg_model.Length) / 2;
		for (num = 0; num < num3; num++) {
			// The first matching pair wins; -1 is returned when none matches.
			if (this.emy_skill_chg_model [num * 2] == skl_no) {
				num2 = this.emy_skill_chg_model [num * 2 + 1];
				break;
			}
		}
		return num2;
	}
}
