/*
 * Runs the script and event helpers of the game: it sets script flags and variables to random
 * values, routes sound requests, parses numbers out of command text, draws message text, and
 * builds or removes characters, warps, monsters and objects from byte-coded script data. Results
 * pass through fields of GameLib rather than return values: the parsers leave their end position,
 * terminator and numbers in str_num_idx, str_end_cod, msg_num and str_num_dec/str_num_car.
 * char_make_ctrl runs first and then calls the warp, monster and object makers. Scripted movement
 * is split between chr_mov_ctrl, which reads movement codes, and chr_mov_code_get, which hands
 * control back once a step is done; chr_mov_flg is 0 when idle, 2 while codes are being read and 1
 * while a move is under way.
 */
using System;
using UnityEngine;

public partial class gameSystem {
	/// <summary>
	/// Stores a random value in [0, rmax) in scr_flg (typ 0, index below 2000) or in scr_hensu (any
	/// other typ, index below 4000), drawing again while the value equals rnot; an out-of-range
	/// index changes nothing, and an rnot of -2 means the value already stored must not come back.
	/// </summary>
	private void flg_hen_rnd_set(GameLib app, int typ, int ridx, int rmax, int rnot) {
		int rND;
		var err = 0;

		if (typ == 0) {
			if ((ridx < 0) || (ridx >= 2000)) {
				err = 1;
			}
		} else {
			if ((ridx < 0) || (ridx >= 4000)) {
				err = 1;
			}
		}

		if (err == 0) {
			// Raising rmax to at least 1 keeps the modulo below from dividing by zero.
			if (rmax <= 0) {
				rmax = 1;
			}

			if (rnot == -2) {
				if (typ == 0) {
					// The mask gives the stored byte as 0..255, so a stored -1 becomes 255, which
					// a small rmax can never produce.
					rnot = app.scr_flg[ridx] & 0xFF;
				} else {
					rnot = app.scr_hensu[ridx] & 0xFFFF;
				}
			}

			// With rmax 1 the only possible draw is 0, so an rnot of 0 would make the loop run
			// forever; -1 can never be drawn.
			if ((rmax == 1) && (rnot == 0)) {
				rnot = -1;
			}

			// Example: rmax 3 and rnot 1 means draws of 1 are thrown away and the loop ends on 0
			// or 2.
			do {
				rND = (int)srnd(app) % rmax;
			} while (rND == rnot);

			if (typ == 0) {
				app.scr_flg[ridx] = (sbyte)rND;
			} else {
				app.scr_hensu[ridx] = (short)rND;
			}
		}
	}

	/*===================================
	 *  pm_sound.S
	 *===================================*/
	private void scr_snd_req(GameLib app, int track, int num) {
		// Track 0 is background music: 99 saves the playing bgm_no and stops it, 98 plays the
		// saved number again, and any other number is requested directly. Track 1 passes 0x01 to
		// snd_req_sub and every other track passes 0x03.
		switch (track) {
		case 0:
			if (num == 99) {
				app.bk_bgm = shared_data.bgm_no;
				bgm_stop(app);
			} else if (num == 98) {
				bgm_req(app, app.bk_bgm);
			} else {
				bgm_req(app, num);

				if (app.gamPha == 10) {
					app.scr_hensu[259] = 99;
				}
			}

			break;

		case 1:
			snd_req_sub(app, num, 0x01);
			break;

		default:
			snd_req_sub(app, num, 0x03);
			break;
		}
	}

	/// <summary>
	/// Only index 0x121 (289) is handled: a nonzero scr_hensu[257] is used as the upper bound for a
	/// random value stored in scr_hensu[289], then cleared so the request is used only once.
	/// </summary>
	private void hen_calc_chk(GameLib app, int idx) {
		switch (idx) {
		case 0x121:
			if (app.scr_hensu[257] != 0) {
				var rND = (int)srnd(app) % app.scr_hensu[257];
				app.scr_hensu[289] = (short)rND;
				app.scr_hensu[257] = 0;
			}

			break;
		}
	}

	/// <summary>
	/// Parses "name=v1,v2..." from idx onward: the text before the first '=' goes to msg_cmd_str,
	/// and each value ending in a character of end is added to msg_num. A ',' continues to the next
	/// value and any other terminator returns; ',' only counts when it is also in end, because it
	/// is tested inside the terminator match. A second '=' returns at once.
	/// </summary>
	private void msg_cmd_get(GameLib app, string str, int idx, string end) {
		var str0 = idx;
		var eq = 0;
		string buf;
		int len;
		char c;

		// These are reset so a caller sees terminator '\0' and zero values when no terminator is
		// found.
		app.str_end_cod = '\0';
		app.msg_num_cnt = 0;

		for (var len2 = str.Length; idx < len2; idx++) {
			c = str[idx];

			if (c == '=') {
				if (eq == 0) {
					app.msg_cmd_str = str.Substring(str0, idx - str0);
					str0 = idx + 1;
					eq = 1;
				} else {
					return;
				}
			}

			for (int j = 0, len3 = end.Length; j < len3; j++) {
				if (c != end[j]) {
					continue;
				}

				// The "0x" form reads every character from str0 to the terminator in base
				// KEY_DIR_2; the leading '0' and 'x' each add 0. Example: "0x1F," gives
				// ((0*B+0)*B+1)*B+15 with B as KEY_DIR_2, since letters map to 10..15 and any
				// other character counts as 0.
				buf = str.Substring(str0, 2);

				if (buf == "0x") {
					int msg;
					char z;

					len = 0;

					for (var i = str0; i < idx; i++) {
						z = str[i];
						msg = 0;

						if ((z >= '0') && (z <= '9')) {
							msg = (z - '0');
						} else if ((z >= 'A') && (z <= 'F')) {
							msg = (z - 'A' + 10);
						} else if ((z >= 'a') && (z <= 'f')) {
							msg = (z - 'a' + 10);
						}

						len *= KEY_DIR_2;
						len += msg;
					}
				} else {
					try {
						// An empty, non-numeric or overflowing value is caught and stored as 0.
						len = int.Parse(str.Substring(str0, idx - str0));
					} catch (Exception) {
						len = 0;
					}
				}

				// str_num_idx points just past the terminator, so the caller can go on reading
				// from there.
				app.str_num_idx = idx + 1;
				app.str_end_cod = c;
				app.msg_num[app.msg_num_cnt] = len;
				app.msg_num_cnt++;

				if (c == ',') {
					str0 = idx + 1;
				} else {
					return;
				}
			}
		}
	}

	/// <summary>
	/// Reads one number from idx up to a character of end, with '.' also accepted as a split. A
	/// leading '+' is skipped and a leading apostrophe switches to base KEY_DIR_2, as "0x" does. It
	/// returns the integer part, or 0 with str_end_cod '\0' when no terminator is found.
	/// </summary>
	private int str_num_get(GameLib app, string str, int idx, string end) {
		int num, num2, str_idx, x, str1len, endlen;
		string buf;
		char c, c2;

		str1len = str.Length;
		endlen = end.Length;

		if ((idx < str1len) && (str[idx] == '+')) {
			idx++;
		}

		str_idx = idx;
		app.str_end_cod = '\0';
		num2 = 0;
		app.str_num_dec = 0;
		// str_num_car starts as the base of the number and, when a fraction is present, becomes
		// the divisor for the fraction.
		app.str_num_car = 10;

		if ((idx < str1len) && (str[idx] == '\'')) {
			app.str_num_car = KEY_DIR_2;
			idx++;
		}

		for (var j = idx; j < str1len; j++) {
			c = str[j];

			for (var i = 0; i < endlen; i++) {
				if ((c != end[i]) && (c != '.')) {
					continue;
				}

				buf = str.Substring(str_idx, 2);

				// Once the base has been switched by an apostrophe or "0x", it stays switched for
				// the fraction part as well.
				if ((buf == "0x") || (app.str_num_car == KEY_DIR_2)) {
					app.str_num_car = KEY_DIR_2;
					num = 0;

					for (var k = str_idx; k < j; k++) {
						c2 = str[k];
						x = 0;

						if ((c2 >= '0') && (c2 <= '9')) {
							x = (c2 - '0');
						} else if ((c2 >= 'A') && (c2 <= 'F')) {
							x = (c2 - 'A' + 10);
						} else if ((c2 >= 'a') && (c2 <= 'f')) {
							x = (c2 - 'a' + 10);
						}

						num *= KEY_DIR_2;
						num += x;
					}
				} else {
					try {
						num = int.Parse(str.Substring(str_idx, j - str_idx));
					} catch (Exception) {
						num = 0;
					}
				}

				// The first '.' saves the integer part in num2, moves the start past the dot and
				// breaks only the inner loop, so the scan goes on to read the fraction digits.
				if (c == '.') {
					num2 = num;
					str_idx = j + 1;
					app.str_num_dec = 1;

					break;
				}

				// For "3.25," in base 10: num2 is 3 and the fraction digits give 25; str_num_car
				// becomes 10 times 10 = 100 (base raised to the digit count), so the value is 3 +
				// 25/100 and 3 is returned. "3.05" gives 5 and 100 in the same way.
				if (app.str_num_dec != 0) {
					app.str_num_dec = num;
					num = num2;
					num2 = app.str_num_car;
					idx = str_idx + 1;

					for (var k = idx; k < j; k++) {
						num2 *= app.str_num_car;
					}

					app.str_num_car = num2;
				}

				app.str_num_idx = j + 1;
				app.str_end_cod = c;
				return num;
			}
		}

		return 0;
	}

	/// <summary>
	/// Draws one piece of message text and, in most wait modes, adds it to the kept message log.
	/// With scr_msg_wait 4 nothing is drawn. bold chooses the style: 0 draws plain text, 2 to 6
	/// draw outlined variants through drawString_sub, and any other value draws with flags 2 or 3.
	/// </summary>
	private void code_string_draw(GameLib app, string str, int x, int y, int col, int cen, int bold) {
		var hOfs = 4;

        if (app.scr_msg_wait == 4) {
			return;
		}
		
        // Text is appended only when the running character count for this line has reached the
        // stored text's length, so text already stored is not added again; the count grows by
        // str.Length either way.
        if ((app.scr_msg_shop_msg_flg == 0) && (app.scr_msg_wait != 2) && (app.scr_keep_msg_idx2 < app.now_scr_msg.Length)) {
			if (app.scr_keep_msg_line[app.scr_keep_msg_idx2] >= app.now_scr_msg[app.scr_keep_msg_idx2].Length) {
				app.now_scr_msg[app.scr_keep_msg_idx2] += str;
			}

			app.scr_keep_msg_line[app.scr_keep_msg_idx2] += str.Length;
        }

        // While a voice request is active, default colour 0 becomes entry KEY_DIR_1 of col_tbl.
        if ((app.scr_voice_req_flg != 0) && (col == 0)) {
			col = KEY_DIR_1;
        }

        // In wait mode 2, colour 0 is drawn as white.
        if ((app.scr_msg_wait == 2) && (col == 0)) {
			__setColor(app, 0xFFFFFF);
		} else {
            __setColor(app, col_tbl[col]);
        }

		switch (bold) {
		case 0:
            if (cen != 0) {
				drawStringCenter(str, x, y);
			} else {
				_drawString(str, x, y);
			}

			break;

		case 2:
		case 3:
		case 4:
		case 5:
		case 6:
			// Bold 2 is yellow with shadow colour 0 and flag base 8 instead of 4, and bold 5 is
			// yellow. Only bold 2 gets outline 0xFF6704; bolds 3 to 6 get outline 0.
			if (bold == 2) {
				__setColor(app, 0xFFFF00);
				setShadowColor(app, 0);
				hOfs = 8;
			} else if (bold == 5) {
				__setColor(app, 0xFFFF00);
			}

			if (bold == 3) {
				setHutiColor(app, 0);
			} else if (bold == 4 || bold == 5 || bold == 6) {
				setHutiColor(app, 0);
			} else  {
				setHutiColor(app, 0xFF6704);
			}

			if (cen != 0) {
				// Centering sets the low flag bit: bold 2 centered passes 9, and bold 3 centered
				// passes 5.
				drawString_sub(app, str, x, y, hOfs | 1);
			} else {
				drawString_sub(app, str, x, y, hOfs);
			}

			break;

		default:
			if (cen != 0) {
				drawString_sub(app, str, x, y, 3);
			} else {
				drawString_sub(app, str, x, y, 2);
			}

			break;
		}
	}

	/*===================================
	 * CHARA_MAKE
	 * pm_event.S
	 *===================================*/
	private void char_make_ctrl(GameLib app) {
		int i, chrNum, num, chr_num;
		{
			// Each of the makFlgCnt slots holds a script byte offset, where 0 means absent. An
			// active character (gchr_flg bit 0) whose offset is 0 is removed: its hit area at the
			// old position is cleared, the map is redrawn, the minimap is marked for type
			// KEY_DIR_SC_UP, and the floor is freed for move type 5. An inactive character with a
			// nonzero offset is built from the bytes after the offset. Any other slot is left
			// unchanged.
			chr_num = app.makFlgCnt;
			app.eveChrCnt = chr_num;

			for (num = 0; num < chr_num; num++) {
				i = app.makFlgIdx[num];
				chrNum = num;

				/* Data Set */
				if ((app.gchr_flg[chrNum] & 1) != 0) {
					if (i == 0) {
						app.gchr_flg[chrNum] = 0;
						set_hit_atr(app, app.gchr_old_x[chrNum], app.gchr_old_y[chrNum], app.gchr_atr_size_x[chrNum], app.gchr_atr_size_y[chrNum], false);
						app.map_rewrite_flg = 1;

						if (app.gchr_char_type[chrNum] == KEY_DIR_SC_UP) {
							mini_map_point_set(app, app.gchr_x[chrNum], app.gchr_y[chrNum], app.gchr_atr_size_x[chrNum], app.gchr_atr_size_y[chrNum], 1);
						}

						if (app.gchr_move_type[chrNum] == 5) {
							kotei_flo_free(app, (short)chrNum);
						}
					}
				} else {
					if (i != 0) {
						// Byte +3 holds two fields: the bits from bit 4 up and the low bits, each
						// masked with KEY_DIR_1.
						var tmp = (sbyte)get_byte_code(app, i + 3);
						gchr_Chara(app, num, (short)get_byte_code(app, i + 4), (short)get_byte_code(app, i + 5), (sbyte)get_byte_code(app, i + 1), (sbyte)get_byte_code(app, i + 2), (sbyte)((tmp >> 4) & KEY_DIR_1), (sbyte)(tmp & KEY_DIR_1), (short)get_byte_code(app, i + 6), (short)get_byte_code(app, i + 7), (short)get_byte_code(app, i + 8), (short)get_byte_code(app, i + 9), (short)get_byte_code(app, i + 10), (sbyte)get_byte_code(app, i + 11), (sbyte)get_byte_code(app, i + KEY_DIR_SC_UP), (sbyte)get_byte_code(app, i + 14), (short)get_byte_code(app, i + KEY_DIR_SC_DN), (sbyte)get_byte_code(app, i + KEY_DIR_1));
					}
				}
			}
		}

		app.con_mst_flg = 0;

		// Warps, monsters and objects are rebuilt only when at least one character slot exists.
		if (app.eveChrCnt > 0) {
			worp_make_ctrl(app);
			sub_mst_make_ctrl(app);
			sub_obj_make_ctrl(app);
		}
	}

	private void worp_make_ctrl(GameLib app) {
		int i, x, y, y2;
		{
			// Script warps follow the same add and remove rule as characters; cell values from the
			// script are multiplied by 60 to give pixels.
			app.worp_chr_cnt = app.makWorpCnt;

			for (var num = 0; num < app.worp_chr_cnt; num++) {
				i = app.makWorpIdx[num];

				if (app.worp_flg[num] != 0) {
					if (i == 0) {
						app.worp_flg[num] = 0;
						mini_map_point_set(app, app.worp_x[num], app.worp_y[num], app.worp_atr_size_x[num], app.worp_atr_size_y[num], 1);

						if (app.worp_image_num[num] != 0) {
							app.map_rewrite_flg = 1;
						}
					}
				} else {
					if (i != 0) {
						int worpCel;
						x = get_byte_code(app, i + 4);
						y = get_byte_code(app, i + 5);
						app.worp_flg[num] = 1;
						app.worp_x[num] = (short)(x * 60);
						app.worp_y[num] = (short)(y * 60);
						app.worp_image_num[num] = (sbyte)get_byte_code(app, i + 1);
						app.worp_muki[num] = (sbyte)get_byte_code(app, i + 2);
						// The height comes from map_dat_height at the warp's cell, indexed [x][y]
						// and masked with KEY_DIR_1.
						app.worp_height[num] = (sbyte)(app.map_dat_height[x][y] & KEY_DIR_1);
						app.worp_atr_size_x[num] = (short)(get_byte_code(app, i + 6) * 60);
						app.worp_atr_size_y[num] = (short)(get_byte_code(app, i + 7) * 60);
						// This offset centres the arrival point in the target area: (size-1)*60/2,
						// so size 3 gives 60, size 1 gives 0, and size 0 gives -30, which is
						// clamped to 0.
						worpCel = (get_byte_code(app, i + KEY_DIR_SC_UP) - 1) * 60 / 2;
						y = (get_byte_code(app, i + KEY_DIR_SC_DN) - 1) * 60 / 2;

						if (worpCel < 0) {
							worpCel = 0;
						}

						if (y < 0) {
							y = 0;
						}

						app.worp_para[num][0] = get_byte_code(app, i + 8) * 60 + worpCel;
						app.worp_para[num][1] = get_byte_code(app, i + 9) * 60 + y;
						app.worp_para[num][2] = (sbyte)get_byte_code(app, i + 10);
						app.worp_para[num][3] = (sbyte)get_byte_code(app, i + 11);

						// A fourth parameter byte of -49 sets the parameter count to 3; any other
						// value sets it to 4.
						if (app.worp_para[num][3] == -49) {
							app.worp_para_cnt[num] = 3;
						} else {
							app.worp_para_cnt[num] = 4;
						}

						app.worp_map_name[num] = (sbyte)get_byte_code(app, i + 14);
						app.worp_bit_num[num] = (sbyte)get_byte_code(app, i + KEY_DIR_1);

						// A warp with a nonzero bit number marks the minimap with 2, while removal
						// marks it with 1.
						if (app.worp_bit_num[num] != 0) {
							mini_map_point_set(app, app.worp_x[num], app.worp_y[num], app.worp_atr_size_x[num], app.worp_atr_size_y[num], 2);
						}

						app.worp_target_atr_size_x[num] = 60; /* TARGET_ATR_SIZE_X */
						app.worp_target_atr_size_y[num] = 60; /* TARGET_ATR_SIZE_Y */
					}
				}
			}
		}

		// Warps defined by the map are added once after the script warps with flag 8; their
		// positions are scaled by map_cel_size and their sizes by 60.
		if (app.map_worp_make_flg == 0) {
			i = app.worp_chr_cnt;
			for (var num = 0; num < app.map_worp_cnt; num++) {
				app.worp_flg[i] = 8;
				app.worp_x[i] = (short)((app.map_worp[num][0] & 0xFF) * app.map_cel_size);
				app.worp_y[i] = (short)((app.map_worp[num][1] & 0xFF) * app.map_cel_size);

				app.worp_image_num[i] = 0;
				app.worp_muki[i] = app.map_worp[num][2];
				app.worp_height[i] = app.map_worp[num][5];
				app.worp_atr_size_x[i] = (short)(app.map_worp[num][3] * 60);
				app.worp_atr_size_y[i] = (short)(app.map_worp[num][4] * 60);

				x = (app.map_worp[num][9] - 1) * 60 / 2;
				y2 = (app.map_worp[num][10] - 1) * 60 / 2;

				if (x < 0) {
					x = 0;
				}

				if (y2 < 0) {
					y2 = 0;
				}

				app.worp_para[i][0] = (app.map_worp[num][6] & 0xFF) * app.map_cel_size + x;
				app.worp_para[i][1] = (app.map_worp[num][7] & 0xFF) * app.map_cel_size + y2;
				app.worp_para[i][2] = app.map_worp[num][2];
				app.worp_para_cnt[i] = 3;
				app.worp_map_name[i] = 0;
				app.worp_bit_num[i] = 0;
				app.worp_target_atr_size_x[i] = (short)(app.map_worp[num][9] * 60);
				app.worp_target_atr_size_y[i] = (short)(app.map_worp[num][10] * 60);

				mini_map_point_set(app, app.worp_x[i], app.worp_y[i], app.worp_atr_size_x[i], app.worp_atr_size_y[i], 2);

				i++;
			}

			app.map_worp_make_flg = 1;
		}

		// The map warp count is added on every call, even when the block above is skipped, so
		// worp_chr_cnt always includes the map warps built earlier.
		app.worp_chr_cnt += app.map_worp_cnt;
	}

	private void sub_mst_make_ctrl(GameLib app) {
		int i, j, num;
		{
			// Monsters sit in gchr from mst_chr_idx onward. A live monster (bit 0 set, flg2 bit 1
			// clear) whose offset is 0 is marked dead with type 2. A dead one (flg2 bit 1 set)
			// with a nonzero offset has its flags cleared and is rebuilt with fixed last arguments
			// 0, -1, 0. A slot whose flg2 bit 1 was never set is not built here.
			app.mst_chr_cnt = app.makMstCnt;

			for (num = 0; num < app.mst_chr_cnt; num++) {
				j = app.makMstIdx[num];
				i = num + app.mst_chr_idx;

				if ((app.gchr_flg[i] & 1) != 0 && (app.gchr_flg2[i] & 2) == 0) {
					if (j == 0) {
						app.gchr_flg[i] = KEY_DIR_3;
						app.gchr_flg2[i] = 2;
						app.gchr_char_type[i] = 2; // CHR_TYPE_DIE
						app.map_rewrite_flg = 1;
					}
				} else {
					if (j != 0 && (app.gchr_flg2[i] & 2) != 0) {
						app.gchr_flg[i] = 0;
						app.gchr_flg2[i] = 0;
						var tmp = (sbyte)get_byte_code(app, j + 3);
						gchr_Chara(app, i, (short)get_byte_code(app, j + 4), (short)get_byte_code(app, j + 5), (sbyte)get_byte_code(app, j + 1), (sbyte)get_byte_code(app, j + 2), (sbyte)((tmp >> 4) & KEY_DIR_1), (sbyte)(tmp & KEY_DIR_1), (short)get_byte_code(app, j + 6), (short)get_byte_code(app, j + 7), (short)get_byte_code(app, j + 8), (short)get_byte_code(app, j + 9), (short)get_byte_code(app, j + 10), (sbyte)get_byte_code(app, j + 11), (sbyte)get_byte_code(app, j + KEY_DIR_SC_UP), 0, -1, 0);
					}
				}
			}
		}
	}

	private void sub_obj_make_ctrl(GameLib app) {
		int i, j, num;
		{
			// Uses the same live, dead and rebuild rules as sub_mst_make_ctrl, applied to object
			// slots from obj_chr_idx onward with the makObjIdx offsets.
			app.obj_chr_cnt = app.makObjCnt;

			for (num = 0; num < app.obj_chr_cnt; num++) {
				j = app.makObjIdx[num];
				i = num + app.obj_chr_idx;

				if ((app.gchr_flg[i] & 1) != 0 && (app.gchr_flg2[i] & 2) == 0) {
					if (j == 0) {
						app.gchr_flg[i] = KEY_DIR_3;
						app.gchr_flg2[i] = 2;
						app.gchr_char_type[i] = 2; // CHR_TYPE_DIE
						app.map_rewrite_flg = 1;
					}
				} else {
					if (j != 0 && (app.gchr_flg2[i] & 2) != 0) {
						app.gchr_flg[i] = 0;
						app.gchr_flg2[i] = 0;
						var tmp = (sbyte)get_byte_code(app, j + 3);
						gchr_Chara(app, i, (short)get_byte_code(app, j + 4), (short)get_byte_code(app, j + 5), (sbyte)get_byte_code(app, j + 1), (sbyte)get_byte_code(app, j + 2), (sbyte)((tmp >> 4) & KEY_DIR_1), (sbyte)(tmp & KEY_DIR_1), (short)get_byte_code(app, j + 6), (short)get_byte_code(app, j + 7), (short)get_byte_code(app, j + 8), (short)get_byte_code(app, j + 9), (short)get_byte_code(app, j + 10), (sbyte)get_byte_code(app, j + 11), (sbyte)get_byte_code(app, j + KEY_DIR_SC_UP), 0, -1, 0);
					}
				}
			}
		}
	}

	private bool Scr_event_go_chk(GameLib app, short ev_num) {
		// Mode 0 starts the event as well as checking it.
		return Scr_event_go_chk_sub(app, ev_num, 0);
	}

	private bool Scr_event_go_chk_sub(GameLib app, short ev_num, sbyte mode) {
		bool bRet = false;
		// An event can start only when gchr_flg bit 0x20000000 is clear, no event is marked in
		// scr_flg[36] or scr_hensu[3], and the character type is not 1.
		var bIscomp = (app.gchr_flg[ev_num] & 0x20000000) == 0;
		var bScr = app.scr_flg[36] == 0; // SCR_EVENT_COMP
		var bScr2 = app.scr_hensu[3] == 0;
		var bChr = app.gchr_char_type[ev_num] != 1; // CHR_TYPE_TEISOU_OBJ

		if (bIscomp && bScr && bScr2 && bChr) {
			app.scr_hensu[2] = app.scr_hensu[15];
			// Only the low 8 bits of the event number are stored.
			app.scr_hensu[10] = (short)(ev_num & 0xFF); // HENSU_EVE_NUM
			app.scr_hensu[294] = app.gchr_object_x[app.plyIdx]; // HENSU_PLAYER_X
			app.scr_hensu[295] = app.gchr_object_y[app.plyIdx]; // HENSU_PLAYER_Y
			var idx = scr_action_chk_sub(app, app.scr_hensu[15], tbl_make_base[1], tbl_make_makFlg[1], mode);

			if (idx >= 0) {
				var m = get_byte_code(app, idx + 1);

				if (m != 0) {
					var bRun = true;

					// Code KEY_DIR_8 also needs a map message through eve_msg_go_chk, which writes
					// scr_hensu[275] and [278] even when mode is not 0.
					if (m == KEY_DIR_8) {
						if (!eve_msg_go_chk(app)) {
							bRun = false;
						}
					}

					if (bRun) {
						if (m == 4) {
							if (app.set_par_flg == 0) {
								app.makParCnt = 0;
							}
						}

						// Mode 0 commits: storing m and setting scr_flg[36] makes later checks
						// fail on bScr and bScr2 until both are cleared.
						if (mode == 0) {
							app.movKey = 0;
							app.eve_chr_num = ev_num;
							app.scr_hensu[3] = (short)m;
							app.scr_hensu[0] = 2;
							app.scr_flg[36] = 1; // SCR_EVENT_COMP
						}

						bRet = true;
					}
				}
			}
		}

		return bRet;
	}

	private bool Scr_lock_chk(GameLib app) {
		// Returns true while script activity should block input and sets bit 0x0100 in
		// sys_window_flg; the bit is never cleared here in the unlocked paths. A pending NPC event
		// locks input unless player_walk_end_flg is 7.
		if ((app.npc_eve_req != -1) && (app.player_walk_end_flg != 7)) {
			shared_data.sys_window_flg |= 0x0100;
			return true;
		}

		// Wait mode 3 without mov_next_chk unlocks input even when the busy tests below would lock
		// it.
		if ((app.scr_msg_wait == 3) && (!app.mov_next_chk)) {
			return false;
		}

		if ((app.scr_flg[36] != 0) || (app.scr_hensu[3] != 0) || (app.chr_mov_flg != 0) || (app.scr_msg_idx != -1) || (app.scr_msg_wait != 0)) {
			shared_data.sys_window_flg |= 0x0100;

			// Wait mode 2 still returns locked but clears the window bit.
			if (app.scr_msg_wait == 2) {
				shared_data.sys_window_flg &= (~0x0100);
			}

			return true;
		}

		return false;
	}

	/*===================================
	 *  CHARA_MOVE
	 *  pm_event.S
	 *==================================*/
	private bool chr_mov_ctrl(GameLib app, int idx) {
		var bEnd = false;

		// The first call sets the player as the mover at one cell per cel_move_cnt frames and
		// marks it with bit 0x40000.
		if (app.chr_mov_flg == 0) {
			app.chr_mov_ply = 0;
			app.chr_mov_idx = 0;
			app.chr_mov_flg = 2;
			app.chr_mov_num = (sbyte)app.plyIdx;
			app.chr_mov_spd = (sbyte)(60 / cel_move_cnt);
			app.chr_mov_dis = 60; // MAP_CEL_SIZE
			app.gchr_flg[app.chr_mov_num] |= (int)0x40000;
			app.chr_mov_y = app.chr_mov_x = -1;
		}

		// Codes are read until one starts a move (chr_mov_flg 1) or the end code is reached; true
		// is returned only when the script has finished and the mover stands on its object
		// position.
		if (app.chr_mov_flg == 2) {
			var loop = true;

			while (loop) {
				sbyte cod = (sbyte)get_byte_code(app, idx + app.chr_mov_idx);

				switch (cod) {
				// The end code does not advance chr_mov_idx, so each later call checks the end
				// again until the mover arrives; it then clears bits 0x400C0 and, if the player
				// moved, sets player_walk_end_flg to 7.
				case -128:
					if (app.gchr_x[app.chr_mov_num] == app.gchr_object_x[app.chr_mov_num] && app.gchr_y[app.chr_mov_num] == app.gchr_object_y[app.chr_mov_num]) {
						if (app.chr_mov_ply != 0) {
							app.player_walk_end_flg = 7;
						}

						app.gchr_flg[app.chr_mov_num] &= ~0x400C0;
						app.chr_mov_flg = 0;
						bEnd = true;
					} else {
						app.map_rewrite_flg = 1;
					}

					loop = false;
					break;

				case -127:
					app.gchr_flg[app.chr_mov_num] &= ~0x400C0;
					app.chr_mov_idx++;
					// The byte after -127 gives the index of the new mover.
					app.chr_mov_num = (sbyte)get_byte_code(app, idx + app.chr_mov_idx);
					app.gchr_flg[app.chr_mov_num] |= 0x40000;
					app.chr_mov_idx++;
					break;

				case -126:
					app.gchr_flg[app.chr_mov_num] |= (int)0xC0;
					app.chr_mov_idx++;
					break;

				case -125:
					// -0xC1 equals ~0xC0, so this clears exactly the bits that -126 sets.
					app.gchr_flg[app.chr_mov_num] &= -0xC1;
					app.chr_mov_idx++;
					break;

				case -123:
					sbyte val, val2;

					if (app.scr_hensu[3] == KEY_DIR_13) {
						app.scr_flg[39] = val = app.gchr_muki[app.chr_mov_num];
						app.gchr_muki[1] = val;
					} else {
						if (app.scr_hensu[3] == KEY_DIR_27) {
							app.gchr_muki[app.chr_mov_num] = 2;

							if ((app.sys_save[24] & 0x0F) != 0) {
								app.chr_mov_spd = (sbyte)(60 / cel_move_cnt * 2);
							}

							app.ply_old_x = app.gchr_x[app.plyIdx];
							app.ply_old_y = app.gchr_y[app.plyIdx];
						} else {
							// idx is reused as character index 1; the loop ends in this case, so
							// the next call reads code bytes using the caller's idx again.
							idx = 1;

							if (app.gchr_move_muki[app.chr_mov_num] != app.gchr_muki[app.chr_mov_num]) {
								app.gchr_muki[app.chr_mov_num] = move_muki_get(app, app.gchr_x[app.plyIdx], app.gchr_y[app.plyIdx], app.gchr_x[idx], app.gchr_y[idx]);
							}

							app.chr_mov_x = app.gchr_object_x[idx];
							app.chr_mov_y = app.gchr_object_y[idx];
						}
					}

					app.chr_mov_dis = 60; // MAP_CEL_SIZE
					app.chr_mov_cod = app.gchr_muki[app.chr_mov_num];
					app.map_rewrite_flg = 1;
					app.chr_mov_ply = 1;
					app.chr_mov_flg = 1;
					app.chr_mov_idx++;
					loop = false;
					break;

				case -122:
					if (app.scr_hensu[3] == KEY_DIR_15) {
                        app.scr_flg[40] = val2 = app.gchr_muki[app.chr_mov_num];
                        app.gchr_muki[2] = val2;
					} else {
						// The target is the character found by talk_chk. The move point is one
						// cell below it and centred on its width: a 120-wide target and a 60-wide
						// mover give an x offset of 30.
						idx = talk_chk(app, app.plyIdx, app.gchr_x[app.chr_mov_num], app.gchr_y[app.chr_mov_num], app.gchr_move_muki[app.chr_mov_num], 0x0100); // SYS_KEY_BUTTON_ON;

						if (app.gchr_move_muki[app.chr_mov_num] != app.gchr_muki[app.chr_mov_num]) {
							app.gchr_muki[app.chr_mov_num] = move_muki_get(app, app.gchr_x[app.plyIdx], app.gchr_y[app.plyIdx], app.gchr_x[idx], app.gchr_y[idx]);
						}

						app.chr_mov_x = (short)(app.gchr_object_x[idx] + (app.gchr_atr_size_x[idx] - app.gchr_atr_size_x[(int)app.chr_mov_num]) / 2);
						app.chr_mov_y = (short)(app.gchr_object_y[idx] + 60); // MAP_CEL_SIZE

						var x = app.chr_mov_x - app.gchr_x[app.chr_mov_num];
						var y = app.chr_mov_y - app.gchr_y[app.chr_mov_num];

						if (x < 0) {
							x *= -1;
						}

						if (y < 0) {
							y *= -1;
						}

						// Facing follows the longer axis: 1 when the target is above and 3 when it
						// is below, otherwise 2 when it is to the left and 0 when it is to the
						// right.
						if (x < y) {
							if (app.chr_mov_y < app.gchr_y[app.chr_mov_num]) {
								app.gchr_muki[app.chr_mov_num] = 1;
							} else {
								app.gchr_muki[app.chr_mov_num] = 3;
							}
						} else {
							if (app.chr_mov_x < app.gchr_x[app.chr_mov_num]) {
								app.gchr_muki[app.chr_mov_num] = 2;
							} else {
								app.gchr_muki[app.chr_mov_num] = 0;
							}
						}
					}

					app.chr_mov_dis = 60; // MAP_CEL_SIZE
					app.chr_mov_cod = app.gchr_muki[app.chr_mov_num];
					app.map_rewrite_flg = 1;
					app.chr_mov_ply = 1;
					app.chr_mov_flg = 1;
					app.chr_mov_idx++;
					loop = false;
					break;

				default:
					// -124 moves the mover off screen in its current direction at double speed,
					// with the view held at scr_x/scr_y. For direction 0 with screen_width 480,
					// scr_x 0 and x 300, the distance is 8 cells * 60 - 300 = 180.
					if (cod == -124) {
						app.scr_flg[13] = 1; // SCR_X_ADD_SUB
						app.view_x = app.view_object_x = app.scr_x;
						app.view_y = app.view_object_y = app.scr_y;
						app.chr_mov_spd = (sbyte)(60 / cel_move_cnt * 2);

						switch (app.chr_mov_cod) {
						case 0:
							app.chr_mov_dis = (short)(app.scr_x + (short)((screen_width + (60 - 1)) / 60) * 60 - app.gchr_x[app.chr_mov_num]);
							break;

						case 1:
							app.chr_mov_dis = (short)(app.gchr_y[app.chr_mov_num] - app.scr_y + 60); // MAP_CEL_SIZE
							break;

						case 2:
							app.chr_mov_dis = (short)(app.gchr_x[app.chr_mov_num] - app.scr_x + 60); // MAP_CEL_SIZE
							break;

						case 3:
							app.chr_mov_dis = (short)(app.scr_y + (short)((screen_height + (60 - 1)) / 60) * 60 - app.gchr_y[app.chr_mov_num]);
							break;
						}

						cod = app.chr_mov_cod;
					}

					app.map_rewrite_flg = 1;

					if (app.chr_mov_num == app.plyIdx) {
						app.chr_mov_ply = 1;
					}

					// Other code values are used directly as the move direction.
					app.chr_mov_cod = cod;
					app.chr_mov_flg = 1;
					app.chr_mov_idx++;
					loop = false;
					break;
				}
			}
		}

		return bEnd;
	}

	private bool chr_mov_code_get(GameLib app, int num) {
		bool bRet = false;

		// Returns true while character num is the mover in motion, and sets chr_mov_flg back to 2
		// once no target point is set (-1) or the target is reached, so the next chr_mov_ctrl call
		// reads the next code.
		if (app.chr_mov_flg == 1 && app.chr_mov_num == num) {
			if (app.chr_mov_x == -1 || app.chr_mov_y == -1 || (app.chr_mov_x == app.gchr_x[num] && app.chr_mov_y == app.gchr_y[num])) {
				app.chr_mov_flg = 2;
			}

			bRet = true;
		}

		return bRet;
	}

	private bool eve_msg_go_chk(GameLib app) {
		// The event found for type 4 and scr_hensu[299] is saved in map_msg_eve and
		// scr_hensu[275].
		var ev_num = chk_event(app, 4, app.scr_hensu[299]);
		app.map_msg_eve = ev_num;
		app.scr_hensu[275] = ev_num;

		if (eve_msg_go_chk_sub(app, ev_num)) {
			return true;
		}

		return false;
	}

	private bool eve_msg_go_chk_sub(GameLib app, short ev_num) {
		// 9999 means no event; otherwise the message key is looked up with chk_scr_msg, and a
		// result other than -1 stores the key and clears the message. A failed lookup stores 9999.
		if (ev_num != 9999) {
			var key = map_eve_msg_key_get(app, ev_num);
			var z = chk_scr_msg(app, app.scr_hensu[306], key);

			if (z != -1) {
				app.scr_hensu[278] = (short)key;
				scr_msg_clr(app);

				return true;
			}
		}

		app.scr_hensu[278] = 9999;

		return false;
	}

	private int map_eve_msg_key_get(GameLib app, int ev_num) {
		// Example: event 25 gives key 10025.
		var key = 10000 + ev_num;

		return key;
	}

	private void mes_chr_make_chk(GameLib app) {
		// Runs once for each chrMakChk request: characters are rebuilt only when scr_action_chk
		// finds an entry for scr_hensu[1], and the request is cleared either way.
		if (app.chrMakChk && app.scr_hensu[1] != 0) {
			if (scr_action_chk(app, app.scr_hensu[1], tbl_make_base[0], tbl_make_makFlg[0]) >= 0) {
				char_make_ctrl(app);
			}

			app.chrMakChk = false;
		}
	}

	/*===================================
	 *  WORP
	 *  pm_worp.S
	 *===================================*/
	private void mes_worp_chk(GameLib app) {
		// A warp to map 207 or to the current map, with scr_flg[1330] clear, moves the player
		// within the map and plays effect 11 when scr_flg[53] is 2. Any other warp calls
		// set_map_pos with scr_hensu[260] and resets the name and bit backups to -1. The pending
		// flag is cleared in every case.
		if (app.mes_worp_flg != 0) {
			if (app.worpMap == 207 || app.worpMap == app.mapNum) {
                if (app.scr_flg[1330] == 0){
					chara_worp(app, (short)app.worpPosX, (short)app.worpPosY, app.worpMuki);

					if (app.scr_flg[53] == 2) {
						efe_set(app, 11, 4, 0x1E0, 0x140, 0);
						app.scr_flg[53] = 0;
					}
				} else {
					set_map_pos(app, app.scr_hensu[260]);
					app.scr_hensu[6] = 6; // HENSU_WORP_MAP

					if (app.scr_flg[71] == 0) { // SCR_WORP_NAME_NEW
						app.map_name_cancel = 1;
					}

					app.worp_name_bk = -1;
					app.worp_bit_bk = -1;
				}
			} else {
				set_map_pos(app, app.scr_hensu[260]);
				app.scr_hensu[6] = 6;

				if (app.scr_flg[71] == 0) { // SCR_WORP_NAME_NEW
					app.map_name_cancel = 1;
				}

				app.worp_name_bk = -1;
				app.worp_bit_bk = -1;
			}

			app.mes_worp_flg = 0;
		}
	}

	private bool flg_eve_sys_set_chk(GameLib app, int eve) {
		var bRet = true;

		// Accepts events 0 to 169 unless they appear in flg_eve_sys_set_cancel_tbl.
		if (eve >= 0 && eve < 170) {
			var len = flg_eve_sys_set_cancel_tbl.Length;

			for (var i = 0; i < len; i++) {
				if (eve == flg_eve_sys_set_cancel_tbl[i]) {
					bRet = false;
					break;
				}
			}
		} else {
			bRet = false;
		}

		return bRet;
	}

	private void flg_eve_sys_set(GameLib app, int eve) {
		if (flg_eve_sys_set_chk(app, eve)) {
			// Accepted events map to flags 230 to 399.
			app.scr_flg[230 + eve] = 1; // SCR_EVENT_SYS_SAVE
		}
	}

	// vsync_ctrl.S
	private void txt_spd_chg(GameLib app) {
		// Modes 1 and 0 set the speed step to 10 and 5; any other mode leaves the current step
		// unchanged.
		if (app.sys_save[6] == 1) { // MSG_SCROLL_MODE
			app.scr_msg_cnt_add = 10; // MSG_SPEED_FAST
		} else if (app.sys_save[6] == 0) {
			app.scr_msg_cnt_add = 5; // MSG_SPEED_NOMAL
		}
	}

	private int get_top_msg_idx(GameLib app) {
		var i = 0;
		var idx = -1;

		// Returns the first of the 16 slots whose first entry is 9999, or -1 when none is.
		for (i = 0; i < 0x10; i++) {
			// TOP_MSG_MAX
			if (app.top_msg_tbl[i][0] == 9999) {
				idx = i;
				break;
			}
		}

		return idx;
	}

	private int get_top_msg_idx2(GameLib app) {
		var i = 0;
		var idx = -1;

		// Returns the first of the 16 slots holding an empty string, or -1 when none does.
		for (i = 0; i < 0x10; i++) { // TOP_MSG_MAX
			if (app.top_msg[i].Length <= 0) {
				idx = i;
				break;
			}
		}

		return idx;
	}

	private void del_msg_com(GameLib app, string msg) {
		int x, idx, len, i;
		string str;

		str = msg;
		len = msg.Length;

		// When "T(" is not found, x ends at len and nothing is stored.
		for (x = 0; x < len; x++) {
			if (str[x] == 'T' && x + 1 < len && str[x + 1] == '(') {
				break;
			}
		}

		i = 0;

		for (; x < len; x++) {
			if (i == 0) {
				// Only the first ')' after "T(" is used: "abcT(3)Hello" stores "Hello" in the
				// first free slot, and the text is dropped when no slot is free.
				if (str[x] == ')') {
					if (x < len) {
						idx = get_top_msg_idx2(app);

						if (idx >= 0) {
							app.top_msg[idx] = msg.Substring(x + 1);
						}
					}

					i = 1;
				}
			}
		}
	}
}
