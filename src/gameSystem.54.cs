/*
 * Draws the equipment screen of the in-game menu and runs its item picker, plus the two-tab
 * story/quest log. menu_soubi_draw shows the shown character's four slots, two 'strongest'
 * buttons, stats and a confirmation overlay. menu_soubi_sub_init pushes an item picker whose ctrl,
 * draw and back handlers are registered together through add_menu and popped by kill_menu. The
 * picker and soubi_param_draw share app.have_item_list, itemIdx and itemIdxSta, which
 * soubi_list_set is called to rebuild. soubi_param_draw previews a candidate by equipping it with
 * item_soubi_sub, re-reading the stats and equipping the previous item back, while menu_quest_init
 * rebuilds the log list from app.selSys.
 */
using System;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public partial class gameSystem
{
	/// <summary>
	/// Draws the screen for the character in party slot app.show_chr; a holds that character's id,
	/// which indexes the per-character tables below. Bit 0x80000 of app.mnuFlg marks the 'strongest
	/// equipment' overlay: while it is set, slot and button frames get touch id 0 so they can't be
	/// tapped behind it.
	/// </summary>
	private void menu_soubi_draw(GameLib app)
	{
		int a;
		int b;
		int c;
		int d;
		int e;
		int i;
		int j;
		int k;
		int l;
		string[] array2;
		if (japan)
		{
			array2 = new string[4] { "武器", "防具", "アクセサリ１", "アクセサリ２" };
		}
		else
		{
			array2 = new string[4] { "Weapon", "Armor", "Accessory 1", "Accessory 2" };
		}
		a = app.scr_hensu[269 + app.show_chr];
		window_draw(app, 6, 8, 948, 74, 4, 1, 100);
		window_draw(app, 6, 88, 948, 110, 4, 4, 100);
		for (c = 0; c < app.player_max; c++)
		{
			// Centres the portraits 156 px apart around x = 434: with three members d is 278, 434
			// and 590.
			d = 434 - (app.player_max - 1) * 78 + c * 156;
			e = 0;
			if (c == app.show_chr && app.selOptSta == 0 && app.sys_save[31] != 0)
			{
				e = 2;
			}
			draw_ptn(app, 324, d, 535);
			menu_bup_draw_sub(app, d, 535, app.scr_hensu[269 + c], 0, 0, e, 0, -1);
			// Each portrait registers touch key 24 + c, so tapping it targets that party member.
			sys_key_req(24 + c, d, 535, 90, 90, 1, 2);
			if (c == app.show_chr)
			{
				window_draw(app, d, 535, 90, 90, 256, 11, 100);
			}
		}
		for (c = 0; c < 4; c++)
		{
			// Slot 0 gets one tall box on the left; slots 1 to 3 stack down the right column 107
			// px apart (y = 229, 336, 443).
			if (c == 0)
			{
				d = 57;
				e = 247;
				i = 400;
				j = 155;
			}
			else
			{
				d = 500;
				e = 229 + (c - 1) * 107;
				i = 430;
				j = 76;
			}
			k = 8;
			b = 0;
			__setColor(app, 16777215);
			setShadowColor(app, 0);
			// The slot under the cursor is highlighted only when focus is on the slots (selOptSta
			// non-zero); flag 16384 is added only while the overlay is closed.
			if (c == app.selEqu && app.selOptSta != 0)
			{
				if ((app.mnuFlg & 524288L) == 0L)
				{
					k |= 16384;
				}
				b = 4;
				__setColor(app, 16776960);
			}
			draw_win_cur_area(app, d, e, i, j, k, b, 100, (app.mnuFlg & 524288L) == 0L ? (14 + c) : 0);
			// l is the item id in slot c: below 60 is drawn as empty, 60 to 179 uses wep_str_tbl
			// at l - 60, 180 to 239 uses amr_def_tbl at l - 180, and from 240 only the name is
			// drawn.
			l = app.scr_hensu[soubi_idx_tbl[c] + a];
			if (l >= 60)
			{
				draw_ptn_sub2(app, get_item_icon(l), d + 13, e + 17, 60, 60, 0, 100, 100, 0, 0, 0, 0, 0, 0);
				if (l < 180)
				{
					wep_name_draw(app, 150 + a, d + 60, e + 26, 0, 8);
					wep_option_draw(app, d + 40, e + 60, app.scr_hensu[1694 + a], 0);
					if (japan)
					{
						drawString_sub(app, "ＡＴＫ", d + 97, e + 125, 8);
					}
					else
					{
						drawString_sub(app, "ATK", d + 97, e + 125, 8);
					}
					// Base attack comes from the weapon table; the extra from get_equ_wep_atk mode
					// 2 is drawn after a plus sign only when positive.
					draw_kazu_str_sub(app, wep_str_tbl[l - 60], 1, d + 292 - 80, e + 125, 1, 8, 16);
					k = get_equ_wep_atk(app, a, 2);
					if (k > 0)
					{
						drawString_sub(app, "＋", d + 292 - 64 + 4, e + 125, 8);
						draw_kazu_str_sub(app, k, 1, d + 292, e + 125, 1, 8, 16);
					}
				}
				else if (l < 240)
				{
					if (japan)
					{
						drawString_sub(app, item_nam_tbl[l], d + 60, e + 10, 8);
					}
					else
					{
						drawString_sub(app, e_item_nam_tbl[l], d + 60, e + 10, 8);
					}
					if (japan)
					{
						drawString_sub(app, "ＤＥＦ", d + 260, e + 45, 8);
					}
					else
					{
						drawString_sub(app, "DEF", d + 260, e + 45, 8);
					}
					draw_kazu_str_sub(app, amr_def_tbl[l - 180], 1, d + 260 + 96, e + 45, 1, 8, 16);
				}
				else
				{
					if (japan)
					{
						drawString_sub(app, item_nam_tbl[l], d + 60, e + 25, 8);
					}
					else
					{
						drawString_sub(app, e_item_nam_tbl[l], d + 60, e + 25, 8);
					}
				}
			}
			else
			{
				if (japan)
				{
					if (c == 0)
					{
						drawString_sub(app, "未装備", d + 60, e + 26, 8);
					}
					else
					{
						drawString_sub(app, "未装備", d + 60, e + 25, 8);
					}
				}
				else if (c == 0)
				{
					drawString_sub(app, "Empty", d + 60, e + 26, 8);
				}
				else
				{
					drawString_sub(app, "Empty", d + 60, e + 25, 8);
				}
			}
			__setColor(app, 16777215);
			if (japan)
			{
				drawString_sub(app, array2[c], d + 6, e - 24, 8);
			}
			else
			{
				drawString_sub(app, array2[c], d + 6, e - 24, 8);
			}
		}
		// The two buttons follow the four slots, so their cursor positions are selEqu 4 (this
		// character) and 5 (whole party), with touch ids 18 and 19.
		for (c = 0; c < 2; c++)
		{
			if (c == 0)
			{
				b = 2;
			}
			else
			{
				b = 1;
			}
			k = 8;
			__setColor(app, 16777215);
			setShadowColor(app, 0);
			if (c + 4 == app.selEqu && app.selOptSta != 0)
			{
				if ((app.mnuFlg & 524288L) == 0L)
				{
					k |= 16384;
				}
				b = 4;
				__setColor(app, 16776960);
			}
			draw_win_cur_area(app, 58 + c * 209, 424, 190, 82, k, b, 100, (app.mnuFlg & 524288L) == 0L ? (18 + c) : 0);
			if (c == 0)
			{
				drawString_sub(app, get_chr_name(app, app.scr_hensu[269 + app.show_chr]), 153 + c * 209, 437, 9);
			}
			else if (japan)
			{
				drawString_sub(app, "全員", 153 + c * 209, 437, 9);
			}
			else
			{
				drawString_sub(app, "Party", 153 + c * 209, 437, 9);
			}
			if (japan)
			{
				drawString_sub(app, "最強装備", 153 + c * 209, 473, 9);
			}
			else
			{
				drawString_sub(app, "Strongest", 153 + c * 209, 473, 9);
			}
		}
		// The description shows only for slots 0 to 3 with focus on the slots; ids from 344 up get
		// no text here.
		if (app.selEqu < 4 && app.selOptSta != 0)
		{
			l = app.scr_hensu[soubi_idx_tbl[app.selEqu] + a];
			__setColor(app, 16777215);
			setShadowColor(app, 0);
			if (l >= 60)
			{
				if (l < 344)
				{
					for (c = 0; c < 2; c++)
					{
						if (japan)
						{
							// Description lines are stored in pairs, so item l uses entries 2l and
							// 2l+1.
							drawString_sub(app, get_quest_setumei_chg(app, item_setumei_tbl[(l << 1) + c]), 480, 16 + c * 30, 9);
						}
						else
						{
							drawString_sub(app, get_quest_setumei_chg(app, e_item_setumei_tbl[(l << 1) + c]), 480, 16 + c * 30, 9);
						}
					}
				}
			}
			else if (app.selEqu < 4)
			{
				if (japan)
				{
					drawString_sub(app, "何も装備されていません。", 480, 16, 9);
				}
				else
				{
					drawString_sub(app, "Nothing equipped.", 480, 16, 9);
				}
			}
		}
		soubi_param_draw(app, 6, 88, a);
		// The overlay is drawn last so it covers everything; selAsk 1 asks for confirmation, 2
		// reports the result.
		if ((app.mnuFlg & 0x80000) != 0)
		{
			fillRectRGB(0, 0, 960, 640, 2130706432, 0, 1);
			if (app.selAsk == 1)
			{
				// selEqu 4 is the single-character button and uses question 13; the party button
				// uses 14.
				if (app.selEqu == 4)
				{
					if (japan)
					{
						sel_window_draw(app, 8, 205, menu_sel_str_tbl[13], menu_sel_ans_str_tbl[13], 2, app.selOdr, 21, 0);
					}
					else
					{
						sel_window_draw(app, 8, 205, e_menu_sel_str_tbl[13], e_menu_sel_ans_str_tbl[13], 2, app.selOdr, 21, 0);
					}
				}
				else if (japan)
				{
					sel_window_draw(app, 8, 205, menu_sel_str_tbl[14], menu_sel_ans_str_tbl[14], 2, app.selOdr, 21, 0);
				}
				else
				{
					sel_window_draw(app, 8, 205, e_menu_sel_str_tbl[14], e_menu_sel_ans_str_tbl[14], 2, app.selOdr, 21, 0);
				}
			}
			else if (app.selAsk == 2)
			{
				window_draw(app, 8, 205, 944, 230, 8, 5, 100);
				__setColor(app, 16777215);
				setShadowColor(app, 0);
				if (japan)
				{
					if (app.selEqu == 4)
					{
						drawString_sub(app, "装備を最強にしました。", 480, 307, 9);
					}
					else
					{
						drawString_sub(app, "全員の装備を最強にしました。", 480, 307, 9);
					}
				}
				else if (app.selEqu == 4)
				{
					drawString_sub(app, "Equipped strongest equipment.", 480, 307, 9);
				}
				else
				{
					drawString_sub(app, "The party's strongest equipment was equipped!", 480, 307, 9);
				}
				// The prompt icon cycles through five frames, each held for four ticks of sysTim.
				draw_ptn(app, 281, 902, 355 + app.sysTim / 4 % 5);
				// A full-screen touch key 23 lets any tap dismiss the result message.
				sys_key_req(23, -screen_ofx, -screen_ofy, screen_width, screen_height, 1, 2);
			}
			app.clrDrw |= 524288;
		}
	}

	/// <summary>
	/// Draws the stat block at (x, y) for character id chr and, while the picker is open, the
	/// change the highlighted candidate would cause. array8 keeps the values first drawn so the
	/// preview can compare against them.
	/// </summary>
	private void soubi_param_draw(GameLib app, int x, int y, int chr)
	{
		int[] array2 = new int[6] { 0, 418, 474, 490, 498, 506 };
		int[] array3 = new int[6] { 0, 554, 562, 570, 586, 578 };
		int[] array4 = new int[6] { 0, 730, 936, 944, 960, 952 };
		string[] array5 = new string[6] { "ＨＰ", "ＭＰ", "ＳＴＲ", "ＶＩＴ", "ＩＮＴ", "ＳＰＤ" };
		string[] array6 = new string[6] { "HP", "MP", "STR", "VIT", "INT", "SPD" };
		int[] array7 = new int[5] { 896, 904, 912, 920, 928 };
		int[] array8 = new int[8];
		__setColor(app, 16777215);
		setShadowColor(app, 0);
		for (int i = 0; i < 6; i++)
		{
			if (japan)
			{
				// Stats sit in a 3×2 grid, columns 300 px apart and rows 33 px apart: i = 4 lands
				// at x+379, y+41. Stats other than HP sum three tables and are capped at 9999.
				drawString_sub(app, array5[i], x + 79 + i % 3 * 300, y + 8 + i / 3 * 33, 9, 20);
			}
			else
			{
				drawString_sub(app, array6[i], x + 79 + i % 3 * 300, y + 8 + i / 3 * 33, 9, 20);
			}
			int num;
			if (i == 0)
			{
				num = chr_para_get(app, chr, 8);
			}
			else
			{
				num = app.scr_hensu[array2[i] + chr] + app.scr_hensu[array3[i] + chr] + app.scr_hensu[array4[i] + chr];
				if (num > 9999)
				{
					num = 9999;
				}
			}
			array8[i] = num;
			draw_kazu_str_sub(app, num, 1, x + 298 - 4 - 112 + i % 3 * 300, y + 8 + i / 3 * 33, 1, 8, 16);
		}
		if (japan)
		{
			drawString_sub(app, "ＡＴＫ", x + 79, y + 80, 9, 20);
		}
		else
		{
			drawString_sub(app, "ATK", x + 79, y + 80, 9, 20);
		}
		int num2 = get_equ_wep_atk(app, chr, 0);
		array8[6] = num2;
		draw_kazu_str_sub(app, num2, 1, x + 298 - 4 - 112, y + 80, 1, 8, 16);
		if (japan)
		{
			drawString_sub(app, "ＤＥＦ", x + 379, y + 80, 9, 20);
		}
		else
		{
			drawString_sub(app, "DEF", x + 379, y + 80, 9, 20);
		}
		// DEF adds four tables and, when the item at offset 522 has id 180 or more, its value from
		// amr_def_tbl.
		num2 = app.scr_hensu[490 + chr] + app.scr_hensu[570 + chr] + app.scr_hensu[944 + chr] + app.scr_hensu[976 + chr];
		if (app.scr_hensu[522 + chr] >= 180)
		{
			num2 += amr_def_tbl[app.scr_hensu[522 + chr] - 180];
		}
		array8[7] = num2;
		draw_kazu_str_sub(app, num2, 1, x + 298 - 4 - 112 + 300, y + 80, 1, 8, 16);
		draw_ptn_sub(app, 332 + app.scr_hensu[872 + chr * 3], x + 704 - 60, y + 72, 50, 50, 0);
		for (int i = 0; i < 3; i++)
		{
			draw_ptn_sub(app, job_icon_tbl[i], x + 714 + i * 68, y + 72, 50, 50, 0);
			// Each of the three job levels is drawn as the stored value plus one.
			draw_kazu_str_sub(app, app.scr_hensu[array7[i] + chr] + 1, 1, x + 158 + 600 + i * 68, y + 6 + 5 + 66, 1, 8, 16);
		}
		// The preview runs only when the list has entries, the picker is open and no page slide is
		// in progress (menu_pos_add_x is 0).
		if (app.have_item_list_max > 0 && app.show_equ_sel != 0 && app.menu_pos_add_x == 0)
		{
			// num3 is the item currently in the slot, kept so it can be put back after the trial
			// equip.
			int num3 = app.scr_hensu[soubi_idx_tbl[app.selEqu] + chr];
			int num4 = app.have_item_list[app.itemIdx];
			int num5 = 0;
			if (app.selEqu == 0)
			{
				num5 = app.scr_hensu[1694 + chr];
				// 9999 is the remove entry and is used as is. Any other weapon entry points to a
				// record at scr_hensu[1700 + entry]: its low byte plus 60 is the weapon id and its
				// next byte moves to bits 16 to 23, so 0x0305 becomes (3 << 16) | 65.
				if (num4 != 9999)
				{
					num4 = (short)(app.scr_hensu[1700 + app.have_item_list[app.itemIdx]] & 0xFF);
					num4 = (((short)(app.scr_hensu[1700 + app.have_item_list[app.itemIdx]] >> 8 & 0xFF) & 0xFF) << 16) | ((num4 & 0xFF) + 60);
				}
			}
			// Trial-equips the candidate; the stats re-read below include it, and it must be
			// undone at the end or the candidate would stay equipped.
			item_soubi_sub(app, app.selEqu, num4, app.scr_hensu[269 + app.show_chr], -1, 1, 1);
			for (int i = 0; i < 6; i++)
			{
				int num;
				if (i == 0)
				{
					num = chr_para_get(app, chr, 8);
				}
				else
				{
					num = app.scr_hensu[array2[i] + chr] + app.scr_hensu[array3[i] + chr] + app.scr_hensu[array4[i] + chr];
					if (num > 9999)
					{
						num = 9999;
					}
				}
				// Unchanged stats draw nothing; a gain shows a plus sign in one colour and a loss
				// a minus sign in another, then para_num_str_draw gets both the new and the
				// previous value.
				if (num - array8[i] == 0)
				{
					continue;
				}
				if (num - array8[i] > 0)
				{
					__setColor(app, 65535);
					drawString_sub(app, "＋", x + 298 - 12 - 80 + i % 3 * 300, y + 8 + i / 3 * 33, 8);
				}
				else
				{
					__setColor(app, 16711680);
					drawString_sub(app, "－", x + 298 - 12 - 80 + i % 3 * 300, y + 8 + i / 3 * 33, 8);
				}
				para_num_str_draw(app, num, array8[i], x + 298 - 8 + i % 3 * 300, y + 8 + i / 3 * 33, 1, 8, 16);
			}
			int num6 = get_equ_wep_atk(app, chr, 0);
			if (num6 - array8[6] != 0)
			{
				if (num6 - array8[6] > 0)
				{
					__setColor(app, 65535);
					drawString_sub(app, "＋", x + 298 - 12 - 80, y + 80, 8);
				}
				else
				{
					__setColor(app, 16711680);
					drawString_sub(app, "－", x + 298 - 12 - 80, y + 80, 8);
				}
				para_num_str_draw(app, num6, array8[6], x + 298 - 8, y + 80, 1, 8, 16);
			}
			num6 = app.scr_hensu[490 + chr] + app.scr_hensu[570 + chr] + app.scr_hensu[944 + chr] + app.scr_hensu[976 + chr];
			if (app.scr_hensu[522 + chr] >= 180)
			{
				num6 += amr_def_tbl[app.scr_hensu[522 + chr] - 180];
			}
			if (num6 - array8[7] != 0)
			{
				if (num6 - array8[7] > 0)
				{
					__setColor(app, 65535);
					drawString_sub(app, "＋", x + 298 - 12 - 80 + 300, y + 80, 8);
				}
				else
				{
					__setColor(app, 16711680);
					drawString_sub(app, "－", x + 298 - 12 - 80 + 300, y + 80, 8);
				}
				para_num_str_draw(app, num6, array8[7], x + 298 - 8 + 300, y + 80, 1, 8, 16);
			}
			// Restores the original item; for the weapon slot the option byte saved in num5 goes
			// back in bits 16 to 23 above the 16-bit id. A negative id restores with 9999, leaving
			// the slot empty.
			if (num3 >= 0)
			{
				if (app.selEqu == 0)
				{
					num3 = ((num5 & 0xFF) << 16) | (ushort)num3;
				}
				item_soubi_sub(app, app.selEqu, num3, app.scr_hensu[269 + app.show_chr], -1, 1, 1);
			}
			else
			{
				item_soubi_sub(app, app.selEqu, 9999, app.scr_hensu[269 + app.show_chr], -1, 1, 1);
			}
		}
	}

	/// <summary>
	/// Back-button handling, innermost layer first: close the overlay, else clear show_equ_sel and
	/// reset the slot cursor, else leave the equipment screen.
	/// </summary>
	private void menu_soubi_ret(GameLib app)
	{
		if ((app.mnuFlg & 0x80000L) != 0)
		{
			// -524289 is the complement of 0x80000, so only the overlay bit is cleared.
			app.mnuFlg &= -524289;
		}
		else if (app.show_equ_sel != 0)
		{
			app.show_equ_sel = 0;
			sel_ctrl_init(app, 0, app.selEqu, 5);
		}
		else
		{
			// Leaving restores the main menu title and cursor, frees image slot 4 and pops this
			// screen with kill_menu.
			app.sftKeyChg2 = 0;
			app.genCnt = 0;
			image_delete(app, 4);
			app.sub_cock_draw_cancel_flg = 0;
			if (japan)
			{
				app.menu_title = "MENU";
			}
			else
			{
				app.menu_title = "Menu";
			}
			app.show_chr_sel = 0;
			sel_ctrl_sub_init(app, 2, app.selMnu, 12, 4, 1);
			kill_menu();
		}
	}

	/// <summary>
	/// Opens the item picker for slot selEqu: the candidate list is rebuilt for the shown character
	/// and add_menu pushes the picker's handlers on top of the equipment screen.
	/// </summary>
	private void menu_soubi_sub_init(GameLib app)
	{
		app.joy_wait = 5L;
		app.itemIdx = 0;
		app.itemIdxSta = 0;
		app.genCnt = 0;
		app.show_equ_sel = 1;
		soubi_list_set(app, app.scr_hensu[269 + app.show_chr], app.selEqu);
		app.menu_pos_add_x = 0;
		app.menu_pos_spd_x = 0;
		app.menu_flick_jump_idx = -1;
		page_window_touch_init(app);
		add_menu(menu_soubi_sub_ctrl, menu_soubi_sub_draw, menu_soubi_sub_ret);
	}

	private void menu_soubi_sub_ctrl(GameLib app)
	{
		// num2 is the first index of the last 8-item page: 17 items give 16, while 16 items give
		// 16 - 8 = 8.
		int num = 0;
		int num2 = app.have_item_list_max / 8 * 8;
		if (num2 == app.have_item_list_max)
		{
			num2 -= 8;
		}
		// When menu_flick_chk returns 2 the list jumps to the first page and 3 to the last; 0 lets
		// the page indicator handle taps.
		int num3 = menu_flick_chk(app, app.itemIdxSta, num2);
		if (num3 == 0)
		{
			// page_window_touch_ctrl gets the page count rounded up (17 items give 3) and the
			// current page; a positive result is the tapped page plus one.
			num3 = page_window_touch_ctrl(app, 480, 561, 28, 36, (app.have_item_list_max + 8 - 1) / 8, app.itemIdxSta / 8);
			if (num3 > 0)
			{
				if (num3 - 1 != app.itemIdxSta / 8)
				{
					snd_req_sub(app, 22, 1);
					menu_flick_set(app, num3 - 1, app.itemIdxSta, 8, 0);
				}
				else
				{
					page_window_touch_init(app);
				}
			}
		}
		else if (num3 == 2)
		{
			menu_flick_set(app, 0, app.itemIdxSta, 8, 1);
		}
		else if (num3 == 3)
		{
			menu_flick_set(app, num2 / 8, app.itemIdxSta, 8, 1);
		}
		// Any non-zero num3, including a page tap, skips cursor and selection handling for this
		// frame.
		if (num3 == 0)
		{
			// Only when no joyCnt bits 0x4C9 are held, the eight slot keys in bits 0x3FC000 give
			// an index which plus itemIdxSta is the tapped entry. Tapping a new entry moves the
			// cursor; tapping the highlighted one confirms it.
			if ((app.joyCnt & 0x4C9L) == 0L && (app.joyTrg & 0x3FC000L) != 0L)
			{
				int num4 = get_sc_key_idx(app.joyTrg & 0x3FC000L) + app.itemIdxSta;
				if (app.itemIdx != num4)
				{
					snd_req_sub(app, 21, 1);
					app.itemIdx = num4;
				}
				else
				{
					num = 1;
				}
			}
			if ((app.joyTrg & 0x400L) != 0L || num != 0)
			{
				// A confirm is acted on only when the list has entries and at least one holds: the
				// entry is 9999, the slot is 0 or 1, item_dat_tbl column 2 is non-zero,
				// chr_soubi_chk returns 0, or the slot already holds the entry. Otherwise the
				// picker stays open.
				if (app.have_item_list_max > 0 && (app.have_item_list[app.itemIdx] == 9999 || app.selEqu < 2 || item_dat_tbl[app.have_item_list[app.itemIdx]][2] != 0 || chr_soubi_chk(app, app.show_chr, app.have_item_list[app.itemIdx]) == 0 || app.scr_hensu[soubi_idx_tbl[app.selEqu] + app.scr_hensu[269 + app.show_chr]] == app.have_item_list[app.itemIdx]))
				{
					snd_req_sub(app, 22, 1);
					int item = app.have_item_list[app.itemIdx];
					// Weapon entries are converted to an id with option bits exactly as in
					// soubi_param_draw.
					if (app.selEqu == 0 && item != 9999)
					{
						item = (short)(app.scr_hensu[1700 + app.have_item_list[app.itemIdx]] & 0xFF);
						item = (((short)(app.scr_hensu[1700 + app.have_item_list[app.itemIdx]] >> 8 & 0xFF) & 0xFF) << 16) | ((item & 0xFF) + 60);
					}
					// Mode 0 equips for real, unlike the trial calls in soubi_param_draw; the list
					// is then rebuilt and kill_menu closes the picker.
					item_soubi(app, app.selEqu, item, app.scr_hensu[269 + app.show_chr], -1, 0);
					soubi_list_set(app, app.scr_hensu[269 + app.show_chr], app.selEqu);
					app.itemIdx = 0;
					app.itemIdxSta = 0;
					app.show_equ_sel = 0;
					app.joy_wait = 5L;
					kill_menu();
				}
			}
			else
			{
				int itemIdx = app.itemIdx;
				// item_csr_ctrl3 moves the cursor over two columns; if it didn't move, joyCnt bits
				// 1 and 8 are handled here.
				item_csr_ctrl3(app, 4, app.have_item_list_max, 2);
				if (itemIdx == app.itemIdx)
				{
					if ((app.joyCnt & 1L) != 0L)
					{
						snd_req_sub(app, 21, 1);
						// Jumps six entries on in the same column, then steps back by two until
						// inside the list: with 8 items index 1 goes to 7; with 5 items it goes 7,
						// 5, 3.
						app.itemIdx = app.itemIdx + 8 - 2;
						while (app.itemIdx >= app.have_item_list_max)
						{
							app.itemIdx -= 2;
						}
					}
					else if ((app.joyCnt & 8L) != 0L)
					{
						snd_req_sub(app, 21, 1);
						// Returns to the top row of the current page, keeping the column: index 13
						// on the page starting at 8 goes to 9.
						app.itemIdx = app.itemIdxSta + app.itemIdx % 2;
					}
				}
			}
		}
		int itemIdxSta = app.itemIdxSta;
		// menu_flick_ctrl moves itemIdxSta during a page slide and returns 0 when nothing changed
		// this frame.
		int num5 = menu_flick_ctrl(app, ref app.itemIdxSta, 8);
		if (num5 == 0)
		{
			return;
		}
		if (app.menu_flick_jump_idx >= 0)
		{
			// After a page jump the cursor goes to the new page's first entry, or to
			// menu_flick_jump_csr when set; both are reset to -1 so the jump applies once.
			app.itemIdx = (app.itemIdxSta = app.menu_flick_jump_idx);
			if (app.menu_flick_jump_csr >= 0)
			{
				app.itemIdx = app.menu_flick_jump_csr;
			}
			app.menu_flick_jump_idx = -1;
			app.menu_flick_jump_csr = -1;
		}
		else
		{
			// Otherwise the cursor shifts by the same amount as the page start, staying on the
			// same spot of the page.
			app.itemIdx += app.itemIdxSta - itemIdxSta;
		}
		// Clamps the cursor to the last entry when the new page is shorter.
		if (app.itemIdx >= app.have_item_list_max)
		{
			app.itemIdx = app.have_item_list_max - 1;
		}
	}

	private void menu_soubi_sub_draw(GameLib app)
	{
		int num2 = app.scr_hensu[269 + app.show_chr];
		// During a page jump the indicator shows the target page at once instead of sliding.
		if (app.menu_flick_jump_idx >= 0)
		{
			page_window_draw(app, 480, 561, 28, 36, (app.have_item_list_max + 8 - 1) / 8, app.menu_flick_jump_idx / 8, 0, 960);
		}
		else
		{
			page_window_draw(app, 480, 561, 28, 36, (app.have_item_list_max + 8 - 1) / 8, app.itemIdxSta / 8, app.menu_pos_add_x, 960);
		}
		window_draw(app, 6, 8, 948, 74, 4, 1, 100);
		window_draw(app, 6, 88, 948, 110, 4, 4, 100);
		// Registers the whole screen as the drag area, so a drag anywhere is picked up.
		drag_area_set(0, -screen_ofx, -screen_ofy, screen_width, screen_height, 0, 0, 0, 0, 0, 0, 0, 0);
		if (japan)
		{
			item_list_draw2(app, 69, 211, 400, 76, 421, 82, app.have_item_list, item_nam_tbl, app.itemIdxSta, 8, app.have_item_list_max, 2, app.itemIdx, 0, 5, 0, 14);
		}
		else
		{
			item_list_draw2(app, 69, 211, 400, 76, 421, 82, app.have_item_list, e_item_nam_tbl, app.itemIdxSta, 8, app.have_item_list_max, 2, app.itemIdx, 0, 5, 0, 14);
		}
		// Page arrows appear only with more than one page; their x shifts by 0 to 3 px with
		// sysTim, and touch keys 12 and 13 cover them.
		if (app.have_item_list_max > 8)
		{
			draw_ptn_sub2(app, 328, 10 - app.sysTim / 4 % 4, 250, 100, 100, 0, 70, 100, 0, 0, 0, 0, 0, 0);
			sys_key_req(12, 10, 245, 50, 50, 1, 2);
			draw_ptn_sub2(app, 329, 900 + app.sysTim / 4 % 4, 250, 100, 100, 0, 70, 100, 0, 0, 0, 0, 0, 0);
			sys_key_req(13, 895, 245, 50, 50, 1, 2);
		}
		// The description is skipped while the list is still sliding (menu_pos_spd_x non-zero).
		if (app.have_item_list_max > 0 && app.menu_pos_spd_x == 0)
		{
			int num3 = app.have_item_list[app.itemIdx];
			if (app.selEqu == 0 && num3 != 9999)
			{
				// Only the weapon id is needed for the text, so no option byte is added here.
				num3 = (short)(app.scr_hensu[1700 + app.have_item_list[app.itemIdx]] & 0xFF) + 60;
			}
			__setColor(app, 16777215);
			setShadowColor(app, 0);
			if (num3 != 9999)
			{
				if (num3 >= 60 && num3 < 344)
				{
					for (int i = 0; i < 2; i++)
					{
						if (japan)
						{
							drawString_sub(app, get_quest_setumei_chg(app, item_setumei_tbl[(num3 << 1) + i]), 480, 16 + i * 30, 9);
						}
						else
						{
							drawString_sub(app, get_quest_setumei_chg(app, e_item_setumei_tbl[(num3 << 1) + i]), 480, 16 + i * 30, 9);
						}
					}
				}
			}
			else if (japan)
			{
				drawString_sub(app, "装備を外します", 480, 16, 9);
			}
			else
			{
				drawString_sub(app, "Removes current equipment.", 480, 16, 9);
			}
		}
		soubi_param_draw(app, 6, 88, num2);
	}

	private void menu_soubi_sub_ret(GameLib app)
	{
		app.show_equ_sel = 0;
		kill_menu();
	}

	/// <summary>
	/// Opens the two-tab log: the selection control covers two tabs with focus on the list
	/// (selOptSta 1), and menu_quest_init builds tab 0.
	/// </summary>
	private void menu_memo_init(GameLib app)
	{
		app.sftKeyChg = 3;
		app.selSys = 0;
		app.selOpt = 0;
		app.selOptSta = 1;
		sel_ctrl_init(app, 1, app.selOpt, 2);
		menu_quest_init(app);
		app.sub_cock_draw_cancel_flg = 1;
		add_menu(menu_memo_ctrl, menu_memo_draw, menu_memo_ret);
	}

	private void menu_memo_ctrl(GameLib app)
	{
		int num = 0;
		int selOpt = app.selOpt;
		// A tap on either tab key (bits 0x18000) gives the tab number as the key index minus one;
		// setting num rebuilds the list this frame even if focus was on the list.
		if ((app.joyCnt & 0x4C9L) == 0L && (app.joyTrg & 0x18000) != 0L)
		{
			int num2 = get_sc_key_idx(app.joyTrg & 0x18000) - 1;
			if (num2 != app.selOpt)
			{
				snd_req_sub(app, 22, 1);
				app.selOpt = num2;
				sel_ctrl_sub_init(app, 1, app.selOpt, 2, 1, 1);
				num = 1;
				app.selOptSta = 1;
			}
		}
		// With selOptSta 0 the tab row has focus and sel_ctrl moves it; joyCnt bits 1 or 8 hand
		// focus back to the list instead.
		if (app.selOptSta == 0 || num != 0)
		{
			if ((app.joyCnt & 9L) != 0L)
			{
				app.selOptSta = 1;
			}
			else if (num == 0)
			{
				app.selOpt = sel_ctrl(app);
			}
			if (selOpt != app.selOpt)
			{
				app.selSys = app.selOpt;
				int num3 = app.selSys;
				// Both tabs use menu_quest_init, which picks its list from app.selSys set just
				// above.
				Action<GameLib>[] array = new Action<GameLib>[2] { menu_quest_init, menu_quest_init };
				app.sub_cock_draw_cancel_flg = 1;
				array[num3](app);
			}
		}
		else
		{
			// While the list has focus, input goes to menu_quest_ctrl.
			menu_quest_ctrl(app);
		}
	}

	private void menu_memo_draw(GameLib app)
	{
		int num = 1;
		for (int i = 0; i < 2; i++)
		{
			// Row 1 of sel_btn_pos_tbl gives the left offset, width and spacing of the two tabs.
			int num2 = 8 + sel_btn_pos_tbl[num, 0] + i * sel_btn_pos_tbl[num, 2];
			int num3 = 556;
			int num4 = 100;
			int num5 = 16;
			__setColor(app, 16777215);
			int num6 = 0;
			// The tab under the cursor is highlighted only while the tab row has focus and
			// sys_save[31] is non-zero; the active tab (selSys) always gets an outer frame.
			if (i == app.selOpt && app.sys_save[31] != 0 && app.selOptSta == 0)
			{
				num6 = 4;
				num5 |= 0x4000;
				__setColor(app, 16776960);
			}
			window_draw(app, num2, num3, sel_btn_pos_tbl[num, 1], 70, num5, num6, num4);
			if (japan)
			{
				drawString_sub(app, menu_sel_ans_str_tbl[29][i], num2 + sel_btn_pos_tbl[num, 1] / 2, num3 + 24, 9);
			}
			else
			{
				drawString_sub(app, e_menu_sel_ans_str_tbl[29][i], num2 + sel_btn_pos_tbl[num, 1] / 2, num3 + 24, 9);
			}
			if (i == app.selSys)
			{
				window_draw(app, num2 - 6, num3 - 6, sel_btn_pos_tbl[num, 1] + 12, 82, 256, 11, num4);
			}
			sys_key_req(15 + i, num2, num3, sel_btn_pos_tbl[num, 1], 70, 1, 2);
		}
		menu_quest_draw(app);
	}

	private void menu_memo_ret(GameLib app)
	{
		sel_ctrl_sub_init(app, 2, app.selMnu, 12, 4, 1);
		app.sub_cock_draw_cancel_flg = 0;
		app.genCnt = 0;
		kill_menu();
	}

	/// <summary>
	/// Rebuilds the list for tab selSys and puts the cursor on get_top_quest_no's entry, or 0 when
	/// it is negative. The list start follows the cursor but is capped at the last index: with 5
	/// entries and top entry 2 both are 2; a top entry of 0 leaves the start at 0.
	/// </summary>
	private void menu_quest_init(GameLib app)
	{
		app.show_quest = (sbyte)app.selSys;
		app.sftKeyChg = 3;
		app.sftKeyChg2 = 0;
		app.selCurPos = -1;
		if (app.show_quest == 0)
		{
			app.itemIdx = 0;
			app.itemIdxSta = 0;
			app.have_item_list_max = 0;
			set_quest_list(app, app.selSys);
			app.itemIdx = get_top_quest_no(app);
			if (app.itemIdx < 0)
			{
				app.itemIdx = 0;
			}
			else if (app.have_item_list_max > 1 && app.itemIdx >= app.have_item_list_max - 1)
			{
				app.itemIdxSta = app.have_item_list_max - 1;
			}
			else if (app.itemIdx >= 1)
			{
				app.itemIdxSta = app.itemIdx;
			}
		}
		else
		{
			set_quest_list(app, app.selSys);
			app.itemIdxSta = 0;
			app.itemIdx = get_top_quest_no(app);
			if (app.itemIdx < 0)
			{
				app.itemIdx = 0;
			}
			else if (app.have_item_list_max > 1 && app.itemIdx >= app.have_item_list_max - 1)
			{
				app.itemIdxSta = app.have_item_list_max - 1;
			}
			else if (app.itemIdx >= 1)
			{
				app.itemIdxSta = app.itemIdx;
			}
		}
		app.genCnt = 0;
		if (japan)
		{
			app.menu_title = "STORY";
		}
		else
		{
			app.menu_title = "Story";
		}
		if (app.show_quest == 1)
		{
			// On the quest tab genCnt counts entries whose flag at scr_flg[400 + id] equals 1.
			for (int i = 0; i < app.have_item_list_max; i++)
			{
				if (app.scr_flg[400 + app.have_item_list[i]] == 1)
				{
					app.genCnt++;
				}
			}
			if (japan)
			{
				app.menu_title = "クエスト";
			}
			else
			{
				app.menu_title = "Quest";
			}
		}
		// Resets page-slide state so no flick from the previous tab carries over.
		app.menu_pos_add_x = 0;
		app.menu_pos_spd_x = 0;
		app.menu_flick_jump_idx = -1;
		page_window_touch_init(app);
		app.sub_cock_draw_cancel_flg = 1;
	}
}
