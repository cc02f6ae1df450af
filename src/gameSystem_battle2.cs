/*
 * Sets up per-battle action gauges, runs the item and flee commands, and builds the rewards shown
 * after a fight. Every method reads and writes state on the GameLib passed in. Most of that state
 * is in arrays indexed by battle slot: slots below btl_ply_max are party members, the rest are
 * enemies, and btl_act_que_tbl[0] is always the character acting now. scr_hensu[269+slot] holds
 * the party member id for each slot, and -1 means the slot is empty. btl_escape_set is called once
 * per tick: the first call settles the flee and later calls count down to the next phase.
 * btl_pha_result_ini_set scales and caps the rewards, then calls btl_wep_get to roll bonus slots
 * for each weapon that drops.
 */
using UnityEngine;

public partial class gameSystem
{
	private short[]	item_heal_hp_add_tbl					= {50};	// placeholder: heal code 1 (item 1) restores 50 HP; the other codes unknown
	private short[]	item_heal_mp_add_tbl					= {};
	private short[]	item_skill_gage_add_tbl				= {};
	private int[]	non_jaaku_mon_tbl					= {};
	private int[]	result_kmame_chishiki				= {0, 0};	// placeholder: one tip (two entries) for the sixth battle result, its content unknown
	private int[]	result_mame_chishiki					= {};
	private int[]	slot_param_mode_rnd_tbl				= {};
	#region [行動ゲージのリザルト初期設定関数]
	/// <summary>
	/// Walks the turn queue in order and rescales btl_act_que_time_cnt for one side. Mode 0 scales
	/// party gauges, mode 1 scales enemy gauges. Modes 2 and 3 give one side fresh values from
	/// btl_act_stn_time and scale the other side. The scale factor is (W-13*temp)*100/W percent,
	/// with W = 478+screen_ofx-44. For example, with screen_ofx 0, W is 434; temp 2 gives
	/// 408*100/434 = 94, so a gauge of 1000 becomes 940.
	/// </summary>
	void act_time_ini( GameLib app, int mode, int add_rnd=0 )
	{
		int	cnt, chr, temp;
		
		// temp starts at the larger side count minus one. The first character in queue order gets
		// the largest cut, and each later one gets 13 less.
		temp = app.btl_ply_max;
		if(temp < app.btl_emy_max)temp = app.btl_emy_max;
		temp--;
		
		if(mode == 0)
		{
			for(cnt=0; cnt < app.btl_chr_max; cnt++)
			{
				chr = app.btl_act_que_tbl[cnt];
				if(chr < app.btl_ply_max)
				{
					app.btl_act_que_time_cnt[chr] = app.btl_act_que_time_cnt[chr]*((478+screen_ofx-44-13*temp)*100/(478+screen_ofx-44))/100;
					temp--;
					// Adds 20 times srnd modulo 9, which is 0 to 160 in steps of 20 for a
					// non-negative roll.
					if(add_rnd != 0)app.btl_act_que_time_cnt[chr] += 20*((srnd(app))%9);
				}
			}
		}
		else if(mode == 1)
		{
			for(cnt=0; cnt < app.btl_chr_max; cnt++)
			{
				chr = app.btl_act_que_tbl[cnt];
				if(chr >= app.btl_ply_max)
				{
					app.btl_act_que_time_cnt[chr] = app.btl_act_que_time_cnt[chr]*((478+screen_ofx-44-13*temp)*100/(478+screen_ofx-44))/100;
					// Adds 140 times a value from 1 to 18, so 140 to 2520 for a non-negative roll.
					if(add_rnd != 0)app.btl_act_que_time_cnt[chr] += 140*((srnd(app))%18+1);
							temp--;
				}
			}
		}
		else if(mode == 2)
		{
			temp=0;
			for(cnt=0; cnt < app.btl_chr_max; cnt++)
			{
				chr = app.btl_act_que_tbl[cnt];
				if(chr < app.btl_ply_max)
				{
					// Party gauges are set from scratch, rising with queue position. With
					// btl_act_stn_time 10 and W 434, the first member gets 0 and the second gets
					// 6500/434 = 14 after integer division.
					app.btl_act_que_time_cnt[chr] = app.btl_act_stn_time*50*(13*temp)/(478+screen_ofx-44);
					temp++;
				}
			}
			
			// Enemies are then scaled as in mode 1, with temp counting down from btl_emy_max-1.
			temp = app.btl_emy_max-1;
			for(cnt=0; cnt < app.btl_chr_max; cnt++)
			{
				chr = app.btl_act_que_tbl[cnt];
				if(chr >= app.btl_ply_max)
				{
					app.btl_act_que_time_cnt[chr] = app.btl_act_que_time_cnt[chr]*((478+screen_ofx-44-13*temp)*100/(478+screen_ofx-44))/100;
					temp--;
				}
			}
		}
		else if(mode == 3)
		{
			temp=0;
			for(cnt=0; cnt < app.btl_chr_max; cnt++)
			{
				chr = app.btl_act_que_tbl[cnt];
				if(chr >= app.btl_ply_max)
				{
					app.btl_act_que_time_cnt[chr] = app.btl_act_stn_time*50*(13*temp)/(478+screen_ofx-44);
					temp++;
				}
			}
			
			temp = app.btl_ply_max-1;
			for(cnt=0; cnt < app.btl_chr_max; cnt++)
			{
				chr = app.btl_act_que_tbl[cnt];
				if(chr < app.btl_ply_max)
				{
					app.btl_act_que_time_cnt[chr] = app.btl_act_que_time_cnt[chr]*((478+screen_ofx-44-13*temp)*100/(478+screen_ofx-44))/100;
					temp--;
				}
			}
		}
	}
	#endregion
	
	#region [アイテムの使用フェーズセット関数]
	/// <summary>
	/// Uses one of the held item at i_idx on tag for the acting character. It takes one off the
	/// item's count and puts the battle into the item phase. It resolves targets, requests effects
	/// and damage numbers, logs the item name and charges the actor. Mode 0 takes the skill index
	/// from column 4 of item_effect_no_tbl. Other modes compute btl_damage_point from the heal
	/// tables.
	/// </summary>
	void btl_item_use_dat_set( GameLib app, int i_idx, int mode, int tag )
	{
		int cnt;
		
		app.btl_com_dat = 3;
		
		app.btl_effect = 14;
		app.btl_pha    = 4;
		
		app.btl_item_use_cnt++;
		// The use counter is capped at 4.
		if( app.btl_item_use_cnt > 4)app.btl_item_use_cnt = 4;
		
		// scr_flg[720+item id] holds the held count. When it reaches zero for an id below 100,
		// the owned-item order (scr_hensu[1237..]) is rebuilt; have_item_list stays as it is.
		app.scr_flg[720+app.have_item_list[i_idx]]--;
		if( app.scr_flg[720+app.have_item_list[i_idx]] == 0 && app.have_item_list[i_idx] < 100 )have_item_list_reset(app);
		app.btl_chr_flg[app.btl_act_que_tbl[0]] |= (1<<28);
		app.moji_time = 20;
		
		if(mode == 0)
		{
			app.btl_chr_alpha[app.btl_act_que_tbl[0]] = 100;
			g3d_col_set_chr(app,app.btl_act_que_tbl[0],app.btl_chr_col[app.btl_act_que_tbl[0],0],app.btl_chr_col[app.btl_act_que_tbl[0],1],app.btl_chr_col[app.btl_act_que_tbl[0],2],1.0f,0);
			app.skillIdxSta = item_effect_no_tbl[app.have_item_list[i_idx]][4];
		}
		else
		{
			// Stays -1 when none of the effect bits below is set.
			app.btl_damage_point = (-1);
			// Bit 0x01 marks a heal and bit 0x02 marks MP. The item_dat_tbl column 2 value is
			// offset so each group starts at index 0. For example, a value of 17 with both bits
			// set reads entry 0 of item_heal_hmp_add_tbl[1].
			if((item_effect_no_tbl[app.have_item_list[i_idx]][2]&0x01) != 0)//回復
			{
				if((item_effect_no_tbl[app.have_item_list[i_idx]][2]&0x02) != 0)//MP回復
				{
					app.btl_damage_point = item_heal_hmp_add_tbl[1][item_dat_tbl[app.have_item_list[i_idx]][2]-17];
				}
				else
				{
					app.btl_damage_point = item_heal_hp_add_tbl[item_dat_tbl[app.have_item_list[i_idx]][2]-1];
				}
			}
			else if((item_effect_no_tbl[app.have_item_list[i_idx]][2]&0x02) != 0)//MP回復
			{
				app.btl_damage_point = item_heal_mp_add_tbl[item_dat_tbl[app.have_item_list[i_idx]][2]-11];
			}
			else if((item_effect_no_tbl[app.have_item_list[i_idx]][2]&0x20000000) != 0)
			{
				app.btl_damage_point = item_skill_gage_add_tbl[item_dat_tbl[app.have_item_list[i_idx]][2] -69];
			}
		}
		
		// Targets are cleared before skl_target_set fills btl_tag_set_tbl. Attack_Target is then
		// taken from its first entry.
		btl_target_reset(app);
		skl_target_set(app,tag,item_effect_no_tbl[app.have_item_list[i_idx]][1]);
		tag_req_wait_set(app,tag);
		app.Attack_Target = (sbyte)app.btl_tag_set_tbl[0];
		
		// Effects and lighting changes are requested only when auto battle is off and sys_save[22]
		// is 1. The same test gates every effect request below.
		if( !app.btl_auto_flg && app.sys_save[22] == 1 )
		{
			app.btl_acm_mov_wait = 32;
		}
		
		int tcnt;
		
		// Skill types 1 and 2 hit Attack_Target tcnt times. Each hit's effect and damage number is
		// timed 5 later than the one before: 34+cnt*5 and 35+cnt*5.
		if(skill_data_tbl[app.skillIdxSta][2]==2||skill_data_tbl[app.skillIdxSta][2]==1)
		{
			tcnt = skl_atk_num_get(
									app, app.skillIdxSta,
									app.btl_chr_hp_write[app.btl_act_que_tbl[0]],
									app.btl_chr_sp_write[app.btl_act_que_tbl[0]],0,
									app.btl_act_que_tbl[0]);
			efe_pos_set( app,  app.Attack_Target, 0 );
			for(cnt = 0; cnt < tcnt; cnt++)
			{
				if( !app.btl_auto_flg && app.sys_save[22] == 1 )
				{
					app.battle_efe_idx = (short)effect_request( 
						item_effect_no_tbl[app.have_item_list[i_idx]][0], 
						app.efe_pos[0], app.efe_pos[1], app.efe_pos[2],
						app.btl_tag_set_tbl[cnt]+1, 
						34+cnt*5,
						btl_efe_size_get( app, app.btl_tag_set_tbl[cnt] ),
						tag_pos_vec_get(app,app.btl_act_que_tbl[0]),
						tag_pos_vec_get(app,app.Attack_Target));
				}
				// The value 1 is negated before it is passed, so dam_draw_req_sub gets -1. Its
				// return value then replaces btl_damage_point.
				app.btl_damage_point = 1;
				app.btl_damage_point = dam_draw_req_sub( app, app.Attack_Target, app.btl_damage_point*-1,35+cnt*5,26);
				if( !app.btl_auto_flg && app.sys_save[22] == 1 )
				{
					app.skl_effect_on = true;
					app.ambient_light_chg_tim = 10;
				}
				// dam_draw_position cycles through 0 to 6.
				app.dam_draw_position++;
				if(app.dam_draw_position >= 7)app.dam_draw_position = 0;
			}
		}
		else if( app.sys_save[22] == 1 && !app.btl_auto_flg )
		{
			// Otherwise, one effect is requested per filled target slot, timed by that target's
			// btl_req_wait_time. battle_efe_idx is only updated when effect_request does not
			// return -1.
			for( cnt = 0; cnt < app.tag_set_idx_max; cnt++ )
			{
				if(app.btl_tag_set_tbl[cnt] != -1)
				{
					// efe_pos is zeroed so each target's position starts fresh before efe_pos_set.
					app.efe_pos[0] = 0;
					app.efe_pos[1] = 0;
					app.efe_pos[2] = 0;
					efe_pos_set( app,  app.btl_tag_set_tbl[cnt], 0 );
					tcnt = effect_request( 
						item_effect_no_tbl[app.have_item_list[i_idx]][0], 
						app.efe_pos[0], app.efe_pos[1], app.efe_pos[2],
						app.btl_tag_set_tbl[cnt]+1, 
						34+app.btl_req_wait_time[app.btl_tag_set_tbl[cnt]],
						btl_efe_size_get( app, app.btl_tag_set_tbl[cnt] ),
						tag_pos_vec_get(app,app.btl_act_que_tbl[0]),
						tag_pos_vec_get(app,app.btl_tag_set_tbl[cnt]));
					if(tcnt != -1)app.battle_efe_idx = (short)tcnt;
					app.skl_effect_on = true;
					app.ambient_light_chg_tim = 10;
				}
			}
			app.not_flip_cnt = 3;
		}
		btl_msg_log_set(app, item_nam_tbl[app.have_item_list[i_idx]],string.Empty,-1);
		ply_charge( app, app.btl_act_que_tbl[0], 2 );
	}
	#endregion
	
	#region [瑞宝の光エフェクト番号戻し関数]
	/// <summary>
	/// Returns 122 plus the member id for a party slot, so member id 3 gives 125. Enemy slots give
	/// -1.
	/// </summary>
	int get_eishou_efe( GameLib app, int chr_idx )
	{
		int num = -1;
		
		if( chr_idx < app.btl_ply_max )
		{
			num = 122+app.scr_hensu[269+chr_idx];
		}
		return num;
	}
	#endregion
	
	#region [逃げるコマンドセット関数]
	/// <summary>
	/// Runs the flee command over several calls. The first call happens while the actor has neither
	/// bit 3 nor bit 4 set in btl_chr_flg. It succeeds when btl_esc_flg is set, mode is not 0, or
	/// scr_flg[142] is 2; success sets bit 3 and failure sets bit 4. Later calls count btlaniTime
	/// down and then choose btl_pha.
	/// </summary>
	void btl_escape_set( GameLib app, int mode )
	{
		int cnt,pcnt;
		string msg;
		
		Vector3 pos;
		
		float alpha;
		
		if((app.btl_chr_flg[app.btl_act_que_tbl[0]]&((1<<3)|(1<<4))) == 0)
		{
			if(app.btl_esc_flg == true || mode != 0 || app.scr_flg[142] == 2)
			{
				// A successful flee drops every reward, including exp, gold, items and bonuses.
				app.btl_mst_max = 0;
				app.btl_get_exp = 0;
				app.btl_get_gold = 0;
				app.get_item_cnt = 0;
				app.btl_get_exp_bonus = app.btl_get_gold_bonus = app.btl_get_skill_point_bonus = 0;
				
				for(cnt = 0 ; cnt < app.btl_chr_max ;cnt++)
				{
					app.btl_chr_flg[app.btl_act_que_tbl[cnt]] = 0;
					app.btl_chr_flg2[app.btl_act_que_tbl[cnt]] &= 222299140;//効果消去
					
					if(cnt < app.btl_ply_max)
					{
						pcnt = app.scr_hensu[269+cnt];
						
						// Only status bits 0xc600 carry over into scr_hensu. Each of the four bits
						// copies its counter into a per-member slot, keyed by member id pcnt. The
						// same mapping appears in btl_pha_result_ini_set, so the two must be
						// changed together.
						app.scr_hensu[1040+pcnt] = (short)(app.btl_chr_stat[cnt]&0xc600);
						if((app.btl_chr_stat[cnt]&0x200) != 0)app.scr_hensu[832+pcnt] = app.btl_chr_stat_counter[cnt][1];
						if((app.btl_chr_stat[cnt]&0x400) != 0)app.scr_hensu[824+pcnt] = app.btl_chr_stat_counter[cnt][2];
						if((app.btl_chr_stat[cnt]&0x4000) != 0)app.scr_hensu[1029+pcnt] = app.btl_chr_stat_counter[cnt][31];
						if((app.btl_chr_stat[cnt]&0x8000) != 0)app.scr_hensu[1021+pcnt] = app.btl_chr_stat_counter[cnt][38];
						
						// Living members with a model, and only in mode 0, are sent 5 units toward
						// negative x. A member facing the other way (btl_chr_vector 0) is flipped
						// once by negating the x scale.
						if(app.btl_chr_hp[cnt] > 0 && GSYS.cobj_data_obj[0+app.scr_hensu[269+cnt]] != null && mode == 0 )
						{
							pos = GSYS.cobj_data_obj[0+app.scr_hensu[269+cnt]].transform.position;
							pos.x -= 5.0f;
							if(app.btl_chr_hp[cnt] > 0 && app.btl_chr_vector[cnt] == 0)
							{
								app.btl_chr_vector[cnt] = 1;
								M_postScale(0+app.scr_hensu[269+cnt],app.btl_chr_scale[cnt,0]*-1.0f,app.btl_chr_scale[cnt,1],app.btl_chr_scale[cnt,2]);
							}
							btl_chr_trans_req_set(app,cnt,pos,20.0f,10,0);
						}
						
						if (app.limit_efe_obj_id[cnt] != null)
						{
							g3d_del_req(app.limit_efe_obj_id[cnt]);
						}
					}
				}
				// Bit 3 sends later calls to the countdown branch and marks the flee as
				// successful.
				app.btl_chr_flg[app.btl_act_que_tbl[0]] |= (1<<3);
				
				if( mode == 0 )
				{
					if(app.btl_ply_max != 1)
					{
						// The plural form is used when the party has more than one member.
						msg = string.Format("{0}たちは",get_chr_name(app,app.scr_hensu[269+app.btl_act_que_tbl[0]]));
					}
					else
					{
						msg = string.Format("{0}は",get_chr_name(app,app.scr_hensu[269+app.btl_act_que_tbl[0]]));
					}

					btl_msg_log_set(app,msg,"逃げ出した",30);
				}
				
				efe_all_reset(0,0);
				
				app.sftKeyChg = 0;
				app.sftKeyChg2 = 0;
				
				app.battle_flg = false;
				app.ply_escape_flg = true;
				// A flee forced by scr_flg[142] being 2 also sets scr_flg[38] to 1.
				if(app.scr_flg[142] == 2)app.scr_flg[38] = 1;
			}
			else
			{
				// Bit 4 marks the failed attempt so the countdown later returns to phase 5.
				app.btlaniTime = 0;
				app.btl_chr_flg[app.btl_act_que_tbl[0]] |= (1<<4);
				btl_msg_log_set(app,string.Empty,"まわりこまれた！",30);
			}
			
			if( mode == 0 )
			{
				
				// In mode 0, a success waits 24 ticks, which is the length of the fade below. A
				// failure waits moji_time-1. Other modes go straight to phase 16.
				if((app.btl_chr_flg[app.btl_act_que_tbl[0]] & (1<<3)) != 0 )
				{
					app.btlaniTime = 24;
				}
				else
				{
					app.btlaniTime = (sbyte)(app.moji_time-1);
				}
			}
			else
			{
				app.btl_pha = 16;
			}
			
			app.moji_time = app.btlaniTime;
		}
		else
		{
			// When the wait ends, the battle moves to phase 16. After a failed flee it goes to
			// phase 5 instead, and bits 4 and 2 are cleared so the actor is free again.
			app.btlaniTime --;
			
			if(app.btlaniTime <= 0)
			{
				app.btlaniTime = 0;
				
				app.btl_pha = 16;
				
				if((app.btl_chr_flg[app.btl_act_que_tbl[0]]&(1<<4)) != 0)
				{
					app.btl_pha = 5;
					app.btl_chr_flg[app.btl_act_que_tbl[0]] &= (~(1<<4));
					app.btl_chr_flg[app.btl_act_que_tbl[0]] &= (~(1<<2));
				}
			}
			
			if((app.btl_chr_flg[app.btl_act_que_tbl[0]] & (1<<3)) != 0 && mode == 0)
			{
				// 0.041666668 is 1/24. btlaniTime 24 gives alpha 1, 18 gives 0.5, and 12 or less
				// gives 0, so the party fades out over the first half of the wait.
				alpha = 1.0f - 0.041666668f*((24-app.btlaniTime)*2);
				if(alpha < 0.0f)alpha = 0.0f;
				for(cnt=0;cnt < app.btl_ply_max;cnt++)
				{
					g3d_col_set_chr(app,cnt,app.btl_chr_col[cnt,0],app.btl_chr_col[cnt,1],app.btl_chr_col[cnt,2],alpha,0);
				}
			}
		}
	}
	#endregion
	
	#region [戦闘後のリザルトフェーズの設定関数]
	/// <summary>
	/// Builds the battle result. Rewards are worked in long so that multipliers cannot overflow
	/// int. Each stage caps exp and gold at 9999999 and skill points at 9999 before the values are
	/// cast back to int. The method also saves persistent status, grants items and weapons, adds
	/// gold and advances the result counters in sys_save.
	/// </summary>
	void btl_pha_result_ini_set( GameLib app)
	{
		int cnt,cnt2;
		int get = 10;
		int gdnum;
		long gets = app.btl_get_exp;
		long getb = app.btl_get_exp_bonus;
		long getg = app.btl_get_gold;
		long getgb = app.btl_get_gold_bonus;
		long gsp = app.btl_get_skill_point;
		long gspb = app.btl_get_skill_point_bonus;
		int skillb;
		
		app.sftKeyChg = 0;
		app.sftKeyChg2 = 0;
		app.btl_pha = 19;
		
		btl_eve_work_init(app);
		
		// The combined rate is late+late2-1, so rates of 2 and 1 give ×2. The debug values add 1,
		// so 0 leaves the amount unchanged.
		gets *= (app.get_exp_late+app.get_exp_late2-1);
		getg *= (app.get_gold_late+app.get_gold_late2-1);
		gets = (gets*(app.debExpFlg+1));
		gsp = (gsp*(app.debSklExpFlg+1));
		getg = (getg*(app.debGldNum+1));
		if(gets > 9999999)gets = 9999999;
		if(getg > 9999999)getg = 9999999;
		if(gsp > 9999)gsp = 9999;
		// The exp-up flag adds the whole base again as a bonus, which doubles the total.
		if(app.btl_exp_up_flg == true)getb+=gets;
		if(app.btl_gold_up_flg == true)getgb+=getg;
		// taihou values are percentages: 30 with 500 gold adds 150 to the gold bonus.
		if(app.taihou_bonus_gold > 0)getgb += getg*app.taihou_bonus_gold/100;
		if(app.taihou_bonus_exp > 0)getb += gets*app.taihou_bonus_exp/100;
		
		long plst;
		
		// Only living members count. Their weapon, found through scr_hensu[1694+member id], adds
		// parameters 9, 10 and 11 as percentages of exp, skill points and gold.
		for(cnt = 0; cnt < app.btl_ply_max; cnt++)
		{
			if(app.btl_chr_hp[cnt] > 0)
			{
				plst = get_wep_param_chk(app,app.scr_hensu[1694+app.scr_hensu[269+cnt]], 9);
				if(plst != -1)getb += (gets*plst/100);
				plst = get_wep_param_chk(app,app.scr_hensu[1694+app.scr_hensu[269+cnt]], 10);
				if(plst != -1)gspb += (gsp*plst/100);
				plst = get_wep_param_chk(app,app.scr_hensu[1694+app.scr_hensu[269+cnt]], 11);
				if(plst != -1)getgb += (getg*plst/100);
				plst = soubi_kouka_chk( app, cnt, 133 );
				if(plst != 0)
				{
					// For each of 173 bits set in the member's 15-element bit area at 602+id*15,
					// bskill_exp_add is called plst times.
					for(cnt2=0; cnt2 < 173; cnt2++)
					{
						if(sint_bit_get(app,app.scr_hensu, 602+app.scr_hensu[269+cnt]*15, 15, cnt2+1) != 0)
						{
							for(skillb = 0; skillb < plst; skillb++)
							{
								bskill_exp_add( app, cnt, cnt2 );
							}
						}
					}
				}
			}
		}
		
		if(gets > 9999999)gets = 9999999;
		if(getg > 9999999)getg = 9999999;
		if(getb > 9999999)getb = 9999999;
		if(gspb > 9999)gspb = 9999;
		if(getgb > 9999999)getgb = 9999999;
		
		// Party-wide equipment effects 42, 44 and 43, passed as -1, add more percentage bonuses.
		plst = soubi_kouka_chk( app, -1, 42 );
		if(plst != 0)getb += (gets*plst/100);
		plst = soubi_kouka_chk( app, -1, 44 );
		if(plst != -1)gspb += (gsp*plst/100);
		plst = soubi_kouka_chk( app, -1, 43 );
		if(plst != -1)getgb += (getg*plst/100);
		
		if(gets > 9999999)gets = 9999999;
		if(getg > 9999999)getg = 9999999;
		if(getb > 9999999)getb = 9999999;
		if(gspb > 9999)gspb = 9999;
		if(getgb > 9999999)getgb = 9999999;
		
		// Each held copy of item 584 adds the current bonus and the base again. For example, bonus
		// 100, base 1000 and one copy give 100+100+1000 = 1200.
		if((gdnum = get_have_item_num(app,584,1))>0)
		{
			getb += getb*gdnum;
			getb += gets*gdnum;
		}
		if((gdnum = get_have_item_num(app, 585,1))>0)
		{
			getgb += getgb*gdnum;
			getgb +=  getg*gdnum;
		}
		
		if(gets > 9999999)gets = 9999999;
		if(getg > 9999999)getg = 9999999;
		if(gsp >= 9999)gsp = 9999;
		if(getb > 9999999)getb = 9999999;
		if(getgb > 9999999)getgb = 9999999;
		if(gspb >= 9999)gspb = 9999;
		
		app.btl_get_exp = (int)gets;
		app.btl_get_exp_bonus = (int)getb;
		app.btl_get_gold = (int)getg;
		app.btl_get_gold_bonus = (int)getgb;
		app.btl_get_skill_point = (int)gsp;
		app.btl_get_skill_point_bonus = (int)gspb;
		
		// cnt counts how many of 20, 200, 2000 and 20000 fit into gets, up to 4. For gets 250, cnt
		// is 2, so loop_exp_point is 8*1*2+6 = 22. For gets 0, cnt is 0, which gives 6.
		cnt=0;
		while(cnt < 4 )
		{
			if(gets/(get*2) == 0)break;
			cnt++;
			get*=10;
		}
		
		app.loop_exp_point = (short)(8*(cnt-1)*cnt+6);
		
		// Covers all six party slots and skips ids of -1. Status is only saved for slots that took
		// part in the battle.
		for(cnt = 0; cnt < 6; cnt++)
		{
			get = app.scr_hensu[269 +cnt];
			if(get != -1)
			{
				if(cnt < app.btl_ply_max)
				{
					app.scr_hensu[1040+get] = (short)(app.btl_chr_stat[cnt]&0xc600);
					if((app.btl_chr_stat[cnt]&0x200) != 0)app.scr_hensu[832+get] = app.btl_chr_stat_counter[cnt][1];
					if((app.btl_chr_stat[cnt]&0x400) != 0)app.scr_hensu[824+get] = app.btl_chr_stat_counter[cnt][2];
					if((app.btl_chr_stat[cnt]&0x4000) != 0)app.scr_hensu[1029+get] = app.btl_chr_stat_counter[cnt][31];
					if((app.btl_chr_stat[cnt]&0x8000) != 0)app.scr_hensu[1021+get] = app.btl_chr_stat_counter[cnt][38];
				}
				
				if(sint_get2(app,app.scr_hensu,394+get,1115+get) > 0)
				{
					if(sint_get(app,app.scr_hensu,746+get*2)<0)
					{
						sint_set(app,app.scr_hensu,746+get*2,0);//MHPを０に
					}
				}
			}
		}
		// Item ids 100 to 353 are weapons. They are created through btl_wep_get only while
		// capacity remains, and getWepSetIdx is -1 otherwise. Counter 1073 rises either way. Other
		// items are granted only while fewer than 99 are held.
		for(cnt = 0; cnt < app.get_item_cnt; cnt++)
		{
			if(app.getItem[cnt] >= 0)
			{
				if(app.getItem[cnt] >= 100 && app.getItem[cnt] <= 353)
				{
					if(get_have_wep_num(app) < get_now_wep_have_max(app))
					{
						app.getWepSetIdx[cnt] = (short)btl_wep_get(app,app.getItem[cnt],app.getItemEmyLv[cnt],app.getItemRareLv[cnt]);
					}
					else
					{
						app.getWepSetIdx[cnt] = -1;
					}

					Update_Counter(app, 1073, 1);

				}
				else if(get_have_item_num(app,app.getItem[cnt],0) < 99)
				{
					item_chk(app,app.getItem[cnt],1);
				}
			}
		}
		
		hen_gold_add(app,app.btl_get_gold);
		hen_gold_add(app,app.btl_get_gold_bonus);
		
		app.eat_gem_no = 0;
		
		app.genCnt = 0;
		
		app.result_phase = 0;

		app.btl_result_flg = true;
		app.btlaniTime2 = 0;

		// Every sixth result picks a random entry from result_kmame_chishiki. Other results step
		// through result_mame_chishiki in order and wrap at the end. Both tables hold two entries
		// per item, hence the Length/2.
		app.kakin_makechisiki_flg = false;
		app.sys_save[81]++;
		if( app.sys_save[81] == 6 )
		{
			app.kakin_makechisiki_flg = true;
			app.sys_save[81] = 0;
			app.kakin_mamechisiki_idx = (sbyte)(srnd(app) % (result_kmame_chishiki.Length/2));
		}
		else
		{
			app.mamechisiki_idx = app.sys_save[89];
			app.sys_save[89]++;
			if(app.sys_save[89] >= result_mame_chishiki.Length/2)app.sys_save[89]=0;
		}
		
		// Every third qualifying battle adds 1 to kakin_hensu[0], capped at 99999, saves it and
		// lists item 98. Item 98 is listed after the grant loop above, so item_chk is not called
		// for it here.
		if(app.btl_short_cut_num < 16 && app.scr_flg[142] != 2)
		{
			app.sys_save[52]++;
			if(app.sys_save[52] >= 3)
			{
				app.sys_save[52] = 0;
				sint_add( app, app.kakin_hensu, 0, 1 );
				if(sint_get(app,app.kakin_hensu,0)>=99999)sint_set( app, app.kakin_hensu, 0, 99999 );
				data_idx_save_short( app,app.kakin_hensu, 6, 0, app.kakin_hensu.Length );
				kakin_point_update(app);
				app.getItem[app.get_item_cnt++] = 98;
			}
			
			// Every sixth qualifying battle lists item 599 and grants it directly when fewer than
			// 99 are held.
			app.sys_save[69]++;
			if(app.sys_save[69] >= 6)
			{
				app.getItem[app.get_item_cnt] = 599;
				app.sys_save[69] = 0;
				if(get_have_item_num(app,app.getItem[app.get_item_cnt],0) < 99)
				{
					item_chk(app,app.getItem[app.get_item_cnt],1);
				}
				app.get_item_cnt++;
			}
		}
	}
	#endregion
	
	void btl_rank_achivement_chk( GameLib app, int rank ){}
	
	#region [武器の入手設定関数]
	/// <summary>
	/// Builds a found weapon's bonus data and adds it with add_have_wep_item, returning that call's
	/// result. set is emy_lv/2, clamped to the range 1 to 100.
	/// </summary>
	int btl_wep_get( GameLib app, int item_no, int emy_lv, int rare )
	{
		int set = emy_lv/2;
		int cnt,cnt2,num = -1;
		int slot_num = 0;
		int slot_game_mode = 15;
		int tokui_point = 0;
		int slot_kataya = 0;
		int rnd;

		int stlv=10;
		
		int sks1 = -1;
		int sky=0;
		
		for(cnt=0;cnt < 4 ;cnt++)
		{
			app.slot_param_mode[cnt] = 0;
			app.slot_param_lv[cnt] = 0;
		}
		
		sks1 = -1;
		
		if(set > 100)
		{
			set = 100;
		}
		else if(set == 0)
		{
			set = 1;
		}
		
		// With a 20% chance, each pass draws a value from 1 to set and keeps it with chance 1 in
		// that value, so small values are likelier. A draw of 1 always stops the loop. rare then
		// adds 5 per level.
		if((srnd(app))%100 < 20 )
		{
			while(true)
			{
				tokui_point += (srnd(app))%(set)+1;
				if(((srnd(app))%(tokui_point)) <= 0)break;
				tokui_point = 0;
			}
		}
		tokui_point+= rare*5;
		
		// The odd entries of slot_param_mode_rnd_tbl mark modes already used, so each mode goes to
		// at most one slot per weapon.
		rnd = slot_param_mode_rnd_tbl.Length / 2;
		for(cnt = 0; cnt < rnd;cnt++ )
		{
			slot_param_mode_rnd_tbl[cnt*2+1] = 0;
		}
		
		sks1 = -1;
		// Fixed effects from row item_no-100 fill the first slots. slot_kataya is the fixed count
		// plus one random slot, unless all 4 slots are already fixed. An empty row leaves it at 0.
		for(cnt = 0; cnt < wep_fast_kouka_tbl[item_no-100].Length/2; cnt++)
		{
			if(wep_fast_kouka_tbl[item_no-100][cnt*2] != 0)
			{
				app.slot_param_mode[cnt] = wep_fast_kouka_tbl[item_no-100][cnt*2];
				app.slot_param_lv[cnt] = wep_fast_kouka_tbl[item_no-100][cnt*2+1];
				slot_num++;
			}
			
			if(slot_num < 4)
			{
				slot_kataya = slot_num+1;
			}
			else
			{
				slot_kataya = slot_num;
			}
		}
		
		// sky from 0 to 139 picks the first mode whose threshold is above it and gives it level 2.
		// An unusable or already-used mode steps cnt back so the slot is rolled again. If no
		// threshold is above sky, the slot keeps mode 0.
		for(cnt = slot_num; cnt < slot_kataya; cnt++)
		{
			sky = (srnd(app))%140;
			for(cnt2 = 0; cnt2 < rnd; cnt2++)
			{
				if(sky < slot_param_mode_rnd_tbl[cnt2*2] || sks1 == cnt2)
				{
					sks1 = -1;
					if(slot_param_mode_rnd_tbl[cnt2*2] != -1 && slot_param_mode_rnd_tbl[cnt2*2+1] == 0)
					{
						app.slot_param_mode[cnt] = (short)(1+cnt2);
						stlv = 2;
						app.slot_param_lv[cnt] = (short)stlv;
						slot_param_mode_rnd_tbl[cnt2*2+1] = 1;
					}
					else
					{
						cnt--;
					}
					break;
				}
			}
		}
		
		// slot_game_mode starts at 15 and the loop runs while it is 14 or more, so exactly two
		// levels are added, possibly to the same slot, with a cap of 4. The loop stops early only
		// when every slot is already at 4.
		if(slot_kataya != 0)
		{
			do
			{
				cnt = (srnd(app))%slot_kataya;
				if(app.slot_param_lv[cnt] < 4)
				{
					app.slot_param_lv[cnt]++;
					slot_game_mode--;
				}
				else
				{
					for(cnt2=0; cnt2 < slot_kataya; cnt2++)
					{
						if(app.slot_param_lv[cnt2] < 4 )break;
					}
					if(cnt2 == slot_kataya)break;
				}
			}while(slot_game_mode >= 14);
		}
		
		// The data is tokui_point followed by one mode/level pair for each of the slot_kataya
		// slots.
		if(slot_kataya == 0)
		{
			num = add_have_wep_item(app, item_no, 2, new short[]{(short)tokui_point});
		}
		else if(slot_kataya == 1)
		{
			num = add_have_wep_item(app, item_no, 2, new short[]{(short)tokui_point,app.slot_param_mode[0],app.slot_param_lv[0]});
		}
		else if(slot_kataya == 2)
		{
			num = add_have_wep_item(app, item_no, 2, new short[]{(short)tokui_point,app.slot_param_mode[0],app.slot_param_lv[0],app.slot_param_mode[1],app.slot_param_lv[1]});
		}
		else if(slot_kataya == 3)
		{
			num = add_have_wep_item(app, item_no, 2, new short[]{(short)tokui_point,app.slot_param_mode[0],app.slot_param_lv[0],app.slot_param_mode[1],app.slot_param_lv[1],app.slot_param_mode[2],app.slot_param_lv[2]});
		}
		else if(slot_kataya == 4)
		{
			num = add_have_wep_item(app, item_no, 2, new short[]{(short)tokui_point,app.slot_param_mode[0],app.slot_param_lv[0],app.slot_param_mode[1],app.slot_param_lv[1],app.slot_param_mode[2],app.slot_param_lv[2],app.slot_param_mode[3],app.slot_param_lv[3]});
		}

		return num;
	}
	#endregion
	
	#region [戦闘用のワーク初期化関数]
	/// <summary>
	/// Clears per-battle event locks and flags. btl_pha_result_ini_set calls it at the start of
	/// result setup.
	/// </summary>
	void btl_eve_work_init( GameLib app)
	{
		app.btl_tut_flg = app.btl_last_flg = 0;
		app.scr_btl_sakusen_lock = 0;//バトルスキップアニメ中ならON
		app.unipar_tenmetu_flg = app.unipar_tenmetu_cnt = 0;//ユニゾン壱発での天滅の大回転に関するワーク
		app.gpst_disp_flg = 0;
		btl_que_chr_pos_ini_init(app);
		app.efe_tame_lock = 0;
		app.que_irekae_lock = 0;
	}
	#endregion
	
	#region [クリアしておきたい行動を入力していた場合の処理]
	/// <summary>
	/// Clears all four wait-condition entries, with -1 labels meaning none, together with the event
	/// targets and skill selections.
	/// </summary>
	void btl_wait_jyoken_reset( GameLib app )
	{
		app.scr_btl_wait_idx = -1;
		
		for(int cnt = 0; cnt < 4; cnt++)
		{
			app.scr_btl_wait[cnt] = 0;
			app.scr_btl_wait_chr[cnt] = 0;
			app.scr_btl_wait_dat[cnt] = 0;
			app.scr_btl_wait_label[cnt] = -1;
		}
		
		app.btl_skl_use_select = -1;
		app.btl_chr_no_death = 0;
		app.btl_chr_one_death = 0;
		app.btl_end_chr = -1;
		app.btl_eve_target = -1;
		app.btl_menu_sel_chr = 0;
		for(int cnt=0;cnt < 12;cnt++)app.toki_btl_skl_use_select[cnt]=-1;
	}
	#endregion
	
	#region [戦闘コマンド用インデックスの取得関数]
	/// <summary>
	/// For num 220 and up, returns the count of filled slots among the first five, counting up to
	/// the first empty one, plus num-220: three members and num 221 give 4. For 210 to 219, returns
	/// the slot holding member id num-210, or 0 if none does. Values below 210 give 0.
	/// </summary>
	int btl_chr_idx_get( GameLib app, int num )
	{
		int value = 0;
		
		if(num >= 220 )//殿
		{
			int cnt;
			for(cnt=0;cnt < 5;cnt++)
			{
				if(app.scr_hensu[269+cnt]<0)break;
			}
			value = cnt + ( num - 220 );
		}
		else if(num >= 210)
		{
			int chrno = num-210;
			for(int cnt = 0;cnt < 5;cnt++)
			{
				if(app.scr_hensu[269+cnt]==chrno)
				{
					value = (short)cnt;
					break;
				}
			}
			if(value >= 5)value = 0;
		}
		return value;
	}
	#endregion
	
	#region [キャラ番号からの並び順取得関数]
	/// <summary>
	/// Returns the party slot holding character chr (scr_hensu[269+slot]), or -1 when none does.
	/// </summary>
	int btl_narabi_idx_get( GameLib app, int chr )
	{
		for(int cnt = 0; cnt < 6; cnt++)
		{
			if(chr >= 0 && app.scr_hensu[269+cnt] == chr)return cnt;
		}
		return -1;
	}
	
	/// <summary>
	/// The same among the members taking part in this battle (slots below btl_ply_max), or -1.
	/// </summary>
	int btl_narabi_idx_get2( GameLib app, int chr )
	{
		int cnt = btl_narabi_idx_get( app, chr );
		return (cnt < app.btl_ply_max) ? cnt : -1;
	}
	#endregion
	
	#region [戦闘中の特定のモンスターチェック用関数]
	/// <summary>
	/// Returns 1 when the enemy in slot idx has a btl_emy_no listed in non_jaaku_mon_tbl. Party
	/// slots always return 0.
	/// </summary>
	int non_jaaku_mon_chk( GameLib app, int idx )
	{
		int cnt,num,value=0;
		
		if(idx >= app.btl_ply_max)
		{
			for(num = non_jaaku_mon_tbl.Length, cnt=0;cnt<num;cnt++)
			{
				if(non_jaaku_mon_tbl[cnt] == app.btl_emy_no[idx-app.btl_ply_max])
				{
					value = 1;
					break;
				}
			}
		}
		
		return value;
	}
	#endregion
}
