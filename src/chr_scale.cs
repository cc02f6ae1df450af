/*
 * Scales the acting object through timed targets. The target values are multiplied by the object's
 * recorded scale in Awake, so the table is relative. Each entry then moves localScale from the
 * scale captured when it starts to its target over time seconds.
 */
using UnityEngine;

[System.Serializable]
public class ScaleData{
	public float x;
	public float y;
	public float z;
	public float wait;//ウェイト
	public float time;//移動時間
};


[System.Serializable]
public class chr_scale : MonoBehaviour {
	public ScaleData[] sc_dat;
	private GameObject kp_act_obj;
	private Vector3	now_scale;
	private Vector3	kp_scale;
	private float act_time;
	private int   tbl_len;
	private bool[] fset_flg;
	private bool[] end_flg;
	
	void Awake(){
		kp_act_obj = Glb.Wk.game_system.now_act_ply_obj;
		kp_scale = Glb.Wk.game_system.now_act_ply_scale;
		tbl_len = sc_dat.Length;//テーブル要素数を取得
		for(int i=0;i<tbl_len;i++){
			sc_dat[i].wait += Glb.Wk.game_system.req_efe_delay;//待ち時間を取得
			// For example, a table x of 2 on an object with scale 0.5 gives a target of 1.0.
			sc_dat[i].x *= kp_scale.x;
			sc_dat[i].y *= kp_scale.y;
			sc_dat[i].z *= kp_scale.z;
		}
	}
	
	void Start () {
		//初期化
		act_time = 0.0f;
		fset_flg = new bool[tbl_len];
		end_flg = new bool[tbl_len];
	}
	
	void Update () {
		float t2;
		float time_pid = 1;
		for(int i=0;i<tbl_len;i++){
			if(sc_dat[i].wait <= act_time){
				if(fset_flg[i] == false){
					// A wait of exactly zero starts from the recorded scale. Later entries start
					// from the object's current localScale.
					if(sc_dat[i].wait == 0)
					{
						now_scale = kp_scale;
					}
					else if(kp_act_obj != null){
						now_scale = kp_act_obj.transform.localScale;
					}
					fset_flg[i] = true;
				}
				t2 = act_time - sc_dat[i].wait;
				if(end_flg[i] == false){
					if(sc_dat[i].time != 0){
						// The fraction of time elapsed. time 0 skips this and the entry completes
						// on its first frame.
						time_pid = (act_time - sc_dat[i].wait)/sc_dat[i].time;
					}
					
					if(time_pid >= 1 || sc_dat[i].time == 0){
						time_pid = 1;
						end_flg[i] = true;
					}
					// A null acting object leaves the scale untouched while the entries still
					// finish.
					if(kp_act_obj != null){kp_act_obj.transform.localScale = Vector3.Lerp(now_scale,new Vector3(sc_dat[i].x,sc_dat[i].y,sc_dat[i].z),time_pid);}
				}
			}
		}
		//経過時間加算
		act_time += Time.deltaTime;
	}
}
