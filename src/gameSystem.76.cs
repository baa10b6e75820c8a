/*
 * Battle helpers for a partial game-system class that read and write the shared GameLib state
 * passed in as app. Indices below app.btl_ply_max are party members, and higher indices are
 * enemies whose table slot is the index minus btl_ply_max. The code builds enemy display names
 * with size, metal and leader wording. It decides whether a normal attack can reach a target from
 * its area and position, and runs one steal attempt that fills the next steal message and item
 * slot. It also sets up a normal attack (targets, approach movement, animations, per-target hit
 * checks, equipment-triggered extra effects), staggers per-target wait times, and returns a 0/1
 * result for the selected command.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.Profiling;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public partial class gameSystem
{
    /// <summary>
    /// Builds the display name for combatant idx, and party indices return an empty string. The
    /// enemy slot is idx - btl_ply_max, so with btl_ply_max 4 the enemy in slot 0 is idx 4. A
    /// nonzero mode allows the level suffix.
    /// </summary>
    private string emy_name_get_sub(GameLib app, int idx, int mode)
    {
        string txt = string.Empty;
        if (idx >= app.btl_ply_max)
        {
            // Size and metal words come from btl_chr_flg2 only while btl_esc_flg is set. Bit 22
            // wins over bit 24 because of the else-if, and bit 27 is added on top of either.
            if (app.btl_esc_flg)
            {
                if (japan)
                {
                    if ((app.btl_chr_flg2[idx] & (1 << 22)) != 0) txt = "デカ";
                    else if ((app.btl_chr_flg2[idx] & (1 << 24)) != 0) txt = "ミニ";
                    // The Japanese text appends the bit-27 word after the size word instead of
                    // putting it in front.
                    if ((app.btl_chr_flg2[idx] & (1 << 27)) != 0) txt += "かちん";
                }
                else
                {
                    if ((app.btl_chr_flg2[idx] & (1 << 22)) != 0) txt = "Titan ";
                    else if ((app.btl_chr_flg2[idx] & (1 << 24)) != 0) txt = "Dwarf ";
                    // English puts Metal in front, so bits 24 and 27 give "Metal Dwarf ". The
                    // trailing space separates the prefix from the name appended next.
                    if ((app.btl_chr_flg2[idx] & (1 << 27)) != 0) txt = "Metal " + txt;
                }
            }
            // Enemy numbers 340 to 345 use a box-name table indexed from 0 (enemy 342 uses entry
            // 2) while kibako_open_chr_flg for that slot is false. Once it is set, and for all
            // other numbers, the name comes from btl_mon_name.
            if (app.btl_emy_no[idx - app.btl_ply_max] >= 340 && app.btl_emy_no[idx - app.btl_ply_max] < 346 && !app.kibako_open_chr_flg[idx - app.btl_ply_max])
            {
                if (japan)
                {
                    txt += hako_name_tbl[app.btl_emy_no[idx - app.btl_ply_max] - 340];
                }
                else
                {
                    txt += e_hako_name_tbl[app.btl_emy_no[idx - app.btl_ply_max] - 340];
                }
            }
            else
            {
                txt += app.btl_mon_name[idx - app.btl_ply_max];
            }
            // The level suffix is added only when mode is nonzero and both the scr_hensu[317] and
            // enemy-number conditions hold. The shown level is btl_toppa_klv plus one, formatted
            // by get_str_large_num.
            if (mode != 0)
            {
                if (app.scr_hensu[317] == 999 || app.scr_hensu[317] == 999 || app.scr_hensu[317] == 999 || app.scr_hensu[317] == 999)
                {
                    if (app.btl_emy_no[idx - app.btl_ply_max] != 999 && app.btl_emy_no[idx - app.btl_ply_max] != 999 && app.btl_emy_no[idx - app.btl_ply_max] != 999 && app.btl_emy_no[idx - app.btl_ply_max] != 999)
                    {
                        txt = txt + "Ｌｖ" + get_str_large_num(app, app.btl_toppa_klv + 1, 1);
                    }
                }
            }
            // Bit 26 is applied last, so in English the result reads "Leader Metal Titan "
            // followed by the name. In Japanese the word is appended after the level instead.
            if ((app.btl_chr_flg2[idx] & (1 << 26)) != 0)
            {
                if (japan)
                {
                    txt += "隊長";
                }
                else
                {
                    txt = "Leader " + txt;
                }
            }
        }
        return (txt);
    }
    /// <summary>
    /// Returns 100 when chr_soubi_chk reports equipment 278 on character idx, otherwise 0.
    /// </summary>
    private int datk_rand_get(GameLib app, int idx)
    {
        int num = 0;
        if (chr_soubi_chk(app, idx, 278) != 0)
        {
            num = 100;
        }
        return (num);
    }
    /// <summary>
    /// Returns 1 when target tag can be hit by the normal attack of the character at the head of
    /// btl_act_que_tbl, otherwise 0.
    /// </summary>
    private int btl_atk_chk(GameLib app, int tag)
    {
        int ret = 0;
        int attack_hani;
        // The range-changing equipment value counts only when btl_com_dat is 1. Any other command
        // forces 0, so reach is judged by position and area alone.
        attack_hani = atk_hani_chg_soubi_chk(app, app.btl_act_que_tbl[0], -1);
        if (app.btl_com_dat != 1)
        {
            attack_hani = 0;
        }
        // A party target is reachable unless btl_chr_flg has one of the bits in 0x10A0000. With
        // such a bit set, it falls through to the same position rules as an enemy.
        if (tag < app.btl_ply_max && (app.btl_chr_flg[tag] & 0x10A0000) == 0)
        {
            ret = 1;
        }
        else
        {
            // The target is reachable when its position is 0, or the attacker's range value is 1
            // or 2, or it is an enemy whose monster_dat_tbl column 1 is 2.
            if (app.btl_chr_pos[tag] == 0 || attack_hani == 1 || attack_hani == 2 || (tag >= app.btl_ply_max && app.monster_dat_tbl[tag - app.btl_ply_max][1] == 2))
            {
                ret = 1;
            }
            else
            {
                // Otherwise reach depends on the area grid. Area 7 or more needs area minus 3
                // empty per area_chr_chk, and area 10 or more also needs area minus 6 empty. For
                // example, area 11 checks areas 8 and 5, area 8 checks only 5, and areas below 7
                // stay unreachable.
                if (app.btl_chr_area[tag] >= 7 && area_chr_chk(app, app.btl_chr_area[tag] - 3, 0) == 0)
                {
                    if (app.btl_chr_area[tag] < 10 || area_chr_chk(app, app.btl_chr_area[tag] - 6, 0) == 0)
                    {
                        ret = 1;
                    }
                }
            }
        }
        return (ret);
    }
    /// <summary>
    /// Counts rows for the obtained-item list. The inner loop has no body, so j always ends at -1
    /// and every item adds one row. The final check adds one more row for a non-empty list, so 3
    /// items give 4 and 0 items give 0.
    /// </summary>
    private int get_item_draw_height(GameLib app)
    {
        int i;
        int j;
        int height = 0;
        for (i = 0; i < app.get_item_cnt; i++)
        {
            for (j = i - 1; j >= 0; j--)
            {
            };
            if (j < 0)
            {
                height++;
            }
        }
        if (app.get_item_cnt > 0)
        {
            height++;
        }
        return (height);
    }
    /// <summary>
    /// Performs one steal attempt with the current skill (skillIdxSta) against idx. The result goes
    /// into steal_item_no and steal_msg at steal_msg_idx, then the index advances. Per-enemy
    /// steal_end_chk flags mark which of the three item columns 16, 17 and 18 of monster_dat_tbl
    /// are used up, and -1 in a column means no item.
    /// </summary>
    private void skill_steal_set(GameLib app, int idx)
    {
        // ran_chk is the percent chance that the attempt succeeds at all. A skill column 13 value
        // of 99 raises it from 80 to 100.
        int ran_chk = 80;
        int i;
        int j;
        int k;
        int steal_per = 95;
        int rare_flg = 0;
        // j is 1, so the loop body runs once per call.
        j = 0 + 1;
        if (this.skill_data_tbl[app.skillIdxSta][13] == 99)
        {
            ran_chk = 100;
        }
        for (i = 0; i < j; i++)
        {
            // At most 12 results are recorded. Once steal_msg_idx reaches 12 the call changes
            // nothing.
            if (app.steal_msg_idx < 12)
            {
                if (idx >= app.btl_ply_max)
                {
                    // A -1 in column 18 clears the third done flag. As a result, the check below
                    // always finds a false flag for such an enemy, and the later pick still skips
                    // column 18 because it holds -1.
                    if (app.monster_dat_tbl[idx - app.btl_ply_max][18] == -1)
                    {
                        app.steal_end_chk[idx - app.btl_ply_max][2] = false;
                    }
                    // The steal proceeds while at least one of the three done flags is false.
                    // Otherwise the else branch writes a nothing-to-steal message.
                    if (!app.steal_end_chk[idx - app.btl_ply_max][0] || !app.steal_end_chk[idx - app.btl_ply_max][1] || !app.steal_end_chk[idx - app.btl_ply_max][2])
                    {
                        if (this.skill_data_tbl[app.skillIdxSta][12] == 2)
                        {
                            steal_per = 91;
                        }
                        // The first roll is checked against ran_chk. On failure, the else branch
                        // writes a failed or nothing-to-steal message without touching
                        // steal_item_no.
                        if ((this.srnd(app) % 100) < ran_chk)
                        {
                            k = this.srnd(app) % 100;
                            // -1 means nothing was taken. Each pick below overwrites it only when
                            // its column holds an item and its done flag is false, so a roll that
                            // lands on an empty or used column ends as a failed steal.
                            app.steal_item_no[app.steal_msg_idx] = -1;
                            // The second roll k and skill column 12 choose the column. Value 0
                            // always tries 16. Value 1 tries 16 on k below 80, 17 on k from 80 to
                            // 94, and 18 on k from 95 to 99. Value 2 tries 17 on k below 91, else
                            // 18. Value 3 always tries 17. Other values try 17 on k below 95, else
                            // 18.
                            if (k < 80 || this.skill_data_tbl[app.skillIdxSta][12] == 0)
                            {
                                if (this.skill_data_tbl[app.skillIdxSta][12] < 2)
                                {
                                    if (!app.steal_end_chk[idx - app.btl_ply_max][0] && app.monster_dat_tbl[idx - app.btl_ply_max][16] != -1)
                                    {
                                        app.steal_item_no[app.steal_msg_idx] = (short)app.monster_dat_tbl[idx - app.btl_ply_max][16];
                                        app.steal_end_chk[idx - app.btl_ply_max][0] = true;
                                        // rare_flg records which column supplied the item (0, 1 or
                                        // 2) and is passed to btl_wep_get when the item is a
                                        // weapon.
                                        rare_flg = 0;
                                        // efe_pos_set must fill efe_pos for idx before
                                        // effect_request reads it. The three columns request
                                        // effects 254, 255 and 256 respectively.
                                        efe_pos_set(app, idx, 0);
                                        effect_request(254, app.efe_pos[0], app.efe_pos[1], app.efe_pos[2], idx + 1, 0, btl_efe_size_get(app, idx), tag_pos_vec_get(app, idx), tag_pos_vec_get(app, idx));
                                    }
                                    // This jump skips the column 17/18 choice, so a low roll on a
                                    // column-16 skill never falls back to another column even when
                                    // column 16 gave nothing.
                                    goto L0;
                                }
                            }
                            if (k < steal_per || this.skill_data_tbl[app.skillIdxSta][12] == 3)
                            {
                                if (!app.steal_end_chk[idx - app.btl_ply_max][1] && app.monster_dat_tbl[idx - app.btl_ply_max][17] != -1)
                                {
                                    app.steal_item_no[app.steal_msg_idx] = (short)app.monster_dat_tbl[idx - app.btl_ply_max][17];
                                    app.steal_end_chk[idx - app.btl_ply_max][1] = true;
                                    rare_flg = 1;
                                    efe_pos_set(app, idx, 0);
                                    effect_request(255, app.efe_pos[0], app.efe_pos[1], app.efe_pos[2], idx + 1, 0, btl_efe_size_get(app, idx), tag_pos_vec_get(app, idx), tag_pos_vec_get(app, idx));
                                }
                            }
                            else
                            {
                                if (!app.steal_end_chk[idx - app.btl_ply_max][2] && app.monster_dat_tbl[idx - app.btl_ply_max][18] != -1)
                                {
                                    app.steal_item_no[app.steal_msg_idx] = (short)app.monster_dat_tbl[idx - app.btl_ply_max][18];
                                    app.steal_end_chk[idx - app.btl_ply_max][2] = true;
                                    rare_flg = 2;
                                    efe_pos_set(app, idx, 0);
                                    effect_request(256, app.efe_pos[0], app.efe_pos[1], app.efe_pos[2], idx + 1, 0, btl_efe_size_get(app, idx), tag_pos_vec_get(app, idx), tag_pos_vec_get(app, idx));
                                }
                            }
                        L0:
                            ;
                            if (app.steal_item_no[app.steal_msg_idx] != -1)
                            {
                                // Item numbers 60 to 179 are weapons, created through btl_wep_get
                                // only while the weapon count is below the carry limit. The
                                // message then names the new weapon by its stored index. Other
                                // numbers go into normal stock through item_chk while fewer than
                                // 99 are held.
                                if (app.steal_item_no[app.steal_msg_idx] >= 60 && app.steal_item_no[app.steal_msg_idx] < 180)
                                {
                                    if (get_have_wep_num(app) < get_now_wep_have_max(app))
                                    {
                                        app.steal_wep_set_idx[app.steal_msg_idx] = (short)btl_wep_get(app, app.steal_item_no[app.steal_msg_idx], app.btl_emy_lv[idx - app.btl_ply_max], rare_flg);
                                        if (japan)
                                        {
                                            app.steal_msg[app.steal_msg_idx] = string.Format("{0}を盗んだ", get_have_wep_name_code(app, app.steal_wep_set_idx[app.steal_msg_idx], 0));
                                        }
                                        else
                                        {
                                            app.steal_msg[app.steal_msg_idx] = string.Format("{0} stealed!", get_have_wep_name_code(app, app.steal_wep_set_idx[app.steal_msg_idx], 0));
                                        }
                                        // Counter 1073 is incremented only on a successful weapon
                                        // steal. Normal item steals leave it unchanged.
                                        Update_Counter(app, 1073, 1);
                                    }
                                    else
                                    {
                                        if (japan)
                                        {
                                            // When the weapon cannot be carried, nothing is added
                                            // to the inventory. Only the message is set, using the
                                            // plain item name table.
                                            app.steal_msg[app.steal_msg_idx] = string.Format("{0}を盗んだが持ちきれない", item_nam_tbl[ app.steal_item_no[app.steal_msg_idx]]);
                                        }
                                        else
                                        {
                                            app.steal_msg[app.steal_msg_idx] = string.Format("Stole {0}, but cannot carry anymore...", e_item_nam_tbl[ app.steal_item_no[app.steal_msg_idx]]);
                                        }
                                    }
                                }
                                else
                                {
                                    if (get_have_item_num(app, app.steal_item_no[app.steal_msg_idx], 0) < 99)
                                    {
                                        item_chk(app, app.steal_item_no[app.steal_msg_idx], 1);
                                        // Skill column 8 equal to 204 switches every message from
                                        // stealing to dropping wording. The inventory handling is
                                        // the same either way.
                                        if (this.skill_data_tbl[app.skillIdxSta][8] == 204)
                                        {
                                            if (japan)
                                            {
                                                app.steal_msg[app.steal_msg_idx] = string.Format("{0}を落とした", item_nam_tbl[ app.steal_item_no[app.steal_msg_idx]]);
                                            }
                                            else
                                            {
                                                app.steal_msg[app.steal_msg_idx] = string.Format("{0} dropped!", e_item_nam_tbl[ app.steal_item_no[app.steal_msg_idx]]);
                                            }
                                        }
                                        else
                                        {
                                            if (japan)
                                            {
                                                app.steal_msg[app.steal_msg_idx] = string.Format("{0}を盗んだ", item_nam_tbl[ app.steal_item_no[app.steal_msg_idx]]);
                                            }
                                            else
                                            {
                                                app.steal_msg[app.steal_msg_idx] = string.Format("{0} stealed!", e_item_nam_tbl[ app.steal_item_no[app.steal_msg_idx]]);
                                            }
                                        }
                                    }
                                    else
                                    {
                                        if (japan)
                                        {
                                            if (this.skill_data_tbl[app.skillIdxSta][8] == 204)
                                            {
                                                app.steal_msg[app.steal_msg_idx] = string.Format("{0}を落としたが持ちきれない", item_nam_tbl[ app.steal_item_no[app.steal_msg_idx]]);
                                            }
                                            else
                                            {
                                                app.steal_msg[app.steal_msg_idx] = string.Format("{0}を盗んだが持ちきれない", item_nam_tbl[ app.steal_item_no[app.steal_msg_idx]]);
                                            }
                                        }
                                        else
                                        {
                                            if (this.skill_data_tbl[app.skillIdxSta][8] == 204)
                                            {
                                                app.steal_msg[app.steal_msg_idx] = string.Format("{0} dropped, but cannot carry anymore...", e_item_nam_tbl[ app.steal_item_no[app.steal_msg_idx]]);
                                            }
                                            else
                                            {
                                                app.steal_msg[app.steal_msg_idx] = string.Format("Stole {0}, but cannot carry anymore...", e_item_nam_tbl[ app.steal_item_no[app.steal_msg_idx]]);
                                            }
                                        }
                                    }
                                }
                            }
                            else
                            {
                                // The roll succeeded but no column gave an item. If the enemy has
                                // any item at all, the message says the attempt failed; otherwise
                                // it says the enemy has nothing.
                                if (app.monster_dat_tbl[idx - app.btl_ply_max][16] != -1 || app.monster_dat_tbl[idx - app.btl_ply_max][17] != -1 || app.monster_dat_tbl[idx - app.btl_ply_max][18] != -1)
                                {
                                    if (japan)
                                    {
                                        if (this.skill_data_tbl[app.skillIdxSta][8] == 204)
                                        {
                                            app.steal_msg[app.steal_msg_idx] = string.Format("{0}は落とさなかった", emy_name_get(app, idx));
                                        }
                                        else
                                        {
                                            app.steal_msg[app.steal_msg_idx] = string.Format("{0}から盗めなかった", emy_name_get(app, idx));
                                        }
                                    }
                                    else
                                    {
                                        if (this.skill_data_tbl[app.skillIdxSta][8] == 204)
                                        {
                                            app.steal_msg[app.steal_msg_idx] = string.Format("{0} did not drop anything...", emy_name_get(app, idx));
                                        }
                                        else
                                        {
                                            app.steal_msg[app.steal_msg_idx] = string.Format("Could not steal from {0}...", emy_name_get(app, idx));
                                        }
                                    }
                                }
                                else
                                {
                                    if (japan)
                                    {
                                        if (this.skill_data_tbl[app.skillIdxSta][8] == 204)
                                        {
                                            app.steal_msg[app.steal_msg_idx] = string.Format("{0}は落とす物がない", emy_name_get(app, idx));
                                        }
                                        else
                                        {
                                            app.steal_msg[app.steal_msg_idx] = string.Format("{0}は盗める物がない", emy_name_get(app, idx));
                                        }
                                    }
                                    else
                                    {
                                        if (this.skill_data_tbl[app.skillIdxSta][8] == 204)
                                        {
                                            app.steal_msg[app.steal_msg_idx] = string.Format("{0} has no drop items...", emy_name_get(app, idx));
                                        }
                                        else
                                        {
                                            app.steal_msg[app.steal_msg_idx] = string.Format("{0} has no items to steal...", emy_name_get(app, idx));
                                        }
                                    }
                                }
                            }
                        }
                        else
                        {
                            // After a failed first roll, an enemy whose three columns are all -1
                            // gets every done flag set. Later attempts then go straight to the
                            // nothing-to-steal branch.
                            if (app.monster_dat_tbl[idx - app.btl_ply_max][16] == -1 && app.monster_dat_tbl[idx - app.btl_ply_max][17] == -1 && app.monster_dat_tbl[idx - app.btl_ply_max][18] == -1)
                            {
                                app.steal_end_chk[idx - app.btl_ply_max][0] = true;
                                app.steal_end_chk[idx - app.btl_ply_max][1] = true;
                                app.steal_end_chk[idx - app.btl_ply_max][2] = true;
                                if (japan)
                                {
                                    if (this.skill_data_tbl[app.skillIdxSta][8] == 204)
                                    {
                                        app.steal_msg[app.steal_msg_idx] = string.Format("{0}は落とす物がない", emy_name_get(app, idx));
                                    }
                                    else
                                    {
                                        app.steal_msg[app.steal_msg_idx] = string.Format("{0}は盗める物がない", emy_name_get(app, idx));
                                    }
                                }
                                else
                                {
                                    if (this.skill_data_tbl[app.skillIdxSta][8] == 204)
                                    {
                                        app.steal_msg[app.steal_msg_idx] = string.Format("{0} has no drop items...", emy_name_get(app, idx));
                                    }
                                    else
                                    {
                                        app.steal_msg[app.steal_msg_idx] = string.Format("{0} has no items to steal...", emy_name_get(app, idx));
                                    }
                                }
                            }
                            else
                            {
                                if (japan)
                                {
                                    if (this.skill_data_tbl[app.skillIdxSta][8] == 204)
                                    {
                                        app.steal_msg[app.steal_msg_idx] = string.Format("{0}は落とさなかった", emy_name_get(app, idx));
                                    }
                                    else
                                    {
                                        app.steal_msg[app.steal_msg_idx] = string.Format("{0}から盗めなかった", emy_name_get(app, idx));
                                    }
                                }
                                else
                                {
                                    if (this.skill_data_tbl[app.skillIdxSta][8] == 204)
                                    {
                                        app.steal_msg[app.steal_msg_idx] = string.Format("{0} did not drop anything...", emy_name_get(app, idx));
                                    }
                                    else
                                    {
                                        app.steal_msg[app.steal_msg_idx] = string.Format("Could not steal from {0}...", emy_name_get(app, idx));
                                    }
                                }
                            }
                        }
                    }
                    else
                    {
                        if (japan)
                        {
                            if (this.skill_data_tbl[app.skillIdxSta][8] == 204)
                            {
                                app.steal_msg[app.steal_msg_idx] = string.Format("{0}は落とす物がない", emy_name_get(app, idx));
                            }
                            else
                            {
                                app.steal_msg[app.steal_msg_idx] = string.Format("{0}は盗める物がない", emy_name_get(app, idx));
                            }
                        }
                        else
                        {
                            if (this.skill_data_tbl[app.skillIdxSta][8] == 204)
                            {
                                app.steal_msg[app.steal_msg_idx] = string.Format("{0} has no drop items...", emy_name_get(app, idx));
                            }
                            else
                            {
                                app.steal_msg[app.steal_msg_idx] = string.Format("{0} has no items to steal...", emy_name_get(app, idx));
                            }
                        }
                    }
                }
                else
                {
                    // A party-member target gets a fixed refusal message and no item.
                    if (japan)
                    {
                        app.steal_msg[app.steal_msg_idx] = "仲間から盗むなんてとんでもない！";
                    }
                    else
                    {
                        app.steal_msg[app.steal_msg_idx] = "What kind of dolt steals from a companion?!";
                    }
                }
                // The index advances after every outcome, including refusals and failures, so each
                // call fills a new message slot.
                app.steal_msg_idx++;
            }
        }
    }
    /// <summary>
    /// Clears the hit and critical flags for all 12 combatant slots before a normal attack fills
    /// them per target.
    /// </summary>
    private void nor_atk_flg_reset(GameLib app)
    {
        int i;
        for (i = 0; i < 12; i++)
        {
            app.nor_atk_hit_flg[i] = false;
            app.nor_atk_cri_flg[i] = false;
        }
    }
    /// <summary>
    /// Sets up one normal attack by act_chr_idx aimed at tag_idx and returns tag_idx unchanged. It
    /// resets targets, picks a range from equipment, and fills btl_tag_set_tbl through
    /// skl_target_set. It then moves the attacker for a single enemy target, queues animations,
    /// runs atk_hit_chk per target, and may add one equipment-triggered extra effect.
    /// </summary>
    private int nor_atk_tag_set(GameLib app, int act_chr_idx, int tag_idx)
    {
        int i;
        int j;
        // Entry 0 is the first animation. For i from 1 to 4, entries 2i and 2i+1 give the
        // animation id and the last argument of btl_animation_req2, so i 1 uses 10 and 10 and i 4
        // uses 0 and 30. Entry 1 is never read.
        int[] animation = new int[10] { 13, 0, 10, 10, 11, 15, 12, 18, 0, 30 };
        int atk_hani;
        btl_target_reset(app);
        atk_hani = 0;
        // The equipment checks are tried in the order 1, 0, 2, and the first match gives range 12,
        // 7 or 10. With no match, skl_target_set receives range 0.
        if (atk_hani_chg_soubi_chk(app, app.btl_act_que_tbl[0], 1) != 0)
        {
            atk_hani = 12;
        }
        else
        {
            if (atk_hani_chg_soubi_chk(app, app.btl_act_que_tbl[0], 0) != 0)
            {
                atk_hani = 7;
            }
            else
            {
                if (atk_hani_chg_soubi_chk(app, app.btl_act_que_tbl[0], 2) != 0)
                {
                    atk_hani = 10;
                }
            }
        }
        skl_target_set(app, tag_idx, atk_hani);
        // If there is not exactly one target, the attack wait is zeroed and no movement is queued.
        // With one target, movement is queued only when a party member attacks an enemy.
        if (app.tag_set_idx_max != 1)
        {
            app.atk_btl_wait = 0;
        }
        else
        {
            if (app.btl_tag_set_tbl[0] >= app.btl_ply_max && act_chr_idx < app.btl_ply_max)
            {
                // Enemy scene objects are at cobj_data_obj index 8 plus the enemy slot. The
                // attacker's object index is read from scr_hensu at 269 plus the queue head.
                UnityEngine.Vector3 vc1 = GSYS.cobj_data_obj[8 + app.btl_tag_set_tbl[0] - app.btl_ply_max].transform.position;
                UnityEngine.Vector3 vc = GSYS.cobj_data_obj[0 + (app.scr_hensu[269 + app.btl_act_que_tbl[0]])].transform.position;
                if (app.scr_hensu[317] != 181 && app.scr_hensu[317] != 193 && app.scr_hensu[317] != 219)
                {
                    // The stop point is shifted 1.5 along z unless scr_hensu[317] is 181, 193 or
                    // 219.
                    vc1.z = vc1.z + 1.5f;
                }
                // The stop x is 1 unit plus a width-based offset before the enemy. width*105/100
                // is integer math before the float division by 200, so width 100 gives 105/200 =
                // 0.525 and a total shift of 1.525.
                vc1.x = vc1.x - 1.0f - (app.btl_chr_width[app.btl_tag_set_tbl[0]] * 105 / 100 / 200.0f);
                // Two moves are queued: out to the stop point with last argument 0, then back to
                // the attacker's starting position with last argument 30.
                btl_chr_trans_req_set(app, app.btl_act_que_tbl[0], vc1, 10.0f, app.atk_btl_wait, 0);
                btl_chr_trans_req_set(app, app.btl_act_que_tbl[0], vc, 10.0f, app.atk_btl_wait, 30);
            }
        }
        // The five-step sequence plays only when btl_auto_flg_chg_chk_flg is false, sys_save[22]
        // is 1 and auto battle is off. The same three-part test gates every effect_request below,
        // while hit checks, flags and messages run either way.
        if (!app.btl_auto_flg_chg_chk_flg && app.sys_save[22] == 1 && !app.btl_auto_flg)
        {
            i = 0;
            for (; i < 5; i++)
            {
                if (i == 0)
                {
                    btl_animation_req(app.scr_hensu[269 + act_chr_idx], animation[i], 0.0f, 0);
                }
                else
                {
                    btl_animation_req2(app, app.scr_hensu[269 + act_chr_idx], animation[2 * i], 0.0f, 0, animation[2 * i + 1]);
                }
            }
        }
        else
        {
            // The shorter sequence plays animations 11, 12 and 0, with last arguments 3 and 10 on
            // the two queued ones.
            btl_animation_req(app.scr_hensu[269 + act_chr_idx], 11, 0.0f, 0);
            btl_animation_req2(app, app.scr_hensu[269 + act_chr_idx], 12, 0.0f, 0, 3);
            btl_animation_req2(app, app.scr_hensu[269 + act_chr_idx], 0, 0.0f, 0, 10);
        }
        i = 0;
        for (; i < app.tag_set_idx_max; i++)
        {
            // Slots holding -1 are skipped. atk_hit_chk reports through the shared attack_hit_flg,
            // so its value is copied into nor_atk_hit_flg at once, before the next target's check
            // overwrites it.
            if (app.btl_tag_set_tbl[i] != -1)
            {
                atk_hit_chk(app, act_chr_idx, app.btl_tag_set_tbl[i], 0);
                app.nor_atk_hit_flg[app.btl_tag_set_tbl[i]] = app.attack_hit_flg;
                app.battle_efe_idx = (short)btl_nor_atk_efe_set(app, act_chr_idx, app.btl_tag_set_tbl[i] + 1, 0);
                // A roll below KEY_DIR_19 out of 100 allows one extra effect. Because of the
                // else-if chain, only the first equipped match in the order 79, 80, 113/140, 139,
                // 144, 169, 170 fires.
                if (srnd(app) % 100 < KEY_DIR_19)
                {
                    if (chr_soubi_chk(app, act_chr_idx, 79) != 0)
                    {
                        if (!app.btl_auto_flg_chg_chk_flg && app.sys_save[22] == 1 && !app.btl_auto_flg)
                        {
                            efe_pos_set(app, app.btl_tag_set_tbl[i], 0);
                            app.battle_efe_idx = (short)effect_request(5, app.efe_pos[0], app.efe_pos[1], app.efe_pos[2], app.btl_tag_set_tbl[i] + 1, 30, btl_efe_size_get(app, app.btl_tag_set_tbl[i]), tag_pos_vec_get(app, act_chr_idx), tag_pos_vec_get(app, tag_idx));
                        }
                        // Each branch sets fa_tuika_dam_flg, queues the item's effect message and
                        // overwrites the shared skillIdxSta with a fixed index (1, 5, 16, 13, 18,
                        // 22 or 24 by item). Any later code reading skillIdxSta sees that value.
                        app.fa_tuika_dam_flg = true;
                        item_kouka_msg_set(app, 79, 1);
                        app.skillIdxSta = 1;
                    }
                    else if (chr_soubi_chk(app, act_chr_idx, 80) != 0)
                    {
                        if (!app.btl_auto_flg_chg_chk_flg && app.sys_save[22] == 1 && !app.btl_auto_flg)
                        {
                            efe_pos_set(app, app.btl_tag_set_tbl[i], 0);
                            app.battle_efe_idx = (short)effect_request(468, app.efe_pos[0], app.efe_pos[1], app.efe_pos[2], app.btl_tag_set_tbl[i] + 1, 30, btl_efe_size_get(app, app.btl_tag_set_tbl[i]), tag_pos_vec_get(app, act_chr_idx), tag_pos_vec_get(app, tag_idx));
                        }
                        app.fa_tuika_dam_flg = true;
                        item_kouka_msg_set(app, 80, 1);
                        app.skillIdxSta = 5;
                    }
                    else if (chr_soubi_chk(app, act_chr_idx, 113) != 0 || chr_soubi_chk(app, act_chr_idx, 140) != 0)
                    {
                        if (!app.btl_auto_flg_chg_chk_flg && app.sys_save[22] == 1 && !app.btl_auto_flg)
                        {
                            efe_pos_set(app, app.btl_tag_set_tbl[i], 0);
                            app.battle_efe_idx = (short)effect_request(23, app.efe_pos[0], app.efe_pos[1], app.efe_pos[2], app.btl_tag_set_tbl[i] + 1, 30, btl_efe_size_get(app, app.btl_tag_set_tbl[i]), tag_pos_vec_get(app, act_chr_idx), tag_pos_vec_get(app, tag_idx));
                        }
                        app.fa_tuika_dam_flg = true;
                        // Either 113 or 140 enables this branch. When both are equipped, the
                        // message names 113.
                        if (chr_soubi_chk(app, act_chr_idx, 113) != 0)
                        {
                            item_kouka_msg_set(app, 113, 1);
                        }
                        else
                        {
                            item_kouka_msg_set(app, 140, 1);
                        }
                        app.skillIdxSta = 16;
                    }
                    else if (chr_soubi_chk(app, act_chr_idx, 139) != 0)
                    {
                        if (!app.btl_auto_flg_chg_chk_flg && app.sys_save[22] == 1 && !app.btl_auto_flg)
                        {
                            efe_pos_set(app, app.btl_tag_set_tbl[i], 0);
                            app.battle_efe_idx = (short)effect_request(18, app.efe_pos[0], app.efe_pos[1], app.efe_pos[2], app.btl_tag_set_tbl[i] + 1, 30, btl_efe_size_get(app, app.btl_tag_set_tbl[i]), tag_pos_vec_get(app, act_chr_idx), tag_pos_vec_get(app, tag_idx));
                        }
                        app.fa_tuika_dam_flg = true;
                        item_kouka_msg_set(app, 139, 1);
                        app.skillIdxSta = 13;
                    }
                    else if (chr_soubi_chk(app, act_chr_idx, 144) != 0)
                    {
                        if (!app.btl_auto_flg_chg_chk_flg && app.sys_save[22] == 1 && !app.btl_auto_flg)
                        {
                            efe_pos_set(app, app.btl_tag_set_tbl[i], 0);
                            app.battle_efe_idx = (short)effect_request(25, app.efe_pos[0], app.efe_pos[1], app.efe_pos[2], app.btl_tag_set_tbl[i] + 1, 30, btl_efe_size_get(app, app.btl_tag_set_tbl[i]), tag_pos_vec_get(app, act_chr_idx), tag_pos_vec_get(app, tag_idx));
                        }
                        app.fa_tuika_dam_flg = true;
                        item_kouka_msg_set(app, 144, 1);
                        app.skillIdxSta = 18;
                    }
                    else if (chr_soubi_chk(app, act_chr_idx, 169) != 0)
                    {
                        if (!app.btl_auto_flg_chg_chk_flg && app.sys_save[22] == 1 && !app.btl_auto_flg)
                        {
                            efe_pos_set(app, app.btl_tag_set_tbl[i], 0);
                            app.battle_efe_idx = (short)effect_request(30, app.efe_pos[0], app.efe_pos[1], app.efe_pos[2], app.btl_tag_set_tbl[i] + 1, 30, btl_efe_size_get(app, app.btl_tag_set_tbl[i]), tag_pos_vec_get(app, act_chr_idx), tag_pos_vec_get(app, tag_idx));
                        }
                        app.fa_tuika_dam_flg = true;
                        item_kouka_msg_set(app, 169, 1);
                        app.skillIdxSta = 22;
                    }
                    else if (chr_soubi_chk(app, act_chr_idx, 170) != 0)
                    {
                        // skillIdxSta is set before the call because skl_atk_num_get reads it to
                        // produce tuika_dam_num. That count also sets how many effect 32 requests
                        // are queued, with timing arguments 30, 35, 40 and so on.
                        app.skillIdxSta = 24;
                        app.tuika_dam_num = (sbyte)skl_atk_num_get(app, app.skillIdxSta, app.btl_chr_hp_write[i], app.btl_chr_sp_write[i], 0);
                        if (!app.btl_auto_flg_chg_chk_flg && app.sys_save[22] == 1 && !app.btl_auto_flg)
                        {
                            efe_pos_set(app, app.btl_tag_set_tbl[i], 0);
                            for (j = 0; j < app.tuika_dam_num; j++)
                            {
                                app.battle_efe_idx = (short)effect_request(32, app.efe_pos[0], app.efe_pos[1], app.efe_pos[2], app.btl_tag_set_tbl[i] + 1, 30 + j * 5, btl_efe_size_get(app, app.btl_tag_set_tbl[i]), tag_pos_vec_get(app, act_chr_idx), tag_pos_vec_get(app, tag_idx));
                            }
                        }
                        app.fa_tuika_dam_flg = true;
                        item_kouka_msg_set(app, 170, 1);
                    }
                }
            }
        }
        // Returns the index that was passed in, not an entry from the filled target table.
        return (tag_idx);
    }
    /// <summary>
    /// Zeroes the per-slot wait times for all 12 combatant slots.
    /// </summary>
    private void tag_req_wait_reset(GameLib app)
    {
        int i;
        for (i = 0; i < 12; i++)
        {
            app.btl_req_wait_time[i] = 0;
        }
    }
    /// <summary>
    /// Assigns staggered values 6 apart in btl_req_wait_time to each targeted character on the
    /// target's side, in area order. This happens only under the same full-visual test used for
    /// attack effects; otherwise earlier wait values are kept.
    /// </summary>
    private void tag_req_wait_set(GameLib app, int tag)
    {
        int i;
        int ii;
        int j;
        int k;
        int msec = 0;
        if (!app.btl_auto_flg_chg_chk_flg && app.sys_save[22] == 1 && !app.btl_auto_flg)
        {
            i = 0;
            for (; i < 12; i++)
            {
                app.btl_req_wait_time_chk[i] = false;
            }
            // Party targets scan areas 0 to btl_ply_max - 1, and enemy targets scan areas 4 to 9.
            // For example, targets found in areas 4, 6 and 7 get waits 0, 6 and 12.
            j = 0;
            k = 0 + app.btl_ply_max;
            if (tag >= app.btl_ply_max)
            {
                j = 4;
                k = 10;
            }
            for (ii = j; ii < k; ii++)
            {
                int cha_no = area_emy_idx_get(app, ii);
                if (cha_no != -1)
                {
                    i = 0;
                    for (; i < app.tag_set_idx_max; i++)
                    {
                        // The check flag makes a character returned for more than one area, or
                        // listed twice in the table, keep its first wait. The break stops after
                        // the first table match.
                        if (app.btl_tag_set_tbl[i] == cha_no && !app.btl_req_wait_time_chk[cha_no])
                        {
                            // With at most 12 slots, the largest wait is 66, which fits the sbyte
                            // cast.
                            app.btl_req_wait_time[cha_no] = (sbyte)msec;
                            app.btl_req_wait_time_chk[cha_no] = true;
                            msec += 6;
                            break;
                        }
                    }
                }
            }
        }
    }
    /// <summary>
    /// Returns 1 by default and 0 for certain commands. skillIdxSta from 74 to 199 gives 0. For
    /// item use (selBtl 5), the item's effect flags are tested against a mask. For skills (selBtl
    /// 1, 2 or 4), the skill table values decide. Any other selBtl keeps 1.
    /// </summary>
    private int tag_emy_chr_chg_chk(GameLib app)
    {
        int ii = 1;
        if (app.skillIdxSta >= 74 && app.skillIdxSta < 200)
        {
            ii = 0;
        }
        else if (app.selBtl == 5)
        {
            // have_item_list[itemIdx] selects the item, and column 2 of its effect row is tested
            // against mask 1074987520.
            if ((item_effect_no_tbl[(int)app.have_item_list[app.itemIdx]][2] & 1074987520) != 0)
            {
                ii = 0;
            }
        }
        else if (app.selBtl == 1 || app.selBtl == 4 || app.selBtl == 2)
        {
            // For column 3 values 13, 15, 11, 8 and 6, and for value 12 with column 2 equal to 1
            // or 2, skills 30 to 73 return 0 when living_chr_get reports one or fewer. The goto
            // skips the later position check, which could otherwise reset a type-6 result to 1.
            if (this.skill_data_tbl[app.skillIdxSta][3] == 13 || this.skill_data_tbl[app.skillIdxSta][3] == 15 || this.skill_data_tbl[app.skillIdxSta][3] == 11 || this.skill_data_tbl[app.skillIdxSta][3] == 8 || this.skill_data_tbl[app.skillIdxSta][3] == 6 || (this.skill_data_tbl[app.skillIdxSta][2] == 2 && this.skill_data_tbl[app.skillIdxSta][3] == 12) || (this.skill_data_tbl[app.skillIdxSta][2] == 1 && this.skill_data_tbl[app.skillIdxSta][3] == 12))
            {
                if (living_chr_get(app, 0) <= 1)
                {
                    if (app.skillIdxSta >= 30 && app.skillIdxSta < 74)
                    {
                        ii = 0;
                        goto L0;
                    }
                }
            }
            // Any of the listed column 8 values, or column 3 equal to 2, always gives 0.
            if (this.skill_data_tbl[app.skillIdxSta][8] == 22 || this.skill_data_tbl[app.skillIdxSta][8] == 60 || this.skill_data_tbl[app.skillIdxSta][8] == 147 || this.skill_data_tbl[app.skillIdxSta][8] == 85 || this.skill_data_tbl[app.skillIdxSta][8] == 176 || this.skill_data_tbl[app.skillIdxSta][8] == 92 || this.skill_data_tbl[app.skillIdxSta][8] == 67 || this.skill_data_tbl[app.skillIdxSta][3] == 2 || this.skill_data_tbl[app.skillIdxSta][8] == 224 || this.skill_data_tbl[app.skillIdxSta][8] == 166 || this.skill_data_tbl[app.skillIdxSta][8] == 94 || this.skill_data_tbl[app.skillIdxSta][8] == 92 || this.skill_data_tbl[app.skillIdxSta][8] == 37 || this.skill_data_tbl[app.skillIdxSta][8] == 36 || this.skill_data_tbl[app.skillIdxSta][8] == 104 || this.skill_data_tbl[app.skillIdxSta][8] == 151)
            {
                ii = 0;
            }
            else
            {
                // Column 3 values 4, 5 and 6 give 0 unless some party member has position 0 and HP
                // above 0. The first such member sets 1 and ends the scan.
                if (this.skill_data_tbl[app.skillIdxSta][3] == 4 || this.skill_data_tbl[app.skillIdxSta][3] == 6 || this.skill_data_tbl[app.skillIdxSta][3] == 5)
                {
                    ii = 0;
                    int k = 0;
                    for (; k < app.btl_ply_max; k++)
                    {
                        if (app.btl_chr_pos[k] == 0 && app.btl_chr_hp[k] > 0)
                        {
                            ii = 1;
                            break;
                        }
                    }
                }
            }
        }
        L0: ;
        return (ii);
    }
}
