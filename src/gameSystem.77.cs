/*
 * Resets and queries battle state held on the shared GameLib object that every method here takes,
 * plus a few fields of this class and shared_data. btl_data_ini clears per-action state for the
 * actor at the head of btl_act_que_tbl and advances turn, gauge and death counters. Status and
 * stat helpers chain btl_status_set, stat_counter_set and para_chg_dat_set calls. q_select runs
 * the three-option defeat prompt each frame. It may revive the party for points, or restore the
 * snapshot that btl_retry_data_init must have taken earlier through btl_retry. The remaining
 * helpers track queue changes, level caps and learned skills.
 */
using UnityEngine;
using System;

using UnityEngine.UI;
using UnityEngine.SceneManagement;

public partial class gameSystem
{
    // インスタンスメソッド
    void btl_data_ini(GameLib app)
    {
        // Called per action. Auto mode is restored from btl_auto_flg_keep. Then per-action
        // counters, flags and tables are cleared, and the actor at btl_act_que_tbl[0] becomes the
        // current turn character.
        app.btl_auto_flg = app.btl_auto_flg_keep;
        app.trans_action_time = 0;
        app.trans_chg_flg = false;
        app.ret_btl_pha_idx = 0;
        app.skillIdxSta = 0;
        app.moji_time = 0;
        app.btl_moji_flg = 0;
        app.selBtl = 0;
        app.selBtlBk = 0;
        app.other_flg = 0;
        app.btlemyTime = 0;
        app.trans_berserker_mode = false;
        app.itemIdx = 0;
        app.itemIdxSta = 0;
        app.nor_atk_num = 1;

        int i;

        // エネミー　*************
        if ((app.btl_chr_flg[app.btl_act_que_tbl[0]] & 0x000004) == 0)	// 対象がプレイヤー？
        {
            // While bcombo_ply_flg is set, none of this turn bookkeeping runs. So a combo
            // follow-up adds no turn count, gauge gain or damage record.
            if (app.bcombo_ply_flg == false)
            {
                app.btl_chr_turn[app.btl_act_que_tbl[0]]++;
                // Slots at or above btl_ply_max are enemies: monster_dat_tbl and
                // btl_chr_death_turn are indexed by slot minus btl_ply_max.
                if (app.btl_act_que_tbl[0] >= app.btl_ply_max)
                {
                    // Death turns grow only when the first enemy slot acts, not on every enemy
                    // action. Each counted enemy needs HP at or below zero and bit 0x2000 clear in
                    // its KEY_DIR_7 data.
                    if (app.btl_act_que_tbl[0] == app.btl_ply_max)
                    {
                        for (i = app.btl_ply_max; i < app.btl_chr_max; i++)
                        {
                            if (app.btl_chr_hp[i] <= 0 && (app.monster_dat_tbl[i - app.btl_ply_max][KEY_DIR_7] & 0x2000) == 0)
                            {
                                app.btl_chr_death_turn[i - app.btl_ply_max]++;
                            }
                        }
                    }
                }
                else // プレイヤーの場合
                {
                    // i holds the character number mapped to this party slot. It is reused below
                    // to index the 832-based counter.
                    i = app.scr_hensu[269 + app.btl_act_que_tbl[0]];
                    // Gauge gain is 5 + (scr_hensu[738 + chr] + 1) / 3 with integer division, plus
                    // 100 when equipment check 119 passes. A value of 20 gives 5 + 21/3 = 12, or
                    // 112.
                    if (chr_soubi_chk(app, app.btl_act_que_tbl[0], 119) != 0)
                    {
                        chr_bskill_gauge_add(app, app.scr_hensu[269 + app.btl_act_que_tbl[0]], (105 + (app.scr_hensu[738 + app.scr_hensu[269 + app.btl_act_que_tbl[0]]] + 1) / 3));
                        bpw_gauge_add(app, app.btl_act_que_tbl[0], (105 + (app.scr_hensu[738 + app.scr_hensu[269 + app.btl_act_que_tbl[0]]] + 1) / 3));
                    }
                    else
                    {
                        chr_bskill_gauge_add(app, app.scr_hensu[269 + app.btl_act_que_tbl[0]], (5 + (app.scr_hensu[738 + app.scr_hensu[269 + app.btl_act_que_tbl[0]]] + 1) / 3));
                        bpw_gauge_add(app, app.btl_act_que_tbl[0], (5 + (app.scr_hensu[738 + app.scr_hensu[269 + app.btl_act_que_tbl[0]]] + 1) / 3));
                    }

                    // This counter counts down by one per own turn and stops at zero.
                    if (app.scr_hensu[832 + i] > 0)
                    {
                        app.scr_hensu[832 + i]--;
                    }

                    // With equipment 296, btl_up_damage grows by 10 each own turn and is capped at
                    // 200. For example, 195 becomes 205 and is clamped to 200.
                    if (chr_soubi_chk(app, app.btl_act_que_tbl[0], 296) != 0)
                    {
                        app.btl_up_damage[app.btl_act_que_tbl[0]] += 10;
                        if (app.btl_up_damage[app.btl_act_que_tbl[0]] > 200)
                        {
                            app.btl_up_damage[app.btl_act_que_tbl[0]] = 200;
                        }
                    }
                }
                // btl_all_trun also gates the voice release and garbage collection near the end of
                // this method.
                app.btl_all_trun++;
                // keep_act_chr_idx still names the previous actor here, since it is overwritten
                // further down. So the best-total record only takes damage dealt by a party slot,
                // and the running total restarts for every actor.
                if (app.keep_act_chr_idx < app.btl_ply_max)
                {
                    if (app.btl_high_total_dam2 < app.btl_total_dam2)
                    {
                        app.btl_high_total_dam2 = app.btl_total_dam2;
                    }
                }
                app.btl_total_dam2 = 0;
            }

            // skl_combo_num_flg is reset to false later in this method, so it can protect the
            // combo count through one call only.
            if (app.skl_combo_num_flg == false)
            {
                app.skl_combo_draw_num_sub = app.skl_combo_draw_num = app.skl_combo_num = 0;
            }
        }
        else
        {
            // When the bit is set, combo counts reset only if the actor differs from the previous
            // one, and skl_combo_num_flg is not holding them.
            if (app.keep_act_chr_idx != app.btl_act_que_tbl[0])
            {
                if (app.skl_combo_num_flg == false)
                {
                    app.skl_combo_draw_num_sub = app.skl_combo_draw_num = app.skl_combo_num = 0;
                }
            }
        }

        // 戦闘ログをクリアしておく **************
        if (app.btl_code_msg_draw_flg == true)
        {
            btl_msg_log_clear(app);
        }
        // *************************************
        app.keep_act_chr_idx = (sbyte)app.btl_act_que_tbl[0];

        //トリプルアタックの連撃クリアフラグ初期化
        for (i = 0; i < 4; i++)
        {
            app.renkei_atk_clr_flg[i] = false;
            app.btl_chr_ptn_cancel_cnt[i] = 0;
        }
        // KEY_DIR_SC_UP serves as the entry count for these per-character tables.
        for (i = 0; i < KEY_DIR_SC_UP; i++)
        {
            app.btl_chr_drain_damage[i] = 0;
            app.btl_chr_stat_chg_flg[i] = 0;
            app.btl_req_wait_time[i] = 0;
            app.buki_kouka_chk_flg[i] = false;
        }

        // Damage records, over-kill counts and combo index are kept through combo follow-ups so
        // they accumulate across the chain.
        if (app.bcombo_ply_flg == false)
        {
            for (i = 0; i < KEY_DIR_SC_UP; i++)
            {
                app.dam_keep_tbl[i] = 0;
                app.over_kill_num[i] = 0;
            }
            app.btl_auto_flg_chg_chk_flg = false;
            app.subsuteyu_flg = false;
            app.skill_act_flg = false;
            app.bcombo_num_idx = 0;
            app.stan_chk_dam_idx = -1;
        }
        else
        {
            // In a follow-up, moji_time is preset to KEY_DIR_16 instead of the 0 set at the top,
            // and btlaniTime to the same value.
            app.moji_time = app.btlaniTime = KEY_DIR_16;
        }

        app.emy_attack_flg = false;
        app.btl_damage_point = 0;

        app.battle_efe_idx = -1;
        app.selUse = 0;
        app.damage_wait = 0;

        app.sub_win_idx = 0;

        shared_data.effect_data_num = 0;

        app.reflect_cnt = 0;
        app.reflect_cnt_keep = 0;

        app.double_atk_death_time = -1;

        app.mov_chk_cnt = app.efe_chk_cnt = 0;
        app.dice_set_num = 0;

        app.btlaniTime2 = -1;

        app.btl_shouhi_ep = app.btl_shouhi_hp = 0;


        for (i = 0; i < KEY_DIR_SC_UP; i++)
        {
            // -1 and an empty string mark a steal slot with nothing taken.
            app.steal_item_no[i] = -1;
            app.steal_msg[i] = string.Empty;
        }
        app.kibako_idx = 0;

        app.top_tag_idx = -1;

        app.get_bskill_num = -1;

        app.dam_req_num = 0;
        app.dam_req_idx = -1;

        app.rand_inori_no = 0;

        app.livera_draw_idx = 0;
        app.livera_chr_idx = 0;

        app.steal_msg_idx = app.steal_msg_draw_idx = 0;

        app.keep_use_item_no = 0;
        app.keep_use_item_chr = 0;

        app.tate_fast_tag = 0;

        shared_data.wait_ofs = 0;

        app.ref_dam_pt = 0;
        app.btl_keep_sp = app.btl_keep_bp = 0;

        app.stan_button_draw_time = 0;

        app.fa_tuika_dam_flg = false;

        app.btl_menu_flg = app.atk_auto_flg = false;
        app.kaiwa_flg = false;
        app.inferno_flg = app.d_dnt_chk = false;
        app.esc_win_flg = false;
        app.death_set_flg = false;
        app.non_act_flg = app.mahi_sleep_flg = false;
        app.rand_dam_req_flg = app.dam_limit_flg = app.dam_ref_flg = false;
        app.non_pos_reset_flg = false;
        app.ran_dam_flg = app.tag_set_flg = false;
        app.nakama_kougeki_flg = app.steal_msg_flg = false;

        app.semi_auto_flg = app.trust_skill_flg = false;

        app.she_hit_flg = false;
        app.jyogai_flg = false;
        app.atk_tuigeki_flg = false;
        shared_data.efe_chr_draw_flg = 0;
        app.now_turn_chr = app.btl_act_que_tbl[0];

        app.item_show_mode = 0;

        app.skl_combo_num_flg = false;

        // Menu selection is prepared only for party actors. Bit 0x40000000 of btl_chr_flg2 chooses
        // a plain reset that also clears selBtlBk; otherwise the previous selBtl is passed on.
        if (app.btl_act_que_tbl[0] < app.btl_ply_max)
        {
            if ((app.btl_chr_flg2[app.btl_act_que_tbl[0]] & 0x40000000) == 0)
            {
                sel_ctrl_sub_init(app, 2, app.selBtl, 8, 4, 1);
            }
            else
            {
                sel_ctrl_init(app, 2, 0, 1);
                app.selBtlBk = 0;
            }
        }

        // A negative btl_msg_log_time clears the log, except during combo follow-ups, where the
        // log keeps the chain's messages.
        if (app.btl_msg_log_time < 0)
        {
            if (app.bcombo_ply_flg == false)
            {
                btl_msg_log_clear(app);
            }
        }

        for (i = 0; i < 10; i++)
        {
            shared_data.one_draw_efe_idx[i] = -1;
        }

        app.ply_stat_draw_flg = 1;

        app.dam_ref_cnt = 0;

        app.skill_dam_up_flg = false;
        app.atk_critical_flg = false;
        app.hoshoku_flg = app.half_dam_hit_flg = false;
        app.ncall_idx = 0;
        app.btl_counter_use_idx = -1;
        app.btl_emy_sum_damage = 0;
        app.btl_skill_idx_bak = -1;
        app.btl_acm_mov_wait = 0;

        app.death_voi_wait = 0;

        app.atk_hit_draw_flg = app.atk_hit_draw_flg2 = false;
        app.atk_hit_draw_flg_chk = app.atk_hit_draw_flg_chk2 = false;

        app.drain_cam_set_flg = false;

        app.yell_tag_keep = -1;

        app.dam_draw_num = 0;

        app.btl_efe_cam_roll_flg = false;

        app.tag_chg_flg = false;

        app.atk_rot_req_flg = false;
        app.tag_area_draw_wait = 0;

        app.drop_item_msg_idx = 0;
        app.keep_snd_wait = app.keep_atk_wait = 0;

        app.btl_com_pha = 0;

        app.btl_over_kill_max = app.btl_damage_max = 0;

        app.btl_item_use_cnt = app.sp_skill_use_cnt = 0;

        app.kp_tag_lock_idx = -1;

        app.btl_menu_move_set_time = 0;

        app.voice_req_dat = -1;
        app.voice_req_wait = 0;

        app.tuika_dam_num = 0;

        app.btl_menu_move_set_flg = false;

        // These two start true, unlike the other flags reset here.
        app.non_dam_flg = true;
        app.non_ep_use_flg = true;

        app.drop_item_draw_flg = false;

        app.dcounter_end_flg = app.dcounter_chk_flg = false;
        app.hinshi_hit_flg = false;

        // 消していいオブジェクトを消去
        now_act_ply_obj = now_tag_obj = null;
        // Holders of objects, motion names and positions for the previous action are emptied so
        // they do not carry over.
        del_motion_name = string.Empty;
        now_act_ply_pos = now_tag_pos = Vector3.zero;
        now_ply_motion_name = string.Empty;

        // From the second counted turn on, voices are released and memory reclaimed. The second
        // Collect frees objects whose finalizers ran during WaitForPendingFinalizers.
        if (app.btl_all_trun > 1)
        {
            btl_voi_all_release();

            GC.Collect();
            GC.WaitForPendingFinalizers();
            GC.Collect();
        }

        app.atk_spd_up_flg = false;

        app.efe_req_wait_chk = false;

        app.brave_skill_flg = false;
    }

    int chr_death_get(GameLib app, int chr)
    {
        // Returns 1 unless some party slot with HP above zero maps to character chr through
        // scr_hensu[269 + i]. A character not in the party therefore also counts as dead.
        int i;
        int death = 1;

        // パーティメンバーが生存しているかチェック
        for (i = 0; i < app.btl_ply_max; i++)
        {
            if (app.btl_chr_hp[i] > 0)
            {
                if (app.scr_hensu[269 + i] == chr)
                {
                    death = 0;
                    break;
                }
            }
        }

        return death;
    }

    int dam_draw_req_sub(GameLib app, int idx, int dam, int wait, int dam_flg)
    {
        int draw;
        // The draw flag defaults to KEY_DIR_8 and is replaced by any nonzero dam_flg.
        int flg = KEY_DIR_8;

        if (dam_flg != 0)
        {
            flg = dam_flg;
        }

        // オーバーキル時は配置を変更
        if (app.over_kill_num[idx] != 0 && dam > 0 && idx >= app.btl_ply_max && app.scr_hensu[317] != 197
         && app.btl_emy_no[idx - app.btl_ply_max] != 999
         && app.btl_emy_no[idx - app.btl_ply_max] != 999
         && app.btl_emy_no[idx - app.btl_ply_max] != 999
         && app.btl_emy_no[idx - app.btl_ply_max] != 999)
        {
            // The over-kill layout applies only to positive damage on an enemy slot with a nonzero
            // over_kill_num, when scr_hensu[317] is not 197 and the enemy number is not 999. It
            // issues a zero request at row 10, then the damage at row 14 four frames later.
            dam_draw_req(app, idx, 0, KEY_DIR_7, 10, wait);
            // dam_draw_req receives the damage negated, so 120 damage is requested as -120.
            draw = dam_draw_req(app, idx, dam * -1, flg, 14, wait + 4);
        }
        else
        {
            // A negative amount drops the flag to 0 unless it is KEY_DIR_11.
            if (dam < 0 && flg != KEY_DIR_11)
            {
                flg = 0;
            }
            draw = dam_draw_req(app, idx, dam * -1, flg, 14, wait);
        }

        return draw;
    }

    void all_stat_set(GameLib app, int idx, int mode, int rnd, int wait)
    {
        // set records whether the first status landed. attack_hit_flg is forced back to true at
        // the end because the follow-up calls may change it.
        int set = 0;
        int cnt1 = 5;
        int cnt2 = 5;

        app.attack_hit_flg = false;

        // Each mode tries one status with chance rnd. Only when attack_hit_flg is set afterwards
        // are its follow-up statuses applied at 200, each with counters of 5 and 5. A mode outside
        // 0 to 4 does nothing and leaves attack_hit_flg false.
        if (mode == 0)
        {
            btl_status_set(app, idx, 10, rnd);
            if (app.attack_hit_flg == true)
            {
                set = 1;
                stat_counter_set(app, idx, 2, cnt1, cnt2);
                btl_status_set(app, idx, 9, 200);
                stat_counter_set(app, idx, 1, cnt1, cnt2);
                btl_status_set(app, idx, 12, 200);
                stat_counter_set(app, idx, 6, cnt1, cnt2);
                // Bits 0x00010100 of the status word are cleared. The line comment marks them as
                // action delay.
                app.btl_chr_stat[idx] &= ~0x00010100;	// 行動遅延

                btl_status_set(app, idx, 8, 200);
                stat_counter_set(app, idx, 3, cnt1, cnt2);
                btl_status_set(app, idx, 11, 200);
                stat_counter_set(app, idx, 4, cnt1, cnt2);

                app.btl_chr_flg[idx] |= 0x00040000;
            }
        }
        else if (mode == 1)
        {
            btl_status_set(app, idx, 11, rnd);
            // In mode 1, flag 0x00040000 is set even when the status misses.
            app.btl_chr_flg[idx] |= 0x00040000;
            if (app.attack_hit_flg == true)
            {
                set = 1;
                btl_status_set(app, idx, 12, 200);
                stat_counter_set(app, idx, 6, cnt1, cnt2);
                app.btl_chr_stat[idx] &= ~0x00010100;	// 行動遅延

                btl_status_set(app, idx, 8, 200);
                stat_counter_set(app, idx, 3, cnt1, cnt2);
            }
        }
        else if (mode == 2)
        {
            btl_status_set(app, idx, 10, rnd);
            if (app.attack_hit_flg == true)
            {
                set = 1;
                stat_counter_set(app, idx, 2, cnt1, cnt2);
                btl_status_set(app, idx, 9, 200);
                stat_counter_set(app, idx, 1, cnt1, cnt2);
                btl_status_set(app, idx, 12, 200);
                stat_counter_set(app, idx, 6, cnt1, cnt2);
                btl_status_set(app, idx, 15, 200);
                stat_counter_set(app, idx, 5, cnt1, cnt2);
                btl_status_set(app, idx, 13, 200);
                stat_counter_set(app, idx, 32, cnt1, cnt2);
                app.btl_chr_stat[idx] &= ~0x00010100;	// 行動遅延

                btl_status_set(app, idx, 8, 200);
                stat_counter_set(app, idx, 3, cnt1, cnt2);
                btl_status_set(app, idx, 11, 200);
                stat_counter_set(app, idx, 4, cnt1, cnt2);

                app.btl_chr_flg[idx] |= 0x00040000;
            }
        }
        else if (mode == 3)
        {
            btl_status_set(app, idx, 10, rnd);
            if (app.attack_hit_flg == true)
            {
                set = 1;
                stat_counter_set(app, idx, 2, cnt1, cnt2);
                btl_status_set(app, idx, 9, 200);
                stat_counter_set(app, idx, 1, cnt1, cnt2);
                btl_status_set(app, idx, 12, 200);
                stat_counter_set(app, idx, 6, cnt1, cnt2);
                btl_status_set(app, idx, 15, 200);
                stat_counter_set(app, idx, 5, cnt1, cnt2);
                btl_status_set(app, idx, 11, 200);
                stat_counter_set(app, idx, 4, cnt1, cnt2);
                app.btl_chr_flg[idx] |= 0x00040000;
            }
        }
        else if (mode == 4)
        {
            btl_status_set(app, idx, 13, rnd);
            if (app.attack_hit_flg == true)
            {
                set = 1;
                stat_counter_set(app, idx, 32, cnt1, cnt2);
                btl_status_set(app, idx, 9, 200);
                stat_counter_set(app, idx, 1, cnt1, cnt2);
            }
        }

        if (set == 1)
        {
            app.attack_hit_flg = true;
        }
    }

    void para_all_down_set(GameLib app, int idx, int dat, int rnd, int wait, int mode)
    {
        // rnd acts as a percentage: srnd % 100 gives 0 to 99, so rnd 30 passes on 30 of the 100
        // values and rnd 100 always passes. attack_hit_flg is only set on success and never
        // cleared here.
        if (srnd(app) % 100 < rnd)
        {
            // ana is -50, or -25 for enemy slots while btl_esc_flg is false.
            int ana = -50;

            if (app.btl_esc_flg == false && idx >= app.btl_ply_max)
            {
                ana = -25;
            }

            // dat is negated so a positive amount lowers the stats.
            int set = dat * -1;

            // The four changes are staggered by wait, wait + 6, wait + KEY_DIR_SC_UP and wait +
            // KEY_DIR_4. Mode 1 skips the index 6 change.
            para_chg_dat_set(app, idx, set, wait, 4, 5, 8, KEY_DIR_1, ana, 1);
            para_chg_dat_set(app, idx, set, wait + 6, 5, 5, 8, KEY_DIR_2, ana, 1);
            para_chg_dat_set(app, idx, set, wait + KEY_DIR_SC_UP, 7, 5, 8, KEY_DIR_4, ana, 1);
            if (mode != 1)
            {
                para_chg_dat_set(app, idx, set, wait + KEY_DIR_4, 6, 5, 8, KEY_DIR_3, ana, 1);
            }
            app.attack_hit_flg = true;
        }
    }

    void para_all_up_set(GameLib app, int idx, int dat, int wait)
    {
        // Raises stat indexes 0 to 3 by dat with no chance roll, using the same wait stagger as
        // para_all_down_set.
        para_chg_dat_set(app, idx, dat, wait, 0, 5, 8, 11, KEY_DIR_ANA_ALL, 1);
        para_chg_dat_set(app, idx, dat, wait + 6, 1, 5, 8, KEY_DIR_SC_UP, KEY_DIR_ANA_ALL, 1);
        para_chg_dat_set(app, idx, dat, wait + KEY_DIR_SC_UP, 2, 5, 8, KEY_DIR_SC_DN, KEY_DIR_ANA_ALL, 1);
        para_chg_dat_set(app, idx, dat, wait + KEY_DIR_4, 3, 5, 8, 14, KEY_DIR_ANA_ALL, 1);
    }

    int fly_down_chk(GameLib app, int idx)
    {
        // Returns 1 for every index.
        int set = 1;

        return set;
    }

    int ace_shade_chk(GameLib app, int idx)
    {
        // Returns 1 only for commands 2 and 9. Command 2 needs a bit of 0x01084000 in btl_chr_flg
        // or equipment 282; command 9 needs equipment 281 or bit 0x00200000. Any other btl_com_dat
        // gives 0.
        int set = 0;

        if (app.btl_com_dat == 2)
        {
            if ((app.btl_chr_flg[idx] & 0x01084000) != 0)
            {
                set = 1;
            }
            if (chr_soubi_chk(app, idx, 282) != 0)
            {
                set = 1;
            }
        }
        else if (app.btl_com_dat == 9)
        {
            if (chr_soubi_chk(app, idx, 281) != 0 || (app.btl_chr_flg[idx] & 0x00200000) != 0)
            {
                set = 1;
            }
        }

        return set;
    }

    void bad_stat_del(GameLib app, int idx)
    {
        // Only negative stat modifiers are raised to 0; positive boosts are kept.
        if (app.btl_chr_add_agl[idx] < 0)
        {
            app.btl_chr_add_agl[idx] = 0;
        }
        if (app.btl_chr_add_str[idx] < 0)
        {
            app.btl_chr_add_str[idx] = 0;
        }
        if (app.btl_chr_add_def[idx] < 0)
        {
            app.btl_chr_add_def[idx] = 0;
        }
        if (app.btl_chr_add_mnd[idx] < 0)
        {
            app.btl_chr_add_mnd[idx] = 0;
        }

        // Four status flag groups are then passed to btl_stat_flg_set with mode 1.
        btl_stat_flg_set(app, idx, KEY_DIR_2, 1);
        btl_stat_flg_set(app, idx, KEY_DIR_18, 1);
        btl_stat_flg_set(app, idx, USER_KEY_BUTTON_MAX, 1);
        btl_stat_flg_set(app, idx, 128, 1);
    }

    void q_select(GameLib app)
    {
        // Runs once per frame for a three-row prompt with selAsk from 0 to 2. Row 0 needs 100
        // points from kakin_hensu slot 0 plus the pending btl_shouhi_agp_num. selset is 1 to
        // confirm this frame and 2 to move the highlight only.
        int i;
        int selset = 0;

        // *********************** エフェクトが表示中ならOPキーで消去
        if (app.efe_draw_flg == 0)	// 確認時の選択
        {
            // With none of 0x4C9 held, a trigger in 0x1C000 picks a row directly. Picking the
            // already highlighted row confirms. Otherwise touch_mode 0 only moves the highlight,
            // while touch mode confirms at once.
            if ((app.joyCnt & 0x4C9L) == 0
             && (app.joyTrg & 0x1C000L) != 0)
            {
                int keep = app.selAsk;
                app.selAsk = get_sc_key_idx(app.joyTrg & 0x1C000L);

                if (keep == app.selAsk)
                {
                    selset = 1;
                }
                else if (touch_mode == 0)
                {
                    snd_req_sub(app, KEY_DIR_7, 1);
                    selset = 2;
                }
                else
                {
                    selset = 1;
                }
            }

            if (selset != 2)
            {
                if ((app.joyTrg & _KEY_DIR_SELECT) != 0 || selset != 0)
                {
                    // Rows 1 and 2 can always be confirmed. Row 0 needs stored points plus pending
                    // change of at least 100: 250 stored with -100 pending gives 150, which still
                    // allows another revive.
                    if (app.selAsk != 0 || sint_get(app, app.kakin_hensu, 0) + app.btl_shouhi_agp_num >= 100)
                    {
                        snd_req_sub(app, KEY_DIR_8, 1);
                        if (app.selAsk != 0)
                        {
                            // Rows 1 and 2 start effect 14. Their result is handled once bit 128
                            // of efe_draw_flg is set. Row 0 instead sets q_active2, which hides
                            // the menu below, and clears trigger bits 0xC400.
                            efe_set(app, 14, 5, 0, 0, 0);
                        }
                        else
                        {
                            app.q_active2 = 1;
                            app.joyTrg &= ~0xC400L;
                        }
                    }
                }
                else if ((app.joyCnt & 1L) != 0)
                {
                    // Bit 1 moves up and bit 8 moves down, wrapping 0 to 2 and 2 to 0.
                    snd_req_sub(app, KEY_DIR_7, 1);
                    app.selAsk--;
                    if (app.selAsk < 0)
                    {
                        app.selAsk = 2;
                    }
                }
                else if ((app.joyCnt & 8L) != 0)
                {
                    snd_req_sub(app, KEY_DIR_7, 1);
                    app.selAsk++;
                    if (app.selAsk > 2)
                    {
                        app.selAsk = 0;
                    }
                }
            }
        }
        else if ((app.efe_draw_flg & 128) != 0)
        {
            // Row 1 retries. Any pending point change is first added to kakin_hensu, saved and
            // zeroed, so it is applied once before btl_retry restores the snapshot.
            if (app.selAsk == 1)
            {
                btl_end_fbx_mov_reset(app);
                if (app.btl_shouhi_agp_num != 0)
                {
                    sint_add(app, app.kakin_hensu, 0, app.btl_shouhi_agp_num);
                    data_idx_save_short(app, app.kakin_hensu, 6, 0, app.kakin_hensu.Length);
                    kakin_point_update(app);
                    app.btl_shouhi_agp_num = 0;
                }
                btl_retry(app);
            }
            else if (app.selAsk == 0)
            {
                // Row 0 revives. It sets the phase, marks every party slot with bit 0x80 of
                // btl_chr_flg3, clears the wipe-out flag and auto mode, and restarts keep_bgm_no.
                // The 100-point cost is only added to the pending btl_shouhi_agp_num, to be
                // written when a later retry or exit commits it.
                if (sint_get(app, app.kakin_hensu, 0) + app.btl_shouhi_agp_num >= 100)
                {
                    app.gamPha = KEY_DIR_20;
                    app.btl_pha = 5;

                    btl_end_fbx_mov_reset(app);

                    for (i = 0; i < app.btl_ply_max; i++)
                    {
                        app.btl_chr_flg3[i] |= 0x00000080;
                    }
                    app.zenmetu_flg = false;
                    app.battle_flg = true;
                    app.battle_end_flg = false;
                    app.scr_flg[KEY_DIR_24] = 0;

                    if (japan)
                    {
                        btl_msg_log_set(app, "全回復で復活！！", string.Empty, KEY_DIR_16);
                    }
                    else
                    {
                        btl_msg_log_set(app, "Revived with full HP!", string.Empty, KEY_DIR_16);
                    }
                    app.btl_auto_flg = app.btl_auto_flg_keep = false;
                    app.btl_shouhi_agp_num += -100;
                    bgm_stop(app);
                    bgm_req(app, app.keep_bgm_no);

                    analytics_send_idx_label_num(app, 62, 1, app.scr_hensu[317]);
                }
            }
            else
            {
                // Row 2 leaves through phase 5 with fade_cnt 5. It reloads the menu images if
                // map_op_del_flg is set, then commits pending points like the retry path.
                app.gamPha = 5;
                app.fade_cnt = 5;
                if (app.map_op_del_flg == true)
                {
                    image_ptn_set_name_png(app, "set1", KEY_DIR_25, null, -1, 25, KEY_ALL_WORK_IDX);
                    menu_bup_img_reset(app);
                    app_image_load();
                    app.map_op_del_flg = false;
                }
                if (app.btl_shouhi_agp_num != 0)
                {
                    sint_add(app, app.kakin_hensu, 0, app.btl_shouhi_agp_num);
                    data_idx_save_short(app, app.kakin_hensu, 6, 0, app.kakin_hensu.Length);
                    kakin_point_update(app);
                    app.btl_shouhi_agp_num = 0;
                }
            }

            // Only retry and exit drop combo counts, battle rewards and enemy effect objects. A
            // revive keeps them for the continuing battle.
            if (app.selAsk != 0)
            {
                app.skl_combo_draw_num_sub = app.skl_combo_draw_num = app.skl_combo_num = 0;

                // スキルコンボリセット、予定情報をすべて削除しておく。
                app.btl_get_exp_bonus = app.btl_get_gold_bonus = app.btl_get_skill_point_bonus = 0;
                app.btl_get_exp = 0;
                app.btl_get_gold = 0;
                app.get_item_cnt = 0;

                for (i = 0; i < app.btl_chr_max; i++)
                {
                    if (i >= app.btl_ply_max)
                    {
                        if (app.btl_efe_obj_id_emy[i - app.btl_ply_max] != null)
                        {
                            UnityEngine.Object.Destroy(app.btl_efe_obj_id_emy[i - app.btl_ply_max]);
                            app.btl_efe_obj_id_emy[i - app.btl_ply_max] = null;
                            GSYS.res_unload_req_flg = 1;
                        }
                    }
                }

                efe_all_reset(0, 0);
            }
            // Zeroing efe_draw_flg returns the next frame to the input phase.
            app.efe_draw_flg = 0;
        }

        // The rows are drawn while q_active2 is 0, each 62 pixels apart, so windows start at y
        // 243, 305 and 367.
        if (app.q_active2 == 0)
        {
            setFont(0, KEY_DIR_12);

            for (i = 0; i < 3; i++)
            {
                int s = 0;
                int w = 8;
                int dram = 1;

                __setColor(app, 0xffffff);
                // The highlighted row is yellow with frame style 4, window bit 16384 and text bit
                // 4.
                if (i == app.selAsk)
                {
                    s = 4;
                    w |= 16384;		// オプションなし
                    __setColor(app, 0xffff00);
                    setHutiColor(app, 0);
                    dram |= 4;
                }
                // Row 0 is greyed when points are short, and its highlight text bit 4 is removed
                // (-5 is ~4).
                if (i == 0)
                {
                    if (sint_get(app, app.kakin_hensu, 0) + app.btl_shouhi_agp_num < 100)
                    {
                        if (i == app.selAsk)
                        {
                            dram &= -5;
                        }
                        __setColor(app, 0x808080);
                    }
                }

                // sys_key_req_hosei_flg is 0 only for this row's draw and key registration, and is
                // restored to 1 right after.
                app.sys_key_req_hosei_flg = 0;

                window_draw(app, 82, 250 + i * 62 - 7, 800, 45, w, s, 100);
                sys_key_req(14 + i, 80, 250 + i * 62 - 9, 800, 49, 1, 2);

                app.sys_key_req_hosei_flg = 1;

                if (japan)
                {
                    drawString_sub(app, retry_str[i], 480, 252 + i * 62, dram);
                }
                else
                {
                    setFont(0, KEY_DIR_8);
                    drawString_sub(app, e_retry_str[i], 480, 253 + i * 62, dram);
                }
            }
            setFont(0, KEY_DIR_10);
        }
    }

    void btl_retry_data_init(GameLib app)
    {
        // Snapshots the first 2000 script flags, the first 4000 script variables and the battle
        // field. btl_retry restores them, so this must run before any retry.
        int i;

        for (i = 0; i < 2000; i++)
        {
            app.mem_flg_btl[i] = app.scr_flg[i];
        }
        for (i = 0; i < 4000; i++)
        {
            app.mem_hensu_btl[i] = app.scr_hensu[i];
        }
        app.mem_scr_btl_field = app.scr_btl_field;

        app.btl_retry_flg = 0;
    }

    void btl_retry(GameLib app)
    {
        // Restores the snapshot taken by btl_retry_data_init, switches gamPha to KEY_DIR_MOVE,
        // stops music and sets btl_retry_flg. It then deletes object records 8 to 13 and texture
        // records 108 to 113.
        int i;

        for (i = 0; i < 2000; i++)
        {
            app.scr_flg[i] = app.mem_flg_btl[i];
        }
        for (i = 0; i < 4000; i++)
        {
            app.scr_hensu[i] = app.mem_hensu_btl[i];
        }
        app.gamPha = KEY_DIR_MOVE;
        app.scr_btl_field = app.mem_scr_btl_field;

        bgm_stop(app);

        app.btl_retry_flg = 1;
        for (i = 0; i < 6; i++)
        {
            deleteGameObjectRec(8 + i);
            if (app.shadow_use_flg == false)
            {
                // Records KEY_DIR_30 + i are deleted only while shadow_use_flg is false.
                deleteGameObjectRec(KEY_DIR_30 + i);
            }
            deleteTexRec(108 + i);
        }
    }

    int tag_sel_chk(GameLib app, int tag)
    {
        // Linear search of all 900 entries; returns 1 on the first match, else 0.
        int i;
        int set = 0;

        for (i = 0; i < 900; i++)
        {
            if (app.btl_tag_set_tbl[i] == tag)
            {
                set = 1;
                break;
            }
        }

        return set;
    }

    int party_lvup_ani_end_chk(GameLib app, int time)
    {
        // With time -1, returns 1 while any party slot has a positive animation or count in any of
        // the three lvup rows. Otherwise it returns 1 when some slot's lvup_ani[0] value equals
        // time.
        int i;
        int set = 0;

        for (i = 0; i < app.btl_ply_max; i++)
        {
            if (time == -1)
            {
                if (app.lvup_ani[0][i] > 0
                 || app.lvup_cnt[0][i] > 0
                 || app.lvup_ani[1][i] > 0
                 || app.lvup_cnt[1][i] > 0
                 || app.lvup_ani[2][i] > 0
                 || app.lvup_cnt[2][i] > 0)
                {
                    set = 1;
                    break;
                }
            }
            else
            {
                if (app.lvup_ani[0][i] == time)
                {
                    set = 1;
                    break;
                }
            }
        }

        return set;
    }

    int party_skill_get_chk(GameLib app, int mode)
    {
        // Mode 0 returns 1 if any party slot has a nonzero now_get_skill_max. Other modes count
        // slots whose get_skill_tbl_idx has reached that value, so two of four finished gives 2.
        int i;
        int cnt = 0;

        if (mode == 0)
        {
            for (i = 0; i < app.btl_ply_max; i++)
            {
                if (now_get_skill_max(app, i) != 0)
                {
                    cnt = 1;
                    break;
                }
            }
        }
        else
        {
            for (i = 0; i < app.btl_ply_max; i++)
            {
                if (app.get_skill_tbl_idx[i] >= now_get_skill_max(app, i))
                {
                    cnt++;
                }
            }
        }

        return cnt;
    }

    void mov_rol_req_reset(GameLib app)
    {
        // For each of KEY_DIR_16 characters, integer move and rotate requests are set to -1.
        // Vector targets become zero, and rotations become Quaternion.identity, since a default
        // quaternion is all zeros and not a valid rotation.
        int i, j;

        // スクリプト移動リセット値設定
        for (i = 0; i < KEY_DIR_16; i++)
        {
            for (j = 0; j < 6; j++)
            {
                app.btl_chr_trans_req[i, j] = -1;
            }

            for (j = 0; j < 2; j++)
            {
                app.btl_chr_trans_reqf[i, j] = Vector3.zero;
            }
        }
        for (i = 0; i < KEY_DIR_16; i++)
        {
            for (j = 0; j < 4; j++)
            {
                app.btl_chr_rotate_req[i, j] = -1;
            }

            for (j = 0; j < 2; j++)
            {
                app.btl_chr_rotate_reqf[i, j] = Quaternion.identity;
            }
        }
    }

    void act_tbl_copy(GameLib app)
    {
        // Column 0 takes the live queue and column 1, the per-slot change count used by
        // keep_act_tbl_chk, is zeroed.
        int i;

        for (i = 0; i < KEY_DIR_SC_UP; i++)
        {
            app.keep_act_que_tbl[i, 0] = app.btl_act_que_tbl[i];
            app.keep_act_que_tbl[i, 1] = 0;
        }
    }

    int keep_act_tbl_chk(GameLib app, int mode)
    {
        // In auto mode, the kept table is synced and 0 returned. Otherwise the result is 1 if any
        // slot differs from the live queue.
        int i;
        int chg = 0;

        if (app.btl_auto_flg == true)
        {
            act_tbl_copy(app);
            return 0;
        }

        for (i = 0; i < KEY_DIR_SC_UP; i++)
        {
            if (app.keep_act_que_tbl[i, 0] != app.btl_act_que_tbl[i])
            {
                chg = 1;
                // In mode 1, a differing slot is adopted after six such calls. The kept table
                // therefore lags a change by six calls, and that sixth call still returns 1.
                if (mode == 1)
                {
                    app.keep_act_que_tbl[i, 1]++;
                    if (app.keep_act_que_tbl[i, 1] >= 6)
                    {
                        app.keep_act_que_tbl[i, 0] = app.btl_act_que_tbl[i];
                        app.keep_act_que_tbl[i, 1] = 0;
                    }
                }
            }
        }

        return chg;
    }

    int keep_act_tbl_idx_get(GameLib app, int dat)
    {
        // Returns the first slot of the kept table holding dat, or KEY_DIR_SC_UP when none does.
        int i = 0;

        for (i = 0; i < KEY_DIR_SC_UP; i++)
        {
            if (app.keep_act_que_tbl[i, 0] == dat)
            {
                break;
            }
        }

        return i;
    }

    int lv_up_cap_chk(GameLib app, int chr, int lv, int mode)
    {
        // Mode 0 caps at level 99. Other modes read the cap from scr_hensu[848 + chr + (mode - 1)
        // * 8], so chr 2 in mode 2 reads 858. It returns 1 when lv has reached the cap.
        int cap = 0;

        if (mode != 0)
        {
            if (app.scr_hensu[848 + chr + (mode - 1) * 8] <= lv)
            {
                cap = 1;
            }
        }
        else
        {
            if (lv >= 99)
            {
                cap = 1;
            }
        }

        return cap;
    }

    void bskill_master_chk(GameLib app, int idx, int mode)
    {
        // Mode 2 takes idx as a character number; other modes map the party slot through
        // scr_hensu[269 + idx].
        int i, j, k;
        int chr;

        if (mode == 2)
        {
            chr = idx;
        }
        else
        {
            chr = app.scr_hensu[269 + idx];
        }

        int type = get_wep_type(app, chr, 0);

        // Each weapon type owns up to 11 skill entries from KEY_DIR_16 + type * 11, with the end
        // clamped at 74. Type 2 scans KEY_DIR_16 + 22 up to KEY_DIR_16 + 33 unless that passes 74.
        k = KEY_DIR_16 + (type + 1) * 11;
        if (k > 74) k = 74;
        for (i = KEY_DIR_16 + type * 11; i < k; i++)
        {
            // The character's value at scr_hensu[738 + chr] plus one must reach column 6 of the
            // skill entry.
            if (app.scr_hensu[738 + chr] + 1 >= skill_data_tbl[i][6]) // 条件レベル
            {
                // Skill i is stored as bit i + 1 of a KEY_DIR_1-wide field at 602 + chr *
                // KEY_DIR_1. Only skills whose bit is still clear are set and reported.
                if (sint_bit_get(app, app.scr_hensu, 602 + chr * KEY_DIR_1, KEY_DIR_1, i + 1) == 0)
                {
                    sint_bit_set(app, app.scr_hensu, 602 + chr * KEY_DIR_1, KEY_DIR_1, i + 1, 1);
                    // Only mode 0 appends the new skill to btl_get_skill[idx], at the position
                    // now_get_skill_max gives, when that is below KEY_DIR_16. Other modes only set
                    // the bit.
                    if (mode == 0)
                    {
                        j = now_get_skill_max(app, idx);
                        if (j < KEY_DIR_16)
                        {
                            app.btl_get_skill[idx][j] = (short)(i + 1);
                        }
                    }
                }
            }
        }
    }
}
