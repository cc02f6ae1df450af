/*
 * Keeps achievement unlocks in two bit arrays, one for unlocked and one for already reported,
 * stores both in a local file, and reports unreported unlocks to the game service. trophy_set
 * marks a bit and saves the file; when any unlocked bit lacks its reported bit, it sets
 * game_center_access to 1. game_center_ctrl is then called repeatedly and steps through an
 * availability check, a report pass over every bit, and an optional board display, then returns to
 * 0. Sliding banners from a ring of ten messages and the sign-in and achievement buttons are also
 * handled here, each with separate input and draw passes.
 */
using System;

///////////////////////////////////////////////////////////////////////////////
//GameCenter関連+Google Play Game制御
//
///////////////////////////////////////////////////////////////////////////////
public partial class gameSystem {
	private string[]	achievement_id_tbl					= {"achievement_0"};	// placeholder: the game-service id of trophy_tbl row 0 is unknown
	private int	all_trophy_cnt;
	private int	game_center_access;
	private int	game_center_access_mode;
	private int	game_center_chk_timer;
	private sbyte[]	game_center_save						= new sbyte[8];
	private sbyte[]	game_center_save_trans				= new sbyte[8];
	private int	gc_authenticateLocalPlayer_result;
	private int	gc_signin_chk_flg;
	private int	gms_sign_in_btn_ctrl_draw;
	private int	gms_sign_in_btn_ctrl_mode;
	private int	gms_sign_in_btn_ctrl_wait;
	private int	idx_trophy;
	private int	loop_trophy;
	private int	n_icon_w;
	private int	n_icon_x;
	private string[][]	notify_achievement_tbl				= {new string[] {"トロフィー１", "敵を１体倒した"}};	// placeholder: title and message of trophy_tbl row 0, their real text unknown
	private int	notify_draw_idx;
	private string	notify_draw_mes;
	private string	notify_draw_tit;
	private int	notify_dy;
	private int	notify_h;
	private string[]	notify_mes							= new string[10];
	private int	notify_mh;
	private int	notify_pha;
	private int	notify_req_cnt;
	private int	notify_req_idx;
	private int	notify_spd;
	private int	notify_th;
	private string[]	notify_tit							= new string[10];
	private int	notify_w;
	private int	notify_wait;
	private int	notify_x;
	private int	notify_y;
	private string	ns_msg_null;
	private sbyte[]	game_center_save_back				= new sbyte[8];
	private sbyte[]	game_center_save_back_trans			= new sbyte[8];
	private int[][]	trophy_tbl							= {new int[] {0, 0, 1099, 1}, new int[] {-1}};	// placeholder: trophy 0 (bit 0) for the first enemy beaten (record 1099); the real trophies unknown

	//Initialise
	void game_center_ctrl_init(gameSystem.GameLib app)
	{
		// gc_authenticateLocalPlayer_result is the shared step result for the state machine: 1 is
		// success, 0 is failure and -1 is still waiting.
		game_center_access = 0;
		game_center_chk_timer = 0;
		gc_authenticateLocalPlayer_result = 0;
		code_trophy_num = 0;

		//記録データ読込み
		if (game_center_data_load()<=0) {
			for (int i=0; i<8; i++) {
				game_center_save[i] = 0;
				game_center_save_trans[i] = 0;
			}
		}
		//記録データをバックアップへコピー
		System.Buffer.BlockCopy(game_center_save, 0, game_center_save_back, 0, game_center_save.Length);
		System.Buffer.BlockCopy(game_center_save_trans, 0, game_center_save_back_trans, 0, game_center_save_trans.Length);
		
		gc_signin_chk_flg = 0;
	}

	//GameCenter制御
	int game_center_ctrl(gameSystem.GameLib app)
	{
		int i;
		// Most steps return 1. The loop repeats only when case 12 sets i to 1, which lets one call
		// report every index in a row. It falls out to return 0 when idle or after a failed
		// report.
		while (true) {
			i = 0;

				//Game Centerファンクション制御中
				if (game_center_access!=0) {

					//エラー表示中はコンフィグに戻れないようにする
					app.not_flip_cnt = 2;

					switch (game_center_access) {

					//取得状態初期化
					case 1:
						game_center_access = 2;
						return 1;

					//初期化確認＆イベントに登録
					case 2:
						game_center_chk_timer = 0;

						//GPGS
						game_center_access = 3;
						bool ret = gc_isGameCenterAvailable();
						if (ret==false) {
							game_center_access = 6;
						} else {
							gc_authenticateLocalPlayer_result = 1;
						}

						return 1;

					//認証確認
					case 3:
						//Logcat連続出力防止
						game_center_chk_timer++;
						// On the first check, a waiting result gets one more call. From the second
						// call on, waiting is treated the same as failure.
						if (game_center_chk_timer<2) {
							if (gc_authenticateLocalPlayer_result==-1) {
								return 1;
							}
						}

						//OK以外
						if ((gc_authenticateLocalPlayer_result==-1) || (gc_authenticateLocalPlayer_result==0)) {
							game_center_access = 6;
						}
						//OK表示
						else {
							game_center_access = 4;
						}
						return 1;

					//一時保存＆ループ初期化
					case 4:
						//記録データをバックアップへコピー
						System.Buffer.BlockCopy(game_center_save, 0, game_center_save_back, 0, game_center_save.Length);
						System.Buffer.BlockCopy(game_center_save_trans, 0, game_center_save_back_trans, 0, game_center_save_trans.Length);

						//トロフィー報告ループ
						loop_trophy = 0;
						idx_trophy = 0;
						game_center_access = 11;
						return 1;

						//トロフィー送信ループ
					case 11:
						// Mode 2 returns an id only when the backup unlocked bit for idx_trophy is
						// set, and it also sets that index's reported bit in the backup. A null
						// result just skips the index as a success.
						string s = trophy_id_chk_trans(game_center_save_back, game_center_save_back_trans, loop_trophy, idx_trophy, 2);
						
						//①
						if (s==null) {
							gc_authenticateLocalPlayer_result = 1;
						} else {
							gc_reportAchievement(100, s);
						}
						
						//②
						game_center_access = 12;
						goto case 12;
				case 12:
						//報告完了待ち
						if (gc_authenticateLocalPlayer_result==-1) {
							return 1;
						}
						// gc_reportAchievement sets the result at once, so success goes straight
						// back to case 11 for the next index. After KEY_DIR_16 indices, the
						// backups, now holding the reported bits, are copied back and saved.
						if (gc_authenticateLocalPlayer_result==1) {
	
							i = 1;
							game_center_access = 11;
							
							idx_trophy++;
							if (idx_trophy>=KEY_DIR_16) {
								//記録データをバックアップへもどす
								System.Buffer.BlockCopy(game_center_save_back, 0, game_center_save, 0, game_center_save.Length);
								System.Buffer.BlockCopy(game_center_save_back_trans, 0, game_center_save_trans, 0, game_center_save_trans.Length);
								//ゲームセンター記録セーブ
								game_center_data_save();
						
								game_center_access = 8;
								gc_authenticateLocalPlayer_result = 1;
							}
						} else {
							// A failure abandons the pass and leaves the backups uncopied, so
							// those achievements stay unreported until a later pass.
							game_center_access = 6;
						}
						break;

					//サミット完了待ち
					case 8:
						if (gc_authenticateLocalPlayer_result==-1) {
							return 1;
						}
						game_center_access = 10;
						return 1;

					//アチーブメント表示準備
					case 10:
						game_center_access = 9;
						goto case 9;

					//アチーブメント表示
					case 9:
						// Mode 0, set by unlock notifications, shows nothing here. Mode 2, set by
						// the achievement button, opens the achievement board.
						if (gc_authenticateLocalPlayer_result==1) {

							//認証とトロフィーGC表示スタート（「とじる」で戻る不完全コード）
							if (game_center_access_mode==1) {
								gc_showLeaderboard();
							}
							else if (game_center_access_mode==2) {
								gc_showTrophyboard();
							}
							
							game_center_access = 5;
						} else {
							game_center_access = 6;
						}
						return 1;

					//認証エラー
					case 6:
						// The error and end states take one call each, so a failed run needs three
						// more calls to bring game_center_access back to 0.
						game_center_access = 7;
						return 1;

					//エラー表示中
					case 7:
						game_center_access = 5;
						return 1;

					//終了
					case 5:
						game_center_access = 0;
						return 1;
					}

				}

			if (i!=1) {
				break;
			}
		}
		return 0;
	}

	///////////////////

	//GameCenterが有効か確認
	bool gc_isGameCenterAvailable()
	{
		bool ret = GSYS.gpg_stat_chk();
		return ret;
	}
	//サインの確認
	void gc_resign_in_chk(gameSystem.GameLib app)
	{
		// Tries a sign-in at most once until game_center_ctrl_init clears gc_signin_chk_flg, and
		// only when the service is not already available.
		if (gc_signin_chk_flg==0) {
			gc_signin_chk_flg = 1;
			if (gc_isGameCenterAvailable()==false) {
				gc_SignIn();
			}
		}
	}
		
	//ログイン
	void gc_SignIn()
	{
		GSYS.gpg_sign_in();
	}
	//ログアウト
	void gc_SignOut()
	{
		GSYS.gpg_sign_out();
	}
	//スコア報告
	void gc_reportScore(long score, string category)
	{
	}
	//アチーブメント達成報告
	void gc_reportAchievement(float percent, string identifier)
	{
		// An unavailable service sets the result to 0, which sends the report pass in
		// game_center_ctrl to its error states.
		if (gc_isGameCenterAvailable()==false) {
			gc_authenticateLocalPlayer_result = 0;
			return;
		}
		
		GSYS.gpg_achievement_set(identifier, percent);
		gc_authenticateLocalPlayer_result = 1;
	}
	//アチーブメント初期化
	void gc_resetAchievement()
	{
	}
	//アチーブメント通知
	void gc_notifyAchievement(string title, string message)
	{	
		notify_req(title, message);
		game_center_access_mode = 0;
		game_center_access = 1;
	}
	//リーダーボード表示
	void gc_showLeaderboard()
	{
	}
	//トロフィー表示
	void gc_showTrophyboard()
	{
		GSYS.gpg_achievement_show();
	}

	///////////////////

	//※配列のデータ取得
	int bit_data_get(sbyte[] bdat, int num, int len)
	{
		int ret = 0;
		if (num<len) {
			// Bit num lives in byte num/8 under mask 1<<(num%8), so num 11 reads byte 1 with mask
			// 0x08. A num at or past len reads as 0.
			int dnum = num/8;
			int bpos = 1<<(num%8);
			if ((bdat[dnum]&bpos)!=0) {
				ret = 1;
			}
		}
		return ret;
	}
	//※配列のデータをセット
	void bit_data_set(sbyte[] bdat, int num, int len, int setDat)
	{
		if (num<len) {
			int dnum = num/8;
			int bpos = 1<<(num%8);
			if (setDat!=0) {
				bdat[dnum] |= (sbyte)(bpos&0xff);
			} else {
				// Clearing ANDs with the inverted mask, so num 3 ANDs with 0xF7. A num at or past
				// len changes nothing.
				bdat[dnum] &= (sbyte)((~bpos)&0xff);
			}
		}
	}
	//※配列の指定データの数得
	int bit_data_cnt_get(sbyte[] bdat, int chk, int len)
	{
		int ret = 0;
		for (int i=0; i<len; i++) {
			int dnum = i/8;
			int bpos = 1<<(i%8);
			if (chk!=0) {
				if ((bdat[dnum]&bpos)!=0) {
					ret++;
				}
			} else {
				if ((bdat[dnum]&bpos)==0) {
					ret++;
				}
			}
		}
		return ret;
	}

	///////////////////

	//トロフィー設定
	void scr_trophy_set(gameSystem.GameLib app, int mode, int num)
	{
		int release_chk = 1;		//トロフィー開放テストを行うか
		if (release_chk!=0) {
			trophy_set(app, mode, num);
		}
	}
	//タイミングChk
	bool trophy_trans_chk(gameSystem.GameLib app)
	{
		int i,b;
		
		bool ret = false;
		// True when any unlocked bit has no reported bit yet, meaning a report pass has work to
		// do.
		for (i=0; i<KEY_DIR_16; i++) {
			b = bit_data_get(game_center_save,i,KEY_DIR_16);
			if (b==1) {
				if (bit_data_get(game_center_save_trans,i,KEY_DIR_16)==0) {
					ret = true;
					break;
				}
			}
		}
		return ret;
	}
	//トロフィー設定
	void trophy_set(gameSystem.GameLib app, int mode, int num)
	{
		trophy_set_sub(app, mode, num, 0);
		
		//タイミングChk
		if (trophy_trans_chk(app)) {
			// Starts a report pass in mode 0, which reports without opening any board.
			game_center_access_mode = 0;
			game_center_access = 1;
		}
	}
	//トロフィー設定
	int trophy_set_sub(gameSystem.GameLib app, int mode, int num, int reset)
	{
		int i,ofs,gofs,ret;
		
		i = gofs = -1;
		ret = 0;

		//ステージ全
		if ((mode>=0) && (mode<1)) {
			gofs = mode;
			i = num;
		}
		
		if (gofs!=-1) {
			ofs = bit_data_get(game_center_save, i, KEY_DIR_16);

			if (trophy_id_chk_trans(game_center_save, null, mode, i, 3) == null) {
				return ret;
			}

			//リセット
			if (reset!=0) {
				// A reset returns 1 only if the bit was set. A set always returns 1, so the file
				// is rewritten even when the achievement was already unlocked.
				if (ofs!=0) {
					ret = 1;
					ofs = 0;
				}
			}
			//データセット
			else {
				ret = 1;
				// The notification fires only on the first unlock, while the bit is still 0.
				if ((trophy_id_chk_trans(game_center_save, null, mode, i, 0) != null) && (ofs==0)) {
					string[] title = new string[]{null};
					string[] message = new string[]{null};
					notify_achievement_msg_get(mode, i, title, message);
					gc_notifyAchievement(title[0], message[0]);
				}
				ofs = 1;
			}

			//データ反映
			bit_data_set(game_center_save, i, KEY_DIR_16, ofs);

			//トロフィー反映
			if (ret!=0) {
				game_center_data_save();
			}
		}
		return ret;
	}
	
	///////////////////

	//トロフィー定義テーブルのindex参照
	int trophy_tbl_idx_get(int id, int num)
	{
		int i;
		int ret = -1;
		
		for (i=0; trophy_tbl[i][0]!=-1; i++) {
			if ((trophy_tbl[i][0]==id) && (trophy_tbl[i][1]==num)) {
				ret = i;
				break;
			}
		}
		return ret;
	}
	//通知メッセージの取得
	void notify_achievement_msg_get(int id, int num, string[] title, string[] message)
	{
		int i = trophy_tbl_idx_get(id, num);
		if (i<0) {
			title[0] = ns_msg_null;
			message[0] = ns_msg_null;
		} else {
			title[0] = notify_achievement_tbl[i][0];
			message[0] = notify_achievement_tbl[i][1];
		}
	}

	//トロフィー指定クリア状態をビットテーブルを見て取得し、送信用テーブルも書き換える
	string trophy_id_chk_trans(sbyte[] buff, sbyte[] buff_trans, int id, int num, int mode)
	{
		int idx,d,t;
		// Rows are scanned until one starts with -1. all_trophy_cnt counts the rows passed and
		// reaches the full table size only when nothing matches.
		GameLib app = gameLibWork;

		idx = 0;
		all_trophy_cnt = 0;
		d = bit_data_get(buff, num, KEY_DIR_16);

		while (trophy_tbl[idx][0]!=-1) {
			all_trophy_cnt++;
			if (mode!=1) {
				if ((trophy_tbl[idx][0]==id) && (trophy_tbl[idx][1]==num)) {
					// Modes 0 and 3 match on the table row alone, mode 2 also needs the bit in
					// buff to be set, and mode 1 never matches.
					if ((mode==3) || (mode==0) || (d!=0)) {
						if (buff_trans!=null) {
							t = bit_data_get(buff_trans, num, KEY_DIR_16);
							bit_data_set(buff_trans, num, KEY_DIR_16, 1);
						}
						return achievement_id_tbl[idx];
					}
				}
			}
			idx++;
		}
		return null;
	}

	///////////////////

	//制御初期化
	void notify_ctrl_init()
	{
		for (int i=0; i<10; i++) {
			notify_tit[i] = null;
			notify_mes[i] = null;
		}
		notify_draw_idx = 0;
		notify_req_idx = 0;
		notify_req_cnt = 0;
		notify_pha = 0;
	}
	//req
	void notify_req(string tit, string mes)
	{
		// Requests fill a ring of ten slots that wraps at 10. notify_req_cnt counts the pending
		// ones for notify_ctrl to drain.
		notify_tit[notify_req_idx] = tit;
		notify_mes[notify_req_idx] = mes;
		notify_req_cnt++;
		notify_req_idx++;
		if (notify_req_idx>=10) {
			notify_req_idx = 0;
		}
	}
	//制御
	void notify_ctrl()
	{
		GameLib app = gameLibWork;

		// Phase 0 idles, 1 loads the icon and sizes the next message, 2 slides down, 3 holds for
		// notify_wait calls and 4 slides back up. While requests remain, phase 3 goes straight to
		// 1, so queued banners replace each other without sliding out.
		switch (notify_pha) {
		case 0:
			if (notify_req_cnt==0) {
				break;
			}
			goto case 1;
		case 1:
			if (shared_data.sys_tex_font[KEY_DIR_SC_DN]==-1) {
				image_set_tbl(KEY_DIR_SC_DN);
			}
			
			notify_draw_tit = notify_tit[notify_draw_idx];
			notify_draw_mes = notify_mes[notify_draw_idx];
			notify_draw_idx++;
			if (notify_draw_idx>=10) {
				notify_draw_idx = 0;
			}

			setFont(0, KEY_DIR_14);
			int tit_w = get_str_width(notify_draw_tit);
			setFont(0, KEY_DIR_10);
			int mes_w = get_str_width(notify_draw_mes);

			setFont(0, KEY_DIR_18);
			if (mes_w<tit_w) {
				mes_w = tit_w;
			}
			// The box is the wider of the two strings plus KEY_DIR_18 padding, with an 80-wide
			// icon to its left, and the pair is centred on 960. For example, notify_w 400 gives
			// n_icon_x 240 and notify_x 320.
			notify_w = mes_w+KEY_DIR_18;
			
			notify_th = KEY_DIR_MENU;		//タイトル高さ
			notify_mh = KEY_DIR_20;		//説明文高さ
			notify_h = notify_th+notify_mh;
			n_icon_w = 80;
			n_icon_x = ((960-(n_icon_w+notify_w))/2);
			notify_x = n_icon_x+n_icon_w;
			notify_y = 0-notify_h;
			notify_dy = KEY_DIR_6;
			notify_spd = KEY_DIR_6;
			notify_wait = KEY_DIR_ANA_ALL;
			
			notify_pha = 2;
			goto case 2;
		case 2:
			//スライドして表示
			notify_y += notify_spd;
			if (notify_y>=notify_dy) {
				notify_y = notify_dy;
				notify_pha = 3;
			}
			break;
		case 3:
			//表示継続
			notify_wait--;
			if (notify_wait<=0) {
				notify_wait = 0;
				notify_req_cnt--;
				if (notify_req_cnt>0) {
					notify_pha = 1;
				} else {
					notify_pha = 4;
				}
			}
			break;
		case 4:
			//スライドして表示完了
			notify_y -= notify_spd;
			if (notify_y<=(0-notify_h)) {
				notify_y = 0-notify_h;
				notify_pha = 0;
				
				//締めの印
				if ((notify_req_cnt==0) && (shared_data.sys_tex_font[KEY_DIR_SC_DN]!=-1)) {
					deleteTexture2(shared_data.sys_tex_font[KEY_DIR_SC_DN]);
					shared_data.sys_tex_font[KEY_DIR_SC_DN] = -1;
				}
			}
			break;
		}
		

		//描画
		if (notify_pha!=0) {
			__setColor(app, 0xc0c0c0);
			_fillRect(notify_x, notify_y, notify_w, notify_th);
	
			__setColor(app, 0xf0f0f0);
			_fillRect(notify_x, notify_y+notify_th, notify_w, notify_mh);
	
			__setColor(app, 0xb1cc3a);
			_fillRect(n_icon_x, notify_y, n_icon_w, notify_h);
			__setColor(app, 0x606060);
			_drawRect(n_icon_x, notify_y, n_icon_w+notify_w, notify_h);

			__setColor(app, 0x000000);
			setFont(0, KEY_DIR_14);
			drawStringCenter(notify_draw_tit, notify_x+notify_w/2, notify_y+(notify_th-KEY_DIR_18)/2);
			setFont(0, KEY_DIR_10);
			drawStringCenter(notify_draw_mes, notify_x+notify_w/2, notify_y+notify_th+(notify_mh-KEY_DIR_10)/2);
			
			setFont(0, KEY_DIR_18);
			SprReq(shared_data.sys_tex_font[KEY_DIR_SC_DN], n_icon_x+(n_icon_w-USER_KEY_BUTTON_MAX)/2, notify_y+(notify_h-USER_KEY_BUTTON_MAX)/2, -1, -1, -1, -1, 0, 0, 100, 100, 0, -1, 0);
		}
	}

	///////////////////

	//ゲームセンター記録ファイルセーブ（コードが残るので注意）
	int game_center_data_save()
	{
		System.IO.FileStream fs = null;
		byte[] work_buf = new byte[KEY_DIR_2];
		
		int i,ret,sz;
		string fname = "gc_save";

		// The first 8 bytes hold the unlocked bits and the next 8 the reported bits. Any rest of
		// the KEY_DIR_2 buffer is written as zeros.
		sz = KEY_DIR_2;
		Buffer.BlockCopy(game_center_save, 0, work_buf, 0, 8);
		Buffer.BlockCopy(game_center_save_trans, 0, work_buf, 8, 8);
		// Up to five attempts. Returns -1 if all fail, otherwise the number of bytes written.
		for (i=0; i<5; i++) {
			ret = 0;
			try {
				fs = new System.IO.FileStream(mem_path+fname, System.IO.FileMode.OpenOrCreate, System.IO.FileAccess.Write);
				fs.Write(work_buf, 0, sz);
				break;
			} catch (System.Exception) {
				ret = 1;
			} finally {
				try {
					if (fs!=null) {
						fs.Close();
						fs.Dispose();
					}
				} catch (System.Exception) {
					ret = 1;
				}
			}
			if (ret==0) {
				break;
			}
		}
		if (i>=5) {
			return -1;
		}
		return sz;
	}

	//ゲームセンター記録ファイルロード
	int game_center_data_load()
	{
		System.IO.FileStream fs = null;
		byte[] work_buf = null;
		
		int i,ret,len,rsz,rsp;
		int sz = KEY_DIR_2;
		string fname = "gc_save";

		// Reads the whole file, retrying up to five times. A missing file fails every attempt and
		// returns -1.
		for (i=0; i<5; i++) {
			ret = 0;
			try {
				fs = new System.IO.FileStream(mem_path+fname, System.IO.FileMode.Open, System.IO.FileAccess.Read);
				len = (int)fs.Length;
				if (work_buf!=null) {
					work_buf = null;
				}
				work_buf = new byte[len];
				rsp = 0;
				rsz = len;
				while (rsz>0) {
					sz = fs.Read(work_buf, rsp, rsz);
					rsp += sz;
					rsz -= sz;
				}
				break;
			} catch (System.Exception) {
				ret = 1;
			} finally {
				if (fs!=null) {
					fs.Close();
					fs.Dispose();
				}
			}
			if (ret==0) {
				break;
			}
		}
		if (i>=5) {
			return -1;
		}
		
		// The return value is the smaller of KEY_DIR_2 and the file length, while only the first
		// 16 bytes are copied back.
		sz = KEY_DIR_2;
		if (sz>work_buf.Length) {
			sz = work_buf.Length;
		}
		Buffer.BlockCopy(work_buf, 0, game_center_save, 0, 8);
		Buffer.BlockCopy(work_buf, 8, game_center_save_trans, 0, 8);

		return sz;
	}

	///////////////////

	//Googleサインインボタンコントロール初期化
	void gms_sign_in_btn_ctrl_init()
	{
		gms_sign_in_btn_ctrl_wait = 0;
		gms_sign_in_btn_ctrl_draw = 0;
		gms_sign_in_btn_ctrl_mode = 0;
	}
	//Googleサインインボタンコントロール描画リクエスト
	void gms_sign_in_btn_ctrl_draw_req(int mode)
	{	//GamecenterSignInボタンコントロール
		if (mode==0) {
			gms_sign_in_btn_ctrl_draw = 0;
			gms_sign_in_btn_ctrl_mode = 0;
		} else {
			gms_sign_in_btn_ctrl_draw = 1;
			gms_sign_in_btn_ctrl_mode = mode -1;
		}
	}
	//Googleサインインボタンコントロール
	void gms_sign_in_btn_ctrl(gameSystem.GameLib app, int mode)
	{
		int tool;
		int x, y, w, h;
		
		// Mode bit 1 registers the hit area and handles input, and bit 2 draws. The x position
		// places the 246-wide button toward the right of the 960-wide screen.
		tool = KEY_DIR_30;
		x = 960-26-32-188-KEY_DIR_9;
		y = 5;
		w = 246;
		h = 84;
		
		int f, g;
		long bit = 1L<<tool;

		if ((mode&1)!=0) {
			sys_key_req(tool, x, y, w, h, 1, 1);
		}
		
		//描画（サインイン状態ならログアウトを表示）
		if ((mode&2)!=0) {
			//サインインしていなければ
			if (gc_isGameCenterAvailable()==false) {
				f = 8;
				g = 10;
				SprReq(shared_data.sys_tex_font[11], x+f, y+g, -1,-1,-1,-1, 0,0,100,100, 0,-1, 0x00);
			} else {
				f = 8;
				g = 8;
				window_draw3(app, x+f, y+g, w-f*2, h-g*2, KEY_DIR_18);
				__setColor(app, 0xffffff);
				setHutiColor(app, 0x000000);
				string s;
				if (japan) {
					s = "ログアウト";
				} else {
					s = "Sign Out";
				}
				drawString_sub(app, s, x+w/2, y+(h-font_size)/2 ,5);
			}
		}

		//制御
		if ((mode&1)!=0) {
			if (gms_sign_in_btn_ctrl_wait==0) {
				// Toggles sign-in, stores the intended state in sys_save[KEY_DIR_ANA_ALL] and
				// saves it at once. The 4-call wait blocks repeat taps and also blocks the
				// achievement button's input until it runs out.
				if ((app.joyTrg&bit)!=0) {
					snd_req_sub(app, KEY_DIR_9,1);
					//サインインしていなければ
					if (gc_isGameCenterAvailable()==false) {
						gc_SignIn();
						app.sys_save[KEY_DIR_ANA_ALL] = 1;
					} else {
						gc_SignOut();
						app.sys_save[KEY_DIR_ANA_ALL] = 0;
					}
					gms_sign_in_btn_ctrl_wait = 4;

					//サインイン状態をセーブしておく
					data_idx_save(app, app.sys_save, 0, 0, SYS_KEY_BUTTON_ON);
				}
			} else {
				gms_sign_in_btn_ctrl_wait--;
			}
		}
	}
	
	//アチーブメントボタンコントロール
	void gc_achivement_ctrl(gameSystem.GameLib app, int mode)
	{
		int tool = KEY_DIR_29;
		int x, y, w, h;
		
		w = 110;
		h = 84;
		x = (960-w)/2;
		y = 545;
		long bit = 1L<<tool;

		if ((mode&1)!=0) {
			// Input is taken only while signed in and while no sign-in toggle wait is running. A
			// tap starts game_center_ctrl in mode 2, which reports pending unlocks before showing
			// the board.
			if ((gc_isGameCenterAvailable()) && (gms_sign_in_btn_ctrl_wait==0)) {
				sys_key_req(tool, x, y, w, h, 1, 1);
				if ((app.joyTrg&bit)!=0) {
					snd_req_sub(app, KEY_DIR_9,1);
					//①
					game_center_access_mode = 2;
					game_center_access = 1;
				}
			}
		}
		
		//描画
		if ((mode&2)!=0) {
			if (gc_isGameCenterAvailable()) {
				SprReq(shared_data.sys_tex_font[KEY_DIR_SC_UP], x+(w-90)/2, y+(h-USER_KEY_BUTTON_MAX)/2, -1,-1,-1,-1, 0,0,100,100, 0,-1, 0x00);
			}
		}
	}
	
	//Google Play Gameボタン関連スタート
	void gpg_key_init(gameSystem.GameLib app)
	{
		gms_sign_in_btn_ctrl_init();
	}
	//Google Play Game 制御
	void gpg_key_ctrl(gameSystem.GameLib app)
	{
		//GamecenterSignInボタンコントロール
		gms_sign_in_btn_ctrl(app, 1);
		// Input pass only; gpg_key_draw calls the same two methods with mode 2 to draw them.
		gc_achivement_ctrl(app, 1);
	}
	//Google Play Game 表示
	void gpg_key_draw(gameSystem.GameLib app)
	{
		//GamecenterSignInボタンコントロール
		gms_sign_in_btn_ctrl(app, 2);
		gc_achivement_ctrl(app, 2);
	}

	// Trophies earned by records: a trophy_tbl row {id, num, record, value} is reached once the
	// record scr_hensu[record] (1005 gold spent, 1078 best weapon level, 1079 best damage) is at
	// least value. rec -1 checks every such row, as after a load.
	void trophy_data_chk(gameSystem.GameLib app, int rec)
	{
		long val;
		for (int i=0; i<trophy_tbl.Length && trophy_tbl[i][0]!=-1; i++) {
			int[] row = trophy_tbl[i];
			if ((row.Length<4) || ((rec!=-1) && (row[2]!=rec)) || (bit_data_get(game_center_save, row[1], KEY_DIR_16)!=0)) {
				continue;
			}
			if (row[2]==1079) {
				val = slong_get(app, app.scr_hensu, 1079);
			} else if (row[2]==1005) {
				val = sint_get(app, app.scr_hensu, 1005);
			} else {
				val = app.scr_hensu[row[2]];
			}
			if (val>=row[3]) {
				trophy_set(app, row[0], row[1]);
			}
		}
	}
}
