/*
 * Provides the Unity drawing layer for a game: 2D shapes and text, 3D camera setup, colouring and
 * animation of 3D objects, and a texture cache. Each 2D shape, line and glyph takes one slot in
 * the shared req_vert, req_uv, req_col, req_vcnt and req_flg arrays at req_cnt, and then req_cnt
 * is increased. Text is handled in two steps: draw_dynamic_str_tex reserves a slot and stores the
 * glyph in font_str_req_dict, and dynamic_font_pos_recalc later fills that slot with clipped
 * vertices and UVs, then clears the dictionary. draw3d_start and draw3d_end call req_flush before
 * they switch the camera to the 3D layer or back to 2D. 3D objects are moved onto cam_layer and
 * given an increasing renderQueue, so they draw in the order they were requested.
 */
using UnityEngine;
using System;

public partial class gameSystem
{
	/************************/
	/* ← ユーティリティ群 */
	/************************/


	/* 汎用スプライトを描画 */
	void drawRect(int x, int y, int w, int h) {
		// Uses the current colour req_col2 and passes the call on to the overload that takes a
		// colour.
		drawRect(x, y, w, h, this.req_col2);
	}

	/* 汎用スプライトを直線描画 */
	void drawLine(int x0, int y0, int x1, int y1) {
		// Like drawRect, this passes the current req_col2 to the overload that takes a colour.
		drawLine(x0, y0, x1, y1, this.req_col2);
	}

	/* 汎用スプライトを横線描画 */
	void drawLineWidth(int x, int y, int w) {
		// The end point is inclusive, so the line covers exactly w pixels. For example, x=5 and
		// w=10 end at 14.
		drawLine(x, y, x + w - 1, y);
	}

	/* 汎用スプライトを縦線描画 */
	void drawLineHeight(int x, int y, int h) {
		// The end point is inclusive, so h=1 gives a single pixel at (x, y).
		drawLine(x, y, x, y + h - 1);
	}

	/**************************/
	/* ← フォント関連 */
	/**************************/

	/* デフォルトのフォントサイズ */
	void font_init()
	{
		// Type 0 is the default size, 20 in Japanese and 18 otherwise.
		set_font_type(0);
	}
	/* フォントタイプセット */
	void set_font_type(int type)
	{
		// Any type other than 0 or 1 leaves font_size unchanged.
		switch(type)
		{
		/* デフォルトサイズ */
		case 0:
			/* 日本語 or 英語 */
			if(japan)
				font_size = 20;
			else
				font_size = 18;

			break;

		/* 極小 */
		case 1:
			if(japan)
				font_size = 14;
			else
				font_size = 13;

			break;
		}
	}

	/* 英語限定フォントサイズ */
	void set_font_type_eng(int size)
	{
		// In Japanese mode the call does nothing, so the size keeps its previous value.
		if(!japan)
			font_size = size;
	}

	/* 日本語英語フォントサイズ */
	void set_font_type2(int size)
	{
		// English text is drawn 2 points smaller. For example, size 16 gives 16 in Japanese and 14
		// in English.
		if(japan)
			font_size = size;
		else
			font_size = size - 2;
	}

	/* 文字列描画メイン */
	/* 書き込みサイズを返す */
	int drawString_sub(string str,int x,int y,bool write_flg,int moji_max)
	{
		/* 残り何文字書けるか */
		string s = string.Empty;
		// moji_num counts the characters copied so far and is checked against moji_max.
		int cnt,moji_num = 0;
		// Keeps the caller's colour so it can be restored after drawing, even if drawing changes
		// req_col2.
		Color col = this.req_col2;	// 色が変わる処理をしていたら、描画後に戻す

		// A null string returns 0, not x.
		if(str == null)return 0;

		/* 文字数を数えて、文字列を切る */
		for(cnt=0;cnt<str.Length;cnt++)
		{
			char c;
			c = str[cnt];

			/* 書ける限界に達したら終わり */
			if(moji_num >= moji_max)
				break;

			// Characters are copied one at a time until moji_max is reached, so the drawn text is
			// at most moji_max characters of str.
			s += c;
			moji_num++;

			/* 特定の文字限界に達したら終わり */
			if(moji_num >= moji_max)
				break;
		}

		// With moji_max of 0 or less nothing is copied, and x is returned unchanged.
		if(s != string.Empty)
		{
			/* 文字列描画 */
			if(write_flg)
				drawString_wt(s,x,y);

			/* 文字列表示サイズ */
			x += str_getWidth(s);
		}

		this.req_col2 = col;
		// Returns the x position just after the text, not its width. For example, x=100 with a
		// 40-pixel string returns 140.
		return x;
	}
	/* printfと同じように文字列を表示 */
	void drawString(string str,int x,int y)
	{
		// The 255-character limit cuts any longer string at 255 characters.
		drawString_sub(str,x,y,true,255);
	}
	/* 文字列を描画 */
	void drawString_wt(string str,int x,int y)
	{
		/* 太字 */
		if((this.bold_flg) && (this.bold_type == 1))
		{
			Color col;
			// bold_col is a packed 0xRRGGBB value. Each byte is scaled to 0..1 and alpha is set to
			// 1.
			col = new Color(((this.bold_col >> 16) & 255) / 255.0f,
							((this.bold_col >> 8 ) & 255) / 255.0f,
							((this.bold_col >> 0 ) & 255) / 255.0f, 1.0f);

			// Draws four copies one pixel left, right, up and down. This happens before the main
			// text so that the main text lands on top of them.
			tex_font_req(str,x - 1,y,col);
			tex_font_req(str,x + 1,y,col);
			tex_font_req(str,x,y - 1,col);
			tex_font_req(str,x,y + 1,col);
		}
		// The main text is always drawn in req_col2, whether bold is on or off.
		tex_font_req(str,x,y,this.req_col2);
	}

	/* 文字列をセンタリング */
	void _drawStringCenter(string str,int x,int y)
	{
		// Integer division moves the text left by half its width. For example, width 101 moves it
		// left by 50.
		x -= str_getWidth(str) / 2;
		drawString(str,x,y);
	}

	/* 右詰描画... */
	void drawStringRight(string str,int x,int y)
	{
		// The given x is treated as the right edge of the text.
		x -= str_getWidth(str);
		drawString(str,x,y);
	}

	void draw_dynamic_str_tex(
		int tno,
		float x,
		float y,
		float sx,
		float sy,
		Color col,
		int flg,
		CharacterInfo cinfo,
		int font_idx
	)
	{
		float sdx,sdy,sdw,sdh;
        float adj = 0.5f;
        float x0,x1,y0,y1;

        Rect test = cinfo.uv;
        Rect vert = cinfo.vert;

        bool f = cinfo.flipped;

        sdx = cinfo.vert.x;
        sdy = cinfo.vert.y;
        sdw = cinfo.width;
        sdh = 32;

        x -= draw_pofs;
        y -= draw_pofs;
        sdw += draw_pofs;
        sdh += draw_pofs;

		/******************************/
		/* ← 座標をセット */
		/******************************/

		x += vert.x * sx;
		// The glyph's vertical offset is scaled by sx, the same as the horizontal offset.
		y -= vert.y * sx;

		x0 = x;
		y0 = y;

		// The right and bottom edges come from the glyph's vertical extent scaled by sx and sy,
		// and y1 grows downward by subtracting.
		x1 = x + vert.width * sx;
		y1 = y - vert.height * sy;

		/******************************/
		/* ← １個文字リクエスト追加 */
		/******************************/

		FontStrReqPos f_req = new FontStrReqPos();
		f_req.x = x0;
		f_req.y = y0;
		f_req.r = x1;
		f_req.b = y1;
		f_req.col = col;
		f_req.flg = flg;
		// Stores the glyph as a one-character string built from cinfo.index. The later pass looks
		// it up again by its first character.
		f_req.str = (( char ) cinfo.index ).ToString();
		// Copies the current clip rectangle, so each glyph is clipped against the clip that was
		// active when it was queued.
		f_req.cx = this.clip_x;
		f_req.cy = this.clip_y;
		f_req.cw = this.clip_w;
		f_req.ch = this.clip_h;
		f_req.font_idx = font_idx;

		// Uses req_cnt as the key and then increases it. This reserves a render slot that
		// dynamic_font_pos_recalc fills later.
		font_str_req_dict.Add(this.req_cnt, f_req);
		this.req_cnt++;
	}

	/* 文字描画座標を再計算 */
	void dynamic_font_pos_recalc()
	{
		CharacterInfo cinfo;
		float adj,sdx,sdy,sdr,sdb,sddx,sddy;
		Rect uv;
		int cnt,tno,idx;

        var f = font_str_req_dict.GetEnumerator();

		/* first描画リクエスト */
        if( font_render_flg == 0 )
        {
            // When font_render_flg is 0, every queued character is first requested into its font's
            // texture. This lets the GetCharacterInfo calls in the next loop find the glyphs.
            while( f.MoveNext() )
            {
                FontStrReqPos f_req;
                f_req = f.Current.Value;

                tex_font_res[f_req.font_idx].RequestCharactersInTexture(f_req.str);
            }
        }

		// Gets a new enumerator, because the first one has already been run to the end.
		f = font_str_req_dict.GetEnumerator();


		while( f.MoveNext() )
		{
			FontStrReqPos f_req;
			idx = f.Current.Key;
			f_req = f.Current.Value;

			/******************************/
			/* ← 描画リクエスト格納 */
			/******************************/

			if(tex_font_res[f_req.font_idx].GetCharacterInfo(f_req.str[0], out cinfo) == false)
				continue;

			uv = cinfo.uv;

            adj = 0.5f;

			sddx = sddy = sdr = sdb = 0;
			sdx = f_req.x;
			sdy = f_req.y;

			// Clips the left edge to cx and keeps the clipped amount in sddx. For example, x=10
			// and cx=12 give sdx=12 and sddx=2.
			if(sdx < f_req.cx)
			{
				sddx = f_req.cx - sdx;
				sdx = f_req.cx;
			}

			if(sdy < f_req.cy)
			{
				sddy = f_req.cy - sdy;
				sdy = f_req.cy;
			}

			// The right and bottom edges are clipped in the same way, and the overflow is kept in
			// sdr and sdb.
			if(f_req.r > (f_req.cx + f_req.cw))
			{
				sdr = f_req.r - (f_req.cx + f_req.cw);
				f_req.r = (f_req.cx + f_req.cw);
			}

			if(f_req.b > (f_req.cy + f_req.ch))
			{
				sdb = f_req.b - (f_req.cy + f_req.ch);
				f_req.b = (f_req.cy + f_req.ch);
			}

			/* 使用する描画テーブル自動選択 */
			tno = 198 + f_req.font_idx;

			// Each font index uses texture table entry 198 plus that index.
			req_tno[idx] = tno;

			/* 座標をセット */
			set_vert(
				req_vert[idx],
				(float)sdx, (float)sdy,
				(float)f_req.r, (float)sdy,
				(float)f_req.r, (float)f_req.b + adj,
				(float)sdx, (float)f_req.b + adj
				);

			/* UV座標をセット */
			if(cinfo.flipped)
			{
				// For a flipped glyph the texture's width and height swap roles in the UV space.
				// So adj, sddy and sdb are divided by width, and sddx and sdr by height, which
				// turns pixel amounts into UV fractions.
				adj /= tex_tbl[tno].width;

				if(sddx != 0)sddx /= tex_tbl[tno].height;
				if(sddy != 0)sddy /= tex_tbl[tno].width;
				if(sdr != 0)sdr = sdr / tex_tbl[tno].height;
				if(sdb != 0)sdb = sdb / tex_tbl[tno].width;

                    // The flipped mapping swaps the UV axes. The top clip moves along x and the
                    // left clip moves along y.
                    req_uv[idx][0].x = (float)(uv.x + uv.width - sddy);
                    req_uv[idx][0].y = (float)(uv.y - sddx);
                    req_uv[idx][1].x = (float)(uv.x + uv.width - sddy);
                    req_uv[idx][1].y = (float)(uv.y + uv.height + sdr);
                    req_uv[idx][2].x = (float)(uv.x - adj + sdb);
                    req_uv[idx][2].y = (float)(uv.y + uv.height + sdr);
                    req_uv[idx][3].x = (float)(uv.x - adj + sdb);
                    req_uv[idx][3].y = (float)(uv.y - sddx);
			}
			else
			{
				// For an upright glyph, horizontal clips are divided by the texture width and
				// vertical clips by the height.
				adj /= tex_tbl[tno].height;

				if(sddx != 0)sddx /= tex_tbl[tno].width;
				if(sddy != 0)sddy /= tex_tbl[tno].height;
				if(sdr != 0)sdr = sdr / tex_tbl[tno].width;
				if(sdb != 0)sdb = sdb / tex_tbl[tno].height;

                    // Each UV corner is moved inward by the clipped amount, so that a cut quad
                    // shows only the matching part of the glyph.
                    req_uv[idx][0].x = (float)(uv.x + sddx);
                    req_uv[idx][0].y = (float)(uv.y + uv.height + sddy);
                    req_uv[idx][1].x = (float)(uv.x + uv.width - sdr);
                    req_uv[idx][1].y = (float)(uv.y + uv.height + sddy);
                    req_uv[idx][2].x = (float)(uv.x + uv.width - sdr);
                    req_uv[idx][2].y = (float)(uv.y + adj - sdb);
                    req_uv[idx][3].x = (float)(uv.x + sddx);
                    req_uv[idx][3].y = (float)(uv.y + adj - sdb);
            }

            for( cnt = 0 ; cnt < 4 ; cnt++ )
            {
                req_col[ idx ][cnt] = f_req.col;
            }

            // Sets four vertices, so the slot is drawn as a quad.
            req_vcnt[ idx ] = 4;

            // Sets bit 1 on top of the caller's flags for every glyph slot.
            req_flg[ idx ] = f_req.flg | 1;
		}

		// The queue is cleared so that the next batch of glyphs starts empty. Keys that were
		// already used stay as filled render slots.
		font_str_req_dict.Clear();
	}
}
/***************************************************************/
/* ← ３Ｄ描画関連 */
/***************************************************************/

public partial class gameSystem
{

	/***************************/
	/* ← 描画呼び出し関連 */
	/***************************/

	/* ３Ｄ描画用初期化 */
	void g3d_init()
	{
	}


	/* カメラ初期化 */
	void g3d_camera_init(float x,float y,float w,float h,float near,float far)
	{
		// The camera's depth and culling mask both come from cam_layer, so the camera draws only
		// objects on that layer.
		this.gcam.camera.depth = cam_layer;
		this.gcam.camera.cullingMask = 1 << cam_layer;
		// Pixel coordinates are divided by the pixel size of camera, which turns them into a
		// normalised viewport rect.
		this.gcam.camera.rect = new Rect(x / camera.pixelWidth,
		                               y / camera.pixelHeight,
		                               w / camera.pixelWidth,
		                               h / camera.pixelHeight
		                               );

		this.gcam.camera.orthographic = true;
		this.gcam.camera.orthographicSize = 3.0f;
		this.gcam.camera.near = near;
		this.gcam.camera.far = far;
		this.gcam.camera.transform.position = new Vector3(0, 0, 0);
		this.gcam.camera.transform.rotation = new Quaternion(0,0,0, 0);
	}


	/* 描画リクエスト初期化 */
	void g3d_req_init(float x,float y,float w,float h,float near,float far)
	{
		/* レイヤ切り替え処理 */

		/* 今回は到達深度で判断 */
		this.gcam      = this.gcam_tbl[cam_layer];
		// Selects the camera and 2D object for the current cam_layer before they are set up.
		this.gobj2d    = this.gobj2d_tbl[cam_layer];
		// Flips y from a top-left origin to Unity's bottom-left viewport origin. For example,
		// screen_height 480, y=0 and h=100 give y=380.
		y = screen_height - (y + h);

		// The logical rectangle is scaled by view_scale and moved by view_x and view_y to get
		// device pixels.
		g3d_camera_init(
		               view_x + x*view_scale,
		               view_y + y*view_scale,
		               w * view_scale,h * view_scale,near,far);

		this.gcam.SetActiveRecursively(true);
		this.gobj2d.SetActiveRecursively(true);

	}

	/* 頂点座標をセット */
	void set_vert(Vector3[] vert,
	              float x0,float y0,float z0,
	              float x1,float y1,float z1,
	              float x2,float y2,float z2,
	              float x3,float y3,float z3
	              )
	{
		// The array must hold at least four elements. Each corner is written in order 0 to 3.
		vert[0].x = x0;vert[0].y = y0;vert[0].z = z0;
		vert[1].x = x1;vert[1].y = y1;vert[1].z = z1;
		vert[2].x = x2;vert[2].y = y2;vert[2].z = z2;
		vert[3].x = x3;vert[3].y = y3;vert[3].z = z3;
	}

	/* 矩形描画 */
	void fillRect(Vector3 ver0,Vector3 ver1,
	              Vector3 ver2,Vector3 ver3,int flg,
	              Color col0,Color col1,Color col2,
	              Color col3
	              )
	{
		// Writes into the slot at req_cnt and then increases req_cnt, so every call uses one new
		// slot.
		set_vert(req_vert[req_cnt],ver0.x,ver0.y,ver0.z,
		         ver1.x,ver1.y,ver1.z,
		         ver2.x,ver2.y,ver2.z,
		         ver3.x,ver3.y,ver3.z
		         );

        req_col[ req_cnt ][0] = col0;
        req_col[ req_cnt ][1] = col1;
        req_col[ req_cnt ][2] = col2;
        req_col[ req_cnt ][3] = col3;

		req_vcnt[req_cnt] = 4;
		req_flg [req_cnt] = flg;
		req_cnt++;
	}

	void fillTriangle(Vector3 ver0,Vector3 ver1,
	                  Vector3 ver2,int flg,
	                  Color col0,Color col1,Color col2)
	{
		// The unused fourth vertex is set to zero. req_col[3] for this slot is left unchanged.
		set_vert(req_vert[req_cnt],ver0.x,ver0.y,ver0.z,
		         ver1.x,ver1.y,ver1.z,
		         ver2.x,ver2.y,ver2.z, 0, 0, 0);

        req_col[ req_cnt ][0] = col0;
        req_col[ req_cnt ][1] = col1;
        req_col[ req_cnt ][2] = col2;

        // A vertex count of 3 marks the slot as a triangle.
        req_vcnt[req_cnt] = 3;
		req_flg [req_cnt] = flg;
		req_cnt++;
	}



	void drawLine(Vector3 ver0,
	              Vector3 ver1,
	              Color col0,Color col1,float h)
	{
		// Both world points are projected to viewport space and then to screen pixels, with y
		// flipped so that 0 is the top.
		ver0 = gcam.camera.WorldToViewportPoint(ver0);
		ver1 = gcam.camera.WorldToViewportPoint(ver1);

		float posX1 = ver0.x * screen_width;
		float posY1 = (1 - ver0.y) * screen_height;
		float posX2 = ver1.x * screen_width;
		float posY2 = (1 - ver1.y) * screen_height;

		// Moves x half a pixel left and y up by half the thickness h, so the thick line is centred
		// on the points.
		posX1 -= 0.5f;
		posX2 -= 0.5f;

		posY1 -= (h) / 2;
		posY2 -= (h) / 2;

		// The added 1 makes the end pixel inclusive. For example, points 10 pixels apart give a
		// length of 11.
		float length = (float)Math.Sqrt((posX2 - posX1) * (posX2 - posX1) + (posY2 - posY1) * (posY2 - posY1))+1;

		float x1 = posX1 + length;
		float y1 = posY1 + h;

		// Gives the angle in degrees. y is taken as posY1 - posY2 because screen y grows downward.
		float angle = (float)(Math.Atan2(posY1 - posY2, (posX2 - posX1)) / 0.017453292519943295);

		// Builds an axis-aligned rectangle, length wide and h tall, that starts at the first
		// point.
		set_vert(req_vert[req_cnt], posX1 , posY1, x1,
		                            posY1,     x1, y1,
		         posX1, y1);

		if(angle != 0){
			// Horizontal lines are not rotated. Other lines pass the original first point as the
			// rotation pivot.
			roll_vert(req_vert[req_cnt],angle,posX1 + 0.5f,posY1 + (h/2));
		}

		// Converts each corner back to world space. Corners 0 and 3 use the start point's depth,
		// and corners 1 and 2 use the end point's depth.
		req_vert[req_cnt][0] = gcam.camera.ViewportToWorldPoint(new Vector3(req_vert[req_cnt][0].x/screen_width, 1 - req_vert[req_cnt][0].y/screen_height, ver0.z));
		req_vert[req_cnt][1] = gcam.camera.ViewportToWorldPoint(new Vector3(req_vert[req_cnt][1].x/screen_width, 1 - req_vert[req_cnt][1].y/screen_height, ver1.z));
		req_vert[req_cnt][2] = gcam.camera.ViewportToWorldPoint(new Vector3(req_vert[req_cnt][2].x/screen_width, 1 - req_vert[req_cnt][2].y/screen_height, ver1.z));
		req_vert[req_cnt][3] = gcam.camera.ViewportToWorldPoint(new Vector3(req_vert[req_cnt][3].x/screen_width, 1 - req_vert[req_cnt][3].y/screen_height, ver0.z));

        // col0 colours the start side and col1 the end side, so the colour blends along the line.
        req_col[ req_cnt ][0] = req_col[ req_cnt ][3] = col0;
        req_col[ req_cnt ][1] = req_col[ req_cnt ][2] = col1;
        req_vcnt[ req_cnt ] = 4;
        req_flg[ req_cnt ] = 0;

        req_cnt++;
	}

	/******************************/
	/* ← ３Ｄ描画 */
	/******************************/

	/* オブジェクト描画リクエスト */
	void g3d_req(GameObject gobj)
	{
		int cnt,cnt2,mcnt;
		Transform[] tr;
		Renderer[] rend;

		if(gobj != null)
		{
			// The root and every descendant are moved to cam_layer, so the current camera's
			// culling mask includes them.
			gobj.layer = cam_layer;

			/* オブジェクトのレイヤー切り替え */
			tr = gobj.GetComponentsInChildren<Transform>();
			mcnt = tr.Length;

			for(cnt=0;cnt<mcnt;cnt++)
			{
				tr[cnt].gameObject.layer = cam_layer;
			}

			/* オブジェクトを取得し描画順番をセット */
			rend = gobj.GetComponentsInChildren<Renderer>();
			mcnt = rend.Length;
			for(cnt=0;cnt<mcnt;cnt++)
			{
				for(cnt2=0;cnt2<rend[cnt].materials.Length;cnt2++)
				{
					// Every material gets the same renderQueue value, taken from g3d_req_cnt.
					rend[cnt].materials[cnt2].renderQueue = g3d_req_cnt;
				}
			}

			// Increases g3d_req_cnt, so objects requested later get a higher queue and are drawn
			// after earlier ones.
			g3d_req_cnt++;
		}
	}

	/* オブジェクト描画リクエストキャンセル。一応消しはしません */
	void g3d_del_req(GameObject gobj)
	{
		int cnt,cnt2,mcnt;
		Transform[] tr;
		Renderer[] rend;

		if(gobj != null)
		{
			// Moves the object to layer 20 and resets its queue to 200. The object is not
			// destroyed.
			gobj.layer = 20;

			/* オブジェクトのレイヤー切り替え */
			tr = gobj.GetComponentsInChildren<Transform>();
			mcnt = tr.Length;

			for(cnt=0;cnt<mcnt;cnt++)
			{
				tr[cnt].gameObject.layer = 20;
			}

			/* キューを戻す */
			rend = gobj.GetComponentsInChildren<Renderer>();
			mcnt = rend.Length;
			for(cnt=0;cnt<mcnt;cnt++)
			{
				for(cnt2=0;cnt2<rend[cnt].materials.Length;cnt2++)
				{
					rend[cnt].materials[cnt2].renderQueue = 200;
				}
			}
		}
	}

	/****************************/
	/* ← 色設定系 */
	/****************************/

	/* 色設定（char） */
	void g3d_col_set_chr(GameLib app,int chr_idx,float r,float g,float b,float a,int max_ofs)
	{
		// Passes -1 as hako_idx, which turns off the handling for enemy slot 5 further down.
		g3d_col_set_chr_sub(app,chr_idx,r,g,b,a,max_ofs,-1);
	}

	/* 色設定（影つき） */
	void g3d_col_set_chr_sub(GameLib app,int chr_idx,float r,float g,float b,float a,int max_ofs,int hako_idx)
	{
		int gobj_idx;
		int gobj_idx_p;

		float old_a = a;

		/* 現在のマップフィールドを反映 */
		if(chr_idx < app.btl_ply_max + max_ofs)
		{
			// When chr_idx is below btl_ply_max + max_ofs, the object index is read from
			// scr_hensu[269 + chr_idx].
			gobj_idx = app.scr_hensu[269 + chr_idx];

			// The requested colour is multiplied by the ambient light row for keep_btl_field.
			g3d_col_set(gobj_idx,new Color(btl_chr_amb_light_col_tbl[app.keep_btl_field][0] * r,
			                               btl_chr_amb_light_col_tbl[app.keep_btl_field][1] * g,
			                               btl_chr_amb_light_col_tbl[app.keep_btl_field][2] * b,
			                               btl_chr_amb_light_col_tbl[app.keep_btl_field][3] * a
			                               )
			            );
		}
		else
		{
			// Otherwise the object index is 8 + chr_idx - btl_ply_max. For example, btl_ply_max 4
			// and chr_idx 6 give 10.
			gobj_idx = 8 + chr_idx - app.btl_ply_max;

			g3d_col_set(gobj_idx,new Color(btl_chr_amb_light_col_tbl[app.keep_btl_field][0] * r,
			                               btl_chr_amb_light_col_tbl[app.keep_btl_field][1] * g,
			                               btl_chr_amb_light_col_tbl[app.keep_btl_field][2] * b,
			                               btl_chr_amb_light_col_tbl[app.keep_btl_field][3] * a
			                               )
			            );
		}

		// Shadows are only updated when max_ofs is 0 and shadow_use_flg is false.
		if((max_ofs == 0) && (app.shadow_use_flg == false))
		{
			if(chr_idx < app.btl_ply_max + max_ofs)
			{
				// A shadow object sits 36 slots after its body object. For example, enemy body 10
				// has its shadow at 46.
				gobj_idx_p = 36 + app.scr_hensu[269 + chr_idx];
			}
			else
			{
				gobj_idx_p = 44 + chr_idx - app.btl_ply_max;
			}

			/* 死んでる時は影を消す */
			if(((app.btl_chr_flg2[chr_idx] & 1024) != 0) &&
			   ((app.btl_chr_flg2[chr_idx] & 0x80000000) == 0))
			{
				g3d_col_set(gobj_idx_p,new  Color(1.0f, 1.0f, 1.0f,0.0f));
			}
			else
			{
				g3d_col_set(gobj_idx_p,new  Color(1.0f, 1.0f, 1.0f,a * 0.7f));
			}
		}

		/* Y座標を調整 */
		if(chr_idx - app.btl_ply_max != 5)
		{
			/* キャラ立ち絵 */
			if(max_ofs == 0)
			{
				/* アルファ0なら画面外へ */
				if(old_a == 0.0f)
				{
					if(GSYS.cobj_data_obj[gobj_idx] != null)
					{
						Vector3 vec;

						vec = GSYS.cobj_data_obj[gobj_idx].transform.position;

						/* 取り合えず。多分消える */
						vec.y = -7;
						GSYS.cobj_data_obj[gobj_idx].transform.position = vec;
					}
				}
				/* 逆に０以外だったら調整をつける */
				else
				{
					// The position is restored only when alpha goes from 0 to non-zero, as
					// recorded in btl_chr_alpha_now. Players go back to y=0, and enemies get y
					// from emy_pos_get.
					if((app.btl_chr_alpha_now[chr_idx] == 0.0f ) &&
					   (old_a != 0.0f ) &&
					   GSYS.cobj_data_obj[gobj_idx] != null )
					{
						Vector3 vec;

						vec = GSYS.cobj_data_obj[gobj_idx].transform.position;

						if(chr_idx < app.btl_ply_max)
						{
							vec.y = 0;
						}
						else
						{
							vec.y = emy_pos_get(app,chr_idx,app.btl_chr_area[chr_idx] - 4,1);
						}

						GSYS.cobj_data_obj[gobj_idx].transform.position = vec;
					}
				}

				// Records the new alpha so the next call can tell when alpha changes from 0.
				app.btl_chr_alpha_now[chr_idx] = old_a;
			}
		}
		else
		{
			if((hako_idx != -1) && ( max_ofs == 0 ))
			{
				/* アルファ0なら画面外へ */
				if(old_a == 0.0f)
				{
					if(GSYS.cobj_data_obj[gobj_idx] != null)
					{
						Vector3 vec;

						vec = GSYS.cobj_data_obj[gobj_idx].transform.position;

						/* 取り合えず。多分消える */
						vec.y = -7;
						GSYS.cobj_data_obj[gobj_idx].transform.position = vec;
					}
				}
				/* 逆に０以外だったら調整をつける */
				else
				{
					// Slot 5 reads alpha state and position from hako_idx, but this branch never
					// updates btl_chr_alpha_now.
					if((app.btl_chr_alpha_now[hako_idx] == 0.0f ) &&
					   (old_a != 0.0f ) &&
					   GSYS.cobj_data_obj[gobj_idx] != null )
					{
						Vector3 vec;

						vec = GSYS.cobj_data_obj[gobj_idx].transform.position;

						vec.y = emy_pos_get(app,hako_idx,app.btl_chr_area[hako_idx] - 4,1);

						GSYS.cobj_data_obj[gobj_idx].transform.position = vec;
					}
				}
			}
		}
	}

	/* 色設定メイン更新 */
	void g3d_col_set(int gobj_idx,Color col)
	{
		// This indexes cobj_data_obj directly, so gobj_idx must be within that array's range.
		g3d_col_set_sub(GSYS.cobj_data_obj[gobj_idx],col);
	}

	void g3d_col_set_sub(GameObject obj,Color col)
	{
		int mcnt,cnt,cnt2;
		Renderer[] rend;

		if(obj != null)
		{
			rend = obj.GetComponentsInChildren<Renderer>();
			mcnt = rend.Length;
			for(cnt=0;cnt<mcnt;cnt++)
			{
				int rmcnt = rend[cnt].materials.Length;
				for(cnt2=0;cnt2<rmcnt;cnt2++)
				{
					// Sets the same colour on every material of every renderer under the object. A
					// null object is ignored.
					rend[cnt].materials[cnt2].color = col;
				}
			}
		}
	}

	/****************************/
	/* ← g3dオペレーション関連 */
	/****************************/

	/* アニメーション */
	void g3d_animation(GameObject gobj,float time,bool loop)
	{
		if(gobj != null)
			{
			if(loop)
				{
				// Looping wraps the time by the length of the default clip. For example, a
				// 2-second clip at time 5 plays at 1. Without looping, times past the end are
				// passed on as they are.
				time %= gobj.animation[gobj.animation.clip.name].length;
				}

			gobj.animation[gobj.animation.clip.name].time = time;
			}
	}

	/* cobj用アニメーション */
	void M_animate2(int cobj_num)
	{
		// The absolute frame is the start frame plus the elapsed ticks.
		int ani_frame = cobj_ani_tim[cobj_num] + cobj_ani_st[cobj_num];

		if(cobj_ani_st[cobj_num] + cobj_ani_tim[cobj_num] >= cobj_ani_ed[cobj_num])
		{
			if(cobj_ani_stop[cobj_num] != 0)
			{
				// When the frame has reached the end and the stop flag is set, it is held at the
				// end frame. Otherwise it keeps going, and only looping in g3d_animation wraps it.
				ani_frame = cobj_ani_ed[cobj_num];
			}
		}

		M_animate2_sub(cobj_num,ani_frame,cobj_ani_loop_flg[cobj_num]);
	}

	/* cobj用アニメーションタイムコントロール */
	void M_animate2_sub(int cobj_num,int time,bool loop)
	{
		/* 時間は30FPS単位のフレーム値 */
		float ftime = ((float)time)/30;

		// Frames are converted to seconds at 30 per second. For example, frame 45 becomes 1.5
		// seconds.
		g3d_animation(GSYS.cobj_data_obj[cobj_num],ftime,loop);
	}

	/* 3D描画開始 */
	void draw3d_start_sub(int x,int y,int w,int h,float c_near,float c_far)
	{
		// Pending requests are flushed before the camera and layer are switched for 3D.
		req_flush(1);

		g3d_req_init(x,y,w,h,c_near,c_far);
	}

	void draw3d_start(int x,int y,int w,int h)
	{
		draw3d_start_sub(x,y,w,h,0.1f,1000f);
	}

	/* 3D描画終了 */
	void draw3d_end()
	{
		req_flush(1);
		// After flushing the 3D requests, the 2D request state is set up again with mode 1.
		g2d_req_init(1);
	}

	/* カメラの位置を取得 */
	Vector3 draw3d_camera_pos_get()
	{
		return gcam.camera.transform.position;
	}

	/* カメラの角度を取得 */
	Quaternion draw3d_camera_rot_get()
	{
		return gcam.camera.transform.rotation;
	}

	/* カメラ揺れ処理 */
	Vector3 shake_cam_chk(Vector3 cam_vec)
	{
		if(this.cam_shake_flg)
		{
			// The phase is (cam_shake_time / 2) & 3, so each phase lasts two calls and the pattern
			// repeats every 8 calls.
			int cnt = cam_shake_time / 2;
			cnt &= 3;

			if(cnt == 0)
			{
				// Phase 0 moves up by 0.1, and phase 2 moves right by 0.2 and down by 0.1. Phases
				// 1 and 3 use the unshaken position.
				cam_vec.y += 0.1f;
			}
			else if(cnt == 2)
			{
				cam_vec.x += 0.2f;
				cam_vec.y += -0.1f;
			}

			// The shake timer only advances while shaking is on.
			cam_shake_time++;
		}

		return cam_vec;
	}

	/* カメラビューポートの描画をアスペクト比に合わせ*/
	void cam_aspect_chk()
	{
		float scrApect	= (float)(this.screen_height) / (float)(this.screen_width);	// 縦/横
		gcam.camera.rect = new Rect(0,0,1,1);										// ビューポートのリセット(ここでかかわらないとViewportが壊れる)
		float viewApect	= gcam.camera.pixelHeight / gcam.camera.pixelWidth;			// 縦/横
		float rate;																	// デフォルトに比べて何分の１か

		// When the screen is relatively taller than the view, the viewport is narrowed and centred
		// horizontally. Otherwise it is shortened and centred vertically.
		if(scrApect > viewApect) {	// よこ
			rate = viewApect / scrApect;
			gcam.camera.rect = new Rect((1.0f - rate) / 2.0f, 0.0f, rate, 1.0f);
		} else {			// たて
			rate = scrApect / viewApect;
			gcam.camera.rect = new Rect(0, (1.0f - rate) / 2.0f, 1, rate);
		}

	}

	/* 3D描画カメラセット Unity用 */
	void draw3d_camera2(Vector3 cam,Quaternion rot,Vector3 up,float fov)
	{
		// The shake offset is applied to the given position before it is assigned.
		this.gcam.camera.transform.position = this.shake_cam_chk(cam);
		this.gcam.camera.transform.up = up;
		this.gcam.camera.transform.rotation = rot;
		this.gcam.camera.fieldOfView = fov;
		this.cam_aspect_chk();		// カメラビューポートの描画をアスペクト比に合わせる
	}

	/* 3D描画カメラセット */
	void draw3d_camera(Vector3 cam,Vector3 look,Vector3 up)
	{
		this.gcam.camera.transform.position = cam;
		this.gcam.camera.transform.up = up;
		this.gcam.camera.transform.LookAt(look);
	}

	void draw3d_camera(Matrix4x4 mat)
	{
		// Sets worldToCameraMatrix directly instead of taking it from the camera's transform.
		this.gcam.camera.worldToCameraMatrix = mat;
	}

	/* 床に表示棒立ち絵系 */
	/* 絶対座標 */
	void M_postTranslate2(int cobj_num,float x,float y,float z)
	{
		if(GSYS.cobj_data_obj[cobj_num] != null)
		{
			// Sets the world position directly. A null slot is skipped.
			GSYS.cobj_data_obj[cobj_num].transform.position = new Vector3(x,y,z);
		}
	}

	/* 相対回転 */
	void M_postRotate2(int cobj_num,float x,float y,float z)
	{
		Vector3 vec = new Vector3(x,y,z);

		if(GSYS.cobj_data_obj[cobj_num] != null)
		{
			// Rotate adds to the current orientation, in degrees around each axis.
			GSYS.cobj_data_obj[cobj_num].transform.Rotate(vec);
		}
	}

	/* 絶対回転 */
	void M_postRotate(int cobj_num,float x,float y,float z)
	{
		Vector3 vec = new Vector3(x,y,z);

		if(GSYS.cobj_data_obj[cobj_num] != null)
		{
			// Replaces the orientation with the given Euler angles in degrees.
			GSYS.cobj_data_obj[cobj_num].transform.rotation = Quaternion.Euler(vec);
		}
	}

	/* 拡大縮小 */
	void M_postScale(int cobj_num,float x,float y,float z)
	{
		Vector3 vec = new Vector3(x,y,z);

		if(GSYS.cobj_data_obj[cobj_num] != null)
		{
			// Sets the local scale, relative to the object's parent.
			GSYS.cobj_data_obj[cobj_num].transform.localScale = vec;
		}
	}

	/* 使用テクスチャ名リセット */
	void keep_read_tex_name_reset()
	{
		int cnt;

		for(cnt=0;cnt<200;cnt++)
		{
			// Empties all 200 cache entries, so later set_material_sub calls load their textures
			// again.
			keep_read_tex_name[cnt] = string.Empty;
		}
	}

	/* 拡張オプションセットつき */
	void set_material_sub(int obj_idx,int tex_idx,string tex_name,int dblend,int flg,int reset_mode)
	{
		int cnt;
		int use_tex_idx;

		use_tex_idx = -1;

		/* 使用テクスチャが存在するか */
		for(cnt=0;cnt<200;cnt++)
		{
			// A match reuses the slot where that name was found, even if it differs from tex_idx.
			if(string.Compare(keep_read_tex_name[cnt],tex_name) == 0)
			{
				use_tex_idx = cnt;
				break;
			}
		}

		/* 見つからなかったらテクスチャを読み込む */
		if(use_tex_idx == -1)
		{
			// On a miss the texture is loaded into tex_idx and its name is recorded there,
			// replacing whatever name was cached in that slot.
			makeTexture(tex_idx,tex_name,1);
			keep_read_tex_name[tex_idx] = tex_name;
			use_tex_idx = tex_idx;
		}

		/* テクスチャセット */
		GSYS.set_material(obj_idx,use_tex_idx,dblend,flg,reset_mode);
	}

	/* 硬い影 */
	int hard_shadow_chk(int mode) {
		int hard;
		string strs;

		hard = 0;

		// Only mode 0 reads the OS string and graphics device name. Each listed substring match
		// assigns 0 to hard.
		if(mode == 0) {
			strs = SystemInfo.operatingSystem;
			if( strs.Contains("OS 2") ) {
				hard = 0;
			}

			strs = SystemInfo.graphicsDeviceName;

			if( strs.Contains("Tegra") ) {
				hard = 0;
			}

			if( strs.Contains("Adreno (TM) 205") || strs.Contains("Adreno (TM) 220") ) {
				hard = 0;
			}

			if(strs.Contains("PowerVR")) {
				hard = 0;
			}

		}
		return hard;
	}


}
