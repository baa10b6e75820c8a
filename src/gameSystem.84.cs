/*
 * Shared helpers for the game's drawing layer, Shift-JIS text decoding, the quit dialog, screen
 * capture, and the ad, news and web-view plugins, all working on gameSystem fields and
 * shared_data. Shape helpers pick a blend flag from shared_data.alpha_mode and then build outlines
 * or fills from polygon lines, rectangles and ellipse arcs. Sprite helpers look up a source
 * rectangle in the app's pattern tables before queuing a sprite. Text decoding goes through the
 * uni map, which sjis_tbl_set must fill before sjis_to_unicode can return anything. Several
 * features are per-frame state machines driven by flags: the end dialog by game_end_flg, the web
 * view by web_view_ctrl_pha, and banners by ad_banner_request_flg.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using System.Text;
using System;
using System.Linq;

public partial class gameSystem {

	/// <summary>
	/// Formats num as a right-aligned string keta characters wide. A keta of 10 or more selects
	/// zero padding and keeps only its last digit, so 13 means zero-padded width 3. Otherwise it
	/// adds num_keta_tbl[keta] to num and drops the first character of the sum. For a negative
	/// number the width shrinks by one and that first character becomes a minus sign. Zero padding
	/// prefixes the nums string and cuts from index 9 - keta, one narrower for negatives; with keta
	/// 13 the cut starts at index 6.
	/// </summary>
	string NumKeta(GameLib app, int num, int keta)
	{
		int upper;
		int downer;
		int aaa;

		// 左０詰め処理
		int zero_flag = 0;
		if (keta >= 10)
		{
			zero_flag = 1;
			keta %= 10;
		}

		string tmp;
		// 右寄せ処理
		if (zero_flag == 0)
		{
			if (num < 0)
			{
				num *= -1;
				keta--;
				tmp = "" + (num + num_keta_tbl[keta]);
				tmp = "-" + tmp.Substring(1);
			}
			else
			{
				tmp = "" + (num + num_keta_tbl[keta]);
				// A width of 0 keeps the whole string of the sum.
				if (keta != 0)
					tmp = tmp.Substring(1);
			}

		}
		else
		{
			if (num < 0)
				keta--;

			tmp = nums + num;
			tmp = tmp.Substring(9 - keta);

		}

		return tmp;
	}

	void key_make(GameLib app)
	{

	}

	/// <summary>
	/// Doubles the position when draw_pos_bai_flg is set, then shifts it by the global 2D offset
	/// before calling the three-argument drawString. For (10,20) with doubling and an offset of
	/// (5,0), the text lands at (25,40).
	/// </summary>
	void drawString(string str, int x, int y, int pri, int buff_mode)
	{
		if (draw_pos_bai_flg != 0)
		{
			x *= 2;
			y *= 2;
		}

		x += shared_data.sys_2d_ofs_x;
		y += shared_data.sys_2d_ofs_y;
		drawString(str, x, y);
	}

	/// <summary>
	/// Picks the file name from the Japanese or the English table, loads it into texture slot 59 +
	/// idx (idx 3 goes to slot 62) and stores the handle in shared_data.sys_tex_font[idx]. Entry 14
	/// gets "1" appended to its name.
	/// </summary>
	public void image_set_tbl(int idx)
	{
		string fnam;

		if (japan)
		{
			fnam = texture_tbl[idx];
		}
		else
		{
			fnam = e_texture_tbl[idx];
		}

		if (idx == 14)
		{
			fnam += "1";
		}

		shared_data.sys_tex_font[idx] = makeTexture_png(59 + idx, fnam, 1);
	}

	void app_image_load()
	{
		// The loop covers entries 0 to 13 only. Entry 14, which init_start_draw draws and
		// init_start_end frees, is not loaded here.
		for (int i = 0; i < 14; i++)
		{
			image_set_tbl(i);
		}
	}

	void app_image_delate(GameLib app)
	{
		// Frees the same fourteen entries that app_image_load fills. It marks each one -1 so it
		// reads as empty and raises the resource-unload request flag.
		for (int i = 0; i < 14; i++)
		{
			deleteTexture2(shared_data.sys_tex_font[i]);
			shared_data.sys_tex_font[i] = -1;
			GSYS.res_unload_req_flg = 1;   //リソース解放リクエスト
		}
	}


	//メモリー空き領域検索
	int FontReq(int idx)
	{
		// Finds the first empty tex_tbl slot from 59 through 196 and creates the idx font texture
		// there in the current language. The range stops before slot 197, which screen_capture
		// uses.
		int i;
		int rt = -1;

		i = 59;
		for (i = 59; i < 59+(128+10); i++)
		{
			if (tex_tbl[i] == null)
				break;
		}

		// i reaches 197 only when no slot was free, and rt then stays -1.
		if (i < 59+(128+10))
		{
			if (japan)
			{
				rt = makeTexture(i, texture_tbl[idx], 1);

			}
			else
			{
				rt = makeTexture(i, e_texture_tbl[idx], 1);

			}
		}
		return rt;
	}

	void FontFree(int no)
	{
		deleteTexture(no);
	}

	/// <summary>
	/// Draws img_idx flat at one zoom, size, for both axes. alpha_flg 1 takes KEY_DIR_ANA_ALL as
	/// the alpha, while 2 keeps alpha 100 and adds bit 4096 to the draw flags. A nonzero hanten
	/// sets the global sprite_hanten_flg for this single draw and clears it afterwards, so later
	/// sprites are not mirrored.
	/// </summary>
	void drawTex3D_old(GameLib _p_app, int img_idx, int x, int y, int z, int alpha_flg, int size, int ang, int hanten, int pri)
	{
		int ptn = img_idx * 4;
		int no = _p_app.all_idx[img_idx];
		int sx;
		int sy;
		int sz;

		int alpha = 100;
		int flg = 0;
		if (alpha_flg == 1)
		{
			alpha = gameSystem.KEY_DIR_ANA_ALL;
		}

		if (alpha_flg == 2)
		{
			flg |= 4096;
		}

			if (hanten != 0)
			{
				shared_data.sprite_hanten_flg = 1;

			}
		// 3Dチックでは無い
		draw_ptn_sub2(_p_app, img_idx, x, y, size, size, flg, alpha, 100, 0, 0, 0, 0, ang, pri);
			if (hanten != 0)
			{
				shared_data.sprite_hanten_flg = 0;
			}
	}

	//****************************************************************************
	// ユーザー　エントリー
	//****************************************************************************
	void draw_ptn_sub2(GameLib _p_app, int ptn, int x, int y, int zoomx, int zoomy, int flg,
		int alpha, int rgb_alpha, int ofx, int ofy, int ofw, int ofh, int deg, int pri)
	{

		// all_idx maps the pattern to an image slot. A slot whose all_img entry is -1 is not
		// loaded, so nothing is queued. all_ptn holds four ints per pattern (source x, y, width,
		// height), and ofx through ofh are added to them so callers can shift or crop. For ptn 3
		// the rectangle comes from all_ptn[12] to all_ptn[15].
		int num;
		int addr;
		int sx, sy, sw, sh;
		int w;

		num = _p_app.all_idx[ptn];//取得画像穴位置
		if (shared_data.all_img[num] != -1)
		{
			addr = ptn * 4;
			w = 1;

			sx = _p_app.all_ptn[addr] + ofx;
			sy = _p_app.all_ptn[addr + 1] + ofy;
			sw = _p_app.all_ptn[addr + 2] + ofw;
			sh = _p_app.all_ptn[addr + 3] + ofh;

			SprReqSub(shared_data.all_img[num], x, y, sx, sy, sw, sh,
					  0, 0, zoomx * w, zoomy * w, deg, pri, flg, alpha, rgb_alpha);
		}
	}

	//****************************************************************************
	// ユーザー　エントリー
	//****************************************************************************
	void draw_ptn_sub2f(GameLib _p_app, int ptn, int x, int y, float zoomx, float zoomy, int flg,
		int alpha, int rgb_alpha, int ofx, int ofy, int ofw, int ofh, int deg, int pri)
	{

		// Same lookup as draw_ptn_sub2, but the float zooms go straight to SprReqSubF.
		int num;
		int addr;
		int sx, sy, sw, sh;
		int w;

		num = _p_app.all_idx[ptn];//取得画像穴位置
		if (shared_data.all_img[num] != -1)
		{
			addr = ptn * 4;
			w = 1;

			sx = _p_app.all_ptn[addr] + ofx;
			sy = _p_app.all_ptn[addr + 1] + ofy;
			sw = _p_app.all_ptn[addr + 2] + ofw;
			sh = _p_app.all_ptn[addr + 3] + ofh;

			SprReqSubF(shared_data.all_img[num], x, y, sx, sy, sw, sh,
					  0, 0, zoomx , zoomy , deg, pri, flg, alpha, rgb_alpha);
			}
	}

	/// <summary>
	/// alpha_mode 0, 1 and any other value map to polygon flags 1, 2 and 3.
	/// </summary>
	void fillRectHalfAng(int x, int y, int z, int wh, int ht, int color, int ang)
	{
		if (shared_data.alpha_mode == 0)
		{
			fillRectPolyAng(x, y, z, wh, ht, color, 1, ang);

		}
		else if (shared_data.alpha_mode == 1)
		{
			fillRectPolyAng(x, y, z, wh, ht, color, 2,ang);

		}
		else
		{
			fillRectPolyAng(x, y, z, wh, ht, color,3,ang);
		}
	}

	void drawRectHalf(int x, int y, int z, int w, int h, int color, int ang)
	{
		// The flag is always 1, whatever alpha_mode is.
		drawRectPolyAng(x, y, z, w, h, color, 1, ang);

	}

	void drawRectPolyAng(int x, int y, int z, int w, int h, int color, int flg, int ang)
	{
		// The corners run top-left, top-right, bottom-right, bottom-left as x,y pairs, so the four
		// lines at the end trace the outline in order and the last one closes it.
		int[] p = new int[]{
			x,y,
			x+w,y,
			x+w,y+h,
			x,y+h,
		};


		if (ang != 0)
		{
			// Brings the angle into 0–359: -90 becomes 270 and 725 becomes 5. A multiple of 360
			// passes the ang != 0 test and is rotated as 0.
			while (ang >= 360)
			{
				ang -= 360;
			}

			while (ang < 0)
			{
				ang += 360;
			}
			// Each corner is copied into the shared e_pos buffer, rotated in place about the
			// centre (x + w/2, y + h/2) and copied back. Because the buffer is reused, each corner
			// must be read back before the next one is loaded.
			e_pos[0] = p[0];
			e_pos[1] = p[1];
			spr_rotate2(ang, x + (w >> 1), y + (h >> 1), e_pos);
			p[0] = e_pos[0];
			p[1] = e_pos[1];

			e_pos[0] = p[2];
			e_pos[1] = p[3];
			spr_rotate2(ang, x + (w >> 1), y + (h >> 1), e_pos);
			p[2] = e_pos[0];
			p[3] = e_pos[1];

			e_pos[0] = p[4];
			e_pos[1] = p[5];
			spr_rotate2(ang, x + (w >> 1), y + (h >> 1), e_pos);
			p[4] = e_pos[0];
			p[5] = e_pos[1];

			e_pos[0] = p[6];
			e_pos[1] = p[7];
			spr_rotate2(ang, x + (w >> 1), y + (h >> 1), e_pos);
			p[6] = e_pos[0];
			p[7] = e_pos[1];


		}
		drawLinePoly(p[0], p[1], p[2], p[3], z, color, flg);
		drawLinePoly(p[2], p[3], p[4], p[5], z, color, flg);
		drawLinePoly(p[4], p[5], p[6], p[7], z, color, flg);
		drawLinePoly(p[6], p[7], p[0], p[1], z, color, flg);
	}


	void fillCircleHalf(int rx, int ry, int cen_x, int cen_y, int z, int color, int fast_angle, int angle_max)
	{
		// An alpha_mode other than 0 or 1 draws nothing here.
		if (shared_data.alpha_mode == 0)
		{
			fillCirclePoly(rx, ry, cen_x, cen_y, z, color, fast_angle, angle_max, 1);

		}
		else if (shared_data.alpha_mode == 1)
		{
			fillCirclePoly(rx, ry, cen_x, cen_y, z, color, fast_angle, angle_max, 2);

		}
	}

	void _fillCircle(int x, int y, int rx, int ry)
	{
		// The corner size equals the full size, so the rounded corners meet into an ellipse. For x
		// 50 and rx 10, the box spans 40 to 60.
		fillRoundRect(x-rx, y-ry, rx*2, ry*2, rx*2, ry*2);
	}

	void drawCircleHalf(int rx, int ry, int cen_x, int cen_y, int z, int color, int fast_angle, int angle_max)
	{
		// As in fillCircleHalf, alpha modes other than 0 and 1 draw nothing.
		if (shared_data.alpha_mode == 0)
		{
			drawCirclePoly(rx, ry, cen_x, cen_y, z, color, fast_angle, angle_max, 1);

		}
		else if (shared_data.alpha_mode == 1)
		{
			drawCirclePoly(rx, ry, cen_x, cen_y, z, color, fast_angle, angle_max, 2);

		}
	}

	void _drawCircle(int x, int y, int rx, int ry)
	{
		drawRoundRect(x - rx, y - ry, rx * 2, ry * 2, rx * 2, ry * 2);

	}

	void fillRoundRectHalf(int w, int h, int rw, int rh, int x, int y, int z, int color)
	{
		// The flag is always 1.
		fillRoundRectPoly(w, h, rw, rh, x, y, z, color, 1);

	}

	void fillRoundRectPoly(int w, int h, int rw, int rh, int x, int y, int z, int color, int flg)
	{

		// Corner sizes larger than the box are clamped to it, and rx and ry are half of them. For
		// w 100, h 40 and rw = rh = 20: rx = ry = 10. The top band starts at x+10 with width 80
		// and height 10, the full-width middle band is at y+10 with height 20, and the bottom band
		// is at y+30 with height 10.
		int rx, ry;


		if (rw > w)
		{
			rw = w;
		}
		if (rh > h)
		{
			rh = h;
		}

		rx = rw / 2;
		ry = rh / 2;

		fillRectPoly(x + rx, y, z, w - rw, ry, color, flg);
		fillRectPoly(x, y + ry, z, w, h - rh, color, flg);
		fillRectPoly(x + rx, y + h - ry, z, w - rw, ry, color, flg);

		// Each quarter ellipse is centred inside its corner. The angle ranges 180–269, 270–359,
		// 0–89 and 90–179 go to the top-left, top-right, bottom-right and bottom-left corners. The
		// bottom centres sit one pixel higher, at h - ry - 1.
		fillCirclePoly(rx, ry, x + rx, y + ry, z, color, 180, 269, flg);
		fillCirclePoly(rx, ry, x + w - rx, y + ry, z, color, 270, 359, flg);
		fillCirclePoly(rx, ry, x + w - rx, y + h - ry - 1, z, color, 0, 89, flg);
		fillCirclePoly(rx, ry, x + rx, y + h - ry - 1, z, color, 90, 179, flg);
	}


	void drawRoundRectHalf(int w, int h, int rw, int rh, int x, int y, int z, int color)
	{
		drawRoundRectPoly(w, h, rw, rh, x, y, z, color, 1);

	}
	void drawRoundRectPoly(int w, int h, int rw, int rh, int x, int y, int z, int color, int flg)
	{

		// The straight edges stop rx or ry short of each corner; the right edge, for example, runs
		// at x+w from y+ry to y+h-ry. The arcs then join them using the same corner ranges as the
		// filled version.
		int rx, ry;

		if (rw > w)
		{
			rw = w;
		}
		if (rh > h)
		{
			rh = h;
		}

		rx = rw / 2;
		ry = rh / 2;

		drawLinePoly(x + rx, y, x + w - rx, y, z, color, flg);
		drawLinePoly(x + w, y + ry, x + w, y + h - ry, z, color, flg);
		drawLinePoly(x + w - rx, y + h, x + rx, y + h, z, color, flg);
		drawLinePoly(x, y + h - ry, x, y + ry, z, color, flg);

		drawCirclePoly(rx, ry, x + rx, y + ry, z, color, 180, 269, flg);
		drawCirclePoly(rx, ry, x + w - rx, y + ry, z, color, 270, 359, flg);
		drawCirclePoly(rx, ry, x + w - rx, y + h - ry - 1, z, color, 0, 89, flg);
		drawCirclePoly(rx, ry, x + rx, y + h - ry - 1, z, color, 90, 179, flg);
	}

	void drawLineHalf(int x, int y, int x2, int y2, int z, int color)
	{
		if (shared_data.alpha_mode == 0)
		{
			// Unpacks three 8-bit channels from color: the first with a shift of KEY_DIR_2, then
			// 8, then 0. alpha_mode 0 draws at half alpha with normal blending; any other mode
			// draws at full alpha with additive blending.
			drawLine(x, y, x2, y2, new Color((((float)((color >> KEY_DIR_2) & 0xff)) / 255), (((float)((color >> 8) & 0xff)) / 255), (((float)(color & 0xff)) / 255), 0.5f), 1, Glb.Def.SPR_BLEND_NORMAL);

		}
		else
		{
			drawLine(x, y, x2, y2, new Color((((float)((color >> KEY_DIR_2) & 0xff)) / 255), (((float)((color >> 8) & 0xff)) / 255), (((float)(color & 0xff)) / 255), 1f), 1, Glb.Def.SPR_BLEND_ADD);
		}
	}

	void drawRect(float x, float y, float w, float h)
	{
		// Doubles the position and the size, then adds the offset without doubling it, and draws
		// with req_col2.
		if (draw_pos_bai_flg != 0)
		{
			x *= 2;
			y *= 2;
			w *= 2;
			h *= 2;
		}
		x += shared_data.sys_2d_ofs_x;
		y += shared_data.sys_2d_ofs_y;
		drawRect(x, y, w, h, this.req_col2);
	}

	short get_s_data_buff(byte[] buff, int pos)
	{
		// Reads a little-endian 16-bit value: pos is the low byte. 0x34, 0x12 gives 0x1234, and
		// 0xFF, 0xFF gives 65535, which the short cast turns into -1.
		return (short)((buff[pos] & 255) + (buff[pos + 1] << 8));
	}

	void set_s_data_buff(int data, byte[] buff, int pos)
	{
		// Writes the low 16 bits little-endian and drops higher bits, so 0x12345 writes 0x45,
		// 0x23.
		for (int i = 0; i < 2; i++)
			buff[pos + i] = (byte)((data >> (i * 8)) & 255);
	}

	int get_i_data_buff(byte[] buff, int pos)
	{
		// Byte pos+1 is shifted by 8, and bytes pos+2 and pos+3 by KEY_DIR_2 and KEY_DIR_10.
		// set_i_data_buff writes its bytes from shifts 0, 8, 16 and 24.
		return (buff[pos] & 255) + ((buff[pos + 1] & 255) << 8) + ((buff[pos + 2] & 255) << KEY_DIR_2) + (buff[pos + 3] << KEY_DIR_10);
	}

	void set_i_data_buff(int data, byte[] buff, int pos)
	{
		for (int i = 0; i < 4; i++)
			buff[pos + i] = (byte)((data >> (i * 8)) & 255);
	}


	float toRadians(float f)
	{
		// 180 gives π and 90 gives π/2. The arithmetic is done in double and then narrowed to
		// float.
		return (float)(((f) * Math.PI / 180));
	}

	int j_abs(int num)
	{
		// int.MinValue has no positive counterpart and comes back unchanged, because the negation
		// wraps in unchecked arithmetic.
		if (num < 0)
			num *= -1;
		return num;
	}

	//SJISデータテーブルセットルーチン
	public void sjis_tbl_set()
	{
		// Fills uni from the "sjis" resource, a text table of hexadecimal numbers separated by
		// tabs, CR or LF. Tokens alternate: the Shift-JIS code first, then the character, with q
		// tracking which is expected. Runs of separators leave an empty builder and are skipped,
		// so CRLF endings are harmless. For example, "8140\t3000\r\n" maps code 0x8140 to U+3000.
		int i;
		int q = 0;
		int cnt;
		byte[] buff_tmp;
		StringBuilder sb = new StringBuilder();
		int adr = 0;
		char ch = (char)0;

		buff_tmp = sysFile.fread_buff("sjis", out cnt, true);

		for (i = 0; i < cnt; i++)
		{
			if (buff_tmp[i] == '\t' || buff_tmp[i] == '\n' || buff_tmp[i] == '\r')
			{
				if (sb.Length > 0)
				{
					if (q == 0)
					{
						// Base-16 conversion throws on non-hex text, and Add throws on a code that
						// is already present, so a bad or duplicate row stops loading.
						adr = Convert.ToInt32(sb.ToString(), 16);
						q = 1;
					}
					else
					{
						ch = (char)Convert.ToInt32(sb.ToString(), 16);
						uni.Add(adr, ch);
						q = 0;
					}
					sb.Length = 0; // Reset for next row
				}
			}
			else
			{
				sb.Append((char)buff_tmp[i]);
			}
		}

		// A last token with no trailing separator is stored as the character for the pending code
		// in adr.
		if (sb.Length > 0)
		{
			ch = (char)Convert.ToInt32(sb.ToString(), 16);
			uni.Add(adr, ch);
		}
	}

	/// <summary>
	/// Bytes below 0x80 and in 0xA0–0xDF are looked up alone. 0x80–0x9F and 0xE0–0xFF lead a
	/// two-byte code whose key is lead &lt;&lt; 8 | trail, so 0x82, 0xA0 gives 0x82A0. Codes
	/// missing from uni are dropped, and decoding stops at the buffer end, including when a lead
	/// byte is the last byte.
	/// </summary>
	string sjis_to_unicode(sbyte[] buff, int start, int length)
	{
		int i;
		int adr;
		byte c1, c2;

		StringBuilder sb = new StringBuilder();

		for (i = 0; i < length; i++)
		{
			if (start + i >= buff.Length)
			{
				break;
			}

			// The cast turns a negative sbyte such as -126 into 0x82, which makes the range checks
			// unsigned.
			c1 = (byte)buff[start + i];

			if (c1 >= 0x80)
			{
				if (c1 < 0xA0 || c1 >= 0xE0)
				{
					if (start + i + 1 >= buff.Length)
					{
						break;
					}
					c2 = (byte)buff[start + i + 1];
					// Skips the trail byte so it is not decoded again as a character of its own.
					i++;
					adr = c1 << 8 | c2;
					if (uni.ContainsKey(adr))
					{
						char ch = (char)uni[adr];
						sb.Append(ch);
					}
					continue;
				}
			}

			adr = c1;
			if (uni.ContainsKey(adr))
			{
				sb.Append((char)uni[adr]);
			}
		}

		return sb.ToString();
	}


	//終了ダイアログ
//ここで使用しているグローバル変数のうちbattle_flg,btl_ply_max,btl_shouhi_agp_num,kakin_hensu
//btl_chr_flg3はGameLibがSave対象にしている。バトル中でのみ有効な情報なので、GameSystemでSAVEしない。ここでのみ使用とする
	void draw_end_dialog( GameLib app )
	{
		// Runs the dialog each frame as a state machine on game_end_flg. On 2 it closes the news
		// window, puts the cursor on button 1 and reaches the final else, which moves the flag to
		// 3. Values above 2 draw the dialog and read input. 5 runs the return-to-title effect
		// until it finishes, which leaves the flag at 4.
		int i, w, ptn;
		int key_work = 0;
		if( gameLibWork.game_end_flg == 2 )
		{
			news_window_release();
			gameLibWork.end_idx = 1;
			icade_key_csr_init();
		}
		if( gameLibWork.game_end_flg >= 2 )
		{
			// sysTim advances on every active frame, and curTim cycles 0, 1, 2.
			app.sysTim++;
			app.curTim = app.sysTim % 3;
			if( gameLibWork.game_end_flg > 2 )
			{
				setFont(0, 24);
				__setColor(app, 0);
				_fillRect(0, 0, 960, 640);
				window_draw(app, 8, 205, 944, 230, 8, 5, 100);

				app.end_idx = (byte)icade_key_csr_get( app.end_idx );

				__setColor( app , 0x00ffffff );
				// Phases 5, 6 and 7 ask whether to quit the app. Other phases ask whether to
				// return to the title and add a red notice.
				if( app.gamPha == 7 || app.gamPha == 5 || app.gamPha == 6 )
				{
					if(japan)
					{
						drawStringCenter("ゲームを終了しますか？", 960/2, 227);
					}
					else
					{
						drawStringCenter("End game?", 960/2, 227);
					}
				}
				else
				 {
					if(japan)
					{
						drawStringCenter("タイトルに戻りますか？", 960/2, 227);

						__setColor(app, 0x00ff0000);
						drawStringCenter("ご利用端末や端末内環境によって、アプリの動作が一時的に止まるケースがあります。", 960/2, 450);
						drawStringCenter("その場合はお手数ですが、アプリを一旦終了し、コンティニューから", 960/2, 450+28);
						drawStringCenter("ゲームの再開をお願い致します。", 960/2, 450+56);

					}
					else
					{
						drawStringCenter("Return to title?", 960/2, 227);

						
						__setColor(app, 0x00ff0000);
						drawStringCenter("Depending on mobile device type and system environment, the", 960/2, 450);
						drawStringCenter("application may quit unexpectedly. If this occurs, simply end", 960/2, 450+28);
						drawStringCenter("the game, and tap the ”Continue” button to resume playing.", 960/2, 450+56);

					}

				}

				// Button i is drawn at slot 1-i, so button 0 sits one sel_btn_pos_tbl[0,2] step to
				// the right of button 1 and shows ask_str[1]. Touch areas are registered under key
				// numbers 14 and 15, and the trigger test below masks 3 << 14.
				for( i=0 ; i<2 ; i++ )
				{
					w = 8;
					//sel_btn_pos_tbl[0,0]:x sel_btn_pos_tbl[0,1]:w sel_btn_pos_tbl[0,2]:next x
					ptn = 0;
					__setColor(app, 0x00ffffff);

					// Highlighting needs sys_save[KEY_DIR_17] to be nonzero. It adds 4 to the
					// frame pattern, sets bit 0x4000 in w and switches to yellow text.
					if( i == app.end_idx && app.sys_save[KEY_DIR_17] != 0 )
					{
						ptn += 4;
						w |= 0x4000;
						__setColor( app , 0x00ffff00 );
					}

					sys_key_req_num_tag( i , 1 );

					window_draw(app, 8+sel_btn_pos_tbl[0,0]+(1-i)*sel_btn_pos_tbl[0,2], 328, sel_btn_pos_tbl[0,1], 70, w, ptn, 100);
					if(japan)
					{
						drawString_sub( app,
										ask_str[1-i],
										8 + sel_btn_pos_tbl[0,0]+(1-i)*sel_btn_pos_tbl[0,2] + sel_btn_pos_tbl[0,1]/2,
										(328+24 ),
										9
										 );
					}
					else
					{
						drawString_sub( app,
										e_ask_str[1-i],
										8 + sel_btn_pos_tbl[0,0]+(1-i)*sel_btn_pos_tbl[0,2] + sel_btn_pos_tbl[0,1]/2,
										(328+24 ),
										9
										 );
					}

					sys_key_req(
						14 + i,
						8 + sel_btn_pos_tbl[0,0]+(1-i)*sel_btn_pos_tbl[0,2],
						328,
						sel_btn_pos_tbl[0,1],
						70,
						1,2 );
				}

				// Input is read only while the flag is not 5, so no new choice can start during
				// the transition effect.
				if( app.game_end_flg != 5 )
				{
					if( (app.joyTrg & 3<<14 ) != 0 )
					{
						i = get_sc_key_idx(app.joyTrg & 3<<14);
						// A press on the other button only moves the cursor when touch_mode is 0:
						// it plays the move sound and sets key_work so the same press does not
						// also confirm. With touch_mode nonzero, one press both moves and
						// confirms.
						if( app.end_idx != i )
						{
							app.end_idx = (byte)i;
							icade_key_csr_set( app.end_idx );
							if (touch_mode==0) {
								snd_req_sub( app, KEY_DIR_7 , 1 );
								key_work = 1;
							}
						}
						if( app.end_idx == i && key_work == 0 )
						{
							snd_req_sub( app, KEY_DIR_8 , 1 );
							// Button 0 confirms. In battle, btl_shouhi_agp_num is first added back
							// into kakin_hensu, saved and shown, then zeroed so the refund happens
							// once.
							if( i == 0 )
							{
								if( app.battle_flg )
								{
									if( app.btl_shouhi_agp_num != 0 )
									{
										//本当はサーバーに伝えるべきであるが、ロジック継ぎ合わせのため、この時点で足してしまう
										sint_add( app, app.kakin_hensu, 0, app.btl_shouhi_agp_num );
										data_idx_save_short( app, app.kakin_hensu, 6, 0, app.kakin_hensu.Length );
										kakin_point_update( app );
									   app.btl_shouhi_agp_num = 0;
									}
									// The loop reuses i after the choice has already been made. It
									// resets transform objects for party members flagged with bit
									// 65536, limited to the first sys_save[KEY_DIR_29].
									for( i=0 ; i<app.btl_ply_max ; i++ )
									{
										if( i < app.sys_save[KEY_DIR_29] && ( app.btl_chr_flg3[i] & 65536 ) != 0 )
										{
											cha_btl_trans_obj_reset( app , app.scr_hensu[269+i] );
											cha_btl_trans_obj_set( app, app.scr_hensu[269+i], 0 );
										}
									}
								}
								// From phases 5, 6 and 7 the application quits. Elsewhere effect
								// 14 starts and the flag becomes 5, so later frames run the effect
								// branch.
								if( app.gamPha == 7 || app.gamPha == 5 || app.gamPha == 6 )
								{
									Application.Quit();
								}
								else
								{
									efe_set( app , 14 , 5 , 0 , 0 , 0 );
									app.game_end_flg = 5;
								}
							}
							else
							{
								// Cancel sets the flag to 4. In phase 7 the key work and the menu
								// cursor are also restored.
								app.game_end_flg = 4;
								if( app.gamPha == 7 )
								{
									sys_key_work_init();
									check_dem_key_csr_pos_set( app.selNum, -1 );
								}
							}
						}
					}
				}
				else
				{
					// The effect advances every frame. Bit 128 of efe_draw_flg marks its end,
					// which clears the screen, closes any open menu, sets phase 5 and flag 4, and
					// resets the effect flags.
					disp_efe_ctrl( app );
					if( ( app.efe_draw_flg & 128 ) != 0 )
					{
						__setColor(app, 0);
						_fillRect( 0 , 0 , 960 , 640 );
						if( app.mnuFlg != 0 )
						{
							menu_work_init();
						}
						app.gamPha = 5;
						app.game_end_flg = 4;
						app.efe_draw_flg = 0;
					}
					else
					{
						efe_draw( app );
					}
				}
			}
			else
			{
				gameLibWork.game_end_flg = 3;
			}
		}
	}

	//描画オフセットセット
	void set_draw_pofs( float _pofs )
	{
		draw_pofs = _pofs;

	}

	/// <summary>
	/// Clears 960x640, then draws sys_tex_font[14] scaled to 1136x768 at (-88,-64), overhanging
	/// each side by 88 and 64 (960 + 2·88 = 1136, 640 + 2·64 = 768). Clipping is off only for this
	/// call, so the overhang is not cut.
	/// </summary>
	public void init_start_draw()
	{
		__setColor(gameLibWork, 0);
		_fillRect(0, 0, 960, 640);

		clip_enable_flg = false;
		SprReqSubF(shared_data.sys_tex_font[14], -(88), -(64), -1, -1, -1, -1,
			0, 0, (1136f) / Iget_image_width(shared_data.sys_tex_font[14]), (768f) / Iget_image_height(shared_data.sys_tex_font[14]), 0, -1, 0, 100, 100);
		clip_enable_flg = true;
	}


	public void init_start_end()
	{
		// Releases the image that init_start_draw uses, marks it empty and requests resource
		// unloading.
		deleteTexture2(shared_data.sys_tex_font[14]);
		shared_data.sys_tex_font[14] = -1;
		GSYS.res_unload_req_flg = 1;   //リソース解放リクエスト
	}


	//動画再生
	public void play_movie( string fname )
	{
		// mv_req_flg is raised before playback. mv_nexus_flg chooses Fill, which stretches, over
		// AspectFill, which keeps the aspect ratio. Any input cancels the movie.
		Glb.Wk.mv_req_flg = 1;
		if (Glb.Wk.mv_nexus_flg == 0)
		{
			Handheld.PlayFullScreenMovie(fname, Color.black, FullScreenMovieControlMode.CancelOnInput, FullScreenMovieScalingMode.AspectFill);
		}
		else 
		{
			Handheld.PlayFullScreenMovie(fname, Color.black, FullScreenMovieControlMode.CancelOnInput, FullScreenMovieScalingMode.Fill);
		}
	}

	//****************************************************************************
	// GameLib　スクリーンキャプチャ
	//****************************************************************************
	public void screen_capture()
	{
		// Copies the current render target at camera pixel size into a new ARGB32 texture without
		// mipmaps. Apply uploads it, and it is kept in tex_tbl[197], outside FontReq's range.
		Texture2D tex2d = new Texture2D( (int)camera.pixelWidth , (int)camera.pixelHeight , TextureFormat.ARGB32 , false );
		tex2d.ReadPixels( new Rect( 0 , 0 , camera.pixelWidth , camera.pixelHeight) , 0, 0 );
		tex2d.Apply();

		tex_tbl[197] = tex2d;

	}

	//****************************************************************************
	// GameLib　キャプチャ描画開始
	//****************************************************************************
	public void capture_draw_start()
	{
		// Gives gcam the whole viewport with one world unit per pixel: orthographic size is half
		// the pixel height, and the camera is centred at half width and height at z 5000.
		// capture_draw_end restores the normal view.
		gcam.GetComponent<Camera>().rect = new Rect( 0 , 0 , 1f , 1f );
		gcam.GetComponent<Camera>().orthographicSize = camera.pixelHeight/2f;
		gcam.transform.position = new Vector3( ((float)camera.pixelWidth)/2f , ((float)camera.pixelHeight)/2f , 5000f );
		setClip2( 0 , 0 , (int)camera.pixelWidth , (int)camera.pixelHeight  );
	}
	//****************************************************************************
	// GameLib　キャプチャ描画終了
	//****************************************************************************
	public void capture_draw_end()
	{
		// Restores the letterboxed view: a viewport of screen_width·view_scale by
		// screen_height·view_scale, centred in the camera and given as fractions. For a 1136x640
		// camera, a 960x640 screen and scale 1, x is 88 and y is 0, giving rect (88/1136, 0,
		// 960/1136, 1).
		float x,y,w,h;
		int ofs=0;
		req_flush( 1 );
		g2d_req_init(layer_zoom[cam_layer]);
		w = screen_width * view_scale;
		h = screen_height * view_scale;
		x = (camera.pixelWidth - w) / 2;
		y = (camera.pixelHeight - h) / 2;
		gcam.GetComponent<Camera>().rect = new Rect((x / camera.pixelWidth), (y / camera.pixelHeight), (w / camera.pixelWidth), (h / camera.pixelHeight));
		gcam.GetComponent<Camera>().orthographicSize = screen_height/2;
		gcam.transform.position = new Vector3( (float)(screen_width/2) , (float)(screen_height/2) , 5000f );
		setClip( ofs , 0 , screen_width , screen_height );
	}
	//****************************************************************************
	// GameLib　スクリーンキャプチャ削除
	//****************************************************************************
	public void screen_capture_delete()
	{
		tex_tbl[197] = null;
	}

	void interstitial_req( GameLib app, int interstitial_type )
	{
		// Once interstitial_request_end_flg is set, later calls return at once until that flag is
		// cleared.
		if( interstitial_request_end_flg != 0 ) return;
		admob_show_interstitial_flg = 0;
		cb_show_interstitial_flg = 0;
		show_interstitial_end_flg = 0;
		interstitial_request_wait = 0;

		// A pending cancel clears the request and returns without setting the end flag, so a later
		// call can still run.
		if( interstitial_request_cancel_flg != 0 )
		{
			interstitial_request_flg = 0;
			interstitial_request_cancel_flg = 0;
			return;
		}

		// Goes on only if sys_save[72] or a pending request is set and ads are not disabled. The
		// kind stored in sys_save[73] is 0 unless interstitial_type is not -1. 0 arms the admob
		// flag and any other value the cb flag. The wait becomes 5 and sys_save is written out.
		if( app.sys_save[72] != 0 || interstitial_request_flg != 0 )
		{
			if( !ad_disable_chk() )
			{
				app.sys_save[73] = (sbyte)srnd_i( app , 2 );
				app.sys_save[73] = 0;//確かに２種ある　
				//動作が不安定に場合があるのでchartboost側のみで行ってみる。
				if( interstitial_type != -1 ) app.sys_save[73] = (sbyte)interstitial_type;

				if( app.sys_save[73] == 0 )
				{
					admob_show_interstitial_flg = 1;
				}
				else
				{
					cb_show_interstitial_flg = 1;
				}
				interstitial_request_wait = 5;
				data_idx_save( app , app.sys_save, 0, 0, gameSystem.SYS_KEY_BUTTON_ON );
			}
		}


		// These run whether or not an ad was armed.
		interstitial_request_flg = 0;
		interstitial_request_end_flg = 1;
	}

	int get_unlock_ad_koukoku()
	{
		GameLib app = gameLibWork;
		// The buffer starts zeroed, so a record that leaves it untouched reads as 0. Any nonzero
		// first byte returns 1.
		sbyte[] buff = new sbyte[4];
		for (int i = 0; i < 4; i++)
		{
			buff[i] = 0;
		}

		getRecordName(app, "ADUNLOCK", buff, 4);

		if (buff[0] != 0)
		{
			return 1;
		}

		return 0;
	}

	void set_unlock_ad_koukoku( int num )
	{
		GameLib app = gameLibWork;
		sbyte[] buff = new sbyte[4];
		for (int i = 0; i < 4; i++)
		{
			buff[i] = 0;
		}
		// The value is truncated to sbyte, so 256 would store 0.
		buff[0] = (sbyte)num; 
		setRecordName(app, "ADUNLOCK", buff, 4);
	}

	bool ad_disable_chk()
	{
		// -1 means the record has not been read yet, so it is read once and cached. While
		// unlocked, every call pushes 99999 to user_priritec_point_update.
		if (unlock_ad_koukoku == -1)
		{
			unlock_ad_koukoku = get_unlock_ad_koukoku();
		}

		if (unlock_ad_koukoku == 1)
		{
			Binding.user_priritec_point_update(99999);
		}


		//広告解除勇者お数料金を選択時に解除
		if (unlock_ad_koukoku == 1) return true;
		bool rt;
		// If ads are not unlocked, they are disabled when ad_kakin_flg is set or when Binding
		// reports the item purchased.
		if (ad_kakin_flg)
		{
			rt = true;
		}
		else
		{
			rt = Binding.priritec_buy_item_chk("kemcoit00860005f");
		}

		return rt;
	}

	void ad_banner_show(GameLib app)
	{
		// With ads on, the inner path acts only when every condition holds and then returns. Any
		// failed condition falls through to HideBanner, so the banner is hidden on each such
		// frame. With ads off, nothing is called.
		if( app.sys_save[72] != 0 && !ad_disable_chk() )
		{
			if (app.gamPha == KEY_DIR_SC_DN && !Scr_lock_chk(app) && app.scr_msg_wait == 0)
			{
				//バトルのみ
				if (app.mnuFlg == 0 || app.mnuFlg == KEY_DIR_18)
				{
					if (app.show_chr_sel == 0 && app.dialogFlg == 0 && app.game_end_flg == 0 && app.heal_auto_pha == 0)
					{
						if( app.efe_draw_flg == 0 || ( app.efe_draw_flg & 128 ) != 0 )
						{
							if( app.scr_hensu[301] == 0 && ad_banner_request_cancel == 0 )
							{
								// A pending request, stored as position + 1, is sent once and
								// cleared, and its position is kept for re-requests. Otherwise the
								// banner is shown unless its status is 2. At status 2 it is
								// requested again only when a fresh network check passes.
								if( ad_banner_request_flg != 0 )
								{
									ad_banner_request_dat = ad_banner_request_flg - 1;
									ChartboostMain.GetInstance().RequestBanner( ad_banner_request_dat );
									ad_banner_request_flg = 0;
								}
								else if (ChartboostMain.GetInstance().get_ad_banner_stat() != 2)
								{
									ChartboostMain.GetInstance().ShowBanner();
								}
								else if (network_act_chk(0))
								{
									ChartboostMain.GetInstance().RequestBanner( ad_banner_request_dat );
								}
								return;
							}
						}
					}

				}
			}
			 ChartboostMain.GetInstance().HideBanner();

		}
	}

	void ad_banner_request(GameLib app, int pos)
	{
		// Zero means no request, so position 0 is stored as 1. With ads disabled, any pending
		// request is dropped.
		ad_banner_request_flg = 0;
		if( app.sys_save[72] != 0 && !ad_disable_chk() )
		{
			ad_banner_request_flg = pos + 1;
		}
	}

	void ad_banner_hide(GameLib app)
	{
		ChartboostMain.GetInstance().HideBanner();
	}

	int crack_chk()
	{
		// Like jump_web_page2 and otoiawase_req, this places the Binding call between
		// priritec_plugin_reset and priritec_plugin_end.
		int rt = 0;
		Binding.priritec_plugin_reset();
		rt = Binding.crack_chk();
		Binding.priritec_plugin_end();

	   return rt;
	}

	int xplay_chk()
	{
		int rt = 0;
		rt = Binding.xplay_chk();

	   return rt;
	}

	int xplay_key_chk()
	{
		int rt = 0;
		rt = Binding.xplay_key_chk();

	   return rt;
	}

	//network check
	bool network_act_chk (int mode) {
		// Mode 0 queries the network and caches the result. Other modes return the last cached
		// value.
		if (mode==0)
			network_act = Binding.netWorkCheck();
		return network_act;
	}

	int jump_web_page2(string url, string err_url)
	{
		int rt = -1;
		Binding.priritec_plugin_reset();
		rt = Binding.jump_web_page2(url, err_url);
		Binding.priritec_plugin_end();

		return rt;
	}


	void otoiawase_req()
	{
		Binding.priritec_plugin_reset();
		Binding.otoiawase_req("YOUR_APP_ID");
		Binding.priritec_plugin_end();
	}

	void news_window_init()
	{
		news_flg = 0;
	}

	void news_window_ctrl()
	{
		// Opens the news view once, at view_x + 4 and 100 pixels above the camera's bottom. The
		// plugin reset here stays open until news_window_release ends it, and draw_end_dialog
		// calls that release when it opens.
		if( news_flg == 0 )
		{
			int xx = (int)(view_x + 4);
			int yy = (int)(camera.pixelHeight - 100f);
			news_flg = 1;
			Binding.priritec_plugin_reset();
			Binding.news_req( xx, yy );
		}
	}

	void news_window_release()
	{
		if( news_flg != 0 )
		{
			Binding.news_release();
			Binding.priritec_plugin_end();
			news_flg = 0;
		}
	}

	int web_view_ctrl(GameLib app)
	{
		int rt = 0;
		// Phase 1 checks the network and either opens the view with the stored URL and margins
		// (phase 2) or shows an error (phase 3). In phases 2 and 3 SOFT1 closes the view and
		// returns 1, the only nonzero result. Other phases return 0. Page or arrow keys scroll the
		// view.
		switch(web_view_ctrl_pha)
		{
			case 1:
				if( network_act_chk(0) )
				{
					GSYS.webViewReq( web_view_url, web_view_ml, web_view_mt, web_view_mr, web_view_md );
					web_view_ctrl_pha = 2;
				}
				else
				{
					web_view_ctrl_pha = 3;
				}
			break;

			case 2:
				//判定
				if((app.joyTrg & gameSystem._KEY_DIR_SOFT1) != 0 )
				{
					GSYS.webViewExit();
					rt = 1;
					web_view_ctrl_pha = 0;
				}
				else if( Input.GetKeyDown(KeyCode.PageUp) || Input.GetKeyDown(KeyCode.UpArrow) )
				{
					GSYS.webViewPageUp();
				}
				else if( Input.GetKeyDown(KeyCode.PageDown) || Input.GetKeyDown(KeyCode.DownArrow) )
				{
					GSYS.webViewPageDown();
				}
			break;

			case 3:
				//ネットエラー
				if((app.joyTrg & gameSystem._KEY_DIR_SOFT1) != 0 )
				{
					GSYS.webViewExit();
					rt = 1;
					web_view_ctrl_pha = 0;
				}

			break;

		}


		return rt;
	}

	void web_view_ctrl_draw(GameLib app)
	{
		// The dark translucent backing extends 10 pixels beyond the stored window on each side.
		// Only phase 3 adds a white panel with the message, placed 12 pixels above the window's
		// vertical centre.
		int x, y, w, h;
		int ml = 10;
		w = web_view_window_w + ml * 2;
		h = web_view_window_h + ml * 2;
		x = web_view_window_x - ml;
		y = web_view_window_y - ml;

		fillRectRGB(x, y, w, h, unchecked((int)0x99000000), 0, 1);

		switch(web_view_ctrl_pha)
		{
		case 3:
			ml = 12;
			w = web_view_window_w;
			h = web_view_window_h;
			x = web_view_window_x;
			y = web_view_window_y;

			__setColor(app, 0x00ffffff);
			fillRect(x, y, w, h);

			__setColor(app, 0);
			if(japan)
			{
				drawStringCenter( "通信できませんでした。通信状況をご確認ください。", 960/2, y+h/2-ml );
			}
			else
			{
				drawStringCenter( "Could not transmit. Please check reception.", 960/2, y+h/2-ml );
			}
			break;
		}
	}

}
