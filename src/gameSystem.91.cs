/*
 * Drives a drag-scrolled button list, decodes swipe gestures and double taps from touch input, and
 * resets the key, touch and cursor state these routines share. dram_button_ctrl runs once per
 * update for a list slot: it feeds drag_ctrl's result through momentum, snap-to-cell correction or
 * direct drag handling. It then stores the scroll index and sub-cell offset in the per-slot
 * drag_btn_* arrays. dram_button_draw_ctrl reads those arrays afterwards to shift the draw origin
 * and first drawn entry. flick_chk and double_touch_ctrl keep their own per-index touch state
 * between calls, and key_buf_clear and the dim-key init methods put the static and per-instance
 * input buffers back to their idle values.
 */
using UnityEngine;

public partial class gameSystem
{
    /// <summary>
    /// Returns the selected entry index num7 only when drag_ctrl reports status 18 and the scroll
    /// is at rest; otherwise it returns -1. Outputs list_start (top entry) and, when no sub-cell
    /// offset remains, list_idx. num3/num4 carry the pixel offset on x/y, num2 the whole-entry
    /// offset for drawing, and num selects post-processing (1 plain, 2 direct drag, 3 flick).
    /// </summary>
    private int dram_button_ctrl(int drag_id, ref int list_start, ref int list_idx, bool flick_on, long key)
    {
        int num = 0;
        int num2 = 0;
        int num3 = 0;
        int num4 = 0;
        int num5 = 0;
        int num6 = -1;
        int num7;
        int num8 = 0;
        int num9 = 0;
        int num10 = 0;
        int num11 = 0;
        int num21;
        int num22;
        int num23 = -1;
        int num24;
        // An unset slot returns before any per-slot array is read, so drag_id must also be within
        // those arrays' bounds.
        if (this.drag_set_flg[drag_id] == 0)
        {
            return -1;
        }
        int num12 = this.drag_btn_width[drag_id];
        int num13 = this.drag_btn_height[drag_id];
        int num14 = this.drag_btn_list_all_num[drag_id];
        int num15 = this.drag_btn_retu[drag_id];
        int num16 = this.drag_btn_gyo[drag_id];
        this.drag_btn_stat[drag_id] = 0;
        // drag_ctrl fills num3/num4 with the drag offset and num7 with the touched position that
        // is compared against drag_btn_select_idx; 7 is passed as its last argument.
        int num17 = this.drag_ctrl(drag_id, out num3, out num4, out num7, out num5, out num24, flick_on, 7);
        // A list whose entry count fits within drag_btn_gyo * drag_btn_retu cannot scroll, and a
        // slot whose dram_roll_move_flg is set does not scroll here; both only let status 18
        // through.
        if ((num14 <= num16 * num15 && num17 != 18) || (this.dram_roll_move_flg[drag_id] != 0 && num17 != 18))
        {
            return -1;
        }
        if (num17 == 18 && this.drag_btn_select_idx[drag_id] != -1)
        {
            // Status 18 survives only if num7 matches the stored selection exactly while
            // dram_roll_move_flg is set, or lies within one of it otherwise; e.g. selection 3
            // accepts num7 2..4 and cancels 5.
            if ((this.dram_roll_move_flg[drag_id] != 0 && this.drag_btn_select_idx[drag_id] != num7) || (this.dram_roll_move_flg[drag_id] == 0 && (this.drag_btn_select_idx[drag_id] - 1 > num7 || this.drag_btn_select_idx[drag_id] + 1 < num7)))
            {
                num17 = 0;
            }
        }
        if (num17 == 19)
        {
            num17 = 0;
        }
        this.drag_btn_stat[drag_id] = num17;
        num2 = 0;
        // Momentum branch: a nonzero speed means a flick is still coasting.
        if (this.drag_btn_spdx[drag_id] != 0 || this.drag_btn_spdy[drag_id] != 0)
        {
            // A new touch (drag start no longer -1) interrupts the coast: the accumulated offset
            // is saved in num9/num10 and num8 = 1 makes the commit step fold it into drag_btn_idx.
            if (this.drag_start_x[drag_id] != -1 || this.drag_start_y[drag_id] != -1)
            {
                num = 1;
                num8 = 1;
                num9 = this.drag_btn_addx[drag_id];
                num10 = this.drag_btn_addy[drag_id];
                this.drag_btn_spdx[drag_id] = 0;
                this.drag_btn_spdy[drag_id] = 0;
                this.drag_btn_addx[drag_id] = 0;
                this.drag_btn_addy[drag_id] = 0;
                this.drag_btn_select_roll_cnt[drag_id] = 0;
            }
            else if (this.drag_btn_spdx[drag_id] != 0)
            {
                // Horizontal coasting loses 5 of speed per call; once speed is inside (-5, 5) the
                // travelled offset is turned into whole entries plus a snap remainder.
                this.drag_btn_addx[drag_id] += this.drag_btn_spdx[drag_id];
                if (this.drag_btn_spdx[drag_id] > 0)
                {
                    this.drag_btn_spdx[drag_id] -= 5;
                }
                else if (this.drag_btn_spdx[drag_id] < 0)
                {
                    this.drag_btn_spdx[drag_id] += 5;
                }
                num3 = this.drag_btn_addx[drag_id];
                if (this.drag_btn_spdx[drag_id] < 5 && this.drag_btn_spdx[drag_id] > -5)
                {
                    this.drag_btn_addx[drag_id] = 0;
                    this.drag_btn_spdx[drag_id] = 0;
                    int num18 = num3;
                    num3 = 0;
                    // Scrolling forward is only allowed while idx is below num14 - num16 and is
                    // clamped there. Example with width num12 = 100 and offset -270: idx += 2, the
                    // remainder 70 is past half so idx += 1 more, the offset becomes 30 and snaps
                    // back by -10 per call.
                    if (num18 < 0 && this.drag_btn_idx[drag_id] < num14 - num16)
                    {
                        this.drag_btn_idx[drag_id] += num18 * -1 / num12;
                        if (this.drag_btn_idx[drag_id] > num14 - num16)
                        {
                            this.drag_btn_idx[drag_id] = num14 - num16;
                        }
                        else
                        {
                            // C# % keeps the dividend's sign, so num18 * -1 % num12 is the
                            // positive leftover of a negative offset; offset -250 gives 50, not
                            // past half, so idx += 2 and hoseix = -50 closes by +10 per call.
                            if (num18 * -1 % num12 > num12 / 2)
                            {
                                this.drag_btn_idx[drag_id] += 1;
                                num18 = num12 + num18 % num12;
                                this.drag_btn_hosei_addx[drag_id] = -10;
                            }
                            else
                            {
                                this.drag_btn_hosei_addx[drag_id] = 10;
                            }
                            this.drag_btn_hoseix[drag_id] = num18 % num12;
                            num3 = this.drag_btn_hoseix[drag_id];
                            num = 1;
                        }
                    }
                    else if (num18 > 0 && this.drag_btn_idx[drag_id] > 0)
                    {
                        // For a positive offset the floor division is done by subtracting one more
                        // entry and shifting the remainder negative: offset 250, width 100 gives
                        // idx -= 3 and num18 = 50 - 100 = -50.
                        this.drag_btn_idx[drag_id] += num18 * -1 / num12 - 1;
                        num18 = num18 % num12 - num12;
                        if (this.drag_btn_idx[drag_id] < 0)
                        {
                            this.drag_btn_idx[drag_id] = 0;
                        }
                        else
                        {
                            if (num18 * -1 % num12 > num12 / 2)
                            {
                                this.drag_btn_idx[drag_id] += 1;
                                num18 = num12 + num18 % num12;
                                this.drag_btn_hosei_addx[drag_id] = -10;
                            }
                            else
                            {
                                this.drag_btn_hosei_addx[drag_id] = 10;
                            }
                            this.drag_btn_hoseix[drag_id] = num18 % num12;
                            num3 = this.drag_btn_hoseix[drag_id];
                            num = 1;
                        }
                    }
                }
                else
                {
                    num = 1;
                }
            }
            else
            {
                // drag_btn_spdy is kept scaled by 65535 and divided back down each call, and the
                // speed decays to 85% per call rather than by a fixed step.
                this.drag_btn_addy[drag_id] += this.drag_btn_spdy[drag_id] / 65535;
                this.drag_btn_spdy[drag_id] = this.drag_btn_spdy[drag_id] * 85 / 100;
                num4 = this.drag_btn_addy[drag_id];
                // Once the unscaled speed is inside (-5, 5), its magnitude (at least 1) becomes
                // the per-call snap step num19.
                if (this.drag_btn_spdy[drag_id] / 65535 < 5 && this.drag_btn_spdy[drag_id] / 65535 > -5)
                {
                    int num19 = this.drag_btn_spdy[drag_id] / 65535;
                    if (num19 < 0)
                    {
                        num19 *= -1;
                    }
                    else if (num19 == 0)
                    {
                        num19 = 1;
                    }
                    this.drag_btn_addy[drag_id] = 0;
                    this.drag_btn_spdy[drag_id] = 0;
                    num5 = num4;
                    num4 = 0;
                    if (num5 < 0)
                    {
                        // Vertical movement steps drag_btn_idx by drag_btn_retu per cell of height
                        // num13 and wraps around the list. Example num13 = 60, stride 3, offset
                        // -130: idx += 6, the 10-pixel leftover adds 3 more, and the remaining 50
                        // pixels snap out at -num19 per call.
                        this.drag_btn_idx[drag_id] += num5 * -1 / num13 * num15;
                        if (num5 % num13 != 0)
                        {
                            this.drag_btn_idx[drag_id] += num15;
                        }
                        num5 = num13 + num5 % num13;
                        this.drag_btn_hosei_addy[drag_id] = -num19;
                        // Wrapping subtracts the list length only once, so a single call is
                        // assumed to move less than one full list.
                        if (this.drag_btn_idx[drag_id] >= this.drag_btn_list_all_num[drag_id])
                        {
                            this.drag_btn_idx[drag_id] -= this.drag_btn_list_all_num[drag_id];
                        }
                        this.drag_btn_hoseiy[drag_id] = num5 % num13;
                        num4 = this.drag_btn_hoseiy[drag_id];
                        num = 1;
                    }
                    else if (num5 > 0 && (this.drag_btn_idx[drag_id] > 0 || (int)this.drag_btn_add_idx[drag_id] < 0))
                    {
                        if (num5 % num13 == 0)
                        {
                            this.drag_btn_idx[drag_id] += num5 * -1 / num13 * num15;
                        }
                        else
                        {
                            this.drag_btn_idx[drag_id] += num5 * -1 / num13 * num15 - num15;
                        }
                        num5 = num5 % num13 - num13;
                        if (this.drag_btn_idx[drag_id] < 0)
                        {
                            this.drag_btn_idx[drag_id] += this.drag_btn_list_all_num[drag_id];
                        }
                        this.drag_btn_hosei_addy[drag_id] = num19;
                        this.drag_btn_hoseiy[drag_id] = num5 % num13;
                        num4 = this.drag_btn_hoseiy[drag_id];
                        num = 1;
                    }
                }
                else
                {
                    num = 1;
                }
            }
        }
        else if (this.drag_btn_hoseix[drag_id] != 0 || this.drag_btn_hoseiy[drag_id] != 0)
        {
            if (this.drag_start_x[drag_id] != -1 || this.drag_start_y[drag_id] != -1)
            {
                num = 1;
                num8 = 2;
                num9 = this.drag_btn_hoseix[drag_id];
                num10 = this.drag_btn_hoseiy[drag_id];
                this.drag_btn_hoseix[drag_id] = 0;
                this.drag_btn_hoseiy[drag_id] = 0;
                this.drag_btn_hosei_addx[drag_id] = 0;
                this.drag_btn_hosei_addy[drag_id] = 0;
                this.drag_btn_select_roll_cnt[drag_id] = 0;
            }
            else
            {
                if (this.drag_btn_hoseix[drag_id] != 0)
                {
                    this.drag_btn_hoseix[drag_id] += this.drag_btn_hosei_addx[drag_id];
                    num6 = this.drag_btn_hoseix[drag_id];
                    if (num6 < 0)
                    {
                        num6 *= -1;
                    }
                    // The x snap ends once the remaining offset drops below 10 or reaches a full
                    // entry width; e.g. -50 with step +10 reaches 0 after five calls.
                    if (num6 < 10 || num6 >= num12)
                    {
                        this.drag_btn_hoseix[drag_id] = 0;
                        this.drag_btn_hosei_addx[drag_id] = 0;
                    }
                    num3 = this.drag_btn_hoseix[drag_id];
                    num = 1;
                }
                if (this.drag_btn_hoseiy[drag_id] != 0)
                {
                    this.drag_btn_hoseiy[drag_id] += this.drag_btn_hosei_addy[drag_id];
                    num6 = this.drag_btn_hoseiy[drag_id];
                    if (num6 < 0)
                    {
                        num6 *= -1;
                    }
                    int num20 = this.drag_btn_hosei_addy[drag_id];
                    if (num20 < 0)
                    {
                        num20 *= -1;
                    }
                    // The y snap ends once the remaining offset is smaller than its own step or at
                    // least a full entry height, so a step larger than 10 cannot overshoot past
                    // zero.
                    if (num6 < num20 || num6 >= num13)
                    {
                        this.drag_btn_hoseiy[drag_id] = 0;
                        this.drag_btn_hosei_addy[drag_id] = 0;
                    }
                    num4 = this.drag_btn_hoseiy[drag_id];
                    num = 1;
                }
            }
        }
        else
        {
            // A pending select roll (count set below) turns this idle call into status 18 for the
            // stored selection, so after the list has snapped the selection is reported as num23.
            if (this.drag_btn_select_roll_cnt[drag_id] > 0)
            {
                this.drag_btn_select_roll_cnt[drag_id] = 0;
                num7 = (int)this.drag_btn_select_idx[drag_id];
                this.drag_btn_stat[drag_id] = 18;
                num17 = 18;
            }
            // At rest, either nothing was pressed (status 0) or status 18 landed at least one
            // entry away from the selection; both may scroll by one step.
            if (num17 == 0 || (num17 == 18 && this.drag_btn_select_idx[drag_id] != -1 && ((int)this.drag_btn_select_idx[drag_id] - 1 >= num7 || (int)this.drag_btn_select_idx[drag_id] + 1 <= num7)))
            {
                // A key press matching mask 9 with no drag offset requests a 10-pixel vertical
                // step whose sign depends on bit 1; num11 = 1 forces the step to advance a full
                // entry instead of snapping back.
                if ((key & 9L) != 0L && num3 == 0 && num4 == 0)
                {
                    if ((key & 1L) != 0L)
                    {
                        num4 = 10;
                    }
                    else
                    {
                        num4 = -10;
                    }
                    num11 = 1;
                }
                else if (num17 == 18 && this.drag_btn_select_idx[drag_id] != -1)
                {
                    // Status 18 away from the selection starts a 10-pixel roll toward it, clears
                    // the status and sets drag_btn_select_roll_cnt so a later idle call reports
                    // the selection.
                    if ((int)this.drag_btn_select_idx[drag_id] - 1 >= num7)
                    {
                        num4 = 10;
                    }
                    else if ((int)this.drag_btn_select_idx[drag_id] + 1 <= num7)
                    {
                        num4 = -10;
                    }
                    num11 = 1;
                    num17 = 0;
                    this.drag_btn_stat[drag_id] = num17;
                    this.drag_btn_select_roll_cnt[drag_id] = 1;
                }
                if (num3 != 0 || num4 != 0)
                {
                    num21 = num3;
                    num22 = num4;
                    num3 = 0;
                    num4 = 0;
                    // drag_btn_mode 0 scrolls on x using only num21; any other mode scrolls on y
                    // using only num22, with the same rounding as the momentum branches.
                    if (this.drag_btn_mode[drag_id] == 0)
                    {
                        if (num21 < 0 && this.drag_btn_idx[drag_id] < num14 - num16)
                        {
                            this.drag_btn_idx[drag_id] += num21 * -1 / num12;
                            if (this.drag_btn_idx[drag_id] > num14 - num16)
                            {
                                this.drag_btn_idx[drag_id] = num14 - num16;
                            }
                            else
                            {
                                if (num21 * -1 % num12 > num12 / 2)
                                {
                                    this.drag_btn_idx[drag_id] += 1;
                                    num21 = num12 + num21 % num12;
                                    this.drag_btn_hosei_addx[drag_id] = -10;
                                }
                                else
                                {
                                    this.drag_btn_hosei_addx[drag_id] = 10;
                                }
                                this.drag_btn_hoseix[drag_id] = num21 % num12;
                                num3 = this.drag_btn_hoseix[drag_id];
                                num = 1;
                            }
                        }
                        else if (num21 > 0 && this.drag_btn_idx[drag_id] > 0)
                        {
                            this.drag_btn_idx[drag_id] += num21 * -1 / num12 - 1;
                            num21 = num21 % num12 - num12;
                            if (this.drag_btn_idx[drag_id] < 0)
                            {
                                this.drag_btn_idx[drag_id] = 0;
                            }
                            else
                            {
                                if (num21 * -1 % num12 > num12 / 2)
                                {
                                    this.drag_btn_idx[drag_id] += 1;
                                    num21 = num12 + num21 % num12;
                                    this.drag_btn_hosei_addx[drag_id] = -10;
                                }
                                else
                                {
                                    this.drag_btn_hosei_addx[drag_id] = 10;
                                }
                                this.drag_btn_hoseix[drag_id] = num21 % num12;
                                num3 = this.drag_btn_hoseix[drag_id];
                                num = 1;
                            }
                        }
                    }
                    else if (num22 < 0)
                    {
                        this.drag_btn_idx[drag_id] += num22 * -1 / num13 * num15;
                        // With num11 set, a -10 step at height 60 adds one stride to idx and
                        // leaves a 50-pixel offset that closes by 10 per call over five calls.
                        if (num22 * -1 % num13 > num13 / 2 || num11 != 0)
                        {
                            if (num22 % num13 != 0)
                            {
                                this.drag_btn_idx[drag_id] += num15;
                            }
                            if (this.drag_btn_idx[drag_id] >= this.drag_btn_list_all_num[drag_id])
                            {
                                this.drag_btn_idx[drag_id] -= this.drag_btn_list_all_num[drag_id];
                            }
                            num22 = num13 + num22 % num13;
                            this.drag_btn_hosei_addy[drag_id] = -10;
                        }
                        else
                        {
                            this.drag_btn_hosei_addy[drag_id] = 10;
                        }
                        this.drag_btn_hoseiy[drag_id] = num22 % num13;
                        num4 = this.drag_btn_hoseiy[drag_id];
                        num = 1;
                    }
                    else if (num22 > 0)
                    {
                        if (num22 % num13 == 0)
                        {
                            this.drag_btn_idx[drag_id] += num22 * -1 / num13 * num15;
                        }
                        else
                        {
                            this.drag_btn_idx[drag_id] += num22 * -1 / num13 * num15 - num15;
                        }
                        num22 = num22 % num13 - num13;
                        if (this.drag_btn_idx[drag_id] < 0)
                        {
                            this.drag_btn_idx[drag_id] += this.drag_btn_list_all_num[drag_id];
                        }
                        // Forced steps (num11 set) never advance back here: a +10 step at height
                        // 60 moves idx back one stride and leaves -50 to close by +10 per call.
                        if (num22 * -1 % num13 > num13 / 2 && num11 == 0)
                        {
                            this.drag_btn_idx[drag_id] += num15;
                            num22 = num13 + num22 % num13;
                            this.drag_btn_hosei_addy[drag_id] = -10;
                        }
                        else
                        {
                            this.drag_btn_hosei_addy[drag_id] = 10;
                        }
                        this.drag_btn_hoseiy[drag_id] = num22 % num13;
                        num4 = this.drag_btn_hoseiy[drag_id];
                        num = 1;
                    }
                }
            }
            else if (num17 >= 2 && num17 <= 17)
            {
                num = 3;
            }
            else if (num17 == 1)
            {
                num = 2;
            }
            else if (num17 == 18)
            {
                num23 = num7;
            }
        }
        // Commit an interrupted coast or snap: the saved offset becomes whole entries in
        // drag_btn_idx. drag_ctrl_start_pos_set receives the negated remainder, and drag_btn_stat
        // takes drag_mode's value.
        if (num8 != 0)
        {
            num21 = num9;
            num22 = num10;
            num = 1;
            if (this.drag_btn_mode[drag_id] == 0)
            {
                this.drag_btn_idx[drag_id] += num21 * -1 / num12;
                num3 = num21 % num12;
                this.drag_ctrl_start_pos_set(drag_id, -num3, 0);
            }
            else
            {
                this.drag_btn_idx[drag_id] += num22 * -1 / num13 * num15;
                num4 = num22 % num13;
                this.drag_ctrl_start_pos_set(drag_id, 0, -num4);
            }
            // The committed index is wrapped once in either direction to stay within 0..list
            // length - 1.
            if (this.drag_btn_idx[drag_id] >= this.drag_btn_list_all_num[drag_id])
            {
                this.drag_btn_idx[drag_id] -= this.drag_btn_list_all_num[drag_id];
            }
            else if (this.drag_btn_idx[drag_id] < 0)
            {
                this.drag_btn_idx[drag_id] += this.drag_btn_list_all_num[drag_id];
            }
            this.drag_btn_stat[drag_id] = this.drag_mode[drag_id];
        }
        // Split the current pixel offset into a whole-entry offset num2 and a sub-entry remainder;
        // num21/num22 keep the full offset for seeding momentum and adjusting the drag start.
        if (num != 0)
        {
            num21 = num3;
            num22 = num4;
            if (this.drag_btn_mode[drag_id] == 0)
            {
                if (num3 < 0)
                {
                    num2 = num3 * -1 / num12;
                    num3 %= num12;
                    // Hitting the end of the list pins idx at its last valid start and zeroes the
                    // offset; during a direct drag the drag start is shifted by the same offset.
                    if (this.drag_btn_idx[drag_id] + num2 >= num14 - num16)
                    {
                        num3 = 0;
                        this.drag_btn_idx[drag_id] = this.drag_btn_list_all_num[drag_id] - num16;
                        num2 = 0;
                        if (num == 2)
                        {
                            this.drag_start_x[drag_id] += num21;
                            this.drag_start_y[drag_id] += num22;
                        }
                    }
                }
                else if (num3 > 0)
                {
                    num2 = num3 * -1 / num12 - 1;
                    num3 = num3 % num12 - num12;
                    if (this.drag_btn_idx[drag_id] + num2 < 0)
                    {
                        num3 = 0;
                        this.drag_btn_idx[drag_id] = 0;
                        num2 = 0;
                        if (num == 2)
                        {
                            this.drag_start_x[drag_id] += num21;
                            this.drag_start_y[drag_id] += num22;
                        }
                    }
                }
                // Flick statuses 10..13 start leftward coasting at -30 and 2..5 rightward at +30,
                // doubled for 11 and 3, starting from the current offset.
                if (num17 >= 10 && num17 <= 13)
                {
                    this.drag_btn_spdx[drag_id] = -30;
                    if (num17 == 11)
                    {
                        this.drag_btn_spdx[drag_id] *= 2;
                    }
                    this.drag_btn_addx[drag_id] = num21;
                }
                else if (num17 >= 2 && num17 <= 5)
                {
                    this.drag_btn_spdx[drag_id] = 30;
                    if (num17 == 3)
                    {
                        this.drag_btn_spdx[drag_id] *= 2;
                    }
                    this.drag_btn_addx[drag_id] = num21;
                }
            }
            else
            {
                if (num4 < 0)
                {
                    num2 = num4 * -1 / num13 * num15;
                    num4 %= num13;
                    // num6 is the entry count rounded up to a multiple of drag_btn_retu, e.g. 10
                    // entries with stride 3 gives 12.
                    num6 = (num14 + (num15 - 1)) / num15 * num15;
                    if (this.drag_btn_spdx[drag_id] != 0 || this.drag_btn_spdy[drag_id] != 0)
                    {
                        // While coasting, passing the point that leaves (num16 - num16 / 2)
                        // strides before num6 pins idx there and stops the coast; with num16 = 5,
                        // stride 3 and num6 = 12 that point is 3.
                        if (this.drag_btn_idx[drag_id] + num2 >= num6 - (num16 - num16 / 2) * num15 && this.drag_btn_idx[drag_id] < num6 - (num16 - num16 / 2) * num15 - num15)
                        {
                            num4 = 0;
                            this.drag_btn_idx[drag_id] = num6 - (num16 - num16 / 2) * num15;
                            num2 = 0;
                            this.drag_btn_addy[drag_id] = 0;
                            this.drag_btn_spdy[drag_id] = 0;
                            if (num == 2)
                            {
                                this.drag_start_x[drag_id] += num21;
                                this.drag_start_y[drag_id] += num22;
                            }
                        }
                    }
                }
                else if (num4 > 0)
                {
                    num2 = num4 * -1 / num13 * num15 - num15;
                    num4 = num4 % num13 - num13;
                    if (this.drag_btn_spdx[drag_id] != 0 || this.drag_btn_spdy[drag_id] != 0)
                    {
                        // Coasting backward past -(num16 / 2) strides pins idx at the list length
                        // minus that amount (10 - 6 = 4 for 10 entries, num16 = 5, stride 3) and
                        // stops the coast.
                        if (this.drag_btn_idx[drag_id] + num2 < num16 / 2 * num15 * -1)
                        {
                            num4 = 0;
                            this.drag_btn_idx[drag_id] = num16 / 2 * num15 * -1 + num14;
                            num2 = 0;
                            this.drag_btn_addy[drag_id] = 0;
                            this.drag_btn_spdy[drag_id] = 0;
                            if (num == 2)
                            {
                                this.drag_start_x[drag_id] += num21;
                                this.drag_start_y[drag_id] += num22;
                            }
                        }
                    }
                }
                // Vertical flick statuses 6..9 and 14..17 set speeds of 20, 30, 40 or 50 pixels
                // per call in opposite directions, stored scaled by 65535.
                if (num17 >= 6 && num17 <= 9)
                {
                    this.drag_btn_spdy[drag_id] = -(20 + (num17 - 6) * 10) * 65535;
                    this.drag_btn_addy[drag_id] = num22;
                }
                else if (num17 >= 14 && num17 <= 17)
                {
                    this.drag_btn_spdy[drag_id] = (20 + (num17 - 14) * 10) * 65535;
                    this.drag_btn_addy[drag_id] = num22;
                }
            }
        }
        list_start = (int)this.drag_btn_idx[drag_id];
        // list_idx is only refreshed when the list is resting on a whole entry, wrapped once past
        // the entry count; during motion the caller's value is left as it was.
        if (num3 == 0 && num4 == 0)
        {
            list_idx = list_start + (int)this.drag_btn_select_idx[drag_id];
            if (list_idx >= num14)
            {
                list_idx -= num14;
            }
        }
        // These three values are what dram_button_draw_ctrl reads to place the moving list.
        this.drag_btn_add_idx[drag_id] = num2;
        this.drag_btn_add_posx[drag_id] = num3;
        this.drag_btn_add_posy[drag_id] = num4;
        return num23;
    }
	/// <summary>
	/// Reads the state left by dram_button_ctrl; returns 1 and offsets x or y (only the axis
	/// matching drag_btn_mode) while a drag, coast or snap is in progress, otherwise returns 0 with
	/// the resting list_start.
	/// </summary>
	private int dram_button_draw_ctrl(int drag_id, ref int x, ref int y, ref int list_start)
	{
		int num = 0;
		int num2 = 0;
		int num3 = 0;
		int num4 = 0;
		int num5 = 0;
		int num7 = 0;
		int num8 = 0;
		int num9 = 0;
		if (this.drag_set_flg[drag_id] == 0)
		{
			return 0;
		}
		num7 = this.drag_btn_list_all_num[drag_id];
		num8 = this.drag_btn_retu[drag_id];
		num9 = this.drag_btn_gyo[drag_id];
		num = (int)this.drag_btn_idx[drag_id];
		// The extra visible slot is one entry in mode 0 and one drag_btn_retu stride otherwise,
		// added whenever any offset or speed is nonzero.
		num += (int)this.drag_btn_add_idx[drag_id];
		if (this.drag_btn_mode[drag_id] == 0)
		{
			num2 = num9;
			if (this.drag_btn_add_posx[drag_id] != 0 || this.drag_btn_add_posy[drag_id] != 0 || this.drag_btn_hoseix[drag_id] != 0 || this.drag_btn_hoseiy[drag_id] != 0 || this.drag_btn_spdx[drag_id] != 0 || this.drag_btn_spdy[drag_id] != 0)
			{
				num2++;
			}
		}
		else
		{
			num2 = num9 * num8;
			if (this.drag_btn_add_posx[drag_id] != 0 || this.drag_btn_add_posy[drag_id] != 0 || this.drag_btn_hoseix[drag_id] != 0 || this.drag_btn_hoseiy[drag_id] != 0 || this.drag_btn_spdx[drag_id] != 0 || this.drag_btn_spdy[drag_id] != 0)
			{
				num2 += num8;
			}
		}
		num3 = (num4 = 0);
		if (this.drag_btn_stat[drag_id] == 1 || this.drag_btn_spdx[drag_id] != 0 || this.drag_btn_spdy[drag_id] != 0 || this.drag_btn_hoseix[drag_id] != 0 || this.drag_btn_hoseiy[drag_id] != 0)
		{
			if (this.drag_btn_mode[drag_id] == 0)
			{
				num3 = this.drag_btn_add_posx[drag_id];
			}
			else
			{
				num4 = this.drag_btn_add_posy[drag_id];
			}
			num5 = 1;
		}
		if (num5 != 0 || this.drag_btn_stat[drag_id] == 1)
		{
			x += num3;
			y += num4;
			// While moving, the first drawn entry includes the whole-entry offset from the last
			// control pass, so it can be negative or past the end before wrapping by the caller.
			list_start = (int)this.drag_btn_idx[drag_id] + (int)this.drag_btn_add_idx[drag_id];
			return 1;
		}
		list_start = (int)this.drag_btn_idx[drag_id];
		return 0;
	}

    /// <summary>
    /// Returns a swipe direction 0..3 on the call where the touch is released, or -1; key_idx - 50
    /// selects the per-swipe slot, so key_idx must be at least 50.
    /// </summary>
    public int flick_chk(int key_idx, int x, int y, int wh, int ht, int st_x, int st_y, int st_wh, int st_ht)
    {
        int num = key_idx - 50;
        int num2 = -1;
        this.flick_end_flg = 0;
        // Any button bit in mask 201 cancels a swipe in progress and clears its slot.
        if ((this.gameLibWork.joy & 201L) != 0L)
        {
            this.flick_start_x[num] = -1;
            this.flick_start_y[num] = -1;
            this.flick_time[num] = 0;
            return -1;
        }
        if (this.touch_pos_x[0] != -1)
        {
            int num3 = this.touch_pos_x[0];
            int num4 = this.touch_pos_y[0];
            // The start rectangle is tested in screen-offset coordinates with exclusive edges;
            // while the finger stays inside, the timer is held at 1 and the first inside position
            // is the start.
            if (num3 - this.screen_ofx > st_x && num3 - this.screen_ofx < st_x + st_wh && num4 - this.screen_ofy > st_y && num4 - this.screen_ofy < st_y + st_ht)
            {
                if (this.flick_time[num] == 0)
                {
                    this.flick_start_x[num] = num3;
                    this.flick_start_y[num] = num4;
                }
                this.flick_time[num] = 1;
            }
            else if (this.flick_time[num] < 10)
            {
                this.flick_time[num]++;
            }
        }
        else
        {
            if (this.flick_start_x[num] >= 0 && this.flick_time[num] < 10 && this.last_touch_pos_x[0] != -1)
            {
                int num5 = this.flick_start_x[num] - this.last_touch_pos_x[0];
                if (num5 < 0)
                {
                    num5 *= -1;
                }
                int num6 = this.flick_start_y[num] - this.last_touch_pos_y[0];
                if (num6 < 0)
                {
                    num6 *= -1;
                }
                // Movement must exceed 20 pixels on some axis; the larger axis wins, with ties
                // going to x. A smaller end x gives 2, a larger one 0; a smaller end y gives 1, a
                // larger one 3.
                if (num5 > 20 || num6 > 20)
                {
                    if (num5 >= num6)
                    {
                        num2 = 2;
                        if (this.flick_start_x[num] - this.last_touch_pos_x[0] < 0)
                        {
                            num2 = 0;
                        }
                    }
                    else
                    {
                        num2 = 1;
                        if (this.flick_start_y[num] - this.last_touch_pos_y[0] < 0)
                        {
                            num2 = 3;
                        }
                    }
                }
                // flick_end_flg marks that a tracked touch ended even when the movement stayed
                // under the threshold.
                this.flick_end_flg = 1;
            }
            this.flick_start_x[num] = -1;
            this.flick_start_y[num] = -1;
            this.flick_time[num] = 0;
        }
        return num2;
    }
    /// <summary>
    /// Returns every key, touch and button mapping buffer to its idle state: off buffers and button
    /// mapping slots use -1 as empty, on buffers and counters 0.
    /// </summary>
    private void key_buf_clear()
    {
        this.shared_data.analog_key_dir_flg = 0L;
        this.shared_data.analog_key_dir_flg_old = 0L;
        this.shared_data.analog_key_dir_idx_old = 0;
        gameSystem.sys_key_old_cnt = 0L;
        gameSystem.sys_key_old_cnt_w = 0L;
        this.touch_ctrl_init();
        gameSystem.sys_on_key_buff[0] = 0L;
        gameSystem.sys_off_key_buff[0] = -1L;
        gameSystem.sys_on_key_buff[1] = 0L;
        gameSystem.sys_off_key_buff[1] = -1L;
        gameSystem.last_sys_key_buff[0] = 0L;
        gameSystem.last_sys_key_buff[1] = 0L;
        gameSystem.up_sys_key_buff[0] = 0L;
        gameSystem.up_sys_key_buff[1] = 0L;
        gameSystem.sys_key_buff_idx = 0L;
        // Covers 120 button entries; only mapping slots 0..7 and 12 are reset, and slot 12 is the
        // value check_dim_csr_idx reads.
        for (int i = 0; i < 120; i++)
        {
            for (int j = 0; j < 8; j++)
            {
                gameSystem.sys_button_key[i, j] = -1L;
            }
            gameSystem.sys_key_ana[i, 0] = 0;
            gameSystem.sys_key_ana[i, 1] = 0;
            for (int j = 0; j < 3; j++)
            {
                for (int k = 0; k < 2; k++)
                {
                    gameSystem.sys_button_set_move[i, j, k] = -1;
                }
            }
            gameSystem.sys_key_proc[i] = 0;
            gameSystem.sys_key_draw_proc[i] = 0;
            gameSystem.sys_button_set_idx[i] = -1;
            gameSystem.sys_button_key[i, 12] = -1L;
        }
        // The three previous-move positions use -1 so the next move has no earlier point to
        // compare with.
        for (int l = 0; l < 3; l++)
        {
            this.old_mv_x[l] = -1;
            this.old_mv_y[l] = -1;
            this.old_mv_x2[l] = -1;
            this.old_mv_y2[l] = -1;
        }
    }
    /// <summary>
    /// mode switches double-tap detection on or off; all three finger slots are cleared either way.
    /// </summary>
    private void double_touch_init(bool mode)
    {
        this.double_touch_chk_flg = mode;
        for (int i = 0; i < 3; i++)
        {
            this.double_touch_chk_time[i] = 0f;
            this.double_touch_stat[i] = 0;
        }
    }
    /// <summary>
    /// A tid of 0..2 checks that finger only; any other value reports a double tap on any finger.
    /// </summary>
    private bool double_touch_chk(int tid)
    {
        bool result = false;
        if (this.double_touch_chk_flg)
        {
            if (tid >= 0 && tid < 3)
            {
                if (this.double_touch_stat[tid] == 2)
                {
                    result = true;
                }
            }
            else
            {
                for (int i = 0; i < 3; i++)
                {
                    if (this.double_touch_stat[i] == 2)
                    {
                        result = true;
                        break;
                    }
                }
            }
        }
        return result;
    }
    /// <summary>
    /// Tracks fingerId 0..2 through states 0 (idle), 1 (first tap seen) and 2 (double tap); state 2
    /// is cleared at the start of the next call, so it is visible for one update only.
    /// </summary>
    private void double_touch_ctrl()
    {
        if (this.double_touch_chk_flg)
        {
            for (int i = 0; i < 3; i++)
            {
                if (this.double_touch_stat[i] == 2)
                {
                    this.double_touch_stat[i] = 0;
                }
            }
            int touchCount = Input.touchCount;
            for (int i = 0; i < touchCount; i++)
            {
                Touch touch = Input.GetTouch(i);
                int fingerId = touch.fingerId;
                if (fingerId < 3)
                {
                    if (this.double_touch_stat[fingerId] == 1)
                    {
                        // A second Began within 0.3 s of real time gives state 2; e.g. taps at
                        // 1.00 s and 1.20 s. Time.realtimeSinceStartup is unaffected by
                        // Time.timeScale.
                        if (Time.realtimeSinceStartup - this.double_touch_chk_time[fingerId] < 0.3f)
                        {
                            if (touch.phase == TouchPhase.Began)
                            {
                                this.double_touch_stat[fingerId] = 2;
                                this.double_touch_chk_time[fingerId] = 0f;
                                continue;
                            }
                        }
                        else
                        {
                            // After the window expires the slot resets, and continue stops that
                            // same touch from starting a new first tap in this call.
                            this.double_touch_stat[fingerId] = 0;
                            this.double_touch_chk_time[fingerId] = 0f;
                            continue;
                        }
                    }
                    else if (touch.phase == TouchPhase.Began)
                    {
                        this.double_touch_stat[fingerId] = 1;
                        this.double_touch_chk_time[fingerId] = Time.realtimeSinceStartup;
                    }
                }
            }
        }
    }
    private void dim_key_work_init()
    {
        // Allocates the 10-by-10 cursor grid that check_dim_csr_idx indexes; it must run before
        // that lookup and again after dim_key_work_free.
        for (int i = 0; i < 10; i++)
        {
            this.check_key_dim_tbl[i] = new int[10];
        }
    }
    private void dim_key_work_free()
    {
        for (int i = 0; i < 10; i++)
        {
            this.check_key_dim_tbl[i] = null;
        }
    }
    private void dim_key_reset()
    {
        this.sys_key_flg = (this.sys_key_wait = 0);
        this.sys_menu_csr_add_x = (this.sys_menu_csr_add_y = 0);
        this.sys_menu_csr_add_x_old = (this.sys_menu_csr_add_y_old = 0);
    }
    private void check_dim_key_init()
    {
        this.check_key_dim_sx = (this.check_key_dim_sy = 0);
        // 9999 is an initial minimum so any measured distance replaces it, with -1 meaning no
        // nearest entry found yet.
        this.check_key_dim_min_x = 9999;
        this.check_key_dim_min_y = 9999;
        this.check_key_dim_min_idx = -1;
        this.sys_menu_csr_select = 0;
        this.sys_menu_csr_add_x = (this.sys_menu_csr_add_y = 0);
        this.sys_menu_csr_add_x_old = (this.sys_menu_csr_add_y_old = 0);
        this.check_dim_key_csr_init();
        this.dim_key_flg = 0;
        // Both button-number fields start at -1.
        this.icade_btn_num = (this.icade_btn_num_trg = -1);
        this.icade_cur_snd_ok = 1;
        this.icade_cur_loop_typ = 0;
        this.menu_ok_wait = 0;
    }
    private void check_dim_key_csr_init()
    {
        this.check_dim_key_csr_x = (this.check_dim_key_csr_y = 0);
        this.check_dim_key_csr_num = -1;
        this.check_dim_key_csr_num_chg_wait = 0;
    }
    /// <summary>
    /// Sets the cursor entry number and its change wait together.
    /// </summary>
    private void check_dem_key_csr_pos_set(int num, int wait)
    {
        this.check_dim_key_csr_num = num;
        this.check_dim_key_csr_num_chg_wait = wait;
    }
    /// <summary>
    /// Maps the cursor cell (x, y) to a button entry through the grid, then returns that entry's
    /// slot 12 value; both cursor values must be within 0..9.
    /// </summary>
    private int check_dim_csr_idx()
    {
        int num = this.check_key_dim_tbl[this.check_dim_key_csr_x][this.check_dim_key_csr_y];
        return (int)gameSystem.sys_button_key[num, 12];
    }
}
