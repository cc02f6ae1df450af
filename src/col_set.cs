/*
 * Fades the colour of every material on this object and its child renderers. Each ColSet entry,
 * from its wait onward, moves each material from the colour read on the entry's first frame to r,
 * g, b, a divided by 255 over time seconds. _TintColor is used in preference to _Color, and
 * materials with neither property are skipped.
 */
using UnityEngine;

[System.Serializable]
public class ColSet
{
	/// <summary>
	/// Colour channels are given in the 0 to 255 range and divided by 255 when applied. For
	/// example, 128 becomes about 0.502.
	/// </summary>
	public int r;
	public int g;
	public int b;
	public int a;
	public float time;
	public float wait;
};

[System.Serializable]
public class col_set : MonoBehaviour
{
	public ColSet[] c_set;
	private Renderer[] ren;
	private bool[] fset_flg;
	private bool[] end_flg;
	/// <summary>
	/// kp_col is indexed by [entry][renderer][material] and holds each material's start colour for
	/// that entry.
	/// </summary>
	private Color[][][] kp_col;
	private float act_time;
	private int   tbl_len;
	private int	r_len;
	// Use this for initialization
	void Start () {
		act_time = 0.0f;
		ren = gameObject.GetComponentsInChildren<Renderer>();
		r_len = ren.Length;
		tbl_len = c_set.Length;//テーブル要素数を取得
		kp_col = new Color[tbl_len][][];
		for(int i=0;i<tbl_len;i++){
			kp_col[i] = new Color[r_len][];
			for(int j=0;j<r_len;j++){
				kp_col[i][j] = new Color[ren[j].materials.Length];
			}
		}
		fset_flg = new bool[tbl_len];
		end_flg = new bool[tbl_len];
	}
	
	// Update is called once per frame
	void Update () {
		int i,j,k,l;
		float time;
		bool tf;
		Color col = new Color(0f,0f,0f,0f);
		for(i=0;i<tbl_len;i++){
			if(c_set[i].wait <= act_time && end_flg[i] == false){
				// For example, wait 1, time 0.5 and act_time 1.25 give 0.5. Unlike the other
				// scripts, wait is not shifted by a global delay.
				time = (c_set[i].time == 0) ? 1 : (act_time - c_set[i].wait) / c_set[i].time;
				if(time >= 1){
					time = 1;
					end_flg[i] = true;
				}
				for(j=0;j<r_len;j++){
					l = ren[j].materials.Length;
					for(k=0;k<l;k++){
						tf = true;
						if (ren [j].materials [k].HasProperty ("_TintColor")) {
							col = ren [j].materials [k].GetColor ("_TintColor");
						} else if (ren [j].materials [k].HasProperty ("_Color")) {
							col = ren [j].materials [k].GetColor ("_Color");
						} else {
							tf = false;
						}
						if(tf == true){
							// Start colours are captured only on the entry's first active frame,
							// so later frames keep blending from that fixed base.
							if(fset_flg[i] == false){
								kp_col[i][j][k] = col;
							}
							Color dst = Color.Lerp (kp_col [i] [j] [k], new Color (c_set [i].r / 255f, c_set [i].g / 255f, c_set [i].b / 255f, c_set [i].a / 255f), time);
							if (ren [j].materials [k].HasProperty ("_TintColor")) {
								ren [j].materials [k].SetColor ("_TintColor", dst);
							} else {
								ren [j].materials [k].SetColor ("_Color", dst);
							}
						}
					}
				}
				// The flag is set after all renderers, so every material's start colour is
				// captured in the same frame.
				fset_flg[i] = true;
			}
		}
		act_time += Time.deltaTime;
	}
}
