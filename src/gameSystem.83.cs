/*
 * Connects game logic to the sound driver, 2D drawing, a seeded random generator, save files and
 * asset bundle lookup. Sound requests go to Slb.SndDrv only when a sys_save option flag is nonzero
 * and sys_save[KEY_DIR_6] is zero. The drawing helpers map coordinates the same way: they double
 * them when draw_pos_bai_flg or draw_cut_bai_flg is set, then add the shared 2D offset. Loaded
 * images live in shared_data.all_img slots, where -1 marks an empty slot, and Iimage_free clears a
 * slot before it is reloaded. Random streams keep their state in four parallel arrays on GameLib,
 * which set_seed fills before srnd or srnd_i reads them.
 */
using System;
using System.IO;

using UnityEngine;


public partial class gameSystem
{
    /// <summary>
    /// Requests BGM only when sys_save[2] is nonzero and sys_save[KEY_DIR_6] is zero.
    /// shared_data.bgm_no is updated even when the request is skipped, so it always holds the most
    /// recently asked-for track.
    /// </summary>
    private void bgm_req(GameLib app, int no)
    {
        if (app.sys_save[2] != 0 && app.sys_save[KEY_DIR_6] == 0)
        {
            Slb.SndDrv.bgm_req(no);
        }

        shared_data.bgm_no = no;
    }

    private void jingle_play_chk()
    {
        // Asks the driver about the jingle only when both option flags allow it. Otherwise nothing
        // is queried.
        if (gameLibWork.sys_save[KEY_DIR_12] != 0 && gameLibWork.sys_save[KEY_DIR_6] == 0)
        {
            Slb.SndDrv.jingle_play_chk();
        }
    }

    private void voi_stop(GameLib app)
    {
        Slb.SndDrv.voice_stop();
    }

    private void voice_req(int no)
    {
        // Voice is gated on sys_save[KEY_DIR_13] and sys_save[KEY_DIR_6]. A blocked request does
        // nothing at all.
        if (gameLibWork.sys_save[KEY_DIR_13] != 0 && gameLibWork.sys_save[KEY_DIR_6] == 0)
        {
            // Ids from Glb.Def.SeMax upward are not preloaded sounds. Their sample-table entry is
            // set and transferred first so that voice_req has data to play.
            if (no >= Glb.Def.SeMax)
            {
                Slb.SndDrv.voi_table_set(Glb.GTbl.sample_table, no, 1);
                Slb.SndDrv.voi_trans();
            }

            Slb.SndDrv.voice_req(no);
        }
    }

    /// <summary>
    /// Loads one voice clip and plays it. The "evoi" family comes from an asset bundle file or from
    /// Resources. Every other name goes to the driver as "name_NNN".
    /// </summary>
    private void voice_req_trans(string name, int no)
    {
        AssetBundle bundle = null;

        if (gameLibWork.sys_save[KEY_DIR_13] != 0 && gameLibWork.sys_save[KEY_DIR_6] == 0)
        {
            // Stops the current voice before voice_data is replaced, so the old clip is never
            // swapped out while it is playing.
            Slb.SndDrv.voice_stop();

            if (name == "evoi")
            {
                string path;
                // The bundle number rises by one every hundred ids. For example, no=250 gives
                // "data04.bin" and resource "evoi250", while no=100 to 199 gives "data03.bin", the
                // same file get_bvoice_bundle_name returns.
                string bname = string.Format("{0}{1:D2}.bin", "data", 2 + no / 100);
                string rname = string.Format("evoi{0:D3}", no);

                if (storage_mode == 1)
                    path = sdcard_path;
                else
                    path = mem_path;

                // When the bundle file is absent, bundle stays null and the clip is loaded from
                // Resources.
                if (File.Exists(path + bname))
                {
                    bundle = AssetBundle.CreateFromFile(path + bname);
                }

                // Any load exception is swallowed and leaves voice_data null. res_unload_req_flg
                // is raised before loading so the clip dropped on the previous line can be
                // reclaimed.
                try
                {
                    Slb.SndDrv.voice_data = null;
                    GSYS.res_unload_req_flg = 1;
                    if (bundle != null)
                    {
                        Slb.SndDrv.voice_data = bundle.Load(rname) as UnityEngine.AudioClip;
                    }
                    else
                    {
                        Slb.SndDrv.voice_data = Resources.Load(rname) as UnityEngine.AudioClip;
                    }
                }
                catch (Exception)
                {
                }

                // Unload(false) closes the bundle but keeps the clip already loaded from it, so
                // voice_data stays usable.
                if (bundle != null)
                    bundle.Unload(false);

                // -1 is passed as a sentinel id after voice_data has been set directly.
                Slb.SndDrv.voice_req(-1);
            }
            else
            {
                // For example, name "bvo" with no=7 gives "bvo_007". The driver is given the name
                // first, and then -2 is requested as the sentinel id.
                Slb.SndDrv.voi_trans_name(string.Format("{0}_{1:D3}", name, no));
                Slb.SndDrv.voice_req(-2);
            }

        }
    }

    private void voice_play_chk()
    {
        if (gameLibWork.sys_save[KEY_DIR_13] != 0 && gameLibWork.sys_save[KEY_DIR_6] == 0)
        {
            Slb.SndDrv.voice_play_chk();
        }
    }

    /// <summary>
    /// Searches a flat table of pairs laid out as [boss, value, boss, value, ...] and returns the
    /// value paired with boss_idx. It returns -1 when no pair matches, and only the first match
    /// counts. An odd trailing element is never read because max is Length / 2.
    /// </summary>
    int boss_voi_tbl_idx_get(int boss_idx)
    {
        int ret = -1;
        for (int max = boss_voi_tbl_idx.Length / 2, num = 0; num < max; num++)
        {
            if (boss_voi_tbl_idx[num * 2] == boss_idx)
            {
                ret = boss_voi_tbl_idx[num * 2 + 1];
                break;
            }
        }
        return ret;
    }

    /// <summary>
    /// Chooses the sample for a battle's opening voice and registers it in the driver's sample
    /// table. The boss fields are reset first so they are defined even when voice is turned off.
    /// </summary>
    private void btl_voi_data_set(GameLib app, int btl_no)
    {
        app.btl_voi_boss_idx = -1;
        app.btl_in_boss_voi_flg = false;

        if (app.sys_save[KEY_DIR_13] != 0 && app.sys_save[KEY_DIR_6] == 0)
        {
            int i;

            // Only the first enemy, btl_emy_no[0], decides whether this battle uses a boss voice.
            int boss_voi = boss_voi_tbl_idx_get(app.btl_emy_no[0]);
            if (boss_voi != -1)
            {
                app.btl_voi_boss_idx = (sbyte)boss_voi;
                // A boss always uses the first sample of its entry in btl_voi_start_tbl, with no
                // random choice. It also sets the start movement wait.
                app.btl_in_voi_idx = (short)(KEY_DIR_27 + btl_voi_start_tbl[0, boss_voi * 2]);
                app.btl_in_boss_voi_flg = true;
                app.btl_start_mov_wait = KEY_DIR_21;
            }
            else
            {
                // Picks a random party member's table row from scr_hensu starting at 269. It then
                // picks a random sample within that row's range. This consumes two draws from
                // random stream 0. For example, if the row's start is 5 and its count is 3, the
                // index is KEY_DIR_27 plus 5, 6 or 7. A btl_ply_max or count of zero makes the
                // modulo throw.
                i = app.scr_hensu[269 + (srnd(app) % app.btl_ply_max)];
                app.btl_in_voi_idx = (short)(KEY_DIR_27 + btl_voi_start_tbl[0, i * 2] + (srnd(app) % btl_voi_start_tbl[0, i * 2 + 1]));
                app.btl_in_boss_voi_flg = false;
            }

            Slb.SndDrv.voi_table_set(Glb.GTbl.sample_table, (int)app.btl_in_voi_idx, 1);
        }
    }

    /// <summary>
    /// Releases every sound slot from SeMax up to but not including SeMax2, which is the range
    /// voice_req and btl_voi_data_set load into. It then requests a resource unload.
    /// </summary>
    private void btl_voi_all_release()
    {
        for(int i = Glb.Def.SeMax; i < Glb.Def.SeMax2; i++)
        {
            Slb.SndDrv.snd_dat_release(i);
        }
        GSYS.res_unload_req_flg = 1;
    }

    private bool voice_isplay()
    {
        return Slb.SndDrv.voice_isplaying();
    }

    /// <summary>
    /// Position is doubled before the 2D offset is added, so the offset itself is never doubled.
    /// For example, x=10 with the flag set and an offset of 4 draws at x=24.
    /// </summary>
    private void _drawString(string str, int x, int y)
    {
        if (draw_pos_bai_flg != 0)
        {
            x *= 2;
            y *= 2;
        }
        x += shared_data.sys_2d_ofs_x;
        y += shared_data.sys_2d_ofs_y;
        drawString(str, x, y);
    }

    private void drawStringCenter(string str, int x, int y)
    {
        if (draw_pos_bai_flg != 0)
        {
            x *= 2;
            y *= 2;
        }
        x += shared_data.sys_2d_ofs_x;
        y += shared_data.sys_2d_ofs_y;

        _drawStringCenter(str, x, y);
    }

    /// <summary>
    /// Same mapping as _drawString, but the text is right-aligned at the mapped point.
    /// </summary>
    private void _drawStringRight(string str, int x, int y)
    {
        if (draw_pos_bai_flg != 0)
        {
            x *= 2;
            y *= 2;
        }
        x += shared_data.sys_2d_ofs_x;
        y += shared_data.sys_2d_ofs_y;
        drawStringRight(str, x, y);
    }

    private void str_canvas_flush()
    {
    }

    /// <summary>
    /// Xorshift step on random stream 0 using the four state words x, y, z and w. In C#, shifts
    /// bind tighter than &amp; and &amp; binds tighter than ^. So the first line computes x ^ ((x
    /// &lt;&lt; 11) &amp; 0xFFFFFFFF), and the masks 8191 and 16777215 keep only the low 13 and 24
    /// bits of each right-shifted value.
    /// </summary>
    private int srnd(GameLib app)
    {
        long num = app.srnd_x[0] ^ app.srnd_x[0] << 11 & 0xFFFFFFFFL;
        app.srnd_x[0] = app.srnd_y[0];
        app.srnd_y[0] = app.srnd_z[0];
        app.srnd_z[0] = app.srnd_w[0];
        app.srnd_w[0] = (app.srnd_w[0] ^ app.srnd_w[0] >> KEY_DIR_5 & 8191L) ^ (num ^ num >> 8 & 16777215L);
        // Masking with 0x7FFFFFFF keeps the result non-negative, so callers can use % directly, as
        // btl_voi_data_set does.
        return (int)(app.srnd_w[0] & 2147483647L);
    }

    /// <summary>
    /// Advances stream 0 by the same step as srnd, but returns w % max instead of a masked value. A
    /// max of zero throws DivideByZeroException.
    /// </summary>
    private int srnd_i(GameLib app, long max)
    {
        long num = app.srnd_x[0] ^ app.srnd_x[0] << 11 & 0xFFFFFFFFL;
        app.srnd_x[0] = app.srnd_y[0];
        app.srnd_y[0] = app.srnd_z[0];
        app.srnd_z[0] = app.srnd_w[0];
        app.srnd_w[0] = (app.srnd_w[0] ^ app.srnd_w[0] >> KEY_DIR_5 & 8191L) ^ (num ^ num >> 8 & 16777215L);
        return (int)(app.srnd_w[0] % max);
    }

    /// <summary>
    /// Builds all four state words of stream idx from one seed. Each word is derived from the
    /// previous one by multiplying by 1812433253 and keeping the low 32 bits, and then 1, 2 or 3 is
    /// added. These additions keep y, z and w distinct from x even when the products match. An idx
    /// at or past the array length is ignored.
    /// </summary>
    private void set_seed(GameLib app, int idx, int seed)
    {
        if (idx >= app.srnd_x.Length)
        {
            return;
        }
        app.srnd_x[idx] = (1812433253L * (seed ^ seed >> KEY_DIR_16)) & 0xFFFFFFFFL;
        app.srnd_y[idx] = ((1812433253L * (app.srnd_x[idx] ^ app.srnd_x[idx] >> KEY_DIR_16)) & 0xFFFFFFFFL) + 1L;
        app.srnd_z[idx] = ((1812433253L * (app.srnd_y[idx] ^ app.srnd_y[idx] >> KEY_DIR_16)) & 0xFFFFFFFFL) + 2L;
        app.srnd_w[idx] = ((1812433253L * (app.srnd_z[idx] ^ app.srnd_z[idx] >> KEY_DIR_16)) & 0xFFFFFFFFL) + 3L;
    }

    /// <summary>
    /// Restores a stream's state exactly, for example from words saved earlier by srnd_i with idx
    /// 1.
    /// </summary>
    private void set_seed(GameLib app, int idx, long seed_x, long seed_y, long seed_z, long seed_w)
    {
        if (idx >= app.srnd_x.Length)
        {
            return;
        }
        app.srnd_x[idx] = seed_x;
        app.srnd_y[idx] = seed_y;
        app.srnd_z[idx] = seed_z;
        app.srnd_w[idx] = seed_w;
    }

    /// <summary>
    /// Advances stream idx and returns w % max. It returns 0 without advancing when idx is past the
    /// end of the array.
    /// </summary>
    private int srnd_i(GameLib app, int idx, long max)
    {
        if (idx >= app.srnd_x.Length)
        {
            return 0;
        }
        long num = app.srnd_x[idx] ^ app.srnd_x[idx] << 11 & 0xFFFFFFFFL;
        app.srnd_x[idx] = app.srnd_y[idx];
        app.srnd_y[idx] = app.srnd_z[idx];
        app.srnd_z[idx] = app.srnd_w[idx];
        app.srnd_w[idx] = (app.srnd_w[idx] ^ app.srnd_w[idx] >> KEY_DIR_5 & 8191L) ^ (num ^ num >> 8 & 16777215L);
        // Stream 1 writes its new state into sys_save after every draw. Four 4-byte fields at
        // offsets 110, 114, 118 and 122 hold x, y, z and w, so the sequence can be resumed through
        // set_seed.
        if (idx == 1)
        {
            bdat_set(app, app.sys_save, 110, (int)(app.srnd_x[1] & 0xFFFFFFFFL), 4);
            bdat_set(app, app.sys_save, 114, (int)(app.srnd_y[1] & 0xFFFFFFFFL), 4);
            bdat_set(app, app.sys_save, 118, (int)(app.srnd_z[1] & 0xFFFFFFFFL), 4);
            bdat_set(app, app.sys_save, 122, (int)(app.srnd_w[1] & 0xFFFFFFFFL), 4);
        }
        return (int)(app.srnd_w[idx] % max);
    }

    /// <summary>
    /// Stops the BGM channel and sets bgm_no to -1, so bgm_no no longer names a playing track.
    /// </summary>
    private void bgm_stop(GameLib app)
    {
        Slb.SndDrv.se_stop(Slb.AudioTable.CH_BGM);
        shared_data.bgm_no = -1;
    }

    private int get_str_width(string str)
    {
        return str_getWidth(str);
    }

    private int get_sqrt(GameLib app, long r)
    {
        return get_sqrt(r);
    }
    
    private void data_move_byte2byte(sbyte[] dbuf, sbyte[] sbuf, int dofs, int sofs, int size)
    {
        int d = dofs;
        for (int s = sofs; s < (sofs + size); ++s)
        {
            dbuf[d++] = sbuf[s];
        }
    }

    /// <summary>
    /// Splits each short into two bytes, low byte first. size counts shorts, so bbuf needs 2*size
    /// bytes from bofs onward. For example, 0x1234 becomes 0x34 and then 0x12.
    /// </summary>
    private void data_move_short2byte(sbyte[] bbuf, short[] sbuf, int bofs, int sofs, int size)
    {
        int b = bofs;
        for (int s = sofs; s < (sofs + size); ++s)
        {
            bbuf[b++] = (sbyte)(sbuf[s] & 0xFF);
            bbuf[b++] = (sbyte)((sbuf[s] >> 8) & 0xFF);
        }
    }

    private void data_move_byte2short(short[] sbuf, sbyte[] bbuf, int sofs, int bofs, int size)
    {
        int b = bofs;
        for (int s = sofs; s < (sofs + size); ++s)
        {
            // C# evaluates operands left to right, so the first b++ reads the low byte and the
            // second reads the high byte, which is then multiplied by SYS_KEY_BUTTON_ON. & 0xFF
            // turns the signed bytes into 0..255 before they are combined.
            sbuf[s] = (short)((bbuf[b++] & 0xFF) + ((bbuf[b++] & 0xFF) * SYS_KEY_BUTTON_ON));
        }
    }

    /// <summary>
    /// Writes the first len bytes of data to the file at mem_path + name, replacing any existing
    /// content. It tries up to five times and returns len on success or -1 when every try fails.
    /// </summary>
    public int setRecordName(GameLib app, string name, sbyte[] data, int len)
    {
        byte[] tmp = new byte[len];
        int retry;
        int err;
        string fname;

        FileStream fs = null;

        fname = name;
        // BlockCopy copies raw bytes, so negative sbyte values keep their bit pattern in the byte
        // buffer.
        System.Buffer.BlockCopy(data, 0, tmp, 0, len);
        for (retry = 0; retry < 5; retry++)
        {
            err = 0;
            try
            {
                fs = new FileStream(mem_path + fname, FileMode.Create, FileAccess.Write);
                fs.Write(tmp, 0, len);
            }
            catch (Exception)
            {
                err = 1;
            }
            finally
            {
                // A failure while closing the file also counts as a failed try, so the write is
                // repeated.
                try
                {
                    if (fs != null)
                    {
                        fs.Close();
                        fs.Dispose();
                    }
                }
                catch (Exception)
                {
                    err = 1;
                }
            }
            if (err == 0)
            {
                break;
            }
        }
        // retry reaches 5 only when the loop finished without a break, meaning all five tries
        // failed.
        if (retry >= 5)
        {
            return -1;
        }
        return len;
    }

    /// <summary>
    /// Reads the whole file at mem_path + name and copies up to len bytes into data. It returns the
    /// number of bytes copied, or -1 after five failed tries. A file shorter than len makes it copy
    /// and return only the file's length.
    /// </summary>
    public int getRecordName(GameLib app, string name, sbyte[] data, int len)
    {
        byte[] tmp = null;
        int ret, err, count, res, retry;

        string fname = name;

        FileStream fs = null;

        for (retry = 0; retry < 5; retry++)
        {
            err = 0;
            try
            {
                fs = new FileStream(mem_path + fname, FileMode.Open, FileAccess.Read);
                res = (int)fs.Length;
                if (tmp != null)
                    tmp = null;
                tmp = new byte[res];
                err = 0;
                ret = 0;
                // Read may return fewer bytes than asked for, so the loop keeps reading until the
                // whole length has been read.
                while (res > 0)
                {
                    count = fs.Read(tmp, ret, res);
                    ret += count;
                    res -= count;
                }
            }
            catch (Exception)
            {
                err = 1;
            }
            finally
            {
                if (fs != null)
                {
                    fs.Close();
                    fs.Dispose();
                }
            }
            if (err == 0)
            {
                break;
            }
        }
        if (retry >= 5)
        {
            return -1;
        }
        if (len > tmp.Length)
            len = tmp.Length;
        System.Buffer.BlockCopy(tmp, 0, data, 0, len);
        return len;
    }

    /// <summary>
    /// Same five-try write as setRecordName, but the file name is built from the slot number. For
    /// example, num=2 writes "savedata2" under mem_path. Save slots always go to mem_path, even
    /// when storage_mode is 1.
    /// </summary>
    private int setRecord(GameLib app, int num, sbyte[] data, int len)
    {
        FileStream fs = null;
        byte[] tmp = new byte[len];
        int retry, err;

        string fname = string.Format("savedata{0}", num);

        System.Buffer.BlockCopy(data, 0, tmp, 0, len);
        for (retry = 0; retry < 5; retry++)
        {
            err = 0;
            try
            {
                fs = new FileStream(mem_path + fname, FileMode.Create, FileAccess.Write);
                fs.Write(tmp, 0, len);
            }
            catch (Exception)
            {
                err = 1;
            }
            finally
            {
                try
                {
                    if (fs != null)
                    {
                        fs.Close();
                        fs.Dispose();
                    }
                }
                catch (Exception)
                {
                    err = 1;
                }
            }
            if (err == 0)
            {
                break;
            }
        }
        if (retry >= 5)
        {
            return -1;
        }
        return len;
    }

    /// <summary>
    /// Slot-numbered counterpart of getRecordName. It reads "savedata{num}" from mem_path and
    /// returns the number of bytes copied, which is capped at len, or -1 when every try fails.
    /// </summary>
    private int getRecord(GameLib app, int num, sbyte[] data, int len)
    {
        FileStream fs = null;
        byte[] tmp = null;
        int ret, err, count, res, retry;

        string fname = string.Format("savedata{0}", num);

        for (retry = 0; retry < 5; retry++)
        {
            err = 0;
            try
            {
                fs = new FileStream(mem_path + fname, FileMode.Open, FileAccess.Read);
                res = (int)fs.Length;

                if (tmp != null)
                    tmp = null;
                tmp = new byte[res];
                err = 0;
                ret = 0;
                while (res > 0)
                {
                    count = fs.Read(tmp, ret, res);
                    ret += count;
                    res -= count;
                }
            }
            catch (Exception)
            {
                err = 1;
            }
            finally
            {
                if (fs != null)
                {
                    fs.Close();
                    fs.Dispose();
                }
            }

            if (err == 0)
            {
                break;
            }
        }

        if (retry >= 5)
        {
            return -1;
        }
        if (len > tmp.Length)
        {
            len = tmp.Length;
        }
        System.Buffer.BlockCopy(tmp, 0, data, 0, len);
        return len;
    }

    /// <summary>
    /// Always returns 0 and never touches buff.
    /// </summary>
    private int java_get_bar_data(GameLib app, int name, sbyte[] buff, int pack, int ofs)
    {
        return 0;
    }

    /// <summary>
    /// Unlike SprReq, the texture is given here as a handle rather than a slot index, and -1 skips
    /// the draw. The position and the source rectangle are doubled by separate flags.
    /// </summary>
    private void drawAtPointMapBuff_Write_id(int tex_idx, int x, int y, int wx, int wy, int szx, int szy, int mode)
    {
        if (draw_pos_bai_flg != 0)
        {
            x *= 2;
            y *= 2;
        }

        if (draw_cut_bai_flg != 0)
        {
            wx *= 2;
            wy *= 2;
            szx *= 2;
            szy *= 2;
        }

        // The 2D offset, plus offwidth and offheight, is added only when mode is nonzero. With
        // mode 0, the coordinates are used as they stand after doubling.
        if (mode != 0)
        {
            x += shared_data.sys_2d_ofs_x + shared_data.offwidth;
            y += shared_data.sys_2d_ofs_y + shared_data.offheight;
        }

        if (tex_idx != -1)
        {
            Color col0 = new Color(1.0f, 1.0f, 1.0f, 1.0f);
            drawImage(tex_idx, x, y, wx, wy, szx, szy, 1.0f, 1.0f, 0.0f, 0, 0, col0, col0, col0, col0, 0, 0);
        }
    }

    /// <summary>
    /// With draw_pos_bai_flg set, the rectangle's size is doubled as well as its position, so the
    /// rectangle keeps its shape on the doubled layout.
    /// </summary>
    private void _drawRect(int x, int y, int sx, int sy)
    {
        if (draw_pos_bai_flg != 0)
        {
            x *= 2;
            y *= 2;
            sx *= 2;
            sy *= 2;
        }
        x += shared_data.sys_2d_ofs_x;
        y += shared_data.sys_2d_ofs_y;
        drawRect(x, y, sx, sy);
    }

    /// <summary>
    /// Frees the texture in slot num if the slot is in use. Slots loaded as PNG, where
    /// img_load_type is 1, go to deleteTexture2, and all others go to deleteTexture. The slot is
    /// then reset to -1 and its type to 0, and a resource unload is requested.
    /// </summary>
    private void Iimage_free(int num)
    {
        if (shared_data.all_img[num] != -1)
        {
            if (img_load_type[num] == 1)
            {
                deleteTexture2(shared_data.all_img[num]);
            }
            else
            {
                deleteTexture(shared_data.all_img[num]);
            }
            shared_data.all_img[num] = -1;
            img_load_type[num] = 0;
            GSYS.res_unload_req_flg = 1;
        }
    }
    private void spr_req_font_set(int no)
    {
    }
    private void set_tex_pofs(float _pofs)
    {
        pofs = _pofs;
    }
    private void tex_req_start(int num)
    {
    }
    private void tex_req_end()
    {
    }
    private void java_image_ptn_set_sub(GameLib app, int name, int imgIdx, short[] ptnTbl, int ptnIdx, int num, int pal, int pat_cnt, int cen_flg)
    {
    }

    /// <summary>
    /// Replaces slot imgIdx with a texture built from the first size bytes of buf and returns the
    /// new handle. The free call runs first, so the old texture is released even if the slot is
    /// being reloaded. img_load_type stays 0, which means a later free uses deleteTexture.
    /// </summary>
    private int java_image_set(sbyte[] buf, int imgIdx, int size)
    {
        Iimage_free(imgIdx);
        byte[] work = new byte[size];
        System.Buffer.BlockCopy(buf, 0, work, 0, size);

        shared_data.all_img[imgIdx] = makeTexture(imgIdx, work, 1);
        return (shared_data.all_img[imgIdx]);
    }

    /// <summary>
    /// A handle of -1 counts as no image and reports width 0 without querying the texture.
    /// </summary>
    private int Iget_image_width(int no)
    {
        if (no != -1)
        {
            return tex_getWidth(no);
        }
        return 0;
    }

    private int Iget_image_height(int no)
    {
        if (no != -1)
        {
            return tex_getHeight(no);
        }
        return 0;
    }

    /// <summary>
    /// Draws texture no, given as a handle. A cutx of -1 means the whole texture: the cut origin
    /// becomes 0,0 and the size comes from the texture. Zoom is in percent, so 150 becomes 1.5. The
    /// sprite is drawn untinted and unrotated.
    /// </summary>
    private void SprReq(int no, int x, int y, int cutx, int cuty, int sizex, int sizey, int cenx, int ceny, int zoomx, int zoomy, int turn, int pri, int flg)
    {
        if (draw_pos_bai_flg != 0)
        {
            x *= 2;
            y *= 2;
        }
        x += shared_data.sys_2d_ofs_x;
        y += shared_data.sys_2d_ofs_y;
        if (no != -1)
        {
            if (cutx == -1)
            {
                cutx = cuty = 0;
                sizex = tex_getWidth(no);
                sizey = tex_getHeight(no);
            }

            // The cut is doubled after the whole-texture substitution, so with draw_cut_bai_flg
            // set a 64 by 32 texture is requested as 128 by 64.
            if (draw_cut_bai_flg != 0)
            {
                cutx *= 2;
                cuty *= 2;
                sizex *= 2;
                sizey *= 2;
                cenx *= 2;
                ceny *= 2;
            }
            Color col0 = new Color(1.0f, 1.0f, 1.0f, 1.0f);
            drawImage(no, x, y, cutx, cuty, sizex, sizey, zoomx / 100.0f, zoomy / 100.0f, 0.0f, 0, 0, col0, col0, col0, col0, 0, shared_data.sprite_hanten_flg);
        }
    }

    /// <summary>
    /// Tinted and rotated variant of SprReq. rgb_alpha scales brightness in percent, so 50 gives
    /// grey 0.5. alpha sets opacity in percent. turn is passed as the rotation, and the pivot is
    /// the centre of the already doubled cut size.
    /// </summary>
    private void SprReqSub(int no, int x, int y, int cutx, int cuty, int sizex, int sizey, int cenx, int ceny, int zoomx, int zoomy, int turn, int pri, int flg, int alpha, int rgb_alpha)
    {
        if (draw_pos_bai_flg != 0)
        {
            x *= 2;
            y *= 2;
        }
        x += shared_data.sys_2d_ofs_x;
        y += shared_data.sys_2d_ofs_y;
        if (no != -1)
        {
            if (cutx == -1)
            {
                cutx = cuty = 0;
                sizex = tex_getWidth(no);
                sizey = tex_getHeight(no);
            }

            if (draw_cut_bai_flg != 0)
            {
                cutx *= 2;
                cuty *= 2;
                sizex *= 2;
                sizey *= 2;
                cenx *= 2;
                ceny *= 2;
            }
            float cr, cg, cb;
            float ca = 1.0f;
            cb = cg = cr = 1.0f;

            if (rgb_alpha != 100)
            {
                cb = cg = cr = rgb_alpha / 100.0f;
            }

            if (alpha != 100)
            {
                ca = alpha / 100.0f;
            }

            // Only two flag values survive. 4096 becomes 16, and 8192 stays 8192 and darkens the
            // tint to 0.3, overriding rgb_alpha. Every other value becomes 0.
            if (flg == 4096)
            {
                flg = 16;
            }
            else if (flg == 8192)
            {
                cb = cg = cr = 0.3f;
            }
            else
            {
                flg = 0;
            }
            Color col1 = new Color(cr, cg, cb, ca);
            drawImage(no, x, y, cutx, cuty, sizex, sizey, zoomx / 100.0f, zoomy / 100.0f, turn, sizex / 2, sizey / 2, col1, col1, col1, col1, flg, shared_data.sprite_hanten_flg);
        }
    }

    /// <summary>
    /// Like SprReqSub, but the zoom values are passed to drawImage unchanged, so 1.0 means normal
    /// size rather than 100.
    /// </summary>
    private void SprReqSubF(int no, int x, int y, int cutx, int cuty, int sizex, int sizey, int cenx, int ceny, float zoomx, float zoomy, int turn, int pri, int flg, int alpha, int rgb_alpha)
    {
        if (draw_pos_bai_flg != 0)
        {
            x *= 2;
            y *= 2;
        }
        x += shared_data.sys_2d_ofs_x;
        y += shared_data.sys_2d_ofs_y;
        if (no != -1)
        {
            if (cutx == -1)
            {
                cutx = cuty = 0;
                sizex = tex_getWidth(no);
                sizey = tex_getHeight(no);
            }

            if (draw_cut_bai_flg != 0)
            {
                cutx *= 2;
                cuty *= 2;
                sizex *= 2;
                sizey *= 2;
                cenx *= 2;
                ceny *= 2;
            }
            float cr, cg, cb;
            float ca = 1.0f;
            cb = cg = cr = 1.0f;

            if (rgb_alpha != 100)
            {
                cb = cg = cr = rgb_alpha / 100.0f;
            }

            // Here the flag is remapped only when alpha is exactly 100. With any other alpha, flg
            // reaches drawImage unchanged and no 0.3 darkening is applied.
            if (alpha != 100)
            {
                ca = alpha / 100.0f;
            }
            else if (flg == 4096)
            {
                flg = 16;
            }
            else if (flg == 8192)
            {
                cb = cg = cr = 0.3f;
            }
            else
            {
                flg = 0;
            }
            Color col1 = new Color(cr, cg, cb, ca);
            drawImage(no, x, y, cutx, cuty, sizex, sizey, zoomx, zoomy, turn, sizex / 2, sizey / 2, col1, col1, col1, col1, flg, shared_data.sprite_hanten_flg);
        }
    }

    /// <summary>
    /// Tints with a packed 0xRRGGBB colour instead of a grey level. For example, 0xFF8000 gives
    /// r=1.0, g of about 0.502 and b=0. There is no 8192 case, and as in SprReqSubF the flag is
    /// remapped only when alpha is 100.
    /// </summary>
    private void SprReqSubRGB(int no, int x, int y, int cutx, int cuty, int sizex, int sizey, int cenx, int ceny, float zoomx, float zoomy, int turn, int pri, int flg, int alpha, int rgb)
    {
        if (draw_pos_bai_flg != 0)
        {
            x *= 2;
            y *= 2;
        }
        x += shared_data.sys_2d_ofs_x;
        y += shared_data.sys_2d_ofs_y;
        if (no != -1)
        {
            if (cutx == -1)
            {
                cutx = cuty = 0;
                sizex = tex_getWidth(no);
                sizey = tex_getHeight(no);
            }

            if (draw_cut_bai_flg != 0)
            {
                cutx *= 2;
                cuty *= 2;
                sizex *= 2;
                sizey *= 2;
                cenx *= 2;
                ceny *= 2;
            }
            float cr, cg, cb;
            float ca = 1.0f;
            cr = ((rgb >> 16) & 0xFF) / 255.0f;
            cg = ((rgb >> 8) & 0xFF) / 255.0f;
            cb = ((rgb >> 0) & 0xFF) / 255.0f;
            if (alpha != 100)
            {
                ca = alpha / 100.0f;
            }
            else if (flg == 4096)
            {
                flg = 16;
            }
            else
            {
                flg = 0;
            }

            Color col1 = new Color(cr, cg, cb, ca);
            drawImage(no, x, y, cutx, cuty, sizex, sizey, zoomx, zoomy, turn, sizex / 2, sizey / 2, col1, col1, col1, col1, flg, shared_data.sprite_hanten_flg);
        }
    }

    /// <summary>
    /// Gradient variant of SprReqSub. Corner colours 0 and 1 take rgb_alpha and alpha, and corners
    /// 2 and 3 take rgb_alpha2 and alpha2, so a sprite can fade across its area.
    /// </summary>
    private void SprReqSubGrad(int no, int x, int y, int cutx, int cuty, int sizex, int sizey, int cenx, int ceny, int zoomx, int zoomy, int turn, int pri, int flg, int alpha, int alpha2, int rgb_alpha, int rgb_alpha2)
    {
        if (draw_pos_bai_flg != 0)
        {
            x *= 2;
            y *= 2;
        }
        x += shared_data.sys_2d_ofs_x;
        y += shared_data.sys_2d_ofs_y;
        if (no != -1)
        {
            if (cutx == -1)
            {
                cutx = cuty = 0;
                sizex = tex_getWidth(no);
                sizey = tex_getHeight(no);
            }

            if (draw_cut_bai_flg != 0)
            {
                cutx *= 2;
                cuty *= 2;
                sizex *= 2;
                sizey *= 2;
                cenx *= 2;
                ceny *= 2;
            }
            float[] cr = new float[4];
            float[] cg = new float[4];
            float[] cb = new float[4];
            float[] ca = new float[4];

            cb[0] = cg[0] = cr[0] = 1.0f;
            cb[1] = cg[1] = cr[1] = 1.0f;

            cb[2] = cg[2] = cr[2] = 1.0f;
            cb[3] = cg[3] = cr[3] = 1.0f;
            ca[0] = ca[1] = 1.0f;
            ca[2] = ca[3] = 1.0f;

            if (rgb_alpha != 100)
            {
                cb[0] = cg[0] = cr[0] = rgb_alpha / 100.0f;
                cb[1] = cg[1] = cr[1] = rgb_alpha / 100.0f;
            }
            if (rgb_alpha2 != 100)
            {
                cb[2] = cg[2] = cr[2] = rgb_alpha2 / 100.0f;
                cb[3] = cg[3] = cr[3] = rgb_alpha2 / 100.0f;
            }
            // alpha2 is applied only inside this branch, so when alpha is 100 all four corners
            // stay fully opaque whatever alpha2 holds.
            if (alpha != 100)
            {
                ca[0] = ca[1] = alpha / 100.0f;
                ca[2] = ca[3] = alpha2 / 100.0f;
            }
            else if (flg == 4096)
            {
                flg = 16;
            }
            else if (flg == 8192)
            {
                cb[0] = cg[0] = cr[0] = 0.3f;
                cb[1] = cg[1] = cr[1] = 0.3f;
                cb[2] = cg[2] = cr[2] = 0.3f;
                cb[3] = cg[3] = cr[3] = 0.3f;
            }
            else
            {
                flg = 0;
            }

            Color col0 = new Color(cr[0], cg[0], cb[0], ca[0]);
            Color col1 = new Color(cr[1], cg[1], cb[1], ca[1]);
            Color col2 = new Color(cr[2], cg[2], cb[2], ca[2]);
            Color col3 = new Color(cr[3], cg[3], cb[3], ca[3]);
            
            drawImage(no, x, y, cutx, cuty, sizex, sizey, zoomx / 100.0f, zoomy / 100.0f, turn, sizex / 2, sizey / 2, col0, col1, col2, col3, flg, shared_data.sprite_hanten_flg);
        }
    }

    /// <summary>
    /// Unlike SprReq, num is an index into shared_data.all_img rather than a handle. An empty slot,
    /// holding -1, is skipped.
    /// </summary>
    private void IdrawImageNumCut(int num, int x, int y, int px, int py, int sx, int sy)
    {
        int rot;
        int cx, cy;
        Color cc;
        float zoom = 1.0f;

        if (draw_pos_bai_flg != 0)
        {
            x *= 2;
            y *= 2;
        }

        if (draw_cut_bai_flg != 0)
        {
            px *= 2;
            py *= 2;
            sx *= 2;
            sy *= 2;
        }
        x += shared_data.sys_2d_ofs_x;
        y += shared_data.sys_2d_ofs_y;
        cy = cx = 0;

        // The low two bits of trans_mode select a rotation in quarter turns, so 3 gives 270
        // degrees. The pivot moves to the centre of the cut only when a rotation is applied.
        rot = gameLibWork.trans_mode & 3;
        if (rot != 0)
        {
            rot *= 90;
            cx = sx / 2;
            cy = sy / 2;
        }
        if (shared_data.all_img[num] != -1)
        {
            cc = new Color(1.0f, 1.0f, 1.0f, 1.0f);
            if (chr_draw_scale_half_flg != 0)
                zoom = 0.5f;
            drawImage(shared_data.all_img[num], x, y, px, py, sx, sy, zoom, zoom, rot, cx, cy, cc, cc, cc, cc, 0, shared_data.sprite_hanten_flg);
        }
    }

    /// <summary>
    /// Loads the image file into slot imgIdx, optionally patching in palette bytes, and then
    /// registers its cut patterns. Exceptions are swallowed, which can leave the slot freed and
    /// empty. img_load_type stays 0 here, so Iimage_free releases the slot with deleteTexture.
    /// </summary>
    private void java_image_ptn_set_file(GameLib app, string file, int imgIdx, short[] ptnTbl, int ptnIdx, int pal, int cen_flg)
    {
        int i, count, count2, size;
        int cut_cen_idx = shared_data.cut_cen_idx;

        try
        {
            Iimage_free(imgIdx);
            byte[] tmp = sysFile.fread_buff(file, out size, japan);
            if (size > 0)
            {
                if (pal != KEY_ALL_WORK_IDX)
                {
                    // {0:D3} sets only a minimum width, so pal=1 gives "set_10000". The palette
                    // file's bytes overwrite the image data starting at byte 41 and must fit
                    // inside it.
                    string name = string.Format("set_{0:D3}", 9999 + pal);
                    byte[] tmp2 = sysFile.fread_buff(name, out size, japan);
                    if (size > 0)
                    {
                        for (i = 0; i < size; i++)
                        {
                            tmp[41 + i] = tmp2[i];
                        }
                    }
                }
                shared_data.all_img[imgIdx] = makeTexture(imgIdx, tmp, 1);
                // Patterns are registered only when the texture loaded and a table and a start
                // index below 1228 were given.
                if (shared_data.all_img[imgIdx] != -1 && ptnTbl != null && ptnIdx != -1 && ptnIdx < 1228)
                {
                    // With cen_flg set, records are six shorts long: four cut values go to
                    // all_ptn, and two halved values go to efe_tex_center. For example, ptnIdx=10
                    // with 12 entries fills all_idx[10] and all_idx[11] and all_ptn[40] to
                    // all_ptn[47]. Without cen_flg, records are four shorts long. The center index
                    // is a local copy, so shared_data.cut_cen_idx itself is left unchanged.
                    count = ptnIdx;
                    count2 = ptnIdx * 4;
                    size = ptnTbl.Length;
                    for (i = 0; i < size; i++)
                    {
                        if (cen_flg != 0)
                        {
                            if ((i % 6) == 0)
                            {
                                app.all_idx[count++] = (sbyte)imgIdx;
                            }
                            if ((i % 6) < 4)
                            {
                                app.all_ptn[count2++] = ptnTbl[i];
                            }
                            else
                            {
                                shared_data.efe_tex_center[cut_cen_idx++] = (short)(ptnTbl[i] / 2);
                            }
                        }
                        else
                        {
                            if ((i % 4) == 0)
                            {
                                app.all_idx[count++] = (sbyte)imgIdx;
                            }
                            app.all_ptn[count2++] = ptnTbl[i];
                        }
                    }
                }
            }
        }
        catch (Exception)
        {
        }
    }

    /// <summary>
    /// PNG counterpart of java_image_ptn_set_file with the same pattern registration. It marks the
    /// slot as type 1 so that Iimage_free uses deleteTexture2. The type is set even when the load
    /// returned -1.
    /// </summary>
    private void java_image_ptn_set_file_png(GameLib app, string file, int imgIdx, short[] ptnTbl, int ptnIdx, int pal, int cen_flg)
    {
        int i, count, count2, size;
        int cut_cen_idx = shared_data.cut_cen_idx;

        try
        {
            Iimage_free(imgIdx);

            if (!japan)
            {
                // Outside Japanese mode, names starting with "set" first try an "e"-prefixed file,
                // for example "eset_001" for "set_001", and fall back to the plain name when that
                // load returns -1.
                if (file.IndexOf("set") == 0)
                {
                    shared_data.all_img[imgIdx] = makeTexture_png(imgIdx, "e" + file, 1);
                    if (shared_data.all_img[imgIdx] == -1)
                    {
                        shared_data.all_img[imgIdx] = makeTexture_png(imgIdx, file, 1);
                    }
                }
                else
                {
                    shared_data.all_img[imgIdx] = makeTexture_png(imgIdx, file, 1);
                }
            }
            else
            {
                shared_data.all_img[imgIdx] = makeTexture_png(imgIdx, file, 1);
            }

            img_load_type[imgIdx] = 1;

            if (shared_data.all_img[imgIdx] != -1 && ptnTbl != null && ptnIdx != -1 && ptnIdx < 1228)
            {
                count = ptnIdx;
                count2 = ptnIdx * 4;
                size = ptnTbl.Length;
                for (i = 0; i < size; i++)
                {
                    if (cen_flg != 0)
                    {
                        if ((i % 6) == 0)
                        {
                            app.all_idx[count++] = (sbyte)imgIdx;
                        }
                        if ((i % 6) < 4)
                        {
                            app.all_ptn[count2++] = ptnTbl[i];
                        }
                        else
                        {
                            shared_data.efe_tex_center[cut_cen_idx++] = (short)(ptnTbl[i] / 2);
                        }
                    }
                    else
                    {
                        if ((i % 4) == 0)
                        {
                            app.all_idx[count++] = (sbyte)imgIdx;
                        }
                        app.all_ptn[count2++] = ptnTbl[i];
                    }
                }
            }
        }
        catch (Exception)
        {
        }
    }

    /// <summary>
    /// Finds which data bundle contains fname and returns its full path. Row i of
    /// data_in_bundle_tbl maps to "data" with the two-digit number i+1, so row 0 gives data01.bin.
    /// The first match wins, and null means no bundle holds the file.
    /// </summary>
    public string get_data_bundle_name(string fname)
    {
        int i, j;
        string path;

        if (storage_mode == 1)
            path = sdcard_path;
        else
            path = mem_path;

        // An entry starting with '@' matches any name that contains the rest of the entry, except
        // names containing "png". Other entries must match exactly.
        for (i = 0; i < data_in_bundle_tbl.Length; i++)
        {
            for (j = 0; j < data_in_bundle_tbl[i].Length; j++)
            {
                if (data_in_bundle_tbl[i][j] == fname)
                {
                    return string.Format("{0}{1}{2:D2}.bin", path, "data", 1 + i);
                }
                else if (data_in_bundle_tbl[i][j][0] == '@' && fname.IndexOf("png") < 0 && fname.IndexOf(data_in_bundle_tbl[i][j].Substring(1)) >= 0)
                {
                    return string.Format("{0}{1}{2:D2}.bin", path, "data", 1 + i);
                }
            }
        }

        return null;
    }

    /// <summary>
    /// BGM always comes from bundle data00.bin, found under the SD card path when storage_mode is 1
    /// and otherwise under mem_path.
    /// </summary>
    public string get_bgm_bundle_name()
    {
        string fname = string.Format("{0}{1:D2}.bin", "data", 0);

        string path;
        if (storage_mode == 1)
            path = sdcard_path;
        else
            path = mem_path;

        return path + fname;
    }

    /// <summary>
    /// Returns the data03.bin bundle path, using the same storage_mode choice as the other bundle
    /// lookups.
    /// </summary>
    public string get_bvoice_bundle_name()
    {
        string fname = string.Format("{0}{1:D2}.bin", "data", 3);

        string path;
        if (storage_mode == 1)
            path = sdcard_path;
        else
            path = mem_path;

        return path + fname;
    }

    /// <summary>
    /// Sets the vibration counter to 1. The code that counts it down is elsewhere.
    /// </summary>
    private void vib_set()
    {
        gameLibWork.vib_cnt = 1;
    }

    private bool drawAtPointMapBuff_Write_id_init()
    {
        return true;
    }

    private void drawAtPointMapBuff_Write_id_end()
    {
    }
    private void SprReqSort(int st, int ed)
    {
    }
    private void SprReqTrans(int st, int ed, int mode)
    {
    }
    /// <summary>
    /// Pads str with spaces to a width of keta characters. A keta of 10 or more means pad on the
    /// right, with the width taken as keta % 10. For example, "7" with 3 gives "  7", and "7" with
    /// 13 gives "7  ". Strings already at or past the width are returned unchanged.
    /// </summary>
    private string StrKeta(GameLib app, string str, int keta)
    {
        int i;
        int mode = 0;

        if (keta >= 10)
        {
            mode = 1;
            keta = keta % 10;
        }

        for (i = str.Length; i < keta; i++)
        {
            if (mode != 0)
            {
                str = str + " ";
            }
            else
            {
                str = " " + str; //左を空白に
            }
        }
        return str;
    }
}
