/*
 * Manages achievement sync and sign-in through GSYS, a queued on-screen achievement banner, the
 * sign-in and achievements buttons, and the setup of the 2D layer cameras. Unlocked trophies are
 * bits in the 8-byte game_center_save, and bits already reported are kept in
 * game_center_save_trans. Both arrays are persisted together as 16 bytes in mem_path+"gc_save". A
 * button press sets game_center_access to 1; game_center_ctrl is then called repeatedly and
 * advances the sync one step per call, returning 1 while busy and 0 when idle. trophy_set_sub sets
 * a bit, writes the file and, on first unlock, queues a banner through notify_req, which
 * notify_ctrl animates frame by frame. game_center_ctrl_init and notify_ctrl_init must run before
 * these paths are used.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;


public partial class gameSystem {

    void game_center_ctrl_init( GameLib app ) {
        //dd gc関連の初期化
        game_center_access      = 0;
        game_center_chk_timer   = 0;

        gc_authenticateLocalPlayer_result = 0;

        code_trophy_num         = 0;

        // A failed or short load returns -1, which clears both arrays so that the copies below
        // start from zeros.
        if( game_center_data_load() <= 0 ) {
            int i;
            for( i = 0; i < 8; i++ ) {
                game_center_save[i] = 0;
                game_center_save_trans[i] = 0;
            }
        }
        
        // 初期化時はセーブデータを元に作業用データを作成
        Buffer.BlockCopy( game_center_save, 0, game_center_save_back, 0, game_center_save.Length );
        Buffer.BlockCopy( game_center_save_trans, 0, game_center_save_back_trans, 0, game_center_save_trans.Length );

        // Googleアカウント再要求チェックフラグ
        gc_signin_chk_flg = 0;
    }
            
    /// <summary>
    /// State machine on game_center_access. 1 goes to 2. 2 goes to 3, or to 6 if the service is
    /// unavailable. 3 goes to 4 on success, otherwise to 6. 4 copies the working arrays. 11 and 12
    /// walk every trophy bit. 8 and 10 lead to 9, which opens the selected board. The success path
    /// ends 5 then 0; the failure path runs 6, 7, 5, 0.
    /// </summary>
    int game_center_ctrl( GameLib app ) {
        string  up, uv;
        int     loop;
        
        do {
            loop = 0;
            if( game_center_access != 0 ) {
                // Refreshed on every call while a session is active.
                app.not_flip_cnt = 2;
                
                switch( game_center_access ) {
                case 1:
                    game_center_access = 2;

                    return 1;

                case 2:
                    game_center_chk_timer = 0;
                    game_center_access = 3;

                    if( !gc_isGameCenterAvailable() ) {
                        game_center_access = 6;
                    } else {
                        gc_authenticateLocalPlayer_result = 1; //OK
                    }
                return 1;

                case 3:
                    game_center_chk_timer += 1;
                    // Gives at most one extra waiting call before the result is judged.
                    if( game_center_chk_timer < 2 &&
                        gc_authenticateLocalPlayer_result == -1 ) {//NG
                        return 1;
                    }
                    
                    if( gc_authenticateLocalPlayer_result != -1 &&
                        gc_authenticateLocalPlayer_result != 0 ) {//OK
                        game_center_access = 4;
                    } else {
                        game_center_access = 6;
                    }

                    return 1;

                case 4:
                    //dd 作業用データの初期化   
                    Buffer.BlockCopy( game_center_save, 0, game_center_save_back, 0, game_center_save.Length );
                    Buffer.BlockCopy( game_center_save_trans, 0, game_center_save_back_trans, 0, game_center_save_trans.Length );

                    loop_trophy     = 0;
                    idx_trophy      = 0;
                    game_center_access = 11;

                    return 1;

                case 11:
                    
                    // loop_trophy is passed as the trophy id and idx_trophy as the bit number.
                    // Mode 2 returns an id only when that bit is set in the working save. It also
                    // sets the same bit in the working transfer copy.
                    up = trophy_id_chk_trans( game_center_save_back, game_center_save_back_trans, loop_trophy, idx_trophy, 2 );
                    if( up != null ) {
                        uv = up;
                        if( uv != null ) {
                            gc_reportAchievement( 100, uv );
                        } else {
                            game_center_access = 6;
                        }
                    } else {
                        // An index with no unlocked trophy counts as success, so the walk moves
                        // on.
                        gc_authenticateLocalPlayer_result = 1; //OK
                    }

                    game_center_access = 12;
                goto case 12;

                case 12:
                    // gc_reportAchievement has just set the result to 1 (sent) or 0 (unavailable);
                    // 0 takes the failure branch below.
                    if( gc_authenticateLocalPlayer_result == -1 ) {//NG
                        return 1;
                    }
                    else
                    if( gc_authenticateLocalPlayer_result == 1 ) {//OK
                        // loop = 1 makes the do-while re-enter the switch within the same call, so
                        // the whole sweep of bits 0..KEY_DIR_6-1 finishes in one call unless a
                        // report fails.
                        loop = 1;
                        
                        game_center_access = 11;
                        idx_trophy++;
                        
                        // After the last bit, the working copies replace the saved arrays and are
                        // written to file. A sweep that fails part way leaves the saved arrays
                        // untouched. loop is still 1 here, so case 8 also runs in this same call.
                        if( idx_trophy >= KEY_DIR_6 ) {
                            Buffer.BlockCopy( game_center_save_back, 0, game_center_save, 0, game_center_save.Length );
        					Buffer.BlockCopy( game_center_save_back_trans, 0, game_center_save_trans, 0, game_center_save_trans.Length );
                            
                            game_center_data_save();
                                    
                            game_center_access = 8;
                                    
                            gc_authenticateLocalPlayer_result = 1; //OK
                        }
                    }
                    else {
                        game_center_access = 6;
                    }
                break;

                case 8:
                    if( gc_authenticateLocalPlayer_result == -1 ) {//NG
                        return 1;
                    }
                    
                    game_center_access = 10;
                return 1;
                
                case 10:
                    game_center_access = 9;
                goto case 9;

                // Mode 1 shows the leaderboard and mode 2 the trophy board; gc_achivement_ctrl
                // sets mode 2.
                case 9:
                    if( gc_authenticateLocalPlayer_result == 1 ) {//OK
                        if( game_center_access_mode == 1 ) {
                            gc_showLeaderboard();
                        } else if( game_center_access_mode == 2 ) {
                            gc_showTrophyboard();
                        }
                        game_center_access = 5;
                    } else {
                        game_center_access = 6;
                    }
                    
                return 1;

                // Each failure step returns 1, so callers see three more busy calls before the
                // state returns to idle.
                case 6:
                    game_center_access = 7;

                    return 1;

                case 7:
                    game_center_access = 5;

                    return 1;

                case 5:
                    game_center_access = 0;
                    
                    return 1;
                }
            }
        } while( loop == 1 );
        
        // Reached only when game_center_access was 0 on entry.
        return 0;
    }
    
    
    /// <summary>
    /// Every sign-in, report and button decision in this file depends on this check.
    /// </summary>
    bool gc_isGameCenterAvailable() {
        return GSYS.gpg_stat_chk();
    }

    /// <summary>
    /// gc_signin_chk_flg is cleared only in game_center_ctrl_init, so at most one automatic sign-in
    /// attempt is made per init.
    /// </summary>
    void gc_resign_in_chk(GameLib app) {
        // サインインを思い出させる為のチェック
        if( gc_signin_chk_flg == 0 ) {
            gc_signin_chk_flg = 1;
            if( !gc_isGameCenterAvailable() )  {
                gc_SignIn();
            }
        }      
    }

    void gc_SignIn() {
        GSYS.gpg_sign_in();
    }
    
    void gc_SignOut() {
        GSYS.gpg_sign_out();
    }

    void gc_reportScore(long score, string category) {
    }
    
    /// <summary>
    /// Sets gc_authenticateLocalPlayer_result to 0 when unavailable and to 1 after sending;
    /// game_center_ctrl reads it right after this call.
    /// </summary>
    void gc_reportAchievement( float percent, string identifier ) {
        if( !gc_isGameCenterAvailable() ) {
            gc_authenticateLocalPlayer_result = 0;
            
            return;
        }
        
        GSYS.gpg_achievement_set( identifier, percent );
        
        gc_authenticateLocalPlayer_result = 1;
    }

    void gc_resetAchievement() {
    }
    
    void gc_notifyAchievement( string title, string message ) {
        notify_req( title, message );
    }

    
    void gc_showLeaderboard() {
    }
    
    void gc_showTrophyboard() {
        GSYS.gpg_achievement_show();
    }
    
    
    
    //dd game center トロフィー

    int bit_data_get( sbyte[] bdat, int num, int len ) {
        // Reads bit num, counting from bit 0 of byte 0; for example, num 10 tests byte 1 with mask
        // 4. A num at or beyond len returns 0.
        int     byte_offset;
        int     bit_w;
        int     sw;
        int     ret;

        ret = 0;
            if( num < len ) {
                byte_offset = num / 8;
                bit_w = 1 << (num & 7);
                sw = bdat[byte_offset] & bit_w;
                if( sw != 0 ) {
                    ret = 1;
                }
            }

        return ret;
    }
    /// <summary>
    /// Promotion of the sbyte sign-extends it. Masking with 0xff drops those extra bits before
    /// narrowing, so setting bit 7 stores -128 instead of overflowing. A num at or beyond len is
    /// ignored.
    /// </summary>
    void bit_data_set( sbyte[] bdat, int num, int len, int setDat ) {
        int     byte_offset;
        int     bit_w;

            if( num < len ) {
                byte_offset = num / 8;
                bit_w = 1 << (num & 7);
                if( setDat != 0 ) {
                    bdat[byte_offset] = (sbyte)( ( bdat[byte_offset] | bit_w ) & 0xff );
                }
                else {
                    bdat[byte_offset] = (sbyte)( ( bdat[byte_offset] & ~bit_w ) & 0xff );
                }
            }
        
    }
    /// <summary>
    /// Counts set bits (chk nonzero) or clear bits (chk 0) among bits 0..len-1. For example, byte
    /// 0x05 with len 8 gives 2 or 6. bdat must hold at least (len+7)/8 bytes.
    /// </summary>
    int bit_data_cnt_get( sbyte[] bdat, int chk, int len ) {
        int     i;
        int     byte_offset;
        int     bit_w;
        int     sw;
        int     cnt;

        cnt = 0;

        for( i = 0; i < len ; i++ ) {
            byte_offset = i >> 3;
            bit_w = 1 << (i & 7);
            if( chk != 0 ) {
                sw = bdat[byte_offset] & bit_w;
                if( sw != 0 ) {
                    cnt++;
                }
            }
            else {
                sw = bdat[byte_offset] & bit_w;
                if( sw == 0 ) {
                    cnt++;
                }
            }
        }

        return cnt;
    }


    
    void scr_trophy_set( GameLib app, int mode, int num  ) {
        int     chk = 1;
        
        if( chk != 0 ) {
            trophy_set( app, mode, num );
        }
    }




    /// <summary>
    /// Always sets the bit; the reset path is reached only through trophy_set_sub's reset argument.
    /// </summary>
    void trophy_set( GameLib app, int mode, int num ) {
        int     tmp;
        
        // 最初にセーブ内容をチェック
        
        tmp = trophy_set_sub( app, mode, num, 0 );
    }

    /// <summary>
    /// Only mode 0 passes the range check; anything else returns 0. The trophy must have a row in
    /// trophy_tbl. With reset, the bit is cleared and the file saved only if it was set. Otherwise
    /// the bit is set and the file saved on every call. Returns 1 when the file was written.
    /// </summary>
    int trophy_set_sub( GameLib app, int mode, int num, int reset ) {
        int     m, n;
        int     x;
        int     sw;
        
        m = n = -1;
        sw = 0;
        
        if( mode >= 0 && mode < 1 ) {
            m = mode;
            n = num;
        }

        if( m != -1 ) {
            if( trophy_id_chk_trans( game_center_save, null, m, n, 3 ) != null ) { //この条件が満たされていればtrue
                x = bit_data_get( game_center_save, n, KEY_DIR_6 );
                if( reset != 0 ) {
                    if( x != 0 ) {
                        sw = 1;
                        x = 0;
                    }
                }
                else {
                    sw = 1;
                    
                    //dd 実績取得通知
                    if( trophy_id_chk_trans( game_center_save, null, m, n, 0 ) != null ) {
                    	// x still holds the previous bit, so the sound and banner happen only on
                    	// the first unlock.
                    	if( x == 0 ) {
                        	snd_req_sub( app, KEY_DIR_8, 1 );

                        	// One-element arrays act as out parameters for
                        	// notify_achievement_msg_get.
                        	string[]    ns_msg = new string[1];
                        	string[]    ns_msg2 = new string[1];
                        	notify_achievement_msg_get( m, n, ns_msg, ns_msg2 );
                        	gc_notifyAchievement( ns_msg[0], ns_msg2[0] );
                        }
                    }
                    
                    x = 1;
                }
                
                bit_data_set( game_center_save, n, KEY_DIR_6, x );
                
                if( sw != 0 )
                    game_center_data_save();
            }
        }
        
        return sw;
    }
    
    
    
    int trophy_tbl_idx_get( int id, int num ) {
        int     i;
        int     ret;

        ret = -1;
        
        for( i = 0 ; trophy_tbl[i][0] != -1 ; i++ ) {
            if( trophy_tbl[i][0] == id && trophy_tbl[i][1] == num ) {
                ret = i;
                break;
            }
        }
        
        return ret;
    }
    
    
    /// <summary>
    /// Uses the same row index as trophy_tbl to read the Japanese or English message tables. An id
    /// and number with no row give ns_msg_null for both strings.
    /// </summary>
    void notify_achievement_msg_get( int id, int num, string[] title, string[] message ) {
        int     w;

        w = trophy_tbl_idx_get( id, num );
        
        if( w < 0 ) {
            title[0] = ns_msg_null;
            message[0] = ns_msg_null;
        }
        else {
            if( japan ) {
                title[0] = notify_achievement_tbl[w][0];
                message[0] = notify_achievement_tbl[w][1];
            }
            else {
                title[0] = e_notify_achievement_tbl[w][0];
                message[0] = e_notify_achievement_tbl[w][1];
            }
        }
    }

    /// <summary>
    /// all_trophy_cnt counts the rows visited, so it holds the full row count only when the walk
    /// reaches the terminator; mode 1 never matches and always does. Modes 0 and 3 return the id of
    /// the matching row whatever the bit. Other modes return it only when bit num is set in buff.
    /// On a return, bit num is also set in buff_trans when given.
    /// </summary>
    string trophy_id_chk_trans( sbyte[] buff, sbyte[] buff_trans, int id, int num, int mode ) {
        int     i, j, k;
        GameLib app = gameLibWork;

        i = 0;
        all_trophy_cnt = 0;

        // num is both the trophy number matched in column 1 and the bit index read here.
        j = bit_data_get( buff, num, KEY_DIR_6 );
        
        for( ; trophy_tbl[i][0] != -1 ; i++ ) {
            all_trophy_cnt++;
            
            if( mode != 1 ) {
                if( trophy_tbl[i][0] == id && trophy_tbl[i][1] == num ) {
                    if( mode == 3 || mode == 0 || j != 0 ) {
                        
                        if( buff_trans != null ) {
                            k = bit_data_get( buff_trans, num, KEY_DIR_6 );
                            bit_data_set( buff_trans, num, KEY_DIR_6, 1 );
                        }

                        return achievement_id_tbl[i];
                    }
                }
            }
        }

        return null;
    }



    
    /// <summary>
    /// notify_tit and notify_mes form a 10-entry ring: notify_req writes at notify_req_idx and
    /// notify_ctrl reads at notify_draw_idx.
    /// </summary>
    void notify_ctrl_init() {
        int     i;

        for( i = 0; i < 10 ; i++ ) {
            notify_tit[i] = null;
            notify_mes[i] = null;
        }
        
        notify_draw_idx = 0;
        notify_req_idx = 0;
        notify_req_cnt = 0;
        
        notify_pha = 0;
    }
    
    /// <summary>
    /// notify_req_cnt counts entries not yet fully shown, and both indices wrap from 9 back to 0.
    /// </summary>
    void notify_req( string tit , string mes ) {
        notify_tit[notify_req_idx] = tit;
        notify_mes[notify_req_idx] = mes;
        
        notify_req_cnt++;
        notify_req_idx++;
        
        if( notify_req_idx >= 10 ) {
            notify_req_idx = 0;
        }
    }
    
    /// <summary>
    /// Phases: 0 idle, 1 load the next entry and lay out, 2 slide down by notify_spd until
    /// notify_dy, 3 hold for notify_wait calls, 4 slide back up above the screen. Drawing happens
    /// on every call while the phase is nonzero.
    /// </summary>
    void notify_ctrl() {
        int     w;
        GameLib app = gameLibWork;
        int     anim;

        switch( notify_pha ) {
        case 0:
            // With an entry queued, the slide-in starts in the same call.
            if( notify_req_cnt == 0 ) break;
            goto case 1;
        case 1:
            // The icon texture is loaded on demand; -1 marks it as not loaded.
            if( shared_data.sys_tex_font[KEY_DIR_SC_DN] == -1 ) {
                image_set_tbl(KEY_DIR_SC_DN);
            }
            
            notify_draw_tit = notify_tit[notify_draw_idx];
            notify_draw_mes = notify_mes[notify_draw_idx];
            
            notify_draw_idx++;
            
            if( notify_draw_idx >= 10 ) {
                notify_draw_idx = 0;
            }

            // The banner width is the wider of the title and message text plus KEY_DIR_18. It is
            // centred with the 80-pixel icon on a 960-wide screen; for example, notify_w 400 gives
            // n_icon_x 240 and notify_x 320.
            setFont( 0, KEY_DIR_14 );
            w = get_str_width(notify_draw_tit);
            setFont( 0, KEY_DIR_10 );
            anim = get_str_width(notify_draw_mes);
            
            setFont( 0, KEY_DIR_18 );
            
            if( anim < w ) {
                anim = w;
            }
            
            notify_w = anim + KEY_DIR_18;
            notify_th = KEY_DIR_MENU;
            notify_mh = KEY_DIR_20;
            notify_h = notify_th + notify_mh;
            n_icon_w = 80;
            n_icon_x = (960-(n_icon_w+notify_w))/2;

            
            notify_x = n_icon_x+n_icon_w;
            notify_y = 0-notify_h;
            notify_dy = KEY_DIR_6;
            notify_spd = KEY_DIR_6;
            notify_wait = KEY_DIR_ANA_ALL;

            notify_pha = 2;
            
            goto case 2;

        case 2:
            notify_y += notify_spd;
            
            if( notify_y >= notify_dy ) {
                notify_y = notify_dy;
                notify_pha = 3;
            }
        break;

        case 3:
            --notify_wait;
            
            if( notify_wait <= 0 ) {
                notify_wait = 0;
                // The count drops only after the hold, so the entry being shown still counts as
                // pending during its display.
                notify_req_cnt--;
                
                if( notify_req_cnt > 0 ) {
                    // Phase 1 resets notify_y above the screen, so the next entry slides in again.
                    notify_pha = 1;
                    
                    break;
                }
                
                notify_pha = 4;
            }
        break;

        case 4:
            notify_y -= notify_spd;
            
            if( notify_y <= 0-notify_h ) {
                notify_y = 0-notify_h;
                notify_pha = 0;
                
                // The icon texture is freed only when nothing is pending at the end of the
                // slide-out.
                if( notify_req_cnt == 0 ) {
                    if( shared_data.sys_tex_font[KEY_DIR_SC_DN] != -1 ) {
                        deleteTexture2( shared_data.sys_tex_font[KEY_DIR_SC_DN] );
                        shared_data.sys_tex_font[KEY_DIR_SC_DN] = -1;
                    }
                }
            }

            break;
        }

        if( notify_pha != 0 ) {
            __setColor( app, 0xc0c0c0 );
            _fillRect( notify_x, notify_y, notify_w, notify_th);
            __setColor( app, 0xf0f0f0 ); // ちょっと薄い
            _fillRect( notify_x, notify_y+notify_th, notify_w, notify_mh);

            __setColor( app, 0xb1cc3a ); // アイコン用
            _fillRect( n_icon_x, notify_y, n_icon_w, notify_h);
            
            __setColor( app, 0x606060 );
            // 枠線
            _drawRect( n_icon_x, notify_y, n_icon_w+notify_w, notify_h);

            __setColor( app, 0 );

            setFont( 0, KEY_DIR_14 );
            drawStringCenter( notify_draw_tit, notify_x+notify_w/2, notify_y+((notify_th-KEY_DIR_18)/2) );
            setFont( 0, KEY_DIR_10 );
            drawStringCenter( notify_draw_mes, notify_x+notify_w/2, notify_y+notify_th+(notify_mh-KEY_DIR_10)/2);

            setFont( 0, KEY_DIR_18 );

            // アイコン
            SprReq( shared_data.sys_tex_font[KEY_DIR_SC_DN], n_icon_x+(n_icon_w-USER_KEY_BUTTON_MAX)/2, notify_y+(notify_h-USER_KEY_BUTTON_MAX)/2, -1, -1, -1, -1, 0, 0, 100, 100, 0, -1, 0 );
        }
    }




    /// <summary>
    /// Writes 8 bytes from each array as one 16-byte record, trying up to five times. Returns 16,
    /// or -1 when every attempt failed. OpenOrCreate does not truncate, and only the first 16 bytes
    /// are read back.
    /// </summary>
    int game_center_data_save() {
        System.IO.FileStream ts = null;
        string          datName;
        int             rnum;
        int             i, ret;
        byte[]          save_buf_mti = new byte[16];
        
        datName = "gc_save";
        
        ret = 16;
        
        // 現在のデータのコピー
        Buffer.BlockCopy( game_center_save, 0, save_buf_mti, 0, 8 );
        Buffer.BlockCopy( game_center_save_trans, 0, save_buf_mti, 8, 8 );
        
        for( i = 0; i < 5; i++ ) {
            rnum = 0;
            
            try {                    
                ts = new System.IO.FileStream( mem_path+datName, System.IO.FileMode.OpenOrCreate, System.IO.FileAccess.Write );
                ts.Write( save_buf_mti, 0, ret );
            } catch( Exception ) {
                // Failure in the open, the write or the close marks the attempt as failed.
                rnum  = 1;
            }
            finally {
                try {
                    if (ts != null) {
                        ts.Close();
                        ts.Dispose();
                    }
                } catch( Exception ) {
                    rnum = 1;
                }
            }
            
            if( rnum == 0 ) break;
        }
        
        // 保存失敗したら終了
        if( i >= 5 ) {
            return -1;
        }
        
        return ret;
    }
    

    /// <summary>
    /// Returns the byte count used, 16, or -1 after five failed opens, including when no file
    /// exists yet, or when the file is shorter than 16 bytes.
    /// </summary>
    int game_center_data_load() {
        // The whole file is read, but only its first 16 bytes are used: bytes 0-7 fill
        // game_center_save and bytes 8-15 fill game_center_save_trans.
        System.IO.FileStream    ts = null;
        byte[]                  data = null;
        string                  datName;
        int                     rnum, count;
        int                     seek_num_mti;
        int                     length_mti;
        int                     i, j;        

        seek_num_mti = 16;
        datName = "gc_save";

        for( j = 0; j < 5; j++ ) {
            rnum = 0;
            
            try {
                ts = new System.IO.FileStream( mem_path+datName, System.IO.FileMode.Open, System.IO.FileAccess.Read );

                length_mti = (int)ts.Length;
                if( data != null ) data = null;
                data = new byte[length_mti];

                count = 0;

                while (length_mti > 0) {
                    i = ts.Read(data, count, length_mti);
                    count += i;
                    length_mti -= i;
                }
            } catch( Exception ) {
                rnum = 1;
            }
            finally {
                if (ts != null) {
                    ts.Close();
                    ts.Dispose();
                }
            }

            if( rnum == 0 ) break;
        }

        // 読み込み失敗
        if( j >= 5 ) {
            return -1;
        }
        
        if( seek_num_mti > data.Length ) {
            return -1;
        }
        
        Buffer.BlockCopy( data, 0, game_center_save, 0, 8 );
        Buffer.BlockCopy( data, 8, game_center_save_trans, 0, 8 );

        return seek_num_mti;
    }
    
    
    
    //---------------------------------------
    void gms_sign_in_btn_ctrl_init() {
        // Clears the debounce counter and the visibility request.
        gms_sign_in_btn_ctrl_wait = 0;
        
        gms_sign_in_btn_ctrl_draw = 0;
        gms_sign_in_btn_ctrl_mode = 0;
    }
    
    /// <summary>
    /// Mode 0 hides the button; any other mode shows it and stores mode - 1.
    /// </summary>
    void gms_sign_in_btn_ctrl_draw_req( int mode ) {
        
        if( mode == 0 ) {
            gms_sign_in_btn_ctrl_draw = 0;
            gms_sign_in_btn_ctrl_mode = 0;
        }
        else {
            gms_sign_in_btn_ctrl_draw = 1;
            gms_sign_in_btn_ctrl_mode = mode - 1;
        }
    }

    /// <summary>
    /// mode is a bit set: 1 registers the touch area and handles the press, and 2 draws. The 246 x
    /// 84 button sits near the top-right corner of the 960-wide screen, and its input bit is 1
    /// &lt;&lt; KEY_DIR_30 in joyTrg.
    /// </summary>
    void gms_sign_in_btn_ctrl( GameLib app, int mode ) {
        int     num;
        int     x, y;
        int     w, h;
        int     ofs_x, ofs_y; // ボタンからの描画オフセット
        long    key;
        
        num = KEY_DIR_30;

        w = 246;
        h = 84;
        x = 960-w-KEY_DIR_9;
        y = 5;
        
        key = 1L << num;

        // ボタンタッチ領域
        if( ( mode & 1 ) != 0 ) {
            sys_key_req( num, x, y, w, h , 1, 1 );
        }
        
        if( ( mode & 2 ) != 0 ) {
            // When not signed in, a prompt icon is drawn; when signed in, a framed "Sign Out"
            // button is drawn, with Japanese text when japan is set.
            if( !gc_isGameCenterAvailable() ) {
                // ログイン誘導アイコン
                ofs_x = 8;
                ofs_y = 10;
        
                SprReq( shared_data.sys_tex_font[11], x+ofs_x, y+ofs_y, -1, -1, -1, -1, 0, 0, 100, 100, 0, -1, 0 );
            }
            else {
                // ボタン
                ofs_x = 8;
                ofs_y = 8;
                window_draw3( app, x+ofs_x, y+ofs_y, w-ofs_x*2, h-ofs_y*2, KEY_DIR_18 );

                // ボタンラベル表示
                __setColor( app, 0xffffff );
                setHutiColor( app, 0 );
            
                string  up;
                
                if( japan ) {
                    up = "ログアウト";
                } else {
                    up = "Sign Out";
                }
                        
                drawString_sub( app, up, x+(w/2), y+(h-font_size)/2, 5 );
            }
        }
        
        if( ( mode & 1 ) != 0 ) {
            // GameCenterログインボタン対応
            if( gms_sign_in_btn_ctrl_wait == 0 ) {
                // A press toggles the sign-in state and records it in sys_save[KEY_DIR_ANA_ALL],
                // which is then saved. Setting gms_sign_in_btn_ctrl_wait to 4 ignores presses for
                // the next four input calls, and also blocks the achievements button.
                if( ( app.joyTrg & key ) != 0 ) {
                    snd_req_sub( app, KEY_DIR_8, 1 );

                    // ログイン状態チェック
                    if( !gc_isGameCenterAvailable() ) {
                        gc_SignIn();
                        app.sys_save[KEY_DIR_ANA_ALL] = 1;
                    } else {
                        gc_SignOut();
                        app.sys_save[KEY_DIR_ANA_ALL] = 0;
                    }
                    
                    gms_sign_in_btn_ctrl_wait = 4;

                    data_idx_save( app, app.sys_save, 0, 0, SYS_KEY_BUTTON_ON );
                }
            }
            else {
                gms_sign_in_btn_ctrl_wait--;
            }
        }
    }
    
    /// <summary>
    /// The 110 x 84 achievements button is centred at y 545 and exists only while signed in. A
    /// press sets game_center_access_mode to 2 and game_center_access to 1, so game_center_ctrl
    /// first syncs every unlocked trophy and then opens the trophy board.
    /// </summary>
    void gc_achivement_ctrl( GameLib app, int mode ) {
        int     num;
        int     x, y;
        int     w, h;

        num = KEY_DIR_29;

        w = 110;
        h = 84;
        x = (960-w)/2;
        y = 545;

        long    key;
        key = 1L << num;

        if( ( mode & 1 ) != 0 ) {
            if( gc_isGameCenterAvailable() ) {
                if( gms_sign_in_btn_ctrl_wait == 0 ) {
                    // ボタンタッチ領域
                    sys_key_req( num, x, y, w, h, 1, 1 );
                    if( ( app.joyTrg & key ) != 0 ) {
                        snd_req_sub( app, KEY_DIR_8, 1 );
                            
                        game_center_access_mode = 2;
                        game_center_access = 1;
                    }
                }
            }
        }
        
        if( ( mode & 2 ) != 0 ) {
            if( gc_isGameCenterAvailable() ) {
                SprReq( shared_data.sys_tex_font[KEY_DIR_SC_UP], x+(w-90)/2, y+(h-USER_KEY_BUTTON_MAX)/2, -1, -1, -1, -1, 0, 0, 100, 100, 0, -1, 0 );
            }
        }
        
    }
    
    void gpg_key_init( GameLib app ) {
        gms_sign_in_btn_ctrl_init();
    }

    /// <summary>
    /// Input and drawing run as separate passes, selected by mode bit 1 here and bit 2 in
    /// gpg_key_draw.
    /// </summary>
    void gpg_key_ctrl( GameLib app ) {
        gms_sign_in_btn_ctrl( app, 1 );
        gc_achivement_ctrl( app, 1 );
    }

    void gpg_key_draw( GameLib app ) {
        gms_sign_in_btn_ctrl( app, 2 );
        gc_achivement_ctrl( app, 2 );
    }
    
    /// <summary>
    /// Slot 0 is kept null by g2d_init, so only layer cameras 1..6 are toggled.
    /// </summary>
    public void g2d_camera_enable() {
        int     i;

        for( i = 1; i < 7 ; i++ ) {
            if( gcam_tbl[i] != null ) {
                gcam_tbl[i].camera.enabled = true;
            }
        }
    }
    
    public void g2d_camera_disable() {
        int     i;

        for( i = 1; i < 7 ; i++ ) {
            if( gcam_tbl[i] != null ) {
                gcam_tbl[i].camera.enabled = false;
            }
        }
    }
    
    

    /// <summary>
    /// A culling mask of 0 makes the main camera draw nothing; six layer cameras, each with its own
    /// mesh object and zoom of 1, take over. Buffers are allocated for 5000 quads of 4 vertices,
    /// UVs and colours, plus a 10-level clip stack. The initial clip is the full screen offset by
    /// -screen_ofx and -screen_ofy.
    /// </summary>
    private void g2d_init( int w, int h ) {
        //dd Mainカメラは表示オフ
        camera.cullingMask = 0;
        
        gcam_tbl[0] = null;
        
        for( int i = 1 ; i < 7 ; i++ ) {
            gcam_tbl[i] = new GameObject();
            gcam_tbl[i].name = "camera " + i;
            gcam_tbl[i].AddComponent<Camera>();
            
            if( i == 1 ) {
                gcam_tbl[i].camera.clearFlags = CameraClearFlags.SolidColor;
                gcam_tbl[i].camera.backgroundColor = new Color( 0, 0, 0 );

            } else {
                gcam_tbl[i].camera.clearFlags = CameraClearFlags.Depth;
            }
            
            gcam_tbl[i].camera.clearFlags = CameraClearFlags.Depth;
            
            gobj2d_tbl[i] = new GameObject();
            gobj2d_tbl[i].name = "mesh " + i;
            gobj2d_tbl[i].AddComponent<MeshFilter>();
            gobj2d_tbl[i].AddComponent<MeshRenderer>();
            MeshRenderer rend = gobj2d_tbl[i].GetComponent<MeshRenderer>();

            rend.castShadows = false;
            rend.receiveShadows = false;

            MeshFilter filter = gobj2d_tbl[i].GetComponent<MeshFilter>();
            filter.mesh = new Mesh();
	        
	        layer_zoom[i] = 1f;
        }

        mtl_dict = new Dictionary <long, int>();
        mtl_idx = 0;
        
        for( int i = 0; i < 5000; i++ ) {
            req_vert[i] = new Vector3[4];
            req_uv[i]   = new Vector2[4];
            req_col[i]  = new Color[4];
        }

        pofs = 0;
        draw_pofs = pofs;

        tex_font_init();

        for( int i = 0; i < 10; i++ ) {
            save_clip[i] = new int[4];
        }
        
        disp_width = w;
        disp_height = h;
        
        setClip( -screen_ofx,-screen_ofy,screen_width,screen_height);
        
        save_clip_idx = 0;

        clip_enable_flg = true;
    }
        
    //-------------------------------------
}
