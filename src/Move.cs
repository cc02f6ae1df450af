/*
 * Carries its object from trigger to target. The move starts once wait seconds have passed and
 * takes time seconds; until then the object waits at trigger. The flags are read only by
 * ParticleScript2 when it spawns the effect: worldFlg 0 shifts trigger by tag and target by tag2
 * (the two battle positions given to make_particle2), unless bothTagflg shifts both by one of
 * them (tag when drainFlg is set, else tag2); any other worldFlg shifts the path by the spawn
 * origin.
 */
using UnityEngine;

[System.Serializable]
public class Move : MonoBehaviour {
	public Vector3 trigger;
	public Vector3 target;
	public float wait;
	public float time;
	public int worldFlg;
	public int bothTagflg;
	public int drainFlg;
	private float act_time;

	void Start () {
		act_time = 0.0f;
		transform.position = trigger;
	}

	void Update () {
		if(act_time >= wait){
			// A time of 0 jumps straight to the target; Lerp clamps past the end.
			float t = 1;
			if(time > 0) t = (act_time - wait) / time;
			transform.position = Vector3.Lerp(trigger, target, t);
		}
		act_time += Time.deltaTime;
	}
}
