using System;
using UnityEngine;

public partial class gameSystem
{
	/// <summary>
	/// Converts a map-space position into a minimap pixel position and sets mini_map_obj_act to 1
	/// only when the position is nonzero, scr_flg[KEY_DIR_23] is nonzero and mapNum has a row in
	/// mini_map_png_data_tbl. mini_map_pos_draw reads the result later.
	/// </summary>
	private void mini_map_obj_pos_set(gameSystem.GameLib app, int mapNum, int mx, int my)
	{
		// Cleared first, so a marker from an earlier call is not drawn when any of the checks
		// below fails.
		app.mini_map_obj_act = 0;
		if (mx != 0 || my != 0)
		{
			if (app.scr_flg[gameSystem.KEY_DIR_23] != 0)
			{
				// The table ends at a row whose first column is -1. The first row whose first
				// column matches mapNum wins.
				for (int i = 0; gameSystem.mini_map_png_data_tbl[i][0] != -1; i++)
				{
					if (gameSystem.mini_map_png_data_tbl[i][0] == mapNum)
					{
						int mapW = app.map_size_x * 60;
						int mapH = app.map_size_y * 60;
						// mx and my count 60-pixel cells, and the map spans map_size*60 pixels.
						// Example: map_size_x 20 gives mapW 1200, and a size entry of 120 with mx
						// 10 gives ofsX = 10*60*120/1200 = 60. Integer division truncates.
						int ofsX = mx * 60 * gameSystem.mini_map_png_size_tbl[gameSystem.mini_map_png_data_tbl[i][1]] / mapW;
						int ofsY = my * 60 * gameSystem.mini_map_png_size_tbl[gameSystem.mini_map_png_data_tbl[i][1]] / mapH;
						app.mini_map_obj_px = (short)(gameSystem.mini_map_png_data_tbl[i][2] + ofsX);
						app.mini_map_obj_py = (short)(gameSystem.mini_map_png_data_tbl[i][3] + ofsY);
						app.mini_map_obj_act = 1;
						break;
					}
				}
			}
		}
	}

	/// <summary>
	/// Draws the blinking marker for character v2_scr_chr at its position scaled onto the minimap.
	/// It then draws the object marker set by mini_map_obj_pos_set, using the same marker size.
	/// </summary>
	private void mini_map_pos_draw(gameSystem.GameLib app, int wx, int wy)
	{
		// fill_tex_no is shared state. It is set to -1 for the marker fill and restored at the
		// end.
		int texNo = shared_data.fill_tex_no;
		int mapW = app.map_size_x * 60;
		int mapH = app.map_size_y * 60;
		int ofsX = app.gchr_x[app.v2_scr_chr] * app.mini_map_png_siz / mapW;
		int ofsY = app.gchr_y[app.v2_scr_chr] * app.mini_map_png_siz / mapH;
		int px = wx + ofsX + app.mini_map_png_px;
		int py = wy + ofsY + app.mini_map_png_py;
		// Bit 2 of sysTim changes every 4 ticks, so the marker alternates between the two colours
		// with an 8-tick period.
		if ((app.sysTim >> 2 & 1) != 0)
		{
			shared_data.fill_tex_no = -1;
			this.__setColor(app, 16718311);
		}
		else
		{
			this.__setColor(app, 0);
			shared_data.fill_tex_no = -1;
		}
		// One 60-pixel map cell scaled to minimap size, kept to at least 8 pixels and still
		// centred. Example: mapW 2400 and siz 160 give size 4, so pad is 2, the corner moves
		// up-left by 2 and size becomes 8.
		int size = 60 * app.mini_map_png_siz / mapW;
		if (size < 8)
		{
			int pad = (8 - size) / 2;
			px -= pad;
			py -= pad;
			size = 8;
		}
		this._fillRect(px, py, size, size);
		this.__setColor(app, 0);
		shared_data.fill_tex_no = texNo;
		if (app.mini_map_obj_act != 0)
		{
			px = wx + app.mini_map_obj_px;
			py = wy + app.mini_map_obj_py;
			this.mini_map_obj_pos_draw(app, px, py, size);
		}
	}

	/// <summary>
	/// Draws three nested squares, each inset by step on every side. The colours come from one row
	/// of colorTbl.
	/// </summary>
	private void mini_map_obj_pos_draw(gameSystem.GameLib app, int wx, int wy, int ww)
	{
		int[][] colorTbl = new int[][]
		{
			new int[]
			{
				16711680,
				16777215,
				16744833
			},
			new int[]
			{
				16744833,
				16744833,
				16777215
			},
			new int[]
			{
				16777215,
				16711680,
				16744833
			},
			new int[]
			{
				16744833,
				16744833,
				16711680
			}
		};
		int blinkTim = app.sysTim >> 2;
		// The row changes every 4 ticks, so the colour pattern repeats every 16 ticks.
		int colorIdx = blinkTim % 4;
		// The inset is one sixth of the width, at least 1. Example: ww 30 gives step 5 and squares
		// of 30, 20 and 10. ww 8 gives step 1 and squares of 8, 6 and 4.
		int step = ww / 3 / 2;
		if (step <= 0)
		{
			step = 1;
		}
		this.__setColor(app, colorTbl[colorIdx][0]);
		this._fillRect(wx, wy, ww, ww);
		for (int i = 0; i < 2; i++)
		{
			wx += step;
			wy += step;
			ww -= step * 2;
			// Keeps the inner squares at least 1 pixel wide when ww is too small for two insets.
			if (ww <= 0)
			{
				ww = 1;
			}
			this.__setColor(app, colorTbl[colorIdx][i + 1]);
			this._fillRect(wx, wy, ww, ww);
		}
	}

	/// <summary>
	/// Draws rectangular rings outward around the given rectangle, one ring per frameTbl row of
	/// {thickness, colour}. A row starting with -1 ends the table.
	/// </summary>
	private void mini_map_waku_draw(gameSystem.GameLib app, int x, int y, int w, int h)
	{
		int[][] frameTbl = new int[][]
		{
			new int[]
			{
				2,
				8421504
			},
			new int[]
			{
				2,
				16777215
			},
			new int[]
			{
				-1
			}
		};
		// Each ring first grows the rectangle by its thickness on every side, so the second ring
		// sits outside the first. Example: x 10 and w 100 become 8 and 104, then 6 and 108.
		for (int i = 0; frameTbl[i][0] != -1; i++)
		{
			int thick = frameTbl[i][0];
			x -= thick;
			y -= thick;
			w += thick * 2;
			h += thick * 2;
			this.__setColor(app, frameTbl[i][1]);
			this._fillRect(x, y, w, thick);
			this._fillRect(x, y, thick, h);
			this._fillRect(x, y + h - thick, w, thick);
			this._fillRect(x + w - thick, y, thick, h);
		}
	}

	private void scr_go_pause_init(gameSystem.GameLib app)
	{
		this.scr_go_pause_req(app, 0);
	}

	/// <summary>
	/// Mode 2 only raises the kill flag and keeps the current mode. Any other value becomes the
	/// mode and clears the flag.
	/// </summary>
	private void scr_go_pause_req(gameSystem.GameLib app, int mode)
	{
		if (mode == 2)
		{
			app.scr_go_pause_kill = 1;
		}
		else
		{
			app.scr_go_pause_mode = (short)mode;
			app.scr_go_pause_kill = 0;
		}
	}

	/// <summary>
	/// Only mode 1 does any work on each call. Other modes are idle.
	/// </summary>
	private void scr_go_pause_ctrl(gameSystem.GameLib app)
	{
		short mode = app.scr_go_pause_mode;
		if (mode == 1)
		{
			this.scr_go_pause_shop_exec(app);
		}
	}

	/// <summary>
	/// A kill request clears the shop selection in scr_hensu[303], returns to mode 0 and clears
	/// both key-change flags. Otherwise the shop runs with the current selection, and the mode
	/// resets once scr_hensu[303] reads 0 after the call.
	/// </summary>
	private void scr_go_pause_shop_exec(gameSystem.GameLib app)
	{
		if (app.scr_go_pause_kill != 0)
		{
			app.scr_hensu[303] = 0;
			this.scr_go_pause_init(app);
			app.chg_key_flg = (app.chg_key_flgw = 0L);
		}
		else
		{
			app.sftKeyChg = 3;
			this.select_shop_item(app, (int)app.scr_hensu[303]);
			if (app.scr_hensu[303] == 0)
			{
				this.scr_go_pause_init(app);
			}
		}
	}

	/// <summary>
	/// Looks up the floor number and name index for mapNum, plus any special rule that
	/// map_floor_num_sp_get applies later.
	/// </summary>
	private void map_floor_num_get(gameSystem.GameLib app, int mapNum)
	{
		// The low 2 bits choose the floor column and bits 2–7 choose the table row. Example:
		// mapNum 78 gives column 2 and row 19. Column 9 of the row holds the name index.
		int floorIdx = mapNum & 3;
		int mapIdx = mapNum >> 2 & 63;
		app.map_floor_num_flo = gameSystem.map_floor_num_tbl[mapIdx][floorIdx];
		app.map_floor_num_nam = gameSystem.map_floor_num_tbl[mapIdx][9];
		app.map_floor_num_typ = 0;
		app.map_floor_num_idx = 0;
		// The special table ends at a row whose first column is -1. Maps with no row keep type 0,
		// which map_floor_num_sp_get ignores.
		for (int i = 0; gameSystem.map_floor_num_sp_tbl[i][0] != -1; i++)
		{
			if (gameSystem.map_floor_num_sp_tbl[i][0] == mapNum)
			{
				app.map_floor_num_typ = gameSystem.map_floor_num_sp_tbl[i][1];
				app.map_floor_num_idx = gameSystem.map_floor_num_sp_tbl[i][2];
				break;
			}
		}
	}

	/// <summary>
	/// For a special map, replaces the floor and name with one row of map_floor_num_sp_data. The
	/// row is chosen by scr_stop_idx (type 1) or by the player's height in its facing direction
	/// (type 2).
	/// </summary>
	private void map_floor_num_sp_get(gameSystem.GameLib app)
	{
		int typ = (int)app.map_floor_num_typ;
		int dataIdx = (int)app.map_floor_num_idx;
		int sel = -1;
		int count = 0;
		if (typ != 0 && dataIdx >= 0)
		{
			count = 0;
			// Counts the rows before the row whose first column is 99. That count bounds sel
			// below, so a selector out of range leaves the values from map_floor_num_get.
			while (gameSystem.map_floor_num_sp_data[dataIdx][count][0] != 99)
			{
				count++;
			}
		}
		switch (typ)
		{
		case 1:
			sel = (int)app.scr_stop_idx;
			break;
		case 2:
			// Only the low 2 bits of gchr_muki index the four height entries of the player.
			sel = (int)app.gchr_height[(int)app.plyIdx][(int)(app.gchr_muki[(int)app.plyIdx] & 3)];
			break;
		}
		if (sel >= 0 && sel < count)
		{
			app.map_floor_num_flo = gameSystem.map_floor_num_sp_data[dataIdx][sel][0];
			app.map_floor_num_nam = gameSystem.map_floor_num_sp_data[dataIdx][sel][1];
		}
	}

	/// <summary>
	/// Draws the map name and floor in a box centred at the top of the screen. Nothing is drawn for
	/// floor 0, for message wait 3, while Scr_lock_chk holds, or while scr_flg[KEY_DIR_1] is set.
	/// </summary>
	private void map_floor_num_draw(gameSystem.GameLib app)
	{
		int id = 1;
		if (app.map_floor_num_flo == 0 || app.scr_msg_wait == 3 || this.Scr_lock_chk(app) || app.scr_flg[gameSystem.KEY_DIR_1] != 0)
		{
			id = 0;
		}
		if (id > 0)
		{
			int floor = app.map_floor_num_flo;
			int nameIdx = app.map_floor_num_nam;
			string text;
			if (gameSystem.japan)
			{
				text = gameSystem.map_str[nameIdx];
			}
			else
			{
				text = gameSystem.eng_map_str[nameIdx];
			}
			// Positive floors read like " : 3F". Negative floors are negated and prefixed with B,
			// so -2 becomes " : B2F".
			if (floor > 0)
			{
				text = string.Concat(new object[]
				{
					text,
					" : ",
					floor,
					"F"
				});
			}
			else
			{
				floor *= -1;
				text = string.Concat(new object[]
				{
					text,
					" : B",
					floor,
					"F"
				});
			}
			// Clears the shared 2D offsets before the draw calls below. They are not restored
			// here.
			shared_data.sys_2d_ofs_x = 0;
			shared_data.sys_2d_ofs_y = 0;
			int width = this.get_str_width(text) + gameSystem.KEY_DIR_18;
			int height = gameSystem.KEY_DIR_26;
			int px = (screen_width - width) / 2;
			int py = app.cock_draw_alpha - 100;
			// Stores the bottom edge of the box for other code to read.
			gameSystem.map_name_pos_y = py + height;
			this.fillRectRGB(px, py, width, height, -2145378272, -1, 1);
			int srcX = 0;
			int srcY = 0;
			int srcW = 160;
			int srcH = gameSystem.KEY_DIR_ANA_ALL;
			// Draws a 160-pixel-wide strip from font texture 2, centred on the left edge of the
			// box.
			this.SprReqSub(shared_data.sys_tex_font[2], px - srcW / 2, py, srcX / 1, srcY / 1, srcW / 1, srcH / 1, 0, 0, 100, 100, 0, -1, 0, 100, 100);
			// The right cap uses the next strip down in the texture and is centred on the right
			// edge of the box.
			srcY = srcH;
			this.SprReqSub(shared_data.sys_tex_font[2], px + width - srcW / 2, py, srcX / 1, srcY / 1, srcW / 1, srcH / 1, 0, 0, 100, 100, 0, -1, 0, 100, 100);
			this.__setColor(app, 16777215);
			this.drawString_sub(app, text, px + width / 2, py + 4, 1);
		}
	}

	/// <summary>
	/// Records mapNum in scr_hensu[1441] only while scr_flg[1660] is 0 and mapNum appears in
	/// home_map_pos_tbl.
	/// </summary>
	private void home_map_set(gameSystem.GameLib app, int mapNum)
	{
		if (app.scr_flg[1660] == 0 && this.home_map_idx_get(app, mapNum) != -1)
		{
			app.scr_hensu[1441] = (short)mapNum;
		}
	}

	/// <summary>
	/// Linear search until a first column of -1. Returns the first matching row, or -1.
	/// </summary>
	private int home_map_idx_get(gameSystem.GameLib app, int mapNum)
	{
		int result = -1;
		int idx = 0;
		while (gameSystem.home_map_pos_tbl[idx][0] != -1)
		{
			int mapNo = gameSystem.home_map_pos_tbl[idx][0];
			if (mapNo == mapNum)
			{
				result = idx;
				break;
			}
			idx++;
		}
		return result;
	}

	/// <summary>
	/// Allocates the inner arrays of several jagged buffers. It must run before anything indexes
	/// them, and it needs the outer arrays to already exist at least as long as these loop bounds.
	/// </summary>
	private void gctrl_mem_init(gameSystem.GameLib app)
	{
		int i = 0;
		while (i < 180)
		{
			app.gchr_height[i] = new sbyte[4];
			i++;
		}
		i = 0;
		while (i < gameSystem.KEY_DIR_SC_UP)
		{
			app.ply_pos_buf[i] = new short[2];
			i++;
		}
		i = 0;
		while (i < gameSystem.SYS_KEY_BUTTON_ON)
		{
			app.map_data[i] = new int[gameSystem.SYS_KEY_BUTTON_ON];
			app.map_data_put[i] = new int[gameSystem.SYS_KEY_BUTTON_ON];
			app.map_atr_cnt[i] = new sbyte[gameSystem.SYS_KEY_BUTTON_ON];
			app.map_dat_height[i] = new sbyte[gameSystem.SYS_KEY_BUTTON_ON];
			i++;
		}
		i = 0;
		while (i < 8)
		{
			gameSystem.spc_key_buff[i] = new long[6];
			i++;
		}
		i = 0;
		while (i < 2)
		{
			app.hako_nose_chr[i] = new sbyte[9];
			i++;
		}
	}

	/// <summary>
	/// Reads up to 524288 bytes into the shared any_buff. The cache keeps a reference to that same
	/// array, so later writes to any_buff change the cached data.
	/// </summary>
	private int file_cash_set(string fname)
	{
		sbyte[] buff = Glb.Wk.game_system.gameLibWork.any_buff;
		int size = this.file_read(fname, buff, 0, 524288);
		int fidx = -1;
		// Only slot 0 exists. A read returning 0 or less leaves the cache untouched and returns
		// -1.
		if (size > 0)
		{
			fidx = 0;
			gameSystem.file_cash_buff = buff;
			gameSystem.file_cash_buff_size[fidx] = size;
		}
		return fidx;
	}

	/// <summary>
	/// fidx is ignored. There is a single buffer.
	/// </summary>
	private sbyte[] file_cash_buff_get(int fidx)
	{
		sbyte[] result = gameSystem.file_cash_buff;
		return result;
	}

	private int file_cash_size_get(int fidx)
	{
		return gameSystem.file_cash_buff_size[fidx];
	}

	/// <summary>
	/// Returns the tile pattern at pixel (x, y) on layer 0 or the extra layer, replaced by an
	/// animation frame when the current map's animation table lists it. Cells outside the scroll
	/// bounds give 0.
	/// </summary>
	private int map_ptn_no_get(gameSystem.GameLib app, int x, int y, int layer)
	{
		// 9999 means the current map has no animation table for this layer.
		int aniIdx = 9999;
		int minX = app.scr_min_x / 60;
		int maxX = app.scr_max_x / 60;
		int minY = app.scr_min_y / 60;
		int maxY = app.scr_max_y / 60;
		int pngIdx = this.gctrl_map_png_idx_get(app);
		if (pngIdx >= 0 && pngIdx < gameSystem.map_ani_ofs_tbl.Length && gameSystem.map_ani_ofs_tbl[pngIdx][layer][0][0] != -1)
		{
			aniIdx = pngIdx;
		}
		int cx = x / 60;
		int cy = y / 60;
		int ptn;
		if (cy >= minY && cy < maxY && cx >= minX && cx < maxX)
		{
			int cell;
			if (layer == 0)
			{
				// Layer 0 uses the low 16 bits of map_data_put. Other layers use the low 8 bits of
				// map_ex_data, but -1 is kept as is.
				cell = (int)(app.map_data_put[cx][cy] & 65535);
			}
			else
			{
				cell = app.map_ex_data[cx][cy];
				if (cell != -1)
				{
					cell &= 255;
				}
			}
			ptn = cell;
		}
		else
		{
			ptn = 0;
		}
		if (aniIdx != 9999)
		{
			for (int i = 0; i < gameSystem.map_ani_ofs_tbl[aniIdx][layer].Length; i++)
			{
				// Each animation row is {base, wait, alt1, alt2, ...}, so the frame count includes
				// the base.
				int frameNum = gameSystem.map_ani_ofs_tbl[aniIdx][layer][i].Length - 2 + 1;
				int basePtn = gameSystem.map_ani_ofs_tbl[aniIdx][layer][i][0];
				int wait = gameSystem.map_ani_ofs_tbl[aniIdx][layer][i][1];
				if (basePtn == ptn)
				{
					// Frame 0 keeps the base pattern, and frame k uses element k+1. Example: row
					// {40, 8, 41, 42} has 3 frames, and sysTim 20 gives 20/8 = 2, 2%3 = 2, so the
					// result is 42. sysTim 0–7 keeps 40.
					int frame = app.sysTim / wait % frameNum;
					if (frame != 0)
					{
						ptn = gameSystem.map_ani_ofs_tbl[aniIdx][layer][i][2 + frame - 1];
						break;
					}
				}
			}
		}
		return ptn;
	}

	/// <summary>
	/// Returns the group of map_png_name_tbl containing the second column of the current map's
	/// map_atr_file_table row (scr_hensu[299]), or -1.
	/// </summary>
	private int gctrl_map_png_idx_get(gameSystem.GameLib app)
	{
		int result = -1;
		for (int i = 0; i < gameSystem.map_png_name_tbl.Length; i++)
		{
			for (int j = 0; j < gameSystem.map_png_name_tbl[i].Length; j++)
			{
				if (gameSystem.map_atr_file_table[(int)app.scr_hensu[299]][1] == gameSystem.map_png_name_tbl[i][j])
				{
					result = i;
					// Setting i past the end together with the break leaves both loops, so the
					// first match wins.
					i = gameSystem.map_png_name_tbl.Length;
					break;
				}
			}
		}
		return result;
	}

	private void ship_btn_ctrl_init(gameSystem.GameLib app)
	{
		app.ship_btn_ctrl_typ = 0;
	}

	/// <summary>
	/// Chooses the ship button type. It is only active on map 0, and is cleared on any other map.
	/// </summary>
	private void ship_btn_ctrl(gameSystem.GameLib app, int tid)
	{
		if (app.scr_hensu[299] == 0)
		{
			// Only the low byte of scr_flg[KEY_DIR_23] is used as the ride state.
			int ride = app.scr_flg[gameSystem.KEY_DIR_23] & 255;
			app.ship_btn_ctrl_typ = 0;
			if (ride == 0)
			{
				// With no ride, a target drawn with image 104 gives type 2. Otherwise target 1
				// gives type 3.
				if (tid != -1 && (int)app.gchr_image_num[tid] == 104)
				{
					app.ship_btn_ctrl_typ = 2;
				}
				else if (tid == 1)
				{
					app.ship_btn_ctrl_typ = 3;
				}
			}
			else if (ride == 1)
			{
				if (this.ship_oriru_chk(app) != 0)
				{
					app.ship_btn_ctrl_typ = 1;
				}
			}
			else if (ride == 2)
			{
				if (tid != -1 && (int)app.gchr_image_num[tid] == 104)
				{
					app.ship_btn_ctrl_typ = 1;
				}
			}
		}
		else if (app.ship_btn_ctrl_typ != 0)
		{
			app.ship_btn_ctrl_typ = 0;
		}
	}

	/// <summary>
	/// Maps the ship button type and ride state to a select button kind. The default is 1 only when
	/// sys_save[KEY_DIR_14] &gt; 1 and sys_save[KEY_DIR_17] is 0.
	/// </summary>
	private int select_btn_typ_get(gameSystem.GameLib app)
	{
		int result = 0;
		if (app.sys_save[gameSystem.KEY_DIR_14] > 1 && app.sys_save[gameSystem.KEY_DIR_17] == 0)
		{
			result = 1;
		}
		int ride = app.scr_flg[gameSystem.KEY_DIR_23] & 255;
		// Ride 1 with type 1 gives 7, and ride 2 with type 1 gives 5. Any other ride gives 2 for
		// type 2 and 6 for type 3. Every other combination keeps 0 or 1.
		if (ride != 1)
		{
			if (ride != 2)
			{
				if ((int)app.ship_btn_ctrl_typ == 2)
				{
					result = 2;
				}
				else if ((int)app.ship_btn_ctrl_typ == 3)
				{
					result = 6;
				}
			}
			else if ((int)app.ship_btn_ctrl_typ == 1)
			{
				result = 5;
			}
		}
		else if ((int)app.ship_btn_ctrl_typ == 1)
		{
			result = 7;
		}
		return result;
	}

	/// <summary>
	/// Kind 1 draws a font-texture button whose texture switches while select is held. The ship
	/// kinds draw a pattern from ptnTbl, and the pressed state has no effect on them.
	/// </summary>
	private void select_btn_draw(gameSystem.GameLib app, int btnTyp, int wx, int wy, int alpha)
	{
		int pressed = 0;
		if (app.not_flip_cnt == 0 && (app.joy & gameSystem._KEY_DIR_SELECT) != 0L)
		{
			pressed = 1;
		}
		if (btnTyp == 1)
		{
			int tex;
			if (pressed != 0)
			{
				tex = shared_data.sys_tex_font[1];
			}
			else
			{
				tex = shared_data.sys_tex_font[0];
			}
			this.SprReqSub(tex, wx, wy, -1, -1, -1, -1, 0, 0, 100, 100, 0, -1, 0, alpha, 100);
		}
		else if (btnTyp != 0)
		{
			// Kinds 2 and 6 share pattern 351, and kinds 5 and 7 share 353. Kinds 3 and 4 map to
			// -1 and draw nothing.
			int[] ptnTbl = new int[]
			{
				-1,
				-1,
				351,
				-1,
				-1,
				353,
				351,
				353
			};
			int ptn = ptnTbl[btnTyp];
			if (ptn != -1)
			{
				this.draw_ptn_sub2(app, ptn, wx, wy, 100, 100, 0, alpha, 100, 0, 0, 0, 0, 0, 0);
			}
		}
	}

	/// <summary>
	/// Returns 0–11 for the first atrWlk threshold in the listed order that hit does not exceed and
	/// whose atrWlkCnt is positive. A group with a zero count is skipped, so the hit falls to the
	/// next one.
	/// </summary>
	public int map_hit_grp_chk(gameSystem.GameLib app, int hit)
	{
		// When hit is at or below atrWlk[KEY_DIR_8], or no pair matches, the result is -1.
		if (hit > (int)app.atrWlk[gameSystem.KEY_DIR_8])
		{
			if (hit <= (int)app.atrWlk[8] && (int)app.atrWlkCnt[8] > 0)
			{
				return 0;
			}
			if (hit <= (int)app.atrWlk[9] && (int)app.atrWlkCnt[9] > 0)
			{
				return 1;
			}
			if (hit <= (int)app.atrWlk[10] && (int)app.atrWlkCnt[10] > 0)
			{
				return 2;
			}
			if (hit <= (int)app.atrWlk[11] && (int)app.atrWlkCnt[11] > 0)
			{
				return 3;
			}
			if (hit <= (int)app.atrWlk[gameSystem.KEY_DIR_SC_UP] && (int)app.atrWlkCnt[gameSystem.KEY_DIR_SC_UP] > 0)
			{
				return 4;
			}
			if (hit <= (int)app.atrWlk[gameSystem.KEY_DIR_SC_DN] && (int)app.atrWlkCnt[gameSystem.KEY_DIR_SC_DN] > 0)
			{
				return 5;
			}
			if (hit <= (int)app.atrWlk[14] && (int)app.atrWlkCnt[14] > 0)
			{
				return 6;
			}
			if (hit <= (int)app.atrWlk[gameSystem.KEY_DIR_1] && (int)app.atrWlkCnt[gameSystem.KEY_DIR_1] > 0)
			{
				return 7;
			}
			if (hit <= (int)app.atrWlk[gameSystem.KEY_DIR_2] && (int)app.atrWlkCnt[gameSystem.KEY_DIR_2] > 0)
			{
				return 8;
			}
			if (hit <= (int)app.atrWlk[gameSystem.KEY_DIR_3] && (int)app.atrWlkCnt[gameSystem.KEY_DIR_3] > 0)
			{
				return 9;
			}
			if (hit <= (int)app.atrWlk[gameSystem.KEY_DIR_4] && (int)app.atrWlkCnt[gameSystem.KEY_DIR_4] > 0)
			{
				return 10;
			}
			if (hit <= (int)app.atrWlk[gameSystem.KEY_DIR_5] && (int)app.atrWlkCnt[gameSystem.KEY_DIR_5] > 0)
			{
				return 11;
			}
		}
		return -1;
	}

	/// <summary>
	/// scr_hensu[299] is the same map number that ship_btn_ctrl and gctrl_map_png_idx_get read.
	/// </summary>
	public int map_num_get(gameSystem.GameLib app)
	{
		return app.scr_hensu[299];
	}

	/// <summary>
	/// Returns the whole flag value. ship_btn_ctrl and select_btn_typ_get mask it to the low byte.
	/// </summary>
	public int get_ride_num(gameSystem.GameLib app)
	{
		return app.scr_flg[gameSystem.KEY_DIR_23];
	}

	/// <summary>
	/// Shifts the pending route positions when the screen moves by a full scroll extent. It then
	/// refreshes the next position from GSYS. This does nothing when sys_save[KEY_DIR_14] is 1 or
	/// there is no pending position (ply_next_pos_x is -1).
	/// </summary>
	public void route_search_loop(gameSystem.GameLib app, int flg, int norisiro)
	{
		if (app.sys_save[gameSystem.KEY_DIR_14] == 1)
		{
			return;
		}
		int scrX = 0;
		int scrY = 0;
		int moveX = 0;
		int moveY = 0;
		norisiro *= 2;
		// Bit 1 wins over bit 4 for x, and bit 2 wins over bit 8 for y. Example: flg 1, norisiro 3
		// and scr_max_x 1200 give a shift of -6 + 1200 = +1194.
		if ((flg & 1) != 0)
		{
			moveX = -norisiro;
			scrX = app.scr_max_x;
		}
		else if ((flg & 4) != 0)
		{
			moveX = norisiro;
			scrX = -app.scr_max_x;
		}
		if ((flg & 2) != 0)
		{
			moveY = -norisiro;
			scrY = app.scr_max_y;
		}
		else if ((flg & 8) != 0)
		{
			moveY = norisiro;
			scrY = -app.scr_max_y;
		}
		if ((int)app.ply_next_pos_x != -1)
		{
			app.ply_next_pos_x += (short)(moveX + scrX);
			app.ply_next_pos_y += (short)(moveY + scrY);
			app.ply_next_pos_start_x += (short)(moveX + scrX);
			app.ply_next_pos_start_y += (short)(moveY + scrY);
			// -1 marks an unused position, so these are shifted only when set.
			if ((int)app.ply_next_pos_disp_x != -1)
			{
				app.ply_next_pos_disp_x += (short)(moveX + scrX);
				app.ply_next_pos_disp_y += (short)(moveY + scrY);
			}
			if ((int)app.ply_next_pos_old_x != -1)
			{
				app.ply_next_pos_old_x += (short)(moveX + scrX);
				app.ply_next_pos_old_y += (short)(moveY + scrY);
			}
			if ((int)app.ply_next_hosei_x != -1)
			{
				app.ply_next_hosei_x += (short)(moveX + scrX);
				app.ply_next_hosei_y += (short)(moveY + scrY);
			}
			Pnt.Point2D pos = GSYS.next_map_posi_get((int)app.gchr_x[(int)app.plyIdx], (int)app.gchr_y[(int)app.plyIdx], (int)app.ply_next_pos_disp_x, (int)app.ply_next_pos_disp_y, (int)app.ply_next_talk_id);
			// A negative x from next_map_posi_get carries a position with both signs flipped. It
			// is restored, passed to ply_next_pos_set with -2, and the pending and display
			// positions are cleared.
			if (pos.x < 0)
			{
				pos.x *= -1;
				pos.y *= -1;
				app.ply_next_pos_x = -1;
				app.ply_next_pos_y = -1;
				this.ply_next_pos_set(app, pos.x, pos.y, -2);
				app.ply_next_pos_disp_x = -1;
				app.ply_next_pos_disp_y = -1;
			}
			else
			{
				pos = GSYS.next_map_posi_ctrl((int)app.gchr_x[(int)app.plyIdx], (int)app.gchr_y[(int)app.plyIdx]);
				int x = pos.x;
				int y = pos.y;
				app.ply_next_pos_x = (short)x;
				app.ply_next_pos_y = (short)y;
			}
		}
	}

	/// <summary>
	/// Allocates a three-slot row (ctrl, draw, ret) for each menu level. It must run before
	/// menu_work_init, add_menu or kill_menu, which index these rows.
	/// </summary>
	private void menu_init()
	{
		for (int i = 0; i < gameSystem.menu_func_tbl.Length; i++)
		{
			gameSystem.menu_func_tbl[i] = new gameSystem.Delegate[3];
		}
		gameSystem.delegate_idx = 0;
		gameSystem.menu_ret_snd_cancel_flg = 0;
		menu_ret_cancel_flg = 0;
		gameSystem.menu_ret_req_flg = 0;
	}

	/// <summary>
	/// Clears the slots without reallocating them and sets menu_init_flg.
	/// </summary>
	private void menu_work_init()
	{
		gameSystem.menu_init_flg = 1;
		for (int i = 0; i < gameSystem.menu_func_tbl.Length; i++)
		{
			gameSystem.menu_func_tbl[i][0] = null;
			gameSystem.menu_func_tbl[i][1] = null;
			gameSystem.menu_func_tbl[i][2] = null;
		}
		gameSystem.delegate_idx = 0;
		gameSystem.menu_ret_snd_cancel_flg = 0;
		menu_ret_cancel_flg = 0;
		gameSystem.menu_ret_req_flg = 0;
	}

	/// <summary>
	/// Pushes a menu onto the stack. The push is ignored when the stack is full or the top slot is
	/// already taken.
	/// </summary>
	private void add_menu(gameSystem.Delegate func_ctrl, gameSystem.Delegate func_draw, gameSystem.Delegate func_ret)
	{
		if (gameSystem.delegate_idx < gameSystem.menu_func_tbl.Length && gameSystem.menu_func_tbl[gameSystem.delegate_idx][0] == null)
		{
			gameSystem.menu_func_tbl[gameSystem.delegate_idx][0] = func_ctrl;
			gameSystem.menu_func_tbl[gameSystem.delegate_idx][1] = func_draw;
			gameSystem.menu_func_tbl[gameSystem.delegate_idx][2] = func_ret;
			gameSystem.delegate_idx++;
		}
	}

	/// <summary>
	/// Pops the top menu. It does nothing when the stack is empty.
	/// </summary>
	private void kill_menu()
	{
		if (gameSystem.delegate_idx > 0)
		{
			gameSystem.menu_func_tbl[gameSystem.delegate_idx - 1][0] = null;
			gameSystem.menu_func_tbl[gameSystem.delegate_idx - 1][1] = null;
			gameSystem.menu_func_tbl[gameSystem.delegate_idx - 1][2] = null;
			gameSystem.delegate_idx--;
		}
	}

	/// <summary>
	/// Calls handler idx of the top menu (0 ctrl, 1 draw, 2 ret). It does nothing when the stack is
	/// empty.
	/// </summary>
	private void menu_exec(gameSystem.GameLib app, int idx)
	{
		if (gameSystem.delegate_idx > 0)
		{
			gameSystem.menu_func_tbl[gameSystem.delegate_idx - 1][idx](app);
		}
	}

	private void kill_menu_all()
	{
		while (gameSystem.delegate_idx > 0)
		{
			this.kill_menu();
		}
	}

	/// <summary>
	/// Calls the top menu's return handler until the stack is empty. The loop only ends if each
	/// return handler removes its own entry. Afterwards it clears bit 16 of mnuFlg, requests a map
	/// redraw and resets the soft keys.
	/// </summary>
	private void kill_menu_ret_all(gameSystem.GameLib app)
	{
		while (gameSystem.delegate_idx > 0)
		{
			gameSystem.menu_func_tbl[gameSystem.delegate_idx - 1][2](app);
		}
		app.mnuFlg &= -17;
		app.map_rewrite_flg = 1;
		app.sftKeyChg = 0;
		app.sftKeyChg2 = 0;
	}

	/// <summary>
	/// Draws the difference from num2 as a magnitude: mode 1 when num is lower, mode 2 when it is
	/// higher. Example: 12 against 15 draws 3 in mode 1. When the two are equal, num itself is
	/// drawn in mode 0.
	/// </summary>
	private void para_num_draw(gameSystem.GameLib app, int num, int num2, int x, int y, int size)
	{
		int mode = 0;
		if (num - num2 < 0)
		{
			mode = 1;
			num = num2 - num;
		}
		else if (num - num2 > 0)
		{
			mode = 2;
			num -= num2;
		}
		this.draw_kazu_img(app, num, 1, x, y, mode, size);
	}

	/// <summary>
	/// Passes the magnitude of the difference to draw_kazu_str_sub. When the two are equal, num is
	/// passed unchanged.
	/// </summary>
	private void para_num_str_draw(gameSystem.GameLib app, int num, int num2, int x, int y, int size, int mode, int ofx)
	{
		int col = 16777215;
		if (num - num2 < 0)
		{
			col = 16711680;
			num = num2 - num;
		}
		else if (num - num2 > 0)
		{
			col = 255;
			num -= num2;
		}
		this.draw_kazu_str_sub(app, num, 1, x, y, size, mode, ofx);
	}

	/// <summary>
	/// Draws a character portrait with an optional two-part expression overlay. It returns early
	/// when the portrait image is not loaded.
	/// </summary>
	private void menu_bup_draw_sub(gameSystem.GameLib app, int x, int y, int chr, int mode, int hyoujyou, int gray_flg, int ofs_w, int sin)
	{
		int face1 = -1;
		int face2 = -1;
		int imgIdx = app.all_idx[(int)gameSystem.stat_bup_start_tbl[chr]];
		if (shared_data.all_img[imgIdx] == -1)
		{
			return;
		}
		// Brightness is 100, or KEY_DIR_ANA_ALL for gray_flg 1, or the icade value for 2 and
		// above. For 3, that value is further scaled by KEY_DIR_ANA_ALL/100.
		int col = 100;
		if (gray_flg == 1)
		{
			col = gameSystem.KEY_DIR_ANA_ALL;
		}
		else if (gray_flg >= 2)
		{
			col = this.icade_col_par_get();
			if (gray_flg == 3)
			{
				col = col * gameSystem.KEY_DIR_ANA_ALL / 100;
			}
		}
		int ptn = (int)gameSystem.stat_bup_start_tbl[chr];
		if (mode == 6)
		{
			ptn += gameSystem.KEY_DIR_SC_UP;
		}
		else if (mode == 5)
		{
			ptn += gameSystem.KEY_DIR_SC_DN;
		}
		else if (mode == 0)
		{
			ptn += 14;
		}
		else if (mode == 2)
		{
			ptn++;
		}
		// all_ptn holds four values per pattern. The first two are subtracted to find the corner
		// from which the face offsets are measured, with the half-width shift from ofs_w.
		int ptnOfs = ptn * 4;
		int baseX = x - (int)(app.all_ptn[ptnOfs] - ofs_w / 2);
		int baseY = y - (int)app.all_ptn[ptnOfs + 1];
		this.draw_ptn_sub2(app, ptn, x, y, 100, 100, 0, 100, col, ofs_w / -2, 0, ofs_w, 0, 0, 0);
		if (hyoujyou != 0)
		{
			// Expression h uses overlay h-1 and overlay h+6.
			face1 = hyoujyou - 1;
			face2 = 7 + (hyoujyou - 1);
		}
		int love = 0;
		if (chr > 0)
		{
			if (sin == -1)
			{
				love = (int)app.scr_hensu[gameSystem.KEY_DIR_25 + chr - 1];
				if (love > 100)
				{
					love = 100;
				}
			}
			else if (sin != -2)
			{
				love = sin;
			}
			// A value of 85 or more moves the first overlay up by 4, or selects overlay 3 when
			// there is none. Example: hyoujyou 2 with 90 gives overlays 5 and 8. sin -1 reads the
			// stored value capped at 100, sin -2 counts as 0, and any other sin is used directly.
			if (love >= 85)
			{
				if (face1 >= 0)
				{
					face1 += 4;
				}
				else
				{
					face1 = 3;
				}
			}
		}
		if (face1 >= 0)
		{
			this.draw_ptn_sub2(app, (int)gameSystem.stat_hyoujyou_start_tbl[chr] + face1, baseX + (int)gameSystem.stat_hyoujyou_ofs_tbl[chr, 0], baseY + (int)gameSystem.stat_hyoujyou_ofs_tbl[chr, 1], 100, 100, 0, 100, col, 0, 0, 0, 0, 0, 0);
		}
		if (face2 >= 0)
		{
			this.draw_ptn_sub2(app, (int)gameSystem.stat_hyoujyou_start_tbl[chr] + face2, baseX + (int)gameSystem.stat_hyoujyou_ofs_tbl[chr, 2], baseY + (int)gameSystem.stat_hyoujyou_ofs_tbl[chr, 3], 100, 100, 0, 100, col, 0, 0, 0, 0, 0, 0);
		}
	}

	/// <summary>
	/// Draws one of four portrait patterns with face overlays. Only the body uses alpha, and the
	/// overlays are drawn at 100.
	/// </summary>
	private void menu_bup_draw(gameSystem.GameLib app, int x, int y, int chr, int hyoujyou, int tere, int alpha)
	{
		int[] bupPtnTbl = new int[]
		{
			696,
			790,
			791,
			838
		};
		int[,] faceTbl = new int[,]
		{
			{
				0,
				0
			},
			{
				1,
				1
			},
			{
				2,
				2
			},
			{
				3,
				3
			}
		};
		int face1 = -1;
		int face2 = -1;
		int ptn = bupPtnTbl[chr];
		int imgIdx = app.all_idx[ptn];
		if (shared_data.all_img[imgIdx] == -1)
		{
			return;
		}
		this.draw_ptn_sub2(app, ptn, x, y, 100, 100, 0, alpha, 100, 0, 0, 0, 0, 0, 0);
		// For chr 1 the overlays use pattern 743, whose anchor is at all_ptn[2972]. x and y are
		// shifted by the anchor difference so that 743's face positions line up with the drawn
		// body.
		if (chr == 1)
		{
			int ptnOfs = ptn * 4;
			int ofsX = (int)app.all_ptn[ptnOfs];
			int ofsY = (int)app.all_ptn[ptnOfs + 1];
			int basePtnOfs = 2972;
			x -= ofsX - (int)app.all_ptn[basePtnOfs];
			y -= ofsY - (int)app.all_ptn[basePtnOfs + 1];
			ptn = 743;
		}
		// While tere is nonzero, the first overlay comes from the block starting at KEY_DIR_16,
		// even for expression 0.
		if (tere != 0)
		{
			face1 = ptn + face_ptn_ofs_tbl[gameSystem.KEY_DIR_16 + faceTbl[hyoujyou, 0]];
		}
		else if (faceTbl[hyoujyou, 0] > 0)
		{
			face1 = ptn + face_ptn_ofs_tbl[0 + (faceTbl[hyoujyou, 0] - 1)];
		}
		if (faceTbl[hyoujyou, 1] > 0)
		{
			face2 = ptn + face_ptn_ofs_tbl[gameSystem.KEY_DIR_1 + (faceTbl[hyoujyou, 1] - 1)];
		}
		if (face1 >= 0)
		{
			int drawX = x + face_pos_tbl[chr][0];
			int drawY = y + face_pos_tbl[chr][1];
			this.draw_ptn_sub2(app, face1, drawX, drawY, 100, 100, 0, 100, 100, 0, 0, 0, 0, 0, 0);
		}
		if (face2 >= 0)
		{
			int drawX = x + face_pos_tbl[chr][2];
			int drawY = y + face_pos_tbl[chr][3];
			this.draw_ptn_sub2(app, face2, drawX, drawY, 100, 100, 0, 100, 100, 0, 0, 0, 0, 0, 0);
		}
	}

	/// <summary>
	/// Weapon records are 150 blocks of 8 values starting at scr_hensu[1850]. A first value of -1
	/// marks a free block. The owned-weapon list at scr_hensu[1700..1849] uses -1 for an empty
	/// entry.
	/// </summary>
	private void wep_work_init(gameSystem.GameLib app)
	{
		for (int i = 0; i < 150; i++)
		{
			app.scr_hensu[1850 + 8 * i] = -1;
			for (int j = 1; j < 8; j++)
			{
				app.scr_hensu[1850 + 8 * i + j] = 0;
			}
		}
		for (int i = 0; i < 150; i++)
		{
			app.scr_hensu[1700 + i] = -1;
		}
	}

	/// <summary>
	/// Returns the 0-based index of the first free record, or -1 when all 150 are used.
	/// </summary>
	private int get_empty_wep_work(gameSystem.GameLib app)
	{
		int result = -1;
		for (int i = 0; i < 150; i++)
		{
			if (app.scr_hensu[1850 + 8 * i] == -1)
			{
				result = i;
				break;
			}
		}
		return result;
	}

	private void wep_work_clr(gameSystem.GameLib app, int param_idx)
	{
		// param_idx is 1-based, so only 1–150 pass the range check. Example: 3 clears
		// scr_hensu[1866..1873]. Other values are ignored.
		int ofs = (param_idx - 1) * 8;
		if (ofs >= 0 && ofs < 1200)
		{
			app.scr_hensu[1850 + ofs] = -1;
			for (int i = 1; i < 8; i++)
			{
				app.scr_hensu[1850 + ofs + i] = 0;
			}
		}
	}

	private int get_wep_slot_num(gameSystem.GameLib app, int param_idx)
	{
		int count = 0;
		for (int i = 0; i < 4; i++)
		{
			// Counts parameters 10–13 that are positive and not KEY_DIR_11. get_wep_slot_num_empty
			// counts the ones equal to 0.
			int wep_param = this.get_wep_param(app, param_idx, 10 + i);
			if (wep_param > 0 && wep_param != gameSystem.KEY_DIR_11)
			{
				count++;
			}
		}
		return count;
	}

	private int get_wep_slot_num_empty(gameSystem.GameLib app, int param_idx)
	{
		int count = 0;
		for (int i = 0; i < 4; i++)
		{
			int wep_param = this.get_wep_param(app, param_idx, 10 + i);
			if (wep_param == 0)
			{
				count++;
			}
		}
		return count;
	}

	/// <summary>
	/// Frees every in-use weapon record not referenced by an equipped slot or by a list entry.
	/// </summary>
	private void wep_work_err_chk(gameSystem.GameLib app)
	{
		int[] used = new int[150];
		for (int i = 0; i < 4; i++)
		{
			// Only equipped items numbered 60–179 with a positive parameter index mark their
			// record.
			if (app.scr_hensu[514 + i] >= 60 && app.scr_hensu[514 + i] < 180 && app.scr_hensu[1694 + i] > 0)
			{
				used[(int)(app.scr_hensu[1694 + i] - 1)] = 1;
			}
		}
		for (int i = 0; i < 150; i++)
		{
			if (app.scr_hensu[1700 + i] != -1)
			{
				// Bits 8–15 of a list entry hold the 1-based record index. Example: 0x0305 marks
				// record 2.
				int paramIdx = (int)((app.scr_hensu[1700 + i] & 0xff00) >> 8);
				if (paramIdx > 0)
				{
					used[paramIdx - 1] = 1;
				}
			}
		}
		for (int i = 0; i < 150; i++)
		{
			if (app.scr_hensu[1850 + i * 8] != -1)
			{
				int j;
				// The inner loop stops before 150 only when used[i] is 1, so this frees exactly
				// the unmarked records.
				for (j = 0; j < 150; j++)
				{
					if (j == i && used[j] == 1)
					{
						break;
					}
				}
				if (j >= 150)
				{
					this.wep_work_clr(app, i + 1);
				}
			}
		}
	}

	/// <summary>
	/// Builds a colour-coded name string, with the colour index chosen by the slot count. Mode 0
	/// adds extra % markers, and a nonzero level appends "＋" and the level from get_str_large_num.
	/// Example: mode 1 and level 0 give "%C{c}{name}%C0".
	/// </summary>
	private string get_wep_name_code(gameSystem.GameLib app, int item_no, int atk_lv, int slot_num, int mode)
	{
		string result;
		if (atk_lv == 0)
		{
			if (gameSystem.japan)
			{
				if (mode == 0)
				{
					result = string.Format("%C{0}%{1}%C0%", gameSystem.col_idx_tbl[slot_num], gameSystem.item_nam_tbl[item_no]);
				}
				else
				{
					result = string.Format("%C{0}{1}%C0", gameSystem.col_idx_tbl[slot_num], gameSystem.item_nam_tbl[item_no]);
				}
			}
			else if (mode == 0)
			{
				result = string.Format("%C{0}%{1}%C0%", gameSystem.col_idx_tbl[slot_num], gameSystem.e_item_nam_tbl[item_no]);
			}
			else
			{
				result = string.Format("%C{0}{1}%C0", gameSystem.col_idx_tbl[slot_num], gameSystem.e_item_nam_tbl[item_no]);
			}
		}
		else if (gameSystem.japan)
		{
			if (mode == 0)
			{
				result = string.Format("%C{0}%{1}＋{2}%C0%", gameSystem.col_idx_tbl[slot_num], gameSystem.item_nam_tbl[item_no], this.get_str_large_num(app, atk_lv, 1));
			}
			else
			{
				result = string.Format("%C{0}{1}＋{2}%C0", gameSystem.col_idx_tbl[slot_num], gameSystem.item_nam_tbl[item_no], this.get_str_large_num(app, atk_lv, 1));
			}
		}
		else if (mode == 0)
		{
			result = string.Format("%C{0}%{1}＋{2}%C0%", gameSystem.col_idx_tbl[slot_num], gameSystem.e_item_nam_tbl[item_no], this.get_str_large_num(app, atk_lv, 1));
		}
		else
		{
			result = string.Format("%C{0}{1}＋{2}%C0", gameSystem.col_idx_tbl[slot_num], gameSystem.e_item_nam_tbl[item_no], this.get_str_large_num(app, atk_lv, 1));
		}
		return result;
	}

	private string get_have_wep_name_code(gameSystem.GameLib app, int list_idx, int mode)
	{
		int itemNo;
		int paramIdx;
		// Indexes 150 and above refer to the four equipped slots. Equipped items outside 60–179
		// become item 0 with parameter index -1.
		if (list_idx >= 150)
		{
			list_idx -= 150;
			itemNo = (int)app.scr_hensu[514 + list_idx];
			if (itemNo >= 60 && itemNo < 180)
			{
				paramIdx = (int)app.scr_hensu[1694 + list_idx];
			}
			else
			{
				itemNo = 0;
				paramIdx = -1;
			}
		}
		else
		{
			// A list entry stores the item number minus 60 in its low byte and the record index in
			// its high byte. Example: 0x0305 is item 65 with record 3.
			itemNo = (int)((app.scr_hensu[1700 + list_idx] & 255) + 60);
			paramIdx = (int)((app.scr_hensu[1700 + list_idx] & 0xff00) >> 8);
		}
		int wep_param = this.get_wep_param(app, paramIdx, 1);
		string result = this.get_wep_name_code(app, itemNo, wep_param, this.get_wep_slot_num(app, paramIdx), mode);
		return result;
	}

	private int get_have_wep_col_num(gameSystem.GameLib app, int param_idx)
	{
		// The colour index comes from the number of filled slots, the same as in
		// get_wep_name_code.
		return (int)gameSystem.col_idx_tbl[this.get_wep_slot_num(app, param_idx)];
	}
}
