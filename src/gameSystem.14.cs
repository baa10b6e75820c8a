public partial class gameSystem
{
	/// <summary>
	/// Maps an image number and palette offset to a palette number through two inline jagged
	/// tables, returning -1 when none applies. Numbers 0–15 index low_tbl directly, 16–21 always
	/// give -1, and 22 and up are shifted down by 22 into high_tbl, so 22–31 reach its ten rows.
	/// Example: img_no 1 with pal_ofs 1 gives 72, while img_no 23 with pal_ofs 1 gives -1 because
	/// that row holds one entry.
	/// </summary>
	private int bos_pal_num_get(GameLib app, int img_no, int pal_ofs)
	{
		// Rows holding a single -1 return -1 for offset 0, the same value an out-of-range offset
		// gets.
		int[][] high_tbl = new int[][] { new int[] { 64, 73 }, new int[] { 65 }, new int[] { -1 }, new int[] { -1 }, new int[] { -1 }, new int[] { -1 }, new int[] { -1 }, new int[] { -1 }, new int[] { -1 }, new int[] { -1 } };
		int[][] low_tbl = new int[][] { new int[] { 48 }, new int[] { 67, 72 }, new int[] { -1 }, new int[] { 68 }, new int[] { -1 }, new int[] { -1 }, new int[] { 69 }, new int[] { -1 }, new int[] { -1 }, new int[] { -1 }, new int[] { -1 }, new int[] { -1 }, new int[] { 70 }, new int[] { -1 }, new int[] { 71 }, new int[] { -1 } };
		if (img_no < 22)
		{
			if (16 <= img_no || low_tbl[img_no].Length <= pal_ofs)
			{
				return -1;
			}
			return low_tbl[img_no][pal_ofs];
		}
		else
		{
			img_no -= 22;
			if (10 <= img_no || high_tbl[img_no].Length <= pal_ofs)
			{
				return -1;
			}
			return high_tbl[img_no][pal_ofs];
		}
	}

	/// <summary>
	/// True only while the scene message wait is 3 or mov_next_flg is set. Then either no scripted
	/// move may be active, or the player must own a move slot and num must be the player index.
	/// Because &amp;&amp; binds tighter than ||, any num passes when move_act_flg is 0.
	/// </summary>
	private bool move_play_chk(GameLib app, int num)
	{
		if (app.scr_msg_wait == 3 || app.mov_next_flg)
		{
			if (app.move_act_flg == 0 || move_chr_chk(app, app.plyIdx) >= 0 && num == app.plyIdx)
			{
				return true;
			}
		}
		return false;
	}

	/// <summary>
	/// Uses the same gate as move_play_chk. Any num passes while move_act_flg is nonzero; otherwise
	/// only a num that holds a move slot passes.
	/// </summary>
	private bool move_char_chk(GameLib app, int num)
	{
		if (app.scr_msg_wait == 3 || app.mov_next_flg)
		{
			if (app.move_act_flg != 0 || move_chr_chk(app, num) >= 0)
			{
				return true;
			}
		}
		return false;
	}

	/// <summary>
	/// Frees all 16 move slots by writing -1 and zeroes each slot's waypoint cursor, count, loop
	/// flag, wait and alpha speed. It also clears the shared active flag, the slot count and the
	/// pending after-move event. move_pos_x/y and the other waypoint arrays are left as they are,
	/// because only the count and cursor make them live.
	/// </summary>
	private void move_chr_init(GameLib app)
	{
		for (int i = 0; i < 16; i++)
		{
			app.MoveChr[i] = -1;
			app.move_pos_idx[i] = 0;
			app.move_pos_cnt[i] = 0;
			app.move_lop_flg[i] = 0;
			app.move_wait_time[i] = 0;
			app.move_alpha_spd[i] = 0;
		}
		app.move_act_flg = app.move_chr_cnt = 0;
		app.move_lop_chr = -1;
		app.move_aft_eve = -1;
		app.npc_eve_req = -1;
	}

	/// <summary>
	/// Claims the first free move slot for num, bumps move_chr_cnt and returns the slot index. It
	/// returns -1 for a num that already holds a slot (not that slot), for a num below 180 whose
	/// gchr_flg bit 0 is clear, and for any num when all 16 slots are taken. Numbers 180 and up
	/// skip the flag check, so view targets such as 200 and 201 can take slots.
	/// </summary>
	private int move_chr_make_idx_get(GameLib app, int num)
	{
		int slot = move_chr_chk(app, num);
		if (slot == -1)
		{
			if (num < 180 && (app.gchr_flg[num] & 1) == 0)
			{
				return -1;
			}
			slot = 0;
			while (slot < 16)
			{
				if (app.MoveChr[slot] == -1)
				{
					app.MoveChr[slot] = num;
					app.move_chr_cnt++;
					return slot;
				}
				else
				{
					slot++;
				}
			}
		}
		return -1;
	}

	/// <summary>
	/// Searches the 16 slots in order and returns the first one holding num, or -1.
	/// </summary>
	private int move_chr_chk(GameLib app, int num)
	{
		for (int i = 0; i < 16; i++)
		{
			if (app.MoveChr[i] == num)
			{
				return i;
			}
		}
		return -1;
	}

	/// <summary>
	/// Releases every slot holding num and rebuilds move_chr_cnt from scratch by counting the slots
	/// still in use. The count therefore stays correct whether num held several slots or none.
	/// </summary>
	private void move_chr_kill(GameLib app, int num)
	{
		app.move_chr_cnt = 0;
		for (int i = 0; i < 16; i++)
		{
			if (app.MoveChr[i] == num)
			{
				// Only character numbers below 180 have state to restore: the speed saved in
				// move_chr_spd_mem for this slot, and the move direction reset to the facing
				// direction.
				if (num < 180)
				{
					if (num == app.plyIdx && app.worpWalk != 0)
					{
						app.worpWalk = 0;
					}
					// An after-move event tied to this character is handed to npc_eve_req, so it
					// fires once the move ends.
					if (app.move_aft_eve == num)
					{
						app.npc_eve_req = app.move_aft_eve;
						app.move_aft_eve = -1;
					}
					app.gchr_spd[num] = app.move_chr_spd_mem[i];
					app.gchr_move_muki[num] = app.gchr_muki[num];
				}
				app.MoveChr[i] = -1;
				app.move_pos_idx[i] = (app.move_pos_cnt[i] = 0);
				app.move_alpha_spd[i] = 0;
			}
			else if (app.MoveChr[i] != -1)
			{
				app.move_chr_cnt++;
			}
		}
		// With no slots left the whole scripted move is over, so the active flag and the loop
		// character are cleared.
		if (app.move_chr_cnt == 0)
		{
			app.move_act_flg = 0;
			app.move_lop_chr = -1;
		}
	}

	/// <summary>
	/// Drives the scripted camera. Each call first moves view_x/view_y one step toward
	/// view_object_x/y. Once the camera is there, it counts down the slot wait, then loads the next
	/// waypoint, then loops or releases the slot. Target 201 is preferred over 200 when both hold
	/// slots.
	/// </summary>
	private void view_scrl_ctrl(GameLib app)
	{
		if (app.scr_msg_wait != 3 && !app.mov_next_flg)
		{
			return;
		}
		int target = 201;
		int slot = move_chr_chk(app, target);
		if (slot == -1)
		{
			target = 200;
			slot = move_chr_chk(app, target);
		}
		if (slot != -1)
		{
			if (app.view_x != app.view_object_x || app.view_y != app.view_object_y)
			{
				// The difference is cut to 16 bits. Each axis step is its magnitude capped at
				// view_spd, with the sign restored. Example: view_x 100, target 130 and view_spd 8
				// give a step of 8, so view_x becomes 108; a difference of 5 moves the full 5 and
				// lands exactly.
				short vx = (short)(app.view_object_x - app.view_x);
				int dx = vx;
				int step_x = vx;
				short vy = (short)(app.view_object_y - app.view_y);
				int dy = vy;
				int step_y = vy;
				if (step_x < 0)
				{
					step_x *= -1;
				}
				if (step_y < 0)
				{
					step_y *= -1;
				}
				if (step_x > (int)app.view_spd)
				{
					step_x = (int)app.view_spd;
				}
				if (step_y > (int)app.view_spd)
				{
					step_y = (int)app.view_spd;
				}
				if (dx < 0)
				{
					step_x *= -1;
				}
				if (dy < 0)
				{
					step_y *= -1;
				}
				app.view_x += step_x;
				app.view_y += step_y;
			}
			else if (app.move_wait_time[slot] > 0)
			{
				app.move_wait_time[slot]--;
				if (app.scr_flg[136] == 2)
				{
					app.move_wait_time[slot] = 0;
				}
			}
			else if (app.move_pos_idx[slot] < app.move_pos_cnt[slot])
			{
				int dest_x = (int)app.move_pos_x[slot][app.move_pos_idx[slot]];
				int dest_y = (int)app.move_pos_y[slot][app.move_pos_idx[slot]];
				// Waypoints for target 201 go through gctrl_scroll_base_x_get/y_get with 60. Waypoints
				// for 200 are used as given.
				if (target == 201)
				{
					dest_x = gctrl_scroll_base_x_get(app, dest_x, 60);
					dest_y = gctrl_scroll_base_y_get(app, dest_y, 60);
				}
				app.view_object_x = dest_x;
				app.view_object_y = dest_y;
				// A nonzero jump entry snaps the camera to the waypoint instead of scrolling to
				// it.
				if (app.move_jmp[slot][app.move_pos_idx[slot]] != 0)
				{
					app.view_x = dest_x;
					app.view_y = dest_y;
				}
				app.view_spd = app.move_spd[slot][app.move_pos_idx[slot]];
				app.move_wait_time[slot] = app.move_wait[slot][app.move_pos_idx[slot]];
				app.move_pos_idx[slot]++;
				// If this was the last waypoint of a non-looping path, with no wait, and the
				// camera already sits on it (as after a jump), the slot is released now rather
				// than one call later.
				if (app.move_lop_flg[slot] == 0 && app.move_wait_time[slot] == 0 && app.move_pos_idx[slot] >= app.move_pos_cnt[slot] && (float)app.view_x == app.view_object_x && (float)app.view_y == app.view_object_y)
				{
					move_chr_kill(app, target);
				}
			}
			else if (app.move_lop_flg[slot] != 0)
			{
				// A looping path restarts at waypoint 0, scrolling from wherever the camera
				// currently is.
				app.move_pos_idx[slot] = 0;
			}
			else
			{
				move_chr_kill(app, target);
			}
		}
	}

	/// <summary>
	/// Prepares the world map screen. It loads the "set" image group into slot 1 and fixes the
	/// world-to-map scale factors that world_map_show uses for marker positions. It picks the title
	/// by language and caches the current quest index in scr_hensu[765], so the draw code reads it
	/// instead of recomputing it.
	/// </summary>
	private void world_map_show_init(GameLib app)
	{
		image_ptn_set_name_png(app, "set", 1, null, -1, 11, 120);
		app.map_scale_f = 0.05776353f;
		app.map_scale_f2 = 0.05488095f;
		if (japan)
		{
			app.menu_title = "世界地図";
		}
		else
		{
			app.menu_title = "World Map";
		}
		app.scr_hensu[765] = get_now_quest(app, app.scr_flg, 0);
	}

	/// <summary>
	/// Draws the world map in one of two layouts chosen by mnuFlg bit 0x100000. The normal view has
	/// a quest header and the full-size map at (75,119). The destination-select view shows the map
	/// at 70% at (200,48) with a scrolling list. zukan_jump_flg switches the header to a location
	/// name and adds an expanding circle.
	/// </summary>
	private void world_map_show(GameLib app)
	{
		int map_x = 75;
		int map_y = 119;
		int ofs_mode = 0;
		int ofs_x = 0;
		int ofs_y = 0;
		string[] labels_jp = new string[]
		{
			"現在地",
			"目的地",
			"街・拠点",
			"ダンジョン"
		};
		string[] labels_en = new string[]
		{
			"Location: ",
			"Destination: ",
			"Settlement: ",
			"Dungeon: "
		};
		int[] label_ptns = new int[]
		{
			201,
			204,
			262,
			263
		};
		int[,] label_pos = new int[,]
		{
			{
				95,
				596
			},
			{
				305,
				600
			},
			{
				510,
				603
			},
			{
				710,
				603
			}
		};
		int[] label_x = new int[]
		{
			140,
			340,
			540,
			740
		};
		int alpha_par = 100;
		// In the select or zukan case the backdrop fades in by genCnt. 0 gives alpha 178 with the
		// map fully opaque, 1 gives alpha 153 with the map at 60%, 2 gives alpha 76 at 30%, and 3
		// or more returns without drawing anything.
		if ((app.mnuFlg & 1048576) != 0 || app.zukan_jump_flg != 0)
		{
			if (app.genCnt >= 3)
			{
				return;
			}
			alpha_par = (3 - app.genCnt) * 30;
			int alpha = 255 * alpha_par / 100;
			if (app.genCnt == 0)
			{
				alpha = 178;
				alpha_par = 100;
			}
			fillRectRGB(-screen_ofx, 0, screen_width, 640, (alpha & 255) << 24, 0, 1);
		}
		else
		{
			window_draw(app, 0, 0, 960, 640, 32, 11, 100);
			ofs_mode = 0;
		}
		if ((app.mnuFlg & 1048576) == 0)
		{
			SprReqSub(shared_data.all_img[1], map_x - 1, map_y, -1, -1, -1, -1, 0, 0, 100, 100, 0, -1, 0, alpha_par, 100);
		}
		else
		{
			SprReqSub(shared_data.all_img[1], 200, 48, -1, -1, -1, -1, 0, 0, 70, 70, 0, -1, 0, alpha_par, 100);
		}
		if ((app.mnuFlg & 1048576) == 0)
		{
			window_draw(app, 6, 8, 948, 102, 4, 1, 100);
			__setColor(app, 16777215);
			setShadowColor(app, 0);
			if (app.zukan_jump_flg == 0)
			{
				if (app.scr_hensu[765] >= 0)
				{
					if (japan)
					{
						// Quest description lines are stacked 30 pixels apart starting at y 16, at
						// x 480.
						for (int i = 0; i < quest_setumei_tbl[(int)app.scr_hensu[765]].Length; i++)
						{
							drawString_sub(app, get_quest_setumei_chg(app, quest_setumei_tbl[(int)app.scr_hensu[765]][i]), 480, 16 + i * 30, 9);
						}
					}
					else
					{
						for (int i = 0; i < e_quest_setumei_tbl[(int)app.scr_hensu[765]].Length; i++)
						{
							drawString_sub(app, get_quest_setumei_chg(app, e_quest_setumei_tbl[(int)app.scr_hensu[765]][i]), 480, 16 + i * 30, 9);
						}
					}
				}
			}
			else if (japan)
			{
				drawString_sub(app, seisoku_point_name[app.monster_dat_tbl[0][5]], 480, 55, 9);
			}
			else
			{
				drawString_sub(app, e_seisoku_point_name[app.monster_dat_tbl[0][5]], 480, 55, 9);
			}
		}
		__setColor(app, 15851975);
		setShadowColor(app, 0);
		int point_cnt = world_point_tbl.Length;
		if ((app.mnuFlg & 1048576) == 0)
		{
			for (int i = 0; i < point_cnt; i++)
			{
				// A point is drawn only if its coordinates are non-negative and sint_bit_get on
				// scr_hensu at 312 returns nonzero for index i+1. Its icon is centred by
				// subtracting half the pattern width and height.
				if (world_point_tbl[i][0] >= 0 && world_point_tbl[i][1] >= 0 && sint_bit_get(app, app.scr_hensu, 312, 3, i + 1) != 0)
				{
					int pos_x = 0 + world_point_tbl[i][0] + map_x + ofs_x;
					int pos_y = 0 + world_point_tbl[i][1] + map_y + ofs_y;
					if (world_point_tbl[i][2] >= 0)
					{
						draw_ptn(app, point_col_tb[world_point_tbl[i][2]], pos_x - get_ptn_width(app, point_col_tb[world_point_tbl[i][2]]) / 2, pos_y - get_ptn_height(app, point_col_tb[world_point_tbl[i][2]]) / 2);
					}
					if (world_point_tbl[i][3] != 0)
					{
						if (japan)
						{
							drawString_sub(app, mini_map_str[i], pos_x + (int)world_point_str_pos_tbl[i, 0], pos_y + (int)world_point_str_pos_tbl[i, 1], 9);
						}
						else
						{
							drawString_sub(app, e_mini_map_str[i], pos_x + (int)world_point_str_pos_tbl[i, 0], pos_y + (int)world_point_str_pos_tbl[i, 1], 9);
						}
					}
				}
			}
		}
		else
		{
			dram_area_set(0, 330, 350, 280, 300, 400, 362);
			dram_roll_item_draw(app, 0, 330, 350, ref app.menu_idx_start, 0, 0);
			// The selectable entries come from shop_item_list up to mnuMax. Their positions are
			// world_point_tbl coordinates scaled by 70/100 and offset to the reduced map; a point
			// at (300,200) lands at (410,188).
			for (int i = 0; i < (int)app.mnuMax; i++)
			{
				int pos_x = 200 + (0 + world_point_tbl[(int)app.shop_item_list[i]][0]) * 70 / 100;
				int pos_y = 48 + (0 + world_point_tbl[(int)app.shop_item_list[i]][1]) * 70 / 100;
				int col_no = 100;
				// The entry matching the current selection gets a colour from icade_col_par_get
				// unless a drag is in progress. Labels here use offset columns 2 and 3 of
				// world_point_str_pos_tbl, where the normal view uses 0 and 1.
				if (app.shop_item_list[i] == app.shop_item_list[(int)app.selOpt] && drag_button_stat_chk(0) == 0)
				{
					col_no = icade_col_par_get();
				}
				draw_ptn_sub2(app, point_col_tb[world_point_tbl[(int)app.shop_item_list[i]][2]], pos_x - get_ptn_width(app, point_col_tb[world_point_tbl[(int)app.shop_item_list[i]][2]]) / 2, pos_y - get_ptn_height(app, point_col_tb[world_point_tbl[(int)app.shop_item_list[i]][2]]) / 2, 100, 100, 0, 100, col_no, 0, 0, 0, 0, 0, 0);
				if (world_point_tbl[(int)app.shop_item_list[i]][3] != 0)
				{
					if (japan)
					{
						drawString_sub(app, mini_map_str[(int)app.shop_item_list[i]], pos_x + (int)world_point_str_pos_tbl[(int)app.shop_item_list[i], 2], pos_y + (int)world_point_str_pos_tbl[(int)app.shop_item_list[i], 3], 5);
					}
					else
					{
						drawString_sub(app, e_mini_map_str[(int)app.shop_item_list[i]], pos_x + (int)world_point_str_pos_tbl[(int)app.shop_item_list[i], 2], pos_y + (int)world_point_str_pos_tbl[(int)app.shop_item_list[i], 3], 5);
					}
				}
			}
		}
		if ((app.mnuFlg & 1048576) == 0)
		{
			if (app.zukan_jump_flg == 0 && app.scr_flg[54] != 0 && app.scr_flg[37] != 1)
			{
				// World pixel coordinates are placed on the map image by subtracting 600, scaling,
				// and adding the map origin. Example: scr_hensu[253] of 1800 gives 1200 ×
				// 0.05776353 ≈ 69.3, plus 75, so x 144 after truncation.
				int pos_x = (short)(0f + (float)(app.scr_hensu[253] - 600) * app.map_scale_f + (float)map_x + (float)ofs_x);
				int pos_y = (short)(0f + (float)(app.scr_hensu[254] - 600) * app.map_scale_f2 + (float)map_y + (float)ofs_y);
				draw_ptn(app, 203, pos_x - get_ptn_width(app, 203) / 2, pos_y - get_ptn_height(app, 203) / 2);
			}
			// Marker 201 sits at the position stored by set_map_pos; -1 in either coordinate hides
			// it.
			if (app.zukan_jump_flg == 0 && app.scr_hensu[251] != -1 && app.scr_hensu[252] != -1)
			{
				int pos_x = (short)(0f + (float)(app.scr_hensu[251] - 600) * app.map_scale_f + (float)map_x + (float)ofs_x);
				int pos_y = (short)(0f + (float)(app.scr_hensu[252] - 600) * app.map_scale_f2 + (float)map_y + (float)ofs_y);
				draw_ptn(app, 201, pos_x - get_ptn_width(app, 201) / 2, pos_y - get_ptn_height(app, 201) / 2);
			}
			if (app.zukan_jump_flg == 0 && app.scr_hensu[258] >= 0 && app.scr_hensu[258] < point_cnt)
			{
				int pos_x = (int)world_point_tbl[(int)app.scr_hensu[258]][0] + map_x + ofs_x;
				int pos_y = (int)world_point_tbl[(int)app.scr_hensu[258]][1] + map_y + ofs_y;
				// The target marker cycles through patterns 204, 205 and 206, changing every 3
				// ticks of sysTim.
				int ptn = 204 + app.sysTim / 3 % 3;
				draw_ptn(app, ptn, 0 + pos_x - get_ptn_width(app, ptn) / 2, 0 + pos_y - get_ptn_height(app, ptn) / 2);
			}
		}
		// In select mode a nonzero genFlg opens the confirmation dialog. The screen is darkened
		// with a black fill of alpha 0x7F (2130706432 is 0x7F000000), and the question names the
		// selected point.
		if ((app.mnuFlg & 1048576) != 0 && app.genFlg != 0)
		{
			string[] ask_msg = new string[2];
			if (japan)
			{
				ask_msg[0] = string.Format(menu_sel_str_tbl[16][0], mini_map_str[(int)app.shop_item_list[(int)app.selOpt]]);
				ask_msg[1] = menu_sel_str_tbl[16][1];
			}
			else
			{
				ask_msg[0] = string.Format(e_menu_sel_str_tbl[16][0], e_mini_map_str[(int)app.shop_item_list[(int)app.selOpt]]);
				ask_msg[1] = e_menu_sel_str_tbl[16][1];
			}
			fillRectRGB(0, 0, 960, 640, 2130706432, 0, 1);
			if (japan)
			{
				sel_window_draw(app, 8, 205, ask_msg, menu_sel_ans_str_tbl[16], 2, app.selAsk, 14, 0);
			}
			else
			{
				sel_window_draw(app, 8, 205, ask_msg, e_menu_sel_ans_str_tbl[16], 2, app.selAsk, 14, 0);
			}
		}
		if (app.zukan_jump_flg != 0 && app.monster_dat_tbl[0][5] != -1)
		{
			int circle_x = (int)seisoku_point_tbl[(int)app.monster_dat_tbl[0][5], 0] + 160;
			int circle_y = (int)seisoku_point_tbl[(int)app.monster_dat_tbl[0][5], 1];
			shared_data.alpha_mode = 0;
			// In zukan mode genFlg serves as the circle radius. It grows by 2 per frame and wraps
			// to 0 once past 30, so the circle pulses around the point, shifted 160 pixels right.
			drawCircleHalf(app, (int)app.genFlg, (int)app.genFlg, 0 + circle_x, 0 + circle_y, 0, 16777215, 0, 360);
			i3d_flush(app);
			app.genFlg += 2;
			if ((int)app.genFlg > 30)
			{
				app.genFlg = 0;
			}
		}
	}

	/// <summary>
	/// Stores the map position for warp number worp_num in scr_hensu[251] and [252], where
	/// world_map_show reads it for marker 201. Table rows are indexed by warp number minus 1 and
	/// scaled by 60; a worp_num of 0 leaves the stored position unchanged.
	/// </summary>
	private void set_map_pos(GameLib app, int worp_num)
	{
		if (worp_num == 0)
		{
			return;
		}
		app.scr_hensu[251] = (short)(map_pos_tbl[worp_num - 1][0] * 60);
		app.scr_hensu[252] = (short)(map_pos_tbl[worp_num - 1][1] * 60);
	}

	/// <summary>
	/// Rolls the two encounter step counters. scr_hensu[1092] is a budget whose exhaustion re-runs
	/// this method, and scr_hensu[1106] counts down to the next hit in encounter_chk. Both are in
	/// steps times cel_move_cnt times 4, the units from which encounter_chk subtracts enc_step.
	/// </summary>
	private void encounter_init(GameLib app)
	{
		int rate_adj = 0;
		app.encounter_init_flg = 0;
		int bonus = 0;
		if (app.enco_chk_flg == 1)
		{
			app.enco_chk_flg = 0;
		}
		int lv_diff;
		// There are three sets of base values (max, min, spread). The world map on land uses 25,
		// 19 and 15. The world map at sea, when scr_flg[37] is 1, uses 50, 20 and 21. Other areas
		// use the encount_hosuu_tbl row selected by scr_hensu[299].
		if (app.scr_hensu[299] == 0)
		{
			if (app.scr_flg[37] != 1)
			{
				int max_steps = 25 + 25 * bonus / 100;
				int min_steps = 19 + 19 * bonus / 100;
				int rand_range = 15;
				lv_diff = monster_lv_chk_sub(app, app.map_emy_data[app.gchr_x[app.plyIdx] / app.map_cel_size][app.gchr_y[app.plyIdx] / app.map_cel_size]);
				// A positive level difference from monster_lv_chk_sub, capped at 10, lengthens all
				// three values by 10% per point. Example: a difference of 3 gives rate_adj -30, so
				// 25, 19 and 15 become 32, 24 and 19.
				if (lv_diff > 0)
				{
					if (lv_diff > 10)
					{
						lv_diff = 10;
					}
					rate_adj = -(lv_diff * 10);
				}
				if (rate_adj != 9999)
				{
					if (rate_adj > 0)
					{
						max_steps = max_steps * (100 - rate_adj) / 100;
						min_steps = min_steps * (100 - rate_adj) / 100;
						rand_range = rand_range * (100 - rate_adj) / 100;
					}
					else if (rate_adj < 0)
					{
						rate_adj *= -1;
						max_steps = max_steps * (100 + rate_adj) / 100;
						min_steps = min_steps * (100 + rate_adj) / 100;
						rand_range = rand_range * (100 + rate_adj) / 100;
					}
					if (rand_range == 0)
					{
						rand_range = 1;
					}
				}
				// Continuing the example, the budget becomes 32 plus srnd modulo 19. The first hit
				// point then lies from min_steps upward, below the budget. The modulus needs the
				// budget to be larger than min_steps.
				app.scr_hensu[1092] = (short)(max_steps + srnd(app) % rand_range);
				int first_steps = srnd(app) % ((int)app.scr_hensu[1092] - min_steps) + min_steps;
				app.scr_hensu[1106] = (short)((int)first_steps * (int)cel_move_cnt);
				app.scr_hensu[1092] *= (short)cel_move_cnt;
			}
			else
			{
				int max_steps = 50 + 50 * bonus / 100;
				int min_steps = 20 + 20 * bonus / 100;
				int rand_range = 21;
				if (rate_adj != 9999)
				{
					if (rate_adj > 0)
					{
						max_steps = max_steps * (100 - rate_adj) / 100;
						min_steps = min_steps * (100 - rate_adj) / 100;
						rand_range = rand_range * (100 - rate_adj) / 100;
					}
					else if (rate_adj < 0)
					{
						rate_adj *= -1;
						max_steps = max_steps * (100 + rate_adj) / 100;
						min_steps = min_steps * (100 + rate_adj) / 100;
						rand_range = rand_range * (100 + rate_adj) / 100;
					}
					if (rand_range == 0)
					{
						rand_range = 1;
					}
				}
				app.scr_hensu[1092] = (short)(max_steps + srnd(app) % rand_range);
				int first_steps = srnd(app) % ((int)app.scr_hensu[1092] - min_steps) + min_steps;
				app.scr_hensu[1106] = (short)((int)first_steps * (int)cel_move_cnt);
				app.scr_hensu[1092] *= (short)cel_move_cnt;
			}
		}
		else
		{
			// Table values are read as signed bytes before the same level scaling is applied.
			int max_steps = (int)((sbyte)encount_hosuu_tbl[(int)app.scr_hensu[299]][0] + ((sbyte)encount_hosuu_tbl[(int)app.scr_hensu[299]][0] * bonus / 100));
			int min_steps = (int)((sbyte)encount_hosuu_tbl[(int)app.scr_hensu[299]][1] + ((sbyte)encount_hosuu_tbl[(int)app.scr_hensu[299]][1] * bonus / 100));
			int rand_range = 19;
			lv_diff = monster_lv_chk_sub(app, app.map_emy_data[app.gchr_x[app.plyIdx] / app.map_cel_size][app.gchr_y[app.plyIdx] / app.map_cel_size]);
			if (lv_diff > 0)
			{
				if (lv_diff > 10)
				{
					lv_diff = 10;
				}
				rate_adj = -(lv_diff * 10);
			}
			if (rate_adj != 9999)
			{
				if (rate_adj > 0)
				{
					max_steps = max_steps * (100 - rate_adj) / 100;
					min_steps = min_steps * (100 - rate_adj) / 100;
					rand_range = rand_range * (100 - rate_adj) / 100;
				}
				else if (rate_adj < 0)
				{
					rate_adj *= -1;
					max_steps = max_steps * (100 + rate_adj) / 100;
					min_steps = min_steps * (100 + rate_adj) / 100;
					rand_range = rand_range * (100 + rate_adj) / 100;
				}
				if (rand_range == 0)
				{
					rand_range = 1;
				}
			}
			app.scr_hensu[1092] = (short)(max_steps + srnd(app) % rand_range);
			int first_steps = srnd(app) % ((int)app.scr_hensu[1092] - min_steps) + min_steps;
			app.scr_hensu[1106] = (short)((int)first_steps * (int)cel_move_cnt);
			app.scr_hensu[1092] *= (short)cel_move_cnt;
		}
		// The final ×4 applies to all three branches. Clearing scr_hensu[310] ensures no grace
		// steps carry over.
		app.scr_hensu[1106] *= 4;
		app.scr_hensu[1092] *= 4;
		app.scr_hensu[310] = 0;
	}

	/// <summary>
	/// Runs after player movement. It works out how many sub-cell steps were taken and burns down
	/// the counters rolled by encounter_init. It starts a battle when the hit counter passes zero,
	/// then applies per-step timers and equipment regeneration.
	/// </summary>
	private void encounter_chk(GameLib app)
	{
		int ptn = 0;
		int cell_x = 0;
		int cell_y = 0;
		int enc_off = 0;
		int battle_flg = 0;
		int no_enc = 0;
		int dist_x = 0;
		int dist_y = 0;
		int on_sea = (app.scr_flg[37] == 1) ? 1 : 0;
		int moved = 0;
		int skip_flg = 0;
		int step_cnt = 1;
		// enc_step is the amount taken off the counters per step. It starts at 4, and on the world
		// map adds the bonus from the first world_ptn_enc_tbl range that contains the tile pattern
		// (the low 16 bits of map_data_put at 60-pixel cells).
		int enc_step = 4;
		if (app.scr_hensu[3] != 0)
		{
			return;
		}
		if (app.scr_hensu[299] == 0)
		{
			cell_x = app.gchr_x[app.plyIdx] / 60;
			cell_y = app.gchr_y[app.plyIdx] / 60;
			ptn = (int)app.map_data_put[cell_x][cell_y] & 65535;
			for (int i = 0; i < world_ptn_enc_tbl.GetLength(0); i++)
			{
				if (ptn >= (int)world_ptn_enc_tbl[i, 0] && ptn <= (int)world_ptn_enc_tbl[i, 1])
				{
					enc_step += (int)world_ptn_enc_tbl[i, 2];
					break;
				}
			}
		}
		// Equipment 251 halves enc_step and 106 doubles it, in that order; with both worn, 4 stays
		// 4 but 5 becomes 4.
		if (all_chr_soubi_chk(app, 251, 0) != 0)
		{
			enc_step /= 2;
		}
		if (all_chr_soubi_chk(app, 106, 0) != 0)
		{
			enc_step *= 2;
		}
		if (app.scr_flg[93] == 1)
		{
			enc_off = 1;
		}
		if (skip_flg == 9999)
		{
			skip_flg = 1;
		}
		else
		{
			skip_flg = 0;
		}
		// The encounter part requires encounters enabled (scr_flg[93] not 1), no message wait, no
		// character move, an enemy-enabled map and scr_flg[37] not 2.
		if (enc_off == 0 && app.scr_msg_wait == 0 && app.chr_mov_flg == 0 && app.map_emy_flg != 0 && app.scr_flg[37] != 2 && skip_flg == 0)
		{
			// moved is set only when x and y have both changed since the last recorded position.
			if (app.ply_old_x != app.gchr_x[app.plyIdx] && app.ply_old_y != app.gchr_y[app.plyIdx])
			{
				moved = 1;
			}
			app.enco_chk_flg = 1;
			int hit_idx;
			if ((hit_idx = gctrl_chr_idx_search(app, app.plyIdx, app.gchr_x[app.plyIdx], app.gchr_y[app.plyIdx], 4)) >= 0)
			{
				no_enc = 1;
			}
			if (no_enc == 0)
			{
				int map_x = app.gchr_x[app.plyIdx] / app.map_cel_size;
				int map_y = app.gchr_y[app.plyIdx] / app.map_cel_size;
				// On land, a cell with negative map_emy_data has no encounters. Steps there are
				// added to scr_flg[28] only while it is below 16, and that counter resets on the
				// first encounter-capable cell.
				if ((int)app.map_emy_data[map_x][map_y] < 0 && on_sea == 0)
				{
					no_enc = 2;
					int steps = 1;
					if (moved != 0)
					{
						// Distance is measured per axis in units of 60 / cel_move_cnt pixels, with
						// a zero axis counted as 1. Example: with cel_move_cnt 4 a unit is 15
						// pixels, so moving 30 and 15 pixels gives 2 + 1 = 3 steps.
						dist_x = (app.gchr_x[app.plyIdx] - app.ply_old_x) / (60 / (int)cel_move_cnt);
						if (dist_x < 0)
						{
							dist_x *= -1;
						}
						else if (dist_x == 0)
						{
							dist_x = 1;
						}
						dist_y = (app.gchr_y[app.plyIdx] - app.ply_old_y) / (60 / (int)cel_move_cnt);
						if (dist_y < 0)
						{
							dist_y *= -1;
						}
						else if (dist_y == 0)
						{
							dist_y = 1;
						}
						steps = dist_x + dist_y;
					}
					if ((int)app.scr_flg[28] < 16)
					{
						step_cnt = 0;
						for (int i = 0; i < steps; i++)
						{
							app.scr_flg[28] += 1;
							step_cnt++;
						}
					}
					else
					{
						step_cnt = steps;
					}
				}
				if (no_enc == 0)
				{
					app.scr_flg[28] = 0;
					// Equipment 252 zeroes both counters and the grace count. The next step below
					// then registers a hit and rolls new counters.
					if (all_chr_soubi_chk(app, 252, 0) != 0)
					{
						app.scr_hensu[310] = 0;
						app.scr_hensu[1106] = 0;
						app.scr_hensu[1092] = 0;
					}
					// A positive scr_hensu[310] is a grace count spent instead of advancing the
					// counters: one per call, plus one more when moved.
					if (app.scr_hensu[310] > 0)
					{
						app.scr_hensu[310] -= 1;
						if (moved != 0 && app.scr_hensu[310] > 0)
						{
							app.scr_hensu[310] -= 1;
						}
					}
					else if (app.debBtlFlg == 0)
					{
						int enc_hit = 0;
						int left = 1;
						if (moved != 0)
						{
							dist_x = (app.gchr_x[app.plyIdx] - app.ply_old_x) / (60 / (int)cel_move_cnt);
							if (dist_x < 0)
							{
								dist_x *= -1;
							}
							else if (dist_x == 0)
							{
								dist_x = 1;
							}
							dist_y = (app.gchr_y[app.plyIdx] - app.ply_old_y) / (60 / (int)cel_move_cnt);
							if (dist_y < 0)
							{
								dist_y *= -1;
							}
							else if (dist_y == 0)
							{
								dist_y = 1;
							}
							left = dist_x + dist_y;
						}
						step_cnt = 0;
						// For each step, a hit counter already at 0 marks a hit and parks at -1,
						// so it fires only once. A positive counter drops by enc_step and clamps
						// at 0. Example: 8 with enc_step 4 goes to 4, then 0, then hits on the
						// third step. When the budget runs out, encounter_init rolls fresh
						// counters and the loop stops.
						while (left > 0)
						{
							step_cnt++;
							if ((int)app.scr_hensu[1106] == 0)
							{
								enc_hit = 1;
							}
							if ((int)app.scr_hensu[1106] >= 0)
							{
								if ((int)app.scr_hensu[1106] == 0)
								{
									app.scr_hensu[1106] = -1;
								}
								else
								{
									app.scr_hensu[1106] -= (short)enc_step;
									if ((int)app.scr_hensu[1106] < 0)
									{
										app.scr_hensu[1106] = 0;
									}
								}
							}
							app.scr_hensu[1092] -= (short)enc_step;
							if (app.scr_hensu[1092] <= 0)
							{
								encounter_init(app);
								break;
							}
							left--;
						}
						if (enc_hit != 0)
						{
							map_x = app.gchr_x[app.plyIdx] / app.map_cel_size;
							map_y = app.gchr_y[app.plyIdx] / app.map_cel_size;
							app.scr_hensu[317] = -1;
							// The monster group comes from sea_monster_group_get at sea, or from
							// the cell's map_emy_data on land. One member of the group is picked
							// by srnd.
							if (app.scr_flg[37] == 1)
							{
								app.scr_hensu[1107] = 0;
								int group = sea_monster_group_get(app, map_x, map_y);
								int pick = srnd(app) % map_monster_group_tbl[group].Length;
								app.scr_hensu[317] = map_monster_group_tbl[group][pick];
							}
							else if ((int)app.map_emy_data[map_x][map_y] >= 0)
							{
								app.scr_hensu[1107] = 0;
								int group = (int)app.map_emy_data[map_x][map_y];
								int pick = srnd(app) % map_monster_group_tbl[group].Length;
								app.scr_hensu[317] = map_monster_group_tbl[group][pick];
							}
							// The pick is dropped while the scr_hensu[1094] timer runs and
							// monster_lv_chk returns 0 for the cell, or while equipment 237 is
							// worn.
							if ((app.scr_hensu[1094] != 0 && monster_lv_chk(app, (int)app.map_emy_data[map_x][map_y]) == 0) || all_chr_soubi_chk(app, 237, 0) != 0)
							{
								app.scr_hensu[317] = -1;
							}
							if (app.scr_hensu[317] >= 0)
							{
								efe_set(app, 22, 12, 0, 0, 0);
								app.map_effect_mode = 1;
								snd_req_sub(app, 28, 1);
								battle_flg = 1;
								ply_next_pos_init(app);
							}
						}
					}
				}
			}
		}
		// Runs whenever no message or character move is in progress, even with encounters off.
		// step_cnt is 1 unless a branch above counted steps.
		if (app.scr_msg_wait == 0 && app.chr_mov_flg == 0)
		{
			Update_Counter(app, 1097, step_cnt);
			// The scr_hensu[1094] and [1096] timers tick down by step_cnt unless a battle just
			// began. On expiry each shows a set_eat_data message; 1094 also resets
			// encount_off_mode and rolls new counters.
			if (app.scr_hensu[1094] > 0 && battle_flg == 0)
			{
				app.scr_hensu[1094] -= (short)step_cnt;
				if (app.scr_hensu[1094] <= 0)
				{
					if (app.encount_off_mode == 0)
					{
						set_eat_data(app, 0, 33);
					}
					else
					{
						set_eat_data(app, 1, 27);
					}
					app.scr_hensu[1094] = 0;
					app.encount_off_mode = 0;
					encounter_init(app);
				}
			}
			if (app.scr_hensu[1096] > 0 && battle_flg == 0)
			{
				app.scr_hensu[1096] -= (short)step_cnt;
				if (app.scr_hensu[1096] <= 0)
				{
					set_eat_data(app, 0, 48);
					app.scr_hensu[1096] = 0;
				}
			}
			// Applies to each of the 6 party slots holding a member while on land (scr_flg[37] is
			// 0). Equipment 215 raises scr_hensu[800 + member] by step_cnt, up to scr_hensu[792 +
			// member]. Equipment 216 raises the value split across scr_hensu[394 + member] and
			// [1115 + member], up to chr_para_get parameter 8.
			for (int i = 0; i < 6; i++)
			{
				int member = (int)app.scr_hensu[269 + i];
				if (member >= 0 && app.scr_flg[37] == 0)
				{
					if (chr_soubi_chk(app, i, 215) != 0 && (int)app.scr_hensu[800 + member] < (int)app.scr_hensu[792 + member])
					{
						app.scr_hensu[800 + member] += (short)step_cnt;
						if (app.scr_hensu[800 + member] > app.scr_hensu[792 + member])
						{
							app.scr_hensu[800 + member] = app.scr_hensu[792 + member];
						}
					}
					if (chr_soubi_chk(app, i, 216) != 0)
					{
						int mp = sint_get2(app, app.scr_hensu, 394 + member, 1115 + member);
						int mp_max = chr_para_get(app, member, 8);
						if (mp < mp_max)
						{
							mp += step_cnt;
							if (mp > mp_max)
							{
								mp = mp_max;
							}
							sint_set2(app, app.scr_hensu, 394 + member, 1115 + member, mp);
						}
					}
				}
			}
		}
	}

	/// <summary>
	/// Starts the map name banner when idx changes. A positive idx resets the banner's position,
	/// colour and alpha and enters phase 1 with a count of 48; 0 or below hides the banner. If idx
	/// is unchanged or map_name_cancel is set, the banner stops and the cancel is consumed, so one
	/// cancel suppresses exactly one change.
	/// </summary>
	private void map_name_chk(GameLib app, int idx)
	{
		if (app.map_name_idx != idx && app.map_name_cancel == 0)
		{
			app.map_name_idx = ((short)idx);
			if (idx > 0)
			{
				app.map_name_pos_x = 480;
				app.map_name_pos_x2 = 0;
				app.map_disp_col = 0;
				app.map_disp_col_time = 0;
				app.map_name_x = 79;
				app.map_name_y = 226;
				app.map_name_pha = 1;
				app.map_name_cnt = 48;
				app.map_name_alpha = 0;
				return;
			}
			app.map_name_pha = 0;
		}
		else
		{
			app.map_name_pha = 0;
			app.map_name_idx = ((short)idx);
			app.map_name_cancel = 0;
		}
	}

	/// <summary>
	/// Animates the banner each frame, but only while a phase is active and eveChrCnt is positive.
	/// A nonzero scr_flg[71] holds the animation back one call per unit.
	/// </summary>
	private void map_name_ctrl(GameLib app)
	{
		if (app.map_name_pha != 0 && app.eveChrCnt > 0)
		{
			if (app.scr_flg[71] > 0)
			{
				app.scr_flg[71] -= 1;
				return;
			}
			// Phase 1 slides in 30 pixels per frame from 79, clamped at map_name_pos_x (480,
			// reached on the 14th frame). It brightens the grey by 18 per frame and fades in by
			// 10. After 15 frames the count is below 34, and the next call turns the banner white
			// at full alpha.
			if (app.map_name_pha == 1)
			{
				if (app.map_name_cnt < 34)
				{
					app.map_name_x = app.map_name_pos_x;
					app.map_name_pha = 2;
					app.map_disp_col = 16777215;
					app.map_disp_col_time = 14;
					app.map_name_alpha = 100;
				}
				else
				{
					app.map_name_x += 30;
					if (app.map_name_x > app.map_name_pos_x)
					{
						app.map_name_x = app.map_name_pos_x;
					}
					app.map_name_cnt--;
					int shade = (int)(18 * app.map_disp_col_time);
					int blue = shade;
					int green = shade;
					int red = shade;
					app.map_disp_col = (red << 16 | green << 8 | blue);
					app.map_disp_col_time += 1;
					app.map_name_alpha += 10;
					if (app.map_name_alpha > 100)
					{
						app.map_name_alpha = 100;
					}
				}
			}
			else if (app.map_name_pha == 2)
			{
				// Phase 2 holds the banner until the count falls below 14, which takes 20 frames.
				if (app.map_name_cnt < 14)
				{
					app.map_name_pha = 3;
				}
				else
				{
					app.map_name_cnt--;
				}
			}
			else if (app.map_name_pha == 3)
			{
				// Phase 3 slides the banner back 30 pixels per frame and darkens it by stepping
				// map_disp_col_time back from 14. It fades out over the last frames, once the
				// count is below 10, and ends when the count goes negative.
				if (app.map_name_cnt < 0)
				{
					app.map_name_pha = 0;
					app.map_disp_col = 0;
				}
				else
				{
					app.map_name_x -= 30;
					app.map_name_cnt--;
					int shade = (int)(18 * app.map_disp_col_time);
					int blue = shade;
					int green = shade;
					int red = shade;
					app.map_disp_col = (red << 16 | green << 8 | blue);
					app.map_disp_col_time--;
					if (app.map_name_cnt < 10)
					{
						app.map_name_alpha -= 10;
						if (app.map_name_alpha < 0)
						{
							app.map_name_alpha = 0;
						}
					}
				}
			}
			// The banner is redrawn on every active frame, and map_rewrite_flg is set.
			if (app.map_name_pha != 0)
			{
				map_name_draw(app, (int)app.map_name_idx, app.map_name_x, 0, app.map_name_y);
				app.map_rewrite_flg = 1;
			}
		}
	}
}
