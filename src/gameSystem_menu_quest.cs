public partial class gameSystem {

	// クエスト（ストーリー）一覧　menu_memo の下で動く
	// have_item_list holds the quest numbers set_quest_list found, itemIdx the cursor and itemIdxSta
	// the first row shown, six rows at a time. The description of the quest under the cursor is in
	// the top window. Rows use touch keys 17-22 (15 and 16 are the tabs of menu_memo), the page
	// arrows keys 12 and 13, the page window (up to ten pages) its own touch test.
	void menu_quest_ctrl(GameLib app)
	{
		int dsp = 6;
		int max = app.have_item_list_max;
		int pages, page, jump, num, old;
		int dec = 0;

		// 項目なし　上下でタブへ
		if (max <= 0) {
			if ((app.joyCnt & 9L) != 0L) {
				snd_req_sub(app, KEY_DIR_7, 1);
				app.selOptSta = 0;
			}
			return;
		}
		pages = (max + dsp - 1) / dsp;
		page = app.itemIdxSta / dsp;
		if (page >= pages) {
			page = pages - 1;
		}

		// ページ切替（ページ窓タッチ、左右の矢印）
		jump = -1;
		num = 0;
		if (pages <= 10) {
			num = page_window_touch_ctrl(app, 480, 116, 28, 36, pages, page);
		}
		if (num > 0) {
			if (num - 1 != page) {
				jump = num - 1;
			} else {
				page_window_touch_init(app);
			}
		} else if ((app.joyTrg & _KEY_DIR_SC_UP) != 0L) {
			jump = (page + pages - 1) % pages;
		} else if ((app.joyTrg & _KEY_DIR_SC_DN) != 0L) {
			jump = (page + 1) % pages;
		}
		if (jump >= 0) {
			snd_req_sub(app, KEY_DIR_7, 1);
			app.itemIdxSta = jump * dsp;
			app.itemIdx = app.itemIdxSta;
			return;
		}

		// 行タッチ　選択中の行なら決定
		if ((app.joyCnt & 0x4C9L) == 0L && (app.joyTrg & 0x7E0000L) != 0L) {
			num = get_sc_key_idx(app.joyTrg & 0x7E0000L) - 3 + app.itemIdxSta;
			if (num < max && num != app.itemIdx) {
				snd_req_sub(app, KEY_DIR_7, 1);
				app.itemIdx = num;
				return;
			}
			dec = 1;
		}

		// 決定　次の受注中（フラグ１）の項目へ
		if ((app.joyTrg & _KEY_DIR_SELECT) != 0L || dec != 0) {
			num = get_quest_no_end_num(app, 1, app.itemIdx, 1);
			if (num >= 0 && num != app.itemIdx) {
				snd_req_sub(app, KEY_DIR_8, 1);
				app.itemIdx = num;
				if (num < app.itemIdxSta || num >= app.itemIdxSta + dsp) {
					app.itemIdxSta = num / dsp * dsp;
				}
			}
			return;
		}

		// カーソル移動　端で止まったらタブへ
		old = app.itemIdx;
		item_csr_ctrl2(app, dsp, max, 1);
		if (old == app.itemIdx && (app.joyCnt & 9L) != 0L) {
			snd_req_sub(app, KEY_DIR_7, 1);
			app.selOptSta = 0;
		}
	}

	void menu_quest_draw(GameLib app)
	{
		int dsp = 6;
		int max = app.have_item_list_max;
		int pages, page, i, idx, q, y, mode, col, key;
		string[] lines;
		string str;

		// 説明
		window_draw(app, 6, 8, 948, 102, 4, 1, 100);
		__setColor(app, 0xffffff);
		setShadowColor(app, 0);
		if (max > 0) {
			q = app.have_item_list[app.itemIdx];
			lines = japan ? quest_setumei_tbl[q] : e_quest_setumei_tbl[q];
			for (i = 0; i < lines.Length; i++) {
				drawString_sub(app, get_quest_setumei_chg(app, lines[i]), 480, 16 + i * 30, 9);
			}
		} else if (japan) {
			drawString_sub(app, "記録はありません", 480, 46, 9);
		} else {
			drawString_sub(app, "Nothing recorded yet.", 480, 46, 9);
		}

		// 件数　クエストは受注中の数も
		if (japan) {
			str = string.Format("完了 {0}／{1}", get_quest_num(app, 0, app.show_quest), get_quest_num(app, 1, app.show_quest));
			if (app.show_quest == 1) {
				str = string.Format("受注中 {0}　", app.genCnt) + str;
			}
		} else {
			str = string.Format("Done {0}/{1}", get_quest_num(app, 0, app.show_quest), get_quest_num(app, 1, app.show_quest));
			if (app.show_quest == 1) {
				str = string.Format("Active {0}  ", app.genCnt) + str;
			}
		}
		drawString_sub(app, str, 24, 120, 8);

		if (max <= 0) {
			return;
		}

		// ページ
		pages = (max + dsp - 1) / dsp;
		page = app.itemIdxSta / dsp;
		if (page >= pages) {
			page = pages - 1;
		}
		if (pages > 1) {
			// Up to ten pages get the page window, more a page number.
			if (pages <= 10) {
				page_window_draw(app, 480, 116, 28, 36, pages, page, 0, 960);
			} else {
				drawString_sub(app, string.Format("{0}/{1}", page + 1, pages), 480, 120, 9);
			}
			draw_ptn_sub2(app, 328, 10 - app.sysTim / 4 % 4, 320, 100, 100, 0, 70, 100, 0, 0, 0, 0, 0, 0);
			draw_ptn_sub2(app, 329, 900 + app.sysTim / 4 % 4, 320, 100, 100, 0, 70, 100, 0, 0, 0, 0, 0, 0);
			if (app.dialogFlg == 0) {
				sys_key_req(12, 10, 315, 50, 50, 1, 2);
				sys_key_req(13, 895, 315, 50, 50, 1, 2);
			}
		}

		// 一覧　完了は灰色、受注中は印つき
		for (i = 0; i < dsp; i++) {
			idx = app.itemIdxSta + i;
			if (idx >= max) {
				break;
			}
			q = app.have_item_list[idx];
			y = 150 + i * 66;
			mode = 8;
			col = 0;
			__setColor(app, 0xffffff);
			if (app.scr_flg[400 + q] == 2) {
				__setColor(app, 9737364);
			}
			if (idx == app.itemIdx && app.selOptSta != 0 && app.sys_save[KEY_DIR_17] != 0) {
				mode |= 0x4000;
				col = 4;
				__setColor(app, 0xffff00);
			}
			key = 17 + i;
			if (app.dialogFlg != 0) {
				key = 0;
			}
			draw_win_cur_area(app, 138, y, 684, 60, mode, col, 100, (long)key);
			if (japan) {
				drawString_sub(app, get_pname_chg(app, quest_name_tbl[q]), 480, y + 18, 9);
			} else {
				drawString_sub(app, get_pname_chg(app, e_quest_name_tbl[q]), 480, y + 18, 9);
			}
			if (app.scr_flg[400 + q] == 1 && app.show_quest == 0) {
				drawString_sub(app, japan ? "進行中" : "Now", 150, y + 18, 8);
			} else if (app.scr_flg[400 + q] == 1) {
				drawString_sub(app, japan ? "受注中" : "Active", 150, y + 18, 8);
			} else if (app.scr_flg[400 + q] == 2) {
				drawString_sub(app, japan ? "完了" : "Done", 150, y + 18, 8);
			}
		}
	}
}
