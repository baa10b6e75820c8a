/*
 * Runs one frame of the in-game menu from the shared GameLib state. It checks modes in a fixed
 * priority: the open/close countdown, the item-target screen, the companion-skill target screen,
 * an open submenu (driven through menu_exec), and finally the top-level menu list. Input comes
 * from the frame's trigger bits in app.joyTrg, and which screen is active comes from the bits of
 * app.mnuFlg. Using an item or skill changes character values kept in app.scr_hensu at fixed base
 * offsets plus a character id. HP is handled through the sint_get2/sint_add2/sint_set2 pair of
 * slots 394+id and 1115+id. Results are reported through snd_req_sub and dialog, and the last step
 * ORs mnuFlg into cptDrw so drawing follows this frame's menu state.
 */
using System;
using UnityEngine;

//--------------------- gameSystem_menu
public partial class gameSystem : MonoBehaviour {
	/// <summary>
	/// Called once per frame. Every branch reads the same joyTrg snapshot, so at most one mode
	/// reacts to a given press.
	/// </summary>
	void menu_ctrl(GameLib app) {

		int		i, j, k, e;
		// Records a touch-style pick: 0 means none, 1 means act on the touched target or entry,
		// and 2 or 3 choose max_use_mode 0 or 1 on the item screen.
		int		pos = 0;

		// Unless bit 0x100000 is set and while the shop flag is 0 or 2, soft keys use layout 3.
		// Because && binds tighter than ||, the layout drops to 0 either when entry 10 is selected
		// with an effect drawing or whenever the menu is still sliding horizontally.
		if ((app.mnuFlg & 0x100000) == 0) {
			if (app.kakin_shop_flg == 0 || app.kakin_shop_flg == 2) {
				app.sftKeyChg = 3;
				if (app.selMnu == 10 && app.efe_draw_flg != 0 || app.menu_pos_spd_x != 0) {
					app.sftKeyChg = 0;
				}
			}
		}
		// Packs a countdown above bit 4 and a bust-image index in the low bits, each masked with
		// KEY_DIR_1. Each call decrements the countdown and repacks it. On the call where it
		// reaches 0, the image for index 0 to 3 is loaded and the flag is cleared. Any other index
		// clears the flag without loading anything.
		if (menu_stat_img_set_flg != 0) {
			j = (menu_stat_img_set_flg >> 4) & KEY_DIR_1;
			k = menu_stat_img_set_flg & KEY_DIR_1;
			j--;
			if (j == 0) {
				if (k == 0) {
					image_ptn_set_name_png(app, "set1", 4, bup00_ptn, 696, 0, KEY_ALL_WORK_IDX);
				} else if (k == 1) {
					image_ptn_set_name_png(app, "set1", 4, bup01_ptn, 743, 1, KEY_ALL_WORK_IDX);
				} else if (k == 2) {
					image_ptn_set_name_png(app, "set1", 4, bup02_ptn, 791, 2, KEY_ALL_WORK_IDX);
				} else if (k == 3) {
					image_ptn_set_name_png(app, "set1", 4, bup03_ptn, 838, 3, KEY_ALL_WORK_IDX);
				}
				menu_stat_img_set_flg = 0;
			} else {
				menu_stat_img_set_flg = (sbyte) (((j & KEY_DIR_1) << 4) | (k & KEY_DIR_1));
			}
		}
		// A nonzero menu_act_time means the menu is animating, and soft keys are hidden meanwhile.
		// A negative value only counts up toward zero. A positive value counts down, and the frame
		// it hits zero closes the menu: flags are cleared, a map redraw is requested, and the
		// 0x100 trigger is consumed so the same press does not act again.
		if (app.menu_act_time != 0) {
			app.sftKeyChg = 0;
			if (app.menu_act_time < 0) {
				app.menu_act_time++;
			} else if (app.menu_act_time > 0) {
				app.menu_act_time--;
				if (app.menu_act_time == 0) {
					app.map_rewrite_flg = 1;
					app.mnuFlg = 0;
					shared_data.key_spr_not_draw = 0;
					app.cptDrw &= ~(0x20);
					app.scr_hensu[7] = 0;
					app.joyTrg &= ~0x00000100;
					app.sftKeyChg = 2;
					// Leaving the menu in phase KEY_DIR_SC_DN kills all menu returns and holds
					// player movement for 5 frames. Soft key layout 2 becomes 5 when scr_flg[138]
					// is set.
					if (app.gamPha == KEY_DIR_SC_DN) {
						kill_menu_ret_all(app);
						app.sftKeyChg2 = 0;
						if (app.scr_flg[138] != 0) {
							app.sftKeyChg2 = 5;
						}
						app.ply_next_pos_wait = 5;
					} else if (app.btl_jump != 0) {
						kill_menu_ret_all(app);
						app.btl_jump = 0;
						app.sftKeyChg = 0;
						app.sftKeyChg2 = 0;
						sel_ctrl_sub_init(app, 2, app.selBtlBk, 8, 4, 1);
						app.ply_stat_draw_flg = 1;
						app.sync_time = 80;
						app.ply_stat_draw_flg = 2;
						shared_data.key_spr_not_draw = 1;
						shared_data.sys_window_flg |= KEY_DIR_18;
						menu_bup_sub_img_del(app);
					}
				}
			}
		} else if ((app.mnuFlg & 0x10000080) != 0) {
            // アイテム効果選択画面処理
			if (app.use_item_wait_cnt != 0) {
				if (app.use_item_wait_cnt > KEY_DIR_1) {
					app.use_item_wait_cnt--;
				}
				if (app.use_item_wait_cnt <= KEY_DIR_1 && (app.joyTrg & 0x8500) != 0) {
					if ((app.joyTrg & _KEY_DIR_SOFT1) != 0) {
						snd_req_sub(app, KEY_DIR_8, 1);
					} else {
						snd_req_sub(app, KEY_DIR_8, 1);
					}
					// Dismissing clears all item-use state. If the item list is now empty, the
					// system cursor goes back to 0 and the group cursor is reinitialised with 5
					// entries.
					app.use_item_wait_cnt = 0;
					app.use_item_num = -1;
					app.use_item_chr = -1;
					app.item_use_mode = 0;
					app.mnuFlg &= ~0x00000080;
					efe_all_reset(0, 0);
					if (app.have_item_list_max <= 0) {
						app.selSys = 0;
						sel_ctrl_init(app, 1, app.selGrp, 5);
					}
					app.sub_cock_draw_cancel_flg = 0;
					app.sftKeyChg2 = 0;
				}
			} else if ((app.mnuFlg & 0x10000000) != 0 && app.genFlg != 0) {
				if (app.selEqu != 0x270f && app.selEqu > 0) {
					app.selEqu--;
				}
				if (app.selEqu == 0) {
					if (app.genCnt != app.selOpt) {
						if (app.selOpt < 0) {
							app.genCnt--;
						} else if (app.selOpt > 0) {
							app.genCnt++;
						}
					} else {
						app.selEqu = 0x270f;
					}
				} else if (app.selEqu == 0x270f && app.genCnt == app.selOpt && (app.joyTrg & 0x8500) != 0) {
					snd_req_sub(app, KEY_DIR_8, 1);
					app.scr_hensu[KEY_DIR_25 + app.genFlg - 1] += (short) app.genCnt;
					if (app.scr_hensu[KEY_DIR_25 + app.genFlg - 1] < 0) {
						app.scr_hensu[KEY_DIR_25 + app.genFlg - 1] = 0;
					} else if (app.scr_hensu[KEY_DIR_25 + app.genFlg - 1] > 100) {
						app.scr_hensu[KEY_DIR_25 + app.genFlg - 1] = 100;
					}
					app.genFlg = 0;
					if (get_have_item_num(app, app.use_item_num, 0) == 0) {
						app.use_item_num = -1;
						app.use_item_chr = -1;
						app.item_use_mode = 0;
						app.mnuFlg &= ~0x10000000;
						efe_all_reset(0, 0);
						app.sub_cock_draw_cancel_flg = 0;
						if (app.have_item_list_max <= 0) {
							app.selSys = 0;
						}
					}
				}
			} else {
				// Touch input, taken only when neither 0x500 button fired. The 0x300000 bits map
				// to pos 2 or 3 (the mode buttons). The 0xfc000 bits pick a target slot and set
				// pos 1 so the item is used on it at once.
				if ((app.joyTrg & 0x500) == 0 && (app.joyTrg & 0x3fc000) != 0) {
					if ((app.joyTrg & 0x300000) != 0) {
						pos = 2 + get_sc_key_idx(app.joyTrg & 0x300000) - 6;
					} else {
						j = get_sc_key_idx(app.joyTrg & 0xfc000);
						if (app.selUse != j) {
							app.selUse = j;
							if (app.item_use_mode == 2) {
								pos = 1;
							} else {
								// Outside mode 2 the target cursor is rebuilt over player_max
								// slots so it follows the touched slot.
								sel_ctrl_init(app, 1, app.selUse, app.player_max);
								pos = 1;
							}
						} else {
							pos = 1;
						}
					}
				}
				if ((app.joyTrg & 0x500) != 0 || pos != 0) {
					string	diaStr;
					// n makes the success sound play once per use even when several targets or
					// copies take effect. kos is how many copies one use applies: 1, or the
					// scr_flg[660 + item id] value in max-use mode.
					int		n = 0;
					int		kos = 1;
					int		g = 0;
					bool	item_used = false;
					// A use needs the select trigger while max_use_flg is not 2, or a touch on a
					// slot. Mode 1 accepts any slot, while mode 2 refuses slot 0.
					if ((app.joyTrg & _KEY_DIR_SELECT) != 0 && app.max_use_flg != 2 || pos == 1) {
						if (app.item_use_mode == 1 || (app.selUse != 0 && app.item_use_mode == 2)) {
							if (app.max_use_flg != 0) {
								app.max_use_flg = 1;
							}
							if (app.max_use_mode != 0) {
								kos = app.scr_flg[660 + app.have_item_list[app.itemIdx]];
							}
							// flg starts at 1, so any kind that does not clear it counts as
							// consumed. cnt marks that something took effect (otherwise the cancel
							// sound plays). exp_cnt counts copies that had effect. sel_cnt marks
							// kind 70, which must not enter the used-up wait state.
							int flg = 1;
							int player = 0;
							int cnt = 0;
							int sel_cnt = 0;
							int exp_cnt = 0;
							app.joy_wait = 3;
							// Column 0 of the item row holds flag bits. The KEY_DIR_2 bit makes
							// the item usable here, and the KEY_DIR_18 and USER_KEY_BUTTON_MAX
							// bits decide below whether it can be consumed. Column 2 selects the
							// effect branch.
							sbyte work_00 = (sbyte)item_dat_tbl[app.have_item_list[app.itemIdx]][0];
							if (app.item_use_mode != 4) {
								if ((work_00 & KEY_DIR_2) != 0) {
									int kind = item_dat_tbl[app.have_item_list[app.itemIdx]][2];
									int add, work_06;
									short			wxHpMp;
									int col = 100;
									int col_all = 0;
									short work_08 = 1;
									// scr_hensu[269 + slot] maps a party slot to a character id. A
									// negative id is an empty slot and is skipped in the loops.
									k = app.scr_hensu[269 + app.selUse];
									// HP items: kinds up to 8. Kinds 6 and above walk every party
									// slot, and lower kinds only the selected slot. Targets at 0
									// HP or already at the chr_para_get(...,8) maximum clear flg
									// and gain nothing. For example, max 500, HP 450 and a heal of
									// 100 give 550, which is clamped to 500.
									if (kind <= 8) {
										if (kind >= 6) {
											work_08 = app.player_max;
										}
										for (i = 0; i < kos; i++) {
											player = 0;
											j = 0;
											for (; j < work_08; j++) {
												if (work_08 > 1) {
													e = j;
												} else {
													e = app.selUse;
												}
												k = app.scr_hensu[269 + e];
												if (k < 0) {
													continue;
												}
												add = chr_para_get(app, k, 8);
												if (sint_get2(app, app.scr_hensu, 394 + k, 1115 + k) < add) {
													if (sint_get2(app, app.scr_hensu, 394 + k, 1115 + k) > 0) {
														wxHpMp = item_heal_hp_add_tbl[kind - 1];
														sint_add2(app, app.scr_hensu, 394 + k, 1115 + k, wxHpMp);
														if (sint_get2(app, app.scr_hensu, 394 + k, 1115 + k) > add) {
															sint_set2(app, app.scr_hensu, 394 + k, 1115 + k, add);
														}
														app.cptDrw |= 2;
														if (n == 0) {
															snd_req_sub(app, KEY_DIR_2, 1);
															n = 1;
														}
														cnt = 1;
														player++;
													} else {
														flg = 0;
													}
												} else {
													flg = 0;
												}
											}
											// A repetition that helped nobody stops the loop when
											// several copies are being applied. That way exp_cnt
											// only counts copies that had an effect, and it later
											// becomes the number consumed.
											if (player != 0) {
												exp_cnt++;
											} else if (kos > 1) {
												break;
											}
										}
										if (exp_cnt == 0) {
											app.dialogFlg = 2;
											if (japan) {
												dialog(app, "すでに最大値なので使用できません！");
											} else {
												dialog(app, "Already at max!");
											}
										}
									} else if (kind <= KEY_DIR_SC_DN) {
										if (sint_get2(app, app.scr_hensu, 394 + k, 1115 + k) > 0) {
											for (i = 0; i < kos; i++) {
												player = 0;
												add = (short) (app.scr_hensu[418 + k] + app.scr_hensu[554 + k] + app.scr_hensu[730 + k]);
												if (app.scr_hensu[410 + k] < add) {
													wxHpMp = item_heal_mp_add_tbl[kind - 9];
													app.scr_hensu[410 + k] += wxHpMp;
													if (app.scr_hensu[410 + k] > add) {
														app.scr_hensu[410 + k] = (short) add;
													}
													app.cptDrw |= 2;
													if (n == 0) {
														snd_req_sub(app, KEY_DIR_2, 1);
														n = 1;
													}
													cnt = 1;
													player++;
												} else {
													flg = 0;
												}
												if (player != 0) {
													exp_cnt++;
												} else if (kos > 1) {
													break;
												}
											}
											if (exp_cnt == 0) {
												app.dialogFlg = 2;
												if (japan) {
													dialog(app, "すでに最大値なので使用できません！");
												} else {
													dialog(app, "Already at max!");
												}
											}
										} else {
											flg = 0;
											app.dialogFlg = 2;
											if (japan) {
												dialog(app, "使用できません！");
											} else {
												dialog(app, "Cannot use!");
											}
										}
									} else if (kind <= KEY_DIR_5) {
										if (kind >= KEY_DIR_4) {
											work_08 = app.player_max;
										}
										for (i = 0; i < kos; i++) {
											player = 0;
											j = 0;
											for (; j < work_08; j++) {
												if (work_08 > 1) {
													e = j;
												} else {
													e = app.selUse;
												}
												k = app.scr_hensu[269 + e];
												if (k < 0) {
													continue;
												}
												if (sint_get2(app, app.scr_hensu, 394 + k, 1115 + k) > 0) {
													flg = 2;
													add = chr_para_get(app, k, 8);
													if (sint_get2(app, app.scr_hensu, 394 + k, 1115 + k) < add) {
														work_06 = item_heal_hmp_add_tbl[0][kind - 14];
														sint_add2(app, app.scr_hensu, 394 + k, 1115 + k, work_06);
														if (sint_get2(app, app.scr_hensu, 394 + k, 1115 + k) > add) {
															sint_set2(app, app.scr_hensu, 394 + k, 1115 + k, add);
														}
													} else {
														flg--;
													}
													add = (short) (app.scr_hensu[418 + k] + app.scr_hensu[554 + k] + app.scr_hensu[730 + k]);
													if (app.scr_hensu[410 + k] < add) {
														wxHpMp = (short) item_heal_hmp_add_tbl[1][kind - 14];
														app.scr_hensu[410 + k] += wxHpMp;
														if (app.scr_hensu[410 + k] > add) {
															app.scr_hensu[410 + k] = (short) add;
														}
													} else {
														flg--;
													}
													if (flg != 0) {
														flg = 1;
														app.cptDrw |= 2;
														if (n == 0) {
															snd_req_sub(app, KEY_DIR_2, 1);
															n = 1;
														}
														cnt = 1;
														player++;
													}
												}
											}
											if (player != 0) {
												exp_cnt++;
											} else if (kos > 1) {
												break;
											}
										}
										if (exp_cnt == 0) {
											app.dialogFlg = 2;
											if (japan) {
												dialog(app, "すでに最大値なので使用できません！");
											} else {
												dialog(app, "Already at max!");
											}
										}
									} else if (kind == KEY_DIR_7) {
										if ((app.scr_hensu[864 + k] & SYS_KEY_BUTTON_OFF) != 0) {
											app.scr_hensu[864 + k] &= ~0x200;
											app.cptDrw |= 2;
											snd_req_sub(app, KEY_DIR_16, 1);
											cnt = 1;
										} else {
											flg = 0;
											app.dialogFlg = 2;
											if (japan) {
												dialog(app, "使用できません！");
											} else {
												dialog(app, "Cannot use!");
											}
										}
									} else if (kind == KEY_DIR_8) {
										if ((app.scr_hensu[864 + k] & SYS_KEY_BUTTON_MOVE_END) != 0) {
											app.scr_hensu[864 + k] &= ~0x400;
											app.cptDrw |= 2;
											snd_req_sub(app, KEY_DIR_16, 1);
											cnt = 1;
										} else {
											flg = 0;
											app.dialogFlg = 2;
											if (japan) {
												dialog(app, "使用できません！");
											} else {
												dialog(app, "Cannot use!");
											}
										}
									} else if (kind == KEY_DIR_6) {
										if ((app.scr_hensu[864 + k] & 40448) != 0) {
											int	work = 0;
											app.scr_hensu[864 + k] &= (short) (work ^ 16384);
											app.cptDrw |= 2;
											snd_req_sub(app, KEY_DIR_16, 1);
											cnt = 1;
											app.dialogFlg = 2;
											if (japan) {
												if (get_have_item_num(app, app.use_item_num, 0) <= 1) {
													app.diaSubStr = string.Format("{0}を使い切りました｡", item_nam_tbl[app.use_item_num]);
												}
												dialog(app, "状態異常が回復しました。");
											} else {
												if (get_have_item_num(app, app.use_item_num, 0) <= 1) {
													app.diaSubStr = string.Format("{0} used up.", e_item_nam_tbl[app.use_item_num]);
												}
												dialog(app, "Abnormal status cured!");
											}
										} else {
											flg = 0;
											app.dialogFlg = 2;
											if (japan) {
												dialog(app, "使用できません！");
											} else {
												dialog(app, "Cannot use!");
											}
										}
									} else if (kind == KEY_DIR_MAX) {
										if ((app.scr_hensu[864 + k] & 40448) != 0) {
											app.scr_hensu[864 + k] &= (int) 0x00006000;
											app.cptDrw |= 2;
											snd_req_sub(app, KEY_DIR_16, 1);
											cnt = 1;
											app.dialogFlg = 2;
											if (japan) {
												if (get_have_item_num(app, app.use_item_num, 0) <= 1) {
													app.diaSubStr = string.Format("{0}を使い切りました｡", item_nam_tbl[app.use_item_num]);
												}
												dialog(app, "状態異常が回復しました。");
											} else {
												if (get_have_item_num(app, app.use_item_num, 0) <= 1) {
													app.diaSubStr = string.Format("{0} used up.", e_item_nam_tbl[app.use_item_num]);
												}
												dialog(app, "Abnormal status cured!");
											}
										} else {
											flg = 0;
											app.dialogFlg = 2;
											if (japan) {
												dialog(app, "使用できません！");
											} else {
												dialog(app, "Cannot use!");
											}
										}
									} else if (kind == 72) {
										if ((app.scr_hensu[864 + k] & 0x2000) != 0) {
											app.scr_hensu[864 + k] &= ~0x2000;
											app.cptDrw |= 2;
											snd_req_sub(app, KEY_DIR_16, 1);
											cnt = 1;
										} else {
											flg = 0;
											app.dialogFlg = 2;
											if (japan) {
												dialog(app, "使用できません！");
											} else {
												dialog(app, "Cannot use!");
											}
										}
									} else if (kind == 61) {
										if (sint_get2(app, app.scr_hensu, 394 + k, 1115 + k) > 0) {
											if ((app.scr_hensu[864 + k] & 0x4000) == 0) {
												app.scr_hensu[864 + k] |= 0x4000;
												app.scr_hensu[1029 + k] = 0;
												app.cptDrw |= 2;
												snd_req_sub(app, KEY_DIR_16, 1);
											} else if (fly_down_chk(app, btl_narabi_idx_get(app, k)) != 0) {
												app.scr_hensu[864 + k] &= ~0x4000;
												app.scr_hensu[1029 + k] = 0;
												app.cptDrw |= 2;
												snd_req_sub(app, KEY_DIR_16, 1);
											} else {
												flg = 0;
												app.dialogFlg = 2;
												if (japan) {
													dialog(app, "効果がありませんでした!");
												} else {
													dialog(app, "No effect!");
												}
											}
										} else {
											flg = 0;
											app.dialogFlg = 2;
											if (japan) {
												dialog(app, "使用できません!");
											} else {
												dialog(app, "Cannot use!");
											}
										}
									} else if (kind == KEY_DIR_24) {
										app.scr_hensu[1095] = 0;
										app.scr_hensu[1094] = 200;
										app.scr_hensu[1094] *= cel_move_cnt;
										snd_req_sub(app, KEY_DIR_16, 1);
										cnt = 1;
										app.scr_hensu[3] = KEY_DIR_23;
										app.scr_hensu[0] = 1;
										app.map_rewrite_flg = 1;
										app.mnuFlg = 0;
										app.scr_hensu[7] = 0;
										app.sftKeyChg = 0;
										app.sftKeyChg2 = 0;
										app.not_flip_cnt = 2;
										app.encount_off_mode = 0;
										kill_menu_ret_all(app);
										menu_bup_img_delete(app);
										shared_data.key_spr_not_draw = 0;
									} else if ((kind >= KEY_DIR_17 && kind < KEY_DIR_24) || kind == 71) {
										if (sint_get2(app, app.scr_hensu, 394 + k, 1115 + k) > 0) {
											int stat_max = 9999;
											if (kind == KEY_DIR_17) {
												stat_max = 99999;
											} else if (kind == KEY_DIR_18) {
												stat_max = 9999;
											}
											int stat_max_cnt = 0;
											// Multi-stat items. KEY_DIR_23 adds 5 to stats 2..5
											// and kind 71 adds 10 to stats 0 and 1 (caps 99999 and
											// 9999). A stat grows only while both its get_stat
											// mode-0 and mode-2 values are under the cap.
											// stat_max_cnt counts stats whose mode-2 value has
											// reached it.
											if (kind == KEY_DIR_23 || kind == 71) {
												int exp1 = 0;
												work_08 = 5;
												for (i = 0; i < kos; i++) {
													player = 0;
													if (kind == KEY_DIR_23) {
														j = 0;
														for (; j < 4; j++) {
															col = get_stat(app, k, 2 + j, 0);
															col_all = get_stat(app, k, 2 + j, 2);
															if (col < stat_max && col_all < stat_max) {
																stat_add_set(app, k, 2 + j, work_08, 1);
																player++;
															} else if (col_all >= stat_max) {
																stat_max_cnt++;
															}
														}
													} else {
														work_08 = 10;
														if (get_stat(app, k, 0, 0) < 99999 && get_stat(app, k, 0, 2) < 99999) {
															stat_add_set(app, k, 0, 10, 1);
															player++;
														} else if (get_stat(app, k, 0, 2) >= 99999) {
															stat_max_cnt++;
														}
														if (get_stat(app, k, 1, 0) < 9999 && get_stat(app, k, 1, 2) < 9999) {
															stat_add_set(app, k, 1, 10, 1);
															player++;
														} else if (get_stat(app, k, 1, 2) >= 9999) {
															stat_max_cnt++;
														}
													}
													if (player != 0) {
														exp_cnt++;
														// exp1 totals the amount shown in the message. For
														// example, three copies of KEY_DIR_23 that each take
														// effect report an increase of 15.
														exp1 += work_08;
													} else if (kos > 1) {
														break;
													}
												}
												app.dialogFlg = 2;
												if (exp_cnt == 0) {
													flg = 0;
													if (japan) {
														// The "base value at maximum" message is used only
														// when every stat covered (4 or 2) is capped in mode
														// 2. Otherwise the plain "already at max" message is
														// shown.
														if ((kind == KEY_DIR_23 && stat_max_cnt < 4) || (kind == 71 && stat_max_cnt < 2)) {
															dialog(app, "すでに最大値なので使用できません！");
														} else {
															app.diaSubStr = "使用できません！";
															if (kind == KEY_DIR_23) {
																dialog(app, "全ステータスの基本値が最大値なので");
															} else {
																dialog(app, "ＨＰ、ＭＰの基本値が最大値なので");
															}
														}
													} else {
														if ((kind == KEY_DIR_23 && stat_max_cnt < 4) || (kind == 71 && stat_max_cnt < 2)) {
															dialog(app, "Already at max!");
														} else {
															app.diaSubStr = "Cannot use!";
															if (kind == KEY_DIR_23) {
																dialog(app, "All base parameters are at the maximum.");
															} else {
																dialog(app, "HP, MP & base parameters are at the maximum.");
															}
														}
													}
												} else {
													snd_req_sub(app, KEY_DIR_16, 1);
													cnt = 1;
													app.cptDrw |= 2;
													if (japan) {
														if (kind == KEY_DIR_23) {
															diaStr = string.Format("ＳＴＲ、ＶＩＴ、ＩＮＴ、ＳＰＤが{0}増加しました。", get_str_large_num(app, exp1, 1));
														} else {
															diaStr = string.Format("ＨＰ、ＭＰが{0}増加しました。", get_str_large_num(app, exp1, 1));
														}
														if (get_have_item_num(app, app.use_item_num, 0) <= 1) {
															app.diaSubStr = string.Format("{0}を使い切りました｡", item_nam_tbl[app.use_item_num]);
														}
														dialog(app, diaStr);
													} else {
														if (kind == KEY_DIR_23) {
															diaStr = string.Format("STR, VIT, INT & SPD increased by {0}!", get_str_large_num(app, exp1, 1));
														} else {
															diaStr = string.Format("HP & MP increased by {0}!", get_str_large_num(app, exp1, 1));
														}
														if (get_have_item_num(app, app.use_item_num, 0) <= 1) {
															app.diaSubStr = string.Format("{0} used up.", e_item_nam_tbl[app.use_item_num]);
														}
														dialog(app, diaStr);
													}
												}
											} else {
												// Single-stat items use index kind - KEY_DIR_17 into
												// both get_stat and the name tables (0 is Max HP
												// through 5 SPD). Gains are random: 10 to 14 for
												// KEY_DIR_17, 5 to 8 for KEY_DIR_18, and 1 to 3 for
												// the rest.
												String[]	paraJP = {"最大ＨＰ", "最大ＭＰ", "ＳＴＲ", "ＶＩＴ", "ＩＮＴ", "ＳＰＤ"};
												String[]	paraEG = {"Max HP", "Max MP", "STR", "VIT", "INT", "SPD"};
												int		exp = 0;
												for (i = 0; i < kos; i++) {
													player = 0;
													col = get_stat(app, k, 0 + kind - KEY_DIR_17, 0);
													col_all = get_stat(app, k, 0 + kind - KEY_DIR_17, 2);
													if (col < stat_max && col_all < stat_max) {
														work_08 = (short) (srnd(app) % 3 + 1);
														if (kind == KEY_DIR_17) {
															work_08 = (short) (srnd(app) % 5 + 10);
														} else if (kind == KEY_DIR_18) {
															work_08 = (short) (srnd(app) % 4 + 5);
														}
														stat_add_set(app, k, kind - KEY_DIR_17, work_08, 1);
														app.cptDrw |= 2;
														if (n == 0) {
															snd_req_sub(app, KEY_DIR_16, 1);
															n = 1;
														}
														cnt = 1;
														player++;
														exp += work_08;
													} else {
														flg = 0;
														// stat_max_cnt = 1 records that only the mode-2 base
														// value blocked the gain, which switches the message
														// to the base-value wording.
														if (col < stat_max && col_all >= stat_max) {
															stat_max_cnt = 1;
														}
													}
													if (player != 0) {
														exp_cnt++;
													} else if (kos > 1) {
														break;
													}
												}
												app.dialogFlg = 2;
												if (exp_cnt == 0) {
													if (japan) {
														if (stat_max_cnt == 0) {
															dialog(app, "すでに最大値なので使用できません！");
														} else {
															app.diaSubStr = "使用できません！";
															dialog(app, string.Format("{0}の基本値が最大値なので", paraJP[kind - KEY_DIR_17]));
														}
													} else {
														if (stat_max_cnt == 0) {
															dialog(app, "Already at max!");
														} else {
															app.diaSubStr = "Cannot use!";
															dialog(app, string.Format("The {0} base parameter is at the maximum,", paraEG[kind - KEY_DIR_17]));
														}
													}
												} else {
													if (japan) {
														diaStr = string.Format("{0}が{1}増加しました。", paraJP[kind - KEY_DIR_17], get_str_large_num(app, exp, 1));
														// Several copies may be consumed here, so the
														// used-up note compares the copies held minus
														// exp_cnt rather than testing for a single copy.
														if (get_have_item_num(app, app.use_item_num, 0) - exp_cnt <= 0) {
															app.diaSubStr = string.Format("{0}を使い切りました｡", item_nam_tbl[app.use_item_num]);
														}
													} else {
														diaStr = string.Format("{0} increased by {1}!", paraEG[kind - KEY_DIR_17], get_str_large_num(app, exp, 1));
														if (get_have_item_num(app, app.use_item_num, 0) - exp_cnt <= 0) {
															app.diaSubStr = string.Format("{0} used up.", e_item_nam_tbl[app.use_item_num]);
														}
													}
													dialog(app, diaStr);
												}
											}
										} else {
											flg = 0;
											app.dialogFlg = 2;
											if (japan) {
												dialog(app, "使用できません！");
											} else {
												dialog(app, "Cannot use!");
											}
										}
									} else if (kind == KEY_DIR_26) {
										app.scr_hensu[3] = KEY_DIR_19;
										app.scr_hensu[0] = 1;
										app.map_rewrite_flg = 1;
										app.mnuFlg = 0;
										app.scr_hensu[7] = 0;
										app.sftKeyChg = 0;
										app.sftKeyChg2 = 0;
										app.not_flip_cnt = 2;
										if (map_escape_tbl[app.scr_hensu[260]][0] < 0) {
											if (app.scr_hensu[264] == 0) {
												app.scr_hensu[264] = 2;
											}
											flg = 0;
										}
										app.item_use_mode = 0;
										if (app.scr_hensu[264] == 0) {
											app.ply_atr_now_eve = -1;
											app.bk_talk_id = -1;
										} else {
											flg = 0;
										}
										kill_menu_ret_all(app);
										menu_bup_img_delete(app);
										shared_data.key_spr_not_draw = 0;
									} else if (kind == 65) {
										if (app.scr_hensu[800 + k] > 0) {
											app.scr_hensu[800 + k] = 0;
											app.cptDrw |= 2;
											snd_req_sub(app, KEY_DIR_16, 1);
											cnt = 1;
										} else {
											flg = 0;
											app.dialogFlg = 2;
											if (japan) {
												dialog(app, "これ以上下げられません！");
											} else {
												dialog(app, "Cannot be lowered any further!");
											}
										}
									} else if (kind >= 66 && kind <= 69) {
										if (sint_get2(app, app.scr_hensu, 394 + k, 1115 + k) > 0) {
											for (i = 0; i < kos; i++) {
												player = 0;
												add = app.scr_hensu[792 + k];
												if (app.scr_hensu[800 + k] < add) {
													wxHpMp = item_skill_gage_add_tbl[kind - 66];
													app.scr_hensu[800 + k] += wxHpMp;
													if (app.scr_hensu[800 + k] > add) {
														app.scr_hensu[800 + k] = (short) add;
													}
													app.cptDrw |= 2;
													if (n == 0) {
														snd_req_sub(app, KEY_DIR_2, 1);
														n = 1;
													}
													cnt = 1;
													player++;
												} else {
													flg = 0;
												}
												if (player != 0) {
													exp_cnt++;
												} else if (kos > 1) {
													break;
												}
											}
											if (exp_cnt == 0) {
												app.dialogFlg = 2;
												if (japan) {
													dialog(app, "すでに最大値なので使用できません！");
												} else {
													dialog(app, "Already at max!");
												}
											}
										} else {
											flg = 0;
											app.dialogFlg = 2;
											if (japan) {
												dialog(app, "使用できません！");
											} else {
												dialog(app, "Cannot use!");
											}
										}
                                    } else if (kind == KEY_DIR_27) /* BOXレーダー */
                                    {
                                        // work_12 is the item count map_item_max_get gives for the
                                        // current map. work_11 counts chest-table entries on this
                                        // map whose bit is set in the tbx_bit_data_get flags. For
                                        // example, 5 items with 2 flagged leaves 3, stored in
                                        // code_put_work[0] for the message. A map with no items
                                        // stores 10 in slot 1093.
                                        int work_11 = 0;
                                        int work_12 = map_item_max_get(app, app.scr_hensu[260]);
                                        if (work_12 == 0) {
                                            app.scr_hensu[1093] = (short) (work_12 - work_11 + 10);
                                        } else {
                                            int og_tbx_flg = tbx_bit_data_get(app, app.scr_hensu[299]);
                                            for (i = 0; i < KEY_DIR_18; i++) {
                                                if (app.tbox_map_idx_tbl[i] == app.scr_hensu[260] && (og_tbx_flg & (1 << i)) != 0) {
                                                    work_11++;
                                                }
                                            }
                                            if (work_12 - work_11 > 0) {
                                                app.code_put_work[0] = (short) (work_12 - work_11);
                                                app.scr_hensu[1093] = KEY_DIR_16;
                                            } else {
                                                app.scr_hensu[1093] = KEY_DIR_6;
                                            }
                                        }
                                        app.dialogFlg = 2;
                                        j = 0;
                                        int rdr_val = 0;
                                        // The result code in slot 1093 picks the message. A code
                                        // matching none of KEY_DIR_26, KEY_DIR_6 or KEY_DIR_16
                                        // leaves rdr_val at 0, the "no chests here" message. flg
                                        // stays 1 except in the "cannot use here" case, so the
                                        // radar is consumed.
                                        if (app.scr_hensu[1093] == KEY_DIR_26) {
                                            flg = 0;
                                            if (japan) {
                                                dialog(app, "ここでは使用できません！");
                                            } else {
                                                dialog(app, "Cannot use here!");
                                            }
                                        } else {
                                            if (app.scr_hensu[1093] == KEY_DIR_6) {
                                                rdr_val = 3;
                                            } else if (app.scr_hensu[1093] == KEY_DIR_16) {
                                                rdr_val = 4;
                                            }
                                            if (japan) {
                                                if (rdr_val == 0) {
                                                    dialog(app, "ここには､宝箱はありません･･");
                                                } else if (rdr_val == 3) {
                                                    dialog(app, "ここの宝箱は全て収集済みです！");
                                                } else if (rdr_val == 4) {
                                                    dialog(app, string.Format("ここには､開けていない宝箱が{0}個あります！", app.code_put_work[0]));
                                                }
                                            } else {
                                                if (rdr_val == 0) {
                                                    dialog(app, "There are no treasure chests in the area...");
                                                } else if (rdr_val == 3) {
                                                    dialog(app, "All treasure chests in the area have been opened!");
                                                } else if (rdr_val == 4) {
                                                    dialog(app, string.Format("There are {0} unopened treasure chests in the area!", app.code_put_work[0]));
                                                }
                                            }
                                        }
									} else if (kind == 70) {
										sel_cnt = 1;
										if (k == 0) {
											flg = 0;
											app.dialogFlg = 2;
											if (japan) {
												dialog(app, "主人公には使用できません！");
											} else {
												dialog(app, "Cannot use on main character!");
											}
										} else {
											app.selEqu = 10;
											app.selOpt = 0;
											app.selOptSta = 0;
											app.genFlg = (sbyte)k;
											app.genCnt = 0;
											j = 0;
											for (; j < pre_item_para_chg_tbl.GetLength(0); j++) {
												if (pre_item_para_chg_tbl[j, 0] == app.have_item_list[app.itemIdx]) {
													app.selOpt = pre_item_para_chg_tbl[j, k];
													app.selOptSta = j;
													break;
												}
											}
										}
									} else if (kind == 62) {
										app.scr_hensu[1095] = 0;
										app.scr_hensu[1096] = 200;
										app.scr_hensu[1096] *= cel_move_cnt;
										snd_req_sub(app, KEY_DIR_16, 1);
										cnt = 1;
										app.scr_hensu[3] = KEY_DIR_28;
										app.scr_hensu[0] = 1;
										app.map_rewrite_flg = 1;
										app.mnuFlg = 0;
										app.scr_hensu[7] = 0;
										app.sftKeyChg = 0;
										app.sftKeyChg2 = 0;
										app.not_flip_cnt = 2;
										kill_menu_ret_all(app);
										menu_bup_img_delete(app);
										shared_data.key_spr_not_draw = 0;
									}
								} else {
									flg = 0;
									app.dialogFlg = 2;
									if (japan) {
										dialog(app, "使用できません！");
									} else {
										dialog(app, "Cannot use!");
									}
								}
							} else if (app.selUse != 0) {
								flg = 0;
							}
							// When no branch recorded an effect, the cancel sound gives feedback.
							if (cnt == 0) {
								snd_req_sub(app, KEY_DIR_8, 1);
							}
							// Consumption runs if flg survived or any copy took effect. Items
							// whose KEY_DIR_18 bit is set without USER_KEY_BUTTON_MAX are not
							// consumed and show the "cannot discard" dialog instead.
							if (flg != 0 || player > 0 || exp_cnt > 0) {
								if ((work_00 & KEY_DIR_18) == 0 || (work_00 & USER_KEY_BUTTON_MAX) != 0) {
									// item_chk_cnt carries the number of effective copies into
									// item_chk, and it is set only when more than zero copies took
									// effect.
									if (exp_cnt > 0) {
										app.item_chk_cnt = exp_cnt;
									}
									item_chk(app, app.have_item_list[app.itemIdx], 0);
									item_reset(app, 4, 2, 1);
									// When the last copy is gone, the screen enters the used-up
									// wait state for KEY_DIR_6 frames. This is skipped for kind
									// 70, after the menu closed, or while a dialog is up.
									if (get_have_item_num(app, app.use_item_num, 0) == 0) {
										if (sel_cnt == 0 && app.mnuFlg != 0 && app.dialogFlg == 0) {
											app.use_item_wait_cnt = KEY_DIR_6;
										}
										app.sftKeyChg2 = 0;
									}
								} else {
									app.dialogFlg = 2;
									if (japan) {
										dialog(app, "捨てられません！");
									} else {
										dialog(app, "Cannot discard!");
									}
								}
							}
							// A pending dialog sets not_flip_cnt to 1 for the next frame.
							if (app.dialogFlg != 0) {
								app.not_flip_cnt = 1;
							}
							item_used = true;
						}
					}
					if (!item_used) {
						// Without a use, pos 2 or 3 selects max_use_mode 0 or 1. With max_use_flg
						// at 2, a non-cancel press lands here and does nothing. Every other press
						// cancels item targeting and clears whichever screen bit, 0x80 or
						// 0x10000000, is active.
						if (pos >= 2 || (app.max_use_flg == 2 && (app.joyTrg & _KEY_DIR_SOFT1) == 0)) {
							if (pos == 2) {
								snd_req_sub(app, KEY_DIR_8, 1);
								app.max_use_mode = 0;
							} else if (pos == 3) {
								snd_req_sub(app, KEY_DIR_8, 1);
								app.max_use_mode = 1;
							}
						} else {
							snd_req_sub(app, KEY_DIR_8, 1);
							app.use_item_num = -1;
							app.use_item_chr = -1;
							app.item_use_mode = 0;
							if ((app.mnuFlg & 0x10000000) == 0) {
								app.mnuFlg &= ~0x00000080;
								app.sftKeyChg2 = 0;
							} else {
								app.mnuFlg &= ~0x10000000;
							}
							efe_all_reset(0, 0);
							app.sub_cock_draw_cancel_flg = 0;
						}
					}

					if (g == 0) {
						app.cptDrw |= 2;
					}
				} else if (app.max_use_flg == 2 && (app.joyTrg & 0xc0) != 0) {
					snd_req_sub(app, KEY_DIR_7, 1);
					app.max_use_mode = (sbyte) ((app.max_use_mode + 1) & 1);
				} else {
					// Moves the target cursor unless max_use_flg is 2. A 9-bit trigger that leaves
					// the cursor where it was swaps max_use_flg between 1 and 2: ~1 & 3 = 2 and ~2
					// & 3 = 1. A value of 0 is left alone.
					j = app.selUse;
					if (app.max_use_flg != 2) {
						app.selUse = sel_ctrl(app);
					}
					if (j == app.selUse && app.max_use_flg >= 1 && (app.joyTrg & 9) != 0) {
						snd_req_sub(app, KEY_DIR_7, 1);
						app.max_use_flg = (sbyte) (~app.max_use_flg & (1 | 2));
					}
				}
			}
		} else if ((app.mnuFlg & 0x2000) != 0) {
            // 仲間能力選択画面処理
			if (app.use_item_wait_cnt != 0) {
				if (app.use_item_wait_cnt > KEY_DIR_1) {
					app.use_item_wait_cnt--;
				}
				if (app.use_item_wait_cnt <= KEY_DIR_1 && (app.joyTrg & 0x8500) != 0) {
					if ((app.joyTrg & _KEY_DIR_SOFT1) != 0) {
						snd_req_sub(app, KEY_DIR_8, 1);
					} else {
						snd_req_sub(app, KEY_DIR_8, 1);
					}
					app.use_item_wait_cnt = 0;
					app.use_item_chr = -1;
					app.use_item_num = -1;
					app.item_use_mode = 0;
					app.mnuFlg &= ~0x00002000;
					efe_all_reset(0, 0);
					if (app.selMnu != 0) {
						app.show_chr_sel = 1;
						app.sub_cock_draw_cancel_flg = 0;
					}
				}
			} else {
				// A touched slot from the 0xfc000 bits selects the target and sets pos so the
				// skill is cast on it. Mode 5 rebuilds the sub-cursor over player_max slots.
				if ((app.joyTrg & 0x500) == 0 && (app.joyTrg & 0xfc000) != 0) {
					j = get_sc_key_idx(app.joyTrg & 0xfc000);
					if (app.selUse != j) {
						app.selUse = j;
						if (app.item_use_mode == 5) {
							sel_ctrl_sub_init(app, 1, app.selUse, app.player_max, 1, 1);
							pos = 1;
						} else {
							pos = 1;
						}
					} else {
						pos = 1;
					}
				}
				if ((app.joyTrg & 0x500) != 0 || pos != 0) {
					if ((app.joyTrg & _KEY_DIR_SELECT) != 0 || pos != 0) {
						if (app.item_use_mode == 5 || (app.selUse != 0 && app.item_use_mode == 6)) {
							int		work_08 = 0;
							int work_06, kind, kind2, work_09, work_10, work_04, work_07, work_11;
							int work = 0;
							app.joy_wait = 3;
							// Here have_item_list holds a skill id into skill_data_tbl. Columns 2,
							// 8 and 9 choose the effect. work_08 is the cost from
							// ace_shouhi_sp_get for the caster. work_10 is the heal from
							// heel_hp_damage_get using the caster's slots 498, 586 and 960.
							work_06 = app.have_item_list[app.itemIdx];
							kind = skill_data_tbl[work_06][2];
							kind2 = skill_data_tbl[work_06][8];
							work_09 = skill_data_tbl[work_06][9];
							work_08 = ace_shouhi_sp_get(app, btl_narabi_idx_get(app, app.use_item_chr), skill_data_tbl[work_06][0], work_06);
							work_10 = heel_hp_damage_get(app, app.scr_hensu[498 + app.use_item_chr] + app.scr_hensu[586 + app.use_item_chr] + app.scr_hensu[960 + app.use_item_chr], work_06, btl_narabi_idx_get(app, app.use_item_chr));
							// Healing (kind 10) and the KEY_DIR_6 cures hit only the selected slot
							// when column 3 is 0, and every party slot otherwise. Any other skill
							// walks only slot 0.
							if (kind == 10 || kind2 == KEY_DIR_6 || work_09 == KEY_DIR_6) {
								if (skill_data_tbl[work_06][3] == 0) {
									k = app.selUse;
									work_04 = k + 1;
								} else {
									k = 0;
									work_04 = app.player_max;
								}
							} else {
								k = 0;
								work_04 = 1;
							}
							work_07 = 0;
							e = 0;
							j = k;
							for (; j < work_04; j++) {
								e = app.scr_hensu[269 + j];
								// A KEY_DIR_6 cure removes bit 0x400 first and bit 0x200 only when
								// 0x400 was absent, so at most one of them is removed per target
								// per cast. A KEY_DIR_5 cure keeps only bit 0x4000.
								if (kind2 == KEY_DIR_6 || work_09 == KEY_DIR_6) {
									if ((app.scr_hensu[864 + e] & SYS_KEY_BUTTON_MOVE_END) != 0) {
										app.scr_hensu[864 + e] &= ~0x400;
										work_07++;
									} else if ((app.scr_hensu[864 + e] & SYS_KEY_BUTTON_OFF) != 0) {
										app.scr_hensu[864 + e] &= ~0x200;
										work_07++;
									}
								} else if (kind2 == KEY_DIR_5 || work_09 == KEY_DIR_5) {
									if ((app.scr_hensu[864 + e] & 40448) != 0) {
										app.scr_hensu[864 + e] &= (short) 0x00004000;
										work_07++;
									}
								} else if (kind2 == 250 || work_09 == 250) {
									app.scr_hensu[1095] = 0;
									app.scr_hensu[1094] = 200;
									app.scr_hensu[1094] *= cel_move_cnt;
									snd_req_sub(app, KEY_DIR_16, 1);
									app.scr_hensu[3] = KEY_DIR_23;
									app.scr_hensu[0] = 1;
									app.map_rewrite_flg = 1;
									app.mnuFlg = 0;
									app.scr_hensu[7] = 0;
									app.sftKeyChg = 0;
									app.sftKeyChg2 = 0;
									app.not_flip_cnt = 2;
									app.encount_off_mode = 1;
									app.scr_hensu[410 + app.scr_hensu[269 + app.show_chr]] -= (short) work_08;
									Update_Counter(app, 1101, 1);
									kill_menu_ret_all(app);
									menu_bup_img_delete(app);
									shared_data.key_spr_not_draw = 0;
									return;
								}
								// Heals only living targets, with the maximum capped at 99999.
								// Code 59 in column 8 heals a percentage instead: a max of 2000
								// and 30 in column 7 give 600.
								if (kind == 10 && work_10 > 0 && sint_get2(app, app.scr_hensu, 394 + e, 1115 + e) > 0) {
									work_11 = chr_para_get(app, e, 8);
									if (work_11 > 99999) {
										work_11 = 99999;
									}
									if (skill_data_tbl[work_06][8] == 59) {
										work_10 = work_11 * skill_data_tbl[work_06][7] / 100;
									}
									if (sint_get2(app, app.scr_hensu, 394 + e, 1115 + e) < work_11) {
										sint_add2(app, app.scr_hensu, 394 + e, 1115 + e, work_10);
										if (sint_get2(app, app.scr_hensu, 394 + e, 1115 + e) > work_11) {
											sint_set2(app, app.scr_hensu, 394 + e, 1115 + e, work_11);
										}
										work_07++;
									}
								}
							}
							app.cptDrw |= 2;
							// When no target changed, codes 133, KEY_DIR_5 and KEY_DIR_6 with a
							// zero heal amount show "cannot use". Everything else shows "already
							// at max". No cost is paid in either case.
							if (work_07 == 0) {
								if ((kind2 == 133 || kind2 == KEY_DIR_5 || kind2 == KEY_DIR_6) && work_10 == 0) {
									app.dialogFlg = 2;
									if (japan) {
										dialog(app, "使用できません！");
									} else {
										dialog(app, "Cannot use!");
									}
								} else {
									app.dialogFlg = 2;
									if (japan) {
										dialog(app, "すでに最大値なので使用できません！");
									} else {
										dialog(app, "Already at max!");
									}
								}
								snd_req_sub(app, KEY_DIR_8, 1);
							} else {
								snd_req_sub(app, KEY_DIR_2, 1);
								Update_Counter(app, 1101, 1);
								app.use_item_wait_cnt = 0;
								// The cost comes from the shown character's slot 410, the same
								// value the MP items restore. If what remains is below one more
								// cast's cost, the screen enters the wait state so it closes after
								// a press.
								app.scr_hensu[410 + app.scr_hensu[269 + app.show_chr]] -= (short) work_08;
								if (app.scr_hensu[410 + app.scr_hensu[269 + app.show_chr]] < work_08 && work == 0 && app.mnuFlg != 0 && app.dialogFlg == 0) {
									app.use_item_wait_cnt = KEY_DIR_6;
								}
							}
							if (app.dialogFlg != 0) {
								app.not_flip_cnt = 1;
							}
						}
					}
					// Cancel, or mode 6 with slot 0 selected, closes the skill-target screen.
					if ((app.joyTrg & _KEY_DIR_SOFT1) != 0 || (app.selUse == 0 && app.item_use_mode == 6)) {
						snd_req_sub(app, KEY_DIR_8, 1);
						app.mnuFlg &= ~0x00002000;
						app.item_use_mode = 0;
						efe_all_reset(0, 0);
						if (app.selMnu != 0) {
							app.show_chr_sel = 1;
							app.sub_cock_draw_cancel_flg = 0;
						}
					}
					app.cptDrw |= 2;
				} else {
					app.selUse = sel_ctrl(app);
				}
			}
		} else if ((app.mnuFlg & KEY_DIR_2) != 0) {
			app.cptDrw |= 2;
			bool	ret_done = false;
			if ((app.joyTrg & _KEY_DIR_SOFT1) != 0 || menu_ret_req_flg != 0) {
				if (menu_ret_cancel_flg == 0 && app.menu_pos_spd_x == 0) {
					menu_ret_req_flg = 0;
					// While the USER_KEY_BUTTON_MAX bits are set, back only removes bit 0x40 and,
					// in phase KEY_DIR_20, sets battle_flg again.
					if ((app.mnuFlg & USER_KEY_BUTTON_MAX) != 0) {
						snd_req_sub(app, KEY_DIR_8, 1);
						app.mnuFlg &= ~0x00000040;
						if (app.gamPha == KEY_DIR_20) {
							app.battle_flg = true;
						}
					} else {
						if (app.gamPha == 10) {
							app.cptDrw |= 8;
						}
						menu_exec(app, 2);
						if (menu_ret_snd_cancel_flg == 0) {
							snd_req_sub(app, KEY_DIR_8, 1);
						} else {
							menu_ret_snd_cancel_flg = 0;
						}
						// delegate_idx of 0 after menu_exec(app, 2) means the back press left the
						// submenu, so the exit path is chosen here. These paths are: back to
						// battle commands in phase KEY_DIR_20; back to the shop selection, with
						// the saved cursors copied into selSys, selGrp and selAsk; a one-frame
						// close through menu_act_time = 1 for shortcut openings; or clearing bit
						// 0x10 to show the top list again.
						if (delegate_idx == 0) {
							if (app.gamPha == KEY_DIR_20) {
								app.mnuFlg = 0;
								app.map_rewrite_flg = 1;
								app.scr_hensu[7] = 0;
								app.joyTrg &= ~0x00000100;
								app.not_flip_cnt = 2;
								app.btl_jump = 0;
								app.sftKeyChg = 0;
								app.sftKeyChg2 = 0;
								sel_ctrl_sub_init(app, 2, app.selBtlBk, 8, 4, 1);
								app.ply_stat_draw_flg = 1;
								app.sync_time = 80;
								app.ply_stat_draw_flg = 2;
								menu_bup_sub_img_del(app);
							} else if (app.kakin_jump_flg != 0 || app.review_flg != 0) {
								app.sftKeyChg = 3;
								app.sftKeyChg2 = 0;
								app.review_flg = 0;
								app.kakin_jump_flg = 0;
								app.map_rewrite_flg = 1;
								app.mnuFlg = 0;
								app.cptDrw &= ~0x00000020;
								app.scr_hensu[7] = 0;
								app.joyTrg &= ~0x00000100;
								app.selSys = app.selEqu;
								app.selGrp = app.selUse;
								app.selAsk = app.selSubMnu;
								kakin_sel_ctrl_init(app, app.selGrp);
							} else if (app.scut_save_flg != 0) {
								app.scut_save_flg = 0;
								app.menu_act_time = 1;
								app.not_flip_cnt = 1;
							} else if (app.scut_kakin_flg != 0) {
								app.scut_kakin_flg = 0;
								app.menu_act_time = 1;
								app.not_flip_cnt = 1;
							} else {
								app.mnuFlg &= ~0x00000010;
								app.map_rewrite_flg = 1;
								app.sftKeyChg2 = 0;
							}
						}
					}
					ret_done = true;
				}
			}
			if (!ret_done) {
				menu_exec(app, 0);
			}
		} else if ((app.joyTrg & _KEY_DIR_SOFT1) != 0) {
			snd_req_sub(app, KEY_DIR_8, 1);
			if (app.show_chr_sel != 0) {
				app.show_chr_sel = 0;
				sel_ctrl_sub_init(app, 2, app.selMnu, KEY_DIR_SC_UP, 4, 1);
				app.sftKeyChg2 = 0;
			} else {
				app.menu_act_time = 5;
				app.menu_move_time[1] = 0;
				app.menu_move_time[2] = -1;
				app.menu_move_time[3] = 0;
				app.menu_move_time[4] = 1;
				app.menu_move_time[5] = 0;
				app.menu_move_time[6] = 1;
			}
		} else if ((app.joyTrg & _KEY_DIR_SELECT) != 0 || ((app.joyTrg & 0x3fffc000) != 0 && app.menu_act_time == 0)) {
			int		non = 0;
			if (app.show_chr_sel == 0 && (app.joyTrg & _KEY_DIR_SELECT) == 0) {
				j = get_sc_key_idx(app.joyTrg & _KEY_DIR_NUM);
				if (app.selMnu != j) {
					app.selMnu = j;
					sel_ctrl_sub_init(app, 2, app.selMnu, KEY_DIR_SC_UP, 4, 1);
					pos = 1;
					snd_req_sub(app, KEY_DIR_7, 1);
				}
			} else if (app.show_chr_sel != 0 && (app.joyTrg & _KEY_DIR_SELECT) == 0) {
				// In character selection, the 0xfc000 bits pick the shown character, and the
				// 0x3ff00000 bits pick a menu entry at index - 6 and leave character selection.
				// With touch_mode nonzero, pos stays 0, so the touch also opens the entry in the
				// same frame.
				if ((app.joyTrg & 0xfc000) != 0) {
					j = get_sc_key_idx(app.joyTrg & 0xfc000);
					if (app.show_chr != j) {
						app.show_chr = (sbyte)j;
						if (touch_mode == 0) {
							snd_req_sub(app, KEY_DIR_7, 1);
							pos = 1;
						}
					}
				} else if ((app.joyTrg & 0x3ff00000) != 0) {
					j = get_sc_key_idx(app.joyTrg & 0x3ff00000) - 6;
					if (app.selMnu != j) {
						app.selMnu = j;
						sel_ctrl_sub_init(app, 2, app.selMnu, KEY_DIR_SC_UP, 5, 1);
						app.show_chr_sel = 0;
						if (touch_mode == 0) {
							pos = 1;
							snd_req_sub(app, KEY_DIR_7, 1);
						}
					} else {
						pos = 1;
					}
				}
			}
			if (pos == 0) {
				// selMnu indexes these twelve init routines directly, so it must stay within
				// 0..11.
				gameSystem.Delegate[]	mnu_sel_delegate = {
										new gameSystem.Delegate(menu_stat_init),
										new gameSystem.Delegate(menu_senryaku_init),
										new gameSystem.Delegate(menu_item_init),
										new gameSystem.Delegate(menu_skill_init),
										new gameSystem.Delegate(menu_memo_init),
										new gameSystem.Delegate(menu_help_init),
										new gameSystem.Delegate(menu_soubi_init),
										new gameSystem.Delegate(menu_custom_init),
										new gameSystem.Delegate(menu_zukan_init),
										new gameSystem.Delegate(menu_kakin_init),
										new gameSystem.Delegate(menu_sys_init),
										new gameSystem.Delegate(menu_brave_init)	};
				if (app.show_chr_sel == 0 && app.menu_act_time == 0) {
					// Entry 9 is blocked while shared_data.crack_flg is set. Entry 11 is blocked
					// with a one-member party or while scr_hensu[KEY_DIR_7] is under 60. A blocked
					// entry silently does nothing.
					if ((app.selMnu == 9 && shared_data.crack_flg != 0) || (app.selMnu == 11 && (app.player_max == 1 || app.scr_hensu[KEY_DIR_7] < 60))) {
						non = 1;
					}
					if (non == 0) {
						// Cursors and item-use state are reset before the init routine runs, so
						// each submenu opens from its defaults.
						snd_req_sub(app, KEY_DIR_8, 1);
						app.cptDrw &= ~0x8;
						app.mnuFlg |= KEY_DIR_2;
						app.itemIdxSta = 0;
						app.itemIdx = 0;
						app.show_stat_sel = 0;
						app.show_chr = 0;
						app.selGrp = 0;
						app.selSys = 0;
						app.selCurPos = -1;
						app.selCurSubPos = -1;
						app.item_use_mode = 0;
						app.use_item_num = -1;
						app.use_item_chr = -1;
						app.selEqu = 0;
						app.selUse = 0;
						app.selSubMnu = 0;
						app.sftKeyChg2 = 0;
						if (app.gamPha == 10) {
							app.cptDrw |= 2;
						}
						mnu_sel_delegate[(int)app.selMnu](app);
					}
				} else if (app.show_chr_sel != 0) {
					// Opening from character selection keeps the chosen show_chr and skips the
					// cursor reset.
					snd_req_sub(app, KEY_DIR_8, 1);
					app.mnuFlg |= KEY_DIR_2;
					mnu_sel_delegate[(int)app.selMnu](app);
				}
			}
		} else if (app.show_chr_sel == 0 && app.menu_act_time == 0) {
			j = app.selMnu;
			app.selMnu = sel_ctrl(app);
		} else if (app.show_chr_sel != 0 && (app.joyCnt & 0xc0) != 0) {
			app.show_chr = (sbyte)sel_ctrl(app);
		}
		// In phase 10, bit 1 of cptDrw is added when mnuFlg holds exactly the KEY_DIR_18 value.
		if (app.gamPha == 10 && app.mnuFlg == KEY_DIR_18) {
			app.cptDrw |= 0x00000001;
		}
		// The menu flags are merged into cptDrw every frame, so the draw step sees the same menu
		// state this method left.
		app.cptDrw |= app.mnuFlg;
	}

}
//--------------------- end gameSystem_menu
