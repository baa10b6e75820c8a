/*
 * Moves one character a single frame, and also swaps a dice character's image through a pattern
 * table. gctrl_gchr_move takes a direction code and a speed. It snaps the target to the grid of 60
 * / cel_move_cnt units and checks walls. When blocked it tries a slide via chr_nuru_move_chk and
 * checks for characters at the target. It then either commits the move through gctrl_gchr_move_add
 * or handles the blocked case: jumps, pitfalls, mirrors, talking to NPCs and pushing levers.
 * touch_mov_cel_chk decides whether the player's start position is first snapped to whole
 * KEY_DIR_16 cells. All state lives in the GameLib arrays indexed by character number, where
 * indices below 2 are the player characters.
 */
using UnityEngine;

public partial class gameSystem {

	/// <summary>
	/// Maps the character's current image to its next dice image. The row is gchr_spc minus 5 and
	/// the column is gchr_image_num minus 93. For example, image 95 reads column 2 of the row.
	/// </summary>
	private void sai_change_set(GameLib app, int num) {
	    int type;
	    int code;

	    type = app.gchr_spc[num] - 5;
	    code = app.gchr_image_num[num] - 93;
	    // A column outside the row, including images below 93, falls back to column 0, so the
	    // result is always an entry of that row.
	    if((code < 0) || (code >= saikoro_ptn_chg_tbl[type].Length)) {
	        code = 0;
	    }
	    app.gchr_image_num[num] = saikoro_ptn_chg_tbl[type][code];
	}

	/********************************************************/
	/*		移動セルチェック処理							*/
	/*		int	num
	 * 			キャラクタ番号								*/
	/*		int	movflg
	 * 			　0] 描画前チェック							*/
	/*			　1] 描画時チェック							*/
	/*			　2] 歩いた後のチェック						*/
	/*		戻り値	チェック結果							*/
	/*			　0] セルチェックしない						*/
	/*			　1] セルチェックする						*/
	/********************************************************/
	private int touch_mov_cel_chk ( GameLib app, int num, int movflg )
	{
	    // The result is 1 only when every player condition below holds; otherwise it stays 0.
	    int		ret = 0;	/*		戻り値	*/

	    /* カットシーン中 */
	    if ( ( app.sys_save [ KEY_DIR_14 ] ) != 0 )		return ( 0 );

	    /* プレイヤのみ */
	    if ( num < 2 && movflg != 4 && app.scr_msg_wait == 0 && app.ply_next_pos_x != -1 && app.ply_next_pos_y != -1 )
	    {
	        ret = 1;
	    }
	    return ( ret );
	}

	/********************* ＬＭ用処理 ***********************/

	/********************************************************/
	/*		キャラクタ　移動処理							*/
	/*		int	num
	 * 			キャラクタ番号								*/
	/*		sbyte	code
	 * 			入力キーコード								*/
	/*		short	movesize											*/
	/*		int	flg
	 * 			移動種別									*/
	/*		int	speed
	 * 			移動スピード　0は移動しない					*/
	/*		int	chrSiz
	 * 			キャラクタ幅　1＝キャラクタ幅分					*/
	/*		戻り値	なし										*/
	/********************************************************/
	private int gctrl_gchr_move ( GameLib app, int num, sbyte code, short movesize, int flg, int speed, int chrSiz )
	{
	    // ret is never changed below, so the method returns 0 on every path.
	    int ax, wx, wy, idx, nuruFlg, drawFlg, movFlg, ret, trace_flg, talk_num;
	    short ix, iy, ix1, iy1, ix2, iy2, ho_x, ho_y, zx, zy, offsetX, offsetY, new_x, new_y;
	    // gdir keeps the raw direction, including diagonals 4 to 7, for hit checks and slides.
	    // code is later reduced to 0 or 2 for diagonals.
	    sbyte gdir = code;
	    int nuru_cha_flg, nuru_adrs, cx;

	    ret = 0;
	    // Set to 2 only when a slide hits a wall at more than one step per frame, and passed to
	    // gctrl_gchr_move_add.
	    nuru_cha_flg = 0;
	    if ( num == 0 )
	    {
	        /* ラストマスで主人公が移動中にイベント条件を満たすと、主人公の画像が移動中のままになっていた */
	        /* のを直すため。 */
	        move_time_cnter_w = move_time_cnter;
	    }
	    drawFlg = 0;
	    /* キャラの下部が当たり判定を見る時はTRUE */
	    if ( ( app.gchr_flg [ num ] & 1032 ) != 0 )	drawFlg = 1;

	    /* 主人公フラグ */
	    if ( num < 2 )	player_move_flg = 1;

	    // zx starts at 0 and is reassigned only in the lever-push branch near the end, so every zx
	    // test before that branch sees 0.
	    zx = 0;

	    /* 行動が決まっていない場合また勝手に動かす */
	    if ( num < 2 && app.chr_ptn_lock_wait [ num ] == -1 ) {
	        // -1 marks a player with no pending pattern lock; a wait of 6 is started so the idle
	        // pattern resumes.
	        app.chr_ptn_lock_wait [ num ] = 6;
	    }

	    /* 主人公軌跡格納フラグ */
	    trace_flg = 0;

	    /*	マイナスの入力　ならば		*/
	    if ( code < 0 )
	    {
	        /*	停止状態				*/
	        if ( code == -2 )
	        {
	            // A code of -2 means stand still: speed and movesize become 0, so the move section
	            // below is skipped while facing is still kept.
	            movesize = 0;
	            speed = 0;
	        }
	        /*	直進状態（前Frameの方向）*/
	        code = app.gchr_old_move [ num ];
	        gdir = code;
	    }
	    // Stored before any adjustment, so gchr_spd holds the requested speed, or 0 for a stop.
	    app.gchr_spd [ num ] = (short)speed;		/* スピード */

	    /************************************************/
	    /*	現在の位置及び目標位置を取得			*/
	    /************************************************/
	    /*	このブロックの終わりでは					*/
	    /*	・ｘｙが現在の位置							*/
	    /*	・ｘｗｙｗが移動量による計算結果			*/
	    /*	（壁判定による修正は受けていない）			*/
	    /* 移動方向を設定 */
	    app.gchr_move_muki [ num ] = (sbyte)( code & KEY_DIR_1 );
	    /* 今の位置を取得 */
	    ix = app.gchr_x [ num ];
	    iy = app.gchr_y [ num ];

	    /* セルチェックする場合は位置をセルに合わせる */
	    if ( touch_mov_cel_chk ( app, num, 0 ) != 0 )
	    {
	        // The player then moves one whole KEY_DIR_16 cell, starting from the cell corner
	        // reached by truncating division.
	        movesize = KEY_DIR_16;
	        ix = (short)( ix / KEY_DIR_16 * KEY_DIR_16 );
	        iy = (short)( iy / KEY_DIR_16 * KEY_DIR_16 );
	    }

	    /* 移動先のモーションを見る */
	    idx = map_hit_get ( app, num, ( ix + KEY_DIR_16 ) / 60, ( iy + KEY_DIR_16 ) / 60 );

	    app.now_worp_hit = 0;
	    // Marks whether the controlled player stands on a warp, set when gctrl_ex_worp_hit_chk
	    // returns 0.
	    if(num == app.plyIdx && gctrl_ex_worp_hit_chk(app, num, ix, iy) == 0) {
	        app.now_worp_hit = 1;
	    }

	    /*	移動量									*/
	    ho_x = 0;
	    ho_y = 0;
	    // -1 means no slide target; chr_nuru_move_chk fills these in when a slide is possible.
	    app.nuru_xw = app.nuru_yw = -1;		/* ヌルルの新しい座標 */
	    nuruFlg = 0;

	    /* 移動しない場合 */
	    if ( speed == 0 || movesize == 0 ) {
	        // Either value being 0 zeroes both, so the later test `speed != 0` skips all movement.
	        movesize = 0;
	        speed = 0;
	    }
	    /*	通常のセル移動							*/
	    else if ( zx == 0 && flg != 4 && movesize == speed )
	    {
	        // When the step equals the speed, both are rounded up to a multiple of the grid step.
	        // For example, with cel_move_cnt 4 the step is 15, so 20 becomes (20+14)/15*15 = 30.
	        speed = movesize = (short)( ( movesize + 60 / cel_move_cnt - 1 ) / ( 60 / cel_move_cnt ) * ( 60 / cel_move_cnt ) );
	    }

	    /* スピードが移動す量と違った時はスピードを移動す量にアジャストする */
	    if ( app.move_masu_flg == 0 && flg != 4 && touch_mov_cel_chk ( app, num, 0 ) == 0 )
	    {
	        if ( speed % ( 60 / cel_move_cnt ) != 0 )
	        {
	            // movesize is the speed rounded up to the grid. Speed then becomes the frame count
	            // needed, and finally the per-frame amount. For example, with step 15 and speed
	            // 20: movesize 30, frames (30+19)/20 = 2, speed 30/2 = 15. Speed 0 takes the else
	            // branch, so no division by zero occurs here.
	            movesize = (short)( ( speed + 60 / cel_move_cnt - 1 ) / ( 60 / cel_move_cnt ) * ( 60 / cel_move_cnt ) );
	            speed = ( movesize + speed - 1 ) / speed;

	            speed = movesize / speed;
	        }
	        else
	        {
	            // Speed already on the grid, possibly 0, moves exactly that far.
	            movesize = (short)speed;
	        }
	    }

	    /*	移動方向決定							*/
	    /*	０：右　１：上　２：左　３：下　４：右上	*/
	    /*	５：左上　６：左下　７：右下						*/
	    if ( ( code & KEY_DIR_2 ) == 0 )
	    {
	        // The direction switch only runs when the KEY_DIR_2 bit of the code is clear.
	        if ( num < 2 )
	        {
	            /*	vCodeを保存								*/
	            app.ply_fmov_muki [ num ] = code;

	            /* 強制移動値を調整 */
	            if ( num == app.ply_sub_num && app.ply_spd_chg [ num ] != 0 && ( app.scr_hensu [ 1434 ] & 2 ) != 0 && ( app.scr_hensu [ 1434 ] & 128 ) != 0 ) {
	                movesize = app.ply_spd_chg [ num ];
	                speed = app.ply_spd_chg [ num ];
	            }
	        }

	        // Directions 0 right, 1 up, 2 left, 3 down, 4 to 7 diagonals. When snapping applies,
	        // the axis moving right or down rounds up to the step grid and every other axis rounds
	        // down. The result is the next grid line in the direction of travel.
	        switch ( code )
	        {
	            case 0:			/* 右 */
	                // ho_x and ho_y track the raw per-frame offset, separately from the snapped
	                // target.
	                ix += movesize;
	                ho_x += movesize;

	                if ( drawFlg != 0 || ( app.move_masu_flg == 2 && num < 2 ) || ( zx != 0 && num == app.plyIdx ) )
	                {
	                    ix = (short)( ( ix + 60 / cel_move_cnt - 1 ) / ( 60 / cel_move_cnt ) * ( 60 / cel_move_cnt ) );
	                    iy = (short)( iy / ( 60 / cel_move_cnt ) * ( 60 / cel_move_cnt ) );
	                }
	                break;

	            case 1:			/* 上 */
	                iy -= movesize;
	                ho_y -= movesize;

	                if ( drawFlg != 0 || ( app.move_masu_flg == 2 && num < 2 ) || ( zx != 0 && num == app.plyIdx ) )
	                {
	                    ix = (short)( ix / ( 60 / cel_move_cnt ) * ( 60 / cel_move_cnt ) );
	                    iy = (short)( iy / ( 60 / cel_move_cnt ) * ( 60 / cel_move_cnt ) );
	                }
	                break;

	            case 2:			/* 左 */
	                ix -= movesize;
	                ho_x -= movesize;

	                if ( drawFlg != 0 || ( app.move_masu_flg == 2 && num < 2 ) || ( zx != 0 && num == app.plyIdx ) )
	                {
	                    ix = (short)( ix / ( 60 / cel_move_cnt ) * ( 60 / cel_move_cnt ) );
	                    iy = (short)( iy / ( 60 / cel_move_cnt ) * ( 60 / cel_move_cnt ) );
	                }
	                break;

	            case 3:			/* 下 */
	                iy += movesize;
	                ho_y += movesize;

	                if ( drawFlg != 0 || ( app.move_masu_flg == 2 && num < 2 ) || ( zx != 0 && num == app.plyIdx ) )
	                {
	                    ix = (short)( ix / ( 60 / cel_move_cnt ) * ( 60 / cel_move_cnt ) );
	                    iy = (short)( ( iy + 60 / cel_move_cnt - 1 ) / ( 60 / cel_move_cnt ) * ( 60 / cel_move_cnt ) );
	                }
	                break;

	            case 4:			/* 右上 */
	                ix += movesize;
	                iy -= movesize;
	                ho_x += movesize;
	                ho_y -= movesize;
	                // Diagonals store only their horizontal part (0 or 2) in code. Facing and the
	                // committed old direction therefore never become diagonal.
	                code = 0;

	                if ( drawFlg != 0 || ( app.move_masu_flg == 2 && num < 2 ) || ( zx != 0 && num == app.plyIdx ) )
	                {
	                    ix = (short)( ( ix + 60 / cel_move_cnt - 1 ) / ( 60 / cel_move_cnt ) * ( 60 / cel_move_cnt ) );
	                    iy = (short)( iy / ( 60 / cel_move_cnt ) * ( 60 / cel_move_cnt ) );
	                }
	                break;

	            case 5:			/* 左上 */
	                ix -= movesize;
	                iy -= movesize;
	                ho_x -= movesize;
	                ho_y -= movesize;
	                code = 2;

	                if ( drawFlg != 0 || ( app.move_masu_flg == 2 && num < 2 ) || ( zx != 0 && num == app.plyIdx ) )
	                {
	                    ix = (short)( ix / ( 60 / cel_move_cnt ) * ( 60 / cel_move_cnt ) );
	                    iy = (short)( iy / ( 60 / cel_move_cnt ) * ( 60 / cel_move_cnt ) );
	                }
	                break;

	            case 6:			/* 左下 */
	                ix -= movesize;
	                iy += movesize;
	                ho_x -= movesize;
	                ho_y += movesize;
	                code = 2;

	                if ( drawFlg != 0 || ( app.move_masu_flg == 2 && num < 2 ) || ( zx != 0 && num == app.plyIdx ) )
	                {
	                    ix = (short)( ix / ( 60 / cel_move_cnt ) * ( 60 / cel_move_cnt ) );
	                    iy = (short)( ( iy + 60 / cel_move_cnt - 1 ) / ( 60 / cel_move_cnt ) * ( 60 / cel_move_cnt ) );
	                }
	                break;

	            case 7:			/* 右下 */
	                ix += movesize;
	                iy += movesize;
	                ho_x += movesize;
	                ho_y += movesize;

	                if ( drawFlg != 0 || ( app.move_masu_flg == 2 && num < 2 ) || ( zx != 0 && num == app.plyIdx ) )
	                {
	                    ix = (short)( ( ix + 60 / cel_move_cnt - 1 ) / ( 60 / cel_move_cnt ) * ( 60 / cel_move_cnt ) );
	                    iy = (short)( ( iy + 60 / cel_move_cnt - 1 ) / ( 60 / cel_move_cnt ) * ( 60 / cel_move_cnt ) );
	                }
	                code = 0;
	                break;
	        }
	    }
	    /* 移動する場合だけにする */
	    if ( num < 2 && app.ply_spd_chg [ num ] != 0 )
	    {
	        // A player speed change that is off the grid snaps the target up on both axes,
	        // whatever the direction.
	        if ( speed % ( 60 / cel_move_cnt ) != 0 )
	        {
	            ix = (short)( ( ix + 60 / cel_move_cnt - 1 ) / ( 60 / cel_move_cnt ) * ( 60 / cel_move_cnt ) );
	            iy = (short)( ( iy + 60 / cel_move_cnt - 1 ) / ( 60 / cel_move_cnt ) * ( 60 / cel_move_cnt ) );
	        }
	    }

	    // Only movesize changes here; ix and iy keep their values.
	    if ( movesize != speed && movesize % ( 60 / cel_move_cnt ) != 0 )
	    {
	        movesize = (short)( movesize / ( 60 / cel_move_cnt ) * ( 60 / cel_move_cnt ) );
	    }

	    /* 移動する量がマスにきっちり収まるかどうか */
	    movFlg = 1;
	    // A target between grid lines skips the wall check for this frame; the check happens once
	    // the character reaches a grid line.
	    if ( ix % ( 60 / cel_move_cnt ) != 0 || iy % ( 60 / cel_move_cnt ) != 0 ) {
	        movFlg = 0;
	    }

	    /* キャラの旧方向を保存 */
	    if ( ( app.gchr_flg [ num ] & 128 ) == 0 )
	    {
	        app.gchr_muki [ num ] = (sbyte)( code & KEY_DIR_1 );
	    }

	    /*	キー入力か、動く速度が０でないのなら以下処理	*/
	    if ( ( code & KEY_DIR_2 ) == 0 && speed != 0 )
	    {
	        /* 移動先の当たり判定を見る */
	        if ( movFlg == 0 )
	        {
	            /* 移動量が滑らかな場合は今は当たり判定を見ない */
	            wx = 0;
	        }
	        else
	        {
	            /* 移動先の当たり判定を見る */
	            wx = mov_hit_chk ( app, num, ix, iy, gdir, 0 );

	            /* 当たり判定が有り、移動速度が１以上の時はセル移動量あたり判定を再チェック */
	            if ( speed > 60 / cel_move_cnt && idx > app.atrWlk [ KEY_DIR_8 ] && wx < app.atrWlk [ 1 ] ) {
	                ax = ( app.gchr_x [ num ] + nuru_chk_tbl [ gdir ] [ 0 ] [ 0 ] ) / ( 60 / cel_move_cnt ) * ( 60 / cel_move_cnt );
	                wy = ( app.gchr_y [ num ] + nuru_chk_tbl [ gdir ] [ 0 ] [ 1 ] ) / ( 60 / cel_move_cnt ) * ( 60 / cel_move_cnt );
	                wx = mov_hit_chk ( app, num, (short)ax, (short)wy, gdir, 0 );
	                if ( wx >= app.atrWlk [ 1 ] ) {
	                    // Bit 8192 is used from here on as a flag meaning stop and do not enter,
	                    // separate from the attribute values.
	                    wx = 8192;				/*	当たり	*/
	                }
	            }
	        }

	        /* 当たり判定が有る場合 */
	        if ( wx >= app.atrWlk [ 1 ] || ( wx & 8192 ) != 0 ) {
	            // A pending ply_hit_mst is consumed by one blocked frame, with no slide attempt.
	            if ( num == app.plyIdx && app.ply_hit_mst != 0 ) {
	                app.ply_hit_mst = 0;
	            }
	            /* 主人公が直線移動している時に移動量をみる。地面とイベント踏みの状態の時は常に止まる */
	            else if ( zx != 2 || num >= 2 ) {
	                /* 直線移動中は行わない */
	                if ( zx == 0 || num != app.plyIdx ) {
	                    // Returns nonzero when a slide around the obstacle exists. It also fills
	                    // nuru_xw, nuru_yw and nuru_vec.
	                    nuruFlg = chr_nuru_move_chk ( app, num, gdir, speed );

	                    if ( nuruFlg != 0 ) { /* ヌルル有り	*/
	                        // The slide is used only when the current ground attribute is at most
	                        // atrWlk[3] or above atrWlk[5]; otherwise movement stops for this
	                        // frame.
	                        if ( idx <= app.atrWlk [ 3 ] || idx > app.atrWlk [ 5 ] ) {
	                            /* ヌルルを補正 */
	                            if ( ( app.scr_hensu [ 1434 ] & KEY_DIR_SC_UP ) != 0 ) {
	                                // With the KEY_DIR_SC_UP bit set, the offsets are recomputed
	                                // from the slide target through ply_mov_add_get, rather than
	                                // the raw step.
	                                ho_x = (short)ply_mov_add_get ( app, app.nuru_xw - app.gchr_x [ num ], speed );
	                                ho_y = (short)ply_mov_add_get ( app, app.nuru_yw - app.gchr_y [ num ], speed );
	                            }
	                            ix = app.nuru_xw;
	                            iy = app.nuru_yw;
	                            /* 移動中ヌルルがぶつかった場合は１区切りを再移動する */
	                            if ( speed > 60 / cel_move_cnt && num < 2 && wx >= app.atrWlk [ 1 ] ) {
	                                nuru_cha_flg = 2;
	                            }

	                            // The slide direction becomes the added move direction, and the
	                            // facing too unless one of the bits in 1160 is set.
	                            app.move_add_muki = (sbyte)app.nuru_vec;
	                            if ( ( app.gchr_flg [ num ] & 1160 ) == 0 ) {
	                                app.gchr_muki [ num ] = (sbyte)( app.nuru_vec & 3 );
	                            }
	                            // 3 is below atrWlk[1] in the commit test; a slide result of 2
	                            // instead makes the frame a stop through bit 8192.
	                            wx = 3;
	                            if ( nuruFlg == 2 ) {
	                                wx = 8192;				/*	フレーム補正移動	*/
	                            }
	                        }
	                        else {
	                            /* なるころん処理は一旦停止 */
	                            wx = 8192;				/*	フレーム補正移動	*/
	                        }
	                    }

	                }
	            }
	        }

	        /* 移動先に敵キャラがいるかチェック */
	        if ( app.gchr_char_type [ num ] == 1 && app.gchr_move_type [ num ] != 14 && ( wx & 8192 ) == 0 ) {
	            nuru_adrs = gctrl_chr_idx_search ( app, num, ix, iy, 0 );
	            if ( nuru_adrs == SYS_KEY_BUTTON_ON || ( nuru_adrs != -1 && ( app.gchr_char_type [ nuru_adrs ] == ( 2 ) || app.gchr_char_type [ nuru_adrs ] == ( 9 ) || app.gchr_char_type [ nuru_adrs ] == ( 11 ) || app.gchr_char_type [ nuru_adrs ] == ( KEY_DIR_SC_UP ) ) ) ) {
	                wx = app.atrWlk [ 1 ];
	            }
	        }

	        /* 行き先に移動出来る場合 */
	        if ( ( ( wx & 8192 ) == 0 || flg == 2 || app.gchr_char_type [ num ] == ( 2 ) || app.gchr_char_type [ num ] == ( 9 ) || app.gchr_char_type [ num ] == ( 11 ) || app.gchr_char_type [ num ] == ( KEY_DIR_SC_UP ) ) ) {
	            // Commits the move when the target is open, when gchr_flg bit 262144 is set, or
	            // when flg is 3.
	            if ( wx < app.atrWlk [ 1 ] || ( app.gchr_flg [ num ] & 262144 ) != 0 || flg == 3 ) {
	                /* 主人公の移動する前の座標を保存（足元の新しい場面時に使用）*/
	                if ( app.gchr_move_type [ num ] == 0 && app.plyIdx == num ) {
	                    // Saves old and new player positions for the controlled player with move
	                    // type 0, and requests a trace after the move.
	                    app.ply_old_x = app.gchr_x [ num ];
	                    app.ply_old_y = app.gchr_y [ num ];
	                    app.ply_now_x = ix;
	                    app.ply_now_y = iy;

	                    trace_flg = 1;
	                }

	                /* 浮島なら足場を保存 */
	                if ( app.gchr_move_type [ num ] == 5 ) {
	                    // Move type 5 records its current floor before moving and updates it with
	                    // mov_flor_think after.
	                    mov_flor_hit_chk ( app, num, app.gchr_x [ num ], app.gchr_y [ num ], 0 );
	                }

	                // The target goes into gchr_object_x and gchr_object_y; gctrl_gchr_move_add
	                // then advances the position toward it.
	                app.gchr_old_move [ num ] = code;
	                app.gchr_object_x [ num ] = ix;
	                app.gchr_object_y [ num ] = iy;

	                chr_height_set ( app, num );			/*	高さ制定	*/

	                gctrl_gchr_move_add ( app, num, nuru_cha_flg, -1 );

	                if ( app.gchr_move_type [ num ] == 5 ) {
	                    mov_flor_think ( app, num, ix, iy );
	                }
	            }
	            /* 落とし穴の時は移動先の座標を決め打ち */
	            else if ( app.gchr_move_type [ num ] == 10 ) {
	                nuruFlg = app.gchr_move_muki [ num ];
	                // Pitfall: steps 60 units at a time opposite to the move direction while
	                // hit_chk stays below atrWlk[2]. The character is then placed directly at the
	                // last open spot.
	                gdir = (sbyte)( nuruFlg + 2 & 3 );
	                offsetX = app.gchr_object_x [ num ];
	                offsetY = app.gchr_object_y [ num ];
	                while ( hit_chk ( app, offsetX, offsetY, gdir, 60 ) < app.atrWlk [ 2 ] ) {
	                    offsetX = app.hitX;
	                    offsetY = app.hitY;
	                }
	                app.gchr_x [ num ] = app.gchr_object_x [ num ] = offsetX;
	                app.gchr_y [ num ] = app.gchr_object_y [ num ] = offsetY;

	                // genCnt receives the index of any character at the landing spot, or -1.
	                app.genCnt = gctrl_chr_idx_search ( app, num, offsetX, offsetY, 1 );
	            }
	            /* 鏡はモーション反転 */
	            else if ( app.gchr_move_type [ num ] == 11 ) {
	                // Mirror: adds 2 modulo 4, reversing the move direction.
	                app.gchr_move_muki [ num ] = (sbyte)( ( app.gchr_move_muki [ num ] + 2 ) & ( 0x03 ) );
	            }
	            /* 上画面乗り移り */
	            else if ( app.gchr_move_type [ num ] == KEY_DIR_SC_UP ) {
	                app.gchr_flg [ num ] |= KEY_DIR_2;
	                app.map_rewrite_flg = 1;
	            }
	            /* 上画面乗り移り結界解除 */
	            else if ( app.gchr_move_type [ num ] == KEY_DIR_SC_DN ) {
	                // This path turns the character into a plain type 1 with 0 HP and clears bits
	                // 0x02000080, the same reset used in the blocked branch below.
	                app.gchr_atr_type [ num ] = 2;
	                app.gchr_move_type [ num ] = 1;
	                app.gchr_hp [ num ] = 0;
	                app.gchr_flg [ num ] &= ~ ( int ) ( 0x02000080 );
	            }
	            else
	            {
	                // The stop counter counts blocked frames and stops at 80.
	                if ( app.gchr_stp_cnt [ num ] < 80 ) {
	                    app.gchr_stp_cnt [ num ] += 1;
	                }

	                /* 主人公だけジャンプ開始 */
	                if ( num == app.plyIdx ) {
	                    app.movKey = 0;
	                    if ( app.worpWalk != 0 )
	                    {
	                        // While warp walking, a blocked step ends the walk with value 1 and
	                        // sets bit 4 of the walk-end flags.
	                        app.worpWalkOld = app.worpWalk = 1;
	                        app.player_walk_end_flg |= 4;
	                    }
	                    /* ジャンプ中はジャンプしない */
	                    else if ( ( ( app.scr_hensu [ 1434 ] & KEY_DIR_2 ) ) == 0 ) {
	                        // ply_jmp_cnt must exceed 1 before a jump is tried. From 0 this takes
	                        // two blocked frames of counting, and the third tries a jump in the
	                        // current facing.
	                        if ( app.ply_jmp_cnt > ( 1 ) ) {
	                            cx = app.gchr_muki [ num ] & 3;
	                            app.ply_jmp_cnt = 0;			/* ジャンプ指定フレームカウント */
	                            if ( ply_jump_chk ( app, ix, iy, (sbyte)cx ) > 0 )
	                            {
	                                app.gchr_muki [ num ] = (sbyte)cx;
	                                app.scr_hensu [ 1434 ] |= KEY_DIR_2;		/* ジャンプ開始 */
	                                // The jump flag set here is the bit that later blocks talking;
	                                // ply_status_init and ply_act_init then start action 10.
	                                app.gchr_flg [ num ] |= USER_KEY_BUTTON_MAX;			/* ジャンプ移動中フラグを見る	*/
	                                if ( ( app.scr_hensu [ 1434 ] & 4 ) != 0 ) {
	                                    app.gchr_muki [ app.ply_act_num ] = app.gchr_move_muki [ app.ply_act_num ] = app.gchr_muki [ num ];
	                                }
	                                app.ply_sub_jmp_vec = app.gchr_muki [ num ];
	                                ply_status_init ( app );
	                                ply_act_init ( app, app.plyIdx, 10 );
	                            }
	                        }
	                        else {
	                            app.ply_jmp_cnt++;
	                        }
	                    }
	                }
	                /* 自分が死んでいた場合はイベント踏みのモーションをとく */
	                else if ( ( app.gchr_flg [ num ] & 16777216 ) != 0 ) {
	                    // Defeated characters restart their out counter unless move type 9 or
	                    // gchr_flg bit 67108864 applies, and then drop the defeated and related
	                    // flags.
	                    if ( app.gchr_move_type [ num ] != ( 9 ) && ( app.gchr_flg [ num ] & 67108864 ) == 0 ) {
	                        app.gchr_out_cnt [ num ] = KEY_DIR_2;
	                    }
	                    app.gchr_flg [ num ] &= ~ ( int ) ( 0x05080040 );			/* 表示 戦闘不能なし 上に乗らない */
	                    app.gchr_dam_acm [ num ] = 0;
	                    app.mst_mov_typ [ num ] = 0;			/*主人公にタックルしない	*/
	                }
	            }
	        }
	        /* 行き先に移動出来ない場合 */
	        else if ( app.gchr_hp [ num ] > 0 ) {
	            if ( app.gchr_stp_cnt [ num ] < 80 ) {
	                app.gchr_stp_cnt [ num ] += 1;
	            }

	            /*	主人公か??														*/
	            if ( num == app.plyIdx ) {
	                app.movKey = 0;

	                // A stop flagged with bit 8192 cancels warp walking; a wall-value block does
	                // not.
	                if ( ( wx & 8192 ) != 0 && app.worpWalk > 0 ) {
	                    app.worpWalkOld = 0;
	                    app.worpWalk = 0;
	                }

	                /* 誰かにぶつかった場合は話す */
	                nuruFlg = ( nuruFlg == 2 ) ? app.nuru_vec : app.gchr_move_muki [ num ];
	                talk_num = talk_chk ( app, app.plyIdx, app.gchr_x [ app.plyIdx ], app.gchr_y [ app.plyIdx ], 
	                        (sbyte)nuruFlg, 1 );
	                // Interaction is skipped while the player is jumping or has bit 128 set.
	                if ( talk_num != -1 && ( app.gchr_flg [ app.plyIdx ] & ( USER_KEY_BUTTON_MAX + 128 ) ) == 0 ) {
	                    if ( app.gchr_char_type [ talk_num ] == ( 1 ) && app.gchr_hp [ talk_num ] > 0 ) {
	                        if ( num == 0 ) {
	                            /*	カットシーン中でない	*/
	                            if ( ( ( app.scr_hensu [ 1434 ] & KEY_DIR_SC_UP ) ) == 0 && char_atr_chk ( app, num, nuruFlg, talk_num ) ) {
	                            }
	                            else {
	                                /*	ジッと見ていない	*/
	                                if ( app.gchr_stp_cnt [ talk_num ] != 0 && app.gchr_out_cnt [ talk_num ] == 0 && app.gchr_move_type [ talk_num ] != ( 9 ) ) {
	                                    app.gchr_muki [ talk_num ] = (sbyte)( ( ( app.gchr_muki [ app.plyIdx ] + ( ( srnd ( app ) & 1 ) != 0 ? 1 : -1 ) ) & 3 ) );
	                                    app.gchr_flg [ talk_num ] |= 1024;
	                                    app.gchr_stp_cnt [ talk_num ] = 0;
	                                }
	                            }
	                        }
	                    }
	                    /*	主人公がレバーを引っ張る方向で移動中にレバーと重なっている	*/
	                    else if ( num == 0 && app.ply_efe_num < 0 && ( ( app.scr_hensu [ 1434 ] & KEY_DIR_SC_UP ) ) == 0 && app.gchr_move_muki [ 
	                    num ] < 4 && app.gchr_char_type [ talk_num ] == ( 4 ) && app.gchr_muki [ talk_num ] != 0 ) {
	                        // Pushing is limited to one lever at a time: pshChr is -1 when idle,
	                        // or the lever already being pushed.
	                        if ( app.pshChr == -1 || app.pshChr == talk_num ) { /*	押してないか、判定対象のレバーに対して押しているとき	*/
	                            // The lever moves at most one grid step per frame.
	                            if ( speed > 60 / cel_move_cnt ) speed = 60 / cel_move_cnt;

	                            ix1 = muki_pos_get ( app, 0, app.gchr_x [ talk_num ], code, speed );
	                            iy1 = muki_pos_get ( app, 1, app.gchr_y [ talk_num ], code, speed );
	                            /*	次の位置へ移動できる	*/
	                            wx = mov_hit_chk ( app, talk_num, ix1, iy1, code, 0 );
	                            // A blocked next position or a failed psh_chk releases the push,
	                            // resetting pshChr and pshCnt to -1.
	                            if ( wx >= app.atrWlk [ 1 ] || ( wx & 8192 ) != 0 || !psh_chk ( app, talk_num ) ) {
	                                if ( app.pshChr >= 0 )
	                                    app.pshChr = app.pshCnt = -1;	/*	もし対象外になったら解除	*/
	                            }
	                            else {
	                                // The lever aims one full cell ahead and the player aims one
	                                // cell ahead of itself. Both advance by the clamped speed this
	                                // frame.
	                                ix2 = muki_pos_get ( app, 0, app.gchr_x [ talk_num ], code, 60 );
	                                iy2 = muki_pos_get ( app, 1, app.gchr_y [ talk_num ], code, 60 );
	                                zx = muki_pos_get ( app, 0, app.gchr_x [ num ], code, 60 );
	                                zy = muki_pos_get ( app, 1, app.gchr_y [ num ], code, 60 );
	                                new_x = muki_pos_get ( app, 0, app.gchr_x [ num ], code, speed );
	                                new_y = muki_pos_get ( app, 1, app.gchr_y [ num ], code, speed );
	                                // For horizontal pushes (code 0 or 2) all y values take the
	                                // lever's y; for vertical pushes all x values take the lever's
	                                // x. Player and lever thus stay on the same line.
	                                if ( ( code & 1 ) == 0 ) {
	                                    new_y = iy2 = zy = iy1;
	                                }
	                                else {
	                                    new_x = ix2 = zx = ix1;
	                                }

	                                ply_trace ( app );

	                                if ( app.pshChr == -1 ) {
	                                    /*	音を鳴らす	*/
	                                    snd_req_sub ( app, 19, 1 );
	                                }
	                                app.player_walk_end_flg |= 2;
	                                app.gchr_old_move [ num ] = code;
	                                app.gchr_object_x [ num ] = zx;
	                                app.gchr_object_y [ num ] = zy;
	                                app.gchr_x [ num ] = new_x;
	                                app.gchr_y [ num ] = new_y;
	                                // The fractional move position is kept as 16.16 fixed point,
	                                // so it is reset from the new whole position.
	                                app.ply_fmov_x [ num ] = new_x * 65536;
	                                app.ply_fmov_y [ num ] = new_y * 65536;
	                                app.gchr_think_cnt [ num ] = 1;
	                                app.gchr_spd [ num ] = (short)speed;
	                                app.pshChr = talk_num;
	                                app.gchr_old_move [ app.pshChr ] = code;
	                                app.gchr_x [ app.pshChr ] = ix1;
	                                app.gchr_y [ app.pshChr ] = iy1;
	                                app.gchr_object_x [ app.pshChr ] = ix2;
	                                app.gchr_object_y [ app.pshChr ] = iy2;
	                                app.gchr_think_cnt [ app.pshChr ] = 1;
	                                app.gchr_spd [ app.pshChr ] = (short)speed;
	                                chr_height_set ( app, num );			/*	高さ制定	*/
	                                chr_height_set ( app, app.pshChr );
	                                if ( app.pshCnt < 0 ) {
	                                    if ( speed > 0 ) {
	                                        // pshCnt is the number of frames one cell takes. For
	                                        // example, speed 15 gives 60/15 = 4 frames, and never
	                                        // fewer than 1.
	                                        app.pshCnt = 60 / speed;
	                                    }
	                                    if ( app.pshCnt < 1 ) app.pshCnt = 1;
	                                }
	                            }
	                        }
	                        else {
	                            if ( app.pshChr >= 0 )
	                                app.pshChr = app.pshCnt = -1;	/*	もし対象外になったら解除	*/
	                        }
	                    }
	                }
	            }
	            /* プレイヤ以外が死んでいた場合処理 */
	            else if ( ( app.gchr_flg [ num ] & 16777216 ) != 0 ) {
	                if ( app.gchr_move_type [ num ] != ( 9 ) && ( app.gchr_flg [ num ] & 67108864 ) == 0 ) {
	                    app.gchr_out_cnt [ num ] = KEY_DIR_2;
	                }
	                app.gchr_flg [ num ] &= ~ ( int ) ( 0x05080040 );			/*	表示 戦闘不能なし 上に乗らない	*/
	                app.mst_mov_typ [ num ] = 0;			/*	主人公にタックルしない	*/
	            }
	            /* キャラの移動型は移動先で作動 */
	            else if ( app.gchr_move_type [ num ] >= 10 && app.gchr_move_type [ num ] <= KEY_DIR_SC_DN ) {
	                app.worp_on_flg = 1;
	                app.genCnt = gctrl_chr_idx_search ( app, num, ix, iy, 1 );
	                if ( ( app.genCnt ) != -1 ) {
	                    /* 敵に乗り上げた時は敵キャラが下になる */
	                    if ( ( app.gchr_char_type [ app.genCnt ] ) == ( 4 ) ) {
	                        app.gchr_move_type [ num ] = 1;
	                        app.gchr_hp [ num ] = 0;
	                        app.gchr_flg [ num ] &= ~ ( int ) ( 0x02000080 );
	                    }

	                    /* 敵が生きていた場合イベント処理 */
	                    if ( app.gchr_hp [ app.genCnt ] > 0 ) {
	                        // scr_hensu[11] passes the target index to the event check that
	                        // follows.
	                        app.scr_hensu [ 11 ] = (short)( app.genCnt );
	                        Scr_event_go_chk ( app, (short)num );
	                    }
	                }
	                /* ジャンプ穴結界解除 */
	                if ( app.gchr_move_type [ num ] == KEY_DIR_SC_DN ) {
	                    app.gchr_move_type [ num ] = 1;
	                    app.gchr_hp [ num ] = 0;
	                    app.gchr_flg [ num ] &= ~ ( int ) ( 0x02000080 );
	                }
	            }
	        }
	    }

	    // The player trace is added once per committed player move, after all other state is
	    // updated.
	    if ( trace_flg != 0 ) {
	        ply_trace ( app );	/* 主人公軌跡格納 */
	    }
	    return ( ret );
	}
}
