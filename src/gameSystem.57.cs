/*
 * Runs one frame of input for a character's skill-combining menu, switching on app.selGrp: 0 picks
 * one of the shown character's slots or switches character, 1 offers the choices pick first
 * ingredient, pick second ingredient and combine, and any other value browses a paged candidate
 * list. All state lives on the GameLib instance, so each call continues where the previous frame
 * left off, and a state change means setting selGrp and rebuilding have_item_list before
 * returning. List entries and slots share one encoding: the owner character masked by KEY_DIR_1
 * and shifted left by KEY_DIR_SC_UP, OR'd with index+1, so zero marks empty. Combining looks up
 * magic_gousei_tbl or skill_gousei_tbl and writes the result to scr_hensu at 3050 + l*6 + slot and
 * the ingredient pair at 3074 + l*6 + slot.
 */
using UnityEngine;

public partial class gameSystem
{
    /// <summary>
    /// Reads app.joyTrg as newly triggered bits and app.joyCnt as held bits, and returns after
    /// handling exactly one selGrp state, so any state change made here takes effect on the next
    /// call.
    /// </summary>
    private void menu_brave_ctrl(GameLib app)
    {
        int i, j, k;
        int decideFlg = 0;
        // l is the shown character's id, read once on entry; code that changes show_chr later in
        // this call reads scr_hensu[269 + show_chr] directly because l is then stale.
        int l = app.scr_hensu[269 + app.show_chr];
        // n keeps show_chr as it was on entry, so a change made by touch or by stepping can be
        // detected further down.
        int n = app.show_chr;
        int zokuTouchFlg = 0;
        int flickRes = 0;
        int other_effect_no, res_data_no, skill_data_no;
        // Entries per page in the candidate browser; it drops to 8 while the first ingredient is
        // being chosen.
        int itemNumPage = 10;
        // Start indices of consecutive ranges in the per-character bit field; the extra tab lists
        // indices from arr[l] up to but not including arr[l+1], so l=1 covers 41 to 51. With five
        // entries, only l from 0 to 3 has a range.
        int[] arr = new int[] {30, 41, 52, 63, 74};
        
        if (app.selGrp == 0) {
            if (app.selOpt == 0) {
                // Touch keys are handled only while none of the bits in mask 1225 are held in
                // joyCnt; the same gate recurs in every state.
                if ((app.joyCnt & 1225) == 0) {
                    if ((app.joyTrg & 133693440) != 0) {
                        // Touch keys map to slots from key index 5 upward, offset by the page
                        // start; key index 7 with itemIdxSta 0 selects slot 2. Touching the
                        // already selected slot counts as a decision.
                        i = get_sc_key_idx(app.joyTrg & 133693440) - 5 + app.itemIdxSta;
                        if (app.itemIdx != i) {
                            snd_req_sub(app, KEY_DIR_7, 1);
                            app.itemIdx = i;
                        } else {
                            decideFlg = 1;
                        }
                        app.selOptSta = 0;
                        app.selSys = 1;
                    } else if ((app.joyTrg & 4160749568L) != 0) {
                        // show_chr is changed directly here; setting selOptSta to 1 routes this
                        // frame through the character-change block below, which resets the list,
                        // and decideFlg 2 tells that block to hand focus back to the list
                        // afterwards.
                        app.show_chr = (sbyte)(get_sc_key_idx(app.joyTrg & 4160749568L) - KEY_DIR_SC_DN);
                        if (n != app.show_chr) {
                            decideFlg = 2;
                            app.selOptSta = 1;
                            app.selSys = 0;
                        }
                    }
                }
                // selOptSta 0 means focus is on the slot list, otherwise on the character
                // selector; selSys is kept in step at every switch, 1 for the list and 0 for the
                // selector.
                if (app.selOptSta == 0) {
                    if ((app.joyTrg & _KEY_DIR_SELECT) != 0 || decideFlg != 0) {
                        snd_req_sub(app, KEY_DIR_8, 1);
                        // A filled slot opens a two-answer prompt (selOpt 1) before it is
                        // reworked; an empty slot goes straight to the combine screen.
                        if (app.have_item_list[app.itemIdx] != 0) { //haveitemlist
                            app.selOpt = 1;
                            app.selAsk = 0;
                            sel_ctrl_init(app, 1, app.selAsk, 2);
                        } else { //havenotitemlist
                            app.selGrp = 1;
                            app.selAsk = 0;
                        }
                    } else {
                        i = app.itemIdx;
                        item_csr_ctrl3(app, 4, app.have_item_list_max, 2);
                        // If the cursor did not move and a bit of mask 9 was triggered, the press
                        // ran past the list edge and focus moves to the character selector.
                        if (i == app.itemIdx && (app.joyTrg & 9) != 0) {
                            snd_req_sub(app, KEY_DIR_7, 1);
                            app.selOptSta = 1;
                            app.selSys = 0;
                        }
                    }
                } else {
                    // Bits 128 and 64 step show_chr down and up with wrap-around; with player_max
                    // 3, stepping down from 0 gives -1 and then 2.
                    if ((app.joyTrg & 128) != 0) {
                        app.show_chr--;
                        if (app.show_chr < 0) {
                            app.show_chr += app.player_max;
                        }
                    } else if ((app.joyTrg & 64) != 0) {
                        app.show_chr++;
                        if (app.show_chr >= app.player_max) {
                            app.show_chr = 0;
                        }
                    }
                    // Any character change resets the whole menu state and rebuilds the slot list
                    // for the new character, using the fresh id from scr_hensu because l still
                    // holds the old one.
                    if (n != app.show_chr) {
                        snd_req_sub(app, KEY_DIR_7, 1);
                        app.selGrp = 0;
                        app.selOpt = 0;
                        app.selPos = 1;
                        app.selSys = 0;
                        app.selUse = 0;
                        app.itemIdx = 0;
                        app.itemIdxSta = 0;
                        app.have_item_list_max = 0;
                        use_skill_list_set(app, 0, app.scr_hensu[269 + app.show_chr], 7);
                        app.menu_pos_add_x = 0;
                        app.menu_pos_spd_x = 0;
                        app.menu_flick_jump_idx = -1;
                        app.menu_flick_jump_csr = -1;
                        page_window_touch_init(app);
                        if (decideFlg == 2) {
                            app.selOptSta = 0;
                            app.selSys = 1;
                        }
                    } else {
                        // Returning to the list with bit 1 lands on index 4 and steps back two at
                        // a time until it is below have_item_list_max, keeping the same parity;
                        // with 3 entries it lands on 2. Bit 8 lands on index 0 instead.
                        if ((app.joyTrg & 1) != 0) {
                            snd_req_sub(app, KEY_DIR_7, 1);
                            app.selOptSta = 0;
                            app.selSys = 1;
                            app.itemIdx = 4;
                            while (app.itemIdx >= app.have_item_list_max) {
                                app.itemIdx -= 2;
                            }
                        } else if ((app.joyTrg & 8) != 0) {
                            snd_req_sub(app, KEY_DIR_7, 1);
                            app.selOptSta = 0;
                            app.itemIdx = 0;
                            app.selSys = 1;
                        }
                    }
                }
            } else {
                // In the prompt, keys in mask 49152 pick answer 0 or 1 directly and decide at
                // once.
                if ((app.joyCnt & 1225) == 0 && (app.joyTrg & 49152) != 0) {
                    app.selAsk = get_sc_key_idx(app.joyTrg & 49152);
                    decideFlg = 1;
                }
                if ((app.joyTrg & _KEY_DIR_SELECT) != 0 || decideFlg != 0) {
                    snd_req_sub(app, KEY_DIR_8, 1);
                    // Answer 0 closes the prompt; any other answer empties the slot by writing
                    // zero at 3050 + l*6 + itemIdx, rebuilds the list and opens the combine
                    // screen.
                    if (app.selAsk == 0) {
                        app.selOpt = 0;
                    } else {
                        app.selGrp = 1;
                        app.selAsk = 0;
                        app.scr_hensu[3050 + l*6 + app.itemIdx] = 0;
                        app.itemIdxSta = 0;
                        app.have_item_list_max = 0;
                        use_skill_list_set(app, 0, l, 7);
                    }
                } else {
                    app.selAsk = sel_ctrl(app);
                }
            }
            // Entering the combine screen saves the slot index in menu_csr, because itemIdx is
            // reused for the candidate list and the later combine write and the return to the slot
            // list both read menu_csr.
            if (app.selGrp != 0) {
                app.sub_cock_draw_cancel_flg = 1;
                app.selOpt = 0;
                app.menu_csr = app.itemIdx;
                // An empty slot has nothing to edit, so both ingredients are cleared and the
                // browser opens at once for the first ingredient, starting on the character's
                // first element tab (use_zoku_tbl[0]).
                if (app.have_item_list[app.itemIdx] == 0) {
                    app.skill_gousei[0] = 0;
                    app.skill_gousei[1] = 0;
                    app.selGrp = 2;
                    app.selUse = 0;
                    app.selEqu = 1;
                    app.itemIdx = 0;
                    app.itemIdxSta = 0;
                    app.have_item_list_max = 0;
                    use_zoku_set(app, l, 0);
                    use_skill_list_set(app, 1 << app.use_zoku_tbl[0], l, 1);
                    for (i = 0; i < app.have_item_list_max; i++) {
                        // Each entry is re-encoded from its low 12 bits as owner tag l in the
                        // upper bits OR index+1, keeping zero free as the empty marker.
                        app.have_item_list[i] = (short)((l & KEY_DIR_1) << KEY_DIR_SC_UP
                            | (app.have_item_list[i] & 4095) + 1);
                    }
                    // With no candidates, selEqu 0 keeps focus on the element tabs rather than on
                    // an empty list.
                    if (app.have_item_list_max == 0) {
                        app.selEqu = 0;
                    }
                    sel_ctrl_init(app, 1, app.selUse, app.use_zoku_max + 1);
                } else {
                    // For a filled slot the ingredients are restored from the pair at 3074 + l*6 +
                    // slot, high byte first ingredient, low byte second; a stored 788 gives
                    // indices 3 and 20, kept as 4 and 21 after the +1 encoding.
                    use_zoku_set(app, l, 0);
                    app.skill_gousei[0] = (short)((l & KEY_DIR_1) << KEY_DIR_SC_UP
                            | (app.scr_hensu[3074 + l*6 + app.itemIdx] >> 8 & 255 & 4095) + 1);
                    // The second ingredient's owner is taken from the upper bits of the slot value
                    // itself, while the first ingredient is tagged with l.
                    other_effect_no = app.scr_hensu[3050 + l*6 + app.itemIdx] >> KEY_DIR_SC_UP & KEY_DIR_1;
                    app.skill_gousei[1] = (short)((other_effect_no & KEY_DIR_1) << KEY_DIR_SC_UP
                            | (app.scr_hensu[3074 + l*6 + app.itemIdx] & 255 & 4095) + 1);
                    // selAsk 2 puts the cursor on the combine choice of state 1.
                    app.selAsk = 2;
                }
            }
            return;
        }
        
        // State 1 offers choice 0 (pick first ingredient), 1 (pick second) and 2 (combine).
        if (app.selGrp == 1) {
            if (app.selOpt == 0) {
                if ((app.joyCnt & 1225) == 0 && (app.joyTrg & 114688) != 0) {
                    app.selAsk = get_sc_key_idx(app.joyTrg & 114688);
                    // A touched choice decides at once only when usable: choice 1 needs a first
                    // ingredient and choice 2 a second one; otherwise the touch only moves the
                    // cursor.
                    if (app.selAsk == 0 || (app.selAsk == 1 && app.skill_gousei[0] != 0)
                        || (app.selAsk == 2 && app.skill_gousei[1] != 0)) {
                        decideFlg = 1;
                    }
                }
                if ((app.joyTrg & _KEY_DIR_SELECT) != 0 || decideFlg != 0) {
                    if (app.selAsk == 2) {
                        if (app.skill_gousei[1] != 0) {
                            snd_req_sub(app, KEY_DIR_8, 1);
                            app.selOpt = 2;
                            // Both ingredient indices are decoded; a first index below KEY_DIR_16
                            // indexes magic_gousei_tbl directly, otherwise both are shifted down
                            // by KEY_DIR_16 and index skill_gousei_tbl.
                            other_effect_no = app.skill_gousei[1] >> KEY_DIR_SC_UP & KEY_DIR_1;
                            res_data_no = (app.skill_gousei[0] & 4095) - 1;
                            skill_data_no = (app.skill_gousei[1] & 4095) - 1;
                            if (res_data_no < KEY_DIR_16) {
                                res_data_no = magic_gousei_tbl[res_data_no, skill_data_no];
                            } else {
                                res_data_no -= KEY_DIR_16;
                                skill_data_no -= KEY_DIR_16;
                                res_data_no = skill_gousei_tbl[res_data_no, skill_data_no];
                            }
                            // The slot gets the second ingredient's owner tag and the result
                            // index+1; the ingredient pair goes to the parallel row as first<<8 |
                            // second, each cut to 8 bits, which the slot-editing path reads back.
                            app.scr_hensu[3050 + l*6 + app.menu_csr] = (short)((other_effect_no & KEY_DIR_1) << KEY_DIR_SC_UP
                                | (res_data_no & 4095) + 1);
                            res_data_no = (app.skill_gousei[0] & 4095) - 1;
                            skill_data_no = (app.skill_gousei[1] & 4095) - 1;
                            app.scr_hensu[3074 + l*6 + app.menu_csr] = (short)((res_data_no & 255) << 8
                                | skill_data_no & 255);
                        }
                    } else if (app.selAsk == 0 || app.skill_gousei[0] != 0) {
                        snd_req_sub(app, KEY_DIR_8, 1);
                        app.selGrp = 2;
                        app.selUse = 0;
                        app.selEqu = 1;
                        app.itemIdx = 0;
                        app.itemIdxSta = 0;
                        app.have_item_list_max = 0;

                        if (app.selAsk == 0) {
                            use_zoku_set(app, l, 0);
                            use_skill_list_set(app, 1 << app.use_zoku_tbl[0], l, 1);
                            for (i = 0; i < app.have_item_list_max; i++) {
                                app.have_item_list[i] = (short)((l & KEY_DIR_1) << KEY_DIR_SC_UP
                                    | (app.have_item_list[i] & 4095) + 1);
                            }
                            if (app.have_item_list_max == 0) {
                                app.selEqu = 0;
                            }
                            sel_ctrl_init(app, 1, app.selUse, app.use_zoku_max + 1);
                        } else {
                            // Second-ingredient candidates come from every party member except the
                            // shown one: column j is offered when the first ingredient's table row
                            // holds a value other than -1 there and that member's bit field at 602
                            // + id*15 has bit j+1 set. Each entry is tagged with that member's id;
                            // for skill rows the bit tested and the index stored are offset by
                            // KEY_DIR_16.
                            res_data_no = (app.skill_gousei[0] & 4095) - 1;
                            if (res_data_no < KEY_DIR_16) {
                                for (i = 0; i < app.player_max; i++) {
                                    if (i != app.show_chr) {
                                        for (j = 0; j < magic_gousei_tbl.GetLength(1); j++) {
                                            if (magic_gousei_tbl[res_data_no, j] != -1
                                                && sint_bit_get(app, app.scr_hensu, 602 + app.scr_hensu[269 + i]*15, 15,
                                                    j + 1) != 0) {
                                                app.have_item_list[app.have_item_list_max++] =
                                                    (short)((app.scr_hensu[269 + i] & KEY_DIR_1)
                                                    << KEY_DIR_SC_UP | (j & 4095) + 1);
                                            }
                                        }
                                    }
                                }
                            } else {
                                res_data_no -= KEY_DIR_16;
                                for (i = 0; i < app.player_max; i++) {
                                    if (i != app.show_chr) {
                                        for (j = 0; j < skill_gousei_tbl.GetLength(1); j++) {
                                            if (skill_gousei_tbl[res_data_no, j] != -1
                                                && sint_bit_get(app, app.scr_hensu, 602 + app.scr_hensu[269 + i] * 15, 15,
                                                    KEY_DIR_16 + j + 1) != 0) {
                                                app.have_item_list[app.have_item_list_max++] =
                                                    (short)((app.scr_hensu[269 + i] & KEY_DIR_1) << KEY_DIR_SC_UP
                                                    | (KEY_DIR_16 + j & 4095) + 1);
                                            }
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
            } else if (app.selOpt == 1) {
                // Keys in mask 49152 pick an answer; answer 0 returns to the choices, any other
                // does the same combine-and-store as choice 2 and moves to selOpt 2.
                if ((app.joyCnt & 1225) == 0 && (app.joyTrg & 49152) != 0) {
                    app.selUse = get_sc_key_idx(app.joyTrg & 49152);
                    decideFlg = 1;
                }
                if ((app.joyTrg & _KEY_DIR_SELECT) != 0 || decideFlg != 0) {
                    snd_req_sub(app, KEY_DIR_8, 1);
                    if (app.selUse == 0) {
                        app.selOpt = 0;
                    } else {
                        app.selOpt = 2;
                        other_effect_no = app.skill_gousei[1] >> KEY_DIR_SC_UP & KEY_DIR_1;
                        res_data_no = (app.skill_gousei[0] & 4095) - 1;
                        skill_data_no = (app.skill_gousei[1] & 4095) - 1;
                        if (res_data_no < KEY_DIR_16) {
                            res_data_no = magic_gousei_tbl[res_data_no, skill_data_no];
                        } else {
                            res_data_no -= KEY_DIR_16;
                            skill_data_no -= KEY_DIR_16;
                            res_data_no = skill_gousei_tbl[res_data_no, skill_data_no];
                        }
                        app.scr_hensu[3050 + l*6 + app.menu_csr] = (short)((other_effect_no & KEY_DIR_1) << KEY_DIR_SC_UP
                                | (res_data_no & 4095) + 1);
                        res_data_no = (app.skill_gousei[0] & 4095) - 1;
                        skill_data_no = (app.skill_gousei[1] & 4095) - 1;
                        app.scr_hensu[3074 + l*6 + app.menu_csr] = (short)((res_data_no & 255) << 8
                            | skill_data_no & 255);
                    }
                } else {
                    app.selUse = sel_ctrl(app);
                }
            } else if ((app.joyTrg & 17408) != 0) {
                snd_req_sub(app, KEY_DIR_8, 1);
                app.selOpt = 0;
                app.selGrp = 0;
                app.sub_cock_draw_cancel_flg = 0;
                app.itemIdx = app.menu_csr;
                app.itemIdxSta = 0;
                app.have_item_list_max = 0;
                use_skill_list_set(app, 0, l, 7);
            }
            return;
        }
        
        if (app.selAsk == 0) {
            itemNumPage = 8;
        }
        // Touch input is ignored while a flick is still moving the page (menu_pos_add_x not zero).
        if ((app.joyCnt & 1225) == 0 && app.menu_pos_add_x == 0) {
            // Element tabs exist only while choosing the first ingredient.
            if (app.selAsk == 0 && (app.joyTrg & 245760) != 0) {
                i = get_sc_key_idx(app.joyTrg & 245760);
                if (app.selUse != i) {
                    snd_req_sub(app, KEY_DIR_7, 1);
                    app.selUse = i;
                    app.itemIdx = 0;
                    app.itemIdxSta = 0;
                    app.have_item_list_max = 0;
                    // Tabs below use_zoku_max list skills of that element; the one extra tab lists
                    // the indices from arr[l] to arr[l+1]-1 whose bit is set in l's bit field.
                    if (app.selUse < app.use_zoku_max) {
                        use_skill_list_set(app, 1 << app.use_zoku_tbl[app.selUse], l, 1);
                        for (i = 0; i < app.have_item_list_max; i++) {
                            app.have_item_list[i] = (short)((l & KEY_DIR_1) << KEY_DIR_SC_UP
                                | (app.have_item_list[i] & 4095) + 1);
                        }
                    } else {
                        i = arr[l];
                        while (i < arr[l+1]) {
                            if (sint_bit_get(app, app.scr_hensu, 602 + l*15, 15, i + 1) != 0) {
                                app.have_item_list[app.have_item_list_max++] = (short)((l & KEY_DIR_1) << KEY_DIR_SC_UP
                                    | (i & 4095) + 1);
                            }
                            i++;
                        }
                    }
                    // use_zoku_max + 1 options cover the extra tab; focus goes to the list only
                    // when it has entries.
                    sel_ctrl_init(app, 1, app.selUse, app.use_zoku_max + 1);
                    app.selEqu = 0;
                    if (app.have_item_list_max > 0) {
                        app.selEqu = 1;
                    }
                } else if (app.selEqu == 0 && app.have_item_list_max > 0) {
                    app.selEqu = 1;
                }
                // A tab touch ends the frame without running the cursor or paging code.
                zokuTouchFlg = 1;
            } else if ((app.joyTrg & 536346624) != 0) {
                // Item touch keys map to page entries from key index 5 as in the slot list;
                // touching the selected entry again decides, and any item touch moves focus to the
                // list.
                i = get_sc_key_idx(app.joyTrg & 536346624) - 5 + app.itemIdxSta;
                if (app.itemIdx != i) {
                    snd_req_sub(app, KEY_DIR_7, 1);
                    app.itemIdx = i;
                } else {
                    decideFlg = 1;
                }
                app.selEqu = 1;
            }
        }
        if (zokuTouchFlg != 0) {
            return;
        }
        // With focus on the tabs, sel_ctrl moves between them and a change rebuilds the list as a
        // tab touch does, but focus stays on the tabs.
        if (app.selAsk == 0 && app.selEqu == 0 && app.menu_pos_add_x == 0) {
            i = sel_ctrl(app);
            if (i != app.selUse) {
                app.selUse = i;
                app.itemIdx = 0;
                app.itemIdxSta = 0;
                app.have_item_list_max = 0;
                if (app.selUse < app.use_zoku_max) {
                    use_skill_list_set(app, 1 << app.use_zoku_tbl[app.selUse], l, 1);
                    for (i = 0; i < app.have_item_list_max; i++) {
                        app.have_item_list[i] = (short)((l & KEY_DIR_1) << KEY_DIR_SC_UP
                                | (app.have_item_list[i] & 4095) + 1);
                    }
                } else {
                    i = arr[l];
                    while (i < arr[l+1]) {
                        if (sint_bit_get(app, app.scr_hensu, 602 + l*15, 15, i + 1) != 0) {
                            app.have_item_list[app.have_item_list_max++] = (short)((l & KEY_DIR_1) << KEY_DIR_SC_UP
                                    | (i & 4095) + 1);
                        }
                        i++;
                    }
                }
            } else if (app.have_item_list_max > 0) {
                // Leaving the tabs with bit 1 lands on the last row of the page and steps back by
                // two until in range; itemIdxSta 8, page 8 and 11 entries give 14, 12, then 10.
                // Bit 8 lands on the page's first entry.
                if ((app.joyTrg & 1) != 0) {
                    snd_req_sub(app, KEY_DIR_7, 1);
                    app.selEqu = 1;
                    app.itemIdx = app.itemIdxSta + itemNumPage - 2;
                    while (app.itemIdx >= app.have_item_list_max) {
                        app.itemIdx -= 2;
                    }
                }else if ((app.joyTrg & 8) != 0) {
                    snd_req_sub(app, KEY_DIR_7, 1);
                    app.selEqu = 1;
                    app.itemIdx = app.itemIdxSta;
                }
            }
            return;
        }
        
        // i becomes the first index of the last page; an exact multiple is pulled back one page,
        // so 20 entries at 10 per page give 10 and 23 give 20.
        i = app.have_item_list_max / itemNumPage * itemNumPage;
        if (i == app.have_item_list_max) {
            i -= itemNumPage;
        }
        // menu_flick_chk gets the current and last page starts; result 2 jumps to the first page
        // and 3 to the last, both through menu_flick_set with final argument 1.
        flickRes = menu_flick_chk(app, app.itemIdxSta, i);
        if (flickRes == 0) {
            // Without a flick, the page window gets the page count rounded up (23 entries at 10
            // per page make 3) and the current page; a positive result is page number plus one.
            // Another page starts a move there, the current page only resets the window.
            flickRes = page_window_touch_ctrl(app, 480, 104, KEY_DIR_14, KEY_DIR_22,
                (app.have_item_list_max + itemNumPage - 1) / itemNumPage, app.itemIdxSta / itemNumPage);
            if (flickRes > 0) {
                if (flickRes - 1 != app.itemIdxSta / itemNumPage) {
                    snd_req_sub(app, KEY_DIR_8, 1);
                    menu_flick_set(app, flickRes - 1, app.itemIdxSta, itemNumPage, 0);
                } else {
                    page_window_touch_init(app);
                }
            }
        } else if (flickRes == 2) {
            menu_flick_set(app, 0, app.itemIdxSta, itemNumPage, 1);
        } else if (flickRes == 3) {
            menu_flick_set(app, i / itemNumPage, app.itemIdxSta, itemNumPage, 1);
        }
        // Selection and cursor movement run only when neither a flick nor a page touch was handled
        // this frame.
        if (flickRes == 0) {
            if ((app.joyTrg & _KEY_DIR_SELECT) != 0 || decideFlg != 0) {
                snd_req_sub(app, KEY_DIR_8, 1);
                // For a magic first ingredient, the chosen second candidate must pass chr_zoku_chk
                // with its owner and index; failure shows a dialog (dialogFlg 4) and stores
                // nothing.
                if (app.selAsk != 0 && (short)((app.skill_gousei[0] & 4095) - 1) < KEY_DIR_16
                    && chr_zoku_chk(app, (short)(app.have_item_list[app.itemIdx] >> KEY_DIR_SC_UP & KEY_DIR_1),
                        (short)((app.have_item_list[app.itemIdx] & 4095) - 1)) == 0) {
                    app.dialogFlg = 4;
                    if (japan) {
                        dialog(app, "選択したキャラの属性とスキル属性が異なる、");
                        app.diaSubStr = "またはランクが足りません！";
                    } else {
                        dialog(app, "Selected character elemental and magic elemental");
                        app.diaSubStr = "are different or rank is insufficient!";
                    }
                } else {
                    // The picked entry replaces the ingredient being chosen; a different first
                    // ingredient clears the second, because the second's candidates come from the
                    // first's table row.
                    i = app.skill_gousei[app.selAsk];
                    app.skill_gousei[app.selAsk] = app.have_item_list[app.itemIdx];
                    app.selGrp = 1;
                    if (app.selAsk == 0 && i != app.skill_gousei[0]) {
                        app.skill_gousei[1] = 0;
                    }
                    // After the first ingredient the browser reopens at once with selAsk 1,
                    // listing second candidates from the other members with the same table and bit
                    // test as choice 1.
                    if (app.selAsk == 0) {
                        app.selGrp = 2;
                        app.selUse = 0;
                        app.selEqu = 1;
                        app.itemIdx = 0;
                        app.itemIdxSta = 0;
                        app.have_item_list_max = 0;
                        app.selAsk = 1;
                        res_data_no = (app.skill_gousei[0] & 4095) - 1;
                        if (res_data_no < KEY_DIR_16) {
                            for (i = 0; i < app.player_max; i++) {
                                if (i != app.show_chr) {
                                    for (j = 0; j < magic_gousei_tbl.GetLength(1); j++) {
                                        if (magic_gousei_tbl[res_data_no, j] != -1
                                            && sint_bit_get(app, app.scr_hensu, 602 + app.scr_hensu[269 + i] * KEY_DIR_1, 15,
                                                j + 1) != 0) {
                                            app.have_item_list[app.have_item_list_max++] =
                                                (short)((app.scr_hensu[269 + i] & KEY_DIR_1) << KEY_DIR_SC_UP
                                                | (j & 4095) + 1);
                                        }
                                    }
                                }
                            }
                        } else {
                            res_data_no -= KEY_DIR_16;
                            for (i = 0; i < app.player_max; i++) {
                                if (i != app.show_chr) {
                                    for (j = 0; j < skill_gousei_tbl.GetLength(1); j++) {
                                        if (skill_gousei_tbl[res_data_no, j] != -1
                                            && sint_bit_get(app, app.scr_hensu, 602 + app.scr_hensu[269 + i] * KEY_DIR_1, 15,
                                                KEY_DIR_16 + j + 1) != 0) {
                                            app.have_item_list[app.have_item_list_max++] =
                                                (short)((app.scr_hensu[269 + i] & KEY_DIR_1) << KEY_DIR_SC_UP
                                                | (KEY_DIR_16 + j & 4095) + 1);
                                        }
                                    }
                                }
                            }
                        }
                    } else {
                        // After the second ingredient the combine screen opens with its cursor on
                        // combine.
                        app.selAsk = 2;
                    }
                }
            } else {
                i = app.itemIdx;
                // item_csr_ctrl3 is given half a page as its first argument.
                item_csr_ctrl3(app, itemNumPage/2, app.have_item_list_max, 2);
                // A press that leaves the cursor unmoved hit the list edge; these checks read held
                // bits from joyCnt rather than triggered bits.
                if (i == app.itemIdx) {
                    if (app.selAsk == 0) {
                        // With tabs present, either edge press hands focus back to the tabs.
                        if ((app.joyCnt & 1) != 0) {
                            snd_req_sub(app, KEY_DIR_7, 1);
                            app.selEqu = 0;
                        } else if ((app.joyCnt & 8) != 0) {
                            snd_req_sub(app, KEY_DIR_7, 1);
                            app.selEqu = 0;
                        }
                    } else if ((app.joyCnt & 1) != 0) {
                        snd_req_sub(app, KEY_DIR_7, 1);
                        // Bit 1 jumps itemNumPage - 2 ahead and steps back by two until in range,
                        // as when leaving the tabs.
                        app.itemIdx = app.itemIdx + itemNumPage - 2;
                        while (app.itemIdx >= app.have_item_list_max) {
                            app.itemIdx -= 2;
                        }
                    } else if ((app.joyCnt & 8) != 0) {
                        snd_req_sub(app, KEY_DIR_7, 1);
                        // Bit 8 returns to the page's first row with the same parity; itemIdxSta
                        // 10 and itemIdx 15 give 11.
                        app.itemIdx = app.itemIdxSta + app.itemIdx % 2;
                    }
                }
            }
        }
        // k keeps the old page start so the cursor can follow a flick by the same offset.
        k = app.itemIdxSta;
        flickRes = menu_flick_ctrl(app, ref app.itemIdxSta, itemNumPage);
        if (flickRes != 0) {
            // A pending jump sets page start and cursor from menu_flick_jump_idx and, when set,
            // menu_flick_jump_csr, then clears both to -1 so it applies once.
            if (app.menu_flick_jump_idx >= 0) {
                app.itemIdx = app.itemIdxSta = app.menu_flick_jump_idx;
                if (app.menu_flick_jump_csr >= 0) {
                    app.itemIdx = app.menu_flick_jump_csr;
                }
                app.menu_flick_jump_idx = -1;
                app.menu_flick_jump_csr = -1;
            } else {
                // The cursor shifts with the page; a move from page start 0 to 10 with the cursor
                // on 3 gives 13.
                app.itemIdx += app.itemIdxSta - k;
            }
            // The cursor is clamped to the last entry, since the last page may be only partly
            // filled.
            if (app.itemIdx >= app.have_item_list_max) {
                app.itemIdx = app.have_item_list_max - 1;
            }
        }
    }
}
