/*
 * Plays a timed camera table like cam_set, but the look direction is given as Euler angles and
 * interpolated as a rotation rather than as a look-at point. Awake shifts waits by req_efe_delay
 * and captures the default camera. Start adds act/tag offsets to positions only. Each frame,
 * Update moves every active entry from its captured start state toward its target, or back to the
 * default for "end" entries, writing to game_system and the camera.
 */
using UnityEngine;

[System.Serializable]
public class CamData2{
	public string PosMode;
	public float camPosX;
	public float camPosY;
	public float camPosZ;
	public string LookMode;
	/// <summary>
	/// LookAngX to LookAngZ are Euler angles in degrees, turned into a rotation with
	/// Quaternion.Euler.
	/// </summary>
	public float LookAngX;
	public float LookAngY;
	public float LookAngZ;
	public float wait;
	public float camFov = 20;
	public float moveTime = 1;
};

[System.Serializable]
public class cam_set2 : MonoBehaviour
{
	/*	camPosX//カメラ座標
		camPosY
		camPosZ
		camFov//カメラビューポート
		LookAngX//カメラの向き
		LookAngY
		LookAngZ
		wait//ウェイト
		moveTime//カメラの移動にかかる時間
*/
	public CamData2[] c_dat;
    public GameObject now_cam_obj;
	public Vector3 act_ver;//アクションの時にずらす分
	public Vector3 tag_ver;//タグの時にずらす分
	/// <summary>
	/// These defaults are read in Awake, before any entry has moved the camera.
	/// </summary>
	private Vector3 kp_pos;
	private Vector3 now_pos;

	private Quaternion kp_rot;
	private Quaternion now_rot;
	
	private float kp_fov;
	private float now_fov;
	private float act_time;
	private int   tbl_len;
	private bool[] end_flg;
	private bool[] fset_flg;
	/*	PosMode///カメラの座標モード
		def//defの座標に戻る
		act//アクションの時に戻る
		tag//タグの時に戻る
		off//座標は動かさない
		end//リザルトの時に戻る
		
		LookMode
		def//defの座標に戻る
		act//アクションの時に戻る
		tag//タグの時に戻る
		off//座標は動かさない
		end///リザルトの時に戻る
*/	void Awake(){
		kp_pos = Glb.Wk.game_system.def_cam_pos;
		kp_rot = Glb.Wk.game_system.def_cam_rot;
		kp_fov = Glb.Wk.game_system.field_of_view;
		tbl_len = c_dat.Length;//テーブル要素数を取得
		for(int i=0;i<tbl_len;i++){
			// For example, wait 1.0 with a delay of 0.3 makes the entry begin at act_time 1.3.
			c_dat[i].wait += Glb.Wk.game_system.req_efe_delay;//待ち時間を取得
		}
	}
	void Start () {
		//初期化
		for(int i=0;i<tbl_len;i++){
			// Only positions get offsets. The angles are used as given because they are not
			// coordinates.
			if(c_dat[i].PosMode == "act"){
				c_dat[i].camPosX += act_ver.x;
				c_dat[i].camPosY += act_ver.y;
				c_dat[i].camPosZ += act_ver.z;
			}
			else if(c_dat[i].PosMode == "tag"){
				c_dat[i].camPosX += tag_ver.x;
				c_dat[i].camPosY += tag_ver.y;
				c_dat[i].camPosZ += tag_ver.z;
			}

		}
		act_time = 0.0f;
		end_flg = new bool[tbl_len];
		fset_flg = new bool[tbl_len];
	}
	void Update () {
		float time;
		Ray ray = now_cam_obj.GetComponent<Camera>().ViewportPointToRay (new Vector3(0.5f,0.5f,0.0f));
		for(int i=0;i<tbl_len;i++){
			// An entry runs from the frame act_time reaches its wait until end_flg is set.
			if(c_dat[i].wait <= act_time && end_flg[i] == false){
				if(fset_flg[i] == false){
					// Start values are captured once per entry, from the defaults when its wait is
					// exactly zero and otherwise from the current shared camera.
					if(c_dat[i].wait == 0)
					{
						now_pos = kp_pos;
						now_rot = kp_rot;
						now_fov = kp_fov;
					}
					else{
						now_pos = Glb.Wk.game_system._cam;
						now_rot = Glb.Wk.game_system._rot;
						now_fov = Glb.Wk.game_system.field_of_view;
					}
					fset_flg[i] = true;
				}
				// An "end" entry blends the shared position and rotation back to the defaults. The
				// FOV goes back to kp_fov only if the entry started at a different value.
				if(c_dat[i].PosMode == "end" || c_dat[i].LookMode == "end"){	//リザルト時
					if(c_dat[i].moveTime != 0){
						// For example, wait 2, moveTime 0.5 and act_time 2.25 give 0.5. A moveTime
						// of 0 means finish at once.
						time = (act_time - c_dat[i].wait) / c_dat[i].moveTime;
					}
					else{
						time = 1;
					}
					if(time >= 1){
						time = 1;
						if(c_dat[i].LookMode != "off"){
							Glb.Wk.game_system._rot = kp_rot;
						}
						if(c_dat[i].PosMode != "off"){
							Glb.Wk.game_system._cam = kp_pos;
						}
						if(kp_fov != now_fov){
							Glb.Wk.game_system.field_of_view = kp_fov;
						}
						end_flg[i] = true;
					}
					else{
						if(c_dat[i].LookMode != "off"){
							Glb.Wk.game_system._rot = Quaternion.Lerp(now_rot,kp_rot,time);
						}
						if(c_dat[i].PosMode != "off"){
							Glb.Wk.game_system._cam = Vector3.Lerp(now_pos,kp_pos,time);
						}
						if(kp_fov != now_fov){
							Glb.Wk.game_system.field_of_view = Mathf.Lerp(now_fov,kp_fov,time);
						}
					}
				}
				else{
					if(c_dat[i].moveTime != 0){
						time = (act_time - c_dat[i].wait) / c_dat[i].moveTime;
					}
					else{
						time = 1;
					}
					if(time >= 1){
						if(c_dat[i].PosMode != "off"){
							Glb.Wk.game_system._cam = new Vector3(c_dat[i].camPosX,c_dat[i].camPosY,c_dat[i].camPosZ);
							// time is at least 1 here and Mathf.Lerp clamps it, so this yields
							// exactly camFov.
							Glb.Wk.game_system.field_of_view = Mathf.Lerp(now_fov,c_dat[i].camFov,time);
							now_cam_obj.GetComponent<Camera>().transform.position = Glb.Wk.game_system._cam;
							now_cam_obj.GetComponent<Camera>().fieldOfView = Glb.Wk.game_system.field_of_view;
						}
						if(c_dat[i].LookMode != "off"){
							// The final rotation is set directly from the angles so the step ends
							// exactly on target.
							Glb.Wk.game_system._rot = Quaternion.Euler(new Vector3(c_dat[i].LookAngX,c_dat[i].LookAngY,c_dat[i].LookAngZ));
							now_cam_obj.GetComponent<Camera>().transform.rotation = Glb.Wk.game_system._rot;
						}
						time = 1;
						
						end_flg[i] = true;
					}
					else{
						if(c_dat[i].PosMode != "off"){
							Glb.Wk.game_system._cam = Vector3.Lerp(now_pos,new Vector3(c_dat[i].camPosX,c_dat[i].camPosY,c_dat[i].camPosZ),time);
							Glb.Wk.game_system.field_of_view = Mathf.Lerp(now_fov,c_dat[i].camFov,time);
							now_cam_obj.GetComponent<Camera>().transform.position = Glb.Wk.game_system._cam;
							now_cam_obj.GetComponent<Camera>().fieldOfView = Glb.Wk.game_system.field_of_view;
						}
						if(c_dat[i].LookMode != "off"){
							// Quaternion.Lerp from the captured rotation gives the in-between
							// orientation for this fraction.
							Glb.Wk.game_system._rot = Quaternion.Lerp(now_rot, Quaternion.Euler(new Vector3(c_dat[i].LookAngX,c_dat[i].LookAngY,c_dat[i].LookAngZ)),time);
							now_cam_obj.GetComponent<Camera>().transform.rotation = Glb.Wk.game_system._rot;
						}
					}
				}
			}
		}
		// Elapsed time is advanced once per frame for all entries together.
		act_time += Time.deltaTime;
	}
}
