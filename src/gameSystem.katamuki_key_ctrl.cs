using UnityEngine;
using UnityEngine.UI;

#if (UNITY_IOS)
#endif
public partial class gameSystem {
	private const int	E_DIR_4DIR = 607;	// sector widths of the 4096-step circle, as dim_key_move_ctrl splits it (gameSystem.dim_key_move.cs)
	private const int	E_DIR_8DIR = 417;
	private const float	PI = (float)System.Math.PI;
	private KATAMUKI_KEY	_katamuki_key_work;
	private KATAMUKI	_sys_katamuki;
	private KATAMUKI	_sys_now_katamuki;
	private int	backKeyChk;
	private int	backKeyOnFlg;
	private int	backKeyPadFlg;
	private long	backKeyTrg;
	private int	back_enable_flg;
	private int[]	drag_key_area_max					= new int[3];
	private int[]	drag_reset_flg						= new int[3];
	private int[]	drag_sub_dist_x						= new int[3];
	private int[]	drag_sub_dist_y						= new int[3];
	private int[]	drag_wait							= new int[3];
	private GameWork	gameWork;
	private int	key_ctrl_move_flg;
	private int	key_reset_buff_idx;
	private int	key_up_down_flg;
	private long	menuKeyTrg;
	private int[]	drag_area_ht							= new int[3];
	private int[]	drag_area_ht2						= new int[3];
	private int[]	drag_area_wh							= new int[3];
	private int[]	drag_area_wh2						= new int[3];
	private int[]	drag_area_x							= new int[3];
	private int[]	drag_area_x2							= new int[3];
	private int[]	drag_area_y							= new int[3];
	private int[]	drag_area_y2							= new int[3];
	private int[]	drag_key_area_height					= new int[3];
	private int[]	drag_key_area_ofx					= new int[3];
	private int[]	drag_key_area_width					= new int[3];
	private int[]	sys_touch_off_cnt					= new int[2];
	private long[,,]	sys_touch_on_buff					= new long[2,32,3];	// [buffer][event][kind, x, y]; the code sets no limit: 32 events a frame
	private int[]	sys_touch_on_cnt						= new int[2];
	private int	old_ev_time;
	private long	old_key;
	private int[]	old_mv_x								= new int[3];
	private int[]	old_mv_x2							= new int[3];
	private int[]	old_mv_y								= new int[3];
	private int[]	old_mv_y2							= new int[3];
	private int	sensor_data_in;
	private int	sys_touch_now_idx;
	private int	sys_touch_swap;
	
	/**
	* @brief カタムキキーの初期化
	* 
	*/
	public void sys_katamuki_init( int asobix, int asobiy ){
		///	センサーが初期化になるまで待つ
		int loop = 0;
		_sys_katamuki.x = 9999.0f;
		_sys_katamuki.init_wait = 10;
		while(_sys_katamuki.x == 9999.0f){
			if( loop == 5000 ){ break; }
			loop++;
		}

		_katamuki_key_work.now_degx = _katamuki_key_work.now_degy = _katamuki_key_work.now_degz = 0;
		_katamuki_key_work.base_degx = _katamuki_key_work.base_degy = _katamuki_key_work.base_degz = 0;
		_katamuki_key_work.mv_degx = _katamuki_key_work.mv_degy = _katamuki_key_work.mv_degz = 0;

		_katamuki_key_work._katamuki_key = 0;
		_katamuki_key_work._key_asobix = asobix;
		_katamuki_key_work._key_asobiy = asobiy;

		_katamuki_key_work._katamuki_key_pos.x = _katamuki_key_work._katamuki_key_pos.y = _katamuki_key_work._katamuki_key_pos.z = 9999.0f;
		_katamuki_key_work._katamuki_key_pos_old.x = _katamuki_key_work._katamuki_key_pos_old.y = _katamuki_key_work._katamuki_key_pos_old.z = 9999.0f;

		_katamuki_key_work._katamuki_key_move_spd.x = _katamuki_key_work._katamuki_key_move_spd.y = _katamuki_key_work._katamuki_key_move_spd.z = 0.0f;

		_katamuki_key_work._katamuki_power_right_left = _katamuki_key_work._katamuki_power_up_down = 0;

		sys_katamui_sensor_ctrl(  );
	}

	public float line_rad_get( int sx, int sy, int ex, int ey ){
		int		halfw,halfh;

		halfw = ( ex - sx );
		halfh = ( ey - sy );

		return Mathf.Atan2( halfw, halfh );
	}

    public void sys_katamuki_deg_calc(KATAMUKI katamuki, short[] degxyz)
    {
        int tmp_x1, tmp_y1, tmp_z1, diff_x1, diff_y1, diff_z1, assume_y1;

	    tmp_x1 = (int)(katamuki.x * 1000.0f);
	    tmp_y1 = (int)(katamuki.y * 1000.0f);
	    tmp_z1 = (int)(katamuki.z * 1000.0f);

	    if( tmp_x1 < 0 ){
		    diff_y1 = -1;
	    }else{
		    diff_y1 = 1;
	    }
	    if( tmp_y1 < 0 ){
		    diff_z1 = -1;
	    }else{
		    diff_z1 = 1;
	    }
	    if( tmp_z1 < 0 ){
		    diff_x1 = -1;
	    }else{
		    diff_x1 = 1;
	    }
	    
	    assume_y1 = (int)( diff_z1 * Mathf.Sqrt( tmp_x1 * tmp_x1 + tmp_z1 * tmp_z1 ) );

	    degxyz[0] 	= (short)( line_rad_get( 0, 0, tmp_x1, assume_y1 ) * 180 / PI );

	    // 360度化
	    degxyz[0] += 180;
	    while(degxyz[0] < 0){ degxyz[0] += 360; }
	    degxyz[0] %= 360;

	    degxyz[1] 	= (short)( line_rad_get( 0, 0, tmp_x1, tmp_z1 ) * 180 / PI );

	    // 360度化
	    degxyz[1] += 180;
	    while(degxyz[1] < 0){ degxyz[1] += 360; }
	    degxyz[1] %= 360;

	    degxyz[2] 	= (short)( line_rad_get( 0, 0, tmp_z1, tmp_y1 ) * 180 / PI );

	    // 360度化
	    degxyz[2] += 180;
	    while(degxyz[2] < 0){ degxyz[2] += 360; }
	    degxyz[2] %= 360;

    }

    public void sys_katamuki_deg_calc2( KATAMUKI katamuki, short[] degxyz)
    {
        int tmp_x1, tmp_y1, tmp_z1, diff_x1, diff_y1, diff_z1;

	    tmp_x1 = (int)(katamuki.x * 1000.0f);
	    tmp_y1 = (int)(katamuki.y * 1000.0f);
	    tmp_z1 = (int)(katamuki.z * 1000.0f);

	    if( tmp_x1 < 0 ){
		    diff_y1 = -1;
	    }else{
		    diff_y1 = 1;
	    }
	    if( tmp_y1 < 0 ){
		    diff_z1 = -1;
	    }else{
		    diff_z1 = 1;
	    }
	    if( tmp_z1 < 0 ){
		    diff_x1 = -1;
	    }else{
		    diff_x1 = 1;
	    }

	    degxyz[0] 	= (short)( line_rad_get( 0, 0, tmp_x1, tmp_y1 ) * 180 / PI );

	    // 360度化
	    degxyz[0] += 180;
	    while(degxyz[0] < 0){ degxyz[0] += 360; }
	    degxyz[0] %= 360;

	    degxyz[1] 	= (short)( line_rad_get( 0, 0, tmp_x1, tmp_z1 ) * 180 / PI );

	    // 360度化
	    degxyz[1] += 180;
	    while(degxyz[1] < 0){ degxyz[1] = 360; }
	    degxyz[1] %= 360;

	    degxyz[2] 	= (short)( line_rad_get( 0, 0, tmp_z1, tmp_y1 ) * 180 / PI );

	    // 360度化
	    degxyz[2] += 180;
	    while(degxyz[2] < 0){ degxyz[2] += 360; }
	    degxyz[2] %= 360;
    }

    public void sys_katamuki_nor_deg_calc(KATAMUKI katamuki, short[] degxyz)
    {
        int tmp_x1, tmp_y1, tmp_z1, diff_x1, diff_y1, diff_z1;

	    tmp_x1 = (int)(katamuki.x * 1000.0f);
	    tmp_y1 = (int)(katamuki.y * 1000.0f);
	    tmp_z1 = (int)(katamuki.z * 1000.0f);

	    if( tmp_x1 < 0 ){
		    diff_y1 = -1;
	    }else{
		    diff_y1 = 1;
	    }
	    if( tmp_y1 < 0 ){
		    diff_z1 = -1;
	    }else{
		    diff_z1 = 1;
	    }
	    if( tmp_z1 < 0 ){
		    diff_x1 = -1;
	    }else{
		    diff_x1 = 1;
	    }
	    degxyz[0] 	= (short)( line_rad_get( 0, 0, tmp_x1, tmp_y1 ) * 180 / PI );

	    // 360度化
	    degxyz[0] += 180;
	    while(degxyz[0] < 0){ degxyz[0] += 360; }
	    degxyz[0] %= 360;

	    degxyz[1] 	= (short)( line_rad_get( 0, 0, tmp_x1, tmp_z1 ) * 180 / PI );

	    // 360度化
	    degxyz[1] += 180;
	    while(degxyz[1] < 0){ degxyz[1] += 360; }
	    degxyz[1] %= 360;

	    degxyz[2] 	= (short)( line_rad_get( 0, 0, tmp_z1, tmp_y1 ) * 180 / PI );

	    // 360度化
	    degxyz[2] += 180;
	    while(degxyz[2] < 0){ degxyz[2] += 360; }
	    degxyz[2] %= 360;
    }

    public int deg_ofs_calc(  int sdeg, int ddeg ){
	    int		top_ofs,bottom_ofs;

	    if(sdeg > ddeg){
		    top_ofs = (sdeg - ddeg);
		    bottom_ofs = 360 - sdeg + ddeg;
		
		    if(top_ofs < bottom_ofs){
			    return -top_ofs;
		    }else{
			    return bottom_ofs;
		    }
	    }else{
		    top_ofs = ( 360 - ddeg ) + sdeg;
		    bottom_ofs = ddeg - sdeg;
		
		    if(top_ofs < bottom_ofs){
			    return -top_ofs;
		    }else{
			    return bottom_ofs;
		    }
	    }
    }

    public int abs_deg_ofs_calc(  int sdeg, int ddeg ){
	    int		top_ofs,bottom_ofs;

	    if(sdeg > ddeg){
		    top_ofs = (sdeg - ddeg);
		    bottom_ofs = 360 - sdeg + ddeg;
		
		    if(top_ofs < bottom_ofs){
				if( top_ofs < 0 ){
				    return -top_ofs;
				}else{
				    return top_ofs;
				}
			    
		    }else{
				if( bottom_ofs < 0 ){
				    return -bottom_ofs;
				}else{
				    return bottom_ofs;
				}
		    }
	    }else{
		    top_ofs = ( 360 - ddeg ) + sdeg;
		    bottom_ofs = ddeg - sdeg;
		
		    if(top_ofs < bottom_ofs){
				if( top_ofs < 0 ){
				    return -top_ofs;
				}else{
				    return top_ofs;
				}
		    }else{
				if( bottom_ofs < 0 ){
				    return -bottom_ofs;
				}else{
				    return bottom_ofs;
				}
		    }
	    }
    }

	/**
	 * @brief 傾きの初期位置再設定
	 */
	public void sys_katamuki_deg_init(  ){
		sensor_data_in = 0;

		_sys_katamuki.x = 9999.0f;
		_sys_katamuki.init_wait = 10;
	}

	/**
	 * @brief 傾きセンサーの初期化のウエイトチェック
	 */
	public int sys_katamui_sensor_init_chk(  ){
		if(_sys_katamuki.init_wait > 0){
			return 1;
		}
		return 0;
	}
    /**
     * @brief 傾きの微調整
     */
    public int chk_sensor_deg(int degx, int degy, int degz)
    {
        if (degx <= 90 || degx >= 270)
        {
            if (degy <= 31 || degy >= 295)
            {
                if (degz >= 16 && degz <= 70)
                {
                    return 1;
                }
            }
        }
        return 0;
    }
	/**
	 * @brief カタムキセンサー情報管理
	 */
	public void sys_katamui_sensor_ctrl(  ){
		int				asobix;
		short[]			sNowDeg = new short[3];

		_katamuki_key_work._katamuki_key = 0;
		if( sensor_data_in == 0 ){
			return ;
		}

		// 初期設定
		if(_sys_katamuki.x == 9999.0f || _sys_katamuki.init_wait > 0){
			_sys_katamuki = _sys_now_katamuki;

			sys_katamuki_deg_calc( _sys_katamuki, sNowDeg );
			_katamuki_key_work.base_degx = sNowDeg[0];
			_katamuki_key_work.base_degy = sNowDeg[1];
			_katamuki_key_work.base_degz = sNowDeg[2];

			sys_katamuki_deg_calc( _sys_now_katamuki, sNowDeg );

			_katamuki_key_work.now_degx = sNowDeg[0];
			_katamuki_key_work.now_degy = sNowDeg[1];
			_katamuki_key_work.now_degz = sNowDeg[2];
			
			_katamuki_key_work.mv_degx = _katamuki_key_work.now_degx;
			_katamuki_key_work.mv_degy = _katamuki_key_work.now_degy;
			_katamuki_key_work.mv_degz = _katamuki_key_work.now_degz;


			sys_katamuki_deg_calc2( _sys_now_katamuki, sNowDeg );
			_katamuki_key_work.nor_degx = sNowDeg[0];
			_katamuki_key_work.nor_degy = sNowDeg[1];
			_katamuki_key_work.nor_degz = sNowDeg[2];

			chk_sensor_deg( _katamuki_key_work.nor_degx,_katamuki_key_work.nor_degy, _katamuki_key_work.nor_degz );
		}
		if(_sys_katamuki.init_wait > 0){
			_sys_katamuki.init_wait--;
		}else if(_sys_katamuki.x != 9999.0f){
			int			ofsx,ofsy,ofsz, abs_ofsx, abs_ofsy, abs_ofsz;

			sys_katamuki_deg_calc( _sys_now_katamuki, sNowDeg );
			_katamuki_key_work.now_degx = sNowDeg[0];
			_katamuki_key_work.now_degy = sNowDeg[1];
			_katamuki_key_work.now_degz = sNowDeg[2];

			ofsx = abs_ofsx = deg_ofs_calc( _katamuki_key_work.now_degx, _katamuki_key_work.base_degx );
			ofsy = abs_ofsy = deg_ofs_calc( _katamuki_key_work.now_degy, _katamuki_key_work.base_degy );
			ofsz = abs_ofsz = deg_ofs_calc( _katamuki_key_work.now_degz, _katamuki_key_work.base_degz );
			if(abs_ofsx < 0){ abs_ofsx *= -1; }
			if(abs_ofsy < 0){ abs_ofsy *= -1; }
			if(abs_ofsz < 0){ abs_ofsz *= -1; }

			_katamuki_key_work._katamuki_key = 0;
			if( abs_ofsz >= this._katamuki_key_work._key_asobiy ){
				if( ofsz < 0 ){
                    this._katamuki_key_work._katamuki_key |= 0x1;
				}else{
                    this._katamuki_key_work._katamuki_key |= 0x8;
				}
				if( ofsz < 0 ){
                    this._katamuki_key_work._katamuki_key |= 0x1;
				}else{
                    this._katamuki_key_work._katamuki_key |= 0x8;
				}
				this._katamuki_key_work._katamuki_power_up_down = (short)abs_ofsz;
			}
			asobix = _katamuki_key_work._key_asobix;
			if( (this._katamuki_key_work._katamuki_key & 0x9) != 0 )
			{
				asobix = asobix * 700 / 100;
			}
			
			if( abs_ofsy >= asobix ){
				if( ofsy < 0 ){
                    this._katamuki_key_work._katamuki_key |= 0x80;
				}else{
                    this._katamuki_key_work._katamuki_key |= 0x40;
				}
				this._katamuki_key_work._katamuki_power_right_left = (short)abs_ofsy;
			}
		}else{
			_katamuki_key_work._katamuki_key = 0;
		}
	}

    public void key_on_proc(int key_idx, int key_mode)
    {
        int key_mode_ana = 0;
        gameWork.msg = string.Empty;

        switch (key_mode)
        {
            case 256:
                if (key_idx >= KEY_DIR_ANA_ALL && key_idx <= KEY_DIR_ANA_ALL4)
                {
                    key_mode_ana = 1;
                }
                break;
            case 512:
            case 1024:
                break;
            case 768:
                if (key_idx >= KEY_DIR_ANA_ALL && key_idx <= KEY_DIR_ANA_ALL4)
                {
                    key_mode_ana = 1;
                }
                break;
        }
        if ( key_mode_ana != 0 )
        {
            shared_data.analog_gage_x_w[key_idx - KEY_DIR_ANA_ALL] = sys_button_set_move[key_idx, 2, 0];
            shared_data.analog_gage_y_w[key_idx - KEY_DIR_ANA_ALL] = sys_button_set_move[key_idx, 2, 1];
        }
    }
	/**
	 * @brief キー割り当て情報（メニュー画面）
	 */
	public void key_on_proc_menu( int key_idx, int key_mode ){
	}
	/**
	 * @brief キー割り当て情報（アナログキー）
	 */
    public void key_on_proc_ana(int key_idx, int key_mode)
    {

        int key_mode_ana = 0;
        int key_mode_idx = 0;
        key_mode_ana = 0;
        switch (key_mode)
        {
            case 256:
                key_mode_ana = 1;
                key_mode_idx = 0;
                break;
            case 512:
                key_mode_ana = 0;
                shared_data.analog_key_dir_flg = 0;
                shared_data.analog_key_dir_flg_old = 0;
                shared_data.analog_key_dir_idx_old = 0;
                break;
            case 768:
                key_mode_ana = 2;
                key_mode_idx = 2;
                break;
            case (int)_KEY_DIR_SELECT:
                key_mode_ana = 0;
                shared_data.analog_key_dir_flg = 0;
                shared_data.analog_key_dir_flg_old = 0;
                shared_data.analog_key_dir_idx_old = 0;
                break;
        }
        if (key_mode_ana != 0)
        {
            int ofx = (int)(sys_button_key[key_idx, 4] - sys_button_key[key_idx, 8] + ((sys_button_key[key_idx, 6] + sys_button_key[key_idx, 8]) / 2));
            int ofy = (int)(sys_button_key[key_idx, 5] - sys_button_key[key_idx, 9] + ((sys_button_key[key_idx, 7] + sys_button_key[key_idx, 9]) / 2));
            int ofx2 = sys_button_set_move[key_idx, key_mode_idx, 0] - ofx;
            if (ofx2 < 0)
            {
                ofx2 *= -1;
            }
            int ofy2 = sys_button_set_move[key_idx, key_mode_idx, 1] - ofy;
            if (ofy2 < 0)
            {
                ofy2 *= -1;
            }
            int dis4 = (int)Mathf.Sqrt((ofx2 * ofx2) + (ofy2 * ofy2));
            if (dis4 >= 0 && dis4 <= sys_button_key[key_idx, 6])
            {
                long old_key_t = 0;
                int key_dist;
                int ana_divide_num = 8;
                key_dist = get_distance(ofx, ofy, sys_button_set_move[key_idx, key_mode_idx, 0], sys_button_set_move[key_idx, key_mode_idx, 1]);
                if (japan)
                {
                    if (key_dist < KEY_DIR_6)
                    {
                        shared_data.analog_key_dir_flg = old_key;
                        shared_data.analog_key_dir_flg_old = old_key;
                        old_key = 0;
                        return;
                    }
                }
                else if (key_dist < KEY_DIR_8)
                {
                    shared_data.analog_key_dir_flg = old_key;
                    shared_data.analog_key_dir_flg_old = old_key;
                    old_key = 0;
                    return;
                }

                int deg_key_dir = 0;
                deg_key_dir = search_deg4096(ofx, ofy, sys_button_set_move[key_idx, key_mode_idx, 0], sys_button_set_move[key_idx, key_mode_idx, 1]);
                shared_data.key_deg = deg_key_dir;
                gameWork.key_dis = 1000;
                int ofs_x;
                int dir_idx;
                if (ana_divide_num == 4)
                {
                    deg_key_dir += ((0x1000 / ana_divide_num) / 2);
                    while (deg_key_dir < 0)
                    {
                        deg_key_dir += 0x1000;
                    }
                    while (deg_key_dir >= 0x1000)
                    {
                        deg_key_dir -= 0x1000;
                    }
                    ofs_x = deg_key_dir % (0x1000 / ana_divide_num);
                    deg_key_dir /= (0x1000 / ana_divide_num);

                    if (ana_divide_num == 4)
                    {
                        deg_key_dir *= 2;
                    }
                    switch (deg_key_dir)
                    {
                        case 0:
                            old_key_t |= 0x40;
                            break;
                        case 1:
                            old_key_t |= 0x48;
                            break;
                        case 2:
                            old_key_t |= 0x8;
                            break;
                        case 3:
                            old_key_t |= 0x88;
                            break;
                        case 4:
                            old_key_t |= 0x80;
                            break;
                        case 5:
                            old_key_t |= 0x81;
                            break;
                        case 6:
                            old_key_t |= 0x1;
                            break;
                        case 7:
                            old_key_t |= 0x41;
                            break;
                    }
                }
                else
                {
                    int ew, ns;
                    ew = E_DIR_8DIR;
                    ns = E_DIR_4DIR;
                    dir_idx = deg_key_dir;
                    dir_idx += ns / 2;
                    while (dir_idx < 0)
                    {
                        dir_idx += 0x1000;
                    }
                    while (dir_idx >= 0x1000)
                    {
                        dir_idx -= 0x1000;
                    }
                    if (dir_idx < ns)
                    {
                        old_key_t |= 0x40;
                    }
                    else if (dir_idx < (ns + ew))
                    {
                        old_key_t |= 0x48;
                    }
                    else if (dir_idx < (ns + ew + ns))
                    {
                        old_key_t |= 0x8;
                    }
                    else if (dir_idx < (ns + ew + ns + ew))
                    {
                        old_key_t |= 0x88;
                    }
                    else if (dir_idx < (ns + ew + ns + ew + ns))
                    {
                        old_key_t |= 0x80;
                    }
                    else if (dir_idx < (ns + ew + ns + ew + ns + ew))
                    {
                        old_key_t |= 0x81;
                    }
                    else if (dir_idx < (ns + ew + ns + ew + ns + ew + ns))
                    {
                        old_key_t |= 0x1;
                    }
                    else
                    {
                        old_key_t |= 0x41;
                    }
                    deg_key_dir = dir_idx;

                }
                old_key = old_key_t;
                shared_data.analog_key_dir_flg = old_key;
                shared_data.analog_key_dir_flg_old = old_key;
                shared_data.analog_key_dir_idx_old = deg_key_dir;
            }
            else
            {
                if (shared_data.analog_key_dir_idx_old != -1)
                {
                    shared_data.analog_key_dir_flg = shared_data.analog_key_dir_flg_old;
                }

                old_key = 0;
                shared_data.analog_key_dir_idx_old = -1;
                shared_data.analog_key_dir_flg = 0;
                shared_data.analog_key_dir_flg_old = 0;
            }
        }
    }
	int last_move_chk( int sx, int sy, int ex, int ey )
	{
		int		i;

		for(i = 0;i < 3;i++)
		{
			if(this.old_mv_x[i] == -1){ continue; }
			if(sx > this.old_mv_x2[i]){ continue; }
			if(ex <= this.old_mv_x2[i]){ continue; }
			if(sy > this.old_mv_y2[i]){ continue; }
			if(ey <= this.old_mv_y2[i]){ continue; }
			return 1;
		}
		return 0;
	}

	/**** スワイプ＆ドリフト判定処理 ****/
	int getPointerId(int x, int y, int ofs, int ofs_add)
	{
		int		i,dist_x,dist_y,len,far_id;

		if(x == 0 && y == 0){
			return -1;
		}

		int new_id = -1;

		far_id = -1;
		len = 9999;

		int dist = ofs + ofs_add;
		for(i = 0;i < 3;i++)
		{
			if(this.old_mv_x[i] == -1){
				if(new_id == -1){
					new_id = i;
				}
				continue;
			}
			dist_x = this.old_mv_x[i] - x;
			if(dist_x < 0){ dist_x *= -1; }
			dist_y = this.old_mv_y[i] - y;
			if(dist_y < 0){ dist_y *= -1; }
			if(dist_x <= dist && dist_y <= dist)
			{
				return i;
			}else{
				int l;
				l = dist_x + dist_y;
				if(len > l)
				{
					far_id = i;
					len = l;
				}
			}
		}
		if(ofs == 0){
			return far_id;
		}
		if(new_id == -1){
			new_id = far_id;
		}
		return new_id;
	}

	void sys_touch_ctrl(  ){
		// 経過時間のカウント
		old_ev_time++;

		// 作業変数等の初期化
		key_up_down_flg = 0;
		key_ctrl_move_flg = 1;

		sys_touch_now_idx = sys_touch_swap;

		// タッチバッファIDをチェンジ
		sys_touch_swap ++;
		sys_touch_swap &= 0x1;

		// バッファ数を0に
		this.sys_touch_on_cnt[sys_touch_swap] = 0;
		this.sys_touch_off_cnt[sys_touch_swap] = 0;
		
		// 仮想ボタン状態入出力情報の初期化
		in_key_work = out_key_work = 0;

		this.key_reset_buff_idx = 0;
		// タッチ解析
		for(int i = 0; i < this.sys_touch_on_cnt[sys_touch_now_idx]; i++){
			long x, y;
			x = this.sys_touch_on_buff[sys_touch_now_idx,i,1];
			y = this.sys_touch_on_buff[sys_touch_now_idx,i,2];


			if( this.sys_touch_on_buff[sys_touch_now_idx,i,0] == 0 ) {
				// Touch
				this.sys_key_button_on((int)x,(int)y, 1);

			} else 
			if (this.sys_touch_on_buff[sys_touch_now_idx,i,0] == 1) {
				// Drag
				this.sys_key_button_move((int)x,(int)y,1);

			} else
			if( this.sys_touch_on_buff[sys_touch_now_idx,i,0] == 2 ) {
				// Release
				this.sys_key_button_off((int)x,(int)y,1);
			}
		}
		// アナログキーエリアのチェック
		if(this.sys_button_key[ KEY_DIR_MOVE, 4 ] != -1) {
			int idx = (int)this.sys_button_key[ KEY_DIR_MOVE, 4 ];
			int idy = (int)this.sys_button_key[ KEY_DIR_MOVE, 5 ];
			int idx2 = idx + (int)this.sys_button_key[ KEY_DIR_MOVE, 6 ];
			int idy2 = idy + (int)this.sys_button_key[ KEY_DIR_MOVE, 7 ];
			int chk = last_move_chk(idx, idy, idx2, idy2);
			if(chk == -1 || ((chk == 0) && (this.shared_data.analog_key_dir_flg != 0))){
				this.shared_data.analog_key_dir_flg = 0;
				this.shared_data.analog_key_dir_flg_old = 0;
				this.shared_data.analog_key_dir_idx_old = 0;

				for(int i = 0; i < 2; i++){ sys_on_key_buff[i] = 0; }
			}
		}
		key_ctrl_move_flg = 0;
	}

    void key_ctrl()
    {
        int isOld;
        long out_key_work2, key;

        shared_data.analog_gage_y = shared_data.analog_gage_y_w[0];

        gameLibWork.menu_return[0] = gameLibWork.menu_return[1] = 0;
        gameLibWork.menu_end[0] = gameLibWork.menu_end[1] = 0;

        if (gameLibWork.soft_label[0] != null)
        {
            if (gameLibWork.soft_label[0] == "戻る" || gameLibWork.soft_label[0] == "やめる")
            {
                gameLibWork.menu_return[0] = 1;
            }
            if (gameLibWork.soft_label[0] == "終了")
            {
                gameLibWork.menu_end[0] = 1;
            }
            if (gameLibWork.soft_label[0] == "BACK")
            {
                gameLibWork.menu_return[0] = 1;
            }
            if (gameLibWork.soft_label[0] == "EXIT")
            {
                gameLibWork.menu_end[0] = 1;
            }
        }
        if (gameLibWork.soft_label[1] != null)
        {
            if (gameLibWork.soft_label[1] == "戻る")
            {
                gameLibWork.menu_return[1] = 1;
            }
            if (gameLibWork.soft_label[1] == "終了")
            {
                gameLibWork.menu_end[1] = 1;
            }
            if (gameLibWork.soft_label[1] == "BACK")
            {
                gameLibWork.menu_return[1] = 1;
            }
            if (gameLibWork.soft_label[1] == "EXIT")
            {
                gameLibWork.menu_end[1] = 1;
            }
        }
        isOld = sys_key_buff_idx_chg();

        if (chk_key_req_ana() == 0)
        {
            shared_data.analog_key_dir_flg = 0;
        }

        sys_katamui_sensor_ctrl();

        gameWork.key = shared_data.analog_key_dir_flg;

        key = sys_key_ctrl(isOld, out out_key_work2);
        if (key == -1)
        {
            shared_data.analog_key_dir_flg = 0;
            gameWork.key = 0;
            gameWork.key_trg = 0;
            gameLibWork.joyTrg = 0;
            gameLibWork.joyNowTrg = 0;

            key = 0;
            out_key_work2 = 0;
        }
        gameWork.key |= key;
        gameWork.up_key = out_key_work2;

        _key_set(gameLibWork, gameWork.key, gameWork.up_key);
        _key_make(gameLibWork);
        gameWork.key_trg = gameLibWork.joyTrg;
        if (shared_data.not_sel_cnt > 0)
            shared_data.not_sel_cnt--;

        if ((gameLibWork.joy & DEF_KEY_MOVE) != 0)
        {
            old_key = 0;
        }
    }

    public void _key_set(GameLib app, long now_key, long up_key)
    {
        app.joyKeyOld = app.joy;
        app.joy = now_key;
        app.joyOffTrg = up_key;
    }

    public void _key_make(GameLib app)
	{
		long key = app.joy;
		app.joyTrg = (key ^ app.joyOld) & key;
		long work = app.joyTrg;
		
		app.joyAdd = key | app.joyOld;
		app.joyAddTrg = (app.joyAdd ^ app.joyAddOld) & app.joyAdd;

		backKeyOnFlg = 0;
		if(backKeyTrg != 0 && backKeyPadFlg != 0){
			backKeyOnFlg=1;
		}
		backKeyPadFlg = 0;

		app.joyNowTrg = app.joyTrg;
		
		app.joyTrg = app.joyOffTrg & app.joy;
		app.joyTrg |= backKeyTrg;
		backKeyTrg = 0;

		app.joyTrg |= menuKeyTrg;
		menuKeyTrg = 0;
		
		app.joyJustTrg = app.joyTrg;
		
		if(gameLibWork.not_flip_cnt!=0 || gameLibWork.not_flip_cnt_w!=0){
			app.joyTrg = 0;
			app.joy = 0;
			app.joy_wait = 7;
			app.joyAdd	  = 0;
			app.joyAddTrg = 0;
			app.joyNowTrg = 0;
			
			
		}else if(app.joy_wait > 0){
			app.joy_wait--;
			if(app.joy_wait>0){
				app.joyTrg    = 0;
				app.joy       = 0;
				app.joyAdd    = 0;
				app.joyAddTrg = 0;
				app.joyNowTrg = 0;
			}
		}
		
		app.joyAddOld = app.joyAdd;
		app.joyOld = key;
	}
	
	/**
	 * @brief バック・メニューキーのイベント
	 */
	public void onKeyEventBack(int mode){

		int ret = 0;

		if(gameLibWork.menu_return[0] == 1){
			backKeyTrg |= _KEY_DIR_SOFT1;
			ret = 1;
		}else if(gameLibWork.menu_return[1] == 1){
			backKeyTrg |= 512;
			ret = 1;
		}else if(gameLibWork.dialogFlg != 0 || gameLibWork.ret_sel_flg != 0){
			backKeyTrg |= _KEY_DIR_SELECT;
			ret = 1;
		}else if(backKeyChk != 0){
			backKeyTrg |= backKeyChk;
			backKeyChk = 0;
			ret = 1;
		}else if(mode == 0){
			int skip = 0;

			if(twitter_req_stat != 0){
				backKeyTrg |= _KEY_DIR_SOFT1;
				skip = 1;
			}
			if(skip == 0){
				if(gameLibWork.game_end_flg == 0 && back_enable_flg != 0){
					gameLibWork.game_end_flg = 1;
					gameLibWork.joy_wait = 3;
				}else if(gameLibWork.game_end_flg > 2 && gameLibWork.game_end_flg != 5){
					gameLibWork.game_end_flg = 4;
					if(gameLibWork.gamPha == 7){
						sys_key_work_init();
						check_dem_key_csr_pos_set( gameLibWork.selNum, -1 );
					}
				}
			}
		}
		backKeyPadFlg = 1;
	}

	public void	onKeyEventMenu(){
		if(shared_data.menuKeyChk != 0){
			menuKeyTrg |= shared_data.menuKeyChk;
			shared_data.menuKeyChk = 0;
		}
	}

	/**
	 * @brief ドラッグエリアの初期化
	 */
	public void drag_area_init(){
		for(int i = 0;i < 3;i++){
			drag_set_flg[i] = 0;
			drag_reset_flg[i] = 0;

			drag_start_x[i] = drag_start_y[i] = -1;
			drag_end_x[i] = drag_end_y[i] = -1;

			drag_idx[i] = -1;
			drag_mode[i] = 0;
			drag_time[i] = 0;
			drag_key_area_max[i] = 0;

			drag_wait[i] = 5;

			drag_sub_dist_x[i] = 0;
			drag_sub_dist_y[i] = 0;
		}
	}
	/**
	 * @brief ドラッグエリアのリセット
	 */
	public void drag_area_reset(){
		for(int i = 0;i < 3;i++){
			drag_reset_flg[i] = 1;
		}
	}
	/**
	 * @brief ドラッグエリアのクリア
	 */
	public void drag_area_clr(){
		for(int i = 0;i < 3;i++){
			if(drag_set_flg[i] == 1 && drag_reset_flg[i] == 1){
				drag_set_flg[i] = 0;
				
				drag_start_x[i] = drag_start_y[i] = -1;
				drag_end_x[i] = drag_end_y[i] = -1;
				
				drag_idx[i] = -1;
				drag_mode[i] = 0;
				drag_time[i] = 0;
				drag_key_area_max[i] = 0;
				
				drag_wait[i] = 5;

				drag_sub_dist_x[i] = 0;
				drag_sub_dist_y[i] = 0;
				
			}
		}
	}

	/**
	 * @brief ドラッグでのオブジェクトｘｙ取得前のウエイトセット
	 */
	public void drag_ctrl_wait_set(int drag_id, int wait){
		drag_wait[drag_id] = wait;
	}
	/**
	 * @brief ドラッグでのオブジェクトｘｙ取得
	 */
	public void drag_ctrl_start_pos_set(int drag_id, int ofx, int ofy){
		if(drag_start_x[drag_id] != -1){
			int i;
			int drag_area_chk_x = drag_area_x[drag_id];
			int drag_area_chk_y = drag_area_y[drag_id];
			int drag_area_chk_w = drag_area_wh[drag_id];
			int drag_area_chk_h = drag_area_ht[drag_id];
			for(i = 0;i < 3;i++){
				if(touch_pos_x[i] == -1){ continue; }
				if(last_touch_pos_x[i] != -1){ continue; }
				if(drag_idx[drag_id] == -1){ continue; }
				if(drag_idx[drag_id] != i){ continue; }
				// 範囲外
				if(touch_pos_x[i] <= drag_area_chk_x){ continue; }
				if(touch_pos_x[i] >= drag_area_chk_x + drag_area_chk_w){ continue; }
				if(touch_pos_y[i] <= drag_area_chk_y){ continue; }
				if(touch_pos_y[i] >= drag_area_chk_y + drag_area_chk_h){ continue; }
				break;
			}
			if(i < 3){
				drag_start_x[drag_id] = touch_pos_x[i] + ofx;
				drag_start_y[drag_id] = touch_pos_y[i] + ofy;
				drag_sub_dist_x[drag_id] = 0;
				drag_sub_dist_y[drag_id] = 0;
				if(ofx != 0 || ofy != 0){
					if(get_distance( drag_start_x[drag_id], drag_start_y[drag_id], 
					                 touch_pos_x[i], touch_pos_y[i]) >= 5){
						drag_mode[drag_id] = 1;
						drag_sub_dist_x[drag_id] = ofx;
						if(drag_sub_dist_x[drag_id] < 0){
							drag_sub_dist_x[drag_id] *= -1;
						}
						drag_sub_dist_y[drag_id] = ofy;
						if(drag_sub_dist_y[drag_id] < 0){
							drag_sub_dist_y[drag_id] *= -1;
						}
					}
				}
			}
		}
	}

	/**
	 * @brief ドラッグエリア設定
	 */
	public void drag_area_set(int drag_id, 
	                             int x, int y, int wh, int ht,
	                             int key_area_ofx,int key_area_ofy,int key_area_max,int key_area_xlen,
	                             int key_area_width,int key_area_height,int key_area_addx,int key_area_addy)
	{
		drag_area_set_sub( drag_id, 
		                 x,y,wh,ht, x,y,wh,ht, 
		                 key_area_ofx, key_area_ofy, key_area_max, key_area_xlen,
		                 key_area_width, key_area_height, key_area_addx, key_area_addy);
		
	}
	/**
	 * @brief ドラッグエリア設定
	 */
	public void drag_area_set_sub(int drag_id, 
	                              int x, int y, int wh, int ht,
	                              int x2, int y2, int wh2, int ht2,
	                              int key_area_ofx,int key_area_ofy,int key_area_max,int key_area_xlen,
	                              int key_area_width,int key_area_height,int key_area_addx,int key_area_addy)
	{

		drag_set_flg[drag_id] = 1;
		drag_reset_flg[drag_id] = 0;
		
		drag_area_x[drag_id] = x + screen_ofx;
		drag_area_y[drag_id] = y + screen_ofy;
		drag_area_wh[drag_id] = wh;
		drag_area_ht[drag_id] = ht;

		drag_area_x2[drag_id] = x2 + screen_ofx;
		drag_area_y2[drag_id] = y2 + screen_ofy;
		drag_area_wh2[drag_id] = wh2;
		drag_area_ht2[drag_id] = ht2;

		drag_key_area_max[drag_id] = key_area_max;
		drag_key_area_xlen[drag_id] = key_area_xlen;
		drag_key_area_addx[drag_id] = key_area_addx;
		drag_key_area_addy[drag_id] = key_area_addy;

		drag_key_area_width[drag_id] = key_area_width;
		drag_key_area_height[drag_id] = key_area_height;
		drag_key_area_ofx[drag_id] = key_area_ofx;
		drag_key_area_ofy[drag_id] = key_area_ofy;
		
	}
	
	/**
	 * @brief 1フレームのキー入力
	 * Reads touch and keys (key_ctrl), then the pad and iCade grid (icade_key_ctrl), then makes
	 * joyCnt, the held-key repeat mask menus move their cursors by: a key's bit is set on the
	 * frame it goes down, then after 8 frames held every 4th frame, the same pace as the pad
	 * cursor repeat. _joyCnterOld[0] keeps last frame's held keys, [1] how long they have been held.
	 */
	private void key_proc(GameLib app){
		long held;
		key_ctrl();
		icade_key_ctrl();
		held = app.joy;
		if((held & ~app._joyCnterOld[0]) != 0 || held == 0){
			app.joyCnt = held & ~app._joyCnterOld[0];
			app._joyCnterOld[1] = 0;
		}else{
			app._joyCnterOld[1]++;
			app.joyCnt = 0;
			if(app._joyCnterOld[1] >= 8 && (app._joyCnterOld[1] - 8) % 4 == 0){
				app.joyCnt = held;
			}
		}
		app._joyCnterOld[0] = held;
	}

	/**
	 * @brief タッチ位置クリア
	 * Forgets every touch point and release point, so a tap made before the pad position changed
	 * no longer steers the player.
	 */
	private void touch_pos_clr(){
		for(int i = 0;i < 3;i++){
			touch_pos_x[i] = touch_pos_y[i] = -1;
			last_touch_pos_x[i] = last_touch_pos_y[i] = -1;
		}
	}
	
}
