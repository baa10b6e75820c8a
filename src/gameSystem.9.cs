/*
 * Draws the in-field overlay for a frame, moves the player on a warp, applies stat growth bonuses,
 * loads image sets selected by flag bits, and draws framed windows and the message and choice
 * windows built on them. char_disp_sub uses chk_scr_area to skip characters outside every active
 * viewport before drawing them. name_window_draw and sel_window_draw_sub both go through
 * window_draw, which picks a brightness from its mode bits and then draws the first matching
 * window style. The methods share state only through the GameLib fields and class fields they read
 * and write, such as scr_flg, scr_hensu, cptDrw and the efe_wait_worp_* fields.
 */
using UnityEngine;
using System;

public partial class gameSystem {

    //キャラクタ描画
    private void char_disp_sub( GameLib app ) {
    	int		i ;
    
    	// Walks the character indices from highest to lowest, so index 0 is the last one drawn in
    	// this pass.
    	for ( i = app.eveChrCnt - 1 ; i >= 0 ; i -- ) {
    		// Because && binds tighter than ||, the scr_flg[KEY_DIR_23] == 2 test applies only to
    		// the player index; any character whose image number is 79 qualifies on its own.
    		if ( app.gchr_image_num[i] == 79 || i == app.plyIdx && app.scr_flg[KEY_DIR_23] == 2 ) {
    			// A character is drawn only if it passes the life check and overlaps a viewport,
    			// with no extra margin (ofs 0).
    			if ( gchr_chk_life( app, i ) && chk_scr_area( app, i, (int)app.gchr_x[i], (int)app.gchr_y[i], 0 ) ) {
    				gchr_disp( app, i ) ;
    			}
    		}
    	}
    } //char_disp_sub()

	//ワープ先を指定
	private void chara_worp( GameLib app, short chipx, short chipy, sbyte muki ) {
		// This runs before the deferral check below, so q_save_flg is set even when the warp
		// itself is only queued.
		if ( app.scr_hensu[261] == 0 ) {
			app.q_save_flg = true ;
		}
		// While efe_wait_pha is 1, the target tile and direction are only stored in the
		// efe_wait_worp_* fields, and no warp happens in this call.
		if ( app.efe_wait_pha == 1 ) {
			app.efe_wait_worp_x = chipx ;
			app.efe_wait_worp_y = chipy ;
			app.efe_wait_worp_muki = muki ;
			return ;
		}
		// The player is moved first, and then the next-position state is reset so that it starts
		// from the new tile. Finally scr_flg[KEY_DIR_14] is set to KEY_DIR_2.
		gctrl_chara_worp( app, app.plyIdx, chipx, chipy, muki ) ;
		ply_next_pos_init( app ) ;
		app.scr_flg[KEY_DIR_14] = (sbyte)KEY_DIR_2 ;
	} //chara_worp()

	//ワープパラメータ設定
	private void worp_pos_para_set( GameLib app ) {
		// Packs the player's make x, make y and make direction into the first three makParDat
		// slots and sets the parameter count to match.
		app.makParCnt = 3 ;
		app.makParDat[0] = app.gchr_make_x[app.plyIdx] ;
		app.makParDat[1] = app.gchr_make_y[app.plyIdx] ;
		app.makParDat[2] = app.gchr_make_muki[app.plyIdx] ;
	} //worp_pos_para_set()
    
    //一定範囲内判定
    private bool chk_scr_area( GameLib app, int num, int x, int y, int ofs ) {
        int		i ;
        int		d_x, d_y, d_wh, d_ht ;
        int		width, height ;
    
        // Returns true when the box at (x, y) overlaps any viewport widened by ofs + 60 pixels on
        // every side. The box size comes from the character's attribute size, and a width of 0 or
        // less falls back to a 60×60 box.
        width = app.gchr_atr_size_x[num] ;
        height = app.gchr_atr_size_y[num] ;
        if ( width <= 0 ) {
            width = height = 60 ;
        }
        // The bound is inclusive, so a scr_hensu[290] of 0 still checks viewport 0, and a value of
        // n checks n + 1 viewports.
        for ( i = 0 ; i <= app.scr_hensu[290] ; i ++ ) {
            d_x = app.v2_scr_x[i] ;
            d_y = app.v2_scr_y[i] ;
            d_wh = app.v2_scr_put_dot_size_x[i] ;
            d_ht = app.v2_scr_put_dot_size_y[i] ;
            // Under zoom, the viewport is shifted left by half the screen width and up by 380, and
            // it grows by one screen width and 640 pixels. It is then clamped to the scroll
            // limits. For example, with screen_width 960, v2_scr_x 1000 and width 960, this gives
            // d_x 520 and d_wh 1920 before clamping.
            if ( layer_zoom[1] != 1.0f || zoom_normal_flg != 0 ) {
                d_x = app.v2_scr_x[i] - screen_width / 2 ;
                d_y = app.v2_scr_y[i] - 380 ;
                d_wh = app.v2_scr_put_dot_size_x[i] + screen_width ;
                d_ht = app.v2_scr_put_dot_size_y[i] + 640 ;
                if ( d_x < app.scr_min_x ) {
                    d_x = app.scr_min_x ;
                }
                if ( d_y < app.scr_min_y ) {
                    d_y = app.scr_min_y ;
                }
                // The width is trimmed against scr_max_x using the already clamped d_x, so the
                // left clamp must run first.
                if ( d_x + d_wh > app.scr_max_x ) {
                    d_wh = app.scr_max_x - d_x ;
                }
                if ( d_y + d_ht > app.scr_max_y ) {
                    d_ht = app.scr_max_y - d_y ;
                }
            }
            // The comparisons are strict. With ofs 0, d_x 0 and width 60, x = -120 gives x + width
            // = -60, which is not greater than -60, so the test fails; x = -119 passes.
            if ( x + width > d_x - ofs - 60 && x < d_x + ofs + d_wh + 60 && y + height > d_y - ofs - 60 && y < d_y + ofs + d_ht + 60 ) {
                return true ;
            }
        }
        // Only when every viewport misses is the main scroll rectangle checked as well, and only
        // when scr_flg[KEY_DIR_SC_DN] is nonzero.
        if ( app.scr_flg[KEY_DIR_SC_DN] != (byte)0 && x + width > app.scr_x - ofs - 60 && x < app.scr_x + ofs + app.scr_put_dot_size_x + 60 && y + height > app.scr_y - ofs - 60 && y < app.scr_y + ofs + app.scr_put_dot_size_y + 60 ) {
            return true ;
        }
        return false ;
    } //chk_scr_area()

	//成長を指定
	private void bonus_status_up( GameLib app, int up_no, int idx ) {
    	// Maps up_no to a stat index and amount for stat_add_set; the stat index order differs
    	// from the up_no order. Any up_no outside 0–5 changes nothing.
    	switch ( up_no ) {
    	case 1 :	//速さ+1
    		stat_add_set( app, idx, 3, 1, 1 ) ;
    		break ;
    	case 2 :	//魔力+1
    		stat_add_set( app, idx, 5, 1, 1 ) ;
    		break ;
    	case 3 :	//体力+2
    		stat_add_set( app, idx, 0, 2, 1 ) ;
    		break ;
    	case 4 :	//器用+1
    		stat_add_set( app, idx, 4, 1, 1 ) ;
    		break ;
    	case 5 :	//命中+2
    		stat_add_set( app, idx, 1, 2, 1 ) ;
    		break ;
    	case 0 :	//力+1
    		stat_add_set( app, idx, 2, 1, 1 ) ;
    		break ;
    	}
	} //bonus_status_up()

	/// <summary>
	/// flg is a bit mask, and each set bit loads or resets one group of resources. When several
	/// bits are set in one call, the groups run in the order the checks appear: 1, 128, KEY_DIR_2,
	/// 2, KEY_DIR_18, USER_KEY_BUTTON_MAX.
	/// </summary>
	private void char_font_set( GameLib app, int flg ) {
		if ( ( flg & 1 ) != 0 ) {
			image_ptn_set_name_png( app, "set", KEY_DIR_ANA_ALL3, sys00_ptn, 0, 6, KEY_ALL_WORK_IDX ) ;
			image_ptn_set_name_png( app, "set", KEY_DIR_30, sys01_ptn, 351, 5, KEY_ALL_WORK_IDX ) ;
			
			image_ptn_set_name_png( app, "set", 58, null, -1, 9, KEY_ALL_WORK_IDX ) ;
			
			image_ptn_set_name_png( app, "set1", KEY_DIR_25, null, -1, KEY_DIR_11, KEY_ALL_WORK_IDX ) ;
		}
		if ( ( flg & 128 ) != 0 ) {
			// Ceiling division by the 60-pixel cell gives the tile counts; for example, a width of
			// 960 gives (960 + 59) / 60 = 16, and a height of 640 gives 699 / 60 = 11. The
			// floor-check init, the image load and the menu bust setup follow in that order.
			app.map_put_size_x = (short)( ( screen_width + 59 ) / 60 ) ;
			app.map_put_size_y = (short)( ( screen_height + 59 ) / 60 ) ;
			app.map_cel_size = 60 ;
			app.map_cel_line_x = (short)( ( screen_width + 59 ) / 60 ) ;
			mov_yuka_chk_init( app ) ;
			app_image_load() ;
			menu_bup_img_set( app ) ;
		}
		if ( ( flg & KEY_DIR_2 ) != 0 ) {
			// cut_cen_data_flg is true only for the duration of the btl_chr_fbx_road_idx call.
			// Mode 2 is used when scr_hensu[269 + ply_fbx_load_idx] is not -1 and is at least
			// sys_save[KEY_DIR_29]; otherwise mode 1 is used.
			shared_data.cut_cen_idx = 0 ;
			app.cut_cen_data_flg = true ;
			if ( app.scr_hensu[269 + app.ply_fbx_load_idx] != -1 && app.scr_hensu[269 + app.ply_fbx_load_idx] >= app.sys_save[KEY_DIR_29] ) {
				btl_chr_fbx_road_idx( app, 0, app.ply_fbx_load_idx, 2 ) ;
			} else {
				btl_chr_fbx_road_idx( app, 0, app.ply_fbx_load_idx, 1 ) ;
			}
			app.cut_cen_data_flg = false ;
		}
		if ( ( flg & 2 ) != 0 ) {
    		// Copies the first entry of each chr_ptn_idx_tbl row into image_ptn from index 1 on,
    		// leaving index 0 untouched. Index 1 is then overwritten with KEY_SENSOR_INIT.
    		for ( var i = 1 ; i < chr_ptn_idx_tbl.Length ; i ++ ) {
    			app.image_ptn[i] = (int)chr_ptn_idx_tbl[i][0] ;
    		}
    		app.image_ptn[1] = (int)KEY_SENSOR_INIT ;
		}
		if ( ( flg & KEY_DIR_18 ) != 0 ) {
			image_ptn_set_name_png( app, "set1", 11, null, -1, KEY_DIR_7, KEY_ALL_WORK_IDX ) ;
			image_ptn_set_name_png( app, "set1", KEY_DIR_MOVE, kumo01_ptn, 384, KEY_DIR_10, KEY_ALL_WORK_IDX ) ;
			// When map_op_del_flg is set, this reloads the KEY_DIR_25 slot, resets the menu bust
			// images and reloads the app images.
			if ( app.map_op_del_flg ) {
				image_ptn_set_name_png( app, "set1", KEY_DIR_25, null, -1, KEY_DIR_11, KEY_ALL_WORK_IDX ) ;
				menu_bup_img_reset( app ) ;
				app_image_load() ;
			}
		}
		if ( ( flg & USER_KEY_BUTTON_MAX ) != 0 ) {
			image_ptn_set_name_png( app, "set1", 11, null, -1, KEY_DIR_5, KEY_ALL_WORK_IDX ) ;
			// scr_hensu[299] is used as a 1-based row of top_obj_make_area_tbl, so it must be at
			// least 1 here. A first column of 2 selects kumo02_ptn; any other value selects
			// kumo00_ptn.
			if ( top_obj_make_area_tbl[app.scr_hensu[299] - 1][0] == (short)2 ) {
				image_ptn_set_name_png( app, "set1", KEY_DIR_MOVE, kumo02_ptn, 387, KEY_DIR_12, KEY_ALL_WORK_IDX ) ;
			} else {
				image_ptn_set_name_png( app, "set1", KEY_DIR_MOVE, kumo00_ptn, 384, KEY_DIR_9, KEY_ALL_WORK_IDX ) ;
			}
			if ( app.map_op_del_flg ) {
				image_ptn_set_name_png( app, "set1", KEY_DIR_25, null, -1, KEY_DIR_11, KEY_ALL_WORK_IDX ) ;
				menu_bup_img_reset( app ) ;
				app_image_load() ;
			}
		}
	} //char_font_set()

	/// <summary>
	/// mode is a bit mask. Bits 1048576, 16384 and 32768 set the brightness percent otDrw, which
	/// starts at 100. After that, only the first style bit that matches draws, checked in this
	/// order: 129, 4, 8, KEY_DIR_2, KEY_DIR_18, SYS_KEY_BUTTON_ON, SYS_KEY_BUTTON_OFF,
	/// USER_KEY_BUTTON_MAX. rgb_alpha is a percent.
	/// </summary>
	private void window_draw( GameLib app, int x, int y, int wh, int ht, int mode, int col_num, int rgb_alpha ) {
		int		otDrw = 100 ;
		int		rgbTmp = 0, rgb1 = 0 ;
		int		rgb_num = 0 ;
		int		d, hh, wk, h, w, png_no ;
    
    	if ( ( mode & 1048576 ) != 0 ) {
            // (sysTim / 2) & 1 flips every two ticks, so the brightness alternates between
            // KEY_DIR_ANA_ALL and twice that value. The 16384 bit is only consulted when this bit
            // is clear, and 32768 overrides both.
            otDrw = (int)KEY_DIR_ANA_ALL + ( ( app.sysTim / 2 ) & 1 ) * (int)KEY_DIR_ANA_ALL ;
        } else if ( ( mode & 16384 ) != 0 ) {
    		otDrw = icade_col_par_get() ;
    	}
    	if ( ( mode & 32768 ) != 0 ) {
    		otDrw = (int)KEY_DIR_16 ;
    	}
    	// 129 is bits 1 and 128 together, so either one enters this branch. Bit 128 switches the
    	// interior from a gradient to a stretched pattern.
    	if ( ( mode & 129 ) != 0 ) {
            if ( ( mode & 128 ) == 0 ) {
                rgbTmp = win_col_tbl[col_num][rgb_num] ;
                rgb1 = win_col_tbl[col_num][rgb_num + 1] ;
                otDrw = otDrw * rgb_alpha / 100 ;
                // Each of the low three colour bytes is scaled by the otDrw percent on its own, so
                // one channel never carries into the next, and the top byte is dropped. For
                // example, with otDrw 100 and rgb_alpha 50, the percent becomes 50 and a channel
                // of 0x80 becomes 0x40.
                rgbTmp = ( ( rgbTmp      ) & 255) * otDrw / 100 |
                         ( ( rgbTmp >>  8) & 255) * otDrw / 100 <<  8 |
                         ( ( rgbTmp >> 16) & 255) * otDrw / 100 << 16 ;
                rgb1 = ( ( rgb1      ) & 255) * otDrw / 100 |
                       ( ( rgb1 >>  8) & 255) * otDrw / 100 <<  8 |
                       ( ( rgb1 >> 16) & 255) * otDrw / 100 << 16 ;
                fillRectGradationRGB( 
                    x + 2, y + 2, wh - 4, ht - 4, 
                    rgbTmp, 
                    rgb1, 
                    75, 75, 0
                ) ;
            } else if ( col_num != 11 ) {
            	// Scale percents use 16.16 fixed point: the inner size (wh − 8) over the tile
            	// size, times 100, with 58982 added before the final division, which raises the
            	// result by at most one. For example, wh 108 gives d = 655350 and wk = 65593982 /
            	// 65535 = 1000.
            	d = ( wh - 4 - 4 ) * 65535 / 10 ;
            	hh = ( ht - 4 - 4 ) * 65535 / 62 ;
            	wk = ( d * 100 + 58982 ) / 65535 ;
            	h = ( hh * 100 + 58982 ) / 65535 ;
                draw_ptn_sub2( app, win_col_ptn_tbl[col_num], x + 4, y + 4, wk, h, 0, 100, otDrw * rgb_alpha / 100, 0, 0, 0, 0, 0, 0 ) ;
            }
            // The edges are stretched over the inner length in units of KEY_DIR_8, and the corners
            // are drawn at 100%. The eight draws are the top, bottom, left and right edges,
            // followed by the four corners.
            d = ( wh - 4 - 4 ) * 65535 / KEY_DIR_8 ;
            hh = ( ht - 4 - 4 ) * 65535 / KEY_DIR_8 ;
            wk = ( d * 100 + 58982 ) / 65535 ;
            h = ( hh * 100 + 58982 ) / 65535 ;
            
            draw_ptn_sub2( app, 228, x + 4, y, wk, 100, 0, 100, rgb_alpha, 0, 0, 0, 0, 0, 0 ) ;
            draw_ptn_sub2( app, 234, x + 4, y + ht - KEY_DIR_8, wk, 100, 0, 100, rgb_alpha, 0, 0, 0, 0, 0, 0 ) ;
            draw_ptn_sub2( app, 230, x, y + 4, 100, h, 0, 100, rgb_alpha, 0, 0, 0, 0, 0, 0 ) ;
            draw_ptn_sub2( app, 232, x + wh - KEY_DIR_8, y + 4, 100, h, 0, 100, rgb_alpha, 0, 0, 0, 0, 0, 0 ) ;
            draw_ptn_sub2( app, 227, x, y, 100, 100, 0, 100, rgb_alpha, 0, 0, 0, 0, 0, 0 ) ;
            draw_ptn_sub2( app, 239, x + wh - KEY_DIR_8, y, 100, 100, 0, 100, rgb_alpha, 0, 0, 0, 0, 0, 0 ) ;
            draw_ptn_sub2( app, 240, x + wh - KEY_DIR_8, y + ht - KEY_DIR_8, 100, 100, 0, 100, rgb_alpha, 0, 0, 0, 0, 0, 0 ) ;
            draw_ptn_sub2( app, 241, x, y + ht - KEY_DIR_8, 100, 100, 0, 100, rgb_alpha, 0, 0, 0, 0, 0, 0 ) ;
        } else if ( ( mode & 4 ) != 0 ) {	//タブＯＦＦ
			// Tab-off uses the third and fourth colours of the win_col_tbl row, unscaled by otDrw
			// or rgb_alpha. The bar pattern is stretched from a 948-pixel base to wh and drawn at
			// the top and at y + ht − 4.
			rgbTmp = win_col_tbl[col_num][rgb_num + 2] ;
			rgb1 = win_col_tbl[col_num][rgb_num + 3] ;
			
			fillRectGradationRGB( 
					x, y, 
					wh, ht, 
					rgbTmp, 
					rgb1, 
					75, 75, 0
			) ;
			
			d = wh * 65535 / 948 ;
			wk = ( d * 100 + 58982 ) / 65535 ;
			// col_num 1 uses the SYS_KEY_BUTTON_ON pattern, and every other colour uses the
			// pattern after it.
			if ( col_num == 1 ) {
				png_no = (int)SYS_KEY_BUTTON_ON ;
			} else {
				png_no = (int)SYS_KEY_BUTTON_ON + 1 ;
			}
            draw_ptn_sub( app, png_no, x, y, wk, 100, 0 ) ;
            draw_ptn_sub( app, png_no, x, y + ht - 4, wk, 100, 0 ) ;
        } else if ( ( mode & 8 ) != 0 ) {	//メッセージ背景タイプ
        	if ( col_num != 11 ) {
                // col_num 6 scales its fill from a 187×92 tile, and other colours use 10×62.
                // col_num 11 skips the fill and draws only the frame.
                if ( col_num == 6 ) {
                	w = ( wh - 4 - 4 ) * 65535 / 187 ;
                	h = ( ht - 4 - 4 ) * 65535 / 92 ;
                	wk = ( w * 100 + 58982 ) / 65535 ;
                	d = ( h * 100 + 58982 ) / 65535 ;
                } else {
                	w = ( wh - 4 - 4 ) * 65535 / 10 ;
                	h = ( ht - 4 - 4 ) * 65535 / 62 ;
                	wk = ( w * 100 + 58982 ) / 65535 ;
                	d = ( h * 100 + 58982 ) / 65535 ;
                }
                draw_ptn_sub2( app, win_col_ptn_tbl[col_num], x + 4, y + 4, wk, d, 0, 100, otDrw * rgb_alpha / 100, 0, 0, 0, 0, 0, 0 ) ;
            }
                
            w = ( wh - 4 - 4 ) * 65535 / KEY_DIR_8 ;
            h = ( ht - 4 - 4 ) * 65535 / KEY_DIR_8 ;
            wk = ( w * 100 + 58982 ) / 65535 ;
            d = ( h * 100 + 58982 ) / 65535 ;
            
            draw_ptn_sub2( app, 228, x + 4, y, wk, 100, 0, 100, rgb_alpha, 0, 0, 0, 0, 0, 0 ) ;
            draw_ptn_sub2( app, 234, x + 4, y + ht - KEY_DIR_8, wk, 100, 0, 100, rgb_alpha, 0, 0, 0, 0, 0, 0 ) ;
            draw_ptn_sub2( app, 230, x, y + 4, 100, d, 0, 100, rgb_alpha, 0, 0, 0, 0, 0, 0 ) ;
            draw_ptn_sub2( app, 232, x + wh - KEY_DIR_8, y + 4, 100, d, 0, 100, rgb_alpha, 0, 0, 0, 0, 0, 0 ) ;
            draw_ptn_sub2( app, 227, x, y, 100, 100, 0, 100, rgb_alpha, 0, 0, 0, 0, 0, 0 ) ;
            // The right and bottom corners here use patterns 229, 235 and 233, unlike the 239, 240
            // and 241 of the 129 branch.
            draw_ptn_sub2( app, 229, x + wh - KEY_DIR_8, y, 100, 100, 0, 100, rgb_alpha, 0, 0, 0, 0, 0, 0 ) ;
            draw_ptn_sub2( app, 235, x + wh - KEY_DIR_8, y + ht - KEY_DIR_8, 100, 100, 0, 100, rgb_alpha, 0, 0, 0, 0, 0, 0 ) ;
            draw_ptn_sub2( app, 233, x, y + ht - KEY_DIR_8, 100, 100, 0, 100, rgb_alpha, 0, 0, 0, 0, 0, 0 ) ;
        } else if ( ( mode & KEY_DIR_2 ) != 0 ) {	//小窓
        	if ( col_num != 11 ) {
            	d = ( wh - 4 - 4 ) * 65535 / 10 ;
            	hh = ( ht - 4 - 4 ) * 65535 / 62 ;
            	wk = ( d * 100 + 58982 ) / 65535 ;
            	h = ( hh * 100 + 58982 ) / 65535 ;
                draw_ptn_sub2( app, win_col_ptn_tbl[col_num], x + 4, y + 4, wk, h, 0, 100, otDrw * rgb_alpha / 100, 0, 0, 0, 0, 0, 0 ) ;
            }
            d = ( wh - 4 - 4 ) * 65535 / KEY_DIR_8 ;
            hh = ( ht - 4 - 4 ) * 65535 / KEY_DIR_8 ;
            wk = ( d * 100 + 58982 ) / 65535 ;
            h = ( hh * 100 + 58982 ) / 65535 ;
            
            draw_ptn_sub2( app, 228, x + 4, y, wk, 100, 0, 100, rgb_alpha, 0, 0, 0, 0, 0, 0 ) ;
            draw_ptn_sub2( app, 234, x + 4, y + ht - KEY_DIR_8, wk, 100, 0, 100, rgb_alpha, 0, 0, 0, 0, 0, 0 ) ;
            draw_ptn_sub2( app, 230, x, y + 4, 100, h, 0, 100, rgb_alpha, 0, 0, 0, 0, 0, 0 ) ;
            draw_ptn_sub2( app, 232, x + wh - KEY_DIR_8, y + 4, 100, h, 0, 100, rgb_alpha, 0, 0, 0, 0, 0, 0 ) ;
            // Same as the message style except for the top-left corner pattern 236, and the fill
            // always uses the 10×62 tile.
            draw_ptn_sub2( app, 236, x, y, 100, 100, 0, 100, rgb_alpha, 0, 0, 0, 0, 0, 0 ) ;
            draw_ptn_sub2( app, 229, x + wh - KEY_DIR_8, y, 100, 100, 0, 100, rgb_alpha, 0, 0, 0, 0, 0, 0 ) ;
            draw_ptn_sub2( app, 235, x + wh - KEY_DIR_8, y + ht - KEY_DIR_8, 100, 100, 0, 100, rgb_alpha, 0, 0, 0, 0, 0, 0 ) ;
            draw_ptn_sub2( app, 233, x, y + ht - KEY_DIR_8, 100, 100, 0, 100, rgb_alpha, 0, 0, 0, 0, 0, 0 ) ;
        } else if ( ( mode & KEY_DIR_18 ) != 0 ) {	//暗背景
			// Fixed gradient, and every frame piece is drawn at alpha 100 whatever rgb_alpha is.
			fillRectGradationRGB( 
					x, y, 
					wh, ht, 
					0x36007f, 
					0, 
					80, 80, 0
			) ;
            d = ( wh - 4 - 4 ) * 65535 / KEY_DIR_8 ;
            hh = ( ht - 4 - 4 ) * 65535 / KEY_DIR_8 ;
            wk = ( d * 100 + 58982 ) / 65535 ;
            h = ( hh * 100 + 58982 ) / 65535 ;
            draw_ptn_sub2( app, 228, x + 4, y, wk, 100, 0, 100, 100, 0, 0, 0, 0, 0, 0 ) ;
            draw_ptn_sub2( app, 234, x + 4, y + ht - KEY_DIR_8, wk, 100, 0, 100, 100, 0, 0, 0, 0, 0, 0 ) ;
            draw_ptn_sub2( app, 230, x, y + 4, 100, h, 0, 100, 100, 0, 0, 0, 0, 0, 0 ) ;
            draw_ptn_sub2( app, 232, x + wh - KEY_DIR_8, y + 4, 100, h, 0, 100, 100, 0, 0, 0, 0, 0, 0 ) ;
            draw_ptn_sub2( app, 236, x, y, 100, 100, 0, 100, 100, 0, 0, 0, 0, 0, 0 ) ;
            draw_ptn_sub2( app, 229, x + wh - KEY_DIR_8, y, 100, 100, 0, 100, 100, 0, 0, 0, 0, 0, 0 ) ;
            draw_ptn_sub2( app, 235, x + wh - KEY_DIR_8, y + ht - KEY_DIR_8, 100, 100, 0, 100, 100, 0, 0, 0, 0, 0, 0 ) ;
            draw_ptn_sub2( app, 233, x, y + ht - KEY_DIR_8, 100, 100, 0, 100, 100, 0, 0, 0, 0, 0, 0 ) ;
        } else if ( ( mode & SYS_KEY_BUTTON_ON ) != 0 ) {	//メッセージ背景タイプ
            // This style uses a 31-pixel margin per side and a 4-pixel tile. An edge is drawn only
            // when its scale is positive: wh 62 gives wk = 58982 / 65535 = 0, so the top and
            // bottom edges are skipped, while wh 66 gives wk = 100.
            d = ( wh - 31 - 31 ) * 65535 / 4 ;
            hh = ( ht - 31 - 31 ) * 65535 / 4 ;
            wk = ( d * 100 + 58982 ) / 65535 ;
            h = ( hh * 100 + 58982 ) / 65535 ;
            if ( wk > 0 ) {
        		draw_ptn_sub2( app, 339, x + KEY_DIR_17, y, wk, 100, 0, 100, 100, 0, 0, 0, 0, 0, 0 ) ;
        		draw_ptn_sub2( app, 341, x + KEY_DIR_17, y + ht - KEY_DIR_21, wk, 100, 0, 100, 100, 0, 0, 0, 0, 0, 0 ) ;
        	}
        	if ( h > 0 ) {
        		draw_ptn_sub2( app, 340, x, y + KEY_DIR_17, 100, h, 0, 100, 100, 0, 0, 0, 0, 0, 0 ) ;
        		draw_ptn_sub2( app, 342, x + wh - KEY_DIR_21, y + KEY_DIR_17, 100, h, 0, 100, 100, 0, 0, 0, 0, 0, 0 ) ;
        	}
        	draw_ptn_sub2( app, 335, x, y, 100, 100, 0, 100, 100, 0, 0, 0, 0, 0, 0 ) ;
        	draw_ptn_sub2( app, 336, x + wh - KEY_DIR_21, y, 100, 100, 0, 100, 100, 0, 0, 0, 0, 0, 0 ) ;
        	draw_ptn_sub2( app, 338, x + wh - KEY_DIR_21, y + ht - KEY_DIR_21, 100, 100, 0, 100, 100, 0, 0, 0, 0, 0, 0 ) ;
        	draw_ptn_sub2( app, 337, x, y + ht - KEY_DIR_21, 100, 100, 0, 100, 100, 0, 0, 0, 0, 0, 0 ) ;
        } else if ( ( mode & SYS_KEY_BUTTON_OFF ) != 0 ) {
        	
        } else if ( ( mode & USER_KEY_BUTTON_MAX ) != 0 ) {	//SAアイコン背景
        	// 1064960 is 1048576 | 16384, so either brightness bit tints the fill. Each channel is
        	// scaled by otDrw and masked to 0–255, and the result is combined with alpha byte
        	// 0x7f.
        	if ( ( mode & 1064960 ) != 0 ) {
    			fillRectRGB( x, y, wh, ht, 
    				(int)(255 * otDrw / 100 & 255     )|
    				(int)(124 * otDrw / 100 & 255) <<  8|
    				(int)( 93 * otDrw / 100 & 255) << 16|
    				(int)0x7f000000, 0, 1 ) ;
        	} else {
    			fillRectRGB( x, y, wh, ht, 
    				0x7f000000, 0, 1 ) ;
        	}
   		}
	} //window_draw()

	//ネームウインドウを描画
	private void name_window_draw( GameLib app, int x, int y, int wh, int ht ) {
		// Width is fixed by language (366 or 414) and height is KEY_DIR_ANA_ALL3. The window uses
		// the gradient style (mode 1) with colour row 1 at full alpha.
		if ( japan ) {
			window_draw( app, x, y, 366, KEY_DIR_ANA_ALL3, 1, 1, 100 ) ;
		} else {
			window_draw( app, x, y, 414, KEY_DIR_ANA_ALL3, 1, 1, 100 ) ;
		}
	}

	//メッセージウインドウを描画
	private void msg_window_draw( GameLib app, int x, int y, int mode ) {
		int		d, w, png_no ;
		
		// Draws a 160-pixel-high gradient across the screen width, then the same bar pattern along
		// its top edge and at 4 pixels above its bottom.
		fillRectGradationRGB( 
				x, y, 
				screen_width, 160, 
				0x385a46, 
				0x1e332a, 
				70, 70, 0
		) ;
		
		// With screen_width 960: d = 62913600 / 948 = 66364 and w = 6695382 / 65535 = 102, i.e. a
		// 102% stretch.
		d = screen_width * 65535 / 948 ;
		w = ( d * 100 + 58982 ) / 65535 ;
		png_no = (int)SYS_KEY_BUTTON_ON ;
        draw_ptn_sub( app, png_no, x, y, w, 100, 0 ) ;
        draw_ptn_sub( app, png_no, x, y + 160 - 4, w, 100, 0 ) ;
	} //msg_window_draw()

    //選択肢ウインドウを描画
	private void sel_window_draw( GameLib app, int x, int y, string[] str_tbl, string[] btn_str_tbl, int sel_max, int sel, int key_start, int key_add ) {
		// Passing null for the enable table makes every button enabled.
		sel_window_draw_sub( app, x, y, str_tbl, btn_str_tbl, null, sel_max, sel, key_start, key_add ) ;
	} //sel_window_draw()

    //選択肢ウインドウを描画
	private void sel_window_draw_sub( GameLib app, int x, int y, string[] str_tbl, string[] btn_str_tbl, int[] btn_enable_tbl, int sel_max, int sel, int key_start, int key_add ) {
		int			i, j, w, d_rgb, col, s_btn_no ;
		string[]	btn_str ;
        string[]	pt_btn_str = new string[5] ;
        
        // s_btn_no is the row of sel_btn_pos_tbl to use, whose columns are the x start, the button
        // width and the per-button step. It is sel_max − 1, shifted by 5 for party-portrait
        // buttons.
        s_btn_no = sel_max - 1 ;
        // "%P" or "%P2" replaces the labels with one entry per party member. Under "%P2", a member
        // whose scr_hensu[269 + i] is 0 gets "%P0", which draws dimmed. Only five slots exist, and
        // sel_max must not exceed the member count, since unfilled slots stay null.
        if ( btn_str_tbl[0] == "%P" || btn_str_tbl[0] == "%P2" ) {
        	j = player_num_get( app ) ;
        	for ( i = 0 ; i < j ; i ++ ) {
				if ( btn_str_tbl[0] == "%P2" && app.scr_hensu[269 + i] == 0 ) {
					pt_btn_str[i] = "%P0" ;
				} else {
					pt_btn_str[i] = "%P" ;
				}
        	}
			btn_str = pt_btn_str ;
			s_btn_no += 5 ;
        } else {
        	btn_str = btn_str_tbl ;
        }
		// The panel is fixed at 944×230 in the message style with colour 5. Prompt lines are drawn
		// at x 480, stepping down KEY_DIR_18 pixels per line.
		window_draw( app, x, y, 944, 230, 8, 5, 100 ) ;
        __setColor( app, 0xFFFFFF ) ;
        setShadowColor( app, 0 ) ;
		for ( i = 0 ; i < str_tbl.Length ; i ++ ) {
			drawString_sub( app, str_tbl[i], 480, y + KEY_DIR_8 + i * KEY_DIR_18, 9 ) ;
		}
		for ( i = 0 ; i < sel_max ; i ++ ) {
			__setColor( app, 0xFFFFFF ) ;
			col = 0 ;
			// d_rgb starts as the small-window style bit. Adding 0x4000 (16384) for the cursor
			// makes window_draw take its brightness from icade_col_par_get.
			d_rgb = (int)KEY_DIR_2 ;
			w = 100 ;
			if ( i == sel && app.sys_save[KEY_DIR_17] != 0 ) {	//通路パッドを接続していないときは表示しない
				col = 4 ;
				d_rgb |= 0x4000 ;	//カーソル移動時は小窓色つける
				__setColor( app, 0xFFFF00 ) ;
			}
			// A disabled button gets reduced alpha and grey text, and below it gets no hit area.
			if ( btn_enable_tbl != null && btn_enable_tbl[i] != 0 ) {
				w = (int)KEY_DIR_ANA_ALL ;
				__setColor( app, 0x949494 ) ;
			}
			if ( btn_str[i].IndexOf("%P") >= 0 ) {	//PT画像対応
				if ( btn_str[i] == "%P0" ) {
					w = (int)KEY_DIR_ANA_ALL ;
					__setColor( app, 0x949494 ) ;
				}
				// For portrait buttons, w becomes a variant code for menu_bup_draw_sub: 0 for
				// full, 1 for reduced, 2 for highlighted full and 3 for highlighted reduced. col
				// carries the brightness used for pattern 226.
				if ( ( d_rgb & 0x4000 ) != 0 ) {
					col = icade_col_par_get() ;
					if ( w == 100 ) {
						w = 2 ;
					} else {
						w = 3 ;
					}
				} else {
					col = w ;
					if ( w == 100 ) {
						w = 0 ;
					} else {
						w = 1 ;
					}
				}
				draw_ptn_sub2( app, (int)226, x + sel_btn_pos_tbl[s_btn_no, 0] + i * sel_btn_pos_tbl[s_btn_no, 2], y + 124, 100, 100, 0, 100, col, 0, 0, 0, 0, 0, 0 ) ;
				menu_bup_draw_sub( app, x + sel_btn_pos_tbl[s_btn_no, 0] + i * sel_btn_pos_tbl[s_btn_no, 2], y + 124, app.scr_hensu[269 + i], 7, 0, w, 0, -1 ) ;
				// From here d_rgb is reused as a marker: 1 for a portrait button and 0 for a text
				// button. It selects a 90- or 70-pixel hit height below.
				d_rgb = (int)1 ;
			} else {
				window_draw( app, x + sel_btn_pos_tbl[s_btn_no, 0] + i * sel_btn_pos_tbl[s_btn_no, 2], y + 123,	sel_btn_pos_tbl[s_btn_no, 1], 70, d_rgb, col, w ) ;
				drawString_sub( app, btn_str[i], x + sel_btn_pos_tbl[s_btn_no, 0] + i * sel_btn_pos_tbl[s_btn_no, 2] + sel_btn_pos_tbl[s_btn_no, 1] / 2, y + 123 + KEY_DIR_10, 9 ) ;
				d_rgb = (int)0 ;
			}
			// A key_start of -1 registers no hit areas. Key ids count up from key_start, or down
			// when key_add is nonzero; for example, key_start 10 with three buttons and key_add 1
			// gives ids 10, 9 and 8.
			if ( key_start != -1 ) {
				if ( btn_enable_tbl == null || btn_enable_tbl[i] == 0 ) {
					if ( d_rgb == 0 ) {
						if ( key_add == 0 ) {
							sys_key_req( key_start + i, x + sel_btn_pos_tbl[s_btn_no, 0] + i * sel_btn_pos_tbl[s_btn_no, 2], y + 123, sel_btn_pos_tbl[s_btn_no, 1], 70, (int)1, (int)2 ) ;
						} else {
							sys_key_req( key_start - i, x + sel_btn_pos_tbl[s_btn_no, 0] + i * sel_btn_pos_tbl[s_btn_no, 2], y + 123, sel_btn_pos_tbl[s_btn_no, 1], 70, (int)1, (int)2 ) ;
						}
					} else {
						if ( key_add == 0 ) {
							sys_key_req( key_start + i, x + sel_btn_pos_tbl[s_btn_no, 0] + i * sel_btn_pos_tbl[s_btn_no, 2], y + 123, sel_btn_pos_tbl[s_btn_no, 1], 90, (int)1, (int)2 ) ;
						} else {
							sys_key_req( key_start - i, x + sel_btn_pos_tbl[s_btn_no, 0] + i * sel_btn_pos_tbl[s_btn_no, 2], y + 123, sel_btn_pos_tbl[s_btn_no, 1], 90, (int)1, (int)2 ) ;
						}
					}
				}
			}
		}
	} //sel_window_draw_sub()
	
    //ゴック実行
    private void cock_disp( GameLib app ) {
        // Runs the per-frame overlay pass in a fixed order: cock_wrt output, optional full-screen
        // fill, battle status canvas flush, effects, status frame, map name, top messages and
        // message history.
        int		rgb ;
        int		d ;
        
        if ( app.map_rewrite_flg != (byte)0 ) {
            app.map_rewrite_flg = (byte)0 ;
        }

        // Pending cptDrw bits are saved and cleared so that cock_wrt can set new ones. Saved bits
        // that cock_wrt does not return are then restored. For example, d = 0110 and a return of
        // 0010 keeps 0100 plus anything set during the call.
        d = app.cptDrw ;        
        app.cptDrw = 0 ;
        rgb = cock_wrt( app, d ) ;
        app.cptDrw |= d & ~(rgb) ;
        
		// scr_flg[59] values 1 and 5 fill black, and 3 and 6 fill white. Values 5 and 6 cover 960
		// × (480 + screen_ofy), while 1 and 3 cover 960 × 640. Any other nonzero value only sets
		// the colour to black.
		if ( app.scr_flg[59] != (short)0 ) {
			__setColor( app, 0  ) ;	//RGB指定
			if ( app.scr_flg[59] == (short)1 || app.scr_flg[59] == (short)5 ) {
				if ( app.scr_flg[59] == (short)5 ) {
					_fillRect( 0, 0,  960, 480 + screen_ofy  ) ;
				} else {
					_fillRect( 0, 0, 960, 640  ) ;
				}
			} else if ( app.scr_flg[59] == (short)3 || app.scr_flg[59] == (short)6 ) {
				__setColor( app, 0xFFFFFF  ) ;	//RGB指定
				if ( app.scr_flg[59] == (short)6 ) {
					_fillRect( 0, 0,  960, 480 + screen_ofy  ) ;
				} else {
					_fillRect( 0, 0, 960, 640  ) ;
				}
			}
		}
		
        if ( app.btl_pha == KEY_DIR_3 ) {	//バトル中以外はバトルステータスウィンドウは表示しない
			str_canvas_flush();
        }

        // Effects draw only when efe_draw_flg is nonzero with bit 128 clear.
        if ( app.efe_draw_flg != (byte)0 && ( app.efe_draw_flg & 128 ) == 0 ) {	//演出描画
            efe_draw( app ) ;
        }
        // The status frame is skipped during game phase KEY_DIR_20 and while the history is shown.
        if ( app.gamPha != KEY_DIR_20 && app.rireki_disp_flg == 0 ) { //戦闘ステータス枠描画
            cock_waku_draw( app, 0 ) ;
        }
        // The message history is drawn last in this pass, after the map name and top messages.
        map_name_ctrl( app ) ;					//map_name_ctrl
        if ( app.top_msg_tbl_cnt > 0 ) {		//top用文字表示
            top_msg_draw( app ) ;
        }
        if ( app.rireki_disp_flg != (byte)0 ) {	//メッセージ履歴表示
            rireki_draw( app ) ;
        }
    } //cock_disp()
} //gameSystem
