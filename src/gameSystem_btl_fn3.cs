/*
 * Runs the turn order of a battle: each character's counter in btl_act_que_time_cnt is worn down
 * each tick by its effective agility, and the first living one to reach zero becomes ready and is
 * placed at btl_act_que_tbl[0] by an ascending sort. que_tbl_move_chk advances those counters in
 * mode 0 and otherwise draws them as icons along a bar whose full length stands for
 * btl_act_stn_time × 20 counter units, while act_time_ini seeds staggered starting counters. The
 * character at the queue front is then given a command by the skill, item or escape setters, which
 * write shared GameLib fields such as btl_pha, btl_com_dat, btlaniTime and moji_time that later
 * frames read. Characters paired through btl_chr_flg2 and brave_target_idx are held back until
 * their partner is also due.
 */
using UnityEngine;
using UnityEngine.UI;
using Random = System.Random;

public partial class gameSystem
{
    /// <summary>
    /// Turns the character at the queue front into a skill user: s_idx indexes have_item_list,
    /// which here holds skill numbers, and the chosen skill and its target tag are recorded for
    /// that character. It also moves the battle to phase 4 and sets the text and animation timers
    /// that the following frames count down.
    /// </summary>
    private void btl_skill_use_dat_set(GameLib app, int s_idx, int tag)
    {
        app.btl_com_dat = 2;
        app.k_skl_idx = app.have_item_list[s_idx];
        app.skillIdxSta = app.have_item_list[s_idx];
        // Bit 4 on the actor is what que_tbl_move_chk reads to draw marker 192 beside a waiting
        // icon, and to show the blinking wait position while the phase is 6 or 7.
        app.btl_chr_flg[app.btl_act_que_tbl[0]] |= 4;

        app.btl_chr_skill[app.btl_act_que_tbl[0]] = (short)app.k_skl_idx;
        app.btl_moji_flg |= 0x800;

        app.btlaniTime = KEY_DIR_SC_UP;
        app.moji_time = 11;
        app.btl_chr_skill_tag[app.btl_act_que_tbl[0]] = (sbyte)tag;
        app.btl_effect = KEY_DIR_10;
        app.btl_pha = 4;

        // The value in scr_hensu[269 + actor] also picks the player's icon in que_tbl_move_chk;
        // here it keeps the particle name and the btl_efe_obj_id slot separate for each value.
        int num = app.scr_hensu[269 + app.btl_act_que_tbl[0]];

        // Column 4 minus 10 is the same extra wait that que_tbl_move_chk scales into a bar
        // position; a column value of exactly 10 means no wait, so no particle is made and
        // non_pos_reset_flg is raised instead.
        if (skill_data_tbl[app.skillIdxSta][4] - 10 != 0)
        {
            string name = string.Format("efe_wait{0}", num);
            // efe_pos_set must run first because the particle position is read from app.efe_pos,
            // which it fills; the coordinates are divided by 100, so an efe_pos[0] of 250 places
            // the particle at x 2.5.
            efe_pos_set(app, app.btl_act_que_tbl[0], 1);
            efe_particle_set(0, app.efe_pos[0] / 100f, 0f, app.efe_pos[2] / 100f,
                             0f, 1f, 1f, 0f,
                             new Vector3(0f, 0f, 0f),
                             new Vector3(0f, 0f, 0f),
                             name);
            // Looked up by the exact name passed to efe_particle_set just above, so the stored
            // reference depends on that name being unique; GameObject.Find returns null when no
            // active object has it.
            app.btl_efe_obj_id[num] = GameObject.Find(name);
        }
        else
        {
            app.non_pos_reset_flg = true;
        }
    }

    /// <summary>
    /// Appends to have_item_list every stored id that is below no_max and whose item_dat_tbl column
    /// 2 lies in efe_min..efe_max inclusive; the source ids sit at scr_hensu[1158] onward, with
    /// their count in scr_hensu[1157]. have_item_list_max is only increased here, so a caller
    /// wanting a fresh list must zero it first, otherwise matches are added after the existing
    /// entries.
    /// </summary>
    private void btl_item_list_set(GameLib app, int no_max, int efe_min, int efe_max)
    {
        for (int i = 0; i < app.scr_hensu[1157]; i++)
        {
            if (app.scr_hensu[1158 + i] < no_max &&
                item_dat_tbl[app.scr_hensu[1158 + i]][2] >= efe_min &&
                item_dat_tbl[app.scr_hensu[1158 + i]][2] <= efe_max)
            {
                // For example, with stored ids 5 and 70 and no_max 60, only 5 can be added, and
                // only if item_dat_tbl[5][2] is inside the range.
                app.have_item_list[app.have_item_list_max++] = app.scr_hensu[1158 + i];
            }
        }
    }

    /// <summary>
    /// With mode 0 it advances the action counters until someone is ready; with any other mode it
    /// draws the turn bar and the icons on it and leaves the counters alone.
    /// </summary>
    private void que_tbl_move_chk(GameLib app, int mode)
    {
        bool p = false;
        
        // g and h are the bar's left and top shifted by the scroll offsets, and l_ is its length;
        // the icon track used below is l_ − 10 − 48 pixels long, which is 526 when screen_ofx is
        // 0.
        int g = -screen_ofx;
        int h = 562 + screen_ofy;
        int l_ = 584 + screen_ofx;
        
        if (mode != 0)
        {
            Color savedReqCol = req_col2; // just saving
            setColor(0);
            fillRect_half(g + 6, h + 6, l_ - 12, 68, 50);
            req_col2 = savedReqCol;
            // The x scale is a percentage: (l_ − 20) × 100 / 20 stretches pattern 286 between the
            // pieces drawn at both ends, which with screen_ofx 0 is 564 × 100 / 20 = 2820.
            draw_ptn_sub(app, 286, g + 10, h, (l_ - 20) * 100 / 20, 100, 0);
            draw_ptn_sub(app, 285, g, h, 100, 100, 0);
            draw_ptn_sub(app, 287, g + 48, h, 100, 100, 0);
            draw_ptn_sub(app, 286, g + 56, h, 100, 100, 0);
            draw_ptn_sub(app, 287, g + l_ - 10, h, 100, 100, 0);
        }

        // Counters advance only while nobody is ready and kakure_end_flg is clear. One pass is
        // made per call when btl_auto_flg is clear; with it set the loop repeats until someone is
        // ready.
        if (!app.act_chr_flg && !app.kakure_end_flg && mode == 0)
        {
            int num3 = 0;
            while (true)
            {
                // If someone already sits at zero, no time passes in this pass; otherwise every
                // living character not flagged 0x1000000 loses its effective agility from its
                // counter.
                p = act_que_time_cnt_zero_chk(app);
                if (!p)
                {
                    for (int j = 0; j < app.btl_chr_max; j++)
                    {
                        if (app.btl_chr_hp[j] > 0 && (app.btl_chr_flg[j] & 0x1000000) == 0)
                        {
                            // Effective agility is agl + agl2 plus agl scaled by the summed
                            // percentage bonuses, multiplied before dividing. Example: agl 50,
                            // agl2 10 and bonuses 20 and 0 give 50 + 10 + 50 × 20 / 100 = 70.
                            int num5 = app.btl_chr_agl[j] + app.btl_chr_agl2[j]
                                     + app.btl_chr_agl[j] * (app.btl_chr_add_agl[j] + app.btl_chr_add_agl2[j]) / 100;

                            // Flag 0x20000000 adds 60 % and takes priority over 0x8000000, which
                            // doubles; 70 becomes 112 or 140 respectively.
                            if ((app.btl_chr_flg[j] & 0x20000000) != 0)
                            {
                                num5 += num5 * 6 / 10;
                            }
                            else if ((app.btl_chr_flg[j] & 0x8000000) != 0)
                            {
                                num5 += num5;
                            }

                            // When leader_kouka is 8, characters from btl_ply_max up, the
                            // non-player side of the arrays, gain 15 % rounded down: 112 becomes
                            // 112 + 16 = 128.
                            if (app.leader_kouka == 8 && j >= app.btl_ply_max)
                            {
                                num5 += num5 * 15 / 100;
                            }

                            app.btl_act_que_time_cnt[j] -= num5;
                            // Clamped so a counter never goes below zero, the value
                            // act_que_time_cnt_zero_chk treats as ready.
                            if (app.btl_act_que_time_cnt[j] <= 0)
                            {
                                app.btl_act_que_time_cnt[j] = 0;
                            }
                        }
                    }
                    // The result is not kept, but the call can still mark a character ready
                    // through act_chr_flg, which the break test below reads.
                    act_que_time_cnt_zero_chk(app);
                }
                // Re-sorted every pass so btl_act_que_tbl[0] is the living character with the
                // lowest counter.
                que_tbl_reset(app);

                // p only reflects the check made before the subtraction; readiness found after it
                // is seen through act_chr_flg.
                if (app.act_chr_flg || p || !app.btl_auto_flg)
                {
                    break;
                }
                // In auto play, after 201 passes without anyone ready, act_chr_flg is forced on
                // and the loop ends, bounding the work per call.
                num3++;
                if (num3 > 200)
                {
                    app.act_chr_flg = true;
                    break;
                }
            }
        }

        if (mode != 0)
        {
            // num6 is the counter value that maps to the full icon track; btl_act_stn_time must be
            // non-zero because num6 divides below.
            int num6 = app.btl_act_stn_time * 20;
            // Walking the queue from back to front draws the next actor last, so its icon lies
            // over any that overlap it.
            for (int j = app.btl_chr_max - 1; j >= 0; j--)
            {
                if (app.btl_chr_hp[app.btl_act_que_tbl[j]] > 0)
                {
                    // Counter to pixels: with screen_ofx 0, num6 1000 and a counter of 400, x =
                    // 526 × 400 / 1000 = 210; anything beyond num6 is pinned to the track end.
                    int x = (584 + screen_ofx - 10 - 48)
                          * app.btl_act_que_time_cnt[app.btl_act_que_tbl[j]]
                          / num6;
                    if (x > 584 + screen_ofx - 10 - 48)
                    {
                        x = 584 + screen_ofx - 10 - 48;
                    }

                    // Players sit on the upper row at h + 4; the others get frame 188 on a lower
                    // row 36 pixels below.
                    if (app.btl_act_que_tbl[j] < app.btl_ply_max)
                    {
                        draw_ptn(app, 184 + app.scr_hensu[269 + app.btl_act_que_tbl[j]],
                                 g + x + 5, h + 4);

                        // Characters with bit 4 set that are not at the queue front also get
                        // marker 192.
                        if ((app.btl_chr_flg[app.btl_act_que_tbl[j]] & 4) != 0 && j != 0)
                        {
                            draw_ptn(app, 192, g + x + 4, h + 3);
                        }
                    }
                    else
                    {
                        draw_ptn(app, 188, g + x + 5, h + 4 + 36);

                        // Image numbers of 22 and up take their icon from boss_icon_tbl at img_no
                        // − 22; enemy numbers 340 to 345 whose kibako_open_chr_flg is false use
                        // the icon one before 288 + img_no.
                        if (app.btl_chr_img_no[app.btl_act_que_tbl[j]] >= 22)
                        {
                            draw_ptn_sub(app,
                                boss_icon_tbl[app.btl_chr_img_no[app.btl_act_que_tbl[j]] - 22],
                                g + x + 5 + 10, h + 4 + 36 + 2, 42, 42, 0);
                        }
                        else if (app.btl_emy_no[app.btl_act_que_tbl[j] - app.btl_ply_max] >= 340 &&
                                 app.btl_emy_no[app.btl_act_que_tbl[j] - app.btl_ply_max] < 346 &&
                                 !app.kibako_open_chr_flg[app.btl_act_que_tbl[j] - app.btl_ply_max])
                        {
                            draw_ptn_sub(app,
                                288 + app.btl_chr_img_no[app.btl_act_que_tbl[j]] - 1,
                                g + x + 5 + 10, h + 4 + 36 + 2, 42, 42, 0);
                        }
                        else
                        {
                            draw_ptn_sub(app,  288 + app.btl_chr_img_no[app.btl_act_que_tbl[j]], g + x + 5 + 10, h + 4 + 36 + 2, 42, 42, 0);
                        }

                        if ((app.btl_chr_flg[app.btl_act_que_tbl[j]] & 4) != 0 && j != 0)
                        {
                            draw_ptn(app, 192, g + x + 4, h + 3 + 36);
                        }
                    }
                }
            }

            // In phases 4, 6 and 7 with a target chosen, queue members also listed in
            // btl_tag_set_tbl are redrawn with a blinking marker, and the actor's pending wait may
            // be shown.
            if (app.btl_pha == 7 || app.btl_pha == 6 || app.btl_pha == 4)
            {
                if (app.Attack_Target != -1)
                {
                    // Starts below the count of dead characters, so only the first btl_chr_max −
                    // btl_chr_death queue slots are scanned.
                    for (int j = app.btl_chr_max - app.btl_chr_death - 1; j >= 0; j--)
                    {
                        int tbl_jump = 0;
                        // Linear search of at most 900 entries; tbl_jump reaching 900 means the
                        // character is not a target and nothing extra is drawn for it.
                        while (tbl_jump < 900)
                        {
                            if (app.btl_act_que_tbl[j] == app.btl_tag_set_tbl[tbl_jump])
                            {
                                break;
                            }
                            tbl_jump++;
                        }

                        if (tbl_jump < 900)
                        {
                            int num8 = (584 + screen_ofx - 10 - 48)
                                     * app.btl_act_que_time_cnt[app.btl_act_que_tbl[j]]
                                     / num6;
                            if (num8 > 584 + screen_ofx - 10 - 48)
                            {
                                num8 = 584 + screen_ofx - 10 - 48;
                            }

                            if (app.btl_act_que_tbl[j] < app.btl_ply_max)
                            {
                                draw_ptn(app,
                                    184 + app.scr_hensu[269 + app.btl_act_que_tbl[j]],
                                    g + num8 + 5, h + 4);
                                // Markers blink: they show only while sysTim modulo KEY_DIR_SC_UP
                                // is below 6.
                                if ((app.sysTim % KEY_DIR_SC_UP) < 6)
                                {
                                    draw_ptn(app, 193, g + num8 + 4, h + 3);
                                }
                            }
                            else
                            {
                                draw_ptn(app, 188, g + num8 + 5, h + 4 + 36);
                                if (app.btl_chr_img_no[app.btl_act_que_tbl[j]] >= 22)
                                {
                                    draw_ptn_sub(app,
                                        boss_icon_tbl[app.btl_chr_img_no[app.btl_act_que_tbl[j]] - 22],
                                        g + num8 + 5 + 10, h + 4 + 36 + 2, 42, 42, 0);
                                }
                                else if (app.btl_emy_no[app.btl_act_que_tbl[j] - app.btl_ply_max] >= 340 &&
                                         app.btl_emy_no[app.btl_act_que_tbl[j] - app.btl_ply_max] < 346 &&
                                         !app.kibako_open_chr_flg[app.btl_act_que_tbl[j] - app.btl_ply_max])
                                {
                                    draw_ptn_sub(app,
                                        288 + app.btl_chr_img_no[app.btl_act_que_tbl[j]] - 1,
                                        g + num8 + 5 + 10, h + 4 + 36 + 2, 42, 42, 0);
                                }
                                else
                                {
                                    draw_ptn_sub(app,
                                        288 + app.btl_chr_img_no[app.btl_act_que_tbl[j]],
                                        g + num8 + 5 + 10, h + 4 + 36 + 2, 42, 42, 0);
                                }

                                if ((app.sysTim % KEY_DIR_SC_UP) < 6)
                                {
                                    draw_ptn(app, 193, g + num8 + 4, h + 3 + 36);
                                }
                            }
                        }
                    }
                }

                // For a player at the front holding bit 4, which btl_skill_use_dat_set sets,
                // outside phase 4, marker 199 shows where the counter will sit after the skill's
                // wait, less one tick of its speed.
                if (app.btl_act_que_tbl[0] < app.btl_ply_max &&
                    (app.btl_chr_flg[app.btl_act_que_tbl[0]] & 4) != 0 &&
                    app.btl_pha != 4)
                {
                    // Same speed formula as the tick above, without the leader_kouka bonus.
                    int num5 = app.btl_chr_agl[app.btl_act_que_tbl[0]]
                             + app.btl_chr_agl2[app.btl_act_que_tbl[0]]
                             + app.btl_chr_agl[app.btl_act_que_tbl[0]]
                               * (app.btl_chr_add_agl[app.btl_act_que_tbl[0]]
                               + app.btl_chr_add_agl2[app.btl_act_que_tbl[0]]) / 100;

                    if ((app.btl_chr_flg[app.btl_act_que_tbl[0]] & 0x20000000) != 0)
                    {
                        num5 += num5 * 6 / 10;
                    }
                    else if ((app.btl_chr_flg[app.btl_act_que_tbl[0]] & 0x8000000) != 0)
                    {
                        num5 += num5;
                    }

                    int num10;
                    // Skill indexes of 346 and up, or an actor for whom chr_soubi_chk with 274
                    // returns non-zero, add no wait.
                    if (app.skillIdxSta >= 346)
                    {
                        num10 = 0;
                    }
                    else
                    {
                        num10 = skill_data_tbl[app.skillIdxSta][4] - 10;
                        if (chr_soubi_chk(app, app.btl_act_que_tbl[0], 274) != 0)
                        {
                            num10 = 0;
                        }
                        // Column 4 minus 10 counts tenths of the full bar: a value of 15 gives 5,
                        // and with btl_act_stn_time 50 that is 5 × 1000 / 10 = 500 counter units.
                        num10 = num10 * (app.btl_act_stn_time * 20) / 10;
                    }

                    // One tick of speed is subtracted and the result floored at zero: 500 − 70 =
                    // 430, drawn at 526 × 430 / 1000 = 226 with screen_ofx 0, capped 12 pixels
                    // short of the track end.
                    num10 -= num5;
                    if (num10 < 0)
                    {
                        num10 = 0;
                    }

                    num10 = (584 + screen_ofx - 10 - 48) * num10 / num6;

                    if (num10 > 584 + screen_ofx - 10 - 48 - 12)
                    {
                        num10 = 584 + screen_ofx - 10 - 48 - 12;
                    }

                    if ((app.sysTim % KEY_DIR_SC_UP) < 6)
                    {
                        draw_ptn(app, 199, g + num10, h - 1);
                    }
                }
            }
        }
    }
    /// <summary>
    /// Returns the first player whose brave_target_idx equals idx; with no match it returns 0, the
    /// same as a match on player 0, so callers cannot tell the two apart.
    /// </summary>
    private int brave_hatudou_chr_get(GameLib app, int idx)
    {
        int num = 0;
        for (int i = 0; i < app.btl_ply_max; i++)
        {
            if (app.brave_target_idx[i] == idx)
            {
                num = i;
                break;
            }
        }
        return num;
    }

    /// <summary>
    /// Checks characters in index order and acts only on the first living one whose counter is at
    /// or below zero. Returns true after re-sorting the queue and setting act_chr_flg when that
    /// character may act now, and false when none is due or the pair rules below hold it back.
    /// </summary>
    private bool act_que_time_cnt_zero_chk(GameLib app)
    {
        int chr_max = app.btl_chr_max;
        bool num3 = false;

        for (int i = 0; i < chr_max; i++)
        {
            if (app.btl_chr_hp[i] > 0 && app.btl_act_que_time_cnt[i] <= 0)
            {
                app.btl_act_que_time_cnt[i] = 0;

                // flg2 bit 32 makes the character wait on brave_target_idx[i]: while that
                // partner's counter is 1 or more, its own counter is set to 1 and the scan ends
                // without a ready result. Once the partner reaches zero it falls through and
                // becomes ready.
                if ((app.btl_chr_flg2[i] & 32) != 0)
                {
                    if (app.btl_act_que_time_cnt[app.brave_target_idx[i]] >= 1)
                    {
                        app.btl_act_que_time_cnt[i] = 1;
                        break;
                    }
                }
                else if ((app.btl_chr_flg2[i] & 16) != 0)
                {
                    // flg2 bit 16 holds the character at 1 and looks up the player naming it as
                    // brave target. If that player is at 1 or below it is set to 0, so after the
                    // re-sort it stands ahead, counter 0 before 1; otherwise the scan ends with no
                    // one ready.
                    app.btl_act_que_time_cnt[i] = 1;

                    int brave_idx = brave_hatudou_chr_get(app, i);
                    if (app.btl_act_que_time_cnt[brave_idx] <= 1)
                    {
                        app.btl_act_que_time_cnt[brave_idx] = 0;
                    }
                    else
                    {
                        break;
                    }
                }

                // Characters with neither bit become ready here directly.
                que_tbl_reset(app);
                app.act_chr_flg = true;
                num3 = true;
                break;
            }
        }

        return num3;
    }

    /// <summary>
    /// Rebuilds btl_act_que_tbl as the living characters in ascending counter order by insertion
    /// sort; dead characters are left out and slots past the living count keep old values. If none
    /// are alive, slot 0 stays −1. While scr_btl_wait_idx is set and btl_tut_flg is non-zero, the
    /// queue is left exactly as it is.
    /// </summary>
    private void que_tbl_reset(GameLib app)
    {
        if (app.scr_btl_wait_idx != -1 && app.btl_tut_flg != 0)
        {
            return;
        }

        int chr_max = app.btl_chr_max;
        int num2 = 1;
        app.btl_act_que_tbl[0] = -1;

        for (int i = 0; i < chr_max; i++)
        {
            if (app.btl_chr_hp[i] > 0)
            {
                if (app.btl_act_que_tbl[0] == -1)
                {
                    app.btl_act_que_tbl[0] = (short)i;
                    continue;
                }

                int j;
                for (j = num2 - 1; j >= 0; j--)
                {
                    // A tie stops the shift, so a later index goes after an equal one and equal
                    // counters keep index order. Example: counters 30, 10, 30 for characters 0, 1,
                    // 2 produce the queue 1, 0, 2.
                    if (app.btl_act_que_time_cnt[app.btl_act_que_tbl[j]] == app.btl_act_que_time_cnt[i])
                    {
                        break;
                    }
                    if (app.btl_act_que_time_cnt[app.btl_act_que_tbl[j]] <= app.btl_act_que_time_cnt[i])
                    {
                        break;
                    }
                    app.btl_act_que_tbl[j + 1] = app.btl_act_que_tbl[j];
                }

                app.btl_act_que_tbl[j + 1] = (short)i;
                num2++;
            }
        }
    }

    /// <summary>
    /// Spreads starting counters in steps of 13 pixels of the icon track. n starts as the larger
    /// side count minus 1. Modes 0 and 1 scale the players' or the other side's counters by (L −
    /// 13n) / L, where L is the track length, with n falling by one per character met in queue
    /// order, so the first one met moves furthest toward zero. Modes 2 and 3 set one side
    /// absolutely to 0, 13, 26 ... pixels and scale the other side the same way.
    /// </summary>
    private void act_time_ini(GameLib app, int mode)
    {
        int btl_ply_max = app.btl_ply_max;

        if (btl_ply_max < app.btl_emy_max)
        {
            btl_ply_max = app.btl_emy_max;
        }

        btl_ply_max--;

        if (mode == 0)
        {
            for (int i = 0; i < app.btl_chr_max; i++)
            {
                if (app.btl_act_que_tbl[i] < app.btl_ply_max)
                {
                    // The factor is rounded to a whole percent first: with screen_ofx 0 and n 3,
                    // (526 − 39) × 100 / 526 = 92, so a counter of 1000 becomes 920.
                    app.btl_act_que_time_cnt[app.btl_act_que_tbl[i]] =
                        app.btl_act_que_time_cnt[app.btl_act_que_tbl[i]]
                        * ((584 + screen_ofx - 10 - 48 - 13 * btl_ply_max) * 100
                           / (584 + screen_ofx - 10 - 48))
                        / 100;

                    btl_ply_max--;
                }
            }
        }
        else if (mode == 1)
        {
            for (int i = 0; i < app.btl_chr_max; i++)
            {
                if (app.btl_act_que_tbl[i] >= app.btl_ply_max)
                {
                    app.btl_act_que_time_cnt[app.btl_act_que_tbl[i]] =
                        app.btl_act_que_time_cnt[app.btl_act_que_tbl[i]]
                        * ((584 + screen_ofx - 10 - 48 - 13 * btl_ply_max) * 100
                           / (584 + screen_ofx - 10 - 48))
                        / 100;

                    btl_ply_max--;
                }
            }
        }
        else if (mode == 2)
        {
            // Players in queue order get counters for 0, 13, 26 ... pixels: with btl_act_stn_time
            // 50 the second one gets 1000 × 13 / 526 = 24.
            btl_ply_max = 0;
            for (int i = 0; i < app.btl_chr_max; i++)
            {
                if (app.btl_act_que_tbl[i] < app.btl_ply_max)
                {
                    app.btl_act_que_time_cnt[app.btl_act_que_tbl[i]] =
                        app.btl_act_stn_time * 20
                        * (13 * btl_ply_max) / (584 + screen_ofx - 10 - 48);
                    btl_ply_max++;
                }
            }

            // The other side restarts n from btl_emy_max − 1 rather than from the larger side
            // count.
            btl_ply_max = app.btl_emy_max - 1;
            for (int i = 0; i < app.btl_chr_max; i++)
            {
                if (app.btl_act_que_tbl[i] >= app.btl_ply_max)
                {
                    app.btl_act_que_time_cnt[app.btl_act_que_tbl[i]] =
                        app.btl_act_que_time_cnt[app.btl_act_que_tbl[i]]
                        * ((584 + screen_ofx - 10 - 48 - 13 * btl_ply_max) * 100
                           / (584 + screen_ofx - 10 - 48))
                        / 100;

                    btl_ply_max--;
                }
            }
        }
        else if (mode == 3)
        {
            // Mirror of mode 2: the non-player side is placed absolutely and players are scaled, n
            // starting at btl_ply_max − 1.
            btl_ply_max = 0;
            for (int i = 0; i < app.btl_chr_max; i++)
            {
                if (app.btl_act_que_tbl[i] >= app.btl_ply_max)
                {
                    app.btl_act_que_time_cnt[app.btl_act_que_tbl[i]] =
                        app.btl_act_stn_time * 20
                        * (13 * btl_ply_max) / (584 + screen_ofx - 10 - 48);
                    btl_ply_max++;
                }
            }

            btl_ply_max = app.btl_ply_max - 1;
            for (int i = 0; i < app.btl_chr_max; i++)
            {
                if (app.btl_act_que_tbl[i] < app.btl_ply_max)
                {
                    app.btl_act_que_time_cnt[app.btl_act_que_tbl[i]] =
                        app.btl_act_que_time_cnt[app.btl_act_que_tbl[i]]
                        * ((584 + screen_ofx - 10 - 48 - 13 * btl_ply_max) * 100
                           / (584 + screen_ofx - 10 - 48))
                        / 100;

                    btl_ply_max--;
                }
            }
        }
    }

    /// <summary>
    /// Counts living players whose btl_chr_stat shares no bit with the mask 265216, widened by
    /// 0x8000 when mode is non-zero. A negative chr_idx checks players 0 to btl_ply_max − 1;
    /// otherwise only chr_idx is checked, so the result is 0 or 1.
    /// </summary>
    private int now_action_chr_chk(GameLib app, int chr_idx, int mode)
    {
        int title_loop = 265216;
        if (mode != 0)
        {
            title_loop |= 0x8000;
        }

        int num = 0;
        int plan_scroll, active_chr_cnt;

        if (chr_idx < 0)
        {
            plan_scroll = 0;
            active_chr_cnt = app.btl_ply_max;
        }
        else
        {
            plan_scroll = chr_idx;
            active_chr_cnt = plan_scroll + 1;
        }

        for (int i = plan_scroll; i < active_chr_cnt; i++)
        {
            if (app.btl_chr_hp[i] > 0 && (app.btl_chr_stat[i] & title_loop) == 0)
            {
                num++;
            }
        }

        return num;
    }
    /// <summary>
    /// Sets up the acting character's item command: uses up one of the item, works out targets and,
    /// when sys_save[22] is 1 and btl_auto_flg is clear, requests the effects. mode 0 takes the
    /// skill index from item_effect_no_tbl column 4 and reapplies the actor's colour; any other
    /// mode works out btl_damage_point from the heal tables and keeps the current skillIdxSta.
    /// </summary>
    private void btl_item_use_dat_set(GameLib app, int i_idx, int mode, int tag)
    {
        app.btl_com_dat = 3;
        app.btl_effect = 14;
        app.btl_pha = 4;

        app.btl_item_use_cnt++;
        // btl_item_use_cnt stops at 4 however many items are used.
        if (app.btl_item_use_cnt > 4)
        {
            app.btl_item_use_cnt = 4;
        }

        // Stock lives in scr_flg[660 + item id]; when it reaches zero for an id below 60,
        // have_item_list_reset rebuilds the list, while ids of 60 and up trigger no rebuild.
        app.scr_flg[660 + app.have_item_list[i_idx]]--;
        if (app.scr_flg[660 + app.have_item_list[i_idx]] == 0 &&
            app.have_item_list[i_idx] < 60)
        {
            have_item_list_reset(app);
        }

        // 268435456 is bit 0x10000000 on the actor's battle flags.
        app.btl_chr_flg[app.btl_act_que_tbl[0]] |= 268435456;
        app.moji_time = KEY_DIR_6;

        if (mode == 0)
        {
            // The actor is shown fully: alpha 100 and its stored colour reapplied at opacity 1.
            app.btl_chr_alpha[app.btl_act_que_tbl[0]] = 100;
            g3d_col_set_chr(app, app.btl_act_que_tbl[0], app.btl_chr_col[app.btl_act_que_tbl[0], 0],
                            app.btl_chr_col[app.btl_act_que_tbl[0], 1],
                            app.btl_chr_col[app.btl_act_que_tbl[0], 2], 1f, 0);
            app.skillIdxSta = item_effect_no_tbl[app.have_item_list[i_idx]][4];
        }
        else
        {
            app.btl_damage_point = -1;

            // Bits of item_effect_no_tbl column 2 pick the amount table, indexed by item_dat_tbl
            // column 2 less a base: bits 1 and 2 use row 1 of item_heal_hmp_add_tbl from 14, bit 1
            // alone item_heal_hp_add_tbl from 1, bit 2 alone item_heal_mp_add_tbl from 9, bit
            // 0x20000000 item_skill_gage_add_tbl from 66. A column value of 3 with only bit 1
            // reads item_heal_hp_add_tbl[2]; with none of these bits the amount stays −1.
            if ((item_effect_no_tbl[app.have_item_list[i_idx]][2] & 1) != 0)
            {
                if ((item_effect_no_tbl[app.have_item_list[i_idx]][2] & 2) != 0)
                {
                    app.btl_damage_point = item_heal_hmp_add_tbl[1][
                        item_dat_tbl[app.have_item_list[i_idx]][2] - 14];
                }
                else
                {
                    app.btl_damage_point = item_heal_hp_add_tbl[
                        item_dat_tbl[app.have_item_list[i_idx]][2] - 1];
                }
            }
            else if ((item_effect_no_tbl[app.have_item_list[i_idx]][2] & 2) != 0)
            {
                app.btl_damage_point = item_heal_mp_add_tbl[
                    item_dat_tbl[app.have_item_list[i_idx]][2] - 9];
            }
            else if ((item_effect_no_tbl[app.have_item_list[i_idx]][2] & 536870912) != 0)
            {
                app.btl_damage_point = item_skill_gage_add_tbl[
                    item_dat_tbl[app.have_item_list[i_idx]][2] - 66];
            }
        }

        // Targets are cleared and refilled from the tag and item_effect_no_tbl column 1;
        // Attack_Target is then read from the first entry of btl_tag_set_tbl, so the order of
        // these calls matters.
        btl_target_reset(app);
        skl_target_set(app, tag, item_effect_no_tbl[app.have_item_list[i_idx]][1]);
        tag_req_wait_set(app, tag);
        app.Attack_Target = (sbyte)app.btl_tag_set_tbl[0];

        if (!app.btl_auto_flg && app.sys_save[22] == 1)
        {
            app.btl_acm_mov_wait = KEY_DIR_18;
        }

        // skill_data_tbl column 2 values 1 and 2 take the per-hit path, striking Attack_Target num
        // times; other values only request one effect per target, and only when visuals are on.
        if (skill_data_tbl[app.skillIdxSta][2] == 2 ||
            skill_data_tbl[app.skillIdxSta][2] == 1)
        {
            int num = skl_atk_num_get(app, app.skillIdxSta,
                                      app.btl_chr_hp_write[app.btl_act_que_tbl[0]],
                                      app.btl_chr_sp_write[app.btl_act_que_tbl[0]], 0);

            efe_pos_set(app, app.Attack_Target, 0);
            for (int j = 0; j < num; j++)
            {
                if (!app.btl_auto_flg && app.sys_save[22] == 1)
                {
                    // Hit j's effect is delayed by KEY_DIR_20 + 5j and its number display by
                    // KEY_DIR_21 + 5j, so successive hits are spaced 5 units apart.
                    app.battle_efe_idx = (short)effect_request(
                        item_effect_no_tbl[app.have_item_list[i_idx]][0],
                        app.efe_pos[0], app.efe_pos[1], app.efe_pos[2],
                        app.btl_tag_set_tbl[j] + 1,
                        KEY_DIR_20 + j * 5,
                        btl_efe_size_get(app, app.btl_tag_set_tbl[j]),
                        tag_pos_vec_get(app, app.btl_act_que_tbl[0]),
                        tag_pos_vec_get(app, app.Attack_Target));
                }

                // dam_draw_req_sub receives 1 as the amount, and its return becomes
                // btl_damage_point.
                app.btl_damage_point = 1;
                app.btl_damage_point = dam_draw_req_sub(app, app.Attack_Target,
                    app.btl_damage_point, KEY_DIR_21 + j * 5, 26);

                // The return is added negated, so a return of −30 adds 30; with HP 50 a second
                // such hit brings the total to 60, which is at least the HP, so over_kill_num is
                // counted.
                app.dam_keep_tbl[app.Attack_Target] += app.btl_damage_point * -1;
                if (app.btl_chr_hp[app.Attack_Target] <= app.dam_keep_tbl[app.Attack_Target])
                {
                    app.over_kill_num[app.Attack_Target]++;
                }

                if (!app.btl_auto_flg && app.sys_save[22] == 1)
                {
                    app.skl_effect_on = true;
                    app.ambient_light_chg_tim = 10;
                }

                // dam_draw_position cycles through 0 to 6, so successive numbers use seven
                // positions in turn.
                app.dam_draw_position++;
                if (app.dam_draw_position >= 7)
                {
                    app.dam_draw_position = 0;
                }
            }
        }
        else if (app.sys_save[22] == 1 && !app.btl_auto_flg)
        {
            // Each target slot that is not −1 gets its own effect, positioned after efe_pos is
            // zeroed and refilled for that target and delayed by its btl_req_wait_time;
            // battle_efe_idx keeps the last index that was not −1.
            for (int j = 0; j < app.tag_set_idx_max; j++)
            {
                if (app.btl_tag_set_tbl[j] != -1)
                {
                    app.efe_pos[0] = 0; app.efe_pos[1] = 0; app.efe_pos[2] = 0;
                    efe_pos_set(app, app.btl_tag_set_tbl[j], 0);

                    int num2 = effect_request(
                        item_effect_no_tbl[app.have_item_list[i_idx]][0],
                        app.efe_pos[0], app.efe_pos[1], app.efe_pos[2],
                        app.btl_tag_set_tbl[j] + 1,
                        KEY_DIR_20 + app.btl_req_wait_time[app.btl_tag_set_tbl[j]],
                        btl_efe_size_get(app, app.btl_tag_set_tbl[j]),
                        tag_pos_vec_get(app, app.btl_act_que_tbl[0]),
                        tag_pos_vec_get(app, app.btl_tag_set_tbl[j]));

                    if (num2 != -1)
                    {
                        app.battle_efe_idx = (short)num2;
                    }

                    app.skl_effect_on = true;
                    app.ambient_light_chg_tim = 10;
                }
            }

            app.not_flip_cnt = 3;
        }

        // japan chooses between item_nam_tbl and e_item_nam_tbl for the log entry.
        if (japan)
        {
            btl_msg_log_set(app, item_nam_tbl[app.have_item_list[i_idx]], string.Empty, -1);
        }
        else
        {
            btl_msg_log_set(app, e_item_nam_tbl[app.have_item_list[i_idx]], string.Empty, -1);
        }
    }

    /// <summary>
    /// Players get effect number 122 plus their scr_hensu[269 + idx] value; any other index gets
    /// −1.
    /// </summary>
    private int get_eishou_efe(GameLib app, int chr_idx)
    {
        int num = -1;
        if (chr_idx < app.btl_ply_max)
        {
            num = 122 + app.scr_hensu[269 + chr_idx];
        }
        return num;
    }

    /// <summary>
    /// Runs in two stages keyed on the actor's bits 8 and 16. While both are clear it resolves the
    /// attempt: on success it clears rewards and flags, saves player states, turns players away and
    /// moves them, sets bit 8 and may drop gold; on failure it sets the KEY_DIR_2 bit. Later calls
    /// count btlaniTime down, fade players after a success, and at zero set the phase to KEY_DIR_2,
    /// or 5 when the KEY_DIR_2 bit is set.
    /// </summary>
    private void btl_escape_set(GameLib app)
    {
        if ((app.btl_chr_flg[app.btl_act_que_tbl[0]] & 24) == 0)
        {
            if (app.btl_esc_flg)
            {
                // Rewards are zeroed so nothing is granted for this battle.
                app.btl_mst_max = 0;
                app.btl_get_exp = 0;
                app.btl_get_gold = 0;
                app.get_item_cnt = 0;

                app.btl_get_skill_point_bonus = 0;
                app.btl_get_gold_bonus = 0;
                app.btl_get_exp_bonus = 0;

                for (int i = 0; i < app.btl_chr_max; i++)
                {
                    app.btl_chr_flg[app.btl_act_que_tbl[i]] = 0;
                    int num3 = app.btl_chr_flg2[app.btl_act_que_tbl[i]];
                    // btl_chr_flg is wiped entirely while flg2 keeps only the bits in the mask
                    // 222299140, both addressed through the queue entries.
                    app.btl_chr_flg2[app.btl_act_que_tbl[i]] = num3 & 222299140;

                    if (i < app.btl_ply_max)
                    {
                        // Players are addressed here by loop index i rather than the queue entry.
                        // Their status bits in mask 26112, and the counters for set bits, are
                        // copied into scr_hensu slots keyed by scr_hensu[269 + i], outside the
                        // battle arrays.
                        int num4 = app.scr_hensu[269 + i];
                        app.scr_hensu[864 + num4] = (short)(app.btl_chr_stat[i] & 26112);

                        if ((app.btl_chr_stat[i] & SYS_KEY_BUTTON_OFF) != 0)
                        {
                            app.scr_hensu[840 + num4] = app.btl_chr_stat_counter[i][1];
                        }

                        if ((app.btl_chr_stat[i] & SYS_KEY_BUTTON_MOVE_END) != 0)
                        {
                            app.scr_hensu[824 + num4] = app.btl_chr_stat_counter[i][2];
                        }

                        if ((app.btl_chr_stat[i] & 0x4000) != 0)
                        {
                            app.scr_hensu[1029 + num4] = app.btl_chr_stat_counter[i][KEY_DIR_17];
                        }

                        if ((app.btl_chr_stat[i] & 0x2000) != 0)
                        {
                            app.scr_hensu[1021 + num4] = app.btl_chr_stat_counter[i][KEY_DIR_18];
                        }

                        // Only living players whose model object exists move: each is turned by
                        // negating its x scale when btl_chr_vector is 0, then asked to move to 5
                        // units left of its current position.
                        if (app.btl_chr_hp[i] > 0 &&
                            GSYS.cobj_data_obj[0 + app.scr_hensu[269 + i]] != null)
                        {
                            Vector3 pos = GSYS.cobj_data_obj[0 + app.scr_hensu[269 + i]].transform.position;
                            pos.x -= 5f;

                            if (app.btl_chr_hp[i] > 0 && app.btl_chr_vector[i] == 0)
                            {
                                app.btl_chr_vector[i] = 1;
                                M_postScale(0 + app.scr_hensu[269 + i],
                                    app.btl_chr_scale[i, 0] * -1f, app.btl_chr_scale[i, 1], app.btl_chr_scale[i, 2]);
                            }

                            btl_chr_trans_req_set(app, i, pos, 20f, 10, 0);
                        }
                    }
                }

                // Bit 8 marks a completed escape; later calls see it and run the fade.
                app.btl_chr_flg[app.btl_act_que_tbl[0]] |= 8;
                if (japan)
                {
                    string txt2;
                    // Party wording is used when more than one player is present; the name is that
                    // of the character at the queue front.
                    if (app.btl_ply_max != 1)
                    {
                        txt2 = string.Format("{0}たちは", get_chr_name(app, app.scr_hensu[269 + app.btl_act_que_tbl[0]]));
                    }
                    else
                    {
                        txt2 = string.Format("{0}は", get_chr_name(app, app.scr_hensu[269 + app.btl_act_que_tbl[0]]));
                    }
                    btl_msg_log_set(app, txt2, "逃げ出した", KEY_DIR_16);
                }
                else
                {
                    string txt2;
                    if (app.btl_ply_max != 1)
                    {
                        txt2 = string.Format("{0} and party", get_chr_name(app, app.scr_hensu[269 + app.btl_act_que_tbl[0]]));
                    }
                    else
                    {
                        txt2 = string.Format("{0} ", get_chr_name(app, app.scr_hensu[269 + app.btl_act_que_tbl[0]]));
                    }
                    btl_msg_log_set(app, txt2, " fled!", KEY_DIR_16);
                }

                efe_all_reset(0, 0);
                app.sftKeyChg = 0;
                app.sftKeyChg2 = 0;
                app.battle_flg = false;

                // Gold drop happens only when all_chr_soubi_chk with 250 returns 0 and a roll
                // below KEY_DIR_ANA_ALL out of 100 succeeds. The loss is 1 to 3 percent of the
                // value at scr_hensu 308, times one plus the 183 check: 1000 held and a roll of 2
                // gives 20, or 40 when that check returns 1. A result of 0 drops and logs nothing.
                if (all_chr_soubi_chk(app, 250, 1) == 0 && srnd(app) % 100 < KEY_DIR_ANA_ALL)
                {
                    int num9 = srnd(app) % 3 + 1;
                    num9 = sint_get(app, app.scr_hensu, 308) * num9 / 100;

                    if (num9 > 0)
                    {
                        num9 += num9 * all_chr_soubi_chk(app, 183, 1);

                        string text3;
                        if (japan)
                        {
                            text3 = string.Format("{0}Gを落としてしまった…", num9);
                        }
                        else
                        {
                            text3 = string.Format("Dropped {0} gold…", num9);
                        }

                        btl_msg_log_set2(app, text3, KEY_DIR_16);
                        sint_add(app, app.scr_hensu, 308, num9 * -1);
                    }
                }
            }
            else
            {
                // On failure the KEY_DIR_2 bit later sends the second stage to phase 5 and clears
                // bits 16 and 4.
                app.btlaniTime = 0;
                app.btl_chr_flg[app.btl_act_que_tbl[0]] |= KEY_DIR_2;

                if (japan)
                {
                    btl_msg_log_set(app, string.Empty, "まわりこまれた！", KEY_DIR_16);
                }
                else
                {
                    btl_msg_log_set(app, string.Empty, "Cut off in escape!", KEY_DIR_16);
                }
            }

            // Success waits KEY_DIR_10 and failure one less than the current moji_time; both
            // timers end up with the same value.
            if ((app.btl_chr_flg[app.btl_act_que_tbl[0]] & 8) != 0)
            {
                app.btlaniTime = KEY_DIR_10;
            }
            else
            {
                app.btlaniTime = (sbyte)(app.moji_time - 1);
            }

            app.moji_time = app.btlaniTime;
            return;
        }

        // Second stage: btlaniTime falls by one per call and is clamped at zero.
        app.btlaniTime = (sbyte)(app.btlaniTime - 1);
        if (app.btlaniTime <= 0)
        {
            app.btlaniTime = 0;

            app.btl_pha = KEY_DIR_2;
            if ((app.btl_chr_flg[app.btl_act_que_tbl[0]] & KEY_DIR_2) != 0)
            {
                app.btl_pha = 5;
                // &= −17 clears bit 16 and &= −5 clears bit 4 on the actor.
                app.btl_chr_flg[app.btl_act_que_tbl[0]] &= -17;
                app.btl_chr_flg[app.btl_act_que_tbl[0]] &= -5;
            }
        }

        if ((app.btl_chr_flg[app.btl_act_que_tbl[0]] & 8) != 0)
        {
            // Opacity is 1 − (24 − btlaniTime) × 2 / 24, floored at 0 and applied to every player:
            // btlaniTime 20 gives about 0.67, and 12 or less gives 0.
            float num10 = 1f - 0.041666668f * (24 - app.btlaniTime) * 2f;
            if (num10 < 0f)
            {
                num10 = 0f;
            }

            for (int i = 0; i < app.btl_ply_max; i++)
            {
                g3d_col_set_chr(app, i, app.btl_chr_col[i, 0],
                                app.btl_chr_col[i, 1],
                                app.btl_chr_col[i, 2],
                                num10, 0);
            }
        }
    }
}
