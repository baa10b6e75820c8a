using UnityEngine;
using UnityEngine.UI;

#if UNITY_EDITOR
using UnityEditor;
#endif

public partial class gameSystem {
	public const int KEY_DIR_SC_UP = 0x000c;
	public const int KEY_DIR_16 = 30;
	public const int KEY_DIR_19 = (KEY_DIR_18 + 1);
	public const int KEY_DIR_20 = (KEY_DIR_18 + 2);
	public const int KEY_DIR_22 = (KEY_DIR_18 + 4);
	public const int KEY_DIR_23 = (KEY_DIR_18 + 5);
	public const int KEY_DIR_ANA_ALL = 50;
	public const int SYS_KEY_BUTTON_ON = 0x00000100;	// b:(1<<8)


	// Pattern rows (image_ptn): four frames (chr_ptn) per facing, -1 unused; a character standing
	// still uses its row + 16. Rows 56-59: the chests, closed and open.
	short[][] chr_ptn_tbl = new short[][] {
		new short[] {0, 1, 2, 1, 3, 4, 5, 4, 6, 7, 8, 7, 9, 10, 11, 10}, new short[] {0, 1, 2, 1, 3, 4, 5, 4, 6, 7, 8, 7, 9, 10, 11, 10},
		new short[] {0, 1, 2, 1, 3, 4, 5, 4, 6, 7, 8, 7, 9, 10, 11, 10}, new short[] {0, 1, 2, 1, 3, 4, 5, 4, 6, 7, 8, 7, 9, 10, 11, 10},
		new short[] {0, 1, 2, 1, 3, 4, 5, 4, 6, 7, 8, 7, 9, 10, 11, 10}, new short[] {0, 1, 2, 1, 3, 4, 5, 4, 6, 7, 8, 7, 9, 10, 11, 10},
		new short[] {0, 1, 2, 1, 3, 4, 5, 4, 6, 7, 8, 7, 9, 10, 11, 10}, new short[] {0, 1, 2, 1, 3, 4, 5, 4, 6, 7, 8, 7, 9, 10, 11, 10},
		new short[] {0, 1, 2, 1, 3, 4, 5, 4, 6, 7, 8, 7, 9, 10, 11, 10}, new short[] {0, 1, 2, 1, 3, 4, 5, 4, 6, 7, 8, 7, 9, 10, 11, 10},
		new short[] {0, 1, 2, 1, 3, 4, 5, 4, 6, 7, 8, 7, 9, 10, 11, 10}, new short[] {0, 1, 2, 1, 3, 4, 5, 4, 6, 7, 8, 7, 9, 10, 11, 10},
		new short[] {0, 1, 2, 1, 3, 4, 5, 4, 6, 7, 8, 7, 9, 10, 11, 10}, new short[] {0, 1, 2, 1, 3, 4, 5, 4, 6, 7, 8, 7, 9, 10, 11, 10},
		new short[] {0, 1, 2, 1, 3, 4, 5, 4, 6, 7, 8, 7, 9, 10, 11, 10}, new short[] {0, 1, 2, 1, 3, 4, 5, 4, 6, 7, 8, 7, 9, 10, 11, 10},
		new short[] {0, 1, 2, 1, 3, 4, 5, 4, 6, 7, 8, 7, 9, 10, 11, 10}, new short[] {0, 1, 2, 1, 3, 4, 5, 4, 6, 7, 8, 7, 9, 10, 11, 10},
		new short[] {0, 1, 2, 1, 3, 4, 5, 4, 6, 7, 8, 7, 9, 10, 11, 10}, new short[] {0, 1, 2, 1, 3, 4, 5, 4, 6, 7, 8, 7, 9, 10, 11, 10},
		new short[] {0, 1, 2, 1, 3, 4, 5, 4, 6, 7, 8, 7, 9, 10, 11, 10}, new short[] {0, 1, 2, 1, 3, 4, 5, 4, 6, 7, 8, 7, 9, 10, 11, 10},
		new short[] {0, 1, 2, 1, 3, 4, 5, 4, 6, 7, 8, 7, 9, 10, 11, 10}, new short[] {0, 1, 2, 1, 3, 4, 5, 4, 6, 7, 8, 7, 9, 10, 11, 10},
		new short[] {0, 1, 2, 1, 3, 4, 5, 4, 6, 7, 8, 7, 9, 10, 11, 10}, new short[] {0, 1, 2, 1, 3, 4, 5, 4, 6, 7, 8, 7, 9, 10, 11, 10},
		new short[] {0, 1, 2, 1, 3, 4, 5, 4, 6, 7, 8, 7, 9, 10, 11, 10}, new short[] {0, 1, 2, 1, 3, 4, 5, 4, 6, 7, 8, 7, 9, 10, 11, 10},
		new short[] {0, 1, 2, 1, 3, 4, 5, 4, 6, 7, 8, 7, 9, 10, 11, 10}, new short[] {0, 1, 2, 1, 3, 4, 5, 4, 6, 7, 8, 7, 9, 10, 11, 10},
		new short[] {0, 1, 2, 1, 3, 4, 5, 4, 6, 7, 8, 7, 9, 10, 11, 10}, new short[] {0, 1, 2, 1, 3, 4, 5, 4, 6, 7, 8, 7, 9, 10, 11, 10},
		new short[] {0, 1, 2, 1, 3, 4, 5, 4, 6, 7, 8, 7, 9, 10, 11, 10}, new short[] {0, 1, 2, 1, 3, 4, 5, 4, 6, 7, 8, 7, 9, 10, 11, 10},
		new short[] {0, 1, 2, 1, 3, 4, 5, 4, 6, 7, 8, 7, 9, 10, 11, 10}, new short[] {0, 1, 2, 1, 3, 4, 5, 4, 6, 7, 8, 7, 9, 10, 11, 10},
		new short[] {0, 1, 2, 1, 3, 4, 5, 4, 6, 7, 8, 7, 9, 10, 11, 10}, new short[] {0, 1, 2, 1, 3, 4, 5, 4, 6, 7, 8, 7, 9, 10, 11, 10},
		new short[] {0, 1, 2, 1, 3, 4, 5, 4, 6, 7, 8, 7, 9, 10, 11, 10}, new short[] {0, 1, 2, 1, 3, 4, 5, 4, 6, 7, 8, 7, 9, 10, 11, 10},
		new short[] {0, 1, 2, 1, 3, 4, 5, 4, 6, 7, 8, 7, 9, 10, 11, 10}, new short[] {0, 1, 2, 1, 3, 4, 5, 4, 6, 7, 8, 7, 9, 10, 11, 10},
		new short[] {0, 1, 2, 1, 3, 4, 5, 4, 6, 7, 8, 7, 9, 10, 11, 10}, new short[] {0, 1, 2, 1, 3, 4, 5, 4, 6, 7, 8, 7, 9, 10, 11, 10},
		new short[] {0, 1, 2, 1, 3, 4, 5, 4, 6, 7, 8, 7, 9, 10, 11, 10}, new short[] {0, 1, 2, 1, 3, 4, 5, 4, 6, 7, 8, 7, 9, 10, 11, 10},
		new short[] {0, 1, 2, 1, 3, 4, 5, 4, 6, 7, 8, 7, 9, 10, 11, 10}, new short[] {0, 1, 2, 1, 3, 4, 5, 4, 6, 7, 8, 7, 9, 10, 11, 10},
		new short[] {0, 1, 2, 1, 3, 4, 5, 4, 6, 7, 8, 7, 9, 10, 11, 10}, new short[] {0, 1, 2, 1, 3, 4, 5, 4, 6, 7, 8, 7, 9, 10, 11, 10},
		new short[] {0, 1, 2, 1, 3, 4, 5, 4, 6, 7, 8, 7, 9, 10, 11, 10}, new short[] {0, 1, 2, 1, 3, 4, 5, 4, 6, 7, 8, 7, 9, 10, 11, 10},
		new short[] {0, 1, 2, 1, 3, 4, 5, 4, 6, 7, 8, 7, 9, 10, 11, 10}, new short[] {0, 1, 2, 1, 3, 4, 5, 4, 6, 7, 8, 7, 9, 10, 11, 10},
		new short[] {0, 1, 2, 1, 3, 4, 5, 4, 6, 7, 8, 7, 9, 10, 11, 10}, new short[] {0, 1, 2, 1, 3, 4, 5, 4, 6, 7, 8, 7, 9, 10, 11, 10},
		new short[] {18, -1, -1, -1, 18, -1, -1, -1, 18, -1, -1, -1, 18, -1, -1, -1}, new short[] {19, -1, -1, -1, 19, -1, -1, -1, 19, -1, -1, -1, 19, -1, -1, -1},
		new short[] {18, -1, -1, -1, 18, -1, -1, -1, 18, -1, -1, -1, 18, -1, -1, -1}, new short[] {19, -1, -1, -1, 19, -1, -1, -1, 19, -1, -1, -1, 19, -1, -1, -1},
		new short[] {0, 1, 2, 1, 3, 4, 5, 4, 6, 7, 8, 7, 9, 10, 11, 10}, new short[] {0, 1, 2, 1, 3, 4, 5, 4, 6, 7, 8, 7, 9, 10, 11, 10},
		new short[] {0, 1, 2, 1, 3, 4, 5, 4, 6, 7, 8, 7, 9, 10, 11, 10}, new short[] {0, 1, 2, 1, 3, 4, 5, 4, 6, 7, 8, 7, 9, 10, 11, 10},
		new short[] {0, 1, 2, 1, 3, 4, 5, 4, 6, 7, 8, 7, 9, 10, 11, 10}, new short[] {0, 1, 2, 1, 3, 4, 5, 4, 6, 7, 8, 7, 9, 10, 11, 10},
		new short[] {0, 1, 2, 1, 3, 4, 5, 4, 6, 7, 8, 7, 9, 10, 11, 10}, new short[] {0, 1, 2, 1, 3, 4, 5, 4, 6, 7, 8, 7, 9, 10, 11, 10},
		new short[] {0, 1, 2, 1, 3, 4, 5, 4, 6, 7, 8, 7, 9, 10, 11, 10}, new short[] {0, 1, 2, 1, 3, 4, 5, 4, 6, 7, 8, 7, 9, 10, 11, 10},
		new short[] {0, 1, 2, 1, 3, 4, 5, 4, 6, 7, 8, 7, 9, 10, 11, 10}, new short[] {0, 1, 2, 1, 3, 4, 5, 4, 6, 7, 8, 7, 9, 10, 11, 10},
		new short[] {0, 1, 2, 1, 3, 4, 5, 4, 6, 7, 8, 7, 9, 10, 11, 10}, new short[] {0, 1, 2, 1, 3, 4, 5, 4, 6, 7, 8, 7, 9, 10, 11, 10},
		new short[] {0, 1, 2, 1, 3, 4, 5, 4, 6, 7, 8, 7, 9, 10, 11, 10}, new short[] {0, 1, 2, 1, 3, 4, 5, 4, 6, 7, 8, 7, 9, 10, 11, 10},
		new short[] {0, 1, 2, 1, 3, 4, 5, 4, 6, 7, 8, 7, 9, 10, 11, 10}, new short[] {0, 1, 2, 1, 3, 4, 5, 4, 6, 7, 8, 7, 9, 10, 11, 10},
		new short[] {0, 1, 2, 1, 3, 4, 5, 4, 6, 7, 8, 7, 9, 10, 11, 10}, new short[] {0, 1, 2, 1, 3, 4, 5, 4, 6, 7, 8, 7, 9, 10, 11, 10},
	};
	// Per image: its pattern row (chr_ptn_tbl; the airship 108 also uses row + 16) and sprite sheet.
	short[][] chr_ptn_idx_tbl = new short[][] {
		new short[] {0, 0}, new short[] {1, 0}, new short[] {2, 0}, new short[] {3, 0}, new short[] {4, 0}, new short[] {5, 0}, new short[] {6, 0}, new short[] {7, 0},
		new short[] {8, 0}, new short[] {9, 0}, new short[] {10, 0}, new short[] {11, 0}, new short[] {12, 0}, new short[] {13, 0}, new short[] {14, 0}, new short[] {15, 0},
		new short[] {16, 0}, new short[] {17, 0}, new short[] {18, 0}, new short[] {19, 0}, new short[] {20, 0}, new short[] {21, 0}, new short[] {22, 0}, new short[] {23, 0},
		new short[] {24, 0}, new short[] {25, 0}, new short[] {26, 0}, new short[] {27, 0}, new short[] {28, 0}, new short[] {29, 0}, new short[] {30, 0}, new short[] {31, 0},
		new short[] {32, 0}, new short[] {33, 0}, new short[] {34, 0}, new short[] {35, 0}, new short[] {36, 0}, new short[] {37, 0}, new short[] {38, 0}, new short[] {39, 0},
		new short[] {40, 0}, new short[] {41, 0}, new short[] {42, 0}, new short[] {43, 0}, new short[] {44, 0}, new short[] {45, 0}, new short[] {46, 0}, new short[] {47, 0},
		new short[] {48, 0}, new short[] {49, 0}, new short[] {50, 0}, new short[] {51, 0}, new short[] {52, 0}, new short[] {53, 0}, new short[] {54, 0}, new short[] {55, 0},
		new short[] {56, 0}, new short[] {57, 0}, new short[] {58, 0}, new short[] {59, 0}, new short[] {60, 0}, new short[] {61, 0}, new short[] {62, 0}, new short[] {63, 0},
		new short[] {64, 0}, new short[] {65, 0}, new short[] {66, 0}, new short[] {67, 0}, new short[] {68, 0}, new short[] {69, 0}, new short[] {70, 0}, new short[] {71, 0},
		new short[] {72, 0}, new short[] {73, 0}, new short[] {74, 0}, new short[] {75, 0}, new short[] {76, 0}, new short[] {77, 0}, new short[] {78, 0}, new short[] {79, 0},
		new short[] {80, 0}, new short[] {81, 0}, new short[] {82, 0}, new short[] {83, 0}, new short[] {84, 0}, new short[] {85, 0}, new short[] {86, 0}, new short[] {87, 0},
		new short[] {88, 0}, new short[] {89, 0}, new short[] {90, 0}, new short[] {91, 0}, new short[] {92, 0}, new short[] {93, 0}, new short[] {94, 0}, new short[] {95, 0},
		new short[] {96, 0}, new short[] {97, 0}, new short[] {98, 0}, new short[] {99, 0}, new short[] {100, 0}, new short[] {101, 0}, new short[] {102, 0}, new short[] {103, 0},
		new short[] {60, 0}, new short[] {105, 0}, new short[] {106, 0}, new short[] {61, 0}, new short[] {62, 0}, new short[] {109, 0}, new short[] {110, 0}, new short[] {111, 0},
		new short[] {112, 0}, new short[] {113, 0}, new short[] {114, 0}, new short[] {115, 0}, new short[] {116, 0}, new short[] {117, 0}, new short[] {118, 0}, new short[] {119, 0},
		new short[] {120, 0}, new short[] {121, 0}, new short[] {122, 0}, new short[] {123, 0}, new short[] {124, 0}, new short[] {125, 0}, new short[] {126, 0}, new short[] {127, 0},
	};
	short[] dam_ptn_tbl = new short[] {18, 18};
	short[][] dam_cen_tbl = new short[][] {
		new short[] {30, 30}, new short[] {30, 30}, new short[] {30, 30}, new short[] {30, 30}, new short[] {30, 30}, new short[] {30, 30},
	};

	void gctrl_char_disp(GameLib app, int mode) {
		int draw_ene = 0;

		if (mode == 0) {
			app.gchr_up_disp_cnt = 0;

			// 通常領域のキャラを描画する
			for (int i = (app.eveChrCnt - 1); i >= 0; i--) {
				int skip_flag = 0;
				if (i == app.plyIdx && app.ply_efe_num >= 3) {
					skip_flag = 1;
				}

				if (skip_flag == 0 && i != app.ply_sub_num) {
					if (ply_npc_chk(app)==0 || ply_npc_get(app) != i) {
						if (obj_draw_chk(app, i) == true) {
							if (draw_ene == 0 && ply_disp_chk(app, i) > 0) {
								draw_ene = 1;
							}
							if (i == app.plyIdx && ply_npc_chk(app) != 0) {	// NPCも描画する
								gctrl_gchr_disp(app, ply_npc_get(app));
							}
							if (i == app.plyIdx && gchr_chk_life(app, app.ply_sub_num) == true) {	// サブキャラも描画する
								gctrl_gchr_disp(app, app.ply_sub_num);
							}

							if (gchr_chk_life(app, i) == true) {
								gctrl_gchr_disp(app, i);
							}
						}
					}
				}
			}
			SprReqSort(0, shared_data.spr_req_cnt);		// 描画優先度でソートした後
			SprReqTrans(0, shared_data.spr_req_cnt, 1);	// 描画リストを描画する

			if (app.ply_efe_cnt >= 0) {
				if (app.ply_efe_num == 3 || app.ply_efe_num == 4) {
					return;
				}
			}

			// スーパー操作キャラ
			if (app.ply_act_num > 0) {
				if (app.ply_act_flg == 7 || app.ply_act_flg == 6 || (app.scr_hensu[1434] & KEY_DIR_SC_UP) != 0) {
					gctrl_gchr_disp(app, app.ply_act_num);
				}
			}
			SprReqSort(0, shared_data.spr_req_cnt);		// 描画優先度でソートした後
			SprReqTrans(0, shared_data.spr_req_cnt, 1);	// 描画リストを描画する

			for (int i = 0; i < 10; i++) {
				if (app.brk_hit_cnt[i] > 0) {
					int img = dam_ptn_tbl[app.brk_hit_atr[i]];
					if (app.brk_hit_atr[i] == 1) {
						img += (app.brk_hit_cnt[i] & 1);
					}
					int x = app.brk_chr_x[i] + KEY_DIR_16 - app.scr_x;
					int y = app.brk_chr_y[i] + KEY_DIR_16 - app.scr_y;
					if (img == 396) {
						x -= dam_cen_tbl[5][0];
						y -= dam_cen_tbl[5][1];
					} else {
						x -= dam_cen_tbl[app.gchr_dam_atb[i]][0];
						y -= dam_cen_tbl[app.gchr_dam_atb[i]][1];
					}
					draw_chr(app, KEY_DIR_19, x, y, img, y);
					if (app.scr_flg[KEY_DIR_22] == 0 || app.scr_flg[1653] != 0) {
						if (app.mnuFlg == 0 && app.magSelFlg == 0) {	// メニュー及び魔法選択中は止める
							app.brk_hit_cnt[i]--;
						}
					}
				}
			}
			SprReqSort(0, shared_data.spr_req_cnt);		// 描画優先度でソートした後
			SprReqTrans(0, shared_data.spr_req_cnt, 1);	// 描画リストを描画する

			for (int i = 0; i < 8; i++) {
				if (app.itemDspCnt[i] == 0) {
					continue;
				}
				if (app.itemDspCnt[i] <= KEY_DIR_26 && (app.itemDspCnt[i] & 1) != 0) {	// 点滅表示させる
					continue;
				}
				int  img = app.itemDspEfe[i];
				draw_chr(app, KEY_DIR_19, app.itemDspPosX[i] / KEY_DIR_2 - app.scr_x, app.itemDspPosY[i] / KEY_DIR_2 - app.scr_y, img, app.itemDspPosY[i] / KEY_DIR_2 - app.scr_y);
			}
		}

		SprReqSort(0, shared_data.spr_req_cnt);		// 描画優先度でソートした後
		SprReqTrans(0, shared_data.spr_req_cnt, 1);	// 描画リストを描画する

		if (mode != 0) {
			for (int i = 0; i < (app.gchr_up_disp_cnt); i++) {
				draw_chr_sub(
						app,
						app.gchr_up_disp_img[i],
						app.gchr_up_disp_x[i],
						app.gchr_up_disp_y[i],
						app.gchr_up_disp_pat[i],
						app.gchr_up_disp_pri[i],
						app.gchr_up_disp_alp[i],
						app.gchr_up_disp_zom[i]
					);
			}
			bos_war_item_ckpt_draw(app);
		}
	}

	// 影を表示するか　0:非表示	1:表示
	int monster_shadow_disp_chk(GameLib app, int num) {
		int rtn = 1;
		int stat_idx = app.gchr_stat_idx[num] & 0xffff;
		if ((monster_status_get(app, stat_idx, KEY_DIR_SC_DN) & 2) != 0) {
			rtn = 0;
		}
		return	rtn;
	}

	//*****************************************************************************
	// 画面の範囲内にいるかの判定
	//*****************************************************************************
	bool chk_scr_area(GameLib app, int num, int x, int y, int ofs, int mod) {
		int	sx, sy;

		if (mod == 0) {	// char
			if ((num < 2 && app.scr_flg[KEY_DIR_1] != 0) || app.ply_act_num == num || (app.gchr_flg[num] & 0x2000) != 0) {
				return true;
			}
			sx = app.gchr_atr_size_x[num];
			sy = app.gchr_atr_size_y[num];
			if (sx <= 0) {
				sx = sy = 60;
			}
		} else {	// Tama
			sx = app.tama_size_x[num];
			sy = app.tama_size_y[num];
		}

		for (int i = 0; i <= app.scr_hensu[290]; i++) {
			if (x + sx > app.v2_scr_x[i] - ofs - 60 && x < app.v2_scr_x[i] + ofs + app.v2_scr_put_dot_size_x[i]) {
				if (y + sy > app.v2_scr_y[i] - ofs - 60 && y < app.v2_scr_y[i] + ofs + app.v2_scr_put_dot_size_y[i]) {
					return true;
				}
			}
		}

		return false;
	}

	//*****************************************************************************
	//	柔軟キャラ描画
	//*****************************************************************************
	void gchr_up_disp(GameLib app, int img, int x, int y, int pat, int pri, int alp, int zom) {
		int pt = app.gchr_up_disp_cnt;

		if (pt >= 0 && pt < 8) {
			app.gchr_up_disp_img[pt] = (short)img;
			app.gchr_up_disp_pat[pt] = (short)pat;
			app.gchr_up_disp_x[pt] = (short)x;
			app.gchr_up_disp_y[pt] = (short)y;
			app.gchr_up_disp_pri[pt] = (short)pri;
			app.gchr_up_disp_alp[pt] = (short)alp;
			app.gchr_up_disp_zom[pt] = (short)zom;

			app.gchr_up_disp_cnt++;
		}
	}

	//*****************************************************************************
	//	キャラクター描画
	//*****************************************************************************
	void gctrl_gchr_disp(GameLib app, int num) {
		int img, idx;
		int shadow_flg = 2, x, y, muki, alpha, zoom, zom, zom_flg;
		int put_flg = 0;
		int flk_pat;
		int up_flg, i, play_spec;
		int px, gp, s, wr_idx, img_idx;

		x = y = 0;
		if (app.gchr_x[num] == 0 && app.gchr_y[num] == 0) {	// 配置されていない場合は表示しない
			return;
		}
		if (num < 2 && app.scr_hensu[269 + num] < 0) {
			return;
		}
		if ((app.gchr_flg[num] & SYS_KEY_BUTTON_ON) != 0 && (app.sysTim & 1) == 0) {	// 表示オフ、オフは2回に一度
			return;
		}

		app.chr_disp_off_x = app.chr_disp_off_y = 0;

		i = 0;
		play_spec = 0;
		up_flg = -1;

		muki = app.gchr_muki[num];
		if (muki == 0x7f) {
			muki = 3;
		}

		zoom = 100;
		flk_pat = 0;
		zom = 0;
		if (num < 2) {
			if (app.chr_ptn_lock_wait[num] > 0) {
				app.chr_ptn_lock_wait[num]--;
			}
			zom_flg = app.draw_fall_line_fall[num];
		} else {
			zom_flg = app.draw_fall_line;
		}
		if (app.ply_act_num == num) {	// スーパー操作キャラの場合
			zom = 60;
		}
		if (app.draw_chr_line != 0) {
			if (app.draw_chr_zoom_idx == num || app.draw_chr_zoom_idx_sub == num || ((num < 2) && (app.scr_hensu[1434] & 0x1000) != 0)) {
				if (num < 2) {
					zoom = app.draw_chr_zoom_fall[num];
				} else {
					zoom = app.draw_chr_zoom;
				}
			}
		}

		if (app.gchr_talk_flg[num] != -1) {
			muki = app.gchr_talk_flg[num];
		}

		if (app.gchr_x[num] >= app.scr_min_x - zom && app.gchr_x[num] < app.scr_max_x + zom &&
			app.gchr_y[num] >= app.scr_min_y - zom && app.gchr_y[num] < app.scr_max_y) {	// 画面内にいる場合
			i = 1;
		}

		if (num < 2) {
			up_flg = num;
			if (chk_ply_spc(app, app.plyIdx, 0) != 0) {
				play_spec = 1;
			}
		}

		// 有効(KEY_DIR_18 == FALSE、画像が設定されていて、画像表示座標が画面内の場合
		if ((app.gchr_flg[num] & KEY_DIR_18) != 0 ||
			app.gchr_image_num[num] == 0 || chk_scr_area(app, num, app.gchr_x[num], app.gchr_y[num], 60, 0) == false) {
			return;
		}

		x = app.gchr_x[num] - app.scr_x;
		y = app.gchr_y[num] - app.scr_y;
		y -= app.gchr_z[num] / KEY_DIR_18;

		if (app.gchr_add_pru_cnt[num] != 0) {	// 横にぶれる
			x += app.gchr_add_pru[num];
		}

		if (gchr_shadow_disp(app, num, app.gchr_x[num], app.gchr_y[num]) > 0) {
			shadow_flg = 1;
		}

		if (app.gchr_image_num[num] >= KEY_DIR_MAX) {	// 画像番号がプレイヤ・NPC以外の場合
			idx = app.image_ptn[app.gchr_image_num[num]];
			if ((idx & 0x8000) == 0) {
				idx = chr_ptn_tbl[idx & 0x7fff][muki * 4 + app.gchr_ptn_cnt[num] / 2 / 3];
			} else {
				idx &= 0x7fff;
			}
			if (num == app.chr_eve_num || num == app.chr_eve_num_sub) {
				if (zom_flg != 0) {
					int fall_idx = -1;
					int eve_zoom = app.draw_chr_zoom;
					if (num == app.chr_eve_num_sub) {
						if (app.chr_eve_num == 0) {
							fall_idx = app.chr_eve_num;
							eve_zoom = app.draw_chr_zoom_fall[fall_idx];
						}
						app.draw_chr_zoom_idx_sub = num;
					} else {
						app.draw_chr_zoom_idx = num;
					}
					app.gchr_dam_cnt[num] = 0;
					app.draw_chr_line = zom_flg - app.scr_y;
					if (fall_idx != -1) {
						if (eve_zoom > 10) {
							eve_zoom -= 7;
						}
					} else {
						if (eve_zoom > 10) {
							eve_zoom -= 3;
						}
					}
					if (fall_idx != -1) {
						app.draw_chr_zoom_fall[fall_idx] = eve_zoom;
					} else {
						app.draw_chr_zoom = eve_zoom;
					}
					shadow_flg = 1;
				}
			}
			if (i != 0) {
				int img_num = app.gchr_image_num[num];
				img = chr_ptn_idx_tbl[img_num][1];
				draw_chr_sub(app, img, x, y, idx, -100, 100, zoom);
			}
			app.draw_chr_line = app.scr_put_dot_size_y;
		} else {	// 画像番号がプレイヤ・NPCの場合
			gp = ply_npc_get(app);
			px = 0;
			if (num == app.ply_sub_num || (gp > 0 && gp == num)) {
				px = -2;
			}
			if (app.gchr_char_type[num] == 1
				|| app.gchr_move_type[num] == 9
				|| app.gchr_char_type[num] == 3
				|| app.gchr_char_type[num] == 8
				|| app.gchr_char_type[num] == 10
				|| (app.gchr_dam_cnt[num] & 1) == 0
			) {
				if (num < 2 && app.scr_flg[KEY_DIR_23] != 0 && (num == app.plyIdx || (app.scr_hensu[1434] & 0x02) == 0)) {
					if (num == app.plyIdx) {
						idx = chr_ptn_tbl[KEY_DIR_27][muki * 4 + app.gchr_ptn_cnt[num] / 2 / 3];
						img_idx = chr_ptn_idx_tbl[107][1];
						draw_chr_sub(app, img_idx, x - KEY_DIR_16, y - KEY_DIR_16, idx, y + px, 100, zoom);
					}
					shadow_flg = 0;
					if (app.gchr_dmg[num] >= 0 && app.scr_hensu[11] != num) {	// ダメージを受けている
						flk_pat |= 1;
					}
					if (app.gchr_change[num] >= 0) {	// 変身中
						flk_pat |= 2;
					}
					if (up_flg != -1) {
						flk_pat |= 4;
					}
					put_flg = 1;
				} else if (app.scr_flg[KEY_DIR_23] != 0 && gp > 0 && gp == num && ply_npc_act_chk(app) != 0) {
					shadow_flg = 0;
				} else if (app.gchr_move_type[num] == 0) {
					app.image_ptn[1] = (short)(KEY_DIR_18 + num);
					s = KEY_DIR_SC_UP;
					if (num == 1) {
						s = 4;
					}
					if ((app.scr_hensu[1434] & s) != 0) {
						app.image_ptn[1] = (short)(KEY_DIR_20 + num);
						if (num == app.ply_act_num) {	// スーパー操作キャラの場合
							app.gchr_ptn_cnt[num] = app.gchr_ptn_cnt[app.plyIdx];
							shadow_flg = 1;
						}
					} else if ((app.ply_fmov_muki[num] & 4) != 0) {
						app.image_ptn[1] = (short)(KEY_DIR_22 + num);
						muki = app.ply_fmov_muki[num] & 3;
					}
					if (num == app.chr_eve_num || num == app.chr_eve_num_sub) {
						if (zom_flg != 0) {
							alpha = (num < 2) ? app.draw_chr_zoom_fall[num] : app.draw_chr_zoom;
							if (num == app.chr_eve_num_sub) {
								app.draw_chr_zoom_idx_sub = num;
							} else {
								app.draw_chr_zoom_idx = num;
							}
							app.gchr_dam_cnt[num] = 0;
							app.draw_chr_line = zom_flg - app.scr_y;
							if (num < 2) {
								if (alpha > 10) {
									alpha -= 7;
								}
							} else {
								if (alpha > 10) {
									alpha -= 3;
								}
							}
							if (num < 2) {
								app.draw_chr_zoom_fall[num] = alpha;
							} else {
								app.draw_chr_zoom = alpha;
							}
							shadow_flg = 1;
						}
					}
				}

				if (shadow_flg > 0) {
					if (i != 0) {
						img = app.gchr_image_num[num];
						idx = app.image_ptn[img];
						if (num >= 2 && img < KEY_DIR_MAX && app.gchr_spc[num] == 9 && ply_npc_chk(app) != 0 && ((app.ply_npc_muki & 0x04) != 0)) {
							idx = 1;
						}
						if (num < 2) {
							if (app.chr_ptn_lock[num] != 0L || app.suberi_key[num] != 0L) {
								if (app.chr_ptn_lock[num] != -1L || app.suberi_key[num] != 0L) {
									int key, vect;
									if (app.suberi_key[num] != 0L) {
										key = (int)app.suberi_key[num];
									} else {
										key = (int)app.chr_ptn_lock[num];
									}
									vect = key_vect_get(key);
									if (vect != -1) {
										if ((app.scr_hensu[1434] & KEY_DIR_SC_UP) != 0) {
											vect &= 3;
										} else if ((vect & 4) != 0) {
											app.image_ptn[1] = (short)(KEY_DIR_22 + num);
											vect &= 3;
										} else {
											app.image_ptn[1] = (short)(KEY_DIR_18 + num);
										}
										idx = app.image_ptn[app.gchr_image_num[num]];
										muki = vect & KEY_DIR_1;
										app.gchr_muki[num] = (sbyte)muki;
									}
								}
							}
						}
						if ((idx & 0x8000) == 0) {
							idx = chr_ptn_tbl[idx & 0x7fff][muki * 4 + app.gchr_ptn_cnt[num] / 2 / 3];
						} else {
							idx &= 0x7fff;
						}
						alpha = 100;
						if (play_spec != 0) {
							alpha = KEY_DIR_ANA_ALL;
						}
						if (app.gchr_mtk_cnt[num] > 0 && (app.sysTim >> 1 & 1) != 0) {
							alpha = alpha * 75 / 100;
						}

						wr_idx = -1;
						if (num == app.plyIdx) {
							wr_idx = gchr_ptn_ctrl_idx_get(app, num);
						}
						if (wr_idx != -1) {
							gchr_ptn_ctrl_draw(app, wr_idx, x + KEY_DIR_16, y + 59, y + px, 100, zoom);
						} else {
							img_idx = chr_ptn_idx_tbl[app.gchr_image_num[num]][1];
							if ((app.gchr_flg2[num] & KEY_DIR_18) != 0) {
								draw_chr_sub(app, img_idx, x, y, idx, y + px, app.gchr_alpha[num], zoom);
							} else {
								draw_chr_sub(app, img_idx, x, y, idx, y + px, alpha, zoom);
							}
						}

						if (app.gchr_dmg[num] >= 0 && app.scr_hensu[11] != num) {	// ダメージを受けている
							flk_pat |= 1;
						}
						if (app.gchr_change[num] >= 0) {	// 変身中
							flk_pat |= 2;
						}
						if (up_flg != -1) {
							flk_pat |= 4;
						}
					}
				}
				app.draw_chr_line = app.scr_put_dot_size_y;
			}
		}
		app.chr_disp_off_y = app.chr_disp_off_x = 0;
	}

	void ply_efe_draw_clr(GameLib app) {
		app.ply_plt_cnt = 0;
	}

}
