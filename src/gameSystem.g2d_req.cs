/*
 * Turns each frame's drawing calls into one mesh per camera layer. The draw helpers for images,
 * filled rectangles, gradients, triangles, lines and text append quads or triangles to shared
 * request arrays indexed by req_cnt. They apply the draw offset, the clip rectangle and any
 * rotation as they go. req_flush then sorts those requests (or keeps call order), groups runs with
 * equal flags and texture into submeshes, builds the mesh and fetches a cached material per
 * submesh through makeMaterial. A frame runs req_init, then for each layer g2d_req_init, draw
 * calls and req_flush (which advances cam_layer), and finally req_end; tex_tbl slots 198 and 199
 * hold the two font atlases.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using UnityEngine.UI;

// ゲーム内部のシステム

public partial class gameSystem
{
	public int	cam_layer;
	private int	clip_h;
	private int	clip_w;
	private int	clip_x;
	private int	clip_y;
	private float	draw_ofx;
	private float	draw_ofy;
	private float	draw_pofs;
	private Dictionary<int, string> dynamic_font_tex_dict;
	private int	end_cam_layer;
	private int	font_render_flg;
	private int	font_size;
	private int	g3d_req_cnt;
	private UnityEngine.GameObject	gobj2d;
	private string[]	keep_read_tex_name					= new string[200];
	private int	mtl_idx;
	private Material[]	mtl_tbl								= new Material[500];
	private bool[]	cobj_data_del_flg					= new bool[65];	// one per GSYS.cobj_data_obj slot
	private bool[]	cobj_tex_del_flg						= new bool[200];	// one per tex_tbl slot
	private Dictionary<long, int>	mtl_dict;
	private int[]	mtl_flg								= new int[5000];	// per batch of one req_flush, at most one per request
	private int[]	mtl_s								= new int[5000];
	private int[]	mtl_tcnt								= new int[5000];
	private int[]	mtl_tno								= new int[5000];
	private int[]	req_flg								= new int[5000];
	private int[]	req_mtl								= new int[5000];
	private int[]	req_tno								= new int[5000];
	private int[]	req_vcnt								= new int[5000];
	private int	req_cnt;
	private Color[][]	req_col								= new Color[5000][];
	private Color	req_col2;
	private int[][]	save_clip							= new int[10][];
	private int	save_clip_idx;
	private int	tex_font_ed;
	private Font[]	tex_font_res							= new Font[2];
	private int	tex_font_st;
	private Texture2D[]	tex_tbl								= new Texture2D[200];
	private float	view_scale;
	private float	view_y;
	// カメラ設定
	private void g2d_camera_init(float zoom, float x, float y, float w, float h
		, float w2, float h2, float cx, float cy)
	{
		// a is fixed at true here, so the viewport rect and orthographic size are always set.
		bool a;
		a = true;
		// Depth and culling mask both come from cam_layer, so each layer's camera sees only
		// objects on its own layer, and higher layers draw over lower ones.
		gcam.GetComponent<Camera>().depth = cam_layer;
		gcam.GetComponent<Camera>().cullingMask = 1 << cam_layer;
		if (a)	// 画が回転する
		{
			// The rectangle arrives in screen pixels and is divided by the main camera's pixel
			// size to give the normalized viewport rect Unity expects.
			gcam.GetComponent<Camera>().rect = new Rect(x / (float)camera.pixelWidth, y / (float)camera.pixelHeight, w / (float)camera.pixelWidth, h / (float)camera.pixelHeight);
			// Half the layout height over zoom is the orthographic half-height; e.g. h2 640 at
			// zoom 1 gives 320, so one world unit spans one layout pixel vertically.
			gcam.GetComponent<Camera>().orthographicSize = h2 / 2 / zoom;
		}
		gcam.GetComponent<Camera>().orthographic = true;
		gcam.GetComponent<Camera>().nearClipPlane = 0.3f;
		gcam.GetComponent<Camera>().farClipPlane = 5001;
		// With the camera at z 5000, near 0.3 and far 5001, every vertex depth from -1 to 4999.7
		// stays in view, which covers the req_cnt depths set_vert assigns.
		gcam.GetComponent<Camera>().transform.position = new Vector3(cx + 0.5f, cy + 0.5f, 5000);
		// (1,0,0,0) is a 180 degree turn about X, so the camera faces negative z with its up axis
		// flipped, making world y grow downward on screen as screen coordinates do.
		gcam.GetComponent<Camera>().transform.rotation = new Quaternion(1, 0, 0, 0);
	}

	///////////////////////////////////////////////////////////////////////

	// 描画(リクエスト系)

	///////////////////////////////////////////////////////////////////////

	public void req_init() // 描画リクエスト初期化
	{
		// Layers 1 to 6 are switched off; each later g2d_req_init re-enables only the layer it
		// binds.
		for (int i = 1; i < 7; i++)
		{
			gcam_tbl[i].SetActiveRecursively(false);
			gobj2d_tbl[i].SetActiveRecursively(false);
		}
		req_cnt = 0;
		g3d_req_cnt = 0;
		cam_layer = 1;

		if (gameLibWork.game_end_flg == 4)
		{
			gameLibWork.game_end_flg = 0;
		}
	}
	
	/// <summary>
	/// Binds the current layer's camera and mesh object, sets the camera from zoom alone and
	/// activates both; req_flush reads gobj2d's MeshFilter and MeshRenderer, so this must run first
	/// on each layer.
	/// </summary>
	public void g2d_req_init(float zoom)
	{
		gcam = gcam_tbl[cam_layer];
		gobj2d = gobj2d_tbl[cam_layer];
		g2d_camera_init(zoom);
		gobj2d.layer = cam_layer;
		gcam.SetActiveRecursively(true);
		gobj2d.SetActiveRecursively(true);
	}

	public void g2d_req_init(float zoom, float x, float y, float w, float h
		, float cx, float cy)
	{
		gcam = gcam_tbl[cam_layer];
		gobj2d = gobj2d_tbl[cam_layer];

		// Flips y from a top-left origin to a bottom-left one within a 640-high layout, since
		// viewport rects start at the bottom; e.g. y 0 with h 100 becomes 540.
		y = 640.0f - (y + h);
		// Position and size are scaled by view_scale and offset by view_x and view_y to reach
		// screen pixels, while the unscaled w and h go on to set the orthographic size.
		g2d_camera_init(zoom, view_x + x * view_scale, view_y + y * view_scale,
			w * view_scale, h * view_scale, w, h, cx, cy);
		gobj2d.layer = cam_layer;
		gcam.SetActiveRecursively(true);
		gobj2d.SetActiveRecursively(true);
	}

	public int KasanMaterialChk( string mat_name)
	{
		// Returns 1 only on an exact match with one listed name, including its " (Instance)"
		// suffix; anything else gives 0.
		int i;
		int ret = 0;
		string[] KasanMCheck = new string[]{
			"mon08_2 (Instance)",
			"mon08_g_2 (Instance)",
		};

		for(i = 0 ; i < KasanMCheck.Length ; i++ )
		{
			if( mat_name == KasanMCheck[i] )
			{	ret=1 ; 	break ;	 }
		}
		return( ret );
	}
	// マテリアルを生成
	public Material loadMaterial(int properties_idx,
		int zwrite_idx, int dblend_idx, int cull_idx, int bind_idx, int combine_idx, int light_idx)
	{
		// Builds a shader name from the indices and creates a material from it; e.g. zwrite 1,
		// dblend 2, bind 1, combine 0 gives "db2bi1co0", and zwrite 0 would prefix "zw0".
		Material a;
		string s_name;
		s_name = System.String.Empty;

		a = null;
		if (zwrite_idx == 0) s_name = s_name + "zw" + zwrite_idx;
		s_name = s_name + "db" + dblend_idx;
		s_name = s_name + "bi" + bind_idx;
		if (bind_idx == 1) s_name = s_name + "co" + combine_idx;

		try
		{
		// A material is made only for cull_idx 1 with light_idx 0; any other combination, or an
		// exception while creating it, returns null.
		if( cull_idx == 1 && light_idx == 0)
		{
			a = new Material(Shader.Find( s_name));
		}
		}catch (Exception)
		{
		}
		return a;
	}

	public Material makeMaterial(int properties_idx, int zwrite_idx, int dblend_idx, int cull_idx, int bind_idx,
		int combine_idx, int light_idx, int tno, int reset_mode)
	{
		Material a;
		int b;
		// Each index takes its own decimal digit before the sum is multiplied by 1000 and the
		// texture number added, so keys stay distinct only while every index is below 10 and tno
		// below 1000; e.g. zwrite 1, dblend 2, cull 1, bind 1, tno 5 gives 11210005.
		long key = ((long)properties_idx + zwrite_idx * 10 + dblend_idx * 100 + cull_idx * 1000 + bind_idx * 10000 + combine_idx * 100000 + light_idx * 1000000) * 1000L;
		key += tno;

		b = -1;
		// A nonzero reset_mode drops the cached entry and remembers its slot in b, so the material
		// is rebuilt into that same mtl_tbl slot instead of taking a new one.
		if (reset_mode != 0)
			if (mtl_dict.ContainsKey(key))
			{
				b = mtl_dict[key];
				mtl_tbl[b] = null;
				mtl_dict.Remove(key);
			}

		if (mtl_dict.ContainsKey(key))
		{
			int no = mtl_dict[key];
			a = mtl_tbl[no];
		}
		else
			if (b == -1)
			{
				// New keys take the next slot; mtl_idx only grows here.
				mtl_dict.Add(key, mtl_idx);
				a = mtl_tbl[mtl_idx] = loadMaterial(properties_idx, zwrite_idx, dblend_idx, cull_idx, bind_idx, combine_idx, light_idx);
				mtl_idx++;
			}
			else
			{
				mtl_dict.Add(key, b);
				a = mtl_tbl[b] = loadMaterial(properties_idx, zwrite_idx, dblend_idx, cull_idx, bind_idx, combine_idx, light_idx);
			}
		// The texture is attached on every call, so a cached material picks up whatever texture
		// currently sits in slot tno.
		if (bind_idx == 1) a.mainTexture = tex_tbl[tno];
		return a;
	}

	public void deleteGameObjectRec(int no)
	{
		// Deletion is only flagged here, and only for a slot that holds an object.
		if (GSYS.cobj_data_obj[no] != null) cobj_data_del_flg[no] = true;
	}

	public void deleteTexRec(int no)
	{
		// Same flagging for textures; a negative index or empty slot is ignored.
		if (no >= 0 && tex_tbl[no] != null) cobj_tex_del_flg[no] = true;
	}

	private void deleteMaterial()
	{
		// マテリアル
		for (int n = 0; n < 500; n++)
		{
			if (mtl_tbl[n] != null)
			{
				mtl_tbl[n] = null;
			}
		}
	}
 
	// リクエストを実際のCommandBufferに登録
	// 引数 mode : 0=描画する前に呼び出す 1=描画した後に呼び出す
	public void req_flush(int mode)
	{
		int i, j, k;
		int p = 0;

		/////////// マテリアル 生成
		MeshRenderer mr = gobj2d.GetComponent<MeshRenderer>();
		MeshFilter mf = gobj2d.GetComponent<MeshFilter>();

		Mesh mh = mf.mesh;

		//
		int num_vert = 0;
		int num_t = 0;
		int mtl_num = 0;
		int pre_mtl_req = -1;
		int set_mtl_tcnt = 0;

		int[] keyList = new int[1];	// maxサイズ設定してないとiOSでエラー
		// 描画リクエストをソート
		dynamic_font_pos_recalc();
		// Clearing removes the previous flush's vertices and submeshes before the new ones are
		// set.
		mh.Clear();
		if (mode == 0)
		{
			// Sort key: bit 25 marks a translucent request (any vertex alpha other than 1, or
			// blend equal to KEY_DIR_2), bit 24 a textured sprite, the texture number is shifted
			// in by KEY_DIR_SC_UP and the request index fills the low bits. Ascending order thus
			// draws opaque before translucent and shapes before sprites, groups sprites by texture
			// and keeps call order among equals.
			keyList = new int[req_cnt];
			for (i = 0; i < req_cnt; i++)
			{
				int a = 0;
				int sprType = req_flg[i] & KEY_DIR_1;
				int blend = req_flg[i] & 0x0f0;
				for (j = 0; j < req_vcnt[i]; j++)
				{
					if (req_col[i][j].a != 1.0f)
					{
						a |= 1 << 25;
						break;
					}
				}
				if (blend == KEY_DIR_2)
				{
					a |= 1 << 25;
				}
				if (sprType == 1)
				{
					a |= 1 << 24;
					a |= req_tno[i] << KEY_DIR_SC_UP;
				}
				// The index is read back through a 0xfff mask, so a flush relies on fewer than
				// 4096 requests.
				a |= i;

				keyList[i] = a;
			}
			Array.Sort(keyList);	// 描画リストをソートする必要があるけれど、ガシガシソートしてはいかんでほしー
		}

		// First pass: counts vertices and index slots and closes a batch whenever the next request
		// differs in flags or, for sprites, in texture.
		for (i = 0; i < req_cnt; i++)
		{
			if (mode == 0) // 昇順
			{
				k = keyList[i] & 0xfff;
				if (i < req_cnt - 1)
				{
					p = keyList[i + 1] & 0xfff;
				}
			}
			else
			{
				k = i;
				if (i < req_cnt - 1)
				{
					p = i + 1;
				}
			}
			int sprType = req_flg[k] & KEY_DIR_1;

			req_mtl[k] = mtl_num;
			num_vert += req_vcnt[k];
			// A quad needs 6 indices and a triangle 3; e.g. three quads with one texture in a row
			// form one batch of 18 indices.
			num_t += (req_vcnt[k] - 2) * 3;

			// On the last request p is never compared, because the first test already closes the
			// batch.
			if (i == req_cnt - 1 || req_flg[k] != req_flg[p]
				|| (sprType == 1 && req_tno[k] != req_tno[p]))
			{
				mtl_tcnt[mtl_num] = num_t;
				mtl_flg[mtl_num] = req_flg[k];
				mtl_tno[mtl_num] = req_tno[k];
				if (mode == 0)
				{
					// Keeps bits 24 to 30 of the key, so bit 25 later decides the batch's zwrite
					// index.
					mtl_s[mtl_num] = keyList[i] & 0x7f000000;
				}
				else
				{
					// In call-order mode every batch is treated as translucent.
					mtl_s[mtl_num] = 1 << 25;
				}
				mtl_num++;
				num_t = 0;
			}
		}
		mh.subMeshCount = mtl_num;

		Vector3[] vertices = new Vector3[num_vert];
		Vector2[] uvs = new Vector2[num_vert];
		Color[] colors = new Color[num_vert];
		int[][] tria = new int[mtl_num][];

		for (i = 0; i < mtl_num; i++)
		{
			tria[i] = new int[mtl_tcnt[i]];
		}

		Material[] materials = new Material[mtl_num];
		// 描画リクエストを実際のCommandBufferに登録

		int ve = 0;
		// Second pass walks the same order, copying vertices, uvs and colours into shared arrays
		// and appending each request's indices to the batch that req_mtl recorded in the first
		// pass.
		for (i = 0; i < req_cnt; i++)
		{
			if (mode == 0)
			{
				k = keyList[i] & 0xfff;
			}
			else
			{
				k = i;
			}
			int sprType = req_flg[k] & KEY_DIR_1;
			int blend = req_flg[k] & 0x0f0;

			if (pre_mtl_req != req_mtl[k])
			{
				set_mtl_tcnt = 0;
				pre_mtl_req = req_mtl[k];
			}
			for (j = 0; j < req_vcnt[k]; j++)
			{
				vertices[ve + j] = req_vert[k][j];
			}

			// Shapes get no uvs and keep zeros.
			if (sprType == 1)
			{ // 静止画
				for (j = 0; j < req_vcnt[k]; j++)
				{
					uvs[ve + j] = req_uv[k][j];
				}
			}
			for (j = 0; j < req_vcnt[k]; j++) colors[ve + j] = req_col[k][j];

			// A quad splits into triangles 0-1-2 and 2-3-0; a triangle uses only the first three.
			tria[pre_mtl_req][set_mtl_tcnt + 0] = ve + 0;
			tria[pre_mtl_req][set_mtl_tcnt + 1] = ve + 1;
			tria[pre_mtl_req][set_mtl_tcnt + 2] = ve + 2;
			if (req_vcnt[k] == 4)
			{
				tria[pre_mtl_req][set_mtl_tcnt + 3] = ve + 2;
				tria[pre_mtl_req][set_mtl_tcnt + 4] = ve + 3;
				tria[pre_mtl_req][set_mtl_tcnt + 5] = ve + 0;
			}
			ve += req_vcnt[k];
			set_mtl_tcnt += (req_vcnt[k] - 2) * 3;
		}
		mh.vertices = vertices;
		mh.uv = uvs;
		mh.colors = colors;

		for (i = 0; i < mtl_num; i++)
		{
			int sprType = mtl_flg[i] & KEY_DIR_1;
			int blend = mtl_flg[i] & 0x0f0;
			int id2 = blend >> 4;
			Material w_mtl = null;

			mh.SetTriangles(tria[i], i);
			int zwrite;	//	奥行きの比較= true　の時には０を、奥行きの比較=falseの時は１を
			if ((mtl_s[i] & (1 << 25)) == 0) zwrite = 0; else zwrite = 1;

			if (sprType == 1)
			{	// 静止画
				int trans;
				// Slots from 198 up hold the font atlases loaded by tex_font_init and get combine
				// index 1; ordinary textures get 0.
				if(mtl_tno[i]<198){ 	trans = 0	;	}
				else			{ 	trans = 1	;	}
				// ビルボード、法線なし
				w_mtl = makeMaterial(
					0           //int properties_idx,
					, zwrite    //int zwrite_idx,
					, id2       //int dblend_idx,
					, 1         //int cull_idx,
					, 1         //int bind_idx,
					, trans     //int combine_idx,
					, 0         //int light_idx,
					, mtl_tno[i]  //int tno,
					, 0         //int reset_mode
				);
			}
			else
			{	// 図形
				w_mtl = makeMaterial(
					0       //int properties_idx,
					, zwrite    //int zwrite_idx,
					, id2       //int dblend_idx,
					, 1         //int cull_idx,
					, 0         //int bind_idx,
					, 0         //int combine_idx,
					, 0         //int light_idx,
					, 0         //int tno,
					, 0         //int reset_mode
				);
			}
			materials[i] = w_mtl;
		}
		// The materials array lines up one-to-one with the submesh indices set above.
		mr.materials = materials;

		// リクエストを実際のCommandBufferに登録 -->

		// req_init()にまとめるとなんだか動かない
	    if( req_cnt > 0 || g3d_req_cnt > 0){
		req_cnt = 0;
		g3d_req_cnt = 0;
		cam_layer++;
		}

	} // void req_flush(int mode)

///////////////////////////////////////////////////////////////////////

// Texture

///////////////////////////////////////////////////////////////////////

    private int makeTexture(int no, string name, int type)
	{
		// Returns no once the file is decoded, or -1 if any step throws; type 0 uses point
		// filtering, others bilinear.
		int ret;
		ret = -1;

		try
		{
		deleteTexture(no);
		if( type == 0){
			// 小さな画像を作っておいて、後で置き換える
			tex_tbl[no] = new Texture2D(4, 4, TextureFormat.ARGB32, false);
			tex_tbl[no].filterMode = FilterMode.Point;
		}else{
			// 小さな画像を作っておいて、後で置き換える
			tex_tbl[no] = new Texture2D(4, 4, TextureFormat.ARGB32, false);
			tex_tbl[no].filterMode = FilterMode.Bilinear;
		}
		int len;
		// The 4x4 texture is only a placeholder; LoadImage replaces its size and pixels with the
		// decoded image.
		tex_tbl[no].LoadImage(sysFile.fread_buff( name, out len));
		ret = no;
		}catch (Exception)
		{
		}
		return ret;
	}
	private int makeTexture(int no, byte[] buff, int type)
	{
		int ret;
		ret = -1;
		
		try
		{
			deleteTexture(no);
			if( type == 0){
				tex_tbl[no] = new Texture2D(4, 4, TextureFormat.ARGB32, false);
				tex_tbl[no].filterMode = FilterMode.Point;
			}else{
				// 画像は半透明を扱うのでアルファ付きで作ってやる
				tex_tbl[no] = new Texture2D(4 , 4 , TextureFormat.ARGB32, false); // image
				tex_tbl[no].filterMode = FilterMode.Bilinear;
			}
			tex_tbl[no].LoadImage(buff);
			// A successful load clears any pending delete flag for the slot.
			cobj_tex_del_flg[no] = false;
			ret = no;
		}catch (Exception)
		{
		}
		return ret;
	}
	private void makeTexture_png_sub(int obj_idx, int tex_idx, string tex_name, int dblend, int flg, int reset_mode)
	{
		// Looks the name up in the first 200 entries of keep_read_tex_name; a match reuses that
		// slot without loading again, otherwise the image loads into tex_idx and the name is
		// recorded there. Either way the chosen slot goes to GSYS.set_material.
		int i;
		int blend_res = -1;

		for (i = 0; i < 200; i++)
		{
			if (string.Compare(keep_read_tex_name[i], tex_name) == 0)
			{
				blend_res = i;
				break;
			}
		}
		if (blend_res == -1)
		{
	        makeTexture_png( tex_idx                 // テクスチャ No
				, tex_name	,	1	);
			keep_read_tex_name[tex_idx] = tex_name;
			blend_res = tex_idx;
		}
		GSYS.set_material(obj_idx, blend_res, dblend, flg, reset_mode);
	}

    private int makeTexture_png(int no, string name, int type)
	{
		int ret;
		ret = -1;

		try
		{
			// Frees the previous texture with Resources.UnloadAsset, matching how this method
			// loads.
			deleteTexture2(no);
			string t_bundle_name;
			t_bundle_name = get_data_bundle_name( name );
			// A non-null bundle path loads the texture from that asset bundle, otherwise it comes
			// from Resources.
			if( t_bundle_name != null ){ // bundle
				AssetBundle	tex_asset;
				tex_asset = AssetBundle.LoadFromFile( t_bundle_name );
				tex_tbl[no] = tex_asset.LoadAsset( name ) as Texture2D;
				// Unload(false) releases the bundle but keeps the texture already taken from it.
				tex_asset.Unload( false );
			}else{ // no bundle
				tex_tbl[no] = Resources.Load( name ) as Texture2D;
			}
			cobj_tex_del_flg[no] = false;
			ret = no;
		}catch (Exception)
		{
		}
		return ret;
    }

	public void deleteTexture(int no)
	{
		if (no >= 0 && tex_tbl[no] != null)
		{
			// Destroy suits textures built by makeTexture; loaded assets go through deleteTexture2
			// instead.
			UnityEngine.Object.Destroy(tex_tbl[no]);
			tex_tbl[no] = null;
		}
	}

	public void deleteTexture2(int no)
	{
		if (no >= 0 && tex_tbl[no] != null )
		{
			Resources.UnloadAsset(tex_tbl[no]);
			tex_tbl[no] = null;
		}
	}

    private int tex_getWidth(int no)
	{
		// An empty slot or negative index reports 0, as does tex_getHeight.
		if (no >= 0 && tex_tbl[no] != null)
		{
			return tex_tbl[no].width;
		}
		return 0;
	}

	private int tex_getHeight(int no)
	{
		if (no >= 0 && tex_tbl[no] != null)
		{
			return tex_tbl[no].height;
		}
		return 0;
	}

    private void set_pofs(float ofs){
		// pofs is the inset set_uv applies on every edge of a source rectangle.
		pofs = ofs;
	}

    private void set_draw_ofs(float ofx, float ofy)
	{
		// set_vert and roll_vert add this offset to every vertex and pivot.
		draw_ofx = ofx;
		draw_ofy = ofy;
	}

///////////////////////////////////////////////////////////////////////

// 文字

///////////////////////////////////////////////////////////////////////

	private void tex_font_init()
	{
		int i;

		dynamic_font_tex_dict = new Dictionary<int ,string >();
		font_str_req_dict = new Dictionary<int, FontStrReqPos>();

		tex_font_st = 0;
		tex_font_ed = 0;

		for (i = 0; i < 2; i++)
		{
			// Loads two fonts and puts their atlas textures in slots 198 and 199.
			tex_font_res[i] = Resources.Load("font/ume-tgc5_" + i) as Font;
			tex_tbl[198 + i] = (Texture2D)tex_font_res[i].material.mainTexture;
		}
		font_render_flg = 0;	// フォントアセットを直接使う
		// If either font already holds 'A', font_render_flg becomes 1 and per-character
		// RequestCharactersInTexture calls are skipped; otherwise glyphs are requested from the
		// first font as they are drawn.
		for (i = 0; i < 2; i++)
		{
			CharacterInfo info;
			if (tex_font_res[i].GetCharacterInfo('A', out info))
			{
				font_render_flg = 1; // Textを使う
				break;
			}
		}
	}

	private void tex_font_req(string str, float x, float y, Color col)
	{
		int i, j;
		// Glyph metrics are scaled from a 32-unit design size; e.g. font_size 16 gives 0.5.
		float size = (font_size) / 32.0f;

		// Moves y down 28 design units to the baseline, 14 at size 0.5.
		y += (32 - 4) * size;
		for (i = 0; i < str.Length; i++)
		{
			if (font_render_flg == 0)
			{
				tex_font_res[0].RequestCharactersInTexture(str.Substring(i, 1));
			}
			// Tries font 0 then font 1; the first that has the glyph draws it.
			for (j = 0; j < 2; j++)
			{
				CharacterInfo info;
				if (tex_font_res[j].GetCharacterInfo(str[i], out info))
				{
					draw_dynamic_str_tex(198, x, y, size, size, col, 0, info, j);

					// The full-width space advances a full 32*size instead of its glyph width.
					if (str[i] == '　')
					{
						x += 32 * size;
					}
					else
					{
						x += info.width * size;
					}

					break;
				}
			}
			// A character in neither font draws nothing but still advances 32*size.
			if (j >= 2)
			{
				x += 32 * size;
			}
		}
	}

	private int str_getWidth(string str)
	{
		int i, j;
		// Sums unscaled glyph widths, scales once and rounds to nearest; e.g. widths 10 and 12 at
		// font_size 24 (size 0.75) give 16.5, rounded to 17. Characters in neither font add
		// nothing.
		float size = (font_size) / 32.0f;
		float allWidth = 0;
		for (i = 0; i < str.Length; i++)
		{
			if (font_render_flg == 0)
			{
				tex_font_res[0].RequestCharactersInTexture(str.Substring(i, 1));
			}
			for (j = 0; j < 2; j++)
			{
				CharacterInfo info;
				if (tex_font_res[j].GetCharacterInfo(str[i], out info))
				{
					allWidth += info.width;
					break;
				}
			}
		}
		return (int)(allWidth * size + 0.5f);
	}

	private int str_getHeight()
	{
		float size = (font_size) / 32.0f;
		// Line height is 32*size rounded, which equals font_size for whole sizes, e.g. 24.
		return (int)(32 * size + 0.5f);
	}


///////////////////////////////////////////////////////////////////////

// 描画

///////////////////////////////////////////////////////////////////////

	// リクエストをセット
	private void set_vert(Vector3[] vert, float x0, float y0, float x1, float y1, float x2, float y2, float x3, float y3)
	{
		// z is the request number, so later requests sit nearer the camera at z 5000.
		vert[0] = new Vector3(x0 + draw_ofx, y0 + draw_ofy, req_cnt);
		vert[1] = new Vector3(x1 + draw_ofx, y1 + draw_ofy, req_cnt);
		vert[2] = new Vector3(x2 + draw_ofx, y2 + draw_ofy, req_cnt);
		vert[3] = new Vector3(x3 + draw_ofx, y3 + draw_ofy, req_cnt);
	}

	// 座標を回す
	private void roll_vert(Vector3[] vert, float roll, float rcx, float rcy)
	{
		int i;
		float tcx, tcy;
		// The pivot gets the same draw offset set_vert gave the vertices, so both are in one
		// space.
		rcx += draw_ofx;
		rcy += draw_ofy;
		// Rotates the four corners about the pivot by roll degrees, keeping z; e.g. roll 90 moves
		// a corner at offset (1,0) to offset (0,-1).
		for (i = 0; i < 4; i++)
		{
			tcx = vert[i].x - rcx;
			tcy = vert[i].y - rcy;

			// 	ビルボードなので、vertを反転する必要あり
			// 左周り
			vert[i] = new Vector3(
				rcx + (float)((tcx * System.Math.Cos(toRadians(roll)) + tcy * System.Math.Sin(toRadians(roll)))),
				rcy - (float)((tcx * System.Math.Sin(toRadians(roll)) - tcy * System.Math.Cos(toRadians(roll)))),
				vert[i].z
				);
		}
	}

	private void set_uv(Vector2[] uv, int tno, float x, float y, float w, float h, int hanten)
	{
		//
		float u0, v0, u1, v1;
		// Converts a source rectangle in pixels to uvs, inset by pofs on each side, with v flipped
		// because texture rows start at the bottom; e.g. a 256-wide texture with x 0, w 32, pofs
		// 0.5 gives u0 0.5/256 and u1 31.5/256.
		u0 = (x + pofs) / tex_tbl[tno].width;
		v0 = 1.0f - ((y + pofs) / tex_tbl[tno].height);
		u1 = (x + w - pofs) / tex_tbl[tno].width;
		v1 = 1.0f - ((y + h - pofs) / tex_tbl[tno].height);

		// A nonzero hanten swaps u0 and u1 to mirror the image horizontally.
		if (hanten == 0)
		{
			uv[0] = new Vector2(u0, v0);
			uv[1] = new Vector2(u1, v0);
			uv[2] = new Vector2(u1, v1);
			uv[3] = new Vector2(u0, v1);
		}
		else
		{
			uv[0] = new Vector2(u1, v0);
			uv[1] = new Vector2(u0, v0);
			uv[2] = new Vector2(u0, v1);
			uv[3] = new Vector2(u1, v1);
		}
	}

	private void drawImage(int tno, float x, float y,
		float u, float v, float w, float h,
		float sx, float sy, float roll, int rcx, int rcy,
		Color col0, Color col1, Color col2, Color col3,
		int flg, int hanten)
	{
		if (tex_tbl[tno] == null) return;

		// draw_pofs moves the rectangle up-left and widens it by the same amount.
		x -= draw_pofs;
		y -= draw_pofs;
		w += draw_pofs;
		h += draw_pofs;

		// Only unrotated images are clipped. Overlap in screen pixels is divided by the scale to
		// get source pixels; e.g. x -10 with clip_x 0 and sx 2 trims 5 source pixels and moves u
		// by 5. When mirrored, the source runs right to left, so the left trim leaves u alone and
		// the right trim shifts it.
		if (clip_enable_flg && roll == 0)
		{
			float tmp = 0;
			if (x < clip_x)
			{
				tmp = clip_x - x;
				w -= tmp / sx;
				if (hanten == 0) u += tmp / sx;
				x = clip_x;
			}
			if (y < clip_y)
			{
				tmp = clip_y - y;
				h -= tmp / sy;
				v += tmp / sy;
				y = clip_y;
			}
			if (x + w * sx > clip_x + clip_w)
			{
				if (hanten != 0) u += w - ((clip_x + clip_w - x) / sx);
				w = (clip_x + clip_w - x) / sx;
			}
			if (y + h * sy > clip_y + clip_h)
			{
				h = (clip_y + clip_h - y) / sy;
			}
			// A fully clipped image queues nothing.
			if (w <= 0 || h <= 0) return;
		}

		float x2, y2;

		x2 = x + w * sx;
		y2 = y + h * sy;

		req_tno[req_cnt] = tno;
		set_vert(req_vert[req_cnt], x, y, x2, y, x2, y2, x, y2);
		if (roll != 0)
		{
			// 360 - roll reverses the turn for this y-down view; the pivot rcx, rcy is in source
			// pixels and is scaled to screen.
			roll = 360.0f - roll;
			roll_vert(req_vert[req_cnt], roll, x + rcx * sx, y + rcy * sy);
		}
		set_uv(req_uv[req_cnt], tno, u, v, w, h, hanten);
		req_col[req_cnt][0] = col0;
		req_col[req_cnt][1] = col1;
		req_col[req_cnt][2] = col2;
		req_col[req_cnt][3] = col3;
		req_vcnt[req_cnt] = 4;
		// ORing in 1 marks a textured sprite; shapes OR in 0.
		req_flg[req_cnt] = flg | 1;	// 静止画
		req_cnt++;
	}

	private void fillRect(float x, float y, float w, float h, int flg, Color col0, Color col1, Color col2, Color col3)
	{
		// Shapes clip in screen pixels directly, with no scale or uv to adjust.
		if (clip_enable_flg)
		{
			if (x < clip_x)
			{
				w -= clip_x - x;
				x = clip_x;
			}
			if (y < clip_y)
			{
				h -= clip_y - y;
				y = clip_y;
			}
			if (x + w > clip_x + clip_w)
			{
				w = (clip_x + clip_w) - x;
			}
			if (y + h > clip_y + clip_h)
			{
				h = (clip_y + clip_h) - y;
			}
			if (w <= 0 || h <= 0) return;
		}

		float x2, y2;

		x2 = x + w;
		y2 = y + h;

		set_vert(req_vert[req_cnt], x, y, x2, y, x2, y2, x, y2);
		req_col[req_cnt][0] = col0;
		req_col[req_cnt][1] = col1;
		req_col[req_cnt][2] = col2;
		req_col[req_cnt][3] = col3;
		req_vcnt[req_cnt] = 4;
		req_flg[req_cnt] = flg | 0;	// 図形
		req_cnt++;
	}

	private void drawRect(float x, float y, float w, float h, Color col)
	{
		// Four 1-pixel lines; the corners are covered twice.
		drawLine(x, y, x + w, y, col);
		drawLine(x, y + h, x + w, y + h, col);
		drawLine(x, y, x, y + h, col);
		drawLine(x + w, y, x + w, y + h, col);
	}

	private void fillTriangle(
		float x0, float y0,
		float x1, float y1,
		float x2, float y2,
		int flg, Color col0, Color col1, Color col2)
	{
		// Additive blend maps to KEY_DIR_2, which req_flush treats as translucent and reads
		// through the 0x0f0 mask to choose the dblend index.
		if (flg == Glb.Def.SPR_BLEND_ADD) flg = KEY_DIR_2;
		// The fourth vertex is set but ignored, since only three are counted.
		set_vert(req_vert[req_cnt], x0, y0, x1, y1, x2, y2, 0, 0);
		req_col[req_cnt][0] = col0;
		req_col[req_cnt][1] = col1;
		req_col[req_cnt][2] = col2;
		req_vcnt[req_cnt] = 3;
		req_flg[req_cnt] = flg | 0;	// 図形
		req_cnt++;
	}

	private void drawTriangle(
		float x0, float y0,
		float x1, float y1,
		float x2, float y2,
		int flg, Color col)
	{
		if (flg == Glb.Def.SPR_BLEND_ADD) flg = KEY_DIR_2;

		drawLine(x0, y0, x1, y1, col, 1, flg);
		drawLine(x1, y1, x2, y2, col, 1, flg);
		drawLine(x0, y0, x2, y2, col, 1, flg);
	}

	private void drawLine(float x0, float y0, float x1, float y1, Color col, float h, int flg)
	{
		int i;

		// Shifts y by h/2 - 0.5 to centre the bar on the line; h 1 gives no shift.
		y0 -= (h / 2 - 0.5f);
		y1 -= (h / 2 - 0.5f);
		// The bar runs along +x from the start, its length the segment length plus 1.4; e.g. (0,0)
		// to (10,0) gives 11.4 with no rotation.
		float w = (float)System.Math.Sqrt((x1 - x0) * (x1 - x0) + (y1 - y0) * (y1 - y0)) + 1.4f;
		float x2 = x0 + w;
		float y2 = y0 + h;
		// atan2 gives radians and dividing by pi/180 gives degrees; e.g. (0,0) to (0,10) gives
		// -90, and the bar is turned about its start to point at the end.
		float roll = (float)(System.Math.Atan2(y0 - y1, x1 - x0) / 0.0174532925199433);

		set_vert(req_vert[req_cnt], x0, y0, x2, y0, x2, y2, x0, y2);
		if (roll != 0)
		{
			roll_vert(req_vert[req_cnt], roll, x0 + 0.5f, y0 + h / 2);
		}
		for (i = 0; i < 4; i++)
		{
			req_col[req_cnt][i] = col;
		}
		req_vcnt[req_cnt] = 4;
		req_flg[req_cnt] = flg | 0;	// 図形
		req_cnt++;
	}

	private void drawLine(float x0, float y0, float x1, float y1, Color col)
	{
		// Defaults to a 1-pixel line with flags 0.
		drawLine(x0, y0, x1, y1, col, 1, 0);
	}

	private void setClip(int x, int y, int sx, int sy)
	{
		// Clamps the clip to the area from (-screen_ofx, -screen_ofy) to (screen_width,
		// screen_height); e.g. x -20 with screen_ofx 10 starts at -10 and shrinks sx by 10.
		if (x < -screen_ofx)
		{
			sx += x - -screen_ofx;
			x = -screen_ofx;
		}
		if (y < -screen_ofy)
		{
			sy += y - -screen_ofy;
			y = -screen_ofy;
		}
		if (x + sx > screen_width)
		{
			sx = screen_width - x;
		}
		if (y + sy > screen_height)
		{
			sy = screen_height - y;
		}
		clip_x = x;
		clip_y = y;
		clip_w = sx;
		clip_h = sy;
	}

	private void setClip2(int x, int y, int sx, int sy)
	{
		// Sets the clip as given, with no clamping.
		clip_x = x;
		clip_y = y;
		clip_w = sx;
		clip_h = sy;
	}

	private void setClipPush()
	{
		// Saves the current clip on a stack; each push needs a matching setClipPop.
		save_clip[save_clip_idx][0] = clip_x;
		save_clip[save_clip_idx][1] = clip_y;
		save_clip[save_clip_idx][2] = clip_w;
		save_clip[save_clip_idx][3] = clip_h;
		save_clip_idx++;
	}

	private void setClipPop()
	{
		// The restored rect passes through setClip and so is clamped again.
		--save_clip_idx;
		setClip(
			save_clip[save_clip_idx][0],
			save_clip[save_clip_idx][1],
			save_clip[save_clip_idx][2],
			save_clip[save_clip_idx][3]
		);
	}
	
	public void req_end()
	{
		// req_flush has already moved cam_layer past the last layer it drew, so one is subtracted
		// unless it is still 1.
		int layer = cam_layer;
		if (layer > 1) layer--;
		end_cam_layer = layer;
	}

	// カレント色指定
	private void setColor(int rgb)
	{
		// Unpacks 0xRRGGBB with full opacity; e.g. 0xFF8000 gives (1, 128/255, 0).
		req_col2 = new Color(((rgb >> 16) & 0xff) / 255.0f, ((rgb >> 8) & 0xff) / 255.0f, ((rgb >> 0) & 0xff) / 255.0f, 1.0f);
	}

	private void setColor(int rgb, int a)
	{
		// Here alpha runs from 0 to 255.
		req_col2 = new Color(((rgb >> 16) & 0xff) / 255.0f, ((rgb >> 8) & 0xff) / 255.0f, ((rgb >> 0) & 0xff) / 255.0f, a / 255.0f);
	}

	private int ptn_getWidth(int num)
	{
		// Numbers from 200 up are patterns in all_ptn, four ints each (source x, source y, width,
		// height, as _drawImage_f reads them); e.g. 203 reads its width from all_ptn[14]. Lower
		// numbers are plain texture slots.
		if (num >= 200)
		{
			num -= 200;
			return gameLibWork.all_ptn[(int)(num * 4) + 2];
		}
		return tex_getWidth(num);
	}

	private int ptn_getHeight(int num)
	{
		if (num >= 200)
		{
			num -= 200;
			return gameLibWork.all_ptn[(int)(num * 4) + 3];
		}
		return tex_getHeight(num);
	}

	private void _drawImage_f(int num, int x, int y, float perx, float pery, float alpha, float rgb_alpha)
	{
		int tno;
		float w, h, wk, hk;
		// A pattern finds its texture through all_idx and all_img and draws its sub-rectangle; a
		// plain slot draws the whole texture from 0,0.
		if (num >= 200)
		{
			num -= 200;
			tno = shared_data.all_img[(int)gameLibWork.all_idx[num]];
			w = (float)gameLibWork.all_ptn[(int)(num * 4) + 2];
			h = (float)gameLibWork.all_ptn[(int)(num * 4) + 3];
			wk = (float)gameLibWork.all_ptn[(int)(num * 4) + 0];
			hk = (float)gameLibWork.all_ptn[(int)(num * 4) + 1];
		}
		else
		{
			tno = num;
			w = ptn_getWidth(num);
			h = ptn_getHeight(num);
			wk = 0;
			hk = 0;
		}

		// rgb_alpha darkens all three channels equally while alpha sets opacity; no rotation,
		// flags or mirroring are applied.
		Color col = new Color(rgb_alpha, rgb_alpha, rgb_alpha, alpha);
		drawImage(tno, x, y, wk, hk, w, h, perx, pery, 0, 0, 0, col, col, col, col, 0, 0);
	}

	private void _drawImage(int num, int x, int y, int perx, int pery, int alpha, int rgb_alpha)
	{
		// Percent ints become fractions; 100 draws at full size and full opacity.
		_drawImage_f(num, x, y, (float)perx / 100, (float)pery / 100, (float)alpha / 100, (float)rgb_alpha / 100);
	}

	private void _drawImage(int num, int x, int y, int perx, int pery)
	{
		_drawImage(num, x, y, perx, pery, 100, 100);
	}

	private void _drawImage(int num, int x, int y)
	{
		_drawImage(num, x, y, 100, 100);
	}

	private void _drawImageCenter(int num, int x, int y)
	{
		// Centres horizontally only; y stays the top edge.
		x -= ptn_getWidth(num) / 2;
		_drawImage(num, x, y);
	}

	private void fillRect(int x, int y, int w, int h, int flg)
	{
		fillRect(x, y, w, h, flg, req_col2, req_col2, req_col2, req_col2);
	}

	private void __fillRect(int x, int y, int w, int h)
	{
		fillRect(x, y, w, h, 0);
	}

	private void fillRect_half(int x, int y, int w, int h, int alpha)
	{
		// Alpha here is a percent, 0 to 100.
		Color col = new Color(req_col2.r, req_col2.g, req_col2.b, (float)alpha / 100);
		fillRect(x, y, w, h, 0, col, col, col, col);
	}

	private void fillRect_halfRGB(int x, int y, int w, int h, int rgb, int alpha, int blend)
	{
		float r = ((rgb >> 16) & 0xff) / 255.0f;
		float g = ((rgb >> 8) & 0xff) / 255.0f;
		float b = ((rgb >> 0) & 0xff) / 255.0f;
		// Alpha here runs from 0 to 255.
		Color col = new Color(
			r,
			g,
			b,
			(float)alpha / 255);
		int s_blend = 0;
		if (blend == Glb.Def.SPR_BLEND_ADD) s_blend = KEY_DIR_2;
		fillRect(x, y, w, h, s_blend, col, col, col, col);
	}

	private void fill_gradation(int x, int y, int w, int h, int rgb0, int rgb1, int alpha0, int alpha1, int blend, int vec)
	{
		// Alphas here are percents.
		Color col0 = new Color(((rgb0 >> 16) & 0xff) / 255.0f, ((rgb0 >> 8) & 0xff) / 255.0f, ((rgb0 >> 0) & 0xff) / 255.0f, (float)alpha0 / 100);
		Color col1 = new Color(((rgb1 >> 16) & 0xff) / 255.0f, ((rgb1 >> 8) & 0xff) / 255.0f, ((rgb1 >> 0) & 0xff) / 255.0f, (float)alpha1 / 100);
		int s_blend = 0;
		if (blend == Glb.Def.SPR_BLEND_ADD) s_blend = KEY_DIR_2;
		// vec 0 puts col0 on the two top corners and col1 on the bottom for a vertical fade; any
		// other value puts col0 on the left and col1 on the right.
		if (vec == 0)
		{
			fillRect(x, y, w, h, s_blend, col0, col0, col1, col1);
		} else {
			fillRect(x, y, w, h, s_blend, col0, col1, col1, col0);
		}
	}

	private void drawRect(int x, int y, int w, int h)
	{
		drawRect(x, y, w, h, req_col2);
	}

	private void drawLine(int x0, int y0, int x1, int y1)
	{
		drawLine(x0, y0, x1, y1, req_col2);
	}

	private void drawLineWidth(int x, int y, int w)
	{
		// Subtracting 1 makes the end point inclusive, so the line covers w pixels; drawLineHeight
		// does the same.
		drawLine(x, y, x + w - 1, y);
	}

	private void drawLineHeight(int x, int y, int h)
	{
		drawLine(x, y, x, y + h - 1);
	}

	private void font_init()
	{
		set_font_type(0);
	}

	private void set_font_type(int type)
	{
		// Types 0 and 1 choose the size by the japan flag; any other type leaves font_size
		// unchanged.
		switch (type)
		{
			case 0:
				if (japan)
				{
					font_size = KEY_DIR_6;
				} else
				{
					font_size = KEY_DIR_4;
				}
				break;
			case 1:
				if (japan)
				{
					font_size = 14;
				} else
				{
					font_size = KEY_DIR_SC_DN;
				}
				break;
		}
	}

	private void set_font_type_eng(int size)
	{
		// Takes effect only when the japan flag is off.
		if (!japan)
		{
			font_size = size;
		}
	}

	private void set_font_type2(int size)
	{
		font_size = size;
	}



} // gameSys
