using System;

public partial class gameSystem
{
	/// <summary>
	/// Runs the help screen's input each frame in two phases: with sys_menu_pha 0 it picks one of
	/// the ten topics, and otherwise it scrolls the chosen topic's text through help_idx_sta by
	/// drag, inertia, the analog bar and keys. Input is read only while menu_act_time and
	/// title_menu_end_flg are both 0. The exit block further down runs only when the screen was
	/// opened through title_jump.
	/// </summary>
	void menu_help_ctrl(GameLib app)
	{
		int c;
		int sel = 0;
		int enter = 0;
		if( app.menu_act_time == 0 && app.title_menu_end_flg == 0 )
		{
			if( app.selGrp != 0 || app.title_jump != 0 )
			{
				int moji_pos;
				int flick_x;
				int flick_y;
				int flick_spd_x;
				int flick_spd_y;
				int flick_cnt;
				int flick_dir;
				
				if( app.sys_menu_pha == 0 )
				{
					// Reacts only when none of the joyCnt bits in mask 1225 are held and some
					// trigger bit in bits 14 to 23 fired. Those bits are direct picks of a topic
					// cell.
					if( ( ( app.joyCnt & 1225 ) == 0 ) && ( app.joyTrg & (0x3ff<<14) ) != 0 )
					{
						int work;
						
						work = get_sc_key_idx(app.joyTrg & (0x3ff<<14));
						// Picking the cell that is already selected confirms it, as the select key
						// does. Picking a different cell only moves the cursor, so opening a topic
						// by touch takes two taps.
						if( work == app.help_sub_idx )
						{
							enter = 1;
						}
						else
						{
							snd_req_sub( app, KEY_DIR_7, 1 );
							sel = 1;
							app.help_sub_idx = (sbyte)work;
							sel_ctrl_sub_init( app, 2, app.help_sub_idx, 10, 2, 1);
						}
					}
					// sel is still 0 only when no cell moved the cursor this frame, so a cursor
					// move and an open never happen in the same frame.
					if( sel == 0 )
					{
						if( ( app.joyTrg & _KEY_DIR_SELECT ) != 0 || ( enter != 0 ) )
						{
							// Has one entry per topic, indexed by help_sub_idx. It picks the
							// pattern number passed to the image load for that topic's pictures.
							int[]  ptn = new int[10]{4,4,4,KEY_DIR_SC_UP,KEY_DIR_SC_UP,KEY_DIR_SC_DN,KEY_DIR_SC_DN,KEY_DIR_SC_DN,14,14};
							snd_req_sub( app, KEY_DIR_8, 1 );
							
							// Switches to the text phase and starts at the top. help_idx_sta is
							// the scroll offset, where each text line is KEY_DIR_16 units.
							app.sys_menu_pha = 1;
							app.help_idx = 0;
							app.help_idx_sta = 0;
							
							if( japan == true )
								app.menu_title = help_head[app.help_sub_idx];
							else
								app.menu_title = e_help_head[app.help_sub_idx];
								
							image_ptn_set_name_png( app, "set", KEY_DIR_26, help_ptn, 1103, ptn[app.help_sub_idx], KEY_ALL_WORK_IDX );
						}
						else
						{
							// When nothing was confirmed, sel_ctrl moves the cursor and returns
							// the new topic index.
							app.help_sub_idx = (sbyte)sel_ctrl(app);
						}
					}
				}
				else
				{	//キー変換
					// Turns the page triggers into enter 1 and 2 and the held scroll keys into
					// enter 3 and 4. Those values are read only in the key branch below, which
					// runs when there is no drag or inertia.
					if( ( app.joyCnt & 1225 ) == 0 )
					{
						if( ( app.joyTrg & _KEY_DIR_4 ) != 0 )
						{
							enter = 1;
						}
						else if( ( app.joyTrg & _KEY_DIR_5 ) != 0 )
						{
							enter = 2;
						}
						else if( ( app.joyCnt & _KEY_DIR_SC_UP ) != 0 )
						{
							enter = 3;
						}
						else if( ( app.joyCnt & _KEY_DIR_SC_DN ) != 0 )
						{
							enter = 4;
						}
					}
					
					// Reads drag area 0, the area menu_help_draw registers with drag_area_set.
					// flick_y is the drag distance and flick_dir is the flick direction code.
					flick_dir = drag_ctrl( 0, out flick_x, out flick_y, out flick_spd_x, out flick_spd_y, out flick_cnt, true, 7 );
					if( ( flick_y != 0 ) || ( app.help_idx_ana_spd != 0 ) )
					{
						if( app.help_idx_ana_spd != 0 )
						{
							// A new touch, seen as drag_start_y[0] set, stops the inertia and
							// makes the current offset the base for the drag.
							if( drag_start_y[0] != -1 )
							{
								app.help_idx_ana_y = 0;
								app.help_idx_sta_bk = app.help_idx_sta;
								app.help_idx_ana_spd = 0;
							}
							else
							{
								// help_idx_ana_spd is scaled by 65535. For example, a speed of
								// 20*65535 moves the offset up by 20 units, and the speed then
								// falls by 15% to 17*65535. The inertia stops once the speed is
								// within 5 units.
								app.help_idx_sta += (short)(app.help_idx_ana_spd * -1/65535);
								app.help_idx_ana_spd = app.help_idx_ana_spd * 85/100;
								if( app.help_idx_ana_spd/65535 <= 5 && app.help_idx_ana_spd/65535 >= -5 )
								{
									app.help_idx_ana_spd = 0;
								}
							}
						}
						else
						{
							// The drag is negated so the text follows the finger, and the offset
							// is set from the base captured when the drag began.
							flick_y *= -1;
							// A value of -1 is set on each frame without a drag or inertia. It
							// marks the first frame of a new drag, so that frame only captures the
							// base.
							if( app.help_idx_ana_y == -1 )
							{
								app.help_idx_ana_y = 0;
								app.help_idx_sta_bk = app.help_idx_sta;
								app.help_idx_ana_spd = 0;
							}
							else
							{
								app.help_idx_sta = (short)(app.help_idx_sta_bk + flick_y);
								// A flick in direction 6 to 9 or 14 to 17 starts inertia. The
								// speed grows with the distance of the code from 6 or 14, with
								// opposite signs for the two ranges.
								if( flick_dir >= 6 && flick_dir <= 9 )
								{
									app.help_idx_ana_spd = -(KEY_DIR_6+(flick_dir-6)*KEY_DIR_1)*65535;
								}
								else if( flick_dir >= 14 && flick_dir <= 17 )
								{
									app.help_idx_ana_spd = (KEY_DIR_6+(flick_dir-14)*KEY_DIR_1)*65535;
								}
							}
						}
						
						// Keeps the drag and inertia offset between 0 and (Length-KEY_DIR_1)
						// lines. On hitting either end the inertia stops and the drag start is
						// reset, so further dragging moves from the limit.
						if( japan == true )
						{
							if( app.help_idx_sta < 0 )
							{
								app.help_idx_sta = 0;
								app.help_idx_sta_bk = app.help_idx_sta;
								app.help_idx_ana_spd = 0;
								drag_ctrl_start_pos_set(0, 0, 0);
							}
							else if( app.help_idx_sta > ((help[app.help_sub_idx].Length-KEY_DIR_1)*KEY_DIR_16) )
							{
								app.help_idx_sta = (short)((help[app.help_sub_idx].Length-KEY_DIR_1)*KEY_DIR_16);
								app.help_idx_sta_bk = app.help_idx_sta;
								app.help_idx_ana_spd = 0;
								drag_ctrl_start_pos_set(0, 0, 0);
							}
						}
						else
						{
							if( app.help_idx_sta < 0 )
							{
								app.help_idx_sta = 0;
								app.help_idx_sta_bk = app.help_idx_sta;
								app.help_idx_ana_spd = 0;
								drag_ctrl_start_pos_set(0, 0, 0);
							}
							else if( app.help_idx_sta > ((e_help[app.help_sub_idx].Length-KEY_DIR_1)*KEY_DIR_16) )
							{
								app.help_idx_sta = (short)((e_help[app.help_sub_idx].Length-KEY_DIR_1)*KEY_DIR_16);
								app.help_idx_sta_bk = app.help_idx_sta;
								app.help_idx_ana_spd = 0;
								drag_ctrl_start_pos_set(0, 0, 0);
							}
						}
					}
					else
					{
						app.help_idx_ana_y = -1;
						if( ( app.joy & _KEY_DIR_ANA_ALL3 ) != 0 )
						{
							// The cursor position on the 322-unit bar is scaled to 0..65535, then
							// to the scroll range. For example, c=161 gives moji_pos 32767, which
							// is about half the maximum offset.
							c = get_analog_item_bar_cur_pos( app, 160, 322, 0, 2 );
							moji_pos = c*65535/322;
							if( japan == true )
							{
								app.help_idx_sta = (short)(((help[app.help_sub_idx].Length-KEY_DIR_1)*KEY_DIR_16)*moji_pos/65535);
							}
							else
							{
								app.help_idx_sta = (short)(((e_help[app.help_sub_idx].Length-KEY_DIR_1)*KEY_DIR_16)*moji_pos/65535);
							}
						}
						else if( ( app.joyCnt & 1 ) != 0 || enter == 3 )
						{
							// Holding the key speeds the scroll up: genCnt grows by 2 each frame
							// up to KEY_DIR_14, and each step is 6*genCnt units, so the first
							// frame moves 12.
							app.genCnt += 2;
							if( app.genCnt > KEY_DIR_14 )		app.genCnt = KEY_DIR_14;
							if( app.help_idx_sta > 0 )
							{
								app.help_idx_sta -= (short)((1*6)*app.genCnt);
								if( app.help_idx_sta < 0 )		app.help_idx_sta = 0;
							}
							else
							{
								// Pressing up at the top wraps to the last start offset. This is
								// clamped to 0 when the topic has fewer than KEY_DIR_1 lines.
								if( japan == true )
								{
									app.help_idx_sta = (short)((help[app.help_sub_idx].Length-KEY_DIR_1)*KEY_DIR_16);
								}
								else
								{
									app.help_idx_sta = (short)((e_help[app.help_sub_idx].Length-KEY_DIR_1)*KEY_DIR_16);
								}
								if( app.help_idx_sta < 0 )		app.help_idx_sta = 0;
							}
						}
						else if( ( app.joyCnt & 8 ) != 0 || enter == 4 )
						{
							app.genCnt += 2;
							if( app.genCnt > KEY_DIR_14 )		app.genCnt = KEY_DIR_14;
							if( japan == true )
							{
								// For key scrolling, the bottom limit is the total height minus
								// the 450-unit view. Scrolling down from exactly that limit wraps
								// to the top, and any other step is clamped to the limit.
								if( app.help_idx_sta+450 == help[app.help_sub_idx].Length*KEY_DIR_16 )
								{
									app.help_idx_sta = 0;
								}
								else
								{
									app.help_idx_sta += (short)(6*app.genCnt);
									if( app.help_idx_sta+450 > help[app.help_sub_idx].Length*KEY_DIR_16 )		app.help_idx_sta = (short)(help[app.help_sub_idx].Length*KEY_DIR_16-450);
								}
							}
							else
							{
								if( app.help_idx_sta+450 == e_help[app.help_sub_idx].Length*KEY_DIR_16 )
								{
									app.help_idx_sta = 0;
								}
								else
								{
									app.help_idx_sta += (short)(6*app.genCnt);
									if( app.help_idx_sta+450 > e_help[app.help_sub_idx].Length*KEY_DIR_16 )		app.help_idx_sta = (short)(e_help[app.help_sub_idx].Length*KEY_DIR_16-450);
								}
							}
						}
						else if( ( app.joyCnt & 128 ) != 0 || enter == 1 )
						{
							// The page keys move a fixed 14*KEY_DIR_1 per trigger with no
							// speed-up, and they wrap at both ends just as the held keys do.
							if( app.help_idx_sta > 0 )
							{
								app.help_idx_sta -= 14*KEY_DIR_1;
								if( app.help_idx_sta < 0 )		app.help_idx_sta = 0;
							}
							else
							{
								if( japan == true )
								{
									app.help_idx_sta = (short)((help[app.help_sub_idx].Length-KEY_DIR_1)*KEY_DIR_16);
								}
								else
								{
									app.help_idx_sta = (short)((e_help[app.help_sub_idx].Length-KEY_DIR_1)*KEY_DIR_16);
								}
								if( app.help_idx_sta < 0 )		app.help_idx_sta = 0;
							}
						}
						else if( ( app.joyCnt & 64 ) != 0 || enter == 2 )
						{
							if( japan == true )
							{
								if( app.help_idx_sta+450 == help[app.help_sub_idx].Length*KEY_DIR_16 )
								{
									app.help_idx_sta = 0;
								}
								else
								{
									app.help_idx_sta += 14*KEY_DIR_1;
									if( app.help_idx_sta+450 > help[app.help_sub_idx].Length*KEY_DIR_16 )		app.help_idx_sta = (short)(help[app.help_sub_idx].Length*KEY_DIR_16-450);
								}
							}
							else
							{
								if( app.help_idx_sta+450 == e_help[app.help_sub_idx].Length*KEY_DIR_16 )
								{
									app.help_idx_sta = 0;
								}
								else
								{
									app.help_idx_sta += 14*KEY_DIR_1;
									if( app.help_idx_sta+450 > e_help[app.help_sub_idx].Length*KEY_DIR_16 )		app.help_idx_sta = (short)(e_help[app.help_sub_idx].Length*KEY_DIR_16-450);
								}
							}
						}
						// Releasing the held bits in mask 9 resets the speed-up, so the next hold
						// starts slowly again.
						if( ( app.joy & 9 ) == 0 )	app.genCnt = 0;
					}
				}
			}
		}
		
		if( app.title_jump != 0 && app.menu_act_time == 0 )
		{
			if( app.title_menu_end_flg != 0 )
			{
				app.gamPha = app.bk_gamPha;
				bgm_req( app, app.bk_bgm );
				
				app.sftKeyChg = 3;
				app.sftKeyChg2 = 0;
				app.not_flip_cnt = (int)1;
				if( app.title_jump != 0 )	app.sftKeyChg2 = 0;
				if( app.title_jump != 0 )	app.sftKeyChg2 = 7;
				sel_ctrl_sub_init( app, 1, app.selSys, 5, 1, 1 );
				app.title_jump = 0;
				app.sys_menu_pha = 0;
				app.title_menu_end_flg = 0;
				GSYS.res_unload_req_flg = 1;
			}
			else if( ( app.joyTrg & _KEY_DIR_SOFT1 ) != 0 )
			{
				snd_req_sub( app, KEY_DIR_8, 1 );
				if( app.sys_menu_pha == 0 || ( app.joyTrg & _KEY_DIR_SOFT1 ) == 0 )
				{
					app.title_menu_end_flg = 1;
					app.sftKeyChg = 0;
				}
				else
				{
					image_delete(app, KEY_DIR_26);
					if( japan == true )
						app.menu_title = "ヘルプ";
					else
						app.menu_title = "Help";
					app.sys_menu_pha = 0;
				}
			}
		}
	}

	/// <summary>
	/// Draws whichever phase menu_help_ctrl left active. In the list phase it draws ten topic cells
	/// and a header with two description lines. In the text phase it draws the lines under a clip
	/// and a scroll bar.
	/// </summary>
	void menu_help_draw(GameLib	app)
	{
		int		i, j, a = 463, b, c = 134, k, l, n = 0;
		int[]		fc = new int[6]{ 0xf3d700, 0x815e2d, 0x9ae200, 0x110bbff, 0x4becff, 0x4becff };
		
		snd_on_off_chk( app );
		
		if( app.sys_menu_pha == 0 )
		{
			for( i = 0; i < 10; i++ )
			{
				// Lays the cells out in two columns of 430 units and rows of 105 units. For
				// example, i=3 is drawn at a=495, c=231.
				a = 65+(i%2)*430;
				c = 126+(i/2)*105;
				k = 8;
				j = 0;
				__setColor( app, 0xffffff );
				setShadowColor( app, 0 );
				// The selected cell is drawn in yellow, with j=4 and bit 14 added to the draw
				// flags.
				if( i == app.help_sub_idx )
				{
					j = 4;
					k |= 1<<14;
					__setColor( app, 0xffff00 );
				}
				draw_win_cur_area( app, a, c, 400, 70, k, j, 100, (14 + i));
					
				if( japan == true )
					drawString_sub( app, help_head[i], a+(400/2), c+KEY_DIR_9, 9 );
				else
					drawString_sub( app, e_help_head[i], a+(400/2), c+KEY_DIR_9, 9 );
			}
			
			window_draw( app, 6, 8, 948, 74, 4, 1, 100 );
			__setColor( app, 0xffffff );
			setShadowColor( app, 0 );
			if( japan == true )
			{
				for( i = 0; i < 2; i++ )
				{
					// Each topic has two description strings, at indexes help_sub_idx*2 and
					// help_sub_idx*2+1.
					drawString_sub( app, help_head_setumei[app.help_sub_idx*2+i], 480, KEY_DIR_2+i*KEY_DIR_16, 9 );
				}
			}
			else
			{
				for( i = 0; i < 2; i++ )
				{
					drawString_sub( app, e_help_head_setumei[app.help_sub_idx*2+i], 480, KEY_DIR_2+i*KEY_DIR_16, 9 );
				}
			}
		}
		else
		{
			int hd, sub;
			int font_bk = -1;
			
			// hd is the first visible line and sub is the part of that line already scrolled past.
			// Every line is drawn sub units higher, which gives smooth scrolling.
			hd  = app.help_idx_sta/KEY_DIR_16;
			sub = app.help_idx_sta%KEY_DIR_16;
			
			drag_area_set(0, 4, KEY_ALL_WORK_IDX, 863, 516, 0, 0, 0, 0, 0, 0, 0, 0);
			setClipPush();
			// The clip starts at the text top (c=134) and is 450 units tall, the same view height
			// the scroll limits in menu_help_ctrl use.
			setClip(0, c, 960, 450);
			
			n = 15;
			// Fifteen lines fill the view. One more is drawn when the view sits partway into a
			// line, so the bottom line that is only partly shown is drawn too.
			if( sub != 0 )		n++;
			
			b = a;
			// English text uses a smaller font, and the old font is put back after the loop.
			if( japan == false )
				font_bk = setFont(0, -2);
			for( i = 0; i < n; i++ )
			{
				if( japan == true && hd+i >= help[app.help_sub_idx].Length )
					break;
				if( japan == false && hd+i >= e_help[app.help_sub_idx].Length )
					break;
				l = 0;
				a = b;
				// Empty strings draw nothing but still move c down by a line.
				if( japan == true && help[app.help_sub_idx][hd+i].Length > 0 ||
					japan == false && e_help[app.help_sub_idx][hd+i].Length > 0 )
				{
					__setColor( app, 0xffffff );
					// A line can start with a markup prefix read in a fixed order: any number of
					// #NNN picture codes, then $N$ as an x indent, then @D as a colour, then * to
					// centre the text. For example, "$20$@2abc" draws "abc" at x 483 in colour
					// fc[2]. A code out of this order is drawn as plain text.
					while( japan == true && help[app.help_sub_idx][hd+i][l] == '#' ||
							japan == false && e_help[app.help_sub_idx][hd+i][l] == '#' )
					{
						if( japan == true )
							k = Convert.ToInt32(help[app.help_sub_idx][hd+i].Substring(l+1, 3));
						else
							k = Convert.ToInt32(e_help[app.help_sub_idx][hd+i].Substring(l+1, 3));
						// Each help_ptn_tbl entry holds a pattern number, an x and a y relative to
						// the line. A negative pattern number draws nothing.
						if( help_ptn_tbl[k][0] >= 0 )
							draw_ptn( app, help_ptn_tbl[k][0], help_ptn_tbl[k][1], c+help_ptn_tbl[k][2]-sub );
						l += 4;
					}

					if( japan == true && help[app.help_sub_idx][hd+i][l] == '$' ||
						japan == false && e_help[app.help_sub_idx][hd+i][l] == '$' )
					{
						j = 1;
						while( japan == true && help[app.help_sub_idx][hd+i][l+j] != '$' ||
								japan == false && e_help[app.help_sub_idx][hd+i][l+j] != '$' )
						{
							j++;
							if( japan == true && l+j >= help[app.help_sub_idx][hd+i].Length )
								break;
							if( japan == false && l+j >= e_help[app.help_sub_idx][hd+i].Length )
								break;
						}
						if( japan == true )
							k = Convert.ToInt32(help[app.help_sub_idx][hd+i].Substring(l+1, j-1));
						else
							k = Convert.ToInt32((e_help[app.help_sub_idx][hd+i].Substring(l+1, j-1)));
						// Adds the indent to the base x of 463. a is set back to that base at the
						// start of each line.
						a += k;
						l += j+1;
					}
					if( japan == true && help[app.help_sub_idx][hd+i][l] == '@' ||
						japan == false && e_help[app.help_sub_idx][hd+i][l] == '@' )
					{
						if( japan == true )
							k = Convert.ToInt32(help[app.help_sub_idx][hd+i].Substring(l+1, 1));
						else
							k = Convert.ToInt32((e_help[app.help_sub_idx][hd+i].Substring(l+1, 1)));
						__setColor( app, (int)(fc[k]) );
						l += 2;
					}
					if( japan == true && help[app.help_sub_idx][hd+i][l] == '*' ||
						japan == false && e_help[app.help_sub_idx][hd+i][l] == '*' )
					{
						if( japan == true )
							drawStringCenter( help[app.help_sub_idx][hd+i].Substring(l+1), (960/2)-1, c-sub );
						else
							drawStringCenter( e_help[app.help_sub_idx][hd+i].Substring(l+1), (960/2)-1, c-sub );
					}
					else
					{
						if( japan == true )
							_drawString( help[app.help_sub_idx][hd+i].Substring(l), a, c-sub );
						else
							_drawString( e_help[app.help_sub_idx][hd+i].Substring(l), a, c-sub );
					}
				}
				
				c = c+KEY_DIR_16;
			}
			if( japan == false && font_bk != -1 )
				setFont(0, font_bk);
			setClipPop();
			
			if( japan == true )
				draw_item_bar_analog( app, 10+900, 0+130, 382, help[app.help_sub_idx].Length*KEY_DIR_16, 450, app.help_idx_sta );
			else
				draw_item_bar_analog( app, 10+900, 0+130, 382, e_help[app.help_sub_idx].Length*KEY_DIR_16, 450, app.help_idx_sta );
		}
	}

	/// <summary>
	/// Handles the back action. In the text phase it returns to the topic list, and in the list
	/// phase it puts back the main menu selection and title, then leaves through kill_menu.
	/// </summary>
	void menu_help_ret(GameLib app)
	{
		if( app.sys_menu_pha == 0 )
		{
			sel_ctrl_sub_init( app, 2, app.selMnu, KEY_DIR_SC_UP, 4, 1 );
			app.sub_cock_draw_cancel_flg = 0;
			app.genCnt = 0;
			
			if( japan == true )
				app.menu_title = "MENU";
			else
				app.menu_title = "Menu";
				
			kill_menu();
		}
		else
		{
			image_delete(app, KEY_DIR_26);
			if( japan == true )
				app.menu_title = "ヘルプ";
			else
				app.menu_title = "Help";
			app.sys_menu_pha = 0;
		}
	}
	
	/// <summary>
	/// Opens the item menu. It clears the selection and the list state, builds the item list and
	/// sets selSys to 1 when any item is held. It then registers the item control, draw and back
	/// handlers with add_menu.
	/// </summary>
	void menu_item_init(GameLib app)
	{
		app.sftKeyChg = 3;
		app.sftKeyChg2 = 0;
		app.have_item_list_max = 0;
		app.show_item_sel = 0;
		
		app.selGrp = 0;
		app.selSys = 0;
		app.itemIdx = 0;
		app.itemIdxSta = 0;
		
		// The player count is stored before item_list_make runs, on the same app.
		app.player_max = (sbyte)player_num_get( app );
		item_list_make( app, 0 );
		
		if( app.have_item_list_max > 0 )
		{
			app.selSys = 1;
		}
		
		sel_ctrl_init( app, 1, app.selGrp, 5 );
		GSYS.res_unload_req_flg = 1;
		
		app.genCnt = 0;
		
		if( japan == true )
			app.menu_title = "アイテム";
		else
			app.menu_title = "Item";
		
		app.menu_pos_add_x = 0;
		app.menu_pos_spd_x = 0;
		app.menu_flick_jump_idx = -1;
		app.menu_flick_jump_csr = -1;
		
		page_window_touch_init( app );
		
		app.item_dust_flg = 0;
		
		app.genFlg = 0;
		
		add_menu( new Delegate(menu_item_ctrl), new Delegate(menu_item_draw), new Delegate(menu_item_ret) );
	}
}
