/*
 * Handles the battle presentation for the partial gameSystem class. It picks a battle background
 * from the player's field position and drives Unity Animation clips on the objects in
 * GSYS.cobj_data_obj, including the child attachments that go with each clip. It also restores
 * character colour, position and camera after effects, shows a zooming full-screen image, counts
 * surviving enemies and searches battle areas for targets. Three delayed-request queues
 * (obj_ani_end_req_dat, chr_ani_end_req, btl_obj_ani_req) each hold KEY_DIR_8 slots, and a slot
 * whose object field is -1 is free. The *_set and *_req2 methods fill these slots, and the
 * matching *_chk methods must be called once per tick to count down each wait and carry out the
 * request. btl_animation_gobj_set must fill GSYS.btl_ani_gobj before btl_animation_obj_chg can
 * show or hide anything.
 */
using UnityEngine;

public partial class gameSystem
{
    /// <summary>
    /// Returns btl_btbg_tbl[map_num] unless the change table applies. A change row is a list of
    /// groups, each written as a replacement value, then area indices, then -1. For example, with
    /// the row {5,0,2,-1,7,1,-1} and the player standing in scroll-stop area 1, the first group (0,
    /// 2) has no match and the second group does, so the method returns 7.
    /// </summary>
    private int btl_map_num_set(GameLib app, int map_num)
    {
        int map_num_wk;
        int cnt;
        int loop_flg;
        // 9999 marks "no area found". The idx < scr_stop_cnt test below relies on it being at
        // least as large as any area count.
        int idx = 9999;
        int ret;

        ret = btl_btbg_tbl[map_num];
        if (btl_btbg_chg_tbl[map_num][0] >= 0)
        {
            for (cnt = 0; cnt < app.scr_stop_cnt; cnt++)
            {

                // Each area is a half-open rectangle: x in [left, right) and y in [top, bottom).
                // The first matching area wins.
                if (app.gchr_x[app.plyIdx] >= app.scr_stop[cnt][0] && app.gchr_x[app.plyIdx] < app.scr_stop[cnt][2]
                    && app.gchr_y[app.plyIdx] >= app.scr_stop[cnt][1] && app.gchr_y[app.plyIdx] < app.scr_stop[cnt][3])
                {
                    idx = cnt;
                    break;
                }
            }
            if (idx < app.scr_stop_cnt)
            {
                loop_flg = 0;
                cnt = 0;
                while (cnt < btl_btbg_chg_tbl[map_num].Length)
                {
                    // The first value of a group is the replacement. cnt then walks the area
                    // indices until it has consumed the group's -1, which leaves cnt on the next
                    // group's replacement.
                    map_num_wk = btl_btbg_chg_tbl[map_num][cnt++];
                    while (btl_btbg_chg_tbl[map_num][cnt++] != -1)
                    {
                        if (btl_btbg_chg_tbl[map_num][cnt - 1] == idx)
                        {
                            loop_flg = -1;
                            break;
                        }
                    }
                    if (loop_flg == -1)
                    {
                        ret = map_num_wk;
                        break;
                    }
                }
            }
        }

        return ret;
    }
    //  --------------------------------------
    private void obj_ani_end_set2(GameLib app, int obj_idx, string ani_name, int wait)
    {
        int cnt;

        for (cnt = 0; cnt < KEY_DIR_8; cnt++)
        {
            if (app.obj_ani_end_req_dat[cnt, 0] == -1)
            {
                app.obj_ani_end_req_dat[cnt, 0] = obj_idx;
                app.obj_ani_end_req_dat[cnt, 1] = wait;
                app.obj_ani_end_req_name[cnt] = ani_name;
                break;
            }
        }
    }


    //  --------------------------------------
    private void obj_ani_end_set_chk(GameLib app)
    {
        int cnt;

        for (cnt = 0; cnt < KEY_DIR_8; cnt++)
        {
            if (app.obj_ani_end_req_dat[cnt, 0] != -1)
            {
                if (app.obj_ani_end_req_dat[cnt, 1] == 0)
                {
                    if (GSYS.cobj_data_obj[app.obj_ani_end_req_dat[cnt, 0]] != null)
                    {
                        GSYS.cobj_data_obj[app.obj_ani_end_req_dat[cnt, 0]].GetComponent<Animation>().Stop(app.obj_ani_end_req_name[cnt]);
                    }
                    app.obj_ani_end_req_dat[cnt, 0] = -1;
                    app.obj_ani_end_req_dat[cnt, 1] = 0;
                    app.obj_ani_end_req_name[cnt] = string.Empty;
                }
                else
                {
                    app.obj_ani_end_req_dat[cnt, 1]--;
                }
            }
        }
    }

	//  --------------------------------------
	private int motion_chg_chk( GameLib app, int idx, int mmode )
	{
		return mmode;
	}

	//  --------------------------------------
	private void chr_ani_chg_chk(GameLib app)
	{
		int idx;
		int i;
		int cnt;
		int g_idx;
		int retry;

		for ( cnt = 0; cnt < app.btl_ply_max; cnt ++ )
		{
			// The object index for a battle player is read from scr_hensu[269 + slot], not from
			// the slot number itself.
			g_idx = app.scr_hensu[269+cnt];
			idx = ( 0 + g_idx );
			if ( ( app.btl_chr_flg[cnt] & 4 ) == 0 && app.btl_chr_hp[cnt] > 0 )
			{
				if ( cobj_ani_type[idx] > 0 )
				{
					retry = 0;
					{
                        int len;

						// もし現在のキャラモーションと戦闘キャラモーションが違った場合は停止して戦闘キャラモーションを再生する
                        len = chk_ani_name_tbl_idx_list.Length;
                        for (i = 0; i < len; i++)
                        {
							if ( GSYS.cobj_data_obj[idx] && motion_chg_chk( app, cnt, chk_ani_name_tbl_idx_list[i] ) != cobj_ani_type[idx] )
							{
								GSYS.cobj_data_obj[idx].GetComponent<Animation>().Stop(anime_name_tbl[motion_chg_chk(app, cnt, chk_ani_name_tbl_idx_list[i])]);
								// retry grows for every differing list entry that has an object,
								// whether or not that clip was playing.
								retry ++;
							}
						}
					}

                    if (retry > 0 || (GSYS.cobj_data_obj[idx] && !GSYS.cobj_data_obj[idx].GetComponent<Animation>().IsPlaying(anime_name_tbl[cobj_ani_type[idx]])) )
                    {
						btl_obj_animation_req( idx, anime_name_tbl[cobj_ani_type[idx]], 0, 0 );
                    }
				}
			}
		}
	}




    /// <summary>
    /// Stops the named clip at once if the object exists. The overload below schedules the same
    /// stop after a delay.
    /// </summary>
    private void obj_ani_end_set(GameLib app, int obj_idx, string ani_name)
    {


        if (GSYS.cobj_data_obj[obj_idx] != null)
        {
            GSYS.cobj_data_obj[obj_idx].GetComponent<Animation>().Stop(ani_name);
        }
    }



    //  --------------------------------------
    private void obj_ani_end_chk(GameLib app)
    {
        int cnt;

        for (cnt = 0; cnt < KEY_DIR_8; cnt++)
        {
            if (app.chr_ani_end_req[cnt, 0] != -1)
            {
                if (app.chr_ani_end_req[cnt, 2] != 0)
                {
                    app.chr_ani_end_req[cnt, 2]--;
                }
                else 
                {
                    obj_ani_end_set(app, app.chr_ani_end_req[cnt, 1], anime_name_tbl[app.chr_ani_end_req[cnt, 0]]);

                    app.chr_ani_end_req[cnt, 0] = -1;
                    app.chr_ani_end_req[cnt, 1] = app.chr_ani_end_req[cnt, 2] = 0;
                }
            }
        }
    }
    //  --------------------------------------
    private void obj_ani_end_set(GameLib app, int no, int obj_idx, int wait)
    {   
        int cnt;

        for (cnt = 0; cnt < KEY_DIR_8; cnt++)
        {
            if (app.chr_ani_end_req[cnt, 0] == -1)
            {
                app.chr_ani_end_req[cnt, 0] = (sbyte)no;
                app.chr_ani_end_req[cnt, 1] = (sbyte)obj_idx;
                app.chr_ani_end_req[cnt, 2] = (sbyte)wait;

                //  モーションタイプが一致する場合は削除する
                if (cobj_ani_type[obj_idx] == no)
                {
                    cobj_ani_type[obj_idx] = 0;
                }
                break;
            }
        }
    }

	//  --------------------------------------
	private void btl_chr_pos_reset( GameLib app, int idx, int mode, float ofsx, float sx, float sy, float sz )
	{
		// キャラの位置を覚える
		M_postTranslate2( 0 + app.scr_hensu[269+idx], app.btl_chr_pos_dat[idx, 0] + ofsx, app.btl_chr_pos_dat[idx, 1], app.btl_chr_pos_dat[idx, 2] );

		// A nonzero btl_chr_vector mirrors the character by negating its x scale.
		if( app.btl_chr_vector[idx] != 0 )
		{
			// キャラの向きを覚える
			M_postScale( 0 + app.scr_hensu[269+idx], sx * -1, sy, sz );
		}
		else
		{
			M_postScale( 0 + app.scr_hensu[269+idx], sx, sy, sz );
		}
	}	
	
	//  --------------------------------------
	private void btl_obj_animation_req_clear( GameLib app, int obj_idx )
	{
		int cnt;

		for( cnt = 0; cnt < KEY_DIR_8; cnt ++ )
		{
			if( app.btl_obj_ani_req[cnt].obj_idx == obj_idx )
			{
				app.btl_obj_ani_req[cnt].obj_idx = -1;
				app.btl_obj_ani_req[cnt].mode = 0;
				app.btl_obj_ani_req[cnt].wait = 0;
				app.btl_obj_ani_req[cnt].fade_time = 0;
                app.btl_obj_ani_req[cnt].ani_name = string.Empty;
			}
		}
	}


	//  --------------------------------------
	private void btl_obj_animation_req2( GameLib app, int obj_idx, string ani_name, float fade_time, int mode, int wait )
	{
		int cnt;

		for( cnt = 0; cnt < KEY_DIR_8; cnt ++ )
		{
			if( app.btl_obj_ani_req[cnt].obj_idx == -1 )
			{
				app.btl_obj_ani_req[cnt].obj_idx = obj_idx;
				app.btl_obj_ani_req[cnt].mode = mode;
				app.btl_obj_ani_req[cnt].wait = wait;
				app.btl_obj_ani_req[cnt].fade_time = fade_time;
				app.btl_obj_ani_req[cnt].ani_name = ani_name;
				break;
			}
		}
	}

	//  --------------------------------------
	private void btl_obj_animation_chk( GameLib app )
	{
		int cnt;

		for( cnt = 0; cnt < KEY_DIR_8; cnt ++ )
		{
			if( app.btl_obj_ani_req[cnt].obj_idx != -1 )
			{
				if( app.btl_obj_ani_req[cnt].wait == 0 )
				{
					btl_obj_animation_req( app.btl_obj_ani_req[cnt].obj_idx, app.btl_obj_ani_req[cnt].ani_name, app.btl_obj_ani_req[cnt].fade_time, app.btl_obj_ani_req[cnt].mode );

					app.btl_obj_ani_req[cnt].obj_idx = -1;
					app.btl_obj_ani_req[cnt].mode = 0;
					app.btl_obj_ani_req[cnt].wait = 0;
					app.btl_obj_ani_req[cnt].fade_time = 0;
					app.btl_obj_ani_req[cnt].ani_name = string.Empty;
				}
				else
				{
					app.btl_obj_ani_req[cnt].wait --;
				}
			}
		}
	}

	//  --------------------------------------
	private int btl_chr_ani_name_idx_get( string ani_name )
	{
		int cnt;
		int len;
		int ret = 0;
		
		for( len = anime_name_tbl.Length, cnt = 0; cnt < len; cnt ++ )
		{
			if( string.Compare( ani_name, anime_name_tbl[cnt] ) == 0 )
			{
				ret = cnt;
			}
		}

		return ret;
	}

	//  --------------------------------------
	private void btl_animation_gobj_set( int chr_idx )
	{
		int idx;
		
		idx = (0 + chr_idx);
		
		if( GSYS.cobj_data_obj[idx] && GSYS.cobj_data_obj[idx] )
		{
            Transform[] childs = GSYS.cobj_data_obj[idx].GetComponentsInChildren<Transform>();

            int cntx, cnty;
            int len;
            len = childs.Length;
            for (cntx = 0; cntx < len; cntx++)
            {
                for (cnty = 0; cnty < 11; cnty++)
                {
                    if (string.Compare(childs[cntx].gameObject.name, "cha0" + idx + anime_obj_name[cnty]) == 0)
                    {
                        // If two children match the same suffix, the later one in the hierarchy
                        // overwrites the earlier one.
                        GSYS.btl_ani_gobj[idx, cnty] = childs[cntx].gameObject;
                        break;
                    }
                }
            }
		}
	}
	
	//  --------------------------------------
	private void btl_animation_gobj_clear( int chr_idx )
	{
		int idx;
		int cnt;
		
		idx = (0 + chr_idx);
		
		for( cnt = 0; cnt < 11; cnt ++ )
		{
			if( GSYS.btl_ani_gobj[idx, cnt] != null )
			{
				GSYS.btl_ani_gobj[idx, cnt] = null;
			}
		}
	}
	
	//  --------------------------------------
	public void btl_animation_obj_chg_sub( int obj_idx, string anime_name )
    {
	
        if(8>obj_idx)
		{
			btl_animation_obj_chg(obj_idx, btl_chr_ani_name_idx_get(anime_name));
		}
	}
	
	//  --------------------------------------
	private void btl_animation_obj_chg( int obj_idx, int anime_idx )
	{
		int cnt;
		
		if( GSYS.cobj_data_obj[obj_idx] != null )
		{
			for( cnt = 0; cnt < 11; cnt ++ )
			{
				if( GSYS.btl_ani_gobj[obj_idx, cnt] != null )
				{
					if(anime_on_obj[(anime_idx * 4) + obj_idx] == cnt )
					{
						GSYS.btl_ani_gobj[obj_idx, cnt].SetActive( true );
					}
					else
					{
						GSYS.btl_ani_gobj[obj_idx, cnt].SetActive( false );
					
					}
				}
			}
		}
	}
	

	//  --------------------------------------
	private void btl_obj_animation_req( int obj_idx, string ani_name, float fade_time, int mode )
	{

		if( GSYS.cobj_data_obj[obj_idx] != null )
		{
			if( obj_idx < 8 )
			{
				btl_animation_obj_chg( obj_idx, btl_chr_ani_name_idx_get( ani_name ) );
			}
			if( mode == 0 )
			{
				GSYS.cobj_data_obj[obj_idx].GetComponent<Animation>().Play( ani_name );
			}
			else
			{
				if( mode == 2 )
				{
					GSYS.cobj_data_obj[obj_idx].GetComponent<Animation>().PlayQueued( ani_name, QueueMode.CompleteOthers );
				}
				else
				{
					if( mode == 3 )
					{
						GSYS.cobj_data_obj[obj_idx].GetComponent<Animation>().Blend( ani_name, 1, fade_time );
					}
					else if( mode == 4 )
					{
						GSYS.cobj_data_obj[obj_idx].GetComponent<Animation>().Rewind( ani_name );
					}
					else
					{
						GSYS.cobj_data_obj[obj_idx].GetComponent<Animation>().CrossFade( ani_name, fade_time );
					}
				}
			}
			// プレーヤーモーションを覚える
			GSYS.cobj_ply_motion_name[obj_idx] = ani_name;
		}
	}	
	
	//  --------------------------------------
	private void chr_btl_animation_all_stop( GameLib app, int chr, int non_ani_idx )
	{
		int cnt;

		for( cnt = 0; cnt < anime_name_tbl.Length; cnt ++ )
		{
			if( GSYS.cobj_data_obj[0 + chr] != null )
			{
				if( GSYS.cobj_data_obj[0 + chr].GetComponent<Animation>().IsPlaying( anime_name_tbl[cnt]) )
				{
					if( non_ani_idx == -1 || non_ani_idx != cnt )
					{
						GSYS.cobj_data_obj[0 + chr].GetComponent<Animation>().Stop( anime_name_tbl[cnt] );
					}
				}
			}
		}
	}	
	
	//  --------------------------------------
	private void btl_animation_req2( GameLib app, int chr, int ani_idx, float fade_time, int mode, int wait )
	{
		btl_obj_animation_req2( app, 0 + chr, anime_name_tbl[ani_idx], fade_time, mode, wait );

		if( GSYS.cobj_data_obj[0 + chr] != null )
		{
			// Only looping or ClampForever clips are recorded as the motion to return to. One-shot
			// clips leave the previous recorded motion in place.
			if( GSYS.cobj_data_obj[0 + chr].GetComponent<Animation>()[anime_name_tbl[ani_idx]].wrapMode == WrapMode.Loop || GSYS.cobj_data_obj[0 + chr].GetComponent<Animation>()[anime_name_tbl[ani_idx]].wrapMode == WrapMode.ClampForever )
			{
				// ループモーションか、固定モーションの場合
				cobj_ani_type[0 + chr] = (byte)ani_idx;
			}
		}
	}
	
	//  --------------------------------------
	private void btl_animation_req( int chr, int ani_idx, float fade_time, int mode )
	{
		btl_obj_animation_req( 0 + chr, anime_name_tbl[ani_idx], fade_time, mode );
	
		if( GSYS.cobj_data_obj[0 + chr] != null )
		{
			if( GSYS.cobj_data_obj[0 + chr].GetComponent<Animation>()[anime_name_tbl[ani_idx]].wrapMode == WrapMode.Loop || GSYS.cobj_data_obj[0 + chr].GetComponent<Animation>()[anime_name_tbl[ani_idx]].wrapMode == WrapMode.ClampForever )
			{
				// ループモーションか、固定モーションの場合
				cobj_ani_type[0 + chr] = (byte)ani_idx;
			}
		}
	}
	
	//  --------------------------------------
	private void btl_emy_animation_req( int chr, int ani_idx, float fade_time, int mode )
	{
		btl_obj_animation_req( 8 + chr, emy_anime_name_tbl[ani_idx], fade_time, mode );

		if( GSYS.cobj_data_obj[8 + chr] != null )
		{
			if( GSYS.cobj_data_obj[8 + chr].GetComponent<Animation>()[emy_anime_name_tbl[ani_idx]].wrapMode == WrapMode.Loop )
			{
				// ループモーションの場合
				cobj_ani_type[8 + chr] = (byte)ani_idx;
			}
		}
	}


	//  --------------------------------------
	/// <param name="idx">キャラの番号</param>
	/// <param name="mode">1の場合は位置情報だけを使う　2の場合はアニメーションも加味した位置情報</param>
	private void efe_pos_set( GameLib app, int idx, int mode )
	{
		if( idx < app.btl_ply_max )
		{
			// プレーヤー
			app.efe_pos[0] = (int)( (app.btl_chr_pos_dat[idx, 0] + app.btl_chr_pos[idx] * -0.5f) * 100 );
			app.efe_pos[1] = (int)( (app.btl_chr_pos_dat[idx, 1]) * 100 );
			app.efe_pos[2] = (int)( (app.btl_chr_pos_dat[idx, 2]) * 100 );

			if( mode == 2 && GSYS.cobj_data_obj[0 + app.scr_hensu[269+idx]] != null )
			{
				// アニメーションを含めた位置を取得する
				app.efe_pos[0] = (int)( GSYS.cobj_data_obj[0 + app.scr_hensu[269+idx]].transform.position.x * 100 );
				app.efe_pos[1] = (int)( GSYS.cobj_data_obj[0 + app.scr_hensu[269+idx]].transform.position.y * 100 );
				app.efe_pos[2] = (int)( GSYS.cobj_data_obj[0 + app.scr_hensu[269+idx]].transform.position.z * 100 );
			}
		}
		else
		{
			// モンスター
			app.efe_pos[0] = (int)(emy_pos_get( app, idx, app.btl_chr_area[idx] - 4, 0)*100);
			app.efe_pos[1] = (int)(emy_pos_get( app, idx, app.btl_chr_area[idx] - 4, 1)*100);
			app.efe_pos[2] = (int)((emy_pos_get( app, idx, app.btl_chr_area[idx] - 4, 2)+app.btl_chr_pos_ofsz[idx])*100);
		}
	}

	//  --------------------------------------
	/// <param name="mode">0は味方 1はモンスター 2は全員</param>
	private void btl_cha_alpha_reset( GameLib app, int mode )
	{
		int cnt;
		int min;
		int max;

		min = 0;
		max = app.btl_ply_max;
		if( mode == 1 )
		{
			min = app.btl_ply_max;
			max = app.btl_chr_max;
		}
		else if( mode == 2 )
		{
			max = app.btl_chr_max;
		}
		for( cnt = min; cnt < max; cnt ++ )
		{
			// Players are always restored. Enemies are restored only if they are alive or
			// non_jaaku_mon_chk returns nonzero.
			if( non_jaaku_mon_chk(app, cnt) != 0 || app.btl_chr_hp[cnt] > 0 || cnt < app.btl_ply_max )
			{
				g3d_col_set_chr( app, cnt, app.btl_chr_col[cnt, 0], app.btl_chr_col[cnt, 1], app.btl_chr_col[cnt, 2], 1.0f, 0 );
				// alpa値保存
				app.btl_chr_alpha[cnt] = 100;
			}
		}
	}

	//  --------------------------------------
	/// <summary>
	/// キャラの位置を復帰させる
	/// </summary>
	private void btl_alpha_pos_reset( GameLib app )
	{
		int cnt;

		// プレーヤーの表示、非表示処理
		for( cnt = 0; cnt < app.btl_ply_max; cnt ++ )
		{
			// This test is always true inside this loop.
			if ( cnt < app.btl_ply_max ) {
				if( ( app.btl_chr_flg[cnt] & 524288 ) == 0 ) {
					btl_chr_alpha_req_set( app, cnt, 100, 1, 0 );
				} else {
					btl_chr_alpha_req_set( app, cnt, 0, 1, 0 );
				}
			}
		}
		
		for( cnt = 0; cnt < app.btl_ply_max; cnt ++ )
		{		
			// btl_chr_alpha of 0 marks a hidden player, and hidden players are not moved.
			if( app.btl_chr_alpha[cnt] != 0 )
			{
				if( ( app.btl_chr_flg[cnt] & 16777216 ) == 0 )
				{
					// 暗転キャラには位置指定は行わない
					btl_chr_pos_reset( app, cnt, 1, app.btl_chr_pos[cnt] * -0.5f, app.btl_chr_scale[cnt, 0], app.btl_chr_scale[cnt, 1], app.btl_chr_scale[cnt, 2] );

					// チャージ攻撃中にカメラが回転してきた場合は、一緒に回転させる
					if( app.btl_efe_cam_roll_flg && cnt == app.btl_act_que_tbl[0])
					{
						// Rotation target 8 is used here. btl_cam_alpha_tra_reset uses 5 when it
						// undoes an attack rotation.
						btl_chr_rotate_req_set( app, cnt, new UnityEngine.Vector3( app.btl_chr_pos_dat[cnt, 3], app.btl_chr_pos_dat[cnt, 4], app.btl_chr_pos_dat[cnt, 5] ), 8, 0);
					}
				}
			}
		}
	}

	//  --------------------------------------
	/// <summary>
	/// キャラのalpha値を明示再セットする
	/// </summary>
	private void btl_alpha_pos_rreset( GameLib app )
	{
		int cnt;
		
		if( app.btl_gcam_type == 31 || app.btl_gcam_type == 36 || app.btl_gcam_type == 35 )
		{
			g3d_col_set_chr( app, app.btl_act_que_tbl[0], app.btl_chr_col[app.btl_act_que_tbl[0], 0], app.btl_chr_col[app.btl_act_que_tbl[0], 1], app.btl_chr_col[app.btl_act_que_tbl[0], 2], 1.0f, 0);
		}
		else
		{
			if( app.btl_pha == 6 )
			{
				// プレーヤーの表示、非表示処理
				for( cnt = 0; cnt < app.btl_ply_max; cnt ++ )
				{
					if ( app.btl_chr_alpha[cnt] != 0 )
					{
						if( (app.btl_chr_flg[cnt] & 524288 )== 0 )
						{
							g3d_col_set_chr( app, cnt, app.btl_chr_col[cnt, 0], app.btl_chr_col[cnt, 1], app.btl_chr_col[cnt, 2], 1.0f, 0 );
						}
						else
						{
							g3d_col_set_chr( app, cnt, app.btl_chr_col[cnt, 0], app.btl_chr_col[cnt, 1], app.btl_chr_col[cnt, 2], 0.0f, 0 );
						}

						if( ( app.btl_chr_flg[cnt] & 16777216 )== 0)
						{
							// 暗転キャラには位置指定は行わない
							btl_chr_pos_reset( app, cnt, 1, app.btl_chr_pos[cnt] * -0.5f, app.btl_chr_scale[cnt, 0], app.btl_chr_scale[cnt, 1], app.btl_chr_scale[cnt, 2] );

							// チャージ攻撃中にカメラが回転してきた場合は、一緒に回転させる
							if( app.btl_efe_cam_roll_flg && cnt == app.btl_act_que_tbl[0])
							{
								btl_chr_rotate_req_set( app, cnt, new UnityEngine.Vector3( app.btl_chr_pos_dat[cnt, 3], app.btl_chr_pos_dat[cnt, 4], app.btl_chr_pos_dat[cnt, 5] ), 8, 0);
							}
						}
					}
				}
			}
		}
	}
	
	//  --------------------------------------
	/// <param name="mode">0は通常モード　1はカメラ変更なし　2は次のカメラへ遷移</param>
	private void btl_cam_alpha_tra_reset( GameLib app, int mode )
	{
		int cnt;

		for( cnt = 0; cnt < app.btl_chr_max; cnt ++ )
		{
			// When btl_short_cut_num reaches KEY_DIR_2, enemies are left untouched here and in the
			// enemy loop below.
			if( app.btl_short_cut_num < KEY_DIR_2 || cnt < app.btl_ply_max )
			{
				// 敵、味方は通常は表示状態に戻し
				if ( ( app.btl_chr_flg[cnt] & 524288 ) == 0 && ( app.btl_chr_hp[cnt] > 0 || cnt < app.btl_ply_max) )
				{
					if( mode != 1 )
					{
						btl_chr_alpha_req_set( app, cnt, 100, 1, 0);
					}
					else
					{
						// Mode 1 re-sends each character's current alpha instead of forcing 100.
						btl_chr_alpha_req_set( app, cnt, app.btl_chr_alpha[cnt], 1, 0);
					}
						
				}
				else
				{
					// キャラの消します。
					btl_chr_alpha_req_set( app, cnt, 0, 1, 0);
				}
			}
		}
		
		for( cnt = 0; cnt < app.btl_ply_max; cnt ++ )
		{	
			if( app.btl_chr_alpha[cnt] != 0 )
			{
				if( ( app.btl_chr_flg[cnt] & 16777216 ) == 0 )
				{
					// 暗転キャラには位置指定は行わない
					btl_chr_pos_reset( app, cnt, 1, app.btl_chr_pos[cnt] * -0.5f, app.btl_chr_scale[cnt, 0], app.btl_chr_scale[cnt, 1], app.btl_chr_scale[cnt, 2] );
					
					// チャージ攻撃中にカメラが回転してきた場合は、一緒に回転させる
					if( app.btl_efe_cam_roll_flg && cnt == app.btl_act_que_tbl[0])
					{
						btl_chr_rotate_req_set( app, cnt, new UnityEngine.Vector3( app.btl_chr_pos_dat[cnt, 3], app.btl_chr_pos_dat[cnt, 4], app.btl_chr_pos_dat[cnt, 5] ), 8, 0);
					}
				}
			}
		}

		if( app.btl_short_cut_num < KEY_DIR_2 )
		{
			for( cnt = app.btl_ply_max; cnt < app.btl_chr_max; cnt ++ )
			{
				if( app.btl_chr_hp[cnt] > 0 )
				{
					M_postTranslate2( ( 0 + 8 ) + cnt - app.btl_ply_max, emy_pos_get( app, cnt, app.btl_chr_area[cnt] - 4, 0), emy_pos_get( app, cnt, app.btl_chr_area[cnt] - 4, 1), emy_pos_get( app, cnt, app.btl_chr_area[cnt] - 4, 2) + app.btl_chr_pos_ofsz[cnt] );
				}
				else
				{
					// Dead enemies are placed 7 units higher on y than living ones.
					M_postTranslate2( ( 0 + 8 ) + cnt - app.btl_ply_max, emy_pos_get( app, cnt, app.btl_chr_area[cnt] - 4, 0), emy_pos_get( app, cnt, app.btl_chr_area[cnt] - 4, 1) + 7, emy_pos_get( app, cnt, app.btl_chr_area[cnt] - 4, 2) + app.btl_chr_pos_ofsz[cnt] );
				}

				app.stat_icon_draw_time[cnt - app.btl_ply_max] = 0;
			}
		}

		// エフェクト指定が無い場合にすぐに元に戻す
		if( ( app.other_flg & KEY_DIR_2 ) == 0 && app.atk_rot_req_flg && app.btl_act_que_tbl[0] < app.btl_ply_max )
		{
			btl_chr_rotate_req_set( app, app.btl_act_que_tbl[0], new Vector3( app.btl_chr_pos_dat[app.btl_act_que_tbl[0], 3], app.btl_chr_pos_dat[app.btl_act_que_tbl[0], 4], app.btl_chr_pos_dat[app.btl_act_que_tbl[0], 5] ), 5, 0 );
			app.atk_rot_req_flg = false;
		}

		if( mode != 1 )
		{
			int cam_type;
			int def_cam_type;

			def_cam_type = app.now_def_cam_type;
			// btl_default_cam_type_get currently always returns 0.
			cam_type = btl_default_cam_type_get( app, 1 );
			
			// A rolled camera is turned back by rotating index 22 toward the angles in
			// btl_cam_dat, and btl_gcam_type is set directly without calling set_3d_camera.
			if( app.btl_efe_cam_roll_flg )
			{
				// 位置を戻す
				btl_chr_rotate_req_set( app, 22, new UnityEngine.Vector3( btl_cam_dat[cam_type, 3], btl_cam_dat[cam_type, 4], btl_cam_dat[cam_type, 5] ), 8, 0);

				app.btl_efe_cam_roll_flg = false;
				app.btl_gcam_type = cam_type;
			}
			else
			{
				// Mode 2 passes 1 to set_3d_camera only when the default camera type actually
				// changes. Otherwise the camera is set with 0.
				if( mode == 2 && cam_type != def_cam_type )
				{
					set_3d_camera( app, cam_type, 1, 0, 0);
				}
				else
				{
					set_3d_camera( app, cam_type, 0, 0, 0);
				}
			}
		}

		
		// The 10-tick ambient-light timer starts only if a skill effect was on, and the effect
		// flag is then cleared.
		if( app.skl_effect_on )
		{
			app.ambient_light_chg_tim = 10;
		}
		
		app.skl_effect_on = false;
	}

	//  --------------------------------------
	private void skl_item_act_set( GameLib app, int mode, byte top_target_flg, int skl_tag, int wait )
	{
	}

	//  --------------------------------------
	private float btl_efe_size_get( GameLib app, int idx )
	{
		float size = 1.0f;

		return size;
	}


	//  --------------------------------------
	/// <returns>1は表示中</returns>
	private int btl_chart_draw_chk( GameLib app, int chk_no )
	{
		int draw = 0;

		if( app.scr_flg[chart_chk_tbl[chk_no][0]] == chart_chk_tbl[chk_no][1] )
		{
			app.soft_label[0] = string.Empty;
			app.c_menu_return[0] = 0;
			app.kepp_btl_pha = app.btl_pha;
			app.btl_pha = 38;

			app.btl_chart_draw_cnt = 5;
			app.scr_flg[chart_chk_tbl[chk_no][0]] = 1;
	        image_ptn_set_name_png(app, "set1", 30, null, -1, chart_chk_tbl[chk_no][2], KEY_ALL_WORK_IDX);

			draw = 1;
		}
		return draw;
	}

	//  --------------------------------------
	private void btl_chart_draw( GameLib app )
	{
		int rate;
		int w;
		int h;
		
		// rate grows from 0 at count 5 to 100 at count 0 in steps of 20. For example, at count 3
		// the rate is 40, w = 409 and h = 204, centred on (480, 320).
		rate = 100 - 20 * app.btl_chart_draw_cnt;
		
		w = ( 1024 * (rate) / (100) );
		h = ( 512 * (rate) / (100) );
		SprReq( shared_data.all_img[30], 480 - w/2, 320 - h/2, -1,-1,-1,-1, 0,0,rate, rate,0,-1,0);
		
		// The image is drawn at the current count before the count goes down, so the first frame
		// is drawn at size 0.
		if( app.btl_chart_draw_cnt != 0 )
		{
			app.btl_chart_draw_cnt	--;
		}
		else
		{
			sys_key_req( 14, -screen_ofx, -screen_ofy, screen_width, screen_height, 1, 2 );
			
			// 表示
			draw_ptn( app, 281, 480 + (w/2) - 88, 320 + (h/2) - 70 + ((( app.sysTim ) / 4) % 5) );
			
			// Once the zoom has finished, a press matching this joyTrg mask restores the soft key,
			// frees image slot 30 and returns to the saved phase.
			if( ( app.joyTrg & 17408L ) != 0 )
			{
				app.sftKeyChg = app.sftKeyNum;
				app.sftKeyNum = 0;
				image_delete( app, 30 );
				
				app.btl_pha = app.kepp_btl_pha;
				app.not_flip_cnt = 1;
			}
		}		
	}

	//  --------------------------------------
	private int emy_zenmetu_chk( GameLib app )
	{
		int cnt;
		int draw = 0;
		short hp_chr;
		short mons;
		short kuzure_num;
		short takara_num;

		takara_num = kuzure_num = mons = hp_chr = 0;
		
		for( cnt = 0; cnt < app.btl_chr_max; cnt ++ )
		{
			// Counts downed characters on both sides, not only enemies.
			if( app.btl_chr_hp[cnt] <= 0 )
			{
				kuzure_num ++;
			}
		}

		for( cnt = app.btl_ply_max; cnt < app.btl_chr_max; cnt ++ )
		{
			if( app.btl_chr_hp[cnt] > 0 )
			{
				// 生存中モンスター
				mons ++;

				if( ( app.monster_dat_tbl[cnt - app.btl_ply_max][21] & gameSystem.SYS_KEY_BUTTON_ON) != 0 )
				{
					// An enemy numbered 340 to 345 counts as takara only while its btl_chr_agl is
					// 0. Any other number with the flag bit counts always.
					if( app.btl_emy_no[cnt - app.btl_ply_max] < 340 || app.btl_emy_no[cnt - app.btl_ply_max] >= 346 || ( app.btl_emy_no[cnt - app.btl_ply_max] >= 340 && app.btl_emy_no[cnt - app.btl_ply_max] < 346 && app.btl_chr_agl[cnt] == 0 ))
					{
						takara_num ++;
					}
				}
			}
		}

		if( app.btl_mst_max != mons)
		{
			app.btl_mst_max = mons;
			if( app.btl_chr_death != kuzure_num )
			{
				app.btl_chr_death = kuzure_num;
			}
			
			draw = 1;
		}		

		
		if( app.takara_num != takara_num )
		{
			app.takara_num = (sbyte)takara_num;
			draw = 1;
		}
		
		// For example, 3 living enemies that are all takara give 3 - 3 = 0, so no redraw is
		// reported.
		if( draw != 0 && app.btl_mst_max - app.takara_num <= 0 )
		{
			draw = 0;
		}

		return draw;
	}

	//  --------------------------------------
	/// <param name="idx_mode">0:味方 1の場合は敵</param>
	/// <param name="chk_mode">0:近い 1の場合は遠い</param>
	private int get_fast_chr_idx( GameLib app, int idx_mode, int chk_mode )
	{
		int cnt;
		int temp;
		int horizon;
		int horizon_end;
		int idx;

		idx = -1;
		horizon = 0;
		horizon_end = 4;
		if( idx_mode != 0 )
		{
			horizon = 4;
			horizon_end = 18;
		}

		if( chk_mode == 0 )
		{
			// 近い
			for( cnt = horizon; cnt < horizon_end; cnt ++ )
			{
				temp = area_chr_idx_get(app, cnt);
				if( temp != -1 )
				{
					idx = temp;
					break;
				}
			}
		}
		else
		{
			// 遠い
			for( cnt = horizon_end - 1; cnt >= horizon; cnt -- )
			{
				temp = area_chr_idx_get(app, cnt);
				if( temp != -1 )
				{
					if( app.btl_com_dat != 3 )
					{
						// The far scan (skipped when btl_com_dat is 3) passes over a candidate in
						// two cases. The first is when the command is 1, or the skill type in
						// column 3 is 5, and btl_atk_chk returns 0. The second is when the command
						// is not 1, the skill type is 4 or 6, the candidate's size is not 2 and
						// its btl_chr_pos is nonzero.
						if( ( ( app.btl_com_dat == 1 || skill_data_tbl[app.skillIdxSta][3] == 5 ) && btl_atk_chk(app, temp) == 0 ) || ( app.btl_com_dat != 1 && app.btl_chr_size[temp] != 2 && ( skill_data_tbl[app.skillIdxSta][3] == 4 || skill_data_tbl[app.skillIdxSta][3] == 6 ) && app.btl_chr_pos[temp] != 0 ) )
						{
							temp = -1;
						}
					}
				}

				if( temp != -1 )
				{
					idx = temp;
					break;
				}
			}
		}

		return idx;
	}

	//  --------------------------------------
	private int btl_default_cam_type_get( GameLib app, int mode )
	{
		int type = 0;

		return type;
	}
}
