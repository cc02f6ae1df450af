/*
 * Queues the game's screen drawing for a per-layer camera: strings become outlined glyph quads,
 * rectangles, triangles and lines, all stored in the shared req_* arrays at slot req_cnt.
 * Dynamic-font glyphs only reserve their slot in font_str_req_dict at first;
 * dynamic_font_pos_recalc later fills their vertices, clipped UVs and colours and empties the
 * dictionary. draw3d_start and draw3d_end flush the queue and switch between the 2D setup and the
 * 3D camera. While that camera is in use, the 3D helpers tint battle models and move them to show
 * or hide them, play their animations, and place and shake the camera with letterboxing.
 */
using UnityEngine;
using UnityEngine.UI;

public partial class gameSystem{
	private int	bold_col;
	private bool	bold_flg;
	private int	bold_type;
	private float[][]	btl_chr_amb_light_col_tbl			= { new float[] {1f, 1f, 1f, 1f} };	// placeholder: field 0, untinted
	private int	cam_shake_time;
	private int	cam_shake_time2;
	private int[]	cobj_ani_ed							= {};
	private bool[]	cobj_ani_loop_flg					= {};
	private int[]	cobj_ani_st							= {};
	private int[]	cobj_ani_stop						= {};
	private int[]	cobj_ani_tim							= {};
	private UnityEngine.GameObject	gcam;
	private System.Collections.Generic.Dictionary<int, FontStrReqPos>	font_str_req_dict;
	private Vector2[][]	req_uv								= new Vector2[5000][];
	private Vector3[][]	req_vert								= new Vector3[5000][];

	// 文字列表示
	// str:文字列 x:x座標 y:y座標 復帰値:次の表示x座標
private int drawString_sub( string str, int x, int y, bool write_flg, int moji_max ){
	string ss = string.Empty;
	int i;
	Color col = this.req_col2;

	if( str == null ) return 0;

	int moji_check = 0;
	for(i=0;i<str.Length;i++){
		char ch2 = str[i];
		if( moji_check >= moji_max ) break;
		ss += ch2;
		moji_check++;
	}

	if( ss != string.Empty ){
		if( write_flg ){
			this.drawString_wt( ss, x, y );
		}
		x += this.str_getWidth( ss );
	}

	this.req_col2 = col;
	return x;
}

private void drawString( string str, int x, int y ){
	this.drawString_sub( str, x, y, true, 255 );
}
/// <summary>
/// When bold_type is 1, bold_col is read as packed 0xRRGGBB (for example 0xFF8000 gives 1, 0.5, 0,
/// 1 after the /255). The string is queued four times at one pixel left, right, up and down in that
/// colour. The normal copy is queued last, in req_col2.
/// </summary>
private void drawString_wt( string str, int x, int y ){
	UnityEngine.Color col;

	if( this.bold_flg ){
		if( this.bold_type == 1 ){
			col = new Color( (this.bold_col>>16&255)/255f, (this.bold_col>> 8&255)/255f, (this.bold_col&255)/255f, 1f );
			this.tex_font_req( str, x-1, y, col );
			this.tex_font_req( str, x+1, y, col );
			this.tex_font_req( str, x, y-1, col );
			this.tex_font_req( str, x, y+1, col );
		}
	}
	this.tex_font_req( str, x, y, this.req_col2 );
}

private void _drawStringCenter( string str, int x, int y ){
	// Centres on x by moving left half the measured width: a 40-pixel string at x=100 starts at
	// 80. drawStringRight below moves left by the full width instead.
	x -= this.str_getWidth( str )/2;
	this.drawString( str, x, y );
}
private void drawStringRight( string str, int x, int y ){
	x -= this.str_getWidth( str );
	this.drawString( str, x, y );
}

//------------------------------------------
void draw_dynamic_str_tex( int tno, float x, float y, float sx, float sy, Color col, int flg, CharacterInfo cinfo, int font_idx ) {
	float szx = 0.5f;
	float gm1, gv1, gv2, gh;
	Rect uv;
	Rect vert;
	bool rot;
	
	gv1 = cinfo.vert.x;
	gv2 = cinfo.vert.y;
	gh = cinfo.width;
	
	gm1 = 32;
	
	x -= this.draw_pofs;
	y -= this.draw_pofs;
	gh += this.draw_pofs;
	gm1 += this.draw_pofs;
	
	uv = cinfo.uv;
	vert = cinfo.vert;
	rot = cinfo.flipped;
	
	// The glyph's vertical offset is scaled by sy. (x, y) to (x2, y2) spans the glyph's
	// vert rectangle from the pen position.
	x += vert.x * sx;
	y -= vert.y * sy;
	
	float	x2 = x + vert.width*sx;
	float	y2 = y - vert.height*sy;
	
	FontStrReqPos fslr = new FontStrReqPos();
	fslr.x = x;
	fslr.y = y;
	fslr.r = x2;
	fslr.b = y2;
	fslr.col = col;
	fslr.flg = flg;
	// Only the character is kept, not the CharacterInfo. Its UVs are looked up again at flush
	// time, after the font texture may have changed.
	fslr.str = ((char)cinfo.index).ToString();
	fslr.cx = this.clip_x;
	fslr.cy = this.clip_y;
	fslr.cw = this.clip_w;
	fslr.ch = this.clip_h;
	fslr.font_idx = font_idx;
	
	font_str_req_dict.Add( req_cnt, fslr );
	this.req_cnt++;
	
	return;
}

	// 動的フォントの座標再計算
	//---------------------------------
	// _dynamic_font_pos_recalc
	// 動的フォントの座標再計算
	//---------------------------------
private void dynamic_font_pos_recalc() {
	CharacterInfo cinfo;
	float gm1, gm2, gv1, gv2, gh;
	Rect uv;
	int j;
	int tex_sno;
	
	// Every pending character is requested first, before any UV is read. A request can rebuild the
	// font texture, and a rebuild would make UVs read earlier stale.
	if (this.font_render_flg == 0) { // mono 版の場合 有効な文字だけを選択しておく
		foreach(FontStrReqPos key in font_str_req_dict.Values){
			tex_font_res[key.font_idx].RequestCharactersInTexture( key.str );
		}
	}
	
	foreach(int key in font_str_req_dict.Keys){
		FontStrReqPos item = font_str_req_dict[key];
		// An entry whose character info can't be found leaves its slot as draw_dynamic_str_tex
		// left it, although req_cnt already counted it.
		if (this.tex_font_res[item.font_idx].GetCharacterInfo( item.str[0],out cinfo)) {
			
			uv = cinfo.uv;
			gm1 = 0.5f;
			
			gv1 = 0f;
			gv2 = 0f;
			gm2 = 0f;
			gh = 0f;
			
			// Each edge outside the clip rectangle is pulled back onto it, and the pixels cut off
			// are kept: gm2 on the left, gv1 at the y edge, gv2 on the right, gh at the b edge.
			// For example, x=10 with cx=14 gives gm2=4 and x=14.
			if (item.x < item.cx) {
				gm2 = item.cx - item.x;
				item.x = item.cx;
			}
			if (item.y < item.cy) {
				gv1 = item.cy - item.y;
				item.y = item.cy;
			}
			if (item.r > item.cx + item.cw) {
				gv2 = item.r - (item.cx + item.cw);
				item.r = item.cx + item.cw;
			}
			if (item.b > item.cy + item.ch) {
				gh = item.b - (item.cy + item.ch);
				item.b = item.cy + item.ch;
			}
			
			tex_sno = 198 + item.font_idx;
			this.req_tno[key] = tex_sno;
			// The quad uses the clipped box, and its bottom is extended by gm1, half a pixel.
			this.set_vert( this.req_vert[key],
				item.x, item.y,
				item.r, item.y,
				item.r, item.b+gm1,
				item.x, item.b+gm1 );
				
			// The pixel trims are turned into UV fractions by dividing by the font texture size. A
			// flipped glyph is stored rotated in the atlas, so horizontal cuts divide by height
			// and vertical cuts by width, and the corner order turns. Unflipped, with a 256-wide
			// texture, gm2=4 becomes 0.015625 and is added to the left u.
			if (cinfo.flipped) {
				gm1 /= this.tex_tbl[tex_sno].width;
				if (gm2 != 0) gm2 /= this.tex_tbl[tex_sno].height;
				if (gv1 != 0) gv1 /= this.tex_tbl[tex_sno].width;
				if (gv2 != 0) gv2 /= this.tex_tbl[tex_sno].height;
				if (gh != 0) gh /= this.tex_tbl[tex_sno].width;
				this.req_uv[key][0] = new Vector2( uv.x+uv.width-gv1, uv.y-gm2 );
				this.req_uv[key][1] = new Vector2( uv.x+uv.width-gv1, uv.y+uv.height+gv2 );
				this.req_uv[key][2] = new Vector2( uv.x-gm1+gh, uv.y+uv.height+gv2 );
				this.req_uv[key][3] = new Vector2( uv.x-gm1+gh, uv.y-gm2 );
			} else {
				gm1 /= this.tex_tbl[tex_sno].height;
				if (gm2 != 0) gm2 /= this.tex_tbl[tex_sno].width;
				if (gv1 != 0) gv1 /= this.tex_tbl[tex_sno].height;
				if (gv2 != 0) gv2 /= this.tex_tbl[tex_sno].width;
				if (gh != 0) gh /= this.tex_tbl[tex_sno].height;
				this.req_uv[key][0] = new Vector2( uv.x+gm2, uv.y+uv.height+gv1 );
				this.req_uv[key][1] = new Vector2( uv.x+uv.width-gv2, uv.y+uv.height+gv1 );
				this.req_uv[key][2] = new Vector2( uv.x+uv.width-gv2, uv.y+gm1-gh );
				this.req_uv[key][3] = new Vector2( uv.x+gm2, uv.y+gm1-gh );
			}
			for(j=0;j<4;j++){
				this.req_col[key][j] = item.col;
			}
			this.req_vcnt[key] = 4;
			// Bit 1 marks the request as textured, unlike fillRect and drawLine, which add no bit.
			this.req_flg[key] = item.flg | 1; // T_FLG_USE_UV;
		}
	}
	
	font_str_req_dict.Clear();
}

//-----------------------------
// g3d_camera_init
// 3Dカメラ範囲設定
// x, y, w, h  カメラ矩形
//	カメラがカバーする矩形(画面座標）
// near, far  奥行き範囲
//-----------------------------
private void g3d_init(){
}
private void g3d_camera_init( float x, float y, float w, float h, float near, float far ){
	// The camera draws only objects on layer cam_layer, and it uses the same number as its depth.
	// The screen rectangle is turned into a 0..1 viewport rect by dividing by the main camera's
	// pixel size.
	gcam.GetComponent<Camera>().depth = cam_layer;
	gcam.GetComponent<Camera>().cullingMask = 1 << cam_layer; // レイヤーを限定してレンダリングする
	gcam.GetComponent<Camera>().rect = new Rect( x/camera.pixelWidth, y/camera.pixelHeight, w/camera.pixelWidth, h/camera.pixelHeight);
	
	gcam.GetComponent<Camera>().orthographic = true;
	gcam.GetComponent<Camera>().orthographicSize = 3f;
	gcam.GetComponent<Camera>().near = near;
	gcam.GetComponent<Camera>().far = far;

	gcam.GetComponent<Camera>().transform.position = new Vector3( 0, 0, 0 ); //ここはビュー座標変換にて使われる座標です
	gcam.GetComponent<Camera>().transform.rotation = new Quaternion( 0f,0f,0f,0f );
}

//--------------------------------
// g3d_req_init
// 
//---------------------------------
private void g3d_req_init( float x, float y, float w, float h, float near, float far ){
	// Picks the camera and 2D object that belong to the current cam_layer. Later camera calls then
	// act on that pair.
	gcam = gcam_tbl[cam_layer];
	gobj2d = gobj2d_tbl[cam_layer];
	
	// Turns a top-origin y into the bottom-origin y a viewport uses. With screen_height 480, y=40
	// and h=100, this gives 340. The result is then scaled and offset into view space.
	y = screen_height-(y+h);

	g3d_camera_init( view_x+x*view_scale, view_y+y*view_scale, w*view_scale, h*view_scale,near,far );
	gcam.SetActiveRecursively(true);
	gobj2d.SetActiveRecursively(true);
}
private void set_vert( Vector3[] vert, float x0, float y0, float z0, float x1, float y1, float z1, float x2, float y2, float z2, float x3, float y3, float z3 ){
	vert[0] = new Vector3( x0, y0, z0 );
	vert[1] = new Vector3( x1, y1, z1 );
	vert[2] = new Vector3( x2, y2, z2 );
	vert[3] = new Vector3( x3, y3, z3 );
}

//--------------------------------
// fillRect
// 
private void fillRect( Vector3 ver0, Vector3 ver1,Vector3 ver2,Vector3 ver3, int flg, Color col0,Color col1,Color col2,Color col3 ){
	// Queues an untextured four-vertex quad, one colour per corner, at slot req_cnt and advances
	// req_cnt. No bounds check is made against the req_* arrays.
	this.set_vert( this.req_vert[this.req_cnt], ver0.x, ver0.y, ver0.z, ver1.x, ver1.y, ver1.z, ver2.x, ver2.y, ver2.z, ver3.x, ver3.y, ver3.z );
			
	this.req_col[this.req_cnt][0] = col0;
	this.req_col[this.req_cnt][1] = col1;
	this.req_col[this.req_cnt][2] = col2;
	this.req_col[this.req_cnt][3] = col3;
	this.req_vcnt[this.req_cnt] = 4;
	this.req_flg[this.req_cnt] = flg | 0; // T_FLG_NOUSE_UV;
	
	this.req_cnt++;
}

//--------------------------------
// fillTriangle
// 
private void fillTriangle( Vector3 ver0, Vector3 ver1,Vector3 ver2, int flg, Color col0, Color col1, Color col2 ){
	// Same as fillRect with three vertices; the unused fourth vertex is zeroed and req_vcnt is 3.
	this.set_vert( this.req_vert[this.req_cnt], ver0.x, ver0.y, ver0.z, ver1.x, ver1.y, ver1.z, ver2.x, ver2.y, ver2.z, 0,0,0 );

	this.req_col[this.req_cnt][0] = col0;
	this.req_col[this.req_cnt][1] = col1;
	this.req_col[this.req_cnt][2] = col2;
	this.req_vcnt[this.req_cnt] = 3;
	this.req_flg[this.req_cnt] = flg | 0; // T_FLG_NOUSE_UV;
	
	this.req_cnt++;
}

/// <summary>
/// Draws a world-space line as an h-pixel-thick quad. Both ends are projected to screen pixels,
/// with y flipped to top-origin. A horizontal box is built from the start point, turned by
/// roll_vert to the line's angle around the start, and its corners are projected back to world
/// space.
/// </summary>
private void drawLine( Vector3 ver0, Vector3 ver1,Color col0,Color col1, float h ){
	Vector3 ver4 = gcam.GetComponent<Camera>().WorldToViewportPoint( ver0 );
	Vector3 ver5 = gcam.GetComponent<Camera>().WorldToViewportPoint( ver1 );
	
	float vx0 = ver4.x * screen_width;
	float vy0 = ( 1-ver4.y ) * screen_height; // 上下反転
	float vx1 = ver5.x * screen_width;
	float vy1 = ( 1-ver5.y ) * screen_height;
	// Shifting by half a pixel and half the thickness centres the box on the line. The rotation
	// centre adds these back, so it is the exact start point.
	vx0 -= 0.5f;
	vx1 -= 0.5f;
	vy0 -= h/2f;
	vy1 -= h/2f;

	//出来上がる線の長さを求めたい
	float bx = vx1 - vx0;
	float by = vy1 - vy0;
	
	// The length is the distance plus one pixel. Start (0,0) and end (3,4) give 6, and the angle
	// is atan2(0-4, 3-0), about -53.13 degrees.
	float now_line = (float)System.Math.Sqrt( ( bx*bx ) + ( by*by ) ) + 1;
	
	float vx3 = vx0+now_line;
	float vy3 = vy0+h;
	
	float aaa = (float)( System.Math.Atan2( vy0 - vy1, vx1 - vx0 ) / ( System.Math.PI / 180 ) ); //タンジェント*180/円周率
	
	this.set_vert( this.req_vert[this.req_cnt], vx0, vy0, vx3, vy0, vx3, vy3, vx0, vy3 );
	if( aaa != 0 ){
		this.roll_vert( this.req_vert[this.req_cnt],aaa, vx0+0.5f,vy0+h/2f ); // 線の始点を中心に回転
	}
	
	//スクリーンポイントからワールドポイントに変換するよ
	this.req_vert[this.req_cnt][0] = gcam.GetComponent<Camera>().ViewportToWorldPoint(new Vector3( this.req_vert[this.req_cnt][0].x/screen_width, 1-this.req_vert[this.req_cnt][0].y/screen_height, ver4.z) );
	this.req_vert[this.req_cnt][1] = gcam.GetComponent<Camera>().ViewportToWorldPoint(new Vector3( this.req_vert[this.req_cnt][1].x/screen_width, 1-this.req_vert[this.req_cnt][1].y/screen_height, ver5.z) );
	this.req_vert[this.req_cnt][2] = gcam.GetComponent<Camera>().ViewportToWorldPoint(new Vector3( this.req_vert[this.req_cnt][2].x/screen_width, 1-this.req_vert[this.req_cnt][2].y/screen_height, ver5.z) );
	this.req_vert[this.req_cnt][3] = gcam.GetComponent<Camera>().ViewportToWorldPoint(new Vector3( this.req_vert[this.req_cnt][3].x/screen_width, 1-this.req_vert[this.req_cnt][3].y/screen_height, ver4.z) );
			
	// Colour runs from col0 at the start corners to col1 at the end corners.
	this.req_col[this.req_cnt][0] = this.req_col[this.req_cnt][3] = col0;
	this.req_col[this.req_cnt][1] = this.req_col[this.req_cnt][2] = col1;
	
	
	this.req_vcnt[this.req_cnt] = 4;
	this.req_flg[this.req_cnt] = 0; // T_FLG_NOUSE_UV;
	
	this.req_cnt++;
}

//---------------------------------
// g3d_req
// 3D描画
// 与えたオブジェクトをレンダリング対象にする
private void g3d_req( GameObject gobj ){
	// Moves the object and all its children onto cam_layer so this layer's camera renders them.
	// Each material gets render queue g3d_req_cnt, which is then advanced, so objects requested
	// later draw later.
	if( gobj != null ){
		gobj.layer = this.cam_layer;
		Transform[] allChildren = gobj.GetComponentsInChildren<Transform>();
		foreach( Transform child in allChildren) {
			GameObject child2 = child.gameObject;  // オブジェクトに変換
			child2.layer = this.cam_layer;
		}
		Renderer[] kids = gobj.GetComponentsInChildren<Renderer>();
		foreach( Renderer Rendererkids in kids){
			for( int a = 0; a < Rendererkids.materials.Length;a++ ){
				Rendererkids.materials[a].renderQueue = g3d_req_cnt; // 後から登録したものほど後に描画される
			}
		}
		g3d_req_cnt++;
	}
}

private void g3d_del_req( GameObject gobj ){
	if( gobj != null ){
		// Moves the object tree to layer KEY_DIR_6 and sets every material back to queue 200,
		// which takes it out of the g3d_req ordering.
		gobj.layer = KEY_DIR_6; // NonCameraLayer
		Transform[] allChildren = gobj.GetComponentsInChildren<Transform>();
		foreach( Transform child in allChildren) {
			GameObject child2 = child.gameObject;  // オブジェクトに変換
			child2.layer = KEY_DIR_6; //NonCameraLayer
		}
		Renderer[] kids = gobj.GetComponentsInChildren<Renderer>();
		foreach( Renderer Rendererkids in kids){
			for( int a = 0; a < Rendererkids.materials.Length;a++ ){
				Rendererkids.materials[a].renderQueue = 200;
			}
		}
	}
}
// request
private void g3d_col_set_chr( GameLib app, int chr_idx, float r,float g,float b,float a, int max_ofs ){
	this.g3d_col_set_chr_sub( app, chr_idx, r,g,b,a, max_ofs, -1, string.Empty );
}
/// <summary>
/// Tints one battle character. The colour is this field's ambient-light row from
/// btl_chr_amb_light_col_tbl, multiplied per channel by r, g, b and a. An empty ren_name tints
/// every renderer; otherwise only the renderer with that name is tinted.
/// </summary>
private void g3d_col_set_chr_sub( GameLib app, int chr_idx, float r,float g,float b,float a, int max_ofs, int hako_idx, string ren_name ){
	int idx;
	int idx2;
	float alpha_anime=a;
	if( chr_idx < app.btl_ply_max + max_ofs ){
		// Player slots find their model index in scr_hensu. Other characters are numbered from 9:
		// with btl_ply_max 4 and no offset, chr_idx 6 maps to 11.
		idx = 0 + app.scr_hensu[269+chr_idx];
		if( ren_name == string.Empty ){
			this.g3d_col_set( idx, new Color( this.btl_chr_amb_light_col_tbl[app.keep_btl_field][0]*r,this.btl_chr_amb_light_col_tbl[app.keep_btl_field][1]*g,this.btl_chr_amb_light_col_tbl[app.keep_btl_field][2]*b,this.btl_chr_amb_light_col_tbl[app.keep_btl_field][3]*a ) );
		}else{
			this.g3d_col_set2( idx, new Color( this.btl_chr_amb_light_col_tbl[app.keep_btl_field][0]*r,this.btl_chr_amb_light_col_tbl[app.keep_btl_field][1]*g,this.btl_chr_amb_light_col_tbl[app.keep_btl_field][2]*b,this.btl_chr_amb_light_col_tbl[app.keep_btl_field][3]*a ), ren_name );
		}
	}else{
		idx = 9 + chr_idx - app.btl_ply_max;
		if( ren_name == string.Empty ){
			this.g3d_col_set( idx, new Color( this.btl_chr_amb_light_col_tbl[app.keep_btl_field][0]*r,this.btl_chr_amb_light_col_tbl[app.keep_btl_field][1]*g,this.btl_chr_amb_light_col_tbl[app.keep_btl_field][2]*b,this.btl_chr_amb_light_col_tbl[app.keep_btl_field][3]*a ) );
		}else{
			this.g3d_col_set2( idx, new Color( this.btl_chr_amb_light_col_tbl[app.keep_btl_field][0]*r,this.btl_chr_amb_light_col_tbl[app.keep_btl_field][1]*g,this.btl_chr_amb_light_col_tbl[app.keep_btl_field][2]*b,this.btl_chr_amb_light_col_tbl[app.keep_btl_field][3]*a ), ren_name );
		}
	}
	// Without real shadows, the character's separate shadow object is set to white at 70% of the
	// requested alpha. An alpha of 0.5 gives 0.35.
	if( max_ofs==0 && !app.shadow_use_flg ){
		if( chr_idx < app.btl_ply_max + max_ofs ){
			idx2 = KEY_DIR_SHARP + app.scr_hensu[269+chr_idx];
		}else{
			idx2 = KEY_DIR_MAX + chr_idx - app.btl_ply_max;
		}
		this.g3d_col_set( idx2, new Color( 1f, 1f, 1f, a * 0.7f ) );
	}
	
	// Hiding and showing is done by moving the model. Alpha 0 moves it to y=-7. A change from a
	// recorded 0 to non-zero puts it back at height 0 for players, or at emy_pos_get's height for
	// others. btl_chr_alpha_now keeps the last alpha so the move back happens only once.
	if( ( chr_idx - app.btl_ply_max != 5 ) ){
		if ( max_ofs == 0 ) {
			if ( alpha_anime == 0 ) {
				if ( GSYS.cobj_data_obj[idx] != null ) {
					Vector3 now_objPos = GSYS.cobj_data_obj[idx].transform.position;
					now_objPos.y = -7f;
					GSYS.cobj_data_obj[idx].transform.position = now_objPos;
				}
			} else {
				if (app.btl_chr_alpha_now[chr_idx] == 0 && alpha_anime != 0) { // If now displaying
					if ( GSYS.cobj_data_obj[idx] != null ) {
						Vector3 old_objPos = GSYS.cobj_data_obj[idx].transform.position;
						if( chr_idx < app.btl_ply_max ){ // PCのとき
							old_objPos.y = 0f;
						}else{ // NPCのとき
							old_objPos.y = this.emy_pos_get(app,chr_idx,app.btl_chr_area[chr_idx]-5,1);
						}
						GSYS.cobj_data_obj[idx].transform.position = old_objPos;
					}
				}
			}
			app.btl_chr_alpha_now[chr_idx] = alpha_anime;
		}
	}else{
		// For chr_idx equal to btl_ply_max+5, hako_idx supplies the recorded alpha, area and
		// position index. Nothing is recorded for it, and it is skipped when hako_idx is -1.
		if( hako_idx != -1 && max_ofs == 0 ){
			if ( alpha_anime == 0 ) {
				if (GSYS.cobj_data_obj[idx] != null) {
					Vector3 now_objPos = GSYS.cobj_data_obj[idx].transform.position;
					now_objPos.y = -7f;
					GSYS.cobj_data_obj[idx].transform.position = now_objPos;
				}
			} else {
				if (app.btl_chr_alpha_now[hako_idx] == 0 && alpha_anime != 0) { // If now displaying
					if (GSYS.cobj_data_obj[idx] != null) {
						Vector3 old_objPos = GSYS.cobj_data_obj[idx].transform.position;
						old_objPos.y = this.emy_pos_get(app,hako_idx,app.btl_chr_area[hako_idx]-5,1);
						GSYS.cobj_data_obj[idx].transform.position = old_objPos;
					}
				}
			}
		}
	}
	
}
private void g3d_col_set( int gobj_idx, Color col ){
	this.g3d_col_set_sub( GSYS.cobj_data_obj
[gobj_idx], col );
}

/// <summary>
/// Sets the colour of every material on every renderer under obj. A null obj is ignored.
/// </summary>
private void g3d_col_set_sub( GameObject obj, Color col ){
	if( obj != null ){
		int u,i,l,k;
		Renderer[] RENDERER = obj.GetComponentsInChildren<Renderer>();
		for( i=0,l=RENDERER.Length;i<l;i++ ){
			for( k=RENDERER[i].materials.Length,u=0;u<k;u++){
				RENDERER[i].materials[u].color = col;
			}
		}
	}
}

private void g3d_col_set2( int gobj_idx, Color col, string ren_name ){
	this.g3d_col_set_sub2( GSYS.cobj_data_obj[gobj_idx], col, ren_name );
}
/// <summary>
/// Like g3d_col_set_sub, but only renderers whose name equals ren_name are tinted.
/// </summary>
private void g3d_col_set_sub2( GameObject obj, Color col, string ren_name ){
	if( obj != null ){
		int u,i,l,k;
		Renderer[] RENDERER = obj.GetComponentsInChildren<Renderer>();
		for( i=0,l=RENDERER.Length;i<l;i++ ){
			if( ren_name == RENDERER[i].name ){
				for( k=RENDERER[i].materials.Length,u=0;u<k;u++){
					RENDERER[i].materials[u].color = col;
				} 
			}
		}
	}
}

//-------------------------
// g3d_animation
// アニメーション再生
private void g3d_animation( GameObject gobj, float time, bool loop ) {
	// Sets the play position of the default clip without starting playback. With loop set, time
	// wraps by the clip length: 5 seconds on a 2-second clip becomes 1.
	if (gobj != null) {
		if (loop) {
			time %= gobj.GetComponent<Animation>()[gobj.GetComponent<Animation>().clip.name].length;
		}
		gobj.GetComponent<Animation>()[gobj.GetComponent<Animation>().clip.name].time = time;
	}
}

private void M_animate2( int cobj_num ){
	// The frame is start plus elapsed. When cobj_ani_stop is non-zero and the frame reaches or
	// passes the end, it is held at cobj_ani_ed.
	int time = cobj_ani_tim[cobj_num] + cobj_ani_st[cobj_num];
	if ((cobj_ani_st[cobj_num] + cobj_ani_tim[cobj_num]) >= cobj_ani_ed[cobj_num] && cobj_ani_stop[cobj_num] != 0) {
		time = cobj_ani_ed[cobj_num];
	}
	this.M_animate2_sub( cobj_num, time, cobj_ani_loop_flg[cobj_num]);
}

private void M_animate2_sub( int cobj_num, int time, bool loop ){
	// Frames are turned to seconds at 30 per second, so frame 45 is 1.5 s.
	this.g3d_animation( GSYS.cobj_data_obj[cobj_num], time / 30f, loop );
}

//-------------------------
// draw3d_start
// 3Dレンダリング開始
private void draw3d_start_sub( int x, int y, int w, int h, float c_near, float c_far ){
	// Requests queued so far are flushed before the 3D camera is set up, so they are not mixed
	// into the 3D pass.
	this.req_flush(1); // 2D
	
	this.g3d_req_init( x, y, w, h,c_near, c_far);
}

private void draw3d_start( int x,int y, int w,int h){
	// The default depth range is -50 to 1000, which covers geometry slightly behind the camera
	// origin for the orthographic setup.
	draw3d_start_sub( x, y, w, h, -50, 1000 );
}

//----------------------------------
// draw3d_end
// 3Dレンダリング終了
    private void draw3d_end()
    {
        // Flushes what was queued during the 3D pass, then restores the 2D setup.
        this.req_flush(1);
        this.g2d_req_init(1f);
    }

	//-------------------------
	// draw3d_camera_pos_get
	// 3Dカメラ座標を返す
	//-------------------------
private Vector3 draw3d_camera_pos_get(){
	return this.gcam.GetComponent<Camera>().transform.position;
}

	//-------------------------
	// draw3d_camera_rot_get
	// 3Dカメラ方向を返す
	//-------------------------
private Quaternion draw3d_camera_rot_get(){
	return this.gcam.GetComponent<Camera>().transform.rotation;
}

/// <summary>
/// Returns the camera position with the current shake offset and advances the shake timer. The main
/// shake repeats every 8 calls: timer values 0–1 add 0.1 to y, values 4–5 add 0.2 to x and subtract
/// 0.1 from y, and the rest leave it unchanged.
/// </summary>
private Vector3 shake_cam_chk( Vector3 cam_vec ){
	int ktm; // local
	//-------------------
	// 画面ゆれ
	
	if ( cam_shake_flg ) {//本編の方
		ktm = (cam_shake_time / 2) & 0x0003;
		if ( ktm == 0 ) {
			cam_vec.y += 0.1f;
		} else if ( ktm == 2 ) {
			cam_vec.x += 0.2f;
			cam_vec.y -= 0.1f;
		}
		cam_shake_time++;
	} else if ( cam_shake_time2 != 0 ) {//別種
		ktm = (cam_shake_time2) & 0x0002;
		
		if ( ktm == 0 ) {
			cam_vec.y += 0.01f;
			cam_vec.x += 0.01f;
		} else if ( ktm == 2 ) {
			cam_vec.x -= 0.01f;
			cam_vec.y -= 0.01f;
		}
		cam_shake_time2--;
		
	}
	
	return cam_vec;
}

private void cam_aspect_chk(){

	// Keeps the screen_width by screen_height shape on any device. The viewport is reset first so
	// pixelWidth and pixelHeight measure the full screen. A 640x960 target on a 1080x1920 device
	// gives 1.5 against about 1.778, so the height becomes about 0.844 with bars of 0.078 above
	// and below.
	float fixedAspect = screen_height / (float)screen_width;
	gcam.GetComponent<Camera>().rect = new Rect(0, 0, 1, 1);   // カメラのビューポートをリセット
	float deviceAspect = (float)gcam.GetComponent<Camera>().pixelHeight / (float)gcam.GetComponent<Camera>().pixelWidth; // 現在のデバイスの画面サイズ w*h を計算
	float scaleHeight, scaleWidth;

	// A target taller than the device narrows the width and centres it, leaving bars at the sides
	// instead.
	if (fixedAspect > deviceAspect) {
		scaleHeight = deviceAspect / fixedAspect;
		gcam.GetComponent<Camera>().rect = new Rect((1.0f - scaleHeight) * 0.5f, 0, scaleHeight, 1);
	} else {
		scaleWidth = fixedAspect / deviceAspect;
		gcam.GetComponent<Camera>().rect = new Rect(0, (1.0f - scaleWidth) * 0.5f, 1, scaleWidth);
	}
}

	//-------------------------
	// draw3d_camera2
	// 3Dカメラ方向を設定
	// cam カメラ座標
	// rot カメラ回転
	// up カメラ回転軸
	// fov 視野角
	//-------------------------
private void draw3d_camera2( Vector3 cam, Quaternion rot, Vector3 up,float fov ){
	// The shake offset is applied only in this setter, so shake advances once per call to it.
	gcam.GetComponent<Camera>().transform.position = shake_cam_chk( cam );
	gcam.GetComponent<Camera>().transform.up = up;
	gcam.GetComponent<Camera>().transform.rotation = rot;
	gcam.GetComponent<Camera>().fieldOfView = fov; //透視投影の場合の視野角
	this.cam_aspect_chk();
	// The battle's 3D camera, kept for the effects' camera scripts.
	gcam_kp = gcam;
}
private void draw3d_camera( Vector3 cam, Vector3 look, Vector3 up ){
	gcam.GetComponent<Camera>().transform.position = cam;
	gcam.GetComponent<Camera>().transform.up = up;
	gcam.GetComponent<Camera>().transform.LookAt(look);
}

private void draw3d_camera( Matrix4x4 mat ){
	// Unity then uses this matrix instead of the camera transform until ResetWorldToCameraMatrix
	// is called.
	gcam.GetComponent<Camera>().worldToCameraMatrix = mat;
}

private void M_postTranslate2( int cobj_num ,float x, float y, float z ){
	if (GSYS.cobj_data_obj[cobj_num] != null) {
		// Sets an absolute world position; a missing object is skipped, as in the helpers below.
		GSYS.cobj_data_obj[cobj_num].transform.position = new Vector3( x, y, z );
	}
}

private void M_postRotate2( int cobj_num ,float x, float y, float z ){ // rotate
	Vector3 rotate = new Vector3( x, y, z );
	if (GSYS.cobj_data_obj[cobj_num] != null) {
		// Adds the Euler angles to the current rotation. M_postRotate below replaces the rotation
		// instead.
		GSYS.cobj_data_obj[cobj_num].transform.Rotate( rotate );
	}
}
private void M_postRotate( int cobj_num ,float x, float y, float z ){ // rotate
	Vector3 rotate = new Vector3( x, y, z );
	if (GSYS.cobj_data_obj[cobj_num] != null) {
		GSYS.cobj_data_obj[cobj_num].transform.rotation = Quaternion.Euler( rotate );
	}
}

private void M_postScale( int cobj_num ,float x, float y, float z ){ // scale
	Vector3 scale = new Vector3( x, y, z );
	if (GSYS.cobj_data_obj[cobj_num] != null) {
		// Sets local scale, so a parent's scale still multiplies it.
		GSYS.cobj_data_obj[cobj_num].transform.localScale = scale;
	}
}

private void keep_read_tex_name_reset(){
	// Clears the first 200 entries of keep_read_tex_name.
	for( int i = 0; i < 200; i++ ){
		this.keep_read_tex_name[i] = string.Empty;
	}
}

private int hard_shadow_chk( int mode ){
	string gpu_name;
	int tmp = 0;
	if( mode == 0 ){
		gpu_name = SystemInfo.operatingSystem;
		if( gpu_name.Contains( "OS 2" ) ){
			tmp = 0;
		}
		gpu_name = SystemInfo.graphicsDeviceName;
		if( gpu_name.Contains( "Tegra" ) ){
			tmp = 0;
		}
		if( gpu_name.Contains( "Adreno (TM) 205" ) || gpu_name.Contains( "Adreno (TM) 220" ) ){
			tmp = 0;
		}
		if( gpu_name.Contains( "PowerVR" ) ){
			tmp = 0;
		}
	}
	return tmp;
}


}
