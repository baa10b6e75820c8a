using UnityEngine;

public partial class gameSystem {
	// 蜘蛛の巣
	// A web covers the hole cells of a rectangle of cells. typ 0 breaks once stood on for
	// COBWEB_BREAK_TIME frames, typ 1 never breaks. ini 0 starts woven, 1 starts torn. ptntyp is the
	// overlay map part drawn for a web cell.
	const int COBWEB_CTRL_MAX = 16;
	const int COBWEB_BREAK_TIME = 45;

	// Map number (field * 4 + place) and its webs: typ, ini, cell x, cell y, cells wide, cells high, part.
	static COBWEB_TBL[] cobweb_tbl = new COBWEB_TBL[] {
		new COBWEB_TBL(new COBWEB_DAT[] {
			new COBWEB_DAT(0, 0, 5, 5, 3, 2, 0),
			new COBWEB_DAT(1, 0, 12, 8, 2, 2, 0),
		}, 4),
	};

	COBWEB_CTRL[] cobweb_ctrl = new COBWEB_CTRL[COBWEB_CTRL_MAX];
	int cobweb_ctrl_cnt;
	int cobweb_map_num = -1;

	/// <summary>
	/// Builds the webs of the map in mapNum once its map data is loaded (coroutine_pha 0). Every
	/// cobweb method calls this first, so a map change is picked up on first use.
	/// </summary>
	void cobweb_init_chk(GameLib app) {
		if (cobweb_map_num == app.mapNum || coroutine_pha != 0) {
			return;
		}
		cobweb_map_num = app.mapNum;
		cobweb_ctrl_cnt = 0;
		for (int i = 0; i < cobweb_tbl.Length; i++) {
			if (cobweb_tbl[i].mapNum != app.mapNum) {
				continue;
			}
			for (int j = 0; j < cobweb_tbl[i].adr.Length && cobweb_ctrl_cnt < COBWEB_CTRL_MAX; j++) {
				cobweb_ctrl_set(app, cobweb_tbl[i].adr[j]);
			}
		}
	}

	void cobweb_ctrl_set(GameLib app, COBWEB_DAT dat) {
		COBWEB_CTRL ctrl = new COBWEB_CTRL();
		int cx, cy, chip;

		ctrl.typ = dat.typ;
		ctrl.ini = dat.ini;
		ctrl.ptntyp = dat.ptntyp;
		ctrl.posX = dat.posX;
		ctrl.posY = dat.posY;
		ctrl.cntX = dat.sizX;
		ctrl.cntY = dat.sizY;
		ctrl.sizX = (short)(dat.sizX * 60);
		ctrl.sizY = (short)(dat.sizY * 60);
		ctrl.mapX = (short)(dat.posX * 60);
		ctrl.mapY = (short)(dat.posY * 60);
		ctrl.tcb = new COBWEB_TCB[ctrl.cntX * ctrl.cntY];
		for (cy = 0; cy < ctrl.cntY; cy++) {
			for (cx = 0; cx < ctrl.cntX; cx++) {
				COBWEB_TCB tcb = new COBWEB_TCB();
				tcb.ptn_mem = -1;
				if (ctrl.posX + cx < app.map_size_x && ctrl.posY + cy < app.map_size_y) {
					chip = app.map_data[ctrl.posX + cx][ctrl.posY + cy] & 4095;
					// Only hole cells carry a web.
					if (chip >= app.atrWlk[KEY_DIR_7] && chip <= app.atrWlk[3]) {
						tcb.ptn_mem = 0;
					}
				}
				tcb.ptn = -1;
				if (ctrl.ini == 0) {
					tcb.ptn = tcb.ptn_mem;
				}
				tcb.par = (sbyte)cobweb_ctrl_cnt;
				ctrl.tcb[cy * ctrl.cntX + cx] = tcb;
			}
		}
		cobweb_ctrl[cobweb_ctrl_cnt] = ctrl;
		cobweb_ctrl_cnt++;
	}

	/// <summary>
	/// The web control holding the cell under pixel (x, y) and that cell's index, or -1.
	/// </summary>
	int cobweb_idx_get(GameLib app, int x, int y, out int cel) {
		cel = -1;
		cobweb_init_chk(app);
		if (x < 0 || y < 0) {
			return -1;
		}
		for (int i = 0; i < cobweb_ctrl_cnt; i++) {
			COBWEB_CTRL ctrl = cobweb_ctrl[i];
			if (x >= ctrl.mapX && x < ctrl.mapX + ctrl.sizX && y >= ctrl.mapY && y < ctrl.mapY + ctrl.sizY) {
				cel = (y - ctrl.mapY) / 60 * ctrl.cntX + (x - ctrl.mapX) / 60;
				return i;
			}
		}
		return -1;
	}

	COBWEB_TCB pos_cobweb_tcb_get(GameLib app, int x, int y) {
		int cel;
		int idx = cobweb_idx_get(app, x, y, out cel);
		if (idx == -1) {
			return null;
		}
		return cobweb_ctrl[idx].tcb[cel];
	}

	// 戻り値 : 破れていない巣のある制御番号、無ければ -1
	int cobweb_pos_chk(GameLib app, int x, int y) {
		int cel;
		int idx = cobweb_idx_get(app, x, y, out cel);
		if (idx != -1 && cobweb_ctrl[idx].tcb[cel].ptn == -1) {
			idx = -1;
		}
		return idx;
	}

	/// <summary>
	/// (x, y) is the top left of a cell-sized character; its centre decides whether it walks on a
	/// web, which slows it.
	/// </summary>
	int cobweb_speed_down_chk(GameLib app, int x, int y) {
		return cobweb_pos_chk(app, x + KEY_DIR_16, y + KEY_DIR_16);
	}

	/// <summary>
	/// Arriving on a breakable web starts its timer; cobweb_draw counts it down and tears the web,
	/// after which the cell is a hole again.
	/// </summary>
	void cobweb_timer_chk(GameLib app, int x, int y) {
		int cel;
		int idx = cobweb_idx_get(app, x, y, out cel);
		if (idx == -1 || cobweb_ctrl[idx].typ != 0) {
			return;
		}
		COBWEB_TCB tcb = cobweb_ctrl[idx].tcb[cel];
		if (tcb.ptn != -1 && tcb.act == 0) {
			tcb.act = 1;
			tcb.timer = COBWEB_BREAK_TIME;
		}
	}

	void cobweb_draw(GameLib app) {
		int i, cx, cy, x, y;
		bool move = app.mnuFlg == 0 && app.scr_flg[KEY_DIR_22] == 0;

		cobweb_init_chk(app);
		for (i = 0; i < cobweb_ctrl_cnt; i++) {
			COBWEB_CTRL ctrl = cobweb_ctrl[i];
			for (cy = 0; cy < ctrl.cntY; cy++) {
				for (cx = 0; cx < ctrl.cntX; cx++) {
					COBWEB_TCB tcb = ctrl.tcb[cy * ctrl.cntX + cx];
					if (tcb.act != 0 && move) {
						tcb.timer--;
						if (tcb.timer <= 0 || tcb.ptn == -1) {
							tcb.act = 0;
							tcb.ptn = -1;
						}
					}
					if (tcb.ptn == -1) {
						continue;
					}
					x = ctrl.mapX + cx * 60 - app.scr_x + app.map_write_ofx + app.map_stop_err_ofx - screen_ofx;
					y = ctrl.mapY + cy * 60 - app.scr_y + app.map_write_ofy - screen_ofy;
					// A web about to tear shakes by 2 pixels every other frame.
					if (tcb.act != 0 && (tcb.timer & 2) != 0) {
						x += 2;
					}
					drawImageMapUP(app, ctrl.ptntyp + tcb.ptn, x, y, 0, 0, 60, 60);
				}
			}
		}
	}
}
