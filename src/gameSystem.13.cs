/*
 * Draws one party member's status panel for menus, save slots and battle, and builds the lists
 * that menu screens scroll through. ply_stat_one_draw reads its numbers from one of three sources,
 * chosen by mode: the save data in app.sav_tmp_dat, the per-slot battle arrays, or app.scr_hensu.
 * It then draws a frame, a portrait, gauges, numbers and status icons at the given position.
 * all_skill_list_set, soubi_list_set and soubi_list_set_sub each reset app.have_item_list_max and
 * refill app.have_item_list. item_reset rebuilds that list and clamps the cursor app.itemIdx and
 * window start app.itemIdxSta, so it must run after the list can change. use_zoku_set fills
 * app.use_zoku_tbl, and get_have_item_num totals stock plus copies worn by the party.
 */
using UnityEngine;

public partial class gameSystem
{
	/// <summary>
	/// Draws one panel at (x, y). In mode 10, party_idx is already a character number read from
	/// save slot app.menu_csr; in other modes it is a party slot. Mode 6 and the menu modes draw
	/// full panels, mode 2 draws nothing, and mode 7 draws a compact panel with icons only. Modes 1
	/// and KEY_DIR_SC_UP are two battle passes over the same spot: mode 1 draws the portrait and
	/// gauges, and KEY_DIR_SC_UP draws the labels, numbers and buff rows. A nonzero act_flg
	/// switches the portrait to animation 2.
	/// </summary>
	private  void ply_stat_one_draw(GameLib app, int x, int y, int party_idx, int mode, int act_flg)
	{
		int i = 0;
		int list_len, icon_cnt, hp, hp_max, sp, sp_max, bp, bp_max, col, chr_no, stat, bup_chr;
		int bup_face = 0;
		string name;
		if (mode == 10)
		{
			chr_no = party_idx;
		}
		else
		{
			// Maps the party slot to a character number; a negative entry marks an empty slot, and
			// the check below then skips all drawing.
			chr_no = app.scr_hensu[269 + party_idx];
		}
		bup_chr = chr_no;
		if (chr_no >= 0)
		{
			if (mode == 10)
			{
				// i keeps save_item_chr_idx beyond this block, because the Japanese name lookup
				// below reuses it. Every save field is a run of cells indexed by that character
				// slot, e.g. BP at 105+i and its maximum at 113+i.
				i = (int)app.save_item_chr_idx;
				
				hp = sint_get2(app, app.sav_tmp_dat[app.menu_csr], gameSystem.KEY_DIR_10 + i, 89 + i);
				sp = app.sav_tmp_dat[app.menu_csr][gameSystem.KEY_DIR_18 + i];
				hp_max = sint_get2(app, app.sav_tmp_dat[app.menu_csr], gameSystem.KEY_DIR_SHARP + i, 97 + i);
				sp_max = app.sav_tmp_dat[app.menu_csr][gameSystem.KEY_DIR_MAX + i];
				stat = app.sav_tmp_dat[app.menu_csr][gameSystem.KEY_DIR_26 + i];
				bp = app.sav_tmp_dat[app.menu_csr][105 + i];
				bp_max = app.sav_tmp_dat[app.menu_csr][113 + i];
				bup_face = app.sav_tmp_dat[app.menu_csr][65 + i];
			}
			else if ((mode == 1 || mode == gameSystem.KEY_DIR_SC_UP) || app.battle_flg)
			{
				// Battle values come from arrays indexed by party slot, but the BP maximum is
				// still read per character from scr_hensu[792+chr_no].
				hp = (int)app.btl_chr_hp_write[party_idx];
				sp = (int)app.btl_chr_sp_write[party_idx];
				hp_max = (int)app.btl_chr_hp_max[party_idx];
				sp_max = (int)app.btl_chr_sp_max[party_idx];
				stat = (int)app.btl_chr_stat[party_idx];
				bp = (int)app.btl_chr_bp_write[party_idx];
				bp_max = app.scr_hensu[792 + chr_no];
			}
			else
			{
				// Field values: HP goes through sint_get2 over cells 394+chr_no and 1115+chr_no,
				// and the HP maximum comes from chr_para_get. The MP maximum is the sum of three
				// cells, 418, 554 and 730 past the character number.
				hp = (int)sint_get2(app, app.scr_hensu, 394 + chr_no, 1115 + chr_no);
				sp = (int)app.scr_hensu[410 + chr_no];
				hp_max = (int)chr_para_get(app, chr_no, 8);
				sp_max = (int)app.scr_hensu[418 + chr_no] + (int)app.scr_hensu[554 + chr_no] + (int)app.scr_hensu[730 + chr_no];
				stat = (int)app.scr_hensu[864 + chr_no];
				bp = (int)app.scr_hensu[800 + chr_no];
				bp_max = (int)app.scr_hensu[792 + chr_no];
			}
			if (japan)
			{
				
				if (mode == 10)
				{
					// i still holds the save's character slot set above, so this picks the name
					// stored in the save rather than the current one.
					name = app.sav_tmp_dat_name[app.menu_csr][i];
				}
				else
				{
					name = get_chr_name(app, chr_no);
				}
			}
			else
			{
				name = get_chr_name(app, chr_no);
			}
			if (mode == 6)
			{
				draw_ptn(app, 324, x, y);
				menu_bup_draw_sub(app, x, y, bup_chr, 0, 0, 0, 0, -1);
				__setColor(app, 16777215);
				setShadowColor(app, 0);
				// When mnuFlg bit 128 is set and the item being used has a column-2 value in
				// [KEY_DIR_19, KEY_DIR_24), four attribute rows replace the gauges. Each value is
				// the sum of three scr_hensu cells for the character, e.g. the first row is cells
				// 474, 562 and 936 past chr_no.
				if ((app.mnuFlg & 128) != 0 && item_dat_tbl[(int)app.use_item_num][2] >= gameSystem.KEY_DIR_19 && item_dat_tbl[(int)app.use_item_num][2] < gameSystem.KEY_DIR_24)
				{
					setFont(0, gameSystem.KEY_DIR_6);
					if (japan)
					{
						
						// Labels start at x+91 and values are drawn at x+169; the four rows sit at
						// offsets 2, 2+KEY_DIR_6, 2+KEY_DIR_26 and 62.
						drawString_sub(app, "ＳＴＲ", x + 101 - 10, y + 2, 8, 14);
						i = (int)app.scr_hensu[474 + chr_no] + (int)app.scr_hensu[562 + chr_no] + (int)app.scr_hensu[936 + chr_no];
						draw_kazu_str_sub(app, i, 1, x + 101 + 78 - 10, y + 2, 1, 8, gameSystem.KEY_DIR_SC_UP);
						drawString_sub(app, "ＶＩＴ", x + 101 - 10, y + 2 + gameSystem.KEY_DIR_6, 8, 14);
						i = (int)app.scr_hensu[490 + chr_no] + (int)app.scr_hensu[570 + chr_no] + (int)app.scr_hensu[944 + chr_no];
						
						draw_kazu_str_sub(app, i, 1, x + 101 + 78 - 10, y + 2 + gameSystem.KEY_DIR_6, 1, 8, gameSystem.KEY_DIR_SC_UP);
						drawString_sub(app, "ＭＮＤ", x + 101 - 10, y + 2 + gameSystem.KEY_DIR_26, 8, 14);
						i = (int)app.scr_hensu[498 + chr_no] + (int)app.scr_hensu[586 + chr_no] + (int)app.scr_hensu[960 + chr_no];
						
						draw_kazu_str_sub(app, i, 1, x + 101 + 78 - 10, y + 2 + gameSystem.KEY_DIR_26, 1, 8, gameSystem.KEY_DIR_SC_UP);
						drawString_sub(app, "ＳＰＤ", x + 101 - 10, y + 2 + 60, 8, 14);
						i = (int)app.scr_hensu[506 + chr_no] + (int)app.scr_hensu[578 + chr_no] + (int)app.scr_hensu[952 + chr_no];
						draw_kazu_str_sub(app, i, 1, x + 101 + 78 - 10, y + 2 + 60, 1, 8, gameSystem.KEY_DIR_SC_UP);
						
					}
					else
					{
						drawString_sub(app, "STR", x + 101 - 10, y + 2, 8, 14);
						i = (int)app.scr_hensu[474 + chr_no] + (int)app.scr_hensu[562 + chr_no] + (int)app.scr_hensu[936 + chr_no];
						draw_kazu_str_sub(app, i, 1, x + 101 + 78 - 10, y + 2, 1, 8, gameSystem.KEY_DIR_SC_UP);
						drawString_sub(app, "VIT", x + 101 - 10, y + 2 + gameSystem.KEY_DIR_6, 8, 14);
						i = (int)app.scr_hensu[490 + chr_no] + (int)app.scr_hensu[570 + chr_no] + (int)app.scr_hensu[944 + chr_no];
						draw_kazu_str_sub(app, i, 1, x + 101 + 78 - 10, y + 2 + gameSystem.KEY_DIR_6, 1, 8, gameSystem.KEY_DIR_SC_UP);
						drawString_sub(app, "INT", x + 101 - 10, y + 2 + gameSystem.KEY_DIR_26, 8, 14);
						i = (int)app.scr_hensu[498 + chr_no] + (int)app.scr_hensu[586 + chr_no] + (int)app.scr_hensu[960 + chr_no];
						draw_kazu_str_sub(app, i, 1, x + 101 + 78 - 10, y + 2 + gameSystem.KEY_DIR_26, 1, 8, gameSystem.KEY_DIR_SC_UP);
						drawString_sub(app, "SPD", x + 101 - 10, y + 2 + 60, 8, 14);
						i = (int)app.scr_hensu[506 + chr_no] + (int)app.scr_hensu[578 + chr_no] + (int)app.scr_hensu[952 + chr_no];
						draw_kazu_str_sub(app, i, 1, x + 101 + 78 - 10, y + 2 + 60, 1, 8, gameSystem.KEY_DIR_SC_UP);
						
					}
				}
				else
				{
					setFont(0, gameSystem.KEY_DIR_6);
					// Gauge types 0, 1 and 3 select the HP, MP and BP bar styles in
					// stat_gage_draw; all three sit 10 pixels left of the battle layout.
					stat_gage_draw(app, hp, hp_max, x + 103 - 10, (y + gameSystem.KEY_DIR_2), 0);
					stat_gage_draw(app, sp, sp_max, x + 103 - 10, (y + gameSystem.KEY_DIR_ASTER), 1);
					stat_gage_draw(app, bp, bp_max, x + 103 - 10, y + 78, 3);
					__setColor(app, 16768512);
					if (japan)
					{
					
						drawString_sub(app, "Ｈ", x + 101 - 10, y + 1, 8);
						drawString_sub(app, "Ｐ", x + 101 + 14 - 10, y + 1, 8);
						drawString_sub(app, "Ｍ", x + 101 - 10, y + gameSystem.KEY_DIR_18, 8);
						drawString_sub(app, "Ｐ", x + 101 + 14 - 10, y + gameSystem.KEY_DIR_18, 8);
						drawString_sub(app, "Ｂ", x + 101 - 10, y + 63, 8);
						drawString_sub(app, "Ｐ", x + 101 + 14 - 10, y + 63, 8);
					
					}
					else
					{
					
						drawString_sub(app, "H", x + 101 - 10, y + 1, 8);
						drawString_sub(app, "P", x + 101 + 14 - 10, y + 1, 8);
						drawString_sub(app, "M", x + 101 - 10, y + gameSystem.KEY_DIR_18, 8);
						drawString_sub(app, "P", x + 101 + 14 - 10, y + gameSystem.KEY_DIR_18, 8);
						drawString_sub(app, "B", x + 101 - 10, y + 63, 8);
						drawString_sub(app, "P", x + 101 + 14 - 10, y + 63, 8);
					
					}
					// HP number color: 9737364 at zero or below, 16711680 when HP is under a fifth
					// of the maximum, 16777215 otherwise. Integer division matters: with hp_max
					// 250 the threshold is 50, so 49 gets the low color and 50 does not; with
					// hp_max 4 the threshold is 0, so the low color never shows.
					col = 16777215;
					if (hp <= 0)
					{
						col = 9737364;
					}
					else if (hp_max / 5 > hp)
					{
						col = 16711680;
					}
					__setColor(app, col);
					draw_kazu_str_sub(app, hp, 1, x + 101 + 78 - 10, y + 1, 1, 8, gameSystem.KEY_DIR_SC_UP);
					// The MP and BP numbers keep the HP color only when it is the zero-HP color;
					// the low-HP color is reset, so only the HP number shows it.
					if (col != 9737364)
					{
						col = 16777215;
					}
					__setColor(app, col);
					draw_kazu_str_sub(app, sp, 1, x + 101 + 78 - 10, y + gameSystem.KEY_DIR_18, 1, 8, gameSystem.KEY_DIR_SC_UP);
					if (col != 9737364)
					{
						col = 16777215;
					}
					__setColor(app, col);
					draw_kazu_str_sub(app, bp, 1, x + 101 + 78 - 10, y + 63, 1, 8, gameSystem.KEY_DIR_SC_UP);
				}
				// Each bit of stat that matches stat_darw_list[i] draws stat_darw_icon_tbl[i].
				// Icons pack four per row on a KEY_DIR_8 grid in table order, so the sixth icon
				// (icon_cnt 5) lands in column 1 of row 1.
				icon_cnt = 0;
				list_len = (int)stat_darw_list.Length;
				i = 0;
				for (; i < list_len; i++)
				{
					if ((stat & (int)stat_darw_list[i]) != 0)
					{
						draw_ptn_sub(app, (int)stat_darw_icon_tbl[i], (int)(x - 1 + icon_cnt % 4 * gameSystem.KEY_DIR_8), (int)(y - 1 + icon_cnt / 4 * gameSystem.KEY_DIR_8), gameSystem.KEY_DIR_19, gameSystem.KEY_DIR_19, 0);
						icon_cnt++;
					}
				}
				// Restores the font size that the panel text changed.
				setFont(0, gameSystem.KEY_DIR_10);
			}
			else
			{
				if (mode == 2)
				{
					return;
				}
				// Every mode except 1, KEY_DIR_SC_UP, 7 and 8 (6 and 2 were handled above) draws
				// the ordinary menu panel.
				if (mode != 1 && mode != gameSystem.KEY_DIR_SC_UP && mode != 7 && mode != 8)
				{
					draw_ptn(app, 324, x, y);
					i = 0;
					if (act_flg != 0)
					{
						i = 2;
					}
					// Outside mode 10 the face argument is -1; in mode 10 it is the face read from
					// save cell 65+i.
					if (mode != 10)
					{
						bup_face = -1;
					}
					menu_bup_draw_sub(app, x, y, bup_chr, 0, 0, i, 0, bup_face);
					setFont(0, gameSystem.KEY_DIR_6);
					setShadowColor(app, 0);
					stat_gage_draw(app, hp, hp_max, x + 103 - 10, y + gameSystem.KEY_DIR_2, 0);
					stat_gage_draw(app, sp, sp_max, x + 103 - 10, y + gameSystem.KEY_DIR_ASTER, 1);
					stat_gage_draw(app, bp, bp_max, x + 103 - 10, y + 78, 3);
					__setColor(app, 16768512);
					if (japan)
					{
						drawString_sub(app, "Ｈ", x + 101 - 10, y + 1, 8);
						drawString_sub(app, "Ｐ", x + 101 + 14 - 10, y + 1, 8);
						drawString_sub(app, "Ｍ", x + 101 - 10, y + gameSystem.KEY_DIR_18, 8);
						drawString_sub(app, "Ｐ", x + 101 + 14 - 10, y + gameSystem.KEY_DIR_18, 8);
						drawString_sub(app, "Ｂ", x + 101 - 10, y + 63, 8);
						drawString_sub(app, "Ｐ", x + 101 + 14 - 10, y + 63, 8);
					}
					else
					{
						drawString_sub(app, "H", x + 101 - 10, y + 1, 8);
						drawString_sub(app, "P", x + 101 + 14 - 10, y + 1, 8);
						drawString_sub(app, "M", x + 101 - 10, y + gameSystem.KEY_DIR_18, 8);
						drawString_sub(app, "P", x + 101 + 14 - 10, y + gameSystem.KEY_DIR_18, 8);
						drawString_sub(app, "B", x + 101 - 10, y + 63, 8);
						drawString_sub(app, "P", x + 101 + 14 - 10, y + 63, 8);
					}
					col = 16777215;
					if (hp <= 0)
					{
						col = 9737364;
					}
					else if (hp_max / 5 > hp)
					{
						col = 16711680;
					}
					__setColor(app, col);
					draw_kazu_str_sub(app, hp, 1, x + 101 + 78 - 10, y + 1, 1, 8, gameSystem.KEY_DIR_SC_UP);
					if (col != 9737364)
					{
						col = 16777215;
					}
					__setColor(app, col);
					draw_kazu_str_sub(app, sp, 1, x + 101 + 78 - 10, y + gameSystem.KEY_DIR_18, 1, 8, gameSystem.KEY_DIR_SC_UP);
					if (col != 9737364)
					{
						col = 16777215;
					}
					__setColor(app, col);
					draw_kazu_str_sub(app, bp, 1, x + 101 + 78 - 10, y + 63, 1, 8, gameSystem.KEY_DIR_SC_UP);
					icon_cnt = 0;
					list_len = (int)stat_darw_list.Length;
					i = 0;
					for (; i < list_len; i++)
					{
						if ((stat & (int)stat_darw_list[i]) != 0)
						{
							draw_ptn_sub(app, (int)stat_darw_icon_tbl[i], x - 1 + icon_cnt % 4 * gameSystem.KEY_DIR_8, y - 1 + icon_cnt / 4 * gameSystem.KEY_DIR_8, gameSystem.KEY_DIR_19, gameSystem.KEY_DIR_19, 0);
							icon_cnt++;
						}
					}
					setFont(0, gameSystem.KEY_DIR_10);
				}
				else if (mode != 7)
				{
					// In battle, a slot with btl_chr_flg bit 524288 set is not drawn at all.
					if ((app.btl_chr_flg[party_idx] & 524288) == 0)
					{
						int anim = 0;
						if (act_flg != 0)
						{
							anim = 2;
						}
						// btl_chr_flg2 bit 2097152 forces the displayed HP to 0, so the gauge
						// shows empty and KEY_DIR_SC_UP colors the numbers as if HP were zero.
						if ((app.btl_chr_flg2[party_idx] & 2097152) != 0)
						{
							hp = 0;
						}
						if (mode == 1)
						{
							// The portrait state is chosen by priority: state 2 with animation 1
							// when the real battle HP is zero or below, then 1 while this slot
							// heads btl_act_que_tbl in phase 4, phase KEY_DIR_18 or a combo, then
							// 3 once btl_end_flg is set. After that comes 2 for low HP or any stat
							// bit in 40704, and 0 otherwise. The down test reads btl_chr_hp, not
							// the hp value that may have been forced to 0.
							draw_ptn_sub2(app, 251, x, y, 2230, 100, 0, 100, 100, 0, 0, 0, 0, 0, 0);
							if (app.btl_chr_hp[party_idx] <= 0)
							{
								menu_bup_draw_sub(app, x, y, bup_chr, 0, 2, 1, 0, -2);
							}
							else if ((app.btl_pha == 4 || app.btl_pha == gameSystem.KEY_DIR_18 || app.bcombo_ply_flg) && app.btl_act_que_tbl[0] == party_idx)
							{
								menu_bup_draw_sub(app, x, y, bup_chr, 0, 1, anim, 0, -2);
							}
							else if (app.btl_end_flg)
							{
								menu_bup_draw_sub(app, x, y, bup_chr, 0, 3, anim, 0, -2);
							}
							else if (app.btl_chr_hp_max[party_idx] / 5 > app.btl_chr_hp[party_idx] || (stat & 40704) != 0)
							{
								menu_bup_draw_sub(app, x, y, bup_chr, 0, 2, anim, 0, -2);
							}
							else
							{
								menu_bup_draw_sub(app, x, y, bup_chr, 0, 0, anim, 0, -2);
							}
							stat_gage_draw(app, hp, hp_max, x + 103, y + gameSystem.KEY_DIR_2, 0);
							stat_gage_draw(app, sp, sp_max, x + 103, y + gameSystem.KEY_DIR_ASTER, 1);
							stat_gage_draw(app, bp, bp_max, x + 103, y + 78, 3);
						}
						if (mode == gameSystem.KEY_DIR_SC_UP)
						{
							// Battle labels and numbers use x+101 and x+179, without the 10-pixel
							// left shift of the menu layouts.
							setFont(0, gameSystem.KEY_DIR_6);
							__setColor(app, 16768512);
							setShadowColor(app, 0);
							if (japan)
							{
								drawString_sub(app, "Ｈ", x + 101, y + 1, 8);
								drawString_sub(app, "Ｐ", x + 101 + 14, y + 1, 8);
								drawString_sub(app, "Ｍ", x + 101, y + gameSystem.KEY_DIR_18, 8);
								drawString_sub(app, "Ｐ", x + 101 + 14, y + gameSystem.KEY_DIR_18, 8);
								drawString_sub(app, "Ｂ", x + 101, y + 63, 8);
								drawString_sub(app, "Ｐ", x + 101 + 14, y + 63, 8);
							}
							else
							{
								drawString_sub(app, "H", x + 101, y + 1, 8);
								drawString_sub(app, "P", x + 101 + 14, y + 1, 8);
								drawString_sub(app, "M", x + 101, y + gameSystem.KEY_DIR_18, 8);
								drawString_sub(app, "P", x + 101 + 14, y + gameSystem.KEY_DIR_18, 8);
								drawString_sub(app, "B", x + 101, y + 63, 8);
								drawString_sub(app, "P", x + 101 + 14, y + 63, 8);
							}
							col = 16777215;
							if (hp <= 0)
							{
								col = 9737364;
							}
							else if (hp_max / 5 > hp)
							{
								col = 16711680;
							}
							__setColor(app, col);
							draw_kazu_str_sub(app, hp, 1, x + 101 + 78, y + 1, 1, 8, gameSystem.KEY_DIR_SC_UP);
							if (col != 9737364)
							{
								col = 16777215;
							}
							__setColor(app, col);
							draw_kazu_str_sub(app, sp, 1, x + 101 + 78, y + gameSystem.KEY_DIR_18, 1, 8, gameSystem.KEY_DIR_SC_UP);
							if (col != 9737364)
							{
								col = 16777215;
							}
							__setColor(app, col);
							draw_kazu_str_sub(app, bp, 1, x + 101 + 78, y + 63, 1, 8, gameSystem.KEY_DIR_SC_UP);
							setFont(0, gameSystem.KEY_DIR_10);
						}
						if ((mode == 1 || mode == gameSystem.KEY_DIR_SC_UP))
						{
							bool show_both = false;
							int icon_num, extra_num, row, ofs_y, arrow;
							// Two kinds of marks share the icon area and alternate on a 60-frame
							// cycle: status icons plus flag icons while sysTim % 60 < KEY_DIR_16,
							// and up/down stat rows for the rest. show_both draws both every
							// frame. Because && binds tighter than ||, when icon_num is 0 and
							// extra_num is not, the first kind shows every frame; in the reverse
							// case the second kind does.
							icon_cnt = 0;
							int[] add_lv = new int[4];
							icon_num = (int)st_icon_draw_num_get(app, stat, 0);
							extra_num = (int)st_icon_draw_num_get(app, stat, 1);
							// These increments count the flag icons drawn further down; the first
							// two tests form an if/else, the same as the drawing code, so at most
							// one of them counts.
							if ((app.btl_chr_flg[party_idx] & 1080049664) != 0 || (app.btl_chr_flg2[party_idx] & 65536) != 0)
							{
								extra_num++;
							}
							else if ((app.btl_chr_flg[party_idx] & 8192) != 0 || (app.btl_chr_flg2[party_idx] & 16384) != 0)
							{
								extra_num++;
							}
							// A set btl_chr_flg bit 67108864 rules out show_both, so the panel
							// keeps alternating.
							if ((app.btl_chr_flg[party_idx] & 67108864) != 0)
							{
								extra_num++;
							}
							else if (icon_num <= 2 && extra_num <= 4)
							{
								show_both = true;
							}
							if (app.sysTim % 60 < gameSystem.KEY_DIR_16 || show_both || icon_num == 0 && extra_num != 0)
							{
								list_len = (int)stat_darw_list.Length;
								i = 0;
								for (; i < list_len; i++)
								{
									if ((stat & (int)stat_darw_list[i]) != 0)
									{
										// Only mode 1 draws the status icons, but icon_cnt
										// advances in both modes, so the flag icons drawn in
										// KEY_DIR_SC_UP land in the grid cells after them.
										if (mode == 1)
										{
											draw_ptn_sub(app, (int)stat_darw_icon_tbl[i], x - 1 + icon_cnt % 4 * gameSystem.KEY_DIR_11, y - 1 + icon_cnt / 4 * gameSystem.KEY_DIR_11, gameSystem.KEY_DIR_26, gameSystem.KEY_DIR_26, 0);
										}
										icon_cnt++;
									}
								}
							}
							if (mode == gameSystem.KEY_DIR_SC_UP)
							{
								// Each buff level is the size of a battle bonus divided by
								// KEY_DIR_11; the division truncates toward zero before abs is
								// applied. The level is then used directly as the pattern number
								// of the level image.
								add_lv[0] = (int)(abs(app, (app.btl_chr_add_agl[party_idx] / gameSystem.KEY_DIR_11)));
								add_lv[1] = (int)(abs(app, (app.btl_chr_add_str[party_idx] / gameSystem.KEY_DIR_11)));
								add_lv[2] = (int)(abs(app, (app.btl_chr_add_def[party_idx] / gameSystem.KEY_DIR_11)));
								add_lv[3] = (int)(abs(app, (app.btl_chr_add_mnd[party_idx] / gameSystem.KEY_DIR_11)));
								row = 0;
								if (app.sysTim % 60 < gameSystem.KEY_DIR_16 || show_both || icon_num == 0 && extra_num != 0)
								{
									if ((app.btl_chr_flg[party_idx] & 1080049664) != 0 || (app.btl_chr_flg2[party_idx] & 65536) != 0)
									{
										
										draw_ptn_sub(app, 278, x - 1 + icon_cnt % 4 * gameSystem.KEY_DIR_11, y - 1 + icon_cnt / 4 * gameSystem.KEY_DIR_11, gameSystem.KEY_DIR_26, gameSystem.KEY_DIR_26, 0);
										icon_cnt++;
									}
									else if ((app.btl_chr_flg[party_idx] & 8192) != 0 || (app.btl_chr_flg2[party_idx] & 16384) != 0)
									{
										draw_ptn_sub(app, 279, x - 1 + icon_cnt % 4 * gameSystem.KEY_DIR_11, y - 1 + icon_cnt / 4 * gameSystem.KEY_DIR_11, gameSystem.KEY_DIR_26, gameSystem.KEY_DIR_26, 0);
										icon_cnt++;
									}
									if ((app.btl_chr_flg[party_idx] & 33554432) != 0 || (app.btl_chr_flg3[party_idx] & gameSystem.KEY_DIR_6) != 0)
									{
										draw_ptn_sub(app, 280, x - 1 + icon_cnt % 4 * gameSystem.KEY_DIR_11, y - 1 + icon_cnt / 4 * gameSystem.KEY_DIR_11, gameSystem.KEY_DIR_26, gameSystem.KEY_DIR_26, 0);
									}
									if ((app.btl_chr_flg[party_idx] & 67108864) != 0)
									{
										// The counter shows btl_stat_chk_max_cnt minus
										// btl_chr_stat_counter at index KEY_DIR_2, drawn beside
										// pattern 144 near the panel's lower right.
										draw_ptn_sub(app, 144, (int)(x + 100 - gameSystem.KEY_DIR_11 - gameSystem.KEY_DIR_4 + 1), (int)(y + 90 - gameSystem.KEY_DIR_11), gameSystem.KEY_DIR_26, gameSystem.KEY_DIR_26, 0);
										draw_kazu_img_sub(app, app.btl_stat_chk_max_cnt[party_idx][gameSystem.KEY_DIR_2] - app.btl_chr_stat_counter[party_idx][gameSystem.KEY_DIR_2], 1, x + 100 - gameSystem.KEY_DIR_4, y + 90 - gameSystem.KEY_DIR_11, gameSystem.KEY_DIR_ANA_ALL4, gameSystem.KEY_DIR_ANA_ALL4, 0, 1, gameSystem.KEY_DIR_2);
									}
								}
								if (app.sysTim % 60 >= gameSystem.KEY_DIR_16 || show_both || icon_num != 0 && extra_num == 0)
								{
									ofs_y = 0;
									// When both kinds share the frame and flag icons exist, the
									// stat rows drop by KEY_DIR_11 to clear the icon row.
									if (show_both && extra_num != 0)
									{
										ofs_y = (int)gameSystem.KEY_DIR_11;
									}
									i = 0;
									// For each of the four stats with an up or down bit set, a row
									// is drawn: the stat icon, the level pattern, then arrow 282
									// for up or 283 for down; if both bits are set, down wins. row
									// advances only for drawn stats, so rows stack without gaps.
									for (; i < 4; i++)
									{
										if ((stat & ((int)stat_up_flg_list[i] | (int)stat_down_flg_list[i])) != 0)
										{
											arrow = 282;
											if ((stat & (int)stat_down_flg_list[i]) != 0)
											{
												arrow = 283;
											}
											draw_ptn_sub(app, (int)stat_icon_list[i], x, y + row * gameSystem.KEY_DIR_7 + ofs_y, 100, 100, 0);
											draw_ptn_sub(app, (int)(0 + add_lv[i]), x + gameSystem.KEY_DIR_7, y + row * gameSystem.KEY_DIR_7 + ofs_y, gameSystem.KEY_DIR_30, gameSystem.KEY_DIR_30, 0);
											draw_ptn_sub(app, arrow, x + gameSystem.KEY_DIR_22, y + row * gameSystem.KEY_DIR_7 + ofs_y, 100, 100, 0);
											row++;
										}
									}
								}
							}
						}
					}
				}
				else
				{
					
					// Mode 7 compact panel: frame 226, the portrait in layout 7, and status icons
					// at scale KEY_DIR_24, with no gauges or numbers.
					draw_ptn(app, 226, x, y);
					menu_bup_draw_sub(app, x, y, bup_chr, 7, 0, 0, 0, -1);
					icon_cnt = 0;
					list_len = (int)stat_darw_list.Length;
					i = 0;
					for (; i < list_len; i++)
					{

						if ((stat & (int)stat_darw_list[i]) != 0)
						{
							draw_ptn_sub(app, (int)stat_darw_icon_tbl[i], x - 1 + icon_cnt % 4 * gameSystem.KEY_DIR_11, y - 1 + icon_cnt / 4 * gameSystem.KEY_DIR_11, gameSystem.KEY_DIR_24, gameSystem.KEY_DIR_24, 0);
							icon_cnt++;
						}
					}
				}
			}
		}
	}

	/// <summary>
	/// Lists the skill numbers whose bit is set in the character's bit field, which starts at
	/// scr_hensu[602 + chr*KEY_DIR_1]. Bits are numbered from 1, so bit k+1 stands for skill k.
	/// Mode 0 scans skills 0 to KEY_DIR_16-1 and other modes scan KEY_DIR_16 to 92, giving an
	/// ascending list.
	/// </summary>
	private void all_skill_list_set(GameLib app, int chr, int mode)
	{
		app.have_item_list_max = 0;
		int k;
		if (mode == 0)
		{
			
			k = 0;
			for (; k < gameSystem.KEY_DIR_16; k++)
			{
				if ((int)sint_bit_get(app, app.scr_hensu, 602 + chr * gameSystem.KEY_DIR_1, gameSystem.KEY_DIR_1, k + 1) != 0)
				{
					app.have_item_list[app.have_item_list_max++] = (short)k;
				}
			}
		}
		else
		{
			k = gameSystem.KEY_DIR_16;
			for (; k < 93; k++)
			{
				if ((int)sint_bit_get(app, app.scr_hensu, 602 + chr * gameSystem.KEY_DIR_1, gameSystem.KEY_DIR_1, k + 1) != 0)
				{
					app.have_item_list[app.have_item_list_max++] = (short)k;
				}
			}
		}
	}

	/// <summary>
	/// Lists the candidates for equipment slot mode; soubi_chr -1 drops the per-character filter.
	/// If the slot currently holds something, a 9999 marker goes first, and sort_start 1 keeps it
	/// out of wep_sort_list.
	/// </summary>
	private void soubi_list_set(GameLib app, int soubi_chr, int mode)
	{
		int k, type_mask, item_no;
		int sort_start = 0;
		type_mask = item_type_tbl[soubi_type_tbl[mode]];
		app.have_item_list_max = 0;
		if (app.scr_hensu[soubi_idx_tbl[mode] + soubi_chr] != -1)
		{
			app.have_item_list[app.have_item_list_max++] = 9999;
			sort_start = 1;
		}
		if (mode == 0)
		{
			k = 0;
			// Weapon stock lives in scr_hensu[1700+k], where -1 is empty; the low 8 bits plus 60
			// give the item_dat_tbl row, so a cell holding 261 maps to row 65. The list stores the
			// stock slot k, not the item number.
			for (; k < get_now_wep_have_max(app); k++)
			{
				if (app.scr_hensu[1700 + k] != -1)
				{
					item_no = (short)(app.scr_hensu[1700 + k] & 255) + 60;
					if ((item_dat_tbl[item_no][0] & type_mask) != 0)
					{
						// Column 3 of item_dat_tbl is a character bitmask; << binds tighter than
						// &, so this tests bit soubi_chr.
						if (soubi_chr == -1 || (item_dat_tbl[item_no][3] & 1 << soubi_chr) != 0)
						{
							app.have_item_list[app.have_item_list_max++] = (short)k;
						}
					}
				}
			}
			wep_sort_list(app, app.have_item_list, sort_start, app.have_item_list_max);
		}
		else
		{
			k = 0;
			// Other slots scan item numbers 0 to 299 that have a count above zero in
			// scr_flg[660+k], and store the item number itself.
			for (; k < 300; k++)
			{
				if (app.scr_flg[660 + k] > 0 && (item_dat_tbl[k][0] & type_mask) != 0)
				{
					if (soubi_chr == -1 || (item_dat_tbl[k][3] & 1 << soubi_chr) != 0)
					{
						app.have_item_list[app.have_item_list_max++] = (short)k;
					}
				}
			}
		}
	}

	/// <summary>
	/// Like soubi_list_set, but the 9999 marker is always first, the character filter always
	/// applies, and no sort is done.
	/// </summary>
	private void soubi_list_set_sub(GameLib app, int soubi_chr, int mode)
	{
		int k;
		int type_mask = item_type_tbl[soubi_type_tbl[mode]];
		app.have_item_list_max = 0;
		int item_no;
		app.have_item_list[app.have_item_list_max++] = 9999;
		if (mode == 0)
		{
			k = 0;
			for (; k < get_now_wep_have_max(app); k++)
			{
				if (app.scr_hensu[1700 + k] != -1)
				{
					item_no = (short)(app.scr_hensu[1700 + k] & 255) + 60;
					if ((item_dat_tbl[item_no][0] & type_mask) != 0 && (item_dat_tbl[item_no][3] & 1 << soubi_chr) != 0)
					{
						if (mode > 1 || app.scr_hensu[soubi_idx_tbl[mode] + soubi_chr] < 0 || item_dat_tbl[item_no][1] == item_dat_tbl[(int)app.scr_hensu[soubi_idx_tbl[mode] + soubi_chr]][1])
						{
							app.have_item_list[app.have_item_list_max++] = (short)k;
						}
					}
				}
			}
		}
		else
		{
			k = 0;
			for (; k < 300; k++)
			{
				if (app.scr_flg[660 + k] > 0 && (item_dat_tbl[k][0] & type_mask) != 0 && (item_dat_tbl[k][3] & 1 << soubi_chr) != 0)
				{
					// When the slot holds an item, only items whose column-1 value matches that
					// item's are kept; an empty (negative) slot or a mode above 1 keeps every
					// match.
					if (mode > 1 || app.scr_hensu[soubi_idx_tbl[mode] + soubi_chr] < 0 || item_dat_tbl[k][1] == item_dat_tbl[(int)app.scr_hensu[soubi_idx_tbl[mode] + soubi_chr]][1])
					{
						app.have_item_list[app.have_item_list_max++] = (short)k;
					}
				}
			}
		}
	}

	/// <summary>
	/// Returns -1 for any skl_no.
	/// </summary>
	private int get_mag_zoku(GameLib app, int skl_no)
	{
		int k = -1;
		return k;
	}

	/// <summary>
	/// Mode 0 collects the distinct values other than -1 from the character's three consecutive
	/// cells at 872 + chr*3, in cell order; cells 1, -1, 1 give [1]. Wearing item 134 or 246
	/// replaces the list with 0, 1, 2. Other modes always produce 0, 1, 2.
	/// </summary>
	private void use_zoku_set(GameLib app, int chr, int mode)
	{
		int k, l;
		int[] zoku_idx_tbl = new int[]{872, 873, 874};
		app.use_zoku_max = 0;
		if (mode == 0)
		{
			k = 0;
			for (; k < 3; k++)
			{
				if (app.scr_hensu[zoku_idx_tbl[k] + chr * 3] != -1)
				{
					l = 0;
					// The inner search ends with l equal to use_zoku_max only when no earlier
					// entry matched, which is the test for adding the value.
					for (; l < app.use_zoku_max; l++)
					{
						if (app.use_zoku_tbl[(int)l] == app.scr_hensu[zoku_idx_tbl[k] + chr * 3])
						{
							break;
						}
					}
					if (l == (int)app.use_zoku_max)
					{
						app.use_zoku_tbl[app.use_zoku_max++] = app.scr_hensu[zoku_idx_tbl[k] + chr * 3];
					}
				}
			}
			// chr_soubi_chk takes a party index, so the character number is converted first.
			k = get_party_idx(app, chr);
			if (chr_soubi_chk(app, k, 134) != 0 || chr_soubi_chk(app, k, 246) != 0)
			{
				app.use_zoku_max = 0;
				app.use_zoku_tbl[app.use_zoku_max++] = 0;
				app.use_zoku_tbl[app.use_zoku_max++] = 1;
				app.use_zoku_tbl[app.use_zoku_max++] = 2;
			}
		}
		else
		{
			app.use_zoku_max = 0;
			app.use_zoku_tbl[app.use_zoku_max++] = 0;
			app.use_zoku_tbl[app.use_zoku_max++] = 1;
			app.use_zoku_tbl[app.use_zoku_max++] = 2;
		}
	}

	/// <summary>
	/// Rebuilds the list with item_list_make for group selGrp, then pulls the cursor and window
	/// back inside it. grp_tbl maps 0 to 4 onto themselves, so selGrp must stay in that range. dsp
	/// is the number of visible rows and retu the number of columns.
	/// </summary>
	private void item_reset(GameLib app, int dsp, int retu, int mode)
	{
		int total;
		int[] grp_tbl = new int[]{0, 1, 2, 3, 4};
		app.have_item_list_max = 0;
		item_list_make(app, grp_tbl[app.selGrp]);
		if (mode == 0)
		{
			if (retu == 1)
			{
				total = (int)app.have_item_list_max;
			}
			else
			{
				// Rounds up to whole rows: 7 items with retu 3 give (7+2)/3*3 = 9.
				total = (app.have_item_list_max + (retu - 1)) / retu * retu;
			}
			if (total < dsp * retu)
			{
				if (app.itemIdx > 0 && app.itemIdx == app.have_item_list_max)
				{
					app.itemIdx--;
				}
			}
			else if (app.itemIdxSta + dsp * retu >= total)
			{
				// When the window runs past the end and the list fills its last row exactly, the
				// window and cursor move back one row together. With dsp 4, retu 3, 12 items and
				// itemIdxSta 3: 3+12 = 15 is not 12 and 12 % 3 is 0, so the start becomes 0 and
				// the cursor moves up by 3.
				if (app.itemIdxSta + dsp * retu != total && app.have_item_list_max % retu == 0)
				{
					app.itemIdxSta -= (short)(retu);
					app.itemIdx -= (short)(retu);
				}
				if (app.itemIdx > 0 && app.itemIdx >= app.have_item_list_max)
				{
					app.itemIdx--;
				}
			}
		}
		else
		{
			if (app.have_item_list_max <= dsp * retu)
			{
				app.itemIdxSta = 0;
			}
			else if (app.itemIdxSta + dsp * retu > app.have_item_list_max)
			{
				// Snaps the window to the start of the page holding the end of the list: 25 items
				// with a page of 10 give 20. With 20 items the start would equal the count, so it
				// drops back a page to 10.
				app.itemIdxSta = (short)(app.have_item_list_max / (dsp * retu) * (dsp * retu));
				if (app.itemIdxSta == app.have_item_list_max)
				{
					app.itemIdxSta -= (short)(dsp * retu);
					app.itemIdx--;
				}
			}
			// An empty list leaves the cursor where it is.
			while (app.have_item_list_max > 0 && app.itemIdx >= app.have_item_list_max)
			{
				app.itemIdx--;
			}
		}
	}

	/// <summary>
	/// Returns the stock count for item_no, or 0 for a negative number. Numbers below 300 read
	/// scr_flg[660+n], and higher ones read scr_flg[600 + n-300]. When flg is 0 and the item has
	/// any type bit in 263, copies worn by the party are added too, e.g. two in stock and one
	/// equipped give 3.
	/// </summary>
	private int get_have_item_num(GameLib app, int item_no, int flg)
	{
		if (item_no < 0)
		{
			return 0;
		}
		int num = 0;
		if (item_no < 300)
		{
			num = (int)app.scr_flg[660 + item_no];
		}
		else
		{
			num = (int)app.scr_flg[600 + item_no - 300];
		}
		if ((item_dat_tbl[item_no][0] & 263) != 0 && flg == 0)
		{
			int p;
			int soubi_base = 514;
			// Type bits pick the equipment cells to check: bit 1 uses 522, bit 2 uses 530, the
			// SYS_KEY_BUTTON_ON bit uses 466, and anything else uses 514.
			if ((item_dat_tbl[item_no][0] & 1 << 1) != 0)
			{
				soubi_base = 522;
			}
			else if ((item_dat_tbl[item_no][0] & 1 << 2) != 0)
			{
				soubi_base = 530;
			}
			else if ((item_dat_tbl[item_no][0] & gameSystem.SYS_KEY_BUTTON_ON) != 0)
			{
				soubi_base = 466;
			}
			// Walks the party slots at scr_hensu[269..274] and stops at the first empty one, so
			// members after a gap are not counted.
			for (p = 0; p < 6; p++)
			{
				int chr_no = (int)app.scr_hensu[269 + p];
				if (chr_no < 0)
				{
					break;
				}
				if (app.scr_hensu[soubi_base + chr_no] == item_no)
				{
					num++;
				}
				// Items checked against 530 are also checked against the 466 cells, so one
				// character can add to the count twice.
				if (soubi_base == 530)
				{
					if (app.scr_hensu[466 + chr_no] == item_no)
					{
						num++;
					}
				}
			}
		}
		return num;
	}
}
