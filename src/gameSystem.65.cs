/*
 * Removes a character from battle and applies a numbered status change to a character. jyogai_set
 * breaks any brave pairing: btl_chr_flg2 bit 32 marks the holder, whose brave_target_idx names the
 * target, and bit 16 marks the target. It then zeroes HP, dequeues the character, updates death
 * and side counts, and logs a message chosen by the queue head. kyoutuu_stat_set either forwards a
 * parameter change to para_chg_dat_set, or runs btl_status_set and, on a hit, starts a status
 * counter and an effect. Indices below btl_ply_max are players and higher ones are monsters.
 */
using UnityEngine;

public partial class gameSystem
{
    private void jyogai_set(gameSystem.GameLib app, int idx)
    {
        if ((app.btl_chr_flg2[idx] & 32) != 0)
        {
            // idx holds the link, so only the target's bit 16 is cleared here; idx's own
            // brave_target_idx is reset further down only when idx is a player.
            app.btl_chr_flg2[(int)app.brave_target_idx[idx]] &= ~16;
        }
        else if ((app.btl_chr_flg2[idx] & 16) != 0)
        {
            int num = 0;
            // Only player slots are scanned, and the search stops at the first linked player
            // found.
            while (num < app.btl_ply_max)
            {
                if ((app.btl_chr_flg2[num] & 32) != 0 && app.brave_target_idx[num] == idx)
                {
                    app.btl_chr_flg2[num] &= -513;
                    app.btl_chr_flg[num] &= -5;
                    if (app.btl_efe_obj_id[num] != null)
                    {
                        // The effect object is destroyed and its slot nulled so the null check
                        // blocks a second Destroy; res_unload_req_flg then requests a resource
                        // unload.
                        UnityEngine.Object.Destroy(app.btl_efe_obj_id[num]);
                        app.btl_efe_obj_id[num] = null;
                        GSYS.res_unload_req_flg = 1;
                    }
                    app.btl_chr_flg2[num] &= -33;
                    app.brave_target_idx[num] = -1;
                    break;
                }
                else
                {
                    num++;
                }
            }
        }
        app.btl_chr_hp[idx] = 0;
        this.btl_que_chr_del(app, idx);
        app.btl_chr_death++;
        // A player adds to btl_ply_death and loses its formation type and brave target, while a
        // monster lowers btl_mst_max instead; with btl_ply_max 4, idx 5 takes the monster branch.
        if (idx < app.btl_ply_max)
        {
            app.btl_ply_death++;
            app.btl_jinkei_type = 0;
            app.brave_target_idx[idx] = -1;
        }
        else
        {
            app.btl_mst_max--;
        }
        // Both ANDs clear groups of btl_chr_flg bits, and bit 524288 is then set.
        app.btl_chr_flg[idx] &= 804941824;
        app.btl_chr_flg[idx] &= -1113612289;
        // -18689 is ~18688, which clears bits 256, 2048 and 16384 of btl_chr_flg2.
        app.btl_chr_flg2[idx] &= -18689;
        app.btl_chr_flg[idx] |= 524288;
        app.bcombo_ply_flg = false;
        // A player at the head of the action queue gets the active-voice Japanese message, and a
        // monster gets the passive one. The English text is the same either way, and every path
        // returns after logging.
        if (app.btl_act_que_tbl[0] < app.btl_ply_max)
        {
            if (gameSystem.japan)
            {
                this.btl_msg_log_set2(app, "弾き飛ばした！", 30);
                return;
            }
            this.btl_msg_log_set2(app, "Deflected!", 30);
            return;
        }
        else
        {
            if (gameSystem.japan)
            {
                this.btl_msg_log_set2(app, "弾き飛ばされた！", 30);
                return;
            }
            this.btl_msg_log_set2(app, "Deflected!", 30);
            return;
        }
    }

    /// <summary>
    /// Returns the character index at the head of the action queue, the same entry that jyogai_set
    /// tests to pick its message.
    /// </summary>
    private int btl_skl_act_cha_get(gameSystem.GameLib app)
    {
        return app.btl_act_que_tbl[0];
    }

    /// <summary>
    /// Applies status code flg to character tag. Codes 4 to 7 go straight to para_chg_dat_set, and
    /// 8 to 13, 15 and 16 go through btl_status_set and act only if it leaves attack_hit_flg true.
    /// Any other code returns with only attack_hit_flg cleared.
    /// </summary>
    private void kyoutuu_stat_set(gameSystem.GameLib app, int tag, int flg, int num, int rnd, int wait, int miss_flg)
    {
        int num2 = 0;
        // num2 is handed to efe_pos_set and is 2 only for a player target during a brave skill,
        // otherwise 0.
        if (app.brave_skill_flg && tag < app.btl_ply_max)
        {
            num2 = 2;
        }
        // This is cleared first so each branch reads only the hit result produced by this call's
        // btl_status_set.
        app.attack_hit_flg = false;
        if (flg == 4)
        {
            // num3 is -50 unless tag is a monster and btl_esc_flg is false, in which case it is
            // -25. btl_com_dat 8 replaces the 8 argument with 5. The argument after them is flg
            // plus 11, so flg 4 passes 15 and flg 7 passes 18.
            int num3 = -50;
            if (!app.btl_esc_flg && tag >= app.btl_ply_max)
            {
                num3 = -25;
            }
            if (app.btl_com_dat == 8)
            {
                this.para_chg_dat_set(app, tag, num, wait, 4, 5, 5, 15, num3, miss_flg);
            }
            else
            {
                this.para_chg_dat_set(app, tag, num, wait, 4, 5, 8, 15, num3, miss_flg);
            }
            // Codes 4 to 7 ignore rnd and make no hit test, and ply_stat_draw_flg is set
            // regardless of the outcome.
            app.ply_stat_draw_flg = 1;
            return;
        }
        if (flg == 7)
        {
            int num3 = -50;
            if (!app.btl_esc_flg && tag >= app.btl_ply_max)
            {
                num3 = -25;
            }
            if (app.btl_com_dat == 8)
            {
                this.para_chg_dat_set(app, tag, num, wait, 7, 5, 5, 18, num3, miss_flg);
            }
            else
            {
                this.para_chg_dat_set(app, tag, num, wait, 7, 5, 8, 18, num3, miss_flg);
            }
            app.ply_stat_draw_flg = 1;
            return;
        }
        if (flg == 6)
        {
            int num3 = -50;
            if (!app.btl_esc_flg && tag >= app.btl_ply_max)
            {
                num3 = -25;
            }
            if (app.btl_com_dat == 8)
            {
                this.para_chg_dat_set(app, tag, num, wait, 6, 5, 5, 17, num3, miss_flg);
            }
            else
            {
                this.para_chg_dat_set(app, tag, num, wait, 6, 5, 8, 17, num3, miss_flg);
            }
            app.ply_stat_draw_flg = 1;
            return;
        }
        if (flg == 5)
        {
            int num3 = -50;
            if (!app.btl_esc_flg && tag >= app.btl_ply_max)
            {
                num3 = -25;
            }
            if (app.btl_com_dat == 8)
            {
                this.para_chg_dat_set(app, tag, num, wait, 5, 5, 5, 16, num3, miss_flg);
            }
            else
            {
                this.para_chg_dat_set(app, tag, num, wait, 5, 5, 8, 16, num3, miss_flg);
            }
            app.ply_stat_draw_flg = 1;
            return;
        }
        if (flg == 11)
        {
            this.btl_status_set(app, tag, flg, rnd);
            if (app.attack_hit_flg)
            {
                // On a hit, flg 11 also sets bit 262144 in btl_chr_flg and flg 15 sets bit 65536;
                // the other codes change only counters and effects.
                app.btl_chr_flg[tag] |= 262144;
                this.stat_counter_set(app, tag, 4, 5, 8);
                // efe_pos_set fills app.efe_pos, which effect_request reads on the next line, so
                // the two calls must stay in this order. tag + 1 is passed rather than tag.
                this.efe_pos_set(app, tag, num2);
                this.effect_request(293, app.efe_pos[0], app.efe_pos[1], app.efe_pos[2], tag + 1, wait, this.btl_efe_size_get(app, tag), new Vector3(0f, 0f, 0f), new Vector3(0f, 0f, 0f));
                return;
            }
        }
        else if (flg == 15)
        {
            this.btl_status_set(app, tag, flg, rnd);
            if (app.attack_hit_flg)
            {
                app.btl_chr_flg[tag] |= 65536;
                this.stat_counter_set(app, tag, 5, 5, 8);
                this.efe_pos_set(app, tag, num2);
                this.effect_request(295, app.efe_pos[0], app.efe_pos[1], app.efe_pos[2], tag + 1, wait, this.btl_efe_size_get(app, tag), new Vector3(0f, 0f, 0f), new Vector3(0f, 0f, 0f));
                return;
            }
        }
        else if (flg == 13)
        {
            this.btl_status_set(app, tag, flg, rnd);
            if (app.attack_hit_flg)
            {
                this.stat_counter_set(app, tag, 32, 5, 8);
                this.efe_pos_set(app, tag, num2);
                this.effect_request(294, app.efe_pos[0], app.efe_pos[1], app.efe_pos[2], tag + 1, wait, this.btl_efe_size_get(app, tag), new Vector3(0f, 0f, 0f), new Vector3(0f, 0f, 0f));
                return;
            }
        }
        else if (flg == 10)
        {
            this.btl_status_set(app, tag, flg, rnd);
            if (app.attack_hit_flg)
            {
                // btl_com_dat 8 starts this counter with 4, 4 instead of 5, 8, as flg 16 also
                // does.
                if (app.btl_com_dat == 8)
                {
                    this.stat_counter_set(app, tag, 2, 4, 4);
                }
                else
                {
                    this.stat_counter_set(app, tag, 2, 5, 8);
                }
                this.efe_pos_set(app, tag, num2);
                this.effect_request(278, app.efe_pos[0], app.efe_pos[1], app.efe_pos[2], tag + 1, wait, this.btl_efe_size_get(app, tag), new Vector3(0f, 0f, 0f), new Vector3(0f, 0f, 0f));
                return;
            }
        }
        else if (flg == 12)
        {
            this.btl_status_set(app, tag, flg, rnd);
            if (app.attack_hit_flg)
            {
                this.stat_counter_set(app, tag, 6, 5, 8);
                this.efe_pos_set(app, tag, num2);
                this.effect_request(300, app.efe_pos[0], app.efe_pos[1], app.efe_pos[2], tag + 1, wait, this.btl_efe_size_get(app, tag), new Vector3(0f, 0f, 0f), new Vector3(0f, 0f, 0f));
                return;
            }
        }
        else if (flg == 9)
        {
            this.btl_status_set(app, tag, flg, rnd);
            if (app.attack_hit_flg)
            {
                this.stat_counter_set(app, tag, 1, 5, 8);
                this.efe_pos_set(app, tag, num2);
                this.effect_request(277, app.efe_pos[0], app.efe_pos[1], app.efe_pos[2], tag + 1, wait, this.btl_efe_size_get(app, tag), new Vector3(0f, 0f, 0f), new Vector3(0f, 0f, 0f));
                return;
            }
        }
        else if (flg == 16)
        {
            this.btl_status_set(app, tag, flg, rnd);
            if (app.attack_hit_flg)
            {
                // flg 16 and flg 8 cancel each other. If the target already carries the opposite
                // stat bit (256 here, 65536 for flg 8), ~65792 clears both bits and no counter or
                // effect starts.
                if ((app.btl_chr_stat[tag] & 256) != 0)
                {
                    app.btl_chr_stat[tag] &= -65793;
                    return;
                }
                if (app.btl_com_dat == 8)
                {
                    this.stat_counter_set(app, tag, 0, 4, 4);
                }
                else
                {
                    this.stat_counter_set(app, tag, 0, 5, 8);
                }
                this.efe_pos_set(app, tag, num2);
                this.effect_request(301, app.efe_pos[0], app.efe_pos[1], app.efe_pos[2], tag + 1, wait, this.btl_efe_size_get(app, tag), new Vector3(0f, 0f, 0f), new Vector3(0f, 0f, 0f));
                return;
            }
        }
        else
        {
            // Any code not matched above leaves attack_hit_flg false and changes nothing else.
            if (flg != 8)
            {
                return;
            }
            this.btl_status_set(app, tag, flg, rnd);
            if (app.attack_hit_flg)
            {
                if ((app.btl_chr_stat[tag] & 65536) != 0)
                {
                    app.btl_chr_stat[tag] &= -65793;
                    return;
                }
                this.stat_counter_set(app, tag, 3, 5, 8);
                this.efe_pos_set(app, tag, num2);
                this.effect_request(296, app.efe_pos[0], app.efe_pos[1], app.efe_pos[2], tag + 1, wait, this.btl_efe_size_get(app, tag), new Vector3(0f, 0f, 0f), new Vector3(0f, 0f, 0f));
                return;
            }
        }
    }
}
