/*
 * Runs two menus: loading a saved game and editing options. The load menu moves between a list
 * phase and a confirm phase held in app.sys_menu_pha. menu_load_ctrl changes that state each
 * frame, menu_load_draw renders it, and menu_load_ret backs out one step. menu_option_init resets
 * the shared option state and, outside the title screen, registers the option handlers through
 * add_menu. menu_option_ctrl then reads the app's joystick fields each frame, moves the cursor,
 * changes values in app.sys_save and writes them out. Both ctrl methods end the title-screen entry
 * in two steps: one frame sets title_menu_end_flg and a later frame restores the title state.
 */
using System;
using System.IO;
using UnityEngine;

public partial class gameSystem {
	private void menu_load_ctrl(GameLib app)
	{
		// メニュー処理
		int idx;
		// Set when the answer is chosen by touch or by picking the answer that is already
		// highlighted, so it confirms in the same frame.
		int key_trg_flg = 0;
		// Marks that soft key 1 or a confirm was used up this frame, so the title-exit check
		// further down does not act on the same press.
		int key_end_flg = 0;

		// Input is handled only while no menu transition is timing (menu_act_time == 0) and no
		// title exit is pending.
		if (app.menu_act_time == 0 && app.title_menu_end_flg == 0) {
			if (app.sys_menu_pha == KEY_DIR_7) {
				// menu_flick_chk gets selEqu-1 as the last page index. A result of 0 means no
				// flick, 2 jumps to the first page and 3 jumps to the last page.
				idx = menu_flick_chk(app, app.menu_csr, app.selEqu-1);
				if (idx == 0) {
					// page_window_touch_ctrl returns a 1-based page number, or 0 when nothing is
					// hit. Touching the page already shown only resets the touch state.
					idx = page_window_touch_ctrl(app, 480, 83+0, KEY_DIR_14, KEY_DIR_22, app.selEqu, app.menu_csr);
					if (idx > 0) {
						if (idx-1 != app.menu_idx_start) {
							snd_req_sub(app, KEY_DIR_8, 1);
							menu_flick_set(app, idx-1, app.menu_idx_start, 1, 0);
						} else {
							page_window_touch_init(app);
						}
					}
				} else if (idx == 2) {
					menu_flick_set(app, 0, app.menu_idx_start, 1, 1);
				} else if (idx == 3) {
					menu_flick_set(app, app.selEqu-1, app.menu_idx_start, 1, 1);
				}
				if (app.genCnt == 0 && (app.selGrp != 0 || app.title_jump != 0)) {
					// Slot picking runs only when no repeat count is active and the menu has focus
					// or was opened from the title screen. Otherwise menu_sel is -1, so the
					// confirm step below cannot start.
					app.menu_sel = menu_proc(app, app.menu_one_page_data, app.selEqu, app.selEqu, -1, -1, 95, 0,-1, app.cur_col, -1, USER_KEY_BUTTON_MAX, 3);
				} else {
					app.menu_sel = -1;
				}
				// A nonzero return means a page move has finished. The cursor and the page start
				// are then lined up, on the jump target if one was queued.
				if (menu_flick_ctrl(app, ref app.menu_csr, 1) != 0) {
					if (app.menu_flick_jump_idx >= 0) {
						app.menu_csr = app.menu_idx_start = app.menu_flick_jump_idx;
						app.menu_flick_jump_idx = -1;
					} else {
						app.menu_idx_start = app.menu_csr;
					}
				}

				// Opens the confirm dialog only for a chosen slot whose first saved byte is
				// nonzero, and only if none of the masked trigger bits is set. The answer starts
				// at 0.
				if ((app.selGrp != 0 || app.title_jump != 0) && app.menu_sel != -1 && (app.joyTrg & 768L) == 0 && app.sav_tmp_dat[app.menu_sel][0] != 0) {
					app.selAsk = 0;
					sel_ctrl_init(app, 1, (short)app.selAsk, 2);
					app.sys_menu_pha = KEY_DIR_8;
					app.sftKeyChg2 = 0;
				}
			} else if (app.sys_menu_pha == KEY_DIR_8) {
				if ((app.joyTrg & 786432L) != 0L) {
					// Converts the pressed key into an answer index (0 or 1) by offsetting
					// get_sc_key_idx by 4.
					idx = get_sc_key_idx(app.joyTrg & 786432L) - 4;
					if (app.selAsk != idx) {
						app.selAsk = (sbyte)idx;
						sel_ctrl_init(app, 1, (short)app.selAsk, 2);
						if (touch_mode == 0) {
							snd_req_sub(app, KEY_DIR_7, 1);
						} else {
							key_trg_flg = 1;
						}
					} else {
						key_trg_flg = 1;
					}
				} else {
					app.selAsk = sel_ctrl(app);
				}
				// Soft key 1 cancels the dialog and goes back to the list phase without loading.
				if ((app.joyTrg & _KEY_DIR_SOFT1) != 0) {
					snd_req_sub(app, KEY_DIR_8, 1);
					app.sys_menu_pha = KEY_DIR_7;
					key_end_flg = 1;
					app.sftKeyChg2 = 0;
				} else if ((app.joyTrg & _KEY_DIR_SELECT) != 0 || key_trg_flg != 0) {
					snd_req_sub(app, KEY_DIR_8, 1);
					key_end_flg = 1;
					// An answer of 1 goes back to the list. Any other answer stops sound, frees
					// several image banks and loads the chosen slot.
					if (app.selAsk == 1) {
						app.sys_menu_pha = KEY_DIR_7;
						app.sftKeyChg2 = 0;
					} else {
						app.sync_time = KEY_DIR_ALL;
						snd_stop(app, 0);
						image_delete(app, 1);
						image_delete(app, 2);
						image_delete(app, 9);
						image_delete(app, 3);
						image_delete(app, 10);
						// If a battle entry left a pending count in btl_shouhi_agp_num, that count
						// is added back to kakin_hensu, saved and published. The count is then
						// zeroed, so a later load cannot add it again.
						if ((app.btl_jump != 0) && (app.btl_shouhi_agp_num != 0)) {
							sint_add(app, app.kakin_hensu, 0, app.btl_shouhi_agp_num);
							data_idx_save_short(app, app.kakin_hensu, 6, 0, app.kakin_hensu.Length);
							kakin_point_update(app);
							app.btl_shouhi_agp_num = 0;
						}
						// Slot numbers skip one past index 2. For example, menu_sel 3 loads slot
						// 4, while menu_sel 2 loads slot 2.
						if (app.menu_sel < 3) {
							game_load(app, app.menu_sel);
						} else {
							game_load(app, app.menu_sel+1);
						}
						app.not_flip_cnt = 1;
						if (app.title_jump == 0) {
							// When the menu was opened from the title screen, the menu stack is
							// left alone. The title exit path below restores state instead.
							kill_menu_all();
						}
					}
				}
			}
		}
		// Title exit takes two steps. Soft key 1 in the list phase sets title_menu_end_flg. The
		// next idle frame restores the backed-up selection, game phase and BGM, then clears both
		// flags.
		if (app.title_jump != 0 && app.menu_act_time == 0) {
			if (app.title_menu_end_flg != 0) {
				app.selNum = app.bk_selNum;
				app.selVec = app.bk_selVec;
				app.selMax = app.bk_selMax;
				app.selXlen = app.bk_selXlen;
				app.selLoopMode = app.bk_selLoopMode;
				app.gamPha = app.bk_gamPha;
				bgm_req(app, app.bk_bgm);
				app.sftKeyChg = 3;
				app.sftKeyChg2 = 0;
				if (app.title_jump != 0) {
					app.sftKeyChg2 = 0;
					app.sftKeyChg2 = 7;
				}
				sel_ctrl_sub_init(app, 1, app.selSys, 5, 1, 1);
				app.map_rewrite_flg = 1;
				app.title_jump = 0;
				app.title_menu_end_flg = 0;
			} else if ((key_end_flg == 0) && (app.sys_menu_pha == KEY_DIR_7) && (app.genCnt == 0) && ((app.joyTrg & _KEY_DIR_SOFT1) != 0)) {
				snd_req_sub(app, KEY_DIR_8, 1);
				app.title_menu_end_flg = 1;
				app.sftKeyChg = 0;
			}
		}
	}

	private void menu_load_draw(GameLib app)
	{
		string[] work_str = new string[2];
		int i;
		int n = 1;
		int ox, oy;
		int tmp_idx;
		int inc = 1;

		snd_on_off_chk(app);
		tmp_idx = app.menu_csr;
		// Draws the frame window, then the page indicator. While a flick jump is queued, the
		// indicator shows the jump target with no offset; otherwise it shows the cursor page,
		// shifted by the slide offset.
		window_draw(app, 6, 66, 480+468, 228+228, 4, 1, (int)100);

		if (app.menu_flick_jump_idx >= 0) {
			page_window_draw(app, 480, 83, KEY_DIR_14, KEY_DIR_22, app.selEqu, app.menu_flick_jump_idx, 0, 480*2);
		} else {
			page_window_draw(app, 480, 83, KEY_DIR_14, KEY_DIR_22, app.selEqu, app.menu_csr, app.menu_pos_add_x, 480*2);
		}

		ox = 0;
		oy = 0;
		drag_area_set(0, -screen_ofx, -screen_ofy, screen_width, screen_height, 0, 0, 0, 0, 0, 0, 0, 0);
		// While a page is sliding (menu_pos_add_x nonzero), drawing goes to a separate request
		// layer with clipping off. Two pages are drawn, one full width (960) apart.
		if (app.menu_pos_add_x != 0) {
			req_flush(1);
			g2d_req_init((float)layer_zoom[(int)cam_layer], ox+screen_ofx, oy-screen_ofy, 480*2, 320*2, 480, 320);
			clip_enable_flg = false;
			ox -= 0 + screen_ofx;
			oy -= 0 + screen_ofy;
			n = 2;
		}
		for (i = 0; i < n; i++) {
			int lx, ly;
			lx = ox+480 + app.menu_pos_add_x;
			// A positive offset means the previous page comes in from the left, so the second page
			// uses index minus one. Example: menu_csr 2, offset 100 draws page 2 at x 580 and page
			// 1 at 580-960 = -380.
			if ((i != 0) && (app.menu_pos_add_x > 0)) {
				inc = -1;
			}
			// While a jump is queued, the second page drawn is the jump target instead of the
			// neighbouring page.
			if ((app.menu_flick_jump_idx >= 0) && (i > 0)) {
				tmp_idx = app.menu_flick_jump_idx;
			} else {
				tmp_idx += i*inc;
			}
			lx+= 480*2*i*inc;
			ly = oy+106-KEY_DIR_26;
			save_item_draw(app, tmp_idx, lx, ly, tmp_idx);
		}
		// Flushes the sliding layer and restores the normal layer and clipping, so later draws are
		// not affected.
		if (app.menu_pos_add_x != 0) {
			req_flush(1);
			g2d_req_init((float)layer_zoom[(int)cam_layer]);
			clip_enable_flg = true;
		}

		// The two arrows pulse by stepping sysTim/4 % 4 through 0..3. The left arrow moves from x
		// 10 to 7 and the right arrow from 900 to 903. Each arrow is also registered as a touch
		// key.
		draw_ptn_sub2(app, 328, (sbyte)(10 - app.sysTim/4 % 4), 250, 100, 100, 0, 70, 100, 0, 0, 0, 0, 0, 0);
		sys_key_req(KEY_DIR_SC_UP, 10, 245, KEY_DIR_ANA_ALL, KEY_DIR_ANA_ALL, 1, 2);
		draw_ptn_sub2(app, 329, 900 + app.sysTim/4 % 4, 250, 100, 100, 0, 70, 100, 0, 0, 0, 0, 0, 0);
		sys_key_req(KEY_DIR_SC_DN, 895, 245, KEY_DIR_ANA_ALL, KEY_DIR_ANA_ALL, 1, 2);

		if (app.sys_menu_pha == KEY_DIR_8) {
			if (japan) {
				// The slot number shown is menu_sel + 1. The data-loss warning line is left empty
				// when opened from the title screen, where there is no current game.
				work_str[0] = String.Format("データ．{0}をロードしますか？", get_str_large_num(app, (sbyte)(app.menu_sel + 1), 1));
				if (app.title_jump == 0) {
					work_str[1] = ("注意：現在のプレイ状況は失われます！");
				} else {
					work_str[1] = String.Empty;
				}
			} else {
				work_str[0] = String.Format("Load File {0}?", get_str_large_num(app, (sbyte)(app.menu_sel + 1), 1));
				if (app.title_jump == 0) {
					work_str[1] = ("Warning: The current game data will be lost!");
				} else {
					work_str[1] = String.Empty;
				}
			}
			fillRectRGB(0, 0, 480*2, 320*2, (int)0x7f000000, (int)0, 1);		// 画面をマスク

			if (japan) {
				// (selAsk+1) & 1 swaps 0 and 1, so the highlighted answer lines up with the
				// table's order.
				sel_window_draw(app, 8, 205, work_str, menu_sel_ans_str_tbl[7], 2, (app.selAsk+1) & 1, (sbyte)KEY_DIR_5, 1);
			} else {
				sel_window_draw(app, 8, 205, work_str, e_menu_sel_ans_str_tbl[7], 2, (app.selAsk+1) & 1, (sbyte)KEY_DIR_5, 1);
			}
		}
	}

	// ロード＆セーブ用メニュー終了処理
	private void menu_load_ret(GameLib app)
	{
		// From the list phase, restores the backed-up cursor settings and returns to the system
		// menu. From the confirm phase it only closes the dialog.
		if (app.sys_menu_pha == KEY_DIR_7)
		{
			app.selNum = app.bk_selNum;
			app.selVec = app.bk_selVec;
			app.selMax = app.bk_selMax;
			app.selXlen = app.bk_selXlen;
			app.selLoopMode = app.bk_selLoopMode;
			sel_ctrl_sub_init(app, 2, app.selSys, 5, 2, 1);
			app.title_jump = 0;
			app.sub_cock_draw_cancel_flg = 0;
			if (japan) {
				app.menu_title = "SYSTEM";
			} else {
				app.menu_title = "System";
			}
			app.selMnu = 10;
			kill_menu();
		} else if (app.sys_menu_pha == KEY_DIR_8) {
			app.sys_menu_pha = KEY_DIR_7;
		}
	}

    private void menu_option_init(GameLib app) {
		// Resets the cursor, page, repeat count and pending sample-sound flags. It also stores the
		// current BGM number so the title exit can restore it.
		sel_ctrl_init(app, 0, 0, KEY_DIR_6);
		app.selOptSta = 0;
		app.selOpt = 0;
		app.sftKeyChg = 3;
		app.sftKeyChg2 = 0;
		app.selGrp = 4;
		app.selSubMnu = 0;
		app.genCnt = 0;
		app.selEqu = 0;
		app.bk_bgm = shared_data.bgm_no;
		for (int i = 0; i < 3; i++) {
			app.opt_sound_chg_flg[i] = 0;
		}

		if (app.title_jump == 0) {
			// Outside the title screen, the option handlers are pushed as a menu. From the title
			// screen, the game phase is switched instead and menu_option_ctrl is driven through
			// that phase.
			add_menu(new Delegate(menu_option_ctrl), new Delegate(menu_option_draw), new Delegate(menu_option_ret));
			app.sub_cock_draw_cancel_flg = 1;
		} else {
			app.sftKeyChg2 = 0;
			app.gamPha = KEY_DIR_5;
		}
		if (japan) {
			app.menu_title = "オプション";
		} else {
			app.menu_title = "Option";
		}
		app.menu_pos_add_x = 0;
		app.menu_pos_spd_x = 0;
		app.menu_flick_jump_idx = -1;
		app.menu_flick_jump_csr = -1;
		page_window_touch_init(app);

		// Starts change tracking. analytics_option_change_chk_exec in the title exit path
		// completes it.
		analytics_option_change_chk_start(app);
    }

    // オプション設定メニュー（トップ）
    private void menu_option_ctrl(GameLib app) {
	    // The first three rows are slider rows, and each has its own key bit. Index idx in this
	    // array matches row idx.
	    long[] hori_keys = new long[] {_KEY_DIR_ANA_ALL2, _KEY_DIR_ANA_ALL3, _KEY_DIR_ANA_ALL4};
		int pos_x, idx, key;
        int ya;
		int all_por_num;
		int page_num;
        int y_num;
		int key_anl_chg = 0;
		int tmp;
		int i;
		int cngFlg = 0;

		page_num = 4;
		y_num = KEY_DIR_6;
		ya = opt_dat_idx.Length;
		// all_por_num is the first row index of the last page of four. For 10 rows it is 8, and
		// page_num becomes 10 % 4 = 2 while on that page. For 12 rows, 12 becomes 8, and page_num
		// stays 4.
		all_por_num = ya / 4 * 4;
		if (all_por_num == ya) {
			all_por_num -= 4;
		} else if (app.selOptSta >= all_por_num) {
			page_num = ya % 4;
		}
		if (app.menu_act_time == 0 && app.title_menu_end_flg == 0) {
			if (app.selGrp != 0 || app.title_jump != 0) {
				if (app.vib_time_cnt == 0) {
					// Checks whether the selected slider row's key is held. If so, idx stays below
					// 3 and flick and page-touch handling are skipped, so dragging a bar does not
					// turn the page.
					for (idx = 0; idx < 3; idx++) {
						if ((app.selOpt == 0 + idx) && ((app.joy & hori_keys[idx]) != 0L)) {
							break;
						}
					}
					int flick_chk = 0;
				    int obj;
					if (idx >= 3) {
						flick_chk = menu_flick_chk(app, app.selOptSta, all_por_num);
						if (flick_chk == 0) {
							// Page touch works in pages of four, so the page number is selOptSta/4
							// and a touched page is converted back to a row start.
							obj = page_window_touch_ctrl(app, 480, 83+44, KEY_DIR_14, KEY_DIR_22, (y_num+4-1)/4, app.selOptSta/4);
							if (obj > 0) {
								if (obj-1 != app.selOptSta/4) {
									snd_req_sub(app, KEY_DIR_8, 1);
									menu_flick_set(app, obj-1, app.selOptSta, 4, 0);
								} else {
									page_window_touch_init(app);
								}
							}
						} else if (flick_chk == 2) {
							menu_flick_set(app, 0, app.selOptSta, 4, 1);
						} else if (flick_chk == 3) {
							menu_flick_set(app, all_por_num/4, app.selOptSta, 4, 1);
						}
					}
					if (flick_chk == 0) {
						// Row and answer keys are read only while none of the masked held bits are
						// set.
						if ((app.joyCnt & 1225L) == 0L) {
			                if (app.selSubMnu == 0) {
				            	key = app.selOpt;
								for (idx = 0; idx < 3; idx++) {
									if ((app.joyTrg & hori_keys[idx]) != 0L) {
										if (app.selOpt != 0 + idx) {
											key_anl_chg = 1;
											app.selOpt = 0 + idx;
											snd_req_sub(app, KEY_DIR_7, 1);
										}
										break;
									}
								}
				            	// These keys pick a row relative to the page start. Pressing the
				            	// row that is already selected sets cngFlg, which activates it
				            	// below.
				            	if (idx >= 3 && (app.joyTrg & 8323072L) != 0L) {
				            		key = app.selOptSta + (get_sc_key_idx(app.joyTrg & 8323072L) - 2);
				            		if (app.selOpt == key) {
				            			cngFlg = 1;
				            		} else {
										app.selOpt = key;
										snd_req_sub(app, KEY_DIR_7, 1);
				            		}
				            	}
			                } else if (app.selSubMnu == 1) {
			                	if ((app.joyTrg & 49152L) != 0L) {
									app.selAsk = (sbyte)get_sc_key_idx(app.joyTrg & 49152L);
									cngFlg = 1;
			                	}
			                } else {
								if ((app.joyTrg & _KEY_DIR_6) != 0L) {
									cngFlg = 1;
								}
			                }
						}

		                if (app.selSubMnu == 0) {				// 通常
		                	// Flips selEqu between 0 and 1.
		                	if ((app.joyTrg & 0x02000000L) != 0L) {
								snd_req_sub(app, KEY_DIR_8, 1);
								app.selEqu = (app.selEqu + 1) & 1;
		                	} else if ((app.joyCnt & 0x0009L) != 0L) {
				            	opt_csr_ctrl(app, 4, page_num);
				            	app.genCnt = 0;
		                	} else if (app.selOpt >= 0 && app.selOpt <= 2 && (app.joyCnt & 0x000c0L) != 0L) {
								idx = opt_dat_idx[app.selOpt];
								app.genCnt++;
								if (app.genCnt >= KEY_DIR_6) {
									app.genCnt = KEY_DIR_6;
								}
								if ((app.joyCnt & 0x00080L) != 0L) {
									if (app.sys_save[sys_sav_tbl[idx]] == 0) {
										app.sys_save[sys_sav_tbl[idx]] = 100;
									} else {
										app.sys_save[sys_sav_tbl[idx]] -= (sbyte)app.genCnt;
										if (app.sys_save[sys_sav_tbl[idx]] < 0) {
											app.sys_save[sys_sav_tbl[idx]] = 0;
										}
									}
								} else {
									if (app.sys_save[sys_sav_tbl[idx]] == 100) {
										app.sys_save[sys_sav_tbl[idx]] = 0;
									} else {
										app.sys_save[sys_sav_tbl[idx]] += (sbyte)app.genCnt;
										if (app.sys_save[sys_sav_tbl[idx]] > 100) {
											app.sys_save[sys_sav_tbl[idx]] = 100;
										}
									}
								}
								snd_vol_chg_idx(idx, app.sys_save[sys_sav_tbl[idx]]);
		                	} else if ((app.joyCnt & 0x00080L) != 0L || cngFlg == 2 || (app.joyTrg & _KEY_DIR_SC_UP) != 0L) {
		                		if (app.selOptSta > 0) {
									snd_req_sub(app, KEY_DIR_7, 1);
			                		app.menu_pos_add_x = 0;
			                		app.menu_pos_spd_x = 1;
		                		} else {
									snd_req_sub(app, KEY_DIR_7, 1);
		                			menu_flick_set(app, all_por_num/4, app.selOptSta, 4, 1);
		                		}
		                	} else if ((app.joyCnt & 0x00040L) != 0L || cngFlg == 3 || (app.joyTrg & _KEY_DIR_SC_DN) != 0L) {
		                		if (app.selOptSta < all_por_num) {
									snd_req_sub(app, KEY_DIR_7, 1);
		                			app.menu_pos_add_x = 0;
		                			app.menu_pos_spd_x = -1;
		                		} else {
									snd_req_sub(app, KEY_DIR_7, 1);
		                			menu_flick_set(app, 0, app.selOptSta, 4, 1);
		                		}
							} else {
			                    // Releasing the adjust keys resets the repeat count, so the next
			                    // press starts again from a step of 1.
			                    if (app.selOpt >= 0 && app.selOpt <= 2 && (app.joy & 0x00C0L) == 0L) {
				                    app.genCnt = 0;
			                    }
			                    for (idx = 0; idx < 3; idx++) {
									if (key_anl_chg == 0 && app.selOpt == 0+idx) {
										if ((app.joy & hori_keys[idx]) != 0L) {
											// Converts the bar cursor position (359..504) to
											// 0..100. Example: pos_x 252 gives 252*65535/504 =
											// 32767, and 32767*100/65535 = 49.
											pos_x = get_analog_item_bar_cur_pos(app, 359, 359+145, 1, idx+1);
						                    tmp = pos_x * 65535 / (359+145) * 100 / 65535;
						                    pos_x = (int)app.sys_save[sys_sav_tbl[opt_dat_idx[0+idx]]];
						                    app.sys_save[sys_sav_tbl[opt_dat_idx[0+idx]]] = (sbyte)tmp;
						                    if (pos_x != app.sys_save[sys_sav_tbl[opt_dat_idx[0+idx]]]) {
												snd_vol_chg_idx((int)idx, (int)tmp);
												app.opt_sound_chg_flg[idx] = 1;
						                    }
						                    key_anl_chg = 1;
					                    } else if (app.opt_sound_chg_flg[idx] != 0) {
											if (idx == 1) {
												snd_req_sub(app, KEY_DIR_7, 1);
											} else if (idx == 2) {
												voice_req_trans("voi", 1);
											}
						                    app.opt_sound_chg_flg[idx] = 0;
					                    }
				                    }
			                    }
			                    if ((app.selOpt < 0 || app.selOpt > 2) && ((app.joyTrg & _KEY_DIR_SELECT) != 0L || cngFlg != 0)) {
				                    // Row 7 gives no sound and no change while opened from a
				                    // battle or the title screen.
				                    if (app.selOpt != 7 || (app.btl_jump == 0 && app.title_jump == 0)) {
										snd_req_sub(app, KEY_DIR_8, 1);
				                    }
				                    if (app.selOpt == 9) {
				                    	menu_setting_init(app);
									} else if (app.selOpt == 3 || app.selOpt == KEY_DIR_5) {
				                    	app.selSubMnu = 1;
				                    	app.selAsk = 0;
				                    } else if (app.selOpt != 7 || (app.btl_jump == 0 && app.title_jump == 0)) {
					                    idx = opt_dat_idx[app.selOpt];
					                    if (app.selOpt == 99 && app.sys_save[KEY_DIR_6] != 0) {
						                   	app.sys_save[KEY_DIR_6] = 0;
						                   	app.sys_save[sys_sav_tbl[idx]] = 0;
				                     	    app.sys_save[(int)1] = (sbyte)1;
				                        	shared_data._soundFlg = (byte)1;
					                    }
										// Value i cycles from 0 up to opt_idx_cnt[idx]-1 and then
										// wraps to 0. With a count of 3 it goes 0, 1, 2, 0. Row 11
										// stores early so vib_time_set sees the new value.
										i = app.sys_save[sys_sav_tbl[idx]];
							            if (i < opt_idx_cnt[idx] - 1) {
											i++;
											if (app.selOpt == 11) {
												app.sys_save[sys_sav_tbl[idx]] = (sbyte)i;
												vib_time_set(app, (int)3);
											}
							            } else {
											i = 0;
											if (app.selOpt == 11) {
												app.sys_save[sys_sav_tbl[idx]] = (sbyte)i;
												vib_time_set(app, (int)99);
											}
							            }
									   	if (app.selOpt == 8) {
											ply_next_pos_init(app);
											// For value 3, the key position is pulled back so the
											// scaled key image stays within the horizontal bound
											// 470 and the vertical bound 610. The position is then
											// saved.
											if (i == 3) {
												int x, y;
												x = (int)get_sys_image_size(2, 0) * KEY_ALL_WORK_IDX / 100;
												y = (int)get_sys_image_size(2, 1) * KEY_ALL_WORK_IDX / 100;
												if (KEY_DIR_30 + (int)shared_data.key_disp_ofs[0].ofsX + x > 470) {
													key_pos_chg(426-x, (int)9999);
												}
												if (340+(int)shared_data.key_disp_ofs[0].ofsY + y > 640-30) {
													key_pos_chg((int)9999, 270-y);
												}
												key_pos_save(app, (int)shared_data.key_disp_ofs[0].ofsX, (int)shared_data.key_disp_ofs[0].ofsY);
											}
											// Row 8 also writes a second entry. Values above 1
											// store i-2 at index KEY_DIR_28; values 0 and 1 store
											// i at index 62.
											if (i > 1) {
												app.sys_save[KEY_DIR_28] = (sbyte)(i - 2);
											} else {
												app.sys_save[62] = (sbyte)i;
											}
									   	} else if (app.selOpt == 99) {
											app.selSubMnu = 2;
									   	}
										// Stores the new value and writes the settings array out.
										app.sys_save[sys_sav_tbl[idx]] = (sbyte)i;
										data_idx_save(app, app.sys_save, 0, 0, SYS_KEY_BUTTON_ON);
									}
			                    }
		                	}
						} else if (app.selSubMnu == 1) {					// 初期化サブメニュー
			                if ((app.joyTrg & 0x400L) != 0L || cngFlg != 0) {
			                	snd_req_sub(app, KEY_DIR_8, 1);
			                	app.selSubMnu = 0;
			                	// Answer 0 resets the three volume entries and applies them to the
			                	// sound system. From row KEY_DIR_5, it also resets many other
			                	// entries, clears indices 200..243 and moves the key position to
			                	// 0,0. Both cases persist the settings.
			                	if (app.selAsk == 0) {
			                    	app.sys_save[2] = KEY_DIR_ANA_ALL;
			                    	app.sys_save[KEY_DIR_12] = KEY_DIR_ANA_ALL;
			                    	app.sys_save[KEY_DIR_13] = 75;
			                    	for (idx = 0; idx < 3; idx++) {
			                    		snd_vol_chg_idx(idx, (int)app.sys_save[sys_sav_tbl[opt_dat_idx[0+idx]]]);
			                    	}
			                    	if (app.selOpt == KEY_DIR_5) {
			                    		app.sys_save[3] = 1;
			                    		app.sys_save[KEY_DIR_4] = 0;
			                    		app.sys_save[KEY_DIR_14] = 0;
			                    		app.sys_save[KEY_DIR_16] = 0;
			                    		app.sys_save[KEY_DIR_31] = 0;
			                    		app.sys_save[KEY_DIR_8] = 1;
			                    		app.sys_save[KEY_DIR_30] = 100;
			                    		app.sys_save[KEY_DIR_MENU] = 1;
			                    		app.sys_save[KEY_DIR_28] = 0;
			                    		app.sys_save[KEY_DIR_15] = 1;
			                    		app.sys_save[KEY_DIR_ANA_ALL2] = 0;
			                    		app.sys_save[KEY_DIR_ANA_ALL4] = 0;
			                    		app.sys_save[KEY_SENSOR_INIT] = 2;
			                    		app.sys_save[KEY_DIR_ALL] = 1;
			                    		app.sys_save[KEY_DIR_MAX] = 1;
			                    		app.sys_save[61] = 1;
			                    		app.sys_save[62] = 0;
			                    		app.sys_save[63] = 0;
			                    		app.sys_save[USER_KEY_BUTTON_MAX] = 0;
			                    		app.sys_save[65] = 1;
			                    		app.sys_save[67] = 0;
			                    		for (idx = 200; idx < 244; idx++) {
			                    			app.sys_save[idx] = 0;
			                    		}
			                    		key_pos_chg((int)0, (int)0);
			                    	}
									data_idx_save(app, app.sys_save, 0, 0, SYS_KEY_BUTTON_ON);
			                	}
			                } else if ((app.joyCnt & 0x00C0L) != 0L) {
								snd_req_sub(app, KEY_DIR_7, 1);
			                	// Toggles the answer between 0 and 1.
			                	app.selAsk = (sbyte)((app.selAsk + 1) & 1);
			                }
						} else {						// OPTメニュー設定中
			                if ((app.joyTrg & 0x400L) != 0L || cngFlg != 0) {
			                	snd_req_sub(app, KEY_DIR_8, 1);
			                	app.selSubMnu = 0;
							}
						}
					}
		        	// When a page move finishes, the cursor moves to the new page start, or to the
		        	// queued jump target. The repeat count is also reset.
		        	i = menu_flick_ctrl(app, ref app.selOptSta, 4);
		        	if (i != 0) {
						if (app.menu_flick_jump_idx >= 0) {
							app.selOpt = app.selOptSta = app.menu_flick_jump_idx;
							app.menu_flick_jump_idx = -1;
						} else {
							app.selOpt = app.selOptSta;
						}
			        	app.genCnt = 0;
		        	}
				} else {
					// While vibration timing runs, input is ignored and curTim follows sysTim % 3.
					app.sysTim--;
					app.curTim = (sbyte)(app.sysTim % 3);
				}
			}
		}
		if (app.title_jump != 0 && app.menu_act_time == 0) {
			if (app.title_menu_end_flg != 0) {
				// Second step of the title exit. Restores the phase and BGM, reapplies vibration,
				// text speed and the scr_flg copy, persists the settings and sends the analytics
				// before clearing the flag.
				app.gamPha = app.bk_gamPha;
				bgm_req(app, app.bk_bgm);
				app.sftKeyChg = 3;
				app.sftKeyChg2 = 0;
				if (app.title_jump != 0) {
					app.sftKeyChg2 = 0;
					app.sftKeyChg2 = 7;
				}
				sel_ctrl_sub_init(app, 1, app.selSys, 5, 1, 1);
				vib_time_set(app, 99);
            	txt_spd_chg(app);
            	app.scr_flg[140] = (sbyte)app.sys_save[KEY_DIR_11];
                app.title_jump = 0;
                data_idx_save(app, app.sys_save, 0, 0, SYS_KEY_BUTTON_ON);
				analytics_setting(app);

				analytics_option_change_chk_exec(app);
				app.title_menu_end_flg = 0;
			} else if ((app.selSubMnu == 0) && ((app.joyTrg & _KEY_DIR_SOFT1) != 0)) {
				snd_req_sub(app, KEY_DIR_8, 1);
				app.title_menu_end_flg = 1;
				app.sftKeyChg = 0;
			} else if (app.selSubMnu != 0 && (app.joyTrg & _KEY_DIR_SOFT1) != 0) {
				snd_req_sub(app, KEY_DIR_8, 1);
				app.selSubMnu = 0;
			}
	    }
	}
}
