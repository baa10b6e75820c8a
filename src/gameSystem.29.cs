/*
 * Runs the paid-shop screen one input step per call, as a state machine kept entirely in fields of
 * app. It reads the button and tap bits in app.joyTrg and app.joyCnt. selSys chooses the level: 0
 * is the shop list and 1 is inside an entry. selGrp picks the entry, selItm the step inside it,
 * and selAsk, selOpt, selEqu and selPos hold the cursor of the current prompt. Most accepted
 * inputs play a sound through snd_req_sub, change these fields and hand work to helpers such as
 * shop_menu_make, select_shop_item, gatya_play, kakin_menu_save_init and the web view calls. The
 * lottery entry also plays a prize effect and builds a paged prize showcase from gatya_item_tbl.
 */
using UnityEngine;
using UnityEngine.UI;
using OptimizeSpace;

public partial class gameSystem {

    /*==============================================
    課金ショップ制御
    ===============================================*/
    void kakin_chk_ctrl(GameLib app)
    {
        // i and j are reused for several purposes. j holds the return codes of the flick helpers
        // in the showcase, and i holds the previous selOpt there before becoming a loop counter
        // again.
        int i, j;
        // gflg records how the current prompt was answered in this call. 0 means no answer, 1
        // means a second tap on the already highlighted item, which acts like SELECT, and 2 means
        // SOFT1 inside a yes/no prompt, which forces the second answer.
        int gflg = 0;
        // tmp_y receives the index of the tapped on-screen key. tmp_x and tmp_w walk the lottery
        // table while the showcase list is built.
        int tmp_x, tmp_y, tmp_w;

        // Runs before any branch, so the bit is set in cptDrw on every call, including calls that
        // go on to menu_ctrl.
        app.cptDrw |= 67108864; // MESSAGEクリア

        // Outside the shop with a menu open, the ordinary menu handles input. A nonzero title_jump
        // keeps control here so that the return-to-title paths below can run.
        if (app.kakin_shop_flg == 0 && app.mnuFlg != 0 && app.title_jump == 0)
        {
            menu_ctrl( app ); return;
        }

        // selSys 0 is the top list: the exit key, a one-time notice, and then normal cursor
        // movement and purchase selection.
        if ( app.selSys == 0 ) {
            if ( (app.joyTrg & gameSystem._KEY_DIR_SOFT1) != 0 ) {
                snd_req_sub( app, gameSystem.KEY_DIR_8, 1 );
                // When kakin_shop_flg is 0, exiting writes 1 and 0 into scr_hensu slots 276 and
                // 277, the same pair the selGrp 5 cancel path writes. Otherwise kakin_shop_flg
                // becomes 99.
                if (app.kakin_shop_flg == 0)
                {
                    app.scr_hensu[276] = 1;
                    app.scr_hensu[277] = 0;
                }
                else
                {
                    app.kakin_shop_flg = 99;
                }
                app.not_flip_cnt = 1;		// 連打防止
            } else if ( app.sys_save[ KEY_DIR_ASTER ] == 0 ) {
                if ( (app.joyTrg & 17408L) != 0 ) {
                    snd_req_sub( app, (KEY_DIR_8), 1 );
                    app.sys_save[ KEY_DIR_ASTER ] = 1;					// リターンで確認済みへ
                    data_idx_save( app, app.sys_save, 0, 0, (SYS_KEY_BUTTON_ON) );
                }
            } else {
                // Tap pattern used throughout this method: it is accepted only while none of the
                // joyCnt bits in 1225 are held. A tap on a different item only moves the cursor
                // and plays KEY_DIR_7. A tap on the item already under the cursor sets gflg to 1
                // and is then treated like SELECT.
                if ( (app.joyCnt & 1225L) == 0 && (app.joyTrg & 507904L) != 0 ) {	// タップ入力
                    tmp_y = get_sc_key_idx( app.joyTrg & 507904L );
                    if (app.selGrp != tmp_y)
                    {
                        app.selGrp = tmp_y;
                        // Moving to another entry re-runs kakin_sel_ctrl_init for the new selGrp,
                        // the same call made whenever an entry returns to the list.
                        kakin_sel_ctrl_init( app, app.selGrp );
                        snd_req_sub( app, gameSystem.KEY_DIR_7, 1 );
                    }
                    else
                    {
                        gflg = 1;
                    }
                }
                // Without SELECT or a confirming tap, the else branch lets sel_ctrl move the
                // cursor instead.
                if ((app.joyTrg & gameSystem._KEY_DIR_SELECT) != 0 || gflg != 0)
                {
                    // Two entries can refuse the press. Entry 2 refuses while the kakin_hensu
                    // value is 13000 or more. Entry 1 refuses while scr_hensu[KEY_DIR_6] is below
                    // KEY_DIR_31. A refused press plays no sound and changes nothing.
                    if (app.selGrp == 2 && sint_get(app, app.kakin_hensu, 0) >= 13000 ||
                        app.selGrp == 1 && app.scr_hensu[KEY_DIR_6] < KEY_DIR_31)
                    {
                        // 購入ボタン押下不可
                    }
                    else
                    {
                        snd_req_sub(app, gameSystem.KEY_DIR_8, 1);
                        // These defaults open each entry at its first step, with the yes/no cursor
                        // on the second answer. Entry 1 then overrides selAsk to 0.
                        app.sftKeyChg = 3;
                        app.selSys = 1;
                        app.selItm = 0;
                        app.selAsk = 1;
                        if (app.selGrp == 0)
                        {   // ADP購入
                            // The early return skips the rest of the method for this call, after
                            // shop_menu_make(app, 9, 0) has prepared the ADP purchase menu.
                            shop_menu_make( app, 9, 0 ); return;
                        }
                        else if (app.selGrp == 1)
                        {   // チケット購入
                            app.selItm = 0;
                            app.selAsk = 0;
                            // Opening the lottery while the weapon count has reached
                            // get_now_wep_have_max drops straight back to the list with a dialog.
                            // dialogFlg 4 is the same value used by every warning dialog in this
                            // method.
                            if (get_have_wep_num(app) >= get_now_wep_have_max(app))
                            {   // 武器数がいっぱい
                                app.selSys = 0;
                                app.dialogFlg = 4;
                                if (japan) dialog(app, "武器がいっぱいでたるもふ危機一髪ができません！");
                                else dialog(app, "Carrying too many weapons to play Barrel Busters.");
                            }
                        }
                        else if (app.selGrp == 4)
                        {   // アソシエイト
                            // The 900 by 500 web view is centred horizontally. With screen_width
                            // 1280, for example, x = (1280 - 900) / 2 = 190. The vertical position
                            // is the constant KEY_DIR_26.
                            var w = 900;
                            var h = 500;
                            int x = (screen_width - w) / 2;
                            int y = (gameSystem.KEY_DIR_26);
                            web_view_req("http://www.publisher.example/asct/asct.html", x, y, w, h);
                        }
                    }
                }
                else
                {
                    // sel_ctrl returns the new cursor row, narrowed to sbyte for selGrp.
                    app.selGrp = (sbyte)(sel_ctrl( app ));
                }
            }
        } else if ( app.selSys == 1 ) {
            //*********************************************************************
            if (app.selGrp == 0)
            {   // ADP購入
                // ADP purchase steps: 0 is the purchase menu, 1 is a yes/no confirmation, 2 to 4
                // run the purchase, 5 resolves an interrupted purchase, and 6 waits to return to
                // the list.
                if (app.selItm == 0)
                {
                    // SOFT1 here returns to the list but does not call kakin_sel_ctrl_init, unlike
                    // the later exits from this entry.
                    if ((app.joyTrg & gameSystem._KEY_DIR_SOFT1) != 0)
                    { 	// TAP/BACKカーソル
                        snd_req_sub(app, gameSystem.KEY_DIR_8, 1);
                        app.selSys = 0;
                        if (japan) app.menu_title = "課金ショップ";
                        else app.menu_title = "Online Shop";
                    }
                    else if ((app.joyTrg & 17408L) != 0)
                    {
                        snd_req_sub(app, gameSystem.KEY_DIR_8, 1);
                        // Before the purchase starts, the current kakin_hensu value and the first
                        // 2000 scr_flg entries are snapshotted into keep_kakin_point and
                        // mem_flg_btl. Step 5 compares against this snapshot or restores from it.
                        app.selItm = 2;
                        app.selAsk = 0;
                        app.keep_kakin_point = sint_get(app, app.kakin_hensu, 0);       // ADP
                        for (i = 0; i < 2000; i++)
                        {
                            app.mem_flg_btl[i] = app.scr_flg[i];        // フラグ
                        }
                    }
                }
                else if (app.selItm == 1)
                {   // 購入有無確認
                    // SOFT1 is recorded as gflg 2 before the tap check. The gflg == 0 condition
                    // then blocks a tap in the same call from overriding the cancel.
                    if ((app.joyTrg & gameSystem._KEY_DIR_SOFT1) != 0) gflg = 2;
                    if ((app.joyCnt & 1225L) == 0 && gflg == 0 && (app.joyTrg & 49152L) != 0) {	// タップ入力
                        tmp_y = get_sc_key_idx( app.joyTrg & 49152L );
                        if (app.selAsk != tmp_y)
                        {
                            app.selAsk = tmp_y;
                            snd_req_sub( app, gameSystem.KEY_DIR_7, 1 );
                        }
                        else
                        {
                            gflg = 1;
                        }
                    }
                    if ((app.joyTrg & gameSystem._KEY_DIR_SELECT) != 0 || gflg != 0 )
                    {
                        // A SOFT1 cancel forces selAsk to 1, so it takes the same path as choosing
                        // the second answer.
                        if (gflg == 2)
                        {
                            app.selAsk = 1;
                            snd_req_sub(app, gameSystem.KEY_DIR_8, 1);
                        }
                        else
                        {
                            snd_req_sub( app, (gameSystem.KEY_DIR_8), 1 );
                        }
                        // Answer 0 goes back into the purchase steps. Otherwise the current
                        // kakin_hensu value is compared with the snapshot. For example, a snapshot
                        // of 500 and a current value of 1500 leads to step 5 rather than a plain
                        // return to the list.
                        if ( app.selAsk == 0 ) {
                            app.selItm = 2;
                            app.sftKeyChg = 3;
                        } else if (app.keep_kakin_point != sint_get(app, app.kakin_hensu, 0)) {	// 課金後に遷移中に戻るを押下した場合
                            app.selItm = 5;	// 救済処理
                            app.selAsk = 1;
                            app.sftKeyChg = 3;
                        } else {
                            app.sftKeyChg = 4;
                            app.selSys = 0;
                            if (japan) app.menu_title = "課金ショップ";
                            else app.menu_title = "Online Shop";
                            kakin_sel_ctrl_init( app, app.selGrp );
                        }
                    }
                    else if ((app.joyTrg & 9) != 0)
                    {	// カーソル上下
                        snd_req_sub( app, (gameSystem.KEY_DIR_7), 1 );
                        app.selAsk = (app.selAsk + 1) & 1;
                    }
                }
                else if (app.selItm >= 2 && app.selItm <= 4)
                {
                    // ADP購入手続き（AppStoreでのスプラッシュ）
                    select_shop_item( app, 9 );	// jump kakin_chk_ctrl
                }
                else if (app.selItm == 5)
                {   // 未完了時の購入有無確認
                    // Same input handling as step 1: SOFT1 becomes gflg 2 and forces answer 1.
                    if ((app.joyTrg & gameSystem._KEY_DIR_SOFT1) != 0) gflg = 2;
                    if ((app.joyCnt & 1225L) == 0 && gflg == 0 && (app.joyTrg & 49152L) != 0) {	// タップ入力
                        tmp_y = get_sc_key_idx(app.joyTrg & 49152L);
                        if (app.selAsk != tmp_y)
                        {
                            app.selAsk = tmp_y;
                            snd_req_sub(app, gameSystem.KEY_DIR_7, 1);
                        }
                        else
                        {
                            gflg = 1;
                        }
                    }
                    if ((app.joyTrg & gameSystem._KEY_DIR_SELECT) != 0 || gflg != 0)
                    {
                        if (gflg == 2)
                        {
                            app.selAsk = 1;
                            snd_req_sub(app, gameSystem.KEY_DIR_8, 1);
                        }
                        else
                        {
                            snd_req_sub(app, gameSystem.KEY_DIR_8, 1);
                        }
                        if (app.selAsk == 0)
                        {   // 未完了
                            // Answer 0 keeps the current value and saves through
                            // kakin_menu_save_init with mode 3.
                            kakin_menu_save_init( app, 3 );		// セーブの準備
                        }
                        else
                        { // 完了済みへ
                            // Answer 1 rolls back to the snapshot. The kakin_hensu value and the
                            // 2000 flags are restored, have_item_list_reset rebuilds the item
                            // list, and step 6 waits for a key.
                            app.selItm = 6;
                            sint_set(app, app.kakin_hensu, 0, app.keep_kakin_point);    // ADP
                            for (i = 0; i < 2000; i++)
                            {
                                app.scr_flg[i] = app.mem_flg_btl[i];        // フラグ
                            }
                            have_item_list_reset(app);
                        }
                    }
                    else if ((app.joyTrg & 9 ) != 0)
                    {	// カーソル上下
                        snd_req_sub(app, gameSystem.KEY_DIR_7, 1);
                        app.selAsk = (app.selAsk + 1) & 1;
                    }
                }
                else if (app.selItm == 6)
                {   // 戻る手続き
                    // Any key in mask 17664 returns to the list. The same mask is used by the
                    // lottery leave prompt and by the prize result screen.
                    if ((app.joyTrg & 17664L) != 0)
                    {
                        snd_req_sub(app, gameSystem.KEY_DIR_8, 1);
                        app.sftKeyChg = 4;
                        app.selSys = 0;
                        if (japan) app.menu_title = "課金ショップ";
                        else app.menu_title = "Online Shop";
                        kakin_sel_ctrl_init(app, app.selGrp);
                    }
                }
            }
            else if (app.selGrp == 1)
            {   // ガチャ
                // Bucket limits for sorting prizes in the showcase. Bucket 0 takes values below
                // 90. Each later bucket takes values from the previous limit up to, but not
                // including, its own, so the last bucket ends below 180. Values of 180 or more
                // land in no bucket.
                int[] chara_type = { 90, KEY_ALL_WORK_IDX, 150, 180 };

                // Lottery steps: 0 is the lottery list, 1 the play confirmation, 3 a confirmation
                // screen that only handles cancel, 4 the prize showcase, 5 the draw and its
                // effect, and 6 the leave prompt.
                if (app.selItm == 0)
                {   // ガチャ一覧
                    if ((app.joyCnt & 1225L) == 0 && (app.joyTrg & 245760L) != 0) {	// タップ入力
                        tmp_y = get_sc_key_idx(app.joyTrg & 245760L);
                        if (app.selAsk != tmp_y)
                        {
                            app.selAsk = tmp_y;
                            snd_req_sub(app, gameSystem.KEY_DIR_7, 1);
                        }
                        else
                        {
                            gflg = 1;
                        }
                    }
                    if ((app.joyTrg & gameSystem._KEY_DIR_SOFT1) != 0)
                    {
                        snd_req_sub(app, gameSystem.KEY_DIR_8, 1);
                        app.selSys = 0;
                        if (japan) app.menu_title = "課金ショップ";
                        else app.menu_title = "Online Shop";
                        app.sftKeyChg = 4;
                        kakin_sel_ctrl_init( app, app.selGrp );
                    }
                    else if ((app.joyTrg & gameSystem._KEY_DIR_SELECT) != 0 || gflg != 0)
                    {
                        snd_req_sub(app, gameSystem.KEY_DIR_8, 1);
                        // List rows 0 and 1 select lottery kinds 1 and 2. Rows 2 and 3 both select
                        // kind 3, and they differ only in the step chosen below.
                        if (app.selAsk == 0)
                        {   // たるもふくじ
                            app.kakin_gatya_flg = 1;
                        } else if (app.selAsk == 1)
                        {   // たるえもんくじ
                            app.kakin_gatya_flg = 2;
                        }
                        else
                        {   // ハズレ獲得量３倍くじ
                            app.kakin_gatya_flg = 3;
                        }
                        // The list state is kept before branching. selSubMnu is read back when the
                        // showcase is left, so the cursor returns to its row. selOpt and selUse
                        // are both overwritten later: selOpt by the showcase setup or the option
                        // cursor, and selUse by gatya_play.
                        app.selOpt = app.selSys;
                        app.selUse = app.selGrp;
                        app.selSubMnu = app.selAsk;
                        app.genFlg = 0;
                        // Rows 0 and 1 go through menu_save_init, row 2 opens step 3, and any
                        // other row opens the showcase at step 4.
                        if (app.selAsk < 2)
                        {
                            menu_save_init(app);
                        }
                        else if (app.selAsk == 2)
                        {   // 確認ダイアログ
                            app.selItm = 3;
                        }
                        else
                        {   // 提供品表示
                            app.selItm = 4;
                            app.selAsk = 0;
                            // The showcase starts on gatya_item_tbl[0]. selOpt later selects one
                            // of four tables, so the table needs at least four entries.
                            app.selOpt = 0;
                            app.menu_pos_add_x = 0;
                            app.menu_pos_spd_x = 0;
                            app.menu_flick_jump_idx = -1;
                            app.menu_flick_jump_csr = -1;
                            page_window_touch_init(app);
                            app.itemIdx = app.itemIdxSta = 0;
                            app.have_item_list_max = 0;
                            for (i = 0; i < (gameSystem.KEY_DIR_2); i++) app.shop_price_list[ i ] = 0;
                            // 提供品項目並び替え
                            for (j = 0; j < 4; j++)
                            {
                                tmp_w = 0;
                                for( i = 0; i < gatya_item_tbl[ app.selOpt ].Length; i++ ) {
                                    for( tmp_x = 0; tmp_x < gatya_item_tbl[ app.selOpt ][ i ].Length; tmp_x++ ) {
                                        if ((j ==  0 && gatya_item_tbl[app.selOpt][i][tmp_x] < chara_type[j]) ||
                                            (j >=  1 && gatya_item_tbl[app.selOpt][i][tmp_x] >=  chara_type[j - 1] && gatya_item_tbl[app.selOpt][i][tmp_x] < chara_type[j])
                                            ) {
                                            app.have_item_list[app.have_item_list_max + tmp_w] = gatya_item_tbl[app.selOpt][i][tmp_x];
                                            app.shop_price_list[j * 4 + i]++;
                                            tmp_w++;
                                        }
                                    }
                                }
                                // Each bucket starts at a fixed stride of KEY_DIR_6 slots, however
                                // many values it received. For example, if bucket 0 takes 3
                                // values, bucket 1 still starts at index KEY_DIR_6.
                                app.have_item_list_max = (short)((j + 1) * (gameSystem.KEY_DIR_6));
                            }
                        }
                    }
                    else if ((app.joyCnt & 1L) != 0)
                    {	// カーソル上
                        snd_req_sub( app, gameSystem.KEY_DIR_7, 1 );
                        // Up and down use the held bits in joyCnt and wrap over the four rows: 0
                        // going up becomes 3, and 3 going down becomes 0.
                        if( ( -- app.selAsk ) < 0 ) { app.selAsk = 3; }
                    } else if ((app.joyCnt & 8L) != 0)
                    {	// カーソル下
                        snd_req_sub( app, gameSystem.KEY_DIR_7, 1 );
                        if( ( ++ app.selAsk ) >= 4 ) { app.selAsk = 0; }
                    }
                }
                else if (app.selItm == 1)
                {   // ガチャ確認
                    // Step 1 has two stages. With genFlg 0 the player chooses and checks are made.
                    // With genFlg 1 a yes/no prompt starts with selEqu on 1 (yes).
                    if (app.genFlg == 0)
                    {
                        if ((app.joyCnt & 1225L) == 0 && (app.joyTrg & 245760L) != 0) {	// タップ入力
                            tmp_y = get_sc_key_idx(app.joyTrg & 245760L);
                            if (app.selOpt != tmp_y)
                            {
                                app.selOpt = tmp_y;
                                snd_req_sub(app, gameSystem.KEY_DIR_7, 1);
                            }
                            else
                            {
                                gflg = 1;
                            }
                        }
                        if ((app.joyTrg & gameSystem._KEY_DIR_SOFT1) != 0)
                        {
                            snd_req_sub(app, gameSystem.KEY_DIR_8, 1);
                            app.selItm = 0;
                            app.kakin_gatya_flg = 0;
                        }
                        else if ((app.joyTrg & gameSystem._KEY_DIR_SELECT) != 0 || gflg != 0)
                        {
                            // The checks run in order and the first failure shows its dialog: full
                            // weapon inventory, then no item 319 for kind 1, then a kakin_hensu
                            // value below gatya_price_tbl[selOpt] for kind 2. Only after that is
                            // the option's unlock condition tested.
                            snd_req_sub(app, gameSystem.KEY_DIR_8, 1);
                            // 武器数オーバーチェック
                            if (japan)
                            {
                                if (get_have_wep_num(app) >= get_now_wep_have_max(app))
                                {
                                    app.dialogFlg = 4;
                                    dialog(app, "武器が持ちきれません！");
                                }
                                else if (app.kakin_gatya_flg == 1 && get_have_item_num(app, 319, 0) <= 0)
                                {	// チケットガチャかつチケット未保有
                                    app.dialogFlg = 4;
                                    dialog(app, "たるもふチケットが足りません！");
                                }
                                else if (app.kakin_gatya_flg == 2 && sint_get(app, app.kakin_hensu, 0) < gatya_price_tbl[app.selOpt])
                                {	// 有償ガチャかつ所持ＡＤＰ不足
                                    app.dialogFlg = 4;
                                    dialog(app, "ＡＤＰが足りません！");
                                }
                                else if (app.selOpt == 0 ||
                                    (app.selOpt == 1 && app.scr_hensu[KEY_DIR_7] >= 60) ||
                                    (app.selOpt == 2 && app.scr_hensu[KEY_DIR_8] >= 185))
                                {
                                    app.genFlg = 1;
                                    app.selEqu = 1;
                                }
                            }
                            else
                            {
                                if (get_have_wep_num(app) >= get_now_wep_have_max(app))
                                {
                                    app.dialogFlg = 4;
                                    dialog(app, "Cannot hold anymore weapons!");
                                }
                                else if (app.kakin_gatya_flg == 1 && get_have_item_num(app, 319, 0) <= 0)
                                {	// チケットガチャかつチケット未保有
                                    app.dialogFlg = 4;
                                    dialog(app, "Cannot play Barrel Busters without a ticket!");
                                }
                                else if (app.kakin_gatya_flg == 2 && sint_get(app, app.kakin_hensu, 0) < gatya_price_tbl[app.selOpt])
                                {	// 有償ガチャかつ所持ＡＤＰ不足
                                    app.dialogFlg = 4;
                                    dialog(app, "Not enough ADP!");
                                }
                                else if (app.selOpt == 0 ||
                                    (app.selOpt == 1 && app.scr_hensu[KEY_DIR_7] >= 60) ||
                                    (app.selOpt == 2 && app.scr_hensu[KEY_DIR_8] >= 185))
                                {
                                    app.genFlg = 1;
                                    app.selEqu = 1;
                                }
                            }
                        }
                        else if (app.kakin_gatya_flg == 2)
                        {   // 課金くじの場合のみ選択肢できる
                            if ((app.joyCnt & 1L) != 0)
                            {
                                snd_req_sub( app, gameSystem.KEY_DIR_7, 1 );
                                if( ( -- app.selOpt ) < 0 ) { app.selOpt = 2; }
                            } else if ((app.joyCnt & 8L) != 0)
                            {
                                snd_req_sub( app, gameSystem.KEY_DIR_7, 1 );
                                if( ( ++ app.selOpt ) >= 3 ) { app.selOpt = 0; }
                            }
                        }
                    }
                    else
                    {
                        // In the yes/no stage a tap answers at once, with no highlight-first step,
                        // because gflg is set unconditionally.
                        if ((app.joyCnt & 1225L) == 0 && (app.joyTrg & 49152L) != 0) {	// タップ入力
                            app.selEqu = get_sc_key_idx(app.joyTrg & 49152L);
                            gflg = 1;
                        }
                        if ((app.joyTrg & gameSystem._KEY_DIR_SOFT1) != 0)
                        {
                            snd_req_sub(app, gameSystem.KEY_DIR_8, 1);
                            app.genFlg = 0;
                        }
                        else if ((app.joyTrg & ((long)gameSystem._KEY_DIR_SELECT)) != 0 || gflg != 0)
                        {
                            snd_req_sub(app, gameSystem.KEY_DIR_8, 1);
                            // Yes starts the draw. gatya_play receives the kind, and its result is
                            // stored in gatya_rare, which later selects a row of the effect name
                            // tables. It also writes selUse through its out parameter. Either
                            // answer clears genFlg, so a no returns to the choosing stage.
                            if (app.selEqu == 1)
                            {
                                app.selItm = 5;
                                app.genCnt = 0;
                                app.selEqu = 0;
                                app.gatya_rare = gatya_play(app, app.kakin_gatya_flg, out app.selUse, false);
                            }
                            app.genFlg = 0;
                        }
                        else if ((app.joyCnt & 192L) != 0)
                        {	// カーソル左右
                            snd_req_sub(app, gameSystem.KEY_DIR_7, 1);
                            // Bits 64 and 128 in the 192 mask toggle the yes/no answer, through &
                            // 1.
                            app.selEqu = (app.selEqu + 1) & 1;
                        }
                    }
                }
                else if (app.selItm == 6)
                {   // ガチャ立ち去り確認
                    // genCnt is used as a countdown that is decremented once per call. The value 5
                    // set after a draw with a full inventory makes this prompt ignore keys for
                    // five calls.
                    if (app.genCnt > 0)
                    {   // オープニング中はキー受付不可
                        app.genCnt--;
                    }
                    else if ((app.joyTrg & 17664L) != 0)
                    {
                        snd_req_sub(app, gameSystem.KEY_DIR_8, 1);
                        // Leaving sets selSys back to 0 and clears the lottery kind and genFlg.
                        // Unlike the other exits, this path leaves menu_title unchanged.
                        app.selSys = 0;
                        app.selItm = 0;
                        app.kakin_gatya_flg = 0;
                        app.genFlg = 0;		// ガチャ中フラグ下げ
                    }
                }
                else if (app.selItm == 4)
                {   // 提供品一覧
                    // menu_flick_chk returns 0 for normal input. It returns 2 or 3 for flicks that
                    // are sent to page 0 or page 5, the two ends of the six pages numbered 0 to 5.
                    j = menu_flick_chk(app, app.itemIdxSta, 5);
                    if (j == 0)
                    {
                        // page_window_touch_ctrl returns the touched page plus one, or 0 for no
                        // touch. Touching the current page, or outside the window, only resets the
                        // touch state.
                        j = page_window_touch_ctrl(app, 480,
                                                    (gameSystem.KEY_DIR_4), (gameSystem.KEY_DIR_14), (gameSystem.KEY_DIR_22), 6, app.itemIdxSta);
                        if (j > 0)
                        {
                            if (j - 1 != app.itemIdxSta)
                            {   // ページ変更のみ
                                snd_req_sub(app, gameSystem.KEY_DIR_8, 1);
                                menu_flick_set(app, j - 1, app.itemIdxSta, 1, 0);
                            }
                            else
                            {   // ウィンドウ外もしくは現ページならなにもしない
                                page_window_touch_init( app );
                            }
                        }
                    }
                    else if (j == 2)
                    {
                        menu_flick_set(app, 0, app.itemIdxSta, 1, 1);
                    }
                    else if (j == 3)
                    {
                        menu_flick_set(app, 5, app.itemIdxSta, 1, 1);
                    }
                    if (j == 0)
                    {   // 通常操作
                        // i keeps the table index from before this input. If selOpt differs from
                        // it afterwards, the showcase is rebuilt.
                        i = app.selOpt;
                        if ((app.joyCnt & 1225L) == 0 && (app.joyTrg & 245760) != 0) {	// タップ入力
                            app.selOpt = get_sc_key_idx(app.joyTrg & 245760);
                        }
                        // SOFT1 returns to the lottery list. Its cursor is restored from
                        // selSubMnu.
                        if ((app.joyTrg & gameSystem._KEY_DIR_SOFT1) != 0)
                        {
                            snd_req_sub(app, gameSystem.KEY_DIR_8, 1);
                            app.selItm = 0;
                            app.kakin_gatya_flg = 0;
                            app.selAsk = app.selSubMnu;
                        }
                        else if ((app.joyCnt & 128L) != 0 || (app.joyTrg & gameSystem._KEY_DIR_SC_UP) != 0)
                        {	// カーソル上
                            snd_req_sub(app, gameSystem.KEY_DIR_7, 1);
                            if (app.itemIdxSta > 0)
                            {
                                app.menu_pos_add_x = 0;
                                app.menu_pos_spd_x = 1;
                            }
                            else
                            {
                                menu_flick_set(app, 5, app.itemIdxSta, 1, 1); // 入力ロック中も可
                            }
                        }
                        else if ((app.joyCnt & 64L) != 0 || (app.joyTrg & gameSystem._KEY_DIR_SC_DN) != 0)
                        {	// カーソル下
                            snd_req_sub(app, gameSystem.KEY_DIR_7, 1);
                            if (app.itemIdxSta < 5)
                            {
                                app.menu_pos_add_x = 0;
                                app.menu_pos_spd_x = -1;
                            }
                            else
                            {
                                menu_flick_set(app, 0, app.itemIdxSta, 1, 1); // 入力ロック中も可
                            }
                        }
                        else if ((app.joyCnt & 1L) != 0)
                        {	// カーソル左
                            if (( -- app.selOpt ) < 0 ) { app.selOpt = 3; }
                        }
                        else if ((app.joyCnt & 8L) != 0)
                        {	// カーソル右
                            if((++app.selOpt) >= 4) { app.selOpt = 0; }
                        }
                        if(i != app.selOpt)
                        {
                            snd_req_sub(app, gameSystem.KEY_DIR_7, 1);
                            // 提供品再作成
                            app.have_item_list_max = 0;
                            for (i = 0; i < KEY_DIR_2; i++) app.shop_price_list[i] = 0;
                            for (j = 0; j < 4; j++)
                            {
                                tmp_w = 0;
                                for (i = 0; i < gatya_item_tbl[app.selOpt].Length; i++)
                                {
                                    for (tmp_x = 0; tmp_x < gatya_item_tbl[app.selOpt][i].Length; tmp_x++)
                                    {
                                        if ((j == 0 && gatya_item_tbl[app.selOpt][i][tmp_x] < chara_type[j]) ||
                                            (j >= 1 && gatya_item_tbl[app.selOpt][i][tmp_x] >= chara_type[j - 1] && gatya_item_tbl[app.selOpt][i][tmp_x] < chara_type[j])
                                            )
                                        {
                                            app.have_item_list[app.have_item_list_max + tmp_w] = gatya_item_tbl[app.selOpt][i][tmp_x];
                                            app.shop_price_list[j * 4 + i]++;
                                            tmp_w++;
                                        }
                                    }
                                }
                                app.have_item_list_max = (short)((j + 1) * KEY_DIR_6);
                            }
                            app.menu_pos_add_x = 0;
                            app.menu_pos_spd_x = 0;
                            app.menu_flick_jump_idx = -1;
                            app.menu_flick_jump_csr = -1;
                            page_window_touch_init(app);
                        }
                    }
                    // menu_flick_ctrl advances the page animation on every call, whatever j was
                    // above. When it reports movement while a deferred jump target exists,
                    // itemIdxSta jumps to that target and the target is cleared.
                    j = menu_flick_ctrl(app, ref app.itemIdxSta, 1);	// ※入力ロック中も行う
                    if (j != 0 && app.menu_flick_jump_idx >= 0)
                    {	// 中断していた出し入れの移動先ページがある
                        app.itemIdxSta = app.menu_flick_jump_idx;
                        app.menu_flick_jump_idx = -1;
                    }
                }
                else if (app.selItm == 3)
                {   // 確認
                    // Only cancel is handled in step 3. It returns to the lottery list and clears
                    // the lottery kind.
                    if ((app.joyTrg & gameSystem._KEY_DIR_SOFT1) != 0)
                    {	// キャンセル
                        snd_req_sub( app, gameSystem.KEY_DIR_8, 1 );
                        app.selItm = 0;                         // 1つ戻る
                        app.kakin_gatya_flg = 0;
                    }
                }
                else if (app.selItm == 5)
                {   // ガチャ演出
                    // genCnt 0 is the effect phase, 1 the result message, and 2 or more the
                    // play-again prompt.
                    if (app.genCnt == 0)
                    {
                        // スキップ
                        if (req_efe_idx != 0)
                        {
                            // While an effect is registered in req_efe_idx, keys in mask 263424
                            // skip it. Without such a key this call changes nothing.
                            if ((app.joyTrg & 263424L) != 0)
                            {
                                snd_req_sub(app, gameSystem.KEY_DIR_8, 1);
                                draw_2d_req_init(app);
                                // Row gatya_rare names the effect objects of that draw. The
                                // Japanese or the English table is used according to the language.
                                // The loop removes only the first six columns.
                                string[,] s_b8e5 =
                                {
                                    {"ef355", "ef338", "ef339", "ef343", "ef344", "ef345", "ef152" },
                                    {"ef355", "ef338", "ef340", "ef346", "ef347", "ef348", "ef153" },
                                    {"ef355", "ef338", "ef341", "ef349", "ef350", "ef351", "ef154" },
                                    {"ef355", "ef338", "ef342", "ef352", "ef353", "ef354", "ef155" }
                                };
                                string[,] s_b8e5_uptext =
                                {
                                    {"ef381", "ef382", "ef383", "ef387", "ef391", "ef395", "ef399" },
                                    {"ef381", "ef382", "ef384", "ef388", "ef392", "ef396", "ef400"},
                                    {"ef381", "ef382", "ef385", "ef389", "ef393", "ef397", "ef401"},
                                    {"ef381", "ef382", "ef386", "ef390", "ef394", "ef398", "ef402"},
                                };
                                GameObject c_obj;
                                for (i = 0; i < 6; i++) {
                                    // Instantiated Unity objects carry a "(Clone)" suffix.
                                    // GameObject.Find returns null when no active object has that
                                    // name, so missing pieces are skipped.
                                    if (japan) c_obj = GameObject.Find(s_b8e5[app.gatya_rare, i] + "(Clone)");
                                    else c_obj = GameObject.Find(s_b8e5_uptext[app.gatya_rare, i] + "(Clone)");
                                    
                                    if (c_obj != null) GameObject.Destroy(c_obj);
                                }
                                // Clearing req_efe_idx and setting genCnt to 1 ends the effect
                                // phase. The result message is then built in the same call.
                                req_efe_idx = 0;
                                c_obj = null;
                                app.genCnt = 1;
                            }
                        }
                        else
                        {
                            // With no effect registered, the result message appears at once.
                            app.genCnt = 1;
                        }
                        if (app.genCnt == 1)
                        {
                            // The prize name comes from get_wep_name_code using the first three
                            // values of generate_data, and is written into code_put_work_str[0].
                            if (japan)
                                app.code_put_work_str[0] = string.Format("{0}を手に入れました！", get_wep_name_code(app, app.generate_data[0], app.generate_data[1], app.generate_data[2], 0));       // 獲得
                            else
                                app.code_put_work_str[0] = string.Format("{0} received!", get_wep_name_code(app, app.generate_data[0], app.generate_data[1], app.generate_data[2], 0));
                        }
                    }
                    else if (app.genCnt == 1)
                    {
                        if ((app.joyTrg & 17664L) != 0)
                        {
                            snd_req_sub(app, gameSystem.KEY_DIR_8, 1);
                            // A full inventory after the draw sends the player to the leave prompt
                            // instead of offering another play.
                            if (get_have_wep_num(app) >= get_now_wep_have_max(app))
                            {	// 武器数いっぱいなら立ち去り確認へ
                                app.selItm = 6;
                                app.genFlg = 1;
                                app.genCnt = 5;	// 戻るまでオープニングさせない
                                app.sftKeyChg = 3;
                            }
                            else
                            {	// 一覧確認へ
                                app.genCnt = 2;
                                // The play-again prompt opens with selPos on 1, meaning play
                                // again.
                                app.selPos = 1;
                            }
                        }
                    }
                    else
                    {   // 一覧確認
                        if ((app.joyCnt & 1225L) == 0 && (app.joyTrg & 49152L) != 0) {	// タップ入力
                            app.selPos = (short)get_sc_key_idx(app.joyTrg & 49152L);
                            gflg = 1;
                        }
                        if ((app.joyTrg & ( gameSystem._KEY_DIR_SOFT1|(long)gameSystem._KEY_DIR_SELECT)) != 0 || gflg != 0)
                        {
                            snd_req_sub(app, gameSystem.KEY_DIR_8, 1);
                            // SOFT1 always goes back to the confirmation step, whatever selPos
                            // holds. Only SELECT or a tap with selPos 1 tries another play.
                            if ((app.joyTrg & gameSystem._KEY_DIR_SOFT1) == 0 && app.selPos == 1)
                            {
                                // A retry repeats the ticket and price checks but not the
                                // weapon-count check. That count was checked before this prompt
                                // was reached. A failed check keeps the prompt open.
                                if (app.kakin_gatya_flg == 1 && get_have_item_num(app, 319, 0) <= 0)
                                {	// チケットガチャかつチケット未保有
                                    if (japan) dialog(app, "たるもふチケットが足りません！");
                                    else dialog(app, "No ticket to play Barrel Busters!");
                                    app.not_flip_cnt = 1;                                       // 連打防止

                                }
                                else if (app.kakin_gatya_flg == 2 && sint_get(app, app.kakin_hensu, 0) < gatya_price_tbl[app.selOpt])
                                {	// 有償ガチャかつ所持ＡＤＰ不足
                                    if (japan) dialog(app, "ＡＤＰが足りません！");
                                    else dialog(app, "Not enough ADP!");
                                    app.not_flip_cnt = 1;                                       // 連打防止

                                }
                                else
                                {
                                    // A retry re-enters the effect phase with genCnt 0 and draws
                                    // again with the same kind, and with selOpt for the price.
                                    app.selItm = 5;
                                    app.genFlg = 0;
                                    app.genCnt = 0;
                                    app.selEqu = 0;
                                    app.gatya_rare = gatya_play( app, app.kakin_gatya_flg, out app.selUse, false );
                                }
                            }
                            else
                            {
                                // Declining returns to step 1, where genFlg is already 0, so the
                                // choosing stage is shown.
                                app.selItm = 1;
                                app.sftKeyChg = 3;
                            }
                        }
                        else if ((app.joyCnt & 192L) != 0)
                        {	// 左右キー
                            snd_req_sub(app, gameSystem.KEY_DIR_7, 1);
                            app.selPos = (short)((app.selPos + 1) & 1);
                        }
                    }
                }
            }
            else if (app.selGrp == 2)
            {   // クレジットカード決済
                if ((app.joyCnt & 1225L) == 0 && (app.joyTrg & 49152L) != 0) {	// タップ入力
                    tmp_y = get_sc_key_idx(app.joyTrg & 49152L);
                    if (app.selAsk != tmp_y)
                    {
                        app.selAsk = tmp_y;
                        snd_req_sub(app, gameSystem.KEY_DIR_7, 1);
                    }
                    else
                    {
                        gflg = 1;
                    }
                }
                if ((app.joyTrg & gameSystem._KEY_DIR_SOFT1) != 0)
                {	// タップ／決定
                    snd_req_sub( app, gameSystem.KEY_DIR_8, 1 );
                    app.selSys = 0;
                    if (japan) app.menu_title = "課金ショップ";
                    else app.menu_title = "Online Shop";
                    app.sftKeyChg = 4;
                }
                else if ((app.joyTrg & gameSystem._KEY_DIR_SELECT) != 0 || gflg != 0)
                {	// タップ／決定
                    snd_req_sub(app, gameSystem.KEY_DIR_8, 1);
                    if (app.selAsk == 0)
                    {   // 課金ショップから飛んだ場合
                        // kakin_menu_save_init receives mode 1 for this entry. The result of the
                        // save is handled by that helper, not here.
                        kakin_menu_save_init( app, 1 );		// 決済終了フラグ
                    }
                    else
                    { // 拒否・遷移失敗等の場合
                        app.selSys = 0;
                        app.sftKeyChg = 4;
                        if (japan) app.menu_title = "課金ショップ";
                        else app.menu_title = "Online Shop";
                    }
                }
                else if ((app.joyTrg & 9) != 0)
                {	// カーソル上下
                    snd_req_sub( app, gameSystem.KEY_DIR_7, 1 );
                    app.selAsk = (app.selAsk + 1) & 1;
                }
            } else if ( app.selGrp == 3 ) {
                if ( (app.joyCnt & 1225L) == 0 && (app.joyTrg & 49152L ) != 0 ) {	// タップ入力
                    tmp_y = get_sc_key_idx( app.joyTrg & 49152L );
                    if(app.selAsk != tmp_y) {
                        app.selAsk = tmp_y;
                        snd_req_sub( app, gameSystem.KEY_DIR_7, 1 );
                    } else {
                        gflg = 1;
                    }
                }
                if ( (app.joyTrg & gameSystem._KEY_DIR_SOFT1) != 0 ) {	// タップ／決定
                    snd_req_sub( app, (gameSystem.KEY_DIR_8), 1 );
                    app.selSys = 0;
                    app.sftKeyChg = 4;
                    if (japan) app.menu_title = "課金ショップ";
                    else app.menu_title = "Online Shop";
                } else if ( (app.joyTrg & gameSystem._KEY_DIR_SELECT) != 0 || gflg != 0 ) {	// タップ／決定
                    snd_req_sub( app, gameSystem.KEY_DIR_8, 1 );
                    if ( app.selAsk == 0 ) {	// 課金ショップから飛んだ場合
                        kakin_menu_save_init( app, 2 );		// 決済終了フラグ
                    } else {					// 拒否・遷移失敗等の場合
                        app.selSys = 0;
                        app.sftKeyChg = 4;
                        if (japan) app.menu_title = "課金ショップ";
                        else app.menu_title = "Online Shop";
                    }
                } else if ( (app.joyTrg & 9) != 0 ) {	// カーソル上下
                    snd_req_sub( app, gameSystem.KEY_DIR_7, 1 );
                    app.selAsk = ( app.selAsk + 1 ) & 1;
                }
            } else if ( app.selGrp == 4 ) {
                // The web view opened from the list stays up until web_view_ctrl returns nonzero.
                // Then the shop list is shown again.
                if(web_view_ctrl(app) != 0)
                {
                    snd_req_sub( app, gameSystem.KEY_DIR_8, 1 );
                    app.selSys = 0;
                    app.sftKeyChg = 4;
                    if (japan) app.menu_title = "課金ショップ";
                    else app.menu_title = "Online Shop";
                }
            } else if ( app.selGrp == 5 ) {
                if ( (app.joyCnt & 1225L) == 0 && (app.joyTrg & 49152L ) != 0 ) {	// タップ入力
                    tmp_y = get_sc_key_idx( app.joyTrg & 49152L );
                    if(app.selAsk != tmp_y) {
                        app.selAsk = tmp_y;
                        snd_req_sub( app, gameSystem.KEY_DIR_7, 1 );
                    } else {
                        gflg = 1;
                    }
                }
                if ( (app.joyTrg & gameSystem._KEY_DIR_SOFT1) != 0 ) {	// タップ／決定
                    snd_req_sub( app, (gameSystem.KEY_DIR_8), 1 );
                    // With title_jump 0, backing out behaves like the list's exit when
                    // scr_hensu[277] is 9: it writes 1 and 0 into slots 276 and 277. Otherwise it
                    // returns to the list.
                    if ( app.title_jump == 0 ) {
                        if (app.scr_hensu[277] == 9)
                        {
                            app.scr_hensu[276] = 1;
                            app.scr_hensu[277] = 0;
                        }
                        else
                        {
                            app.selSys = 0;
                            app.sftKeyChg = 4;
                        }
                    }
                    else
                    {
                        // With title_jump set, backing out restores the saved game phase and music
                        // and clears both soft key states, leaving the shop entirely.
                        app.title_jump = 0;
                        app.gamPha = app.bk_gamPha;
                        bgm_req(app, app.bk_bgm);
                        app.selSys = 0;
                        app.sftKeyChg = 0;
                        app.sftKeyChg2 = 0;
                    }
                } else if ( (app.joyTrg & gameSystem._KEY_DIR_SELECT) != 0 || gflg != 0 ) {	// タップ／決定
                    snd_req_sub( app, gameSystem.KEY_DIR_8, 1 );
                    if ( app.selAsk == 0 ) {	// 課金ショップから飛んだ場合
                        if ( app.title_jump == 0 ) {
                            kakin_menu_save_init( app, 0 );		// 決済終了フラグ
                        } else {			// アソシエイトの場合
                            // With title_jump set, a yes first calls review_jump_set and then
                            // leaves the shop the same way as a cancel.
                            review_jump_set( app );
                            app.title_jump = 0;
                            app.gamPha = app.bk_gamPha;
                            bgm_req( app, app.bk_bgm );
                            app.selSys = 0;
                            app.sftKeyChg = 0;
                            app.sftKeyChg2 = 0;
                        }
                    } else {				// 拒否・遷移失敗等の場合
                        // A no follows the same two paths as SOFT1 above, chosen by title_jump and
                        // scr_hensu[277].
                        if ( app.title_jump == 0 ) {
                            if (app.scr_hensu[277] == 9)
                            {
                                app.scr_hensu[276] = 1;
                                app.scr_hensu[277] = 0;
                            }
                            else
                            {
                                app.selSys = 0;
                                app.sftKeyChg = 4;
                            }
                        } else {
                            app.title_jump = 0;
                            app.gamPha = app.bk_gamPha;
                            bgm_req( app, app.bk_bgm );
                            app.selSys = 0;
                            app.sftKeyChg = 0;
                            app.sftKeyChg2 = 0;
                        }
                    }
                } else if ( (app.joyTrg & 9) != 0 ) {	// カーソル上下
                    snd_req_sub( app, gameSystem.KEY_DIR_7, 1 );
                    app.selAsk = ( app.selAsk + 1 ) & 1;
                }
            }      
        }
    }
}
