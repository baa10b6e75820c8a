/*
 * Draws the weapon customisation menu, which has an upgrade mode and an effect-transfer mode, and
 * handles backing out of it. menu_custom_draw chooses a screen from several fields on app. selEqu
 * 0 is the choice between the two modes, 2 is material selection from shop_item_list, and any
 * other value is base-weapon selection from have_item_list. selGrp picks the mode (0 upgrade,
 * otherwise transfer), and a nonzero selSys overlays a confirmation dialog (1–2) or a result
 * message (3 and above). menu_custom_ret steps selEqu back one level or closes the menu from level
 * 0, and clears any open dialog first. menu_custom_sub_init pushes a further menu layer whose
 * three handlers have empty bodies.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

///*****************************************************************************************
//	メニュー　武器強化システム
///*****************************************************************************************
public partial class gameSystem {

	//*************************************************************************************
	//	メニュー　武器強化　描画
	//*************************************************************************************

	//メニュー描画
	private void menu_custom_draw( GameLib app ) {
		// Locals are reused. idx holds the prompt table index, then the attack bonus, then a
		// column offset, then the current experience. i is a loop counter and later the experience
		// needed for the next level.
		int i, j, c, x, y, fil, col, alp, idx;
		short scr_no, item_icon;
		int maxitem;
		string[] menu_sel_str = {
			"武器の強化", "付与効果の移植"
		};

		string[] e_menu_sel_str = {
			"Upgrade", "Transfer effect"
		};


		// Row of sel_btn_pos_tbl used for the two mode buttons. As used below, column 0 is the
		// left edge, column 1 the button width and column 2 the step from one button to the next.
		const int SEL_X = 1;	// メニュー
		// 武器強化
		if( app.selEqu == 0 ) {
			// 武器強化か効果の移植か
			for( i = 0 ; i < 2 ; ++ i ) {
				// Button i sits i steps to the right, so button 1 starts at column 0 + 8 + column
				// 2.
				x = sel_btn_pos_tbl[ SEL_X, 0 ] + 8 + i * sel_btn_pos_tbl[ SEL_X, 2 ];
				y = 100;
				__setColor( app, 0xffffff );
				fil = 0;
				col = gameSystem.KEY_DIR_2;
				alp = 100;
				// 選択中
				if( i == app.selGrp && app.sys_save[ 31 ] != 0 && app.selOptSta == 0 ) {
					fil = 4;
					col |= 0x4000/*カーソル輝度有り*/;
					__setColor( app, 0xffff00 );
				}
				window_draw( app, x, y, sel_btn_pos_tbl[ SEL_X, 1 ], 70, col, fil, alp );
				if( japan ) {
					drawString_sub( app, menu_sel_str[ i ], x + sel_btn_pos_tbl[ SEL_X, 1 ] / 2, y + 24, 9 );
				} else {
					drawString_sub( app, e_menu_sel_str[ i ], x + sel_btn_pos_tbl[ SEL_X, 1 ] / 2, y + 24, 9 );
				}
				// The outline frame is 6 px larger on every side and marks the current button
				// whether or not the highlight above applied.
				if( i == app.selGrp ) window_draw( app, x - 6, y - 6, sel_btn_pos_tbl[ SEL_X, 1 ] + 12, 82, gameSystem.SYS_KEY_BUTTON_ON, 11, 100 );
				// Touch areas use key 14 for the first button and 15 for the second.
				sys_key_req( 14 + i, x, y, sel_btn_pos_tbl[ SEL_X, 1 ], 70, 1, 2)	;	// 決定、バツ	
			}
			// 決定選択説明
			idx = 33;					// 武器強化を決定
			// The prompt below describes the currently selected mode, using table entry 33 for
			// upgrade and 34 for transfer.
			if( app.selGrp != 0 ) idx = 34;	// 効果移植を決定
			x = 8;
			y = 205;
			if( japan ) {
				// show_chr is passed as the dialog's selection only while selOptSta is nonzero;
				// otherwise -1 is passed.
				sel_window_draw( app, x, y, menu_sel_str_tbl[ idx ], menu_sel_ans_str_tbl[ idx ], app.player_max, app.selOptSta != 0 ? app.show_chr : -1, 16, 0 );
			} else {
				sel_window_draw( app, x, y, e_menu_sel_str_tbl[ idx ], e_menu_sel_ans_str_tbl[ idx ], app.player_max, app.selOptSta != 0 ? app.show_chr : -1, 16, 0 );
			}
		}else{
		
		// ベース武器選択＆素材を選択
		// ベース武器の説明
		window_draw( app, 6, 8, 948, 41, 4, 1, 100 );
		__setColor( app, 0xffffff );
		setShadowColor( app, 0 );
		if( japan ) {
			drawString_sub( app, "ベース武器", 55, 16, 8 );
		} else {
			drawString_sub( app, "Base weapon", 55, 16, 8 );
		}

		// カーソルはみ出し制御
		drag_area_set( 0, -screen_ofx, -screen_ofy, screen_width, screen_height, 0, 0, 0, 0, 0, 0, 0, 0 );

		// Upgrade mode. The transfer mode in the else branch repeats the same list and paging
		// layout with a narrower info window.
		if( app.selGrp == 0 ) {
			// 粉末
			window_draw( app, 6, 61, 948, 86, 4, 4, 100 );

			// ベース武器と装備中素材
			if( app.selEqu == 2 ) {
				// 武器名
				wep_name_draw( app, app.have_item_list[ app.itemIdx ], 480, 16, 0, 9 );

				// ベース武器表示
				// 武器のアイコンとパラメータ
				if( app.have_item_list[ app.itemIdx ] >= 150 ) {
					// Item numbers of 150 and above read two separate scr_hensu tables at offset n
					// - 150: 514 + for the icon source and 1694 + for scr_no. Below 150, the
					// single entry at 1700 + n is split into bytes. The low byte plus 60 is the
					// icon source and the high byte is scr_no, so 0x0305 gives icon source 65 and
					// scr_no 3.
					item_icon = (short)get_item_icon( app.scr_hensu[ 514 + ( app.have_item_list[ app.itemIdx ] - 150 ) ] );
					scr_no = (short)(app.scr_hensu[ 1694 + ( app.have_item_list[ app.itemIdx ] - 150 ) ]);
				}else{
					scr_no = (short)(app.scr_hensu[ 1700 + app.have_item_list[ app.itemIdx ] ] & 0xff);
					item_icon = (short)(scr_no + 60);
					scr_no = (short)((app.scr_hensu[ 1700 + app.have_item_list[ app.itemIdx ] ] >> 8) & 0xff);
					item_icon = (short)get_item_icon( item_icon );
				}
				draw_ptn_sub2( app, item_icon, 27, 66, 60, 60, 0, 100, 100, 0, 0, 0, 0, 0, 0 );

				// 攻撃力表示
				draw_ptn( app, 348, 22, 118);
				// 武器自体の攻撃力補正はすべて攻撃力に加算
				if( app.have_item_list[ app.itemIdx ] >= 150 ) {
					// Attack bonus of the base weapon; the '+' and its value are drawn only when
					// it is positive. i then receives the experience needed for the next level,
					// taking custom_add_lv into account.
					idx = get_equ_wep_atk( app, app.have_item_list[ app.itemIdx ] - 150, 2);
					if (idx > 0) {
						drawString_sub(app, "＋", 71, 76, 8);
						draw_kazu_str_sub( app, idx, 1, 135, 76, 1, 8, 16 );
					}
					i = get_equ_wep_next_exp( app, app.have_item_list[ app.itemIdx ] - 150, app.custom_add_lv );
				} else {
					idx = get_have_wep_atk( app, app.have_item_list[ app.itemIdx ], 2);
					if (idx > 0) {
						drawString_sub(app, "＋", 71, 76, 8);
						draw_kazu_str_sub( app, idx, 1, 135, 76, 1, 8, 16 );
					}
					i = get_have_wep_next_exp( app, app.have_item_list[ app.itemIdx ], app.custom_add_lv );
				}
				// j is the current level, compared against the cap below.
				j = get_wep_param( app, scr_no, 1 );				// レベル
				if (app.custom_add_lv > 0)
				{
					// Any nonzero bonus moves the added-level text right by five 16 px columns.
					// With no bonus, '+' is drawn at 75 and the number at 135. With a bonus they
					// go to 155 and 215, past the bonus value.
					if (idx != 0)
					{
						idx = 5; 
					}
					__setColor(app, 0x00ffff);
					drawString_sub( app, "＋", 71 + 16 * idx + 4, 76, 8 );
					draw_kazu_str_sub( app, app.custom_add_lv, 1, 71 + 16 * ( idx + 4 ), 76, 1, 8, 16 );
				}
				__setColor( app, 0xffffff );
				// レベル・次の段階に必要な経験値
				if( j + app.custom_add_lv >= 999 ) {
					minus_draw_str( app, 137, 113, 3, 1, 8, 16 );
					if( japan ) {
						drawString_sub( app, "／", 157	, 113, 8 );
					} else {
						drawString_sub( app, "/", 157	, 113, 8 );
					}
					minus_draw_str( app, 209, 113, 3, 1, 8, 16 );
				} else {
					// Current experience is the base plus what the chosen materials add minus
					// custom_sub_exp; for example 100 + 50 − 20 shows 130 over i.
					idx = app.custom_base_exp + app.custom_add_exp - app.custom_sub_exp;
					draw_kazu_str_sub( app, idx, 1, 137, 113, 1, 8, 16 );
					if( japan ) {
						drawString_sub( app, "／", 157	, 113, 8 );
					} else {
						drawString_sub( app, "/", 157	, 113, 8 );
					}
					draw_kazu_str_sub( app, i, 1, 209, 113, 1, 8, 16 );
				}

				// オプション表示
				wep_option_draw( app, 257, 61, scr_no, 1 );


				// ページ表示
				if( app.menu_flick_jump_idx >= 0 ) {
					// Page count is the ceiling of mnuMax / 6, so 13 entries give (13 + 5) / 6 = 3
					// pages. During a flick jump the page comes from the jump index with no scroll
					// offset. Otherwise it comes from the list start, shifted by menu_pos_add_x.
					page_window_draw( app, 480, 174, 28, 36, ( app.mnuMax + 6 - 1 ) / 6, app.menu_flick_jump_idx / 6, 0, 960 );
				}else{
					page_window_draw( app, 480, 174, 28, 36, ( app.mnuMax + 6 - 1 ) / 6, app.menu_idx_start / 6, app.menu_pos_add_x, 960 );
				}

				// リスト表示
				if( japan ) {
					// Material list, six per page, taken from shop_item_list with the cursor at
					// menu_csr.
					item_list_draw2( app, 39, 211, 430, 102, 451, 111, app.shop_item_list, item_nam_tbl, app.menu_idx_start, 6, app.mnuMax, 2, app.menu_csr, 0, 15, 0, 14 );
				} else {
					item_list_draw2( app, 39, 211, 430, 102, 451, 111, app.shop_item_list, e_item_nam_tbl, app.menu_idx_start, 6, app.mnuMax, 2, app.menu_csr, 0, 15, 0, 14 );
				}

				// ページ送り
				if( app.mnuMax > 6 ) {
					// sysTim / 4 % 4 cycles 0–3 and advances every 4 ticks, so the left arrow bobs
					// leftward and the right arrow rightward. Keys 12 and 13 cover the two arrows.
					draw_ptn_sub2( app, 328, 10 - app.sysTim / 4 % 4, 250, 100, 100, 0, 70, 100, 0, 0, 0, 0, 0, 0 );
					sys_key_req( 12, 10, 245, 50, 50, 1, 2);
					draw_ptn_sub2( app, 329, 900 + app.sysTim / 4 % 4, 250, 100, 100, 0, 70, 100, 0, 0, 0, 0, 0, 0 );
					sys_key_req( 13, 895, 245, 50, 50, 1, 2);
				}

			} else {
				// ページ表示
				if( app.menu_flick_jump_idx >= 0 ) {
					// Base-weapon selection pages through have_item_list, starting at itemIdxSta,
					// with itemIdx as the cursor.
					page_window_draw( app, 480, 174, 28, 36, ( app.have_item_list_max + 6 - 1 ) / 6, app.menu_flick_jump_idx / 6, 0, 960 );
				}else{
					page_window_draw( app, 480, 174, 28, 36, ( app.have_item_list_max + 6 - 1 ) / 6, app.itemIdxSta / 6, app.menu_pos_add_x, 960 );
				}

				// リスト表示
				if( japan ) {
					item_list_draw2( app, 39, 211, 430, 102, 451, 111, app.have_item_list, item_nam_tbl, app.itemIdxSta, 6, app.have_item_list_max, 2, app.itemIdx, 0, 14, 0, 14 );
				} else {
					item_list_draw2( app, 39, 211, 430, 102, 451, 111, app.have_item_list, e_item_nam_tbl, app.itemIdxSta, 6, app.have_item_list_max, 2, app.itemIdx, 0, 14, 0, 14 );
				}

				// ページ送り
				if( app.have_item_list_max > 6 ) {
					draw_ptn_sub2( app, 328, 10 - app.sysTim / 4 % 4, 250, 100, 100, 0, 70, 100, 0, 0, 0, 0, 0, 0 );
					sys_key_req( 12, 10, 245, 50, 50, 1, 2);
					draw_ptn_sub2( app, 329, 900 + app.sysTim / 4 % 4, 250, 100, 100, 0, 70, 100, 0, 0, 0, 0, 0, 0 );
					sys_key_req( 13, 895, 245, 50, 50, 1, 2);
				}
			}
			__setColor( app, 0xffffff );

			// Bottom bar: at the material stage it shows the material prompt plus a confirm
			// button; otherwise it shows the base-weapon prompt.
			if( app.selEqu == 2 ) {
				// 素材リスト表示
				window_draw( app, 206, 569, 548, 43, 4, 4, 100 );
				if( japan ) {
					drawString_sub( app, "素材となる武器を選択してください（複数可）", 480, 578, 9 );
				} else {
					drawString_sub( app, "Material weapon(s) to be used. (Multiple-use: OK)", 480, 578, 9 );
				}
				// 決定
				col = 8;
				alp = 0;
				// The confirm button brightens when selOpt is nonzero and sys_save[31] is set. The
				// brightness bit is removed again while a dialog is open, and the last argument is
				// 20 only while no dialog is open.
				if( app.selOpt != 0 && app.sys_save[ 31 ] != 0 ) {
					col |= 0x4000/*カーソル輝度有り*/;
					alp = 4;
					__setColor( app, 0xffff00 );
					if( app.selSys != 0 ) {
						col &= ~0x4000/*カーソル輝度有り*/;
					}
				}
				// A shop_all_price of zero or less greys the label, overriding the yellow set
				// above.
				if( app.shop_all_price <= 0 ) {
					__setColor(app, 0x949494);
				}
				draw_win_cur_area( app, 39, 555, 140, 70, col, alp, 100, app.selSys == 0 ? 20 : 0 );
				if( japan ) {
					drawString_sub( app, "決　定", 109, 577, 9 );
				} else {
					drawString_sub( app, "Confirm", 109, 577, 9 );
				}
			} else {
				//ベース選択
				window_draw( app, 236, 569, 488, 43, 4, 1, 100 );
				if( japan ) {
					drawString_sub( app, "ベースとなる武器を選択してください", 480, 578, 9 );
				} else {
					drawString_sub( app, "Select a base weapon.", 480, 578, 9 );
				}
			}

			// 素材選択チェック
			if( app.selSys != 0 ) {
				// Covers the full 960×640 area with an overlay behind the dialog.
				fillRectRGB( 0, 0, 960, 640, 0x7f000000, 0, 1 );

				// Values 1 and 2 show the yes/no check with selAsk as the choice. Any higher value
				// shows the result message.
				if( app.selSys < 3 ) {
					// チェック
					if( japan ) {
						sel_window_draw( app, 8, 205, menu_sel_str_tbl[ 35 ], menu_sel_ans_str_tbl[ 35 ], 2, app.selAsk, 14, 0 );
					} else {
						sel_window_draw( app, 8, 205, e_menu_sel_str_tbl[ 35 ], e_menu_sel_ans_str_tbl[ 35 ], 2, app.selAsk, 14, 0 );
					}
					__setColor( app, 0xff0000 );
					if( japan ) {
						drawString_sub( app, "（素材武器は合成してしまうと消えてしまいます）", 480, 267, 9 );
					} else {
						drawString_sub( app, "(Material weapons will disappear when synthesized.)", 480, 267, 9 );
					}
				} else {
					// 完了
					window_draw( app, 8, 205, 944, 230, 8, 5, 100 );
					__setColor( app, 0xffffff );
					setShadowColor( app, 0 );
					if( japan ) {
						drawString_sub( app, "合成しました。", 480, 307, 9 );
					} else {
						drawString_sub( app, "Synthesized.", 480, 307, 9 );
					}
					draw_ptn( app, 281, 902, 355 + app.sysTim / 4 % 5);
					// Key 14 is registered over the whole screen, so a tap anywhere answers the
					// result message.
					sys_key_req( 14,  -screen_ofx, -screen_ofy, screen_width, screen_height, 1, 2 );	// 決定
				}		
			}

		} else {
			// 効果の移植
			
			// 粉末
			window_draw( app, 6, 61, 747, 86, 4, 4, 100 );

			// ベース武器と装備中素材
			if( app.selEqu == 2 ) {
				// 武器名
				wep_name_draw( app, app.have_item_list[ app.itemIdx ], 480, 16, 0, 9 );

				// ベース武器表示
				// オプション表示
				if( app.have_item_list[ app.itemIdx ] >= 150 ) {
					scr_no = (short)(app.scr_hensu[ 1694 + ( app.have_item_list[ app.itemIdx ] - 150 ) ]);
				}else{
					scr_no = (short)((app.scr_hensu[ 1700 + app.have_item_list[ app.itemIdx ] ] >> 8) & 0xff);
				}
				// Only the options are drawn here (mode 2); there is no icon or experience as in
				// upgrade mode.
				wep_option_draw( app, 6, 61, scr_no, 2 );

				// ページ表示
				if( app.menu_flick_jump_idx >= 0 ) {
					page_window_draw( app, 480, 174, 28, 36, ( app.mnuMax + 6 - 1 ) / 6, app.menu_flick_jump_idx / 6, 0, 960 );
				}else{
					page_window_draw( app, 480, 174, 28, 36, ( app.mnuMax + 6 - 1 ) / 6, app.menu_idx_start / 6, app.menu_pos_add_x, 960 );
				}

				// リスト表示
				if( japan ) {
					item_list_draw2( app, 39, 211, 430, 102, 451, 111, app.shop_item_list, item_nam_tbl, app.menu_idx_start, 6, app.mnuMax, 2, app.menu_csr, 0, 16, 0, 14 );
				} else {
					item_list_draw2( app, 39, 211, 430, 102, 451, 111, app.shop_item_list, e_item_nam_tbl, app.menu_idx_start, 6, app.mnuMax, 2, app.menu_csr, 0, 16, 0, 14 );
				}

				// ページ送り
				if( app.mnuMax > 6 ) {
					draw_ptn_sub2( app, 328, 10 - app.sysTim / 4 % 4, 250, 100, 100, 0, 70, 100, 0, 0, 0, 0, 0, 0 );
					sys_key_req( 12, 10, 245, 50, 50, 1, 2);
					draw_ptn_sub2( app, 329, 900 + app.sysTim / 4 % 4, 250, 100, 100, 0, 70, 100, 0, 0, 0, 0, 0, 0 );
					sys_key_req( 13, 895, 245, 50, 50, 1, 2);
				}

			} else {
				// ページ表示
				if( app.menu_flick_jump_idx >= 0 ) {
					page_window_draw( app, 480, 174, 28, 36, ( app.have_item_list_max + 6 - 1 ) / 6, app.menu_flick_jump_idx / 6, 0, 960 );
				}else{
					page_window_draw( app, 480, 174, 28, 36, ( app.have_item_list_max + 6 - 1 ) / 6, app.itemIdxSta / 6, app.menu_pos_add_x, 960 );
				}

				// リスト表示
				if( japan ) {
					item_list_draw2( app, 39, 211, 430, 102, 451, 111, app.have_item_list, item_nam_tbl, app.itemIdxSta, 6, app.have_item_list_max, 2, app.itemIdx, 0, 14, 0, 14 );
				} else {
					item_list_draw2( app, 39, 211, 430, 102, 451, 111, app.have_item_list, e_item_nam_tbl, app.itemIdxSta, 6, app.have_item_list_max, 2, app.itemIdx, 0, 14, 0, 14 );
				}

				// ページ送り
				if( app.have_item_list_max > 6 ) {
					draw_ptn_sub2( app, 328, 10 - app.sysTim / 4 % 4, 250, 100, 100, 0, 70, 100, 0, 0, 0, 0, 0, 0 );
					sys_key_req( 12, 10, 245, 50, 50, 1, 2);
					draw_ptn_sub2( app, 329, 900 + app.sysTim / 4 % 4, 250, 100, 100, 0, 70, 100, 0, 0, 0, 0, 0, 0 );
					sys_key_req( 13, 895, 245, 50, 50, 1, 2);
				}
			}
			__setColor( app, 0xffffff );

			if( app.selEqu == 2 ) {
				// 素材リスト表示
				window_draw( app, 236, 569, 488, 43, 4, 4, 100 );
				if( japan ) {
					drawString_sub( app, "素材となる武器を選択してください", 480, 578, 9 );
				} else {
					drawString_sub( app, "Select the weapon to be used.", 480, 578, 9 );
				}
				// 決定
				col = 8;
				alp = 0;
				if( app.selOpt != 0 && app.sys_save[ 31 ] != 0 ) {
					col |= 0x4000/*カーソル輝度有り*/;
					alp = 4;
					__setColor( app, 0xffff00 );
					if( app.selSys != 0 ) {
						col &= ~0x4000/*カーソル輝度有り*/;
					}
				}
				draw_win_cur_area( app, 760, 61, 188, 86, col, alp, 100, app.selSys == 0 ? 20 : 0 );

				// selUse 0 means no filter. Otherwise wep_para_use_tbl[selUse - 1] is a 1-based
				// index into the effect names, hence the further − 1. The Japanese text puts the
				// name on the first line and the English text on the second.
				if( app.selUse == 0 ) {
					if( japan ) {
						drawString_sub( app, "移植可能な", 854, 77, 9 );
						drawString_sub( app, "全ての武器", 854, 109, 9 );
					}else{
						drawString_sub( app, "Transferable", 854, 77, 9 );
						drawString_sub( app, "All weapons", 854, 109, 9 );
					}
				} else {
					if( japan ) {
						drawString_sub( app, add_para_name[ wep_para_use_tbl[ app.selUse - 1 ] - 1 ], 854, 77, 9 );
						drawString_sub( app, "含む武器", 854, 109, 9 );
					}else{
						drawString_sub( app, "Weapons with", 854, 77, 9 );
						drawString_sub( app, e_add_para_name[ wep_para_use_tbl[ app.selUse - 1 ] - 1 ], 854, 109, 9 );
					}
				
				}
			} else {
				if( japan ) {
					window_draw( app, 236, 569, 488, 43, 4, 1, 100 );	// ベース選択
					drawString_sub( app, "ベースとなる武器を選択してください", 480, 578, 9 );
				} else {
					window_draw( app, 236, 569, 488, 43, 4, 1, 100 );	// ベース選択
					drawString_sub( app, "Select a base weapon.", 480, 578, 9 );
				}
			}
			// 素材選択チェック
			if( app.selSys != 0 ) {
				fillRectRGB( 0, 0, 960, 640, 0x7f000000, 0, 1 );
				if( app.selSys < 3 ) {
					// ベース武器
					window_draw( app, 6, 8, 948, 41, 4, 1, 100 );
					// 武器情報
					window_draw( app, 106, 61, 747, 86, 4, 4, 100 );
					__setColor( app, 0xffffff );
					if( japan ) {
						drawString_sub( app, "ベース武器", 55, 16, 8 );
					} else {
						drawString_sub( app, "Base weapon: ", 55, 16, 8 );
					}
					wep_name_draw( app, app.have_item_list[ app.itemIdx ], 480, 16, 0, 9 );
					if( app.have_item_list[ app.itemIdx ] >= 150 ) {
						scr_no = (short)(app.scr_hensu[ 1694 + ( app.have_item_list[ app.itemIdx ] - 150 ) ]);
					}else{
						scr_no = (short)((app.scr_hensu[ 1700 + app.have_item_list[ app.itemIdx ] ] >> 8) & 0xff);
					}
					wep_option_draw( app, 106, 61, scr_no, 2 );

					// チェック
					window_draw( app, 236, 569, 488, 43, 4, 1, 100 );
					// A material entry of 9999 means deleting effects rather than transferring
					// them, and selects prompt 37 instead of 36. In that case scr_no stays the
					// base weapon's. For a transfer, scr_no is switched to the material weapon's,
					// so the slot previews show its effects.
					if( app.shop_item_list[ app.menu_csr ] == 9999 ) {
						if( japan ) {
							sel_window_draw( app, 8, 205, menu_sel_str_tbl[ 37 ], menu_sel_ans_str_tbl[ 37 ], 2, app.selAsk, 14, 0 );
						} else {
							sel_window_draw( app, 8, 205, e_menu_sel_str_tbl[ 37 ], e_menu_sel_ans_str_tbl[ 37 ], 2, app.selAsk, 14, 0 );
						}
						if( japan ) {
							__setColor( app, 0xff0000 );
							drawString_sub( app, "（効果の削除を行うと、やり直す事はできません）", 480, 267, 9 );
							__setColor( app, 0xffffff );
							drawString_sub( app, "今回削除される効果", 480, 578, 9 );
						} else {
							drawString_sub( app, "(Deleted effects will be permanent.)", 480, 267, 9 );
							__setColor( app, 0xffffff );
							drawString_sub( app, "Effects to be deleted: ", 480, 578, 9 );
						}
					} else {
						if( japan ) {
							sel_window_draw( app, 8, 205, menu_sel_str_tbl[ 36 ], menu_sel_ans_str_tbl[ 36 ], 2, app.selAsk, 14, 0 );
						} else {
							sel_window_draw( app, 8, 205, e_menu_sel_str_tbl[ 36 ], e_menu_sel_ans_str_tbl[ 36 ], 2, app.selAsk, 14, 0 );
						}
						if( japan ) {
							__setColor( app, 0xff0000 );
							drawString_sub( app, "（素材武器は移植してしまうと消えてしまいます）", 480, 267, 9 );
							__setColor( app, 0xffffff );
							drawString_sub( app, "今回追加される効果", 480, 578, 9 );
						} else {
							__setColor( app, 0xff0000 );
							drawString_sub( app, "(Material weapons will disappear when transfered.)", 480, 267, 9 );
							__setColor( app, 0xffffff );
							drawString_sub( app, "Effects to be added: ", 480, 578, 9 );
						}

						if( app.shop_item_list[ app.menu_csr ] >= 150 ) {
							scr_no = (short)(app.scr_hensu[ 1694 + ( app.shop_item_list[ app.menu_csr ] - 150 ) ]);
						}else{
							scr_no = (short)((app.scr_hensu[ 1700 + app.shop_item_list[ app.menu_csr ] ] >> 8) & 0xff);
						}
					}
					// オプション移植先空きスロット数
					maxitem = 0;
					// Slots whose slot_param_lv is negative are skipped; maxitem counts the rest,
					// out of 4.
					for( i = 0 ; i < 4 ; ++ i ) {
						if( app.slot_param_lv[ i ] >= 0 ) ++ maxitem;
					}
					// 空きスロットの数
					__setColor( app, 0xffffff );
					for( i = 0 ; i < maxitem ; ++ i ) {
						// Slots are 160 px apart and centred on 480. For maxitem = 2, the windows
						// start at 321 and 481 and the labels centre at 400 and 560.
						window_draw( app, 401 - ( maxitem - 1 ) * 80 + i * 160, 479, 158, 86, 4, 4, 100 );
						if( japan ) {
							// The slot label number is offset by shop_all_price. For example,
							// shop_all_price 1 and i 0 read as slot 2.
							drawString_sub( app, string.Format("スロット{0}", get_str_large_num( app, app.shop_all_price + i + 1, 1 )), 480 - ( maxitem - 1 ) * 80 + i * 160, 494, 9 );
						} else {
							drawString_sub( app, string.Format("Slot {0}", get_str_large_num( app, app.shop_all_price + i + 1, 1 )), 480 - ( maxitem - 1 ) * 80 + i * 160, 494, 9 );
						}
						// Parameter 10 + level gives a 1-based icon kind, hence c − 1. Parameter 2
						// + level gives the percentage drawn beside it.
						c = get_wep_param( app, scr_no, 10 + app.slot_param_lv[ i ] );
						draw_ptn_sub( app, para_icon_tbl[ c - 1 ], 425 - ( maxitem - 1 ) * 80 + i * 160, 521, 60, 60, 0 );
						c = get_wep_param( app, scr_no, 2 + app.slot_param_lv[ i ] );
						draw_kazu_str_sub( app, c, 1, 498 - ( maxitem - 1 ) * 80 + i * 160, 532, 1, 8, 16 );
						drawString_sub( app, "％", 518 - ( maxitem - 1 ) * 80 + i * 160, 532, 8 );
					}

				} else {
					// 完了
					window_draw( app, 8, 205, 944, 230, 8, 5, 100 );
					// In this mode 4 and 5 are the two "nothing to do" messages. Any other value
					// of 3 or more reports deletion or transfer, depending on the 9999 entry.
					if( app.selSys == 4 ) {
						__setColor( app, 0xffffff );
						setShadowColor( app, 0 );
						if( japan ) {
							drawString_sub( app, "空きスロットがありません。", 480, 307, 9 );
						} else {
							drawString_sub( app, "No empty slots.", 480, 307, 9 );
						}
					} else if( app.selSys == 5 ) {
						__setColor( app, 0xffffff );
						setShadowColor( app, 0 );
						if( japan ) {
							drawString_sub( app, "削除するスロットがありません。", 480, 307, 9 );
						} else {
							drawString_sub( app, "No slots to delete.", 480, 307, 9 );
						}
					} else {
						__setColor( app, 0xffffff );
						setShadowColor( app, 0 );
						if( app.shop_item_list[ app.menu_csr ] == 9999 ) {
							if( japan ) {
								drawString_sub( app, "削除しました。", 480, 307, 9 );
							} else {
								drawString_sub( app, "Deleted.", 480, 307, 9 );
							}
						} else {
							if( japan ) {
								drawString_sub( app, "移植しました。", 480, 307, 9 );
							} else {
								drawString_sub( app, "Transferred.", 480, 307, 9 );
							}
						}
					}
					draw_ptn( app, 281, 902, 355 + app.sysTim / 4 % 5);
					sys_key_req( 14,  -screen_ofx, -screen_ofy, screen_width, screen_height, 1, 2 );	// 決定
				}		
			}
		}
		}
	}

	//メニュー終了処理
	void menu_custom_ret( GameLib app ) {
		// システム表示
		if( app.selSys == 0 ) {
			// From the top level, backing out resets the command state and re-initialises the menu
			// selection around selMnu. It then restores the title and pops this menu.
			if( app.selEqu == 0 ) {
				// コマンド範囲
				app.sftKeyChg2 = 0;
				app.genCnt = 0;
	
		 
				// 戦闘用キャラ管理に切り替え
				app.show_chr_sel = 0;
				sel_ctrl_sub_init( app, 2, app.selMnu, 12, 4, 1 );
				if( japan ) {
					app.menu_title = "MENU";
				} else {
					app.menu_title = "Menu";
				}
				app.sub_cock_draw_cancel_flg = 0;
				kill_menu();
			}else{
				// Both modes back out the same way: up one stage, with the confirm focus cleared.
				if( app.selGrp == 0 ) {
					if( app.selEqu != 0 ) {
						// 強化
						app.selEqu --;
						app.selOpt = 0;
					}
				} else {
					if( app.selEqu != 0 ) {
						// 効果移植
						app.selEqu --;
						app.selOpt = 0;
					}
				}
			}
		} else {
			// システム
			if( app.selSys == 3 ) {
				if( app.selGrp == 0 ) {
					custom_end( app, 0 );
				} else {
					app.selEqu = 1;
					app.selOpt = 0;
				}
			}
			app.selSys = 0;
		}
	}

	//メニュー　武器強化サブシステム初期化
	//メニューを重ねて呼び出す
	private void menu_custom_sub_init( GameLib app ) {
		// The new layer gets control, draw and exit handlers in that order; all three have empty
		// bodies.
		add_menu( new Delegate( menu_custom_sub_ctrl ), new Delegate( menu_custom_sub_draw ), new Delegate( menu_custom_sub_ret ) );
	}

	//メニュー　武器強化サブシステム制御
	private void menu_custom_sub_ctrl( GameLib app ) {
	}

	//メニュー　武器強化サブシステム描画
	private void menu_custom_sub_draw( GameLib app ) {
	}

	//メニュー　武器強化サブシステム終了処理
	private void menu_custom_sub_ret( GameLib app ) {
	}
}
