/*
 * Movement collision and interaction checks for characters on a map made of 60-unit cells.
 * mov_hit_chk tests the two or three leading corner points of a character's box at a proposed
 * position against map attribute codes, height differences, partial-cell hedge, L and block
 * shapes, other characters and warp objects, and marks a blocked result with bit 8192.
 * talk_chk_sub scans the same corner points to pick the nearest map cell or character to interact
 * with and can write event positions into app. ply_jump_chk_sub looks one or two cells ahead for a
 * lower landing and stores it, while chr_throw_chk copies a position that chr_throw_chk_sub leaves
 * in app. Every method reads or writes per-character arrays on the shared GameLib instance,
 * indexed by character number.
 */
using UnityEngine;
using UnityEngine.UI;


public partial class gameSystem{
    /// <summary>
    /// Returns the attribute code met at the leading corners of character num moved to (x,y),
    /// app.atrWlk[1] when a point leaves the map or a height step is refused, the code with bit
    /// 8192 set when a shape, character or warp check blocks, or 63 when two passable corners
    /// disagree on height. Move type 5 skips every check and returns 0. When mod is 0 and the
    /// result passes, the new corner heights are written back to gchr_height.
    /// </summary>
    private int mov_hit_chk(GameLib app, int num, short x, short y, sbyte vec, int mod){
        int i;
        int j;
        int k;
        int l;
        int objy;
        int wlk;
        int mapx;
        int mapy;
        int point_max;
        int toti;
        // Per-corner attribute codes and heights, sized 3 because at most three corners are
        // scanned.
        int[] tmpH = new int[3];
        int[] tmpolH = new int[3];
        int mapX;
        int mapY;
        int mapH;
        int mflg;
        int chr_num;
        int ofsflg;
        if(app.gchr_move_type[num] == 5){
            return 0;
        }
        // A diagonal direction (vec 4 and up) checks three leading corners and a straight one
        // checks two; move_point_tbl[vec] names the corners, where 1 adds the width, 2 the height,
        // 3 both and 0 leaves the origin point.
        point_max = 2;
        if(vec >= 4){
            point_max++;
        }
        // Size minus one keeps the far corner inside the box: a 60-wide character at x=120 has its
        // far corner at 179, still cell 2, not 180 in cell 3.
        mapX = (app.gchr_atr_size_x[num] - 1);
        mapY = (app.gchr_atr_size_y[num] - 1);
        mapx = mapy = mapH = -1;
        chr_num = ofsflg = 0;
        // Move type 11 turns off the height comparison below.
        mflg = (app.gchr_move_type[num] == 11) ?1 :0;
        for(i = 0;i < point_max;i++){
            j = x;
            k = y;
            // l/objy follow the same corner on the character's current object position, so a step
            // up can be judged from the cell the corner stands on now.
            l = app.gchr_object_x[num];
            objy = app.gchr_object_y[num];
            switch(move_point_tbl[vec][i]){
            case 1:
                j += mapX;
                l += mapX;
                break;
            case 2:
                k += mapY;
                objy += mapY;
                break;
            case 3:
                j += mapX;
                k += mapY;
                l += mapX;
                objy += mapY;
                break;
            }
            mapx = j / 60;
            mapy = k / 60;
            // The sign test comes first because C# division truncates toward zero: x=-30 gives
            // cell 0, so a negative coordinate would otherwise pass as an in-map cell.
            if(j < 0 || k < 0 || map_over_chk(app, num, mapx, mapy)){
                chr_num = app.atrWlk[1];
                break;
            }
            // toti takes app.map_hit_base as it stands right after map_hit_get returns.
            chr_num = tmpH[i] = map_hit_get(app, num, mapx, mapy);
            toti = app.map_hit_base;
            mapH = app.map_dat_height[mapx][mapy] & KEY_DIR_1;
            tmpolH[i] = app.gchr_height[num][move_point_tbl[vec][i]];
            // A corner whose stored height differs from the target cell's height is only let
            // through when the gap is exactly 1 and toti_kaidan_chk accepts the code. For example,
            // stored 2 and cell 3 give -1, so the code under the current corner is read instead
            // and the gap becomes 1. An accepted step adopts the cell's height for that corner.
            if(tmpolH[i] != mapH && mflg == 0){
                mapH = tmpolH[i] - mapH;
                if(mapH < 0){
                    tmpH[i] = map_hit_get(app, num, l / 60, objy / 60);
                    toti = app.map_hit_base;
                    mapH *= -1;
                }
                // A refused step sets both chr_num and toti to atrWlk[1], which the blocked test
                // below then catches.
                if(mapH != 1 || !toti_kaidan_chk(app, tmpH[i])){
                    chr_num = app.atrWlk[1];
                    toti = chr_num;
                }else{
                    tmpolH[i] = (sbyte)(app.map_dat_height[mapx][mapy] & KEY_DIR_1);
                }
            }
            // Character type 4 is stopped by any code below atrWlk[KEY_DIR_9], whether it came
            // from the target cell or from toti.
            if(app.gchr_char_type[num] == 4){
                if(chr_num < app.atrWlk[KEY_DIR_9] || toti < app.atrWlk[KEY_DIR_9]){
                    chr_num |= 8192;
                    break;
                }
            }
            // Codes above atrWlk[KEY_DIR_8] name cells that are only partly solid. The hedge range
            // ends at atrWlk[11], or at the first nonzero of atrWlk[10] and atrWlk[9]; for
            // example, 0, 0 and 250 give wlk = 250.
            if(chr_num > app.atrWlk[KEY_DIR_8]){
                wlk = app.atrWlk[11];
                if(wlk == 0){
                    for(int n = 10;wlk == 0 && n > 8;n--){
                        wlk = app.atrWlk[n];
                    }
                }
                // Ranges are tried in order: hedge up to wlk, L shape up to atrWlk[KEY_DIR_1],
                // block up to atrWlk[KEY_DIR_5], each only while its atrCnt_ count is positive. A
                // -1 reply means the corner misses the solid part of the cell.
                if(chr_num <= wlk && app.atrCnt_hedge_hit > 0){
                    if(hedge_hit_chk(app, chr_num, move_point_tbl[vec][i], l, objy, j, k, mapx, mapy) < 0){
                        chr_num &= 8192;
                    }
                }else if(chr_num <= app.atrWlk[KEY_DIR_1] && app.atrCnt_L_hit > 0){
                    if(L_hit_chk(app, chr_num, move_point_tbl[vec][i], l, objy, j, k, mapx, mapy) < 0){
                        chr_num &= 8192;
                    }
                }else if(chr_num <= app.atrWlk[KEY_DIR_5] && app.atrCnt_blk_hit > 0 && blk_hit_chk(app, chr_num, move_point_tbl[vec][i], x, y, mapX, mapY, mapx, mapy) < 0){
                    chr_num &= 8192;
                }
            }
            // A type 0 character blocked at its first corner on a straight move also probes the
            // second corner. A character there sets ply_hit_mst and the result becomes exactly
            // 8192. Otherwise a warp check returning 0 adds bit 8192. Any blocked result ends the
            // corner loop.
            if(chr_num >= app.atrWlk[1] || (chr_num & 8192) != 0){
                if(app.gchr_char_type[num] == 0 && (chr_num & 8192) == 0 && i == 0 && vec <= 3){
                    j = x;
                    k = y;
                    switch(move_point_tbl[vec][1]){
                    case 1:
                        j += mapX;
                        break;
                    case 2:
                        k += mapY;
                        break;
                    case 3:
                        j += mapX;
                        k += mapY;
                        break;
                    }
                    if(chr_hit_chk(app, num, (short)j, (short)k, 0) > 0){
                        app.ply_hit_mst = 1;
                        chr_num = 8192;
                    }else if(gctrl_ex_worp_hit_chk(app, num, (short)j, (short)k) == 0){
                        chr_num |= 8192;
                    }
                }
                break;
            }else if(app.gchr_char_type[num] == 1 && app.gchr_move_type[num] != 9 && app.atrWlk[KEY_DIR_7] <= chr_num && app.atrWlk[3] > 0 && chr_num <= app.atrWlk[3]){
                chr_num = app.atrWlk[1];
                COBWEB_TCB cobweb_tcb = pos_cobweb_tcb_get(app, mapx * 60, mapy * 60);
                if(cobweb_tcb != null && cobweb_tcb.ptn_mem != -1){
                    if(cobweb_tcb.ptn != -1){
                        chr_num = app.atrWlk[KEY_DIR_9];
                        return chr_num;
                    }else if(app.gchr_spc[num] == 0){
                        cobweb_tcb.ptn = cobweb_tcb.ptn_mem;
                    }
                }
                break;
            }else if((ofsflg = chr_hit_chk(app, num, (short)j, (short)k, 2)) >= 0){
                if(num == app.plyIdx && app.gchr_char_type[ofsflg] == 1){
                    app.ply_hit_mst = 1;
                }
                chr_num |= 8192;
                break;
            }else if(gctrl_ex_worp_hit_chk(app, num, (short)j, (short)k) == 0){
                chr_num |= 8192;
                break;
            }
        }
        // This part runs only for a result that passes. Two corners on codes at or above
        // atrWlk[KEY_DIR_9] but with different heights give 63 and leave the stored heights
        // unchanged.
        if(chr_num < app.atrWlk[1] && (chr_num & 8192) == 0){
            for(i = 1;i < point_max;i++){
                if(tmpH[0] >= app.atrWlk[KEY_DIR_9] && tmpH[i] >= app.atrWlk[KEY_DIR_9] && tmpolH[0] != tmpolH[i]){
                    return 63;
                }
            }
            // A nonzero mod makes the call a probe that never changes gchr_height.
            if(mod == 0){
                for(i = 0;i < point_max;i++){
                    app.gchr_height[num][move_point_tbl[vec][i]] = (sbyte)tmpolH[i];
                }
            }
        }
        // Bit 0x4000 is always cleared from the result, while bit 8192 is kept so callers can tell
        // a blocked move.
        return chr_num & ~0x4000;
    }

    /// <summary>
    /// Sets all four corner heights of character num to the height of the cell holding (x,y), so
    /// that mov_hit_chk sees no height gap on level ground right after the character is placed.
    /// </summary>
    private void gchr_hig_get(GameLib app, int num, short x, short y){
        int i;
        sbyte nw = (sbyte)(app.map_dat_height[x / 60][y / 60] & KEY_DIR_1);
        for(i = 0;i < 4;i++){
            app.gchr_height[num][i] = nw;
        }
    }

    /// <summary>
    /// Runs talk_chk_sub with no excluded character and no distance limit. For characters 0 and 1,
    /// a positive result outside mode 99 copies the current chr_eve_pos_x/y into that character's
    /// fall position; talk_chk_sub sets those values only in mode 3.
    /// </summary>
    private int talk_chk(GameLib app, int num, short x, short y, sbyte vec, int mode){
        int chk;
        chk = talk_chk_sub(app, num, x, y, vec, mode, -1, -1);
        if(mode != 99 && chk > 0 && num < 2){
            app.chr_eve_pos_fall_x[num] = app.chr_eve_pos_x;
            app.chr_eve_pos_fall_y[num] = app.chr_eve_pos_y;
        }
        return chk;
    }

    /// <summary>
    /// Returns -1 when nothing is found, otherwise the map code or character index of the nearest
    /// candidate. Each row of tbl holds one scanned corner: [0] is the code or index (-1 for none),
    /// [1]/[2] are cell or point coordinates, and [3] is 0 for a map cell, 1 for a character and 2
    /// for the character that is also app.worp_chr_idx. vecTbl records the corner ids of warp-range
    /// hits in order.
    /// </summary>
    private int talk_chk_sub(GameLib app, int num, short x, short y, sbyte vec, int mode, int not_chk, int dist){
        int cnt;
        int xxx;
        int yyy;
        int chks;
        int mx;
        int my;
        int maxX;
        int maxY;
        int[][] tbl = new int[4][];
        sbyte[] vecTbl = new sbyte[4];
        int vecCnt;
        int worpCnt;
        int floCnt;
        int hitFlg;
        int lineFlg;
        int chk;
        int flo_dis;
        int disX;
        int disY;
        int zure;
        int pnt;
        int ply_mst_x;
        int ply_mst_y;
        int vecNum;
        int vecNum2;
        int no;
        int len;
        int cint;
        int dint;
        int ofs_x;
        int ofs_y;
        int btnFlg = 0;
        for(cnt = 0;cnt < 4;cnt++){
            tbl[cnt] = new int[4];
        }
        cint = dint = 0;
        maxX = app.gchr_atr_size_x[num] - 1;
        maxY = app.gchr_atr_size_y[num] - 1;
        chk = vecCnt = worpCnt = floCnt = hitFlg = 0;
        flo_dis = -1;
        lineFlg = 2;
        // The button bit is removed from mode so the comparisons below see the plain mode, and it
        // is passed on to gctrl_chr_idx_search.
        if((mode & SYS_KEY_BUTTON_ON) != 0){
            mode &= ~SYS_KEY_BUTTON_ON;
            btnFlg = SYS_KEY_BUTTON_ON;
        }
        // Mode 1 moves the probe one step ahead at the character's speed before scanning.
        if(mode == 1){
            x = muki_pos_get2(app, 0, x, vec, app.gchr_spd[num]);
            y = muki_pos_get2(app, 1, y, vec, app.gchr_spd[num]);
        }
        if(num == 0 && app.ply_efe_num == 1 && app.ply_efe_cnt > 0){
            chk = 1;
        }
        // A four-corner scan is used for modes 3 and above, for a character with flag 32768, or
        // for player 0 during effect 1. It uses the facing (gchr_muki & 3) with move_point_tbl2
        // and measures flo_dis first. A diagonal vec with a nonzero mode scans three corners, and
        // all other cases scan two.
        if(mode >= 3 || (app.gchr_flg[num] & 32768) != 0 || chk != 0){
            lineFlg = 4;
            vec = (sbyte)(app.gchr_muki[num] & 3);
            flo_dis = mov_flo_dis_chk(app, num, 0, 0);
        }else if(vec >= 4 && mode != 0){
            lineFlg = 3;
        }
        for(cnt = 0;cnt < lineFlg;cnt++){
            xxx = x;
            yyy = y;
            tbl[cnt][0] = -1;
            vecTbl[cnt] = 4;
            pnt = (lineFlg == 4) ?move_point_tbl2[vec & 3][cnt] :move_point_tbl[vec][cnt];
            switch(pnt){
            case 1:
                xxx += maxX;
                break;
            case 2:
                yyy += maxY;
                break;
            case 3:
                xxx += maxX;
                yyy += maxY;
                break;
            }
            mx = xxx / 60;
            my = yyy / 60;
            // Points whose cell lies outside the map are skipped here rather than counted as
            // blocked.
            if(mx < 0 || mx >= app.map_size_x || my < 0 || my >= app.map_size_y){
                continue;
            }
            // Modes 3 and 99 read map codes. A code counts when it lies between atrWlk[KEY_DIR_7]
            // and atrWlk[7]; when atrWlk[7] is 0, the bound becomes atrWlk[3] or atrWlk[5]. Three
            // bands follow: up to atrWlk[3], up to atrWlk[5] and up to atrWlk[7].
            if(mode == 3 || mode == 99){
                chks = map_hit_get(app, num, mx, my);
                if(chks > 0 && ((chks >= app.atrWlk[KEY_DIR_7] && chks <= app.atrWlk[7]) ||
                   (app.atrWlk[7] == 0 && chks >= app.atrWlk[KEY_DIR_7] && (chks <= app.atrWlk[3] || chks <= app.atrWlk[5])))){
                    if(mode != 99){
                        // Measures from the box centre moved down a quarter height: a 40x40
                        // character at (100,200) is measured from (120,230). Mode 99 uses the
                        // probe x/y instead of the stored position.
                        ply_mst_x = app.gchr_x[num] + ((maxX + 1) / 2);
                        ply_mst_y = app.gchr_y[num] + ((maxY + 1) / 2);
                    }else{
                        ply_mst_x = x + ((maxX + 1) / 2);
                        ply_mst_y = y + ((maxY + 1) / 2);
                    }
                    ply_mst_y += (maxY + 1) / 4;
                    disX = sub_dis_get2(app, ply_mst_x, 0, mx * 60 + KEY_DIR_16, 0);
                    disY = sub_dis_get2(app, 0, ply_mst_y, 0, my * 60 + KEY_DIR_16);
                    // In the first band, a hit on the second corner after floor hits drops the
                    // first row, and a positive flo_dis stops the scan. The tolerance shrinks by
                    // one step (60/cel_move_cnt, for example 15 when cel_move_cnt is 4) while
                    // character 0 or 1 is moving. Once one point is accepted, every later point in
                    // this band is accepted too.
                    if(chks <= app.atrWlk[3]){
                        app.worp_on_flg = 1;
                        if(cnt == 1 && floCnt > 0){
                            tbl[0][0] = -1;
                        }
                        if(flo_dis > 0){
                            break;
                        }
                        zure = (num < 2 && app.now_mov_flg > 0) ?(KEY_DIR_16 - 60 / cel_move_cnt) :KEY_DIR_16;
                        if((disX <= zure && disY <= zure) || worpCnt > 0){
                            vecTbl[vecCnt] = (sbyte)pnt;
                            vecCnt++;
                            tbl[cnt][0] = chks;
                            tbl[cnt][1] = mx;
                            tbl[cnt][2] = my;
                            tbl[cnt][3] = 0;
                            hitFlg = 1;
                            worpCnt++;
                            // The player's first warp hit on a non-first corner counts twice, so
                            // worpCnt reaches 2 from a single side.
                            if(num == app.plyIdx && cnt > 0 && worpCnt < 2){
                                worpCnt++;
                            }
                        }
                    }else if(chks <= app.atrWlk[5]){
                        // The first floor-band hit on a two- or three-corner scan restarts the
                        // loop as a four-corner scan along the facing; cnt = -1 becomes 0 after
                        // the loop increment.
                        if(cnt == 0 && lineFlg != 4){
                            if(vec >= 4){
                                vec = (sbyte)(app.gchr_muki[num] & 3);
                            }
                            lineFlg = 4;
                            cnt = -1;
                        }else if(cnt == 0 || floCnt > 0){
                            tbl[cnt][0] = chks;
                            tbl[cnt][1] = mx;
                            tbl[cnt][2] = my;
                            tbl[cnt][3] = 0;
                            hitFlg = 1;
                            floCnt++;
                        }else{
                            if(worpCnt == 0){
                                hitFlg = 0;
                            }
                            floCnt = 0;
                        }
                    }else if(chks <= app.atrWlk[7]){
                        // Third-band hits need the centre close to the cell; mode 3 with
                        // warp_chk_flg set allows a wider window. The first accepted hit ends the
                        // scan.
                        if(mode == 3 && warp_chk_flg != 0){
                            if(disX <= KEY_DIR_10 && disY <= KEY_DIR_26){
                                tbl[cnt][0] = chks;
                                tbl[cnt][1] = mx;
                                tbl[cnt][2] = my;
                                tbl[cnt][3] = 0;
                                hitFlg = 1;
                                break;
                            }
                        }else if(disX <= KEY_DIR_2 && disY <= KEY_DIR_2){
                            tbl[cnt][0] = chks;
                            tbl[cnt][1] = mx;
                            tbl[cnt][2] = my;
                            tbl[cnt][3] = 0;
                            hitFlg = 1;
                            break;
                        }
                    }
                }
            }else if(mode != 99){
                // worp_ret is reset so that any value seen after the search comes from this call.
                app.worp_ret = -1;
                if(mode == 0 || (app.map_data[mx][my] & 8192) != 0){
                    // Mode 0 looks only for characters of types 2, 9, 11 and KEY_DIR_SC_UP, and
                    // other modes look only for the rest. A match must also lie within the screen
                    // area.
                    if((chks = gctrl_chr_idx_search(app, num, (short)xxx, (short)yyy, 128 | btnFlg | mode)) != -1){
                        if((mode != 0 && app.gchr_char_type[chks] != 2 && app.gchr_char_type[chks] != 9 && app.gchr_char_type[chks] != 11 &&
                            app.gchr_char_type[chks] != KEY_DIR_SC_UP) ||
                           (mode == 0 && (app.gchr_char_type[chks] == 2 || app.gchr_char_type[chks] == 9 || app.gchr_char_type[chks] == 11 ||
                           app.gchr_char_type[chks] == KEY_DIR_SC_UP))){
                            if(chk_scr_area(app, chks, (int)app.gchr_x[chks], (int)app.gchr_y[chks], 0, 0)){
                                hitFlg = 1;
                                tbl[cnt][3] = 1;
                                if(app.worp_ret != -1 && app.worp_chr_idx == chks){
                                    tbl[cnt][3] = 2;
                                }
                                tbl[cnt][0] = chks;
                                tbl[cnt][1] = xxx;
                                tbl[cnt][2] = yyy;
                            }
                        }
                    }
                }else if((chks = chr_hit_chk_sub(app, num, (short)xxx, (short)yyy, 0, 0, not_chk)) > 0){
                    hitFlg = 1;
                    tbl[cnt][3] = 1;
                    if(app.worp_ret != -1 && app.worp_chr_idx == chks){
                        tbl[cnt][3] = 2;
                    }
                    tbl[cnt][0] = chks;
                    tbl[cnt][1] = xxx;
                    tbl[cnt][2] = yyy;
                }
            }
        }
        if(hitFlg <= 0){
            return -1;
        }
        // Picks the closest row. Without a dist limit, the limit is the distance for two boxes
        // whose half sizes touch. The strict < keeps the earlier row on a tie. Cell rows are
        // measured as 60x60 squares at cell*60, and character rows use the target's object
        // position and size.
        no = dist;
        vecNum = vecNum2 = -1;
        ply_mst_x = app.gchr_x[num] + app.gchr_atr_size_x[num] / 2;
        ply_mst_y = app.gchr_y[num] + app.gchr_atr_size_y[num] / 2;
        for(cnt = 0;cnt < lineFlg;cnt++){
            int find = tbl[cnt][0];
            if(find == -1){
                continue;
            }
            if(mode == 99 || mode == 3 || tbl[cnt][3] == 0){
                xxx = tbl[cnt][1] * 60;
                yyy = tbl[cnt][2] * 60;
                ofs_x = 60;
                ofs_y = 60;
            }else{
                xxx = app.gchr_object_x[find];
                yyy = app.gchr_object_y[find];
                ofs_x = app.gchr_atr_size_x[find];
                ofs_y = app.gchr_atr_size_y[find];
            }
            if(no == -1){
                no = sub_dis_get(app, 0, 0,
                    app.gchr_atr_size_x[num] / 2 + ofs_x / 2,
                    app.gchr_atr_size_y[num] / 2 + ofs_y / 2);
            }
            len = sub_dis_get(app, ply_mst_x, ply_mst_y, xxx + ofs_x / 2, yyy + ofs_y / 2);
            if(len >= 0 && len < no){
                no = len;
                vecNum = find;
                vecNum2 = tbl[cnt][3];
                if(mode == 3){
                    app.chr_eve_pos_x = (short)xxx;
                    app.chr_eve_pos_y = (short)yyy;
                }
                cint = xxx;
                dint = yyy;
            }
        }
        // In modes 3 and 99, a cobweb at the chosen cell cancels the result.
        if(mode == 3 || mode == 99){
            if(vecNum <= app.atrWlk[3]){
                if(cobweb_pos_chk(app, cint, dint) != -1){
                    return -1;
                }
                if(mode == 3){
                    // In mode 3, four or more warp hits place the event at the character's own
                    // position. Two recorded corners instead snap one axis to a cell edge chosen
                    // by chr_ver_chk_tbl: for example, x=130 with maxX=39 gives (169/60)*60 = 120
                    // in case 0.
                    if(worpCnt >= 4){
                        app.chr_eve_pos_x = app.gchr_x[num];
                        app.chr_eve_pos_y = app.gchr_y[num];
                    }else if(worpCnt > 1 && vecTbl[0] < 4 && vecTbl[1] < 4){
                        app.chr_eve_pos_x = app.gchr_x[num];
                        app.chr_eve_pos_y = app.gchr_y[num];
                        switch(chr_ver_chk_tbl[vecTbl[0]][vecTbl[1]]){
                        case 0:
                            app.chr_eve_pos_x = (short)((app.gchr_x[num] + maxX) / 60 * 60);
                            break;
                        case 1:
                            app.chr_eve_pos_y = (short)(app.gchr_y[num] / 60 * 60);
                            break;
                        case 2:
                            app.chr_eve_pos_x = (short)(app.gchr_x[num] / 60 * 60);
                            break;
                        case 3:
                            app.chr_eve_pos_y = (short)((app.gchr_y[num] + maxY) / 60 * 60);
                            break;
                        }
                    }
                }
            }else if(vecNum <= app.atrWlk[5]){
                if(vec == 2 || vec == 0){
                    if(floCnt < 4){
                        vecNum = -1;
                    }
                }else if(floCnt < 2){
                    vecNum = -1;
                }
            }
        }else if(vecNum != -1 && vecNum2 > 0){
            if(app.gchr_char_type[vecNum] == 2 || app.gchr_char_type[vecNum] == 9 || app.gchr_char_type[vecNum] == 11 ||
               app.gchr_char_type[vecNum] == KEY_DIR_SC_UP){
                if(app.gchr_move_type[vecNum] == 5){
                    if(num == app.plyIdx){
                        app.gchr_flg[num] |= 32768;
                    }
                }else if(vecNum2 == 2){
                    int hSZ;
                    int hRad;
                    int cenX;
                    int cenY;
                    int difX;
                    int difY;
                    hSZ = app.gchr_atr_size_x[vecNum] / 2;
                    hRad = app.gchr_atr_size_y[vecNum] / 2;
                    cenX = app.gchr_x[vecNum] + hSZ;
                    cenY = app.gchr_y[vecNum] + hRad;
                    difX = ply_mst_x - cenX;
                    if(difX < 0){
                        difX *= -1;
                    }
                    difY = ply_mst_y - cenY;
                    if(difY < 0){
                        difY *= -1;
                    }
                    if(difX > hSZ || difY > hRad){
                        vecNum = -1;
                    }
                }
            }else if(app.gchr_char_type[vecNum] != 1 && no > app.gchr_atr_size_x[vecNum] + 60 / cel_move_cnt / 2 &&
                     no > app.gchr_atr_size_y[vecNum] + 60 / cel_move_cnt / 2 &&
                     app.gchr_weight[vecNum] % 10 == 0){
                vecNum = -1;
            }
        }
        return vecNum;
    }

    /// <summary>
    /// Checks the four corners on facing vec at (x,y) against raw map codes (low 12 bits), ignoring
    /// first-band codes. With flg 1 it returns 1 only when all four corners are floor-band. With
    /// flg 2 it returns 1 on any third-band corner, provided atrWlk[7] as an sbyte is not -1. Every
    /// other case returns 0.
    /// </summary>
    private int map_floor_chk(GameLib app, int num, int x, int y, int vec, int flg){
        int i;
        int j;
        int k;
        int cnt;
        int chk;
        int chkX;
        int chkY;
        cnt = 0;
        chkX = app.gchr_atr_size_x[num] - 1;
        chkY = app.gchr_atr_size_y[num] - 1;
        for(i = 0;i < 4;i++){
            j = x;
            k = y;
            switch(move_point_tbl2[vec & 3][i]){
            case 1:
                j += chkX;
                break;
            case 2:
                k += chkY;
                break;
            case 3:
                j += chkX;
                k += chkY;
                break;
            }
            chk = app.map_data[j / 60][k / 60] & 4095;
            if((chk >= app.atrWlk[KEY_DIR_7] && chk <= app.atrWlk[7]) || (app.atrWlk[7] == 0 && chk >= app.atrWlk[KEY_DIR_7] && chk <= app.atrWlk[3])){
                if(chk <= app.atrWlk[3]){
                    continue;
                }else if(chk <= app.atrWlk[5]){
                    cnt++;
                    if(flg == 1 && cnt >= 4){
                        return 1;
                    }
                }else if((sbyte)app.atrWlk[7] != -1 && chk <= app.atrWlk[7] && flg == 2){
                    return 1;
                }
            }
        }
        return 0;
    }

    /// <summary>
    /// Sorts each old/new coordinate pair into min and max so the span covers the whole move, then
    /// tests it against a solid strip one step wide. atrWlk[8] uses the low-y strip, [9] the high-y
    /// strip, which is two steps wide, [10] the low-x strip and [11] the high-x strip. Returns -1
    /// when the span misses the strip and the corner is on the far side or more than 60 away, and
    /// toti otherwise. With cel_move_cnt 4 and a cell at y=120, the strips run 120..135 and
    /// 150..180.
    /// </summary>
    private int hedge_hit_chk(GameLib app, int toti, int point, int souX, int souY, int disX, int disY, int mapX, int mapY){
        int tmp;
        if(souX > disX){
            tmp = disX;
            disX = souX;
            souX = tmp;
        }
        if(souY > disY){
            tmp = disY;
            disY = souY;
            souY = tmp;
        }
        mapX *= 60;
        mapY *= 60;
        if(toti <= app.atrWlk[8] && app.atrWlkCnt[8] > 0){
            if(souY > mapY + 60 / cel_move_cnt || disY < mapY){
                if((point & 2) == 0 || souY - (mapY + 60 / cel_move_cnt) > 60){
                    return -1;
                }
            }
        }else if(toti <= app.atrWlk[9] && app.atrWlkCnt[9] > 0){
            if(souY > mapY + 60 || disY < mapY + (60 - 60 / cel_move_cnt * 2)){
                if((point & 2) == 2 || mapY + (60 - 60 / cel_move_cnt * 2) - souY > 60){
                    return -1;
                }
            }
        }else if(toti <= app.atrWlk[10] && app.atrWlkCnt[10] > 0){
            if(souX > mapX + 60 / cel_move_cnt || disX < mapX){
                if((point & 1) == 0 || souX - (mapX + 60 / cel_move_cnt) > 60){
                    return -1;
                }
            }
        }else if(toti <= app.atrWlk[11] && app.atrWlkCnt[11] > 0){
            if(souX > mapX + 60 || disX < mapX + (60 - 60 / cel_move_cnt * 2)){
                if((point & 1) == 1 || mapX + (60 - 60 / cel_move_cnt * 2) - souX > 60){
                    return -1;
                }
            }
        }
        return toti;
    }

    /// <summary>
    /// An L shape is two of the strips used by hedge_hit_chk. The KEY_DIR_SC_DN range uses the
    /// low-y strip, and the KEY_DIR_1 range the high-y strip. Each pairs with the low-x strip up to
    /// KEY_DIR_SC_UP or atrWlk[14] and with the high-x strip above that. Returns -1 only when the
    /// move misses both strips.
    /// </summary>
    private int L_hit_chk(GameLib app, int toti, int point, int souX, int souY, int disX, int disY, int mapX, int mapY){
        int tmp;
        if(souX > disX){
            tmp = disX;
            disX = souX;
            souX = tmp;
        }
        if(souY > disY){
            tmp = disY;
            disY = souY;
            souY = tmp;
        }
        mapX *= 60;
        mapY *= 60;
        if(toti <= app.atrWlk[KEY_DIR_SC_DN] && app.atrWlkCnt[KEY_DIR_SC_DN] > 0){
            if(souY > mapY + 60 / cel_move_cnt || disY < mapY){
                if((point & 2) == 0 || souY - (mapY + 60 / cel_move_cnt) > 60){
                    if(toti <= app.atrWlk[KEY_DIR_SC_UP]){
                        if(souX > mapX + 60 / cel_move_cnt || disX < mapX){
                            if((point & 1) == 0 || souX - (mapX + 60 / cel_move_cnt) > 60){
                                return -1;
                            }
                        }
                    }else if(souX > mapX + 60 || disX < mapX + (60 - 60 / cel_move_cnt * 2)){
                        if((point & 1) == 1 || mapX + (60 - 60 / cel_move_cnt * 2) - souX > 60){
                            return -1;
                        }
                    }
                }
            }
        }else if(toti <= app.atrWlk[KEY_DIR_1] && app.atrWlkCnt[KEY_DIR_1] > 0){
            if(souY > mapY + 60 || disY < mapY + (60 - 60 / cel_move_cnt * 2)){
                if((point & 2) == 2 || mapY + (60 - 60 / cel_move_cnt * 2) - souY > 60){
                    if(toti <= app.atrWlk[14]){
                        if(souX > mapX + 60 / cel_move_cnt || disX < mapX){
                            if((point & 1) == 0 || souX - (mapX + 60 / cel_move_cnt) > 60){
                                return -1;
                            }
                        }
                    }else if(souX > mapX + 60 || disX < mapX + (60 - 60 / cel_move_cnt * 2)){
                        if((point & 1) == 1 || mapX + (60 - 60 / cel_move_cnt * 2) - souX > 60){
                            return -1;
                        }
                    }
                }
            }
        }
        return toti;
    }

    /// <summary>
    /// Tests the box at the new position only, from x..x+sizX, against a small square in one corner
    /// of the cell. KEY_DIR_2 is low x and low y, KEY_DIR_3 high x and low y, KEY_DIR_4 low x and
    /// high y, and KEY_DIR_5 high x and high y. Returns -1 when they do not overlap.
    /// </summary>
    private int blk_hit_chk(GameLib app, int toti, int point, int x, int y, int sizX, int sizY, int mapX, int mapY){
        mapX *= 60;
        mapY *= 60;
        if(toti <= app.atrWlk[KEY_DIR_2] && app.atrWlkCnt[KEY_DIR_2] > 0){
            if(x > mapX + 60 / cel_move_cnt || x + sizX < mapX || y > mapY + 60 / cel_move_cnt || y + sizY < mapY){
                return -1;
            }
        }else if(toti <= app.atrWlk[KEY_DIR_3] && app.atrWlkCnt[KEY_DIR_3] > 0){
            if(x > mapX + 60 || x + sizX < mapX + (60 - 60 / cel_move_cnt * 2) || y > mapY + 60 / cel_move_cnt || y + sizY < mapY){
                return -1;
            }
        }else if(toti <= app.atrWlk[KEY_DIR_4] && app.atrWlkCnt[KEY_DIR_4] > 0){
            if(x > mapX + 60 / cel_move_cnt || x + sizX < mapX || y > mapY + 60 || y + sizY < mapY + (60 - 60 / cel_move_cnt * 2)){
                return -1;
            }
        }else if(toti <= app.atrWlk[KEY_DIR_5] && app.atrWlkCnt[KEY_DIR_5] > 0){
            if(x > mapX + 60 || x + sizX < mapX + (60 - 60 / cel_move_cnt * 2) ||
                y > mapY + 60 || y + sizY < mapY + (60 - 60 / cel_move_cnt * 2)){
                return -1;
            }
        }
        return toti;
    }

    /// <summary>
    /// Mode 0 also stores the landing position for the current player index.
    /// </summary>
    private int ply_jump_chk(GameLib app, int x, int y, sbyte vec){
        return ply_jump_chk_sub(app, x, y, vec, 0);
    }

    /// <summary>
    /// Returns -1 for no jump, -2 when a blocking code or the map edge is met, -3 when a character
    /// lies on the path, 1 for a drop over one or two ledge cells with both corners landing lower,
    /// or 2 when both corners already stand above their cells at equal heights. Player index 0
    /// during an effect always gets -1.
    /// </summary>
    public int ply_jump_chk_sub(GameLib app, int x, int y, sbyte vec, int mode){
        int i;
        int setX;
        int setY;
        int chkX;
        int chkY;
        int mapX;
        int mapY;
        int sizX;
        int sizY;
        int toti;
        int heigh;
        int stepCnt;
        int jmpCnt;
        int grabCnt;
        int objX;
        int objY;
        int chk;
        int[] plH = new int[2];
        chk = -1;
        if(app.plyIdx == 0 && app.ply_efe_num >= 0){
            return -1;
        }
        sizX = app.gchr_atr_size_x[app.plyIdx] - 1;
        sizY = app.gchr_atr_size_y[app.plyIdx] - 1;
        chkX = chkY = jmpCnt = grabCnt = mapX = mapY = 0;
        for(i = 0;i < 2;i++){
            setX = x;
            setY = y;
            stepCnt = jmpCnt = 1;
            switch(move_point_tbl[vec][i]){
            case 1:
                setX += sizX;
                break;
            case 2:
                setY += sizY;
                break;
            case 3:
                setX += sizX;
                setY += sizY;
                break;
            }
            mapX = setX / 60;
            mapY = setY / 60;
            chkX = setX;
            chkY = setY;
            if(setX < 0 || setY < 0 || map_over_chk(app, app.plyIdx, mapX, mapY)){
                break;
            }
            toti = app.map_data[mapX][mapY] & 4095;
            // An atrWlk[KEY_DIR_6] value of 599, a code above it, or any code at or above
            // atrWlk[1] on an even vec rejects the jump with -2.
            if(app.atrWlk[KEY_DIR_6] == 599 || toti > app.atrWlk[KEY_DIR_6] || ((vec & 1) == 0 && toti >= app.atrWlk[1])){
                chk = -2;
                break;
            }
            heigh = app.map_dat_height[mapX][mapY] & KEY_DIR_1;
            plH[i] = app.gchr_height[app.plyIdx][move_point_tbl[vec][i]];
            if(plH[i] != heigh){
                heigh = plH[i] - heigh;
                if(heigh < 0){
                    // A higher cell on an odd vec with a ledge code walks forward from the object
                    // position one cell at a time. Up to two ledge cells are crossed, and the
                    // first non-ledge cell must be lower than the corner. The second corner's
                    // start is shifted by jmp_chk_hosei_tbl.
                    if((vec & 1) == 1 && toti >= app.atrWlk[1] && toti <= app.atrWlk[KEY_DIR_6]){
                        while(true){
                            chk = 0;
                            objX = app.gchr_object_x[app.plyIdx];
                            objY = app.gchr_object_y[app.plyIdx];
                            if(i > 0){
                                objX += jmp_chk_hosei_tbl[vec][0];
                                objY += jmp_chk_hosei_tbl[vec][1];
                            }
                            chkX = muki_pos_get(app, 0, (short)objX, vec, 60 * stepCnt);
                            chkY = muki_pos_get(app, 1, (short)objY, vec, 60 * stepCnt);
                            mapX = chkX / 60;
                            mapY = chkY / 60;
                            if(chkX < 0 || chkY < 0 || map_over_chk(app, app.plyIdx, mapX, mapY)){
                                chk = -2;
                                break;
                            }
                            toti = app.map_data[mapX][mapY] & 4095;
                            if(toti >= app.atrWlk[1]){
                                if(toti <= app.atrWlk[KEY_DIR_6]){
                                    stepCnt++;
                                    if(stepCnt <= 2){
                                        continue;
                                    }
                                }
                                chk = -2;
                                break;
                            }
                            if(plH[i] - (app.map_dat_height[mapX][mapY] & KEY_DIR_1) > 0){
                                grabCnt++;
                                break;
                            }
                            chk = -1;
                            break;
                        }
                        if(chk < 0){
                            break;
                        }
                        // The character sweep starts one cell short of the landing. grabCnt % 10
                        // == 2 means both corners found a landing, so the jump length is set.
                        chkX = muki_pos_get(app, 0, (short)setX, vec, 60 * (stepCnt - 1));
                        chkY = muki_pos_get(app, 1, (short)setY, vec, 60 * (stepCnt - 1));
                        if(grabCnt % 10 == 2){
                            jmpCnt = stepCnt;
                            chk = 1;
                        }
                    }else{
                        chk = -1;
                        break;
                    }
                }else{
                    // grabCnt counts corners standing above their cell in tens, so a second such
                    // corner gives result 2.
                    if(grabCnt / 10 == 1){
                        chk = 2;
                    }
                    grabCnt += 10;
                }
            }
            // Samples cel_move_cnt points one step apart from chkX/chkY along vec, for example 0,
            // 15, 30 and 45 when cel_move_cnt is 4. Any character found there gives -3.
            for(stepCnt = 0;stepCnt < (60 / (60 / cel_move_cnt));stepCnt++){
                setX = muki_pos_get(app, 0, (short)chkX, vec, 60 / cel_move_cnt * stepCnt);
                setY = muki_pos_get(app, 1, (short)chkY, vec, 60 / cel_move_cnt * stepCnt);
                if(chr_hit_chk(app, app.plyIdx, (short)setX, (short)setY, 0) >= 0){
                    chk = -3;
                    break;
                }
            }
            if(chk == -3){
                break;
            }
        }
        // Result 2 is cancelled when the two corners are at different heights.
        if(chk == 2 && plH[0] != plH[1]){
            chk = -1;
        }
        // The landing goes into ply_act_mov_pos at slot (plyIdx+1)*2, so indices 4 and 5 for
        // plyIdx 1. It is jmpCnt cells ahead of the object position, which is 1 cell for result 2.
        if(chk > 0 && mode == 0){
            app.ply_act_mov_pos[(app.plyIdx + 1) * 2] = muki_pos_get(app, 0, app.gchr_object_x[app.plyIdx], vec, 60 * jmpCnt);
            app.ply_act_mov_pos[(app.plyIdx + 1) * 2 + 1] = muki_pos_get(app, 1, app.gchr_object_y[app.plyIdx], vec, 60 * jmpCnt);
        }
        return chk;
    }

    /// <summary>
    /// On result 1, copies app.throw_chk_pos into ply_act_mov_pos. Characters 0 and 1 use slot
    /// (num+1)*2, and every other character uses slot 0.
    /// </summary>
    private int chr_throw_chk(GameLib app, int num, int masu, int ofsy){
        int chk = chr_throw_chk_sub(app, num, masu, ofsy, app.plyIdx);
        if(chk == 1){
            if(num < 2){
                app.ply_act_mov_pos[(num + 1) * 2] = app.throw_chk_pos[0];
                app.ply_act_mov_pos[(num + 1) * 2 + 1] = app.throw_chk_pos[1];
            }else{
                app.ply_act_mov_pos[0] = app.throw_chk_pos[0];
                app.ply_act_mov_pos[1] = app.throw_chk_pos[1];
            }
        }
        return chk;
    }
}
