using UnityEngine;

public partial class gameSystem {
	// Statuses and special commands that equipment gives: item number, status (code in the top 4
	// bits, level in the low 12), special command bits (bit n is command n for chk_ply_spc). The
	// table ends with item -1.
	static int[][] soubi_status_tbl = new int[][] {
		new int[]{ 246, 0xF002, 0 },		// 靴 (boots, level 2)
		new int[]{ 247, 0xD001, 0 },		// スパイク (spikes, level 1)
		new int[]{ 248, 0, 1 << 8 },		// 村長の靴
		new int[]{ 249, 0, 1 << 6 },		// あれ、刀よ
		new int[]{ -1, 0, 0 },
	};

	// Player special command flags per party slot, rebuilt by chk_ply_spc_ctrl.
	int[] ply_spc_flg = new int[2];

	// Animations drawn for the player in place of its walk cycle, chosen by ply_act_flg (num). img
	// -1 uses the player's own image; each frame holds for cnt frames and draws columns ptn[0]
	// and ptn[1] (-1 none) of the player's chr_ptn_tbl row; frames cut[0]..cut[1] loop.
	GCHR_PTN_CTRL[] gchr_ptn_ctrl_tbl = new GCHR_PTN_CTRL[] {
		// 落とし穴に落ちる: turns round while falling
		new GCHR_PTN_CTRL {
			num = 11, img = -1, cut = new short[]{ 0, 3 },
			tbl = new PTN_DRAW[] {
				new PTN_DRAW(3, 12, -1),
				new PTN_DRAW(3, 0, -1),
				new PTN_DRAW(3, 4, -1),
				new PTN_DRAW(3, 8, -1),
			},
		},
	};

	//-------------------------------------------------
	// 装備品のステータス  戻り値 : code に合う装備のレベル(最大)、無ければ 0
	int soubi_status_chk(GameLib app, int idx, int code) {
		int i, row, stat;
		int lv = 0;
		for (i = 0; i < 4; i++) {
			row = soubi_status_idx_get(app, idx, i);
			if (row == -1) {
				continue;
			}
			stat = soubi_status_tbl[row][1];
			if ((stat & 0xF000) == code && (stat & 0x0FFF) > lv) {
				lv = stat & 0x0FFF;
			}
		}
		return lv;
	}

	/// <summary>
	/// Row of soubi_status_tbl for slot i (weapon, armour, two accessories) of party slot idx, or -1.
	/// </summary>
	int soubi_status_idx_get(GameLib app, int idx, int i) {
		int[] soubi_base = new int[]{ 514, 522, 530, 466 };
		int chr = app.scr_hensu[269 + idx];
		int item;
		if (chr < 0) {
			return -1;
		}
		item = app.scr_hensu[soubi_base[i] + chr];
		if (item < 0) {
			return -1;
		}
		for (int row = 0; soubi_status_tbl[row][0] != -1; row++) {
			if (soubi_status_tbl[row][0] == item) {
				return row;
			}
		}
		return -1;
	}

	// 特殊コマンド  戻り値 : 0 以外で有効
	int chk_ply_spc(GameLib app, int idx, int cmd) {
		if (idx < 0 || idx >= ply_spc_flg.Length) {
			return 0;
		}
		return (ply_spc_flg[idx] >> cmd) & 1;
	}

	void chk_ply_spc_ctrl(GameLib app) {
		int idx, i, row;
		for (idx = 0; idx < ply_spc_flg.Length; idx++) {
			ply_spc_flg[idx] = 0;
			for (i = 0; i < 4; i++) {
				row = soubi_status_idx_get(app, idx, i);
				if (row != -1) {
					ply_spc_flg[idx] |= soubi_status_tbl[row][2];
				}
			}
		}
	}

	//-------------------------------------------------
	// キャラのパターン制御  戻り値 : gchr_ptn_ctrl_tbl の番号、無ければ -1
	int gchr_ptn_ctrl_idx_get(GameLib app, int num) {
		int ret = -1;
		int i;
		if (app.ply_act_num == num && (app.image_ptn[app.gchr_image_num[num]] & 0x8000) == 0) {
			for (i = 0; i < gchr_ptn_ctrl_tbl.Length; i++) {
				if (gchr_ptn_ctrl_tbl[i].num == app.ply_act_flg) {
					ret = i;
					break;
				}
			}
		}
		// An animation that is not shown starts again from its first frame.
		for (i = 0; i < gchr_ptn_ctrl_tbl.Length; i++) {
			if (i != ret) {
				gchr_ptn_ctrl_tbl[i].ptn_idx = gchr_ptn_ctrl_tbl[i].ptn_cnt = 0;
			}
		}
		return ret;
	}

	/// <summary>
	/// (x, y) is the bottom centre of the player's cell; each pattern is placed on it.
	/// </summary>
	void gchr_ptn_ctrl_draw(GameLib app, int idx, int x, int y, int pri, int alpha, int zoom) {
		GCHR_PTN_CTRL ctrl = gchr_ptn_ctrl_tbl[idx];
		PTN_DRAW ptn = ctrl.tbl[ctrl.ptn_idx];
		int num = app.plyIdx;
		int row = app.image_ptn[app.gchr_image_num[num]] & 0x7fff;
		int img = ctrl.img;
		int i, pat;

		if (img == -1) {
			img = chr_ptn_idx_tbl[app.gchr_image_num[num]][1];
		}
		for (i = 0; i < 2; i++) {
			if (ptn.ptn[i] < 0) {
				continue;
			}
			pat = chr_ptn_tbl[row][ptn.ptn[i]];
			draw_chr_sub(app, img, x - get_chr_ptn_width(app, pat) / 2, y + 1 - get_chr_ptn_height(app, pat), pat, pri, alpha, zoom);
		}
		if (app.mnuFlg == 0) {
			ctrl.ptn_cnt++;
			if (ctrl.ptn_cnt >= ptn.cnt) {
				ctrl.ptn_cnt = 0;
				ctrl.ptn_idx++;
				if (ctrl.ptn_idx > ctrl.cut[1] || ctrl.ptn_idx >= ctrl.tbl.Length) {
					ctrl.ptn_idx = ctrl.cut[0];
				}
			}
		}
	}

	//-------------------------------------------------
	// 持ち上げキャラが穴から落ちた: it is hidden, and the liftable-object save table keeps it so
	// (image 0) when the map's characters are set again.
	void lift_chr_flg_set(GameLib app, int num) {
		int slot;
		if (num <= 0) {
			return;
		}
		app.gchr_image_num[num] = 0;
		slot = sp_chr_idx_get(app, num);
		if (slot < 0 && app.gchr_char_type[num] == 4 && app.scr_hensu[1470] < KEY_DIR_6) {
			slot = app.scr_hensu[1470];
			app.scr_hensu[1514 + slot] = (short)num;
			app.scr_hensu[1470]++;
		}
		if (slot >= 0) {
			app.scr_hensu[1474 + slot] = app.gchr_x[num];
			app.scr_hensu[1494 + slot] = app.gchr_y[num];
			app.scr_hensu[1534 + slot] = 0;
			app.scr_hensu[1554 + slot] = (short)(app.gchr_muki[num] & 255);
		}
	}

	//-------------------------------------------------
	// イベント開始: the player stops where it stands.
	void scr_eve_move_suikomi_init(GameLib app) {
		int ply = app.plyIdx;
		app.gchr_object_x[ply] = app.gchr_x[ply];
		app.gchr_object_y[ply] = app.gchr_y[ply];
		if (ply < 2) {
			app.ply_fmov_x[ply] = app.gchr_x[ply] << 16;
			app.ply_fmov_y[ply] = app.gchr_y[ply] << 16;
		}
	}

	/// <summary>
	/// 吸い込み: the player is pulled onto the touched event character, centred on it, or just inside
	/// it when it is larger. The characters' own move (gchr_move_add) walks it there.
	/// </summary>
	void scr_eve_move_suikomi_req(GameLib app, int chr, int ply) {
		int x = suikomi_pos_get(app, app.gchr_x[ply], app.gchr_atr_size_x[ply], app.gchr_x[chr], app.gchr_atr_size_x[chr]);
		int y = suikomi_pos_get(app, app.gchr_y[ply], app.gchr_atr_size_y[ply], app.gchr_y[chr], app.gchr_atr_size_y[chr]);

		if (x == app.gchr_x[ply] && y == app.gchr_y[ply]) {
			return;
		}
		app.gchr_object_x[ply] = (short)x;
		app.gchr_object_y[ply] = (short)y;
		if (app.gchr_spd[ply] <= 0) {
			app.gchr_spd[ply] = (short)(60 / cel_move_cnt);
		}
	}

	int suikomi_pos_get(GameLib app, int pos, int siz, int eve_pos, int eve_siz) {
		if (siz <= 0) {
			siz = 60;
		}
		if (eve_siz <= 0) {
			eve_siz = 60;
		}
		if (eve_siz <= siz) {
			return eve_pos + (eve_siz - siz) / 2;
		}
		if (pos < eve_pos) {
			return eve_pos;
		}
		if (pos + siz > eve_pos + eve_siz) {
			return eve_pos + eve_siz - siz;
		}
		return pos;
	}

	//-------------------------------------------------
	// モンスターのパラメータ: columns 0-5 from monster_dat_tbl2, 6 on from set1_008 (as monster_set).
	int monster_status_get(GameLib app, int stat_idx, int col) {
		int size, cnt, ofs;
		byte[] buff;

		if (col < 6) {
			return monster_dat_tbl2[stat_idx][col];
		}
		buff = sysFile.fread_buff(string.Format("set1_{0:D3}", 8), out size, japan);
		if (size < 4) {
			return 0;
		}
		cnt = buff[3] << 8 | buff[2];
		ofs = 4 + (stat_idx * cnt + col - 6) * 4;
		if (col - 6 >= cnt || ofs + 3 >= size) {
			return 0;
		}
		return buff[ofs + 3] << 24 | buff[ofs + 2] << 16 | buff[ofs + 1] << 8 | buff[ofs];
	}

	//-------------------------------------------------
	// 敵出現マップ: map file kind 5 is width (byte 0), height (byte 2), then from byte 4 one signed
	// byte per cell, row by row: the map_monster_group_tbl group, or -1 for none. No file means no
	// encounters on the map.
	void map_emy_tbl_get(GameLib app, int map, int pla) {
		int x, y, d, len;
		int w = 0, h = 0;

		len = map_data_read(app, 5, gctrl_map_idx_get(app, map, pla & 15), app.any_buff);
		if (len > 4) {
			w = app.any_buff[0] & 0xff;
			h = app.any_buff[2] & 0xff;
			if (4 + w * h > len) {
				w = h = 0;
			}
		}
		for (x = 0; x < app.map_emy_data.Length; x++) {
			for (y = 0; y < app.map_emy_data[x].Length; y++) {
				app.map_emy_data[x][y] = -1;
			}
		}
		d = 4;
		for (y = 0; y < h; y++) {
			for (x = 0; x < w; x++) {
				app.map_emy_data[x][y] = app.any_buff[d++];
			}
		}
		app.map_emy_flg = (w > 0 && h > 0) ? 1 : 0;
	}

	// 重ねマップ: map file kind 1 is width (byte 0), height (byte 2), then from byte 4 two bytes per
	// cell, low byte first: an attribute index whose low byte is the overlay part (255 none),
	// then one byte per cell of the second overlay (255 none).
	void map_ex_ptn_tbl_get(GameLib app, int map, int pla) {
		int x, y, d, d2, len, v;
		int w = 0, h = 0;

		len = map_data_read(app, 1, gctrl_map_idx_get(app, map, pla), app.any_buff);
		if (len > 4) {
			w = app.any_buff[0] & 0xff;
			h = app.any_buff[2] & 0xff;
			if (4 + w * h * 2 > len) {
				w = h = 0;
			}
		}
		for (x = 0; x < app.map_ex_data.Length; x++) {
			for (y = 0; y < app.map_ex_data[x].Length; y++) {
				app.map_ex_data[x][y] = -1;
				app.map_ex2_data[x][y] = -1;
				app.map_ex_data_hit[x][y] = 0;
			}
		}
		d = 4;
		d2 = 4 + w * h * 2;
		for (y = 0; y < h; y++) {
			for (x = 0; x < w; x++) {
				v = (app.any_buff[d + 1] & 0xff) << 8 | (app.any_buff[d] & 0xff);
				d += 2;
				app.map_ex_data[x][y] = (sbyte)(v & 255);
				if ((v & 255) != 255 && v < app.chgWlk.Length) {
					app.map_ex_data_hit[x][y] = app.chgWlk[v];
				}
				if (d2 < len) {
					app.map_ex2_data[x][y] = app.any_buff[d2++];
				}
			}
		}
	}
}
