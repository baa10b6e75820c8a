/*
 * Runs three menu screens: a character's skill or item list under Status, the Tactics screen, and
 * the top level of the Equip screen. Each screen has a per-frame ctrl method that reads input, a
 * draw method and a ret method for going back, and some have an init method. They share state on
 * app: selSys, selGrp and selPos track focus, itemIdx and itemIdxSta hold the cursor and the first
 * visible row, and show_chr is the shown party slot. Input arrives as the bit masks joyTrg
 * (triggered this frame) and joyCnt (held). Character numbers are read from scr_hensu[269+slot],
 * and tactics are kept in scr_hensu[1013+character].
 */
using UnityEngine;
using System;

public partial class gameSystem
{
//#############################
//##  メニュー、ステータス  ##
//#############################

	void menu_stat_skill_ctrl(GameLib app) {
		int sel, up = 0;
		int mode = 0, draw_flg;

		int set_flg;

		// ch_num is the number of entries per list page: 8, or 6 when selSys is 2. It drives the
		// page count, the last-page start and the row jumps below.
		int ch_num = 8, i, scroll_flg=0;
		int chr_num;
		int kari_itemidx;

		// kari_itemidx keeps show_chr as it was at the start of the frame, so the check further
		// down can tell that the character changed by any route.
		chr_num = app.scr_hensu[269+app.show_chr];
		kari_itemidx = app.show_chr;

		if (app.selSys==2) ch_num = 6;

		// Touch keys count only when none of the 0x04C9 bits are held (they include the 0x01,
		// 0x08, 0x40 and 0x80 keys used below) and no horizontal flick offset is pending.
		if ( (app.joyCnt&0x04C9L)==0 &&  app.menu_pos_add_x==0 ) {
			// Group tabs exist only in selSys 0. A new group resets the list to its top and
			// rebuilds it with mask 1<<selGrp. Focus goes to the list when it has entries,
			// otherwise to the group selector (2). Tapping the current group again moves focus
			// from the character into the list.
			if ( (app.joyTrg&0x1C000L) != 0 && app.selSys==0) {
				sel = get_sc_key_idx(app.joyTrg&0x1C000L);
				if ( app.selGrp != sel ) {
					snd_req_sub(app,KEY_DIR_7, 1);
					app.selGrp = sel;
					app.itemIdx=0;
					app.itemIdxSta=0;
					use_skill_list_set(app, 1<<app.selGrp, chr_num, 2);

					sel_ctrl_init(app, 1, app.selGrp, 3);
					app.selPos = 2;

					//	技能の選択
					if (app.have_item_list_max > 0) app.selPos = 1;
				}
				// 選択された場合には、技能を使用している形とする
				else {
					if ( app.selPos==0 && app.have_item_list_max > 0 ) app.selPos = 1;
				}
				// scroll_flg makes the navigation block below skip this frame, so the same trigger
				// is not handled twice.
				scroll_flg = 1;
			}
			else
				if ( (app.joyTrg&0x07F80000L)!=0 ) {
				// Subtracting 5 and adding itemIdxSta turns a row key into an absolute list index.
				// For example, a key index of 7 with itemIdxSta 8 gives 10. Tapping the row that
				// is already selected sets scroll_flg instead.
				sel = get_sc_key_idx(app.joyTrg&0x07F80000L)-5+app.itemIdxSta;
				if ( app.itemIdx != sel ) {
					snd_req_sub(app,KEY_DIR_7, 1);
					app.itemIdx = sel;
				}
				else {
					scroll_flg = 1;
				}

				app.selPos = 1;
			}
			else if ((app.joyTrg&0xF8000000L)!=0) {

				// Portrait keys minus 13 give the party slot. mode 2 lets the character block
				// below rebuild the lists even though selPos is not 0.
				sel = get_sc_key_idx(app.joyTrg&0xF8000000L)-13;

				if (app.show_chr != sel) {
					app.show_chr = (sbyte)sel;
					mode = 2;

					app.selPos=1; //	技能の選択
				}
			}
		}

		if (scroll_flg==0) {
			// selPos 2 is the group selector. If sel_ctrl returns a new group, the list is
			// rebuilt. Otherwise 0x01 moves to the character and 0x08 enters the list at the top
			// of the current page. With an empty list, either key (0x09) goes to the character.
			if (app.selSys==0 && app.selPos==2 && app.menu_pos_add_x==0) {

				sel = sel_ctrl(app);
				if ( sel != app.selGrp ) {
					app.selGrp = sel;
		 			app.itemIdx=0;
					app.itemIdxSta=0;
					use_skill_list_set(app, 1<<app.selGrp, chr_num, 2);

				}
				else if ( app.have_item_list_max > 0 ) {

					if ( (app.joyTrg&0x01L)!=0 ) {
						snd_req_sub(app,KEY_DIR_7, 1);
						app.selPos=0;
					}
					else if ( (app.joyTrg&0x08L)!=0 ) {
						snd_req_sub(app,KEY_DIR_7, 1);
						app.selPos=1; app.itemIdx=app.itemIdxSta;
					}

				}
				else if ( (app.joyTrg&0x09L)!=0 ) {
					snd_req_sub(app,KEY_DIR_7, 1);
					app.selPos=0;
				}
			}
			else {
				// キャラ画像の選択
				if ((app.selPos==0||mode==2) && app.menu_pos_add_x==0) {

					if ( (app.joyTrg&0x80L)!=0 ) {
						app.show_chr--;
						if (app.show_chr < 0) app.show_chr += app.player_max;
					}
					else if ( (app.joyTrg&0x40L)!=0 ) {
						app.show_chr++;
						if (app.show_chr >= app.player_max) app.show_chr = 0;
					}
					else if ((app.joyTrg&0x01L)!=0) {

						if ( app.have_item_list_max > 0 ) {
							snd_req_sub(app,KEY_DIR_7, 1);
							// The cursor starts at the second-to-last row slot of the page and
							// steps back by 2 until it is inside the list, which keeps the index
							// parity. For example, ch_num 8, itemIdxSta 0 and 5 items give 6, then
							// 4.
							app.selPos=1; app.itemIdx=app.itemIdxSta+ch_num-2;
							while (app.itemIdx>=app.have_item_list_max) {
								app.itemIdx -= 2;
							}
						}
						else if (app.selSys==0) {
							snd_req_sub(app,KEY_DIR_7, 1);
							app.selPos=2;
						}
					}
					else if ( (app.joyTrg&0x08L)!=0 ) {

						if (app.selSys==0) {
							snd_req_sub(app,KEY_DIR_7, 1);
							app.selPos = 2;								
						}
						else if ( app.have_item_list_max > 0 ) {
							snd_req_sub(app,KEY_DIR_7, 1);
							app.selPos=1; app.itemIdx=0;
						}
					}

					// A changed character resets the flick and page state and empties the list,
					// then rebuilds it for the new character. selSys 0 uses skill groups starting
					// at mask 1, selSys 1 uses mode 3, and anything else uses mode 7.
					if (kari_itemidx != app.show_chr) {
						snd_req_sub(app,KEY_DIR_7, 1);
						app.menu_pos_add_x = 0;
						app.menu_pos_spd_x = 0;
						app.menu_flick_jump_idx = -1;
						page_window_touch_init(app);
						app.itemIdx=0;
						app.itemIdxSta=0;
						app.have_item_list_max = 0;

						if (app.selSys == 0) {
							use_zoku_set(app, app.scr_hensu[269+app.show_chr], 1);
							use_skill_list_set(app,1, app.scr_hensu[269+app.show_chr], 2);
							app.selGrp=0;
							sel_ctrl_init(app, 1, app.selGrp, 3);
						}
						else if (app.selSys==1) { //	アイテム選択。
							use_skill_list_set(app,0, app.scr_hensu[269+app.show_chr], 3);
						}
						else {
							use_skill_list_set(app,0, app.scr_hensu[269+app.show_chr], 7);
						}

						// After a portrait tap, focus lands in the list if it has entries and
						// otherwise on the group selector.
						if (mode==2) {
							app.selPos=2; //	技能の選択
							if ( app.have_item_list_max > 0 ) app.selPos=1; //	技能の選択
						}
					}
				}
				else {
					// max_idx is the first index of the last page. 13 items with ch_num 8 give 8.
					// 16 items also give 8, because 16 equals the count and is reduced by ch_num,
					// so no empty trailing page is counted.
					int max_idx = app.have_item_list_max/ch_num*ch_num;
					if (max_idx == app.have_item_list_max) {
						max_idx -= ch_num;
					}
					// A result of 0 from menu_flick_chk falls through to page-button taps. A
					// result of 2 flicks to page 0 and 3 flicks to the page at max_idx.
					int ret = menu_flick_chk(app, app.itemIdxSta, max_idx);
					if (ret == 0) {
						// The page count rounds up, so (13+7)/8 = 2. The current page is
						// itemIdxSta/ch_num. A returned value minus 1 is the tapped page, and
						// tapping the current page only resets the touch state.
						ret = page_window_touch_ctrl(app, 480, 184, KEY_DIR_14, KEY_DIR_22, (app.have_item_list_max+ch_num-1)/ch_num, app.itemIdxSta/ch_num);
						if (ret > 0) {
							if ((ret-1) != app.itemIdxSta/ch_num) {
								snd_req_sub(app,KEY_DIR_8, 1);
								menu_flick_set(app, ret-1, app.itemIdxSta, ch_num, 0);
							}
							else
								page_window_touch_init(app);
						}
					}
					else if (ret == 2) {
						menu_flick_set(app, 0, app.itemIdxSta, ch_num, 1);
					}
					else if (ret == 3) {
						menu_flick_set(app, max_idx/ch_num, app.itemIdxSta, ch_num, 1);
					}

					// Cursor keys are handled only when there is no flick or page action, no
					// select trigger and no portrait change this frame. If the cursor could not
					// move and this is not a battle, held 0x01 or 0x08 moves focus out of the
					// list.
					if (ret==0 && (app.joyTrg&_KEY_DIR_SELECT)==0 && mode==0) {
						sel = app.itemIdx;
						item_csr_ctrl3(app, 4, app.have_item_list_max, 2);
						if ( sel==app.itemIdx && app.battle_flg==false ) {
							if ( (app.joyCnt&0x01L) != 0 ) {
								snd_req_sub(app,KEY_DIR_7, 1);
								if (app.selSys==0)
									app.selPos=2;
								else
									app.selPos=0;
							}
							else if ( (app.joyCnt&0x08L) != 0 ) {
								snd_req_sub(app,KEY_DIR_7, 1);
								if (app.have_item_list_max > 0)
									app.selPos=0;
								else
									app.selPos=2;
							}
						}
					}
					// sel keeps the old page start. When a flick moves itemIdxSta, the cursor
					// either lands on a jump target or shifts by the same amount to stay on its
					// row, and it is then clamped to the last entry.
					sel = app.itemIdxSta;
					ret = menu_flick_ctrl(app, ref app.itemIdxSta, ch_num);
					if (ret != 0) {
						if (app.menu_flick_jump_idx >= 0) {
							app.itemIdx = app.itemIdxSta = app.menu_flick_jump_idx;
							if (app.menu_flick_jump_csr >= 0) {
								app.itemIdx = app.menu_flick_jump_csr;
							}
							app.menu_flick_jump_idx = -1;
							app.menu_flick_jump_csr = -1;
						}
						else
							app.itemIdx += app.itemIdxSta-sel;
						if (app.itemIdx >= app.have_item_list_max)
						{
							app.itemIdx = app.have_item_list_max-1;
						}
					}

				}
			}
		}
	}

	void menu_stat_skill_draw(GameLib app) {
		int i;

		int[] posarr = new int[] {697, 697+47, 697+95, 697+142};
		int chr_num;

		chr_num = app.scr_hensu[269+app.show_chr];

		// Battles draw skills with mode 1 and skip the party status. Elsewhere the status is drawn
		// unless mnuFlg bit 0x2000 is set.
		if (app.battle_flg == true) {
			chr_skill_draw(app, 1);
		} else {
			chr_skill_draw(app, 4);
			if ((app.mnuFlg&0x2000)==0) {
				sbyte val=app.show_chr;
				i = val; int j = val;
				// i is the highlighted slot. It is -1 unless focus is on the character and
				// sys_save[31] is nonzero, while j always passes the shown slot.
				if (app.selPos !=0 || app.sys_save[31]==0) {
					i = -1;
				}

				party_stat_draw(app, i, j, 0,1, 0);
			}
		}


	}

	/// <summary>
	/// Going back restores selGrp from selEqu and the title, and re-inits the selector at selSys.
	/// It reloads the portrait only when selOpt differs from show_chr, then pops this menu.
	/// </summary>
	void menu_stat_skill_ret(GameLib app) {
		app.selPos=0;
		app.selGrp=app.selEqu;
		
		if (japan) {
			app.menu_title = "ステータス";
		} else {
			app.menu_title = "Status";
		}

		sel_ctrl_init(app, 0, app.selSys, 3);
		if (app.selOpt != app.show_chr) {
			menu_stat_img_set(app, app.scr_hensu[269+app.show_chr]);
		}

		kill_menu();
	}


//############################
//#	作戦
//############################

	void menu_tactics_init(GameLib app) {
		// The row selector has player_max+1 entries. Row 0 sets every character at once, and row n
		// sets party slot n-1.
		app.sftKeyChg = 3;

		app.selSys = 0;
		app.selGrp = 0;

		app.sub_cock_draw_cancel_flg = 1;

		sel_ctrl_sub_init(app, 0,app.selSys,app.player_max+1,1,1);

		app.have_item_list_max = 0;
		// The tactic list is simply the indices 0 to 4, one per tactic.
		for(int i=0;i<5;i++) {
			app.have_item_list[app.have_item_list_max++] = (short)i;
		}
		
		app.list_camera_cancel = 0;

		if (japan) {
			app.menu_title = "作　戦";
		} else {
			app.menu_title = "Tactics";
		}
	}
			
	void menu_tactics_ctrl(GameLib app) {
		int sel, up, no;
		int mode=0;

		// A row tab that picks a new row re-inits the selector and gives mode 2. Tapping the
		// current row gives mode 1, which opens the tactic list.
		if ( (app.joyCnt&0x04C9L)==0 && (app.joyTrg&0xFC000L)!=0 ) {
			sel = get_sc_key_idx(app.joyTrg&0xFC000L);
			if (app.selSys != sel) {
				app.selSys = sel;
				sel_ctrl_sub_init(app, 0, app.selSys,app.player_max+1, 1, 1);
				snd_req_sub(app,KEY_DIR_7, 1);
				mode = 2;
			}
			else {
				mode = 1;
			}
		}
		if (mode==2) {
			tactics_cur_init(app);
		}

		// selGrp 0 means rows are being chosen and 1 means a tactic is being chosen.
		if (app.selGrp == 0) {
			if (mode != 2 && ( (app.joyTrg&_KEY_DIR_SELECT)!=0 || mode==1)) {
				snd_req_sub(app,KEY_DIR_8, 1);
				app.selGrp = 1;
				tactics_cur_init(app);
			}
			else if (mode==0) {
				sel = app.selSys;
				app.selSys = sel_ctrl(app);
				if ( sel != app.selSys ) {
					// Wrapping between the first and the last row clears selOpt and selOptSta
					// instead of moving the tactic cursor.
					if ( (sel == 0 && app.selSys == app.player_max) || (sel == app.player_max && app.selSys == 0) ) {
						app.selOptSta = 0;
						app.selOpt = 0;
					}
					else
						tactics_cur_init(app);
				}
			}
		}
		else if (mode==0) {
			app.itemIdx = item_list_ctrl(app, app.itemIdx, app.itemIdxSta, 0,5,0);


			if ( (app.joyTrg&_KEY_DIR_SELECT)!=0 ) {
				snd_req_sub(app,KEY_DIR_8, 1);
				// Row 0 writes the tactic to every party member's scr_hensu[1013+character]. Any
				// other row writes it only for that slot's character.
				if (app.selSys == 0) {
					for(int j=0;j<app.player_max;j++) {
						int chr_no = app.scr_hensu[269+j];
						app.scr_hensu[1013+chr_no] = (short)app.itemIdx;
					}
				}
				else {
					int chr_no = app.scr_hensu[269+app.selSys-1];
					app.scr_hensu[1013+chr_no] = (short)app.itemIdx;
				}
				app.selGrp = 0;
			}
			else {
				item_csr_ctrl(app, 5, app.have_item_list_max, 1);
				drag_button_idx_chk(0, app.itemIdxSta);
			}

		}
	}

	void menu_tactics_draw(GameLib app) {
		int i, zoku;

		int o_v;
		int up, uv;

		// Each tactic has three strings: name, description and ratings. tactic*3 picks the name.
		string[] tmp_str = new string[] {
									"全力で戦え！", "魔法を多用し戦う。", "攻撃：○　魔法・ビート：◎　アイテム：×",
									"バランス重視で！", "攻守バランス良く戦う。", "攻撃：○　魔法・ビート：○　アイテム：△",
									"殴りに専念しろ！", "物理攻撃のみで戦う。", "攻撃：◎　魔法・ビート：×　アイテム：×",
									"体力に気をつけろ！", "ＨＰを良くみて、戦う。", "攻撃：△　魔法・ビート：○　アイテム：○",
									"防御に徹せよ！", "攻撃せず、防御・回復に徹する。", "攻撃：×　魔法：○　ビート：×　アイテム：○"
								};
		string[] tmp_str2 = new string[] {
									"Onslaught", "Holds no bars back with magic.", "Attack: ○　Magic/Skill: ◎　Item: ×",
									"Stability", "Balanced attack and defense.", "Attack: ○　Magic/Skill: ○　Item: ×",
									"Pulverize", "Uses only physical attacks.", "Attack: ◎　Magic/Skill: ×　Item: ×",
									"Life Watcher", "Pays attention to HP.", "Attack: △　Magic/Skill: ○　Item: ×",
									"Defender", "Only recovery and defense.", "Attack: ×　Magic: ○　Skill: ×　Item: ○"
								};//日本語を翻訳したもの。

		int[] yd = new int[] { 2,  3,  4,  5,  6};

		window_draw(app, 6, 8,948,74,4, 1, 100);

		for(i=0;i<app.player_max+1;i++) {
			o_v=8;
			zoku=0;
			__setColor(app, 0xFFFFFF);
			setShadowColor(app, 0);
			// The selected row gets flag 0x4000 and yellow text while selOptSta is nonzero. The
			// flag is cleared again once the tactic list has focus.
			if (i == app.selSys && app.selOptSta != 0) {
				o_v |= 0x4000;
				zoku = 4;
				if (app.selGrp != 0) o_v &= ~0x4000;

				__setColor(app, 0xFFFF00);
			}

			draw_win_cur_area(app, 25, 87+i*92, 280, 86, o_v, zoku, 100, 14+i);

			if ( i == 0 ) {
				if (japan)
					drawString_sub(app, "一括設定", 45,101+i*92, 8);
				else
					drawString_sub(app, "Collective Settings", 45,101+i*92, 8);
			}
			else {
				zoku = app.scr_hensu[269+i-1];
				drawString_sub(app, get_chr_name(app, zoku), 45,101+i*92, 8);
				if (japan)
					drawString_sub(app, tmp_str[app.scr_hensu[1013+zoku]*3], 45,137+i*92, 8);
				else
					drawString_sub(app, tmp_str2[app.scr_hensu[1013+zoku]*3], 45,137+i*92, 8);
			}
		}

		__setColor(app, 0xFFFFFF);

		setHutiColor(app, 0);
		if (japan) {
			drawString_sub(app, "作戦を練るキャラを選んでください。", 480, 16, 9);
			drawString_sub(app, "行動率　◎高い　〇普通　△低い　×しない", 480,  46, 9);
		} else {
			drawString_sub(app, "Choose a tactic for a character.", 480, 16, 9);
			drawString_sub(app, "Action rate: High ◎-〇-△ Low　×: None", 480,  46, 9);
		}

		drag_area_set(0, 335, 37,600,530, 0, 50, 5,1, 600,86, 0,92);
		// i tells item_list_draw whether the list has focus (-1) or not (-2). An unfocused list is
		// also covered by the overlay below.
		i = -1;
		if (app.selGrp == 0)
			i = -2;

		if (japan)
			item_list_draw(app, 335, 87, 600,86, 0,92, app.have_item_list, tmp_str, ref app.itemIdxSta, 5, app.have_item_list_max, 1, app.itemIdx, i, 0, -1);
		else
			item_list_draw(app, 335, 87, 600,86, 0,92, app.have_item_list, tmp_str2, ref app.itemIdxSta, 5, app.have_item_list_max, 1, app.itemIdx, i, 0, -1);

		if (app.selGrp == 0) {
			fillRectRGB(335,87,600,458,0x7F000000,0,1);
		}


	}

	void menu_tactics_ret(GameLib app) {
		// From the tactic list, ret returns to the row selector. From the row selector, it
		// restores the parent menu's two-entry selector at index 1 and pops this menu.
		if (app.selGrp != 0) {
			app.selGrp = 0;
			sel_ctrl_sub_init(app, 0,app.selSys,app.player_max+1,1,1);
		}
		else {
			app.selSys = 1;
			app.sftKeyChg2 = 0;
			app.sub_cock_draw_cancel_flg = 0;
			app.selMnu = 1;

			sel_ctrl_sub_init(app, 1, app.selSys, 2, 1, 1);
			kill_menu();
		}
	}

	void tactics_cur_init(GameLib app) {
	
		// The cursor starts on the selected character's stored tactic, or 0 for row 0. The window
		// then scrolls to keep the cursor among 5 visible rows. For example, itemIdxSta 2 with
		// itemIdx 0 gives itemIdxSta 0.
		if (app.selSys == 0) {
			app.itemIdx = 0;
		}
		else {
			app.itemIdx = app.scr_hensu[1013+app.scr_hensu[269+app.selSys-1]];
		}

		if (app.itemIdx >= app.itemIdxSta+5) {
			app.itemIdxSta = app.itemIdx - 5+1;
		}
		else if (app.itemIdx < app.itemIdxSta) {
			app.itemIdxSta = app.itemIdx;
		}
		drag_button_init(0,1,524,100,app.have_item_list_max,5,1,app.itemIdxSta);
	}

//############################
//#	装備
//############################

	void menu_soubi_init(GameLib app) {
		// Init resets the selection state to party slot 0 and equipment slot 0, loads that
		// character's portrait and list, and pushes ctrl, draw and ret with add_menu.
		app.sftKeyChg = 3; 
		app.sftKeyChg2 = 0;

		app.show_chr_sel	= 1;
		app.show_chr		= 0;
		app.show_equ_sel	= 0;
		app.selEqu		= 0;
		app.selAsk		= 0;
		app.genCnt		= 0;
		app.selOptSta	= 1;
		int up, uv, uaa, uab;
		int ch_num = app.scr_hensu[269+app.show_chr];
		app.sub_cock_draw_cancel_flg = 1;

		menu_stat_img_set(app, ch_num);

		if (japan)
			app.menu_title = "装備";
		else
			app.menu_title = "Equip";
		app.itemIdx=0;
		app.itemIdxSta=0;
		soubi_list_set(app, app.scr_hensu[269+app.show_chr], app.selEqu);


		add_menu(menu_soubi_ctrl, menu_soubi_draw, menu_soubi_ret);
	}

	void menu_soubi_ctrl(GameLib app) {
		int i, sel, up, no;
		int mode = 0, key_flg = 0;
		int idx;

		// Rows are slots selEqu 0 to 5, and columns are the held keys 0x01, 0x08, 0x80 and 0x40 (i
		// values 0 to 3 below). Each entry is the next slot, and 6 hands focus to character
		// selection. For example, slot 3 with 0x01 held moves to 2.
		int[,] idx_table = {
				{6,4,1,1},
				{6,2,0,0},
				{1,3,0,0},
				{2,6,5,4},
				{0,6,3,5},
				{0,6,4,3},
		};

		idx = app.show_chr;

		// mnuFlg bit 0x80000 marks the confirmation dialog as open. While it is set, input goes to
		// the dialog branch.
		if ( (app.mnuFlg&0x80000)==0 ) {

			if ( app.dialogFlg == 0 ) {
				mode=0;
				if ( (app.joyCnt&0x04C9L)==0 ) {

					if ( (app.joyTrg&0xFC000L) != 0 ) {

						sel = get_sc_key_idx(app.joyTrg&0xFC000L);
						key_flg=1;
						// Tab indices of 4 and up are bulk-equip buttons that open the dialog
						// immediately, with selOdr 0.
						if (sel >= 4) {
							snd_req_sub(app,KEY_DIR_8, 1);
							app.selAsk	=1;
							app.selOdr	=0;
							app.selEqu=sel;
							app.mnuFlg |= 0x80000;
						}
						else if ( app.selEqu != sel ) {
							app.selEqu=sel;
							snd_req_sub(app,KEY_DIR_7, 1);
						}
						else {
							mode=1;
							key_flg=0;
						}
					}
					else if ( (app.joyTrg&0x1F000000L)!=0 ) {

						// Portrait keys minus 10 give the party slot.
						sel = get_sc_key_idx(app.joyTrg&0x1F000000L)-10;

						if (app.show_chr != sel) {
							app.show_chr = (sbyte)sel;
							mode = 2;
							app.selOptSta=1;
						}
					}
				}
				if (key_flg==0) {
					// While the character has focus, left and right cycle the party, 0x01 enters
					// at slot 4 and 0x08 enters at slot 0.
					if (app.selOptSta == 0 || mode==2) {
						if ((app.joyTrg&0x80L)!=0) {
							app.show_chr--;
							if (app.show_chr<0) app.show_chr += app.player_max;
						}
						else if ((app.joyTrg&0x40L)!=0) {
							app.show_chr++;
							if (app.show_chr>=app.player_max) app.show_chr=0;
						}
						else if ((app.joyTrg&0x01L)!=0) {
							snd_req_sub(app,KEY_DIR_7, 1);
							app.selOptSta=1;
							app.selEqu = 4;
						}
						else if ((app.joyTrg&0x08L)!=0) {
							snd_req_sub(app,KEY_DIR_7, 1);
							app.selOptSta=1;
							app.selEqu = 0;
						}
						if (idx != app.show_chr) {
							snd_req_sub(app,KEY_DIR_7, 1);
						}
					}
					else if ( (app.joyTrg&_KEY_DIR_SELECT)!=0 ||mode==1) {
						// Select on slot 4 or higher asks for confirmation. Lower slots open the
						// per-slot equipment submenu.
						if (app.selEqu >= 4) {
							//プレイヤー全装備のときはＯＫ／いいえ
							snd_req_sub(app,KEY_DIR_8, 1);
							app.selAsk	=1;
							app.selOdr	=0;
							app.mnuFlg |= 0x80000;
						}
						else {
							snd_req_sub(app,KEY_DIR_8, 1);
							menu_soubi_sub_init(app);
						}
					}

					else {

						i = -1;
						if ( (app.joyCnt&0x01L)!= 0 ) {
							i = 0;
						}
						else if ( (app.joyCnt&0x08L)!=0 ) {
							i = 1;
						}
						else if ((app.joyCnt&0x80L)!=0) {
							i=2;
						}
						else if ((app.joyCnt&0x40L)!=0) {
							i=3;
						}

						if (i>=0) {
							i = idx_table[app.selEqu, i];
							if (i == 6) {
								snd_req_sub(app,KEY_DIR_7,1);
								app.selOptSta = 0;
							}
							else
							if (i != -1) {
								app.selEqu = i;
								snd_req_sub(app,KEY_DIR_7, 1);
							}
						}
					}
				}
			}
		}
		else {
			mode=0;
			if ( (app.joyCnt&0x04C9L)==0 ) {

				if ( app.selAsk == 1 ) {
					if ( (app.joyTrg&0x600000L)!=0 ) {

						// Dialog option keys minus 7 give selOdr. In touch mode, tapping a
						// different option confirms it at once.
						sel = get_sc_key_idx(app.joyTrg&0x600000L)-7;

						if (app.selOdr != sel) {
							app.selOdr=sel;
							if (touch_mode==0) {
								snd_req_sub(app,KEY_DIR_7, 1);
							}
							else {
								mode=1;
							}
						}
						else {
							mode=1;
						}
					}
				}
				else if ( (app.joyTrg&_KEY_DIR_9)!=0 ) {
					mode=1;
				}
			}

			if ( (app.joyTrg&(_KEY_DIR_SOFT1|_KEY_DIR_SELECT))!=0 || mode==1 ) {

				if ( (app.joyTrg&_KEY_DIR_SELECT)!=0 ||mode==1 ) {
					snd_req_sub(app,KEY_DIR_8, 1);
					// selOdr 0 closes the dialog with no change. Otherwise slot 4 applies the
					// strongest equipment to the shown character only, and any other slot applies
					// it to every party member. selAsk 2 then shows the result, and the next
					// confirm closes it.
					if ( app.selAsk == 1 ) {
						if (app.selOdr == 0) {
							app.mnuFlg &= ~0x80000;
						}
						else {
							if (app.selEqu == 4) {
								no = app.scr_hensu[269+app.show_chr];
								saikyou_soubi_set(app, no, 0);
							}
							else {
								for (i=0;i<player_num_get(app);i++) {
									no = app.scr_hensu[269+i];
									saikyou_soubi_set(app, no, 0);
								}
							}
							app.selAsk = 2;
						}
					}
					else if ( app.selAsk == 2 ) {
						app.mnuFlg &= ~0x80000;
						app.selAsk=0;
						app.selOdr=0;
					}
				}
				else if ( (app.joyTrg&_KEY_DIR_SOFT1)!=0 ) {
					snd_req_sub(app,KEY_DIR_8, 1);
					app.mnuFlg &= ~0x80000;
				}
				app.cptDrw |= 2;
			}
			else if ( (app.joyCnt&0xC0L)!=0 && app.selAsk == 1 ) {
				snd_req_sub(app,KEY_DIR_7, 1);
				// Held left or right toggles selOdr between 0 and 1, since the &1 keeps only the
				// low bit.
				app.selOdr = (app.selOdr+1)&1;
			}
		}
	}
}
