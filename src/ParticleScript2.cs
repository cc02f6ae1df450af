/*
 * Instantiates a named prefab from Resources, then mirrors, rotates, moves, scales and layers it
 * for the current battle camera. make_particle2 walks the clone and its children, setting sound
 * volume and shifting Move and LookAt paths by the trigger and target positions. Component
 * references are kept in fields, and the small set helpers read those fields, so each one must be
 * assigned before its helper runs. Static props (mo_flg false) get silent audio and their root
 * motion scripts disabled. Moving ones get their chr_mov, camera and stalker scripts aimed
 * instead.
 */
using UnityEngine;

public class ParticleScript2 : MonoBehaviour {
	/// <summary>
	/// Reassigned for each child in make_particle2, so mov_set acts on whichever child's Move was
	/// found last.
	/// </summary>
	private Move jsScript;
	private SeWait jsScript3 = null;
	private chr_mov jsScript2 = null;
	private LookAt js_LookAt = null;
	private motion m_cmp = null;
	private chr_rot r_cmp = null;
	private chr_scale s_cmp = null;
	private cam_set c_cmp = null;
	private cam_set2 c_cmp2 = null;
	private ObjStalker obj_sta = null;
	void Start () {
	}
	
	/// <summary>
	/// Shifts each chr_mov entry by its own mode: 0 adds tag2 and 3 adds tag. Modes 1 and 2 add a
	/// row of ofs_pos picked from the battle area of character mode-1, but only when mode is at
	/// least 1 and that area is 5 or more.
	/// </summary>
	void obj_mov_set(Vector3 tag, Vector3 tag2, int mode){
		int i = 0;
		int n = jsScript2.mv_dat.Length;
		
		float[,] ofs_pos = { 
			{-4.4f, 0.2f, -9.0f},
			{-4.0f, -1.45f, 6.8f},
			{-4.0f, -1.3f, 9.0f},
			{-2.0f, -0.1f, -6.8f},
			{-1.6f, -1.75f, 9.0f},
			{-1.6f, -1.3f, 6.8f},
			{-1.6f, 0.0f, -9.0f},
			{-1.6f, -1.5f, 6.8f},
			{-1.6f, -1.3f, 6.8f},
			{-4.4f, 0.2f, -9.0f},
			{-4.0f, -1.45f, 6.8f},
			{-4.0f, -1.3f, 9.0f},
			{-2.0f, -0.1f, -6.8f},
			{-1.6f, -1.75f, 9.0f},
			{-1.6f, -1.3f, 6.8f},
			{-1.6f, 0.0f, -9.0f},
			{-1.6f, -1.5f, 6.8f},
			{-1.6f, -1.3f, 6.8f},
			{-3.22f, 0.0f, -9.7f},
			{-2.62f, -1.5f, 9.7f},
			{-2.62f, -1.3f, 9.7f},
			{-3.22f, 0.0f, -7.5f},
			{-2.62f, -1.5f, 7.5f},
			{-2.62f, -1.3f, 7.5f},
			{-3.22f, 0.0f, -7.5f},
			{-2.62f, -1.5f, 7.5f},
			{-2.62f, -1.3f, 7.5f},
			{-3.0f, -1.3f,  0.0f},
			{-3.0f, -1.3f,  0.0f},
			{-3.0f, -1.3f,  0.0f},
			{-3.0f, -1.3f,  0.0f},
			{-3.0f, -1.3f,  0.0f},
			{-3.0f, -1.3f,  0.0f},
			{-3.0f, -1.3f,  0.0f},
			{-3.0f, -1.3f,  0.0f},
			{-3.0f, -1.3f,  0.0f},
			{-4.1f, 0.37f,  3.0f},
			{-4.3f, -1.93f,  3.0f},
			{-4.3f, -1.93f,  3.0f},
			{-2.7f, -0.63f,  3.0f},
			{-1.56f, -1.63f, 3.0f},
			{-1.56f, -1.63f, 3.0f},
			{-1.9f, -2.0f, 3.0f},
			{-1.9f, -2.0f, 3.0f},
			{-1.9f, -2.0f, 3.0f}
		};
		
		for( i = 0; i < n; i ++ ){
			if( jsScript2.mv_dat[i].mode == 0 ){
				jsScript2.mv_dat[i].x += tag2.x;
				jsScript2.mv_dat[i].y += tag2.y;
				jsScript2.mv_dat[i].z += tag2.z;
			}
			else if( jsScript2.mv_dat[i].mode == 2 ){
				if( mode >= 1 && Glb.Wk.game_system.gameLibWork.btl_chr_area[mode - 1] >= 5 ){
					// Takes the area minus 5, rounded down to a multiple of 3: area 11 gives
					// (6/3)*3 = row 6.
					int adrs = ( (Glb.Wk.game_system.gameLibWork.btl_chr_area[mode - 1] - 5)/3 ) * 3;
					jsScript2.mv_dat[i].x += ofs_pos[adrs,0];
					jsScript2.mv_dat[i].y += ofs_pos[adrs,1];
					jsScript2.mv_dat[i].z += ofs_pos[adrs,2];
				}
			}
			else if( jsScript2.mv_dat[i].mode == 1 ){
				if( mode >= 1 && Glb.Wk.game_system.gameLibWork.btl_chr_area[mode - 1] >= 5 ){
					// Takes the area minus 5 modulo 3, so only rows 0 to 2 are reached: area 11
					// gives 6%3 = row 0.
					int adrs = ( (Glb.Wk.game_system.gameLibWork.btl_chr_area[mode - 1] - 5)%3 );
					jsScript2.mv_dat[i].x += ofs_pos[adrs,0];
					jsScript2.mv_dat[i].y += ofs_pos[adrs,1];
					jsScript2.mv_dat[i].z += ofs_pos[adrs,2];
				}
			}
			else if( jsScript2.mv_dat[i].mode == 3 ){
				jsScript2.mv_dat[i].x += tag.x;
				jsScript2.mv_dat[i].y += tag.y;
				jsScript2.mv_dat[i].z += tag.z;
			}
		}
	}
	
	void se_wait_set(float vol){
		jsScript3.set_vol = vol;
		// Uses the same req_efe_delay that mov_set adds to Move.wait.
		jsScript3.pro_wait = Glb.Wk.game_system.req_efe_delay;
	}
	
	void mov_set(Vector3 tag, Vector3 tag2){
		// With bothTagflg set, trigger and target shift by one vector: tag2, or tag when drainFlg
		// is nonzero. Otherwise trigger follows tag and target follows tag2.
		if( jsScript.bothTagflg != 0 ){
			if( jsScript.drainFlg == 0 ){
				jsScript.trigger += tag2;
				jsScript.target += tag2;
			}
			else{
				jsScript.trigger += tag;
				jsScript.target += tag;
			}
		}
		else{
			jsScript.trigger += tag;
			jsScript.target += tag2;
		}
		
		// Adds rather than replaces, so a wait set on the prefab keeps its value plus the
		// requested delay.
		jsScript.wait += Glb.Wk.game_system.req_efe_delay;
	}
	
	void look_at_set(Vector3 tag2){
		js_LookAt.trigger += tag2;
	}
	
	void obj_cam_set(Vector3 tag, Vector3 tag2){
		c_cmp.act_ver += tag;
		c_cmp.tag_ver += tag2;
		
		// Both camera helpers also hand over the current camera object gcam_kp.
		c_cmp.now_cam_obj = Glb.Wk.game_system.gcam_kp;
	}
	void obj_cam_set2(Vector3 tag, Vector3 tag2){
		c_cmp2.act_ver += tag;
		c_cmp2.tag_ver += tag2;
		
		c_cmp2.now_cam_obj = Glb.Wk.game_system.gcam_kp;
	}
	
	//共通の位置計算、アタッチスクリプト判定処理
	//実行するスクリプトによって動作する機能の情報格納数値を設定する処理
	public void make_particle2( //プレハブファイル検索名
							   string fname,
							   //原点位置
							   float x, float y, float z,
							   //基のスケール数値
							   float sx, float sy, float sz,
							   //プレハブオブジェクトのY方向回転角
							   float rot_y,
							   //X方向進行方向指定
							   // 1.0f = 右向き※エフェクト未対応
							   //-1.0f = 左向き
							   float x_vec,
							   //トリガーの飛来先位置
							   Vector3 tag,
							   //ターゲットの飛来先位置
							   Vector3 tag2,
							   //SE音量
							   float vol,
							   //オブジェクトネーム
							   string par_name,
							   //マスターフラグ
							   int mode,
							   //移動フラグ
							   bool mo_flg
							   ){
		//現在は、プレハブオブジェクトの作成と、
		//作成されたプレハブオブジェクトの子孫オブジェクトの検索作成、
		//プレハブオブジェクトにアタッチ（添付）されているスクリプトの名前の取得を行い、
		//該当するスクリプトに設定項目が存在する場合、設定項目への
		//基の情報の追加を行っている
		
		//プレハブオブジェクトの作成
		Object res = Resources.Load( fname );
		GameObject obj = ( res != null ) ? (GameObject)GameObject.Instantiate( res ) : null;
		
		// Static props play silently; vol is reused below for SeWait and for every AudioSource.
		if( mo_flg == false ) vol = 0.0f;
		
		//プレハブオブジェクトの作成チェック
		if( obj != null ){
			//プレハブの添付物チェツク
			Transform[] transforms;
			
			// Mirrors the prefab's own x by x_vec before rotating. Translate then uses Space.Self,
			// so the x,y,z offset follows the rotated axes.
			obj.transform.position = new Vector3( obj.transform.position.x*x_vec , obj.transform.position.y ,obj.transform.position.z );
			
			//方向修正
			obj.transform.Rotate( new Vector3(0.0f,rot_y,0.0f), Space.Self );
			
			//位置の修正
			obj.transform.Translate( new Vector3( x, y, z),Space.Self );
							
			//プレハブ毎のスケールの大きさの修正
			obj.transform.localScale = new Vector3( obj.transform.localScale.x*sx,obj.transform.localScale.y*sy,obj.transform.localScale.z*sz );
							
			//表示カメラの取得
			obj.layer = Glb.Wk.game_system.cam_layer;
							
			//親から見た情報の補正　エフェクトのZ座標だけオブジェクトのZ座標に
			if( par_name != "2D" ){
				float target_z;
				// Outside 2D, effects move 5 forward in z, clamped at 30: a prefab at z 27 ends at
				// 30, one at z 10 ends at 15.
				target_z = obj.transform.position.z + 5.0f;
				if( target_z > 30.0f ) target_z = 30.0f;
				obj.transform.position = new Vector3( obj.transform.position.x, obj.transform.position.y, target_z  );
				
				// An empty par_name keeps the clone's default name.
				if( par_name != string.Empty ) obj.name = par_name;
			}
			//プレハブにつけられているオブジェクトの変化作模の取得
			jsScript3 = obj.GetComponent("SeWait") as SeWait;
			if( jsScript3 != null ) se_wait_set( vol );
			
			AudioSource audio_tmp = obj.GetComponent<AudioSource>();
			// When SeWait exists it takes the volume, so AudioSource volumes here and in the loop
			// are left untouched.
			if( audio_tmp != null && jsScript3 == null ) audio_tmp.volume = vol;
			
			//レイヤーの指定
			transforms = obj.GetComponentsInChildren<Transform>();
			int i, n;
			n = transforms.Length;
			for(i = 0; i < n; i++){
				//レイヤーの指定
				transforms[i].gameObject.layer = Glb.Wk.game_system.cam_layer;
			
				//SEの音量調整
				audio_tmp = transforms[i].gameObject.GetComponent<AudioSource>();
				if( audio_tmp != null && jsScript3 == null ) audio_tmp.volume = vol;
				
				//引数の判定とスクリプトの基の指定
				//プレハブオブジェクトにアタッチ（添付）されているスクリプトの名前の取得
				jsScript = transforms[i].gameObject.GetComponent("Move") as Move;
				if( jsScript != null ){
					// Paths with worldFlg 0 are shifted by the battle positions; any other value
					// marks a 2D path shifted by the spawn origin instead.
					if( jsScript.worldFlg == 0){
						mov_set(tag,tag2);
					}
					else{
						//2D画面のとき　位置補正
						if( jsScript.trigger.x != 0 || jsScript.target.x != 0 ){
							jsScript.trigger.y += y;
							jsScript.target.y += y;
						}
						else if( jsScript.trigger.y != 0 || jsScript.target.y != 0 ){;
							jsScript.trigger.x += x;
							jsScript.target.x += x;
						}
						jsScript.trigger.z += z;
						jsScript.target.z += z;
					}
				}
				
				//引数の判定とスクリプトの基の指定
				//プレハブオブジェクトにアタッチ（添付）されているスクリプトの名前の取得
				js_LookAt = transforms[i].gameObject.GetComponent("LookAt") as LookAt;
				if( js_LookAt != null ) look_at_set(tag2);
			}
			
			// Root-only lookups; these fields must be set here because obj_mov_set and obj_cam_set
			// read them instead of taking parameters.
			jsScript2 = obj.GetComponent("chr_mov") as chr_mov;
			
			c_cmp = obj.GetComponent("cam_set") as cam_set;
			c_cmp2 = obj.GetComponent("cam_set2") as cam_set2;
			obj_sta = obj.GetComponent("ObjStalker") as ObjStalker;
			
			//置物の場合
			if( mo_flg == false ){
				//chr_mov制御無効
				if( jsScript2 != null ){
					jsScript2.enabled = false;
				}
				//モーションの制御を無効
				m_cmp = obj.GetComponent("motion") as motion;
				if( m_cmp != null ){
					m_cmp.enabled = false;
				}
				
				//回転制御の停止
				r_cmp = obj.GetComponent("chr_rot") as chr_rot;
				if( r_cmp != null ){
					r_cmp.enabled = false;
				}
				
				//カメラ移動制御の停止
				if( c_cmp != null ){
					c_cmp.enabled = false;
				}
				if( c_cmp2 != null ){
					c_cmp2.enabled = false;
				}
				
				//スケール制御の停止
				s_cmp = obj.GetComponent("chr_scale") as chr_scale;
				if( s_cmp != null ){
					s_cmp.enabled = false;
				}
			}
			//置物との支決定
			//置物としての動作のモーション性能の制限
			else{
				//chr_mov　動作場所の決定
				if( jsScript2 != null ) obj_mov_set(tag,tag2,mode);
				
				//表示カメラを入れ替える
				if( c_cmp != null ) obj_cam_set(tag,tag2);
				if( c_cmp2 != null ) obj_cam_set2(tag,tag2);
				
				//マスターiｄの初期設定
				if( obj_sta != null ) obj_sta.tag_obj = Glb.Wk.game_system.now_act_ply_obj;
			}
			
			
		}
		else{
			//オブジェクトの作成エラー時、エフェクトキューを戻す
			Glb.Wk.game_system.req_efe_idx--;
		}
	}
	
	void Update () {
	}
}
