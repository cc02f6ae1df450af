/*
 * Switches the acting object's animation clips from a timed table. When an entry's delayed wait
 * passes, it starts its clip once, guarded by req_flg. An entry named "end" restores the clip
 * recorded in Awake. Once fade_time has elapsed, it stops the clip named in
 * game_system.del_motion_name, or the original clip when that is empty, and clears the entry's
 * name so it is skipped from then on.
 */
using UnityEngine;

[System.Serializable]
public class MotionData{
	public string mo_name;
	public float fade_time;//モーション変更時にどの速度で切り替わるか
	public float wait;	//スタートしてからどれだけ待つかの時間
	/// <summary>
	/// ply_spd sets the playback speed. A negative value rewinds the clip and plays it at the
	/// absolute speed, and 0 leaves the speed unchanged.
	/// </summary>
	public float ply_spd = 1;//モーションの再生速度 
};

[System.Serializable]
public class motion : MonoBehaviour {
	public MotionData[] mo_dat;
	private GameObject kp_act_obj;
	private string		kp_motion_name;
	private byte		kp_act_obj_idx;
	private float		act_time;
	private int			tbl_len;
	private bool[]		req_flg;
	
	void Awake(){
		kp_act_obj_idx = Glb.Wk.game_system.now_act_ply_obj_idx;
		kp_act_obj = Glb.Wk.game_system.now_act_ply_obj;
		// kp_motion_name is the clip the acting object was playing when this effect started, which
		// "end" entries return to.
		kp_motion_name = Glb.Wk.game_system.now_ply_motion_name;
		tbl_len = mo_dat.Length;//テーブル要素数を取得
		for(int i=0;i<tbl_len;i++){
			mo_dat[i].wait += Glb.Wk.game_system.req_efe_delay;//待ち時間を取得
		}
	}
	
	void Start () {
		//初期化
		act_time = 0.0f;
		req_flg = new bool[tbl_len];
	}
	
	void Update () {
		for(int i=0;i<tbl_len;i++){
			// An empty name marks an entry as unused or already finished.
			if(mo_dat[i].mo_name != string.Empty && mo_dat[i].wait <= act_time){//項目が空ならやらない
				// With fade_time 0 this runs on the entry's first frame, stopping the earlier clip
				// before the new one is started below.
				if(act_time - mo_dat[i].wait >= mo_dat[i].fade_time && kp_act_obj != null){
					if(Glb.Wk.game_system.del_motion_name == string.Empty){
						kp_act_obj.GetComponent<Animation>()[kp_motion_name].speed = 1;
						kp_act_obj.GetComponent<Animation>().Stop (kp_motion_name);
					}
					else{
						kp_act_obj.GetComponent<Animation>()[Glb.Wk.game_system.del_motion_name].speed = 1;
						kp_act_obj.GetComponent<Animation>().Stop (Glb.Wk.game_system.del_motion_name);
					}
				}
				if(req_flg[i] == false){
					string mot;
					if(mo_dat[i].mo_name == "end"){
						mot = kp_motion_name;
					}
					else{
						mot = mo_dat[i].mo_name;
						// Recording the new clip in del_motion_name lets a later stop find it.
						// "end" entries do not record anything.
						Glb.Wk.game_system.del_motion_name = mo_dat[i].mo_name;
					}
					if(kp_act_obj != null){
						// This game_system call receives the object index and clip name before
						// playback changes.
						Glb.Wk.game_system.btl_animation_obj_chg_sub(kp_act_obj_idx,mot);
						// Choice of playback: fade_time 0 plays at once, a negative speed rewinds
						// and plays, returning to the original clip blends it to full weight, and
						// any other clip cross-fades over fade_time.
						if(mo_dat[i].fade_time == 0){
							kp_act_obj.GetComponent<Animation>().Play (mot);
						}
						else if(mo_dat[i].ply_spd < 0){
							kp_act_obj.GetComponent<Animation>().Rewind( mot );
							kp_act_obj.GetComponent<Animation>().Play( mot );
						}
						else if(mot == kp_motion_name){
							kp_act_obj.GetComponent<Animation>().Blend( mot , 1 , mo_dat[i].fade_time);	//FadeInは途中から再生したら繋がらない
						}
						else{
							kp_act_obj.GetComponent<Animation>().CrossFade( mot , mo_dat[i].fade_time );
						}
						if(mo_dat[i].ply_spd != 0){
							if(mo_dat[i].ply_spd < 0){
								// A negative ply_spd is applied as its absolute value. For
								// example, -2 gives speed 2.
								kp_act_obj.GetComponent<Animation>()[mot].speed = mo_dat[i].ply_spd*-1;
							}
							else{
								kp_act_obj.GetComponent<Animation>()[mot].speed = mo_dat[i].ply_spd;
							}
						}
					}
					req_flg[i] = true;
				}
				if(act_time - mo_dat[i].wait >= mo_dat[i].fade_time){
					// Clearing the name after the fade ends the entry, and the empty check above
					// then skips it.
					mo_dat[i].mo_name = string.Empty;//もう使わないのでクリア
				}
			}
		}
		act_time += Time.deltaTime;
	}
}
