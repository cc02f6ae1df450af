/*
 * Chooses what the acting enemy does on its turn. emy_action_chk runs in four steps: it picks a
 * target from the monster's targeting tag, walks the monster's six-value rows in btl_mon_thk_tbl
 * to choose a behaviour row, rolls a (chance, kind) pair from btl_mon_act_tbl, and turns that kind
 * into a skill, a flight or a plain attack. Its results go into shared fields of app such as
 * Attack_Target, btl_effect, skillIdxSta and btl_com_dat. The actor is always btl_act_que_tbl[0],
 * and enemy-only arrays are indexed by that value minus btl_ply_max. pre_think_chk saves many app
 * fields, makes a chosen enemy the queue head and runs the same routine with mode 1 between
 * srnd_push and srnd_pop. It then records the intended target and skill and puts the saved fields
 * back.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Xml.Serialization;
using System;

public partial class gameSystem {
	private int[][]	btl_mon_act_tbl						= { new int[] {100, 0}, new int[] {100, 3} };	// placeholder: action 0: always attack; 1: the skill in slot 0
    
//	モンスターの行動を決める処理
    void emy_action_chk(GameLib app, int act_idx, int mode)
	{
		int i=0;
		int num=0;
		int per=0;
		int k;
		int j=0;
		int enemy;
		
		bool enable;
		
		k = 0;
		i=0;
		per=0;
		// btlaniTime starts at zero. Only the flight branch and the mode 0 skill-charge branch set
		// it again, so a plain attack or an uncharged skill leaves it at zero.
		app.btlaniTime = 0;
		
		//敵の行動タグの決定
		enable = false;
		
		// Phase 4 is the default for every outcome. Only a mode 0 skill whose field 4 equals 10
		// moves it to phase 5.
		app.btl_pha = 4;
		
		// Clears every bit of the actor's btl_chr_flg outside the fixed mask before deciding
		// again. Bit 4 is set below only when a skill is committed.
		app.btl_chr_flg[app.btl_act_que_tbl[0]] &= 802840576;
		app.sftKeyChg = 0;			//スキルシフトの解除
		
		if(app.c_menu_return[1] == 6) {
			app.sftKeyChg2 = 0;
		}
		
		// j is the actor's targeting tag. While index 0 is alive, a roll of srnd % 100 below 5
		// replaces it with 7, so index 0 is targeted 5% of the time whatever the tag.
		j = app.btl_mst_tag_thk[app.btl_act_que_tbl[0]-app.btl_ply_max];
		if(app.btl_chr_hp[0] > 0 && srnd(app)%100 < 5) {
			j = 7;
		}
		switch (j){		//対象を決める
			
			case 7:		//主人公をターゲットにする 5%
				app.Attack_Target = 0;
				
			break;

			case 1:		//一番弱っているキャラ
			case 2:		//一番防御力が低いキャラ

				// Replacement needs a strict greater-than, so ties keep the lower index. Example
				// for tag 1: 50/100 HP (50%) at index 0 against 30/40 HP (75%) at index 1 keeps
				// index 0. If no one is alive, i ends at btl_ply_max and the loop does nothing.
				i = 0;
				while (i < app.btl_ply_max && app.btl_chr_hp[i] <= 0)	{
					i++;
				}
				for (num = i + 1; num < app.btl_ply_max; num++) {
					if (app.btl_chr_hp[num] > 0) {
						if(app.btl_mst_tag_thk[app.btl_act_que_tbl[0]-app.btl_ply_max] == 2) {
							if (app.btl_chr_def[i] > app.btl_chr_def[num]) {
								i = num;
							}
						}
						else {
							if (app.btl_chr_hp[i] * 100 / app.btl_chr_hp_max[i] > app.btl_chr_hp[num] * 100 / app.btl_chr_hp_max[num]) {
								i = num;
							}
						}
					}
				}
				app.Attack_Target = (short)i;
				
			break;
			case 4:		//最初に行動するキャラ
				
				// Takes the first party index in the live part of the action queue, whose length
				// is btl_chr_max minus btl_chr_death. That is the party member who acts soonest.
				i = 0;
				while (i < app.btl_chr_max - app.btl_chr_death)	{
					if (app.btl_act_que_tbl[i] < app.btl_ply_max)	{
						break;
					}
					i++;
				}
				app.Attack_Target = app.btl_act_que_tbl[i];
				
			break;
			case 6:		//位置が0のキャラからランダムに狙う
				// Repeats passes over the party, counting position-0 members in per and stopping
				// at the first one whose KEY_DIR_ANA_ALL percent roll succeeds. If a pass finds no
				// position-0 member at all, per stays 0 and target_reset(app, 0, 0) chooses
				// instead.
				num = -1;
				per = 0;
				while (true)	{
					for (i = 0; i < app.btl_ply_max; i++)	{
						if (app.btl_chr_pos[i] == 0)	{
							per++;
							if (srnd(app)%100 < KEY_DIR_ANA_ALL)	{
								num = i;
								break;
							}
						}
					}
					if (num != -1 || per == 0)	{
						break;
					}
				}
				if (per == 0)	{
					num = target_reset(app, 0, 0);
				}
				app.Attack_Target = (short)num;
			break;
			case 3:		//フラグ4が立っているキャラを狙う
				
				// Scans the live queue for a party member with bit 4 of btl_chr_flg set. If none
				// is found, a random party index from 0 to btl_ply_max-1 is used.
				i = 0;
				while (true)	{
					if (app.btl_act_que_tbl[i] < app.btl_ply_max)
					{
						if ((app.btl_chr_flg[app.btl_act_que_tbl[i]] & 4) != 0)
						{
							break;
						}
					}
					i++;
					if (i == app.btl_chr_max - app.btl_chr_death)
					{
						break;
					}
				}
				
				if (i < app.btl_chr_max - app.btl_chr_death) {
					app.Attack_Target = app.btl_act_que_tbl[i];
				}
				else {
					app.Attack_Target = (sbyte)(srnd(app)%app.btl_ply_max);
				}
				
			break;
			case 8:		//位置が1か2のキャラを狙う
				int[] c=new int[5];
				
				// Gathers party members at position 1 or 2 into c, which holds five, and picks one
				// with srnd % per. With none, it falls back to target_reset(app, 0, 0).
				num = -1;
				per = 0;
				for (i = 0; i < app.btl_ply_max; i++)	{
					if (app.btl_chr_pos[i] == 2 || app.btl_chr_pos[i] == 1)	{
						c[per++] = i;
					}
				}
				if(per == 0) {
					num = target_reset(app, 0, 0);
				} else {
					num = c[srnd(app)%per];
				}
				
				app.Attack_Target = (short)num;
				
				break;
			default:
				// A tag of 10 or more selects the first party index i whose scr_hensu[269+i]
				// equals the tag minus 10; for example, tag 12 looks for the value 2. Without a
				// match, or with a tag below 10, the target is a random party index.
				if(app.btl_mst_tag_thk[(app.btl_act_que_tbl[0]-app.btl_ply_max)] >= 10) {
					i = 0;
					while(true) {
						if(app.scr_hensu[269+i] == (app.btl_mst_tag_thk[(app.btl_act_que_tbl[0]-app.btl_ply_max)]-10)) {
							break;
						}
						i++;
						if(i == app.btl_ply_max) {
							break;
						}
					}
					
					if(i < app.btl_ply_max) {
						app.Attack_Target = (short)i;
						break;
					}
				}
				
				app.Attack_Target = (sbyte)(srnd(app)%app.btl_ply_max);
				
				break;
		}
		// The priority order is tag choice, then lock-on (any value but -1), then the event
		// target. The event target is reset to -1, so it affects one decision only.
		if(app.tag_lock_idx[app.btl_act_que_tbl[0]-app.btl_ply_max] != -1) {	//ロックオン時のタグを設定する
			app.Attack_Target = app.tag_lock_idx[app.btl_act_que_tbl[0]-app.btl_ply_max];
		}
		
		if(app.btl_eve_target != -1) {	//イベント用に強制指定
			app.Attack_Target = app.btl_eve_target;
			app.btl_eve_target = -1;
		}
		
		// Every targeting path ends here with mode 0 of target_reset. The result is also stored as
		// the actor's skill target.
		app.Attack_Target = target_reset(app, app.Attack_Target, 0);
		
		app.btl_chr_skill_tag[app.btl_act_que_tbl[0]] = (sbyte)app.Attack_Target;
		
		//行動パターンの選択
		i = 0;
		// Each behaviour row holds six values from offset 1 + per*6 (row 2 starts at 13). They
		// are: [0] condition kind, [1] its parameter, [2] the btl_mon_act_tbl index, [3] a
		// stat-change requirement flag, and [5] a use limit.
		per = 0;
		while (true)	{
			j = btl_mon_thk_tbl[app.btl_mst_thk[app.btl_act_que_tbl[0]-app.btl_ply_max]].Length;
			// When the rows run out, per is reset to 0, so row 0 is taken even if its condition
			// failed.
			if (1 + per * 6 >= j) {
				per = 0;
				break;
			}
			enable = false;
			// A row is tested only if its limit is 0 or this enemy's use count for that row is
			// still below the limit.
			if (btl_mon_thk_tbl[app.btl_mst_thk[app.btl_act_que_tbl[0]-app.btl_ply_max]][1 + per * 6 + 5] == 0 || btl_mon_thk_tbl[app.btl_mst_thk[app.btl_act_que_tbl[0]-app.btl_ply_max]][1 + per * 6 + 5] > app.btl_mon_ev_cnt[app.btl_act_que_tbl[0]-app.btl_ply_max][per]) {
				i = btl_mon_thk_tbl[app.btl_mst_thk[app.btl_act_que_tbl[0]-app.btl_ply_max]][1 + per * 6];
				num = btl_mon_thk_tbl[app.btl_mst_thk[app.btl_act_que_tbl[0]-app.btl_ply_max]][1 + per * 6 + 1];
				switch (i)	{
					case 0:
						enable = true;
						break;
					case 1:
						// Kinds 1 and 9 pass when the actor's HP is at or below num percent of its
						// maximum. For example, num 30 with a maximum of 200 passes at 60 HP or
						// less.
						if (app.btl_chr_hp[app.btl_act_que_tbl[0]] <= app.btl_chr_hp_max[app.btl_act_que_tbl[0]] * num / 100)	{
							enable = true;
						}
						break;
					case 9:
						if (app.btl_chr_hp[app.btl_act_que_tbl[0]] <= app.btl_chr_hp_max[app.btl_act_que_tbl[0]] * num / 100)	{
							enable = true;
						}
						break;
					case 2:
						// Kind 2 fires on every num-th turn of the actor. Kind 11 fires only on
						// turn num itself.
						if (app.btl_chr_turn[app.btl_act_que_tbl[0]] % num == 0)	{
							enable = true;
						}
						break;
					case 11:
						if (app.btl_chr_turn[app.btl_act_que_tbl[0]] == num)	{
							enable = true;
						}
						break;
					case 12:
						// Kind 12 passes if any enemy slot's btl_chr_death_turn reaches num.
						// Attack_Target is aimed at the last matching enemy slot, because later
						// matches overwrite earlier ones.
						k = 0;
						while (true)	{
							if (app.btl_chr_death_turn[k] >= num)	{
								enable = true;
								app.Attack_Target = (short)(k+app.btl_ply_max);
							}
							k++;
							if (k == app.btl_chr_max - app.btl_ply_max)	{
								break;
							}
						}
						break;
					case 18:
						if (app.skl_count[app.btl_act_que_tbl[0]] == num)	{
							enable = true;
						}
						break;
					case 4:		//味方残り数がｘ以下
						if(living_chr_get(app, 1) <= num)	{
							enable = true;
						}
						break;
					case 15:	//味方残り数がｘ以上
						if(living_chr_get(app, 1) >= num)	{
							enable = true;
						}
						break;
					case 5:
						// Counts living enemies that share the actor's btl_emy_no and have none of
						// the masked status bits, including the actor's own slot when it
						// qualifies. The row passes when that count reaches num.
						int eidcnt=0;
						k = 0;
						while (true)	{
							if (app.btl_emy_no[app.btl_act_que_tbl[0]-app.btl_ply_max] == app.btl_emy_no[k] && app.btl_chr_hp[k+app.btl_ply_max] > 0 && (app.btl_chr_stat[k+app.btl_ply_max]&265216) == 0)	{
								eidcnt+=1;
							}
							k+=1;
							if (k == app.btl_chr_max - app.btl_ply_max)	{
								break;
							}
						}
						if (eidcnt >= num) {
							enable = true;
						}
						break;
					case 16:	//敵ＩＤ生存時
						k = 0;
						while (true)	{
							// Kind 16 passes when any enemy with btl_emy_no equal to num is alive
							// and free of the masked status bits.
							if (app.btl_emy_no[k] == num && app.btl_chr_hp[k+app.btl_ply_max] > 0 && (app.btl_chr_stat[k+app.btl_ply_max]&265216) == 0)	{
								enable = true;
								break;
							}
							k+=1;
							if (k == app.btl_chr_max - app.btl_ply_max)	{
								break;
							}
						}
						break;
				}
			}
			// A row with field [3] equal to 1 stays enabled only if one of the actor's
			// btl_chr_add_* values is negative or a status bit in the mask is set.
			if (enable && btl_mon_thk_tbl[app.btl_mst_thk[app.btl_act_que_tbl[0]-app.btl_ply_max]][1 + per * 6 + 3] == 1 && app.btl_chr_add_agl[app.btl_act_que_tbl[0]] >= 0 && app.btl_chr_add_str[app.btl_act_que_tbl[0]] >= 0 && app.btl_chr_add_def[app.btl_act_que_tbl[0]] >= 0 && app.btl_chr_add_mnd[app.btl_act_que_tbl[0]] >= 0 && (app.btl_chr_stat[app.btl_act_que_tbl[0]] & 48640) == 0)	{
				enable = false;
			}
			// The first enabled row whose action index is below 101 is taken, so 101 or more keeps
			// a row from ever being chosen. A limited row has its use count raised.
			if (enable && btl_mon_thk_tbl[app.btl_mst_thk[app.btl_act_que_tbl[0]-app.btl_ply_max]][1 + per * 6 + 2] < 101) {
				if (btl_mon_thk_tbl[app.btl_mst_thk[app.btl_act_que_tbl[0]-app.btl_ply_max]][1 + per * 6 + 5] != 0)
				{
					app.btl_mon_ev_cnt[app.btl_act_que_tbl[0]-app.btl_ply_max][per] += 1;
				}
				break;
			}
			per += 1;
		}
		// per becomes the chosen row's start offset, and i becomes the action table index read
		// from field [2].
		per = 1 + per * 6;
		i = btl_mon_thk_tbl[app.btl_mst_thk[app.btl_act_que_tbl[0]-app.btl_ply_max]][per + 2];
		
		
		//選択した行動からスキルの選択
		num = 0;
		k = 0;
		enemy = 0;
		
		// The action list is made of (chance, kind) pairs, each rolled in turn with srnd % 100 <
		// chance. If all rolls fail, the first pair is used. For example, with (40,0),(100,2) a
		// roll of 55 skips the first pair and always takes the second.
		while (true)	{
			per = btl_mon_act_tbl[i][num];
			if (srnd(app)%100 < per) {
				break;
			}
			num += 2;
			j = btl_mon_act_tbl[i].Length;
			if (num >= j) {
				num = 0;
				break;
			}
		}
		
		// Kind 0 gives a plain attack and kind 1 gives flight, unless escape is off (btl_esc_flg
		// false or non_escape_flg set). Any other kind gives a skill, and kinds 3 and up also
		// choose which skill.
		switch (btl_mon_act_tbl[i][num + 1])	{
			case 0:
				app.btl_effect = KEY_DIR_6;
				break;
			case 1:
				app.btl_effect = KEY_DIR_7;
				if (app.btl_esc_flg == false || app.non_escape_flg)	{
					app.btl_effect =KEY_DIR_6;
				}
				break;
			default:
				app.btl_effect = KEY_DIR_1;
				break;
		}
		// Overrides are applied in order. A flg2 bit gives a 60% chance of flight when escape is
		// allowed. btl_ranaway_flg forces flight once and then clears itself. A final flg2 mask
		// forces a plain attack over both.
		if((app.btl_chr_flg2[app.btl_act_que_tbl[0]] & 134217728) != 0) {
			if(srnd(app)%100 < 60 && app.btl_esc_flg) {
				app.btl_effect = KEY_DIR_7;
			}
		}
		if(app.btl_ranaway_flg) {
			app.btl_effect = KEY_DIR_7;
			app.btl_ranaway_flg = false;
		}
		if((app.btl_chr_flg2[app.btl_act_que_tbl[0]] & 1073744128) != 0) {
			app.btl_effect = KEY_DIR_6;
		}


		// skl_cencel_flg is set to 1, 2 or 3 when a chosen skill drops back to a plain attack for
		// want of a target. If an enemy slot is targeted at that point, the plain-attack path
		// picks a party target again.
		int skl_cencel_flg = 0;
		if (app.btl_effect == KEY_DIR_1)	{
			// When the actor's monster_dat_tbl value at KEY_DIR_6 is 0, the skill branch is
			// skipped and a plain attack follows.
			if (app.monster_dat_tbl[app.btl_act_que_tbl[0]-app.btl_ply_max][KEY_DIR_6] != 0)
			{
				// have_item_list is reused as a scratch list of up to five skill ids from
				// btl_emy_skill. It skips -120 entries and skills whose field 2 is KEY_DIR_SC_UP
				// or more.
				app.have_item_list_max = 0;
				enemy = 5;
				k = 0;
				while(true)	{
					if (k >= enemy)	{
						break;
					}
					per = app.btl_emy_skill[app.btl_act_que_tbl[0]-app.btl_ply_max][k];
					if (per != -120) {
						if(skill_data_tbl[per][2] < KEY_DIR_SC_UP) {
							app.have_item_list[app.have_item_list_max] = (short)per;
							app.have_item_list_max += 1;
						}
					}
					k += 1;
				}
				
				// A pending skill_fore_use_flg, set by kind 10 on an earlier turn, uses list slot
				// 4 and then clears the flag.
				if (app.skill_fore_use_flg[app.btl_act_que_tbl[0]-app.btl_ply_max] != 0)
				{
					app.skillIdxSta = app.have_item_list[4];
					app.skill_fore_use_flg[app.btl_act_que_tbl[0]-app.btl_ply_max] = 0;
				}
				else
				{
					// k runs from 1 to 10 and picks slot 1 (k≤2), slot 2 (k≤4), slot 3 (k=5), slot
					// 4 (k=6) or slot 0 otherwise. Each slot needs the list to be long enough.
					// With five skills the odds are 40/20/20/10/10% for slots 0 to 4; with two
					// skills they are 80% for slot 0 and 20% for slot 1.
					k = srnd(app)%10 + 1;
					app.skillIdxSta = 0;
					if (k <= 2 && app.have_item_list_max >= 2)
					{
						app.skillIdxSta = 1;
					}
					else
					{
						if (k <= 4 && app.have_item_list_max >= 3)
						{
							app.skillIdxSta = 2;
						}
						else
						{
							if (k <= 5 && app.have_item_list_max >= 4)
							{
								app.skillIdxSta = 3;
							}
							else
							{
								if (k <= 6 && app.have_item_list_max >= 5)
								{
									app.skillIdxSta = 4;
								}
							}
						}
					}
					// If the monster_skill_tbl entry for the drawn slot is not a valid
					// skill_name_tbl index, slot 0 is used instead. The slot is then turned into a
					// skill id from the list.
					if(monster_skill_tbl[app.monster_dat_tbl[app.btl_act_que_tbl[0]-app.btl_ply_max][KEY_DIR_6] - 1][app.skillIdxSta] >= skill_name_tbl.Length) {
						app.skillIdxSta = 0;
					}
					app.skillIdxSta = app.have_item_list[app.skillIdxSta];
					// Kinds 3 and up override the draw. Kind 10 takes slot 3 and sets
					// skill_fore_use_flg so slot 4 follows next turn. Kind 8 cycles slots 0-4
					// through btl_mst_skl_tbl_no and kind 9 cycles slots 0-3. Kinds 3-7 take slot
					// kind minus 3, so kind 5 takes slot 2.
					if (btl_mon_act_tbl[i][num + 1] >= 3)	{
						if (btl_mon_act_tbl[i][num + 1] == 10)	{
							app.skillIdxSta = app.have_item_list[3];
							app.skill_fore_use_flg[app.btl_act_que_tbl[0]-app.btl_ply_max] = 1;
						}
						else {
							if (btl_mon_act_tbl[i][num + 1] >= 8)	{
								app.skillIdxSta = app.have_item_list[app.btl_mst_skl_tbl_no[app.btl_act_que_tbl[0]-app.btl_ply_max]];
								app.btl_mst_skl_tbl_no[app.btl_act_que_tbl[0]-app.btl_ply_max] += 1;
								if (app.btl_mst_skl_tbl_no[app.btl_act_que_tbl[0]-app.btl_ply_max] >= enemy || (btl_mon_act_tbl[i][num + 1] == 9 && app.btl_mst_skl_tbl_no[app.btl_act_que_tbl[0]-app.btl_ply_max] >= enemy-1))	{
									app.btl_mst_skl_tbl_no[app.btl_act_que_tbl[0]-app.btl_ply_max] = 0;
								}
							}
							else {
								app.skillIdxSta = app.have_item_list[btl_mon_act_tbl[i][num + 1] - 3];
							}
						}
					}
				}
				app.btl_chr_skill[app.btl_act_que_tbl[0]] = (short)app.skillIdxSta;
				app.btl_com_dat = btl_com_dat_get(app, app.skillIdxSta);
				
				// Two flg2 bits force a plain attack. Otherwise, com kind 2 needs btl_chr_sp_write
				// to be at least the skill's field 0 cost, and kind 9 needs a tenth of that cost;
				// for example, a cost of 45 needs 4.
				if(app.btl_com_dat == 9 && (app.btl_chr_flg2[app.btl_act_que_tbl[0]] & 33554432) != 0) {
					app.btl_effect = KEY_DIR_6;
				}
				else if((app.btl_chr_flg2[app.btl_act_que_tbl[0]] & 1073741824) != 0) {
					app.btl_effect = KEY_DIR_6;
				}
				else if ((app.btl_com_dat == 2 && app.btl_chr_sp_write[app.btl_act_que_tbl[0]] >= skill_data_tbl[app.skillIdxSta][0]) || (app.btl_com_dat == 9 && app.btl_chr_sp_write[app.btl_act_que_tbl[0]] >= skill_data_tbl[app.skillIdxSta][0]/10))	{
					
					// Field 2 value 10 aims at the first living enemy slot below full HP. If there
					// is none, the skill is cancelled with flag 1.
					if (skill_data_tbl[app.skillIdxSta][2] == 10 || skill_data_tbl[app.skillIdxSta][2] == 11 )	{
						if (skill_data_tbl[app.skillIdxSta][2] == 10)	{
							num = app.btl_ply_max;
							while(true)
							{
								if (app.btl_chr_hp[num] > 0)
								{
									if (app.btl_chr_hp[num] < app.btl_chr_hp_max[num])
									{
										break;
									}
								}
								num += 1;
								if (num == app.btl_chr_max)
								{
									break;
								}
							}
							if (num == app.btl_chr_max)
							{
								skl_cencel_flg = 1;
								app.btl_effect = KEY_DIR_6;
							}
							else
							{
								app.Attack_Target = (short)num;
							}
						}
						else
						{
							// Field 3 equal to 2, or field 11 equal to -2, aims at the actor.
							// Field 11 equal to -6 aims at the first living enemy other than the
							// actor, or falls back to a plain attack if there is none.
							if (skill_data_tbl[app.skillIdxSta][3] == 2)	{
								app.Attack_Target = app.btl_act_que_tbl[0];
							}
							else
							{
								if (skill_data_tbl[app.skillIdxSta][11] == -2)	{
									app.Attack_Target = app.btl_act_que_tbl[0];
								}
								else
								{
									if (skill_data_tbl[app.skillIdxSta][11] == -6)	{
										num = app.btl_chr_max;
										if (living_chr_get(app, 1) > 0)
										{
											num = app.btl_ply_max;
											while(true)			{
												if (app.btl_chr_hp[num] > 0)
												{
													if (num != app.btl_act_que_tbl[0])
													{
														break;
													}
												}
												num += 1;
												if (num == app.btl_chr_max)
												{
													break;
												}
											}
										}
										if (num == app.btl_chr_max)
										{
											app.btl_effect = KEY_DIR_6;
										}
										else
										{
											app.Attack_Target = (short)num;
										}
									}
									else
									{
										// KEY_DIR_ASTER aims at the actor. KEY_DIR_31 does the
										// same only while btl_mst_max is below 4, and otherwise
										// cancels with flag 2.
										if (skill_data_tbl[app.skillIdxSta][8] == KEY_DIR_ASTER)	{
											app.Attack_Target = app.btl_act_que_tbl[0];
										}
										else
										{
											if (skill_data_tbl[app.skillIdxSta][8] == KEY_DIR_31)	{
												if (app.btl_mst_max < 4)
												{
													app.Attack_Target = app.btl_act_que_tbl[0];
												}
												else
												{
													skl_cencel_flg = 2;
													app.btl_effect = KEY_DIR_6;
												}
											}
											else
											{
												// KEY_DIR_8 needs a fallen enemy slot without flag
												// bit 524288. If the current target is alive or has
												// that bit, the first such slot is chosen, or the
												// skill cancels with flag 3. Any other field 8 value
												// picks a random enemy slot through target_reset
												// with mode 1.
												if (skill_data_tbl[app.skillIdxSta][8] == KEY_DIR_8)	{
													if (app.btl_chr_hp[app.Attack_Target] > 0 || (app.btl_chr_flg[app.Attack_Target] & 524288) != 0)
													{
														num = app.btl_ply_max;
														while(true)
														{
															if(app.btl_chr_hp[num] <= 0)
															{
																if((app.btl_chr_flg[num] & 524288) == 0)
																{
																	break;
																}
															}
															num+=1;
															if(num == app.btl_chr_max)
															{
																break;
															}
														}
														if(num == app.btl_chr_max)
														{
															skl_cencel_flg = 3;
															app.btl_effect = KEY_DIR_6;
														}
														else
														{
															app.Attack_Target = (short)num;
														}
													}
												}
												else
												{
													num = srnd(app)%app.btl_emy_max;
													app.Attack_Target = target_reset(app, num+app.btl_ply_max, 1);
												}
											}
										}
									}
								}
							}
						}
					}
					// Field 8 values 0 to 3 select status bit 1 << value, so value 2 tests bit 4.
					// If the target already has that bit, the skill falls back to a plain attack.
					if (skill_data_tbl[app.skillIdxSta][8] >= 0 && skill_data_tbl[app.skillIdxSta][8] <= 3)	{
						if ((app.btl_chr_stat[app.Attack_Target] & 1 << skill_data_tbl[app.skillIdxSta][8]) != 0)
						{
							app.btl_effect = KEY_DIR_6;
							skl_cencel_flg = 1;
						}
					}
					if (app.btl_effect != KEY_DIR_6)	{
						// For KEY_DIR_27 or 159, scans from the current target, wrapping at
						// btl_ply_max and stopping after btl_ply_max steps. It retargets to the
						// first index with KEY_DIR_1 status bits; if there is none, the target is
						// unchanged.
						if (skill_data_tbl[app.skillIdxSta][8] == KEY_DIR_27 || skill_data_tbl[app.skillIdxSta][8] == 159)	{
							per = app.Attack_Target;
							i = 0;
							while (true)	{
								if ((app.btl_chr_stat[per] & KEY_DIR_1) != 0)	{
									app.Attack_Target = (short)per;
									break;
								}
								per += 1;
								if (per == app.Attack_Target)	{
									break;
								}
								if (per == app.btl_ply_max)	{
									per = 0;
								}
								i+=1;
								if(i >= app.btl_ply_max) {
									break;
								}
							}
						}
						// A surviving skill is committed by storing its target and setting bit 4
						// of btl_chr_flg. The plain-attack path clears that bit with &= -5.
						app.btl_chr_skill_tag[app.btl_act_que_tbl[0]] = (sbyte)app.Attack_Target;
						app.btl_chr_flg[app.btl_act_que_tbl[0]] |= 4;
						
						app.have_item_list_max = 0;
						btl_target_reset(app);
						skl_target_set(app, app.Attack_Target, skill_data_tbl[app.skillIdxSta][3]);
						
						// Only mode 0 shows anything. A skill whose field 4 is not 10 starts a
						// charge with a log message and an effect named efe_wait plus actor index
						// plus 10 (actor 6 gives efe_wait16).
						if(mode == 0) {
							if(skill_data_tbl[app.skillIdxSta][4]-10 != 0) {
								app.btl_effect = KEY_DIR_10;
								app.btl_moji_flg |= 2048;
								app.btlaniTime = KEY_DIR_SC_UP;
								app.moji_time = 11;
								btl_msg_log_set(app, "", "発動準備開始…", KEY_DIR_6);
								
								string efename = string.Format("efe_wait{0}", app.btl_act_que_tbl[0]+10);
								
								efe_pos_set(app, app.btl_act_que_tbl[0], 1);
								if(app.btl_chr_size[app.btl_act_que_tbl[0]] == 2 && (app.btl_chr_flg2[app.btl_act_que_tbl[0]] & 16777216) == 0) {
									efe_particle_set(5, (float)app.efe_pos[0]/100, (float)app.efe_pos[1]/100, (float)app.efe_pos[2]/100, 0.0f, 1.0f, 1.0f, 0.0f, new Vector3(0.0f, 0.0f, 0.0f), new Vector3(0.0f, 0.0f, 0.0f), efename);
								}
								else {
									efe_particle_set(5, (float)app.efe_pos[0]/100, (float)app.efe_pos[1]/100, (float)app.efe_pos[2]/100, 0.0f, 1.0f, 1.0f, 0.0f, new Vector3(0.0f, 0.0f, 0.0f), new Vector3(0.0f, 0.0f, 0.0f), efename);
								}
								// GameObject.Find returns an active object with that name, or null
								// if there is none, so the stored reference depends on the name
								// built above.
								app.btl_efe_obj_id_emy[app.btl_act_que_tbl[0]-app.btl_ply_max] = GameObject.Find(efename);
							}
							else {
								app.btl_pha = 5;
							}
						}
					}
				} else {
					app.btl_effect = KEY_DIR_6;
				}
			} else {
				app.btl_effect = KEY_DIR_6;
			}
		}
		else if (app.btl_effect == KEY_DIR_7)	{
			// Flight returns at once with the target set to 0. In mode 0 it logs the escape
			// message and mirrors the model a single time by negating its x scale, with
			// btl_chr_vector marking that this was done.
			app.btlaniTime = KEY_DIR_6;
			app.Attack_Target = 0;
			app.btlemyTime = 0;
			if(mode == 0) {
				string apmsg = string.Format("{0}は", emy_name_get(app, app.btl_act_que_tbl[0]));
				btl_msg_log_set(app, apmsg, "逃げ出した", KEY_DIR_16);
				if(app.btl_chr_vector[app.btl_act_que_tbl[0]] == 0) {
					app.btl_chr_vector[app.btl_act_que_tbl[0]] = 1;
					M_postScale(9+app.btl_act_que_tbl[0]-app.btl_ply_max, app.btl_chr_scale[app.btl_act_que_tbl[0],0] *-1, app.btl_chr_scale[app.btl_act_que_tbl[0],1] ,app.btl_chr_scale[app.btl_act_que_tbl[0],2]);
				}
			}
			return;
		}
		// Plain attack, also reached by every cancelled skill. It clears bit 4 and, after a cancel
		// that left an enemy slot targeted, picks a party target again while honouring lock-on.
		if (app.btl_effect == KEY_DIR_6)	{
			app.skillIdxSta = 0;
			app.btl_pha = 4;
			app.btl_chr_flg[app.btl_act_que_tbl[0]] &= -5;
			if (app.Attack_Target >= app.btl_ply_max && skl_cencel_flg != 0)	{
				app.Attack_Target = target_reset(app, 0, 1);
				if(app.tag_lock_idx[app.btl_act_que_tbl[0]-app.btl_ply_max] != -1) {	//ロックオン時のタグを設定する
					app.Attack_Target = app.tag_lock_idx[app.btl_act_que_tbl[0]-app.btl_ply_max];
				}
			}
			// When status bit 8192 is set, konran_skl_tag_chk may replace the target.
			if((app.btl_chr_stat[app.btl_act_que_tbl[0]] & 8192) != 0) {
				app.Attack_Target = (short)konran_skl_tag_chk(app, app.btl_act_que_tbl[0], app.Attack_Target, 0);
			}
			app.btl_com_dat = 1;
			
			// In mode 0 the attack animation plays at double speed. Slot 9 plus the enemy index in
			// GSYS.cobj_data_obj is the same slot M_postScale uses.
			if(mode == 0) {
				if(GSYS.cobj_data_obj[9+app.btl_act_que_tbl[0]-app.btl_ply_max] != null) {
					UnityEngine.AnimationState state	= GSYS.cobj_data_obj[9+app.btl_act_que_tbl[0]-app.btl_ply_max].GetComponent<UnityEngine.Animation>()[emy_anime_name_tbl[btl_emy_ani_idx_chk(app, app.btl_act_que_tbl[0]-app.btl_ply_max, 2)]];
					state.speed = 2.0f;//Base speed set
				}
				btl_emy_animation_req(app.btl_act_que_tbl[0]-app.btl_ply_max, 2, 0.0f, 0);
			}
			
			
			// btl_target_set and atk_hit_chk run in both modes. Only mode 0 stores the hit flag
			// and starts the effect, passing the target as index plus one.
			app.Attack_Target = btl_target_set(app, app.Attack_Target);
			atk_hit_chk(app, app.btl_act_que_tbl[0], app.Attack_Target, 0);
			
			if(mode == 0) {
				app.nor_atk_hit_flg[app.Attack_Target] = app.attack_hit_flg;
				btl_nor_atk_efe_set(app, app.btl_act_que_tbl[0], app.Attack_Target+1, 0);
			}
			return;
		}
		return;
	}
	
	
	/// <summary>
	/// Previews enemy chr_idx's choice, then restores the fields it saved. These are mostly held in old_db
	/// (sbyte), old_dw (short), old_dd (int) and old_db2 (bool), and come back from the same slots.
	/// Any field emy_action_chk starts writing must be saved and restored here as well.
	/// </summary>
	void pre_think_chk(GameLib app, int chr_idx)	{
		sbyte[] old_db					= new sbyte[50];
		short[] old_dw					= new short[10];
		int[] old_dd					= new int[10];
		bool[] old_db2					= new bool[40];
		
		// The queue head is swapped because emy_action_chk always acts for btl_act_que_tbl[0].
		old_dw[0] = app.btl_act_que_tbl[0];
		app.btl_act_que_tbl[0] = (short)chr_idx;
		old_db[0] = app.keep_ev_no;
		old_db[1] = app.keep_ev_chr;
		old_db[2] = app.btlaniTime;
		old_db[3] = app.btl_chr_skill_tag[app.btl_act_que_tbl[0]];
		old_db[4] = app.top_tag_idx;
		old_db[5] = app.reflect_cnt;
		int i = 0;
		// old_db uses slots 0-5 for scalars, 6-25 for the twenty use counts, then KEY_DIR_12,
		// KEY_DIR_13 and twelve draw times from KEY_DIR_14. These ranges must not overlap.
		for(i = 0; i < 20; i++) {
			old_db[6+i] = (sbyte)app.btl_mon_ev_cnt[app.btl_act_que_tbl[0]-app.btl_ply_max][i];
		}
		old_db[KEY_DIR_12] = (sbyte)app.skill_fore_use_flg[app.btl_act_que_tbl[0]-app.btl_ply_max];
		old_db[KEY_DIR_13] = (sbyte)app.btl_mst_skl_tbl_no[app.btl_act_que_tbl[0]-app.btl_ply_max];
		for(i = 0; i < 12; i++) {
			old_db[KEY_DIR_14+i] = app.btl_ref_draw_time[i];
		}
		
		old_dw[1] = app.btl_chr_skill[app.btl_act_que_tbl[0]];
		old_dw[2] = app.Attack_Target;
		old_dw[3] = (short)app.other_flg;
		old_dw[4] = (short)app.tag_set_idx_max;
		old_dw[5] = app.have_item_list_max;
		old_dw[6] = app.btl_eve_target;
		old_dw[7] = (short)app.btl_chr_turn[app.btl_act_que_tbl[0]];
		
		old_db2[0] = app.btl_ranaway_flg;
		old_db2[1] = app.kaiwa_flg;
		old_db2[2] = app.attack_hit_flg;
		old_db2[3] = app.emy_attack_flg;
		for(i = 0; i < 12; i++) {
			old_db2[4+i] = app.nor_atk_hit_flg[i];
		}
		for(i = 0; i < 12; i++) {
			old_db2[KEY_DIR_2+i] = app.nor_atk_cri_flg[i];
		}
		
		old_dd[0] = app.btl_chr_flg2[app.btl_act_que_tbl[0]];
		old_dd[1] = app.sftKeyChg;
		old_dd[2] = app.sftKeyChg2;
		old_dd[3] = app.btl_effect;
		old_dd[4] = app.btl_pha;
		
		old_dd[5] = app.skillIdxSta;
		old_dd[6] = app.btl_com_dat;
		old_dd[7] = app.btl_chr_flg[app.btl_act_que_tbl[0]];
		old_dd[8] = app.btlemyTime;
		
		// The turn counter is advanced so kinds 2 and 11 see the coming turn. For example, turn 3
		// previews as turn 4, which fires kind 2 with num 2.
		app.btl_chr_turn[app.btl_act_que_tbl[0]] += 1;
		
		int num, per, hyos;
		int ev_chr = -1, ev_row = 0;
		bool ev_chk_old = false;
		sbyte ev_cnt_old = 0;
		// If the returned enemy index differs from btl_emy_max, keep_ev_no becomes that row's
		// start, 1 + row*6, and keep_ev_no/6 recovers the row (19/6 = 3).
		sbyte[] monEvThkTbl = emy_think_chk(app, app.btl_ply_max, app.btl_emy_max, app.btl_act_que_tbl[0]-app.btl_ply_max, app.btl_act_que_tbl[0]);
		
		num = monEvThkTbl[0];
		per = monEvThkTbl[1];
		if(per != app.btl_emy_max) {
			app.keep_ev_no = (sbyte)(1+num*6);
			app.keep_ev_chr = (sbyte)per;
			ev_chr = app.keep_ev_chr;
			ev_row = app.keep_ev_no/6;
			ev_chk_old = app.btl_mon_ev_chk[ev_chr][ev_row];
			ev_cnt_old = app.btl_mon_ev_cnt[ev_chr][ev_row];
			emy_event_chk(app, app.keep_ev_chr, app.keep_ev_no, 1);
		}

		// This enemy's seed is copied into emy_chk_think_srnd, and the preview's random draws run
		// between srnd_push and srnd_pop.
		long[] tmp_seed = new long[4];
		get_seed(app, tmp_seed);
		for(hyos=0;hyos<4;hyos+=1) {
			app.emy_chk_think_srnd[(app.btl_act_que_tbl[0]-app.btl_ply_max),hyos] = tmp_seed[hyos];
		}
		
		srnd_push(app);
		
		emy_action_chk(app, app.btl_act_que_tbl[0], 1);
		
		srnd_pop(app);
		
		// Clears the five target counts. The skill stays -1 unless a com kind 2 skill was chosen.
		for(i = 0; i < 5; i++)		//記録
		{
			app.emy_chk_think_target[app.btl_act_que_tbl[0]-app.btl_ply_max,0,i] = 0;
			app.emy_chk_think_skill[app.btl_act_que_tbl[0]-app.btl_ply_max,0] = -1;
		}
		// Only party targets are recorded. If the store fails, the indices are logged and an
		// IndexOutOfRangeException is thrown.
		if(app.Attack_Target < app.btl_ply_max)
		{
			try {
			app.emy_chk_think_target[app.btl_act_que_tbl[0]-app.btl_ply_max,0,app.Attack_Target] = get_chk_think_target_cnt(app, app.btl_act_que_tbl[0], app.Attack_Target);
			}
			catch (Exception)
			{
				Debug.Log("app.btl_act_que_tbl[ 0 ]=" + app.btl_act_que_tbl[0] + " app.btl_ply_max=" + app.btl_ply_max + " app.Attack_Target=" + app.Attack_Target);
				throw new System.IndexOutOfRangeException();
			}
			if(app.btl_com_dat == 2)
			{
				app.emy_chk_think_skill[app.btl_act_que_tbl[0]-app.btl_ply_max,0] = app.btl_chr_skill[app.btl_act_que_tbl[0]];
			}
			skl_target_set_sub(app, app.Attack_Target, (int)skill_data_tbl[app.btl_chr_skill[app.btl_act_que_tbl[0]]][3], 2);
		}



		// The restore mirrors the save slot by slot. The queue head comes back last because every
		// indexed restore above relies on it.
		if(ev_chr >= 0) {
			app.btl_mon_ev_chk[ev_chr][ev_row] = ev_chk_old;
			app.btl_mon_ev_cnt[ev_chr][ev_row] = ev_cnt_old;
		}
		app.keep_ev_no						= old_db[0];
		app.keep_ev_chr						= old_db[1];
		app.btlaniTime						= old_db[2];
		app.btl_chr_skill_tag[app.btl_act_que_tbl[0]] = old_db[3];
		app.top_tag_idx						= old_db[4];
		app.reflect_cnt						= old_db[5];
		for(i = 0; i < 20; i++) {
			app.btl_mon_ev_cnt[app.btl_act_que_tbl[0]-app.btl_ply_max][i] = old_db[6+i];
		}
		app.skill_fore_use_flg[app.btl_act_que_tbl[0]-app.btl_ply_max] = old_db[KEY_DIR_12];
		app.btl_mst_skl_tbl_no[app.btl_act_que_tbl[0]-app.btl_ply_max] = old_db[KEY_DIR_13];
		for(i = 0; i < 12; i++) {
			app.btl_ref_draw_time[i] = old_db[KEY_DIR_14+i];
		}
		
		app.btl_chr_skill[app.btl_act_que_tbl[0]] = old_dw[1];
		app.Attack_Target					= old_dw[2];
		app.other_flg						= old_dw[3];
		app.tag_set_idx_max					= old_dw[4];
		app.have_item_list_max				= old_dw[5];
		app.btl_eve_target					= old_dw[6];
		app.btl_chr_turn[app.btl_act_que_tbl[0]]						= old_dw[7];
		
		app.btl_ranaway_flg					= old_db2[0];
		app.kaiwa_flg						= old_db2[1];
		app.attack_hit_flg					= old_db2[2];
		app.emy_attack_flg					= old_db2[3];
		for(i = 0; i < 12; i++) {
			app.nor_atk_hit_flg[i]			= old_db2[4+i];
		}
		for(i = 0; i < 12; i++) {
			app.nor_atk_cri_flg[i]			= old_db2[KEY_DIR_2+i];
		}
		
		app.btl_chr_flg2[app.btl_act_que_tbl[0]]						= old_dd[0];
		app.sftKeyChg						= old_dd[1];
		app.sftKeyChg2						= old_dd[2];
		app.btl_effect						= old_dd[3];
		app.btl_pha							= old_dd[4];
		
		app.skillIdxSta						= old_dd[5];
		app.btl_com_dat						= old_dd[6];
		app.btl_chr_flg[app.btl_act_que_tbl[0]] = old_dd[7];
		app.btlemyTime						= old_dd[8];
		
		app.btl_act_que_tbl[0] = old_dw[0];
		
		// btl_target_reset runs once the state is back, after the preview's skl_target_set calls.
		btl_target_reset(app);
	}
}
