/*
 * Ends its effect: time seconds after the effect appears (req_efe_delay is added in Awake, as the
 * other effect scripts add it to their waits) the object is destroyed and gives back the count
 * that efe_req added to req_efe_idx, which efe_control waits for before it frees the buffer
 * slots. ParticleScript2 gives the count back itself when no object could be made.
 */
using UnityEngine;

[System.Serializable]
public class efe_end : MonoBehaviour {
	public float time;
	private float act_time;
	private bool end_flg;

	void Awake(){
		time += Glb.Wk.game_system.req_efe_delay;
	}

	void Start () {
		act_time = 0.0f;
		end_flg = false;
	}

	void Update () {
		if(end_flg == false && act_time >= time){
			end_flg = true;
			Glb.Wk.game_system.req_efe_idx--;
			Destroy(gameObject);
		}
		act_time += Time.deltaTime;
	}
}
