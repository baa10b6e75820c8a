using UnityEngine;
using UnityEngine.UI;
 
public partial class gameSystem {

	/// <summary>
	/// Draws four 2-pixel lines, each x&gt;&gt;1 wide on either side of screen x 480: white at y
	/// and y+36, black at y+2 and y+38. The alpha byte is 0xff * map_name_alpha / 100, so an alpha
	/// of 50 gives 127 (0x7f).
	/// </summary>
	void map_name_draw(GameLib app, int idx, int x, int x2, int y) {
		__setColor(app, 0xffffff);
		fillRectRGB( 480 - ( x >> 1 ), y, x >> 1, 2, 0xffffff | ((0xff * app.map_name_alpha / 100) & 0xff)  << 24 , 0, 1 );
		fillRectRGB( 480, y, x >> 1, 2, 0xffffff | ((0xff * app.map_name_alpha / 100) & 0xff)  << 24 , 0, 1 );
		fillRectRGB( 480 - ( x >> 1 ), y + 36 , x >> 1, 2, 0xffffff | ((0xff * app.map_name_alpha / 100) & 0xff) << 24 ,0 ,1 );
		fillRectRGB( 480, y + 36, x >> 1, 2, 0xffffff | ((0xff * app.map_name_alpha / 100) & 0xff) << 24 ,0 ,1);

		__setColor(app,  0 );
		fillRectRGB( 480 - (x >> 1 ), y + 2 , x >> 1, 2, 0 | ((0xff * app.map_name_alpha / 100)&0xff) << 24, 0, 1);
		fillRectRGB( 480, y + 2, x >> 1, 2, 0 | ((0xff * app.map_name_alpha / 100)&0xff) << 24, 0, 1);
		fillRectRGB(480 - (x >> 1), y + 32 + 2 + 4, x >> 1, 2, 0 | ((0xff * app.map_name_alpha / 100)&0xff) << 24, 0, 1);
		fillRectRGB(480, y + 32 + 2 + 4, x >> 1, 2, 0 | ((0xff * app.map_name_alpha / 100)&0xff) << 24, 0, 1);
		// Once the name is showing, characters are drawn in mirrored pairs from both ends. Each
		// sits 24 px from the next around x 480, and the offset is scaled by mdct/14 so the name
		// spreads out over time.
		if(app.map_name_cnt >= 1 )
		{
			__setColor(app, app.map_disp_col);
			setHutiColor(app, 0);
			int a;

			int len;
			string str;
			int mdct = app.map_disp_col_time;
			// The clamp caps the spread factor at 13/14. For example, with len 4, a 0 and mdct 13:
			// (0 - 36) * 13 / 14 = -33, so the first character is drawn at x 447.
			if(mdct >= 14)
				mdct = 13;

			if(japan)
			{
				len = map_str[idx].Length;
				for ( a = 0; a < len >> 1; a++ ) {
					str = map_str[idx].Substring(a, 1);
					drawString_sub(app, str,  480 + (a * 24 - (len - 1) * 12) * mdct / 14 , 230, 5 );
					str = map_str[idx].Substring(len - a - 1, 1);
					drawString_sub(app, str,  480 + ((len - a - 1) * 24 - (len - 1) * 12) * mdct / 14 , 230, 5);
				}
				// With an odd length, the middle character is left over by the paired loop and is
				// drawn at the exact centre.
				if ( ( len & 1) != 0) {
					str = map_str[idx].Substring(len >> 1, 1);
					drawString_sub(app, str, 480 , 230, 5);
				}
			}
			else
			{
				setFont(0, 28);

				len = e_map_str[idx].Length;
				for ( a = 0; a < len >> 1; a++ ) {
					str = e_map_str[idx].Substring(a, 1);
					drawString_sub(app, str, 480 + (a * 24 - (len - 1) * 12) * mdct / 14 , 232, 5 );
					str = e_map_str[idx].Substring(len - a - 1, 1);
					drawString_sub(app, str, 480 + ((len - a - 1) * 24 - (len - 1) * 12) * mdct / 14 , 232, 5);
				}
				if ( ( len & 1) != 0) {
					str = e_map_str[idx].Substring(len >> 1, 1);
					drawString_sub(app, str, 480,  232, 5);
				}
			}
		}
		setFont( 0, 32 );
	}

	/// <summary>
	/// Releases the fixed map images and slot 14, which is the first of the monster slots filled by
	/// the map_chr_img_set loaders.
	/// </summary>
	void map_chr_img_free(GameLib app) {
		image_delete(app , 0);
		image_delete(app , KEY_DIR_SC_UP);
		image_delete(app , KEY_DIR_SC_DN);
		image_delete(app , 14);
		image_delete(app , KEY_DIR_1);
		image_delete(app , KEY_DIR_2);
	}

	/// <summary>
	/// Same monster setup as map_chr_img_set, but it does not load the two fixed images into slot 0
	/// and KEY_DIR_SC_UP.
	/// </summary>
	void map_chr_img_set2(GameLib app, int map_num) {
		int a;
		// 9999 marks an empty placement or image slot. The slot search below relies on this
		// marker.
		for ( a = 0; a < 6; a++ ) {
			app.map_mon_put_dat[ a ][ 0 ] = 9999;
		}
		for ( a = 0; a < 3; a++ ) {
			app.map_mon_use_img[ a ] = 9999;
		}
		// Each map row is a list of triples (image id, put value, palette) ended by -1, and at
		// most 6 triples are read. a steps by 3, so a/3 is the placement index.
		for ( a = 0; a / 3 < 6 && map_mon_png_tbl[map_num][ a ] != -1; ) {
			int a3 = 9999 + map_mon_png_tbl[ map_num ][ a ];
			int pal = map_mon_png_tbl[ map_num ][ a + 2 ];

			int pal_no;
			// pal_no is 0 for KEY_ALL_WORK_IDX and pal+1 otherwise. This lets the slot key tell
			// apart the same image used with different palettes, e.g. id 5 with palette 2 gives
			// the key 5 | 3<<8 = 773.
			if ( pal == KEY_ALL_WORK_IDX ) {
				pal_no = 0;
			} else {
				pal_no = pal + 1;
			}
			int a2;
			// Finds the first slot that is empty or already holds this image-and-palette key. If
			// all three slots hold other keys, the else branch stops reading the rest of the
			// table.
			for ( a2 = 0; a2 < 3; a2++ ) {
				if ( app.map_mon_use_img[ a2 ] == 9999 || app.map_mon_use_img[ a2 ] == ( map_mon_png_tbl[ map_num ][ a ] | ( pal_no << 8 ) ) ) {
					break;
				}
			}
			if ( a2 < 3 ) {
				if ( pal != KEY_ALL_WORK_IDX ) {
					// Converts the table palette into the value image_ptn_set_name expects. Ids
					// below 22 use id + pal*16 (id 5, pal 2 gives 37). Ids 22 to 28 ask
					// bos_pal_num_get, and its -1 falls back to KEY_ALL_WORK_IDX. Ids of 29 and
					// above always use KEY_ALL_WORK_IDX.
					if ( map_mon_png_tbl[ map_num ][ a ] < 22 ) {
						pal = 0 + ( a3 - 9999 ) + pal * 16;
					} else if ( map_mon_png_tbl[ map_num ][ a ] < 29 ) {
						pal = bos_pal_num_get( app, map_mon_png_tbl[ map_num ][ a ] - 22, pal );
						if ( pal == -1 ) {
							pal = KEY_ALL_WORK_IDX;
						}
					} else {
						pal = KEY_ALL_WORK_IDX;
					}
				}

				// The image is loaded only into a fresh slot. A placement that matches an existing
				// key reuses that slot without reloading it.
				if ( app.map_mon_use_img[ a2 ] == 9999 ) {
					image_ptn_set_name( app, "set", 14 + a2, (short[])null, -1, a3, pal );
					app.map_mon_use_img[ a2 ] = (short)( map_mon_png_tbl[ map_num ][ a ] | ( pal_no << 8 ) );
				}
				// The placement records the image slot and the table's put value. The slot's
				// pattern entry gets 0, 0, then width and height from get_mon_image_size, then 0,
				// 0.
				app.map_mon_put_dat[ a / 3 ][ 0 ] = (short)( 14 + a2 );
				app.map_mon_put_dat[ a / 3 ][ 1 ] = map_mon_png_tbl[ map_num ][ a + 1 ];
					app.map_mon_pat_tbl[ a2 ][ 0 ] = 0;
					app.map_mon_pat_tbl[ a2 ][ 1 ] = 0;
				app.map_mon_pat_tbl[ a2 ][ 2 ] = (short)get_mon_image_size( a3 - 9999, 0 );
				app.map_mon_pat_tbl[ a2 ][ 3 ] = (short)get_mon_image_size( a3 - 9999, 1 );
					app.map_mon_pat_tbl[ a2 ][ 4 ] = 0;
					app.map_mon_pat_tbl[ a2 ][ 5 ] = 0;
				a += 3;
			} else {
				break;
			}
		}
	}
	
	/// <summary>
	/// Loads the two fixed map images into slot 0 and KEY_DIR_SC_UP, then assigns monster images to
	/// slots 14 to 16 and placements the same way as map_chr_img_set2.
	/// </summary>
	void map_chr_img_set(GameLib app, int map_num) {
		image_ptn_set_name_png( app, "set", 0, (short[])null, -1, 2, KEY_ALL_WORK_IDX );
		image_ptn_set_name_png( app, "set1", KEY_DIR_SC_UP, (short[])null, -1, KEY_DIR_6, KEY_ALL_WORK_IDX );
		int a;
		for ( a = 0; a < 6; a++ ) {
			app.map_mon_put_dat[ a ][ 0 ] = 9999;
		}
		for ( a = 0; a < 3; a++ ) {
			app.map_mon_use_img[ a ] = 9999;
		}
		for ( a = 0; a / 3 < 6 && map_mon_png_tbl[map_num][ a ] != -1; ) {
			int a3 = 9999 + map_mon_png_tbl[ map_num ][ a ];
			int pal = map_mon_png_tbl[ map_num ][ a + 2 ];

			int pal_no;
			if ( pal == KEY_ALL_WORK_IDX ) {
				pal_no = 0;
			} else {
				pal_no = pal + 1;
			}
			int a2;
			for ( a2 = 0; a2 < 3; a2++ ) {
				if ( app.map_mon_use_img[ a2 ] == 9999 || app.map_mon_use_img[ a2 ] == ( map_mon_png_tbl[ map_num ][ a ] | ( pal_no << 8 ) ) ) {
					break;
				}
			}
			if ( a2 < 3 ) {
				if ( pal != KEY_ALL_WORK_IDX ) {
					if ( map_mon_png_tbl[ map_num ][ a ] < 22 ) {
						pal = 0 + ( a3 - 9999 ) + pal * 16;
					} else if ( map_mon_png_tbl[ map_num ][ a ] < 29 ) {
						pal = bos_pal_num_get( app, map_mon_png_tbl[ map_num ][ a ] - 22, pal );
						if ( pal == -1 ) {
							pal = KEY_ALL_WORK_IDX;
						}
					} else {
						pal = KEY_ALL_WORK_IDX;
					}
				}

				if ( app.map_mon_use_img[ a2 ] == 9999 ) {
					image_ptn_set_name( app, "set", 14 + a2, (short[])null, -1, a3, pal );
					app.map_mon_use_img[ a2 ] = (short)( map_mon_png_tbl[ map_num ][ a ] | ( pal_no << 8 ) );
				}
				app.map_mon_put_dat[ a / 3 ][ 0 ] = (short)( 14 + a2 );
				app.map_mon_put_dat[ a / 3 ][ 1 ] = map_mon_png_tbl[ map_num ][ a + 1 ];
					app.map_mon_pat_tbl[ a2 ][ 0 ] = 0;
					app.map_mon_pat_tbl[ a2 ][ 1 ] = 0;
				app.map_mon_pat_tbl[ a2 ][ 2 ] = (short)get_mon_image_size( a3 - 9999, 0 );
				app.map_mon_pat_tbl[ a2 ][ 3 ] = (short)get_mon_image_size( a3 - 9999, 1 );
					app.map_mon_pat_tbl[ a2 ][ 4 ] = 0;
					app.map_mon_pat_tbl[ a2 ][ 5 ] = 0;
				a += 3;
			} else {
				break;
			}
		}
	}

	/// <summary>
	/// Rebuilds the owned list from scratch. First come items 0 to 299 whose flag at 660+id is set
	/// and whose item_dat_tbl type bits include any of 0xb0. Then come the 44 flags from 600,
	/// stored as 300 to 343.
	/// </summary>
	void have_item_list_init(GameLib app) {
		int a;
		int index;
		// The count at 1157 and the local index advance together, so each entry lands at 1158 +
		// its position.
		app.scr_hensu[1157] = (short)( index = 0 );
		for ( a = 0; a < 300; a++ ) {
			if ( app.scr_flg[660 + a] != 0 && (item_dat_tbl[a][0] &  0xb0) != 0 ) {
				app.scr_hensu[1158 + index] = (short)a;
				app.scr_hensu[1157]++;
				index++;
			}
		}
		for ( a = 0; a < 44; a += 1 ) {
			if ( app.scr_flg[600 + a] != 0) {
				app.scr_hensu[1158 + index] = (short)( a + 300 );
				app.scr_hensu[1157]++;
				index++;
			}
		}
	}

	/// <summary>
	/// Linear scan of the first scr_hensu[1157] entries. Returns 1 on the first match and 0
	/// otherwise.
	/// </summary>
	int have_item_list_chk(GameLib app,  int item_no) {
		int a;
		int ret = 0;
		for ( a = 0; a < app.scr_hensu[1157]; a++ ) {
			if ( app.scr_hensu[1158+a] == item_no ) {
				ret = 1;
				break;
			}
		}
		return ret;
	}
	
	/// <summary>
	/// Appends without checking for duplicates. Once the list reaches 450 entries, further items
	/// are dropped.
	/// </summary>
	void have_item_list_add(GameLib app,  int item_no) {
		if ( app.scr_hensu[1157] < 450 ) {
			int n = app.scr_hensu[1157];
			app.scr_hensu[1158+n] = (short)item_no;
			app.scr_hensu[1157]++;
		}
	}

	/// <summary>
	/// Compacts the list in place and keeps the order, dropping every entry whose flag is no longer
	/// above 0.
	/// </summary>
	void have_item_list_reset(GameLib app) {
		int a;
		int data_work;
		short[] have_item_list = new short[450];
		int index = 0;
		for ( a = 0; a < app.scr_hensu[1157]; a++ ) {
			// Entries below 60 read scr_flg[660 + id]. Every other entry reads scr_flg[600 + (id -
			// 300)], so id 302 reads scr_flg[602].
			if ( app.scr_hensu[1158 + a] < 60 ) {
				data_work = app.scr_flg[660 + app.scr_hensu[1158 + a]];
			} else {
				data_work = app.scr_flg[600 + ( app.scr_hensu[1158 + a] - 300 )];
			}

			if ( data_work > 0 ) {
				have_item_list[index] = app.scr_hensu[1158 + a];
				index++;
			}

		}
		// The survivors are staged in a separate buffer first, then copied back to 1158 and the
		// count is set.
		for ( a = 0; a < index; a++ ) {
			app.scr_hensu[1158 + a] = have_item_list[a];
		}
		app.scr_hensu[1157] = (short)index;
	}
	
	/// <summary>
	/// Fills have_item_list for one menu group and sets have_item_list_max. Group 0 covers items 0
	/// to 59 with a positive count, group 4 covers flags 600 to 643 as ids 300 to 343, and group 3
	/// covers items 240 to 299. Other groups use the item_base_tbl range.
	/// </summary>
	void item_list_make(GameLib app, int item_grp) {
		app.have_item_list_max = 0;
		int a;
		int b, c;
		short dns;
		if ( item_grp == 0 ) {
			for ( a = 0; a < 60; a++ ) {
				if ( app.scr_flg[660 + a] > 0 ) {
					app.have_item_list[ dns = app.have_item_list_max++ ] = (short)a;
				}
			}
		} else if ( item_grp == 4 ) {
			for ( a = 0; a < 44; a ++ ) {
				if ( app.scr_flg[600 + a] != 0 ) {
					app.have_item_list[ dns = app.have_item_list_max++ ] = (short)( a + 300 );
				}
			}
		} else if ( item_grp == 3 ) {
			for ( a = 240; a < 300; a++ ) {
				if ( app.scr_flg[660 + a] > 0 ) {
					app.have_item_list[ dns = app.have_item_list_max++ ] = (short)( a );
				}
			}
		} else if ( item_grp == 1 ) {
			// Group 1 collects occupied weapon slots (not -1) into shop_item_list and sorts them
			// with wep_sort_list. Only then does it turn each slot into a list id.
			for ( a = 0; a < get_now_wep_have_max(app); a++ ) {
				if ( app.scr_hensu[1700 + a] != -1 ) {
					app.shop_item_list[ dns = app.have_item_list_max++ ] = (short)a;
				}
			}
			wep_sort_list( app, app.shop_item_list, 0, app.have_item_list_max);
			for ( a = 0; a < app.have_item_list_max; a++ ) {
				// The id is the slot value's low byte plus 60, so a slot value of 0x0105 lists as
				// 65. The matching price entries are cleared.
				app.have_item_list[a] = (short)( ( app.scr_hensu[1700 + app.shop_item_list[a]] & 0xff ) + 60 );
				app.shop_price_list[a] = 0;
			}
		} else {
			b = item_base_tbl[ item_grp ];
			c = item_base_tbl[ item_grp + 1 ];
			for ( a = b; a < c; a++ ) {
				if ( app.scr_flg[660 + a] != 0 ) {
					app.have_item_list[ app.have_item_list_max ] = (short)a;
					app.have_item_list_max++;
				}
			}
		}
	}

	/// <summary>
	/// Applies a change to one tracked counter, then always runs trophy_data_chk on it. An idx
	/// without a case changes nothing but is still checked.
	/// </summary>
	void Update_Counter(GameLib app, int idx, int data) {
		switch ( idx ) {
			
		// Adding counters read through sint_add and sint_get are capped at 99999999 after the add.
		// For example, 99999990 plus 20 is stored as 99999999.
		case 1097:
			sint_add( app, app.scr_hensu, idx, data );
			int work = sint_get(app, app.scr_hensu, idx); 
			if ( work >= 99999999 ) {
				sint_set(app, app.scr_hensu, idx, 99999999);
			}

			break;
			
		case 1099:
			sint_add( app, app.scr_hensu, idx, data );
			work = sint_get(app, app.scr_hensu, idx); 
			if ( work >= 99999999 ) {
				sint_set(app, app.scr_hensu, idx, 99999999);
			}
			break;
			
		case 1073:
			sint_add( app, app.scr_hensu, idx, data );
			work = sint_get(app, app.scr_hensu, idx); 
			if ( work >= 99999999 ) {
				sint_set(app, app.scr_hensu, idx, 99999999);
			}
			break;
			
		case 1101:
			sint_add( app, app.scr_hensu, idx, data );
			work = sint_get(app, app.scr_hensu, idx); 
			if ( work >= 99999999 ) {
				sint_set(app, app.scr_hensu, idx, 99999999);
			}
			break;
			
		case 1075:
			sint_add( app, app.scr_hensu, idx, data );
			work = sint_get(app, app.scr_hensu, idx); 
			if ( work >= 99999999 ) {
				sint_set(app, app.scr_hensu, idx, 99999999);
			}
			// Besides the capped add, this counter sends analytics index 65 on every update.
			analytics_send_idx( app, 65, 1 );
			break;
			
		case 1003:
			// Unlike the other wide counters, this one is overwritten with data rather than added
			// to.
			sint_set( app, app.scr_hensu, idx, data );
			work = sint_get(app, app.scr_hensu, idx); 
			if ( work >= 99999999 ) {
				sint_set(app, app.scr_hensu, idx, 99999999);
			}
			break;
			
		case 1007:
			sint_add( app, app.scr_hensu, idx, data );
			work = sint_get(app, app.scr_hensu, idx); 
			if ( work >= 99999999 ) {
				sint_set(app, app.scr_hensu, idx, 99999999);
			}
			break;
			
		case 1012:
			// Keeps the highest value seen in a single short, capped at 9999.
			if ( data > app.scr_hensu[1012] ) {
				app.scr_hensu[1012] = (short)data;
				if ( app.scr_hensu[1012] >= 9999 ) {
					app.scr_hensu[1012] = 9999;
				}
			}
			break;
			
		case 1009:
			if ( data > app.scr_hensu[1009] ) {
				app.scr_hensu[1009] = (short)data;
				if ( app.scr_hensu[1009] >= 9999 ) {
					app.scr_hensu[1009] = 9999;
				}
			}
			break;
			
		case 1085:
			sint_add( app, app.scr_hensu, idx, data );
			work = sint_get(app, app.scr_hensu, idx); 
			if ( work >= 99999999 ) {
				sint_set(app, app.scr_hensu, idx, 99999999);
			}
			break;
			
		case 1103:
			// Record counters: data is first limited to 999999 and is stored only when it beats
			// the current value.
			if ( data > 999999 ) {
				data = 999999;
			}
			work = sint_get(app, app.scr_hensu, idx); 
			if ( data > work ) {
				sint_set( app, app.scr_hensu, idx, data );
			}
			break;
			
		case 1010:
			if ( data > 999999 ) {
				data = 999999;
			}
			if ( data > sint_get(app, app.scr_hensu, idx) ) {
				sint_set( app, app.scr_hensu, idx, data );
			}
			break;
			
		case 1105:
			// Plain short add, capped at 9999.
			app.scr_hensu[idx] += (short)data;
			if ( app.scr_hensu[idx] >= 9999 ) {
				app.scr_hensu[idx] = 9999;
			}
			break;
		}
		trophy_data_chk( app, idx );
	}
		
	/// <summary>
	/// Checks one counter's trophy state, or all 13 counters in h when idx is -1. For each counter,
	/// init clears the shared state and req takes a snapshot of its flag's low byte. Exec then acts
	/// only if that byte changed in between.
	/// </summary>
	void trophy_data_chk(GameLib app, int idx) {
		int a, b, c, d, e;
		int f = 1;
		long g;
		int[] h = {1097, 1099, 1101, 1003, 1012, 1009, 1085, 1103, 1010, 1105, 1079, 1005, 1078};
		if(idx == -1)
		{
			f = h.Length;
		}
		for(a = 0;a < f;a++)
		{
			if(idx == -1)
			{
				e = h[a];
			}
			else
			{
				e = idx;
			}

			tropy_data_analytics_achivement_init(app);

			// Counters without a case here (such as 1073, 1075 and 1007) leave hidx at -1, so exec
			// does nothing for them.
			switch(e)
			{
			case 1097:
				g = sint_get(app, app.scr_hensu, e);
				tropy_data_analytics_achivement_req(app, e, 160);
				break;
			case 1099:
				g = sint_get(app, app.scr_hensu, e);
				tropy_data_analytics_achivement_req(app, e, 161);
				break;
			case 1101:
				g = sint_get(app, app.scr_hensu, e);
				tropy_data_analytics_achivement_req(app, e, 162);
				break;
			case 1003:
				g = sint_get(app, app.scr_hensu, e);
				tropy_data_analytics_achivement_req(app, e, 171);
				break;
			case 1012:
				g = app.scr_hensu[e];
				tropy_data_analytics_achivement_req(app, e, 166);
				break;
			case 1009:
				g = app.scr_hensu[e];
				tropy_data_analytics_achivement_req(app, e, 167);
				break;
			case 1085:
				g = sint_get(app, app.scr_hensu, e);
				tropy_data_analytics_achivement_req(app, e, 163);
				break;
			case 1103:
				g = sint_get(app, app.scr_hensu, e);
				tropy_data_analytics_achivement_req(app, e, 164);
				break;
			case 1010:
				g = sint_get(app, app.scr_hensu, e);
				tropy_data_analytics_achivement_req(app, e, 165);
				break;
			case 1105:
				g = app.scr_hensu[e];
				d = 0;
				// The target is the sum of the positive entries of map_item_max_tbl. Reaching it
				// sets flag 172 after req has taken the snapshot, so exec sees the change.
				for(b = 0;b < map_item_max_tbl.Length;b++)
				{
					for(c = 0;c < map_item_max_tbl[b].Length;c++)
					{
						if(map_item_max_tbl[b][c] > 0)
						{
							d += map_item_max_tbl[b][c];
						}
					}
				}
				tropy_data_analytics_achivement_req(app, e, 172);
				if(g >= d)
				{
					app.scr_flg[172] = 1;
				}
				break;
			case 1079:
				g = sint_get2(app, app.scr_hensu, e, e + 1, e + 2);
				tropy_data_analytics_achivement_req(app, e, 170);
				break;
			case 1005:
				g = sint_get(app, app.scr_hensu, e);
				tropy_data_analytics_achivement_req(app, e, 168);
				break;
			case 1078:
				g = app.scr_hensu[e];
				tropy_data_analytics_achivement_req(app, e, 169);
				// Same pattern: reaching 999 sets flag 169 after the snapshot.
				if(g >= 999)
				{
					app.scr_flg[169] = 1;
				}
				break;
			}

			tropy_data_analytics_achivement_exec(app);
		}
	}

    /// <summary>
    /// Resets the shared state. A hidx of -1 makes both exec steps skip.
    /// </summary>
    void tropy_data_analytics_achivement_init(GameLib app) {
    	trppy_data_ana_ach_hidx = -1;
    	trppy_data_ana_ach_fmem = -1;
    }
    
    /// <summary>
    /// fmem is the flag's low byte at request time. The exec steps compare it with the current byte
    /// to detect a change.
    /// </summary>
    void tropy_data_analytics_achivement_req(GameLib app, int hidx, int fidx) {
    	trppy_data_ana_ach_hidx = hidx;
    	trppy_data_ana_ach_fidx = fidx;
    	trppy_data_ana_ach_fmem = app.scr_flg[fidx] & 0xff;
    }
    
    void tropy_data_analytics_achivement_exec(GameLib app) {
    	tropy_data_analytics_exec(app);	
    	tropy_data_achivement_exec(app);	
    }

    /// <summary>
    /// For a row matching hidx, when the flag byte changed to n &gt; 0, sends analytics index row
    /// base + n - 1. For example, a base of 10 with n = 3 sends 12.
    /// </summary>
    void tropy_data_analytics_exec(GameLib app) {
		int[][] tropy_data_analytics_tbl = {	new int[] { -1,	-1 },
											};

		if(trppy_data_ana_ach_hidx != -1)
    	{

			for(int t = 0;t < tropy_data_analytics_tbl.Length;t++)
			{
				if(tropy_data_analytics_tbl[t][0] == trppy_data_ana_ach_hidx)
				{
	    			int nowval =  ( app.scr_flg[trppy_data_ana_ach_fidx] & 0xff );
	    			if( trppy_data_ana_ach_fmem !=  ( nowval ))
	    			{
	    				if(nowval > 0)
	    				{
							int anaidx = tropy_data_analytics_tbl[t][1] + nowval-1;
	    					analytics_send_idx( app, anaidx, 1 );
	    				}
	    			}

					break;
				}
			}
    	}
    }

    /// <summary>
    /// Maps counter 1078 to trophy base 0x13 and counter 1105 to base 0x12. The table ends with a
    /// -1 row.
    /// </summary>
    void tropy_data_achivement_exec(GameLib app) {
		int[][] tropy_data_achivement_tbl = {	new int[] { 1078,	0x13 },
												new int[] { 1105,	0x12 },
												new int[] { -1,	-1 },
												};
    	if(trppy_data_ana_ach_hidx != -1)
    	{
			for(int t = 0;tropy_data_achivement_tbl[t][0] != -1;t++)
			{
				if(tropy_data_achivement_tbl[t][0] == trppy_data_ana_ach_hidx)
				{
	    			int nowval =  ( app.scr_flg[trppy_data_ana_ach_fidx] & 0xff );
	    			if( trppy_data_ana_ach_fmem != ( nowval ))
	    			{
	    				if(nowval > 0)
	    				{
	    					// When the flag byte becomes n > 0, any trophies from base to base+n-2
	    					// that the game_center_save bits show as unset are awarded first. Then
	    					// base+n-1 is always set. With n = 1 the loop is skipped and only base
	    					// is set.
	    					for(int a = 0;a < ( app.scr_flg[trppy_data_ana_ach_fidx] & 0xff )-1;a++)
	    					{
	    						if(bit_data_get(game_center_save, tropy_data_achivement_tbl[t][1] + a, 20) == 0)
	    						{
	    							scr_trophy_set(app, 0, tropy_data_achivement_tbl[t][1] + a);
	    						}
	    					}
	    					scr_trophy_set(app, 0, tropy_data_achivement_tbl[t][1] + ( app.scr_flg[trppy_data_ana_ach_fidx] & 0xff )-1);
						}
	    			}
					break;
				}
			}
		}
    }
    
    

	/// <summary>
	/// Fills have_item_list with the skills of character chr for the given mode. A negative chr
	/// leaves the list empty.
	/// </summary>
	void use_skill_list_set(GameLib app, int zoku, int chr, int mode) {
		int[] zoku_val = { 0, 10, KEY_DIR_6, KEY_DIR_16, KEY_DIR_27, KEY_DIR_ANA_ALL3, 63 };
		int[] zoku_max = { 10, 10, 10, 11, 11, 11, 11 };
		int[] skill_grp_max = { 896, 904, 912, 920, 928 };
		int[] skill_add = { -1, -1, -1, -1, -1 };
		int i, j, k;
		app.have_item_list_max = 0;
		if ( chr >= 0) {
			// skill_add holds an effective level per skill group. The group numbers sit at 872,
			// 873 and 874 + chr*3, and the last two may be -1. Each level is that group's entry,
			// indexed through skill_grp_max, plus 1. The second and third groups are capped by
			// scr_hensu[848+chr] and [856+chr].
			if ( mode <= 2 ) {
				if ( app.scr_hensu[873 + chr * 3] != -1 ) {
					skill_add[app.scr_hensu[873 + chr * 3]] = app.scr_hensu[skill_grp_max[app.scr_hensu[873 + chr * 3]] + chr];
					skill_add[app.scr_hensu[873 + chr * 3]] += 1;
					if ( skill_add[app.scr_hensu[873 + chr * 3]] > app.scr_hensu[848 + chr] ) {
						skill_add[app.scr_hensu[873 + chr * 3]] = app.scr_hensu[848 + chr];
					}
				}
				if ( app.scr_hensu[874 + chr * 3] != -1 ) {
					skill_add[app.scr_hensu[874 + chr * 3]] = app.scr_hensu[skill_grp_max[app.scr_hensu[874 + chr * 3]] + chr];
					skill_add[app.scr_hensu[874 + chr * 3]] += 1;
					if ( skill_add[app.scr_hensu[874 + chr * 3]] > app.scr_hensu[856 + chr] ) {
						skill_add[app.scr_hensu[874 + chr * 3]] = app.scr_hensu[856 + chr];
					}
				}
				skill_add[app.scr_hensu[872 + chr * 3]] = app.scr_hensu[skill_grp_max[app.scr_hensu[872 + chr * 3]] + chr] + 1;
				// Equipping item 134 or 246 lifts groups 0 to 2 to 99, which passes every level
				// requirement.
				if ( chr_soubi_chk( app, get_party_idx( app, chr ), 134 ) != 0 || chr_soubi_chk( app, get_party_idx( app, chr ), 246 ) != 0 ) {
					skill_add[0] = 99;
					skill_add[1] = 99;
					skill_add[2] = 99;
				}

				// Each of the low three bits of zoku selects the skill range zoku_val[i] to
				// zoku_val[i]+zoku_max[i]. For example, zoku 5 scans groups 0 and 2. A skill is
				// listed only if its learned bit j+1 is set in the 15-short bitfield at 602 +
				// chr*15.
				for ( i = 0; i < 3; i++ ) {
					if ( ( zoku & ( 1 << i ) ) != 0 ) {
						int st = zoku_val[i];
						int en = st + zoku_max[i];
						for ( j = st; j < en; j++ ) {
							if ( sint_bit_get( app, app.scr_hensu, 602 + chr * 15, 15, j + 1 ) != 0 ) {
								// Column 6 is the required level, which mode 2 ignores. Mode 1
								// wants column 2 below KEY_DIR_SC_UP, and mode 0 wants column 2
								// equal to 10 or KEY_DIR_SC_UP with column 8 not KEY_DIR_5. The
								// last alternative is not tied to any mode: column 2 being neither
								// value with column 8 or 9 equal to 250 also lists the skill.
								if ( skill_add[i] >= skill_data_tbl[j][6] || mode == 2) {
									if ( mode == 2 || 
										(mode == 1 && skill_data_tbl[j][2] < KEY_DIR_SC_UP) || 
										(mode == 0 &&
										((skill_data_tbl[j][2] == 10 || skill_data_tbl[j][2] == KEY_DIR_SC_UP) && 
										skill_data_tbl[j][8] != KEY_DIR_5)) || 
											(skill_data_tbl[j][2] != 10 && skill_data_tbl[j][2] != KEY_DIR_SC_UP &&
											( skill_data_tbl[j][8] == 250 || skill_data_tbl[j][9] == 250 ))) {
										app.have_item_list[ app.have_item_list_max++ ] = (short)j;
									}
								}
							}
						}
					}
				}
			} else if ( mode == 4) {				
				// Mode 4 lists learned skills 0 to 73 whose column 2 is below KEY_DIR_SC_UP. Mode
				// 5 applies the same test to skills 30 to 73.
				for ( i = 0; i < 74; i++ ) {
					if ( sint_bit_get( app, app.scr_hensu, 602 + chr * KEY_DIR_1, KEY_DIR_1, i + 1 ) != 0 ) {
						if ( skill_data_tbl[i][2] < KEY_DIR_SC_UP ) {
							app.have_item_list[ app.have_item_list_max++ ] = (short)i;
						}
					}
				}
			} else if ( mode == 5) {
				for ( i = 30; i < 74; i++ ) {					
					if ( sint_bit_get( app, app.scr_hensu, 602 + chr * KEY_DIR_1, KEY_DIR_1, i + 1 ) != 0 ) {
						if ( skill_data_tbl[i][2] < KEY_DIR_SC_UP ) {
							app.have_item_list[ app.have_item_list_max++ ] = (short)i;
						}
					}
				}
			} else if ( mode == 7) {
				// Inside this branch the mode == 7 test always holds, so each brave slot's raw
				// value k (low 12 bits = skill + 1) is appended, including empty ones.
				for ( i = 0; i < get_now_brave_max(app); i++ ) {
					k = app.scr_hensu[3050 + chr * 6 + i];
					j = (short)( ( k & 0xfff ) - 1 );
					
					if ( mode == 7 || ( k != 0 &&
						( skill_data_tbl[j][2] == 10 || skill_data_tbl[j][2] == KEY_DIR_SC_UP ) && skill_data_tbl[j][8] != KEY_DIR_5 ) ) {
						app.have_item_list[ app.have_item_list_max++ ] = (short)k;
					}
				}
			} else {
				// Any other mode lists every learned skill from 30 to 73 without further
				// filtering.
				for ( i = 30; i < 74; i++ ) {
					if ( sint_bit_get( app, app.scr_hensu, 602 + chr * KEY_DIR_1, KEY_DIR_1, i + 1 ) != 0 ) {
						app.have_item_list[ app.have_item_list_max++ ] = (short)i;
					}
				}
			}
		}
	}

	/// <summary>
	/// Copies name one character at a time. %Pn becomes ply_name_tbl[n] when n &lt; 4. %In becomes
	/// the name of party member n, looked up through scr_hensu[269+n], when n &lt; player_max. Only
	/// one digit is read, so "Hi %P1!" gives "Hi " + name 1 + "!".
	/// </summary>
	string get_pname_chg(GameLib app, string name) {
		System.Text.StringBuilder ret = new System.Text.StringBuilder();
		string s = string.Empty;
		string c;
		int n = -1;
		if ( name != "" ) {
			int size = name.Length;
			for ( int a = 0; a < size; a++ ) {
				c = name.Substring(a, 1);
				if ( c == "%" ) {
					a++;
					switch( name[a] ) {
					case 'P':
						a++;
						n = int.Parse(name.Substring(a, 1));
						if ( n < 4 ) {
							c = app.ply_name_tbl[n];
						}
						break;
					case 'I':
						a++;
						n = int.Parse(name.Substring(a, 1));
						if ( n < app.player_max ) {
							n = app.scr_hensu[269 + n];
							c = app.ply_name_tbl[n];
						}
						break;
					// A % followed by any other letter is output as a bare %, and a-- makes the
					// following character go through the loop again normally.
					default:
						a--;
						break;
					}
				}
				ret.Append( c );
			}
			s = ret.ToString();
		}
		return s;
	}

	/// <summary>
	/// Ids 0 to 5 are player names. Higher ids use the language's name table, with placeholders
	/// expanded.
	/// </summary>
	string get_chr_name(GameLib app,  int chr_no) {
		if ( chr_no < 6 ) {
			return app.ply_name_tbl[chr_no];
		} else {
			string name;
			if ( japan ) {
				name = get_pname_chg(app, chr_name_tbl[ chr_no ] );
			} else {
				name = get_pname_chg(app, e_chr_name_tbl[ chr_no ] );
			}
			
			return name;
		}
	}

	/// <summary>
	/// Decodes ten two-cell codes starting at scr_flg 1112 + chr*20. &amp; 0xff removes sign
	/// extension from the stored signed bytes before the low and high bytes are joined.
	/// </summary>
	void name_str_set(GameLib app, int chr_no) {
		int idx;
		int a;
		app.ply_name_tbl[chr_no] = "";
		idx = 1112 + chr_no * 10 * 2;
		for ( a = 0; a < 10; a++ ) {
			short num = (short)( ( app.scr_flg[ idx + a * 2 ] & 0xff ) | ( ( app.scr_flg[ idx + a * 2 + 1 ] & 0xff ) << 8 ) );
			// A pair of 0xff bytes yields -1, an empty cell. Codes of 67 or more take two cells,
			// so the following pair is skipped. For example, bytes 0x45 and 0x00 give 69.
			if ( num != -1 ) {
				app.ply_name_tbl[chr_no] += name_str_tbl[num];
				if ( num >= 67 ) {
					a++;
				}
			}
		}
	}

	/// <summary>
	/// Encodes name into the same layout name_str_set reads. All 20 cells are cleared to -1 first,
	/// so a short name leaves the rest empty.
	/// </summary>
	void name_data_set(GameLib app, string name, int chr_no) {
		int i = 0;
		int num = 0;
		int idx;
		int work, j;
		idx = 1112 + chr_no * 10 * 2;
		for ( i = 0; i < 10; i++ ) {
			app.scr_flg[ idx + i * 2 ] = -1;
			app.scr_flg[ idx + i * 2 + 1 ] = -1;
		}
		j = name.Length;
		for ( i=0,num=0;i< j && num< 10 ; i++ ) {
			// Characters not found in name_str_tbl are dropped. Each code is split into low and
			// high bytes, e.g. 300 becomes 0x2C and 0x01. Codes of 67 or more advance two cells,
			// and encoding stops after ten cells.
			work = name_str_tbl.IndexOf( name[i].ToString() );
			if ( work >= 0 ) {
				app.scr_flg[ idx + num * 2 ] = (sbyte)( work & 0xff );
				app.scr_flg[ idx + num * 2 + 1 ] = (sbyte)( ( work >> 8 ) & 0xff );
				num++;
				if ( work >= 67 ) {
					num++;
				}
			}
		}
	}

	/// <summary>
	/// Same expansion as get_pname_chg, but only %Pn (n &lt; 4) is supported.
	/// </summary>
	string get_quest_setumei_chg(GameLib app, string name) {
		System.Text.StringBuilder ret = new System.Text.StringBuilder();
		string s = string.Empty;
		string c;
		int n = 0;
		if ( name != "" ) {
			int size = name.Length;
			for ( int a = 0; a < size; a++ ) {
				c = name.Substring(a, 1);
				if ( c == "%" ) {
					a++;
					switch( name[a] ) {
					case 'P':
						a++;
						n = int.Parse(name.Substring(a, 1));
						if ( n < 4 ) {
							c = app.ply_name_tbl[n];
						}
						break;
					default:
						a--;
						break;
					}
				}
				ret.Append( c );
			}
			s = ret.ToString();
		}
		return s;
	}
	
	/// <summary>
	/// &amp;Pn becomes player name n only when title_jump is 0, n is at most scr_hensu[KEY_DIR_17],
	/// and n &lt; 4. Otherwise it becomes "???", or the full-width form in Japanese. An &amp; not
	/// followed by P consumes the next character and uses the n from the previous placeholder, or 0
	/// at first.
	/// </summary>
	string get_tut_pname_chg(GameLib app, string name) {
		System.Text.StringBuilder ret = new System.Text.StringBuilder();
		string s = string.Empty;
		string c;
		int n = 0;
		if ( name != "" ) {
			int size = name.Length;
			for ( int a = 0; a < size; a++ ) {
				c = name.Substring(a, 1);
				if ( c == "&" ) {
					a++;
					if ( name[a] == 'P' ) {
						a++;
						n = int.Parse(name.Substring(a, 1));
					}
					if ( app.title_jump == 0 && n <= app.scr_hensu[KEY_DIR_17] ) {
						if ( n < 4 ) {
							c = app.ply_name_tbl[n];
						} else {
							if ( japan ) {
								c = "？？？";//don't know
							} else {
								c = "???";//don't know
							}
						}
					} else if ( japan ) {
						c = "？？？";//don't know
					} else {
						c = "???";//don't know
					}
				}
				ret.Append( c );
			}
			s = ret.ToString();
		}
		return s;
	}
}
