/*
 * Draws one frame of the ADP shop menu from state that other code sets on `app`, and changes none
 * of the menu state itself. It draws a full-screen window first. When `title_jump` is 0 it may
 * then add a header strip and the ADP balance, and it stops early in the states listed at the
 * return below. The body is chosen by `selSys`: 0 is the top menu, or a one-time notice before it,
 * and 1 is a submenu keyed by `selGrp` and stepped by `selItm`. Every caption is drawn in Japanese
 * or English depending on `japan`. Key codes, some with screen rectangles, are also passed to
 * `sys_key_req` and `draw_win_cur_area`.
 */
using UnityEngine;
using UnityEngine.UI;


public partial class gameSystem : MonoBehaviour {
	//=============================================================================
	//	追加課金メニュー描画
	//=============================================================================
	private void kakin_menu_draw(GameLib app, int flg)
	{
		int x;
		// Scratch values reused across branches. `j` is a loop counter and also a window flag
		// word. `l` and `m` hold the cursor style and the flag word for each box, with 0x8 as the
		// base and 0x4000 added on the highlighted box. On the lottery table page `m` and `x`
		// become horizontal offsets instead, and `o` and `k` become indices.
		int i, j, k, l, m, o;
		int base_y = 0;
		int add_y = 0;
		string	buf;
		int y, n, w, col, page;
		// Only used by the lottery table page. `z` is the number of pages drawn, which rises to 2
		// while that page is being dragged. `dir` is the side, +1 or -1, on which the second page
		// sits.
		int dir = 1;
		int z = 1;
		// Top-menu row labels indexed by row number. Rows 2 and 3 are always replaced by fixed
		// strings in the row loop, so only entries 0, 1 and 4 reach the screen.
		string[]	menu_label_tbl ={
			"アイテムを購入する",
			"たるもふ危機一髪にチャレンジ！",
			"ポイントを購入する",
			"ポイント情報の更新",
			"レビューを投稿する",
		};
		string[]	e_menu_label_tbl ={
			"Buy item",
			"Play Barrel Busters",
			"Buy points",
			"Update point data",
			"Submit review",
		};
		// Help text for the top menu, three lines per row read as `selGrp*3+0..2`. The 15 entries
		// cover rows 0 to 4; for example, row 3 reads entries 9, 10 and 11.
		string[]	kakin_help_tbl ={
			"ＡＤＰ（アスディバインディオスポイント）を",
			"使用してアイテムを購入します。",
			"セーブすると情報が保存されます。",
			"たるもふチケットやＡＤＰを使用して",
			"便利な武器を手に入れることができます。",
			"",
			"データ保存後、購入画面へ移行します。",
			"ポイントの購入は有料コンテンツです。",
			"",
			"データ保存後､情報取得の通信を実行します。",
			"未反映分のポイントをアプリへ反映させます。",
			"",
			"Google Playにアクセスします。",
			"",
			"",
		};
		string[]	e_kakin_help_tbl ={
			"Use ADP (Asdivine Dios Points) to purchase an item.",
			"Saving now will save the current game data. ",
			"",
			"The party can obtain various weapons through the use of",
			"Buster Tickets or ADP.",
			"",
			"Once finished, you will be transferred to the purchase screen.",
			"Point purchases are paid download content.",
			"",
			"An information acquisition will occur once saved.",
			"ADP purchased on the site will be listed here.",
			"",
			"Accesses Google Play.",
			"",
			"",
		};
		// Box labels for the review submenu (`selGrp` 5), shown in table order, unlike the
		// reversed `ask_str` boxes.
		string[]	review_menu_tbl ={
			"レビューを書く",
			"戻る",
		};
		string[]	e_review_menu_tbl ={
			"Write a review",
			"Return",
		};

		// 追加課金システム
		if( (flg&0x1000)!=0 ) return;

		// Reached only when bit 0x1000 of `flg` is clear. The backdrop goes first so that every
		// later call in this method draws over it.
		window_draw( app , 0 , 0 , 960 , 640 , (int)(e_garally.ga_gage_0 + 29), 11 , 100 );
		// The header, the balance and the early return apply only when `title_jump` is 0.
		// Otherwise control goes straight to the body below.
		if( app.title_jump==0 ){
			if( app.selSys==0 && app.sys_save[47]!=0 ){
				// The header window is drawn only on the top menu after its notice has been passed
				// (sys_save[47] nonzero). Of the shop states, only the top level (kakin_shop_flg 0
				// with mnuFlg 0) and the lottery before a kind is chosen (kakin_shop_flg 1 with
				// kakin_gatya_flg 0) get it.
				if( (app.kakin_shop_flg==0 && app.mnuFlg==0) || (app.kakin_shop_flg==1 && app.kakin_gatya_flg==0) ){
					window_draw( app , 6 , 8 , 948 , 120-18 , 4 , 1 , 100 );
				}
			}
			// The balance line is skipped entirely whenever `scr_hensu[277]` equals 9.
			if( app.scr_hensu[277]!=9 ){
				// The balance is shown on the shop top level (`kakin_shop_flg` 0, `mnuFlg` 0) and
				// on lottery screens (`kakin_shop_flg` 1). On lottery screens it shows before a
				// kind is chosen, or in group 1 outside info pages 3 and 4 when `selSys` is
				// nonzero.
				if( (app.kakin_shop_flg==1 && (app.kakin_gatya_flg==0 || (app.selGrp==1 && app.selItm!=4 && app.selItm!=3 && app.selSys!=0)))
				 || (app.kakin_shop_flg==0 && app.mnuFlg==0) )
				{
					__setColor( app , 0xFFBA00 );
					setShadowColor( app , 0 );
					if( japan ){
						drawString_sub( app , "所持ＡＤＰ" , 480+86 , 579+18 , 8 );
					}
					else{
						drawString_sub( app , "ADP " , 480+86 , 579+18 , 8 );
					}
					__setColor( app , 0xFFFFFF );
					// The amount drawn is slot 0 of `kakin_hensu`, read through `sint_get`. The
					// same value decides the 13000 limit checks on the top menu.
					draw_kazu_str_sub( app , sint_get( app , app.kakin_hensu , 0 ) , 1 , 480+290 , 579+18 , 1 , 8 , 18 );
					__setColor( app , 0xFFBA00 );
					if( japan ){
						drawString_sub( app , "ＡＤＰ" , 480+311 , 579+18 , 8, 3 );
					}
					else{
						// The English build has no unit suffix, so an empty string is drawn in the
						// suffix position.
						drawString_sub( app , "" , 480+311 , 579+18 , 8, 3 );
					}
				}
			}
			// In these states this method draws only the backdrop, header and balance above. The
			// states are an open submenu under shop flag 0, shop flags 2 and 3, and lottery group
			// item 0 once a kind flag is set. For example, with `kakin_shop_flg` 0, `mnuFlg` 0,
			// `selSys` 0 and `sys_save[47]` 1, nothing returns here and the menu rows follow.
			if( (app.kakin_shop_flg==0 && app.mnuFlg!=0) || app.kakin_shop_flg==2 || app.kakin_shop_flg==3 || ( app.selGrp==1 && app.selItm==0 && app.kakin_gatya_flg>0 ) ){
				return;
			}
		}
		// selSys 0 is the top menu. Until sys_save[47] becomes nonzero, a notice with a single OK
		// box is shown in place of the menu rows.
		if( app.selSys==0 ){
			if( app.sys_save[47]==0 ){
				__setColor( app , 0xFFFFFF );
				setShadowColor( app , 0 );
				if( japan ){
					drawString_sub( app , "ここでは、ゲームをより楽しんでいただくためのアイテムを入手できます。" , 480 , 24+82 , 9 );
					buf = string.Format("アイテム入手には「{0}」を消費します。" , "ADP");
					drawString_sub( app , buf , 480 , 32+100 , 9 );
					buf = string.Format("「{0}」はゲーム内で入手されるほか、追加でご購入いただくこともできます。" , "ADP");
					drawString_sub( app , buf , 480 , 40+118 , 9 );
					__setColor( app , 0xFF0000 );
					drawString_sub( app , "【ご注意】" , 480 , 52+158 , 9 );
					__setColor( app , 0xFFFFFF );
					buf = string.Format("{0}ご購入時には通信が発生しますが、通信トラブルなどの原因により、" , "ADP");
					drawString_sub( app , buf , 480 , 64+198 , 9 );
					buf = string.Format("まれに{0}の購入が失敗することがあります。" , "ADP");
					drawString_sub( app , buf , 480 , 72+216 , 9 );
					drawString_sub( app , "この場合はお手数ですが、タイトル画面の「攻略／お問い合わせ」などから" , 480 , 80+234 , 9 );
					drawString_sub( app , "KEMCOユーザサポートにご連絡下さい。トラブル解決のご案内を致します。" , 480 , 88+252 , 9 );
					// The notice has only one choice, so its OK box is always drawn in the
					// highlighted style (0x4008, which is 0x8 with 0x4000 set) with cursor style
					// 4.
					draw_win_cur_area( app , 138 , 420 , 684 , 80 , 0x4008 , 4 , 100 , 14 );
					__setColor( app , 0xFFFF00 );
					drawString_sub( app , "ＯＫ" , 480 , 432+14+2 , 9 );
				}
				else{
					drawString_sub( app , "Items may be acquired here for further enjoyment of" , 480 , 24+82 , 9 );
					buf = string.Format("the game. Each cost a certain number of {0}." , "ADP");
					drawString_sub( app , buf , 480 , 32+100 , 9 );
					buf = string.Format("{0} may be obtained in-game or through transactions." , "ADP");
					drawString_sub( app , buf , 480 , 40+118 , 9 );
					__setColor( app , 0xFF0000 );
					drawString_sub( app , "【Caution:】" , 480 , 52+158 , 9 );
					__setColor( app , 0xFFFFFF );
					buf = string.Format("When purchasing {0}, a transmission will occur. In the" , "ADP");
					drawString_sub( app , buf , 480 , 64+198 , 9 );
					buf = string.Format("event of poor reception, this process may fail." , "ADP");
					drawString_sub( app , buf , 480 , 72+216 , 9 );
					drawString_sub( app , "If this occurs, please contact Priritec's support team using the" , 480 , 80+234 , 9 );
					drawString_sub( app , "”Help/Contact” button on the title screen to resolve the issue." , 480 , 88+252 , 9 );
					draw_win_cur_area( app , 138 , 420 , 684 , 80 , 0x4008 , 4 , 100 , 14 );
					__setColor( app , 0xFFFF00 );
					drawString_sub( app , "OK" , 480 , 432+14+2 , 9 );
				}
			}
			else{
				// Rows start at y 135 and are spaced 89 px apart, or 90 px when there are five
				// rows. For example, with `selMax` 5, row 4 sits at 135 + 4*90 = 495; with four
				// rows, row 3 sits at 135 + 3*89 = 402.
				base_y = 134+1;
				add_y = 90-1;
				// `selMax` sets how many rows are drawn. The label tables hold five entries, so
				// they cover counts up to five.
				j = app.selMax;
				if( j == 5 ) add_y = 90;
				for( i=0 ; i<j ; ++i ){
					y = base_y + i * add_y;
					m = 0x8;
					l = 0;
					__setColor( app , 0xFFFFFF );
					x = 100;
					setShadowColor( app , 0 );
					// Only the row equal to `selGrp` gets yellow text, the 0x4000 flag and cursor
					// style 4.
					if( i == app.selGrp ){
						m |= 0x4000;
						__setColor( app , 0xFFFF00 );
						l = 4;
					}
					// Row 2 is greyed once the balance is 13000 or more, and row 1 while
					// `scr_hensu[256]` is below 31. A greyed row keeps its highlight bit but
					// passes 42 instead of 100. The lottery kind list uses the same values for its
					// locked kinds.
					if( (i==2 && sint_get( app , app.kakin_hensu , 0 )>=13000) ||
						 ( i==1 && app.scr_hensu[256]<31 ) ){
						__setColor( app , 0x949494 );
						m = 0x8 | (m&0x4000);
						x = 42;
					}
					// The last argument is `14+i` (row 2 passes 16) only while `dialogFlg` is 0.
					// While a dialog is open, every row passes 0.
					draw_win_cur_area( app , 138 , y , 684 , 80 , (int)m , l , x , app.dialogFlg==0?14+i:0 );
					if( japan ){
						buf = menu_label_tbl[i];
						// The fixed strings for rows 2 and 3 override the table entries just read.
						switch( i ){
						case 2:
							buf = "広告の消去、ポイントを購入する";
							break;
						case 3:
							buf = "「広告消去」購入の復元/ポイント情報の更新";
							break;
						}
					}
					else{
						buf = e_menu_label_tbl[i];
						switch( i ){
						case 2:
							buf = "Buy the ”Ad Eliminator + ADP” set";
							break;
						case 3:
							buf = "Restore ”Ad Eliminator” purchase/Update point information";
							break;
						}
					}
					drawString_sub( app , buf , 480 , y+14+2 , 9 );
				}
				__setColor( app , 0xFFFFFF );
				setShadowColor( app , 0 );
				// When the ADP row is selected at or above 13000, the over-limit message replaces
				// that row's help text. This matches the greying of the row above.
				if( app.selGrp==2 && sint_get( app , app.kakin_hensu , 0 )>=13000 ){
					if( japan ){
						drawString_sub( app , "ＡＤＰ（アスディバインディオスポイント）の" , 480 , 19+2 , 9 );
						drawString_sub( app , "所持制限を超えています。ポイントを消費した後、" , 480 , 37+2 , 9 );
						drawString_sub( app , "新たにポイントをご購入ください。" , 480 , 79 , 9 );
					}
					else{
						drawString_sub( app , "You have too many ADP (Asdivine Dios Points)!" , 480 , 19+2 , 9 );
						drawString_sub( app , "Please use some before trying to purchase more." , 480 , 37+2 , 9 );
						drawString_sub( app , "" , 480 , 79 , 9 );
					}
				}
				else{
					if( japan ){
						// The first help line is always white. Lines sit at y 21, 39 and 79. For
						// example, `selGrp` 2 reads entries 6, 7 and 8.
						drawString_sub( app , kakin_help_tbl[app.selGrp*3+0] , 480 , 19+2 , 9 );
					}
					else{
						drawString_sub( app , e_kakin_help_tbl[app.selGrp*3+0] , 480 , 19+2 , 9 );
					}
					// From row 2 onward, the second and third help lines are drawn in red.
					if( app.selGrp > 1 ) __setColor( app , 0xFF0000 );
					if( japan ){
						drawString_sub( app , kakin_help_tbl[app.selGrp*3+1] , 480 , 37+2 , 9 );
						drawString_sub( app , kakin_help_tbl[app.selGrp*3+2] , 480 , 79 , 9 );
					}
					else{
						drawString_sub( app , e_kakin_help_tbl[app.selGrp*3+1] , 480 , 37+2 , 9 );
						drawString_sub( app , e_kakin_help_tbl[app.selGrp*3+2] , 480 , 79 , 9 );
					}
				}
			}
		}
		else if( app.selSys==1 ){
			// Submenus use the top-menu row number as `selGrp`, plus 5 for the review page. In
			// group 0, `selItm` steps through the ADP shopping flow: 0 for the notice, 1 for the
			// buy/quit choice, 2 to 4 for nothing extra, 5 for the save prompt and 6 for the
			// cancel message.
			if( app.selGrp==0 ){
				if( app.selItm == 0 ){	// 注意事項表示
					__setColor( app , 0xFFFFFF );
					if( japan ){
						drawStringCenter( "ポイントでの買い物終了後" , 480 , 200 );
						drawStringCenter( "データのセーブが必要となります｡" , 480 , 224 );
					}
					else{
						drawStringCenter( "Point purchases will be confirmed once saved." , 480 , 200 );
						drawStringCenter( "" , 480 , 224 );
					}
					// `j` is reused here as the flag word for a single pre-highlighted box.
					j = 0x4008;
					draw_win_cur_area( app , 138 , 320 , 684 , 80 , j , 4 , 100 , 14 );
					__setColor( app , 0xFFFF00 );
					setShadowColor( app , 0 );
					if( japan ){
						drawString_sub( app , "買い物画面へ進む" , 480 , 320+28 , 9 );
					}
					else{
						drawString_sub( app , "Proceed to purchase screen" , 480 , 320+28 , 9 );
					}
				}
				else if( app.selItm == 1 ){
					// Two choices spaced 90 px apart from y 270, so the boxes sit at 270 and 360.
					// `selAsk` picks the highlighted one.
					string[]	ask_tbl ={
						"アイテム購入",
						"買い物終了",
					};
					string[]	e_ask_tbl ={
						"Buy an item",
						"Quit shopping",
					};
					for( j=0 ; j<2 ; ++j ){
						l = 0;
						m = 0x8;
						__setColor( app , 0xFFFFFF );
						setShadowColor( app , 0 );
						if( app.selAsk == j ){
							__setColor( app , 0xFFFF00 );
							m |= 0x4000;
							l = 4;
						}
						draw_win_cur_area( app , 138 , 270+j*90 , 684 , 80 , m , l , 100 , 14+j );
						if( japan ){
							drawString_sub( app , ask_tbl[j] , 480 , 298+j*90 , 9 );
						}
						else{
							drawString_sub( app , e_ask_tbl[j] , 480 , 298+j*90 , 9 );
						}
					}
				}
				else if( 2 <= app.selItm && app.selItm <= 4 ){
					;	//	ポイント購入中
				}
				else if( app.selItm == 5 ){	// 現在のデータをセーブします。
					__setColor( app , 0xFFFFFF );
					if( japan ){
						drawStringCenter( "現在のデータをセーブします｡" , 480 , 150 );
						drawStringCenter( "｢いいえ｣を選ぶと購入結果は" , 480 , 280 );
						drawStringCenter( "全てキャンセルされます。　" , 480 , 304 );
					}
					else{
						drawStringCenter( "Save the current game data?" , 480 , 150 );
						drawStringCenter( "Selecting ”No” will cancel the current purchase." , 480 , 280 );
						drawStringCenter( "" , 480 , 304 );
					}
					// The boxes read `ask_str[1-j]`, so the order is reversed: box 0 shows entry 1
					// and box 1 shows entry 0, and `selAsk` 0 highlights entry 1.
					for( j=0 ; j<2 ; ++j ){
						l = 0;
						m = 0x8;
						__setColor( app , 0xFFFFFF );
						setShadowColor( app , 0 );
						if( app.selAsk == j ){
							__setColor( app , 0xFFFF00 );
							m |= 0x4000;
							l = 4;
						}
						draw_win_cur_area( app , 138 , 370+j*90 , 684 , 80 , m , l , 100 , 14+j );
						if( japan ){
							drawString_sub( app , ask_str[1-j] , 480 , 398+j*90 , 9 );
						}
						else{
							drawString_sub( app , e_ask_str[1-j] , 480 , 398+j*90 , 9 );
						}
					}
				}
				else if( app.selItm == 6 ){ // データのセーブをキャンセルしました｡
					// Uses `setHutiColor` and text style 5, in place of the shadow setting and
					// style 9 used elsewhere.
					__setColor( app , 0xFFFFFF );
					if( japan ){
						drawStringCenter( "データのセーブを" , 480 , 150 );
						drawStringCenter( "キャンセルしました｡" , 480 , 150+24 );
						__setColor( app , 0xFFFF00 );
						setHutiColor( app , 0 );
						l = 5;
						drawString_sub( app , "アイテムの購入は" , 480 , 250 , l );
						drawString_sub( app , "キャンセルされました｡" , 480 , 250+24 , l );
					}
					else{
						drawStringCenter( "Data save canceled." , 480 , 150 );
						drawStringCenter( "" , 480 , 150+24 );
						__setColor( app , 0xFFFF00 );
						setHutiColor( app , 0 );
						l = 5;
						drawString_sub( app , "Item purchase canceled." , 480 , 250 , l );
						drawString_sub( app , "" , 480 , 250+24 , l );
					}
					// The cancel screen offers one highlighted return box, laid out the same way
					// as the notice's OK box.
					draw_win_cur_area( app , 138 , 420 , 684 , 80 , 0x4008 , 4 , 100 , 14 );
					__setColor( app , 0xFFFF00 );
					setHutiColor( app , 0 );
					if( japan ){
						drawString_sub( app , "購入選択画面に戻る" , 480 , 432+14+2 , 5 );
					}
					else{
						drawString_sub( app , "Return to selection screen" , 480 , 432+14+2 , 5 );
					}
				}
			}
			else if( app.selGrp==1 ){
				// Lottery group. Info pages 3 and 4 get a large window from y 66; every other step
				// reuses the header strip.
				if( app.selItm==4 || app.selItm==3 ){
					window_draw( app , 6 , 66 , 948 , 480 , 4 , 1 , 100 );
				}
				else{
					window_draw( app , 6 , 8 , 948 , 120-18 , 4 , 1 , 100 );
				}
				// The ticket count is drawn on every lottery step except pages 3 and 4. The value
				// comes from `get_have_item_num`.
				if( app.selItm != 3 && app.selItm != 4 ){
					__setColor( app , 0xFFBA00 );
					if( japan ){
						drawString_sub( app , "たるもふチケット" , 480+86 , 559+6 , 8 );
					}
					else{
						drawString_sub( app , "Buster Tickets:" , 480+86 , 559+6 , 8 );
					}
					__setColor( app , 0xFFFFFF );
					draw_kazu_str_sub( app , get_have_item_num( app , 319 , 0 ) , 1 , 480+290 , 559+6 , 1 , 8 , 18 );
					__setColor( app , 0xFFBA00 );
					if( japan ){
						drawString_sub( app , "枚" , 480+311 , 559+6 , 8 );
					}
					else{
						drawString_sub( app , "" , 480+311 , 559+6 , 8 );
					}
				}
				__setColor( app , 0xFFFFFF );
				setShadowColor( app , 0 );
				// Kind selection. Five help lines, then four boxes at y 200 + 90*j labelled from
				// `gatya_str_tbl`, with the highlight following `selAsk`.
				if( app.selItm==0 ){
					if( japan ){
						__setColor( app , 0xFFFFFF );
						drawString_sub( app , "たるもふ危機一髪は武器ランクと１つ以上の効果が" , 480 , 19+2 , 9 );
						drawString_sub( app , "ランダムに付与された様々な武器がもらえます。" , 480 , 37+2 , 9 );
						drawString_sub( app , "「本気で」挑戦するとより良いものが当たります。" , 480 , 79 , 9 );
						drawString_sub( app , "たるもふの種類を選んだ後、セーブ画面に移行します。" , 480 , 121-2 , 9 );
						drawString_sub( app , "セーブをした後にたるもふ危機一髪の画面に移行します。" , 480 , 152 , 9 );
					}
					else{
						__setColor( app , 0xFFFFFF );
						drawString_sub( app , "Playing Barrel Busters allows the party to receive weapons" , 480 , 19+2 , 9 );
						drawString_sub( app , "with random ranks and effects." , 480 , 37+2 , 9 );
						drawString_sub( app , "The higher the level challenged, the better the weapons." , 480 , 79 , 9 );
						drawString_sub( app , "After selecting a level, the game will move to the save screen." , 480 , 121-2 , 9 );
						drawString_sub( app , "Once the game is saved, Barrel Busters can be played." , 480 , 152 , 9 );
					}
					for( j=0 ; j<4 ; ++j ){
						l = 0;
						m = 0x8;
						__setColor( app , 0xFFFFFF );
						setShadowColor( app , 0 );
						if( app.selAsk == j ){
							__setColor( app , 0xFFFF00 );
							m |= 0x4000;
							l = 4;
						}
						draw_win_cur_area( app , 138 , 200+j*90 , 684 , 80 , m , l , 100 , 14+j );
						if( japan ){
							drawString_sub( app , gatya_str_tbl[j] , 480 , 228+j*90 , 9 );
						}
						else{
							drawString_sub( app , e_gatya_str_tbl[j] , 480 , 228+j*90 , 9 );
						}
					}
				}
				else if( app.selItm==1 ){
					__setColor( app , 0xFFFFFF );
					// With `kakin_gatya_flg` 1 (ticket mode) there is a single highlighted box.
					// Its key argument is 14 only while neither `genFlg` nor `dialogFlg` is set.
					if( app.kakin_gatya_flg==1 ){
						if( japan ){
							drawString_sub( app , "ゲーム中で手に入るたるもふチケット一枚で" , 480 , 19+2 , 9 );
							drawString_sub( app , "１回たるもふ危機一髪【雑草】を試すことができます。" , 480 , 37+2 , 9 );
						}
						else{
							drawString_sub( app , "Level C barrels can be tested for 1 Buster Ticket." , 480 , 19+2 , 9 );
							drawString_sub( app , "" , 480 , 37+2 , 9 );
						}
						drawString_sub( app , "" , 480 , 79 , 9 );
						l = 4;
						m = 0x4008;
						__setColor( app , 0xFFFF00 );
						setShadowColor( app , 0 );
						draw_win_cur_area( app , 138 , 290 , 684 , 80 , m , l , 100 , app.genFlg==0 && app.dialogFlg==0?14:0 );
						if( japan ){
							drawString_sub( app , "たるもふ危機一髪【雑草】を試す！" , 480 , 290+14 , 9 );
							__setColor( app , 0xFF0000 );
							drawString_sub( app , "たるもふチケット１枚消費" , 480 , 290+46 , 9 );
						}
						else{
							drawString_sub( app , "Try Level C!" , 480 , 290+14 , 9 );
							__setColor( app , 0xFF0000 );
							drawString_sub( app , "Costs 1 Buster Ticket" , 480 , 290+46 , 9 );
						}
					}
					else{
						if( japan ){
							drawString_sub( app , "ＡＤＰを消費して挑戦します。最初はランク【梅】に挑戦できます。" , 480 , 19+2 , 9 );
							drawString_sub( app , "ストーリーを進めるとより良い武器が手に入る" , 480 , 37+2 , 9 );
							drawString_sub( app , "たるもふランクに挑戦が可能になります。" , 480 , 79 , 9 );
						}
						else{
							drawString_sub( app , "Uses ADP to play. The first level that can be played is B." , 480 , 19+2 , 9 );
							drawString_sub( app , "As the story progresses,  better weapons can be obtained." , 480 , 37+2 , 9 );
							drawString_sub( app , "Barrel Busters rank can be selected." , 480 , 79 , 9 );
						}
						// ADP mode lists three kinds highlighted by `selOpt`. Row j takes its name
						// from `gatya_type_tbl[j+1]` but its price from `gatya_price_tbl[j]`, so
						// the name index is one ahead of the price index.
						for( j=0 ; j<3 ; ++j ){
							l = 0;
							m = 0x8;
							x = 100;
							__setColor( app , 0xFFFFFF );
							setShadowColor( app , 0 );
							if( app.selOpt == j ){
								__setColor( app , 0xFFFF00 );
								m |= 0x4000;
								l = 4;
							}
							// Kind 1 is locked while `scr_hensu[262]` is below 60, and kind 2
							// while `scr_hensu[263]` is below 185. Kind 0 is never locked. A
							// locked row draws with 42, grey text and a dark red cost line.
							if( (j==1 && app.scr_hensu[262]<60) ||
								 (j==2 && app.scr_hensu[263]<185 ) ){
								x = 42;
								__setColor( app , 0x949494 );
							}
							draw_win_cur_area( app , 138 , 200+j*90 , 684 , 80 , m , l , x , app.genFlg==0 && app.dialogFlg==0?14+j:0 );
							if( japan ){
								drawString_sub( app , "たるもふ危機一髪　" + gatya_type_tbl[j+1] , 480 , 200+14+j*90 , 9 );
							}
							else{
								drawString_sub( app , "Barrel Busters " + e_gatya_type_tbl[j+1] , 480 , 200+14+j*90 , 9 );
							}
							__setColor( app , 0xFF0000 );
							if( x == 42 ){
								__setColor( app , 0x7F0000 );
							}
							if( japan ){
								drawString_sub( app , "一回"+get_str_large_num(app,gatya_price_tbl[j],1)+"ＡＤＰ消費" , 480 , 200+46+j*90 , 9 );
							}
							else{
								drawString_sub( app , "Cost: " + get_str_large_num(app,gatya_price_tbl[j],1) + " ADP" , 480 , 200+46+j*90 , 9 );
							}
						}
					}
					// When `genFlg` is set, a confirmation overlay goes on top of the list. The
					// dim fill comes first, then select window 25 with the cursor at `selEqu`,
					// then the question and a red cost warning worded for tickets or ADP.
					if( app.genFlg!=0 ){
						fillRectRGB( 0 , 0 , 960 , 640 , 0x7f000000 , 0 , 1 );
						if( japan ){
							sel_window_draw( app , 8 , 205 , menu_sel_str_tbl[25] , menu_sel_ans_str_tbl[25] , 2 , app.selEqu , 14 , 0 );
						}
						else{
							sel_window_draw( app , 8 , 205 , e_menu_sel_str_tbl[25] , e_menu_sel_ans_str_tbl[25] , 2 , app.selEqu , 14 , 0 );
						}
						if( japan ){
							if( app.kakin_gatya_flg==1 ){
								__setColor( app , 0xFFFFFF );
								drawString_sub( app , "たるもふチケットを消費して挑戦しますか？" , 480 , 227 , 9 );
								__setColor( app , 0xFF0000 );
								drawString_sub( app , "（挑戦するを選択するとチケットを消費します）" , 480 , 227+32 , 9 );
							}
							else{
								__setColor( app , 0xFFFFFF );
								drawString_sub( app , "ＡＤＰを消費して挑戦しますか？" , 480 , 227 , 9 );
								__setColor( app , 0xFF0000 );
								drawString_sub( app , "（挑戦するを選択するとＡＤＰを消費します）" , 480 , 227+32 , 9 );
							}
						}
						else{
							if( app.kakin_gatya_flg==1 ){
								__setColor( app , 0xFFFFFF );
								drawString_sub( app , "Use a ticket and do some barrel busting?" , 480 , 227 , 9 );
								__setColor( app , 0xFF0000 );
								drawString_sub( app , "(Selecting ”Challenge” uses a Buster Ticket.)" , 480 , 227+32 , 9 );
							}
							else{
								__setColor( app , 0xFFFFFF );
								drawString_sub( app , "Use ADP to play Barrel Busters?" , 480 , 227 , 9 );
								__setColor( app , 0xFF0000 );
								drawString_sub( app , "(Selecting ”Challenge” uses ADP.)" , 480 , 227+32 , 9 );
							}
						}
					}
				}
				else if( app.selItm==3 ){
					__setColor( app , 0xFFFFFF );
					setShadowColor( app , 0 );
					if( japan ){
						// One help line every 18 px from y 76. The line count comes from the array
						// length, so the text tables can grow without changing this code.
						for( j=0 ; j<gatya_help.Length ; ++j ){
							drawString_sub( app, gatya_help[j], 480, 76 + j * 18, 9 );
						}
					}
					else{
						for( j=0 ; j<e_gatya_help.Length ; ++j ){
							drawString_sub( app, e_gatya_help[j], 480, 76 + j * 18, 9 );
						}
					}
				}
				else if( app.selItm==4 ){
					// During a flick jump, the page indicator shows the jump target with no
					// offset. Otherwise it shows `itemIdxSta` shifted by the current drag offset.
					if( app.menu_flick_jump_idx >= 0 ){
						page_window_draw( app , 480 , 4 , 14 , 22 , 6 , app.menu_flick_jump_idx , 0 , 960 );
					}
					else{
						page_window_draw( app , 480 , 4 , 14 , 22 , 6 , app.itemIdxSta , app.menu_pos_add_x , 960 );
					}
					// Four level buttons on the left, 105 px apart. The selected one (`selOpt`)
					// decides which rate columns appear in the table on the right.
					for( j=0 ; j<4 ; ++j ){
						l = 0;
						m = 0x8;
						__setColor( app , 0xFFFFFF );
						setShadowColor( app , 0 );
						if( app.selOpt == j ){
							__setColor( app , 0xFFFF00 );
							m |= 0x4000;
							l = 4;
						}
						draw_win_cur_area( app , 62 , 106+j*105 , 142 , 80 , m , l , 100 , 14+j );
						if( japan ){
							drawString_sub( app , "本気度" , 133 , 106+13+j*105 , 9 );
							drawString_sub( app , gatya_type_tbl[j] , 133 , 106+13+30+j*105 , 9 );
						}
						else{
							drawString_sub( app , "Level: " , 133 , 106+13+j*105 , 9 );
							drawString_sub( app , e_gatya_type_tbl[j] , 133 , 106+13+30+j*105 , 9 );
						}
					}
					x=m=0;y=n=0;
					// A screen-sized drag area is set up before the table is drawn. The origin
					// (`x`, `y`) is zeroed just above.
					drag_area_set( 0 , -screen_ofx , -screen_ofy , screen_width , screen_height , 0 , 0 , 0 , 0 , 0 , 0 , 0 , 0 );
					// While dragging, queued requests are flushed, the 2D request is
					// re-initialised with a region starting at x 230, and `clip_enable_flg` is
					// cleared. The origin shifts by the same amount and two pages are drawn. Each
					// step is undone at the matching block after the loop, so later draws return
					// to the normal setup.
					if( app.menu_pos_add_x!=0 ){
						req_flush( 1 );
						g2d_req_init( layer_zoom[cam_layer] , (float)(230+screen_ofx) , (float)(y-screen_ofy) , 730f , 640f , 365f , 320f );
						clip_enable_flg = false;
						x-=230+screen_ofx;
						y-=screen_ofy;
						z=2;
					}
					__setColor( app , 0xFFFFFF );
					setShadowColor( app , 0 );
					// `k` is the table page and `o` is that page's first index into
					// `have_item_list`, six entries per page. For example, page 2 starts at index
					// 12.
					o = app.itemIdxSta*6;
					k = app.itemIdxSta;
					// Page 0 is the current page. Page 1 is its neighbour: to the left (`dir` -1)
					// when the drag offset is positive, otherwise to the right, or the flick
					// target if one is set. For example, with `itemIdxSta` 2 and a drag of +120,
					// page 1 has `k` 1, `o` 6 and `m` = x + 120 - 960.
					for( page=0 ; page<z ; ++page ){
						m = x + app.menu_pos_add_x;
						if( page!=0 && app.menu_pos_add_x>0 ) dir = -1;
						if( app.menu_flick_jump_idx>=0 && page>0 ){
							o = app.menu_flick_jump_idx*6;
							k = app.menu_flick_jump_idx;
						}
						else{
							o += page*dir*6;
							k += page*dir;
						}
						m += 960*(page*dir);
						n = y;
						// Pages 0 to 3 list weapons, page 4 lists effects, and any higher page
						// shows the strength and rarity tables.
						if( k<4 ){
							__setColor( app , 0xFFFF00 );
							if( japan ){
								drawString_sub( app , "出現する武器" , m+536 , n+76 , 9 );
							}
							else{
								drawString_sub( app , "Weapon: " , m+536 , n+76 , 9 );
							}
							// `col` counts half-rows: `col/2` is the row and `col%2` picks the x
							// 376 or 696 column. `w` runs across all groups on the page, so names
							// are read from `have_item_list` in sequence.
							col=w=0;
							for( i=0 ; i<4 ; ++i ){
								// `shop_price_list[k*4+i]` is the number of weapon names in group
								// i of page k. Empty groups are skipped without using any space.
								if( app.shop_price_list[k*4+i]>0 ){
									__setColor( app , 0xFFFF00 );
									if( japan ){
										drawString_sub( app , "出現確率【"+get_str_large_num(app,gatya_rare_tbl[0][app.selOpt][i],1)+"％】" , m+536 , n+102+col/2*18+i*18 , 9 );
									}
									else{
										drawString_sub( app , "Rate: 【" + get_str_large_num(app,gatya_rare_tbl[0][app.selOpt][i],1) + "％】" , m+536 , n+102+col/2*18+i*18 , 9 );
									}
									// A group's rate header takes a full row and its names fill
									// left, right, left and so on; `col` is then rounded up to
									// even so the next group starts on a new row. Each group index
									// also adds 18 px. For example, three names after header 0 sit
									// at y 120, 120 and 138, and the header of group 1 lands at
									// 102 + 3*18 + 18 = 174.
									col+=2;
									__setColor( app , 0xFFFFFF );
									for( j=0 ; j<app.shop_price_list[k*4+i] ; ++j ){
										if( japan ){
											drawString_sub( app , item_nam_tbl[app.have_item_list[o+w]] , m+376+(col%2)*320 , n+102+col/2*18+i*18 , 9 );
										}
										else{
											drawString_sub( app , e_item_nam_tbl[app.have_item_list[o+w]] , m+376+(col%2)*320 , n+102+col/2*18+i*18 , 9 );
										}
										++col;
										++w;
									}
									col=(col+1)/2*2;
								}
							}
						}
						else if( k==4 ){
							__setColor( app , 0xFFFF00 );
							if( japan ){
								drawString_sub( app , "付与される効果" , m+536 , n+76 , 9 );
							}
							else{
								drawString_sub( app , "Effects: " , m+536 , n+76 , 9 );
							}
							col=0;
							// Same layout as the weapon pages. Groups come from
							// `gatya_op_tbl[selOpt]` and rates from `gatya_rare_tbl[1]`. The
							// effect ids are 1-based, hence the -1 when indexing `add_para_name`.
							for( i=0 ; i<gatya_op_tbl[app.selOpt].Length ; ++i ){
								__setColor( app , 0xFFFF00 );
								if( japan ){
									drawString_sub( app , "付与確率【"+get_str_large_num(app,gatya_rare_tbl[1][app.selOpt][i],1)+"％】" , m+536 , n+102+col/2*18+i*18 , 9 );
								}
								else{
									drawString_sub( app , "Rate: 【" + get_str_large_num(app,gatya_rare_tbl[1][app.selOpt][i],1) + "％】" , m+536 , n+102+col/2*18+i*18 , 9 );
								}
								col+=2;
								__setColor( app , 0xFFFFFF );
								for( j=0 ; j<gatya_op_tbl[app.selOpt][i].Length ; ++j ){
									if( japan ){
										drawString_sub( app , add_para_name[gatya_op_tbl[app.selOpt][i][j]-1] , m+376+(col%2)*320 , n+102+col/2*18+i*18 , 9 );
									}
									else{
										drawString_sub( app , e_add_para_name[gatya_op_tbl[app.selOpt][i][j]-1] , m+376+(col%2)*320 , n+102+col/2*18+i*18 , 9 );
									}
									++col;
								}
								col=(col+1)/2*2;
							}
						}
						else{
							// Strength values go at x 400 and rarity names at x 660, one line per
							// entry of `gatya_atk_tbl[selOpt]`. A second block from y 256 pairs
							// effect values with their rates from `gatya_rare_tbl[2]`.
							__setColor( app , 0xFFFF00 );
							if( japan ){
								drawString_sub( app , "付与される強さ" , m+400 , n+76 , 9 );
								drawString_sub( app , "付与されるレア度" , m+400+260 , n+76 , 9 );
							}
							else{
								drawString_sub( app , "Strength: " , m+400 , n+76 , 9 );
								drawString_sub( app , "Rarity: " , m+400+260 , n+76 , 9 );
							}
							__setColor( app , 0xFFFFFF );
							for( i=0 ; i<gatya_atk_tbl[app.selOpt].Length ; ++i ){
								if( japan ){
									drawString_sub( app , gatya_rare_str_tbl[i] , m+400+260 , n+76+18+i*18 , 9 );
									drawString_sub( app , "＋"+get_str_large_num(app,gatya_atk_tbl[app.selOpt][i],1) , m+400 , n+76+18+i*18 , 9 );
								}
								else{
									drawString_sub( app , e_gatya_rare_str_tbl[i] , m+400+260 , n+76+18+i*18 , 9 );
									drawString_sub( app , "+"+get_str_large_num(app,gatya_atk_tbl[app.selOpt][i],1) , m+400 , n+76+18+i*18 , 9 );
								}
							}
							__setColor( app , 0xFFFF00 );
							if( japan ){
								drawString_sub( app , "付与される効果の数値" , m+400 , n+76+180 , 9 );
								drawString_sub( app , "付与確率" , m+400+260 , n+76+180 , 9 );
							}
							else{
								drawString_sub( app , "Effects' values: " , m+400 , n+76+180 , 9 );
								drawString_sub( app , "Rate: " , m+400+260 , n+76+180 , 9 );
							}
							__setColor( app , 0xFFFFFF );
							for( i=0 ; i<gatya_rare_tbl[2][app.selOpt].Length ; ++i ){
								drawString_sub( app , get_str_large_num(app,gatya_rare_tbl[2][app.selOpt][i],1)+"％" , m+400+260 , n+76+210+i*18 , 9 );
								drawString_sub( app , ""+get_str_large_num(app,gatya_op_lv_tbl[app.selOpt][i],1) , m+400 , n+76+210+i*18 , 9 );
							}
						}
					}
					// Restores the default 2D request and re-enables clipping. A flush comes
					// first, matching the setup before the loop.
					if( app.menu_pos_add_x!=0 ){
						req_flush( 1 );
						g2d_req_init( layer_zoom[cam_layer] );
						clip_enable_flg = true;
					}
					__setColor( app , 0xFFFFFF );
					if( japan ){
						// The Japanese note is two strings drawn at the same spot: a white frame
						// with full-width spaces, then a pink string that fills only those gaps.
						// The key words therefore appear in a different colour. The English note
						// is a single pink line.
						drawString_sub( app , "「　　」は「　　　　　　　　　　」が「　　　　」になります。" , 480 , 559+6 , 9 );
					}
					__setColor( app , 0xFF7676 );
					if( japan ){
						drawString_sub( app , "　気絶　　　付与される効果の数値　　　４分の１　　　　　　　" , 480 , 559+6 , 9 );
					}
					else{
						drawString_sub( app , "Swoon effect value will be reduced to 1/4." , 480 , 559+6 , 9 );
					}
					// `sysTim/4%4` steps 0 to 3 every four ticks, nudging the left arrow leftward
					// and the right arrow rightward. Left and right key codes are passed to
					// `sys_key_req` with a rectangle around each arrow.
					draw_ptn_sub2( app , 328, 10-app.sysTim/4%4 , 250 , 100 , 100 , 0 , 70 , 100 , 0 , 0 , 0 , 0 , 0 , 0);
					sys_key_req( __KEY_LEFT , 10 , 245 , 100 , 90 , 1 , 2 );
					draw_ptn_sub2( app , 329 , 900+app.sysTim/4%4 , 250 , 100 , 100 , 0 , 70 , 100 , 0 , 0 , 0 , 0 , 0 , 0);
					sys_key_req( __KEY_RIGHT, 900-5 , 245 , 100 , 90 , 1 , 2 );
				}
				else if( app.selItm==5 || app.selItm==6 ){
					// `selItm` 5 and 6 show the running lottery. Item 6 adds a full-screen message
					// that the weapon list is full, with key 14 passed for the whole screen.
					if( japan ){
						drawString_sub( app , "たるもふ中････" , 480 , 19+2 , 9 );
					}
					else{
						drawString_sub( app , "Playing..." , 480 , 19+2 , 9 );
					}
					if( app.selItm==6 ){
						fillRectRGB( 0 , 0 , 960 , 640 , 0x7f000000 , 0 , 1 );
						window_draw( app , 8 , 205 , 944 , 230 , 8 , 5 , 100 );
						__setColor( app , 0xFFFFFF );
						if( japan ){
							drawString_sub( app , "武器がいっぱいなのでたるもふ危機一髪を終了します。" , 480 , 307 , 9 );
						}
						else{
							drawString_sub( app , "Carrying too many weapons to continue playing." , 480 , 307 , 9 );
						}
						draw_ptn( app , 281 , 860 , 355+app.sysTim/4%5 );
						sys_key_req( 14 , -screen_ofx , -screen_ofy , screen_width , screen_height , 1 , 2 );
					}
					else{
						// `genCnt` selects the stage. Stage 0 shows a Skip box, highlighted while
						// `sys_save[17]` is nonzero. Stage 1 shows the result card. Any later
						// stage shows the continue prompt (select window 26) with its ticket or
						// ADP cost.
						if( app.genCnt == 0 ){
							l = 0;
							m = 0x8;
							__setColor( app , 0xFFFFFF );
							setShadowColor( app , 0 );
							if( app.sys_save[17]!=0 ){
								__setColor( app , 0xFFFF00 );
								m |= 0x4000;
								l = 4;
							}
							draw_win_cur_area( app , 750 , 480 , 200 , 70 , m , l , 100 , 18 );
							if( japan ){
								drawString_sub( app , "スキップ" , 850 , 480+22 , 9 );
							}
							else{
								drawString_sub( app , "Skip" , 850 , 480+22 , 9 );
							}
						}
						else if( app.genCnt == 1 ){
							fillRectRGB( 0 , 0 , 960 , 640 , 0x7f000000 , 0 , 1 );
							window_draw( app , 8 , 205 , 944 , 230 , 8 , 5 , 100 );
							__setColor( app , 0xFFFF00 );
							if( japan ){
								drawString_sub( app , "【"+gatya_rare_str_tbl[app.gatya_rare]+"】" , 480 , 227 , 9 );
							}
							else{
								drawString_sub( app , "【"+e_gatya_rare_str_tbl[app.gatya_rare]+"】" , 480 , 227 , 9 );
							}
							draw_ptn( app , 356 + app.gatya_rare , 29*2+0 , 143*2 );
							__setColor( app , 0xFFFFFF );
							_code_drawString2( app , app.code_put_work_str[0] , 480 , 279 , 0 , 1 , 0 );
							draw_ptn( app , 281 , 860 , 355+app.sysTim/4%5 );
							// The weapon id is bits 8 to 15 of `scr_hensu[1700+selUse]`. Its
							// option slots are drawn only when there is at least one, starting 60
							// px further left for each extra slot; for example, three slots start
							// at x 360.
							i = (int)get_wep_slot_num(app,(short)((app.scr_hensu[1700+app.selUse]>>8)&0xff));
							if( i>0 ) wep_option_draw( app , 480-(i-1)*60 , 288+14*2 , (short)((app.scr_hensu[1700+app.selUse]>>8)&0xff) , 3 );
							sys_key_req( 14 , -screen_ofx , -screen_ofy , screen_width , screen_height , 1 , 2 );
						}
						else{
							fillRectRGB( 0 , 0 , 960 , 640 , 0x7f000000 , 0 , 1 );
							if( app.dialogFlg==0 ){
								if( japan ){
									sel_window_draw( app , 8 , 205 , menu_sel_str_tbl[26] , menu_sel_ans_str_tbl[26] , 2 , app.selPos , 14 , 0 );
								}
								else{
									sel_window_draw( app , 8 , 205 , e_menu_sel_str_tbl[26] , e_menu_sel_ans_str_tbl[26] , 2 , app.selPos , 14 , 0 );
								}
								if( japan ){
									__setColor( app , 0xFF0000 );
									if( app.kakin_gatya_flg==1 ){
										drawString_sub( app , "たるもふチケット１枚消費" , 480 , 259 , 9 );
									}
									else{
										drawString_sub( app , ""+get_str_large_num(app,gatya_price_tbl[app.selOpt],1)+"ＡＤＰ消費" , 480 , 259 , 9 );
									}
								}
								else{
									__setColor( app , 0xFF0000 );
									if( app.kakin_gatya_flg==1 ){
										drawString_sub( app , "Cost: 1 Buster Ticket" , 480 , 259 , 9 );
									}
									else{
										drawString_sub( app , "Cost: " + get_str_large_num(app,gatya_price_tbl[app.selOpt],1)+" ADP" , 480 , 259 , 9 );
									}
								}
							}
						}
						// `draw_2d_req_draw` runs after every `genCnt` stage of item 5 but is not
						// reached for item 6.
						draw_2d_req_draw( app );
					}
				}
			}
			else if( app.selGrp==2 ){
				// ADP purchase page. Nine explanation lines, then two choice boxes at y 405 and
				// 495, in the same reversed `ask_str` order as the save prompt.
				if( japan ){
					__setColor( app , 0xFFFFFF );
					drawStringCenter( "ポイントを購入するには､通信を行い" , 480 , 93 );
					drawStringCenter( "購入画面で手続きを行う必要があります。" , 480 , 93+30 );
					drawStringCenter( "｢は　い｣を選択すると､セーブ画面に" , 480 , 153 );
					drawStringCenter( "移行し､セーブ完了後に通信を行います。" , 480 , 153+30 );
					drawStringCenter( "ポイント購入後に、ポイントの確認の為､" , 480 , 225 );
					drawStringCenter( "再度通信を行います。" , 480 , 255 );
					drawStringCenter( "通信後ポイントが確認できない場合" , 480 , 285 );
					drawStringCenter( "は｢ポイント情報の更新｣を選択し､" , 480 , 315 );
					drawStringCenter( "手動で行って下さい｡" , 480 , 345 );
				}
				else{
					__setColor( app , 0xFFFFFF );
					drawStringCenter( "In order to purchase ADP, a transmission will be" , 480 , 93 );
					drawStringCenter( "required to access the main transaction site." , 480 , 93+30 );
					drawStringCenter( "Selecting ”Yes” will open the save menu and after" , 480 , 153 );
					drawStringCenter( "the data has been saved the site will be accessed." , 480 , 153+30 );
					drawStringCenter( "Once points have been purchased, another" , 480 , 225 );
					drawStringCenter( "transmission will occur to validate the transaction." , 480 , 255 );
					drawStringCenter( "If the points cannot be validated after the" , 480 , 285 );
					drawStringCenter( "transmission, select ”Update point information”" , 480 , 315 );
					drawStringCenter( "to complete the process manually." , 480 , 345 );
				}
				for( j=0 ; j<2 ; ++j ){
					__setColor( app , 0xFFFFFF );
					setShadowColor( app , 0 );
					m = 0x8;
					l = 0;
					if( app.selAsk == j ){
						__setColor( app , 0xFFFF00 );
						m |= 0x4000;
						l = 4;
					}
					draw_win_cur_area( app , 138 , 405+j*90 , 684 , 80 , m , l , 100 , 14+j );
					if( japan ){
						drawString_sub( app , ask_str[1-j] , 480 , 433+j*90 , 9 );
					}
					else{
						drawString_sub( app , e_ask_str[1-j] , 480 , 433+j*90 , 9 );
					}
				}
			}
			else if( app.selGrp==3 ){
				// Point-refresh page. Four lines, then the same reversed two-choice layout placed
				// at y 320 and 410.
				if( japan ){
					__setColor( app , 0xFFFFFF );
					drawStringCenter( "ポイント情報の確認をするには" , 480 , 108 );
					drawStringCenter( "通信を行う必要があります｡" , 480 , 132 );
					drawStringCenter( "｢は　い｣を選択すると､セーブ画面に" , 480 , 180 );
					drawStringCenter( "移行し､セーブ完了後に通信を行います。" , 480 , 204 );
				}
				else{
					__setColor( app , 0xFFFFFF );
					drawStringCenter( "In order to confirm the current point information," , 480 , 108 );
					drawStringCenter( "a transmission will be required." , 480 , 132 );
					drawStringCenter( "Selecting ”Yes” will open the save menu and after" , 480 , 180 );
					drawStringCenter( "the data has been saved, the server will be accessed." , 480 , 204 );
				}
				for( j=0 ; j<2 ; ++j ){
					__setColor( app , 0xFFFFFF );
					setShadowColor( app , 0 );
					m = 0x8;
					l = 0;
					if( app.selAsk == j ){
						__setColor( app , 0xFFFF00 );
						m |= 0x4000;
						l = 4;
					}
					draw_win_cur_area( app , 138 , 320+j*90 , 684 , 80 , m , l , 100 , 14+j );
					if( japan ){
						drawString_sub( app , ask_str[1-j] , 480 , 348+j*90 , 9 );
					}
					else{
						drawString_sub( app , e_ask_str[1-j] , 480 , 348+j*90 , 9 );
					}
				}
			}
			else if( app.selGrp==4 ){
				// All drawing for this group is done by `web_view_ctrl_draw`.
				web_view_ctrl_draw( app );
			}
			else if( app.selGrp==5 ){
				if( japan ){
					__setColor( app , 0xFFFFFF );
					drawStringCenter( "このアプリのレビューをGoogle Playに書いてみませんか？" , 480 , 138 );
					drawStringCenter( "あなたのご意見・ご感想はゲームの発展に役立てられます！" , 480 , 138+24 );
					// The save-screen hint appears only when `title_jump` is 0. This matches the
					// header and balance, which are also drawn only in that case.
					if( app.title_jump==0 ){
						drawStringCenter( "｢レビューを書く｣を選択すると､セーブ画面に" , 480 , 234 );
						drawStringCenter( "移行し､セーブ完了後に通信を行います。" , 480 , 258 );
					}
				}
				else{
					__setColor( app , 0xFFFFFF );
					drawStringCenter( "Come write a review on Google Play!" , 480 , 138 );
					drawStringCenter( "Your ideas will help make our games even better!" , 480 , 138+24 );
					if( app.title_jump==0 ){
						drawStringCenter( "Selecting ”Write a review” will take you to the save" , 480 , 234 );
						drawStringCenter( "screen and after saving a transmission will occur." , 480 , 258 );
					}
				}
				for( j=0 ; j<2 ; ++j ){
					__setColor( app , 0xFFFFFF );
					setShadowColor( app , 0 );
					m = 0x8;
					l = 0;
					if( app.selAsk == j ){
						__setColor( app , 0xFFFF00 );
						m |= 0x4000;
						l = 4;
					}
					draw_win_cur_area( app , 138 , 320+j*90 , 684 , 80 , m , l , 100 , 14+j );
					if( japan ){
						drawString_sub( app , review_menu_tbl[j] , 480 , 348+j*90 , 9 );
					}
					else{
						drawString_sub( app , e_review_menu_tbl[j] , 480 , 348+j*90 , 9 );
					}
				}
			}
		}
	}
}
