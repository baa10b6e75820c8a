/*
 * Covers several jobs that share app state: finishing a review jump, preparing the menu for a
 * kakin screen, rolling weapons from the gatya tables, and animating the map's top-layer objects
 * and the title screen. The kakin point total is kept in app.kakin_hensu at offset 0;
 * kakin_point_add clamps it, saves it and then passes it on through kakin_point_update. gatya_play
 * calls gatya_item_generate, which fills a short array with item, attack, option count and option
 * pairs, then stores the weapon, charges points and saves. Map top objects use a 400-slot pool of
 * parallel arrays: map_top_obj_init clears it and calls map_top_obj_chk, map_top_obj_make claims a
 * free slot, and map_top_obj_draw spawns, moves, removes and draws objects each frame. Positions
 * in that pool and in the title background are fixed-point values scaled by 65535.
 */
using UnityEngine;
using UnityEngine.UI;
using System;

public partial class gameSystem{
    /// <summary>
    /// Opens the market URL, clears review_flg and persists sys_save and kakin_hensu. The scr_flg,
    /// scr_hensu and cptDrw changes are made only when app.title_jump is 0, and the analytics index
    /// sent depends on the same test.
    /// </summary>
    void review_jump_set(GameLib app){
        Application.OpenURL("market://details?id=YOUR_APP_ID");
        app.review_flg = 0;
        back_draw_cnt = 3;
        if (app.title_jump == 0) {
            app.scr_flg[185] = 1;
        }
        // The flag is set before data_idx_save so that the same save writes it out.
        app.sys_save[KEY_DIR_18] = 1;
        data_idx_save(app, app.sys_save, 0, 0, SYS_KEY_BUTTON_ON);
        // Writes the whole kakin_hensu array, unlike kakin_point_add, which writes only the first
        // 20 entries; the point total is then pushed out from the saved value.
        data_idx_save_short(app, app.kakin_hensu, 6, 0, app.kakin_hensu.Length);
        kakin_point_update(app);
        if (app.title_jump == 0) {
            // A value of 9 in scr_hensu[277] is replaced by the pair 276 = 1, 277 = 0; any other
            // value leaves both entries alone.
            if (app.scr_hensu[277] == 9) {
                app.scr_hensu[276] = 1;
                app.scr_hensu[277] = 0;
            }
            // Clears only bit 0x4000000 of cptDrw and keeps every other bit.
            app.cptDrw &= ~0x4000000;
        }
        if (app.title_jump != 0) {
            analytics_send_idx(app, KEY_DIR_ALL, 1);
        } else {
            analytics_send_idx(app, 57, 1);
        }
    }
    /// <summary>
    /// Mode 0 marks a review request through review_flg, and any other mode is kept in
    /// kakin_jump_flg, with mode 3 also setting kakin_point_henkou. The three sel copies come first
    /// because selSys and selGrp are reset to 0 below when kakin_shop_flg is 0.
    /// </summary>
    void kakin_menu_save_init(GameLib app, short mode) {
        app.selOpt = app.selSys;
        app.selUse = app.selGrp;
        app.selSubMnu = app.selAsk;

        if (mode == 0) {
            app.review_flg = 1;
        } else {
            app.kakin_jump_flg = mode;
            if (mode == 3) {
                kakin_point_henkou = true;
            }
        }
        // With kakin_shop_flg at 0, the player's position and facing go to scr_hensu[294], [295]
        // and [1110], three scr_hensu values go to keep_msg_game, and the menu cursor and item-use
        // fields are reset (-1 for positions and use slots) before menu_save_init runs. Otherwise
        // only menu_save_init runs and the flag becomes 2.
        if (app.kakin_shop_flg == 0) {
            app.selMnu = 10;
            app.selSys = 0;
            app.not_flip_cnt = 2;
            app.scr_hensu[294] = app.gchr_object_x[app.plyIdx];
            app.scr_hensu[295] = app.gchr_object_y[app.plyIdx];
            app.scr_hensu[1110] = app.gchr_muki[app.plyIdx];
            app.keep_msg_game[0] = app.scr_hensu[276];
            app.keep_msg_game[1] = app.scr_hensu[277];
            app.keep_msg_game[2] = app.scr_hensu[7];
            app.mnuFlg = KEY_DIR_SHARP;
            // The player count is cast to sbyte, so a value above 127 would wrap.
            app.player_max = (sbyte)(player_num_get(app));
            app.map_name_pha = 0;
            app.itemIdxSta = 0;
            app.itemIdx = 0;
            app.show_stat_sel = 0;
            app.show_chr = 0;
            app.selGrp = 0;
            app.selCurPos = -1;
            app.selCurSubPos = -1;
            app.item_use_mode = 0;
            app.use_item_num = -1;
            app.use_item_chr = -1;
            app.sub_cock_draw_cancel_flg = 0;

            menu_save_init(app);
            app.sftKeyChg = 0;
        } else {
            menu_save_init(app);
            app.kakin_shop_flg = 2;
        }
    }
    /// <summary>
    /// Only positive amounts reach kakin_point_add, so zero and negative values change nothing
    /// here; gatya_play lowers the total directly through sint_add instead.
    /// </summary>
    void kakin_point_set(GameLib app, int setPoint) {
        if (setPoint > 0){
            kakin_point_add( app, setPoint ) ;
        }
    }
    /// <summary>
    /// Reads the total from offset 0, adds to it and caps the sum at 99999. For example, 99990 + 50
    /// is stored as 99999.
    /// </summary>
    void kakin_point_add(GameLib app, int addPoint) {
        int point = sint_get(app, app.kakin_hensu, 0);
        point += addPoint;

        if (point > 99999) {
            point = 99999;
        }
        sint_set(app, app.kakin_hensu, 0, point);
        // Saves the first 20 shorts of kakin_hensu, and only then sends the new value out, so the
        // value sent matches the stored one.
        data_idx_save_short(app, app.kakin_hensu, 6, 0, 20);
        kakin_point_update(app);
    }
    void kakin_point_update(GameLib app) {
        int point = sint_get(app, app.kakin_hensu, 0);
        Binding.user_priritec_point_update(point);
    }
    /// <summary>
    /// Rolls one weapon for a rank. A weighted pick over gatya_rare_tbl[0][rank] chooses a row i,
    /// an item comes from gatya_item_tbl[rank][i], and up to gatya_op_num_tbl[rank] options are
    /// drawn from three pools. Each chosen option id is removed from all three pools so it cannot
    /// repeat. The result goes into wep_data, and the row index i is returned.
    /// </summary>
    int gatya_item_generate(GameLib app,int rank,short[] wep_data){
        int i, j, n;
        int sel;
        int rnd, rnd2;
        int wep_no;
        short wep_item;
        short wep_atk;
        short swap;
        int op_num;
        // Holds up to four options, each stored as an id and a level.
        short[,] wep_op = new short[4, 2];
        // Working copies of the three option pools for this rank, ten slots each, with -1 marking
        // an empty slot; op_tmp_num holds how many live ids each pool has.
        short[,] op_tmp = {
            {
                -1,-1,-1,-1,-1,-1,-1,-1,-1,-1
            },
              {
                  -1,-1,-1,-1,-1,-1,-1,-1,-1,-1
              },
              {
                  -1,-1,-1,-1,-1,-1,-1,-1,-1,-1
              }
        };
        int[] op_tmp_num = new int[3];
        // Weighted pick by subtraction. Each weight is taken from rnd until rnd is below the
        // current weight. For example, with weights {70,25,5} and rnd 80: 80 is not below 70, so
        // rnd becomes 10; 10 is below 25, so i is 1.
        rnd = srnd_i( app, 1, 100);
        for (i = 0; i < gatya_rare_tbl[0][rank].Length ; i++) {
            if (rnd < gatya_rare_tbl[0][rank][i]) {
                break;
            }
            rnd -= gatya_rare_tbl[0][rank][i];
        }
        op_num = gatya_item_tbl[rank][i].Length;
        // For a rank other than 0 while scr_hensu[20] is below 210, op_num counts only the items
        // whose item_dat_tbl[..][1] is below 2, or below 3 once scr_hensu[20] is 130 or more. The
        // pick below uses the srnd_i result directly as an index into the row, so this count
        // limits how far into the row the pick can reach.
        if (rank != 0) {
            if (app.scr_hensu[20] < 210) {
                op_num = 0;
                wep_no = 2;
                if (app.scr_hensu[20] >= 130) {
                    wep_no = 3;
                }
                for (j = 0; j < gatya_item_tbl[rank][i].Length; j++) {
                    if (item_dat_tbl[gatya_item_tbl[rank][i][j]][1] < wep_no) {
                        op_num++;
                    }
                }
            }
        }
        rnd = srnd_i(app, 1, op_num);
        // The item depends on the row, while the base attack depends only on rank and row.
        wep_item = gatya_item_tbl[rank][i][rnd];
        wep_atk = gatya_atk_tbl[rank][i];
        // Each pool is copied from gatya_op_tbl[rank][j] and padded with -1 up to ten entries;
        // entries past the tenth are not copied.
        for (j = 0; j < 3; j++) {
            op_num = gatya_op_tbl[rank][j].Length;
            op_tmp_num[j] = 0;
            for (int k = 0; k < 10; k++) {
                if (k < op_num) {
                    op_tmp[j, k] = gatya_op_tbl[rank][j][k];
                    op_tmp_num[j]++;
                } else {
                    op_tmp[j, k] = -1;
                }
            }
        }
        // wep_no is reused here as the count of options actually made.
        wep_no = 0;
        // Each try rolls a pool j by cumulative weight over gatya_rare_tbl[1][rank]. If rnd passes
        // every weight, the try adds nothing, so the final count can be lower than
        // gatya_op_num_tbl[rank].
        for (n = 0; n < gatya_op_num_tbl[rank]; n++) {
            rnd = srnd_i(app, 1, 100);
            for (j = 0; j < gatya_rare_tbl[1][rank].Length; j++) {
                if (rnd < gatya_rare_tbl[1][rank][j]) {
                    rnd2 = srnd_i(app, 1, op_tmp_num[j]);
                    wep_op[wep_no, 0] = op_tmp[j, rnd2];
                    op_num = op_tmp[j, rnd2];
                    // rnd is reused as a search index. Every pool that holds the chosen id has
                    // that entry set to -1 and moved to the end by swaps, and its count drops by
                    // one, so live ids stay packed at the front. For example, {5,8,9} with id 8
                    // becomes {5,9,-1} with a count of 2.
                    for (sel = 0; sel < 3; sel++) {
                        for (rnd = 0; rnd < op_tmp_num[sel]; rnd++) {
                            if (op_tmp[sel, rnd] == op_num) {
                                break;
                            }
                        }
                        if (rnd < op_tmp_num[sel]) {
                            op_tmp[sel, rnd] = -1;
                            for (; rnd < op_tmp_num[sel] - 1; rnd++) {
                                swap = op_tmp[sel, rnd];
                                op_tmp[sel, rnd] = op_tmp[sel, rnd + 1];
                                op_tmp[sel, rnd + 1] = swap;
                            }
                            op_tmp_num[sel]--;
                        }
                    }
                    // The level comes from the same kind of weighted pick over
                    // gatya_rare_tbl[2][rank]. If no weight matches, the level stays 0 from the
                    // freshly allocated wep_op.
                    rnd = srnd_i(app, 1, 100);
                    for (sel = 0; sel < gatya_rare_tbl[2][rank].Length; sel++) {
                        if (rnd < gatya_rare_tbl[2][rank][sel]) {
                            wep_op[wep_no, 1] = gatya_op_lv_tbl[rank][sel];
                            break;
                        }
                        rnd -= gatya_rare_tbl[2][rank][sel];
                    }
                    // For option id KEY_DIR_8 the level is divided by 4 using integer division,
                    // with a floor of 1. For example, 10 becomes 2 and 3 becomes 1.
                    if (wep_op[wep_no, 0] == KEY_DIR_8) {
                        wep_op[wep_no, 1] /= 4;
                        if (wep_op[wep_no, 1] == 0) {
                            wep_op[wep_no, 1] = 1;
                        }
                    }
                    wep_no++;
                    break;
                }
                rnd -= gatya_rare_tbl[1][rank][j];
            }
        }
        // The output layout is [0] item, [1] attack, [2] option count, then id/level pairs from
        // index 3; unused pairs are set to -1. For example, with two options and a length of 11,
        // indexes 3 to 6 hold data and 7 to 10 hold -1.
        wep_data[0] = wep_item;
        wep_data[1] = wep_atk;
        wep_data[2] = (short)wep_no;
        j = 0;
        for (n = 3; n < wep_data.Length; n += 2) {
            if (j < wep_no) {
                wep_data[n] = wep_op[j, 0];
                wep_data[n + 1] = wep_op[j, 1];
                j++;
            } else {
                wep_data[n] = -1;
                wep_data[n + 1] = -1;
            }
        }
        return i;
    }
    /// <summary>
    /// Mode 1 rolls rank 0 and calls item_chk(app, 319, 0). Any other mode rolls rank selOpt + 1
    /// and subtracts gatya_price_tbl[selOpt] from the kakin total. When test_flg is true, only the
    /// roll happens: nothing is drawn, stored, charged or saved, and ret_wep_idx is -1.
    /// </summary>
    short gatya_play(GameLib app, byte mode, out int ret_wep_idx, bool test_flg) {
        long nowTime;
        short rare;
        if (test_flg == false) {
            draw_2d_req_init(app);
            if (mode == 1) {
                rare = (short)gatya_item_generate(app, 0, app.generate_data);
                item_chk(app, 319, 0);
                analytics_send_idx(app, 66, 1);
            } else {
                rare = (short)gatya_item_generate(app, app.selOpt + 1, app.generate_data);
                sint_add(app, app.kakin_hensu, 0, gatya_price_tbl[app.selOpt] * -1);
                analytics_send_idx(app, 67 + app.selOpt, 1);
            }
            // The returned row index is added to a base pattern number, and the base depends on
            // japan.
            if (japan) {
                draw_2d_req(app, 505 + rare, 480 + screen_ofx, 320 + screen_ofy);
            } else {
                draw_2d_req(app, 509 + rare, 480 + screen_ofx, 320 + screen_ofy);
            }
            // Passes the attack and as many option pairs as generate_data[2] gives. A count of 0,
            // or above 3, falls to the last branch, which passes all four pairs, including -1
            // entries.
            if (app.generate_data[2] == 1) {
                ret_wep_idx = add_have_wep_item(app, app.generate_data[0], 0, new short[]{
                    app.generate_data[1], app.generate_data[3], app.generate_data[4]
                });
            } else if (app.generate_data[2] == 2) {
                ret_wep_idx = add_have_wep_item(app, app.generate_data[0], 0, new short[]{
                    app.generate_data[1], app.generate_data[3], app.generate_data[4],
                    app.generate_data[5], app.generate_data[6]
                });
            } else if (app.generate_data[2] == 3) {
                ret_wep_idx = add_have_wep_item(app, app.generate_data[0], 0, new short[]{
                    app.generate_data[1], app.generate_data[3], app.generate_data[4],
                    app.generate_data[5], app.generate_data[6], app.generate_data[7],
                    app.generate_data[8]
                });
            } else {
                ret_wep_idx = add_have_wep_item(app, app.generate_data[0], 0, new short[]{
                    app.generate_data[1], app.generate_data[3], app.generate_data[4],
                    app.generate_data[5], app.generate_data[6], app.generate_data[7],
                    app.generate_data[8], app.generate_data[9], app.generate_data[10]
                });
            }
            // The game time is read before startGameTime is reset.
            nowTime = now_get_game_time(app);
            app.startGameTime = currentTimeMillis();
            // Saves to slot sys_save[4] when it is below 3, otherwise to sys_save[4] + 1, and then
            // always also saves to slot 3. For example, 2 saves slots 2 and 3, and 3 saves slots 4
            // and 3.
            if (app.sys_save[4] < 3) {
                game_save(app, nowTime, app.sys_save[4]);
            } else {
                game_save(app, nowTime, app.sys_save[4] + 1);
            }
            game_save(app, nowTime, 3);
            // The charge made through sint_add above is written out here with the whole
            // kakin_hensu array.
            data_idx_save_short(app, app.kakin_hensu, 6, 0, app.kakin_hensu.Length);
        } else {
            if (mode == 1) {
                rare = (short)gatya_item_generate(app, 0, app.generate_data);
            } else {
                rare = (short)gatya_item_generate(app, app.selOpt + 1, app.generate_data);
            }
            ret_wep_idx = -1;
        }
        return rare;
    }
    /// <summary>
    /// Only vec 0 or 2 produces wind. The value is 5 when scr_hensu[299] is nonzero; otherwise it
    /// is 4 or 8, depending on scr_flg[KEY_DIR_23]. vec 0 negates it, so vec 0 with the flag set
    /// gives -8. map_top_obj_draw scales the value by 65535 and pushes type-1 objects by it each
    /// frame.
    /// </summary>
    void map_top_obj_wind_set(GameLib app, int vec) {
        app.map_top_obj_wind = 0;
        if (vec == 0 || vec == 2) {
            if (app.scr_hensu[299] == 0) {
                if (app.scr_flg[KEY_DIR_23] == 0) {
                    app.map_top_obj_wind = 4;
                } else {
                    app.map_top_obj_wind = 8;
                }
            } else {
                app.map_top_obj_wind = 5;
            }
            if (vec == 0) {
                app.map_top_obj_wind *= -1;
            }
        }
    }
    /// <summary>
    /// Each table row is x0, y0, x1, y1. The test includes the left and top edges and excludes the
    /// right and bottom ones. Returns 1 on the first hit and 0 otherwise.
    /// </summary>
    int snow_area_chk(GameLib app, int x, int y) {
        int i, max;
        int ret = 0;
        max = world_snow_area_tbl.GetLength(0);
        for (i = 0; i < max; i++) {
            if (x >= world_snow_area_tbl[i, 0] && x < world_snow_area_tbl[i, 2]
                    && y >= world_snow_area_tbl[i, 1] && y < world_snow_area_tbl[i, 3]) {
                ret = 1;
                break;
            }
        }
        return ret;
    }
    /// <summary>
    /// Uses the same rectangle test over the first scr_stop_cnt entries and returns the index of
    /// the first hit. When nothing matches it also returns 0, the same as a hit on entry 0.
    /// </summary>
    int map_stop_area_chk(GameLib app, int x, int y) {
        int i;
        int ret = 0;
        for (i = 0; i < app.scr_stop_cnt; i++) {
            if (x >= app.scr_stop[i][0] && x < app.scr_stop[i][2]
                    && y >= app.scr_stop[i][1] && y < app.scr_stop[i][3]) {
                ret = i;
                break;
            }
        }
        return ret;
    }
    /// <summary>
    /// Only use, position and pattern are reset per slot; map_top_obj_make sets speed, time, alpha
    /// and work when it claims a slot. map_top_obj_chk then decides whether the pool is active and
    /// which type it uses.
    /// </summary>
    void map_top_obj_init(GameLib app) {
        app.map_top_obj_on = 0;
        app.map_top_obj_make_time = 0;
        app.map_top_obj_make_time_max = 0;
        app.map_top_obj_type = 0;
        app.map_top_obj_mode = 0;
        app.map_top_obj_sub_time = 0;
        for (int i = 0; i < 400; i++) {
            app.map_top_obj_use[i] = -1;
            app.map_top_obj_x[i] = 0;
            app.map_top_obj_y[i] = 0;
            app.map_top_obj_ptn[i] = -1;
        }
        map_top_obj_chk(app);
    }
    /// <summary>
    /// Claims the first slot whose use is -1 and returns its index, or returns -1 when all 400
    /// slots are taken. The type is stored as sbyte, alpha starts at 100 and time starts at 0.
    /// </summary>
    int map_top_obj_make(GameLib app, int type, int x, int y, int ptn, int spdx, int spdy) {
        int n;
        for (n = 0; n < 400; n++) {
            if (app.map_top_obj_use[n] == -1) {
                break;
            }
        }
        if (n < 400) {
            app.map_top_obj_use[n] = (sbyte)type;
            app.map_top_obj_x[n] = x;
            app.map_top_obj_y[n] = y;
            app.map_top_obj_ptn[n] = ptn;
            app.map_top_obj_spdx[n] = spdx;
            app.map_top_obj_spdy[n] = spdy;
            app.map_top_obj_time[n] = 0;
            app.map_top_obj_alpha[n] = 100;
            app.map_top_obj_work[n] = 0;
            return n;
        }
        return -1;
    }
    /// <summary>
    /// When scr_hensu[299] is 0, the pool is always on with type 0. Otherwise row scr_hensu[299] -
    /// 1 of top_obj_make_area_tbl is searched from index 1 for the player's stop area, and element
    /// 0 of that row gives the type. For example, with row {2,4,7} and the player in area 7, the
    /// pool turns on with type 2. If the area is not listed, the pool turns off and the type is
    /// left unchanged.
    /// </summary>
    void map_top_obj_chk(GameLib app) {
        int i, n;
        sbyte ck;
        ck = 0;
        if (app.scr_hensu[299] == 0) {
            app.map_top_obj_on = 1;
            app.map_top_obj_type = 0;
        } else {
            n = map_stop_area_chk(app, app.gchr_x[app.plyIdx], app.gchr_y[app.plyIdx]);
            for (i = 1; i < top_obj_make_area_tbl[app.scr_hensu[299] - 1].Length ; i++) {
                if (top_obj_make_area_tbl[app.scr_hensu[299] - 1][i] == n) {
                    ck = 1;
                    app.map_top_obj_type = top_obj_make_area_tbl[app.scr_hensu[299] - 1][0];
                    break;
                }
            }
            app.map_top_obj_on = ck;
        }
    }
    /// <summary>
    /// Runs each frame while the pool is on and scr_flg[139] is 0. Unless rireki_disp_flg is set,
    /// it first spawns: types 0 and 3 add a type-0 object every 600 frames, type 3 also runs a mode
    /// cycle 0→1→2→3→0, and type 2 adds a type-2 object every 600 frames. It then moves, removes
    /// and draws every live slot.
    /// </summary>
    void map_top_obj_draw(GameLib app) {
        int i, j, n;
        int x = 0, y = 0;
        int id;
        // Random x jitter for type-1 objects, in the 65535-per-pixel fixed-point scale.
        int[] tbl = new int[]{
            -32767, 0, 32767,
        };
        int xplus;
        int z, p, s, e, k, zooms, row;
        int[] tmp = new int[3];
        if (app.map_top_obj_on != 0 && app.scr_flg[139] == 0) {
            if (app.rireki_disp_flg == 0) {
                app.map_top_obj_make_time++;
                if (app.map_top_obj_type == 0 || app.map_top_obj_type == 3) {
                    if (app.map_top_obj_make_time % 600 == 0) {
                        // For type 3 in mode 0, a random roll below KEY_DIR_16 starts mode 1, but
                        // only when Scr_lock_chk is false and scr_msg_wait is 0.
                        if (app.map_top_obj_type == 3 && app.map_top_obj_mode == 0
                                && srnd(app) % 100 < KEY_DIR_16
                                && Scr_lock_chk(app) == false
                                && app.scr_msg_wait == 0) {
                            app.map_top_obj_mode = 1;
                        }
                        // This test comes after the mode switch, so in type 3 the frame that
                        // enters mode 1 makes no type-0 object.
                        if (app.map_top_obj_type == 0 || app.map_top_obj_mode == 0) {
                            // id is 0..7 from the low three bits, and the pattern is the table
                            // base plus 0..2.
                            id = srnd(app) & 7;
                            p = top_obj_make_tbl[id, 1] + srnd(app) % 3;
                            // When layer_zoom[1] is not 1 or zoom_normal_flg is set, the table x
                            // offset is doubled and the position is shifted back by half a screen
                            // width and 320. Otherwise the plain offset from scr_x and scr_y is
                            // used.
                            if (layer_zoom[1] != 1.0f || zoom_normal_flg != 0) {
                                x = app.scr_x - screen_width / 2 + top_obj_make_tbl[id, 0] * 2 + (srnd(app) % KEY_ALL_WORK_IDX - 60);
                                y = app.scr_y - 320 - get_ptn_height(app, p) * 2;
                            } else {
                                x = app.scr_x + top_obj_make_tbl[id, 0] + (srnd(app) % KEY_ALL_WORK_IDX - 60);
                                y = app.scr_y - get_ptn_height(app, p) * 2;
                            }
                            // The position is converted to fixed point here, while the table
                            // speeds are passed as they are.
                            map_top_obj_make(app, 0, x * 65535, y * 65535, p, top_obj_make_tbl[id, 2], top_obj_make_tbl[id, 3]);
                        }
                    }
                    if (app.map_top_obj_type == 3 && app.map_top_obj_mode >= 1) {
                        // Mode 3 lasts KEY_DIR_6 frames and then returns to 0, and mode 1 lasts 10
                        // frames and then moves to 2. Mode 2 ends when a lock or message wait
                        // appears, or randomly at every 300th frame with a chance below
                        // KEY_DIR_26.
                        if (app.map_top_obj_mode == 3) {
                            app.map_top_obj_sub_time++;
                            if (app.map_top_obj_sub_time >= KEY_DIR_6) {
                                app.map_top_obj_mode = 0;
                                app.map_top_obj_sub_time = 0;
                            }
                        } else if (app.map_top_obj_mode == 1) {
                            app.map_top_obj_sub_time++;
                            if (app.map_top_obj_sub_time >= 10) {
                                app.map_top_obj_mode = 2;
                                app.map_top_obj_sub_time = 0;
                            }
                        } else if (app.map_top_obj_mode == 2) {
                            if (Scr_lock_chk(app) != false || app.scr_msg_wait != 0) {
                                app.map_top_obj_mode = 3;
                                app.map_top_obj_sub_time = 0;
                            } else {
                                if (app.map_top_obj_make_time % 300 == 0 && srnd(app) % 100 < KEY_DIR_26) {
                                    app.map_top_obj_mode = 3;
                                    app.map_top_obj_sub_time = 0;
                                }
                            }
                            // Every fifth frame in mode 2, a row of k type-3 objects is spread
                            // across 1.5 screen widths, and p shifts the row back by tenths of the
                            // spacing. Positions are screen-relative, and successful slots get a
                            // work value of 330.
                            if (app.map_top_obj_make_time % 5 == 0) {
                                p = app.map_top_obj_make_time % 10;
                                k = KEY_DIR_10;
                                for (i = 0; i < k; i++) {
                                    x = -screen_ofx - screen_width / 2 + (screen_width + screen_width / 2) / k * i + (srnd(app) % KEY_DIR_6 - 10) - (screen_width + screen_width / 2) / k / 10 * p;
                                    y = -screen_ofy - KEY_DIR_ANA_ALL + (srnd(app) % KEY_DIR_16);
                                    n = map_top_obj_make(app, 3, x * 65535, y * 65535, -1, (KEY_DIR_6 - (srnd(app) % KEY_DIR_6 - 10)) * 65535, (KEY_DIR_26 - (srnd(app) % KEY_DIR_6 - 10)) * 65535);
                                    if (n >= 0) {
                                        app.map_top_obj_work[n] = 330;
                                    }
                                }
                            }
                        }
                    }
                } else {
                    if (app.map_top_obj_type == 2) {
                        if (app.map_top_obj_make_time % 600 == 0) {
                            id = (srnd(app) & 7) + 8;
                            p = top_obj_make_tbl[id, 1] | ((srnd(app) & 7) << KEY_DIR_10);
                            if (layer_zoom[1] != 1.0f || zoom_normal_flg != 0) {
                                x = app.scr_x - screen_width / 2 + top_obj_make_tbl[id, 0] * 2 + (srnd(app) % KEY_ALL_WORK_IDX - 60);
                                y = app.scr_y - 320 - get_ptn_height(app, p & 0xffffff);
                            } else {
                                x = app.scr_x + top_obj_make_tbl[id, 0] + (srnd(app) % KEY_ALL_WORK_IDX - 60);
                                y = app.scr_y - get_ptn_height(app, p & 0xffffff);
                            }
                            map_top_obj_make(app, 2, x * 65535, y * 65535, p, top_obj_make_tbl[id, 2], top_obj_make_tbl[id, 3]);
                        }
                    }
                }
            }
            xplus = app.map_top_obj_wind * 65535;
            // Clipping is switched off for the whole pool pass and switched back on after it.
            clip_enable_flg = false;
            for (i = 0; i < 400; i++) {
                if (app.map_top_obj_use[i] >= 0) {
                    // Type 0 moves even while rireki_disp_flg is set and is drawn relative to the
                    // scroll. Once the mode is 1 or more, it loses 10 alpha per frame down to 0,
                    // and a value of 0 removes it below.
                    if (app.map_top_obj_use[i] == 0) {
                        app.map_top_obj_x[i] += app.map_top_obj_spdx[i];
                        app.map_top_obj_y[i] += app.map_top_obj_spdy[i];
                        x = app.map_top_obj_x[i] / 65535 - app.scr_x;
                        y = app.map_top_obj_y[i] / 65535 - app.scr_y;
                        if (app.map_top_obj_mode >= 1) {
                            app.map_top_obj_alpha[i] -= 10;
                            if (app.map_top_obj_alpha[i] <= 0) {
                                app.map_top_obj_alpha[i] = 0;
                            }
                        }
                    } else {
                        // Type 1 is in screen space. It gets x jitter, a drift of 0..2 pixels
                        // downward plus its speed, and the wind push only while its x is on
                        // screen; all of this pauses while rireki_disp_flg is set.
                        if (app.map_top_obj_use[i] == 1) {
                            if (app.rireki_disp_flg == 0) {
                                app.map_top_obj_x[i] += tbl[srnd(app) % 3];
                                app.map_top_obj_y[i] += ((srnd(app) % 3) * 65535) + app.map_top_obj_spdy[i];
                                if ((app.map_top_obj_x[i] / 65535 >= -screen_ofx)
                                        && (app.map_top_obj_x[i] / 65535 < 960 + screen_ofx)) {
                                    app.map_top_obj_x[i] += xplus;
                                }
                            }
                            x = app.map_top_obj_x[i] / 65535;
                            y = app.map_top_obj_y[i] / 65535;
                            // With wind present, an object within 10 pixels past the right edge
                            // jumps to the left edge, and one within 10 pixels past the left edge
                            // jumps to the right edge minus one. For example, with screen_ofx 0, x
                            // 962 becomes 0.
                            if (app.map_top_obj_wind != 0) {
                                if ((app.map_top_obj_x[i] / 65535 >= 960 + screen_ofx)
                                        && (app.map_top_obj_x[i] / 65535 < 960 + screen_ofx + 10)) {
                                    app.map_top_obj_x[i] = -screen_ofx * 65535;
                                } else {
                                    if ((app.map_top_obj_x[i] / 65535 < -screen_ofx)
                                            && (app.map_top_obj_x[i] / 65535 > -screen_ofx - 10)) {
                                        app.map_top_obj_x[i] = (960 + screen_ofx - 1) * 65535;
                                    }
                                }
                            }
                        } else {
                            // Type 2 is world-relative and pauses with rireki_disp_flg, while type
                            // 3 is screen-space and keeps moving.
                            if (app.map_top_obj_use[i] == 2) {
                                if (app.rireki_disp_flg == 0) {
                                    app.map_top_obj_x[i] += app.map_top_obj_spdx[i];
                                    app.map_top_obj_y[i] += app.map_top_obj_spdy[i];
                                }
                                x = app.map_top_obj_x[i] / 65535 - app.scr_x;
                                y = app.map_top_obj_y[i] / 65535 - app.scr_y;
                            } else if (app.map_top_obj_use[i] == 3) {
                                app.map_top_obj_x[i] += app.map_top_obj_spdx[i];
                                app.map_top_obj_y[i] += app.map_top_obj_spdy[i];
                                x = app.map_top_obj_x[i] / 65535;
                                y = app.map_top_obj_y[i] / 65535;
                            }
                        }
                    }
                    if (app.rireki_disp_flg == 0) {
                        app.map_top_obj_time[i]++;
                    }
                    // A type-3 object is freed past 640 + screen_ofy down or 960 + screen_ofx
                    // right. Any object is freed 1.5 screen heights down or at alpha 0.
                    if ((app.map_top_obj_use[i] == 3
                                && ((y >= 640 + screen_ofy) || x >= 960 + screen_ofx))
                            || (y >= screen_height + screen_height / 2 || app.map_top_obj_alpha[i] == 0)) {
                        app.map_top_obj_use[i] = -1;
                    } else {
                        // A negative pattern is not drawn; type-3 objects are made with -1.
                        if (app.map_top_obj_ptn[i] >= 0) {
                            if (app.map_top_obj_use[i] == 2) {
                                // A type-2 pattern packs a table row above bit KEY_DIR_10 and an
                                // image id in the low 24 bits. Each tmp[j] moves up then down
                                // between two table values over the row's period. For example,
                                // 80→120 with period 40 gives 100 at z=10, and at z=30 it gives
                                // 120 - 40*10/20 = 100. tmp[0] is alpha, and tmp[1] and tmp[2] are
                                // y and x scales in percent.
                                row = (app.map_top_obj_ptn[i] >> KEY_DIR_10) & 0xff;
                                id = app.map_top_obj_ptn[i] & 0xffffff;
                                for (j = 0; j < 3; j++) {
                                    z = app.map_top_obj_time[i] % kumo2_ctrl_tbl[row, j, 2];
                                    zooms = kumo2_ctrl_tbl[row, j, 2];
                                    if (z < zooms / 2) {
                                        tmp[j] = kumo2_ctrl_tbl[row, j, 0] + ((kumo2_ctrl_tbl[row, j, 1] - kumo2_ctrl_tbl[row, j, 0]) * z / (zooms / 2));
                                    } else {
                                        z -= zooms / 2;
                                        tmp[j] = kumo2_ctrl_tbl[row, j, 1] + ((kumo2_ctrl_tbl[row, j, 0] - kumo2_ctrl_tbl[row, j, 1]) * z / (zooms / 2));
                                    }
                                }
                                s = app.all_idx[id];
                                e = id * 4;
                                k = kumo2_col_tbl[app.scr_hensu[299] - 1];
                                // all_ptn[e + 2] and all_ptn[e + 3] are scaled by tmp to center
                                // the sprite on x and y, and the tint comes from kumo2_col_tbl for
                                // the current scr_hensu[299].
                                SprReqSubRGB(shared_data.all_img[s], x - app.all_ptn[e + 2] * tmp[2] / 100 / 2, y - app.all_ptn[e + 3] * tmp[1] / 100 / 2, app.all_ptn[e], app.all_ptn[e + 1], app.all_ptn[e + 2], app.all_ptn[e + 3], 0, 0, tmp[2] / 100.0f, tmp[1] / 100.0f, 0, 0, 0, tmp[0], k);
                            } else {
                                // Type 0 is drawn through draw_ptn_sub2 with its fading alpha;
                                // types 1 and 3 use plain draw_ptn.
                                if (app.map_top_obj_use[i] == 0) {
                                    draw_ptn_sub2(app, app.map_top_obj_ptn[i], x, y, 200, 200, 0, app.map_top_obj_alpha[i], 100, 0, 0, 0, 0, 0, 0);
                                } else {
                                    draw_ptn(app, app.map_top_obj_ptn[i], x, y);
                                }
                            }
                        }
                    }
                }
            }
            clip_enable_flg = true;
        }
    }
    /// <summary>
    /// Draws the full-screen darkening for the type-3 cycle. Mode 1 rises by 10% every 2 frames
    /// over its 10 frames, mode 2 holds 0x7f, and mode 3 holds 50% for 10 frames and then drops by
    /// 10% every 2 frames. For example, mode 3 at sub_time 14 gives z=2, which is 30%, or an alpha
    /// of 76.
    /// </summary>
    void map_top_obj_draw2(GameLib app) {
        int i;
        int z;
        int x = 0, y = 0;
        if (app.map_top_obj_on != 0 && app.scr_flg[139] == 0) {
            if (app.map_top_obj_mode == 1) {
                z = app.map_top_obj_sub_time / 2;
                fillRectRGB(-screen_ofx, -screen_ofy, screen_width, screen_height, (0) | ((z * 10 * 255 / 100) << 24), 0, 1);
            } else if (app.map_top_obj_mode == 3) {
                z = 0;
                if (app.map_top_obj_sub_time >= 10) {
                    z = (app.map_top_obj_sub_time - 10) / 2;
                }
                fillRectRGB(-screen_ofx, -screen_ofy, screen_width, screen_height, (0) | (((5 - z) * 10 * 255 / 100) << 24), 0, 1);
            } else if (app.map_top_obj_mode == 2) {
                fillRectRGB(-screen_ofx, -screen_ofy, screen_width, screen_height, 0x7f000000, 0, 1);
            }
            clip_enable_flg = false;
            for (i = 0; i < 400; i++) {
                if (app.map_top_obj_use[i] >= 0 && app.map_top_obj_use[i] == 3) {
                    x = app.map_top_obj_x[i] / 65535;
                    y = app.map_top_obj_y[i] / 65535;
                }
            }
            clip_enable_flg = true;
        }
    }
    /// <summary>
    /// Shifts only type-0 objects, by whole pixels converted to fixed point, and only when
    /// scr_hensu[299] is 0 and the pool is active.
    /// </summary>
    void map_top_obj_ofs_add(GameLib app, int ofx, int ofy) {
        if (app.scr_hensu[299] == 0) {
            if (app.map_top_obj_on != 0 && app.scr_flg[139] == 0) {
                for (int i = 0; i < 400; i++) {
                    if (app.map_top_obj_use[i] >= 0) {
                        if (app.map_top_obj_use[i] == 0) {
                            app.map_top_obj_x[i] += ofx * 65535;
                            app.map_top_obj_y[i] += ofy * 65535;
                        }
                    }
                }
            }
        }
    }
    /// <summary>
    /// A table row holds [0] a scr_flg index, or a negative value for no flag; [1] a scr_hensu[299]
    /// value; [2] RGB; [3] alpha percent; [4] alpha_mode; and [5...] stop-area indices. The first
    /// row matching the map, its flag and the player's area fills the screen; for example, an alpha
    /// of 50 gives 127 in the top byte. alpha_mode is then reset to 0.
    /// </summary>
    void top_half_draw(GameLib app) {
        int i, j;
        int n = map_stop_area_chk(app, app.gchr_x[app.plyIdx], app.gchr_y[app.plyIdx]);
        {
            int max = top_half_area_tbl.Length;
            for (i = 0; i < max; i++) {
                if (top_half_area_tbl[i][1] == app.scr_hensu[299]) {
                    if (top_half_area_tbl[i][0] < 0 || app.scr_flg[top_half_area_tbl[i][0]] != 0) {
                        int maxx = top_half_area_tbl[i].Length;
                        for (j = 5; j < maxx; j++) {
                            if (top_half_area_tbl[i][j] == n) {
                                break;
                            }
                        }
                        if (j < maxx) {
                            shared_data.alpha_mode = (sbyte)top_half_area_tbl[i][4];
                            fillRectRGB(-screen_ofx, -screen_ofy, screen_width, screen_height, (top_half_area_tbl[i][2]) | ((top_half_area_tbl[i][3] * 255 / 100) << 24), 0, 1);
                            shared_data.alpha_mode = 0;
                            break;
                        }
                    }
                }
            }
        }
    }

    /// <summary>
    /// The pattern id is KEY_SENSOR_INIT offset by chr, cast to short.
    /// </summary>
    short get_ply_ptn(GameLib app, int chr) {
        short ret;
        ret = (short)(KEY_SENSOR_INIT + chr);
        return ret;
    }
    int item_icon_ptn_get(GameLib app, int item_no) {
        int ptn;
        ptn = get_item_icon(item_no);
        return ptn;
    }
    /// <summary>
    /// Saves element 0 of the four srnd state arrays and advances srnd by the current millisecond
    /// mod 100, so the layout changes from launch to launch. It places three of the ten background
    /// slots and then restores the state, so the game's random sequence is the same as if this
    /// setup had not run.
    /// </summary>
    void draw_title_init(GameLib app) {
        int i, j;
        int[] x_tbl = new int[]{
            200, 400, 600, 800,
        };
        long t_srnd_0, t_srnd_1, t_srnd_2, t_srnd_3;
        DateTime now = DateTime.Now;
        app.title_bg_cnt = 0;
        app.title_bg_cnt2 = 0;
        app.title_bg_add = 32767;
        for (i = 0; i < 10; i++) {
            app.title_bg_use[i] = 0;
        }
        t_srnd_0 = app.srnd_x[0];
        t_srnd_1 = app.srnd_y[0];
        t_srnd_2 = app.srnd_z[0];
        t_srnd_3 = app.srnd_w[0];
        j = now.Millisecond % 100;
        for (i = 0; i < j; i++) {
            srnd(app);
        }
        for (i = 0; i < 3; i++) {
            app.title_bg_use[i] = 1;
            // x is one of four columns plus i * KEY_DIR_16, in fixed point, while y and speed are
            // taken from tables unscaled.
            app.title_bg_x[i] = (x_tbl[srnd(app) % 4] + i * KEY_DIR_16) * 65535;
            app.title_bg_y[i] = title_bg_y_tbl[srnd(app) % 4];
            app.title_bg_spd[i] = title_bg_spd_tbl[srnd(app) % 3];
        }
        app.srnd_x[0] = t_srnd_0;
        app.srnd_y[0] = t_srnd_1;
        app.srnd_z[0] = t_srnd_2;
        app.srnd_w[0] = t_srnd_3;
    }
    void draw_title(GameLib app) {
        int i, j;
        int y, h, ps, wk, p;
        y = 10;
        clip_enable_flg = false;
        // The background image is stretched to 1136 by 720 from -88, -40, with clipping off so it
        // can extend past the view.
        SprReqSubF(shared_data.all_img[2], -88, -40, -1, -1, -1, -1, 0, 0, 1136.0f / Iget_image_width(2), 720.0f / Iget_image_height(2), 0, -1, 0, 100, 100);
        clip_enable_flg = true;
        i = 388;
        ps = (i << 2);
        // A new background object is added at the right edge in the first free slot whenever the
        // counter is a multiple of 1000, including 0. The counter wraps at 30000, which is also a
        // multiple of 1000, so the spacing holds across the wrap.
        if (app.title_bg_cnt2 % 1000 == 0) {
            for (j = 0; j < 10; j++) {

                if (app.title_bg_use[j] == 0) {
                    app.title_bg_use[j] = 1;
                    app.title_bg_x[j] = screen_width * 65535;
                    app.title_bg_y[j] = title_bg_y_tbl[srnd(app) % 4];
                    app.title_bg_spd[j] = title_bg_spd_tbl[srnd(app) % 3];
                    break;
                }
            }
        }
        app.title_bg_cnt2++;
        if (app.title_bg_cnt2 >=30000) {
            app.title_bg_cnt2 = 0;
        }
        for (j = 0; j < 10; j++) {

            if (app.title_bg_use[j] != 0) {
                // Each object is drawn before it moves left by its speed, and its slot is freed
                // once its x passes -screen_ofx minus the pattern width.
                SprReqSubRGB(shared_data.all_img[app.all_idx[i]], app.title_bg_x[j] / 65535, app.title_bg_y[j], app.all_ptn[ps], app.all_ptn[ps + 1], app.all_ptn[ps + 2], app.all_ptn[ps + 3], 0, 0, 1.0f, 1.0f, 0, 0, 0, 100, 0xffffff);
                app.title_bg_x[j] -= app.title_bg_spd[j];
                if (app.title_bg_x[j] / 65535 < -screen_ofx - app.all_ptn[ps + 2]) {
                    app.title_bg_use[j] = 0;
                }
            }
        }
        // logo_cnt at -1 means the reveal has finished, so the whole logo is drawn. During the
        // reveal, the logo is cut into 10-pixel columns, and column j fades in with alpha 2 *
        // (logo_cnt - j). Once that goes over 100, p becomes j + 1. The leading p full columns are
        // then drawn in one call, and when p * 10 reaches the width, logo_cnt becomes -1. For
        // example, column 0 is full at logo_cnt 51.
        if (app.logo_cnt != -1) {
            i = 383;
            ps = i << 2;
            app.logo_cnt++;
            p = 0;
            for (j = 0; (j < (app.all_ptn[ps + 2] + 9) / 10) ; j++) {

                if (app.logo_cnt > j) {
                    wk = (app.logo_cnt - j) << 1;
                    if (wk > 100) {
                        p = j + 1;
                        if (p * 10 >= app.all_ptn[ps + 2]) {
                            app.logo_cnt = -1;
                        }
                    } else {
                        h = 10;
                        // The last column is narrowed to the remaining width. For example, a
                        // 95-pixel logo ends with a 5-pixel column.
                        if ((j * 10 + 10) > app.all_ptn[ps + 2]) {
                            h = app.all_ptn[ps + 2] - j * 10;
                        }
                        SprReqSub(shared_data.all_img[app.all_idx[i]], 480 - (app.all_ptn[ps + 2] >> 1) + j * 10, -screen_ofy + y, app.all_ptn[ps] + j * 10, app.all_ptn[ps + 1], h, app.all_ptn[ps + 3], 0, 0, 100, 100, 0, -1, 0, wk, 100);
                    }
                }
            }
            if (p > 0) {
                SprReqSub(shared_data.all_img[app.all_idx[i]], 480 - (app.all_ptn[ps + 2] >> 1), -screen_ofy + y, app.all_ptn[ps], app.all_ptn[ps + 1], p * 10, app.all_ptn[ps + 3], 0, 0, 100, 100, 0, -1, 0, 100, 100);
            }
        } else {
            draw_ptn(app, 383, 480 - (get_ptn_width(app, 383) >> 1), -screen_ofy + y);
        }
        // Image 3 is centered on x 480, the horizontal center used for the logo, near the bottom
        // of the screen.
        _drawImageNum(app, 3, 480 - (Iget_image_width(3) >> 1), 610 + screen_ofy);
    }
}
