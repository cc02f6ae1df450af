/*
 * Rotates the acting object using timed entries. An entry with an all-zero axis blends the
 * rotation back to kp_qua. Any other entry first records kp_qua once, then each frame resets to
 * kp_qua and applies angle times the elapsed fraction. It spins about the object's own axis when
 * only y is set, and otherwise about the position of its child named "body". A negative time
 * instead applies the full angle once per frame for -time frames, counted in plus_cnt.
 */
using UnityEngine;

[System.Serializable]
public class RotData{
	public float x;
	public float y;
	public float z;
	public float angle;
	public float time;//移動時間
	public float wait;//ウェイト
};

[System.Serializable]
public class chr_rot : MonoBehaviour {
	public RotData[] r_dat;
	private GameObject kp_act_obj;
	private Vector3	now_pos;
	private float act_time;
	private int   tbl_len;
	private bool[] fset_flg;
	private bool[] end_flg;
	private Vector3		body_pos;
	private Quaternion	kp_qua;
	private Quaternion	now_qua;
	private Vector3		kp_pos;
	private Transform[] trans;
	/// <summary>
	/// plus_cnt counts frames for negative-time entries. Being a byte, it holds at most 255.
	/// </summary>
	private byte[] plus_cnt;
	private bool body_pos_get_flg;

	void Awake(){
		kp_act_obj = Glb.Wk.game_system.now_act_ply_obj;
		tbl_len = r_dat.Length;//テーブル要素数を取得
		for(int i=0;i<tbl_len;i++){
			r_dat[i].wait += Glb.Wk.game_system.req_efe_delay;//待ち時間を取得
		}
	}
	
	void Start () {
		//初期化
		act_time = 0.0f;
		body_pos_get_flg = false;
		// Start requires the acting object to exist, because its child transforms are read at
		// once.
		trans = kp_act_obj.GetComponentsInChildren<Transform>();
		fset_flg = new bool[tbl_len];
		end_flg = new bool[tbl_len];
		plus_cnt = new byte[tbl_len];
	}
	
	void Update () {
		for(int i=0;i<tbl_len;i++){
			if(r_dat[i].wait <= act_time && end_flg[i] == false){
				float time,t4,angle;
				int t2;
				// An all-zero axis means return to the rotation saved by the first axis entry.
				if(r_dat[i].x == 0 && r_dat[i].y == 0 && r_dat[i].z == 0){
					if(fset_flg[i] == false){
						if(r_dat[i].wait == 0)
						{
							now_qua = kp_qua;
						}
						else{
							now_qua = kp_act_obj.transform.rotation;
						}
						fset_flg[i] = true;
					}
					time = (r_dat[i].time == 0) ? 1 : (act_time - r_dat[i].wait) / r_dat[i].time;
					if(time >= 1){
						time = 1;
						kp_act_obj.transform.rotation = kp_qua;
						end_flg[i] = true;
					}
					else{
						kp_act_obj.transform.rotation = Quaternion.Lerp(now_qua, kp_qua, time);
					}
				}
				else{
					{
						// The "body" child position is looked up again every frame, so the pivot
						// follows the body as it moves.
						trans = kp_act_obj.GetComponentsInChildren<Transform> ();
						t4 = trans.Length;
						for(t2 = 0;t2 < t4;t2++){
							if(string.Compare(trans[t2].gameObject.name, "body") == 0){
								body_pos = trans[t2].position;
								break;
							}
						}
					}
					// The base rotation is captured only once, so later axis entries also turn
					// relative to that same starting orientation.
					if(body_pos_get_flg == false){
						body_pos_get_flg = true;
						kp_qua = kp_act_obj.transform.rotation;
					}

					angle = r_dat[i].angle;
					if(r_dat[i].time > 0){
						time = (act_time - r_dat[i].wait) / r_dat[i].time;
						if(time >= 1){
							time = 1;
							kp_act_obj.transform.rotation = kp_qua;
							end_flg[i] = true;
						}
						else{
							// For example, angle 90, time 2 and one second past the wait apply 45
							// degrees to kp_qua.
							angle = r_dat[i].angle * time;
						}
						// Resetting to kp_qua every frame makes the angle absolute rather than
						// adding up across frames. On the last frame the full angle is applied.
						kp_act_obj.transform.rotation = kp_qua;//加算していくのでクォータニオンを保持しておかなくちゃいけない
					}
					
					if(r_dat[i].x == 0 && r_dat[i].y != 0 && r_dat[i].z == 0){
						kp_act_obj.transform.Rotate(new Vector3(r_dat[i].x, r_dat[i].y, r_dat[i].z), angle);
					}
					else{
						kp_act_obj.transform.RotateAround(body_pos, new Vector3(r_dat[i].x,r_dat[i].y,r_dat[i].z), angle);
					}
					
					//経過時間の判定
					if(r_dat[i].time > 0){
						if(r_dat[i].wait+r_dat[i].time < act_time){
							end_flg[i] = true;
						}
					}
					else{
						// With time -3, the angle is added three times, one per frame, and the
						// entry ends when the count reaches 3. A time of 0 applies it once.
						plus_cnt[i] ++;
						if(r_dat[i].time*-1 <= plus_cnt[i]){
							end_flg[i] = true;
						}
					}
				}
			}
		}
		//経過時間加算
		act_time += Time.deltaTime;
	}
}
