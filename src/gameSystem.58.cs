/*
 * Draws and unwinds a menu that combines two characters' skills into one "unison" skill, and runs
 * the monster encyclopedia list. menu_brave_draw paints one frame based on app.selGrp: 0 is the
 * skill screen, 1 is the combination preview and 2 is the skill picker. menu_brave_ret handles one
 * cancel step, walking selGrp back and rebuilding app.have_item_list for the previous step. Both
 * methods share GameLib state: selGrp, selAsk, selOpt, selUse, selEqu, the list fields and the two
 * packed slots in skill_gousei. Each packed slot holds a character value above bit KEY_DIR_SC_UP
 * and an index plus one in its low 12 bits. menu_zukan_init fills the encyclopedia list, sets the
 * camera and registers menu_zukan_ctrl/draw/ret with add_menu; menu_zukan_ctrl then handles input
 * and loads the model of the selected monster after a short countdown.
 */
using UnityEngine;
using UnityEngine.UI;
using System;

public partial class gameSystem {

    /// <summary>
    /// Paints one frame only and changes no GameLib state. When app.selOpt is nonzero, a dimmed
    /// modal is drawn over the current group's contents.
    /// </summary>
    private void menu_brave_draw(GameLib app)
    {
        int i, j, k;
        int y;
        int max_flg;
        int type;
        int siz;
        int num;
        string moji;
        // Entries per list page, used for both the page count and the page number. It drops to 8
        // when the attribute icon row is shown, matching the page size of 8 that menu_brave_ret
        // uses to compute itemIdxSta.
        int max_x = 10;
        // Pattern ids indexed by a use_zoku_tbl value, or by 3 for the extra icon after the last
        // attribute.
        int[] icon_kind_tbl = new int[] { 147, 148, 149, 152 };
        __setColor(app, 0xffffff);
        setShadowColor(app, 0);
        if (app.selGrp == 0)
        {
            chr_skill_draw(app, 14);
            // selOpt 1 dims the whole 960x640 screen with half-alpha black, then shows the
            // two-answer prompt stored at KEY_DIR_12, with the cursor at selAsk.
            if (app.selOpt == 1)
            {
                fillRectRGB(0, 0, 960, 640, 0x7f000000, 0, 1);
                if (gameSystem.japan)
                {
                    sel_window_draw(app, 8, 205, this.menu_sel_str_tbl[KEY_DIR_12], this.menu_sel_ans_str_tbl[KEY_DIR_12], 2, app.selAsk, 14, 0);
                }
                else
                {
                    sel_window_draw(app, 8, 205, this.e_menu_sel_str_tbl[KEY_DIR_12], this.e_menu_sel_ans_str_tbl[KEY_DIR_12], 2, app.selAsk, 14, 0);
                }
            }
        }
        else if (app.selGrp == 1)
        {
            window_draw(app, 6, 8, 948, 74, 4, 1, 100);
            window_draw(app, 289, 400, 382, 100, 4, 4, 100);
            __setColor(app, 0xffffff);
            setShadowColor(app, 0);
            if (gameSystem.japan)
            {
                // The initiator is always the shown character: its value is read from
                // scr_hensu[269 + show_chr].
                moji = string.Format("発動者{0}", get_chr_name(app, app.scr_hensu[269 + app.show_chr]));
            }
            else
            {
                moji = string.Format("Initiator {0}", get_chr_name(app, app.scr_hensu[269 + app.show_chr]));
            }
            drawString_sub(app, moji, 188, 179, 8);
            if (gameSystem.japan)
            {
                // A zero slot means no collaborator has been chosen yet, so only the label is
                // drawn. Otherwise the character value is the slot shifted right by KEY_DIR_SC_UP
                // and masked with KEY_DIR_1.
                if (app.skill_gousei[1] != 0)
                {
                    moji = string.Format("協力者{0}", get_chr_name(app, (short)(app.skill_gousei[1] >> KEY_DIR_SC_UP & KEY_DIR_1)));
                }
                else
                {
                    moji = "協力者";
                }
            }
            else
            {
                if (app.skill_gousei[1] != 0)
                {
                    moji = string.Format("Collaborator {0}", get_chr_name(app, (short)(app.skill_gousei[1] >> KEY_DIR_SC_UP & KEY_DIR_1)));
                }
                else
                {
                    moji = "Collaborator";
                }
            }
            drawString_sub(app, moji, 633, 179, 8);
            if (gameSystem.japan)
            {
                drawString_sub(app, "と", 467, 279, 8);
                drawString_sub(app, "を組み合わせて", 480, 350, 9);
                // The Japanese sentence needs a closing fragment after the result; the English
                // layout draws only "creates " in front of it.
                drawString_sub(app, "ができます。", 480, 520, 9);
            }
            else
            {
                drawString_sub(app, " & ", 467, 279, 8);
                drawString_sub(app, "creates ", 480, 350, 9);
            }
            // The result is shown only when both slots are filled. Each index is the low 12 bits
            // minus one, so a slot whose low bits are 5 gives index 4.
            if (app.skill_gousei[0] != 0 && app.skill_gousei[1] != 0)
            {
                i = (short)((app.skill_gousei[0] & 4095) - 1);
                j = (short)((app.skill_gousei[1] & 4095) - 1);
                // The initiator's index alone decides the table. Below KEY_DIR_16 both indices go
                // straight into magic_gousei_tbl; otherwise both are rebased by KEY_DIR_16 into
                // skill_gousei_tbl.
                if (i < KEY_DIR_16)
                {
                    type = this.magic_gousei_tbl[i, j];
                }
                else
                {
                    type = this.skill_gousei_tbl[i - KEY_DIR_16, j - KEY_DIR_16];
                }
                draw_ptn_sub2(app, get_skill_icon(type), 302, 417, 60, 60, 0, 100, 100, 0, 0, 0, 0, 0, 0);
                if (gameSystem.japan)
                {
                    // The same KEY_DIR_16 threshold picks the cost label: MP for the first range,
                    // BP for the rest.
                    if (i < KEY_DIR_16)
                    {
                        drawString_sub(app, "ＭＰ", 569, 425, 8, KEY_DIR_6);
                    }
                    else
                    {
                        drawString_sub(app, "ＢＰ", 569, 425, 8, KEY_DIR_6);
                    }
                }
                else
                {
                    if (i < KEY_DIR_16)
                    {
                        drawString_sub(app, "MP", 569, 425, 8, KEY_DIR_6);
                    }
                    else
                    {
                        drawString_sub(app, "BP", 569, 425, 8, KEY_DIR_6);
                    }
                }
                // The cost is computed for the shown character from column 0 of the resulting
                // skill's skill_data_tbl row.
                draw_kazu_str_sub(app, ace_shouhi_sp_get(app, app.show_chr, this.skill_data_tbl[(int)type][0], (int)type), 1, 645, 425, 1, 8, KEY_DIR_2);
                if (gameSystem.japan)
                {
                    drawString_sub(app, gameSystem.skill_name_tbl[(int)type], 349, 425, 8);
                }
                else
                {
                    drawString_sub(app, gameSystem.e_skill_name_tbl[(int)type], 349, 425, 8);
                }
                // Each skill owns two description lines, at type*2 and type*2+1, drawn KEY_DIR_16
                // apart.
                num = 0;
                while (num < 2)
                {
                    if (gameSystem.japan)
                    {
                        drawString_sub(app, gameSystem.skill_setumei_tbl[(int)type * 2 + num], 480, KEY_DIR_2 + num * KEY_DIR_16, 9);
                    }
                    else
                    {
                        drawString_sub(app, gameSystem.e_skill_setumei_tbl[(int)type * 2 + num], 480, KEY_DIR_2 + num * KEY_DIR_16, 9);
                    }
                    num++;
                }
                // The "A＋B" line uses i and j before any rebasing, so the names come from the full
                // name table. The font is switched for this line and restored to size KEY_DIR_10
                // right after.
                setFont(0, KEY_DIR_4);
                if (gameSystem.japan)
                {
                    moji = string.Format("{0}＋{1}", gameSystem.skill_name_tbl[i], gameSystem.skill_name_tbl[j]);
                }
                else
                {
                    moji = string.Format("{0}＋{1}", gameSystem.e_skill_name_tbl[i], gameSystem.e_skill_name_tbl[j]);
                }
                drawString_sub(app, moji, 480, 466, 9);
                setFont(0, KEY_DIR_10);
            }
            // Three slots: 0 is the initiator box at x 66, 1 is the collaborator box at x 511 (66
            // + 445), and 2 is the confirm button.
            i = 0;
            while (i < 3)
            {
                j = 100;
                y = 66 + i * 445;
                max_flg = 8;
                siz = 0;
                __setColor(app, 0xffffff);
                // The focused slot is highlighted only when sys_save[KEY_DIR_17] is nonzero: bit
                // 0x4000 is ORed into the flags, the size is set to 4 and the text turns yellow.
                if (i == app.selAsk && app.sys_save[KEY_DIR_17] != 0)
                {
                    max_flg = max_flg | 0x4000;
                    siz = 4;
                    __setColor(app, 0xffff00);
                }
                if (i < 2)
                {
                    window_draw(app, 66 + i * 445, 251, 383, 76, 4, 1, 100);
                    if (app.skill_gousei[i] != 0)
                    {
                        // Each box decodes its own slot the same way as the preview above, so an
                        // empty slot leaves the box bare.
                        type = (short)((app.skill_gousei[i] & 4095) - 1);
                        draw_ptn_sub2(app, get_skill_icon(type), y + KEY_DIR_SC_DN, 268, 60, 60, 0, 100, 100, 0, 0, 0, 0, 0, 0);
                        if (gameSystem.japan)
                        {
                            if (type < KEY_DIR_16)
                            {
                                drawString_sub(app, "ＭＰ", y + 291 - 16, 276, 8, KEY_DIR_6);
                            }
                            else
                            {
                                drawString_sub(app, "ＢＰ", y + 291 - 16, 276, 8, KEY_DIR_6);
                            }
                        }
                        else
                        {
                            if (type < KEY_DIR_16)
                            {
                                drawString_sub(app, "MP", y + 291 - 16, 276, 8, KEY_DIR_6);
                            }
                            else
                            {
                                drawString_sub(app, "BP", y + 291 - 16, 276, 8, KEY_DIR_6);
                            }
                        }
                        draw_kazu_str_sub(app, ace_shouhi_sp_get(app, app.show_chr, this.skill_data_tbl[(int)type][0], (int)type), 1, y + 360 - 16 + 8, 276, 1, 8, KEY_DIR_2);
                        if (gameSystem.japan)
                        {
                            drawString_sub(app, gameSystem.skill_name_tbl[(int)type], y + 60 - 8, 276, 8);
                        }
                        else
                        {
                            drawString_sub(app, gameSystem.e_skill_name_tbl[(int)type], y + 60 - 8, 276, 8);
                        }
                    }
                }
                else
                {
                    // The confirm button is drawn greyed, with alpha KEY_DIR_ANA_ALL instead of
                    // 100, until both slots are filled.
                    if (app.skill_gousei[0] == 0 || app.skill_gousei[1] == 0)
                    {
                        j = KEY_DIR_ANA_ALL;
                        __setColor(app, 0x959595);
                    }
                    // -16385 is ~0x4000, so the highlight bit is cleared again while any modal is
                    // open.
                    if (app.selOpt > 0 && (max_flg & 0x4000) != 0)
                    {
                        max_flg = max_flg & -16385;
                    }
                    // The button registers touch key 14 + i only when no modal is open; otherwise
                    // it passes 0.
                    draw_win_cur_area(app, 787, 427, 164, USER_KEY_BUTTON_MAX, max_flg, siz, j, (app.selOpt == 0 ? 14 + i : 0));
                    if (gameSystem.japan)
                    {
                        drawString_sub(app, "決　定", 869, 447, 9);
                    }
                    else
                    {
                        drawString_sub(app, "Confirm", 869, 447, 9);
                    }
                }
                i++;
            }
            // selOpt 1 asks for confirmation using the KEY_DIR_14 strings, with the cursor at
            // selUse. selOpt 2 shows the registration notice.
            if (app.selOpt == 1)
            {
                fillRectRGB(0, 0, 960, 640, 0x7f000000, 0, 1);
                if (gameSystem.japan)
                {
                    sel_window_draw(app, 8, 205, this.menu_sel_str_tbl[KEY_DIR_14], this.menu_sel_ans_str_tbl[KEY_DIR_14], 2, app.selUse, 14, 0);
                }
                else
                {
                    sel_window_draw(app, 8, 205, this.e_menu_sel_str_tbl[KEY_DIR_14], this.e_menu_sel_ans_str_tbl[KEY_DIR_14], 2, app.selUse, 14, 0);
                }
            }
            else if (app.selOpt == 2)
            {
                fillRectRGB(0, 0, 960, 640, 0x7f000000, 0, 1);
                window_draw(app, 8, 205, 944, 230, 8, 5, 100);
                __setColor(app, 0xffffff);
                if (gameSystem.japan)
                {
                    drawString_sub(app, "ユニゾンリストに登録しました。", 480, 307, 9);
                }
                else
                {
                    drawString_sub(app, "Added to unison list.", 480, 307, 9);
                }
                // The prompt arrow cycles through patterns 355 to 359, advancing one pattern every
                // 4 ticks of sysTim.
                draw_ptn(app, 281, 902, 355 + app.sysTim / 4 % 5);
                // While the notice is up, the whole screen becomes touch key 14, so a tap anywhere
                // can dismiss it.
                sys_key_req(14, -this.screen_ofx, -this.screen_ofy, this.screen_width, this.screen_height, 1, 2);
            }
        }
        else
        {
            // Any other selGrp is the skill picker; selAsk 0 picks the initiator and nonzero picks
            // the collaborator.
            window_draw(app, 236, 569, 488, KEY_DIR_29, 4, 1, 100);
            // Only the initiator step shows the icon row: one icon per usable attribute plus one
            // extra. The icons are 95 apart, and the row starts at 448 -
            // use_zoku_max*KEY_DIR_ASTER so it stays centred as the count changes.
            if (app.selAsk == 0)
            {
                i = 0;
                while (i < app.use_zoku_max + 1)
                {
                    j = 100;
                    y = 448 - app.use_zoku_max * KEY_DIR_ASTER;
                    type = 479;
                    // The frame always marks selUse. Its pulse is applied only while focus is on
                    // the row (selEqu 0) and the sys_save flag is set, using the dialog timer when
                    // a dialog is open.
                    if (i == app.selUse)
                    {
                        if (app.selEqu == 0 && app.sys_save[KEY_DIR_17] != 0)
                        {
                            if (app.dialogFlg == 0)
                            {
                                j = icade_col_par_get();
                            }
                            else
                            {
                                j = icade_col_par_get_sub(1, app.diaTim);
                            }
                        }
                        window_draw(app, y + i * 95 - 6, type - 6, 80, 80, SYS_KEY_BUTTON_ON, 11, 100);
                    }
                    if (i < app.use_zoku_max)
                    {
                        siz = app.use_zoku_tbl[i];
                    }
                    else
                    {
                        siz = 3;
                    }
                    draw_ptn_sub2(app, icon_kind_tbl[siz], y + i * 95, type, 100, 100, 0, 100, j, 0, 0, 0, 0, 0, 0);
                    // Icon touch keys are registered only while menu_pos_spd_x is zero.
                    if (app.menu_pos_spd_x == 0)
                    {
                        sys_key_req(14 + i, y + i * 95, type, get_ptn_width(app, icon_kind_tbl[siz]), get_ptn_height(app, icon_kind_tbl[siz]), 1, 2);
                    }
                    i++;
                }
                max_x = 8;
                if (gameSystem.japan)
                {
                    drawString_sub(app, "発動者のスキルを選択してください", 480, 578, 9);
                }
                else
                {
                    drawString_sub(app, "Select an initiator skill.", 480, 578, 9);
                }
            }
            else
            {
                if (gameSystem.japan)
                {
                    drawString_sub(app, "協力者のスキルを選択してください", 480, 578, 9);
                }
                else
                {
                    drawString_sub(app, "Select a collaborator skill.", 480, 578, 9);
                }
            }
            window_draw(app, 6, 8, 948, 74, 4, 1, 100);
            // The description of the entry under itemIdx is drawn only when the list has entries
            // and menu_pos_add_x is zero. Its skill index is the low 12 bits of the entry minus
            // one.
            if (app.selAsk != 0 || app.selEqu != 0)
            {
                if (app.have_item_list_max > 0 && app.menu_pos_add_x == 0)
                {
                    i = 0;
                    while (i < 2)
                    {
                        if (gameSystem.japan)
                        {
                            drawString_sub(app, gameSystem.skill_setumei_tbl[((short)((app.have_item_list[(int)app.itemIdx] & 4095) - 1)) * 2 + i], 480, KEY_DIR_2 + i * KEY_DIR_16, 9);
                        }
                        else
                        {
                            drawString_sub(app, gameSystem.e_skill_setumei_tbl[((short)((app.have_item_list[(int)app.itemIdx] & 4095) - 1)) * 2 + i], 480, KEY_DIR_2 + i * KEY_DIR_16, 9);
                        }
                        i++;
                    }
                }
            }
            // k selects which touch key id item_list_draw2 receives: KEY_DIR_SC_UP for the
            // initiator step, KEY_DIR_SC_DN for the collaborator step.
            k = KEY_DIR_SC_UP;
            if (app.selAsk != 0)
            {
                k = KEY_DIR_SC_DN;
            }
            // The page count rounds up: 17 entries at 8 per page gives (17 + 7) / 8 = 3. During a
            // flick jump, the page comes from menu_flick_jump_idx instead of itemIdxSta.
            if (app.menu_flick_jump_idx >= 0)
            {
                page_window_draw(app, 480, 104, KEY_DIR_14, KEY_DIR_22, (app.have_item_list_max + max_x - 1) / max_x, app.menu_flick_jump_idx / max_x, 0, 960);
            }
            else
            {
                page_window_draw(app, 480, 104, KEY_DIR_14, KEY_DIR_22, (app.have_item_list_max + max_x - 1) / max_x, app.itemIdxSta / max_x, app.menu_pos_add_x, 960);
            }
            // The drag area covers the full screen, offset by the screen origin so it lines up
            // with the display.
            drag_area_set(0, -this.screen_ofx, -this.screen_ofy, this.screen_width, this.screen_height, 0, 0, 0, 0, 0, 0, 0, 0);
            if (gameSystem.japan)
            {
                item_list_draw2(app, 86, 141, 383, 74, 404, 80, app.have_item_list, gameSystem.skill_name_tbl, app.itemIdxSta, max_x, app.have_item_list_max, 2, app.itemIdx, 0, k, 0, KEY_DIR_5);
            }
            else
            {
                item_list_draw2(app, 86, 141, 383, 74, 404, 80, app.have_item_list, gameSystem.e_skill_name_tbl, app.itemIdxSta, max_x, app.have_item_list_max, 2, app.itemIdx, 0, k, 0, KEY_DIR_5);
            }
            // Page arrows appear only when there is more than one page and focus is on the list.
            // They bob 0 to 3 pixels outward, in opposite directions.
            if (app.have_item_list_max > max_x && app.selEqu != 0)
            {
                draw_ptn_sub2(app, 328, 10 - app.sysTim / 4 % 4, 250, 100, 100, 0, 70, 100, 0, 0, 0, 0, 0, 0);
                sys_key_req(KEY_DIR_SC_UP, 10, 245, KEY_DIR_ANA_ALL, KEY_DIR_ANA_ALL, 1, 2);
                draw_ptn_sub2(app, 329, 900 + app.sysTim / 4 % 4, 250, 100, 100, 0, 70, 100, 0, 0, 0, 0, 0, 0);
                sys_key_req(KEY_DIR_SC_DN, 895, 245, KEY_DIR_ANA_ALL, KEY_DIR_ANA_ALL, 1, 2);
            }
        }
    }


    /// <summary>
    /// Cancel handler. With no modal open it undoes one step of the flow; with a modal open it only
    /// closes the modal, and closing it from the preview also returns to the skill screen.
    /// </summary>
    private void menu_brave_ret(GameLib app)
    {
        int j, i, no, page;
        // Boundaries of the index ranges per character value: skills for value c are scanned from
        // zero_tbl[c] up to, but not including, zero_tbl[c + 1]. This requires c to be at most 3.
        int[] zero_tbl = new int[] { KEY_DIR_16, KEY_DIR_27, KEY_DIR_ANA_ALL3, 63, 74 };
        if (app.selOpt == 0)
        {
            // Leaving from the skill screen resets the selection fields, re-arms the main menu
            // cursor and closes this menu with kill_menu.
            if (app.selGrp == 0)
            {
                app.selSys = 0;
                app.selPos = 0;
                app.selUse = 0;
                app.show_chr_sel = 0;
                sel_ctrl_sub_init(app, 2, app.selMnu, KEY_DIR_SC_UP, 4, 1);
                app.sub_cock_draw_cancel_flg = 0;
                // Both languages set the same title.
                if (japan)
                {
                    app.menu_title = "MENU";
                }
                else
                {
                    app.menu_title = "MENU";
                }
                kill_menu();
            }
            else
            {
                // Every step back moves focus to the list and empties it, so that the branches
                // below can refill it from index 0.
                app.selEqu = 1;
                app.itemIdx = 0;
                app.itemIdxSta = 0;
                app.have_item_list_max = 0;
                if (app.selGrp == 2)
                {
                    // Backing out of the initiator picker returns to the skill screen; its list is
                    // refilled at the end of this method.
                    if (app.selAsk == 0)
                    {
                        app.selGrp = 0;
                    }
                    else
                    {
                        // Backing out of the collaborator picker returns to the initiator picker,
                        // with the cursor on the skill already chosen. page matches the 8 entries
                        // per page drawn while the icon row is visible: itemIdx 11 gives
                        // itemIdxSta 8.
                        page = 8;
                        i = (short)((app.skill_gousei[0] & 4095) - 1);
                        if (i < KEY_DIR_16)
                        {
                            // The initiator's icon is found by matching skill_zoku_get against
                            // use_zoku_tbl. If no icon matches, selUse stays 0.
                            if (chr_zoku_chk(app, app.scr_hensu[269 + app.show_chr], i) != 0)
                            {
                                app.selUse = 0;
                                no = skill_zoku_get(i);
                                j = 0;
                                while (j < app.use_zoku_max)
                                {
                                    if (app.use_zoku_tbl[j] == no)
                                    {
                                        app.selUse = j;
                                        break;
                                    }
                                    j++;
                                }
                                // The new list is filled for the single attribute bit 1 <<
                                // use_zoku_tbl[selUse].
                                use_skill_list_set(app, 1 << app.use_zoku_tbl[app.selUse], app.scr_hensu[269 + app.show_chr], 1);
                                j = 0;
                                while (j < app.have_item_list_max)
                                {
                                    // The comparison with i runs before the entry is repacked,
                                    // while the entry is still a plain index.
                                    if (app.have_item_list[(int)j] == i)
                                    {
                                        app.itemIdx = j;
                                        app.itemIdxSta = app.itemIdx / page * page;
                                    }
                                    // Repacks each entry into the slot format: the character value
                                    // masked by KEY_DIR_1, shifted left by KEY_DIR_SC_UP, ORed
                                    // with the index plus one.
                                    app.have_item_list[(int)j] = unchecked((short)((app.scr_hensu[269 + app.show_chr] & KEY_DIR_1) << KEY_DIR_SC_UP | (app.have_item_list[(int)j] & 4095) + 1));
                                    j++;
                                }
                            }
                            else
                            {
                                app.selUse = 0;
                                use_skill_list_set(app, 1 << app.use_zoku_tbl[app.selUse], app.scr_hensu[269 + app.show_chr], 1);
                                j = 0;
                                while (j < app.have_item_list_max)
                                {
                                    app.have_item_list[(int)j] = unchecked((short)((app.scr_hensu[269 + app.show_chr] & KEY_DIR_1) << KEY_DIR_SC_UP | (app.have_item_list[(int)j] & 4095) + 1));
                                    j++;
                                }
                            }
                            sel_ctrl_init(app, 1, app.selUse, app.use_zoku_max + 1);
                        }
                        else
                        {
                            // Skills at KEY_DIR_16 and above are listed by scanning the
                            // character's range in zero_tbl and keeping each j whose bit j + 1 is
                            // set in scr_hensu. The extra last icon is then selected.
                            j = zero_tbl[app.scr_hensu[269 + app.show_chr]];
                            while (j < zero_tbl[app.scr_hensu[269 + app.show_chr] + 1])
                            {
                                if (sint_bit_get(app, app.scr_hensu, 602 + app.scr_hensu[269 + app.show_chr] * KEY_DIR_1, KEY_DIR_1, j + 1) != 0)
                                {
                                    app.have_item_list[(int)(app.have_item_list_max++)] = unchecked((short)((app.scr_hensu[269 + app.show_chr] & KEY_DIR_1) << KEY_DIR_SC_UP | (j & 4095) + 1));
                                    if ((short)((app.skill_gousei[0] & 4095) - 1) == j)
                                    {
                                        app.itemIdx = app.have_item_list_max - 1;
                                        app.itemIdxSta = app.itemIdx / page * page;
                                    }
                                }
                                j++;
                            }
                            app.selUse = app.use_zoku_max;
                            sel_ctrl_init(app, 1, app.selUse, app.use_zoku_max + 1);
                        }
                        // Clears the initiator so the picker starts empty again.
                        app.skill_gousei[0] = 0;
                        app.selAsk = 0;
                    }
                }
                else
                {
                    // Backing out of the preview reopens the collaborator picker. It lists every
                    // other party member's learned skills for which the table has an entry other
                    // than -1 alongside the initiator's skill.
                    i = (short)((app.skill_gousei[0] & 4095) - 1);
                    if (i < KEY_DIR_16)
                    {
                        j = 0;
                        while (j < app.player_max)
                        {
                            if (j != app.show_chr)
                            {
                                no = 0;
                                while (no < this.magic_gousei_tbl.GetLength(1))
                                {
                                    if (this.magic_gousei_tbl[i, no] != -1 && sint_bit_get(app, app.scr_hensu, 602 + app.scr_hensu[269 + j] * KEY_DIR_1, KEY_DIR_1, no + 1) != 0)
                                    {
                                        app.have_item_list[(int)(app.have_item_list_max++)] = unchecked((short)((app.scr_hensu[269 + j] & KEY_DIR_1) << KEY_DIR_SC_UP | (no & 4095) + 1));
                                        // The cursor lands on the entry that matches the previous
                                        // collaborator's character and index. If none matches, it
                                        // stays at 0.
                                        if ((short)(app.skill_gousei[1] >> KEY_DIR_SC_UP & KEY_DIR_1) == app.scr_hensu[269 + j] && (short)((app.skill_gousei[1] & 4095) - 1) == no)
                                        {
                                            app.itemIdx = app.have_item_list_max - 1;
                                        }
                                    }
                                    no++;
                                }
                            }
                            j++;
                        }
                    }
                    else
                    {
                        // For the second table, column no corresponds to skill index KEY_DIR_16 +
                        // no. That value is used both for the learned-bit test and for the stored
                        // entry.
                        i = i - KEY_DIR_16;
                        j = 0;
                        while (j < app.player_max)
                        {
                            if (j != app.show_chr)
                            {
                                no = 0;
                                while (no < this.skill_gousei_tbl.GetLength(1))
                                {
                                    if (this.skill_gousei_tbl[i, no] != -1 && sint_bit_get(app, app.scr_hensu, 602 + app.scr_hensu[269 + j] * KEY_DIR_1, KEY_DIR_1, KEY_DIR_16 + no + 1) != 0)
                                    {
                                        app.have_item_list[(int)(app.have_item_list_max++)] = unchecked((short)((app.scr_hensu[269 + j] & KEY_DIR_1) << KEY_DIR_SC_UP | (KEY_DIR_16 + no & 4095) + 1));
                                        if ((short)(app.skill_gousei[1] >> KEY_DIR_SC_UP & KEY_DIR_1) == app.scr_hensu[269 + j] && (short)((app.skill_gousei[1] & 4095) - 1) == KEY_DIR_16 + no)
                                        {
                                            app.itemIdx = app.have_item_list_max - 1;
                                        }
                                    }
                                    no++;
                                }
                            }
                            j++;
                        }
                    }
                    // The collaborator slot is emptied before the picker reopens, so the preview
                    // cannot show a stale result.
                    app.skill_gousei[1] = 0;
                    app.selAsk = 1;
                    app.selGrp = 2;
                }
                // Reached only after backing out of the initiator picker. The skill screen's list
                // is rebuilt in mode 7 with the cursor restored from menu_csr.
                if (app.selGrp == 0)
                {
                    app.sub_cock_draw_cancel_flg = 0;
                    app.itemIdx = app.menu_csr;
                    app.itemIdxSta = 0;
                    app.have_item_list_max = 0;
                    use_skill_list_set(app, 0, app.scr_hensu[269 + app.show_chr], 7);
                }
            }
        }
        else
        {
            // Cancelling the preview's modal also leaves the preview, with the same rebuild as
            // above.
            if (app.selGrp == 1)
            {
                app.sub_cock_draw_cancel_flg = 0;
                app.itemIdx = app.menu_csr;
                app.itemIdxSta = 0;
                app.have_item_list_max = 0;
                use_skill_list_set(app, 0, app.scr_hensu[269 + app.show_chr], 7);
                app.selGrp = 0;
            }
            app.selOpt = 0;
        }
    }

    /// <summary>
    /// Returns 3 plus the count of item 340 held, capped at 6: holding 2 gives 5, holding 5 gives
    /// 6.
    /// </summary>
    private int get_now_brave_max(GameLib app)
    {
        int ret = 3;
        ret = ret + get_have_item_num(app, 340, 0);
        if (ret > 6)
        {
            ret = 6;
        }
        return ret;
    }

    /// <summary>
    /// Builds one list slot per entry of the language's ordering table, so slot positions match
    /// that table and the header-jump table used by menu_zukan_ctrl.
    /// </summary>
    private void menu_zukan_init(GameLib app)
    {
        int j;
        app.itemIdx = 0;
        app.itemIdxSta = 0;
        app.have_item_list_max = 0;
        app.genCnt = 0;
        app.selAsk = 0;
        app.selGrp = 0;
        int i = 0;
        while (i < 6)
        {
            // Clears all six monster group slots to -1 before anything is loaded.
            app.now_monster_group_tbl[i] = -1;
            i++;
        }
        if (gameSystem.japan)
        {
            j = this.mon_zukan_narabi_tbl.Length;
        }
        else
        {
            j = this.e_mon_zukan_narabi_tbl.Length;
        }
        i = 0;
        while (i < j)
        {
            int no;
            if (gameSystem.japan)
            {
                no = (int)this.mon_zukan_narabi_tbl[i];
            }
            else
            {
                no = (int)this.e_mon_zukan_narabi_tbl[i];
            }
            // Every slot defaults to -1 with marker 0, so unseen monsters remain as gaps instead
            // of being dropped.
            app.have_item_list[(int)app.have_item_list_max] = -1;
            app.shop_price_list[(int)app.have_item_list_max] = 0;
            // Values below -1 are kept as they are. Short-circuiting also keeps such values from
            // reaching byte_bit_get as a bit index. A monster is shown when its bit no*2 in
            // scr_flg is set.
            if (no < -1 || byte_bit_get(app, app.scr_flg, 1331, 100, no << 1) != 0)
            {
                app.have_item_list[(int)app.have_item_list_max] = (short)no;
                if (no > -1)
                {
                    if (gameSystem.japan)
                    {
                        app.menu_one_page_data[(int)app.have_item_list_max] = gameSystem.monster_name_tbl[no];
                    }
                    else
                    {
                        app.menu_one_page_data[(int)app.have_item_list_max] = gameSystem.e_monster_name_tbl[no];
                    }
                    // A marker of 1 in shop_price_list means bit no*2 + 1 is still clear.
                    // menu_zukan_ctrl sets that bit when the entry is first selected.
                    if (byte_bit_get(app, app.scr_flg, 1331, 100, (no << 1) + 1) == 0)
                    {
                        app.shop_price_list[(int)app.have_item_list_max] = 1;
                    }
                }
            }
            app.have_item_list_max++;
            i++;
        }
        // The drum list receives both the ids and the names that were just built, and its count
        // must match have_item_list_max.
        dram_roll_init(0, 1, 300, 262, app.have_item_list, app.menu_one_page_data, null, 300, 60, app.have_item_list_max, 5, -2, 2);
        app.sub_cock_draw_cancel_flg = 1;
        i = 0;
        // Row 0 of zukan_cam_tbl supplies the position in columns 0-2, the Euler rotation in
        // columns 3-5 and the field of view in column 6.
        _cam = new Vector3(this.zukan_cam_tbl[i, 0], this.zukan_cam_tbl[i, 1], this.zukan_cam_tbl[i, 2]);
        _rot = Quaternion.Euler(this.zukan_cam_tbl[i, 3], this.zukan_cam_tbl[i, 4], this.zukan_cam_tbl[i, 5]);
        field_of_view = this.zukan_cam_tbl[i, 6];
        sel_ctrl_init(app, 0, app.selAsk, 2);
        // From here on, the menu system calls these three methods for this screen.
        add_menu(new Delegate(menu_zukan_ctrl), new Delegate(menu_zukan_draw), new Delegate(menu_zukan_ret));
    }

    /// <summary>
    /// Called once per frame. While an effect is running (efe_draw_flg nonzero) it only advances
    /// the effect, and it clears the flag once bit 0x80 is set.
    /// </summary>
    private void menu_zukan_ctrl(GameLib app)
    {
        int i, j;
        int flg = 0;
        int flg2 = 0;
        if (app.efe_draw_flg == 0)
        {
            // A press on one of the two direct buttons (trigger bits 49152) counts only when no
            // held bit of 1225 is set. It selects that button and marks it as activated.
            if ((app.joyCnt & 1225L) == 0 && (app.joyTrg & 49152L) != 0)
            {
                app.selAsk = get_sc_key_idx(app.joyTrg & 49152L);
                sel_ctrl_init(app, 0, app.selAsk, 2);
                flg = 1;
            }
            // The list receives the held keys only while focus is on it (selGrp 0), so it does not
            // scroll while the buttons have focus.
            long cnt = app.joyCnt;
            if (app.selGrp != 0)
            {
                cnt = 0;
            }
            if ((app.joyTrg & gameSystem._KEY_DIR_SELECT) != 0)
            {
                flg2 = 1;
            }
            // The list's returned index is ignored while the drag button is active.
            j = dram_item_list_ctrl(app, 0, cnt);
            if (drag_button_stat_chk(0) == 0)
            {
                // On a cursor move the current model is deleted. A real monster starts a 5-frame
                // countdown before its model loads, and a -1 gap loads nothing.
                if (j != app.itemIdx)
                {
                    app.itemIdx = j;
                    zukan_mon_img_del(app, 0);
                    if (app.have_item_list[(int)app.itemIdx] > -1)
                    {
                        app.now_monster_group_tbl[0] = app.have_item_list[(int)app.itemIdx];
                        monster_set(app, -1);

                        app.genCnt = 5;
                        // Sets the second flag bit on first view, which clears the marker that
                        // menu_zukan_init derives from it.
                        if (byte_bit_get(app, app.scr_flg, 1331, 100, (app.have_item_list[(int)app.itemIdx] << 1) + 1) == 0)
                        {
                            byte_bit_set(app, app.scr_flg, 1331, 100, (app.have_item_list[(int)app.itemIdx] << 1) + 1, 1);
                        }
                    }
                    else
                    {
                        app.genCnt = 0;
                    }
                }
                else if (flg != 0 || (app.selGrp != 0 && flg2 != 0 && (app.joyTrg & gameSystem._KEY_DIR_SELECT) != 0))
                {
                    // The first button opens the map view only for a seen monster whose
                    // monster_dat_tbl[0][5] is not -1.
                    if (app.selAsk == 0)
                    {
                        if (app.have_item_list[(int)app.itemIdx] > -1 && byte_bit_get(app, app.scr_flg, 1331, 100, app.have_item_list[(int)app.itemIdx] << 1) != 0 && app.monster_dat_tbl[0][5] != -1)
                        {
                            snd_req_sub(app, KEY_DIR_8, 1);
                            app.zukan_jump_flg = 1;
                            app.genFlg = 0;
                            menu_zukan_map_init(app);
                        }
                    }
                    else
                    {
                        // The second button jumps to the first header index greater than itemIdx,
                        // wrapping to header 0 after the last one. With headers {0, 12, 30},
                        // itemIdx 12 jumps to 30 and itemIdx 35 wraps to 0.
                        snd_req_sub(app, KEY_DIR_8, 1);
                        zukan_mon_img_del(app, 0);
                        if (gameSystem.japan)
                        {
                            j = mon_zukan_atama_tbl.Length;
                        }
                        else
                        {
                            j = this.e_mon_zukan_atama_tbl.Length;
                        }
                        i = 0;
                        while (i < j)
                        {
                            if (gameSystem.japan)
                            {
                                if (app.itemIdx < this.mon_zukan_atama_tbl[i])
                                {
                                    break;
                                }
                            }
                            else
                            {
                                if (app.itemIdx < this.e_mon_zukan_atama_tbl[i])
                                {
                                    break;
                                }
                            }
                            i++;
                        }
                        if (i == j)
                        {
                            i = 0;
                        }
                        if (gameSystem.japan)
                        {
                            app.itemIdx = this.mon_zukan_atama_tbl[i];
                        }
                        else
                        {
                            app.itemIdx = this.e_mon_zukan_atama_tbl[i];
                        }
                        // The top of the view is set two rows above the header, wrapping below
                        // zero by adding the list length: a header at 1 gives max - 1.
                        app.itemIdxSta = app.itemIdx - 2;
                        if (app.itemIdxSta < 0)
                        {
                            app.itemIdxSta = app.itemIdxSta + app.have_item_list_max;
                        }
                        drag_button_idx_chk(0, app.itemIdxSta);
                        app.not_flip_cnt = 1;
                    }
                }
                else if (app.selGrp == 0 && (app.joyTrg & gameSystem.USER_KEY_BUTTON_MAX) != 0)
                {
                    app.selGrp = 1;
                    app.selAsk = 0;
                    snd_req_sub(app, KEY_DIR_7, 1);
                    sel_ctrl_init(app, 0, app.selAsk, 2);
                }
                else if (app.selGrp == 1 && (app.joyTrg & 128L) != 0)
                {
                    app.selGrp = 0;
                    snd_req_sub(app, KEY_DIR_7, 1);
                }
                else if (app.selGrp != 0)
                {
                    app.selAsk = sel_ctrl(app);
                }
            }
            // The model loads only when the countdown reaches exactly zero, so moving quickly
            // through the list never loads skipped entries.
            if (app.genCnt != 0)
            {
                app.genCnt--;
                if (app.genCnt == 0)
                {
                    // Group 3 is loaded at scale 100, then object 8 is moved and turned 180
                    // degrees about z. Groups KEY_DIR_SC_DN and KEY_DIR_6 get a negative x scale,
                    // which mirrors them.
                    if (app.now_monster_group_tbl[0] == 3)
                    {
                        zukan_mon_img_get(app, app.monster_dat_tbl[0][0], 0, 100f, 100f, 100f);
                        M_postTranslate2(8, 318f, 460f, 100f);
                        M_postRotate(8, 0f, 0f, 180f);
                    }
                    else if (app.now_monster_group_tbl[0] == KEY_DIR_SC_DN || app.now_monster_group_tbl[0] == KEY_DIR_6)
                    {
                        zukan_mon_img_get(app, app.monster_dat_tbl[0][0], 0, -1.5f, 1.5f, 1.5f);
                    }
                    else
                    {
                        zukan_mon_img_get(app, app.monster_dat_tbl[0][0], 0, 1.5f, 1.5f, 1.5f);
                    }
                    // The camera's x and y come from the zukan_mon_cam_tbl row selected by the low
                    // 8 bits of the monster's first data value.
                    this._cam.x = this.zukan_mon_cam_tbl[(int)((app.monster_dat_tbl[0][0] < 0 ? -1 : app.monster_dat_tbl[0][0] & 0xFF)), 0];
                    this._cam.y = this.zukan_mon_cam_tbl[(int)((app.monster_dat_tbl[0][0] < 0 ? -1 : app.monster_dat_tbl[0][0] & 0xFF)), 1];
                    // When bit 0x4000 of data column KEY_DIR_7 is set, or the group is in 340-345,
                    // animation 2 is played with animation 0 set to follow when it ends.
                    if (((int)(app.monster_dat_tbl[0][KEY_DIR_7] & 0x4000) != 0) || (app.now_monster_group_tbl[0] >= 340 && app.now_monster_group_tbl[0] < 346))
                    {
                        btl_obj_animation_req(8, this.emy_anime_name_tbl[2], 0f, 0);
                        obj_ani_end_set(app, 8, this.emy_anime_name_tbl[0]);
                    }
                }
            }
        }
        else
        {
            disp_efe_ctrl(app);
            if ((app.efe_draw_flg & 0x80) != 0)
            {
                app.efe_draw_flg = 0;
            }
        }
    }

}
