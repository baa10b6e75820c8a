public partial class gameSystem{

    // 2Dエフェクト要求関数
    void draw_2d_req( gameSystem.GameLib app, int efe_no, int x, int y) {
    	// Queues 2D effect requests in the ten slots of app.draw_2d_req_efe_tbl. Each slot holds
    	// [0] effect number (-1 means free), [1] x, [2] y and [3] a countdown of draw calls before
    	// the effect is spawned by draw_2d_req_draw.
    	int _i;
        // Numbers from 430 up select a chain rather than one effect: row efe_no - 430 of
        // anime_link_tbl (for example 432 uses row 2) holds (effect, delay) pairs ended by -1 in
        // an effect position.
        if( efe_no >= 430){
        	int idx, wk;

                idx = efe_no - 430;
            _i = 0;
            // Each pair goes into the first free slot with the same x and y. A negative effect
            // number is stored as its absolute value (-57 becomes 57); -1 itself ends the row, so
            // it is never converted.
            while( anime_link_tbl[idx][0 + _i*2] != -1) {
                efe_no = anime_link_tbl[idx][0 + _i*2];
                if( efe_no < 0)    efe_no *= -1;
                // If all ten slots are taken the pair is dropped, and the loop still moves on to
                // the next pair.
                for( wk = 0; wk < 10; wk++){
                    if( app.draw_2d_req_efe_tbl[wk][0] == -1){
                        app.draw_2d_req_efe_tbl[wk][0] = efe_no;
                        app.draw_2d_req_efe_tbl[wk][1] = x;
                        app.draw_2d_req_efe_tbl[wk][2] = y;
                        // The pair's second value becomes the slot's countdown, so the effects in
                        // one chain can appear on different draw calls.
                        app.draw_2d_req_efe_tbl[wk][3] = anime_link_tbl[idx][1 + _i*2];
                        // req_efe_idx rises once for each chain entry that found a slot; direct
                        // requests in the else branch do not change it.
                        req_efe_idx++;
                        break;
                    }
                }
                _i++;
            }
        }else{
            // A direct request gets countdown 0, so the next draw_2d_req_draw spawns it. It is
            // dropped if no slot is free.
            for( _i = 0; _i < 10; _i++){
                if( app.draw_2d_req_efe_tbl[_i][0] == -1){
                    app.draw_2d_req_efe_tbl[_i][0] = efe_no;
                    app.draw_2d_req_efe_tbl[_i][1] = x;
                    app.draw_2d_req_efe_tbl[_i][2] = y;
                    app.draw_2d_req_efe_tbl[_i][3] = 0;
                    break;
                }
            }
        }
    }

    /// <summary>
    /// Marks all ten slots free. draw_2d_req only writes into slots whose [0] is -1, so this must
    /// run before any requests are queued.
    /// </summary>
    void draw_2d_req_init( gameSystem.GameLib app) {
        for( int _i = 0; _i < 10; _i++){
            app.draw_2d_req_efe_tbl[_i][0] = -1;
            app.draw_2d_req_efe_tbl[_i][1] = -1;
            app.draw_2d_req_efe_tbl[_i][2] = -1;
            app.draw_2d_req_efe_tbl[_i][3] = 0;
        }
    }

    void draw_2d_req_draw( gameSystem.GameLib app) {
    	int _i;
        int depth_beki;
          
        // efe_particle_set runs while cam_layer is 2. The previous layer is saved here and
        // restored after the loop, so the caller's setting is unchanged.
        depth_beki = cam_layer;
        cam_layer = 2;
        for( _i = 0; _i < 10; _i++){
            if( app.draw_2d_req_efe_tbl[_i][0] != -1){
                // A slot whose countdown is 0 spawns its effect with the "2D" tag at the stored
                // position and is freed at once for new requests. Otherwise the countdown drops by
                // one. For example, a delay of 3 spawns on the fourth call.
                if( app.draw_2d_req_efe_tbl[_i][3] == 0){
                    efe_particle_set( app.draw_2d_req_efe_tbl[_i][0], app.draw_2d_req_efe_tbl[_i][1], app.draw_2d_req_efe_tbl[_i][2], (float) ( 0), (float) ( 0), (float) ( 1.0f), (float) ( 1.0f), (float) ( 0),new UnityEngine.Vector3( 0, 0, 0), new UnityEngine.Vector3( 0, 0, 0), "2D");
                    app.draw_2d_req_efe_tbl[_i][0] = -1;
                }else{
                    app.draw_2d_req_efe_tbl[_i][3]--;
                }
            }
        }
        cam_layer = depth_beki;
    }

    // ここから戦闘関係
    void semi_auto_msg_get( gameSystem.GameLib app, int idx) {
    	// Builds app.semi_auto_msg, the label for the action stored for character idx. Slot
    	// kodou_no comes from scr_hensu[269 + idx]. The action type is scr_hensu[984 + kodou_no]
    	// and its item or skill number is scr_hensu[992 + kodou_no].
    	int _i, kodou_no;
    	
    	kodou_no = app.scr_hensu[269 + idx];
    	// The message is cleared first, so an action type not handled below leaves it empty.
    	app.semi_auto_msg = "";
    	if( app.scr_hensu[984 + kodou_no] == 0){
            if( japan)  app.semi_auto_msg += "通常攻撃";
            else  app.semi_auto_msg += "Attack";
        }else if( app.scr_hensu[984 + kodou_no] == 6){
            if( japan) app.semi_auto_msg += "防御";
            else  app.semi_auto_msg += "Guard";
        }else  if( app.scr_hensu[984 + kodou_no] == 8){
            if( japan) app.semi_auto_msg += "逃走";
            else  app.semi_auto_msg += "Fled! ";
        }else{
            if( app.scr_hensu[984 + kodou_no] == 5){
                    // Rebuilds app.have_item_list from item indices 0 to 59 whose scr_flg[660 + i]
                    // count is above 0 and whose item_dat_tbl attribute has bit 0x80. This
                    // replaces whatever list other code had put there.
                    app.have_item_list_max = 0;
                    for( _i = 0; _i < 60; _i++){                                                //Attributeがアイテムで、Have持ちe
                        if( app.scr_flg[660 + _i] > 0 && (item_dat_tbl[_i][0] & 0x80) != 0){
                            app.have_item_list[app.have_item_list_max++] = (short)_i;
                        }
                    }
                    // The stored item is named only if it is still in the rebuilt list. Otherwise
                    // the generic Item label is used.
                    _i = have_item_list_idx_get( app, app.scr_hensu[992 + kodou_no], 5);
                    if( _i != -1){
                        if( japan)  app.semi_auto_msg += item_nam_tbl[app.scr_hensu[992 + kodou_no]];
                        else app.semi_auto_msg +=  e_item_nam_tbl[app.scr_hensu[992 + kodou_no]];
                    }else{
                        if( japan) app.semi_auto_msg += "アイテム";
                        else app.semi_auto_msg += "Item";
                    }
            }else  if( app.scr_hensu[984 + kodou_no] == 1 || app.scr_hensu[984 + kodou_no] == 4){      // ビートスキル／魔法
                bool mei_flg = false;
                int waza_attr;
                
                // waza_attr gets one bit for each entry of app.use_zoku_tbl filled by
                // use_zoku_set, at bit position (entry & KEY_DIR_17). An entry that masks to 3
                // sets the value 8.
                waza_attr = 0;
                use_zoku_set( app, kodou_no, 0);
                for( _i = 0; _i < app.use_zoku_max; _i++){
                    waza_attr |= 1 << (app.use_zoku_tbl[_i] & KEY_DIR_17);
                }
                // use_skill_list_set refills have_item_list with mode 1 for type 4 and mode 5 for
                // type 1. have_item_list_idx_get is then given the action type to find the stored
                // skill.
                if( app.scr_hensu[984 + kodou_no] == 4)      use_skill_list_set( app, waza_attr, kodou_no, 1);        // 魔法
                else                use_skill_list_set( app, waza_attr, kodou_no, 5);        // ビートスキル
                _i = have_item_list_idx_get( app, app.scr_hensu[992 + kodou_no], app.scr_hensu[984 + kodou_no]);
                // The skill name is shown only when the skill is in the list, is not a KEY_DIR_8
                // skill while living_chr_get(app, 0) equals btl_ply_max, and is not skill kind 117
                // while btl_esc_flg is false. In every other case the generic label is used.
                if( _i != -1
                && !(skill_data_tbl[app.have_item_list[_i]][8] == KEY_DIR_8 && living_chr_get( app, 0) == app.btl_ply_max)
                && !(skill_data_tbl[app.have_item_list[_i]][8] == 117 && !app.btl_esc_flg)){
                    	int it_ki;
                        
                        // it_ki starts as the character's btl_chr_bp_write value. It is switched
                        // to btl_chr_sp_write when the low three bits of
                        // skill_data_tbl[app.skillIdxSta][1] are zero. The cost check below reads
                        // app.skillIdxSta, not the list entry found at _i.
                        it_ki = app.btl_chr_bp_write[idx];
                        if((skill_data_tbl[app.skillIdxSta][1] & 0x7) == 0)  it_ki = app.btl_chr_sp_write[idx];
                        if( japan){
                            // skill_use_chk returning 0 adds the skill name. Any other result
                            // falls back to the generic Magic or Beat skill label.
                            if( skill_use_chk( app, kodou_no, app.skillIdxSta, it_ki, 1) == 0)  app.semi_auto_msg += skill_name_tbl[app.scr_hensu[992 + kodou_no]];
                            else  mei_flg = true;
                        }else{
                            if( skill_use_chk( app, kodou_no, app.skillIdxSta, it_ki, 1) == 0)  app.semi_auto_msg += e_skill_name_tbl[app.scr_hensu[992 + kodou_no]];
                            else  mei_flg = true;
                        }
                }else {
                    mei_flg = true;
                }
                if( mei_flg){
                    if( app.scr_hensu[984 + kodou_no] == 4){
                        if( japan) app.semi_auto_msg += "魔法";
                        else  app.semi_auto_msg += "Magic";
                    }else {
                        if( japan) app.semi_auto_msg += "ビートスキル";
                        else  app.semi_auto_msg += "Beat skill";
                    }
                }
            }
        }
    }

    void btl_cock_draw( gameSystem.GameLib app) {
    	int _i, type, wk, wx;
        // Row 0 holds eight (pattern, x, y) triples for the command buttons. Row 1 holds one
        // triple for the flee button. Patterns 160 and 161 sit on the left edge, and the others
        // lie at x 646 to 870 shifted by screen_ofx.
        int[][] cock_pos_tbl = {
            new int[] {
                        157, 870 +screen_ofx, 428+screen_ofy, 
                        100, 758 +screen_ofx, 428+screen_ofy, 
                        115, 646 +screen_ofx, 428+screen_ofy, 
                        161,  10 -screen_ofx, 492+screen_ofy, 
                         99, 870 +screen_ofx, 316+screen_ofy, 
                         98, 758 +screen_ofx, 316+screen_ofy, 
                        158, 646 +screen_ofx, 316+screen_ofy, 
                        160,  10 -screen_ofx, 402+screen_ofy
                       },
            new int[] { 159,  10 -screen_ofx, 181 - screen_ofy,},
        };

        // Bit 0x800 of app.cptDrw skips all drawing, including the full-screen key request at the
        // end for auto mode.
        if( (app.cptDrw & 0x800) != 0)      return;

        if( !app.btl_auto_flg){
            // Command menu for the actor at the head of btl_act_que_tbl. It is shown only in phase
            // 2, outside a combo and after the start movement has finished.
            if( app.btl_pha == 2 && app.bcombo_ply_flg == false && app.btl_start_mov == false){
              // Any of these flag bits, any of the three equipment checks, or status bit 0x8000
              // hides the menu and resets the slide step to 0.
              if( (app.btl_chr_flg2[app.btl_act_que_tbl[0]] & 0x900) == 0
              && chr_soubi_chk( app, app.btl_act_que_tbl[0], 86) == 0
              && (app.btl_chr_stat[app.btl_act_que_tbl[0]] & 0x8000) == 0
              && chr_soubi_chk( app, app.btl_act_que_tbl[0], 104) == 0
              && chr_soubi_chk( app, app.btl_act_que_tbl[0], 279) == 0){
                // The buttons are drawn only for a player character (index below btl_ply_max)
                // whose btl_chr_flg bit 4 is clear. The slide step below still advances for other
                // actors.
                if( app.btl_act_que_tbl[0] < app.btl_ply_max && (app.btl_chr_flg[app.btl_act_que_tbl[0]] & 4) == 0){
                    // btl_menu_move_time (0 to 3) slides the right-side parts outward by 129
                    // pixels per step, so they are shifted 387 pixels at step 3.
                    wx = app.btl_menu_move_time * 129;
                    // The formation and enemy-leader banners are drawn only while both message log
                    // timers are zero.
                    if( app.btl_msg_log_time == 0 && app.btl_msg_log_time2 == 0 ){
                        set_font_type2( KEY_DIR_6);
                        if( app.btl_jinkei_type > 0){
                            if( japan){
                                // The banner pattern is scaled to the text width plus 100 pixels,
                                // measured against a 184 pixel base. For example, text 268 pixels
                                // wide gives wk = 368 * 100 / 184 = 200, a 368 pixel banner that
                                // ends at 960 + screen_ofx.
                                wk = (str_getWidth( jinkei_setumei_tbl[app.btl_jinkei_type - 1]) + 100) * 100 / 184;
                                draw_ptn_sub( app,  243, 960 + screen_ofx - 184 * wk / 100 + wx, 96-screen_ofy, wk, 100, 0);
                                __setColor( app, 0xffffff);
                                _drawStringRight( jinkei_setumei_tbl[app.btl_jinkei_type - 1], 960+screen_ofx - KEY_DIR_10 + wx, 96 - screen_ofy + 4);
                            }else{
                                wk = (str_getWidth( e_jinkei_setumei_tbl[app.btl_jinkei_type - 1]) + 100) * 100 / 184;
                                draw_ptn_sub( app,  243, 960+screen_ofx - 184 * wk / 100 + wx, 96-screen_ofy, wk, 100, 0);
                                __setColor( app, 0xffffff);
                                _drawStringRight( e_jinkei_setumei_tbl[app.btl_jinkei_type - 1], 960+screen_ofx - KEY_DIR_10 + wx, 96 - screen_ofy + 4);
                            }
                        }
                        if( app.leader_kouka != -1){
                            if( japan){
                                wk = (str_getWidth( emy_leader_setumei_tbl[app.leader_kouka]) + 100) * 100 / 184;
                                // The leader banner is anchored at the left edge and slides left
                                // by wx, while the formation banner slides right.
                                draw_ptn_sub( app,  244, -screen_ofx - wx, 96-screen_ofy, wk, 100, 0);
                                __setColor( app, 0xffffff);
                                _drawString( emy_leader_setumei_tbl[app.leader_kouka], -screen_ofx + 4- wx, 96 - screen_ofy + 4);
                            }else{
                                wk = (str_getWidth( e_emy_leader_setumei_tbl[app.leader_kouka]) + 100) * 100 / 184;
                                draw_ptn_sub( app,  244, -screen_ofx - wx, 96-screen_ofy, wk, 100, 0);
                                __setColor( app, 0xffffff);
                                _drawString( e_emy_leader_setumei_tbl[app.leader_kouka], -screen_ofx + 4- wx, 96 - screen_ofy + 4);
                            }
                        }
                    }
                    // The semi-auto action label from semi_auto_msg_get gets a banner with the
                    // same width rule, placed at the lower left.
                    draw_ptn_sub( app,  244, 10-screen_ofx + 68 - wx, 492+screen_ofy+KEY_DIR_26, (str_getWidth( app.semi_auto_msg) +100) * 100 / 184, 100, 0);
                    __setColor( app, 0xffffff);
                    _drawString( app.semi_auto_msg, 10-screen_ofx + 68 + 4 - wx, 496+screen_ofy+KEY_DIR_26);
                    draw_ptn_sub( app,  284, 630+screen_ofx+wx, 304+screen_ofy, 200, 200, 0);
                    // wx is recomputed for each button because patterns 160 and 161 slide the
                    // opposite way at 109 pixels per step.
                    for( _i = 0; _i < 8; _i++){
                        type = 100;
                        wx = app.btl_menu_move_time * 129;
                        if( cock_pos_tbl[0][_i * 3] == 160 || cock_pos_tbl[0][_i * 3] == 161){
                            wx = app.btl_menu_move_time * 109 * -1;
                        }
                        // type 100 is full colour and KEY_DIR_ANA_ALL marks a dimmed button.
                        // Pattern 100 is dimmed by btl_chr_flg2 bit 0x2000000.
                        if( cock_pos_tbl[0][_i * 3] == 100){
                            if((app.btl_chr_flg2[app.btl_act_que_tbl[0]] & 0x2000000) != 0)   type = KEY_DIR_ANA_ALL;
                        }else if( cock_pos_tbl[0][_i * 3] == 115
                            && (app.scr_hensu[832 + app.scr_hensu[269 + app.btl_act_que_tbl[0]]] != 0
                            || app.scr_hensu[KEY_DIR_7] < 60
                            || (app.btl_chr_flg2[app.btl_act_que_tbl[0]] & 0x2000000) != 0)){
                            type = KEY_DIR_ANA_ALL;
                        }else if( cock_pos_tbl[0][_i * 3] == 99){
                            if( app.scr_flg[142] != 0 && app.scr_hensu[KEY_DIR_4] * 3 + app.scr_hensu[KEY_DIR_5] == 7)       type = KEY_DIR_ANA_ALL;
                        }else if( cock_pos_tbl[0][_i * 3] == 115){
                            if( app.scr_flg[142] != 0 && app.scr_hensu[KEY_DIR_4] * 3 + app.scr_hensu[KEY_DIR_5] == 10)       type = KEY_DIR_ANA_ALL;
                        }
                        // The button at selBtlBk during command sub-phase 0 uses the
                        // icade_col_par_get colour factor scaled by type. A dimmed selection
                        // therefore stays dimmed.
                        if( app.selBtlBk == _i && app.btl_com_pha == 0){
                            wk = cock_pos_tbl[0][_i * 3];
                            SprReqSub( shared_data.all_img[app.all_idx[wk]], cock_pos_tbl[0][_i * 3 + 1] + wx, cock_pos_tbl[0][_i * 3 + 2],
                                 app.all_ptn[wk * (4)],app.all_ptn[1 + wk * (4)],app.all_ptn[2 + wk * (4)],app.all_ptn[3 + wk * (4)], 0, 0, 100, 100, 0, -1, 0, 100,
                                 icade_col_par_get() * type / 100);
                        }else         {
                            wk = cock_pos_tbl[0][_i * 3];
                            SprReqSub( shared_data.all_img[app.all_idx[wk]], cock_pos_tbl[0][_i * 3 + 1] + wx, cock_pos_tbl[0][_i * 3 + 2],
                                 app.all_ptn[wk * (4)],app.all_ptn[1 + wk * (4)],app.all_ptn[2 + wk * (4)],app.all_ptn[3 + wk * (4)], 0, 0, 100, 100, 0, -1, 0, 100,
                                 type);
                        }
                        
                        // When the actor's scr_hensu[832 + slot] is nonzero, that number is drawn
                        // over button 115.
                        if( cock_pos_tbl[0][_i * 3] == 115 && app.scr_hensu[832 + app.scr_hensu[269 + app.btl_act_que_tbl[0]]] != 0){
                            __setColor( app, 0xffffff);
                            draw_kazu_str_sub( app, app.scr_hensu[832 + app.scr_hensu[269 + app.btl_act_que_tbl[0]]], 1, cock_pos_tbl[0][_i * 3 + 1] + wx + KEY_DIR_10, cock_pos_tbl[0][_i * 3 + 2] + KEY_DIR_11, 1, 8, KEY_DIR_SC_UP);
                        }
                        
                        // Each button's key region comes from b_key_tbl[0] and takes the size of
                        // the pattern just drawn.
                        sys_key_req( b_key_tbl[0][_i], cock_pos_tbl[0][_i * 3 + 1] + wx, cock_pos_tbl[0][_i * 3 + 2], get_ptn_width(app,wk), get_ptn_height(app,wk), 1, 2);
                    }
                    // The flee button slides left by wx. It is drawn highlighted while btl_com_pha
                    // is 1.
                    wx = app.btl_menu_move_time * 129;
                    if( app.btl_esc_flg ){
                        _i = 0;
            // 逃げるボタン
                        type = 100;
                        if( app.btl_com_pha == 1){
                            wk = cock_pos_tbl[1][_i * 3];
                            SprReqSub( shared_data.all_img[app.all_idx[wk]], cock_pos_tbl[1][_i * 3 + 1] - wx, cock_pos_tbl[1][_i * 3 + 2],
                                 app.all_ptn[wk * (4)],app.all_ptn[1 + wk * (4)],app.all_ptn[2 + wk * (4)],app.all_ptn[3 + wk * (4)], 0, 0, 100, 100, 0, -1, 0, 100,
                                 icade_col_par_get());
                        }else   {
                            wk = cock_pos_tbl[1][_i * 3];
                            SprReqSub( shared_data.all_img[app.all_idx[wk]], cock_pos_tbl[1][_i * 3 + 1] - wx, cock_pos_tbl[1][_i * 3 + 2],
                                 app.all_ptn[wk * (4)],app.all_ptn[1 + wk * (4)],app.all_ptn[2 + wk * (4)],app.all_ptn[3 + wk * (4)], 0, 0,100, 100, 0, -1, 0, 100,
                                 type);
                        }
                        sys_key_req( b_key_tbl[1][_i], cock_pos_tbl[1][_i * 3 + 1] - wx, cock_pos_tbl[1][_i * 3 + 2], get_ptn_width(app,wk), get_ptn_height(app,wk), 1, 2);
                    }

                    // At rest (step 0, not moving out) three key areas cover the screen regions
                    // around the menu. When fully slid out (step 3) one large KEY_DIR_15 area
                    // replaces them. Steps 1 and 2 register none.
                    if( app.btl_menu_move_time == 0){
                        if( app.btl_menu_move_set_flg == false){
                            sys_key_req(KEY_DIR_12, 80-screen_ofx, 0, 880+screen_ofx*2, 300, 1, 2);
                            sys_key_req(KEY_DIR_13, 80-screen_ofx, 300, 553+screen_ofx*2, 335, 1, 2);
                            sys_key_req(KEY_DIR_14, 633-screen_ofx, 520, 330+screen_ofx*2, 130, 1, 2);
                        }
                    }else if( app.btl_menu_move_time >= 3) {
                        sys_key_req(KEY_DIR_15, 80-screen_ofx, 0, 880+screen_ofx*2, 640, 1, 2);
                    }
                }
                // The slide step moves toward 0 when btl_menu_move_set_flg is false and toward 3
                // when it is true, one step per call.
                if( app.btl_menu_move_set_flg == false){
                    if( app.btl_menu_move_time != 0)                 app.btl_menu_move_time--;
                }else{
                    if( app.btl_menu_move_time < 3)                  app.btl_menu_move_time++;
                }
              }else{
                app.btl_menu_move_time = 0;
              }
            }else if( app.btl_pha == KEY_DIR_MOVE      // 戦闘から離脱イベント実行中
            ){
                // Flee confirmation window. Bit 1 of app.genFlg picks 0 or 1 for the window's
                // seventh argument.
                string[] ms = new string[2];
                if( japan) ms[0] = "戦闘から離脱しますか？";    else ms[0] = "Flee from battle?";
                ms[1] = "";
                if( japan)  sel_window_draw( app, 0, 205, ms, esc_ask_str, 2, ((app.genFlg & 1) == 0 ? 0 : 1), KEY_DIR_4, 0);
                else  sel_window_draw( app, 0, 205, ms, e_esc_ask_str, 2, ((app.genFlg & 1) == 0 ? 0 : 1), KEY_DIR_4, 0);
            }else if( app.btl_pha == 6
            || app.btl_pha == 7
            ){
				// In target phases 6 and 7, pattern 315 is drawn with key KEY_DIR_13 and joy
				// action 106 when tag_emy_chr_chg_chk is nonzero and either selBtl is 5 or selBtl
				// 4 uses a skill of kind 84 or 133.
				if( tag_emy_chr_chg_chk( app) != 0) {
                    if( app.selBtl == 5 || (app.selBtl == 4 &&
                       (skill_data_tbl[app.skillIdxSta][8] == 84 || skill_data_tbl[app.skillIdxSta][8] == 133)
                    ) ) {
                        draw_ptn( app, 315, 891+screen_ofx, 231+screen_ofy);
                        sys_key_req( KEY_DIR_13, 891+screen_ofx, 231+screen_ofy, 60, 60, 1, 2);
                        icase_joy_act_req(106, 1);
                    }
				}
            }
            if( app.btl_pha == 6){
                // The ally panel is scaled to btl_ply_max * 69 percent and shifted right by 112
                // pixels for each missing member. Two players give x offset 224 and width 138.
                draw_ptn_sub( app, 284, (508 + (4 - app.btl_ply_max) * 112) +screen_ofx, 304+screen_ofy, app.btl_ply_max * 69, 100, 0);
                int set_no;
                set_no = app.skillIdxSta;;
                for( _i = 0; _i < app.btl_ply_max; _i++){
                    type = 100;
                    // Allies are drawn in reverse, with character wx at x offset 224 - _i * 112.
                    // With four players, character 3 is at 224 and character 0 is at -112.
                    wx = app.btl_ply_max - 1 - _i;
                    wk = menu_bup_start_tbl[app.scr_hensu[269 + wx]];
                    //アイテムで味方に使う時はターゲットは味方、それ以外は敵
                    if( app.btl_com_dat == 3 && item_dat_tbl[app.have_item_list[app.itemIdx]][2] == KEY_DIR_25){
                        
                    }else if( app.btl_com_dat == 3 && (item_dat_tbl[app.have_item_list[app.itemIdx]][2] == 0x1b
                    || item_dat_tbl[app.have_item_list[app.itemIdx]][2] == KEY_DIR_14
                    )   ||
                    (app.btl_com_dat != 3 && skill_data_tbl[set_no][8] == KEY_DIR_8
                    ) ){
                       // Items of kind 0x1b or KEY_DIR_14, and non-item skills of kind KEY_DIR_8,
                       // dim living allies so that only downed ones stay selectable. Items of kind
                       // KEY_DIR_25 dim no one. Everything else dims downed allies.
                       if( app.btl_chr_hp[wx] > 0){       type = KEY_DIR_ANA_ALL;    }
                    }else{
                        if( app.btl_chr_hp[wx] <= 0){       type = KEY_DIR_ANA_ALL;    }
                    }
                    
                    // A selectable portrait that target_set_chk accepts is highlighted and gets
                    // cursor pattern 182, bobbing by app.curTim2.
                    if( type == 100 && target_set_chk( app, wx) != 0){
                        SprReqSub( shared_data.all_img[app.all_idx[wk]], 630+screen_ofx+KEY_DIR_SC_DN + (224 - _i*112), 326+screen_ofy,
                             app.all_ptn[wk * (4)],app.all_ptn[1 + wk * (4)],app.all_ptn[2 + wk * (4)],app.all_ptn[3 + wk * (4)], 0, 0, 68, 68, 0, -1, 0, 100,
                             icade_col_par_get());
                        draw_ptn_sub( app, 182, 630+screen_ofx+KEY_DIR_SC_DN + (224 - _i*112) + 20, 300+screen_ofy + app.curTim2, 100, 100, 0);
                    }else  {
                        SprReqSub( shared_data.all_img[app.all_idx[wk]], 630+screen_ofx+KEY_DIR_SC_DN + (224 - _i*112), 326+screen_ofy,
                             app.all_ptn[wk * (4)],app.all_ptn[1 + wk * (4)],app.all_ptn[2 + wk * (4)],app.all_ptn[3 + wk * (4)], 0, 0, 68, 68, 0, -1, 0, 100,
                             type);
                    }
                    // Only undimmed portraits get a key region, with code 0xe plus the character
                    // index.
                    if( type == 100)    sys_key_req( 0xe + wx, 630+screen_ofx + (224 - _i*112) - 10, 304+screen_ofy - 10, 112, 112, 1, 2);
                }
            }else if( app.btl_pha == 7){
                
                // Six enemy cells in three columns (_i / 2) and two rows (_i % 2). For example, _i
                // = 3 is column 1 (x offset 112) and row 1 (112 lower).
                draw_ptn_sub( app, 284, 630+screen_ofx, 304+screen_ofy, 200, 200, 0);
                for( _i = 0; _i < 6; _i++){
                    type = 100;
                    // A cell with no enemy or a defeated one shows placeholder pattern 314 and
                    // gets no key region.
                    wk = area_emy_idx_get( app, b_chk_area[_i]);
                    if( wk != -1 && app.btl_chr_hp[wk] > 0){
                        int tmp = 288 + app.btl_chr_img_no[wk];
                        int use_skill;
                        // The icon is pattern 288 + image number. Image numbers from KEY_DIR_8 up
                        // use boss_icon_tbl, and enemy numbers 340 to 345 use the previous pattern
                        // while kibako_open_chr_flg is false.
                        if( app.btl_chr_img_no[wk] >= KEY_DIR_8)                tmp = boss_icon_tbl[app.btl_chr_img_no[wk] - KEY_DIR_8];
                        else if(   app.btl_emy_no[wk - app.btl_ply_max] >= 340
                        && app.btl_emy_no[wk - app.btl_ply_max] < 346
                        && app.kibako_open_chr_flg[wk - app.btl_ply_max] == false)                   tmp = 288 + app.btl_chr_img_no[wk] - 1;        //箱に入ってる
                        use_skill = app.skillIdxSta;
                        
                        // The enemy is dimmed for an item with effect 4 to 6 on a non-size-2 enemy
                        // not at position 0. It is also dimmed when command 1 or a skill of range
                        // 5 fails btl_atk_chk. It is also dimmed for a skill of range 4 or 6 under
                        // a command other than 1, on a non-size-2 enemy not at position 0.
                        if( (app.btl_com_dat == 3 && app.btl_chr_size[wk] != 2 && 4 <= item_effect_no_tbl[app.have_item_list[app.itemIdx]][1]
                                 && item_effect_no_tbl[app.have_item_list[app.itemIdx]][1] <= 6 && app.btl_chr_pos[wk] != 0)
                            || ((app.btl_com_dat == 1 || skill_data_tbl[use_skill][3] == 5)
                                && btl_atk_chk( app, wk) == 0)
                            || (app.btl_com_dat != 1
                                && app.btl_chr_size[wk] != 2
                                && (skill_data_tbl[use_skill][3] == 4 || skill_data_tbl[use_skill][3] == 6)
                                && app.btl_chr_pos[wk] != 0)
                        ) {
                            type = KEY_DIR_ANA_ALL;
                        }
                        if( type == 100 && target_set_chk( app, wk) != 0){
                            SprReqSub( shared_data.all_img[app.all_idx[tmp]], 630+screen_ofx + KEY_DIR_SC_DN + (224 - _i/2*112), (316+screen_ofy) +((_i % 2) * 112),
                                 app.all_ptn[tmp * (4)],app.all_ptn[1 + tmp * (4)],app.all_ptn[2 + tmp * (4)],app.all_ptn[3 + tmp * (4)], 0, 0, 100, 100, 0, -1, 0, 100,
                                 icade_col_par_get());
                            draw_ptn_sub( app, 182, 630+screen_ofx + KEY_DIR_SC_DN + (224 - _i/2*112) + 20, (290+screen_ofy) + ((_i % 2) * 112) + app.curTim2, 100, 100, 0);
                        }else {
                            SprReqSub( shared_data.all_img[app.all_idx[tmp]], 630+screen_ofx + KEY_DIR_SC_DN + (224 - _i/2*112), (316+screen_ofy) +((_i % 2) * 112),
                                 app.all_ptn[tmp * (4)],app.all_ptn[1 + tmp * (4)],app.all_ptn[2 + tmp * (4)],app.all_ptn[3 + tmp * (4)], 0, 0, 100, 100, 0, -1, 0, 100,
                                 type);
                        }
                        // The key code is KEY_DIR_4 + 1 plus the cell's area offset from
                        // b_chk_area (area - 4).
                        if( type == 100)    sys_key_req( KEY_DIR_4 + 1 + (b_chk_area[_i] - 4), 630+screen_ofx + (224 - _i/2*112) - 10, (304+screen_ofy)+(_i % 2) * 112 - 10, 112, 112, 1, 2);
                    }else {
                            draw_ptn( app, 316-2, 630+screen_ofx + KEY_DIR_SC_DN + (224 - _i/2*112), (316+screen_ofy)+(_i % 2) * 112);
                    }
					// Overlay pattern 211 + _i is drawn on every cell, occupied or empty.
					draw_ptn( app, 211 + _i, 630+screen_ofx + KEY_DIR_SC_DN + (224 - _i/2*112) + KEY_DIR_26, (316+screen_ofy) +(_i % 2) * 112 + KEY_DIR_26);
                }
            }
        }
		// In auto mode the whole screen is one KEY_DIR_4 key region. It is requested even when the
		// menu above was skipped.
		if( app.btl_auto_flg== true)		    sys_key_req( KEY_DIR_4, -screen_ofx, -screen_ofy, screen_width, screen_height, 1, 2);
    }

    void btl_moji_disp( gameSystem.GameLib app) {
        // Nothing is drawn or advanced while the result screen has started.
        if (!app.result_start_flg) {
            set_font_type2(KEY_DIR_6);
            // The message log is drawn, then its control step runs, once per call.
            btl_msg_log_draw(app);
            btl_msg_log_ctrl(app);
            if (app.moji_time != 0) {
                setFont(0, KEY_DIR_10);
                // While btl_moji_flg has the SYS_KEY_BUTTON_OFF bit, the target name is drawn for
                // the chosen item's effect range (command 3) or the skill's range.
                if ((app.btl_moji_flg & SYS_KEY_BUTTON_OFF) != 0) {
                    if (app.btl_com_dat == 3) {
                        skill_target_name_draw(app, item_effect_no_tbl[app.have_item_list[app.itemIdx]][1]);
                    } else {
                        skill_target_name_draw(app, skill_data_tbl[app.skillIdxSta][3]);
                    }
                }
                // moji_time counts down once per call, and reaching zero clears btl_moji_flg.
                app.moji_time--;
                if (app.moji_time <= 0) {
                    app.moji_time = 0;
                    app.btl_moji_flg = 0;
                }
                // Auto mode caps the remaining time at 4 unless a conversation or the
                // non-acceleration flag is active. A value of 30 becomes 29 and then is capped to
                // 4, so the text ends after five calls in total.
                if (app.btl_auto_flg && !app.kaiwa_flg && !app.auto_moji_non_kasoku_flg && app.moji_time > 4) {
                    app.moji_time = 4;
                }
            }
        }
    }
}
