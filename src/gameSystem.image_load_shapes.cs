/*
 * Loads textures and sprite-pattern tables into shared slot arrays, then draws from them. The two
 * java_image_ptn_set_file variants fill app.all_idx and app.all_ptn, so draw_ptn_sub2 and
 * draw_ptn_sub2f can look up a pattern's texture slot and clip rectangle by pattern number. The
 * shape helpers build outlines and rounded rectangles from line, rectangle and arc calls, and pick
 * a blend flag from shared_data.alpha_mode. sjis_tbl_set must run before sjis_to_unicode, because
 * the converter only reads the uni table that sjis_tbl_set fills. The end dialog and the web view
 * are per-frame state machines driven by game_end_flg and web_view_ctrl_pha.
 */
using System;
using System.Text;
using UnityEngine;

//システムクラス
public partial class gameSystem
{
	private string[][]	data_in_bundle_tbl = {};
	private int[]	e_pos								= new int[2];
	private bool	network_act;
	private int	news_flg;
	private System.Collections.Generic.Dictionary<int, char>	uni									= new System.Collections.Generic.Dictionary<int, char>();
	private int[]	num_keta_tbl							= {};
	private string	nums = "         ";	// right-mode padding: num is appended and the last characters kept
	private string	sdcard_path;
	private int	storage_mode;
	private string[]	texture_tbl							= { "tex/sys00", "tex/sys01", "tex/sys02", "tex/sys03", "tex/sys04", "tex/sys05", "tex/sys06", "tex/sys07", "tex/sys08", "tex/sys09", "tex/sys10", "tex/sys11", "tex/sys12", "tex/sys13", "tex/start" };
	private float	view_x;
	private int	web_view_ctrl_pha;
	private int	web_view_md;
	private int	web_view_ml;
	private int	web_view_mr;
	private int	web_view_mt;
	private string	web_view_url;
	private int	web_view_window_h;
	private int	web_view_window_w;
	private int	web_view_window_x;
	private int	web_view_window_y;
	//2Dテクスチャ設定
	private void java_image_ptn_set_file(GameLib app,string file,int imgIdx,Int16[] ptnTbl,int ptnIdx,int pal,int cen_flg)
	{
		int i,max;
		int idx,ppt;
		// c_idx starts at shared_data.cut_cen_idx and only this local copy advances. Each call
		// therefore writes its centre values from that slot onward, and the shared index itself
		// stays unchanged.
		int c_idx = shared_data.cut_cen_idx;
		try
		{
			Iimage_free(imgIdx);				//同じindexのデータがあるなら開放
			int data_size = 0;
			// fread_buff reports the byte count through data_size, and a size of 0 skips all
			// loading. Any exception in the body is caught and ignored, so the caller gets no sign
			// of failure.
			var img = sysFile.fread_buff(file, out data_size);
			if(data_size > 0)
			{
				// When pal is not KEY_ALL_WORK_IDX, a second buffer named from pal is read, and
				// its set_size bytes are copied over img starting at offset KEY_DIR_27. For pal 1
				// the name is "set_10000": 9999 + 1 gives five digits, more than the three-digit
				// minimum of D3.
				if(pal != KEY_ALL_WORK_IDX)
				{
					string set_s = string.Format("set_{0:D3}",9999 + pal);
					int set_size = 0;
					var set = sysFile.fread_buff(set_s, out set_size);
					if (set_size > 0)
					{
						for(i = 0;i < set_size;i ++) img[KEY_DIR_27 + i] = set[i];
					}
				}

				{
					// The handle from makeTexture is stored in the slot, and -1 means no texture.
					// The pattern table is unpacked only when the handle is valid, ptnTbl is
					// given, ptnIdx is not -1 and ptnIdx is below 1364.
					shared_data.all_img[imgIdx] = makeTexture(imgIdx, img, 1);
					if(shared_data.all_img[imgIdx] != -1 && ptnTbl != null && ptnIdx != -1 && ptnIdx < 1364)
					{
						idx = ptnIdx;		//index引きを出力するテーブル使用
						ppt = ptnIdx * 4;	//実際のピクセル座標を出力するテーブル使用

						// ptnTbl is a flat list of records. A record has four values, or six when
						// cen_flg is set, and then the last two are centre values. Each record
						// writes one all_idx entry (the texture slot), four all_ptn entries at
						// ptnIdx*4 onward, and two efe_tex_center entries when cen_flg is set.
						// Example: cen_flg set, 12 values, ptnIdx 10 fills all_idx[10..11] and
						// all_ptn[40..47].
						max = ptnTbl.Length;
						for(i = 0;i < max;i ++)
						{
							if(cen_flg != 0)
							{//cen_flg != 0 のときはCEN_Xが付いているとする
								if(i % 6 == 0)
								{
									app.all_idx[idx++] = (sbyte)imgIdx;
								}
								if(i % 6 < 4)
								{//前４つはピクセルで指定
									app.all_ptn[ppt++] = ptnTbl[i];
								}
								else
								{//5,6番目はセンタリング場所
									// Centre values are halved with integer division, which
									// truncates toward zero: 7 stores 3 and -7 stores -3.
									shared_data.efe_tex_center[c_idx++] = (Int16)(ptnTbl[i] / 2);
								}
							}
							else
							{
								if(i % 4 == 0)
								{
									app.all_idx[idx++] = (sbyte)imgIdx;
								}
								app.all_ptn[ppt++] = ptnTbl[i];
							}
						}
					}
				}
			}
		}
		catch(Exception)
		{
		}
	}

	/// <summary>
	/// Unpacks the pattern table exactly as java_image_ptn_set_file does. The texture, though,
	/// comes from makeTexture_png by file name with no palette overlay. img_load_type for the slot
	/// is set to 1 even when the handle comes back -1.
	/// </summary>
	private void java_image_ptn_set_file_png(GameLib app, string file, int imgIdx, Int16[] ptnTbl, int ptnIdx, int pal, int cen_flg)
	{
		int i;
		int idx,ppt;
		int max;
		int c_idx = shared_data.cut_cen_idx;

		try
		{
			Iimage_free(imgIdx);				//同じindexのデータがあるなら開放
			shared_data.all_img[imgIdx] = makeTexture_png(imgIdx,file,1);
			img_load_type[imgIdx] = 1;
			if(shared_data.all_img[imgIdx] != -1 && ptnTbl != null && ptnIdx != -1 && ptnIdx < 1364)
			{
				idx = ptnIdx;		//index引きを出力するテーブル使用
				ppt = ptnIdx * 4;	//実際のピクセル座標を出力するテーブル使用

				max = ptnTbl.Length;
				for(i = 0;i < max;i ++)
				{
					if(cen_flg != 0)
					{//cen_flg != 0 のときはCEN_Xが付いているとする
						if(i % 6 == 0)
						{
							app.all_idx[idx++] = (sbyte)imgIdx;
						}
						if(i % 6 < 4)
						{//前４つはピクセルで指定
							app.all_ptn[ppt++] = ptnTbl[i];
						}
						else
						{//5,6番目はセンタリング場所
							shared_data.efe_tex_center[c_idx++] = (Int16)(ptnTbl[i] / 2);
						}
					}
					else
					{
						if(i % 4 == 0)
						{
							app.all_idx[idx++] = (sbyte)imgIdx;
						}
						app.all_ptn[ppt++] = ptnTbl[i];
					}
				}
			}
		}
		catch(Exception)
		{
		}
	}

    //	Bundle名  取得処理
	public string get_data_bundle_name(string fname)
	{
		// Returns the first match in table order: a match in row i of data_in_bundle_tbl maps to
		// data{i+1:D2}.bin under the storage path. Example: a hit in row 0 with storage_mode 1
		// gives sdcard_path + "data01.bin". The result is null when nothing matches.
		int i,j;
		//バンドルされているか調べる
		string path;

		if(storage_mode == 1)
		{
			path = sdcard_path;						//本機はこれで動いています
		}
		else
		{
			path = mem_path;
		}

		for(i = 0;i < data_in_bundle_tbl.Length;i ++)
		{
			for(j = 0;j < data_in_bundle_tbl[i].Length;j ++)
			{
				if(data_in_bundle_tbl[i][j] == fname)
				{//バンドルから探す
					return string.Format("{0}{1}{2:D2}.bin",path,"data",1+i);
				}
				else if(data_in_bundle_tbl[i][j][0] == '@' && fname.IndexOf("png") < 0 && fname.IndexOf(data_in_bundle_tbl[i][j].Substring(1)) >= 0)
				{//拡張子なしの場合は適当に相当するものを探すPNGファイルはだめよ！
					return string.Format("{0}{1}{2:D2}.bin",path,"data",1+i);
				}
			}
		}
		return null;
	}

  //	Bundle名  取得処理 (音楽のみ)
	public string get_bgm_bundle_name()
	{
		string file,path;

		// Always resolves to data00.bin, which lies below the data01 numbering that
		// get_data_bundle_name gives to table rows.
		file = string.Format("{0}{1:D2}.bin","data",0);
		if(storage_mode == 1)
		{
			path = sdcard_path;						//本機はこれで動いています
		}
		else
		{
			path = mem_path;
		}
		return path + file;
	}

  //	Bundle名  取得処理 (ボイスのみ)
	public string get_bvoice_bundle_name()
	{
		string file,path;

		// Always resolves to data08.bin; format D2 pads 8 to "08".
		file = string.Format("{0}{1:D2}.bin","data",8);
		if(storage_mode == 1)
		{
			path = sdcard_path;						//本機はこれで動いています
		}
		else
		{
			path = mem_path;
		}
		return path + file;
	}

	//バイブレーション設定
	private void vib_set()
	{//オリジナルではバイブレーション動作つけてました、Unityでは対応しないのでフラグだけたてます
		gameLibWork.vib_cnt = 1;
	}

	private bool drawAtPointMapBuff_Write_id_init()
	{
		return true;
	}

	//このメソッドはソート使用時に必要
	private void drawAtPointMapBuff_Write_id_end()
	{
	}

	//Spr要求をソートする－今回はソートしない
	private void SprReqSort(int st, int ed)
	{
	}

	private void SprReqTrans(int st, int ed, int mode)	//st:開始要求ID  ed:最終要求ID mode:モード
	{
	}

	//文字列の桁数が不足している場合に文字を補完する
	private String StrKeta(GameLib app,String str, int keta)
	{
		int i;
		// If keta is below 10, the string is padded on the left to that width. If keta is 10 or
		// more, it is padded on the right to keta % 10. Example: "ab" with 5 gives "   ab", and
		// with 15 gives "ab   ". A string already at or past the width comes back unchanged.
		int mode = 0;
		if (keta >= 10) {//	右へ規定文字数指定
			mode = 1;
			keta %= 10;
		}

		for (i = str.Length; i < keta; i++) {
			if (mode == 1) {
				str += " ";
			} else {
				str = " " + str;	//左へ規定文字数指定
			}
		}

		return str;
	}

    //文字列の桁数が不足している場合に文字を補完する
	private String NumKeta(GameLib app,int num, int keta) {
        // Takes the same keta convention as StrKeta. In left mode, num plus num_keta_tbl[keta] is
        // turned into a string, and its first character is dropped when keta is not 0. A negative
        // number is made positive and keta is reduced by one, then that first character is
        // replaced with "-". In right mode, num is appended to nums and the characters from index
        // 9 - keta onward are kept.
        int mode = 0;
        if (keta >= 10) {//	右へ規定文字数指定
        	mode = 1;
        	keta %= 10;
        }

        String str;

        if (mode == 0) {
            if (num < 0) {
                num *= -1;
                keta--;
				str = String.Empty + (num + num_keta_tbl[keta]);
				str = "-" + str.Substring(1);
            } else {
                str = String.Empty + (num + num_keta_tbl[keta]);
                if(keta != 0)
	                str = str.Substring(1);
            }
        } else {
            if (num < 0) {
                keta--;
            }
            str = nums + num;
            str = str.Substring(9 - keta);
		}

        return str;
    }

	//キー入力の単発入力を作成する
	private void key_make(GameLib app)
	{
	}

	private void drawString(String str, int x, int y, int pri, int buff_mode)
	{
		// With draw_pos_bai_flg set, the coordinates are doubled before the shared 2D offset is
		// added, so the offset itself is not scaled. Example: (10,20) with offset (5,0) becomes
		// (25,40).
		if(draw_pos_bai_flg != 0)
		{
			x *= 2;
			y *= 2;
		}
		x += shared_data.sys_2d_ofs_x;
		y += shared_data.sys_2d_ofs_y;
		// Calls the three-argument drawString overload; the argument count keeps this from calling
		// itself.
		drawString(str,x,y);
	}

//	TT9フォント画像読み込み
public void image_set_tbl(int idx)
{
	// Font slot idx loads texture_tbl[idx] into texture handle 76 + idx, and slot 14 appends "1"
	// to the name. app_image_load covers only slots 0–13, while init_start_draw and init_start_end
	// use slot 14.
	string fname = texture_tbl[idx];
	if(idx == 14)
	{
		fname += "1";
	}
	shared_data.sys_tex_font[idx] = makeTexture_png(76+idx,fname,1);
}

	private void app_image_load()
	{
		int i;
		for(i = 0;i < 14;i ++)
		{
			image_set_tbl(i);
		}
	}

	private void app_image_delate(GameLib app)
	{
		int i;
		// Frees slots 0–13 and marks each one -1. Later draws then see those slots as absent. Slot
		// 14 is released separately by init_start_end.
		for (i = 0; i < 14;i ++) {
			deleteTexture2(shared_data.sys_tex_font[i]);
			shared_data.sys_tex_font[i] = -1;
			GSYS.res_unload_req_flg = 1;
		}
	}

//	フォントの読み込み
private int FontReq(int idx)
{
	int i;
	// Looks for the first null tex_tbl entry in 76..196 and loads texture_tbl[idx] into it. If
	// every entry is taken, i ends at 197 and -1 is returned without loading anything.
	int no = -1;
	//単体システムフォントチェック
	for(i = 76;i < 197;i ++)
	{
		if(tex_tbl[i] == null)
		{
			break;
		}
	}
	if(i < 197)
	{
		no = makeTexture(i,texture_tbl[idx],1);
	}
	return no;
}
//	フォントの破棄
private void FontFree(int no)
{
	deleteTexture(no);
}

	//旧式の3D画像描画 ＊アングル処理が抜けてます
	private void drawTex3D_old(gameSystem.GameLib _p_app,int img_idx,int x,int y,int z, int alpha_flg, int size, int ang, int hanten, int pri)
	{
		// img_idx, x, y, size, ang and pri are passed to draw_ptn_sub2, with size used for both
		// zoom axes. alpha_flg 1 draws at alpha KEY_DIR_ANA_ALL. alpha_flg 2 draws with flag 4096
		// at alpha 100. Any other value draws at alpha 100 with no flag.
		int idx = img_idx*4;
		int ptn = _p_app.all_idx[img_idx];
		int alpha = 100;
		int flg = 0;

		if(alpha_flg == 1)
		{//アルファ(通常)
			alpha = KEY_DIR_ANA_ALL;
		}
		else if(alpha_flg == 2)
		{//スペキュラ(加算)
			flg = 4096;
		}

		// The shared flip flag is raised just around the draw_ptn_sub2 call and cleared after it,
		// so it does not stay set for later draws.
		if(hanten != 0)
		{
			shared_data.sprite_hanten_flg = 1;
		}
		draw_ptn_sub2(_p_app,img_idx,x,y,size,size,flg,alpha,100,0,0,0,0,ang,pri);
		if(hanten != 0)
		{
			shared_data.sprite_hanten_flg = 0;
		}
	}

	private void draw_ptn_sub2(gameSystem.GameLib _p_app,int ptn,int x,int y,int zoomx,int zoomy,int flg,int alpha,int rgb_alpha,int ofx,int ofy,int ofw,int ofh,int deg,int pri)
	{
		int i,j,k,l,m;
		// ptn indexes all_idx to find the texture slot, and all_ptn at ptn*4 to find x, y, w and
		// h; ofx through ofh are added to those four values. Example: ptn 3 reads all_ptn[12..15].
		// i is reused to hold the height after the reads, and nothing is drawn if the slot's
		// handle is -1.
		int idx = _p_app.all_idx[ptn];
		if(shared_data.all_img[idx] != -1)
		{
			i = ptn * 4;		//もし座標が絶対値になったらこっちを使用
			m = 1;	//スプライト描画は二倍スケールで描画してもらう為、ここでは強制的に１に戻して貰います
			j = _p_app.all_ptn[i+0] + ofx;	//切り抜きサイズが決まっている場合は、固定値じゃなくてもいい
			k = _p_app.all_ptn[i+1] + ofy;
			l = _p_app.all_ptn[i+2] + ofw;	//w * m不要
			i = _p_app.all_ptn[i+3] + ofh;	//h * m
			SprReqSub(shared_data.all_img[idx],x,y,j,k,l,i,0,0,zoomx*m,zoomy*m,deg,pri,flg,alpha,rgb_alpha);
		}
	}
	private void draw_ptn_sub2f(gameSystem.GameLib _p_app,int ptn,int x,int y,float zoomx,float zoomy,int flg,int alpha,int rgb_alpha,int ofx,int ofy,int ofw,int ofh,int deg,int pri)
	{
		int i,j,k,l,m;
		// Performs the same lookup as draw_ptn_sub2, but zoom stays float and the request goes to
		// SprReqSubF.
		int idx = _p_app.all_idx[ptn];
		if(shared_data.all_img[idx] != -1)
		{
			i = ptn * 4;		//もし座標が絶対値になったらこっちを使用
			m = 1;	//スプライト描画は二倍スケールで描画してもらう為、ここでは強制的に１に戻して貰います
			j = _p_app.all_ptn[i+0] + ofx;	//切り抜きサイズが決まっている場合は、固定値じゃなくてもいい
			k = _p_app.all_ptn[i+1] + ofy;
			l = _p_app.all_ptn[i+2] + ofw;	//w * m不要
			i = _p_app.all_ptn[i+3] + ofh;	//h * m
			SprReqSubF(shared_data.all_img[idx],x,y,j,k,l,i,0,0,zoomx*m,zoomy*m,deg,pri,flg,alpha,rgb_alpha);
		}
	}

	private void fillRectHalfAng(int x,int y,int z,int wh,int ht,int color,int ang)
	{
		// alpha_mode 0 maps to flag 1 and mode 1 maps to flag 2. Any other mode maps to flag 3, so
		// something is always drawn, unlike fillCircleHalf and drawCircleHalf.
		if(shared_data.alpha_mode == 0)
		{
			fillRectPolyAng(x,y,z,wh,ht,color,1,ang);		//１は半透明の意味合い
		}
		else if(shared_data.alpha_mode == 1)
		{
			fillRectPolyAng(x,y,z,wh,ht,color,2,ang);
		}
		else
		{
			fillRectPolyAng(x,y,z,wh,ht,color,3,ang);
		}
	}

	private void drawRectHalf(int x,int y,int z,int w,int h,int color,int ang)
	{
		drawRectPolyAng(x,y,z,w,h,color,1,ang);
	}

	private void drawRectPolyAng(int x,int y,int z,int w,int h,int color,int flg,int ang)
	{
		// The corners run top-left, top-right, bottom-right, bottom-left. With ang set, each
		// corner is rotated by spr_rotate2 around the centre (x + w/2, y + h/2), using integer
		// halves, and is copied in and out of the shared e_pos buffer one point at a time. The
		// angle is first wrapped into 0..359: -30 becomes 330 and 725 becomes 5.
		int[] pos = new int[]{x,y,x+w,y,x+w,y+h,x,y+h};

		if(ang != 0)
		{
			for(;ang >= 360;ang -= 360); for(;ang < 0;ang += 360);
			e_pos[0] = pos[0];	e_pos[1] = pos[1];	spr_rotate2(ang, x + (w >> 1), y + (h >> 1), e_pos);
			pos[0] = e_pos[0];	pos[1] = e_pos[1];
			e_pos[0] = pos[2];	e_pos[1] = pos[3];	spr_rotate2(ang, x + (w >> 1), y + (h >> 1), e_pos);
			pos[2] = e_pos[0];	pos[3] = e_pos[1];
			e_pos[0] = pos[4];	e_pos[1] = pos[5];	spr_rotate2(ang, x + (w >> 1), y + (h >> 1), e_pos);
			pos[4] = e_pos[0];	pos[5] = e_pos[1];
			e_pos[0] = pos[6];	e_pos[1] = pos[7];	spr_rotate2(ang, x + (w >> 1), y + (h >> 1), e_pos);
			pos[6] = e_pos[0];	pos[7] = e_pos[1];
		}
		drawLinePoly(pos[0],pos[1],pos[2],pos[3],z,color,flg);
		drawLinePoly(pos[2],pos[3],pos[4],pos[5],z,color,flg);
		drawLinePoly(pos[4],pos[5],pos[6],pos[7],z,color,flg);
		drawLinePoly(pos[6],pos[7],pos[0],pos[1],z,color,flg);
	}

	private void fillCircleHalf(int rx,int ry,int cen_x,int cen_y,int z,int color, int fast_angle,int angle_max)
	{
		// Only alpha_modes 0 and 1 draw anything. Any other mode skips the circle entirely.
		if(shared_data.alpha_mode == 0)
		{
			fillCirclePoly(rx,ry,cen_x,cen_y,z,color,fast_angle,angle_max,1);
		}
		else if(shared_data.alpha_mode == 1)
		{
			fillCirclePoly(rx,ry,cen_x,cen_y,z,color,fast_angle,angle_max,2);
		}
	}

	private void _fillCircle(int x,int y,int rx,int ry)
	{
		fillRoundRect(x - rx,y - ry,rx*2,ry*2,rx*2,ry*2);
	}

	private void drawCircleHalf(int rx,int ry,int cen_x,int cen_y,int z,int color, int fast_angle,int angle_max)
	{
		if(shared_data.alpha_mode == 0)
		{
			drawCirclePoly(rx,ry,cen_x,cen_y,z,color,fast_angle,angle_max,1);
		}
		else if(shared_data.alpha_mode == 1)
		{
			drawCirclePoly(rx,ry,cen_x,cen_y,z,color,fast_angle,angle_max,2);
		}
	}
	private void _drawCircle(int x,int y,int rx,int ry)
	{
		drawRoundRect(x - rx,y - ry,rx*2,ry*2,rx*2,ry*2);
	}

	private void fillRoundRectHalf(int w, int h, int rw, int rh, int x,int y,int z,int color)
	{
		fillRoundRectPoly(w,h,rw,rh,x,y,z,color,1);
	}

	private void fillRoundRectPoly(int w, int h, int rw, int rh, int x,int y,int z,int color,int flg)
	{
		int cen_x;
		int cen_y;

		// The radii are clamped to the size. The shape is built from three strips (top, full-width
		// middle band, bottom) plus four quarter arcs around centres inset by half the radius.
		// Example: w 100, h 60, rw = rh = 20 gives 80×10 top and bottom strips and a 100×40 middle
		// band. The bottom arcs are centred one pixel higher, at y + h - cen_y - 1.
		if(rw > w)rw = w;
		if(rh > h)rh = h;

		cen_x = rw / 2;
		cen_y = rh / 2;

		fillRectPoly(x+cen_x,y,z,w-rw,cen_y,color,flg);
		fillRectPoly(x,y+cen_y,z,w,h-rh,color,flg);
		fillRectPoly(x+cen_x,y+h-cen_y,z,w-rw,cen_y,color,flg);

		fillCirclePoly(cen_x,cen_y,x+cen_x,y+cen_y,z,color,180,269,flg);
		fillCirclePoly(cen_x,cen_y,x+w-cen_x,y+cen_y,z,color,270,359,flg);
		fillCirclePoly(cen_x,cen_y,x+w-cen_x,y+h-cen_y-1,z,color,0,89,flg);
		fillCirclePoly(cen_x,cen_y,x+cen_x,y+h-cen_y-1,z,color,90,179,flg);
	}

	private void drawRoundRectHalf(int w, int h, int rw, int rh, int x,int y,int z,int color)
	{
		drawRoundRectPoly(w,h,rw,rh,x,y,z,color,1);
	}

	private void drawRoundRectPoly(int w, int h, int rw, int rh, int x,int y,int z,int color,int flg)
	{
		int cen_x;
		int cen_y;

		// This is the outline version of fillRoundRectPoly. It draws four edge lines between the
		// arc endpoints (top, right, bottom, left), then the same four arcs with the same angle
		// ranges and one-pixel lift for the bottom pair.
		if(rw > w)rw = w;
		if(rh > h)rh = h;

		cen_x = rw / 2;
		cen_y = rh / 2;

		drawLinePoly(x+cen_x,y,x+w-cen_x,y,z,color,flg);
		drawLinePoly(x+w,y+cen_y,x+w,y+h-cen_y,z,color,flg);
		drawLinePoly(x+w-cen_x,y+h,x+cen_x,y+h,z,color,flg);
		drawLinePoly(x,y+h-cen_y,x,y+cen_y,z,color,flg);

		drawCirclePoly(cen_x,cen_y,x+cen_x,y+cen_y,z,color,180,269,flg);
		drawCirclePoly(cen_x,cen_y,x+w-cen_x,y+cen_y,z,color,270,359,flg);
		drawCirclePoly(cen_x,cen_y,x+w-cen_x,y+h-cen_y-1,z,color,0,89,flg);
		drawCirclePoly(cen_x,cen_y,x+cen_x,y+h-cen_y-1,z,color,90,179,flg);
	}


	private void drawLineHalf(int x,int y,int x2,int y2,int z,int color)
	{
		if(shared_data.alpha_mode == 0)
		{
			// color is read as 0xRRGGBB and split into 0..1 channels; 0xff8000 gives (1, about
			// 0.502, 0). alpha_mode 0 draws at half opacity with normal blending. Any other mode
			// draws at full opacity with additive blending.
			Color c = new Color(
				((color >> 16) & 0xff)/255f,
				((color >> 8) & 0xff)/255f,
				((color >> 0) & 0xff)/255f,
				0.5f);
			drawLine(x,y,x2,y2,c,1,Glb.Def.SPR_BLEND_NORMAL);
		}
		else
		{
			Color c = new Color(
				((color >> 16) & 0xff)/255f,
				((color >> 8) & 0xff)/255f,
				((color >> 0) & 0xff)/255f,
				1);
			drawLine(x,y,x2,y2,c,1,Glb.Def.SPR_BLEND_ADD);
		}
	}

	private void drawRect(float x, float y, float w, float h)
	{
		// Uses the same doubling and offset as drawString. Width and height are doubled as well,
		// but the offset moves only x and y.
		if(draw_pos_bai_flg != 0)
		{
			x = x * 2;
			y = y * 2;
			w = w * 2;
			h = h * 2;
		}
		x += shared_data.sys_2d_ofs_x;
		y += shared_data.sys_2d_ofs_y;
		drawRect(x,y,w,h,req_col2);
	}

	private Int16 get_s_data_buff(byte[] buff,int pos)	//データバッファからInt16を得る
	{
		// Reads little-endian, low byte first. The cast to Int16 makes results from 0x8000 up
		// negative: bytes 0x34,0x12 give 0x1234, and bytes 0x00,0xFF give -256.
		return (Int16)((buff[pos    ] & 0xff) + ((buff[pos + 1] << 8)));
	}

	private void set_s_data_buff(int data,byte[] buff,int pos)	//データバッファからInt16を登録
	{
		int i;
		for(i = 0;i < 2;i ++)
		{
			// Writes the low byte and then the high byte, the inverse of get_s_data_buff. Bits
			// above 16 are dropped.
			buff[pos + i] = (byte)((int)(data >> (i << 3)) & 0xff);
		}
	}

	private int get_i_data_buff(byte[] buff,int pos)	//データバッファからIntを得る
	{
		// Reads four bytes little-endian. The unmasked top byte, sign-extended by the shift of 24,
		// supplies the sign, so FF FF FF FF reads as -1.
		return ((buff[pos    ] & 0xff) + ((buff[pos + 1] & 0xff) << 8))|((buff[pos + 2] & 0xff) << 16) | (buff[pos + 3] << 24);
	}

  //	データバッファからIntを登録
	private void set_i_data_buff(int data,byte[] buff,int pos)
	{
		int i;
		for(i = 0;i < 4;i ++)
		{
			// This is the inverse of get_i_data_buff. For negative values the arithmetic shift
			// still leaves the right byte once masked, so -1 writes FF FF FF FF.
			buff[pos + i] = (byte)((int)(data >> (i << 3)) & 0xff);
		}
	}

  //	角度計算メソッド
	private float toRadians(float f) {
		// Example: 90 gives about 1.5708 and 180 gives about 3.1416.
		return (float)((f * Math.PI) / 180d);
	}

	//絶対値を返す
	private int j_abs(int num)
	{
		if(num < 0)	num *= -1;
		return num;
	}

  //  SJISからUnicodeへ変換する為のテーブルの作成
	public void sjis_tbl_set()
	{
		int i;
		int cnt = 0;
		int size;
		var buff = sysFile.fread_buff("sjis",out size);
		var sb = new StringBuilder();
		int key = 0;
		char value = '\0';
		// The "sjis" file is hex text, split into tokens at tab, LF or CR. Tokens alternate
		// between key and value, so "8140\t3000\n" maps key 0x8140 to U+3000. Empty tokens from
		// runs of separators are skipped. A final token with no separator after it is added by the
		// check after the loop.
		for (i = 0; i < size ; i++) {
			if (buff[i] != '\t' && buff[i] != '\n' && buff[i] != '\r') {
				sb.Append((char)buff[i]);
			}
			else if (sb.Length > 0) {
				if (cnt == 0) {
					key = Convert.ToInt32(sb.ToString(), 16);
					cnt++;
				}
				else {
					value = (char)Convert.ToInt32(sb.ToString(), 16);
					uni.Add(key, value);
					cnt = 0;
				}
				sb.Length = 0;
			}
		}
		if (sb.Length > 0) {
			value = (char)Convert.ToInt32(sb.ToString(), 16);
			uni.Add(key, value);
		}
	}

  //	SJISコードをUnicodeへ変換
	private String sjis_to_unicode(sbyte[] buff, int start, int length) {
		int i,key;
		byte b;
		var sb = new StringBuilder();
		for (i = 0; i < length && start + i < buff.Length; i++) {
			b = (byte)buff[start+i];
			// A byte in 0x80–0x9F or 0xE0–0xFF starts a two-byte code, and the two bytes combine
			// high-first into the key: 0x82 then 0xA0 gives 0x82A0. Any other byte is looked up
			// alone. Codes missing from uni are left out of the result. The cast from sbyte
			// restores the unsigned value, so -126 becomes 0x82.
			if (b >= 0x80 && (b < 0xA0 || b >= 0xE0)) {
				byte b2 = (byte)buff[start + i + 1];
				i++; key = (b << 8) | (b2);
				if (uni.ContainsKey(key)) {
					char value = uni[key];
					sb.Append(value);
				}
				continue;
			}
			else {
				key = b;
				if (uni.ContainsKey(key)) sb.Append(uni[key]);
			}
		}
		return sb.ToString();
	}

	private void draw_end_dialog(GameLib app)
	{
		int i,win_pal,win_flg,bx,by;

		// When game_end_flg is 2, this frame does the setup below, and the else at the end moves
		// the flag to 3. The dialog itself is drawn from the next frame on. end_idx 1 is the
		// button whose confirmation sets game_end_flg to 4 rather than quitting or returning.
		if (gameLibWork.game_end_flg == 2)
		{
			news_window_release();
			gameLibWork.end_idx = 1;
			icade_key_csr_init();
		}
		if (gameLibWork.game_end_flg >= 2)
		{
			// curTim cycles 0, 1, 2 as sysTim counts up each frame the dialog is active.
			app.sysTim ++; app.curTim = app.sysTim % 3;
			if (gameLibWork.game_end_flg > 2)
			{
				//全体消去
				setFont(0,KEY_DIR_10);
				__setColor(app,0);
				_fillRect(0, 0, 960, 640);
				bx = 150;
				by = 90;
				window_draw(app,8,205,944,230,8,5,100);
				//シーンセレクト用文字
				app.end_idx = (byte)icade_key_csr_get(app.end_idx);
				__setColor(app,0xffffff);
				// Phases 5, 6 and 7 ask whether to end the game. Every other phase asks whether to
				// return to the title and adds a two-line load-time notice in red.
				if (app.gamPha == 7 || app.gamPha == 5 || app.gamPha == 6)
				{
                    drawStringCenter("ゲームを終了しますか？",480,227);
                }
                else
				{
                    drawStringCenter("タイトルに戻りますか？",480,227);
					__setColor(app,0xff432e);
					drawStringCenter("ご利用端末や端末内環境によって、アプリの起動や中断からのゲーム再開時、",480,450);
					drawStringCenter("データの読み込みに多少時間がかかる場合があります。",480,470 + 8);
				}
				for (i = 0;i < 2;i ++)
				{
					win_pal = 0;
					win_flg = 8;
					__setColor(app,0xffffff);
					// A button is highlighted only when it is the current end_idx and
					// sys_save[KEY_DIR_17] is non-zero. The highlight adds flag 0x4000, palette 4
					// and yellow text. Button i is drawn at position 1 - i, so index 1 sits at the
					// base x and index 0 is offset by sel_btn_pos_tbl[0,2]. Its touch region is
					// registered as key 14 + i.
					if(i == app.end_idx && app.sys_save[KEY_DIR_17] != 0)
					{
						win_pal = 4;
						win_flg |= 0x4000;
						__setColor(app,0xffff00);
					}
					sys_key_req_num_tag(i,1);
					window_draw(app,8 + sel_btn_pos_tbl[0,0] + (1 - i) * sel_btn_pos_tbl[0,2],328,sel_btn_pos_tbl[0,1],70,win_flg,win_pal,100);
					drawString_sub(app,ask_str[1-i],8 + sel_btn_pos_tbl[0,0] + (1 - i) * sel_btn_pos_tbl[0,2] + sel_btn_pos_tbl[0,1] / 2,352,9);
					sys_key_req(14+i,8 + sel_btn_pos_tbl[0,0] + (1 - i) * sel_btn_pos_tbl[0,2],328,sel_btn_pos_tbl[0,1],70,1,2);
				}
				// Input is read only while game_end_flg is not 5. Bits 0xC000 of joyTrg are mapped
				// to a button index. With touch_mode 0, a press on a different button only moves
				// the cursor and plays a sound, and a press on the already-selected button
				// confirms. With any other touch_mode, every press confirms at once.
				if(app.game_end_flg != 5)
				{
					int se_on_flg = 0;
					if((app.joyTrg & 0xC000L) != 0)
					{
						i = get_sc_key_idx(app.joyTrg & 0xC000L);
						if(app.end_idx != i)
						{
							app.end_idx = (byte)i;
							icade_key_csr_set(app.end_idx);
							if(touch_mode == 0)
							{
								snd_req_sub(app,KEY_DIR_8,1);
								se_on_flg = 1;		//一度SEを鳴らすと、後はもう鳴らさない
							}
						}
						if(app.end_idx == i && se_on_flg == 0)
						{
							snd_req_sub(app,KEY_DIR_9,1);
							if(i == 0)
							{
								//		追加分の課金コンテンツの使用済分課金ポイントを減らす
								if(app.battle_flg && app.btl_shouhi_agp_num != 0)		//応急処置
								{
									sint_add(app,app.kakin_hensu,0,app.btl_shouhi_agp_num);
									data_idx_save_short(app,app.kakin_hensu,6,0,app.kakin_hensu.Length);
									kakin_point_update(app);
									app.btl_shouhi_agp_num = 0;
								}
								// In phases 5–7 the application quits. Otherwise effect 14 starts,
								// and game_end_flg 5 hands the following frames to the effect
								// branch below.
								if(app.gamPha == 7 || app.gamPha == 5 || app.gamPha == 6)		//ゲーム終了
								{
									Application.Quit();
								}
								else
								{
									efe_set(app,14,5,0,0,0);			//高速演出
									app.game_end_flg = 5;
								}
							}
							else
							{
								app.game_end_flg = 4;
								// Choosing index 1 sets game_end_flg to 4. In phase 7 the key work
								// is also reset and the cursor is placed again from selNum.
								if(app.gamPha == 7)
								{//数値を直接設定するのNG
									sys_key_work_init();
									check_dem_key_csr_pos_set(app.selNum,-1);
								}
							}
						}
					}
				}
				else
				{//ゲーム終了演出
					// The effect is advanced every frame until bit 128 of efe_draw_flg is set.
					// Then the screen is cleared, menu work is reset if a menu was open, and the
					// phase becomes 5 with game_end_flg 4. efe_draw_flg is cleared so the bit does
					// not fire again.
					disp_efe_ctrl(app);
					if((app.efe_draw_flg & 128) != 0)
					{
						__setColor(app,0);
						_fillRect(0, 0, 960, 640);
						if(app.mnuFlg != 0)
						{	//戦闘終了時メニュー設定リセット
							menu_work_init();
						}

						app.gamPha = 5;
						app.game_end_flg = 4;

						app.efe_draw_flg = 0;
					}
					else
					{
						efe_draw(app);
					}
				}
			}
			else
			{
				gameLibWork.game_end_flg = 3;
			}
		}
	}

	//2D用のピクセルオフセットを設定する
	private void set_draw_pofs(float _pofs)
	{
		draw_pofs = _pofs;
	}

	//起動画像の表示を行う
	public void init_start_draw()
	{
		__setColor(gameLibWork, 0);
		_fillRect(0,0,960,640);
		clip_enable_flg = false;
		// Slot 14 is drawn at (-88,-64), scaled to cover 1136×768 whatever its pixel size, so it
		// overhangs the 960×640 area by 88 and 64 on each side. A 568×384 image gets zoom 2 on
		// both axes. Clipping is off only for this draw, so the overhang is not cut.
		SprReqSubF(shared_data.sys_tex_font[14],-88,-64,-1,-1,-1,-1,0,0,1136f/Iget_image_width(shared_data.sys_tex_font[14]),768f/Iget_image_height(shared_data.sys_tex_font[14]),0,-1,0,100,100);
		clip_enable_flg = true;
	}

	//起動画像の表示を終了する
	public void init_start_end()
	{
		// This pairs with init_start_draw. It frees slot 14 and marks it -1 so it is not drawn
		// again.
		deleteTexture2(shared_data.sys_tex_font[14]);
		shared_data.sys_tex_font[14] = -1;
		GSYS.res_unload_req_flg = 1;
	}

	//ムービー再生
	public void play_movie(string fname)
	{
		// mv_req_flg is raised before playback starts. mv_nexus_flg 0 uses AspectFill, which keeps
		// the aspect ratio and crops. Any other value uses Fill, which stretches. Each branch
		// calls PlayFullScreenMovie twice with the same settings.
		Glb.Wk.mv_req_flg = 1;
		{
			if(Glb.Wk.mv_nexus_flg == 0)
			{
				Handheld.PlayFullScreenMovie (fname, Color.black, FullScreenMovieControlMode.CancelOnInput, FullScreenMovieScalingMode.AspectFill);		//指定の動画の場合こちらのほうがうまくいく
				Handheld.PlayFullScreenMovie (fname, Color.black, FullScreenMovieControlMode.CancelOnInput, FullScreenMovieScalingMode.AspectFill);		//アップルテレビ動作チェック(2回目)
			}
			else
			{
				Handheld.PlayFullScreenMovie (fname, Color.black, FullScreenMovieControlMode.CancelOnInput, FullScreenMovieScalingMode.Fill);
				Handheld.PlayFullScreenMovie (fname, Color.black, FullScreenMovieControlMode.CancelOnInput, FullScreenMovieScalingMode.Fill);		//アップルテレビ動作チェック(2回目)
			}
		}
	}

	//画像キャプチャ
	public void screen_capture()
	{
		// Reads the full camera-sized area of the active render target into a new ARGB32 texture
		// and stores it in tex_tbl slot 197. That slot lies just outside FontReq's 76–196 search
		// range, so font loading never takes it.
		var img = new Texture2D( camera.pixelWidth, camera.pixelHeight, TextureFormat.ARGB32, false );
		img.ReadPixels(new Rect(0, 0, camera.pixelWidth, camera.pixelHeight),0, 0);
		img.Apply ();
		tex_tbl[197] = img;
	}
	public void capture_draw_start()
	{
		// Points the camera at the whole device screen at one world unit per pixel. The
		// orthographic half-height is half the pixel height, the camera is centred on the screen,
		// and the clip covers the full pixel area. capture_draw_end puts back the letterboxed game
		// view.
		gcam.GetComponent<Camera>().rect = new Rect (0.0f, 0.0f, 1.0f, 1.0f);		//使用するスクリーン領域設定
		gcam.GetComponent<Camera>().orthographicSize = (camera.pixelHeight/2.0f);
		gcam.GetComponent<Camera>().transform.position = new Vector3 (camera.pixelWidth / 2f, camera.pixelHeight / 2f, 5000);
		setClip2(0,0,camera.pixelWidth,camera.pixelHeight);
	}
	public void capture_draw_end()
	{
		float cx,cy,cw,ch;
		int clip_x = 0;
		// Queued draws are flushed before the camera changes. The viewport is then centred: a
		// 1136×640 device with a 960×640 view at scale 1 gives cx 88 and a rect of (88/1136, 0,
		// 960/1136, 1).
		req_flush(1);		//RenderTextureから降りてくる場合、ここで止める
		g2d_req_init(layer_zoom[cam_layer]);
		cw = screen_width * view_scale;
		ch = screen_height * view_scale;
		cx = (camera.pixelWidth-cw)/2f;
		cy = (camera.pixelHeight-ch)/2f;
		gcam.GetComponent<Camera>().rect = new Rect (cx/camera.pixelWidth, cy/camera.pixelHeight, cw/camera.pixelWidth, ch/camera.pixelHeight);		//使用するスクリーン領域設定
		gcam.GetComponent<Camera>().orthographicSize = (float)(screen_height/2);
		gcam.GetComponent<Camera>().transform.position = new Vector3 ((float)(screen_width/2), (float)(screen_height/2), 5000f);
		setClip(clip_x,0,screen_width,screen_height);
	}
	public void screen_capture_delete()
	{
		tex_tbl[197] = null;
	}

	private int crack_chk() {
	    // The plugin call is wrapped in priritec_plugin_reset and priritec_plugin_end, like
	    // jump_web_page2 and otoiawase_req. xplay_chk and xplay_key_chk call Binding directly
	    // without that pair.
	    Binding.priritec_plugin_reset();
	    int r = Binding.crack_chk();
	    Binding.priritec_plugin_end();
	    return r;
	}

  //   XPLAYで使われたときのチェック用
	private int xplay_chk() {

	    int r =  Binding.xplay_chk();
	    return r;
	}

  //   XPLAYでのキー状態チェック用
	private int xplay_key_chk() {
	    int r =  Binding.xplay_key_chk();
	    return r;
	}

  //   ネットワーク接続チェック
	private bool network_act_chk(int mode)
	{
		// Mode 0 queries Binding.netWorkCheck and caches the result in network_act. Any other mode
		// returns the cached value from the last mode-0 call.
		if(mode == 0)
		{
			network_act = Binding.netWorkCheck();
		}
		return network_act;
	}

  //   ブラウザ起動
    private int jump_web_page2(String url,String err_url) {

        Binding.priritec_plugin_reset();

        int r =  Binding.jump_web_page2(url,err_url);

        Binding.priritec_plugin_end();
        return r;
    }

  //   お問い合わせ画面表示
    private void otoiawase_req() {

        Binding.priritec_plugin_reset();
        Binding.otoiawase_req("YOUR_APP_ID");
        Binding.priritec_plugin_end();
    }
    /**
     * ニュースウィンド生成呼び出し
     */
    private void news_window_init() {
        news_flg = 0;
    }
    /**
     * ニュースウィンド表示制御
     */
    private void news_window_ctrl() {
        // news_flg keeps the plugin calls paired. The window opens once, with a reset and
        // news_req, and the flag becomes 1. Either release method closes it and ends the plugin
        // only while the flag is set, so repeated calls do nothing. The window sits at view_x + 4,
        // 100 pixels above the bottom of the camera's pixel height.
        if (news_flg == 0) {
            int x = (int) (view_x + 4);
            int y = camera.pixelHeight - 100;

            news_flg = 1;
            Binding.priritec_plugin_reset();
            Binding.news_req(x, y);
        }
    }
    /**
     * ニュースウィンド開放呼び出し
     */
    private void news_window_release() {
        if (news_flg != 0) {
            Binding.news_release();
            Binding.priritec_plugin_end();
            news_flg = 0;
        }
    }
    private void news_window_release2() {
        if (news_flg != 0) {
            Binding.news_release2();
            Binding.priritec_plugin_end();
            news_flg = 0;
        }
    }

  //    WebView制御
    private int web_view_ctrl(GameLib app) {
    	int ret = 0;

        // Phase 1, set by web_view_req, checks the network once, then opens the view (phase 2) or
        // goes to the no-connection phase 3. In phases 2 and 3, soft key 1 closes the view,
        // returns 1 and resets to phase 0. The page keys scroll only in phase 2. Phase 0 does
        // nothing and returns 0.
        switch (web_view_ctrl_pha) {
        	case 1:		//ネット接続
				if (network_act_chk(0))
				{
				    GSYS.webViewReq(web_view_url,web_view_ml,web_view_mt,web_view_mr,web_view_md);
				    web_view_ctrl_pha = 2;
				}
				else
				{//ネットワークなし
					web_view_ctrl_pha = 3;
				}
				break;

        	case 2:
				//ここは通信中

				if((app.joyTrg & _KEY_DIR_SOFT1) != 0)
				{//ソフトキー１（押した）戻るボタン
					GSYS.webViewExit();
					ret = 1;		//通知
					web_view_ctrl_pha = 0;
				}
				else if(Input.GetKeyDown(KeyCode.PageUp) || Input.GetKeyDown(KeyCode.UpArrow))
				{//ページアップ相当キー
					GSYS.webViewPageUp();
				}
				else if(Input.GetKeyDown(KeyCode.PageDown)  || Input.GetKeyDown(KeyCode.DownArrow))
				{//ページダウン相当キー
					GSYS.webViewPageDown();
				}
				break;
        	case 3:
				if((app.joyTrg & _KEY_DIR_SOFT1) != 0)
				{//ソフトキー１（押した）戻るボタン
					GSYS.webViewExit();
					ret = 1;		//通知
					web_view_ctrl_pha = 0;
				}
        		break;
        }
        return ret;
    }

  //    WebView表示
    private void web_view_ctrl_draw(GameLib app) {
        int px,py,w,h;
        int ofs = 10;

        //半透明のませる
        w = web_view_window_w + ((ofs << 1));
        // The backing rectangle is 10 pixels larger on every side: a 400×300 window at (100,50)
        // gives (90,40,420,320). In phase 3 a white box covers the window, and the message is
        // centred at x 480 and raised by KEY_DIR_SC_UP from the box's vertical middle.
        h = web_view_window_h + ((ofs << 1));
        px = web_view_window_x - ofs;
        py = web_view_window_y - ofs;
        fillRectRGB(px,py,w,h,-1728053248,0,1);
        switch(web_view_ctrl_pha)
        {
        	case 3:
		      	ofs = KEY_DIR_SC_UP;
		        w = web_view_window_w;
		        h = web_view_window_h;
		        px = web_view_window_x;
		        py = web_view_window_y;
		       	__setColor(app,0xffffff);
		        fillRect(px,py,w,h);
		        __setColor(app,0x000000);
		        drawStringCenter("通信できませんでした。通信状況をご確認ください。",480,py + h / 2 - ofs);
        		break;
        }
    }

    private void web_view_req(String url,int mx, int my, int mw, int mh)
    {
        float px,py;
        int w,h;
        int scl_h,scl_w;

        // Turns a game-space window into device-pixel margins for webViewReq. Left and top are the
        // scaled origin plus the letterbox offset, which is clamped to 0. Right and bottom are
        // what remains to the display edge. Example: scale 1, 1136×640 display, 960×640 screen,
        // screen_ofy 0, window (100,50,400,300) gives margins 188, 50, 548, 290.
        float scale = view_scale;
        float disp_w = Glb.Wk.main_camear.pixelWidth;
        float disp_h = Glb.Wk.main_camear.pixelHeight;
		w = screen_width;
        h = screen_height;
        scl_w = (int)Math.Round(w * scale);
        scl_h = (int)Math.Round(h * scale);

        px = (disp_w - scl_w) / 2;
        if(px < 0) px = 0;
        py = (disp_h - scl_h) / 2;
        if(py < 0)py = 0;

        scl_w = (int)Math.Round((mx       ) * scale);
        scl_h = (int)Math.Round((my + screen_ofy    ) * scale);
        int sx = (int)(scl_w + px);
        int sy = (int)(scl_h + py);
        scl_w = (int)Math.Round((mx + mw) * scale);
        scl_h = (int)Math.Round((my + mh + screen_ofy) * scale);
        int sw = (int)((disp_w - (scl_w + px)));
        int sh = (int)(disp_h - (scl_h + py));
        //データセット
        web_view_window_x = (mx          ) + -screen_ofx;
        web_view_window_y = (my          );
        web_view_window_w = (mw          );
        web_view_window_h = (mh          );
        web_view_url = url;
        web_view_ml = sx;
        web_view_mt = sy;
        web_view_mr = sw;
        web_view_md = sh;
        // Phase 1 is set last, after every field is stored, so the next web_view_ctrl call opens
        // the view with the complete rectangle.
        web_view_ctrl_pha = 1;

    }

    private void web_view_exit()
    {//Webview終了依頼
        // Closes the view without changing web_view_ctrl_pha, unlike the soft-key path in
        // web_view_ctrl.
        GSYS.webViewExit();
    }

	// The poly shapes take flg as fillRectPolyAng does: 1 half-transparent, 2 additive, and any
	// other value draws nothing. Positions are doubled and offset like fillRectRGB, so outlines and
	// arcs line up with the filled strips of the same rounded rectangle.
	private void drawLinePoly(int x,int y,int x2,int y2,int z,int color,int flg)
	{
		if(flg != 1 && flg != 2) return;
		if(draw_pos_bai_flg != 0)
		{
			x *= 2;	y *= 2;	x2 *= 2;	y2 *= 2;
		}
		x += shared_data.sys_2d_ofs_x;	x2 += shared_data.sys_2d_ofs_x;
		y += shared_data.sys_2d_ofs_y;	y2 += shared_data.sys_2d_ofs_y;
		Color c = new Color(((color >> 16) & 0xff)/255f, ((color >> 8) & 0xff)/255f, (color & 0xff)/255f, (flg == 1) ? 128/255f : 1f);
		drawLine(x,y,x2,y2,c,1,(flg == 2) ? Glb.Def.SPR_BLEND_ADD : Glb.Def.SPR_BLEND_NORMAL);
	}

	// An arc of radii rx, ry around (cen_x, cen_y) from fast_angle through angle_max degrees, 0
	// pointing right and 90 down, so 180..269 is the top-left quarter. Built in steps of at most
	// 10 degrees.
	private void drawCirclePoly(int rx,int ry,int cen_x,int cen_y,int z,int color,int fast_angle,int angle_max,int flg)
	{
		int a, na;
		int px = cen_x + (int)System.Math.Round(rx * System.Math.Cos(fast_angle * System.Math.PI / 180));
		int py = cen_y + (int)System.Math.Round(ry * System.Math.Sin(fast_angle * System.Math.PI / 180));
		for(a = fast_angle; a <= angle_max; a = na)
		{
			na = a + 10;
			if(na > angle_max + 1) na = angle_max + 1;
			int nx = cen_x + (int)System.Math.Round(rx * System.Math.Cos(na * System.Math.PI / 180));
			int ny = cen_y + (int)System.Math.Round(ry * System.Math.Sin(na * System.Math.PI / 180));
			drawLinePoly(px,py,nx,ny,z,color,flg);
			px = nx;
			py = ny;
		}
	}

	// The filled sector of drawCirclePoly's arc, as triangles from the centre.
	private void fillCirclePoly(int rx,int ry,int cen_x,int cen_y,int z,int color,int fast_angle,int angle_max,int flg)
	{
		int a, na;
		if(flg != 1 && flg != 2) return;
		if(draw_pos_bai_flg != 0)
		{
			rx *= 2;	ry *= 2;	cen_x *= 2;	cen_y *= 2;
		}
		cen_x += shared_data.sys_2d_ofs_x;
		cen_y += shared_data.sys_2d_ofs_y;
		Color c = new Color(((color >> 16) & 0xff)/255f, ((color >> 8) & 0xff)/255f, (color & 0xff)/255f, (flg == 1) ? 128/255f : 1f);
		int blend = (flg == 2) ? Glb.Def.SPR_BLEND_ADD : Glb.Def.SPR_BLEND_NORMAL;
		float px = cen_x + rx * (float)System.Math.Cos(fast_angle * System.Math.PI / 180);
		float py = cen_y + ry * (float)System.Math.Sin(fast_angle * System.Math.PI / 180);
		for(a = fast_angle; a <= angle_max; a = na)
		{
			na = a + 10;
			if(na > angle_max + 1) na = angle_max + 1;
			float nx = cen_x + rx * (float)System.Math.Cos(na * System.Math.PI / 180);
			float ny = cen_y + ry * (float)System.Math.Sin(na * System.Math.PI / 180);
			fillTriangle(cen_x,cen_y,px,py,nx,ny,blend,c,c,c);
			px = nx;
			py = ny;
		}
	}

	// The Xperia Play shoulder buttons arrive as the Shift keys; like the pad path of
	// Input_GetButtonDown, no press counts while sys_key_clr_time runs.
	private bool xplay_key_down_chk(KeyCode key)
	{
		if(sys_key_clr_time > 0) return false;
		return Input.GetKeyDown(key);
	}
}
