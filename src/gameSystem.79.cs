/*
 * Sets up a battle from the current party and the enemy group chosen by scr_hensu[317], then hands
 * over to game phase 0x4d behind a loading screen. The party loop builds each member's combat
 * values from script variables and equipment and passes them to btl_chr_make. A first enemy loop
 * picks a grid area per enemy and may mark variant enemies through bits in btl_chr_flg2. A second
 * loop reads those bits to scale each enemy's stats and build it. Turn order, the preemptive or
 * ambush roll and the instant-resolve check on btl_short_cut_num follow. When btl_retry_flg is
 * set, saved areas and kp_ flags replay the earlier battle's layout and variants.
 */
using UnityEngine;
using UnityEngine.UI;
using PreloadFor2022;

public partial class gameSystem
{
    /// <summary>
    /// Everything runs through the shared app state, so the call order inside matters: later steps
    /// read flags, tables and counters written by earlier ones.
    /// </summary>
    void pha_btl_ini2(GameLib app)
    {
        // Several locals are reused for unrelated jobs. j is a member id, then an area cell. cnt
        // counts placed enemies, then sums levels, then becomes the preemptive threshold. mon_lvl
        // holds the highest enemy level, then a skill level, then a 0x64 roll. matk_agl_temp is a
        // party stat and later an enemy percentage.
        int i, j, k, a2, a3, mon_lvl, cnt, ran, p, kyou_temp, atk_temp, mag_temp, def_temp, agl_temp, matk_agl_temp, emy_num;
        bool wakichi_flg = false, heni_flg = false;
        narabi_chk(app);
        // battle_flg stays false while party combatants are built and is set true only after
        // btl_brain_set, so every call in between sees it as false.
        app.nor_atk_num = 1;
        app.battle_flg = false;
        // Builds at most four party members. The loop also stops early once i reaches player_max.
        for (i = 0; i < 4; i++)
        {
            if (i == app.player_max)
                break;
            // j is the member id stored in party slot i. Each stat below is a sum of per-member
            // blocks indexed by j, not by slot.
            j = app.scr_hensu[269 + i];

            // atk2x, mg2x and the second magic value keep copies before the clamp, so the paired
            // btl_chr_make arguments can differ from the clamped ones.
            int atkx = app.scr_hensu[474 + j] + app.scr_hensu[562 + j] + app.scr_hensu[936 + j] + app.scr_hensu[968 + j];
            // The bonus is 8% of attack per count returned for equipment 265. For example, a count
            // of 2 turns atkx 500 into 500 + 500*16/100 = 580.
            atkx += (atkx * (all_chr_soubi_chk(app, 265, 0) * 8)) / 100;
            int atk2x = atkx;
            // matk_agl_temp keeps a second copy of the magic-attack sum. It is later passed
            // alongside mtkx.
            int mtkx = matk_agl_temp = app.scr_hensu[498 + j] + app.scr_hensu[586 + j] + app.scr_hensu[960 + j];
            int mgx = app.scr_hensu[490 + j] + app.scr_hensu[570 + j] + app.scr_hensu[944 + j] + app.scr_hensu[976 + j];
            int mg2x = mgx;
            int aglx = app.scr_hensu[506 + j] + app.scr_hensu[578 + j] + app.scr_hensu[952 + j];
            // btl_jinkei_type selects a 10% boost. Type 1 raises agility, type 3 raises magic
            // attack, and type 4 raises attack, magic attack, magic and agility together.
            if (app.btl_jinkei_type == 1)
            {
                aglx += aglx / 10;
            }
            else if (app.btl_jinkei_type == 3)
            {
                mtkx = matk_agl_temp;
                mtkx += mtkx / 10;
                matk_agl_temp = mtkx;
            }
            else if (app.btl_jinkei_type == 4)
            {
                atkx += atkx / 10;
                atk2x = atkx;
                mtkx += mtkx / 10;
                matk_agl_temp = mtkx;
                mgx += mgx / 10;
                mg2x = mgx;
                aglx += aglx / 10;
            }
            // The 9999 clamp applies only to mgx, atkx and mtkx. The halving and bonuses that
            // follow can still push them higher.
            if (mgx > 9999) mgx = 9999;
            if (atkx > 9999) atkx = 9999;
            if (mtkx > 9999) mtkx = 9999;

            if (chr_soubi_chk(app, i, 293) != 0)
            {
                // Moves half of the unclamped mg2x into attack. For example, mg2x 300 becomes 150
                // for both magic values and atkx gains 150.
                mgx = mg2x = mg2x / 2; atkx += mg2x;
            }
            if (chr_soubi_chk(app, i, 294) != 0)
            {
                // Works the same way, but the halved magic is added to magic attack, and mtkx is
                // resynced to the new total.
                mgx = mg2x = mg2x / 2; matk_agl_temp += mg2x; mtkx = matk_agl_temp;
            }
            // The weapon's attack is added only when the equipment value at j+514 is 60 or more.
            if (app.scr_hensu[j + 514] >= 60)
                atkx += get_equ_wep_atk(app, j, 0);
            // Armour values start at 180, so a value of 185 adds amr_def_tbl[5].
            if (app.scr_hensu[j + 522] >= 180)
                mgx += amr_def_tbl[app.scr_hensu[j + 522] - 180];
            int hitx = chr_para_get(app, j, 8);
            int movx = chr_para_get(app, j, 6);
            int mpx = app.scr_hensu[j + 418] + app.scr_hensu[j + 554] + app.scr_hensu[j + 730];
            int sp2x = app.scr_hensu[j + 410];
            // Party members pass (-1)-j in the position where enemies pass their data column 0.
            // Member 0 gives -1 and member 3 gives -4.
            btl_chr_make(app, 0, hitx, movx, mpx, sp2x, atkx, atk2x, mgx, mg2x, mtkx, matk_agl_temp, aglx, (-1) - j, btl_ptn_start[j], app.scr_hensu[j + 864], 1, i, app.scr_hensu[j + 738], 0);

            // jskill_chk runs only after btl_chr_make has filled slot i.
            jskill_chk(app, i);

            // Equipment 89 refills HP and SP to their maxima. It also writes both back to the
            // member's script variables, so the refill persists after battle, and then raises all
            // parameters.
            if (chr_soubi_chk(app, i, 89) != 0)
            {
                app.btl_chr_hp[i] = app.btl_chr_hp_write[i] = app.btl_chr_hp_max[i];
                app.btl_chr_sp[i] = app.btl_chr_sp_write[i] = app.btl_chr_sp_max[i];
                sint_set2(app, app.scr_hensu, j + 394, j + 1115, app.btl_chr_hp[i]);
                app.scr_hensu[j + 410] = (short)app.btl_chr_sp[i];
                para_all_up_set(app, i, 50, 24);
            }

            // Scale grows with slot index: slot 0 gets 1.5 - 0.075*3 = 1.275 and slot 3 gets 1.5.
            // The _kp copies hold the base scale.
            app.btl_chr_scale[i, 0] = app.btl_chr_scale_kp[i, 0] = 1.5f - ((float)0.075 * (float)(4 - (i + 1)));
            app.btl_chr_scale[i, 1] = app.btl_chr_scale_kp[i, 1] = 1.5f - ((float)0.075 * (float)(4 - (i + 1)));
            app.btl_chr_scale[i, 2] = app.btl_chr_scale_kp[i, 2] = 1.5f - ((float)0.075 * (float)(4 - (i + 1)));
            // With scr_flg[142] set, scr_hensu[KEY_DIR_4]*3 + scr_hensu[KEY_DIR_5] forms one code
            // that picks a status for each member. Values 1 and 1, for example, give 4.
            if (app.scr_flg[142] != 0)
            {
                if (((app.scr_hensu[KEY_DIR_4] * 3) + app.scr_hensu[KEY_DIR_5]) == 1)
                {
                    kyoutuu_stat_set(app, i, 11, (int)((int)0), 100, 0, 0);
                }
                else if (((app.scr_hensu[KEY_DIR_4] * 3) + app.scr_hensu[KEY_DIR_5]) == 2)
                {
                    para_all_down_set(app, i, 50, (int)100, 0, 0);
                }
                else if (((app.scr_hensu[KEY_DIR_4] * 3) + app.scr_hensu[KEY_DIR_5]) == 4)
                {
                    kyoutuu_stat_set(app, i, 8, (int)((int)0), 100, 0, 0);
                }
                else if (((app.scr_hensu[KEY_DIR_4] * 3) + app.scr_hensu[KEY_DIR_5]) == 5)
                {
                    kyoutuu_stat_set(app, i, 15, (int)((int)0), 100, 0, 0);
                }
                else if (((app.scr_hensu[KEY_DIR_4] * 3) + app.scr_hensu[KEY_DIR_5]) == 8)
                {
                    kyoutuu_stat_set(app, i, 13, (int)((int)0), 100, 0, 0);
                }
            }
        }
        // After this call battle_flg becomes true for the rest of the setup.
        btl_brain_set(app);
        app.battle_flg = true;

        cnt = 0; cnt = app.scr_hensu[317];
        j = 0;
        // On a retry, now_monster_set is skipped, so the previous battle's group is kept.
        if (app.btl_retry_flg == 0)
        {
            now_monster_set(app, cnt);
        }
        monster_set(app, cnt);
        btl_mon_name_get(app, cnt);
        area_data_del(app, -1);
        cnt = 0;
        emy_num = 0;
        app.wlong_emy_num = 0;
        mon_lvl = 0;
        // Counts the group entries that are not -1. A count of one triggers the single-enemy
        // centre placement below.
        for (i = 0; i < 6; i++)
        {
            if (app.now_monster_group_tbl[i] != -1)
            {
                emy_num++;
            }
        }
        i = k = 0;
        app.leader_kouka = -1;
        app.middle_emy_flg = false;
        app.big_emy_flg = app.emy_heni_flg = app.emy_taru_iwa_flg = app.leader_emy_flg = false;
        for (i = 0; i < 6; i++)
        {
            if (app.now_monster_group_tbl[i] >= 0)
            {
                // a2 is the index of the next enemy data row and only advances when an enemy is
                // placed. A skipped group entry leaves its row to the next entry.
                a2 = cnt;
                // Values below 150 choose areas at random, or from saved areas on a retry. Higher
                // values use a fixed layout.
                if (app.scr_hensu[317] < 150)
                {
                    if (app.btl_retry_flg == 0)
                    {
                        ran = 0;
                        // When area_free_chk returns 0, this enemy is not placed and cnt does not
                        // advance.
                        if (area_free_chk(app, app.monster_dat_tbl[a2][1], emy_num) == 0)
                        {
                            continue;
                        }
                        // Type-4 monsters draw cells 4..9 and reject 6 and 9, so only 4, 5, 7 and
                        // 8 remain. The cell three above must also be free, so the monster holds
                        // two cells.
                        if (app.monster_dat_tbl[a2][1] == 4)
                        {
                            do
                            {
                                j = 4 + (int)(srnd(app) % 6);
                                ran++;
                                if (ran >= 200)
                                    break;
                            } while (((j - 4) % 3) == 2 || area_chr_chk(app, j, (int)1) != 0 || area_chr_chk(app, (j + 3), (int)1) != 0);
                        }
                        else if (cnt == 0)
                        {
                            // The first placed non-type-4 enemy takes cell 4 or 5 with no
                            // occupancy check.
                            j = 4 + (int)(srnd(app) % 2);
                        }
                        else if (app.monster_dat_tbl[a2][1] == 1)
                        {
                            // Draws cells 4..12 and rejects 6, 9 and 12, leaving 4, 5, 7, 8, 10
                            // and 11. The draw repeats until a free cell comes up or 200 tries
                            // pass.
                            do
                            {
                                j = 4 + (int)(srnd(app) % 9);
                                ran++;
                                if (ran >= 200)
                                    break;
                            } while (((j - 4) % 3) == 2 || area_chr_chk(app, j, (int)1) != 0);
                        }
                        else
                        {
                            do
                            {
                                j = 4 + (int)(srnd(app) % 9);
                                ran++;
                                if (ran >= 200)
                                    break;
                            } while (((j - 4) % 3) == 2 || area_chr_chk(app, j, (int)1) != 0);
                        }
                        // A lone enemy in group slot 0 is always put in cell 8. Even so, the
                        // 200-try check below still applies.
                        if (emy_num <= 1 && i == 0)
                        {
                            j = 8;
                        }
                        // After 200 failed draws the enemy is not placed.
                        if (ran >= 200)
                            continue;
                    }
                    else if (app.mon_set_area_tbl[a2] >= 0)
                    {
                        // On a retry, the cell saved in mon_set_area_tbl is reused. A negative
                        // entry means the enemy was not placed and is skipped.
                        j = app.mon_set_area_tbl[a2];
                    }
                    else
                    {
                        continue;
                    }
                }
                else
                {
                    // The fixed layout maps group slots 0..5 to cells 4, 5, 7, 8, 10 and 11, the
                    // same cells the random draws allow.
                    int[] x = { 0, 1, 3, 4, 6, 7 };
                    j = (int)((int)4 + x[i]);
                }
                k++;

                app.big_emy_flg = app.big_emy_flg2 = false;
                // The chosen cell is saved so a retry can place the enemy the same way.
                app.mon_set_area_tbl[a2] = (short)j;
                // For these three values only data row 0 gets a visible x and y scale of
                // data[2]/100. Every other row gets zero x and y scale, and z is 1.
                if (app.scr_hensu[317] == 193 || app.scr_hensu[317] == 181 || app.scr_hensu[317] == 219)
                {
                    if (a2 == 0)
                    {
                        app.btl_chr_scale[(a2 + app.btl_ply_max), 0] = ((float)app.monster_dat_tbl[a2][2] / 100f);
                        app.btl_chr_scale[(a2 + app.btl_ply_max), 1] = ((float)app.monster_dat_tbl[a2][2] / 100f);
                    }
                    else
                    {
                        app.btl_chr_scale[(a2 + app.btl_ply_max), 0] = ((float)0);
                        app.btl_chr_scale[(a2 + app.btl_ply_max), 1] = ((float)0);
                    }
                    app.btl_chr_scale[(a2 + app.btl_ply_max), 2] = ((float)1);
                }
                else
                {
                    // Normal scale is data[2]*1.5/100, so 80 gives 1.2. Group ids KEY_DIR_SC_DN
                    // and KEY_DIR_6 get a negated x scale.
                    app.btl_chr_scale[(a2 + app.btl_ply_max), 0] = (((float)app.monster_dat_tbl[a2][2] * 1.5f) / 100f);
                    if (app.now_monster_group_tbl[i] == KEY_DIR_SC_DN ||
                    app.now_monster_group_tbl[i] == KEY_DIR_6)
                    {
                        app.btl_chr_scale[(a2 + app.btl_ply_max), 0] = app.btl_chr_scale[(a2 + app.btl_ply_max), 0] * -1f;
                    }
                    app.btl_chr_scale[(a2 + app.btl_ply_max), 1] = (((float)app.monster_dat_tbl[a2][2] * 1.5f) / 100f);
                    app.btl_chr_scale[(a2 + app.btl_ply_max), 2] = ((float)0.3f);
                }
                area_emy_idx_set(app, j, (a2 + app.btl_ply_max), app.monster_dat_tbl[a2][1]);

                // A fresh battle clears the saved variant flags. A retry keeps them so the same
                // variants reappear.
                if (app.btl_retry_flg == 0)
                {
                    app.kp_small_emy_flg[a2] = false;
                    app.kp_big_emy_flg[a2] = false;
                    app.kp_leader_emy_flg[a2] = false;
                    app.kp_kachin_emy_flg[a2] = false;
                }

                // Variant rolls happen only when btl_esc_flg is set and player_num_get returns 4
                // or more.
                if (app.btl_esc_flg == true && player_num_get(app) >= 4)
                {
                    // wakichi_flg allows at most one enlarged-or-shrunken variant per battle. The
                    // first enemy that qualifies sets it.
                    if (wakichi_flg == false)
                    {
                        ran = 0;
                        bool heni_emy_flg2,tri_emy_flg;
                    tri_emy_flg = heni_emy_flg2 = false;
                        
                        if (ran != -1)
                        {
                            if (app.btl_retry_flg == 0)
                            {
                                // Equipment 271 gives a 10% chance per count to force the variant.
                                if ((srnd(app) % 100) < all_chr_soubi_chk(app, 271, 0) * 10)
                                {
                                    tri_emy_flg = true;
                                }
                            }
                            // On a fresh battle the variant appears when srnd % KEY_DIR_16 is 0,
                            // since ran is 0, or when equipment forces it. On a retry it appears
                            // only for rows whose kp_ flag is set.
                            if ((((srnd(app) % KEY_DIR_16 <= ran) && app.btl_retry_flg == 0))
                            || ((app.btl_retry_flg != 0) && (app.kp_big_emy_flg[a2] || (app.kp_small_emy_flg[a2])))
                            || (tri_emy_flg || heni_emy_flg2))
                            {
                                wakichi_flg = true;
                                // 70% of variants take the red, enlarged form, flagged with bit
                                // 1024*1024*4. kp_big or the equipment trigger forces this form,
                                // and kp_small rules it out. The rest take the blue form, flagged
                                // with 1024*1024*16.
                                if ((((srnd(app) % 100) < 70) && (app.kp_small_emy_flg[a2] == false && heni_emy_flg2 == false)) ||
                                (app.kp_big_emy_flg[a2] || tri_emy_flg))
                                {
                                    // Every variant lowers btl_short_cut_num: 5 for this form, 3
                                    // for a leader and 10 for the bit-128 form. This makes instant
                                    // resolution less likely.
                                    app.btl_short_cut_num -= 5;
                                    app.btl_chr_flg2[a2 + app.btl_ply_max] |= 1024 * 1024*4;
                                    app.btl_chr_col[(a2 + app.btl_ply_max), 0] = 1.0f;
                                    app.btl_chr_col[(a2 + app.btl_ply_max), 1] = 0.1f;
                                    app.btl_chr_col[(a2 + app.btl_ply_max), 2] = 0.1f;
                                    // Types 1, 2 and 4 grow by 10%; other types grow by 20%.
                                    if (app.monster_dat_tbl[a2][1] == 1)
                                    {
                                        app.btl_chr_scale[(a2 + app.btl_ply_max), 0] = app.btl_chr_scale[(a2 + app.btl_ply_max), 0] * 1.1f;
                                        app.btl_chr_scale[(a2 + app.btl_ply_max), 1] = app.btl_chr_scale[(a2 + app.btl_ply_max), 1] * 1.1f;
                                        app.btl_chr_scale[(a2 + app.btl_ply_max), 2] = app.btl_chr_scale[(a2 + app.btl_ply_max), 2] * 1.1f;
                                    }
                                    else if (app.monster_dat_tbl[a2][1] == 4)
                                    {
                                        app.btl_chr_scale[(a2 + app.btl_ply_max), 0] = app.btl_chr_scale[(a2 + app.btl_ply_max), 0] * 1.1f;
                                        app.btl_chr_scale[(a2 + app.btl_ply_max), 1] = app.btl_chr_scale[(a2 + app.btl_ply_max), 1] * 1.1f;
                                        app.btl_chr_scale[(a2 + app.btl_ply_max), 2] = app.btl_chr_scale[(a2 + app.btl_ply_max), 2] * 1.1f;
                                    }
                                    else if (app.monster_dat_tbl[a2][1] == 2)
                                    {
                                        app.btl_chr_scale[(a2 + app.btl_ply_max), 0] = app.btl_chr_scale[(a2 + app.btl_ply_max), 0] * 1.1f;
                                        app.btl_chr_scale[(a2 + app.btl_ply_max), 1] = app.btl_chr_scale[(a2 + app.btl_ply_max), 1] * 1.1f;
                                        app.btl_chr_scale[(a2 + app.btl_ply_max), 2] = app.btl_chr_scale[(a2 + app.btl_ply_max), 2] * 1.1f;
                                    }
                                    else
                                    {
                                        app.btl_chr_scale[(a2 + app.btl_ply_max), 0] = app.btl_chr_scale[(a2 + app.btl_ply_max), 0] * 1.2f;
                                        app.btl_chr_scale[(a2 + app.btl_ply_max), 1] = app.btl_chr_scale[(a2 + app.btl_ply_max), 1] * 1.2f;
                                        app.btl_chr_scale[(a2 + app.btl_ply_max), 2] = app.btl_chr_scale[(a2 + app.btl_ply_max), 2] * 1.2f;
                                    }
                                    app.big_emy_flg = true;
                                    app.emy_heni_flg = true;
                                    app.kp_big_emy_flg[a2] = true;

                                }
                                else
                                {
                                    app.btl_chr_flg2[a2 + app.btl_ply_max] |= 1024 * 1024*16;
                                    app.btl_chr_col[(a2 + app.btl_ply_max), 0] = 0.4f;
                                    app.btl_chr_col[(a2 + app.btl_ply_max), 1] = 0.4f;
                                    app.btl_chr_col[(a2 + app.btl_ply_max), 2] = (float)1f;
                                    // The blue form shrinks x and y to 75% and leaves z unchanged.
                                    app.btl_chr_scale[(a2 + app.btl_ply_max), 0] = app.btl_chr_scale[(a2 + app.btl_ply_max), 0] * (float)0.75f;
                                    app.btl_chr_scale[(a2 + app.btl_ply_max), 1] = app.btl_chr_scale[(a2 + app.btl_ply_max), 1] * (float)0.75f;

                                    app.kp_small_emy_flg[a2] = true;
                                    app.emy_heni_flg = true;
                                }

                            }
                        }
                    }
                    
                    // leader_emy_flg allows only one leader per battle. Equipment 272 adds a 10%
                    // chance per count on top of the srnd % KEY_DIR_26 roll.
                    if (app.leader_emy_flg == false)
                    {
                        ran = 0;
                        bool leader_flg = false;
                        if ((srnd(app) % 100) < all_chr_soubi_chk(app, 272, 0) * 10)
                        {
                            leader_flg = true;
                        }
                        if ((((srnd(app) % KEY_DIR_26) <= ran) || leader_flg) && ((app.btl_retry_flg == 0))
                        || ((app.btl_retry_flg != 0 && app.kp_leader_emy_flg[a2])))
                        {
                            heni_flg = (bool)true;
                            app.btl_short_cut_num -= 3;
                            app.btl_chr_flg2[a2 + app.btl_ply_max] |= 1024 * 1024*64;
                            app.btl_chr_col[(a2 + app.btl_ply_max), 0] = 1f;
                            app.btl_chr_col[(a2 + app.btl_ply_max), 1] = 1f;
                            app.btl_chr_col[(a2 + app.btl_ply_max), 2] = 0f;
                            app.btl_chr_scale[(a2 + app.btl_ply_max), 0] = app.btl_chr_scale[(a2 + app.btl_ply_max), 0] * 1.1f;
                            app.btl_chr_scale[(a2 + app.btl_ply_max), 1] = app.btl_chr_scale[(a2 + app.btl_ply_max), 1] * 1.1f;

                            app.btl_chr_scale[(a2 + app.btl_ply_max), 2] = app.btl_chr_scale[(a2 + app.btl_ply_max), 2] * 1.1f;
                            app.leader_emy_flg = true;
                            app.kp_leader_emy_flg[a2] = true;
                            // The leader's data column 4 becomes leader_kouka. After both loops,
                            // that value selects a status applied to every enemy that is not the
                            // leader.
                            app.leader_kouka = (sbyte)app.monster_dat_tbl[a2][4];
                            app.emy_heni_flg = true;
                        }
                    }
                    
                    // Only rows whose data column 9 is not -1 can take the bit-128 form, and any
                    // number of enemies may take it. Equipment 273 adds 5% per count.
                    if (app.monster_dat_tbl[a2][9] != -1)
                    {
                        bool kachin_flg = false;
                        
                        if (((srnd(app) % 100) < all_chr_soubi_chk(app, 273, 0) * 5))
                        {
                            kachin_flg = true;
                        }
                        if ((((srnd(app) % KEY_DIR_ANA_ALL) <= 0) || kachin_flg) && ((app.btl_retry_flg == 0))
                        || ((app.btl_retry_flg != 0 && app.kp_kachin_emy_flg[a2])))
                        {
                            app.btl_short_cut_num -= 10;
                            app.btl_chr_flg2[a2 + app.btl_ply_max] |= 1024 * 1024*128;
                            app.kp_kachin_emy_flg[a2] = true;
                            app.emy_heni_flg = true;
                        }
                    }
                    
                }

                // The base scale is saved after any variant resizing.
                app.btl_chr_scale_kp[a2 + app.btl_ply_max, 0] = app.btl_chr_scale[a2 + app.btl_ply_max, 0];
                app.btl_chr_scale_kp[a2 + app.btl_ply_max, 1] = app.btl_chr_scale[a2 + app.btl_ply_max, 1];
                app.btl_chr_scale_kp[a2 + app.btl_ply_max, 2] = app.btl_chr_scale[a2 + app.btl_ply_max, 2];

                // mon_lvl becomes the highest level among the placed enemies.
                if (mon_lvl < app.btl_emy_lv[cnt])
                    mon_lvl = app.btl_emy_lv[cnt];
                cnt++;
            }
        }
        app.takara_num = 0;
        app.cam_fuyuu_flg = false;
        // Each placed enemy fewer than btl_ply_max adds one to btl_short_cut_num. Three party
        // members against one enemy, for example, add 2.
        app.btl_short_cut_num += (short)(app.btl_ply_max - cnt);
        cnt = 0;
        // Averages party levels read at offset 738 by member id. Levels 10, 12 and 14 give 12.
        for (i = 0; i < app.btl_ply_max; i++)
        {
            cnt += app.scr_hensu[738 + app.scr_hensu[269 + i]];
        }
        app.btl_chr_lv_ave = (sbyte)(cnt / app.btl_ply_max);
        app.btl_emy_max_lv = (sbyte)((mon_lvl * slv_late[app.scr_flg[140]]) / 100); //시작 레벨 기준 설정
        if ((app.btl_esc_flg == true) && ((app.sys_save[KEY_DIR_31] & 1) != 0)
        )
        {
            // Adds the party's average level minus the rate-scaled top enemy level. With an
            // average of 30 and a scaled level of 10, this adds 20. Without btl_esc_flg and bit 1
            // of sys_save[KEY_DIR_31], the counter is zeroed, so instant resolution cannot happen.
            app.btl_short_cut_num += (short)((cnt / app.btl_ply_max) - ((mon_lvl * slv_late[app.scr_flg[140]]) / 100));
        }
        else
            app.btl_short_cut_num = 0;

        app.fast_emy_num = 0;
        for (i = 0; i < 6; i++)
        {
            // a2 comes from btl_chr_max - btl_ply_max rather than from i, and the area check uses
            // that same row.
            if (app.now_monster_group_tbl[i] >= 0 && app.mon_set_area_tbl[app.btl_chr_max - app.btl_ply_max] >= 0)
            {
                a2 = app.btl_chr_max - app.btl_ply_max;
                a3 = app.monster_dat_tbl[a2][6];
                k = app.monster_dat_tbl[a2][7];
                p = app.monster_dat_tbl[a2][KEY_DIR_SC_UP];
                j = app.mon_set_area_tbl[a2];
                // The lone-enemy rule gives cell 8 again here, overriding the saved cell for the
                // build call.
                if (emy_num <= 1 && i == 0)
                {
                    j = 8;
                }
                // Group ids below KEY_DIR_16 multiply data columns 6 and 7 by 100. The flag bit
                // then multiplies them by 10 more. So 50 can become 5000 or 50000.
                if (app.now_monster_group_tbl[i] < KEY_DIR_16)
                {
                    a3 *= 100; k *= 100;
                }
                if ((app.monster_dat_tbl[a2][(KEY_DIR_2 + 5)] & 1) != 0)
                {
                    a3 *= 10;
                    k *= 10;
                }
                // Each of these is a percentage applied to one enemy stat. They start at 100 and
                // are scaled by the difficulty-rate tables indexed by scr_flg[140].
                matk_agl_temp = atk_temp = def_temp = mag_temp = agl_temp = 100;
                cnt = app.monster_dat_tbl[a2][1];

                agl_temp = agl_temp * game_lv_late[app.scr_flg[140]] / 100;
                atk_temp = atk_temp * game_lv_spd_late[app.scr_flg[140]] / 100;
                matk_agl_temp = matk_agl_temp * game_lv_late[app.scr_flg[140]] / 100;
                def_temp = def_temp * game_lv_def_late[app.scr_flg[140]] / 100;
                mag_temp = mag_temp * game_lv_def_late[app.scr_flg[140]] / 100;
                mag_temp = mag_temp * 100 / 100;
                def_temp = def_temp * 100 / 100;

                // The 1024*1024*20 mask tests both variant bits at once. The red form then
                // replaces every percentage with fixed values, dropping the difficulty scaling.
                // The blue form changes only defence and attack.
                if ((app.btl_chr_flg2[a2 + app.btl_ply_max] & (1024 * 1024*20)) != 0)
                {
                    if ((app.btl_chr_flg2[a2 + app.btl_ply_max] & 1024 * 1024*4) != 0)
                    {
                        agl_temp = 200;
                        atk_temp = 75;
                        matk_agl_temp = 300;
                        def_temp = 135;
                        mag_temp = 200;
                        if (cnt == 0) cnt = 1;
                    }
                    else
                    {
                        def_temp = 75;
                        atk_temp = 200;
                    }
                }
                // A leader multiplies the current percentages by 125%, and matk_agl_temp by 150%.
                if ((app.btl_chr_flg2[a2 + app.btl_ply_max] & (1024 * 1024*64)) != 0)
                {
                    agl_temp = agl_temp * 125 / 100;
                    atk_temp = atk_temp * 125 / 100;
                    matk_agl_temp = matk_agl_temp * 150 / 100;
                    def_temp = def_temp * 125 / 100;
                    mag_temp = mag_temp * 125 / 100;
                }
                // With scr_flg[142] set, each percentage rises by 8 per unit of
                // scr_hensu[KEY_DIR_5]. A value of 3 adds 24.
                if (app.scr_flg[142] != 0)
                {
                    agl_temp += (int)(app.scr_hensu[KEY_DIR_5] * 8);
                    atk_temp += (int)(app.scr_hensu[KEY_DIR_5] * 8);
                    matk_agl_temp += (int)(app.scr_hensu[KEY_DIR_5] * 8);
                    def_temp += (int)(app.scr_hensu[KEY_DIR_5] * 8);
                    mag_temp += (int)(app.scr_hensu[KEY_DIR_5] * 8);
                }


                // The bit-128 form clears data column 9 to -1. Its first stat is then held to 10%,
                // as long as a3 is at least 10.
                if ((app.btl_chr_flg2[a2 + app.btl_ply_max] & 1024 * 1024*128) != 0)
                {
                    app.monster_dat_tbl[a2][9] = -1;
                    if (a3 >= 10) matk_agl_temp = 10;
                }
                if ((app.scr_hensu[317] == 999) || (app.scr_hensu[317] == 999) || (app.scr_hensu[317] == 999) || (app.scr_hensu[317] == 999))
                {
                    int p2;
                    p2 = def_temp = atk_temp = agl_temp = matk_agl_temp = 100;
                    if (a3 == 0)
                        a3 = 9999999;
                }
                if (app.scr_flg[KEY_DIR_15] != 0 && app.scr_hensu[317] == 150)
                {
                    agl_temp = 1000000;
                    atk_temp = 1000000;
                    matk_agl_temp = 2000000;
                    def_temp = 10000;
                    mag_temp = 100000;
                }
                // Any row whose column 9 is -1 uses a defence percentage of 100.
                if ((app.monster_dat_tbl[a2][9] == -1))
                {
                    def_temp = 100;
                }
                mon_zukan_set(app, app.now_monster_group_tbl[i], 1);

                app.btl_chr_scale_kp[a2 + app.btl_ply_max, 0] = app.btl_chr_scale[a2 + app.btl_ply_max, 0];
                app.btl_chr_scale_kp[a2 + app.btl_ply_max, 1] = app.btl_chr_scale[a2 + app.btl_ply_max, 1];
                app.btl_chr_scale_kp[a2 + app.btl_ply_max, 2] = app.btl_chr_scale[a2 + app.btl_ply_max, 2];

                // Arguments follow the party call's order: the scaled a3 and k pairs, then columns
                // 8, 9, 10 and 11 and p, each times its percentage over 100. For example, a3 5000
                // at 150% gives 7500. The data column 2+KEY_DIR_2+5 flags go last.
                btl_chr_make(app, 1, ((a3 * (int)matk_agl_temp) / 100), ((a3 * (int)matk_agl_temp) / 100), (k * (int)agl_temp) / 100, (k * (int)agl_temp) / 100, (int)(((int)app.monster_dat_tbl[a2][8]) * (int)mag_temp / 100), (int)(((int)app.monster_dat_tbl[a2][8]) * (int)mag_temp / 100), (int)(((int)app.monster_dat_tbl[a2][9]) * (int)def_temp / 100), (int)((0)), (int)(((int)(app.monster_dat_tbl[a2][10])) * (int)agl_temp / 100), (int)((((int)(app.monster_dat_tbl[a2][11])) * (int)agl_temp / 100) * 100 / 100), (int)(((int)p) * (int)atk_temp / 100), (int)(((int)app.monster_dat_tbl[a2][0])), (int)((0)), (int)((0)), (int)(cnt), (int)(j), (int)((0)), (int)(app.monster_dat_tbl[a2][(KEY_DIR_2 + 5)]));
                if (a2 > 0)
                {
                    if (app.scr_hensu[317] == 181 || app.scr_hensu[317] == 193 || app.scr_hensu[317] == 219)
                    {
                        if (app.scr_hensu[317] == 193)
                        {
                            // Parts after the first take image numbers from the boss part tables,
                            // with value 193 using its own table.
                            app.btl_chr_img_no[app.btl_chr_max - 1] = lboss_parts_mon_no2[a2 - 1];
                        }
                        else
                        {
                            app.btl_chr_img_no[app.btl_chr_max - 1] = lboss_parts_mon_no[a2 - 1];
                        }
                    }
                }
                // The area is registered against the slot btl_chr_max - 1.
                area_emy_idx_set(app, j, (app.btl_chr_max - 1), app.monster_dat_tbl[a2][1]);
                app.btl_emy_no[a2] = app.now_monster_group_tbl[i];
                // Monster skills load only when data column KEY_DIR_6 is nonzero, at that value
                // minus one.
                mon_lvl = (int)(app.monster_dat_tbl[a2][KEY_DIR_6]) - 1;
                if ((app.monster_dat_tbl[a2][KEY_DIR_6]) != 0)
                {

                    monster_skill_tbl_set(app, a2, mon_lvl, 5);

                }

                // Rows with this flag become treasure objects. Their agility is stored in
                // takara_spd and then zeroed, and takara_num counts them. Enemy numbers 340..345
                // get no item from get_kibako_item_set.
                if ((app.monster_dat_tbl[a2][(KEY_DIR_2 + 5)] & SYS_KEY_BUTTON_ON) != 0)
                {
                    if (app.btl_retry_flg != 0)
                    {
                        // Object animation indices are 8 plus the enemy's slot, counted from the
                        // first enemy.
                        btl_obj_animation_req((8 + app.btl_chr_max - 1 - app.btl_ply_max), emy_anime_name_tbl[0x00], 0, 0);
                        obj_ani_end_set(app, (8 + app.btl_chr_max - 1 - app.btl_ply_max), emy_anime_name_tbl[1]);
                    }

                    if (app.btl_emy_no[a2] < 340 || app.btl_emy_no[a2] >= 346)
                        get_kibako_item_set(app, (int)(a2));
                    app.takara_spd[a2] = app.btl_chr_agl[app.btl_chr_max - 1];
                    app.btl_chr_agl[app.btl_chr_max - 1] = 0;
                    app.takara_num++;
                    app.emy_taru_iwa_flg = true;
                }
                else if ((app.monster_dat_tbl[a2][21] & 0x4000) != 0 && app.btl_short_cut_num < 16)
                {
                    btl_obj_animation_req(8 + (app.btl_chr_max - 1 - app.btl_ply_max), emy_anime_name_tbl[0x02], 0, 0);
                    obj_ani_end_set(app, 8 + (app.btl_chr_max - 1 - app.btl_ply_max), emy_anime_name_tbl[0]);
                }

                app.btl_mst_thk[a2] = (short)(app.monster_dat_tbl[a2][KEY_DIR_5]);
                cnt = 0;
                // Walks (threshold, value) pairs in the row and stops at the first pair whose
                // threshold beats a fresh roll of srnd % 0x64. The value of that pair is stored.
                // The loop has no other exit, so each row needs a pair the roll can pass.
                while (true)
                {
                    mon_lvl = (btl_mon_tag_thk_tbl[(btl_mon_thk_tbl[app.btl_mst_thk[a2]][0x00])][(cnt)]);
                    if (((int)((srnd(app) % 0x64))) < mon_lvl)
                        break;
                    cnt += 2;
                }
                app.btl_mst_tag_thk[a2] = (btl_mon_tag_thk_tbl[(btl_mon_thk_tbl[app.btl_mst_thk[a2]][0x00])][(cnt + (int)((0x01)))]);
                app.btl_mst_zoku[a2] = (sbyte)(app.monster_dat_tbl[a2][KEY_DIR_SC_DN]);

                jskill_chk(app, (a2 + app.btl_ply_max));
                app.btl_mst_max++;
                app.fast_emy_num++;
            }
        }
        // Leader effects 14, KEY_DIR_1 and KEY_DIR_2 give every enemy without the leader bit a
        // status of strength 200. Effect 14 also clears bit 256*1024 of btl_chr_flg.
        if ((app.leader_kouka) == 14)
        {
            for (i = app.btl_ply_max; i < app.btl_chr_max; i++)
            {
                if ((app.btl_chr_flg2[i] & 1024 * 1024*64) == 0)
                {
                    kyoutuu_stat_set(app, i, 11, 0, 200, 0, 0);
                    app.btl_chr_flg[i] &= (int)(~(int)(256 * 1024));
                }
            }
        }
        else if ((app.leader_kouka) == KEY_DIR_1)
        {
            for (i = app.btl_ply_max; i < app.btl_chr_max; i++)
            {
                if ((app.btl_chr_flg2[i] & (1024 * 1024*64)) == 0)
                {
                    kyoutuu_stat_set(app, i, 8, 0, 200, 0, 0);
                }
            }
        }
        else if ((app.leader_kouka) == KEY_DIR_2)
        {
            for (i = app.btl_ply_max; i < app.btl_chr_max; i++)
            {
                if ((app.btl_chr_flg2[i] & (1024 * 1024*64)) == 0)
                {
                    kyoutuu_stat_set(app, i, KEY_DIR_2, 0, 200, 0, 0);
                }
            }
        }
        // For these values, fixed enemy slots are put into death state 2 right at the start.
        if (app.scr_hensu[317] == 181)
        {
            btl_death_set(app, app.btl_ply_max + 2, 2);
        }
        else if (app.scr_hensu[317] == 193)
        {
            btl_death_set(app, app.btl_ply_max + 2, 2);
            btl_death_set(app, app.btl_ply_max + 3, 2);
        }
        btl_chr_pos_set(app);
        obj_size_set(app);

        btl_cam_alpha_tra_reset(app, (int)(0));
        que_tbl_fset(app, 0, 0, app.btl_chr_max);
        // The base action time is the mean agility of the first and last characters in the queue.
        // Agilities 40 and 80 give 60, so each counter starts at 1200.
        app.btl_act_stn_time = (short)((app.btl_chr_agl[(int)app.btl_act_que_tbl[0]] + app.btl_chr_agl[(int)app.btl_act_que_tbl[app.btl_chr_max - 1]]) / 2);
        for (i = 0; i < app.btl_chr_max; i++)
        {
            app.btl_act_que_time_cnt[i] = (int)app.btl_act_stn_time * 20;
            // srnd is called once per character only to move the random sequence forward.
            srnd(app);

        }
        // mon_lvl becomes a 0x64 roll and cnt the threshold. By default, rolls 0..9 give a
        // preemptive strike and rolls 10..11 an ambush. The checked equipment can set cnt to
        // roll+1, which makes the strike certain.
        mon_lvl = (int)(srnd(app) % 0x64);
        if (app.btl_esc_flg == true && app.btl_retry_flg == 0 && app.btl_short_cut_num < 16)
        {
            cnt = 10;
            if (((int)(srnd(app) % 0x64)) < ((KEY_DIR_1)) * all_chr_soubi_chk(app, 71, 1))
            {
                cnt = mon_lvl + 1;
            }
            if (((int)(srnd(app) % 0x64)) < ((KEY_DIR_16)) * all_chr_soubi_chk(app, 108, 1))
            {
                cnt = mon_lvl + 1;
            }
            else if (((int)(srnd(app) % (0x64))) < ((KEY_DIR_1)) * all_chr_soubi_chk(app, SYS_KEY_BUTTON_ON, 1))
            {
                cnt = mon_lvl + 1;
            }
        }
        else
        {
            // A threshold of -200 means no roll from srnd % 0x64 can be below it or below cnt + 2.
            cnt = -200;
        }
        // On a retry, the roll is set just under or just above the threshold, so the earlier
        // preemptive or ambush result repeats.
        if (app.btl_retry_flg != 0)
        {
            if (app.sensei_flg != false)
            {
                mon_lvl = cnt - 1;
            }
            else if (app.fuiuchi_flg != false)
            {
                mon_lvl = cnt + 1;
            }
        }
        if (mon_lvl < cnt)
        {
            btl_que_tbl_set(app, (int)(1));
            if (japan)
            {
                btl_msg_log_set(app, string.Empty, "先制攻撃！", 0x14);
            }
            else
            {
                btl_msg_log_set(app, string.Empty, "Preemptive strike!", KEY_DIR_6);
            }
            app.sensei_flg = true;
        }
        else if (mon_lvl < cnt + 2 && app.big_emy_flg == false)
        {
            btl_que_tbl_set(app, (int)(2));
            if (japan)
            {
                btl_msg_log_set(app, string.Empty, "不意をつかれた！", 0x14);
            }
            else
            {
                btl_msg_log_set(app, string.Empty, "Caught off guard!", KEY_DIR_6);
            }
            app.fuiuchi_flg = true;
        }
        else
        {
            btl_que_tbl_set(app, (int)(0));
        }
        act_tbl_copy(app);
        for (i = 0; i < app.btl_ply_max; i++)
        {
            // Members with equipment 0x105 get their action counter set to 0.
            if (chr_soubi_chk(app, i, (1*0x100) + 0x05) != 0)
            {
                app.btl_act_que_time_cnt[i] = 0;
            }
            // Members with any status in mask 0x9f00, or with HP under a fifth of max, play
            // animation 0x07. With a max of 500, HP 99 qualifies.
            if ((app.btl_chr_stat[i] & (0x9f00)) != 0 || app.btl_chr_hp[i] < app.btl_chr_hp_max[i] / 5)
            {

                btl_animation_req(app.scr_hensu[269 + i], 0x07, 0, 0);
            }
        }
        app.result_start_flg = false;
        app.btl_menu_move_time = 0;
        app.btl_pha = 0x00;
        // At 16 or more, the battle resolves at once. Every enemy gets death state 1, treasure and
        // messages are cleared, phase 5 is set, and all four reward rates become 1.
        if (app.btl_short_cut_num >= 16)
        {
            btl_data_ini(app);
            for (i = app.btl_ply_max; i < app.btl_chr_max; i++)
            {
                btl_death_set(app, i, 1);
                app.btl_chr_flg[i] &= (int)(~(32));
            }
            app.btldeathTime = 0x00;
            shared_data.btl_scr_ofs_x = (short)(0);
            shared_data.btl_scr_ofs_spd = 0;
            app.btl_pha = 5;
            btl_msg_log_clear(app);
            app.kibako_set_flg = false;
            app.kibako_open_flg = false;
            app.takara_num = 0;
            app.sftKeyChg2 = 0;
            {
                byte c2;
                c2 = (byte)(1);
                app.get_exp_late2 = app.get_gold_late2 = app.get_exp_late = app.get_gold_late = (sbyte)(c2);
            }
            
        }
        else if (app.sensei_flg != false)
        {
            // On a preemptive strike, only the first member with equipment 0x73 gets the raise and
            // message, because the loop then breaks.
            for (i = 0; i < app.btl_ply_max; i++)
            {
                if (chr_soubi_chk(app, (int)(i), 0x73) != 0)
                {
                    para_all_up_set(app, (i), 50, (0x5));
                    item_kouka_msg_set(app, 0x73, (0x1));
                    break;
                }
            }
        }

        // Waits and the resource-unload request are set before gamPha moves to 0x4d. Then the
        // screen is filled and the loading display is drawn.
        app.sync_time = 80;
        app.command_ini_wait_time = 0x4;
        GSYS.res_unload_req_flg = 1;
        app.gamPha = 0x4d;
        __setColor(app, 0);
        _fillRect(0, 0, 960, 640);
        draw_now_loading(app, app.sysTim, icade_col_par_get());

        if (app.scr_hensu[317] == 181 || app.scr_hensu[317] == 193 || app.scr_hensu[317] == 219)
        {
            // For these three values, boss part transforms are cached, but only when object 8
            // exists.
            if(GSYS.cobj_data_obj[8]!=null)
            app.lboss_trans = GSYS.cobj_data_obj[8].GetComponentsInChildren<Transform>();
        }
    }
}
