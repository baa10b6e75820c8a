/*
 * Battle action wrap-up and item-drop logic for a partial class. btl_act_end applies each queued
 * entry in req_dam_tbl to HP, SP or brave points, handles death and picks a follow-up target, then
 * resets per-action flags. skl_stan_chk_sub runs during an action. It checks only entries it has
 * not yet checked, using stan_chk_dam_idx, and skl_stan_chk rolls the stun chance, which also sets
 * bcombo_num_max for a combo. get_kibako_item_set rolls the contents of a chest or rock enemy once
 * per enemy slot, and get_takara_set later reads those contents to mark the target or award and
 * log the item. btl_statu_reset clears status bits together with their counters and stat bonuses.
 */
using System;
using UnityEngine;
using UnityEngine.SceneManagement;

public partial class gameSystem
{
    /// <summary>
    /// Queued entries use [0] as the battle index (players below btl_ply_max, enemies above), [2]
    /// as the effect type and req_dam_tbl_num[i] as a signed amount, where a negative amount is
    /// damage. All 900 slots are scanned, not only those below dam_req_idx_max. Any value of mode
    /// other than 1 also runs the end-of-action cleanup.
    /// </summary>
    private void btl_act_end(GameLib app, int mode)
    {
        int i, chr_st, mst_st, w_hp;
        int tag_keska = -1;
        sbyte tag_kesk_disp = 0;
        sbyte tag_kesk_disp_z = 0;
        // Phase 5 is set first, and the cleanup further down runs only if it is still 5 after the
        // calls made while applying entries.
        app.btl_pha = 5;
        // During an unfinished combo the queue is left alone, so the entries stay queued and are
        // applied once the combo ends.
        if (app.bcombo_num_idx >= app.bcombo_num_max || app.bcombo_ply_flg == false)
        {
            for (i = 0; i < 900; i++)
            {
                if (app.req_dam_tbl[i][0] != -1)          // ダメージ指定？
                {
                    // The main path only runs for a living target without flag 0x20000, and never
                    // for types KEY_DIR_6 or KEY_DIR_14. Any other entry whose target fails this
                    // test is cleared without effect, through the else branch.
                    if (app.btl_chr_hp[app.req_dam_tbl[i][0]] > 0 && (app.btl_chr_flg[app.req_dam_tbl[i][0]] & 0x0020000) == 0 &&
                        app.req_dam_tbl[i][2] != KEY_DIR_6 && app.req_dam_tbl[i][2] != KEY_DIR_14)          
                    {
                        // Type 1 changes SP, type KEY_DIR_13 changes brave points, and every other
                        // type changes HP.
                        if (app.req_dam_tbl[i][2] != 1 && app.req_dam_tbl[i][2] != KEY_DIR_13)                                  
                        {
                            // The HP is clamped into the range 0 to max. For example, with max
                            // 500, HP 480 and amount +50, the sum is 530 and is cut to 500.
                            app.btl_chr_hp[app.req_dam_tbl[i][0]] += app.req_dam_tbl_num[i];
                            if (app.btl_chr_hp[app.req_dam_tbl[i][0]] > app.btl_chr_hp_max[app.req_dam_tbl[i][0]])
                            {
                                app.btl_chr_hp[app.req_dam_tbl[i][0]] = app.btl_chr_hp_max[app.req_dam_tbl[i][0]];
                            }
                            if (app.btl_chr_hp[app.req_dam_tbl[i][0]] < 0)
                            {
                                app.btl_chr_hp[app.req_dam_tbl[i][0]] = 0;
                            }
                            if (app.req_dam_tbl[i][0] >= app.btl_ply_max)
                            {
                                // When scr_hensu[317] is 197 or the enemy number is 999, the
                                // enemy's HP is set straight back to max, so it takes the hit but
                                // loses nothing.
                                if (app.scr_hensu[317] == 197 || app.btl_emy_no[app.req_dam_tbl[i][0] - app.btl_ply_max] == 999 ||
                                    app.btl_emy_no[app.req_dam_tbl[i][0] - app.btl_ply_max] == 999 || app.btl_emy_no[app.req_dam_tbl[i][0] - app.btl_ply_max] == 999 ||
                                    app.btl_emy_no[app.req_dam_tbl[i][0] - app.btl_ply_max] == 999)
                                {
                                    app.btl_chr_hp[app.req_dam_tbl[i][0]] = app.btl_chr_hp_max[app.req_dam_tbl[i][0]];
                                }
                            }
                            if (app.req_dam_tbl_num[i] < 0)                   // ダメージが発生していたら
                            {
                                // 状態異常,無敵などを解除 プレイヤーでは朦朧、熱撃、愛はいらない
                                if ((app.other_flg & 64) == 0)
                                {
                                    // Bits 0x0800 and 0x8000 are cleared separately. Each is
                                    // skipped when the target carries flag 0x0040000 or 0x0010000
                                    // respectively.
                                    if ((app.btl_chr_stat[app.req_dam_tbl[i][0]] & 0x8800) != 0)        // 熱撃、眠り
                                    {
                                        if ((app.btl_chr_flg[app.req_dam_tbl[i][0]] & 0x0040000) == 0)				// 熱撃は除く
                                        {
                                            btl_statu_reset(app, app.req_dam_tbl[i][0], 2048);
                                        }
                                        if ((app.btl_chr_flg[app.req_dam_tbl[i][0]] & 0x0010000) == 0)				// 愛は除く
                                        {
                                            btl_statu_reset(app, app.req_dam_tbl[i][0], 32768);
                                        }
                                    }
                                    // A damaged character who is moving (vector non-zero) without
                                    // flag 32768 has the move cancelled. The model is then
                                    // rescaled, using slot scr_hensu[269+idx] for a player or 8
                                    // plus the enemy index for an enemy.
                                    if ((app.btl_chr_flg[app.req_dam_tbl[i][0]] & 32768) == 0 && (app.btl_chr_hp_write[app.req_dam_tbl[i][0]] > 0 && (app.btl_chr_vector[app.req_dam_tbl[i][0]] != 0)))      // かばう座標移動フラグOFFで現在移動中なら
                                    {
                                        app.btl_chr_vector[app.req_dam_tbl[i][0]] = 0;					// 被ダメージならチェンジ解除
                                        if (app.req_dam_tbl[i][0] < app.btl_ply_max)
                                        {
                                            M_postScale(0 + app.scr_hensu[269 + app.req_dam_tbl[i][0]], app.btl_chr_scale[app.req_dam_tbl[i][0], 0], app.btl_chr_scale[app.req_dam_tbl[i][0], 1], app.btl_chr_scale[app.req_dam_tbl[i][0], 2]);
                                        }
                                        else
                                        {
                                            M_postScale(8 + app.req_dam_tbl[i][0] - app.btl_ply_max, app.btl_chr_scale[app.req_dam_tbl[i][0], 0], app.btl_chr_scale[app.req_dam_tbl[i][0], 1], app.btl_chr_scale[app.req_dam_tbl[i][0], 2]);
                                        }
                                    }
                                }
                                if (app.req_dam_tbl[i][0] >= app.btl_ply_max)        // 敵相手の場合
                                {
                                    // Any item the enemy had readied is discarded, so the hit
                                    // interrupts it.
                                    app.emy_req_use_item[app.req_dam_tbl[i][0] - app.btl_ply_max] = -1;   // 敵が発動準備していたアイテムを戻す
                                }
                                // For type 8 the following step is skipped, so that kind of hit
                                // keeps the target's charge state and its link to a brave partner.
                                if (app.req_dam_tbl[i][2] != 8)         // 自ダメージではない場合
                                {
                                    // While the SYS_KEY_BUTTON_OFF state is active, a hit ends it.
                                    // For a player, the effect object tied to it is destroyed, and
                                    // the resource unloader is asked to run.
                                    if ((app.btl_chr_flg2[app.req_dam_tbl[i][0]] & SYS_KEY_BUTTON_OFF) != 0)
                                    {
                                        app.btl_chr_flg2[app.req_dam_tbl[i][0]] &= ~SYS_KEY_BUTTON_OFF;
                                        app.btl_chr_flg[app.req_dam_tbl[i][0]] &= ~4;
                                        if (app.req_dam_tbl[i][0] < app.btl_ply_max)
                                        {
                                            if (app.btl_efe_obj_id[app.scr_hensu[269 + app.req_dam_tbl[i][0]]] != null)
                                            {
                                                UnityEngine.Object.Destroy(app.btl_efe_obj_id[app.scr_hensu[269 + app.req_dam_tbl[i][0]]]);
                                                app.btl_efe_obj_id[app.scr_hensu[269 + app.req_dam_tbl[i][0]]] = null;
                                                GSYS.res_unload_req_flg = 1;
                                            }
                                        }
                                        // The KEY_DIR_18 link is undone on both sides. The partner
                                        // found through brave_target_idx loses bit 16, and the
                                        // link is reset to -1.
                                        if ((app.btl_chr_flg2[app.req_dam_tbl[i][0]] & KEY_DIR_18) != 0)
                                        {
                                            app.btl_chr_flg2[app.req_dam_tbl[i][0]] &= ~KEY_DIR_18;
                                            app.btl_chr_flg2[app.brave_target_idx[app.req_dam_tbl[i][0]]] &= ~16;
                                            app.brave_target_idx[app.req_dam_tbl[i][0]] = -1;
                                        }
                                    }
                                    // For enemies whose monster data has the SYS_KEY_BUTTON_ON bit
                                    // in column KEY_DIR_7, the break check runs only while
                                    // kibako_open_chr_flg is still false for that enemy.
                                    if (app.req_dam_tbl[i][0] >= app.btl_ply_max && (app.monster_dat_tbl[app.req_dam_tbl[i][0] - app.btl_ply_max][KEY_DIR_7] & SYS_KEY_BUTTON_ON) != 0)
                                    {
                                        if (app.kibako_open_chr_flg[app.req_dam_tbl[i][0] - app.btl_ply_max] == false)
                                        {
                                            hako_break_chk(app, app.req_dam_tbl[i][0]);
                                        }
                                    }
                                }
                                if (app.req_dam_tbl[i][0] < app.btl_ply_max)
                                {
                                    // Any damage to a player clears non_dam_flg for the rest of
                                    // the battle state.
                                    app.non_dam_flg = false;
                                }
                            }
                            // The display copy is updated only after clamping, so it always shows
                            // the stored HP.
                            app.btl_chr_hp_write[app.req_dam_tbl[i][0]] = app.btl_chr_hp[app.req_dam_tbl[i][0]];
                        }
                        else if (app.req_dam_tbl[i][2] != KEY_DIR_13)     // HP回復ではない場合の増減
                        {
                            // SP uses the same 0-to-max clamp as HP.
                            app.btl_chr_sp[app.req_dam_tbl[i][0]] += app.req_dam_tbl_num[i];
                            if (app.btl_chr_sp[app.req_dam_tbl[i][0]] > app.btl_chr_sp_max[app.req_dam_tbl[i][0]])
                            {
                                app.btl_chr_sp[app.req_dam_tbl[i][0]] = app.btl_chr_sp_max[app.req_dam_tbl[i][0]];
                            }
                            if (app.btl_chr_sp[app.req_dam_tbl[i][0]] < 0)
                            {
                                app.btl_chr_sp[app.req_dam_tbl[i][0]] = 0;
                            }
                            app.btl_chr_sp_write[app.req_dam_tbl[i][0]] = app.btl_chr_sp[app.req_dam_tbl[i][0]];
                        }
                        else
                        {
                            // 味方ならブレイブスキルポイント増加
                            if (app.req_dam_tbl[i][0] < app.btl_ply_max)
                            {
                                // The gauge is added by character id (scr_hensu[269+idx]), and the
                                // displayed value is read back from scr_hensu[800+id]. Enemies get
                                // no brave points from this type.
                                chr_bskill_gauge_add(app, app.scr_hensu[269 + app.req_dam_tbl[i][0]], app.req_dam_tbl_num[i]);
                                app.btl_chr_bp_write[app.req_dam_tbl[i][0]] = app.scr_hensu[800 + app.scr_hensu[269 + app.req_dam_tbl[i][0]]];
                            }
                        }
                        // A type-8 hit, or a target for which non_death_chk returns non-zero, is
                        // left at 1 HP instead of dying. Otherwise btl_death_set runs.
                        if (app.btl_chr_hp[app.req_dam_tbl[i][0]] <= 0)
                        {
                            if (app.req_dam_tbl[i][2] == 8)
                            {
                                app.btl_chr_hp[app.req_dam_tbl[i][0]] = 1;
                                app.btl_chr_hp_write[app.req_dam_tbl[i][0]] = 1;
                            }
                            else if (non_death_chk(app, app.req_dam_tbl[i][0]) != 0)
                            {
                                app.btl_chr_hp[app.req_dam_tbl[i][0]] = 1;
                                app.btl_chr_hp_write[app.req_dam_tbl[i][0]] = 1;
                            }
                            else
                            {
                                btl_death_set(app, app.req_dam_tbl[i][0], 0);
                                if (app.req_dam_tbl[i][0] >= app.btl_ply_max)       // 攻撃対象が相手ならば
                                {
                                    tag_kesk_disp_z = 1;
                                }
                            }
                        }
                        if (app.req_dam_tbl[i][0] < app.btl_ply_max)
                        {
                            // Player HP and SP are copied into the scr_hensu slots of the
                            // character id.
                            sint_set2(app, app.scr_hensu, 394 + app.scr_hensu[269 + app.req_dam_tbl[i][0]], 1115 + app.scr_hensu[269 + app.req_dam_tbl[i][0]], app.btl_chr_hp[app.req_dam_tbl[i][0]]);
                            app.scr_hensu[KEY_DIR_SC_UP + 398 + app.scr_hensu[269 + app.req_dam_tbl[i][0]]] = (short)app.btl_chr_sp[app.req_dam_tbl[i][0]];
                        }
                    }
                    else
                    {
                        // SP drain is clamped at 0 only, and it is applied whatever the target's
                        // HP is.
                        if (app.req_dam_tbl[i][2] == KEY_DIR_6)
                        {
                            // SPドレイン指定の場合
                            app.btl_chr_sp[app.req_dam_tbl[i][0]] += app.req_dam_tbl_num[i];
                            if (app.btl_chr_sp[app.req_dam_tbl[i][0]] < 0)
                            {
                                app.btl_chr_sp[app.req_dam_tbl[i][0]] = 0;
                            }
                            if (app.req_dam_tbl[i][0] < app.btl_ply_max)
                            {
                                app.scr_hensu[KEY_DIR_SC_UP + 398 + app.scr_hensu[269 + app.req_dam_tbl[i][0]]] = (short)app.btl_chr_sp[app.req_dam_tbl[i][0]];
                            }
                        }
                        else if (app.req_dam_tbl[i][2] == KEY_DIR_14)
                        {
                            // ボスへBP吸収
                            if (app.req_dam_tbl[i][0] < app.btl_ply_max)
                            {
                                chr_bskill_gauge_add(app, app.scr_hensu[269 + app.req_dam_tbl[i][0]], app.req_dam_tbl_num[i]);
                            }
                        }
                    }
                    // Type 2 and type 6 entries may choose the target for a follow-up. This
                    // applies only while btl_com_dat is 1, and only if attacker and target are on
                    // opposite sides or a follow-up is already pending. tag_kesk_disp records how
                    // the current choice was made: 0 means none yet, 1 means the first hit or a
                    // dead or flagged target, and 2 means a status-based pick.
                    if (app.req_dam_tbl[i][2] == 2 || app.req_dam_tbl[i][2] == 6)          // 殺傷ダメージは追撃対象
                    {
                        if (app.btl_com_dat == 1)
                        {
                            if ((app.btl_act_que_tbl[0] < app.btl_ply_max && app.req_dam_tbl[i][0] >= app.btl_ply_max) ||
                                (app.btl_act_que_tbl[0] >= app.btl_ply_max && app.req_dam_tbl[i][0] < app.btl_ply_max) ||
                                app.atk_tuigeki_flg)
                            {
                                // With range-widening equipment there are three cases, and they
                                // are tested in order.
                                if (atk_hani_chg_soubi_chk(app, app.btl_act_que_tbl[0], -1) != 0)         // 範囲化装備ならば
                                {
                                    // In the first case, a follow-up left pending from an earlier
                                    // pass takes priority. Its saved index is used and the pending
                                    // state is cleared.
                                    if (tag_kesk_disp == 0 && app.atk_tuigeki_flg != false)
                                    {
                                        tag_keska = app.keep_tuigeki_idx;
                                        app.other_flg &= ~32;
                                        tag_kesk_disp = 1;
                                        app.atk_tuigeki_flg = false;
                                    }
                                    else if (app.btl_chr_hp[app.req_dam_tbl[i][0]] <= 0 || (app.btl_chr_flg[app.req_dam_tbl[i][0]] & 0x20000) != 0)        // ターゲットが死亡か、反撃ならば
                                    {
                                        if (tag_kesk_disp == 0)
                                        {
                                            tag_keska = app.req_dam_tbl[i][0];
                                            app.other_flg &= ~32;
                                            tag_kesk_disp = 1;
                                        }
                                        app.keep_tuigeki_idx = (sbyte)app.req_dam_tbl[i][0];
                                        app.atk_tuigeki_flg = true;
                                    }
                                    else if (tag_kesk_disp != 2 && (app.other_flg & 8) == 0 && (app.btl_chr_stat[app.req_dam_tbl[i][0]] & 3328) == 0 && (app.btl_chr_stat[app.req_dam_tbl[i][0]] & 65536) != 0)
                                    {
                                        tag_keska = app.req_dam_tbl[i][0];
                                        app.Attack_Target = (short)tag_keska;
                                        app.other_flg &= ~32;
                                        tag_kesk_disp = 2;
                                    }
                                }
                                else
                                {
                                    // Without the equipment, the first qualifying entry is used.
                                    if (tag_kesk_disp == 0)
                                    {
                                        tag_keska = app.req_dam_tbl[i][0];
                                        app.other_flg &= ~32;
                                        tag_kesk_disp = 1;
                                    }
                                }
                            }
                        }
                    }
                    // The entry is cleared so the slot can be queued again.
                    app.req_dam_tbl[i][0] = -1;
                    app.req_dam_tbl[i][1] = 0;
                    app.req_dam_tbl_num[i] = 0;
                    app.req_dam_tbl[i][2] = 0;
                }
            }
            app.dam_req_idx_max = 0;
            // stan_chk_dam_idx is set back to -1, so the next stun scan starts again from entry 0.
            app.stan_chk_dam_idx = -1;
            if (tag_keska != -1)
            {
                btl_tuigeki_chk(app, tag_keska);
            }
            // Living, non-dead players switch between motion 7 and their normal motion. Motion 7
            // is used while any status in 0x0100-0x1000 or 0x8000 is set, or while HP is below a
            // fifth of max. For example, with max 500 the limit is 100, so HP 99 switches to 7 and
            // HP 100 switches back.
            for (i = 0; i < app.btl_chr_max; i++)
            {
                if (app.btl_chr_hp_write[i] > 0)
                {
                    if (i < app.btl_ply_max)
                    {
                        if ((app.btl_chr_flg[i] & 16777216) == 0)       // 死亡フラグOFFならば
                        {
                            if (cobj_ani_type[0 + app.scr_hensu[269 + i]] == motion_chg_chk(app, i, 0))
                            {
                                if ((app.btl_chr_stat[i] & (0x0100 | 0x0200 | 0x0400 | 0x0800 | 0x1000 | 0x8000)) != 0 || app.btl_chr_hp[i] < (app.btl_chr_hp_max[i] / 5))
                                {
                                    btl_animation_req(app.scr_hensu[269 + i], 7, 0, 0);
                                }
                            }
                            if (cobj_ani_type[0 + app.scr_hensu[269 + i]] == 7 && (app.btl_chr_stat[i] & (0x0100 | 0x0200 | 0x0400 | 0x0800 | 0x1000 | 0x8000)) == 0 && app.btl_chr_hp[i] >= (app.btl_chr_hp_max[i] / 5))
                            {
                                btl_animation_req(app.scr_hensu[269 + i], motion_chg_chk(app, i, 0), 0.0f, 0);
                            }
                        }
                    }
                }
            }
        }
        if (mode != 1 && app.btl_pha == 5)            // 全員のアクション処理終了
                                                      // 発動した攻撃情報などを初期化
        {


            // The acting character, btl_act_que_tbl[0], loses flag 4 and SYS_KEY_BUTTON_OFF,
            // unless other_flg has KEY_DIR_2 set.
            if ((app.other_flg & KEY_DIR_2) == 0)
            {
                app.btl_chr_flg[app.btl_act_que_tbl[0]] &= ~4;
                app.btl_chr_flg2[app.btl_act_que_tbl[0]] &= ~SYS_KEY_BUTTON_OFF;
            }
            for (i = 0; i < app.btl_chr_max; i++)
            {
                app.btl_chr_flg[i] &= ~0x10000002;
                app.btl_chr_flg2[i] &= ~0x00080000;
            }
            app.other_flg &= ~SYS_KEY_BUTTON_ON;
            nor_atk_flg_reset(app);
            // The queue count is reset here only once the combo is over, matching the condition at
            // the top of the method.
            if (app.bcombo_num_idx >= app.bcombo_num_max || app.bcombo_ply_flg == false)
            {
                app.dam_req_idx_max = 0;
            }
            app.boss_ring_roll_num2 = 1.0f;
        }
        // The status display is asked to redraw even when mode is 1.
        app.ply_stat_draw_flg = 1;
    }
    /// <summary>
    /// Returns 1 when a stun lands, and then requests effect 308 on the stunned character.
    /// </summary>
    private int skl_stan_chk_sub(GameLib app)
    {
        int i;
        int stan_flg = 0;

        // Outside a combo, each call checks only the queue entries added since the last call. It
        // resumes after stan_chk_dam_idx and stops checking after the first stun.
        if (app.bcombo_ply_flg == false)        // 主人公の場合
        {
            // Skills with indexes from 74 to 199 never stun here.
            if (app.skillIdxSta < 74 || app.skillIdxSta >= 200)
            {
                // The per-target marks are cleared on every call, so they only stop the same
                // target being rolled twice within one scan.
                for (i = 0; i < KEY_DIR_SC_UP; i++)
                {
                    app.stan_chk_flg[i] = 0;
                }
                // There is no roll if the skill's column 8 is 70 or 167, if ev_atk_flg is set, if
                // the attacker has status bit 0x0400 or 0x0800, or if the attacker has any of the
                // listed flg2 bits.
                if (skill_data_tbl[app.skillIdxSta][8] != 70 && skill_data_tbl[app.skillIdxSta][8] != 167 && !app.ev_atk_flg &&
                    (app.btl_chr_stat[app.btl_act_que_tbl[0]] & (0x0400 | 0x0800)) == 0 && (app.btl_chr_flg2[app.btl_act_que_tbl[0]] & (0x00000100 | 0x00000800 | 0x40000000)) == 0)
                {
                    for (i = app.stan_chk_dam_idx + 1; i < app.dam_req_idx_max; i++)
                    {
                        // An entry qualifies when its target is alive, its type is not 1 or 10,
                        // and its amount is negative. The damage passed on is made positive, so an
                        // amount of -250 is rolled as 250.
                        if (app.req_dam_tbl[i][0] != -1 && (app.btl_chr_hp[app.req_dam_tbl[i][0]] > 0) && app.req_dam_tbl[i][2] != 1 &&
                            app.req_dam_tbl[i][2] != 10 && app.req_dam_tbl_num[i] < 0 && stan_flg == 0 && app.stan_chk_flg[app.req_dam_tbl[i][0]] == 0)
                        {
                            stan_flg = skl_stan_chk(app, app.skillIdxSta, app.req_dam_tbl[i][0], app.req_dam_tbl_num[i] * -1);
                            if (stan_flg != 0)
                            {
                                efe_pos_set(app, app.req_dam_tbl[i][0], 0);
                                app.battle_efe_idx = (short)effect_request(308, app.efe_pos[0], app.efe_pos[1], app.efe_pos[2], app.req_dam_tbl[i][0] + 1, 0, btl_efe_size_get(app, app.req_dam_tbl[i][0]), tag_pos_vec_get(app, app.req_dam_tbl[i][0]), tag_pos_vec_get(app, app.req_dam_tbl[i][0]));
                                // The stunned target is saved as the acting character's skill
                                // target, which the combo branch below uses for its effect.
                                app.btl_chr_skill_tag[app.btl_act_que_tbl[0]] = (sbyte)app.req_dam_tbl[i][0];
                            }
                            app.stan_chk_flg[app.req_dam_tbl[i][0]] = 1;
                        }
                        // The index advances even after a stun, so a later call never re-checks
                        // these entries.
                        app.stan_chk_dam_idx = (short)i;
                    }
                }
            }
        }
        else                       // 追撃の場合
        {
            // Inside a combo, the chance is a flat percentage instead of one based on damage. It
            // is KEY_DIR_26 when both stan_skill_no entries are equal or the skill matches the
            // first entry, 60 when it matches the second, and otherwise 0.
            if (app.bcombo_num_idx != app.bcombo_num_max)
            {
                int cnt = 0;
                if (app.stan_skill_no[1] == app.stan_skill_no[0])
                {
                    cnt = KEY_DIR_26;
                }
                else if (app.skillIdxSta == app.stan_skill_no[0])
                {
                    cnt = KEY_DIR_26;
                }
                else if (app.skillIdxSta == app.stan_skill_no[1])
                {
                    cnt = 60;
                }

                // Equipment 297 adds KEY_DIR_6 to the chance for the attacker, and again for its
                // brave partner.
                if (chr_soubi_chk(app, app.btl_act_que_tbl[0], 297) != 0)
                {
                    cnt += KEY_DIR_6;
                }
                if (chr_soubi_chk(app, app.brave_target_idx[app.btl_act_que_tbl[0]], 297) != 0)
                {
                    cnt += KEY_DIR_6;
                }
                if (srnd(app) % 100 < cnt)
                {
                    stan_flg = 1;
                    efe_pos_set(app, app.btl_chr_skill_tag[app.btl_act_que_tbl[0]], 0);
                    app.battle_efe_idx = (short)effect_request(308, app.efe_pos[0], app.efe_pos[1], app.efe_pos[2], app.btl_chr_skill_tag[app.btl_act_que_tbl[0]] + 1, 0, btl_efe_size_get(app, app.btl_chr_skill_tag[app.btl_act_que_tbl[0]]), tag_pos_vec_get(app, app.btl_chr_skill_tag[app.btl_act_que_tbl[0]]), tag_pos_vec_get(app, app.btl_chr_skill_tag[app.btl_act_que_tbl[0]]));
                }
                else
                {
                    // A failed roll ends the combo by moving the index to the maximum.
                    app.bcombo_num_idx = app.bcombo_num_max;
                }
            }
        }
        return stan_flg;
    }

    /// <summary>
    /// The roll only happens for btl_com_dat 9 or 2, for attacker and target on opposite sides, and
    /// for skills whose column 2 is not 10 or 11. A player attacker also needs btl_auto_flg off.
    /// </summary>
    private int skl_stan_chk(GameLib app, int skl, int tag_idx, int dam)
    {
        int stan_flg = 0;
        if (app.btl_com_dat == 9 || app.btl_com_dat == 2)
        {
            if (chr_grp_chk(app, app.btl_act_que_tbl[0], tag_idx) == 0 && skill_data_tbl[app.skillIdxSta][2] != 11 && skill_data_tbl[app.skillIdxSta][2] != 10)
            {
                if (app.btl_act_que_tbl[0] >= app.btl_ply_max || app.btl_auto_flg == false)
                {
                    if ((app.btl_act_que_tbl[0] < app.btl_ply_max && tag_idx >= app.btl_ply_max) ||
                        (app.btl_act_que_tbl[0] >= app.btl_ply_max && tag_idx < app.btl_ply_max))
                    {
                        int per, i, ip, dam_rate;
                        int[] stop = { KEY_DIR_16, 60, 100 };

                        // The base chance is the damage as a share of the target's max HP, with
                        // the division done before the multiply. In the one-hit branch, damage 250
                        // against max HP 1000 gives 250/10 = 25, then 2500, then /1000 = 2.
                        // Multi-hit attacks (dam_draw_num above 1) use the other divisor and a cap
                        // of 10.
                        if (app.dam_draw_num <= 1)
                        {
                            per = (dam / 10 * 100) / app.btl_chr_hp_max[tag_idx];
                            if (per > KEY_DIR_6)
                            {
                                per = KEY_DIR_6;
                            }
                        }
                        else
                        {
                            per = (dam / KEY_DIR_6 * 100) / app.btl_chr_hp_max[tag_idx];
                            if (per > 10)
                            {
                                per = 10;
                            }
                        }
                        // A skill whose column 9 is 211 adds its column 11 value.
                        if (skill_data_tbl[app.skillIdxSta][9] == 211)
                        {
                            per += skill_data_tbl[app.skillIdxSta][11];
                        }

                        // Attacker flag 65536 in btl_chr_flg3 adds 10.
                        if ((app.btl_chr_flg3[app.btl_act_que_tbl[0]] & 65536) != 0)   // レイルスタンならば
                        {
                            per += 10;
                        }
                        // Each of equipment 87, 117, 147 and 177 adds KEY_DIR_6 times the count
                        // that chr_soubi_chk returns, and equipment 266 adds KEY_DIR_11 times its
                        // count.
                        per += KEY_DIR_6 * chr_soubi_chk(app, app.btl_act_que_tbl[0], 87);
                        per += KEY_DIR_6 * chr_soubi_chk(app, app.btl_act_que_tbl[0], 117);
                        per += KEY_DIR_6 * chr_soubi_chk(app, app.btl_act_que_tbl[0], 147);
                        per += KEY_DIR_6 * chr_soubi_chk(app, app.btl_act_que_tbl[0], 177);
                        per += KEY_DIR_11 * chr_soubi_chk(app, app.btl_act_que_tbl[0], 266);

                        // The chance is halved when the target is a player, and also when the
                        // target is an enemy in a battle where btl_esc_flg is false.
                        if (tag_idx < app.btl_ply_max)
                            per >>= 1; // 敵相手なら半減
                        else if (app.btl_esc_flg == false && tag_idx >= app.btl_ply_max)
                            per >>= 1; // 味方相手で逃走出来ないなら半減

                        // After halving, the chance is at least 1%. However, it becomes 0 for a
                        // player target when player_num_get reports fewer than 4.
                        if (per == 0)
                        {
                            per = 1;
                        }
                        if ((tag_idx < app.btl_ply_max) && (player_num_get(app) < 4))
                        {
                            per = 0;
                        }
                        if (srnd(app) % 100 < per)
                        {
                            stan_flg = 1;
                        }

                        // The combo length is set whenever this roll is reached, whether or not it
                        // succeeds. It is 5 against enemies and 1 against players.
                        app.bcombo_num_max = 5;
                        if (tag_idx < app.btl_ply_max)
                        {
                            app.bcombo_num_max = 1;
                        }
                    }
                }
            }
        }
        return stan_flg;
    }
    /// <summary>
    /// Returns 1 when both indexes are on the same side, players or enemies.
    /// </summary>
    private int chr_grp_chk(GameLib app, int idx, int idx2)
    {
        int ret = 0;
        if ((idx < app.btl_ply_max && idx2 < app.btl_ply_max) || (idx >= app.btl_ply_max && idx2 >= app.btl_ply_max))ret = 1;
        return ret;
    }
    /// <summary>
    /// idx here is the enemy index, not the battle index, which is why flg2 is read at idx +
    /// btl_ply_max. Enemy numbers 334 to 339 use the chest tables (0 to 5), and numbers from 346
    /// upward use the rock tables. Any other number leaves no item and the not-empty flag.
    /// </summary>
    private void get_kibako_item_set(GameLib app, int idx)
    {
        int i, tbl_no, rnd;
        int total = 0;
        int num;
        app.takara_item_idx[idx] = -1;
        app.takara_kara_flg[idx] = false;
        if (app.btl_emy_no[idx] >= 334 && app.btl_emy_no[idx] < 340)      // 宝箱
        {
            tbl_no = app.btl_emy_no[idx] - 334;
            // Flag 0x00400000 doubles the roll and clamps it to 999, so the roll falls further
            // along the cumulative table. For example, 600 becomes 1200 and is clamped to 999.
            rnd = srnd(app) % 1000;
            if ((app.btl_chr_flg2[idx + app.btl_ply_max] & 0x00400000) != 0)
            {
                rnd *= 2;
            }
            if (rnd >= 1000)
            {
                rnd = 999;
            }
            // There is a 10% chance of a weapon. A candidate w is kept only if a second roll
            // modulo w is 0, roughly a 1-in-w chance, so low indexes come up more often. The item
            // id is 60 plus the table offset plus KEY_DIR_16 times a random 0 to 3.
            if (srnd(app) % 100 < 10)
            {
                // 武器を抽選
                int wep;
                while (true)
                {
                    wep = srnd(app) % wep_takara_max[tbl_no];
                    if (wep == 0 || srnd(app) % wep == 0)
                    {
                        break;
                    }
                }
                app.takara_item_idx[idx] = (short)(60 + wep_atk_upper_idx[wep] + KEY_DIR_16 * (srnd(app) % 4));
            }
            else
            {
                // The table stores (item, weight) pairs, and the first item whose running weight
                // total exceeds the roll is picked. For example, with pairs (a,300),(b,700), a
                // roll of 450 passes a at 300 and picks b at 1000. If the roll is at or above the
                // total weight, no item is set.
                num = takara_tbl[tbl_no].Length / 2;
                for (i = 0; i < num; i++)
                {
                    total += takara_tbl[tbl_no][i * 2 + 1];
                    if (rnd < total)
                    {
                        app.takara_item_idx[idx] = takara_tbl[tbl_no][i * 2];
                        break;
                    }
                }
            }
            // The flag percentage is rolled separately from the item, per table.
            if (srnd(app) % 100 < kara_percent[tbl_no])
            {
                app.takara_kara_flg[idx] = true;
            }
        }
        else if (app.btl_emy_no[idx] >= 346)      // 岩
        {
            tbl_no = app.btl_emy_no[idx] - 346;
            // There is a KEY_DIR_11 percent chance of item 333, which becomes 342 when the player
            // holds item 338.
            if (srnd(app) % 100 < KEY_DIR_11)
            {
                app.takara_item_idx[idx] = 333;
                if (get_have_item_num(app, 338, 1) > 0)
                {
                    app.takara_item_idx[idx] = 342;
                }
            }
            else
            {
                // The other rock items use the same weighted pick over a 0 to 499 roll, with the
                // same doubling and clamping.
                rnd = srnd(app) % 500;
                if ((app.btl_chr_flg2[idx + app.btl_ply_max] & 0x00400000) != 0)
                {
                    rnd *= 2;
                }
                if (rnd >= 500)
                {
                    rnd = 499;
                }
                num = iwa_tbl[tbl_no].Length / 2;
                for (i = 0; i < num; i++)
                {
                    total += iwa_tbl[tbl_no][i * 2 + 1];
                    if (rnd < total)
                    {
                        app.takara_item_idx[idx] = iwa_tbl[tbl_no][i * 2];
                        break;
                    }
                }
            }
            if (srnd(app) % 100 < iwa_kara_percent[tbl_no])
            {
                app.takara_kara_flg[idx] = true;
            }
        }
        // On a first attempt the result is saved. On a retry the saved result replaces the new
        // roll, so the contents stay the same between retries.
        if (app.btl_retry_flg == 0)
        {
            // リトライ用に保存
            app.takara_item_idx_kp[idx] = app.takara_item_idx[idx];
            app.takara_kara_flg_kp[idx] = app.takara_kara_flg[idx];
        }
        else
        {
            app.takara_item_idx[idx] = app.takara_item_idx_kp[idx];
            app.takara_kara_flg[idx] = app.takara_kara_flg_kp[idx];
        }
    }
    /// <summary>
    /// idx is the battle index. Mode 0 always sets flag 0x20000 on the target. Mode 1 logs and
    /// awards the content rolled by get_kibako_item_set, or logs a nothing-found message, and then
    /// starts a message display of KEY_DIR_26 frames.
    /// </summary>
    private void get_takara_set(GameLib app, int idx, int mode)
    {
        int emy_idx = idx - app.btl_ply_max;
        // The award path runs when takara_kara_flg is set for the enemy or turuhasi_flg is set.
        // Otherwise mode 1 gives the empty message.
        if (app.takara_kara_flg[emy_idx] || app.turuhasi_flg)
        {
            if (mode == 0)
            {
                app.btl_chr_flg[idx] |= 0x20000;
            }
            else
            {
                // Items 333 and 342 add 1 or 2 to btl_shouhi_agp_num instead of going to the
                // inventory. The total with the value stored in kakin_hensu is capped at 99999.
                // For example, a stored 99998 with a count of 0 plus 2 gives 2, which is cut to 1.
                if (app.takara_item_idx[emy_idx] == 333 || app.takara_item_idx[emy_idx] == 342)
                {
                    int add_num = 1;
                    if (app.takara_item_idx[emy_idx] == 342)
                    {
                        add_num = 2;
                    }
                    int rnd = srnd(app) % (app.btl_emy_no[emy_idx] - 346 + 1);
                    if (japan)
                    {
                        btl_msg_log_set(app, item_nam_tbl[app.takara_item_idx[emy_idx]], "を発掘した！", KEY_DIR_26);
                    }
                    else
                    {
                        btl_msg_log_set(app, e_item_nam_tbl[app.takara_item_idx[emy_idx]], " was unearthed", KEY_DIR_26);
                    }
                    app.btl_shouhi_agp_num += add_num;
                    if (sint_get(app, app.kakin_hensu, 0) + app.btl_shouhi_agp_num > 99999)
                    {
                        app.btl_shouhi_agp_num = 99999 - sint_get(app, app.kakin_hensu, 0);
                    }
                }
                else
                {
                    // Rocks (enemy number 346 or more) use the unearthed wording, and chests use
                    // the found wording.
                    if (app.btl_emy_no[emy_idx] >= 346)
                    {
                        if (japan)
                        {
                            btl_msg_log_set(app, item_nam_tbl[app.takara_item_idx[emy_idx]], "を発掘した！", KEY_DIR_26);
                        }
                        else
                        {
                            btl_msg_log_set(app, e_item_nam_tbl[app.takara_item_idx[emy_idx]], " was unearthed!", KEY_DIR_26);
                        }
                    }
                    else if (japan)
                    {
                        btl_msg_log_set(app, item_nam_tbl[app.takara_item_idx[emy_idx]], "を手に入れた！", KEY_DIR_26);
                    }
                    else
                    {
                        btl_msg_log_set(app, e_item_nam_tbl[app.takara_item_idx[emy_idx]], " found!", KEY_DIR_26);
                    }
                    // An item is added only when one was rolled and fewer than 99 are held, but
                    // the message is logged either way.
                    if (app.takara_item_idx[emy_idx] != -1 && get_have_item_num(app, app.takara_item_idx[emy_idx], 0) < 99)
                    {
                        item_chk(app, app.takara_item_idx[emy_idx], 1);
                    }
                }
                app.moji_time = KEY_DIR_26;
                app.kaiwa_flg = true;
            }
        }
        else if (mode == 0)
        {
            app.btl_chr_flg[idx] |= 0x20000;
        }
        else
        {
            if (app.btl_emy_no[emy_idx] >= 346)
            {
                if (japan)
                {
                    btl_msg_log_set2(app, "何も発掘できなかった…", KEY_DIR_26);
                }
                else
                {
                    btl_msg_log_set2(app, "Nothing was unearthed...", KEY_DIR_26);
                }
            }
            else if (japan)
            {
                btl_msg_log_set2(app, "からっぽだった…", KEY_DIR_26);
            }
            else
            {
                btl_msg_log_set2(app, "It was empty...", KEY_DIR_26);
            }
            app.moji_time = KEY_DIR_26;
            app.kaiwa_flg = true;
        }
    }
    /// <summary>
    /// Clears the given status bits through btl_stat_flg_set, then zeroes the counter for each set
    /// bit: 0x0200 to counter 1, 0x0400 to 2, 0x0800 to 4, 0x1000 to 6, 0x2000 to 32 and 0x8000 to
    /// 5. For example, flg 2048 resets counter 4.
    /// </summary>
    private void btl_statu_reset(GameLib app, int idx, int flg)
    {
        btl_stat_flg_set(app, idx, flg, 1);
        if ((flg & 0x0200) != 0)
        {
            stat_counter_set(app, idx, 1, 0, 0);
        }
        if ((flg & 0x0400) != 0)
        {
            stat_counter_set(app, idx, 2, 0, 0);
        }
        if ((flg & 0x0800) != 0)
        {
            stat_counter_set(app, idx, 4, 0, 0);
        }
        if ((flg & 0x1000) != 0)
        {
            stat_counter_set(app, idx, 6, 0, 0);
        }
        if ((flg & 0x2000) != 0)
        {
            stat_counter_set(app, idx, 32, 0, 0);
        }
        if ((flg & 0x8000) != 0)
        {
            stat_counter_set(app, idx, 5, 0, 0);
        }
        // In the low byte, each stat bonus is tied to two bits, so either one resets it. 0x01 or
        // 0x10 resets agility, 0x02 or 0x20 strength, 0x04 or 0x40 defence, and 0x08 or 0x80 mind.
        if ((flg & 0x0011) != 0)
        {
            app.btl_chr_add_agl[idx] = 0;
        }
        if ((flg & 0x0022) != 0)
        {
            app.btl_chr_add_str[idx] = 0;
        }
        if ((flg & 0x0044) != 0)
        {
            app.btl_chr_add_def[idx] = 0;
        }
        if ((flg & 0x0088) != 0)
        {
            app.btl_chr_add_mnd[idx] = 0;
        }
    }
}
