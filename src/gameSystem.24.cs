/*
 * Handles the shop screen and two small menu routines, all driven frame by frame by key and touch
 * bits in app.joyCnt and app.joyTrg. Two string helpers split text on '%' markers.
 * select_shop_item is a state machine keyed on app.shop_sel_flg: 0 browses the item list, 1 to 10
 * picks a quantity on a drum roll, 11 and up asks for confirmation and then applies the trade and
 * currency change, and higher values wait for a closing key. menu_page_up and menu_page_down move
 * a paged cursor with wrap-around, and menu_proc reads selection and scroll input for a short
 * scrolling menu.
 */
using UnityEngine;

public partial class gameSystem {
	//*******************************************************
	//			メニュー
	//*******************************************************

	//*******************************************************
	//			有料アイテム品切れ表示用子関数
	//*******************************************************
	void del_msg_str(GameLib app, System.Text.StringBuilder ret_msg, string msg)
	{
		int			i, j, wrk;

		wrk = msg.Length;
		// Copies only the segments that start at a '%' and run through the next ')', both
		// included; text outside them is dropped, and an unclosed '%' copies to the end. The
		// trailing i++ steps past the ')' so scanning resumes after it. Example: "ab%1(x)cd" gives
		// "%1(x)".
		i = 0; while (i < wrk) {
			if (msg[i] == '%') {
				for (;i < wrk;i++) {
					ret_msg.Append(msg.Substring(i, 1));
					if (msg[i] == ')') break;
				}
			}
			i++;
		}
	}
	void del_com_str(GameLib app, System.Text.StringBuilder ret_msg, System.Text.StringBuilder ret_msg2, string msg)
	{
		int			i, j, wrk;

		wrk = msg.Length;
		// ret_msg gets the text with every '%'…'%' section removed; ret_msg2 keeps each section's
		// opening '%' and contents but drops its closing '%'. Example: "a%bc%d" gives ret_msg "ad"
		// and ret_msg2 "a%bcd". An unclosed '%' sends the rest to ret_msg2 only.
		i = 0; while (i < wrk) {
			if (msg[i] == '%') {
				ret_msg2.Append(msg.Substring(i, 1));
				i++;
				for (;i < wrk;i++) {
					if (msg[i] == '%') break;
					ret_msg2.Append(msg.Substring(i, 1));
				}
			} else {
				ret_msg.Append(msg.Substring(i, 1));
				ret_msg2.Append(msg.Substring(i, 1));
			}
			i++;
		}
	}
	void select_shop_item(GameLib app, int mode) // モード別
	{
		sbyte	flg = app.shpFlg;

		int			i, j, wrk;

		int			wait = 0;
		int			key_wrk = 0;

		int			key_upd = 2;
		int			key_left = KEY_DIR_SC_UP;
		int			cmax = 6;

		int			page_stt_x, page_stt_y;
		int			key_page_up = KEY_DIR_6;			// ページの上
		int			key_page_down = KEY_DIR_7;			// ページめくり

		int			type = 0;

		int			num;
		int			set_num;

		int			mnuStart;
		// Page-turn key codes for the page window; the item-selling list (mode 1 with a nonzero
		// sell type) uses a different pair.
		key_page_up = KEY_DIR_14;
		key_page_down = KEY_DIR_22;

		if (app.shop_mode == 1 && app.shop_sell_type != 0) {
			key_page_up = KEY_DIR_7;
			key_page_down = KEY_DIR_14;
		}

		// 切り替えボタン
		app.cptDrw |= 1 << KEY_DIR_SC_UP;

		if (app.dialogFlg != 0){}
		else { // それ以外
			// Touch keys are read only while none of the select, 128, 64, 8 or 1 bits are held, so
			// a held key and a touch cannot both act on one frame.
			if ((app.joyCnt & (_KEY_DIR_SELECT | 128L | 64L | 8L | 1L)) == 0) {
				if (app.shop_sel_flg == 0 && app.menu_pos_spd_x == 0) {
					// In weapon selling (mode 1, sell type 0) the two touch keys in 0x03000000
					// choose the bulk panel button. key_wrk 10 makes the list step below act on it
					// as if select were pressed, whether or not the group changed.
					if (app.shop_mode == 1 && app.shop_sell_type == 0 && ((app.joyTrg & 0x03000000L) != 0)) {
						num = get_sc_key_idx(app.joyTrg & 0x03000000L) - 10;
						if (app.selGrp != num) {
							app.selGrp = num;
							key_wrk = 10;
						} else key_wrk = 10;
					}
				} else if (app.shop_sel_flg < 11){
					// On the quantity step the two touch keys in 0xC000 pick selMnu. Touching the
					// choice that is already made confirms it through key_wrk.
					if ((app.joyTrg & 0xC000L) != 0) {
						num = get_sc_key_idx(app.joyTrg & 0xC000L);
						if (app.selMnu != num) {
							app.selMnu = num; sel_ctrl_init(app, 1, app.selMnu, 2);
							if (touch_mode == 0) snd_req_sub(app, KEY_DIR_7, 1);
							else key_wrk = 1;
						} else key_wrk = 1;
					}
				} else if (app.shop_sel_flg < KEY_DIR_7) {
					// On the confirm step a touch sets selAsk (1 carries out the trade, 0 backs
					// out) and confirms at once.
					if ((app.joyTrg & 0xC000L) != 0) {
						num = get_sc_key_idx(app.joyTrg & 0xC000L);
						app.selAsk = num;
						key_wrk = 1;
					}
				}
			}
			// The soft key backs out one step. It is ignored while the page is still scrolling
			// (menu_pos_spd_x nonzero).
			if ((app.joyTrg & _KEY_DIR_SOFT1) != 0 && app.menu_pos_spd_x == 0) {
				snd_req_sub(app, KEY_DIR_8, 1);
				if (app.shop_sel_flg < KEY_DIR_7) {
					if (app.shop_sel_flg == 0) {
						// From the list itself the shop is closed. Each branch sets the scr_hensu
						// values and redraw counters for its mode, and the toggle button bit is
						// cleared.
						if (app.shop_mode == 8) {
							app.selItm = 1;
							app.sftKeyChg = 3;
							if (app.kakin_shop_flg != 0) app.selMnu = 9;
						} else if (app.scr_hensu[276] == 3) {
							app.scr_hensu[301] = 0;
							app.scr_hensu[276] = 1;
							app.not_flip_cnt = 1;
						} else if (app.shop_mode == 4 || app.shop_mode == 5 || app.shop_mode == 6 || app.shop_mode == 7 || app.shop_mode == 3 || app.shop_mode == 2) {
							app.scr_hensu[3] = KEY_DIR_18; app.scr_hensu[0] = 1;
							app.not_flip_cnt = 3;
						} else {
							app.scr_hensu[3] = KEY_DIR_11; app.scr_hensu[0] = 1;
							app.not_flip_cnt = 3;
							app.shop_sel_wait = 3;
							app.scr_flg[KEY_DIR_12] = 0; if(app.shop_mode == 1) app.scr_flg[KEY_DIR_12] = 1;
						}
						app.map_rewrite_flg = 1;
						app.cptDrw &= ~(1 << KEY_DIR_SC_UP);
					} else {
						// From the confirm step (11 and up) the state drops by 10 back to the
						// quantity step. Weapon selling has no quantity step, so it returns to the
						// list instead.
						if (!(app.shop_mode == 1 && app.shop_sell_type == 0) && app.shop_sel_flg >= 11 && app.shop_sel_flg < KEY_DIR_7) {
							app.shop_sel_flg -= 10;
						} else {
							app.shop_sel_flg = 0;
							// Weapon selling keeps its marks and total, and only drops the bulk
							// panel focus unless sys_save[KEY_DIR_17] is set. Other modes clear
							// the pending count and total of the cursor item.
							if(app.shop_mode == 1 && app.shop_sell_type == 0){
								if (app.selOdr != 0 && app.sys_save[KEY_DIR_17] == 0) app.selOdr = 0;
							}else{ app.shop_buy_num_list[app.menu_csr] = 0; app.shop_all_price = 0; }
						}
					}
				} else {
					app.shop_sel_flg = 0;
				}
			} else {
				// set_num is how many units one purchase holds. Only the paid shop (mode 8) sells
				// in sets, with the set size taken from kakin_item_para column 3.
				set_num = 1;
				if (app.shop_mode == 8) set_num = kakin_item_para[app.menu_csr, 3];
				if (app.shop_sel_flg != 0) {
					if (app.shop_sel_flg < KEY_DIR_7) {
						if (app.shop_sel_flg < 11) {
							// States 1 to 10: the drum roll returns the chosen row, and that row's
							// have_item_list value is the quantity. The total is recomputed every
							// frame. Example: price 100, set_num 5 and roll value 15 give 100 *
							// (15 / 5) = 300 in mode 8.
							app.itemIdx = dram_item_list_ctrl(app, 2, app.selMnu == 0 ? 0: app.joyCnt);
							if (app.shop_mode == 8) {
								app.shop_buy_num_list[app.menu_csr] = app.have_item_list[app.itemIdx];
								app.shop_all_price = (int)app.shop_price_list[app.menu_csr] * (app.have_item_list[app.itemIdx] / set_num);
							} else {
								app.shop_buy_num_list[app.menu_csr] = app.have_item_list[app.itemIdx];
								app.shop_all_price = (int)app.shop_price_list[app.menu_csr] * app.have_item_list[app.itemIdx];
							}
							if ((app.joyTrg & _KEY_DIR_SELECT) != 0 || key_wrk != 0) {
								snd_req_sub(app, KEY_DIR_8, 1);
								// selMnu 0 cancels back to the list. selMnu 1 moves on to the
								// confirm step at shop_sel_flg + 10, with selAsk starting at 0.
								if (app.selMnu == 0){
									app.shop_buy_num_list[app.menu_csr] = 0; app.shop_all_price = 0;
									app.shop_sel_flg = 0;
								} else {
									app.shop_sel_flg += 10; app.selAsk = 0; //* 賢者の石用
								}
							} else {	// L,Rでカーソル移動
								num = mnuStart = app.selMnu;
								if ((app.joyTrg & 128L) != 0) {app.selMnu = 0; sel_ctrl_init(app, 1, app.selMnu, 2); }
								else if ((app.joyTrg & 64L) != 0) {app.selMnu = 1; sel_ctrl_init(app, 1, app.selMnu, 2); }
								else {}
								if (mnuStart != app.selMnu) snd_req_sub(app, KEY_DIR_7, 1);
							}
						} else if (app.shop_sel_flg < KEY_DIR_7) {
							if ((app.joyTrg & _KEY_DIR_SELECT) != 0 || key_wrk != 0) {
								if (app.selAsk >= 0) {
									snd_req_sub(app, KEY_DIR_8, 1);
								if (app.selAsk == 1) {
									// Buying modes make the total negative, so the single currency
									// add below spends it, while selling adds it.
									if(app.shop_mode == 0 || app.shop_mode == 4 || app.shop_mode == 8){ app.shop_all_price *= -1; } // マイナスにする
									// Every entry with a pending count is applied and then zeroed.
									// Modes 0, 4, 6 and 8 add items through item_chk with flag 1;
									// modes 1, 5 and 7 remove them, and weapon selling deletes by
									// slot index. mnuStart and num keep the last bought item id
									// and count for the analytics call.
									num = mnuStart = 0; for (int ii = 0; ii < app.mnuMax; ii++) {
										if (app.shop_buy_num_list[ii] > 0) {
											if (app.shop_mode == 0 || app.shop_mode == 4 || app.shop_mode == 6 || app.shop_mode == 8) {
											    mnuStart = app.shop_item_list[ii];
												app.item_chk_cnt = app.shop_buy_num_list[ii];
												num = app.shop_buy_num_list[ii];item_chk(app, app.shop_item_list[ii], 1);
											} else if (app.shop_mode == 1 || app.shop_mode == 5 || app.shop_mode == 7) {
												if(app.shop_mode == 1 && app.shop_sell_type == 0){
													del_have_wep_item_list(app, app.have_item_list[ii], 0);
												} else {
													app.item_chk_cnt = app.shop_buy_num_list[ii];
													item_chk(app, app.shop_item_list[ii], 0);
												}
											}
											app.shop_buy_num_list[ii] = 0;
										}
									}
									// Gold is changed for modes 0 to 3, the value at
									// scr_hensu[255] for modes 4 and 6, and the long value in
									// kakin_hensu for mode 8. Modes 5 and 7 change no currency
									// here.
									if (app.shop_mode != 4 && app.shop_mode != 5 && app.shop_mode != 6 && app.shop_mode != 7 && app.shop_mode != 8) {
										hen_gold_add(app, app.shop_all_price);
									} else if (app.shop_mode == 4 || app.shop_mode == 6) {
										app.scr_hensu[255] += (short)app.shop_all_price; // アビデンス
										if (app.shop_all_price < 0) {
											// In modes 4 and 6, amounts spent are also added up in
											// the long value at 1007, capped at 99999999.
											sint_add(app, app.scr_hensu, 1007, (int)(app.shop_all_price * -1));
											if (sint_get(app, app.scr_hensu, 1007) > 99999999) sint_set(app, app.scr_hensu, 1007, 99999999);
										}
									} else if (app.shop_mode == 8) {
										sint_add(app, app.kakin_hensu, 0, app.shop_all_price);
										analytics_item_req(mnuStart, num);
									}
									app.shop_all_price = 0;
									// Next state after a trade: mode 0 goes to KEY_DIR_7, mode 1
									// to KEY_DIR_8, mode 4 to KEY_DIR_10 and mode 8 to KEY_DIR_14.
									// Other modes stay where they are.
									if (app.shop_mode == 0) {
										app.shop_sel_flg = KEY_DIR_7;
									} else if (app.shop_mode == 1) {
										// After a sale the list is rebuilt from what is still
										// owned, because sold entries disappear and indices shift.
										if(app.shop_mode == 1 && app.shop_sell_type == 0){ del_have_wep_item_list(app, -1, 1); }
										have_item_list_reset(app); 
										app.mnuMax = 0;
										if(app.shop_sell_type == 0)
										{
											// Weapon slots whose scr_hensu[1700+slot] is not -1
											// are collected and sorted. have_item_list then holds
											// slot indices, and the weapon-selling list and its
											// delete call rely on them.
											for (int ii = 0; ii < get_now_wep_have_max(app); ii++) {
												if(app.scr_hensu[1700+ii] != -1){
													app.have_item_list[app.mnuMax++] = (short)ii;
												}
											}
											wep_sort_list(app, app.have_item_list, 0, app.mnuMax);
											for (int ii = 0; ii < app.mnuMax; ii++) {
												// The low byte of the slot value plus 60 gives the
												// item id. The price is half the table price plus 5%
												// for each slot counted from the high byte. Example:
												// table price 1000 with 2 slots gives 500 +
												// 500*10/100 = 550.
												i = (short)(app.scr_hensu[1700+app.have_item_list[ii]]&0xFF) + 60;
												app.shop_item_list[ii] = (short)i;
												if (item_price_tbl[i] >= 0) {
													app.shop_price_list[ii] = item_price_tbl[i] / 2;
													app.shop_price_list[ii] += (app.shop_price_list[ii] * (get_wep_slot_num(app, (short)((app.scr_hensu[1700+app.have_item_list[ii]]>>8)&0xFF)) * 5))/100;
												} else {
													app.shop_price_list[ii] = -1;		// 売却不可
												}
												app.shop_buy_num_list[ii] = 0;
											}
											app.selOdr = 0;
										}
										else
										{
											// Item selling lists ids 0 to 299 that are flagged at
											// scr_flg[660+id] and have bit 0 of item_dat_tbl
											// clear. It then adds KEY_DIR_30 ids from 300 up that
											// are flagged at scr_flg[600+id]. The sell price is
											// half the table price, or -1 when the table price is
											// negative.
											for (int ii = 0; ii < 300; ii++)
											{
												if (app.scr_flg[660+ii] != 0 && (item_dat_tbl[ii][0] & 1) == 0) {
													if(japan){
														app.menu_one_page_data[app.mnuMax] = item_nam_tbl[ii];
													}else{
														app.menu_one_page_data[app.mnuMax] = e_item_nam_tbl[ii];
													}

													app.shop_item_list[app.mnuMax] = (short)ii;
													if (item_price_tbl[ii] >= 0) {
														app.shop_price_list[app.mnuMax] = item_price_tbl[ii] / 2;
													} else {
														app.shop_price_list[app.mnuMax] = -1;		// 売却不可
													}
													app.shop_buy_num_list[app.mnuMax] = 0;
													app.mnuMax++;
												}
											}
											for (int ii = 0; ii < KEY_DIR_30; ii++) {
												if (app.scr_flg[600+ii] != 0) {
													app.shop_item_list[app.mnuMax] = (short)(ii+300);
													if(japan){
														app.menu_one_page_data[app.mnuMax] = item_nam_tbl[app.shop_item_list[app.mnuMax]];
													}else{
														app.menu_one_page_data[app.mnuMax] = e_item_nam_tbl[app.shop_item_list[app.mnuMax]];
													}
													if (item_price_tbl[app.shop_item_list[app.mnuMax]] >= 0) {
														app.shop_price_list[app.mnuMax] = item_price_tbl[app.shop_item_list[app.mnuMax]] / 2;
													} else {
														app.shop_price_list[app.mnuMax] = -1;		// 売却不可
													}
													app.shop_buy_num_list[app.mnuMax] = 0;
													app.mnuMax++;
												}
											}
										}
										// Keeps the page start valid for the shorter list.
										// Example: 12 entries with page start 12 gives 12/6*6 =
										// 12, which equals the count, so the start becomes 6 and
										// the cursor moves up once. The cursor is then clamped
										// below mnuMax.
										if (app.mnuMax <= 6) {
											app.menu_idx_start = 0;
										} else if (app.menu_idx_start + 6 > app.mnuMax) {
											app.menu_idx_start = app.mnuMax / 6 * 6; if (app.menu_idx_start == app.mnuMax) { app.menu_idx_start -= 6; app.menu_csr--; }
										}
										while (app.mnuMax > 0 && app.menu_csr >= app.mnuMax) app.menu_csr--;
										app.shop_sel_flg = KEY_DIR_8;
									} else if (app.shop_mode == 4) {
										app.shop_sel_flg = KEY_DIR_10;
									} else if (app.shop_mode == 8) {
										app.shop_sel_flg = KEY_DIR_14;
									}

								} else {
									// Answering no returns weapon selling to the list and other
									// modes to the quantity step.
									if(app.shop_mode == 1 && app.shop_sell_type == 0){ app.shop_sel_flg = 0;}else{app.shop_sel_flg -= 10;}	// 賢者の石用
								}
								}
							} else if ((app.joyTrg & (128L | 64L)) != 0) {
								// The 128 or 64 key toggles selAsk between 0 and 1.
								app.selAsk = (app.selAsk + 1) & 1;
								snd_req_sub(app, KEY_DIR_7, 1);
							}
						}
					} else {
						// Any state from KEY_DIR_7 up waits for select or the 0x4000 touch key,
						// then returns to the list.
						if ((app.joyTrg & (_KEY_DIR_SELECT | 0x4000L)) != 0) {
							app.sftKeyChg = 3; snd_req_sub(app, KEY_DIR_8, 1);
							app.shop_sel_flg = 0;
						}
					}
				} else {
					if (app.menu_pos_spd_x != 0) {
						app.sftKeyChg = 0;
					} else {
						app.sftKeyChg = 3;
					}

					page_stt_x = 480; page_stt_y = 128+8+48;

					// num is the start index of the last page. Example: 13 entries give 12; 12
					// entries give 12, then 6, because a page starting at the count would be
					// empty.
					num = app.mnuMax / cmax * cmax; if (num == app.mnuMax) { num -= cmax; }
					// menu_flick_chk returns 0 when no flick is pending. A return of 2 or 3 jumps
					// to the first or the last page.
					i = menu_flick_chk(app, app.menu_idx_start, num);
					if (i == 0) {
						// The page window gets the page count, rounded up, and the current page. A
						// result above 0 is a 1-based page: a different page starts a flick, and
						// the same page only resets the window.
						i = page_window_touch_ctrl(app, page_stt_x, page_stt_y, key_page_up, key_page_down, (app.mnuMax+cmax-1)/cmax, app.menu_idx_start/cmax);
						if (i > 0) {
							if (i - 1 != app.menu_idx_start/cmax) { snd_req_sub(app, KEY_DIR_8, 1); menu_flick_set(app, i-1, app.menu_idx_start, cmax, 0); }
							else { page_window_touch_init(app); }
						}
					} else if (i == 2) { // 黒押し
						menu_flick_set(app, 0, app.menu_idx_start, cmax, 1);
					} else if (i == 3) { // 赤押し
						menu_flick_set(app, num/cmax, app.menu_idx_start, cmax, 1);
					}

					if (i == 0) {
						// 選択肢処理
						{
							// 選択肢移動
							if ((app.joyCnt & (_KEY_DIR_SELECT | 128L | 64L | 8L | 1L)) == 0 && (app.joyTrg & 0x3FC000L) != 0) {
								// A touch on a list row selects the row at page start plus key
								// index. Touching the row under the cursor counts as select
								// through key_wrk 1.
								num = get_sc_key_idx(app.joyTrg & 0x3FC000L) + app.menu_idx_start;
								if (app.menu_csr != num) {
									snd_req_sub(app, KEY_DIR_7, 1);
									app.menu_csr = num;
								} else {
									key_wrk = 1;
								}
							}
							if ((app.joyTrg & _KEY_DIR_SELECT) != 0 || key_wrk != 0) {
								if (app.mnuMax > 0) {
									// Touching a row while the bulk panel has focus moves focus
									// back to the rows instead of acting on the panel.
									if(key_wrk == 1 && app.shop_mode == 1 && app.shop_sell_type == 0 && app.selOdr != 0) app.selOdr = 0;	// 賢者の石用
									if(app.shop_mode == 1 && app.shop_sell_type == 0 && ((app.selOdr != 0) || (key_wrk == 10))){ // まとめて売る２

										// selGrp 0 marks every sellable, unmarked weapon and adds
										// its price. selGrp 1 goes to confirm state KEY_DIR_SC_UP,
										// but only when the total is positive.
										if(app.selGrp == 0){ // まとめて売る
											if(app.mnuMax > 0){
												snd_req_sub(app, KEY_DIR_8, 1);
												for (int ii = 0; ii < app.mnuMax; ii++) {
													if (app.shop_price_list[ii] >= 0 && app.shop_buy_num_list[ii] == 0) {
														app.shop_buy_num_list[ii] = 1;
														app.shop_all_price += app.shop_price_list[ii];
													}
												}
											}
										}else if(app.selGrp == 1 && app.shop_all_price > 0){ // 売る
											app.shop_sel_flg = KEY_DIR_SC_UP;
											snd_req_sub(app, KEY_DIR_8, 1);
											app.selMnu = 1; sel_ctrl_init(app, 1, app.selMnu, 2);
										}
									}else if ((app.shop_mode == 0 && sint_cmp(app, app.scr_hensu, 308, app.shop_price_list[app.menu_csr]) >= 0 && ((item_dat_tbl[app.shop_item_list[app.menu_csr]][0] & 1) == 0 && get_have_item_num(app, app.shop_item_list[app.menu_csr], 0) < 99 || (item_dat_tbl[app.shop_item_list[app.menu_csr]][0] & 1) != 0 && get_have_wep_num(app) < get_now_wep_have_max(app))) || (app.shop_mode == 1 && app.shop_price_list[app.menu_csr] >= 0)) {
										// Reached when a mode 0 purchase is possible or a mode 1
										// item is sellable. A purchase needs gold in the long
										// value at 308 of at least the price, and room: under 99
										// of a normal item, or a free weapon slot when bit 0 of
										// item_dat_tbl is set.
										num = 0;
										if (app.shop_mode == 1 && app.shop_sell_type == 0) {
											snd_req_sub(app, KEY_DIR_8, 1);
											// Weapon selling toggles a single mark per row and
											// keeps the running total in step.
											if (app.shop_buy_num_list[app.menu_csr] == 0) {
												app.shop_buy_num_list[app.menu_csr] = 1;
												app.shop_all_price += app.shop_price_list[app.menu_csr];
											} else {
												app.shop_buy_num_list[app.menu_csr] = 0;
												app.shop_all_price -= app.shop_price_list[app.menu_csr];
											}
										} else {
											snd_req_sub(app, KEY_DIR_8, 1);
											app.shop_buy_num_list[app.menu_csr] = 1;
											app.shop_all_price = app.shop_price_list[app.menu_csr];

											app.selMnu = 1; sel_ctrl_init(app, 1, app.selMnu, 2);
											if (app.shop_mode == 0) {
												app.shop_sel_flg = 1;
												wrk = app.shop_all_price;
												num = app.shop_buy_num_list[app.menu_csr];
												// Raises the quantity until the next unit is
												// unaffordable or would break the cap. Example: 350
												// gold at price 100 gives totals 100, 200 and 300,
												// then 400 fails, so the maximum is 3. Holding 97 of
												// an item gives 97+1<99 but not 97+2<99, so the
												// maximum is 2.
												for (;;) {
													if (sint_cmp(app, app.scr_hensu, 308, wrk + app.shop_price_list[app.menu_csr]) >= 0 && ((item_dat_tbl[app.shop_item_list[app.menu_csr]][0] & 1) == 0 && get_have_item_num(app, app.shop_item_list[app.menu_csr], 0) + num < 99 || (item_dat_tbl[app.shop_item_list[app.menu_csr]][0] & 1) != 0 && get_have_wep_num(app) + num < get_now_wep_have_max(app))) {
														num++; wrk += app.shop_price_list[app.menu_csr];
													} else break;
												}
												app.have_item_list_max = (short)num;
											} else if (app.shop_mode == 1) {
												app.shop_sel_flg = 2;
												// Selling lets the player choose up to the owned
												// count.
												app.have_item_list_max = (short)get_have_item_num(app, app.shop_item_list[app.menu_csr], 1);
											}
											// have_item_list is reused as the drum roll's values
											// 1..max, and itemIdx and itemIdxSta start at its
											// first row.
											num = 0; while (num < app.have_item_list_max) { app.have_item_list[num] = (short)(num + 1); num++; }
											app.itemIdxSta = 0; app.itemIdx = 0;
											dram_roll_init(2, 1, 300, 262, app.have_item_list, null, null, 300, 60, app.have_item_list_max, 5, -2, 2);
										}
									} else if (app.shop_mode == 1 && app.shop_price_list[app.menu_csr] < 0) { // 売却不可
										// A price of -1 means the item cannot be sold, so a dialog
										// is shown and dialogFlg blocks further input.
										snd_req_sub(app, KEY_DIR_8, 1); app.dialogFlg = 3;
										if (japan) dialog(app, "このアイテムは売却できません！");
										else dialog(app, "Cannot sell!");
									} else if (app.shop_mode == 4 && app.scr_hensu[255] >= app.shop_price_list[app.menu_csr] && get_have_item_num(app, app.shop_item_list[app.menu_csr], 0) < 99) {
										// Mode 4 uses the same quantity search as mode 0, but pays
										// from scr_hensu[255].
										num = 0; app.shop_sel_flg = 4; snd_req_sub(app, KEY_DIR_8, 1);
										app.selMnu = 1; sel_ctrl_init(app, 1, app.selMnu, 2);
										app.shop_buy_num_list[app.menu_csr] = 1;
										app.shop_all_price = app.shop_price_list[app.menu_csr];
										wrk = app.shop_all_price;
										num = app.shop_buy_num_list[app.menu_csr];
										for (;;) {
											if (app.scr_hensu[255] >= wrk + app.shop_price_list[app.menu_csr] && ((item_dat_tbl[app.shop_item_list[app.menu_csr]][0] & 1) == 0 && get_have_item_num(app, app.shop_item_list[app.menu_csr], 0) + num < 99 || (item_dat_tbl[app.shop_item_list[app.menu_csr]][0] & 1) != 0 && get_have_wep_num(app) + num < get_now_wep_have_max(app))) {
												num++; wrk += app.shop_price_list[app.menu_csr];
											} else break;
										}
										app.have_item_list_max = (short)num;
										num = 0; while (num < app.have_item_list_max) { app.have_item_list[num] = (short)(num + 1); num++; }
										app.itemIdxSta = 0; app.itemIdx = 0;
										dram_roll_init(2, 1, 300, 262, app.have_item_list, null, null, 300, 60, app.have_item_list_max, 5, -2, 2);
									} else if (app.shop_mode == 8 && sint_get(app, app.kakin_hensu, 0) >= app.shop_price_list[app.menu_csr] && get_have_item_num(app, app.shop_item_list[app.menu_csr], 0) < kakin_item_para[app.menu_csr, 4]) {
										app.shop_sel_flg = 8; snd_req_sub(app, KEY_DIR_8, 1);
										app.selMnu = 1; sel_ctrl_init(app, 1, app.selMnu, 2);
										app.shop_buy_num_list[app.menu_csr] = (short)set_num;
										app.shop_all_price = app.shop_price_list[app.menu_csr];
										wrk = app.shop_all_price;
										num = app.shop_buy_num_list[app.menu_csr];
										// Steps in whole sets while the balance covers one more
										// set and the owned count stays under the limit in
										// kakin_item_para column 4. Example: set 10, limit 50,
										// owning 20: 10, then 20, then 20+30<50 fails, so the roll
										// offers 10, 20 and 30.
										for (;;) {
											if (sint_cmp(app, app.kakin_hensu, 0, wrk + app.shop_price_list[app.menu_csr]) >= 0 && get_have_item_num(app, app.shop_item_list[app.menu_csr], 0) + num < kakin_item_para[app.menu_csr, 4]) {
												num += set_num; wrk += app.shop_price_list[app.menu_csr];
											} else break;
										}
										app.have_item_list_max = (short)(num/set_num);
										num = 0; while (num < app.have_item_list_max) { app.have_item_list[num] = (short)((num + 1)*set_num); num++; }
										app.itemIdxSta = 0; app.itemIdx = 0;
										dram_roll_init(2, 1, 300, 262, app.have_item_list, null, null, 300, 60, app.have_item_list_max, 5, -2, 2);
									}
								}
							} else {
								if(app.shop_mode == 1 && app.shop_sell_type == 0 && app.selOdr != 0){  // 賢者の石用
									// With the bulk panel focused, 128 and 64 move selGrp within 0
									// to 1. 1 leaves the panel for the bottom row of the page, and
									// 8 leaves it for the page start.
									if ((app.joyCnt & 128L) != 0) {
										if(app.selGrp > 0){ app.selGrp--; snd_req_sub(app, KEY_DIR_7, 1); }
									} else if ((app.joyCnt & 64L) != 0) {
										if(app.selGrp < 1){ app.selGrp++; snd_req_sub(app, KEY_DIR_7, 1); }
									} else if ((app.joyCnt & 1L) != 0) {
										app.selOdr = 0; snd_req_sub(app, KEY_DIR_7, 1); app.menu_csr = app.menu_idx_start + cmax-2; while (app.menu_csr >= app.mnuMax) app.menu_csr -= 2;
									} else if ((app.joyCnt & 8L) != 0) {
										app.selOdr = 0; snd_req_sub(app, KEY_DIR_7, 1); app.menu_csr = app.menu_idx_start;
									}
								}else{
									// カーソル移動
									num = app.menu_csr;app.itemIdx = app.menu_csr; app.itemIdxSta = app.menu_idx_start; item_csr_ctrl3(app, 3, app.mnuMax, 2);
									// item_csr_ctrl3 works on itemIdx and itemIdxSta, so the
									// cursor and page start are copied in before the call and back
									// out here. num keeps the old cursor to tell whether it moved.
									app.menu_csr = app.itemIdx; app.menu_idx_start = app.itemIdxSta;
									if(app.shop_mode == 1 && app.shop_sell_type == 0){
										// In weapon selling, pressing 8 or 1 when the cursor
										// cannot move any further moves focus to the bulk panel,
										// on its first button.
										if (app.mnuMax > 0 && ((app.joyCnt & (8L | 1L)) != 0) && num == app.menu_csr) { // まとめて売る用
											if (num == app.menu_csr) { snd_req_sub(app, KEY_DIR_7, 1); }
											app.selOdr = 1;app.selGrp = 0;app.menu_csr = num;
										}
									}else{
										if (num == app.menu_csr && app.mnuMax > 0) {
											if ((app.joyCnt & 1L) != 0) {
												// When the cursor cannot move, 1 wraps to the bottom
												// row in the same column and 8 to the top row at
												// page start plus menu_csr % 2. Example: start 6, 12
												// entries, cursor 9: 9+4 = 13, then 11.
												snd_req_sub(app, KEY_DIR_7, 1); app.menu_csr = app.menu_csr + cmax-2; while (app.menu_csr >= app.mnuMax) app.menu_csr -= 2;
											} else if ((app.joyCnt & 8L) != 0) {
												snd_req_sub(app, KEY_DIR_7, 1); app.menu_csr = app.menu_idx_start + app.menu_csr % 2;
											}
										}
									}
								}
							}
						}
					}
					num = app.menu_idx_start;
					// While a flick scrolls, menu_flick_ctrl updates the page start. A pending
					// jump sets the page and, if given, the cursor, then clears both jump values
					// to -1; otherwise the cursor moves with the page. The cursor is then clamped
					// to the last entry.
					if (0 != menu_flick_ctrl(app, ref app.menu_idx_start, cmax)) {
						if (app.menu_flick_jump_idx >= 0) {
							app.menu_csr = app.menu_idx_start = app.menu_flick_jump_idx;
							if (app.menu_flick_jump_csr >= 0) app.menu_csr = app.menu_flick_jump_csr;

							app.menu_flick_jump_idx = app.menu_flick_jump_csr = -1;
						} else {
							app.menu_csr += app.menu_idx_start - num;
						}
						if (app.menu_csr >= app.mnuMax) app.menu_csr = app.mnuMax - 1;
					}
				}
			}
		}
	}
	//*******************************************************
	//			アイテムメニュー一ページ戻しセーブ
	//*******************************************************
	void menu_page_up(ref int menu_start, ref int menu_csr, int menu_max, int menu_show_max) {
		// Before the first page, this wraps to the last page and moves the cursor by the same
		// distance, clamped to the last entry. Example: 14 entries, 6 per page, cursor 3: start
		// 12, cursor 15, clamped to 13. With 12 entries the start would equal the count, so 6 is
		// used.
		if (menu_start - menu_show_max < 0) {
			menu_start = menu_max/menu_show_max * menu_show_max;
			if (menu_start == menu_max) {
				menu_start = menu_max - menu_show_max;
				menu_csr += (menu_max - menu_show_max)/menu_show_max * menu_show_max;
			} else {
				menu_csr += menu_max/menu_show_max * menu_show_max;
			}
			if (menu_csr >= menu_max) menu_csr = menu_max - 1;
		} else {
			menu_start -= menu_show_max;
			menu_csr -= menu_show_max;
		}
	}
	//*******************************************************
	//			アイテムメニュー一ページ送りセーブ
	//*******************************************************
	void menu_page_down(ref int menu_start, ref int menu_csr, int menu_max, int menu_show_max, int menu_xlen) {
		// Past the last page, this wraps to the first page and keeps the cursor's offset within
		// the page.
		if (menu_start + menu_show_max >= menu_max) {
			menu_start = 0;
			menu_csr %= menu_show_max;
			return;
		} else {
			menu_start += menu_show_max;
			menu_csr += menu_show_max;
			// A cursor beyond the last entry snaps to the start of the last row. Example: 14
			// entries, row width 2, cursor 17 gives 13/2*2 = 12.
			if (menu_csr >= menu_max) menu_csr = (menu_max - 1)/menu_xlen * menu_xlen;
		}
	}
	//*******************************************************
	//			メニューの飾り
	//*******************************************************
	int menu_proc(GameLib app, string[] tbl, int dsp_max, int max, int x, int y, int sizex, int sizey, int bcol, int scol, int ncol, int height, int flg)
	{
		int			i=0, wrk;
		int			num, sta, ans=-1;

		// bcol -1 skips the background fill.
		if (bcol != -1) { __setColor(app, bcol); _fillRect(x, y, sizex, sizey); }

		// Input is read only with no dialog, a non-empty menu and no scroll in progress.
		if (app.dialogFlg == 0 && max > 0 && app.menu_pos_spd_x == 0) {
			if ((app.joyCnt & (_KEY_DIR_SELECT | 128L | 64L | 8L | 1L)) == 0 && (app.joyTrg & 0x3C0000L) != 0) {
				// The touched key's index minus 4 is added to the page start. Touching the row
				// under the cursor selects it.
				num = app.menu_idx_start + get_sc_key_idx(app.joyTrg & 0x3C0000L) - 4;
				if (app.menu_csr != num) {
					app.menu_csr = num;
					snd_req_sub(app, KEY_DIR_7, 1);
				} else {
					i = 1;
				}
			}
			// Select returns the cursor index. Every other path returns -1.
			if ((app.joyTrg & _KEY_DIR_SELECT) != 0 || i != 0) {
				snd_req_sub(app, KEY_DIR_8, 1);
				return app.menu_csr;
			} else {
				if ((app.joyCnt & 128L) != 0 || (app.joyTrg & _KEY_DIR_SC_UP) != 0) {
					// At cursor 0 the up input flicks to index 2, and at cursor 2 the down input
					// flicks to 0. Otherwise a scroll starts with menu_pos_spd_x set to 1 or -1.
					if (app.menu_csr == 0) {
						menu_flick_set(app, 2, app.menu_csr, 1, 1);
					} else {
						app.menu_pos_add_x = 0; app.menu_pos_spd_x = 1;
					}
				} else if ((app.joyCnt & 64L) != 0 || (app.joyTrg & _KEY_DIR_SC_DN) != 0) {
					if (app.menu_csr == 2) {
						menu_flick_set(app, 0, app.menu_csr, 1, 1);
					} else {
						app.menu_pos_add_x = 0; app.menu_pos_spd_x = -1;
					}
				}
			}
		}
		return ans;
	}
}
