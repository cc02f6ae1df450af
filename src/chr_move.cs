/*
 * Moves the currently acting object through a table of timed position targets. Each entry, once
 * its delayed wait passes, moves the object from the position captured on its first active frame
 * to its x, y, z over time seconds, then is marked finished.
 */
using UnityEngine;

[System.Serializable]
public class MoveData{
	public int   mode;
	public float x;
	public float y;
	public float z;
	public float wait;//ウェイト
	public float time;//移動時間
};

[System.Serializable]
public class chr_mov : MonoBehaviour {
	public MoveData[] mv_dat;
	/// <summary>
	/// kp_pos is the acting object's position recorded by game_system, used as the start for
	/// entries whose wait is zero.
	/// </summary>
	private Vector3 kp_pos;
	private GameObject kp_act_obj;
	private Vector3	now_pos;
	private float act_time;
	private int   tbl_len;
	private bool[] fset_flg;
	private bool[] end_flg;
	void Awake(){
		kp_act_obj = Glb.Wk.game_system.now_act_ply_obj;
		kp_pos = Glb.Wk.game_system.now_act_ply_pos;
		tbl_len = mv_dat.Length;//テーブル要素数を取得
		for(int i=0;i<tbl_len;i++){
			mv_dat[i].wait += Glb.Wk.game_system.req_efe_delay;//待ち時間を取得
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
		// time_pid starts at 1, so an entry with time 0 jumps straight to its target.
		float time_pid = 1;
		for(int i=0;i<tbl_len;i++){
			if(mv_dat[i].wait <= act_time){
				if(fset_flg[i] == false){
					if(mv_dat[i].wait == 0)
					{
						now_pos = kp_pos;
					}
					else if(kp_act_obj != null){
						now_pos = kp_act_obj.transform.position;
					}
					fset_flg[i] = true;
				}
				t2 = act_time - mv_dat[i].wait;
				if(end_flg[i] == false){
					if(mv_dat[i].time != 0){
						// For example, wait 1, time 2 and act_time 1.5 put the object a quarter of
						// the way to the target.
						time_pid = (act_time - mv_dat[i].wait)/mv_dat[i].time;
					}

					if(time_pid >= 1 || mv_dat[i].time == 0){
						time_pid = 1;
						end_flg[i] = true;
					}
					// When there is no acting object, entries still run to completion but move
					// nothing.
					if(kp_act_obj != null){kp_act_obj.transform.position = Vector3.Lerp(now_pos,new Vector3(mv_dat[i].x,mv_dat[i].y,mv_dat[i].z),time_pid);}
				}
			}
		}
		//経過時間加算
		act_time += Time.deltaTime;
	}
}
