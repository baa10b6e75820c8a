public partial class gameSystem {
    /// <summary>
    /// Scans menustr from index start, drawing plain text at (x, y) and acting on embedded
    /// %-commands. Most script effects (flags, variables, items, jumps, movement, warps) run only
    /// when put_cnt &gt;= 65534. 65534 itself never draws, 65535 draws every character, and smaller
    /// values draw only the first put_cnt printable characters. Returns 1 if an E, e or T command
    /// was seen, -1 if the scan ran off the end of menustr, and 0 if it stopped earlier.
    /// </summary>
    int _code_drawString(gameSystem.GameLib app, string menustr, int start, int len, int x, int y, int put_flg, int put_cnt)
    {
        int i;
        int lo, mx, k, pg, j;
        int mp, mpx, mws, mm, msx;
        char c, chk, sub;
        int keta;
        int recoverFlag;
        int startX, col, center, style, ret;
        int posIdx;
        int kx, view, map, target;
        int tx, ty, mz, muki, actFlg, lopFlg, ofsX, ofsY, res;
        int quote;
        int itemNo, kind, slot, chrNo, imgNo;
        int mcx, aftEve, mo, mn, ri, si, ti;
        int[] mms, views, ofs;
        bool mq, mq1;
        // Counts printable characters appended by the default branch; the end-of-iteration block
        // compares it with put_cnt to reveal text a character at a time.
        int cnt = 0;
        // Vertical offset added to the y of every draw made inside the loop; in this method it is
        // only ever set to 0.
        int mh = 0;
        string str;
        string ms;
        // One builder is reused for every concatenation and emptied with Length = 0 after each
        // use, so it never carries text from one append to the next.
        System.Text.StringBuilder sb = new System.Text.StringBuilder();

        // A zero length means no caller limit, so the character budget becomes SYS_KEY_BUTTON_OFF
        // instead.
        if (len == 0) {
            len = SYS_KEY_BUTTON_OFF;
        }
        // ret stays 0 unless an E, e or T command sets it to 1. startX keeps the left margin that
        // a newline returns to.
        ret = 0;
        startX = x;
        // put_flg packs four fields: bits 12-14 (mask 28672) shifted right by KEY_DIR_SC_UP give
        // the style, bits 0-7 the centering value, bits 8-11 the colour, and bit 15 (32768) the
        // draw-at-once flag. For example, 33537 gives colour 3, center 1 and put_flg 32768.
        style = (put_flg & 28672) >> KEY_DIR_SC_UP;
        center = put_flg & 255;
        col = (put_flg & 3840) >> 8;
        put_flg &= 32768;
        str = string.Empty;
        // keta is the digit count passed to NumKeta and StrKeta; nothing in this method changes it
        // from 0.
        keta = 0;
        // Pre-centres by moving x left by half the pixel width of the whole menustr. A width of
        // 200 moves x left by 100. The width is measured on the raw string, command text included.
        if (put_flg > 0 && center != 0) {
            x -= get_str_width(menustr) >> 1;
        }
        mx = menustr.Length;
        ms = menustr;
        lo = start;
        // i counts loop iterations, not characters: a command that jumps lo forward still uses
        // only one unit of len. lo is the scan position, and each case leaves it on the last
        // character it consumed so that lo++ lands on the next one.
        for (i = 0; lo < mx && i < len; lo++, i++) {
            c = ms[lo];
            switch (c) {
            // A newline draws the pending text at the current position, then moves down one font
            // height and back to startX. The draw is skipped on the 65534 pass or when nothing is
            // pending.
            case '\n':
                if (put_cnt != 65534 && str.Length > 0) {
                    code_string_draw(app, str, x, y, col, center, style);
                }
                y += app.fontHeight;
                x = startX;
                str = string.Empty;
                break;
            // A command is a %, a command letter, and then either inline digits or a parenthesised
            // argument list read by str_num_get.
            case '%':
                // lo now sits on the command letter. If the next character is a digit, that digit
                // minus KEY_DIR_SHARP is kept in pg as a one-digit argument. Otherwise pg is 0.
                c = ms[lo = lo + 1];
                if (ms.Length > lo + 1 && ms[lo + 1] >= '0' && ms[lo + 1] <= '9') {
                    pg = ms[lo + 1] - KEY_DIR_SHARP;
                } else {
                    pg = 0;
                }
                // Moves lo onto the first argument character. For a form like %C3, the loop's lo++
                // then steps past the digit, so one-digit commands need no extra skip.
                lo++;
                switch (c) {
                // %@ records the screen point where the next selectable item starts. It takes no
                // argument.
                case '@':
                    if (put_cnt != 65534) {
                        mh = 0;
                        // Positions are stored in pairs: row uin_cnt/2, columns 0-1 for an even
                        // count and 2-3 for an odd one. For example, uin_cnt 3 writes row 1,
                        // columns 2 and 3. The x is the current x plus the width of text still
                        // pending in str.
                        posIdx = (app.uin_cnt & 1) * 2;
                        app.uin_posi[app.uin_cnt / 2][posIdx] = (short)(get_str_width(str) + x);
                        app.uin_posi[app.uin_cnt / 2][posIdx + 1] = (short)y;
                        // On an even mark whose row matches app.sel_idx, the style switches to 2
                        // for the rest of the string.
                        if (app.uin_cnt % 2 == 0 && app.sel_idx == app.uin_cnt / 2) {
                            style = 2;
                        }
                        app.uin_cnt++;
                        // In reveal mode, meeting a choice mark jumps the message counter to its
                        // maximum and raises put_cnt to 1980. The remaining text then draws at
                        // once instead of a character at a time.
                        if (put_cnt < 65535) {
                            app.scr_msg_put_cnt = app.scr_msg_cnt_max;
                            put_cnt = 1980;
                        }
                    }
                    // @ takes no argument, so lo steps back one. This undoes the skip added above
                    // so the character right after @ is scanned.
                    lo--;
                    break;
                // %~ skips two more characters on top of the usual one, so three characters after
                // the letter are ignored.
                case '~':
                    lo += 2;
                    break;
                // Flag commands: %D(n) sets flag n to 0, %U(n) sets it to 1, %F(n,v) sets it to v,
                // and %f(n,v) adds v to its current value. All of them write through scr_flg_set.
                case 'D':
                case 'F':
                case 'U':
                case 'f':
                    app.str_num_idx = lo + 1;
                    j = 0;
                    if (c != 'F' && c != 'f') {
                        pg = str_num_get(app, menustr, app.str_num_idx, ")");
                    } else {
                        pg = str_num_get(app, menustr, app.str_num_idx, ",)");
                        j = str_num_get(app, menustr, app.str_num_idx, ",)");
                    }
                    // The parse position that str_num_get leaves in app.str_num_idx becomes the
                    // new scan position, less one for the loop's lo++. Every parenthesised command
                    // below follows this pattern.
                    lo = app.str_num_idx - 1;
                    // Each flag command gets an ordinal, app.mes_flg_cnt, whose bit in
                    // app.mes_flg_bit marks it as applied. The test uses the raw ordinal; the set
                    // masks it with KEY_DIR_17. The counter advances only when the command is
                    // applied.
                    if (put_cnt >= 65534 && (app.mes_flg_bit & 1 << app.mes_flg_cnt) == 0) {
                        if (c == 'U') {
                            j = 1;
                        } else if (c == 'f') {
                            j += app.scr_flg[pg];
                        }
                        // chrMakChk is raised after every applied flag or variable change, and
                        // after some later commands, because these values can alter what
                        // characters are shown.
                        scr_flg_set(app, pg, j);
                        app.chrMakChk = true;
                        app.mes_flg_bit |= 1 << (app.mes_flg_cnt & KEY_DIR_17);
                        app.mes_flg_cnt++;
                    }
                    break;
                // Variable commands: %H(n,v) stores v in scr_hensu[n] and %A(n,v) adds v to it,
                // both through scr_hensu_set. They are one-shot through app.mes_hen_bit and
                // app.mes_hen_cnt, in the same way as the flag commands.
                case 'A':
                case 'H':
                    app.str_num_idx = lo + 1;
                    pg = str_num_get(app, menustr, app.str_num_idx, ",)");
                    j = str_num_get(app, menustr, app.str_num_idx, ",)");
                    lo = app.str_num_idx - 1;
                    if (put_cnt >= 65534 && (app.mes_hen_bit & 1 << app.mes_hen_cnt) == 0) {
                        if (c == 'A') {
                            j += app.scr_hensu[pg];
                        }
                        scr_hensu_set(app, pg, j);
                        app.chrMakChk = true;
                        app.mes_hen_bit |= 1 << (app.mes_hen_cnt & KEY_DIR_17);
                        app.mes_hen_cnt++;
                    }
                    break;
                // %Wn appends app.code_put_work[n], formatted by NumKeta, to the pending text. It
                // works in every pass, so the measured width includes the number.
                case 'W':
                    sb.Append(str);
                    sb.Append(NumKeta(app, app.code_put_work[pg], keta));
                    str = sb.ToString();
                    sb.Length = 0;
                    break;
                // %w0 and %w1 append entry 0 or 1 of app.code_put_work_str and then centre on x by
                // moving left half the pending width. %w2 and %w3 append entries 0 and 1 without
                // that shift. For example, %w3 gives pg 1 and k 1.
                case 'w':
                    k = 0;
                    if (pg >= 2) {
                        pg -= 2;
                        k = 1;
                    }
                    sb.Append(str);
                    sb.Append(StrKeta(app, app.code_put_work_str[pg], keta));
                    str = sb.ToString();
                    sb.Length = 0;
                    if (k == 0) {
                        x -= get_str_width(str) >> 1;
                    }
                    // When scr_hensu[318] is set and this is a drawing pass, an item icon is drawn
                    // beside the inserted text. The icon offset depends on the japan layout, and
                    // the non-Japanese layout also moves the text 14 pixels left. The colour then
                    // switches to app.item_col_idx.
                    if (app.scr_hensu[318] != 0 && put_cnt != 65534) {
                        if (japan) {
                            draw_ptn_sub(app, app.item_col_idx2, x - KEY_DIR_31, y + mh - 6 - 8, 60, 60, 0);
                        } else {
                            draw_ptn_sub(app, app.item_col_idx2, x - KEY_DIR_MOVE - 8, y + mh - KEY_DIR_11 + 10 + 3 - 3, 65, 65, 0);
                            x -= 14;
                        }
                        col = app.item_col_idx;
                        // tbox_wep_idx is 1-based. Bits 8-15 of scr_hensu[1700 + idx - 1] give the
                        // weapon id. The weapon's slot count j places the option row at 480 - (j -
                        // 1) * 60, so three slots start at x 360.
                        if (app.tbox_wep_idx > 0) {
                            j = get_wep_slot_num(app, (short)(app.scr_hensu[1700 + app.tbox_wep_idx - 1] >> 8 & 255));
                            if (j > 0) {
                                wep_option_draw(app, 480 - (j - 1) * 60, 316, (short)(app.scr_hensu[1700 + app.tbox_wep_idx - 1] >> 8 & 255), 3);
                            }
                        }
                    }
                    break;
                // %Cn changes the text colour. Any pending text is drawn first in the old colour,
                // unless this is the 65534 pass or a draw-at-once state that already drew it.
                // Centering is consumed here: x becomes 480 minus half of app.cur_msg_len, and
                // cur_msg_len resets.
                case 'C':
                    if (put_cnt != 65534 && put_flg == 0 && str.Length > 0) {
                        if (center != 0) {
                            x = 480 - app.cur_msg_len / 2;
                            if (app.scr_msg_disp_up_flg == 0 && app.scr_msg_wait == 2) {
                                x = 480 - app.cur_msg_len / 2;
                            }
                            app.cur_msg_len = 0;
                            center = 0;
                        }
                        code_string_draw(app, str, x, y + mh, col, center, style);
                        x += get_str_width(str);
                        str = string.Empty;
                    } else if (center != 0) {
                        center = 0;
                        x = 480 - app.cur_msg_len / 2;
                        if (app.scr_msg_disp_up_flg == 0 && app.scr_msg_wait == 2) {
                            k = app.uin_cnt_max - 2;
                            if (k >= 0) {
                                x = 0 + sel_btn_pos_tbl[k, 0] + app.uin_cnt / 2 * sel_btn_pos_tbl[k, 2] + sel_btn_pos_tbl[k, 1] / 2 - app.cur_msg_len / 2 - app.cur_msg_len / 2;
                            }
                        }
                        app.cur_msg_len = 0;
                    }
                    // Colour 7 means the current item's colour. If no icon was drawn by %w
                    // (scr_hensu[318] is 0) and an icon index exists, the icon is drawn here. In
                    // the non-Japanese layout, x also moves right by KEY_DIR_29 so the text clears
                    // it.
                    if (pg == 7) {
                        if (app.scr_hensu[318] == 0 && put_cnt != 65534 && app.item_col_idx2 != -1) {
                            if (japan) {
                                draw_ptn_sub(app, app.item_col_idx2, x - KEY_DIR_31, y + mh - 8, 60, 60, 0);
                            } else {
                                draw_ptn_sub(app, app.item_col_idx2, x - 8 + 8 - 8, y + mh - 8 + 3 - 3, 65, 65, 0);
                                x += KEY_DIR_29;
                            }
                        }
                        col = app.item_col_idx;
                    } else {
                        col = pg;
                    }
                    // After %C, put_flg is forced to the draw-at-once value. Later characters are
                    // then drawn one by one, so the new colour starts exactly at this point.
                    put_flg = 32768;
                    break;
                // %G starts centred output at x 480. It clears put_flg and sets center, so text
                // accumulates until a flush and is drawn as one piece. app.cur_center_flg is
                // raised for other code to see.
                case 'G':
                    x = 480;
                    if (app.scr_msg_disp_up_flg == 0 && app.scr_msg_wait == 2) {
                        x = 480;
                    }
                    put_flg = 0;
                    center = 1;
                    app.cur_center_flg = 1;
                    // In reveal mode, %G with no digit shows the whole message immediately by
                    // setting the counter to its maximum. %G followed by a digit keeps the reveal.
                    if (put_cnt < 65534 && pg == 0) {
                        app.scr_msg_put_cnt = app.scr_msg_cnt_max;
                    }
                    break;
                // %Bn flushes pending text with the old style, then switches the style to n and
                // enables draw-at-once, just as %C does for colour.
                case 'B':
                    if (put_cnt != 65534 && put_flg == 0 && str.Length > 0) {
                        code_string_draw(app, str, x, y + mh, col, center, style);
                        x += get_str_width(str);
                        str = string.Empty;
                    }
                    style = pg;
                    put_flg = 32768;
                    break;
                // %K(n) adds n to scr_hensu[255], and adds it a second time when n is positive and
                // item 336 is held. The result is clamped to 0..9999. A negative n also adds -n to
                // the value at scr_hensu 1007, capped at 99999999. For example, %K(5) with the
                // item gives +10. It runs once per message through mes_medal_flg.
                case 'K':
                    chk = ms[lo];
                    if (chk == '(') {
                        app.str_num_idx = lo + 1;
                        pg = str_num_get(app, menustr, app.str_num_idx, ",)");
                        lo = app.str_num_idx - 1;
                        if (put_cnt >= 65534 && app.mes_medal_flg == 0) {
                            app.scr_hensu[255] += (short)pg;
                            if (pg > 0 && get_have_item_num(app, 336, 1) > 0) {
                                app.scr_hensu[255] += (short)pg;
                            }
                            if (app.scr_hensu[255] >= 9999) {
                                app.scr_hensu[255] = 9999;
                            } else if (app.scr_hensu[255] < 0) {
                                app.scr_hensu[255] = 0;
                            }
                            if (pg < 0) {
                                sint_add(app, app.scr_hensu, 1007, pg * -1);
                                if (sint_get(app, app.scr_hensu, 1007) > 99999999) {
                                    sint_set(app, app.scr_hensu, 1007, 99999999);
                                }
                            }
                            app.mes_medal_flg = 1;
                        }
                    }
                    break;
                // The %h arguments are three fixed digits: a slot code and a two-digit picture
                // number. Slot code 3 clears all three slots, codes 0-2 address a slot, and codes
                // 4 and above address slot code-4 with tere_type 1.
                case 'h':
                    //キャラ立ち絵表示
                    if (put_cnt >= 65534) {
                        pg = int.Parse(menustr.Substring(lo, 1));
                        j = int.Parse(menustr.Substring(lo + 1, 2));
                        // A clear-all (code 3) runs only while bup_all_clr_flg is 0, so a repeated
                        // %h3 in the same message does nothing.
                        if (pg != 3 || app.bup_all_clr_flg == 0) {
                            if (pg == 3) {
                                for (k = 0; k < 3; k++) {
                                    app.face_type[k] = 0;
                                    app.mouth_type[k] = 0;
                                    app.tere_type[k] = 0;
                                }
                                app.bup_all_clr_flg = 1;
                            } else {
                                // Codes above 3 are reduced with (code - 4) % 3 to choose which
                                // slot's face, mouth and tere values to reset. For example, code 5
                                // resets slot 1.
                                k = pg;
                                if (k > 3) {
                                    k -= 4;
                                    k %= 3;
                                }
                                app.face_type[k] = 0;
                                app.mouth_type[k] = 0;
                                app.tere_type[k] = 0;
                            }
                            if (pg > 3) {
                                pg -= 4;
                                app.tere_type[pg] = 1;
                            }
                            // If the slot already shows picture j, bup_set is skipped. Bits 513
                            // are set in cptDrw instead, and pictures 1-8 become the active one.
                            // Clear-all always calls bup_set.
                            if (pg == 3 || app.bupOldNum[pg] != j) {
                                bup_set(app, j, pg);
                            } else {
                                app.cptDrw |= 513;
                                if (app.bupOldNum[pg] != 0 && app.bupOldNum[pg] < 9) {
                                    app.bup_active_pos = (short)pg;
                                }
                            }
                        }
                    }
                    // The slot digit and the two picture digits are three characters. lo += 2 plus
                    // the loop's increment moves past all three.
                    lo += 2;
                    break;
                // %l has the same layout as %h plus two-digit face and mouth codes, seven digits
                // in all. Codes 7 and above mark slot code-7 with tere_type 2.
                case 'l':
                    if (put_cnt >= 65534) {
                        pg = int.Parse(menustr.Substring(lo, 1));
                        j = int.Parse(menustr.Substring(lo + 1, 2));
                        if (pg != 3 || app.bup_all_clr_flg == 0) {
                            if (pg == 3) {
                                for (k = 0; k < 3; k++) {
                                    app.face_type[k] = 0;
                                    app.mouth_type[k] = 0;
                                    app.tere_type[k] = 0;
                                    app.face_sub_type[k] = 0;
                                    app.mouth_sub_type[k] = 0;
                                }
                                app.bup_all_clr_flg = 1;
                            } else {
                                k = pg;
                                if (k > 3) {
                                    k -= 4;
                                    k %= 3;
                                }
                                app.face_type[k] = 0;
                                app.mouth_type[k] = 0;
                                app.tere_type[k] = 0;
                                app.face_sub_type[k] = 0;
                                app.mouth_sub_type[k] = 0;
                                // For a single slot, the face and mouth codes come from the digits
                                // after the picture number. Clear-all (code 3) leaves them at 0.
                                app.face_type[k] = (sbyte)int.Parse(menustr.Substring(lo + 3, 2));
                                app.mouth_type[k] = (sbyte)int.Parse(menustr.Substring(lo + 5, 2));
                            }
                            if (pg > 3) {
                                // With tere_type 2 each code is split: the tens digit becomes the
                                // sub type and the units digit the main type. Face code 23 gives
                                // face_sub_type 2 and face_type 3.
                                if (pg >= 7) {
                                    pg -= 7;
                                    app.tere_type[pg] = 2;
                                    app.face_sub_type[pg] = (sbyte)(app.face_type[pg] / 10);
                                    app.mouth_sub_type[pg] = (sbyte)(app.mouth_type[pg] / 10);
                                    app.face_type[pg] %= 10;
                                    app.mouth_type[pg] %= 10;
                                } else {
                                    pg -= 4;
                                    app.tere_type[pg] = 1;
                                }
                            }
                            if (pg == 3 || app.bupOldNum[pg] != j) {
                                bup_set(app, j, pg);
                            } else {
                                app.cptDrw |= 513;
                                if (app.bupOldNum[pg] != 0 && app.bupOldNum[pg] < 9) {
                                    app.bup_active_pos = (short)pg;
                                }
                            }
                        }
                    }
                    // Seven argument digits: lo += 6 plus the loop's increment.
                    lo += 6;
                    break;
                // %E starts a screen effect with five numbers, and always makes the method return
                // 1. While no effect is active (efe_draw_flg 0), the numbers are read and, on the
                // execution pass, given to efe_set.
                case 'E':
                    ret = 1;
                    chk = ms[lo];
                    if (app.efe_draw_flg == 0) {
                        if (chk == '(') {
                            app.str_num_idx = lo + 1;
                            j = str_num_get(app, menustr, app.str_num_idx, ",)");
                            pg = str_num_get(app, menustr, app.str_num_idx, ",)");
                            mp = str_num_get(app, menustr, app.str_num_idx, ",)");
                            mpx = str_num_get(app, menustr, app.str_num_idx, ",)");
                            mws = str_num_get(app, menustr, app.str_num_idx, ",)");
                            lo = app.str_num_idx - 1;
                            if (put_cnt >= 65534) {
                                efe_set(app, j, pg, mp, mpx, mws);
                            }
                        } else {
                            // The short form uses fixed widths: one digit, then four two-digit
                            // numbers, nine characters in all. lo += 8 plus the loop's increment
                            // consumes them.
                            if (put_cnt >= 65534) {
                                pg = int.Parse(menustr.Substring(lo, 1));
                                efe_set(app, pg, int.Parse(menustr.Substring(lo + 1, 2)),
                                        int.Parse(menustr.Substring(lo + 3, 2)),
                                        int.Parse(menustr.Substring(lo + 5, 2)),
                                        int.Parse(menustr.Substring(lo + 7, 2)));
                            }
                            lo += 8;
                        }
                        // A next-background value of 99 becomes 0, and 9 means the background
                        // stored in scr_hensu[1090]. Other values are left as efe_set set them.
                        if (put_cnt >= 65534) {
                            if (app.efe_draw_next_bg == 99) {
                                app.efe_draw_next_bg = 0;
                            } else if (app.efe_draw_next_bg == 9) {
                                app.efe_draw_next_bg = app.scr_hensu[1090];
                            }
                        }
                    } else {
                        // While an effect is running, each execution pass advances it once through
                        // disp_efe_ctrl, until bit 128 of efe_draw_flg appears. If that bit
                        // appears while a key wait is pending, the wait becomes 2. The arguments
                        // are only skipped.
                        if (put_cnt >= 65534 && (app.efe_draw_flg & 128) == 0) {
                            disp_efe_ctrl(app);
                            if ((app.efe_draw_flg & 128) != 0 && app.efe_draw_key_wait != 0) {
                                app.efe_draw_key_wait = 2;
                            }
                        }
                        if (chk == '(') {
                            app.str_num_idx = lo + 1;
                            str_num_get(app, menustr, app.str_num_idx, ")");
                            lo = app.str_num_idx - 1;
                        } else {
                            lo += 8;
                        }
                    }
                    break;
                // %M plays a sound: one channel digit and a two-digit number. Channel 0 goes
                // through the scr_bgm_req_flg guard and other channels through scr_snd_req_flg, so
                // each kind is requested at most once per message.
                case 'M':
                    if (put_cnt >= 65534) {
                        pg = int.Parse(menustr.Substring(lo, 1));
                        j = int.Parse(menustr.Substring(lo + 1, 2));
                        if (pg == 0) {
                            if (app.scr_bgm_req_flg == 0) {
                                scr_snd_req(app, pg, j);
                                app.scr_bgm_req_flg = 1;
                            }
                        } else if (app.scr_snd_req_flg == 0) {
                            scr_snd_req(app, pg, j);
                            app.scr_snd_req_flg = 1;
                        }
                    }
                    lo += 2;
                    break;
                // %N takes a three-digit name-window code. 999 means no active portrait. Codes
                // below 10 also pick the active portrait, and larger codes use KEY_DIR_SC_DN.
                // Nothing changes if the code equals the current one.
                case 'N':
                    if (put_cnt >= 65534) {
                        pg = int.Parse(menustr.Substring(lo, 3));
                        if (app.name_win_cod != pg) {
                            app.name_win_cod = (short)pg;
                            if (app.name_win_cod != 999) {
                                app.name_win_idx = app.name_win_cod;
                                if (app.name_win_cod < 10) {
                                    app.bup_active_num = app.name_win_cod;
                                } else {
                                    app.bup_active_num = KEY_DIR_SC_DN;
                                }
                            } else {
                                app.bup_active_num = -1;
                            }
                        }
                    }
                    lo += 2;
                    break;
                // %i(cat,idx[,count]) gives item item_base_tbl[cat] + idx through item_chk mode 1
                // and stores the result in scr_flg[1]. The count defaults to 1 and is read only
                // when the second number ended on a comma rather than ')'.
                case 'i':
                    chk = ms[lo];
                    if (chk == '(') {
                        app.str_num_idx = lo + 1;
                        mp = str_num_get(app, menustr, app.str_num_idx, ",)");
                        pg = str_num_get(app, menustr, app.str_num_idx, ",)");
                        j = 1;
                        if (app.str_end_cod != ')') {
                            j = str_num_get(app, menustr, app.str_num_idx, ",)");
                        }
                        lo = app.str_num_idx - 1;
                        if (put_cnt >= 65534 && (app.item_set_flg & 1 << app.item_set_cnt) == 0) {
                            app.item_col_idx2 = item_icon_ptn_get(app, item_base_tbl[mp] + pg);
                            // The category is remembered as colour 10 + cat and the item's icon
                            // pattern as item_col_idx2. %C7 and %w use these values later.
                            app.item_col_idx = 10 + mp;
                            app.item_chk_cnt = j;
                            app.scr_flg[1] = (sbyte)item_chk(app, item_base_tbl[mp] + pg, 1);
                            app.item_set_flg |= 1 << (app.item_set_cnt & KEY_DIR_17);
                            app.item_set_cnt++;
                        }
                    } else {
                        if (put_cnt >= 65534 && (app.item_set_flg & 1 << app.item_set_cnt) == 0) {
                            pg = int.Parse(menustr.Substring(lo, 2));
                            app.scr_flg[1] = (sbyte)item_chk(app, pg, 1);
                            app.item_set_flg |= 1 << (app.item_set_cnt & KEY_DIR_17);
                            app.item_set_cnt++;
                        }
                        lo++;
                    }
                    break;
                case 'I':
                    chk = ms[lo];
                    if (chk == '(') {
                        app.str_num_idx = lo + 1;
                        mp = str_num_get(app, menustr, app.str_num_idx, ",)");
                        pg = str_num_get(app, menustr, app.str_num_idx, ",)");
                        j = 1;
                        if (app.str_end_cod != ')') {
                            j = str_num_get(app, menustr, app.str_num_idx, ",)");
                        }
                        lo = app.str_num_idx - 1;
                        if (put_cnt >= 65534 && (app.item_clr_flg & 1 << app.item_clr_cnt) == 0) {
                            app.item_col_idx2 = item_icon_ptn_get(app, item_base_tbl[mp] + pg);
                            app.item_col_idx = 10 + mp;
                            app.item_chk_cnt = j;
                            app.scr_flg[1] = (sbyte)item_chk(app, item_base_tbl[mp] + pg, 0);
                            app.item_clr_flg |= 1 << (app.item_clr_cnt & KEY_DIR_17);
                            app.item_clr_cnt++;
                        }
                    } else {
                        if (put_cnt >= 65534) {
                            pg = int.Parse(menustr.Substring(lo, 2));
                            if ((app.item_clr_flg & 1 << app.item_clr_cnt) == 0) {
                                app.scr_flg[1] = (sbyte)item_chk(app, pg, 0);
                                app.item_clr_flg |= 1 << (app.item_clr_cnt & KEY_DIR_17);
                                app.item_clr_cnt++;
                            }
                        }
                        lo++;
                    }
                    break;
                // %j(...) is a conditional branch. A clause is conditions joined by & and ended by
                // ':', followed by targets. The first target is used when every condition holds
                // and the second when any fails. Clauses are separated by #, and a clause whose
                // conditions all hold takes its first target.
                case 'j':
                    app.str_num_idx = lo + 1;
                    app.str_end_cod = '\0';
                    msx = mm = pg = j = 0;
                    // Only an execution pass with no branch chosen yet (msg_if_jyoken -1)
                    // evaluates the branch. Otherwise the arguments are just skipped up to ')'.
                    if (put_cnt >= 65534 && app.msg_if_jyoken == -1) {
                        app.msg_if_jmp_cnt = 0;
                        while (app.str_end_cod != ')') {
                            // j is 0 while reading conditions and 1 while reading targets. pg
                            // becomes 1 as soon as any condition fails and is not reset until the
                            // next clause.
                            if (j == 0) {
                                msg_cmd_get(app, menustr, app.str_num_idx, "&:,)");
                                if (app.msg_num_cnt > 0) {
                                    // FON and FOF test bit 0 of flag msg_num[0]: FON fails when it
                                    // is clear and FOF fails when it is set.
                                    if (app.msg_cmd_str == "FON") {
                                        if ((app.scr_flg[app.msg_num[0]] & 1) == 0) {
                                            pg = 1;
                                        }
                                    } else if (app.msg_cmd_str == "FOF") {
                                        if ((app.scr_flg[app.msg_num[0]] & 1) != 0) {
                                            pg = 1;
                                        }
                                    } else if (app.msg_cmd_str == "FEQ") {
                                        if (app.scr_flg[app.msg_num[0]] != app.msg_num[1]) {
                                            pg = 1;
                                        }
                                    } else if (app.msg_cmd_str == "FDE") {
                                        if (app.scr_flg[app.msg_num[0]] < app.msg_num[1]) {
                                            pg = 1;
                                        }
                                    } else if (app.msg_cmd_str == "FSE") {
                                        if (app.scr_flg[app.msg_num[0]] > app.msg_num[1]) {
                                            pg = 1;
                                        }
                                    } else if (app.msg_cmd_str == "HEQ") {
                                        hen_calc_chk(app, app.msg_num[0]);
                                        if (hensu_chk_data_get(app, app.msg_num[0], app.msg_num[1]) != app.msg_num[1]) {
                                            pg = 1;
                                        }
                                    } else if (app.msg_cmd_str == "HNE") {
                                        hen_calc_chk(app, app.msg_num[0]);
                                        if (hensu_chk_data_get(app, app.msg_num[0], app.msg_num[1]) == app.msg_num[1]) {
                                            pg = 1;
                                        }
                                    } else if (app.msg_cmd_str == "HDE") {
                                        hen_calc_chk(app, app.msg_num[0]);
                                        if (app.scr_hensu[app.msg_num[0]] < app.msg_num[1]) {
                                            pg = 1;
                                        }
                                    } else if (app.msg_cmd_str == "HSE") {
                                        hen_calc_chk(app, app.msg_num[0]);
                                        if (app.scr_hensu[app.msg_num[0]] > app.msg_num[1]) {
                                            pg = 1;
                                        }
                                    } else if (app.msg_cmd_str == "HBIT") {
                                        hen_calc_chk(app, app.msg_num[0]);
                                        if (sint_bit_get(app, app.scr_hensu, app.msg_num[0], app.msg_num[1], app.msg_num[2] + 1) == 0) {
                                            pg = 1;
                                        }
                                    } else if (app.msg_cmd_str == "IEQ2") {
                                        lo = app.msg_num[0];
                                        mm = item_base_tbl[lo] + app.msg_num[1];
                                        if (get_have_item_num(app, (short)mm, 0) != app.msg_num[2]) {
                                            pg = 1;
                                        }
                                    } else if (app.msg_cmd_str == "IDE2") {
                                        lo = app.msg_num[0];
                                        mm = item_base_tbl[lo] + app.msg_num[1];
                                        if (get_have_item_num(app, (short)mm, 0) < app.msg_num[2]) {
                                            pg = 1;
                                        }
                                    } else if (app.msg_cmd_str == "ISE2") {
                                        lo = app.msg_num[0];
                                        mm = item_base_tbl[lo] + app.msg_num[1];
                                        if (get_have_item_num(app, (short)mm, 0) > app.msg_num[2]) {
                                            pg = 1;
                                        }
                                    } else if (app.msg_cmd_str == "IEQ") {
                                        lo = app.msg_num[0];
                                        if (item_base_tbl[lo] + app.msg_num[1] < 300) {
                                            mm = 660 + item_base_tbl[lo] + app.msg_num[1];
                                        } else {
                                            mm = 600 + item_base_tbl[lo] + app.msg_num[1] - 300;
                                        }
                                        if ((app.scr_flg[mm] & 255) != app.msg_num[2]) {
                                            pg = 1;
                                        }
                                    } else if (app.msg_cmd_str == "IDE") {
                                        lo = app.msg_num[0];
                                        if (item_base_tbl[lo] + app.msg_num[1] < 300) {
                                            mm = 660 + item_base_tbl[lo] + app.msg_num[1];
                                        } else {
                                            mm = 600 + item_base_tbl[lo] + app.msg_num[1] - 300;
                                        }
                                        if ((app.scr_flg[mm] & 255) < app.msg_num[2]) {
                                            pg = 1;
                                        }
                                    } else if (app.msg_cmd_str == "ISE") {
                                        lo = app.msg_num[0];
                                        if (item_base_tbl[lo] + app.msg_num[1] < 300) {
                                            mm = 660 + item_base_tbl[lo] + app.msg_num[1];
                                        } else {
                                            mm = 600 + item_base_tbl[lo] + app.msg_num[1] - 300;
                                        }
                                        if ((app.scr_flg[mm] & 255) > app.msg_num[2]) {
                                            pg = 1;
                                        }
                                    } else if (app.msg_cmd_str == "GEQ") {
                                        if (sint_get(app, app.scr_hensu, 308) != app.msg_num[0]) {
                                            pg = 1;
                                        }
                                    } else if (app.msg_cmd_str == "GDE") {
                                        if (sint_get(app, app.scr_hensu, 308) < app.msg_num[0]) {
                                            pg = 1;
                                        }
                                    } else if (app.msg_cmd_str == "GSE") {
                                        if (sint_get(app, app.scr_hensu, 308) > app.msg_num[0]) {
                                            pg = 1;
                                        }
                                    } else if (app.msg_cmd_str == "SKLCHK"
                                               && sint_bit_get(app, app.scr_hensu, 602 + app.msg_num[0] * KEY_DIR_1, KEY_DIR_1, app.msg_num[1] + 1) == 0) {
                                        pg = 1;
                                    }
                                    // A colon ends the condition list, so the next reads are
                                    // targets.
                                    if (app.str_end_cod == ':') {
                                        j = 1;
                                    }
                                }
                            } else {
                                app.msg_if_jmp_lavel_adr[app.msg_if_jmp_cnt] = 0;
                                // A label written with a leading quote is marked 1 in
                                // msg_if_jmp_lavel_adr. Otherwise it is marked 0.
                                if (menustr[app.str_num_idx] == '\'') {
                                    app.msg_if_jmp_lavel_adr[app.msg_if_jmp_cnt] = 1;
                                }
                                // The default map is the current one in scr_hensu[299], and x, y
                                // and direction default to -1.
                                mm = app.scr_hensu[299];
                                msx = str_num_get(app, menustr, app.str_num_idx, "#:,)");
                                mws = mpx = mp = -1;
                                if (app.str_end_cod == ',') {
                                    mm = msx;
                                    mws = str_num_get(app, menustr, app.str_num_idx, ",)");
                                    mpx = str_num_get(app, menustr, app.str_num_idx, ",)");
                                    mp = str_num_get(app, menustr, app.str_num_idx, ",)");
                                    msx = str_num_get(app, menustr, app.str_num_idx, "#:,)");
                                }
                                app.msg_if_jmp_map[app.msg_if_jmp_cnt] = mm;
                                app.msg_if_jmp_lavel[app.msg_if_jmp_cnt] = msx;
                                app.msg_if_jmp_x[app.msg_if_jmp_cnt] = mws;
                                app.msg_if_jmp_y[app.msg_if_jmp_cnt] = mpx;
                                app.msg_if_jmp_muki[app.msg_if_jmp_cnt] = mp;
                                app.msg_if_jmp_cnt++;
                                // At #, a clause whose conditions held and whose first label is
                                // non-zero wins: the rest of the list is skipped and only that
                                // target is kept. Any other outcome clears the parse state and the
                                // target count so the next clause starts fresh.
                                if (app.str_end_cod == '#') {
                                    if (pg == 0) {
                                        if (app.msg_if_jmp_lavel[pg] != 0) {
                                            str_num_get(app, menustr, app.str_num_idx, ")");
                                            app.msg_if_jmp_cnt = 1;
                                        } else {
                                            msx = mm = pg = j = 0;
                                            app.msg_if_jmp_cnt = 0;
                                        }
                                    } else {
                                        msx = mm = pg = j = 0;
                                        app.msg_if_jmp_cnt = 0;
                                    }
                                }
                            }
                        }
                        // pg selects the target: 0 for all conditions held and 1 for a failure.
                        // The branch is taken only if that target exists and its label is
                        // non-zero. Otherwise the targets are dropped.
                        if (pg < app.msg_if_jmp_cnt) {
                            if (app.msg_if_jmp_lavel[pg] != 0) {
                                app.msg_if_jyoken = pg;
                            } else {
                                app.msg_if_jmp_cnt = 0;
                            }
                        }
                    } else {
                        str_num_get(app, menustr, app.str_num_idx, ")");
                    }
                    // The conditions used lo as scratch, so the scan position is rebuilt from the
                    // parse index.
                    lo = app.str_num_idx - 1;
                    break;
                // %J and %R jump to a label, optionally on another map with position and
                // direction. The one-argument form keeps the current map from scr_hensu[299] and
                // leaves x, y and direction at -1.
                case 'J':
                case 'R':
                    chk = ms[lo];
                    if (chk == '(') {
                        quote = 0;
                        app.str_num_idx = lo + 1;
                        j = app.scr_hensu[299];
                        if (menustr[app.str_num_idx] == '\'') {
                            quote = 1;
                        }
                        pg = str_num_get(app, menustr, app.str_num_idx, ",)");
                        mws = mpx = mp = -1;
                        if (app.str_end_cod == ',') {
                            j = pg;
                            mws = str_num_get(app, menustr, app.str_num_idx, ",)");
                            mpx = str_num_get(app, menustr, app.str_num_idx, ",)");
                            mp = str_num_get(app, menustr, app.str_num_idx, ",)");
                            pg = str_num_get(app, menustr, app.str_num_idx, ",)");
                        }
                        lo = app.str_num_idx - 1;
                        // Only the first jump of a message is recorded. The jump kind is 3 for a
                        // quoted label, 2 for %R and 1 for %J.
                        if (put_cnt >= 65534 && app.msg_jmp_flg == 0) {
                            if (quote != 0) {
                                app.msg_jmp_flg = 3;
                            } else if (c == 'R') {
                                app.msg_jmp_flg = 2;
                            } else {
                                app.msg_jmp_flg = 1;
                            }
                            app.msg_jmp_lavel = pg;
                            app.msg_jmp_map = j;
                            app.msg_jmp_x = mws;
                            app.msg_jmp_y = mpx;
                            app.msg_jmp_muki = mp;
                        }
                    }
                    break;
                // %c(...) runs named system commands. Each one is read by msg_cmd_get into
                // msg_cmd_str and msg_num until ')'. Commands act only on the execution pass and
                // only when they have at least one number.
                case 'c':
                    app.str_num_idx = lo + 1;
                    app.str_end_cod = '\0';
                    while (app.str_end_cod != ')') {
                        msg_cmd_get(app, menustr, app.str_num_idx, ",)");
                        if (put_cnt >= 65534 && app.msg_num_cnt > 0) {
                            // YAD refreshes party members once per message through scr_yad_flg.
                            // The party list is scr_hensu[269..274], where negative entries are
                            // empty. For each member, the pair at 394/1115 is set from
                            // chr_para_get(k, 8), 410 gets the sum of 418, 554 and 730, 800 copies
                            // 792, and 832 is cleared.
                            if (app.msg_cmd_str == "YAD") {
                                if (app.scr_yad_flg == 0) {
                                    if (app.msg_num_cnt == 1) {
                                        for (lo = 0; lo < 6; lo++) {
                                            k = app.scr_hensu[269 + lo];
                                            if (k >= 0) {
                                                sint_set2(app, app.scr_hensu, 394 + k, 1115 + k, chr_para_get(app, k, 8));
                                                app.scr_hensu[410 + k] = (short)(app.scr_hensu[418 + k] + app.scr_hensu[554 + k] + app.scr_hensu[730 + k]);
                                                app.scr_hensu[864 + k] &= (sbyte)(recoverFlag = 16384);
                                                app.scr_hensu[800 + k] = app.scr_hensu[792 + k];
                                                app.scr_hensu[832 + k] = 0;
                                            }
                                        }
                                    } else {
                                        // With extra numbers, only party members whose ids appear
                                        // after the first number are refreshed. The first number
                                        // itself is not used as an id.
                                        for (kx = 1; kx < app.msg_num_cnt; kx++) {
                                            for (lo = 0; lo < 6; lo++) {
                                                k = app.scr_hensu[269 + lo];
                                                if (k >= 0 && k == app.msg_num[kx]) {
                                                    sint_set2(app, app.scr_hensu, 394 + k, 1115 + k, chr_para_get(app, k, 8));
                                                    app.scr_hensu[410 + k] = (short)(app.scr_hensu[418 + k] + app.scr_hensu[554 + k] + app.scr_hensu[730 + k]);
                                                    app.scr_hensu[864 + k] &= (sbyte)(recoverFlag = 16384);
                                                    app.scr_hensu[800 + k] = app.scr_hensu[792 + k];
                                                    app.scr_hensu[832 + k] = 0;
                                                }
                                            }
                                        }
                                    }
                                    app.scr_yad_flg = 1;
                                }
                            } else if (app.msg_cmd_str == "COF") {
                                for (lo = 0; lo < 6; lo++) {
                                    if (app.scr_hensu[269 + lo] == app.msg_num[0]) {
                                        break;
                                    }
                                }
                                if (lo < 6) {
                                    for (k = lo; k < 5; k++) {
                                        app.scr_hensu[269 + k] = app.scr_hensu[269 + k + 1];
                                    }
                                    app.scr_hensu[269 + k] = -1;
                                    k = 0;
                                    // The first four members are then checked. If every member
                                    // present has a value of 0 or less in the 394/1115 pair, the
                                    // first member's value is set to 1.
                                    for (lo = 0; lo < 4; lo++) {
                                        if (app.scr_hensu[269 + lo] < 0) {
                                            break;
                                        }
                                        if (sint_get2(app, app.scr_hensu, 394 + app.scr_hensu[269 + lo], 1115 + app.scr_hensu[269 + lo]) <= 0) {
                                            k++;
                                        }
                                    }
                                    if (lo == k) {
                                        sint_set2(app, app.scr_hensu, 394 + app.scr_hensu[269], 1115 + app.scr_hensu[269], 1);
                                    }
                                }
                            } else if (app.msg_cmd_str == "CON") {
                                for (lo = 0; lo < 6; lo++) {
                                    if (app.scr_hensu[269 + lo] == app.msg_num[0]) {
                                        lo = 6;
                                        break;
                                    }
                                    if (app.scr_hensu[269 + lo] < 0) {
                                        break;
                                    }
                                }
                                if (lo < 6) {
                                    // For the joined character, each of the three ids at scr_hensu
                                    // 514, 522 and 530 plus the character is passed to item_chk
                                    // mode 0 when that item's held count exceeds 99.
                                    ofs = new int[] { 514, 522, 530 };
                                    app.scr_hensu[269 + lo] = (short)app.msg_num[0];
                                    for (lo = 0; lo < 3; lo++) {
                                        if (app.scr_hensu[ofs[lo] + app.msg_num[0]] >= 0
                                            && get_have_item_num(app, app.scr_hensu[ofs[lo] + app.msg_num[0]], 0) > 99) {
                                            item_chk(app, app.scr_hensu[ofs[lo] + app.msg_num[0]], 0);
                                        }
                                    }
                                }
                            } else if (app.msg_cmd_str == "PSAV") {
                                if (app.msg_num[0] == 0) {
                                    for (lo = 0; lo < 6; lo++) {
                                        app.scr_flg[KEY_DIR_27 + lo] = (sbyte)app.scr_hensu[269 + lo];
                                        if (app.scr_hensu[269 + lo] >= 0) {
                                            app.scr_flg[KEY_DIR_ASTER + lo] = (sbyte)app.scr_hensu[538 + app.scr_hensu[269 + lo]];
                                        }
                                    }
                                    app.scr_hensu[1072] = app.scr_hensu[1000];
                                } else if (app.msg_num[0] == 1) {
                                    for (lo = 0; lo < 6; lo++) {
                                        app.scr_hensu[269 + lo] = app.scr_flg[KEY_DIR_27 + lo];
                                        if (app.scr_hensu[269 + lo] >= 0) {
                                            app.scr_hensu[538 + app.scr_hensu[269 + lo]] = app.scr_flg[KEY_DIR_ASTER + lo];
                                        }
                                    }
                                    app.scr_hensu[1000] = app.scr_hensu[1072];
                                }
                            } else if (app.msg_cmd_str == "CSET") {
                                if (app.msg_num[0] < 8) {
                                    app.image_ptn[1] = get_ply_ptn(app, app.msg_num[0]);
                                } else {
                                    app.image_ptn[1] = get_ply_ptn(app, app.scr_hensu[269]);
                                }
                            } else if (app.msg_cmd_str == "VLOCK") {
                                if (app.scr_flg[KEY_DIR_SC_DN] != (sbyte)app.msg_num[0]) {
                                    if (app.scr_flg[KEY_DIR_SC_DN] == 0) {
                                        app.scr_flg[KEY_DIR_SC_DN] = 1;
                                        app.view_x = app.view_object_x = app.scr_x;
                                        app.view_y = app.view_object_y = app.scr_y;
                                    } else {
                                        app.scr_flg[KEY_DIR_SC_DN] = 0;
                                    }
                                }
                            } else if (app.msg_cmd_str == "VCHAR") {
                                view = 0;
                                if (app.msg_num_cnt >= 2) {
                                    view = app.msg_num[1];
                                }
                                if (app.scr_hensu[291 + view] != (short)app.msg_num[0]) {
                                    mm = app.msg_num[0];
                                    gctrl_map_stop_set(app, app.gchr_x[mm], app.gchr_y[mm]);
                                    gctrl_scroll_base_pos_get(app, app.gchr_x[mm], app.gchr_y[mm]);
                                    app.v2_scr_x[view] = app.scr_x;
                                    app.v2_scr_y[view] = app.scr_y;
                                    app.v2_mini_scr_x[view] = app.mini_scr_x;
                                    app.v2_mini_scr_y[view] = app.mini_scr_y;
                                    app.scr_hensu[291 + view] = (short)mm;
                                    v2_scr_stop_set(app, 0, app.scr_min_x, app.scr_min_y, app.scr_max_x, app.scr_max_y);
                                }
                            } else if (app.msg_cmd_str == "LSET") {
                                if (app.msg_num[0] < 8) {
                                    lo = app.msg_num[2];
                                    // Mode 0 raises the value to the party's highest plus
                                    // msg_num[2], capped at 998, but only if some member is
                                    // higher. Own 10, party best 15 and offset 2 give 17. An
                                    // offset of -6 would give 9, which is not above own, so
                                    // nothing changes.
                                    if (app.msg_num[1] == 0) {
                                        kx = app.scr_hensu[738 + app.msg_num[0]];
                                        for (k = 0; k < 6; k++) {
                                            if (app.scr_hensu[269 + k] >= 0 && kx < app.scr_hensu[738 + app.scr_hensu[269 + k]]) {
                                                kx = app.scr_hensu[738 + app.scr_hensu[269 + k]];
                                            }
                                        }
                                        if (kx > app.scr_hensu[738 + app.msg_num[0]]) {
                                            kx += lo;
                                            if (kx <= app.scr_hensu[738 + app.msg_num[0]]) {
                                                kx = -1;
                                            } else if (kx >= 998) {
                                                kx = 998;
                                            }
                                            lo = kx;
                                        } else {
                                            lo = -1;
                                        }
                                    } else if (app.msg_num[1] == 1) {
                                        lo = app.scr_hensu[738 + lo];
                                        if (lo < app.scr_hensu[738 + app.msg_num[0]]) {
                                            lo = -1;
                                        }
                                    } else {
                                        lo--;
                                        if (lo < app.scr_hensu[738 + app.msg_num[0]]) {
                                            lo = -1;
                                        }
                                    }
                                    if (lo >= 0) {
                                        app.scr_hensu[738 + app.msg_num[0]] = (short)lo;
                                        lvup_dat_set(app, app.msg_num[0], 2);
                                    }
                                }
                            } else if (app.msg_cmd_str == "YDPLT") {
                                app.yad_plate_flg = (sbyte)app.msg_num[0];
                            } else if (app.msg_cmd_str == "MWIN") {
                                if (app.scr_msg_disp_up_flg != app.msg_num[0]) {
                                    app.scr_msg_disp_up_flg = (sbyte)app.msg_num[0];
                                }
                            } else if (app.msg_cmd_str == "MBIT") {
                                sint_bit_set(app, app.scr_hensu, 312, 3, 0 + app.msg_num[0], 1);
                            } else if (app.msg_cmd_str == "CLRSAV") {
                                if (app.mes_clear_save_flg == 0) {
                                    for (lo = 0; lo < 2000; lo++) {
                                        app.mem_flg[lo] = app.scr_flg[lo];
                                    }
                                    for (lo = 0; lo < 4000; lo++) {
                                        app.mem_hensu[lo] = app.scr_hensu[lo];
                                    }
                                    // For the first four character ids in the copy, the 394/1115
                                    // pair becomes the sum of the pairs at 402/1123, 546/1131 and
                                    // 722/1139, and 410 becomes the sum of 418, 554 and 730.
                                    for (lo = 0; lo < 4; lo++) {
                                        sint_set2(app, app.mem_hensu, 394 + lo, 1115 + lo, sint_get2(app, app.mem_hensu, 402 + lo, 1123 + lo) + sint_get2(app, app.mem_hensu, 546 + lo, 1131 + lo) + sint_get2(app, app.mem_hensu, 722 + lo, 1139 + lo));
                                        app.mem_hensu[410 + lo] = (short)(app.mem_hensu[418 + lo] + app.mem_hensu[554 + lo] + app.mem_hensu[730 + lo]);
                                        app.mem_hensu[864 + lo] &= (sbyte)(recoverFlag = 16384);
                                    }
                                    // Fixed entries of the copy are then overwritten. This
                                    // includes the position pair at 294/295, which differs between
                                    // CLRSAV and TKSAV.
                                    app.mem_hensu[3] = 0;
                                    app.mem_hensu[0] = 0;
                                    app.mem_hensu[2] = 0;
                                    app.mem_flg[KEY_DIR_22] = 0;
                                    app.mem_hensu[10] = 200;
                                    app.mem_hensu[11] = 200;
                                    app.mem_hensu[7] = 1;
                                    app.mem_hensu[294] = 6000;
                                    app.mem_hensu[295] = 3780;
                                    app.mem_hensu[1110] = 1;
                                    app.mem_hensu[90] = 1;
                                    app.mes_clear_save_flg = 1;
                                }
                            } else if (app.msg_cmd_str == "TKSAV") {
                                if (app.mes_clear_save_flg == 0) {
                                    for (lo = 0; lo < 2000; lo++) {
                                        app.mem_flg[lo] = app.scr_flg[lo];
                                    }
                                    for (lo = 0; lo < 4000; lo++) {
                                        app.mem_hensu[lo] = app.scr_hensu[lo];
                                    }
                                    app.mem_hensu[3] = 0;
                                    app.mem_hensu[0] = 0;
                                    app.mem_hensu[2] = 0;
                                    app.mem_flg[KEY_DIR_22] = 0;
                                    app.mem_hensu[10] = 200;
                                    app.mem_hensu[11] = 200;
                                    app.mem_hensu[7] = 1;
                                    app.mem_hensu[294] = 1620;
                                    app.mem_hensu[295] = 1380;
                                    app.mem_hensu[1110] = 0;
                                    app.mes_clear_save_flg = 1;
                                }
                            } else if (app.msg_cmd_str == "SKLSET") {
                                if (sint_bit_get(app, app.scr_hensu, 602 + app.msg_num[0] * KEY_DIR_1, KEY_DIR_1, app.msg_num[1] + 1) == 0) {
                                    sint_bit_set(app, app.scr_hensu, 602 + app.msg_num[0] * KEY_DIR_1, KEY_DIR_1, app.msg_num[1] + 1, 1);
                                }
                            } else if (app.msg_cmd_str == "EQU_SET") {
                                chrNo = app.msg_num[0];
                                if (chrNo < 8) {
                                    itemNo = app.msg_num[2];
                                    kind = app.msg_num[1];
                                    slot = -1;
                                    if (kind == 1) {
                                        slot = 0;
                                    } else if (kind == 2) {
                                        slot = 1;
                                    } else if (kind == 3) {
                                        slot = 2;
                                    } else if (kind == 8) {
                                        slot = 3;
                                        kind = 3;
                                    }
                                    if (slot != -1) {
                                        // Item number 9999 takes the other item_soubi call form,
                                        // with 9999 as the second argument and -1 as the item.
                                        if (itemNo != 9999) {
                                            itemNo = item_base_tbl[kind] + app.msg_num[2];
                                            item_soubi(app, slot, -1, chrNo, itemNo, 0);
                                        } else {
                                            item_soubi(app, slot, itemNo, chrNo, -1, 0);
                                        }
                                    }
                                }
                            } else if (app.msg_cmd_str == "MSG_UP") {
                                app.scr_msg_up_flg = 1;
                            } else if (app.msg_cmd_str == "JIN_SET") {
                                jinkei_set(app, app.msg_num[0]);
                            } else if (app.msg_cmd_str == "HALF") {
                                if (app.scr_flg[KEY_DIR_MAX] != app.msg_num[0]
                                    || (app.msg_num_cnt >= 2 && app.msg_num[0] >= 1
                                        && (sint_cmp(app, app.scr_hensu, 262, app.msg_num[1]) != 0 || app.scr_flg[USER_KEY_BUTTON_MAX] != app.msg_num[2])
                                        || app.msg_num[0] >= 1 && sint_cmp(app, app.scr_hensu, 262, app.msg_num[1]) != 0)) {
                                    app.data_FlgHalfDrawAlphaWait = 0;
                                    app.scr_flg[KEY_DIR_MAX] = (sbyte)app.msg_num[0];
                                    if (app.scr_flg[KEY_DIR_MAX] != 0) {
                                        sint_set(app, app.scr_hensu, 262, app.msg_num[1]);
                                        if (app.msg_num_cnt > 2) {
                                            app.scr_flg[USER_KEY_BUTTON_MAX] = (sbyte)app.msg_num[2];
                                            if (app.scr_flg[USER_KEY_BUTTON_MAX] < 0) {
                                                app.scr_flg[USER_KEY_BUTTON_MAX] = 0;
                                            } else if (app.scr_flg[USER_KEY_BUTTON_MAX] > 100) {
                                                app.scr_flg[USER_KEY_BUTTON_MAX] = 100;
                                            }
                                            app.data_FlgHalfDrawAlphaObj = app.scr_flg[USER_KEY_BUTTON_MAX];
                                            // With five numbers the alpha fades. Work holds the
                                            // start alpha shifted left by KEY_DIR_SC_UP, and Add
                                            // is the fixed-point step per frame. From 20 to 80
                                            // over 30 frames, the step is 2 shifted by
                                            // KEY_DIR_SC_UP. A frame count of 0 or less means no
                                            // fade.
                                            if (app.msg_num_cnt > 4) {
                                                app.data_FlgHalfDrawAlphaWork = app.data_FlgHalfDrawAlphaObj << KEY_DIR_SC_UP;
                                                app.data_FlgHalfDrawAlphaObj = app.msg_num[3];
                                                if (app.data_FlgHalfDrawAlphaObj < 0) {
                                                    app.data_FlgHalfDrawAlphaObj = 0;
                                                } else if (app.data_FlgHalfDrawAlphaObj > 100) {
                                                    app.data_FlgHalfDrawAlphaObj = 100;
                                                }
                                                app.data_FlgHalfDrawAlphaAdd = (app.data_FlgHalfDrawAlphaObj << KEY_DIR_SC_UP) - app.data_FlgHalfDrawAlphaWork;
                                                app.data_FlgHalfDrawAlphaWait = app.msg_num[4];
                                                if (app.data_FlgHalfDrawAlphaWait > 0) {
                                                    app.data_FlgHalfDrawAlphaAdd /= app.data_FlgHalfDrawAlphaWait;
                                                } else {
                                                    app.data_FlgHalfDrawAlphaWait = 0;
                                                }
                                            }
                                        } else if (app.scr_flg[KEY_DIR_MAX] == 1) {
                                            app.scr_flg[USER_KEY_BUTTON_MAX] = KEY_DIR_ANA_ALL;
                                        } else {
                                            app.scr_flg[USER_KEY_BUTTON_MAX] = 100;
                                        }
                                    } else if (app.msg_num_cnt > 1) {
                                        app.data_FlgHalfDrawAlphaWait = app.msg_num[1];
                                        if (app.data_FlgHalfDrawAlphaWait > 0) {
                                            app.data_FlgHalfDrawAlphaWork = (app.scr_flg[USER_KEY_BUTTON_MAX] & 255) << KEY_DIR_SC_UP;
                                            app.data_FlgHalfDrawAlphaObj = 0;
                                            app.data_FlgHalfDrawAlphaAdd = (0 - app.data_FlgHalfDrawAlphaWork) / app.data_FlgHalfDrawAlphaWait;
                                            app.scr_flg[KEY_DIR_MAX] = 1;
                                        } else {
                                            app.data_FlgHalfDrawAlphaWait = 0;
                                        }
                                    }
                                }
                            } else if (app.msg_cmd_str == "WIN_PUT") {
                                if (app.scr_msg_win_put_flg != app.msg_num[0]) {
                                    app.scr_msg_win_put_flg = (sbyte)app.msg_num[0];
                                }
                            } else if (app.msg_cmd_str == "SH_MSG") {
                                if (app.scr_msg_shop_msg_flg != (sbyte)app.msg_num[0]) {
                                    app.scr_msg_shop_msg_flg = (sbyte)app.msg_num[0];
                                    if (app.scr_msg_shop_msg_flg != 0) {
                                        app.not_flip_cnt = 2;
                                    }
                                }
                                if (app.scr_msg_shop_msg_flg != 0) {
                                    app.scr_msg_put_cnt = app.scr_msg_cnt_max;
                                }
                            } else if (app.msg_cmd_str == "ENC_LOK") {
                                if (app.scr_hensu[1088] != app.msg_num[0]) {
                                    app.scr_hensu[1088] = (short)app.msg_num[0];
                                }
                            } else if (app.msg_cmd_str == "TRE_LOK") {
                                if (app.scr_hensu[1089] != app.msg_num[0]) {
                                    app.scr_hensu[1089] = (short)app.msg_num[0];
                                }
                            } else if (app.msg_cmd_str == "ESCNUM") {
                                if (app.scr_hensu[268] != app.msg_num[0]) {
                                    app.scr_hensu[268] = (short)app.msg_num[0];
                                }
                            } else if (app.msg_cmd_str == "B_OFF") {
                                if (app.scr_flg[KEY_DIR_23] != 0) {
                                    switch (app.scr_flg[KEY_DIR_23]) {
                                    case 1:
                                        app.scr_flg[KEY_SENSOR_INIT] = 1;
                                        app.scr_flg[KEY_DIR_25] = app.gchr_muki[app.plyIdx];
                                        app.scr_hensu[253] = app.gchr_x[1] = app.gchr_x[app.plyIdx];
                                        app.scr_hensu[254] = app.gchr_y[1] = app.gchr_y[app.plyIdx];
                                        break;
                                    case 2:
                                        app.air_ship_ofy = 0;
                                        app.scr_flg[58] = 1;
                                        app.scr_flg[KEY_DIR_26] = app.gchr_muki[app.plyIdx];
                                        app.scr_hensu[93] = app.gchr_x[2] = app.gchr_x[app.plyIdx];
                                        app.scr_hensu[94] = app.gchr_y[2] = app.gchr_y[app.plyIdx];
                                        break;
                                    default:
                                        app.scr_flg[65] = 1;
                                        app.scr_flg[KEY_DIR_17] = 2;
                                        app.scr_hensu[95] = app.gchr_x[app.plyIdx];
                                        app.scr_hensu[96] = app.gchr_y[app.plyIdx];
                                        break;
                                    }
                                    app.scr_flg[KEY_DIR_23] = 0;
                                    app.image_ptn[1] = get_ply_ptn(app, app.scr_hensu[269]);
                                    app.chrMakChk = true;
                                }
                            } else if (app.msg_cmd_str == "FUKI") {
                                if ((app.mes_fuki_bit & 1 << app.mes_fuki_cnt) == 0) {
                                    mm = app.msg_num[0];
                                    if (mm < 180) {
                                        app.gchr_fuk[mm] = (sbyte)app.msg_num[1];
                                        app.gchr_fuk_mode[mm] = (sbyte)app.msg_num[2];
                                        app.gchr_fuk_move_cnt[mm] = KEY_DIR_SC_UP;
                                    }
                                    app.mes_fuki_bit |= 1 << (app.mes_fuki_cnt & KEY_DIR_17);
                                    app.mes_fuki_cnt++;
                                }
                            } else if (app.msg_cmd_str == "MCKL") {
                                if (app.move_chr_cnt > 0 && move_chr_chk(app, app.msg_num[0]) != -1) {
                                    if (app.move_aft_eve == app.msg_num[0]) {
                                        app.move_aft_eve = -1;
                                    }
                                    move_chr_kill(app, app.msg_num[0]);
                                    if (app.gchr_object_x[app.msg_num[0]] != app.gchr_x[app.msg_num[0]]) {
                                        app.gchr_object_x[app.msg_num[0]] = app.gchr_x[app.msg_num[0]];
                                    }
                                    if (app.gchr_object_y[app.msg_num[0]] != app.gchr_y[app.msg_num[0]]) {
                                        app.gchr_object_y[app.msg_num[0]] = app.gchr_y[app.msg_num[0]];
                                    }
                                    if (app.gchr_old_z[app.msg_num[0]] != 0) {
                                        app.gchr_old_z[app.msg_num[0]] = 0;
                                        app.gchr_z[app.msg_num[0]] = 0;
                                        app.gchr_object_z[app.msg_num[0]] = app.gchr_make_z[app.msg_num[0]];
                                    }
                                }
                            } else if (app.msg_cmd_str == "MYCS") {
                                if (mov_yuka_ctrl_idx_get(app, app.msg_num[0]) == -1) {
                                    mov_yuka_ctrl_chr_set(app, app.msg_num[0]);
                                }
                            } else if (app.msg_cmd_str == "MYCC") {
                                if (mov_yuka_ctrl_idx_get(app, app.msg_num[0]) != -1) {
                                    mov_yuka_ctrl_chr_clr(app, app.msg_num[0]);
                                }
                            } else if (app.msg_cmd_str == "MSG_F_POS") {
                                if (app.msg_num[0] > 240) {
                                    app.scr_msg_fuki_cancel_flg = 1;
                                } else {
                                    app.scr_msg_fuki_cancel_flg = 0;
                                    app.scr_msg_fuki_pos_x = (short)app.msg_num[0];
                                }
                            } else if (app.msg_cmd_str == "PTRST") {
                                app.gchr_ptn_cnt[app.msg_num[0]] = app.gchr_ptn_cnt[app.msg_num[1]];
                            } else if (app.msg_cmd_str == "ICH") {
                                chrNo = app.msg_num[0];
                                imgNo = app.msg_num[1];
                                if (app.gchr_image_num[chrNo] != imgNo) {
                                    app.gchr_image_num[chrNo] = (sbyte)imgNo;
                                }
                            } else if (app.msg_cmd_str == "KP_ADD") {
                                if (app.mes_kakin_point_flg == 0) {
                                    if (get_have_item_num(app, 338, 0) > 0) {
                                        sint_add(app, app.kakin_hensu, 0, app.msg_num[0] * 2);
                                    } else {
                                        sint_add(app, app.kakin_hensu, 0, app.msg_num[0]);
                                    }
                                    if (sint_get(app, app.kakin_hensu, 0) >= 99999) {
                                        sint_set(app, app.kakin_hensu, 0, 99999);
                                    }
                                    data_idx_save_short(app, app.kakin_hensu, 6, 0, app.kakin_hensu.Length);
                                    kakin_point_update(app);
                                    app.mes_kakin_point_flg = 1;
                                }
                            } else if (app.msg_cmd_str == "FRND" || app.msg_cmd_str == "HRND") {
                                if ((app.mes_flg_hen_rnd_bit & 1 << app.mes_flg_hen_rnd_cnt) == 0) {
                                    flg_hen_rnd_set(app, app.msg_cmd_str == "FRND" ? 0 : -1, app.msg_num[0], app.msg_num[1], app.msg_num[2]);
                                    if (app.msg_num[3] != 0) {
                                        app.chrMakChk = true;
                                    }
                                    app.mes_flg_hen_rnd_bit |= 1 << (app.mes_flg_hen_rnd_cnt & KEY_DIR_17);
                                    app.mes_flg_hen_rnd_cnt++;
                                }
                            } else if (app.msg_cmd_str == "ENC_RESET") {
                                if (app.encounter_init_flg == 0) {
                                    app.encounter_init_flg = 1;
                                }
                            } else if (app.msg_cmd_str == "MBITCLR") {
                                sint_bit_set(app, app.scr_hensu, 312, 3, 0 + app.msg_num[0], 0);
                            } else if (app.msg_cmd_str == "SAVPOS") {
                                app.scr_hensu[265] = app.gchr_x[app.plyIdx];
                                app.scr_hensu[266] = app.gchr_y[app.plyIdx];
                                app.scr_hensu[267] = app.gchr_muki[app.plyIdx];
                            } else if (app.msg_cmd_str == "MAPOBJCLR") {
                                map_top_obj_init(app);
                            }
                        }
                    }
                    // Several commands used lo as a loop index, so the scan position is rebuilt
                    // from the parse index.
                    lo = app.str_num_idx - 1;
                    break;
                // %V takes two digits and requests a vibration at most once per message. lo++ plus
                // the loop's increment consumes both digits.
                case 'V':
                    if (put_cnt >= 65534) {
                        pg = int.Parse(menustr.Substring(lo, 2));
                        if (app.mes_vib_flg == 0) {
                            vib_time_set(app, pg);
                            app.mes_vib_flg = 1;
                        }
                    }
                    lo++;
                    break;
                // %X0 splits the screen into two views that follow characters given as (a,b),
                // default 0 and 1. Any other digit uses one view that follows character (v),
                // default 0. The view data is rebuilt only when the count or the followed
                // characters change.
                case 'X':
                    pg = int.Parse(menustr.Substring(lo, 1));
                    chk = ms[lo + 1];
                    if (pg == 0) {
                        views = new int[2];
                        views[0] = 0;
                        views[1] = 1;
                        if (chk == '(') {
                            app.str_num_idx = lo + 2;
                            views[0] = str_num_get(app, menustr, app.str_num_idx, ",)");
                            views[1] = str_num_get(app, menustr, app.str_num_idx, ",)");
                            lo = app.str_num_idx - 1;
                        }
                        if (app.scr_hensu[290] == 0 || app.scr_hensu[291] != views[0] || app.scr_hensu[292] != views[1]) {
                            v2_scr_cnt_set(app, 1);
                            // Each half view is half the screen width in 60-pixel tiles, rounded
                            // up, and the second view starts at x 140. For example, a 960-pixel
                            // width gives (16 + 1) / 2 = 8 columns per view.
                            v2_scr_data_set(app, 0, views[0], 0, 0, ((short)((screen_width + 59) / 60) + 1) / 2, (short)((screen_height + 59) / 60));
                            v2_scr_data_set(app, 1, views[1], 140, 0, ((short)((screen_width + 59) / 60) + 1) / 2, (short)((screen_height + 59) / 60));
                            char_view_change(app, views[0]);
                            char_view_change(app, views[1]);
                            app.scr_flg[KEY_DIR_SC_DN] = 0;
                            app.map_rewrite_flg = 1;
                        }
                    } else {
                        view = 0;
                        if (chk == '(') {
                            app.str_num_idx = lo + 2;
                            view = str_num_get(app, menustr, app.str_num_idx, ",)");
                            lo = app.str_num_idx - 1;
                        }
                        if (app.scr_hensu[290] != 0 || app.scr_hensu[291] != view) {
                            v2_scr_cnt_set(app, 0);
                            v2_scr_data_set(app, 0, view, 0, 0, (short)((screen_width + 59) / 60), (short)((screen_height + 59) / 60));
                            char_view_change(app, view);
                            app.map_rewrite_flg = 1;
                        }
                    }
                    break;
                // %e(a,b,c,d,slot) manages effect locks and makes the method return 1. With a =
                // 9999 it kills the effect locked in the 1-based slot and frees it. With another a
                // and slot > 0, it stores the current battle_efe_idx in that slot. It is one-shot
                // through tefe_set_flg.
                case 'e':
                    ret = 1;
                    chk = ms[lo];
                    if (chk == '(') {
                        app.str_num_idx = lo + 1;
                        j = str_num_get(app, menustr, app.str_num_idx, ",)");
                        pg = str_num_get(app, menustr, app.str_num_idx, ",)");
                        mp = str_num_get(app, menustr, app.str_num_idx, ",)");
                        mpx = str_num_get(app, menustr, app.str_num_idx, ",)");
                        mws = str_num_get(app, menustr, app.str_num_idx, ",)");
                        lo = app.str_num_idx - 1;
                        if (pg == -1) {
                            pg = app.scr_hensu[265];
                        }
                        if (mp == -1) {
                            mp = app.scr_hensu[266];
                        }
                        if (put_cnt >= 65534 && (app.tefe_set_flg & 1 << app.tefe_set_cnt) == 0) {
                            if (j == 9999) {
                                if (app.tefe_lock_tbl[mws - 1] >= 0) {
                                    efe_kill(app.tefe_lock_tbl[mws - 1]);
                                    shared_data.back_shake = 0;
                                    app.tefe_lock_tbl[mws - 1] = -1;
                                    app.tefe_lock_cnt--;
                                }
                            } else if (mws > 0) {
                                app.tefe_lock_tbl[mws - 1] = app.battle_efe_idx;
                                app.tefe_lock_cnt++;
                            }
                            app.tefe_set_flg |= 1 << (app.tefe_set_cnt & KEY_DIR_17);
                            app.tefe_set_cnt++;
                        }
                    }
                    break;
                // %t(...) queues a warp. The defaults are map 207 and the player's tile and
                // direction. The arguments are tokens: 0x<map>, X<tile>, Y<tile>, and a direction
                // letter R, U, L or D, which give 0-3.
                case 't':
                    app.str_num_idx = lo + 1;
                    map = 207;
                    tx = app.gchr_x[app.plyIdx] / 60;
                    ty = app.gchr_y[app.plyIdx] / 60;
                    ofsX = ofsY = 0;
                    muki = app.gchr_muki[app.plyIdx];
                    app.str_end_cod = '\0';
                    while (app.str_end_cod != ')') {
                        app.str_end_cod = ms[app.str_num_idx];
                        app.str_num_idx++;
                        switch (app.str_end_cod) {
                        // A token beginning 0x is read again from its '0' by str_num_get, and the
                        // result becomes the map.
                        case '0':
                            chk = ms[app.str_num_idx];
                            res = str_num_get(app, menustr, app.str_num_idx - 1, ",)");
                            if (chk == 'x') {
                                map = res;
                            }
                            break;
                        // A fractional tile adds a pixel offset of str_num_dec * 60 / str_num_car.
                        // With dec 5 and car 10, X3 gives 3 * 60 + 30 = 210.
                        case 'X':
                            tx = str_num_get(app, menustr, app.str_num_idx, ",)");
                            ofsX = app.str_num_dec * 60 / app.str_num_car;
                            break;
                        case 'Y':
                            ty = str_num_get(app, menustr, app.str_num_idx, ",)");
                            ofsY = app.str_num_dec * 60 / app.str_num_car;
                            break;
                        // Direction letters take no number, so the following separator is read by
                        // hand to keep the ')' check working.
                        case 'R':
                            muki = 0;
                            app.str_end_cod = ms[app.str_num_idx];
                            app.str_num_idx++;
                            break;
                        case 'U':
                            muki = 1;
                            app.str_end_cod = ms[app.str_num_idx];
                            app.str_num_idx++;
                            break;
                        case 'L':
                            muki = 2;
                            app.str_end_cod = ms[app.str_num_idx];
                            app.str_num_idx++;
                            break;
                        case 'D':
                            muki = 3;
                            app.str_end_cod = ms[app.str_num_idx];
                            app.str_num_idx++;
                            break;
                        }
                    }
                    lo = app.str_num_idx - 1;
                    // Only the first warp of a message is queued (mes_worp_flg), with worpFlg 2.
                    if (put_cnt >= 65534 && app.mes_worp_flg == 0) {
                        app.worpPosX = tx * 60 + ofsX;
                        app.worpPosY = ty * 60 + ofsY;
                        app.worpMuki = (sbyte)muki;
                        app.worpMap = map;
                        app.worpFlg = 2;
                        app.mes_worp_flg = 1;
                        // While scr_flg[KEY_DIR_ANA_ALL4] is 1, the target is replaced from
                        // map_escape_tbl row scr_hensu[260]. Columns 0-2 are the map (stored
                        // shifted left by 2), tile x and tile y. A non-negative column 3 becomes
                        // the new scr_hensu[260], which is also copied to 1114 when it is 1-9.
                        if (app.scr_flg[KEY_DIR_ANA_ALL4] == 1) {
                            // Map 9999 makes columns 1 and 2 a start and count in
                            // map_escape_ex_idx_tbl. The entry whose value + 1 equals
                            // scr_hensu[268] picks a row of map_escape_ex_tbl. If none matches,
                            // the warp goes to the player's own position on the current map.
                            if (map_escape_tbl[app.scr_hensu[260]][0] == 9999) {
                                k = map_escape_tbl[app.scr_hensu[260]][1];
                                for (kx = 0; kx < map_escape_tbl[app.scr_hensu[260]][2]; kx++) {
                                    if (map_escape_ex_idx_tbl[k + kx] + 1 == app.scr_hensu[268]) {
                                        break;
                                    }
                                }
                                if (kx < map_escape_tbl[app.scr_hensu[260]][2]) {
                                    app.worpMap = map_escape_ex_tbl[k + kx][0] << 2;
                                    app.worpPosX = map_escape_ex_tbl[k + kx][1] * 60;
                                    app.worpPosY = map_escape_ex_tbl[k + kx][2] * 60;
                                    if (map_escape_ex_tbl[k + kx][3] >= 0) {
                                        app.scr_hensu[260] = map_escape_ex_tbl[k + kx][3];
                                        if (app.scr_hensu[260] <= 9 && app.scr_hensu[260] != 0) {
                                            app.scr_hensu[1114] = app.scr_hensu[260];
                                        }
                                    }
                                } else {
                                    app.worpPosX = app.gchr_x[app.plyIdx];
                                    app.worpPosY = app.gchr_y[app.plyIdx];
                                    app.worpMuki = app.gchr_muki[app.plyIdx];
                                    app.worpMap = app.scr_hensu[299] << 2;
                                }
                            } else {
                                app.worpMap = map_escape_tbl[app.scr_hensu[260]][0] << 2;
                                app.worpPosX = map_escape_tbl[app.scr_hensu[260]][1] * 60;
                                app.worpPosY = map_escape_tbl[app.scr_hensu[260]][2] * 60;
                                if (map_escape_tbl[app.scr_hensu[260]][3] >= 0) {
                                    app.scr_hensu[260] = map_escape_tbl[app.scr_hensu[260]][3];
                                    if (app.scr_hensu[260] <= 9 && app.scr_hensu[260] != 0) {
                                        app.scr_hensu[1114] = app.scr_hensu[260];
                                    }
                                }
                            }
                            app.scr_flg[KEY_DIR_ANA_ALL4] = 2;
                        } else if (app.scr_flg[62] != 0) {
                            app.worpPosX = app.scr_hensu[265];
                            app.worpPosY = app.scr_hensu[266];
                            app.worpMuki = (sbyte)app.scr_hensu[267];
                            app.scr_flg[KEY_DIR_ANA_ALL4] = 3;
                        } else if (app.scr_flg[KEY_DIR_13] != 0) {
                            app.worpPosX = app.scr_hensu[265];
                            app.worpPosY = app.scr_hensu[266];
                            app.worpMuki = (sbyte)app.scr_hensu[267];
                            app.scr_flg[KEY_DIR_13] = 0;
                        }
                        // A queued warp also triggers the event number kept in scr_hensu[275],
                        // unless it is 9999.
                        if (app.scr_hensu[275] != 9999) {
                            flg_eve_sys_set(app, app.scr_hensu[275]);
                        }
                    }
                    break;
                // %m<target>(step)+(step)... builds a movement path for a character or the camera.
                // The steps are parsed into the wk_move_* work arrays, and on the execution pass
                // they are copied into the target's move slot.
                case 'm':
                    mcx = 0;
                    mms = new int[2];
                    aftEve = 0;
                    mo = 0;
                    mn = 0;
                    app.str_num_idx = lo;
                    lopFlg = actFlg = mz = 0;
                    target = str_num_get(app, menustr, app.str_num_idx, "(");
                    mq = true;
                    while (mq) {
                        if (mz == 0) {
                            // Targets 210-219 are battle positions mapped through
                            // btl_narabi_idx_get, and 220-223 use index target - 220. Both start
                            // from the battler's centre at speed 8.
                            if (target >= 210 && target <= 223) {
                                if (target < 220) {
                                    mcx = btl_narabi_idx_get(app, target - 210);
                                } else {
                                    mcx = target - 220;
                                }
                                app.wk_move_pos_x[mz] = app.btl_chr_cen_x[mcx];
                                app.wk_move_pos_y[mz] = app.btl_chr_cen_y[mcx];
                                app.wk_move_spd[mz] = 8;
                            } else if (target == 200 || target == 201) {
                                app.view_x = app.view_object_x = app.wk_move_pos_x[mz] = (short)app.v2_scr_x[0];
                                app.view_y = app.view_object_y = app.wk_move_pos_y[mz] = (short)app.v2_scr_y[0];
                                app.wk_move_spd[mz] = (short)(60 / cel_move_cnt);
                            } else {
                                app.wk_move_pos_x[mz] = app.gchr_x[target];
                                app.wk_move_pos_y[mz] = app.gchr_y[target];
                                app.wk_move_spd[mz] = app.gchr_bas_spd[target];
                            }
                        } else {
                            app.wk_move_pos_x[mz] = app.wk_move_pos_x[mz - 1];
                            app.wk_move_pos_y[mz] = app.wk_move_pos_y[mz - 1];
                            app.wk_move_spd[mz] = app.wk_move_spd[mz - 1];
                        }
                        // Direction 127 and the -1 values for pattern, alpha and blend mean that
                        // value was not given. Sound parameter 99 means no sound.
                        app.wk_move_muki[mz] = 127;
                        app.wk_move_ang[mz] = 0;
                        app.wk_move_wait[mz] = 0;
                        app.wk_move_jmp[mz] = 0;
                        app.wk_move_flg_set[mz] = app.wk_move_flg_clr[mz] = 0;
                        app.wk_move_pyon_cnt[mz] = 0;
                        app.wk_move_pyon_rot[mz] = 0;
                        app.wk_move_pyon_rot_frame[mz] = 0;
                        app.wk_move_draw_ofx[mz] = 0;
                        app.wk_move_draw_ofy[mz] = 0;
                        app.wk_move_ang_cnt[mz] = 0;
                        app.wk_move_pru_cnt[mz] = 0;
                        app.wk_move_efe_para[mz][0] = 0;
                        app.wk_move_snd_para[mz][0] = 99;
                        app.wk_move_alpha[mz] = -1;
                        app.wk_move_alpha_time[mz] = 0;
                        app.wk_move_blend_add[mz] = -1;
                        app.wk_move_blend_add_cnt[mz] = 0;
                        app.wk_move_blend_add_time[mz] = 0;
                        app.wk_move_pos_z[mz] = 0;
                        app.wk_move_zspd[mz] = 1;
                        for (ri = 0; ri < 1; ri++) {
                            app.wk_move_fset_para[mz][ri][0] = -1;
                            app.wk_move_hset_para[mz][ri][0] = -1;
                        }
                        for (ri = 0; ri < 2; ri++) {
                            mms[ri] = 0;
                        }
                        for (ri = 0; ri < 1; ri++) {
                            app.wk_move_cmd_para[mz][ri][0] = 0;
                        }
                        mn = 0;
                        app.wk_move_ptn_num[mz] = -1;
                        // After a PC step (mo set), the next step is a jump starting from 0,0. It
                        // also keeps the separator PC read, so if that separator was ')' the new
                        // step takes no commands of its own.
                        if (mo != 0) {
                            mo = 0;
                            app.wk_move_pos_x[mz] = 0;
                            app.wk_move_pos_y[mz] = 0;
                            app.wk_move_jmp[mz] = 1;
                        } else {
                            app.str_end_cod = '\0';
                        }
                        // Step commands are read one letter at a time until a ')' separator.
                        // Number readers leave str_end_cod at the separator, and letters without a
                        // number read it by hand.
                        while (app.str_end_cod != ')') {
                            chk = ms[app.str_num_idx];
                            app.str_num_idx++;
                            switch (chk) {
                            // V places the point beyond the visible area: VR at scr_x + width + n
                            // tiles, VL at scr_x - 60 - n tiles. VU and VD do the same with y and
                            // the visible height.
                            case 'V':
                                chk = ms[app.str_num_idx];
                                app.str_num_idx++;
                                j = str_num_get(app, menustr, app.str_num_idx, ",)");
                                switch (chk) {
                                case 'R':
                                    app.wk_move_pos_x[mz] = (short)(app.scr_x + app.scr_put_dot_size_x);
                                    app.wk_move_pos_x[mz] += (short)(j * 60);
                                    app.wk_move_pos_x[mz] += (short)(app.str_num_dec * 60 / app.str_num_car);
                                    break;
                                case 'U':
                                    app.wk_move_pos_y[mz] = (short)(app.scr_y - 60);
                                    app.wk_move_pos_y[mz] -= (short)(j * 60);
                                    app.wk_move_pos_y[mz] -= (short)(app.str_num_dec * 60 / app.str_num_car);
                                    break;
                                case 'L':
                                    app.wk_move_pos_x[mz] = (short)(app.scr_x - 60);
                                    app.wk_move_pos_x[mz] -= (short)(j * 60);
                                    app.wk_move_pos_x[mz] -= (short)(app.str_num_dec * 60 / app.str_num_car);
                                    break;
                                case 'D':
                                    app.wk_move_pos_y[mz] = (short)(app.scr_y + app.scr_put_dot_size_y);
                                    app.wk_move_pos_y[mz] += (short)(j * 60);
                                    app.wk_move_pos_y[mz] += (short)(app.str_num_dec * 60 / app.str_num_car);
                                    break;
                                }
                                break;
                            // G sets a facing angle: R 1, U 0, L 3, D 2, and GM variants 5, 4, 7,
                            // 6. A number after the letter becomes the angle count. Otherwise the
                            // separator is consumed here.
                            case 'G':
                                chk = ms[app.str_num_idx];
                                app.str_num_idx++;
                                switch (chk) {
                                case 'R':
                                    app.wk_move_ang[mz] = 1;
                                    break;
                                case 'U':
                                    app.wk_move_ang[mz] = 0;
                                    break;
                                case 'L':
                                    app.wk_move_ang[mz] = 3;
                                    break;
                                case 'D':
                                    app.wk_move_ang[mz] = 2;
                                    break;
                                case 'M':
                                    chk = ms[app.str_num_idx];
                                    app.str_num_idx++;
                                    switch (chk) {
                                    case 'R':
                                        app.wk_move_ang[mz] = 5;
                                        break;
                                    case 'U':
                                        app.wk_move_ang[mz] = 4;
                                        break;
                                    case 'L':
                                        app.wk_move_ang[mz] = 7;
                                        break;
                                    case 'D':
                                        app.wk_move_ang[mz] = 6;
                                        break;
                                    }
                                    break;
                                }
                                if (ms[app.str_num_idx] != ',' && ms[app.str_num_idx] != ')') {
                                    app.wk_move_ang_cnt[mz] = (sbyte)str_num_get(app, menustr, app.str_num_idx, ",)");
                                } else {
                                    app.str_end_cod = ms[app.str_num_idx];
                                    app.str_num_idx++;
                                }
                                break;
                            // X and Y take absolute tiles (times 60, plus any fraction) for field
                            // targets and raw pixels for battle targets. 255 means the player's
                            // coordinate, or for a battle target the battler's centre.
                            case 'X':
                                tx = str_num_get(app, menustr, app.str_num_idx, ",)");
                                if (target >= 210 && target <= 223) {
                                    if (tx != 255) {
                                        app.wk_move_pos_x[mz] = (short)tx;
                                    } else {
                                        app.wk_move_pos_x[mz] = app.btl_chr_cen_x[mcx];
                                    }
                                } else if (tx != 255) {
                                    app.wk_move_pos_x[mz] = (short)(tx * 60);
                                    app.wk_move_pos_x[mz] += (short)(app.str_num_dec * 60 / app.str_num_car);
                                } else {
                                    app.wk_move_pos_x[mz] = app.gchr_x[app.plyIdx];
                                }
                                break;
                            case 'Y':
                                ty = str_num_get(app, menustr, app.str_num_idx, ",)");
                                if (target >= 210 && target <= 223) {
                                    if (ty != 255) {
                                        app.wk_move_pos_y[mz] = (short)ty;
                                    } else {
                                        app.wk_move_pos_y[mz] = app.btl_chr_cen_y[mcx];
                                    }
                                } else if (ty != 255) {
                                    app.wk_move_pos_y[mz] = (short)(ty * 60);
                                    app.wk_move_pos_y[mz] += (short)(app.str_num_dec * 60 / app.str_num_car);
                                } else {
                                    app.wk_move_pos_y[mz] = app.gchr_y[app.plyIdx];
                                }
                                break;
                            // S sets the step speed and W the wait. Both are stored as they are
                            // read.
                            case 'S':
                                app.wk_move_spd[mz] = (short)str_num_get(app, menustr, app.str_num_idx, ",)");
                                break;
                            case 'W':
                                app.wk_move_wait[mz] = (short)str_num_get(app, menustr, app.str_num_idx, ",)");
                                break;
                            // R, U, L and D followed by a number move relative by that many tiles
                            // after the view_in_hosei_get correction. R2 with no correction adds
                            // 120 to x. Without a number they set the facing to 0-3 instead.
                            case 'R':
                                if (ms[app.str_num_idx] != ',' && ms[app.str_num_idx] != ')') {
                                    app.wk_move_pos_x[mz] += view_in_hosei_get(app, app.wk_move_pos_x[mz], 0);
                                    tx = str_num_get(app, menustr, app.str_num_idx, ",)");
                                    app.wk_move_pos_x[mz] += (short)(tx * 60);
                                    app.wk_move_pos_x[mz] += (short)(app.str_num_dec * 60 / app.str_num_car);
                                } else {
                                    app.wk_move_muki[mz] = 0;
                                    app.str_end_cod = ms[app.str_num_idx];
                                    app.str_num_idx++;
                                }
                                break;
                            case 'U':
                                if (ms[app.str_num_idx] != ',' && ms[app.str_num_idx] != ')') {
                                    app.wk_move_pos_y[mz] -= view_in_hosei_get(app, app.wk_move_pos_y[mz], 1);
                                    ty = str_num_get(app, menustr, app.str_num_idx, ",)");
                                    app.wk_move_pos_y[mz] -= (short)(ty * 60);
                                    app.wk_move_pos_y[mz] -= (short)(app.str_num_dec * 60 / app.str_num_car);
                                } else {
                                    app.wk_move_muki[mz] = 1;
                                    app.str_end_cod = ms[app.str_num_idx];
                                    app.str_num_idx++;
                                }
                                break;
                            case 'L':
                                if (ms[app.str_num_idx] != ',' && ms[app.str_num_idx] != ')') {
                                    app.wk_move_pos_x[mz] -= view_in_hosei_get(app, app.wk_move_pos_x[mz], 2);
                                    tx = str_num_get(app, menustr, app.str_num_idx, ",)");
                                    app.wk_move_pos_x[mz] -= (short)(tx * 60);
                                    app.wk_move_pos_x[mz] -= (short)(app.str_num_dec * 60 / app.str_num_car);
                                } else {
                                    app.wk_move_muki[mz] = 2;
                                    app.str_end_cod = ms[app.str_num_idx];
                                    app.str_num_idx++;
                                }
                                break;
                            case 'D':
                                if (ms[app.str_num_idx] != ',' && ms[app.str_num_idx] != ')') {
                                    app.wk_move_pos_y[mz] += view_in_hosei_get(app, app.wk_move_pos_y[mz], 3);
                                    ty = str_num_get(app, menustr, app.str_num_idx, ",)");
                                    app.wk_move_pos_y[mz] += (short)(ty * 60);
                                    app.wk_move_pos_y[mz] += (short)(app.str_num_dec * 60 / app.str_num_car);
                                } else {
                                    app.wk_move_muki[mz] = 3;
                                    app.str_end_cod = ms[app.str_num_idx];
                                    app.str_num_idx++;
                                }
                                break;
                            // F returns to the point and facing saved in scr_hensu 1111, 1112 and
                            // 316. J jumps in place. Both make the step a jump and set
                            // quick_save_flg to 2.
                            case 'F':
                            case 'J':
                                if (chk == 'F') {
                                    app.wk_move_pos_x[mz] = app.scr_hensu[1111];
                                    app.wk_move_pos_y[mz] = app.scr_hensu[1112];
                                    app.wk_move_muki[mz] = (sbyte)app.scr_hensu[316];
                                }
                                app.wk_move_jmp[mz] = 1;
                                app.str_end_cod = ms[app.str_num_idx];
                                app.str_num_idx++;
                                app.quick_save_flg = 2;
                                break;
                            // T, Q, C and H take 1 to add a bit to the step's set mask or any
                            // other value to add it to the clear mask. Their bits are
                            // SYS_KEY_BUTTON_ON, USER_KEY_BUTTON_MAX, KEY_DIR_18 and 1073741824.
                            case 'T':
                                tx = str_num_get(app, menustr, app.str_num_idx, ",)");
                                if (tx == 1) {
                                    app.wk_move_flg_set[mz] |= SYS_KEY_BUTTON_ON;
                                } else {
                                    app.wk_move_flg_clr[mz] |= SYS_KEY_BUTTON_ON;
                                }
                                break;
                            // P forms: PT<n> sets a pattern number. PC moves to the player unless
                            // followed by N, and starts a jump step next. PO jumps to the player.
                            // PR<n> sets pru_cnt. A bare P<n> sets the hop count.
                            case 'P':
                                sub = ms[app.str_num_idx];
                                if (sub == 'T') {
                                    app.str_num_idx++;
                                    app.wk_move_ptn_num[mz] = (short)str_num_get(app, menustr, app.str_num_idx, ",)");
                                } else if (sub == 'C') {
                                    mo = 1;
                                    if (ms[app.str_num_idx + 1] == 'N') {
                                        app.str_num_idx++;
                                    } else {
                                        app.wk_move_pos_x[mz] = app.gchr_x[app.plyIdx];
                                        app.wk_move_pos_y[mz] = app.gchr_y[app.plyIdx];
                                    }
                                    app.str_num_idx++;
                                    app.str_end_cod = ms[app.str_num_idx];
                                    app.str_num_idx++;
                                } else if (sub == 'O') {
                                    app.wk_move_pos_x[mz] = app.gchr_x[app.plyIdx];
                                    app.wk_move_pos_y[mz] = app.gchr_y[app.plyIdx];
                                    app.wk_move_jmp[mz] = 1;
                                    app.str_num_idx++;
                                    app.str_end_cod = ms[app.str_num_idx];
                                    app.str_num_idx++;
                                } else if (sub == 'R') {
                                    app.str_num_idx++;
                                    app.wk_move_pru_cnt[mz] = (sbyte)str_num_get(app, menustr, app.str_num_idx, ",)");
                                } else {
                                    app.wk_move_pyon_cnt[mz] = (sbyte)str_num_get(app, menustr, app.str_num_idx, ",)");
                                }
                                break;
                            case 'K':
                                app.wk_move_pyon_rot[mz] = (sbyte)str_num_get(app, menustr, app.str_num_idx, ",)");
                                break;
                            case 'k':
                                app.wk_move_pyon_rot_frame[mz] = (sbyte)str_num_get(app, menustr, app.str_num_idx, ",)");
                                break;
                            case 'Q':
                                tx = str_num_get(app, menustr, app.str_num_idx, ",)");
                                if (tx == 1) {
                                    app.wk_move_flg_set[mz] |= USER_KEY_BUTTON_MAX;
                                } else {
                                    app.wk_move_flg_clr[mz] |= USER_KEY_BUTTON_MAX;
                                }
                                break;
                            case 'C':
                                tx = str_num_get(app, menustr, app.str_num_idx, ",)");
                                if (tx == 1) {
                                    app.wk_move_flg_set[mz] |= KEY_DIR_18;
                                } else {
                                    app.wk_move_flg_clr[mz] |= KEY_DIR_18;
                                }
                                break;
                            // A forms: AL sets the alpha clamped to 0..100, AS the alpha time (not
                            // below 0), and AAN, AAC and AAS the blend amount (0..100), count and
                            // time.
                            case 'A':
                                sub = ms[app.str_num_idx];
                                if (sub == 'L') {
                                    app.str_num_idx++;
                                    tx = str_num_get(app, menustr, app.str_num_idx, ",)");
                                    if (tx > 100) {
                                        tx = 100;
                                    } else if (tx < 0) {
                                        tx = 0;
                                    }
                                    app.wk_move_alpha[mz] = (sbyte)tx;
                                } else if (sub == 'S') {
                                    app.str_num_idx++;
                                    tx = str_num_get(app, menustr, app.str_num_idx, ",)");
                                    if (tx < 0) {
                                        tx = 0;
                                    }
                                    app.wk_move_alpha_time[mz] = (sbyte)tx;
                                } else if (sub == 'A') {
                                    app.str_num_idx++;
                                    sub = ms[app.str_num_idx];
                                    if (sub == 'N') {
                                        app.str_num_idx++;
                                        tx = str_num_get(app, menustr, app.str_num_idx, ",)");
                                        if (tx > 100) {
                                            tx = 100;
                                        } else if (tx < 0) {
                                            tx = 0;
                                        }
                                        app.wk_move_blend_add[mz] = (sbyte)tx;
                                    } else if (sub == 'C') {
                                        app.str_num_idx++;
                                        tx = str_num_get(app, menustr, app.str_num_idx, ",)");
                                        if (tx < 0) {
                                            tx = 0;
                                        }
                                        app.wk_move_blend_add_cnt[mz] = (sbyte)tx;
                                    } else if (sub == 'S') {
                                        app.str_num_idx++;
                                        tx = str_num_get(app, menustr, app.str_num_idx, ",)");
                                        if (tx < 0) {
                                            tx = 0;
                                        }
                                        app.wk_move_blend_add_time[mz] = (sbyte)tx;
                                    }
                                }
                                break;
                            case 'H':
                                tx = str_num_get(app, menustr, app.str_num_idx, ",)");
                                if (tx == 1) {
                                    app.wk_move_flg_set[mz] |= 1073741824;
                                } else {
                                    app.wk_move_flg_clr[mz] |= 1073741824;
                                }
                                break;
                            // * forms: *E fills the effect parameters through
                            // scr_eve_move_para_set. *M stores a sound as number/100 and
                            // number%100. *D, *U and *F fill successive flag entries counted in
                            // mms[0], and *H variable entries counted in mms[1]. *V records
                            // command V and its value.
                            case '*':
                                chk = ms[app.str_num_idx];
                                app.str_num_idx++;
                                switch (chk) {
                                case 'E':
                                    scr_eve_move_para_set(app, menustr, ms, chk, mz, 0, 5);
                                    break;
                                case 'M':
                                    tx = str_num_get(app, menustr, app.str_num_idx, ",)");
                                    app.wk_move_snd_para[mz][0] = (sbyte)(tx / 100 & 255);
                                    app.wk_move_snd_para[mz][1] = (sbyte)(tx % 100 & 255);
                                    break;
                                case 'D':
                                case 'U':
                                    scr_eve_move_para_set(app, menustr, ms, chk, mz, mms[0], 1);
                                    mms[0] += 1;
                                    break;
                                case 'F':
                                    scr_eve_move_para_set(app, menustr, ms, chk, mz, mms[0], 2);
                                    mms[0] += 1;
                                    break;
                                case 'H':
                                    scr_eve_move_para_set(app, menustr, ms, chk, mz, mms[1], 2);
                                    mms[1]++;
                                    break;
                                case 'V':
                                    tx = str_num_get(app, menustr, app.str_num_idx, ",)");
                                    app.wk_move_cmd_para[mz][mn][0] = (short)chk;
                                    app.wk_move_cmd_para[mz][mn][1] = (short)tx;
                                    mn++;
                                    break;
                                }
                                break;
                            // O and o set the draw offsets, and z forms set the height (za) or
                            // height speed (zs) as fixed-point numbers shifted by KEY_DIR_SC_UP,
                            // with any fraction.
                            case 'O':
                                app.wk_move_draw_ofx[mz] = (sbyte)str_num_get(app, menustr, app.str_num_idx, ",)");
                                break;
                            case 'o':
                                app.wk_move_draw_ofy[mz] = (sbyte)str_num_get(app, menustr, app.str_num_idx, ",)");
                                break;
                            case 'z':
                                sub = ms[app.str_num_idx];
                                app.str_num_idx++;
                                if (sub == 'a') {
                                    app.wk_move_pos_z[mz] = str_num_get(app, menustr, app.str_num_idx, ",)") << KEY_DIR_SC_UP;
                                    app.wk_move_pos_z[mz] += (app.str_num_dec << KEY_DIR_SC_UP) / app.str_num_car;
                                } else if (sub == 's') {
                                    app.wk_move_zspd[mz] = str_num_get(app, menustr, app.str_num_idx, ",)") << KEY_DIR_SC_UP;
                                    app.wk_move_zspd[mz] += (app.str_num_dec << KEY_DIR_SC_UP) / app.str_num_car;
                                }
                                break;
                            }
                        }
                        // A field character that must move but has speed 0 gets KEY_DIR_SC_UP as
                        // its speed.
                        if (target < 180) {
                            if (app.wk_move_pos_x[mz] != app.gchr_x[target] || app.wk_move_pos_y[mz] != app.gchr_y[target]) {
                                if (app.wk_move_spd[mz] == 0) {
                                    app.wk_move_spd[mz] = KEY_DIR_SC_UP;
                                }
                            }
                        }
                        // mz now counts the finished steps. The loop below reads what follows the
                        // step: +( starts another step, +E or +A skip four characters and mark the
                        // move as an action (+E also records the target for move_aft_eve), and +L
                        // skips four and loops. Anything else or the end of the string ends the
                        // path.
                        mz++;
                        mq1 = true;
                        while (mq1) {
                            if (mo != 0) {
                                mq1 = false;
                            } else if (app.str_num_idx >= mx) {
                                mq = mq1 = false;
                            } else {
                                chk = ms[app.str_num_idx];
                                if (chk == '+') {
                                    chk = ms[app.str_num_idx + 1];
                                    switch (chk) {
                                    case '(':
                                        app.str_num_idx += 2;
                                        mq1 = false;
                                        break;
                                    case 'E':
                                    case 'A':
                                        if (chk == 'E') {
                                            aftEve = 1;
                                        }
                                        app.str_num_idx += 4;
                                        actFlg = 1;
                                        break;
                                    case 'L':
                                        app.str_num_idx += 4;
                                        lopFlg = 1;
                                        break;
                                    }
                                } else {
                                    mq = mq1 = false;
                                }
                            }
                        }
                    }
                    // This sets lo to str_num_idx - 1, so scanning resumes right after the path.
                    lo += app.str_num_idx - lo - 1;
                    // On the execution pass the path is stored in the target's move slot. If
                    // move_chr_make_idx_get returns a negative slot, nothing is stored. A field
                    // character's speed is saved to restore later, and a camera target sets the
                    // same view-lock flag that VLOCK toggles.
                    if (put_cnt >= 65534) {
                        res = move_chr_make_idx_get(app, target);
                        if (res >= 0) {
                            if (aftEve != 0) {
                                app.move_aft_eve = target;
                            }
                            app.move_act_flg |= actFlg;
                            app.move_lop_flg[res] = lopFlg;
                            if (lopFlg != 0) {
                                app.move_lop_chr = target;
                            }
                            app.move_wait_time[res] = 0;
                            app.move_pos_idx[res] = 0;
                            app.move_pos_cnt[res] = mz;
                            if (target < 180) {
                                app.move_chr_spd_mem[res] = app.gchr_spd[target];
                            } else if (target == 200 || target == 201) {
                                app.scr_flg[KEY_DIR_SC_DN] = 1;
                            }
                            // The work arrays are copied step by step into the slot, since the
                            // next %m reuses them.
                            for (kx = 0; kx < mz; kx++) {
                                app.move_pos_x[res][kx] = app.wk_move_pos_x[kx];
                                app.move_pos_y[res][kx] = app.wk_move_pos_y[kx];
                                app.move_spd[res][kx] = app.wk_move_spd[kx];
                                app.move_ang[res][kx] = app.wk_move_ang[kx];
                                app.move_ang_cnt[res][kx] = app.wk_move_ang_cnt[kx];
                                app.move_muki[res][kx] = app.wk_move_muki[kx];
                                app.move_wait[res][kx] = app.wk_move_wait[kx];
                                app.move_jmp[res][kx] = app.wk_move_jmp[kx];
                                app.move_flg_set[res][kx] = app.wk_move_flg_set[kx];
                                app.move_flg_clr[res][kx] = app.wk_move_flg_clr[kx];
                                app.move_pyon_cnt[res][kx] = app.wk_move_pyon_cnt[kx];
                                app.move_pyon_rot[res][kx] = app.wk_move_pyon_rot[kx];
                                app.move_pyon_rot_frame[res][kx] = app.wk_move_pyon_rot_frame[kx];
                                app.move_draw_ofx[res][kx] = app.wk_move_draw_ofx[kx];
                                app.move_draw_ofy[res][kx] = app.wk_move_draw_ofy[kx];
                                app.move_pru_cnt[res][kx] = app.wk_move_pru_cnt[kx];
                                app.move_ptn_num[res][kx] = app.wk_move_ptn_num[kx];
                                app.move_alpha[res][kx] = app.wk_move_alpha[kx];
                                app.move_alpha_time[res][kx] = app.wk_move_alpha_time[kx];
                                app.move_blend_add[res][kx] = app.wk_move_blend_add[kx];
                                app.move_blend_add_cnt[res][kx] = app.wk_move_blend_add_cnt[kx];
                                app.move_blend_add_time[res][kx] = app.wk_move_blend_add_time[kx];
                                app.move_pos_z[res][kx] = app.wk_move_pos_z[kx];
                                app.move_zspd[res][kx] = app.wk_move_zspd[kx];
                                for (si = 0; si < 7; si++) {
                                    app.move_efe_para[res][kx][si] = app.wk_move_efe_para[kx][si];
                                }
                                for (si = 0; si < 2; si++) {
                                    app.move_snd_para[res][kx][si] = app.wk_move_snd_para[kx][si];
                                }
                                for (ti = 0; ti < 1; ti++) {
                                    for (si = 0; si < 2; si++) {
                                        app.move_fset_para[res][kx][ti][si] = app.wk_move_fset_para[kx][ti][si];
                                    }
                                    for (si = 0; si < 2; si++) {
                                        app.move_hset_para[res][kx][ti][si] = app.wk_move_hset_para[kx][ti][si];
                                    }
                                }
                                for (ti = 0; ti < 1; ti++) {
                                    for (si = 0; si < 2; si++) {
                                        app.move_cmd_para[res][kx][ti][si] = app.wk_move_cmd_para[kx][ti][si];
                                    }
                                }
                            }
                        }
                    }
                    break;
                // %y(n) passes n to hen_gold_add once per message.
                case 'y':
                    chk = ms[lo];
                    if (chk == '(') {
                        app.str_num_idx = lo + 1;
                        pg = str_num_get(app, menustr, app.str_num_idx, ",)");
                        lo = app.str_num_idx - 1;
                        if (put_cnt >= 65534 && app.mes_gold_flg == 0) {
                            hen_gold_add(app, pg);
                            app.mes_gold_flg = 1;
                        }
                    }
                    break;
                // %T(...) reads seven numbers into a free row of the top-message table and makes
                // the method return 1. Column 2 holds the row's own index, and columns 6 and 7
                // both get the last number. Adding a row also resets the key timers to 0 and 200.
                case 'T':
                    ret = 1;
                    chk = ms[lo];
                    if (chk == '(') {
                        app.str_num_idx = lo + 1;
                        j = str_num_get(app, menustr, app.str_num_idx, ",)");
                        pg = str_num_get(app, menustr, app.str_num_idx, ",)");
                        mp = str_num_get(app, menustr, app.str_num_idx, ",)");
                        mpx = str_num_get(app, menustr, app.str_num_idx, ",)");
                        mws = str_num_get(app, menustr, app.str_num_idx, ",)");
                        mm = str_num_get(app, menustr, app.str_num_idx, ",)");
                        msx = str_num_get(app, menustr, app.str_num_idx, ",)");
                        lo = app.str_num_idx - 1;
                        if (put_cnt >= 65534 && (app.top_msg_set_flg & 1 << app.top_msg_set_cnt) == 0) {
                            res = get_top_msg_idx(app);
                            if (res >= 0) {
                                app.top_msg_tbl[res][0] = (short)j;
                                app.top_msg_tbl[res][1] = (short)pg;
                                app.top_msg_tbl[res][2] = (short)res;
                                app.top_msg_tbl[res][3] = (short)mpx;
                                app.top_msg_tbl[res][4] = (short)mws;
                                app.top_msg_tbl[res][5] = (short)mm;
                                app.top_msg_tbl[res][6] = app.top_msg_tbl[res][7] = (short)msx;
                                app.top_msg_tbl_cnt++;
                                app.top_msg_set_flg |= 1 << (app.top_msg_set_cnt & KEY_DIR_17);
                                app.top_msg_set_cnt++;
                                app.key_zero_cnt_time = 0;
                                app.not_key_zero_cnt_time = 200;
                            }
                        }
                    }
                    break;
                // %d sets the game phase to 5 in every pass.
                case 'd':
                    app.gamPha = 5;
                    break;
                // %O(n) switches the font to n in drawing passes only.
                case 'O':
                    chk = ms[lo];
                    if (chk == '(') {
                        app.str_num_idx = lo + 1;
                        pg = str_num_get(app, menustr, app.str_num_idx, ",)");
                        if (put_cnt != 65534) {
                            setFont(0, pg);
                        }
                        lo = app.str_num_idx - 1;
                    }
                    break;
                // %p(x,y) stores a user message position and, on the execution pass, moves the
                // drawing point to (x, 480 + screen_ofy + y).
                case 'p':
                    chk = ms[lo];
                    if (chk == '(') {
                        app.str_num_idx = lo + 1;
                        pg = str_num_get(app, menustr, app.str_num_idx, ",)");
                        j = str_num_get(app, menustr, app.str_num_idx, ",)");
                        if (put_cnt >= 65534) {
                            app.scr_msg_user_x = pg;
                            app.scr_msg_user_y = j;
                            x = 0 + pg;
                            y = 480 + screen_ofy + j;
                        }
                        lo = app.str_num_idx - 1;
                    }
                    break;
                // %o(n) requests voice n once per message.
                case 'o':
                    chk = ms[lo];
                    if (chk == '(') {
                        app.str_num_idx = lo + 1;
                        pg = str_num_get(app, menustr, app.str_num_idx, ",)");
                        if (put_cnt >= 65534 && app.scr_voice_req_flg == 0) {
                            voice_req_trans("evoi", pg);
                            app.scr_voice_req_flg = 1;
                        }
                        lo = app.str_num_idx - 1;
                    }
                    break;
                }
                break;
            // Plain characters join the pending text, and only they count toward put_cnt.
            default:
                sb.Append(str);
                sb.Append(c);
                str = sb.ToString();
                sb.Length = 0;
                cnt++;
                break;
            }
            // The draw-at-once state and reveal mode draw each character as soon as it is added.
            // Centred text keeps accumulating so it is drawn as one piece at a flush, a newline or
            // the end.
            if ((put_flg > 0 && center == 0) || (put_cnt < 65534 && center == 0)) {
                if (put_cnt != 65534 && str.Length > 0) {
                    // A character is drawn if it is within the reveal count, and the scan stops at
                    // exactly put_cnt. With put_cnt 0, the first character gives cnt 1, so it is
                    // discarded and the scan stops.
                    if (put_cnt == 65535 || cnt <= put_cnt) {
                        code_string_draw(app, str, x, y + mh, col, center, style);
                        x += get_str_width(str);
                        str = string.Empty;
                        if (put_cnt != 65535 && cnt == put_cnt) {
                            break;
                        }
                    } else if (cnt > put_cnt) {
                        str = string.Empty;
                        break;
                    }
                }
            }
        }
        // Draws any text still pending, usually a centred piece, except on the 65534 pass.
        if (put_cnt != 65534 && str.Length > 0) {
            code_string_draw(app, str, x, y + mh, col, center, style);
        }
        if (ret != 0) {
            return ret;
        }
        // A break skips the loop's lo++. Stopping at the reveal count on the last printable
        // character therefore leaves lo at mx - 1 and returns 0, not -1.
        if (lo >= mx) {
            return -1;
        }
        return 0;
    }
}
