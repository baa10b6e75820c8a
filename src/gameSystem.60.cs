/*
 * Draws one screen of a list menu as a grid of framed cells, for a menu kind chosen by draw_type
 * (items, weapons, spells, brave and soul skill slots, shop or bank, status and option lists). The
 * first pass over game state decides whether touch areas may be registered. The grid loop then
 * reads each entry from list, works out whether it is dimmed or highlighted, draws the frame with
 * window_draw, and draws an icon, name and numbers whose layout depends on draw_type. When
 * app.menu_pos_add_x is nonzero the menu is sliding sideways: two pages 960 pixels apart are drawn
 * into their own drawing region with clipping turned off, and that state is restored at the end.
 * The call reads app, the many lookup tables and scr_hensu/scr_flg, and its only changes outside
 * drawing are to the renderer's region and clip flag and the touch-area registrations.
 */
using UnityEngine;
using UnityEngine.UI;

public partial class gameSystem {
    //--------------------------------------------------
    private void item_list_draw2(gameSystem.GameLib app, int sx, int sy, int wh, int ht, int xwh, int yht, short[] list, string[] draw_str_tbl, int draw_idx_sta, int draw_dip_max, int list_max, int x_line, int now_sel, int stop_sel, int draw_type, int option, int sys_key_st) {
            // Scratch locals: h, i and x are reused across branches for unrelated values (a bonus
            // attack, an arrow pattern number, two stock counts, an icon index), so nothing
            // carries over from one branch to the next.
            int ofsx, ofsy, item_x, item_y, list_idx_sta, list_idx, h, i, j, page, x, window_no, text_color, show_chr, ng;
            // When nonzero, no touch areas are registered for the cells at the end of the cell
            // loop. It is set when the matching menu already has a sub-selection open, when a
            // dialog is up, and while the menu is sliding.
            int set_page_child_num = 0;
            int player = 0;
            int skill_type = -1;
            int skill_id = -1;
            int skill_no;
            int w, ww, wy, start_y, page_x, cell_x, cell_y;
            // One page is drawn normally; the slide path raises this to 2 so the neighbouring page
            // can be drawn beside the current one.
            int page_max = 1;
            // Sign used both for the index step and the 960-pixel shift of the second page: +1
            // puts the following page to the right, -1 puts the preceding page to the left.
            int offset_page_no = 1;
            // Despite its name, in the status branch this holds the raw id read from
            // have_item_list or shop_item_list for the cell.
            int on_1st_flag = 0;
            // draw_type 0 and 9 share one mnuFlg mask test; any set bit in the mask means a child
            // menu is active and touch registration is suppressed.
            if ((draw_type == 0) || (draw_type == 9)) {
                // item & wep
                if ((app.mnuFlg & 0x18102080) != 0) {
                    set_page_child_num = 1;
                }
            } else if ((draw_type == 2) || (draw_type == 1) || (draw_type == 3) || (draw_type == 11)) {
                // spell & brave_spell
                if ((app.mnuFlg & 0x2080) != 0) {
                    set_page_child_num = 1;
                }
                // skill_id is the per-character value stored at scr_hensu[269 + show_chr]; later
                // it picks the resource value for skill_use_chk and the six-slot block in the 3074
                // table.
                skill_id = app.scr_hensu[269 + app.show_chr]; // 269 + app.show_chr
                skill_type = app.show_chr;
            } else if (draw_type == 6) {
                // shop/bank
                if (app.shop_sel_flg != 0) {
                    set_page_child_num = 1;
                }
            } else if (draw_type == 10) {
                // option (skill customize)
                if (app.selOpt > 0) {
                    set_page_child_num = 1;
                }
                skill_id = app.scr_hensu[269 + app.show_chr]; // 269 + app.show_chr
                skill_type = app.show_chr;
            } else if ((draw_type == KEY_DIR_1) || (draw_type == KEY_DIR_2)) {
                // option (common)
                if (app.selSys != 0) {
                    set_page_child_num = 1;
                }
            }
            // An open dialog suppresses touch registration for every draw_type, whatever the
            // checks above decided.
            if (app.dialogFlg != 0) {
                set_page_child_num = 1;
            }
            ofsx = sx;
            ofsy = sy;
            // Slide mode: the renderer gets a separate region so the two pages can be drawn across
            // the full 960-wide strip.
            if (app.menu_pos_add_x != 0) {
                // flush sprites drawn so far
                req_flush(1);
                // The region is 960 wide and as tall as the visible rows, with rows = draw_dip_max
                // / x_line using integer division; the last two values are half the width and half
                // the height. Example: draw_dip_max 8, x_line 2, yht 100 gives 4 rows, a height of
                // 400 and the values 480 and 200.
                g2d_req_init(layer_zoom[cam_layer], (float)(0 + screen_ofx), (float)(ofsy - screen_ofy), 960f, (float)(yht * (draw_dip_max / x_line)), 480f, (float)(yht * (draw_dip_max / x_line) / 2));
                // Clipping stays off while both pages are drawn and is turned back on in the
                // restore step after the loop.
                clip_enable_flg = false;
                // After these two lines ofsx is sx - screen_ofx and ofsy is -screen_ofy, so
                // drawing positions are relative to the region origin passed above. Example: sx
                // 100, screen_ofx 0 gives ofsx 100.
                ofsx -= 0 + screen_ofx;
                ofsy -= sy + screen_ofy;
                // Two passes of the page loop: page 0 is the current page, page 1 its neighbour.
                page_max = 2;
                // Cells move during a slide, so their touch areas are not registered.
                set_page_child_num = 1;
            }
            // start_y is the drawing base for cell frames; in slide mode it is region-relative,
            // while item_y below stays in screen coordinates for the touch areas.
            start_y = ofsy;
            list_idx_sta = draw_idx_sta;
            for (page = 0; page < page_max; ++page) {
                // page_x adds the current slide offset, so both pages move together as the slide
                // advances.
                page_x = ofsx + app.menu_pos_add_x;
                // A positive slide offset means the content is moving right, so the neighbour
                // drawn is the one before the current page.
                if (page != 0 && app.menu_pos_add_x > 0) {
                    offset_page_no = -1;
                }
                // A pending flick jump makes the neighbour page start at that index instead of the
                // next or previous block.
                if (app.menu_flick_jump_idx >= 0 && page > 0) {
                    list_idx_sta = app.menu_flick_jump_idx;
                } else {
                    // Example: draw_idx_sta 16, draw_dip_max 8; page 0 adds 0 and starts at 16;
                    // page 1 with offset +1 starts at 24, and with offset -1 at 8. Page 0 always
                    // adds nothing.
                    list_idx_sta += draw_dip_max * page * offset_page_no;
                }
                // Page 1 lands at +960 or -960 from page 0, one full screen width away.
                page_x += 960 * (page * offset_page_no);
                list_idx = list_idx_sta;
                //
                for (j = 0; j < draw_dip_max; j++) {
                    // Row-major cell placement. Example: j 5, x_line 2, xwh 420, yht 100 gives
                    // column 1 and row 2, so cell_x 420 and cell_y 200.
                    cell_x = (j % x_line) * xwh;
                    cell_y = (j / x_line) * yht;
                    // item_x and item_y use the original sx and sy and serve only the touch areas;
                    // drawing uses ww and wy.
                    item_x = sx + cell_x;
                    item_y = sy + cell_y;
                    // ww and wy are the frame position in drawing coordinates, including the page
                    // shift.
                    ww = page_x + cell_x;
                    wy = start_y + cell_y;
                    // Slots past the end of the list still get a frame so the grid stays full.
                    // Skill-slot menus (10 and 11) show a locked frame with pattern 259; other
                    // menus show an empty frame.
                    if (list_idx >= list_max) {
                        // brave_base and soul_base
                        if ((draw_type == 11) || (draw_type == 10)) {
                            // Passes 6 rather than 5 in the show_chr argument, which is the only
                            // difference from the empty frame below apart from the lock drawing.
                            window_draw(app, ww, wy, wh, ht, 8, 6, 100);
                            draw_ptn(app, 259, ww + 179, wy + 9);
                            __setColor(app, 0);
                            setShadowColor(app, 0);
                            if (japan) {
                                // The lock label is right of centre in the cell, at x + 191 and a
                                // y offset of KEY_DIR_30.
                                drawString_sub(app, "ＬＯＣＫＥＤ", ww + 58 + 133, wy + KEY_DIR_30, 9);
                            } else {
                                drawString_sub(app, "Locked", ww + 58 + 133, wy + KEY_DIR_30, 9);
                            }
                        } else {
                            window_draw(app, ww, wy, wh, ht, 8, 5, 100);
                        }
                    } else {
                        // 100 means the entry is drawn normally; any other value dims it after the
                        // frame is drawn and is also passed on to the icon and frame drawing.
                        text_color = 100;
                        // What w means depends on draw_type: an item or weapon id, a skill number,
                        // a value with a skill number plus one in its low 12 bits, or the marker
                        // 9999.
                        w = list[list_idx];
                        window_no = 8;
                        // show_chr is passed to window_draw; 4 marks the cursor cell.
                        show_chr = 0;
                        __setColor(app, 0xFFFFFF);
                        setShadowColor(app, 0);
                        // The cursor look is used only on the selected index, only when stop_sel
                        // is 0 or 2, and never while sliding. stop_sel 0 also sets the 0x4000
                        // cursor flag on the frame; stop_sel 2 turns only the text yellow.
                        if (list_idx == now_sel) {
                            if (stop_sel == 0 || stop_sel == 2) {
                                if (app.menu_pos_add_x == 0) {
                                    show_chr = 4;
                                    if (stop_sel == 0) {
                                        window_no |= 0x4000; // window cursor color
                                    }
                                    __setColor(app, 0xFFFF00);
                                }
                            }
                        }
                        // font color only
                        if (draw_type == 0) {
                            // item_menu
                            if (((item_dat_tbl[w][0] & KEY_DIR_2) != 0) || app.selGrp != 0 || app.battle_flg) {
                                ;
                            } else {
                                // Outside battle, and with selGrp zero, an item whose first data
                                // entry lacks the KEY_DIR_2 bits is dimmed. The window number is
                                // rebuilt from 8 with only the cursor flag kept.
                                window_no = 8 | (window_no & 0x4000);
                                text_color = KEY_DIR_ANA_ALL;
                            }
                            // Battle rules apply only to items whose third data entry is not
                            // KEY_DIR_25.
                            if ((app.battle_flg) && (item_dat_tbl[w][2] != KEY_DIR_25)) {
                                // battle condition
                                if (item_dat_tbl[w][2] == KEY_DIR_13 || item_dat_tbl[w][2] == KEY_DIR_14) {
                                    // Items of the KEY_DIR_13 or KEY_DIR_14 kind are dimmed when
                                    // living_chr_get(app, 0) equals btl_ply_max.
                                    if (living_chr_get(app, 0) == app.btl_ply_max) {
                                        text_color = KEY_DIR_ANA_ALL;
                                    }
                                }
                                // Items with any effect bit of 67584 are dimmed when
                                // scr_hensu[317] holds one of the four listed values.
                                if ((item_effect_no_tbl[w][2] & 67584) != 0) {
                                    if (app.scr_hensu[317] == 180 || app.scr_hensu[317] == 193 || app.scr_hensu[317] == 181 || app.scr_hensu[317] == 999) {
                                        text_color = KEY_DIR_ANA_ALL;
                                    }
                                }
                            }
                        } else if ((draw_type == 2) || (draw_type == 1)) {
                            // spell & brave_spell
                            ng = 0;
                            // option 0 checks the skill against a value from scr_hensu: slot 800 +
                            // skill_id for draw_type 1, slot 410 + skill_id for draw_type 2. A
                            // nonzero result from skill_use_chk means the skill cannot be used.
                            if (option == 0) {
                                if (draw_type == 1) {
                                    // brave_spell(BattleMenu > spell)
                                    ng = skill_use_chk(app, skill_id, w, app.scr_hensu[800 + skill_id], 0); // 800 + chr_no
                                } else {
                                    // spell(GoodsMenu > spell)
                                    ng = skill_use_chk(app, skill_id, w, app.scr_hensu[410 + skill_id], 0); // 410 + chr_no
                                }
                            } else if (option == 1) {
                                // option = 1 (brave only)
                                ng = 1;
                                // option 1 starts dimmed and clears it when bcombo_ply_flg is set,
                                // or when skill_use_chk passes against the first queued actor's
                                // value. Skills below KEY_DIR_16 or in 74..133 use
                                // btl_chr_sp_write; KEY_DIR_16..73 and 134 and up use
                                // btl_chr_bp_write.
                                if (app.bcombo_ply_flg ||
                                (((w < KEY_DIR_16) || (w >= 74 && w < 134)) && skill_use_chk(app, skill_id, w, app.btl_chr_sp_write[app.btl_act_que_tbl[0]], 1) == 0) ||
                                (((w >= KEY_DIR_16 && w < 74) || (w >= 134)) && skill_use_chk(app, skill_id, w, app.btl_chr_bp_write[app.btl_act_que_tbl[0]], 1) == 0)) {
                                    ng = 0;
                                }
                            }
                            if (ng != 0) { // condition is NG
                                text_color = KEY_DIR_ANA_ALL;
                                // Dimming rebuilds the window number from 8, keeping only the
                                // cursor flag.
                                window_no = 8 | (window_no & 0x4000);
                            }
                            if (app.battle_flg) { // while battle
                                // zenjin & zensyu condition
                                if (skill_data_tbl[w][8] == KEY_DIR_8 || skill_data_tbl[w][8] == 92) {
                                    if (living_chr_get(app, 0) == app.btl_ply_max) {
                                        text_color = KEY_DIR_ANA_ALL;
                                        window_no = 8 | (window_no & 0x4000);
                                    }
                                }
                            }
                        } else if (draw_type == 6) {
                            // shop or bank
                            if ((app.shop_price_list[list_idx] < 0) ||
                            ((app.shop_mode == 0) && ((sint_cmp(app, app.scr_hensu, 308, app.shop_all_price + app.shop_price_list[list_idx]) < 0) || (((item_dat_tbl[list[list_idx]][0] & 1) == 0) && (get_have_item_num(app, list[list_idx], 0) + app.shop_buy_num_list[list_idx] >= 99)) || (((item_dat_tbl[list[list_idx]][0] & 1) != 0) && (get_have_wep_num(app) + app.shop_buy_num_list[list_idx] >= get_now_wep_have_max(app))))) ||
                            ((app.shop_mode == 4) && (((app.scr_hensu[255] - (app.shop_all_price + app.shop_price_list[list_idx])) < 0) || (get_have_item_num(app, w, 0) + app.shop_buy_num_list[list_idx] >= 99))) ||
                            ((app.shop_mode == 8) && (((sint_get(app, app.kakin_hensu, 0)) - (app.shop_all_price + app.shop_price_list[list_idx]) < 0) || (get_have_item_num(app, w, 0) + app.shop_buy_num_list[list_idx] >= kakin_item_para[list_idx, 4])))) {
                                // Shop entries are dimmed when the price is negative, or in mode 0
                                // when sint_cmp of scr_hensu slot 308 against the basket total
                                // plus this price is negative, or when the count would hit a cap
                                // (99 for non-weapons, get_now_wep_have_max for weapons), counting
                                // units already queued in shop_buy_num_list. Mode 4 uses
                                // scr_hensu[255] as the balance, and mode 8 uses sint_get of
                                // kakin_hensu with the cap from kakin_item_para column 4. Example:
                                // balance 50, basket 30, price 25 gives 50 - 55 = -5, so the entry
                                // is dimmed.
                                text_color = KEY_DIR_ANA_ALL;
                                window_no = 8 | (window_no & 0x4000);
                            }
                            // In shop_mode 1 with sell type 0, with selOdr nonzero and that
                            // sys_save entry set, the cursor look is removed so a sub-selection
                            // can take over.
                            if ((app.shop_mode == 1) && (app.shop_sell_type == 0) && (app.selOdr != 0) && (app.sys_save[KEY_DIR_17] != 0)) {
                                // bank & commom menu
                                window_no &= ~0x4000;
                                show_chr = 0;
                                __setColor(app, 0xFFFFFF);
                            }
                        } else if (draw_type == 5) {
                            // dougu
                            if ((w != 9999) && (app.selEqu >= 2) && (item_dat_tbl[w][2] == 0) && (chr_soubi_chk(app, app.show_chr, w) != 0) && (app.scr_hensu[soubi_idx_tbl[app.selEqu] + app.scr_hensu[269 + app.show_chr]] != w)) { // 269 + app.show_chr
                                text_color = KEY_DIR_ANA_ALL;
                                window_no = 8 | (window_no & 0x4000);
                            }
                        } else if (draw_type == 10) {
                            // soul cmd (option)
                            if (app.selOpt > 0) {
                                // With a sub-option open, the soul-slot cursor loses its frame
                                // colour flag while keeping the yellow text.
                                window_no &= ~0x4000;
                            }
                        } else if (draw_type == 11 && (app.battle_flg)) {
                            // brave cmd (option)
                            if (w > 0) {
                                // w packs two values: (w >> KEY_DIR_SC_UP) & KEY_DIR_1 gives a
                                // value passed to chr_zoku_chk, and (w & 0xFFF) - 1 gives the
                                // skill number. Example: low 12 bits 75 give skill_no 74.
                                int child_skill_id_0 = 0, child_skill_id_1 = 0, child_skill_id_2 = 0;
                                child_skill_id_2 = (short)((w >> KEY_DIR_SC_UP) & KEY_DIR_1);
                                skill_no = (short)((w & 0xFFF) - 1);
                                if ((skill_no >= 74 && skill_no < 134)) {
                                    // Each skill_id owns six entries from scr_hensu[3074 +
                                    // skill_id * 6], one per list index; the high byte and low
                                    // byte hold two child ids. Example: skill_id 2, list_idx 1
                                    // reads slot 3087, and a value 0x0305 gives 3 and 5.
                                    child_skill_id_0 = ((app.scr_hensu[3074 + skill_id * 6 + list_idx] >> 8) & 0xFF);
                                    child_skill_id_1 = (app.scr_hensu[3074 + skill_id * 6 + list_idx] & 0xFF);
                                }
                                // Skills 74..133 are dimmed if brave_skill_use_chk with mode 0
                                // fails or either chr_zoku_chk returns 0; skills 134..199 only
                                // test brave_skill_use_chk with mode 1. Entries that pass get the
                                // same living-party check used for spells.
                                if ((skill_no >= 74 && skill_no < 134) && (brave_skill_use_chk(app, w, 0) != 0 || chr_zoku_chk(app, skill_id, child_skill_id_0) == 0 || chr_zoku_chk(app, child_skill_id_2, child_skill_id_1) == 0)
                                || (skill_no >= 134 && skill_no < 200) && brave_skill_use_chk(app, w, 1) != 0) {
                                    text_color = KEY_DIR_ANA_ALL;
                                } else {
                                    // zenjin & zensyu condition
                                    if (skill_data_tbl[skill_no][8] == KEY_DIR_8 || skill_data_tbl[skill_no][8] == 92) {
                                        if (living_chr_get(app, 0) == app.btl_ply_max) {
                                            text_color = KEY_DIR_ANA_ALL;
                                        }
                                    }
                                }
                            }
                        } else if (draw_type == KEY_DIR_SC_UP) {
                            // brave cmd - skill show
                            if (app.selAsk == 0 && app.selEqu == 0) {
                                // On this list with selAsk and selEqu both zero, the cursor look
                                // is cleared completely: flag, show_chr and yellow text.
                                window_no &= ~0x4000;
                                show_chr = 0;
                                __setColor(app, 0xFFFFFF);
                            }
                        } else if (draw_type == KEY_DIR_SC_DN) {
                            // brave cmd - child skill show
                            if ((short)((app.skill_gousei[0] & 0xFFF) - 1) < KEY_DIR_16 && chr_zoku_chk(app, (short)((w >> KEY_DIR_SC_UP) & KEY_DIR_1), (short)((w & 0xFFF) - 1)) == 0) {
                                // Child entries are dimmed only when the skill in skill_gousei[0]
                                // (low 12 bits minus one) is below KEY_DIR_16 and chr_zoku_chk
                                // rejects this entry's packed values.
                                text_color = KEY_DIR_ANA_ALL;
                            }
                        } else if ((draw_type == KEY_DIR_1) || (draw_type == KEY_DIR_2)) {
                            // option cmd (common)
                            if (app.selOpt != 0 && app.sys_save[KEY_DIR_17] != 0) {
                                // With a sub-option open and that sys_save entry set, the option
                                // cursor look is cleared.
                                window_no &= ~0x4000;
                                show_chr = 0;
                                __setColor(app, 0xFFFFFF);
                            }
                        }
                        //
                        window_draw(app, ww, wy, wh, ht, window_no, show_chr, text_color); // draw frame cell
                        //
                        if (text_color != 100) {
                            //text color mult
                            __setColor(app, 0x949494);
                        }
                        // The second phase draws each cell's contents over the frame, in the
                        // colour already chosen.
                        if ((draw_type == 0) || (draw_type == 5) || (draw_type == 9)) {
                            if (draw_type == 9) {
                                // syouhin
                                x = get_item_icon(w);
                                // get_item_icon returns a negative value when there is no icon,
                                // and the icon is skipped.
                                if (x >= 0) {
                                    draw_ptn_sub2(app, x, ww + KEY_DIR_SC_DN, wy + KEY_DIR_17, 60, 60, 0, 100, text_color, 0, 0, 0, 0, 0, 0);
                                }
                                // The weapon name comes from the shop's own item list; text_color
                                // & 8 is passed as the last argument.
                                wep_name_draw(app, app.shop_item_list[list_idx], ww + 60, wy + 10, 0, (text_color & 8));
                                // The high byte of scr_hensu[1700 + id] is the value given to
                                // wep_option_draw; the low byte, plus 60, is the weapon kind
                                // elsewhere in this method.
                                wep_option_draw(app, ww + 58, wy + KEY_DIR_24, (short)((app.scr_hensu[1700 + app.shop_item_list[list_idx]] >> 8) & 0xFF), 0);
                                if (japan) {
                                    drawString_sub(app, "ＡＴＫ", ww + 189 - KEY_DIR_2, wy + 72, 8);
                                } else {
                                    drawString_sub(app, "ATK", ww + 189 - KEY_DIR_2, wy + 72, 8);
                                }
                                // wep_str_tbl starts at id 60, so w must be a weapon id of 60 or
                                // more here.
                                draw_kazu_str_sub(app, wep_str_tbl[w - 60], 1, ww + 366 - 80, wy + 72, 1, 8, KEY_DIR_2);
                                //
                                h = get_have_wep_atk(app, app.shop_item_list[list_idx], 2);
                                // The extra attack from get_have_wep_atk is printed after a plus
                                // sign only when it is positive.
                                if (h > 0) {
                                    drawString_sub(app, "＋", ww + 366 + 6 - USER_KEY_BUTTON_MAX, wy + 72, 8);
                                    draw_kazu_str_sub(app, h, 1, ww + 366, wy + 72, 1, 8, KEY_DIR_2);
                                }
                                // A nonzero price draws a red square behind pattern 238, which is
                                // drawn over it next.
                                if (app.shop_price_list[list_idx] != 0) {
                                    __setColor(app, 0xFF0700);
                                    _fillRect(ww + 390 + 6, wy + KEY_DIR_23 + 6, KEY_DIR_2, KEY_DIR_2);
                                }
                                draw_ptn(app, 238, ww + 390, wy + KEY_DIR_23);
                            } else if ((draw_type == 0) || (w != 9999)) {
                                // item
                                if ((draw_type == 5) && (app.selEqu == 0)) {
                                    // In equipment slot 0 the list holds owned weapon ids, so the
                                    // kind is read back as the low byte of scr_hensu[1700 + id]
                                    // plus 60. Example: low byte 5 gives 65.
                                    w = (short)(app.scr_hensu[1700 + list[list_idx]] & 0xFF) + 60;
                                }
                                x = get_item_icon(w);
                                if (x >= 0) {
                                    draw_ptn_sub2(app, x, ww + KEY_DIR_SC_DN, wy + KEY_DIR_3, 60, 60, 0, 100, text_color, 0, 0, 0, 0, 0, 0);
                                }
                                // From here text_color holds a count from scr_flg rather than a
                                // colour; the dim colour has already been set. Example: w 70 reads
                                // scr_flg[730], w 305 reads scr_flg[605].
                                if (w < 300) {
                                    text_color = app.scr_flg[660 + w]; // 660 = 360 + 300
                                } else {
                                    text_color = app.scr_flg[600 + w - 300]; // 600 = 300 + 300
                                }
                                // Ranges pick the layout: 180..239 draw the name with a DEF value,
                                // 60..179 draw the weapon name and its option line, and anything
                                // else draws count and name.
                                if (w >= 180 && w < 240) {
                                    draw_kazu_str_sub(app, text_color, 1, ww + 357 - KEY_DIR_2, wy + 10, 1, 8, KEY_DIR_2);
                                    drawString_sub(app, draw_str_tbl[w], ww + 60, wy + 10, 8);
                                    if (japan) {
                                        drawString_sub(app, "ＤＥＦ", ww + 260 - KEY_DIR_18, wy + KEY_DIR_28, 8);
                                    } else {
                                        drawString_sub(app, "DEF", ww + 260 - KEY_DIR_18, wy + KEY_DIR_28, 8);
                                    }
                                    // The DEF value uses list[list_idx] rather than w, which only
                                    // differs when the slot-0 remap above changed w.
                                    draw_kazu_str_sub(app, amr_def_tbl[list[list_idx] - 180], 1, ww + 260 + 97 - KEY_DIR_2, wy + KEY_DIR_28, 1, 8, KEY_DIR_2);
                                } else if (w >= 60 && w < 180) {
                                    // weapon
                                    wep_name_draw(app, list[list_idx], ww + 60, wy + 10, 0, 8);
                                    wep_option_draw(app, ww + 58, wy + KEY_DIR_24, (short)((app.scr_hensu[1700 + list[list_idx]] >> 8) & 0xFF), 0);
                                } else {
                                    draw_kazu_str_sub(app, text_color, 1, ww + 360 - KEY_DIR_2, wy + KEY_DIR_11, 1, 8, KEY_DIR_2);
                                    drawString_sub(app, draw_str_tbl[w], ww + 60, wy + KEY_DIR_11, 8);
                                }
                            } else {
                                // weapon unlock
                                if(japan) {
                                    // Reached only for draw_type 5 with w equal to 9999, because
                                    // draw_type 0 always takes the item branch.
                                    drawString_sub(app, "装備を外す", ww + 60, wy + KEY_DIR_11, 8);
                                } else {
                                    drawString_sub(app, "Unequip", ww + 60, wy + KEY_DIR_11, 8);
                                }
                            }
                        } else if ((draw_type == 2) || (draw_type == 1) || (draw_type == 3)) {
                            // spell or brave spell
                            draw_ptn_sub2(app, get_skill_icon(w), ww + KEY_DIR_SC_DN, wy + KEY_DIR_3, 60, 60, 0, 100, text_color, 0, 0, 0, 0, 0, 0);
                            // spell
                            if (japan) {
                                // Skills below KEY_DIR_16 are labelled with MP, the rest with BP.
                                if (w < KEY_DIR_16) {
                                    drawString_sub(app, "ＭＰ", ww + 291 - KEY_DIR_2, wy + KEY_DIR_11, 8, KEY_DIR_6);
                                } else {
                                    drawString_sub(app, "ＢＰ", ww + 291 - KEY_DIR_2, wy + KEY_DIR_11, 8, KEY_DIR_6);
                                }
                            } else {
                                if (w < KEY_DIR_16) {
                                    drawString_sub(app, "MP", ww + 291 - KEY_DIR_2, wy + KEY_DIR_11, 8, KEY_DIR_6);
                                } else {
                                    drawString_sub(app, "BP", ww + 291 - KEY_DIR_2, wy + KEY_DIR_11, 8, KEY_DIR_6);
                                }
                            }
                            // The cost shown comes from ace_shouhi_sp_get using the shown
                            // character and the first data entry of the skill.
                            draw_kazu_str_sub(app, ace_shouhi_sp_get(app, app.show_chr, skill_data_tbl[w][0], w), 1, ww + 360 - KEY_DIR_2 + 4, wy + KEY_DIR_11, 1, 8, KEY_DIR_2);
                            drawString_sub(app, draw_str_tbl[w], ww + 60 - 8, wy + KEY_DIR_11, 8);
                        } else if ((draw_type == 11) || (draw_type == 10)) {
                            // A zero entry is an empty slot and only gets the unset label.
                            if (w != 0) {
                                skill_no = (short)((w & 0xFFF) - 1);
                                draw_ptn_sub2(app, get_skill_icon(skill_no), ww + KEY_DIR_SC_DN, wy + KEY_DIR_3, 60, 60, 0, 100, text_color, 0, 0, 0, 0, 0, 0);
                                // child skill
                                if (japan) {
                                    // In the slot menus the MP/BP split is at skill 134 rather
                                    // than KEY_DIR_16, and labels move right by KEY_DIR_SC_UP.
                                    if (skill_no < 134) {
                                        drawString_sub(app, "ＭＰ", ww + 291 - KEY_DIR_2 + KEY_DIR_SC_UP, wy + KEY_DIR_11, 8, KEY_DIR_6);
                                    } else {
                                        drawString_sub(app, "ＢＰ", ww + 291 - KEY_DIR_2 + KEY_DIR_SC_UP, wy + KEY_DIR_11, 8, KEY_DIR_6);
                                    }
                                } else {
                                    if (skill_no < 134) {
                                        drawString_sub(app, "MP", ww + 291 - KEY_DIR_2 + KEY_DIR_SC_UP, wy + KEY_DIR_11, 8, KEY_DIR_6);
                                    } else {
                                        drawString_sub(app, "BP", ww + 291 - KEY_DIR_2 + KEY_DIR_SC_UP, wy + KEY_DIR_11, 8, KEY_DIR_6);
                                    }
                                }
                                draw_kazu_str_sub(app, ace_shouhi_sp_get(app, app.show_chr, skill_data_tbl[skill_no][0], skill_no), 1, ww + 360 - KEY_DIR_2 + KEY_DIR_6, wy + KEY_DIR_11, 1, 8, KEY_DIR_2);
                                drawString_sub(app, draw_str_tbl[skill_no], ww + 60, wy + KEY_DIR_11, 8);
                                //
                                setFont(0, KEY_DIR_4);
                                string skill_label;
                                if (japan) {
                                    // The label joins the names of the two child ids from the high
                                    // and low bytes of this slot's 3074-table entry, from
                                    // skill_name_tbl in Japanese and e_skill_name_tbl otherwise.
                                    skill_label = string.Format("{0}＋{1}", skill_name_tbl[((app.scr_hensu[3074 + skill_id * 6 + list_idx] >> 8) & 0xFF)], skill_name_tbl[(app.scr_hensu[3074 + skill_id * 6 + list_idx] & 0xFF)]);
                                } else {
                                    skill_label = string.Format("{0}＋{1}", e_skill_name_tbl[((app.scr_hensu[3074 + skill_id * 6 + list_idx] >> 8) & 0xFF)], e_skill_name_tbl[(app.scr_hensu[3074 + skill_id * 6 + list_idx] & 0xFF)]);
                                }
                                drawString_sub(app, skill_label, ww + 200, wy + 65, 9);
                                setFont(0, KEY_DIR_10);
                            } else {
                                // unused
                                if (japan) {
                                    drawString_sub(app, "未設定", ww + 60, wy + KEY_DIR_11, 8);
                                } else {
                                    drawString_sub(app, "Unused:", ww + 60, wy + KEY_DIR_11, 8);
                                }
                            }
                        } else if ((draw_type == KEY_DIR_SC_UP) || (draw_type == KEY_DIR_SC_DN)) {
                            // soul cmd (skill)
                            skill_no = (short)((w & 0xFFF) - 1);
                            // The icon and name use the skill number from the low 12 bits minus
                            // one, not w itself.
                            draw_ptn_sub2(app, get_skill_icon(skill_no), ww + KEY_DIR_SC_DN, wy + KEY_DIR_3, 60, 60, 0, 100, text_color, 0, 0, 0, 0, 0, 0);
                            // For the child list, menu_bup_draw_sub also gets the packed value
                            // from the high bits, with its dim argument set to 1 whenever
                            // text_color is not 100.
                            if (draw_type == KEY_DIR_SC_DN) {
                                // soul cmd (select child skill)
                                menu_bup_draw_sub(app, ww + 209, wy + 8, (short)((w >> KEY_DIR_SC_UP) & KEY_DIR_1), 6, 0, text_color == 100 ? 0 : 1, 0, -1);
                            }
                            drawString_sub(app, draw_str_tbl[skill_no], ww + 60, wy + KEY_DIR_11, 8);
                        } else if ((draw_type == 14) || (draw_type == KEY_DIR_1) || (draw_type == KEY_DIR_2)) {
                            // current_status
                            if (draw_type == 14) {
                                // items
                                on_1st_flag = app.have_item_list[list_idx];
                            } else {
                                // shop
                                on_1st_flag = app.shop_item_list[list_idx];
                            }
                            // 9999 shows item 303 instead. Ids of 150 and up are remapped through
                            // scr_hensu[514 + (w - 150)], take their value from scr_hensu[1694 +
                            // id - 150] and get the equipped mark. Lower ids use the low byte of
                            // scr_hensu[1700 + id] plus 60 as the kind and the high byte as the
                            // value. Example: w 152 reads slot 516.
                            if (w == 9999) {
                                w = 303;
                            } else if (w >= 150) {
                                w = app.scr_hensu[514 + (w - 150)]; // 514: 470 + 44
                                player = app.scr_hensu[1694 + (on_1st_flag - 150)]; // 1694: 1600 + 94
                                if (japan) {
                                    drawString_sub(app, "Ｅ", ww + 60 - KEY_DIR_16, wy + 10, 8);
                                } else {
                                    drawString_sub(app, "E", ww + 60 - KEY_DIR_16, wy + 10, 8);
                                }
                            } else {
                                w = (short)(app.scr_hensu[1700 + on_1st_flag] & 255) + 60;
                                player = (short)((app.scr_hensu[1700 + on_1st_flag] >> 8) & 255);
                            }
                            //
                            x = get_item_icon(w);
                            if (x >= 0) {
                                draw_ptn_sub2(app, x, ww + KEY_DIR_SC_DN, wy + KEY_DIR_17, 60, 60, 0, 100, text_color, 0, 0, 0, 0, 0, 0);
                            }
                            // Only real ids get the weapon layout; the 9999 entry falls to the
                            // count and name of item 303.
                            if (on_1st_flag != 9999) {
                                wep_name_draw(app, on_1st_flag, ww + 60, wy + 10, 0, 8); // name
                                wep_option_draw(app, ww + 58, wy + KEY_DIR_24, player, 0); // player
                                //
                                if (japan) {
                                    drawString_sub(app, "ＡＴＫ", ww + 189 - KEY_DIR_2, wy + 72, 8);
                                } else {
                                    drawString_sub(app, "ATK", ww + 189 - KEY_DIR_2, wy + 72, 8);
                                }
                                draw_kazu_str_sub(app, wep_str_tbl[w - 60], 1, ww + 366 - 80, wy + 72, 1, 8, KEY_DIR_2);
                                //
                                h = get_have_wep_atk(app, on_1st_flag, 2);
                                if (h > 0) {
                                    drawString_sub(app, "＋", ww + 366 - USER_KEY_BUTTON_MAX + 4, wy + 72, 8);
                                    draw_kazu_str_sub(app, h, 1, ww + 366, wy + 72, 1, 8, KEY_DIR_2);
                                }
                                // The frame's cursor flag picks pattern 350 instead of 349 for the
                                // arrow.
                                if ((window_no & 0x4000) != 0) {
                                    h = 350; // right
                                } else {
                                    h = 349; // left
                                }
                                draw_ptn(app, h, ww + KEY_DIR_27, wy + 76);
                                // The number beside the option line comes from get_wep_param for
                                // the value read above, with 0 as the last argument.
                                draw_kazu_str_sub(app, get_wep_param(app, player, 0), 1, ww + 58 + 61 - 4, wy + KEY_DIR_24 + 5 + KEY_DIR_15, 1, 8, KEY_DIR_2);
                                // Only the KEY_DIR_1 list shows the buy mark, using the same red
                                // square and pattern 238 as the shop list.
                                if (draw_type == KEY_DIR_1) {
                                    if (app.shop_buy_num_list[list_idx] != 0) {
                                        __setColor(app, 0xFF0700);
                                        _fillRect(ww + 390 + 6, wy + KEY_DIR_23 + 6, KEY_DIR_2, KEY_DIR_2);
                                    }
                                    draw_ptn(app, 238, ww + 390, wy + KEY_DIR_23);
                                }
                            } else {
                                // Example: for the 9999 entry w is 303, so the count comes from
                                // scr_flg[603].
                                draw_kazu_str_sub(app, app.scr_flg[600 + w - 300], 1, ww + 360, wy + KEY_DIR_24, 1, 8, KEY_DIR_2);
                                drawString_sub(app, draw_str_tbl[w], ww + 60, wy + KEY_DIR_24, 8);
                            }
                        } else if (draw_type == 6) {
                            // shop
                            x = get_item_icon(w);
                            // The icon is taken from w even when the name comes from another list.
                            if (x >= 0) {
                                draw_ptn_sub2(app, x, ww + KEY_DIR_SC_DN, wy + KEY_DIR_17, 60, 60, 0, 100, text_color, 0, 0, 0, 0, 0, 0);
                            }
                            //
                            if ((app.shop_mode == 1) && (app.shop_sell_type == 0)) {
                                // When selling with type 0, the name comes from have_item_list,
                                // and h tells wep_name_draw to dim it when the entry is dimmed.
                                h = 0;
                                if ((text_color != 100)) {
                                    h = 1;
                                }
                                wep_name_draw(app, app.have_item_list[list_idx], ww + 60, wy + 10, h, 8);
                            } else {
                                // In other shop modes the name table is indexed by list position,
                                // not by item id.
                                drawString_sub(app, draw_str_tbl[list_idx], ww + 60, wy + KEY_DIR_9, 8);
                            }
                            // Bits 1 and 2 of the first data entry select the equipment layout;
                            // bit 1 alone marks a weapon, otherwise armor.
                            if ((item_dat_tbl[w][0] & (1 | 2)) != 0) {
                                // bougu
                                if ((app.shop_mode == 1) && (app.shop_sell_type == 0)) {
                                    // weapon status
                                    wep_option_draw(app, ww + 58, wy + KEY_DIR_24, (short)((app.scr_hensu[1700 + app.have_item_list[list_idx]] >> 8) & 0xFF), 0);
                                    if (japan) {
                                        drawString_sub(app, "ＡＴＫ", ww + 189 - KEY_DIR_2 - 126, wy + 72, 8, KEY_DIR_6);
                                    } else {
                                        drawString_sub(app, "ATK", ww + 189 - KEY_DIR_2 - 126, wy + 72, 8, KEY_DIR_6);
                                    }
                                    draw_kazu_str_sub(app, wep_str_tbl[w - 60], 1, ww + 366 - 80 - 126, wy + 72, 1, 8, KEY_DIR_2);
                                    //
                                    h = get_have_wep_atk(app, app.have_item_list[list_idx], 2);
                                    if (h > 0) {
                                        drawString_sub(app, "＋", ww + 366 - USER_KEY_BUTTON_MAX - 121, wy + 72, 8);
                                        draw_kazu_str_sub(app, h, 1, ww + 366 - 130, wy + 72, 1, 8, KEY_DIR_2);
                                    }
                                    // Negative prices are shown through minus_draw_str instead of
                                    // a number.
                                    if (app.shop_price_list[list_idx] >= 0) {
                                        draw_kazu_str_sub(app, app.shop_price_list[list_idx], 1, ww + 372, wy + 71, 1, 8, KEY_DIR_2);
                                    } else {
                                        minus_draw_str(app, ww + 372, wy + 71, 5, 1, 8, KEY_DIR_2);
                                    }
                                    __setColor(app, 0xFFBA00);
                                    if (japan) {
                                        drawString_sub(app, "Ｇ", ww + 372 + KEY_DIR_2 + 5, wy + 71, 8);
                                    } else {
                                        drawString_sub(app, "G", ww + 372 + KEY_DIR_2 + 5, wy + 71, 8);
                                    }
                                    if (app.shop_buy_num_list[list_idx] != 0) {
                                        __setColor(app, 0xFF0700);
                                        _fillRect(ww + 390 + 6, wy + KEY_DIR_23 + 6, KEY_DIR_2, KEY_DIR_2);
                                    }
                                    draw_ptn(app, 238, ww + 390, wy + KEY_DIR_23);
                                } else {
                                    if ((item_dat_tbl[w][0] & 1) != 0) {
                                        // weapon
                                        if (japan) {
                                            drawString_sub(app, "ＡＴＫ", ww + 270, wy + 60, 8, KEY_DIR_6);
                                        } else {
                                            drawString_sub(app, "ATK", ww + 270, wy + 60, 8, KEY_DIR_6);
                                        }
                                        draw_kazu_str_sub(app, wep_str_tbl[w - 60], 1, ww + 372, wy + 60, 1, 8, KEY_DIR_2);
                                        // h and i are two counts for the same id, with modes 0 and
                                        // 1 of get_have_wep_num or get_have_item_num; both are
                                        // printed in the layouts below.
                                        h = get_have_wep_num(app, w, 0);
                                        i = get_have_wep_num(app, w, 1);
                                    } else {
                                        // armor
                                        if (japan) {
                                            drawString_sub(app, "ＤＥＦ", ww + 270, wy + 60, 8, KEY_DIR_6);
                                        } else {
                                            drawString_sub(app, "DEF", ww + 270, wy + 60, 8, KEY_DIR_6);
                                        }
                                        draw_kazu_str_sub(app, amr_def_tbl[w - 180], 1, ww + 372, wy + 60, 1, 8, KEY_DIR_2);
                                        h = get_have_item_num(app, w, 0);
                                        i = get_have_item_num(app, w, 1);
                                    }
                                    // In shop_mode 8, h - i is printed under the Equip label and h
                                    // as the total.
                                    if (app.shop_mode == 8) {
                                        // sale
                                        if (japan) {
                                            drawString_sub(app, "装備中", ww + 84, wy + 60, 8);
                                            draw_kazu_str_sub(app, (h - i), 1, ww + 84 + KEY_DIR_8, wy + 60, 1, 8, KEY_DIR_2);
                                            drawString_sub(app, "総数", ww + 84 + KEY_DIR_30, wy + 60, 8);
                                            draw_kazu_str_sub(app, (h), 1, ww + 84 + KEY_DIR_30 + KEY_DIR_8, wy + 60, 1, 8, KEY_DIR_2);
                                        } else {
                                            drawString_sub(app, "Equip", ww + 84, wy + 60, 8);
                                            draw_kazu_str_sub(app, (h - i), 1, ww + 84 + KEY_DIR_8, wy + 60, 1, 8, KEY_DIR_2);
                                            drawString_sub(app, "Total: ", ww + 84 + KEY_DIR_30, wy + 60, 8);
                                            draw_kazu_str_sub(app, (h), 1, ww + 84 + KEY_DIR_30 + KEY_DIR_8, wy + 60, 1, 8, KEY_DIR_2);
                                        }
                                    } else if ((item_dat_tbl[w][0] & 1) != 0) {
                                        // Weapons use the same two counts with a slash, moved left
                                        // by KEY_DIR_4.
                                        if (japan) {
                                            drawString_sub(app, "所持数", ww + 84 - KEY_DIR_9, wy + 60, 8);
                                            draw_kazu_str_sub(app, (h), 1, ww + 240, wy + 60, 1, 8, KEY_DIR_2);
                                            drawString_sub(app, "／", ww + 240 - KEY_DIR_18 - 4 - KEY_DIR_4, wy + 60, 8);
                                            draw_kazu_str_sub(app, (i), 1, ww + 240 - KEY_DIR_SHARP - 8 - KEY_DIR_4, wy + 60, 1, 8, KEY_DIR_2);
                                        } else {
                                            drawString_sub(app, "Stock: ", ww + 84 - KEY_DIR_9, wy + 60, 8);
                                            draw_kazu_str_sub(app, (h), 1, ww + 240, wy + 60, 1, 8, KEY_DIR_2);
                                            drawString_sub(app, "/", ww + 240 - KEY_DIR_18 - 4 - KEY_DIR_4, wy + 60, 8);
                                            draw_kazu_str_sub(app, (i), 1, ww + 240 - KEY_DIR_SHARP - 8 - KEY_DIR_4, wy + 60, 1, 8, KEY_DIR_2);
                                        }
                                    } else {
                                        if (japan) {
                                            drawString_sub(app, "所持数", ww + 84, wy + 60, 8);
                                            draw_kazu_str_sub(app, (h), 1, ww + 240, wy + 60, 1, 8, KEY_DIR_2);
                                            drawString_sub(app, "／", ww + 240 - KEY_DIR_18 - 4, wy + 60, 8);
                                            draw_kazu_str_sub(app, (i), 1, ww + 240 - KEY_DIR_SHARP - 8, wy + 60, 1, 8, KEY_DIR_2);
                                        } else {
                                            drawString_sub(app, "Stock: ", ww + 84, wy + 60, 8);
                                            draw_kazu_str_sub(app, (h), 1, ww + 240, wy + 60, 1, 8, KEY_DIR_2);
                                            drawString_sub(app, "/", ww + 240 - KEY_DIR_18 - 4, wy + 60, 8);
                                            draw_kazu_str_sub(app, (i), 1, ww + 240 - KEY_DIR_SHARP - 8, wy + 60, 1, 8, KEY_DIR_2);
                                        }
                                    }
                                }
                            } else {
                                // item
                                if ((app.shop_mode == 8) && (item_dat_tbl[w][0] & (4 + 256)) != 0) {
                                    // sale
                                    if (japan) {
                                        // Mode 8 items with bit 4 or 256 set show the same Equip
                                        // and total split using the item counts.
                                        drawString_sub(app, "装備中", ww + 84, wy + 60, 8);
                                        draw_kazu_str_sub(app, get_have_item_num(app, w, 0) - get_have_item_num(app, w, 1), 1, ww + 84 + 90, wy + 60, 1, 8, KEY_DIR_2);
                                        drawString_sub(app, "総数", ww + 84 + 90 + KEY_DIR_26, wy + 60, 8);
                                        draw_kazu_str_sub(app, get_have_item_num(app, w, 0), 1, ww + 84 + 90 + KEY_DIR_26 + 70, wy + 60, 1, 8, KEY_DIR_2);
                                    } else {
                                        drawString_sub(app, "Equip", ww + 84, wy + 60, 8);
                                        draw_kazu_str_sub(app, get_have_item_num(app, w, 0) - get_have_item_num(app, w, 1), 1, ww + 84 + 90, wy + 60, 1, 8, KEY_DIR_2);
                                        drawString_sub(app, "Total: ", ww + 84 + 90 + KEY_DIR_26, wy + 60, 8);
                                        draw_kazu_str_sub(app, get_have_item_num(app, w, 0), 1, ww + 84 + 90 + KEY_DIR_26 + 70, wy + 60, 1, 8, KEY_DIR_2);
                                    }
                                } else {
                                    // Ordinary items print the mode-0 count, plus the mode-1 count
                                    // after a slash when bit 4 or 256 is set.
                                    draw_kazu_str_sub(app, get_have_item_num(app, w, 0), 1, ww + 240, wy + 60, 1, 8, KEY_DIR_2);
                                    if ((item_dat_tbl[w][0] & (4 + 256)) != 0) {
                                        if (japan) {
                                            drawString_sub(app, "／", ww + 240 - KEY_DIR_18 - 4, wy + 60, 8);
                                        } else {
                                            drawString_sub(app, "/", ww + 240 - KEY_DIR_18 - 4, wy + 60, 8);
                                        }
                                        draw_kazu_str_sub(app, get_have_item_num(app, w, 1), 1, ww + 240 - KEY_DIR_SHARP - 8, wy + 60, 1, 8, KEY_DIR_2);
                                    } else {
                                        // Mode-8 entries sold in sets of more than one print the
                                        // set size. Example: kakin_item_para column 3 equal to 3
                                        // prints a 3-item set label.
                                        if ((app.shop_mode == 8) && kakin_item_para[list_idx, 3] > 1) {
                                            // item kakin set
                                            if (japan) {
                                                drawString_sub(app, kakin_item_para[list_idx, 3] + "個セット", ww + 290, wy + 60, 8);
                                            } else {
                                                drawString_sub(app, kakin_item_para[list_idx, 3] + "-Item Set", ww + 290, wy + 60, 8);
                                            }
                                        }
                                    }
                                    if (japan) {
                                        drawString_sub(app, "所持数", ww + 84, wy + 60, 8);
                                    } else {
                                        drawString_sub(app, "Stock: ", ww + 84, wy + 60, 8);
                                    }
                                }
                            }
                            //
                            if ((app.shop_mode != 1) || (app.shop_sell_type != 0)) {
                                // The price line is skipped only for selling with type 0, which
                                // printed its price in the weapon layout. The suffix depends on
                                // shop_mode: 8 uses P, 4 uses its own unit (blank outside
                                // Japanese), and every other mode uses G.
                                if (app.shop_price_list[list_idx] >= 0) {
                                    draw_kazu_str_sub(app, app.shop_price_list[list_idx], 1, ww + 372, wy + KEY_DIR_13, 1, 8, KEY_DIR_2);
                                } else {
                                    minus_draw_str(app, ww + 372, wy + KEY_DIR_13, 5, 1, 8, KEY_DIR_2);
                                }
                                if (app.shop_mode == 8) {
                                    __setColor(app, 0xFFBA00);
                                    if (japan) {
                                        drawString_sub(app, "Ｐ", ww + 372 + KEY_DIR_2 + 5, wy + KEY_DIR_13, 8);
                                    } else {
                                        drawString_sub(app, "P", ww + 372 + KEY_DIR_2 + 5, wy + KEY_DIR_13, 8);
                                    }
                                } else if (app.shop_mode == 4) {
                                    __setColor(app, 0xFFBA00);
                                    if (japan) {
                                        drawString_sub(app, "枚", ww + 372 + KEY_DIR_2 + 7, wy + KEY_DIR_13, 8);
                                    } else {
                                        drawString_sub(app, " ", ww + 372 + KEY_DIR_2 + 7, wy + KEY_DIR_13, 8);
                                    }
                                } else {
                                    __setColor(app, 0xFFBA00);
                                    if (japan) {
                                        drawString_sub(app, "Ｇ", ww + 372 + KEY_DIR_2 + 5, wy + KEY_DIR_13, 8);
                                    } else {
                                        drawString_sub(app, "G", ww + 372 + KEY_DIR_2 + 5, wy + KEY_DIR_13, 8);
                                    }
                                }
                            }
                        }
                        //
                        if (sys_key_st >= 0 && set_page_child_num == 0) {
                            // register the cell's touch area
                            sys_key_req(sys_key_st + j, item_x, item_y, wh, ht, 1, 2);
                        }
                    }
                    // The index advances for every cell, placeholders included. Touch ids above
                    // are sys_key_st + j, so they follow the visible slot, not the list index.
                    list_idx++;
                }
            }
            // Slide mode only: pending sprites are flushed, the default region is restored and
            // clipping is turned back on, undoing the setup before the page loop.
            if (app.menu_pos_add_x != 0) {
                // flush sprites drawn so far
                req_flush(1);
                g2d_req_init(layer_zoom[cam_layer]);
                clip_enable_flg = true;
            }
            return;
        }
}
