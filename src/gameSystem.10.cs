/*
 * Draws one frame's overlay layers (battle status, screen tint, menus, item and skill use, shop,
 * character portraits, message and name windows) from the bitmask in flg, one block per layer in a
 * fixed order. Each block that runs ORs its bit into the returned value, so the caller learns
 * which layers were handled. Some blocks clear bits of flg first, which stops later blocks such as
 * the message window from drawing on top of them. All state is read from and written to app and
 * shared_data, and later draws land over earlier ones. app.clrDrw is zeroed at entry and merged
 * into the result at exit.
 */
using UnityEngine;
using System;

public partial class gameSystem
{

	/// <summary>
	/// flg selects layers and rt collects the bits of those handled, plus whatever app.clrDrw gains
	/// during the call. For example, flg = 2|8 with no other bit set returns at least 2|8, unless
	/// an earlier block clears bit 8.
	/// </summary>
	private int cock_wrt( GameLib app, int flg ){
		int rt = 0;
		int up, i, j, uv, uw, k, l, x, y, stama, jx, jy, c, ri;
		int scr1 = 0;
		int scr2 = 0;
		// Zeroing clrDrw first means the value merged into rt at the end holds only bits set by
		// callees during this call.
		app.clrDrw = 0;
		app.draw_name_flg = false;

		// Bit 1 draws nothing here; it is only echoed back in the result.
		if( ( flg & 1 ) != 0 ){
			rt |= 1;
		}

		// Battle status layer. It draws only in the listed game phases, while no result screen is
		// up, btl_jump is not 1 and the battle has not ended.
		if( ( flg & 2 ) != 0 ){
			if( app.gamPha == KEY_DIR_20 || app.gamPha == KEY_DIR_ALL || app.gamPha == KEY_DIR_MAX ){
				if( app.btl_result_flg == false && app.btl_jump != 1 ){
					if( app.btl_end_flg == false ){
						// Battle phases 8 and 9 get a full-screen backing window under the status
						// row.
						if( app.btl_pha == 9 || app.btl_pha == 8 ){
							window_draw( app, 0, -5, 960, 650, KEY_DIR_18, 11, 100 );
						}
						// The row is centered by shifting left 100 pixels per extra player: with
						// btl_ply_max 3, x = 380 - 200 = 180. It also rises 70 pixels per unit of
						// command_ini_wait_time.
						ply_stat_one_draw_sub( app, 380 - ( app.btl_ply_max - 1 ) * 100, -screen_ofy - app.command_ini_wait_time * 70, 1 );
                        // This counter drops by one per drawn frame until it reaches zero. It is
                        // never allowed to go negative.
                        if (app.draw_stat_str_chg_tim != 0)
                        {
                            app.draw_stat_str_chg_tim--;
                        }
					}
				}
			}
			// When the KEY_DIR_2 menu is also requested, bit 8 is dropped from flg, so the message
			// window block further down does not draw over the menu. Bit 8 is still reported in
			// rt.
			if( ( flg & KEY_DIR_2 ) != 0 ){
				flg &= ~8;
				rt |= 8;
			}
			rt |= 2;
		}
		// Script message layer. scr_msg_code_set runs here, before the message window decision
		// further down, and the text itself is drawn later by scr_msg_draw.
		if( ( flg & SYS_KEY_BUTTON_MOVE_END ) != 0 ){
			scr_msg_code_set( app );
			// Only the low 7 bits of efe_draw_flg are compared. For any of these effect codes the
			// message window is suppressed, unless mov_next_flg is set.
			if( ( app.efe_draw_flg & 127 ) == 2 ||
				( app.efe_draw_flg & 127 ) == 3 ||
				( app.efe_draw_flg & 127 ) == 1 ||
				( app.efe_draw_flg & 127 ) == 14 ||
				( app.efe_draw_flg & 127 ) == KEY_DIR_SC_DN ||
				( app.efe_draw_flg & 127 ) == KEY_DIR_2 ||
				( app.efe_draw_flg & 127 ) == KEY_DIR_1 ){
				if( app.mov_next_flg == false ){
					flg &= ~8;
				}
			}
			rt |= SYS_KEY_BUTTON_MOVE_END;
		}

		// Full-screen tint. The nonzero value of scr_flg[KEY_DIR_MAX] minus one becomes the blend
		// mode for the fill only. It is reset to 0 and flushed right after.
		if( app.scr_flg[ KEY_DIR_MAX ] != 0 ){
			if( app.gamPha == KEY_DIR_SC_DN || app.gamPha == KEY_DIR_26 ){
				if( ( app.cptDrw & 0x0000001000 ) == 0 ){
					shared_data.alpha_mode = (sbyte)( 0 + app.scr_flg[ KEY_DIR_MAX ] - 1 );
					// The fill color takes the low byte and the next byte of ri, plus a third byte
					// taken from a KEY_DIR_2 shift. The fourth component is the percentage in
					// scr_flg[USER_KEY_BUTTON_MAX] scaled to 0..255, so 50 gives 50*255/100 = 127.
					ri = sint_get( app, app.scr_hensu, 262 );
					fillRectRGB(
						0,
						0,
						960,
						640,
						( ri & 0xFF ) | ( ( ( ri >> 8 ) & 0xFF ) << 8 ) | ( ( ( ri >> KEY_DIR_2 ) & 0xFF ) << KEY_DIR_2 ) | ( ( app.scr_flg[ USER_KEY_BUTTON_MAX ] * 255 / 100 & 0xFF ) << KEY_DIR_10 ),
						0,
						1
					);
					// Timed tint fade. While the wait is above 1, the work value, kept in units of
					// 1/4096, grows by the add value, and the percentage is its integer part
					// (204800/4096 = 50). On the last step the percentage snaps to
					// data_FlgHalfDrawAlphaObj, and a target of 0 switches the tint off.
					if( app.data_FlgHalfDrawAlphaWait > 0 ){
						if( app.data_FlgHalfDrawAlphaWait == 1 ){
							app.scr_flg[ USER_KEY_BUTTON_MAX ] = (sbyte)app.data_FlgHalfDrawAlphaObj;
							if( app.scr_flg[ USER_KEY_BUTTON_MAX ] == 0 ){
								app.scr_flg[ KEY_DIR_MAX ] = (sbyte)0;
							}
						}else{
							app.data_FlgHalfDrawAlphaWork += app.data_FlgHalfDrawAlphaAdd;
							app.scr_flg[ USER_KEY_BUTTON_MAX ] = (sbyte)( app.data_FlgHalfDrawAlphaWork / (float)4096 );
						}
						app.data_FlgHalfDrawAlphaWait--;
					}
					shared_data.alpha_mode = 0;
					i3d_flush( app );
					// The mini map is drawn over the tint only with no menu open, no script lock,
					// no pending message wait and scr_hensu[301] equal to 0.
					if( app.mnuFlg == 0 ){
						if( Scr_lock_chk( app ) == false ){
							if( app.scr_msg_wait == 0 ){
								if( app.scr_hensu[ 301 ] == 0 ){
									mini_map_draw( app );
								}
							}
						}
					}
				}
			}
		}

		// scr_flg[59] value 2 blacks out the whole screen and value 4 whites it out, but only in
		// these two phases and with no menu open.
		if( app.scr_flg[ 59 ] == 2 || app.scr_flg[ 59 ] == 4 ){
			if( app.gamPha == KEY_DIR_SC_DN || app.gamPha == KEY_DIR_26 ){
				if( app.mnuFlg == 0 ){
					if( app.scr_flg[ 59 ] == 2 ){
						__setColor( app, 0x00000000 );//0x00, 0x00, 0x00 );
					}else{
						__setColor( app, 0x00FFFFFF );//0xFF, 0xFF, 0xFF );
					}
					_fillRect( 0, 0, 960, 640 );
				}
			}
		}

		// The paid-menu layer removes bits 1024, 32 and 8 from flg before the call. The menu
		// therefore sees the reduced flags, and the message window does not draw later.
		if( ( flg & 67108864 ) != 0 ){
			flg &= ~1024;
			flg &= ~( 32 | 8 );
			kakin_menu_draw( app, flg );
			rt |= 67108864;
		}

		// The main menu is skipped while the paid shop is open. Its bit is reported only when the
		// KEY_DIR_2 layer is not also requested.
		if( ( flg & KEY_DIR_18 ) != 0 ){
			if( app.kakin_shop_flg == 0 ){
				menu_main_draw( app, 0, flg );
				if( ( flg & KEY_DIR_2 ) == 0 ){
					rt |= KEY_DIR_18;
				}
			}
		}

		if( ( flg & KEY_DIR_2 ) != 0 ){
			menu_exec( app, 1 );
			rt |= KEY_DIR_2;
		}

		// Item and skill use screen. The mask 268443776 includes bit 268435456, which is tested
		// again below to choose the character response panel instead of a target list.
		if( ( flg & 268443776 ) != 0 ){
			String str;
			int SimeColor = 1456333;
			// The tint percentage comes from integer arithmetic on the fixed SimeColor constant,
			// then goes to the backing pattern under each player slot.
			int SimeColorR = ( ( ( SimeColor * 100 ) + 0x0000e666 ) / 0x0000ffff );
			
			// Player slots are spaced 200 pixels apart around x 380. With player_max 3 they sit at
			// x 180, 380 and 580.
			for( c = 0; c < app.player_max; c++ ){
				scr1 = 380 - 100 * ( app.player_max - 1 ) + c * 200;
				scr2 = 544 ;

				y = 4096;
				k = 0;
				// k becomes 1 for the selected player, or for every slot in use modes 6 and 2,
				// only when sys_save[KEY_DIR_17] is set. Modes 6 and 2 then pass 1 regardless.
				if( app.selUse == c || app.item_use_mode == 6 || app.item_use_mode == 2 ){
					if( app.sys_save[ KEY_DIR_17 ] != 0 ){
						k = 1;
					}
				}
				draw_ptn_sub2( app, 251, scr1, scr2, SimeColorR, 100, 0, 100, 100, 0, 0, 0, 0, 0, 0 );
				if( app.item_use_mode == 6 || app.item_use_mode == 2 ){
					ply_stat_one_draw( app, scr1, scr2, c, 6, 1 );
				}else{
					ply_stat_one_draw( app, scr1, scr2, c, 6, k );
				}
				// In modes 5 and 6, an extra frame marks the slot of show_chr.
				if( app.item_use_mode == 5 || app.item_use_mode == 6 ){
					if( c == app.show_chr ){
						window_draw( app, scr1, scr2, 90, 90, SYS_KEY_BUTTON_ON, 11, 100 );
					}
				}
			}

			// A nonzero use_item_wait_cnt replaces the target choice with a notice. Modes 1 and 2
			// report the item as used up, and other modes report a lack of MP. A bobbing prompt
			// icon is shown and the whole screen becomes one key area.
			if( app.use_item_wait_cnt != 0 ){
				fillRectRGB(
					0,
					0,
					960,
					544,
					0x7F000000,
					0,
					1
				);
				window_draw( app, 8, 205, 944, 230, 8, 5, 100 );
				setFont( 0, KEY_DIR_18 );
				__setColor( app, 0x00FF0000 );//0xFF, 0x00, 0x00 );
				setShadowColor( app, 0x00000000 );//0x00, 0x00, 0x00 );
				if( app.item_use_mode == 1 || app.item_use_mode == 2 ){//アイテム切れ
					if( japan ){
						str = String.Format( "{0}を使い切りました｡", item_nam_tbl[ app.use_item_num ] );
						drawString_sub( app, str, 480, 307, 9 );
					}else{
						str = String.Format( "{0} used up.", e_item_nam_tbl[ app.use_item_num ] );
						drawString_sub( app, str, 480, 307, 9 );
					}
				}else{//ＭＰ不足
					if( japan ){
						drawString_sub( app, "ＭＰが足りなくなりました。", 480, 307, 9 );
					}else{
						drawString_sub( app, "MP insufficient.", 480, 307, 9 );
					}
				}
				// sysTim/4 % 5 moves the prompt icon down 0 to 4 pixels, one step every 4 ticks.
				// At sysTim 22 that gives 5 % 5 = 0.
				draw_ptn( app, 281, 860, 355 + app.sysTim / 4 % 5 );
				sys_key_req( KEY_DIR_1, -screen_ofx, -screen_ofy, screen_width, screen_height, 1, 2 );
				setFont( 0, KEY_DIR_10 );
			}else{
				// The target selection window is drawn only when no dialog is open. The item
				// window at the bottom is drawn in either case.
				if( 0 == app.dialogFlg ){
					fillRectRGB(
						0,
						0,
						960,
						544,
						0x7F000000,
						0,
						1
					);
					if( app.item_use_mode == 6 || app.item_use_mode == 2 ){
						i = app.selUse;
						// A max_use_flg of 2 passes -1 as the selected index, so the window gets
						// no current choice.
						if( app.max_use_flg == 2 ){
							i = -1;
						}
						// In mode 2, items whose data column 2 equals KEY_DIR_27 use a different
						// question pair from the one used for other items.
						if( app.item_use_mode == 2 && item_dat_tbl[ app.use_item_num ][ 2 ] == KEY_DIR_27 ){
							if( japan ){
								sel_window_draw( app, 8, 205, menu_sel_str_tbl[KEY_DIR_SC_UP], menu_sel_ans_str_tbl[KEY_DIR_SC_UP], 2, i, 14, 0 );
							}else{
								sel_window_draw( app, 8, 205, e_menu_sel_str_tbl[KEY_DIR_SC_UP], e_menu_sel_ans_str_tbl[KEY_DIR_SC_UP], 2, i, 14, 0 );
							}
						}else{
							if( japan ){
								sel_window_draw( app, 8, 205, menu_sel_str_tbl[11], menu_sel_ans_str_tbl[11], 2, i, 14, 0 );
							}else{
								sel_window_draw( app, 8, 205, e_menu_sel_str_tbl[11], e_menu_sel_ans_str_tbl[11], 2, i, 14, 0 );
							}
						}
					}else if(0!=(flg & 268435456)){
						// Character response panel, shown when genFlg names a character (1-based).
						// Without one, a player list is shown instead.
						if( app.genFlg != 0 ){
							window_draw( app, 8, 205, 944, 230, 8, 5, 100 );
							c = 0;
							// The sign of selOpt picks the portrait variant: positive gives 3,
							// negative gives 1 and zero gives 0.
							if( app.selOpt > 0 ){
								c = 3;
							}else if( app.selOpt < 0 ){
								c = 1;
							}
							menu_bup_draw_sub( app, 14, 211, app.genFlg, 5, c, 0, 0, -1 );
							__setColor( app, 0x00FFFFFF );//0xFF, 0xFF, 0xFF );
							setShadowColor( app, 0 );
							drawString_sub( app, get_chr_name( app, app.genFlg ), 281, 250, 8 );
							if( japan ){
								for( c = 0; c < 2; c++ ){
									// Each character has two response lines per option, taken from
									// row genFlg-1 at index selOptSta*2 + c. With selOptSta 3 the
									// lines are entries 6 and 7.
									drawString_sub( app, get_pname_chg( app, pre_response_tbl[ app.genFlg - 1 ][ ( app.selOptSta << 1 ) + c ] ), 281, 284 + c * KEY_DIR_20, 8 );
								}
							}else{
								for( c = 0; c < 2; c++ ){
									drawString_sub( app, get_pname_chg( app, e_pre_response_tbl[ app.genFlg - 1 ][ ( app.selOptSta << 1 ) + c ] ), 281, 284 + c * KEY_DIR_20, 8 );
								}
							}
							draw_ptn( app, 260, 282, 356 );
							draw_ptn( app, 261, 468, 356 );
							// The gauge value is the stored value for this character plus the
							// pending change genCnt, clamped to 0..100. For example, 95 + 10 is
							// shown as 100 and 3 - 8 as 0.
							c = app.scr_hensu[ KEY_DIR_25 + app.genFlg - 1 ] + app.genCnt;
							if( c < 0 ){
								c = 0;
							}else if( c > 100 ){
								c = 100;
							}
							stat_gage_draw( app, c, 100, 326, 363, 4 );
							draw_kazu_str_sub( app, c, 1, 548, 362, 1, 8, KEY_DIR_8 );
							// The continue prompt and full-screen key appear only once selEqu is
							// 9999 and the change genCnt has caught up with selOpt.
							if( app.selEqu == 9999 && app.genCnt == app.selOpt ){
								draw_ptn( app, 281, 860, 355 + app.sysTim / 4 % 5 );
								sys_key_req( KEY_DIR_1, -screen_ofx, 0, screen_width, 640, 1, 2 );
							}
						}else{
							if( japan ){
								sel_window_draw( app, 8, 205, menu_sel_str_tbl[KEY_DIR_24], menu_sel_ans_str_tbl[KEY_DIR_24], app.player_max, app.selUse, 14, 0 );
							}else{
								sel_window_draw( app, 8, 205, e_menu_sel_str_tbl[KEY_DIR_24], e_menu_sel_ans_str_tbl[KEY_DIR_24], app.player_max, app.selUse, 14, 0 );
							}
						}
					}else{
						i = app.selUse;
						if( app.max_use_flg == 2 ){
							i = -1;
						}
						if( japan ){
							sel_window_draw( app, 8, 205, menu_sel_str_tbl[10], menu_sel_ans_str_tbl[10], app.player_max, i, 14, 0 );
						}else{
							sel_window_draw( app, 8, 205, e_menu_sel_str_tbl[10], e_menu_sel_ans_str_tbl[10], app.player_max, i, 14, 0 );
						}
					}

					// Single/maximum use toggle, for items only. Whichever mode is current, the
					// other mode's pattern becomes the key area, and the current icon is drawn
					// framed with the mode label under it.
					if( app.max_use_flg != 0 ){
						if( app.item_use_mode == 1 || app.item_use_mode == 2 ){
							if( app.max_use_mode == 0 ){
								draw_ptn_sub( app, 150,
									833, 217, 100, 100, 0 );
								sys_key_req( KEY_DIR_7, 833, 217, get_ptn_width( app, 150 ), get_ptn_height( app, 150 ), 1, 2 );
								__setColor( app, 0x00FFFFFF );//0xFF, 0xFF, 0xFF );
								setShadowColor( app, 0 );
								if( japan ){
									drawString_sub( app, "単品使用モード", 733, 293, 8 );
								}else{
									drawString_sub( app, "Single Use", 733, 293, 8 );
								}
								// The icon's color percentage stays at 100 unless max_use_flg is 2
								// and sys_save[KEY_DIR_17] is set, in which case it comes from
								// icade_col_par_get.
								i = 100;
								if( app.max_use_flg == 2 ){
									if( app.sys_save[ KEY_DIR_17 ] != 0 ){
										i = icade_col_par_get();
									}
								}
								draw_ptn_sub2( app, 118, 733, 217, 100, 100, 0, 100, i, 0, 0, 0, 0, 0, 0 );
								window_draw( app, 727, 211, 80, 80, SYS_KEY_BUTTON_ON, 11, 100 );
							}else{
								draw_ptn_sub( app, 118,
									733, 217, 100, 100, 0 );
								sys_key_req( KEY_DIR_6, 733, 217, get_ptn_width( app, 118 ), get_ptn_height( app, 118 ), 1, 2 );
								__setColor( app, 0x00FFFFFF );//0xFF, 0xFF, 0xFF );
								setShadowColor( app, 0 );
								if( japan ){
									drawString_sub( app, "全品使用モード", 733, 293, 8 );
								}else{
									drawString_sub( app, "Maximum Use", 733, 293, 8 );
								}
								i = 100;
								if( app.max_use_flg == 2 ){
									if( app.sys_save[ KEY_DIR_17 ] != 0 ){
										i = icade_col_par_get();
									}
								}
								draw_ptn_sub2( app, 150, 833, 217, 100, 100, 0, 100, i, 0, 0, 0, 0, 0, 0 );
								window_draw( app, 827, 211, 80, 80, SYS_KEY_BUTTON_ON, 11, 100 );
							}
						}
					}

				}

				//アイテム利用ウィンドウ
				scr1 = 302;
				// The item or skill being used is always shown in this bottom window. It has an
				// icon, a name and either the stock count or the MP cost.
				scr2 = 437;
				window_draw( app, scr1, scr2, 383, 74, 8, 0, 100 );
				__setColor( app, 0x00FFFFFF );//0xFF, 0xFF, 0xFF );
				setShadowColor( app, 0 );

				if( app.item_use_mode == 1 || app.item_use_mode == 2 ){
					draw_ptn_sub2( app, get_item_icon( app.use_item_num ), scr1 + KEY_DIR_SC_DN, scr2 + KEY_DIR_3, 60, 60, 0, 100, 100, 0, 0, 0, 0, 0, 0 );	//アイコン
					// Item stock counts are kept in scr_flg in two ranges: ids below 300 at 660 +
					// id, and higher ids at 600 + (id - 300). Id 305 reads scr_flg[605].
					if( app.use_item_num < 300 ){
						i = app.scr_flg[ 660 + app.use_item_num ];
					}else{
						i = app.scr_flg[ 600 + app.use_item_num - 300 ];
					}
					draw_kazu_str_sub( app, i, 1, scr1 + 350, scr2 + KEY_DIR_11, 1, 8, KEY_DIR_3 );	//持ち数
					if( japan ){
						drawString_sub( app, item_nam_tbl[ app.use_item_num ], scr1 + 60, scr2 + KEY_DIR_11, 8 );
					}else{
						drawString_sub( app, e_item_nam_tbl[ app.use_item_num ], scr1 + 60, scr2 + KEY_DIR_11, 8 );
					}
				}else{
					// For skills, the displayed cost is computed for show_chr from the skill's
					// data column 0 and the skill id.
					draw_ptn_sub2( app, get_skill_icon( app.use_item_num ), scr1 + KEY_DIR_SC_DN, scr2 + KEY_DIR_3, 60, 60, 0, 100, 100, 0, 0, 0, 0, 0, 0 );
					if( japan ){
						drawString_sub( app, "ＭＰ", scr1 + 291 - KEY_DIR_2, scr2 + KEY_DIR_11, 8, KEY_DIR_6 );
					}else{
						drawString_sub( app, "MP", scr1 + 291 - KEY_DIR_2, scr2 + KEY_DIR_11, 8, KEY_DIR_6 );
					}
					draw_kazu_str_sub( app, ace_shouhi_sp_get( app, app.show_chr, skill_data_tbl[ app.use_item_num ][ 0 ], app.use_item_num ), 1, scr1 + 360 - KEY_DIR_2 + 4, scr2 + KEY_DIR_11, 1, 8, KEY_DIR_2 );
					if( japan ){
						drawString_sub( app, skill_name_tbl[app.use_item_num], scr1 + 60 - 8, scr2 + KEY_DIR_11, 8 );
					}else{
						drawString_sub( app, e_skill_name_tbl[app.use_item_num], scr1 + 60 - 8, scr2 + KEY_DIR_11, 8 );
					}
				}
			}
			rt |= 268443776;
		}

		// Battle result layer. It also removes 0x4000 from flg, which affects any later test of
		// that bit.
		if( ( flg & 0x00000800 ) != 0 ){
			btl_draw_result( app );
			flg &= ~0x00004000;
			rt |= 0x00000800;
		}

		if( ( flg & 4 ) != 0 ){
			btl_skill_item_menu( app );
			rt |= 4;
		}

		// The arena result and the name input below both remove bits 0x400 and 8 from flg, so the
		// message window is not drawn over them.
		if( ( flg & 0x00040000 ) != 0 ){	//闘技場結果
			flg &= ~0x00000400;
			flg &= ~0x00000008;
			tougijyou_draw( app );
			rt |= 0x00040000;
		}

		if( japan ){
			// The text input window is drawn only when japan is set. Otherwise bit 0x10000 is
			// neither drawn nor reported.
			if( ( flg & 0x00010000 ) != 0 ){//文字入力窓(japanのみ)
				flg &= ~0x00000400;
				flg &= ~0x00000008;
				name_input_draw( app );
				rt |= 0x00010000;
			}
		}

		if( ( flg & 4096 ) != 0 )//ここからショップ
        {
			// These labels are indexed by shop_mode inside the quantity prompts. Mode 8 has its
			// own wording there instead of an entry in these six-entry arrays.
			String[] csa = new String[ 6 ] { "購入", "売却", "強化", "生成", "交換", "" };
			String[] csan = new String[ 2 ] { "全選択", "売却" };
			String[] csae = new String[ 6 ] { "Buy", "Sell", "Upgrade", "Synthesize", "Exchange", "" };
			String[] csaen = new String[ 2 ] { "Select All", "Sell" };

			int maxx = 6;
        	int page;
        	String str = "";
        	int tpl,nnm,bw,ww;
        	int concurx = 0;
        	int PageX = 480;
        	int PageY = 184;
        	int PageN = KEY_DIR_14;
        	int PageS = KEY_DIR_22;
        	
			// Sell lists of a nonzero sell type use a different page indicator pair from other
			// shop lists.
			if( app.shop_mode == 1 && app.shop_sell_type != 0 ){
				PageN = KEY_DIR_7;
				PageS = KEY_DIR_12;
			}

			window_draw( app, 0, 0, 960, 640, KEY_DIR_18, 11, 100 );//背景

			window_draw( app, 6, 102, 948, 74, 4, 1, 100 );//status

			__setColor( app, 0x00FFFFFF );//0xFF, 0xFF, 0xFF );
			setShadowColor( app, 0 );
			
			// The currency line depends on the mode. Modes 0 and 1 show gold read through sint_get
			// at index 308, mode 4 shows coins from scr_hensu[255], and mode 8 shows kakin_hensu
			// slot 0.
			if( app.shop_mode == 0 || app.shop_mode == 1 )
            {
				if( japan ){
					__setColor( app, 0x00FFBA00 );//0xFF, 0xBA, 0x00 );
					drawString_sub( app, "所持金", 582, 577, 8 );
					__setColor( app, 0x00FFFFFF );//0xFF, 0xFF, 0xFF );
					draw_kazu_str_sub( app, sint_get( app, app.scr_hensu, 308 ), 1, 786, 577, 1, 8, KEY_DIR_2 );
					__setColor( app, 0x00FFBA00 );//0xFF, 0xBA, 0x00 );
					drawString_sub( app, "Ｇ", 807, 577, 8 );
				}else{
					__setColor( app, 0x00FFBA00 );//0xFF, 0xBA, 0x00 );
					drawString_sub( app, "Gold ", 582, 577, 8 );
					__setColor( app, 0x00FFFFFF );//0xFF, 0xFF, 0xFF );
					draw_kazu_str_sub( app, sint_get( app, app.scr_hensu, 308 ), 1, 786, 577, 1, 8, KEY_DIR_2 );
					__setColor( app, 0x00FFBA00 );//0xFF, 0xBA, 0x00 );
					drawString_sub( app, "", 807, 577, 8 );
				}
			}
            else if( app.shop_mode == 4 )
			{
				__setColor( app, 0x00FFBA00 );//0xFF, 0xBA, 0x00 );
				if( japan ){
					drawString_sub( app, "所持コイン", 582, 577, 8 );
				}else{
					drawString_sub( app, "Coins: ", 582, 577, 8 );
				}
				__setColor( app, 0x00FFFFFF );//0xFF, 0xFF, 0xFF );
				draw_kazu_str_sub( app, app.scr_hensu[ 255 ], 1, 786, 577, 1, 8, KEY_DIR_2 );
				__setColor( app, 0x00FFBA00 );//0xFF, 0xBA, 0x00 );
				if( japan ){
					drawString_sub( app, "枚", 809, 577, 8 );
				}else{
					drawString_sub( app, " ", 809, 577, 8 );
				}
			}
            else if( app.shop_mode == 8 )
            {
                if (japan)
                {
					__setColor( app, 0x00FFBA00 );//0xFF, 0xBA, 0x00 );
					drawString_sub( app, "所持ＡＤＰ", 566, 597, 8 );
					__setColor( app, 0x00FFFFFF );//0xFF, 0xFF, 0xFF );
					draw_kazu_str_sub( app, sint_get( app, app.kakin_hensu, 0 ), 1, 770, 597, 1, 8, KEY_DIR_2 );
					__setColor( app, 0x00FFBA00 );//0xFF, 0xBA, 0x00 );
					drawString_sub( app, "ＡＤＰ", 791, 597, 8, KEY_DIR_4 );
                }
                else
                {
					__setColor( app, 0x00FFBA00 );//0xFF, 0xBA, 0x00 );
					drawString_sub( app, "ADP", 566, 597, 8 );
					__setColor( app, 0x00FFFFFF );//0xFF, 0xFF, 0xFF );
					draw_kazu_str_sub( app, sint_get( app, app.kakin_hensu, 0 ), 1, 770, 597, 1, 8, KEY_DIR_2 );
					__setColor( app, 0x00FFBA00 );//0xFF, 0xBA, 0x00 );
					drawString_sub( app, " ", 791, 597, 8, KEY_DIR_4 );
				}
			}

			__setColor( app, 0x00FFFFFF );//0xFF, 0xFF, 0xFF );
			setShadowColor( app, 0 );
			// Sell list with sell type 0: draws the Select All and Sell buttons 230 pixels apart.
			if( app.shop_mode == 1 && app.shop_sell_type == 0 ){
				for( c = 0; c < 2; c++ ){
					if( c == 0 ){
						__setColor( app, 0x00FFFFFF );//0xFF, 0xFF, 0xFF );
					}else{
						__setColor( app, 0x00FF0000 );//0xFF, 0x00, 0x00 );
					}
					stama = 8;
					j = 0;
					bw = 100;
					// The highlight bit 0x4000 is set on the button chosen by selGrp, only when
					// selOdr and sys_save[KEY_DIR_17] are set. It is removed again while a shop
					// dialog is open.
					if( app.selOdr != 0 ){
						if( c == app.selGrp ){
							if( app.sys_save[ KEY_DIR_17 ] != 0 ){
								stama |= 0x00004000;
								j = 4;
								__setColor( app, 0x00FFFF00 );//0xFF, 0xFF, 0x00 );
							}
							if( app.shop_sel_flg != 0 ){
								stama &= ~0x00004000;
							}
						}
					}
					// The Sell button is dimmed, with its text in darker red, while the selected
					// total is zero or less.
					if( c == 1 && app.shop_all_price <= 0 ){
						bw = KEY_DIR_ANA_ALL;
						__setColor( app, 0x007F0000 );//0x7F, 0x00, 0x00 );
					}
					ww = 0;
					// The buttons get key ids (KEY_DIR_10 + index) only when neither the shop
					// selection nor a dialog is open. Otherwise 0 is passed.
					if( app.shop_sel_flg == 0 ){
						if( app.dialogFlg == 0 ){
							ww = KEY_DIR_10 + c;
						}
					}
					draw_win_cur_area( app, KEY_DIR_25 + c * 230, 555, 200, 70, stama, j, bw, ww );//ボタン
					if( japan ){
						drawString_sub( app, csan[ c ], 139 + c * 230, 577, 9 );
					}else{
						drawString_sub( app, csaen[ c ], 139 + c * 230, 577, 9 );
					}
				}
			}

			// Pages are the item count divided by 6, rounded up: 13 items give (13 + 5) / 6 = 3
			// pages.
			page = ( app.mnuMax + maxx - 1 ) / maxx;
			// While a flick jump is pending (index >= 0), the page indicator follows the jump
			// target with no scroll offset. Otherwise it follows menu_idx_start and the current
			// horizontal offset.
			if( app.menu_flick_jump_idx >= 0 )
			{
				page_window_draw( app, PageX, PageY, PageN, PageS, page, ( app.menu_flick_jump_idx / maxx ), 0 , 960);
			}else{
				page_window_draw( app, PageX, PageY, PageN, PageS, page, ( app.menu_idx_start / maxx ), app.menu_pos_add_x, 960);
			}
			
			if( app.mnuMax > 0 ){
				drag_area_set( 0, -screen_ofx, -screen_ofy, screen_width, screen_height, 0, 0, 0, 0, 0, 0, 0, 0 );
			}
			i = 0;
			// The list is drawn in state 2 while a shop selection is open, and in state 0
			// otherwise.
			if( app.shop_sel_flg != 0 ){
				i = 2;
			}
			item_list_draw2( app, KEY_DIR_25, //商品一覧
				221, 430,
				102, 451, 111, app.shop_item_list, app.menu_one_page_data,
				app.menu_idx_start, maxx, app.mnuMax,
				2, app.menu_csr, i, 6, 0, 14 );
            // The animated page arrows and their key areas appear only when there is more than one
            // page and no selection is open. They sway 0 to 3 pixels with sysTim.
            if (app.mnuMax > maxx && app.shop_sel_flg == 0)
            {
				draw_ptn_sub2( app, 328, 10 - app.sysTim / 4 % 4, 250, 100, 100, 0, 70, 100, 0, 0, 0, 0, 0, 0 );

				sys_key_req( KEY_DIR_SC_UP, 10, 245, KEY_DIR_ANA_ALL, KEY_DIR_ANA_ALL, 1, 2 );

				draw_ptn_sub2( app, 329, 900 + app.sysTim / 4 % 4, 250, 100, 100, 0, 70, 100, 0, 0, 0, 0, 0, 0 );

				sys_key_req( KEY_DIR_SC_DN, 895, 245, KEY_DIR_ANA_ALL, KEY_DIR_ANA_ALL, 1, 2 );
			}

			// Item text appears only while the list is not scrolling horizontally.
			if( app.mnuMax > 0 && app.menu_pos_spd_x == 0 ){
				// In mode 8, once the owned count reaches the item's limit in kakin_item_para
				// column 4, a red warning replaces the description. It is shown only for ids below
				// 344, and its second line only when the price table entry is not negative.
				if( app.shop_mode == 8 &&
					get_have_item_num( app, app.shop_item_list[app.menu_csr], 0 ) >=
					kakin_item_para[app.menu_csr, 4] ){//購入上限到達
					__setColor( app, 0x00FF0000 );//0xFF, 0x00, 0x00 );
					if( app.shop_item_list[app.menu_csr] < 344 ){
						if( japan ){
							drawString_sub( app, "所持限界数を超えるため購入する事が出来ません。", 480, 110, 9 );

							if(item_price_tbl[app.shop_item_list[app.menu_csr] ] >= 0){
								drawString_sub( app, "再度購入するには一定個数を売却または消費する必要があります。", 480, 140, 9 );
							}
						}else{
							drawString_sub( app, "Current inventory has exceeded limits for a transaction.", 480, 110, 9 );
							if(item_price_tbl[app.shop_item_list[app.menu_csr] ] >= 0){
								drawString_sub( app, "To make this purchase existing inventory must be sold or used.", 480, 140, 9 );
							}
						}
					}
				}else{
					__setColor( app, 0x00FFFFFF );//0xFF, 0xFF, 0xFF );
					// Descriptions are two lines per item at index id*2 and id*2 + 1. Item 10 uses
					// entries 20 and 21.
					if( app.shop_item_list[app.menu_csr] < 344 && app.menu_pos_spd_x == 0 ){
						for( c = 0; c < 2; c++ ){
							if( japan ){
								drawString_sub( app, get_quest_setumei_chg( app, item_setumei_tbl[ ( app.shop_item_list[app.menu_csr] << 1 ) + c ] ), 480, 110 + c * KEY_DIR_16, 9 );
							}else{
								drawString_sub( app, get_quest_setumei_chg( app, e_item_setumei_tbl[ ( app.shop_item_list[app.menu_csr] << 1 ) + c ] ), 480, 110 + c * KEY_DIR_16, 9 );
							}
						}
					}
				}
			}

			if( app.shop_sel_flg != 0 ){
				// Values below KEY_DIR_7 are a confirmation step. Higher values show the
				// completion notice in the else branch.
				if( app.shop_sel_flg < KEY_DIR_7 ){
					// Sell-all confirmation: darkens the list area and shows the total with Yes/No
					// buttons.
					if( app.shop_mode == 1 && app.shop_sell_type == 0 ){//売却
						fillRectRGB(
							0,
							176,
							960,
							464,
							0x7F000000,
							0,
							1
						);
						window_draw( app, 8, 205, 940, 230, 8, 5, 100 );
						__setColor( app, 0x00FFFFFF );//0xFF, 0xFF, 0xFF );
						if( japan){
							drawString_sub( app, "本当に売却しますか？", 480, 227, 9 );
						}else{
							drawString_sub( app, "Sell the above?", 480, 227, 9 );
						}
						__setColor( app, 0x00FFFF00 );//0xFF, 0xFF, 0x00 );
						if( japan ){
							drawString_sub( app, "合計金額", 480, 257, 9 );
						}else{
							drawString_sub( app, "Total: ", 480, 257, 9 );
						}
						__setColor( app, 0x00FFFFFF );//0xFF, 0xFF, 0xFF );
						draw_kazu_str_sub( app, app.shop_all_price, 1, 480 + 40, 257 + 32, 1, 8, KEY_DIR_2 );
						__setColor( app, 0x00FFBA00 );//0xFF, 0xBA, 0x00 );
						if( app.shop_mode == 8 ){
						}else if( app.shop_mode == 4 ){
						} else {
							if( japan ){
								drawString_sub( app, "Ｇ", 480 + 61, 257 + 32, 8 );
							}else{
								drawString_sub( app, " ", 480 + 61, 257 + 32, 8 );
							}
						}
						for( c = 0; c < 2; c++ ){
							__setColor( app, 0x00FFFFFF );//0xFF, 0xFF, 0xFF );
							stama = 8;
							j = 0;
							if( c == app.selAsk ){
								if( app.sys_save[ KEY_DIR_17 ] != 0 ){
									stama |= 0x00004000;
									j = 4;
									__setColor( app, 0x00FFFF00 );//0xFF, 0xFF, 0x00 );
								}
							}
							// Row 1 of sel_btn_pos_tbl supplies the left x, the button width and
							// the stride. Each label is centered at left + c*stride + width/2.
							draw_win_cur_area( app, sel_btn_pos_tbl[1,0]+c * sel_btn_pos_tbl[1,2], 335, sel_btn_pos_tbl[1,1], 70, stama, j, 100, 14 + c );//ボタン
							if( japan ){
								drawString_sub( app, menu_sel_ans_str_tbl[ KEY_DIR_5 ][ c ], sel_btn_pos_tbl[1,0] + c * sel_btn_pos_tbl[1,2] + sel_btn_pos_tbl[1,1] / 2, 359, 9 );
							}else{
								drawString_sub( app, e_menu_sel_ans_str_tbl[ KEY_DIR_5 ][ c ], sel_btn_pos_tbl[1,0] + c * sel_btn_pos_tbl[1,2] + sel_btn_pos_tbl[1,1] / 2, 359, 9 );
							}
						}
					}
					else
					{//購入
						// Purchase, quantity, exchange or single-sale panel: shows the balance for
						// the mode, the running total and the chosen item's details.
						fillRectRGB(
							0,
							176,
							960,
							464,
							0x7F000000,
							0,
							1
						);
						window_draw( app, 10, 176, 940, 350, 8, 5, 100 );//背景

						__setColor( app, 0x00FFBB00 );//0xFF, 0xBB, 0x00 );
						setShadowColor( app, 0x00000000 );//0x00, 0x00, 0x00 );

						if( app.shop_mode == 8 )
						{
							if( japan ){
								drawString_sub( app, "所持ＡＤＰ", 682, 494, 9 );
								drawString_sub( app, "ＡＤＰ", 878 - 12, 494, 8, KEY_DIR_4 );
							}else{
								drawString_sub( app, "ADP ", 682, 494, 9 );
								drawString_sub( app, " ", 878 - 12, 494, 8, KEY_DIR_4 );
							}
							__setColor( app, 0x00FFFFFF );//0xFF, 0xFF, 0xFF );
							draw_kazu_str_sub( app, sint_get( app, app.kakin_hensu, 0 ), 1, 845, 494, 1, 8, KEY_DIR_2 );
						}
						else if( app.shop_mode == 4 )
						{
							if( japan ){
								drawString_sub( app, "所持コイン", 682, 494, 9 );
								drawString_sub( app, "枚", 898, 494, 8, KEY_DIR_4 );
							}else{
								drawString_sub( app, "Coins: ", 682, 494, 9 );
								drawString_sub( app, " ", 898, 494, 8, KEY_DIR_4 );
							}
							__setColor( app, 0x00FFFFFF );//0xFF, 0xFF, 0xFF );
							draw_kazu_str_sub( app, app.scr_hensu[ 255 ], 1, 875, 494, 1, 8, KEY_DIR_2 );
						}
						else
						{
							if( japan ){
								drawString_sub( app, "所持金", 682, 494, 9 );
								drawString_sub( app, "Ｇ", 896, 494, 8 );
							}else{
								drawString_sub( app, "Gold ", 682, 494, 9 );
								drawString_sub( app, " ", 896, 494, 8 );
							}
							__setColor( app, 0x00FFFFFF );//0xFF, 0xFF, 0xFF );
							draw_kazu_str_sub( app, sint_get( app, app.scr_hensu, 308 ), 1, 875, 494, 1, 8, KEY_DIR_2 );
						}
					
						__setColor( app, 0x00FFFF00 );//0xFF, 0xFF, 0x00 );
						setShadowColor( app, 0x00000000 );//0x00, 0x00, 0x00 );

						if( japan ){
							drawString_sub( app, "合計金額", 780, 294, 9 );

							if( app.shop_mode == 8 )
							{
								__setColor( app, 0x00FFBA00 );//0xFF, 0xBA, 0x00 );
								drawString_sub( app, "ＡＤＰ", 825, 326, 8, KEY_DIR_4 );
							}
							else if( app.shop_mode == 4 )
							{
								__setColor( app, 0x00FFBA00 );//0xFF, 0xBA, 0x00 );
								drawString_sub( app, "枚", 827, 326, 8 );
							}
							else
							{
								__setColor( app, 0x00FFBA00 );//0xFF, 0xBA, 0x00 );
								drawString_sub( app, "Ｇ", 825, 326, 8 );
							}
						}else{
							drawString_sub( app, "Total: ", 780, 294, 9 );

							if( app.shop_mode == 8 )
							{
								__setColor( app, 0x00FFBA00 );//0xFF, 0xBA, 0x00 );
								drawString_sub( app, "ADP ", 825, 326, 8, KEY_DIR_4 );
							}
							else if( app.shop_mode == 4 )
							{
								__setColor( app, 0x00FFBA00 );//0xFF, 0xBA, 0x00 );
								drawString_sub( app, " ", 827, 326, 8 );
							}
							else
							{
								__setColor( app, 0x00FFBA00 );//0xFF, 0xBA, 0x00 );
								drawString_sub( app, " ", 825, 326, 8 );
							}
						}

						__setColor( app, 0x00FFFFFF );//0xFF, 0xFF, 0xFF );
						// The total is shown once the final confirmation (11 or more) is open, or
						// while drag button 2 is not active.
						if( app.shop_sel_flg >= 11 || drag_button_stat_chk( 2 ) == 0 ){
							draw_kazu_str_sub( app, app.shop_all_price, 1, 804, 326, 1, 8, KEY_DIR_2 );
						}

						if( app.shop_sel_flg < KEY_DIR_7 ){
							// tpl is the unit added per step and nnm the stock ceiling. Mode 8
							// sets both per item: a set size of 5 with a limit of 10 gives nnm = 5
							// + 10 - 1 = 14.
							tpl = 1;
							nnm = 99;

							if( app.shop_mode == 8 )
							{
								tpl = kakin_item_para[ app.menu_csr, 3 ];
								nnm = tpl + kakin_item_para[ app.menu_csr, 4 ] - 1;
							}

							// i becomes 1 when one more unit can be added. Gold must cover the
							// total plus price*tpl, and stock must stay within 99, or within the
							// weapon capacity for weapons (data column 0 bit 1). Sales need enough
							// owned items, coins cover the cost in mode 4, and ADP and nnm apply
							// in mode 8.
							i = 0;
							if( app.shop_mode == 0 ){
								if( sint_cmp( app, app.scr_hensu, 308, app.shop_all_price + app.shop_price_list[ app.menu_csr ] * tpl ) >= 0 ){
									if( ( ( item_dat_tbl[ app.shop_item_list[ app.menu_csr ] ][ 0 ] & 1 ) == 0 &&
										get_have_item_num( app, app.shop_item_list[ app.menu_csr ], 0 ) + ( app.shop_buy_num_list[ app.menu_csr ] + tpl ) <= 99 ) ||
										( ( item_dat_tbl[ app.shop_item_list[ app.menu_csr ] ][ 0 ] & 1 ) != 0 &&
										get_have_wep_num( app ) + ( app.shop_buy_num_list[ app.menu_csr ] + tpl ) <= get_now_wep_have_max( app ) ) ){
										i = 1;
									}
								}
							}else if( app.shop_mode == 1 ){
								if( get_have_item_num( app, app.shop_item_list[ app.menu_csr ], 1 ) - ( app.shop_buy_num_list[ app.menu_csr ] + tpl ) >= 0 ){
									i = 1;
								}
							}else if( app.shop_mode == 4 ){
								if( app.scr_hensu[ 255 ] >= app.shop_all_price + app.shop_price_list[ app.menu_csr ] * tpl &&
									get_have_item_num( app, app.shop_item_list[ app.menu_csr ], 0 ) + ( app.shop_buy_num_list[ app.menu_csr ] + tpl ) <= 99 ){
									i = 1;
								}
							}
							else if( app.shop_mode == 8 )
							{
								if( sint_get( app, app.kakin_hensu, 0 ) >= app.shop_all_price + app.shop_price_list[ app.menu_csr ] &&
									get_have_item_num( app, app.shop_item_list[ app.menu_csr ], 0 ) + ( app.shop_buy_num_list[ app.menu_csr ] + tpl ) <= nnm )
								{
									i = 1;
								}
							}
							// concurx is 0 when another unit fits, or when more than one unit is
							// already queued. Then the open question is shown. Otherwise a fixed
							// quantity of tpl is offered.
							if( i == 0 ){
								concurx = tpl;
							}

							if( app.shop_buy_num_list[ app.menu_csr ] > tpl ){
									concurx = 0;
							}

							dram_area_set( 2, 321, 235, 271, 185, 400, 362 );

							// The drum row is drawn with itemIdxSta passed by reference, so the
							// call can move the stored start index.
							dram_roll_item_draw( app, 2, 321, 235, ref app.itemIdxSta, 1, 4 );

							__setColor( app, 0x00FFFFFF );//0xFF, 0xFF, 0xFF );
									
							if( concurx == 0 ){
										
										if( japan ){
											if( app.shop_mode == 8 )
											{
												str = "いくつ購入しますか？";
											}else{
												str = String.Format( "いくつ{0}しますか？", csa[ app.shop_mode ] );
											}
										}else{
											if( app.shop_mode == 8 )
											{
												str = "How many?";
											}else{
												str = String.Format( "How many {0}?", csae[ app.shop_mode ] );
											}
										}
									
							}else if( tpl == 1 ){
									if( japan ){
										if( app.shop_mode == 8 )
										{
											str = "１つ購入しますか？";
										}else{
											str = String.Format( "１つ{0}しますか？", csa[ app.shop_mode ] );
										}
									}else{
										if( app.shop_mode == 8 )
										{
											str = "Buy 1?";
										}else{
											str = String.Format( "{0} 1?", csae[ app.shop_mode ] );
										}
									}
								}else{
									if( japan ){
										if( app.shop_mode == 8 )
										{
											str = String.Format( "{0}個購入しますか？", get_str_large_num( app, tpl, 1 ) );
										}else{
											str = String.Format( "１つ{0}しますか？", csa[ app.shop_mode ] );
										}
									}else{
										if( app.shop_mode == 8 )
										{
											str = String.Format( "Buy {0} ?", get_str_large_num( app, tpl, 1 ) );
										}else{
											str = String.Format( "{0} 1?", csae[ app.shop_mode ] );
										}
									}
								}
								drawString_sub( app, str, 480, 188, 9 );

							// The loop runs only once, so a single Cancel button with key 14 is
							// drawn at x 73.
							for( c = 0; c < 1; c++ ){
								stama = 8;
								j = 0;
								__setColor( app, 0x00FFFFFF );//0xFF, 0xFF, 0xFF );
								if( c == app.selMnu ){
									if( app.sys_save[ KEY_DIR_17 ] != 0 ){
										stama |= 0x00004000;
										j = 4;
										__setColor( app, 0x00FFFF00 );//0xFF, 0xFF, 0x00 );
									}
								}
								window_draw( app, 73 + c * 600, 330, 200, 70, stama, j, 100 );
								sys_key_req( 14 + c, 73 + c * 600, 330, 200, 70, 1, 2 );
								if( japan ){
									str = "キャンセル";
								}else{
									str = "Cancel";
								}
								drawString_sub( app, str, 73 + c * 600 + 100, 330 + 24, 9 );
							}

							//アイテム
							__setColor( app, 0x00FFFFFF );//0xFF, 0xFF, 0xFF );
							scr1 = 265;
							scr2 = 528;
							
							i = app.shop_item_list[ app.menu_csr ];
							window_draw( app, scr1, scr2, 430, 102, 8, 0, 100 );
							draw_ptn_sub2( app, get_item_icon( i ), scr1 + KEY_DIR_SC_DN, scr2 + KEY_DIR_17, 60, 60, 0, 100, 100, 0, 0, 0, 0, 0, 0 );
							// The name of a mode 8 multi-item set is drawn higher, which leaves
							// room for the set-size line drawn below it.
							if( app.shop_mode == 8 && kakin_item_para[ app.menu_csr, 3 ] > 1 ){				//アイテム名
								drawString_sub( app, app.menu_one_page_data[app.menu_csr], scr1 + 60, scr2 + 14, 8 );
							}else{
								drawString_sub( app, app.menu_one_page_data[app.menu_csr], scr1 + 60, scr2 + KEY_DIR_9, 8 );
							}
							// Equipment (bits 0x0003) shows an attack or defense value and an
							// owned/maximum pair. Weapons use wep_str_tbl at id - 60 and the
							// weapon counter, and armor uses amr_def_tbl at id - 180.
							if( ( item_dat_tbl[ i ][ 0 ] & 0x0003 ) != 0 )							//武具
							{
								if( ( item_dat_tbl[ i ][ 0 ] & 1 ) != 0 )
								{	//武器のみATK表示
									k = get_have_wep_num( app, i, 0 );	//所持数
									l = get_have_wep_num( app, i, 1 );	//最大数
									if( japan ){
										drawString_sub( app, "ＡＴＫ", scr1 + 270, scr2 + 60, 8, KEY_DIR_6 );
										draw_kazu_str_sub( app, wep_str_tbl[ ( i - 60 ) ], 1, scr1 + 372, scr2 + 60, 1, 8, KEY_DIR_2 );	//攻撃力
									}
									else
									{
										drawString_sub( app, "ATK", scr1 + 270, scr2 + 60, 8, KEY_DIR_6 );
										draw_kazu_str_sub( app, wep_str_tbl[ ( i - 60 ) ], 1, scr1 + 372, scr2 + 60, 1, 8, KEY_DIR_2 );	//攻撃力
									}
								}else{	//防具のみDEF表示
									if( japan ){
										drawString_sub( app, "ＤＥＦ", scr1 + 270, scr2 + 60, 8, KEY_DIR_6 );
										draw_kazu_str_sub( app, amr_def_tbl[ ( i - 180 ) ], 1, scr1 + 372, scr2 + 60, 1, 8, KEY_DIR_2 );	//防御力
									}else{
										drawString_sub( app, "DEF", scr1 + 270, scr2 + 60, 8, KEY_DIR_6 );
										draw_kazu_str_sub( app, amr_def_tbl[ ( i - 180 ) ], 1, scr1 + 372, scr2 + 60, 1, 8, KEY_DIR_2 );	//防御力
									}
									k = get_have_item_num( app, i, 0 );	//所持数
									l = get_have_item_num( app, i, 1 );	//最大数
								}
								if( japan ){
									draw_kazu_str_sub( app, k, 1, scr1 + 240, scr2 + 60, 1, 8, KEY_DIR_2 );
									drawString_sub( app, "／", scr1 + 240 - KEY_DIR_18 - 4, scr2 + 60, 8 );							//所持数／上限
									draw_kazu_str_sub( app, l, 1, scr1 + 240 - KEY_DIR_SHARP - 8, scr2 + 60, 1, 8, KEY_DIR_2 );
									drawString_sub( app, "所持数", scr1 + 66 + 18, scr2 + 60, 8 );	//所持
								}else{
									draw_kazu_str_sub( app, k, 1, scr1 + 240, scr2 + 60, 1, 8, KEY_DIR_2 );
									drawString_sub( app, "/", scr1 + 240 - KEY_DIR_18 - 4, scr2 + 60, 8	 );							//所持数／上限
									draw_kazu_str_sub( app, l, 1, scr1 + 240 - KEY_DIR_SHARP - 8, scr2 + 60, 1, 8, KEY_DIR_2 );
									drawString_sub( app, "Stock: ", scr1 + 66 + 18, scr2 + 60, 8 );	//所持
								}
							}else{
								draw_kazu_str_sub( app, get_have_item_num( app, i, 0 ), 1, scr1 + 240, scr2 + 60, 1, 8, KEY_DIR_2 );
								// Other items show a maximum only when bit 4 or 256 is set in data
								// column 0. Mode 8 sets show their size instead.
								if( ( item_dat_tbl[ i ][ 0 ] & ( 4 | 256 ) ) != 0 ){
									if( japan ){
										drawString_sub( app, "／", scr1 + 240 - KEY_DIR_18 - 4, scr2 + 60, 8 );							//所持数／上限
									}else{
										drawString_sub( app, "/", scr1 + 240 - KEY_DIR_18 - 4, scr2 + 60, 8 );
									}
									draw_kazu_str_sub( app, get_have_item_num( app, i, 1 ), 1, scr1 + 240 - KEY_DIR_SHARP - 8, scr2 + 60, 1, 8, KEY_DIR_2 );
								}else if( app.shop_mode == 8 && kakin_item_para[ app.menu_csr, 3 ] > 1 ){
									if( japan ){
										drawString_sub( app, kakin_item_para[ app.menu_csr, 3 ] + "個セット", scr1 + 66 + 18, scr2 + KEY_DIR_23, 8 );
									}else{
										drawString_sub( app, kakin_item_para[ app.menu_csr, 3 ] + "-Item Set", scr1 + 66 + 18, scr2 + KEY_DIR_23, 8 );
									}
								}
								if( japan ){
									drawString_sub( app, "所持数", scr1 + 66 + 18, scr2 + 60, 8 );	//所持
								}else{
									drawString_sub( app, "Stock: ", scr1 + 66 + 18, scr2 + 60, 8 );	//所持
								}
							}
							draw_kazu_str_sub( app, app.shop_price_list[ app.menu_csr ], 1, scr1 + 372, scr2 + KEY_DIR_13, 1, 8, KEY_DIR_2 );	//価格
							if( app.shop_mode == 8 )
							{
								__setColor( app, 0x00FFBA00 );//0xFF, 0xBA, 0x00 );
								if( japan ){
									drawString_sub( app, "Ｐ", scr1 + 372 + KEY_DIR_2 + 5, scr2 + KEY_DIR_13, 8 );
								}else{
								drawString_sub( app, " ", scr1 + 372 + KEY_DIR_2 + 5, scr2 + KEY_DIR_13, 8 );
								}
							}
							else if( app.shop_mode == 4 )
							{
								__setColor( app, 0x00FFBA00 );//0xFF, 0xBA, 0x00 );
								if( japan ){
									drawString_sub( app, "枚", scr1 + 372 + KEY_DIR_2 + 7, scr2 + KEY_DIR_13, 8 );
								}else{
									drawString_sub( app, " ", scr1 + 372 + KEY_DIR_2 + 7, scr2 + KEY_DIR_13, 8 );
								}
							}
							else
							{
								__setColor( app, 0x00FFBA00 );//0xFF, 0xBA, 0x00 );
								if( japan ){
									drawString_sub( app, "Ｇ", scr1 + 372 + KEY_DIR_2 + 5, scr2 + KEY_DIR_13, 8 );
								}else{
									drawString_sub( app, " ", scr1 + 372 + KEY_DIR_2 + 5, scr2 + KEY_DIR_13, 8 );
								}
							}
						}

						// Final confirmation (11 or more) covers the panel. Mode 1 and mode 4 each
						// use their own question, and other modes share a third.
						if( app.shop_sel_flg >= 11 ){
							fillRectRGB(
								0,
								176,
								960,
								464,
								0x7F000000,
								0,
								1
							);
							if( app.shop_mode == 1 ){
								if( japan ){
									sel_window_draw( app, 8, 205, menu_sel_str_tbl[ KEY_DIR_5 ], menu_sel_ans_str_tbl[ KEY_DIR_5 ], 2, app.selAsk, 14, 0 );
								}else{
									sel_window_draw( app, 8, 205, e_menu_sel_str_tbl[ KEY_DIR_5 ], e_menu_sel_ans_str_tbl[ KEY_DIR_5 ], 2, app.selAsk, 14, 0 );
								}
							}else if( app.shop_mode == 4 ){
								if( japan ){
									sel_window_draw( app, 8, 205, menu_sel_str_tbl[ KEY_DIR_6 ], menu_sel_ans_str_tbl[ KEY_DIR_6 ], 2, app.selAsk, 14, 0 );
								}else{
									sel_window_draw( app, 8, 205, e_menu_sel_str_tbl[ KEY_DIR_6 ], e_menu_sel_ans_str_tbl[ KEY_DIR_6 ], 2, app.selAsk, 14, 0 );
								}
							}else{
								if( japan ){
									sel_window_draw( app, 8, 205, menu_sel_str_tbl[ KEY_DIR_4 ], menu_sel_ans_str_tbl[ KEY_DIR_4 ], 2, app.selAsk, 14, 0 );
								}else{
									sel_window_draw( app, 8, 205, e_menu_sel_str_tbl[ KEY_DIR_4 ], e_menu_sel_ans_str_tbl[ KEY_DIR_4 ], 2, app.selAsk, 14, 0 );
								}
							}
							__setColor( app, 0x00FFFF00 );//0xFF, 0xFF, 0x00 );
							setShadowColor( app, 0x00000000 );//0x00, 0x00, 0x00 );
							if( japan ){
								if( app.shop_mode == 4 ){
									drawString_sub( app, "合計", 480, 259, 9 );
								}else{
								drawString_sub( app, "合計金額", 480, 259, 9 );
								}

							}else{
								if( app.shop_mode == 4 ){
								drawString_sub( app, "Total: ", 480, 259, 9 );
								}else{
										drawString_sub( app, "Total: ", 480, 259, 9 );
								}
							}
							__setColor( app, 0x00FFFFFF );//0xFF, 0xFF, 0xFF );
							draw_kazu_str_sub( app, app.shop_all_price, 1, 480 + 40, 291, 1, 8, KEY_DIR_2 );
							__setColor( app, 0x00FFBA00 );//0xFF, 0xBA, 0x00 );
							if( japan ){
								if( app.shop_mode == 8 )
								{
									drawString_sub( app, "ＡＤＰ", 480 + 61, 291, 8, KEY_DIR_4 );
								}
								else if( app.shop_mode == 4 )
								{
									drawString_sub( app, "枚", 480 + 63, 291, 8, KEY_DIR_4 );
								}
								else
								{
									drawString_sub( app, "Ｇ", 480 + 61, 291, 8 );							//合計金額単位
								}
							}else{
								if( app.shop_mode == 8 )
								{
									drawString_sub( app, "ADP ",  480 + 61, 291, 8, KEY_DIR_4 );
								}
								else if( app.shop_mode == 4 )
								{
									drawString_sub( app, " ",  480 + 63, 291, 8, KEY_DIR_4 );
								}
								else
								{
									drawString_sub( app, " ",  480 + 61, 291, 8 );
								}
							}
						}
					}
				}else{
					// Completion notice: the text follows the value of shop_sel_flg, and a tap
					// anywhere (key 14) dismisses it.
					fillRectRGB(
						0,
						0,
						960,
						640,
						0x7F000000,
						0,
						1
					);
					window_draw( app, 8, 205, 944, 230, 8, 5, 100 );
					__setColor( app, 0x00FFFFFF );//0xFF, 0xFF, 0xFF );
					if( japan ){
						if( app.shop_sel_flg == KEY_DIR_7 || app.shop_sel_flg == KEY_DIR_14 ){
							drawString_sub( app, "購入しました。", 480, 307, 9 );
						}else if( app.shop_sel_flg == KEY_DIR_10 ){
							drawString_sub( app, "交換しました。", 480, 307, 9 );
						}else if( app.shop_sel_flg == KEY_DIR_8 ){
							drawString_sub( app, "売却しました。", 480, 307, 9 );
						}
					}else{
						if( app.shop_sel_flg == KEY_DIR_7 || app.shop_sel_flg == KEY_DIR_14 ){
							drawString_sub( app, "Made the purchase!", 480, 307, 9 );
						}else if( app.shop_sel_flg == KEY_DIR_10 ){
							drawString_sub( app, "Made the exchange!", 480, 307, 9 );
						}else if( app.shop_sel_flg == KEY_DIR_8 ){
							drawString_sub( app, "Made the sale!", 480, 307, 9 );
						}
					}
					draw_ptn( app, 281, 860, 355 + app.sysTim / 4 % 5 );
					sys_key_req( 14, -screen_ofx, -screen_ofy, screen_width, screen_height, 1, 2 );
				}
			}
			// Party stats are centered around x 380 with 230-pixel columns. For 3 players scr1 =
			// 150, and the columns sit at 150, 380 and 610.
			scr1 = 380 - 115 * ( player_num_get( app ) - 1 );
			ply_stat_one_draw_sub( app, scr1, 6, 7 );
			// Stat previews are drawn per player for items below id 300 that have any of the bits
			// 0x0107 in data column 0.
			if( app.mnuMax > 0 && app.shop_item_list[ app.menu_csr ] < 300 && app.menu_pos_spd_x == 0 ){
				if( ( item_dat_tbl[ app.shop_item_list[ app.menu_csr ] ][ 0 ] & 0x0107 ) != 0 ){
					for( c = 0; c < app.player_max; c++ ){
						j = 0;
						// The mode passed to the preview depends on the id: 240 and up gives 2,
						// 180 to 239 gives 1, and a sell list of type 0 gives 150 plus the held
						// index. Everything else gives 0.
						if( app.shop_item_list[ app.menu_csr ] >= 240 ){
							j = 2;
						}else if( app.shop_item_list[ app.menu_csr ] >= 180 ){
							j = 1;
						}else if( app.shop_mode == 1 && app.shop_sell_type == 0 ){
							j = 150 + app.have_item_list[ app.menu_csr ];
						}
						soubi_para_draw( app, app.scr_hensu[ 269 + c ], app.shop_item_list[ app.menu_csr ], scr1 + c * 230, 6, j );
					}
				}
			}

			rt |= 4096;
		}
    
		if( ( flg & SYS_KEY_BUTTON_OFF ) != 0 ){//立ち絵表示
			int v;
			
			// Portraits are drawn from slot 2 down to slot 0, so slot 0 ends up on top. Slots with
			// bupNum 0 are skipped.
			for ( c = 2; c >= 0; c-- )
			{
				k = 			100;

				if( app.bupNum[c] != 0)
				{//枚数0のときは表示を行わない
					v = 0;
					scr1 = app.bupPosX[ c ];
					scr2 = app.bupPosY[ c ];

					// An image number of 9 or more draws fixed image 4 at the slot position, with
					// none of the shifting, flipping or expression data.
					if( app.bupImg[c] >= 9 ){
						_drawImageNum( app, 4, scr1, scr2);
					}else{
						// Slot 2 shifts right and slot 1 shifts left by screen_ofx. Slot 1 is also
						// drawn mirrored.
						if( c == 2 )
						{
							scr1 = scr1 + screen_ofx;
						}
						else if( c == 1 )
						{
							scr1 = scr1 - screen_ofx;
						}

						if( c == 1 )
						{
							shared_data.sprite_hanten_flg = 1;//画像反転
						}

						// The active slot is drawn at 100 and the other slots at KEY_DIR_ANA_ALL.
						if( app.bup_active_pos == c )
						{
							k = 100;
						}else{
							k = KEY_DIR_ANA_ALL;
						}
						msg_bup_draw( 
							app,
							( scr1 ),
							scr2,
							app.bupChr[ c ],		//キャラクター
							app.bupNum[ c ] + v,	//表情差分
							app.face_type[ c ],		//目元
							app.mouth_type[ c ],	//口元
							app.tere_type[ c ],		//照れ表現
							app.bupCnt[ c ],		//アニメフレーム現在位置
							k
						);

						// The mirror flag is cleared after each portrait so it does not affect
						// later sprites.
						shared_data.sprite_hanten_flg = 0;//画像反転解除
					}
				}
			}
		}
        
		// The message window draws when bit 8 survived the earlier blocks or when the script
		// forces it. Text box mode uses a fixed window in place of the bottom message window.
		if( ( ( flg & 8 ) != 0 ) || app.scr_msg_win_put_flg != 0 ){
			if( app.scr_tbox_msg_flg != 0 ){
				window_draw( app, 80, 160, 800, 242, 8, 5, 100 );
			}else{
				msg_window_draw( app, 0 - screen_ofx, 480 + screen_ofy, 0 );
			}
			rt |= 8;
		}

		if( ( flg & SYS_KEY_BUTTON_MOVE_END ) != 0 ){
			scr_msg_draw( app );
			// cptDrw is merged after the message text is drawn. Its bits can therefore turn on the
			// name and full-screen blocks below, but not any block above.
			flg |= app.cptDrw;
			rt |= SYS_KEY_BUTTON_MOVE_END;
		}

		if( ( flg & SYS_KEY_BUTTON_MOVE_END ) != 0 ){
			scr_name_draw( app );
			rt |= SYS_KEY_BUTTON_MOVE_END;
		}
		
		if( ( ( flg & 0x00008000 ) != 0 ) )
		{//全画面メッセージウィンドウ
			// The full-screen window draws four lines of any_str, one font height apart, starting
			// at y 186.
			for( c = 0; c < 4; c++ )
			{ 
				_code_drawString( app, app.any_str[c], 0, 0xFFFF, USER_KEY_BUTTON_MAX, 186 + c * app.fontHeight, 0, 0xFFFF);
			}

			// The bobbing prompt icon appears when no effect is running, or when bit 0x80 of
			// efe_draw_flg is set.
			if( app.efe_draw_flg == 0 || (app.efe_draw_flg & 0x0000000000000080) != 0 ){
				draw_ptn( app, 281, 894 + screen_ofx, 480 + screen_ofy + 104 + app.sysTim / 4 % 5 );
			}
			rt |= 0x00008000;
		}
		// The mini map wait drops by one on every call until it reaches zero, whatever layers are
		// drawn.
		if( app.mini_map_wait > 0 ){
			app.mini_map_wait--;
		}

		// Bits set in clrDrw by callees are reported with the rest, and clrDrw is cleared so they
		// are not reported twice.
		rt	|=	app.clrDrw;
		app.clrDrw = 0;
		return rt;
	}

}
