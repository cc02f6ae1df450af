/*
 * Plays a table of timed camera steps. Each CamData entry starts once act_time reaches its wait.
 * Over moveTime seconds it then moves the camera position, field of view and look target from the
 * state captured when it started toward the entry's values, or, for "end" entries, back toward the
 * default camera saved in Awake. Results go both to the shared game_system fields (_cam, _rot,
 * field_of_view) and to the camera on now_cam_obj. Awake shifts every wait by req_efe_delay, Start
 * adds the act/tag offsets, and Update then steps every active entry each frame before advancing
 * act_time.
 */
using UnityEngine;

/// <summary>
/// One timed camera step. PosMode and LookMode are compared as strings: "act" and "tag" get offsets
/// added in Start, "off" leaves that part alone, and "end" returns to the default camera. A
/// moveTime of 0 jumps in one frame.
/// </summary>
[System.Serializable]
public class CamData{
	public string PosMode;
	public float  camPosX;
	public float  camPosY;
	public float  camPosZ;
	public string LookMode;
	public float  LookPosX;
	public float  LookPosY;
	public float  LookPosZ;
	public float  wait;
	public float  camFov = 20;
	public float  moveTime = 1.0f;
};

[System.Serializable]
public class cam_set : MonoBehaviour
{
	/*	camPosX//カメラ座標
		camPosY
		camPosZ
		camFov//カメラビューポート
		LookPosX//カメラの向き
		LookPosY
		LookPosZ
		wait//ウェイト
		moveTime//カメラの移動にかかる時間
*/
	public CamData[] c_dat;
    public GameObject now_cam_obj;
	public Vector3 act_ver;//アクションの時にずらす分
	public Vector3 tag_ver;//タグの時にずらす分
	/// <summary>
	/// kp_pos, kp_rot and kp_fov are captured in Awake. They are the target of "end" entries and
	/// the starting state for entries whose wait is zero.
	/// </summary>
	private Vector3 kp_pos;
	/// <summary>
	/// There is one set of start values shared by all entries, so the latest entry to start is the
	/// one that sets them.
	/// </summary>
	private Vector3 now_pos;
	private Vector3 now_look_pos;
	private Quaternion kp_rot;
	private Quaternion now_rot;
	
	private float kp_fov;
	private float now_fov;
	private float act_time;
	private int   tbl_len;
	/// <summary>
	/// end_flg marks an entry as finished. fset_flg marks that its start state has been captured.
	/// </summary>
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
			// The global delay pushes every entry later. For example, wait 0.5 with req_efe_delay
			// 0.2 starts at act_time 0.7.
			c_dat[i].wait += Glb.Wk.game_system.req_efe_delay;//待ち時間を取得
		}
	}
	void Start () {
		//初期化
		for(int i=0;i<tbl_len;i++){
			// The offsets are added once, in Start, after Awake has shifted the waits. Entries
			// with other modes keep their absolute coordinates.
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
			if(c_dat[i].LookMode == "act"){
				c_dat[i].LookPosX += act_ver.x;
				c_dat[i].LookPosY += act_ver.y;
				c_dat[i].LookPosZ += act_ver.z;
			}
			else if(c_dat[i].LookMode == "tag"){
				c_dat[i].LookPosX += tag_ver.x;
				c_dat[i].LookPosY += tag_ver.y;
				c_dat[i].LookPosZ += tag_ver.z;
			}
		}
		act_time = 0.0f;
		end_flg = new bool[tbl_len];
		fset_flg = new bool[tbl_len];
	}
	void Update () {
		float time;
		// This ray goes through the centre of the viewport. The point 10 units along it becomes
		// the starting look target for entries that interpolate where the camera looks.
		Ray ray = now_cam_obj.GetComponent<Camera>().ViewportPointToRay (new Vector3(0.5f,0.5f,0.0f));
		for(int i=0;i<tbl_len;i++){
			// Entries whose waits have passed run in the same frame in table order, so a later
			// entry overwrites the shared fields written by an earlier one.
			if(c_dat[i].wait <= act_time && end_flg[i] == false){
				if(fset_flg[i] == false){
					// Only an entry whose delayed wait is exactly zero starts from the saved
					// default. Every other entry starts from the current shared camera state.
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
					now_look_pos = ray.GetPoint (10.0f);
					fset_flg[i] = true;
				}
				// An "end" entry moves the shared fields back toward the defaults. This branch
				// does not set the camera transform itself.
				if(c_dat[i].PosMode == "end" || c_dat[i].LookMode == "end"){	//リザルト時
					if(c_dat[i].moveTime != 0){
						// The fraction of moveTime elapsed since the entry started. For example,
						// wait 1, moveTime 2 and act_time 2 give 0.5.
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
						// A camFov of 0 or of the default 20 counts as no field-of-view change for
						// this step.
						if(c_dat[i].camFov != 0 && c_dat[i].camFov != 20){
							Glb.Wk.game_system.field_of_view = c_dat[i].camFov;
							now_cam_obj.GetComponent<Camera>().fieldOfView = Glb.Wk.game_system.field_of_view;
						}
						else if(kp_fov != now_fov){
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
						if(c_dat[i].camFov != 0 && c_dat[i].camFov != 20){
							Glb.Wk.game_system.field_of_view = Mathf.Lerp(now_fov,c_dat[i].camFov,time);
							now_cam_obj.GetComponent<Camera>().fieldOfView = Glb.Wk.game_system.field_of_view;
						}
						else if(kp_fov != now_fov){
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
					// On the final step the camera snaps to the exact target and the entry is
					// marked done, so it is never processed again.
					if(time >= 1){
						if(c_dat[i].PosMode != "off"){
							Glb.Wk.game_system._cam = new Vector3(c_dat[i].camPosX,c_dat[i].camPosY,c_dat[i].camPosZ);
							// The field of view is only written together with the position, so a
							// PosMode of "off" also leaves the FOV alone.
							Glb.Wk.game_system.field_of_view = c_dat[i].camFov;
							now_cam_obj.GetComponent<Camera>().transform.position = Glb.Wk.game_system._cam;
							now_cam_obj.GetComponent<Camera>().fieldOfView = Glb.Wk.game_system.field_of_view;
						}
						if(c_dat[i].LookMode != "off"){
							now_cam_obj.GetComponent<Camera>().transform.LookAt(new Vector3(c_dat[i].LookPosX,c_dat[i].LookPosY,c_dat[i].LookPosZ));
							// LookAt computes the rotation, which is then copied back so the
							// shared _rot matches the camera.
							Glb.Wk.game_system._rot = now_cam_obj.GetComponent<Camera>().transform.rotation;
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
							// Moving the look point from where the camera was aiming makes the
							// camera turn smoothly instead of jumping.
							Vector3 dPost = Vector3.Lerp(now_look_pos,new Vector3(c_dat[i].LookPosX,c_dat[i].LookPosY,c_dat[i].LookPosZ),time);
							now_cam_obj.GetComponent<Camera>().transform.LookAt(dPost);

							Glb.Wk.game_system._rot = now_cam_obj.GetComponent<Camera>().transform.rotation;
						}
					}
				}
			}
		}
		// act_time advances after processing, so the first frame is evaluated at time 0.
		act_time += Time.deltaTime;
	}
}
