public partial class gameSystem
{
    // 背景用ワーク
    void scr_map_write( GameLib app ) {
        if( app.map_size_x == 0 ) {
            return;
        }
        //マップの書き換えフラグが立っている時と、画面がシェイクしている時に表示する。
        if( app.map_rewrite_flg != 0 || ( app.cptDrw & 1 ) != 0 || app.scr_flg[KEY_DIR_MAX] != 0 )
        {
            int ofx, ofy;
            // The stored scroll position is clamped before drawing, so scr_x ends in the range
            // scr_min_x to scr_max_x - scr_put_dot_size_x and the window stays inside the scroll
            // area. For example, with min 0, max 1200 and a 480-pixel view, scr_x ends between 0
            // and 720. The result is written back to app.scr_x, so later frames see the clamped
            // value. If the area is narrower than the view, the lower bound wins because it is
            // checked first.
            int layofx = (app.map_put_size_x - app.scr_put_size_x) * app.map_cel_size >> 1;
            int layofy = (app.map_put_size_y - app.scr_put_size_y) * app.map_cel_size >> 1;
            __setColor( app, 0 );
            if( app.scr_x < app.scr_min_x ) {
                app.scr_x = app.scr_min_x;
            }
            else if( app.scr_x > app.scr_max_x - app.scr_put_dot_size_x ) {
                app.scr_x = app.scr_max_x - app.scr_put_dot_size_x;
            }
            // Same clamp for the vertical axis, using scr_min_y, scr_max_y and the view's dot
            // height.
            if( app.scr_y < app.scr_min_y ) {
                app.scr_y = app.scr_min_y;
            }
            else if( app.scr_y > app.scr_max_y - app.scr_put_dot_size_y ) {
                app.scr_y = app.scr_max_y - app.scr_put_dot_size_y;
            }
            ofx = ofy = 0;
            // While effect 7 is running with more than one tick left, the shake offset cycles
            // through six entries of shake_pos_tbl, indexed by elapsed ticks (efe_draw_st_time -
            // efe_draw_time) % 6. For example, start 30 and remaining 22 give index 2. The whole
            // 960x640 area is filled with colour 0 first, so moving the map by the offset leaves
            // no old pixels at the edges.
            if( app.efe_draw_flg == 7 && app.efe_draw_time > 1 ) {
                int idx = (app.efe_draw_st_time - app.efe_draw_time) % 6;
                ofx = shake_pos_tbl[idx][0];
                ofy = shake_pos_tbl[idx][1];
                __setColor( app, 0 );
                _fillRect( 0, 0, 480 * 2, 320 * 2 );
            }
            else if( shared_data.back_shake != 0 ) {
                // Without that effect, the shared back_shake flag shakes the background using the
                // system timer. The index sysTim % 6 steps through the same six offsets every
                // frame.
                int idx = app.sysTim % 6;
                ofx = shake_pos_tbl[idx][0];
                ofy = shake_pos_tbl[idx][1];
                __setColor( app, 0 );
                _fillRect( 0, 0, 480 * 2, 320 * 2 );
            }
            // Scroll pixels become starting cell indexes by integer division. For example, scr_x
            // 130 with 32-pixel cells starts at column 4. map_write handles the 2-pixel remainder
            // through scr_x % map_cel_size.
            map_write( app, app.map_rewrite_flg, app.scr_x / app.map_cel_size, app.scr_y / app.map_cel_size,
                        app.scr_put_size_x, app.scr_put_size_y, ofx, ofy );
        }
    }

    // マップ描画
    void map_write( GameLib app, int mode, int sx, int sy, int sizex, int sizey, int ofx, int ofy ) {
        int x, y, i, ofs1, ofs4, num, py, yw, cpt_w, p, q;
        int[] ptn_c = new int[3];

        // Four image numbers are used for cells whose low byte is 0xff. The entry is chosen by
        // map_png_tbl[scr_hensu[299]][0] - 1, so that table value must be 1 to 4 whenever
        // scr_hensu[299] is positive.
        int[] ofs5 = new int[]{236, 240, 114, 92
};
        int ofs5_c;
        if( app.map_size_x == 0 ) {
            return;
        }
        // ofs5_c stays -1 when scr_hensu[299] is 0, and that -1 is what empty cells are drawn with
        // in that case.
        ofs5_c = -1;
        if( app.scr_hensu[299] > 0 ) {
            ofs5_c = ofs5[map_png_tbl[app.scr_hensu[299]][0] - 1];
        }
        // One extra column (and row, below) is drawn unless the view already touches the map's
        // right (bottom) end. A scroll remainder leaves part of one more cell visible; at the last
        // position, skipping the extra cell keeps the loop inside map_data.
        if( sx < app.map_size_x - app.scr_put_size_x ) {
            sizex++;
        }
        if( sy < app.map_size_y - app.scr_put_size_y ) {
            sizey++;
        }
        // ofs4 is the screen x of the first column. It is the view origin, minus the sub-cell
        // scroll remainder, plus the write offset and the centring offset from v2_scr_stop_set,
        // minus the global screen offset. For example, scr_ofs_x 0, scr_x 130 and 32-pixel cells
        // give -2 before the other offsets.
        ofs4 = app.scr_ofs_x - app.scr_x % app.map_cel_size + app.map_write_ofx + app.map_stop_err_ofx - screen_ofx;
        py = app.scr_ofs_y - app.scr_y % app.map_cel_size + app.map_write_ofy - screen_ofy;
        // ofs1 keeps the top y so that each column restarts py from the same row position.
        ofs1 = py;
        __setColor( app, 0 );
        // i takes bits 4 and 5 of the system timer, so it runs 0..3 and changes every 16 ticks. It
        // selects the animation offset for the tile range handled below.
        i = ( app.sysTim >> 4 ) & 3;
        cpt_w = ( ( app.sysTim >> 3 ) & 2 ) >> 1;
        yw = ( app.sysTim / 3 ) & 1;
        int m_png = map_png_tbl[app.scr_hensu[299]][0];
        // Map tiles come from the image stored in all_img[KEY_DIR_28] with bit 15 masked off. The
        // font-set call passes the same number with 0x8000 added back.
        shared_data.map_write_texture = shared_data.all_img[KEY_DIR_28] & 0x7fff;
        spr_req_font_set( shared_data.map_write_texture | 0x8000 );
        // The 0.5 texture position offset applies only while tiles are queued. It is reset to 0
        // after tex_req_end, so these calls must stay paired.
        set_tex_pofs( 0.5f );
        tex_req_start( shared_data.map_write_texture );
        // The tile loop and drawAtPointMapBuff_Write_id_end run only when the batch init succeeds.
        // tex_req_end and the reset still run either way.
        if( drawAtPointMapBuff_Write_id_init() ) {
            // The walk is column by column: x is the outer loop and y the inner, with py reset to
            // the top row for each column.
            for( x = sx; x < sx + sizex; x++ ) {
                py = ofs1;
                for( y = sy; y < sy + sizey; y++ ) {
                    // Only the low byte of a map cell is a tile number. 0xff marks a cell that is
                    // drawn with ofs5_c instead.
                    num = app.map_data[x][y] & 0xff;
                    if( num < 0xff ) {
                        if( app.scr_hensu[299] == 0 ) {
                            // With scr_hensu[299] at 0, tiles numbered KEY_DIR_23 through
                            // KEY_DIR_SHARP are shifted by map_sea_ofs_tbl[0][i]. This swaps their
                            // image as i steps every 16 ticks; all other tiles are drawn as
                            // stored.
                            if( num >= KEY_DIR_23 && num <= KEY_DIR_SHARP ) {
                                id_drawImageNum( app, num + map_sea_ofs_tbl[0][i], ofs4 + ofx, py + ofy );
                            }
                            else {
                                id_drawImageNum( app, num, ofs4 + ofx, py + ofy );
                            }
                        }
                        else if( ptn_c[0] != -1 ) {
                            p = 0;
                            q = 0;
                            if( q == 0 ) {
                                id_drawImageNum( app, num, ofs4 + ofx, py + ofy );
                            }
                        }
                        else {
                            id_drawImageNum( app, num, ofs4 + ofx, py + ofy );
                        }
                    }
                    else {
                        id_drawImageNum( app, ofs5_c, ofs4 + ofx, py + ofy );
                    }
                    // The cell size is cast to short before being added, so only its low 16 bits
                    // step the row position.
                    py += (short)app.map_cel_size;
                }
                ofs4 += (short)app.map_cel_size;
            }
            drawAtPointMapBuff_Write_id_end();
        }
        tex_req_end();
        set_tex_pofs( 0 );
        // Everything queued from request 0 to spr_req_cnt, including these tiles, is sorted and
        // sent during this call.
        SprReqSort( 0, shared_data.spr_req_cnt );
        SprReqTrans( 0, shared_data.spr_req_cnt, 0 );
    }

    /// <summary>
    /// Draws the extra layer stored in map_ex_data over the same cell grid, with the same scroll
    /// maths and shake offsets as map_write, using image all_img[29]. It does no batch init, sort
    /// or transfer of its own.
    /// </summary>
    void map_write_ex( GameLib app ) {
        int sx, sy, ex, ey, x, y, ofs1, ofs2, ofs4, py;
        int sx_m = (int)( app.scr_x / app.map_cel_size );
        int sy_m = (int)( app.scr_y / app.map_cel_size );
        int size_x = (int)app.scr_put_size_x;
        int size_y = (int)app.scr_put_size_y;
        int idx;
        int p, q, tex;
        int ofx, ofy;

        ofx = 0;
        ofy = 0;
        // The shake offset is taken exactly as in scr_map_write, but the screen is not cleared
        // here.
        if( app.efe_draw_flg == 7 && app.efe_draw_time > 1 ) {
            idx = ( app.efe_draw_st_time - app.efe_draw_time ) % 6;
            ofx = shake_pos_tbl[idx][0];
            ofy = shake_pos_tbl[idx][1];
        }
        else if( shared_data.back_shake != 0 ) {
            idx = app.sysTim % 6;
            ofx = shake_pos_tbl[idx][0];
            ofy = shake_pos_tbl[idx][1];
        }
        if( app.map_size_x == 0 ) {
            return;
        }
        // The extra column and row rule matches map_write, so both layers cover the same cells.
        if( sx_m < app.map_size_x - app.scr_put_size_x ) {
            size_x++;
        }
        if( sy_m < app.map_size_y - app.scr_put_size_y ) {
            size_y++;
        }

        sx = (int)sx_m;
        sy = (int)sy_m;
        ex = sx + size_x;
        ey = sy + size_y;
        // Same first-column x and top-row y as map_write. ofs2 keeps the top row for each new
        // column.
        ofs4 = (int)( app.scr_ofs_x - app.scr_x % app.map_cel_size + app.map_write_ofx + app.map_stop_err_ofx - screen_ofx );
        ofs1 = (int)( app.scr_ofs_y - app.scr_y % app.map_cel_size + app.map_write_ofy - screen_ofy );
        ofs2 = ofs1;

        int ofs, mw;
        // san, the low 16 bits of all_ptn[4654], is the default column width used for the
        // right-edge check below.
        int san = app.all_ptn[4654] & 0xFFFF;
        int ana = app.all_ptn[4655] & 0xFFFF;
        shared_data.map_write_texture = shared_data.all_img[29] & 0x7fff;
        spr_req_font_set( shared_data.map_write_texture | 0x8000 );
        set_tex_pofs( 0.5f );
        tex_req_start( shared_data.map_write_texture );
        for( q = sx; q < ex; q++ ) {
            py = (int)ofs2;

            //マップの右端に行って……
            //オーバーした値を暫定的に保存。
            int write_size = san;
            // When a column starting at ofs4 would reach past the view's right edge, write_size
            // becomes the pixels left in the view. For example, with a 480 view, a column starting
            // 470 pixels in and san 32 give write_size 10.
            if( ( (int)ofs4 - app.scr_ofs_x + san ) > app.scr_put_dot_size_x ) {
                write_size = app.scr_put_dot_size_x - ( (int)ofs4 - app.scr_ofs_x );
            }

            for( p = sy; p < ey; p++ ) {
                // A low byte of 0xff means no tile. Otherwise the low 6 bits (0..63) select
                // pattern 1163 + n, whose source rectangle is four consecutive all_ptn entries
                // from mw * 4. Only patterns whose all_idx is below 59 are drawn.
                if( ( app.map_ex_data[q][p] & 0xff ) != 0xff ) {
                    mw = 1163 + ( app.map_ex_data[q][p] & 0x3f );
                    ofs = mw * 4;
                    if( app.all_idx[mw] < 59 ) {
                        drawAtPointMapBuff_Write( shared_data.map_write_texture, (int)ofs4 + ofx, (int)py + ofy, app.all_ptn[ofs + 0] & 0xFFFF, app.all_ptn[ofs + 1] & 0xFFFF, app.all_ptn[ofs + 2] & 0xFFFF, app.all_ptn[ofs + 3] & 0xFFFF, 1 );
                    }
                }
                py += (short)app.map_cel_size;
            }
            ofs4 += (short)app.map_cel_size;
        }

        tex_req_end();
        set_tex_pofs( 0 );
    }

    /// <summary>
    /// Each split view is drawn from the highest index down to 0. For each view, its settings are
    /// pushed into the active scroll fields, and the width is narrowed when a scroll stop applies.
    /// Then it scrolls, draws map pass 0, characters, map pass 1 and speech balloons, restores the
    /// width and pops the state back. Mini maps and the split divider come after all views.
    /// </summary>
    void v2_ctrl_draw( GameLib app ) {
        int i;

        for( i = app.scr_hensu[290]; i >= 0; i-- ) {
            app.v2_scr_idx = (short)i;
            // scr_hensu[291 + i] holds the character that view i follows, as set by
            // v2_scr_data_set.
            app.v2_scr_chr = app.scr_hensu[291 + i];
            gctrl_v2_scr_push( app, (int)i );
            int map_size;
            int x;
            // map_size keeps the normal view width in cells, so it can be restored once the
            // narrowed width from v2_scr_stop_set has been used for this view.
            map_size = (int)app.map_put_size_x;
            if( app.map_stop_err_flg != 0 ) {
                app.map_put_size_x = app.map_stop_err_sizex;
                app.scr_put_size_x = app.map_stop_err_sizex;
                app.scr_put_dot_size_x = app.map_stop_err_sizex * app.map_cel_size;
            }
            x = (int)app.scr_x;
            // With a rewrite pending, tobi flag 0 scrolls the map toward the followed character.
            // Flag 2 skips scrolling for this frame and clears itself, so the next rewrite scrolls
            // normally. Other values do neither.
            if( app.map_rewrite_flg != 0 ) {
                if( app.scr_tobi_flg == 0 ) {
                    gctrl_scroll_map( app, app.gchr_x[app.v2_scr_chr], app.gchr_y[app.v2_scr_chr], 0, 0,
                                screen_width, screen_height, 0 );
                }
                else if( app.scr_tobi_flg == 0x2 ) {
                    app.scr_tobi_flg = 0;
                }
            }
            // The map is drawn in two passes around the characters, so whatever pass 1 draws
            // covers them. Speech balloons go last, above both.
            gctrl_scr_map_write( app, app.v2_scr_ofs_x[i], app.v2_scr_ofs_y[i], 0 );
            char_disp( app );
            gctrl_scr_map_write( app, app.v2_scr_ofs_x[i], app.v2_scr_ofs_y[i], 1 );
            fukidasi_draw( app );
            // 背景が動いていない時はマップデータを上書きする
            if( app.scr_hensu[299] > 0 && app.scr_stop_cnt > 0 ) {
                int mx, my;
                __setColor( app, 0 );
                // At the right end of the scroll area, everything from the map's right edge to x
                // 960 is filled with colour 0. For example, offsets 0, scr_x 720 with 32-pixel
                // cells and a 480 view give mx = 0 - 16 + 480 = 464, plus the write offsets.
                if( app.scr_x + app.scr_put_dot_size_x >= app.scr_max_x ) {
                    mx = (int)( app.scr_ofs_x - app.scr_x % app.map_cel_size + app.map_write_ofx + app.map_stop_err_ofx + app.scr_put_dot_size_x );
                    my = (int)( app.scr_ofs_y - app.scr_y % app.map_cel_size + app.map_write_ofy );
                    _fillRect( mx, my, 480 * 2 - mx, 320 * 2 );
                }
                // At the left end, the strip from x 0 to where the map starts is filled, 240
                // pixels high, but only when the map starts right of 0.
                if( app.scr_x <= app.scr_min_x ) {
                    mx = (int)( app.scr_ofs_x - app.scr_x % app.map_cel_size + app.map_write_ofx + app.map_stop_err_ofx );
                    my = (int)( app.scr_ofs_y - app.scr_y % app.map_cel_size + app.map_write_ofy );
                    if( mx > 0 ) {
                        _fillRect( 0, my, mx, 240 );
                    }
                }
            }
            if( app.map_stop_err_flg == 1 ) {
                __setColor( app, 0 );
            }
            else if( app.map_stop_err_flg == 2 ) {
                __setColor( app, 0 );
            }
            // The three width fields are restored from map_size, with the dot width recomputed as
            // cells times cell size, so the narrowing does not carry over into the next view or
            // frame.
            if( app.map_stop_err_flg != 0 ) {
                app.map_put_size_x = (short)map_size;
                app.scr_put_size_x = map_size;
                app.scr_put_dot_size_x = map_size * app.map_cel_size;
            }
            // Popping copies the active fields back into slot i, keeping changes made while
            // drawing, such as the clamped scroll position.
            gctrl_v2_scr_pop( app, i );
        }
        // Mini maps are skipped while scr_flg[KEY_DIR_MAX] is set during phase KEY_DIR_SC_DN.
        // Otherwise they need an unlocked screen with no message wait, or scr_hensu[3] equal to
        // one of the four listed values.
        if( app.scr_flg[KEY_DIR_MAX] == 0 || ( app.gamPha != KEY_DIR_SC_DN ) ) {
            if( ( !Scr_lock_chk( app ) && app.scr_msg_wait == 0 ) ||
                ( app.scr_hensu[3] == KEY_DIR_25 || app.scr_hensu[3] == KEY_DIR_26 || app.scr_hensu[3] == KEY_DIR_12 || app.scr_hensu[3] == KEY_DIR_13 )
            ) {
                if( app.scr_hensu[290] > 0 ) { //分割している時
                    for( i = app.scr_hensu[290]; i >= 0; i-- ) {
                        app.v2_scr_idx = (short)i;
                        app.v2_scr_chr = app.scr_hensu[291 + i];
                        v2_scr_push( app, (int)i );
                        // In split mode, only the view following the player character gets a mini
                        // map, drawn with that view's settings pushed.
                        if( app.v2_scr_chr == app.plyIdx ) {
                            mini_map_draw( app );
                        }
                        v2_scr_pop( app, (int)i );
                    }
                }
                else {      // 全画面の時
                    //ミニ。
                    mini_map_draw( app );
                }
            }
        }
        // In split mode, a 2-pixel strip in colour 0xFFFFFF straddles the left edge of view 1, as
        // tall as view 1's dot height.
        if( app.scr_hensu[290] != 0 ) {
            __setColor( app, 0xFFFFFF );
            _fillRect( app.v2_scr_ofs_x[1] - 1, app.v2_scr_ofs_y[1], 2, (int)app.v2_scr_put_dot_size_y[1] );
        }
    }

    void v2_scr_cnt_set( GameLib app, int cnt ) {
        // Only bit 0 of cnt is kept, so the highest view index is 0 or 1. For example, cnt 2
        // stores 0 and cnt 3 stores 1.
        app.scr_hensu[290] = (short)( (int)cnt & 1 );
    }


    /// <summary>
    /// Loads view slot idx into the active scr_ and mini_scr_ fields that the drawing and scrolling
    /// code reads. It must be matched by v2_scr_pop with the same idx, or changes land in the wrong
    /// slot.
    /// </summary>
    void v2_scr_push( GameLib app, int idx ) {
        app.scr_x = app.v2_scr_x[idx];
        app.scr_y = app.v2_scr_y[idx];
        app.scr_min_x = app.v2_scr_min_x[idx];
        app.scr_min_y = app.v2_scr_min_y[idx];
        app.scr_max_x = app.v2_scr_max_x[idx];
        app.scr_max_y = app.v2_scr_max_y[idx];
        app.scr_put_size_x = app.v2_scr_put_size_x[idx];
        app.scr_put_size_y = app.v2_scr_put_size_y[idx];
        app.scr_put_dot_size_x = app.v2_scr_put_dot_size_x[idx];
        app.scr_put_dot_size_y = app.v2_scr_put_dot_size_y[idx];
        app.scr_ofs_x = app.v2_scr_ofs_x[idx];
        app.scr_ofs_y = app.v2_scr_ofs_y[idx];
        app.mini_scr_x = app.v2_mini_scr_x[idx];
        app.mini_scr_y = app.v2_mini_scr_y[idx];
        app.mini_scr_put_size_x = app.v2_mini_scr_put_size_x[idx];
        app.mini_scr_put_size_y = app.v2_mini_scr_put_size_y[idx];
        app.mini_scr_put_dot_size_x = app.v2_mini_scr_put_dot_size_x[idx];
        app.mini_scr_put_dot_size_y = app.v2_mini_scr_put_dot_size_y[idx];
    }

    /// <summary>
    /// Writes the active scroll and mini-map fields back into slot idx, the reverse of v2_scr_push.
    /// </summary>
    void v2_scr_pop( GameLib app, int idx ) {
        app.v2_scr_x[idx] = app.scr_x;
        app.v2_scr_y[idx] = app.scr_y;
        app.v2_scr_min_x[idx] = app.scr_min_x;
        app.v2_scr_min_y[idx] = app.scr_min_y;
        app.v2_scr_max_x[idx] = app.scr_max_x;
        app.v2_scr_max_y[idx] = app.scr_max_y;
        app.v2_scr_put_size_x[idx] = app.scr_put_size_x;
        app.v2_scr_put_size_y[idx] = app.scr_put_size_y;
        app.v2_scr_put_dot_size_x[idx] = app.scr_put_dot_size_x;
        app.v2_scr_put_dot_size_y[idx] = app.scr_put_dot_size_y;
        app.v2_scr_ofs_x[idx] = app.scr_ofs_x;
        app.v2_scr_ofs_y[idx] = app.scr_ofs_y;
        app.v2_mini_scr_x[idx] = app.mini_scr_x;
        app.v2_mini_scr_y[idx] = app.mini_scr_y;
        app.v2_mini_scr_put_size_x[idx] = app.mini_scr_put_size_x;
        app.v2_mini_scr_put_size_y[idx] = app.mini_scr_put_size_y;
        app.v2_mini_scr_put_dot_size_x[idx] = app.mini_scr_put_dot_size_x;
        app.v2_mini_scr_put_dot_size_y[idx] = app.mini_scr_put_dot_size_y;
    }

    void v2_scr_stop_set( GameLib app, int idx, int min_x, int min_y, int max_x, int max_y ) {
        // The stop flag and centring offset are shared by all views, not kept per slot, so each
        // call resets them before the check.
        app.map_stop_err_flg = 0;
        app.map_stop_err_ofx = 0;
        // All four limits at 0 means no narrowing: the flags stay cleared and only the zero limits
        // are stored.
        if( min_x != 0 || max_x != 0 || min_y != 0 || max_y != 0 ) {
            // When the limit width is below the view width in pixels, the view is narrowed and
            // centred. map_stop_err_sizex is screen_width / 60 rounded up, so 480 gives 8. The
            // offset is half the gap: a 480-pixel view with a 320-pixel range gives 80. A non-zero
            // min_x turns flag 2 into 1.
            if( ( max_x - min_x ) < ( app.map_put_size_x * app.map_cel_size ) ) {
                app.map_stop_err_flg = 2;
                app.map_stop_err_sizex = (short)( ( screen_width + 59 ) / 60 );
                app.map_stop_err_ofx = (short)( ( app.map_put_size_x * app.map_cel_size - ( max_x - min_x ) ) / 2 );
                if( min_x != 0 ) {
                    app.map_stop_err_flg = 1;
                }
            }
        }
        app.v2_scr_min_x[idx] = min_x;
        app.v2_scr_min_y[idx] = min_y;
        app.v2_scr_max_x[idx] = max_x;
        app.v2_scr_max_y[idx] = max_y;
    }


    /// <summary>
    /// Starts view idx at the followed character's position. Dot sizes are cells times cell size,
    /// and the mini map gets the same start and the shared mini map size. The scroll limits are not
    /// set here; they come from v2_scr_stop_set.
    /// </summary>
    void v2_scr_data_set( GameLib app, int idx, int chr, int ofs_x, int ofs_y, int put_x, int put_y ) {
        app.scr_hensu[291 + idx] = (short)chr;
        app.v2_scr_x[idx] = app.gchr_x[chr];
        app.v2_scr_y[idx] = app.gchr_y[chr];
        app.v2_scr_put_size_x[idx] = put_x;
        app.v2_scr_put_size_y[idx] = put_y;
        app.v2_scr_put_dot_size_x[idx] = put_x * app.map_cel_size;
        app.v2_scr_put_dot_size_y[idx] = put_y * app.map_cel_size;
        app.v2_scr_ofs_x[idx] = ofs_x;
        app.v2_scr_ofs_y[idx] = ofs_y;

        app.v2_mini_scr_x[idx] = app.v2_scr_x[idx];
        app.v2_mini_scr_y[idx] = app.v2_scr_y[idx];
        app.v2_mini_scr_put_size_x[idx] = app.mini_map_put_size_x;
        app.v2_mini_scr_put_size_y[idx] = app.mini_map_put_size_y;
        app.v2_mini_scr_put_dot_size_x[idx] = app.mini_map_put_size_x * app.map_cel_size;
        app.v2_mini_scr_put_dot_size_y[idx] = app.mini_map_put_size_y * app.map_cel_size;
    }

    // 1p(0)か2p(1)の見ている範囲にキャラがいれば、その番号を返す
    // 見ていないなら-1
    int v2_chr_view_idx_area_get( GameLib app, int chr ) {
        int i;
        int x, y, szx, szy;

        x = (int)app.gchr_x[chr];
        y = (int)app.gchr_y[chr];
        szx = (int)app.gchr_atr_size_x[chr];
        szy = (int)app.gchr_atr_size_y[chr];
        for( i = 0; i <= (int)app.scr_hensu[290]; i++ ) {
            // The character box is tested for overlap with each view's rectangle, extended one
            // cell to the left and up. For example, a view at x 100 that is 480 wide with 32-pixel
            // cells accepts x from just above 68 - szx up to below 580. Views are tested from 0
            // up, so the first match wins.
            if( ( x + szx > app.v2_scr_x[i] - app.map_cel_size ) && ( x < app.v2_scr_x[i] + app.v2_scr_put_dot_size_x[i] ) &&
                ( y + szy > app.v2_scr_y[i] - app.map_cel_size ) && ( y < app.v2_scr_y[i] + app.v2_scr_put_dot_size_y[i] ) ) {
                return i;
            }
        }
        return -1;
    }

    void char_view_change( GameLib app, int num ) {
        gctrl_char_view_change( app, num );
    }

    // キャラが見えるかチェック
    int v2_chr_view_chk( GameLib app, int chr ) {
        // The answer depends on which character a view follows, not on position. View 1 counts
        // only while the screen is split.
        if( app.scr_hensu[291] == chr ) {
            return 0;
        }
        else if( app.scr_hensu[290] == 1 && app.scr_hensu[292] == chr ) {
            return 1;
        }
        return -1;
    }

    void image_ptn_set( GameLib app, int name, int imgIdx, short[] ptnTbl, int ptnIdx, int num, int pal ) {
        java_image_ptn_set_sub( app, name, imgIdx, ptnTbl, ptnIdx, num, pal, -1, 0 );
    }

    void image_ptn_set_name( GameLib app, string name, int imgIdx, short[] ptnTbl, int ptnIdx, int num, int pal ) {
        // The file name is the base name, an underscore and num padded to three digits, so "map"
        // with 7 becomes "map_007". The last argument is 1 when cut_cen_data_flg is set.
        string fileName = string.Format( "{0}_{1:D3}", name, num );
        if( app.cut_cen_data_flg ) {
            java_image_ptn_set_file( app, fileName, imgIdx, ptnTbl, ptnIdx, pal, 1 );
        }
        else {
            java_image_ptn_set_file( app, fileName, imgIdx, ptnTbl, ptnIdx, pal, 0 );
        }
        // The slot is marked type 1 whatever the load did, which enables the sprite path in the
        // draw_ptn functions.
        app.img_type_tbl[imgIdx] = 1;
    }

    void image_ptn_set_name_png( GameLib app, string name, int imgIdx, short[] ptnTbl, int ptnIdx, int num, int pal ) {
        string fileName = string.Format( "{0}_{1:D3}", name, num );
        if( app.cut_cen_data_flg ) {
            java_image_ptn_set_file_png( app, fileName, imgIdx, ptnTbl, ptnIdx, pal, 1 );
        }
        else {
            java_image_ptn_set_file_png( app, fileName, imgIdx, ptnTbl, ptnIdx, pal, 0 );
        }
        app.img_type_tbl[imgIdx] = 1;
    }

    // return 0 : error 1 : ok
    //-1 : if img memory overflow return -1
    int image_set( GameLib app, sbyte[] buf, int imgIdx, int size ) {
        int ret;

        ret = java_image_set( buf, imgIdx, size );

        // Only a result of -1 leaves the type table untouched; 0 and 1 both mark the slot as type
        // 1.
        if( ret != -1 ) {
            app.img_type_tbl[imgIdx] = 1;
        }
        return ret;
    }

    int image_set_png( GameLib app, string name, int imgIdx ) {
        int ret;

        // The result is read back from all_img, where -1 means no image is held. That same value
        // is returned.
        java_image_ptn_set_file_png( app, name, imgIdx, null, 0, 0, 1 );
        if( shared_data.all_img[imgIdx] != -1 ) {
            app.img_type_tbl[imgIdx] = 1;
        }
        ret = shared_data.all_img[imgIdx];
        return ret;
    }

    void image_delete( GameLib app, int imgIdx ) {
        // Resetting the type to 0 makes the draw_ptn functions skip this slot, since they draw
        // only types 1 and 2.
        Iimage_free( imgIdx );
        app.img_type_tbl[imgIdx] = 0;
    }

    int get_image_size( GameLib app, int imgIdx, int get_size_flg ) {
        int ret = 0;

        // A flag of 0 asks for the width; any other value asks for the height.
        if( get_size_flg == 0 ) {
            ret = Iget_image_width( shared_data.all_img[imgIdx] );
        }
        else {
            ret = Iget_image_height( shared_data.all_img[imgIdx] );
        }
        return ret;
    }

    int chk_use_image( GameLib app, int imgIdx ) {
        int ret = 0;

        // Returns 1 when all_img holds anything other than -1 for the slot, otherwise 0.
        if( shared_data.all_img[imgIdx] != -1 ) {
            ret = 1;
        }
        return ret;
    }

    int tex_image_set( GameLib app, sbyte[] buff, int texIdx, int size ) {
        // Ignores its arguments and always reports 0.
        return 0;
    }

    // 指定番号のPTNを描画
    void draw_ptn_sub_old( GameLib app, int ptn, int x, int y, int img, int zoom ) {
        if( shared_data.all_img[img] != -1 ) {
            // Each pattern takes four consecutive all_ptn entries, passed here as x1, y1, x2, y2,
            // with zoom applied to both axes.
            int i = ptn * 4;
            int x1, y1, x2, y2;
            x1 = app.all_ptn[i];
            y1 = app.all_ptn[i + 1];
            x2 = app.all_ptn[i + 2];
            y2 = app.all_ptn[i + 3];

            SprReq( shared_data.all_img[img], x, y, x1, y1, x2, y2, 0, 0, zoom, zoom, 0, -1, 0 );
        }
    }

    // 指定番号のPTNを描画
    void draw_ptn( GameLib app, int ptn, int x, int y ) {
        draw_ptn_sub( app, ptn, x, y, 100, 100, 0 );
    }

    // 指定番号のPTNを描画
    void draw_ptn_sub( GameLib app, int ptn, int x, int y, int scalex, int scaley, int alpha_flg ) {
        int i;
        int hosei = 0;
        int t_alpha = 0;
        int radi_mode_xy = 100;
        // Only type 1 slots go through the sprite request, and type 2 slots through drawTex3D_img.
        // Any other type draws nothing.
        if( app.img_type_tbl[app.all_idx[ptn]] == 1 ) {
            i = ptn * 4;
            // trans_mode 1 to 3 rotates by 90, 180 or 270 degrees. 4 to 7 also set the mirror
            // flag, with rotations of 0, 90, 180 and 270.
            switch( (int)app.trans_mode ) {
                case 5:
                    shared_data.sprite_hanten_flg = 1;
                    goto case 1;
                case 1:
                    hosei = 90;
                    break;

                case 6:
                    shared_data.sprite_hanten_flg = 1;
                    goto case 2;
                case 2:
                    hosei = 180;
                    break;

                case 7:
                    shared_data.sprite_hanten_flg = 1;
                    goto case 3;
                case 3:
                    hosei = 270;
                    break;

                case 4:
                    shared_data.sprite_hanten_flg = 1;
                    break;

                default:
                    break;
            }
            // alpha_flg 2 and 4 set t_alpha to 4096 and 8192. Flag 1 sets the mode value to 50,
            // and flag 5 takes it from draw_req_alpha. Other flags keep 0 and 100.
            if( alpha_flg == 2 ) {
                t_alpha = 4096;
            }
            else if( alpha_flg == 1 ) {
                radi_mode_xy = 50;
            }
            else if( alpha_flg == 4 ) {
                t_alpha = 8192;
            }
            else if( alpha_flg == 5 ) {
                radi_mode_xy = app.draw_req_alpha;
            }
            SprReqSub( shared_data.all_img[app.all_idx[ptn]], x, y, (int)app.all_ptn[i + 0], (int)app.all_ptn[i + 1], (int)app.all_ptn[i + 2], (int)app.all_ptn[i + 3],
                        0, 0, scalex, scaley, hosei, -1, t_alpha, radi_mode_xy, 100 );
            // The mirror flag is shared, so it is cleared right after the request to keep it from
            // reaching later sprites.
            shared_data.sprite_hanten_flg = 0;
        }
        else if( app.img_type_tbl[app.all_idx[ptn]] == 2 ) {
            drawTex3D_img( app, app.all_idx[ptn], ptn, x, y, 0, alpha_flg, 100 );
        }
    }

    // 指定ＰＴＮを描画(クリッピング）
    void draw_ptn_clip( GameLib app, int ptn, int x, int y, int cx, int cy, int cwh, int cht ) {
        int ptn_n = ptn * 4;

        // The clip rectangle is cut down to the pattern's own box at x, y, whose width and height
        // are entries 2 and 3. For example, a pattern 64 wide at x 100 with clip x 80 and width
        // 100 becomes clip x 100, width 80, then width 64 at the right edge.
        if( cx < x ) {
            cwh -= x - cx;
            cx = x;
        }
        if( cy < y ) {
            cht -= y - cy;
            cy = y;
        }
        if( cx + cwh > x + ( app.all_ptn[ptn_n + 2] & 0xFFFF ) ) {
            cwh -= cx + cwh - ( x + ( app.all_ptn[ptn_n + 2] & 0xFFFF ) );
        }
        if( cy + cht > y + ( app.all_ptn[ptn_n + 3] & 0xFFFF ) ) {
            cht -= cy + cht - ( y + ( app.all_ptn[ptn_n + 3] & 0xFFFF ) );
        }
        if( app.img_type_tbl[app.all_idx[ptn]] == 2 ) {
            drawTex3D_img_sub( app, app.all_idx[ptn], ptn, x, y, 0, 0, 100, cx, cy, cwh, cht );
        }
        else {
            // Non-type-2 slots draw the clipped area at cx, cy, passing the pattern's entries 0
            // and 1 unchanged.
            IdrawImageNumCut( app.all_idx[ptn], cx, cy, (int)app.all_ptn[ptn_n + 0], (int)app.all_ptn[ptn_n + 1], cwh, cht );
        }
    }

    // 指定番号のPTNを描画(中心制御)
    void draw_ptn_center( GameLib app, int ptn, int x, int y, int scalex, int scaley, int alpha, int rgb_alpha ) {
        int n_wid = ptn * 4;
        // Centring is horizontal only: half the scaled width is subtracted, so width 64 at scale
        // 150 moves x left by 64 * 150 / 100 / 2 = 48. y is passed through as given.
        x -= ( app.all_ptn[n_wid + 2] & 0xFFFF ) * scalex / 100 / 2;

        draw_ptn_sub2( app, ptn, x, y, scalex, scaley, 0, alpha, rgb_alpha, 0, 0, 0, 0, 0, 0 );
    }

    // 指定番号のPTNを描画(MODEをかえられる)
    void draw_ptn_trans( GameLib app, int ptn, int x, int y, int flg, int alpha ) {
        int ptn_n;

        // Type 1 slots ignore flg and alpha and draw the pattern unscaled.
        if( app.img_type_tbl[app.all_idx[ptn]] == 1 ) {
            ptn_n = ptn * 4;
            IdrawImageNumCut( app.all_idx[ptn], x, y, (int)app.all_ptn[ptn_n + 0], (int)app.all_ptn[ptn_n + 1],
                (int)app.all_ptn[ptn_n + 2], (int)app.all_ptn[ptn_n + 3] );
        }
        else if( app.img_type_tbl[app.all_idx[ptn]] == 2 ) {
            // For type 2, single-bit flags 1, 2, 4, 8, 16, 32 and 64 map to trans modes 1 to 7.
            // Any other value, including combined bits, gives 0.
            switch( flg ) {
                case 1:
                    app.trans_mode = 1;
                    break;
                case 2:
                    app.trans_mode = 2;
                    break;
                case 4:
                    app.trans_mode = 3;
                    break;
                case 8:
                    app.trans_mode = 4;
                    break;
                case 16:
                    app.trans_mode = 5;
                    break;
                case 32:
                    app.trans_mode = 6;
                    break;
                case 64:
                    app.trans_mode = 7;
                    break;
                default:
                    app.trans_mode = 0;
                    break;
            }
            drawTex3D_img( app, app.all_idx[ptn], ptn, x, y, 0, alpha, 100 );
            // trans_mode is reset after the draw, so the mode does not leak into later
            // draw_ptn_sub calls, which read it.
            app.trans_mode = 0;
        }
    }

    // 指定番号のイメージからＰＴＮ描画
    void draw_ptn_img( GameLib app, int ptn, int x, int y, int img ) {
        int ptn_n;
        // The image slot is given directly here instead of being looked up through all_idx[ptn].
        if( app.img_type_tbl[img] == 1 ) {
            ptn_n = ptn * 4;
            IdrawImageNumCut( img, x, y, (int)app.all_ptn[ptn_n + 0], (int)app.all_ptn[ptn_n + 1],
                (int)app.all_ptn[ptn_n + 2], (int)app.all_ptn[ptn_n + 3] );
        }
        else if( app.img_type_tbl[img] == 2 ) {
            drawTex3D_img( app, img, ptn, x, y, 0, 0, 100 );
        }
    }

    // 指定番号のイメージからＰＴＮ描画（拡大縮小、アルファエフェクト対応）
    void draw_ptn_img_scale( GameLib app, int ptn, int x, int y, int img, int scale, int flg ) {
        int i;
        int hosei = 0;
        int t_alpha = 0;
        // Same rotation and mirror handling as draw_ptn_sub, but with one scale for both axes.
        // Only flg 2 and 4 change t_alpha, and type 2 receives flg and scale as given.
        if( app.img_type_tbl[img] == 1 ) {
            i = ptn * 4;
            switch( (int)app.trans_mode ) {
                case 5:
                    shared_data.sprite_hanten_flg = 1;
                    goto case 1;
                case 1:
                    hosei = 90;
                    break;

                case 6:
                    shared_data.sprite_hanten_flg = 1;
                    goto case 2;
                case 2:
                    hosei = 180;
                    break;

                case 7:
                    shared_data.sprite_hanten_flg = 1;
                    goto case 3;
                case 3:
                    hosei = 270;
                    break;

                case 4:
                    shared_data.sprite_hanten_flg = 1;
                    break;

                default:
                    break;
            }
            if( flg == 2 ) {
                t_alpha = 4096;
            }
            else if( flg == 4 ) {
                t_alpha = 8192;
            }
            SprReqSub( shared_data.all_img[img], x, y, (int)app.all_ptn[i + 0], (int)app.all_ptn[i + 1], (int)app.all_ptn[i + 2], (int)app.all_ptn[i + 3], 0, 0, scale, scale, hosei, -1, t_alpha, 100, 100 );
            shared_data.sprite_hanten_flg = 0;
        }
        else if( app.img_type_tbl[img] == 2 ) {
            drawTex3D_img( app, img, ptn, x, y, 0, flg, scale );
        }
    }

    /// <summary>
    /// Draws with colour set 0, image size 0 and no fixed spacing, so the step comes from
    /// num_size_tbl.
    /// </summary>
    void draw_kazu( GameLib app, long data, int zketa, int psX, int psY ) {
        draw_kazu_img( app, data, zketa, psX, psY, 0, 0 );
    }

    void draw_kazu_img_sub( GameLib app, long data, int zketa, int psX, int psY, int scalex, int scaley, int col, int img_no, int w_size ) {
        int dat;
        int alpha_flg = 0;
        int alpha_val = KEY_DIR_ANA_ALL4;
        int minus_flg = 0;
        // Any global alpha other than 100 switches the digits to alpha mode 5, which draws them
        // with draw_req_alpha.
        if( app.draw_req_alpha != 100 ) {
            alpha_flg = 0x5;
        }
        // A negative value is drawn as its absolute value; this method draws no minus sign.
        if( data < 0 ) {
            minus_flg = 1;
            data *= -1;
        }
        // Digits are drawn right to left from the least significant one, so psX is the rightmost
        // digit's position. The digit pattern is ptn_top_tbl[col] + digit. zketa pads with zeros:
        // 7 with zketa 3 draws 7, 0, 0 for "007", and zketa 0 still draws a single 0 for zero.
        do {
            dat = (int)( data % 10 );
            data /= 10;
            // Without a fixed width, the scale and the step come from row img_no of num_size_tbl,
            // columns 0 and 1. Otherwise, the given scales and w_size are used.
            if( w_size == 0 ) {
                draw_ptn_sub( app, ptn_top_tbl[col] + dat, psX, psY,
                        num_size_tbl[img_no, 0], num_size_tbl[img_no, 0], alpha_flg );
                psX -= (int)num_size_tbl[img_no, 1];
            }
            else {
                draw_ptn_sub( app, ptn_top_tbl[col] + dat, psX, psY, scalex, scaley, 0 );
                psX -= w_size;
            }
            if( zketa != 0 ) {
                zketa--;
            }
        } while( data != 0 || zketa != 0 );
    }

    void draw_kazu_img( GameLib app, long data, int zketa, int psX, int psY, int col, int img_no ) {
        draw_kazu_img_sub( app, data, zketa, psX, psY, 100, 100, col, img_no, 0 );
    }

    void draw_kazu_str( GameLib app, int data, int zketa, int psX, int psY ) {
        int dat;
        int width = 0;
        int minus_flg = 0;
        if( data < 0 ) {
            minus_flg = 1;
            data *= -1;
        }
        // Each digit steps left by the width of "1". Padding works as in draw_kazu_img_sub, and
        // the minus sign lands left of the last digit drawn.
        width = get_str_width( "1" );
        do {
            dat = data % 10;
            data /= 10;

            _drawString( "" + dat, psX, psY );

            psX -= width;

            if( zketa != 0 ) {
                zketa--;
            }
        } while( data != 0 || zketa != 0 );

        if( minus_flg != 0 ) {
            _drawString( "-", psX, psY );
        }
    }

    void draw_kazu_str_sub( GameLib app, long data, int zketa, int psX, int psY, int mode, int type, int ofs ) {
        int dat, width;
        int minus_flg = 0;
        // mode selects both the digit source and the minus sign: plain digits and "-" for mode 0,
        // or num_str_large entries and the full-width sign otherwise.
        string[] minus_moji = new string[]{"-", "－"};
        width = get_str_width( "1" );
        if( data < 0 ) {
            minus_flg = 1;
            data *= -1;
        }
        do {
            dat = (int)( data % 10 );
            data /= 10;

            if( mode == 0 ) {
                drawString_sub( app, "" + dat, psX, psY, type );
            }
            else {
                drawString_sub( app, "" + num_str_large[dat], psX, psY, type );
            }

            // A non-negative ofs gives a fixed step. Otherwise, the step is the width of "1" in
            // mode 0, or the width of each large digit.
            if( ofs >= 0 ) {
                psX -= ofs;
            }
            else {
                if( mode == 0 ) {
                    psX -= width;
                }
                else {
                    psX -= get_str_width( num_str_large[dat] );
                }
            }

            if( zketa != 0 ) {
                zketa--;
            }
        } while( data != 0 || zketa != 0 );

        if( minus_flg != 0 ) {
            drawString_sub( app, minus_moji[mode], psX, psY, type );
        }
    }

    long get_game_time( GameLib app ) {
        int i;
        short[] jikan = new short[4];
        for( i = 0; i < 4; i++ ) {
            jikan[i] = app.scr_hensu[280 + i];
        }
        long ret, v;

        // The four 16-bit words in scr_hensu[280] to scr_hensu[283] are each masked to avoid sign
        // extension and combined into one long. Word 0 is the lowest, and the rest are shifted by
        // KEY_DIR_2, KEY_DIR_18 and KEY_DIR_SHARP.
        v = jikan[0] & 0xFFFF;
        ret = v & 0xFFFF;

        v = jikan[1];
        ret |= ( v & 0xFFFF ) << KEY_DIR_2;

        v = jikan[2];
        ret |= ( v & 0xFFFF ) << KEY_DIR_18;

        v = jikan[3];
        ret |= ( v & 0xFFFF ) << KEY_DIR_SHARP;
        return ret;
    }

    long now_get_game_time( GameLib app ) {
        long ply_time = get_game_time( app );
        // Adds the milliseconds since startGameTime to the stored time.
        ply_time += currentTimeMillis() - app.startGameTime;
        long clip_time = ( 3999999L - 400000L ); // このミリ秒以上は入れられない。
        clip_time *= 1000L;
        // The cap works out to 3599999000, which fits in 32 bits, so the mask leaves it unchanged.
        clip_time &= 0xFFFFFFFF;
        if( ply_time >= clip_time ) {
            ply_time = clip_time;
        }
        return ply_time;
    }

    /**
	 * 必ず、指定のbitにint型の0,1を指定するからint型になった。
	 */
    void byte_bit_set( GameLib app, sbyte[] sdat, int idx, int len, int bit, int set ) {
        // sdat[idx]から見てlen文目の0~0x7f内で、bit文目のbitをsetする
        int byte_p;
        int byte_b;

        // bit counts from 0 here. byte_p is bit / 8, and len, after the decrement, is the last
        // usable byte offset. For example, bit 13 goes to byte 1, bit 5, and with len 1 the
        // request is dropped.
        len--;
        byte_p = bit / 8;
        bit %= 8;
        if( len < byte_p ) {
            return;
        }
        if( set == 0 ) {
            sdat[idx + byte_p] &= (sbyte)~( 1 << bit );
        }
        else {
            sdat[idx + byte_p] |= (sbyte)( 1 << bit );
        }
    }

    int byte_bit_get( GameLib app, sbyte[] sdat, int idx, int len, int bit ) {
        // sdat[idx]から見てlen文目の0~0x7f内で、bit文目のbitを返す
        // return 0 or 1
        int byte_p;
        int byte_b;

        // Out-of-range bits read as 0, the same as a cleared bit. The byte is sign-extended, but
        // only bits 0 to 7 are tested.
        len--;
        byte_p = bit / 8;
        bit %= 8;
        if( len < byte_p ) {
            return 0;
        }
        if( ( ( sdat[idx + byte_p] ) & ( 1 << bit ) ) != 0 ) {
            return 1;
        }
        return 0;
    }

    void sint_bit_set( GameLib app, short[] sdat, int idx, int len, int bit, int set ) {
        // sdat[idx]から見てlen文目の0~0x7f内で、bit文目のbitをsetする
        int byte_p;
        int byte_b;

        // Unlike byte_bit_set, bit counts from 1 and words hold 16 bits. For example, bit 17
        // becomes 16, which is word 1, bit 0.
        bit--;
        len--;
        byte_p = bit / 16;
        bit %= 16;
        // Requests past the last word allowed by len are dropped without a change.
        if( len < byte_p ) {
            return;
        }
        if( set == 0 ) {
            sdat[idx + byte_p] &= (short)~( 1 << bit );
        }
        else {
            sdat[idx + byte_p] |= (short)( 1 << bit );
        }
    }
}
