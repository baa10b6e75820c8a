using UnityEngine;

public partial class gameSystem
{
    /// <summary>
    /// Always returns 0; neither argument is read.
    /// </summary>
    int player_main_sub(GameLib app, int num)
    {
        int map;
        map = 0;
        return map;
    }
    /// <summary>
    /// Returns 1 when any of three conditions holds: save flag 9 is set, boots_chk reports an
    /// active boost, or the current boss-war item has a nonzero value in its column 2. Because
    /// boots_chk writes app.boots_time, calling this also refreshes that timer.
    /// </summary>
    int speed_max_chk(GameLib app)
    {
        int chk = 0;
        if (app.sys_save[9] != 0
            || boots_chk(app)
            || bos_war_item_spc_chk(app, 2) > 0)
        {
            chk = 1;
        }
        return chk;
    }
    /// <summary>
    /// Per-tick update of the boots timer. The counter at scr_hensu[1456 + slot] must be positive
    /// for anything to happen. A stopped timer is reloaded from the equipment level times 6. A
    /// running timer ticks down, and each time it runs out one unit of the counter is spent.
    /// </summary>
    void boots_ctrl(GameLib app)
    {
        int wk;
        // scr_hensu[269 + plyIdx] maps the active character to its data slot. The same mapping is
        // used by spike_chk and bos_war_item_get, so all three read and write the same counter at
        // scr_hensu[1456 + slot].
        int oldplyIdx = app.scr_hensu[269 + app.plyIdx];
        if (app.scr_hensu[1456 + oldplyIdx] > 0)
        {
            wk = app.boots_time;
            if (wk > 0)
            {
                // If the equipment check drops to 0 while the timer runs, the timer is cleared at
                // once and no counter unit is spent.
                if (soubi_status_chk(app, app.plyIdx, 0xF000) == 0)
                {
                    wk = 0;
                }
                else
                {
                    wk--;
                    // The unit is charged only on the tick the timer reaches zero, and not while
                    // the boss-war item's column 2 is nonzero. For example, a timer of 1 becomes 0
                    // here, and the counter goes from 4 to 3.
                    if (wk <= 0
                        && bos_war_item_spc_chk(app, 2) == 0)
                    {
                        app.scr_hensu[1456 + oldplyIdx]--;
                        if (app.scr_hensu[1456 + oldplyIdx] < 0)app.scr_hensu[1456 + oldplyIdx] = 0;
                    }
                }
            }
            else
            {
                // Reload: an equipment level of 3 gives 18 ticks. A level of 0 leaves the timer at
                // 0, so the next call tries the reload again.
                wk = soubi_status_chk(app, app.plyIdx, 0xF000);
                wk *= 6;
            }
            app.boots_time = wk;
        }
    }
    /// <summary>
    /// Same reload and clear logic as boots_ctrl, but it never decrements the timer or spends the
    /// counter, so it can be called freely as a query. It reports true while the timer is running
    /// or special command 8 is active. The result is forced to false during message wait state 3 or
    /// a script lock.
    /// </summary>
    bool boots_chk(GameLib app)
    {
        bool spd_flg = false;
        int wk;

        // Nothing is evaluated, and the result stays false, when the slot's counter is 0. The
        // special-command path therefore also needs a positive counter.
        int oldplyIdx = app.scr_hensu[269 + app.plyIdx];
        if (app.scr_hensu[1456 + oldplyIdx] > 0)
        {
            wk = app.boots_time;
            if (wk > 0)
            {
                if (soubi_status_chk(app, app.plyIdx, 0xF000) == 0)
                {
                    wk = 0;
                }
            }
            else
            {
                wk = soubi_status_chk(app, app.plyIdx, 0xF000);
                wk *= 6;
            }
            app.boots_time = wk;

            if (wk > 0 || chk_ply_spc(app, app.plyIdx, 8/*PLAYER_SPCOMMAND_SONCHONO_KUTSU*/)!=0)
            {
                spd_flg = true;
            }
        }

        if(spd_flg)
        {
            // This suppression runs after boots_time has been written, so the timer is still
            // refreshed while the boost is being denied.
            if (app.scr_msg_wait == 3 || Scr_lock_chk(app))
            {
                spd_flg = false;
            }
        }

        return spd_flg;
    }
    /// <summary>
    /// Starts or continues the spike timer. When the timer is idle, starting it costs 5 times the
    /// equipment level from the slot counter. Returns true while the timer runs, or when special
    /// command 6 is active.
    /// </summary>
    bool spike_chk(GameLib app)
    {
        bool atk_flg = false;
        int wk;
        int oldplyIdx = app.scr_hensu[269 + app.plyIdx];

        // A nonzero spike_time on entry means a burst is already running, so the attack flag is
        // set before the countdown below.
        if (app.spike_time == 0)
        {
            wk = soubi_status_chk(app, app.plyIdx, 0xD000);

            if (wk > 0)
            {
                wk *= 5;

                // When the counter can't pay the full cost, wk becomes 0: nothing is deducted and
                // the timer stays idle. With level 2 the cost is 10; a counter of 7 pays nothing,
                // while a counter of 25 drops to 15 and the timer starts at 10.
                if (app.scr_hensu[1456 + oldplyIdx] < wk)
                {
                    wk = 0;
                }
                app.scr_hensu[1456 + oldplyIdx] -= (short)wk;
                if (app.scr_hensu[1456 + oldplyIdx] < 0)
                {
                    app.scr_hensu[1456 + oldplyIdx] = 0;
                }
            }
            app.spike_time = wk;
        }
        else
        {
            atk_flg = true;
        }

        // A timer that was just started is also decremented in the same call, so level 2 reports 9
        // ticks after the first call.
        wk = app.spike_time;
        if (wk > 0)
        {
            // Removing the equipment mid-burst clears the timer at once.
            if (soubi_status_chk(app, app.plyIdx, 0xD000) == 0)
            {
                app.spike_time = wk = 0;
            }
            else
            {
                wk--;
                app.spike_time = wk;
            }
        }

        if (wk > 0 || chk_ply_spc(app, app.plyIdx, 6/*PLAYER_SPCOMMAND_ARE_KATANAYO*/)!=0)
        {
            atk_flg = true;
        }

        return atk_flg;
    }
    /// <summary>
    /// Queues a pre-input move key for the next step once the forced slowdown counter worpWalkOld
    /// has run out. The key is taken from, in order of priority: the remembered input joy_memo, the
    /// live input joy_chk, or the bits converted from the current move direction kdir. The last two
    /// are used only when live or buffered move bits exist.
    /// </summary>
    void srip_spc_key_set(GameLib app)
    {
        long kdir;

        //★事前キー受付カウンタリセット
        app.not_srip_cnt = 0;

        if (app.worpWalkOld <= 0)
        {
            //★キー移動
            kdir = 0;
            // Converts the 8-way direction index into the key bit layout: up 1, down 8, right 64,
            // left 128, with diagonals as ORs. For example, UP_LEFT gives 1|128 = 129. Standing or
            // unknown values give 0 and disable the kdir fallback.
            switch (app.gchr_move_muki[app.plyIdx])
            {
                case -1://STAND
                default:
                    break;
                case 0://RIGHT
                    kdir = 64;
                    break;
                case 1://UP
                    kdir = 1;
                    break;
                case 2://LEFT
                    kdir = 128;
                    break;
                case 3://DOWN
                    kdir = 8;
                    break;
                case 4://UP_RIGHT
                    kdir = (1 | 64);
                    break;
                case 5://UP_LEFT
                    kdir = (1 | 128);
                    break;
                case 6://DOWN_LEFT
                    kdir = (128 | 8);
                    break;
                case 7://DOWN_RIGHT
                    kdir = (8 | 64);
                    break;
            }
            // A joy_memo of -1 means no key is remembered, and nothing is queued at all.
            if (app.joy_memo != -1)
            {
                if ((app.joy_memo & gameSystem.DEF_KEY_MOVE) != 0)
                {
                    // The hold length is KEY_ALL_WORK_IDX divided by the ticks per cell, 60 /
                    // cel_move_cnt. The same formula is used in all three branches.
                    spc_key_set(app, (long)(app.joy_memo & gameSystem.DEF_KEY_MOVE), gameSystem.KEY_ALL_WORK_IDX / (60 / gameSystem.cel_move_cnt), 1);
                    app.joySripKey = 0;

                }
                else if (kdir != 0)
                {
                    // The direction fallback is used only when some move bit is pressed now or was
                    // buffered in joySripKey. joySripKey is cleared whenever a key is queued, so
                    // each buffered key is consumed once.
                    if (((app.joy_chk & gameSystem.DEF_KEY_MOVE) != 0) ||
                        ((app.joySripKey & gameSystem.DEF_KEY_MOVE) != 0)
                        )
                    {
                        if ((app.joy_chk & gameSystem.DEF_KEY_MOVE) != 0)
                        {
                            spc_key_set(app, (long)(app.joy_chk & gameSystem.DEF_KEY_MOVE), gameSystem.KEY_ALL_WORK_IDX / (60 / gameSystem.cel_move_cnt), 1);
                            app.joy = app.joy_chk;
                            app.joySripKey = 0;
                        }
                        else
                        {
                            spc_key_set(app, (long)(kdir & gameSystem.DEF_KEY_MOVE), gameSystem.KEY_ALL_WORK_IDX / (60 / gameSystem.cel_move_cnt), 1);
                            app.joy = kdir;
                            app.joySripKey = 0;
                        }
                    }
                }
            }
        }
    }
    /// <summary>
    /// Snaps a character's pixel position down to a multiple of spd, with spd capped at 60 /
    /// cel_move_cnt. For example, x = 125 with spd 4 leaves remainder 1, so x becomes 124. Both the
    /// draw and object coordinates change, and the fixed-point move position is rebuilt from the
    /// result.
    /// </summary>
    void ply_pos_correct(GameLib app, int num, int spd)
    {
        int spos;
        int sneko;
        if (spd > (60 / gameSystem.cel_move_cnt))spd = (60 / gameSystem.cel_move_cnt);
        spos = app.gchr_x[num] % spd;
        sneko = app.gchr_y[num] % spd;
        if (spos != 0)
        {
            app.gchr_x[num] = app.gchr_object_x[num] -= (short)spos;
            // ply_fmov keeps the integer position shifted into the upper 16 bits. It must be
            // rewritten after every direct edit of gchr_x, or the next fractional move would jump
            // back.
            app.ply_fmov_x[num] = app.gchr_x[num] << 16;
        }
        if (sneko != 0)
        {
            app.gchr_y[num] = app.gchr_object_y[num] -= (short)sneko;
            app.ply_fmov_y[num] = app.gchr_y[num] << 16;
        }
    }
    /// <summary>
    /// Reports which side of chkNum the box of num lies on: 1 below, 3 above, 2 right, 0 left, or
    /// -1 when neither centre line crosses num's box or the boxes overlap along that axis. The
    /// vertical test wins when num spans chkNum's horizontal centre.
    /// </summary>
    sbyte line_hit_chk(GameLib app, int num, int chkNum)
    {
        int xadr1, yadr1, xadr2, yadr2;
        xadr1 = app.gchr_atr_size_x[num] - 1;
        yadr1 = app.gchr_atr_size_y[num] - 1;
        // Centre of chkNum's box. For example, object_x 100 with width 32 gives 116, and num
        // counts as vertically aligned if its x range from gchr_x to gchr_x + width - 1 contains
        // 116.
        xadr2 = app.gchr_object_x[chkNum] + (app.gchr_atr_size_x[chkNum] / 2);
        yadr2 = app.gchr_object_y[chkNum] + (app.gchr_atr_size_y[chkNum] / 2);
        if (app.gchr_x[num] <= xadr2 && app.gchr_x[num] + xadr1 >= xadr2)
        {
            if (app.gchr_y[num] >= (app.gchr_object_y[chkNum] + (app.gchr_atr_size_y[chkNum] - 1)))
            {
                return 1;//num->chkNum:up
            }
            else if (app.gchr_y[num] + yadr1 <= app.gchr_object_y[chkNum])
            {
                return 3;//num->chkNum:down
            }
        }
        else if (app.gchr_y[num] <= yadr2 && app.gchr_y[num] + yadr1 >= yadr2)
        {
            if (app.gchr_x[num] >= (app.gchr_object_x[chkNum] + (app.gchr_atr_size_x[chkNum] - 1)))
            {
                return 2;//num->chkNum:right
            }
            else if (app.gchr_x[num] + xadr1 <= app.gchr_object_x[chkNum])
            {
                return 0;//num->chkNum:left
            }
        }
        return -1;
    }
    /// <summary>
    /// 4-way facing from src to dst. The axis with the larger distance decides, and a tie goes to
    /// the horizontal axis. For example, (0,0) to (3,5) gives 3 (DOWN), and (0,0) to (5,5) gives 0
    /// (RIGHT).
    /// </summary>
    sbyte move_muki_get(GameLib app, short srcX, short srcY, short dstX, short dstY)
    {
        short x, y;
        sbyte muki;
        x = (short)(dstX - srcX);
        y = (short)(dstY - srcY);
        if (x < 0) x *= -1;
        if (y < 0) y *= -1;
        if (x < y)
        {
            if (dstY > srcY)
            {
                muki = 3;//DOWN
            }
            else muki = 1;//UP
        }
        else if (dstX < srcX)
        {
            muki = 2;//LEFT
        }
        else
        {
            muki = 0;//RIGHT
        }
        return muki;
    }
    /// <summary>
    /// 8-way variant. Any movement on both axes gives a diagonal, whatever the ratio, so (0,0) to
    /// (10,1) gives 7 (DOWN_RIGHT). Pure axis moves fall back to the 4-way rule. Identical points
    /// give 0 (RIGHT).
    /// </summary>
    sbyte move_muki_get2(GameLib app, short srcX, short srcY, short dstX, short dstY)
    {
        short x, y;
        sbyte muki;
        x = (short)(dstX - srcX);
        y = (short)(dstY - srcY);
        if (x < 0) x *= -1;
        if (y < 0) y *= -1;
        if (x != 0 && y != 0)
        {
            if (dstY > srcY)
            {
                if (dstX < srcX)
                {
                    muki = 6;//DOWN_LEFT
                }
                else
                {
                    muki = 7;//DOWN_RIGHT
                }
            }
            else if (dstX < srcX)
            {
                muki = 5;//UP_LEFT
            }
            else muki = 4;//UP_RIGHT
        }
        else if (x < y)
        {
            if (dstY > srcY)
            {
                muki = 3;//DOWN
            }
            else muki = 1;//UP
        }
        else if (dstX < srcX)
        {
            muki = 2;//LEFT
        }
        else
        {
            muki = 0;//RIGHT
        }
        return muki;
    }
    /// <summary>
    /// Handles a character entering a fall area. If the current map and cell match a fall-area
    /// entry with a nonzero particle count, it sets up the fall transition: a script request for
    /// character type 0, or a lift flag for other characters. Otherwise it sends the character back
    /// to a stored position, with an HP penalty for type 0, and refreshes its special variables.
    /// </summary>
    void worp_pos_para_set(GameLib app, int num)
    {
        int num2, tmp, f, set, r, i;
        int w;

        int yadr, map;
        int drop_flg = 0;

        int x_max;

        // Characters 0 and 1 with a negative slot mapping are skipped entirely.
        if (num < 2 && app.scr_hensu[269 + num] < 0)
        {
            return;
        }

        if (num == app.old_ply_act_num)
        {
            app.old_ply_act_num = -1;
        }
        
        // Positions are converted to 60-pixel cells. yadr holds the column and set holds the row
        // here, before both are reused for the return position.
        yadr = app.gchr_x[num] / 60;
        set = app.gchr_y[num] / 60;
        // Map key built from two script variables: with 5 and 2 it is (5<<2)|2 = 22, which must
        // equal column 4 of an area entry.
        map = (((app.scr_hensu[299] & 0x3f) << 2) | app.scr_hensu[300]);

        // The first loop only counts entries up to the -1 sentinel. If no area matches, num2 ends
        // equal to that count and the row of fall_worp_tbl at that index is read.
        for (i = 0; fall_area_tbl[i][0] != -1; i++) ;
        for (num2 = 0; num2 < i; num2++)
        {
            if (map == fall_area_tbl[num2][4] &&
                yadr >= fall_area_tbl[num2][0] &&
                set >= fall_area_tbl[num2][1] &&
                yadr <= fall_area_tbl[num2][2] &&
                set <= fall_area_tbl[num2][3] &&
                fall_area_tbl[num2][5] == 0)
            {
                break;
            }
        }
        app.makParCnt = fall_worp_tbl[num2][0];
        // A nonzero scr_hensu[1437] is consumed once here and marks this fall as a drop, which
        // later sets mst_lok_fall for type 0 characters.
        if (app.scr_hensu[1437] != 0)
        {
            app.scr_hensu[1437] = 0;
            //画面振り誤操作防止
            if ((app.scr_hensu[1434] & (int)USER_KEY_BUTTON_MAX) == 0)
            {
                app.scr_hensu[1434] = (short)((int)(app.scr_hensu[1434]) & ~(int)2);
            }
            drop_flg = 1;
        }
        if (app.makParCnt > 0)
        {
            for (i = 0; i < 3; i++)
            {
                app.makParDat[i] = fall_worp_tbl[num2][i + 1];
            }
            // Counts above 3 read a fifth packed column: the low 2 bits go to makParDat[4] and the
            // next 6 bits to makParDat[3]. For example, 13 gives 1 and 3. The count is then fixed
            // at 5. The loop leaves i at 3, so the packed value comes from column 4.
            if (app.makParCnt > 3)
            {
                r = fall_worp_tbl[num2][i + 1];
                i = r & 3;
                x_max = (r >> 2) & 63;
                app.makParDat[3] = (short)x_max;
                app.makParDat[4] = (short)i;
                app.makParCnt = 5;
            }
            if (app.gchr_char_type[num] == 0)
            {
                // When flag 8 is set a character is being carried. The carried index gets the lift
                // flag before old_ply_act_num is dropped.
                if ((app.scr_hensu[1434] & 8) != 0)
                {
                    app.gchr_flg[app.ply_act_num] |= gameSystem.KEY_DIR_2;
                    lift_chr_flg_set(app, app.old_ply_act_num);
                    app.old_ply_act_num = -1;
                }
                // Hands the fall to the script system: the character index goes in variable 11 and
                // request KEY_DIR_MENU in variable 3.
                app.scr_hensu[11] = (short)num;
                app.scr_hensu[3] = KEY_DIR_MENU;
                app.scr_hensu[0] = 1;
                if (drop_flg != 0)
                {
                    app.mst_lok_fall = 1;
                }
            }
            else
            {
                app.gchr_flg[num] |= gameSystem.KEY_DIR_2;
                lift_chr_flg_set(app, num);
            }
        }
        else
        {
            app.ply_ent_flg = 0;
            yadr = app.gchr_make_x[num];
            set = app.gchr_make_y[num];

            // Type 0 characters return to their saved point in scr_hensu[1466/1468 + num] rather
            // than their spawn point. They lose 5% of the slot's value at scr_hensu[1454 + slot],
            // with integer division: 250 gives 12. HP never goes below 1.
            if (app.gchr_char_type[num] == 0)
            {
                app.ply_ent_flg = 3;
                yadr = app.scr_hensu[1466 + num];
                set = app.scr_hensu[1468 + num];

                tmp = 0;
                w = app.scr_hensu[269 + num];
                if (w >= 0 && w < 2)
                {
                    tmp = app.scr_hensu[1454 + w] * 5 / 100;
                }
                app.gchr_hp[num] -= (short)tmp;
                if (app.gchr_hp[num] <= 0)
                {
                    app.gchr_hp[num] = 1;
                }

                // With flag 128 the partner (num + 1) & 1, which swaps 0 and 1, pays the same 5%
                // penalty from its own slot.
                if ((app.scr_hensu[1434] & 128) != 0)
                {
                    f = (num + 1) & 1;
                    w = app.scr_hensu[269 + f];
                    if (w >= 0 && w < 2)
                    {
                        tmp = app.scr_hensu[1454 + w] * 5 / 100;
                        app.gchr_hp[f] -= (short)tmp;
                        if (app.gchr_hp[f] <= 0)
                        {
                            app.gchr_hp[f] = 1;
                        }
                    }
                }
                app.cptDrw |= 2;
                // The controlled character is not moved directly. Its target is stored in
                // worpPos/worpMap and the script state is set to 6. Other characters are
                // teleported at once.
                if (num == app.plyIdx)
                {
                    app.worpPosX = yadr;
                    app.worpPosY = set;
                    app.worpMuki = app.gchr_muki[num];
                    app.worpMap = app.scr_hensu[1464 + app.plyIdx];
                    app.scr_hensu[6] = 6;
                    app.local_map_jmp = -1;
                }
                else
                {
                    gctrl_chara_worp(app, num, (short)yadr, (short)set, app.gchr_muki[num]);
                }
            }
            else
            {
                gctrl_chara_worp(app, num, (short)yadr, (short)set, app.gchr_muki[num]);
            }
            sp_chr_hensu_set(app, num);
        }
	    return;
    }
    /// <summary>
    /// Teleports a character to pixel (chipx, chipy) facing muki and resets the state tied to the
    /// old position: scrolling, damage, the fixed-point position and fall drawing. For characters 0
    /// and 1 it also keeps the saved return points in scr_hensu[1466/1468] and the packed facings
    /// in scr_hensu[1653] in sync. The view and nearby event characters are reset when the warped
    /// character is the one the camera follows.
    /// </summary>
    void gctrl_chara_worp(GameLib app, int num, short chipx, short chipy, short muki)
    {
        int num2;
        short wx, wy, exy, w;

        if (num == app.plyIdx)
        {
            app.ms_lock_cnt = 0;
            //吹き出し初期化
            fukidasi_ctrl(app, -1);
        }
        if (num < 2)
        {
            app.ply_dam[num] = 0;
            app.old_speed = -1;

            if (num == app.plyIdx)
            {
                app.first_suberi_flg = 0;
            }
            app.chr_ptn_lock_wait[num] = 0;
        }

        app.scr_hensu[1434] = (short)((int)app.scr_hensu[1434] & ~32);
        app.next_sroll_init = 2;
        // -9999 together with next_sroll_init = 2 leaves the scroll position unset, so the camera
        // does not pan from the old place.
        app.scr_x = app.scr_y = -9999;
        app.add_scr_x = app.add_scr_y = 0;

        muki &= 0x00ff;
        if (num == app.plyIdx)
        {
            spc_key_init(app);
        }

        app.gchr_x[num] = app.gchr_object_x[num]
            = chipx;
        app.gchr_y[num] = app.gchr_object_y[num]
            = chipy;
        if (num < 2)
        {
            app.ply_fmov_x[num] = app.gchr_x[num] << 16;
            app.ply_fmov_y[num] = app.gchr_y[num] << 16;

            // Flag 2048 chooses the direction: when it is clear, the new position is written into
            // the saved return point; when it is set, the saved return point overrides chipx,
            // chipy and muki.
            if ((app.scr_hensu[1434] & 2048) == 0)
            {
                if (app.ply_ent_flg >= 2)
                {
                    app.scr_hensu[1466 + num] = chipx;
                    app.scr_hensu[1468 + num] = chipy;
                    if (num == 0)
                    {
                        // scr_hensu[1653] packs both facings: character 0 in the low byte and
                        // character 1 in the high byte. For example, 0x0302 with character 1
                        // warping to facing 1 becomes 0x0102.
                        app.scr_hensu[1653] = (short)((app.scr_hensu[1653] & 0xff00) | (((short)muki) & 0x00ff));
                    }
                    else
                    {
                        app.scr_hensu[1653] = (short)((app.scr_hensu[1653] & 0x00ff) | (((((short)muki) & 0x00ff) << 8)));
                    }
                    // Unless flag 2 is set, the other character's return point is also updated, to
                    // the held-back worpPosXSub/YSub and worpMukiSub if they are not -1, or to
                    // this warp's target. num is toggled to the partner and back, and it must be
                    // restored before the code below uses it.
                    if (app.plyIdx == num && (app.scr_hensu[1434] & 2) == 0)
                    {
                        //温存していた方を移動させる
                        w = muki;
                        wx = chipx;
                        wy = chipy;
                        if (app.worpMukiSub != -1)
                        {
                            w = app.worpMukiSub;
                            app.worpMukiSub = -1;
                        }
                        if (app.worpPosXSub != -1)
                        {
                            wx = (short)(app.worpPosXSub);
                            wy = (short)(app.worpPosYSub);
                            app.worpPosXSub = app.worpPosYSub = -1;
                        }
                        num = (num + 1) & 1;
                        app.scr_hensu[1466 + num] = wx;
                        app.scr_hensu[1468 + num] = wy;
                        if (num == 0)
                        {
                            app.scr_hensu[1653] = (short)((app.scr_hensu[1653] & 0xff00) | (((short)w) & 0x00ff));
                        }
                        else
                        {
                            app.scr_hensu[1653] = (short)((app.scr_hensu[1653] & 0x00ff) | (((((short)w) & 0x00ff) << 8)));
                        }
                        app.gchr_muki[num] = app.gchr_move_muki[num] = (sbyte)w;
                        num = (num + 1) & 1;
                    }
                }
            }
            else
            {
                // The saved point is restored for any character except the sub character while
                // flag 2 is set.
                if(num != app.ply_sub_num || (app.scr_hensu[1434] &  2)==0){
                    app.gchr_x[num]=app.gchr_object_x[num]=chipx=app.scr_hensu[1466+num];
                    app.gchr_y[num]=app.gchr_object_y[num]=chipy=app.scr_hensu[1468+num];
                    if(num==0){
                        muki= (short)(app.scr_hensu[1653]&0x00ff);
                    }else{
                        muki= (short)((app.scr_hensu[1653]>>8)&0x00ff);
                    }
                }
            }
        }

        //画面インする時の感じにしたい
        if (app.ply_ent_flg > 0)
        {
            // A warp entered with ply_ent_flg 1 or 2, without flag 2048 or 128, forces 4 ticks of
            // slowdown on the controlled character.
            if (num == app.plyIdx && app.ply_ent_flg <= 2 && (app.scr_hensu[1434] & (2048 + 128)) == 0)
            {
                app.worpWalk = app.worpWalkOld = 4;//ワープ後の強制減速
            }
            if (app.ply_ent_flg < 2)
            {
                if (num==app.plyIdx)
                {
                    if ((app.scr_hensu[1434] & 2048) == 0)
                    {
                        app.scr_hensu[1466 + num] = chipx;
                        app.scr_hensu[1468 + num] = chipy;
                        if (num == 0)
                        {
                            app.scr_hensu[1653] = (short)((app.scr_hensu[1653] & 0xff00) | (((short)muki) & 0x00ff));
                        }
                        else
                        {
                            app.scr_hensu[1653] = (short)((app.scr_hensu[1653] & 0x00ff) | (((((short)muki) & 0x00ff) << 8)));
                        }
                        if ((app.scr_hensu[1434] & 2) == 0)
                        {
                            //温存していた方を移動させる
                            w = muki;
                            wx = chipx;
                            wy = chipy;
                            if (app.worpMukiSub != -1)
                            {
                                w = app.worpMukiSub;
                                app.worpMukiSub = -1;
                            }
                            if (app.worpPosXSub != -1)
                            {
                                wx = (short)(app.worpPosXSub);
                                wy = (short)(app.worpPosYSub);
                                app.worpPosXSub = app.worpPosYSub = -1;
                            }
                            num = (num + 1) & 1;
                            app.scr_hensu[1466 + num] = wx;
                            app.scr_hensu[1468 + num] = wy;
                            if (num == 0)
                            {
                                app.scr_hensu[1653] = (short)((app.scr_hensu[1653] & 0xff00) | (((short)w) & 0x00ff));
                            }
                            else
                            {
                                app.scr_hensu[1653] = (short)((app.scr_hensu[1653] & 0x00ff) | (((((short)w) & 0x00ff) << 8)));
                            }
                            app.gchr_muki[num] = app.gchr_move_muki[num] = (sbyte)w;
                            num = (num + 1) & 1;
                        }
                    }
                    ply_buf_chg(app, chipx, chipy, 0);
                }
            }
            //尻とかは無かった事にする
            app.ply_ent_flg = 0;
        }

        app.gchr_muki[num] = app.gchr_move_muki[num] = (sbyte)muki;
        chr_height_set(app, num);

        // Applies only when the warped character is the one named in scr_hensu[1435]. With
        // scr_hensu[290] set, the view is first switched to the partner, then back to this
        // character. `num + 1 & 1` evaluates as (num + 1) & 1 because + binds tighter than &.
        if (num == app.scr_hensu[1435])
        {
            if (app.scr_hensu[290] != 0)
            {
                app.scr_now_x = app.gchr_x[num + 1 & 1];
                app.scr_now_y = app.gchr_y[num + 1 & 1];
                gctrl_char_view_change(app, num + 1 & 1);
            }
            app.scr_now_x = app.gchr_x[num];
            app.scr_now_y = app.gchr_y[num];
            gctrl_char_view_change(app, num);

            app.player_walk_end_flg = app.player_walk_end_flg_bk;
            app.player_walk_end_flg_bk = 0;
            app.map_rewrite_flg = 1;
            app.view_char = -1;
            app.scr_flg[13]/*KEY_DIR_SC_DN*/ = 0;
            app.flo_ply_sub_flg = 0;
            app.ply_slw_cnt[0] = app.ply_slw_cnt[1] = 0;
            if (app.mag_atk_cnt > 0)
            {
                app.mag_atk_cnt = 0;
            }
            app.cptDrw |= 2;
            if (app.ply_efe_num == 5)
            {
                app.worpWalk = app.worpWalkOld = 0;
            }

            if (app.scr_flg[gameSystem.KEY_DIR_3] != 0)
            {
                app.scr_flg[gameSystem.KEY_DIR_3] = 0;
            }

            // Type 1 event characters with bit 1 set go back to their spawn point, unless
            // scr_flg[KEY_DIR_1] is set. The loop runs from the highest index down.
            for (num2 = app.eveChrCnt - 1; num2 >= 0; num2--)
            {
                if (app.gchr_char_type[num2] == 1 && app.scr_flg[gameSystem.KEY_DIR_1] == 0)
                {
                    if ((app.gchr_flg[num2] & 1) != 0)
                    {
                        app.gchr_x[num2] = app.gchr_object_x[num2] = app.gchr_make_x[num2];
                        app.gchr_y[num2] = app.gchr_object_y[num2] = app.gchr_make_y[num2];
                        chr_height_set(app, num2);
                    }
                }

            }
            for (num2 = 0; num2 < 1; num2++)
            {
                app.tama_flg[num2] = 0;
            }
        }
        // Character 0 also moves whatever it carries. The carried character is placed under it at
        // y + 8 - (its height - 1); for example, y 100 and height 16 give 93. It faces down (3)
        // unless it is character 1, which takes the warp facing.
        if (num == 0)
        {
            if (app.scr_hensu[1435] == 0)
            {
                app.ply_efe_num = app.ply_efe_cnt = -1;
                app.gchr_flg[num] &= ~(int)0x00080000;
            }
            if (app.old_ply_act_num != -1)
            {
                app.scr_hensu[1434] |= 8;
                app.ply_act_num = app.old_ply_act_num;
                app.old_ply_act_num = -1;
            }
            if ((app.scr_hensu[1434] & gameSystem.KEY_DIR_SC_UP) != 0)
            {
                if (app.ply_act_num > 0)
                {
                    //足元の処理
                    exy = (short)(app.gchr_y[num] + 8 - (app.gchr_atr_size_y[app.ply_act_num] - 1));
                    app.gchr_x[app.ply_act_num] = app.gchr_object_x[app.ply_act_num] = chipx;
                    app.gchr_y[app.ply_act_num] = app.gchr_object_y[app.ply_act_num] = exy;
                    if (app.ply_act_num != 1)
                    {
                        muki = 3;
                    }
                    app.gchr_muki[app.ply_act_num] = app.gchr_move_muki[app.ply_act_num] = (sbyte)muki;
                    if (app.ply_act_num < 2)
                    {
                        app.ply_fmov_x[app.ply_act_num] = (app.gchr_x[app.ply_act_num] << 16);
                        app.ply_fmov_y[app.ply_act_num] = (app.gchr_y[app.ply_act_num] << 16);
                        app.ply_fmov_muki[app.ply_act_num] = (sbyte)app.gchr_muki[app.ply_act_num];
                    }
                }
                else if (app.old_ply_act_num == -1)
                {
                    // Nothing is carried, so flags 4, 8 and 1024 (1036) are cleared together.
                    app.scr_hensu[1434] = (short)((int)(app.scr_hensu[1434]) & ~1036);
                }
                else
                {
                    app.scr_hensu[1434] |= 8;
                    app.ply_act_num = app.old_ply_act_num;
                    app.old_ply_act_num = -1;
                }
            }
        }
        if (app.draw_fall_line != 0)
        {
            app.draw_fall_line = 0;
            app.draw_chr_zoom = 100;
            app.chr_eve_num = app.chr_eve_num_sub = app.chr_eve_fal_siz = -1;

            if (num < 2)
            {
                app.draw_fall_line_fall[num] = 0;
                app.draw_chr_zoom_fall[num] = 100;
            }
        }
        app.now_chr_worp_flg = 1;
        if (num == app.plyIdx)
        {
            map_top_obj_chk(app);
        }
    }
    /// <summary>
    /// Returns the highest-indexed character other than num that passes chk_scr_area, is alive,
    /// lacks flag KEY_DIR_18, and lies closer to (x, y) than num's width minus KEY_DIR_2, by
    /// sub_dis_get_light. Returns -1 when the loop finds none.
    /// </summary>
    int chr_touch_chk(GameLib app, int num, short x, short y)
    {
        int ldis;
        int idx;

        for (idx = app.eveChrCnt - 1; idx >= 0; idx--)
        {
            if (idx == num)
            {
                continue;
            }
            if (chk_scr_area(app, idx, app.gchr_x[idx], app.gchr_y[idx], 0, 0) && gchr_chk_life(app, idx) && (app.gchr_flg[idx] & gameSystem.KEY_DIR_18) == 0)
            {
                ldis = sub_dis_get_light(app, x, y, app.gchr_x[idx], app.gchr_y[idx]);
                if (ldis < (app.gchr_atr_size_x[num] - gameSystem.KEY_DIR_2))
                {
                    break;
                }
            }
        }
        return idx;
    }
    /// <summary>
    /// Stops a scripted move loop for num, if one exists, by jumping its index to the end. It also
    /// aligns the object position and the fixed-point position to where the character stands now,
    /// so no leftover step is applied.
    /// </summary>
    void move_lop_end_set(GameLib app, int num)
    {
        int num2;
        num2 = move_chr_chk(app, num);
        if (num2 >= 0)
        {
            //座標を補正
            app.move_pos_idx[num2] = app.move_pos_cnt[num2];
            app.gchr_object_x[num] = app.gchr_x[num];
            app.gchr_object_y[num] = app.gchr_y[num];
            app.move_lop_flg[num2] = 0;
            app.move_lop_chr = -1;
            if (num < 2)
            {
                app.ply_fmov_x[num] = (app.gchr_x[num] << 16);
                app.ply_fmov_y[num] = (app.gchr_y[num] << 16);
            }
        }
    }
    /// <summary>
    /// Mode 0 is the version that actually starts the event.
    /// </summary>
    bool gctrl_Scr_event_go_chk(GameLib app, short ev_num)
    {
        return gctrl_Scr_event_go_chk_sub(app, ev_num, 0);
    }
    /// <summary>
    /// Checks whether event character ev_num has a runnable script at the player start base.
    /// scr_move_flg is set to 4 even when the result is false. Any nonzero mode only reports
    /// whether the event could start; mode 0 also commits the script variables and locks the event
    /// flag. The player's object position is saved to scr_hensu[1448/1450 + plyIdx] before the
    /// lookup.
    /// </summary>
    bool gctrl_Scr_event_go_chk_sub(GameLib app, short ev_num, sbyte mode)
    {
        int pter, pat, sub;
        bool bRet = false;
        app.scr_move_flg = 4;
        if ((app.gchr_flg[ev_num] & 0x20000000) == 0//非表示じゃない
            && app.scr_flg[KEY_DIR_22] == 0//イベント実行中じゃない
            && app.scr_hensu[3] == 0
            && app.gchr_char_type[ev_num] != 1)
        {
            app.scr_hensu[2] = app.scr_hensu[gameSystem.KEY_DIR_1];
            app.scr_hensu[10] = ev_num;
            app.scr_hensu[1448 + app.plyIdx] = app.gchr_object_x[app.plyIdx];
            app.scr_hensu[1450 + app.plyIdx] = app.gchr_object_y[app.plyIdx];
            pter = scr_action_chk_sub(app, app.scr_label[app.scr_hensu[gameSystem.KEY_DIR_1]], tbl_make_base[1], tbl_make_makFlg[1], mode);//プレイヤーの起動ベース
            if (pter >= 0)
            {
                // The byte after the found pointer is the event type. Type 0 means no event. Type
                // KEY_DIR_8 also needs eve_msg_go_chk to pass, and type 4 clears the particle
                // count unless set_par_flg is set.
                pat = get_byte_code(app, pter + 1);
                if (pat != 0)
                {
                    sub = 1;
                    if (pat == gameSystem.KEY_DIR_8 && !eve_msg_go_chk(app))
                    {
                        sub = 0;
                    }
                    if (sub == 1)
                    {
                        if(pat == 4 && app.set_par_flg == 0)
                        {
                            app.makParCnt = 0;
                        }
                        if (mode == 0)
                        {
                            app.movKey = 0;
                            app.eve_chr_num = ev_num;
                            app.scr_hensu[3] = (short)pat;
                            app.scr_hensu[0] = 2;
                            app.scr_flg[KEY_DIR_22] = 1;
                            app.scr_hensu[1438] = (short)app.plyIdx;
                            scr_eve_move_suikomi_init(app);
                            app.scr_msg_next_cnt = 0;
                        }
                        bRet = true;
                    }
                }
            }
        }
        return bRet;
    }
    /// <summary>
    /// Tests whether the pickup point (x, y), shifted by KEY_DIR_SC_UP on both axes, falls inside
    /// the controlled character's box, with both edges included. Values with bit 0x4000 are
    /// boss-war items indexed by the low 12 bits, so 0x4003 gives 3. All others index item_dat_tbl.
    /// </summary>
    void ply_getItem_chk(GameLib app, int num, int x, int y, int item)
    {
        int atc, trap;
        x += KEY_DIR_SC_UP;
        y += KEY_DIR_SC_UP;
        if (x >= app.gchr_x[app.plyIdx] && x <= app.gchr_x[app.plyIdx] + app.gchr_atr_size_x[app.plyIdx] &&
            y >= app.gchr_y[app.plyIdx] && y <= app.gchr_y[app.plyIdx] + app.gchr_atr_size_y[app.plyIdx])
        {
            if ((item & (int)0x00004000) != 0)
            {
                item &= 0x00000fff;
                bos_war_item_get(app, item);
                snd_req_sub(app, 10, 1);
                app.itemDspCnt[num] = 0;
            }
            else
            {
                trap = item_dat_tbl[item][0];

                // Items whose first column has the KEY_DIR_2 bit only reset selUse. Other items go
                // through item_chk and script request 59.
                if ((trap & (int)gameSystem.KEY_DIR_2) != 0)
                {
                    atc = item_dat_tbl[item][2];
                    app.selUse = 0;
                }
                else
                {
                    item_chk(app, item, 1);
                    app.scr_hensu[3] = 59;
                    app.scr_hensu[0] = 1;
                }
                snd_req_sub(app, 10, 1);
                app.itemDspCnt[num] = 0;
            }
        }
    }
    void bos_war_item_init(GameLib app)
    {
        app.bosWarItemGetNum = -1;
        app.bosWarItemGetTim = app.bosWarItemGetTimMax = 0;
    }
    /// <summary>
    /// Applies boss-war item entry item. Column 9 is the effect duration; 0 or less clears any
    /// timed effect. Column 7 heals a percentage of the slot value at scr_hensu[1454 + slot].
    /// Column 8 raises or lowers the counter at scr_hensu[1456 + slot] by a percentage of
    /// scr_hensu[1458 + slot].
    /// </summary>
    void bos_war_item_get(GameLib app, int item)
    {
        int time, wok;

        //効果時間
        time = (bos_war_item_stat_tbl[item][9]);
        if (time > 0)
        {
            app.bosWarItemGetNum = (short)item;
            app.bosWarItemGetTim = app.bosWarItemGetTimMax = (short)time;
        }
        else
        {
            bos_war_item_init(app);
        }

        //回復
        wok = bos_war_item_stat_tbl[item][7];
        if (wok != 0)
        {
            if (wok > 0)
            {
                int pls, oldplyIdx, map, swk, swk2;
                int flg = 0;
                pls = wok;
                oldplyIdx = app.plyIdx;
                map = app.scr_hensu[269 + oldplyIdx];
                // Healing runs only when HP is below that value and is capped to it. For example,
                // with 200 and 30%, the heal is 60; at HP 180 it is cut to 20, giving 200. The new
                // HP is also copied to scr_hensu[1452 + slot].
                if (map >= 0 && map < 2)
                {
                    short Swok = app.scr_hensu[1454 + map];
                    swk = Swok;
                    wok = Swok;
                    if (app.gchr_hp[oldplyIdx] < swk)
                    {
                        wok = wok * pls / 100;
                        swk2 = app.gchr_hp[oldplyIdx];
                        if (swk2 + wok > swk)
                        {
                            wok = swk - swk2;
                        }
                        swk2 += wok;
                        app.gchr_hp[oldplyIdx] = (short)swk2;
                        app.scr_hensu[1452 + map] = app.gchr_hp[oldplyIdx];
                        flg = 1;
                    }
                }
                if (flg != 0)
                {
                    snd_req_sub(app, gameSystem.KEY_DIR_8, 1);
                }
            }
        }

        //ショットアップ
        wok = bos_war_item_stat_tbl[item][8];
        if (wok != 0)
        {
            if (wok > 0)
            {
                int oldplyIdx, _in, swk, swk2, plsswk;
                int flg = 0;
                plsswk = wok;
                oldplyIdx = app.plyIdx;
                _in = app.scr_hensu[269 + oldplyIdx];
                if (_in >= 0 && _in < 2)
                {
                    short Swok = app.scr_hensu[1458 + _in];
                    swk2 = Swok;
                    wok = Swok;
                    if (app.scr_hensu[1456 + _in] < swk2)
                    {
                        wok = wok * plsswk / 100;
                        swk = app.scr_hensu[1456 + _in];
                        if (swk + wok > swk2)
                        {
                            wok = swk2 - swk;
                        }
                        swk += wok;
                        app.scr_hensu[1456 + _in] = (short)swk;
                        flg = 1;
                    }
                }
                if (flg != 0)
                {
                    snd_req_sub(app, gameSystem.KEY_DIR_8, 1);
                }
            }
            else
            {
                int oldplyIdx, _out, swk, plsswk;
                int flg = 0;
                // A negative column 8 drains instead. For example, -25 with a limit of 40 removes
                // 10, and the counter never goes below 0.
                plsswk = wok * -1;
                oldplyIdx = app.plyIdx;
                _out = app.scr_hensu[269 + oldplyIdx];
                if (_out >= 0 && _out < 2 && app.scr_hensu[1456 + _out] > 0)
                {
                    wok = app.scr_hensu[1458 + _out];
                    wok = wok * plsswk / 100;
                    swk = app.scr_hensu[1456 + _out];
                    swk -= wok;
                    if (swk < 0)
                    {
                        swk = 0;
                    }
                    app.scr_hensu[1456 + _out] = (short)swk;
                    flg = 1;
                }
                if (flg != 0)
                {
                    snd_req_sub(app, gameSystem.KEY_DIR_8, 1);
                }
            }
        }
    }
    /// <summary>
    /// The timed effect counts only while the timer is positive and no message wait state 3 or
    /// script lock is active, so those pauses freeze both the countdown and the gauge.
    /// </summary>
    int bos_war_item_ctrl_now(GameLib app)
    {
        int ret = 0;
        if (app.bosWarItemGetTim > 0 && app.scr_msg_wait != 3 && !Scr_lock_chk(app))
        {
            ret = 1;
        }
        return ret;
    }
    void bos_war_item_ctrl(GameLib app)
    {
        if (bos_war_item_ctrl_now(app)!=0)
        {
            app.bosWarItemGetTim--;
            if (app.bosWarItemGetTim <= 0)
            {
                bos_war_item_init(app);
            }
        }
    }
    void bos_war_item_ckpt_draw(GameLib app)
    {
        if (bos_war_item_ctrl_now(app)!=0)
        {
            int sx, sy, px, py, srcx, srcy, srcw, srch, texw, texh, cutw, item, icon, dx, nameIdx;
            int posMsgY = 75;
            // Icon scale, icon cell cut and text offset are all derived from KEY_DIR_22 and
            // posMsgY 75.
            texw = 72 * posMsgY / gameSystem.KEY_DIR_22 * 1;
            texh = 72 * posMsgY / gameSystem.KEY_DIR_22 * 1;
            cutw = gameSystem.KEY_DIR_22 * posMsgY / 100 + 4;

            int msg_offsetX = (gameSystem.KEY_DIR_22 * posMsgY / 100) - 8;
            srcw = gameSystem.USER_KEY_BUTTON_MAX;
            srch = 4;
            sx = ((screen_width - srcw + cutw) / 2);
            sy = (screen_height - gameSystem.KEY_DIR_10);
            // The bar fill is the remaining time scaled to srcw pixels, with integer division at
            // both steps. It is kept at least 1 pixel while any time remains, so a nearly expired
            // effect is still visible.
            dx = (app.bosWarItemGetTim * gameSystem.SYS_KEY_BUTTON_ON / (app.bosWarItemGetTimMax * gameSystem.SYS_KEY_BUTTON_ON / srcw));
            if (app.bosWarItemGetTim > 0 && dx == 0)
            {
                dx = 1;
            }
            // The bar is drawn as a white frame 2 pixels larger on each side, then the filled cyan
            // part, then the black remainder.
            __setColor(app, (0xff << 16) | (0xff << 8) | 0xff);
            _fillRect(sx - 2, sy - 2, srcw + 4, srch + 4);
            __setColor(app, 0x00ffff);
            _fillRect(sx, sy, dx, srch);
            __setColor(app, 0);
            _fillRect((sx + dx), sy, (srcw - dx), srch);

            item = app.bosWarItemGetNum;
            dx = 2;
            nameIdx = 7;
            // Column 10 selects the icon in a 7-column sheet of KEY_DIR_22-pixel cells. Icon 9 is
            // column 2, row 1.
            icon = bos_war_item_stat_tbl[item][10];
            srcx = ((icon % nameIdx) * gameSystem.KEY_DIR_22);
            srcy = ((icon / nameIdx) * gameSystem.KEY_DIR_22);
            px = (sx - cutw);
            py = (sy - msg_offsetX + srch);

            SprReq(shared_data.sys_tex_font[dx], px, py, srcx, srcy, gameSystem.KEY_DIR_22, gameSystem.KEY_DIR_22, 0, 0, texw, texh, 0, -1, 0);

            __setColor(app, (0xff << 16) | (0xff << 8) | 0xff);

            // A negative name index skips the label.
            icon = bos_war_item_stat_tbl[item][gameSystem.KEY_DIR_SC_UP];
            if (icon >= 0)
            {
                sy = (sy - gameSystem.KEY_DIR_18);
                _drawString(bos_war_item_name_tbl[icon], sx, sy);
            }
        }
    }
    /// <summary>
    /// Returns column chk_item_work of the active boss-war item. Only items 0 to 4 are looked up;
    /// any other number, including -1 for none, gives 0.
    /// </summary>
    int bos_war_item_spc_chk(GameLib app, int chk_item_work)
    {
        int map;
        int ret = 0;

        map = app.bosWarItemGetNum;
        if (map >= 0 && map < 5)
        {
            ret = bos_war_item_stat_tbl[map][chk_item_work];
        }

        return ret;
    }
    /// <summary>
    /// Scales dmg by the item's percentage in that column: 40 with 25 gives 50. A negative value
    /// lowers it, and the result is clamped at 0, so 40 with -150 gives 0. Without a value, dmg is
    /// returned unchanged.
    /// </summary>
    int bos_war_item_spc_calc(GameLib app, int dmg, int chk_item_work)
    {
        int pls;
        pls = bos_war_item_spc_chk(app, chk_item_work);
        if (pls != 0)
        {
            dmg += dmg * pls / 100;
            if (dmg < 0)
            {
                dmg = 0;
            }
        }
        return dmg;
    }
}
