/*
 * Builds the 2D drawing layer: drawing calls queue quads, triangles and lines into per-request
 * tables (req_vert, req_uv, req_col, req_flg, req_tno), and req_flush turns that queue into one
 * mesh on the current layer's object. It groups runs of requests with the same flags and texture
 * into submeshes that use cached generated materials. req_init resets the queue and sets the layer
 * to 1, and g2d_req_init then binds gcam/gobj2d for cam_layer and sets up its orthographic camera.
 * Each non-empty flush advances cam_layer, so the next batch goes to the next camera/object pair.
 * Textures live in tex_tbl and are loaded from files, byte buffers, asset bundles or Resources,
 * with slots 198 and 199 holding the font atlases.
 */
using UnityEngine;
using System.Collections.Generic;
using System;
using System.Reflection.Emit;

public partial class gameSystem{
	/// <summary>
	/// Letterboxes the fixed disp_width x disp_height view into the camera's pixel area, using the
	/// smaller scale factor and centring the leftover space. For example, a 1280x720 screen with a
	/// 960x640 view gives rates 1.333 and 1.125, so view_scale is 1.125, the area is 1080x720, vx
	/// is 100 and vy is 0. view_x, view_y and view_scale are kept for the sub-viewport form of
	/// g2d_req_init.
	/// </summary>
	private void g2d_camera_init(float zoom)
	{
		float vw = camera.pixelWidth;
		float vh = camera.pixelHeight;
		float vx, vy, vw2, vh2;
		
		float v_rate_x = vw/disp_width;
		float v_rate_y = vh/disp_height;
		bool resize_aspect_flg = true;
		// Each layer's camera renders only the Unity layer of the same number, and its depth
		// orders it among the other layers' cameras.
		gcam.camera.depth = cam_layer;
		gcam.camera.cullingMask = 1<<cam_layer;
		if (v_rate_x < v_rate_y)
		{
			view_scale = v_rate_x;
		}
		else
		{
			view_scale = v_rate_y;
		}
		vw2 = disp_width * view_scale;
		vh2 = disp_height * view_scale;
		vx = (vw - vw2)/2;
		vy = (vh - vh2)/2;
		
		if (resize_aspect_flg){
			gcam.camera.rect = new Rect((vx)/vw, (vy)/vh, (vw2)/vw, (vh2)/vh);
			gcam.camera.orthographicSize = disp_height/2/zoom;
		}
		view_x = vx;
		view_y = vy;
		gcam.camera.orthographic = true;
		gcam.camera.near = 0.3f;
		gcam.camera.far = 5001;
		// The camera sits at z 5000 looking toward -z with far 5001, so quads whose z is the
		// request index (see set_vert) lie inside the range, and later requests are nearer the
		// camera.
		gcam.camera.transform.position = new Vector3(disp_width/2+0.5f, disp_height/2 + 0.5f, 5000);
		// Quaternion(1,0,0,0) is a 180-degree turn about X, which makes y grow downward on screen;
		// the (0,1,0,0) form turns about Y instead, so the picture comes out rotated 180 degrees
		// relative to the first.
		if (screen_rotate == 0){
			gcam.camera.transform.rotation = new Quaternion(1,0,0,0);
		}
		else{
			gcam.camera.transform.rotation = new Quaternion(0,1,0,0);
		}
	}

	/// <summary>
	/// Same set-up for an explicit viewport: x, y, w and h are pixels in the camera's area, w2/h2
	/// are the view size in world units (only h2 sets the orthographic size), and cx, cy is the
	/// point the camera centres on. screen_rotate is not applied here.
	/// </summary>
	private void g2d_camera_init(float zoom, float x, float y, float w, float h, float w2, float h2, float cx, float cy)
	{
		bool resize_aspect_flg = true;
		gcam.camera.depth = cam_layer;
		gcam.camera.cullingMask = 1<<cam_layer;
		if (resize_aspect_flg){
			gcam.camera.rect = new Rect(x/camera.pixelWidth, y/camera.pixelHeight, w/camera.pixelWidth, h/camera.pixelHeight);
			gcam.camera.orthographicSize = h2/2/zoom;
		}
		gcam.camera.orthographic = true;
		gcam.camera.near = 0.3f;
		gcam.camera.far = 5001;
		gcam.camera.transform.position = new Vector3(cx+0.5f, cy+0.5f, 5000);
		gcam.camera.transform.rotation = new Quaternion(1,0,0,0);
	}
	
	/// <summary>
	/// Hides the layer camera/object pairs 1 to 6 and empties both request queues before a frame's
	/// drawing starts; slot 0 is left untouched.
	/// </summary>
	public void req_init()
	{
		int i;
		for (i=1; i<7; i++){
			gcam_tbl[i].SetActiveRecursively(false);
			gobj2d_tbl[i].SetActiveRecursively(false);
		}
		req_cnt = 0;
		g3d_req_cnt = 0;
		cam_layer = 1;
		if (gameLibWork.game_end_flg == 4){	// ロード直後の場合
			gameLibWork.game_end_flg = 0;	// クリア
		}
	}

	public void g2d_req_init(float zoom)
	{
		// Takes the camera and object for the current cam_layer, so it belongs after req_init or
		// after the previous req_flush has advanced the layer.
		gcam = gcam_tbl[cam_layer];
		gobj2d = gobj2d_tbl[cam_layer];
		g2d_camera_init(zoom);
		gobj2d.layer = cam_layer;
		gcam.SetActiveRecursively(true);
		gobj2d.SetActiveRecursively(true);
	}
	
	public void g2d_req_init(float zoom, float x, float y, float w, float h, float cx, float cy)
	{
		gcam = gcam_tbl[cam_layer];
		gobj2d = gobj2d_tbl[cam_layer];
		// Converts a top-origin y into the bottom-origin y that a viewport Rect uses, against a
		// 640-unit height: y 100 with h 200 becomes 340. The result is then scaled and offset by
		// view_scale, view_x and view_y, so the first g2d_req_init form must have set those
		// earlier.
		y = 640 - (y+h);
		g2d_camera_init(zoom, view_x+x*view_scale, view_y+y*view_scale, w*view_scale, h*view_scale, w, h, cx, cy);
		gobj2d.layer = cam_layer;
		gcam.SetActiveRecursively(true);
		gobj2d.SetActiveRecursively(true);
	}

	/// <summary>
	/// Returns 1 when the material name exactly matches one of the listed names, otherwise 0; the
	/// comparison is case-sensitive and needs the full name including its suffix.
	/// </summary>
	public int KasanMaterialChk(string mat_name)
	{
		int i;
		int ret=0;
		
		string[] disableList = {
			"mon08_2 (Instance)",
			"mon08_g_2 (Instance)"
		};
	
		for (i=0; i <disableList.Length; i= i + 1) {
			if ((disableList[i]==mat_name) == true) {
				ret = 1;
				break;
			}
		}
	
		return ret;
	}
		
	public Material makeMaterial(int properties_idx, int zwrite_idx, int dblend_idx, int cull_idx, int bind_idx, int combine_idx, int light_idx, int tno, int reset_mode)
	{
		Material mat;
		// Packs the choices into one decimal key, one digit per table index, with the last three
		// digits for the texture number. For example, properties 0, zwrite 1, dblend 2, cull 1,
		// bind 1, combine 0, light 0 and tno 198 give 11210198. Keys stay distinct only while each
		// index is below 10 and tno is below 1000.
		long key = ((long)properties_idx + zwrite_idx*10 + dblend_idx*100 + cull_idx*1000 + bind_idx*10000 + combine_idx*100000 + light_idx*1000000)*1000 + tno;
		int find_idx = -1;
		// A non-zero reset_mode drops any cached material for this key but remembers its slot, so
		// the rebuilt material replaces it in place instead of taking a new slot.
		if (reset_mode != 0){
			if (mtl_dict.ContainsKey(key)){
				find_idx = mtl_dict[key];
				mtl_tbl[find_idx] = null;
				mtl_dict.Remove(key);
			}
		}
		if (mtl_dict.ContainsKey(key)){
			int value = mtl_dict[key];
			mat = mtl_tbl[value];
		}
		else{
			// シェーダ本体
			string str = "Shader \"Material\" {";
			// Only the textured variant (bind_idx 1) declares _MainTex and gets a SetTexture
			// stage; other variants draw vertex colour only.
			if (bind_idx == 1){
				// プロパティ式定義
				str += "	Properties {"
					+ "		_MainTex (\"Texture\", 2D) = \"white\" {}"
					+ "	" + properties_tbl[properties_idx]
					+ "	}";
			}
			// サブシェーダ
			str += "	SubShader {"
				+ "		Pass {"
				+ "		" + zwrite_tbl[zwrite_idx]
				+ "		" + blend_tbl[dblend_idx]
				+ "		" + cull_tbl[cull_idx]
				+ "		" + lighting_tbl[light_idx]
				+ "	ZTest Less"
				+ "	AlphaTest Greater 0"
				+ "			BindChannels {"
				+ "				Bind \"Vertex\", vertex"
				+ "				Bind \"Color\", color" 
				+ "			" + bind_tbl[bind_idx]
				+ "			}";
			if (bind_idx == 1){
				str += "			SetTexture [_MainTex] {"
					+ "			" + combine_tbl[combine_idx]
					+ "			}";
			}
			// サブシェーダ終了
			str += "} } }";
			// New materials take the next free slot at mtl_idx; mtl_tbl is indexed directly, so
			// mtl_idx has to stay within its length until deleteMaterial resets it.
			if (find_idx == -1){
				mtl_dict.Add(key, mtl_idx);
				mat = (Material)(mtl_tbl[mtl_idx] = new Material(str));
				mtl_idx ++; 
			}
			else {
				mtl_dict.Add(key, find_idx);
				mat = (Material)(mtl_tbl[find_idx] = new Material(str));
			}
		}
		if (bind_idx == 1){
			// テクスチャ使用時のみ――リセットされるので毎回設定
			mat.mainTexture = (Texture2D)(tex_tbl[tno]);
		}
		return mat;
	}

	public void deleteGameObjectRec(int no)
	{
		// Only flags the object for deletion when one exists in that slot; nothing is removed
		// here.
		if (GSYS.cobj_data_obj[no] != null){
			cobj_data_del_flg[no] = true;
		}
	}
	
	// テクスチャ削除
	public void deleteTexRec(int no)
	{
		// Negative numbers mean no texture and are ignored; like deleteGameObjectRec, this only
		// sets a flag.
		if (no >= 0){
			if (tex_tbl[no] != null){
				cobj_tex_del_flg[no] = true;
			}
		}
	}
	
	/// <summary>
	/// Drops every cached material reference in the first 300 slots and clears the key map, so the
	/// next makeMaterial call builds again from slot 0.
	/// </summary>
	private void deleteMaterial()
	{
		int k;
		for (k=0; k<300; k ++){
			if (mtl_tbl[k] != null){
				mtl_tbl[k] = null;
			}
		}
		mtl_dict.Clear();
		mtl_idx = 0;
	}

	/// <summary>
	/// Turns the queued requests into the current layer's mesh in three passes: build sort keys,
	/// group consecutive requests into submeshes, then copy vertex data and index the triangles of
	/// each submesh. Mode 0 reorders requests by the sort key; any other mode keeps submission
	/// order and gives every batch zwrite entry 1.
	/// </summary>
	public void req_flush(int mode)
	{
		int i;
		int nn = 0, mm = 0;
		MeshRenderer mr = gobj2d.GetComponent<MeshRenderer>();
		MeshFilter mf = gobj2d.GetComponent<MeshFilter>();
		Mesh mesh = mf.mesh;
		Vector3[] vertices;
		Vector2[] uv;
		Color[] colors2;
		int[][] submeshTriangles;
		Material[] materials;
		
		int vcnt = 0;
		int vcnt2 = 0;
		int mesh_mat_cnt = 0;
		
		int t0 = -1;
		int tcv = 0;
		
		int vi = 0;
		int vi2 = 0;
		int ii2 = 0;
		
		int[] idx_sort_tbl = new int[1];

		dynamic_font_pos_recalc();
		
		mesh.Clear();
		
		if (mode == 0){
			idx_sort_tbl = new int[req_cnt];
			for (i=0; i<req_cnt; i ++){
				int k = 0;
				// The key sets bit 0x2000000 for translucent requests (any vertex alpha not 1, or
				// a blend value equal to KEY_DIR_2) and bit 0x1000000 for textured ones. For
				// textured requests it also adds the texture number shifted by KEY_DIR_SC_UP, with
				// the request index in the low bits.
				int sp_flg = (req_flg[i]&KEY_DIR_1);
				int sc_flg = (req_flg[i]&0xf0);
				for (nn=0; nn<req_vcnt[i]; nn ++){
					if (req_col[i][nn].a != 1){
						k |= 0x2000000;
						break;
					}
				}
				if (sc_flg == KEY_DIR_2){
					k |= 0x2000000;
				}
				if (sp_flg == 1){
					k |= 0x1000000;
					k |= req_tno[i]<<KEY_DIR_SC_UP;
				}
				k |= i;
				idx_sort_tbl[i] = k;
			}
			// The index in the low bits makes every key unique, so requests that tie on the other
			// bits keep their submission order; reading it back with 0xfff holds while req_cnt
			// stays at or below 4096.
			System.Array.Sort(idx_sort_tbl);
		}
		
		for (i=0; i<req_cnt; i ++){
			int ii;
			if (mode == 0){
				ii = idx_sort_tbl[i]&0xfff;
				if (i < req_cnt - 1){
					ii2 = idx_sort_tbl[i+1]&0xfff;
				}
				else {
					ii2 = 0;
				}
			}
			else {
				ii = i;
				ii2 = i+1;
			}
			int sp_flg = (req_flg[ii]&KEY_DIR_1);
			int sc_flg = (req_flg[ii]&0xf0);
			req_mtl[ii] = mesh_mat_cnt;
			vcnt += req_vcnt[ii];
			// Index count for the request: a quad (4 vertices) needs 6 indices for two triangles,
			// and a triangle (3 vertices) needs 3.
			vcnt2 += (req_vcnt[ii] - 2)*3;
			// A batch ends at the last request, or when the next request in draw order has
			// different flags or, for textured requests, a different texture. Its index total,
			// flags, texture and sort bits then become one submesh's entry in the mtl_* tables.
			// The ii2 of 0 on the last request is never compared because the first condition
			// already holds.
			if (i == req_cnt - 1 || req_flg[ii] != req_flg[ii2] || (sp_flg == 1 && req_tno[ii] != req_tno[ii2])){
				mtl_tcnt[mesh_mat_cnt] = vcnt2;
				mtl_flg[mesh_mat_cnt] = req_flg[ii];
				mtl_tno[mesh_mat_cnt] = req_tno[ii];
				if (mode == 0){
					// Keeps only the flag bits of the key (mask 0x7f000000), which are used later
					// to pick zwrite.
					mtl_s[mesh_mat_cnt] = idx_sort_tbl[i]&0x7f000000;
				}
				else {
					mtl_s[mesh_mat_cnt] =0x2000000;
				}
				mesh_mat_cnt ++;
				vcnt2 = 0;
			}
		}
		
		mesh.subMeshCount = mesh_mat_cnt;
		vertices = new Vector3[vcnt];
		uv = new Vector2[vcnt];
		colors2 = new Color[vcnt];
		submeshTriangles = new int[mesh_mat_cnt][];
		
		for (i=0; i<mesh_mat_cnt; i ++){
			submeshTriangles[i] = new int[mtl_tcnt[i]];
		}
		
		materials = new Material[mesh_mat_cnt];
		
		for (i=0; i<req_cnt; i ++){
			int ii;
			if (mode == 0){
				ii = idx_sort_tbl[i]&0xfff;
			}
			else {
				ii = i;
			}
			int sp_flg = (req_flg[ii]&KEY_DIR_1);
			int sc_flg = (req_flg[ii]&0xf0);
			
			// req_mtl from the first pass names each request's submesh. tcv, the write position
			// inside that submesh's index list, restarts whenever the submesh changes, which works
			// because the requests of one submesh are consecutive in this order.
			if (t0 != req_mtl[ii]){
				tcv = 0;
				t0 = req_mtl[ii];
			}
			for (nn=0; nn<req_vcnt[ii]; nn ++){
				vertices[vi+nn] = req_vert[ii][nn];
			}
			// Untextured requests leave their uv entries at the array's default zero.
			if (sp_flg == 1){
				for (nn=0; nn<req_vcnt[ii]; nn ++){
					uv[vi+nn] = req_uv[ii][nn];
				}
			}
			for (nn=0; nn<req_vcnt[ii]; nn ++){
				colors2[vi+nn] = req_col[ii][nn];
			}
			submeshTriangles[t0][tcv+0] = vi+0;
			submeshTriangles[t0][tcv+1] = vi+1;
			submeshTriangles[t0][tcv+2] = vi+2;
			// Quads become triangles (0,1,2) and (2,3,0); triangle requests copy only three
			// vertices, so the fourth one set_vert writes for them is not used.
			if (req_vcnt[ii] == 4){
				submeshTriangles[t0][tcv+3] = vi+2;
				submeshTriangles[t0][tcv+4] = vi+3;
				submeshTriangles[t0][tcv+5] = vi+0;
			}
			vi += req_vcnt[ii];
			tcv += (req_vcnt[ii]-2)*3;
		}
		mesh.vertices = vertices;
		mesh.uv = uv;
		mesh.colors = colors2;
		for (i=0; i<mesh_mat_cnt; i ++){
			int sp_flg = (mtl_flg[i]&KEY_DIR_1);
			int sc_flg = (mtl_flg[i]&0xf0);
			// The blend table index comes from bits 4 to 7 of the flags; for example, flags 0x21
			// give dblend 2.
			int dblend = sc_flg>>4;
			Material mat = null;
			
			mesh.SetTriangles(submeshTriangles[i],i);
			int zwrite;
			// Batches without the 0x2000000 bit use zwrite table entry 0, and the others use entry
			// 1.
			if ((mtl_s[i]&0x2000000) == 0){
				zwrite = 0;
			}
			else {
				zwrite = 1;
			}
			if (sp_flg == 1){
				int bind;
				// Textured batches always use bind 1; the local bind value, passed as combine_idx,
				// is 1 for the font atlas slots from 198 up and 0 for ordinary textures.
				if (mtl_tno[i] < 198){
					bind = 0;
				}
				else {
					bind = 1;
				}
				mat = makeMaterial(0, zwrite, dblend, 1, 1, bind, 0, mtl_tno[i], 0);
			}
			else {
				mat = makeMaterial(0, zwrite, dblend, 1, 0, 0, 0, 0, 0);
			}
			materials[i] = mat;
		}
		mr.materials = materials;

		// Only a flush that had something queued moves on to the next camera layer, so an empty
		// flush leaves the same layer for the next batch.
		if (req_cnt > 0 || g3d_req_cnt > 0){
			req_cnt = 0;
			g3d_req_cnt = 0;
			cam_layer ++;
		}
	}

	// 外部ファイル読み込みテクスチャ系
	private int makeTexture(int no, string name, int type)
	{
		// Loads an encoded image file into slot no, replacing any texture there; type 0 gives
		// point filtering and any other value bilinear. The 4x4 texture is a placeholder that
		// LoadImage resizes. Any exception is swallowed and leaves the result at -1, so callers
		// must check it.
		int tno=-1;
		try{
			deleteTexture(no);
			if (type == 0){
				tex_tbl[no] = new Texture2D(4, 4, TextureFormat.ARGB32, false);
				tex_tbl[no].filterMode = FilterMode.Point;
			}
			else {
				tex_tbl[no] = new Texture2D(4, 4, TextureFormat.ARGB32, false);
				tex_tbl[no].filterMode = FilterMode.Bilinear;
			}
			int rsize;
			tex_tbl[no].LoadImage(sysFile.fread_buff(name, out rsize, japan));
			tno = no;
		}
		catch (Exception) {
		}
		
		return tno;
	}

	// 変数格納
	private int makeTexture(int no, byte[] buff, int type)
	{
		// Same as the file form but reads bytes already in memory, and on success it also clears
		// the slot's pending delete flag.
		int tno=-1;
		try{
			deleteTexture(no);
			if (type == 0){
				tex_tbl[no] = new Texture2D(4, 4, TextureFormat.ARGB32, false);
				tex_tbl[no].filterMode = FilterMode.Point;
			}
			else {
				tex_tbl[no] = new Texture2D(4, 4, TextureFormat.ARGB32, false);
				tex_tbl[no].filterMode = FilterMode.Bilinear;
			}
			tex_tbl[no].LoadImage(buff);
			cobj_tex_del_flg[no] = false;
			tno = no;
		}
		catch (Exception) {
		}

		return tno;
	}

	// 静的テクスチャ登録系
	private void makeTexture_png_sub(int obj_idx, int tex_idx, string tex_name, int dblend, int flg, int reset_mode)
	{
		// Reuses a texture already loaded under the same name in any of the first 200 slots; only
		// on a miss is the name loaded into tex_idx and recorded there. Either way, the found or
		// new slot is bound to the object's material through GSYS.set_material.
		int i;
		int reuse_flg = -1;
		for (i=0; i<200; i ++){
			if (string.Compare(keep_read_tex_name[i], tex_name) == 0){
				reuse_flg = i;
				break;
			}
		}
		if (reuse_flg == -1){
			makeTexture_png(tex_idx, tex_name, 1);
			keep_read_tex_name[tex_idx] = tex_name;
			reuse_flg = tex_idx;
		}
		
		GSYS.set_material(obj_idx, reuse_flg, dblend, flg, reset_mode);
	}

	private int makeTexture_png(int no, string name, int type)
	{
		int tno=-1;
		try{
			// Slots filled here hold loaded assets, so the previous one is released with
			// Resources.UnloadAsset rather than Destroy.
			deleteTexture2(no);
			
			string bundle_name = get_data_bundle_name(name);
			// Names that map to a bundle file are loaded from that bundle, which is unloaded with
			// false so the loaded texture stays valid; other names come from Resources. tno stays
			// -1 when no texture is found.
			if (bundle_name != null){
				AssetBundle bundle = AssetBundle.CreateFromFile(bundle_name);
				tex_tbl[no] = bundle.Load(name) as Texture2D;
				bundle.Unload(false);
			}
			else {
				tex_tbl[no] = Resources.Load(name) as Texture2D;
			}
			if (tex_tbl[no] != null){
				cobj_tex_del_flg[no] = false;
				tno = no;
			}
		}
		catch (Exception) {
		}
		
		return tno;
	}
	
	// テクスチャ削除
	public void deleteTexture(int no)
	{
		if (no >= 0){
			if (tex_tbl[no] != null){
				// Destroy suits textures created at runtime by makeTexture; textures loaded
				// through makeTexture_png are released by deleteTexture2 instead.
				UnityEngine.Object.Destroy(tex_tbl[no]);
				tex_tbl[no] = null;
			}
		}
	}
	
	// テクスチャ削除（２）
	public void deleteTexture2(int no)
	{
		if (no >= 0){
			if (tex_tbl[no] != null){
				Resources.UnloadAsset(tex_tbl[no]);
				tex_tbl[no] = null;
			}
		}
	}
	
	// テクスチャ幅取得
	private int tex_getWidth(int no)
	{
		// Negative or empty slots report a size of 0.
		if ((no >= 0) && (tex_tbl[no] != null)){
			return tex_tbl[no].width;
		}
		else {
			return 0;
		}
	}
	
	// テクスチャ高さ取得
	private int tex_getHeight(int no)
	{
		if ((no >= 0) && (tex_tbl[no] != null)){
			return tex_tbl[no].height;
		}
		else {
			return 0;
		}
	}
	
	private void set_pofs(float ofs)
	{
		pofs = ofs;
	}
	
	private void set_draw_ofs(float ofx, float ofy)
	{
		draw_ofx = ofx;
		draw_ofy = ofy;
	}

	private void tex_font_init()
	{
		// Loads the two font assets and puts their atlas textures into tex_tbl slots 198 and 199,
		// so drawing can address them like other textures. font_render_flg becomes 1 only if
		// either font already holds a glyph for 'A'; when it stays 0, glyphs are requested into
		// the first font before each lookup.
		dynamic_font_tex_dict = new Dictionary<int, string>();
		font_str_req_dict = new Dictionary<int, FontStrReqPos>();
		tex_font_st = 0;
		tex_font_ed = 0;
		
		for (int i=0; i<2; i ++){
			tex_font_res[i] = Resources.Load("font/ume-tgc5_" + i) as Font;
			tex_tbl[198+i] = (Texture2D)tex_font_res[i].material.mainTexture;
		}
		font_render_flg=0;
		for (int i=0; i<2; i ++){
			CharacterInfo ci;
			bool b = tex_font_res[i].GetCharacterInfo('A', out ci);
			if (b == true){
				font_render_flg = 1;
				break;
			}
		}
	}

	// リクエスト
	private void tex_font_req(string str, float x, float y, Color col)
	{
		int i, j;
		// Glyphs are scaled from a 32-unit base, so font_size 24 gives rate 0.75. Each character
		// is looked up in font 0 and then font 1 and drawn from the first font that has it. The
		// full-width space and characters neither font has advance x by 32*rate (24 units here);
		// all others advance by their scaled glyph width.
		float rate = (float)font_size/32;
		y = y;
		for (i=0; i<str.Length; i ++){
			if (font_render_flg == 0){
				tex_font_res[0].RequestCharactersInTexture(str.Substring(i, 1));
			}
			for (j=0; j<2; j ++){
				CharacterInfo ci;
				bool b = tex_font_res[j].GetCharacterInfo(str[i], out ci);
				if (b == true){
					draw_dynamic_str_tex(198, x, y, rate, rate, col, 0, ci, j);
					if (str[i] == '　'){
						x += 32*rate;
					}
					else {
						x += ci.width * rate;
					}
					break;
				}
			}
			if (j >= 2){
				x += 32*rate;
			}
		}
	}

	private int str_getWidth(string str)
	{
		int i, j;
		// Measures using the same lookup order as tex_font_req, summing unscaled glyph widths and
		// rounding once after scaling; characters neither font has add nothing here.
		float rate = (float)font_size/32;
		float width = 0;
		for (i=0; i<str.Length; i ++){
			if (font_render_flg == 0){
				tex_font_res[0].RequestCharactersInTexture(str.Substring(i, 1));
			}
			for (j=0; j<2; j ++){
				CharacterInfo ci;
				bool b = tex_font_res[j].GetCharacterInfo(str[i], out ci);
				if (b == true){
					width += ci.width;
					break;
				}
			}
		}
		return (int)(width * rate + 0.5f);
	}
	
	private int str_getHeight()
	{
		float rate = (float)font_size/32;
		// Line height is the 32-unit base scaled by font_size/32 and rounded, so font_size 24
		// gives 24.
		return (int)(32*rate + 0.5f);
	}

	// 四角描画リクエスト
	private void set_vert(Vector3[] vert, float x0, float y0, float x1, float y1, float x2, float y2, float x3, float y3)
	{
		// Each vertex gets z equal to the current request index, which places later requests
		// nearer the camera.
		vert[0] = new Vector3(x0 + draw_ofx, y0 + draw_ofy, req_cnt);
		vert[1] = new Vector3(x1 + draw_ofx, y1 + draw_ofy, req_cnt);
		vert[2] = new Vector3(x2 + draw_ofx, y2 + draw_ofy, req_cnt);
		vert[3] = new Vector3(x3 + draw_ofx, y3 + draw_ofy, req_cnt);
	}
			
	// 座標変換
	private void roll_vert(Vector3[] vert, float roll, float rcx, float rcy)
	{
		int i;
		float mx, my;
		// The pivot is given without the draw offset, so it gets the same offset the vertices
		// already carry; each corner is then turned about it, keeping its z.
		rcx = rcx + draw_ofx;
		rcy = rcy + draw_ofy;
		for (i=0; i<4; i ++){
			float x0 = vert[i].x - rcx;
			float y0 = vert[i].y - rcy;
			float x1 = (float)(rcx + (x0*System.Math.Cos(toRadians(roll)) + y0*System.Math.Sin(toRadians(roll))));
			float y1 = (float)(rcy - (x0*System.Math.Sin(toRadians(roll)) - y0*System.Math.Cos(toRadians(roll))));
			vert[i] = new Vector3(x1, y1, vert[i].z);
		}
	}

	private void set_uv(Vector2[] uv, int tno, float x, float y, float w, float h, int hanten)
	{
		// Pixel rectangles are converted to 0..1 coordinates, inset by pofs on each side, with v
		// flipped because texture v runs upward. For example, a 64-wide cell at x 0 in a 256-wide
		// texture with pofs 0.5 spans u 0.5/256 to 63.5/256. A non-zero hanten swaps left and
		// right to mirror the image.
		float nx0 = (x + pofs) / tex_tbl[tno].width;
		float ny0 = 1 - (y + pofs)/ tex_tbl[tno].height;
		float nx1 = (x + w - pofs) / tex_tbl[tno].width;
		float ny1 = 1 - (y + h - pofs) / tex_tbl[tno].height;
		if (hanten == 0){
			uv[0] = new Vector2(nx0, ny0);
			uv[1] = new Vector2(nx1, ny0);
			uv[2] = new Vector2(nx1, ny1);
			uv[3] = new Vector2(nx0, ny1);
		}
		else {
			uv[0] = new Vector2(nx1, ny0);
			uv[1] = new Vector2(nx0, ny0);
			uv[2] = new Vector2(nx0, ny1);
			uv[3] = new Vector2(nx1, ny1);
		}
	}
	
	private void drawImage(int tno, float x, float y, float u, float v, float w, float h, float sx, float sy, float roll, int rcx, int rcy, Color col0, Color col1, Color col2, Color col3, int flg, int hanten)
	{
		// Requests for an empty texture slot are dropped without drawing.
		if (tex_tbl[tno] == null){
			return;
		}
		x = x - draw_pofs;
		y = y - draw_pofs;
		w = w + draw_pofs;
		h = h + draw_pofs;
		// Clipping applies only to unrotated images. Trimming is done in texture pixels (the
		// screen amount divided by the scale) so the uv window shrinks with the quad: with clip_x
		// 10, x 4 and sx 2, w loses 3, u gains 3 and x becomes 10. For mirrored images the left
		// trim leaves u alone and the right trim moves u instead, since the texture runs the other
		// way.
		if (clip_enable_flg == true){
			if (roll == 0){
				if (x < clip_x){
					w = w - (clip_x - x)/sx;
					if (hanten == 0){
						u = u + (clip_x - x)/sx;
					}
					x = clip_x;
				}
				if (y < clip_y){
					h = h - (clip_y - y)/sy;
					v = v + (clip_y - y)/sy;
					y = clip_y;
				}
				if (x + w*sx > clip_x + clip_w){
					if (hanten != 0){
						u = u + w - (clip_x+clip_w - x)/sx;
					}
					w = (clip_x + clip_w - x)/sx;
				}
				if (y + h*sy > clip_y + clip_h){
					h = (clip_y + clip_h - y)/sy; 
				}
				if (w <= 0 || h <= 0){
					return;
				}
			}
		}
		float x1 = x + w*sx;
		float y1 = y + h*sy;
		req_tno[req_cnt] = tno;
		set_vert(req_vert[req_cnt], x, y, x1, y, x1, y1, x, y1);
		// The rotation is passed to roll_vert as 360 - roll, and the pivot rcx, rcy is in unscaled
		// image pixels from the top-left corner.
		if (roll != 0){
			roll = 360 - roll;
			roll_vert(req_vert[req_cnt], roll, x + rcx*sx, y + rcy*sy);
		}
		set_uv(req_uv[req_cnt], tno, u, v, w, h, hanten);
		req_col[req_cnt][0] = col0;
		req_col[req_cnt][1] = col1;
		req_col[req_cnt][2] = col2;
		req_col[req_cnt][3] = col3;
		req_vcnt[req_cnt] = 4;
		// Bit 0 marks the request as textured; req_flush reads it through the KEY_DIR_1 mask to
		// enable uv, the texture and texture-based batching.
		req_flg[req_cnt] = flg|1;
		req_cnt ++;
	}
	
	private void fillRect(float x, float y, float w, float h, int flg, Color col0, Color col1, Color col2, Color col3)
	{
		// Clips in screen units against the current clip rectangle and drops the request when
		// nothing is left.
		if (clip_enable_flg == true){
			if (x < clip_x){
				w = w - (clip_x - x);
				x = clip_x;
			}
			if (y < clip_y){
				h = h - (clip_y - y);
				y = clip_y;
			}
			if (x + w > clip_x + clip_w){
				w = clip_x+clip_w - x;
			}
			if (y + h > clip_y + clip_h){
				h = clip_y+clip_h - y;
			}
			if (w <= 0 || h <= 0){
				return;
			}
		}
		float x1 = x + w;
		float y1 = y + h;
			
		set_vert(req_vert[req_cnt], x, y, x1, y, x1, y1, x, y1);
		req_col[req_cnt][0] = col0;
		req_col[req_cnt][1] = col1;
		req_col[req_cnt][2] = col2;
		req_col[req_cnt][3] = col3;
		req_vcnt[req_cnt] = 4;
		req_flg[req_cnt] = flg|0;
		req_cnt ++;
	}

	private void drawRect(float x, float y, float w, float h, Color col)
	{
		drawLine(x, y, x+w, y, col);
		drawLine(x, y+h, x+w, y+h, col);
		drawLine(x, y, x, y+h, col);
		drawLine(x+w, y, x+w, y+h, col);
	}

	private void fillTriangle(float x0, float y0, float x1, float y1, float x2, float y2, int flg, Color col0, Color col1, Color col2)
	{
		// Additive blend requests are stored with the flag value KEY_DIR_2, which req_flush also
		// puts in the translucent sort group.
		if (flg == Glb.Def.SPR_BLEND_ADD){
			flg = KEY_DIR_2;
		}
		
		// Triangles are not clipped.
		set_vert(req_vert[req_cnt], x0, y0, x1, y1, x2, y2, 0, 0);
		req_col[req_cnt][0] = col0;
		req_col[req_cnt][1] = col1;
		req_col[req_cnt][2] = col2;
		req_vcnt[req_cnt] = 3;
		req_flg[req_cnt] = flg|0;
		req_cnt ++;
	}
	
	private void drawTriangle(float x0, float y0, float x1, float y1, float x2, float y2, int flg, Color col)
	{
		if (flg == Glb.Def.SPR_BLEND_ADD){
			flg = KEY_DIR_2;
		}
		drawLine(x0, y0, x1, y1, col, 1, flg);
		drawLine(x1, y1, x2, y2, col, 1, flg);
		drawLine(x0, y0, x2, y2, col, 1, flg);
	}

	private void drawLine(float x0, float y0, float x1, float y1, Color col, float h, int flg)
	{
		x0 = (x0);
		x1 = (x1);
		// Shifts both ends up by half the thickness minus half a unit so the band of height h sits
		// around the line; h 1 leaves y unchanged.
		y0 -=(h/2) - 0.5f;
		y1 -=(h/2) - 0.5f;
		int i;
		// The band is built flat along +x from the start point with 1.4 units of extra length,
		// then turned to the segment's direction. The angle is atan2 in degrees (57.295779513 is
		// 180/pi) with y negated, and the pivot is the band's left middle. A segment (0,0)-(10,0)
		// gives length 11.4 and angle 0, so no rotation is done.
		float len = (float)(System.Math.Sqrt((x1-x0)*(x1-x0) + (y1-y0)*(y1-y0))) + 1.4f;
		float x2 = (x0 + len);
		float y2 = (y0 + h);
		
		float roll = (float)(System.Math.Atan2(y0-y1,x1-x0) * 57.295779513);
		set_vert(req_vert[req_cnt], x0, y0, x2, y0, x2, y2, x0, y2);
		if (roll != 0){
			roll_vert(req_vert[req_cnt], roll, x0+0.5f, y0 + h/2f);
		}
		for (i=0; i<4; i ++){
			req_col[req_cnt][i] = col;
		}
		req_vcnt[req_cnt] = 4;
		req_flg[req_cnt] = flg|0;
		req_cnt ++;
	}

	private void drawLine(float x0, float y0, float x1, float y1, Color col)
	{
		drawLine(x0, y0, x1, y1, col, 1, 0);
	}

	// クリッピング設定
	private void setClip(int x, int y, int sx, int sy)
	{
		// Clamps the requested rectangle to the screen, whose left and top edges are at
		// -screen_ofx and -screen_ofy: x -5 with screen_ofx 0 and width 20 becomes x 0 with width
		// 15.
		if (x < -screen_ofx){
			sx += x - -screen_ofx;
			x = -screen_ofx;
		}
		if (y < -screen_ofy){
			sy += y - -screen_ofy;
			y = -screen_ofy;
		}
		if (x + sx > screen_width){
			sx = screen_width - x;
		}
		if (y + sy > screen_height){
			sy = screen_height - y;
		}
		clip_x = x;
		clip_y = y;
		clip_w = sx;
		clip_h = sy;
	}

	private void setClip2(int x, int y, int sx, int sy){
		// Sets the clip rectangle as given, without clamping to the screen.
		clip_x = x;
		clip_y = y;
		clip_w = sx;
		clip_h = sy;
	}
	
	private void setClipPush()
	{
		// Saves the current clip on the save_clip stack; each push needs a matching setClipPop,
		// which reapplies the saved rectangle through setClip so it is clamped again.
		save_clip[save_clip_idx][0] = clip_x;
		save_clip[save_clip_idx][1] = clip_y;
		save_clip[save_clip_idx][2] = clip_w;
		save_clip[save_clip_idx][3] = clip_h;
		save_clip_idx	+= 1;
	}
	
	private void setClipPop()
	{
		save_clip_idx	-= 1;
		setClip(save_clip[save_clip_idx][0], save_clip[save_clip_idx][1], save_clip[save_clip_idx][2], save_clip[save_clip_idx][3]);
	}

	// リクエスト終了
	public void req_end()
	{
		// Records the last layer actually used: req_flush has already advanced cam_layer past it,
		// so one is subtracted, but never below 1.
		int ii = cam_layer;
		if (ii > 1){
			ii --;
		}
		end_cam_layer = ii;
	}

	// 色設定
	private void setColor(int rgb)
	{
		// Splits a packed int into red (shifted by KEY_DIR_2), green (bits 8 to 15) and blue (low
		// byte), each divided by 255, with full alpha.
		req_col2 = new Color(((rgb>>KEY_DIR_2)&0xff)/255.0f, ((rgb>>8)&0xff)/255.0f, ((rgb)&0xff)/255.0f, 1);
	}

	// 色設定（アルファ）
	private void setColor(int rgb, int a)
	{
		// Alpha is given on a 0 to 255 scale.
		req_col2 = new Color(((rgb>>KEY_DIR_2)&0xff)/255.0f, ((rgb>>8)&0xff)/255.0f, ((rgb)&0xff)/255.0f, a/255.0f);
	}

	// テクスチャ幅取得
	private int ptn_getWidth(int num)
	{
		// Numbers from 200 up name entries in the pattern table all_ptn, four ints each (u, v,
		// width, height); lower numbers are texture slots and report the whole texture's size.
		if (num >= 200){
			num -= 200;
			return gameLibWork.all_ptn[num*4 + 2];
		}
		else {
			return tex_getWidth(num);
		}
	}

	// テクスチャ高さ取得
	private int ptn_getHeight(int num)
	{
		if (num >= 200){
			num -= 200;
			return gameLibWork.all_ptn[num*4 + 3];
		}
		else {
			return tex_getHeight(num);
		}
	}

	// 画像描画
	private void _drawImage_f(int num, int x, int y, float perx, float pery, float alpha, float rgb_alpha)
	{
		int num2;
		float  w, h, u, v, vo, ao;
		// For patterns, all_idx maps the pattern to an image index and shared_data.all_img maps
		// that to the texture slot, and the pattern's rectangle becomes the uv source; plain slots
		// draw the whole texture from 0,0. rgb_alpha scales all three colour channels alike, and
		// alpha sets opacity.
		if (num >= 200){
			int index_no;
			num -= 200;
			index_no = (int)gameLibWork.all_idx[num];
			num2 = shared_data.all_img[index_no];
			w = gameLibWork.all_ptn[num*4 + 2];
			h = gameLibWork.all_ptn[num*4 + 3];
			u = gameLibWork.all_ptn[num*4];
			v = gameLibWork.all_ptn[num*4 + 1];
		}
		else {
			num2 = num;
			w = ptn_getWidth(num);
			h = ptn_getHeight(num);
			u = 0;
			v = 0;
		}
		Color col = new Color(rgb_alpha, rgb_alpha, rgb_alpha, alpha);
		drawImage(num2, x, y, u, v, w, h, perx, pery, 0, 0, 0, col, col, col, col, 0, 0);

	}

	private void _drawImage(int num, int x, int y, int perx, int pery, int alpha, int rgb_alpha)
	{
		// Integer percentages become factors: perx 150 draws at 1.5x, and alpha 50 draws at half
		// opacity.
		_drawImage_f(num, x, y, ((float)perx)/100, ((float)pery)/100, ((float)alpha)/100, ((float)rgb_alpha)/100);
	}

	private void _drawImage(int num, int x, int y, int perx, int pery)
	{
		_drawImage(num, x, y, perx, pery, 100, 100);
	}

	private void _drawImage(int num, int x, int y)
	{
		_drawImage(num, x, y, 100, 100);
	}

	// 画像描画（中心）
	private void _drawImageCenter(int num, int x, int y)
	{
		// Centres horizontally only; y stays the top edge.
		x = x - ptn_getWidth(num)/2;
		_drawImage(num, x, y);
	}

	// 四角描画
	private void fillRect(int x, int y, int w, int h, int flg)
	{
		// All four corners use the colour last set by setColor.
		fillRect(x, y, w, h, flg, req_col2, req_col2, req_col2, req_col2);
	}

	private void __fillRect(int x, int y, int w, int h)
	{
		fillRect(x, y, w, h, 0);
	}
	
	// 半透明四角
	private void fillRect_half(int x, int y, int w, int h, int alpha)
	{
		Color col;
		// Alpha here is a percentage (0 to 100), unlike fillRect_halfRGB, which takes 0 to 255.
		col = new Color(req_col2.r, req_col2.g, req_col2.b, alpha/100f);
		fillRect(x, y, w, h, 0, col, col, col, col);
	}
	
	// 半透明四角（色指定）
	private void fillRect_halfRGB(int x, int y, int w, int h, int rgb, int alpha, int blend)
	{
		float r = ((rgb>>KEY_DIR_2)&0xff)/255f;
		float g = ((rgb>>8)&0xff)/255f;
		float b = ((rgb)&0xff)/255f;
		Color col = new Color(r, g, b, alpha/255f);
		int flg = 0;
		// Any blend other than SPR_BLEND_ADD draws with normal flags 0.
		if (blend == Glb.Def.SPR_BLEND_ADD){
			flg = KEY_DIR_2;
		}
		fillRect(x, y, w, h, flg, col, col, col, col);
	}
	
	// グラデーション
	private void fill_gradation(int x, int y, int w, int h, int rgb0, int rgb1, int alpha0, int alpha1, int blend, int vec)
	{
		Color col0 = new Color(((rgb0>>KEY_DIR_2)&0xff)/255f, ((rgb0>>8)&0xff)/255f, (rgb0&0xff)/255f, alpha0/100f);
		Color col1 = new Color(((rgb1>>KEY_DIR_2)&0xff)/255f, ((rgb1>>8)&0xff)/255f, (rgb1&0xff)/255f, alpha1/100f);
		int flg = 0;
		if (blend == Glb.Def.SPR_BLEND_ADD){
			flg = KEY_DIR_2;
		}
		// vec 0 runs from col0 to col1 top to bottom (corners 0 and 1 are the top edge), and any
		// other value runs left to right; alpha0 and alpha1 are percentages.
		if (vec == 0){
			fillRect(x, y, w, h, flg, col0, col0, col1, col1);
		}
		else {
			fillRect(x, y, w, h, flg, col0, col1, col1, col0);
		}
	}
}
