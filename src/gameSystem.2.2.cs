/*
 * Buffers per-item analytics counts and sends one-off analytics events for a checkpoint, a level
 * change and option changes; every event is sent only while sys_save[KEY_DIR_SHARP] is nonzero.
 * Item requests are mapped through analytics_item_send_idx_tbl to an event index and summed in a
 * 94-slot pending table, which analytics_item_send flushes and then clears. Option changes are
 * detected in two steps: analytics_option_change_chk_start snapshots the watched sys_save values,
 * and analytics_option_change_chk_exec later compares against that snapshot. All sends go through
 * the analytics_send_idx overloads, which take category, action and label from analytics_send_str
 * and ignore indices outside 0..93. analytics_init must run before the option snapshot because it
 * allocates the snapshot buffers.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;


public partial class gameSystem {
    /// <summary>
    /// Marks every pending slot as unused (-1) and resets the count, so the next request appends
    /// from slot 0. Runs after each flush.
    /// </summary>
    void analytics_item_init() {
        int i;
        
        for( i = 0; i < 94 ; i++ ) {
            analytics_item_req_idx[i] = -1;
            analytics_item_req_val[i] = 0;
        }
        
        analytics_item_cnt = 0;        
    }



    /// <summary>
    /// Returns the row whose column 0 equals num, or -1 when the scan reaches the terminating row
    /// whose column 0 is -1.
    /// </summary>
    int analytics_item_send_idx_tbl_idx_get( int num ) {
        int     i;
        int     ret;

        ret = -1;
        
        for( i = 0; analytics_item_send_idx_tbl[i][0] != -1; i++ ) {
            if( analytics_item_send_idx_tbl[i][0] == num ) {
                ret = i;
                break;
            }
        }
        
        return ret;
    }

    /// <summary>
    /// Column 1 of the table row is a divisor and column 2 an event index (-1 means no event).
    /// Items that share an event index add into one pending slot instead of taking a slot each.
    /// Example: div 10 and cnt 25 add 2, because integer division truncates; cnt 7 adds 0. A
    /// divisor of 0 or 1 leaves cnt unchanged.
    /// </summary>
    void analytics_item_req( int num, int cnt ) {
        int     i, j;
        int     send_idx, div;

        j = analytics_item_send_idx_tbl_idx_get( num );
        if( j != -1 ) {
            send_idx = analytics_item_send_idx_tbl[j][2];
            div = analytics_item_send_idx_tbl[j][1];
            
            if( send_idx != -1 ) {
                // j is reused here to hold the pending slot index, or -1 when none matches.
                j = -1;
                for( i = 0; i < analytics_item_cnt ; i++ ) {
                    if( analytics_item_req_idx[i] == send_idx ) {
                        j = i;
                        break;
                    }
                }
                
                if( j == -1 ) {
                    j = analytics_item_cnt;
                    // When all 94 slots are taken, j stays at 94 and the check below skips the
                    // add, so a new event index is dropped.
                    if( j < 94 ) {
                        analytics_item_req_idx[j] = send_idx;
                        analytics_item_req_val[j] = 0;
                        analytics_item_cnt++;
                    }
                }

                if( j < 94 ) {
                    if( div > 1 ) {
                        cnt = cnt / div;
                    }
                    analytics_item_req_val[j] += cnt;
                }
            }
        }
    }
    
    /// <summary>
    /// Sends each pending pair in insertion order, including pairs whose summed value is 0, then
    /// clears the table.
    /// </summary>
    void analytics_item_send( GameLib app ) {
        int     i;
        int     idx, val;
        
        for( i = 0; i < analytics_item_cnt ; i++ ) {
            idx = analytics_item_req_idx[i];
            val = analytics_item_req_val[i];
            
            analytics_send_idx( app, idx, val );
        }
        
        analytics_item_init();
    }
    
    
    /// <summary>
    /// Only idx 2 sends anything; it sends five events, one from each group. The KEY_DIR_14 value
    /// picks 70, 71 or 72 for 2, 3 or 0, and 73 otherwise. KEY_DIR_29 picks 80 to 83 for 0 to 3,
    /// and 84 otherwise. The remaining three groups each choose one of a pair.
    /// </summary>
    void analytics_check_point( GameLib app, int idx ) {
        int     chk;
        
        chk = idx;
        
        switch( chk ) {
        case 2:
            if( app.sys_save[KEY_DIR_14] == 2 ) {
                analytics_send_idx( app, 70, 1 );
            }
            else
            if( app.sys_save[KEY_DIR_14] == 3 ) {
                analytics_send_idx( app, 71, 1 );
            }
            else
            if( app.sys_save[KEY_DIR_14] == 0 ) {
                analytics_send_idx( app, 72, 1 );
            }
            else {
                analytics_send_idx( app, 73, 1 );
            }
            
            
            if( app.sys_save[KEY_DIR_ANA_ALL2] != 0 ) {
                analytics_send_idx( app, 74, 1 );
            }
            else {
                analytics_send_idx( app, 75, 1 );
            }
            
            if( app.sys_save[KEY_DIR_15] != 0 ) {
                analytics_send_idx( app, 76, 1 );
            }
            else {
                analytics_send_idx( app, 77, 1 );
            }
            
            if( app.sys_save[3] == 0 ) {
                analytics_send_idx( app, 78, 1 );
            }
            else {
                analytics_send_idx( app, 79, 1 );
            }

            if( app.sys_save[KEY_DIR_29] == 0 ) {
                analytics_send_idx( app, 80, 1 );
            }
            else
            if( app.sys_save[KEY_DIR_29] == 1 ) {
                analytics_send_idx( app, 81, 1 );
            }
            else
            if( app.sys_save[KEY_DIR_29] == 2 ) {
                analytics_send_idx( app, 82, 1 );
            }
            else
            if( app.sys_save[KEY_DIR_29] == 3 ) {
                analytics_send_idx( app, 83, 1 );
            }
            else {
                analytics_send_idx( app, 84, 1 );
            }
            break;
        }
    }
    
    /// <summary>
    /// Returns the 1-based position of the top quest's item number in quest_narabi_tbl, or 0 if it
    /// is not there. For example, a match at index 4 returns 5. set_quest_list runs first so that
    /// the lookups below read current data.
    /// </summary>
    int get_story_quest_num( GameLib app ) {
        int     i;
        int     top_quest;
        int     item_no;
        int     ret;

        // 表示用変数の要求
        set_quest_list( app, 0 );

        ret = 0;

        // 最上位のクエスト番号の取得
        top_quest = get_top_quest_no( app );

        // top_quest indexes have_item_list; the value found there is the item number that is
        // searched for.
        item_no = app.have_item_list[top_quest];
        
        for( i = 0; i < quest_narabi_tbl.Length; i++ ) {
            if( quest_narabi_tbl[i] == item_no ) {
                ret = i + 1;
                break;
            }
        }

        return ret;
    }
    



    /// <summary>
    /// mode selects the row (0 or 1) and lv selects the column (0 to 3). For example, mode 1 with
    /// lv 2 sends event 91. An out-of-range mode or lv leaves i at -1, so nothing is sent.
    /// </summary>
    void analytics_gameLV_change( GameLib app, int lv , int num, int mode ) {
        int     i;
        int[][]   send_idx_lv = {
                       new int[4] {85,86,87,88},
                       new int[4] {89,90,91,92},
                   };
       
        i = -1;

        if( mode >= 0 && mode < send_idx_lv.Length ) {
            if( lv >= 0 && lv < send_idx_lv[mode].Length ) {
                i = send_idx_lv[mode][lv];
            }
        }
        
        if( i >= 0 && i < 94 ) {
            analytics_send_idx( app, i, 1 );
        }
    }
    
    
    /// <summary>
    /// Gives each row of opt_chg_chk_tbl a fresh two-entry snapshot buffer, which replaces any
    /// earlier snapshot.
    /// </summary>
    void analytics_option_change_chk_init() {
        int     i;
        
        for( i = 0; i < opt_chg_chk_tbl.Length ; i++ ) {
            analytics_option_mem[i] = new sbyte[2];
        }
    }
    
    /// <summary>
    /// Row layout: columns 0 and 1 are sys_save keys (-1 means unused), column 2 is the change rule
    /// and column 3 is the event index. A row whose column 0 is -1 ends the table. Stores the
    /// current values as the baseline.
    /// </summary>
    void analytics_option_change_chk_start( GameLib app ) {
        int     i, j;
        int     key;
        
        for( i = 0; opt_chg_chk_tbl[i][0] != -1 ; i++ ) {
            for( j = 0; j < 2 ; j++ ) {
                key = opt_chg_chk_tbl[i][j];
                if( key != -1 ) {
                    analytics_option_mem[i][j] = app.sys_save[key];
                }
            }
        }
    }
    
    /// <summary>
    /// A row fires when either key differs from its baseline. Rule 1 counts only a change to a
    /// nonzero value, rule 2 only a change to 0, and any other rule counts every change. For
    /// example, under rule 1 a change from 1 to 0 sends nothing. A row sends at most one event, and
    /// the baseline is not refreshed here.
    /// </summary>
    void analytics_option_change_chk_exec( GameLib app ) {
        int     i, j;
        int     key, ch;
        int     sw;
        int     idx;
        
        for( i = 0; opt_chg_chk_tbl[i][0] != -1 ; i++ ) {
            sw = 0;
            
            ch = opt_chg_chk_tbl[i][2];
            for( j = 0; j < 2 ; j++ ) {
                key = opt_chg_chk_tbl[i][j];
                if( key != -1 ) {
                    if( analytics_option_mem[i][j] != app.sys_save[key] ) {
                        switch( ch ) {
                        case 1:
                        	if( app.sys_save[key] != 0 ) {
                            	sw = 1;
                            }
                            break;
                        case 2:
                        	if( app.sys_save[key] == 0 ) {
                            	sw = 1;
                            }
                            break;
                        default:
                            sw = 1;
                        break;
                        }
                    }
                }
            }
            
            if( sw != 0 ) {
                idx = opt_chg_chk_tbl[i][3];
                analytics_send_idx( app, idx, 1 );
            }
        }
    }

    
    
    
    void analytics_init() {
    	analytics_option_change_chk_init();


    }

    void analytics_on() {
        Binding.analytics_create();
    }
    
    void analytics_off() {
        Binding.analytics_destroy();
    }
    
    /// <summary>
    /// Uses the same flag that analytics_send checks, so the backend's lifetime and the sending
    /// gate stay consistent.
    /// </summary>
    void analytics_setting( GameLib app ) {
        if( app.sys_save[KEY_DIR_SHARP] != 0 ) {
            analytics_on();
        }
        else {
            analytics_off();
        } 
    }

    /// <summary>
    /// Columns 0, 1 and 2 of analytics_send_str supply the category, action and label.
    /// </summary>
    void analytics_send_idx( GameLib app, int idx, long value ) {
        if( idx >= 0 && idx < 94 ) {
            analytics_send( app, analytics_send_str[idx][0],analytics_send_str[idx][1],analytics_send_str[idx][2], value );
        }
    }

    void analytics_send_idx( GameLib app, int idx, string label, long value ) {
        if( idx >= 0 && idx < 94 ) {
            analytics_send( app, analytics_send_str[idx][0],analytics_send_str[idx][1],label, value );
        }
    }
    
    /// <summary>
    /// Column 2 is used as a composite format string, with num filling {0}.
    /// </summary>
    void analytics_send_idx_label_num( GameLib app, int idx, long value, int num ) {
        if( idx >= 0 && idx < 94 ) {
            var     lab = string.Format( analytics_send_str[idx][2], num );
            analytics_send( app, analytics_send_str[idx][0],analytics_send_str[idx][1],lab, value );
        }
    }
    
    /// <summary>
    /// Events sent while the flag is 0 are discarded, not queued.
    /// </summary>
    void analytics_send( GameLib app, string category, string action, string label, long value ) {
        
        if( app.sys_save[KEY_DIR_SHARP] != 0 ) {
            Binding.analytics_send( category, action, label, value );
        }
    }
}
