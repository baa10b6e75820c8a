/*
 * Draws and drives the option screen and its pad-location sub-screen, and prepares the help
 * screen. menu_option_draw renders the option rows page by page (four rows a page) and registers
 * their touch regions with sys_key_req; menu_option_ret either closes a confirmation dialog or
 * saves the system settings, reports changes and pops the menu. menu_setting_init seeds app.selEqu
 * and app.genCnt with the stored pad offset, which then serve as the pad's x and y offsets in
 * menu_setting_ctrl, menu_setting_draw and menu_setting_ret. When app.title_jump is set,
 * menu_setting_init sets app.sub_menu_flg instead of pushing the handlers with add_menu, and
 * menu_setting_ctrl saves or discards the offsets itself. menu_help_init resets the help indices
 * and either pushes the help handlers or switches game phase.
 */
using System;
using UnityEngine;
using Random = System.Random;
using Object = System.Object;

//----------------------------------------------------------------------------
// ゲーム進行処理
//----------------------------------------------------------------------------
public partial class gameSystem
{
    // 4827 
    private void menu_option_draw(GameLib app)
    {
        // Renders one or two pages of option rows; rows 0 to 2 are volume gauges, the rest show a
        // value string in a box. While app.menu_pos_add_x is nonzero the page is sliding, so the
        // neighbouring page is drawn too and no row touch regions are registered.
        int i;
        int p;
        int len;
        int select;
        int space;
        int tx;
        int ty;
        // Start at zero; while sliding they become -screen_ofx and -screen_ofy and are added into
        // every row position.
        int pageOfs = 0;
        int pageOfsY = 0;
        int viewpoS_add_x;
        int viewpoS_add_y;

        // Number of pages drawn: one at rest, two while sliding.
        int pag_num_cur = 1;

        snd_on_off_chk(app);
        // Used only for the page count: (6 + 3) / 4 = 2 pages for the indicator.
        len = 6;

        select = app.selOptSta;

        // During a flick jump the indicator shows the target page (index / 4) with no slide
        // offset; otherwise it shows the page of selOptSta and follows the slide.
        if (app.menu_flick_jump_idx >= 0)
        {
            page_window_draw(app, 480, 127, KEY_DIR_14, 36,
                             (len + 4 - 1) / 4, app.menu_flick_jump_idx / 4, 0,
                             960);
        }
        else
        {
            page_window_draw(app, 480, 127, KEY_DIR_14, 36,
                             (len + 4 - 1) / 4, app.selOptSta / 4,
                             app.menu_pos_add_x, 960);
        }

        // 設定内容説明欄
        window_draw(app, 6, 8, 948, 104, 4, 1, 100);

        __setColor(app, 16777215);
        setShadowColor(app, 0);

        // The description box is filled only when the page is at rest.
        if (app.menu_pos_add_x == 0)
        {
            // Option 7 cannot be changed when entered from the title, so a notice replaces the
            // three description lines.
            if (app.selOpt == 7 && app.title_jump != 0)
            {
                if (japan)
                {
                    drawString_sub(app, "タイトルでは変更できません。", 480, 16, 9);
                }
                else
                {
                    drawString_sub(app, "Cannot change from the title screen.", 480, 16, 9);
                }
            }
            else
            {
                // Each option owns three consecutive description lines: data index 2 reads entries
                // 6, 7 and 8, drawn 30 px apart.
                for (i = 0; i < 3; i++)
                {
                    if (japan)
                    {
                        drawString_sub(app, opt_setumei_tbl[opt_dat_idx[app.selOpt] * 3 + i], 480, 16 + i * 30, 9);
                    }
                    else
                    {
                        drawString_sub(app, e_opt_setumei_tbl[opt_dat_idx[app.selOpt] * 3 + i], 480, 16 + i * 30, 9);
                    }
                }
            }
        }

        bgm_req(app, app.bk_bgm);

        drag_area_set(0, -screen_ofx, -screen_ofy, screen_width, screen_height, 0, 0, 0, 0, 0, 0, 0, 0);

        // The 2D origin is reset for the slide and clipping is switched off; both are restored
        // after the page loop.
        if (app.menu_pos_add_x != 0)
        {
            // 2012.12.20
            req_flush(1);
            g2d_req_init(layer_zoom[cam_layer], // レイヤ
                         pageOfs + screen_ofx, pageOfsY - screen_ofy,  // Ｘ，Ｙ
                         960, // 画面幅
                         640, // 画面高
                         480, 320); // 画面の中心座標

            clip_enable_flg = false;
            pageOfs -= 0 + screen_ofx;
            pageOfsY -= 0 + screen_ofy;
            pag_num_cur = 2;
        }

        // p = 0 is the current page, p = 1 the neighbouring page that slides in.
        for (p = 0; p < pag_num_cur; p++)
        {
            viewpoS_add_x = pageOfs + app.menu_pos_add_x;
            int direct = 1;

            // Sliding right (positive offset) shows the previous page: four items back and 960 px
            // to the left. Otherwise the next page is four items ahead and 960 px to the right.
            // Example: selOptSta 4 and offset 200 give the second page select 0 at x 200 -
            // screen_ofx - 960.
            if (p != 0 && app.menu_pos_add_x > 0)
            {
                direct = -1;
            }

            // A flick jump names the second page's first item directly instead of stepping by
            // four.
            if (app.menu_flick_jump_idx >= 0 && p > 0)
            {
                select = app.menu_flick_jump_idx;
            }
            else
            {
                select += 4 * p * direct;
            }

            viewpoS_add_x += 960 * (p * direct);
            viewpoS_add_y = pageOfsY;

            space = 4;

            // work_len is opt_len rounded down to a multiple of four. When opt_len is not a
            // multiple, the last page shows only the remainder. Example: opt_len 6 gives work_len
            // 4, so select 4 draws 2 rows.
            int opt_len = opt_dat_idx.Length;
            int work_len = opt_len / 4 * 4;

            if (work_len == opt_len)
            {
                work_len -= 4;
            }
            else if (select >= work_len)
            {
                space = opt_len % 4;
            }

            for (i = 0; i < space; i++)
            {
                int sel = select + i;
                int nd = opt_dat_idx[sel];
                int cl = 3;

                if (app.selOpt == sel)
                {
                    if (app.selGrp != 0 || app.title_jump != 0)
                    {
                        cl = 0;
                    }
                }

                int window_col = 8;
                int window_par = 0;

                // Touch regions and the highlight are set up only when the page is at rest and no
                // confirmation dialog is open.
                if (app.menu_pos_add_x == 0)
                {
                    if (app.selSubMnu == 0)
                    {
                        // Volume rows sit 102 px apart at y 185, 287 and 389. The selected row's
                        // region narrows to the gauge (x 309, width 604); an unselected row is
                        // touchable across its full 960 px width.
                        if (sel == 0) // BGM
                        {
                            if (app.selOpt == sel)
                            {
                                sys_key_req(
                                    KEY_DIR_ANA_ALL2, // アナログ操作 パット位置変更
                                    309, 185, 604,
                                    42, // キー高さ
                                    1, 2);
                            }
                            else
                            {
                                sys_key_req(
                                    KEY_DIR_ANA_ALL2, // アナログ操作 パット位置変更
                                    0, 185, 960, // キー位置、サイズ(時計回り)
                                    42, // キー高さ
                                    1, 2);
                            }
                        }
                        else if (sel == 1) // SE
                        {
                            if (app.selOpt == sel)
                            {
                                sys_key_req(
                                    KEY_DIR_ANA_ALL3,
                                    309, 287, 604,
                                    42, // キー高さ
                                    1, 2);
                            }
                            else
                            {
                                sys_key_req(
                                    KEY_DIR_ANA_ALL3,
                                    0, 287, 960, // キー位置、サイズ(時計回り)
                                    42, // キー高さ
                                    1, 2);
                            }
                        }
                        else if (sel == 2) // ボイス
                        {
                            if (app.selOpt == sel)
                            {
                                sys_key_req(
                                    KEY_DIR_ANA_ALL4,
                                    309, 389, 604,
                                    42, // キー高さ
                                    1, 2);
                            }
                            else
                            {
                                sys_key_req(
                                    KEY_DIR_ANA_ALL4,
                                    0, 389, 960, // キー位置、サイズ(時計回り)
                                    42, // キー高さ
                                    1, 2);
                            }
                        }
                        else
                        {
                            // Other rows use key KEY_DIR_2 plus the row's position on the page.
                            // Once selected, the region shrinks to the value box at x 443, width
                            // 420.
                            int tapXPos = 0;
                            int tapWidth = 960;
                            if (app.selOpt == sel)
                            {
                                tapXPos = 443;
                                tapWidth = 420;
                            }

                            sys_key_req(
                                KEY_DIR_2 + i,
                                tapXPos, 171 + i * 102, tapWidth, // キー位置、サイズ(時計回り)
                                70, // キー高さ
                                1, 2);
                        }
                    }

                    // The selected row gets the 0x4000 window flag and a pulsing brightness from
                    // icade_col_par_get. While a sub-option dialog is open, brightness stays at
                    // 100 and the window parameter is 0.
                    if (app.selOpt == sel) // 選択中のウィンドウの背景
                    {
                        window_col |= 0x4000;
                        window_par = 4;
                        cl = 100;

                        if (app.selSubMnu == 0)
                        {
                            cl = icade_col_par_get();
                        }
                        else
                        {
                            window_par = 0;
                        }

                        if (sel >= 0 && sel <= 2)
                        {
                            // cl scales each channel of the packed colour, with a fixed 0x7F top
                            // byte. Example: cl 50 gives low byte 127 and the next two bytes 64,
                            // i.e. 0x7F40407F.
                            fillRectRGB(viewpoS_add_x + 4, viewpoS_add_y + 171 + i * 102,
                                        948, 70,
                                        ((255*cl)/100 & 0xFF) | (((128 * cl)/100 & 0xFF) << 8) |
                                        (((128*cl)/100 & 0xFF) << 16) | 0x7F000000, 0, 1);
                        }
                        else
                        {
                            fillRectRGB(viewpoS_add_x + 4, viewpoS_add_y + 171 + i * 102,
                                        948, 70,
                                        ((255*cl)/100 & 0xFF) | (((128 * cl)/100 & 0xFF) << 8) |
                                        (((128*cl)/100 & 0xFF) << 16) | 0x7F000000, 0, 1);
                        }
                    }
                }

                __setColor(app, 16777215);
                setShadowColor(app, 0);

                // cl is reused as the value box brightness: 100 normally, 50 for option 7 while it
                // is locked by btl_jump or title_jump.
                cl = 100;

                if (sel == 7)
                {
                    if (app.btl_jump != 0 || app.title_jump != 0)
                    {
                        __setColor(app, 0x949494);
                        cl = 50;
                    }
                }

                // 表示名描画
                if (sel >= 0 && sel <= 2)
                {
                    if (japan)
                    {
                        drawString_sub(app, opt_idx_str[nd], viewpoS_add_x + 105, viewpoS_add_y + (197 + 102 * i), 8);
                    }
                    else
                    {
                        drawString_sub(app, e_opt_idx_str[nd], viewpoS_add_x + 105, viewpoS_add_y + (197 + 102 * i), 8);
                    }
                }
                else
                {
                    // Non-volume rows get a value box at x 443, width 420, to the right of the
                    // label.
                    window_draw(app, viewpoS_add_x + 443, viewpoS_add_y + 171 + i * 102,
                                420, 70, window_col, window_par, cl);

                    if (japan)
                    {
                        drawString_sub(app, opt_idx_str[nd], viewpoS_add_x + 105, viewpoS_add_y + (197 + 102 * i), 8);
                    }
                    else
                    {
                        drawString_sub(app, e_opt_idx_str[nd], viewpoS_add_x + 105, viewpoS_add_y + (197 + 102 * i), 8);
                    }
                }
                // From here cl is the text style argument for the value string.
                cl = 9;

                setShadowColor(app, 0);
                // The selected row's value turns yellow (16776960) only while the option group is
                // active or the screen was entered from the title.
                if (app.selOpt == sel)
                {
                    if (app.selGrp != 0 || app.title_jump != 0)
                    {
                        __setColor(app, 16776960);
                    }
                }
                else
                {
                    __setColor(app, 16777215);
                }

                if (sel == 7)
                {
                    if (app.btl_jump != 0 || app.title_jump != 0)
                    {
                        __setColor(app, 0x949494);
                    }
                }

                if (!(sel >= 0 && sel <= 2))
                {
                    tx = 653;
                    ty = 194 + 102 * i;

                    // sys_sav_tbl maps a data index to a slot in sys_save, and a negative entry
                    // means no slot. Example: slot 5 holding 1 draws opt_dat_str[nd][1]; with no
                    // slot, column 0 is drawn.
                    int sys = 0;
                    if (sys_sav_tbl[nd] >= 0)
                    {
                        sys = app.sys_save[sys_sav_tbl[nd]];
                    }

                    if (sel == 7 && (app.btl_jump != 0 || app.title_jump != 0))
                    {
                        // 参加するオプション項目
                        drawString_sub(app, "－－－", viewpoS_add_x + tx, viewpoS_add_y + ty, cl);
                    }
                    else if (japan)
                    {
                        drawString_sub(app, opt_dat_str[nd][sys], viewpoS_add_x + tx, viewpoS_add_y + ty, cl);
                    }
                    else
                    {
                        drawString_sub(app, e_opt_dat_str[nd][sys], viewpoS_add_x + tx, viewpoS_add_y + ty, cl);
                    }
                }

                // Gauges read sys_save 2, 26 and 27 on a 0 to 100 scale, at the same y as the
                // touch regions above.
                if (sel == 0)
                {
                    vol_gage_draw(app, app.sys_save[2], 100,
                                  viewpoS_add_x + 359,
                                  viewpoS_add_y + 185,
                                  504);
                }

                if (sel == 1)
                {
                    vol_gage_draw(app, app.sys_save[26], 100, viewpoS_add_x + 359,
                                  viewpoS_add_y + 185 + 102,
                                  504);
                }

                if (sel == 2)
                {
                    vol_gage_draw(app, app.sys_save[27], 100,
                                  viewpoS_add_x + 359,
                                  viewpoS_add_y + 185 + 204,
                                  504);
                }
            }
        }

        // Undoes the slide-time origin change and re-enables clipping.
        if (app.menu_pos_add_x != 0)
        {
            req_flush(1);
            g2d_req_init(layer_zoom[cam_layer]);
            clip_enable_flg = true;
        }

        // << ページ
        draw_ptn_sub2(app, 328, 10 - app.sysTim / 4 % 4, 250, 100, 100, 0, 70, 100, 0, 0, 0, 0, 0, 0);
        // The page arrows wobble outward by sysTim / 4 % 4, i.e. 0 to 3 px, stepping every four
        // ticks. Keys KEY_DIR_SC_UP and KEY_DIR_SC_DN cover them for paging.
        sys_key_req(KEY_DIR_SC_UP, 10, 245, KEY_DIR_ANA_ALL, KEY_DIR_ANA_ALL, 1, 2);

        // >> ページ
        draw_ptn_sub2(app, 329, 900 + app.sysTim / 4 % 4, 250, 100, 100, 0, 70, 100, 0, 0, 0, 0, 0, 0);
        sys_key_req(KEY_DIR_SC_DN, 895, 245, KEY_DIR_ANA_ALL, KEY_DIR_ANA_ALL, 1, 2);

        // バージョン情報
        __setColor(app, 16777215);
        setShadowColor(app, 0);

        // A suffix "a" is appended to the version text when shared_data.crack_flg is nonzero.
        String testPap = String.Empty;
        if (shared_data.crack_flg != 0)
        {
            testPap += "a";
        }

        // 2014.04.01
        if (app.selEqu == 0)
        {
            // selEqu switches between the version string and the build stamp. Key 25 covers
            // whichever text is shown, and is wider for the build stamp.
            drawString_sub(app, ver_str + testPap, 40, 610, 8);
            sys_key_req(25, 30, 595, 150, 46, 1, 2);
        }
        else
        {
            drawString_sub(app, "Build:2016/03/09 10:01", 40, 610, 8);
            sys_key_req(25, 30, 595, 306, 46, 1, 2);
        }

        //----- サブオプション

        if (app.selSubMnu != 0 && app.selSubMnu == 1)
        {
            // Dims the whole screen behind the yes/no dialog. Option 3 uses question table entry
            // 8, every other option entry 9. selAsk + 1 & 1 swaps the cursor index: 0 becomes 1
            // and 1 becomes 0.
            fillRectRGB(0, 0, 960, 640, 0x7f000000, 0, 1);

            if (app.selOpt == 3)
            {
                if (japan)
                {
                    sel_window_draw(app, 8, 205,
                                    menu_sel_str_tbl[8],
                                    menu_sel_ans_str_tbl[8],
                                    2, app.selAsk + 1 & 1, 15, 1);
                }
                else
                {
                    sel_window_draw(app, 8, 205,
                                    e_menu_sel_str_tbl[8],
                                    e_menu_sel_ans_str_tbl[8],
                                    2, app.selAsk + 1 & 1, 15, 1);
                }
            }
            else if (japan)
            {
                sel_window_draw(app, 8, 205,
                                menu_sel_str_tbl[9],
                                menu_sel_ans_str_tbl[9],
                                2, app.selAsk + 1 & 1, 15, 1);
            }
            else
            {
                sel_window_draw(app, 8, 205,
                                e_menu_sel_str_tbl[9],
                                e_menu_sel_ans_str_tbl[9],
                                2, app.selAsk + 1 & 1, 15, 1);
            }
        }
    }

    // 5156 
    private void menu_option_ret(GameLib app)
    {
        //------
        if (app.selSubMnu == 0)
        {
            // Leaving the option list persists sys_save first, then reports settings and applies
            // vibration and text speed from the saved values.
            this.data_idx_save(app, app.sys_save, 0, 0, SYS_KEY_BUTTON_ON);

            analytics_setting(app);

            analytics_option_change_chk_exec(app);

            vib_time_set(app, 99);   // 振動再生

            // テキスト表示演出の設定と保存 2014.03.17
            txt_spd_chg(app);

            // The old value in scr_flg[140] must be compared before it is overwritten two lines
            // below; only a change sends the low byte of sys_save[25] to analytics_gameLV_change.
            if (app.scr_flg[140] != app.sys_save[25])
            {
                int quest_num = get_story_quest_num(app);
                analytics_gameLV_change(app, app.sys_save[25] & 0xFF, quest_num, 1);
            }
            app.scr_flg[140] = app.sys_save[25];

            app.chrMakChk = true;

            // Returns to the system menu (selMnu 10) with its cursor on selSys and clears the
            // selection fields shared with other menus before popping this one.
            app.selMnu = 10;
            sel_ctrl_sub_init(app, 2, app.selSys, 5, 2, 1);
            app.sub_cock_draw_cancel_flg = 0;

            if (japan)
            {
                app.menu_title = "SYSTEM";
            }
            else
            {
                app.menu_title = "System";
            }

            app.selGrp = 0;
            app.selOpt = 0;
            app.genCnt = 0;
            app.selEqu = 0;
            kill_menu();
        }
        else // オプション選択肢を戻る場合
        {
            // With a sub-option dialog open, Back closes the dialog only and keeps the option
            // screen.
            app.selSubMnu = 0;
        }
    }

    // 5250 
    private void menu_setting_init(GameLib app)
    {
        // selEqu and genCnt are reused as the pad's x and y offsets, loaded from the stored
        // offset. selAsk picks among Confirm (0), Redo (1) and transparency (2). selItm nonzero
        // means move mode, and selUse is the key-repeat acceleration.
        app.selAsk = 0;
        app.genFlg = 0;
        app.selEqu = shared_data.key_disp_ofs[0].ofsX;
        app.genCnt = shared_data.key_disp_ofs[0].ofsY;
        app.selItm = 0;
        app.selUse = 0;

        if (japan)
        {
            app.menu_title = "位置設定";
        }
        else
        {
            app.menu_title = "Location Settings";
        }

        // From the title only sub_menu_flg is raised; otherwise the control, draw and return
        // handlers are pushed as a menu.
        if (app.title_jump != 0)
        {
            app.sub_menu_flg = 1;
        }
        else
        {
            add_menu(menu_setting_ctrl, menu_setting_draw, menu_setting_ret);
        }
    }

    // 5266 
    private void menu_setting_ctrl(GameLib app)
    {
        // Moves the pad within the square from x 30 to 470 and y 170 to 610, whose base position
        // is lx 30, ly 340, and handles the three buttons. Input is read only while no menu
        // animation runs and the title exit has not begun.
        int i;
        int j;
        int k;
        int b = 0;
        int lx = 30;
        int ly = 340;

        if (app.menu_act_time == 0 && app.title_menu_end_flg == 0)
        {
            if (app.selGrp != 0 || app.title_jump != 0)
            {
                // The three touch buttons arrive as the 0x1C000 bits, read only while none of the
                // 1225 held-key bits are down. Tapping a different button moves the cursor: in
                // touch mode 0 it only plays a sound, otherwise b = 1 acts on it at once. Tapping
                // the current button always acts.
                if (!((app.joyCnt & 1225) != 0) && (app.joyTrg & 0x1C000) != 0)
                {
                    // 操作共通化処理対応 2009.07.30
                    i = get_sc_key_idx(app.joyTrg & 0x1C000);

                    if (i != app.selAsk)
                    {
                        app.selAsk = i;

                        if (this.touch_mode == 0)
                        {
                            snd_req_sub(app, 21, 1);   // タッチ解決後音
                        }
                        else
                        {
                            b = 1;
                        }
                    }
                    else
                    {
                        b = 1;
                    }
                }

                // The pad moves when its drag area is touched, or in move mode when any direction
                // bit in 0xC9 is held.
                if ((app.joy & _KEY_DIR_ANA_ALL2) != 0 || app.selItm != 0 && (app.joy & 0xC9) != 0)
                {
                    // j and k are the pad image size. When sys_save[28] is 3 or
                    // sys_save[KEY_DIR_28] is 1 they are scaled by KEY_ALL_WORK_IDX percent, the
                    // same scale the draw uses.
                    j = get_sys_image_size(2, 0);
                    k = get_sys_image_size(2, 1);

                    if (app.sys_save[28] == 3 || app.sys_save[KEY_DIR_28] == 1)
                    {
                        j = j * KEY_ALL_WORK_IDX / 100;
                        k = k * KEY_ALL_WORK_IDX / 100;
                    }

                    if ((app.joy & _KEY_DIR_ANA_ALL2) != 0)
                    {
                        // Dragging centres the pad on the touch point. Example: touch x 250 and
                        // width 160 give 250 - 80 - 30 = 140, so the pad's left edge is at 170.
                        // The y offset also removes twice screen_ofy.
                        app.selEqu = shared_data.analog_gage_x_w[1] - j / 2 - lx;
                        app.genCnt = shared_data.analog_gage_y_w[1] - k / 2 - ly - screen_ofy * 2;
                    }
                    else
                    {
                        // Each held direction steps 10 + selUse px, and selUse grows to at most
                        // 10, so the step accelerates from 10 to 20. Bit 1 and bit 8 move genCnt
                        // up and down; bit 128 and bit 64 move selEqu left and right.
                        if ((app.joy & 1) != 0)
                        {
                            app.genCnt -= 10 + app.selUse;
                            app.selUse++;

                            if (app.selUse > 10)
                            {
                                app.selUse = 10;
                            }
                        }

                        if ((app.joy & 8) != 0)
                        {
                            app.genCnt += 10 + app.selUse;
                            app.selUse++;

                            if (app.selUse > 10)
                            {
                                app.selUse = 10;
                            }
                        }

                        if ((app.joy & 128) != 0)
                        {
                            app.selEqu -= 10 + app.selUse;
                            app.selUse++;

                            if (app.selUse > 10)
                            {
                                app.selUse = 10;
                            }
                        }

                        if ((app.joy & 64) != 0)
                        {
                            app.selEqu += 10 + app.selUse;
                            app.selUse++;

                            if (app.selUse > 10)
                            {
                                app.selUse = 10;
                            }
                        }
                    }

                    // Clamps the pad inside the square. Example: width 160 and selEqu 400 give 30
                    // + 400 + 160 = 590 > 470, so selEqu becomes 470 - 30 - 160 = 280.
                    if (lx + app.selEqu < 30)
                    {
                        app.selEqu = 30 - lx;
                    }
                    else if (lx + app.selEqu + j > 470)
                    {
                        app.selEqu = 470 - lx - j;
                    }

                    if (ly + app.genCnt < 170)
                    {
                        app.genCnt = 170 - ly;
                    }
                    else if (ly + app.genCnt + k > 610)
                    {
                        app.genCnt = 610 - ly - k;
                    }
                }
                else if (app.selItm == 0 || b == 1)
                {
                    // Bit 0x400 or a touch-button action (b) activates the button under selAsk.
                    if ((app.joyTrg & 0x000000400) != 0 || b == 1)
                    {
                        snd_req_sub(app, 22, 1);

                        // Confirm sets genFlg. From the title the position is applied and saved
                        // here; otherwise menu_setting_ret saves it because genFlg is set.
                        if (app.selAsk == 0)
                        {
                            app.genFlg = 1;

                            if (app.title_jump != 0)
                            {
                                app.genFlg = 0;
                                app.sub_menu_flg = 0;
                                app.selItm = 0;
                                app.selUse = 0;

                                key_pos_chg(app.selEqu, app.genCnt);
                                key_pos_save(app, app.selEqu, app.genCnt);
                            }
                            else
                            {
                                app.selItm = 0;
                                app.selUse = 0;
                                menu_setting_ret(app);
                            }
                        }
                        else if (app.selAsk == 1)
                        {
                            // Redo resets the offset to zero. For a scaled pad, genCnt is set so
                            // the pad's bottom meets y 610: scaled height 80 gives 610 - (340 +
                            // 80) = 190.
                            app.selEqu = 0;
                            app.genCnt = 0;

                            if (app.sys_save[28] == 3 || app.sys_save[KEY_DIR_28] == 1)
                            {
                                app.genCnt = 610 - (340 + get_sys_image_size(2, 1) * KEY_ALL_WORK_IDX / 100);
                            }
                        }
                        else
                        {
                            // The third button cycles sys_save[KEY_DIR_30] through 10, 20 … 100
                            // and wraps 110 back to 10, saving at once.
                            app.sys_save[KEY_DIR_30] += 10;

                            if (app.sys_save[KEY_DIR_30] > 100)
                            {
                                app.sys_save[KEY_DIR_30] = 10;
                            }

                            this.data_idx_save(app, app.sys_save, 0, 0, SYS_KEY_BUTTON_ON);
                        }
                    }
                    else if ((app.joyCnt & 0X00000080) != 0)
                    {
                        snd_req_sub(app, 21, 1);   // タッチ解決後音
                        app.selItm = 1;
                    }
                    else if ((app.joyCnt & 0X00000009) != 0)
                    {
                        snd_req_sub(app, 21, 1);   // タッチ解決後音

                        // Bit 8 moves the cursor forward and bit 1 moves it back, wrapping over
                        // the three entries 0 to 2.
                        if ((app.joyCnt & 0X00000008) != 0)
                        {
                            app.selAsk++;

                            if (app.selAsk > 2)
                            {
                                app.selAsk = 0;
                            }
                        }
                        else
                        {
                            app.selAsk--;

                            if (app.selAsk < 0)
                            {
                                app.selAsk = 2;
                            }
                        }
                    }
                }
                else if ((app.joy & 0xC9) == 0)
                {
                    // Releasing every direction key resets the acceleration, so the next press
                    // starts at 10 px.
                    app.selUse = 0;
                }
            }
        }

        // From the title this method also handles leaving. Once the end flag is set, control
        // passes back to menu_option_ctrl.
        if (app.title_jump != 0 && app.menu_act_time == 0)
        {
            if (app.title_menu_end_flg != 0)
            {
                app.sub_menu_flg = 0;
                app.genFlg = 0;
                app.genCnt = 0;

                menu_option_ctrl(app);
            }
            else if ((app.joyTrg & 0x000000100) != 0)
            {
                if ((app.joyTrg & 0x000000100) == 0)
                {
                    snd_req_sub(app, 22, 1);
                    app.title_menu_end_flg = 1;
                }
                else
                {
                    snd_req_sub(app, 22, 1);   // タッチ解決後音

                    // Back first leaves move mode. A second Back drops the offsets without
                    // key_pos_save and returns the title to "Option".
                    if (app.selItm != 0)
                    {
                        app.selItm = 0;
                    }
                    else
                    {
                        app.genFlg = 0;
                        app.genCnt = 0;
                        app.selEqu = 0;
                        app.sub_menu_flg = 0;

                        if (japan)
                        {
                            app.menu_title = "オプション";
                        }
                        else
                        {
                            app.menu_title = "Option";
                        }
                    }
                }
            }
        }
    }

    // 5372 
    private void menu_setting_draw(GameLib app)
    {
        // Draws the 440 px placement square, the pad sprite at its current offset, the
        // transparency button and the Confirm and Redo buttons. The base position 30, 340 matches
        // the one in menu_setting_ctrl.
        int i;
        int j;
        int k;
        int lvp;
        int lvc;

        // Japanese and English labels for the Confirm and Redo buttons, indexed by button number.
        string[] p = {"決　定", "やりなおし"};

        string[] l = {"Confirm", "Redo"};

        window_draw(app, 6, 8, 948, 74, 4, 1, 100);

        //--
        fillRectRGB(30 - disp_size_ofs, 170 + screen_ofy,
                    440, 440, -855694593, 0, 1);

        // Sprite position is the base plus the offset, adjusted by disp_size_ofs and screen_ofy.
        k = 30 + app.selEqu - disp_size_ofs;
        j = 340 + app.genCnt + screen_ofy;
        lvc = 100;

        // Same scaling condition as in menu_setting_ctrl, so the drawn size matches the size used
        // for clamping.
        if (app.sys_save[28] == 3 || app.sys_save[KEY_DIR_28] == 1)
        {
            lvc = lvc * KEY_ALL_WORK_IDX / 100;
        }

        // The value cycled by the third button, sys_save[KEY_DIR_30], is passed with the sprite
        // request.
        SprReqSub(shared_data.sys_tex_font[2], k, j, -1, -1, -1, -1, 0, 0, lvc, lvc, 0, -1, 0, app.sys_save[KEY_DIR_30], 100);

        // The whole square is the KEY_DIR_ANA_ALL2 region that menu_setting_ctrl tests for
        // dragging.
        sys_key_req(KEY_DIR_ANA_ALL2, 30 - disp_size_ofs, 170 + screen_ofy,
                    440, 440, 1, 2);

        __setColor(app, 16777215);
        setShadowColor(app, 0);

        if (japan)
        {
            drawString_sub(app, "操作パッド、ボタンの透明度設定", 710, 128, 9);
        }
        else
        {
            drawString_sub(app, "Gamepad transparency", 710, 128, 9);
        }

        //--
        lvp = 16;
        k = 0;
        __setColor(app, 16777215);

        // The transparency button is highlighted only when the cursor is on it, sys_save[31] is
        // nonzero and move mode is off. Its id 0x10 and the button ids 0x0E and 0x0F are 14, 15
        // and 16, the three bits of the 0x1C000 mask.
        if (app.selAsk == 2 && app.sys_save[31] != 0 && app.selItm == 0)
        {
            lvp |= 16384;
            __setColor(app, 16776960);
            k = 4;
        }

        draw_win_cur_area(app, 614, 163, 208, 70, lvp, k, 100, 0x00000010);

        // ％表示
        drawString_sub(app, "" + get_str_large_num(app, app.sys_save[44], 1) + "%", 718, 186, 9);

        //--
        __setColor(app, 16777215);
        if (japan)
        {
            drawString_sub(app, "画面左下の操作パッドをお好みの位置へタップ、もしくはドラッグしてください。",
                           480, 16, 9);
            drawString_sub(app, "左の四角いエリア内であればどこでも自由に配置できます。", 480, 46, 9);
        }
        else
        {
            drawString_sub(app, "This can be adjusted as needed by simply tapping or dragging",
                           480, 16, 9);
            drawString_sub(app, "anywhere in the specified area on the left.", 480, 46, 9);
        }

        // Confirm and Redo sit at x 564, y 343 and 453, with the same highlight rule as the
        // transparency button.
        for (i = 0; i < 2; i++)
        {
            k = 564;
            j = 343 + i * 110;
            lvp = 8;
            lvc = 0;
            __setColor(app, 16777215);

            if (i == app.selAsk && app.sys_save[31] != 0 && app.selItm == 0)
            {
                lvp |= 16384;
                __setColor(app, 16776960);
                lvc = 4;
            }

            draw_win_cur_area(app, k, j, 310, 70, lvp, lvc, 100, 0x0000000E + i);

            if (japan)
            {
                drawString_sub(app, p[i], k + 155, j + 23, 9);
            }
            else
            {
                drawString_sub(app, l[i], k + 155, j + 23, 9);
            }
        }
    }

    // 5491 
    private void menu_setting_ret(GameLib app)
    {
        // In move mode Back only leaves move mode. Otherwise the position is applied and saved
        // only if Confirm set genFlg, and then the shared fields are cleared and the menu is
        // popped.
        if (app.selItm != 0)
        {
            app.selItm = 0;
        }
        else
        {
            if (app.genFlg != 0)
            {
                key_pos_chg(app.selEqu, app.genCnt);
                key_pos_save(app, app.selEqu, app.genCnt);
            }

            if (japan)
            {
                app.menu_title = "オプション";
            }
            else
            {
                app.menu_title = "Option";
            }
            app.genFlg = 0;
            app.genCnt = 0;
            app.selEqu = 0;
            kill_menu();
        }
    }

    // 5569 
    private void menu_help_init(GameLib app)
    {
        // Resets help indices, puts the selection group at 3 and requests a resource unload.
        app.sftKeyChg = 3;
        app.sftKeyChg2 = 0;
        app.help_idx = app.help_sub_idx = 0;
        app.help_idx_sta = 0;
        app.selGrp = 3;

        GSYS.res_unload_req_flg = 1;

        // Inside the game the help handlers are pushed as a menu; from the title, sftKeyChg2 31
        // and gamPha 18 are set instead.
        if (app.title_jump == 0)
        {
            add_menu(menu_help_ctrl, menu_help_draw, menu_help_ret);
            app.sub_cock_draw_cancel_flg = 1;
        }
        else
        {
            app.sftKeyChg2 = 31;
            app.gamPha = 18;
        }

        sel_ctrl_sub_init(app, 2, app.help_sub_idx, 10, 2, 1);
        app.sys_menu_pha = 0;
        // -1 and zero leave the help list's analog scroll at rest.
        app.help_idx_ana_y = -1;
        app.help_idx_ana_spd = 0;
        app.genCnt = 0;

        if (japan)
        {
            app.menu_title = "ヘルプ";
        }
        else
        {
            app.menu_title = "Help";
        }
    }
}
