/*
 * Draws equipment and main-menu screens and moves characters on moving floor tiles, with all state
 * kept on GameLib. soubi_para_draw records this character's stats, applies a candidate item
 * through item_soubi_sub, draws the difference, then applies the recorded equipment again.
 * saikyou_soubi_set picks the owned item with the highest value for each slot, and menu_main_draw
 * slides and draws the menu panels from the menu_move_time counters. The floor routines share two
 * tracking slots in mov_yuka_chk_chr (200 marks a free slot) and push a tracked character one
 * 60-pixel cell along directional tiles.
 */
using UnityEngine;
using UnityEngine.UI;

public partial class gameSystem {
	/// <summary>
	/// Draws one row of an equipment list for character chr. A mode of 150 or more stands for a
	/// weapon-list entry: mode 152 gives i4_idx 2 and mode 0.
	/// </summary>
	void soubi_para_draw(GameLib app, int chr, int i_idx, int x, int y, int mode) {
		int ul, uu, uv;

		int ua1 = 0;
		int i4_idx = -1;
		int wep_idx;
		int wep_atk;
		int sp;
		int dp;
		int str;
		int vit;
		int at_sel;
		int amari_w;
		// wespon_table
		int[] wep_tbl = new int[]{ 2, 3, 4, 5, 6 };

		// chr indexes a five-entry table, so it must be 0 to 4 or this line throws.
		wep_idx = wep_tbl[chr];

		__setColor (app, 0xffffff);
        setShadowColor(app, 0);

		// ul keeps the row's own item number because i_idx may be rebuilt below; ul < 240 chooses
		// the ATK/DEF labels over STR/VIT.
		ul = i_idx;
		if (mode >= 150) {
			i4_idx = mode - 150;
			mode = 0;
		}

		// && binds tighter than ||. Modes other than 0 and 2 test one slot, mode 2 tests the slots
		// at soubi_idx_tbl[2] and [3], and mode 0 never shows the equipped label here.
		if (i_idx == app.scr_hensu[soubi_idx_tbl[mode] + chr] && (mode != 0 && mode != 2)
				|| (mode == 2 && (i_idx == app.scr_hensu[soubi_idx_tbl[mode] + chr] || i_idx == app.scr_hensu[soubi_idx_tbl[mode + 1] + chr]))) {
            if (japan) {
    			drawString_sub(app, ("装備中"), x + 150, y + 32, 9);
            } else {
    			drawString_sub(app, ("Equip"), x + 150, y + 32, 9);
            }
		} else if ((item_dat_tbl[i_idx][3] & (1 << chr)) == 0) {
			draw_ptn(app, 200, x + 115, y + 10);
		} else {
            setFont(0, KEY_DIR_4);

			// ATK
			wep_atk = 0;
			dp = 0;
			str = 0;
			vit = 0;
			// Before-values are read first so they can be compared with the same sums after the
			// candidate is applied.
			wep_atk = get_equ_wep_atk(app, chr, 0);
			dp = app.scr_hensu[490 + chr]
			+ app.scr_hensu[570 + chr]
			+ app.scr_hensu[944 + chr]
			+ app.scr_hensu[976 + chr];
			// Raw values of 180 or more in slot 522 add a table bonus: a value of 183 adds
			// amr_def_tbl[3].
			if(app.scr_hensu[522 + chr] >= 180) {
				dp += amr_def_tbl[app.scr_hensu[522 + chr] - 180];
			}
			str = app.scr_hensu[506 + chr]
			+ app.scr_hensu[578 + chr]
			+ app.scr_hensu[952 + chr];
			vit = app.scr_hensu[498 + chr]
			+ app.scr_hensu[586 + chr]
			+ app.scr_hensu[960 + chr];
			// at_sel holds what is equipped now, so the last step can put it back.
			at_sel = app.scr_hensu[soubi_idx_tbl[mode] + chr];
			if(mode == 0) {
				ua1 = app.scr_hensu[1694 + chr];
				// Weapon-list rows rebuild the item number from a packed value. The low byte stays
				// in bits 0–7, the next byte moves to bits 16–23, and 60 is added: 0x0305 becomes
				// 0x30005 + 60 = 0x30041.
				if(i_idx != 9999 && i4_idx != -1) {
					i_idx = (short)(app.scr_hensu[1700 + i4_idx] & 0xff);
					i_idx |= (((short)(app.scr_hensu[1700 + i4_idx] >> 8 & 0xff)) & 0xff) << 16;
					i_idx += 60;
				}
			}
			// Applies the candidate; every sum read from here on is the after-value.
			item_soubi_sub(app, mode, i_idx, chr, -1, 1, 1);
			// amari_w counts the stat rows drawn, and each row sits 20 pixels below the one
			// before.
			amari_w = 0;
			sp = get_equ_wep_atk(app, chr, 0);
			// Weapon slot 514 always shows its row, even with a difference of 0.
			if(sp - wep_atk != 0 || soubi_idx_tbl[mode] == 514) {
				uv = sp - wep_atk;
				if(uv < 0) {
					uv *= -1;
				}
				// The sign goes left of the number, 12 pixels per digit: a difference of 15 has 2
				// digits, so the sign sits at x + 101 + 108 - 24 = x + 185.
				uu = get_num_keta(app, uv);

				// A loss is drawn in red with a minus sign; a gain or no change is drawn in 0xffff
				// with a plus sign.
				if(sp < wep_atk) {
					__setColor(app, 0xff0000);
					drawString_sub(app, ("－"), x + 0x65 + 108 - uu * 12, y + 3, 8);
				} else {
					__setColor(app, 0xffff);
					drawString_sub(app, ("＋"), x + 0x65 + 108 - uu * 12, y + 3, 8);
				}
				draw_kazu_str_sub(app, uv, 1, x + 0x65 + 108,  y + 3, 1, 8, 12);

				if (japan) {
                    if (ul < 240) {
                        drawString_sub(app, ("ＡＴＫ"), x + 0x65, y + 3, 8, 14);
                    } else {
                        drawString_sub(app, ("ＳＴＲ"), x + 0x65, y + 3, 8, 14);
                    }
                } else {
                    if (ul < 240) {
                        drawString_sub(app, ("ATK"), x + 0x65, y + 3, 8, 14);
                    } else {
                        drawString_sub(app, ("STR"), x + 0x65, y + 3, 8, 14);
                    }
                }
				 amari_w++;
			}
			// Recomputes defense with exactly the formula used for dp, so the two values match
			// when nothing changed.
			sp = app.scr_hensu[490 + chr] + app.scr_hensu[570 + chr] + app.scr_hensu[944 + chr] + app.scr_hensu[976 + chr];
			if(app.scr_hensu[522 + chr] >= 180) {
				sp += amr_def_tbl[app.scr_hensu[522 + chr] - 180];
			}
			// Slot 522 always shows this row, in the same way slot 514 does for attack.
			if(sp - dp != 0 || soubi_idx_tbl[mode] == 522) {
				uv = sp - dp;
				if(uv < 0) {
					uv *= -1;
				}
				uu = get_num_keta(app, uv);
				if(sp < dp) {
					__setColor(app, 0xff0000);
					drawString_sub(app, ("－"), x + 0x65 + 108 - uu * 12, y + 3 + amari_w * 20, 8);
				} else {
					__setColor(app, 0xffff);
					drawString_sub(app, ("＋"), x + 0x65 + 108 - uu * 12, y + 3 + amari_w * 20, 8);
				}
				draw_kazu_str_sub(app, uv, 1, x + 0x65 + 108,  y + 3 + amari_w * 20, 1, 8, 12);

				if (japan) {
                    if (ul < 240) {
                        drawString_sub(app, ("ＤＥＦ"), x + 0x65, y + 3 + amari_w * 20, 8, 14);
                    } else {
                        drawString_sub(app, ("ＶＩＴ"), x + 0x65, y + 3 + amari_w * 20, 8, 14);
                    }
                } else {
                    if (ul < 240) {
                        drawString_sub(app, ("DEF"), x + 0x65, y + 3 + amari_w * 20, 8, 14);
                    } else {
                        drawString_sub(app, ("VIT"), x + 0x65, y + 3 + amari_w * 20, 8, 14);
                    }
                }
				amari_w++;
			}
			// These rows have no always-show slot, so they appear only when the sum changes.
			sp = app.scr_hensu[506 + chr] + app.scr_hensu[578 + chr] + app.scr_hensu[952 + chr];
			if(sp - str != 0) {
				uv = sp - str;
				if(uv < 0) {
					uv *= -1;
				}
				uu = get_num_keta(app, uv);
				if(sp < str) {
					__setColor(app, 0xff0000);
					drawString_sub(app, ("－"), x + 0x65 + 108 - uu * 12, y + 3 + amari_w * 20, 8);
				} else {
					__setColor(app, 0xffff);
					drawString_sub(app, ("＋"), x + 0x65 + 108 - uu * 12, y + 3 + amari_w * 20, 8);
				}
				draw_kazu_str_sub(app, uv, 1, x + 0x65 + 108,  y + 3 + amari_w * 20, 1, 8, 12);

				if (japan) {
    				drawString_sub(app, ("ＳＰＤ"), x + 0x65, y + 3 + amari_w * 20, 8, 14);
    			} else {
                    drawString_sub(app, ("SPD"), x + 0x65, y + 3 + amari_w * 20, 8, 14);
                }
				amari_w++;
			}
			// This is the last row, so amari_w is not advanced after it.
			sp = app.scr_hensu[498 + chr] + app.scr_hensu[586 + chr] + app.scr_hensu[960 + chr];
			if(sp - vit != 0) {
				uv = sp - vit;
				if(uv < 0) {
					uv *= -1;
				}
				uu = get_num_keta(app, uv);
				if(sp < vit) {
					__setColor(app, 0xff0000);
					drawString_sub(app, ("－"), x + 0x65 + 108 - uu * 12, y + 3 + amari_w * 20, 8);
				} else {
					__setColor(app, 0xffff);
					drawString_sub(app, ("＋"), x + 0x65 + 108 - uu * 12, y + 3 + amari_w * 20, 8);
				}
				draw_kazu_str_sub(app, uv, 1, x + 0x65 + 108,  y + 3 + amari_w * 20, 1, 8, 12);

				if (japan) {
    				drawString_sub(app, ("ＩＮＴ"), x + 0x65, y + 3 + amari_w * 20, 8, 14);
    			} else {
                    drawString_sub(app, ("INT"), x + 0x65, y + 3 + amari_w * 20, 8, 14);
                }
			}
            setFont(0, KEY_DIR_10);

			// Puts the recorded equipment back, passing 9999 when nothing was equipped. In mode 0
			// the low byte of ua1 goes into bits 16–23, the same place the packing above uses.
			if(at_sel >= 0) {
				if(mode == 0 && ua1 > 0) {
					at_sel = (ua1 & 0xff) << 16 | at_sel & 0xffff;
				}
				item_soubi_sub(app, mode, at_sel, chr, -1, 1, 1);
			} else {
				item_soubi_sub(app, mode, 9999, chr, -1, 1, 1);
			}
		}
	}

	/// <summary>
	/// For each slot, picks the owned item that scores strictly higher than the current one. Mode 0
	/// checks slots 0 and 1, and any other mode checks slot 0 only.
	/// </summary>
	private void saikyou_soubi_set(GameLib app, int chr, int mode) {
		int i;
		int s;
		int max;
		int new_idx;
		int _atk;
		int hp;
		int wep_atk;

		max = 2;
		if(mode != 0) {
			max--;
		}

		for(i = 0; i < max; i++) {
			// Fills have_item_list with the candidates for slot i, and the search below reads only
			// that list.
			soubi_list_set_sub(app, chr, i);

			if(app.have_item_list_max < 1) {
				continue;
			}

			// The baseline is the equipped item's value, so an item is swapped in only when it
			// beats that value.
			if(i == 0) {
				hp = get_equ_wep_atk(app, chr, 3);
			} else {
				hp = get_soubi_dat(app, app.scr_hensu[soubi_idx_tbl[i] + chr]);
			}
			new_idx = -1;
			for(s = 0; s < app.have_item_list_max; s++) {
				// 9999 entries are empty places in the list.
				if(app.have_item_list[s] == 9999) {
					continue;
				}
				if(i == 0) {
					_atk = get_have_wep_atk(app, app.have_item_list[s], 3);
				} else {
					_atk = get_soubi_dat(app, app.have_item_list[s]);
				}
				// Because the comparison is strict, the first of several equal items wins, and an
				// equal item never replaces the one already equipped.
				if(_atk > hp) {
					new_idx = s;
					hp = _atk;
				}
			}
			if(new_idx < 0) {
				continue;
			}

			// Weapons are unpacked from the 1700 table as in soubi_para_draw, but the second byte
			// is shifted by KEY_DIR_2.
			wep_atk = app.have_item_list[new_idx];
			if(i == 0 && wep_atk != 9999) {
				wep_atk = (short)(app.scr_hensu[1700 + app.have_item_list[new_idx]] & 0xff);
				wep_atk |= (((short)(app.scr_hensu[1700 + app.have_item_list[new_idx]] >> 8 & 0xff)) & 0xff) << KEY_DIR_2;
				wep_atk += 60;
			}
			item_soubi(app, soubi_type_tbl2[i], wep_atk, chr, -1, 0);
		}
	}

	/// <summary>
	/// Draws the main menu only when no bit of the 532496 mask is set in flg. With show_chr_sel 0
	/// it draws two sliding panels of icons; otherwise it draws a full-screen question window.
	/// </summary>
	void menu_main_draw(GameLib app, int mode, int flg) {
		int _func;
		int s;
		int uu1;
		int x;
		int uv;
		int uaa;
		int mi;
		int wx = 0;
		int up;
		int[] array = new int[2];
		int[] tt = new int[]{1, -1, -1, 3, -1, -1, 0, 33, -1, -1, -1, 25};

		uv = 0;
		if((flg & 532496) == 0) {
			if(app.show_chr_sel == 0) {
				// The left panel starts at x 12 and the right at 736. While menu_act_time is above
				// 0, both are pushed outward by menu_move_time[0] + 20.
				array[0] = 12;
				array[1] = 0x2e0;
				uv = 0;
				if(app.menu_act_time > 0) {
					array[0] -= app.menu_move_time[0] + 20;
					array[1] += app.menu_move_time[0] + 20;
					uv += (0x5a + screen_ofy + 20);
				}
				if(app.menu_act_time != 0) {
					for(s = 0; s < 2; s++) {
						if(app.menu_move_time[2 + s * 2] != 0) {
							// For panel s, [2+2s] is a direction and [1+2s] the distance covered
							// so far. Each frame adds 85% of what remains, capped at 70 +
							// screen_ofx/5. With a remaining 100 the steps are 85, then 12; the
							// next remaining value is 3, which is under 10, so both values reset
							// to 0.
							up = app.menu_move_time[0] * app.menu_move_time[2 + s * 2] - app.menu_move_time[1 + s * 2];
							uu1 = up * 85 / 100;
							if(uu1 > 70 + screen_ofx / 5) {
								uu1 =  70 + screen_ofx / 5;
							} else if(uu1 < -(70 + screen_ofx / 5)) {
								uu1 =-(70 + screen_ofx / 5);
							}
							app.menu_move_time[1 + s * 2] += uu1;
							// The test uses up from before this frame's step, so the panel stops
							// one frame after the gap falls under 10.
							if(app.menu_move_time[2 + s * 2] < 0 && up > -10 || app.menu_move_time[2 + s * 2] > 0 && up < 10) {
								app.menu_move_time[1 + s * 2] = 0;
								app.menu_move_time[2 + s * 2] = 0;
							} else {
								array[s] -= app.menu_move_time[0] * app.menu_move_time[2 + s * 2];
							}
							array[s] += app.menu_move_time[1 + s * 2];
						}
					}
					if(app.menu_move_time[6] != 0) {
						// The vertical offset uses the same easing with [5] and [6], a distance of
						// 0x5a + screen_ofy, and a cap of 30 + screen_ofy/5.
						up = (0x5a + screen_ofy) * app.menu_move_time[6] - app.menu_move_time[5];
						uu1 = up * 85 / 100;
						if(uu1 > 30 + screen_ofy / 5) {
							uu1 =  30 + screen_ofy / 5;
						} else if(uu1 < -(30 + screen_ofy / 5)) {
							uu1 =-(30 + screen_ofy / 5);
						}
						app.menu_move_time[5] += uu1;
						if(app.menu_move_time[6] < 0 && up > -10 || app.menu_move_time[6] > 0 && up < 10) {
							app.menu_move_time[5] = 0;
							app.menu_move_time[6] = 0;
						} else {
							uv -= (0x5a + screen_ofy) * app.menu_move_time[6];
						}
						uv += app.menu_move_time[5];
					}
				}
				window_draw(app, array[0], 0x8e, 220, 312, 128, 3, 100);
				window_draw(app, array[1], 0x8e, 220, 312, 128, 3, 100);
				if(app.menu_act_time <= 0) {
					// Overlay alpha in the top byte: menu_act_time 0 gives 128 and -5 gives 0. The
					// other branch rises from 0 to 128 as the time goes from 0 to 5.
					fillRectRGB(262, 171, 435, 244, ( 0 | (128 * (20 * (5 + app.menu_act_time)) / 100 & 255) << 24), 0, 1);
				} else {
					fillRectRGB(262, 171, 435, 244, ( 0 | (128 * (20 * app.menu_act_time) / 100 & 255) << 24), 0, 1);
				}

				// Description lines appear only when the menu is still, three strings per menu
				// entry.
				if(app.menu_act_time == 0) {
					__setColor(app, 0xffffff);
					setHutiColor(app, 0);

                    // 解説文表示
					for(s = 0; s < 3; s++) {
                        if (japan) {
    						drawString_sub(app, menu_setumei_tbl[app.selMnu * 3 + s], 480, 0xfa + s * 0x24, 9);
                        } else {
    						drawString_sub(app, e_menu_setumei_tbl[app.selMnu * 3 + s], 480, 0xfa + s * 0x24, 9);
                        }
					}
				}
				// Twelve icons in three rows of four, with columns 0–1 on the left panel and 2–3
				// on the right. For s = 6, y is 154 + 104 = 258 and x is array[1] + 17.
				for(s = 0; s < 12; s += 1) {
					uaa = 0x9a + (s / 4) * 104;
					if((s % 4) < 2) {
						x = array[0] + 17 + (s % 2) * 110;
					} else {
						x = array[1] + 17 + (s % 2) * 110;
					}
					mi = 100;
					up = 100;
					if(s == app.selMnu && app.menu_act_time == 0) {
						up = icade_col_par_get();
					}
					// Greys out entry 9 when crack_flg is set. It also greys out entry 11 when
					// there is one player or scr_hensu[21] is below 60.
					if(shared_data.crack_flg != 0 && s == 9 || s == 11 && (app.player_max == 1 || app.scr_hensu[21] < 60)) {
						up = 50;
						if(s == app.selMnu) {
							up = up * icade_col_par_get() / 100;
						}
					}
					// A _func of 0 makes the button inactive while a dialog is open or the panels
					// are moving.
					_func = app.show_chr_sel == 0 ? 14 + s : 20 + s;
					if(app.dialogFlg != 0 || app.menu_act_time != 0) {
						_func = 0;
					}

					draw_menu_icon_button(app, fld_menu_idx_tbl[s], x, uaa, 100, _func, mi, up, 0, 0, 0, 0);
				}
			} else {
				window_draw(app, 0, 0, 960, 640, 32, 11, 100);
                if (japan) {
					// tt maps the selected menu entry to a row of the question and answer string
					// tables.
					sel_window_draw_sub(app, 8, 0xcd, menu_sel_str_tbl[tt[app.selMnu] ], menu_sel_ans_str_tbl[tt[app.selMnu] ], null, app.player_max, app.show_chr, app.dialogFlg == 0 ? 14 : -1, 0);
				} else {
					sel_window_draw_sub(app, 8, 0xcd, e_menu_sel_str_tbl[tt[app.selMnu] ], e_menu_sel_ans_str_tbl[tt[app.selMnu] ], null, app.player_max, app.show_chr, app.dialogFlg == 0 ? 14 : -1, 0);
				}
			}
		} else {
			if((flg & 16) != 0 && app.selMnu != 10) {
				window_draw(app, 0, 0, 960, 640, 32, 11, 100);
			}
		}
		// -1 for both means no character is highlighted or marked in party_stat_draw.
		s = up = -1;
		if(app.show_chr_sel != 0) {
			up = app.show_chr;
			if(app.selMnu == 3) {
				s = up;
				// For entries 3 and 11, s marks the shown character. up keeps the highlight only
				// when the sub-selection is set and sys_save[31] is nonzero.
				if(app.selSys != 2 || app.sys_save[31] == 0) {
					up = -1;
				}
			} else if(app.selMnu == 11) {
				s = up;
				if(app.selOptSta == 0 || app.sys_save[31] == 0) {
					up = -1;
				}
			}
		}
		// Mode 0 alone draws the header art, the time and gold, and the party panel, unless
		// sub_cock_draw_cancel_flg is set.
		if(mode == 0 && app.sub_cock_draw_cancel_flg == 0) {
			if((flg & 16) == 0 && app.show_chr_sel == 0 || app.selMnu == 10) {
				draw_ptn_sub(app, 243, 960 + screen_ofx - get_ptn_width(app, 243) * 180 / 100, 8, 180, 200, 0);
				time_gold_draw(app, 840 + screen_ofx, 14);
			}
			if((flg & 16) == 0) {
				party_stat_draw(app, up, s, 0, 0, uv);
			} else {
				if((app.mnuFlg & 0x2080) != 0 && app.dialogFlg == 0) {
					if(app.item_use_mode == 6 || app.item_use_mode == 2) {
						up = 99;
					} else {
						up = app.selUse;
					}
				} else if(app.selMnu == 3 && app.dialogFlg == 0) {
					wx = 1;
				} else if(app.selMnu == 11 && app.dialogFlg == 0) {
					wx = 1;
				}
				if((app.mnuFlg & 0x2080) == 0) {
					party_stat_draw(app, up, s, 0, wx, 0);
				}
			}
		}
	}
	/// <summary>
	/// Returns an index into have_item_list, not a quest number. It looks for the first entry whose
	/// flag is 1, and only if none, the first with 3, then the first with 2; it returns -1 if none
	/// match.
	/// </summary>
	private short get_top_quest_no(GameLib app) {
		int i;
		short out_st = -1;
		for (i = 0; i < app.have_item_list_max; i++) {
			if(app.scr_flg[400 + app.have_item_list[i]] == 1) {
				out_st = (short)i;
				break;
			}
		}
		if(out_st == -1) {
			for (i = 0; i < app.have_item_list_max; i++) {
				if(app.scr_flg[400 + app.have_item_list[i]] == 3) {
					out_st = (short)i;
					break;
				}
			}
			if(out_st == -1) {
				for (i = 0; i < app.have_item_list_max; i++) {
					if(app.scr_flg[400 + app.have_item_list[i]] == 2) {
						out_st = (short)i;
						break;
					}
				}
			}
		}
		return out_st;
	}

	/// <summary>
	/// Walks quest_narabi_tbl in its listed order, using entries 0–112 for mode 0 and the rest
	/// otherwise. It returns the quest number of the first quest whose flag is 1, or -1.
	/// </summary>
	short get_now_quest (GameLib app, sbyte[] flg, int mode) {
		int i;
		int start_i = 0;
		int end_i = 113;
		if(mode != 0) {
			start_i = 113;
			end_i = quest_narabi_tbl.Length;
		}
		short out_st = -1;
		for (i = start_i; i < end_i; i++) {
			if(flg[400 + quest_narabi_tbl[i] ] == 1) {
				out_st = quest_narabi_tbl[i];
				break;
			}
		}
		return out_st;
	}

	// 移動床チェック
	void mov_yuka_chk_init(GameLib app) {
		// Both tracking slots start free (200) with no push, then slot 0 is given to the player.
		int i;
		for (i = 0; i < 2; i++) {
			app.mov_yuka_x[i] = 0;
			app.mov_yuka_y[i] = 0;
			app.mov_yuka_chk_chr[i] = 200;
		}
		app.mov_yuka_chk_chr[0] = (short)app.plyIdx;
	}

	/// <summary>
	/// Returns the slot tracking cidx, or -1.
	/// </summary>
	int mov_yuka_ctrl_idx_get(GameLib app, int cidx) {
		int i;
		for (i = 0; i < 2; i++) {
			if(app.mov_yuka_chk_chr[i] != cidx) {
				continue;
			}
			return i;
		}
		return -1;
	}
	/// <summary>
	/// Reuses the slot that already holds cidx, otherwise takes the first free one, and returns -1
	/// when both hold other characters. With slots [200, 5], cidx 5 gets slot 1 and cidx 7 gets
	/// slot 0.
	/// </summary>
	int mov_yuka_ctrl_chr_set(GameLib app, int cidx) {
		int i;
		int out_idx = -1;
		for (i = 0; i < 2; i++) {
			if(app.mov_yuka_chk_chr[i] == 200) {
				if(out_idx == -1) {
					out_idx = i;
				}
				continue;
			}
			if(app.mov_yuka_chk_chr[i] != cidx) {
				continue;
			}
			out_idx = i;
			break;
		}
		if(out_idx != -1) {
			app.mov_yuka_chk_chr[out_idx] = (short)cidx;
		}
		return out_idx;
	}
	/// <summary>
	/// Frees the slot of cidx and clears its push, returning the slot or -1.
	/// </summary>
	int mov_yuka_ctrl_chr_clr(GameLib app, int cidx) {
		int i;
		for (i = 0; i < 2; i++) {
			if(app.mov_yuka_chk_chr[i] != cidx) {
				continue;
			}
			app.mov_yuka_chk_chr[i] = 200;
			app.mov_yuka_x[i] = 0;
			app.mov_yuka_y[i] = 0;
			return i;
		}
		return -1;
	}
	/// <summary>
	/// Returns 1 while cidx stands on an active floor tile or is still being pushed. The player
	/// always uses slot 0; other characters must already hold a slot.
	/// </summary>
	int mov_yuka_chk(GameLib app, int cidx) {
		int out_st = 0;
		int start_i = 0;
		int map_ptn_no;
		if(cidx != app.plyIdx) {
			start_i = mov_yuka_ctrl_idx_get(app, cidx);
			if(start_i == -1) {
				return 0;
			}
		}
		out_st = 0;
		// Floors work only when scr_hensu[299] is nonzero, and for the player only while
		// scr_hensu[304] and [1109] are both zero.
		if(app.scr_hensu[299] != 0 && (cidx != app.plyIdx || (app.scr_hensu[304] == 0 && app.scr_hensu[1109] == 0))) {
			int map_png_idx = gctrl_map_png_idx_get(app);
			map_ptn_no = map_ptn_no_get(app, app.gchr_x[cidx], app.gchr_y[cidx], MyukaTbl[map_png_idx][2]);
			// A MyukaTbl row holds the first and last tile numbers and the layer argument for
			// map_ptn_no_get, with -1 meaning none. Only the four tiles from the first number
			// onward, on a 60-pixel grid point, count.
			if((MyukaTbl[map_png_idx][0] != -1 && (map_ptn_no >= MyukaTbl[map_png_idx][0] && map_ptn_no <= MyukaTbl[map_png_idx][1]) || app.mov_yuka_x[start_i] != 0 || app.mov_yuka_y[start_i] != 0)
					&& app.gchr_x[cidx] % 60 == 0 && app.gchr_y[cidx] % 60 == 0) {
				int i;
				for (i = 0; i < 4; i++) {
					if(map_ptn_no == MyukaTbl[map_png_idx][0] + i) {
						out_st = 1;
						break;
					}
				}
				if(out_st != 0) {
					return out_st;
				}
			}
			if(KyukaTbl[map_png_idx][0] != -1 || app.mov_yuka_x[start_i] != 0 || app.mov_yuka_y[start_i] != 0) {
				map_ptn_no = map_ptn_no_get(app, app.gchr_x[cidx], app.gchr_y[cidx], KyukaTbl[map_png_idx][1]);
				if(app.gchr_x[cidx] % 60 == 0 && app.gchr_y[cidx] % 60 == 0
					&& map_ptn_no == KyukaTbl[map_png_idx][0]) {
					out_st = 1;
				}
			}
			// A push still in progress, or a target not yet reached, also counts as being on the
			// floor.
			if(out_st == 0) {
				if(app.mov_yuka_x[start_i] != 0 || app.mov_yuka_y[start_i] != 0
						|| app.gchr_object_x[cidx] != app.gchr_x[cidx]
						|| app.gchr_object_y[cidx] != app.gchr_y[cidx]) {
					out_st = 1;
				}
			}
		}
		return out_st;
	}

	/// <summary>
	/// Runs the push step for each tracked character that has reached its target. The slot whose
	/// index equals plyIdx is skipped while all_chr_soubi_chk(app, 260, 0) is nonzero.
	/// </summary>
	void jidou_yuka_mov_chk(GameLib app) {
		int i;
		int cidx;
		if(app.scr_hensu[299] == 0) {
			return;
		}
		for (i = 0; i < 2; i++) {
			cidx = app.mov_yuka_chk_chr[i];
			if(cidx == 200) {
				continue;
			}
			if (i == app.plyIdx && all_chr_soubi_chk(app, 260, 0) != 0) {
				continue;
			}
			if(app.gchr_object_x[cidx] != app.gchr_x[cidx])	continue;
			if(app.gchr_object_y[cidx] != app.gchr_y[cidx])	continue;
			jidou_yuka_mov_chk_sub(app, cidx, i);
		}
	}

	void jidou_yuka_mov_chk_sub(GameLib app, int cidx, int midx) {
		int grid_len;
		int map_ptn_no = 0;
		int map_png_idx;
		sbyte att_flg = 0;
		grid_len = 60;
		map_png_idx = gctrl_map_png_idx_get(app);
		// Samples the tile under the character's centre, half a cell in from its corner.
		map_ptn_no = map_ptn_no_get(app, app.gchr_x[cidx] + grid_len / 2, app.gchr_y[cidx] + grid_len / 2, MyukaTbl[map_png_idx][2]);
		if((MyukaTbl[map_png_idx][0] != -1 && (map_ptn_no >= MyukaTbl[map_png_idx][0] && map_ptn_no <= MyukaTbl[map_png_idx][1]) || app.mov_yuka_x[midx] != 0 || app.mov_yuka_y[midx] != 0)) {
			GSYS.route_ctrl_init (1);
			ply_next_pos_init(app);
			int wk = 0;
			// A new push starts only when the cross-axis coordinate is on the grid. Horizontal
			// tiles (+0, +2) snap the target y and vertical tiles (+1, +3) snap x; a push already
			// running continues without this check.
			if(app.mov_yuka_x[midx] == 0 && app.mov_yuka_y[midx] == 0) {
				if(map_ptn_no == MyukaTbl[map_png_idx][0] || map_ptn_no == MyukaTbl[map_png_idx][0] + 2) {
					app.gchr_object_y[cidx] = (short)((app.gchr_y[cidx] + grid_len / 2) / grid_len * grid_len);
				} else if(map_ptn_no == MyukaTbl[map_png_idx][0] + 1 || map_ptn_no == MyukaTbl[map_png_idx][0] + 3) {
					app.gchr_object_x[cidx] = (short)((app.gchr_x[cidx] + grid_len / 2) / grid_len * grid_len);
				}
				if(((map_ptn_no == MyukaTbl[map_png_idx][0] + 1 || map_ptn_no == MyukaTbl[map_png_idx][0] + 3) && app.gchr_x[cidx] % grid_len == 0)
					|| ((map_ptn_no == MyukaTbl[map_png_idx][0] || map_ptn_no == MyukaTbl[map_png_idx][0] + 2) && app.gchr_y[cidx] % grid_len == 0)) {
					wk = 1;
				}
			} else {
				wk = 1;
			}
			if(wk != 0) {
				// Tile offsets +0 to +3 push right, up, left and down, and gchr_move_muki is set
				// to 0 to 3.
				if(map_ptn_no == MyukaTbl[map_png_idx][0]) {
					app.mov_yuka_x[midx] = (short)grid_len;
					app.mov_yuka_y[midx] = (short)0;
					app.gchr_move_muki[cidx] = 0;
					if((app.gchr_flg[cidx] & 2048) != 0) {
						att_flg = 1;
					}
				} else if(map_ptn_no == MyukaTbl[map_png_idx][0] + 1) {
					app.mov_yuka_x[midx] = (short)0;
					app.mov_yuka_y[midx] = (short)-(grid_len);
					app.gchr_move_muki[cidx] = 1;
					if((app.gchr_flg[cidx] & 2048) != 0) {
						att_flg = 1;
					}
				} else if(map_ptn_no == MyukaTbl[map_png_idx][0] + 2) {
					app.mov_yuka_x[midx] = (short)-(grid_len);
					app.mov_yuka_y[midx] = 0;
					app.gchr_move_muki[cidx] = 2;
					if((app.gchr_flg[cidx] & 2048) != 0) {
						att_flg = 1;
					}
				} else if(map_ptn_no == MyukaTbl[map_png_idx][0] + 3) {
					app.mov_yuka_x[midx] = 0;
					app.mov_yuka_y[midx] = (short)(grid_len);
					app.gchr_move_muki[cidx] = 3;
					if((app.gchr_flg[cidx] & 2048) != 0) {
						att_flg = 1;
					}
				} else {
					// Any other tile ends a push in progress and clears flag bits 1024 and 64
					// (-1089 is ~1088).
					if((app.gchr_flg[cidx] & 1024) != 0) {
						app.mov_yuka_x[midx] = 0;
						app.mov_yuka_y[midx] = 0;
						app.gchr_flg[cidx] &= -1089;
					}
				}
			}
		}
		// Flag 2048 blocks the move unless this call matched a directional tile.
		if((app.gchr_flg[cidx] & 2048) == 0 || att_flg == 1) {
			if(app.mov_yuka_x[midx] != 0 || app.mov_yuka_y[midx] != 0) {
				app.gchr_object_x[cidx] += app.mov_yuka_x[midx];
				app.gchr_object_y[cidx] += app.mov_yuka_y[midx];
				// The new target is rounded to the nearest cell: 125 + 60 = 185 becomes (185 + 30)
				// / 60 * 60 = 180.
				app.gchr_object_x[cidx] = (short)((app.gchr_object_x[cidx] + grid_len / 2) / grid_len * grid_len);
				app.gchr_object_y[cidx] = (short)((app.gchr_object_y[cidx] + grid_len / 2) / grid_len * grid_len);
				app.gchr_spd[cidx] = (short)(grid_len / cel_move_cnt * 2);
				app.gchr_flg[cidx] |= 1088;
				// For the player, the shift-key states and jidou_muki are reset so input does not
				// fight the push.
				if(cidx == app.plyIdx) {
					app.sftKeyChg = 0;
					app.sftKeyChg2 = 0;
					app.jidou_muki = -1;
				}
			}
		}
	}
	/// <summary>
	/// Works like jidou_yuka_mov_chk, but skips the slot whose index equals plyIdx while
	/// scr_hensu[304] or [1109] is nonzero, the same gate mov_yuka_chk uses.
	/// </summary>
	void ice_yuka_mov_chk(GameLib app) {
		int i;
		int cidx;
		if(app.scr_hensu[299] == 0) {
			return;
		}
		for (i = 0; i < 2; i++) {
			cidx = app.mov_yuka_chk_chr[i];
			if(cidx == 200) {
				continue;
			}
			if(i == app.plyIdx && (app.scr_hensu[304] != 0 || app.scr_hensu[1109] != 0)) {
				continue;
			}
			if(app.gchr_object_x[cidx] != app.gchr_x[cidx])	continue;
			if(app.gchr_object_y[cidx] != app.gchr_y[cidx])	continue;
			ice_yuka_mov_chk_sub(app, cidx, i);
		}
	}
}
