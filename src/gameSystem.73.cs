/*
 * Battle helpers working on the shared GameLib state: they raise or lower temporary stat modifiers
 * and arm their duration counters, reorder the action queue, apply a random status ailment, keep a
 * two-line timed message log, pick default targets, and draw target markers and enemy HP bars.
 * Stat and ailment changes report success through app.attack_hit_flg, which each caller clears
 * first and reads after the helper calls. The message log is filled by btl_msg_log_set or
 * btl_msg_log_set2, counted down by btl_msg_log_ctrl and shown by btl_msg_log_draw. Target
 * selection resets targets and character colors before skl_target_set or btl_target_set fills
 * btl_tag_set_tbl, which tag_area_draw_sub then walks to draw each marker.
 */
using UnityEngine;
using UnityEngine.UI;

public partial class gameSystem {

  /// <summary>
  /// Zeroes counter slot cnt_idx of character idx and stores its start and limit values. For an
  /// enemy (idx at or above btl_ply_max) in slots 0 to 6, nonzero times are replaced first, while
  /// zero times stay zero. Example: rand_ijyou_set passes 5 and 5. For an enemy with btl_esc_flg
  /// false, both become 2. With btl_esc_flg true and btl_chr_flg2 bit 0x400000 set, both become 3.
  /// Otherwise they stay 5.
  /// </summary>
  void stat_counter_set(GameLib app, int idx, int cnt_idx, int chk_start_time, int chk_end_time)
  {
          if(idx >= app.btl_ply_max && cnt_idx <= 6){
              if(!app.btl_esc_flg){
                  if(chk_start_time != 0) chk_start_time = 2;
                  if(chk_end_time != 0) chk_end_time = 2;
              }else{
                  if( (app.btl_chr_flg2[idx] & 0x400000) != 0 ){
                      if(chk_start_time != 0) chk_start_time = 3;
                      if(chk_end_time != 0) chk_end_time = 3;
                  }
              }
          }
          // The counter restarts at 0 on every call, and both times are cast to sbyte, so they
          // must fit in -128 to 127.
          app.btl_chr_stat_counter[idx][cnt_idx] = 0;
          app.btl_stat_chk_start_cnt[idx][cnt_idx] = (sbyte)chk_start_time;
          app.btl_stat_chk_max_cnt[idx][cnt_idx] = (sbyte)chk_end_time;
  }

  /// <summary>
  /// Applies a clamped change chg_num to one temporary modifier of character idx. Modes 0 to 3
  /// raise btl_chr_add_agl, str, def or mnd up to the ceiling max, and modes 4 to 7 lower the same
  /// four down to the floor max. On success it sets app.attack_hit_flg, updates a pair of status
  /// flags, arms a duration counter from s_tim and e_tim, and requests a damage-number draw with
  /// d_flg and wait. A lowering that has no effect still requests a draw when miss_flg is nonzero.
  /// </summary>
  void para_chg_dat_set(GameLib app, int idx, int chg_num, int wait, int mode, int s_tim, int e_tim, int d_flg, int max, int miss_flg)
  {
        // A wear_flg of 0 blocks the whole change. Equipment 207 blocks any change, and equipment
        // 249 blocks only lowering calls with a negative chg_num.
        int wear_flg = 1;
        // Cleared first so that, after the switch, it tells whether any modifier actually changed;
        // callers can read it after return.
        app.attack_hit_flg = false;
        if(chr_soubi_chk(app,idx,207) != 0)       wear_flg = 0;
        else if(chr_soubi_chk(app,idx,249) != 0 && chg_num < 0)     wear_flg = 0;

        // A btl_chr_def of -1 also skips the change and falls through to the miss branch at the
        // end.
        if(app.btl_chr_def[idx] != -1 && wear_flg != 0){
            switch(mode){
                case 0:
                    // Subtracting the overshoot leaves chg_num = max - current. Example: current
                    // 3, chg_num 5 and max 6 give 8 > 6, so chg_num becomes 3 and the modifier
                    // ends at 6. When the current value is already at or above max, chg_num
                    // becomes zero or negative and nothing is applied.
                    if(app.btl_chr_add_agl[idx]+chg_num > max){
                        chg_num -= app.btl_chr_add_agl[idx] + chg_num - max;
                    }
                    if(chg_num > 0){
                        app.btl_chr_add_agl[idx] += (short)chg_num;
                        app.attack_hit_flg = true;
                        // The flag pair follows the sign of the resulting modifier. Positive
                        // passes 0 for flag 1 and 1 for KEY_DIR_2, negative swaps those values,
                        // and zero passes 1 for both. Every mode uses this pattern with its own
                        // pair.
                        if(app.btl_chr_add_agl[idx] > 0){
                            btl_stat_flg_set(app, idx, 1, 0 );
                            btl_stat_flg_set(app, idx, KEY_DIR_2, 1 );
                        }else if(app.btl_chr_add_agl[idx] < 0){
                            btl_stat_flg_set(app, idx, 1, 1 );
                            btl_stat_flg_set(app, idx, KEY_DIR_2, 0 );
                        }else{
                            btl_stat_flg_set(app, idx, 1, 1 );
                            btl_stat_flg_set(app, idx, KEY_DIR_2, 1 );
                        }
                        // Slots 10, 8, 9 and 11 belong to the agl, str, def and mnd modifiers.
                        // These slots are above 6, so stat_counter_set stores s_tim and e_tim
                        // unchanged for enemies too.
                        stat_counter_set(app, idx, 10, s_tim, e_tim );
                    }
                    break;

                case 1:
                    if(app.btl_chr_add_str[idx]+chg_num > max){
                        chg_num -= app.btl_chr_add_str[idx] + chg_num - max;
                    }
                    if(chg_num > 0){
                        app.btl_chr_add_str[idx] += (short)chg_num;
                        app.attack_hit_flg = true;
                        if(app.btl_chr_add_str[idx] > 0){
                            btl_stat_flg_set(app, idx, 2, 0 );
                            btl_stat_flg_set(app, idx, KEY_DIR_18, 1 );
                        }else if(app.btl_chr_add_str[idx] < 0){
                            btl_stat_flg_set(app, idx, 2, 1 );
                            btl_stat_flg_set(app, idx, KEY_DIR_18, 0 );
                        }else{
                            btl_stat_flg_set(app, idx, 2, 1 );
                            btl_stat_flg_set(app, idx, KEY_DIR_18, 1 );
                        }
                        stat_counter_set(app, idx, 8, s_tim, e_tim );
                    }
                    break;

                case 2:
                    if(app.btl_chr_add_def[idx]+chg_num > max){
                        chg_num -= app.btl_chr_add_def[idx] + chg_num - max;
                    }
                    if(chg_num > 0){
                        app.btl_chr_add_def[idx] += (short)chg_num;
                        app.attack_hit_flg = true;
                        if(app.btl_chr_add_def[idx] > 0){
                            btl_stat_flg_set(app, idx, 4, 0 );
                            btl_stat_flg_set(app, idx, USER_KEY_BUTTON_MAX, 1 );
                        }else if(app.btl_chr_add_def[idx] < 0){
                            btl_stat_flg_set(app, idx, 4, 1 );
                            btl_stat_flg_set(app, idx, USER_KEY_BUTTON_MAX, 0 );
                        }else{
                            btl_stat_flg_set(app, idx, 4, 1 );
                            btl_stat_flg_set(app, idx, USER_KEY_BUTTON_MAX, 1 );
                        }
                        stat_counter_set(app, idx, 9, s_tim, e_tim );
                    }
                    break;

                case 3:
                    if(app.btl_chr_add_mnd[idx]+chg_num > max){
                        chg_num -= app.btl_chr_add_mnd[idx] + chg_num - max;
                    }
                    if(chg_num > 0 ){
                        app.btl_chr_add_mnd[idx] += (short)chg_num;
                        app.attack_hit_flg = true;
                        if(app.btl_chr_add_mnd[idx] > 0){
                            btl_stat_flg_set(app,idx, 8, 0 );
                            btl_stat_flg_set(app,idx, 128, 1 );
                        }else if(app.btl_chr_add_mnd[idx] < 0){
                            btl_stat_flg_set(app,idx, 8, 1 );
                            btl_stat_flg_set(app,idx, 128, 0 );
                        }else{
                            btl_stat_flg_set(app,idx, 8, 1 );
                            btl_stat_flg_set(app,idx, 128, 1 );
                        }
                        stat_counter_set(app,idx, 11, s_tim, e_tim );
                    }
                    // mdef is copied from mnd whenever mode 3 runs, even when the clamp left
                    // nothing to apply, so the two match after this mode.
                    app.btl_chr_add_mdef[idx] = app.btl_chr_add_mnd[idx];
                    break;

                // The lowering modes mirror the raising ones, with max acting as a floor. Example:
                // current -2, chg_num -5 and max -4 give -7 < -4, so chg_num becomes -5 - (-3) =
                // -2 and the modifier ends at -4.
                case 4:
                    if(app.btl_chr_add_agl[idx] + chg_num < max){
                        chg_num -= app.btl_chr_add_agl[idx] + chg_num - max;
                    }
                    if(chg_num < 0){
                        app.btl_chr_add_agl[idx] += (short)chg_num;
                        app.attack_hit_flg = true;
                        if(app.btl_chr_add_agl[idx] > 0){
                            btl_stat_flg_set(app,idx, 1, 0 );
                            btl_stat_flg_set(app,idx, KEY_DIR_2, 1 );
                        }else if(app.btl_chr_add_agl[idx] < 0){
                            btl_stat_flg_set(app,idx, 1, 1 );
                            btl_stat_flg_set(app,idx, KEY_DIR_2, 0 );
                        }else{
                            btl_stat_flg_set(app,idx, 1, 1 );
                            btl_stat_flg_set(app,idx, KEY_DIR_2, 1 );
                        }
                        stat_counter_set(app,idx, 10, s_tim, e_tim );
                        // Outside btl_esc_flg, the lowered counter's stored times are cut to a
                        // third plus one after stat_counter_set wrote them. Integer division makes
                        // 5 become 2 and 0 become 1, so a zero time does not stay zero here.
                        if(!app.btl_esc_flg){
                            app.btl_stat_chk_start_cnt[idx][10] = (sbyte)((app.btl_stat_chk_start_cnt[idx][10]/3) + 1);
                            app.btl_stat_chk_max_cnt[idx][10] = (sbyte)((app.btl_stat_chk_max_cnt[idx][10]/3) + 1);
                        }
                    }
                    break;

                case 5:
                    if(app.btl_chr_add_str[idx] + chg_num < max){
                        chg_num -= app.btl_chr_add_str[idx] + chg_num - max;
                    }
                    if(chg_num < 0){
                        app.btl_chr_add_str[idx] += (short)chg_num;
                        app.attack_hit_flg = true;
                        if(app.btl_chr_add_str[idx] > 0){
                            btl_stat_flg_set(app,idx, 2, 0 );
                            btl_stat_flg_set(app,idx, KEY_DIR_18, 1 );
                        }else if(app.btl_chr_add_str[idx] < 0){
                            btl_stat_flg_set(app,idx, 2, 1 );
                            btl_stat_flg_set(app,idx, KEY_DIR_18, 0 );
                        }else{
                            btl_stat_flg_set(app,idx, 2, 1 );
                            btl_stat_flg_set(app,idx, KEY_DIR_18, 1 );
                        }
                        stat_counter_set(app,idx, 8, s_tim, e_tim );
                        if(!app.btl_esc_flg){
                            app.btl_stat_chk_start_cnt[idx][8] = (sbyte)((app.btl_stat_chk_start_cnt[idx][8]/3) + 1);
                            app.btl_stat_chk_max_cnt[idx][8] = (sbyte)((app.btl_stat_chk_max_cnt[idx][8]/3) + 1);
                        }
                    }
                    break;

                case 6:
                    if(app.btl_chr_add_def[idx] + chg_num < max){
                        chg_num -= app.btl_chr_add_def[idx] + chg_num - max;
                    }
                    if(chg_num < 0){
                        app.btl_chr_add_def[idx] += (short)chg_num;
                        app.attack_hit_flg = true;
                        if(app.btl_chr_add_def[idx] > 0){
                            btl_stat_flg_set(app,idx, 4, 0 );
                            btl_stat_flg_set(app,idx, USER_KEY_BUTTON_MAX, 1 );
                        }else if(app.btl_chr_add_def[idx] < 0){
                            btl_stat_flg_set(app,idx, 4, 1 );
                            btl_stat_flg_set(app,idx, USER_KEY_BUTTON_MAX, 0 );
                        }else{
                            btl_stat_flg_set(app,idx, 4, 1 );
                            btl_stat_flg_set(app,idx, USER_KEY_BUTTON_MAX, 1 );
                        }
                        stat_counter_set(app,idx, 9, s_tim, e_tim );
                        if(!app.btl_esc_flg){
                            app.btl_stat_chk_start_cnt[idx][9] = (sbyte)((app.btl_stat_chk_start_cnt[idx][9]/3) + 1);
                            app.btl_stat_chk_max_cnt[idx][9] = (sbyte)((app.btl_stat_chk_max_cnt[idx][9]/3) + 1);
                        }
                    }
                    break;

                case 7:
                    if(app.btl_chr_add_mnd[idx] + chg_num < max){
                        chg_num -= app.btl_chr_add_mnd[idx] + chg_num - max;
                    }
                    if(chg_num < 0){
                        app.btl_chr_add_mnd[idx] += (short)chg_num;
                        app.attack_hit_flg = true;
                        if(app.btl_chr_add_mnd[idx] > 0){
                            btl_stat_flg_set(app,idx, 8, 0 );
                            btl_stat_flg_set(app,idx, 128, 1 );
                        }else if(app.btl_chr_add_mnd[idx] < 0){
                            btl_stat_flg_set(app,idx, 8, 1 );
                            btl_stat_flg_set(app,idx, 128, 0 );
                        }else{
                            btl_stat_flg_set(app,idx, 8, 1 );
                            btl_stat_flg_set(app,idx, 128, 1 );
                        }
                        stat_counter_set(app,idx, 11, s_tim, e_tim );
                        if(!app.btl_esc_flg){
                            app.btl_stat_chk_start_cnt[idx][11] = (sbyte)((app.btl_stat_chk_start_cnt[idx][11]/3) + 1);
                            app.btl_stat_chk_max_cnt[idx][11] = (sbyte)((app.btl_stat_chk_max_cnt[idx][11]/3) + 1);
                        }
                    }
                    app.btl_chr_add_mdef[idx] = app.btl_chr_add_mnd[idx];
                    break;
		    }
            // attack_hit_flg is true only if the chosen mode applied a nonzero change; a mode
            // outside 0 to 7 leaves it false.
            if(!app.attack_hit_flg){
                // A failed raise in modes 0 to 3 draws nothing. A failed lowering draws with d_flg
                // 0 only when miss_flg is nonzero.
                if(miss_flg != 0 && mode >= 4){
                    dam_draw_req(app,idx,0,0,10,wait);
                }
            }else{
                dam_draw_req(app,idx,0,d_flg,10, wait);
                // For enemies, the status icon timer is indexed from zero by subtracting
                // btl_ply_max and is reset to KEY_DIR_ANA_ALL.
                if(idx >= app.btl_ply_max){
                    app.stat_icon_draw_time[idx - app.btl_ply_max] = KEY_DIR_ANA_ALL;
                }
            }
        }else{
            // When the change is blocked by equipment or by btl_chr_def -1, the same miss rule
            // applies as for a failed change.
            if(miss_flg != 0 && mode >= 4){
                dam_draw_req(app,idx,0,0,10,wait);
            }
        }
    }

    /// <summary>
    /// Scans the first tag_set_idx_max entries of btl_tag_set_tbl. It returns 1 at the first entry
    /// equal to idx, and 0 when none match or the count is zero.
    /// </summary>
    int target_set_chk(GameLib app,int idx)
    {
            int i;
            int ret = 0;

            for(i = 0; i < app.tag_set_idx_max; i++){
                if(app.btl_tag_set_tbl[i] == idx){
                    ret = 1;
                    break;
                }
            }
            return ret;
    }

    /// <summary>
    /// Returns x unchanged, as pos_y_get does for y; tag_area_draw routes its marker coordinates
    /// through these two.
    /// </summary>
    int pos_x_get(GameLib app,int idx,int x)
    {
            return x;
    }
    int pos_y_get(GameLib app,int idx,int y)
    {
            return y;
    }

    /// <summary>
    /// Reinserts character idx into btl_act_que_tbl after its btl_act_que_time_cnt changed, keeping
    /// larger counts nearer the front. Characters with negative hp are left untouched. search_idx
    /// is the slot idx held before btl_que_chr_del removed it, and the scan stops there instead of
    /// shifting past it.
    /// </summary>
    void btl_que_chr_sort(GameLib app,int idx)
    {
            if(app.btl_chr_hp[idx] < 0) return;
            int i;
            int search_idx = que_tbl_pos_get(app,idx);
            btl_que_chr_del(app,idx);
            // Scans back from the last live slot, which is btl_chr_max minus btl_chr_death minus
            // 1. While idx's count is greater than the entry in front and i is not search_idx,
            // that entry moves back one slot; the first slot where the test fails receives idx.
            // Example: entries with counts 9, 7, 4 and idx with 6 shift the 4 back, and idx lands
            // right after the 7.
            for(i = app.btl_chr_max - app.btl_chr_death - 1; i > 0; i--){
                if(app.btl_act_que_time_cnt[idx] > app.btl_act_que_time_cnt[app.btl_act_que_tbl[i-1]]
                    && i != search_idx)
                {
                    app.btl_act_que_tbl[i] = app.btl_act_que_tbl[i-1];
                }else{
                    app.btl_act_que_tbl[i] = (short)idx;
                    break;
                }
            }
    }

    /// <summary>
    /// Picks one ailment with srnd(app) % ran_max and applies it through btl_status_set with 100 as
    /// its last argument. Mode 1 draws from the first three outcomes, mode 2 from the first four,
    /// and any other mode from all six. A hit, reported through attack_hit_flg, arms the matching
    /// counter slot with times of 5, which stat_counter_set may lower to 2 or 3 for enemies.
    /// </summary>
    void rand_ijyou_set(GameLib app, int idx, int mode)
    {
            int i,ran;
            int ran_max = 6;
            if(mode == 1)      ran_max = 3;
            else if(mode == 2) ran_max = 4;
            i = idx;

            ran = srnd(app) % ran_max;
            app.attack_hit_flg = false;

            if(ran == 0){
                // Each outcome pairs a btl_status_set code with a counter slot. The pairs are 15
                // with slot 5 plus btl_chr_flg bit 0x10000, 10 with 2, 11 with 4 plus bit 0x40000,
                // 9 with 1, 12 with 6, and 8 with 3.
                btl_status_set(app,i, 15, 100 );
                if(app.attack_hit_flg){
                    stat_counter_set(app,i, 5, 5, 5 );
                    app.btl_chr_flg[i] |= 0x10000;
                }
            }else if(ran == 1){
                btl_status_set(app,i, 10, 100 );
                if(app.attack_hit_flg){
                    stat_counter_set(app,i, 2, 5, 5 );
                }
            }else if(ran == 2){
                btl_status_set(app,i, 11, 100 );
                if(app.attack_hit_flg){
                    stat_counter_set(app,i, 4, 5, 5 );
                    app.btl_chr_flg[i] |= 0x40000;
                }
            }else if(ran == 3){
                btl_status_set(app,i, 9, 100 );
                if(app.attack_hit_flg){
                    stat_counter_set(app,i, 1, 5, 5 );
                }
            }else if(ran == 4){
                btl_status_set(app,i, 12, 100 );
                if(app.attack_hit_flg){
                    stat_counter_set(app,i, 6, 5, 5 );
                }
            }else if(ran == 5){
                // Bits 0x10000 and 0x100 of btl_chr_stat are cleared before status 8 is applied,
                // whether or not it then hits.
                app.btl_chr_stat[i] &= ~(0x10000 | 0x100);
                btl_status_set(app,i, 8, 100 );
                if(app.attack_hit_flg){
                    stat_counter_set(app,i, 3, 5, 5 );
                }
            }
            // A hit is logged only in battle phase 26. The message tables are indexed by ran, so
            // both need at least six entries. virus_msg_set records that the message was posted.
            if(app.btl_pha == 26 && app.attack_hit_flg){
                if(japan)
                    btl_msg_log_set2(app, "ウィルスによって" + ran_ijyou_str[ran] + "を発症…", 30);
                else
                    btl_msg_log_set2(app, "Due to virus, " + e_ran_ijyou_str[ran] + " resulted...", 30);
                app.virus_msg_set = true;
            }
    }

    /// <summary>
    /// Writes msg followed by msg2 into the first log line and starts its timer. A positive time
    /// gets five extra ticks, so 30 keeps the line for 35 btl_msg_log_ctrl calls, while 0 leaves it
    /// undrawn. This call clears btl_skl_msg_flg, so a caller that wants the skill offset must set
    /// it afterwards. moji_time gets time + 5 even when time is 0.
    /// </summary>
    void btl_msg_log_set(GameLib app, string msg, string msg2, int time)
    {
            app.btl_msg_log_tbl = string.Format( "{0}{1}", msg, msg2);
            app.btl_msg_log_time = (short)time;
            if(time > 0 ) app.btl_msg_log_time += 5;
            app.btl_skl_msg_flg = false;
            app.moji_time = time + 5;
    }
    /// <summary>
    /// In auto battle, the whole log is cleared and msg goes alone into the first line. Otherwise
    /// msg replaces only the second line and leaves the first intact. moji_time becomes time + 5 on
    /// both paths.
    /// </summary>
    void btl_msg_log_set2(GameLib app, string msg, int time)
    {
            if(app.btl_auto_flg){
                btl_msg_log_clear(app);
                btl_msg_log_set(app, msg, "", time );
            }else{
                app.btl_msg_log_tbl2 = msg;
                app.btl_msg_log_time2 = (short)time;
                if(time > 0) app.btl_msg_log_time2 += 5;
                app.moji_time = time = time + 5;
            }
    }

    /// <summary>
    /// Meant to run once per tick. Each positive timer counts down, and its text is emptied when it
    /// reaches zero; ending the first line also clears btl_skl_msg_flg.
    /// </summary>
    void btl_msg_log_ctrl(GameLib app)
    {
            if(app.btl_msg_log_time > 0 ){
                app.btl_msg_log_time--;
                if(app.btl_msg_log_time == 0){
                    app.btl_msg_log_tbl = "";
                    app.btl_skl_msg_flg = false;
                }
            }
            if(app.btl_msg_log_time2 > 0){
                app.btl_msg_log_time2--;
                if(app.btl_msg_log_time2 == 0){
                    app.btl_msg_log_tbl2 = "";
                }
            }
    }

    /// <summary>
    /// Draws the active log lines over a band filled with fillRect_half in color 0, starting at y
    /// 96 minus screen_ofy. The band grows by 28 pixels (36 - 8) per active line. It starts at
    /// -screen_ofx and is 960 plus twice screen_ofx wide, so it covers the width whatever the
    /// screen shift.
    /// </summary>
    void btl_msg_log_draw(GameLib app)
    {
            int yofs = 0;
            int i;
            int btl_msg_ofs_y = 0;
            int btl_x_ofs = (int)(-screen_ofx);

            if(app.btl_msg_log_time != 0 || app.btl_msg_log_time2 != 0){
                if(app.btl_msg_log_time != 0){
                    yofs += 36-8;
                }
                if(app.btl_msg_log_time2 != 0){
                    yofs += 36-8;
                }
                // req_col2 is saved and restored around the fill, so later drawing sees the value
                // it had before.
                Color color = req_col2;
                setColor(0);
                fillRect_half(btl_x_ofs,96 - screen_ofy,960 + screen_ofx*2,yofs,70);
                req_col2 = color;
            }
            if(app.btl_msg_log_time != 0){
                btl_msg_ofs_y = 0;
                if(app.btl_skl_msg_flg){
                    btl_msg_ofs_y = 6;
                }
                i = 0;
                // Text is drawn at x 480, the middle of the 960-wide area, 4 pixels below the band
                // top. With the skill flag set, the first line passes 6 instead of 0 as
                // btl_msg_ofs_y.
                _code_drawString2( app, app.btl_msg_log_tbl, 480 , 96 + 4 - screen_ofy + i, btl_msg_ofs_y, 1, 0 );
            }
            if(app.btl_msg_log_time2 != 0){
                i = 0;
                // The second line moves down one 28-pixel row only when the first line is also
                // showing; otherwise it takes the top row.
                if(app.btl_msg_log_time != 0){
                    i = 36 - 8;
                }
                btl_msg_ofs_y = 0;
                _code_drawString2( app, app.btl_msg_log_tbl2, 480 , 96 + 4 - screen_ofy + i, 0, 1, 0 );
            }
    }

    /// <summary>
    /// Empties both log lines and timers and resets three flags. btl_msg_log_set2 calls this in
    /// auto battle before writing.
    /// </summary>
    void btl_msg_log_clear(GameLib app)
    {
            app.btl_msg_log_tbl = "";
            app.btl_msg_log_time = 0;
            app.btl_msg_log_tbl2 = "";
            app.btl_msg_log_time2 = 0;
            app.btl_skl_msg_flg = false;
            app.btl_code_msg_draw_flg = false;
            app.auto_moji_non_kasoku_flg = false;
    }

    /// <summary>
    /// Returns the character index of the first enemy in area slots 4 to 17 that exists, lacks
    /// btl_chr_flg bit 0x20000 and passes the checks. hp_chk_mode 0 wants hp above 0, 1 wants hp at
    /// or below 0, and any other value matches nothing. A nonzero forward_chk_flg also requires
    /// btl_chr_pos 0. With no match it returns btl_ply_max, and mode 0 always returns -1.
    /// </summary>
    int fast_area_tag_get(GameLib app,int mode,int hp_chk_mode,int forward_chk_flg)
    {
            int i;
            int idx;
            int ret = -1;

            if(mode == 0){
            }else{
                ret = app.btl_ply_max;
                for(i = 4; i < 18; i++){
                    idx = area_emy_idx_get(app,i);
                    if(idx != -1 && ( app.btl_chr_flg[idx] & 0x20000) == 0){
                        if((hp_chk_mode == 0 && app.btl_chr_hp[idx] > 0) || (hp_chk_mode == 1 && app.btl_chr_hp[idx] <= 0) )
                        {
                            if(forward_chk_flg == 0 || app.btl_chr_pos[idx] == 0)
                            {
                                ret = idx;
                                break;
                            }
                        }
                    }
                }
            }
            return ret;
    }

    /// <summary>
    /// Quick targeting with sel_mode 0, taking the target kind from column 3 of the current skill
    /// row.
    /// </summary>
    void fast_tag_set(GameLib app, int mode)
    {
            fast_tag_set_sub(app, mode, 0, skill_data_tbl[app.skillIdxSta][3]);
    }

    /// <summary>
    /// Chooses a default target and fills the target table. Mode 0 picks among party members below
    /// btl_ply_max, and any other mode picks an enemy by area. sel_mode 0 searches for selUse,
    /// while any other value keeps the current selUse. area_check ends as the chosen character's
    /// area, minus 4 for enemies.
    /// </summary>
    void fast_tag_set_sub(GameLib app, int mode, int sel_mode, int target)
    {
            int idx = 0;

            btl_target_reset(app);
            app.area_check = 0;

            if(mode == 0){
                //ŒŽè“G–{
                if(sel_mode == 0){
                    while(true){
                        // Target kind 2, or skill column 11 of -2, takes the character at the head
                        // of the action queue. With column 11 of -8 and a nonzero scr_hensu[269 +
                        // selUse], it is replaced by that character's brave_target_idx entry.
                        if(target == 2 || skill_data_tbl[app.skillIdxSta][11] == -2){
                            //ŽŸ‚ÌŽè”Ô“G–{
                            app.selUse = (sbyte)app.btl_act_que_tbl[0];
                            if(skill_data_tbl[app.skillIdxSta][11] == -8 && app.scr_hensu[269+app.selUse] != 0){               //yê}€–‡z
                                app.selUse = app.brave_target_idx[app.btl_act_que_tbl[0]];
                            }
                            break;
                        }else{
                            // Otherwise party members are tried from index 0, skipping any with
                            // btl_chr_flg bits 1<<24 or 0x80000. An item whose column 2 is
                            // KEY_DIR_25 accepts any remaining member. Items with KEY_DIR_13 or
                            // KEY_DIR_14, and skills whose column 8 is KEY_DIR_8, need hp at or
                            // below 0. All other cases need hp above 0, plus btl_chr_pos 0 for
                            // target kinds 4, 5 and 6.
                            if( idx >= 0 && ( app.btl_chr_flg[idx] & ( (1<<24) | 0x80000)) == 0){
                                if(app.btl_com_dat == 3 && item_dat_tbl[app.have_item_list[app.itemIdx]][2] == KEY_DIR_25){//ƒŠƒZƒbƒgŒn
                                    app.selUse = idx;
                                    break;
                                }else if(app.btl_com_dat == 3 && (item_dat_tbl[app.have_item_list[app.itemIdx]][2] == KEY_DIR_13 ||  item_dat_tbl[app.have_item_list[app.itemIdx]][2] == KEY_DIR_14) ||
                                   app.btl_com_dat == 2 && skill_data_tbl[app.skillIdxSta][8] == KEY_DIR_8){//‘ÎŽ€ŽÒŒn
                                    if(app.btl_chr_hp[idx] <= 0){
                                        app.selUse = idx;
                                        break;
                                    }
                                }else{
                                    if(app.btl_chr_hp[idx] > 0){
                                        if(target == 4 || target == 6 || target == 5){
                                            if(app.btl_chr_pos[idx] == 0){
                                                app.selUse = idx;
                                                break;
                                            }
                                        }else{
                                            app.selUse = idx;
                                            break;
                                        }
                                    }
                                }
                            }
                        }
                        idx++;
                        // If the scan runs past the party without a match, it falls back to the
                        // first living member without the two blocking bits. If none exists,
                        // selUse keeps its previous value.
                        if(idx >= app.btl_ply_max){
                            idx = 0;
                            idx = 0;
                            for(; idx < app.btl_ply_max; idx++){
                                if( app.btl_chr_hp[idx] > 0 && (app.btl_chr_flg[idx] & ( (1<<24) | 0x80000)) == 0){
                                    app.selUse = idx;
                                    break;
                                }
                            }

                            break;
                        }
                    }
                }
                // The same item and skill tests as in the scan pick the call. The KEY_DIR_25 item
                // and the hp-at-or-below-0 cases use btl_target_set on selUse, and everything else
                // uses skl_target_set with the target kind.
                if(app.btl_com_dat == 3 && item_dat_tbl[app.have_item_list[app.itemIdx]][2] == KEY_DIR_25){
                    btl_target_set( app,  (int)app.selUse);
                }else if(app.btl_com_dat == 3 && (item_dat_tbl[app.have_item_list[app.itemIdx]][2] == KEY_DIR_13 ||  item_dat_tbl[app.have_item_list[app.itemIdx]][2] == KEY_DIR_14) ||
                   app.btl_com_dat == 2 && skill_data_tbl[app.skillIdxSta][8] == KEY_DIR_8){
                        btl_target_set( app ,  (int)app.selUse);
                }else{
                    skl_target_set( app ,  (int)app.selUse , target);
                }
                app.area_check = (sbyte)app.btl_chr_area[app.selUse];
            }else{
                //ƒGƒŠƒA–Ú
                if(sel_mode == 0){
                    // Kinds 4 and 6 ask fast_area_tag_get for an enemy at btl_chr_pos 0, and other
                    // kinds ask for any living one. Subtracting btl_ply_max makes the result
                    // enemy-relative, so no match gives 0.
                    if(target == 4 || target == 6){
                        app.selUse = fast_area_tag_get(app, 1,0,1) - app.btl_ply_max;
                    }else{
                        app.selUse = fast_area_tag_get(app, 1,0,0) - app.btl_ply_max;
                    }
                }
                // A negative selUse falls back to enemy 0 and area 0. Otherwise, for example, an
                // enemy in area slot 6 gives area_check 2.
                if(app.selUse >= 0){
                    app.area_check = (sbyte)(app.btl_chr_area[app.selUse+app.btl_ply_max] - 4);
                }else{
                    app.selUse = 0;
                    app.area_check = 0;
                }
                // skl_target_set receives the absolute character index again.
                skl_target_set( app,  (int)(app.selUse+app.btl_ply_max) , target);
            }
    }

    /// <summary>
    /// Dispatches by battle phase. Phase 6 targets selUse as an absolute index, phase 7 targets
    /// selUse offset by btl_ply_max, and phases 23 and 4 only redraw the existing table.
    /// tag_set_flg is set for every phase, including ones that match no case.
    /// </summary>
    void tag_sel_draw(GameLib app)
    {
            switch(app.btl_pha){
                case 6://‚¨‚Ð‚³‚í‚è
		        btl_pha_com_sel_chr_set(app);
		        break;

		        case 7://u‚µ
		        btl_pha_com_sel_emy_set(app);
		        break;

		        case 23://US•«‘O‰ñ•œ‚âµ’Ç‰Á”­“®–³‚µ”»’è•p“xuŽwƒGƒŠƒAv•ŠíƒXƒLƒ‹—p
		        case 4://USAI
		        tag_area_draw_sub(app);
		        break;
            }
            app.tag_set_flg = true;
    }

    /// <summary>
    /// Resets targets and character colors, then targets selUse with a kind taken from column 1 of
    /// item_effect_no_tbl for an item command, or from column 3 of the skill row otherwise. It then
    /// draws markers for the resulting table.
    /// </summary>
    void btl_pha_com_sel_chr_set(GameLib app)
    {
            btl_target_reset(app);
            btl_chr_icade_reset(app);
            if(app.btl_com_dat == 3){//ƒAƒCƒeƒ€
                skl_target_set(app,app.selUse, item_effect_no_tbl[app.have_item_list[app.itemIdx]][1]);
                tag_area_draw_sub(app);
            }else{
                skl_target_set(app,app.selUse,skill_data_tbl[app.skillIdxSta][3]);
                tag_area_draw_sub(app);
            }
    }
    /// <summary>
    /// Works like the party version with selUse offset by btl_ply_max, but first dims some enemies
    /// to half their base color. Colors were just restored by btl_chr_icade_reset, so repeated
    /// calls do not compound the halving. For items with target kind 4 to 6, enemies not of size 2
    /// and not at btl_chr_pos 0 are dimmed.
    /// </summary>
    void btl_pha_com_sel_emy_set(GameLib app)
    {
            int idx;
            btl_target_reset(app);
            btl_chr_icade_reset(app);
            if(app.btl_com_dat == 3){//ƒAƒCƒeƒ€
                for(idx = app.btl_ply_max; idx < app.btl_chr_max; idx++){
                    if( app.btl_chr_size[idx] != 2 &&
                            item_effect_no_tbl[app.have_item_list[app.itemIdx]][1] >= 4 && item_effect_no_tbl[app.have_item_list[app.itemIdx]][1] <= 6 && app.btl_chr_pos[idx] != 0
                    ){
                        g3d_col_set_chr(app,idx, app.btl_chr_col[idx,0]*0.5f,app.btl_chr_col[idx,1]*0.5f,app.btl_chr_col[idx,2]*0.5f,app.btl_chr_alpha_now[idx],0);
                    }
                }
                skl_target_set(app,app.selUse + app.btl_ply_max,item_effect_no_tbl[app.have_item_list[app.itemIdx]][1]);
            }else{
                for(idx = app.btl_ply_max; idx < app.btl_chr_max; idx++){

                    // Outside items, an enemy is dimmed in two cases. One is when the command is 1
                    // or the skill kind is 5, and btl_atk_chk returns 0. The other is when the
                    // command is not 1, the enemy is not size 2, the skill kind is 4 or 6, and its
                    // btl_chr_pos is not 0.
                    if(
                        ( (app.btl_com_dat == 1 || skill_data_tbl[app.skillIdxSta][3] == 5) && btl_atk_chk(app,idx) == 0)
                        || (app.btl_com_dat != 1 && app.btl_chr_size[idx] != 2 &&
                            (skill_data_tbl[app.skillIdxSta][3] == 4 || skill_data_tbl[app.skillIdxSta][3] == 6) && app.btl_chr_pos[idx] != 0
                        )
                    ){
                        g3d_col_set_chr(app,idx, app.btl_chr_col[idx,0]*0.5f,app.btl_chr_col[idx,1]*0.5f,app.btl_chr_col[idx,2]*0.5f,app.btl_chr_alpha_now[idx],0);
                    }
                }
                skl_target_set(app,app.selUse + app.btl_ply_max,skill_data_tbl[app.skillIdxSta][3]);
            }
            tag_area_draw_sub(app);
    }

    /// <summary>
    /// Calls tag_area_draw for each filled entry of btl_tag_set_tbl up to tag_set_idx_max, skipping
    /// -1 slots.
    /// </summary>
    void tag_area_draw_sub(GameLib app)
    {
            for(int i = 0; i < app.tag_set_idx_max; i++){
                if(app.btl_tag_set_tbl[i] != -1){
                    tag_area_draw(app,app.btl_tag_set_tbl[i]);
                }
            }
    }

    /// <summary>
    /// Restores each character's base color and alpha from btl_chr_col and btl_chr_alpha_now. When
    /// btl_short_cut_num is 16 or more, enemies are skipped and only party members are reset.
    /// </summary>
    void btl_chr_icade_reset(GameLib app)
    {
            int idx;

            for(idx = 0; idx < app.btl_chr_max; idx++){
                if(app.btl_short_cut_num < 16 || idx < app.btl_ply_max){
                    // Some enemies also get their color pushed to the extra slot btl_ply_max + 5
                    // through g3d_col_set_chr_sub, passing idx. This applies when monster_dat_tbl
                    // column 21 has SYS_KEY_BUTTON_ON, btl_emy_no is 340 or more, and
                    // takara_op_end is false.
                    if(idx >= app.btl_ply_max && (app.monster_dat_tbl[idx - app.btl_ply_max][21] & SYS_KEY_BUTTON_ON) != 0 && app.btl_emy_no[idx - app.btl_ply_max] >= 340 && !app.takara_op_end){
                        g3d_col_set_chr_sub( app , app.btl_ply_max + 5 ,app.btl_chr_col[idx,0],app.btl_chr_col[idx,1],app.btl_chr_col[idx,2],app.btl_chr_alpha_now[idx],0,idx);
                    }
		            g3d_col_set_chr( app, idx, app.btl_chr_col[idx,0], app.btl_chr_col[idx,1], app.btl_chr_col[idx,2], app.btl_chr_alpha_now[idx], 0);
		        }
		    }
    }

    /// <summary>
    /// Draws the marker for target idx and restores its color, with the draw offset set to 0 until
    /// screen_ofx and screen_ofy are put back at the end. It acts in phases 7 and 23, in phase 6
    /// when skill column 11 is not -2 and column 3 is not 2, and in phase 4 with btl_moji_flg bit
    /// 0x800. The marker itself is drawn only in phases 6, 7 and 23.
    /// </summary>
    void tag_area_draw(GameLib app,int idx)
    {
            int x,y;
            set_draw_ofs(0,0);
            //“G‘¤ƒ^ƒbƒv”͈Í•`‰æ
		    if(app.btl_pha == 7 || app.btl_pha == 23 || (app.btl_pha == 6 && skill_data_tbl[app.skillIdxSta][11] != -2 && skill_data_tbl[app.skillIdxSta][3] != 2 ) || (app.btl_pha == 4 && (app.btl_moji_flg & 0x00000800) != 0) ){
		        x = pos_x_get(app,idx,(int)(app.btl_chr_down_x[idx]));
		        y = pos_y_get(app,idx,(int)(app.btl_chr_down_y[idx]));
		        // Each call overwrites Attack_Target, so after tag_area_draw_sub it holds the last
		        // table entry that passed the phase test.
		        app.Attack_Target = (sbyte)idx;
		        if(app.btl_pha == 7 || app.btl_pha == 23 || app.btl_pha == 6){
		            // While btl_moji_flg bit 0x2000 is clear and the phase is not 23, this sets
		            // SYS_KEY_BUTTON_OFF in btl_moji_flg and moji_time to 1.
		            if((app.btl_moji_flg & 0x00002000) == 0 && app.btl_pha != 23){//šuŠJŽn
		                app.btl_moji_flg |= SYS_KEY_BUTTON_OFF;
		                app.moji_time = 1;
		            }
	                if(idx < app.btl_ply_max){
                        // A party marker sits 70 pixels above the character's top: its height plus
                        // 90, minus 20.
                        y = y - app.btl_chr_height[idx] - 90 + 20;
                    }else{
                        if(app.scr_hensu[ 317 ] == 181
                            || app.scr_hensu[ 317 ] == 193
                            || app.scr_hensu[ 317 ] == 219
                        ){
                            x += btl_mon_tap_aera_ofs_tbl[app.btl_chr_img_no[idx]][0];
                        }
                        // An enemy marker starts from down_y, subtracts the height scaled by
                        // emy_draw_rate_get as a percentage, and adds column 1 of
                        // btl_mon_tap_aera_ofs_tbl plus 24. Example: down_y 400, height 100 at
                        // rate 100, offset 0, scale at most 1, pos_ofsz 0 and no flag give 400 -
                        // 100 + 24 - 90 = 234.
                        y = (int)(app.btl_chr_down_y[idx]) - (app.btl_chr_height[idx] * emy_draw_rate_get(app, idx) / 100) + btl_mon_tap_aera_ofs_tbl[app.btl_chr_img_no[idx]][1] + 20 + 4;
                        if(app.btl_chr_scale[idx,0] <= 1.0f ){
	                        y -= (int)(app.btl_chr_pos_ofsz[idx] * 90.0f);
                            if( ( app.btl_chr_flg2[idx] & 0x02000000 ) != 0 ){
                                y += 40;
                            }
                        }else{
                            // An enlarged enemy's marker rises by half of (scale - 1) times the
                            // height plus table column 3. Example: scale 1.5, height 100 and
                            // column 3 of 20 give 60 / 2 = 30 pixels, before the pos_ofsz term.
                            int tap_height_ofs = btl_mon_tap_aera_ofs_tbl[app.btl_chr_img_no[idx]][3];
                            y = y - (int)((app.btl_chr_scale[idx,1] - 1.0f) * (app.btl_chr_height[idx] + tap_height_ofs))/2
                                    - (int)(app.btl_chr_pos_ofsz[idx] * 90.0f);
                            if( ( app.btl_chr_flg2[idx] & 0x00400000 ) != 0 ){
                                y += btl_mon_tap_aera_ofs_tbl[app.btl_chr_img_no[idx]][4];
                            }
                        }
                        y -= 90;
                    }
                    // y is clamped to at least 85 (19 + 66).
                    if(y < 19 + 66){
                        y = 19 + 66;
                    }
		            // Pattern 319 is placed 6 pixels left of and 30 pixels below the computed
		            // point.
		            draw_ptn_sub(app,319,x-6,y+30,100,100,0);
		        }
		        // A multiplier of 1 restores the target's full base color, undoing any halving
		        // from btl_pha_com_sel_emy_set. The extra-slot rule matches btl_chr_icade_reset,
		        // and this color step runs in phase 4 as well.
		        float col_setting=1f;
                if(idx >= app.btl_ply_max && (app.monster_dat_tbl[idx - app.btl_ply_max][21] & SYS_KEY_BUTTON_ON) != 0 && app.btl_emy_no[idx - app.btl_ply_max] >= 340 && !app.takara_op_end){
                    g3d_col_set_chr_sub( app , app.btl_ply_max + 5,
                        app.btl_chr_col[idx,0]*col_setting,app.btl_chr_col[idx,1]*col_setting,app.btl_chr_col[idx,2]*col_setting,app.btl_chr_alpha_now[idx],0,idx);
                }
                    g3d_col_set_chr(app,idx, app.btl_chr_col[idx,0]*col_setting,app.btl_chr_col[idx,1]*col_setting,app.btl_chr_col[idx,2]*col_setting,app.btl_chr_alpha_now[idx],0);
		    }
		    set_draw_ofs(screen_ofx,screen_ofy);
    }

    /// <summary>
    /// Draws a 27-by-27 icon 4 pixels above y, then the gauge 18 pixels to its right. A nonzero
    /// zoku picks pattern 146 + zoku, so zoku 1 gives 147, and zoku 0 uses 149.
    /// </summary>
    void stat_emy_hp_draw(GameLib app, int num, int num_max, int zoku, int x, int y, int idx)
    {
            int gage_ofs_x = 18;
            int gage_x = x;
            int gage_y = y;

            if(zoku != 0){
                draw_ptn_sub( app, 147+zoku -1 , gage_x, gage_y - 4, 27, 27, 0);
                stat_gage_draw2( app, num, num_max, gage_x + gage_ofs_x, gage_y, 0);
            }else{
                draw_ptn_sub( app, 149 , gage_x, gage_y - 4, 27, 27, 0);
                stat_gage_draw2( app, num, num_max, gage_x+gage_ofs_x, gage_y, 0);
            }
    }

    /// <summary>
    /// Places an enemy's HP bar and status icons. x moves 53 pixels left. y gets the same scale and
    /// pos_ofsz adjustments as the marker in tag_area_draw, the enlarged case is raised a further
    /// 10 pixels, and y is kept at 163 or more.
    /// </summary>
    void emy_hp_bar_draw(GameLib app, int idx, int x, int y)
    {
            int hp_bar_ofs_u = 10;//ƒQ[ƒW‚Æ‚Ì‹——£
            x = x - 53;//ƒ^ƒbƒv‚Ó‚Á‚Æ‚ñ‚Ì‹——£(53)
            int tap_height_ofs = btl_mon_tap_aera_ofs_tbl[app.btl_chr_img_no[idx]][3];
            //ãŒÂŽ_“ÁŽê˜A“®
            if(app.btl_chr_scale[idx,0] <= 1.0f ){
                y -= (int)(app.btl_chr_pos_ofsz[idx] * 90.0f);
                if( ( app.btl_chr_flg2[idx] & 0x02000000 ) != 0 ){
                    y += 40;
                }
            }else{
                y = y - (int)((app.btl_chr_scale[idx,1] - 1.0f) * (app.btl_chr_height[idx] + tap_height_ofs))/2
                         - (int)(app.btl_chr_pos_ofsz[idx] * 90.0f) - hp_bar_ofs_u;
                if( ( app.btl_chr_flg2[idx] & 0x00400000 ) != 0 ){
                    y += btl_mon_tap_aera_ofs_tbl[app.btl_chr_img_no[idx]][4];
                }
            }

            if(y < 163){
                y = 163;
            }
            // Enemies with btl_chr_flg2 bit 0x200000 or btl_chr_flg bit 0x20000 show an empty
            // gauge unless bcombo_ply_flg is set. All others show btl_chr_hp_write against
            // btl_chr_hp_max. btl_mst_zoku is indexed by idx minus btl_ply_max, so idx must be an
            // enemy.
            if( ( app.btl_chr_flg2[idx] & 0x00200000 ) != 0 || ( app.btl_chr_flg[idx] & 0x20000 ) != 0 ){
                //", Š´ƒgƒbƒvŒŸ’Ç‰Á
                if(app.bcombo_ply_flg == false){
                    stat_emy_hp_draw( app, 0, app.btl_chr_hp_max[idx], app.btl_mst_zoku[idx - app.btl_ply_max], x, y, idx);
                }else{
                    stat_emy_hp_draw( app, app.btl_chr_hp_write[idx], app.btl_chr_hp_max[idx], app.btl_mst_zoku[idx - app.btl_ply_max], x, y, idx);
                }
            }else{
                stat_emy_hp_draw( app, app.btl_chr_hp_write[idx], app.btl_chr_hp_max[idx],app.btl_mst_zoku[idx - app.btl_ply_max], x, y, idx);
            }
            // Adding back the 53 puts the status icons 9 pixels right of the x passed in and 13
            // pixels below the bar.
            btl_stat_ptn_draw(app, idx, x + 53 + 9, y + 13);
    }

}
