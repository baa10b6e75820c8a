/*
 * Runs the save-slot screen and sets up the load-slot screen of the system menu; all state lives
 * on the shared GameLib object. The init methods back up the current selection state into the bk_
 * fields and seed the cursor from sys_save[4]. They then either register the ctrl/draw/ret trio
 * with add_menu or, when title_jump is set, switch gamPha instead. menu_save_ctrl is a per-frame
 * state machine on sys_menu_pha: slot choice, yes/no confirmation, save failure, and save success.
 * menu_save_draw renders whichever phase is current, and menu_save_ret restores the backed-up
 * selection and leaves the menu or steps back one phase.
 */
using System;

public partial class gameSystem
{
	/// <summary>
	/// Starts a page-scroll animation toward page jump_idx * disp_max; the scroll offset restarts
	/// at 0. The direction is -1 when the target is after idx_start and +1 otherwise, and loop != 0
	/// swaps the two. For example, jumping from page 0 to page 2 with loop 0 gives speed -1, and
	/// with loop 1 gives +1. The target stays in menu_flick_jump_idx until menu_save_ctrl consumes
	/// it.
	/// </summary>
	void menu_flick_set(gameSystem.GameLib app, int jump_idx, int idx_start, int disp_max, int loop)
	{
		app.menu_flick_jump_idx = jump_idx * disp_max;
		if(app.menu_flick_jump_idx>idx_start) {
			if(loop==0) {
				app.menu_pos_add_x = 0;
				app.menu_pos_spd_x = -1;
			} else {
				app.menu_pos_add_x = 0;
				app.menu_pos_spd_x = 1;
			}
		} else {
			if(loop==0) {
				app.menu_pos_add_x = 0;
				app.menu_pos_spd_x = 1;
			} else {
				app.menu_pos_add_x = 0;
				app.menu_pos_spd_x = -1;
			}
		}
	}

	void title_menu_back(gameSystem.GameLib app)
	{
		// The full-screen backdrop is skipped only once the title menu has ended and no menu
		// action time remains.
		if(app.menu_act_time!=0 || app.title_menu_end_flg==0) {
			window_draw(app, 0, 0, 960, 640, KEY_DIR_18, 11, 100);
		}
	}

	void title_menu_back_end(gameSystem.GameLib app)
	{
		int a = KEY_DIR_31;
		int up;
	}

	/// <summary>
	/// Must run before menu_save_ctrl and menu_save_draw, since it sets the phase, the slot count
	/// and the cursor they rely on.
	/// </summary>
	void menu_save_init(gameSystem.GameLib app)
	{
		app.sftKeyChg = 3;
		// These copies are what menu_save_ret and the title-jump cancel in menu_save_ctrl restore.
		app.bk_selNum = app.selNum;
		app.bk_selVec = app.selVec;
		app.bk_selMax = app.selMax;
		app.bk_selXlen = app.selXlen;
		app.bk_selLoopMode = app.selLoopMode;
		app.selSys = 0;
		app.menu_csr = (int)app.sys_save[4];
		app.menu_idx_start = app.menu_csr;
		save_item_make(app);
		// Inside the game the screen is pushed as a menu layer; from the title it is run through
		// gamPha instead.
		if(app.title_jump==0) {
			add_menu(new Delegate(this.menu_save_ctrl), new Delegate(this.menu_save_draw), new Delegate(this.menu_save_ret));
			app.sub_cock_draw_cancel_flg = 1;
		} else {
			app.sftKeyChg2 = 0;
			app.gamPha = KEY_DIR_11;
		}
		// Clear-save and trial-save modes both force soft key layout 9 over the default 3.
		if(app.clr_save_flg!=0) {
			app.sftKeyChg = 9;
			app.sftKeyChg2 = 0;
		}

		if(app.taiken_save_flg!=0) {
			app.sftKeyChg = 9;
			app.sftKeyChg2 = 0;
		}
		app.genCnt = 0;
		app.genFlg = 0;
		app.selGrp = 1;
		// selEqu is the slot count, three, so the cursor is wrapped to 0 if sys_save[4] held a
		// larger value.
		app.selEqu = 3;
		if(app.menu_csr>=app.selEqu) {
			app.menu_csr = (int)0;
		}
		if(gameSystem.japan) {
			app.menu_title = "セーブ";
		} else {
			app.menu_title = "Save";
		}
		app.menu_pos_add_x = 0;
		app.menu_pos_spd_x = 0;
		// -1 in the flick target fields means no page jump is pending.
		app.menu_flick_jump_idx = -1;
		app.menu_flick_jump_csr = -1;
		page_window_touch_init(app);
		app.sys_menu_pha = KEY_DIR_11;
	}

	void menu_save_ctrl(gameSystem.GameLib app)
	{
		int a;
		int b = (int)0;
		long c, d;
		int e = (int)0;
		int up;
		// Same cptDrw bit that menu_save_ret sets, reasserted every frame while in shop or gacha
		// mode.
		if(app.kakin_shop_flg==2 || app.kakin_shop_flg==3 || app.kakin_gatya_flg>0) {
			app.cptDrw |= 67108864;
		}
		// 遷移条件終了後はメニュー制御しない
		if(app.menu_act_time!=0 || app.title_menu_end_flg!=0) {
		} else if(app.sys_menu_pha==KEY_DIR_11) {
			// A nonzero result means a flick gesture was handled this frame; 2 and 3 request a
			// wrapping jump to the first or last slot. The loop argument of 1 flips the scroll
			// direction that menu_flick_set picks.
			up = menu_flick_chk(app, app.menu_csr, app.selEqu-1);
 			if(up==0) {
				// A positive return is a 1-based page indicator index; tapping the page already
				// shown only resets the touch state.
				up = page_window_touch_ctrl(app, 480, 83, KEY_DIR_14, KEY_DIR_22, 
											app.selEqu, app.menu_csr);
				if(up>0) {
					if(up-1!=app.menu_idx_start) {
						snd_req_sub(app, KEY_DIR_8, 1);
						menu_flick_set(app, up-1, app.menu_idx_start, 1, 0);
					} else {
						page_window_touch_init(app);
					}
				}
			} else if(up==2) {
				menu_flick_set(app, 0, app.menu_idx_start, 1, 1);
			} else if(up==3) {
				menu_flick_set(app, app.selEqu - 1, app.menu_idx_start, 1, 1);
			}
			
			// A slot can only be picked while the return-to-title dialog (genCnt != 0) is closed;
			// otherwise menu_sel is forced to -1.
			if(app.genCnt==0) {
				if(app.selGrp!=0 || app.title_jump!=0) {
					app.menu_sel = menu_proc(app, app.menu_one_page_data, app.selEqu, app.selEqu, 
											 -1, -1, 
											 95, 0, 
											 -1, app.cur_col, -1, 
											 USER_KEY_BUTTON_MAX, 3);
				} else {
					app.menu_sel = -1;
				}
			}	else {
				app.menu_sel = -1;
			}
			// A nonzero result marks the end of a scroll. A pending jump target then becomes both
			// cursor and page start; otherwise the page start follows the cursor the flick moved.
			up = menu_flick_ctrl(app, ref app.menu_csr, 1);
			if(up!=0) {
				if(app.menu_flick_jump_idx>=0) {
					app.menu_csr = app.menu_idx_start = app.menu_flick_jump_idx;
					app.menu_flick_jump_idx = -1;
				} else {
					app.menu_idx_start = app.menu_csr;
				}
			}
			
			if(app.selGrp!=0 || app.title_jump!=0 ||
			   app.clr_save_flg!=0 || app.taiken_save_flg!=0 ||
			   app.genCnt!=0) {
				// Choosing a slot opens the yes/no confirmation with "yes" (selAsk 0) preselected.
				// joy_wait stops the same press from also answering it.
				if(app.menu_sel!=-1 && (app.joyTrg & 768L)==0 && app.genCnt==0) {
					app.selAsk = 0;
					sel_ctrl_init(app, 1, app.selAsk, 2);
					app.sys_menu_pha = KEY_DIR_12;
					
					app.sftKeyChg = 3;
					app.sftKeyChg2 = 0;
					app.joy_wait = 3;
				} else if(app.genCnt!=0) {
					if((app.joyCnt & 1225L) == 0 &&
					   (app.joyTrg & 786432L) != 0) {
						// On-screen answer keys map to indices 4 and up, so subtracting 4 gives
						// the choice. Tapping a new choice only moves the highlight, except in
						// touch mode where it answers at once. Tapping the current choice always
						// answers (b = 1).
						a = get_sc_key_idx(app.joyTrg & 786432L);
						a -= 4;
						
						if(app.genFlg!=a) {
							app.genFlg = (sbyte)a;
							if(touch_mode==0) {
								snd_req_sub(app, KEY_DIR_7, 1);
							} else {
								b = (int)1;
							}
						} else {
							b = (int)1;
						}
					}
					if((app.joyTrg & _KEY_DIR_SELECT+_KEY_DIR_SOFT1)!=0 || b!=0) {
						if((app.joyTrg & _KEY_DIR_SELECT)!=0 || b!=0) {
							snd_req_sub(app, KEY_DIR_8, 1);
							// Confirming with genFlg 0 while the dialog is at level 1 sets gamPha
							// to 5. Any other answer closes one dialog level, and genCnt never
							// goes below 0.
							if(app.genCnt==1 && app.genFlg==0) {
								app.gamPha = 5;
							} else {
								if(app.clr_save_flg==0) {
									app.sftKeyChg = 3;
								} else {
									app.sftKeyChg = 9;
									app.sftKeyChg2 = 0;
								}

								if(app.taiken_save_flg!=0) {
									app.sftKeyChg = 9;
									app.sftKeyChg2 = 0;
								}
								app.genCnt--;
								if(app.genCnt<0) {
									app.genCnt = (int)0;
								}
							}
						} else {
							snd_req_sub(app, KEY_DIR_8, 1);
							if(app.clr_save_flg==0) {
								app.sftKeyChg = 3;
							} else {
								app.sftKeyChg = 9;
								app.sftKeyChg2 = 0;
							}

							if(app.taiken_save_flg!=0) {
								app.sftKeyChg = 9;
								app.sftKeyChg2 = 0;
							}
							app.genCnt--;
							if(app.genCnt<0) {
								app.genCnt = (int)0;
							}
						}
					} else if((app.joyCnt & 64+128)!=0 && app.genCnt<=2) {
						// Directional input toggles genFlg between 0 and 1.
						app.genFlg = (sbyte)(1 & (app.genFlg+1));
						snd_req_sub(app, KEY_DIR_7, 1);
					}
					// Returning here keeps the soft key that just closed the dialog from being
					// read again by the title-jump check at the end, which would reopen it in the
					// same frame.
					if(app.genCnt!=1) {
						return;
					}
				}
			}
		} else if(app.sys_menu_pha==KEY_DIR_12) {
			// The game time is read once so that both game_save calls below store the same value.
			d = c = now_get_game_time(app);
			if((app.joyTrg & 786432L)!=0) {
				a = get_sc_key_idx(app.joyTrg & 786432L);
				a -= 4;
				
				if(app.selAsk!=a) {
					app.selAsk = a;
					
					sel_ctrl_init(app, 1, app.selAsk, 2);
					if(touch_mode==0) {
						snd_req_sub(app, KEY_DIR_7, 1);
					} else {
						b = (int)1;
					}
				} else {
					b = (int)1;
				}
			} else {
				app.selAsk = sel_ctrl(app);
			}
			// Cancelling or answering sets e, which blocks the title-jump soft key check at the
			// end for this frame.
			if((app.joyTrg & _KEY_DIR_SOFT1)!=0) {
				snd_req_sub(app, KEY_DIR_8, 1);
				app.sys_menu_pha = KEY_DIR_11;
				e = (int)1;
				if(app.clr_save_flg!=0) {
					app.sftKeyChg = 9;
				}
				app.sftKeyChg2 = 0;
			} else if((app.joyTrg & _KEY_DIR_SELECT)!=0 || b!=0) {
				app.sys_menu_pha = KEY_DIR_11;
				e = (int)1;
				app.joy_wait = 3;

				snd_req_sub(app, KEY_DIR_8, 1);
				if(app.clr_save_flg!=0 || app.taiken_save_flg!=0) {
					app.sftKeyChg = 9;
				}
				// When a shop or review jump is pending, script variables 7, 276 and 277 are
				// overwritten just for the save. They are restored from keep_msg_game right after.
				if(app.selAsk==0) {
					if(app.kakin_jump_flg!=0 || app.review_flg!=0) {
						if(app.kakin_shop_flg==0) {
							app.scr_hensu[7] = 1;
							app.scr_hensu[276] = 0;
							app.scr_hensu[277] = 0;
						}
					}
					app.startGameTime = currentTimeMillis();
					// Slot indices from 3 upward are shifted by one, skipping file 3, because file
					// 3 is rewritten by the second call on every save. For example, menu_sel 1
					// writes files 1 and 3.
					if(app.menu_sel<3) {
						up = game_save(app, d, app.menu_sel);
					} else {
						up = game_save(app, d, app.menu_sel+1);
					}
					game_save(app, d, 3);
					// The slot previews are rebuilt so the drawn slots show the data just written.
					save_item_make(app);
					// A positive result from game_save moves to the success message (KEY_DIR_13);
					// otherwise to the failure message.
					if(up>0) {
							app.sys_menu_pha = KEY_DIR_13;
							analytics_item_send(app);
					} else {
						app.sys_menu_pha = KEY_DIR_14;
					}
					this.menu_ret_cancel_flg = 1;
					if(app.kakin_jump_flg!=0 || app.review_flg!=0) {
						if(app.kakin_shop_flg==0) {
							app.scr_hensu[276] = app.keep_msg_game[0];
							app.scr_hensu[277] = app.keep_msg_game[1];
							app.scr_hensu[7] = app.keep_msg_game[2];
						} else {
							app.kakin_shop_flg = 3;
						}
					}
				} else {
				}
			}
		} else if(app.sys_menu_pha==KEY_DIR_14) {
			// The mask is 1024 + 16384 + 256, because multiplication binds first; any of these
			// buttons dismisses the failure message.
			if((app.joyTrg & 1024+256 * 64+256)!=0) {
				if((app.joyTrg & _KEY_DIR_SOFT1)!=0) {
					snd_req_sub(app, KEY_DIR_8, 1);
				} else {
					snd_req_sub(app, KEY_DIR_8, 1);
				}
				if(app.clr_save_flg==0) {
					app.sftKeyChg = 3;
				} else {
					app.sftKeyChg = 9;
				}

				if(app.taiken_save_flg!=0) {
						app.sftKeyChg = 9;
				}
				app.genCnt = 0;
				app.sftKeyChg2 = 0;
				app.sys_menu_pha = KEY_DIR_11;
				app.joy_wait = 3;

				this.menu_ret_cancel_flg = 0;
				e = (int)1;
				if(app.kakin_jump_flg!=0 || app.review_flg!=0) {
					if(app.kakin_shop_flg!=0) {
						app.kakin_shop_flg = 2;
					}
				}
			}
		} else {
			if((app.joyTrg & 1024+256 * 64+256)!=0) {
				if((app.joyTrg & _KEY_DIR_SOFT1)!=0) {
					snd_req_sub(app, KEY_DIR_8, 1);
				} else {
					snd_req_sub(app, KEY_DIR_8, 1);
				}
				if(app.clr_save_flg==0) {
					app.sftKeyChg = 3;
				} else {
					app.sftKeyChg = 9;
				}

				if(app.taiken_save_flg!=0) {
						app.sftKeyChg = 9;
				}
				app.genCnt = 0;

				app.sftKeyChg2 = 0;
				app.sys_menu_pha = KEY_DIR_11;
				app.joy_wait = 3;

				this.menu_ret_cancel_flg = 0;
				e = (int)1;
				// sys_menu_pha is already back at KEY_DIR_11, so menu_save_ret takes its
				// leave-menu path. kakin_req_flg is derived from kakin_jump_flg before that flag
				// is cleared.
				if(app.kakin_jump_flg!=0 || app.review_flg!=0) {
					if(app.review_flg==0) {
						this.interstitial_request_cancel_flg = 1;
					}
					menu_save_ret(app);
					if(app.review_flg==0 && app.kakin_jump_flg!=3) {
						kakin_req_flg = app.kakin_jump_flg + 5;
						back_draw_cnt = 3;
					}
					app.selSys = 0;
					app.selGrp = 0;
					app.kakin_jump_flg = 0;
					if(app.kakin_shop_flg==0) {
						app.mnuFlg = 0;
						// -33 clears only the bit of value 32 in cptDrw.
						app.cptDrw &= -33;
						app.scr_hensu[7] = 0;
					} else {
						app.kakin_shop_flg = 1;
					}

					app.sftKeyChg = 3;
					app.sftKeyChg2 = 0;
					if(app.review_flg!=0) {
						review_jump_set(app);
					} else if(gameSystem.japan) {
						app.menu_title = "課金ショップ";
					} else {
						app.menu_title = "Online Shop";
					}
					kakin_sel_ctrl_init(app, app.selGrp);
				} else if(app.kakin_gatya_flg>0) {
					// Setting selItm to 1 before menu_save_ret keeps that method from clearing
					// kakin_gatya_flg.
					app.selItm = 1;
					this.interstitial_request_cancel_flg = 1;
					menu_save_ret(app);
					app.selOpt = 0;

					app.sftKeyChg = 3;
					app.sftKeyChg2 = 0;
					if(gameSystem.japan) {
						app.menu_title = "課金ショップ";
					} else {
						app.menu_title = "Online Shop";
					}
				}
			}
		}

		// From the title, the soft key on the idle slot list exits. Normal saves restore the
		// backed-up selection, phase and music. Clear and trial saves instead open the
		// return-to-title dialog at level 1.
		if(app.title_jump!=0 && app.menu_act_time==0 && e==0 && 
		   app.sys_menu_pha==KEY_DIR_11 && app.genCnt == 0 && 
		   (app.joyTrg & _KEY_DIR_SOFT1)!=0) {
			snd_req_sub(app, KEY_DIR_8, 1);
			if(app.clr_save_flg==0 && app.taiken_save_flg==0) {
				app.selNum = app.bk_selNum;
				app.selVec = app.bk_selVec;
				app.selMax = app.bk_selMax;
				app.selXlen = app.bk_selXlen;
				app.selLoopMode = app.bk_selLoopMode;
				app.gamPha = app.bk_gamPha;
				bgm_req(app, app.bk_bgm);
				app.sftKeyChg = 3;
				app.sftKeyChg2 = 0;
				if(app.title_jump!=0) {
					app.sftKeyChg2 = KEY_DIR_6;
					app.sync_time = KEY_DIR_ALL;
					app.mnuFlg &= -49;
					app.map_rewrite_flg = 1;
					app.scr_hensu[7] = 0;
				}
				sel_ctrl_sub_init(app, 1, app.selSys, 5, 1, 1);
				app.title_jump = 0;
			} else {
				app.genCnt = 1;
				app.genFlg = 1;
				
				app.sftKeyChg = 3;
				app.sftKeyChg2 = 0;
			}
		}
	}

	/// <summary>
	/// Draws the slot list every frame, then the overlay for the current phase: the title dialog,
	/// the confirmation, or the failure or success message.
	/// </summary>
	void menu_save_draw(gameSystem.GameLib app)
	{
		string[] a = new string[2];
		int up, uv, b, c;
		int d = (int)1;
		int e = (int)0;
		int f = (int)0;
		int g, h;
		int i = (int)1;
		snd_on_off_chk(app);
		c = app.menu_csr;
		window_draw(app, 6, 66, 
					948, 456, 
					4, 1, 100);
		
		// While a jump is pending the page indicator shows the target page without offset;
		// otherwise it shows the cursor page shifted by the scroll offset.
		if(app.menu_flick_jump_idx>=0) {
			page_window_draw(app, 480, 83, KEY_DIR_14, KEY_DIR_22, 
							 app.selEqu,
							 app.menu_flick_jump_idx, 0, 960);
		} else {
			page_window_draw(app, 480, 83, KEY_DIR_14, KEY_DIR_22, 
							 app.selEqu,
							 app.menu_csr, app.menu_pos_add_x, 960);
		}
		drag_area_set(0, -screen_ofx, -screen_ofy, screen_width, 
					  screen_height, 
					  0, 0, 0, 0, 
					  0, 0, 0, 0);
		// During a scroll, two pages are drawn through a temporary full-screen layer with clipping
		// off. The origin is moved by the screen offset so that screen coordinates line up.
		if(app.menu_pos_add_x!=0) {
			req_flush(1);
			g2d_req_init(layer_zoom[cam_layer], 
						 (float)(e + screen_ofx),
						 (float)(f - screen_ofy),
						 960, 
						 640, 
						 480,
						 320);
			clip_enable_flg = false;
			e -= 0 + screen_ofx;
			f -= 0 + screen_ofy;
			d = 2;
		}
		for(b=0; b<d; b++) {
			g = e + 480 + app.menu_pos_add_x;
			// The second page is the neighbour the scroll reveals: the previous slot when the
			// offset is positive, the next one otherwise. For example, with cursor 1 and offset
			// 200, slot 1 is drawn at x 680 and slot 0 at 680 - 960 = -280.
			if(b!=0 && app.menu_pos_add_x>0) {
				i = (int)-1;
			}
			if(app.menu_flick_jump_idx>=0 && b>0) {
				c = app.menu_flick_jump_idx;
			} else {
				c += b * i;
			}
			g += 960 * b * i;
			h = f + 106 - KEY_DIR_26;
			save_item_draw(app, c, g, h, c);
		}
		// Restores the default layer and clipping that the scroll setup changed.
		if(app.menu_pos_add_x!=0) {
			req_flush(1);
			g2d_req_init(layer_zoom[cam_layer]);
			clip_enable_flg = true;
		}

		// The left and right arrows bob horizontally with sysTim, and each registers a touch area
		// for the matching scroll key.
		draw_ptn_sub2(app, 328, 10 - app.sysTim / 4 % 4, 250, 100, 100, 0, 70, 100, 0, 0, 0, 0, 0, 
					  0);
		sys_key_req(KEY_DIR_SC_UP, 10, 245,  
						KEY_DIR_ANA_ALL,  
						KEY_DIR_ANA_ALL,  
						1, 2);
		draw_ptn_sub2(app, 329, 900 + app.sysTim / 4 % 4, 250, 100, 100, 0, 70, 100, 0, 0, 0, 0, 0,
					  0);
		sys_key_req(KEY_DIR_SC_DN, 895, 245, 
						KEY_DIR_ANA_ALL,  
						KEY_DIR_ANA_ALL,  
						1, 2);
		if(app.sys_menu_pha==KEY_DIR_11) {
			// Shows the "Return to title?" dialog only at level 1 of genCnt. The highlighted
			// option is (genFlg + 1) & 1, because + binds before &.
			if(app.genCnt!=0 && app.genCnt==1) {
				if(gameSystem.japan) {
					a[0] = "タイトルに戻りますか？";
				} else {
					a[0] = "Return to title?";
				}
				a[1] = string.Empty;
				fillRectRGB(0, 0, 960, 640, 
							0x7F000000, 
							0, 1);
				if(gameSystem.japan) {
					sel_window_draw(app, 8, 205, a, ask_str,  
									2, app.genFlg+1 & 1, KEY_DIR_5, 1);
				} else {
					sel_window_draw(app, 8, 205, a, e_ask_str,  
									2, app.genFlg+1 & 1, KEY_DIR_5, 1);
				}
			}
		} else if(app.sys_menu_pha==KEY_DIR_12) {
			if(gameSystem.japan) {
				// A nonzero first byte in the slot's preview data marks an occupied slot, which
				// switches the prompt to the overwrite wording. Slot numbers are shown 1-based.
				if(app.sav_tmp_dat[app.menu_sel][0]!=0) {
					a[0] = $"データ．{get_str_large_num(app, app.menu_sel+1, 1)}を上書きしてセーブしますか？";
				} else {
					a[0] = $"データ．{get_str_large_num(app, app.menu_sel+1, 1)}にセーブしますか？";
				}
			} else {
				if(app.sav_tmp_dat[app.menu_sel][0]!=0) {
					a[0] = $"Overwrite File { get_str_large_num(app, app.menu_sel+1, 1)}?";
				} else {
					a[0] = $"Save to File { get_str_large_num(app, app.menu_sel+1, 1)}?";
				}
			}
			a[1] = string.Empty;
			fillRectRGB(0, 0, 960, 640, 
						0x7F000000, 
						0, 1);
			if(gameSystem.japan) {
				sel_window_draw(app, 8, 205, a, menu_sel_ans_str_tbl[6],  
								2, app.selAsk+1 & 1, KEY_DIR_5, 1);
			} else {
				sel_window_draw(app, 8, 205, a, e_menu_sel_ans_str_tbl[6],  
								2, app.selAsk+1 & 1, KEY_DIR_5, 1);
			}
			if(app.kakin_gatya_flg!=0) {
				if(gameSystem.japan) {
					// A parenthesis pair padded with full-width spaces is drawn first, and the red
					// note is drawn over it.
					drawString_sub(app, "(\u3000\u3000\u3000\u3000\u3000\u3000\u3000\u3000\u3000\u3000\u3000\u3000\u3000\u3000\u3000\u3000\u3000\u3000\u3000\u3000)", 480, 257, 
									9);
					__setColor(app, 0xFF7676);
					drawString_sub(app, "挑戦１回ごとにこのデータにセーブされます", 480, 257, 
									9);
				} else {
					__setColor(app, 0xFF7676);
					drawString_sub(app, "Each time the game is challenged, the game will be saved.", 480, 257, 
									9);
				}
			}
		} else if(app.sys_menu_pha==KEY_DIR_14) {
			fillRectRGB(0, 0, 960, 640, 
						0x7F000000, 
						0, 1);
			window_draw(app, 8, 205, 944, 230, 8, 5, 100);
			__setColor(app, 0xFFFFFF);
			setShadowColor(app, 0);
			if(gameSystem.japan) {
				a[0] = $"データ．{get_str_large_num(app, app.menu_sel+1, 1)}にセーブできませんでした｡";
				drawString_sub(app, a[0], 480, 298-4, 9);
				drawString_sub(app, "空き容量や設定等をご確認ください。", 480, 302+18, 9);
			} else {
				a[0] = $"Cannot save to File { get_str_large_num(app, app.menu_sel+1, 1)}.";
				drawString_sub(app, a[0], 480, 298-4, 9);
				drawString_sub(app, "Please check available space or device settings.", 480, 302+18, 9);
			}
			draw_ptn(app, 281, 900+2, 350+5 + app.sysTim / 4 % 5);
			// Key 14 is registered over the whole screen so that a tap anywhere dismisses the
			// message.
			sys_key_req(14, -screen_ofx, -screen_ofy, screen_width, 
						screen_height, 1, 2);
		} else {
			fillRectRGB(0, 0, 960, 640, 
						0x7F000000, 
						0, 1);
			window_draw(app, 8, 205, 
						944, 
						230, 8, 5, 100);
			__setColor(app, 0xFFFFFF);
			setShadowColor(app, 0);
			if(gameSystem.japan) {
				if(app.kakin_gatya_flg==0) {
					a[0] = $"データ．{get_str_large_num(app, app.menu_sel+1, 1)}にセーブしました｡";
					drawString_sub(app, a[0], 480, 310-3, 9);
				} else {
					a[0] = $"データ．{get_str_large_num(app, app.menu_sel+1, 1)}にセーブしました｡";
					drawString_sub(app, a[0], 480, 280-3, 9);
					drawString_sub(app, "(\u3000\u3000\u3000\u3000\u3000\u3000\u3000\u3000\u3000\u3000\u3000\u3000\u3000\u3000\u3000\u3000\u3000\u3000\u3000\u3000\u3000\u3000\u3000\u3000\u3000\u3000\u3000\u3000\u3000\u3000\u3000\u3000\u3000\u3000\u3000", 480, 310-3, 
									9);
					drawString_sub(app, "\u3000\u3000\u3000\u3000\u3000\u3000\u3000\u3000\u3000\u3000\u3000\u3000\u3000\u3000\u3000\u3000\u3000\u3000\u3000\u3000\u3000\u3000\u3000\u3000)", 480, 340-3, 9);
					__setColor(app, 0xFF7676);
					drawString_sub(app, " たるもふに１回挑戦するたびにセーブが行われます。データ破損を防ぐため、", 480, 310-3, 
									9);
					drawString_sub(app, "たるもふ中は電源を切ったりしないようお願いします ", 480, 340-3, 9);
				}
			} else {
				if(app.kakin_gatya_flg==0) {
					a[0] = $"Saved to File { get_str_large_num(app, app.menu_sel+1, 1)}.";
					drawString_sub(app, a[0], 480, 310-3, 9);
				} else {
					a[0] = $"Saved to File { get_str_large_num(app, app.menu_sel+1, 1)}.";
					drawString_sub(app, a[0], 480, 280-3, 9);
					__setColor(app, 0xFF7676);
					drawString_sub(app, "Each time the game is challenged, the game will be saved.", 480, 310-3, 
									9);
					drawString_sub(app, "To prevent data corruption, do not turn off the device while playing.", 480, 340-3, 
									9);
				}
			}
			draw_ptn(app, 281, 900+2, 350+5 + app.sysTim / 4 % 5);
			sys_key_req(14, -screen_ofx, -screen_ofy,
						screen_width, 
						screen_height, 1, 2);
		}
	}

	/// <summary>
	/// Registered as the menu's return handler and also called directly from menu_save_ctrl. At
	/// KEY_DIR_11 it restores the backed-up selection and closes the menu, returning to the shop,
	/// review or gacha screen if one is pending. At KEY_DIR_12 it only steps back from the
	/// confirmation to the slot list.
	/// </summary>
	void menu_save_ret(gameSystem.GameLib app)
	{
		this.kakin_point_henkou = false;
		// 課金ショップ開始もしくは強制再描画が必要なら、cptDrwを再設定しないとダメ
		if(app.kakin_shop_flg==2 || app.kakin_shop_flg==3 || app.kakin_gatya_flg>0) {
			app.cptDrw |= 67108864;
		}
		if(app.sys_menu_pha==KEY_DIR_11) {
			app.selNum = app.bk_selNum;
			app.selVec = app.bk_selVec;
			app.selMax = app.bk_selMax;
			app.selXlen = app.bk_selXlen;
			app.selLoopMode = app.bk_selLoopMode;
			sel_ctrl_sub_init(app, 2, app.selSys, 5, 2, 1);
			app.sub_cock_draw_cancel_flg = 0;
			// Shop state 2 returns to the shop as state 1, and the shop's saved selection is
			// restored from selOpt, selUse and selSubMnu.
			if(app.kakin_shop_flg==2) {
				app.kakin_shop_flg = 1;
				app.sftKeyChg = 3;
				app.sftKeyChg2 = 0;
				if(app.selUse==0) {
					if(gameSystem.japan) {
						app.menu_title = "購入";
					} else {
						app.menu_title = "Buy";
					}
				} else {
					if(gameSystem.japan) {
						app.menu_title = "課金ショップ";
					} else {
						app.menu_title = "Online Shop";
					}
				}
				app.review_flg = 0;
				app.kakin_jump_flg = 0;
				app.map_rewrite_flg = 1;
				app.selSys = app.selOpt;
				app.selGrp = app.selUse;
				app.selAsk = app.selSubMnu;
				kakin_sel_ctrl_init(app, app.selGrp);
				this.interstitial_request_cancel_flg = 1;
			} else if(app.review_flg!=0) {
				if(gameSystem.japan) {
					app.menu_title = "レビュー";
				} else {
					app.menu_title = "Review";
				}
			} else if(app.kakin_gatya_flg>0) {
				app.selSys = app.selOpt;
				app.selGrp = app.selUse;
				app.selAsk = app.selSubMnu;
				if(app.selItm!=1) {
					app.kakin_gatya_flg = (byte)0;
				}
				kakin_sel_ctrl_init(app, app.selGrp);
				this.interstitial_request_cancel_flg = 1;
			} else {
				// Without shop, review or gacha, the system menu cursor is set to entry 10, or to
				// 9 when kakin_shop_flg is 3.
				app.selMnu = 10;
				if(app.kakin_shop_flg==3) {
					app.selMnu = 9;
				}
			}
			// Runs on every exit from the slot list, after the mode-specific restore above.
			this.interstitial_request_flg = 1;
			interstitial_req(app, -1);
			kill_menu();
		} else if(app.sys_menu_pha==KEY_DIR_12) {
			app.sys_menu_pha = KEY_DIR_11;
			if(app.clr_save_flg!=0) {
				app.sftKeyChg = 9;
			}
			app.sftKeyChg2 = 0;
		}
	}

	/// <summary>
	/// Mirrors menu_save_init for loading, with selSys 1. It starts in phase KEY_DIR_7 and, from
	/// the title, switches gamPha to KEY_DIR_7 and calls menu_bup_img_set.
	/// </summary>
	void menu_load_init(gameSystem.GameLib app)
	{
		app.bk_selNum = app.selNum;
		app.bk_selVec = app.selVec;
		app.bk_selMax = app.selMax;
		app.bk_selXlen = app.selXlen;
		app.bk_selLoopMode = app.selLoopMode;
		app.menu_csr = (int)app.sys_save[4];
		app.selSys = 1;
		app.menu_idx_start = app.menu_csr;
		save_item_make(app);
		
		app.sftKeyChg = 3;
		app.genFlg = (sbyte)0;
		app.selGrp = 1;
		if(app.title_jump==0) {
			add_menu(new Delegate(this.menu_load_ctrl), new Delegate(this.menu_load_draw), new Delegate(this.menu_load_ret));
			app.sub_cock_draw_cancel_flg = 1;
		} else {
			app.sftKeyChg2 = 0;
			app.gamPha = KEY_DIR_7;
			menu_bup_img_set(app);
		}
		app.selEqu = 3;
		if(app.menu_csr>=app.selEqu) {
			app.menu_csr = (int)0;
		}
		if(gameSystem.japan) {
			app.menu_title = "ロード";
		} else {
			app.menu_title = "Load";
		}
		app.menu_pos_add_x = 0;
		app.menu_pos_spd_x = 0;
		app.menu_flick_jump_idx = -1;
		app.menu_flick_jump_csr = -1;
		page_window_touch_init(app);
		app.sys_menu_pha = KEY_DIR_7;
		int up;
	}
}
