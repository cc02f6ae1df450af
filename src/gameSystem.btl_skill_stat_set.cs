/*
 * Applies one skill status effect to the fighter at index tag, choosing the branch by flg. Cases 4
 * to 7 pass a stat change to para_chg_dat_set and set ply_stat_draw_flg. The other cases call
 * btl_status_set and then read app.attack_hit_flg. Only on a hit do they record a counter with
 * stat_counter_set, place the effect with efe_pos_set and request a visual effect for target tag +
 * 1. Two of these cases instead clear matching bits in btl_chr_stat and skip the counter and
 * effect.
 */
using System.Collections;using System.Collections.Generic;
using UnityEngine;


public partial class gameSystem : MonoBehaviour {

	private void kyoutuu_stat_set(GameLib app, int tag, int flg, int num, int rnd, int wait, int miss_flg)
	{
		// Vertical offset for the effect position; only the stat-change cases set it to -25, so
		// every status case passes 0 to efe_pos_set.
		int tate = 0;
		// Cleared before dispatch because the status cases test this flag right after
		// btl_status_set to decide whether to apply anything.
		app.attack_hit_flg = false;
		
		switch(flg){
		case 4:
			if(!(app.btl_esc_flg) && (tag >= app.btl_ply_max)){
				tate = -25;
			}else{
				tate = -25;
			}
			// A btl_com_dat of 8 passes 5 instead of 8 as the seventh argument; cases 7, 6 and 5
			// repeat this choice with their own code and key.
			if(app.btl_com_dat == 8){
				para_chg_dat_set(app, tag, num, wait, 4, 5, 5, KEY_DIR_1, tate, miss_flg);
			}else{
				para_chg_dat_set(app, tag, num, wait, 4, 5, 8, KEY_DIR_1, tate, miss_flg);
			}
			
			// Set after every stat change so the stat display is flagged for redraw.
			app.ply_stat_draw_flg = 1;
			break;

		case 7:
			if(!(app.btl_esc_flg) && (tag >= app.btl_ply_max)){
				tate = -25;
			}else{
				tate = -25;
			}
			if(app.btl_com_dat == 8){
				para_chg_dat_set(app, tag, num, wait, 7, 5, 5, KEY_DIR_4, tate, miss_flg);
			}else{
				para_chg_dat_set(app, tag, num, wait, 7, 5, 8, KEY_DIR_4, tate, miss_flg);
			}
			
			app.ply_stat_draw_flg = 1;
			break;

		case 6:
			if(!(app.btl_esc_flg) && (tag >= app.btl_ply_max)){
				tate = -25;
			}else{
				tate = -25;
			}
			if(app.btl_com_dat == 8){
				para_chg_dat_set(app, tag, num, wait, 6, 5, 5, KEY_DIR_3, tate, miss_flg);
			}else{
				para_chg_dat_set(app, tag, num, wait, 6, 5, 8, KEY_DIR_3, tate, miss_flg);
			}
			
			app.ply_stat_draw_flg = 1;
			break;

		case 5:
			if(!(app.btl_esc_flg) && (tag >= app.btl_ply_max)){
				tate = -25;
			}else{
				tate = -25;
			}
			if(app.btl_com_dat == 8){
				para_chg_dat_set(app, tag, num, wait, 5, 5, 5, KEY_DIR_2, tate, miss_flg);
			}else{
				para_chg_dat_set(app, tag, num, wait, 5, 5, 8, KEY_DIR_2, tate, miss_flg);
			}
			
			app.ply_stat_draw_flg = 1;
			break;

		case 11:	
			btl_status_set(app, tag, flg, rnd);
			if(app.attack_hit_flg == true){
				
				// OR keeps every other bit already set in btl_chr_flg for this fighter.
				app.btl_chr_flg[tag] |= 0x00040000;
				stat_counter_set(app, tag, 4, 5, 8);
				efe_pos_set(app, tag, tate);
				effect_request2(KEY_DIR_SC_DN, app.efe_pos[0], app.efe_pos[1], app.efe_pos[2], tag + 1, wait, btl_efe_size_get(app, tag), new Vector3(0, 0, 0), new Vector3(0, 0, 0));
			}else if(miss_flg != 0){
			
			}
			break;
		case KEY_DIR_SC_DN:
			btl_status_set(app, tag, flg, rnd);
			if(app.attack_hit_flg == true){
				
				app.btl_chr_flg[tag] |= 0x00010000;
				stat_counter_set(app, tag, KEY_DIR_23, 5, 8);
				efe_pos_set(app, tag, tate);
				effect_request2(14, app.efe_pos[0], app.efe_pos[1], app.efe_pos[2], tag + 1, wait, btl_efe_size_get(app, tag), new Vector3(0,0,0), new Vector3(0,0,0));
			}else if(miss_flg != 0){
			
			}
			break;
		case KEY_DIR_1:
			btl_status_set(app, tag, flg, rnd);
			if(app.attack_hit_flg == true){
				// Indices at or past btl_ply_max get a final counter argument of 1, others 3, but
				// only while btl_esc_flg is false.
				if(  (tag >= app.btl_ply_max) && (!(app.btl_esc_flg)) ){
					stat_counter_set(app, tag, KEY_DIR_24, 1, 1);
				}else{
					stat_counter_set(app, tag, KEY_DIR_24, 1, 3);
				}
				efe_pos_set(app, tag, tate);
				effect_request2(KEY_DIR_1, app.efe_pos[0], app.efe_pos[1], app.efe_pos[2], tag + 1, wait, btl_efe_size_get(app, tag),new Vector3(0, 0, 0), new Vector3(0, 0, 0));
			}else if(miss_flg != 0){
			
			}
			break;
		case 10:	
			btl_status_set(app, tag, flg, rnd);
			if(app.attack_hit_flg == true){
				// A btl_com_dat of 8 gives arguments 4, 4 instead of 5, 8, as in the KEY_DIR_2
				// case.
				if(app.btl_com_dat == 8){
					stat_counter_set(app, tag, 2, 4, 4);
				}else{
					stat_counter_set(app, tag, 2, 5, 8);
				}
				efe_pos_set(app, tag, tate);
				effect_request2(KEY_DIR_SC_UP, app.efe_pos[0], app.efe_pos[1], app.efe_pos[2], tag + 1, wait, btl_efe_size_get(app, tag), new Vector3(0, 0, 0), new Vector3(0, 0, 0));
			}else if(miss_flg != 0){

			}
			break;

		case KEY_DIR_SC_UP:
			btl_status_set(app, tag, flg, rnd);
			if(app.attack_hit_flg == true){
				stat_counter_set(app, tag, 6, 5, 8);
				efe_pos_set(app, tag, tate);
				effect_request2(14, app.efe_pos[0], app.efe_pos[1], app.efe_pos[2], tag + 1, wait, btl_efe_size_get(app, tag), new Vector3(0,0,0), new Vector3(0,0,0));
			}else if(miss_flg != 0){
			
			}
			break;
		case 9:
			btl_status_set(app, tag, flg, rnd);
			if(app.attack_hit_flg == true){
				stat_counter_set(app, tag, 1, 5, 8);
				efe_pos_set(app, tag, tate);
				effect_request2(11, app.efe_pos[0], app.efe_pos[1], app.efe_pos[2], tag + 1, wait, btl_efe_size_get(app, tag), new Vector3(0,0,0), new Vector3(0,0,0));
			}else if(miss_flg != 0){
			
			}
			break;

		case KEY_DIR_2:	
			btl_status_set(app, tag, flg, rnd);
			if(app.attack_hit_flg == true){
				// If SYS_KEY_BUTTON_ON is set, the hit only clears that bit and 0x010000, with no
				// counter and no effect.
				if((app.btl_chr_stat[tag] & SYS_KEY_BUTTON_ON) != 0){
					app.btl_chr_stat[tag] = app.btl_chr_stat[tag] & ~(SYS_KEY_BUTTON_ON | 0x010000);
				}else{
					if(app.btl_com_dat == 8){
						stat_counter_set(app, tag, 0, 4, 4);
					}else{
						stat_counter_set(app, tag, 0, 5, 8);
					}
					efe_pos_set(app, tag, tate);
					effect_request(14, app.efe_pos[0], app.efe_pos[1], app.efe_pos[2], tag + 1, wait, btl_efe_size_get(app, tag), new Vector3(0,0,0), new Vector3(0,0,0));
				}
			}else if(miss_flg != 0){
				
			}
			break;

		case 8:	
			btl_status_set(app, tag, flg, rnd);
			if(app.attack_hit_flg == true){
				// Mask 0x010100 clears bit 0x010000 and bit 0x000100 together; for example
				// 0x010101 becomes 0x000001, and no counter or effect follows.
				if((app.btl_chr_stat[tag] & 0x010000) != 0){
					app.btl_chr_stat[tag] = app.btl_chr_stat[tag] & ~0x010100;
				}else{
					stat_counter_set(app, tag, 3, 5, 8);
					efe_pos_set(app, tag, tate);
					effect_request(14, app.efe_pos[0], app.efe_pos[1], app.efe_pos[2], tag + 1, wait, btl_efe_size_get(app, tag), new Vector3(0,0,0), new Vector3(0,0,0));
				}
			}else if(miss_flg != 0){
			
			}
			break;
		}
	}

}
