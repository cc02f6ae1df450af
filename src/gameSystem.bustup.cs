/*
 * Manages three portrait slots (0–2) held on a shared GameLib. bup_set looks up a table row for a
 * portrait number, reloads the slot's image only when needed and computes its position. bup_clr
 * and bup_init reset slot state, and bup_disp_chk reports occupied slots. Slot pos draws from
 * image index 4 + pos, and bit 512 of cptDrw is set when a portrait is placed and cleared once
 * every slot is empty.
 */
using UnityEngine;

public partial class gameSystem {
	public const int KEY_DIR_14 = 28;
	public const int KEY_DIR_16 = 30;
	public const int SYS_KEY_BUTTON_OFF = 512;
	public const int USER_KEY_BUTTON_MAX = 64;
	public const int KEY_ALL_WORK_IDX = 120;
	private int screen_ofy;
	private short[] bup00_ptn;
	private short[] bup01_ptn;
	private short[] bup02_ptn;
	private short[] bup03_ptn;
	private short[] bup04_ptn;
	private short[] bup05_ptn;
	private short[] bup06_ptn;
	private short[] bup07_ptn;
	private short[] bup08_ptn;
	private short[] bup09_ptn;
	private int[] bup_pos_tbl;
	private short[][] bup_num_tbl;
	/// <summary>
	/// Resets slot state before deleting the slot images 4–6 and then image 3.
	/// </summary>
	private void ctl_img_free(GameLib app) {
		bup_init(app);
		for (int i = 0; i < 3; i++) {
			image_delete(app, 4 + i);
		}
		image_delete(app, 3);
	}
	/// <summary>
	/// Puts every slot back to empty, with bupChr set to KEY_DIR_16 and the active position set to
	/// -1, as bup_clr does.
	/// </summary>
	private void bup_init(GameLib app) {
		for (int i = 0; i < 3; i++) {
			app.bupNum[i] = 0;
			app.bupOldNum[i] = 0;
			app.bupImg[i] = 0;
			app.bupChr[i] = KEY_DIR_16;
			app.face_type[i] = 0;
			app.mouth_type[i] = 0;
			app.tere_type[i] = 0;
			app.face_sub_type[i] = 0;
			app.mouth_sub_type[i] = 0;
		}
		app.bup_active_num = 99;
		app.bup_active_pos = -1;
	}
	/// <summary>
	/// num 0 clears slot pos, or all three slots when pos is 3. num 1–10 uses table row num − 1
	/// (num 3 reads row 2), and every larger num shares row 10.
	/// </summary>
	private void bup_set(GameLib app, int num, int pos) {
		int i;
		int img_stand;
		int old_stand;
		int bupnum_offsetx = 0;
		app.map_rewrite_flg = 1;
		if (num != 0) {
			img_stand = num - 1;
			old_stand = app.bupNum[pos];
			if (num < 11) {
				app.bupNum[pos] = bup_num_tbl[img_stand][0];
				app.bupChr[pos] = bup_num_tbl[img_stand][2];
				bupnum_offsetx = bup_num_tbl[img_stand][3];
				app.bup_active_pos = (short) pos;
			}
			else {
				app.bupNum[pos] = bup_num_tbl[10][0];
				app.bupChr[pos] = bup_num_tbl[10][2];
				bupnum_offsetx = bup_num_tbl[10][3];
				app.bup_active_pos = -1;
			}
			// A reload happens only when num differs from the last one loaded at pos. For 1–10 the
			// table's bupNum must also have changed. bupCnt restarts on reload.
			if (app.bupImg[pos] != (sbyte) num) {
				if (num <= 10) {
					if (old_stand != app.bupNum[pos]) {
						image_delete(app, 4 + pos);
						if (num <= 1) {
							image_ptn_set_name_png(app, "set1", (4 + pos), bup00_ptn, 704, 0, 120);
						}
						else if (num <= 2) {
							image_ptn_set_name_png(app, "set1", (4 + pos), bup01_ptn, 758, 1, 120);
						}
						else if (num <= 3) {
							image_ptn_set_name_png(app, "set1", (4 + pos), bup02_ptn, 812, 2, 120);
						}
						else if (num <= 4) {
							image_ptn_set_name_png(app, "set1", (4 + pos), bup03_ptn, 866, 3, 120);
						}
						else if (num <= 5) {
							image_ptn_set_name_png(app, "set1", (4 + pos), bup04_ptn, 920, 4, 120);
						}
						else if (num <= 6) {
							image_ptn_set_name_png(app, "set1", (4 + pos), bup05_ptn, 974, 5, 120);
						}
						else if (num <= 7) {
							image_ptn_set_name_png(app, "set1", (4 + pos), bup06_ptn, 1021, 6, 120);
						}
						else if (num <= 8) {
							image_ptn_set_name_png(app, "set1", (4 + pos), bup07_ptn, 1068, 7, 120);
						}
						else if (num <= 9) {
							image_ptn_set_name_png(app, "set1", (4 + pos), bup08_ptn, 1115, 8, 120);
						}
						else if (num <= 10) {
							image_ptn_set_name_png(app, "set1", (4 + pos), bup09_ptn, 1162, 9, 120);
						}
					}
				}
				else if (num >= 11) {
					// Always loads into image 4 regardless of pos, with pattern index 28 + num −
					// 11, so num 12 gives 29.
					image_ptn_set_name_png(app, "set1", 4, null, -1, 28 + num - 11, 120);
				}
				app.bupImg[pos] = (sbyte) num;
				app.bupCnt[pos] = 0;
			}
			app.bupOldNum[pos] = (sbyte) num;
			if (num < 11) {
				if (num <= 10) {
					// X subtracts half of all_ptn[bupNum*4+2] from the slot's base X and adds the
					// row offset. Y places the all_ptn[bupNum*4+3] value above 640 + screen_ofy.
					app.bupPosX[pos] = (short) (bup_pos_tbl[pos] - ((int) app.all_ptn[(app.bupNum[pos] * 4) + 2] / 2 & 65535) + bupnum_offsetx);
					app.bupPosY[pos] = (short) (640 + screen_ofy - ((int) app.all_ptn[(app.bupNum[pos] * 4) + 3] & 65535));
				}
				else {
					app.bupPosY[pos] = 64;
				}
			}
			else {
				// Centres image 4 on x = 480.
				app.bupPosX[pos] = (short) (480 - this.Iget_image_width(4) / 2);
				app.bupPosY[pos] = 0;
			}
			app.cptDrw |= 512;
		}
		else if (pos == 3) {
			for (i = 0; i < 3; i++) {
				bup_clr(app, i);
			}
		}
		else {
			bup_clr(app, pos);
		}
	}
	private void bup_clr(GameLib app, int pos) {
		image_delete(app, 4 + pos);
		app.bupNum[pos] = 0;
		app.bupChr[pos] = KEY_DIR_16;
		app.bupOldNum[pos] = 0;
		app.bupImg[pos] = 0;
		// Drops the active position only if it pointed at this slot.
		if (app.bup_active_pos == pos) {
			app.bup_active_pos = -1;
		}
		// Bit 512 stays set while any slot still holds a portrait. -513 clears only that bit.
		for (int i = 0; i < 3; i++) {
			if (app.bupNum[i] != 0) {
				return;
			}
		}
		app.cptDrw &= -513;
	}
	private int bup_disp_chk(GameLib app) {
		int i;
		int ret = 0;
		// Returns 1 only if the screen is locked or a message is waiting, and at least one slot is
		// occupied. Otherwise it returns 0.
		if (Scr_lock_chk(app) || (app.scr_msg_wait != 0)) {
			for (i = 0; i < 3; i++) {
				if (app.bupNum[i] != 0) {
					ret = 1;
					break;
				}
			}
		}
		return ret;
	}
}
