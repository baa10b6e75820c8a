/*
 * Runs the return handler of the item warp menu and the whole customize menu. In the customize
 * menu the player picks a character, then one of its weapons, then entries from a second list:
 * either materials that add exp and slot values, or entries whose slots can be applied.
 * menu_custom_init sets the shared GameLib selection fields and registers menu_custom_ctrl through
 * add_menu, so it must run before the control handler gets input. menu_custom_ctrl is a per-frame
 * state machine keyed on app.selEqu (character, owned list, second list), app.selGrp (which kind
 * of second list) and app.selSys (list, confirm prompt, result).
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public partial class gameSystem {
	/// <summary>
	/// While an effect is drawing, nothing is torn down and only menu_ret_snd_cancel_flg is set.
	/// When genFlg is set, the call only clears it and the menu stays open, so closing takes a
	/// second call.
	/// </summary>
	void menu_item_warp_ret(GameLib app) {
		if(app.efe_draw_flg == 0) {
			if(app.genFlg == 0) {
				image_delete(app, 1);
				// Clears bit 0x00100000 of mnuFlg and sets the item, mode and character fields to
				// -1 before the menu is killed.
				app.mnuFlg	&= ~0x00100000;
				app.use_item_num	= -1;
				app.item_use_mode	= -1;
				app.use_item_chr	= -1;
				if(japan) {
					app.menu_title	= "アイテム";
				} else {
					app.menu_title	= "Item";
				}
				kill_menu();
			} else {
				app.genFlg	= 0;
			}
		} else {
			menu_ret_snd_cancel_flg	= 1;
		}
	}
	/// <summary>
	/// Starts on the character row (selEqu 0, selOptSta 1) with character 0 and group 0. It resets
	/// flick and page-touch state so no stale jump applies, and registers the callbacks last.
	/// </summary>
	void menu_custom_init(GameLib app) {
		app.sftKeyChg	= 3;
		app.sftKeyChg2	= 0;
		app.show_chr_sel	= 1;
		app.show_chr	= 0;
		app.selEqu	= 0;
		app.selGrp	= 0;
		app.selOptSta	= 1;
		sel_ctrl_init(app, 1, app.show_chr, app.player_max);
		if(japan) {
			app.menu_title	= "CUSTOM";
		} else {
			app.menu_title	= "Customize";
		}
		app.menu_pos_add_x	= 0;
		app.menu_pos_spd_x	= 0;
		app.menu_flick_jump_idx	= -1;
		app.menu_flick_jump_csr	= -1;
		page_window_touch_init(app);
		app.sub_cock_draw_cancel_flg	= 1;
		add_menu(menu_custom_ctrl, menu_custom_draw, menu_custom_ret);
	}
	/// <summary>
	/// id_flg marks a tap on an already focused entry, or a direct character tap, so that it is
	/// handled like the select key in the same frame.
	/// </summary>
	void menu_custom_ctrl(GameLib app) {
		int pos;
		int tex_add;
		int ret;
		int loadno;
		int sub;
		int model_no;
		int lv;
		int tmp;
		int dif_num;
		int next_exp;
		int id_flg	= 0;
		// Indexed by scr_hensu[0x010d + show_chr], which must be 0 to 3; a weapon's value minus
		// this base is the key looked up in wep_atk_upper_idx.
		int[] up = { 0x003c, 0x005a, 0x0078, 0x0096 };
		// State 0: focus is on the character row (selOptSta 1) or on the group tab (selOptSta 0).
		if(app.selEqu == 0) {
			// Touch triggers are read only while none of the 0x04c9 inputs are held.
			if((app.joyCnt & 0x04c9) == 0) {
				if((app.joyTrg & 0xc000) != 0) {
					pos	= get_sc_key_idx(app.joyTrg & 0xc000);
					if(pos != app.selGrp) {
						snd_req_sub(app, KEY_DIR_7, 1);
						app.selGrp	= pos;
					}
				} else if((app.joyTrg & 0x1f0000) != 0) {
					// The tapped index minus 2 becomes show_chr. id_flg then opens that
					// character's list in this same frame.
					app.show_chr	= (sbyte)(get_sc_key_idx(app.joyTrg & 0x1f0000) - 2);
					app.selOptSta	= 1;
					id_flg	= 1;
				}
			}
			if(app.selOptSta == 0) {
				if((app.joyCnt & 0x0009) != 0) {
					snd_req_sub(app, KEY_DIR_7, 1);
					app.selOptSta	= 1;
				} else if((app.joyCnt & 0x00c0) != 0) {
					snd_req_sub(app, KEY_DIR_7, 1);
					// (selGrp + 1) & 1 toggles between groups 0 and 1.
					app.selGrp	= (app.selGrp + 1) & 1;
				}
			} else if((app.joyTrg & _KEY_DIR_SELECT) != 0 || id_flg != 0) {
				snd_req_sub(app, KEY_DIR_8, 1);
				app.itemIdx	= 0;
				app.itemIdxSta	= 0;
				app.selEqu	= 1;
				app.selSys	= 0;
				app.genCnt	= 0;
				app.selOpt	= 0;
				wep_list_set(app, app.scr_hensu[0x010d + app.show_chr]);
			} else {
				// Only when sel_ctrl left the character unchanged does a held 0x0009 input move
				// focus to the group tab.
				ret	= app.show_chr;
				app.show_chr	= (sbyte)sel_ctrl(app);
				if((ret == app.show_chr) && (app.joyCnt & 0x0009) != 0) {
					snd_req_sub(app, KEY_DIR_7, 1);
					app.selOptSta	= 0;
				}
			}
		} else if(app.selEqu == 1) {
			// Start index of the last six-entry page. With 13 items this gives 12. With 12 items
			// it gives 6, because 12/6*6 equals the count and no entry sits at 12.
			pos	= app.have_item_list_max / 6 * 6;
			if(pos == app.have_item_list_max) {
				pos	-= 6;
			}
			// Result 0 means no flick, 2 flicks to the first page and 3 to the last page; any
			// nonzero result skips selection below.
			tex_add	= menu_flick_chk(app, app.itemIdxSta, pos);
			if(tex_add == 0) {
				// With no flick, the page buttons are polled with ceil(count/6) pages. A positive
				// result is the 1-based page tapped; tapping the current page only resets the
				// touch state.
				tex_add	= page_window_touch_ctrl(app, 0x01e0, 0x00ae, KEY_DIR_14, KEY_DIR_22, (app.have_item_list_max + 6-1) / 6, app.itemIdxSta / 6);
				if(tex_add > 0) {
					if(tex_add-1 != app.itemIdxSta / 6) {
						snd_req_sub(app, KEY_DIR_8, 1);
						menu_flick_set(app, tex_add-1, app.itemIdxSta, 6, 0);
					} else {
						page_window_touch_init(app);
					}
				}
			} else if(tex_add == 2) {
				menu_flick_set(app, 0, app.itemIdxSta, 6, 1);
			} else if(tex_add == 3) {
				menu_flick_set(app, pos/6, app.itemIdxSta, 6, 1);
			}
			if(tex_add == 0 && app.have_item_list_max > 0) {
				if((app.joyCnt & 0x04c9) == 0 && (app.joyTrg & 0xfc000) != 0) {
					// The tapped cell becomes an index on the current page. The first tap moves
					// the cursor and a second tap on the same cell confirms.
					pos	= get_sc_key_idx(app.joyTrg & 0xfc000) + app.itemIdxSta;
					if(app.itemIdx != pos) {
						snd_req_sub(app, KEY_DIR_7, 1);
						app.itemIdx	= pos;
					} else {
						id_flg	= 1;
					}
				}
				// Confirming a weapon enters state 2 with the totals, the cursor and all four slot
				// levels zeroed.
				if((app.joyTrg & _KEY_DIR_SELECT) != 0 || id_flg != 0) {
					snd_req_sub(app, KEY_DIR_8, 1);
					app.menu_csr		= 0;
					app.menu_idx_start	= 0;
					app.selEqu	= 2;
					app.selOpt	= 0;
					app.selUse	= 0;
					app.shop_all_price	= 0;
					app.custom_add_exp	= 0;
					app.custom_sub_exp	= 0;
					app.custom_base_exp	= 0;
					app.custom_base_lv	= 0;
					for(loadno = 0; loadno < 4; loadno++){ app.slot_param_lv[loadno]	= 0; }
					if(app.selGrp == 0) {
						app.menu_csr		= 0;
						app.menu_idx_start	= 0;
						wep_list_set2(app, app.scr_hensu[0x010d + app.show_chr], app.have_item_list[app.itemIdx], -1);
						// Ids of 150 and up take their model number from the table at 0x069e;
						// lower ids keep it in the high byte of their 0x06a4 entry. loadno keeps
						// the selected weapon's model for the slot loop below.
						if(app.have_item_list[app.itemIdx] >= 150) {
							loadno	= app.scr_hensu[0x069e + (app.have_item_list[app.itemIdx] - 150)];
						} else {
							loadno	= (app.scr_hensu[0x06a4 + app.have_item_list[app.itemIdx]] >> 8) & 255;
						}
						// Parameter 0 becomes the base exp and parameter 1 the base level for the
						// level-up preview.
						app.custom_base_exp	= get_wep_param(app, loadno, 0);
						app.custom_base_lv	= (short)get_wep_param(app, loadno, 1);
						int exp;
						int slot_para_lv;
						int by;
						int atk_old_para;
						int atk_new_para;
						sub = 0;
						// For each listed material, this clears its chosen flag and precomputes
						// its exp gain into custom_exp_list and its packed slot values into
						// shop_price_list.
						for(; sub < app.mnuMax; sub++) {
							app.shop_price_list[sub]		= 0;
							app.shop_buy_num_list[sub]		= 0;
							app.custom_exp_list[sub]		= 0;
							app.custom_add_lv	= 0;
							// pos gets the material's value from the 0x0202 table, or the low byte
							// of its 0x06a4 entry plus 0x3c. ret below gets the same value for the
							// weapon being customized.
							if(app.shop_item_list[sub] >= 150) {
								model_no	= app.scr_hensu[0x069e + (app.shop_item_list[sub] - 150)];
								pos	= app.scr_hensu[0x0202 + (app.shop_item_list[sub] - 150)];
							} else {
								model_no	= (app.scr_hensu[0x06a4 + app.shop_item_list[sub]] >> 8) & 255;
								pos	= (app.scr_hensu[0x06a4 + app.shop_item_list[sub]] & 255) + 0x003c;
							}
							// Materials with a negative parameter 1 keep an exp gain of 0.
							exp	= get_wep_param(app, model_no, 1);
							if(exp >= 0) {
								if(app.have_item_list[app.itemIdx] >= 150) {
									ret	= app.scr_hensu[0x0202 + (app.have_item_list[app.itemIdx] - 150)];
								} else {
									ret	= (app.scr_hensu[0x06a4 + app.have_item_list[app.itemIdx]] & 255) + 0x003c;
								}
								// The difference is between the two values' positions in
								// wep_atk_upper_idx after subtracting the up[] base.
								atk_old_para	= Array.IndexOf(wep_atk_upper_idx, pos - up[app.scr_hensu[0x010d + app.show_chr]]);
								atk_new_para	= Array.IndexOf(wep_atk_upper_idx, ret - up[app.scr_hensu[0x010d + app.show_chr]]);
								dif_num	= atk_new_para - atk_old_para;
								if(dif_num > 0) {
									// The gain is (parameter 1 + 1) times the material's next exp,
									// times 70%, then cut by 3% per step of difference in either
									// direction. Example: 4 and 200 give 5*200*70/100 = 700, and a
									// difference of 2 gives 700*94/100 = 658.
									app.custom_exp_list[sub]	= ((exp+1) * get_have_wep_next_exp(app, (int)app.shop_item_list[sub]) * 70 / 100) * (100 - dif_num * 3) / 100;
								} else if(dif_num < 0) {
									app.custom_exp_list[sub]	= ((exp+1) * get_have_wep_next_exp(app, (int)app.shop_item_list[sub]) * 70 / 100) * (100 + dif_num * 3) / 100;
								} else {
									app.custom_exp_list[sub]	= ((exp+1) * get_have_wep_next_exp(app, (int)app.shop_item_list[sub]) * 70 / 100);
								}
								// Integer rounding or a large difference can bring the gain to 0
								// or below, so every usable material gives at least 1.
								if(app.custom_exp_list[sub] <= 0) {
									app.custom_exp_list[sub]	= 1;
								}
							}
							dif_num	= 0;
							exp	= 0;
							// For each of the weapon's four slot parameters, the material is
							// searched for the same one. A match whose level is 10 or more adds
							// its tenth, masked with KEY_DIR_1, at bit 4*slot.
							for(; exp < 4; exp++) {
								slot_para_lv	= get_wep_param(app, loadno, 0x0a + exp);
								by	= chk_have_wep_slot_pos(app, app.shop_item_list[sub], slot_para_lv);
								if(by >= 0) {
									lv	= get_wep_param(app, model_no, 0x02 + by);
									if(lv >= 10) {
										dif_num	|= ((lv / 10) & KEY_DIR_1) << (4*exp);
									}
								}
							}
							// For materials, shop_price_list holds this packed slot value rather
							// than a price.
							if(dif_num != 0) {
								app.shop_price_list[sub]	= dif_num;
							}
						}
					} else {
						// The other group builds its list with filter 0 and computes no exp.
						app.menu_csr	= 0;
						app.menu_idx_start	= 0;
						wep_list_set2(app, app.scr_hensu[0x010d + app.show_chr], app.have_item_list[app.itemIdx], 0);
					}
				} else {
					// When item_csr_ctrl3 leaves the cursor in place, 0x0001 jumps 4 entries on
					// and steps back 2 while past the end. Example: 5 items, cursor 1, gives 5 and
					// then 3. 0x0008 returns to the page start in the same column.
					ret	= app.itemIdx;
					item_csr_ctrl3(app, 3, app.have_item_list_max, 2);
					if(ret == app.itemIdx) {
						if((app.joyCnt & 0x0001) != 0) {
							snd_req_sub(app, KEY_DIR_7, 1);
							app.itemIdx	+= 6-2;
							while(app.itemIdx >= app.have_item_list_max) {
								app.itemIdx	-= 2;
							}
						} else if((app.joyCnt & 0x0008) != 0) {
							snd_req_sub(app, KEY_DIR_7, 1);
							app.itemIdx	= app.itemIdxSta + (app.itemIdx % 2);
						}
					}
				}
			}
			// menu_flick_ctrl scrolls itemIdxSta in place. The cursor follows by the same amount
			// or moves to the pending jump target, and is then clamped to the last entry.
			pos	= app.itemIdxSta;
			tex_add	= menu_flick_ctrl(app, ref app.itemIdxSta, 6);
			if(tex_add != 0) {
				if(app.menu_flick_jump_idx >= 0) {
					app.itemIdx	= app.itemIdxSta	= app.menu_flick_jump_idx;
					if(app.menu_flick_jump_csr >= 0) {
						app.itemIdx	= app.menu_flick_jump_csr;
					}
					app.menu_flick_jump_idx	= -1;
					app.menu_flick_jump_csr	= -1;
				} else {
					app.itemIdx	+= app.itemIdxSta - pos;
				}
				if(app.itemIdx >= app.have_item_list_max) {
					app.itemIdx	= app.have_item_list_max-1;
				}
			}
		} else if(app.selGrp == 0) {
			if(app.selSys == 0) {
				// Same paging as the owned list, over the mnuMax entries of this list.
				pos	= app.mnuMax / 6 * 6;
				if(pos == app.mnuMax) {
					pos	-= 6;
				}
				tex_add	= menu_flick_chk(app, app.menu_idx_start, pos);
				if(tex_add == 0) {
					tex_add	= page_window_touch_ctrl(app, 0x01e0, 0x00ae, KEY_DIR_14, KEY_DIR_22, (app.mnuMax + 6-1) / 6, app.menu_idx_start / 6);
					if(tex_add > 0) {
						if(tex_add-1 != app.menu_idx_start / 6) {
							snd_req_sub(app, KEY_DIR_8, 1);
							menu_flick_set(app, tex_add-1, app.menu_idx_start, 6, 0);
						} else {
							page_window_touch_init(app);
						}
					}
				} else if(tex_add == 2) {
					menu_flick_set(app, 0, app.menu_idx_start, 6, 1);
				} else if(tex_add == 3) {
					menu_flick_set(app, pos/6, app.menu_idx_start, 6, 1);
				}
				if(tex_add == 0 && app.mnuMax > 0) {
					if((app.joyCnt & 0x04c9) == 0) {
						if((app.joyTrg & 0xfc000) != 0) {
							pos	= get_sc_key_idx(app.joyTrg & 0xfc000) + app.menu_idx_start;
							if(app.menu_csr != pos) {
								snd_req_sub(app, KEY_DIR_7, 1);
								app.menu_csr	= pos;
							} else {
								id_flg	= 1;
							}
							app.selOpt	= 0;
						} else if((app.joyTrg & _KEY_DIR_6) != 0) {
							app.selOpt	= 1;
							id_flg	= 1;
						}
					}
					if((app.joyTrg & _KEY_DIR_SELECT) != 0 || id_flg != 0) {
						if(app.selOpt == 0) {
							snd_req_sub(app, KEY_DIR_8, 1);
							// Toggles the material's chosen flag between 0 and 1. shop_all_price
							// counts chosen materials, while slot_param_lv and custom_add_exp gain
							// or lose that material's packed slot values and exp.
							app.shop_buy_num_list[app.menu_csr]	= (short)((app.shop_buy_num_list[app.menu_csr] + 1) & 1);
							if(app.shop_buy_num_list[app.menu_csr] == 0) {
								app.shop_all_price--;
								for(loadno = 0; loadno < 4; loadno++) {
									tmp	= (app.shop_price_list[app.menu_csr] >> (4*loadno)) & KEY_DIR_1;
									if(tmp > 0) {
										app.slot_param_lv[loadno]	-= (short)tmp;
									}
								}
								app.custom_add_exp	-= app.custom_exp_list[app.menu_csr];
							} else {
								app.shop_all_price++;
								for(loadno = 0; loadno < 4; loadno++) {
									tmp	= (app.shop_price_list[app.menu_csr] >> (4*loadno)) & KEY_DIR_1;
									if(tmp > 0) {
										app.slot_param_lv[loadno]	+= (short)tmp;
									}
								}
								app.custom_add_exp	+= app.custom_exp_list[app.menu_csr];
							}
							// The preview is rebuilt on each toggle. Level costs move into
							// custom_sub_exp while they fit and the level stays below 999.
							// Example: base 50 plus 300 with costs 100, 150 and 200 gives two
							// levels and 250 spent.
							app.custom_add_lv	= 0;
							app.custom_sub_exp	= 0;
							if(app.custom_add_exp > 0) {
								next_exp	= get_have_wep_next_exp(app, (int)app.have_item_list[app.itemIdx]);
								while(app.custom_base_exp + app.custom_add_exp - app.custom_sub_exp >= next_exp && app.custom_base_lv + app.custom_add_lv < 999) {
									app.custom_sub_exp	+= next_exp;
									app.custom_add_lv++;
									next_exp	= get_have_wep_next_exp(app, (int)app.have_item_list[app.itemIdx], (int)app.custom_add_lv);
								}
							}
						} else if(app.shop_all_price > 0) {
							snd_req_sub(app, KEY_DIR_8, 1);
							app.selSys	= 1;
							app.selAsk	= 1;
						}
					} else if(app.selOpt == 0) {
						lv	= app.menu_csr;
						loadno	= app.itemIdx;
						pos	= app.itemIdxSta;
						app.itemIdx	= app.menu_csr;
						app.itemIdxSta	= app.menu_idx_start;
						item_csr_ctrl3(app, 3, app.mnuMax, 2);
						app.menu_csr	= app.itemIdx;
						app.menu_idx_start	= app.itemIdxSta;
						app.itemIdx	= loadno;
						app.itemIdxSta	= pos;
						// A held 0x0009 input that leaves the cursor in place moves focus to the
						// option button.
						if((app.joyCnt & 0x0009) != 0 && lv == app.menu_csr) {
							snd_req_sub(app, KEY_DIR_7, 1);
							app.selOpt	= 1;
						}
					} else if((app.joyCnt & 0x0001) != 0) {
						snd_req_sub(app, KEY_DIR_7, 1);
						app.menu_csr	= app.menu_idx_start + 6-2 + (app.menu_csr % 2);
						while(app.menu_csr >= app.mnuMax) {
							app.menu_csr	-= 2;
						}
						app.selOpt	= 0;
					} else if((app.joyCnt & 0x0008) != 0) {
						snd_req_sub(app, KEY_DIR_7, 1);
						app.menu_csr	= app.menu_idx_start + (app.menu_csr % 2);
						app.selOpt	= 0;
					}
				}
				pos	= app.menu_idx_start;
				tex_add	= menu_flick_ctrl(app, ref app.menu_idx_start, 6);
				if(tex_add != 0) {
					if(app.menu_flick_jump_idx >= 0) {
						app.menu_csr	= app.menu_idx_start	= app.menu_flick_jump_idx;
						if(app.menu_flick_jump_csr >= 0) {
							app.menu_csr	= app.menu_flick_jump_csr;
						}
						app.menu_flick_jump_idx	= -1;
						app.menu_flick_jump_csr	= -1;
					} else {
						app.menu_csr	+= app.menu_idx_start - pos;
					}
					if(app.menu_csr >= app.mnuMax) {
						app.menu_csr	= app.mnuMax-1;
					}
				}
			} else if(app.selSys < 3) {
				if((app.joyCnt & 0x04c9) == 0 && (app.joyTrg & 0xc000) != 0) {
					app.selAsk	= get_sc_key_idx(app.joyTrg & 0xc000);
					id_flg	= 1;
				}
				if((app.joyTrg & _KEY_DIR_SELECT) != 0 || id_flg != 0) {
					snd_req_sub(app, KEY_DIR_8, 1);
					app.selSys	= 0;
					if(app.selAsk == 1) {
						app.selSys	= 3;
					}
				} else if((app.joyCnt & 0x00c0) != 0) {
					app.selAsk	= (app.selAsk + 1) & 1;
					snd_req_sub(app, KEY_DIR_7, 1);
				}
			} else if((app.joyTrg & 0x4400) != 0) {
				app.selSys	= 0;
				snd_req_sub(app, KEY_DIR_8, 1);
				custom_end(app, 0);
			}
		} else if(app.selSys == 0) {
			pos	= app.mnuMax / 6 * 6;
			if(pos == app.mnuMax) {
				pos	-= 6;
			}
			tex_add	= menu_flick_chk(app, app.menu_idx_start, pos);
			if(tex_add == 0) {
				tex_add	= page_window_touch_ctrl(app, 0x01e0, 0x00ae, KEY_DIR_14, KEY_DIR_22, (app.mnuMax + 6-1) / 6, app.menu_idx_start / 6);
				if(tex_add > 0) {
					if(tex_add-1 != app.menu_idx_start / 6) {
						snd_req_sub(app, KEY_DIR_8, 1);
						menu_flick_set(app, tex_add-1, app.menu_idx_start, 6, 0);
					} else {
						page_window_touch_init(app);
					}
				}
			} else if(tex_add == 2) {
				menu_flick_set(app, 0, app.menu_idx_start, 6, 1);
			} else if(tex_add == 3) {
				menu_flick_set(app, pos/6, app.menu_idx_start, 6, 1);
			}
			if(tex_add == 0) {
				if((app.joyCnt & 0x04c9) == 0) {
					if((app.joyTrg & 0xfc000) != 0) {
						pos	= get_sc_key_idx(app.joyTrg & 0xfc000) + app.menu_idx_start;
						if(app.menu_csr != pos) {
							snd_req_sub(app, KEY_DIR_7, 1);
							app.menu_csr	= pos;
						} else {
							id_flg	= 1;
						}
						app.selOpt	= 0;
					} else if(app.selUse != 0 || app.mnuMax > 0) {
						if((app.joyTrg & _KEY_DIR_6) != 0) {
							app.selOpt	= 1;
							id_flg	= 1;
						}
					}
				}
				if((app.joyTrg & _KEY_DIR_SELECT) != 0 || id_flg != 0) {
					if(app.selOpt == 0) {
						if(app.mnuMax > 0) {
							snd_req_sub(app, KEY_DIR_8, 1);
							app.selSys	= 2;
							app.selAsk	= 1;
							// Opens the prompt with answer 1 and clears the four chosen slots to
							// -1. Below, selSys 4 or 5 replaces the prompt when nothing can be
							// applied.
							for(loadno = 0; loadno < 4; loadno++){ app.slot_param_lv[loadno]	= -1; }
							if(app.have_item_list[app.itemIdx] >= 150) {
								model_no	= app.scr_hensu[0x069e + (app.have_item_list[app.itemIdx] - 150)];
							} else {
								model_no	= (app.scr_hensu[0x06a4 + app.have_item_list[app.itemIdx]] >> 8) & 255;
							}
							// Entry 9999 searches the weapon's slots from the last one down for a
							// parameter above 0 other than KEY_DIR_11, and stores that slot index.
							// A weapon with no slots goes to selSys 5.
							if(app.shop_item_list[app.menu_csr] == 9999) {
								if(get_wep_slot_num(app, model_no) == 0) {
									app.selSys	= 5;
								} else {
									for(loadno = 3; loadno >= 0; loadno--) {
										tmp	= get_wep_param(app, model_no, 0x0a + loadno);
										if(tmp > 0 && tmp != KEY_DIR_11) {
											app.slot_param_lv[0]	= (short)loadno;
											app.shop_all_price	= loadno;
											break;
										}
									}
								}
							} else {
								// A weapon with four slots goes to selSys 4. Otherwise, the
								// entry's slots are scanned in order and recorded, up to the
								// weapon's empty count, if their level reaches KEY_DIR_ANA_ALL and
								// the weapon lacks them.
								if(get_wep_slot_num(app, model_no) == 4) {
									app.selSys	= 4;
								} else {
									if(app.shop_item_list[app.menu_csr] >= 150) {
										ret	= app.scr_hensu[0x069e + (app.shop_item_list[app.menu_csr] - 150)];
									} else {
										ret	= (app.scr_hensu[0x06a4 + app.shop_item_list[app.menu_csr]] >> 8) & 255;
									}
									// tex_add is reused here as the count of recorded slots.
									tex_add	= 0;
									app.shop_all_price	= -1;
									dif_num	= get_wep_slot_num_empty(app, model_no);
									for(loadno = 0; loadno < 4; loadno++) {
										tmp	= get_wep_param(app, ret, 0x0a + loadno);
										if(tmp > 0 && tmp != KEY_DIR_11 && dif_num > 0) {
											if(get_wep_param(app, ret, 0x02+loadno) >= KEY_DIR_ANA_ALL && !chk_have_wep_slot(app, app.have_item_list[app.itemIdx], tmp) ) {
												app.slot_param_lv[tex_add++]	= (short)loadno;
												dif_num--;
											}
										}
									}
									// Replaces the -1 with the position chk_have_wep_slot_pos
									// returns for parameter 0 on the weapon.
									app.shop_all_price	= chk_have_wep_slot_pos(app, app.have_item_list[app.itemIdx], 0);
								}
							}
						}
					} else {
						snd_req_sub(app, KEY_DIR_8, 1);
						// Cycles selUse from 0 to wep_para_use_tbl.Length. 0 means filter 0, and n
						// uses table entry n-1. The list is rebuilt with the cursor reset because
						// its length changes.
						app.selUse	+= 1;
						if(app.selUse >= wep_para_use_tbl.Length + 1) {
							app.selUse = 0;
						}
						if(app.selUse == 0) {
							loadno	= 0;
						} else {
							loadno	= wep_para_use_tbl[app.selUse-1];
						}
						app.menu_csr		= 0;
						app.menu_idx_start	= 0;
						wep_list_set2(app, app.scr_hensu[0x010d + app.show_chr], app.have_item_list[app.itemIdx], loadno);
					}
				} else if(app.selOpt == 0) {
					lv	= app.menu_csr;
					loadno	= app.itemIdx;
					pos	= app.itemIdxSta;
					app.itemIdx	= app.menu_csr;
					app.itemIdxSta	= app.menu_idx_start;
					item_csr_ctrl3(app, 3, app.mnuMax, 2);
					app.menu_csr	= app.itemIdx;
					app.menu_idx_start	= app.itemIdxSta;
					app.itemIdx	= loadno;
					app.itemIdxSta	= pos;
					if(app.mnuMax > 0 && (app.joyCnt & 0x0009) != 0) {
						if(lv == app.menu_csr) {
							snd_req_sub(app, KEY_DIR_7, 1);
							app.selOpt	= 1;
						}
					}
				} else if(app.mnuMax > 0) {
					if((app.joyCnt & 0x0001) != 0) {
						snd_req_sub(app, KEY_DIR_7, 1);
						app.menu_csr	= app.menu_idx_start + 6-2 + (app.menu_csr % 2);
						while(app.menu_csr >= app.mnuMax) {
							app.menu_csr	-= 2;
						}
						app.selOpt	= 0;
					} else if((app.joyCnt & 0x0008) != 0) {
						snd_req_sub(app, KEY_DIR_7, 1);
						app.menu_csr	= app.menu_idx_start + (app.menu_csr % 2);
						app.selOpt	= 0;
					}
				}
			}
			// Same flick handling as the other lists, applied to menu_idx_start and menu_csr.
			pos	= app.menu_idx_start;
			tex_add	= menu_flick_ctrl(app, ref app.menu_idx_start, 6);
			if(tex_add != 0) {
				if(app.menu_flick_jump_idx >= 0) {
					app.menu_csr	= app.menu_idx_start	= app.menu_flick_jump_idx;
					if(app.menu_flick_jump_csr >= 0) {
						app.menu_csr	= app.menu_flick_jump_csr;
					}
					app.menu_flick_jump_idx	= -1;
					app.menu_flick_jump_csr	= -1;
				} else {
					app.menu_csr	+= app.menu_idx_start - pos;
				}
				if(app.menu_csr >= app.mnuMax) {
					app.menu_csr	= app.mnuMax-1;
				}
			}
		} else if(app.selSys < 3) {
			if((app.joyCnt & 0x04c9) == 0 && (app.joyTrg & 0xc000) != 0) {
				app.selAsk	= get_sc_key_idx(app.joyTrg & 0xc000);
				id_flg	= 1;
			}
			if((app.joyTrg & _KEY_DIR_SELECT) != 0 || id_flg != 0) {
				snd_req_sub(app, KEY_DIR_8, 1);
				app.selSys	= 0;
				if(app.selAsk == 1) {
					app.selSys	= 3;
				}
			} else if((app.joyCnt & 0x00c0) != 0) {
				app.selAsk	= (app.selAsk + 1) & 1;
				snd_req_sub(app, KEY_DIR_7, 1);
			}
		} else if((app.joyTrg & 0x4400) != 0) {
			snd_req_sub(app, KEY_DIR_8, 1);
			if(app.selSys == 3) {
				app.selEqu	= 1;
				app.selOpt	= 0;
				custom_end(app, 1);
			}
			app.selSys	= 0;
		}
	}
}
