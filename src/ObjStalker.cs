/*
 * Follows tag_obj, the acting character that ParticleScript2 hands it: the object keeps the
 * offset it had from tag_obj on its first frame. Without tag_obj it stays where it is.
 */
using UnityEngine;

[System.Serializable]
public class ObjStalker : MonoBehaviour {
	public GameObject tag_obj;
	private Vector3 ofs;

	void Start () {
		if(tag_obj != null){
			Vector3 pos = transform.position;
			Vector3 tag = tag_obj.transform.position;
			ofs = new Vector3(pos.x - tag.x, pos.y - tag.y, pos.z - tag.z);
		}
	}

	void Update () {
		if(tag_obj != null){
			transform.position = tag_obj.transform.position + ofs;
		}
	}
}
