/*
 * Battle helpers that read and update one shared GameLib state. Players sit at indices 0 to
 * btl_ply_max-1 and enemies at btl_ply_max to btl_chr_max-1. Area numbers below 4 are player areas
 * and 4 onward are enemy grid cells. skl_target_set turns a range code into btl_target_set calls,
 * which fill btl_tag_set_tbl; btl_target_reset clears that table before a new selection.
 * damage_bunkai_set loads btl_dam_moji, and btl_kazu_ani_draw advances it frame by frame.
 * snd_req_set stores one pending sound that snd_req_chk plays once its countdown ends.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Timers;


public partial class gameSystem
{
  /// <summary>
  /// Decides what follows an attack on idx: either idx counterattacks right away and returns, or,
  /// if the target is down, the queue head (btl_act_que_tbl[0]) may get a random follow-up attack
  /// on a newly picked target.
  /// </summary>
  private void btl_tuigeki_chk(GameLib app, int idx)
  {
    int i, j;
    int t = 0;

      {
        // The counter path needs idx alive and the KEY_DIR_2 bit of other_flg clear.
        if(app.btl_chr_hp[idx] > 0 && ((app.other_flg & KEY_DIR_2) == 0))
        {
          // Any one of these flag bits, equipment id 277 or status bit 65536 allows a counter.
          if((app.btl_chr_flg[idx] & ((0x0001 << 11))) != 0 ||
             chr_soubi_chk(app, idx, 277) != 0 ||
             (app.btl_chr_stat[idx] & 65536) != 0 ||
             (app.btl_chr_flg[idx] & ((0x0001 << 20))) != 0 ||
             (app.btl_chr_flg3[idx] & SYS_KEY_BUTTON_ON) != 0)
          {
            // Bit 8 of other_flg is set below once the counter starts, so this test lets only one
            // counter begin until that bit is cleared again.
            if((app.other_flg & 8) == 0 &&
            app.btl_chr_vector[idx] == 0 && (app.btl_chr_stat[idx] & 3328) == 0)
            {
              // Clears combo counters and sets phase 4, and the counter reuses the current
              // Attack_Target as its acting index.
              app.skl_combo_draw_num = app.skl_combo_draw_num_sub = app.skl_combo_num = 0;
              app.btl_pha = 4;
              app.other_flg |= 8;
              app.keep_Target = app.Attack_Target;
              app.btl_act_chr_idx = app.Attack_Target;
              app.btl_com_dat = 1;
              app.moji_time = 6;

              // The equipment range check is tried in order 1, 0, 2. Range 1 hits every enemy that
              // passes zen_tag_chk, range 0 hits enemies in the queue head's lane, range 2 hits
              // enemies with the same btl_chr_pos, and otherwise only the queue head is hit.
              if(atk_hani_chg_soubi_chk(app, idx, 1) != 0)
              {
                for(j = app.btl_ply_max; j < app.btl_chr_max; j ++)
                {
                  app.nor_atk_hit_flg[j] = false;
                  if(zen_tag_chk(app, j) != 0)
                  {
                    atk_hit_chk(app, idx, j, 1);
                    app.nor_atk_hit_flg[j] = app.attack_hit_flg;
                  }
                }
              }
              else if(atk_hani_chg_soubi_chk(app, idx, 0) != 0)
              {
                for(j = app.btl_ply_max; j < app.btl_chr_max; j ++)
                {
                  app.nor_atk_hit_flg[j] = false;
                  // Lanes come from (area-4)%3. For example, areas 4 and 7 both give 0 and share a
                  // lane, while area 5 gives 1.
                  if((app.btl_chr_area[app.btl_act_que_tbl[0]] - 4) % 3 == (app.btl_chr_area[j] - 4) % 3 &&
                      zen_tag_chk(app, j) != 0)
                  {
                    atk_hit_chk(app, idx, j, 1);
                    app.nor_atk_hit_flg[j] = app.attack_hit_flg;
                  }
                }
              }
              else if(atk_hani_chg_soubi_chk(app, idx, 2) != 0)
              {
                for(j = app.btl_ply_max; j < app.btl_chr_max; j ++)
                {
                  app.nor_atk_hit_flg[j] = false;
                  if(app.btl_chr_pos[j] == app.btl_chr_pos[app.btl_act_que_tbl[0]] &&
                      zen_tag_chk(app, j) != 0)
                  {
                    atk_hit_chk(app, idx, j, 1);
                    app.nor_atk_hit_flg[j] = app.attack_hit_flg;
                  }
                }
              }
              else
              {
                atk_hit_chk(app, idx, app.btl_act_que_tbl[0], 1);
                app.nor_atk_hit_flg[app.btl_act_que_tbl[0]] = app.attack_hit_flg;
              }
              
              // Auto battle shortens the animation time from 8 to 4 and drops the attack wait from
              // 10 to 0.
              app.startbtlaniTime = app.btlaniTime = 8;
              app.atk_btl_wait = 10;
              if(app.btl_auto_flg == true)
              {
                app.startbtlaniTime = 8;
                app.btlaniTime = 4;
                app.atk_btl_wait = 0;
              }


              // A player counter sets bit 1 on the player, sets effects and voice, and queues
              // three animation requests.
              if(idx < app.btl_ply_max)
              {
                app.btl_chr_flg[idx] |= (0x0001 << 1);
                app.btl_effect = KEY_DIR_SC_DN;
                if(atk_hani_chg_soubi_chk(app, idx, -1) != 0)
                {
                    for(j = app.btl_ply_max; j < app.btl_chr_max; j ++)
                {
                    // Each hit enemy gets an effect, with its index passed plus one, and
                    // battle_efe_idx keeps the value from the last one.
                    if(app.nor_atk_hit_flg[j] == true) app.battle_efe_idx = (short)btl_nor_atk_efe_set(app, idx, j + 1, 0);
                  }
                }
                else
                {
                  app.battle_efe_idx = (short)btl_nor_atk_efe_set(app, idx, app.btl_act_que_tbl[0] + 1, 0);
                }

                app.btl_keep_sp = app.btl_chr_sp_write[idx];

                string tmp;

                if(japan)
                {
                    tmp = string.Format("{0}の", get_chr_name(app, app.scr_hensu[269 + idx]));
                    btl_msg_log_set(app, tmp, "カウンター！", KEY_DIR_6);
                }
                else
                {
                    tmp = string.Format("{0} ",   get_chr_name(app, app.scr_hensu[269 + idx]));
                    btl_msg_log_set(app, tmp, "countered!", KEY_DIR_6);
                }

                int boss_idx;
                boss_idx = app.scr_hensu[269 + idx];
                // Voice id is KEY_DIR_27 plus a base from row 1 of btl_voi_start_tbl plus a random
                // offset below the count in the next column. For example, boss_idx 3 reads columns
                // 6 and 7.
                voice_req((int)(KEY_DIR_27 + btl_voi_start_tbl[1, boss_idx * 2] + srnd(app) % btl_voi_start_tbl[1, boss_idx * 2 + 1])); 

                app.act_chr_idx = (short)idx;
                app.non_pos_reset_flg = false;

                // The animation type is read from cobj_ani_type before the requests, and it is
                // used for the third request, which has the longest wait (10).
                i = cobj_ani_type[0 + app.scr_hensu[269 + idx]];
                btl_animation_req2(app, app.scr_hensu[269 + idx], 11,  0, 0, 0);
                btl_animation_req2(app, app.scr_hensu[269 + idx], 12,  0, 0, 3);
                btl_animation_req2(app, app.scr_hensu[269 + idx], i, 0, 0, 10);
              }
              else
              {
                // An enemy counter clears bit 1 (0x02) on the queue head, which is the same bit
                // the player branch sets.
                app.btl_effect = KEY_DIR_6;
                app.btl_chr_flg[app.btl_act_que_tbl[0]] &= ~0x02;
                app.btlemyTime = 4;
                if(app.btl_auto_flg == true)
                {
                  app.btlemyTime = 2;
                }

                app.battle_efe_idx = (short)btl_nor_atk_efe_set(app, idx, app.btl_act_que_tbl[0] + 1, 0);
                if(japan)
                {
                    string tmp;
                    tmp = string.Format("{0}の", emy_name_get(app, idx));
                    btl_msg_log_set(app, tmp, "カウンター！", KEY_DIR_6);
                }
                else
                {
                    string tmp;
                    tmp = string.Format("{0} ", emy_name_get(app, idx));
                    btl_msg_log_set(app, tmp, "countered!", KEY_DIR_6);
                }

                app.btl_voi_boss_idx = (sbyte)boss_voi_tbl_idx_get(app.btl_emy_no[idx - app.btl_ply_max]);
                if(app.btl_voi_boss_idx != -1 && app.btl_voi_boss_idx != -1)
                {
                  // A voice is requested only when the count column is nonzero, so the modulo
                  // never divides by zero.
                  if(btl_voi_start_tbl[1, app.btl_voi_boss_idx * 2 + 1] != 0)
                    voice_req((int)(KEY_DIR_27 + btl_voi_start_tbl[1, app.btl_voi_boss_idx * 2] + srnd(app) % btl_voi_start_tbl[1, app.btl_voi_boss_idx * 2 + 1]));
                }

                app.act_chr_idx = (short)idx;
              }
              // Records who countered, and the return skips the follow-up check below.
              app.btl_counter_use_idx = (short)idx;
              return;
            }
          }
        }

        // The follow-up path runs when idx is dead or has flag bit 17, and only while the
        // KEY_DIR_SHARP bit of other_flg is clear.
        if((app.btl_chr_hp[idx] <= 0 || (app.btl_chr_flg[idx] & (0x0001 << 17)) != 0) && (app.other_flg & KEY_DIR_SHARP) == 0)
        {
          // Follow-up chance in percent. For example, if datk_rand_get returns 30, a roll of 0 to
          // 29 succeeds.
          if(srnd(app) % 100 < datk_rand_get(app, app.btl_act_que_tbl[0]))
          {
            // Counts living enemies. Each one marked in kibako_open_chr_flg is removed from the
            // count, except enemy numbers 340 to 345 with nonzero btl_chr_agl.
            t = living_chr_get(app, 1);
            if(app.kibako_open_flg == true)
            {
              for(i = app.btl_ply_max; i < app.btl_chr_max; i ++)
              {
                if(app.kibako_open_chr_flg[i - app.btl_ply_max] == true)
                {
                  if(app.btl_emy_no[i - app.btl_ply_max] >= 340 && app.btl_emy_no[i - app.btl_ply_max] < 346)
                  {
                    if(app.btl_chr_agl[i] == 0)
                      t --;
                  }
                  else t --;
                }
              }
            }
            // A follow-up happens only if at least one countable enemy remains.
            if(t != 0)
            {
              // Clears per-character damage, overkill and combo bookkeeping and flag2 bit 19
              // before btl_attack_dat_set prepares the new attack.
              for(i = 0; i < app.btl_chr_max; i ++)
              {
                app.dam_keep_tbl[i] = 0;
                app.over_kill_num[i] = 0;
                app.renkei_atk_chr_idx[i] = 0;
                app.btl_chr_flg2[i] &= ~(0x0001 << 19);
              }

              btl_attack_dat_set(app);
              app.other_flg |= KEY_DIR_18;
              // Clears bit 3 (value 8) of other_flg, which is the same bit the counter path tests
              // and sets.
              app.other_flg &= ~(0x0001 << 3);
              app.atk_tuigeki_flg = false;

              // A target saved by the counter path takes priority over idx, and keep_Target is
              // then reset to -1.
              if(app.keep_Target != -1) idx = app.keep_Target;

              app.atk_btl_wait = 0;
              app.damage_wait = 0;
              app.keep_Target = -1;

              // If the chosen target is already down, fast_tag_set picks a replacement on that
              // side. selUse is a player index, or an enemy offset that needs btl_ply_max added.
              if(app.btl_chr_hp[idx] <= 0 || (app.btl_chr_flg[idx] & (0x0001 << 17)) != 0)
              {
                if(idx < app.btl_ply_max)
                {
                  fast_tag_set(app, 0);
                  app.Attack_Target = (short)(app.selUse);
                }
                else
                {
                  fast_tag_set(app, 1);
                  app.Attack_Target = (short)(app.selUse + app.btl_ply_max);
                }
              }

              // Marks the attacker with bit 1, then lets nor_atk_tag_set adjust the final target.
              app.btl_chr_flg[app.btl_act_que_tbl[0]] |= (0x0001 << 1);
              app.Attack_Target = (short)nor_atk_tag_set(app, app.btl_act_que_tbl[0], app.Attack_Target);
            }
          }
        }
      }
  }
  
  /// <summary>
  /// Adds idx to the first free (-1) slot of the 900-entry target table and returns the index
  /// actually stored. That index can differ from idx when reflection redirects it. If no slot is
  /// free, nothing is stored and idx comes back unchanged.
  /// </summary>
  private short btl_target_set(GameLib app, int idx)
  {
    int i;

    // Sets emy_attack_flg when a player-led action targets an enemy.
    if(idx >= app.btl_ply_max && app.btl_act_que_tbl[0] < app.btl_ply_max) app.emy_attack_flg = true;

    for(i = 0; i < 900; i ++)
    {
      if(app.btl_tag_set_tbl[i] == -1)
      {
        if(app.btl_pha != 7 && app.btl_pha != 6 && app.btl_pha != KEY_DIR_8)
        {
          // Outside phases 7, 6 and KEY_DIR_8, a reflecting target (other than the actor) sends
          // the action back to the queue head and adds 5 to reflect_cnt.
          if(idx != app.btl_act_que_tbl[0] && reflect_chk(app, idx) != 0)
          {
            // (1<<1)+1 gives a reflect display time of 3.
            app.btl_ref_draw_time[idx] = (0x0001 << 1) + 1;
            idx = app.btl_act_que_tbl[0];
            app.reflect_cnt += 5;
          }
        }

        app.btl_tag_set_tbl[i] = (short)idx;
        
        // tag_set_idx_max tracks one past the highest filled slot, so callers can scan only that
        // prefix.
        if(app.tag_set_idx_max < i + 1) app.tag_set_idx_max = (short)(i + 1);
        // top_tag_idx keeps the registered character with the smallest lane (area-4)%3.
        if(app.top_tag_idx == -1 || (app.btl_chr_area[idx] - 4) % 3 < (app.btl_chr_area[app.top_tag_idx] - 4) % 3) app.top_tag_idx = (sbyte)idx;
        break;
      }
    }
    return (short)idx;
  }

  /*
   * btl_target_reset
   * * ターゲット登録情報 初期化
   */
  private void btl_target_reset(GameLib app)
  {
    // Must run before a new round of btl_target_set calls, because a stale entry would keep its
    // slot. emy_attack_flg survives while phase is 5.
    app.reflect_cnt = 0;
    app.reflect_cnt_keep = 0;
    if(app.btl_pha != 5) app.emy_attack_flg = false;
    
    for(int i = 0; i < 900; i ++)
    {
      app.btl_tag_set_tbl[i] = -1;
    }
    app.tag_set_idx_max = 0;
    app.top_tag_idx = -1;
  }

  /// <summary>
  /// Expands a range code (tag) from the character idx into btl_target_set calls. The default side
  /// is players, and it switches to enemies when idx is an enemy.
  /// </summary>
  private void skl_target_set(GameLib app, int idx, int tag)
  {
    int i, j;
    int sta = 0;
    int end = app.btl_ply_max;

    if(idx >= app.btl_ply_max)
    {
      sta = app.btl_ply_max;
      end = app.btl_chr_max;
    }

    // For a player's normal attack (btl_com_dat 1), equipment replaces tag with the same codes
    // skill_target_name_draw uses: KEY_DIR_SC_UP, 7, 10, or 0 for one target.
    if(app.btl_com_dat == 1)
    {
      if(app.btl_act_que_tbl[0] < app.btl_ply_max)
      {
        tag = 0;
        if(atk_hani_chg_soubi_chk(app, app.btl_act_que_tbl[0], 1) != 0)
        {
          tag = KEY_DIR_SC_UP;
        }
        else if(atk_hani_chg_soubi_chk(app, app.btl_act_que_tbl[0], 0) != 0)
        {
          tag = 7;
        }
        else if(atk_hani_chg_soubi_chk(app, app.btl_act_que_tbl[0], 2) != 0)
        {
          tag = 10;
        }
      }
    }

    // Codes 0, 1, 2 and 5 register idx alone.
    if(tag == 0 || tag == 2 || tag == 5 || tag == 1)
    {
      btl_target_set(app, idx);
    }
    else if(tag == 14 || tag == KEY_DIR_1)
    {
      // Codes 14 and KEY_DIR_1 cover both sides, filtered only by zen_tag_chk.
      for(i = 0; i < app.btl_chr_max; i ++)
      {
        if(zen_tag_chk(app, i) != 0) btl_target_set(app, i);
      }
    }
    else if(tag >= KEY_DIR_SC_UP)
    {
      // Any code at or above KEY_DIR_SC_UP covers one whole side. When skill column 2 is 10 or
      // more, that side is taken from idx.
      if(skill_data_tbl[app.skillIdxSta][2] >= 10)
      {
        if(idx < app.btl_ply_max)
        {
          sta = 0;
          end = app.btl_ply_max;
        }
        else
        {
          sta = app.btl_ply_max;
          end = app.btl_chr_max;
        }
      }
      for(i = sta; i < end; i ++)
      {
        if(zen_tag_chk(app, i) != 0) btl_target_set(app, i);
      }

    }
    else if(tag == 10 || tag == 11)
    {
      for(i = sta; i < end; i ++)
      {
        // Column targets share idx's btl_chr_pos, or have size 2, or have size 4 where
        // (area+3-4)/3 equals idx's (area-4)/3. For example, a size 4 enemy in area 4 gives 1 and
        // matches idx in area 7.
        if(app.btl_chr_pos[idx] == app.btl_chr_pos[i] ||
           app.btl_chr_size[i] == 2 ||
           (app.btl_chr_size[i] == 4 && ((app.btl_chr_area[i] + 3 - 4) / 3) == ((app.btl_chr_area[idx] - 4) / 3)))
        {
          // The same liveness test is used for every area range below: hp above 0, flag bits 19
          // and 24 clear, and not the opened box at kibako_idx.
          if(app.btl_chr_hp[i] > 0 && ((app.btl_chr_flg[i] & ((0x0001 << 19 | 0x0001 << 24))) == 0))
          {
            if(app.kibako_open_flg == false || app.kibako_idx != i) btl_target_set(app, i);
          }
        }
      }
    }
    else if(tag == 7 || tag == 8)
    {
      // A player idx with a row code registers only itself.
      if(idx < app.btl_ply_max)
      {
        btl_target_set(app, idx);
      }
      else if(tag == 7 || tag == 8)
      {
        for(i = sta; i < end; i ++)
        {
          j = (app.btl_chr_area[idx] - 4) % 3;
          // Row match uses lane j=(area-4)%3. A size 3 character in lane j-1 also counts, for
          // example lane 1 when j is 2, but nothing extra counts when j is 0.
          if(j == (app.btl_chr_area[i] - 4) % 3 || (j != 0 && (j - 1) == (app.btl_chr_area[i] - 4) % 3 && app.btl_chr_size[i] == 3))
          {
            if(app.btl_chr_hp[i] > 0 && ((app.btl_chr_flg[i] & ((0x0001 << 19 | 0x0001 << 24))) == 0))
            {
              if(app.kibako_open_flg == false || app.kibako_idx != i) btl_target_set(app, i);
            }
          }
        }
      }
    }
    else if(tag == 4 || tag == 6)
    {
      for(i = sta; i < end; i ++)
      {
        // Front targets are those at btl_chr_pos 0, plus any size 2 character.
        if(app.btl_chr_pos[i] == 0 || app.btl_chr_size[i] == 2)
        {
          if(app.btl_chr_hp[i] > 0 && ((app.btl_chr_flg[i] & ((0x0001 << 19 | 0x0001 << 24))) == 0))
          {
            if(app.kibako_open_flg == false || app.kibako_idx != i) btl_target_set(app, i);
          }
        }
      }
    }
  }

  /// <summary>
  /// Mode 0 ORs flg into the status and, for enemies, starts their status icon timer at KEY_DIR_26.
  /// Any other mode clears those bits.
  /// </summary>
  private void btl_stat_flg_set(GameLib app, int idx, int flg, int mode)
  {
    if(mode == 0)
    {
      app.btl_chr_stat[idx] |= flg;
      if(idx >= app.btl_ply_max)
      {
        app.stat_icon_draw_time[idx - app.btl_ply_max] = KEY_DIR_26;
      }
    }
    else
    {
      app.btl_chr_stat[idx] &= ~flg;
    }
  }

  /* 
   * now_get_skill_max
   * * 取得スキル数 カウント
   */
  private int now_get_skill_max(GameLib app, int idx)
  {
    // Counts skills up to the first zero entry, with a maximum of KEY_DIR_16. Entries after a zero
    // are never counted.
    int i;
    for(i = 0; i < KEY_DIR_16; i ++)
    {
      if(app.btl_get_skill[idx][i] == 0) break;
    }
    return i;
  }

  /* 
   * living_chr_get
   * * 生存キャラ数取得
   */
  private int living_chr_get(GameLib app, int mode)
  {
    int i, st, en, val = 0;
    st = 0;
    en = app.btl_ply_max;

    // Mode 1 counts enemies. Modes 0 and 2 count players, and mode 2 also excludes status bits 10,
    // 11 and 18.
    if(mode == 1)
    {
      st = app.btl_ply_max;
      en = app.btl_chr_max;
    }
    for(i = st; i < en; i ++)
    {
      if(app.btl_chr_hp[i] > 0)
      {
        if(mode != 2 || (app.btl_chr_stat[i] & (0x0001 << 10 | 0x0001 << 11 | 0x0001 << 18)) == 0)
        {
          val ++;
        }
      }
    }

    return val;
  }

  /* 
   * btl_chr_flg_set
   * * 戦闘キャラ フラグ設定
   */
  private void btl_chr_flg_set(GameLib app, int idx, int flg)
  {
    // Sets the flag and marks the attack as a hit. With no pending damage request (head entry -1),
    // it jumps to phase 5 with no animation wait. The two variants below do the same for flg2 and
    // flg3.
    app.btl_chr_flg[idx] |= flg;
    app.attack_hit_flg = true;
    if(app.req_dam_tbl[0][0] == -1)
    {
      app.btlaniTime = 0;
      app.btl_pha = 5;
    }
  }
  
  /* 
   * btl_chr_flg_set2
   * * 戦闘キャラ フラグ設定２
   */
  private void btl_chr_flg_set2(GameLib app, int idx, int flg)
  {
    app.btl_chr_flg2[idx] |= flg;
    app.attack_hit_flg = true;
    if(app.req_dam_tbl[0][0] == -1)
    {
      app.btlaniTime = 0;
      app.btl_pha = 5;
    }
  }

  private void btl_chr_flg_set3(GameLib app, int idx, int flg)
  {
    app.btl_chr_flg3[idx] |= flg;
    app.attack_hit_flg = true;
    if(app.req_dam_tbl[0][0] == -1)
    {
      app.btlaniTime = 0;
      app.btl_pha = 5;
    }
  }

  private void btl_emy_pos_chg_chk(GameLib app)
  {
    return;
  }

  /// <summary>
  /// Finds a cursor position on a living character, starting from area_check and the direction add.
  /// It returns area_check-1 if nothing living is found.
  /// </summary>
  private int emy_pos_sel_get(GameLib app, int mode, int add)
  {
    int area = 0;
    int i, j;
    int ret = app.area_check - 1;

    if(mode == 0)
    {
      // Mode 0 picks a starting lane from area_check%3 and add, then steps through all three lanes
      // in that direction. For example, with add 1 and area_check 3, it tries lanes 1, 2 and then
      // 0.
      if(add != 1)
      {
        area = 1;
        if(app.area_check % 3 == 0) area = 2;
        else if(app.area_check % 3 == 1) area = 0;
      }
      else
      {
        if(app.area_check % 3 == 0) area = 1;
        else if(app.area_check % 3 == 1) area = 2;
      }
      for(j = 0; j < 3; j ++)
      {
        for(i = app.btl_ply_max; i < app.btl_chr_max; i ++)
        {
          if((app.btl_chr_area[i] - 4) % 3 == area && app.btl_chr_hp[i] > 0)
          {
            // The result is the first living enemy's area-4, shifted by add.
            ret = app.btl_chr_area[i] - 4 + add;
            break;
          }
        }

        if(i != app.btl_chr_max) break;
        if(add != 1)
        {
          if(area % 3 == 0) area = 2;
          else if(area % 3 == 1) area = 0;
          else area = 1;
        }
        else
        {
          if(area % 3 == 0) area = 1;
          else if(area % 3 == 1) area = 2;
          else area = 0;
        }
      }
    }
    else if(mode == 1)
    {
      area = 0;
      // Mode 1 works with the two rows (area-4)/3 and tries the other row if the first has no
      // living enemy.
      if(app.area_check / 3 == 0) area = 1;

      for(j = 0; j < 2; j ++)
      {
        for(i = app.btl_ply_max; i < app.btl_chr_max; i ++)
        {
          if((app.btl_chr_area[i] - 4) / 3 == area && app.btl_chr_hp[i] > 0)
          {
            ret = app.btl_chr_area[i] - 4 - 1;
            break;
          }
        }

        if(i != app.btl_chr_max) break;
        if(area == 0) area = 1;
        else if(area == 1) area = 0;

      }
    }
    else if(mode == 2)
    {
      // Mode 2 and any other mode do the same lane walk over players by btl_chr_pos, starting from
      // selUse's position, and return a player index.
      if(add != 1)
      {
        area = 1;
        if(app.btl_chr_pos[app.selUse] == 0) area = 2;
        else if(app.btl_chr_pos[app.selUse] == 1) area = 0;
      }
      else
      {
        area = 0;
        if(app.btl_chr_pos[app.selUse] == 0) area = 1;
        else if(app.btl_chr_pos[app.selUse] == 1) area = 2;
      }
      for(j = 0; j < 3; j ++)
      {
        for(i = 0; i < app.btl_ply_max; i ++)
        {
          if(app.btl_chr_pos[i] % 3 == area && app.btl_chr_hp[i] > 0)
          {
            ret = i;
            break;
          }
        }

        if(i != app.btl_ply_max) break;
        if(add != 1)
        {
          if(area % 3 == 0) area = 2;
          else if(area % 3 == 1) area = 0;
          else area = 1;
        }
        else
        {
          if(area % 3 == 0) area = 1;
          else if(area % 3 == 1) area = 2;
          else area = 0;
        }
      }
    }
    else
    {
      if(add != 1)
      {
        area = 1;
        if(app.btl_chr_pos[app.selUse] == 0) area = 2;
        else if(app.btl_chr_pos[app.selUse] == 1) area = 0;
      }
      else
      {
        area = 0;
        if(app.btl_chr_pos[app.selUse] == 0) area = 1;
        else if(app.btl_chr_pos[app.selUse] == 1) area = 2;
      }
      for(j = 0; j < 3; j ++)
      {
        for(i = 0; i < app.btl_ply_max; i ++)
        {
          if(app.btl_chr_pos[i] % 3 == area && app.btl_chr_hp[i] > 0)
          {
            ret = i;
            break;
          }
        }

        if(i != app.btl_ply_max) break;
        if(add != 1)
        {
          if(area % 3 == 0) area = 2;
          else if(area % 3 == 1) area = 0;
          else area = 1;
        }
        else
        {
          if(area % 3 == 0) area = 1;
          else if(area % 3 == 1) area = 2;
          else area = 0;
        }
      }
    }
      return ret;
  }
  private void snd_req_set(GameLib app, int no, int wait)
  {
    // Auto battle cuts the wait to a quarter. There is one request slot, so a new call replaces a
    // pending sound.
    if(app.btl_auto_flg) wait /= 4;
    app.req_sound[0] = (sbyte)no;
    app.req_sound[1] = (sbyte)wait;
  }

  private void snd_req_chk(GameLib app)
  {
    // Called once per tick: it counts the sound wait down and plays the sound when the wait
    // reaches 0, then frees the slot with -1.
    if(app.req_sound[0] != -1)
    {
      if(app.req_sound[1] <= 0)
      {
        app.req_sound[1] = 0;
        snd_req_sub(app, (int)app.req_sound[0], 1);
        app.req_sound[0] = -1;
      }
      else
      {
        app.req_sound[1] --;
      }
    }

    // A delayed BGM starts on the tick where keep_bgm_wait drops from 1 to 0.
    if(app.keep_bgm_wait != 0)
    {
      app.keep_bgm_wait --;
      if(app.keep_bgm_wait == 0)
      {
        bgm_req(app, app.keep_bgm_no);
      }
    }

    // A pending voice plays only once its wait is 0. While the wait is above 0, only the countdown
    // runs that tick.
    if(app.voice_req_dat != -1 && app.voice_req_wait == 0)
    {
      voice_req(app.voice_req_dat);
      app.voice_req_dat = -1;
    }
    else if(app.voice_req_wait > 0)
    {
      app.voice_req_wait --;
    }
  }

  private void btl_chr_ptn_chg_chk(GameLib app)
  {
    int i, now_ptn, kamae;

    for(i = 0; i < app.btl_ply_max; i ++)
    {
      // The top bit of btl_chr_flg marks a pending pose change for the player.
      if((app.btl_chr_flg[i] & (0x0001 << (sizeof(int) * 8 - 1))) != 0)
      {
        now_ptn = app.btl_chr_ptn[i];
        kamae = get_wep_type(app, (int)app.scr_hensu[269 + i], 0);

        // Until btl_chr_ptn_chg equals the current pattern plus 4 or plus 6, request 5 keeps being
        // set. Once it matches, the change state is cleared and the SYS_KEY_BUTTON_OFF bit is set.
        if(app.btl_chr_ptn_chg[i] != now_ptn + 4 && app.btl_chr_ptn_chg[i] != now_ptn + 6)
        {
          app.btl_chr_ptn_chg_req[i] = 5;
        }
        else
        {
          app.btl_chr_ptn_chg[i] = -1;
          app.btl_chr_ptn_chg_req[i] = -1;
          app.btl_chr_flg[i] &= ~(0x0001 << (sizeof(int) * 8 - 1));
          app.other_flg |= SYS_KEY_BUTTON_OFF;
        }
      }
    }
  }
  private long long_damage_counter_stop(GameLib app, long damage)
  {
    // Clamps to 1 to 999999, so any damage of 0 or less shows as 1.
    if(damage > 999999)  damage = 999999;
    if(damage <= 0) damage = 1;
    return damage;
  }

  private int damage_counter_stop(GameLib app, int damage, int mode)
  {
    if(damage > 999999) damage = 999999;
    // Same cap, but mode 1 lets zero and negative values through unchanged.
    if(damage <= 0 && mode != 1) damage = 1;

    return damage;
  }

  private void skill_target_name_draw(GameLib app, int target)
  {
    // Draws the target label in a half-transparent band across the screen at y 96-screen_ofy. The
    // text moves down 28 while a battle message log timer is running.
    int psX, psY = 96 - screen_ofy + 4, str_OFX = 0, str_OFY = 0, max_y = 0;
    string str;
    string IdxName = string.Empty;
    
        int mode = 1;
        psX = -screen_ofx;

        if(app.btl_msg_log_time != 0 || app.btl_msg_log_time2 != 0)
        {
          max_y += 28;
        }


      psY += str_OFY;

      // The fill changes the color, so req_col2 is saved and restored around it.
      UnityEngine.Color keepcol = req_col2;
      setColor(0);
      fillRect_half(psX, 96 - screen_ofy, 960 + screen_ofx * 2, 28, 70);
      req_col2 = keepcol;
      psX = 480;
      __setColor(app, 0x00FFFFFF);

      if(japan)
      {
          str = "味方";
      }
      else
      {
          str = "Ally";
      }

      if(app.btl_pha == 7)
      {
        if(japan)
            str = "敵";
       else
            str = "Enemy";

      }

      // Normal attacks override target with the same equipment mapping as skl_target_set, so the
      // label matches the targets actually registered.
      if(app.btl_com_dat == 1)
      {
        if(app.btl_act_que_tbl[0] < app.btl_ply_max)
        {
          target = 0;
          if(atk_hani_chg_soubi_chk(app, app.btl_act_que_tbl[0], 1) != 0)
          {
            target = KEY_DIR_SC_UP;
          }
          else if(atk_hani_chg_soubi_chk(app, app.btl_act_que_tbl[0], 0) != 0)
          {
            target = 7;
          }
          else if(atk_hani_chg_soubi_chk(app, app.btl_act_que_tbl[0], 2) != 0)
          {
            target = 10;
          }
        }
      }

      if(target == 0 || target == 5 || target == 1)
      {
        // In phase 6 a single target is a player named through selUse. Otherwise it is the enemy
        // at selUse+btl_ply_max.
        if(app.btl_pha == 6)
        {
            str = string.Format("{0}{1}", IdxName, get_chr_name(app, app.scr_hensu[269 + app.selUse]));

          drawString_sub(app, str, psX + str_OFX, psY + max_y, mode);
        }
        else
        {
          str = IdxName;
          str += emy_name_get(app, app.selUse + app.btl_ply_max);
          drawString_sub(app, str, psX + str_OFX, psY + max_y, mode);
        }
      }
      else if(target == KEY_DIR_SC_UP || target == 13)
      {
        if(japan)
            str += "全体";
       else
        {
            if(app.btl_pha == 7)
            {
                str = "All Enemies";
            }
            else
            {
                str = "All Allies";
            }
        }

            drawString_sub(app, str, psX + str_OFX, psY + max_y, mode);
      }
      else if(target == 14 || target == KEY_DIR_1)
      {
        if(japan)
        {
           str = string.Format("{0}敵味方全体", IdxName);
        }
       else
        {
            str = string.Format("{0} All Allies/All Enemies", IdxName);
        }

        drawString_sub(app, str, psX + str_OFX, psY + max_y, mode);
      }
      else if(target == 4 || target == 6)
      {
        if(japan) str += "前列";
        else str += " Vanguard";

        drawString_sub(app, str, psX + str_OFX, psY + max_y, mode);
      }
      else if(target == 10 || target == 11)
      {
        if(japan) str += "縦列";
        else str += " Column";

        drawString_sub(app, str, psX + str_OFX, psY + max_y, mode);
      }
      else if(target == 7 || target == 8)
      {
        if(japan) str += "横列";
          else str += " Row";

        drawString_sub(app, str, psX + str_OFX, psY + max_y, mode);
      }

  }

  /*
    damage_bunkai_set
    * * ダメージ表示分解 処理
    */
  private int damage_bunkai_set(GameLib app, int idx, int dam)
  {
    // Splits |dam| into digits, least significant first. Each entry holds the digit, an animation
    // frame and a start delay. The units digit starts at frame 1, and digit k waits k-1 ticks. For
    // example, 345 stores (5,1,0), (4,0,0), (3,0,1) and returns 3. A dam of 0 stores nothing and
    // returns 0.
    int bunkai;
    int keta = 0;
    if(dam < 0) dam *= -1;

    while(dam != 0)
    {
      bunkai = dam % 10;
      dam /= 10;

      app.btl_dam_moji[idx][keta][0] = (sbyte)bunkai;
      app.btl_dam_moji[idx][keta][1] = 0;
      app.btl_dam_moji[idx][keta][2] = (sbyte)(keta - 1);
      if(keta == 0)
      {
        app.btl_dam_moji[idx][keta][1] = 1;
        app.btl_dam_moji[idx][keta][2] = 0;
      }

      keta ++;
    }
    return keta;
  }

  private void draw_btl_kazu_img(GameLib app, int data, int zketa, int psX, int psY, int col, int img_no, int ofs_size)
  {
    int bunkai;

    // Moves psX to the rightmost digit from the digit count, since digits are drawn right to left.
    psX += ((num_size_tbl2[img_no,1] * (kazu_keta_get(app, data) - 1) >> 1) - (num_size_tbl2[img_no,1] >> 1)) - ofs_size * num_size_tbl2[img_no,1] / 2 + ofs_size * num_size_tbl2[img_no,1] / 2 * (kazu_keta_get(app, data) - 1);
    // The do-while draws at least one digit, so 0 shows as "0". zketa pads with leading zeros. For
    // example, data 7 with zketa 3 draws 7, 0, 0, which reads "007".
    do
    {
      bunkai = data % 10;
      data /= 10;
      draw_ptn_sub(app, ptn_top_tbl2[col] + bunkai, psX, psY, num_size_tbl2[img_no,0] + ofs_size, num_size_tbl2[img_no,0] + ofs_size, 0);
      psX -= num_size_tbl2[img_no,1] + ofs_size * num_size_tbl2[img_no,1];
      if(zketa != 0) zketa --;
    } while(data != 0 || zketa != 0);
  }

  /// <summary>
  /// Returns the decimal digit count of |num|, and 0 for 0. For example, -120 gives 3.
  /// </summary>
  private int kazu_keta_get(GameLib app, int num)
  {
    int keta = 0;
    if(num < 0) num *= -1;

    while(num != 0)
    {
      num /= 10;
      keta ++;
    }

    return keta;
  }

  private int kazu_keta_getL(GameLib app, long num)
  {
    int keta = 0;
    if(num < 0) num *= -1;

    while(num != 0)
    {
      num /= 10;
      keta ++;
    }
    return keta;
  }

  /// <summary>
  /// Draws one frame of the digits stored by damage_bunkai_set, starting from the right, and moves
  /// each digit forward one frame.
  /// </summary>
  private void btl_kazu_ani_draw(GameLib app, int idx, int psX, int psY, int keta, int col, int img_no)
  {
    int i = 0, y = 0, y_vis = 1;
    psX += (32 * (keta - 1) >> 1);
    do
    {
      // Frame 0 digits are drawn with a growing y offset of 0, 1, 3, 7 and so on, because the step
      // doubles each time.
      if(app.btl_dam_moji[idx][i][1] == 0)
      {
        draw_ptn(app, ptn_top_tbl2[col] + app.btl_dam_moji[idx][i][0], psX - 16, psY - dam_move2[(int)app.btl_dam_moji[idx][i][1]] + y);
        y += y_vis;
        y_vis += y_vis;
      }
      else
      {
        draw_ptn(app, ptn_top_tbl2[col] + app.btl_dam_moji[idx][i][0], psX - 16, psY - dam_move2[(int)app.btl_dam_moji[idx][i][1]]);
      }
      // A digit moves forward only after its delay has run out, and stops at frame 14. Frame -1
      // never moves.
      if(app.btl_dam_moji[idx][i][1] < 14 && app.btl_dam_moji[idx][i][1] != -1 && app.btl_dam_moji[idx][i][2] <= 0) app.btl_dam_moji[idx][i][1] ++;
      if(app.btl_dam_moji[idx][i][2] > 0) app.btl_dam_moji[idx][i][2] --;
      psX -= 32;
      if(keta != 0) keta --;

      // At most 6 digits are drawn. A keta of 0 still draws one digit because of the do-while.
      if(++i == 6) break;
    } while(keta != 0);
  }

  /* 
   * monster_data_copy
   * * モンスターデータ コピー
   */
  private void monster_data_copy(GameLib app, int idx, int tag, int mode)
  {
    int i;

    // Copies all 22 monster fields, either from row tag (mode 0) or from monster_dat_tbl_uni (any
    // other mode).
    if(mode == 0)
    {
        for(i = 0; i < 22; i ++)
        {
            app.monster_dat_tbl[idx][i] = app.monster_dat_tbl[tag][i];
        }
    }
    else
    {
        for(i = 0; i < 22; i++)
        {
            app.monster_dat_tbl[idx][i] = app.monster_dat_tbl_uni[i];
        }
    }
  }

  /* 
   * area_chr_idx_get
   * ● 指定エリアのキャラクタ番号取得
   */
  private int area_chr_idx_get(GameLib app, int area)
  {
    int i, ret = -1;

    // Player areas are found by searching btl_chr_area. Enemy areas come straight from
    // area_emy_idx_tbl, which can give -1 for an empty cell. ret stays -1 when no player matches.
    if(area < 4)
    {
      for(i = 0; i < app.btl_ply_max; i ++)
      {
        if(area == app.btl_chr_area[i])
        {
          ret = i;
          break;
        }
      }
    }
    else if(area >= 4)
    {
      ret = app.area_emy_idx_tbl[area - 4];
    }
    return ret;
  }

  /* 
   * area_emy_idx_get
   * ● 指定エリアのキャラ番号取得
   */
  private int area_emy_idx_get(GameLib app, int area)
  {
    // Enemy areas 4 to 12 are read from the table. A player area below btl_ply_max is returned as
    // the index itself. Anything else gives btl_ply_max.
    if(area >= 4 && area < 4 + 9)
    {
      return app.area_emy_idx_tbl[area - 4];
    }
    else if(area < 4 && area < app.btl_ply_max)
    {
      return area;
    }
           return app.btl_ply_max;
  }

  /* 
   * area_chr_chk
   * * area内に 指定キャラクター(mode)がいるか
   */
  private int area_chr_chk(GameLib app, int area, int mode)
  {
    int ret = 0;

    // Enemy areas report 1 only when the table holds an index. Player areas always report 1.
    if(area >= 4)
    {
      if(app.area_emy_idx_tbl[area - 4] != -1) ret = 1;
      return ret;
    }
    else return 1;
  }
}
