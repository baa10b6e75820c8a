/*
 * Runs one update-and-draw pass of the game as a state machine keyed on app.gamPha, with nested
 * sub-steps in app.gamMod, app.proPha and app.genFlg. Each call first ticks counters, skips the
 * very first call, blanks the screen while requested and reads input. An open dialog takes the
 * call next, then staged resource loading driven by get_res_mode_tbl; both return before the phase
 * switch. Otherwise sysTim advances and the switch runs the current screen, from startup, data
 * download, logo and title to map, battle, game over and menus. Phases hand off by writing gamPha,
 * usually through a setup case that falls into its running case, and most cases end in the default
 * case, which applies pending soft key labels.
 */
using System;
using System.IO;
using UnityEngine;

public partial class gameSystem
{
    /// <summary>
    /// Works only on the shared state in app and on fields of this class, and returns nothing;
    /// errors are reported by setting shared_data.err_code and returning early. The order of the
    /// guards below matters: init skip, screen blanking, game_center_ctrl, dialog and resource
    /// loading each end the call before the phase switch, so a phase's code only runs when none of
    /// them claimed the call.
    /// </summary>
    private void paint_sub(GameLib app)
    {
        // msg_show_flg counts down by one per call while positive and leaves msg_skip_wait alone;
        // only once it has reached zero is msg_skip_wait put back to 5 on every call.
        if (msg_show_flg > 0)
        {
            msg_show_flg--;
        }
        else
        {
            msg_skip_wait = 5;
        }
        // The first call after init_flg is cleared only sets the flag and returns, so nothing is
        // drawn, read or advanced until the second call.
        if (app.init_flg == 0)
        {
            app.init_flg = 1;
            return;
        }
        // While back_draw_cnt is positive the whole 960x640 area is cleared to black and the call
        // ends, one count per call; for example back_draw_cnt 3 gives three blank calls before
        // normal processing resumes. The default case repeats the black fill if the count is still
        // positive there.
        if (back_draw_cnt > 0)
        {
            __setColor(app, 0);
            _fillRect(0, 0, 960, 640);
            back_draw_cnt--;
            return;
        }

        // A nonzero result from game_center_ctrl ends the call before input is read, so neither
        // the dialog nor any phase runs on that call.
        if (game_center_ctrl(app) != 0)
        {
            return;
        }
        // The font goes back to size 24 before every call's input and drawing, so phases that
        // switch to another size, such as game over or the clear notice, only need to restore it
        // within their own drawing.
        setFont(0, 24);
        key_proc(app);
        // chr_soubi_keep only runs while keep_data_chk_start is nonzero; the same flag gates
        // ijyou_soubi_chk in the default case, and both title setup cases clear it.
        if (app.keep_data_chk_start != 0)
        {
            chr_soubi_keep(app);
        }
        // These three flags are cleared at the start of every call; the phases that need them set
        // them again within the call, as map loading does with ad_banner_request_cancel.
        zoom_normal_flg = 0;
        ad_banner_request_cancel = 0;
        interstitial_request_end_flg = 0;

        // All locals are declared once for the whole switch and reused by many phases with
        // different meanings; nothing in them survives between calls, so any state a phase needs
        // later must be stored on app or on the class.
        int i, j, k;
        int sel;
        int decide;
        int choice;
        int tapped;
        int usable;
        long tapKey;
        int left, top, x, y, width, height;
        int winFlg, curFlg, strFlg;
        int textY, lineH, urlY, padX, padY, urlWidth;
        int count;
        int fading;
        int found, choices;
        int progress, barLen;
        int total, done;
        int compact, offsetY;
        int alpha;
        int btnW, btnH, btnX, btnY, btnStep;
        int tapIdx;
        int savedBai;
        int startSel, initSel;
        bool hasSave;
        long seedX, seedY, seedZ, seedW;
        int[] logoTbl;
        string name, name2, path;
        string appUrl, webUrl;
        DateTime now;

        // An open dialog owns the call: it is redrawn each time, and a trigger in mask 33792
        // closes it and restores state. Either way the method returns here, so the phase switch
        // and the sysTim increment do not run while a dialog is up.
        if (app.dialogFlg != 0)
        {
            dialog(app, "rewrite");
            if ((app.joyTrg & 33792L) != 0L)
            {
                // When the dialog closes over the map phase (KEY_DIR_SC_DN) or phase 10,
                // not_flip_cnt is set to 2.
                if (((app.gamPha == KEY_DIR_SC_DN) || (app.gamPha == 10)))
                {
                    app.not_flip_cnt = 2;
                }
                // The main dialog sub string and both slots of dia_sub_str are cleared, so
                // dia_sub_str must have at least two entries.
                app.diaSubStr = string.Empty;

                i = 0;
                while (i < 2)
                {
                    app.dia_sub_str[i] = string.Empty;
                    i++;
                }
                app.dia_sub_str_col_num = 0;
                app.map_rewrite_flg = 1;
                app.dialogFlg = 0;
                app.dialog_disp_flg = 0;
                // joy_wait 5 and the restored sysTim take effect on the next call; sysTim was not
                // advanced while the dialog held the call, since this branch returns before the
                // increment.
                app.joy_wait = 5L;
                app.sysTim = app.diaTim;
                // Copying sftKeyNum into sftKeyChg and zeroing sftKeyNum makes the default case
                // rewrite soft label 0 the next time it runs, because the two no longer match
                // unless the saved value was 0. With mnuFlg bit 0x80000 set, label 1 is forced to
                // KEY_DIR_7 and target selection is reset over player_max entries.
                if ((app.mnuFlg & 0x80000) != 0)
                {
                    app.sftKeyChg = app.sftKeyNum;
                    app.sftKeyNum = 0;
                    app.sftKeyChg2 = KEY_DIR_7;
                    app.sftKeyNum2 = KEY_DIR_7;
                    sel_ctrl_init(app, 2, app.selUse, app.player_max);
                    drag_ctrl_wait_set(0, 5);
                }
                else
                {
                    // Outside that menu mode both labels are saved the same way for a later
                    // rewrite, and the drag wait is reset before checking whether an item or skill
                    // use was in progress.
                    app.sftKeyChg = app.sftKeyNum;
                    app.sftKeyNum = 0;
                    app.sftKeyChg2 = app.sftKeyNum2;
                    app.sftKeyNum2 = 0;
                    drag_ctrl_wait_set(0, 5);
                    // When the dialog closed during an item or skill use, usable becomes 1 only if
                    // the use can go on; in that case target selection is set up again, and
                    // otherwise the whole use state is dropped below. A confirm sound is played in
                    // either case.
                    if (app.item_use_mode != 0)
                    {
                        snd_req_sub(app, KEY_DIR_8, 1);
                        usable = 0;
                        if ((((app.item_use_mode == 1) || (app.item_use_mode == 2)) || (app.item_use_mode == 7)))
                        {
                            // For modes 1, 2 and 7 the item must still be held according to
                            // get_have_item_num; mode 2 limits the target choice to 2 entries,
                            // modes 1 and 7 to player_max.
                            if (get_have_item_num(app, app.use_item_num, 0) != 0)
                            {
                                usable = 1;
                                if (app.item_use_mode == 2)
                                {
                                    sel_ctrl_init(app, 1, app.selUse, 2);
                                }
                                else
                                {
                                    sel_ctrl_init(app, 1, app.selUse, app.player_max);
                                }
                            }
                        }
                        else if ((app.item_use_mode == 5) || (app.item_use_mode == 6))
                        {
                            // For modes 5 and 6 the use stays valid without re-selecting a target
                            // when parameter 6 of the shown character is zero or less, or when
                            // that character's word at scr_hensu[0x360 + id] has any bit of mask
                            // 263168; the character id is scr_hensu[0x10d + show_chr].
                            if ((chr_para_get(app, app.scr_hensu[0x10d + app.show_chr], 6) <= 0) || ((app.scr_hensu[0x360 + app.scr_hensu[0x10d + app.show_chr]] & 263168) != 0))
                            {
                                usable = 1;
                            }
                            else if (app.scr_hensu[0x19a + app.use_item_chr] >= ace_shouhi_sp_get(app, btl_narabi_idx_get(app, app.use_item_chr), skill_data_tbl[app.use_item_num][0], app.use_item_num))
                            {
                                usable = 1;
                                if (app.item_use_mode == 6)
                                {
                                    sel_ctrl_init(app, 1, app.selUse, 2);
                                }
                                else
                                {
                                    sel_ctrl_init(app, 1, app.selUse, app.player_max);
                                }
                            }
                        }
                        // The use cannot go on: mask -8321 clears bits 0x2000 and 0x80 of mnuFlg,
                        // the item and user become -1 and the mode and wait 0. selSys goes back to
                        // 0 only when no items are held.
                        if (usable == 0)
                        {
                            app.mnuFlg &= -8321;
                            app.use_item_num = -1;
                            app.use_item_chr = -1;
                            app.item_use_mode = 0;
                            app.use_item_wait_cnt = 0;
                            if (app.have_item_list_max <= 0)
                            {
                                app.selSys = 0;
                            }
                            app.sub_cock_draw_cancel_flg = 0;
                        }
                    }
                }
            }
            return;
        }
        // Staged resource loading: each call runs one step from row get_res_mode_tbl[get_res_mode
        // - 1], moves get_res_mode_idx on, draws the loading screen and returns before the phase
        // switch. get_res_mode is 1-based, so 0 means no loading is in progress and mode 1 reads
        // the first row.
        if (app.get_res_mode != 0)
        {
            shared_data.sys_window_flg = KEY_DIR_18;
            // Step codes in a row: 1 resets the gauge and syncs curTim to sysTim, 2, 7 and 9 set
            // draw_gage_len to 90, 270 and 360, 3 checks space and loads fonts with the gauge at
            // 180, 8 waits on coroutine_pha, and 4 ends the row. Codes 5, 6, 10 and any other
            // value only advance the index.
            switch (get_res_mode_tbl[app.get_res_mode - 1][(int)app.get_res_mode_idx])
            {
                case 5:
                case 6:
                    break;
                case 1:
                    app.curTim = app.sysTim;
                    app.draw_gage_len = 0;
                    break;
                case 2:
                    app.draw_gage_len = 90;
                    break;
                case 3:
                    // Step 3 needs check_free_size to accept 0x64000; if it does not, err_code 2
                    // is set and the call returns before the index moves, so the loading stays on
                    // this step.
                    if (check_free_size(app, 0x64000) == 0)
                    {
                        shared_data.err_code = 2;
                        return;
                    }
                    char_font_set(app, 1);
                    char_font_set(app, 2);
                    app.datIni = 1;
                    app.draw_gage_len = 180;
                    break;
                case 7:
                    app.draw_gage_len = 270;
                    break;
                case 9:
                    app.draw_gage_len = 360;
                    break;
                // While coroutine_pha is 1 the index is stepped back here and forward again below,
                // so step 8 repeats on every call until the coroutine leaves that state.
                case 8:
                    if (coroutine_pha == 1)
                    {
                        app.get_res_mode_idx--;
                    }
                    break;
                case 10:
                    break;
                default:
                    break;
            }
            // The end code 4 is never passed: the index stays on it until the exit test below
            // succeeds.
            if (get_res_mode_tbl[app.get_res_mode - 1][(int)app.get_res_mode_idx] != 4)
            {
                app.get_res_mode_idx++;
            }
            // Mode 1 (startup) draws nothing; other modes clear the screen to white when
            // scr_flg[0x65] is 2 and to black otherwise, and show the now-loading animation only
            // when scr_flg[0x65] is 0.
            if (app.get_res_mode != 1)
            {
                if (app.scr_flg[0x65] == 2)
                {
                    __setColor(app, 0xffffff);
                }
                else
                {
                    __setColor(app, 0);
                }
                _fillRect(0, 0, 960, 640);
                if (app.scr_flg[0x65] == 0)
                {
                    draw_now_loading(app, app.curTim, icade_col_par_get_sub(1, app.curTim));
                }
            }
            // Loading ends only when the end code is reached and sysTim and curTim agree modulo 8;
            // for example sysTim 13 and curTim 21 both give 5. Then the mode and index reset, bit
            // 32 of sys_window_flg is cleared (mask -33) and sysTim takes curTim's value, so the
            // normal timer continues from the loading count.
            if ((get_res_mode_tbl[app.get_res_mode - 1][(int)app.get_res_mode_idx] == 4) && (app.sysTim % 8 == app.curTim % 8))
            {
                app.get_res_mode = 0;
                app.get_res_mode_idx = 0;
                shared_data.sys_window_flg &= -33;
                app.sysTim = app.curTim;
            }
            // curTim counts calls spent loading and drives the loading animation; outside loading
            // it is recomputed from sysTim below.
            app.curTim++;
            return;
        }
        // sysTim advances once per call that reaches the phase switch. curTim and curTim2 cycle
        // through 0, 1, 2 at half and quarter speed; for example sysTim 10 gives curTim (10/2)%3 =
        // 2 and curTim2 (10/4)%3 = 2.
        app.sysTim++;

        app.curTim = (app.sysTim / 2) % 3;
        app.curTim2 = (app.sysTim / 4) % 3;

        app.key_pad_chg_draw = 0;
        // While pad_chg_wait is nonzero the touch position and the player's next-move target are
        // cleared on every call, and only then does the wait count down.
        if (app.pad_chg_wait != 0)
        {
            touch_pos_clr();
            ply_next_pos_init(app);
            app.pad_chg_wait--;
        }

        // Setup cases write gamPha and use goto case to run the next phase in the same call;
        // running cases end with goto default so the soft key update and equipment check always
        // follow.
        switch (app.gamPha)
        {
            //Setup
            case 0:
                // Both soft labels are cleared and their change requests set to -1, so the default
                // case leaves them blank during startup; the screen is blacked out and white
                // chosen for any text.
                _setSoftLabel(app, 0, string.Empty);
                app.sftKeyChg = -1;
                app.sftKeyNum = 0;
                _setSoftLabel(app, 1, string.Empty);
                app.sftKeyChg2 = -1;
                app.sftKeyNum2 = 0;
                __setColor(app, 0);
                _fillRect(0, 0, 960, 640);
                __setColor(app, 0xffffff);
                // gamMod steps through startup one sub-step per call: 0 checks storage and moves
                // to KEY_DIR_6, 20 opens the record store, 3 reads the system save, 1 marks a new
                // save, and 2 hands over to staged loading and the next phase.
                switch (app.gamMod)
                {
                    case 0:     //Starting checks
                        shared_data.sys_window_flg = 2;
                        // If no error has been recorded and file_free_size returns 0, err_code 1
                        // is set and the call ends; an error code already present is kept and
                        // startup carries on.
                        if ((shared_data.err_code == 0) && (file_free_size(app) == 0))
                        {
                            shared_data.err_code = 1;
                            return;
                        }
                        app.gamMod = KEY_DIR_6;
                        break;

                    case 20:    //Start data loading
                        // An error left by _initRecordStore ends the call with gamMod unchanged,
                        // so the same sub-step runs again on the next call.
                        _initRecordStore(app);
                        if (shared_data.err_code != 0)
                        {
                            return;
                        }
                        else
                        {
                            app.gamMod = 3;
                            break;
                        }

                    case 3:     //Saved data check
                        // The first sys_save.Length bytes of record 0 are read into any_buff only
                        // to test byte 0; a zero there, or gamIniFlg, means the system save is
                        // treated as absent.
                        data_idx_load(app, app.any_buff, 0, app.sys_save.Length);
                        if ((app.gamIniFlg) || (app.any_buff[0] == 0))
                        {
                            app.gamIniFlg = false;
                            // Absent save: scr_flg (0x7d0 = 2000 entries), scr_hensu (0xfa0 =
                            // 4000), three 121-entry blocks of tmp_hensu (363 entries in all) and
                            // every kakin_hensu entry are zeroed, and gamMod 1 will write the save
                            // marker.
                            for (i = 0; i < 0x7d0; i++)
                            {
                                app.scr_flg[i] = 0;
                            }
                            for (i = 0; i < 0xfa0; i++)
                            {
                                app.scr_hensu[i] = 0;
                            }
                            for (i = 0; i < 3; i++)
                            {
                                for (j = 0; j < 121; j++)
                                {
                                    app.tmp_hensu[(i * 121) + j] = 0;
                                }
                            }
                            for (i = 0; i < app.kakin_hensu.Length; i++)
                            {
                                app.kakin_hensu[i] = 0;
                            }
                            app.gamMod = 1;
                            snd_vol_chg(app);
                        }
                        else
                        {
                            // Existing save: sys_save is loaded and volume applied, then two
                            // 16-bit key positions are rebuilt low byte first; for example byte
                            // 200 = 0x34 and byte 0xc9 = 0x12 give 0x1234 for the first argument,
                            // and bytes 0xca and 0xcb form the second.
                            data_idx_load(app, app.sys_save, 0, app.sys_save.Length);
                            snd_vol_chg(app);
                            key_pos_chg((((app.sys_save[0xc9] & 0xff) << 8) | (app.sys_save[200] & 0xff)), (((app.sys_save[0xcb] & 0xff) << 8) | (app.sys_save[0xca] & 0xff)));
                            // Four 32-bit generator seeds are stored four bytes apart at offsets
                            // 110, 0x72, 0x76 and 0x7a; masking with 0xffffffff keeps each one as
                            // a non-negative long.
                            seedX = bdat_get(app, app.sys_save, 110, 4) & 0xffffffffL;
                            seedY = bdat_get(app, app.sys_save, 0x72, 4) & 0xffffffffL;
                            seedZ = bdat_get(app, app.sys_save, 0x76, 4) & 0xffffffffL;
                            seedW = bdat_get(app, app.sys_save, 0x7a, 4) & 0xffffffffL;
                            // When all four seeds are zero, the generator in slot 1 is seeded from
                            // the current millisecond plus 1 (so 1 to 1000), and its resulting
                            // four-part state is written back to the same offsets and saved, so
                            // later starts restore it instead of reseeding.
                            if ((((seedX == 0L) && (seedY == 0L)) && (seedZ == 0L)) && (seedW == 0L))
                            {
                                now = DateTime.Now;
                                set_seed(app, 1, now.Millisecond + 1);
                                bdat_set(app, app.sys_save, 110, (int)(app.srnd_x[1] & 0xffffffffL), 4);
                                bdat_set(app, app.sys_save, 0x72, (int)(app.srnd_y[1] & 0xffffffffL), 4);
                                bdat_set(app, app.sys_save, 0x76, (int)(app.srnd_z[1] & 0xffffffffL), 4);
                                bdat_set(app, app.sys_save, 0x7a, (int)(app.srnd_w[1] & 0xffffffffL), 4);
                                data_idx_save(app, app.sys_save, 0, 0, SYS_KEY_BUTTON_ON);
                            }
                            else
                            {
                                set_seed(app, 1, seedX, seedY, seedZ, seedW);
                            }
                            // Byte 0 of sys_save picks the next step: zero passes through gamMod
                            // 1, which sets it, and any other value goes straight to 2.
                            if (app.sys_save[0] == 0)
                            {
                                app.gamMod = 1;
                            }
                            else
                            {
                                app.gamMod = 2;
                            }
                        }
                        // The gauge display flag is turned on for the next steps and cleared again
                        // when step 2 hands over.
                        app.gage_disp_flg = 1;
                        break;

                    case 1:     //New
                        // sys_save[0] is written and saved only when it is not already 1, so
                        // repeated passes do not write the record again.
                        if (app.sys_save[0] != 1)
                        {
                            app.sys_save[0] = 1;
                            data_idx_save(app, app.sys_save, 0, 0, SYS_KEY_BUTTON_ON);
                        }
                        app.gamMod = 2;
                        break;

                    case 2:     //Continued
                        // Staged loading mode 1 starts at its first step; from the next call the
                        // loading branch near the top runs until its row ends, and only then is
                        // the phase chosen here reached.
                        app.get_res_mode = 1;
                        app.get_res_mode_idx = 0;
                        app.draw_gage_len = 0;
                        // sys_save[KEY_DIR_MOVE] is set to 1 when the analytics choice is made in
                        // phase 111, so zero sends the player through the opening notice (78) and
                        // any other value goes straight to the data check (60).
                        if (app.sys_save[KEY_DIR_MOVE] == 0)
                        {
                            app.gamPha = 78;
                        }
                        else
                        {
                            app.gamPha = 60;
                        }
                        app.gage_disp_flg = 0;
                        app.fade_cnt = -1;
                        shared_data.key_spr_not_draw = 1;
                        analytics_setting(app);
                        // iCade button data is initialised only when icade_btn_data_init_chk asks
                        // for it, the work data is always refreshed, and icade_active follows
                        // sys_save[0x65]; title setup repeats the same sequence.
                        if (icade_btn_data_init_chk())
                        {
                            icade_btn_data_init();
                        }
                        icade_joy_data_work_set();
                        if (app.sys_save[0x65] != 0)
                        {
                            icade_active = true;
                        }
                        else
                        {
                            icade_active = false;
                        }
                        icade_key_csr_init();
                        break;
                }
                // Startup never enters another phase in the same call; the next sub-step runs on
                // the next call.
                goto default;

            //Opening
            case 78:
                // time_f records the real time at which the notice appeared, and genCnt 0 means no
                // fade-out has started.
                _setSoftLabel(app, 0, string.Empty);
                app.sftKeyChg = -1;
                app.sftKeyNum = 0;
                app.time_f = UnityEngine.Time.time;
                app.gamPha = 79;
                app.genCnt = 0;
                app.gamIniFlg2 = false;
                goto case 79;

            case 79:
                // The notice box is 860x320 at left KEY_DIR_ANA_ALL and top 160, filled with a
                // red-to-black gradient in its top half and black-to-red in the bottom half before
                // the window frame is drawn.
                left = KEY_DIR_ANA_ALL;
                top = 160;
                fillRectGradationRGB(left, top, 860, 160, 0xff0000, 0, 100, 100, 0);
                fillRectGradationRGB(left, top + 160, 860, 160, 0, 0xff0000, 100, 100, 0);
                window_draw(app, left, top, 860, 320, 8, 5, 100);
                __setColor(app, 0xffff00);
                setShadowColor(app, 0);
                // Entry 0 of the message table is the heading, drawn yellow at y 186; entries from
                // 1 are drawn at 154 + j * KEY_DIR_22, white up to entry 9 and red from entry 10.
                // The English table goes through the same steps.
                if (japan == true){
                    drawString_sub(app, shokai_msg_str[0], 480, 186, 9);
                    count = shokai_msg_str.Length;
                    j = 1;
                    while (j < count)
                    {
                        __setColor(app, 0xffffff);
                        if (j >= 10)
                        {
                            __setColor(app, 0xff0000);
                        }
                        drawString_sub(app, shokai_msg_str[j], 480, 154 + (j * KEY_DIR_22), 9);
                        j++;
                    }
                } else {
                    drawString_sub(app, e_shokai_msg_str[0], 480, 186, 9);
                    count = e_shokai_msg_str.Length;
                    j = 1;
                    while (j < count)
                    {
                        __setColor(app, 0xffffff);
                        if (j >= 10)
                        {
                            __setColor(app, 0xff0000);
                        }
                        drawString_sub(app, e_shokai_msg_str[j], 480, 154 + (j * KEY_DIR_22), 9);
                        j++;
                    }
                }
                // Input is ignored until 3 seconds of real time have passed since time_f. After
                // that a full-screen tap key 14 is registered and an arrow bobbing over five
                // positions is drawn, and a trigger in mask 17408 starts a five-call fade-out.
                if (UnityEngine.Time.time - app.time_f >= 3f){
                    if (app.genCnt == 0){
                        sys_key_req(14, -screen_ofx, -screen_ofy, screen_width, screen_height, 1, 2);
                        draw_ptn(app, 281, 0x352, 400 + ((app.sysTim / 4) % 5));
                        if ((app.joyTrg & 17408L) != 0L )
                        {
                            app.genCnt = 5;
                        }
                    } else {
                        // Fade-out alpha goes in the top byte of the ARGB colour and rises by 51
                        // per call: genCnt 5 gives 0, 4 gives 51 and 1 gives 204. When genCnt
                        // reaches 0 the consent setup phase 110 follows.
                        fillRectRGB(0, 0, 960, 640, 0 | ((0xff * (5 - app.genCnt) / 5) & 0xff) << 0x18, 0x00, 1);
                        app.genCnt--;
                        if (app.genCnt == 0){
                            app.gamPha = 110;
                        }
                    }
                }
                goto default;

            // Consent setup: two choices with the cursor on 0, and genFlg 1 with genCnt 5 start a
            // five-call fade-in before any input is taken.
            case 110:   //Analytics consent
                _setSoftLabel(app, 0, string.Empty);
                app.sftKeyChg = -1;
                app.sftKeyNum = 0;
                app.gamPha = 111;
                app.genFlg = 1;
                app.genCnt = 5;
                app.selAsk = 0;
                sel_ctrl_init(app, 0, app.selAsk, 2);
                goto case 111;

            // genFlg steps the consent screen: 1 fades in, 2 waits for the first choice, 0 is
            // normal selection, and 3 upward is a short delay after deciding, after which genFlg 0
            // with genCnt 5 fades out to phase 0x3c.
            case 111:
                decide = 0;
                tapKey = 0L;
                left = -screen_ofx;
                top = 0;
                width = screen_width;
                height = 640;
                fillRectGradationRGB(left, top, width, height / 2, 0xff0000, 0, 100, 100, 0);
                fillRectGradationRGB(left, top + height / 2, width, height / 2, 0, 0xff0000, 100, 100, 0);
                window_draw(app, left, top, width, height, 8, 5, 100);
                textY = KEY_DIR_ANA_ALL;
                lineH = KEY_DIR_22;
                __setColor(app, 0xffffff);
                setShadowColor(app, 0);
                if (japan == true){
                    count = analytics_qes_msg_str.Length;
                    for (i = 0; i < count; i++){
                        drawString_sub(app, analytics_qes_msg_str[i], 480, textY + (i * lineH), 9);
                    }
                } else {
                    count = e_analytics_qes_msg_str.Length;
                    for (i = 0; i < count; i++){
                        drawString_sub(app, e_analytics_qes_msg_str[i], 480, textY + (i * lineH), 9);
                    }
                }
                // The privacy link is drawn five lines below the top of the text; its tap area 24
                // is the text width plus 10 on each side and one line high, centred on x 480, and
                // a 2-pixel underline is drawn 4 below the text height.
                urlY = textY + (5 * lineH);
                padX = 10;
                padY = 4;
                urlWidth = get_str_width(analytics_privacy_url);
                width = urlWidth + (padX * 2);
                height = lineH;
                x = (960 - width) / 2;
                y = urlY - padY;
                sys_key_req(24, x, y, width, height, 1, 2);
                __setColor(app, 0xffff);
                drawString_sub(app, analytics_privacy_url, 480, urlY, 9);
                width = urlWidth;
                height = 2;
                padY = 4;
                x = (960 - width) / 2;
                y = (urlY + str_getHeight()) + padY;
                _fillRect(x, y, width, height);
                // The highlight is shown only in genFlg 0 or from 3 up, so no cursor appears
                // during the fade-in or while waiting in genFlg 2; from 3 up the window also gets
                // bit 0x100000. Boxes are 0x2ac (684) wide and 60 tall, centred, starting at y 460
                // and spaced 60 + KEY_DIR_6.
                for (i = 0; i < app.selMax; i++){
                    winFlg = 8;
                    curFlg = 0;
                    __setColor(app, 0xffffff);
                    if (i == app.selAsk){
                        if ((app.genFlg == 0) || (app.genFlg >= 3)){
                            winFlg = 0x4008;
                            if (app.genFlg >= 3)
                            {
                                winFlg |= 0x100000;
                            }
                            __setColor(app, 0xffff00);
                            curFlg = 4;
                        }
                    }
                    // Tap keys 14 and 15 are registered only while genCnt is 0, so taps during a
                    // fade hit no button.
                    if (app.genCnt == 0)
                    {
                        tapKey = 14L + i;
                    }
                    width = 0x2ac;
                    height = 60;
                    x = (960 - width) / 2;
                    y = 460 + (i * (height + KEY_DIR_6));
                    draw_win_cur_area(app, x, y, width, height, winFlg, curFlg, 100, tapKey);
                    if (japan == true){
                        drawString_sub(app, analytics_qes_str[i], x + (width / 2), y + (height / 2) - 10, 9);
                    } else {
                        drawString_sub(app, e_analytics_qes_str[i], x + (width / 2), y + (height / 2) - 10, 9);
                    }
                }
                if (app.genCnt == 0){
                    // A tap in mask 49152 with no key of mask 1225 held picks the tapped row;
                    // tapping the row already selected decides, and in genFlg 2 the first tap on a
                    // new row also decides at once.
                    if (((app.joyCnt & 1225L) == 0L) && ((app.joyTrg & 49152L) != 0L)){    //Touch
                        sel = app.selAsk;
                        app.selAsk = get_sc_key_idx(app.joyTrg & 49152L);
                        if (sel == app.selAsk){
                            decide = 1;
                        } else {
                            snd_req_sub(app, KEY_DIR_7, 1);
                            sel_ctrl_init(app, 0, app.selAsk, app.selMax);
                            if (app.genFlg == 2){
                                decide = 1;
                            }
                        }
                    }
                    // The select key decides only in genFlg 0; in genFlg 2 a trigger on bit 1 or
                    // bit 8 picks choice 0 or 1 and moves to genFlg 0, so a first keypress only
                    // places the cursor.
                    if (((app.joyTrg & _KEY_DIR_SELECT) != 0L) && (app.genFlg == 0)){
                        decide = 1;
                    }
                    // Choice 0 stores 0 and any other choice stores 1 in sys_save[KEY_DIR_SHARP],
                    // and sys_save[KEY_DIR_MOVE] = 1 records that the question was answered, so
                    // startup skips this screen later. The saved choice is applied by
                    // analytics_setting before the delay starts.
                    if (decide != 0){
                        snd_req_sub(app, KEY_DIR_8, 1);
                        if (app.selAsk == 0){
                            app.sys_save[KEY_DIR_SHARP] = 0;
                        } else {
                            app.sys_save[KEY_DIR_SHARP] = 1;
                        }
                        app.sys_save[KEY_DIR_MOVE] = 1;
                        data_idx_save(app, app.sys_save, 0, 0, SYS_KEY_BUTTON_ON);
                        app.genCnt = 5;
                        analytics_setting(app);
                        app.genFlg = 3;
                    } else if ((app.joyTrg & 16777216L) != 0L){
                        if (japan == true){
                            Application.OpenURL(analytics_privacy_url);
                        } else {
                            Application.OpenURL(e_analytics_privacy_url);
                        }
                    } else if (app.genFlg == 2){
                        if ((app.joyTrg & 1L) != 0L ){
                            app.selAsk = 0;
                            app.genFlg = 0;
                        }
                        else if ((app.joyTrg & 8L) != 0L){
                            app.selAsk = 1;
                            app.genFlg = 0;
                        }
                        if (app.genFlg == 0){
                            snd_req_sub(app, KEY_DIR_7, 1);
                            sel_ctrl_init(app, 0, app.selAsk, 2);
                        }
                    } else if(app.genFlg == 0){
                        app.selAsk = sel_ctrl(app);
                    }
                } else if (app.genFlg == 1){
                    // Fade-in: alpha starts at 255 for genCnt 5 and drops by 51 per call; at
                    // genCnt 0 genFlg becomes 2 and input is accepted.
                    fillRectRGB(0, 0, 960, 640, 0 | (((0xff * app.genCnt) / 5) & 0xff) << 0x18, 0x00, 1);
                    app.genCnt--;
                    if (app.genCnt == 0){
                        app.genFlg = 2;
                    }
                } else if (app.genFlg >= 3){
                    app.genFlg++;
                    if (app.genFlg >= KEY_DIR_2){
                        app.genFlg = 0;
                    }
                } else {
                    // Fade-out alpha rises from 0 by 51 per call; at genCnt 0 the phase becomes
                    // 0x3c, which is 60, the data check setup.
                    fillRectRGB(0, 0, 960, 640, 0 | (((0xff * (5 - app.genCnt)) / 5) & 0xff) << 0x18, 0x00, 1);
                    app.genCnt--;
                    if (app.genCnt == 0){
                        app.gamPha = 0x3c;
                    }
                }
                goto default;

            // Data check setup: sub-step KEY_DIR_8, the native plugin is started, the download
            // name and size are set, fade_cnt starts at 0 and no coroutine request is pending
            // (-1).
            case 60:    //Data check start
                app.gamMod = KEY_DIR_8;
                app.gamPha = 0x3d;

                Binding.exe_plugin_init();

                dl_fname = "data";
                dl_all_size = 5;
                app.fade_cnt = 0;
                coroutine_make_flg_req = -1;
                goto case 0x3d;

            // Each call clears to black and runs one gamMod sub-step; fading marks sub-steps that
            // end by drawing the start screen with a black overlay.
            case 0x3d:
                decide = 0;
                fading = 0;
                __setColor(app, 0);
                _fillRect(0, 0, 960, 640);
                switch (app.gamMod){
                    //Fade
                    case 33:
                        // Fade step: fade_cnt counts to 5, then the sub-step switches to
                        // gamModNext, or the phase to 2 when gamModNext is KEY_DIR_20. A coroutine
                        // request queued in coroutine_make_flg_req is only handed to
                        // coroutine_make_flg when the fade completes, and the queue goes back to
                        // -1.
                        fading = 1;
                        app.fade_cnt++;
                        if (app.fade_cnt >= 5)
                        {
                            if (app.gamModNext == KEY_DIR_20)
                            {
                                app.gamPha = 2;
                            }
                            else
                            {
                                app.gamMod = app.gamModNext;
                                if (coroutine_make_flg_req >= 0)
                                {
                                    coroutine_make_flg = coroutine_make_flg_req;
                                    coroutine_make_flg_req = -1;
                                }
                            }
                            fading = 0;
                        }
                        break;

                    case 22:    //Starting data check
                        // Download counters and the per-file queue are reset for all
                        // sub_download_file_tbl.Length data files before the storage scan.
                        fading = 1;
                        data_download_idx = 0;
                        data_download_max = 0;
                        data_download_retry_cnt = 0;
                        data_download_progress = 0;
                        data_download_progress_add = 0;
                        for (j = 0; j < sub_download_file_tbl.Length; j++)
                        {
                            data_download_tbl[j] = 0;
                        }
                        app.gamMod = KEY_DIR_9;
                        break;

                    case 23:    //External data check
                        // found collects bit 1 when any data file is in sdcard_path and bit 2 when
                        // any is in mem_path, testing the main name, its hash file and, for files
                        // split into several parts, each part. The scan stops as soon as both bits
                        // are set.
                        fading = 1;
                        found = 0;
                        for (j = 0; j < sub_download_file_tbl.Length; j++)
                        {
                            // Names are data, a two-digit index and the file's extension, such as
                            // data03.bin beside data03_hs.bin for index 3 with extension bin;
                            // parts add X and a two-digit part number in front, such as
                            // X01data03.bin.
                            name = string.Format("{0}{1, 2:d2}.{2}", "data", j, download_file_ext_tbl[j]);
                            name2 = string.Format("{0}{1, 2:d2}_hs.bin", "data", j);
                            if (sdcard_path != null)
                            {
                                if (System.IO.File.Exists(sdcard_path + name) || System.IO.File.Exists(sdcard_path + name2))
                                {
                                    found |= 1;
                                }
                            }
                            if (System.IO.File.Exists(mem_path + name) || System.IO.File.Exists(mem_path + name2))
                            {
                                found |= 2;
                            }
                            if (sub_download_file_tbl[j] > 1 && found != 3)
                            {
                                for (k = 0; k < sub_download_file_tbl[j]; k++)
                                {
                                    name = string.Format("X{0, 2:d2}{1}{2, 2:d2}.bin", k, "data", j);
                                    name2 = string.Format("X{0, 2:d2}{1}{2, 2:d2}_hs.bin", k, "data", j);
                                    if (sdcard_path != null)
                                    {
                                        if (System.IO.File.Exists(sdcard_path + name) || System.IO.File.Exists(sdcard_path + name2))
                                        {
                                            found |= 1;
                                        }
                                    }
                                    if (System.IO.File.Exists(mem_path + name) || System.IO.File.Exists(mem_path + name2))
                                    {
                                        found |= 2;
                                    }
                                }
                            }
                            if (found == 3)
                            {
                                break;
                            }
                        }
                        // With data in both places (found 3) the delete question KEY_DIR_10
                        // follows with three choices; with none (found 0) the download question
                        // KEY_DIR_12 with three choices when external storage can be read and two
                        // otherwise; with one place, storage_mode is 1 for external and 0 for
                        // internal.
                        if (found != 3)
                        {
                            if (found == 0)
                            {
                                app.gamModNext = KEY_DIR_12;
                                app.gamMod = KEY_DIR_19;
                                app.selAsk = 0;
                                choices = 3;
                                // When external storage can be read but sdcard_path is still null,
                                // it is taken from Binding here so later sub-steps have a path.
                                if (!Binding.sdcard_read_chk())
                                {
                                    choices = 2;
                                }
                                else if (sdcard_path == null)
                                {
                                    sdcard_path = Binding.sdcard_path;
                                }
                                sel_ctrl_init(app, 0, app.selAsk, choices);
                            }
                            else
                            {
                                if ((found & 1) != 0)
                                {
                                    storage_mode = 1;
                                }
                                else
                                {
                                    storage_mode = 0;
                                }
                                // The 4-byte value at sys_save offset KEY_DIR_19 becomes 1 after a
                                // completed version check or download; any other value queues
                                // coroutine request 4 for the version check, released when the
                                // fade ends.
                                if (bdat_get(app, app.sys_save, KEY_DIR_19, 4) != 1)
                                {
                                    app.gamModNext = KEY_DIR_18;
                                    app.gamMod = KEY_DIR_19;
                                    coroutine_make_flg_req = 4;
                                }
                                else
                                {
                                    app.gamMod = KEY_DIR_11;
                                }
                            }
                        }
                        else
                        {
                            app.gamModNext = KEY_DIR_10;
                            app.gamMod = KEY_DIR_19;
                            app.selAsk = 0;
                            sel_ctrl_init(app, 0, app.selAsk, 3);
                        }
                        break;

                    case 24:    //External data delete confirmation
                        // Data exists in both places. The last choice keeps internal storage and
                        // deletes nothing; choice 0 keeps external (storage_mode 1) and deletes
                        // from mem_path, and the other choice keeps internal and deletes from
                        // sdcard_path.
                        __setColor(app, 0xffffff);
                        if (japan == true){
                        drawStringCenter("外部データが本体と外部ストレージの両方に存在します。", 480, 0x64);
                        drawStringCenter("容量削減のために、片方を削除することをおすすめします。", 480, 0x80);
                        drawStringCenter("データが削除されるまで、時間がかかる場合があります。", 480, 0x9c);
                        drawStringCenter("キャンセル時は本体のデータを使用します。", 480, 0xb8);
                        } else {
                        drawStringCenter("External data exists on both the mobile device and external storage.", 480, 0x64);
                        drawStringCenter("It is recommended to delete one set of data to conserve space.", 480, 0x80);
                        drawStringCenter("Please wait while the data is deleted.", 480, 0x9c);
                        drawStringCenter("Canceling this action will use the data on the mobile device.", 480, 0xb8);
                        }
                        for (j = 0; j < app.selMax; j++){
                            winFlg = KEY_DIR_18;
                            strFlg = 1;
                            __setColor(app, 0xffffff);
                            if (j == app.selAsk){
                                winFlg = 0x4040;
                                __setColor(app, 0xffff00);
                                setHutiColor(app, 0);
                                strFlg |= 4;
                            }
                            draw_win_cur_area(app, 0x8a, 0xee + (j * KEY_ALL_WORK_IDX), 0x2ac, 80, winFlg, 14L + j);
                            drawString_sub(app, res_del_str[j], 480, 0x10a + (j * KEY_ALL_WORK_IDX), strFlg);
                        }
                        // Mask 114688 holds three tap bits, 14 to 16, one per row; a tap with no
                        // key of mask 1225 held picks a row, and tapping the row already selected
                        // decides.
                        if (((app.joyCnt & 1225L) == 0L) && ((app.joyTrg & 114688L) != 0L)){
                            sel = app.selAsk;
                            app.selAsk = get_sc_key_idx(app.joyTrg & 114688L);
                            if (sel == app.selAsk){
                                decide = 1;
                            } else {
                        snd_req_sub(app, KEY_DIR_7, 1);
                        sel_ctrl_init(app, 0, app.selAsk, app.selMax);
                            }
                        }
                        if (((app.joyTrg & _KEY_DIR_SELECT) != 0L) || (decide != 0)){
                            if (app.selAsk == (app.selMax - 1)){
                                storage_mode = 0;
                            } else {
                                if (app.selAsk == 0){
                                    storage_mode = 1;
                                    path = mem_path;
                                } else {
                                    storage_mode = 0;
                                    path = sdcard_path;
                                }
                                // Each main, hash and part file under the chosen path is deleted
                                // in its own try block, so a missing or undeletable file does not
                                // stop the rest.
                                for (j = 0; j < sub_download_file_tbl.Length; j++)
                                {
                                    name = string.Format("{0}{1, 2:d2}.{2}", "data", j, download_file_ext_tbl[j]);
                                    name2 = string.Format("{0}{1, 2:d2}_hs.bin", "data", j);
                                    try
                                    {
                                        System.IO.File.Delete(path + name);
                                    }
                                    catch (Exception)
                                    {
                                    }
                                    try
                                    {
                                        System.IO.File.Delete(path + name2);
                                    }
                                    catch (Exception)
                                    {
                                    }
                                    if (sub_download_file_tbl[j] > 1)
                                    {
                                        for (k = 0; k < sub_download_file_tbl[j]; k++)
                                        {
                                            name = string.Format("X{0, 2:d2}{1}{2, 2:d2}.bin", k, "data", j);
                                            name2 = string.Format("X{0, 2:d2}{1}{2, 2:d2}_hs.bin", k, "data", j);
                                            try
                                            {
                                                System.IO.File.Delete(path + name);
                                            }
                                            catch (Exception)
                                            {
                                            }
                                            try
                                            {
                                                System.IO.File.Delete(path + name2);
                                            }
                                            catch (Exception)
                                            {
                                            }
                                        }
                                    }
                                }
                            }
                            // After the choice, the version check runs through coroutine request 4
                            // unless the saved check flag is already 1, in which case the sub-step
                            // moves straight to KEY_DIR_11.
                            if (bdat_get(app, app.sys_save, KEY_DIR_19, 4) != 1)
                            {
                                app.gamMod = KEY_DIR_18;
                                coroutine_make_flg = 4;
                            }
                            else
                            {
                                app.gamMod = KEY_DIR_11;
                            }
                        }
                        else
                        {
                            app.selAsk = sel_ctrl(app);
                        }
                        break;

                    case 32:    //External data version check
                        __setColor(app, 0xffffff);
                        if (japan == true){
                        // The counter shows the current file number, 1-based, out of all data
                        // files.
                        name = string.Format("外部データのバージョンをチェックしています。({0}/{1})", data_download_idx + 1, sub_download_file_tbl.Length);
                        } else {
                        name = string.Format("Checking external data version... ({0}/{1})", data_download_idx + 1, sub_download_file_tbl.Length);
                        }
                        drawStringCenter(name, 480, 0xf0);
                        // Progress is kept in 0x10000 fixed point with 100 units per file; for
                        // example 4 files with 250 units give 250*65536/400 = 40960, and a bar of
                        // 40960*560/65536 = 350 pixels. The part of the 560-wide bar beyond that
                        // is painted black over the gradient.
                        progress = ((data_download_progress + data_download_progress_add) * 0x10000) / (sub_download_file_tbl.Length * 100);
                        fillRectGradationRGB(200, 300, 0x230, KEY_DIR_ANA_ALL, 7253, 0x54fe, 100, 100, 1);
                        barLen = (progress * 0x230) / 0x10000;
                        if (barLen < 560)
                        {
                            __setColor(app, 0);
                            _fillRect(200 + barLen, 300, 560 - barLen, KEY_DIR_ANA_ALL);
                        }
                        window_draw3(app, 0xc3, 0x127, 570, 60, 0x800);
                        // A nonzero data_download_end_flg reports a finished attempt. Value 1 adds
                        // 100 units and moves to the next file, and after the last file the check
                        // flag is saved as 1. Any other value blocks the thread for 3000 ms and
                        // retries with request 4, and the fourth failure in a row goes to
                        // KEY_DIR_16.
                        if (data_download_end_flg != 0){
                            data_download_progress_add = 0;
                            if (data_download_end_flg == 1){
                                data_download_progress += 100;
                                data_download_idx++;
                                data_download_retry_cnt = 0;
                                if (data_download_idx >= sub_download_file_tbl.Length){
                                    app.gamMod = KEY_DIR_11;
                                    bdat_set(app, app.sys_save, KEY_DIR_19, 1, 4);
                                    data_idx_save(app, app.sys_save, 0, 0, SYS_KEY_BUTTON_ON);
                                }
                                else
                                {
                                    coroutine_make_flg = 4;
                                }
                                data_download_end_flg = 0;
                            } else {
                                System.Threading.Thread.Sleep(0xbb8);
                                data_download_retry_cnt++;
                                if (data_download_retry_cnt > 3)
                                {
                                    app.gamMod = KEY_DIR_16;
                                }
                                else
                                {
                                    coroutine_make_flg = 4;
                                    data_download_end_flg = 0;
                                }
                            }

                        }
                        break;

                    case 25:    //Local check
                        // Local check: every data file under the chosen storage path is verified
                        // with chk_md5 against its hash file, and failures fill data_download_tbl,
                        // counted by data_download_max, with failing part numbers per split file
                        // in data_download_sub_tbl.
                        if (storage_mode == 1)
                        {
                            path = sdcard_path;
                        }
                        else
                        {
                            path = mem_path;
                        }
                        data_download_idx = 0;
                        data_download_max = 0;
                        data_download_retry_cnt = 0;
                        data_download_progress = 0;
                        data_download_progress_add = 0;
                        for (j = 0; j < sub_download_file_tbl.Length; j++)
                        {
                            data_download_tbl[j] = 0;
                            data_download_sub_idx[j] = 0;
                            name = string.Format("{0}{1}{2, 2:d2}.{3}", path, "data", j, download_file_ext_tbl[j]);
                            name2 = string.Format("{0}{1}{2, 2:d2}_hs.bin", path, "data", j);
                            // A main file that fails its hash is queued; for a split file each of
                            // its parts is checked too, and each failing part number is appended
                            // to that file's part list.
                            if (!chk_md5(name, name2)){
                                data_download_tbl[(int) data_download_max] = (short) j;
                                data_download_sub_max[j] = 0;
                                if (sub_download_file_tbl[j] > 1){
                                    for (k = 0; k < sub_download_file_tbl[j]; k++){
                                        data_download_sub_tbl[j, k] = 0;
                                        name = string.Format("{0}X{1, 2:d2}{2}{3, 2:d2}.bin", path, k, "data", j);
                                        name2 = string.Format("{0}X{1, 2:d2}{2}{3, 2:d2}_hs.bin", path, k, "data", j);
                                        if (!chk_md5(name, name2)) {
                                            data_download_sub_tbl[j, data_download_sub_max[j]++] = (short)k;
                                        }
                                    }
                                    // If every part of a split file passes but the main file
                                    // fails: when the main file exists, part 0 is queued; when it
                                    // is missing, sub_download_file_make builds it from the parts,
                                    // and j-- with data_download_max -= 1 checks the same index
                                    // again, the decrement cancelling the += 1 below. A build
                                    // failure goes to KEY_DIR_16 with end flag 3.
                                    if (data_download_sub_max[j] == 0) {
                                        name = string.Format("{0}{1}{2, 2:d2}.{3}", path, "data", j, download_file_ext_tbl[j]);
                                        if (System.IO.File.Exists(name)) {
                                            data_download_sub_tbl[j, data_download_sub_max[j]++] = 0;

                                        } else {
                                            if (sub_download_file_make(path, data_download_tbl[(int)data_download_max]) != 0)
                                            {
                                                app.gamMod = KEY_DIR_16;
                                                data_download_end_flg = 3;
                                                return;
                                            }
                                            data_download_max -= 1;
                                            j--;

                                        }

                                    }
                                }
                                data_download_max += 1;
                            }
                            else if (sub_download_file_tbl[j] > 1)
                            {
                                for (k = 0; k < sub_download_file_tbl[j]; k++)
                                {
                                    name = string.Format("{0}X{1, 2:d2}{2}{3, 2:d2}.bin", path, k, "data", j);
                                    name2 = string.Format("{0}X{1, 2:d2}{2}{3, 2:d2}_hs.bin", path, k, "data", j);
                                    if (System.IO.File.Exists(name) ){
                                        try
                                        {
                                            System.IO.File.Delete(name);
                                        }
                                        catch (Exception)
                                        {
                                        }
                                    }
                                    if (System.IO.File.Exists(name2) ){
                                        try
                                        {
                                            System.IO.File.Delete(name2);
                                        }
                                        catch (Exception)
                                        {
                                        }
                                    }
                                }
                            }
                        }
                        // With nothing to download, phase 9 follows, restarting its fade from 0 if
                        // already faded in, and the plugin is ended. Otherwise the re-download
                        // question KEY_DIR_13 with two choices follows, directly when already
                        // faded in (fade_cnt 5 or more) and through the fade otherwise.
                        if (data_download_max == 0) {
                            if (app.fade_cnt >= 5)
                            {
                                app.gamPha = 9;
                                app.fade_cnt = 0;
                                fading = 1;
                            }
                            else
                            {
                                app.gamPha = 9;
                                fading = 1;
                            }
                            Binding.exe_plugin_end();
                        } else {
                            if (app.fade_cnt >= 5) {
                                app.gamMod = KEY_DIR_13;
                            } else {
                                app.gamModNext = KEY_DIR_13;
                                app.gamMod = KEY_DIR_19;
                                fading = 1;
                            }
                            app.selAsk = 0;
                            sel_ctrl_init(app, 0, app.selAsk, 2);
                        }
                        break;

                    case 26:    //Need to download data
                        __setColor(app, 0xffffff);
                        // compact is 1 when only two choices exist. With three choices the text
                        // block moves up 60, so the first line is at y 40 instead of 100, the
                        // buttons start 60 higher, and the button string table is read from index
                        // compact + j, so two choices use its entries 1 and 2.
                        compact = 0;
                        if (app.selMax == 2){
                            compact = 1;
                        }
                        if (japan == true){
                        drawStringCenter("アプリに必要なデータをダウンロードします。", 480, 100 - (60 * (1 - compact)));
                        } else {
                        drawStringCenter("Necessary data for the application will now be downloaded.", 480, 100 - (60 * (1 - compact)));
                        }
                        if (japan == true){
                        name = string.Format("約{0}MBのデータがダウンロードされますので、", dl_all_size);
                        drawStringCenter(name, 480, 0x80 - (60 * (1 - compact)));
                        drawStringCenter("容量を十分に確保し、通信状況のよい環境で実行するようお願いします。", 480, 0x9c - (60 * (1 - compact)));
                        } else {
                        name = string.Format("Due to the size of the application, please confirm sufficient", dl_all_size);
                        drawStringCenter(name, 480, 0x80 - (60 * (1 - compact)));
                        drawStringCenter("space and suitable reception before proceeding.", 480, 0x9c - (60 * (1 - compact)));
                        }

                        if (japan == true){
                        drawStringCenter("通信環境によって、ダウンロード完了までしばらく時間がかかります。", 480, 200 - (60 * (1 - compact)));
                        drawStringCenter("外部ストレージが何らかの理由で利用できない際、", 480, 0xe4 - (60 * (1 - compact)));
                        drawStringCenter("データが端末本体に保存される場合があります。", 480, SYS_KEY_BUTTON_ON - (60 * (1 - compact)));
                        } else {
                        drawStringCenter("If using a mobile network, this may take several minutes.", 480, 200 - (60 * (1 - compact)));
                        drawStringCenter("In the case the external storage cannot be used,", 480, 0xe4 - (60 * (1 - compact)));
                        drawStringCenter("data may be saved onto the mobile device.", 480, SYS_KEY_BUTTON_ON - (60 * (1 - compact)));
                        }
                        offsetY = 0;
                        for (j = 0; j < app.selMax; j++){
                            winFlg = KEY_DIR_18;
                            strFlg = 1;
                            __setColor(app, 0xffffff);
                            if (j == app.selAsk){
                                winFlg = 0x4040;
                                __setColor(app, 0xffff00);
                                setHutiColor(app, 0);
                                strFlg |= 4;
                            }
                            draw_win_cur_area(app, 0x8a, 0xee + (compact * 60) + (j * KEY_ALL_WORK_IDX) + offsetY, 0x2ac, 80, winFlg, 14L + j);

                            if(japan == true){
                            drawString_sub(app, res_down_str[compact + j], 480, (0xee + (compact * 60) + KEY_DIR_14) + (j * KEY_ALL_WORK_IDX) + offsetY, strFlg);
                            } else {
                            drawString_sub(app, e_res_down_str[compact + j], 480, (0xee + (compact * 60) + KEY_DIR_14) + (j * KEY_ALL_WORK_IDX) + offsetY, strFlg);
                            }
                        }
                        if (((app.joyCnt & 1225L) == 0L) && ((app.joyTrg & 114688L) != 0L)){
                            sel = app.selAsk;
                            app.selAsk = get_sc_key_idx(app.joyTrg & 114688L);
                            if (sel == app.selAsk) {
                                decide = 1;
                            } else {
                        snd_req_sub(app, KEY_DIR_7, 1);
                        sel_ctrl_init(app, 0, app.selAsk, app.selMax);
                            }
                        }
                        // On a decision every data file and every part of each split file are
                        // queued, so all data is downloaded again. The last choice cancels to
                        // KEY_DIR_15. With two choices, choice 0 stores internally; with three,
                        // choice 0 stores externally and choice 1 internally. Request 3 then
                        // starts the download with the end flag cleared.
                        if (((app.joyTrg & _KEY_DIR_SELECT) != 0L) || (decide != 0)){
                            app.gamMod = KEY_DIR_14;
                            for (j = 0; j < sub_download_file_tbl.Length; j++) {
                                data_download_tbl[(int)data_download_max] = (short)j;
                                data_download_sub_max[j] = 0;
                            if (sub_download_file_tbl[j] > 1){
                                    for (k = 0; k < sub_download_file_tbl[j]; k++){
                                        data_download_sub_tbl[j, data_download_sub_max[j]++] = (short)k;
                                    }
                            }
                            data_download_max += 1;
                            }
                            if (app.selAsk == (app.selMax - 1)){
                                app.gamMod = KEY_DIR_15;
                            } else {
                                if (app.selAsk == 0) {
                                    if (app.selMax == 2) {
                                        storage_mode = 0;
                                    } else {
                                        storage_mode = 1;
                                    }
                                } else {
                                    storage_mode = 0;
                                }
                                coroutine_make_flg = 3;
                                data_download_end_flg = 0;
                                data_download_progress_add = 0;
                            }
                        } else {
                            app.selAsk = sel_ctrl(app);
                        }
                        break;

                    // The queue built by the local check is kept: choice 0 downloads just those
                    // files with request 3, and choice 1 cancels to KEY_DIR_15.
                    case 27:    //Re-download check
                        __setColor(app, 0xffffff);
                    if (japan == true){
                        drawStringCenter("データが破損しているか、見つからない。", 480, 0x80);
                        drawStringCenter("又は古いデータが存在します。", 480, 0x9c);
                        drawStringCenter("データの再ダウンロードを行う必要があります。", 480, 0xb8);
                        } else {
                        drawStringCenter("The application data is corrupt, cannot be found,", 480, 0x80);
                        drawStringCenter("or has not been updated.", 480, 0x9c);
                        drawStringCenter("The application data needs to be downloaded again.", 480, 0xb8);
                        }
                        offsetY = 0;
                        for (j = 0; j < 2; j++){
                            winFlg = KEY_DIR_18;
                            strFlg = 1;
                            __setColor(app, 0xffffff);
                            if (j == app.selAsk){
                                winFlg = 0x4040;
                                __setColor(app, 0xffff00);
                                setHutiColor(app, 0);
                                strFlg |= 4;
                            }
                            draw_win_cur_area(app, 0x8a, 270 + (j * KEY_ALL_WORK_IDX) + offsetY, 0x2ac, 80, winFlg, 14L + j);
                        if (japan == true){
                            drawString_sub(app, res_redown_str[j], 480, 0x12a + (j * KEY_ALL_WORK_IDX) + offsetY, strFlg);
                        } else {
                            drawString_sub(app, e_res_redown_str[j], 480, 0x12a + (j * KEY_ALL_WORK_IDX) + offsetY, strFlg);
                        }
                        }
                        if (((app.joyCnt & 1225L) == 0L) && ((app.joyTrg & 49152L) != 0L)){
                            sel = app.selAsk;
                            app.selAsk = get_sc_key_idx(app.joyTrg & 49152L);
                            if (sel == app.selAsk){
                                decide = 1;
                            } else {
                        snd_req_sub(app, KEY_DIR_7, 1);
                        sel_ctrl_init(app, 0, app.selAsk, app.selMax);
                            }
                        }
                        if (((app.joyTrg & _KEY_DIR_SELECT) != 0L) || (decide != 0)){
                            if (app.selAsk == 1){
                                app.gamMod = KEY_DIR_15;
                            } else {
                                app.gamMod = KEY_DIR_14;
                                coroutine_make_flg = 3;
                                data_download_end_flg = 0;
                                data_download_progress_add = 0;
                            }
                        } else {
                            app.selAsk = sel_ctrl(app);
                        }
                        break;

                    case 28:    //Download
                        // total counts every queued download and done is the 1-based number of the
                        // current one, both taken from helper functions.
                        total = get_all_data_download_max();
                        done = get_all_data_download_idx(1) + 1;
                    if (japan == true){
                        name = string.Format("ファイルをダウンロードしています。({0}/{1})", done, total);
                    } else {
                        name = string.Format("Downloading files... ({0}/{1})", done, total);
                    }
                        __setColor(app, 0xffffff);
                        drawStringCenter(name, 480, 0xf0);
                        progress = ((data_download_progress + data_download_progress_add) * 0x10000) / (total * 100);
                        fillRectGradationRGB(200, 300, 0x230, KEY_DIR_ANA_ALL, 7253, 0x54fe, 100, 100, 1);
                        barLen = (progress * 0x230) / 0x10000;
                        if (barLen < 560){
                            __setColor(app, 0);
                            _fillRect(200 + barLen, 300, 560 - barLen, KEY_DIR_ANA_ALL);
                        }
                        window_draw3(app, 0xc3, 0x127, 570, 60, 0x800);
                        if (data_download_end_flg != 0) {
                            data_download_progress_add = 0;
                            if (storage_mode == 1) {
                                path = sdcard_path;
                            } else {
                                path = mem_path;
                            }
                            // For a split file that still has parts to fetch, the file to verify
                            // is the current part; otherwise it is the main file.
                            if ((sub_download_file_tbl[data_download_tbl[(int)data_download_idx]] > 1) && (data_download_sub_idx[data_download_tbl[(int)data_download_idx]] < data_download_sub_max[data_download_tbl[(int)data_download_idx]])) {
                                name = string.Format("{0}X{1, 2:d2}{2}{3, 2:d2}.bin", path, data_download_sub_tbl[data_download_tbl[(int)data_download_idx], (int)data_download_sub_idx[data_download_tbl[(int)data_download_idx]]], "data", data_download_tbl[(int)data_download_idx]);
                                name2 = string.Format("{0}X{1, 2:d2}{2}{3, 2:d2}_hs.bin", path, data_download_sub_tbl[data_download_tbl[(int)data_download_idx], (int)data_download_sub_idx[data_download_tbl[(int)data_download_idx]]], "data", data_download_tbl[(int)data_download_idx]);
                            } else {
                                name = string.Format("{0}{1}{2, 2:d2}.{3}", path, "data", data_download_tbl[(int)data_download_idx], download_file_ext_tbl[(int)data_download_tbl[(int)data_download_idx]]);
                                name2 = string.Format("{0}{1}{2, 2:d2}_hs.bin", path, "data", data_download_tbl[(int)data_download_idx]);
                            }
                            // Success needs end flag 1 and a passing hash. A part adds 100 units
                            // and advances the part index; after the last part the main file is
                            // built and break leaves the switch without clearing the end flag, so
                            // the next call verifies the built file. A build failure goes to
                            // KEY_DIR_16 with end flag 3.
                            if ((data_download_end_flg == 1) && chk_md5(name, name2)){
                                data_download_retry_cnt = 0;
                                if ((sub_download_file_tbl[data_download_tbl[(int)data_download_idx]] > 1) && (data_download_sub_idx[data_download_tbl[(int)data_download_idx]] < data_download_sub_max[data_download_tbl[(int)data_download_idx]])) {
                                    data_download_progress += 100;
                                    data_download_sub_idx[data_download_tbl[(int) data_download_idx]] +=1;
                                    if (data_download_sub_idx[data_download_tbl[(int) data_download_idx]] >= data_download_sub_max[data_download_tbl[(int) data_download_idx]]) {
                                        if (sub_download_file_make(path, data_download_tbl[(int) data_download_idx]) != 0) {
                                            app.gamMod = KEY_DIR_16;
                                            data_download_end_flg = 3;
                                        }
                                        break;
                                    }
                                    done = get_all_data_download_idx(0);
                                } else {
                                    // Main file verified. If its part index is nonzero, the part
                                    // files are deleted and the index decreased by one; a file
                                    // fetched whole adds 100 units instead. Then the queue moves
                                    // to the next file, whose part index is reset if it is split.
                                    if (data_download_sub_idx[(int)data_download_tbl[(int)data_download_idx]] != 0) {
                                        for (j = 0; j < sub_download_file_tbl[(int)data_download_tbl[(int)data_download_idx]]; j++){
                                            name = string.Format("{0}X{1, 2:d2}{2}{3, 2:d2}.bin", path, j, "data", data_download_tbl[(int)data_download_idx]);
                                            name2 = string.Format("{0}X{1, 2:d2}{2}{3, 2:d2}_hs.bin", path, j, "data", data_download_tbl[(int)data_download_idx]);
                                            if (System.IO.File.Exists(name)) {
                                                try {
                                                    System.IO.File.Delete(name);
                                                } catch (Exception) {
                                                }
                                            }
                                            if (System.IO.File.Exists(name2)) {
                                                try {
                                                    System.IO.File.Delete(name2);
                                                } catch (Exception) {
                                                }
                                            }
                                        }
                                        data_download_sub_idx[(int)data_download_tbl[(int)data_download_idx]]--;
                                    } else {
                                        data_download_progress += 100;
                                    }
                                    data_download_idx++;
                                    done = get_all_data_download_idx(0);
                                    if ((done < total) && (sub_download_file_tbl[(int)data_download_tbl[(int)data_download_idx]] > 1)) {
                                        data_download_sub_idx[data_download_tbl[(int)data_download_idx]] = 0;
                                    }
                                }
                                // When done reaches total, KEY_DIR_17 follows and the completed
                                // flag is saved as 1; otherwise request 3 fetches the next item.
                                // The end flag is cleared either way.
                                if (done >= total) {
                                    app.gamMod = KEY_DIR_17;
                                    bdat_set(app, app.sys_save, KEY_DIR_19, 1, 4);
                                    data_idx_save(app, app.sys_save, 0, 0, SYS_KEY_BUTTON_ON);
                                } else {
                                    coroutine_make_flg = 3;
                                }
                                data_download_end_flg = 0;

                            } else {
                                // A failure after all parts were fetched (the built main file
                                // failing its hash) sets the retry count to 3 so the increment
                                // below gives up at once. Other failures wait 3000 ms and retry,
                                // with the fourth failure in a row going to KEY_DIR_16.
                                if ((sub_download_file_tbl[(int)data_download_tbl[(int)data_download_idx]] > 1) && (data_download_sub_idx[(int)data_download_tbl[(int)data_download_idx]] >= data_download_sub_max[(int)data_download_tbl[(int)data_download_idx]])) {
                                    data_download_retry_cnt = 3;
                                }
                                System.Threading.Thread.Sleep(0xbb8);
                                data_download_retry_cnt++;
                                if (data_download_retry_cnt > 3) {
                                    app.gamMod = KEY_DIR_16;
                                }
                                else {
                                    coroutine_make_flg = 3;
                                    data_download_end_flg = 0;
                                }
                            }
                        }
                        break;

                    case 29:
                        goto case 0x1e;

                    // Sub-step 29 shares this screen. The error text appears when gamMod equals
                    // KEY_DIR_16 and the cancel text otherwise.
                    case 30:    //Download failure / canceled
                        __setColor(app, 0xffffff);
                        if (app.gamMod == KEY_DIR_16) {
                            if (japan == true){
                            drawStringCenter("エラーが発生しました。", 480, 100);
                            drawStringCenter("外部ストレージもしくは本体に充分な空き容量があるか、", 480, 0x80);
                            drawStringCenter("また通信状態が良好であるかご確認ください。", 480, 0x9c);
                            } else {
                            drawStringCenter("An error occurred.", 480, 100);
                            drawStringCenter("Please check if the external storage and mobile device", 480, 0x80);
                            drawStringCenter("have sufficient space and suitable reception.", 480, 0x9c);
                            }
                        } else {
                        if (japan == true){
                            drawStringCenter("キャンセルしました。アプリを終了します。", 480, 240);
                        } else {
                            drawStringCenter("Action canceled. The application will now close.", 480, 240);
                        }
                        }
                        __setColor(app, 0xffff00);
                        setHutiColor(app, 0);
                        draw_win_cur_area(app, 0x8a, 380, 0x2ac, 80, 0x4040, 14L);
                        if (japan == true){
                        drawString_sub(app, "終了", 480, 408, 5);
                        } else {
                        drawString_sub(app, "End", 480, 408, 5);
                        }
                        // The only button ends the plugin and quits the application on a trigger
                        // in mask 17408; there is no way back into the game from here.
                        if ((app.joyTrg & 17408L) != 0L) {
                            Binding.exe_plugin_end();
                            Application.Quit();
                        }
                        break;

                    // On a trigger the start button moves to phase 9 with fade_cnt -1, so that
                    // phase loads its font one call later, when the count reaches 0.
                    case 31:    //Download finished
                        __setColor(app, 0xffffff);
                        if (japan == true){
                        drawStringCenter("データのダウンロードが終了しました。", 480, 240);
                        } else {
                        drawStringCenter("Data download complete.", 480, 240);
                        }
                        __setColor(app, 0xffff00);
                        setHutiColor(app, 0);
                        draw_win_cur_area(app, 0x8a, 380, 0x2ac, 80, 0x4040, 14L);
                        if (japan == true){
                        drawString_sub(app, "ゲームを始める", 480, 408, 5);
                        } else {
                        drawString_sub(app, "Start game", 480, 408, 5);
                        }
                        if ((app.joyTrg & 17408L) != 0L) {
                            app.gamPha = 9;
                            app.fade_cnt = -1;
                            Binding.exe_plugin_end();
                        }
                        break;

                }
                // Steps flagged fading draw the start screen and, while fade_cnt is positive, a
                // black overlay with alpha fade_cnt * 51, so fade_cnt 5 is fully black.
                if (fading != 0){
                    init_start_draw();
                if (app.fade_cnt > 0){
        fillRectRGB(0, 0, 960, 640, 0 | (((0xff * app.fade_cnt) / 5) & 0xff) << 0x18, 0x00, 1);
                    }
                }
                goto default;

            // At fade_cnt 0 the font set 0x80 is loaded once; the count then rises by one per call
            // and at 5 the logo setup phase 2 follows.
            case 9:
                fading = 1;
                if (app.fade_cnt == 0){
                    char_font_set(app, 0x80);
                }
                app.fade_cnt++;
                if (app.fade_cnt >= 5) {
                    app.gamPha = 2;
                    fading = 0;
                }
                if (fading != 0){
                    init_start_draw();
                    if (app.fade_cnt > 0){
                        fillRectRGB(0, 0, 960, 640, 0 | (((0xff * app.fade_cnt) / 5) & 0xff) << 0x18, 0x00, 1);
                    }
                }
                goto default;

            // game_q_save_data -1 makes the title menu check for a quick save again later, and
            // ver_str is built from the plugin's version text for the analytics event sent after
            // the logos.
            case 2:
                game_q_save_data = -1L;
                _setSoftLabel(app, 0, string.Empty);
                app.sftKeyChg = -1;
                app.sftKeyNum = 0;
                app.logo_idx = 0;
                app.fade_cnt = 0;
                ver_str = "Ver:" + Binding.ver_str_get();
                init_start_end();
                goto case 3;

            case 3:     //Logo
                // logo_idx indexes logoTbl, logo_cnt_tim and logo_pha_chg in step, so those tables
                // must cover every logo shown; fade_cnt 5 starts the logo fully covered.
                logoTbl = new int[] { 1 };
                image_ptn_set_name_png(app, "set", 1, null, -1, logoTbl[app.logo_idx], KEY_ALL_WORK_IDX);
                app.logo_cnt = logo_cnt_tim[app.logo_idx];
                app.fade_cnt = 5;
                app.gamPha = 4;
                goto default;

            case 4:
                __setColor(app, 0xffffff);
                _fillRect(0, 0, 960, 640);
                clip_enable_flg = false;
                // Clipping is turned off so the image, scaled to 1136x640 and placed at x -88, can
                // reach past the 960-wide area, and is turned back on straight after.
                SprReqSubF(shared_data.all_img[1], -88, 0, -1, -1, -1, -1, 0, 0, 1136f / Iget_image_width(1), 640f / Iget_image_height(1), 0, -1, 0, 100, 100);
                clip_enable_flg = true;
                fillRectRGB(0, 0, 960, 640, 0 | (((0xff * app.fade_cnt) / 5) & 0xff) << 0x18, 0x00, 1);
                i3d_flush(app);
                // When logo_cnt reaches 0 the next phase comes from logo_pha_chg and logo_idx
                // moves on; phase 5 ends the logo sequence.
                if (app.logo_cnt == 0){
                    app.gamPha = logo_pha_chg[app.logo_idx];
                    app.logo_idx = app.logo_idx + 1;
                    // When the logo sequence is finished
                    if (app.gamPha == 5){

                        // sys_save[KEY_DIR_23] counts down while it is at most 2: 0 becomes 2,
                        // other values drop by one, and the result is saved; for example 0, 2, 1,
                        // 0, 2 over four passes. Values above 2 are left as they are and not
                        // saved.
                        if (app.sys_save[KEY_DIR_23] <= 2){
                            if (app.sys_save[KEY_DIR_23] == 0){
                                app.sys_save[KEY_DIR_23] = 2;
                            } else {
                                app.sys_save[KEY_DIR_23]--;
                            }
                            data_idx_save(app, app.sys_save, 0, 0, SYS_KEY_BUTTON_ON);
                        }
                        __setColor(app, 0);
                        _fillRect(0, 0, 960, 640);
                        app.gamPha = 5;
                        app.genCnt = 0;
                        // Analytics event 60 carries the version string, with "a" appended when
                        // crack_flg is nonzero.
                        name = string.Empty;
                        if(shared_data.crack_flg != 0){
                        name += "a";
                        }
                        analytics_send_idx(app, 60, ver_str + name, 1L);
                    }
                } else {
                    // On the first counting call, while logo_cnt still equals its start value,
                    // battle character materials and sys_save[KEY_DIR_29] character models are
                    // loaded; when shadow_use_flg is false each loaded model also gets a shadow
                    // model attached under "shadow".
                    if (app.logo_cnt == logo_cnt_tim[app.logo_idx]){
                        btl_chr_material_load();

                        app.def_chr_obj_num = app.sys_save[KEY_DIR_29];
                        for (k = 0; k < app.sys_save[KEY_DIR_29]; k++){
                            GSYS.fbx_data_read((0 + k), "cha/cha0" + k);
                            btl_chr_material_set((0 + k));
                            cha_btl_trans_obj_set(app, k, 0);
                            if ((!app.shadow_use_flg) && (GSYS.cobj_data_obj[0 + k] != null)){
                                GSYS.fbx_data_read((KEY_DIR_22 + k), "cha/S");
                                GSYS.obj_parent_set(0 + k, (KEY_DIR_22 + k), "shadow");
                            }
                        }
                    }

                    sys_key_req(14, -screen_ofx, -screen_ofy, screen_width, screen_height, 1, 2);

                    // Once fully faded in, a trigger in mask 17408 sets logo_cnt to 5 to cut the
                    // logo short.
                    if ((app.fade_cnt == 0) && ((app.joyTrg & 17408L) != 0L)){
                        app.logo_cnt = 5;
                    }
                    // logo_cnt falls each call; below 5 the covering fade rises, otherwise it
                    // falls while nonzero, so each logo fades in over five calls, holds, and fades
                    // out over its last five.
                    app.logo_cnt--;
                    if (app.logo_cnt < 5){
                        app.fade_cnt ++;
                    } else if ( app.fade_cnt != 0) {
                        app.fade_cnt -= 1;
                    }
                }
                goto default;

            // Phase 100 releases the news window and jumps straight to the page-opening phase
            // 0x66.
            case 100:
                news_window_release();
                app.gamPha = 0x66;
                goto case 0x66;

            // The prompt draws the background picture and a panel; choice 0 leads to 0x66 to open
            // the page and choice 1 returns to the title entry phase 5.
            case 0x65:  //SNS page prompt
                clip_enable_flg = false;
                SprReqSubF(shared_data.all_img[2], -88, -64, -1, -1, -1, -1, 0, 0, 1136f / Iget_image_width(2), 768f / Iget_image_height(2), 0, -1, 0, 100, 100);
                clip_enable_flg = true;
                width = 700;
                height = 250;
                left = (960 - width) / 2;
                top = 640 - height - KEY_DIR_2;
                // The panel is 700x250, centred, KEY_DIR_2 above the bottom, with a three-line
                // border drawn in three colours one pixel apart.
                fillRectRGB(left, top, width, height, -2147192900, 0x00, 1);
                __setColor(app, 2434341);
                _drawRect(left, top, width, height);
                __setColor(app, 13618653);
                _drawRect(left + 1, top + 1, width - 2, height - 2);
                __setColor(app, 7828625);
                _drawRect(left + 2, top + 2, width - 4, height - 4);
                y = top + KEY_DIR_2;
                lineH = KEY_DIR_16;
                __setColor(app, 0xffffff);
                setHutiColor(app, 0);
                if(japan == true){
                drawString_sub(app, "KEMCOのFacebookページを「いいね！」して", 480, y, 5);
                drawString_sub(app, "最新情報やセール情報をゲット！", 480, y + lineH, 5);
                } else {
                drawString_sub(app, "Click ”Like” on Priritec's Facebook page to receive", 480, y, 5);
                drawString_sub(app, "the latest updates and sales information!", 480, y + lineH, 5);
                }
                btnW = 660;
                btnH = 80;
                btnX = (960 - btnW) / 2;
                btnY = top + 76;
                btnStep = 90;
                for (j = 0; j < 2; j++){
                    winFlg = KEY_DIR_18;
                    if (app.selNum == j){
                        winFlg = 0x4040;
                    }
                    draw_win_cur_area(app, btnX, btnY + (j * btnStep), btnW, btnH, winFlg, 14L + j);
                    __setColor(app, 0xffffff);
                    strFlg = 1;
                    if (app.selNum == j){
                        __setColor(app, 0xffff00);
                        setHutiColor(app, 0);
                        strFlg |= 4;
                    }
                    if (j == 0){
                        if(japan == true){
                        drawString_sub(app, "KEMCOのFacebookページへ", 480, btnY + (j * btnStep) + ((btnH - 24) / 2), strFlg);
                        } else {
                        drawString_sub(app, "Go to Priritec's Facebook page", 480, btnY + (j * btnStep) + ((btnH - 24) / 2), strFlg);
                        }
                    } else if(japan == true){
                        drawString_sub(app, "戻る", 480, btnY + (j * btnStep) + ((btnH - 24) / 2), strFlg);
                    } else {
                        drawString_sub(app, "Return", 480, btnY + (j * btnStep) + ((btnH - 24) / 2), strFlg);
                    }
                }
                shared_data.key_spr_not_draw = 1;
                cock_waku_draw(app, 0);
                decide = 0;
                // Tapping the highlighted button decides, tapping the other only moves the cursor
                // with a sound. A decision maps selNum 0 to 2 (open the page) and 1 to 3 (return);
                // soft key 1 always returns and select decides on the current row.
                if ((app.joyTrg & tap_key_get(14, 2)) != 0L){
                    tapIdx = get_tap_key_idx(app.joyTrg, 14, 2);
                    if (tapIdx == app.selNum){
                        decide = 1;
                        if (app.selNum == 0){
                            app.selNum = 2;
                        } else {
                            app.selNum = 3;
                        }
                    } else {
                        app.selNum = tapIdx;
                        snd_req_sub(app, KEY_DIR_7, 1);
                    }
                } else if ((app.joyTrg & _KEY_DIR_SOFT1) != 0L){
                    decide = 1;
                    app.selNum = 3;
                } else if ((app.joyTrg & _KEY_DIR_SELECT) != 0L){
                    decide = 1;
                    if (app.selNum == 0){
                        app.selNum = 2;
                    } else {
                        app.selNum = 3;
                    }
                } else {
                    sel_ctrl(app);
                }
                if (decide != 0){
                    snd_req_sub(app, KEY_DIR_8, 1);
                    if (app.selNum == 2){
                        app.gamPha = 0x66;
                    } else {
                        app.gamPha = 5;
                    }
                }
                goto default;

            case 0x66:
                // gamPha is set to 5 before the page is opened, so the title is rebuilt
                // afterwards; jump_web_page2 receives an app link and a web link, chosen by japan.
                app.gamPha = 5;
                __setColor(app, 0);
                _fillRect(0, 0, 960, 640);
                if(japan == true){
                appUrl = "fb://profile/100000000000001";
                webUrl = "http://www.facebook.com/priritec.japan";
                jump_web_page2(appUrl, webUrl);
                } else {
                appUrl = "fb://profile/100000000000002";
                webUrl = "http://www.facebook.com/priritec.global";
                jump_web_page2(appUrl, webUrl);
                }
                goto default;

            // 0x6a releases the news window and 0x6b requests the contact page, sets
            // otoiawase_wait to 8 and runs the title menu in the same call.
            case 0x6a:
                news_window_release();
                app.gamPha = 0x6b;
                goto case 0x6b;

            case 0x6b:
                app.gamPha = 7;
                otoiawase_wait = 8;
                otoiawase_req();
                goto case 7;

            // Title entry. Points held in btl_shouhi_agp_num are first added to kakin_hensu[0] and
            // saved, then, when map_op_del_flg is set, the menu images are restored and the flag
            // cleared.
            case 5:     //Starting title
                if (app.map_op_del_flg){
                    if (app.btl_shouhi_agp_num != 0){
                        sint_add(app, app.kakin_hensu, 0, app.btl_shouhi_agp_num);
                        data_idx_save_short(app, app.kakin_hensu, 6, 0, app.kakin_hensu.Length);
                        kakin_point_update(app);
                        app.btl_shouhi_agp_num = 0;
                    }
                    image_ptn_set_name_png(app, "set1", KEY_DIR_25, null, -1, KEY_DIR_11, KEY_ALL_WORK_IDX);
                    menu_bup_img_reset(app);
                    app_image_load();
                    app.map_op_del_flg = false;
                }
                // game_q_save_data -1 makes the title menu run its quick save check once;
                // kakin_hensu is then reloaded from record 6.
                game_q_save_data = -1L;
                data_idx_load_short(app, app.kakin_hensu, 6, app.kakin_hensu.Length * 2);
                shared_data.sys_window_flg = 4;
                app.joy_wait = 6L;
                app.joyTrg = 0L;
                app.selOpt = 0;
                app.selOptSta = 0;
                snd_stop(app, 0);
                snd_stop(app, 1);
                voi_stop(app);
                ctl_img_free(app);
                btl_chr_img_init(app);
                map_chr_img_free(app);
                btl_voi_all_release();
                GSYS.game_btl_flg = false;
                app.fldNum = -1;
                app.plaNum = -1;
                app.startGameTime = app.suspendTime = 0;
                app.cur_col = 0;
                app.clr_save_flg = 0;
                if (icade_btn_data_init_chk()){
                    icade_btn_data_init();
                }
                icade_joy_data_work_set();
                // The title needs check_free_size to accept 0x4b000; otherwise err_code 2 is set
                // and the call ends before any title image is loaded.
                if (check_free_size(app, 0x4b000) == 0){
                    shared_data.err_code = 2;
                    return;
                }
                app.keep_data_chk_start = 0;
                // Title images go into slots 1, 2, 9, 3 and 10; leaving the title for a quick save
                // load or a new game deletes the same five slots.
                image_ptn_set_name_png(app, "set", 1, title_new_ptn, 0x17f, 0, KEY_ALL_WORK_IDX);
                image_ptn_set_name_png(app, "set", 2, null, -1, 3, KEY_ALL_WORK_IDX);
                image_ptn_set_name_png(app, "set", 9, kumo03_ptn, 0x184, 7, KEY_ALL_WORK_IDX);
                image_ptn_set_name_png(app, "set", 3, null, -1, 10, KEY_ALL_WORK_IDX);
                image_ptn_set_name_png(app, "set", 10, null, -1, 8, KEY_ALL_WORK_IDX);
                app.title_bg_cnt = 0;
                app.title_bg_cnt2 = 0;
                app.title_bg_add = 0x7fff;
                app.title_bg_add_hugo = 1;
                draw_title_init(app);
                app.logo_cnt = 0;
                app.fade_cnt = 5;
                for (i = 1; i < 7; i++){
                layer_zoom[i] = 1f;
                }

                app.bk_layer_zoom = 0.0f;
                app.game_load_flg = 0;
                app.kakin_shop_flg = 0;
                app.review_flg = 0;
                app.kakin_jump_flg = 0;
                menu_ret_cancel_flg = 0;
                chr_draw_scale_half_flg = 0;
                back_enable_flg = 1;
                cock_half_wait_init(app);
                // A full garbage collection runs after the previous game's images, voices and
                // battle data have been released.
                System.GC.Collect();
                System.GC.WaitForPendingFinalizers();
                app.now_loading_type = 0;
                app.menu_pos_add_x = 0;
                app.menu_pos_spd_x = 0;
                app.soft_key_ret_hide = 0;
                app.zukan_jump_flg = 0;
                app.kakin_gatya_flg = 0;
                menu_work_init();
                goto case 6;

            // Title menu setup. hasSave is true when any of the three save slots has a nonzero
            // first byte; then ttlDsp is 1 and the cursor starts on item 2.
            case 6:
                game_q_save_flg = 1L;
                game_q_save_data = -1L;
                startSel = initSel = 0;
                app.ttlDsp = 0;
                app.worpWalk = 0;
                app.mini_map_wait = 0;
                app.mini_map_pos = 0xff;
                hasSave = false;
                save_item_make(app);
                for (j = 0; j < 3; j++){
                    if (app.sav_tmp_dat[j][0] != 0){
                        hasSave = true;
                        break;
                    }
                }
                if (hasSave){
                    app.ttlDsp = 1;
                    initSel = 2;
                    startSel = 2;
                }
                sel_ctrl_init(app, 0, initSel, 5);
                // When a quick save exists the cursor starts on item 1 instead.
                if (quick_save_chk(app) != 0){
                    app.selNum = 1;
                    startSel = 1;
                }
                if (app.sys_save[0x65] != 0){
                    icade_active = true;
                } else {
                    icade_active = false;
                }
                icade_key_csr_init();
                app.endFlg = 0;
                app.genFlg = 0;
                app.genCnt = 0;
                app.sftKeyChg = 0;
                app.sftKeyChg2 = 0;
                app.taiken_save_flg = 0;
                app.efe_wait_pha = 0;
                app.efe_wait_worp_x = -1;
                app.debComIdx = 0;
                app.bk_bgm = 1;
                app.bk_gamPha = 6;
                app.gamPha = 7;
                app.keep_data_chk_start = 0;
                shared_data.sys_window_flg = KEY_DIR_2;
                shared_data.key_spr_not_draw = 1;
                app.menu_act_time = 0;
                gctrl_game_init(app);
                app.review_flg = 0;
                movie_loop_cnt = Time.realtimeSinceStartup;
                app.mnuFlg = 0;
                app.efe_end_next_pha = 0;
                // With a quick save the list holds items 0 to 5; without one it holds 0, 2, 3, 4
                // and 5, and a starting cursor of 2 becomes list position 1, where item 2 sits.
                // crack_flg nonzero drops the last entry in both cases.
                if (quick_save_chk(app) != 0){
                    for (j = 0; j < 6; j++){
                        app.have_item_list[j] = (short)j;
                    }
                    app.have_item_list_max = 6;
                    if(shared_data.crack_flg != 0){
                        app.have_item_list_max--;
                    }
                } else {
                    app.have_item_list[0] = 0;
                    app.have_item_list[1] = 2;
                    app.have_item_list[2] = 3;
                    app.have_item_list[3] = 4;
                    app.have_item_list[4] = 5;
                    app.have_item_list_max = 5;
                    if (startSel != 0){
                        startSel = 1;
                    }
                    if(shared_data.crack_flg != 0){
                        app.have_item_list_max--;
                    }
                }
                app.itemIdxSta = 0;
                app.itemIdx = 0;
                // The roll shows have_item_list_max entries with five visible and starts at offset
                // startSel - 2, for example 0 when startSel is 2.
                dram_roll_init(0, 1, 300, 0x106, app.have_item_list, null, null, 300, 0x3c, app.have_item_list_max, 5, startSel - 2, 2);
                goto case 7;

            // While title_menu runs, game_q_save_data -1 triggers one quick save check, caching 1
            // if a quick save exists and 0 otherwise.
            case 7:     //Title menu
                unlock_ad_koukoku_wait = 10;
                if (game_q_save_data == -1L){
                    game_q_save_data = 0L;
                    if (quick_save_chk(app) != 0) {
                        game_q_save_data = 1L;
                    }
                }
                shared_data.enable_vol = 1;
                app.title_jump = app.btl_jump = 0;

                app.kakin_jump_flg = 0;
                app.sync_time = 90;
                bgm_req(app, 1);
                __setColor(app, 0xc0037);
                draw_title(app);
                i3d_flush(app);
                __setColor(app, 0xffff00);
                setHutiColor(app, 0);
                tapped = 0;

                // logo_cnt -1 means the menu is active. Before that the whole screen is tap area
                // 10 and select sets logo_cnt to -1, with tapped set so the same press does not
                // also choose a menu item.
                if (app.logo_cnt == -1){
                    if (app.selNum < 6){
                        // While the cursor is in the list (selNum below 6) the roll takes input
                        // and returns the current list position in itemIdx.
                        app.itemIdx = dram_item_list_ctrl(app, 0, app.joyCnt);
                    }
                    dram_area_set(0, 330, 353, 280, 303, 400, 362);
                    dram_roll_item_draw(app, 0,330,353, ref app.itemIdxSta,0,1);
                    if (app.fade_cnt == 0){
                        news_window_ctrl();
                    }
                    // The contact button appears only after otoiawase_wait runs out; until then
                    // joyTrg is cleared on every call, so later checks in this call see no
                    // trigger. It is highlighted when selNum is 6 and sys_save[KEY_DIR_17] is
                    // nonzero.
                    if (otoiawase_wait == 0){
                        width = 220;
                        height = KEY_DIR_26;
                        x = screen_ofx + (960 - (width + 4 + KEY_DIR_1));
                        y = 2 - screen_ofy;
                        winFlg = 8;
                        curFlg = 0;
                        __setColor(app, 0xffffff);
                        setShadowColor(app, 0);
                        if ((app.selNum == 6) && (app.sys_save[KEY_DIR_17] != 0)){
                            winFlg = 0x4008;
                            curFlg = 4;
                            __setColor(app, 0xffff00);
                        }
                        draw_win_cur_area(app, x, y, width, height, winFlg, curFlg, 100, KEY_LADDER);
                        setFont(0, KEY_DIR_4);
                        if (japan == true){
                            drawString_sub(app, "攻略／お問い合わせ", x + (width / 2), y + ((height - font_size) / 2), 9);
                        } else {
                            drawString_sub(app, "Help/Contact", x + (width / 2), y + ((height - font_size) / 2), 9);
                        }
                        setFont(0, 0x18);
                    } else {
                        otoiawase_wait--;
                        app.joyTrg = 0L;
                    }
                    width = 180;
                    height = KEY_DIR_26;
                    x = KEY_DIR_5 - screen_ofx;
                    y = 2 - screen_ofy;
                    alpha = 100;
                    // The sprite at the top-left is drawn with alpha from icade_col_par_get when
                    // selNum is 7 under the same flag, and tap key KEY_DIR_11 covers it.
                    if ((app.selNum == 7) && (app.sys_save[KEY_DIR_17] != 0)){
                        alpha = icade_col_par_get();
                        __setColor(app, 0xffff00);
                    }
                    //System settings
                    SprReqSub(shared_data.all_img[10], x, y, -1, -1, -1, -1, 0, 0, 100, 100, 0, -1, 0, 100, alpha);
                    sys_key_req(KEY_DIR_11, x, y, 150, KEY_DIR_ANA_ALL, 1, 2);
                } else {
                    tapped = 1;
                    sys_key_req(10, -screen_ofx, -screen_ofy, screen_width, screen_height, 1, 2);
                    if ((app.joyTrg & _KEY_DIR_SELECT) != 0L){
                        app.logo_cnt = -1;
                    }
                }
                hasSave = false;
                // Menu decisions happen only while no menu animation runs (menu_act_time 0), and
                // either endFlg forces one or select was pressed with the cursor in the list, no
                // fade and no start tap this call.
                if (app.menu_act_time == 0){
                    if ((app.endFlg != 0) || (((app.selNum < 6) && ((app.joyTrg & _KEY_DIR_SELECT) != 0L)) && ((app.fade_cnt == 0) && (tapped == 0)))){
                        if (app.show_bonus_point_flg == 0){
                            choice = 0;
                            if ((app.joyTrg & _KEY_DIR_SELECT) != 0L){
                                // selNum becomes have_item_list[itemIdx], so it is an item id, not
                                // a list position. Item 2 with no save slot (ttlDsp 0) gives
                                // choice 2, which does nothing but still uses up the input.
                                app.selNum = app.have_item_list[app.itemIdx];
                                if ((app.selNum == 2) && (app.ttlDsp == 0)){
                                    choice = 2;
                                }
                            }
                            if((touch_mode != 0) && (choice == 1)){
                                choice = 0;
                            }
                            if (choice == 0){
                                news_window_release();
                                _setSoftLabel(app, 1, string.Empty);
                                app.sftKeyChg2 = -1;
                                app.sftKeyNum2 = 0;
                                _setSoftLabel(app, 0, string.Empty);
                                app.sftKeyChg = -1;
                                app.sftKeyNum = 0;
                                app.joy_wait = 2L;
                                snd_req_sub(app, KEY_DIR_8, 1);
                                app.continue_flg = 0;
                                app.con_mst_flg = 0;
                                app.worpFlg = 0;
                                app.efe_draw_flg = 0;
                                // Item 1 stops sound, deletes the five title images and loads
                                // quick save 3 directly, ending the call at once.
                                if (app.selNum == 1){
                                    bgm_stop(app);
                                    snd_stop(app, 0);
                                    image_delete(app, 1);
                                    image_delete(app, 2);
                                    image_delete(app, 9);
                                    image_delete(app, 3);
                                    image_delete(app, 10);
                                    game_load(app, 3);
                                    app.not_flip_cnt = 2;
                                    return;
                                }
                                // Item 3 goes to KEY_DIR_3 with group 4, item 4 to the help phase
                                // 14 with group 3, item 2 to KEY_DIR_6 with group 1, item 5 to
                                // phase 80 with an analytics event, and any other item to the
                                // difficulty phase 0x39 with two choices.
                                if (app.selNum == 3){
                                    app.sftKeyChg = 0;
                                    app.selOpt = 0;
                                    app.selOptSta = 0;
                                    app.gamPha = KEY_DIR_3;
                                    app.selMnu = 10;
                                    app.title_jump = 1;
                                    app.selGrp = app.selSys = 4;
                                } else if (app.selNum == 4){
                                    app.help_idx = app.help_sub_idx = 0;
                                    app.help_idx_sta = 0;
                                    app.sftKeyChg = 0;
                                    app.selMnu = 10;
                                    app.gamPha = 14;
                                    app.title_jump = 1;
                                    app.selGrp = app.selSys = 3;
                                } else if (app.selNum == 2){
                                    app.gamPha = KEY_DIR_6;
                                    app.selMnu = 10;
                                    app.title_jump = 1;
                                    app.selGrp = app.selSys = 1;
                                } else if (app.selNum == 5){
                                    app.gamPha = 80;
                                    app.title_jump = 1;
                                    analytics_send_idx(app, KEY_SENSOR_INIT, 1L);
                                } else {
                                    app.gamPha = 0x39;
                                    app.sftKeyChg = 3;
                                    icade_key_csr_init();
                                    sel_ctrl_init(app, 1, 1, 2);
                                }
                            }
                            else if (choice == 1){
                                snd_req_sub(app, KEY_DIR_7, 1);
                            }
                            // hasSave now means the input was used, so the cursor moves and fades
                            // below are skipped for this call.
                            hasSave = true;
                        }
                    }
                }
                if (!hasSave){
                    if (app.fade_cnt == 0){
                        if (app.gamPha == 7){
                            // Trigger bits 64 and 128 move the cursor between the list, the
                            // contact button (6) and the corner button (7), returning to the
                            // current list item on leaving. Bit 16777216 or select on 6 opens
                            // contact (0x6a); bit 0x2000000 or select on 7 goes to phase 100.
                            // Neither opens while show_bonus_point_flg is set.
                            if ((app.selNum < 6) && ((app.joyTrg & 64L) != 0L)){
                                snd_req_sub(app, KEY_DIR_7, 1);
                                app.selNum = 6;
                            } else if ((app.selNum == 6) && ((app.joyTrg & 128L) != 0L)){
                                snd_req_sub(app, KEY_DIR_7, 1);
                                app.selNum = app.have_item_list[app.itemIdx];
                            } else if ((((app.joyTrg & 16777216L) != 0L) || ((app.selNum == 6) && ((app.joyTrg & _KEY_DIR_SELECT) != 0L))) && (app.show_bonus_point_flg == 0)){
                                //Help / contact page
                                snd_req_sub(app, KEY_DIR_8, 1);
                                app.gamPha = 0x6a;
                            } else if ((app.selNum < 6) && ((app.joyTrg & 128L) != 0L)){
                                snd_req_sub(app, KEY_DIR_7, 1);
                                app.selNum = 7;
                            } else if ((app.selNum == 7) && ((app.joyTrg & 64L) != 0L)){
                                snd_req_sub(app, KEY_DIR_7, 1);
                                app.selNum = app.have_item_list[app.itemIdx];
                            }
                            else if (((app.joyTrg & 0x2000000L) != 0L) || ((app.selNum == 7) && ((app.joyTrg & _KEY_DIR_SELECT) != 0L))){
                                if (app.show_bonus_point_flg == 0){
                                    snd_req_sub(app, KEY_DIR_8, 1);
                                    app.gamPha = 100;
                                    analytics_send_idx(app, 0x3a, 1L);
                                }
                            }
                        }
                        snd_on_off_chk(app);
                    }
                    // A positive fade_cnt fades in, alpha fade_cnt * 51, one step per call; a
                    // negative one fades out from -5 up to 0, alpha (5 + fade_cnt) * 51, and on
                    // reaching 0 it is set to 0x270f (9999). Menu decisions need fade_cnt 0.
                    if(app.fade_cnt != 0){
                        if(app.fade_cnt > 0){
                            str_canvas_flush();
                            fillRectRGB(0, 0, 960, 640, 0 | (((0xff * app.fade_cnt) / 5) & 0xff) << 0x18, 0x00, 1);
                            i3d_flush(app);
                            app.fade_cnt--;
                        } else {
                            str_canvas_flush();
                            fillRectRGB(0, 0, 960, 640, 0 | (((0xff * (5 + app.fade_cnt)) / 5) & 0xff) << 0x18, 0x00, 1);
                            i3d_flush(app);
                            app.fade_cnt++;
                            if (app.fade_cnt == 0){
                                app.fade_cnt = 0x270f;
                            }
                        }
                    }
                }
                // While a title menu animation runs, title_menu_back and title_menu_back_end draw
                // it each call.
                if (app.menu_act_time != 0){
                    title_menu_back(app);
                    title_menu_back_end(app);
                }
                goto default;

            // selNum is passed through icade_key_csr_get, and four buttons are drawn with tap keys
            // 14, KEY_DIR_1, KEY_DIR_2 and KEY_DIR_3, over a dark band holding the descriptions.
            case 0x39:  //Difficulty
                bgm_req(app, 1);
                app.selNum = icade_key_csr_get(app.selNum);
                __setColor(app, 0xc0037);
                draw_title(app);
                if(japan == true){
                draw_ptn_key_sub(app, "ＥＡＳＹ", KEY_DIR_16, 385, 0xca, 0x48, 14, 0, app.selNum, 0);
                draw_ptn_key_sub(app, "ＮＯＲＭＡＬ", 0xff, 385, 0xca, 0x48, KEY_DIR_1, 1, app.selNum, 0);
                draw_ptn_key_sub(app, "ＨＡＲＤ", 480, 385, 0xca, 0x48, KEY_DIR_2, 2, app.selNum, 0);
                draw_ptn_key_sub(app, "ＨＥＬＬ", 0x2c1, 385, 0xca, 0x48, KEY_DIR_3, 3, app.selNum, 0);
                } else {
                draw_ptn_key_sub(app, "Easy", KEY_DIR_16, 385, 0xca, 0x48, 14, 0, app.selNum, 0);
                draw_ptn_key_sub(app, "Normal", 0xff, 385, 0xca, 0x48, KEY_DIR_1, 1, app.selNum, 0);
                draw_ptn_key_sub(app, "Hard", 480, 385, 0xca, 0x48, KEY_DIR_2, 2, app.selNum, 0);
                draw_ptn_key_sub(app, "Expert", 0x2c1, 385, 0xca, 0x48, KEY_DIR_3, 3, app.selNum, 0);
                }
                fillRectRGB(-screen_ofx, 480 + screen_ofy, screen_width, 160, -872415232, -1, 1);
                if(japan == true){
                    __setColor(app, 16774950);
                    drawStringCenter("難易度を選択してください。", 480, 490 + screen_ofy);
                    __setColor(app, 16777215);
                    drawStringCenter("ＥＡＳＹ: 初心者向けで、敵が弱めに設定されています。", 480, 520 + screen_ofy);
                    drawStringCenter("ＮＯＲＭＡＬ: 敵の強さがバランス良く設定されています。", 480, 550 + screen_ofy);
                    __setColor(app, 16746649);
                    drawStringCenter("ＨＡＲＤ: かなり敵が強く、獲得経験値なども少し高めに設定されています。", 480, 580 + screen_ofy);
                    __setColor(app, 16724804);
                    drawStringCenter("ＨＥＬＬ: 上級者向けでとても敵が強く、獲得経験値なども高く設定されています。", 480, 610 + screen_ofy);
                } else {
                    __setColor(app, 16774950);
                    drawStringCenter("Please select a difficulty.", 480, 490 + screen_ofy);
                    __setColor(app, 16777215);
                    drawStringCenter("Easy: This mode is for players new to the RPG genre.", 480, 520 + screen_ofy);
                    drawStringCenter("Normal: This mode provides a good balance and challenge.", 480, 550 + screen_ofy);
                    __setColor(app, 16746649);
                    drawStringCenter("Hard: This mode increases enemy strength, but also the rewards.", 480, 580 + screen_ofy);
                    __setColor(app, 16724804);
                    drawStringCenter("Expert: This mode is not for the faint of heart.", 480, 610 + screen_ofy);
                }
                // Mask 245760 holds four bits, 14 to 17. Tapping an unselected difficulty only
                // selects it with a sound (choice 1); tapping the selected one starts the game.
                if ((app.joyTrg & 245760L) != 0L){
                    choice = 0;
                    if ((app.joyTrg & _KEY_DIR_0) != 0L){
                    // Easy
                        if (app.selNum != 0){
                            app.selNum = 0;
                            shared_data._selNum = 0;
                            choice = 1;
                        }
                    } else if ((app.joyTrg & _KEY_DIR_1) != 0L){
                    // Normal
                        if (app.selNum != 1){
                            app.selNum = 1;
                            shared_data._selNum = 1;
                            choice = 1;
                        }
                    } else if ((app.joyTrg & _KEY_DIR_2) != 0L){
                    // Hard
                        if (app.selNum != 2){
                            app.selNum = 2;
                            shared_data._selNum = 2;
                            choice = 1;
                        }
                    } else if (((app.joyTrg & _KEY_DIR_3) != 0L) && (app.selNum != 3)){
                    // Expert
                        app.selNum = 3;
                        shared_data._selNum = 3;
                        choice = 1;
                    }
                    // In touch mode choice 1 is turned into 0, so one tap on any difficulty starts
                    // the game.
                    if((touch_mode != 0) && (choice == 1)){
                        choice = 0;
                    }
                    // Starting: the title images are freed, game data is initialised, the
                    // difficulty is stored in scr_flg[0x8c] and sys_save[KEY_DIR_11] and saved,
                    // and phase 11 starts the map with the player pattern of character
                    // scr_hensu[0x10d] and a fresh message log.
                    if (choice == 0){
                        snd_req_sub(app, KEY_DIR_8, 1);
                        snd_stop(app, 0);
                        image_delete(app, 1);
                        app.sync_time = KEY_DIR_ALL;
                        image_delete(app, 2);
                        image_delete(app, 9);
                        image_delete(app, 3);
                        image_delete(app, 10);
                        __setColor(app, 0);
                        _fillRect(0, 0, 960, 640);
                        game_data_init(app);
                        app.scr_flg[0x8c] = (sbyte)app.selNum;
                        app.sys_save[KEY_DIR_11] = app.scr_flg[0x8c];
                        data_idx_save(app, app.sys_save, 0, 0, SYS_KEY_BUTTON_ON);
                        analytics_gameLV_change(app, app.selNum, 0, 0);
                        app.map_name_idx = app.scr_hensu[260];
                        app.map_name_cancel = 0;
                        app.battle_flg = false;
                        app.jskl_set_flg = false;
                        app.sftKeyChg = 0;
                        app.gamPha = 11;
                        app.genCnt = 0;
                        app.genFlg = 0;
                        app.image_ptn[1] = get_ply_ptn(app, app.scr_hensu[0x10d]);
                        app.startGameTime = currentTimeMillis();
                        app.suspendTime = 0;
                        msg_rireki_init(app);
                    }
                    else if (choice == 1){
                        snd_req_sub(app, KEY_DIR_7, 1);
                    }
                }
                else if ((app.joyTrg & _KEY_DIR_SOFT1) != 0L){
                    // Soft key 1 returns to title setup phase 6.
                    snd_req_sub(app, KEY_DIR_8, 1);
                    app.gamPha = 6;
                    app.sftKeyChg = 0;
                }
                cock_waku_draw(app, 0);
                goto default;

            case 0x2a:
                app.gamPha = KEY_DIR_29;
                app.proPha = 1;
                goto case 0x2b;

            // draw_pos_bai_flg is zeroed while the story draws and restored at the end of the
            // case.
            case 0x2b:  //Story
                savedBai = draw_pos_bai_flg;
                draw_pos_bai_flg = 0;
                snd_on_off_chk(app);
                __setColor(app, 0xc063a);
                _fillRect(0, 0, 960, 640);
                sys_key_req(10, -screen_ofx, -screen_ofy, screen_width, screen_height, 1, 2);
                // Holding select adds 8 to genCnt per call instead of 1, so the scrolling text
                // runs eight times faster.
                if ((app.joy & _KEY_DIR_SELECT) != 0L){
                    app.genCnt += 8;
                } else {
                    app.genCnt++;
                }
                switch (app.proPha)
                {
                    // Step 0 starts BGM 8 and effect KEY_DIR_SC_DN; step 5 draws the effect until
                    // bit 128 of efe_draw_flg marks its end, then starts the scroll at pro_str_idx
                    // -9 with genCnt 0.
                    case 0:
                        bgm_req(app, 8);
                        app.proPha = 5;
                        app.pro_fill_ht = KEY_DIR_26;
                        efe_set(app, KEY_DIR_SC_DN, 10, 0, 0, 0);
                        goto case 5;

                    case 5:
                        SprReqSubF(shared_data.all_img[1], -88, -64, -1, -1, -1, -1, 0, 0, 1136f / Iget_image_width(1), 768f / Iget_image_height(1), 0, -1, 0, 100, 100);
                        disp_efe_ctrl(app);
                        if ((app.efe_draw_flg & 128) != 0){
                            app.genCnt = 0;
                            app.pro_str_idx = -9;
                            app.proPha = 6;
                        }
                        else
                        {
                        efe_draw(app);
                        }
                        break;

                    case 6:
                        SprReqSubF(shared_data.all_img[1], -88, -64, -1, -1, -1, -1, 0, 0, 1136f / Iget_image_width(1), 768f / Iget_image_height(1), 0, -1, 0, 100, 100);
                        setClipPush();
                        setClip(0, 0x73, 960, 0x1ad);
                        // One text line scrolls in per KEY_DIR_12 counts: pro_str_idx rises when
                        // genCnt reaches (pro_str_idx + 10) * KEY_DIR_12. Starting at -9 means the
                        // first line appears at the bottom row of the nine drawn, and rows shift
                        // up by genCnt % KEY_DIR_12 inside the clip.
                        if (app.genCnt >= ((app.pro_str_idx + 10) * KEY_DIR_12)){
                            app.pro_str_idx++;
                        }
                        for (k = 0; k < 9; k++){
                            if (((k + app.pro_str_idx) >= 0) && ((k + app.pro_str_idx) < prologue2_str.Length))
                            {
                                // Each prologue entry holds a colour index as text in field 0,
                                // parsed into col_tbl, and the line itself in field 1.
                                j = int.Parse(prologue2_str[k + app.pro_str_idx][0]);
                                __setColor(app, col_tbl[j]);
                                drawString_sub(app, prologue2_str[k + app.pro_str_idx][1], 480, (USER_KEY_BUTTON_MAX + (k * KEY_DIR_12) - (app.genCnt % KEY_DIR_12)) * 2, 1);  //Scrolling text
                            }
                        }
                        setClipPop();
                        // When genCnt passes (lines + 8) * KEY_DIR_12 + KEY_DIR_16, every line has
                        // scrolled off and effect 14 closes the story.
                        if (app.genCnt > (((prologue2_str.Length + 8) * KEY_DIR_12) + KEY_DIR_16)){
                            app.proPha = 7;
                            efe_set(app, 14, 10, 0, 0, 0);
                        }
                        break;

                    case 7:
                        SprReqSubF(shared_data.all_img[1], -88, -64, -1, -1, -1, -1, 0, 0, 1136f / Iget_image_width(1), 768f / Iget_image_height(1), 0, -1, 0, 100, 100);
                        disp_efe_ctrl(app);
                        if ((app.efe_draw_flg & 128) != 0){
                            __setColor(app, 0);
                            _fillRect(0, 0, 960, 640);
                            image_delete(app, 1);
                            // scr_hensu[90] zero goes to KEY_DIR_30 with label 0 set to KEY_DIR_4,
                            // then cleared to 0 below; otherwise the map starts with scr_flg[60] =
                            // 1, scr_hensu[0x58] = 0x63 and the map name suppressed.
                            if (app.scr_hensu[90] == 0){
                                app.gamPha = KEY_DIR_30;
                                app.sftKeyChg = KEY_DIR_4;
                                app.sftKeyChg2 = 0;
                            } else {
                                app.gamPha = 11;
                                app.scr_flg[60] = 1;
                                app.scr_hensu[0x58] = 0x63;
                                app.map_name_cancel = 1;
                            }
                            app.efe_draw_flg = 0;
                            snd_stop(app, 0);
                            app.sftKeyChg = 0;
                        }
                        else
                        {
                        efe_draw(app);
                        }
                        break;

                    // Step 8 skips straight to the map start without drawing the story.
                    case 8:
                        __setColor(app, 0);
                        _fillRect(0, 0, 960, 640);
                        image_delete(app, 1);
                        app.gamPha = 11;
                        app.efe_draw_flg = 0;
                        snd_stop(app, 0);
                        app.sftKeyChg = 0;
                        break;
                }
                draw_pos_bai_flg = savedBai;
                goto default;

            // Notice shown before a clear save; the whole screen is tap area 10.
            case 0x2c:  //Clear data confirmation
                __setColor(app, 0);
                _fillRect(0, 0, 960, 640);
                msg_window_draw(app, 0 - screen_ofx, 480 + screen_ofy, 0);
                setFont(0, KEY_DIR_18);
                __setColor(app, 0xffffff);
                if (japan == true){
                drawStringCenter("クリアデータをセーブすると「◆」マークがつきます。", 480, 480 + screen_ofy + KEY_DIR_24 - KEY_DIR_SC_UP);
                drawStringCenter("このセーブデータをロードすると", 480, (480 + screen_ofy + KEY_DIR_24 - KEY_DIR_SC_UP) + KEY_DIR_28);
                drawStringCenter("新たなお話の展開があるかもしれません。", 480, (480 + screen_ofy + KEY_DIR_24 - KEY_DIR_SC_UP) + 84);
                } else {
                drawStringCenter("Saving the Clear Data will cause a ◆ mark to appear", 480, 480 + screen_ofy + KEY_DIR_24 - KEY_DIR_SC_UP);
                drawStringCenter("next to the Save Data. Loading this Save Data will", 480, (480 + screen_ofy + KEY_DIR_24 - KEY_DIR_SC_UP) + KEY_DIR_28);
                drawStringCenter("allow for a new ending!", 480, (480 + screen_ofy + KEY_DIR_24 - KEY_DIR_SC_UP) + 84);
                }
                setFont(0, 0x18);
                draw_ptn(app, 0x119, 894 + screen_ofx, ((480 + screen_ofy) + (104 - KEY_DIR_SC_UP)) + (app.sysTim / 4) % 5);  //Down arrow
                sys_key_req(10, -screen_ofx, -screen_ofy, screen_width, screen_height, 1, 2);
                // Select builds the clear save, records sys_save[KEY_DIR_5] = 1 and saves it, then
                // goes to KEY_DIR_10 with clr_save_flg and title_jump set.
                if ((app.joyTrg & _KEY_DIR_SELECT) != 0L){
                    snd_req_sub(app, KEY_DIR_8, 1);
                    app.gamPha = KEY_DIR_10;
                    app.clr_save_flg = 1;
                    app.title_jump = 1;
                    clear_save_make(app);
                    app.sys_save[KEY_DIR_5] = 1;
                    data_idx_save(app, app.sys_save, 0, 0, SYS_KEY_BUTTON_ON);
                    app.sftKeyChg = 9;
                }
                goto default;

            // Load menu: the init case falls into the running case, which draws the title behind
            // it and lets menu_load_ctrl change gamPha.
            case 20:
                menu_load_init(app);
                goto case 0x15;

            // The menu is only drawn while gamPha is still KEY_DIR_7 after control and either an
            // animation is running or the title menu has not ended; the frame is added only when
            // opened from the title.
            case 0x15:
                draw_title(app);
                menu_load_ctrl(app);
                if (app.gamPha == KEY_DIR_7){
                    title_menu_back(app);
                    if (app.menu_act_time != 0 || ((app.menu_act_time == 0) && (app.title_menu_end_flg == 0))){
                        menu_load_draw(app);
                    }
                    title_menu_back_end(app);
                    if(app.title_jump != 0){
                    cock_waku_draw(app, 0);
                    }
                }
                goto default;

            // Save menu: same pattern as the load menu, with a black background instead of the
            // title.
            case 0x18:
                menu_save_init(app);
                goto case 0x19;

            case 0x19:
                __setColor(app, 0);
                _fillRect(0, 0, 960, 640);
                menu_save_ctrl(app);
                // The frame is drawn when opened from the title, for a clear save, or when
                // taiken_save_flg is set.
                if (app.gamPha == KEY_DIR_11){
                    title_menu_back(app);
                    if ((app.menu_act_time != 0) || ((app.menu_act_time == 0) && (app.title_menu_end_flg == 0))){
                        menu_save_draw(app);
                    }
                    title_menu_back_end(app);
                    if (((app.title_jump != 0) || (app.clr_save_flg != 0)) || (app.taiken_save_flg != 0)){
                        cock_waku_draw(app, 0);
                    }
                }
                goto default;

            // Map start frees battle, map and character images, then starts staged loading mode 2
            // and coroutine request 1, so the next calls run the loading branch at the top before
            // phase KEY_DIR_SC_UP continues.
            case 11:    //Map start
                ctl_img_free(app);
                btl_chr_img_init(app);
                btl_voi_all_release();
                map_chr_img_free(app);
                image_delete(app, KEY_DIR_ANA_ALL);
                image_delete(app, KEY_DIR_ANA_ALL2);
                image_delete(app, 0x39);
                image_delete(app, 11);
                image_delete(app, KEY_DIR_MOVE);
                // When continuing with scr_flg[60] clear, the warp walk is reset and efe_wait_pha
                // set to 2.
                if (app.continue_flg != 0){
                    if (app.scr_flg[60] == 0){
                        app.worpWalk = 0;
                        app.efe_wait_pha = 2;
                    }
                }
                app.get_res_mode = 2;
                app.get_res_mode_idx = 0;
                app.draw_gage_len = 0;
                app.gamPha = KEY_DIR_SC_UP;
                app.sftKeyChg = 0;
                app.bk_sftKeyChg2 = app.bk_sftKeyChg = -1;
                app.niku_reset_cancel_flg = 0;
                shared_data.key_spr_not_draw = 0;
                app.sub_cock_draw_cancel_flg = 0;
                app.game_load_flg = 0;
                layer_zoom[1] = 1f;
                GSYS.res_unload_req_flg = 1;
                // Two collections around WaitForPendingFinalizers let objects released by
                // finalizers be reclaimed too, after res_unload_req_flg asks for resources to be
                // unloaded.
                System.GC.Collect();
                System.GC.WaitForPendingFinalizers();
                System.GC.Collect();
                key_buf_clear();
                if (app.scr_flg[0x65] == 2){
                    __setColor(app, 0xffffff);
                }
                else
                {
                    __setColor(app, 0);
                }
                _fillRect(0, 0, 960, 640);
                coroutine_make_flg = 1;
                // An interstitial request is made only when scr_flg[0xb2] is 0.
                if (app.scr_flg[0xb2] == 0){
                    interstitial_req(app, -1);
                }
                goto default;

            // Map loading keeps the loading screen up until coroutine_pha returns to 0, then
            // resets routing, zoom targets and map flags, requests the map BGM and switches to the
            // map phase KEY_DIR_SC_DN.
            case 12:    //Map loading
                layer_zoom[1] = 1f;
                if (app.scr_flg[0x65] == 2){
                    __setColor(app, 0xffffff);
                } else {
                    __setColor(app, 0);
                }
                _fillRect(0, 0, 960, 640);
                if (app.scr_flg[0x65] == 0){
                    draw_now_loading(app, app.sysTim, icade_col_par_get());
                }
                // The switch happens in the same call as the last loading frame; sys_window_flg is
                // set to KEY_DIR_2 on every call here.
                if (coroutine_pha == 0){
                    GSYS.route_ctrl_init(1);
                    zoom_ty = zoom_tx = -1;
                    app.gamPha = KEY_DIR_SC_DN;
                    app.scr_flg[KEY_DIR_14] = KEY_DIR_2;
                    app.scr_flg[0x3f] = 0;
                    app.now_loading_type = 0;
                    cel_move_cnt = 4;
                    nuru_chk_tbl = nuru_chk_tbl_base;
                    map_bgm_req_set(app);
                    wep_work_err_chk(app);
                    ad_banner_request_cancel = 1;
                }
                shared_data.sys_window_flg = KEY_DIR_2;
                goto default;

            // Battle setup phases each hand off to their own helpers, which set the next phase.
            case 32:
                pha_btl_ini(app);
                GSYS.route_ctrl_init(1);
                zoom_ty = zoom_tx = -1;
                ply_next_pos_init(app);
                goto default;

            case 0x31:
                pha_btl_retry_ini(app);
                goto default;

            case 0x21:
                pha_btl_ini_map(app);
                goto default;

            case 0x34:
                pha_btl_ini_map2(app);
                goto default;

            // One call per step: char_font_set runs and ply_fbx_load_idx advances, so six calls
            // pass before phase 0x4c.
            case 0x4b:
                char_font_set(app, KEY_DIR_2);
                __setColor(app, 0);
                _fillRect(0, 0, 960, 640);
                draw_now_loading(app, app.sysTim, icade_col_par_get());
                app.ply_fbx_load_idx++;
                if (app.ply_fbx_load_idx >= 6){
                    app.gamPha = 0x4c;
                    app.ply_fbx_load_idx = 0;
                }
                goto default;

            case 0x4c:
                pha_btl_ini2(app);
                goto default;

            case 0x4d:
                pha_btl_ini3(app);
                goto default;

            case 0x22:  //Battle
                pha_btl(app);
                goto default;

            // Map phase. While the message log is shown, scripts and movement are paused and only
            // message flags are carried into cptDrw.
            case 13:    //Map
                player_move_flg = 0;
                shared_data.sys_window_flg |= KEY_DIR_2;
                snd_on_off_chk(app);
                app.sync_time = KEY_DIR_ALL;
                if (app.rireki_disp_flg != 0){
                    app.cptDrw |= app.msgFlg;
                    // Mask -521 clears cptDrw bits 0x200 and 0x8 while a transition effect 1 to 3
                    // runs, or while more effects are queued than tefe_lock_cnt outside phase
                    // KEY_DIR_MAX, unless mov_next_flg is set.
                    if ((((app.efe_draw_flg & 0x7f) == 2) || ((app.efe_draw_flg & 0x7f) == 3) || ((app.efe_draw_flg & 0x7f) == 1)) || ((shared_data.effect_req_cnt > app.tefe_lock_cnt) && (app.gamPha != KEY_DIR_MAX)))
                    {
                        if (!app.mov_next_flg)
                        {
                            app.cptDrw &= -521;
                        }
                    }
                    // Message wait 2 copies a positive uin_cnt into uin_cnt_copy before zeroing
                    // it; waits 3 and 4 clear the captured drawing.
                    if (app.scr_msg_wait == 2){
                        if (app.uin_cnt > 0){
                            app.uin_cnt_copy = app.uin_cnt;
                        }
                        app.uin_cnt = 0;
                    }
                    if ((app.scr_msg_wait == 3) || (app.scr_msg_wait == 4)){
                        cptDraw_clr(app, app.bup_not_clr);
                    }
                } else {
                    // Route movement runs only with no script lock, no message wait, no effect
                    // running (or one marked finished by bit 0x80) and no menu; otherwise the
                    // route and the next-move target are reset so the player does not move on.
                    if ((!Scr_lock_chk(app) && (app.scr_msg_wait == 0)) && ((app.efe_draw_flg == 0) || ((app.efe_draw_flg & 0x80) != 0)) && (app.mnuFlg == 0)){
                        GSYS.route_ctrl_exec();
                        if (app.sys_save[KEY_DIR_17] == 0){
                            app.key_pad_chg_draw = 1;
                        }
                        if (app.heal_auto_pha != 0){
                            GSYS.route_ctrl_init(1);
                            ply_next_pos_init(app);
                            zoom_ty = zoom_tx = -1;
                        }
                    } else {
                        GSYS.route_ctrl_init(1);
                        ply_next_pos_init(app);
                    }
                    run_scr(app);
                    // When run_scr has loaded a game, the flag is cleared and the rest of the map
                    // drawing is skipped for this call.
                    if (app.game_load_flg != 0){
                        app.game_load_flg = 0;
                        goto default;
                    }
                    // sync_time is 90 with a menu open or cptDrw bits 0x1408, 60 while scripts
                    // lock or wait, and otherwise stays at KEY_DIR_ALL set above.
                    if ((app.mnuFlg != 0) || ((app.cptDrw & 0x1408) != 0)){
                        app.sync_time = 90;
                    } else if (Scr_lock_chk(app) || (app.scr_msg_wait != 0)){
                        app.sync_time = 60;
                    }
                }
                paint_scr(app);
                game_end_chk(app);
                // cock_half_wait counts up to KEY_DIR_26 while there is no movement, direction or
                // iCade move input, and returns to 0 as soon as any of those or a pending target
                // appears.
                if (((player_move_flg == 0) && (shared_data.key_deg == -1)) && (!icade_move_key_on())){
                    if (app.cock_half_wait < KEY_DIR_26){
                        app.cock_half_wait++;
                    }
                } else if (((shared_data.key_deg != -1) || icade_move_key_on()) || (app.ply_next_pos_x >= 0) || (app.ply_next_pos_y >= 0)){
                    app.cock_half_wait = 0;
                }
                goto default;

            case 0x2f:
                pha_btl_end_ini(app);
                goto default;

            case 0x25:  //Battle result
                pha_btl_end(app);
                goto default;

            case 0x47:  //Return to map
                // genCnt delays the return by that many calls.
                if (app.genCnt > 0)
                {
                    app.genCnt--;
                    goto default;
                }
                map_chr_img_set(app, app.scr_hensu[0x12b]);
                if (app.map_op_del_flg){
                    if (app.scr_hensu[0x12b] == 0){
                        char_font_set(app, KEY_DIR_18);
                    } else {
                        char_font_set(app, USER_KEY_BUTTON_MAX);
                    }
                    app.map_op_del_flg = false;
                }
                // scr_hensu[0x105] value 2 is consumed here and plays effect KEY_DIR_SC_DN.
                if (app.scr_hensu[0x105] == 2){
                    app.scr_hensu[0x105] = 0;
                    efe_set(app, KEY_DIR_SC_DN, 5, 0, 0, 0);
                }
                app.mnuFlg = 0;
                app.selMnu = 0;
                app.map_rewrite_flg = 1;
                app.gamPha = KEY_DIR_SC_DN;
                app.bk_gamPha = KEY_DIR_SC_DN;
                shared_data.sys_window_flg &= -33;
                shared_data.key_spr_not_draw = 0;
                __setColor(app, 0);
                _fillRect(0, 0, 960, 640);
                // A zoom saved in bk_layer_zoom is restored to layer 1 and then cleared, so it is
                // applied once.
                if (app.bk_layer_zoom != 0f){
                    layer_zoom[1] = app.bk_layer_zoom;
                    app.bk_layer_zoom = 0f;
                }
                key_buf_clear();
                // Points spent during battle are added back into kakin_hensu[0] and saved, and the
                // pending count cleared.
                if (app.btl_shouhi_agp_num != 0){
                    sint_add(app, app.kakin_hensu, 0, app.btl_shouhi_agp_num);
                    data_idx_save_short(app, app.kakin_hensu, 6, 0, app.kakin_hensu.Length);
                    kakin_point_update(app);
                    app.btl_shouhi_agp_num = 0;
                }
                goto default;

            // Game over setup enters KEY_DIR_25 with both questions inactive.
            case 0x26:
                app.gamPha = KEY_DIR_25;
                app.genCnt = 0;
                app.sftKeyChg = 0;
                app.sftKeyChg2 = 0;
                app.q_active = 0;
                app.q_active2 = 0;
                goto case 0x27;

            case 0x27:  //Game over
                shared_data.sys_window_flg = KEY_DIR_2;
                snd_on_off_chk(app);
                app.genCnt++;
                // After five calls the retry question opens with both cursors on 0.
                if ((app.q_active == 0) && (app.genCnt > 5)){
                    app.q_active = 1;
                    app.selAsk = 0;
                    app.q_selAsk = 0;
                }
                __setColor(app, 0);
                _fillRect(0, 0, 960, 640);
                req_flush(1);
                g2d_req_init(1f);
                __setColor(app, 0xffffff);
                setFont(0, KEY_DIR_18);
                if (app.q_active2 == 0){
                    if (japan == true){
                        _drawStringWidthCenter("ゲームオーバー", 480, 188 + app.fonty);
                    } else {
                        _drawStringWidthCenter("Game Over", 480, 188 + app.fonty);
                    }
                }
                // The total shown is kakin_hensu[0] plus points still pending from battle.
                if (japan == true){
                    _drawStringWidthCenter("現在の所持ＡＤＰ：" + (sint_get(app, app.kakin_hensu, 0) + app.btl_shouhi_agp_num), 480, 428 + app.fonty);
                } else {
                    _drawStringWidthCenter("Current ADP: " + (sint_get(app, app.kakin_hensu, 0) + app.btl_shouhi_agp_num), 480, 428 + app.fonty);
                }
                setFont(0, 0x18);
                // q_select runs while the confirmation is closed or an effect runs; with q_active2
                // set the confirmation replaces the title text.
                if (app.q_active == 1){
                    if ((app.q_active2 == 0) || (app.efe_draw_flg != 0)){
                        q_select(app);
                    }
                    if (app.q_active2 != 0){
                        decide = 0;
                        setFont(0, KEY_DIR_16);
                        if (japan == true){
                        _drawStringWidthCenter("１００ＡＤＰを消費し、途中から戦闘を再開します。", 480, 188 + app.fonty);
                        _drawStringWidthCenter("よろしいですか？", 480, 250 + app.fonty);
                        } else {
                        _drawStringWidthCenter("Using 100 ADP will resume the previous battle.", 480, 188 + app.fonty);
                        _drawStringWidthCenter("Is this okay?", 480, 250 + app.fonty);
                        }
                        for (j = 0; j < 2; j++){
                            winFlg = KEY_DIR_18;
                            strFlg = 1;
                            __setColor(app, 0xffffff);
                            if (j == app.q_selAsk){
                                winFlg = 0x4040;
                                __setColor(app, 0xffff00);
                                setHutiColor(app, 0);
                                strFlg |= 4;
                            }
                            // sys_key_req_hosei_flg is cleared just for these two tap keys, 14 and
                            // 15, and set again after each.
                            app.sys_key_req_hosei_flg = 0;
                            window_draw3(app, 0x52, 312 + (j * 0x3e) - 4, 800, KEY_DIR_28, winFlg);
                            sys_key_req(14 + j, 80, 312 + (j * 0x3e) - 6, 800, KEY_DIR_MENU, 1, 2);
                            app.sys_key_req_hosei_flg = 1;
                            if (japan == true) {
                                drawString_sub(app, ask_str2[j], 480, 312 + (j * 0x3e), strFlg);
                            } else {
                                drawString_sub(app, e_ask_str2[j], 480, 312 + (j * 0x3e), strFlg);
                            }
                        }
                        setFont(0, 0x18);
                        // A tap on the selected row decides; a tap on the other row moves the
                        // cursor and sets decide 2, so select in the same call is ignored.
                        if (((app.joyCnt & 1225L) == 0L) && ((app.joyTrg & 49152L) != 0L)){
                            sel = app.q_selAsk;
                            app.q_selAsk = (sbyte) get_sc_key_idx(app.joyTrg & 49152L);
                            if (sel == app.q_selAsk){
                                decide = 1;
                            } else {
                        snd_req_sub(app, KEY_DIR_7, 1);
                                decide = 2;
                            }
                        }
                        // Yes starts effect 14; no closes the confirmation. Keys in mask 9 flip
                        // the cursor between 0 and 1 with & 1.
                        if (decide != 2){
                            if (((app.joyTrg & _KEY_DIR_SELECT) != 0L) || (decide != 0)){
                                snd_req_sub(app, KEY_DIR_8, 1);
                                if (app.q_selAsk == 0){
                                    efe_set(app, 14, 5, 0, 0, 0);
                                } else {
                                    app.q_active2 = 0;
                                }
                            } else if ((app.joyCnt & 9L) != 0L){
                                snd_req_sub(app, KEY_DIR_7, 1);
                                app.q_selAsk = (sbyte) ((app.q_selAsk + 1) & 1);
                            }
                        }
                    }
                }
                cock_waku_draw(app, 1);
                // While an effect runs it is drawn until bit 128 marks its end, then the screen is
                // blacked out; with no effect and gamPha no longer KEY_DIR_25, the screen is
                // cleared and scr_flg[0x3b] reset.
                if (app.efe_draw_flg != 0) {
                    disp_efe_ctrl(app);
                    if ((app.efe_draw_flg & 128) != 0) {
                        __setColor(app, 0);
                        _fillRect(0, 0, 960, 640);
                    } else {
                        efe_draw(app);
                    }
                } else if (app.gamPha != KEY_DIR_25){
                    __setColor(app, 0);
                    _fillRect(0, 0, 960, 640);
                    app.scr_flg[0x3b] = 0;
                }
                goto default;

            // World map setup: if all_warp_use_chk returns 0, label 1 stays 0; player count and
            // cursors are reset and the world map prepared.
            case 40:
                app.gamPha = KEY_DIR_27;
                app.sftKeyChg2 = 0;
                app.sftKeyChg = 3;
                app.map_name_pha = 0;
                if (all_warp_use_chk(app) == 0){
                    app.sftKeyChg2 = 0;
                }
                app.player_max = (sbyte) player_num_get(app);
                app.selCurPos = app.show_chr = 0;
                world_map_show_init(app);
                shared_data.key_spr_not_draw = 1;
                app.selEqu = 0;
                app.genCnt = 0;
                app.selOpt = 0;
                app.selMnu = 0;
                goto default;

            case 0x29:  //World map
                app.sync_time = 90;
                snd_on_off_chk(app);
                // Active event characters without the KEY_DIR_SHARP bit keep animating while the
                // world map is shown.
                for (k = 0; k < app.eveChrCnt; k++){
                    if ((app.gchr_flg[k] != 0) && ((app.gchr_flg[k] & KEY_DIR_SHARP) == 0)){
                        gchr_cnt_ctrl(app, k);
                    }
                }
                paint_scr(app);
                world_map_show(app);
                cock_waku_draw(app, 0);
                // Soft key 1 starts effect 14 with bk_gamPha as the phase to return to.
                if (app.efe_draw_flg == 0){
                    if ((app.joyTrg & _KEY_DIR_SOFT1) != 0L){
                        snd_req_sub(app, KEY_DIR_8, 1);
                        efe_set(app, 14, 5, 0, 0, 0);
                        app.efe_end_next_pha = (short) app.bk_gamPha;
                        app.sync_time = KEY_DIR_ALL;
                    }
                } else {
                    disp_efe_ctrl(app);
                    // A negative efe_end_next_pha marks the return as done: the world map image is
                    // freed and labels and menu cursors reset.
                    if (app.efe_end_next_pha < 0){
                        image_delete(app, 1);
                        shared_data.key_spr_not_draw = 0;
                        app.sftKeyChg = 2;
                        app.sftKeyChg2 = 5;
                        app.selEqu = 0;
                        app.genCnt = 0;
                        app.selOpt = 0;
                        app.selMnu = 0;
                        app.selSys = 0;
                        app.selGrp = 0;
                    }
                    // An ended effect of type KEY_DIR_SC_DN clears efe_draw_flg; other ended
                    // effects leave it set.
                    if ((app.efe_draw_flg & 128) != 0){
                        if ((app.efe_draw_flg & 0x7f) == KEY_DIR_SC_DN){
                            app.efe_draw_flg = 0;
                        }
                    } else {
                        efe_draw(app);
                    }
                }
                goto default;

            // iCade configuration: init once, then run the control with draw_pos_bai_flg zeroed
            // and restored.
            case 58:
                icade_config_init(app);
                app.gamPha = 0x3b;
                goto case 0x3b;

            case 0x3b:
                savedBai = draw_pos_bai_flg;
                draw_pos_bai_flg = 0;
                icade_config_ctrl(app);
                draw_pos_bai_flg = savedBai;
                goto default;

            // Help, options and review follow the same init-then-run pattern as the load menu.
            case 0x0e:  //Help
                menu_help_init(app);
                goto case 0x12;

            case 0x12:
                draw_title(app);
                menu_help_ctrl(app);
                if (app.gamPha == KEY_DIR_4){
                    title_menu_back(app);
                    if ((app.menu_act_time != 0) || ((app.menu_act_time == 0) && (app.title_menu_end_flg == 0)))  {
                        menu_help_draw(app);
                    }
                    title_menu_back_end(app);
                    if(app.title_jump != 0){
                    cock_waku_draw(app, 0);
                    }
                }
                goto default;

            case 0x11:  //Option and settings
                menu_option_init(app);
                goto case 0x13;

            case 0x13:
                draw_title(app);
                // sub_menu_flg picks between the option and setting controllers, and the same
                // value picks which one is drawn.
                if (app.sub_menu_flg == 0){
                    menu_option_ctrl(app);
                } else if (app.sub_menu_flg == 1){
                    menu_setting_ctrl(app);
                }
                if (app.gamPha == KEY_DIR_5){
                    title_menu_back(app);
                    if ((app.menu_act_time != 0) || ((app.menu_act_time == 0) && (app.title_menu_end_flg == 0))){
                        if (app.sub_menu_flg == 0){
                            menu_option_draw(app);
                        } else if (app.sub_menu_flg == 1){
                            menu_setting_draw(app);
                        }
                    }
                    title_menu_back_end(app);
                    if(app.title_jump != 0){
                    cock_waku_draw(app, 0);
                    }
                }
                goto default;

            // Review setup: group 5, system item 1, labels 4 and 0, then kakin_chk_ctrl runs and
            // the menu is drawn only while the phase stays 0x51.
            case 80:
                app.selGrp = 5;
                app.selSys = 1;
                app.sftKeyChg = 4;
                app.sftKeyChg2 = 0;
                app.gamPha = 0x51;
                if (japan == true) {
                    app.menu_title = "レビュー";
                } else {
                    app.menu_title = "Review";
                }
                goto case 0x51;

            case 0x51:
                draw_title(app);
                kakin_chk_ctrl(app);
                if (app.gamPha == 0x51){
                    kakin_menu_draw(app, 0);
                    cock_waku_draw(app, 0);
                }
                goto default;

            // Credits setup: credit_timer starts at -6, indices reset, screen cleared and BGM
            // stopped before phase KEY_DIR_30.
            case 0x32:  //Credits
                app.gamPha = KEY_DIR_30;
                app.sftKeyChg = KEY_DIR_4;
                app.sftKeyChg2 = 0;
                app.credit_timer = -6;
                app.credit_img_idx = 0;
                app.credit_img_idx2 = 0;
                app.credit_idx = 0;
                __setColor(app, 0);
                _fillRect(0, 0, 960, 640);
                bgm_stop(app);
                goto default;

            // Shared tail for nearly every phase: checks the pad, blanks the screen while
            // back_draw_cnt is positive, and clears an efe_end_next_pha of -1.
            default:
                pad_chg_chk(app);
                if (back_draw_cnt > 0){
                    __setColor(app, 0);
                    _fillRect(0, 0, 960, 640);
                }
                if (app.efe_end_next_pha == -1){
                    app.efe_end_next_pha = 0;
                }
                // When soft_all_chg_chk is nonzero both labels are set to entry 0.
                if (soft_all_chg_chk(app) != 0){
                    if(japan == true){
                        _setSoftLabel(app, 1, sftKeyTbl[0]);
                        _setSoftLabel(app, 0, sftKeyTbl[0]);
                    } else {
                        _setSoftLabel(app, 1, e_sftKeyTbl[0]);
                        _setSoftLabel(app, 0, e_sftKeyTbl[0]);
                    }
                }
                // A pending sftKeyChg (not -1) rewrites label 0 only if it differs from sftKeyNum
                // and is then used up; for example sftKeyChg 3 with sftKeyNum 0 writes entry 3 and
                // leaves sftKeyNum 3.
                if (app.sftKeyChg != -1){
                    if (app.sftKeyNum != app.sftKeyChg){
                        if(japan == true){
                            _setSoftLabel(app, 0, sftKeyTbl[app.sftKeyChg]);
                        } else {
                            _setSoftLabel(app, 0, e_sftKeyTbl[app.sftKeyChg]);
                        }
                        app.sftKeyNum = app.sftKeyChg;
                    }
                    app.sftKeyChg = -1;
                }
                // Label 1 follows the same rule with sftKeyChg2, except that value 6 becomes 0
                // while btl_tut_flg is set.
                if (app.sftKeyChg2 != -1){
                    if ((app.btl_tut_flg != 0) && (app.sftKeyChg2 == 6)){
                        app.sftKeyChg2 = 0;
                    }
                    if (app.sftKeyNum2 != app.sftKeyChg2){
                        if(japan == true){
                            _setSoftLabel(app, 1, sftKeyTbl[app.sftKeyChg2]);
                        } else {
                            _setSoftLabel(app, 1, e_sftKeyTbl[app.sftKeyChg2]);
                        }
                        app.sftKeyNum2 = app.sftKeyChg2;
                    }
                    app.sftKeyChg2 = -1;
                }
                // The equipment check runs only while keep_data_chk_start is set, matching the
                // check at the top of the method.
                if (app.keep_data_chk_start != 0){
                    ijyou_soubi_chk(app);
                }
                return;
        }
    }
}
