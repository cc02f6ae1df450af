public partial class gameSystem{
	private short[][]	btl_mon_thk_tbl						= { new short[] {0, 11, 2, 1, 0, 0, 0, 0, 0, 0, 0, 0, 0, -1} };	// placeholder: think 0: target row 0, action 1 on its second turn, else action 0
	private int[]	hanten_emy_model_tbl					= {};
	private int[][]	soubi_kouka_tbl						= {};
	private int[]	un_learning_skl_list					= {};
/// <summary>
/// Sums one effect's strength across equipped gear, for one member (idx) or for the whole party
/// (idx == -1). Each table row holds a primary effect, a secondary effect, and their two values.
/// The primary effect is tested first, so a row adds at most one value.
/// </summary>
int soubi_kouka_chk(gameSystem.GameLib app,int idx,int chk_kouka)
{
	int	hit_cnt=0,flg=0;
		int chr_no;
		int skl_no;
		int model_m,model_l,model_r,model_h,model_f,model_s;
        int	i,min,max;
    // With idx == -1 the range covers the battle party in battle and the full party otherwise. Any
    // other idx scans only that one member.
    if(idx==-1){
		min=0;
		if(app.battle_flg==true){
			max=app.btl_ply_max;
		}else{
			max=player_num_get(app);
		}
	}else{
		min=idx;
		max=idx+1;
	}
    for(i=min;i<max;i++){
		if(app.battle_flg==true && i>=app.btl_ply_max)
			continue;
		// Each party slot's id is read from scr_hensu[269 + i], and that id then offsets the
		// per-slot equipment entries.
		chr_no=269+i;
		skl_no=app.scr_hensu[chr_no];
	//  武器エントリモデルセット
		model_m=app.scr_hensu[514+skl_no]-100;
		model_l=app.scr_hensu[522+skl_no]-100;
		model_r=app.scr_hensu[530+skl_no]-100;
	//  防具エントリモデルセット
		model_h=app.scr_hensu[466+skl_no]-100;
		model_f=app.scr_hensu[594+skl_no]-100;
		model_s=app.scr_hensu[1219+skl_no]-100;
		if(model_m>=0){
			// For example, a row {5, 8, 10, 0} checked with effect 5 adds 10. If the same row is
			// checked with effect 8, it adds 0 but still sets flg.
			if(soubi_kouka_tbl[model_m][0]==chk_kouka){
				hit_cnt+=soubi_kouka_tbl[model_m][2];
				// Later matches overwrite this value, so it ends up holding the last matching
				// piece, stored back in its +100 form.
				app.kouka_hatudou_soubi=(short)(model_m+100);
				flg = 1;
			}else if(soubi_kouka_tbl[model_m][1]==chk_kouka){
				hit_cnt+=soubi_kouka_tbl[model_m][3];
				app.kouka_hatudou_soubi=(short)(model_m+100);
				flg = 1;
			}
		}
		if(model_l>=0){
			if(soubi_kouka_tbl[model_l][0]==chk_kouka){
				hit_cnt+=soubi_kouka_tbl[model_l][2];
				app.kouka_hatudou_soubi=(short)(model_l+100);
				flg = 1;
			}else if(soubi_kouka_tbl[model_l][1]==chk_kouka){
				hit_cnt+=soubi_kouka_tbl[model_l][3];
				app.kouka_hatudou_soubi=(short)(model_l+100);
				flg = 1;
			}
		}
		if(model_r>=0){
			if(soubi_kouka_tbl[model_r][0]==chk_kouka){
				hit_cnt+=soubi_kouka_tbl[model_r][2];
				app.kouka_hatudou_soubi=(short)(model_r+100);
				flg = 1;
			}else if(soubi_kouka_tbl[model_r][1]==chk_kouka){
				hit_cnt+=soubi_kouka_tbl[model_r][3];
				app.kouka_hatudou_soubi=(short)(model_r+100);
				flg = 1;
			}
		}
		if(model_h>=0){
			if(soubi_kouka_tbl[model_h][0]==chk_kouka){
				hit_cnt+=soubi_kouka_tbl[model_h][2];
				app.kouka_hatudou_soubi=(short)(model_h+100);
				flg = 1;
			}else if(soubi_kouka_tbl[model_h][1]==chk_kouka){
				hit_cnt+=soubi_kouka_tbl[model_h][3];
				app.kouka_hatudou_soubi=(short)(model_h+100);
				flg = 1;
			}
		}
		if(model_f>=0){
			if(soubi_kouka_tbl[model_f][0]==chk_kouka){
				hit_cnt+=soubi_kouka_tbl[model_f][2];
				app.kouka_hatudou_soubi=(short)(model_f+100);
				flg = 1;
			}else if(soubi_kouka_tbl[model_f][1]==chk_kouka){
				hit_cnt+=soubi_kouka_tbl[model_f][3];
				app.kouka_hatudou_soubi=(short)(model_f+100);
				flg = 1;
			}
		}
		if(model_s>=0){
			if(soubi_kouka_tbl[model_s][0]==chk_kouka){
				hit_cnt+=soubi_kouka_tbl[model_s][2];
				app.kouka_hatudou_soubi=(short)(model_s+100);
				flg = 1;
			}else if(soubi_kouka_tbl[model_s][1]==chk_kouka){
				hit_cnt+=soubi_kouka_tbl[model_s][3];
				app.kouka_hatudou_soubi=(short)(model_s+100);
				flg = 1;
			}
		}
	}
	// A matching piece whose value is 0 still makes the result 1. Callers can therefore treat any
	// nonzero return as "the effect is present".
	if(flg != 0 && hit_cnt == 0)
		hit_cnt = 1;
	return(hit_cnt);
}
/// <summary>
/// Returns 1 when skl_no is in un_learning_skl_list and 0 otherwise, including when the list is
/// empty. The loop index reaching sum means no entry matched.
/// </summary>
int un_learning_chk(int skl_no)
{
   int i,sum;
   int ret_t = 1;
	sum = un_learning_skl_list.Length;
	for(i=0;i<sum;i++){
		if(skl_no==un_learning_skl_list[i])
			break;
	}
	if(i==sum)
		ret_t = 0;
	return(ret_t);
}
/// <summary>
/// Returns 1 if model_no appears in hanten_emy_model_tbl and 0 otherwise.
/// </summary>
int hanten_emy_chk(int model_no)
{
    int i,max;
    int	ret_t = 0;
	max=hanten_emy_model_tbl.Length;
	for(i=0;i<max;i++){
		if(model_no==hanten_emy_model_tbl[i]){
			ret_t = 1;
			break;
		}
	}
	return(ret_t);
}
/// <summary>
/// Starts from 173 and adds one for each skill number from 173 to 241 that is not in the
/// un-learnable list. For example, with 9 of those 69 numbers listed, the result is 173 + 60 = 233.
/// </summary>
int learning_skill_max_get()
{
    int     skl_no, max;
    max = 173;
    for(skl_no = 173; skl_no < 242; skl_no++){
		if(un_learning_chk(skl_no)==0)
				max++;
    }
    return(max);
}
int hinshi_param_get(gameSystem.GameLib app, int idx, int num)
{
	int ret_t = 0;
	return(ret_t);
}
/// <summary>
/// Returns 1 if any enemy in the battle with this number has btl_chr_hp_write above 0. It scans
/// every slot rather than stopping at the first match.
/// </summary>
int living_emy_chk(gameSystem.GameLib app, int emy_no)
{
	int	ret=0;
	int	i;

	for(i=app.btl_ply_max;i<app.btl_chr_max;i++){
		// 指定エネミーの生存チェック
		if( (app.btl_emy_no[i-app.btl_ply_max]==emy_no) && (app.btl_chr_hp_write[i]>0) ){
			ret=1;
		}
	}
	return( ret );
}
	/// <summary>
	/// Scans each enemy's think-table events (or only emy_idx's) until one whose condition is met
	/// also carries an action code of 101 or more. It returns {event index, enemy index}; the enemy
	/// index equals emy_max when no enemy fired.
	/// </summary>
	sbyte[] emy_think_chk(gameSystem.GameLib app ,int ply_max ,int emy_max,int emy_idx ,int act_idx)
{
	int		ret ;
	int		ev_cnt = 0;
	int		ev_idx,idx;
	int		i, j;
	int		chnum=0,cnt=0,flg;
	sbyte[] val_tbl = new sbyte[2];

	for(i=0;i<emy_max;i++){
		if(emy_idx!=-1 && i!=emy_idx)
			continue;
		ev_cnt = 0;

		while(true){
			flg = 0;
			// An enemy at 0 HP or with flag 0x0004 set is skipped with ret = -1, so the outer loop
			// moves on to the next enemy.
			if(app.btl_chr_hp[i+ply_max]<=0 || (app.btl_chr_flg[i+ply_max] & 0x0004)!=0){
				ret = -1;
				break;
			}

			// Each event takes 6 entries after a one-entry header: condition type, parameter,
			// action code, and so on. For example, event 2 starts at index 13.
			idx = 1 + ev_cnt*6;
			if(idx>=btl_mon_thk_tbl[app.btl_mst_thk[i]].Length){
				ret = -1;
				break;
			}
			ret = btl_mon_thk_tbl[app.btl_mst_thk[i]][idx+0];
			chnum = btl_mon_thk_tbl[app.btl_mst_thk[i]][idx+1];

			// Events already marked as done in btl_mon_ev_chk are not re-tested, so flg stays 0
			// and the scan continues.
			if(app.btl_mon_ev_chk[i][ev_cnt] == false){
				switch(ret){
					case  1:
						// HP-percent threshold. For example, with a max of 500 and a chnum of 30,
						// the event fires at 150 HP or less.
						if(app.btl_chr_hp[ply_max+i]<=(app.btl_chr_hp_max[ply_max+i]*chnum)/100){
						 	flg=1;
						}
						break;
					case  2:
						// Fires on this enemy's own action every chnum turns. Case 11 fires on
						// exactly turn chnum.
						if( (app.btl_chr_turn[ply_max+i]%chnum)==0 && i+ply_max==act_idx){
						 	flg=1;
						}
						break;
					case 11:
						if(app.btl_chr_turn[ply_max+i]==chnum && i+ply_max==act_idx){
						 	flg=1;
						}
						break;
					case  9:
						if(app.btl_chr_hp[ply_max+i]<=(app.btl_chr_hp_max[ply_max+i]*chnum)/100 && i+ply_max==act_idx){
						 	flg=1;
						}
						break;
					case 12:
						// Fires when any enemy slot's death turn has reached chnum, on this
						// enemy's action.
						for(j=0;j<app.btl_chr_max-ply_max;j++){
							if(app.btl_chr_death_turn[j]>=chnum && i+ply_max==act_idx ){
								flg=1;
							}
						}
						break;
					case 18:

						if(app.skl_count[ply_max+i]==chnum  && i+ply_max==act_idx ){
							flg=1;
						}
						break;
					case 17:
						if(living_chr_get(app,1)<=chnum && i+ply_max==act_idx ){
							flg=1;
						}
						break;
					case 13:
						if( i+ply_max==act_idx ){
							int id=0;
							for(j=0;j<ply_max;j++){
								// Counts party members who are alive and have flag 0x2000 set.
								if(app.btl_chr_hp[j]>0 && (app.btl_chr_flg[j]&0x2000)	!=0	)id++;
							}
							if(id>=chnum)flg=1;
						}
						break;
					case 6:
						// A parameter of 4 requires every party member to be down. Any other value
						// needs just one member at 0 HP.
						if(chnum==4){
							if(app.btl_ply_death==ply_max){
								flg=1;
							}
						}else{
							for(j=0;j<ply_max;j++){
								if(app.btl_chr_hp[j]<=0){
									flg=1;
									break;
								}
							}
						}
						break;
					case 7:
					case 10:
						ev_idx=ret;
						cnt=0;
						for(j=0;j<ply_max;j++){
							if(app.scr_hensu[269+j]!=chnum && app.btl_chr_hp[j] <= 0)cnt++;
						}
						if(cnt==ply_max-1 ){
							if(ev_idx==10){if(i+ply_max==act_idx)flg=1;}
							else flg=1;
						}
						break;
					case 8:
						// Fires when any party slot holds the character id chnum.
						for(j=0;j<ply_max;j++){
							if(app.scr_hensu[269+j]==chnum){
								flg=1;
								break;
							}
						}
						break;
					case 16:
						for(j=0;j<app.btl_chr_max-ply_max;j++){
							// Fires while another enemy numbered chnum is alive and has none of
							// the 0x40C00 status bits.
							if(app.btl_emy_no[j]==chnum && app.btl_chr_hp[j+ply_max]>0 && (app.btl_chr_stat[j+ply_max]&0x40C00)==0){
								flg=1;
								break;
							}
						}
						break;
				}
			}

			// A met condition stops the scan only if its action code is 101 or above. Lower codes
			// let the search go on to the next event.
			if(flg==1 && btl_mon_thk_tbl[app.btl_mst_thk[i]][idx+2]>=101){
				break;
			}

			// A -1 at the start of the next event ends the list, and this enemy yields no event.
			if(btl_mon_thk_tbl[app.btl_mst_thk[i]][idx+1*6]==-1){
				ret=btl_mon_thk_tbl[app.btl_mst_thk[i]][idx+1*6];
				break;
			}

			ev_cnt++;
		}
		if(ret != -1){
			break;
		}
	}
	// Both results are narrowed to sbyte, so the counts must stay within -128 to 127.
	val_tbl[0] = (sbyte)ev_cnt;
	val_tbl[1] = (sbyte)i;
	return( val_tbl );

}

	/// <summary>
	/// Carries out the action stored at offset ev_no + 2 of the enemy's think row, and sets btl_pha
	/// according to the action. ev_no is the row offset, so ev_no / 6 recovers the event slot: for
	/// example, 13 / 6 = 2.
	/// </summary>
	void emy_event_chk(gameSystem.GameLib app ,int ev_chr ,int ev_no ,int mode)
{

	int 	ret=0;
	int		i;
	bool	noflg=false;

	app.btl_pha=KEY_DIR_16;
	ret = btl_mon_thk_tbl[app.btl_mst_thk[ev_chr]][ev_no+2];

	switch( ret ){
		case 102:			// 会話
		case 109:
		case 111:
			// Dialogue starts only once, while no battle animation timer runs and mode is 0. When
			// btl_esc_flg is set, a shorter message form and timer are used.
			if(app.startbtlaniTime==0 && mode==0){
				app.startbtlaniTime=app.moji_time=app.btlaniTime=KEY_DIR_26;
				app.speak_tbl_idx=btl_mon_thk_tbl[app.btl_mst_thk[ev_chr]][ev_no+4];
				app.Attack_Target=-1;
				app.btl_moji_flg |= SYS_KEY_BUTTON_MOVE_END;		// 創造時のＡボタン移動処理スルーフラグ
				app.kaiwa_flg=true;
				if(app.btl_esc_flg)
				{
					btl_msg_set(app,app.speak_tbl_idx,15);
					app.moji_time = app.btlaniTime = KEY_DIR_1;
				}
				else
				{
					btl_msg_set(app,app.speak_tbl_idx,40);
				}
			}
			break;
		case 107:			// スキル発動
			// The queued actor (btl_act_que_tbl[0]) gets the scripted skill, with target 0 by
			// default.
			app.btl_chr_skill[app.btl_act_que_tbl[0]]=btl_mon_thk_tbl[app.btl_mst_thk[ev_chr]][ev_no+4];
			app.btl_chr_skill_tag[app.btl_act_que_tbl[0]]=0;
			if(skill_data_tbl[app.btl_chr_skill[app.btl_act_que_tbl[0]]][2]==11
				 || skill_data_tbl[app.btl_chr_skill[app.btl_act_que_tbl[0]]][2]==10
			){
				app.btl_chr_skill_tag[app.btl_act_que_tbl[0]]=(sbyte)app.btl_act_que_tbl[0];
				// For skills of this kind, the target becomes the first downed enemy without flag
				// 0x80000. If there is none, the actor targets itself.
				if(skill_data_tbl[app.btl_chr_skill[app.btl_act_que_tbl[0]]][8]==KEY_DIR_8){
					for(i=app.btl_ply_max;i<app.btl_chr_max;i++){
						if(app.btl_chr_hp[i]<=0 && (app.btl_chr_flg[i] & 0x80000)==0){
							app.btl_chr_skill_tag[app.btl_act_que_tbl[0]] = (sbyte)i;
							break;
						}
					}
				}
			}
			if(skill_data_tbl[app.btl_chr_skill[app.btl_act_que_tbl[0]]][3]==2){
				app.btl_chr_skill_tag[app.btl_act_que_tbl[0]]=(sbyte)app.btl_act_que_tbl[0];
			}
			if(mode==0){
				app.btl_chr_flg[app.btl_act_que_tbl[0]]|=0x0004;
	            app.btlaniTime=0;
	            app.dcounter_end_flg=false;
	            app.dcounter_chk_flg=false;
				app.btl_pha = KEY_DIR_12;

				// In mode 0 the skill event is marked done here and noflg is set, so the shared
				// marking at the end is skipped.
				app.btl_mon_ev_chk[ev_chr][ev_no/6]=true;
				app.btl_mon_ev_cnt[ev_chr][ev_no/6]++;
				noflg=true;

				// スキルコンボ処理のテスト
				if((app.btl_act_que_tbl[0]>=app.btl_ply_max && app.act_chr_idx<app.btl_ply_max)
				|| (app.btl_act_que_tbl[0]<app.btl_ply_max && app.act_chr_idx>=app.btl_ply_max) ){
					app.skl_combo_draw_num = app.skl_combo_draw_num_sub = app.skl_combo_num = 0;
				}
				app.act_chr_idx=app.btl_act_que_tbl[0];
			}
			break;

		case 103:			// 逃げる
			app.btl_ranaway_flg=true;
			app.btlaniTime=0;
			break;

		case 112:			// さようならフィールド復活
			app.btl_chr_flg2[app.btl_act_que_tbl[0]]|=0x40000;
			break;
	}
	// With no animation pending, the phase moves on. Dialogue events are marked as done for every
	// enemy with the same enemy number, so that identical enemies do not repeat the line. Other
	// events are marked only for this enemy.
	if(app.btlaniTime==0 && noflg==false){
		app.btl_pha = KEY_DIR_15;

		if(ret==102 || ret==109 || ret==110 || ret==111){
			app.kaiwa_flg=false;
			btl_msg_log_clear(app);

			for(i=0;i<app.btl_emy_max;i++){
				if(app.btl_emy_no[ev_chr + 0]==app.btl_emy_no[i]){
					app.btl_mon_ev_chk[i][ev_no/6]=true;
					app.btl_mon_ev_cnt[i][ev_no/6]++;
				}
			}
		}else{

			app.btl_mon_ev_chk[ev_chr][ev_no/6]=true;
			app.btl_mon_ev_cnt[ev_chr][ev_no/6]++;
		}
	}
}
}
