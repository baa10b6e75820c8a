/*
 * Integer angle and distance math lives here alongside a 100-slot effect request buffer and thin
 * 2D draw and sound wrappers. Effects enter through effect_request_sub, which either fills one
 * slot with efe_req or expands a linked animation number into several slots via ani_link_req or
 * ani_link_req2. draw_req_effect then counts each pending slot's wait down and hands it to
 * efe_particle_set_sub, which spawns the particle through the scene object "Particle2". A slot is
 * free while its efe_no is -1, the value efe_init writes back, and efe_control frees every
 * occupied slot when req_efe_idx is not positive. Most draw wrappers double coordinates when
 * draw_pos_bai_flg is set and then add sys_2d_ofs_x/y before calling the lower-level routine.
 */
using System;
using UnityEngine;
using Glb;

public partial class gameSystem
{

/// <summary>
/// Builds the result from a three-level continued fraction evaluated from the innermost term
/// outward, with fix_mul and fix_div doing all arithmetic. Inputs beyond ±FIX are first replaced by
/// their reciprocal so the fraction only sees values within ±FIX, and the result is then reflected
/// around fix_div(N, 8192).
/// </summary>
public int _atan(int x)
{
    int N = 12867;
    int FIX = 4096;
    int flag;
    int i;
    int k, z, zn;
    // flag keeps the sign of a large input so the reflection at the end can be applied. An input
    // exactly equal to ±FIX stays on the direct path with flag 0.
    if (x > FIX) { flag = 1; x = fix_div(FIX, x); }
    else if (x < -FIX) { flag = -1; x = fix_div(FIX, x); }
    else flag = 0;
    z = 0;
    // i runs from 3 down to 1 so that each pass's z becomes part of the next pass's denominator,
    // which means the loop order cannot be reversed.
    for (i = 3; i >= 1; i--)
    {
        int t1;
        t1 = fix_mul(i << KEY_DIR_SC_UP, i << KEY_DIR_SC_UP);
        t1 = fix_mul(t1, x);
        t1 = fix_mul(t1, x);
        zn = fix_mul(8192, i << KEY_DIR_SC_UP) + FIX + z;
        z = fix_div(t1, zn);
    }
    // For reciprocal inputs the fraction's value is subtracted from fix_div(N, 8192), or from its
    // negation when the input was negative.
    if (flag > 0) return (fix_div(N, 8192) - fix_div(x, FIX + z));
    else if (flag < 0) return (-fix_div(N, 8192) - fix_div(x, FIX + z));
    else return (fix_div(x, FIX + z));
}

/// <summary>
/// Picks the quadrant from the signs of x and y and uses _atan only on the ratio y/x. N is treated
/// as the half-turn value: the negative x axis returns N, and the y axes return ±N/2. The origin
/// returns 0.
/// </summary>
public int _atan2(int y, int x)
{
    int arc = 0;
    const int N = 12867;
    // The x == 0 cases are handled before fix_div(y, x) so that the ratio is never taken with a
    // zero divisor.
    if ((x == 0 && y == 0))
    {
        arc = 0;
    }
    else if (x == 0)
    {
        if (y > 0) arc = N / 2;
        else arc = -N / 2;
    }
    else if (y == 0 && x < 0)
    {
        arc = N;
    }
    else
    {
        // For x < 0 the ratio's sign is opposite to the quadrant, so N is added or subtracted to
        // move the result into the second or third quadrant. This gives a result roughly in -N..N.
        int z = fix_div(y, x);
        if (y > 0 && x > 0) arc = _atan(z);
        else if (y > 0 && x < 0) arc = _atan(z) + N;
        else if (y < 0 && x < 0) arc = -(_atan(-z) + N);
        else arc = -(_atan(-z));
    }
    return arc;
}

/// <summary>
/// Converts the direction from (x1, y1) toward (x2, y2) into a step count from 0 to 4095. Both
/// differences are scaled by 10, which leaves their ratio unchanged.
/// </summary>
public int search_deg4096(int x1, int y1, int x2, int y2)
{
    int arc;
    int deg_cycle = 100;
    int period = search_fixpi * deg_cycle / 128 / KEY_DIR_2;
    arc = _atan2((y2 - y1) * 10, (x2 - x1) * 10);
    // Negative angles are wrapped up by a full turn of search_fixpi * 2, so every value fed into
    // the division below is non-negative.
    if (arc < 0) arc = search_fixpi * 2 + arc;
    // Adding period / 2 before the division rounds to the nearest step instead of truncating.
    arc = (arc * deg_cycle + period / 2) / period;
    // Rounding near a full turn can reach 4096, so the result is clamped to keep it within
    // 0..4095.
    if (arc >= 4096) arc = 4095;
    return arc;
}

/// <summary>
/// Euclidean distance, rounded down by get_sqrt, computed from the sum of the squared differences.
/// </summary>
public int get_distance(int x1, int y1, int x2, int y2)
{
    return (get_sqrt((long)((x1 - x2) * (x1 - x2) + (y1 - y2) * (y1 - y2))));
}

/// <summary>
/// Integer square root by Newton iteration, starting from r itself and stopping once the estimate
/// stops falling. Using a = r - 1 in the update makes the result the floor of the root, so perfect
/// squares come out exact. Tracing r = 10 gives the estimates 5, then 3, then 3, and returns 3.
/// Inputs of 1 or less skip the loop and are returned unchanged.
/// </summary>
public int get_sqrt(long r)
{
    long x;
    long a = r - 1;
    if (a > 0)
    {
        long y;
        do
        {
            x = r;
            y = (a / r + r) / 2;
            r = y;
        } while (x > y);
    }
    return (int)(r);
}

/// <summary>
/// Zeroes the position and anchor arrays for the first KEY_DIR_SC_UP character indices.
/// </summary>
void btl_chr_work_init()
{
    int i;
    for (i = 0; i < KEY_DIR_SC_UP; i++)
    {
        gameLibWork.btl_chr_pos[i] = 0;
        gameLibWork.btl_chr_down_x[i] = gameLibWork.btl_chr_down_y[i] = 0;
        gameLibWork.btl_chr_top_y[i] = gameLibWork.btl_chr_cen_x[i] = gameLibWork.btl_chr_cen_y[i] = 0;
    }
}
void i3d_flush() { }

/// <summary>
/// Only player indices (idx below btl_ply_max) whose btl_chr_pos is 2 are shifted by KEY_DIR_29,
/// and every other x is returned as given.
/// </summary>
int pos_x_get(int idx, int x)
{ if (idx < gameLibWork.btl_ply_max && gameLibWork.btl_chr_pos[idx] == 2) x += KEY_DIR_29; return x; }
int pos_y_get(int idx, int y)
{ return y; }

/// <summary>
/// A speed of 0 is replaced by 1, so the stored offset speed is never zero.
/// </summary>
void camera_ofs_set(int ofs_x, int spd)
{
    shared_data.btl_scr_ofs_x_sub = ofs_x;
    shared_data.btl_scr_ofs_spd = spd;
    if (shared_data.btl_scr_ofs_spd == 0) shared_data.btl_scr_ofs_spd = 1;
}

/// <summary>
/// Returns a slot to its free state. efe_no -1 is the free marker checked by efe_req, efe_control
/// and draw_req_effect, and efe_file_no -1 tells draw_req_effect there is nothing left to emit. The
/// wait, flag and target position fields are left alone because efe_req writes them when it claims
/// the slot.
/// </summary>
void efe_init(int buff_no)
{
    shared_data.efe_buff_data_efe_no[buff_no] = (short)(-1);				//エフェクト番号
    shared_data.efe_buff_data_x[buff_no] = 0;					//ｘ
    shared_data.efe_buff_data_y[buff_no] = 0;					//ｙ
    shared_data.efe_buff_data_z[buff_no] = 0;
    efe_buff_data_mode[buff_no] = 0;					//モード
    efe_buff_data_act_mode[buff_no] = 0;					//モード
    efe_buff_data_efe_file_no[buff_no] = (short)(-1);
    efe_buff_data_size[buff_no] = 1f;
}

/// <summary>
/// Frees all 100 slots and zeroes both the request count and the search start.
/// </summary>
void efe_all_reset(int bmp_st, int cut_st)
{
    int cnt;
    for (cnt = 0; cnt < 100; cnt++)
    {
        efe_init(cnt);
    }
    shared_data.effect_req_cnt = 0;
    shared_data.efe_req_idx_start = 0;
}

/// <summary>
/// First-fit search for a free slot, starting at efe_req_idx_start and going up to 99. It returns
/// the slot index, or -1 when no free slot exists in that range. Slots below the start index are
/// not searched. Positions are truncated to short and mode and pal to sbyte, and pal becomes the
/// act_mode that draw_req_effect checks.
/// </summary>
int efe_req(int efe_file_no, int efe_no, int x, int y, int z, int mode, int wait, int pal, float size, Vector3 tag, Vector3 tag2)
{
    int cnt;
    int start = shared_data.efe_req_idx_start;
    int idx = -1;

    // The start index is cleared immediately so it applies to this call only. ani_link_req
    // restores it after every entry so that all entries of one chain share the same base.
    shared_data.efe_req_idx_start = 0;

    for (cnt = start; cnt < 100; cnt++)
    {
        if (shared_data.efe_buff_data_efe_no[cnt] == -1)
        {
            efe_init(cnt);
            shared_data.efe_buff_data_efe_no[cnt] = (short)efe_no;
            shared_data.efe_buff_data_x[cnt] = (short)x;
            shared_data.efe_buff_data_y[cnt] = (short)y;
            shared_data.efe_buff_data_z[cnt] = (short)z;
            efe_buff_data_mode[cnt] = (sbyte)mode;
            efe_buff_data_efe_file_no[cnt] = (short)efe_file_no;
            efe_buff_data_mk_wait[cnt] = (short)wait;
            efe_buff_hatudou_pos[cnt] = tag;
            efe_buff_target_pos[cnt] = tag2;
            efe_buff_data_size[cnt] = size;
            efe_buff_data_act_mode[cnt] = (sbyte)pal;
            shared_data.efe_buff_data_flg[cnt] = 0;
            shared_data.effect_req_cnt++;
            // req_efe_idx is raised only for effect numbers below 420. That counter is what keeps
            // efe_control from freeing occupied slots.
            if (efe_no < 420)
            {
                req_efe_idx++;
            }
            idx = cnt;
            break;
        }
    }
    return idx;
}

/// <summary>
/// -1 is ignored, so a failed efe_req result can be passed straight in, and the request count never
/// drops below zero.
/// </summary>
void efe_kill(int buff_no)
{
    if (buff_no != -1)
    {
        efe_init(buff_no);
        if (shared_data.effect_req_cnt > 0) shared_data.effect_req_cnt -= 1;
    }
}

/// <summary>
/// Both draw flags are cleared on every call. While req_efe_idx is positive, any occupied slot sets
/// now_effect_draw_flg. Otherwise each occupied slot is freed and the counter is pinned at 0.
/// </summary>
void efe_control()
{
    int cnt;

    shared_data.now_effect_draw_flg = 0;
    shared_data.efe_chr_draw_flg = 0;

    for (cnt = 0; cnt < 100; cnt++)
    {
        if (shared_data.efe_buff_data_efe_no[cnt] != -1)
        {
            if (req_efe_idx > 0)
            {
                shared_data.now_effect_draw_flg = 1;
            }
            else
            {
                efe_kill(cnt);
                req_efe_idx = 0;
            }
        }
    }
}

/// <summary>
/// Rotates pos[0..1] in place around (cx, cy). rt is first folded into 0..359 and then negated, so
/// the same rt turns the point the opposite way to spr_rotate2. For example, rt = 370 becomes 10
/// and then -10.
/// </summary>
void spr_rotate(int rt, int cx, int cy, int[] pos)
{
    while (rt >= 360)
    {
        rt -= 360;
    }
    while (rt < 0)
    {
        rt += 360;
    }
    rt = -rt;
    int si = sin_get(rt);
    int co = cos_get(rt);
    int sx1 = pos[0] - cx;
    int sy1 = pos[1] - cy;
    // Each product is divided by _KEY_DIR_2 separately, so truncation happens per term before the
    // terms are summed.
    pos[0] = (int)((sx1 * co / _KEY_DIR_2 - sy1 * si / _KEY_DIR_2) + cx);
    pos[1] = (int)((sx1 * si / _KEY_DIR_2 + sy1 * co / _KEY_DIR_2) + cy);
}
/// <summary>
/// rt is passed to sin_get and cos_get without folding, and those functions wrap only one turn. So
/// rt should stay within -360..719.
/// </summary>
void spr_rotate2(int rt, int cx, int cy, int[] pos)
{
    int si = sin_get(rt);
    int co = cos_get(rt);
    int sx1 = pos[0] - cx;
    int sy1 = pos[1] - cy;
    pos[0] = (int)((sx1 * co / _KEY_DIR_2 - sy1 * si / _KEY_DIR_2) + cx);
    pos[1] = (int)((sx1 * si / _KEY_DIR_2 + sy1 * co / _KEY_DIR_2) + cy);
}

int effect_request(int efe_no, int x, int y, int z, int mode, int wait, float size, Vector3 tag, Vector3 tag2)
{
    return effect_request_sub(efe_no, x, y, z, mode, wait, size, 0, tag, tag2);
}
/// <summary>
/// Every request resets the effect camera fields and effect_data_num. Numbers from 430 upward are
/// linked animations, sent to ani_link_req2 when act_mode is nonzero and to ani_link_req otherwise.
/// Anything lower fills a single slot with file number 0 and pal 0. The result is a slot index, or
/// -1.
/// </summary>
int effect_request_sub(int efe_no, int x, int y, int z, int mode, int wait, float size, int act_mode, Vector3 tag, Vector3 tag2)
{
    efe_cam_idx = -1;
    efe_cam_time = 2;
    efe_cam_idx_off_flg = false;

    shared_data.effect_data_num = 0;

    if (efe_no >= 430)
    {
        if (act_mode != 0)
        {
            return ani_link_req2(efe_no, x, y, z, mode, wait, size, tag, tag2);
        }
        return ani_link_req(efe_no, x, y, z, mode, wait, size, tag, tag2);
    }
    shared_data.effect_data_num++;
    return efe_req(0, efe_no, x, y, z, mode, wait, 0, size, tag, tag2);
}
/// <summary>
/// Emits every pending slot whose wait has run out. A slot is pending while both efe_no and
/// efe_file_no are set. The current actor context is saved first because slots with a nonzero
/// act_mode temporarily swap in the "2" object, motion name and position while the particle is
/// spawned.
/// </summary>
void draw_req_effect(int mode, int z_mode)
{
    int cnt;
    bool wait_flg;
    byte idx = now_act_ply_obj_idx;
    GameObject backup_obj = now_act_ply_obj;
    string name = now_ply_motion_name;
    Vector3 pos = now_act_ply_pos;

    gameLibWork.efe_req_wait_chk = false;
    for (cnt = 0; cnt < 100; cnt++)
    {
        //エフェクト表示依頼有り
        if (shared_data.efe_buff_data_efe_no[cnt] != -1 && efe_buff_data_efe_file_no[cnt] != -1)
        {
            // A negative mk_wait, as stored by ani_link_req, spawns at once and becomes a particle
            // delay through / -100f, so -150 gives a delay of 1.5. A positive wait is counted down
            // once per call and spawns with zero delay when it reaches 0.
            if (efe_buff_data_mk_wait[cnt] <= 0)
            {
                if (efe_buff_data_act_mode[cnt] != 0)
                {
                    now_act_ply_obj_idx = now_act_ply_obj_idx2;
                    now_act_ply_obj = now_act_ply_obj2;
                    now_ply_motion_name = now_ply_motion_name2;
                    now_act_ply_pos = now_act_ply_pos2;
                }
                wait_flg = true;
                // wait_flg turns false when the target character (mode - 1) still has a nonzero
                // btl_req_wait_time. Mode 0 skips this check.
                if (efe_buff_data_mode[cnt] > 0)
                    if (gameLibWork.btl_req_wait_time[efe_buff_data_mode[cnt] - 1] != 0)
                        wait_flg = false;
                // Mode 0 gives -1 here, so untargeted effects take the player branch with rot_y 0
                // and z_vec 1. Targets at or beyond btl_ply_max get 180 and -1. Stored positions
                // are in hundredths and are divided by 100f.
                if (efe_buff_data_mode[cnt] - 1 < gameLibWork.btl_ply_max)
                {
                    efe_particle_set_sub((int)shared_data.efe_buff_data_efe_no[cnt], shared_data.efe_buff_data_x[cnt] / 100f, shared_data.efe_buff_data_y[cnt] / 100f, shared_data.efe_buff_data_z[cnt] / 100f, (float)0.0, (float)1.0, (float)efe_buff_data_size[cnt], efe_buff_data_mk_wait[cnt] / -100f, efe_buff_hatudou_pos[cnt], efe_buff_target_pos[cnt], "", efe_buff_data_mode[cnt], wait_flg);
                }
                else
                {
                    efe_particle_set_sub((int)shared_data.efe_buff_data_efe_no[cnt], shared_data.efe_buff_data_x[cnt] / 100f, shared_data.efe_buff_data_y[cnt] / 100f, shared_data.efe_buff_data_z[cnt] / 100f, (float)180.0, (float)-1.0, (float)efe_buff_data_size[cnt], efe_buff_data_mk_wait[cnt] / -100f, efe_buff_hatudou_pos[cnt], efe_buff_target_pos[cnt], "", efe_buff_data_mode[cnt], wait_flg);
                }
                if (efe_buff_data_act_mode[cnt] != 0)
                {
                    now_act_ply_obj_idx = idx;
                    now_act_ply_obj = backup_obj;
                    now_ply_motion_name = name;
                    now_act_ply_pos = pos;
                }
                // Clearing only the file number marks the slot as emitted while keeping it
                // occupied, so it is not spawned twice and stays counted until it is killed.
                efe_buff_data_efe_file_no[cnt] = -1;
            }
            else
            {
                efe_buff_data_mk_wait[cnt]--;
                // Tells callers that at least one slot is still counting down.
                gameLibWork.efe_req_wait_chk = true;
            }
        }
    }
    shared_data.draw_counter = 0;

}

void effect_work_init()
{
    efe_all_reset(0, 0);
}

/// <summary>
/// one_draw_efe_idx holds five (number, wait) pairs at even and odd indices. A new pair goes into
/// the first pair whose number is -1, and the request is dropped if all five are taken.
/// </summary>
void one_draw_efe_no_set(int no, int wait)
{
    for (int cnt = 0; cnt < 5; cnt++)
    {
        if (shared_data.one_draw_efe_idx[cnt * 2] == -1)
        {
            shared_data.one_draw_efe_idx[cnt * 2] = (short)no;
            shared_data.one_draw_efe_idx[cnt * 2 + 1] = (short)wait;
            break;
        }
    }
}

/// <summary>
/// Returns 1 only when some stored pair matches both the number and the wait exactly.
/// </summary>
int one_draw_efe_chk(int no, int wait)
{
    int cnt;
    int ret = 0;
    for (cnt = 0; cnt < 5; cnt++)
    {
        if (shared_data.one_draw_efe_idx[cnt * 2] == no && shared_data.one_draw_efe_idx[cnt * 2 + 1] == wait)
        {
            ret = 1;
            break;
        }
    }
    return ret;
}
/// <summary>
/// tag is a 1-based character (0 leaves epos untouched). The first mov_efe_tbl row whose column 0
/// equals efe_idx decides the placement kind from column 1, and effects not in the table keep the
/// position passed in. Written positions are multiplied by 100 to match the hundredths used by
/// efe_req.
/// </summary>
void pos_mov_efe_chk(int efe_idx, int tag, int[] epos)
{
    int i;
    if (tag > 0)
    {
        tag--;
        int j = mov_efe_tbl.Length;
        for (i = 0; i < j; i++)
        {
            if (mov_efe_tbl[i][0] == efe_idx)
            {
                int idx;
                if (mov_efe_tbl[i][1] == 0)
                {
                    if (tag >= gameLibWork.btl_ply_max)
                    {
                        // Kind 0 only moves monster targets and picks a slot from btl_chr_area in
                        // multiples of three: area 8 gives (8 - 4) / 3 * 3 = 3, and area 5 gives
                        // 0.
                        idx = (gameLibWork.btl_chr_area[tag] - 4) / 3 * 3;
                        epos[0] = ((int)(btl_mon_pos_dat[idx, 0] * 100f));
                        epos[1] = ((int)(btl_mon_pos_dat[idx, 1] * 100f));
                        epos[2] = ((int)(btl_mon_pos_dat[idx, 2] * 100f));
                    }
                }
                else if (mov_efe_tbl[i][1] == 1)
                {
                    if (tag >= gameLibWork.btl_ply_max)
                    {
                        // Kind 1 uses the remainder instead, so area 8 gives (8 - 4) % 3 = 1.
                        // Players read their own row of btl_chr_pos_dat.
                        idx = (gameLibWork.btl_chr_area[tag] - 4) % 3;
                        epos[0] = ((int)(btl_mon_pos_dat[idx, 0] * 100f));
                        epos[1] = ((int)(btl_mon_pos_dat[idx, 1] * 100f));
                        epos[2] = ((int)(btl_mon_pos_dat[idx, 2] * 100f));
                    }
                    else
                    {
                        epos[0] = ((int)(gameLibWork.btl_chr_pos_dat[tag, 0] * 100f));
                        epos[1] = ((int)(gameLibWork.btl_chr_pos_dat[tag, 1] * 100f));
                        epos[2] = ((int)(gameLibWork.btl_chr_pos_dat[tag, 2] * 100f));
                    }
                }
                else if (mov_efe_tbl[i][1] == 2)
                {
                    epos[0] = 0;
                    epos[1] = 0;
                    epos[2] = -90;
                }
                else if (mov_efe_tbl[i][1] == 3)
                {
                    // Kind 3 sets a fixed depth that depends on the side: 230 for players and -220
                    // for everyone else.
                    if (tag < gameLibWork.btl_ply_max)
                    {
                        epos[0] = 0;
                        epos[1] = 0;
                        epos[2] = 230;
                    }
                    else
                    {
                        epos[0] = 0;
                        epos[1] = 0;
                        epos[2] = -220;
                    }
                }
                break;
            }
        }
    }
}

/// <summary>
/// Expands linked animation ani_no - 430 into slots. Each anime_link_tbl row holds (effect, wait)
/// pairs and ends at an effect of -1. ret ends as the result of the last efe_req call actually
/// made. effect_data_num counts every table entry, including entries that were skipped.
/// </summary>
int ani_link_req(int ani_no, int x, int y, int z, int mode, int wait, float size, Vector3 tag, Vector3 tag2)
{

    int i;
    int ret = -1;
    int efe_no;
    int start_idx;
    int[] epos = new int[3];
    int tag_org = mode;
    ani_no -= 430;
    start_idx = shared_data.efe_req_idx_start;

    for (i = 0; (anime_link_tbl[ani_no][0 + i * 2]) != -1; i++)
    {
        efe_no = (int)anime_link_tbl[ani_no][0 + i * 2];
        // A negative effect number marks an entry to be played once. Its magnitude is the real
        // effect, and the sign is checked again below.
        if (efe_no < 0)
            efe_no *= -1;

        if (one_draw_efe_chk(efe_no, (int)anime_link_tbl[ani_no][0 + i * 2 + 1]) == 0)
        {

            // A once-only entry is recorded so later requests skip it, and the target's request
            // wait is cleared. This indexes mode - 1, so mode must be at least 1 here.
            if (anime_link_tbl[ani_no][0 + i * 2] < 0)
            {
                one_draw_efe_no_set(efe_no, (int)anime_link_tbl[ani_no][0 + i * 2 + 1]);
                gameLibWork.btl_req_wait_time[mode - 1] = 0;
            }
            mode = tag_org;
            epos[0] = (int)x;
            epos[1] = (int)y;
            epos[2] = (int)z;
            pos_mov_efe_chk(efe_no, mode, epos);
            // Entries offset by SYS_KEY_BUTTON_OFF are skipped when the target is the character at
            // the head of btl_act_que_tbl.
            if (anime_link_tbl[ani_no][0 + i * 2] >= SYS_KEY_BUTTON_OFF)
            {
                efe_no = (int)anime_link_tbl[ani_no][0 + i * 2] - SYS_KEY_BUTTON_OFF;
                if (mode - 1 != gameLibWork.btl_act_que_tbl[0])
                {
                    ret = efe_req(0, efe_no, epos[0], epos[1], epos[2], mode, (int)((anime_link_tbl[ani_no][1 + i * 2] + (wait * 100 / KEY_DIR_16)) * (-1)), 0, size, tag, tag2);
                }
            }
            else if (anime_link_tbl[ani_no][1 + i * 2] < 0)
            {
                // A negative table wait becomes a positive countdown that includes wait. For
                // example, table -3 with wait 2 stores 5, which counts down over five
                // draw_req_effect calls and spawns on the sixth.
                ret = efe_req(0, efe_no, epos[0], epos[1], epos[2], mode, (int)(anime_link_tbl[ani_no][1 + i * 2] * (-1)) + wait, 0, size, tag, tag2);
            }
            else
            {
                // A non-negative table wait is stored negated, so draw_req_effect spawns it at
                // once and turns it into a delay. For example, table 50 with wait 0 stores -50 and
                // gives a delay of 0.5.
                ret = efe_req(0, efe_no, epos[0], epos[1], epos[2], mode, (int)((anime_link_tbl[ani_no][1 + i * 2] + (wait * 100 / KEY_DIR_16)) * (-1)), 0, size, tag, tag2);
            }
        }
        // efe_req zeroes the start index on each call, so it is put back here to give the next
        // entry the same search base.
        shared_data.efe_req_idx_start = (short)start_idx;
        shared_data.effect_data_num++;
    }
    shared_data.efe_req_idx_start = 0;

    return ret;
}
/// <summary>
/// Same expansion as ani_link_req, except that anime_link_tbl2 pairs start at column 2 and the
/// once-only check uses the value at column 1 + 2i. Offset entries and entries with a non-negative
/// wait pass pal 1, so draw_req_effect spawns them with the second actor context. Entries with a
/// negative wait pass 0.
/// </summary>
int ani_link_req2(int ani_no, int x, int y, int z, int mode, int wait, float size, Vector3 tag, Vector3 tag2)
{
    int i;
    int ret = -1;
    int efe_no;
    int start_idx;
    int[] epos = new int[3];
    int tag_org = mode;
    ani_no -= 430;
    start_idx = shared_data.efe_req_idx_start;

    for (i = 0; (anime_link_tbl2[ani_no][0 + i * 2 + 2]) != -1; i++)
    {
        efe_no = (int)anime_link_tbl2[ani_no][0 + i * 2 + 2];
        if (efe_no < 0)
        {
            efe_no *= -1;
        }
        if (one_draw_efe_chk(efe_no, (int)anime_link_tbl2[ani_no][0 + i * 2 + 1]) == 0)
        {
            if (anime_link_tbl2[ani_no][0 + i * 2 + 2] < 0)
            {
                one_draw_efe_no_set(efe_no, (int)anime_link_tbl2[ani_no][0 + i * 2 + 1]);
                gameLibWork.btl_req_wait_time[mode - 1] = 0;
            }
            mode = tag_org;
            epos[0] = (int)x;
            epos[1] = (int)y;
            epos[2] = (int)z;
            pos_mov_efe_chk(efe_no, mode, epos);

            if (anime_link_tbl2[ani_no][0 + i * 2 + 2] >= SYS_KEY_BUTTON_OFF)
            {
                efe_no = (int)anime_link_tbl2[ani_no][0 + i * 2 + 2] - SYS_KEY_BUTTON_OFF;
                if (mode - 1 != gameLibWork.btl_act_que_tbl[0])
                {
                    ret = efe_req(0, efe_no, epos[0], epos[1], epos[2], mode, (int)((anime_link_tbl2[ani_no][1 + i * 2 + 2] + (wait * 100 / KEY_DIR_16)) * (-1)), 1, size, tag, tag2);
                }
            }
            else if (anime_link_tbl2[ani_no][1 + i * 2 + 2] < 0)
            {
                ret = efe_req(0, efe_no, epos[0], epos[1], epos[2], mode, (int)(anime_link_tbl2[ani_no][1 + i * 2 + 2] * (-1)) + wait, 0, size, tag, tag2);
            }
            else
            {
                ret = efe_req(0, efe_no, epos[0], epos[1], epos[2], mode, (int)((anime_link_tbl2[ani_no][1 + i * 2 + 2] + (wait * 100 / KEY_DIR_16)) * (-1)), 1, size, tag, tag2);
            }
        }
        shared_data.efe_req_idx_start = (short)start_idx;
        shared_data.effect_data_num++;
    }
    shared_data.efe_req_idx_start = 0;

    return ret;
}

void efe_particle_set(int no, float x, float y, float z, float rot_y, float z_vec, float size, float wait, Vector3 tag, Vector3 tag2, string par_name)
{
    efe_particle_set_sub(no, x, y, z, rot_y, z_vec, size, wait, tag, tag2, par_name, 0, true);
}

/// <summary>
/// Stores the speed, delay and size for the particle system. For a targeted mode, it also sets
/// now_tag_pos and now_tag_obj for character mode - 1.
/// </summary>
void efe_particle_set_sub(int no, float x, float y, float z, float rot_y, float z_vec, float size, float wait, Vector3 tag, Vector3 tag2, string par_name, int mode, bool mo_flg)
{
    req_efe_speed = 1;
    req_efe_delay = wait;
    req_efe_size = size * 1;
    if (mode > 0)
    {
        Glb.Wk.game_system.efe_pos_set(gameLibWork, mode - 1, 0);
        // efe_pos_set fills gameLibWork.efe_pos in hundredths, which are converted to world units
        // here.
        now_tag_pos = new Vector3(gameLibWork.efe_pos[0] / 100f, gameLibWork.efe_pos[1] / 100f, gameLibWork.efe_pos[2] / 100f);

        if (mode - 1 < gameLibWork.btl_ply_max)
        {
            // Players map through scr_hensu starting at 269, and others are numbered from index 8.
            // For example, with btl_ply_max 4, mode 6 uses cobj_data_obj[9].
            now_tag_obj = GSYS.cobj_data_obj[0 + gameLibWork.scr_hensu[269 + (mode - 1)]];
        }
        else
        {
            now_tag_obj = GSYS.cobj_data_obj[8 + (mode - 1) - gameLibWork.btl_ply_max];
        }
    }
    // The particle component is looked up by object name on every call.
    ParticleScript2 tPS = (ParticleScript2)GameObject.Find("Particle2").GetComponent("ParticleScript2");
    tag.x = tag.x;
    tag.y = tag.y;
    tag.z = tag.z;
    tag2.x = tag2.x;
    tag2.y = tag2.y;
    tag2.z = tag2.z;
    // The resource path is zero-padded to three digits, so effect 7 loads "efe/ef007".
    tPS.make_particle2("efe/ef" + String.Format("{0:D3}", no), x, y, z, 1 * size, 1 * size, 1 * size, rot_y, z_vec, tag, tag2, gameLibWork.sys_save[KEY_DIR_12] / 100f, par_name, mode, mo_flg);

}

void _setColor(int col)
{
    setColor(col);
}

/// <summary>
/// all_img maps idx to a texture, and -1 means no texture, so nothing is drawn. The whole texture
/// is drawn with a white tint and the current sprite_hanten_flg flip.
/// </summary>
void java__drawImageNum(int idx, int x, int y)
{
    if (draw_pos_bai_flg != 0)
    {
        x *= 2;
        y *= 2;
    }
    x += shared_data.sys_2d_ofs_x;
    y += shared_data.sys_2d_ofs_y;
    if (shared_data.all_img[idx] != -1)
    {
        Color col = new Color(1f, 1f, 1f, 1f);
        drawImage(shared_data.all_img[idx], x, y, 0, 0, tex_getWidth(shared_data.all_img[idx]), tex_getHeight(shared_data.all_img[idx]), 1f, 1f, 0, 0, 0, col, col, col, col, (int)0, shared_data.sprite_hanten_flg);
    }
}

void fillRoundRect(int x, int y, int sx, int sy, int aw, int ah)
{
}

/// <summary>
/// Unlike _fillRect, this passes coordinates through without doubling or screen offset.
/// </summary>
void fillRect(int x1, int y1, int sx, int dankai_sz)
{
    __fillRect(x1, y1, sx + 0, dankai_sz + 0);
}

/// <summary>
/// Computed as the sine of 90 - ang. For example, 120 becomes -30, then 330, and sin_get returns
/// -sin90_tbl[30].
/// </summary>
int cos_get(int ang)
{
    ang = 90 - ang;
    if (ang < 0) ang += 360;
    return sin_get(ang);
}

/// <summary>
/// Folds one turn into 0..359, then maps it onto sin90_tbl indices 0..90 with a sign. For example,
/// 210 becomes 30 with sign -1, and 120 reads sin90_tbl[60].
/// </summary>
int sin_get(int ang)
{
    int hugou = 1;
    if (ang < 0)
    {
        ang = ang + 360;
    }
    else if (ang >= 360)
    {
        ang -= 360;
    }
    if (ang > 0 + 180)
    {
        ang -= 180;
        hugou = -1;
    }
    if (ang <= 0 + 90)
    {
        hugou *= sin90_tbl[ang];
    }
    else if (ang <= 0 + 180)
    {
        hugou *= sin90_tbl[(0 + 180) - ang];
    }
    return (hugou);
}

void _fillRect(int x, int y, int sx, int sy)
{//全画面強制
    // A request for exactly (0, 0, 960, 640) is widened to the real screen whenever a screen
    // offset is present. For example, screen_ofx 40 starts the fill at x = -40 with width
    // screen_width.
    if (x == 0 && y == 0 && sx == 960 && sy == 640)
    {
        if (screen_ofx != 0)
        {
            x = -screen_ofx;
            sx = screen_width;
        }
        if (screen_ofy != 0)
        {
            y = -screen_ofy;
            sy = screen_height;
        }
    }

    if (draw_pos_bai_flg != 0)
    {
        x *= 2; y *= 2; sx *= 2; sy *= 2;
    }
    x += shared_data.sys_2d_ofs_x;
    y += shared_data.sys_2d_ofs_y;
    __fillRect(x, y, sx + 0, sy + 0);
}

void _drawLine(int sx, int sy, int ex, int ey)
{

    drawLine(sx, sy, ex, ey);
}

/// <summary>
/// Reads the whole file through sysFile and copies at most data_size bytes into data starting at
/// sta_idx. It returns the count copied, or -1 for an empty or missing read. data must have room
/// for that many bytes from sta_idx, or Buffer.BlockCopy throws.
/// </summary>
int file_read(String fname, sbyte[] data, int sta_idx, int data_size)
{
    int size;

    byte[] buff = sysFile.fread_buff(fname, out size, japan);
    if (size == 0) return -1;
    if (data_size > size) data_size = size;
    Buffer.BlockCopy(buff, 0, data, sta_idx, data_size);
    buff = null;
    return data_size;
}

/// <summary>
/// Always returns 0.
/// </summary>
int _drawStringWidthCenter(string str, int x, int y)
{
    if (draw_pos_bai_flg != 0)
    {
        x *= 2; y *= 2;
    }
    x += shared_data.sys_2d_ofs_x;
    y += shared_data.sys_2d_ofs_y;

    _drawStringCenter(str, x, y);
    return 0;
}

void _drawStringWidth(string str, int x, int y)
{
    if (draw_pos_bai_flg != 0)
    {
        x *= 2; y *= 2;
    }
    x += shared_data.sys_2d_ofs_x;
    y += shared_data.sys_2d_ofs_y;

    drawString(str, x, y);

}

/// <summary>
/// The position is doubled under draw_pos_bai_flg and the source rectangle under draw_cut_bai_flg,
/// independently of each other. The screen offsets plus offwidth/offheight are added only when mode
/// is nonzero.
/// </summary>
void drawAtPointMapBuff_Write(int tex_idx, int x, int y, int wx, int wy, int szx, int szy, int mode)
{
    if (draw_pos_bai_flg != 0)
    {
        x *= 2; y *= 2;
    }
    if (draw_cut_bai_flg != 0)
    {
        wx *= 2; wy *= 2; szx *= 2; szy *= 2;
    }
    if (mode != 0)
    {
        x += shared_data.sys_2d_ofs_x + shared_data.offwidth;
        y += shared_data.sys_2d_ofs_y + shared_data.offheight;
    }
    if (tex_idx != -1)
    {
        Color col = new Color(1f, 1f, 1f, 1f);
        drawImage(tex_idx, x, y, wx, wy, szx, szy, 1f, 1f, 0, 0, 0, col, col, col, col, (int)0, 0);
    }
}

void drawAtPointMapBuff_WriteScale(int tex_idx, int x, int y, int wx, int wy, int szx, int szy, int dsx, int dsy, int mode)
{

    if (draw_pos_bai_flg != 0)
    {
        x *= 2; y *= 2;
    }
    if (draw_cut_bai_flg != 0)
    {
        wx *= 2; wy *= 2; szx *= 2; szy *= 2;
    }
    if (mode != 0)
    {
        x += shared_data.sys_2d_ofs_x + shared_data.offwidth;
        y += shared_data.sys_2d_ofs_y + shared_data.offheight;
    }
    if (tex_idx != -1)
    {
        float wsit = 1, hsit = 1;
        // The scale is computed from the source size after any cut doubling. For example, szx 32
        // with dsx 64 and no doubling draws at 2.0.
        if (szx != dsx || szy != dsy)
        {
            wsit = (float)dsx / (float)szx;
            hsit = (float)dsy / (float)szy;
        }
        Color col = new Color(1f, 1f, 1f, 1f);
        drawImage(tex_idx, x, y, wx, wy, szx, szy, wsit, hsit, 0, 0, 0, col, col, col, col, (int)0, 0);
    }
}
/// <summary>
/// Draws using the current colour shared_data.now_col.
/// </summary>
void drawRoundRect(int x, int y, int sx, int sy, int aw, int ah)
{
    drawRoundRectPoly(sx, sy, aw, ah, x, y, 0, shared_data.now_col, 1);
}

/// <summary>
/// Rebuilds the colour from its three channel bytes and sets the top byte to 0x80 for flg 1 or to
/// 0xff for flg 2. flg 2 also switches alpha_mode to additive for the one call and then restores it
/// to 0. Any other flg draws nothing.
/// </summary>
void fillRectPolyAng(int x, int y, int z, int wh, int ht, int color, int flg, int ang)
{
    if (flg == 1)
    {
        fillRectRGB(x, y, wh, ht, color & 0xff | ((color >> 8) & 0xff) << 8 | ((color >> KEY_DIR_2) & 0xff) << KEY_DIR_2 | unchecked((int)(0x80000000)), 0, 1);
    }
    else if (flg == 2)
    {
        shared_data.alpha_mode = 1;
        fillRectRGB(x, y, wh, ht, color & 0xff | ((color >> 8) & 0xff) << 8 | ((color >> KEY_DIR_2) & 0xff) << KEY_DIR_2 | unchecked((int)(0xff000000)), 0, 1);
        shared_data.alpha_mode = 0;
    }
}

/// <summary>
/// Uses col[0] with the same channel rebuild and alpha handling as fillRectPolyAng.
/// </summary>
void drawPoly_col(int x, int y, int szx, int szy, int deg, int[] col, int col_cnt, int blend_mode)
{
    if (blend_mode == 1)
    {
        fillRectRGB(x, y, szx, szy, col[0] & 0xff | ((col[0] >> 8) & 0xff) << 8 | ((col[0] >> KEY_DIR_2) & 0xff) << KEY_DIR_2 | unchecked((int)(0x80000000)), 0, 1);
    }
    else if (blend_mode == 2)
    {
        shared_data.alpha_mode = 1;
        fillRectRGB(x, y, szx, szy, col[0] & 0xff | ((col[0] >> 8) & 0xff) << 8 | ((col[0] >> KEY_DIR_2) & 0xff) << KEY_DIR_2 | unchecked((int)(0xff000000)), 0, 1);
        shared_data.alpha_mode = 0;
    }
}

/// <summary>
/// Doubles the first point_cnt entries of the caller's point array in place, then fills the
/// triangle formed by the first six values. Blend mode 1 swaps the full alpha for KEY_DIR_ANA_ALL /
/// 100, and blend mode 2 switches to additive blending.
/// </summary>
void drawTriangle_col(int[] point, int point_cnt, int deg, int[] col, int col_cnt, int blend_mode)
{
    int cnt;
    int alpha = 100;
    int mode = Def.SPR_BLEND_NORMAL;
    if (draw_pos_bai_flg != 0)
    {
        for (cnt = 0; cnt < point_cnt; cnt++)
        {
            point[cnt] *= 2;
        }
    }
    if (blend_mode == 1)
    {
        alpha = KEY_DIR_ANA_ALL;
    }
    else if (blend_mode == 2)
    {
        mode = Def.SPR_BLEND_ADD;
    }
    Color c = new Color(((col[0] >> KEY_DIR_2) & 0xFF) / 255f, ((col[0] >> 8) & 0xFF) / 255f, (col[0] & 0xFF) / 255f, alpha / 100f);
    fillTriangle(point[0], point[1], point[2], point[3], point[4], point[5], mode, c, c, c);
}

void setColor(int r, int g, int b, int a)
{
    // Packs r, g and b into one int: red shifted by KEY_DIR_2, green into bits 8 to 15, and blue
    // into the low byte.
    setColor((((r & 0xff) << KEY_DIR_2) | ((g & 0xff) << 8) | (b & 0xff)));
}

public long currentTimeMillis()
{

    // Milliseconds of real time since the application started, taken from Unity's
    // realtimeSinceStartup.
    return (long)(Time.realtimeSinceStartup * 1000);

}

/// <summary>
/// A size of 999 reuses the previous size, and a negative size is taken relative to it, so 24 with
/// -4 gives 20. It returns the previous size so the caller can restore it.
/// </summary>
int setFont(int fno, int size)
{
    if (size == 999)
        size = old_font_size;
    else if (size < 0)
        size = old_font_size + size;

    int abe = old_font_size;
    old_font_size = size;

    set_font_type2(size);

    return abe;
}

/// <summary>
/// Mode 0 writes the left label slot, and any other mode writes slot 1. The label text is looked up
/// in the Japanese or English soft key table, and the matching index goes into c_menu_return. With
/// no match, the earlier value is kept.
/// </summary>
void _setSoftLabel(GameLib app, int mode, string msg)
{
    int i;
    if (mode == 0)
    {
        app.soft_label[0] = msg;
        if (japan)
        {
            for (i = 0; i < KEY_DIR_28; i++)
            {
                if (msg == sftKeyTbl[i])
                {
                    app.c_menu_return[0] = (sbyte)i;
                    break;
                }
            }
        }
        else
        {
            for (i = 0; i < KEY_DIR_28; i++)
            {
                if (msg == e_sftKeyTbl[i])
                {
                    app.c_menu_return[0] = (sbyte)i;
                    break;
                }
            }
        }

    }
    else
    {
        app.soft_label[1] = msg;
        if (japan)
        {
            for (i = 0; i < KEY_DIR_28; i++)
            {
                if (msg == sftKeyTbl[i])
                {
                    app.c_menu_return[1] = (sbyte)i;
                    break;
                }
            }
        }
        else
        {
            for (i = 0; i < KEY_DIR_28; i++)
            {
                if (msg == e_sftKeyTbl[i])
                {
                    app.c_menu_return[1] = (sbyte)i;
                    break;
                }
            }
        }
    }

}

/// <summary>
/// The BGM channel checks setting 2, and every other channel checks KEY_DIR_12. Sound plays only
/// when that setting is nonzero and sys_save[KEY_DIR_6] is zero.
/// </summary>
void snd_req_sub(GameLib app, int no, int ch)
{
    int se = 2;
    if (ch != Slb.AudioTable.CH_BGM)
    {
        se = KEY_DIR_12;
    }
    if (app.sys_save[se] != 0 && app.sys_save[KEY_DIR_6] == 0)
    {
        Slb.SndDrv.se_req(no, ch);
    }
}

/// <summary>
/// Uses the same full-screen widening as _fillRect, then doubling and offset. The low 24 bits
/// become the RGB value and (col &gt;&gt; KEY_DIR_10) &amp; 0xff becomes the alpha. alpha_mode 1
/// selects additive blending.
/// </summary>
public void fillRectRGB(int sx, int sy, int szx, int szy, int col, int pri, int buff_mode)
{
    if (sx == 0 && sy == 0 && szx == 960 && szy == 640)
    { //全画面強制
        if (screen_ofx != 0)
        {
            sx = -screen_ofx;
            szx = screen_width;
        }
        if (screen_ofy != 0)
        {
            sy = -screen_ofy;
            szy = screen_height;
        }
    }
    if (draw_pos_bai_flg != 0)
    {
        sx *= 2; sy *= 2; szx *= 2; szy *= 2;
    }
    sx += shared_data.sys_2d_ofs_x;
    sy += shared_data.sys_2d_ofs_y;

    if (shared_data.alpha_mode == 1)
    {
        fillRect_halfRGB(sx, sy, szx, szy, col & 0xffffff, ((col >> KEY_DIR_10) & 0xff), Def.SPR_BLEND_ADD);
    }
    else
    {
        fillRect_halfRGB(sx, sy, szx, szy, col & 0xffffff, ((col >> KEY_DIR_10) & 0xff), Def.SPR_BLEND_NORMAL);
    }
}

/// <summary>
/// Unlike fillRectRGB, this has no full-screen widening. It doubles and offsets, then takes its
/// blend mode from alpha_mode.
/// </summary>
void fillRectGradationRGB(int sx, int sy, int szx, int szy, int rgb0, int rgb1, int alpha0, int alpha1, int vec)
{
    if (draw_pos_bai_flg != 0)
    {
        sx *= 2; sy *= 2; szx *= 2; szy *= 2;
    }
    sx += shared_data.sys_2d_ofs_x;
    sy += shared_data.sys_2d_ofs_y;

    if (shared_data.alpha_mode == 1)
    {
        fill_gradation(sx, sy, szx, szy, rgb0, rgb1, alpha0, alpha1, Def.SPR_BLEND_ADD, vec);
    }
    else
    {
        fill_gradation(sx, sy, szx, szy, rgb0, rgb1, alpha0, alpha1, Def.SPR_BLEND_NORMAL, vec);
    }
}

void java_string_field_get(string field_name, int static_flg, string data)
{
}

void snd_stop(GameLib app, int ch)
{
    Slb.SndDrv.se_stop(ch);
}


}
