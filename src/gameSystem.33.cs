//──────────────────────────────────────────────────
// gameSystem.cs
//──────────────────────────────────────────────────

using System;
using System.IO;
using System.Collections;
using System.Security.Cryptography;

using UnityEngine;

public partial class gameSystem
{

    // データダウンロード
    public IEnumerator coroutine_data_download(GameLib app)
    {
        // Base address that every server file name below is appended to, chosen by the japan flag.
        string url;
        if (japan)
        {
            url = "https://downloads.example/apk_files/APP_ID/";
        }
        else
        {
            url = "https://downloads.example/apk_files/APP_ID/";
        }

        string path;                                // 保存先
        // storage_mode 1 writes under sdcard_path and any other value under mem_path; the chosen
        // directory prefixes every local file this coroutine writes.
        if (storage_mode == 1)
        {
            path = sdcard_path;
        }
        else
        {
            path = mem_path;
        }

        string fname;
        string local_fname;
        WWW www;
        // data_download_tbl maps the download position data_download_idx to a file number. That
        // number indexes sub_download_file_tbl, data_download_sub_tbl, data_download_sub_idx and
        // download_file_ext_tbl.
        int file_no = data_download_tbl[data_download_idx];
        int sub_no;

        // A file whose sub_download_file_tbl entry is above 1 is split into parts, and each run of
        // this coroutine fetches one part. data_download_sub_idx[file_no] says which part is next
        // and is not advanced here, so the caller must move it on between runs.
        if (sub_download_file_tbl[file_no] > 1)
        {
            // 分割ファイル
            if (data_download_sub_idx[file_no] == 0)
            {
                // 最初はファイル全体のハッシュを取得
                fname = string.Format("{0}{1, 2:d2}_hs.bin", dl_fname, file_no);
                // The server name uses the dl_fname prefix and the local name uses "data". The
                // number is padded to two digits, so file 3 is saved locally as "data03_hs.bin".
                local_fname = string.Format("{0}{1, 2:d2}_hs.bin", "data", file_no);
                www = new WWW(url + fname);
                yield return www;
                if (www.error == null)
                {
                    // down_file_write leaves data_download_end_flg at 1 when the write succeeds
                    // and at 3 when it fails.
                    down_file_write(path + local_fname, www.bytes);
                }
                else
                {
                    // Code 2 marks a failed request, as opposed to code 3 for a failed local
                    // write.
                    data_download_end_flg = 2;
                }
                www.Dispose();
                www = null;

                // Flag 1 means the whole-file hash is saved. It is cleared to 0 so the part fetch
                // below can report through the same flag. Any other value ends the coroutine here
                // and leaves the failure code for the caller.
                if (data_download_end_flg == 1)
                {
                    data_download_end_flg = 0;
                }
                else
                {
                    yield break;
                }
                file_no = data_download_tbl[data_download_idx];
            }

            // data_download_sub_tbl[file, position] gives the part number, which becomes a
            // two-digit "X" prefix. Part 2 of file 3 is saved locally as "X02data03_hs.bin".
            sub_no = data_download_sub_tbl[file_no, data_download_sub_idx[file_no]];
            fname = string.Format("X{0, 2:d2}{1}{2, 2:d2}_hs.bin", sub_no, dl_fname, file_no);
            local_fname = string.Format("X{0, 2:d2}{1}{2, 2:d2}_hs.bin", sub_no, "data", file_no);
        }
        else
        {
            // An unsplit file has a single hash file under the plain name, for example
            // "data03_hs.bin".
            fname = string.Format("{0}{1, 2:d2}_hs.bin", dl_fname, file_no);
            local_fname = string.Format("{0}{1, 2:d2}_hs.bin", "data", file_no);
        }

        // ハッシュファイル取得
        www = new WWW(url + fname);
        // Yielding the WWW suspends the coroutine until the request finishes.
        yield return www;
        if (www.error == null)
        {
            down_file_write(path + local_fname, www.bytes);
            // The body is fetched only after its hash file was written (flag 1). The flag is
            // cleared first, so its final value reflects only the body's outcome.
            if (data_download_end_flg == 1)
            {
                data_download_end_flg = 0;

                // 本体ファイル取得
                file_no = data_download_tbl[data_download_idx];
                // A split part body becomes "X02data03.bin". An unsplit body takes its extension
                // from download_file_ext_tbl and becomes "data03." followed by that extension.
                if (sub_download_file_tbl[file_no] > 1)
                {
                    sub_no = data_download_sub_tbl[file_no, data_download_sub_idx[file_no]];
                    fname = string.Format("X{0, 2:d2}{1}{2, 2:d2}.bin", sub_no, dl_fname, file_no);
                    local_fname = string.Format("X{0, 2:d2}{1}{2, 2:d2}.bin", sub_no, "data", file_no);
                }
                else
                {
                    fname = string.Format("{0}{1, 2:d2}.{2}", dl_fname, file_no, download_file_ext_tbl[file_no]);
                    local_fname = string.Format("{0}{1, 2:d2}.{2}", "data", file_no, download_file_ext_tbl[file_no]);
                }

                www = new WWW(url + fname);
                // Polls every frame so data_download_progress_add follows the request as a whole
                // percentage. A progress of 0.427 becomes 42, because the cast to short truncates.
                while (!www.isDone)
                {
                    if (www.error == null)
                    {
                        data_download_progress_add = (short)(www.progress * 100f);   // 進捗度
                    }
                    yield return 0;
                }
                if (www.error == null)
                {
                    data_download_progress_add = (short)(www.progress * 100f);
                }
                yield return www;

                if (www.error == null)
                {
                    // One frame passes with progress at 100 before the blocking file write. That
                    // write then sets the flag to 1 or 3.
                    data_download_progress_add = 100;
                    yield return 0;
                    down_file_write(path + local_fname, www.bytes);
                }
                else
                {
                    // A failed body request reports code 2 and drops progress back to 0.
                    data_download_end_flg = 2;
                    data_download_progress_add = 0;
                }
            }
            else
            {
                // Reached when writing the hash file failed, which leaves flag 3 from
                // down_file_write; only progress is reset.
                data_download_end_flg = 3;
                data_download_progress_add = 0;
            }
        }
        else
        {
            data_download_end_flg = 2;
            data_download_progress_add = 0;
        }

        // Disposes whichever request ran last: the body request if it was made, otherwise the hash
        // request.
        www.Dispose();
        www = null;
    }

    // データバージョンチェック
    public IEnumerator coroutine_data_chk(GameLib app)
    {
        string url;
        if (japan)
        {
            url = "https://downloads.example/apk_files/APP_ID/";
        }
        else
        {
            url = "https://downloads.example/apk_files/APP_ID/";
        }

        // Unlike the download coroutine, this one uses data_download_idx directly as the file
        // number rather than going through data_download_tbl. Index 0 gives "data00_hs.bin".
        string fname = string.Format("{0}{1, 2:d2}_hs.bin", dl_fname, data_download_idx);
        string local_fname = string.Format("{0}{1, 2:d2}_hs.bin", "data", data_download_idx);

        WWW www = new WWW(url + fname);
        while (!www.isDone)
        {
            if (www.error == null)
            {
                data_download_progress_add = (short)(www.progress * 100f);   // 進捗度
            }
            yield return 0;
        }
        if (www.error == null)
        {
            data_download_progress_add = (short)(www.progress * 100f);
        }
        yield return www;

        if (www.error == null)
        {
            data_download_progress_add = 100;
            yield return 0;

            string path;
            if (storage_mode == 1)
            {
                path = sdcard_path;
            }
            else
            {
                path = mem_path;
            }

            // Only a 16-byte response, the length of an MD5 digest, is accepted. Any other length
            // is reported as code 2 and the local file is left untouched.
            if (www.bytes.Length == 16)     // ハッシュサイズ
            {
                // ver_file_write writes only when the content differs and sets the flag to 1 or 3.
                ver_file_write(path + local_fname, www.bytes);
            }
            else
            {
                data_download_end_flg = 2;
                data_download_progress_add = 0;
            }
        }
        else
        {
            data_download_end_flg = 2;
            data_download_progress_add = 0;
        }

        www.Dispose();
        www = null;
    }

    // ダウンロードしたファイルを書き込む
    void down_file_write(string path, byte[] data)
    {
        // The result is reported only through data_download_end_flg. An existing file is
        // overwritten, and any exception, such as a missing directory or full storage, gives 3.
        try
        {
            File.WriteAllBytes(path, data);
            data_download_end_flg = 1;
        }
        catch (Exception)
        {
            data_download_end_flg = 3;
        }
    }

    // バージョンファイルが変わっていれば書き込む
    void ver_file_write(string path, byte[] data)
    {
        // old_data stays null when ReadAllBytes throws. That lets the catch block tell an
        // unreadable or absent file apart from a failure that happens after the read.
        byte[] old_data = null;
        try
        {
            old_data = File.ReadAllBytes(path);

            // Different lengths count as a change; otherwise the bytes are compared. The idx >= 16
            // test makes any file longer than 16 bytes count as changed. For example, two
            // identical 16-byte digests cause no write, while a difference in byte 5 causes a
            // rewrite.
            bool changed = (old_data.Length != data.Length);
            for (int idx = 0; idx < old_data.Length && !changed; idx++)
            {
                if (idx >= 16 || old_data[idx] != data[idx])
                {
                    changed = true;
                }
            }

            // The flag is set to 1 before the write. If the write then throws, old_data is
            // non-null, so the catch sets it to 3.
            data_download_end_flg = 1;
            if (changed)
            {
                File.WriteAllBytes(path, data);
            }
        }
        catch (Exception)
        {
            // A null old_data means the read failed, for example because the file does not exist
            // yet, so the data is written as a new file.
            if (old_data == null)
            {
                // ファイルが無いときは新規作成
                try
                {
                    File.WriteAllBytes(path, data);
                    data_download_end_flg = 1;
                }
                catch (Exception)
                {
                    data_download_end_flg = 3;
                }
            }
            else
            {
                data_download_end_flg = 3;
            }
        }
    }

    // ファイルのハッシュがハッシュファイルと一致するか
    bool chk_md5(string fname, string fname_hs)
    {
        // Returns true only when both files exist and can be read, and the first 16 bytes of the
        // hash file equal the MD5 of the data file. A hash file shorter than 16 bytes throws
        // inside the try and yields false; bytes after the sixteenth are ignored.
        bool ret = false;

        if (File.Exists(fname) && File.Exists(fname_hs))
        {
            try
            {
                byte[] file_data = File.ReadAllBytes(fname);
                byte[] hash_data = File.ReadAllBytes(fname_hs);

                // The digest is computed over the whole data file, which is held in memory at
                // once.
                MD5CryptoServiceProvider md5 = new MD5CryptoServiceProvider();
                byte[] hash = md5.ComputeHash(file_data);

                ret = true;
                for (int idx = 0; idx < hash.Length; idx++)
                {
                    if (hash_data[idx] != hash[idx])
                    {
                        ret = false;
                        break;
                    }
                }
            }
            catch (Exception)
            {
                ret = false;
            }
        }

        return ret;
    }

    // 分割ファイルを含めたダウンロード総数
    int get_all_data_download_max()
    {
        // Counts download steps with split files expanded. Each file counts once, and a split file
        // adds data_download_sub_max minus 1. For example, three files with one split into 4 parts
        // give 3 + 4 - 1 = 6.
        int idx;
        int cnt = data_download_max;

        for (idx = 0; idx < data_download_max; idx++)
        {
            if (sub_download_file_tbl[data_download_tbl[idx]] > 1)
            {
                cnt += data_download_sub_max[data_download_tbl[idx]];
                cnt--;
            }
        }
        return cnt;
    }

    // 分割ファイルを含めたダウンロード位置
    int get_all_data_download_idx(int mode)
    {
        int idx;
        // Adds to data_download_idx the finished-part counts of every split file in the whole
        // list, not only those before the current position.
        int cnt = data_download_idx;

        for (idx = 0; idx < data_download_max; idx++)
        {
            if (sub_download_file_tbl[data_download_tbl[idx]] > 1)
            {
                cnt += data_download_sub_idx[data_download_tbl[idx]];
            }
        }

        // With a non-zero mode, one is subtracted when the current file is split and all its parts
        // are counted. For example, with a first file split into 4, idx 0 and sub_idx 4, cnt is 4
        // in mode 0 and 3 otherwise.
        int file_no = data_download_tbl[data_download_idx];
        if (mode != 0
            && sub_download_file_tbl[file_no] > 1
            && data_download_sub_idx[file_no] >= data_download_sub_max[file_no])
        {
            cnt--;
        }
        return cnt;
    }

    // 分割ファイルを結合する
    int sub_download_file_make(string str, int idx)
    {
        // Joins parts X00 to X(n-1) of file idx, where n is sub_download_file_tbl[idx], into str +
        // "dataNN." + extension. Returns 0 on success and -1 on any failure. The part names must
        // match those written by coroutine_data_download.
        int sub;
        int ret = 0;
        int read_size;
        string out_fname, in_fname;
        FileStream out_fs = null;
        FileStream in_fs = null;
        // Parts are copied through a 1 MiB buffer, so a part larger than that is copied in several
        // passes.
        byte[] buff = new byte[1048576];

        out_fname = string.Format("{0}{1}{2, 2:d2}.{3}", str, "data", idx, download_file_ext_tbl[idx]);

        try
        {
            // FileMode.Create truncates any output file left from an earlier run.
            out_fs = new FileStream(out_fname, FileMode.Create, FileAccess.Write);
            for (sub = 0; sub < sub_download_file_tbl[idx]; sub++)
            {
                in_fname = string.Format("{0}X{1, 2:d2}{2}{3, 2:d2}.bin", str, sub, "data", idx);
                in_fs = File.OpenRead(in_fname);
                // Read returns 0 only at the end of the part, which ends the copy loop for that
                // part.
                while ((read_size = in_fs.Read(buff, 0, buff.Length)) != 0)
                {
                    out_fs.Write(buff, 0, read_size);
                }
                // Each input stream is closed before the next part is opened. in_fs is nulled
                // afterwards so the finally block closes only a stream left open by an exception.
                in_fs.Close();
                in_fs.Dispose();
                in_fs = null;
            }
        }
        catch (Exception)
        {
            ret = -1;
        }
        finally
        {
            // The finally block closes both streams whether or not an exception occurred.
            if (out_fs != null)
            {
                out_fs.Close();
                out_fs.Dispose();
            }
            if (in_fs != null)
            {
                in_fs.Close();
                in_fs.Dispose();
            }

            // 失敗したときは作りかけのファイルを消す
            if (ret != 0 && File.Exists(out_fname))
            {
                // A partly written output file is deleted on failure. An error from the delete is
                // swallowed, so the method still returns -1.
                try
                {
                    File.Delete(out_fname);
                }
                catch (Exception)
                {
                }
            }
        }

        return ret;
    }


    /// <summary>
    /// All three tests must hold for the write; otherwise scr_flg[205] keeps its value.
    /// </summary>
    void get_kakin_event_flg(GameLib app)
    {
        // 課金モードになった直後の処理  古い(OFF)方に戻す
        if (app.scr_flg[898] == 0                    // 課金システムが解除されたとき
            && all_chr_soubi_chk(app, 238, 0) == 0   // ギルバーダが装備してないとき
            && app.scr_flg[205] != 0)                // 課金イベントの状態が[id=0]　になってないとき
        {
            app.scr_flg[205] = 0;
        }
    }

    void set_kakin_event_flg(GameLib app)
    {
    }


    /// <summary>
    /// Releases map-screen images by slot number, with the set of slots depending on gamPha. Phase
    /// 13 also frees the app images and the character slots; phase 41 frees the character slots
    /// plus slots 1 and 2. Both fonts loaded by map_img_set are released last.
    /// </summary>
    public void map_img_free(GameLib app)
    {
        int li_Idx;

        image_delete(app, 39);                                      // マップ画像ｓｙｓ０１
        image_delete(app, 45);                                      // マップ画像ｓｙｓ０１
        image_delete(app, 52);                                      // マップフォントイメージ 
        image_delete(app, 44);                                      // ＹＥＳイメージ（使ってない）
        image_delete(app, 53);                                      // ＮＯイメージ（使ってない）
        image_delete(app, 58);                                      // マップＢＧイメージ
        // Pairs with app_image_load, which map_img_set calls only in this same phase.
        if (app.gamPha == 13)
        {				// マップ画像ｓｙｓ０１
            app_image_delate(app);
        }
        image_delete(app, 21);                                      // マップ画像ｓｙｓ０３    
        image_delete(app, 22);                                      // マップ画像ｓｙｓ０４ 
        image_delete(app, 46);                                      // マップ画像メニュー
        image_delete(app, 47);                                      // マップ画像ハンバーガー
        image_delete(app, 54);
        image_delete(app, 55);
        image_delete(app, 56);

        if (app.gamPha == 13 || app.gamPha == 41)
        {
            image_delete(app, 0);                                     // マップ画像ｃｈｒ００
            image_delete(app, 12);                                    // マップ画像ｃｈｒ０１
            image_delete(app, 11);                                    // マップ画像ｃｈｒ０１
            image_delete(app, 49);                                    // マップ画像ｃｈｒ０１
            image_delete(app, 51);                                    // マップ画像ｃｈｒ０２
            image_delete(app, 50);                                    // マップ画像ｃｈｒ０２
            image_delete(app, 57);                                    // 戦闘待ち背景イメージ

            if (app.gamPha == 41)
            {                             // 街移動は第３レイヤー２種類
                image_delete(app, 1);                                   // マップ画像ｃｈｒ０２
                image_delete(app, 2);                                   // マップ画像ｃｈｒ０２
            }
        }

        // フォントイメージ破棄
        for (li_Idx = 0; li_Idx < 2; li_Idx++)
        {
            // Unloads the fonts from the IMG_MAP_SET_FONT stage. tex_tbl slots 198 and 199 hold
            // those fonts' textures, so they are cleared as well.
            Resources.UnloadAsset(tex_font_res[li_Idx]);
            tex_font_res[li_Idx] = null;     // 受取先

            tex_tbl[198 + li_Idx] = null;
        }

        // godガベコレ
        System.GC.Collect();
        // Collecting, waiting for finalizers and collecting again lets objects freed by finalizers
        // go before UnloadUnusedAssets looks for assets with no references left.
        System.GC.WaitForPendingFinalizers();
        System.GC.Collect();
        Resources.UnloadUnusedAssets();
    }



    /// <summary>
    /// Runs the single loading stage selected by map_img_set_cnt. Returns 1 when the counter
    /// matched one of the three stages and 0 otherwise.
    /// </summary>
    public int map_img_set(GameLib app)
    {
        int li_Idx;
        int li_Ret = 0;

        if (map_img_set_cnt == Glb.Def.IMG_MAP_SET_FONT)
        {

            // フォント指定
            for (li_Idx = 0; li_Idx < 2; li_Idx++)
            {
                // Loads fonts font/ume-tgc5_0 and font/ume-tgc5_1. Each font's material texture is
                // kept in tex_tbl[198 + n], the slots map_img_free clears.
                tex_font_res[li_Idx] = Resources.Load("font/ume-tgc5_" + li_Idx) as Font;

                // フォントテクスチャ設定(メモリ内に展開される)
                tex_tbl[198 + li_Idx] = (Texture2D)tex_font_res[li_Idx].material.mainTexture;
            }

            li_Ret = 1;

        }
        else if (map_img_set_cnt == Glb.Def.IMG_MAP_SET_JYOU)
        {
            // マップ画像ロード
            image_ptn_set_name_png(app, "set", 52, sys00_ptn, 0, 6, 120);
            image_ptn_set_name_png(app, "set", 44, sys01_ptn, 351, 5, 120);           // マップ画像ロード
            image_ptn_set_name_png(app, "set", 58, null, -1, 9, 120);                 // マップBGイメージ
            image_ptn_set_name_png(app, "set1", 39, null, -1, 25, 120);             // フォントイメージ＋YES NoPngでLoad


            // Loads the images that map_img_free releases through app_image_delate in this same
            // phase.
            if (app.gamPha == 13)
            {				// マップ画像ｓｙｓ０１
                app_image_load();                           // イメージ画像ロード
            }

            menu_bup_img_set(app);                          // メニュー画像ロード

            li_Ret = 1;
        }
        else if (map_img_set_cnt == Glb.Def.IMG_MAP_SET_HIJYOU)
        {
            //施設イメージ用
            if (app.gamPha == 13 || app.gamPha == 41)
            {
                //施設イメージ用
                map_chr_img_set(app, app.scr_hensu[299]);   // 第一階層

                // scr_hensu[299] is passed to map_chr_img_set and also chooses the char_font_set
                // argument: 32 when it is 0, 64 otherwise.
                if (app.scr_hensu[299] == 0)
                {
                    char_font_set(app, 32);  // 第一階層
                }
                else
                {
                    char_font_set(app, 64);  // 第一階層
                }

                // 施設イメージ＋ランドマーク用
                gctrl_map_png_set(app, app.scr_hensu[299], app.scr_hensu[300]);  // 第二階層

                // Loads slot 1; map_img_free releases slots 1 and 2 in this phase.
                if (app.gamPha == 41)
                {				// 街移動は第３レイヤー

                    // マップ画像ロード ｃｈｒ０１
                    image_ptn_set_name_png(app, "set", 1, null, -1, 11, 120);
                }
            }
            li_Ret = 1;
        }

        // godガベコレ
        System.GC.Collect();
        System.GC.WaitForPendingFinalizers();
        System.GC.Collect();
        Resources.UnloadUnusedAssets();


        // Every call that matched no stage raises reset_cnt. On the tenth such call in a row the
        // count is cleared and 1 is returned anyway: nine misses return 0 and the tenth returns 1.
        // Any matching stage clears the count.
        if (li_Ret == 0)
        {
            app.reset_cnt = app.reset_cnt + 1;

            if (app.reset_cnt >= 10)
            {
                app.reset_cnt = 0;
                li_Ret = 1;
            }

        }
        else
        {
            app.reset_cnt = 0;
        }


        return li_Ret;
    }


    //保存するサイズ分あるか
    int check_free_size(GameLib app, int size)
    {
        return 1;
    }

    //クリップ描画
    void clip_display(GameLib app, int x, int y, int wh, int ht)
    {
    }


    //クリップ描画をリセットする
    void reset_clip_display(GameLib app)
    {
    }


    // データ保存領域の残りサイズを取得	
    int file_free_size(GameLib app)
    {
        return 1;
    }

    void _paint_err(GameLib app)
    {
    }



    /// <summary>
    /// Prepares the iCade settings screen. Setting _selNum to -1 makes the next icade_config_ctrl
    /// call treat itself as the first frame and put the cursor on the saved values.
    /// </summary>
    void icade_config_init(GameLib app)
    {
        app.sftKeyChg = 3;
        app.sftKeyChg2 = 0;

        app.selOption = 0;

        shared_data._selNum = -1;

        icade_active = true;
    }


    /// <summary>
    /// Runs once per frame. It draws the title, window and three option rows, keeps the cursor and
    /// sys_save in step, saves any change, and on soft key 1 returns to gamPha 17 with icade_active
    /// taken from sys_save[0x65].
    /// </summary>
    void icade_config_ctrl(GameLib app)
    {
        shared_data.key_spr_not_draw = 0;

        __setColor(app, 0xffffff);

        if (japan == true)
            drawString_sub(app, "iCade 設定", (int)(screen_width / 2), 24, 1);
        else
            drawString_sub(app, "iCade Setting", (int)(screen_width / 2), 24, 1);


		// コンフィグ窓
		window_draw3(app, 176, 80, 608, 240, 8);					//  元のサイズ

        // These start as the window rectangle and are reused below as each entry's touch region.
        int mov_xx1 = 176;
        int mov_yy1 = 80;
        int mov_x2 = 608;
        int mov_y2 = 240;

		int j;


        // 戦闘ﾒｯｾｰｼﾞ遊び後のｶｰｿﾙ位置を戻る
        if (shared_data.menu_select_flg != 0)
        {
            shared_data.menu_select_flg = 0;
        }

        int _sel = 0;
        // _sel 1 marks the first frame, when the cursor is moved onto the saved values. _sel 2
        // marks a frame where the cursor position changed and the new value is stored.
        if (shared_data._selNum == -1)
        {

            shared_data._selNum = app.selOption;

            _sel = 1;                  // ｶｰｿﾙ位置反映
            check_dem_key_csr_pos_set(shared_data._selNum, -1);
        }


        if (_sel == 0)
        {
            icade_opt_chk(icade_opt_idx_cnt, icade_opt_syssave_idx, icade_opt_typ_tbl); // icadeが不正のときリセット

            // A difference between the cursor number and the previous selOption counts as a new
            // choice, and a sound effect plays.
            if (app.selOption != shared_data._selNum)               // ｶｰｿﾙ位置変更
            {
                _sel = 2;
                snd_req_sub(app, 21, 1);					// ＳＥ再生
            }
        }

        app.selOption = shared_data._selNum;


        int zz;
        // 0x65 is the sys_save base for these options. selOpt is an option's save index minus this
        // base, so sys_save[_bse + selOpt] is that option's stored value.
        int _bse = 0x65;
        selOpt_selOptNum_set(app, app.selOption, _bse, icade_opt_idx_cnt, icade_opt_syssave_idx);

        if (_sel != 0)
        {
            zz = icade_opt_typ_tbl[app.selOptIdx];

            if (_sel == 1)
            {
                switch (zz)
                {
                    case 0:                                         // 選択肢方式(ボタン数多い)
                        // For a type 0 row, the cursor moves from the row's first entry to the
                        // entry equal to the stored value. For example, a row starting at 0 with
                        // stored value 1 puts the cursor on 1, which is ON.
                        app.selOption += app.sys_save[_bse + app.selOpt];
                        break;
                    case 1:                                         // 選択肢方式(テキスト)
						break;
                }

                shared_data._selNum = app.selOption;
                selOpt_selOptNum_set(app, app.selOption, _bse, icade_opt_idx_cnt, icade_opt_syssave_idx);
            }
            else
            {
                switch (zz)
                {
                    case 0:                                         // 選択肢方式(ボタン数多い)
                        // A type 0 row stores the chosen column number, 0 for OFF or 1 for ON. The
                        // first 256 bytes of sys_save are then saved.
                        app.sys_save[_bse + app.selOpt] = (sbyte)app.selOptNum;
                        break;
                    case 1:                                         // 選択肢方式(テキスト)
						break;
                }

                data_idx_save(app, app.sys_save, 0, 0, 256);    // セーブファイルに出力
            }
            check_dem_key_csr_pos_set(shared_data._selNum, -1);
        }



        int df = 0;
        int start_xx, start_yy, tmpSel;
        int i2, mov_x3;

        int lin_idx = 0;

        start_xx = 208;
        start_yy = 112;


		//サブメニュー調整項目
		for (i2 = 0; i2 < 3; i2++)
        {
			// Each row reads its current value through icade_opt_syssave_idx, not through the
			// cursor.
			tmpSel = app.sys_save[(int)icade_opt_syssave_idx[i2]];			// おまけセーブ情報


			__setColor(app, 0xfcff00);
            if (japan == true)
                drawString(icade_opt_str[i2], start_xx, start_yy, -1, 1);
            else
                drawString(eng_icade_opt_str[i2], start_xx, start_yy, -1, 1);

            // One touch region is registered per entry. df numbers them across all rows, and the
            // key id is 14 + df.
            for (j = 0; j < icade_opt_idx_cnt[i2]; j++)
            {
                switch (icade_opt_typ_tbl[i2])
                {
                    case 0:												// イベントの時

                        // Type 0 entries sit 128 pixels apart, beginning 300 pixels right of the
                        // label, with 100x60 regions and centred text. On the first row, j = 1
                        // gives x 636 and text at 686.
                        mov_xx1 = start_xx + 300 + 128 * j;             // スクロール用X座標初期値
                        mov_yy1 = start_yy - 16;                        // スクロール用Y座標初期値
                        mov_x2 = 100;                                   // スクロール用WIDTH
                        mov_y2 = 60;                                    // スクロール用HEIGHT
                        mov_x3 = mov_xx1 + mov_x2 / 2;                  // スクロール用文字表示X座標初期値

                        lin_idx = 11;
                        __setColor(app, 0xffffff);
                        if (check_dim_key_csr_x == j && check_dim_key_csr_y == i2)
                        {
                            icade_col_par_get();
                            __setColor(app, icade_fnt_col_get());
						}

						// ON OFF
						if (j == 0)
						{		// icadeﾓｰﾄﾞOFF
							// The entry that does not match the stored value is greyed: OFF when
							// the value is non-zero, ON when it is zero.
							if (tmpSel != 0)
							{
                                __setColor(app, 0x808080);
                            }
							drawString_sub(app, "OFF", mov_x3, start_yy, 1);   // アイテム名表示位置調整
						}
						else
						{		// icadeﾓｰﾄﾞON
							if (tmpSel == 0)
							{
                                __setColor(app, 0x808080);
                            }
							drawString_sub(app, "ON", mov_x3, start_yy, 1);   // アイテム名表示位置調整
                        }

                        break;
                    case 1:				// イベントの時 (置き換え)

						// A type 1 row has a single 228-pixel region. Its text is centred at 508 +
						// 114 = 622.
						mov_xx1 = start_xx + 300;             // スクロール用X座標初期値

						mov_yy1 = start_yy - 16;                        // スクロール用Y座標初期値
                        mov_x2 = 100 + 128;                                   // スクロール用WIDTH
                        mov_y2 = 60;                                    // スクロール用HEIGHT
                        mov_x3 = (mov_xx1 + mov_x2 / 2);                  // スクロール用文字表示X座標初期値

                        lin_idx = 12; __setColor(app, 0xffffff);
                        if (check_dim_key_csr_x == j && check_dim_key_csr_y == i2)
                        {		// ｶｰｿﾙ位置
                            __setColor(app, icade_fnt_col_get());
                        }
                        // A name is drawn only for stored values 4 to 11, indexing the button-name
                        // tables at value minus 4. Any other value draws no text.
                        if (tmpSel >= 4 && tmpSel <= 11)
                        {
                            if (japan == true)
                                drawString_sub(app, icade_opt_btn_str[tmpSel - 4], mov_x3, start_yy, 1);
                            else
                                drawString_sub(app, eng_icade_opt_btn_str[tmpSel - 4], mov_x3, start_yy, 1);
						}
                        break;
                }
                	

                sys_key_req_num_tag(df, lin_idx);
                sys_key_req(14 + df, mov_xx1, mov_yy1, mov_x2, mov_y2, 1, 1);

                df++;
            }
            // Rows are 60 pixels apart: y 112, 172 and 232.
            start_yy = start_yy + 60;
        }
		
		
		//決定ボタン
		menu_ckpt_item_draw(app, 0, 8, KEY_DIR_4, 2, 0, 8);


		if ((app.joyTrg & _KEY_DIR_SOFT1) != 0)
        {
            snd_req_sub(app, KEY_DIR_8, 1);

            app.selOpt = app.selOption = 0;
            app.gamPha = 17;					// ゲーム面移行番号更新
            // The stored value at index 0x65 decides whether iCade stays active after leaving the
            // screen; zero turns it off.
            if (app.sys_save[0x65] != 0)
            {
                icade_active = true;
            }
            else
            {
                icade_active = false;
            }
        }
    }

    /// <summary>
    /// Splits a flat cursor number into a row and a column by subtracting row entry counts in turn.
    /// With counts {2,1,1}, selOption 2 gives row 1, column 0, and selOption 1 gives row 0, column
    /// 1. The loop relies on selOption being below the total entry count.
    /// </summary>
    void selOpt_selOptNum_set(GameLib app, int selOption, int bseidx, sbyte[] idx_cnt_tbl, sbyte[] syssave_idx_tbl)
    {
        int  idx, idx_max, cnt_max, idx_sub;

        idx = 0;
        idx_max = 0;
        cnt_max = 0;
        // 調整項目のindexを取る
        for (; ; )
        {
            cnt_max = idx_cnt_tbl[idx];
            if (selOption < idx_max + cnt_max)
            {
                break;
            }
            idx_max += cnt_max;
            idx++;
        }
        idx_sub = syssave_idx_tbl[idx];
       
        app.selOptIdx = idx;
        // Row index in sys_save minus the base, ready to be added back to _bse by the caller.
        app.selOpt = idx_sub - bseidx;                      // セーブ現在値を取得する位置
        app.selOptNum = selOption - idx_max;				// ｾｰﾌﾞされている位置に反転、または変更する位置
    }




    /// <summary>
    ///  crackだったらtrue
    /// </summary>
    /// <returns></returns>
    bool isCracked()
    {
        return false;
    }

    /// マップ画像をタイルごとに指定して表示する
    void drawImageMap(GameLib app, int idx, int x, int y, int ofsx, int ofsy, int szx, int szy)
    {
        // Draws one 60-pixel tile from the map sheet in image slot 50, with map_haba tiles per
        // sheet row. With map_haba 10, idx 23 is column 3, row 2, so the source is (180,120) plus
        // ofsx and ofsy.
        int i;
        int j;

        int cutcols;                            // 切り取るチップ横数

        int spX;								// 切り取り位置 x
        int spY;								// 切り取り位置 y

        int img;
        int num;

        int calc_ofx = -screen_ofx;
        int calc_ofy = -screen_ofy;

        int calc_scr_put_dot_size = app.scr_put_dot_size_y;

        // While zoomed, the culling bounds are widened by half a screen above and to the left, and
        // the lower limit is moved half a screen further down.
        if (layer_zoom[1] != 1 || zoom_normal_flg != 0)
        {
            // マップ拡大中
            calc_ofx = -screen_ofx - screen_width / 2;
            calc_ofy = -screen_ofy - screen_height / 2;
            calc_scr_put_dot_size = app.scr_put_dot_size_y + screen_height / 2;
        }


        // Skips negative tile numbers and tiles lying wholly left of, above or below the visible
        // area. There is no test against the right edge.
        if (idx < 0 || x + szx < calc_ofx || y + szy < calc_ofy || y >= calc_scr_put_dot_size)
        {
            return;
        }


        spX = spY = 0;
        cutcols = app.map_haba;
        num = idx;
        img = 50;

        i = spX + (num % cutcols) * 60;
        j = spY + (num / cutcols) * 60;



        // GL書き込み
        if (shared_data.all_img[img] != -1)
        {
            // An all_img entry of -1 means the sheet is not loaded. The low 15 bits are the
            // texture id, and bit 0x8000 is set only in the value given to spr_req_font_set.
            shared_data.map_write_texture = shared_data.all_img[img] & 0x7fff;
            spr_req_font_set(shared_data.map_write_texture | 0x8000);
            drawAtPointMapBuff_Write(shared_data.map_write_texture, x, y, i + ofsx, j + ofsy, szx, szy, 1);
        }
    }


    /// マップ画像をタイルごとに指定して縮小表示する
    void drawImageMapSml(GameLib app, int idx, int x, int y, int ofsx, int ofsy, int szx, int szy)
    {
        int i;
        int j;

        int cutcols;                            // 切り取るチップ横数

        int spX;								// 切り取り位置 x
        int spY;								// 切り取り位置 y

        int num;
        int img;

        // Culling here always uses the unzoomed bounds.
        if (idx < 0 || x + szx < -screen_ofx || y + szy < -screen_ofy || y >= app.scr_put_dot_size_y)
        {
            return;
        }


        num = idx;
        spX = spY = 0;
        cutcols = app.map_haba;
        img = 50;
        i = spX + (num % cutcols) * 60;
        j = spY + (num / cutcols) * 60;


        shared_data.map_write_texture = shared_data.all_img[img] & 0x7fff;
        spr_req_font_set(shared_data.map_write_texture | 0x8000);
        // The destination size is the source tile size divided by mini_map_zoom, so a 60-pixel
        // tile at zoom 3 is drawn 20 pixels wide.
        drawAtPointMapBuff_WriteScale(shared_data.map_write_texture, x, y, i + ofsx, j + ofsy, szx, szy, szx / app.mini_map_zoom, szy / app.mini_map_zoom, 1);
    }


    /// マップ画像をタイルごとに指定して表示する
    void drawImageMapUP(GameLib app, int idx, int x, int y, int ofsx, int ofsy, int szx, int szy)
    {
        int i, j;

        int cutcols;                            // 切り取るチップ横数
        int spX;								// 切り取り位置 x
        int spY;								// 切り取り位置 y
        int img;
        int num;

        int calc_ofx = -screen_ofx;
        int calc_ofy = -screen_ofy;
        int calc_scr_put_dot_size = app.scr_put_dot_size_y;

        if (layer_zoom[1] != 1 || zoom_normal_flg != 0)
        {
            // マップ拡大中
            calc_ofx = -screen_ofx - screen_width / 2;
            calc_ofy = -screen_ofy - screen_height / 2;
            calc_scr_put_dot_size = app.scr_put_dot_size_y + screen_height / 2;
        }


        if (idx < 0 || x + szx < calc_ofx || y + szy < calc_ofy || y >= calc_scr_put_dot_size)
        {
            return;
        }


        spX = spY = 0;
        cutcols = app.map_haba;
        num = idx;
        // Same tile addressing as drawImageMap, but from the sheet in slot 51, drawn through
        // SprReq at 100 percent scale.
        img = 51;
        i = spX + (num % cutcols) * 60;
        j = spY + (num / cutcols) * 60;


        SprReq(shared_data.all_img[img], x, y, i + ofsx, j + ofsy, szx, szy, 0, 0, 100, 100, 0, y, 0);
    }

    /// イメージ画像を指定して拡大表示する
    void draw_ptn_zoom(GameLib app, int ptn, int x, int y, int zoom)
    {
        // The image slot comes from app.all_idx for the pattern.
        draw_ptn_sub(app, ptn, x, y, app.all_idx[ptn], zoom);
    }

    void draw_ptn_sub(GameLib app, int ptn, int x, int y, int img, int zoom)
    {
        if (shared_data.all_img[img] != -1)
        {
            int ptn_p;
            int i, j, k, l;
            int zzz;

            // zoom is a percentage, and the integer zzz = zoom / 100 divides the four all_ptn
            // values of the pattern. zoom must be at least 100. At zoom 200, a pattern of
            // 40,20,32,32 becomes 20,10,16,16 and is drawn at 200 percent.
            zzz = zoom / 100;
            ptn_p = ptn * 4;
            i = app.all_ptn[ptn_p] / zzz;
            j = app.all_ptn[ptn_p + 1] / zzz;
            k = app.all_ptn[ptn_p + 2] / zzz;
            l = app.all_ptn[ptn_p + 3] / zzz;
            SprReq(shared_data.all_img[img], x, y, i, j, k, l, 0, 0, zoom, zoom, 0, -1, 0);
        }
    }

    int get_chr_ptn_width(GameLib app, int pat)
    {
        int ptn_p;
        int xxx;

        ptn_p = pat * 6;
        // chr_ptn holds six entries per pattern; the width is the low byte of entry 2 doubled, so
        // 0x1C gives 56.
        xxx = (chr_ptn[ptn_p + 2] & 0xff) * 2;

        return xxx;
    }

    int get_chr_ptn_height(GameLib app, int pat)
    {
        int ptn_p;
        int yyy;

        ptn_p = pat * 6;
        // The height is the low byte of entry 3 doubled, in the same six-entry layout.
        yyy = (chr_ptn[ptn_p + 3] & 0xff) * 2;

        return yyy;
    }

    private int gctrl_map_idx_get(GameLib app, int map_no, int pla_no)
    {
        int idx;
        int ofs;

        ofs = 0;

        // The record index is the sum of map_pla_cnt_tbl over maps before map_no, counting at most
        // the first 32, plus pla_no. Counts {3,2,...} with map 2 and player 1 give 3 + 2 + 1 = 6.
        for (idx = 0; idx < map_no && idx < 32; idx++)
        {
            ofs += map_pla_cnt_tbl[idx];			// 現在の位置まで足す
        }
        ofs += pla_no;							// プレイヤー番号を足す

        return ofs;
    }

    void gctrl_map_stop_get(GameLib app, int map_no, int pla_no)
    {

        int idx, idx2, i;
        int ofs;

        ofs = gctrl_map_idx_get(app, map_no, pla_no);
        // Data kind 3 holds a count in byte 0, then four 2-byte values per rectangle read by
        // bdat_get. These are tile units, multiplied by 60 into pixels x1, y1, x2, y2. Rectangles
        // are loaded only when the count is 50 or less.
        i = map_data_read(app, 3, ofs, app.any_buff);
        app.map_stop_no = (sbyte)pla_no;				// 行き止まりプレイヤー番号
        app.scr_stop_cnt = 0;
        if (i > 0)
        {
            app.scr_stop_cnt = app.any_buff[0];
            if (app.scr_stop_cnt <= 50)
            {
                idx2 = 1;
                for (idx = 0; idx < app.scr_stop_cnt; idx++)
                {
                    app.scr_stop[idx][0] = (short)bdat_get(app, app.any_buff, idx2, 2);
                    app.scr_stop[idx][0] = (short)(app.scr_stop[idx][0] * 60);
                    idx2 += 2;
                    app.scr_stop[idx][1] = (short)bdat_get(app, app.any_buff, idx2, 2);
                    app.scr_stop[idx][1] = (short)(app.scr_stop[idx][1] * 60);
                    idx2 += 2;
                    app.scr_stop[idx][2] = (short)bdat_get(app, app.any_buff, idx2, 2);
                    app.scr_stop[idx][2] = (short)(app.scr_stop[idx][2] * 60);
                    idx2 += 2;
                    app.scr_stop[idx][3] = (short)bdat_get(app, app.any_buff, idx2, 2);
                    app.scr_stop[idx][3] = (short)(app.scr_stop[idx][3] * 60);
                    idx2 += 2;
                }
            }
        }

        // -1 means no rectangle has been chosen yet; gctrl_map_stop_set and gctrl_map_stop_set_sub
        // choose one.
        app.scr_stop_idx = -1;
    }

    void gctrl_map_stop_set_sub(GameLib app, short x, short y)
    {
        int idx;
        // スクロール補正用
        app.scr_stop_idx = 0;
        // Picks the first rectangle containing the point, with left and top inclusive and right
        // and bottom exclusive. If none matches, the index stays 0, the same as a match with the
        // first rectangle.
        for (idx = 0; idx < app.scr_stop_cnt; idx++)
        {
            if (x >= app.scr_stop[idx][0] && x < app.scr_stop[idx][2]
            && y >= app.scr_stop[idx][1] && y < app.scr_stop[idx][3])
            {
                app.scr_stop_idx = idx;
                break;
            }
        }

    }

    void gctrl_map_stop_set(GameLib app, short x, short y)
    {
        int idx;
        app.scr_stop_idx = 0;
        for (idx = 0; idx < app.scr_stop_cnt; idx++)
        {
            if (x >= app.scr_stop[idx][0] && x < app.scr_stop[idx][2]
            && y >= app.scr_stop[idx][1] && y < app.scr_stop[idx][3])
            {
                app.scr_stop_idx = idx;

                // The matching rectangle becomes the scroll limits.
                app.scr_min_x = app.scr_stop[idx][0];
                app.scr_min_y = app.scr_stop[idx][1];
                app.scr_max_x = app.scr_stop[idx][2];
                app.scr_max_y = app.scr_stop[idx][3];
                break;
            }
        }
        // When no rectangle holds the point, the limits become the whole map in pixels; a 40x30
        // tile map gives 2400x1800.
        if (idx >= app.scr_stop_cnt)
        {
            app.scr_min_x = app.scr_min_y = 0;
            app.scr_max_x = app.map_size_x * 60;
            app.scr_max_y = app.map_size_y * 60;
        }
    }

    void gctrl_map_worp_get(GameLib app, int map_no, int pla_no)
    {
        int idx;
        int idx2, i, j;
        int ofs;

        ofs = gctrl_map_idx_get(app, map_no, pla_no);
        i = map_data_read(app, 4, ofs, app.any_buff);
        app.map_worp_make_flg = 0;
        app.map_worp_cnt = 0;
        if (i > 0)
        {
            // Byte 0 is the entry count, and each entry takes 11 bytes. worp_data_get_tbl maps
            // each byte position to a map_worp field, and a negative value skips that byte.
            // Entries are loaded only when the count is 102 or less.
            app.map_worp_cnt = app.any_buff[0];
            if (app.map_worp_cnt <= 102)
            {
                idx2 = 1;
                for (idx = 0; idx < app.map_worp_cnt; idx++)
                {

                    for (j = 0; j < 11; j++)
                    {
                        i = worp_data_get_tbl[j];
                        if (i >= 0)
                        {
                            app.map_worp[idx][i] = app.any_buff[idx2];
                            i++;
                        }
                        idx2++;
                    }

                }
            }
        }

    }

    void gctrl_map_height_get(GameLib app, int map_no, int pla_no)
    {
        int idx, idx3, idx4;
        int ofs;
        int ofs2;
        int all, max_x, max_y;
        int _h_bit;
        int cnt, set;

        all = 0;
        idx4 = 0;
        max_x = max_y = 0;


        // The read of kind 6 is retried up to 50 times until it returns data. If every try fails,
        // both sizes stay 0 and no heights are written.
        while (all == 0 && idx4 < 50)
        {
            ofs = gctrl_map_idx_get(app, map_no, pla_no);
            all = map_data_read(app, 6, ofs, app.any_buff);
            if (all > 0)
            {
                max_x = (Int16)(app.any_buff[0] & 0xff);
                max_y = (Int16)(app.any_buff[1] & 0xff);
            }
            else
            {
                idx4++;
            }
        }


        _h_bit = 0;
        ofs2 = 2;

        cnt = 0;
        for (idx3 = 0; idx3 < max_y; idx3++)
        {
            for (idx = 0; idx < max_x; idx++)
            {
                // Each byte holds two heights, high nibble first. cnt runs on across row ends, so
                // with an odd width one byte is split between two rows. A zero nibble becomes 14,
                // so byte 0x30 gives 3 then 14.
                if (cnt % 2 == 0)
                {
                    _h_bit = app.any_buff[ofs2++] & 0xff;
                    set = (_h_bit >> 4);
                }
                else
                {
                    set = (_h_bit & 0x0F);
                }
                cnt++;
                if (set == 0)
                {
                    set = 14;		// 高さ 通常
                }
                // Heights are stored as [x][y].
                app.map_dat_height[idx][idx3] = (sbyte)set;
            }
        }
    }


    void gctrl_map_ptn_tbl_get(GameLib app, int map_no, int pla_no)
    {
        int idx;
        int idx2, all;
        int ofs;


        all = 0;
        idx2 = 0;
        // Kind 0 is retried up to 50 times. The width is taken from byte 0 and the height from
        // byte 2.
        while (all == 0 && idx2 < 50)
        {
            ofs = gctrl_map_idx_get(app, map_no, pla_no);
            all = map_data_read(app, 0, ofs, app.any_buff);
            if (all > 0)
            {
                app.map_size_x = (Int16)(app.any_buff[0] & 0xff);
                app.map_size_y = (Int16)(app.any_buff[2] & 0xff);
            }
            else
            {
                idx2++;
            }
        }


        int d;
        d = 4;
        for (idx2 = 0; idx2 < app.map_size_y; idx2++)
        {
            for (idx = 0; idx < app.map_size_x; idx++)
            {
                // Tiles start at byte 4, each a little-endian 2-byte value, so bytes 0x34,0x12
                // give 0x1234. The value 0xFFFF maps through chgWlk[599]; any other value indexes
                // chgWlk directly.
                app.map_data_put[idx][idx2] = (app.any_buff[d + 1] & 0xff) << 8 | (app.any_buff[d] & 0xff);
                if (app.map_data_put[idx][idx2] == 0xffff)
                {
                    app.map_data[idx][idx2] = app.chgWlk[599];
                }
                else
                {
                    app.map_data[idx][idx2] = app.chgWlk[app.map_data_put[idx][idx2]];
                }
                d += 2;
            }
        }
    }


    private int map_file_tbl_idx_get(GameLib app, int map_no, int pla_no)
    {
        int idx, ret;
        int mid;

        // The key puts pla_no in the low two bits: map 5, player 1 gives 21. The table ends at a
        // -1 in column 0. The first matching row's column 1 is returned; if no row matches, map_no
        // itself is returned.
        ret = map_no; mid = map_no << 2 | pla_no;
        for (idx = 0; map_file_chg_tbl[idx][0] != -1; idx++)
        {
            if (mid == map_file_chg_tbl[idx][0])
            {
                ret = map_file_chg_tbl[idx][1];			// 変換値
                break;
            }
        }
        return ret;
    }

}
