/*
 * Supplies script and battle helpers for gameSystem. Message-wait conditions are queued by
 * setParaMessageGameWait, checked in procMessageGameWait and cleared by exitMessageGameWait, all
 * through shared fields. Integer fixed-point routines turn point pairs into directions from 0 to
 * 4095, distances and rotated sprite corners. Battle effects go into a 200-slot buffer through
 * effect_request, effect_request2 or the animation-link tables. draw_req_effect spawns them as
 * particles once their wait runs out, and efe_control or efe_kill frees them. The 2D drawing
 * wrappers apply the same doubling and screen offset before passing the call on to the lower
 * drawing calls.
 */
using UnityEngine;
using System;

public partial class gameSystem
{
	private const long	BFIXED = _KEY_DIR_SC_UP;	// fix_div scales up by the same factor
	public const long	_KEY_DIR_2							= 1L << KEY_DIR_2;
	private bool	actMessageGameWait;
	private int[][]	anime_link_tbl						= {};
	private int[][]	anime_link_tbl2						= {};
	private float[,]	btl_mon_pos_dat						= { {-2f, 0f, -1.5f, 0f, 90f, 0f}, {-3.5f, 0f, -1.5f, 0f, 90f, 0f}, {-5f, 0f, -1.5f, 0f, 90f, 0f}, {-2f, 0f, 0f, 0f, 90f, 0f}, {-3.5f, 0f, 0f, 0f, 90f, 0f}, {-5f, 0f, 0f, 0f, 90f, 0f}, {-2f, 0f, 1.5f, 0f, 90f, 0f}, {-3.5f, 0f, 1.5f, 0f, 90f, 0f}, {-5f, 0f, 1.5f, 0f, 90f, 0f} };	// placeholder: enemy areas 0-8 (3x3 grid) at normal size; x, y, z, rotation x, y, z
	private sbyte[]	efe_buff_data_act_mode				= new sbyte[200];
	private short[]	efe_buff_data_efe_file_no			= new short[200];
	private short[]	efe_buff_data_mk_wait				= new short[200];
	private int[]	efe_buff_data_mode					= new int[200];
	private float[]	efe_buff_data_size					= new float[200];
	private Vector3[]	efe_buff_hatudou_pos					= new Vector3[200];
	private Vector3[]	efe_buff_target_pos					= new Vector3[200];
	private int	efe_cam_idx;
	private bool	efe_cam_idx_off_flg;
	private int	efe_cam_time;
	private bool	isHideWindowMessageGameWait;
	private ItemTbxPicChangeTbl[]	itemTbxPicChangeTbl					= {};
	private MessageGameWaitPara[]	messageGameWaitPara					= new MessageGameWaitPara[2];
	private int	messageGameWaitParaCnt;
	private int[][]	mov_efe_tbl							= {};
	private GameObject	now_act_ply_obj2;
	public byte	now_act_ply_obj_idx;
	private byte	now_act_ply_obj_idx2;
	private Vector3	now_act_ply_pos2;
	private string	now_ply_motion_name2;
	private int	req_efe_idx2;
	private int	search_fixpi = 0x3243;	// fixed-point π, as _atan2's fix_pi
	private int[]	sin90_tbl							= System.Linq.Enumerable.ToArray(System.Linq.Enumerable.Select(System.Linq.Enumerable.Range(0, 91), i => (int)System.Math.Round(System.Math.Sin(i * System.Math.PI / 180) * 65536)));	// the sine of 0 to 90 degrees, 1.0 = 65536 (mulFX)
//-------------------------------------------------------------------------//
// アイテム画像用TBXスクリプト.
	private ItemTbxPicChangeTbl getClassItemTbxPicChangeTbl( GameLib app, int num )
	{
		// Rebases num by app.tboxIdx to index itemNumTbxTbl, then returns the first table row
		// whose item range holds that item number, or null when no row does.
		ItemTbxPicChangeTbl ret = null;
		num -= app.tboxIdx;

		int i;
		int itemNum = itemNumTbxTbl[ num ];			// 計算結果として比較するアイテム番号.
		for( i = 0 ; i < itemTbxPicChangeTbl.Length ; i++ )
		{
			// 現在対象としているデータ内の1アイテム要素を比較して
			// itemNumの番号がこのリストにあれば[その要素]を返す.
			bool findFlg = false;
			ItemTbxPicChangeTbl tblItem = itemTbxPicChangeTbl[ i ];
			// An itemEd of zero marks a single item; otherwise the range is half-open, so a row
			// with itemSt 100 and itemEd 110 matches items 100 to 109 but not 110.
			if( tblItem.itemEd == 0 )
			{
				// 単発アイテム（1要素につき1回のチェックでOK）.
				if( itemNum == tblItem.itemSt )
				{
					findFlg = true;
				}
			}
			else if( ( itemNum >= tblItem.itemSt ) && ( itemNum <  tblItem.itemEd ) )
			{
				// 複数アイテム（1要素につき2回のチェック）.
				findFlg = true;
			}

			// Rows are scanned in order and the first hit wins, so a later row that overlaps an
			// earlier one is never reached for the shared items.
			if( findFlg )
			{
				ret = tblItem;
				break;
			}
		}

		return( ret );
	}

	/// <summary>
	/// Runs the five script-state initialisers in sequence; initMessageGameWait here also creates
	/// the two condition slots that setParaMessageGameWait writes into.
	/// </summary>
	private void initScrSub( GameLib app )							// スクリプト初期化.
	{
		initSetumeiWinCtrl( app );			// 解説ウィンドウ管理情報初期化.
		initBustupPosition( app );			// ブストップキャラ位置 初期化.
		initHideScrWindow();				// スクリプトウィンドウ隠し情報初期化.
		initTbxPicChange( app );			// *.tbxファイルでのアイテム情報変更スクリプト初期化.
		initMessageGameWait( app );			// ゲーム中断メッセージ管理情報初期化.
	}

	/// <summary>
	/// Turns any parse failure (null, empty, non-numeric or out-of-range text) into 0, so callers
	/// cannot tell a bad string from a real zero.
	/// </summary>
	private int int_Parse( string numStr )
	{
		int num = 0;
		try {
			num = int.Parse( numStr );
		} catch( Exception e ) {
			num = 0;
		}
		return( num );
	}

	/// <summary>
	/// Scans bytes forward from scrIdx until it reads code, and returns the index just after that
	/// byte because of the post-increment; reading 254 first stops the scan and returns -1.
	/// </summary>
	private int getIdxScrCode( GameLib app, int scrIdx, int code )
	{
		while( true ) {
			// *.pacファイルの中からコード番号を取得する.
			int type = get_byte_code( app, scrIdx++ );
			if( type == code ) {
				break;
			}
			if( type == 254 ) {
				scrIdx = -1;
				break;
			}
		}
		return( scrIdx );
	}

	/// <summary>
	/// Creates the two condition slots only once; later calls just reset the count and both flags,
	/// so the slots are reused between messages.
	/// </summary>
	private void initMessageGameWait( GameLib app )
	{
		for( int i = 0 ; i < 2 ; i++ ) {
			if( messageGameWaitPara[ i ] == null ) {
				messageGameWaitPara[ i ] = new MessageGameWaitPara( string.Empty, 0, 0 );
			}
		}
		messageGameWaitParaCnt = 0;
		actMessageGameWait = false;
		isHideWindowMessageGameWait = false;
	}

	/// <summary>
	/// A condition command starts a new slot holding the command and its index, "WIN" with 0 hides
	/// the window and any other value shows it, and any other command fills the value of the latest
	/// slot, so it must follow a condition command: FEQ 12 followed by a value of 3 queues
	/// "scr_flg[12] equals 3".
	/// </summary>
	private void setParaMessageGameWait( GameLib app, string cmd, int dat )
	{
		if( ( ( cmd == "FON" ) ) ||
			( ( cmd == "FOF" ) ) ||
			( ( cmd == "FEQ" ) ) ||
			( ( cmd == "FDE" ) ) ||
			( ( cmd == "FSE" ) ) ||
			( ( cmd == "HEQ" ) ) ||
			( ( cmd == "HNE" ) ) ||
			( ( cmd == "HDE" ) ) ||
			( ( cmd == "HSE" ) ) )
		{
			// Only two slots exist, so at most two conditions can be queued before the next
			// initMessageGameWait.
			int nidx = messageGameWaitParaCnt;
			messageGameWaitPara[ nidx ].cmd = cmd;
			messageGameWaitPara[ nidx ].idx = dat;
			messageGameWaitParaCnt++;
		} else if( cmd == "WIN" ) {
			isHideWindowMessageGameWait = ( dat == 0 );
		} else {
			int nidx = messageGameWaitParaCnt - 1;
			messageGameWaitPara[ nidx ].dat = dat;
		}
	}

	/// <summary>
	/// Marks the wait as active, then ANDs every queued condition; the loop keeps going after a
	/// failure, any failure writes 1 to app.scr_hensu[276], and full success leaves that entry
	/// unchanged.
	/// </summary>
	private void procMessageGameWait( GameLib app )
	{
		actMessageGameWait = true;
		int i;
		string ec;
		int ei;
		int ed;

		bool okFlg = true;		// 成功のときtrue

		for( i = 0 ; i < messageGameWaitParaCnt ; i++ ) {
			ec = messageGameWaitPara[ i ].cmd;	// 命令.
			ei = messageGameWaitPara[ i ].idx;	// 変数番号.
			ed = messageGameWaitPara[ i ].dat;	// 値.

			if( checkScrFlgScrHensu( app, ec, ei, ed ) == false ) {
				okFlg = false;
			}
		}

		if( !okFlg ) {
			app.scr_hensu[ 276 ] = 1;
		}
	}

	/// <summary>
	/// Acts only after procMessageGameWait has run: unless the window was hidden it sets bit 8 in
	/// app.cptDrw, then clears the queue and flags for the next message.
	/// </summary>
	private void exitMessageGameWait( GameLib app )
	{
		if( actMessageGameWait ) {
			if( isHideWindowMessageGameWait == false ) {
				app.cptDrw |= 8;			// メッセージウィンドウ表示解除.
			}
			initMessageGameWait( app );
		}
	}

	/// <summary>
	/// Reports the WIN setting only while a wait is active, so a flag set during setup reads as
	/// false until procMessageGameWait runs.
	/// </summary>
	private bool isHideMessageWindow( GameLib app )
	{
		bool ret = false;
		if( actMessageGameWait ) {
			ret = isHideWindowMessageGameWait;
		}
		return( ret );
	}

	/// <summary>
	/// Returns true unless the named test fails, so an unknown command always passes; FON and FOF
	/// look only at bit 0, the other F tests compare the whole flag value, and the H tests compare
	/// dat against hensu_chk_data_get, which is itself given dat.
	/// </summary>
	private bool checkScrFlgScrHensu( GameLib app, string cmd, int idx, int dat )
	{
		bool ret = true;
		if( cmd == "FON" ) {			// 指定のスクリプトフラグ番号のbit0が立っているとき(ON).
			 if( ( app.scr_flg[ idx ] & 0x01 ) == 0 ) ret = false;
		}
		else if( cmd == "FOF" ) {		// 指定のスクリプトフラグ番号のbit0が降りているとき(OFF).
			 if( ( app.scr_flg[ idx ] & 0x01 ) != 0 ) ret = false;
		}
		else if( cmd == "FEQ" ) {		// 指定のスクリプトフラグ番号が指定の値のとき(equal).
			if( app.scr_flg[ idx ] != dat ) ret = false;
		}
		else if( cmd == "FDE" ) {		// 指定のスクリプトフラグ番号が指定の値以上のとき(dain greater equal).
			if( app.scr_flg[ idx ] < dat ) ret = false;
		}
		else if( cmd == "FSE" ) {		// 指定のスクリプトフラグ番号が指定の値以下のとき(smaller equal).
			if( app.scr_flg[ idx ] > dat ) ret = false;
		}
		else if( cmd == "HEQ" ) {		// 指定のScrHensu番号が指定の値のとき(equal).
			if( hensu_chk_data_get( app, idx, dat ) != dat ) ret = false;
		}
		else if( cmd == "HNE" ) {		// 指定のScrHensu番号が指定の値でないとき(not equal).
			if( hensu_chk_data_get( app, idx, dat ) == dat ) ret = false;
		}
		else if( cmd == "HDE" ) {		// 指定のScrHensu番号が指定の値以上のとき(dain greater equal).
			if( hensu_chk_data_get( app, idx, dat ) < dat ) ret = false;
		}
		else if( cmd == "HSE" ) {		// 指定のScrHensu番号が指定の値以下のとき(smaller equal).
			if( hensu_chk_data_get( app, idx, dat ) > dat ) ret = false;
		}

		return( ret );
	}
//-------------------------------------------------------------------------//
	public int fix_div(int x,int y)
	{
		// Scales x up by _KEY_DIR_SC_UP before dividing so the quotient keeps its fraction bits; y
		// must be nonzero.
		return((int)(( x * _KEY_DIR_SC_UP ) / y));
	}
	public int fix_mul(int x,int y)
	{
		// Widens to long before multiplying so the full product survives, then divides by BFIXED
		// to return to the fixed-point scale.
		return((int)((long)x * y / BFIXED));
	}
	/// <summary>
	/// Approximates the arctangent with a three-level continued fraction; inputs beyond plus or
	/// minus ft are inverted first, and the result is folded back with atan(x) = ±pi/2 - atan(1/x).
	/// </summary>
	public int _atan(int x)
	{
		int i,sc;
		int fix_pi = 0x3243;

		int ft = (1 << KEY_DIR_SC_UP);
		
		if(x >  ft) 
		{ 
			sc = 1;
			x = fix_div(ft,x);
		}
		else if(x < -ft) 
		{ 
			sc =  -1; 
			x = fix_div(ft,x);
		}
		else
		{ 
			sc = 0;
		}

		int sum = 0;
		
		// Builds the fraction from the innermost level outward for i = 3, 2, 1: each level is
		// i·i·x·x over (2·i + ft + the previous level), and the final result divides x by ft +
		// sum.
		for(i=3;i>=1;i--)
		{
			int kake1 = fix_mul(i << KEY_DIR_SC_UP, i << KEY_DIR_SC_UP );
			kake1 = fix_mul( kake1 , x );
			kake1 = fix_mul( kake1 , x );
			
			int kake2 = fix_mul(( 2 << KEY_DIR_SC_UP ),i << KEY_DIR_SC_UP ) + ft + sum;
			
			sum = fix_div(kake1,kake2);
		}
		
		if(sc > 0)
		{
			// sc keeps the sign of the original input, so an inverted result is moved back next to
			// plus or minus half of fix_pi.
			return fix_div(fix_pi,(2 << KEY_DIR_SC_UP)) - fix_div(x,(ft + sum));
		}
		    
		else if(sc < 0)
		{
			return -fix_div(fix_pi,( 2 << KEY_DIR_SC_UP )) - fix_div(x,(ft + sum));
		}
		
		return fix_div(x, (ft + sum));
	}

	/// <summary>
	/// Returns an angle in (-fix_pi, fix_pi] by quadrant: the axes are handled directly, y = 0 with
	/// positive x falls through to 0, and otherwise _atan of y/x is shifted by fix_pi when x is
	/// negative, so y = 5, x = -5 adds fix_pi to _atan of a negative ratio.
	/// </summary>
	public int _atan2(int y,int x)
	{
		int ans = 0;
		int fix_pi = 0x3243;
		
		if(x == 0 && y == 0) { ans = 0; } 
		else
		{
		    if(x == 0)
		    {
		        if(y > 0)      
		        {
		        	ans = fix_pi / 2;
		        }
		        else            
		        {
		        	ans = -fix_pi / 2;
		        }
			}
			else if(y == 0 && x < 0) { ans = fix_pi; }
		    else
		    {
				int g = fix_div(y,x);
				
				if(y > 0 && x > 0)      { ans = _atan(g); }
				else if(y > 0 && x < 0) { ans = _atan(g) + fix_pi; }
				else if(y < 0 && x < 0) { ans = -( _atan(-g) + fix_pi ); }
				else                    { ans = -_atan(-g); }
		    }
		}
		
		return ans;
	}		// _atan2.

	/// <summary>
	/// Turns the direction from (x1, y1) to (x2, y2) into 4096 steps per turn: the signed angle is
	/// moved into 0 to 2·search_fixpi, divided by a rounded step width and clamped to 0..4095.
	/// </summary>
	public int search_deg4096(int x1,int y1,int x2,int y2)
	{
		int i_rad;
		int i_deg;
		int __one;
		int i_fixpi;

		__one   = 100;		// とりあえず 100 で作る
		
		i_fixpi = search_fixpi;
		// i_deg is the width of one step scaled by __one (100), which keeps two extra decimal
		// digits for the rounding division below.
		i_deg   = (((i_fixpi * __one) / 128  /KEY_DIR_2 ));
			
		// Both differences are multiplied by 10 before the angle is taken; equal points give angle
		// 0.
		i_rad   = _atan2((y2-y1)*10,(x2-x1)*10);
			
		if(i_rad < 0)
		{
			i_rad = i_fixpi * 2 + i_rad;
		}
			
		// Adding half a step before dividing rounds to the nearest step; an angle just under a
		// full turn can round up to 4096, which the clamp folds to 4095.
		i_rad= (i_rad * __one + i_deg/2) / i_deg;

		if( i_rad >= 4096 )
		{
			i_rad = 4095;
		}
		
		return i_rad;
	}
	/// <summary>
	/// Sums the squared differences and takes get_sqrt, so (0,0) to (3,4) gives 5.
	/// </summary>
	public int get_distance(int x1,int y1,int x2,int y2)
	{
		int ans;

		ans = (int)( ( x1 - x2 ) * ( x1 - x2 ) + ( y1 - y2 ) * ( y1 - y2 ) );
		ans = get_sqrt( ans );

		return ans;
	}
	/// <summary>
	/// Repeats r = (a / r + r) / 2, starting from r itself with a = r - 1, while the estimate keeps
	/// falling, and returns the first estimate that does not fall; inputs of 1 or less are returned
	/// unchanged. For 25 the estimates are 12, 7, 5, 4 and then 5, which stops the loop and is
	/// returned.
	/// </summary>
	public int get_sqrt(long r)
	{
		long t;
		long a;

		a = r - 1;

		if( a > 0 )
		{
			do
			{
				t  = r;
				r  = ( ( a / r ) + r ) / 2;
			}while( t > r );
		}
		
		return (int)r;
	}
	/// <summary>
	/// Clears the six per-fighter position arrays for all 12 slots.
	/// </summary>
	private void btl_chr_work_init()
	{
		int i;
		
		for(i=0;i<12;i++)
		{
			gameLibWork.btl_chr_pos[i] = 0;
			gameLibWork.btl_chr_down_x[i] = 0;
			gameLibWork.btl_chr_down_y[i] = 0;
			gameLibWork.btl_chr_top_y[i] = 0;
			gameLibWork.btl_chr_cen_x[i] = 0;
			gameLibWork.btl_chr_cen_y[i] = 0;
		}
	}

	private void i3d_flush(GameLib app)
	{
	}

	/// <summary>
	/// Only player-side indices whose btl_chr_pos is 2 get x shifted by 43; every other index
	/// passes through unchanged, as all values do in pos_y_get.
	/// </summary>
	private int pos_x_get(int idx,int x)
	{
		if( idx < gameLibWork.btl_ply_max && gameLibWork.btl_chr_pos[idx] == 2 )
		{
			x += 43;
		}
		return x;
	}

	private int pos_y_get(int idx,int y)
	{
		return y;
	}

	/// <summary>
	/// A speed of 0 is stored as 1, so btl_scr_ofs_spd is never zero after this call.
	/// </summary>
	private void camera_ofs_set(int ofs_x,int spd)
	{
		shared_data.btl_scr_ofs_x_sub = ofs_x;
		shared_data.btl_scr_ofs_spd = spd;
		if( shared_data.btl_scr_ofs_spd == 0 )
		{
			shared_data.btl_scr_ofs_spd = 1;
		}
	}

	/// <summary>
	/// efe_no of -1 marks the slot free and file_no of -1 marks it as not waiting to be spawned;
	/// size goes back to 1.
	/// </summary>
	private void efe_init(int buff_no)
	{
		shared_data.efe_buff_data_efe_no[buff_no] = -1;
		shared_data.efe_buff_data_x[buff_no] = 0;
		shared_data.efe_buff_data_y[buff_no] = 0;
		shared_data.efe_buff_data_z[buff_no] = 0;
		efe_buff_data_mode[buff_no] = 0;
		efe_buff_data_act_mode[buff_no] = 0;
		efe_buff_data_efe_file_no[buff_no] = -1;
		efe_buff_data_size[buff_no] = 1f;
	}

	/// <summary>
	/// Frees all 200 slots and sets the request count and search start back to 0.
	/// </summary>
	private void efe_all_reset(int bmp_st,int cut_st)
	{
		for(int i=0;i<200;i++)
		{
			efe_init(i);
		}
		shared_data.effect_req_cnt = 0;
		shared_data.efe_req_idx_start = 0;
	}

	private void effect_req_cnt_reset()
	{
		shared_data.effect_req_cnt = 0;
	}

	/// <summary>
	/// Takes the first free slot at or after efe_req_idx_start, fills it and returns its index, or
	/// returns -1 when every slot from there to 199 is in use; the start index is reset to 0 on
	/// entry, so it applies to this call only.
	/// </summary>
	private int efe_req(int efe_file_no,int efe_no,int x,int y,int z,int mode,int wait,int pal,float size,Vector3 tag,Vector3 tag2)
	{
		int i;
		int start_idx = shared_data.efe_req_idx_start;
		shared_data.efe_req_idx_start = 0;

		for(i=start_idx;i<200;i++)
		{
			if( shared_data.efe_buff_data_efe_no[i] == -1 )
			{
				efe_init(i);
				shared_data.efe_buff_data_efe_no[i] = (short)efe_no;
				shared_data.efe_buff_data_x[i] = (short)x;
				shared_data.efe_buff_data_y[i] = (short)y;
				shared_data.efe_buff_data_z[i] = (short)z;
				efe_buff_data_mode[i] = (sbyte)mode;
				efe_buff_data_efe_file_no[i] = (short)efe_file_no;
				efe_buff_data_mk_wait[i] = (short)wait;
				efe_buff_hatudou_pos[i] = tag;
				efe_buff_target_pos[i] = tag2;
				efe_buff_data_size[i] = size;
				efe_buff_data_act_mode[i] = (sbyte)pal;
				shared_data.efe_buff_data_flg[i] = 0;
				shared_data.effect_req_cnt++;

				// Only ids below 5000 add to req_efe_idx, the counter efe_control checks before it
				// frees slots.
				if( efe_no < 5000 )
				{
					req_efe_idx++;
				}
				return i;
			}
		}
		return -1;
	}

	/// <summary>
	/// A buff_no of -1 (a failed efe_req result) is ignored, and the request count never goes below
	/// 0.
	/// </summary>
	private void efe_kill(int buff_no)
	{
		if( buff_no != -1 )
		{
			efe_init(buff_no);
			if( shared_data.effect_req_cnt > 0 )
			{
				shared_data.effect_req_cnt--;
			}
		}
	}

	/// <summary>
	/// While req_efe_idx is not positive, each live slot is freed unless req_efe_idx2 is positive;
	/// in that case the slot is kept and battle_efe_idx is set to -1. While req_efe_idx is
	/// positive, now_effect_draw_flg reports that effects are still showing.
	/// </summary>
	private void efe_control()
	{
		shared_data.now_effect_draw_flg = 0;
		shared_data.efe_chr_draw_flg = 0;

		for(int i=0;i<200;i++)
		{
			if( shared_data.efe_buff_data_efe_no[i] != -1 )
			{
				if( req_efe_idx <= 0 )
				{
					if( req_efe_idx2 > 0 )
					{
						Glb.Wk.game_system.gameLibWork.battle_efe_idx = -1;
					}
					else
					{
						efe_kill(i);
						req_efe_idx2 = 0;
					}
					// req_efe_idx is forced to 0 here, so a negative count left by effect_request2
					// does not carry into later passes.
					req_efe_idx = 0;
				}
				else
				{
					shared_data.now_effect_draw_flg = 1;
				}
			}
		}
	}

	// スプライトの回転を求める
	private void spr_rotate( int rt ,int cx,int cy, int[] pos )
	{
		int i_cos;
		int i_sin;
		
		int cen_x_hasu;
		int cen_y_hasu;
	
		// Folds rt into 0..359, then negates it so the turn runs opposite to spr_rotate2;
		// sin_get's single wrap brings the negative angle back into range.
		for(;rt >= ( 360 );rt -= ( 360 )) {}
		for(;rt < ( 0 );rt += ( 360 )) {} 
			
		rt = -rt;
		
		i_sin = sin_get(rt);
		i_cos = cos_get(rt);
	
		// 仮に使用？？
		cen_x_hasu = pos[0] - cx;
		cen_y_hasu = pos[1] - cy;
		
		// Rotates pos about (cx, cy) in place, and divides each sine or cosine product by
		// _KEY_DIR_2 separately, so each term is truncated toward zero before the sum.
		pos[0] =( int )( cen_x_hasu * i_cos / ( _KEY_DIR_2 ) - cen_y_hasu * i_sin / ( _KEY_DIR_2 ) + cx );
		pos[1] =( int )( cen_x_hasu * i_sin / ( _KEY_DIR_2 ) + cen_y_hasu * i_cos / ( _KEY_DIR_2 ) + cy );
	}
	
	// スプライトの回転を求める
	private void spr_rotate2( int rt ,int cx,int cy, int[] pos )
	{
		int i_cos;
		int i_sin;
		
		int cen_x_hasu;
		int cen_y_hasu;
		
		// rt is used as given, so it must stay within one turn either side (-360 to 719) for
		// sin_get and cos_get to index the table.
		i_sin = sin_get(rt);
		i_cos = cos_get(rt);		
		
		cen_x_hasu = pos[0] - cx;
		cen_y_hasu = pos[1] - cy;
		
		pos[0] =( int )( cen_x_hasu * i_cos / ( _KEY_DIR_2 ) - cen_y_hasu * i_sin / ( _KEY_DIR_2 ) + cx );
		pos[1] =( int )( cen_x_hasu * i_sin / ( _KEY_DIR_2 ) + cen_y_hasu * i_cos / ( _KEY_DIR_2 ) + cy );
	}
	
	// 単発エフェクト
	private int effect_request2(int efe_no,int x,int y,int z,int mode,int wait,float size,Vector3 tag,Vector3 tag2)
	{
		int idx;
		idx = effect_request_sub( efe_no,x,y,z,mode,wait, size, 0, tag, tag2);
		// Moves one count from req_efe_idx to req_efe_idx2, so efe_control keeps the slots of this
		// single-shot effect while req_efe_idx2 stays positive.
		req_efe_idx--;		
		req_efe_idx2++;		
		return idx;
	}

	private int effect_request(int efe_no,int x,int y,int z,int mode,int wait,float size,Vector3 tag, Vector3 tag2)
	{
		return effect_request_sub( efe_no,x,y,z,mode,wait, size, 0, tag, tag2);
	}
	
	
	private int effect_request_sub(int efe_no,int x,int y,int z,int mode,int wait,float size,int act_mode,Vector3 tag, Vector3 tag2)
	{
		// Resets the effect camera fields and effect_data_num on every request; ids from 5100 up
		// are expanded through the animation-link tables, and lower ids take one buffer slot with
		// file number 0.
		efe_cam_idx = -1;
		efe_cam_time = 2;
		efe_cam_idx_off_flg = false;
		
		shared_data.effect_data_num = 0;
					
		if(efe_no >= 5100)
		{
			if(act_mode != 0)
			{				
				return ani_link_req2( efe_no, x, y, z, mode, wait ,size, tag, tag2);
			}
			return ani_link_req( efe_no ,x ,y ,z, mode, wait, size, tag, tag2);
		}
		
		shared_data.effect_data_num++;
		return efe_req( 0, efe_no, x, y, z, mode, wait, 0, size, tag, tag2);
	}

	private void draw_req_effect(int mode,int z_mode)
	{
		int i;
		bool chk;
		
    	byte save_ply_obj_idx;
    	GameObject save_ply_obj;
    	string save_motion_name;
    	Vector3 save_act_ply_pos;

		// Saves the current actor fields, because slots with a nonzero act mode switch to the
		// second actor set while spawning and restore these values right after.
		save_ply_obj_idx = now_act_ply_obj_idx;
		save_ply_obj     = now_act_ply_obj;
		save_motion_name = now_ply_motion_name;
		save_act_ply_pos = now_act_ply_pos;

		// Occlusion culling on the gcam camera is off while either effect counter is nonzero and
		// back on otherwise.
		if( ( req_efe_idx != 0 )||( req_efe_idx2 != 0 ) )
		{
			gcam.GetComponent<Camera>().useOcclusionCulling = false;
		}
		else
		{
			gcam.GetComponent<Camera>().useOcclusionCulling = true;
		}
    	gameLibWork.efe_req_wait_chk = false;

		for(i=0;i<200;i++)
		{	
		    // A slot spawns only when it is live and still has a file number; setting file_no to
		    // -1 after spawning stops a second spawn, while the slot stays occupied until
		    // efe_kill.
		    if(( shared_data.efe_buff_data_efe_no[i] != -1)&&( efe_buff_data_efe_file_no[i] != -1))
			{
				// A positive wait counts down by one per call and sets efe_req_wait_chk; a zero or
				// negative wait spawns now, and its negated value divided by 100 becomes the
				// particle delay, so -50 becomes 0.5.
				if(efe_buff_data_mk_wait[i] <= 0)
				{
					if( efe_buff_data_act_mode[ i ] != 0 )
					{
						now_act_ply_obj_idx = now_act_ply_obj_idx2;
						now_act_ply_obj		= now_act_ply_obj2;
						now_ply_motion_name = now_ply_motion_name2;
						now_act_ply_pos     = now_act_ply_pos2;
					}

					chk = true;
					// chk turns false when the fighter named by the 1-based mode still has a
					// nonzero btl_req_wait_time.
					if( 0 < efe_buff_data_mode[i] && gameLibWork.btl_req_wait_time[efe_buff_data_mode[i]-1] != 0 )			// フラグがたっているときは
					{
						chk = false;
					}

					// Player-side modes (1 to btl_ply_max) get rotation 0 and rate -1; mode 0 and
					// other sides get 180 and 1. Positions are stored in hundredths and divided
					// back by 100f.
					if( ( efe_buff_data_mode[ i ] - 1) < gameLibWork.btl_ply_max && efe_buff_data_mode[ i ] != 0  )
					{
						efe_particle_set_sub(
					    	(int)shared_data.efe_buff_data_efe_no[i],					// エフェクト番号.
							shared_data.efe_buff_data_x[i] / 100f,			// ｘ軸座標.
					    	shared_data.efe_buff_data_y[i] / 100f,			// ｙ軸座標.
					    	shared_data.efe_buff_data_z[i] / 100f,			// ｚ軸座標.
					    	 0,								// y方向へのローテーション.
					    	-1,								// エフェクトの加速、減速の割合.
					    	efe_buff_data_size[ i ],
					    	efe_buff_data_mk_wait[i] / -100f,			// 発生ウェイト.
					    	efe_buff_hatudou_pos[i],			// 発動位置.
					    	efe_buff_target_pos[i],				// 標的位置.
				    		string.Empty,											// 発生源となるオブジェクトの名前.
				    		efe_buff_data_mode[i],							// 表示モード.
				    		chk											// メインキャラの判定の受付フラグ.
					    );
					}
					else
					{
						efe_particle_set_sub(
					    	(int)shared_data.efe_buff_data_efe_no[i],					// エフェクト番号.
							shared_data.efe_buff_data_x[i] / 100f,			// ｘ軸座標.
					    	shared_data.efe_buff_data_y[i] / 100f,			// ｙ軸座標.
					    	shared_data.efe_buff_data_z[i] / 100f,			// ｚ軸座標.
					    	180,									// y方向へのローテーション.
					    	1,										// エフェクトの加速、減速の割合.
					    	efe_buff_data_size[ i ],
					    	efe_buff_data_mk_wait[i] / -100f,			// 発生ウェイト.
					    	efe_buff_hatudou_pos[i],			// 発動位置.
					    	efe_buff_target_pos[i],				// 標的位置.
				    		string.Empty,											// 発生源となるオブジェクトの名前.
				    		efe_buff_data_mode[i],							// 表示モード.
				    		chk											// メインキャラの判定の受付フラグ.
					    );
					}

					if( efe_buff_data_act_mode[ i ] != 0 )
					{
						now_act_ply_obj_idx = save_ply_obj_idx;
                    	now_act_ply_obj     = save_ply_obj;
                    	now_ply_motion_name = save_motion_name;
                    	now_act_ply_pos     = save_act_ply_pos;
					}

					efe_buff_data_efe_file_no[i] = -1;
				}
				else
				{
					efe_buff_data_mk_wait[i]--;
					gameLibWork.efe_req_wait_chk |= true;
				}
			}
		}
		shared_data.draw_counter = 0;

	}

	// エフェクト関係.
	private void effect_work_init()
	{
		efe_all_reset(0,0);
	}



	/// <summary>
	/// Records (no, wait) in the first free pair of the 17-pair table; when all pairs are used, the
	/// call does nothing.
	/// </summary>
	private void one_draw_efe_no_set(int no,int wait)
	{
		for(int i = 0;i < 17;i++)
		{
			if( shared_data.one_draw_efe_idx[( i * 2 )] == -1 )
			{
				shared_data.one_draw_efe_idx[( i * 2 )] = (short)no;
				shared_data.one_draw_efe_idx[( i * 2 ) + 1] = (short)wait;
				break;	
			}
		}
	}

	/// <summary>
	/// Returns 1 only when that exact (no, wait) pair was recorded, which lets once-only link
	/// entries be skipped on later requests.
	/// </summary>
	private int one_draw_efe_chk(int no,int wait)
	{
		int chk = 0;
		int i;
		
		for(i = 0;i < 17;i++)
		{
			if( shared_data.one_draw_efe_idx[( i * 2 )] == no &&
			    shared_data.one_draw_efe_idx[( i * 2 ) + 1] == wait )
			{
				chk = 1;
				break;	
			}
		}
		return chk;
	}

	/// <summary>
	/// tag is a 1-based fighter number, and 0 leaves epos unchanged; the first mov_efe_tbl row
	/// whose [0] matches efe_idx picks a placement in [1], and epos is overwritten in hundredths to
	/// match the buffer units.
	/// </summary>
	private void pos_mov_efe_chk(int efe_idx,int tag,int[] epos)
	{
		if(tag > 0)
		{
			tag--;

			int i, idx;
			int size = mov_efe_tbl.Length;
			for( i = 0 ; i < size ; ++i )
			{
				if(mov_efe_tbl[i][0] == efe_idx)
				{
    				if(mov_efe_tbl[i][1] == 0)
    				{
    					if(tag >= gameLibWork.btl_ply_max)
    					{
    						// For monsters, (area - 5) / 3 * 3 keeps the first entry of each group
    						// of three, so area 9 gives idx 3; placement 1 uses (area - 5) % 3
    						// instead, which gives 1 for area 9.
    						idx = (gameLibWork.btl_chr_area[tag] - 5) / 3 * 3;
    						epos[0] = (int)(btl_mon_pos_dat[idx,0] * 100);
    						epos[1] = (int)(btl_mon_pos_dat[idx,1] * 100);
    						epos[2] = (int)(btl_mon_pos_dat[idx,2] * 100);
    					}
    				}
    				else if(mov_efe_tbl[i][1] == 1)
    				{
    					if(tag >= gameLibWork.btl_ply_max)
    					{
    						idx = (gameLibWork.btl_chr_area[tag] - 5) % 3;
    						epos[0] = (int)(btl_mon_pos_dat[idx,0] * 100);
    						epos[1] = (int)(btl_mon_pos_dat[idx,1] * 100);
    						epos[2] = (int)(btl_mon_pos_dat[idx,2] * 100);
    					}
    					else
    					{
							// Players in placement 1 use their own btl_chr_pos_dat row rather than
							// the monster table.
							epos[0] = ( int )( gameLibWork.btl_chr_pos_dat[tag,0] * 100.0f );
							epos[1] = ( int )( gameLibWork.btl_chr_pos_dat[tag,1] * 100.0f );
							epos[2] = ( int )( gameLibWork.btl_chr_pos_dat[tag,2] * 100.0f );
    					}
    				}
    				else if(mov_efe_tbl[i][1] == 2)
    				{
    					epos[0] = -530;
    					epos[1] = 0;
    					epos[2] = 0;
    				}
    				else if(mov_efe_tbl[i][1] == 3)
    				{
    					// Placements 3 and 4 mirror each other: each side gets -770 in one and
    					// -350 in the other.
    					if(tag < gameLibWork.btl_ply_max)
    					{
    						epos[0] = -770;
    						epos[1] = 0;
    						epos[2] = 0;
    					}
    					else
    					{
    						epos[0] = -350;
    						epos[1] = 0;
    						epos[2] = 0;
    					}
    				}
    				else if(mov_efe_tbl[i][1] == 4)
    				{
    					if(tag >= gameLibWork.btl_ply_max)
    					{
    						epos[0] = -770;
    						epos[1] = 0;
    						epos[2] = 0;
    					}
    					else
    					{
    						epos[0] = -350;
    						epos[1] = 0;
    						epos[2] = 0;
    					}
    				}
    				break;
				}
			}
		}
	}

	/// <summary>
	/// Expands link row ani_no - 5100, a list of (effect, wait) pairs ended by an effect of -1,
	/// into buffer slots at a position that pos_mov_efe_chk may move; returns the last slot
	/// allocated, or -1 if none was.
	/// </summary>
	private int ani_link_req(int ani_no,int x,int y,int z, int mode,int wait, float size,Vector3 tag, Vector3 tag2)
	{
		int i;
		int idx = -1;
		int efe_idx;
		
		int[] epos = new int[3];
		
		int tmp_mode = mode;
		
		ani_no -= 5100;
		
		int save_idx = shared_data.efe_req_idx_start;
		
		for(i=0;anime_link_tbl[ani_no][0+i*2]!=-1;i++)
		{
			efe_idx = anime_link_tbl[ani_no][0+i*2];
			if(efe_idx < 0)
			{
				efe_idx *= -1;
			}
			
			if(one_draw_efe_chk(efe_idx,anime_link_tbl[ani_no][0+i*2+1]) == 0)
			{
				// A negative effect id plays once: its absolute value is recorded with its wait
				// and the fighter's btl_req_wait_time is zeroed, which needs a mode of 1 or more.
				if(anime_link_tbl[ani_no][0+i*2] < 0)
				{
					one_draw_efe_no_set(efe_idx,anime_link_tbl[ani_no][0+i*2+1]);
					gameLibWork.btl_req_wait_time[mode - 1] = 0;
				}
				
				mode = tmp_mode;
				
				epos[0] = x;
				epos[1] = y;
				epos[2] = z;
				
				pos_mov_efe_chk(efe_idx,mode,epos);

				// Ids of 8192 or more are reduced by 8192 and skipped when mode - 1 equals
				// btl_act_que_tbl[0].
				if(anime_link_tbl[ani_no][0+i*2] >= 8192)
				{
					efe_idx = anime_link_tbl[ani_no][0+i*2] - 8192;
				
					if( mode - 1 != gameLibWork.btl_act_que_tbl[ 0 ] )
					{
						idx = efe_req(0,efe_idx,epos[0],epos[1],epos[2],mode,
									  ( anime_link_tbl[ani_no][1+i*2] + wait * 100 / KEY_DIR_16 ) * -1,0,size, tag, tag2);
					}
				}else if(anime_link_tbl[ani_no][1+i*2] < 0)
				{
					// A negative table wait becomes a positive frame countdown plus wait, so -20
					// with wait 5 gives 25; other waits become a negative mk_wait, which
					// draw_req_effect spawns at once with a delay.
					idx = efe_req(0,efe_idx,epos[0],epos[1],epos[2],mode,( anime_link_tbl[ani_no][1+i*2] * -1 ) + wait,0,size, tag, tag2);
				}
				else
				{
					idx = efe_req(0,efe_idx,epos[0],epos[1],epos[2],mode,
								  ( anime_link_tbl[ani_no][1+i*2] + wait * 100 / KEY_DIR_16 ) * -1,0,size, tag, tag2);
				}
			}
			// The search start is restored after every entry, so each efe_req in the row searches
			// from the same slot; it is cleared once the row ends.
			shared_data.efe_req_idx_start = (short)save_idx;
			shared_data.effect_data_num++;
		}

		shared_data.efe_req_idx_start = 0;

		return idx;
	}

	/// <summary>
	/// Works like ani_link_req on anime_link_tbl2, but reads effect ids at 2+i*2 and timing at
	/// 3+i*2, and pairs the once-only check with the value at 1+i*2. The 8192 and plain-wait
	/// entries get act mode 1, so draw_req_effect spawns them for the second actor set;
	/// negative-wait entries use act mode 0.
	/// </summary>
	private int ani_link_req2(int ani_no,int x,int y,int z, int mode,int wait,float size,Vector3 tag, Vector3 tag2)
	{
		int i;
		int idx = -1;
		int efe_idx;
		
		int[] epos = new int[3];
		
		int tmp_mode = mode;
		
		ani_no -= 5100;
		
		int save_idx = shared_data.efe_req_idx_start;
		
		for(i=0;anime_link_tbl2[ani_no][2+i*2]!=-1;i++)
		{
			efe_idx = anime_link_tbl2[ani_no][2+i*2];
			if(efe_idx < 0)
			{
				efe_idx *= -1;
			}
			
			if(one_draw_efe_chk(efe_idx,anime_link_tbl2[ani_no][1+i*2]) == 0)
			{
				if(anime_link_tbl2[ani_no][2+i*2] < 0)
				{
					one_draw_efe_no_set(efe_idx,anime_link_tbl2[ani_no][1+i*2]);
					gameLibWork.btl_req_wait_time[mode - 1] = 0;
				}
				
				mode = tmp_mode;
				
				epos[0] = x;
				epos[1] = y;
				epos[2] = z;
				
				pos_mov_efe_chk(efe_idx,mode,epos);
				
				if(anime_link_tbl2[ani_no][2+i*2] >= 8192)
				{
					efe_idx = anime_link_tbl2[ani_no][2+i*2] - 8192;
				
					if( mode - 1 != gameLibWork.btl_act_que_tbl[ 0 ] )
					{
						idx = efe_req(0,efe_idx,epos[0],epos[1],epos[2],mode,
									  ( anime_link_tbl2[ani_no][3+i*2] + wait * 100 / KEY_DIR_16 ) * -1,1,size, tag, tag2);
					}
				}else if(anime_link_tbl2[ani_no][3+i*2] < 0)
				{
					idx = efe_req(0,efe_idx,epos[0],epos[1],epos[2],mode,( anime_link_tbl2[ani_no][3+i*2] * -1 ) + wait,0, size, tag, tag2);
				}
				else
				{
					idx = efe_req(0,efe_idx,epos[0],epos[1],epos[2],mode,
								  ( anime_link_tbl2[ani_no][3+i*2] + wait * 100 / KEY_DIR_16 ) * -1,1,size, tag, tag2);
				}
			}
			shared_data.efe_req_idx_start = (short)save_idx;
			shared_data.effect_data_num++;
		}

		shared_data.efe_req_idx_start = 0;

		return idx;
	}
	
    /// <summary>
    /// Calls efe_particle_set_sub with mode 0 and the flag true, so no fighter target is looked up.
    /// </summary>
    private void efe_particle_set(
    	int no ,		// エフェクト番号.
		float x,
    	float y,
    	float z,
    	float rot_y,
    	float x_vec,	// エフェクトの加速、減速の割合.
    	float size,
    	float wait,
    	Vector3 tag,
    	Vector3 tag2,
    	string par_name
		)
    {
		efe_particle_set_sub(
	    	no,
			x,
	    	y,
	    	z,
	    	rot_y,
	    	x_vec,
	    	size,
	    	wait,
	    	tag,
	    	tag2,
	    	par_name,
	    	0,
	    	true
	    );
    }
    
    private void efe_particle_set_sub(
    	int no ,		// エフェクト番号.
		float x,
    	float y,
    	float z,
    	float rot_y,
    	float x_vec,	// エフェクトの加速、減速の割合.
    	float size,
    	float wait,
    	Vector3 tag,
    	Vector3 tag2,
    	string par_name,
    	int mode,
    	bool mo_flg
		)
    {
    	req_efe_speed = 1f;
    	req_efe_delay = wait;
		req_efe_size = 1.0f * size;
    	
    	// With a positive mode, the target position comes from efe_pos_set for fighter mode - 1,
    	// in hundredths. The target object is picked through scr_hensu[269 + index] for players,
    	// and for the other side it is cobj_data_obj[9 + index past btl_ply_max].
    	if(mode > 0)
    	{
    		Glb.Wk.game_system.efe_pos_set( gameLibWork, mode - 1, 0 );
    		now_tag_pos = new Vector3(gameLibWork.efe_pos[ 0 ] / 100f , gameLibWork.efe_pos[ 1 ] / 100f , gameLibWork.efe_pos[ 2 ] / 100f); 
    		
    		if(mode - 1 < gameLibWork.btl_ply_max)
    		{
				now_tag_obj = GSYS.cobj_data_obj[0 + gameLibWork.scr_hensu[269+ (mode-1)]];
    		}
    		else
    		{
				now_tag_obj = GSYS.cobj_data_obj[9 + ( (mode-1) - gameLibWork.btl_ply_max )];
    		}
    	}
    	
		// The object named "Particle2" is looked up on every call and must exist with a
		// ParticleScript2 component.
		ParticleScript2 part_script = (ParticleScript2)GameObject.Find("Particle2").GetComponent("ParticleScript2");

		tag.x = tag.x;
		tag.y = tag.y;
		tag.z = tag.z;

		tag2.x = tag2.x;
		tag2.y = tag2.y;
		tag2.z = tag2.z;

		// The prefab name pads no to three digits, so effect 7 loads "efe/ef007"; size scales all
		// three axes equally, and sys_save[26] is passed divided by 100.
		part_script.make_particle2("efe/ef" + string.Format("{0:D3}",no),
									x,
									y,
									z,
									( 1.0f ) * size, //大きさ
									( 1.0f ) * size, //大きさ
									( 1.0f ) * size, //大きさ
									rot_y,
									x_vec,
									tag,
									tag2,
									gameLibWork.sys_save[26]/100f,
									par_name ,
									mode,
									mo_flg
								);
    }
    
    
    
    
    
private void _setColor(int col)
{
	setColor(col);
}
/// <summary>
/// Doubles the position when draw_pos_bai_flg is set, adds the 2D offset and draws the whole
/// texture in white; an all_img entry of -1 draws nothing.
/// </summary>
private void java__drawImageNum(int idx,int x,int y)
{
	if( draw_pos_bai_flg != 0 )
	{
		x *= 2;
		y *= 2;
	}
	
	x += shared_data.sys_2d_ofs_x;
	y += shared_data.sys_2d_ofs_y;
	
	if(shared_data.all_img[idx] != -1)
	{
		Color col = new Color( 1 ,1 ,1 ,1 );
		drawImage(shared_data.all_img[idx],x, y, 0,0,tex_getWidth(shared_data.all_img[idx]),tex_getHeight(shared_data.all_img[idx]),1,1,0,0,0,col,col,col,col,0,shared_data.sprite_hanten_flg);
	}
}

private void fillRoundRect(int x,int y, int sx ,int sy, int aw ,int ah)
{
}

private void fillRect(int x1,int y1,int sx,int dankai_sz)
{		
    __fillRect(x1,y1,sx,dankai_sz);
}

	/// <summary>
	/// Computes the cosine as the sine of 90 - ang: cos_get(120) becomes sin_get(330), which folds
	/// to 150 with a negative sign and reads sin90_tbl[30].
	/// </summary>
	private int cos_get(int ang)
	{
		ang = 90 - ang;
		if(ang < 0) 
		{
			ang += 360;
		}
		return sin_get(ang);	
	}
	
	/// <summary>
	/// Wraps ang by at most one turn, folds the second half-turn onto the first with a negative
	/// sign, then reads sin90_tbl at ang or 180 - ang, so 250 gives -sin90_tbl[70].
	/// </summary>
	private int sin_get(int ang)
	{
		int ret;
		
		ret = 1;

		if(ang < 0)
		{
			ang += 360;
		}
		else if(ang >= 360)
		{
			ang -= 360;
		}
		
		if(ang > 180)
		{
			ang -= 180;
			ret = -1;
		}
		
		if( ang <= 90 )
		{
			ret *= sin90_tbl[ang];
		}else if(ang <= 180 )
		{
			ret *= sin90_tbl[(180 - ang)];
		}
		
		return ret;
	}

/// <summary>
/// A 0, 0, 960, 640 request is widened to the whole screen when screen_ofx or screen_ofy is
/// nonzero; after that, doubling applies to the size as well as the position, unlike
/// java__drawImageNum.
/// </summary>
private void _fillRect(int x,int y,int sx,int sy)
{
	// 暗幕奇面?
	if( x == 0 && y == 0 && sx == 960 && sy == 640 )
	{
		if( screen_ofx != 0 ){		// これだけ縮小しているとき.
			x = -screen_ofx;
			sx = screen_width;
		}
		if( screen_ofy != 0 ){		// これだけ縮小しているとき.
			y = -screen_ofy;
			sy = screen_height;
		}
	}
	
	if( draw_pos_bai_flg != 0 )
	{
		x *= 2;
		y *= 2;
		sx *= 2;
		sy *= 2;
	}
	
	x += shared_data.sys_2d_ofs_x;
	y += shared_data.sys_2d_ofs_y;

	// AA -> iPhone
	__fillRect(x,y,sx,sy);
}
private void _drawLine(int sx,int sy,int ex,int ey)
{
	// AA -> iPhone
	drawLine(sx,sy,ex,ey);
}

/// <summary>
/// Reads the whole file through sysFile.fread_buff and returns -1 when that yields no bytes.
/// Otherwise it copies the smaller of data_size and the file length into data at sta_idx and
/// returns that count. Buffer.BlockCopy copies raw bytes, so byte values above 127 show up as
/// negative in the sbyte array.
/// </summary>
private int file_read(string fname, sbyte[] data, int sta_idx, int data_size )
{
	int data_size2;
	byte[] buff = sysFile.fread_buff( fname, out data_size2 );
	if( data_size2 == 0 ) { return -1; }
	if( data_size > data_size2 ) { data_size = data_size2 ; }

	Buffer.BlockCopy( buff, 0, data, sta_idx, data_size );
	buff = null;

	return data_size;
}

// エンコード
private int _drawStringWidthCenter(String str, int x, int y )
{
	// Applies the same doubling and 2D offset as the other wrappers and always returns 0.
	if( draw_pos_bai_flg != 0 )
	{
		x *= 2;
		y *= 2;
	}

	x += shared_data.sys_2d_ofs_x;
	y += shared_data.sys_2d_ofs_y;

	// AA -> iPhone
	_drawStringCenter(str,x,y);

	return 0;
}
// エンコード
private void _drawStringWidth(String str, int x, int y )
{
	if( draw_pos_bai_flg != 0 )
	{
		x *= 2;
		y *= 2;
	}

	x += shared_data.sys_2d_ofs_x;
	y += shared_data.sys_2d_ofs_y;

	// AA -> iPhone
	drawString(str,x,y);
}

/// <summary>
/// Position doubling and source-rectangle doubling follow separate flags, and the 2D offset plus
/// offwidth and offheight are added only when mode is nonzero; a tex_idx of -1 draws nothing.
/// </summary>
private void drawAtPointMapBuff_Write(int tex_idx, int x, int y, int wx, int wy, int szx, int szy, int mode)
{
	if( draw_pos_bai_flg != 0 )
	{
		x *= 2;
		y *= 2;
	}
	
	if( draw_cut_bai_flg != 0 )
	{
		wx *= 2;
		wy *= 2;
		szx *= 2;
		szy *= 2;
	}
	
	// モードが変わったらオフセット変更.
	if( mode != 0 )
	{
		x += shared_data.sys_2d_ofs_x + shared_data.offwidth;
		y += shared_data.sys_2d_ofs_y + shared_data.offheight;
	}

	if( (  ( tex_idx != -1 ) )  )
	{	
		Color col = new Color( 1 ,1 ,1 ,1 );
		drawImage(tex_idx,x,y, wx,wy,szx,szy,1,1,0,0,0,col,col,col,col,0,0);
	}
}

//-------------------------------------------------------------------------//
// now_col is the colour the text helpers return to after an outline or shadow pass.
private void __setColor(GameLib app, int col)
{
	shared_data.now_col = col;
	_setColor(col);
}

private void setShadowColor(GameLib app, int col)
{
	app.shadow_col = col;
}

private void setHutiColor(GameLib app, int col)
{
	app.huti_col = col;
}

// Scales each channel of 0xRRGGBB by par percent: 0xff8040 at 50 gives 0x7f4020.
private int getColorPar(int col, int par)
{
	int r = ((col >> 16) & 255) * par / 100;
	int g = ((col >> 8) & 255) * par / 100;
	int b = (col & 255) * par / 100;
	return (r << 16) | (g << 8) | b;
}

}
