/*
 * Keeps weapon ownership data in the shared app.scr_hensu array and reads, writes, draws, counts
 * and sorts it. The array holds each character's equipped item (514+chr) and parameter record
 * number (1694+chr), a held list of up to 150 packed entries starting at 1700, and 8-short
 * parameter records starting at 1850. A held entry keeps its 1-based record number in the high
 * byte and its item number minus 60 in the low byte; -1 marks an empty entry. Counting, finding
 * the list top and adding all stop at the first -1, so the delete routines compact the list. The
 * last two methods run a horizontal flick animation between menu pages.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public partial class gameSystem
{
	/// <summary>
	/// Draws one weapon's name from a list index, with "＋level" appended when the record's level
	/// word is positive. Indexes of 150 and up mean the equipped weapon of character list_idx-150;
	/// lower indexes are held-list entries.
	/// </summary>
	private void wep_name_draw( GameLib app  , int list_idx , int x , int y , int col_mode , int mode  )
	{
		int item_no;
		int wep;
		int param;
		string str;
		int now_col = shared_data.now_col;
		int huti_col = app.huti_col;
		
		// If the character has no weapon item (outside 60..179), item 0 is drawn with record -1.
		// get_wep_param then returns -1, so the plain name is used with no level.
		if( list_idx >= 150 ){
			list_idx -= 150;
			item_no = app.scr_hensu[ 514 + list_idx ];
			if( app.scr_hensu[ 514 + list_idx ] >= 60 && app.scr_hensu[ 514 + list_idx ] < 180 ){
				wep = app.scr_hensu[ 1694 + list_idx ];
			}else{
				item_no = 0;
				wep = -1;
			}
		}else{
			// Unpacks the held entry. For example, 0x040F gives item 15+60=75 and record 4.
			item_no = (short)(app.scr_hensu[1700 + list_idx] & 255 ) + 60;
			wep = (short)(app.scr_hensu[1700 + list_idx] >> 8 & 255 );
		}
		// In col_mode 0 the colour comes from the weapon itself. now_col and huti_col were saved
		// on entry so they can be restored after the text is drawn.
		if( col_mode == 0 ){
			__setColor( app ,col_tbl[ get_have_wep_col_num( app , wep )]);
		}
		param = get_wep_param( app , wep , 1 );
		if( japan ){
			if( param <= 0 ){
				str = item_nam_tbl[ item_no];
			}else{
				str = String.Format( "{0}＋{1}" , item_nam_tbl[ item_no] , get_str_large_num( app , param , 1 ));
			}
		}else{
			if( param <= 0 ){
				str = e_item_nam_tbl[ item_no];
			}else{
				str = String.Format( "{0}＋{1}" , e_item_nam_tbl[ item_no] , get_str_large_num( app , param , 1 ));
			}
		}
		drawString_sub( app , str , x , y ,mode );
		if( col_mode == 0 ){
			__setColor( app ,now_col);
			setHutiColor( app , huti_col );
		}
	}

	/// <summary>
	/// Looks for mode among the slot-type bytes read through modes 10, 11, KEY_DIR_SC_UP and
	/// KEY_DIR_SC_DN, in that order. It returns the value byte paired with the first match (modes 2
	/// to 5), or -1 if nothing matches.
	/// </summary>
	private int get_wep_param_chk( GameLib app , int param_idx , int mode )
	{
		int param_val;

		param_val = -1;
		if( get_wep_param( app , param_idx , 10 ) == mode ){
			param_val = get_wep_param( app , param_idx , 2 );
		}else if( get_wep_param( app , param_idx , 11 ) == mode ){
			param_val = get_wep_param( app , param_idx , 3 );
		}else if( get_wep_param( app , param_idx , KEY_DIR_SC_UP ) == mode ){
			param_val = get_wep_param( app , param_idx , 4 );
		}else if( get_wep_param( app , param_idx , KEY_DIR_SC_DN ) == mode ){
			param_val = get_wep_param( app , param_idx , 5 );
		}
		return( param_val );
	}
	
	/// <summary>
	/// Reads one field of a weapon's 8-short record. Mode 0 and mode 1 return whole words 0 and 1.
	/// Modes 2 to 5 return the high bytes and modes 6 to 9 the low bytes of words 2 to 5. Modes 10
	/// to 13 return the high byte then the low byte of words 6 and 7. Record numbers are 1-based,
	/// so 0 or anything above 150 gives -1, as does any unlisted mode.
	/// </summary>
	private int get_wep_param( GameLib app , int param_idx , int mode )
    {
		int idx;
		
		int param_val;

		param_val = -1;
		idx = param_idx - 1;
		if( idx >= 0 && idx < 150 ){
			// Record n starts at 1850+(n-1)*8, so record 1 is at 1850 and record 150 ends at 3049.
			idx = 1850 + idx * 8;
			switch( mode ){
			case	0:
				param_val = app.scr_hensu[ idx];
				break;
			case	1:
				param_val = app.scr_hensu[ idx + 1 ];
				break;
			case	2:
				// Each byte is cast through sbyte, so stored bytes 128 to 255 come back as -128 to
				// -1.
				param_val = (sbyte)(app.scr_hensu[ idx + 2 ] >> 8 & 255 );
				break;
			case	6:
				param_val = (sbyte)(app.scr_hensu[ idx + 2 ] & 255 );
				break;
			case	3:
				param_val = (sbyte)(app.scr_hensu[ idx + 3 ] >> 8 & 255 );
				break;
			case	7:
				param_val = (sbyte)(app.scr_hensu[ idx + 3 ] & 255 );
				break;
			case	4:
				param_val = (sbyte)(app.scr_hensu[ idx + 4 ] >> 8 & 255 );
				break;
			case	8:
				param_val = (sbyte)(app.scr_hensu[ idx + 4 ] & 255 );
				break;
			case	5:
				param_val = (sbyte)(app.scr_hensu[ idx + 5 ] >> 8 & 255 );
				break;
			case	9:
				param_val = (sbyte)(app.scr_hensu[ idx + 5 ] & 255 );
				break;
			case	10:
				param_val = (sbyte)(app.scr_hensu[ idx + 6 ] >> 8 & 255 );
				break;
			case	11:
				param_val = (sbyte)(app.scr_hensu[ idx + 6 ] & 255 );
				break;
			case	12:
				param_val = (sbyte)(app.scr_hensu[ idx + 7 ] >> 8 & 255 );
				break;
			case	13:
				param_val = (sbyte)(app.scr_hensu[ idx + 7 ] & 255 );
				break;
			}
		}
		return( param_val );
	}
	
	/// <summary>
	/// Writes the same fields that get_wep_param reads, using the same mode numbers. For byte modes
	/// it rebuilds the short and keeps the other half. For example, word 0x1234 with mode 2 and
	/// value 5 becomes 0x0534.
	/// </summary>
	private void set_wep_param( GameLib app , int param_idx , int mode , int value )
	{
		int idx;
		
		idx = param_idx - 1;
		if( idx >= 0 ){
			idx = 1850 + idx * 8;
			switch( mode ){
			case	0:
				app.scr_hensu[ idx ]  = (short)value;
				break;
			case	1:
				app.scr_hensu[ idx + 1 ]  = (short)value;
				break;
			case	2:
			{
				int w = (short)(( app.scr_hensu[ idx + 2 ] & 255 ));
				app.scr_hensu[ idx + 2 ] = (short)( ((sbyte)value & 255 )<< 8 | ( w & 255 ));
				break;
			}
			case	6:
			{
				int w = (short)(( app.scr_hensu[ idx + 2 ] >> 8 & 255 ));
				app.scr_hensu[ idx + 2 ] = (short)( (w & 255 )<< 8 | ( (sbyte)value & 255 ));
				break;
			}
			case	3:
			{
				int w = (short)(( app.scr_hensu[ idx + 3 ] & 255 ));
				app.scr_hensu[ idx + 3 ] = (short)( ((sbyte)value & 255 )<< 8 | ( w & 255 ));
				break;
			}
			case	7:
			{
				int w = (short)(( app.scr_hensu[ idx + 3 ] >> 8 & 255 ));
				app.scr_hensu[ idx + 3 ] = (short)( (w & 255 )<< 8 | ( (sbyte)value & 255 ));
				break;
			}
			case	4:
			{
				int w = (short)(( app.scr_hensu[ idx + 4 ] & 255 ));
				app.scr_hensu[ idx + 4 ] = (short)( ((sbyte)value & 255 )<< 8 | ( w & 255 ));
				break;
			}
			case	8:
			{
				int w = (short)(( app.scr_hensu[ idx + 4 ] >> 8 & 255 ));
				app.scr_hensu[ idx + 4 ] = (short)( (w & 255 )<< 8 | ( (sbyte)value & 255 ));
				break;
			}
			case	5:
			{
				int w = (short)(( app.scr_hensu[ idx + 5 ] & 255 ));
				app.scr_hensu[ idx + 5 ] = (short)( ((sbyte)value & 255 )<< 8 | ( w & 255 ));
				break;
			}
			case	9:
			{
				int w = (short)(( app.scr_hensu[ idx + 5 ] >> 8 & 255 ));
				app.scr_hensu[ idx + 5 ] = (short)( (w & 255 )<< 8 | ( (sbyte)value & 255 ));
				break;
			}
			case	10:
			{
				int w = (short)(( app.scr_hensu[ idx + 6 ] & 255 ));
				app.scr_hensu[ idx + 6 ] = (short)( ((sbyte)value & 255 )<< 8 | ( w & 255 ));
				break;
			}
			case	11:
			{
				int w = (short)(( app.scr_hensu[ idx + 6 ] >> 8 & 255 ));
				app.scr_hensu[ idx + 6 ] = (short)( (w & 255 )<< 8 | ( (sbyte)value & 255 ));
				break;
			}
			case	12:
			{
				int w = (short)(( app.scr_hensu[ idx + 7 ] & 255 ));
				app.scr_hensu[ idx + 7 ] = (short)( ((sbyte)value & 255 )<< 8 | ( w & 255 ));
				break;
			}
			case	13:
			{
				int w = (short)(( app.scr_hensu[ idx + 7 ] >> 8 & 255 ));
				app.scr_hensu[ idx + 7 ] = (short)( (w & 255 )<< 8 | ( (sbyte)value & 255 ));
				break;
			}
			}
		}
	}
	
	/// <summary>
	/// Attack of the weapon equipped by character chr. Mode 1 gives only the base table value. Mode
	/// 2 gives only the record's level word. Mode 3 gives base plus level. Mode 0 gives base plus
	/// level plus four per-character bonus values. With base 40 and level 12, modes 1, 2 and 3 give
	/// 40, 12 and 52.
	/// </summary>
	private int get_equ_wep_atk( GameLib app , int chr , int mode )
	{
		int item_no;
		int atk;	
		int par;
		
		atk = 0;
		item_no = app.scr_hensu[ 514 + chr ];
		if( item_no >= 60 && item_no < 180 ){
			if( mode != 2 ){
				atk += wep_str_tbl[ item_no - 60 ];
			}
			if( app.scr_hensu[ 1694 + chr ] > 0 && mode != 1 ){
				par = get_wep_param( app , app.scr_hensu[ 1694 + chr ] , 1 );
				if( mode == 2 ){
					atk = par;
				}else{
					atk += par;
				}
			}
		}
		// The mode 0 bonuses are added even when the character has no weapon item.
		if( mode == 0 ){
			atk += app.scr_hensu[ 474 + chr] + app.scr_hensu[ 562 + chr ] + app.scr_hensu[936 + chr ] + app.scr_hensu[968 + chr ];
		}
		return( atk );
	}
	
	/// <summary>
	/// Same as the overload above, except add_lv is added to the level first. Callers can use this
	/// to preview the attack after add_lv more levels.
	/// </summary>
	private int get_equ_wep_atk( GameLib app , int chr , int mode , int add_lv)
	{
		int item_no;
		int atk;	
		int par;
		
		atk = 0;
		item_no = app.scr_hensu[ 514 + chr ];
		if( item_no >= 60 && item_no < 180 ){
			if( mode != 2 ){
				atk += wep_str_tbl[ item_no - 60 ];
			}
			if( app.scr_hensu[ 1694 + chr ] > 0 && mode != 1 ){
				par = get_wep_param( app , app.scr_hensu[ 1694 + chr ] , 1 );
				par += add_lv;
				if( mode == 2 ){
					atk = par;
				}else{
					atk += par;
				}
			}
		}
		if( mode == 0 ){
			atk += app.scr_hensu[ 474 + chr] + app.scr_hensu[ 562 + chr ] + app.scr_hensu[936 + chr ] + app.scr_hensu[968 + chr ];
		}
		return( atk );
	}	
	
	/// <summary>
	/// Attack from a weapon item number and record number, using the same mode meanings as
	/// get_equ_wep_atk but with no character bonuses. Item numbers outside 60..179 give 0.
	/// </summary>
	private int get_wep_atk( GameLib app , int wep , int param , int mode ,int add_lv )
	{
		int atk;
		
		int par;
		
		atk = 0;
		if( wep >= 60 && wep < 180 ){
			if( mode != 2 ){
				atk += wep_str_tbl[ wep - 60 ];
			}
			if( param > 0 && mode != 1 ){
				par = get_wep_param( app , param , 1 );
				par += add_lv;
				if( mode == 2 ){
					atk = par;
				}else{
					atk += par;
				}
			}
		}
		return( atk );
	}

	/// <summary>
	/// Resolves a list index (held entry, or 150+chr for an equipped weapon) to an item and record,
	/// then defers to get_wep_atk with no extra level.
	/// </summary>
	private int get_have_wep_atk( GameLib app , int list_idx , int mode )
    {
		int item_no;
		int wep;
		
		int atk;
		
		atk = 0;
		if( list_idx >= 150 ){
			item_no = app.scr_hensu[ 514 + (list_idx - 150) ];
			wep = app.scr_hensu[ 1694 + (list_idx - 150) ];
		}else{
			item_no = (short)(app.scr_hensu[1700 + list_idx] & 255 ) + 60;
			wep = (short)(app.scr_hensu[1700 + list_idx] >> 8 & 255 );
		}
		atk = get_wep_atk( app , item_no , wep , mode ,0 );
		return( atk );
	}

	private int get_have_wep_atk( GameLib app , int list_idx , int mode , int add_lv )
    {
		int item_no;
		int wep;
		
		int atk;
		
		atk = 0;
		if( list_idx >= 150 ){
			item_no = app.scr_hensu[ 514 + (list_idx - 150) ];
			wep = app.scr_hensu[ 1694 + (list_idx - 150) ];
		}else{
			item_no = (short)(app.scr_hensu[1700 + list_idx] & 255 ) + 60;
			wep = (short)(app.scr_hensu[1700 + list_idx] >> 8 & 255 );
		}
		atk = get_wep_atk( app , item_no , wep , mode  , add_lv);
		
		return( atk );
	}
	
	/// <summary>
	/// Total weapons owned. An equipped weapon counts only when it has a record number above 0.
	/// Held entries are counted up to the first -1, which relies on the list being kept compact.
	/// </summary>
	private int get_have_wep_num( GameLib app )
	{
		int idx;

		int num;

		num = 0;
		for( idx = 0 ; idx < 4 ; idx++ ){
			if( app.scr_hensu[ 514 + idx ] != -1 && app.scr_hensu[ 1694 + idx ] > 0 ){
				num++;
			}
		}
		for( idx = 0 ; idx < 150 ; idx++ ){
			if( app.scr_hensu[ 1700 + idx ] == -1 ){
				break;
			}else{
				num++;
			}
		}
		return( num );
	}
	
	/// <summary>
	/// Counts weapons of one item number. Mode 0 also counts equipped copies. The held list stores
	/// item minus 60 in its low byte, so the comparison subtracts 60.
	/// </summary>
	private int get_have_wep_num( GameLib app , int item_no , int mode )
	{
		int idx;
		
		int num;
		
		num = 0;
		if( mode == 0 ){
			for( idx = 0 ; idx < 4 ; idx++ ){
				if( app.scr_hensu[ 514 + idx ] == item_no && app.scr_hensu[ 1694 + idx ] > 0 ){
					num++;
				}
			}
		}
		for( idx = 0 ; idx < 150 ; idx++ ){
			if( app.scr_hensu[ 1700 + idx ] == -1 ){
				break;
			}else{
				if( (short)(app.scr_hensu[ 1700 + idx ] & 255 ) == (item_no - 60) ){
					num++;
				}
			}
		}
		return( num );
	}

	/// <summary>
	/// True if the weapon at idx has a slot whose type equals slot_type. Slot types are the bytes
	/// read by modes 10 to 13. Indexes at or past the list top that are below 150 are empty entries
	/// and always give false.
	/// </summary>
	private bool chk_have_wep_slot( GameLib app , int idx , int slot_type )
	{
		int lp;

		int slot;
		int param_idx = -1;
		
		bool have;

		have = false;
		if( idx < get_have_wep_list_top( app ) || idx >= 150 ){
			if( idx >= 150 ){
				param_idx = app.scr_hensu[ 1694 + (idx - 150) ];
			}else{
				param_idx = (short)(app.scr_hensu[ 1700 + idx ] >> 8 & 255 );
			}
			for( lp = 0 ; lp < 4 ; lp++ ){
				slot = get_wep_param( app , param_idx , 10 + lp );
				if( slot > 0 && slot < KEY_DIR_11 && slot == slot_type ){
					have = true;
					break;
				}
			}
		}
		return( have );
	}

	/// <summary>
	/// Like chk_have_wep_slot, but it also accepts type 0 and returns which of the four slots (0 to
	/// 3) matched, or -1.
	/// </summary>
	private int chk_have_wep_slot_pos( GameLib app , int idx , int slot_type )
	{
		int lp;

		int slot;
		int param_idx = -1;
		
		int slot_pos = -1;
		if( idx < get_have_wep_list_top( app ) || idx >= 150 ){
			if( idx >= 150 ){
				param_idx = app.scr_hensu[ 1694 + (idx - 150) ];
			}else{
				param_idx = (short)(app.scr_hensu[ 1700 + idx ] >> 8 & 255 );
			}
			for( lp = 0 ; lp < 4 ; lp++ ){
				slot = get_wep_param( app , param_idx , 10 + lp );
				if( slot >= 0 && slot < KEY_DIR_11 && slot == slot_type ){
					slot_pos = lp;
					break;
				}
			}
		}
		return( slot_pos );
	}

	/// <summary>
	/// Index of the first empty held entry, which is also the number of held weapons while the list
	/// is compact; gives 150 when the list is full.
	/// </summary>
	private int get_have_wep_list_top( GameLib app )
	{
		int idx;

		int top;

		top = 150;
		for( idx = 0 ; idx < 150 ; idx++ ){
			if( app.scr_hensu[ 1700 + idx ] == -1 ){
				top = idx;
				break;
			}
		}
		return( top );
	}
	
	/// <summary>
	/// Matches item against the whole packed entry (record byte and item byte), so the caller must
	/// pass the packed form, not a bare item number.
	/// </summary>
	private int get_have_wep_list_idx( GameLib app , int item )
	{
		int idx;

		int top;

		top = -1;
		for( idx = 0 ; idx < 150 ; idx++ ){
			if( app.scr_hensu[ 1700 + idx ] != -1 && ( app.scr_hensu[ 1700 + idx ] & 0xffff ) == item ){
				top = idx;
				break;
			}
		}
		return( top );
	}
	
	/// <summary>
	/// Adds a weapon at the list top and returns its list index, or -1 when the owned count is
	/// already at get_now_wep_have_max. In mode 0 it takes a free record from get_empty_wep_work
	/// and fills it from para. para is laid out as level, then up to four (type, value) pairs. Any
	/// other mode reuses an existing record number taken from item.
	/// </summary>
	private int add_have_wep_item( GameLib app , int item , int mode , params short[] para )
	{
		int idx;
		int param_idx;
		int item_no;
		int ret;
		short[] para_work;
		
		ret = -1;
		para_work = new short[8];
		if( mode == 0 ){
			wep_work_err_chk( app );
		}
		if( get_have_wep_num( app ) + 1 <= get_now_wep_have_max(app) ){
			idx = get_have_wep_list_top( app );
			if( mode == 0 ){
				item_no = item & 0xffff;
				param_idx = get_empty_wep_work( app );
				if( param_idx >= 0 && idx >= 0 ){
					para_work[ 0 ] = 0;
					para_work[ 1 ] = 0;
					para_work[ 2 ] = 0;
					para_work[ 3 ] = 0;
					para_work[ 4 ] = 0;
					para_work[ 5 ] = 0;
					para_work[ 6 ] = 0;
					para_work[ 7 ] = 0;
					// para[0] becomes the level word. For each pair, the value goes into the high
					// byte of words 2 to 5 (modes 2 to 5). The type goes into words 6 and 7 (modes
					// 10 to 13), so slot k's type and value line up for chk_have_wep_slot and
					// wep_option_draw.
					if( para.Length > 0 ){
						para_work[ 1 ] = para[ 0 ];
						if( para.Length > 1 ){
							para_work[ 2 ] = (short)((sbyte)para[ 2 ] << 8 );
							para_work[ 6 ] |= (short)((sbyte)para[ 1 ] << 8 );
						}
						if( para.Length > 3 ){
							para_work[ 3 ] = (short)((sbyte)para[ 4 ] << 8 );
							para_work[ 6 ] |= (short)((sbyte)para[ 3 ]);
						}
						if( para.Length > 5 ){
							para_work[ 4 ] = (short)((sbyte)para[ 6 ] << 8 );
							para_work[ 7 ] |= (short)((sbyte)para[ 5 ] << 8 );
						}
						if( para.Length > 7 ){
							para_work[ 5 ] = (short)((sbyte)para[ 8 ] << 8 );
							para_work[ 7 ] |= (short)((sbyte)para[ 7 ]);
						}
					}
					// Word 0 of the record is written as 0; del_have_wep_item sets it back to -1
					// when the record is freed.
					Array.Copy( para_work , 0 , app.scr_hensu , 1850 + param_idx * 8 , para_work.Length );
					// Records are stored 1-based in the entry. Free record 3 becomes 4, and with
					// item 75 the entry is (4<<8)|15 = 1039.
					param_idx++;
					app.scr_hensu[ 1700 + idx ] = (short)( ( param_idx & 255 ) << 8  |( (item_no - 60) & 255));
					ret = idx;			
				}
			}else{
				// Here the item number is taken from the low 16 bits of item and the record number
				// from item shifted right by KEY_DIR_2.
				item_no = item & 0xffff;
				param_idx = item >> KEY_DIR_2 & 0xffff;
				app.scr_hensu[ 1700 + idx ] = (short)( ( param_idx & 255 ) << 8  |( (item_no - 60) & 255));
				ret = idx;			
			}
		}
		return( ret );
	}
	
	/// <summary>
	/// Deletes held entry list_idx. Mode 0 also frees its parameter record by setting word 0 to -1
	/// and words 1 to 7 to 0. The entry then becomes -1, and each later hole is swapped with the
	/// next non-empty entry so the list stays contiguous.
	/// </summary>
	private void del_have_wep_item( GameLib app , int list_idx , int mode )
	{
		int idx;
		int param_idx;

		
		if( list_idx >= 0 && app.scr_hensu[ 1700 + list_idx ] != -1 ){
			int lp;

			int item_no;
			
			if( mode == 0 ){
				// Converts the 1-based record number into an offset from 1850. The range check
				// keeps the write inside the 150 records (offsets 0 to 1192).
				param_idx = ((short)( app.scr_hensu[ 1700 + list_idx ] >> 8 & 255 )-1)*8;
				if( param_idx >= 0 && param_idx < 1200 ){
					app.scr_hensu[ 1850 + param_idx ] = -1;
					for( lp = 1 ; lp < 8 ; lp++ ){
						app.scr_hensu[ 1850 + param_idx + lp ] = 0;
					}
				}
			}
			app.scr_hensu[ 1700 + list_idx ] = -1;
			for( idx = list_idx ; idx < 150 ; idx++ ){
				if( app.scr_hensu[ 1700 + idx ] == -1 ){
					for( lp = idx + 1 ; lp < 150 ; lp++ ){
						if( app.scr_hensu[ 1700 + lp ] != -1 ){
							item_no = app.scr_hensu[ 1700 + idx ];
							app.scr_hensu[ 1700 + idx ] = app.scr_hensu[ 1700 + lp ];
							app.scr_hensu[ 1700 + lp ] = (short)item_no;
							break;
						}
					}
				}
			}
		}
	}
	/// <summary>
	/// Two-step deletion. Mode 0 clears one entry and its record without shifting, so the other
	/// list indexes stay valid while several are removed. Any other mode then compacts the whole
	/// list once.
	/// </summary>
	private void del_have_wep_item_list( GameLib app , int list_idx , int mode )
	{
		int idx;

		int param_idx;
		int lp;
		
		int item_no;
		
		if( mode == 0 ){
			if( list_idx >= 0 && app.scr_hensu[ 1700 + list_idx ] != -1 ){
				param_idx = ((short)( app.scr_hensu[ 1700 + list_idx ] >> 8 & 255 )-1)*8;
				if( param_idx >= 0 && param_idx < 1200 ){
					app.scr_hensu[ 1850 + param_idx ] = -1;
					for( lp = 1 ; lp < 8 ; lp++ ){
						app.scr_hensu[ 1850 + param_idx + lp ] = 0;
					}
				}
				app.scr_hensu[ 1700 + list_idx ] = -1;
			}
		}else{
			for( idx = 0 ; idx < 150 ; idx++ ){
				if( app.scr_hensu[ 1700 + idx ] == -1 ){
					for( lp = idx + 1 ; lp < 150 ; lp++ ){
						if( app.scr_hensu[ 1700 + lp ] != -1 ){
							item_no = app.scr_hensu[ 1700 + idx ];
							app.scr_hensu[ 1700 + idx ] = app.scr_hensu[ 1700 + lp ];
							app.scr_hensu[ 1700 + lp ] = (short)item_no;
							break;
						}
					}
				}
			}
		}
	}
	
	/// <summary>
	/// Draws up to four option slots of record param_idx. Drawing stops at a slot of type
	/// KEY_DIR_11, or at an empty slot unless mode is 2. ofs_x gives the per-slot horizontal
	/// spacing for each mode.
	/// </summary>
	private void wep_option_draw( GameLib app , int x , int y , int param_idx , int mode )
	{
		
		int lp;
		int sub_y=0;
		
		int slot_type;

		int para;
		int add_para;
		
		int[] ofs_x ={ 78,175,175,KEY_ALL_WORK_IDX,78};
		
		for( lp = 0 ; lp < 4 ; lp++ ){
			slot_type = get_wep_param( app , param_idx , 10 + lp );
			if( mode == 2 || slot_type > 0 ){
				if( slot_type == KEY_DIR_11 ){
					break;
				}
				if( mode == 1 ){
					string str;

					__setColor( app , (int)0xffffff );
					setShadowColor( app , 0 );
					// Mode 1 also shows a pending bonus from app.slot_param_lv, capped so value
					// plus bonus stays within add_para (100, or KEY_DIR_11 for slot type
					// KEY_DIR_8). For example, value 90 with bonus 15 draws "＋10".
					add_para = 100;
					if( slot_type == KEY_DIR_8 ){
						add_para = KEY_DIR_11;
					}
					if( japan ){
						str = String.Format( "スロット{0}" , get_str_large_num( app ,lp + 1 , 1 ));
					}else{
						str = String.Format( "Slot {0}" , get_str_large_num( app ,lp + 1 , 1));
					}
					drawString_sub( app , str , x + 60 + lp * ofs_x[ mode ] , y + KEY_DIR_SC_DN ,9);
					draw_ptn_sub( app , para_icon_tbl[ slot_type -1 ] , x + lp * ofs_x[ mode ], y + KEY_DIR_27 , 60 , 60 , 0 );
					para = get_wep_param( app , param_idx , 2 + lp );
					draw_kazu_str_sub( app , para , 1 , x + 138 - 65 -sub_y + lp * ofs_x[ mode ] , y + KEY_DIR_ANA_ALL3 , 1 ,8 , KEY_DIR_2 );
					drawString_sub( app , "％" , x + 138 - KEY_DIR_ASTER + 2 -sub_y +  lp * ofs_x[ mode ] , y + KEY_DIR_ANA_ALL3 ,8);
					
					__setColor( app , 0xffff);
					if( app.slot_param_lv[ lp ] > 0 && para < add_para ){
						if(app.slot_param_lv[ lp ] + para > add_para){
							para = add_para - para;
						}else{
							para = app.slot_param_lv[ lp ];
						}
						drawString_sub( app , "＋" , x + 138 - KEY_DIR_ASTER + KEY_DIR_7 -sub_y +  lp * ofs_x[ mode ] , y + KEY_DIR_ANA_ALL3 , 8 );
						draw_kazu_str_sub( app , para , 1 , x + 138 - KEY_DIR_ASTER + KEY_DIR_ANA_ALL4 -sub_y + lp * ofs_x[ mode ] , y + KEY_DIR_ANA_ALL3 , 1 ,8 , KEY_DIR_2 );
					}
				}
				else if( mode == 2 ){
					
					string str;
					
					__setColor( app , (int)0xffffff );
					setShadowColor( app , 0 );
					if( japan ){
						str = String.Format( "スロット{0}" , get_str_large_num( app ,lp + 1 , 1 ));
					}else{
						str = String.Format( "Slot {0}" , get_str_large_num( app ,lp + 1 , 1));
					}
					drawString_sub( app , str , x + 111 + lp * ofs_x[ mode ] , y + KEY_DIR_SC_DN ,9);
					if( slot_type > 0 ){
						draw_ptn_sub( app , para_icon_tbl[ slot_type -1 ] , x + KEY_DIR_23 + lp * ofs_x[ mode ], y + KEY_DIR_27 , 60 , 60 , 0 );
						para = get_wep_param( app , param_idx , 2 + lp );
						draw_kazu_str_sub( app , para , 1 , x + 110 + lp * ofs_x[ mode ] , y + KEY_DIR_ANA_ALL3 , 1 ,8 , KEY_DIR_2 );
						drawString_sub( app , "％" , x + 110 + KEY_DIR_6 + lp * ofs_x[ mode ] , y + KEY_DIR_ANA_ALL3 ,8);
					}else{
						if( japan ){
							drawString_sub( app , "空き" , x + 111 + lp * ofs_x[ mode ] , y + KEY_DIR_ANA_ALL3 , 9);
						}else{
							drawString_sub( app , "Empty" , x + 111 + lp * ofs_x[ mode ] , y + KEY_DIR_ANA_ALL3 , 9);
						}
					}
				}
				else if( mode == 3 ){
					__setColor( app , (int)0xffffff );
					setShadowColor( app , 0 );
					draw_ptn_sub( app , para_icon_tbl[ slot_type -1 ] , x - KEY_DIR_ALL + lp * ofs_x[ mode ], y , 60 , 60 , 0 );
					para = get_wep_param( app , param_idx , 2 + lp );
					draw_kazu_str_sub( app , para , 1 , x + KEY_DIR_4 + lp * ofs_x[ mode ] , y + 11 , 1 ,8 , KEY_DIR_2 );
					drawString_sub( app , "％" , x + KEY_DIR_4 + KEY_DIR_6 + lp * ofs_x[ mode ] , y + 11 ,8);
				}else{
					draw_ptn_sub( app , para_icon_tbl[ slot_type -1 ] , x + lp * ofs_x[ mode ] , y , KEY_DIR_31 , KEY_DIR_31 , 0 );
					draw_kazu_str_sub( app , get_wep_param( app , param_idx , 2 + lp ) , 1 , x + 61 - 4 + lp * ofs_x[ mode ] , y+7 -2 , 1 ,8 , KEY_DIR_2 );
				}
			}else{
				break;
			}
		}
	}

//shop    
	private void wep_list_set2( GameLib app , int chr , int sel_list_idx , int mode )
	{
		int idx;

		int item;
		int start;

		// Builds a shop-style list in app.shop_item_list with every price 0. A mode of 0 or more
		// adds entry 9999 first when item 303 is held. start moves past these fixed leading
		// entries so that only held weapons get sorted.
		start = 0;
		app.mnuMax = 0;
		if( mode >= 0 ){
			if( get_have_item_num( app , 303 , 0 ) > 0 ){
				app.shop_price_list[ app.mnuMax] = 0;
				app.shop_item_list[ app.mnuMax++] = 9999;
				start = app.mnuMax;
			}
		}
		// When the selected entry is a held weapon, the character's equipped weapon (150+chr) is
		// offered too, provided it passes the slot check. A negative mode skips that check.
		if( sel_list_idx < 150 && app.scr_hensu[ 514 + chr ] >= 60 && app.scr_hensu[ 514 + chr ] < 180 ){
			if( mode < 0 || chk_wep_slot_lv( app , 150 + chr ,mode  , KEY_DIR_ANA_ALL , sel_list_idx ) ){
				app.shop_price_list[ app.mnuMax] = 0;
				app.shop_item_list[ app.mnuMax++] = (short)( 150 + chr );
				start = app.mnuMax;
			}
		}
		for( idx = 0 ; idx < 150 ; idx++ ){
			// The selected held entry itself is left out, and only items whose item_dat_tbl bit
			// for chr is set are listed.
			if( sel_list_idx >= 150 || sel_list_idx != idx ){
				if( app.scr_hensu[ 1700 + idx ] != -1 ){
					if( mode < 0 || chk_wep_slot_lv( app , idx ,mode  , KEY_DIR_ANA_ALL , sel_list_idx ) ){
						item = (short)( app.scr_hensu[ 1700 + idx ] & 255 )+ 60;
						if( ( item_dat_tbl[ item][3] & (1<<chr)) != 0 ){
							app.shop_price_list[ app.mnuMax] = 0;
							app.shop_item_list[ app.mnuMax++] = (short)( idx );
						}
					}
				}
			}
		}
		wep_sort_list( app , app.shop_item_list , start , app.mnuMax );
	}

	private void wep_list_set( GameLib app , int chr )
	{
		int idx;

		int item;
		int start;

		start = 0;
		app.have_item_list_max = 0;
		// Builds app.have_item_list for character chr: the equipped weapon first, if any, then
		// every held weapon that character can use, sorted after the equipped entry.
		if( app.scr_hensu[ 514 + chr ] >= 60 && app.scr_hensu[ 514 + chr ] < 180 ){
			app.have_item_list[ app.have_item_list_max++] = (short)( 150 + chr );
			start = 1;
		}
		for( idx = 0 ; idx < 150 ; idx++ ){
			if( app.scr_hensu[ 1700 + idx ] != -1 ){
				item = (short)( app.scr_hensu[ 1700 + idx ] & 255 )+ 60;
				if( ( item_dat_tbl[ item][3] & (1<<chr)) != 0 ){
					app.have_item_list[ app.have_item_list_max++] = (short)( idx );
				}
			}
		}
		wep_sort_list( app , app.have_item_list , start , app.have_item_list_max );
	}
	 
	/// <summary>
	/// Sorts list[start_idx..sort_max), held-list indexes only. Entries are grouped by ascending
	/// item number, and within a group they go by ascending slot count, then ascending level.
	/// </summary>
	private void wep_sort_list(  GameLib app , short[] list , int start_idx , int sort_max )
	{
		int idx;
		int item;
		int up;
		int idx2;
		int idx3;
		int param0;
		int param1;
		int sel;
		
		int same_item_num=0;
		int[] item_no_tbl = new int[ 150];
		List<short> item_no_list2 = new List<short>(150);
	
		// Collects each distinct item byte once, in order of first appearance. Item bytes 5, 2, 5
		// give the table [5, 2].
		for( idx = start_idx ; idx < sort_max ; idx++ ){
			for( idx2 = 0 ; idx2 < 150 ; idx2++ ){
				if( idx2 == same_item_num ||item_no_tbl[ idx2 ] == (app.scr_hensu[ 1700 + list[ idx ]] & 255) ){
					if( idx2 == same_item_num ){
						item_no_tbl[ idx2 ] = (app.scr_hensu[ 1700 + list[ idx ]] & 255);
						same_item_num++;
					}
					break;
				}
			}
		}
		// Exchange sort of the distinct item bytes into ascending order, so [5, 2] becomes [2, 5].
		for( idx = 0 ; idx < same_item_num ; idx++ ){
			for( idx2 = idx + 1 ; idx2 < same_item_num ; idx2++ ){
				if( item_no_tbl[ idx ] > item_no_tbl[ idx2 ] ){
					up = item_no_tbl[ idx ];
					item_no_tbl[ idx ] = item_no_tbl[ idx2 ];
					item_no_tbl[ idx2 ] = up;
				}
			}
		}
		
		// Inserts each entry into its item's group in item_no_list2, scanning that group from its
		// end for the last entry it beats on slot count, or on level when slot counts tie. An
		// entry that beats none goes to the front of the group, and a new item starts a group at
		// the end.
		for( idx = start_idx ; idx < sort_max ; idx++ ){
			item = (app.scr_hensu[ 1700 + list[ idx ]] & 255);
			sel = item_no_list2.FindLastIndex(list_idx => (app.scr_hensu[ 1700 + list_idx ] & 255) == item);
			if(sel == -1 ){
				item_no_list2.Add(list[ idx ] );
			}else{
				param0 = get_wep_slot_num( app , (short)(app.scr_hensu[ 1700 + list[idx] ] >> 8 & 255) );
				param1 = get_wep_param( app , (short)(app.scr_hensu[ 1700 + list[idx] ] >> 8 & 255) , 1 );
				idx3 = item_no_list2.FindIndex(list_idx => (app.scr_hensu[ 1700 + list_idx ] & 255) == item);
				for( idx2 = sel ; idx2 >= idx3 ; idx2-- ){
					if( param0 > get_wep_slot_num( app , (short)( app.scr_hensu[ 1700 + item_no_list2[ idx2] ] >> 8 & 255)
					) || param0 == get_wep_slot_num( app , (short)( app.scr_hensu[ 1700 + item_no_list2[ idx2] ] >> 8 & 255 )
					) && param1 > get_wep_param( app , (short)(  app.scr_hensu[ 1700 + item_no_list2[ idx2] ] >> 8 & 255) , 1 ) ){
						item_no_list2.Insert( idx2 + 1, list[ idx ] );
						break;
					}
				}
				if( idx2 < idx3 ){
					item_no_list2.Insert(  idx3 , list[ idx ] );
				}
			}
		}
		// Writes the groups back in the ascending item order from item_no_tbl, overwriting list
		// from start_idx.
		idx2 = 0;
		for( idx = 0 ; idx < same_item_num ; idx++ ){
			idx3 = item_no_list2.FindIndex(list_idx => (app.scr_hensu[ 1700 + list_idx ] & 255) == item_no_tbl[ idx ]);
			if( idx3 >= 0 ){
				while( item_no_list2.Count > idx3 && ( app.scr_hensu[ 1700 + item_no_list2[ idx3] ] & 255 ) == item_no_tbl[ idx ] ){
					list[ start_idx + idx2] = item_no_list2[ idx3];
					idx3++;
					idx2++;
				}
			}
		}
	}
	
	/// <summary>
	/// Only resets app.mnuMax to 0; neither mode branch does anything else.
	/// </summary>
	private void custom_item_list_set( GameLib app , int mode )
	{
		app.mnuMax = 0;
		if( mode == 0 ){
		}else if( mode == 1 ){
		}
	}
	/// <summary>
	/// Experience needed for the next level: atk × (0.5 + atk/200), truncated and capped at 999.
	/// atk 50 gives 37, atk 100 gives 100, and atk 200 gives 300.
	/// </summary>
	private int get_wep_next_exp( int atk )
	{
		float rate;
		
		int next_exp;
		
		rate = 0.5f + ( atk/100.0f)* 0.5f;
		next_exp = (int)(atk * rate);
		
		if( next_exp > 999 ){
			next_exp = 999;
		}
		return( next_exp );
	}
	
	/// <summary>
	/// Uses mode 3 (base plus level, no character bonuses) as the input to get_wep_next_exp.
	/// </summary>
	private int get_equ_wep_next_exp( GameLib app , int chr )
	{
		int atk;
		
		atk = get_equ_wep_atk( app , chr , 3 );
		return( get_wep_next_exp( atk ));
	}
	private int get_equ_wep_next_exp( GameLib app , int chr , int add_lv )
	{
		int atk;
		
		atk = get_equ_wep_atk( app , chr , 3 , add_lv );
		return( get_wep_next_exp( atk ));
	}
	
	private int get_have_wep_next_exp( GameLib app , int list_idx )
	{
		int atk;
		
		atk = get_have_wep_atk( app , list_idx , 3 );
		return( get_wep_next_exp( atk ));
	}
	private int get_have_wep_next_exp( GameLib app , int list_idx , int add_lv)
	{
		int atk;
		
		atk = get_have_wep_atk( app , list_idx , 3 , add_lv );
		return( get_wep_next_exp( atk ));
	}
	
	/// <summary>
	/// Only mode 1 is checked: true when the record's level word is 999 or more. Every other mode
	/// returns false.
	/// </summary>
	private bool chk_wep_lv_max( GameLib app ,int list_idx , int mode )
	{
		int param_idx;
		
		bool max;
		
		max = false;
		
		if( list_idx >= 150 ){
			param_idx = app.scr_hensu[ 1694 + (list_idx - 150) ];
		}else{
			param_idx = (short)(app.scr_hensu[ 1700 + list_idx ] >> 8 & 255 );
		}
		if( mode == 1){
			if( get_wep_param( app , param_idx , 1 ) >= 999 ){
				max = true;
			}
		}else if( mode >= 2 && mode <= 5 ){
		}
		return( max );
	}
	/// <summary>
	/// Checks whether weapon list_idx has a usable slot of at least level lv that weapon
	/// sel_list_idx does not already have. slot_type 0 accepts any type except 0 and KEY_DIR_11.
	/// </summary>
	private bool chk_wep_slot_lv( GameLib app , int list_idx , int slot_type ,int lv , int sel_list_idx )
	{
		int param_idx;
		int lp;
		
		int slot;
		
		bool chk;

		chk = false;

		if( list_idx >= 150 ){
			param_idx = app.scr_hensu[ 1694 + (list_idx - 150) ];
		}else{
			param_idx = (short)(app.scr_hensu[ 1700 + list_idx ] >> 8 & 255 );
		}
		
		if( slot_type == 0 ){
			for( lp = 0 ; lp < 4 ; lp++ ){
				slot = get_wep_param( app , param_idx , 10 + lp );
				if( slot > 0 && slot != KEY_DIR_11 && get_wep_param( app , param_idx , 2 + lp ) >= lv ){
					chk = true;
					// In the any-type search a match is dropped when the target already has that
					// type, and the loop goes on to the next slot; it stops only at a match the
					// target lacks.
					if( chk_have_wep_slot( app , sel_list_idx , slot ) ){
						chk = false;
					}else{
						break;
					}
				}
			}
		}else{
			for( lp = 0 ; lp < 4 ; lp++ ){
				if( get_wep_param( app , param_idx , 10 + lp ) == slot_type && get_wep_param( app , param_idx , 2 + lp ) >= lv ){
					chk = true;
					break;
				}
			}
			if( chk && chk_have_wep_slot( app , sel_list_idx , slot_type ) ){
				chk = false;
			}
		}
		return( chk );
	}
	/// <summary>
	/// Holding limit: 100 plus 10 per item 339 held, capped at 150. Three held gives 130; six or
	/// more gives 150.
	/// </summary>
	private int get_now_wep_have_max(  GameLib app )
	{
		int max;
		
		max = 100;
		max += get_have_item_num( app , 339 , 0 )*10;
		if( max > 150 ){
			max = 150;
		}
		return( max );
	}
	/// <summary>
	/// Reads a flick only while no slide is running. It returns 2 or 3 for a flick past the last or
	/// first page and 1 when a slide starts or is already running. Otherwise it returns 0, and a
	/// zero or KEY_DIR_5 result from drag_ctrl also resets the offset.
	/// </summary>
	private int menu_flick_chk( GameLib app , int sel , int max )
	{
		int flick;
		
		int mode =0;

		int x1 , x2 , y1 , y2 , len;
		if( app.menu_pos_spd_x == 0 ){
			flick = drag_ctrl( 0 , out x1 , out y1 , out x2 , out y2 , out len , true , KEY_DIR_1 );
			if( flick == 0 || flick == KEY_DIR_5 ){
				app.menu_pos_add_x = 0;
			}else if( max > 0 ){
				// A flick in 10..KEY_DIR_SC_DN starts a slide with speed -1, which menu_flick_ctrl
				// turns into sel += add. A flick in 2..5 uses speed 1 and moves sel back.
				if( flick >= 10 && flick <= KEY_DIR_SC_DN ){
					if( sel == max ){
						mode = 2;
					}else{
						app.menu_pos_add_x = 0;
						app.menu_pos_spd_x = -1;
						mode = 1;
					}
				}else if( flick >= 2 && flick <= 5 ){
					if( sel == 0 ){
						mode = 3;
					}else{
						app.menu_pos_add_x = 0;
						app.menu_pos_spd_x = 1;
						mode = 1;
					}
				}
			}
		}else{
			mode = 1;
		}
		return( mode );
	}
	
	/// <summary>
	/// Advances the slide one step per call. It returns 1 on the call that finishes and applies the
	/// page change to sel.
	/// </summary>
	private int menu_flick_ctrl( GameLib app , ref int sel , int add )
	{
		int mode = 0;

		if( app.menu_pos_spd_x != 0 ){
			int spd;
			// Remaining distance to ±960. Each step moves 85% of it, truncated and clamped to
			// ±100. From offset 0 with speed -1 the steps are -100 until the remaining distance is
			// small, then shrink, for example -60 → -51.
			spd = 960 * app.menu_pos_spd_x - app.menu_pos_add_x;
			int work;
			work = spd * 85 / 100;
			if( work > 100 ){
				work = 100;
			}else if( work < -100 ){
				work = -100;
			}
			app.menu_pos_add_x  += work;
			// The test uses the distance measured before this step's move, so the slide ends once
			// fewer than 10 units remained. The offset and speed are then cleared for the next
			// flick.
			if( ( app.menu_pos_spd_x < 0 && spd > -10) ||  ( app.menu_pos_spd_x > 0 && spd < 10)){
				sel -= (short)(app.menu_pos_spd_x * add);
				app.menu_pos_add_x = 0;
				app.menu_pos_spd_x = 0;
				mode = 1;
			}
		}
		return( mode );
	}  
}
