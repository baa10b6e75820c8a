/*
 * Draws parts of the screen for the partial gameSystem class: a minimap, the messages at the top
 * of the screen and the learned-skill list. It also holds small lookups over the party order, the
 * inventory and the skill tables. mini_map_draw picks the map window that fits the screen and
 * clamps it to the scroll bounds, then passes it to mini_map_write, which blits the map image,
 * registers a touch zone, calls mini_map_parts_set to overlay markers and draws the player dot.
 * Many helpers share app.scr_hensu, where slots 269 onward hold character ids in battle order and
 * other slots are indexed by those ids.
 */
using UnityEngine;
using UnityEngine.UI;

public partial class gameSystem
{
	// ------------------------------------------------------------ 
	/**
	 * ミニマップ表示
	 */
	// ------------------------------------------------------------ 
	private void mini_map_draw( gameSystem.GameLib app )
	{
		int disp_x, disp_y;
		int sx, sy;
		int pos_x, pos_y;
		int sizex, sizey;
		int map_px, map_py;
		int ofx, ofy;
		int[][] corner_tbl = new int[][] {
			new int[] {
				KEY_DIR_SC_UP, 148
			},
			new int[] {
				KEY_DIR_SC_UP, 148
			},
			new int[] {
				KEY_DIR_SC_UP, 148
			},
			new int[] {
				KEY_DIR_SC_UP, 148
			}
		};
		
		int[][] rot_tbl = new int[][] {
			new int[] {
				-1, 0, 3, -1
			},
			new int[] {
				3, 2, -1, -1
			},
			new int[] {
				1, -1, -1, 2
			},
			new int[] {
				-1, -1, 1, 0
			}
		};
		
		// The screen width is rounded up to whole 60-pixel cells, halved, and subtracted from the
		// scroll position so the window is centred on it. For example, a screen_width of 960 gives
		// (960+59)/60 = 16 and 16/2*60 = 480, so disp_x = scr_x - 480, map_px = 1920 and ofx = 32.
		disp_x = app.scr_x - (short)((screen_width + 59) / 60) / 2 * 60;
		disp_y = app.scr_y - (short)((screen_height + 59) / 60) / 2 * 60;
		map_px = (short)((screen_width + 59) / 60) / 2 * 4 * 60;
		map_py = (short)((screen_height + 59) / 60) / 2 * 4 * 60;
		ofx = (short)((screen_width + 59) / 60) / 2 * 4;
		ofy = (short)((screen_height + 59) / 60) / 2 * 4;
		// Full-map mode drops the centring and takes the whole scroll range: the origin is the
		// scroll minimum, the extent is max minus min, and ofx/ofy become that extent in 60-pixel
		// cells.
		if( app.map_full_flg != 0 )
		{
			disp_x = app.scr_min_x;
			disp_y = app.scr_min_y;
			map_px = app.scr_max_x - disp_x;
			map_py = app.scr_max_y - disp_y;
			ofx = map_px / 60;
			ofy = map_py / 60;
		}
		
		// お約束
		if( disp_x < app.scr_min_x )
		{
			// Clamping keeps the window inside the scroll range, first at the left edge and then
			// at the right.
			disp_x = app.scr_min_x;
		}
		else if( disp_x > app.scr_max_x - map_px )
		{
			// If the window runs past the right edge it is pulled back so that it ends at
			// scr_max_x. It falls back to scr_min_x when the window is wider than the range: for
			// example, a scr_max_x of 1000 with a map_px of 1920 gives a negative difference, so
			// the window starts at scr_min_x.
			if( app.scr_max_x - map_px < 0 )
			{
				disp_x = app.scr_min_x;
			}
			else if( app.scr_max_x - map_px < app.scr_min_x )
			{
				disp_x = app.scr_min_x;
			}
			else
			{
				disp_x = app.scr_max_x - map_px;
			}
		}
		
		// The same clamp applies vertically, using map_py and the y scroll bounds.
		if( disp_y < app.scr_min_y )
		{
			disp_y = app.scr_min_y;
		}
		else if( disp_y > app.scr_max_y - map_py )
		{
			if( app.scr_max_y - map_py < 0 )
			{
				disp_y = app.scr_min_y;
			}
			else if( app.scr_max_y - map_py < app.scr_min_y )
			{
				disp_y = app.scr_min_y;
			}
			else
			{
				disp_y = app.scr_max_y - map_py;
			}
		}
		
		// The size in cells starts from ofx/ofy and is then cut to the number of whole map cells
		// in the scroll range. For example, a range of 1200 with map_cel_size 60 gives 20 cells,
		// so a starting ofx of 32 becomes 20.
		sx = 0;
		sy = 0;
		sizex = ofx;
		sizey = ofy;
		if( (app.scr_max_x - app.scr_min_x) / app.map_cel_size < sizex )
		{
			sizex = (app.scr_max_x - app.scr_min_x) / app.map_cel_size;
		}
		if( (app.scr_max_y - app.scr_min_y) / app.map_cel_size < sizey )
		{
			sizey = (app.scr_max_y - app.scr_min_y) / app.map_cel_size;
		}
		
		// 値設定
		if( app.mini_map_wait > 0 )
		{
			// The wait counter steps down before the visibility check, so it keeps counting even
			// while the minimap is hidden.
			app.mini_map_wait--;
		}
		
		// ■ ミニマップ表示しない
		if( app.sys_save[65] == 0 || app.efe_draw_flg != 0 )
		{
			// Nothing is drawn when sys_save[65] is zero or efe_draw_flg is set. No touch zone is
			// registered in that case either.
			return;
		}
		
		// ミニマップの最初の座標の取得
		pos_x = -screen_ofx;
		// Negating the screen offset puts the drawing origin at the visible top-left corner.
		pos_y = -screen_ofy;

		// The arguments are positional: pos_x/pos_y arrive in mini_map_write as map_px/map_py,
		// sx/sy (both 0) arrive as ofx/ofy, and map_rewrite_flg arrives as mode.
		mini_map_write( app, app.map_rewrite_flg, disp_x, disp_y, sizex, sizey, pos_x, pos_y, sx, sy );
	}	
	
	// ------------------------------------------------------------ 
	/**
	 * ミニマップパーツのセット
	 */
	// ------------------------------------------------------------ 
	private void mini_map_parts_set( gameSystem.GameLib app, int sx, int sy, int size_x, int size_y, int map_px, int map_py, int ofx, int ofy )
	{
		int i = 0;
		int x, y;
		int sizex, sizey;
		int col;
		int size;
		
		// Each warp entry with a nonzero flag is converted from world pixels to minimap dots at 3
		// dots per cell. For example, a worp_x of 600 with a cell size of 60 gives 10 cells, which
		// is 30 dots. Rectangles are then tested against the window [sx, sx+size_x) × [sy,
		// sy+size_y).
		for( ; i<app.worp_chr_cnt; i++ )
		{
			if( app.worp_flg[i] != 0 )
			{
				x = app.worp_x[i] / app.map_cel_size * 3;	// 1マスにつき3ドット
				y = app.worp_y[i] / app.map_cel_size * 3;
				sizex = app.worp_atr_size_x[i] / app.map_cel_size * 3;
				sizey = app.worp_atr_size_y[i] / app.map_cel_size * 3;
				
				// The left test uses >=, so a rectangle that ends exactly at sx passes. The clip
				// below then leaves it with zero width.
				if( x + sizex >= sx && x < sx + size_x && y + sizey >= sy && y < sy + size_y )
				{
					// お約束
					if( x < sx )
					{
						// The left overhang is trimmed by moving x to sx and shrinking the width.
						// For example, x=20, sx=30 and sizex=15 give size 10, x=30 and sizex=5.
						size = sx - x;
						x += size;
						sizex -= size;
					}
					else if( x + sizex > sx + size_x )
					{
						// The part past the right edge of the window is cut from the width, and x
						// stays as it is.
						size = x + sizex - (sx + size_x);
						sizex -= size;
					}
					if( y < sy )
					{
						size = sy - y;
						y += size;
						sizey -= size;
					}
					else if( y + sizey > sy + size_y )
					{
						size = y + sizey - (sy + size_y);
						sizey -= size;
					}
					// The rectangle moves from minimap-dot space to screen space: the window
					// origin is subtracted and the minimap's screen position (ofx, ofy) is added.
					x = x - sx + ofx;
					y = y - sy + ofy;
					col = 0x00ff00;
					__setColor(app, col );
					_fillRect( x, y, sizex, sizey );
				}
			}
		}
		
		// Event characters get the same convert, cull and clip steps and the same green fill. Only
		// those with gchr_flg set and gchr_char_type equal to KEY_DIR_SC_UP are drawn, over the
		// first eveChrCnt entries.
		for( i=0; i<app.eveChrCnt; i++ )
		{
			if( app.gchr_flg[i] != 0 && app.gchr_char_type[i] == KEY_DIR_SC_UP )
			{
				x = app.gchr_x[i] / app.map_cel_size * 3;	// 1マスにつき3ドット
				y = app.gchr_y[i] / app.map_cel_size * 3;
				sizex = app.gchr_atr_size_x[i] / app.map_cel_size * 3;
				sizey = app.gchr_atr_size_y[i] / app.map_cel_size * 3;
				
				if( x + sizex >= sx && x < sx + size_x && y + sizey >= sy && y < sy + size_y )
				{
					// お約束
					if( x < sx )
					{
						size = sx - x;
						x += size;
						sizex -= size;
					}
					else if( x + sizex > sx + size_x )
					{
						size = x + sizex - (sx + size_x);
						sizex -= size;
					}
					if( y < sy )
					{
						size = sy - y;
						y += size;
						sizey -= size;
					}
					else if( y + sizey > sy + size_y )
					{
						size = y + sizey - (sy + size_y);
						sizey -= size;
					}
					x = x - sx + ofx;
					y = y - sy + ofy;
					col = 0x00ff00;
					__setColor(app, col );
					_fillRect( x, y, sizex, sizey );
				}
			}
		}
	}
	
	// ------------------------------------------------------------ 
	/**
	 * ミニマップの描画
	 */
	// ------------------------------------------------------------ 
	private void mini_map_write( gameSystem.GameLib app, int mode, int sx_base, int sy_base, int sizex, int sizey, int map_px, int map_py, int ofx, int ofy )
	{
		int x, y, size_x, size_y;
		int px, py;
		int temp_reverse = app.scr_hensu[90];
		
		// With no map loaded or image slot 57 set to -1, the method returns before drawing. The
		// touch zone and the markers are skipped as well.
		if( app.map_size_x == 0 || shared_data.all_img[57] == -1 )
		{
			return;
		}

		// The window origin is split into a whole-cell index and a pixel remainder. For example,
		// with cells of 60, a sx_base of 1250 gives px 20 and x 50, so the source dot is 20*3 +
		// 50/20 = 62.
		px = sx_base / app.map_cel_size;
		py = sy_base / app.map_cel_size;
		x = sx_base % app.map_cel_size;
		y = sy_base % app.map_cel_size;
		
		// The window size in cells is recomputed here from the screen size or the full scroll
		// range, so the sizex/sizey arguments do not change the result.
		sizex = (short)((screen_width + 59) / 60) / 2 * 4;
		sizey = (short)((screen_height + 59) / 60) / 2 * 4;
		if( app.map_full_flg != 0 )
		{
			sizex = ( app.scr_max_x - app.scr_min_x ) / 60;
			sizey = ( app.scr_max_y - app.scr_min_y ) / 60;
		}
		size_x = sizex;		// 描画ミニマップのサイズ
		size_y = sizey;
		// The size is trimmed so the window stops at the last map cell. For example, a scr_max_x
		// of 3000 with cells of 60 gives 50 cells, so px 40 with size 32 becomes size 10.
		if( px + size_x > app.scr_max_x / app.map_cel_size )
		{
			size_x = app.scr_max_x / app.map_cel_size - px;
		}
		if( py + size_y > app.scr_max_y / app.map_cel_size )
		{
			size_y = app.scr_max_y / app.map_cel_size - py;
		}
		
		// The map image holds 3 dots per cell. A region of size_x*3 by size_y*3 dots, starting at
		// the window's dot position, is drawn at the screen point map_px+ofx*3, map_py+ofy*3.
		SprReqSub( shared_data.all_img[57], map_px + ofx * 3, map_py + ofy * 3, px * 3 + x / 20, py * 3 + y / 20, size_x * 3, size_y * 3, 0, 0, 100, 100, 0, -1, 0, 75, 100 );
		
		// 触れる範囲
		if( app.map_full_flg == 0 )
		{
			// Touch zone 14 covers just the drawn map normally and the whole screen in full-map
			// mode. The marker pass then overlays warps and characters on the same source window
			// and screen position.
			sys_key_req( 14, map_px + ofx * 3, map_py + ofy * 3,  size_x * 3, size_y * 3, 1, 2 );
		}
		else
		{
			sys_key_req( 14, -screen_ofx, -screen_ofy,  screen_width, screen_height, 1, 2 );
		}
		
		// パーツ設定
		mini_map_parts_set( app, px * 3 + x / 20, py * 3 + y / 20, size_x * 3, size_y * 3, 0, 0, map_px + ofx * 3, map_py + ofy * 3 );
		
		// 現在位置
		if( app.map_stop_err_flg != 0 )
		{
			__setColor(app, 0x413019 );
		}
		// The red 3×3 dot marks character v2_scr_chr. Its offset from the window origin is
		// converted like the map: whole cells times 3, plus the remainder divided by 20. For
		// example, an offset of 130 with cells of 60 gives 2*3 + 10/20 = 6 dots. It is drawn last,
		// so it sits on top of the markers.
		__setColor(app, 0xff0000 );
		_fillRect( map_px + ofx*3 + (app.gchr_x[app.v2_scr_chr] - sx_base) / app.map_cel_size*3 + (app.gchr_x[app.v2_scr_chr] - sx_base) % app.map_cel_size / 20, map_py + ofy * 3 + (app.gchr_y[app.v2_scr_chr] - sy_base) / app.map_cel_size * 3 + (app.gchr_y[app.v2_scr_chr] - sy_base) % app.map_cel_size / 20, 3, 3 );
	}
	
	// ------------------------------------------------------------ 
	/**
	 * ミニマップの +ポイント設定
	 */
	// ------------------------------------------------------------ 
	private void mini_map_point_set( gameSystem.GameLib app, int x, int y, int size_x, int size_y, int mode )
	{
	}
	
	// ------------------------------------------------------------ 
	/**
	 * マイナス描画
	 */
	// ------------------------------------------------------------ 
	private void minus_draw_str( gameSystem.GameLib app, int x, int y, int num, int mode, int type, int ofs )
	{
		int i;
		// mode picks the half-width (0) or full-width (1) minus sign, so only 0 and 1 are valid
		// indexes.
		string[] str = new string[] {
			"-", "－"
		};
		
		// num copies are drawn stepping left by ofs: num 3 with ofs 10 draws at x, x-10 and x-20.
		// A num of 0 or less draws nothing.
		for( i=0; i<num; i++ )
		{
			drawString_sub( app, str[mode], x-i*ofs, y, type );
		}
	}
	
	// ------------------------------------------------------------ 
	/**
	 * ステータス設置アイコンの数
	 */
	// ------------------------------------------------------------ 
	private int st_icon_draw_num_get( gameSystem.GameLib app, int stat, int mode )
	{
		int num = 0;
		int i;
		int[] disp_list = null;

		// In mode 0, four fixed masks each add at most one to the count, however many of their
		// bits are set. Any other mode counts the stat_darw_list entries that share at least one
		// bit with stat.
		if( mode == 0 )
		{
			if((stat & KEY_DIR_3) != 0 ){ num++; }
			if((stat & KEY_DIR_20) != 0 ){ num++; }
			if((stat & 68) != 0 ){ num++; }
			if((stat & 136) != 0 ){ num++; }
		}
		else
		{
			disp_list = stat_darw_list;
			for( i=0; i<disp_list.Length; i++ )
			{
				if((stat & disp_list[i]) != 0 )
				{
					num++;
				}
			}
		}
		return num;
	}
	
	// ------------------------------------------------------------ 
	/**
	 * ステータス設置アイコンの表示
	 */
	// ------------------------------------------------------------ 
	private void stat_icon_draw( gameSystem.GameLib app, int idx, int stat, int x, int y )
	{
	}
	
	// ------------------------------------------------------------ 
	/**
	 * 該当アイテムをインベントリから探してIDX取得
	 */
	// ------------------------------------------------------------ 
	private int have_item_list_idx_get( gameSystem.GameLib app, int item_idx, int mode )
	{
		int i;
		int idx = -1;
		
		// A linear search returns the first slot among the first have_item_list_max entries that
		// holds item_idx, or -1 if there is none. mode is not read.
		for( i=0; i<app.have_item_list_max; i++ )
		{
			if( app.have_item_list[i] == item_idx )
			{
				idx = i;
				break;
			}
		}
		
		return idx;
	}
	
	// ------------------------------------------------------------ 
	/**
	 * 指定アイテム装備中かチェック
	 */
	// ------------------------------------------------------------ 
	private int all_chr_soubi_chk( gameSystem.GameLib app, int item_no, int mode )
	{
		int i, num;
		int cnt = 0;

		// Mode 0 counts the filled party slots through player_num_get, and other modes use
		// btl_ply_max. chr_soubi_chk results are summed for indexes 0 to num-1.
		if( mode == 0 )
		{
			num = player_num_get( app );
		}
		else
		{
			num = app.btl_ply_max;
		}
		
		for( i=0; i<num; i++ )
		{
			cnt += chr_soubi_chk( app, i, item_no );
		}
		
		return cnt;
	}
	
	// ------------------------------------------------------------ 
	/**
	 * エースの指定アイテム装備中かチェック
	 */
	// ------------------------------------------------------------ 
	private int ace_soubi_chk( gameSystem.GameLib app, int idx, int item_no )
	{
		int cnt = 0;
		
		// The check runs outside battle, or in battle only for a position below btl_ply_max. The
		// position is turned into a character id through scr_hensu[269+idx], and two per-character
		// slots (bases 530 and 466) are compared, so the result is 0, 1 or 2.
		if( app.battle_flg == false || idx < app.btl_ply_max )
		{
			if( app.scr_hensu[530+app.scr_hensu[269+idx]] == item_no ){ cnt++; }
			if( app.scr_hensu[466+app.scr_hensu[269+idx]] == item_no ){ cnt++; }
		}
		
		return cnt;
	}
	
	// ------------------------------------------------------------ 
	/**
	 * トップメッセージ描画
	 */
	// ------------------------------------------------------------ 
	private void top_msg_draw( gameSystem.GameLib app )
	{
		int i, j;
		
		// Each call resets both key idle counters and the message draw counts before the slots are
		// processed.
		app.not_key_zero_cnt_time = 3;
		app.key_zero_cnt_time = 0;
		
		app.scr_msg_draw_cnt_old = app.scr_msg_draw_cnt = 0;
		
		// A slot is free when column 0 holds 9999. Column 5 is a delay, and column 6 counts the
		// calls left to show the message. Both counters freeze while rireki_disp_flg is set.
		for( i=0; i<KEY_DIR_16; i++ )
		{
			if( app.top_msg_tbl[i][0] != 9999 )
			{
				// ■ 待ち中
				if( app.top_msg_tbl[i][5] > 0 )
				{
					if( app.rireki_disp_flg == 0 )
					{
						app.top_msg_tbl[i][5]--;
					}
				}
				else
				{
					if( app.top_msg_tbl[i][6] > 0 )
					{
						// The text style j defaults to 4. It is cleared when flag bit 2 is set,
						// and bit 1 of the flags is then ORed in, so flags 3 give a j of 1.
						j = 4;
						setHutiColor(app, (0) );
						if(( app.top_msg_tbl[i][4] & 2 ) != 0 )
						{
							j = 0;
						}
						if(( app.top_msg_tbl[i][4] & 1 ) == 1 )
						{
							j |= ( 1 );
							setHutiColor(app, (0) );
						}
						
						int r, g, b, fade_col = 96;
						
						// フェードイン
						if((( app.top_msg_tbl[i][7] - app.top_msg_tbl[i][6] ) / 3 ) == 0 || app.top_msg_tbl[i][6] <= 3 )
						{
							r = ( ( top_msg_col_tbl[(int)app.top_msg_tbl[i][3]] >> KEY_DIR_2 ) & 255 ) * KEY_DIR_19 / 100;
							g = ( ( top_msg_col_tbl[(int)app.top_msg_tbl[i][3]] >> 8 ) & 255 ) * KEY_DIR_19 / 100;
							b = ( top_msg_col_tbl[(int)app.top_msg_tbl[i][3]] & 255 ) * KEY_DIR_19 / 100;
							__setColor(app, ( r << KEY_DIR_2 ) | ( g << 8 ) | b );
							fade_col = KEY_DIR_17;
						}
						else if((( app.top_msg_tbl[i][7] - app.top_msg_tbl[i][6] ) / 3 ) == 1 || app.top_msg_tbl[i][6] <= 6 )
						{
							r = ( ( top_msg_col_tbl[(int)app.top_msg_tbl[i][3]] >> KEY_DIR_2 ) & 255 ) * 66 / 100;
							g = ( ( top_msg_col_tbl[(int)app.top_msg_tbl[i][3]] >> 8 ) & 255 ) * 66 / 100;
							b = ( top_msg_col_tbl[(int)app.top_msg_tbl[i][3]] & 255 ) * 66 / 100;
							__setColor(app, ( r << KEY_DIR_2 ) | ( g << 8 ) | b );  
							fade_col = 63;
						}
						else
						{
							//　表示中
							__setColor(app, top_msg_col_tbl[(int)app.top_msg_tbl[i][3]] );
						}

						// When scr_flg[179] is 1, a band is filled behind the line, its shade
						// taken from fade_col. It is 960 wide from x 0, or the full screen width
						// from -screen_ofx when the screen is offset.
						if( app.scr_flg[179] == 1 )
						{
							int top_on_offset = 0, top_on_width = 960;
							
							if( screen_ofx != 0 )
							{
								top_on_offset = -screen_ofx;
								top_on_width = screen_width;
							}
							fillRectRGB( top_on_offset, app.top_msg_tbl[i][1] - 4, top_on_width, KEY_DIR_30, 0 | (( fade_col & 255 ) << KEY_DIR_10), 0, 1 );
						}
						
						// The font is switched only for the message text and set back afterwards,
						// so later drawing keeps the KEY_DIR_10 font.
						setFont(0, KEY_DIR_18 );
						drawString_sub(app, get_pname_chg(app, app.top_msg[(int)app.top_msg_tbl[i][2]]), (int)(app.top_msg_tbl[i][0] ), (int)(app.top_msg_tbl[i][1] ), j);
						setFont(0, KEY_DIR_10 );
						
						if( app.rireki_disp_flg == 0 )
						{
							app.top_msg_tbl[i][6]--;
						}
					}
					
					// When the count reaches zero, the text goes to the message history through
					// save_now_scr_msg and msg_rireki_set. The idle counter is set to 300, the
					// slot is freed with 9999, and top_msg_tbl_cnt drops by one.
					if( app.top_msg_tbl[i][6] == 0 )
					{
						app.keep_scr_name = "";
						app.save_now_scr_msg[0] = "";
						app.save_now_scr_msg[1] = get_pname_chg(app, app.top_msg[i]);
						for( j=2; j<4; j++ )
						{
							app.save_now_scr_msg[j] = "";
						}

						msg_rireki_set(app);
						
						app.not_key_zero_cnt_time = 300;
						app.key_zero_cnt_time = 0;
						
						app.top_msg_tbl[i][0] = 9999;
						app.top_msg[i] = "";
						app.top_msg_tbl_cnt--;
					}
				}
			}
		}
	}
	
	// ------------------------------------------------------------ 
	/**
	 * バトルならびの中で何番目か、味方用
	 */
	// ------------------------------------------------------------ 
	private int btl_narabi_idx_get( gameSystem.GameLib app, int chr )
	{
		int i;
		int number = 0;

		// Only the first four order slots are searched. A character that is not found returns 0,
		// the same as the first slot; btl_narabi_idx_get2 returns -1 instead.
		for( i=0; i<4; i++ )
		{
			if( app.scr_hensu[269+i] == chr )
			{
				number = i;
				break;
			}
		}
		
		return number;
	}
	
	// ------------------------------------------------------------ 
	/**
	 * バトルならびの中で何番目か、敵用、見つからないときは-1
	 */
	// ------------------------------------------------------------ 
	private int btl_narabi_idx_get2( gameSystem.GameLib app, int chr )
	{
		int i;
		int number = -1;
		 
		for( i=0; i<4; i++ )
		{
			if( app.scr_hensu[269+i] == chr )
			{
				number = i;
				break;
			}
		}
		
		return number;
	}
	
	// ------------------------------------------------------------ 
	/**
	 * 供給行動・供給行動パラメータをセット
	 */
	// ------------------------------------------------------------ 
	private void semi_auto_dat_set( gameSystem.GameLib app, int idx, int koudou, int dat )
	{
		if( app.time_stop_flg == 0 )
		{
			// The write is skipped while time_stop_flg is set. The order position idx is turned
			// into a character id, and both values are stored per character with a short cast. For
			// example, idx 1 with slot 270 holding 3 writes to 987 and 995.
			app.scr_hensu[984+app.scr_hensu[269+idx]] = (short)koudou;
			app.scr_hensu[992+app.scr_hensu[269+idx]] = (short)dat;
		}
	}
	
	// ------------------------------------------------------------ 
	/**
	 * 特技ポジションにデータをセット
	 */
	// ------------------------------------------------------------ 
	private void skl_pos_dat_set( gameSystem.GameLib app, int idx, int itemidx )
	{
		// idx is an order position that is turned into a character id, while chr_skl_pos_dat_reset
		// takes the character id directly. skl_pos_dat_get reads the same slot.
		app.scr_hensu[SYS_KEY_BUTTON_MOVE+app.scr_hensu[269+idx]] = (short)itemidx;
	}
	
	// ------------------------------------------------------------ 
	/**
	 * 特技ポジションにセットされているデータキャンセル
	 */
	// ------------------------------------------------------------ 
	private void chr_skl_pos_dat_reset( gameSystem.GameLib app, int chr )
	{
		app.scr_hensu[SYS_KEY_BUTTON_MOVE+chr] = 0;
	}
	
	// ------------------------------------------------------------ 
	/**
	 * 特技ポジションにセットされているデータ取得
	 */
	// ------------------------------------------------------------ 
	private int skl_pos_dat_get( gameSystem.GameLib app, int idx )
	{
		return app.scr_hensu[SYS_KEY_BUTTON_MOVE+app.scr_hensu[269+idx]];
	}
	
	// ------------------------------------------------------------ 
	/**
	 * アイテムレア先頭idx
	 */
	// ------------------------------------------------------------ 
	private int bitem_idx_start_get( gameSystem.GameLib app, int mode )
	{
		int sta = 0;
		int end = 8;
		
		// itemIdx is rounded down to a multiple of 8 to get the page start, so 19 gives 16. Values
		// below 8 give 0. mode is not read.
		if( app.itemIdx >= end )
		{
			sta = app.itemIdx / end * end;
		}
		
		return sta;
	}
	
	// ------------------------------------------------------------ 
	/**
	 * 回復
	 */
	// ------------------------------------------------------------ 
	private int heel_hp_damage_get( gameSystem.GameLib app, int use_chr_mnd, int skl_no, int idx )
	{
		int w;
		int t;
		int mini;
		int maxi;
		
		// The amount is column 7 times use_chr_mnd divided by 100: 150 and 40 give 60. When column
		// 11 is not -1, it is clamped to 0 through column 11 times 10, so a column 11 of 5 caps it
		// at 50.
		t = skill_data_tbl[skl_no][7];
		maxi = skill_data_tbl[skl_no][11] * 10;
		mini = 0;
		w = t * use_chr_mnd / 100;
		
		if( skill_data_tbl[skl_no][11] != -1 )
		{
			if( w < mini )
			{
				w = mini;
			}
			
			if( w > maxi )
			{
				w = maxi;
			}
		}
		
		return w;
	}
	
	// ------------------------------------------------------------
	/**
	 * 習得済みスキル描画
	 */
	// ------------------------------------------------------------
	private void chr_skill_draw( gameSystem.GameLib app, int m_mode )
	{
		int i, x, y, mode, time, j, icon, p;
		int col = 0;
		int num = 0, dmg;
		int memo_num = 0, col_idx = 1;
		int page_space_spd = 8;
		int ofs_y = 0;
		int list_mode = 0;
		
		// The three icon ids are indexed by the values in use_zoku_tbl.
		int[] zoku_icon_tbl = new int[] {
			147, 148, 149
		};
		
		// mode holds the shown character's id, which is used to pick patterns and scr_hensu slots
		// below. x is reused as scratch later.
		mode = app.scr_hensu[269+app.show_chr];
		x = app.show_chr;
		p = app.itemIdxSta;
		
		// バトル中
		if( m_mode == 0 || m_mode == 1 )
		{
			// m_mode sets the layout. page_space_spd is the entry count per page, 8 normally and 6
			// when the detail pane shows; col_idx is passed to the list as its colour set.
			// memo_num drops to 0 when mnuFlg bit 8192 is set.
			memo_num = 1;
			if( m_mode == 0 )
			{
				col_idx = 2;
				
				// マルチパーティ記憶中
				if( ( app.mnuFlg & 8192 ) != 0 )
				{
					memo_num = 0;
				}
			}
			else if( m_mode == 1 )
			{
				list_mode = 1;
				
				// 選択時の内容変更
				if( app.selBtl == 2 )
				{
					col_idx = 11;
					page_space_spd = 6;
				}
				else if( app.selBtl == 4 )
				{
					col_idx = 2;
				}
			}
		}
		// システムメニュー
		else if( m_mode == 4 )
		{
			page_space_spd = 8;
			col_idx = 3;
			
			// 選択時の内容変更
			if( app.selSys == 2 )
			{
				col_idx = 11;
				page_space_spd = 6;
				ofs_y = 20;
			}
			
			memo_num = 1;
			if( ( app.mnuFlg & 8192 ) != 0 )
			{
				memo_num = 0;
			}
		}
		// 星スロメニュー
		else if( m_mode == 14 )
		{
			col_idx = 10;
			page_space_spd = 6;
			memo_num = 1;
			ofs_y = 20;
		}
		
		if( m_mode == 1 )
		{
			if( app.selBtl == 4 )
			{
				// The icons are centred on x 448 with a step of 95. For example, with 3 icons, x =
				// 448-94 = 354, so they sit at 354, 449 and 544. The selected one gets a frame,
				// and it pulses when sys_save[KEY_DIR_17] is set and selSys is 0. Touch zones 14+i
				// exist only when there is more than one icon.
				for( i=0; i<app.use_zoku_max; i++ )
				{
					time = 100;
					dmg = 100;
					x = 448 - ( app.use_zoku_max - 1 ) * 47;	// center
					y = 559;
					
					// カード選択中の場合
					if( i == app.selGrp )
					{
						// 決定中の場合
						if( app.sys_save[KEY_DIR_17] != 0 && app.selSys == 0 )
						{
							time = icade_col_par_get();
						}
						window_draw(app, x-6 + i * 95, y-6, 80, 80, 256, 11, 100);
					}
					
					draw_ptn_sub2(app, zoku_icon_tbl[(int)(app.use_zoku_tbl[i])], x + i * 95, y, dmg, dmg, 0, 100, time, 0, 0, 0, 0, 0, 0 );
					
					// プレイヤー操作に反応させる
					if( app.use_zoku_max > 1 )
					{
						sys_key_req(14 + i, x + i * 95, y, get_ptn_width(app, zoku_icon_tbl[(int)(app.use_zoku_tbl[i])] ) * dmg / 100, get_ptn_height(app, zoku_icon_tbl[(int)(app.use_zoku_tbl[i])] ) * dmg / 100, 1, 2 );					
					}
				}
			}
			else if( app.selBtl == 2 )
			{
				// selBtl 2 shows pattern 115. selBtl 1 shows pattern 152 offset by the character
				// id.
				draw_ptn_sub2(app, 115, 448, 559, 100, 100, 0, 100, 100, 0, 0, 0, 0, 0, 0 );
			}
			else if( app.selBtl == 1 )
			{
				draw_ptn_sub2(app, 152 + mode, 448, 559, 100, 100, 0, 100, 100, 0, 0, 0, 0, 0, 0 );
			}
		}
		else if( m_mode != 4 || app.selSys < 2 )
		{
			if( m_mode != 14 )
			{
				if( m_mode != 4 || app.selSys == 0 )
				{
					// Outside battle the same icon row is drawn at y 20. Touch zones are added
					// only when no mnuFlg bit in mask 135274624 is set, no dialog is open and the
					// menu is not sliding.
					for( i=0; i<app.use_zoku_max; i++ )
					{
						time = 100;
						dmg = 100;
						x = 448 - ( app.use_zoku_max - 1 ) * 47;
						y = 20;
						
						// カード選択中の場合
						if( i == app.selGrp )
						{
							// 決定中の場合
							if( app.sys_save[KEY_DIR_17] != 0 )
							{
								if( ( m_mode != 4 && app.selSys == 0 ) || ( m_mode == 4 && app.selPos == 2 ) )
								{
									if( app.dialogFlg == 0 )
									{
										time = icade_col_par_get();
									}
									else
									{
										time = icade_col_par_get_sub( 1, app.diaTim );
									}
								}
							}
							window_draw(app, x-6 + i * 95, y-6, 80, 80, 256, 11, 100);
						}
						
						draw_ptn_sub2(app, zoku_icon_tbl[(int)(app.use_zoku_tbl[i])], x + i * 95, y, dmg, dmg, 0, 100, time, 0, 0, 0, 0, 0, 0 );
						
						// タッチ範囲をセット
						if( ( app.mnuFlg & 135274624 ) == 0 
							// 削除の確認ウィンドウ
							&& app.dialogFlg == 0
							// 特技一覧からウィンドウへ変形しているとき
							&& app.menu_pos_spd_x == 0 )
						{
							sys_key_req(14 + i, x + i * 95, y, get_ptn_width(app,zoku_icon_tbl[i] ) * dmg / 100, get_ptn_height(app,zoku_icon_tbl[i] ) * dmg / 100, 1, 2 );
						}
					}
				}
			}
		}
		
		// ウィンドウページ化
		if( m_mode != 4 || app.selSys < 2 )	// 星スロメニュー && 詳細欄表示時以外
		{
			if( m_mode != 14 )
			{
				if( m_mode == 1 )
				{
					if( app.selBtl != 2 )
					{
						if( app.menu_flick_jump_idx >= 0 )
						{
							// The page count is the entry count divided by the page size, rounded
							// up: 17 entries at 8 per page give 3 pages. The current page comes
							// from menu_flick_jump_idx when it is non-negative, otherwise from
							// itemIdxSta.
							page_window_draw( app, 480, 184, KEY_DIR_14, KEY_DIR_22, ( app.have_item_list_max + page_space_spd - 1 ) / page_space_spd, app.menu_flick_jump_idx / page_space_spd,	0, 960 );
						}
						else
						{
							page_window_draw( app, 480, 184, KEY_DIR_14, KEY_DIR_22, ( app.have_item_list_max + page_space_spd - 1 ) / page_space_spd, app.itemIdxSta / page_space_spd,	app.menu_pos_add_x, 960 );
						}
					}
				}
			}
		}
		
		// 特技一覧
		if( page_space_spd == 6 )
		{
			// The detail layout uses a taller window, raised by ofs_y.
			window_draw(app, 6, 102 - ofs_y, 948, 106, 4, 1, 100 );
		}
		else
		{
			window_draw(app, 6, 102, 948, 74, 4, 1, 100 );
		}
		
		// The drag area covers the whole visible screen.
		drag_area_set(0, -screen_ofx, -screen_ofy, screen_width, screen_height, 0, 0, 0, 0, 0, 0, 0, 0 );
		
		if(( int)(app.have_item_list_max) > 0 )
		{
			if( app.menu_pos_spd_x == 0 )
			{
				// 説明文描画
				if( ( m_mode != 4 && app.selSys == 1 ) || ( m_mode == 4 && app.selPos == 1 && ( page_space_spd != 6 || app.have_item_list[app.itemIdx] != 0 ) ) )
				{
					__setColor(app, 0xffffff );
					setShadowColor(app, 0);
					
					// 詳細欄表示
					if( page_space_spd == 6 )
					{
						if( app.have_item_list[app.itemIdx] != 0 )
						{
							x = (short)((app.have_item_list[app.itemIdx] & 4095) - 1);

							for( j=0; j<2; j++ )
							{
								if( gameSystem.japan )
								{
									drawString_sub( app, skill_setumei_tbl[x*2+j], 480, 111 + j * 32 - ofs_y, 9 );
								}
								else
								{
									drawString_sub( app, e_skill_setumei_tbl[x*2+j], 480, 111 + j * 32 - ofs_y, 9 );
								}
							}

							// 合体アイテム表示
							x = app.scr_hensu[3074+mode*6+app.itemIdx] >> 8 & 255;
							// The slot packs two skill indexes, the high byte and the low byte.
							// For example, 0x0A03 gives 10 and 3, drawn left and right of "＋" at x
							// 280 and 680.
							y = app.scr_hensu[3074+mode*6+app.itemIdx] & 255;
							if( gameSystem.japan )
							{
								drawString_sub( app, skill_name_tbl[x], 280, 175 - ofs_y, 9 );
							}
							else
							{
								drawString_sub( app, e_skill_name_tbl[x], 280, 175 - ofs_y, 9 );
							}
							drawString_sub( app, "＋", 480, 175 - ofs_y, 9 );
							if( gameSystem.japan )
							{
								drawString_sub( app, skill_name_tbl[y], 680, 175 - ofs_y, 9 );
							}
							else
							{
								drawString_sub( app, e_skill_name_tbl[y], 680, 175 - ofs_y, 9 );
							}
							
							// time is reused to hold a field taken from the entry. It picks the
							// stat_bup_start_tbl icon for the right-hand name, while the left-hand
							// name uses the character id.
							time = (short)((app.have_item_list[app.itemIdx] >> KEY_DIR_SC_UP) & KEY_DIR_1);
							
							if( gameSystem.japan )
							{
								// Each icon is placed left of its centred name: the centre minus
								// half the text width minus KEY_DIR_ANA_ALL. A frame pattern 226
								// is drawn under the stat icon.
								draw_ptn_sub( app, 226, 280 - get_str_width( skill_name_tbl[x] ) / 2 - KEY_DIR_ANA_ALL, 171 - ofs_y, KEY_DIR_18, KEY_DIR_18, 0 );
								draw_ptn_sub( app, stat_bup_start_tbl[mode], 280 - get_str_width( skill_name_tbl[x] ) / 2 - KEY_DIR_ANA_ALL, 171 - ofs_y, KEY_DIR_18, KEY_DIR_18, 0 );
								
								draw_ptn_sub( app, 226, 680 - get_str_width( skill_name_tbl[y] ) / 2 - KEY_DIR_ANA_ALL, 171 - ofs_y, KEY_DIR_18, KEY_DIR_18, 0 );
								draw_ptn_sub( app, stat_bup_start_tbl[time], 680 - get_str_width( skill_name_tbl[y] ) / 2 - KEY_DIR_ANA_ALL, 171 - ofs_y, KEY_DIR_18, KEY_DIR_18, 0 );
							}
							else
							{
								draw_ptn_sub( app, 226, 280 - get_str_width( e_skill_name_tbl[x] ) / 2 - KEY_DIR_ANA_ALL, 171 - ofs_y, KEY_DIR_18, KEY_DIR_18, 0 );
								draw_ptn_sub( app, stat_bup_start_tbl[mode], 280 - get_str_width( e_skill_name_tbl[x] ) / 2 - KEY_DIR_ANA_ALL, 171 - ofs_y, KEY_DIR_18, KEY_DIR_18, 0 );
								
								draw_ptn_sub( app, 226, 680 - get_str_width( e_skill_name_tbl[y] ) / 2 - KEY_DIR_ANA_ALL, 171 - ofs_y, KEY_DIR_18, KEY_DIR_18, 0 );
								draw_ptn_sub( app, stat_bup_start_tbl[time], 680 - get_str_width( e_skill_name_tbl[y] ) / 2 - KEY_DIR_ANA_ALL, 171 - ofs_y, KEY_DIR_18, KEY_DIR_18, 0 );
							}
						}
					}
					else
					{
						for( j=0; j<2; j++ )
						{
							if( gameSystem.japan )
							{
								// In the plain layout the entry itself is used as the skill index,
								// with no mask and no minus one.
								drawString_sub( app, skill_setumei_tbl[(int)(app.have_item_list[app.itemIdx])*2+j], 480, 111 + j * 32, 9 );
							}
							else
							{
								drawString_sub( app, e_skill_setumei_tbl[(int)(app.have_item_list[app.itemIdx])*2+j], 480, 111 + j * 32, 9 );
							}
						}
					}
				}
			}
		}
		
		// The list icon state is 2 when memo_num is 0. Otherwise it is 1 when the list is not the
		// focused element for this m_mode, and 0 when it is.
		icon = 0;
		if( memo_num == 0 )
		{
			icon = 2;
		}
		else if( m_mode != 4 && m_mode != 14 && app.selSys != 1
			|| ( m_mode == 4 && app.selPos != 1 ) 
			|| ( m_mode == 14 && app.selOptSta != 0 )  )
		{
			icon = 1;
		}
		
		// Every layout passes the same list data and differs only in geometry. ofs_y is applied
		// only outside the selBtl 2 battle branch.
		if( m_mode != 1 || app.selBtl != 2 )
		{
			if(page_space_spd != 6 )
			{
				if( gameSystem.japan )
				{
					item_list_draw2(app, 86, 221, 383, 74, 404, 80, app.have_item_list, skill_name_tbl, app.itemIdxSta, page_space_spd, app.have_item_list_max, 2, app.itemIdx, icon, col_idx, list_mode, KEY_DIR_5 );
				}
				else
				{
					item_list_draw2(app, 86, 221, 383, 74, 404, 80, app.have_item_list, e_skill_name_tbl, app.itemIdxSta, page_space_spd, app.have_item_list_max, 2, app.itemIdx, icon, col_idx, list_mode, KEY_DIR_5 );
				}
			}
			else
			{
				if( gameSystem.japan )
				{
					item_list_draw2(app, 69, 221 - ofs_y, 400, 102, 404, 111, app.have_item_list, skill_name_tbl, app.itemIdxSta, page_space_spd, app.have_item_list_max, 2, app.itemIdx, icon, col_idx, list_mode, KEY_DIR_5 );
				}
				else
				{
					item_list_draw2(app, 69, 221 - ofs_y, 400, 102, 404, 111, app.have_item_list, e_skill_name_tbl, app.itemIdxSta, page_space_spd, app.have_item_list_max, 2, app.itemIdx, icon, col_idx, list_mode, KEY_DIR_5 );
				}
			}
		}
		else
		{
			if( gameSystem.japan )
			{
				if( page_space_spd != 6 )
				{
					item_list_draw2(app, 86, 221, 383, 74, 404, 80, app.have_item_list, skill_name_tbl, app.itemIdxSta, page_space_spd, app.have_item_list_max, 2, app.itemIdx, icon, col_idx, list_mode, KEY_DIR_5 );
				}
				else
				{
					item_list_draw2(app, 69, 221, 400, 102, 404, 111, app.have_item_list, skill_name_tbl, app.itemIdxSta, page_space_spd, app.have_item_list_max, 2, app.itemIdx, icon, col_idx, list_mode, KEY_DIR_5 );
				}
			}
			else
			{
				if( page_space_spd != 6 )
				{
					item_list_draw2(app, 86, 221, 383, 74, 404, 80, app.have_item_list, e_skill_name_tbl, app.itemIdxSta, page_space_spd, app.have_item_list_max, 2, app.itemIdx, icon, col_idx, list_mode, KEY_DIR_5 );
				}
				else
				{
					item_list_draw2(app, 69, 221, 400, 102, 404, 111, app.have_item_list, e_skill_name_tbl, app.itemIdxSta, page_space_spd, app.have_item_list_max, 2, app.itemIdx, icon, col_idx, list_mode, KEY_DIR_5 );
				}
			}
		}
		
		// ページ横矢印
		if( app.have_item_list_max > page_space_spd )
		{
			// Page arrows appear only when there is more than one page and the menu state for this
			// m_mode selects the list. They wobble by sysTim/4%4 pixels (0 to 3) and register
			// touch zones 12 and 13.
			if( ( m_mode == 14 && ( app.selAsk != 0 || app.selEqu != 0 ) )
				|| ( m_mode == 0 && app.selSys == 1 )
				|| ( m_mode == 4 && app.selPos == 1 )
				|| ( m_mode == 1 && app.selSys == 1 ) )
			{
				draw_ptn_sub2(app, 328, 10 - app.sysTim / 4 % 4, 250, 100, 100, 0, 70, 100, 0, 0, 0, 0, 0, 0 );
				sys_key_req(12, 10, 245,  KEY_DIR_ANA_ALL, KEY_DIR_ANA_ALL, 1, 2 );
				draw_ptn_sub2(app, 329, 900 + app.sysTim / 4 % 4, 250, 100, 100, 0, 70, 100, 0, 0, 0, 0, 0, 0 );
				sys_key_req(13, 895, 245,  KEY_DIR_ANA_ALL, KEY_DIR_ANA_ALL, 1, 2 );
			}
		}
		
		// ワールドマップ
		if( ( app.mnuFlg & 1048576 ) != 0 )
		{
			// When mnuFlg bit 1048576 is set, the world map is drawn over the skill screen.
			// efe_draw follows it when efe_draw_flg is set.
			world_map_show( app );
			
			// 天候系
			if( app.efe_draw_flg != 0 )
			{
				efe_draw(app);
			}
		}
	}
	

	// ------------------------------------------------------------ 
	/**
	 * アイコンID取得
	 */
	// ------------------------------------------------------------ 
	private int get_skill_icon( int skill_no )
	{
		int i;
		int icon_id = -1;
		
		// [アイコンID、先頭スキルNO、末尾スキルNO]
		int[,] icon_tbl = new int[,] {
			{ 147, 0, 10 },
			{ 148, 10, KEY_DIR_6 },
			{ 149, KEY_DIR_6, KEY_DIR_16 },
			
			{ 152, KEY_DIR_16, 74 },
			{ 151, 74, 134 },
			{ 151, 134, 200 },
		};
		
		// The first row whose half-open range [start, end) holds skill_no wins. For example, 12
		// gives 148. Numbers outside every row, such as negative ones or 200 and above, give -1.
		for( i=0; i<icon_tbl.GetLength(0); i++ )
		{
			if( skill_no >= icon_tbl[i,1] && skill_no < icon_tbl[i,2])
			{
				icon_id = icon_tbl[i,0];
				break;
			}
		}

		return icon_id;
	}
	/// <summary>
	/// Works like get_skill_icon with a finer table that splits the KEY_DIR_16 to 74 range into
	/// four rows. Numbers 134 to 199 give 152 here, not 151.
	/// </summary>
	private int get_skill_icon2( int skill_no )
	{
		int i;
		int icon_id = -1;
		
		// [アイコンID、先頭スキルNO、末尾スキルNO]
		int[,] icon_tbl = new int[,] {
			{ 147, 0, 10 },
			{ 148, 10, KEY_DIR_6 },
			{ 149, KEY_DIR_6, KEY_DIR_16 },
			{ 152, KEY_DIR_16, KEY_DIR_27 },
			{ 153, KEY_DIR_27, KEY_DIR_ANA_ALL3 },
			{ 154, KEY_DIR_ANA_ALL3, 63 },
			{ 155, 63, 74 },
			{ 151, 74, 134 },
			{ 152, 134, 200 },
		};
		
		for( i=0; i<icon_tbl.GetLength(0); i++ )
		{
			if( skill_no >= icon_tbl[i,1] && skill_no < icon_tbl[i,2])
			{
				icon_id = icon_tbl[i,0];
				break;
			}
		}
		
		return icon_id;
	}
	
	// ------------------------------------------------------------ 
	/**
	 * プレイヤー人数取得
	 */
	// ------------------------------------------------------------ 
	private int player_num_get( gameSystem.GameLib app )
	{
		int i;
		int cnt = 0;
		
		// The six order slots from 269 are counted wherever they hold a value of zero or more, so
		// negative slots count as empty wherever they sit.
		for( i=0; i<6; i++ )
		{
			if( app.scr_hensu[269+i] >= 0 )
			{
				cnt++;
			}
		}
		
		return cnt;
	}
	
	// ---------------------------------------------------- システムここまで
}
