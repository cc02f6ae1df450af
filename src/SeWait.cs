/*
 * Plays its object's AudioSource once, pro_wait seconds after the effect appears, at volume
 * set_vol. ParticleScript2 sets both (the effect delay and the sound-effect volume).
 */
using UnityEngine;

[System.Serializable]
public class SeWait : MonoBehaviour {
	public float set_vol;
	public float pro_wait;
	private AudioSource se;
	private float act_time;
	private bool play_flg;

	void Awake(){
		se = gameObject.GetComponent<AudioSource>();
	}

	void Start () {
		act_time = 0.0f;
		play_flg = false;
	}

	void Update () {
		if(play_flg == false && act_time >= pro_wait){
			play_flg = true;
			if(se != null){
				se.volume = set_vol;
				se.Play();
			}
		}
		act_time += Time.deltaTime;
	}
}
