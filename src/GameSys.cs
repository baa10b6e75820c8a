using System.IO;
using UnityEngine;

// The scene's driver: the 3D model slots, the tap-to-move route over the map's hit data, the
// resource release, the pause state, the web view and the sign-in calls.
public class GameSys
{
	// Model slots: 0-7 party, 8-13 enemies, 36-43 party shadows, 44-49 enemy shadows.
	const int COBJ_MAX = 50;
	// Tiles of the field map, in pixels.
	const int CEL = 60;
	// Frames a planned route is kept for the same target before it is searched again.
	const int ROUTE_SEARCH_WAIT = 16;
	// Frames after a resume before the purchase dialog is looked at again.
	const int PAUSE_WAIT = 15;

	public int _def_width = 960;
	public int _def_height = 640;

	public GameObject[] cobj_data_obj = new GameObject[COBJ_MAX];
	// The loaded model (Resources or bundle) each slot's object was made from.
	public GameObject[] gobj3d_tbl = new GameObject[COBJ_MAX];
	public string[] keep_read_fbx_name = new string[COBJ_MAX];
	public string[] cobj_ply_motion_name = new string[COBJ_MAX];
	public GameObject[,] btl_ani_gobj = new GameObject[8, 11];

	public bool game_btl_flg;
	public bool btl_release_tex_flg;
	public bool btl_release_tex_flg2;
	public bool emy_tex_png_flg;
	public int res_unload_req_flg;

	public int next_pause_wait;
	int pause_on;

	// 経路（タイル単位）
	public int route_key_wait;
	int[] route_tx = new int[0];
	int[] route_ty = new int[0];
	int route_cnt;
	int route_pos;
	int route_sx, route_sy;
	int route_gx = -1, route_gy = -1;
	int route_chr = -1;
	int route_ret_x = -1, route_ret_y = -1;
	int route_last_x = -1, route_last_y = -1;

	// The web view is an outside service (the phone's browser pane): nothing is opened here, only
	// its state is kept.
	public bool web_view_open;
	public string web_view_url = string.Empty;
	public int web_view_l, web_view_t, web_view_r, web_view_b;
	public int web_view_page;

	public GameSys()
	{
		int i;
		for (i = 0; i < COBJ_MAX; i++) {
			keep_read_fbx_name[i] = "\0";
			cobj_ply_motion_name[i] = string.Empty;
		}
	}

	// The start's pause message sets it; on a resume the purchase check waits PAUSE_WAIT frames.
	public int next_pause_on
	{
		get { return pause_on; }
		set
		{
			if (pause_on != 0 && value == 0) {
				next_pause_wait = PAUSE_WAIT;
			}
			pause_on = value;
		}
	}

	// Once a frame, after the game's frame: the resume wait, and the release asked for by
	// res_unload_req_flg.
	public void res_unload_ctrl()
	{
		if (next_pause_wait > 0) {
			next_pause_wait--;
		}
		if (res_unload_req_flg != 0) {
			res_unload_req_flg = 0;
			Resources.UnloadUnusedAssets();
			System.GC.Collect();
		}
	}

	//=================================
	// モデル
	//=================================
	// A slot that already holds the same model keeps it; else the old object goes and the model
	// is read from its downloaded bundle, when the bundle table names one that is there, or from
	// Resources, and a copy is put in the scene.
	public void fbx_data_read(int idx, string name)
	{
		GameObject res = null;

		if (cobj_data_obj[idx] != null && keep_read_fbx_name[idx] == name) {
			return;
		}
		if (cobj_data_obj[idx] != null) {
			Object.Destroy(cobj_data_obj[idx]);
		}
		cobj_data_obj[idx] = null;
		keep_read_fbx_name[idx] = "\0";

		res = sysFile.res_load(name, Glb.Wk.game_system.get_data_bundle_name(name), typeof(GameObject)) as GameObject;
		gobj3d_tbl[idx] = res;
		if (res != null) {
			cobj_data_obj[idx] = (GameObject)Object.Instantiate(res);
			keep_read_fbx_name[idx] = name;
		}
	}

	// Puts the child slot's object under the parent's node of that name (the root if it has
	// none), at the node's place.
	public void obj_parent_set(int parent_idx, int child_idx, string node_name)
	{
		int i;
		GameObject parent = cobj_data_obj[parent_idx];
		GameObject child = cobj_data_obj[child_idx];

		if (parent == null || child == null) {
			return;
		}
		Transform node = parent.transform;
		Transform[] tr = parent.GetComponentsInChildren<Transform>();
		for (i = 0; i < tr.Length; i++) {
			if (tr[i].gameObject.name == node_name) {
				node = tr[i];
				break;
			}
		}
		child.transform.parent = node;
		child.transform.localPosition = Vector3.zero;
		child.transform.rotation = node.rotation;
	}

	// Gives every material of the object the game's material for texture tex_idx: depth written,
	// back faces culled, lit when flg is 1. Materials that KasanMaterialChk names are added.
	// Each renderer gets its own copy under its old name, as Unity's renderer.materials does; a
	// shadow put under the object keeps its own.
	public void set_material(int obj_idx, int tex_idx, int dblend, int flg, int reset_mode)
	{
		int i, j;
		gameSystem gs = Glb.Wk.game_system;
		GameObject obj = cobj_data_obj[obj_idx];

		if (obj == null) {
			return;
		}
		Renderer[] rend = obj.GetComponentsInChildren<Renderer>();
		for (i = 0; i < rend.Length; i++) {
			if (!obj_own_chk(obj, rend[i].transform)) {
				continue;
			}
			Material[] mats = rend[i].materials;
			for (j = 0; j < mats.Length; j++) {
				string mname = (mats[j] != null) ? mats[j].name : string.Empty;
				string iname = mname.EndsWith(" (Instance)") ? mname : mname + " (Instance)";
				int blend = dblend;
				if (gs.KasanMaterialChk(iname) != 0) {
					blend = Glb.Def.SPR_BLEND_ADD >> 4;
				}
				Material mat = new Material(gs.makeMaterial(0, 1, blend, 0, 1, 0, flg, tex_idx, reset_mode));
				// A rebuild is asked once per call.
				reset_mode = 0;
				mat.name = mname;
				mats[j] = mat;
			}
			rend[i].materials = mats;
		}
	}

	// Whether a part under obj is its own, not in another slot's object put under it (a shadow).
	bool obj_own_chk(GameObject obj, Transform tr)
	{
		int k;
		for (; tr != obj.transform; tr = tr.parent) {
			for (k = 0; k < COBJ_MAX; k++) {
				if (cobj_data_obj[k] != null && cobj_data_obj[k].transform == tr) {
					return false;
				}
			}
		}
		return true;
	}

	//=================================
	// タップ移動の経路
	//=================================
	// Whether the player may step from tile (fx,fy) to the next tile (tx,ty): inside the map (or
	// its view area), not a wall class for the player, and level or one step over a stair tile,
	// as mov_hit_chk judges a move.
	bool route_step_chk(gameSystem gs, gameSystem.GameLib app, int fx, int fy, int tx, int ty)
	{
		int num = app.plyIdx;
		int hf, ht, stair;

		if (gs.map_over_chk(app, num, tx, ty)) {
			return false;
		}
		if (app.gchr_move_type[num] == 5) {
			return true;
		}
		if (gs.map_hit_get(app, num, tx, ty) >= app.atrWlk[1]) {
			return false;
		}
		if (app.gchr_move_type[num] == 11) {
			return true;
		}
		hf = app.map_dat_height[fx][fy] & gameSystem.KEY_DIR_1;
		ht = app.map_dat_height[tx][ty] & gameSystem.KEY_DIR_1;
		if (hf == ht) {
			return true;
		}
		if (hf - ht != 1 && ht - hf != 1) {
			return false;
		}
		// The stair is the lower of the two tiles.
		if (ht < hf) {
			stair = gs.map_hit_get(app, num, tx, ty);
		}
		else {
			stair = gs.map_hit_get(app, num, fx, fy);
		}
		return gs.toti_kaidan_chk(app, stair);
	}

	void route_clear()
	{
		route_cnt = route_pos = 0;
		route_gx = route_gy = -1;
		route_chr = -1;
		route_ret_x = route_ret_y = -1;
		route_last_x = route_last_y = -1;
	}

	// Breadth-first search over the tiles from (sx,sy) towards (gx,gy), round the characters. The
	// route ends at the goal or, when it cannot be reached, at the reachable tile nearest to it; a
	// goal next to that tile (a character to talk to, the ship, a wall) is stepped towards last, so
	// that the player faces it. Returns the point next_map_posi_get gives: the goal in pixels, the
	// end negated when the goal is a wall (no marker), or -1 when the player can go nowhere.
	Pnt.Point2D route_search(gameSystem gs, gameSystem.GameLib app, int sx, int sy, int gx, int gy, int chr_idx)
	{
		int w = app.map_size_x;
		int h = app.map_size_y;
		int i, c, n, cx, cy, nx, ny, d;
		int[] dir_x = { 0, 1, 0, -1 };
		int[] dir_y = { -1, 0, 1, 0 };
		bool talk = (chr_idx >= 0 && chr_idx < 1000);

		route_clear();
		route_sx = sx;
		route_sy = sy;
		route_gx = gx;
		route_gy = gy;
		route_chr = chr_idx;
		route_key_wait = ROUTE_SEARCH_WAIT;
		if (sx < 0 || sy < 0 || sx >= w || sy >= h) {
			route_gx = route_gy = -1;
			return new Pnt.Point2D(-1, -1);
		}

		int start = sy * w + sx;
		int goal = (gx >= 0 && gy >= 0 && gx < w && gy < h) ? gy * w + gx : -1;
		int[] prev = new int[w * h];
		int[] que = new int[w * h];
		int head = 0, tail = 0;
		for (i = 0; i < prev.Length; i++) {
			prev[i] = -1;
		}
		int best = start;
		int best_d = (sx - gx) * (sx - gx) + (sy - gy) * (sy - gy);
		prev[start] = start;
		que[tail++] = start;
		while (head < tail && best != goal) {
			c = que[head++];
			cx = c % w;
			cy = c / w;
			for (i = 0; i < 4; i++) {
				nx = cx + dir_x[i];
				ny = cy + dir_y[i];
				if (nx < 0 || ny < 0 || nx >= w || ny >= h) {
					continue;
				}
				n = ny * w + nx;
				// A character standing on a tile (as a tap finds it) is gone round; the one to
				// talk to is stepped towards last.
				if (prev[n] != -1 || !route_step_chk(gs, app, cx, cy, nx, ny)
					|| gs.chr_hit_chk(app, app.plyIdx, (short)(nx * CEL), (short)(ny * CEL), 0) >= 0) {
					continue;
				}
				prev[n] = c;
				que[tail++] = n;
				d = (nx - gx) * (nx - gx) + (ny - gy) * (ny - gy);
				if (d < best_d) {
					best = n;
					best_d = d;
				}
			}
		}

		// 経路を並べる（スタートは含まない）
		int len = 0;
		for (c = best; c != start; c = prev[c]) {
			len++;
		}
		bool face = (best != goal && best_d == 1);
		route_cnt = len + (face ? 1 : 0);
		route_tx = new int[route_cnt];
		route_ty = new int[route_cnt];
		for (c = best, i = len - 1; c != start; c = prev[c], i--) {
			route_tx[i] = c % w;
			route_ty[i] = c / w;
		}
		if (face) {
			route_tx[len] = gx;
			route_ty[len] = gy;
		}

		if (route_cnt == 0 && best != goal) {
			route_clear();
			return new Pnt.Point2D(-1, -1);
		}
		if (best == goal || talk) {
			route_ret_x = gx * CEL;
			route_ret_y = gy * CEL;
		}
		else {
			route_ret_x = -(best % w) * CEL;
			// In column 0 the sign can't show, so the end is given not negated.
			route_ret_y = (best % w == 0 ? 1 : -1) * (best / w) * CEL;
		}
		route_last_x = route_ret_x < 0 ? -route_ret_x : route_ret_x;
		route_last_y = route_ret_y < 0 ? -route_ret_y : route_ret_y;
		return new Pnt.Point2D(route_ret_x, route_ret_y);
	}

	// The player stands on tile (tx,ty): the route moves on past it, or, when the player has left
	// the route, is searched again from there.
	void route_follow(int tx, int ty)
	{
		int k;
		int bx, by;

		if (route_pos >= route_cnt) {
			return;
		}
		if (route_pos == 0) {
			bx = route_sx;
			by = route_sy;
		}
		else {
			bx = route_tx[route_pos - 1];
			by = route_ty[route_pos - 1];
		}
		if (tx == bx && ty == by) {
			return;
		}
		for (k = route_pos; k < route_cnt; k++) {
			if (route_tx[k] == tx && route_ty[k] == ty) {
				route_pos = k + 1;
				return;
			}
		}
		gameSystem gs = Glb.Wk.game_system;
		route_search(gs, gs.gameLibWork, tx, ty, route_gx, route_gy, route_chr);
	}

	// 0 drops the route, 1 also the search wait, 3 drops it only when one is pending. Returns 1
	// when a route was pending.
	public int route_ctrl_init(int mode)
	{
		int ret = (route_pos < route_cnt) ? 1 : 0;

		if (mode == 3 && ret == 0) {
			return 0;
		}
		route_clear();
		if (mode == 1) {
			route_key_wait = 0;
		}
		return ret;
	}

	// Each frame the player may move on the map: the search wait runs down and the route follows
	// the player.
	public void route_ctrl_exec()
	{
		gameSystem.GameLib app = Glb.Wk.game_system.gameLibWork;
		int x = app.gchr_x[app.plyIdx];
		int y = app.gchr_y[app.plyIdx];

		if (route_key_wait > 0) {
			route_key_wait--;
		}
		if (x % CEL == 0 && y % CEL == 0) {
			route_follow(x / CEL, y / CEL);
		}
	}

	// A route from the player (px,py) to the tapped tile (tx,ty), all in pixels. chr_idx: a
	// character to talk to (0-999), a warp (1000 on), a wall (9999) or -1. Returns the target to
	// steer to: the goal, the end of the route negated when the goal is a wall (outside column 0),
	// -1 when there is no route. With no target (-1) the pending route's goal is searched again,
	// moved as the caller moved its points (map wrap), and given back not negated (the player's own
	// tile when there is none).
	public Pnt.Point2D next_map_posi_get(int px, int py, int tx, int ty, int chr_idx)
	{
		gameSystem gs = Glb.Wk.game_system;
		gameSystem.GameLib app = gs.gameLibWork;
		int sx = (px + CEL / 2) / CEL;
		int sy = (py + CEL / 2) / CEL;

		if (tx < 0 || ty < 0) {
			if (route_gx == -1) {
				return new Pnt.Point2D(sx * CEL, sy * CEL);
			}
			int gx = route_gx, gy = route_gy;
			if (route_last_x != -1 && app.ply_next_pos_x != -1) {
				gx += (app.ply_next_pos_x - route_last_x) / CEL;
				gy += (app.ply_next_pos_y - route_last_y) / CEL;
			}
			Pnt.Point2D pt = route_search(gs, app, sx, sy, gx, gy, route_chr);
			if (pt.x == -1) {
				return new Pnt.Point2D(sx * CEL, sy * CEL);
			}
			if (pt.x < 0) {
				pt.x *= -1;
				pt.y *= -1;
			}
			return pt;
		}
		if (route_key_wait > 0 && route_pos < route_cnt &&
			tx / CEL == route_gx && ty / CEL == route_gy && chr_idx == route_chr) {
			return new Pnt.Point2D(route_ret_x, route_ret_y);
		}
		return route_search(gs, app, sx, sy, tx / CEL, ty / CEL, chr_idx);
	}

	// The next point to steer to, in pixels: the end of the route's straight run ahead of the
	// player at (px,py); -1 when the route is done.
	public Pnt.Point2D next_map_posi_ctrl(int px, int py)
	{
		int k, bx, by, dx, dy;

		if (px % CEL == 0 && py % CEL == 0) {
			route_follow(px / CEL, py / CEL);
		}
		if (route_pos >= route_cnt) {
			route_cnt = route_pos = 0;
			return new Pnt.Point2D(-1, -1);
		}
		k = route_pos;
		if (k == 0) {
			bx = route_sx;
			by = route_sy;
		}
		else {
			bx = route_tx[k - 1];
			by = route_ty[k - 1];
		}
		dx = route_tx[k] - bx;
		dy = route_ty[k] - by;
		while (k + 1 < route_cnt && route_tx[k + 1] - route_tx[k] == dx && route_ty[k + 1] - route_ty[k] == dy) {
			k++;
		}
		route_last_x = route_tx[k] * CEL;
		route_last_y = route_ty[k] * CEL;
		return new Pnt.Point2D(route_last_x, route_last_y);
	}

	// The player's place in half tiles (30 pixels), given when it is on that grid.
	public void next_map_posi_set_old(int hx, int hy)
	{
		if ((hx & 1) == 0 && (hy & 1) == 0) {
			route_follow(hx >> 1, hy >> 1);
		}
	}

	// The player's place in pixels before a new route is asked for.
	public void next_map_old_set(int px, int py)
	{
		if (px % CEL == 0 && py % CEL == 0) {
			route_follow(px / CEL, py / CEL);
		}
	}

	// 1 when the player at (px,py) may step by (dx,dy) on to the next tile (half a tile on from a
	// place between two tiles); 0 when a tile it would cover is blocked. The route's goal is let
	// through, so that the player turns to a goal that it cannot enter (the map stops the step).
	public int easy_map_chk(int px, int py, int dx, int dy)
	{
		gameSystem gs = Glb.Wk.game_system;
		gameSystem.GameLib app = gs.gameLibWork;
		int x0 = (dx == 0) ? px : (px + (dx < 0 ? CEL - 1 : 0)) / CEL * CEL + dx * CEL;
		int y0 = (dy == 0) ? py : (py + (dy < 0 ? CEL - 1 : 0)) / CEL * CEL + dy * CEL;
		int tx, ty;

		if (x0 < 0 || y0 < 0) {
			return 0;
		}
		for (tx = x0 / CEL; tx <= (x0 + CEL - 1) / CEL; tx++) {
			for (ty = y0 / CEL; ty <= (y0 + CEL - 1) / CEL; ty++) {
				if ((tx != route_gx || ty != route_gy) && !route_step_chk(gs, app, tx - dx, ty - dy, tx, ty)) {
					return 0;
				}
			}
		}
		return 1;
	}

	//=================================
	// Web view
	//=================================
	public void webViewReq(string url, int l, int t, int r, int b)
	{
		web_view_open = true;
		web_view_url = url;
		web_view_l = l;
		web_view_t = t;
		web_view_r = r;
		web_view_b = b;
		web_view_page = 0;
	}

	public void webViewExit()
	{
		web_view_open = false;
		web_view_url = string.Empty;
		web_view_page = 0;
	}

	public void webViewPageUp()
	{
		if (web_view_open && web_view_page > 0) {
			web_view_page--;
		}
	}

	public void webViewPageDown()
	{
		if (web_view_open) {
			web_view_page++;
		}
	}

	//=================================
	// Sign-in and achievements
	//=================================
	public bool gpg_stat_chk()
	{
		return SignInService.is_signed_in();
	}

	public void gpg_sign_in()
	{
		SignInService.sign_in();
	}

	public void gpg_sign_out()
	{
		SignInService.sign_out();
	}

	public void gpg_achievement_show()
	{
		SignInService.achievement_show();
	}

	public void gpg_achievement_set(string id, float percent)
	{
		SignInService.achievement_set(id, percent);
	}
}
