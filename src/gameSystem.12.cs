/*
 * Partial gameSystem members that work on the GameLib instance passed in as app, reading and
 * writing its shared script arrays scr_hensu and scr_flg and its cursor and menu fields.
 * item_soubi_sub writes an equipment slot, keeps the accessory bonus slots and the owned-item list
 * or counters in step, and then recomputes stats through all_stat_add. opt_csr_ctrl and the three
 * item_csr_ctrl variants copy a cursor and a display start index into a two-element array, let
 * item_csr_move_sub move them from joystick bits, and copy them back. set_quest_list fills
 * have_item_list, which get_quest_no_end_num then searches. The remaining methods deal party
 * damage, adjust a gauge value, and draw gauges and party status.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;

public partial class gameSystem {

	// 装備品のセット
	private void item_soubi_sub(GameLib app, int mode, int item_no, int soubi_chr, int ini_soubi, int hp_mode, int list_mode)
	{
		int i;

		// mode picks the slot; soubi_type_tbl maps it to a type index, and the accessory branch
		// below subtracts 2 from that index, so it must be 2 or 3 to stay inside the two-entry
		// base tables.
		int now_item_type = item_type_tbl[soubi_type_tbl[mode]];
		// For mode 0, r keeps the slot's previous extra value from scr_hensu[1694+chr] so that the
		// old item can be put back in the owned list afterwards.
		int r = 0;
		int reset_num;		
		int	vol_atr,wvol_atr;

		// Base indices into scr_hensu for per-character entries with a stride of 3.
		int[] dis_man_base_tbl = new int[]{
			873,874
		};
		// Base indices into scr_hensu for per-character entries with a stride of 1.
		int[] add_man_base_tbl = new int[]{
			848,856
		};

		// The item has three possible sources. A negative ini_soubi means item_no. If any of bits
		// 12-15 is set, the item is added to the owned list to get its slot i, and bits 8-15 of
		// scr_hensu[1700+i] move to bits 16-23 of reset_num before that temporary entry is
		// removed. Otherwise ini_soubi is the item number itself.
		if (ini_soubi < 0) {
			reset_num = item_no;
		} else if ((ini_soubi & 0xf000) != 0) {
			i = add_have_wep_item(app, ini_soubi & 0xfff, 0);
			reset_num = ((app.scr_hensu[1700 + i] & 0xff00) << 8) | (ini_soubi & 0xfff);
			ini_soubi = ini_soubi & 0xfff;
			del_have_wep_item(app, i, 1);
		} else {
			reset_num = ini_soubi;
		}
		// reset_num_sub keeps the bits above 16 for the mode 0 extra value and the list key, while
		// reset_num keeps only the low 16 bits as the item number.
		var reset_num_sub = reset_num;
		reset_num = reset_num & 0xffff;

		// 装備品数値(0xffなら装備なし?
		wvol_atr = app.scr_hensu[soubi_idx_tbl[mode] + soubi_chr];

		// r has to be read before the slot is overwritten below.
		if (mode == 0) {
			r = app.scr_hensu[1694 + soubi_chr];
		}
		// もしかしたら9999チェック
		if (reset_num == 9999) {
			// -1 marks an empty slot, and 9999 is the request to unequip.
			app.scr_hensu[soubi_idx_tbl[mode] + soubi_chr] = -1;
			if (mode == 0) {
				app.scr_hensu[1694 + soubi_chr] = 0;
			}
		} else {
			app.scr_hensu[soubi_idx_tbl[mode] + soubi_chr] = (short)reset_num;
			if (mode == 0) {
				// The weapon slot's extra value is the high part of reset_num_sub, shifted right
				// by KEY_DIR_2 and masked to 16 bits.
				app.scr_hensu[1694 + soubi_chr] = (short)((reset_num_sub >> KEY_DIR_2)& 0xffff);
			}
		}
		vol_atr = app.scr_hensu[soubi_idx_tbl[mode] + soubi_chr];

		// 差はArmingisだけが装飾品?
		if (now_item_type == 4) {
			// If the stride-3 accessory entry was set before, skill positions are reset first.
			// Both accessory entries are then cleared, so swapping accessories never keeps the old
			// bonus.
			if (app.scr_hensu[dis_man_base_tbl[soubi_type_tbl[mode] - 2] + soubi_chr * 3] != -1) {
				chr_skl_pos_dat_reset(app, soubi_chr);	// 装備解除によるスキルリセット
			}
			app.scr_hensu[dis_man_base_tbl[soubi_type_tbl[mode] - 2] + soubi_chr * 3] = -1;
			app.scr_hensu[add_man_base_tbl[soubi_type_tbl[mode] - 2] + soubi_chr] = 0;

			if (reset_num != 9999) {
				// Only items 240 through 245 write bonuses again, taking column 2 and column 1 of
				// their item_dat_tbl row.
				if (reset_num >= 240 && reset_num <= 245) {
					app.scr_hensu[add_man_base_tbl[soubi_type_tbl[mode] - 2] + soubi_chr] = (short)item_dat_tbl[reset_num][2];
					app.scr_hensu[dis_man_base_tbl[soubi_type_tbl[mode] - 2] + soubi_chr * 3] = (short)item_dat_tbl[reset_num][1];
				}
			}
		}
		// Stats are recomputed after every slot write, so the new item and bonus are counted.
		all_stat_add(app, soubi_chr, hp_mode);

		// list_mode 0 updates the inventory, list_mode 2 only clears the weapon work data, and any
		// other value leaves both untouched.
		if (list_mode == 0) {
			// Mode 0 uses the owned-weapon list with combined keys. The other modes keep per-item
			// counters in scr_flg[660+item].
			if (mode == 0) {
				// 装備品リストの消去	
				if ((ini_soubi < 0) && (reset_num != 9999)) {
					// The new item leaves the list only when it was picked from it (ini_soubi <
					// 0). The key takes bits 16-23 of reset_num_sub as its high byte and
					// reset_num-60 as its low byte. Example: reset_num_sub 0x02004B gives 0x0200 |
					// 15 = 0x020F.
					del_have_wep_item(app, get_have_wep_list_idx(app, (((reset_num_sub >> 8) & 0xff00) | ((reset_num - 60) & 0xff))), 1);
				}
				// The old item goes back only if the slot held one and its extra value r was
				// positive.
				if ((wvol_atr >= 0) && (r > 0)) {
					add_have_wep_item(app, ((r & 0xff) << KEY_DIR_2) | wvol_atr, 1);
				}
			} else {
				// The old item's counter goes up. The new item's counter goes down only when it
				// came from the list and is not the unequip request.
				if (wvol_atr >= 0) {
					app.scr_flg[660 + wvol_atr]++;
				}
				if (ini_soubi < 0) {
					if (reset_num != 9999) {
						app.scr_flg[660 + reset_num]--;
					}
				}
			}
		} else if (list_mode == 2) {
			if ((mode == 0) && (wvol_atr >= 0) && (r > 0)) {
				wep_work_clr(app, r);
			}
		}
	}


	// 武器/防具の素の性能を取ってくる
	private int get_soubi_dat(GameLib app, int item_no)
	{
		int r = 0;

		// Numbers 60-179 index wep_str_tbl from 0 and numbers 180-239 index amr_def_tbl from 0, so
		// 185 reads amr_def_tbl[5]. Any other number returns 0.
		if ((item_no >= 60) && (item_no < 180)) {
			r = wep_str_tbl[item_no - 60];
		} else if ((item_no >= 180) && (item_no < 240)) {
			r = amr_def_tbl[item_no - 180];
		}
		return r;
	}

	private void opt_csr_ctrl(GameLib app, int dsp_max, int max)
	{
		// The cursor is made relative to selOptSta and the display start becomes 0, so
		// item_csr_move_sub works in local coordinates. Example: selOpt 5 with selOptSta 3 gives
		// {2,0}, and both results are offset back by 3.
		var csr_sub = new int[]{app.selOpt - app.selOptSta, app.selOptSta - app.selOptSta};
		app.item_csr_mode = 0;
		item_csr_move_sub(app, csr_sub, dsp_max, max, 1);
		app.selOpt = csr_sub[0] + app.selOptSta;	// カーソル位置
		app.selOptSta = csr_sub[1] + app.selOptSta;	// 表示開始位置
	}

	// カーソル処理を行う サブへ
	private void item_csr_ctrl(GameLib app, int dsp_max, int max, int retu)
	{
		var csr_sub = new int[]{app.itemIdx, app.itemIdxSta};
		// A single column (retu 1) uses mode 0 wrapping. A grid uses mode 1, which wraps inside a
		// row.
		if (retu == 1) {
			app.item_csr_mode = 0;
		} else {
			app.item_csr_mode = 1;
		}
		item_csr_move_sub(app, csr_sub, dsp_max, max, retu);
		app.itemIdx = csr_sub[0];						// カーソル位置
		app.itemIdxSta = csr_sub[1];					// 表示開始位置
	}

	// カーソル処理を行う サブへ(縦方向skip)
	private void item_csr_ctrl2(GameLib app, int dsp_max, int max, int retu)
	{
		var csr_sub = new int[]{app.itemIdx, app.itemIdxSta};
		// Grids here use mode 2, which pages by whole screens rather than scrolling row by row.
		if (retu == 1) {
			app.item_csr_mode = 0;
		} else {
			app.item_csr_mode = 2;
		}
		item_csr_move_sub(app, csr_sub, dsp_max, max, retu);

		app.itemIdx = csr_sub[0];						// カーソル位置
		app.itemIdxSta = csr_sub[1];					// 表示開始位置
	}

	// 02c2fc カーソル処理を行うサブ (縦方向skip)(フリック付き)
	// カーソルが上に行かなかったら上にフリック
	// カーソルが下に行かなかったら下にフリック
	private void item_csr_ctrl3(GameLib app, int dsp_max, int max, int retu)
	{
		var csr_sub = new int[]{app.itemIdx, app.itemIdxSta};
		if (retu == 1) {
			app.item_csr_mode = 0;
		} else {
			app.item_csr_mode = 2;
		}
		// The move is computed first. If it would change the display start, this method animates
		// the page change instead of storing the result.
		item_csr_move_sub(app, csr_sub, dsp_max, max, retu);
		if (app.itemIdxSta != csr_sub[1]) {
			if ((app.joyCnt & (0x80)) != 0) {
				// The page size is dsp_max*retu. When not on the first page, a scroll is started
				// and itemIdx is nudged by one. On the first page, menu_flick_set wraps to the
				// last page, (max-1)/page.
				if ((app.itemIdxSta / (dsp_max * retu)) > 0) {
					app.menu_pos_add_x = 0;
					app.menu_pos_spd_x = 1;
					app.itemIdx++;
				} else {
					menu_flick_set(app, (max - 1) / (dsp_max * retu), app.itemIdx, dsp_max * retu, 1);
					app.menu_flick_jump_csr = app.menu_flick_jump_idx + app.itemIdx + 1;
				}
			} else if ((app.joyCnt & (0x40)) != 0) {
				// This is the mirror case. When not on the last page, the page scrolls the other
				// way and itemIdx steps back. On the last page, it flicks to page 0 and the jump
				// cursor becomes the column inside the page minus one.
				if ((app.itemIdxSta / (dsp_max * retu)) < ((max - 1) / (dsp_max * retu))) {
					app.menu_pos_add_x = 0;
					app.menu_pos_spd_x = -1;
					app.itemIdx--;
				} else {
					menu_flick_set(app, 0, app.itemIdx, dsp_max * retu, 1);
					app.menu_flick_jump_csr = (app.itemIdx % (dsp_max * retu)) - 1;
				}
			}
		} else if ((app.joyTrg & _KEY_DIR_SC_UP) != 0) {
			if ((app.itemIdxSta / (dsp_max * retu)) > 0) {
				app.menu_pos_add_x = 0;
				app.menu_pos_spd_x = 1;
			} else {
				menu_flick_set(app, (max - 1) / (dsp_max * retu), app.itemIdx, dsp_max * retu, 1);
			}
		} else if ((app.joyTrg & _KEY_DIR_SC_DN) != 0) {
			if ((app.itemIdxSta / (dsp_max * retu)) < ((max - 1) / (dsp_max * retu))) {
				app.menu_pos_add_x = 0;
				app.menu_pos_spd_x = -1;
			} else {
				menu_flick_set(app, 0, app.itemIdx, dsp_max * retu, 1);
			}
		} else {
			// Cursor and start are committed only when no page change or scroll key applied.
			app.itemIdx = csr_sub[0];						// カーソル位置
			app.itemIdxSta = csr_sub[1];					// 表示開始位置
		}
	}

	// 02c118 カーソル処理を行うサブ
	private void item_csr_move_sub(GameLib app, int[] csr, int dsp_max, int max, int retu)
	{
		// The old position is kept so the sound at the end plays only on a real move.
		var old_csr_0 = csr[0];
		// 該当項目なし
		if (max <= 0) {
			return;
		}

		int sta_idx;
		int trg2;
		// トリガと移動キーの調整
		if (retu == 1) {
			sta_idx = max;
			trg2 = (int)app.joyTrg;
		} else {
			sta_idx = ((max + (retu - 1)) / retu) * retu;
			trg2 = (int)app.joyCnt;
		}

		// 左
		if ((app.joyCnt & (0x1)) != 0) {
			
			// 横並びカーソル？
			if (app.item_csr_mode == 2) {
				// Mode 2 moves one row back but never above the displayed start.
				csr[0] -= retu;
				if (csr[0] < csr[1]) {
					csr[0] += retu;
				}

			} else if (app.item_csr_mode == 1) {
				// The cursor moves a row back and scrolls up one row. Past the top it wraps to the
				// last page in the same column, stepping back a row if that cell is past max.
				// Example: max 10, retu 4, dsp_max 2, csr {1,0} becomes start 4, cursor 9.
				csr[0] -= retu;
				if (csr[0] < csr[1]) {
					csr[1] -= retu;
					if (csr[1] < 0) {
						if (max <= (dsp_max * retu)) {
							csr[1] = 0;
						} else {
							
							csr[1] = sta_idx - (dsp_max * retu);
						}
						csr[0] += sta_idx;
						if (csr[0] >= max) {
							csr[0] -= retu;
						}
					}
				}

			} else {
				// Mode 0 scrolls the same way but wraps to the very last item.
				csr[0] -= retu;
				if (csr[0] < csr[1]) {
					csr[1] -= retu;
					if (csr[1] < 0) {
						if (max <= (dsp_max * retu)) {
							csr[1] = 0;
						} else {
							csr[1] = sta_idx - (dsp_max * retu);
						}
						csr[0] = max - 1;
					}
				}
			}

		// 右
		} else if ((app.joyCnt & (0x8)) != 0) {
			// The cursor moves a row forward. Past the page end, mode 2 refuses the move. A
			// one-page list wraps to the top, keeping the column except in mode 0. A longer list
			// scrolls one row, going back to the top past the last start or past max.
			csr[0] += retu;
			if (csr[0] >= (csr[1] + (dsp_max * retu))) {
				if (app.item_csr_mode == 2) {
					csr[0] -= retu;
				} else if (max <= (dsp_max * retu)) {
					if (csr[0] >= max) {
						if (app.item_csr_mode == 0) {
							csr[0] = 0;
						} else {
							csr[0] %= retu;
						}
					} else {
						csr[0] %= max;
					}
				} else {
					csr[1] += retu;
					if ((csr[1] > (sta_idx - (dsp_max * retu))) || (csr[0] >= max)) {
						csr[1] = 0;
						if (app.item_csr_mode == 0) {
							csr[0] = 0;
						} else {
							csr[0] %= retu;
						}
					}
				}

			} else if (app.item_csr_mode == 2) {
				if (csr[0] >= max) {
					csr[0] -= retu;
				}
			} else if (csr[0] >= max) {
				if (app.item_csr_mode == 0) {
					csr[0] = 0;
				} else {
					csr[0] %= retu;
				}
				csr[1] = 0;
			} else {
				csr[0] %= max;
			}

		// 上
		} else if ((trg2 & (0x80)) != 0) {
			// A single column pages up by dsp_max, clamped at 0. The cursor jumps to the new start
			// only if the start changed.
			if (retu == 1) {
				if (max > dsp_max) {
					var tmpv = csr[1];
					csr[1] -= dsp_max;
					if (csr[1] < 0) {
						csr[1] = 0;
					}
					if (tmpv != csr[1]) {
						csr[0] = csr[1];
					}
				}

			// mode=0
			} else if (app.item_csr_mode == 0) {
				// Mode 0 with a grid steps back one item, scrolling a row or wrapping to max-1
				// like the row move.
				csr[0]--;
				if (csr[0] < csr[1]) {
					csr[1] -= retu;
					if (csr[1] < 0) {
						if (sta_idx <= (dsp_max * retu)) {
							csr[1] = 0;
						} else {
							csr[1] = sta_idx - (dsp_max * retu);
						}
						csr[0] = max - 1;
					}
				}
				
			// mode=1
			} else if (app.item_csr_mode == 1) {
				// Mode 1 steps left inside the row and wraps to the row's end, clamped below max.
				// Example: retu 4, max 10, cursor 8 goes to 11 and is clamped down to 9.
				int tmpv = csr[0] / retu;
				csr[0]--;
				if (csr[0] < 0 || ((csr[0] / retu) != tmpv)) {
					csr[0] += retu;
					while (csr[0] >= max) {
						csr[0]--;
					}
				}
				
			} else {
				// Mode 2 moves left inside the row. Leaving the row start jumps to the row end on
				// the previous page, or on the last page when already on the first.
				int tmpv = csr[0] / retu;
				// 8  9  10  11
				// 12 13 14 15
				csr[0]--;
				if ((csr[0] < 0) || ((csr[0] / retu) != tmpv)) {
					csr[0]++;
					if (max <= (dsp_max * retu)) {
						csr[0] += retu - 1;
						if (csr[0] >= max) {
							csr[0] = max - 1;
						}
					} else if ((csr[1] - (dsp_max * retu)) < 0) {
						// The last page starts at max-page when max fills whole pages, otherwise
						// at floor(max/page)*page. Example: page 8, max 20 gives start 16 and
						// cursor 16+3=19.
						if ((max / (dsp_max * retu) * (dsp_max * retu)) == max) {
							csr[1] = max - (dsp_max * retu);
							csr[0] += ((max - (dsp_max * retu)) / (dsp_max * retu) * (dsp_max * retu));
						} else {
							csr[1] = max / (dsp_max * retu) * (dsp_max * retu);
							csr[0] += max / (dsp_max * retu) * (dsp_max * retu);
						}
						csr[0] += retu - 1;
						if (csr[0] >= max) {
							csr[0] = max - 1;
						}
					} else {
						csr[1] -= (dsp_max * retu);
						csr[0] -= (dsp_max * retu);
						csr[0] += retu - 1;
					}
				}
			}
			
		// 下
		} else if ((trg2 & (0x40)) != 0) {
			// A single column pages down by dsp_max, clamped so that start+dsp_max never passes
			// max. Example: max 10, dsp_max 4, start 4 becomes 8 and is then pulled back to 6.
			if (retu == 1) {
				if (max > dsp_max) {
					var tmpv = csr[1];
					csr[1] += dsp_max;
					if ((csr[1] + dsp_max) > max) {
						csr[1] -= (csr[1] + dsp_max) - max;
					}
					if (tmpv != csr[1]) {
						csr[0] = csr[1];
					}
				}
			} else if (app.item_csr_mode == 0) {
				// Mode 0 steps forward. Past the page end it wraps modulo max when everything
				// fits, otherwise it scrolls a row and returns to the top past the last start.
				csr[0]++;
				if ((csr[0] >= (csr[1] + (dsp_max * retu)))) {
					if (max < (dsp_max * retu)) {
						csr[0] %= max;
					} else {
						csr[1] += retu;
						if (csr[1] > (sta_idx - (dsp_max * retu))) {
							csr[1] = 0;
							csr[0] = 0;
						}
					}
				} else if (csr[0] == max) {
					csr[0] = 0;
					csr[1] = 0;
				} else {
					csr[0] %= max;
				}
			} else if (app.item_csr_mode == 1) {
				// Mode 1 steps right inside the row. Crossing the row end or passing max returns
				// to the row's first cell.
				int tmpv = csr[0] / retu;
				csr[0]++;
				if (csr[0] / retu != tmpv) {
					csr[0] -= retu;
				} else if (csr[0] >= max) {
					csr[0] = tmpv * retu;
				}
				
			} else {
				// Mode 2 moves right. Leaving the row end goes to the same row's start on the next
				// page, or on the first page after the last. A short final row sends the cursor to
				// its row start.
				int tmpv = csr[0] / retu;
				// 8 9 10 11
				// 12 13 14 15
				csr[0]++;
				if ((csr[0] / retu) != tmpv) {
					csr[0]--;
					if (max <= (dsp_max * retu)) {
						csr[0] -= retu - 1;
						if (csr[0] >= max) {
							csr[0] = max - 1;
						}
					} else if ((csr[1] + (dsp_max * retu)) >= max) {
						csr[1] = 0;
						csr[0] %= (dsp_max * retu);
						csr[0] -= retu - 1;
					} else {
						csr[1] += (dsp_max * retu);
						csr[0] += (dsp_max * retu);
						csr[0] -= retu - 1;
						if (csr[0] >= max) {
							csr[0] = (max - 1) / retu * retu;
						}
					}
				} else if (csr[0] >= max) {
					if (max <= (dsp_max * retu)) {
						csr[0] = tmpv * retu;
					} else {
						csr[1] = 0;
						csr[0] = tmpv * retu;
						csr[0] %= (dsp_max * retu);
					}
				}
			}
		}
		// カーソルが移動しているなら
		if (old_csr_0 != csr[0]) {
			// The cursor sound is requested only when the index changed.
			snd_req_sub(app, KEY_DIR_7, 1);
		}
	}

	// quest№を取ってくる
	private void set_quest_list(GameLib app, int mode)
	{
		// Mode 0 covers quest_narabi_tbl entries 0-112, and any other mode covers 113 to the end.
		var j = 0;
		var k = 113;
		if (mode != 0) {
			j = 113;
			k = quest_narabi_tbl.Length;
		}

		// 002eae
		int i;
		int reset_num = 0;
		// The first pass finds the last flagged entry, so the second pass can stop there and still
		// gather every flagged quest in table order.
		for (i = j; i < k; i++) {
			if (app.scr_flg[400 + quest_narabi_tbl[i]] != 0) {
				reset_num = i;
			}
		}

		// リストの再構築
		app.have_item_list_max = 0;
		for (i = j; i < reset_num + 1; i++) {
			if (app.scr_flg[400 + quest_narabi_tbl[i]] != 0) {
				app.have_item_list[(int)app.have_item_list_max++] = quest_narabi_tbl[i];
			}
		}
	}

	// 完了or未完了の数
	private short get_quest_num(GameLib app,int flg, int mode)
	{
		// flg 0 counts quests whose flag is 2. Any other flg counts every nonzero flag, over the
		// same ranges as set_quest_list.
		short ret = 0;

		int i,j,k;
		j = 0;
		k = 113;
		if (mode != 0) {
			j = 113;
			k = quest_narabi_tbl.Length;
		}
		// モード０：完了しているクエスト
		if (flg == 0) {
			for (i = j; i < k; i++) {
				if (app.scr_flg[400 + quest_narabi_tbl[i]] == 2) {
					ret++;
				}
			}
		} else {
			for (i = j; i < k; i++) {
				if (app.scr_flg[400 + quest_narabi_tbl[i]] != 0) {
					ret++;
				}
			}
		}
		return ret;
	}

	// 未受注クエストの移動位置
	private short get_quest_no_end_num(GameLib app,int flg, int now_csr, int vec)
	{
		// Returns the have_item_list index of the nearest quest whose flag is 1, or -1 if there is
		// none.
		short ret = -1;
		int i;
		// カーソル＋ベクトル 前から
		if (vec == 0) {
			// vec 0 searches backward from the entry before now_csr, then wraps to the list end,
			// which can come back to now_csr itself.
			i = now_csr - 1;
			for (; i >= 0; i--) {
				if (app.scr_flg[400 + app.have_item_list[i]] == 1) {
					ret = (short)i;
					break;
				}
			}
			// 上が見つからなかったら後から
			if (i < 0) {
				i = app.have_item_list_max - 1;
				for (; i >= 0; i--) {
					if (app.scr_flg[400 + app.have_item_list[i]] == 1) {
						ret = (short)i;
						break;
					}
				}
			}

		// カーソル＋ベクトル 後から
		} else {
			// Other vec values search forward the same way, wrapping to index 0.
			i = now_csr + 1;
			for(; i < app.have_item_list_max; i++) {
				if (app.scr_flg[400 + app.have_item_list[i]] == 1) {
					ret = (short)i;
					break;
				}
			}
			// 違うなら前から
			if (i >= app.have_item_list_max) {
				i = 0;
				for(; i < app.have_item_list_max; i++) {	
					if (app.scr_flg[400 + app.have_item_list[i]] == 1) {
						ret = (short)i;
						break;
					}
				}
			}
		}
		return ret;
	}

	// map_item_max_tblのインデックス番号を返す
	private int get_map_item_num(GameLib app, int map, int pla)
	{
		// The start index of place pla is the sum of the counts before it: a row of {3,5,2} with
		// pla 2 gives 8.
		int ret = 0;
		for (var i = 0; i < pla; i++) {
			ret += map_item_max_tbl[map][i];
		}
		return ret;
	}

	// マップのアイテム数??
	private int get_map_item_cnt(GameLib app, int map, int pla)
	{
		int ret = map_item_max_tbl[map][pla];

		return ret;
	}

	// パーティのキャラにダメージ
	private int party_dmg(GameLib app, int idx, int dmg)
	{
		// Six party slots are scanned. idx < 0 hits every member, and members with bit 0x4000 in
		// scr_hensu[864+chara] are skipped.
		int hit_num=0;

		for (var i = 0; i < 6; i++) {
			var chara = app.scr_hensu[269 + i];
			if (chara >= 0) {
				if ((idx == chara) || (idx < 0)) {
					if ((app.scr_hensu[864 + chara] & 0x4000) == 0) {
						int tmp_dmg = chr_para_get(app, chara, 8);
						// Damage is dmg percent of parameter 8, at least 1: 250 with dmg 10 deals
						// 25, and 5 with dmg 10 deals 1.
						tmp_dmg = tmp_dmg * dmg / 100;
						if (tmp_dmg == 0) {
							tmp_dmg = 1;
						}
						sint_add2(app, app.scr_hensu, 394 + chara, 1115 + chara, tmp_dmg * -1);
						// The value never drops below 1 here. The return value is the number of
						// members hit.
						if (sint_get2(app, app.scr_hensu, 394 + chara, 1115 + chara) <= 0) {
							sint_set2(app, app.scr_hensu, 394 + chara, 1115 + chara, 1);
						}
						hit_num++;
					}
				}
			}
		}
		return hit_num;
	}



	// ゲージに計算して加算・減算する
	private void chr_bskill_gauge_add(GameLib app, int chr, int num)
	{
		// Only gains are boosted. Each of the three item groups doubles the gain, so 5 with two
		// groups matched becomes 20, and all three give 8 times.
		if (num > 0) {
			int idx = btl_narabi_idx_get(app, chr);
			if ((chr_soubi_chk(app, idx, 98) != 0) || (chr_soubi_chk(app, idx, 128) != 0) || (chr_soubi_chk(app, idx, 158) != 0)) {
				num += num;
			}
			if ((chr_soubi_chk(app, idx, 211) != 0) || (chr_soubi_chk(app, idx, 212) != 0) || (chr_soubi_chk(app, idx, 213) != 0)) {
				num += num;
			}
			if ((chr_soubi_chk(app, idx, 68) != 0) || (chr_soubi_chk(app, idx, 69) != 0)) {
				num += num;
			}
		}

		app.scr_hensu[800 + chr] += (short)num;

		// The gauge is clamped between 0 and the per-character maximum at scr_hensu[792+chr].
		if (app.scr_hensu[800 + chr] > app.scr_hensu[792 + chr]) {
			app.scr_hensu[800 + chr] = app.scr_hensu[792 + chr];
		} else if (app.scr_hensu[800 + chr] < 0) {
			app.scr_hensu[800 + chr] = 0;
		}
	}

	// ゲージ表示のサブ
	private void stat_gage_draw2(GameLib app, int num, int num_max, int x, int y, int col)
	{
		int per;
		var ptn_bar = new int[]{252, 254, 252};			// HP表示ゲージ台座
		var ptn_gage = new int[]{253, 255, 253};		// HPゲージ(緑／黄／赤)
		// Any nonzero value under 2 percent is shown as 2 so it stays visible, and a full value is
		// forced to 100. Example: 1 of 200 gives 0, which then becomes 2.
		per = (num * 100) / num_max;
		if ((num > 0) && (per <= 1)) {
			per = 2;
		} else if (num_max == num) {
			per = 100;
		}
		draw_ptn_sub(app, ptn_bar[col], x, y, 100, 100, 0);
		draw_ptn_sub(app, ptn_gage[col], x + 3, y, per, 100, 0);
	}

	// ゲージ表示
	private void stat_gage_draw(GameLib app, int num, int num_max, int x, int y, int col)
	{
		// Rows are selected by col, with the base pattern first and the fill pattern second.
		var ptn = new int[,]{
			{217, 218},				// HPゲ→ジ(ろうそく)
			{219, 220},				// MPゲ→ジ(薬瓶)
			{-1, -1}, 	// 使われていない
			{222, 221}, 				// 経験値
			{264, 265}				// アクティアクション
		};
		int per, tmp;

		// 台座の表示
		draw_ptn(app, ptn[col, 0], x, y);

		// 最大値がない場合はゲージを表示しない
		if (num_max > 0) {
			// 端点の場合は調整する必要がある
			// 100分率計算
			if (col != 4) {
				per = (num * 100) / num_max;
				if ((num > 0) && (per <= 1)) {
					per = 2;
				} else if (num_max == num) {
					per = 100;
				}
				draw_ptn_sub(app, ptn[col, 1], x + 3, y, per, 100, 0);
			} else {
				// Each pattern takes four all_ptn entries, and the third one is used as the drawn
				// width. The fill is computed in 16.16 fixed point: width 200, max 50 and value 10
				// give 262144*10/65536 = 40 pixels.
				tmp = ptn[col, 1] * 4;
				// 最大kx16bit を定義
				per = (app.all_ptn[tmp + 2] * 65536) / num_max;
				// 現在値 * red値 をだす
				per = (per * num) / 65536;
				if ((num > 0) && (per == 0)) {
					per = 2;
				} else if (num_max == num) {
					per = app.all_ptn[tmp + 2];
				}
				if (num != 0) {
					SprReq(shared_data.all_img[app.all_idx[ptn[col, 1]]],
					x, y,
					app.all_ptn[tmp] ,app.all_ptn[ tmp + 1],
					per, app.all_ptn[tmp + 3],
					0,0,
					100,100,
					0, -1, 0);
				}
			}
		}
	}

	// 音量ゲージ表示
	private void vol_gage_draw(GameLib app, int num, int num_max, int x, int y, int wid)
	{
		int per;
		int[] col = new int[]{0xffffb7, 0xfdc102, 0xfb6c02, 0x90000a};

		// A white frame is drawn, then a black inner area, and the fill and knob go on top.
		__setColor(app, 0xffffff);
		_fillRect(x + 1, y + 1, wid, KEY_DIR_28);
		__setColor(app, 0);
		_fillRect(x + 2 + 1, y + 2 + 1, wid - 4, KEY_DIR_24);
		wid -= 2;
		x += 1;y += 1;
		if (num_max > 0) {
			// Same fixed-point scaling as the col 4 gauge, applied to the inner width. wid 100
			// becomes 98, and 5 of 10 gives 49.
			per = (wid * 65536) / num_max;
			per = (per * num) / 65536;
			if ((num > 0) && (per == 0)) {
				per = 2;
			} else if (num_max == num) {
				per = wid;
			}
			if (num != 0) {
				int tmp = 96 * 4;
				SprReq(shared_data.all_img[app.all_idx[96]],
				x, y,
				app.all_ptn[tmp] ,app.all_ptn[ tmp + 1],
				per, app.all_ptn[tmp + 3],
				0,0,
				100,100,
				0, -1, 0);
			}
			// 音量つまみ
			draw_ptn(app, 210, x + per - KEY_DIR_21, y - KEY_DIR_SC_UP);
		}
	}

	// パーティのステータスを表示する
	private void party_stat_draw(GameLib app, int cur, int _lock, int mode, int key_req, int ofs_y)
	{
		int ofs_x, col_par, light, ofs_sub;
		int max = 4;

		// キャラ選択中
		if ((app.show_chr_sel == 0) && 
		    ((app.mnuFlg & 0x82010) != 0)) {
			if ((app.selMnu == 0) || (app.selMnu == 6)) {
				return;
			}
		}

		ofs_sub = 0;

		if (app.battle_flg && (app.mnuFlg == 0)){
			ofs_sub = screen_ofy;
		} else if ((app.mnuFlg & KEY_DIR_2) != 0) {

			if (app.selMnu == KEY_DIR_3) {
				ofs_sub  = -100;
			}
		}
		
		// The row is centered on the party size. Three players give starts of 180, 380 and 580,
		// 200 apart.
		ofs_x = 380 - (100 * (player_num_get(app) - 1));
		for(var i = 0; i < max; i++){
			// chara番号を取る
			int chr_no = app.scr_hensu[269 + i];
			int x = ofs_x + i * 200;
			int y = ofs_sub + 544 + ofs_y;
			if (mode == 0) {
				// キャラがいるなら？
				if (chr_no >= 0) {
					light = 0;
					col_par = 100;

					// キャラ画面演出用
					if (i == _lock) {
						if ((cur >= 0) && (i == cur)) {
							light = 1;
							col_par = icade_col_par_get();
						}
					} else if (cur >= 0) {
						if (i == cur || cur == 99) {
							light = 1;
							col_par = icade_col_par_get();
						}
					}
					int d = 0x151c5c;
					int col = (d * 100 + 58982) / 65535;
					draw_ptn_sub2(app, 251, x, y, col, 100, 0, 100, 100, 0, 0, 0, 0, 0, 0);

					ply_stat_one_draw(app, x, y, i, 5, light);
					if (i == _lock) {
						window_draw(app, x, y, 90, 90, SYS_KEY_BUTTON_ON, 11, 100);
					}
					
					// タッチ判定 keycnt 13 14 15 16
					if (key_req != 0) {
						// Touch areas are registered as keys KEY_DIR_13 plus the slot number.
						sys_key_req(KEY_DIR_13 +i, x, y, 190, 90, 1, 2);
					}
				}

			// キャラがいる時だけ表示
			} else if (mode == 1) {
				light = 0;
				if (chr_no >= 0) {
					ply_stat_one_draw(app, x, y, i, 5, light);
				}
				
			// 名前表示(light固定)
			} else {
				light = 0;
				ply_stat_one_draw(app, x, y, i, 5, light);
			}
		}
	}

	// それぞれのプレイヤーのステータス表示
	private void ply_stat_one_draw_sub(GameLib app, int xx, int yy, int mode)
	{
		int chr_num, ofs_x, ofs_y, spot, i, chr_no, light, max;
		
		if (mode == 1) {
			// In battle, the highlight follows the first queued actor, and it is dropped when the
			// scroll offsets differ or that actor is not a player index.
			spot = app.btl_act_que_tbl[0];
			if (shared_data.btl_scr_ofs_x != shared_data.btl_scr_ofs_x_sub || app.btl_act_que_tbl[0] >= app.btl_ply_max) {
				spot = -1;
			}
			max = 4;
		} else {
			spot = app.selCurPos;
			max = 4;
		}
		
		if (mode != 1) {
			for (i = 0; i < max; i++) {
				light = 0;
				chr_num = app.scr_hensu[269 + i];
				chr_no = chr_num;
				
				// キャラクター情報のステータス表示
				if (mode == 7) {
					ofs_x = xx + i * 230;
					ofs_y = yy;
				} else if (mode == 2) {
					ofs_x = ofs_y = 0;
				} else {
					ofs_x = xx;
					ofs_y = yy + i * 144;
					if (chr_no >= 0) {
						int ptn = 0;
						if (i == spot && mode != 7 && mode != 8) {
							light = 1;
						}
					}
				}

				if (chr_no >= 0) {
					ply_stat_one_draw(app, ofs_x, ofs_y, i, mode, light);
				}
			}

		// 戦闘中
		} else {
			bool lightflg;
			// Battle draws every occupied slot twice, first as mode 1 and then as mode 12, so the
			// second layer lands on top. Highlights come from targeting in phase 6 and from the
			// acting player otherwise.
			for (i = 0; i < max; i++) {
				light = 0;
				ofs_x = xx + i * 210;
				ofs_y = yy;
				lightflg = false;
				if (app.btl_pha == 6) {
					if (target_set_chk(app, i) != 0) {
						lightflg = true;
					}
				} else if ((i == spot) && (i < app.btl_ply_max) && app.act_chr_flg) {
					lightflg = true;
				}

				if (lightflg) {
					light = 1;
				}

				if (app.scr_hensu[269 + i] >= 0) {
					ply_stat_one_draw(app, ofs_x, ofs_y, i, 1, light);
				}
			}
			for (i = 0; i < max; i++) {
				light = 0;
				ofs_x = xx + i * 210;
				ofs_y = yy;
				if (app.scr_hensu[269 + i] >= 0) {
					lightflg = false;
					if (app.btl_pha == 6) {
						if (target_set_chk(app, i) != 0) {
							lightflg = true;
						}
					} else if ((i == spot) && (i < app.btl_ply_max) && app.act_chr_flg) {
						lightflg = true;
					}
	
					if (lightflg) {
						light = 1;
					}
					ply_stat_one_draw(app, ofs_x, ofs_y, i, 12, light);
				}
			}
		}

		// 「がくん」ポップアップ
		if (app.ply_stat_draw_flg > 0 && app.not_flip_cnt == 0) {
			// The pop-up counter only counts down on frames where not_flip_cnt is 0.
			app.ply_stat_draw_flg--;
		}
	}
}
