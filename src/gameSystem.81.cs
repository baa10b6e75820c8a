public partial class gameSystem
{
    /// <summary>
    /// Draws the battle result screen for one frame and also advances the result animations, so it
    /// must be called once per frame. It draws the header, the totals and bonus rows, the tip lines
    /// and one panel per party member. Then, depending on bits of app.result_phase, it plays the
    /// rank-up banners (bit 1), the skill-learned banners (bit 4) and the item window (bit 2). It
    /// writes back into app: animation counters, pending counts, character flag bits, values in
    /// scr_hensu and HP/SP.
    /// </summary>
    private void btl_draw_result(gameSystem.GameLib app)
    {
        // Holds the element indices read from a character's three slots at scr_hensu 872/873/874 +
        // id*3. Entries start at 0 and are only overwritten when a slot is not -1, so an entry
        // keeps its earlier value otherwise. The array is shared by all characters in both loops
        // below.
        int[] array = new int[3];
        // -33 is the complement of 32, so the else branch clears only bit 32. The if branch ORs in
        // KEY_DIR_18 instead.
        if (app.gamPha != KEY_DIR_ASTER)
        {
            this.shared_data.sys_window_flg |= KEY_DIR_18;
        }
        else
        {
            this.shared_data.sys_window_flg &= -33;
        }
        // Requests key area 14 over the full screen size. The start point is shifted by the
        // negative screen offsets.
        this.sys_key_req(14, -this.screen_ofx, -this.screen_ofy, this.screen_width, this.screen_height, 1, 2);
        // The top bar sits at y 0. The bottom bar follows the vertical screen offset so that it
        // stays at the screen's lower edge.
        this.window_draw(app, 0, 0, 960, 73, 1, 3, 100);
        this.window_draw(app, 0, 564 + this.screen_ofy, 960, 76, 4, 1, 100);
        // Always draws four panel frames 115 px apart, whatever btl_ply_max is. The frame for i =
        // 3 starts at y 77 + 345 = 422, and the per-character loop uses the same y formula.
        for (int i = 0; i < 4; i++)
        {
            this.window_draw(app, KEY_DIR_6, 77 + i * 115, 920, 113, KEY_DIR_2, 3, 100);
        }
        this.set_font_type2(KEY_DIR_10);
        this.__setColor(app, 16777215);
        if (gameSystem.japan)
        {
            this.drawString_sub(app, "ＲＥＳＵＬＴ", KEY_DIR_11, 11, 8);
            this.drawString_sub(app, "ＥＸＰ", 197, 11, 8);
            this._drawStringRight("１行動最大ダメージ：" + app.btl_high_total_dam2, 932, 539 + this.screen_ofy);
            // Each tip takes two consecutive table entries, at index*2 and index*2+1. For example,
            // mamechisiki_idx 3 draws entries 6 and 7. The second line is padded with spaces so it
            // lines up under the text after the label.
            this.drawString_sub(app, "マメ知識：" + this.result_mame_chishiki[app.mamechisiki_idx * 2], 4, 573 + this.screen_ofy, 8);
            this.drawString_sub(app, "　　　　　" + this.result_mame_chishiki[app.mamechisiki_idx * 2 + 1], 4, 605 + this.screen_ofy, 8);
            this.drawString_sub(app, "ＳＰ", 425, 10, 8);
            this.drawString_sub(app, "ＧＯＬＤ", 558, 10, 8);
            this.drawString_sub(app, "ＭＡＸＨＩＴ", 796, 11, 8);
            this.drawString_sub(app, "ＨＩＴ", 868, KEY_DIR_24, 8);
        }
        else
        {
            this.drawString_sub(app, "Result", KEY_DIR_11, 11, 8);
            this.drawString_sub(app, "Exp", 197, 11, 8);
            this._drawStringRight("Action max damage：" + app.btl_high_total_dam2, 932, 539 + this.screen_ofy);
            this.drawString_sub(app, "Tip:" + this.e_result_mame_chishiki[app.mamechisiki_idx * 2], 4, 573 + this.screen_ofy, 8);
            this.drawString_sub(app, "       " + this.e_result_mame_chishiki[app.mamechisiki_idx * 2 + 1], 4, 605 + this.screen_ofy, 8);
            this.drawString_sub(app, "Sp", 425, 10, 8);
            this.drawString_sub(app, "Gold", 558, 10, 8);
            this.drawString_sub(app, "Max hit", 796, 11, 8);
            this.drawString_sub(app, "Hit", 868, KEY_DIR_24, 8);
        }
        this.set_font_type2(KEY_DIR_6);
        // Totals row. Each value is drawn right-aligned in its column under the header labels
        // above.
        this.draw_kazu_str_sub(app, app.btl_get_exp, 1, 375, KEY_DIR_SC_UP, 1, 8, KEY_DIR_2);
        this.draw_kazu_str_sub(app, app.btl_get_skill_point, 1, 506, KEY_DIR_SC_UP, 1, 8, KEY_DIR_2);
        this.draw_kazu_str_sub(app, app.btl_get_gold, 1, 761, KEY_DIR_SC_UP, 1, 8, KEY_DIR_2);
        this.draw_kazu_str_sub(app, app.skl_combo_draw_num_max, 1, 848, KEY_DIR_27, 1, 8, KEY_DIR_2);
        this.__setColor(app, 16773120);
        if (gameSystem.japan)
        {
            this.drawString_sub(app, "ＢＯＮＵＳＰＯＩＮＴ", KEY_DIR_17, KEY_DIR_27, 8);
        }
        else
        {
            this.drawString_sub(app, "Bonus point", KEY_DIR_17, KEY_DIR_27, 8);
        }
        // The bonus values use the same columns as the totals, except that gold sits one pixel
        // further left (760 against 761).
        this.draw_kazu_str_sub(app, app.btl_get_exp_bonus, 1, 375, KEY_DIR_27, 1, 8, KEY_DIR_2);
        this.draw_kazu_str_sub(app, app.btl_get_skill_point_bonus, 1, 506, KEY_DIR_27, 1, 8, KEY_DIR_2);
        this.draw_kazu_str_sub(app, app.btl_get_gold_bonus, 1, 760, KEY_DIR_27, 1, 8, KEY_DIR_2);
        // This clip push is matched by the setClipPop at the end of the method. The clip covers
        // the panel width and the full height including both vertical offsets.
        this.setClipPush();
        this.setClip(KEY_DIR_6, 0 - this.screen_ofy, 920, 640 + this.screen_ofy * 2);
        bool flag = false;
        // The row y for character i is 77 + i*115, which matches the panel frames drawn above.
        for (int i = 0; i < (int)app.btl_ply_max; i++)
        {
            this.set_font_type2(KEY_DIR_14);
            // A character with flag bit 524288 set gets an empty panel. Its level-up animation is
            // not advanced either.
            if ((app.btl_chr_flg[i] & 524288) == 0)
            {
                // num is the character id. It selects per-character data in scr_hensu: 738 (shown
                // as Lv minus one), 746 (a two-slot value read by sint_get), 792/800 (max and
                // current of the third gauge), 872..874 (three element slots, stride 3), and
                // 896/426 + element*8 (rank value and the value compared with ply_next_skill_lv).
                int num = (int)app.scr_hensu[269 + i];
                int x = KEY_DIR_6;
                int num2 = 0;
                int num3 = 0;
                int num4 = 77 + i * 115;
                // A character with HP at or below zero gets its bust drawn with different
                // parameters.
                if (app.btl_chr_hp[i] <= 0)
                {
                    this.menu_bup_draw_sub(app, x + 8, num4 + 8, num, 2, 2, 1, 0, -2);
                }
                else
                {
                    this.menu_bup_draw_sub(app, x + 8, num4 + 8, num, 2, 3, 0, 0, -2);
                }
                // Three gauges 122 px apart, matching the H P / M P / B P labels drawn later. The
                // third gauge takes its current and max from scr_hensu rather than from the battle
                // arrays.
                this.stat_gage_draw(app, (int)app.btl_chr_hp[i], (int)app.btl_chr_hp_max[i], x + 206, num4 + 79, 0);
                this.stat_gage_draw(app, (int)app.btl_chr_sp[i], (int)app.btl_chr_sp_max[i], x + 206 + 122, num4 + 79, 1);
                this.stat_gage_draw(app, (int)app.scr_hensu[800 + num], (int)app.scr_hensu[792 + num], x + 206 + 244, num4 + 79, 3);
                // num5 is the icon count for the status bits under mask 26112. The first icon
                // starts at x+637 - num5*KEY_DIR_SC_DN, so the row grows leftward as more icons
                // appear. Each following icon moves right by KEY_DIR_12.
                int num5 = this.st_icon_draw_num_get(app, (int)(app.btl_chr_stat[i] & 26112), 1);
                int num6 = this.stat_darw_list.Length;
                int num7 = 0;
                // An icon is drawn for each stat_darw_list entry whose bit is set within the
                // masked status. num7 counts only the icons actually drawn.
                for (int j = 0; j < num6; j++)
                {
                    if ((app.btl_chr_stat[i] & 26112 & this.stat_darw_list[j]) != 0)
                    {
                        this.draw_ptn_sub(app, (int)this.stat_darw_icon_tbl[j], x + 637 - num5 * KEY_DIR_SC_DN + num7 * KEY_DIR_12, num4 + 66, KEY_DIR_26, KEY_DIR_26, 0);
                        num7++;
                    }
                }
                this.set_font_type2(KEY_DIR_2);
                this.__setColor(app, 16777215);
                this.drawString_sub(app, "ＲＡＮＫ", x + 762, num4 + KEY_DIR_SC_UP, 8);
                this.drawString_sub(app, "ＮＥＸＴ", x + 762 + 78, num4 + KEY_DIR_SC_UP, 8);
                this.set_font_type2(KEY_DIR_6);
                this.drawString_sub(app, "ＮＥＸＴ", x + 452, num4 + KEY_DIR_13, 8);
                this.drawString_sub(app, "Ｌｖ．", x + 346, num4 + KEY_DIR_13, 8);
                this.draw_kazu_str_sub(app, (int)(app.scr_hensu[738 + num] + 1), 1, x + 420, num4 + KEY_DIR_13, 1, 8, KEY_DIR_SC_UP);
                this.draw_kazu_str_sub(app, this.sint_get(app, app.scr_hensu, 746 + num * 2), 1, x + 623, num4 + KEY_DIR_13, 1, 8, KEY_DIR_SC_UP);
                // num8 is the first element slot, where -1 means empty. num2 grows by KEY_DIR_12
                // after each filled slot, so the second and third rows stack below the ones shown.
                int num8 = (int)app.scr_hensu[872 + num * 3];
                if (num8 != -1)
                {
                    // lvup_cnt[0] means pending levels while result_phase bit 1 is clear, and
                    // pending first-slot ranks while it is set. For that reason the first slot
                    // adds it only in the second case. Slots two and three always add their
                    // pending counts.
                    if ((app.result_phase & 1) == 0)
                    {
                        this.draw_kazu_str_sub(app, (int)(app.scr_hensu[896 + num + num8 * 8] + 1), 1, x + 795, num4 + KEY_DIR_19, 1, 9, KEY_DIR_SC_UP);
                        // The rank is stored zero-based and shown plus one. Below 99 the remaining
                        // amount is ply_next_skill_lv[stored rank] minus scr_hensu[426+...]. At 99
                        // or above, a dash is drawn instead. For example, stored 4 shows rank 5
                        // and the remainder uses table entry 4.
                        if (app.scr_hensu[896 + num + num8 * 8] + 1 < 99)
                        {
                            this.draw_kazu_str_sub(app, (int)(this.ply_next_skill_lv[(int)app.scr_hensu[896 + num + num8 * 8]] - app.scr_hensu[426 + num + num8 * 8]), 1, x + 795 + 78, num4 + KEY_DIR_19, 1, 9, KEY_DIR_SC_UP);
                        }
                        else
                        {
                            this.minus_draw_str(app, x + 795 + 78 + 6, num4 + KEY_DIR_19, 3, 1, 8, KEY_DIR_2);
                        }
                    }
                    else
                    {
                        // Stored rank plus pending count stays constant while a rank-up plays.
                        // Each completion decrements lvup_cnt and increments the stored rank, so
                        // the final rank is shown from the start. For example, stored 4 with 2
                        // pending shows 7 on every frame.
                        this.draw_kazu_str_sub(app, (int)(app.scr_hensu[896 + num + num8 * 8] + (int)app.lvup_cnt[0][i] + 1), 1, x + 795, num4 + KEY_DIR_19, 1, 9, KEY_DIR_SC_UP);
                        if (app.scr_hensu[896 + num + num8 * 8] + (int)app.lvup_cnt[0][i] + 1 < 99)
                        {
                            this.draw_kazu_str_sub(app, (int)(this.ply_next_skill_lv[(int)(app.scr_hensu[896 + num + num8 * 8] + (int)app.lvup_cnt[0][i])] - app.scr_hensu[426 + num + num8 * 8]), 1, x + 795 + 78, num4 + KEY_DIR_19, 1, 9, KEY_DIR_SC_UP);
                        }
                        else
                        {
                            this.minus_draw_str(app, x + 795 + 78 + 6, num4 + KEY_DIR_19, 3, 1, 8, KEY_DIR_2);
                        }
                    }
                    // The element icon pattern is 147 plus the element index. Rows are offset by
                    // the num2 stacking value.
                    this.draw_ptn_sub(app, 147 + num8, x + 721, num4 + KEY_DIR_13, KEY_DIR_26, KEY_DIR_26, 0);
                    num2 += KEY_DIR_12;
                }
                int num9 = (int)app.scr_hensu[873 + num * 3];
                if (num9 != -1)
                {
                    this.draw_kazu_str_sub(app, (int)(app.scr_hensu[896 + num + num9 * 8] + (int)app.lvup_cnt[1][i] + 1), 1, x + 795, num4 + KEY_DIR_19 + num2, 1, 9, KEY_DIR_SC_UP);
                    if (app.scr_hensu[896 + num + num9 * 8] + (int)app.lvup_cnt[1][i] + 1 < 99)
                    {
                        this.draw_kazu_str_sub(app, (int)(this.ply_next_skill_lv[(int)(app.scr_hensu[896 + num + num9 * 8] + (int)app.lvup_cnt[1][i])] - app.scr_hensu[426 + num + num9 * 8]), 1, x + 795 + 78, num4 + KEY_DIR_19 + num2, 1, 9, KEY_DIR_SC_UP);
                    }
                    else
                    {
                        this.minus_draw_str(app, x + 795 + 78 + 6, num4 + KEY_DIR_19 + num2, 3, 1, 8, KEY_DIR_2);
                    }
                    this.draw_ptn_sub(app, 147 + num9, x + 721, num4 + KEY_DIR_13 + num2, KEY_DIR_26, KEY_DIR_26, 0);
                    num2 += KEY_DIR_12;
                }
                int num10 = (int)app.scr_hensu[874 + num * 3];
                if (num10 != -1)
                {
                    this.draw_kazu_str_sub(app, (int)(app.scr_hensu[896 + num + num10 * 8] + (int)app.lvup_cnt[2][i] + 1), 1, x + 795, num4 + KEY_DIR_19 + num2, 1, 9, KEY_DIR_SC_UP);
                    if (app.scr_hensu[896 + num + num10 * 8] + (int)app.lvup_cnt[2][i] + 1 < 99)
                    {
                        this.draw_kazu_str_sub(app, (int)(this.ply_next_skill_lv[(int)(app.scr_hensu[896 + num + num10 * 8] + (int)app.lvup_cnt[2][i])] - app.scr_hensu[426 + num + num10 * 8]), 1, x + 795 + 78, num4 + KEY_DIR_19 + num2, 1, 9, KEY_DIR_SC_UP);
                    }
                    else
                    {
                        this.minus_draw_str(app, x + 795 + 78 + 6, num4 + KEY_DIR_19 + num2, 3, 1, 8, KEY_DIR_2);
                    }
                    this.draw_ptn_sub(app, 147 + num10, x + 721, num4 + KEY_DIR_13 + num2, KEY_DIR_26, KEY_DIR_26, 0);
                }
                this.setHutiColor(app, 0);
                this.setShadowColor(app, 0);
                // The gauge labels use 9737364 for a character at 0 HP and 16768512 otherwise.
                int color = 16768512;
                if (app.btl_chr_hp[i] <= 0)
                {
                    color = 9737364;
                }
                this.__setColor(app, color);
                this.drawString_sub(app, "Ｈ", x + 207, num4 + 63, 8);
                this.drawString_sub(app, "Ｐ", x + 207 + 14, num4 + 63, 8);
                this.drawString_sub(app, "Ｍ", x + 207 + 122, num4 + 63, 8);
                this.drawString_sub(app, "Ｐ", x + 207 + 122 + 14, num4 + 63, 8);
                this.drawString_sub(app, "Ｂ", x + 207 + 244, num4 + 63, 8);
                this.drawString_sub(app, "Ｐ", x + 207 + 244 + 14, num4 + 63, 8);
                // Name and HP colors: 9737364 at 0 HP, 16711680 when HP is below one fifth of max,
                // and 16777215 otherwise. For example, with max 250 the threshold is 50, so HP 49
                // takes 16711680 and HP 50 does not.
                if (app.btl_chr_hp[i] <= 0)
                {
                    color = 9737364;
                }
                else
                {
                    if ((int)(app.btl_chr_hp_max[i] / 5) > (int)app.btl_chr_hp[i])
                    {
                        color = 16711680;
                    }
                    else
                    {
                        color = 16777215;
                    }
                }
                this.__setColor(app, color);
                this.drawString_sub(app, this.get_chr_name(app, num), x + 261, num4 + KEY_DIR_9, 9);
                this.draw_kazu_str_sub(app, (int)app.btl_chr_hp[i], 1, x + 282, num4 + 63, 1, 8, KEY_DIR_SC_UP);
                // SP and the third value go back to 16777215 unless the character is at 0 HP. Only
                // the name and HP show the low-HP color.
                if (color != 9737364)
                {
                    color = 16777215;
                }
                this.__setColor(app, color);
                this.draw_kazu_str_sub(app, (int)app.btl_chr_sp[i], 1, x + 282 + 122, num4 + 63, 1, 8, KEY_DIR_SC_UP);
                this.draw_kazu_str_sub(app, (int)app.scr_hensu[800 + num], 1, x + 282 + 244, num4 + 63, 1, 8, KEY_DIR_SC_UP);
                this.set_font_type2(KEY_DIR_10);
                // Bit 64 is set when a level-up animation finishes, and from then on the banner is
                // drawn in place here. num3 = -50 lifts any rank-up banner by 50 px so the two do
                // not overlap.
                if ((app.btl_chr_flg[i] & 64) != 0)
                {
                    this.window_draw(app, x, num4 + 62, 175, KEY_DIR_ANA_ALL, 1, 4, 100);
                    this.__setColor(app, 16777215);
                    if (gameSystem.japan)
                    {
                        this._drawString("レベルＵＰ！", x + KEY_DIR_6, num4 + 62 + 14);
                    }
                    else
                    {
                        this._drawString("Level up！", x + KEY_DIR_6, num4 + 62 + 14);
                    }
                    num3 = -50;
                }
                // Fills the shared element array from this character's slots. The banners below
                // index the name tables with it.
                if (app.scr_hensu[872 + num * 3] != -1)
                {
                    array[0] = (int)app.scr_hensu[872 + num * 3];
                }
                if (app.scr_hensu[873 + num * 3] != -1)
                {
                    array[1] = (int)app.scr_hensu[873 + num * 3];
                }
                if (app.scr_hensu[874 + num * 3] != -1)
                {
                    array[2] = (int)app.scr_hensu[874 + num * 3];
                }
                // Bits 128, 256 and 512 are set when a rank-up of slot 0, 1 or 2 completes. Each
                // completion clears the other two bits, so at most one of them is set and only the
                // latest rank-up banner stays on screen.
                if ((app.btl_chr_flg[i] & 128) != 0)
                {
                    this.window_draw(app, x, num4 + 62 + num3, 247, KEY_DIR_ANA_ALL, 1, 4, 100);
                    this.__setColor(app, 16777215);
                    if (gameSystem.japan)
                    {
                        this._drawString(this.zoku_name_tbl[array[0]] + "ランクＵＰ！", x + KEY_DIR_6, num4 + 62 + 14 + num3);
                    }
                    else
                    {
                        this._drawString(this.e_zoku_name_tbl[array[0]] + " rank up!", x + KEY_DIR_6, num4 + 62 + 14 + num3);
                    }
                }
                else
                {
                    if ((app.btl_chr_flg[i] & 256) != 0)
                    {
                        this.window_draw(app, x, num4 + 62 + num3, 247, KEY_DIR_ANA_ALL, 1, 4, 100);
                        this.__setColor(app, 16777215);
                        if (gameSystem.japan)
                        {
                            this._drawString(this.zoku_name_tbl[array[1]] + "ランクＵＰ！", x + KEY_DIR_6, num4 + 62 + 14 + num3);
                        }
                        else
                        {
                            this._drawString(this.e_zoku_name_tbl[array[1]] + " rank up!", x + KEY_DIR_6, num4 + 62 + 14 + num3);
                        }
                    }
                    else
                    {
                        if ((app.btl_chr_flg[i] & 512) != 0)
                        {
                            this.window_draw(app, x, num4 + 62 + num3, 247, KEY_DIR_ANA_ALL, 1, 4, 100);
                            this.__setColor(app, 16777215);
                            if (gameSystem.japan)
                            {
                                this._drawString(this.zoku_name_tbl[array[2]] + "ランクＵＰ！", x + KEY_DIR_6, num4 + 62 + 14 + num3);
                            }
                            else
                            {
                                this._drawString(this.e_zoku_name_tbl[array[2]] + " rank up!", x + KEY_DIR_6, num4 + 62 + 14 + num3);
                            }
                        }
                    }
                }
                // Bit 1024 is set after a skill banner has slid in. With lvup_ani[0] at 8 or more,
                // the static banner shows the skill at get_skill_tbl_idx. Skill ids are stored
                // one-based, hence the -1 into the name table.
                if ((app.btl_chr_flg[i] & 1024) != 0)
                {
                    string value = string.Empty;
                    if (app.lvup_ani[0][i] >= 8)
                    {
                        if (gameSystem.japan)
                        {
                            value = string.Format("{0}を習得！", gameSystem.skill_name_tbl[(int)(app.btl_get_skill[i][(int)app.get_skill_tbl_idx[i]] - 1)]);
                        }
                        else
                        {
                            value = string.Format("{0} learned!", gameSystem.e_skill_name_tbl[(int)(app.btl_get_skill[i][(int)app.get_skill_tbl_idx[i]] - 1)]);
                        }
                        this.window_draw(app, x + 442, num4 + 62, 478, KEY_DIR_ANA_ALL, 1, 4, 100);
                        this.__setColor(app, 16776960);
                        this.drawString_sub(app, value, x + 442 + KEY_DIR_26 + KEY_DIR_27, num4 + 62 + 14, 0);
                    }
                    else
                    {
                        // While the next banner is still sliding, the static one shows the
                        // previous entry. When get_skill_tbl_idx is 0 there is no previous entry,
                        // so nothing is drawn.
                        if ((int)(app.get_skill_tbl_idx[i] - 1) != -1)
                        {
                            if (gameSystem.japan)
                            {
                                value = string.Format("{0}を習得！", gameSystem.skill_name_tbl[(int)(app.btl_get_skill[i][(int)(app.get_skill_tbl_idx[i] - 1)] - 1)]);
                            }
                            else
                            {
                                value = string.Format("{0} learned!", gameSystem.e_skill_name_tbl[(int)(app.btl_get_skill[i][(int)(app.get_skill_tbl_idx[i] - 1)] - 1)]);
                            }
                            this.window_draw(app, x + 442, num4 + 62, 478, KEY_DIR_ANA_ALL, 1, 4, 100);
                            this.__setColor(app, 16776960);
                            this.drawString_sub(app, value, x + 442 + KEY_DIR_26 + KEY_DIR_27, num4 + 62 + 14, 0);
                        }
                    }
                }
                num2 = 0;
                // Level-up animation, played only while result_phase bit 1 is clear. The banner
                // slides from x-64 to x in 8 px steps over counter values 0..8, which takes nine
                // frames per pending level.
                if ((app.result_phase & 1) == 0 && app.lvup_cnt[0][i] > 0)
                {
                    // Once bit 64 is set, the static banner above replaces the sliding one. The
                    // counter still runs, so later levels apply without a second banner.
                    if ((app.btl_chr_flg[i] & 64) == 0)
                    {
                        this.window_draw(app, x - 64 + (int)app.lvup_ani[0][i] * 8, num4 + 62, 175, KEY_DIR_ANA_ALL, 1, 4, 100);
                        this.__setColor(app, 16777215);
                        if (gameSystem.japan)
                        {
                            this._drawString("レベルＵＰ！", x + KEY_DIR_6 - 64 + (int)app.lvup_ani[0][i] * 8, num4 + 62 + 14);
                        }
                        else
                        {
                            this._drawString("Level up！", x + KEY_DIR_6 - 64 + (int)app.lvup_ani[0][i] * 8, num4 + 62 + 14);
                        }
                        num3 = -50;
                    }
                    app.lvup_ani[0][i]++;
                    // Applies one level when the counter passes 8. The pending count drops, the
                    // counter resets, the stored level rises and the mastery and level data
                    // routines run. For example, lvup_cnt 2 takes two 9-frame cycles.
                    if (app.lvup_ani[0][i] > 8)
                    {
                        app.lvup_cnt[0][i]--;
                        app.lvup_ani[0][i] = 0;
                        app.btl_chr_flg[i] |= 64;
                        app.scr_hensu[738 + num] += 1;
                        this.bskill_master_chk(app, i, 0);
                        this.lvup_dat_set(app, num, 1);
                        // HP and SP are read after lvup_dat_set has run. Current, max and write
                        // copies are all set to the same value, which restores the character
                        // fully.
                        app.btl_chr_hp[i] = app.btl_chr_hp_max[i] = app.btl_chr_hp_write[i] = (int)this.sint_get2(app, app.scr_hensu, 394 + num, 1115 + num);
                        app.btl_chr_sp[i] = app.btl_chr_sp_max[i] = app.btl_chr_sp_write[i] = (int)app.scr_hensu[410 + num];
                    }
                    flag = true;
                }
            }
        }
        // The string canvas is flushed before the phase-dependent overlays are drawn.
        this.str_canvas_flush();
        // Rank-up phase. Only characters with HP above 0 take part, and the panel-skip bit 524288
        // is not checked here.
        if ((app.result_phase & 1) != 0)
        {
            for (int i = 0; i < (int)app.btl_ply_max; i++)
            {
                if (app.btl_chr_hp[i] > 0)
                {
                    int num = (int)app.scr_hensu[269 + i];
                    int x = KEY_DIR_6;
                    int num4 = 77 + i * 115;
                    if (app.scr_hensu[872 + num * 3] != -1)
                    {
                        array[0] = (int)app.scr_hensu[872 + num * 3];
                    }
                    if (app.scr_hensu[873 + num * 3] != -1)
                    {
                        array[1] = (int)app.scr_hensu[873 + num * 3];
                    }
                    if (app.scr_hensu[874 + num * 3] != -1)
                    {
                        array[2] = (int)app.scr_hensu[874 + num * 3];
                    }
                    // Lifts the rank banner by 50 px when a level-up banner is shown in the same
                    // row.
                    int num3 = 0;
                    if ((app.btl_chr_flg[i] & 64) != 0)
                    {
                        num3 = -50;
                    }
                    // Only one slot animates at a time. A slot runs only when the other two
                    // counters are 0, and the checks go in order 0, 1, 2, so all of slot 0's
                    // pending ranks finish before slot 1 starts.
                    if (app.lvup_cnt[0][i] > 0 && app.lvup_ani[1][i] == 0 && app.lvup_ani[2][i] == 0)
                    {
                        this.window_draw(app, x - 62 + (int)app.lvup_ani[0][i] * 8, num4 + 62 + num3, 247, KEY_DIR_ANA_ALL, 1, 4, 100);
                        this.__setColor(app, 16777215);
                        if (gameSystem.japan)
                        {
                            this._drawString(this.zoku_name_tbl[array[0]] + "ランクＵＰ！", x + KEY_DIR_6 - 64 + (int)app.lvup_ani[0][i] * 8, num4 + 62 + 14 + num3);
                        }
                        else
                        {
                            this._drawString(this.e_zoku_name_tbl[array[0]] + " rank up！", x + KEY_DIR_6 - 64 + (int)app.lvup_ani[0][i] * 8, num4 + 62 + 14 + num3);
                        }
                        app.lvup_ani[0][i]++;
                        if (app.lvup_ani[0][i] > 8)
                        {
                            int num11 = (int)array[0];
                            app.lvup_cnt[0][i]--;
                            app.lvup_ani[0][i] = 0;
                            // -769 is the complement of 768 (256|512), so this clears the other
                            // slots' rank bits before setting 128.
                            app.btl_chr_flg[i] &= -769;
                            app.btl_chr_flg[i] |= 128;
                            app.scr_hensu[896 + num + num11 * 8] += 1;
                            this.magic_master_chk(app, i, num11);
                        }
                        flag = true;
                    }
                    else
                    {
                        // Second slot. It starts only after the first slot has no pending ranks
                        // left or is idle.
                        if (app.lvup_cnt[1][i] > 0 && app.lvup_ani[0][i] == 0 && app.lvup_ani[2][i] == 0)
                        {
                            this.window_draw(app, x - 64 + (int)app.lvup_ani[1][i] * 8, num4 + 62 + num3, 247, KEY_DIR_ANA_ALL, 1, 4, 100);
                            this.__setColor(app, 16777215);
                            if (gameSystem.japan)
                            {
                                this._drawString(this.zoku_name_tbl[array[1]] + "ランクＵＰ！", x + KEY_DIR_6 - 64 + (int)app.lvup_ani[1][i] * 8, num4 + 62 + 14 + num3);
                            }
                            else
                            {
                                this._drawString(this.e_zoku_name_tbl[array[1]] + " rank up!", x + KEY_DIR_6 - 64 + (int)app.lvup_ani[1][i] * 8, num4 + 62 + 14 + num3);
                            }
                            app.lvup_ani[1][i]++;
                            if (app.lvup_ani[1][i] > 8)
                            {
                                int num11 = (int)array[1];
                                app.lvup_cnt[1][i]--;
                                app.lvup_ani[1][i] = 0;
                                // -641 is the complement of 640 (128|512).
                                app.btl_chr_flg[i] &= -641;
                                app.btl_chr_flg[i] |= 256;
                                app.scr_hensu[896 + num + num11 * 8] += 1;
                                this.magic_master_chk(app, i, num11);
                            }
                            flag = true;
                        }
                        else
                        {
                            // Third slot. It runs only when both other counters are at 0.
                            if (app.lvup_cnt[2][i] > 0 && app.lvup_ani[0][i] == 0 && app.lvup_ani[1][i] == 0)
                            {
                                this.window_draw(app, x - 64 + (int)app.lvup_ani[2][i] * 8, num4 + 62 + num3, 247, KEY_DIR_ANA_ALL, 1, 4, 100);
                                this.__setColor(app, 16777215);
                                if (gameSystem.japan)
                                {
                                    this._drawString(this.zoku_name_tbl[array[2]] + "ランクＵＰ！", x + KEY_DIR_6 - 64 + (int)app.lvup_ani[2][i] * 8, num4 + 62 + 14 + num3);
                                }
                                else
                                {
                                    this._drawString(this.e_zoku_name_tbl[array[2]] + " rank up!", x + KEY_DIR_6 - 64 + (int)app.lvup_ani[2][i] * 8, num4 + 62 + 14 + num3);
                                }
                                app.lvup_ani[2][i]++;
                                if (app.lvup_ani[2][i] > 8)
                                {
                                    int num11 = (int)array[2];
                                    app.lvup_cnt[2][i]--;
                                    app.lvup_ani[2][i] = 0;
                                    // -385 is the complement of 384 (128|256).
                                    app.btl_chr_flg[i] &= -385;
                                    app.btl_chr_flg[i] |= 512;
                                    app.scr_hensu[896 + num + num11 * 8] += 1;
                                    this.magic_master_chk(app, i, num11);
                                }
                                flag = true;
                            }
                        }
                    }
                }
            }
        }
        // Skill-learned phase. lvup_ani[0] is reused here as a slide counter.
        if ((app.result_phase & 4) != 0)
        {
            this.set_font_type2(KEY_DIR_10);
            for (int i = 0; i < (int)app.btl_ply_max; i++)
            {
                // Runs only while the character still has entries below now_get_skill_max.
                // get_skill_tbl_idx is not advanced in this method.
                if (app.btl_chr_hp[i] > 0 && (int)app.get_skill_tbl_idx[i] < this.now_get_skill_max(app, i))
                {
                    int num = (int)app.scr_hensu[269 + i];
                    int x = KEY_DIR_6;
                    int num4 = 77 + i * 115;
                    this.setClipPush();
                    // Clips to the character's row so the banner sliding down from above is hidden
                    // outside it.
                    this.setClip(x, num4, 960, KEY_ALL_WORK_IDX);
                    // An entry of -1 draws nothing, but the counter below still runs. The banner
                    // moves down 6 px per frame from num4+62-KEY_DIR_SHARP.
                    if (app.btl_get_skill[i][(int)app.get_skill_tbl_idx[i]] != -1 && (int)app.lvup_ani[0][i] < 8)
                    {
                        string value = string.Empty;
                        if (gameSystem.japan)
                        {
                            value = string.Format("{0}を習得！", gameSystem.skill_name_tbl[(int)(app.btl_get_skill[i][(int)app.get_skill_tbl_idx[i]] - 1)]);
                        }
                        else
                        {
                            value = string.Format("{0} learned!", gameSystem.e_skill_name_tbl[(int)(app.btl_get_skill[i][(int)app.get_skill_tbl_idx[i]] - 1)]);
                        }
                        this.window_draw(app, x + 442, num4 + 62 - KEY_DIR_SHARP + (int)app.lvup_ani[0][i] * 6, 478, KEY_DIR_ANA_ALL, 1, 4, 100);
                        this.__setColor(app, 16776960);
                        this.drawString_sub(app, value, x + 442 + KEY_DIR_26 + KEY_DIR_27, num4 + 62 + 14 - KEY_DIR_SHARP + (int)app.lvup_ani[0][i] * 6, 0);
                    }
                    app.lvup_ani[0][i]++;
                    // The counter is clamped at 8, so the == 8 branch runs once per entry. It sets
                    // bit 1024 and zeroes lvup_ani[1]. Later frames go 8 to 9 and back to 8
                    // without re-entering the branch.
                    if (app.lvup_ani[0][i] >= 8)
                    {
                        if (app.lvup_ani[0][i] == 8)
                        {
                            app.lvup_ani[1][i] = 0;
                            app.btl_chr_flg[i] |= 1024;
                        }
                        app.lvup_ani[0][i] = 8;
                    }
                    this.setClipPop();
                }
            }
        }
        // Item window. It is drawn only when items were gained and no battle effect is active,
        // meaning the index is -1 or its effect number is -1.
        if ((app.result_phase & 2) != 0)
        {
            if (app.get_item_cnt > 0)
            {
                int num5 = 0;
                int num3 = KEY_DIR_26;
                if (app.battle_efe_idx == -1 || this.shared_data.efe_buff_data_efe_no[(int)app.battle_efe_idx] == -1)
                {
                    // Shifts the window up for long lists: -120 for more than 7 items, -40 for 6
                    // or 7, otherwise KEY_DIR_26.
                    if (app.get_item_cnt > 7)
                    {
                        num3 = -120;
                    }
                    else
                    {
                        if (app.get_item_cnt > 5)
                        {
                            num3 = -40;
                        }
                    }
                    // btlaniTime 0 draws no window. Values 1..4 grow the window, with its height
                    // reduced by num13*(4-t). At t = 4 nothing is subtracted, and at t = 1 three
                    // steps of num13 are subtracted.
                    if (app.btlaniTime != 0)
                    {
                        num5 = this.get_item_draw_height(app) - 1;
                        // num13 is a quarter of the full extra height, so each frame adds one
                        // quarter until the window is open.
                        int num13 = (KEY_DIR_ANA_ALL + num5 * KEY_DIR_22) / 4;
                        this.window_draw(app, 80, 226 + num3, 800, 70 + num5 * KEY_DIR_22 - num13 * (4 - (int)app.btlaniTime), 8, 1, 100);
                        this.set_font_type2(KEY_DIR_22);
                        this.__setColor(app, 16776960);
                        if (gameSystem.japan)
                        {
                            this.drawStringCenter("獲得アイテム", 480, 240 + num3);
                        }
                        else
                        {
                            this.drawStringCenter("Battle Spoils", 480, 240 + num3);
                        }
                    }
                    // Item names are listed only once the window is fully open. Rows are 32 px
                    // apart (num7 << 5), so the third item (num7 = 2) sits at 354 + num3.
                    if (app.btlaniTime == 4)
                    {
                        int num7 = 0;
                        string value2 = string.Empty;
                        this.set_font_type2(KEY_DIR_10);
                        this.__setColor(app, 16777215);
                        for (int i = 0; i < (int)app.get_item_cnt; i++)
                        {
                            int posy = 1;
                            // Ids below 60 or at 180 and above take their name from the item
                            // tables and are centered. Ids 60..179 go through the weapon-name path
                            // and _code_drawString2.
                            if (app.getItem[i] < 60 || app.getItem[i] >= 180)
                            {
                                if (gameSystem.japan)
                                {
                                    value2 = (string)gameSystem.item_nam_tbl.GetValue((int)app.getItem[i]);
                                }
                                else
                                {
                                    value2 = (string)gameSystem.e_item_nam_tbl.GetValue((int)app.getItem[i]);
                                }
                            }
                            else
                            {
                                // A negative getWepSetIdx shows the could-not-carry message with
                                // the item name instead.
                                if (app.getWepSetIdx[i] >= 0)
                                {
                                    value2 = this.get_have_wep_name_code(app, (int)app.getWepSetIdx[i], 0);
                                }
                                else
                                {
                                    if (gameSystem.japan)
                                    {
                                        value2 = (string)gameSystem.item_nam_tbl.GetValue((int)app.getItem[i]) + " は持ちきれない";
                                    }
                                    else
                                    {
                                        value2 = "You can't take " + (string)gameSystem.e_item_nam_tbl.GetValue((int)app.getItem[i]);
                                    }
                                }
                            }
                            if (app.getItem[i] < 60 || app.getItem[i] >= 180)
                            {
                                this.drawStringCenter(value2, 480, 290 + (num7 << 5) + num3);
                            }
                            else
                            {
                                this._code_drawString2(app, value2, 480, 290 + (num7 << 5) + num3, 0, 1, 0);
                            }
                            num7++;
                        }
                    }
                    // Advances the grow counter and clamps it at 4, so the open window stays at
                    // full size on later frames.
                    sbyte btlaniTime = app.btlaniTime;
                    app.btlaniTime = (sbyte)(btlaniTime + 1);
                    if (app.btlaniTime > 4)
                    {
                        app.btlaniTime = 4;
                    }
                }
            }
        }
        // Pops the clip pushed before the character loop, then resets draw_counter.
        this.setClipPop();
        this.shared_data.draw_counter = 0;
    }
    /// <summary>
    /// Draws the layers of the battle background selected by btbg_kousei_tbl_idx. Entry 0 of that
    /// row is the layer count, and each layer uses nine entries starting at 1+i*9. The sign of a
    /// layer's first entry picks the pass: mode 0 draws layers where it is non-negative, mode 1
    /// those where it is negative. Per-layer frame counters advance only in the mode 1 call.
    /// </summary>
    private void btl_map_draw(gameSystem.GameLib app, int ofs_x, int ab_col, int mode)
    {
        // Shakes the view horizontally. (cam_shake_time/2)&3 equal to 0 gives +5 and equal to 2
        // gives -5, so the offset changes every two time units. For example, time 4 gives 2 and
        // -5.
        if (this.cam_shake_flg)
        {
            int num = this.cam_shake_time / 2 & 3;
            if (num == 0)
            {
                ofs_x += 5;
            }
            else
            {
                if (num == 2)
                {
                    ofs_x -= 5;
                }
            }
        }
        int num2 = 0;
        for (int i = 0; i < (int)this.bt_map_kousei_dat[(int)app.btbg_kousei_tbl_idx][0]; i++)
        {
            // The layer's animation length in frames is the absolute value of its first entry.
            int num3 = (int)this.abs(app, this.bt_map_kousei_dat[(int)app.btbg_kousei_tbl_idx][1 + i * 9]);
            if ((mode == 0 && this.bt_map_kousei_dat[(int)app.btbg_kousei_tbl_idx][1 + i * 9] >= 0) || (mode == 1 && this.bt_map_kousei_dat[(int)app.btbg_kousei_tbl_idx][1 + i * 9] < 0))
            {
                int num4;
                int num5;
                // At or past the last frame the layer sits at its end position (entries +4, +5).
                // Otherwise it moves linearly from +2, +3. For example, start 100, end 200, length
                // 10 and frame 3 give 100 + 10*3 = 130, with the result truncated.
                if ((int)app.btbg_act_koma[i] >= num3 - 1)
                {
                    num4 = (int)this.bt_map_kousei_dat[(int)app.btbg_kousei_tbl_idx][1 + i * 9 + 4];
                    num5 = (int)this.bt_map_kousei_dat[(int)app.btbg_kousei_tbl_idx][1 + i * 9 + 5];
                }
                else
                {
                    float num6 = (float)(this.bt_map_kousei_dat[(int)app.btbg_kousei_tbl_idx][1 + i * 9 + 4] - this.bt_map_kousei_dat[(int)app.btbg_kousei_tbl_idx][1 + i * 9 + 2]) / (float)num3;
                    float num7 = (float)(this.bt_map_kousei_dat[(int)app.btbg_kousei_tbl_idx][1 + i * 9 + 5] - this.bt_map_kousei_dat[(int)app.btbg_kousei_tbl_idx][1 + i * 9 + 3]) / (float)num3;
                    num4 = (int)this.bt_map_kousei_dat[(int)app.btbg_kousei_tbl_idx][1 + i * 9 + 2] + (int)(num6 * (float)((int)app.btbg_act_koma[i]));
                    num5 = (int)this.bt_map_kousei_dat[(int)app.btbg_kousei_tbl_idx][1 + i * 9 + 3] + (int)(num7 * (float)((int)app.btbg_act_koma[i]));
                }
                int num8;
                // With entry +8 at 0 the pattern is fixed at entry +1. Otherwise it steps every +8
                // frames through +7 patterns. For example, base 50, +8 = 2, +7 = 3 and frame 7
                // give 50 + 3 % 3 = 50.
                if (this.bt_map_kousei_dat[(int)app.btbg_kousei_tbl_idx][1 + i * 9 + 8] == 0)
                {
                    num8 = (int)this.bt_map_kousei_dat[(int)app.btbg_kousei_tbl_idx][1 + i * 9 + 1];
                }
                else
                {
                    num8 = (int)this.bt_map_kousei_dat[(int)app.btbg_kousei_tbl_idx][1 + i * 9 + 1] + (int)app.btbg_act_koma[i] / (int)this.bt_map_kousei_dat[(int)app.btbg_kousei_tbl_idx][1 + i * 9 + 8] % (int)this.bt_map_kousei_dat[(int)app.btbg_kousei_tbl_idx][1 + i * 9 + 7];
                }
                // Draws entry +6 copies side by side. Four consecutive all_ptn values per pattern
                // are passed to SprReqSub, and the third also serves as the step between copies.
                for (int j = 0; j < (int)this.bt_map_kousei_dat[(int)app.btbg_kousei_tbl_idx][1 + i * 9 + 6]; j++)
                {
                    this.SprReqSub(this.shared_data.all_img[(int)app.all_idx[num8]], num4 + ofs_x + this.shared_data.btl_scr_ofs_x - num2 + j * (int)app.all_ptn[num8 * 4 + 2], num5 - this.screen_ofy, (int)app.all_ptn[num8 * 4], (int)app.all_ptn[num8 * 4 + 1], (int)app.all_ptn[num8 * 4 + 2], (int)app.all_ptn[num8 * 4 + 3], 0, 0, 100, 100, 0, -1, 0, 100, ab_col);
                }
            }
            // Every layer's counter advances in the mode 1 pass, whatever its sign, and wraps to 0
            // at its length. A mode 0 then mode 1 call per frame advances each counter once.
            if (mode == 1)
            {
                app.btbg_act_koma[i] += 1;
                if ((int)app.btbg_act_koma[i] >= num3)
                {
                    app.btbg_act_koma[i] = 0;
                }
            }
        }
    }
    /// <summary>
    /// Fixed-point divide with 12 fractional bits. x is scaled by 4096 in 64-bit so the product
    /// cannot overflow before dividing. For example, fix_div(3, 2) = 6144, which is 1.5. y = 0
    /// throws DivideByZeroException, and the cast back to int keeps only the low 32 bits in an
    /// unchecked context.
    /// </summary>
    public int fix_div(int x, int y)
    {
        return (int)(x * 4096L / (long)y);
    }
    /// <summary>
    /// Fixed-point multiply. The product is formed in 64-bit and then divided by BFIXED, so large
    /// operands do not overflow before scaling.
    /// </summary>
    public int fix_mul(int x, int y)
    {
        return (int)((long)x * (long)y / gameSystem.BFIXED);
    }
}
