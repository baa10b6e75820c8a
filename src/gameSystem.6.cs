public partial class gameSystem
{
    /// <summary>
    /// Tests one bit in a bit field stored across consecutive 16-bit words starting at sdat[idx],
    /// counting bit from 1. After the decrements, bit 1 becomes index 0 of word 0, and len is
    /// turned into the highest word index allowed. A bit that lies past the last of the len words
    /// returns 0 instead of reading beyond the field.
    /// </summary>
    private int sint_bit_get(gameSystem.GameLib app, short[] sdat, int idx, int len, int bit)
    {
        int word=0;
        bit--;
        len--;
            word = bit / KEY_DIR_2;
            bit %= KEY_DIR_2;
            // word is already zero-based, so with len 2 (indices 0 and 1) only a word index of 2
            // or more is rejected here.
            if(len < word)
            {
                return(0);
            }
            if((sdat[(idx) + (word)] & (1 << bit)) != 0)
            {
                return(1);
            }
            return(0);

    }
    
    private int sint_get(gameSystem.GameLib app, short[] sdat, int idx)
    {
        // Rebuilds an int from two words, low word at idx and high word at idx+1. The low word is
        // masked to 0..65535 so its sign is dropped, but the high word keeps its sign. Example:
        // low stored as -1 and high 1 gives 65535 + 65536 = 131071; low 0 and high -1 gives
        // -65536.
        int value = (sdat[(idx)] & 0xffff) + sdat[(idx) + (1)] * 0x10000;
        return value;
    }
    
    private void sint_set(gameSystem.GameLib app, short[] sdat, int idx, int dat)
    {
        // The low half goes to idx and the part shifted down by KEY_DIR_2 goes to idx+1, the same
        // layout sint_get reads back.
        sdat[(idx)] = unchecked((short)(dat & 0xffff));
        sdat[(idx) + (1)] = unchecked((short)(dat >> KEY_DIR_2 & 0xffff));
    }
    
    private void sint_add(gameSystem.GameLib app, short[] sdat, int idx, int add)
    {
        // Read-modify-write on the same two-word layout as sint_get and sint_set, so a carry out
        // of the low word moves into the high word. Example: 65535 plus 1 stores low 0 and high 1.
        int value = (sdat[(idx)] & 0xffff) + sdat[(idx) + (1)] * 0x10000;
        value += add;
        sdat[(idx)] = unchecked((short)(value & 0xffff));
        sdat[(idx) + (1)] = unchecked((short)(value >> KEY_DIR_2 & 0xffff));
    }
    
    private int sint_cmp(gameSystem.GameLib app, short[] sdat, int idx, int chk)
    {
        // Returns the stored value minus chk, so callers only test the sign: negative means below
        // chk, zero means equal, positive means above.
        int value = (sdat[(idx)] & 0xffff) + sdat[(idx) + (1)] * 0x10000;
        value -= chk;
        return value;
    }
    
    private long sint_get2(gameSystem.GameLib app, short[] sdat, int idx, int idx2, int idx3, int idx4)
    {
        // Unlike sint_get, the words may sit at any four indices: idx is least significant and
        // idx4 most. Each word is masked before it is widened, so no word carries a sign into the
        // result.
        long value = (long)(sdat[(idx)] & 0xffff) | (long)(sdat[(idx2)] & 0xffff) << KEY_DIR_2 | (long)(sdat[(idx3)] & 0xffff) << KEY_DIR_18 | (long)(sdat[(idx4)] & 0xffff) << KEY_DIR_SHARP;
        return value;
    }
    
    private long sint_get2(gameSystem.GameLib app, short[] sdat, int idx, int idx2, int idx3)
    {
        // Three-word form of the same packing. idx is the low word and idx3 the high word, and the
        // result is never negative.
        long value = (long)(sdat[(idx)] & 0xffff) | (long)(sdat[(idx2)] & 0xffff) << KEY_DIR_2 | (long)(sdat[(idx3)] & 0xffff) << KEY_DIR_18;
        return value;
    }
    
    private int sint_get2(gameSystem.GameLib app, short[] sdat, int idx, int idx2)
    {
        // Two-word form that returns an int, with both words masked. Compare sint_get, which
        // sign-extends its high word.
        int value = (sdat[(idx)] & 0xffff) | ((sdat[(idx2)] & 0xffff) << KEY_DIR_2);
        return value;
    }
    
    private void sint_set2(gameSystem.GameLib app, short[] sdat, int idx, int idx2, int idx3, int idx4, long dat)
    {
        // Stores dat split across four scattered words in the same order that sint_get2 with four
        // indices reads, so a value written here can be read back there.
        sdat[(idx)] = unchecked((short)(dat & 0xffff));
        sdat[(idx2)] = unchecked((short)(dat >> KEY_DIR_2 & 0xffff));
        sdat[(idx3)] = unchecked((short)(dat >> KEY_DIR_18 & 0xffff));
        sdat[(idx4)] = unchecked((short)(dat >> KEY_DIR_SHARP & 0xffff));
    }
    
    private void sint_set2(gameSystem.GameLib app, short[] sdat, int idx, int idx2, int idx3, long dat)
    {
        // Three-word counterpart of the setter above. Bits above the third word are dropped.
        sdat[(idx)] = unchecked((short)(dat & 0xffff));
        sdat[(idx2)] = unchecked((short)(dat >> KEY_DIR_2 & 0xffff));
        sdat[(idx3)] = unchecked((short)(dat >> KEY_DIR_18 & 0xffff));
    }
    
    private void sint_set2(gameSystem.GameLib app, short[] sdat, int idx, int idx2, int dat)
    {
        // Two-word scattered store. It matches the two-index sint_get2.
        sdat[(idx)] = unchecked((short)(dat & 0xffff));
        sdat[(idx2)] = unchecked((short)(dat >> KEY_DIR_2 & 0xffff));
    }
    
    private void sint_add2(gameSystem.GameLib app, short[] sdat, int idx, int idx2, int idx3, int idx4, int add)
    {
        // Reads the four scattered words as one masked value, adds add and writes all four back,
        // so a carry moves up through idx2, idx3 and idx4.
        long value = (long)(sdat[(idx)] & 0xffff) | (long)(sdat[(idx2)] & 0xffff) << KEY_DIR_2 | (long)(sdat[(idx3)] & 0xffff) << KEY_DIR_18 | (long)(sdat[(idx4)] & 0xffff) << KEY_DIR_SHARP;
        value += add;
        sdat[(idx)] = unchecked((short)(value & 0xffff));
        sdat[(idx2)] = unchecked((short)(value >> KEY_DIR_2 & 0xffff));
        sdat[(idx3)] = unchecked((short)(value >> KEY_DIR_18 & 0xffff));
        sdat[(idx4)] = unchecked((short)(value >> KEY_DIR_SHARP & 0xffff));
    }
    
    private void sint_add2(gameSystem.GameLib app, short[] sdat, int idx, int idx2, int idx3, int add)
    {
        // Three-word version of the scattered add. Carry out of the third word is lost when the
        // value is written back.
        long value = (long)(sdat[(idx)] & 0xffff) | (long)(sdat[(idx2)] & 0xffff) << KEY_DIR_2 | (long)(sdat[(idx3)] & 0xffff) << KEY_DIR_18;
        value += add;
        sdat[(idx)] = unchecked((short)(value & 0xffff));
        sdat[(idx2)] = unchecked((short)(value >> KEY_DIR_2 & 0xffff));
        sdat[(idx3)] = unchecked((short)(value >> KEY_DIR_18 & 0xffff));
    }
    
    private void sint_add2(gameSystem.GameLib app, short[] sdat, int idx, int idx2, int add)
    {
        // Two-word scattered add. The high word is shifted as an int before it is widened to long.
        long value = (long)(sdat[(idx)] & 0xffff) | (long)((sdat[(idx2)] & 0xffff) << KEY_DIR_2);
        value += add;
        sdat[(idx)] = unchecked((short)(value & 0xffff));
        sdat[(idx2)] = unchecked((short)(value >> KEY_DIR_2 & 0xffff));
    }
    
    private long sint_cmp2(gameSystem.GameLib app, short[] sdat, int idx, int idx2, int idx3, int idx4, long chk)
    {
        // Returns the packed four-word value minus chk. Only the sign of the result is meaningful
        // to callers.
        long value = (long)(sdat[(idx)] & 0xffff) | (long)(sdat[(idx2)] & 0xffff) << KEY_DIR_2 | (long)(sdat[(idx3)] & 0xffff) << KEY_DIR_18 | (long)(sdat[(idx4)] & 0xffff) << KEY_DIR_SHARP;
        value -= chk;
        return value;
    }
    
    private long sint_cmp2(gameSystem.GameLib app, short[] sdat, int idx, int idx2, int idx3, long chk)
    {
        // Three-word compare with the same packing as the three-index sint_get2.
        long value = (long)(sdat[(idx)] & 0xffff) | (long)(sdat[(idx2)] & 0xffff) << KEY_DIR_2 | (long)(sdat[(idx3)] & 0xffff) << KEY_DIR_18;
        value -= chk;
        return value;
    }
    
    private int sint_cmp2(gameSystem.GameLib app, short[] sdat, int idx, int idx2, int chk)
    {
        // Two-word compare that returns an int difference.
        int value = (sdat[(idx)] & 0xffff) | ((sdat[(idx2)] & 0xffff) << KEY_DIR_2);
        value -= chk;
        return value;
    }
    
    private int bdat_get(gameSystem.GameLib app, sbyte[] bdat, int idx, int siz)
    {
        int pos;
        int value=0;
            // Reads siz bytes as a little-endian value. The loop walks from the last byte down, so
            // bdat[idx] ends up least significant. Example: siz 2 with bytes 0x34, 0x12 gives
            // 0x1234. A siz of 0 returns 0, and each byte is masked with 255 so its sign is
            // dropped.
            for(pos= siz - 1;pos >= 0;pos--)
            {
                value <<= 8;
                value |= (bdat[(idx) + (pos)] & 255);
            }
            return value;

    }
    
    private void bdat_set(gameSystem.GameLib app, sbyte[] bdat, int idx, int dat, int siz)
    {
        // Writes siz bytes, least significant first, the same order bdat_get reads. The shift is
        // arithmetic, so dat -1 fills every byte with 0xFF. Bytes beyond siz are not touched.
        for(int i= 0;i < siz;i++)
        {
            bdat[(idx)] = unchecked((sbyte)(dat & 255));
            idx++;
            dat >>= 8;
        }
    }
    
    private void bflg_set(gameSystem.GameLib app, int idx, int num, int bit)
    {
        // Flag number num picks byte num/8 after scr_flg[idx] and bit num%8 in that byte. Example:
        // num 10 means byte idx+1, bit 2.
        int byteOfs = num / 8;
        num %= 8;
        // Any nonzero bit sets the flag and zero clears it, leaving the other seven bits of that
        // byte as they were.
        if(bit != 0)
        {
            app.scr_flg[idx + byteOfs] |= unchecked((sbyte)(1 << num));
        }
        else
        {
            app.scr_flg[idx + byteOfs] &= unchecked((sbyte)~(1 << num));
        }
    }
    
    private int bflg_chk(gameSystem.GameLib app, int idx, int num)
    {
        // Uses the same byte and bit mapping as bflg_set, and returns 1 or 0 rather than the raw
        // bit.
        int byteOfs = num / 8;
        num %= 8;
        if((app.scr_flg[idx + byteOfs] & (1 << num)) != 0)
        {
            return(1);
        }
        return(0);
    }
    
    private long slong_get(gameSystem.GameLib app, short[] sdat, int idx)
    {
        long value;
        long[] parts = new long[3];
        parts[0] = sdat[(idx)];
        parts[1] = sdat[(idx) + (1)];
        parts[2] = sdat[(idx) + (2)];
        // Three consecutive words form a value of up to 48 bits. Every part is masked, so the
        // result is never negative. Example: words 1, 0 and 0 give 1; a low word stored as -1
        // gives 65535.
        value = (parts[0] & 0xffff) + ((parts[1] & 0xffff) << KEY_DIR_2) + ((parts[2] & 0xffff) << KEY_DIR_18);
        return value;
    }
    
    private void slong_set(gameSystem.GameLib app, short[] sdat, int idx, long dat)
    {
        // Inverse of slong_get: the low word goes to idx and the highest to idx+2.
        sdat[(idx)] = unchecked((short)(dat & 0xffff));
        sdat[(idx) + (1)] = unchecked((short)(dat >> KEY_DIR_2 & 0xffff));
        sdat[(idx) + (2)] = unchecked((short)(dat >> KEY_DIR_18 & 0xffff));
    }
    
    private void slong_add(gameSystem.GameLib app, short[] sdat, int idx, int add)
    {
        long value;
        long[] parts = new long[3];
        parts[0] = sdat[(idx)];
        parts[1] = sdat[(idx) + (1)];
        parts[2] = sdat[(idx) + (2)];
        // Read, add and write back over the three-word layout. Carries move from word to word, and
        // anything above the third word is dropped.
        value = (parts[0] & 0xffff) + ((parts[1] & 0xffff) << KEY_DIR_2) + ((parts[2] & 0xffff) << KEY_DIR_18);
        value += add;
        sdat[(idx)] = unchecked((short)(value & 0xffff));
        sdat[(idx) + (1)] = unchecked((short)(value >> KEY_DIR_2 & 0xffff));
        sdat[(idx) + (2)] = unchecked((short)(value >> KEY_DIR_18 & 0xffff));
    }
    
    private void vib_time_set(gameSystem.GameLib app, int time)
    {
        // Vibration happens only while sys_save[3] is nonzero, and a time of 99 never triggers it.
        // time is not used beyond this test.
        if(app.sys_save[3] != 0 && time != 99)
        {
            vib_set();
        }
    }
    
    private int warp_use_chk(gameSystem.GameLib app, int chr)
    {
        int result = 0;
        return result;
    }
    
    private int all_warp_use_chk(gameSystem.GameLib app)
    {
        int result = 0;
        return result;
    }
    
    private void map_bgm_req_set(gameSystem.GameLib app)
    {
        // A negative scr_hensu[88] means no one-off music request is pending, so the track is
        // picked from the current map number in scr_hensu[299].
        if(app.scr_hensu[88] < 0)
        {
            if(app.scr_flg[75] != 0)
            {
                bgm_req(app, 2);
            }
            else if(app.scr_hensu[299] == 6 && app.scr_flg[494] == 1)
            {
                bgm_req(app, 2);
            }
            else if(app.scr_hensu[299] == 0)
            {
                bgm_req(app, 0);
            }
            else
            {
                // Map numbers start at 1 in the table, so map 3 uses map_bgm_tbl[2].
                bgm_req(app, map_bgm_tbl[app.scr_hensu[299] - 1]);
            }
        }
        else
        {
            // A value of 99 stops the music. Any other value is played as a track number.
            if(app.scr_hensu[88] == 99)
            {
                bgm_stop(app);
            }
            else
            {
                bgm_req(app, app.scr_hensu[88]);
            }
            // The request is reset to -1 after use, so the next call falls back to the map-based
            // choice.
            app.scr_hensu[88] = -1;
        }
    }
    
    private void gchr_init(gameSystem.GameLib app)
    {
        // Resets the per-map character state before gchr_Chara fills the slots. The character
        // tables are cleared for 180 slots, the same limit gchr_Chara enforces.
        app.mag_atk_cnt = 0;
        app.ply_atr_now_eve = -1;
        app.quick_save_flg = 0;
        int i;
        app.movKey = app.magTrg = (sbyte)0;
        app.scr_flg[KEY_DIR_1] = (sbyte)0;
        app.iniMesFlg = (sbyte)0;
        app.selSys = app.selMnu = app.selItm = 0;
        app.cptDrw = 0;
        app.mnuFlg = 0;
        i = 0;
        for(;i < 180;i++)
        {
            app.gchr_flg[(i)] = 0;
            app.gchr_flg2[(i)] = 0;
        }
        i = 0;
        for(;i < 4;i++)
        {
            app.map_item_max_keep_tbl[(i)][(0)] = 0;
            app.map_item_max_keep_tbl[(i)][(1)] = 0;
        }
        i = 0;
        for(;i < KEY_DIR_18;i++)
        {
            app.tbox_map_idx_tbl[(i)] = 0;
        }
        // -1 marks none. tboxIdx in particular must be -1 so that the first chest gchr_Chara
        // creates records its own slot as the base of the chest numbering.
        app.pshChr = (short)(-1);
        app.player_walk_end_flg = 0;
        app.eveChrCnt = 0;
        app.tboxIdx = -1;
        app.map_tbox_idx = -1;
        app.mov_vec = app.mov_joy_old = 0;
        move_chr_init(app);
        i = 0;
        for(;i < KEY_ALL_WORK_IDX;i++)
        {
            app.worp_flg[(i)] = (sbyte)0;
        }
        app.worp_chr_idx = -1;
        app.worp_snd_flg = (sbyte)0;
        // 180 is one past the last slot. gchr_Chara keeps the lowest index it sees for these, so
        // starting at 180 lets any real slot replace it.
        app.mst_chr_idx = app.obj_chr_idx = 180;
        app.scr_hensu[84] = (short)-1;
        fukidasi_ctrl(app, -1);
        i = 0;
        for(;i < 8;i++)
        {
            app.mimic_idx_tbl[(i)] = (short)(-1);
        }
        kakoi_init(app);
        kotei_flo_init(app);
        ship_btn_ctrl_init(app);
        app.jidou_muki = -1;
        app.heal_auto_pha = (short)0;
        eat_data_init(app);
        app.tbox_wep_param[0] = 0;
        app.ply_next_move_not_cnt = 0;
        app.map_full_flg = 0;
        app.efe_end_next_pha = 0;
        app.tbox_wep_idx = 0;
    }
    
    private void gchr_Chara(gameSystem.GameLib app, int num, short x, short y, sbyte image_num, sbyte muki, sbyte char_type, sbyte move_type, short char_hp, short char_str, short char_def1, short char_def2, short char_spd, sbyte char_think, sbyte char_dam, sbyte char_alp, short char_eve, sbyte char_ang)
    {
        int itemNum, itemIdx, itemCnt;
        short makeX, makeY;
        // Rows are picked by char_think minus 1. The first column is ORed into gchr_flg and the
        // second into gchr_flg2.
        int[][] thinkFlgTbl  = new int[][]{new int[]{USER_KEY_BUTTON_MAX, 0}, new int[]{SYS_KEY_BUTTON_ON, 0}, new int[]{128, 0}, new int[]{128, 8}, new int[]{192, 8}, new int[]{2097152, 0}, new int[]{4194304, 0}};
        // Slot numbers of 180 or more are ignored. The tables cleared by gchr_init hold 180
        // entries.
        if(num >= 180)
        {
            return;
        }
        // Grid positions are scaled by 60. Sizes (char_str, char_def1) and warp walk distances
        // below use the same factor.
        x *= 60;
        y *= 60;
        // For the player arriving by warp, the placed position and direction are kept in
        // scr_hensu[1111], [1112] and [316]. They are then replaced by the warp target when
        // worpPosX is not negative. worpFlg is cleared so this happens once.
        if(num == app.plyIdx && app.worpFlg != 0)
        {
            app.scr_hensu[(1111)] = x;
            app.scr_hensu[(1112)] = y;
            app.scr_hensu[(316)] = muki;
            if(app.worpPosX >= 0)
            {
                x = unchecked((short)app.worpPosX);
                y = unchecked((short)app.worpPosY);
                muki = app.worpMuki;
            }
            // Mode 2 cancels the walk-in shift applied further down and sets quick_save_flg to 2.
            if(app.worpFlg == 2)
            {
                app.worpWalk = 0;
                app.quick_save_flg = 2;
            }
            app.worpFlg = 0;
        }
        app.gchr_spc[(num)] = -1;
        // For char_type 5 the original move_type is kept in gchr_spc. Kinds 5 and 6 become
        // char_type 4, which sends them to sp_chr_req near the end.
        if(char_type == 5)
        {
            app.gchr_spc[(num)] = move_type;
            switch(move_type)
            {
                case 5:
                case 6:
                    char_type = 4;
                    move_type = 1;
                    break;
            }
        }
        app.gchr_eve[(num)] = unchecked((sbyte)char_eve);
        app.gchr_flg[(num)] |= 0x01;
        app.gchr_image_num[(num)] = image_num;
        app.gchr_ofs_x[(num)] = (sbyte)0;
        app.gchr_ofs_y[(num)] = (sbyte)0;
        // A value above 100 means a draw offset of value minus 100 and leaves the position alone;
        // otherwise the value is added to the position. Example: 105 gives offset 5, while 30
        // moves x by 30. char_spd works the same way for y.
        if(char_def2 > 100)
        {
            app.gchr_ofs_x[(num)] = unchecked((sbyte)(char_def2 - 100));
        }
        else
        {
            x += char_def2;
        }
        if(char_spd > 100)
        {
            app.gchr_ofs_y[(num)] = unchecked((sbyte)(char_spd - 100));
        }
        else
        {
            y += char_spd;
        }
        app.gchr_make_x[(num)] = makeX = x;
        app.gchr_make_y[(num)] = makeY = y;
        {
            app.gchr_make_muki[(num)] = app.gchr_muki[(num)] = app.gchr_move_muki[(num)] = muki;
        }
        {
            app.gchr_make_ang[(num)] = app.gchr_ang[(num)] = char_ang;
        }
        app.gchr_move_type[(num)] = move_type;
        app.gchr_ptn_cnt[(num)] = (sbyte)0;
        app.gchr_think_cnt[(num)] = (sbyte)0;
        {
            app.gchr_muki_chg[(num)] = app.gchr_act_cnt[(num)] = app.gchr_stp_cnt[(num)] = (sbyte)0;
        }
        app.gchr_old_x[(num)] = app.gchr_object_x[(num)] = app.gchr_x[(num)] = x;
        app.gchr_old_y[(num)] = app.gchr_object_y[(num)] = app.gchr_y[(num)] = y;
        app.gchr_char_type[(num)] = char_type;
        app.gchr_atr_type[(num)] = 1;
        app.gchr_atr_size_x[(num)] = char_str * 60;
        app.gchr_atr_size_y[(num)] = char_def1 * 60;
        // char_think 0 adds no flags. Values 1 to 7 pick a row of thinkFlgTbl.
        if(char_think != 0)
        {
            app.gchr_flg[(num)] |= thinkFlgTbl[(char_think - 1)][0];
            app.gchr_flg2[(num)] |= thinkFlgTbl[(char_think - 1)][1];
        }
        // char_alp is read as an unsigned byte. Above 100, 100 is taken off and flag 0x40000000 is
        // set. Example: 150, passed as sbyte -106, becomes 50 with the flag.
        if((char_alp & 255) > 0)
        {
            int alp = char_alp & 255;
            if(alp > 100)
            {
                char_alp = unchecked((sbyte)(alp - 100));
                app.gchr_flg[(num)] |= 0x40000000;
            }
        }
        // After that step, 0, negatives and anything over 100 become 100, and 1 becomes 0.
        // Example: 255 minus 100 is 155, which wraps to a negative sbyte and so ends as 100.
        if(char_alp <= 0 || char_alp > 100)
        {
            char_alp = 100;
        }
        else if(char_alp == 1)
        {
            char_alp = 0;
        }
        app.gchr_alpha[(num)] = unchecked((sbyte)char_alp);
        // The hp value given is multiplied by 10. For the player it is forced to 1 further down.
        app.gchr_hp[(num)] = app.gchr_hp_max[(num)] = unchecked((short)(char_hp * 10));
        app.gchr_spd[(num)] = KEY_DIR_SC_UP;
        app.gchr_bas_spd[(num)] = (short)(60 / 7);
        app.gchr_make_z[(num)] = app.gchr_old_z[(num)] = app.gchr_object_z[(num)] = app.gchr_z[(num)] = app.gchr_bef_z[(num)] = 0;
        app.gchr_add_pru[(num)] = (sbyte)0;
        {
            app.gchr_add_pru_cnt[(num)] = app.gchr_rot_add[(num)] = app.gchr_rot_add_frame[(num)] = (sbyte)0;
        }
        app.gchr_talk_flg[(num)] = (sbyte)-1;
        app.gchr_ang_idx[(num)] = (sbyte)0;
        app.gchr_blend_add_cnt[(num)] = 0;
        if(num == app.plyIdx)
        {
            app.con_mst_flg = 0;
            // When continuing, the position, spawn point and direction saved in scr_hensu[294] to
            // [297] and [1110] replace the placed values. con_mst_flg records that this happened,
            // and continue_flg is cleared so it happens once.
            if(app.continue_flg != 0)
            {
                app.gchr_old_x[(num)] = app.gchr_object_x[(num)] = app.gchr_x[(num)] = x = unchecked((short)app.scr_hensu[294]);
                app.gchr_old_y[(num)] = app.gchr_object_y[(num)] = app.gchr_y[(num)] = y = unchecked((short)app.scr_hensu[295]);
                makeX = unchecked((short)app.scr_hensu[296]);
                makeY = unchecked((short)app.scr_hensu[297]);
                {
                    app.gchr_make_muki[(num)] = app.gchr_muki[(num)] = app.gchr_move_muki[(num)] = muki = unchecked((sbyte)app.scr_hensu[1110]);
                }
                {
                    app.gchr_make_ang[(num)] = app.gchr_ang[(num)] = 0;
                }
                app.con_mst_flg = 1;
                app.continue_flg = 0;
                app.quick_save_cansel = 0;
                app.ply_old_x = x;
                app.ply_old_y = y;
            }
            else if(app.worpWalk != 0)
            {
                // Even directions move along x by (muki - 1) and odd ones along y by (2 - muki),
                // each times worpWalk/4 grid steps. Example: muki 2 with worpWalk 8 adds 120 to x,
                // and muki 3 subtracts from y. The spawn point is not shifted.
                if((muki & 0x01) == 0)
                {
                    x += unchecked((short)((muki - 1) * (app.worpWalk / 4) * 60));
                    app.gchr_old_x[(num)] = app.gchr_object_x[(num)] = app.gchr_x[(num)] = x;
                }
                else
                {
                    y += unchecked((short)((2 - muki) * (app.worpWalk / 4) * 60));
                    app.gchr_old_y[(num)] = app.gchr_object_y[(num)] = app.gchr_y[(num)] = y;
                }
            }
            // On map 0 the player position is also copied to scr_hensu[251] and [252].
            if(app.scr_hensu[299] == 0)
            {
                app.scr_hensu[251] = app.gchr_x[(app.plyIdx)];
                app.scr_hensu[252] = app.gchr_y[(app.plyIdx)];
            }
            app.gchr_hp[(num)] = 1;
            app.gchr_hp_max[(num)] = 1;
            // The final position, spawn point and direction are stored back into the same
            // scr_hensu slots that the continue path reads.
            app.scr_hensu[(294)] = x;
            app.scr_hensu[(295)] = y;
            app.scr_hensu[(296)] = app.gchr_make_x[(app.plyIdx)] = makeX;
            app.scr_hensu[(297)] = app.gchr_make_y[(app.plyIdx)] = makeY;
            app.scr_hensu[(1110)] = muki;
            chara_worp(app, app.gchr_object_x[(app.plyIdx)], app.gchr_object_y[(app.plyIdx)], app.gchr_muki[(app.plyIdx)]);
            app.gchr_flg[(num)] |= (16384 + 8192);
            app.gchr_atr_type[(num)] = 1;
            app.scr_hensu[92] = app.gchr_muki[(app.plyIdx)];
            gctrl_play_make(app, num);
        }
        else if(num == 1 && image_num == 107)
        {
            app.gchr_make_x[(num)] = app.gchr_old_x[(num)] = app.gchr_object_x[(num)] = app.gchr_x[(num)] = x = unchecked((short)app.scr_hensu[253]);
            app.gchr_make_y[(num)] = app.gchr_old_y[(num)] = app.gchr_object_y[(num)] = app.gchr_y[(num)] = y = unchecked((short)app.scr_hensu[254]);
            {
                app.gchr_make_muki[(num)] = app.gchr_muki[(num)] = app.gchr_move_muki[(num)] = muki = unchecked((sbyte)app.scr_flg[KEY_DIR_25]);
            }
            {
                app.gchr_make_ang[(num)] = app.gchr_ang[(num)] = 0;
            }
            app.gchr_flg[(num)] |= USER_KEY_BUTTON_MAX;
        }
        else if(num == 2 && image_num == 108)
        {
            app.gchr_make_x[(num)] = app.gchr_old_x[(num)] = app.gchr_object_x[(num)] = app.gchr_x[(num)] = x = unchecked((short)app.scr_hensu[93]);
            app.gchr_make_y[(num)] = app.gchr_old_y[(num)] = app.gchr_object_y[(num)] = app.gchr_y[(num)] = y = unchecked((short)app.scr_hensu[94]);
            {
                app.gchr_make_muki[(num)] = app.gchr_muki[(num)] = app.gchr_move_muki[(num)] = muki = unchecked((sbyte)app.scr_flg[KEY_DIR_26]);
            }
            {
                app.gchr_make_ang[(num)] = app.gchr_ang[(num)] = 0;
            }
        }
        else if(image_num == KEY_DIR_MAX || image_num == 58)
        {
            // The first chest slot placed becomes the base. Each later chest's index is its slot
            // distance from that base plus the map's item number from get_map_item_num. Example:
            // base 20, slot 22 and item number 4 give itemIdx 6.
            if(app.tboxIdx == -1)
            {
                app.tboxIdx = num;
            }
            itemNum = get_map_item_num(app, app.scr_hensu[299], app.scr_hensu[300]);
            itemIdx = num - app.tboxIdx + itemNum;
            itemCnt = get_map_item_cnt(app, app.scr_hensu[299], app.scr_hensu[300]);
            // The opened state is bit itemIdx+1 of the two words at scr_hensu[319 + map*2], the
            // same field tbx_bit_data_get packs. Chests past KEY_DIR_18 or past the map's item
            // count are treated as closed.
            if(itemIdx < KEY_DIR_18 && num - app.tboxIdx < itemCnt && sint_bit_get(app, app.scr_hensu, 319 + (app.scr_hensu[299]) * 2, 2, itemIdx + 1) != 0)
            {
                tbx_open_set(app, num);
                mini_map_point_set(app, x, y, app.gchr_atr_size_x[(num)], app.gchr_atr_size_y[(num)], -1);
            }
            else
            {
                mini_map_point_set(app, x, y, app.gchr_atr_size_x[(num)], app.gchr_atr_size_y[(num)], 3);
            }
            // This is called whether the chest is open or closed. char_dam minus 1 gives the first
            // argument.
            map_item_max_add(app, char_dam - 1, itemIdx);
        }
        else if(char_type == KEY_DIR_SC_UP)
        {
            mini_map_point_set(app, app.gchr_x[(num)], app.gchr_y[(num)], app.gchr_atr_size_x[(num)], app.gchr_atr_size_y[(num)], 2);
        }
        else if(char_type == KEY_DIR_SC_DN)
        {
            // gchr_flg2 is overwritten here, so any think flags ORed in above are lost for this
            // type.
            app.gchr_flg2[(num)] = (sbyte)2;
            switch(move_type)
            {
                case 0:
                    app.worp_chr_idx = num;
                    app.gchr_flg[(num)] |= KEY_DIR_2;
                    app.gchr_char_type[(num)] = (sbyte)2;
                    app.gchr_move_type[(num)] = (sbyte)1;
                    break;
                case 1:
                    // Kinds 1 and 2 each keep the lowest slot number seen, starting from the 180
                    // set by gchr_init. All three handled kinds become char_type 2 with move_type
                    // 1. Kind 3 keeps its values, and other kinds do nothing here.
                    if(app.mst_chr_idx > num)
                    {
                        app.mst_chr_idx = num;
                    }
                    app.gchr_flg[(num)] |= KEY_DIR_2;
                    app.gchr_char_type[(num)] = (sbyte)2;
                    app.gchr_move_type[(num)] = (sbyte)1;
                    break;
                case 2:
                    if(app.obj_chr_idx > num)
                    {
                        app.obj_chr_idx = num;
                    }
                    app.gchr_flg[(num)] |= KEY_DIR_2;
                    app.gchr_char_type[(num)] = (sbyte)2;
                    app.gchr_move_type[(num)] = (sbyte)1;
                    break;
                case 3:
                    break;
            }
        }
        else if(char_type == 4)
        {
            sp_chr_req(app, num);
        }
        else if(move_type == 5)
        {
            mov_flor_init(app, num);
        }
        else if(move_type >= 10 && move_type <= KEY_DIR_SC_DN)
        {
            app.gchr_hp[(num)] = (short)1;
            app.gchr_spd[(num)] = app.gchr_bas_spd[(num)] = (short)6;
        }
        // Every slot that passed the range check reaches this call, whichever branch ran.
        gchr_hig_get(app, num, app.gchr_x[(num)], app.gchr_y[(num)]);
    }
    
    private void tbx_open_set(gameSystem.GameLib app, int num)
    {
        // Pairs of closed and opened images, ended by a -1 row. An image not in the table is
        // changed to 0.
        sbyte[][] openTbl  = new sbyte[][]{new sbyte[]{KEY_DIR_MAX, 57}, new sbyte[]{58, 59}, new sbyte[]{-1, 0}};
        int i=0;
        sbyte openImg = (sbyte)0;
        for(;openTbl[(i)][(0)] != -1;i++)
        {
            if(app.gchr_image_num[(num)] == openTbl[(i)][(0)])
            {
                openImg = openTbl[(i)][(1)];
                break;
            }
        }
        app.gchr_image_num[(num)] = openImg;
        // Flag 0x20000000 is set on every call, even when no image pair matched.
        app.gchr_flg[(num)] |= 0x20000000;
    }
    
    private int tbx_bit_data_get(gameSystem.GameLib app, int mapNum)
    {
        int i;
        int value=0;
            // The word at 319 + mapNum*2 + 1 is shifted into the high half and the one at +0 sits
            // in the low half. Both are masked, so this is the same field sint_bit_get tests for
            // chests.
            for(i= 1;i >= 0;i--)
            {
                value <<= KEY_DIR_2;
                value |= app.scr_hensu[(319) + (i) + (mapNum) * 2] & 0xffff;
            }
            return value;

    }
    
    private bool gchr_chk_life(gameSystem.GameLib app, int num)
    {
        // The masked flags must equal exactly 1, not just be nonzero. gchr_Chara sets bit 0x01 for
        // each slot it fills.
        if((app.gchr_flg[(num)] & KEY_DIR_3) == 1)
        {
            return(true);
        }
        return(false);
    }
    
    private void gchr_Reset(gameSystem.GameLib app, int num)
    {
        // This has to run before the positions are overwritten, so that set_hit_atr with false is
        // applied to the area the character occupies now rather than its spawn area.
        set_hit_atr(app, app.gchr_object_x[(num)], app.gchr_object_y[(num)], app.gchr_atr_size_x[(num)], app.gchr_atr_size_y[(num)], false);
        {
            // Position, direction and angle go back to the values recorded by gchr_Chara. No hit
            // area is set at the restored spot here.
            app.gchr_old_x[(num)] = app.gchr_object_x[(num)] = app.gchr_x[(num)] = app.gchr_make_x[(num)];
        }
        {
            app.gchr_old_y[(num)] = app.gchr_object_y[(num)] = app.gchr_y[(num)] = app.gchr_make_y[(num)];
        }
        app.gchr_move_muki[(num)] = app.gchr_muki[(num)] = app.gchr_make_muki[(num)];
        app.gchr_ang[(num)] = app.gchr_make_ang[(num)];
    }
    
    private void top_draw_chr_init(gameSystem.GameLib app)
    {
        // top_draw_chr_disp does not reset the count, so this call is the only way to free the two
        // slots.
        app.top_draw_cnt = 0;
    }
    
    private void top_draw_chr_req(gameSystem.GameLib app, int idx, int x, int y, short pat, int alpha, int rgb_alpha, int kage, int img_mode)
    {
        // At most two requests are held and any further ones are dropped. trans_mode is captured
        // at request time so the queued draw uses the mode that was active when it was asked for.
        if(app.top_draw_cnt < 2)
        {
            int slot = app.top_draw_cnt;
            app.top_draw_idx[(slot)] = idx;
            app.top_draw_x[(slot)] = x;
            app.top_draw_y[(slot)] = y;
            app.top_draw_pat[(slot)] = pat;
            app.top_draw_alpha[(slot)] = alpha;
            app.top_draw_rgb_alpha[(slot)] = rgb_alpha;
            app.top_draw_kage[(slot)] = kage;
            app.top_draw_mode[(slot)] = app.trans_mode;
            app.top_draw_img_mode[(slot)] = unchecked((short)img_mode);
            app.top_draw_cnt++;
        }
    }
    
    private void top_draw_chr_disp(gameSystem.GameLib app)
    {
        for(int i = 0;i < app.top_draw_cnt;i++)
        {
            app.trans_mode = app.top_draw_mode[(i)];
            // If alpha and rgb_alpha are both 100, the non-alpha draw calls are used. Otherwise
            // draw_chr_alpha or draw_ptn_sub2 gets the stored alpha values.
            if(app.top_draw_alpha[(i)] == 100 && app.top_draw_rgb_alpha[(i)] == 100)
            {
                // img_mode 0 draws the character at half scale and 2 at normal scale. Any other
                // mode draws pat as a plain pattern.
                if(app.top_draw_img_mode[(i)] == 0 || app.top_draw_img_mode[(i)] == 2)
                {
                    if(app.top_draw_img_mode[(i)] == 0)
                    {
                        chr_draw_scale_half_flg = 1;
                    }
                    draw_chr(app, app.top_draw_idx[(i)], app.top_draw_x[(i)], app.top_draw_y[(i)], app.top_draw_pat[(i)], app.top_draw_kage[(i)], 0);
                    // The half-scale flag is shared state and is cleared right after each draw so
                    // it cannot affect later draws.
                    chr_draw_scale_half_flg = 0;
                }
                else
                {
                    draw_ptn_sub2(app, app.top_draw_pat[(i)], app.top_draw_x[(i)], app.top_draw_y[(i)], 100, 100, 0, app.top_draw_alpha[(i)], app.top_draw_rgb_alpha[(i)], 0, 0, 0, 0, 0, 0);
                }
            }
            else if(app.top_draw_img_mode[(i)] == 0 || app.top_draw_img_mode[(i)] == 2)
            {
                if(app.top_draw_img_mode[(i)] == 0)
                {
                    chr_draw_scale_half_flg = 1;
                }
                draw_chr_alpha(app, app.top_draw_idx[(i)], app.top_draw_x[(i)], app.top_draw_y[(i)], app.top_draw_pat[(i)], app.top_draw_alpha[(i)], app.top_draw_rgb_alpha[(i)], app.top_draw_kage[(i)], 0);
                chr_draw_scale_half_flg = 0;
            }
            else
            {
                draw_ptn_sub2(app, app.top_draw_pat[(i)], app.top_draw_x[(i)], app.top_draw_y[(i)], 100, 100, 0, app.top_draw_alpha[(i)], app.top_draw_rgb_alpha[(i)], 0, 0, 0, 0, 0, 0);
            }
        }
        // trans_mode is left at 0 rather than at its value before the call.
        app.trans_mode = 0;
    }
}
