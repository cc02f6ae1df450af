/*
 * Turns its object toward trigger every frame; ParticleScript2 shifts trigger by the target's
 * position when it spawns the effect.
 */
using UnityEngine;

[System.Serializable]
public class LookAt : MonoBehaviour {
	public Vector3 trigger;

	void Update () {
		transform.LookAt(trigger);
	}
}
