/*
 * Runs a name-entry screen as a per-frame state machine keyed on app.selGrp: 0 picks a party
 * member, 1 is the character grid, 2 and 3 are yes/no dialogs, and 4 is a "no more letters"
 * notice. name_input_ctrl reads app.joyTrg and app.joyCnt, edits app.input_name and moves between
 * these states. input_name is ten short cells, -1 meaning empty, and a code of 67 or more also
 * takes the cell after it. name_input_draw renders the same state and registers the touch areas
 * whose bits the control code masks on the next frame. get_input_info maps a character code to its
 * mode and button, so repeated presses on one button cycle through its characters, and a confirmed
 * name is stored with name_data_set and name_str_set.
 */
using UnityEngine;
using System.Text;
using UnityEngine.UI;

public partial class gameSystem
{
	/// <summary>
	/// Handles one frame of input. Taps arrive as bits of app.joyTrg and are ignored while any of
	/// the 0x4C9 key bits are held. With touch_mode 0, a tap on a different item only moves the
	/// cursor and a second tap activates it; otherwise every tap activates at once. A character
	/// press sets app.genCnt and leaves name_input_idx in place. Pressing the same button again
	/// before the countdown ends replaces the cell with that button's next character.
	/// </summary>
	private void name_input_ctrl (GameLib app)
	{
		int idx, sub_idx, j, tmp0, tmp1, i;
		int cur_moji, cur_mode, cur_pos, new_mode, new_pos;
		int key_chk = 0;

		app.cptDrw |= 0x10000;
		if (app.selGrp == 0) {
			// Trigger bits 14 to 18 choose show_chr.
			if ((app.joyCnt & 0x4C9L) == 0 && (app.joyTrg & 0x7C000L) != 0) {
				idx = get_sc_key_idx (app.joyTrg & 0x7C000L);
				if (idx != app.show_chr) {
					app.show_chr = (sbyte)idx;
					if (touch_mode == 0)	snd_req_sub (app, KEY_DIR_7, 1);//カーソル移動
					else	key_chk = 1;
				} else	key_chk = 1;
			}
			// SOFT1 leaves without editing, setting the same scr_hensu[276], scr_hensu[277],
			// not_flip_cnt and key_spr_not_draw values used after a confirmed name.
			if ((app.joyTrg & _KEY_DIR_SOFT1) != 0) {
				snd_req_sub (app, KEY_DIR_8, 1);//決定
				app.scr_hensu[276] = 1;
				app.scr_hensu[277] = 0;
				app.not_flip_cnt = 1;
				shared_data.key_spr_not_draw = 0;
			} else if ((app.joyTrg & _KEY_DIR_SELECT) != 0 || key_chk == 1) {
				snd_req_sub (app, KEY_DIR_8, 1);//決定
				app.selGrp = 1;
				app.selEqu = 0;
				app.itemIdx = 0;
				app.itemIdxSta = 0;
				app.name_input_idx = 0;
				// Loads the member's stored name. Slot scr_hensu[269 + show_chr] owns 20 bytes of
				// scr_flg from 1112, two little-endian bytes per cell. Slot 2 reads bytes 1152 to
				// 1171, and a pair of 0xFF bytes becomes -1.
				for (i = 0;i < 10;i ++) {
					idx = (1112 + app.scr_hensu[269 + app.show_chr] * 10 * 2);
					app.input_name[i] = (short)((app.scr_flg[idx + i * 2] & 0xff) | ((app.scr_flg[idx + i * 2 + 1] & 0xff) << 8));
					// name_input_idx ends up counting the filled cells. The cell after a code of
					// 67 or more counts as filled even though it holds -1.
					if ((i > 0 && app.input_name[i - 1] >= 67) || app.input_name[i] != -1)	app.name_input_idx ++;
				}
				if (japan)	app.name_input_mode = 3;
				else	app.name_input_mode = 0;
				app.name_input_end_chk = 1;
			} else if (app.player_max > 1) {
				app.show_chr = (sbyte)sel_ctrl (app);
			}
		} else if (app.selGrp == 1) {
			// Bits 14 to 38 are the 25 grid cells, which name_input_draw registers as 14 + row * 5
			// + column. They are read only on the main grid, where selOptSta is 0.
			if ((app.joyCnt & 0x4C9L) == 0 && app.selOptSta == 0 && (app.joyTrg & 0x7FFFFFC000L) != 0) {
				idx = get_sc_key_idx (app.joyTrg & 0x7FFFFFC000L);
				if (idx != app.itemIdx) {
					app.itemIdx = (sbyte)idx;
					if (touch_mode == 0)	snd_req_sub (app, KEY_DIR_7, 1);//カーソル移動
					else	key_chk = 1;
				} else	key_chk = 1;
			}

			// tmp0 set to 1 means the frame that ends a countdown only commits the pending
			// character and ignores all other input.
			tmp0 = 0;
			if (app.genCnt > 0) {
				// When genCnt reaches zero the cursor moves past the pending character, by two
				// cells for a code of 67 or more. name_input_cnt restarts, so the next press
				// begins at a button's first character.
				app.genCnt --;
				if (app.genCnt == 0) {
					app.name_input_cnt = 0;
					tmp1 = app.input_name[app.name_input_idx];
					if (app.name_input_idx < 10) {
						app.name_input_idx ++;
						if (tmp1 >= 67)	app.name_input_idx ++;
					}
					if (app.selOptSta == 0 && app.name_input_idx > 0)	app.name_input_end_chk = 1;
					tmp0 = 1;
				}
			}
			if (tmp0 == 0) {
				// On the main grid, SOFT1 opens the selGrp 3 dialog. In the sub-panel it only
				// returns to the main grid at the saved cursor menu_csr.
				if ((app.joyTrg & _KEY_DIR_SOFT1) != 0) {
					snd_req_sub (app, KEY_DIR_8, 1);//決定
					if (app.selOptSta == 0) {
						app.selGrp = 3;
						app.selAsk = 1;
						app.name_input_end_chk = 0;
					} else {
						app.selOptSta = 0;
						app.itemIdx = app.menu_csr;
						app.itemIdxSta = 0;
						if (app.name_input_idx > 0)	app.name_input_end_chk = 1;
					}
				} else if (app.genFlg != 0 && (app.joyCnt & DEF_KEY_MOVE) != 0) {
					// From the left button, bit 128 wraps to the bottom right button and bit 64
					// enters grid cell 9, the first cell of row 3.
					if (app.genFlg == 1) {
						if ((app.joyCnt & 128L) != 0) {
							app.selUse = 2;
							app.genFlg = 2;
							snd_req_sub (app, KEY_DIR_7, 1);//カーソル移動
						} else if ((app.joyCnt & 64L) != 0) {
							app.itemIdx = 9;
							app.genFlg = 0;
							snd_req_sub (app, KEY_DIR_7, 1);//カーソル移動
						}
					} else {
						// Bits 1 and 8 step selUse through 0 to 2, wrapping around.
						if ((app.joyCnt & 1L) != 0) {
							app.selUse --;
							if (app.selUse < 0)	app.selUse = 2;
						} else if ((app.joyCnt & 8L) != 0) {
							app.selUse ++;
							if (app.selUse >= 3)	app.selUse = 0;
						} else if ((app.joyCnt & 128L) != 0) {
							// Bit 128 enters the last cell of the row beside the button: selUse 0,
							// 1 and 2 give cells 5, 8 and 11, which are column 2 of rows 1 to 3.
							app.itemIdx = (sbyte)(3 * (app.selUse + 2) - 1);
							app.genFlg = 0;
						} else {
							// Any other move bit goes the other way. From selUse 2 it wraps to the
							// left button; otherwise it enters column 0 of the matching row, cell
							// 3 for selUse 0 and cell 6 for selUse 1.
							if (app.selUse == 2){
								app.selUse = 3;
								app.genFlg = 1;
							} else {
								app.itemIdx = (sbyte)(3 * (app.selUse + 1));
								app.genFlg = 0;
							}
						}
						snd_req_sub (app, KEY_DIR_7, 1);//カーソル移動
					}
				} else if (app.selOptSta == 0) {
					if ((app.joyTrg & _KEY_DIR_SELECT) != 0 || key_chk != 0) {
						// Main-grid cells are itemIdx = row * 5 + column. In column 0, rows 0 to 2
						// choose modes 0 to 2 and row 3 deletes. Column 4 holds modes 3 to 5 and
						// the end button, and columns 1 to 3 hold the characters.
						sub_idx = app.itemIdx % 5;
						if (sub_idx == 0) {
							idx = app.itemIdx / 5;
							if (idx < 3) {
								app.name_input_mode = (short)idx;
								snd_req_sub (app, KEY_DIR_8, 1);//決定
								app.name_input_on_flg = 1;
							} else if (idx == 3 && app.name_input_idx > 0) {
								if (app.genCnt == 0) {
									app.name_input_idx --;
									app.input_name[app.name_input_idx] = -1;
									if (app.name_input_idx > 0 && app.input_name[app.name_input_idx - 1] >= 67) {
										app.name_input_idx --;
										app.input_name[app.name_input_idx] = -1;
									}
								} else {
									app.genCnt = 0;
									app.input_name[app.name_input_idx] = -1;
								}
								// An empty name greys out and disables the end button.
								if (app.name_input_idx == 0)	app.name_input_end_chk = 0;
								snd_req_sub (app, KEY_DIR_8, 1);//決定
								app.name_input_on_flg = 1;
							}
						} else if (sub_idx == 4) {
							// Mode 5 opens the sub-panel. It saves the grid cursor in menu_csr and
							// the previous mode in menu_idx_start, so that selUse 2 there can
							// restore both. Row 3 of column 4 opens the selGrp 2 dialog only while
							// name_input_end_chk is set.
							idx = app.itemIdx / 5;
							if (idx < 3) {
								tmp0 = app.name_input_mode;
								app.name_input_mode = (short)(idx + 3);
								snd_req_sub (app, KEY_DIR_8, 1);//決定
								app.name_input_on_flg = 1;
								if (idx == 2) {
									app.selOptSta = 1;
									app.menu_csr = app.itemIdx;
									app.itemIdx = 0;
									app.selOpt = 0;
									app.menu_idx_start = tmp0;
									app.name_input_on_flg = 0;
									app.name_input_end_chk = 0;
								}
							} else if (app.name_input_end_chk != 0) {
								snd_req_sub (app, KEY_DIR_8, 1);//決定
								app.selGrp = 2;
								app.selAsk = 1;
							}
						} else {
							// Maps a character cell to a button index, three per row. For example,
							// cell 13 (row 2, column 3) gives 2 * 3 + 2 = 8.
							idx = app.itemIdx / 5;
							sub_idx = (app.itemIdx % 5) - 1;
							idx = (idx * 3) + sub_idx;
							tmp0 = name_input_btn_tbl[app.name_input_mode].Length;
							tmp1 = 0;
							// tmp1 marks a button with no entry in the current mode's table; in
							// mode 2 it also marks a button whose first code is -1. Such presses
							// do nothing.
							if (app.name_input_mode == 0 && idx >= tmp0 || app.name_input_mode == 1 && idx >= tmp0 
								|| (app.name_input_mode == 2 && (idx >= tmp0 || name_input_btn_tbl[app.name_input_mode][idx][0] == -1)) 
								|| (app.name_input_mode >= 3 && app.name_input_mode < 5 && idx >= tmp0)
								|| (app.name_input_mode == 5 && idx >= KEY_DIR_1)) {
								tmp1 = 1;
							}
							if (tmp1 == 0) {
								// Modes 3 and above need both the current cell and the next one
								// inside the ten. Otherwise the press shows the selGrp 4 notice.
								if ((app.name_input_mode < 3 && app.name_input_idx < 10) || (app.name_input_mode >= 3 && app.name_input_idx + 1 < 10)) {
									tmp0 = name_input_btn_tbl[app.name_input_mode][idx].Length;
									cur_mode = -1;
									cur_pos = -1;
									cur_moji = app.input_name[app.name_input_idx];
									if (cur_moji != -1)	cur_mode = get_input_info (app, cur_moji, out cur_pos);
									// An empty cell starts at the button's first character. That
									// counts as no room when the character needs two cells and
									// only one remains.
									if (cur_moji == -1) {
										app.name_input_cnt = 0;
										if (app.name_input_mode < 3 && name_input_btn_tbl[app.name_input_mode][idx][app.name_input_cnt] >= 67 && app.name_input_idx + 1 >= 10)	tmp1 = 1;
									} else {
										if (app.name_input_cnt >= tmp0)	app.name_input_cnt = 0;
										new_mode = get_input_info (app, name_input_btn_tbl[app.name_input_mode][idx][app.name_input_cnt], out new_pos);
										// Pressing the same button again (same mode and button
										// position) advances name_input_cnt to that button's next
										// character, wrapping to the first. Modes 2 and 5 never
										// cycle, because get_input_info gives them no position.
										if (new_mode != 2 && new_mode != 5 && cur_mode == new_mode && new_pos == cur_pos) {
											app.name_input_cnt ++;
											if (app.name_input_cnt >= tmp0)	app.name_input_cnt = 0;
										} else {
											app.name_input_cnt = 0;
											tmp0 = app.name_input_idx;
											if (tmp0 < 10) {
												tmp0 ++;
												if (cur_moji >= 67)	tmp0 ++;
											}
											if (tmp0 >= 10 || (name_input_btn_tbl[app.name_input_mode][idx][app.name_input_cnt] >= 67 && tmp0 + 1 >= 10)) {
												tmp1 = 1;
											}
										}
									}
									if (tmp1 == 0) {
										// The write starts the genCnt countdown without moving the
										// cursor. The cell after a code of 67 or more is blanked,
										// because that code uses both cells.
										app.input_name[app.name_input_idx] = name_input_btn_tbl[app.name_input_mode][idx][app.name_input_cnt];
										if (app.input_name[app.name_input_idx] >= 67)	app.input_name[app.name_input_idx + 1] = -1;
										snd_req_sub (app, KEY_DIR_8, 1);//決定
										app.genCnt = KEY_DIR_6;
										app.name_input_on_flg = 1;
									} else {
										snd_req_sub (app, KEY_DIR_8, 1);//決定
										app.selGrp = 4;
										app.name_input_end_chk = 0;
									}
								} else {
									snd_req_sub (app, KEY_DIR_8, 1);//決定
									app.selGrp = 4;
									app.name_input_end_chk = 0;
								}
							}
						}
					} else {
						// Outside Japanese mode, column 4 draws only the end button. From there,
						// held bits 1 or 8 are not passed to item_csr_ctrl.
						idx = app.itemIdx;
						if (japan || (idx % 5) != 4 || (app.joyCnt & 9L) == 0) {
							item_csr_ctrl (app, 5, KEY_DIR_11, 5);
							sub_idx = idx / 5;
							j = idx % 5;
							// The corrections below use the column j and row sub_idx from before
							// the move. They never leave the cursor in row 4 of columns 0 and 4
							// (it goes to row 3 or to the top). Within row 4, horizontal moves
							// jump over those two columns.
							if (japan) {
								if (j == 0) {
									if ((app.joyCnt & 1L) != 0 && (app.itemIdx / 5) == 4)	app.itemIdx -= 5;
									else if ((app.joyCnt & 8L) != 0 && (app.itemIdx / 5) == 4)	app.itemIdx = 0;
								} else if (j == 4) {
									if ((app.joyCnt & 1L) != 0 && (app.itemIdx / 5) == 4)	app.itemIdx -= 5;
									else if ((app.joyCnt & 8L) != 0 && (app.itemIdx / 5) == 4)	app.itemIdx = 4;
								} else if (sub_idx == 4) {
									if ((app.joyCnt & 128L) != 0 && (app.itemIdx % 5) == 0)	app.itemIdx = (sbyte)((app.itemIdx / 5) * 5 + 3);
									else if ((app.joyCnt & 64L) != 0 && (app.itemIdx % 5) == 4)	app.itemIdx = (sbyte)((app.itemIdx / 5) * 5 + 1);
								}
							} else {
								// Outside Japanese mode, a move from columns 1 to 3 in rows 0 to 3
								// that lands on column 4 goes to cell KEY_DIR_5 instead. In row 4
								// it wraps to column 1.
								if (j == 0) {
									if ((app.joyCnt & 1L) != 0 && (app.itemIdx / 5) == 4) app.itemIdx -= 5;
									else if ((app.joyCnt & 8L) != 0 && (app.itemIdx / 5) == 4)	app.itemIdx = 0;
								} else if (sub_idx == 4) {
									if ((app.joyCnt & 128L) != 0 && (app.itemIdx % 5) == 0)	app.itemIdx = (sbyte)((app.itemIdx / 5) * 5 + 3);
									else if ((app.joyCnt & 64L) != 0 && (app.itemIdx % 5) == 4)	app.itemIdx = (sbyte)((app.itemIdx / 5) * 5 + 1);
								} else {
									if ((app.joyCnt & 128L) != 0 && (app.itemIdx % 5) == 4)	app.itemIdx = KEY_DIR_5;
									else if ((app.joyCnt & 64L) != 0 && (app.itemIdx % 5) == 4) {
										if ((app.itemIdx / 5) == 4)	app.itemIdx = (sbyte)((app.itemIdx / 5) * 5 + 1);
										else	app.itemIdx = KEY_DIR_5;
									}
								}
							}
						}
					}
				} else {
					// Sub-panel taps: bits 14 to 17 are the four side buttons, registered as 14 +
					// i, with genFlg 1 when _KEY_DIR_3 is held and 2 otherwise. Bits 18 to 32 are
					// cells, and itemIdx is the returned index minus 4.
					if ((app.joyCnt & 0x4C9L) == 0) {
						if ((app.joyTrg & 0x0000_0000_0003_C000L) != 0) {
							app.selUse = (sbyte)(get_sc_key_idx (app.joyTrg & 0x0000_0000_0003_C000L));
							key_chk = 1;
							if ((app.joyCnt & _KEY_DIR_3) != 0)	app.genFlg = 1;
							else	app.genFlg = 2;
						} else if ((app.joyTrg & 0x1FFFC0000L) != 0) {
							app.itemIdx = (sbyte)(get_sc_key_idx (app.joyTrg & 0x1FFFC0000L) - 4);
							app.genFlg = 0;
							key_chk = 1;
						}
					}
					if ((app.joyTrg & _KEY_DIR_SELECT) != 0 || key_chk != 0) {
						// A cell press enters button selSys + itemIdx of table name_input_mode +
						// selOpt, always at its first character, and blanks the following cell, so
						// it needs two free cells. A press past the end of the table does nothing.
						if (app.genFlg == 0) {
							if (((app.name_input_idx + 1) < 10)) {
								sub_idx = (app.selSys + app.itemIdx);
								app.name_input_cnt = 0;
								tmp0 = name_input_btn_tbl[app.name_input_mode + app.selOpt].Length;
								if (sub_idx < tmp0) {
									app.input_name[app.name_input_idx] = name_input_btn_tbl[app.name_input_mode + app.selOpt][sub_idx][app.name_input_cnt];
									app.input_name[app.name_input_idx + 1] = -1;
									snd_req_sub (app, KEY_DIR_8, 1);//決定
									app.genCnt = KEY_DIR_6;
									app.name_input_on_flg = 1;
								}
							} else {
								snd_req_sub (app, KEY_DIR_8, 1);//決定
								app.selGrp = 4;
							}
							app.genFlg = 0;
						} else {
							snd_req_sub (app, KEY_DIR_8, 1);//決定
							// selUse 0 and 1 page selSys by KEY_DIR_1, wrapping around. selUse 2
							// returns to the main grid, restoring the cursor and mode saved on
							// entry. The remaining button deletes in the same way as on the main
							// grid.
							if (app.selUse == 0) {
								app.selSys -= KEY_DIR_1;
								if (app.selSys < 0)	app.selSys = KEY_DIR_16;
								app.name_input_on_flg = 1;
							} else if (app.selUse == 1) {
								app.selSys += KEY_DIR_1;
								if (app.selSys >= KEY_DIR_31)	app.selSys = 0;
								app.name_input_on_flg = 1;
							} else if (app.selUse == 2) {
								app.genFlg = 0;
								app.selOptSta = 0;
								app.itemIdx = app.menu_csr;
								app.selSys = 0;
								app.name_input_mode = (short)app.menu_idx_start;
								if (app.name_input_idx > 0)	app.name_input_end_chk = 1;
							} else if (app.name_input_idx > 0) {
								if (app.genCnt == 0) {
									app.name_input_idx --;
									app.input_name[app.name_input_idx] = -1;
									if (app.name_input_idx > 0 && app.input_name[app.name_input_idx - 1] >= 67) {
										app.name_input_idx --;
										app.input_name[app.name_input_idx] = -1;
									}
								} else {
									app.genCnt = 0;
									app.input_name[app.name_input_idx] = -1;
								}
								app.name_input_on_flg = 1;
							}
						}
					} else {
						idx = app.itemIdx;
						item_csr_ctrl (app, 5, KEY_DIR_1, 3);
						// Leaving the three-column grid sideways from column 0 selects the left
						// button. From column 2 it selects the right-column button nearest the
						// row: rows 0 and 1 map to selUse 0, row 2 to 1, and rows 3 and 4 to 2.
						if (((app.joyCnt & 128L) != 0 && (idx % 3) == 0) || ((app.joyCnt & 64L) != 0 && (idx % 3) == 2)) {
							if ((idx % 3) == 0) {
								app.genFlg = 1;
								app.selUse = 3;
							} else {
								app.genFlg = 2;
								if ((idx / 3) < 2)	app.selUse = 0;
								else if ((idx / 3) >= 3)	app.selUse = 2;
								else	app.selUse = 1;
							}
						}
					}
				}
			}
		} else if (app.selGrp == 4) {
			// Bit 14 is the full-screen touch area that name_input_draw registers with the notice.
			// Any of the masked bits returns to the grid.
			if ((app.joyTrg & 0x0000_0000_0000_4500L) != 0) {
				snd_req_sub (app, KEY_DIR_8, 1);//決定
				app.selGrp = 1;
				if (app.name_input_idx > 0)	app.name_input_end_chk = 1;
			}
		} else {
			// Dialog states: touch bits 14 and 15 pick selAsk.
			if ((app.joyCnt & 0x4C9L) == 0 && (app.joyTrg & 0x0000_0000_0000_C000L) != 0) {
				idx = get_sc_key_idx (app.joyTrg & 0x0000_0000_0000_C000L);
				if (idx != app.selAsk) {
					app.selAsk = (sbyte)idx;
					if (touch_mode == 0)	snd_req_sub (app, KEY_DIR_7, 1);//カーソル移動
					else	key_chk = 1;
				} else	key_chk = 1;
			}
			if ((app.joyTrg & (_KEY_DIR_SOFT1 | _KEY_DIR_SELECT)) != 0 || key_chk != 0) {
				snd_req_sub (app, KEY_DIR_8, 1);//決定
				// Only select or a tap with selAsk 1 carries out the dialog. SOFT1 or selAsk 0
				// returns to the grid.
				if ((app.joyTrg & _KEY_DIR_SOFT1) == 0 && app.selAsk == 1) {
					// The selGrp 3 path stores nothing. It returns to member selection when
					// input_chr_no is -1; otherwise it sets the same exit values as SOFT1 in state
					// 0.
					if (app.selGrp == 3) {
						if (app.input_chr_no == -1) {
							app.selGrp = 0;
							app.name_input_end_chk = 0;
						} else {
							app.scr_hensu[276] = 1;
							app.scr_hensu[277] = 0;
							app.not_flip_cnt = 1;
							shared_data.key_spr_not_draw = 0;
						}
					} else {
						// Builds the name from each filled cell's string in name_str_tbl, skipping
						// the cell after a code of 67 or more, and stores it for slot
						// scr_hensu[269 + show_chr]. When input_chr_no is -1, name_input_init then
						// restarts the screen.
						StringBuilder dStr = new StringBuilder ();
						for (i = 0;i < 10;i ++) {
							if (app.input_name[i] != -1) {
								dStr.Append (name_str_tbl [(int)app.input_name[i]].ToString());
								if (app.input_name[i] >= 67)	i ++;
							}
						}
						name_data_set (app, dStr.ToString(), app.scr_hensu[269 + app.show_chr]);
						name_str_set (app, app.scr_hensu[269 + app.show_chr]);
						if (app.input_chr_no == -1) {
							name_input_init (app, -1);
						} else {
							app.scr_hensu[276] = 1;
							app.scr_hensu[277] = 0;
							app.not_flip_cnt = 1;
							shared_data.key_spr_not_draw = 0;
						}
					}
				} else {
					app.selGrp = 1;
					if (app.name_input_idx > 0)	app.name_input_end_chk = 1;
				}
			} else if ((app.joyCnt & 0x0000_0000_0000_00C0L) != 0) {
				snd_req_sub (app, KEY_DIR_7, 1);//カーソル移動
				// Bits 64 and 128 toggle selAsk between 0 and 1.
				app.selAsk = (sbyte)((app.selAsk + 1) & 1);
			}
		}
	}

	/// <summary>
	/// Draws the frame for name_input_ctrl's current state and, while selGrp is 1, registers touch
	/// areas through sys_key_req. After drawing it clears sys_key_req_hosei_flg and the
	/// name_input_on_flg that the control step sets.
	/// </summary>
	void name_input_draw (GameLib app)
	{
		int i, j, k, k1, suu, idx, tmp, tmp1, wx;
		window_draw (app, 0, 0, 960, 640, KEY_DIR_18, 11, 100);
		if (app.selGrp == 0) {
			party_stat_draw (app, -1, -1, 0, 0, 0);
			if (japan)	sel_window_draw (app, 8, 205, menu_sel_str_tbl[KEY_DIR_16], menu_sel_ans_str_tbl[KEY_DIR_16], app.player_max, app.show_chr, 14, 0);
			else	sel_window_draw (app, 8, 205, e_menu_sel_str_tbl[KEY_DIR_16], e_menu_sel_ans_str_tbl[KEY_DIR_16], app.player_max, app.show_chr, 14, 0);
		} else {
			idx = app.scr_hensu[269 + app.show_chr];
			app.sys_key_req_hosei_flg = 1;
			setFont (0, KEY_DIR_SHARP);
			int wx1 = KEY_DIR_10;
			int wx2 = 240;
			if (app.selOptSta == 0) {
				window_draw (app, 6, 8, 948, 74, 4, 1, 100);
				tmp1 = app.itemIdxSta;
				// Main grid: 5 x 5 cells with 110-pixel rows. Cell itemIdx gets style 0x4000 and
				// yellow text while selGrp is below 2 and sys_save[KEY_DIR_17] is nonzero.
				for (j = 0;j < 5;j ++) {
					for (i = 0;i < 5;i ++) {
						k = KEY_DIR_2;
						k1 = tmp = 0;
						if (app.itemIdx == (j * 5 + i) && app.selGrp < 2 && app.sys_save[KEY_DIR_17] != 0) {
							k |= 0x4000;
							tmp = 4;
						}
						// Columns 0 and 4 use wider boxes. Outside Japanese mode, column 4 shows
						// only row 3, and the end label is grey (9737364) while name_input_end_chk
						// is 0.
						if (i == 0 || i == 4) {
							if (i == 0) {
								if (j < name_input_str_tbl.Length) {
									if (k1 == 0)	window_draw (app, wx1, 94 + j * 110, 167, 86, k, tmp, 100);
									else	window_draw (app, wx1, 94 + j * 110, 167, 86, KEY_DIR_2, 4, 100);
									if (app.selGrp == 1)	sys_key_req (14 + j * 5 + i, wx1, 94 + j * 110, 167, 86, 1, 2);
									__setColor (app, 0xffffff);
									if ((k & 0x4000) != 0)	__setColor (app, 0xffff00);
									if (name_input_str_tbl[j] == "ret") {
										if (japan)	drawString_sub (app, "削除", wx1 + 83, 114 + j * 110, 9);
										else	drawString_sub (app, "Delete", wx1 + 83, 114 + j * 110, 9);
									} else	drawString_sub (app, name_input_str_tbl[j], wx1 + 83, 114 + j * 110, 9);
								}
							} else {
								if (j < name_input_str2_tbl.Length) {
									if (japan || j == 3) {
										if (k1 == 0)	window_draw (app, wx1 + 745, 94 + j * 110, 167, 86, k, tmp, 100);
										else	window_draw (app, wx1 + 745, 94 + j * 110, 167, 86, KEY_DIR_2, 4, 100);
										if (app.selGrp == 1)	sys_key_req (14 + j * 5 + i, wx1 + 745, 94 + j * 110, 167, 86, 1, 2);
										__setColor (app, 0xffffff);
										if ((k & 0x4000) != 0)	__setColor (app, 0xffff00);
										if (j == 3 && app.name_input_end_chk == 0)	__setColor (app, 9737364);
										drawString_sub (app, name_input_str2_tbl[j], wx1 + 745 + 83, 114 + j * 110, 9);
									}
								}
							}
						} else {
							if (k1 == 0)	window_draw (app, wx2 + (i - 1) * 162, 94 + j * 110, 155, 86, k, tmp, 100);
							else	window_draw (app, wx2 + (i - 1) * 162, 94 + j * 110, 155, 86, KEY_DIR_2, 4, 100);
							if (app.selGrp == 1)	sys_key_req (14 + j * 5 + i, wx2 + (i - 1) * 162, 94 + j * 110, 155, 86, 1, 2);
							// Character labels come from name_input_btn_str_tbl in fill order,
							// three per row, starting at itemIdxSta. Mode 5 borrows the mode 3
							// labels on the main grid.
							suu = app.name_input_mode;
							if(app.name_input_mode == 5 && app.selOptSta == 0)	suu = 3;
							if (tmp1 < name_input_btn_str_tbl[suu].Length) {
								__setColor (app, 16777215);
								if ((k & 0x4000) != 0)	__setColor (app, 0xffff00);
								drawString_sub (app, name_input_btn_str_tbl[suu][tmp1], wx2 + 77 + (i - 1) * 162, 114 + j * 110, 9);
							}
							tmp1 ++;
						}
					}
				}
			} else {
				// Sub-panel: the main grid's side columns are drawn plain and dimmed by the
				// full-screen fill. The four side buttons and the 3 x 5 grid are then drawn on
				// top.
				for (j = 0;j < 5;j ++) {
					for (i = 0;i < 2;i ++) {
						if (i == 0 && j < 3) {
							window_draw (app, wx1, 94 + j * 110, 167, 86, KEY_DIR_2, 0, 100);
							if (j < name_input_str_tbl.Length) {
								__setColor (app, 0xffffff);
								if (name_input_str_tbl[j] == "ret") {
									if (japan)	drawString_sub (app, "削除", wx1 + KEY_DIR_16, 104 + j * 110, 8);
									else	drawString_sub (app, "Delete", wx1 + KEY_DIR_16, 104 + j * 110, 8);
								} else	drawString_sub (app, name_input_str_tbl[j], wx1 + 83, 114 + j * 110, 1);
							}
						} else if (j == 0) {
							window_draw (app, wx1 + 745, 94 + j * 110, 167, 86, KEY_DIR_2, 0, 100);
							if (j < name_input_str2_tbl.Length) {
								__setColor (app, 0xffffff);
								drawString_sub (app, name_input_str2_tbl[j], wx1 + 745 + 83, 114 + j * 110, 1);
							}
						}
					}
				}
				fillRectRGB((-screen_ofx), 0, screen_width, screen_height, (-1728053248), 0, 1);
				window_draw (app, 6, 8, 948, 74, 4, 1, 100);
				for (i = 0;i < 4;i ++) {
					k = KEY_DIR_2;
					tmp = 0;
					k1 = 0;
					if (app.selUse == i && app.genFlg != 0 && app.sys_save[KEY_DIR_17] != 0) {
						tmp = 4;
						k |= 0x4000;
					}
					// Buttons 0 to 2 sit in the right column at rows 1 to 3 and button 3 in the
					// left column at row 3, matching the genFlg moves in name_input_ctrl.
					if (i < 3) {
						j = i + 1;
						wx = wx1 + 745;
					} else {
						j = 3;
						wx = wx1;
					}
					if (k1 == 0)	window_draw (app, wx, 94 + j * 110, 167, 86, k, tmp, 100);
					else	window_draw (app, wx, 94 + j * 110, 167, 86, KEY_DIR_2, 4, 100);
					__setColor (app, 0xffffff);
					if ((k & 0x4000) != 0)	__setColor (app, 0xffff00);
					drawString_sub (app, name_input_str3_tbl[i], wx + 83, 114 + j * 110, 9);
					if (app.selGrp == 1)	sys_key_req (14 + i, wx, 94 + j * 110, 167, 86, 1, 2);
				}
				// Cell labels start at page offset selSys, the same offset name_input_ctrl adds to
				// itemIdx when entering a character.
				tmp1 = app.selSys;
				for (j = 0;j < 5;j ++) {
					for (i = 0;i < 3;i ++) {
						k = KEY_DIR_2;
						tmp = 0;
						k1 = 0;
						if (app.itemIdx == (j * 3 + i) && app.selGrp < 2 && app.genFlg == 0 && app.sys_save[KEY_DIR_17] != 0) {
							k |= 0x4000;
							tmp = 4;
						}
						if (k1 == 0)	window_draw (app, wx2 + i * 162, 94 + j * 110, 155, 86, k, tmp, 100);
						else	window_draw (app, wx2 + i * 162, 94 + j * 110, 155, 86, KEY_DIR_2, 4, 100);
						if (app.selGrp == 1)	sys_key_req (KEY_DIR_4 + j * 3 + i, wx2 + i * 162, 94 + j * 110, 155, 86, 1, 2);
						if (tmp1 < name_input_btn_str_tbl[app.name_input_mode + app.selOpt].Length) {
							__setColor (app, 0xffffff);
							if ((k & 0x4000) != 0)	__setColor (app, 0xffff00);
							drawString_sub (app, name_input_btn_str_tbl[app.name_input_mode + app.selOpt][tmp1], wx2 + 77 + i * 162, 114 + j * 110, 9);
						}
						tmp1 ++;
					}
				}
			}
			setFont (0, KEY_DIR_10);
			__setColor (app, 16777215);
			setShadowColor (app, 0);
			if (japan)	drawString_sub (app, "名前を決めてください", 480, 16, 9);
			else	drawString_sub (app, "Please enter a name.", 480, 16, 9);
			// Name line from x = 420. The cursor cell shows a block that is on for 10 sysTim ticks
			// and off for 10, with its character drawn black over it. Each string advances x by
			// its width, and the cell after a wide code is skipped.
			j = 420;
			for (i = 0;i < 10;i ++) {
				__setColor (app, 0xffffff);
				if (app.name_input_idx == i && app.sysTim / 10 % 2 == 0) {
					drawString_sub (app, "■", j, 46, 8);
					__setColor (app, 0x000000);
				}
				if (app.input_name[i] != -1) {
					string rStr = name_str_tbl [(int)app.input_name[i]].ToString();
					drawString_sub (app, rStr, j, 46, 8);
					if (app.input_name[i] >= 67)	i ++;
					j += get_str_width(rStr);
				}
			}
			app.sys_key_req_hosei_flg = 0;
			app.name_input_on_flg = 0;
			// The notice dims the screen and cycles an animated marker through five patterns, one
			// every 4 ticks. It makes the whole screen touch area 14.
			if (app.selGrp == 4) {
				fillRectRGB(0, 0, 960, 640, 0x7f000000, 0, 1);
				window_draw (app, 8, 205, 944, 230, 8, 5, 100);
				__setColor (app, 0xffffff);
				if (japan)	drawString_sub (app, "これ以上入力できません！", 480, 307, 9);
				else	drawString_sub (app, "No more letters can be used!", 480, 307, 9);
				draw_ptn (app, 281, 860, 355 + app.sysTim / 4 % 5);
				sys_key_req(14, -screen_ofx, -screen_ofy, screen_width, screen_height, 1, 2);
			} else if (app.selGrp >= 2) {
				fillRectRGB(0, 0, 960, 640, 0x7f000000, 0, 1);
				if (app.selGrp == 2) {
					if (japan)	sel_window_draw (app, 8, 205, menu_sel_str_tbl[KEY_DIR_17], menu_sel_ans_str_tbl[KEY_DIR_17], 2, app.selAsk, 14, 0);
					else	sel_window_draw (app, 8, 205, e_menu_sel_str_tbl[KEY_DIR_17], e_menu_sel_ans_str_tbl[KEY_DIR_17], 2, app.selAsk, 14, 0);
				} else {
					if (japan)	sel_window_draw (app, 8, 205, menu_sel_str_tbl[KEY_DIR_18], menu_sel_ans_str_tbl[KEY_DIR_18], 2, app.selAsk, 14, 0);
					else	sel_window_draw (app, 8, 205, e_menu_sel_str_tbl[KEY_DIR_18], e_menu_sel_ans_str_tbl[KEY_DIR_18], 2, app.selAsk, 14, 0);
				}
			}
		}
	}

	/// <summary>
	/// Returns the input mode a character code belongs to and, through btn_pos, the first button in
	/// that mode's table that contains it.
	/// </summary>
	int get_input_info (GameLib app, int moji_idx, out int btn_pos)
	{
		int i, j, k, n;
		int mode = 0;
		int[] name_input_num_tbl = new int[] {
			KEY_DIR_12, KEY_DIR_ANA_ALL3, 67, 148, 277, 0x270f,
		};
			// The first match wins. Codes 229 to 252 are mode 0 whatever the thresholds, so 240
			// gives mode 0, and 253 to 276 are mode 1 unless below the first threshold. Other
			// codes take the first index whose threshold exceeds them, and 9999 or more yields 6,
			// the table length.
			n = name_input_num_tbl.Length;
			for (i = 0;i < n;i ++) {
				if ((i == 0 && moji_idx >= 229 && moji_idx < 253) || (i == 1 && moji_idx >= 253 && moji_idx < 277) || moji_idx < name_input_num_tbl[i])	break;
			}
			mode = i;
		btn_pos = -1;
		// Modes 2 and 5 skip the search, so btn_pos stays -1, as it also does for a code no button
		// holds. Setting i to n stops the outer loop at the first hit.
		if (mode != 2 && mode != 5) {
			n = name_input_btn_tbl[mode].Length;
			for (i = 0;i < n;i ++) {
				k = name_input_btn_tbl[mode][i].Length;
				for (j = 0;j < k;j ++) {
					if (name_input_btn_tbl[mode][i][j] == moji_idx) {
						btn_pos = i;
						i = n;
						break;
					}
				}
			}
		}
		return mode;
	}
}
