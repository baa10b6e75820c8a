/*
 * Finishes an energi customization, then drives the character status screen. custom_end either
 * applies allotted type points and buys the selected shop entries (mode 0), or merges a material
 * energi's types into the target, then re-equips the slot and repairs the item list paging.
 * menu_stat_init registers menu_stat_ctrl, menu_stat_draw and menu_stat_ret with add_menu, so it
 * must run first: it sets show_chr, the bust image, the cursors and the page-scroll state that the
 * other three read each frame. All of them share their state through fields on app, such as
 * show_chr, selSys, selGrp, selOptSta, menu_pos_add_x, menu_flick_jump_idx and genCnt/genFlg.
 * menu_stat_skill_init saves the page and character in selEqu and selOpt, then pushes the skill
 * menu on top.
 */
using System;

public partial class gameSystem {

	/*============================================================================
	@@ カスタムエナジを購入、設定を終了する
	@
	@
	============================================================================*/

	private void custom_end( gameSystem.GameLib app, int mode ) { // app:GameLib
		int  wep,begin;
		int  tmp,j,map;
		int  attr,prc,sta;
		int  rem_btn = 0;
		int  rem_attr = 0;

		// Ids of 150 and up read attr directly from scr_hensu[1694 + id - 150]; lower ids take
		// bits 8–15 of scr_hensu[1700 + id], since >> binds tighter than &. For example, id 152
		// reads index 1696, and id 5 reads (scr_hensu[1705] >> 8) & 0xFF.
		if ( app.have_item_list[app.itemIdx] >= 150 ) {
			attr = app.scr_hensu[ 1694 + app.have_item_list[app.itemIdx]-150];
		} else {
			attr = app.scr_hensu[ 1700 + app.have_item_list[app.itemIdx]] >> 8 &0xFF;
		}
		if (mode == 0 ) {
			//設定するエナジが設定スロットにあった場合、取り除く
			if ( app.have_item_list[app.itemIdx] >= 150 ) {
				// The slot's button and attr are saved before detaching, so that the same energi
				// can be re-equipped with them after its parameters change.
				rem_btn = app.scr_hensu[ 514 + ( app.have_item_list[app.itemIdx]-150)];
				rem_attr = app.scr_hensu[ 1694 + (app.have_item_list[app.itemIdx]-150)];
				item_soubi_sub( app, 0, 0x270f, app.have_item_list[app.itemIdx] - 150, -1, 0, 1);			//取り外し
			}

			//カスタム合計ＬＶが999なら、それ以降のカスタムポイントは強制０にする
			if ( ( app.custom_base_lv + app.custom_add_lv ) >= 999 ) {
				app.custom_base_exp = 0;
				app.custom_add_exp = 0;
				app.custom_sub_exp = 0;
			}

			// Parameter 1 gets the summed level and parameter 0 gets the point total; for example,
			// base 10 + add 5 − sub 3 stores 12.
			set_wep_param( app, attr, 1, app.custom_base_lv + app.custom_add_lv);

			//ポイントは「基礎ポイント＋加算ポイント−減算ポイント」で計算する
			set_wep_param( app, attr, 0, app.custom_base_exp + app.custom_add_exp - app.custom_sub_exp );

			//設定エナジのカスタム情報を保存
			if ( app.scr_hensu[1078] < (app.custom_base_lv + app.custom_add_lv) ) {
				app.scr_hensu[1078] = ( short )(app.custom_base_lv + app.custom_add_lv);
				trophy_data_chk( app, 1078 );
			}

			//割り振りポイントを各タイプに追加する
			for (  j = 0;  j < 4; j++ )  {
				tmp = get_wep_param( app, attr, 2+j);
				map = get_wep_param( app, attr, 10+j);
				prc = 100;
				if ( map == KEY_DIR_8) {
					prc = 25;
				}
				if ( app.slot_param_lv[j] > 0 && tmp < prc ) {
					if ( (tmp + app.slot_param_lv[j] ) > prc ) {
						wep = prc - tmp;
					} else {
						wep = app.slot_param_lv[j];
					}
					set_wep_param( app, attr, 2+j, tmp + wep);
				}
			}

			//戻る時は設定エナジで設定する
			if ( app.have_item_list[app.itemIdx] >= 150 ) {
				// This packs the low byte of the saved attr, shifted left by KEY_DIR_2, OR'd with
				// the low 16 bits of the saved button. << binds tighter than &, and & tighter than
				// |.
				rem_attr = (rem_attr & 0xFF ) <<KEY_DIR_2 | rem_btn & 0xFFFF;
				item_soubi_sub( app, 0, rem_attr, app.scr_hensu[ 269 + app.show_chr], -1, 0, 1);
			}

			//設定完了なら購入してＤＢにセットする
			//購入しているかどうか
			begin = 0;
			sta = 0;
			// Each shop entry with a nonzero buy count is counted in sta. Ids under 150 are
			// deleted one by one with mode 0, while an id of 150 or more is only remembered in
			// begin, so if several are bought the last one wins.
			for ( j = 0;  j < app.mnuMax; j++)  {
				if ( app.shop_buy_num_list[j] != 0 ) {
					if ( app.shop_item_list[j] < 150 ) {
						del_have_wep_item_list( app, app.shop_item_list[j], 0);
					} else {
						begin = app.shop_item_list[j];
					}
					sta++;
				}
			}
			if ( begin >= 150 ) {	// から放置する
				item_soubi_sub( app, 0, 0x270f, begin - 150, -1, 0, 2 );
			}
			// This runs after the loop, so all entries marked by the mode-0 deletions are removed
			// in one pass before the weapon list is rebuilt.
			del_have_wep_item_list( app, -1, 1 );	// ゼロにするやつは、ここでまとめて削除する

			app.selEqu = 1;
			app.selOpt = 0;
			wep_list_set( app, app.scr_hensu[ 269 + app.show_chr ]);

			analytics_send_idx( app, 63, sta);
		} else { //合成
			// This is the merge branch. When the cursor entry is the 0x270f marker, the target's
			// type at index slot_param_lv[0] has its map and value zeroed instead of receiving a
			// copy.
			if ( app.shop_item_list[app.menu_csr] == 0x270f) {	// からなら

				//設定するエナジが設定スロットにあった場合、取り除く
				if ( app.have_item_list[app.itemIdx] >= 150 )  {
					rem_btn = app.scr_hensu[ 514 + ( app.have_item_list[app.itemIdx]-150)];
					rem_attr = app.scr_hensu[ 1694 + (app.have_item_list[app.itemIdx]-150)];
					item_soubi_sub( app, 0, 0x270f, app.have_item_list[app.itemIdx] - 150, -1, 0, 1);			//取り外し
				}

				set_wep_param( app, attr, 10 + app.slot_param_lv[0], 0);
				set_wep_param( app, attr, 2 + app.slot_param_lv[0], 0);

				//戻る時は設定エナジで設定する
				if ( app.have_item_list[app.itemIdx] >= 150 ) {
					rem_attr = (rem_attr & 0xFF ) <<KEY_DIR_2 | rem_btn & 0xFFFF;
					item_soubi_sub( app, 0, rem_attr, app.scr_hensu[ 269 + app.show_chr], -1, 0, 1);
				}
				//++ 実績「スカ厳禁！」
				item_chk( app, 303, 0);
			} else {	// スカではない
				//設定するエナジが設定スロットにあった場合、取り除く
				if ( app.have_item_list[app.itemIdx] >= 150 ) {
					rem_btn = app.scr_hensu[ 514 + ( app.have_item_list[app.itemIdx]-150)];
					rem_attr = app.scr_hensu[ 1694 + (app.have_item_list[app.itemIdx]-150)];
					item_soubi_sub( app, 0, 0x270f, app.have_item_list[app.itemIdx] - 150, -1, 0, 1);			//取り外し
				}

				// sta is reused here as the material's attr, decoded the same way as attr above.
				if ( app.shop_item_list[app.menu_csr] >= 150 ) {
					sta = app.scr_hensu[ 1694 + (app.shop_item_list[app.menu_csr]-150)];
				}else{
					sta = app.scr_hensu[ 1700 + app.shop_item_list[app.menu_csr] ] >> 8 &0xFF;
				}

				//まずは合成素材全てのタイプＬＶＸＰを移行する
				begin = 0;
				// Each slot with slot_param_lv[j] >= 0 copies the material's map and value at that
				// type index into the target at shop_all_price + begin. begin counts the copies so
				// that the destinations are consecutive. For example, with shop_all_price 1 and
				// slot levels {2, -1, 0, -1}, material type 2 goes to target 1 and material type 0
				// goes to target 2.
				for (  j = 0; j < 4; j++ )  {
					if ( app.slot_param_lv[j] >= 0 ) {
						tmp = get_wep_param( app, sta, 10+app.slot_param_lv[j]);
						set_wep_param( app, attr, 10+app.shop_all_price+begin, tmp);	// 今と同じ品種のエナジタイプにする
						tmp = get_wep_param( app, sta, 2+app.slot_param_lv[j]);
						set_wep_param( app, attr, 2+app.shop_all_price+begin, tmp);	// 今と同じ品種のエナジタイプにする

						begin++;
					}
				}
				//戻る時は設定エナジで設定する
				if ( app.have_item_list[app.itemIdx] >= 150 ) {
					rem_attr = (rem_attr & 0xFF ) <<KEY_DIR_2 | rem_btn & 0xFFFF;
					item_soubi_sub( app, 0, rem_attr, app.scr_hensu[ 269 + app.show_chr], -1, 0, 1);
				}

				//メニューで使ってエナジを消す
				tmp = 0;
				if ( app.shop_item_list[app.menu_csr] < 150 ) {
					del_have_wep_item_list( app, app.shop_item_list[app.menu_csr], 0);
				} else {
					tmp = app.shop_item_list[app.menu_csr];
				}
				if ( tmp >= 150 ) {	// から放置する
					item_soubi_sub( app, 0, 0x270f, tmp - 150, -1, 0, 2 );
				}

				del_have_wep_item_list( app, -1, 1 );	// ゼロにするやつは、ここでまとめて削除する
				wep_list_set( app, app.scr_hensu[ 269 + app.show_chr]);

				analytics_send_idx( app, 64, 1);
			}
		}

		//所持品の数が６以下ならＴｏｐから表示する
		if ( app.have_item_list_max <= 6 ) {
			app.itemIdxSta = 0 ;
		} else	if ( app.itemIdxSta + 6 > app.have_item_list_max ) {
			app.itemIdxSta = ( app.have_item_list_max / 6 ) * 6 ;
			if ( app.itemIdxSta == app.have_item_list_max ) {
				app.itemIdxSta -= 6;
				app.itemIdx--;
			}
		}

		// This clamps the cursor to the last remaining entry; with an empty list, itemIdx is left
		// as it is.
		while (app.have_item_list_max > 0 &&  app.itemIdx >= app.have_item_list_max) {
			app.itemIdx--;
		}
	}

	/*============================================================================
	@@ ステータス表示
	@@ 一つのメニューを作成する形にするが、その初期化
	============================================================================*/

	private void menu_stat_init( gameSystem.GameLib app ) {
		// The screen opens on party member 0, with the system buttons focused (selOptSta 1) and
		// page 0 selected.
		app.sftKeyChg = 3;
		app.sftKeyChg2 = 0;
		app.show_chr_sel = 1;
		app.show_chr = 0;

		int  ctn;
		int  chr = app.scr_hensu[269+app.show_chr];
		app.selGrp = 0;
		app.selSys = 0;
		app.selOpt= 0;
		app.selOptSta = 1;
		// genCnt is set to one second before the current second's last digit, wrapping −1 to 9.
		// For example, at second 30 it is set to 9, and draw first advances the idle frame at
		// second 39.
		app.genCnt = DateTime.Now.Second % 10 - 1;
		if ( app.genCnt < 0 ) {
			app.genCnt += 10;
		}
		app.genFlg = 0;

		sel_ctrl_init( app, 0, app.selSys, 3 );

		//キャンセルで戻る時にコックを消さないようにする
		app.sub_cock_draw_cancel_flg = 1;

		//キャラのステータス画像取得
		menu_stat_img_set( app, chr);

		//タイトル文字
		if ( japan) {
			app.menu_title = "ステータス";
		} else {
			app.menu_title = "Status";
		}

		app.menu_pos_add_x = 0;
		app.menu_pos_spd_x = 0;
		app.menu_flick_jump_idx = -1;
		app.menu_flick_jump_csr = -1;
		page_window_touch_init( app);
		// From now on, the menu system calls these three handlers; menu_stat_ret is the one that
		// pops this menu again.
		add_menu( new gameSystem.Delegate(menu_stat_ctrl) , new gameSystem.Delegate(menu_stat_draw) , new gameSystem.Delegate(menu_stat_ret));
	}

	/*============================================================================
	@@ ステータス表示
	@@ 制御
	============================================================================*/

	private void menu_stat_ctrl( gameSystem.GameLib app ) {
		int  dir,rt;
		int  chr;
		int  zoff,prc;
		int  skipFlg = 0;
		int  zoffsta = 0;

		// All input on this screen is ignored while scr_hensu[305] equals 1.
		if ( app.scr_hensu[ 305] != 1 ) {
			int  fidx;

			//キャラ選択
			fidx = app.show_chr;
			// Touch shortcuts are read only while none of the joyCnt bits in 1225 are held. One
			// mask picks a system button, whose index is offset by 8 into selSys; the other picks
			// a character, whose index is offset by 3.
			if ( ( app.joyCnt & 1225L) == 0 ) {
				if ( ( app.joyTrg & 29360128L) != 0 ) {
					rt = get_sc_key_idx( app.joyTrg & 29360128L) - 8;
					app.selSys = rt;
					sel_ctrl_init( app, 0, app.selSys, 3);
					// skipFlg 1 makes the page-select step below go straight into the skill menu.
					// skipFlg 2 lets the character branch run this frame even though selOptSta was
					// just set to 1.
					skipFlg = 1;	// 選択したもので、強制的にsc_upをしちゃう
					app.selOptSta = 1; // 選択したもので、強制的にのアイコンを選択にしちゃう
				} else if ( ( app.joyTrg & 4063232L) != 0 ) {
					rt = get_sc_key_idx( app.joyTrg & 4063232L) - 3;
					if ( rt != app.show_chr ) {
						app.show_chr = ( sbyte )rt;
						skipFlg = 2;	// chrを選択する物で、焦りのflickタッチ強制終了
					}
					app.selOptSta = 1; // 選択したもので、強制的にのアイコンを選択にしちゃう
				}
			}
			// Character row: bits 128 and 64 move show_chr and wrap over player_max (for example,
			// with 3 players, 0 goes back to 2). Bits 1 and 8 hand focus back to system button 2
			// or 0.
			if (app.selOptSta == 0 || skipFlg == 2) {
				if ((app.joyTrg & 128L) != 0) {
					app.show_chr--;
					if (app.show_chr < 0) {
						app.show_chr += app.player_max;
					}
				} else if ((app.joyTrg & 64L) != 0) {
					app.show_chr++;
					if (app.show_chr >= app.player_max) {
						app.show_chr = 0;
					}
				} else if ((app.joyTrg & 1L) != 0) {
					snd_req_sub( app, KEY_DIR_7, (int)1);		//決定音を鳴らす
                    app.selOptSta = 1;	// 選択したもので、強制的にのアイコンを選択にしちゃう
					app.selSys = 2;
					sel_ctrl_init( app, 0, app.selSys, 3);
				} else if ( ( app.joyTrg & 8L) != 0) {
					snd_req_sub( app, KEY_DIR_7, (int)1);		//決定音を鳴らす
                    app.selOptSta = 1;	// 選択したもので、強制的にのアイコンを選択にしちゃう
					app.selSys = 0;
					sel_ctrl_init( app, 0, app.selSys, 3);
				}

				// After a change of character, the bust image is reloaded and the page scroll
				// state is reset, so no half-finished scroll carries over.
				if (fidx != app.show_chr) {
					snd_req_sub( app, KEY_DIR_7, (int)1);		//決定音を鳴らす
					chr = app.scr_hensu[ 269+app.show_chr];
					app.selOpt = 0;
					menu_stat_img_set( app, chr);
					app.menu_pos_add_x = 0;
					app.menu_pos_spd_x = 0;
					app.menu_flick_jump_idx = -1;
					app.menu_flick_jump_csr = -1;
					page_window_touch_init( app);
				}
			} else {
				// 左右のソレ
				rt = menu_flick_chk( app, app.selGrp, 1);
				if ( rt == 0 ) {
					rt = page_window_touch_ctrl( app, 480, KEY_DIR_4, KEY_DIR_14, KEY_DIR_22, 2, app.selGrp);
					if ( rt > 0) {
						if ( ( rt - 1) != app.selGrp) {
							snd_req_sub( app, KEY_DIR_8, (int)1);		//決定音を鳴らす
							menu_flick_set( app, ( rt- 1), app.selGrp, 1, 0);
						} else {
							page_window_touch_init( app);
						}
					}
				} else if ( rt == 2 ) {
					menu_flick_set( app, 0, app.selGrp, 1, 1);
				} else if ( rt == 3 ) {
					menu_flick_set( app, 1, app.selGrp, 1, 1);
				}

				//ページ選択
				if ( rt == 0 ) {
					if ( ( app.joyTrg & _KEY_DIR_SELECT) != 0 || skipFlg == 1 ) {	// 選択したもので、強制的にでスキルへ行っちゃう
						snd_req_sub( app, KEY_DIR_8, (int)1);		//決定音を鳴らす
						menu_stat_skill_init( app);
					} else {
						// zoffsta keeps the previous button, so moving from 0 to 2 with bit 1, or
						// from 2 to 0 with bit 8, hands focus to the character row instead of
						// wrapping the cursor.
						zoffsta = app.selSys;		// 前回の選択を保存
						app.selSys = sel_ctrl( app);
						if ( zoffsta == 0 && app.selSys == 2  && ( app.joyTrg & 1L) != 0 ) {
							 snd_req_sub( app, KEY_DIR_7, (int)1);		//決定音を鳴らす
							 app.selOptSta = 0;
						} else if ( zoffsta == 2 && app.selSys == 0 && ( app.joyTrg & 8L) != 0 ) {
							 snd_req_sub( app, KEY_DIR_7, (int)1);		//決定音を鳴らす
							 app.selOptSta = 0;
						} else if ( ( app.joyCnt & 128L) != 0 || ( app.joyTrg & _KEY_DIR_SC_UP) != 0) {
							snd_req_sub( app, KEY_DIR_7, (int)1);		//決定音を鳴らす
							if (app.selGrp > 0) {
								app.menu_pos_add_x = 0;
								app.menu_pos_spd_x = 1;
							} else {
								menu_flick_set( app, 1, app.selGrp, 1, 1);
							}
						} else if ( ( app.joyCnt & 64L) != 0 || ( app.joyTrg & _KEY_DIR_SC_DN) != 0) {
							snd_req_sub( app, KEY_DIR_7, (int)1);		//決定音を鳴らす
							if (app.selGrp < 1) {
								app.menu_pos_add_x = 0;
								app.menu_pos_spd_x = -1;
							} else {
								menu_flick_set( app, 0, app.selGrp, 1, 1);
							}
						}
					}
				}

				// menu_flick_ctrl updates selGrp through ref. When it reports a change while a
				// jump target is pending, selGrp takes that target and the pending index is
				// cleared.
				rt = menu_flick_ctrl( app, ref app.selGrp, 1);
				if ( ( rt != 0)  && ( app.menu_flick_jump_idx >= 0) ) {
					app.selGrp = app.menu_flick_jump_idx;
					app.menu_flick_jump_idx = -1;
				}
			}
		}
	}

	/*============================================================================
	@@ ステータス表示
	@@ 表示
	============================================================================*/

	private void menu_stat_draw( gameSystem.GameLib app ) {
		// type_idx is indexed by the character id to size the bust, so only ids 0 to 3 have an
		// entry.
		int []	type_idx = {696,790,791,838};
		int	i,j,chr,w,h,ix,iy,map;
		int	zoff = 60;
		int	ptn;
		int	p;
		int	ox2,px,vdx, rl;
		int	movCsr = 1,frm,disRl;
		int	xdis = 1,pw;
		int	basex = 456,basey = 100;
		int	bupoffx = 0,bupoffy = 0;
		//三つ
		int	[][]idxtbl = {new int [] {474,562,936},new int [] {490,570,944},new int [] {498,586,960},new int [] {506,578,952}};
		string	[]type_title_jp = {"ＳＴＲ","ＶＩＴ","ＩＮＴ","ＳＰＤ"};
		string	[]type_title_us = {"STR","VIT","INT","SPD"};

		int [] type_lv = { 896,904,912,920,928 };
		int [] type_exp = { 426,434,442,450,458 };
		int [] cat_col = {0xfffc00,0xff8caf,0x00fff0};
		int	[] csr_sys = {99,100,115};
		chr = app.scr_hensu[ 269+app.show_chr];

		// While a flick jump is pending, the frame is drawn for the jump target with no scroll
		// offset.
		if ( app.menu_flick_jump_idx >= 0 ) {
			page_window_draw( app, 480, KEY_DIR_4, KEY_DIR_14, KEY_DIR_22, 2, app.menu_flick_jump_idx, 0, 960);
		} else {
			page_window_draw( app, 480, KEY_DIR_4, KEY_DIR_14, KEY_DIR_22, 2, app.selGrp, app.menu_pos_add_x, 960);
		}

		// 待機アニメ　ここから
		if ( DateTime.Now.Second % 10 == app.genCnt ) {
			app.genFlg++;
			if ( app.genFlg > 3 ) {
				app.genFlg = 0;
			}
			app.genCnt = DateTime.Now.Second % 10 -1;
			if ( app.genCnt < 0 ) {
				app.genCnt += 10;
			}
		}

		// バスト
		int  chrid = chr;
		if (menu_stat_img_set_flg != 0) {
			__setColor( app, 0xffffff);
			setHutiColor( app, 0 );
			if ( japan ) {
				drawString_sub( app,"Ｎｏｗ Ｌｏａｄｉｎｇ",240,300,9);
			} else {
				drawString_sub( app,"Now loading...",240,300,9);
			}
		} else {
			if ( chrid == 1 ) {
				bupoffx = 10;
			} else {
				bupoffx = 0;
			}
			int bright;
			bright = 0;
			// Character 0 is never drawn bright; the others are when their scr_hensu[KEY_DIR_25 +
			// id - 1] value is 85 or more. Page 1 shows that same value.
			if ( chrid > 0 ) {
				if ( app.scr_hensu[ KEY_DIR_25+chrid-1 ] >= 85 ) {
					bright = 1;
				}
			}
			menu_bup_draw( app, 260+bupoffx-get_ptn_width( app, type_idx[chrid])/2,634-get_ptn_height( app, type_idx[chrid]),chrid,app.genFlg,bright,100);
		}

		//キャラ名
		ix = iy = 0;
		drag_area_set( 0, -screen_ofx, -screen_ofy, screen_width, screen_height, 0, 0, 0, 0, 0, 0, 0, 0);
		setFont( 0, 30);
		__setColor( app, 0xffffff);
		setShadowColor( app, 0);
		drawString_sub( app, get_chr_name( app, chr), 623, 72 - zoff + 10, 9);

		// When a system button is pressed, it is scaled to KEY_ALL_WORK_IDX percent and shifted by
		// half of the lost size to stay centered; for example, a width of 100 at 90% shifts it by
		// 5.
		for ( i = 0;i < 3;i++ ) {
			w = 100;
			basey = 100;
			bupoffx = bupoffy = 0;
			//システムキーカーソル
			if ( i == app.selSys && app.selOptSta != 0 && app.sys_save[ KEY_DIR_17] != 0) {
				w = icade_col_par_get();
			}
			if ( ( app.joy & key_idx_flg_tbl[ KEY_DIR_8 + i] ) != 0 ) {
				basey = KEY_ALL_WORK_IDX;
				int ph;
				pw = get_ptn_width( app, csr_sys[i]);
				ph = get_ptn_height( app, csr_sys[i]);
				bupoffx = ( pw - ( pw * basey/100) )/2;
				bupoffy = ( ph - ( ph * basey/100) )/2;
			}
			draw_ptn_sub2( app, csr_sys[i], 868+bupoffx, 302+i*70+bupoffy,basey,basey,0,100,w,0,0,0,0,0,0);
			sys_key_req( i+KEY_DIR_8, 868, 302+i*70, get_ptn_width( app, csr_sys[i]), get_ptn_height( app, csr_sys[i]), 1, 2);
		}
		//キャラクターセレクトカーソル
		for ( i = 0;i < app.player_max;i++ ) {
			// The icons step by 100 from 605 − (player_max − 1) × KEY_DIR_ANA_ALL, so the row
			// starts further left as the party grows.
			ox2 =(605 - ((app.player_max - 1) * KEY_DIR_ANA_ALL)) + (i * 100);
			w = 0;
			if (i == app.show_chr && app.selOptSta == 0 && app.sys_save[KEY_DIR_17] != 0) {
				w = 2;
			}
			draw_ptn( app, 324, ox2, 540);
			menu_bup_draw_sub( app, ox2, 540 , app.scr_hensu[269 + i], 0, 0, w, 0,-1);
			sys_key_req( i + KEY_DIR_3, ox2, 540, 90, 90, 1, 2);
			if (i == app.show_chr) {
				window_draw(app, ox2, 540, 90, 90, 256, 11, 100);
			}
		}

		//スクロール切り替え用
		if ( app.menu_pos_add_x != 0 ) {
			req_flush( 1);
			g2d_req_init(layer_zoom[cam_layer],(float) (450+screen_ofx),(float) (iy-screen_ofy),400,640,200,320);
			clip_enable_flg = false;
			ix -= (450+screen_ofx);
			iy -= (0+screen_ofy);
			xdis = 2;
		}

		// Pass 0 draws the current page at the scroll offset. Pass 1 draws the neighbour: selGrp −
		// 1 shifted left when the offset is positive, otherwise selGrp + 1 shifted right, or the
		// flick target if one is pending.
		for ( int zoom = app.selGrp, disCnt = 0;disCnt < xdis;disCnt++ ) {
			ox2 = ix + app.menu_pos_add_x;
			if ( disCnt != 0 && app.menu_pos_add_x > 0 ) {
				movCsr = -1;
			}
			if ( app.menu_flick_jump_idx >= 0 && disCnt > 0) {
				zoom = app.menu_flick_jump_idx;
			} else {
				zoom += disCnt * movCsr;
			}
			ox2 += ( KEY_ALL_WORK_IDX * ( 8 ) * ( disCnt * movCsr));
			vdx = iy;
			if ( zoom == 0 ) {
				//ステータスPAGE
				draw_ptn_sub( app, 332 + (app.scr_hensu[872 + chr * 3] ), ox2 + 488, vdx + 106 - zoff+10,KEY_DIR_ANA_ALL,KEY_DIR_ANA_ALL,0);
				for (  p = 0; p < 3; p++) {
					draw_ptn_sub( app, job_icon_tbl[p], ox2 + 513 + KEY_DIR_20 + (p * 74), vdx + 106 - zoff+10,KEY_DIR_ANA_ALL,KEY_DIR_ANA_ALL,0);
					// Stored levels are shown plus one, here and for Lv below.
					draw_kazu_str_sub( app,  app.scr_hensu[ type_lv[p] + chr] + 1, 1, ox2 + 564+KEY_DIR_20 + (p * 74), vdx + 111 - zoff+10, 1, 8, 22);
				}

				if ( japan ) {
					drawString_sub(app,"Ｌｖ",ox2 + 488,vdx + 161 - zoff,8);
				} else {
					drawString_sub(app,"Lv",ox2 + 488,vdx + 161 - zoff,8);
				}
				draw_kazu_str_sub( app,  app.scr_hensu[738 + chr] + 1, 1, ox2 + 746, vdx + 161 - zoff, 1, 8, 22);
				if ( japan) {
					drawString_sub(app,"ＥＸＰ",ox2 + 488,vdx + 201 - zoff,8);
				} else {
					drawString_sub(app,"EXP",ox2 + 488,vdx + 201 - zoff,8);
				}
				draw_kazu_str_sub( app,  sint_get2( app, app.scr_hensu, 808 + (chr * 2), 808 + (chr * 2) + 1, 1147+chr), 1, ox2 + 746, vdx + 201 - zoff, 1, 8, 22);
				if ( japan ) {
					drawString_sub(app,"ＨＰ",ox2 + 488,vdx + 241 - zoff,8);
				} else {
					drawString_sub(app,"HP",ox2 + 488,vdx + 241 - zoff,8);
				}
				w = chr_para_get( app, chr, 8);
				//この下の条件の仕事を100%で-の部分は減っているようにみせるためにしている
				h = 16777215;
				if ( (w/5 ) > chr_para_get( app, chr, 6) ) {
					h =16711680;
				}
				__setColor( app, h);

				stat_gage_draw( app, chr_para_get( app, chr, 6), w, ox2 + 657+KEY_DIR_6, vdx + 161 + 105 - zoff, 0);
				draw_kazu_str_sub( app, chr_para_get( app, chr, 6), 1, ox2 + 746, vdx + 241 - zoff, 1, 8, 22);

				__setColor( app, 0xffffff);
				if ( japan) {
					drawString_sub(app,"ＭＰ",ox2 + 488,vdx + 161 + KEY_ALL_WORK_IDX - zoff,8);
				} else {
					drawString_sub(app,"MP",ox2 + 488,vdx + 161 + KEY_ALL_WORK_IDX - zoff,8);
				}
				// The MP gauge maximum is the sum of three per-character values, while the drawn
				// number is scr_hensu[410 + chr].
				w = app.scr_hensu[ 418 + chr] + app.scr_hensu[ 554 + chr] + app.scr_hensu[ 730 + chr];
				h =16777215;
				__setColor( app, h);

				stat_gage_draw( app, app.scr_hensu[ 410 + chr], w, ox2 + 657+KEY_DIR_6, vdx + 161 + 145 - zoff, 1);
				draw_kazu_str_sub( app, app.scr_hensu[ 410 + chr], 1, ox2 + 746, vdx + 161 + KEY_ALL_WORK_IDX - zoff, 1, 8, 22);

				__setColor( app, 0xffffff);
				if ( japan) {
					drawString_sub(app,"ＢＰ",ox2 + 488,vdx + 161 + 160 - zoff,8);
				} else {
					drawString_sub(app,"BP",ox2 + 488,vdx + 161 + 160 - zoff,8);
				}

				w = app.scr_hensu[ 792 + chr];
				h =16777215;
				__setColor( app, h);

				stat_gage_draw( app, app.scr_hensu[ 800 + chr], w, ox2 + 657+KEY_DIR_6, vdx + 161 + 185 - zoff, 3);
				draw_kazu_str_sub( app, app.scr_hensu[ 800 + chr], 1, ox2 + 746, vdx + 161 + 160 - zoff, 1, 8, 22);


				__setColor( app, 0xffffff);
				for (  p = 0; p < 4; p++) {
					if ( japan) {
						drawString_sub(app,type_title_jp[p],ox2 + 488,vdx + 161 + 200 + (p * KEY_DIR_26) - zoff,8);
					} else {
						drawString_sub(app,type_title_us[p],ox2 + 488,vdx + 161 + 200 + (p * KEY_DIR_26) - zoff,8);
					}
					w = app.scr_hensu[ idxtbl[p][0] + chr] + app.scr_hensu[ idxtbl[p][1] + chr] + app.scr_hensu[ idxtbl[p][2] + chr];
					// Each summed stat is clamped to 9999 for display.
					if ( w > 9999 ) {
						w = 9999;
					}
					draw_kazu_str_sub( app, w, 1, ox2 + 746, vdx + 161 + 200 + (p * KEY_DIR_26) - zoff, 1, 8, 22);
			    }

				if ( japan) {
					drawString_sub(app,"ＡＴＫ",ox2 + 488,vdx + 161 + 360 - zoff,8);
				} else {
					drawString_sub(app,"ATK",ox2 + 488,vdx + 161 + 360 - zoff,8);
				}

				w = get_equ_wep_atk( app, chr, 0);
				draw_kazu_str_sub( app, w, 1, ox2 + 746, vdx + 161 + 360 - zoff, 1, 8, 22);

				if ( japan) {
					drawString_sub(app,"ＤＥＦ",ox2 + 488,vdx + 161 + 400 - zoff,8);
				} else {
					drawString_sub(app,"DEF",ox2 + 488,vdx + 161 + 400 - zoff,8);
				}
				w = app.scr_hensu[ 490 + chr] + app.scr_hensu[ 570 + chr] + app.scr_hensu[ 944 + chr];
				// Values of 180 and up index amr_def_tbl from 180, and that entry is added to the
				// summed DEF.
				if ( app.scr_hensu[ 522 + chr] >= 180 ) {
					w += amr_def_tbl[ app.scr_hensu[ 522 + chr] - 180];
				}

				draw_kazu_str_sub( app, w, 1, ox2 + 746, vdx + 161 + 400 - zoff, 1, 8, 22);

			} else if ( zoom == 1 ) {
				//個人データPAGE
				int oriDx = setFont(0, 999);
				if ( ! japan ) {
					setFont(0, oriDx-2);
				}
				if ( chr != 0 ) {
					// The trust value is clamped to 100 and written back to scr_hensu, so drawing
					// this page can change stored state.
					if ( app.scr_hensu[ KEY_DIR_25 + chr - 1] > 100 ) {
						app.scr_hensu[ KEY_DIR_25 + chr - 1] = 100;
					}
					if ( japan ) {
						drawString_sub(app,"◆信頼度",ox2 + 488, vdx + 116 - zoff+10,8);
						draw_ptn(app,260,ox2 + 532,vdx + 156 - zoff+10);
						draw_ptn(app,261,ox2 + 532 + 186, vdx + 156 - zoff+10);
						stat_gage_draw( app, app.scr_hensu[ KEY_DIR_25 + chr - 1], 100, ox2 + 576,vdx + 163 - zoff+10, 4);
						draw_kazu_str_sub( app, app.scr_hensu[ KEY_DIR_25 + chr - 1], 1, ox2 + 532 + 186 + 80, vdx + 156 - zoff+10 + 6, 1, 8, 22);
					} else {
						drawString_sub(app,"◆Trust Level: ",ox2 + 488, vdx + 116 - zoff+10 + 1,8);
						draw_ptn(app,260,ox2 + 532,vdx + 156 - zoff+10);
						draw_ptn(app,261,ox2 + 532 + 186, vdx + 156 - zoff+10);
						stat_gage_draw( app, app.scr_hensu[ KEY_DIR_25 + chr - 1], 100, ox2 + 576,vdx + 163 - zoff+10, 4);
						draw_kazu_str_sub( app, app.scr_hensu[ KEY_DIR_25 + chr - 1], 1, ox2 + 532 + 186 + 80, vdx + 156 - zoff+10 + 6, 1, 8, 22);
					}
				}
				if ( japan ) {
					drawString_sub(app,"身長",ox2 + 538, vdx + 211 - zoff+10,8);
				} else {
					drawString_sub(app,"Height: ",ox2 + 538, vdx + 211 - zoff+10 + 1,8);
				}

				if ( japan ) {
					drawString_sub(app, personal_data[chr,3]+"ｃｍ",ox2 + 657, vdx + 211 - zoff+10,8);
				} else {
					drawString_sub(app, e_personal_data[chr,3]+"ｃｍ",ox2 + 657, vdx + 211 - zoff+10 + 1,8);
				}

				if ( japan ) {
					drawString_sub(app,"体重",ox2 + 538, vdx + 211 + KEY_DIR_26 - zoff+10,8);
				}else {
					drawString_sub(app,"Weight: ",ox2 + 538, vdx + 211 + KEY_DIR_26 - zoff+10 + 1,8);
				}

				if ( japan ) {
					drawString_sub(app, personal_data[chr,4],ox2 + 657, vdx + 211 + KEY_DIR_26 - zoff+10,8);
				} else {
					drawString_sub(app, e_personal_data[chr,4],ox2 + 657, vdx + 211 + KEY_DIR_26 - zoff+10 + 1,8);
				}

				if ( japan ) {
					for (  int pnt = 0; pnt < 3; pnt++) {
						__setColor( app, cat_col[pnt]);
						drawString_sub(app, personal_data_idx[pnt], ox2 + 488, vdx + 343 + (pnt * 88) - zoff,8);
						__setColor( app, 0xffffff);
						drawString_sub(app, personal_data[chr,pnt], ox2 + 488, vdx + 343 + ( KEY_DIR_30 ) + (pnt * 88) - zoff,8);
					}
				} else {
					for (  int pnt = 0; pnt < 3; pnt++) {
						__setColor( app, cat_col[pnt]);
						drawString_sub(app,e_personal_data_idx[pnt],ox2 + 488, vdx + 343 + (pnt * 88) - zoff + 1,8);
						__setColor( app, 0xffffff);
						drawString_sub(app, e_personal_data[chr,pnt],ox2 + 488, vdx + 343 + (KEY_DIR_30) + (pnt * 88) - zoff + 1,8);
					}
				}
				if ( ! japan ) {
					setFont(0, oriDx);
				}
			}
		}

		setFont( 0, KEY_DIR_10);
		// This ends the scroll transform begun above and turns clipping back on before the arrows
		// are drawn.
		if ( app.menu_pos_add_x != 0 ) {
			req_flush( 1);
			g2d_req_init(layer_zoom[cam_layer]);
			clip_enable_flg = true;
		}

		//カーソルの動くヤツ
		if ( app.selOptSta != 0 ) {
			// The arrows bob by (sysTim / 4) % 4 pixels and are only drawn and registered as touch
			// keys while the system buttons have focus.
			draw_ptn_sub2( app, 328, 10-(app.sysTim/ 4) % 4, 250, 100, 100, 0, 70, 100,0,0,0,0,0,0);
			sys_key_req( KEY_DIR_SC_UP, 10, 245, KEY_DIR_ANA_ALL, KEY_DIR_ANA_ALL, 1, 2);
			draw_ptn_sub2( app, 329, 900+(app.sysTim/ 4) % 4, 250, 100, 100, 0, 70, 100,0,0,0,0,0,0);
			sys_key_req( KEY_DIR_SC_DN, 895, 245, KEY_DIR_ANA_ALL, KEY_DIR_ANA_ALL, 1, 2);
		}

}

	/*============================================================================
	@@ 個人ステータス表示
	@@ 終了
	============================================================================*/

	private void menu_stat_ret( gameSystem.GameLib app ) {
		// Restores the parent menu's cursor, frees image slot 4 that held the bust, clears the
		// flags this screen set, and pops the menu with kill_menu.
		app.sftKeyChg2 = 0;
		app.selOpt = 0;
		app.show_chr_sel = 0;
		sel_ctrl_sub_init( app, 2, app.selMnu, KEY_DIR_SC_UP, 4, 1);

		//キャラのステータス画像削除
		image_delete( app, 4);

		app.sub_cock_draw_cancel_flg = 0;
		app.genFlg = 0;

		if ( japan ) {
			app.menu_title = "MENU";
		} else {
			app.menu_title = "Menu";
		}
		kill_menu();
	}

	/*============================================================================
	@@ スキル（エナジ）表示
	@@ 一つのメニューを作成する形にするが、その初期化
	============================================================================*/

	private void menu_stat_skill_init( gameSystem.GameLib app ) {
		// The current page goes to selEqu and the character to selOpt before selGrp is reset, so
		// they can be read back later.
		int  chr = app.scr_hensu[ 269+app.show_chr];

		app.itemIdx = 0;
		app.itemIdxSta = 0;
		app.have_item_list_max = 0;
		app.selUse = 0;
		app.selPos = 1;
		app.selEqu = app.selGrp;
		app.selGrp = 0;
		app.selOpt = app.show_chr;

		//タイトル文字
		if ( japan) {
			app.menu_title = "エナジ";
		} else {
			app.menu_title = "Energi";
		}

		app.menu_pos_add_x = 0;
		app.menu_pos_spd_x = 0;
		app.menu_flick_jump_idx = -1;
		page_window_touch_init( app);

		//初めは自動選択する
		app.selPos = 0;
		// The selected system button picks the skill list: 0 also sets up the attribute display
		// and a cursor (selPos 2), while 1 and 2 pass 3 or 7. selPos becomes 1 whenever the list
		// built holds any energi.
		if ( app.selSys == 0 ) {
			//属性呼吸線の表示
			use_zoku_set( app, chr, 1);

			//スキルの情報配列に登録する
			use_skill_list_set( app, 1, chr, 2);

			//スキルの選択カーソル
			sel_ctrl_init( app, 1, app.selGrp, 3);
			app.selPos = 2;
		} else if ( app.selSys == 1 ) {
			//スキルの情報配列に登録する
			use_skill_list_set( app, 0, chr, 3);
		} else {
			use_skill_list_set( app, 0, chr, 7);
		}

		//エナジを持っているかどうか
		if ( app.have_item_list_max > 0 ) {
			app.selPos = 1;
		}

		// This pushes the skill menu above the status menu rather than replacing it.
		add_menu( new gameSystem.Delegate(menu_stat_skill_ctrl), new gameSystem.Delegate(menu_stat_skill_draw), new gameSystem.Delegate(menu_stat_skill_ret));
	}

}
