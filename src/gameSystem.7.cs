/*
 * Runs per-frame movement for characters held in parallel arrays on app, indexed by character
 * number or by route slot. gchr_think is called once per frame for one character. While the
 * character is busy it steps it toward its target with gchr_move_add and advances any shake, spin,
 * swing, bounce, height or fade effect. Once everything has stopped, it reads the next waypoint of
 * the character's scripted route and applies that waypoint's effects. gchr_move starts a single
 * step in one of eight directions: it tests walkability through hit_chk and get_muki_atr, sets the
 * target, and can start pushing another character. Fades are stored per route slot in 12-bit fixed
 * point; move_char_exec advances them and move_char_exec_chk reports whether one is still running.
 */
using MiniJSON;
using UnityEngine;

public partial class gameSystem
{
    /*==========================================================================================================================*/
    /* キャラクタ行動系																																		*/
    /*==========================================================================================================================*/
    /*==============*/
    /* キャラクタ思考*/
    /*==============*/
    int gchr_think(GameLib app, int num, int flg)
    {
        int i;
        int ret, up;

        int viewIdx, addZ, restZ, rotWait;
        sbyte alphaObj, alphaTime;
        int chrIdx, saiOfs, work;
        short gravX, rotStep;
        int gravY;

        int retSt = 1;
        int conttalk;

        // i is this character's route slot, or -1 when it follows no scripted route; every move_*
        // array below is indexed by it.
        i = move_chr_chk(app, num);
        app.gchr_bef_x[num] = app.gchr_x[num];
        app.gchr_bef_y[num] = app.gchr_y[num];
        // ret is only reassigned from gchr_move_add, so the caller sees 0 when the character was
        // idle this frame, 2 when it arrived and 255 while it is still travelling.
        ret = 0;								//リターン値
        up = 1;									//プレイヤー用フラグ
        if (app.gchr_move_type[num] == 9)				//追跡型の場合は歩いても止まらないようにする
            up = 2;
        gravY = sub_dis_get(app, app.gchr_x[num], app.gchr_y[num], app.gchr_x[app.plyIdx], app.gchr_y[app.plyIdx]);

        // A character counts as busy if it has not reached its target or any bounce, shake, spin,
        // swing, fade or height change is still running; only busy characters step this frame.
        if (app.gchr_x[num] != app.gchr_object_x[num] || app.gchr_y[num] != app.gchr_object_y[num] || app.gchr_old_z[num] != 0
            || app.gchr_add_pru_cnt[num] != 0 || app.gchr_rot_add[num] != 0 || app.gchr_ang_idx[num] != 0 || move_char_exec_chk(app, i, num) != 0 || app.gchr_add_z[num] != 0)
        {		//移動中の場合
            // retSt 0 holds back the stopped-character handling below; branches further down set
            // it back to 1 when the work finishes within this same frame.
            retSt = 0;
            ret = gchr_move_add(app, num);
            app.gchr_stp_cnt[num] = 0;
            if (num == app.plyIdx && ret != 0)
            {	//正常に移動中の場合
                if (!Scr_lock_chk(app) && app.scr_msg_wait == 0 && app.sys_save[gameSystem.KEY_DIR_ANA_ALL2] != 0 && app.sys_save[KEY_DIR_14] > 1 && (app.joyTrg & _KEY_DIR_SELECT) != 0)
                {	//自動行動中にselectキーが押された場合
                    app.jidou_muki = -1;
                }
            }
            // A pushed character that has just landed on its square gets its special follow-up at
            // once, and retSt 1 lets the push-end handling below run in the same frame.
            if (app.pshChr == num && app.gchr_x[num] == app.gchr_object_x[num] && app.gchr_y[num] == app.gchr_object_y[num])
            {
                if (app.gchr_spc[num] == 5 || app.gchr_spc[num] == 6)
                {		//水着と非水着のチェンジ
                    sai_change_set(app, num);
                }
                sp_chr_hensu_set(app, num);
                retSt = 1;
            }
            // The shake alternates gchr_add_pru between 3 and 0, and the counter drops on each 0
            // frame. Example with count 2 and pru 3: 0, then count 1 and 3, then 0, then count 0
            // and it stays 0.
            if (app.gchr_add_pru_cnt[num] != 0)
            {	//プルプル処理中
                if (app.gchr_add_pru[num] == 0)
                {
                    app.gchr_add_pru_cnt[num]--;
                    if (app.gchr_add_pru_cnt[num] == 0)
                    {
                        app.gchr_add_pru[num] = 0;
                    }
                    else
                    {
                        app.gchr_add_pru[num] = 3;
                    }
                }
                else
                {								//プルプル処理中なら
                    app.gchr_add_pru[num] = 0;
                }
            }
            if (app.gchr_rot_add[num] != 0)
            {	//回転追加行動中
                rotStep = 1;
                // A value of 1 turns facing by -1 and any other nonzero value by +1; facing wraps
                // through 0..3 because of the &3 mask.
                if (app.gchr_rot_add[num] == 1)
                {
                    rotStep = -1;
                }
                rotWait = 0;
                // With gchr_rot_add_frame N set, facing only turns on frames where the counter
                // reaches N and resets, so N=3 turns once every third frame; 0 turns every frame.
                if (app.gchr_rot_add_frame[num] != 0)
                {
                    rotWait = 1;
                    app.gchr_rot_add_frame_add[num]++;
                    if (app.gchr_rot_add_frame_add[num] >= app.gchr_rot_add_frame[num])
                    {
                        rotWait = 0;
                        app.gchr_rot_add_frame_add[num] = 0;
                    }
                }
                if (rotWait == 0)
                {
                    app.gchr_muki[num] += (sbyte)rotStep;
                }
                app.gchr_muki[num] &= 3;
                if (app.gchr_talk_flg[num] != -1)
                {
                    app.gchr_talk_flg[num] = app.gchr_muki[num];
                }

                // The spin ends when facing comes back to gchr_rot_muki. The waypoint sets that to
                // the current facing, so a +1 spin from facing 0 goes 1, 2, 3, 0 and makes one
                // full turn.
                if (app.gchr_muki[num] == app.gchr_rot_muki[num])
                {
                    app.gchr_rot_add[num] = 0;
                    app.gchr_rot_add_frame[num] = 0;
                }
            }
            // Swing: index 1 steps +1 and 2 steps -1. Each wrap back to 0 counts one swing, so a
            // count of 2 starting from 0 takes eight steps.
            if (app.gchr_ang_idx[num] != 0)
            {
                rotStep = 1;
                if (app.gchr_ang_idx[num] != 1)
                {
                    rotStep = -1;
                }
                app.gchr_ang[num] += (sbyte)rotStep;
                app.gchr_ang[num] &= 3;
                if (app.gchr_ang[num] == 0)
                {
                    app.gchr_ang_cnt[num]--;
                    if (app.gchr_ang_cnt[num] <= 0)
                    {
                        app.gchr_ang_idx[num] = 0;
                    }
                }
            }

            // Steps any alpha or blend fade for this route slot; it does nothing when i is -1.
            move_char_exec(app, i, num);

            if (app.gchr_old_z[num] != 0)
            {	//Ｚ移動
                int pyon_no, pyon_idx;
                // gchr_old_z packs a table row and a bounce count: 23 means row 2 of pyon_spd_tbl
                // with 3 bounces left.
                pyon_no = app.gchr_old_z[num] / 10;
                pyon_idx = app.gchr_old_z[num] % 10;

                rotWait = 0;
                // Bounce physics only advance on frames where the counter was 0 before the
                // increment, so gchr_rot_add_frame is the period: 1 means every frame, 3 means
                // every third.
                if (app.gchr_rot_add_frame_add[num] == 0)
                {
                    rotWait = 1;
                }
                app.gchr_rot_add_frame_add[num]++;
                if (app.gchr_rot_add_frame_add[num] >= app.gchr_rot_add_frame[num])
                {
                    app.gchr_rot_add_frame_add[num] = 0;
                }

                if (rotWait != 0)
                {
                    // gchr_bef_z is the spin direction during a bounce: 1 turns by -1 and any
                    // other nonzero value by +1.
                    if (app.gchr_bef_z[num] != 0)
                    {	//回転追加行動中
                        rotStep = 1;
                        if (app.gchr_bef_z[num] == 1)
                        {
                            rotStep = -1;
                        }
                        app.gchr_muki[num] += (sbyte)rotStep;
                        app.gchr_muki[num] &= 3;

                    }

                    // During a bounce gchr_object_z is a vertical velocity, not a target. Each
                    // active frame subtracts the row's second value from it, then adds the
                    // velocity to the height.
                    app.gchr_object_z[num] -= pyon_spd_tbl[pyon_no][1];
                    app.gchr_z[num] += app.gchr_object_z[num];
                    // On landing the height is clamped to 0 and one bounce is used. Any remaining
                    // bounce restarts with the launch velocity kept in gchr_make_z; the last one
                    // clears gchr_old_z to 0 and resets the frame counter.
                    if (app.gchr_z[num] <= 0)
                    {
                        app.gchr_z[num] = 0;
                        pyon_idx--;
                        if (pyon_idx > 0)
                        {
                            app.gchr_object_z[num] = app.gchr_make_z[num];
                        }
                        else
                        {
                            pyon_no = pyon_idx = 0;
                            app.gchr_rot_add_frame_add[num] = 0;
                        }
                        app.gchr_old_z[num] = pyon_no * 10 + pyon_idx;

                    }
                }

            }
            else if (app.gchr_add_z[num] != 0)
            {	//Ｚ移動追加
                // Height moves by gchr_add_zspd per frame and the last step is cut so it never
                // overshoots. Example: add 10, speed 4 gives steps 4 (rest 6), 4 (rest 2), then 2
                // (rest 0).
                restZ = app.gchr_add_z[num] - app.gchr_add_zspd[num];
                addZ = app.gchr_add_zspd[num];
                if (addZ > 0 && restZ < 0)
                {
                    addZ = app.gchr_add_z[num];
                    restZ = 0;
                }
                else if (addZ < 0 && restZ > 0)
                {
                    addZ = app.gchr_add_z[num];
                    restZ = 0;
                }
                app.gchr_z[num] += addZ;
                app.gchr_add_z[num] = restZ;

            }
            else if (i != -1 && app.gchr_x[num] == app.gchr_object_x[num] && app.gchr_y[num] == app.gchr_object_y[num]
                && app.gchr_add_pru_cnt[num] == 0 && app.gchr_rot_add[num] == 0 && app.gchr_ang_idx[num] == 0)
            {	//移動終了時
                // When the character stands on a moving floor with a nonzero offset, the reached
                // target is written into the route entry at the current index. That index already
                // points past the consumed waypoint.
                int idx = mov_yuka_ctrl_idx_get(app, num);
                if (idx != -1)
                {
                    if (app.mov_yuka_x[idx] != 0 || app.mov_yuka_y[idx] != 0)
                    {
                        app.move_pos_x[i][app.move_pos_idx[i]] = app.gchr_object_x[num];
                        app.move_pos_y[i][app.move_pos_idx[i]] = app.gchr_object_y[num];
                    }
                }
                // The waypoint is only consumed after any running fade has finished.
                if (move_char_exec_chk(app, i, num) == 0)
                {
                    retSt = 1;
                }

            }
            // The player's encounter check runs on each frame they stand exactly on their target
            // and are not on a moving floor.
            if (num == app.plyIdx && app.gchr_x[num] == app.gchr_object_x[num] && app.gchr_y[num] == app.gchr_object_y[num] && mov_yuka_chk(app, app.plyIdx) == 0)
            {
                encounter_chk(app);
            }
        }

        // Stopped handling is skipped entirely while bit 2 of gchr_flg is set.
        if (retSt != 0 && (app.gchr_flg[num] & 2) == 0)
        {				//キャラクタの移動がストップした場合
            if (app.gchr_move_type[num] >= 10 && app.gchr_move_type[num] <= 13)
            {	//実測移動型の自律行動型の場合はすぐにまた歩かせる
                // Move types 10 to 13 walk again 60 units in their last move direction as soon as
                // they stop.
                gctrl_gchr_move(app, num, app.gchr_move_muki[num], 60, 1, app.gchr_spd[num], 60);
            }

            // End of a push: facing 1 is changed to 0 and pshChr is cleared. Then a character is
            // searched for at the target.
            if (app.pshChr == num)
            {					//押して移動中
                if (app.gchr_muki[num] == 1)
                {
                    app.gchr_muki[num] = 0;
                }
                app.pshChr = -1;
                chrIdx = chr_idx_search(app, num, app.gchr_object_x[num], app.gchr_object_y[num], 0);
                if (chrIdx != -1)
                {
                    // Script parameters for the event: scr_hensu[KEY_DIR_SC_DN] gets 5 plus the
                    // image number's offset from 93 for special types 5 and 6, or 3 otherwise.
                    // scr_hensu[11] gets the pushed character's number.
                    app.scr_flg[10] = 2;
                    if (app.gchr_spc[num] == 5 || app.gchr_spc[num] == 6)
                    {
                        saiOfs = app.gchr_image_num[num] - 93;
                        app.scr_hensu[KEY_DIR_SC_DN] = (short)(5 + saiOfs);
                    }
                    else
                    {
                        app.scr_hensu[KEY_DIR_SC_DN] = 3;
                    }
                    app.scr_hensu[11] = (short)num;
                    if (Scr_event_go_chk(app, (short)chrIdx))
                    {
                        // Returning 2 when the event starts skips route processing for this frame.
                        return 2;
                    }
                }
            }

            app.gchr_flg[num] &= ~0x0200;
            // Route waypoints are only read while the character is not on a moving floor.
            if (i != -1 && mov_yuka_chk(app, num) == 0)
            {
                // The wait loaded from the previous waypoint counts down one per stopped frame
                // before the next waypoint is read.
                if (app.move_wait_time[i] > 0)
                {	//時間調整中
                    app.move_wait_time[i]--;
                }
                else if (app.move_pos_idx[i] < app.move_pos_cnt[i])
                {	//目的地位置が残っている場合
                    // conttalk records whether this waypoint started anything that needs later
                    // frames; if it is still 0 at the end, a finished route can release the
                    // character immediately.
                    conttalk = 0;
                    app.gchr_object_x[num] = app.move_pos_x[i][app.move_pos_idx[i]];
                    app.gchr_object_y[num] = app.move_pos_y[i][app.move_pos_idx[i]];
                    if (num == app.plyIdx)
                    {
                        app.ply_old_x = app.gchr_object_x[num];
                        app.ply_old_y = app.gchr_object_y[num];
                    }
                    // A jump waypoint teleports the character, so the current position already
                    // equals the target and no step follows.
                    if (app.move_jmp[i][app.move_pos_idx[i]] != 0)
                    {		//ジャンプ移動
                        app.gchr_x[num] = app.move_pos_x[i][app.move_pos_idx[i]];
                        app.gchr_y[num] = app.move_pos_y[i][app.move_pos_idx[i]];
                        gctrl_play_pos_set(app, num);
                        // Autosave is only requested for the player, and only while script
                        // variable 261 is 0.
                        if (num == app.plyIdx && app.scr_hensu[261] == 0)
                        {		//自動保存フラグを起動
                            app.q_save_flg = true;
                        }

                        viewIdx = v2_chr_view_chk(app, num);
                        if (viewIdx != -1)
                        {	//見下ろし視点カメラ移動可能範囲
                            // If the character lands outside the camera's allowed box, scr_flg[13]
                            // is cleared before the view is switched.
                            if (app.v2_scr_min_x[viewIdx] > app.gchr_x[num] || app.v2_scr_max_x[viewIdx] < app.gchr_x[num] ||
                                app.v2_scr_min_y[viewIdx] > app.gchr_y[num] || app.v2_scr_max_y[viewIdx] < app.gchr_y[num])
                            {
                                app.scr_flg[13] = 0;
                            }
                            char_view_change(app, num);
                            conttalk = 1;				//常に再チェック
                        }
                    }
                    app.gchr_spd[num] = app.move_spd[i][app.move_pos_idx[i]];
                    app.gchr_ang[num] = app.move_ang[i][app.move_pos_idx[i]];
                    // Facing from the waypoint applies when bit 0x80 is clear or flg2 bit 0x08
                    // overrides it.
                    if ((app.gchr_flg[num] & 0x80) == 0 || (app.gchr_flg2[num] & 0x08) != 0)
                    {	//自動移動禁止OFFの場合
                        if (app.move_muki[i][app.move_pos_idx[i]] == 127)
                        {		//向きを移動方向から求める場合
                            // Only applies while distance remains, so a jump waypoint keeps its
                            // old facing.
                            if (app.gchr_x[num] != app.move_pos_x[i][app.move_pos_idx[i]] || app.gchr_y[num] != app.move_pos_y[i][app.move_pos_idx[i]])
                            {
                                gravX = sub_deg_get(app, app.gchr_x[num], app.gchr_y[num],
                                    app.gchr_object_x[num], app.gchr_object_y[num]);
                                // Degrees are rounded to the nearest quarter turn: 100 gives
                                // (145/90)&3 = 1, and 350 gives 395/90 = 4, which wraps to 0.
                                app.gchr_muki[num] = (sbyte)(((gravX + 45) / 90) & 3);
                                if (app.gchr_talk_flg[num] != -1)
                                {
                                    app.gchr_talk_flg[num] = app.gchr_muki[num];
                                }
                                gctrl_play_muki_set(app, num);
                                conttalk = 1;				//常に再チェック
                            }
                        }
                        else
                        {
                            app.gchr_muki[num] = app.move_muki[i][app.move_pos_idx[i]];
                            if (app.gchr_talk_flg[num] != -1)
                            {
                                app.gchr_talk_flg[num] = app.gchr_muki[num];
                            }
                            gctrl_play_muki_set(app, num);
                            conttalk = 1;				//常に再チェック
                        }
                    }

                    // This wait starts counting only after the character has stopped at this
                    // waypoint's target.
                    app.move_wait_time[i] = app.move_wait[i][app.move_pos_idx[i]];

                    if (app.move_flg_set[i][app.move_pos_idx[i]] != 0)
                    {		//フラグを立てる
                        app.gchr_flg[num] |= app.move_flg_set[i][app.move_pos_idx[i]];
                        // Bit 0x20 also calls set_hit_atr with false at the character's old
                        // position.
                        if ((app.move_flg_set[i][app.move_pos_idx[i]] & 0x20) != 0)
                        {					//キャラ座標を非キャラ移動可能範囲に設定する
                            set_hit_atr(app, app.gchr_old_x[num], app.gchr_old_y[num],
                                 app.gchr_atr_size_x[num], app.gchr_atr_size_y[num], false);
                            conttalk = 1;				//常に再チェック
                        }
                    }
                    if (app.move_flg_clr[i][app.move_pos_idx[i]] != 0)
                    {		//フラグを下ろす
                        // Bits listed in move_flg_clr are removed from gchr_flg.
                        app.gchr_flg[num] &= ~app.move_flg_clr[i][app.move_pos_idx[i]];
                        conttalk = 1;
                    }
                    if (app.move_pyon_cnt[i][app.move_pos_idx[i]] != 0)
                    {	//Ｚ上昇追加
                        // The route value is stored in the packed row*10+count form. The first
                        // table column is the launch velocity, the spin direction comes from
                        // move_pyon_rot, and the period defaults to 1.
                        app.gchr_old_z[num] = app.move_pyon_cnt[i][app.move_pos_idx[i]];
                        int pyon_no = app.gchr_old_z[num] / 10;
                        app.gchr_object_z[num] = app.gchr_make_z[num] = pyon_spd_tbl[pyon_no][0];
                        app.gchr_bef_z[num] = app.move_pyon_rot[i][app.move_pos_idx[i]];
                        app.gchr_rot_add_frame[num] = 1;		//frame_cnt
                        app.gchr_rot_add_frame_add[num] = 0;
                        if (app.move_pyon_rot_frame[i][app.move_pos_idx[i]] != 0)
                        {						//リズム指定
                            app.gchr_rot_add_frame[num] = app.move_pyon_rot_frame[i][app.move_pos_idx[i]];
                        }
                        conttalk = 1;					//常に再チェック

                    }
                    else if (app.move_pyon_rot[i][app.move_pos_idx[i]] != 0)
                    {	//回転追加
                        // A spin without a bounce targets the current facing (gchr_talk_flg when
                        // set). Priming the counter to the frame count makes the first turn happen
                        // on the next frame.
                        app.gchr_rot_add[num] = app.move_pyon_rot[i][app.move_pos_idx[i]];
                        if (app.gchr_talk_flg[num] != -1)
                        {
                            app.gchr_rot_muki[num] = app.gchr_talk_flg[num];
                            app.gchr_muki[num] = app.gchr_talk_flg[num];
                        }
                        else
                        {
                            app.gchr_rot_muki[num] = app.gchr_muki[num];
                        }
                        app.gchr_rot_add_frame[num] = 0;
                        if (app.move_pyon_rot_frame[i][app.move_pos_idx[i]] != 0)
                        {						//フレーム指定
                            app.gchr_rot_add_frame[num] = app.move_pyon_rot_frame[i][app.move_pos_idx[i]];
                            app.gchr_rot_add_frame_add[num] = app.gchr_rot_add_frame[num];
                        }
                        conttalk = 1;
                    }
                    if (app.move_draw_ofx[i][app.move_pos_idx[i]] != 0)
                    {			//描画位置のＸをずらす
                        // Draw offsets add onto the existing offset rather than replacing it.
                        app.gchr_ofs_x[num] += app.move_draw_ofx[i][app.move_pos_idx[i]];
                        conttalk = 1;
                    }
                    if (app.move_draw_ofy[i][app.move_pos_idx[i]] != 0)
                    {			//描画位置のＹをずらす
                        app.gchr_ofs_y[num] += app.move_draw_ofy[i][app.move_pos_idx[i]];
                        conttalk = 1;
                    }
                    if (app.move_ang_cnt[i][app.move_pos_idx[i]] != 0)
                    {			//全方位振り
                        app.gchr_ang_cnt[num] = app.move_ang_cnt[i][app.move_pos_idx[i]];
                        app.gchr_ang_idx[num] = 1;
                        // move_ang 3 makes the swing run backwards.
                        if (app.move_ang[i][app.move_pos_idx[i]] == 3)
                        {
                            app.gchr_ang_idx[num] = 2;
                        }
                        app.gchr_ang[num] = 0;
                        conttalk = 1;
                    }
                    if (app.move_pru_cnt[i][app.move_pos_idx[i]] != 0)
                    {			//スプライトをプルプルさせる
                        app.gchr_add_pru_cnt[num] = app.move_pru_cnt[i][app.move_pos_idx[i]];
                        // The shake starts in its 3 state, so the first frame switches it to 0.
                        app.gchr_add_pru[num] = 3;
                        conttalk = 1;
                    }
                    // -1 means no fade. A fade already running is cancelled by zeroing its speed,
                    // and time 0 or less sets alpha immediately.
                    if (app.move_alpha[i][app.move_pos_idx[i]] != -1)
                    {					//アルファ変化指定
                        alphaObj = app.move_alpha[i][app.move_pos_idx[i]];
                        alphaTime = app.move_alpha_time[i][app.move_pos_idx[i]];
                        app.move_alpha_spd[i] = 0;
                        if (alphaTime <= 0)
                        {		//時間指定なし
                            app.gchr_alpha[num] = alphaObj;
                        }
                        else
                        {
                            if (app.gchr_alpha[num] != alphaObj)
                            {
                                // 12-bit fixed point: fading 0 to 16 over 8 frames gives target
                                // 65536 and speed 8192 per frame.
                                app.move_alpha_obj[i] = alphaObj << 12;
                                app.move_alpha_now[i] = app.gchr_alpha[num] << 12;
                                app.move_alpha_spd[i] = (app.move_alpha_obj[i] - app.move_alpha_now[i]) / alphaTime;
                                conttalk = 1;
                            }
                        }
                    }
                    if (app.move_blend_add[i][app.move_pos_idx[i]] != -1)
                    {
                        // Blend follows the same scheme. The base number is kept for
                        // move_char_exec, and time 0 or less copies count and number straight to
                        // the character.
                        app.move_blend_add_base[i] = app.move_blend_add[i][app.move_pos_idx[i]];
                        work = app.move_blend_add_time[i][app.move_pos_idx[i]];
                        app.move_blend_add_cnt_max[i] = app.move_blend_add_cnt[i][app.move_pos_idx[i]] << 12;
                        app.move_blend_add_cnt_now[i] = 0;
                        app.move_blend_add_spd[i] = 0;
                        if (work <= 0)
                        {
                            app.gchr_blend_add_cnt[num] = app.move_blend_add_cnt[i][app.move_pos_idx[i]];
                            app.gchr_blend_add_num[num] = app.move_blend_add[i][app.move_pos_idx[i]];
                        }
                        else
                        {
                            app.move_blend_add_cnt_now[i] = app.gchr_blend_add_cnt[num] << 12;
                            // Per-frame speed runs from the character's current blend count to the
                            // target count over work frames.
                            app.move_blend_add_spd[i] = ((app.move_blend_add_cnt_max[i] - (app.gchr_blend_add_cnt[num] << 12)) / work);
                            conttalk = 1;
                        }
                    }

                    if (app.move_pos_z[i][app.move_pos_idx[i]] != 0)
                    {		//Ｚ移動追加
                        // The height change runs in the busy phase until gchr_add_z reaches 0.
                        app.gchr_add_z[num] = app.move_pos_z[i][app.move_pos_idx[i]];
                        app.gchr_add_zspd[num] = app.move_zspd[i][app.move_pos_idx[i]];
                        conttalk = 1;
                    }
                    // Effects are skipped while scr_flg[136] is 2, and every parameter is masked
                    // to its low byte.
                    if (app.move_efe_para[i][app.move_pos_idx[i]][0] != 0 && app.scr_flg[136] != 2)
                    {
                        if ((app.move_efe_para[i][app.move_pos_idx[i]][0] & 0xff) == 17)
                        {
                            // For effect type 17 the fourth argument packs parameters 6, 5 and 3
                            // into 24 bits: 1, 2 and 3 give 0x010203.
                            work = (app.move_efe_para[i][app.move_pos_idx[i]][6] & 0xff) << 16 | (app.move_efe_para[i][app.move_pos_idx[i]][5] & 0xff) << 8 | app.move_efe_para[i][app.move_pos_idx[i]][3] & 0xff;
                        }
                        else
                        {
                            work = (app.move_efe_para[i][app.move_pos_idx[i]][3] & 0xff);
                        }
                        efe_set(app, app.move_efe_para[i][app.move_pos_idx[i]][0] & 0xff,
                            app.move_efe_para[i][app.move_pos_idx[i]][1] & 0xff,
                            app.move_efe_para[i][app.move_pos_idx[i]][2] & 0xff,
                            work, app.move_efe_para[i][app.move_pos_idx[i]][4] & 0xff);
                    }
                    // A sound value of 99 means no sound.
                    if (app.move_snd_para[i][app.move_pos_idx[i]][0] != 99)
                    {
                        scr_snd_req(app, app.move_snd_para[i][app.move_pos_idx[i]][0] & 0xff,
                            app.move_snd_para[i][app.move_pos_idx[i]][1] & 0xff);
                    }
                    // This loop runs once, so only slot 0 is used; -1 marks an empty entry.
                    for (work = 0; work < 1; work++)
                    {
                        if (app.move_fset_para[i][app.move_pos_idx[i]][work][0] != -1)
                        {
                            scr_flg_set(app, app.move_fset_para[i][app.move_pos_idx[i]][work][0], app.move_fset_para[i][app.move_pos_idx[i]][work][1]);
                        }
                        if (app.move_hset_para[i][app.move_pos_idx[i]][work][0] != -1)
                        {
                            scr_hensu_set(app, app.move_hset_para[i][app.move_pos_idx[i]][work][0], app.move_hset_para[i][app.move_pos_idx[i]][work][1]);
                        }
                    }
                    for (work = 0; work < 1; work++)
                    {
                        // Command 86 sets vibration time from the entry's second value.
                        switch (app.move_cmd_para[i][app.move_pos_idx[i]][work][0])
                        {
                            case 86:
                                vib_time_set(app, app.move_cmd_para[i][app.move_pos_idx[i]][work][1]);
                                break;
                        }
                    }
                    // The index is advanced only after every field of this waypoint has been read.
                    app.move_pos_idx[i]++;
                    // The character is released at once only when nothing was started, the route
                    // does not loop, no wait is pending, this was the last waypoint and the
                    // character already stands on its target.
                    if (conttalk == 0 && app.move_lop_flg[i] == 0 && app.move_wait_time[i] == 0 && app.move_pos_idx[i] >= app.move_pos_cnt[i]
                        && app.gchr_object_x[num] == app.gchr_x[num] && app.gchr_object_y[num] == app.gchr_y[num])
                    {					//終点に辿り着いた場合
                        move_chr_kill(app, num);
                    }
                }
                else if (app.move_lop_flg[i] != 0)
                {
                    // A looping route restarts at 0; the first waypoint is read on the next
                    // stopped frame.
                    app.move_pos_idx[i] = 0;
                }
                else
                {
                    // A non-looping route that has run out releases the character.
                    move_chr_kill(app, num);
                }
            }
        }

        return ret;
    }
    /*==============*/
    /* 移動中判定	*/
    /*==============*/
    int move_char_exec_chk(GameLib app, int moveChrIdx, int num)
    {
        // Reports 1 while the slot's alpha or blend fade still has nonzero speed, and always
        // reports 0 for slot -1.
        int ret = 0;
        if (moveChrIdx != -1)
        {
            if (app.move_alpha_spd[moveChrIdx] != 0)
            {
                ret = 1;
            }
            else if (app.move_blend_add_spd[moveChrIdx] != 0)
            {
                ret = 1;
            }
        }

        return ret;
    }
    /*==============*/
    /* 移動実行		*/
    /*==============*/
    void move_char_exec(GameLib app, int moveChrIdx, int num)
    {
        if (moveChrIdx != -1)
        {
            // Alpha is handled first; the blend fade only advances after the alpha fade has
            // finished.
            if (app.move_alpha_spd[moveChrIdx] != 0)
            {				//アルファ変化指定
                app.move_alpha_now[moveChrIdx] += app.move_alpha_spd[moveChrIdx];
                // An overshoot in either direction snaps the value to the target and zeroes the
                // speed, which ends the fade.
                if ((app.move_alpha_spd[moveChrIdx] < 0 && app.move_alpha_now[moveChrIdx] <= app.move_alpha_obj[moveChrIdx])
                    || (app.move_alpha_spd[moveChrIdx] > 0 && app.move_alpha_now[moveChrIdx] >= app.move_alpha_obj[moveChrIdx]))
                {
                    app.move_alpha_now[moveChrIdx] = app.move_alpha_obj[moveChrIdx];
                    app.move_alpha_spd[moveChrIdx] = 0;
                }
                // Dividing by 4096 turns the 12-bit fixed-point value back into a whole alpha,
                // truncated toward zero.
                app.gchr_alpha[num] = (sbyte)((float)app.move_alpha_now[moveChrIdx] / 4096);
            }
            else if (app.move_blend_add_spd[moveChrIdx] != 0)
            {
                app.move_blend_add_cnt_now[moveChrIdx] += app.move_blend_add_spd[moveChrIdx];
                if ((app.move_blend_add_spd[moveChrIdx] < 0 && app.move_blend_add_cnt_now[moveChrIdx] <= app.move_blend_add_cnt_max[moveChrIdx])
                    || (app.move_blend_add_spd[moveChrIdx] > 0 && app.move_blend_add_cnt_now[moveChrIdx] >= app.move_blend_add_cnt_max[moveChrIdx]))
                {
                    app.move_blend_add_cnt_now[moveChrIdx] = app.move_blend_add_cnt_max[moveChrIdx];
                    app.move_blend_add_spd[moveChrIdx] = 0;
                }
                app.gchr_blend_add_cnt[num] = (sbyte)((float)app.move_blend_add_cnt_now[moveChrIdx] / 4096);
                app.gchr_blend_add_num[num] = app.move_blend_add_base[moveChrIdx];
            }
        }
    }

    /*=========================*/
    /* キャラクタ移動			*/
    /*=========================*/
    void gchr_move(GameLib app, int num, sbyte code, short movesize, int flg, int speed, int chrSiz)
    {
        int i = 0;
        int hit = 0;
        int wk = 0;
        int chrIdx;
        short xleftx, xlefty;
        short slant = 0;
        short x, y;
        sbyte muki2;
        int msX = 0, msY = 0, gclm = 0;
        // A negative code repeats gchr_old_move. -2 also zeros size and speed, so the facing can
        // change but the walk branch below is skipped.
        if (code < 0)
        {
            if (code == -2)
            {
                movesize = 0;
                speed = 0;
            }
            code = app.gchr_old_move[num];
        }
        // Speed is stored before any checks, even if the move turns out to be blocked.
        app.gchr_spd[num] = (short)speed;
        x = app.gchr_x[num];
        y = app.gchr_y[num];
        // When the KEY_DIR_2 bit is set in code, the target stays at the current position.
        if ((code & KEY_DIR_2) == 0)
        {			//移動
            msX = code & KEY_DIR_1;
            // Low four bits: 0 is +x, 1 is -y, 2 is -x and 3 is +y. Values 4 to 7 move both axes
            // and reduce code to 0 or 2; for example 6 gives -x, +y and code 2.
            switch (code & 15)
            {			//８方向
                case 0:
                    x += movesize;
                    xlefty = (short)(x + movesize);
                    msY = movesize;
                    break;
                case 1:
                    y -= movesize;
                    xleftx = y;
                    gclm = -movesize;
                    break;
                case 2:
                    x -= movesize;
                    xlefty = x;
                    msY = -movesize;
                    break;
                case 3:
                    y += movesize;
                    xleftx = (short)(y + movesize);
                    gclm = movesize;
                    break;
                case 4:
                    x += movesize;
                    y -= movesize;
                    code = 0;
                    slant = -1;
                    break;
                case 5:
                    x -= movesize;
                    y -= movesize;
                    code = 2;
                    slant = -1;
                    break;
                case 6:
                    x -= movesize;
                    y += movesize;
                    code = 2;
                    slant = 1;
                    break;
                case 7:
                    x += movesize;
                    y += movesize;
                    code = 0;
                    slant = 1;
                    break;
            }
        }
        // The move direction is always recorded, but facing only follows it while bit 0x80 is
        // clear.
        app.gchr_move_muki[num] = (sbyte)(code & 15);
        if ((app.gchr_flg[num] & 0x80) == 0)
        {
            app.gchr_muki[num] = (sbyte)(code & 15);
        }
        muki2 = app.gchr_muki[num];
        if ((app.gchr_flg[num] & 0xc00) != 0) //移動禁止は常に変更
        {
            muki2 = app.gchr_move_muki[num];
        }
        // Bit 16 in code, or zero speed, skips walkability and movement altogether.
        if ((code & 16) == 0 && speed != 0)
        {		//右左上下移動or強制解除
            code &= 15;
            // When chrSiz is above 1, hit and i stay 0, so both walkability tests below pass.
            if (chrSiz <= 1)
            {
                xleftx = y;
                xlefty = x;
                if (app.gchr_move_muki[num] == 0)
                {
                    xlefty = (short)(x + movesize);
                }
                else if (app.gchr_move_muki[num] == 3)
                {
                    xleftx = (short)(y + movesize);
                }
                // hit is the attribute at the target point, and get_muki_atr reduces it to the
                // four bits relevant to this direction.
                hit = hit_chk(app, x, y, 0, 0);					//移動中央値の移動可能判定値
                i = get_muki_atr(app, hit, app.gchr_move_muki[num]);

                // For the player, scr_flg[KEY_DIR_23] overrides the map test; 85 is used as a
                // blocked result, since it has all the 0x55 bits set.
                if (num == app.plyIdx && app.scr_flg[KEY_DIR_23] != 0)
                {
                    if (app.scr_flg[KEY_DIR_23] == 1)
                    {
                        chrIdx = chr_idx_search(app, app.plyIdx, x, y, 0);
                        if (chrIdx == -1 || app.gchr_char_type[chrIdx] == 2 || app.gchr_char_type[chrIdx] == 11 || app.gchr_char_type[chrIdx] == KEY_DIR_SC_UP)
                        {
                            wk = hit_chk2(app, x, y, 0, 0);					//移動中央値の移動可能判定値
                            // Mode 1 only allows the step when hit_chk2 returns 47 to 50 and the
                            // target holds no character, or one of type 2, 11 or KEY_DIR_SC_UP.
                            if (wk >= 47 && wk <= 50)
                            {
                                hit = i = 0;
                            }
                            else
                            {
                                hit = 85;
                            }
                        }
                        else
                        {
                            hit = 85;
                        }
                    }
                    else
                    {
                        hit = hit_chk2(app, x, y, 0, 0);					//移動中央値の移動可能判定値
                        // Any other mode blocks only when hit_chk2 returns exactly 60.
                        if (hit >= 60 && hit <= 60)
                        {
                            hit = 85;
                        }
                        else
                        {
                            hit = i = 0;
                        }
                    }
                }
                if (app.gchr_char_type[num] == 1)
                {	//主人公
                    // If the target has none of the 0xaa bits, a character there of type 2 or
                    // KEY_DIR_SC_UP, or a search result of 256, forces those bits on.
                    if ((hit & 0xaa) == 0)
                    {	//水に触れているか
                        chrIdx = chr_idx_search(app, num, x, y, 0);
                        if (chrIdx == 256 || (chrIdx != -1 && (app.gchr_char_type[chrIdx] == 2 || app.gchr_char_type[chrIdx] == KEY_DIR_SC_UP)))
                        {
                            hit |= 0xaa;
                        }
                    }
                }
            }
            // The first test uses the direction bits 0x0a of i; forced moves (flg 2) and types 2,
            // 9, 11 and KEY_DIR_SC_UP skip it.
            if ((i & 0x0a) == 0 || flg == 2 || app.gchr_char_type[num] == 2 || app.gchr_char_type[num] == 9 || app.gchr_char_type[num] == 11 || app.gchr_char_type[num] == KEY_DIR_SC_UP)
            {			//移動可能な場合 or 強制移動 or 騎獣
                // The second test uses the 0x55 bits of hit and is overridden by gchr_flg bit
                // 0x40000.
                if ((hit & 0x55) == 0 || (app.gchr_flg[num] & 0x0040000) != 0)
                {			//移動可能な場合 or 非ジャンプ解除
                    // A hit value of 256 returns without changing the target or facing.
                    if (hit == 256)
                    {
                        return;
                    }
                    if (num == app.plyIdx)
                    {
                        app.player_walk_end_flg |= 2;
                    }
                    app.gchr_old_move[num] = code;
                    app.gchr_object_x[num] = x;
                    app.gchr_object_y[num] = y;
                    // Types 2, 11 and KEY_DIR_SC_UP do not mark their target with set_hit_atr.
                    if (app.gchr_char_type[num] != 2 && app.gchr_char_type[num] != 11 && app.gchr_char_type[num] != KEY_DIR_SC_UP)
                    {		//騎獣ではない場合
                        set_hit_atr(app, app.gchr_object_x[num], app.gchr_object_y[num],
                            app.gchr_atr_size_x[num], app.gchr_atr_size_y[num], true);
                    }
                    // The first step is taken in this same call; the player's encounter check runs
                    // if that step already reaches the target.
                    gchr_move_add(app, num);
                    if (num == app.plyIdx && app.gchr_x[num] == app.gchr_object_x[num] && app.gchr_y[num] == app.gchr_object_y[num] && mov_yuka_chk(app, app.plyIdx) == 0)
                    {
                        encounter_chk(app);
                    }
                }
                else
                {
                    // gchr_stp_cnt counts blocked attempts and is capped at 80.
                    if (app.gchr_stp_cnt[num] < 80)
                    {
                        app.gchr_stp_cnt[num] += 1;
                    }
                    if (num == app.plyIdx)
                    {
                        app.movKey = 0;
                        if (app.worpWalk != 0)
                        {		//プレイヤー移動の無理やり終了
                            app.worpWalk = 1;
                            app.player_walk_end_flg |= 4;
                        }
                    }
                }
            }
            else if (app.gchr_hp[num] > 0)
            {									//移動禁止だ
                // Blocked by direction bits: living characters count the stop, and the player may
                // start pushing what is in front.
                if (app.gchr_stp_cnt[num] < 80)
                {
                    app.gchr_stp_cnt[num] += 1;
                }
                if (num == app.plyIdx)
                {
                    app.movKey = 0;
                    chrIdx = talk_chk(app, app.gchr_x[app.plyIdx], app.gchr_y[app.plyIdx], app.gchr_muki[app.plyIdx], 1);
                    // A push needs a character found by talk_chk in the facing direction, and the
                    // player's gchr_flg bits 0xc0 must be clear.
                    if (chrIdx != -1 && (app.gchr_flg[app.plyIdx] & 0xc0) == 0)
                    {
                        if (app.gchr_char_type[chrIdx] == 4 && app.gchr_muki[chrIdx] != 0)
                        {
                            x = (short)(app.gchr_x[chrIdx] - app.gchr_x[app.plyIdx]);
                            if (x < 0)
                            {
                                x = (short)(x * -1);
                            }
                            y = (short)(app.gchr_y[chrIdx] - app.gchr_y[app.plyIdx]);
                            if (y < 0)
                            {
                                y = (short)(y * -1);
                            }
                            // Manhattan distance: the push only starts when the sum of the
                            // absolute x and y gaps is 60 or less.
                            x += y;
                            if (x <= 60)
                            {
                                // xlefty takes the player's next x and xleftx the player's next y;
                                // x and y become the pushed character's square 60 further in the
                                // same direction.
                                xlefty = muki_pos_get(app, 0, app.gchr_x[app.plyIdx], code, 60);
                                xleftx = muki_pos_get(app, 1, app.gchr_y[app.plyIdx], code, 60);
                                x = muki_pos_get(app, 0, app.gchr_x[chrIdx], code, 60);
                                y = muki_pos_get(app, 1, app.gchr_y[chrIdx], code, 60);
                                i = hit_chk(app, x, y, 0, 0);
                                // Both start moving only when the pushed character's destination
                                // gives hit_chk 0.
                                if (i == 0)
                                {
                                    app.player_walk_end_flg |= 2;
                                    app.gchr_old_move[num] = code;
                                    app.gchr_object_x[num] = xlefty;
                                    app.gchr_object_y[num] = xleftx;
                                    set_hit_atr(app, app.gchr_object_x[num], app.gchr_object_y[num], app.gchr_atr_size_x[num], app.gchr_atr_size_y[num], true);
                                    app.gchr_think_cnt[num] = 1;
                                    app.pshChr = chrIdx;
                                    // The pushed character's think count makes gchr_move_add skip
                                    // one call before it slides.
                                    app.gchr_think_cnt[app.pshChr] = 1;
                                    // Integer division: a cel_move_cnt of 4 gives 15, so the
                                    // 60-unit push takes four steps.
                                    app.gchr_spd[app.pshChr] = (short)(60 / cel_move_cnt);
                                    app.gchr_ang[app.pshChr] = 0;
                                    app.gchr_old_move[app.pshChr] = code;
                                    app.gchr_object_x[app.pshChr] = x;
                                    app.gchr_object_y[app.pshChr] = y;
                                    set_hit_atr(app, app.gchr_object_x[app.pshChr], app.gchr_object_y[app.pshChr],
                                        app.gchr_atr_size_x[num], app.gchr_atr_size_y[num], true);
                                }
                            }
                        }
                    }
                }
            }
        }
    }

    /*========================================*/
    /* 移動先への移動								*/
    /*========================================*/
    int gchr_move_add(GameLib app, int num)
    {
        int ret;				//終了フラグ
        short xdis, ydis;

        short xdis2, ydis2;

        ret = 2;
        // While the pushed character's think count is nonzero, each call only decrements it and
        // reports 255 without moving.
        if (app.pshChr == num && app.gchr_think_cnt[num] != 0)
        {
            app.gchr_think_cnt[num]--;
            return 255;
        }
        // Each axis moves at most gchr_spd toward the target. Example: gap -70 and speed 30 give a
        // step of -30, leaving a gap of -40.
        xdis = xdis2 = (short)(app.gchr_object_x[num] - app.gchr_x[num]);
        ydis = ydis2 = (short)(app.gchr_object_y[num] - app.gchr_y[num]);
        if (xdis < 0)
        {
            xdis *= -1;
        }
        if (ydis < 0)
        {
            ydis *= -1;
        }
        if (xdis > app.gchr_spd[num])
        {
            xdis = app.gchr_spd[num];
        }
        if (ydis > app.gchr_spd[num])
        {
            ydis = app.gchr_spd[num];
        }
        if (xdis2 < 0)
        {
            xdis *= -1;
        }
        if (ydis2 < 0)
        {
            ydis *= -1;
        }
        app.gchr_x[num] += xdis;
        app.gchr_y[num] += ydis;
        gctrl_play_pos_set(app, num);
        // Returns 255 until both axes equal the target and 2 on arrival; with speed 0 the
        // character never arrives.
        if (app.gchr_x[num] != app.gchr_object_x[num] || app.gchr_y[num] != app.gchr_object_y[num])
        {
            ret = 255;
        }
        if (ret == 2)
        {				//終了の場合
            if (num == app.plyIdx)
            {
                // Bit 4 of player_walk_end_flg marks that the player's step has ended.
                app.player_walk_end_flg |= 4;
            }
        }
        return ret;
    }

    /*=========================*/
    /* 移動可能判定値ゲット	*/
    /*=========================*/
    int get_muki_atr(GameLib app, int hit, int muki)
    {
        int ret = 0;
        // hit packs two-bit fields, and each direction picks four bits of them; any other
        // direction gives 0. Example: hit 0x30 gives 0xc for direction 0 and 0 for direction 3.
        switch (muki)
        {
            case 0:
                ret = ((hit >> 2) & 0xc) | (hit & 3);
                break;
            case 1:
                ret = ((hit >> 4) & 0xf);
                break;
            case 2:
                ret = ((hit >> 4) & 0xc) | ((hit >> 2) & 3);
                break;
            case 3:
                ret = (hit & 0xf);
                break;
        }
        return ret;
    }

    /*=========================*/
    /* キャラの移動不可範囲のセット*/
    /*=========================*/
    void set_hit_atr(GameLib app, short x, short y, int sizX, int sizY, bool flg)
    {
    }
}
