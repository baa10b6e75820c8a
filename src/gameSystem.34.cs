/*
 * Loads a map's tile sheets and builds its walk-attribute lookup tables. It also keeps a scroll
 * position following a target and draws the visible tile grid each frame. gctrl_map_png_set reads
 * the cached attribute bytes into chgWlk and renumbers them, grouped by attribute in a fixed
 * order. It records each attribute's range in atrWlk and its count in atrWlkCnt, then loads the
 * image sheets. gctrl_scroll_map and gctrl_scroll_base_pos_get set scr_now_x/y inside the
 * scr_min/scr_max bounds, wrapping the player on looping maps; gctrl_scr_map_write eases
 * scr_x/scr_y toward scr_now plus add_scr and passes them to gctrl_map_write, which walks the
 * 60-pixel cells and draws each part. mini_map_write saves the scroll fields, runs the same chain
 * at mini-map size with put_mode 999, draws markers, and restores what it saved.
 */
using UnityEngine;

public partial class gameSystem
{
	//マップ画像セット

	private void gctrl_map_png_set(gameSystem.GameLib app, int map_no, int pla_no)
	{
		GSYS.route_ctrl_init(1);
		game_q_save_wait = 3L;
		// Only map 0 turns on looping; gctrl_scroll_map wraps the player position only when
		// scr_loop_flg is nonzero.
		app.scr_loop_flg = 0;
		if (map_no == 0) {
			app.scr_loop_flg = 1;
		}
		int tblIdx;
		int idx;
		int chgIdx;

		// sys_flag_3gs is cleared while images load and put back from saveFlag3gs at the end;
		// sys_spc_col_flg is held at 2 until it is reset to 0.
		int saveFlag3gs = shared_data.sys_flag_3gs;
		shared_data.sys_flag_3gs = 0;
		shared_data.sys_spc_col_flg = 2;
		gameSystem self = this;
		int fileOfs;
		int cashNo;
		int cashSize;
		int atrNext;
		int hitCnt;
		sbyte[] cashBuff;
		int[] atrOrder;
		int firstIdx;
		int atr;
		int atrAlt;
		short wlkIdx;
		short maxWlk;
		short fillIdx;
		short fillWlk;
		int zero;
		kumo_stop = zero = 0;
		app.mini_map_wait = zero;
		// The row of map_atr_file_table picked here holds the attribute file in element 0, two
		// image sheets in 1 and 2, and an optional sheet in 3.
		tblIdx = map_file_tbl_idx_get(app, map_no, pla_no);
		fileOfs = 0;
		app.map_png_num = (sbyte)tblIdx;
		Iimage_free(KEY_DIR_ANA_ALL);
		// Attribute codes are handled in this order until the -1 terminator, and atrNext keeps
		// counting across all of them. So the order decides which run of sequence numbers each
		// attribute gets.
		atrOrder = new int[]{KEY_DIR_9, 0, 2, KEY_DIR_7, 3, 4, 5, 6, 7, 1, KEY_DIR_6, KEY_DIR_8, 8, 9, 10, 11, KEY_DIR_SC_UP, KEY_DIR_SC_DN, 14, KEY_DIR_1, KEY_DIR_2, KEY_DIR_3, KEY_DIR_4, KEY_DIR_5, -1};
		cashSize = 0;
		// If the cache lookup gives -1, cashBuff stays null, every chgWlk entry stays -1 and no
		// attribute finds a hit.
		cashNo = file_cash_set(map_atr_file_table[tblIdx][0]);
		cashBuff = null;
		if (cashNo != -1) {
			cashSize = file_cash_size_get(cashNo);
			cashBuff = file_cash_buff_get(cashNo);
		}
		app.chgWlkCnt = 0;
		idx = 0;
		// Each entry of the 600-entry tables is cleared, and the attribute bytes from offset 123
		// are copied in as 0..255. Because chgWlkCnt rises in step with idx, copying stops at
		// min(600, cashSize - 123) entries; for example, a 300-byte file gives 177 entries.
		while (idx < 600) {
			app.atrWlk[idx] = 0;
			app.atrWlkCnt[idx] = 0;
			app.chgWlk[idx] = -1;
			if (cashNo != -1 && idx < cashSize - 123) {
				app.chgWlk[(int)app.chgWlkCnt] = (short)(cashBuff[idx + 123] & 255);
				app.chgWlkCnt++;
			}
			idx++;
		}
		atrNext = 0;
		idx = 0;
		// Each entry equal to atr, or to its alternate code atr + KEY_DIR_20, is replaced by the
		// running number atrNext with bit 15 set, plus bit 14 for the alternate. For example, if
		// the first attribute matches entries 5 and 9, they become 0|0x8000 and 1|0x8000 and
		// atrNext becomes 2. The set bit 15 makes the short negative, so later passes cannot match
		// it again.
		while (atrOrder[idx] != -1) {
			atr = atrOrder[idx];
			atrAlt = atr + KEY_DIR_20;
			hitCnt = 0;
			firstIdx = -1;
			app.atrWlk[atr] = 0;
			app.atrWlkCnt[atr] = 0;
			for (chgIdx = 0; chgIdx < 600; chgIdx++) {
				if (app.chgWlk[chgIdx] == atr || app.chgWlk[chgIdx] == atrAlt) {
					// The first KEY_DIR_6 hit gives attribute 1 its starting sequence number,
					// unless an earlier pass already made atrWlk[1] nonzero.
					if (atr == KEY_DIR_6 && app.atrWlk[1] == 0 && atrNext > 0) {
						app.atrWlk[1] = (short)atrNext;
					}
					if (firstIdx == -1) {
						firstIdx = atrNext;
					}
					if (app.chgWlk[chgIdx] == atrAlt) {
						app.chgWlk[chgIdx] = (short)(atrNext | 32768 | 16384);
					} else {
						app.chgWlk[chgIdx] = (short)(atrNext | 32768);
					}
					atrNext++;
					hitCnt++;
				}
			}
			// Case 23 stores the first number of its run in atrWlkStiStart and one past the last
			// in atrWlk. Every other case stores the last number, atrNext - 1.
			if (hitCnt > 0) {
				switch (atr) {
					case 23:
						app.atrWlkStiStart = (short)firstIdx;
						app.atrWlk[atr] = (short)atrNext;
						break;
					case 22:
						app.atrWlk[atr] = (short)(atrNext - 1);
						break;
					case 20:
					case 21:
					case 1:
						app.atrWlk[atr] = (short)(atrNext - 1);
						break;
					case 8:
					case 9:
					case 10:
					case 11:
						app.atrWlk[atr] = (short)(atrNext - 1);
						break;
					default:
						app.atrWlk[atr] = (short)(atrNext - 1);
						break;
				}
				app.atrWlkCnt[atr] = (short)hitCnt;
			} else if (atr == KEY_DIR_8) {
				if (firstIdx != -1) {
					app.atrWlk[atr] = (short)firstIdx;
				} else {
					app.atrWlk[atr] = (short)atrNext;
				}
			}
			idx++;
		}
		// Zero entries fall back along a chain. KEY_DIR_7 takes atrWlk[3] - 1, then atrWlk[7],
		// then 599, the top of the 600 range. For example, atrWlk[3] = 1 gives 0, so it falls
		// through to atrWlk[7].
		if (app.atrWlk[KEY_DIR_7] == 0) {
			app.atrWlk[KEY_DIR_7] = (short)(app.atrWlk[3] - 1);
			if (app.atrWlk[KEY_DIR_7] <= 0) {
				app.atrWlk[KEY_DIR_7] = app.atrWlk[7];
				if (app.atrWlk[KEY_DIR_7] == 0) {
					app.atrWlk[KEY_DIR_7] = 599;
				}
			}
		}
		if (app.atrWlk[KEY_DIR_6] == 0) {
			app.atrWlk[KEY_DIR_6] = app.atrWlk[7];
			if (app.atrWlk[KEY_DIR_6] == 0) {
				app.atrWlk[KEY_DIR_6] = app.atrWlk[KEY_DIR_7];
			}
		}
		if (app.atrWlk[1] == 0) {
			app.atrWlk[1] = app.atrWlk[KEY_DIR_6];
			if (app.atrWlk[1] == 599) {
				app.atrWlk[1] = app.atrWlk[0];
			}
		}
		if (app.atrWlk[2] == 0) {
			app.atrWlk[2] = app.atrWlk[1];
		}
		// The bit-15 mark is stripped, leaving the sequence number and the bit-14 alternate flag.
		// Unmatched entries keep their raw byte value, or -1.
		idx = 0;
		while (idx < 600) {
			if (app.chgWlk[idx] != -1 && (app.chgWlk[idx] & 32768) != 0) {
				app.chgWlk[idx] &= 32767;
			}
			idx++;
		}
		// Only when the KEY_DIR_SC_UP entry exceeds the KEY_DIR_1 entry is each zero slot from
		// KEY_DIR_SC_UP to KEY_DIR_1 filled with the largest value in that span.
		if (app.atrWlk[KEY_DIR_SC_UP] > app.atrWlk[KEY_DIR_1]) {
			maxWlk = -1;
			wlkIdx = KEY_DIR_SC_UP;
			while (wlkIdx <= KEY_DIR_1) {
				if (maxWlk < app.atrWlk[(int)wlkIdx]) {
					maxWlk = app.atrWlk[(int)wlkIdx];
				}
				wlkIdx += 1;
			}
			wlkIdx = KEY_DIR_SC_UP;
			while (wlkIdx <= KEY_DIR_1) {
				if (app.atrWlk[(int)wlkIdx] == 0) {
					app.atrWlk[(int)wlkIdx] = maxWlk;
				}
				wlkIdx += 1;
			}
		}
		// Zero slots from 8 to KEY_DIR_5 are forward-filled: each takes the last nonzero value
		// before it, seeded with atrWlk[KEY_DIR_8] + 1. For example, with a seed of 31, [8]=0,
		// [9]=40, [10]=0 becomes 31, 40, 40.
		fillWlk = (short)(app.atrWlk[KEY_DIR_8] + 1);
		fillIdx = 8;
		while (fillIdx <= KEY_DIR_5) {
			if (app.atrWlk[(int)fillIdx] == 0) {
				app.atrWlk[(int)fillIdx] = fillWlk;
			} else {
				fillWlk = app.atrWlk[(int)fillIdx];
			}
			fillIdx += 1;
		}
		// Group hit counts for three bands of four attributes each, summed from atrWlkCnt.
		app.atrCnt_hedge_hit = app.atrWlkCnt[8] + app.atrWlkCnt[9] + app.atrWlkCnt[10] + app.atrWlkCnt[11];
		app.atrCnt_L_hit = app.atrWlkCnt[KEY_DIR_SC_UP] + app.atrWlkCnt[KEY_DIR_SC_DN] + app.atrWlkCnt[14] + app.atrWlkCnt[KEY_DIR_1];
		app.atrCnt_blk_hit = app.atrWlkCnt[KEY_DIR_2] + app.atrWlkCnt[KEY_DIR_3] + app.atrWlkCnt[KEY_DIR_4] + app.atrWlkCnt[KEY_DIR_5];
		// Sheet 2 goes to KEY_DIR_ANA_ALL2 and sheet 1 to KEY_DIR_ANA_ALL, which was freed
		// earlier. Slot 57 is emptied and refilled only when the row has a fourth entry.
		Iimage_free(KEY_DIR_ANA_ALL2);
		image_set_png(app, map_atr_file_table[tblIdx][2 + fileOfs], KEY_DIR_ANA_ALL2);
		image_set_png(app, map_atr_file_table[tblIdx][1 + fileOfs], KEY_DIR_ANA_ALL);
		image_delete(app, 57);
		if (map_atr_file_table[tblIdx].Length > 3) {
			image_set_png(app, map_atr_file_table[tblIdx][3 + fileOfs], 57);
		}
		app.map_haba = KEY_DIR_3;
		shared_data.sys_flag_3gs = saveFlag3gs;
		shared_data.sys_spc_col_flg = 0;
	}

	//マップスクロール

	private void gctrl_scroll_map(gameSystem.GameLib app, int xpos, int ypos, int sofsx, int sofsy, int ssizex, int ssizey, int mode)
	{
		int diff;
		int restX;
		int restY;
		int oldScrX;
		// In mode 0 with scr_flg[KEY_DIR_SC_DN] set, scr_now follows view_x/view_y directly. It is
		// clamped only on the side it moved toward, and not at all when scr_flg[63] is set.
		if (mode == 0 && app.scr_flg[KEY_DIR_SC_DN] != 0) {
			oldScrX = app.scr_now_x;
			diff = app.view_x - app.scr_now_x;
			if (diff > 0) {
				app.scr_now_x = app.view_x;
				if (app.scr_flg[63] == 0 && app.scr_now_x > app.scr_max_x - app.scr_put_dot_size_x) {
					app.scr_now_x = app.scr_max_x - app.scr_put_dot_size_x;
				}
			} else if (diff < 0) {
				app.scr_now_x = app.view_x;
				if (app.scr_flg[63] == 0 && app.scr_now_x < app.scr_min_x) {
					app.scr_now_x = app.scr_min_x;
				}
			}
			diff = app.view_y - app.scr_now_y;
			if (diff > 0) {
				app.scr_now_y = app.view_y;
				if (app.scr_flg[63] == 0 && app.scr_now_y > app.scr_max_y - app.scr_put_dot_size_y) {
					app.scr_now_y = app.scr_max_y - app.scr_put_dot_size_y;
				}
			} else if (diff < 0) {
				app.scr_now_y = app.view_y;
				if (app.scr_flg[63] == 0 && app.scr_now_y < app.scr_min_y) {
					app.scr_now_y = app.scr_min_y;
				}
			}
		} else {
			// Otherwise the view is centred on xpos/ypos plus KEY_DIR_16; with a 600-pixel view
			// width, scr_now_x = xpos - 300 + KEY_DIR_16.
			oldScrX = app.scr_now_x;
			app.scr_now_x = xpos - app.scr_put_dot_size_x / 2 + KEY_DIR_16;
			app.scr_now_y = ypos - app.scr_put_dot_size_y / 2 + KEY_DIR_16;
			int loopFlg = 0;
			int loopMargin = 600;
			int plyX = app.gchr_x[app.plyIdx];
			int plyY = app.gchr_y[app.plyIdx];
			int ofsX;
			int ofsY;
			// On looping maps, a player within 600 pixels of an edge is moved to the matching spot
			// near the opposite edge. For example, with min 0 and max 6000, plyX 100 is 500 past
			// the margin, so plyX becomes 6000 - 600 - 500 = 4900. Bits 1 and 4 mark horizontal
			// wraps, bits 2 and 8 vertical ones.
			if (app.scr_loop_flg != 0) {
				if (plyX < app.scr_min_x + loopMargin) {
					int overL = app.scr_min_x + loopMargin - plyX;
					plyX = app.scr_max_x - loopMargin - overL;
					loopFlg |= 1;
				} else if (plyX > app.scr_max_x - loopMargin) {
					int overR = plyX - (app.scr_max_x - loopMargin);
					plyX = app.scr_min_x + loopMargin + overR;
					loopFlg |= 4;
				}
			} else if (app.scr_flg[63] == 0) {
				if (app.scr_now_x < app.scr_min_x) {
					app.scr_now_x = app.scr_min_x;
				} else if (app.scr_now_x + app.scr_put_dot_size_x >= app.scr_max_x) {
					app.scr_now_x = app.scr_max_x - app.scr_put_dot_size_x;
				}
			}
			if (app.scr_loop_flg != 0) {
				if (plyY < app.scr_min_y + loopMargin) {
					int overU = app.scr_min_y + loopMargin - plyY;
					plyY = app.scr_max_y - loopMargin - overU;
					loopFlg |= 2;
				} else if (plyY > app.scr_max_y - loopMargin) {
					int overD = plyY - (app.scr_max_y - loopMargin);
					plyY = app.scr_min_y + loopMargin + overD;
					loopFlg |= 8;
				}
			} else if (app.scr_flg[63] == 0) {
				if (app.scr_now_y < app.scr_min_y) {
					app.scr_now_y = app.scr_min_y;
				} else if (app.scr_now_y + app.scr_put_dot_size_y >= app.scr_max_y) {
					app.scr_now_y = app.scr_max_y - app.scr_put_dot_size_y;
				}
			}
			// The wrap shift becomes ofsX/ofsY, and map-top objects, plus the queued next position
			// when there is one, are moved by the same amount. After that the player is warped, so
			// everything keeps the same relative placement.
			if (loopFlg != 0) {
				ofsX = ofsY = 0;
				if ((loopFlg & 5) != 0) {
					ofsX = plyX - app.gchr_x[app.plyIdx];
				}
				if ((loopFlg & 10) != 0) {
					ofsY = plyY - app.gchr_y[app.plyIdx];
				}
				map_top_obj_ofs_add(app, ofsX, ofsY);
				if (app.sys_save[KEY_DIR_14] == 1) {
					if (app.ply_next_pos_x != -1 || app.ply_next_pos_y != -1) {
						ply_next_pos_add(app, ofsX, ofsY);
					}
				}
				gctrl_chara_worp(app, app.plyIdx, (short)plyX, (short)plyY, app.gchr_muki[app.plyIdx]);
				if (app.sys_save[KEY_DIR_14] == 0) {
					route_search_loop(app, loopFlg, loopMargin);
				}
			}
		}
		// When the map is no wider than ssizex, restX is zero or negative and halving it centres
		// the map. For example, a 480-pixel map in a 600-pixel view gives restX -120, so scr_now_x
		// = scr_min_x - 60. This overrides both paths above.
		restX = app.scr_max_x - app.scr_min_x - ssizex;
		restY = app.scr_max_y - app.scr_min_y - ssizey;
		if (restX <= 0) {
			restX /= 2;
			app.scr_now_x = app.scr_min_x + restX;
		}
		if (restY <= 0) {
			restY /= 2;
			app.scr_now_y = app.scr_min_y + restY;
		}
		// The wind effect is reset only when the horizontal scroll actually changed.
		if (app.map_top_obj_wind_flg != 0 && oldScrX != app.scr_now_x) {
			map_top_obj_wind_set(app, app.map_top_obj_wind_flg - 1);
		}
		app.add_scr_x_work = 0;
		app.add_scr_y_work = 0;
		// A pending next_sroll_init drops any extra scroll offset; any mode other than 0 clears
		// both the offsets and their work values.
		if (app.next_sroll_init > 0) {
			app.add_scr_x = app.add_scr_y = 0;
		}
		mini_map_posi = -1;
		if (mode == 0) {
		} else {
			app.add_scr_x_work = 0;
			app.add_scr_y_work = 0;
			app.add_scr_x = 0;
			app.add_scr_y = 0;
		}
		// Raising map_rewrite_flg makes the next gctrl_scr_map_write call draw.
		app.map_rewrite_flg = 1;
	}

	//マップスクロール元設定

	private void gctrl_scroll_base_pos_get(gameSystem.GameLib app, int xpos, int ypos)
	{
		// A dead zone of half a cell is kept around the view centre, and the view moves only
		// enough to put the target at its edge. For example, with 60-pixel cells, centre 1000 and
		// xpos 1050, diff is 50 > 30, so scr_now_x rises by 20. The subtraction of a negative
		// half-cell adds 30 on the left side.
		int diff = xpos - (app.scr_now_x + app.scr_put_dot_size_x / 2);
		if (diff > app.map_cel_size / 2) {
			app.scr_now_x += diff - app.map_cel_size / 2;
			if (app.scr_now_x > app.scr_max_x - app.scr_put_dot_size_x) {
				app.scr_now_x = app.scr_max_x - app.scr_put_dot_size_x;
			}
		}
		if (diff < -app.map_cel_size / 2) {
			app.scr_now_x += diff - -app.map_cel_size / 2;
			if (app.scr_now_x < app.scr_min_x) {
				app.scr_now_x = app.scr_min_x;
			}
		}
		diff = ypos - (app.scr_now_y + app.scr_put_dot_size_y / 2);
		if (diff > app.map_cel_size / 2) {
			app.scr_now_y += diff - app.map_cel_size / 2;
			if (app.scr_now_y > app.scr_max_y - app.scr_put_dot_size_y) {
				app.scr_now_y = app.scr_max_y - app.scr_put_dot_size_y;
			}
		}
		if (diff < -app.map_cel_size / 2) {
			app.scr_now_y += diff - -app.map_cel_size / 2;
			if (app.scr_now_y < app.scr_min_y) {
				app.scr_now_y = app.scr_min_y;
			}
		}
	}

	//マップスクロール元設定(X)

	private int gctrl_scroll_base_x_get(gameSystem.GameLib app, int xpos, int siz)
	{
		// The span of width siz is centred in the view, then clamped. For example, a 600-pixel
		// view, siz 60 and xpos 1000 give 730. The upper bound is tested first, so it wins when
		// both bounds apply.
		int pos = xpos - (app.scr_put_dot_size_x - siz) / 2;
		if (pos > app.scr_max_x - app.scr_put_dot_size_x) {
			pos = app.scr_max_x - app.scr_put_dot_size_x;
		} else if (pos < app.scr_min_x) {
			pos = app.scr_min_x;
		}
		return pos;
	}

	//マップスクロール元設定(Y)

	private int gctrl_scroll_base_y_get(gameSystem.GameLib app, int ypos, int siz)
	{
		int pos = ypos - (app.scr_put_dot_size_y - siz) / 2;
		if (pos > app.scr_max_y - app.scr_put_dot_size_y) {
			pos = app.scr_max_y - app.scr_put_dot_size_y;
		} else if (pos < app.scr_min_y) {
			pos = app.scr_min_y;
		}
		return pos;
	}

	//マップ配置

	private void gctrl_scr_map_write(gameSystem.GameLib app, int xpos, int ypos, int put_mode)
	{
		if (app.map_size_x == 0) {
			return;
		}
		// Drawing happens only for the mini-map (999), after a scroll change, or when bit 0 of
		// cptDrw is set.
		if (put_mode == 999 || app.map_rewrite_flg != 0 || (app.cptDrw & 1) != 0) {
			int difX;
			int difY;
			int shakeX;
			int shakeY;
			int shakeIdx;
			if (put_mode == 0 || put_mode == 999) {
				int absX = difX = app.scr_now_x + app.add_scr_x - app.scr_x;
				int absY = difY = app.scr_now_y + app.add_scr_y - app.scr_y;
				if (absX < 0) {
					absX *= -1;
				}
				if (absY < 0) {
					absY *= -1;
				}
				// The view snaps to its target when next_sroll_init is pending, scr_x equals
				// -9999, or the gap exceeds 300 pixels on either axis. Only the snap path counts
				// next_sroll_init down.
				if (app.next_sroll_init != 0 || app.scr_x == -9999 || absX > 300 || absY > 300) {
					app.scr_x = app.scr_now_x + app.add_scr_x;
					app.scr_y = app.scr_now_y + app.add_scr_y;
					if (app.next_sroll_init > 0) {
						app.next_sroll_init--;
					}
				} else {
					// moveMax is the per-call step: 600 when following the view, otherwise 60 /
					// cel_move_cnt, doubled under the shown speed and flag conditions. For
					// example, cel_move_cnt 4 gives 15, or 30 when doubled.
					int moveMax;
					if (put_mode == 0 && app.scr_flg[KEY_DIR_SC_DN] != 0) {
						moveMax = 600;
					} else {
						moveMax = 60 / cel_move_cnt;
						if (app.worpWalk == 0 && !Scr_lock_chk(app) && app.pshChr == -1) {
							if (speed_max_chk(app) != 0 || app.scr_flg[KEY_DIR_23] != 0 || (app.gchr_flg[app.plyIdx] & SYS_KEY_BUTTON_MOVE_END) != 0) {
								moveMax = 60 / cel_move_cnt * 2;
							}
						}
					}
					// If the gap plus add_scr_x_work fits in one step, scr_x lands on the target.
					// Otherwise it moves moveMax toward it; for example, difX -100 with work 0 and
					// moveMax 15 changes scr_x by -15.
					if (absX + app.add_scr_x_work <= moveMax) {
						app.scr_x = app.scr_now_x + app.add_scr_x;
					} else {
						if (absX + app.add_scr_x_work > moveMax) {
							absX = moveMax - app.add_scr_x_work;
						}
						if (difX < 0) {
							absX *= -1;
						}
						app.scr_x += absX + app.add_scr_x_work;
					}
					if (absY + app.add_scr_y_work <= moveMax) {
						app.scr_y = app.scr_now_y + app.add_scr_y;
					} else {
						if (absY + app.add_scr_y_work > moveMax) {
							absY = moveMax - app.add_scr_y_work;
						}
						if (difY < 0) {
							absY *= -1;
						}
						app.scr_y += absY + app.add_scr_y_work;
					}
				}
			}
			// During effect 7, shake offsets cycle through six shake_pos_tbl entries by elapsed
			// effect time. In mode 0 the whole screen is first filled with color 0.
			shakeX = shakeY = 0;
			if (put_mode == 0 || put_mode == 1 || put_mode == 2 || put_mode == 3) {
				if (app.efe_draw_flg == 7 && app.efe_draw_time > 1) {
					shakeIdx = (app.efe_draw_st_time - app.efe_draw_time) % 6;
					shakeX = shake_pos_tbl[shakeIdx][0];
					shakeY = shake_pos_tbl[shakeIdx][1];
					if (put_mode == 0) {
						__setColor(app, 0);
						shared_data.fill_tex_no = -1;
						_fillRect(-screen_ofx, -screen_ofy, screen_width, screen_height);
					}
				}
			}
			gctrl_map_write(app, app.map_rewrite_flg, xpos, ypos, app.scr_x + shakeX, app.scr_y + shakeY, app.scr_put_size_x, app.scr_put_size_y, put_mode);
		}
	}

	//マップ単位で引数渡し版

	private void gctrl_map_write(gameSystem.GameLib app, int mode, int wx, int wy, int sx, int sy, int sizex, int sizey, int put_mode)
	{
		int putX;
		int putY;
		int startPutY;
		int startMapY;
		int minCelX;
		int maxCelX;
		int minCelY;
		int maxCelY;
		int srcOfsX;
		int srcOfsY;
		int startSrcOfsY;
		int cutW;
		int cutH;
		int startCutH;
		int saveFlag3gs;
		int parts;
		int over;
		int work;
		int aniIdx;
		int aniPtnCnt;
		int aniWait;
		int aniParts;
		int aniTblIdx = 9999;
		int celCntX = sizex;
		int celCntY = sizey;
		int stopArea;
		int outParts = 65535;
		int aniMode = put_mode;
		int pngIdx = 0;
		if (app.map_size_x == 0) {
			return;
		}
		// wx/wy become screen-relative, and sizex/sizey become the right and bottom pixel limits,
		// start + 60 per cell.
		wx -= screen_ofx;
		wy -= screen_ofy;
		sizex = wx + 60 * sizex;
		sizey = wy + 60 * sizey;
		cutW = cutH = 60;
		// srcOfsX is the pixel offset inside a cell, kept in 0..59 for negative coordinates too.
		// For example, sx -70 gives 50, so the first column draws only cutW = 10 pixels.
		if (sx < 0) {
			srcOfsX = 60 - -sx % 60;
			srcOfsX %= 60;
		} else {
			srcOfsX = sx % 60;
		}
		if (srcOfsX != 0) {
			cutW = 60 - srcOfsX;
		}
		if (sy < 0) {
			srcOfsY = 60 - -sy % 60;
			srcOfsY %= 60;
		} else {
			srcOfsY = sy % 60;
		}
		if (srcOfsY != 0) {
			cutH = 60 - srcOfsY;
		}
		startCutH = cutH;
		// Negative pixel positions round down to a cell: (-70 - 59) / 60 = -2, where plain C#
		// division would give -1.
		if (sx < 0) {
			sx = (sx - 59) / 60;
		} else {
			sx /= 60;
		}
		if (sy < 0) {
			sy = (sy - 59) / 60;
		} else {
			sy /= 60;
		}
		startPutY = wy;
		startMapY = sy;
		startSrcOfsY = srcOfsY;
		minCelX = app.scr_min_x / 60;
		maxCelX = app.scr_max_x / 60;
		minCelY = app.scr_min_y / 60;
		maxCelY = app.scr_max_y / 60;
		__setColor(app, 0);
		if (put_mode == 999) {
			// The mini-map shrinks the pixel limits by the zoom factor.
			sizex /= app.mini_map_zoom;
			sizey /= app.mini_map_zoom;
		}
		saveFlag3gs = shared_data.sys_flag_3gs;
		if (put_mode == 999) {
			if (saveFlag3gs != 0) {
				shared_data.sys_flag_3gs = 1;
			} else {
				shared_data.sys_flag_3gs = 0;
			}
		} else {
			shared_data.sys_flag_3gs = 0;
			// Animation is used only when scr_flg[139] is 0, pngIdx is inside map_ani_ofs_tbl and
			// the table's first entry is not -1. Otherwise aniTblIdx stays 9999, meaning no
			// animation.
			if (aniMode >= 2) {
				aniMode = 2;
			}
			pngIdx = gctrl_map_png_idx_get(app);
			if (app.scr_flg[139] == 0 && pngIdx >= 0 && pngIdx < map_ani_ofs_tbl.Length && map_ani_ofs_tbl[pngIdx][aniMode][0][0] != -1) {
				aniTblIdx = pngIdx;
			}
		}
		// When the layer is zoomed, the span is widened by half the cell count on each side. For
		// example, 11 cells gives work = 6, which is 360 pixels more on both the left and the
		// right.
		if (layer_zoom[1] != 1f || zoom_normal_flg != 0) {
			work = (celCntX + 1) / 2;
			wx -= work * 60;
			sx -= work;
			sizex += work * 60;
			work = (celCntY + 1) / 2;
			wy -= work * 60;
			sy -= work;
			sizey += work * 60;
			startPutY = wy;
			startMapY = sy;
		}
		// In mode 0, map_over_ptn_tbl's row holds (area, part) pairs. The first pair matching the
		// player's stop area sets the part drawn outside the map; outParts is 65535 when none
		// matches.
		if (put_mode == 0) {
			stopArea = map_stop_area_chk(app, app.gchr_x[app.plyIdx], app.gchr_y[app.plyIdx]);
			work = 0;
			while (work < map_over_ptn_tbl[(int)app.scr_hensu[299]].Length) {
				if (map_over_ptn_tbl[(int)app.scr_hensu[299]][work] == stopArea) {
					outParts = map_over_ptn_tbl[(int)app.scr_hensu[299]][work + 1];
					break;
				} else {
					work += 2;
				}
			}
		}
		set_tex_pofs(0.5f);
		putX = wx;
		// The grid is drawn column by column, and each column restarts the vertical position, cell
		// row and partial first-row height.
		while (putX < sizex) {
			wy = startPutY;
			sy = startMapY;
			srcOfsY = startSrcOfsY;
			cutH = startCutH;
			putY = wy;
			while (putY < sizey) {
				// Cells outside the map show nothing in overlay modes 1 to 3 and outParts in the
				// others.
				if (sy < minCelY || sy >= maxCelY || sx < minCelX || sx >= maxCelX) {
					if (put_mode == 1 || put_mode == 2 || put_mode == 3) {
						parts = -1;
					} else {
						parts = outParts;
					}
				} else if (put_mode == 1 || put_mode == 2) {
					parts = app.map_ex_data[sx][sy];
					if (parts != -1) {
						parts &= 255;
					}
				} else if (put_mode == 3) {
					parts = app.map_ex2_data[sx][sy];
					if (parts != -1) {
						parts &= 255;
					}
				} else {
					parts = app.map_data_put[sx][sy] & 65535;
					if (app.scr_hensu[1096] > 0 && parts == kakusi_yuka_tbl[pngIdx][0]) {
						parts = kakusi_yuka_tbl[pngIdx][1];
					}
				}
				// An empty part (65535) is replaced by the low byte of this map's null-part entry.
				if (parts == 65535) {
					parts = map_null_parts_idx_tbl[(int)app.null_parts_map_num] & 255;
				}
				if (parts == 65535) {
					if (put_mode == 0) {
						drawImageMap(app, -1, putX, putY, srcOfsX, srcOfsY, cutW, cutH);
					} else if (put_mode == 999) {
						drawImageMapSml(app, -1, putX, putY, srcOfsX, srcOfsY, cutW, cutH);
					}
				} else {
					// Each animation entry is {part, wait, frame...}, with aniPtnCnt = length - 1.
					// Frame 0 keeps the base part, and frame k uses element 1 + k. For example,
					// {p, 10, a, b} at sysTim 25 gives frame 2, which is b. On frame 0 the search
					// continues to later entries.
					if (put_mode != 999 && aniTblIdx != 9999) {
						for (aniIdx = 0; aniIdx < map_ani_ofs_tbl[aniTblIdx][aniMode].Length; aniIdx++) {
							aniPtnCnt = map_ani_ofs_tbl[aniTblIdx][aniMode][aniIdx].Length - 2 + 1;
							aniParts = map_ani_ofs_tbl[aniTblIdx][aniMode][aniIdx][0];
							aniWait = map_ani_ofs_tbl[aniTblIdx][aniMode][aniIdx][1];
							if (aniParts == parts) {
								work = app.sysTim / aniWait % aniPtnCnt;
								if (work != 0) {
									parts = map_ani_ofs_tbl[aniTblIdx][aniMode][aniIdx][2 + work - 1];
									break;
								}
							}
						}
					}
					if (put_mode == 0) {
						drawImageMap(app, parts, putX, putY, srcOfsX, srcOfsY, cutW, cutH);
					} else if (put_mode == 999) {
						drawImageMapSml(app, parts, putX, putY, srcOfsX, srcOfsY, cutW, cutH);
					} else if (sx >= 0 && sy >= 0 && parts != -1) {
						if (put_mode == 1 && parts >= map_kabuse_start_tbl[(int)app.null_parts_map_num] * KEY_DIR_3) {
							drawImageMapUP(app, parts, putX, putY, srcOfsX, srcOfsY, cutW, cutH);
						} else if (put_mode == 2 && parts < map_kabuse_start_tbl[(int)app.null_parts_map_num] * KEY_DIR_3) {
							drawImageMapUP(app, parts, putX, putY, srcOfsX, srcOfsY, cutW, cutH);
						} else if (put_mode == 3) {
							drawImageMapUP(app, parts, putX, putY, srcOfsX, srcOfsY, cutW, cutH);
						}
					}
				}
				// After the first row, each cell starts at source offset 0. A cell that would pass
				// the limit is trimmed: with limit 620 and putY 600, over = 40, so cutH = 20. On
				// the mini-map the screen step is divided by the zoom, while the trim is converted
				// back to source pixels.
				srcOfsY = 0;
				if (put_mode == 999) {
					putY += cutH / app.mini_map_zoom;
					cutH = 60;
					if (putY + 60 / app.mini_map_zoom > sizey) {
						over = putY + 60 / app.mini_map_zoom - sizey;
						over *= app.mini_map_zoom;
						cutH -= over;
					}
				} else {
					putY += cutH;
					cutH = 60;
					if (putY + 60 > sizey) {
						over = putY + 60 - sizey;
						cutH -= over;
					}
				}
				sy++;
			}
			srcOfsX = 0;
			if (put_mode == 999) {
				putX += cutW / app.mini_map_zoom;
				cutW = 60;
				if (putX + 60 / app.mini_map_zoom > sizex) {
					over = putX + 60 / app.mini_map_zoom - sizex;
					over *= app.mini_map_zoom;
					cutW -= over;
				}
			} else {
				putX += cutW;
				cutW = 60;
				if (putX + 60 > sizex) {
					over = putX + 60 - sizex;
					cutW -= over;
				}
			}
			sx++;
		}
		set_tex_pofs(0f);
		// Only mode 0 sorts and sends the queued sprite requests here; mini_map_write does its
		// own.
		if (put_mode == 0) {
			SprReqSort(0, shared_data.spr_req_cnt);
			SprReqTrans(0, shared_data.spr_req_cnt, 0);
		}
		shared_data.sys_flag_3gs = saveFlag3gs;
	}

	//ミニマップ表示

	private void mini_map_write(gameSystem.GameLib app, int x, int y, int szx, int szy)
	{
		int saveViewX;
		int saveViewY;
		int saveNowX;
		int saveNowY;
		int saveMaxX;
		int saveMaxY;
		int saveDotX;
		int saveDotY;
		int saveMinX;
		int saveMinY;
		int saveAddX;
		int saveAddY;
		int saveAddXWork;
		int saveAddYWork;
		int saveScrX;
		int saveScrY;
		int savePutX;
		int savePutY;
		int saveSrollInit;
		int[] saveOfsX = new int[2];
		int[] saveOfsY = new int[2];
		// A nonzero scr_hensu[290] suppresses the mini-map.
		if (app.scr_hensu[290] != 0) {
			return;
		}
		// Every scroll field changed below is saved here and restored at the end, so the main
		// view's state stays as it was.
		savePutX = app.scr_put_size_x;
		savePutY = app.scr_put_size_y;
		saveOfsX[0] = app.v2_scr_ofs_x[0];
		saveOfsY[0] = app.v2_scr_ofs_y[0];
		saveOfsX[1] = app.v2_scr_ofs_x[1];
		saveOfsY[1] = app.v2_scr_ofs_y[1];
		saveSrollInit = app.next_sroll_init;
		saveViewX = app.view_x;
		saveViewY = app.view_y;
		saveNowX = app.scr_now_x;
		saveNowY = app.scr_now_y;
		saveDotX = app.scr_put_dot_size_x;
		saveDotY = app.scr_put_dot_size_y;
		saveMaxX = app.scr_max_x;
		saveMaxY = app.scr_max_y;
		saveMinX = app.scr_min_x;
		saveMinY = app.scr_min_y;
		saveAddX = app.add_scr_x;
		saveAddY = app.add_scr_y;
		saveAddXWork = app.add_scr_x_work;
		saveAddYWork = app.add_scr_y_work;
		saveScrX = app.scr_x;
		saveScrY = app.scr_y;
		// The view becomes szx by szy cells, centred on character v2_scr_chr.
		app.scr_put_size_x = szx;
		app.scr_put_size_y = szy;
		app.scr_put_dot_size_x = szx * 60;
		app.scr_put_dot_size_y = szy * 60;
		app.add_scr_x = app.add_scr_y = 0;
		app.add_scr_x_work = app.add_scr_y_work = 0;
		app.scr_now_x = app.gchr_x[app.v2_scr_chr] - app.scr_put_dot_size_x / 2;
		app.scr_now_y = app.gchr_y[app.v2_scr_chr] - app.scr_put_dot_size_y / 2;
		app.scr_x = app.scr_now_x;
		app.scr_y = app.scr_now_y;
		gctrl_scroll_base_pos_get(app, app.gchr_x[app.v2_scr_chr], app.gchr_y[app.v2_scr_chr]);
		// next_sroll_init = 1 makes gctrl_scroll_map clear the extra offsets and makes the drawing
		// pass snap instead of easing.
		app.next_sroll_init = 1;
		gctrl_scroll_map(app, app.gchr_x[app.v2_scr_chr], app.gchr_y[app.v2_scr_chr], 0, 0, app.scr_put_size_x * 60, app.scr_put_size_y * 60, 1);
		app.scr_x = app.scr_now_x;
		app.scr_y = app.scr_now_y;
		// The mini-map is drawn at (x - 1, y - 1) through the 2D offset, which is cleared again
		// afterward.
		shared_data.sys_2d_ofs_x = x - 1;
		shared_data.sys_2d_ofs_y = y - 1;
		gctrl_scr_map_write(app, 0, 0, 999);
		shared_data.sys_2d_ofs_x = 0;
		shared_data.sys_2d_ofs_y = 0;
		SprReqSort(0, shared_data.spr_req_cnt);
		SprReqTrans(0, shared_data.spr_req_cnt, 1);
		int drawX,drawY;
		int saveFillTex = shared_data.fill_tex_no;
		// The character marker is placed by its offset from scr_x, scaled by the zoom. It
		// alternates between color 16718311 and color 0 with bit 2 of sysTim.
		drawX = x + (app.gchr_x[app.v2_scr_chr] - app.scr_x) / app.mini_map_zoom;
		drawY = y + (app.gchr_y[app.v2_scr_chr] - app.scr_y) / app.mini_map_zoom;
		if ((app.sysTim >> 2 & 1) != 0) {
			shared_data.fill_tex_no = -1;
			__setColor(app, 16718311);
		} else {
			__setColor(app, 0);
			shared_data.fill_tex_no = -1;
		}
		_fillRect(drawX, drawY, 60 / app.mini_map_zoom, 60 / app.mini_map_zoom);
		__setColor(app, 0);
		shared_data.fill_tex_no = saveFillTex;
		// The object marker shows only on map scr_hensu[1442]. Its cell comes from scr_hensu[1443]
		// and [1444] times 60, and it is drawn only when it falls inside the view.
		if (app.mapNum == app.scr_hensu[1442]) {
			int objX = app.scr_hensu[1443] * 60;
			int objY = app.scr_hensu[1444] * 60;
			int objOfsX = objX - app.scr_x;
			int objOfsY = objY - app.scr_y;
			if (objOfsX + 60 / app.mini_map_zoom > 0 && objOfsX < app.scr_put_dot_size_x && objOfsY + 60 / app.mini_map_zoom > 0 && objOfsY < app.scr_put_dot_size_y) {
				drawX = x + objOfsX / app.mini_map_zoom;
				drawY = y + objOfsY / app.mini_map_zoom;
				mini_map_obj_pos_draw(app, drawX, drawY, 60 / app.mini_map_zoom);
			}
		}
		// Restoring the saved fields returns the main view to the exact scroll state it had before
		// the mini-map pass.
		app.next_sroll_init = saveSrollInit;
		app.view_x = saveViewX;
		app.view_y = saveViewY;
		app.scr_now_x = saveNowX;
		app.scr_now_y = saveNowY;
		app.scr_put_dot_size_x = saveDotX;
		app.scr_put_dot_size_y = saveDotY;
		app.scr_max_x = saveMaxX;
		app.scr_max_y = saveMaxY;
		app.scr_min_x = saveMinX;
		app.scr_min_y = saveMinY;
		app.add_scr_x = saveAddX;
		app.add_scr_y = saveAddY;
		app.add_scr_x_work = saveAddXWork;
		app.add_scr_y_work = saveAddYWork;
		app.scr_x = saveScrX;
		app.scr_y = saveScrY;
app.v2_scr_ofs_x[0] = saveOfsX[0];
app.v2_scr_ofs_y[0] = saveOfsY[0];
app.v2_scr_ofs_x[1] = saveOfsX[1];
app.v2_scr_ofs_y[1] = saveOfsY[1];
		app.scr_put_size_x = savePutX;
		app.scr_put_size_y = savePutY;
	}
}
