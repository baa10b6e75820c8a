/*
 * Turns analog-stick, gamepad-button and key-area input into the per-frame joystick bit words of
 * gameLibWork, and moves a grid cursor over the registered key areas. icade_key_ctrl first
 * rebuilds the grid from sys_button_key positions. It then runs dim_key_move_ctrl, which reads the
 * stick and buttons, builds edge triggers, merges mapped icade button bits from
 * icade_joy_data_get, steps the cursor with key repeat and presses keys through sys_key_chk.
 * Requests from sys_key_req_num_tag and the icase_joy_act_req family last one pass, because
 * dim_key_move_ctrl clears them at its end. Button action tables come from the mapping in save
 * slots 102 to 108.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Hashtable = System.Collections.Hashtable;


public partial class gameSystem {

    /// <summary>
    /// Each call is one input frame, and its countdowns step by one per call. Local i keeps
    /// dim_key_flg as it was at entry, because the field is zeroed near the end. b_btn_flg records
    /// gamepad button 4 for the select repeat at the bottom.
    /// </summary>
    void dim_key_move_ctrl(){
        int	i, j, key_code_btn;
        long	pad;
        long	old_pad = 0;
        long	new_pad = 0;
        int		a_btn_flg = 0;
        long	move_trg;
        int		b_btn_flg = 0;

        // menu_ok_wait and sys_key_clr_time are frame countdowns. menu_ok_wait blocks menu and
        // back events further down while it is positive, and is set to 2 when one of those events
        // fires.
        if( menu_ok_wait > 0 ){
            menu_ok_wait--;
        }
        if( sys_key_clr_time > 0 ){
            sys_key_clr_time--;
        }

        l_code_escape_on = false;
        bool l_code_menu_on = false;

        code_escape_on = false;
        code_menu_on = false;

        GameLib	p = gameLibWork;

        real_ana_key_old = real_ana_key;
        real_ana_key = 0;
        i = dim_key_flg;
        // These are per-frame results, reset before anything can set them. icade_joy_mem collects
        // the bits produced during this frame for the counter logic at the end.
        trb_button_ret = 0;
        map_trb_button_ret = 0;
        icade_opt_chg_btn = -1;
        icade_page_over = 0;

        icade_joy_mem = 0;
        int ana_btn_flg = 0;

        // While kakin_save_flg is nonzero the stick is not read, so only gamepad buttons 0 to 3
        // can set real_ana_key.
        if( p.kakin_save_flg != 0 ){
            a_btn_flg = 1;
        }


        int tmp_x = 0;
        float ana_key_x;
        float ana_key_y;
        int sx;
        int sy;
        int x;
        int x_move;

        sy = x = sx = x_move = tmp_x;

        ana_key_x = 0;
        ana_key_y = 0;

        if( a_btn_flg == 0 && ana_key_x == 0 && ana_key_y == 0 ){
            // The stick axes are scaled to thousandths, so a full deflection of 1.0 becomes 1000.
            // While not_game_pad_time is positive the stick reads as centered.
            ana_key_x = get_ana_key_x() * 1000;
            ana_key_y = get_ana_key_y() * 1000;

            if( not_game_pad_time > 0 ){
                ana_key_x = 0;
                ana_key_y = 0;
            }

            // sy and x hold the horizontal reading, and sx and x_move hold the vertical one. x and
            // x_move are then made absolute for the dead-zone test.
            sy = x = (int)ana_key_x;
            sx = x_move = (int)ana_key_y;

            if( x < 0 ){
                x *= -1;
            }
            if( x_move < 0 ){
                x_move *= -1;
            }
            // This is the dead zone: unless one axis reaches 100, a tenth of full deflection, the
            // stick counts as centered. Example: x = 80 and y = -95 give absolutes 80 and 95, both
            // below 100, so no direction is produced.
            if( x < 100 && x_move < 100 ){
                ana_key_x = ana_key_y = 0;
            }
        }

        if( ana_key_x != 0 || ana_key_y != 0 ){
            if( x >= 100 || x_move >= 100 ){
                ana_btn_flg = 1;

                // Both axes are mapped from -1000..1000 to 0..200, so the angle is measured around
                // the point (100, 100). The result lies on a 4096-step circle and is reversed and
                // offset by SYS_KEY_BUTTON_OFF before use.
                j = search_deg4096( 100, 100, ( sy + 1000 ) / 10, ( sx + 1000 ) / 10 );
                j = 4096 - j;

                j += SYS_KEY_BUTTON_OFF;

                // j2 is the width of a single-direction sector (607) and jj the width of a
                // diagonal sector (417). Four of each make 4*607 + 4*417 = 4096, one full turn.
                int jj = 417;
                int j2 = 367 + 240;

                // These loops wrap j back into 0..4095 after the reversal and offset.
                for(; j < 0; j += 4096 ) {}
                for(; j >= 4096; j -= 4096 ) {}

                // The eight sectors come in turn: bit 6, bits 6+3, bit 3, bits 7+3, bit 7, bits
                // 7+0, bit 0, then bits 6+0 up to 4096. Bits 6 and 7 are never set together, and
                // neither are 3 and 0. Example: j = 1000 is below 607 + 417 = 1024, so bits 6 and
                // 3 are set; j = 2100 lies between 2048 and 2655, so bit 7 alone is set.
                if( j < j2 ){
                    real_ana_key |= ( 1 << 6 );
                }
                else if( j < j2 + jj ){
                    real_ana_key |= ( ( 1 << 6 ) | ( 1 << 3 ) );
                }
                else if( j < j2 + jj + j2 ){
                    real_ana_key |= ( 1 << 3 );
                }
                else if( j < j2 + jj + j2 + jj ){
                    real_ana_key |= ( ( 1 << 7 ) | ( 1 << 3 ) );
                }
                else if( j < j2 + jj + j2 + jj + j2 ){
                    real_ana_key |= ( 1 << 7 );
                }
                else if( j < j2 + jj + j2 + jj + j2 + jj ){
                    real_ana_key |= ( ( 1 << 7 ) | ( 1 << 0 ) );
                }
                else if( j < j2 + jj + j2 + jj + j2 + jj + j2 ){
                    real_ana_key |= ( 1 << 0 );
                }
                else{
                    real_ana_key |= ( 1 << 6 ) | ( 1 << 0 );
                }
            }
        }

        // Gamepad buttons 0 to 3 set the same four direction bits as the stick. They are skipped
        // when the stick is outside the dead zone, so in that frame the stick takes precedence.
        if( ana_btn_flg == 0 ){
            if( Input_GetButton( 0 ) || Input_GetButtonDown( 0 ) ){
                real_ana_key |= ( 1 << 0 );
            }
            if( Input_GetButton( 1 ) || Input_GetButtonDown( 1 ) ){
                real_ana_key |= ( 1 << 3 );
            }
            if( Input_GetButton( 2 ) || Input_GetButtonDown( 2 ) ){
                real_ana_key |= ( 1 << 6 );
            }
            if( Input_GetButton( 3 ) || Input_GetButtonDown( 3 ) ){
                real_ana_key |= ( 1 << 7 );
            }
            if( Input_GetButton( 4 ) ){
                b_btn_flg = 1;
            }
        }
        /* real_ana_key のトリガー取り出し */
        real_ana_key_trg = real_ana_key & ( ~real_ana_key_old );

        /* 解析用データ退避 */
        chk_real_ana_key_trg = real_ana_key_trg;
        chk_real_ana_key = real_ana_key;
        chk_real_ana_key_old = real_ana_key_old;

        /* 自動戦闘用wait減算 */
        if( battle_auto_wait > 0 ){
            battle_auto_wait--;
        }
        if( battle_auto_trg > 0 ){
            battle_auto_trg--;
        }
        if( battle_semi_auto_trg > 0 ){
            battle_semi_auto_trg--;
        }
        if( battle_waza_trg > 0 ){
            battle_waza_trg--;
        }


        // This branch needs sys_key_flg at 1, tag bit 12 requested, and icade button 4 or higher.
        // If the key under the cursor has its KEY_DIR_SC_DN column equal to KEY_DIR_SC_UP, that
        // key's number goes to icade_opt_chg_num and the button to icade_opt_chg_btn. The cursor
        // press then ends by zeroing sys_key_flg.
        if( sys_key_flg == 1 && ( tag_typ_flg & ( 1<<12 ) ) != 0 ){
            if( icade_btn_num >= 4 ){
                key_code_btn = check_key_dim_tbl[ check_dim_key_csr_x ][ check_dim_key_csr_y ];
                if( key_code_btn != -1 ){
                    int down = (int)sys_button_key[key_code_btn, KEY_DIR_SC_DN];

                    if( down == (int)KEY_DIR_SC_UP ){
                        int upKeycode = (int)sys_button_key[key_code_btn, KEY_DIR_SC_UP];
                        icade_opt_chg_num = upKeycode;
                        icade_opt_chg_btn = icade_btn_num;

                        sys_key_flg = 0;
                    }
                }
            }
        }


        // sys_menu_csr_select 1 marks a confirm press, which is moved on to state 2 here; a
        // negative value marks the release. With the grid cursor active at entry, the key under
        // the cursor is pressed through sys_key_chk at its stored x and y, and its index is kept
        // for the release. Otherwise the pad bits of the current icade button are sent directly.
        if( sys_menu_csr_select == 1 ){
            sys_key_clr_time = 2;

            sys_key_flg = 0;
            sys_menu_csr_select = 2;
            if( i != 0 ){
                sys_menu_csr_select_idx = key_code_btn = check_key_dim_tbl[ check_dim_key_csr_x ][ check_dim_key_csr_y ];
                if( key_code_btn != -1 ) sys_key_chk( (int)sys_button_key[key_code_btn,0], (int)sys_button_key[key_code_btn,1], 1 );
            }
            else{
                long ban_trg = icade_joy_data_get( icade_btn_num );

                // Trigger bits are raised only once icade_btn_on_cnt shows that input has been
                // seen. icade_joy_mem records them either way, so the counter at the end of the
                // method is still set.
                if( icade_btn_on_cnt > 0 ){
                    gameLibWork.joyTrg   |= ban_trg;
                    gameLibWork.joyNowTrg |= ban_trg;
                }

                icade_joy_mem |= ban_trg;
            }
            sys_menu_csr_add_x = sys_menu_csr_add_y = 0;
        }
        else if( sys_menu_csr_select < 0 ){
            sys_key_flg = 0;
            sys_menu_csr_select = 0;
            if( i != 0 && sys_menu_csr_select_idx != -1 ){
                sys_key_chk( (int)sys_button_key[sys_menu_csr_select_idx,0], (int)sys_button_key[sys_menu_csr_select_idx,1], 2 );
            }
            sys_menu_csr_add_x = sys_menu_csr_add_y = 0;
        }

        /* パッド情報のトリガー作成 */
        reset_gpad_key = 0;
        // old_gpad_key keeps last frame's pad word so the trigger and release masks below can
        // compare frames.
        old_gpad_key = new_gpad_key;

        ios_save_scut_flg = 0;
        ios_btag_scut_flg = 0;

        global_joy = new_pad = old_pad;
        new_pad &= ~( ( 1<<6 ) | ( 1<<7 ) | ( 1<<3 ) | ( 1<<0 ) );

        // & binds tighter than ^, so this is ~(old_gpad_key & old_pad) & old_pad: the bits set in
        // old_pad that were not set last frame. Example: last frame 0b0101 and now 0b0110 give
        // move_trg 0b0010.
        global_trg = move_trg = ( old_gpad_key & old_pad ^ -1 ) & old_pad;

        // This parses as ~(old_gpad_key & ~new_pad), a mask with zeros exactly at bits held last
        // frame and released now. It later clears those bits from pad and from gameLibWork.joy.
        // Example: last frame 0b0101 and now 0b0100 give a mask that clears only bit 0.
        reset_gpad_key = old_gpad_key & ( new_pad ^ -1 ) ^ -1;
        new_gpad_key  = new_pad;

        /*** パッドデータ作成 ***/
        if( ( old_pad & _KEY_DIR_SELECT ) == 0 ){
            if( l_code_menu_on || l_code_escape_on || move_trg != 0 || sys_key_flg == 1 ){
                sys_move_key_timer = 0;

                if( sys_key_flg == 1 ){
                    sys_key_flg = 2;
                }

                // icade_joy_data_get also sets code_escape_on and code_menu_on from buttons mapped
                // to -2 and -3. The checks below read those flags before the next
                // icade_joy_data_get call resets them.
                long move_trg_wk = icade_joy_data_get( icade_btn_num ) | move_trg;
                // Tag bits 13 to 16 withhold direction bits 6, 7, 3 and 0 from the triggers.
                // dim_key_csr_move raises those same bits itself when the cursor wraps under these
                // tags.
                if( ( tag_typ_flg & ( 1<<13 ) ) != 0 ){
                    move_trg_wk &= ~( 1<<6 );
                }
                if( ( tag_typ_flg & ( 1<<14 ) ) != 0 ){
                    move_trg_wk &= ~( 1<<7 );
                }
                if( ( tag_typ_flg & ( 1<<15 ) ) != 0 ){
                    move_trg_wk &= ~( 1<<3 );
                }
                if( ( tag_typ_flg & ( 1<<16 ) ) != 0 ){
                    move_trg_wk &= ~( 1<<0 );
                }

                p.joyTrg   |= move_trg_wk;
                p.joyAddTrg |= move_trg_wk;
                p.joyNowTrg |= move_trg_wk;
                icade_joy_mem |= move_trg_wk;
                btntrg_tag_typ_set();

                // After a back or menu event, menu_ok_wait is set to 2. The next frame lowers it
                // to 1 at the start, so events there are cancelled; the frame after lowers it to 0
                // and lets them through again.
                if( menu_ok_wait > 0 ){
                    l_code_escape_on = false;
                    code_escape_on = false;
                    l_code_menu_on = false;
                    code_menu_on = false;
                }
                if( l_code_escape_on || code_escape_on ){
                    menu_ok_wait = 2;
                    onKeyEventBack(1);
                }
                if( l_code_menu_on || code_menu_on ){
                    menu_ok_wait = 2;
                    onKeyEventMenu();
                }
            }
        }

        // Passing KEY_DIR_SC_UP makes icade_joy_data_get use the full 0x0fff button mask. The tag
        // direction buttons for tag bits 7 to 10 are then added from their registered keys.
        pad = icade_joy_data_get(KEY_DIR_SC_UP);
        pad |= dim_key_tag_dir_btn_get( 1 << 7 | 1 << 8 | 1 << 9 | 1 << 10 );


        pad |= new_pad;

        // Bits released this frame are cleared here even if one of the sources above still reports
        // them.
        pad &= reset_gpad_key;


        int moveFlg = 0;
        // While trb_button_ret is set or the zoom countdown is running, the four direction bits
        // are stripped and DEF_KEY_MOVE joins the reset mask.
        if( trb_button_ret != 0 || moveFlg != 0 || zoom_up_down_flg_old != 0 ){
            pad &= ~( ( 1<<6 ) | ( 1<<7 ) | ( 1<<3 ) | ( 1<<0 ) );
            reset_gpad_key |= DEF_KEY_MOVE;
        }

        // zoom_up_down_flg_old is a frame countdown. A trb_button_ret frame starts it at 1 when it
        // is idle, so direction input stays blocked for the following frame as well.
        if( zoom_up_down_flg_old > 0 ){
            zoom_up_down_flg_old--;
        }
        if( moveFlg != 0 ){
            zoom_up_down_flg_old = 2;
        }
        else if( trb_button_ret != 0 ){
            if( zoom_up_down_flg_old == 0 ){
                zoom_up_down_flg_old = 1;
            }
        }

        if( ( tag_typ_flg & ( 1<<13 ) ) != 0 ){
            pad &= ~( 1<<6 );
        }
        if( ( tag_typ_flg & ( 1<<14 ) ) != 0 ){
            pad &= ~( 1<<7 );
        }
        if( ( tag_typ_flg & ( 1<<15 ) ) != 0 ){
            pad &= ~( 1<<3 );
        }
        if( ( tag_typ_flg & ( 1<<16 ) ) != 0 ){
            pad &= ~( 1<<0 );
        }

        // joy and joyAdd first lose the released bits and then gain this frame's pad, so a bit
        // held across frames stays set without retriggering.
        gameLibWork.joy &= reset_gpad_key;
        gameLibWork.joyAdd &= reset_gpad_key;
        gameLibWork.joy |= pad;
        gameLibWork.joyAdd |= pad;

        icade_joy_mem |= pad;

        // This is key repeat for the grid cursor. The cursor moves on the frame the press starts
        // (timer 0) and again at timer 8, after which the timer drops to 4. Example: with the
        // end-of-call increment the timer then reads 5, 6, 7, 8, so moves happen at frames 0, 8,
        // 12, 16 and so on.
        if( sys_key_flg != 0 ){
            if( sys_move_key_timer == 0 || sys_move_key_timer >= 8 ){
                if( sys_move_key_timer >= 8 ){
                    sys_move_key_timer = 4;
                    sys_menu_csr_add_x = sys_menu_csr_add_x_old;
                    sys_menu_csr_add_y = sys_menu_csr_add_y_old;
                    btntrg_tag_typ_set();
                }
                else{
                    // The step is remembered so repeat frames can replay it after
                    // sys_menu_csr_add_x and _y have been zeroed.
                    sys_menu_csr_add_x_old = sys_menu_csr_add_x;
                    sys_menu_csr_add_y_old = sys_menu_csr_add_y;
                }

                dim_key_csr_move( sys_menu_csr_add_x, sys_menu_csr_add_y );
                sys_menu_csr_add_x = sys_menu_csr_add_y = 0;
            }
        }

        // sys_key_flg 3 is cleared only after the cursor code has run. sys_key_wait counts down
        // only while no cursor press is active.
        if( sys_key_flg == 3 ){
            sys_key_flg = 0;
        }

        if( sys_key_flg == 0 && sys_key_wait > 0 ){
            sys_key_wait--;
        }
        sys_move_key_timer++;


        // These per-frame requests are cleared so each lasts one pass. icade_cur_snd_ok and
        // icade_cur_loop_typ return to 1 and 0.
        dim_key_flg = 0;
        tag_typ_flg = 0;
        icade_cur_snd_ok = 1;
        icade_cur_loop_typ = 0;

        icase_joy_act_clr();

        // icade_btn_on_cnt becomes 99999 once icade_joy_mem shows input. The countdown skips
        // 99999, so this method never lowers it from that value.
        if( icade_joy_mem != 0 ){
            icade_btn_on_cnt = 99999;
        }
        else{
            if( icade_btn_on_cnt > 0 && icade_btn_on_cnt != 99999 ){
                icade_btn_on_cnt--;
            }
        }

        // While a zoom flag is set, the four direction bits are removed from global_trg,
        // global_joy, joy, joyAdd, joyTrg, joyAddTrg and icade_joy_mem, including triggers set
        // earlier this frame.
        if( zoom_down_flg != 0 || zoom_up_flg != 0 ){
            global_trg &= ~( ( 1<<6 ) | ( 1<<7 ) | ( 1<<3 ) | ( 1<<0 ) );
            global_joy &= ~( ( 1<<6 ) | ( 1<<7 ) | ( 1<<3 ) | ( 1<<0 ) );
            global_trg &= ~( ( 1<<6 ) | ( 1<<7 ) | ( 1<<3 ) | ( 1<<0 ) );
            gameLibWork.joy &= ~( ( 1<<6 ) | ( 1<<7 ) | ( 1<<3 ) | ( 1<<0 ) );
            gameLibWork.joyAdd &= ~( ( 1<<6 ) | ( 1<<7 ) | ( 1<<3 ) | ( 1<<0 ) );
            gameLibWork.joyTrg &= ~( ( 1<<6 ) | ( 1<<7 ) | ( 1<<3 ) | ( 1<<0 ) );
            gameLibWork.joyAddTrg &= ~( ( 1<<6 ) | ( 1<<7 ) | ( 1<<3 ) | ( 1<<0 ) );
            icade_joy_mem &= ~( ( 1<<6 ) | ( 1<<7 ) | ( 1<<3 ) | ( 1<<0 ) );
        }

        p.joyCntPad = 0;
        if( p.joyCntPadCnt > 0 ){
            p.joyCntPadCnt--;
        }
        // Gamepad button 4 pulses joyCntPad with _KEY_DIR_SELECT on the press and again while
        // held. joyCntPadCnt starts at 10 and drops by one per frame; whenever it falls below 5 it
        // gains 5 and pulses. Example: a press at frame 1 pulses at frames 1, 7, 12, 17 while
        // held.
        if( b_btn_flg != 0 ){
            if( p.joyCntPadCnt == 0 ){
                p.joyCntPad = _KEY_DIR_SELECT;
                p.joyCntPadCnt = 10;
            }
            else if( p.joyCntPadCnt < 5 ){
                p.joyCntPadCnt += 5;
                p.joyCntPad = _KEY_DIR_SELECT;
            }
        }

        st_select_key = 0;
    }
    //--------------------------------------

    /**
     カーソルの移動方向と tag_typ_flg から、対応する方向ボタンの入力をセットする
     */
    void btntrg_tag_typ_set(){
        // The direction comes from the cursor step, horizontal first: 3 for negative x, 1 for
        // positive x, 0 for negative y, 2 for positive y, and -1 for no step. The same numbers
        // index icade_button_selected for the matching tag bits in dim_key_tag_dir_btn_get. With
        // tag bit 11 set, the number is also stored in icade_btn_num_trg.
        GameLib	p = gameLibWork;

        int nowSet = -1;

        if( sys_menu_csr_add_x < 0 ){
            nowSet = 3;
        }
        else if( sys_menu_csr_add_x > 0 ){
            nowSet = 1;
        }
        else if( sys_menu_csr_add_y < 0 ){
            nowSet = 0;
        }
        else if( sys_menu_csr_add_y > 0 ){
            nowSet = 2;
        }

        if( ( tag_typ_flg & ( 1 << 11 ) ) != 0 ){
            if( nowSet == 3 || nowSet == 1 || nowSet == 0 || nowSet == 2 ){
                icade_btn_num_trg = nowSet;
            }
        }

        // At most one vertical and one horizontal tag button is triggered. Each needs its tag bit
        // requested and the step pointing its way, and its bit comes from the key registered with
        // that tag.
        if( ( tag_typ_flg & ( 1<<7 ) ) != 0 && nowSet == 0 ){
            long dpadUp = dim_key_tag_dir_btn_get( 1<<7 );
            gameLibWork.joyTrg   |= dpadUp;
            gameLibWork.joyAddTrg |= dpadUp;
            gameLibWork.joyNowTrg |= dpadUp;

            icade_joy_mem |= dpadUp;
        }
        else if( ( tag_typ_flg & SYS_KEY_BUTTON_OFF ) != 0 && nowSet == 2 ){
            long dpadDown = dim_key_tag_dir_btn_get( SYS_KEY_BUTTON_OFF );
            gameLibWork.joyTrg    |= dpadDown;
            gameLibWork.joyAddTrg |= dpadDown;
            gameLibWork.joyNowTrg |= dpadDown;

            icade_joy_mem |= dpadDown;
        }

        if( ( tag_typ_flg & SYS_KEY_BUTTON_MOVE_END ) != 0 && nowSet == 3 ){
            long dpadLeft = dim_key_tag_dir_btn_get( SYS_KEY_BUTTON_MOVE_END );
            gameLibWork.joyTrg   |= dpadLeft;
            gameLibWork.joyAddTrg |= dpadLeft;
            gameLibWork.joyNowTrg |= dpadLeft;

            icade_joy_mem |= dpadLeft;
        }
        else if( ( tag_typ_flg & SYS_KEY_BUTTON_ON ) != 0 && nowSet == 1 ){
            long dpadRight = dim_key_tag_dir_btn_get( SYS_KEY_BUTTON_ON );
            gameLibWork.joyTrg   |= dpadRight;
            gameLibWork.joyAddTrg |= dpadRight;
            gameLibWork.joyNowTrg |= dpadRight;

            icade_joy_mem |= dpadRight;
        }
    }

    //--------------------------------------

    //カーソルの移動先がないときはいくつか回して最終移動先を求める
    void dim_key_csr_move( int addx, int addy ){
        // This does nothing unless the grid has rows. check_key_dim_tbl holds check_key_dim_y rows
        // of 10 columns, with -1 in unused cells. Each row built by check_dim_key_get has a key in
        // column 0.
        int	next_x,next_y;
        int move_wait;
        GameLib p = gameLibWork;

        if( check_key_dim_y > 0 ){

            if( addx != 0 || addy != 0 ){
                int nx = check_dim_key_csr_x;
                int ny = check_dim_key_csr_y;
                check_dim_key_csr_x += addx;
                check_dim_key_csr_y += addy;
                // Rows wrap: above the top goes to the last row, and past the last row goes back
                // to row 0. A negative column wraps by 10.
                while( check_dim_key_csr_y < 0 ){
                    check_dim_key_csr_y += check_key_dim_y;
                }
                while( check_dim_key_csr_y >= check_key_dim_y ){
                    check_dim_key_csr_y = 0;
                }
                while( check_dim_key_csr_x < 0 ){
                    check_dim_key_csr_x += 10;
                }
                next_x = next_y = 0;
                // An empty target cell is resolved by searching. Moving right past a row's last
                // key jumps to column 0. Moving left, or a vertical move with icade_cur_loop_typ
                // 0, steps left until a key is found. With loop type 1 the row moves instead.
                // next_x and next_y record the wrap. Example: in a row with keys in columns 0 to
                // 2, moving left from 0 gives -1, then 9, then steps down to 2 with next_x = -1.
                while( check_dim_key_csr_x >= 0 && check_dim_key_csr_y >= 0 && check_key_dim_tbl[ check_dim_key_csr_x ][ check_dim_key_csr_y ] == -1 ){
                    if( addx > 0 ){
                        check_dim_key_csr_x = 0;
                        next_x = 1;
                    }
                    else if( addx < 0 || icade_cur_loop_typ == 0 ){
                        check_dim_key_csr_x--;
                        next_x = -1;
                    }

                    if( icade_cur_loop_typ == 1 ){
                        if( addy > 0 ){
                            check_dim_key_csr_y = 0;
                            next_y = 1;
                        }
                        else if( addy < 0 ){
                            check_dim_key_csr_y--;
                            next_y = -1;
                        }
                    }
                }

                // The search can leave a negative column or row, so both are clamped to 0.
                if( check_dim_key_csr_x < 0 ){ check_dim_key_csr_x = 0; }
                if( check_dim_key_csr_y < 0 ){ check_dim_key_csr_y = 0; }

                move_wait = icade_cur_snd_ok;
                // After a wrap, if the tag bit for that direction was requested (13 right, 14
                // left, 15 down, 16 up), the matching direction bit is triggered. icade_page_over
                // then records the landing cell, and move_wait drops to 0 so no cursor sound
                // plays.
                if( next_x != 0 || next_y != 0 ){
                    long joyExAct = 0;

                    if( next_x > 0 && ( tag_typ_flg & ( 1<<13 ) ) != 0 ){
                        joyExAct |= 1<<6;
                    }
                    else if( next_x < 0 && ( tag_typ_flg & ( 1<<14 ) ) != 0 ){
                        joyExAct |= 1<<7;
                    }

                    if( next_y > 0 && ( tag_typ_flg & ( 1<<15 ) ) != 0 ){
                        joyExAct |= 1<<3;
                    }
                    else if( next_y < 0 && ( tag_typ_flg & ( 1<<16 ) ) != 0 ){
                        joyExAct |= 1<<0;
                    }

                    if( joyExAct != 0 ){
                        gameLibWork.joyTrg   |= joyExAct;
                        gameLibWork.joyAddTrg |= joyExAct;
                        gameLibWork.joyNowTrg |= joyExAct;

                        icade_joy_mem |= joyExAct;

                        icade_page_over = 1;
                        icade_page_over_x = check_dim_key_csr_x;
                        icade_page_over_y = check_dim_key_csr_y;

                        move_wait = 0;
                    }
                }

                // The selection and sound change only if the cell changed and dim_key_flg enables
                // the grid cursor this frame.
                if( nx != check_dim_key_csr_x || ny != check_dim_key_csr_y ){
                    if( dim_key_flg != 0 ){
                        icade_csr_move_num_set( check_dim_key_csr_x, check_dim_key_csr_y, move_wait );
                    }
                }
            }
        }
    }

    /// <summary>
    /// Rebuilds the grid from scratch. Keys arrive in ascending position order from
    /// chk_dim_near_idx and are placed left to right. A new row starts when a key's y/4 exceeds
    /// that of the key placed before it, and the rest of the finished row up to column 10 is filled
    /// with -1. check_key_dim_x_max ends as the widest row and check_key_dim_y_max as the row
    /// count.
    /// </summary>
    void check_dim_key_get(){
        int	i, tmp_x,tmp_y;
        int	end_flg = 0;

        check_key_dim_min_idx = -1;
        check_key_dim_x = check_key_dim_y = 0;
        check_key_dim_x_max = check_key_dim_y_max = 0;

        for(;end_flg == 0;){
            i = chk_dim_near_idx( check_key_dim_min_idx );

            if( check_key_dim_min_idx == -1 && i != -1 ){
                check_key_dim_sx = 0;
                check_key_dim_sy = 0;
                check_key_dim_min_idx = i;
            }
            else if( i != -1 ){
                tmp_x = (int)sys_button_key[i,0] / 4;
                tmp_y = (int)sys_button_key[i,1] / 4;

                if( tmp_y > check_key_dim_min_y ){
                    for( int x = check_key_dim_x; x < 10; x++ ){
                        check_key_dim_tbl[ x ][ check_key_dim_y ] = -1;
                    }
                    check_key_dim_y++;
                    check_key_dim_y_max = check_key_dim_y;
                    if( check_key_dim_x_max < check_key_dim_x ){
                        check_key_dim_x_max = check_key_dim_x;
                    }
                    check_key_dim_x = 0;
                }

                check_key_dim_min_idx = i;
            }
            else{
                end_flg = 1;
            }

            if( end_flg == 0 && check_key_dim_min_idx != -1 ){
                check_key_dim_tbl[ check_key_dim_x ][ check_key_dim_y ] = check_key_dim_min_idx;

                check_key_dim_min_x = (int)sys_button_key[check_key_dim_min_idx,0] / 4;
                check_key_dim_min_y = (int)sys_button_key[check_key_dim_min_idx,1] / 4;

                check_key_dim_x++;
            }
        }

        // The last row is closed only if it holds keys. With no keys found, the grid stays at 0
        // rows.
        if( check_key_dim_x > 0 ){
            for( int x = check_key_dim_x; x < 10; x++ ){
                check_key_dim_tbl[ x ][ check_key_dim_y ] = -1;
            }
            check_key_dim_y++;
            check_key_dim_y_max = check_key_dim_y;
            if( check_key_dim_x_max < check_key_dim_x ){
                check_key_dim_x_max = check_key_dim_x;
            }
        }

        // A pending cursor target check_dim_key_csr_num waits check_dim_key_csr_num_chg_wait
        // frames; a negative wait holds until the grid has keys. The cursor then goes to the first
        // cell, in row order, whose key number matches, or to (0,0) if none matches. The request
        // is then cleared.
        if( check_dim_key_csr_num != -1 ){
            if( check_dim_key_csr_num_chg_wait < 0 && check_key_dim_x_max > 0 && check_key_dim_y_max > 0 ){
                check_dim_key_csr_num_chg_wait = 0;
            }

            if( check_dim_key_csr_num_chg_wait == 0 ){
                if( check_key_dim_x_max > 0 && check_key_dim_y_max > 0 ){
                    int x,y;
                    int start_flg = 0;

                    y = x = 0;
                    tmp_y = 0;
                    for(; tmp_y < check_key_dim_y_max; tmp_y++ ){
                        tmp_x = 0;
                        for(; tmp_x < check_key_dim_x_max; tmp_x++ ){
                            check_key_dim_min_idx = check_key_dim_tbl[ tmp_x ][ tmp_y ];
                            if( check_key_dim_min_idx != -1 ){
                                int pkey = (int)sys_button_key[check_key_dim_min_idx,KEY_DIR_SC_UP];
                                if( pkey == check_dim_key_csr_num ){
                                    x = tmp_x;
                                    y = tmp_y;
                                    start_flg = 1;
                                    break;
                                }
                            }
                        }

                        if( start_flg != 0 ){
                            break;
                        }
                    }

                    check_dim_key_csr_x = x;
                    check_dim_key_csr_y = y;
                }
                else{
                    check_dim_key_csr_x = check_dim_key_csr_y = 0;
                }

                check_dim_key_csr_num = -1;
            }
            else if( check_dim_key_csr_num_chg_wait > 0 ){
                check_dim_key_csr_num_chg_wait--;
            }
        }
    }

    /**
     キーバッファー idxの横　真下　から一番近いキーidxを返す。
     指定なしなら一番左上を返す。
     */
    int chk_dim_near_idx( int idx ){
        // Each key's position becomes the sort value (y/4) * SYS_KEY_BUTTON_MOVE_END + x/4. The
        // key with the smallest value strictly above idx's value is returned, or -1 if there is
        // none. Ties go to the lower array index, and a later key with the same value is never
        // returned, since the next search needs a strictly larger value. Only active keys whose
        // column 11 is 10 or 14 to 44 take part.
        int i,c,c_idx = -1;
        int min = 9999999;
        int ix,iy;

        ix = iy = 0;

        if( idx != -1 ){
            ix = (int)sys_button_key[idx,0] / 4;
            iy = (int)sys_button_key[idx,1] / 4;
            idx = iy * SYS_KEY_BUTTON_MOVE_END + ix;
        }

        for( i = 0; i < KEY_ALL_WORK_IDX; i++ ){
            if( sys_button_key[i,KEY_DIR_SC_UP] != -1 ){
                switch( (int)sys_button_key[i,11] ){
                case 10:
                case 14:
                case 15:
                case 16:
                case 17:
                case 18:
                case 19:

                case 20:
                case 21:
                case 22:
                case 23:
                case 24:
                case 25:
                case 26:
                case 27:
                case 28:
                case 29:
                case 30:
                case 31:
                case 32:
                case 33:
                case 34:
                case 35:

                case 36:
                case 37:
                case 38:
                case 39:
                case 40:
                case 41:
                case 42:
                case 43:
                case 44:
                    ix = (int)sys_button_key[i,0] / 4;
                    iy = (int)sys_button_key[i,1] / 4;
                    c = iy * SYS_KEY_BUTTON_MOVE_END + ix;
                    if( c < min && c > idx ){
                        min = c;
                        c_idx = i;
                    }
                    break;
                }
            }
        }
        return c_idx;
    }

    /* 他のキー配置ボタンエリアと重ならない範囲でelementを広げる */
    void sys_key_resize(){
        // Each call starts by copying the base rectangles in columns 4 to 7 into the working
        // rectangle in columns 0 to 3 (x, y, width, height). For KEY_DIR_1 passes, each active key
        // then tries to move its left, top, right and bottom edges out by one unit. A step is kept
        // if it overlaps no other active key whose KEY_DIR_SC_DN type is not 5, so each side grows
        // by at most KEY_DIR_1 units.
        int i;

        for( i = 0; i < KEY_ALL_WORK_IDX; i++ ){
            int num = (int)sys_button_key[i,KEY_DIR_SC_UP];
            if( num != -1 ){
                sys_button_key[i,0] = sys_button_key[i,4];
                sys_button_key[i,1] = sys_button_key[i,5];
                sys_button_key[i,2] = sys_button_key[i,6];
                sys_button_key[i,3] = sys_button_key[i,7];
            }
        }

        int t = 0;
        for( t = 0; t < KEY_DIR_1; t++ ){
            // element単位で回す
            for( i = 0; i < KEY_ALL_WORK_IDX; i++ ){
                int num = (int)sys_button_key[i,KEY_DIR_SC_UP];
                if( num != -1 ){
                    //ループカウント4回分
                    for( int k = 0; k < 4; k++ ){
                        // element位置
                        int x0 = (int)sys_button_key[i,0];
                        int y0 = (int)sys_button_key[i,1];
                        // element位置（右下）
                        int x1 = (int)sys_button_key[i,0] + (int)sys_button_key[i,2];
                        int y1 = (int)sys_button_key[i,1] + (int)sys_button_key[i,3];

                        bool next_loop = false;
                        int j;
                        switch( k ){
                        case 0:
                            x0--;
                            break;
                        case 1:
                            y0--;
                            break;
                        case 2:
                            x1++;
                            break;
                        case 3:
                            y1++;
                            break;
                        }

                        // 比較element単位で回す
                        for( j = 0; j < KEY_ALL_WORK_IDX; j++ ){
                            int num1 = (int)sys_button_key[j,KEY_DIR_SC_UP];
                            int ev1  = (int)sys_button_key[j,KEY_DIR_SC_DN];
                            if( num1 != -1 && i != j && ev1 != 5 ){
                                // element位置
                                int x10 = (int)sys_button_key[j,0];
                                int y10 = (int)sys_button_key[j,1];
                                // element位置（右下）
                                int x11 = (int)sys_button_key[j,0] + (int)sys_button_key[j,2];
                                int y11 = (int)sys_button_key[j,1] + (int)sys_button_key[j,3];
                                // The overlap test is half-open, so touching edges count as no
                                // overlap. Example: with overlapping vertical ranges, a key
                                // spanning x 10 to 30 beside one starting at 31 grows its right
                                // edge to 31, because 31 > 31 fails. It stops on the next pass,
                                // when 32 > 31.
                                if( x0 < x11 && x1 > x10 && y0 < y11 && y1 > y10 ){
                                    next_loop = true;
                                    break;
                                }
                            }
                        }

                        // The edges are tried in turn on the updated rectangle, so an accepted
                        // step is part of the later tests in the same pass.
                        if( !next_loop ){
                            sys_button_key[i,0] = x0;
                            sys_button_key[i,1] = y0;
                            sys_button_key[i,2] = x1 - x0;
                            sys_button_key[i,3] = y1 - y0;
                        }
                    }
                }
            }
        }
    }

    /// <summary>
    /// Hit-tests a point against the resized key rectangles. For actions 1 and 3, a hit key sets
    /// bit 1L &lt;&lt; column 11 in the held words, and action 1 sets it in the trigger words as
    /// well. Action 2 gets past the action check but sets nothing. A hit on a key of type 1 also
    /// selects its number.
    /// </summary>
    void sys_key_chk( int x, int y, int action ){
        int i;
        int dlg = 0;
        GameLib p = gameLibWork;
        //押下：1	放し：3

        if( action == 1 || action == 3 || action == 2 ){
        }
        else{
            return;
        }

        sys_key_resize();

        for( i = 0; i < KEY_ALL_WORK_IDX; i++ ){
            int num = (int)sys_button_key[i,KEY_DIR_SC_UP];

            if( num != -1 &&
                ( x >= sys_button_key[i,0] ) &&
                ( x < sys_button_key[i,0] + sys_button_key[i,2] ) &&
                ( y >= sys_button_key[i,1] ) &&
                ( y < sys_button_key[i,1] + sys_button_key[i,3] ) ){
                if( action == 1 || action == 3 ){
                    bool next_loop = false;
                    long idx;

                    int pkey = (int)sys_button_key[i,KEY_DIR_SC_DN];
                    if( pkey == 1 ){
                        p.selNum = shared_data._selNum = num;
                    }
                    next_loop = true;

                    // Once a key has set bits (counted in dlg), scanning stops at the next hit key
                    // of type 5. icade_not_flip_flg blocks the bits entirely. Held and trigger
                    // bits need a positive icade_btn_on_cnt, but icade_joy_mem records the bit
                    // either way.
                    if( dlg > 0 && sys_button_key[i,KEY_DIR_SC_DN] == 5 ){
                        break;
                    }

                    if( next_loop && icade_not_flip_flg == 0 ){
                        idx = 1L << (int)sys_button_key[i,11];
                        if( icade_btn_on_cnt > 0 ){
                            gameLibWork.joy |= idx;
                            gameLibWork.joyAdd |= idx;
                            if( action == 1 ){
                                gameLibWork.joyTrg   |= idx;
                                gameLibWork.joyAddTrg |= idx;
                                gameLibWork.joyNowTrg |= idx;
                                shared_data.menu_select_flg = 1;
                            }

                            dlg++;
                        }

                        icade_joy_mem |= idx;
                    }
                }
            }
        }
    }

    /// <summary>
    /// Column 14 is a lifetime counted in calls. Each call lowers it for active keys and
    /// deactivates a key, by setting its number column to -1, once it reaches 0. A key stays active
    /// only while its lifetime keeps being refreshed.
    /// </summary>
    void sys_key_time_chk( ){
        int i;
        for( i = 0; i < KEY_ALL_WORK_IDX; i++ ){
            int num = (int)sys_button_key[i,KEY_DIR_SC_UP];
            if( num != -1 ){
                sys_button_key[i,14]--;
                if( sys_button_key[i,14] <= 0 ){
                    sys_button_key[i,KEY_DIR_SC_UP] = -1;
                }
            }
        }
    }

    /// <summary>
    /// Records a request for this frame. Tag 1 enables the grid cursor through dim_key_flg, and any
    /// nonzero tag sets bit (tag &amp; KEY_DIR_17) in tag_typ_flg. dim_key_move_ctrl zeroes both at
    /// its end.
    /// </summary>
    void sys_key_req_num_tag( int num, int tag ){
        if( tag != 0 ){
            switch( tag ){
            case 1:
                dim_key_flg = 1;
                break;
            }

            tag_typ_flg |= ( 1 << ( tag & KEY_DIR_17 ) );
        }

        sys_key_req_num = num;
        sys_key_req_tag = tag;
    }

    /// <summary>
    /// Writes the default mapping into save slots 102 to 108, one value per slot, stopping at the
    /// -1 end marker. icade_joy_data_work_set later looks these values up as button indices.
    /// </summary>
    void icade_btn_data_init(){
        int i;
        GameLib p = gameLibWork;
        short[] sw_trans_btn = { 9, 11, 4, 8, 10, 7, 5, -1 };

        for( i = 0; sw_trans_btn[ i ] != -1; i++ ){
            gameLibWork.sys_save[ 102 + i ] = (sbyte)sw_trans_btn[ i ];
        }
    }

    /// <summary>
    /// Returns true when any of slots 102 to 108 holds 0. The first slot is tested on its own, but
    /// that gives the same result.
    /// </summary>
    bool icade_btn_data_init_chk(){
        bool ret = false;
        if( gameLibWork.sys_save[ 102 ] == 0 ){
            ret = true;
        }
        else{
            for( int i = 102; i <= 108; i++ ){
                if( gameLibWork.sys_save[ i ] == 0 ){
                    ret = true;
                    break;
                }
            }
        }
        return ret;
    }

    //カーソルのアクティブポイント移動
    void icade_key_ctrl(){
        // The grid is rebuilt before the input pass so that cursor moves and key presses index the
        // current key layout.
        check_dim_key_get();
        dim_key_move_ctrl();
    }

    void icase_joy_act_clr(){
        // Clears the action overrides. dim_key_move_ctrl calls this at its end, so
        // icase_joy_act_req calls last one pass.
        for( int i = 0; i < KEY_DIR_SC_UP; i++ ){
            icade_joy_act[ i ] = 0;
        }
    }

    //xplay実機用
    void xplay_btn_act_req( int keyCode, int type ){
        // Maps a key code through two lookups to a button index and requests the action there. Key
        // codes whose table index is -1 are ignored.
        int keyCodeTblIdx = icade_key_code_tbl_idx_get( keyCode );
        if( keyCodeTblIdx != -1 ){
            int keyCodeIdx = icade_key_code_idx_get( keyCodeTblIdx );
            icase_joy_act_req_set( keyCodeIdx, type );
        }
    }

    //icaseボタンの多機能使用指定
    void icase_joy_act_req( int idx, int type ){
        // idx is a save slot from 102 to 108, and the button index stored in that slot receives
        // the request. Other values of idx are ignored.
        if( idx >= 102 && idx <= 108 ){
            int keyCodeIdx = gameLibWork.sys_save[ idx ];
            icase_joy_act_req_set( keyCodeIdx, type );
        }
    }

    void icase_joy_act_req_set( int idx, int type ){
        // Only buttons 4 and up that icade_joy_data_work_set marked as action-capable accept a
        // request. The type is stored as type + 1, so 0 means no request.
        if( idx >= 4 && idx < KEY_DIR_SC_UP ){
            if( icade_joy_act_chk[ idx ] != 0 ){
                icade_joy_act[ idx ] = (sbyte)( type + 1 );
            }
        }
    }

    /// <summary>
    /// An action-capable button gives the table entry for its requested action (type 0 reads column
    /// 0, type 2 reads column 2), or 0 without a request. Other buttons read column 0.
    /// icade_joy_data_get treats the values -2 and -3 as back and menu codes.
    /// </summary>
    long icase_joy_act_chk( int idx ){
        int pad_idx;
        long pad = 0;

        pad_idx = icade_joy_data_idx[ idx ];
        if( icade_joy_act_chk[ idx ] != 0 ){
            int act = icade_joy_act[ idx ];
            if( act > 0 ){
                pad = icade_joy_tbl[ pad_idx ][ act - 1 ];
            }
        }
        else{
            pad = icade_joy_tbl[ pad_idx ][ 0 ];
        }
        return pad;
    }

    /// <summary>
    /// Buttons 0 to 3 map to rows 0 to 3 with no actions. A button i of 4 or more found in slot 102
    /// + k uses row 4 + k and the flag act_chk_tbl[k], so slots 105 to 108 are action-capable.
    /// Example: if slot 105 holds 7, button 7 uses row 7 and takes actions. A button found in no
    /// slot keeps its earlier entries.
    /// </summary>
    void icade_joy_data_work_set(){
        int i,j, k;
        int tmp_idx;
        GameLib p = gameLibWork;
        //アクション付きかを判定するテーブル
        sbyte[] act_chk_tbl = { 0, 0, 0, 1, 1, 1, 1 };

        //そのまま返す
        icade_joy_data_idx[ 0 ] = 0;
        icade_joy_data_idx[ 1 ] = 1;
        icade_joy_data_idx[ 2 ] = 2;
        icade_joy_data_idx[ 3 ] = 3;

        //判定不要
        icade_joy_act_chk[ 0 ] = 0;
        icade_joy_act_chk[ 1 ] = 0;
        icade_joy_act_chk[ 2 ] = 0;
        icade_joy_act_chk[ 3 ] = 0;

        for( i = 4; i < KEY_DIR_SC_UP; i++ ){
            tmp_idx = -1;
            for( j = 102; j <= 108; j++ ){
                if( gameLibWork.sys_save[ j ] == i ){
                    tmp_idx = j;
                    break;
                }
            }

            if( tmp_idx != -1 ){
                k = tmp_idx - 102;
                icade_joy_data_idx[ i ] = (sbyte)( 4 + k );
                icade_joy_act_chk[ i ] = act_chk_tbl[ k ];
            }
        }
        icase_joy_act_clr();
    }

    /**
     btnNum が KEY_DIR_SC_UP 以上なら全ボタンを対象にする
     */
    long icade_joy_data_get( int btnNum ){
        // The escape and menu codes are reset on every call, before the early return, so they
        // reflect only the latest call. A negative btnNum or a set icade_not_flip_flg returns 0.
        int i;
        long pad = 0;
        code_escape_on = code_menu_on = false;

        if( btnNum < 0 || icade_not_flip_flg != 0 ){
            return 0;
        }
        int saveFlg;

        // Example: btnNum 2 gives mask 0b100, so only button 2 is read, and only if selected.
        // btnNum of KEY_DIR_SC_UP or more gives 0x0fff, the low 12 buttons.
        if( btnNum >= KEY_DIR_SC_UP ){
            saveFlg = 0x0fff;
        }
        else{
            saveFlg = 1 << btnNum;
        }

        for( i = 0; i < KEY_DIR_SC_UP; i++ ){
            if( ( saveFlg & ( 1 << i ) ) != 0 && icade_button_selected[ i ] ){
                long key_act_joy = icase_joy_act_chk( i );
                if( key_act_joy == -2 ){
                    code_escape_on = true;
                }
                else if( key_act_joy == -3 ){
                    code_menu_on = true;
                }
                else if( key_act_joy != 0 ){
                    pad |= key_act_joy;
                }
            }
        }
        return pad;
    }

    /// <summary>
    /// Returns the lowest index of an active key whose column typ equals dat, or -1 if there is
    /// none.
    /// </summary>
    int sys_button_key_idx_get( int typ, int dat ){
        int i, ret = -1;
        for( i = 0; i < KEY_ALL_WORK_IDX; i++ ){
            if( sys_button_key[i,KEY_DIR_SC_UP] != -1 && sys_button_key[i,typ] == dat ){
                ret = i;
                break;
            }
        }
        return ret;
    }

    /// <summary>
    /// Gives 1L &lt;&lt; column 11 of the first active key whose type column equals tag. It gives 0
    /// for tag 0, for no such key, or when column 11 is 0.
    /// </summary>
    long dim_key_tag_joy_get( int tag ){
        long ret = 0;
        if( tag != 0 ){
            int key_code_tag = sys_button_key_idx_get( KEY_DIR_SC_DN, tag );
            if( key_code_tag != -1 ){
                int num = (int)sys_button_key[key_code_tag,11];
                if( num != 0 ){
                    ret = 1L << num;
                }
            }
        }

        return ret;
    }

    /// <summary>
    /// Adds at most one vertical and one horizontal tag button: tag 7 ahead of tag 9, then tag 10
    /// ahead of tag 8. Each needs its flag in tagFlg and its icade direction button selected.
    /// </summary>
    long dim_key_tag_dir_btn_get( int tagFlg ){
        long pad = 0;
        int keyTag = 0;
        if( ( tagFlg & ( 1<<7 ) ) != 0 && icade_button_selected[ 0 ] ){
            keyTag = 7;
        }
        else if( ( tagFlg & SYS_KEY_BUTTON_OFF ) != 0 && icade_button_selected[ 2 ] ){
            keyTag = 9;
        }

        pad |= dim_key_tag_joy_get( keyTag );

        keyTag = 0;
        if( ( tagFlg & SYS_KEY_BUTTON_MOVE_END ) != 0 && icade_button_selected[ 3 ] ){
            keyTag = 10;
        }
        else if( ( tagFlg & SYS_KEY_BUTTON_ON ) != 0 && icade_button_selected[ 1 ] ){
            keyTag = 8;
        }
        pad |= dim_key_tag_joy_get( keyTag );

        return pad;
    }

    /// <summary>
    /// Converts a grid cell to the number of the key there, or -1 for an empty cell.
    /// </summary>
    int icade_pos_num_get( int x, int y ){
        int keyCodeTblIdx;
        int num;
        GameLib p = gameLibWork;

        keyCodeTblIdx = check_key_dim_tbl[ x ][ y ];
        num = -1;
        if( keyCodeTblIdx != -1 ){
            num = (int)sys_button_key[keyCodeTblIdx,KEY_DIR_SC_UP];
        }
        return num;
    }

    //icadeはこっちから
    void icade_csr_move_num_set( int x, int y, int snd ){
        // Selects the key at the new cell in both gameLibWork and shared_data, and plays the
        // cursor sound when snd is nonzero. An empty cell changes nothing.
        int num;
        GameLib p = gameLibWork;

        num = icade_pos_num_get( x, y );
        if( num >= 0 ){
            p.selNum = shared_data._selNum = num;
            if( snd != 0 ){
                snd_req_sub( p, KEY_DIR_7, 1 );
            }
        }
    }

    //--------------------------------------
}
