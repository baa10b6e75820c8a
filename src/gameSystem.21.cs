public partial class gameSystem {
    private void scr_name_draw(gameSystem.GameLib app) {
        int a;
        int b;

        // The window origin is measured up from the 480-pixel bottom edge plus screen_ofy, so it
        // follows the screen offset.
        int c = 0 - screen_ofx;
        int d = 480 + screen_ofy - KEY_DIR_SHARP;

        if (app.name_win_cod != 999) {
            if (app.efe_draw_flg == 0 || app.mov_next_flg  || (app.efe_draw_flg & 127) != 2 && (app.efe_draw_flg & 127) != 3 && (app.efe_draw_flg & 127) != 1) {
                if (shared_data.effect_req_cnt <= app.tefe_lock_cnt || app.gamPha == KEY_DIR_MAX) {
                    name_window_draw(app, c, d, 0, 0);

                    // The two fonts differ in height, so the non-Japanese text is pushed down 2
                    // pixels more to sit at the same baseline.
                    if (japan) {
                        setFont(0, KEY_DIR_18);
                        a = c + KEY_DIR_6;
                        b = d + 8;
                    } else {
                        setFont(0, KEY_DIR_14);
                        a = c + KEY_DIR_6;
                        b = d + 8 + 2;
                    }

                    // Name indices 0 to 9 have their own colour; every index of 10 or more shares
                    // entry 10.
                    if (app.name_win_idx < 10) {
                        __setColor(app, chr_name_col[app.name_win_idx]);
                    } else {
                        __setColor(app, chr_name_col[10]);
                    }

                    setShadowColor(app, 0);
                    drawString_sub(app, get_chr_name(app, app.name_win_idx), a, b, 8);

                    app.now_scr_msg[0] = get_chr_name(app, app.name_win_idx);

                    if (app.now_scr_msg[0] == app.keep_scr_name) {
                        app.now_scr_msg[0] = string.Empty;
                    }

                    setFont(0, KEY_DIR_10);
                }
            }
        }
    }

    /// <summary>
    /// Draws the message text with a per-character type-out, the choice windows while scr_msg_wait
    /// is 2, and the key-wait prompt. When scr_msg_draw_chk counts down to 0, it hands the finished
    /// lines to msg_rireki_set.
    /// </summary>
    private void scr_msg_draw(gameSystem.GameLib app) {
        int a;
        int b;
        int c = 0;
        int d = 0;
        int e = KEY_DIR_11;
        int f = KEY_DIR_10;

        msg_show_flg = 4;

        app.scr_msg_draw_cnt++;

        int g;
        int h;
        int i;
        int l;
        int p;

        int r = 0;
        // A draw check of 100 or more discards both the current and the saved lines before
        // anything is drawn.
        for (; r < 4; r++) {
            app.scr_keep_msg_line[r] = 0;
            if (app.scr_msg_draw_chk >= 100) {
                app.now_scr_msg[r] = string.Empty;
                app.save_now_scr_msg[r] = string.Empty;
            }
        }

        setFont(0, KEY_DIR_18);

        int u;

        int w;
        int x;
        int y;

        // scr_msg_up_flg and scr_msg_user_x are saved here and put back after the layout below.
        // scr_msg_user_y is not put back when the backed-up values are restored.
        sbyte z = app.scr_msg_up_flg;
        int ah = app.scr_msg_user_x;

        if (app.scr_msg_shop_msg_flg == 0) {
            if (app.yad_plate_flg == 0 || app.yad_plate_flg == 2) {
                // This holds on the frame when a choice wait (1) has just become 0 with a message
                // still set. The position that was in use before the choice is then restored for
                // this frame.
                if (app.scr_msg_wait == 0 && app.old_scr_msg_wait == 1 && app.scr_msg_idx != -1) {
                    app.scr_msg_up_flg = app.bk_scr_msg_up_flg;
                    app.scr_msg_user_x = app.bk_scr_msg_user_x;
                    app.scr_msg_user_y = app.bk_scr_msg_user_y;
                }
            }
        }

        if (app.scr_msg_up_flg != 0) {
            if (app.uin_cnt_max == 2) {
                f -= 10;
            } else {
                f -= KEY_DIR_6;
            }
        }

        // g and h are the text origin and i the line pitch. x and y keep the default origin and
        // pitch for the backed-up lines and the shop prompt.
        g = 0 + e;
        x = h = 480 + screen_ofy + f + c;
        y = i = KEY_DIR_30;
        p = 0;
        l = 0;

        if (app.scr_msg_wait == 2) {
            // Two choices (uin_cnt_copy of 4 or 5) start at y 195, and other counts start at 180,
            // with 80 pixels per choice.
            if (app.uin_cnt_copy / 2 == 2) {
                h = 195;
            } else {
                h = 180;
            }

            i = 80;
        } else if (app.scr_msg_user_x >= 0) {
            // A user x of 0 or more places text at scr_msg_user_x, with y taken from the bottom
            // edge plus scr_msg_user_y.
            g = 0 + app.scr_msg_user_x;
            h = 480 + screen_ofy + app.scr_msg_user_y;
        } else if (app.scr_tbox_msg_flg != 0) {
            // A text box starts at y 248 when scr_msg_line is 1 and at 226 otherwise, and uses the
            // smaller font.
            if (app.scr_msg_line == 1) {
                h = 248;
            } else {
                h = 226;
            }

            setFont(0, KEY_DIR_10);
        }

        app.scr_msg_up_flg = z;
        app.scr_msg_user_x = ah;

        app.scr_keep_msg_idx2 = 9999;

        // The choice screen is shown only when the selected entry's uin_posi value at slot 2 is
        // nonzero.
        if (app.scr_msg_wait == 2 && app.uin_posi[app.sel_idx][2] != 0) {
            if (app.scr_msg_shop_msg_flg != 0) {
                setFont(0, KEY_DIR_10);

                // scr_hensu[303] picks the money header. A value of 2 shows none, 3 shows coins
                // from scr_hensu[255], and any other value shows gold read through sint_get at
                // 308.
                if (app.scr_hensu[303] != 2) {
                    __setColor(app, 16759296);
                    setShadowColor(app, 0);

                    if (japan) {
                        if (app.scr_hensu[303] == 3) {
                            drawString_sub(app, "所持コイン", 639, 9, 8);
                            __setColor(app, 16777215);
                            draw_kazu_str_sub(app, app.scr_hensu[255], 1, 842, 9, 1, 8, KEY_DIR_2);

                            __setColor(app, 16759296);
                            drawString_sub(app, "枚", 865, 9, 8);
                        } else {
                            drawString_sub(app, "所持金", 639, 9, 8);
                            __setColor(app, 16777215);
                            draw_kazu_str_sub(app, sint_get(app, app.scr_hensu, 308), 1, 842, 9, 1, 8, KEY_DIR_2);

                            __setColor(app, 16759296);
                            drawString_sub(app, "ＧＯＬＤ", 863, 9, 8);
                        }
                    } else {
                        if (app.scr_hensu[303] == 3) {
                            drawString_sub(app, "Coins: ", 639, 9, 8);
                            __setColor(app, 16777215);
                            draw_kazu_str_sub(app, app.scr_hensu[255], 1, 842, 9, 1, 8, KEY_DIR_2);

                            __setColor(app, 16759296);
                            drawString_sub(app, " ", 865, 9, 8);
                        } else {
                            drawString_sub(app, "Gold: ", 639, 9, 8);
                            __setColor(app, 16777215);
                            draw_kazu_str_sub(app, sint_get(app, app.scr_hensu, 308), 1, 842, 9, 1, 8, KEY_DIR_2);

                            __setColor(app, 16759296);
                            drawString_sub(app, " ", 863, 9, 8);
                        }
                    }
                }

                setFont(0, KEY_DIR_18);
            } else if (app.yad_plate_flg == 0) {
                // Outside shop and inn screens, a gradient is filled over the full screen height
                // behind the choices.
                fillRectGradationRGB(0 - screen_ofx, 0 - screen_ofy, screen_width, (480 + screen_ofy) + screen_ofy, 127, 0, KEY_DIR_16, KEY_DIR_16, 0);
            }

            if (app.yad_plate_flg != 0) {
                __setColor(app, 16777215);
                setShadowColor(app, 0);
                setFont(0, KEY_DIR_10);
                setShadowColor(app, 0);

                if (japan) {
                    __setColor(app, 16759296);
                    drawString_sub(app, "所持金", 639, 9, 8);
                    __setColor(app, 16777215);
                    draw_kazu_str_sub(app, sint_get(app, app.scr_hensu, 308), 1, 842, 9, 1, 8, KEY_DIR_2);

                    __setColor(app, 16759296);
                    drawString_sub(app, "ＧＯＬＤ", 863, 9, 8);
                } else {
                    __setColor(app, 16759296);
                    drawString_sub(app, "Gold ", 639, 9, 8);
                    __setColor(app, 16777215);
                    draw_kazu_str_sub(app, sint_get(app, app.scr_hensu, 308), 1, 842, 9, 1, 8, KEY_DIR_2);

                    __setColor(app, 16759296);
                    drawString_sub(app, " ", 863, 9, 8);
                }

                setFont(0, KEY_DIR_18);
            }

            r = 0;
            // uin_cnt_copy holds two entries per choice, so halving it gives the number of
            // windows. For example, 6 gives 3 windows at h-10, h+70 and h+150.
            for (; r < app.uin_cnt_copy / 2; r++) {
                u = USER_KEY_BUTTON_MAX;

                // The selected window gets flag 1048576 while scr_msg_sel_wait is still counting
                // and 16384 after it ends.
                if (r == app.sel_idx) {
                    if (app.scr_msg_sel_wait > 0) {
                        u |= 1048576;
                    } else {
                        u |= 16384;
                    }
                }

                window_draw(app, 0 - screen_ofx, h - 10 + r * i, screen_width, KEY_SENSOR_INIT, u, 11, 100);

                if (app.rireki_disp_flg == 0) {
                    // Each choice registers key area 14+r unless the history view is open, so
                    // choice 0 uses 14 and choice 2 uses 16.
                    sys_key_req(14 + r, 0 - screen_ofx, h - 10 + r * i - 4, screen_width, 62, 1, 2);
                }
            }

            if (app.scr_msg_shop_msg_flg == 0) {
                if (app.yad_plate_flg == 0 || app.yad_plate_flg == 2) {
                    r = 0;
                    for (; r < 3; r++) {
                        // The message from before the choice (bk_scr_msg) stays visible above the
                        // windows at the default origin. Null or empty lines are skipped.
                        if (app.bk_scr_msg[r] != null && app.bk_scr_msg[r].Length > 0) {
                            _code_drawString(app, app.bk_scr_msg[r], 0, 65535, g, x + (r * (y + l)), 0, 65533);
                        }
                    }
                }
            }

            shared_data.sys_window_flg |= KEY_DIR_18;
        } else if (app.scr_msg_wait != 5) {
            shared_data.sys_window_flg |= 1;

            if (app.scr_msg_shop_msg_flg == 0) {
                if (app.yad_plate_flg == 0 || app.yad_plate_flg == 2) {
                    if (app.scr_msg_wait == 0 && app.old_scr_msg_wait == 1 && app.scr_msg_idx != -1) {
                        r = 0;
                        for (; r < 3; r++) {
                            if (app.bk_scr_msg[r] != null && app.bk_scr_msg[r].Length > 0) {
                                app.cur_msg_len = (short)get_str_width(app.bk_a_msg[r]);

                                // l corrects the line pitch when the current font is not the
                                // KEY_DIR_18 size. It is the size difference, so a smaller font
                                // tightens the spacing.
                                if (font_size != KEY_DIR_18) {
                                    l = font_size - KEY_DIR_18;
                                }

                                _code_drawString(app, app.bk_scr_msg[r], 0, 65535, g, h + (r * (i + l)), 0, 65533);
                            }
                        }
                    }
                }
            }
        }

        // b is the number of characters revealed so far: one for every KEY_DIR_6 ticks of
        // scr_msg_put_cnt.
        b = app.scr_msg_put_cnt / KEY_DIR_6;

        w = 0;
        app.scr_keep_msg_idx2 = 1;

        int ch = 0;
        int cw = 0;
        r = 0;
        for (; r < 3 && r <= app.scr_msg_line; r++) {
            if (r == 0 || b > w) {
                cw++;
                a = b - w;

                // ch counts lines shown in full and cw counts lines drawn. They are equal only
                // when every drawn line is complete.
                if (a >= app.scr_msg_cnt[r]) {
                    a = app.scr_msg_cnt[r];
                    ch++;
                }

                if (r == 0) {
                    // Shop, inn plate 1 or scr_hensu[277] = 5 add a prompt taken from row
                    // scr_hensu[250] of the prompt table. The column is 0 for an inn plate, 1 or 2
                    // for shop modes 0 or 1, and 3 for any other mode.
                    if (app.scr_msg_shop_msg_flg != 0 || app.yad_plate_flg == 1 || app.scr_hensu[277] == 5) {
                        if (app.yad_plate_flg != 0) {
                            u = 0;
                        } else if (app.scr_hensu[303] == 0) {
                            u = 1;
                        } else if (app.scr_hensu[303] == 1) {
                            u = 2;
                        } else {
                            u = 3;
                        }

                        if (japan) {
                            _code_drawString(app, shop_sel_msg_tbl[app.scr_hensu[250], u], 0, 65535, g, x, 0, 65535);
                        } else {
                            _code_drawString(app, e_shop_sel_msg_tbl[app.scr_hensu[250], u], 0, 65535, g, x, 0, 65535);
                        }
                    }
                }

                // cur_msg_len is set from the plain text of the line before it is drawn.
                app.cur_msg_len = (short)get_str_width(app.a_msg[r].ToString());

                if (font_size != KEY_DIR_18 && app.scr_msg_wait != 2) {
                    l = font_size - KEY_DIR_18;
                }

                // The final argument a limits how many characters of this line are drawn.
                _code_drawString(app, app.scr_msg[r], 0, 65535, g + p, h + (r * (i + l)), 0, a);

                w += app.scr_msg_cnt[r];

                b = app.scr_msg_put_cnt / KEY_DIR_6;
                app.scr_keep_msg_idx2++;
            }

            // This runs once for each line drawn. When reveal is finished, a pending draw check
            // above 4 drops to 4, so the history handoff follows after a few frames.
            if (app.scr_msg_put_cnt >= app.scr_msg_cnt_max) {
                if (app.scr_msg_draw_chk >= 0 && app.scr_msg_draw_chk < 900 || ch == cw) {
                    if (app.scr_msg_draw_chk != 0 && app.scr_msg_draw_chk > 4) {
                        app.scr_msg_draw_chk = 4;
                    }
                }
            }
        }

        // The advance prompt shows only in key wait 1 after the full text is revealed. Its y steps
        // 0 to 4 pixels, moving one step every 4 ticks of sysTim.
        if (app.scr_msg_wait == 1 && app.scr_hensu[7] == 0) {
            if (app.efe_draw_flg == 0 || (app.msg_null_flg == 0 && (app.efe_draw_flg & 128) != 0 || (app.efe_draw_flg & 128) != 0 && app.efe_draw_key_wait == 2)) {
                if (!app.mov_next_flg && app.scr_msg_put_cnt == app.scr_msg_cnt_max) {
                    if (app.scr_tbox_msg_flg == 0) {
                        draw_ptn(app, 281, 894 + screen_ofx, 480 + screen_ofy + 104 + d - KEY_DIR_SC_UP + ((app.sysTim / 4) % 5));
                    } else {
                        draw_ptn(app, 281, 790, 328 + ((app.sysTim / 4) % 5));
                    }
                }
            }
        }

        mes_chr_make_chk(app);

        // When the countdown reaches 0, the lines are copied into save_now_scr_msg before
        // msg_rireki_set runs. Both arrays are then cleared, so the next message starts empty.
        if (app.scr_msg_draw_chk != 0 && app.scr_msg_draw_chk > 0) {
            app.scr_msg_draw_chk--;

            if (app.scr_msg_draw_chk == 0) {
                r = 0;
                for (; r < 4; r++) {
                    app.save_now_scr_msg[r] = app.now_scr_msg[r];
                }

                msg_rireki_set(app);
                r = 0;

                for (; r < 4; r++) {
                    app.save_now_scr_msg[r] = app.now_scr_msg[r] = string.Empty;
                }

                app.scr_msg_draw_flg_cnt = 0;
                app.scr_msg_draw_flg_cnt_max = 0;
            }
        }

        setFont(0, KEY_DIR_10);
    }

    /// <summary>
    /// Zeroes the per-message counters and then passes each message line through _code_drawString
    /// with final argument 65534. Line a is placed at scr_msg_y plus a times fontHeight, and at
    /// most 3 lines are processed.
    /// </summary>
    private void scr_msg_code_set(gameSystem.GameLib app) {
        app.mes_fuki_cnt = 0;
        app.mes_flg_cnt = app.mes_hen_cnt = app.mes_befe_cnt = app.item_set_cnt = app.item_clr_cnt = app.top_msg_set_cnt = app.tefe_set_cnt = 0;
        for (int a = 0; a < 3 && a <= app.scr_msg_line; a++) {
            app.cur_msg_len = (short)get_str_width(app.a_msg[a].ToString());
            _code_drawString(app, app.scr_msg[a], 0, 65535, app.scr_msg_x, app.scr_msg_y + (a * app.fontHeight), 0, 65534);
        }
    }

    /// <summary>
    /// Awards trophy KEY_DIR_3 when flag idx in 520 to 531 changes to 2 from another value and all
    /// twelve flags in that range then equal 2. fmem must hold the flag's low byte from before the
    /// write, or the change is not detected.
    /// </summary>
    private void scr_flg_set_analytics_achivement_chk(gameSystem.GameLib app, int idx, int fmem) {
        int a;
        int b = app.scr_flg[idx] & 255;

        if (b != fmem && idx >= 520 && idx <= 531 && b == 2) {
            bool c = true;

            for (a = 520; a <= 531; a++) {
                if (app.scr_flg[a] != 2) {
                    c = false;
                    break;
                }
            }

            if (c) {
                scr_trophy_set(app, 0, KEY_DIR_3);
            }
        }
    }

    /// <summary>
    /// Writes a scenario flag only for indices KEY_DIR_ANA_ALL4 to 599 or 27, or while
    /// scr_hensu_set index 9999 has set scr_unprotect_flg to 1.
    /// </summary>
    private void scr_flg_set(gameSystem.GameLib app, int idx, int data) {
        if (idx >= KEY_DIR_ANA_ALL4 && idx <= 599 || (idx == 27 || app.scr_unprotect_flg == 1)) {
            // The old value is read before the write so that the trophy check sees the change.
            int a = app.scr_flg[idx] & 255;

            // The value is cast to sbyte, so values outside -128 to 127 wrap; for example 258 is
            // stored as 2.
            app.scr_flg[idx] = (sbyte)data;

            switch (idx) {
                case 65:
                    if (data == 1) {
                        app.scr_flg[31] = 2;
                    }
                    break;
                case 62:
                    // Once flag 62 holds 2 and scr_hensu[299] is 0, this resets air_ship_ofy to
                    // 96, clears flags 62 and 58, and sets flag KEY_DIR_23 to 2. All of this
                    // happens before the trophy check.
                    if (app.scr_flg[62] == 2 && app.scr_hensu[299] == 0) {
                        app.air_ship_ofy = 96;
                        app.scr_flg[62] = 0;
                        app.scr_flg[KEY_DIR_23] = 2;
                        app.scr_flg[58] = 0;
                    }
                    break;
            }

            scr_flg_set_analytics_achivement_chk(app, idx, a);

            // Writes to flags 201 to 216 call set_kakin_event_flg.
            if (idx >= 201 && idx <= 216) {
                set_kakin_event_flg(app);
            }
        }
    }

    /// <summary>
    /// Index 3998 stores an analytics value and index 3999 sends event data with that value (1 if
    /// none was set), then clears it. Index 3996 stores a trophy number and 3997 awards it, so each
    /// pair must be written in that order. Index 9999 sets the unprotect flag, and other indices
    /// write scr_hensu within KEY_DIR_4 to 268, or any index once unprotected.
    /// </summary>
    private void scr_hensu_set(gameSystem.GameLib app, int idx, int data) {
        if (idx == 3998) {
            code_analytics_value = data;
        } else if (idx == 3999) {
            if (code_analytics_value == 0) {
                code_analytics_value = 1;
            }

            analytics_send_idx(app, data, code_analytics_value);
            code_analytics_value = 0;

            analytics_check_point(app, data);
        } else if (idx == 3996) {
            code_trophy_num = data;
        } else if (idx == 3997) {
            scr_trophy_set(app, code_trophy_num, data);
        } else if (idx == 9999) {
            app.scr_unprotect_flg = (sbyte)data;
        } else if (idx >= KEY_DIR_4 && idx <= 268 || app.scr_unprotect_flg == 1) {
            // The value is cast to short, so values outside -32768 to 32767 wrap.
            app.scr_hensu[idx] = (short)data;

            // After any ordinary write, scr_hensu[21] reaching 145 sets sys_save[72] and saves
            // sys_save. Because the flag is already set on later writes, this happens once.
            if (app.scr_hensu[21] >= 145 && app.sys_save[72] == 0) {
                app.sys_save[72] = 1;
                data_idx_save(app, app.sys_save, 0, 0, SYS_KEY_BUTTON_ON);
            }
        }
    }

    /// <summary>
    /// Reads comma-separated numbers from menustr up to ')' and stores them in the move-parameter
    /// table chosen by cod. The loop ends only when str_num_get leaves ')' in str_end_cod. Values
    /// at or past pmax are read but not stored.
    /// </summary>
    private void scr_eve_move_para_set(gameSystem.GameLib app, string menustr, string cp_str, char cod, int pcnt, int idxcnt, int pmax) {
        int a = 0;
        int b;

        // For 'V', the letter itself fills slot 0 and pmax grows by one, so numbers are stored
        // from slot 1. Only slot 1 takes a number, because stores are limited to a < 2.
        if (cod == 'V') {
            app.wk_move_cmd_para[pcnt][idxcnt][a] = (short)cod;
            a++;
            pmax++;
        }

        app.str_num_idx++;

        app.str_end_cod = '\0';

        while (app.str_end_cod != ')') {
            b = str_num_get(app, menustr, app.str_num_idx, ",)");

            if (a < pmax) {
                switch (cod) {
                    case 'E':
                        // For effect kind KEY_DIR_3, the fourth number is also split. (b >> 8) &
                        // 255 goes to slot 5 and (b >> KEY_DIR_2) & 255 to slot 6. Slot 3 keeps
                        // the low byte.
                        if (a == 3 && app.wk_move_efe_para[pcnt][0] == KEY_DIR_3) {
                            app.wk_move_efe_para[pcnt][5] = (sbyte)(((b >> 8) & 255));
                            app.wk_move_efe_para[pcnt][6] = (sbyte)(((b >> KEY_DIR_2) & 255));
                        }

                        app.wk_move_efe_para[pcnt][a] = (sbyte)b;
                        break;

                    case 'D':
                    case 'F':
                    case 'U':
                        app.wk_move_fset_para[pcnt][idxcnt][a] = (short)b;
                        break;

                    case 'H':
                        app.wk_move_hset_para[pcnt][idxcnt][a] = (short)b;
                        break;

                    case 'V':
                        if (a < 2) {
                            app.wk_move_cmd_para[pcnt][idxcnt][a] = (short)b;
                        }
                        break;
                }
            }

            a++;
        }

        // The end code is read from cp_str at the index reached in menustr.
        app.str_end_cod = cp_str[app.str_num_idx];
        app.str_num_idx++;

        // After the last number, 'D' stores 0 and 'U' stores 1 in slot a. For example, 'D' with
        // (3,4) gives 3, 4, 0, while 'F' adds nothing.
        switch (cod) {
            case 'D':
                app.wk_move_fset_para[pcnt][idxcnt][a] = 0;
                break;
            case 'U':
                app.wk_move_fset_para[pcnt][idxcnt][a] = 1;
                break;
        }
    }

    /// <summary>
    /// Draws base_str with the width measured on its text without command codes. It packs bold_num,
    /// col_num and cen_flg into one style word and restores the caller's colour and outline colour
    /// afterward.
    /// </summary>
    private int _code_drawString2(gameSystem.GameLib app, string base_str, int x, int y, int col_num, int cen_flg, int bold_num) {
        System.Text.StringBuilder a = new System.Text.StringBuilder();
        System.Text.StringBuilder b = new System.Text.StringBuilder();

        int c;
        int d = shared_data.now_col;
        int e = app.huti_col;

        // Colours above 9 become 9, because only 4 bits at bit 8 are packed.
        if (col_num > 9) {
            col_num = 9;
        }

        del_com_str(app, a, b, base_str);
        app.cur_msg_len = (short)get_str_width(a.ToString());

        // The packing gives, for example, bold 1, colour 3 and centred 1 as 4096 + 768 + 1 = 4865.
        // Only the lowest bit of cen_flg is used.
        c = _code_drawString(app, b.ToString(), 0, 65535, x, y, bold_num << 12 | col_num << 8 | cen_flg & 1, 65535);

        __setColor(app, d);
        setHutiColor(app, e);

        return c;
    }
}
