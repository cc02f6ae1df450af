/*
 * Builds the 2D drawing layers: six cameras, each paired with a mesh object, plus preallocated
 * quad buffers and a clip stack. It then sets up an orthographic camera letterboxed to the display
 * size. g2d_init stores disp_width and disp_height, which g2d_camera_init divides by, so g2d_init
 * runs first. The culling mask of camera is cleared so it draws nothing itself.
 */
using System.Collections.Generic;
using UnityEngine;

///////////////////////////////////////////////////////////////////////////////
//メッシュによる２次元制御
//
///////////////////////////////////////////////////////////////////////////////
public partial class gameSystem {
	private float	disp_height;
	private float	disp_width;
	private GameObject[]	gcam_tbl								= new GameObject[7];
	private GameObject[]	gobj2d_tbl							= new GameObject[7];
	private int	screen_rotate;

	//////////////////////////////////
	//下層２次元カメラ取得有効／無効
	public void g2d_camera_enable()
	{
		// Covers slots 1 to 6 only, since g2d_init leaves slot 0 null.
		for (int i=1; i<6+1; i++) {
			if (gcam_tbl[i]!=null) {
				gcam_tbl[i].GetComponent<Camera>().enabled = true;
			}
		}
	}
	public void g2d_camera_disable()
	{
		for (int i=1; i<6+1; i++) {
			if (gcam_tbl[i]!=null) {
				gcam_tbl[i].GetComponent<Camera>().enabled = false;
			}
		}
	}

	//GameObject２次元描画
	private void g2d_init(int w, int h)
	{
		camera.cullingMask = 0;

		//レイヤーを登録
		gcam_tbl[0] = null;
		for (int i=1; i<7; i++) {
			gcam_tbl[i] = new GameObject();
			gcam_tbl[i].name = "camera " + i;

			gcam_tbl[i].AddComponent<Camera>();

			// Layer 1 clears to solid black; the other layers clear only depth and keep the colour
			// already drawn.
			if (i==1) {
				gcam_tbl[i].GetComponent<Camera>().clearFlags = CameraClearFlags.SolidColor;
				gcam_tbl[i].GetComponent<Camera>().backgroundColor = new Color(0f,0f,0f);
			} else {		
				gcam_tbl[i].GetComponent<Camera>().clearFlags = CameraClearFlags.Depth;
			}

			gobj2d_tbl[i] = new GameObject();
			gobj2d_tbl[i].name = "mesh " + i;
			gobj2d_tbl[i].AddComponent<MeshFilter>();
			gobj2d_tbl[i].AddComponent<MeshRenderer>();

			MeshRenderer mr = gobj2d_tbl[i].GetComponent<MeshRenderer>();
			mr.receiveShadows = false;
			mr.castShadows = false;

			MeshFilter mf = gobj2d_tbl[i].GetComponent<MeshFilter>();
			mf.mesh = new Mesh();
			layer_zoom[i] = 1.0f;
		}
		mtl_dict = new Dictionary<long, int>();
		mtl_idx = 0;
		
		// Room for 5000 quads, each with four vertices, UVs and colours.
		for (int i=0; i<5000; i++) {
			req_vert[i] = new Vector3[4];
			req_uv[i] = new Vector2[4];
			req_col[i] = new Color[4];
		}
		
		pofs = 0.0f;
		draw_pofs = 0.0f;
		
		tex_font_init();

		for (int i=0; i<10; i++) {
			save_clip[i] = new int[4];
		}
		disp_width = w;
		disp_height = h;
		setClip(-screen_ofx, -screen_ofy, screen_width, screen_height);
		save_clip_idx = 0;
		clip_enable_flg = true;
	}
	
	//カメラの初期化
	private void g2d_camera_init(float zoom)
	{
		float scale_x = ((float)camera.pixelWidth)/disp_width;			//一画面目の画面倍率x
		float scale_y = ((float)camera.pixelHeight)/disp_height;		//一画面目の画面倍率y

		float x, y, w, h;

		bool GAMECENTER_AND_GPGMESH=true;			//処理一本化終了後、制御消す（配布物確認の為）
		gcam.GetComponent<Camera>().depth = cam_layer;
		gcam.GetComponent<Camera>().cullingMask = 1<<cam_layer;

		//画面サイズに合わせて倍率を決戦
		if (scale_x<scale_y) {
			view_scale = scale_x;
		} else {
			view_scale = scale_y;
		}
		
		//二画面目以降の倍率
		w = disp_width*view_scale;
		h = disp_height*view_scale;
		x = (((float)camera.pixelWidth)-w)/2.0f;
		y = (((float)camera.pixelHeight)-h)/2.0f;
		
		//二画面目以降の表示Rect
		if (GAMECENTER_AND_GPGMESH==true) {
			gcam.GetComponent<Camera>().rect = new Rect(x/camera.pixelWidth, y/camera.pixelHeight, w/camera.pixelWidth, h/camera.pixelHeight);
			// disp_height/2 is integer division, done before zoom divides the result.
			gcam.GetComponent<Camera>().orthographicSize = ((float)(disp_height/2)/zoom);
		}
		view_x = x;
		view_y = y;

		//orthographicカメラに切り替え
		gcam.GetComponent<Camera>().orthographic = true;
		gcam.GetComponent<Camera>().near = 0.3f;
		gcam.GetComponent<Camera>().far  = 5001.0f;
		// The camera sits at z 5000 facing -Z with far 5001, so geometry from about z 4999.7 down
		// to z -1 is visible.
		gcam.GetComponent<Camera>().transform.position = new Vector3(disp_width/2+0.5f, disp_height/2+0.5f, 5000.0f);

		if (screen_rotate==0) {
			// A half turn about X faces -Z with Y pointing down, so y grows downward from the top.
			// The half turn about Y used for a rotated screen mirrors X instead.
			gcam.GetComponent<Camera>().transform.rotation = new Quaternion(1,0,0,0);
		} else {
			gcam.GetComponent<Camera>().transform.rotation = new Quaternion(0,1,0,0);
		}
	}
}
