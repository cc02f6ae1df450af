/*
 * The game's system object behind gameSystem.GSYS: the 3D model slots (0-8 party, 9+ enemies,
 * 48+ party shadows, 56+ enemy shadows) loaded from Resources, the route finder for walking to a
 * tapped point, and thin calls to the game service (GameService) and the web view (WebView).
 * The start code creates it with the gameSystem it serves: GSYS = new GSys(this).
 *
 * Routes run on a 30-pixel grid, half a map chip (KEY_DIR_16): a position (x, y) is the top-left
 * cell of the player's body, which covers gchr_atr_size / 30 cells per axis. Route calls take and
 * return map pixels.
 */
using UnityEngine;
using System.Collections.Generic;

public class GSys
{
	const int OBJ_MAX = 65;	// slots up to 64 are used (deleteGameObjectRec(64), gameSystem.btl_chr_img_que.cs)

	public GameObject[] cobj_data_obj = new GameObject[OBJ_MAX];
	// The prefab each slot was made from.
	public GameObject[] gobj3d_tbl = new GameObject[OBJ_MAX];
	// Resources name loaded in each slot; "\0" once freed.
	public string[] keep_read_fbx_name = new string[OBJ_MAX];
	public string[] cobj_ply_motion_name = new string[OBJ_MAX];

	// Quarters of a partly walled chip per group of map_hit_grp_chk (0-11 = atrWlk groups 8-19):
	// top-left, top-right, bottom-left, bottom-right; '#' is wall. They follow the strips that
	// hedge_hit_chk, L_hit_chk and blk_hit_chk test.
	public char[,] char_map_hit_tbl = {
		{ '#', '#', '.', '.' },	// hedge on the top edge
		{ '.', '.', '#', '#' },	// bottom edge
		{ '#', '.', '#', '.' },	// left edge
		{ '.', '#', '.', '#' },	// right edge
		{ '#', '#', '#', '.' },	// L: top and left
		{ '#', '#', '.', '#' },	// top and right
		{ '#', '.', '#', '#' },	// bottom and left
		{ '.', '#', '#', '#' },	// bottom and right
		{ '#', '.', '.', '.' },	// block in the top-left corner
		{ '.', '#', '.', '.' },	// top-right
		{ '.', '.', '#', '.' },	// bottom-left
		{ '.', '.', '.', '#' },	// bottom-right
	};

	public int res_unload_req_flg;	// 1 asks the frame loop to unload unused resources
	public bool game_btl_flg;
	public bool btl_release_tex_flg;
	public bool btl_release_tex_flg2;
	public bool emy_tex_png_flg;
	// Frames during which tap routes are refused after a reset; counted down by route_ctrl_exec.
	public int route_key_wait;

	const int ROUTE_KEY_WAIT = 8;
	static readonly int[] ply_tex_tbl = { 100, 114, 119 };	// body, weapon, armour slots of tex_tbl
	static readonly int[] route_dx = { 1, 0, -1, 0 };
	static readonly int[] route_dy = { 0, 1, 0, -1 };

	gameSystem game;

	// Walk map, built on first use after route_ctrl_init(1).
	bool[,] route_free;		// per 30-pixel cell
	int[,] route_hig;		// per chip: height
	bool[,] route_stair;	// per chip: a stair (toti_kaidan_chk)
	int route_w, route_h, route_bw, route_bh;
	// Cells of the route being followed (y * route_w + x), null when none.
	List<int> route;
	int route_gx, route_gy;
	int old_x = -1, old_y = -1;	// last grid cell the player stood on

	public GSys(gameSystem game)
	{
		this.game = game;
	}

	//---------------------------------------
	// 3D models
	//---------------------------------------

	public void fbx_data_read(int no, string name)
	{
		// The same model still in the slot is kept.
		if (cobj_data_obj[no] != null && keep_read_fbx_name[no] == name) return;
		if (cobj_data_obj[no] != null) Object.Destroy(cobj_data_obj[no]);
		gobj3d_tbl[no] = Resources.Load(name) as GameObject;
		cobj_data_obj[no] = gobj3d_tbl[no] != null ? (GameObject)Object.Instantiate(gobj3d_tbl[no]) : null;
		keep_read_fbx_name[no] = name;
	}

	// Hangs slot child under slot parent (its node called node_name, if it has one) so that it
	// follows the model; the child keeps its own local placement.
	public void obj_parent_set(int parent, int child, string node_name)
	{
		if (cobj_data_obj[parent] == null || cobj_data_obj[child] == null) return;
		Transform node = cobj_data_obj[parent].transform;
		foreach (Transform t in cobj_data_obj[parent].GetComponentsInChildren<Transform>()) {
			if (t.name == node_name) { node = t; break; }
		}
		cobj_data_obj[child].transform.SetParent(node, false);
	}

	// Gives every renderer of the model in slot no a material of texture slot tex, made by
	// gameSystem.makeMaterial (dblend, flg as bind, reset_mode). tex -2 means a party member's own
	// textures: body, weapon and armour, one per renderer in that order.
	public void set_material(int no, int tex, int dblend, int flg, int reset_mode)
	{
		if (cobj_data_obj[no] == null) return;
		// Renderers of other slots hung under this model (its shadow) keep their materials.
		HashSet<Renderer> other = new HashSet<Renderer>();
		for (int i = 0; i < OBJ_MAX; i++) {
			if (i != no && cobj_data_obj[i] != null) other.UnionWith(cobj_data_obj[i].GetComponentsInChildren<Renderer>());
		}
		Material mtl = null;
		int mtl_tno = -1;
		int k = 0;
		foreach (Renderer ren in cobj_data_obj[no].GetComponentsInChildren<Renderer>()) {
			if (other.Contains(ren)) continue;
			int tno = tex;
			if (tex == -2) tno = ply_tex_tbl[System.Math.Min(k, 2)] + no;
			k++;
			if (mtl == null || tno != mtl_tno) {
				mtl = game.makeMaterial(0, 0, dblend, 1, flg, 0, 0, tno, reset_mode);
				mtl_tno = tno;
			}
			Material[] mtls = new Material[System.Math.Max(1, ren.materials.Length)];
			for (int i = 0; i < mtls.Length; i++) mtls[i] = mtl;
			ren.materials = mtls;
		}
	}

	//---------------------------------------
	// Route to a tapped point
	//---------------------------------------

	// 0 drops the route, 1 also drops the walk map (the map or its state changed) and holds taps
	// back for ROUTE_KEY_WAIT frames, 3 only asks. Returns 1 while a route was being followed.
	public int route_ctrl_init(int mode)
	{
		int ret = route != null ? 1 : 0;
		if (mode == 3) return ret;
		route = null;
		if (mode == 1) {
			route_free = null;
			old_x = old_y = -1;
			route_key_wait = ROUTE_KEY_WAIT;
		}
		return ret;
	}

	// Once per free field frame.
	public void route_ctrl_exec()
	{
		if (route_key_wait > 0) route_key_wait--;
	}

	// Grid cell the player stands on, in 30-pixel units.
	public void next_map_posi_set_old(int x, int y)
	{
		old_x = x;
		old_y = y;
	}

	// The same from a pixel position, rounded to the nearest cell.
	public void next_map_old_set(short x, short y)
	{
		next_map_posi_set_old((x + 15) / 30, (y + 15) / 30);
	}

	// Searches a route from the player at (x, y) to the tapped pixel (tx, ty) and returns the goal
	// in pixels, or (-1, -1) when there is none. A goal the player cannot stand on is walked up
	// to: the cell beside it comes back negated, which hides the marker.
	public Pnt.Point2D next_map_posi_get(short x, short y, int tx, int ty, int talk_id)
	{
		// No marker to search again for (the looping world map moved): the walk ends here.
		if (tx < 0 || ty < 0) {
			route = null;
			return new Pnt.Point2D(-((x + 15) / 30 * 30), -((y + 15) / 30 * 30));
		}
		if (route_key_wait > 0) return new Pnt.Point2D(-1, -1);
		next_map_old_set(x, y);
		if (!route_search(old_x, old_y, tx / 30, ty / 30)) return new Pnt.Point2D(-1, -1);
		int end = route[route.Count - 1];
		if (end != ty / 30 * route_w + tx / 30) return new Pnt.Point2D(-(end % route_w * 30), -(end / route_w * 30));
		return new Pnt.Point2D(tx, ty);
	}

	// The next corner of the route from the player at (x, y), in pixels; (-1, -1) at its end or
	// with no route.
	public Pnt.Point2D next_map_posi_ctrl(short x, short y)
	{
		if (route == null) return new Pnt.Point2D(-1, -1);
		if (x % 30 == 0 && y % 30 == 0) next_map_posi_set_old(x / 30, y / 30);
		int i = route.IndexOf(old_y * route_w + old_x);
		if (i < 0) {
			// Off the route: search again from where the player is.
			if (!route_search(old_x, old_y, route_gx, route_gy)) return new Pnt.Point2D(-1, -1);
			i = 0;
		}
		if (i == route.Count - 1) {
			route = null;
			return new Pnt.Point2D(-1, -1);
		}
		int d = route[i + 1] - route[i];
		int j = i + 1;
		while (j + 1 < route.Count && route[j + 1] - route[j] == d) j++;
		return new Pnt.Point2D(route[j] % route_w * 30, route[j] / route_w * 30);
	}

	// 1 when the player at grid pixel (x, y) may step one cell by (dx, dy), else 0.
	public int easy_map_chk(short x, short y, int dx, int dy)
	{
		route_map_make();
		return route_in(x / 30, y / 30) && route_step(x / 30, y / 30, dx, dy) ? 1 : 0;
	}

	// Builds the walk map through the game's own tile rules (map_hit_get as for the player,
	// map_hit_grp_chk, toti_kaidan_chk) and the quarters of char_map_hit_tbl.
	void route_map_make()
	{
		if (route_free != null) return;
		gameSystem.GameLib app = game.gameLibWork;
		int mw = app.map_size_x;
		int mh = app.map_size_y;
		route_w = mw * 2;
		route_h = mh * 2;
		route_bw = System.Math.Max(1, (app.gchr_atr_size_x[app.plyIdx] + 29) / 30);
		route_bh = System.Math.Max(1, (app.gchr_atr_size_y[app.plyIdx] + 29) / 30);
		route_free = new bool[route_w, route_h];
		route_hig = new int[mw, mh];
		route_stair = new bool[mw, mh];
		for (int my = 0; my < mh; my++) {
			for (int mx = 0; mx < mw; mx++) {
				int hit = game.map_hit_get(app, app.plyIdx, mx, my, 0);
				route_stair[mx, my] = game.toti_kaidan_chk(app, hit);
				route_hig[mx, my] = app.map_dat_height[mx][my] & 15;
				int grp = hit < app.atrWlk[1] ? -2 : game.map_hit_grp_chk(app, hit);
				for (int q = 0; q < 4; q++) {
					route_free[mx * 2 + (q & 1), my * 2 + (q >> 1)] = grp == -2 || (grp >= 0 && char_map_hit_tbl[grp, q] != '#');
				}
			}
		}
	}

	bool route_in(int x, int y)
	{
		return x >= 0 && y >= 0 && x <= route_w - route_bw && y <= route_h - route_bh;
	}

	bool route_stand(int x, int y)
	{
		if (!route_in(x, y)) return false;
		for (int j = 0; j < route_bh; j++) {
			for (int i = 0; i < route_bw; i++) {
				if (!route_free[x + i, y + j]) return false;
			}
		}
		return true;
	}

	// A step from (x, y) by one cell: the body must fit, and where a cell entered lies on another
	// chip than the cell behind it, a height change must be one level with a stair on the lower
	// chip (as mov_hit_chk allows).
	bool route_step(int x, int y, int dx, int dy)
	{
		int nx = x + dx;
		int ny = y + dy;
		if (!route_stand(nx, ny)) return false;
		int n = dx != 0 ? route_bh : route_bw;
		for (int k = 0; k < n; k++) {
			int ex = dx > 0 ? nx + route_bw - 1 : dx < 0 ? nx : nx + k;
			int ey = dy > 0 ? ny + route_bh - 1 : dy < 0 ? ny : ny + k;
			int ax = ex >> 1, ay = ey >> 1;
			int bx = (ex - dx) >> 1, by = (ey - dy) >> 1;
			int diff = route_hig[ax, ay] - route_hig[bx, by];
			if (diff == 0) continue;
			if (diff != 1 && diff != -1) return false;
			if (diff < 0 ? !route_stair[ax, ay] : !route_stair[bx, by]) return false;
		}
		return true;
	}

	void route_open(Queue<int> que, int[] dist, int x, int y)
	{
		if (route_stand(x, y) && dist[y * route_w + x] < 0) {
			dist[y * route_w + x] = 0;
			que.Enqueue(y * route_w + x);
		}
	}

	// Breadth-first distances to the goal (or to the cells one body beside it when the player
	// cannot stand on it), then the route from the start keeps its direction while that stays
	// shortest.
	bool route_search(int sx, int sy, int gx, int gy)
	{
		route_map_make();
		route = null;
		if (!route_in(sx, sy)) return false;
		int[] dist = new int[route_w * route_h];
		for (int i = 0; i < dist.Length; i++) dist[i] = -1;
		Queue<int> que = new Queue<int>();
		if (route_stand(gx, gy)) {
			route_open(que, dist, gx, gy);
		}
		else {
			for (int d = 0; d < 4; d++) route_open(que, dist, gx + route_dx[d] * route_bw, gy + route_dy[d] * route_bh);
		}
		while (que.Count > 0) {
			int c = que.Dequeue();
			for (int d = 0; d < 4; d++) {
				int px = c % route_w - route_dx[d];
				int py = c / route_w - route_dy[d];
				if (route_in(px, py) && dist[py * route_w + px] < 0 && route_step(px, py, route_dx[d], route_dy[d])) {
					dist[py * route_w + px] = dist[c] + 1;
					que.Enqueue(py * route_w + px);
				}
			}
		}
		int cur = sy * route_w + sx;
		if (dist[cur] < 0) return false;
		route = new List<int>();
		route.Add(cur);
		int dir = 0;
		while (dist[cur] > 0) {
			int next = -1;
			for (int k = 0; k < 4 && next < 0; k++) {
				int d = (dir + k) % 4;
				int nx = cur % route_w + route_dx[d];
				int ny = cur / route_w + route_dy[d];
				if (route_in(nx, ny) && dist[ny * route_w + nx] == dist[cur] - 1 && route_step(cur % route_w, cur / route_w, route_dx[d], route_dy[d])) {
					dir = d;
					next = ny * route_w + nx;
				}
			}
			if (next < 0) break;
			cur = next;
			route.Add(cur);
		}
		route_gx = gx;
		route_gy = gy;
		return true;
	}

	//---------------------------------------
	// Game service (sign-in, achievements)
	//---------------------------------------

	public bool gpg_stat_chk()
	{
		return GameService.signed_in;
	}

	public void gpg_sign_in()
	{
		GameService.sign_in();
	}

	public void gpg_sign_out()
	{
		GameService.sign_out();
	}

	public void gpg_achievement_set(string id, float percent)
	{
		GameService.achievement_set(id, percent);
	}

	public void gpg_achievement_show()
	{
		GameService.achievement_show();
	}

	//---------------------------------------
	// Web view
	//---------------------------------------

	// Margins are device pixels left free on each side (web_view_req works them out).
	public void webViewReq(string url, int ml, int mt, int mr, int md)
	{
		WebView.show(url, ml, mt, mr, md);
	}

	public void webViewExit()
	{
		WebView.close();
	}

	public void webViewPageUp()
	{
		WebView.page_up();
	}

	public void webViewPageDown()
	{
		WebView.page_down();
	}
}
