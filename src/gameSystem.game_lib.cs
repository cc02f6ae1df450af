/*
 * Holds the shared game state as the public fields of the nested GameLib class, with no methods of
 * its own. The fields are scalar flags, counters, coordinates and timers, plus arrays allocated
 * when an instance is constructed. Arrays with the same length and a shared prefix form parallel
 * tables, where one index picks the matching entry in each: the gchr_* set has 180 slots, the
 * worp_* set 120 and the btl_chr_* set 12. Scalars start at their type's default and array
 * elements start zeroed, apart from the few with explicit initializers. Jagged arrays written as
 * new T[n][] hold null rows that must be allocated before any row is indexed. Every field is
 * public and mutable, so any code holding the instance reads and changes the same state, and
 * nothing here orders or guards those accesses.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Text;

public partial class gameSystem
{
public partial class GameLib{
	/// <summary>
	/// Scalar fields without an initializer, such as this one, start at their type's default until
	/// assigned. That is 0 for numbers, false for bool, null for string, '\0' for char, and
	/// all-zero components for Vector3 and Quaternion.
	/// </summary>
	public short	Attack_Target;
	/// <summary>
	/// The enum's underlying type is long, while mnuFlg is an int, so combining or testing the two
	/// takes an explicit cast. 0x100000 equals 1 &lt;&lt; 20, which is bit 20. That is below int's
	/// 31 value bits, so casting WorldMap to int keeps the value 1048576 unchanged.
	/// </summary>
	public enum MnuFlag : long { WorldMap = 0x100000 }	// the bit the item menu sets to show the world map (gameSystem.menu_item.cs:258, 531)
	/// <summary>
	/// Starts as (0, 0, 0), not Vector3.up, until some code assigns it.
	/// </summary>
	public Vector3	_up;
	public bool	act_chr_flg;
	public short	act_chr_idx;
	public int	active_copy_chr;
	public int	add_scr_x;
	public int	add_scr_x_work;
	public int	add_scr_y;
	public int	add_scr_y_work;
	public int	air_ship_addy;
	public int	air_ship_obj_x;
	public int	air_ship_obj_y;
	public int	air_ship_ofy;
	public int	all_damage_point;
	public int	ambient_light_chg_tim;
	public sbyte	area_check;
	public bool	atk_auto_flg;
	public sbyte	atk_btl_wait;
	public bool	atk_critical_flg;
	public int	atk_dam_late;
	public bool	atk_hit_draw_flg;
	public bool	atk_hit_draw_flg2;
	public bool	atk_hit_draw_flg_chk;
	public bool	atk_hit_draw_flg_chk2;
	public bool	atk_rot_req_flg;
	public bool	atk_spd_up_flg;
	public bool	atk_tuigeki_flg;
	public int	atrCnt_L_hit;
	public int	atrCnt_blk_hit;
	public int	atrCnt_hedge_hit;
	public int	atrWlkStiStart;
	public bool	attack_hit_flg;
	public int	auto_chg_wait;
	public bool	auto_lock_flg;
	public bool	auto_moji_non_kasoku_flg;
	public int	b_menu_act_time;
	public int	b_menu_act_time_now;
	public int	back_cnt;
	public short	battle_efe_idx;
	public bool	battle_end_flg;
	public bool	battle_flg;
	public bool	battle_kyousei_end_flg;
	public int	bcombo_list_show;
	public int	bcombo_name_end;
	public int	bcombo_num_idx;
	public int	bcombo_num_max;
	public bool	bcombo_ply_flg;
	public int	bh_item_list_max;
	public bool	big_emy_flg;
	public bool	big_emy_flg2;
	public short	bk_HenMsgGamNum;
	public int	bk_bgm;
	public int	bk_bgm2;
	public int	bk_gamPha;
	public float	bk_layer_zoom;
	public int	bk_scr_msg_up_flg;
	public int	bk_scr_msg_user_x;
	public int	bk_scr_msg_user_y;
	public int	bk_selLoopMode;
	public int	bk_selMax;
	public int	bk_selNum;
	public int	bk_selVec;
	public int	bk_selXlen;
	public int	bk_sftKeyChg;
	public int	bk_sftKeyChg2;
	public int	bk_talk_id;
	public bool	blvup_efe_req_flg;
	public int	bom_act_pha;
	public int	bomb_chr_idx;
	public int	boot_day_type;
	public int	boots_time;
	public int	bosWarItemGetNum;
	public int	bosWarItemGetTim;
	public short	bosWarItemGetTimMax;
	public bool	boss_cam_flg;
	public bool	brave_arts_use;
	public int	brkChrIdx;
	public int	brk_idx_max;
	public int	brk_idx_sta;
	public int	btbg_kousei_tbl_idx;
	public int	btl_acm_mov_wait;
	public int	btl_act_chr_idx;
	public short	btl_act_stn_time;
	public bool	btl_all_esc_flg;
	public int	btl_all_trun;
	public bool	btl_auto_flg;
	public bool	btl_auto_flg_chg_chk_flg;
	public bool	btl_auto_flg_keep;
	public int	btl_chart_draw_cnt;
	public short	btl_chr_death;
	public short	btl_chr_lv_ave;
	public int	btl_chr_max;
	public int	btl_chr_no_death;
	public int	btl_chr_one_death;
	public bool	btl_code_msg_draw_flg;
	public int	btl_com_dat;
	public int	btl_com_pha;
	public int	btl_counter_use_idx;
	public int	btl_damage_max;
	public int	btl_damage_point;
	public bool	btl_efe_cam_roll_flg;
	public int	btl_effect;
	public int	btl_emy_efe_idx;
	public int	btl_emy_max;
	public sbyte	btl_emy_max_lv;
	public int	btl_emy_pos_num;
	public int	btl_emy_sum_damage;
	public int	btl_end_chr;
	public bool	btl_end_flg;
	public bool	btl_esc_flg;
	public short	btl_eve_target;
	public bool	btl_exp_up_flg;
	public bool	btl_exp_up_flg2;
	public int	btl_gcam_type;
	/// <summary>
	/// Typed long, unlike btl_get_gold and the *_bonus fields, which are int. An int tops out at
	/// 2,147,483,647, so only the long fields such as this one, btl_get_skill_point and
	/// btl_total_dam can hold totals above that.
	/// </summary>
	public long	btl_get_exp;
	public int	btl_get_exp_bonus;
	public int	btl_get_gold;
	public int	btl_get_gold_bonus;
	public int	btl_get_kp;
	public long	btl_get_skill_point;
	public int	btl_get_skill_point_bonus;
	public bool	btl_gold_up_flg;
	public bool	btl_gold_up_flg2;
	public long	btl_high_total_dam2;
	public bool	btl_in_voi_req_flg;
	public int	btl_item_use_cnt;
	public int	btl_jinkei_type;
	public int	btl_jump;
	public int	btl_keep_bp;
	public int	btl_keep_sp;
	public short	btl_last_flg;
	public bool	btl_menu_flg;
	public bool	btl_menu_move_set_flg;
	public int	btl_menu_move_set_time;
	public int	btl_menu_move_time;
	public int	btl_menu_sel_chr;
	public int	btl_moji_flg;
	/// <summary>
	/// Starts null, like the other string fields declared without an initializer, such as get_cmd,
	/// keep_scr_name, msg_cmd_str and semi_auto_msg. Reading Length or calling a method on it
	/// before assignment throws NullReferenceException.
	/// </summary>
	public string	btl_msg_log_tbl;
	public string	btl_msg_log_tbl2;
	public short	btl_msg_log_time;
	public short	btl_msg_log_time2;
	public short	btl_mst_max;
	public int	btl_over_kill_max;
	public int	btl_pause_flg;
	public int	btl_pha;
	public int	btl_pha_end_action_flg;
	public int	btl_ply_death;
	public short	btl_ply_max;
	public bool	btl_ranaway_flg;
	public bool	btl_result_flg;
	public int	btl_retry_flg;
	public int	btl_scr_mode;
	public bool	btl_shokai_chart_flg;
	public short	btl_short_cut_num;
	public int	btl_shouhi_agp_num;
	public int	btl_shouhi_ep;
	public int	btl_shouhi_hp;
	public int	btl_skill_idx_bak;
	public bool	btl_skl_msg_flg;
	public int	btl_skl_use_select;
	public bool	btl_sp_up_flg;
	public bool	btl_sp_up_flg2;
	public bool	btl_start_mov;
	public int	btl_start_mov_wait;
	public int	btl_toppa_klv;
	public long	btl_total_dam;
	public long	btl_total_dam2;
	public int	btl_turn_cnt;
	public int	btl_tut_flg;
	public bool	btl_tw_flg_set;
	/// <summary>
	/// As sbyte it holds -128 to 127. In C#'s default unchecked context, adding 1 to 127 wraps to
	/// -128, so a counter of this type cannot pass 127. The same range applies to every sbyte field
	/// and array element in this class.
	/// </summary>
	public sbyte	btlaniTime;
	public int	btlaniTime2;
	public int	btldeathTime;
	public int	btlemyTime;
	public int	bup_active_num;
	public int	bup_active_pos;
	public int	bup_all_clr_flg;
	public bool	bup_not_clr;
	public int	can_idx;
	public int	chgWlkCnt;
	public int	chg_key_flg;
	public int	chg_key_flgw;
	public int	chg_not_cnt;
	public int	chkChrHit;
	public bool	chrMakChk;
	public int	chr_disp_off_x;
	public int	chr_disp_off_y;
	public short	chr_eve_fal_siz;
	public int	chr_eve_num;
	public int	chr_eve_num_sub;
	public short	chr_eve_pos_x;
	public short	chr_eve_pos_y;
	public bool	chr_hanten_reset_flg;
	public sbyte	chr_ind_muki;
	public int	chr_ind_spd;
	public int	chr_make_pos_typ;
	public sbyte	chr_mov_cod;
	public short	chr_mov_dis;
	public int	chr_mov_flg;
	public int	chr_mov_idx;
	public int	chr_mov_num;
	public byte	chr_mov_ply;
	public int	chr_mov_spd;
	public short	chr_mov_x;
	public short	chr_mov_y;
	public bool	chr_move_flg;
	public int	clrDrw;
	public int	clr_save_flg;
	public int	cock_draw_alpha;
	public int	cock_half_wait;
	public sbyte	com_set_area_check;
	public int	com_set_selUse;
	public int	command_ini_wait_time;
	public int	con_mst_flg;
	public int	continue_flg;
	public int	cptDrw;
	public int	credit_idx;
	public int	credit_img_idx;
	public int	credit_img_idx2;
	public int	credit_timer;
	public int	curTim;
	public int	curTim2;
	public int	cur_center_flg;
	public int	cur_col;
	public int	cur_msg_len;
	public int	custom_add_exp;
	public int	custom_add_lv;
	public int	custom_base_exp;
	public int	custom_base_lv;
	public int	custom_sub_exp;
	public bool	cut_cen_data_flg;
	public bool	d_dnt_chk;
	public int	dam_ani_time;
	public int	dam_draw_num;
	public short	dam_draw_position;
	public bool	dam_limit_flg;
	public bool	dam_non_hendou;
	public int	dam_ref_cnt;
	public bool	dam_ref_flg;
	public int	dam_req_idx;
	public int	dam_req_idx_max;
	public int	dam_req_num;
	public int	damage_wait;
	public int	datIni;
	public int	data_FlgHalfDrawAlphaAdd;
	public int	data_FlgHalfDrawAlphaObj;
	public int	data_FlgHalfDrawAlphaWait;
	public int	data_FlgHalfDrawAlphaWork;
	public bool	dcounter_chk_flg;
	public bool	dcounter_end_flg;
	public bool	death_set_flg;
	public int	death_voi_wait;
	public int	debBtlFlg;
	public int	debComIdx;
	public int	debExpFlg;
	public int	debGldNum;
	public int	debSklExpFlg;
	public int	def_chr_obj_num;
	public int	delFlg;
	public int	diaTim;
	public int	dia_str_col_num;
	public int	dia_sub_str_col_num;
	public int	dialogFlg;
	public int	dialog_disp_flg;
	public int	dmg_yuka_chk;
	public int	double_atk_death_time;
	public bool	dram_draw_flg;
	public int	draw_chr_line;
	public int	draw_chr_zoom;
	public int	draw_chr_zoom_idx;
	public int	draw_chr_zoom_idx_sub;
	public bool	draw_dam_num_chk;
	public int	draw_fall_line;
	public int	draw_gage_flg;
	public int	draw_gage_len;
	public bool	draw_name_flg;
	public int	draw_req_alpha;
	public int	draw_stat_str_chg_tim;
	public int	draw_tex_scale;
	public int	drop_item_msg_idx;
	public int	eat_gem_no;
	public int	eat_keep_max;
	public int	efe_chk_cnt;
	public int	efe_draw_flg;
	public int	efe_draw_key_wait;
	public int	efe_draw_next_bg;
	public int	efe_draw_spd;
	public int	efe_draw_st_time;
	public int	efe_draw_time;
	public short	efe_end_next_pha;
	public bool	efe_req_wait_chk;
	public int	efe_tame_lock;
	public int	efe_wait_pha;
	public sbyte	efe_wait_worp_muki;
	public short	efe_wait_worp_x;
	public short	efe_wait_worp_y;
	public bool	effect_set_flg;
	public bool	eizoku_doku_flg;
	public bool	eizoku_doku_msg_flg;
	public bool	eizoku_hirou_flg;
	public bool	eizoku_hirou_msg_flg;
	public bool	eizoku_taida_flg;
	public bool	eizoku_taida_msg_flg;
	public bool	eizoku_virus_flg;
	public bool	eizoku_virus_msg_flg;
	public bool	emy_attack_flg;
	public int	emy_draw_add_cnt;
	public int	emy_draw_stat_str_chg_tim;
	public bool	emy_heni_flg;
	public sbyte	emy_iwa_num;
	public int	emy_pos_area;
	public sbyte	emy_takara_num;
	public bool	emy_taru_iwa_flg;
	public int	enco_chk_flg;
	public int	encount_off_mode;
	public int	encounter_init_flg;
	public int	endFlg;
	public int	end_idx;
	public bool	esc_win_flg;
	public int	eveChrCnt;
	public int	eve_chr_num;
	public bool	exp_up_item_use;
	public bool	exp_up_item_use2;
	public int	fade_cnt;
	public int	farm_efe_set;
	public int	fast_emy_num;
	public int	first_suberi_flg;
	public bool	flash_req_flg;
	public int	fldNum;
	public int	flo_idx_max;
	public int	flo_ply_sub_flg;
	public int	flo_start_idx;
	public int	fontHeight;
	public int	fonty;
	public int	forward_cnt;
	public bool	fuiuchi_flg;
	public int	gage_disp_flg;
	public bool	gamIniFlg;
	public bool	gamIniFlg2;
	public int	gamMod;
	public int	gamPha;
	public int	game_end_flg;
	public int	game_load_flg;
	public int	game_think_cnt;
	public int	gatya_event_flg;
	public int	gatya_rare;
	public int	gatya_rare_cnt;
	public int	gatya_renzoku_flg;
	public int	gatya_renzoku_idx;
	public int	gcam_angle;
	public float	gcam_angle_add;
	public int	gchr_main_sub_flg;
	public int	gchr_talk_id;
	public int	gchr_up_disp_cnt;
	public int	genCnt;
	public int	genFlg;
	public int	get_bskill_num;
	public string	get_cmd;
	public int	get_dat;
	public int	get_exp_late;
	public int	get_exp_late2;
	public int	get_gold_late;
	public int	get_gold_late2;
	public int	get_item_cnt;
	public int	get_item_wait;
	public int	get_lidx;
	public int	get_res_mode;
	public int	get_res_mode_idx;
	public int	get_w;
	public int	get_w2;
	public bool	gold_up_item_use;
	public bool	gold_up_item_use2;
	public int	gpst_disp_flg;
	public int	hako_nose_cnt;
	public short	have_item_list_max;
	public int	heal_auto_pha;
	public sbyte	help_idx;
	public int	help_idx_ana_spd;
	public int	help_idx_ana_y;
	public int	help_idx_sta;
	public int	help_idx_sta_bk;
	public sbyte	help_sub_idx;
	public bool	hinshi_hit_flg;
	public short	hitX;
	public short	hitY;
	public bool	hoshoku_flg;
	public int	huti_col;
	public bool	ijyou_fuyo_flg;
	public bool	inferno_flg;
	public int	inhala_dis;
	public int	iniMesFlg;
	public int	init_flg;
	public short	input_chr_no;
	public int	itemIdx;
	public int	itemIdxKeep;
	public int	itemIdxSta;
	public int	itemIdxStaKeep;
	public int	item_chg_flg;
	public int	item_chk_cnt;
	public int	item_clr_cnt;
	public int	item_clr_flg;
	public int	item_col_idx;
	public int	item_col_idx2;
	public int	item_dust_flg;
	public int	item_set_cnt;
	public int	item_set_flg;
	public int	item_show_mode;
	public int	item_use_mode;
	public int	jidou_muki;
	/// <summary>
	/// The joy* key fields are 64-bit longs, so a mask can use bits 0 to 63. A shift written on an
	/// int literal only reaches bit 31, because the shift count is taken mod 32: 1 &lt;&lt; 32
	/// gives 1, while 1L &lt;&lt; 32 gives 4294967296.
	/// </summary>
	public long	joy;
	public long	joyAdd;
	public long	joyAddOld;
	public long	joyAddTrg;
	public long	joyCnt;
	public long	joyCntPad;
	public int	joyCntPadCnt;
	public long	joyJustTrg;
	public long	joyKeyOld;
	public long	joyNowTrg;
	public long	joyOffTrg;
	public long	joyOld;
	public long	joyPad;
	public int	joySripKey;
	public long	joyTrg;
	public int	joy_chk;
	public long	joy_memo;
	public long	joy_wait;
	public bool	jskl_set_flg;
	public bool	jyogai_flg;
	public int	k_skl_idx;
	public bool	kaiwa_flg;
	public int	kaiwa_sel_flg;
	public int	kaiwa_time;
	public sbyte	kaiwa_time_add;
	public byte	kakin_gatya_flg;
	public int	kakin_gatya_level;
	public int	kakin_gatya_mode;
	public short	kakin_jump_flg;
	public bool	kakin_makechisiki_flg;
	public sbyte	kakin_mamechisiki_idx;
	public int	kakin_save_flg;
	public int	kakin_shop_flg;
	public int	kakoi_cnt;
	public bool	kakure_end_flg;
	public bool	kakuri_chk_flg;
	public int	keep_Target;
	public short	keep_act_chr_idx;
	public int	keep_atk_wait;
	public int	keep_bgm_no;
	public int	keep_bgm_wait;
	public int	keep_btl_field;
	public int	keep_data_chk_start;
	public sbyte	keep_ev_chr;
	public sbyte	keep_ev_no;
	public int	keep_get_sp;
	public int	keep_kakin_point;
	public string	keep_scr_name;
	public sbyte	keep_snd_wait;
	public int	keep_tuigeki_idx;
	public int	kepp_btl_pha;
	public int	key_pad_chg_draw;
	public int	key_zero_cnt_time;
	public int	kibako_idx;
	public bool	kibako_open_flg;
	public bool	kibako_set_flg;
	public bool	kiri_kouka_set_flg;
	public bool	kiri_msg_draw_flg;
	public int	kotei_flo_cnt;
	public int	kouka_hatudou_soubi;
	public int	koukoku_buy_chk;
	public Vector3	kp_cam;
	/// <summary>
	/// Starts as the all-zero Quaternion (0, 0, 0, 0), not Quaternion.identity, until some code
	/// assigns a rotation.
	/// </summary>
	public Quaternion	kp_qua;
	public int	kp_tag_lock_idx;
	public Vector3	kp_ye_cam;
	public int	last_cur_col;
	public int	last_sepa_cnt;
	public bool	leader_emy_flg;
	public int	leader_kouka;
	public int	learning_msg_wait;
	public int	learning_skill_no;
	public int	libra_add_x;
	public int	libra_add_y;
	public int	libra_base_x;
	public int	libra_base_y;
	public int	libra_cam_x;
	public int	libra_cam_y;
	public int	libra_chr_x;
	public int	libra_chr_y;
	public int	libra_mode_flg;
	public int	libra_scr_x_bk;
	public int	libra_scr_y_bk;
	public int	lif_idx_max;
	public int	lif_thw_flg;
	public int	list_camera_cancel;
	public bool	llboss_death_flg;
	public int	loadAsk;
	public int	local_map_jmp;
	public int	lock_ani_time;
	public int	lock_ani_wep_idx;
	public int	logo_cnt;
	public int	logo_idx;
	public short	loop_exp_point;
	public int	magSelFlg;
	public int	magTrg;
	public int	mag_atk_cnt;
	public bool	mahi_sleep_flg;
	public int	makFlgCnt;
	public int	makMedalCnt;
	public int	makMstCnt;
	public int	makObjCnt;
	public int	makParCnt;
	public int	makWorpCnt;
	public sbyte	mamechisiki_idx;
	public int	mapEV_clr_cansel;
	public short	mapNum;
	public int	map_cel_line_x;
	public int	map_cel_size;
	public int	map_continue_flg;
	public int	map_disp_col;
	public int	map_disp_col_time;
	public int	map_effect_mode;
	public int	map_emy_flg;
	public int	map_floor_num_flo;
	public int	map_floor_num_idx;
	public int	map_floor_num_nam;
	public int	map_floor_num_typ;
	public int	map_full_flg;
	public int	map_haba;
	public int	map_hit_base;
	public int	map_hit_umi;
	public short	map_msg_eve;
	public int	map_name_alpha;
	public int	map_name_cancel;
	public int	map_name_cnt;
	public int	map_name_floor_flg;
	public int	map_name_idx;
	public int	map_name_pha;
	public int	map_name_pos_x;
	public int	map_name_pos_x2;
	public int	map_name_x;
	public int	map_name_y;
	public bool	map_op_del_flg;
	public sbyte	map_png_num;
	public int	map_put_size_x;
	public short	map_put_size_y;
	public int	map_reload_flg;
	public int	map_rewrite_flg;
	public float	map_scale_f;
	public float	map_scale_f2;
	public int	map_size_x;
	public int	map_size_y;
	public int	map_stop_err_flg;
	public int	map_stop_err_ofx;
	public short	map_stop_err_sizex;
	public sbyte	map_stop_no;
	public int	map_tbox_idx;
	public int	map_top_obj_make_time;
	public int	map_top_obj_make_time_max;
	public int	map_top_obj_mode;
	public sbyte	map_top_obj_on;
	public int	map_top_obj_sub_time;
	public int	map_top_obj_type;
	public int	map_top_obj_wind;
	public sbyte	map_top_obj_wind_flg;
	public int	map_worp_cnt;
	public int	map_worp_make_flg;
	public int	map_write_ofx;
	public int	map_write_ofy;
	public sbyte	max_use_flg;
	public sbyte	max_use_mode;
	public short	mem_scr_btl_field;
	public int	menu_act_time;
	public int	menu_btl_flg;
	public int	menu_csr;
	public int	menu_flick_jump_csr;
	public int	menu_flick_jump_idx;
	public int	menu_idx_start;
	public int	menu_pos_add_x;
	public int	menu_pos_spd_x;
	public int	menu_sel;
	public int	mes_befe_bit;
	public int	mes_befe_cnt;
	public int	mes_clear_save_flg;
	public int	mes_flg_bit;
	public int	mes_flg_cnt;
	public int	mes_flg_hen_rnd_bit;
	public int	mes_flg_hen_rnd_cnt;
	public int	mes_fuki_bit;
	public int	mes_fuki_cnt;
	public int	mes_gold_flg;
	public int	mes_hen_bit;
	public int	mes_hen_cnt;
	public int	mes_kakin_point_flg;
	public int	mes_medal_flg;
	public int	mes_vib_flg;
	public int	mes_worp_flg;
	public bool	middle_emy_flg;
	public int	mini_map_obj_act;
	public int	mini_map_obj_px;
	public int	mini_map_obj_py;
	public int	mini_map_png_act;
	public int	mini_map_png_h;
	public int	mini_map_png_px;
	public int	mini_map_png_py;
	public short	mini_map_png_siz;
	public int	mini_map_png_w;
	public int	mini_map_pos;
	public short	mini_map_put_h;
	public int	mini_map_put_size_x;
	public int	mini_map_put_size_y;
	public int	mini_map_put_w;
	public int	mini_map_wait;
	public int	mini_map_zoom;
	public int	mini_scr_put_dot_size_x;
	public int	mini_scr_put_dot_size_y;
	public int	mini_scr_put_size_x;
	public int	mini_scr_put_size_y;
	public int	mini_scr_x;
	public int	mini_scr_y;
	public int	mnuFlg;
	public int	mnuMax;
	public int	moji_time;
	public int	moshasu_chg_idx;
	public int	moshasu_chr_idx;
	public int	moshasu_wait;
	public int	movKey;
	public int	mov_chk_cnt;
	public int	mov_joy_old;
	public bool	mov_next_chk;
	public bool	mov_next_flg;
	public int	mov_vec;
	public int	move_act_flg;
	public int	move_add_lock;
	public sbyte	move_add_muki;
	public int	move_aft_eve;
	public int	move_chr_cnt;
	public int	move_lop_chr;
	public int	move_masu_flg;
	public int	ms_lock_cnt;
	public short	msgFlg;
	public string	msg_cmd_str;
	public int	msg_if_jmp_cnt;
	public int	msg_if_jyoken;
	public int	msg_jmp_flg;
	public int	msg_jmp_lavel;
	public int	msg_jmp_map;
	public int	msg_jmp_muki;
	public int	msg_jmp_x;
	public int	msg_jmp_y;
	public int	msg_next_lock;
	public int	msg_null_flg;
	public int	msg_num_cnt;
	public int	mst_chr_cnt;
	public int	mst_chr_idx;
	public int	mst_eve_cnt;
	public int	mst_eve_suc;
	public int	mst_idx_max;
	public int	mst_idx_sta;
	public int	mst_lok_fall;
	public bool	nakama_kougeki_flg;
	public int	name_input_cnt;
	public int	name_input_end_chk;
	public int	name_input_idx;
	public int	name_input_mode;
	public int	name_input_on_flg;
	public int	name_win_cod;
	public int	name_win_idx;
	public bool	ncall_flg;
	public int	ncall_idx;
	public long	next_key_trg;
	public int	next_sroll_init;
	public int	niku_reset_cancel_flg;
	public bool	non_act_flg;
	public bool	non_escape_flg;
	public bool	non_pos_reset_flg;
	public bool	non_tex_load_flg;
	public bool	nor_atk_heel_flg;
	public int	nor_atk_num;
	public int	not_flip_cnt;
	public int	not_flip_cnt_w;
	public int	not_key_zero_cnt_time;
	public int	not_mag_cnt;
	public int	not_scr_msg_draw_cnt;
	public int	not_srip_cnt;
	public int	now_chr_worp_flg;
	public int	now_def_cam_type;
	public int	now_hit_chr_num;
	public short	now_hit_worp_idx;
	public byte	now_loading_type;
	public int	now_max_cost;
	public int	now_mov_flg;
	public bool	now_not_flip_flg;
	public short	now_turn_chr;
	public int	now_worp_hit;
	public int	npc_eve_req;
	public int	null_parts_map_num;
	public int	nuru_vec;
	public short	nuru_xw;
	public short	nuru_yw;
	public int	obj_chr_cnt;
	public int	obj_chr_idx;
	public int	old_ply_act_num;
	public int	old_scr_msg_wait;
	public int	old_speed;
	public int	omori_wit;
	public int	omori_wit_old;
	public int	other_flg;
	public int	pad_chg_wait;
	public int	plaNum;
	public int	play_lock_cnt;
	public short	player_max;
	public int	player_walk_end_flg;
	public int	player_walk_end_flg_bk;
	public int	plyDth;
	public int	plyIdx;
	public int	ply_act_ach_cnt;
	public int	ply_act_ach_max;
	public int	ply_act_flg;
	public int	ply_act_num;
	public int	ply_act_time_out;
	public int	ply_atr_now_eve;
	public bool	ply_atr_now_eve_set_flg;
	public int	ply_buf_chk;
	public int	ply_chg_flg;
	public int	ply_efe_cnt;
	public int	ply_efe_dis;
	public int	ply_efe_level;
	public int	ply_efe_num;
	public int	ply_efe_vec;
	public int	ply_ent_flg;
	public bool	ply_escape_flg;
	public int	ply_fal_flg;
	public int	ply_fbx_load_idx;
	public int	ply_hit_mst;
	public int	ply_hit_mv_cnt;
	public int	ply_jmp_cnt;
	public short	ply_next_hosei_x;
	public short	ply_next_hosei_y;
	public short	ply_next_key_dir;
	public int	ply_next_key_dir_cnt;
	public int	ply_next_move_not_cnt;
	public short	ply_next_pos_disp_x;
	public short	ply_next_pos_disp_y;
	public long	ply_next_pos_key;
	public short	ply_next_pos_old_x;
	public short	ply_next_pos_old_y;
	public int	ply_next_pos_set_wait;
	public int	ply_next_pos_start_x;
	public int	ply_next_pos_start_y;
	public int	ply_next_pos_wait;
	public short	ply_next_pos_x;
	public short	ply_next_pos_y;
	public int	ply_next_talk_id;
	public int	ply_nor_skill;
	public int	ply_nor_skill_button;
	public short	ply_now_x;
	public short	ply_now_y;
	public int	ply_npc_img;
	public sbyte	ply_npc_muki;
	public int	ply_npc_num;
	public short	ply_old_x;
	public short	ply_old_y;
	public int	ply_plt_cnt;
	public int	ply_srp_cnt;
	public int	ply_srp_flg;
	public int	ply_stat_draw_flg;
	public int	ply_sub_jmp_flg;
	public int	ply_sub_jmp_flg_wait;
	public int	ply_sub_jmp_vec;
	public int	ply_sub_mov_flg;
	public int	ply_sub_num;
	public int	ply_sub_srp_cnt;
	public int	ply_sub_srp_flg;
	public int	ply_up_cnt;
	public int	ply_wit_cnt;
	public int	pre_action_csr;
	public int	proPha;
	public int	pro_fill_ht;
	public int	pro_img_idx;
	public int	pro_img_old_idx;
	public int	pro_img_pha_idx;
	public int	pro_str_idx;
	public int	pshChr;
	public int	pshCnt;
	public int	q_active;
	public short	q_active2;
	public bool	q_save_flg;
	public int	q_selAsk;
	public int	que_irekae_lock;
	public int	quick_save_cansel;
	public int	quick_save_flg;
	public byte	ran_critical_flash_wait;
	public bool	ran_dam_flg;
	public bool	rand_dam_req_flg;
	public short	rare_percentage_up;
	public int	ref_dam_pt;
	public sbyte	reflect_cnt;
	public int	reflect_cnt_keep;
	public bool	repeat_end_flg;
	public bool	repeat_flg;
	public bool	res_bonus_end_flg;
	public bool	resist_flg;
	public int	result_phase;
	public bool	result_start_flg;
	public int	result_wait;
	public int	ret_btl_pha_idx;
	public int	ret_cnt;
	public int	ret_sel_flg;
	public int	review_flg;
	public int	rireki_disp_flg;
	public int	rnd_idx;
	public int	rnd_line_end;
	public int	rnd_line_sta;
	public long	rupi_dam_goukei;
	public int	save_item_chr_idx;
	public int	scr_bgm_req_flg;
	public short	scr_btl_field;
	public int	scr_btl_sakusen_lock;
	public int	scr_btl_wait_idx;
	public int	scr_eve_move_suikomi_chr;
	public short	scr_eve_move_suikomi_eve;
	public int	scr_font_size;
	public int	scr_go_pause_kill;
	public short	scr_go_pause_mode;
	public int	scr_idx;
	public int	scr_idxw;
	public int	scr_keep_msg_idx;
	public int	scr_keep_msg_idx2;
	public int	scr_loop_flg;
	public int	scr_max_x;
	public int	scr_max_y;
	public int	scr_min_x;
	public int	scr_min_y;
	public int	scr_move_flg;
	public int	scr_msg_cnt_add;
	public int	scr_msg_cnt_max;
	public int	scr_msg_disp_up_flg;
	public int	scr_msg_draw_chk;
	public int	scr_msg_draw_cnt;
	public int	scr_msg_draw_cnt_old;
	public int	scr_msg_draw_flg_cnt;
	public int	scr_msg_draw_flg_cnt_max;
	public int	scr_msg_fuki_cancel_flg;
	public short	scr_msg_fuki_pos_x;
	public int	scr_msg_idx;
	public int	scr_msg_idx_mem;
	public int	scr_msg_line;
	public int	scr_msg_next_cnt;
	public int	scr_msg_put_cnt;
	public int	scr_msg_record;
	public int	scr_msg_sel_wait;
	public sbyte	scr_msg_shop_msg_flg;
	public int	scr_msg_spd;
	public int	scr_msg_up_flg;
	public int	scr_msg_user_x;
	public int	scr_msg_user_y;
	public int	scr_msg_wait;
	public int	scr_msg_wait_cnt;
	public int	scr_msg_win_put_flg;
	public int	scr_msg_x;
	public int	scr_msg_y;
	public int	scr_now_chk_msg;
	public int	scr_now_x;
	public int	scr_now_y;
	public int	scr_ofs_x;
	public int	scr_ofs_y;
	public int	scr_put_dot_size_x;
	public int	scr_put_dot_size_y;
	public int	scr_put_size_x;
	public int	scr_put_size_y;
	public int	scr_snd_req_flg;
	public int	scr_stop_cnt;
	public int	scr_stop_idx;
	public int	scr_tbox_msg_flg;
	public int	scr_tobi_flg;
	public int	scr_tp_add_flg;
	public int	scr_unprotect_flg;
	public int	scr_voice_req_flg;
	public int	scr_voice_req_flg_bk;
	public int	scr_work32;
	public int	scr_x;
	public int	scr_y;
	public int	scr_yad_flg;
	public int	scut_save_flg;
	public int	selAsk;
	public int	selBtl;
	public int	selBtlBk;
	public int	selCurPos;
	public int	selCurSubPos;
	public int	selEqu;
	public int	selGrp;
	public int	selItm;
	public int	selLoopMode;
	public int	selMax;
	public int	selMnu;
	public int	selNum;
	public int	selOdr;
	public int	selOpt;
	public int	selOptIdx;
	public int	selOptNum;
	public int	selOptSta;
	public int	selOption;
	public int	selPos;
	public int	selSubMnu;
	public short	selSubPos;
	public int	selSys;
	public int	selUse;
	public int	selVec;
	public int	selXlen;
	public int	sel_cnt;
	public short	sel_idx;
	public int	select_cnt;
	public bool	semi_auto_flg;
	public string	semi_auto_msg;
	public bool	sensei_flg;
	public int	separate_flg;
	public int	set_par_flg;
	public int	sftKeyChg;
	public int	sftKeyChg2;
	public int	sftKeyNum;
	public int	sftKeyNum2;
	public int	shadow_col;
	public bool	shadow_use_flg;
	public bool	she_hit_flg;
	public int	ship_btn_ctrl_typ;
	public int	ship_chk_cancel;
	public int	ship_chr_idx;
	public int	ship_ori_idx;
	public int	shop_all_price;
	public int	shop_mode;
	public int	shop_sel_flg;
	public int	shop_sel_wait;
	public sbyte	shop_sell_type;
	public int	show_chr;
	public int	show_chr_sel;
	public int	show_equ_sel;
	public int	show_item_sel;
	public int	show_quest;
	public int	show_quest_sel;
	public int	show_skill_flg;
	public int	show_stat_sel;
	public int	sikake_idx_max;
	public int	skillIdxSta;
	public bool	skill_act_flg;
	public bool	skill_dam_up_flg;
	public bool	skill_eisyou_flg;
	public bool	skill_miss_flg;
	public bool	skill_use_flg;
	public long	skl_combo_draw_num;
	public long	skl_combo_draw_num_max;
	public long	skl_combo_draw_num_sub;
	public int	skl_combo_num;
	public bool	skl_combo_num_flg;
	public bool	skl_death_set_flg;
	public bool	skl_effect_on;
	public bool	snow_btl_map_flg;
	public int	soft_key_ret_hide;
	public int	spCnt;
	public bool	sp_up_item_use;
	public bool	sp_up_item_use2;
	public int	spc_key_on;
	public int	spc_key_zero_cnt_time;
	public int	spd_mul;
	public int	speak_tbl_idx;
	public int	spike_time;
	public int	squ_hit_cnt;
	public int	srnd_push_idx;
	public bool	stan_button_draw_flg;
	public int	stan_button_draw_time;
	public int	stan_chk_dam_idx;
	public bool	stan_moji_draw_flg;
	/// <summary>
	/// Typed long, like suspendTime, so time values wider than 32 bits fit. Both start at 0.
	/// </summary>
	public long	startGameTime;
	public int	startbtlaniTime;
	public bool	stat_msg_set;
	public bool	stat_wep_kouka_chk;
	public int	steal_msg_draw_idx;
	public bool	steal_msg_flg;
	public int	steal_msg_idx;
	/// <summary>
	/// A char field defaults to '\0' until set.
	/// </summary>
	public char	str_end_cod;
	public int	str_num_car;
	public int	str_num_dec;
	public int	str_num_idx;
	public int	sub_cock_draw_cancel_flg;
	public int	sub_menu_flg;
	public bool	subsuteyu_flg;
	public long	suspendTime;
	public short	symbol_enc_bonus_mode;
	public int	symbol_enc_kaihi_clr_wait;
	public int	symbol_enc_kaihi_cnt;
	public int	symbol_enc_kaihi_flg;
	public int	symbol_sensei_flg;
	public int	sync_time;
	public int	sysTim;
	public int	sys_key_req_hosei_flg;
	public int	sys_menu_pha;
	public int	tag_area_draw_wait;
	public bool	tag_chg_flg;
	public bool	tag_set_flg;
	public int	tag_set_idx_max;
	public int	taihou_action_flg;
	public long	taihou_bonus_exp;
	public long	taihou_bonus_gold;
	public int	taihou_bonus_nor_drop;
	public int	taihou_bonus_rare_drop;
	public int	taihou_charge_lv;
	public int	taihou_csr_flg;
	public int	taihou_failed_flg;
	public int	taihou_guard_action_flg;
	public int	taihou_hit_per;
	public int	taiken_save_flg;
	public int	takara_num;
	public int	takara_op_ani_wait;
	public bool	takara_op_end;
	public bool	tap_key_select;
	public int	tboxIdx;
	public short	tbox_wep_idx;
	public sbyte	tefe_lock_cnt;
	public int	tefe_set_cnt;
	public int	tefe_set_flg;
	public int	throw_ofs;
	public float	time_f;
	public int	title_bg_add;
	public int	title_bg_add_hugo;
	public int	title_bg_cnt;
	public int	title_bg_cnt2;
	public int	title_jump;
	public int	title_menu_end_flg;
	public int	top_change_menu_flg;
	public int	top_chg_flg;
	public int	top_chg_x;
	public int	top_chg_y;
	public int	top_draw_cnt;
	public int	top_msg_flg;
	public int	top_msg_id;
	public int	top_msg_set_cnt;
	public int	top_msg_set_flg;
	public int	top_msg_tbl_cnt;
	public sbyte	top_tag_idx;
	public int	tougijyou_btl_cnt;
	public int	tougijyou_next_flg;
	public int	town_in_flg;
	public int	trans_action_time;
	public bool	trans_chg_flg;
	public short	trans_mode;
	public bool	trust_skill_flg;
	public int	ttlDsp;
	public bool	ttl_btl_flg;
	public int	tuigeki_tag_keep_idx;
	public short	turn_through_chr;
	public bool	two_active_flg;
	public short	uin_cnt;
	public short	uin_cnt_copy;
	public short	uin_cnt_max;
	public short	uin_sindo;
	public int	unipar_tenmetu_cnt;
	public int	unipar_tenmetu_flg;
	public short	use_item_chr;
	public int	use_item_num;
	public int	use_item_wait_cnt;
	public int	use_zoku_max;
	public int	v2_scr_chr;
	public int	v2_scr_idx;
	public int	vib_cnt;
	public int	vib_time_cnt;
	public int	view_char;
	public int	view_object_x;
	public int	view_object_y;
	public int	view_spd;
	public int	view_x;
	public int	view_y;
	public int	voice_req_dat;
	public int	voice_req_wait;
	public int	wlong_emy_num;
	public int	worpFlg;
	public int	worpMap;
	public sbyte	worpMuki;
	public int	worpMuki2;
	public short	worpMukiSub;
	public int	worpPosAddX;
	public int	worpPosAddY;
	public int	worpPosX;
	public short	worpPosXSub;
	public int	worpPosY;
	public short	worpPosYSub;
	public int	worpWalk;
	public int	worpWalkOld;
	public short	worp_bit_bk;
	public int	worp_chr_cnt;
	public int	worp_chr_idx;
	public int	worp_hit_idx;
	public short	worp_name_bk;
	public int	worp_on_flg;
	public int	worp_ret;
	public int	worp_snd_flg;
	public sbyte	yad_plate_flg;
	public short	yuka_dam_posx;
	public short	yuka_dam_posy;
	public short	yuka_dam_ptn;
	public int	zenmetu_bonus_item_cnt;
	public bool	zenmetu_flg;
	public int	zukan_draw_chg_time;
	public int	zukan_jump_flg;

	/// <summary>
	/// Allocated with 1024 zeroed elements when GameLib is constructed, so valid indices run from 0
	/// to 1023. Any other index throws IndexOutOfRangeException.
	/// </summary>
	public sbyte[] 	local_buff						= new sbyte[1024]; 
	/// <summary>
	/// Two null string slots, indices 0 and 1, until filled.
	/// </summary>
	public string[] soft_label						= new string[2];

	// ”h¶•¶ŽšŽü‚è
	public sbyte[]	menu_return						= new sbyte[2];
	public sbyte[]	menu_end						= new sbyte[2];
	/// <summary>
	/// menu_return, menu_end and this array each hold two sbytes, at indices 0 and 1.
	/// </summary>
	public sbyte[]	c_menu_return					= new sbyte[2];
	
	// ƒR[ƒ“”—p
	public long[]	_joyCnterOld					= new long[6];
	/// <summary>
	/// 200 flags that all start false. Valid indices run from 0 to 199.
	/// </summary>
	public bool[]	texture_load_flg				= new bool[200];
	/// <summary>
	/// The trailing comma in the initializer is legal C# and adds no element, so this array has
	/// five entries, 0 to 4. Each entry starts as an empty string rather than null, so reading
	/// Length works before anything is assigned.
	/// </summary>
	public string[]	dia_sub_str						= {""	,
													   ""	,
													   ""	,
													   ""	,
													   ""	,};

	// ”w¸•¶Žš—p
	public string[] now_scr_msg						= new string[4];
	/// <summary>
	/// Same length, 4, as now_scr_msg, so a whole-array copy between the two fits exactly. Both
	/// start with null elements.
	/// </summary>
	public string[] save_now_scr_msg				= new string[4];
	/// <summary>
	/// 50 null strings, the same length as scr_keep_name_idx, so one index from 0 to 49 addresses a
	/// string and its short partner.
	/// </summary>
	public string[]	scr_keep_msg					= new string[50];
	/// <summary>
	/// Sized 4 like now_scr_msg and scr_msg_draw_flg, not 50 like scr_keep_msg. An index taken from
	/// the 50-entry tables can therefore overrun this one.
	/// </summary>
	public int[]	scr_keep_msg_line				= new int[4];
	public short[]	scr_keep_name_idx				= new short[50];
	public int[]	scr_msg_draw_flg				= new int[4];
	// ƒZ[ƒuƒf[ƒ^p
	public sbyte[] 	sys_save						= new sbyte[256];
	
	// ˆÚ“®—pˆÊ’u”Ô†•ÛŠÇ—p
	public short[] 	btl_act_que_tbl					= new short[12];

	// ‚»‚Ì‚Ù‚©
	public short[]	btl_chr_pos						= new short[12];
	/// <summary>
	/// Twelve shorts, like btl_chr_pos above it and the btl_chr_down/top/cen coordinate arrays
	/// below, so indices 0 to 11 are valid across the whole set.
	/// </summary>
	public short[]	btl_chr_area					= new short[12];

	/// <summary>
	/// btl_chr_down_x, btl_chr_down_y, btl_chr_top_y, btl_chr_cen_x and btl_chr_cen_y all hold 12
	/// shorts, each limited to -32768 to 32767.
	/// </summary>
	public short[]	btl_chr_down_x					= new short[12];
	public short[]	btl_chr_down_y					= new short[12];
	public short[]	btl_chr_top_y					= new short[12];
	public short[]	btl_chr_cen_x					= new short[12];
	public short[]	btl_chr_cen_y					= new short[12];
	
	/// <summary>
	/// Only the outer array of 256 exists at construction, and every row is null. Each row needs
	/// its own new sbyte[...] before it is indexed, and rows can differ in length. The outer index
	/// runs from 0 to 255.
	/// </summary>
	public sbyte[][]	map_emy_data				= new sbyte[256][]; // ƒGƒlƒ~[”z’uƒf[ƒ^
	public sbyte[][]	map_ex_data					= new sbyte[256][]; // ‘®«“™“ü‚Á‚Ä‚é
	public sbyte[][]	map_ex2_data				= new sbyte[256][]; // ƒWƒƒƒ“ƒvƒ|ƒCƒ“ƒg“ü‚Á‚Ä‚é
	/// <summary>
	/// Same 256-row, null-row shape as the three sbyte tables above, but each element is a short,
	/// with a range of -32768 to 32767.
	/// </summary>
	public short[][]	map_ex_data_hit				= new short[256][]; // “–‚½‚è”»’è“ü‚Á‚Ä‚é
	
	// ‚Q‰æ–ÊŽž—p

	public int[]		v2_scr_x					= new int[2];
	/// <summary>
	/// Every v2_* array in this group has length 2, so only indices 0 and 1 are valid. The same
	/// index picks the matching entry across all of them.
	/// </summary>
	public int[]		v2_scr_y					= new int[2];
	public int[]		v2_scr_min_x				= new int[2];
	public int[]		v2_scr_min_y				= new int[2];
	public int[]		v2_scr_max_x				= new int[2];
	public int[]		v2_scr_max_y				= new int[2];
	public int[]		v2_scr_put_size_x			= new int[2];
	public int[]		v2_scr_put_size_y			= new int[2];
	public int[]		v2_scr_ofs_x				= new int[2];
	public int[]		v2_scr_ofs_y				= new int[2];
	public int[]		v2_scr_put_dot_size_x		= new int[2];
	public int[]		v2_scr_put_dot_size_y		= new int[2];
	public int[]		v2_mini_scr_x				= new int[2];
	public int[]		v2_mini_scr_y				= new int[2];
	public int[]		v2_mini_scr_put_size_x		= new int[2];
	public int[]		v2_mini_scr_put_size_y		= new int[2];
	public int[]		v2_mini_scr_put_dot_size_x	= new int[2];
	public int[]		v2_mini_scr_put_dot_size_y	= new int[2];
	
	// ƒXƒNƒŠƒvƒg’â~’†
	public short[][]	scr_stop					= new short[50][];

	/// <summary>
	/// Four null string slots.
	/// </summary>
	public string[]		any_str						= new string[4];
	/// <summary>
	/// Starts as an empty string rather than null, as do diaSubStr and menu_title, so string
	/// operations on it do not throw before assignment.
	/// </summary>
	public string		diaStr							 = "";
	public string		diaSubStr						 = "";

	/// <summary>
	/// all_ptn is exactly four times the length of all_idx, since 4 × 1364 = 5456. Both are
	/// zero-filled at construction.
	/// </summary>
	public short[]		all_ptn						= new short[5456];
	public short[]		all_idx						= new short[1364];
	/// <summary>
	/// 76 sbytes, indices 0 to 75.
	/// </summary>
	public sbyte[]		img_type_tbl				= new sbyte[76];

	/// <summary>
	/// 1200 zeroed sbytes, allocated with each instance.
	/// </summary>
	public sbyte[]		resDat						= new sbyte[1200]; // ƒŠƒ\[ƒXì¬—p

	/// <summary>
	/// efe_draw_slide_x and efe_draw_slide_spd both hold 32 shorts, so one index from 0 to 31
	/// addresses both.
	/// </summary>
	public short[]		efe_draw_slide_x			= new short[32];
	public short[]		efe_draw_slide_spd			= new short[32];

	/// <summary>
	/// mov_yuka_x, mov_yuka_y and mov_yuka_chk_chr each hold two shorts, at indices 0 and 1.
	/// </summary>
	public short[]		mov_yuka_x					= new short[2]; // ‘«ŒùˆÛŽ‚Á‚¿‚±
	public short[]		mov_yuka_y					= new short[2];
	public short[]		mov_yuka_chk_chr			= new short[2];
	/// <summary>
	/// Two sbytes, indices 0 and 1.
	/// </summary>
	public sbyte[]		trwWlk						= new sbyte[2]; // —Ž‰º‚Â‚©‚Ü‚ê‚Ä‚é

	/// <summary>
	/// 524288 = 2^19 elements of one byte each, which is 512 KiB. This is allocated and zero-filled
	/// for every GameLib instance, making it by far the largest array here.
	/// </summary>
	public sbyte[]		any_buff					= new sbyte[524288]; // „Ì‚Ì‰EÔ‚Ý‚Ý‚½‚¢‚È‚â‚Â
	
	public sbyte[]		pro_img_flg					= new sbyte[2];

	/// <summary>
	/// shop_item_list, shop_price_list and shop_buy_num_list all have 700 entries and share one
	/// index. Only the price list is int; the item and count lists are short and cannot hold values
	/// above 32767.
	/// </summary>
	public short[]		shop_item_list				= new short[700]; // ”ƒ‚èƒXƒgƒbƒJ[
	public int[]		shop_price_list				= new int[700]; // ”ƒ‚èƒXƒgƒbƒJ[
	public short[]		shop_buy_num_list			= new short[700]; // ”ƒ‚èƒXƒgƒbƒJ[

	/// <summary>
	/// A rectangular [22, 3] array, so all 66 elements exist at construction. Its first dimension
	/// of 22 matches obj_ani_end_req_dat, obj_ani_end_req_name and btl_obj_ani_req.
	/// </summary>
	public sbyte[,]		chr_ani_end_req				= new sbyte[22,3];

	/// <summary>
	/// Rectangular [22, 2]: 44 ints, all allocated up front.
	/// </summary>
	public int[,]		obj_ani_end_req_dat			= new int[22,2];
	public string[]		obj_ani_end_req_name		= new string[22];

	/// <summary>
	/// 22 elements, the same count as the obj_ani_end_req_* tables beside it.
	/// </summary>
	public ObjAniReq[] btl_obj_ani_req				= new ObjAniReq[22];

	/// <summary>
	/// 700 shorts, the same length as the shop lists. have_item_list_max is a short, and 700 lies
	/// well within its range.
	/// </summary>
	public short[]	have_item_list	= new short[700];

	/// <summary>
	/// 102 null rows, each of which must be allocated before use.
	/// </summary>
	public sbyte[][]	map_worp		= new sbyte[102][];

	/// <summary>
	/// 605 shorts, a different length from the 6000-entry scr_hensu and mem_hensu* arrays, so a
	/// whole-array copy between this and those does not line up.
	/// </summary>
	public short[]	tmp_hensu		= new short[605];
	
	/// <summary>
	/// Five null rows, matching the five null rows of sav_tmp_dat_name, so the same outer index 0
	/// to 4 pairs a data row with a name row.
	/// </summary>
	public short[][]	sav_tmp_dat		= new short[5][];
	public string[][]	sav_tmp_dat_name= new string[5][];

	/// <summary>
	/// 242 shorts. The count field bh_item_list_max is an int declared separately, and nothing in
	/// these declarations ties it to this length.
	/// </summary>
	public short[]	bh_item_list		= new short[242]; // “®‚«ƒŒƒXƒgƒbƒJ[

	/// <summary>
	/// auto_brain_hosei_chk and brain_action_time each hold five sbytes, indices 0 to 4.
	/// </summary>
	public sbyte[]	auto_brain_hosei_chk= new sbyte[5];
	public sbyte[]	brain_action_time	= new sbyte[5];

	/// <summary>
	/// 30 shorts.
	/// </summary>
	public short[]	btbg_act_koma		= new short[30]; // ˆÚ“®—p”ÝÀ¥í

	/// <summary>
	/// Eight string slots, all null at first.
	/// </summary>
	public string[]	ply_name_tbl		= new string[8]; // ‘ÎŠo‰Ý‚æ‚É—Š‡‘å—Í‚É–¼‘O‘‚©‚¹‚é‚½‚ß

	/// <summary>
	/// Rectangular [6, 14]: 84 sbytes, all present at construction.
	/// </summary>
	public sbyte[,]	job_brain_tbl		= new sbyte[6,14]; // ‘ÎŠo‰ÝŽÀÏ”z’u˜M–C

	public sbyte[]	sort_chr_tbl		= new sbyte[5];

	/// <summary>
	/// 18 shorts, indices 0 to 17.
	/// </summary>
	public short[]	input_name			= new short[18];

	/// <summary>
	/// Four null rows, each to be allocated before indexing.
	/// </summary>
	public sbyte[][]	map_item_max_keep_tbl = new sbyte[4][];

	/// <summary>
	/// 64 sbytes, indices 0 to 63.
	/// </summary>
	public sbyte[]	tbox_map_idx_tbl	= new sbyte[64];	// \—z”z’u‘Îô—p

	/// <summary>
	/// Six null rows. map_mon_use_img holds three shorts, and map_mon_pat_tbl has three null rows
	/// of its own.
	/// </summary>
	public short[][]	map_mon_put_dat		= new short[6][]; // Šù‚É²ÐÀÞ‚ð”z’u‚µ‚Ä‚Ì²Àª„·
	public short[]		map_mon_use_img		= new short[3];
	public short[][]	map_mon_pat_tbl		= new short[3][];

	/// <summary>
	/// Four entries, the same count as btl_emy_no, btl_mon_name and the other 4-length enemy
	/// tables.
	/// </summary>
	public short[]	btl_emy_lv			= new short[4]; // “®“IGŒü‚¯‚ÊŒû’²®—p

	/// <summary>
	/// Unlike the new T[n][] tables in this class, all four rows are created here. An index such as
	/// [3][21] is therefore valid without any further allocation.
	/// </summary>
	public int[][]	monster_dat_tbl		= { new int[22], new int[22], new int[22], new int[22] };	// ŽÀÛ‚É‘»Ý‚·‚é‚Ù‚»‚»‚½‚¿—p; 22 fields an enemy: the copy loops run to 22, as monster_dat_tbl_uni
	/// <summary>
	/// 22 ints, the same length as one monster_dat_tbl row, so a 22-element copy in either
	/// direction fits.
	/// </summary>
	public int[]	monster_dat_tbl_uni	= new int[22];
	/// <summary>
	/// Four shorts, indices 0 to 3.
	/// </summary>
	public short[]	now_monster_group_tbl=new short[4];
	
	
	/// <summary>
	/// efe_para_fix holds four ints and e_pos holds two.
	/// </summary>
	public int[]	efe_para_fix		= new int[4]; // ƒGƒtƒFƒNƒgŒÅ’èˆÊ’u—p
	public int[]	e_pos				= new int[2]; // ƒGƒtƒFƒNƒgŒÅ’èˆÊ’u—p

	/// <summary>
	/// 300 null rows, one per index from 0 to 299, each allocated separately.
	/// </summary>
	public short[][]	_tex_size			= new short[300][]; // ƒeƒNƒXƒ`ƒƒŽæ“¾—p

	// dllŒÄ‚Ño‚µ—p
	public long[]	srnd_x 				= {123456789, 0};	// placeholder: stream 0 starts from xorshift128's usual state (nothing in the code seeds it); the boot seeds stream 1
	/// <summary>
	/// Each srnd_* array has two entries. The same index across srnd_x, srnd_y, srnd_z and srnd_w
	/// forms one four-value state. The values are stored as long, so a full 32-bit word such as
	/// 123456789 fits without going negative.
	/// </summary>
	public long[]	srnd_y 				= {362436069, 0};
	public long[]	srnd_z 				= {521288629, 0};
	public long[]	srnd_w 				= {88675123, 0};
	/// <summary>
	/// push_srnd_x, push_srnd_y, push_srnd_z and push_srnd_w have one element each, which is room
	/// for exactly one set of x, y, z and w values.
	/// </summary>
	public long[]	push_srnd_x 		= new long[1];
	public long[]	push_srnd_y 		= new long[1];
	public long[]	push_srnd_z 		= new long[1];
	public long[]	push_srnd_w 		= new long[1];
	/// <summary>
	/// 256 longs, one for each value a byte index can take. All are zero until some code fills
	/// them.
	/// </summary>
	public long[]	crc_table			= new long[256]; // ”O’fi³ŽX`r‚®¯‚²”}‚¾‚½j

	// Ž‚‚Á‚Ä‚«‚½—p
	public short[]	getItem					= new short[11];
	public short[]	getItemEmyLv			= new short[11];
	public short[]	getItemRareLv			= new short[11];
	public short[]	getWepSetIdx			= new short[11];

	// î“•©
	public short[]	image_ptn				= new short[112];
	/// <summary>
	/// Empty string at construction, not null.
	/// </summary>
	public string	menu_title				= "";

	/// <summary>
	/// keep_wep_tbl and the five keep_*_tbl arrays after it each hold six shorts, indices 0 to 5.
	/// </summary>
	public short[]	keep_wep_tbl			= new short[6];
	public short[]	keep_amr_tbl			= new short[6];
	public short[]	keep_ace_tbl			= new short[6];
	public short[]	keep_ace2_tbl			= new short[6];
	public short[]	keep_ace3_tbl			= new short[6];
	public short[]	keep_ace4_tbl			= new short[6];
	
	/// <summary>
	/// ret_btl_pha holds five ints, while keep_death_hp below holds four. The two arrays have
	/// different bounds.
	/// </summary>
	public int[]	ret_btl_pha				= new int[5];
	public int[]	keep_death_hp			= new int[4];

	// át‚è‚Ô‚ñ
	public int[][]	draw_2d_req_efe_tbl		= { new int[4], new int[4], new int[4], new int[4], new int[4], new int[4], new int[4], new int[4], new int[4], new int[4] };	// effect, x, y, delay: [0]-[3] in the 2D effect queue

	
	// Ž‚Ñ—p
	public short[] 	steal_item_no			= new short[16];
	/// <summary>
	/// Four shorts, matching the other enemy-count arrays.
	/// </summary>
	public short[]	btl_emy_no				= new short[4];
	/// <summary>
	/// Four shorts, indices 0 to 3.
	/// </summary>
	public short[]	takara_spd				= new short[4];
	
	/// <summary>
	/// takara_item_idx and takara_item_idx_kp have equal lengths, so a whole-array copy between
	/// them fits.
	/// </summary>
	public short[]	takara_item_idx			= new short[4];
	public short[]	takara_item_idx_kp		= new short[4];
	/// <summary>
	/// takara_kara_flg and takara_kara_flg_kp each hold four bools that start false.
	/// </summary>
	public bool[]	takara_kara_flg			= new bool[4];
	public bool[]	takara_kara_flg_kp		= new bool[4];

	/// <summary>
	/// Each of the five rows is created with length KEY_DIR_16, so the row bound follows that
	/// constant's value.
	/// </summary>
	public short[][]	btl_get_skill			= { new short[KEY_DIR_16], new short[KEY_DIR_16], new short[KEY_DIR_16], new short[KEY_DIR_16], new short[KEY_DIR_16] };	// skills learned per party slot (get_skill_tbl_clear, now_get_skill_max)
	
	/// <summary>
	/// Four shorts.
	/// </summary>
	public short[]	mon_set_area_tbl		= new short[4];
	
	// ƒŒƒxƒ‹ƒAƒbƒv‚²‚É”Ô†‚Æ‚Á‚Ä‚¨‚­
	public sbyte[] req_sound			= new sbyte[2];
	/// <summary>
	/// All four rows are allocated here. As sbyte, each counter holds at most 127.
	/// </summary>
	public sbyte[][] lvup_cnt			= { new sbyte[5], new sbyte[5], new sbyte[5], new sbyte[5] };	// [track][party slot]: the battle init clears slots 0-4
	public sbyte[][] lvup_ani			= { new sbyte[5], new sbyte[5], new sbyte[5], new sbyte[5] };	// [track][party slot]: the battle init clears slots 0-4
	/// <summary>
	/// Five sbytes, indices 0 to 4.
	/// </summary>
	public sbyte[] get_skill_tbl_idx	= new sbyte[5];

	/// <summary>
	/// As sbyte, each count stops at 127 before wrapping to -128.
	/// </summary>
	public sbyte[][] btl_mon_ev_cnt		= { new sbyte[20], new sbyte[20], new sbyte[20], new sbyte[20] };	// 20 events an enemy: the init and old_db loops run to 20
	/// <summary>
	/// 4000 null entries, each of which is itself a jagged array. Both the second and the third
	/// level must be allocated before an element can be reached.
	/// </summary>
	public sbyte[][][] btl_dam_moji		= new sbyte[4000][][];
	/// <summary>
	/// btl_emy_atk_tag holds four sbytes, keep_chr_narabi five and stat_icon_draw_time four.
	/// </summary>
	public sbyte[] btl_emy_atk_tag		= new sbyte[4];
	public sbyte[] keep_chr_narabi		= new sbyte[5];
	public sbyte[] stat_icon_draw_time	= new sbyte[4];

	/// <summary>
	/// Every flag starts false.
	/// </summary>
	public bool[][] steal_end_chk			= { new bool[3], new bool[3], new bool[3], new bool[3] };	// three steal items an enemy ([0]-[2], monster_dat_tbl columns 16-18)
	public bool[][] btl_mon_ev_chk			= { new bool[20], new bool[20], new bool[20], new bool[20] };	// 20 events an enemy: the init loops run to 20
	/// <summary>
	/// Five bools, all false at first.
	/// </summary>
	public bool[]	death_dam_req_flg		= new bool[5];

	/// <summary>
	/// action_two_flg and buki_kouka_chk_flg each hold 12 bools.
	/// </summary>
	public bool[]	action_two_flg			= new bool[12];
	public bool[]	buki_kouka_chk_flg		= new bool[12];
	
	/// <summary>
	/// dam_bar_write_flg and dam_tenmetu_flg each hold four bools.
	/// </summary>
	public bool[]	dam_bar_write_flg		= new bool[4];
	public bool[]	dam_tenmetu_flg			= new bool[4];

	/// <summary>
	/// Four sbytes.
	/// </summary>
	public sbyte[]	tag_lock_idx			= new sbyte[4];

	/// <summary>
	/// 16 null strings, sharing length 16 with steal_item_no and steal_wep_set_idx, so one index
	/// from 0 to 15 addresses all three.
	/// </summary>
	public string[]	steal_msg				= new string[16];
	public short[]	steal_wep_set_idx		= new short[16];

	// –Ú«’T‚·
	public short[]	mst_img_tbl				= new short[4];

	// “í“Y‚¢—p
	public int[]	btl_chr_ptn				= new int[12];
	public int[]	btl_chr_hp				= new int[12];
	public int[]	btl_chr_hp_write		= new int[12];
	public int[]	btl_chr_hp_max			= new int[12];
	public int[]	btl_chr_sp				= new int[12];
	public int[]	btl_chr_sp_max			= new int[12];
	public int[]	btl_chr_sp_write		= new int[12];
	public int[]	btl_chr_bp_write		= new int[12];
	public int[]	btl_chr_flg				= new int[12];
	public int[]	btl_chr_flg2			= new int[12];
	/// <summary>
	/// Third of three 12-int flag arrays that share the btl_chr_* index.
	/// </summary>
	public int[]	btl_chr_flg3			= new int[12];

	/// <summary>
	/// 12 ints.
	/// </summary>
	public int[]	dam_keep_tbl			= new int[12];
	
	/// <summary>
	/// The btl_chr_* stat arrays from here on are short, so each value stays within -32768 to
	/// 32767, unlike the int hp and sp arrays above.
	/// </summary>
	public short[] btl_chr_str				= new short[12];
	public short[] btl_chr_str2				= new short[12];
	public short[] btl_chr_atk2				= new short[12];
	public short[] btl_chr_def				= new short[12];
	public short[] btl_chr_def2				= new short[12];
	public short[] btl_chr_vit				= new short[12];
	public short[] btl_chr_mnd				= new short[12];
	public short[] btl_chr_mnd2				= new short[12];
	public short[] btl_chr_mdef				= new short[12];
	public short[] btl_chr_mdef2			= new short[12];
	public short[] btl_chr_agl				= new short[12];
	public short[] btl_chr_agl2				= new short[12];
	/// <summary>
	/// Unlike the short stat arrays around it, this one is int.
	/// </summary>
	public int[] btl_chr_stat				= new int[12];
	public short[] btl_chr_size				= new short[12];
	public short[] btl_chr_turn				= new short[12];
	public short[] btl_chr_skill			= new short[12];
	public short[] btl_chr_img_no			= new short[12];
	public short[] btl_chr_col_no			= new short[12];
	public short[] btl_chr_img_idx			= new short[12];
	public short[] btl_chr_add_str			= new short[12];
	public short[] btl_chr_add_def			= new short[12];
	public short[] btl_chr_add_agl			= new short[12];
	public short[] btl_chr_add_mnd			= new short[12];
	public short[] btl_chr_add_mdef			= new short[12];
	public short[] btl_chr_add_str2			= new short[12];
	public short[] btl_chr_add_def2			= new short[12];
	public short[] btl_chr_add_agl2			= new short[12];
	public short[] btl_chr_add_mnd2			= new short[12];
	public short[] btl_chr_add_mdef2		= new short[12];
	public short[] btl_chr_str_keep			= new short[12];
	public short[] btl_chr_def_keep			= new short[12];
	public short[] btl_chr_mnd_keep			= new short[12];
	public short[] btl_chr_mdef_keep		= new short[12];
	public short[] btl_chr_agl_keep			= new short[12];
	public short[] btl_chr_width			= new short[12];
	public short[] btl_chr_height			= new short[12];
	/// <summary>
	/// Twelve floats, all starting at 0.
	/// </summary>
	public float[] btl_chr_pos_ofsz			= new float[12];
	public short[] btl_chr_alpha			= new short[12];
	public float[] btl_chr_alpha_now		= new float[12];
	/// <summary>
	/// Rectangular [12, 3], so 36 floats exist at construction and every [i, 0..2] is valid for i
	/// from 0 to 11.
	/// </summary>
	public float[,] btl_chr_col				= new float[12,3];
	public float[,] btl_chr_scale			= new float[12,3];
	/// <summary>
	/// Same [12, 3] shape as btl_chr_scale, so element-by-element copying between the two matches.
	/// </summary>
	public float[,] btl_chr_scale_kp		= new float[12,3];

	/// <summary>
	/// Four shorts.
	/// </summary>
	public short[] emy_req_use_item			= new short[4]; // “G‚ÌŽg—p‚ðŒˆ’è‚òy‚ÌêŠƒpƒNÌ×j

	/// <summary>
	/// 12 shorts, sharing the btl_chr_* index range.
	/// </summary>
	public short[] btl_chr_ptn_chg			= new short[12]; // Ù®ÌßÛ°ÄÜ°¼°–h~

	/// <summary>
	/// Eight GameObject slots that start null, as do the emy (4), tag (9) and ijou (8) arrays
	/// below. Each must be assigned before its members are used.
	/// </summary>
	public GameObject[] btl_efe_obj_id		= new GameObject[8];
	public GameObject[] btl_efe_obj_id_emy	= new GameObject[4];
	public GameObject[] btl_efe_obj_id_tag	= new GameObject[9];
	public GameObject[] btl_efe_obj_id_ijou	= new GameObject[8]; // ÊÝÅÚ½Ì¯Ä—p

	/// <summary>
	/// Twelve rows of 45, matching the 12-entry btl_chr_* arrays, all allocated up front. As sbyte,
	/// each counter holds at most 127.
	/// </summary>
	public sbyte[][] btl_chr_stat_counter	= { new sbyte[45], new sbyte[45], new sbyte[45], new sbyte[45], new sbyte[45], new sbyte[45], new sbyte[45], new sbyte[45], new sbyte[45], new sbyte[45], new sbyte[45], new sbyte[45] };	// ó‘Ô‚±‚¤‚©‚¢BigObject; 45 counter slots: the status clear loop runs to 45
	public sbyte[][] btl_stat_chk_start_cnt	= { new sbyte[45], new sbyte[45], new sbyte[45], new sbyte[45], new sbyte[45], new sbyte[45], new sbyte[45], new sbyte[45], new sbyte[45], new sbyte[45], new sbyte[45], new sbyte[45] };	// ó‘ÔŽnã»¸Ä¶³Ý½Ä¶³ÆÊÈİÌß¼Ş®İ; 45 counter slots, as btl_chr_stat_counter
	public sbyte[][] btl_stat_chk_max_cnt	= { new sbyte[45], new sbyte[45], new sbyte[45], new sbyte[45], new sbyte[45], new sbyte[45], new sbyte[45], new sbyte[45], new sbyte[45], new sbyte[45], new sbyte[45], new sbyte[45] };	// 45 counter slots, as btl_chr_stat_counter

	/// <summary>
	/// 12 sbytes.
	/// </summary>
	public sbyte[] btl_chr_skill_tag		= new sbyte[12];
	public short[] btl_up_damage			= new short[12];

	/// <summary>
	/// As sbyte, each level is limited to -128 to 127.
	/// </summary>
	public sbyte[] btl_chr_lv				= new sbyte[12];

	/// <summary>
	/// btl_mst_tag_thk, btl_mst_zoku and btl_mst_skl_tbl_no hold four sbytes each, and
	/// skill_fore_use_flg also holds four.
	/// </summary>
	public sbyte[] btl_mst_tag_thk			= new sbyte[4];
	public sbyte[] btl_mst_zoku				= new sbyte[4];
	public sbyte[] btl_mst_skl_tbl_no		= new sbyte[4];
	/// <summary>
	/// 12 sbytes, sharing the btl_chr_* index.
	/// </summary>
	public sbyte[] btl_ref_draw_time		= new sbyte[12];
	public sbyte[] skill_fore_use_flg		= new sbyte[4];
	
	/// <summary>
	/// 12 sbytes.
	/// </summary>
	public sbyte[] btl_chr_vector			= new sbyte[12]; // Ü°½ï¯ÄÕ¼Þ®İ”½“]—pÌ×Š“–ÅØÝ½À²ÝÉs‚ÆÆ°İÌ×ØÝ½À²ÝAŽg—p‚Í‚ ‚Ü‚è‚µ‚È‚¢H‚¾‚Á‚½Á

	/// <summary>
	/// 12 shorts. The separate btl_over_kill_max field is an int.
	/// </summary>
	public short[] over_kill_num			= new short[12];

	/// <summary>
	/// 12 sbytes.
	/// </summary>
	public sbyte[] btl_chr_ptn_chg_req		= new sbyte[12];

	/// <summary>
	/// 12 sbytes.
	/// </summary>
	public sbyte[] renkei_atk_chr_idx		= new sbyte[12]; // ‘Î’×Ü°½Âªíª³¹Ñ½–Ú×²İÀ²İ‚Ì·½°¸Ù®Ì×Ô²¹°³‚©‚çŒD¶Ž¯Ìß

	/// <summary>
	/// skl_count and madmaddo_idx each hold 12 sbytes.
	/// </summary>
	public sbyte[] skl_count				= new sbyte[12];
	public sbyte[] madmaddo_idx				= new sbyte[12];

	/// <summary>
	/// These four bool arrays each hold 12 flags that start false.
	/// </summary>
	public bool[] nor_atk_hit_flg					= new bool[12]; 
	public bool[] nor_atk_cri_flg					= new bool[12]; 
	public bool[] renkei_atk_hit_flg				= new bool[12]; 
	public bool[] renkei_atk_clr_flg				= new bool[12]; 

	/// <summary>
	/// kp_add_mini_ofs_x and kp_add_fuyuu_ofs_y each hold 12 floats.
	/// </summary>
	public float[] kp_add_mini_ofs_x				= new float[12];
	public float[] kp_add_fuyuu_ofs_y				= new float[12];

	/// <summary>
	/// Six shorts.
	/// </summary>
	public short[] use_zoku_tbl						= new short[6];

	/// <summary>
	/// The *_req tables from here on all have 30 rows but different widths: alpha 5, color 7, trans
	/// 6, rotate 4, scale 6 and scale2 4. A row index from 0 to 29 is shared, but the column bound
	/// depends on the table.
	/// </summary>
	public short[,]	btl_chr_alpha_req				= new short[30,5];
	public short[,]	btl_chr_color_req				= new short[30,7];
	public short[,]	btl_chr_trans_req				= new short[30,6];
	/// <summary>
	/// Rectangular [30, 2] of Vector3, all (0, 0, 0) at construction.
	/// </summary>
	public Vector3[,] btl_chr_trans_reqf 			= new Vector3[30,2];
	public short[,] btl_chr_rotate_req				= new short[30,4];
	/// <summary>
	/// Each element starts as the all-zero Quaternion, not identity.
	/// </summary>
	public Quaternion[,] btl_chr_rotate_reqf		= new Quaternion[30, 2];
	public short[,] btl_chr_scale_req				= new short[30,6];
	public short[,] btl_chr_scale_req2				= new short[30,4];
	/// <summary>
	/// Rectangular [30, 2] of Vector3, zero at first.
	/// </summary>
	public Vector3[,] btl_chr_scale_req2f			= new Vector3[30,2];

	/// <summary>
	/// Rectangular [6, 6]: 36 floats.
	/// </summary>
	public float[,] btl_chr_pos_dat					= new float[6,6];

	/// <summary>
	/// Five shorts.
	/// </summary>
	public short[] btl_chr_senjyutu_set				= new short[5];

	/// <summary>
	/// req_dam_tbl_num, req_dam_tbl and btl_tag_set_tbl all have 4000 entries. In req_dam_tbl each
	/// row is null until allocated.
	/// </summary>
	public int[]	req_dam_tbl_num					= new int[4000];
	public short[][]	req_dam_tbl					= new short[4000][];
	public short[]	btl_tag_set_tbl					= new short[4000];
	public short[][]	btl_emy_skill				= { new short[5], new short[5], new short[5], new short[5] };	// five skills an enemy: the init and the skill pick loop run to 5

	/// <summary>
	/// Four sbytes. btl_mon_name below holds four null strings.
	/// </summary>
	public sbyte[]	btl_chr_death_turn				= new sbyte[4];
	public string[] btl_mon_name					= new string[4];

	/// <summary>
	/// 12 ints.
	/// </summary>
	public int[]	btl_chr_drain_damage			= new int[12];

	/// <summary>
	/// 12 shorts.
	/// </summary>
	public short[]	tuigeki_tag_keep				= new short[12];
	
	public short[]	btl_mst_thk						= new short[4];

	/// <summary>
	/// 12 ints, the same length as btl_act_que_tbl and btl_act_que_tbl_back.
	/// </summary>
	public int[]	btl_act_que_time_cnt			= new int[12];
	/// <summary>
	/// Rectangular [12, 2], so 24 shorts are allocated.
	/// </summary>
	public short[,] keep_act_que_tbl				= new short[12,2]; // ß¯ÄÊß²½
	public short[] btl_act_que_tbl_back				= new short[12];

	/// <summary>
	/// Four bools per array across the four kp_*_emy_flg arrays.
	/// </summary>
	public bool[] kp_leader_emy_flg					= new bool[4];
	public bool[] kp_kachin_emy_flg					= new bool[4];
	public bool[] kp_big_emy_flg					= new bool[4];
	public bool[] kp_small_emy_flg					= new bool[4];

	/// <summary>
	/// MoveChr and the 16-entry move_* int arrays match the 16 outer rows of the move_* jagged
	/// tables, so one slot index from 0 to 15 is valid across all of them.
	/// </summary>
	public int[] MoveChr							= new int[16];
	public int[] move_pos_idx						= new int[16];
	public int[] move_pos_cnt						= new int[16];
	public int[] move_lop_flg						= new int[16];
	public int[] move_wait_time						= new int[16];
	public short[] move_chr_spd_mem					= new short[16];
	public short[][] move_pos_x						= { new short[20], new short[20], new short[20], new short[20], new short[20], new short[20], new short[20], new short[20], new short[20], new short[20], new short[20], new short[20], new short[20], new short[20], new short[20], new short[20] };	// 20 points a slot, as the wk_move_* arrays the m code copies from
	public short[][] move_pos_y						= { new short[20], new short[20], new short[20], new short[20], new short[20], new short[20], new short[20], new short[20], new short[20], new short[20], new short[20], new short[20], new short[20], new short[20], new short[20], new short[20] };	// 20 points a slot, as the wk_move_* arrays the m code copies from
	public short[][] move_spd						= { new short[20], new short[20], new short[20], new short[20], new short[20], new short[20], new short[20], new short[20], new short[20], new short[20], new short[20], new short[20], new short[20], new short[20], new short[20], new short[20] };	// 20 points a slot, as the wk_move_* arrays the m code copies from
	public short[][] move_wait						= { new short[20], new short[20], new short[20], new short[20], new short[20], new short[20], new short[20], new short[20], new short[20], new short[20], new short[20], new short[20], new short[20], new short[20], new short[20], new short[20] };	// 20 points a slot, as the wk_move_* arrays the m code copies from
	public sbyte[][] move_muki						= { new sbyte[20], new sbyte[20], new sbyte[20], new sbyte[20], new sbyte[20], new sbyte[20], new sbyte[20], new sbyte[20], new sbyte[20], new sbyte[20], new sbyte[20], new sbyte[20], new sbyte[20], new sbyte[20], new sbyte[20], new sbyte[20] };	// 20 points a slot, as the wk_move_* arrays the m code copies from
	public sbyte[][] move_jmp						= { new sbyte[20], new sbyte[20], new sbyte[20], new sbyte[20], new sbyte[20], new sbyte[20], new sbyte[20], new sbyte[20], new sbyte[20], new sbyte[20], new sbyte[20], new sbyte[20], new sbyte[20], new sbyte[20], new sbyte[20], new sbyte[20] };	// 20 points a slot, as the wk_move_* arrays the m code copies from
	public sbyte[][] move_pyon_cnt					= { new sbyte[20], new sbyte[20], new sbyte[20], new sbyte[20], new sbyte[20], new sbyte[20], new sbyte[20], new sbyte[20], new sbyte[20], new sbyte[20], new sbyte[20], new sbyte[20], new sbyte[20], new sbyte[20], new sbyte[20], new sbyte[20] };	// 20 points a slot, as the wk_move_* arrays the m code copies from
	public int[][] move_flg_set						= { new int[20], new int[20], new int[20], new int[20], new int[20], new int[20], new int[20], new int[20], new int[20], new int[20], new int[20], new int[20], new int[20], new int[20], new int[20], new int[20] };	// 20 points a slot, as the wk_move_* arrays the m code copies from
	public int[][] move_flg_clr						= { new int[20], new int[20], new int[20], new int[20], new int[20], new int[20], new int[20], new int[20], new int[20], new int[20], new int[20], new int[20], new int[20], new int[20], new int[20], new int[20] };	// 20 points a slot, as the wk_move_* arrays the m code copies from
	public sbyte[][] move_pyon_rot					= { new sbyte[20], new sbyte[20], new sbyte[20], new sbyte[20], new sbyte[20], new sbyte[20], new sbyte[20], new sbyte[20], new sbyte[20], new sbyte[20], new sbyte[20], new sbyte[20], new sbyte[20], new sbyte[20], new sbyte[20], new sbyte[20] };	// 20 points a slot, as the wk_move_* arrays the m code copies from
	public sbyte[][] move_ang						= { new sbyte[20], new sbyte[20], new sbyte[20], new sbyte[20], new sbyte[20], new sbyte[20], new sbyte[20], new sbyte[20], new sbyte[20], new sbyte[20], new sbyte[20], new sbyte[20], new sbyte[20], new sbyte[20], new sbyte[20], new sbyte[20] };	// 20 points a slot, as the wk_move_* arrays the m code copies from
	public sbyte[][] move_ang_cnt					= { new sbyte[20], new sbyte[20], new sbyte[20], new sbyte[20], new sbyte[20], new sbyte[20], new sbyte[20], new sbyte[20], new sbyte[20], new sbyte[20], new sbyte[20], new sbyte[20], new sbyte[20], new sbyte[20], new sbyte[20], new sbyte[20] };	// 20 points a slot, as the wk_move_* arrays the m code copies from
	public sbyte[][] move_alpha						= { new sbyte[20], new sbyte[20], new sbyte[20], new sbyte[20], new sbyte[20], new sbyte[20], new sbyte[20], new sbyte[20], new sbyte[20], new sbyte[20], new sbyte[20], new sbyte[20], new sbyte[20], new sbyte[20], new sbyte[20], new sbyte[20] };	// 20 points a slot, as the wk_move_* arrays the m code copies from
	public sbyte[][] move_alpha_time				= { new sbyte[20], new sbyte[20], new sbyte[20], new sbyte[20], new sbyte[20], new sbyte[20], new sbyte[20], new sbyte[20], new sbyte[20], new sbyte[20], new sbyte[20], new sbyte[20], new sbyte[20], new sbyte[20], new sbyte[20], new sbyte[20] };	// 20 points a slot, as the wk_move_* arrays the m code copies from
	public sbyte[][] move_pyon_rot_frame			= { new sbyte[20], new sbyte[20], new sbyte[20], new sbyte[20], new sbyte[20], new sbyte[20], new sbyte[20], new sbyte[20], new sbyte[20], new sbyte[20], new sbyte[20], new sbyte[20], new sbyte[20], new sbyte[20], new sbyte[20], new sbyte[20] };	// 20 points a slot, as the wk_move_* arrays the m code copies from
	public sbyte[][] move_draw_ofx					= { new sbyte[20], new sbyte[20], new sbyte[20], new sbyte[20], new sbyte[20], new sbyte[20], new sbyte[20], new sbyte[20], new sbyte[20], new sbyte[20], new sbyte[20], new sbyte[20], new sbyte[20], new sbyte[20], new sbyte[20], new sbyte[20] };	// 20 points a slot, as the wk_move_* arrays the m code copies from
	public sbyte[][] move_draw_ofy					= { new sbyte[20], new sbyte[20], new sbyte[20], new sbyte[20], new sbyte[20], new sbyte[20], new sbyte[20], new sbyte[20], new sbyte[20], new sbyte[20], new sbyte[20], new sbyte[20], new sbyte[20], new sbyte[20], new sbyte[20], new sbyte[20] };	// 20 points a slot, as the wk_move_* arrays the m code copies from
	public sbyte[][] move_blend_add					= { new sbyte[20], new sbyte[20], new sbyte[20], new sbyte[20], new sbyte[20], new sbyte[20], new sbyte[20], new sbyte[20], new sbyte[20], new sbyte[20], new sbyte[20], new sbyte[20], new sbyte[20], new sbyte[20], new sbyte[20], new sbyte[20] };	// 20 points a slot, as the wk_move_* arrays the m code copies from
	public sbyte[][] move_blend_add_cnt				= { new sbyte[20], new sbyte[20], new sbyte[20], new sbyte[20], new sbyte[20], new sbyte[20], new sbyte[20], new sbyte[20], new sbyte[20], new sbyte[20], new sbyte[20], new sbyte[20], new sbyte[20], new sbyte[20], new sbyte[20], new sbyte[20] };	// 20 points a slot, as the wk_move_* arrays the m code copies from
	public sbyte[][] move_blend_add_time			= { new sbyte[20], new sbyte[20], new sbyte[20], new sbyte[20], new sbyte[20], new sbyte[20], new sbyte[20], new sbyte[20], new sbyte[20], new sbyte[20], new sbyte[20], new sbyte[20], new sbyte[20], new sbyte[20], new sbyte[20], new sbyte[20] };	// 20 points a slot, as the wk_move_* arrays the m code copies from
	public int[][] move_pos_z						= { new int[20], new int[20], new int[20], new int[20], new int[20], new int[20], new int[20], new int[20], new int[20], new int[20], new int[20], new int[20], new int[20], new int[20], new int[20], new int[20] };	// 20 points a slot, as the wk_move_* arrays the m code copies from
	public int[][] move_zspd						= { new int[20], new int[20], new int[20], new int[20], new int[20], new int[20], new int[20], new int[20], new int[20], new int[20], new int[20], new int[20], new int[20], new int[20], new int[20], new int[20] };	// 20 points a slot, as the wk_move_* arrays the m code copies from
	/// <summary>
	/// move_alpha_obj, move_alpha_now and move_alpha_spd each hold 16 ints, one per slot.
	/// </summary>
	public int[] move_alpha_obj						= new int[16];
	public int[] move_alpha_now						= new int[16];
	public int[] move_alpha_spd						= new int[16];
	/// <summary>
	/// 16 entries, one per slot.
	/// </summary>
	public sbyte[] move_blend_add_base				= new sbyte[16];
	public int[] move_blend_add_cnt_max				= new int[16];
	public int[] move_blend_add_cnt_now				= new int[16];
	public int[] move_blend_add_spd					= new int[16];
	/// <summary>
	/// Twenty entries, indices 0 to 19.
	/// </summary>
	public short[] wk_move_pos_x					= new short[20];
	public short[] wk_move_pos_y					= new short[20];
	public short[] wk_move_spd						= new short[20];
	public short[] wk_move_wait						= new short[20];
	public sbyte[] wk_move_muki						= new sbyte[20];
	public sbyte[] wk_move_jmp						= new sbyte[20];
	public sbyte[] wk_move_pyon_cnt					= new sbyte[20];
	public int[] wk_move_flg_set					= new int[20];
	public int[] wk_move_flg_clr					= new int[20];
	public sbyte[] wk_move_pyon_rot					= new sbyte[20];
	public sbyte[][] move_pru_cnt					= { new sbyte[20], new sbyte[20], new sbyte[20], new sbyte[20], new sbyte[20], new sbyte[20], new sbyte[20], new sbyte[20], new sbyte[20], new sbyte[20], new sbyte[20], new sbyte[20], new sbyte[20], new sbyte[20], new sbyte[20], new sbyte[20] };	// 20 points a slot, as the wk_move_* arrays the m code copies from
	public sbyte[] wk_move_pru_cnt					= new sbyte[20];
	public sbyte[] wk_move_ang						= new sbyte[20];
	public sbyte[] wk_move_ang_cnt					= new sbyte[20];
	public sbyte[] wk_move_alpha					= new sbyte[20];
	public sbyte[] wk_move_alpha_time				= new sbyte[20];
	public sbyte[] wk_move_pyon_rot_frame			= new sbyte[20];
	public sbyte[] wk_move_draw_ofx					= new sbyte[20];
	public sbyte[] wk_move_draw_ofy					= new sbyte[20];
	public sbyte[] wk_move_blend_add				= new sbyte[20];
	public sbyte[] wk_move_blend_add_cnt			= new sbyte[16];
	public sbyte[] wk_move_blend_add_time			= new sbyte[16];
	public int[] wk_move_pos_z						= new int[20];
	public int[] wk_move_zspd						= new int[20];
	/// <summary>
	/// 16 null rows. Each row and each entry inside it must be allocated before use.
	/// </summary>
	public sbyte[][][] move_efe_para				= new sbyte[16][][];
	/// <summary>
	/// All 20 rows of seven are allocated here, so [19][6] is a valid index.
	/// </summary>
	public sbyte[][] wk_move_efe_para				= { new sbyte[7], new sbyte[7], new sbyte[7], new sbyte[7], new sbyte[7], new sbyte[7], new sbyte[7], new sbyte[7], new sbyte[7], new sbyte[7], new sbyte[7], new sbyte[7], new sbyte[7], new sbyte[7], new sbyte[7], new sbyte[7], new sbyte[7], new sbyte[7], new sbyte[7], new sbyte[7] };	// bytes 0-6 of a point's effect (scr_eve_move_para_set, the copy loop)
	/// <summary>
	/// 16 null rows that are allocated on demand.
	/// </summary>
	public sbyte[][][] move_snd_para				= new sbyte[16][][];
	public sbyte[][] wk_move_snd_para				= { new sbyte[2], new sbyte[2], new sbyte[2], new sbyte[2], new sbyte[2], new sbyte[2], new sbyte[2], new sbyte[2], new sbyte[2], new sbyte[2], new sbyte[2], new sbyte[2], new sbyte[2], new sbyte[2], new sbyte[2], new sbyte[2], new sbyte[2], new sbyte[2], new sbyte[2], new sbyte[2] };	// sound and its argument ([0], [1])
	/// <summary>
	/// Only the outer 16 exist at construction. Three further levels are null until created.
	/// </summary>
	public short[][][][] move_fset_para				= new short[16][][][];
	/// <summary>
	/// 20 null rows.
	/// </summary>
	public short[][][] wk_move_fset_para			= new short[20][][];
	public short[][][][] move_hset_para				= new short[16][][][];
	public short[][][] wk_move_hset_para			= new short[20][][];
	public short[][][][] move_cmd_para				= new short[16][][][];
	public short[][][] wk_move_cmd_para				= new short[20][][];
	/// <summary>
	/// All 16 rows of 20 shorts exist at construction.
	/// </summary>
	public short[][] move_ptn_num					= { new short[20], new short[20], new short[20], new short[20], new short[20], new short[20], new short[20], new short[20], new short[20], new short[20], new short[20], new short[20], new short[20], new short[20], new short[20], new short[20] };	// 20 points a slot, as the wk_move_* arrays the m code copies from
	/// <summary>
	/// 20 shorts.
	/// </summary>
	public short[] wk_move_ptn_num					= new short[20];

	/// <summary>
	/// scr_btl_wait, scr_btl_wait_chr, scr_btl_wait_dat and scr_btl_wait_label each hold four
	/// entries.
	/// </summary>
	public short[] scr_btl_wait						= new short[4];
	public short[] scr_btl_wait_chr					= new short[4];
	public int[] scr_btl_wait_dat					= new int[4];
	public int[] scr_btl_wait_label					= new int[4];
	/// <summary>
	/// Twelve entries, the same count as btl_act_que_tbl. Among the int arrays here, it is the only
	/// one initialized to nonzero values.
	/// </summary>
	public int[] btl_que_chr_pos_ini				= {-1, -1, -1, -1, -1, -1, -1, -1, -1, -1, -1, -1};	// -1: no queue placement request (as btl_que_chr_pos_ini_init leaves it; only a battle's end calls that)
	/// <summary>
	/// 12 shorts.
	/// </summary>
	public short[] toki_btl_skl_use_select			= new short[12];

	/// <summary>
	/// The gchr_* arrays from here to gchr_blend_add_num all hold 180 entries, so one index from 0
	/// to 179 addresses every per-slot attribute.
	/// </summary>
	public int[] gchr_atr_size_x					= new int[180];
	public int[] gchr_atr_size_y					= new int[180];
	public int[] gchr_flg							= new int[180];
	public int[] gchr_flg2							= new int[180];
	/// <summary>
	/// Positions x and y are short, limited to -32768 to 32767, while gchr_z and the other z arrays
	/// are int.
	/// </summary>
	public short[] gchr_x							= new short[180];
	public short[] gchr_y							= new short[180];
	public int[] gchr_z								= new int[180];
	public short[] gchr_old_x						= new short[180];
	public short[] gchr_old_y						= new short[180];
	public int[] gchr_old_z							= new int[180];
	public short[] gchr_object_x					= new short[180];
	public short[] gchr_object_y					= new short[180];
	public int[] gchr_object_z						= new int[180];
	public short[] gchr_bef_x						= new short[180];
	public short[] gchr_bef_y						= new short[180];
	public int[] gchr_bef_z							= new int[180];
	public short[] gchr_add_pru						= new short[180];
	public sbyte[] gchr_add_pru_cnt					= new sbyte[180];
	public sbyte[] gchr_rot_add						= new sbyte[180];
	public sbyte[] gchr_rot_muki					= new sbyte[180];
	/// <summary>
	/// As sbyte, each value lies between -128 and 127.
	/// </summary>
	public sbyte[] gchr_image_num					= new sbyte[180];
	public sbyte[] gchr_char_type					= new sbyte[180];
	public sbyte[] gchr_muki						= new sbyte[180];
	public sbyte[] gchr_move_muki					= new sbyte[180];
	public sbyte[] gchr_move_type					= new sbyte[180];
	public sbyte[] gchr_atr_type					= new sbyte[180];
	public sbyte[] gchr_ofs_x						= new sbyte[180];
	public sbyte[] gchr_ofs_y						= new sbyte[180];
	public short[] gchr_make_x						= new short[180];
	public short[] gchr_make_y						= new short[180];
	public int[] gchr_make_z						= new int[180];
	public short[] gchr_spd							= new short[180];
	public sbyte[] gchr_ptn_cnt						= new sbyte[180];
	public sbyte[] gchr_make_muki					= new sbyte[180];
	public sbyte[] gchr_old_move					= new sbyte[180];
	public sbyte[] gchr_think_cnt					= new sbyte[180];
	public sbyte[] gchr_act_cnt						= new sbyte[180];
	public sbyte[] gchr_muki_chg					= new sbyte[180];
	public sbyte[] gchr_eve							= new sbyte[180];
	public sbyte[] gchr_fuk							= new sbyte[180];
	public sbyte[] gchr_fuk_mode					= new sbyte[180];
	public sbyte[] gchr_fuk_move_cnt				= new sbyte[180];
	public sbyte[] gchr_ang_cnt						= new sbyte[180];
	public sbyte[] gchr_ang_idx						= new sbyte[180];
	public sbyte[] gchr_ang							= new sbyte[180];
	public sbyte[] gchr_make_ang					= new sbyte[180];
	/// <summary>
	/// gchr_hp_max and gchr_hp are short, so they cap at 32767.
	/// </summary>
	public short[] gchr_hp_max						= new short[180];
	public short[] gchr_bas_spd						= new short[180];
	public sbyte[] gchr_rot_add_frame				= new sbyte[180];
	public sbyte[] gchr_rot_add_frame_add			= new sbyte[180];
	public int[] gchr_add_z							= new int[180];
	public int[] gchr_add_zspd						= new int[180];
	public sbyte[] gchr_stp_cnt						= new sbyte[180];
	public short[] gchr_hp							= new short[180];
	public sbyte[] gchr_blend_add_cnt				= new sbyte[180];
	public sbyte[] gchr_blend_add_num				= new sbyte[180];

	/// <summary>
	/// bupNum and the other bup* arrays, together with face_type through tere_type, each hold three
	/// entries.
	/// </summary>
	public short[] bupNum							= new short[3];
	public short[] bupPosX							= new short[3];
	public short[] bupPosY							= new short[3];
	public sbyte[] bupOldNum						= new sbyte[3];
	public sbyte[] bupImg							= new sbyte[3];
	public short[] bupCnt							= new short[3];
	public short[] bupChr							= new short[3];
	public sbyte[] face_type						= new sbyte[3];
	public sbyte[] mouth_type						= new sbyte[3];
	public sbyte[] face_sub_type					= new sbyte[3];
	public sbyte[] mouth_sub_type					= new sbyte[3];
	public sbyte[] tere_type						= new sbyte[3];
	/// <summary>
	/// Eight shorts.
	/// </summary>
	public short[] mimic_idx_tbl					= new short[8];

	/// <summary>
	/// The worp_* arrays here all hold 120 entries, as do worp_x_ofs and worp_y_ofs further down,
	/// so one index from 0 to 119 is shared.
	/// </summary>
	public sbyte[] worp_flg							= new sbyte[120];
	public short[] worp_x							= new short[120];
	public short[] worp_y							= new short[120];
	public int[] worp_atr_size_x					= new int[120];
	public int[] worp_atr_size_y					= new int[120];
	public sbyte[] worp_image_num					= new sbyte[120];
	public sbyte[] worp_muki						= new sbyte[120];
	public sbyte[] worp_height						= new sbyte[120];
	public sbyte[] worp_para_cnt					= new sbyte[120];
	/// <summary>
	/// 120 null rows. worp_para_cnt is a separate sbyte per slot, and nothing here sizes the rows
	/// from it.
	/// </summary>
	public int[][] worp_para						= new int[120][];
	public sbyte[] worp_map_name					= new sbyte[120];
	public sbyte[] worp_bit_num						= new sbyte[120];
	public int[] worp_target_atr_size_x				= new int[120];
	public int[] worp_target_atr_size_y				= new int[120];

	/// <summary>
	/// Four bools.
	/// </summary>
	public bool[] kibako_open_chr_flg				= new bool[4];
	/// <summary>
	/// btl_req_wait_time, stan_chk_flg, disp_pri_tbl and btl_req_wait_time_chk all hold 12 entries.
	/// </summary>
	public sbyte[] btl_req_wait_time				= new sbyte[12];
	public sbyte[] stan_chk_flg						= new sbyte[12];
	public int[] disp_pri_tbl						= new int[12];
	public bool[] btl_req_wait_time_chk				= new bool[12];

	/// <summary>
	/// makFlgIdx has 180 entries and makWorpIdx 120, matching the gchr_* and worp_* slot counts.
	/// makMstIdx holds 10, makObjIdx 60, makMedalIdx 1 and makParDat 64.
	/// </summary>
	public int[] makFlgIdx							= new int[180];
	public int[] makWorpIdx							= new int[120];
	public int[] makMstIdx							= new int[10];
	public int[] makObjIdx							= new int[60];
	public int[] makMedalIdx						= new int[1];
	public int[] makParDat							= new int[64];

	/// <summary>
	/// 141000 sbytes, allocated zeroed with each instance.
	/// </summary>
	public sbyte[] scr_data							= new sbyte[141000];
	/// <summary>
	/// 200 ints.
	/// </summary>
	public int[] scr_label							= new int[200];
	/// <summary>
	/// 6000 shorts, which is 12000 bytes. mem_hensu, mem_hensu_q and mem_hensu_btl have the same
	/// length, so a whole-array copy between any two of them fits exactly.
	/// </summary>
	public short[] scr_hensu						= new short[6000];
	public short[] mem_hensu						= new short[6000];
	/// <summary>
	/// 2000 sbytes. mem_flg, mem_flg_q and mem_flg_btl match this length in the same way.
	/// </summary>
	public sbyte[] scr_flg							= new sbyte[2000];
	public sbyte[] mem_flg							= new sbyte[2000];
	public short[] mem_hensu_q						= new short[6000];
	public sbyte[] mem_flg_q						= new sbyte[2000];
	public short[] mem_hensu_btl					= new short[6000];
	public sbyte[] mem_flg_btl						= new sbyte[2000];
	/// <summary>
	/// scr_msg, bk_scr_msg and bk_a_msg each hold three null strings, the same count as the three
	/// a_msg builders.
	/// </summary>
	public string[] scr_msg							= new string[3];
	public string[] bk_scr_msg						= new string[3];
	public string[] bk_a_msg						= new string[3];
	/// <summary>
	/// Eight ints.
	/// </summary>
	public int[] ret_idx							= new int[8];
	/// <summary>
	/// Four null rows.
	/// </summary>
	public short[][] uin_posi						= new short[4][];
	public string[] rnd_msg_tmp						= new string[4];
	public short[] tefe_lock_tbl					= new short[200];
	/// <summary>
	/// 30 null rows, paired by index with the 30 null strings of top_msg.
	/// </summary>
	public short[][] top_msg_tbl					= new short[30][];
	public string[] top_msg							= new string[30];
	/// <summary>
	/// 20 ints.
	/// </summary>
	public int[] msg_num							= new int[20];
	/// <summary>
	/// Each msg_if_jmp_* array holds two entries, at indices 0 and 1.
	/// </summary>
	public int[] msg_if_jmp_map						= new int[2];
	public int[] msg_if_jmp_lavel					= new int[2];
	public int[] msg_if_jmp_x						= new int[2];
	public int[] msg_if_jmp_y						= new int[2];
	public int[] msg_if_jmp_muki					= new int[2];
	public short[] msg_if_jmp_lavel_adr				= new short[2];
	public int[] scr_msg_cnt						= new int[3];
	/// <summary>
	/// code_put_work and code_put_work_str each hold 10 entries that share one index.
	/// </summary>
	public int[] code_put_work						= new int[10];
	public string[] code_put_work_str				= new string[10];
	/// <summary>
	/// 700 string slots, all null at first.
	/// </summary>
	public string[] menu_one_page_data				= new string[700];

	/// <summary>
	/// The efe_buff_* arrays from here all hold 200 entries and share one index from 0 to 199.
	/// </summary>
	public short[] efe_buff_data_efe_no				= new short[200];
	public short[] efe_buff_data_efe_file_no		= new short[200];
	public sbyte[] efe_buff_data_wait_cnt			= new sbyte[200];
	public sbyte[] efe_buff_data_end_flg			= new sbyte[200];
	public sbyte[] efe_buff_data_efe_ani_end_idx	= new sbyte[200];
	public sbyte[] efe_buff_data_mode				= new sbyte[200];
	public sbyte[] efe_buff_data_act_mode			= new sbyte[200];
	public short[] efe_buff_data_mk_wait			= new short[200];
	/// <summary>
	/// efe_buff_hatudou_pos and efe_buff_target_pos start as 200 zero vectors.
	/// </summary>
	public Vector3[] efe_buff_hatudou_pos			= new Vector3[200];
	public Vector3[] efe_buff_target_pos			= new Vector3[200];

	/// <summary>
	/// Nine sbytes.
	/// </summary>
	public sbyte[] area_emy_idx_tbl					= new sbyte[9];
	/// <summary>
	/// The three StringBuilder objects are created here, so Append or Clear works on a_msg[0] to
	/// a_msg[2] without allocating first.
	/// </summary>
	public StringBuilder[] a_msg					= { new StringBuilder(), new StringBuilder(), new StringBuilder() };
	/// <summary>
	/// Three sbytes.
	/// </summary>
	public sbyte[] opt_sound_chg_flg				= new sbyte[3];

	/// <summary>
	/// The map_top_obj_* arrays all hold 400 entries that share one index. Use is an sbyte, alpha
	/// and work are short, and the rest are int.
	/// </summary>
	public sbyte[] map_top_obj_use					= new sbyte[400];
	public int[] map_top_obj_x						= new int[400];
	public int[] map_top_obj_y						= new int[400];
	public int[] map_top_obj_ptn					= new int[400];
	public int[] map_top_obj_spdx					= new int[400];
	public int[] map_top_obj_spdy					= new int[400];
	public int[] map_top_obj_time					= new int[400];
	public short[] map_top_obj_alpha				= new short[400];
	public short[] map_top_obj_work					= new short[400];

	/// <summary>
	/// title_bg_x, title_bg_y, title_bg_use and title_bg_spd each hold 10 entries.
	/// </summary>
	public int[] title_bg_x							= new int[10];
	public int[] title_bg_y							= new int[10];
	public sbyte[] title_bg_use						= new sbyte[10];
	public int[] title_bg_spd						= new int[10];
	/// <summary>
	/// Five ints.
	/// </summary>
	public int[] kakoi_num							= new int[5];

	/// <summary>
	/// The kotei_flo_* arrays each hold 16 shorts that share one index.
	/// </summary>
	public short[] kotei_flo_num					= new short[16];
	public short[] kotei_flo_x						= new short[16];
	public short[] kotei_flo_y						= new short[16];
	public short[] kotei_flo_sx						= new short[16];
	public short[] kotei_flo_sy						= new short[16];

	/// <summary>
	/// The top_draw_* arrays each hold two entries, at indices 0 and 1.
	/// </summary>
	public int[] top_draw_idx						= new int[2];
	public int[] top_draw_x							= new int[2];
	public int[] top_draw_y							= new int[2];
	public short[] top_draw_pat						= new short[2];
	public int[] top_draw_alpha						= new int[2];
	public int[] top_draw_rgb_alpha					= new int[2];
	public int[] top_draw_kage						= new int[2];
	public short[] top_draw_mode					= new short[2];
	public short[] top_draw_img_mode				= new short[2];

	/// <summary>
	/// 20 shorts.
	/// </summary>
	public short[] kakin_hensu						= new short[20];
	public short[] keep_msg_game					= new short[3];
	public int[] menu_move_time						= new int[12];
	/// <summary>
	/// Rectangular [6, 2]: 12 ints.
	/// </summary>
	public int[,] eat_keep_data						= new int[6,2];
	public short[] custom_idx_list					= new short[5];
	public short[] slot_param_mode					= new short[4];
	public short[] slot_param_lv					= new short[4];
	/// <summary>
	/// 150 ints.
	/// </summary>
	public int[] custom_exp_list					= new int[150];
	public short[] tbox_wep_param					= new short[10];
	public int[] efe_pos							= new int[3];
	public short[] mst_no_keep_tbl					= new short[4];
	public int[] sel_window_enable_tbl				= new int[5];
	public short[] skill_gousei						= new short[2];
	public short[] generate_data					= new short[21];
	public short[] renzoku_wep_rare_save			= new short[11];
	public int[] renzoku_wep_idx_save				= new int[11];
	/// <summary>
	/// Rectangular [11, 20], which is 220 shorts, the same shape as renzoku_item_num_save. Its 11
	/// rows match renzoku_wep_rare_save and renzoku_wep_idx_save.
	/// </summary>
	public short[,] renzoku_item_no_save			= new short[11,20];
	public short[,] renzoku_item_num_save			= new short[11,20];
	/// <summary>
	/// Six empty strings, not null. The trailing comma adds no seventh entry.
	/// </summary>
	public string[] bcombo_name_tbl					= {""	,
													   ""	,
													   ""	,
													   ""	,
													   ""	,
													   ""	,};
	/// <summary>
	/// bcombo_skl_keep_tbl holds five shorts and bcombo_work_bk nine ints.
	/// </summary>
	public short[] bcombo_skl_keep_tbl				= new short[5];
	public int[] bcombo_work_bk						= new int[9];
	/// <summary>
	/// Nine shorts.
	/// </summary>
	public short[] zukan_emy_skill					= new short[9];

	/// <summary>
	/// emy_pos_work_idx_tbl, emy_pos_work_idx_cnt, emy_pos_work_idx_area and the null-row
	/// emy_pos_work_tbl all have 100 entries.
	/// </summary>
	public sbyte[] emy_pos_work_idx_tbl				= new sbyte[100];
	public sbyte[] emy_pos_work_idx_cnt				= new sbyte[100];
	public sbyte[] emy_pos_work_idx_area			= new sbyte[100];
	public sbyte[][] emy_pos_work_tbl				= new sbyte[100][];
	/// <summary>
	/// The emy_* arrays from here through emy_pos_set_area have a first dimension of 30 and share
	/// that index.
	/// </summary>
	public sbyte[] emy_active						= new sbyte[30];
	public int[] emy_pos_x							= new int[30];
	public int[] emy_pos_y							= new int[30];
	public sbyte[] emy_pos_muki						= new sbyte[30];
	public short[] emy_group_no						= new short[30];
	public short[] emy_scr_stop						= new short[30];
	public int[] emy_repop_time						= new int[30];
	public int[] emy_btl_group						= new int[30];
	public int[] emy_btl_group_idx					= new int[30];
	/// <summary>
	/// Rectangular [30, 4], so every slot has four shorts.
	/// </summary>
	public short[,] emy_btl_no_tbl					= new short[30,4];
	public short[] emy_btl_bonus_flg				= new short[30];
	public short[] emy_btl_search_lv				= new short[30];
	public int[] emy_btl_time						= new int[30];
	public sbyte[] emy_ani_cnt						= new sbyte[30];
	/// <summary>
	/// Rectangular [30, 4, 2]: 240 shorts, all present at construction.
	/// </summary>
	public short[,,] emy_btl_drop_item				= new short[30,4,2];
	public short[] emy_chr_img						= new short[30];
	public short[] emy_pos_lv						= new short[30];
	public short[,] emy_pos_set_area				= new short[30,4];

	/// <summary>
	/// The emy_chk_think_* arrays all have a first dimension of 4.
	/// </summary>
	public sbyte[,] emy_chk_think_command			= new sbyte[4,2];
	/// <summary>
	/// Rectangular [4, 2, 5]: 40 ints.
	/// </summary>
	public int[,,] emy_chk_think_target				= new int[4,2,5];
	public sbyte[,] emy_chk_think_skill_target		= new sbyte[4,2];
	public short[,] emy_chk_think_skill				= new short[4,2];
	public sbyte[] emy_chk_think_idx				= new sbyte[4];
	/// <summary>
	/// Rectangular [4, 4] of long, so each of the four rows holds four 64-bit values.
	/// </summary>
	public long[,] emy_chk_think_srnd				= new long[4,4];
	public sbyte[] emy_chk_think_flg				= new sbyte[4];

	/// <summary>
	/// btl_chr_pre_guard_set and btl_chr_charged_flg each hold five sbytes.
	/// </summary>
	public sbyte[] btl_chr_pre_guard_set			= new sbyte[5];
	public sbyte[] btl_chr_charged_flg				= new sbyte[5];

	// ‰½‚à -128 µ‚Ä‚È‚«‚á -1 (255) ‚É‚È‚é‚Ì’ˆÓ
	public sbyte[] pre_action_chk_tbl				= new sbyte[5];
	/// <summary>
	/// 12 ints, the same length as btl_act_que_time_cnt, so a full copy in either direction fits.
	/// </summary>
	public int[]	bk_btl_act_que_time_cnt			= new int[12];
	public short[]	bk_btl_act_que_tbl				= new short[12];

	// ƒpƒQ‚ègŽž
	public short[] taihou_zoku_lv_tbl = new short[5];
	/// <summary>
	/// Four shorts.
	/// </summary>
	public short[] zenmetu_bonus_item = new short[4];

	// ƒŠƒ~ƒbƒ^Žæ“¾‚Ì‚é‚à‚Ý‚í‚ê
	public GameObject[] limit_efe_obj_id			= new GameObject[8];
	/// <summary>
	/// 256 null rows of int. Each row must be allocated before a map cell is read, and rows may
	/// differ in length.
	/// </summary>
	public int[][] map_data							= new int[256][]; // ƒ}ƒbƒvƒf[ƒ^ B4/C1/L8/CE2 ÅŒã‚Á‚¿‚ã‚É‚Î‚¢‚·g S2 ˆø”“n‚µ—pX1 Y1‚ÍL`Z Z * 10000  A`C * 100 D `G * 1 UŒûÌßµÌ§ÃH
	/// <summary>
	/// Same 256 null-row shape as map_data.
	/// </summary>
	public int[][] map_data_put						= new int[256][]; // ƒ}ƒbƒvƒf[ƒ^ŠO‚ÌÃÞ²Ý½Ä¶³
	/// <summary>
	/// 256 null sbyte rows.
	/// </summary>
	public sbyte[][] map_atr_cnt					= new sbyte[256][]; // ÒÏ¯³ÏÝ¶Ý¸Õ°ÙÌÞ²Ý½
	/// <summary>
	/// 256 null sbyte rows, matching map_atr_cnt's outer length.
	/// </summary>
	public sbyte[][] map_dat_height					= new sbyte[256][]; // ÏÝ¬°¼®İÌß²Ò°¼®İØ

	/// <summary>
	/// 12 null rows. bk_ply_pos_buf has the same outer length.
	/// </summary>
	public short[][] ply_pos_buf					= new short[12][]; // ÌÚ²½Ä¶³Ìß½Å°Ø¸ð‚ƍ‚³
	public short[][] bk_ply_pos_buf					= new short[12][];
	/// <summary>
	/// Six shorts.
	/// </summary>
	public short[] ply_sub_jmp_pos					= new short[6];

	/// <summary>
	/// One statement declares two separate 180-int arrays, one for x and one for y.
	/// </summary>
	public int[] gchr_spd_x = new int[180],gchr_spd_y = new int[180];
	
	/// <summary>
	/// 180 shorts, following the gchr_* slot index.
	/// </summary>
	public short[] gchr_stat_idx = new short[180];

	public short[] gchr_dmg = new short[180]; // Ýìª
	public short[] gchr_dam_acm = new short[180]; // Ýìª—ÝtÍÞ°ÃÞÌÜ°ÄÜ°–hŽ~‚Ì‚½‚ß
	/// <summary>
	/// As with the neighboring lines, each name in the statement gets its own 180-element array.
	/// </summary>
	public short[] gchr_str = new short[180],gchr_def = new short[180];
	public short[] gchr_change = new short[180],gchr_wait_cnt = new short[180];
	public short[] mst_mov_par1 = new short[180],mst_mov_par2 = new short[180],gchr_think_val = new short[180];
	/// <summary>
	/// Five separate 180-sbyte arrays declared in one statement. None shares storage with another.
	/// </summary>
	public sbyte[] gchr_bur_chr = new sbyte[180],gchr_talk_flg = new sbyte[180],gchr_spc = new sbyte[180],gchr_alpha = new sbyte[180],gchr_think_dat = new sbyte[180];
	public sbyte[] gchr_dam_cnt = new sbyte[180],gchr_mtk_cnt = new sbyte[180],gchr_atk_cnt = new sbyte[180],gchr_out_cnt = new sbyte[180],gchr_dam_sub = new sbyte[180],gchr_weight = new sbyte[180],gchr_dam_atb = new sbyte[180];
	public sbyte[] mst_nxt_stp = new sbyte[180],mst_mov_typ = new sbyte[180],mst_mov_tim = new sbyte[180];
	public sbyte[] gchr_rot_cnt = new sbyte[180];
	/// <summary>
	/// 180 null rows, one per gchr_* slot, each allocated separately.
	/// </summary>
	public sbyte[][] gchr_height = new sbyte[180][];

	
	// ³Ì×²ÔÌß²½‚É½¶ÞÝÌß¸Þ²Í×²‚Ì¶ÞŠi”[
	public int[] ply_fmov_x							= new int[2];
	/// <summary>
	/// The ply_fmov_* arrays each hold two entries, at indices 0 and 1.
	/// </summary>
	public int[] ply_fmov_y							= new int[2];
	public int[] ply_fmov_spd						= new int[2];
	public int[] ply_fmov_spd_x						= new int[2];
	public int[] ply_fmov_spd_y						= new int[2];
	public sbyte[] ply_fmov_muki					= new sbyte[2];

	// ‰ºŠKw‚ÌÝÁ¬°¼®İ
	public long[] suberi_key						= new long[2];
	
	/// <summary>
	/// Two longs. chr_ptn_lock_wait holds two shorts.
	/// </summary>
	public long[] chr_ptn_lock						= new long[2];
	public short[] chr_ptn_lock_wait				= new short[2];

	/// <summary>
	/// Two shorts.
	/// </summary>
	public short[] ply_spd_chg						= new short[2]; // ½Ì¯İvÊÆÙÌ×Œ¸‚çµÌ×ÌÁ

	/// <summary>
	/// Two shorts.
	/// </summary>
	public short[] ply_dam							= new short[2]; // ¼®İÊÏÝÌß»²30ŒÂ‚È‚ç²ËÞ­¯¸Á

	/// <summary>
	/// The v2_* scroll arrays here each hold two ints, matching the other v2_* tables.
	/// </summary>
	public int[] v2_scr_now_x						= new int[2];
	public int[] v2_scr_now_y						= new int[2];
	public int[] v2_add_scr_x						= new int[2];
	public int[] v2_add_scr_y						= new int[2];
	public int[] v2_old_scr_x						= new int[2];
	public int[] v2_old_scr_y						= new int[2];

	/// <summary>
	/// 120 ints, sharing the worp_* index.
	/// </summary>
	public int[] worp_x_ofs							= new int[120];
	public int[] worp_y_ofs							= new int[120];

	/// <summary>
	/// lift_chr_num and lift_chr_flg are two 10-int arrays declared in one statement.
	/// </summary>
	public int[] lift_chr_num = new int[10],lift_chr_flg = new int[10];

	// ßÊßÅ¥êÅÁºŸÊÌßÙ
	public short[] gchr_up_disp_img					= new short[8];
	/// <summary>
	/// The gchr_up_disp_* arrays each hold eight shorts that share one index.
	/// </summary>
	public short[] gchr_up_disp_pat					= new short[8];
	public short[] gchr_up_disp_x					= new short[8];
	public short[] gchr_up_disp_y					= new short[8];
	public short[] gchr_up_disp_pri					= new short[8];
	public short[] gchr_up_disp_alp					= new short[8];
	public short[] gchr_up_disp_zom					= new short[8];

	// ÊÝÅ½ÙµÌ§ÃÁÜ°½‚Ìß²‹ß²½‚È¼×¯¸Ø
	public short[] bom_act_mov_pos					= new short[2];
	/// <summary>
	/// Two shorts, like bom_act_mov_pos.
	/// </summary>
	public short[] bom_act_mov_sub					= new short[2];
	// —Ž‰º•Šƒ`ƒFƒbƒNƒXƒLƒbƒv—pÌ×std ‚Ø‚ñƒXƒdƒC‚¢‚ç‚ñƒXƒd‚¦ (‘ù¹)
	public short[] throw_chk_pos					= new short[2];

	// ÌÚ²½Ä¶³Ìß½ŠÇ—‚Ì×•t‚­Ý½¶Þ°¼®İ‚Ìß²‹ß
	public short[] ply_efe_zan_x					= new short[2];
	/// <summary>
	/// ply_efe_zan_y holds two shorts and ply_efe_zan_vec two sbytes, matching ply_efe_zan_x.
	/// </summary>
	public short[] ply_efe_zan_y					= new short[2];
	public sbyte[] ply_efe_zan_vec					= new sbyte[2];

	/// <summary>
	/// The ply_rec_* and ply_fsh_* arrays each hold two entries.
	/// </summary>
	public short[] ply_rec_hp						= new short[2];
	public short[] ply_rec_mp						= new short[2];
	public short[] ply_rec_hpDec					= new short[2];
	public short[] ply_rec_mpDec					= new short[2];
	public sbyte[] ply_rec_hpCnt					= new sbyte[2];
	public sbyte[] ply_rec_mpCnt					= new sbyte[2];
	public sbyte[] ply_fsh_hpCnt					= new sbyte[2];
	public sbyte[] ply_fsh_mpCnt					= new sbyte[2];

	// —Ž‰º“™‚ÌÌÞ²Ý½—p
	public short[] chr_eve_pos_fall_x				= new short[2];
	/// <summary>
	/// Two shorts, like chr_eve_pos_fall_x.
	/// </summary>
	public short[] chr_eve_pos_fall_y				= new short[2];

	// ÌÚ²½Ä¶³Ìß½ŠÇ—‚Ì×•t‚­Ý½¶Þ°¼®İ‚Ìß²‹ß
	public short[] ply_act_mov_pos					= new short[6];
	/// <summary>
	/// Six shorts, the same length as ply_act_mov_pos and ply_sub_jmp_pos.
	/// </summary>
	public short[] ply_act_mov_sub					= new short[6];

	// ÏÝÃ×²Ý‚Ì¶ÞŠi”[
	public int[] oldMapX							= new int[2];
	/// <summary>
	/// Two ints, like oldMapX.
	/// </summary>
	public int[] oldMapY							= new int[2];

	// Ì×¸Þ¨°ÏÝÌÚ²½Ä¶³°¶°ÄÜ –³—‚•s—v‚©‚à
	public sbyte[] mst_eve_thk						= new sbyte[20];
	/// <summary>
	/// mst_eve_thk, mst_eve_num and mst_eve_pat each hold 20 entries that share one index.
	/// </summary>
	public int[] mst_eve_num						= new int[20];
	public int[] mst_eve_pat						= new int[20];

	// ÎÞÚ¯¸ÓŸ¸ÀÌ§ÃÀ²Ý‚ÌÌÞ²Ý½Ä¶³Îßİ’è
	public sbyte[] brk_hit_atr						= new sbyte[10];
	/// <summary>
	/// The brk_* arrays each hold 10 entries.
	/// </summary>
	public sbyte[] brk_hit_cnt						= new sbyte[10];
	public short[] brk_chr_x						= new short[10];
	public short[] brk_chr_y						= new short[10];

	// Ù×°Ý¸Ş°³İÌ§‚Á‚Ä‚ Œø‰Ê•t‚¯
	public sbyte[] ply_slw_efe_cnt					= new sbyte[2];
	/// <summary>
	/// Two ints. ply_slw_efe_cnt holds two sbytes.
	/// </summary>
	public int[] ply_slw_cnt						= new int[2];

	// “Ë‚«”ò‚΂³‚ê‚Ä‚éÌßØº°Ä‚©¨¨”z’u‚Ì²ÝÀ²İ‚©‚ç¡‚Ü‚Å‚É“ü‚Á‚½‚±‚Æ‚ª‚ ‚é‚©ƒtƒ‰ƒO
	public short[] ply_rep_pos_flg					= new short[2];

	// ²½í¶Ý¸‚ÌÙ®¼ÞÝŽ‚Á‚Ä‚¢‚é”
	public sbyte[] sikake_num						= new sbyte[2];
	/// <summary>
	/// Two shorts. sikake_num holds two sbytes.
	/// </summary>
	public short[] sikake_chk_y						= new short[2];

	// …·¹ÉÃ¨‚Ì‰Ô‚Ý”[‚Ü‚Á‚Ä‚é‚à‚Ì
	public sbyte[][] hako_nose_chr					= new sbyte[2][];

	// ±ÃÑÌ¨¶Ø‚ÌÊßÅÜ×²
	public sbyte[] itemDspTch						= new sbyte[8];
	/// <summary>
	/// The itemDsp* arrays each hold eight entries that share one index.
	/// </summary>
	public short[] itemDspCnt						= new short[8];
	public short[] itemDspEfe						= new short[8];
	public short[] itemDspIdx						= new short[8];
	public int[] itemDspPosX						= new int[8];
	public int[] itemDspPosY						= new int[8];
	public int[] itemDspBseX						= new int[8];
	public int[] itemDspBseY						= new int[8];
	public short[] itemDspSpdX						= new short[8];
	public short[] itemDspSpdY						= new short[8];

	// ¯ÄÌ×¸Þ¨°¯Ä²ÝÃÞ°ÀƒoƒO—p Ý½×ÓÆÙ‚ª—ˆ‚È‚­‚È‚Á‚½‚Ì‚Ä‚¢‚­¯Àİ‚µ‚Æ‚±
	public short[] atrWlk							= new short[600];
	/// <summary>
	/// atrWlk, atrWlkCnt and chgWlk each hold 600 shorts.
	/// </summary>
	public short[] atrWlkCnt						= new short[600];
	public short[] chgWlk							= new short[600];

	// đZñ‚¹r—p
	public int[] draw_chr_line_fall					= new int[2];
	/// <summary>
	/// The *_fall arrays each hold two ints.
	/// </summary>
	public int[] draw_chr_zoom_fall					= new int[2];
	public int[] draw_chr_zoom_idx_fall				= new int[2];
	public int[] draw_fall_line_fall				= new int[2];

////////////////////////////
//// tama
////////////////////////////
	public int[] tama_sch							= new int[1];
	/// <summary>
	/// Every tama_* array has a single element, so index 0 is the only valid one and any other
	/// index throws IndexOutOfRangeException.
	/// </summary>
	public int[] tama_ofs_chr						= new int[1];
	public int[] tama_flg							= new int[1];
	public int[] tama_x								= new int[1];
	public int[] tama_y								= new int[1];
	public int[] tama_spd							= new int[1];
	public int[] tama_spd_x							= new int[1];
	public int[] tama_spd_y							= new int[1];
	public int[] tama_spd_add						= new int[1];
	public int[] tama_han							= new int[1];
	public int[] tama_han_add						= new int[1];
	public int[] tama_zan_x							= new int[1];
	public int[] tama_zan_y							= new int[1];
	public int[] tama_zan2_x						= new int[1];
	public int[] tama_zan2_y						= new int[1];
	public int[] tama_bef_zan_x						= new int[1];
	public int[] tama_bef_zan_y						= new int[1];
	public int[] tama_bef_zan2_x					= new int[1];
	public int[] tama_bef_zan2_y					= new int[1];
	public short[] tama_zof_x						= new short[1];
	public short[] tama_zof_y						= new short[1];
	public short[] tama_size_x						= new short[1];
	public short[] tama_size_y						= new short[1];
	public short[] tama_str							= new short[1];
	public short[] tama_tim							= new short[1];
	public short[] tama_deg							= new short[1];
	public short[] tama_deg_add						= new short[1];
	public short[] tama_near_search_deg				= new short[1];
	public short[] tama_img							= new short[1];
	public short[] tama_img_pat						= new short[1];
	public short[] tama_img_pat_base				= new short[1];
	public short[] tama_zan_pat						= new short[1];
	public short[] tama_zan_pat2					= new short[1];
	public short[] tama_next_spd					= new short[1];
	public short[] tama_next_deg					= new short[1];
	public short[] tama_wait						= new short[1];
	public short[] tama_life_cnt					= new short[1];
	public short[] tama_make_chr					= new short[1];
	public short[] tama_alpha						= new short[1];
	public short[] tama_zoom						= new short[1];
	public short[] tama_search_wait					= new short[1];
	public short[] tama_search_dis					= new short[1];
	public short[] tama_think_wait					= new short[1];
	public short[] tama_data						= new short[1];
	public sbyte[] tama_map_not_hit_cnt				= new sbyte[1];
	public sbyte[] tama_cnt							= new sbyte[1];
	public sbyte[] tama_near_search_cnt				= new sbyte[1];
	public sbyte[] tama_lv							= new sbyte[1];
	public sbyte[] tama_efe							= new sbyte[1];
	public sbyte[] tama_blink						= new sbyte[1];
	public sbyte[] tama_height						= new sbyte[1];
	public sbyte[] tama_ani_cnt						= new sbyte[1];
	public sbyte[] tama_next						= new sbyte[1];
	public sbyte[] tama_next_cnt					= new sbyte[1];
	/// <summary>
	/// Last of the one-element tama_* arrays. Like the rest, it starts at 0.
	/// </summary>
	public sbyte[] tama_next_fre					= new sbyte[1];
}
}
