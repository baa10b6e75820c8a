/*
 * Applies battle-result growth and runs the battle setup phases. Experience and skill points for
 * each member are added into slots of app.scr_hensu, and level-ups are counted in app.lvup_cnt
 * instead of being applied to the stored levels. skl_point_dat_set relies on magic_lv_up_chk to
 * turn banked points into levels, and magic_master_chk appends newly learned skills to
 * btl_get_skill, which get_skill_tbl_clear empties. Each pha_ method ends by setting app.gamPha:
 * pha_btl_ini frees map assets and matches character objects to the party size, pha_btl_retry_ini
 * resets battle state, pha_btl_ini_map picks the background, and pha_btl_ini_map2 resets battle
 * variables and places members.
 */
using UnityEngine;
using System;

public partial class gameSystem{
	
	/// <summary>
	/// Returns cnt plus the number of extra levels that the points at 426+chr+h_zoku*8 can buy,
	/// with each cost taken from ply_next_skill_lv at the pending level. For example, at level 5
	/// with cnt 0, 30 points, a cost of 20 for level 5 and 15 for level 6: 30 reaches 20, so 10
	/// points remain and cnt becomes 1; then 10 is short of 15, so it returns 1.
	/// </summary>
	private int magic_lv_up_chk(GameLib app, int chr, int h_zoku, int cnt, int mode){
		while(app.scr_hensu[426+chr+(h_zoku)*8] >= ply_next_skill_lv[app.scr_hensu[896+chr+(h_zoku)*8]+cnt]){
			if(app.scr_hensu[896+chr+(h_zoku)*8]+cnt+1 >= 99 || lv_up_cap_chk(app, chr, app.scr_hensu[896+chr+(h_zoku)*8]+cnt+1, mode) != 0){
				app.scr_hensu[426+chr+(h_zoku)*8] = 0;	//欲を0にしとく
				break;
			}
			app.scr_hensu[426+chr+(h_zoku)*8] -= ply_next_skill_lv[app.scr_hensu[896+chr+(h_zoku)*8]+cnt];
			cnt++;
			// This check runs again after cnt advances, so any leftover points are discarded as
			// soon as the new level hits 99 or a cap.
			if(app.scr_hensu[896+chr+(h_zoku)*8]+cnt+1 >= 99 || lv_up_cap_chk(app, chr, app.scr_hensu[896+chr+(h_zoku)*8]+cnt+1, mode) != 0){
				app.scr_hensu[426+chr+(h_zoku)*8] = 0;	//欲を0にしとく
				break;
			}
		}
		return cnt;
	}
	
	// 戦闘リザルトでスキルポイントを増やす(1人あたりnum)
	private void skl_point_dat_set(GameLib app, int i, int num){
		// Adds num points one at a time to every attribute the character has taken. lvup_cnt holds
		// the levels still pending for this member, so each cap check uses stored level + 1 +
		// pending.
		int		fl=0,chk_cnt=0,cnt,lv_up_num;
		int		chr= app.scr_hensu[269+i];
		int []	zoku={0,1,2};
		int []	tw_lvup_zk={0,1,2};
		int []	scrno={872,873,874};

		if(sint_get2(app, app.scr_hensu, 394+chr, 1115+chr) <= 0 ||
			(app.btl_chr_flg[i] & 0x80000) != 0){	//未加入メンバー除く
			return;
		}

		// キャラが取ったことのある属性を取得
		for(cnt=0;cnt<3;cnt++){
			// This loop packs the used slots to the front. If the slots hold {-1, 5, 2}, then
			// chk_cnt is 2, zoku is {5, 2, -1} and tw_lvup_zk is {1, 2, 2}. The slot index (0..2)
			// is then used as the lvup_cnt row.
			zoku[cnt] = -1;
			if(app.scr_hensu[scrno[cnt]+chr*3] != -1){
				tw_lvup_zk[chk_cnt]= cnt;
				zoku[chk_cnt++] = app.scr_hensu[scrno[cnt]+chr*3];
			}
		}
		for(cnt=0;cnt<num;cnt++){
			fl=0;
			for(int ix=0;ix<chk_cnt;ix++){	//取ったことがある属性だけ経験値を加算
				if(zoku[ix] != -1){
					lv_up_num=app.lvup_cnt[tw_lvup_zk[ix]][i];
					// While the next level is capped, the point is dropped rather than banked.
					if(lv_up_cap_chk(app, chr, app.scr_hensu[896+chr+(zoku[ix])*8]+1+lv_up_num, tw_lvup_zk[ix]) == 0){
						app.scr_hensu[426+chr+(zoku[ix])*8]++;		// sp+1
						// The return value minus lv_up_num gives the levels newly gained from this
						// point.
						app.lvup_cnt[tw_lvup_zk[ix]][i] += (sbyte)(magic_lv_up_chk(app, chr, zoku[ix], lv_up_num, tw_lvup_zk[ix])-lv_up_num);
					}
					fl++;	//とった魔法が増えた回数
				}
			}
		}
	}

	// 戦闘リザルトで経験値を増やす(1人あたりnum)
	private int exp_dat_set(GameLib app, int i, int num){
		// The value at 746+chr*2 is the experience still needed. When it drops to 0 or below, a
		// pending level is counted and the next requirement is added, so any overshoot carries
		// over. The return value is the number of levels gained in this call.
		int chr,cnt=0;
		int lv_up_cnt=0;
		chr= app.scr_hensu[269+i];
		if(sint_get2(app, app.scr_hensu, 394+chr, 1115+chr) <= 0 ||
			(app.btl_chr_flg[i] & 0x80000) != 0){	//未加入メンバー除く
			return 0;
		}
		sint_add(app, app.scr_hensu, 746+chr*2,-num);			//1戦闘で+num
		while(sint_get(app, app.scr_hensu, 746+chr*2) <= 0){
			// When stored level plus pending reaches 998, the remaining experience is zeroed and
			// growth stops.
			if(app.scr_hensu[738+chr]+app.lvup_cnt[0][i] >= 998){		//Lv999になった時の処理
				sint_set(app, app.scr_hensu, 746+chr*2, 0);
				break;
			}
			app.lvup_cnt[0][i]++;
			if(app.scr_hensu[738+chr]+app.lvup_cnt[0][i] < 98){	//99未満
				sint_add(app, app.scr_hensu, 746+chr*2, ply_next_lv[app.scr_hensu[738+chr]+app.lvup_cnt[0][i] ]);
			}else{	//99以上から専用テーブルを使うよ
				// Above 98, the table works in bands of 100. Level 250 gives (250-99)/100 = 1, and
				// level 98 gives -1/100, which truncates to 0. The index is then clamped to the
				// last entry.
				cnt=(app.scr_hensu[738+chr]+app.lvup_cnt[0][i]-99)/100;
				if(cnt<0) {
					cnt=0;
				}else if(cnt>=ply_next_lv2.Length) {
					cnt=ply_next_lv2.Length-1;
				}
				sint_add(app, app.scr_hensu, 746+chr*2, ply_next_lv2[cnt]);
			}
			lv_up_cnt++;
		}
		// The running total is capped at 999999999.
		sint_add(app, app.scr_hensu, 808+chr*2,num);			//1戦闘でnum
		if(sint_get(app, app.scr_hensu, 808+chr*2) > 999999999){
			sint_set(app, app.scr_hensu, 808+chr*2,999999999);
		}
		return lv_up_cnt;
	}
	
	// 属性レベルに応じて魔法を習得する
	private void magic_master_chk(GameLib app, int idx, int h_zoku){
		// Scans the skill range of h_zoku in skill_data_tbl. A skill is learned when column 6 is
		// non-negative and at most the attribute level + 1, and its bit ix+1 is still clear. For
		// battle members, ix+1 is also appended to btl_get_skill, unless the list already holds
		// KEY_DIR_16 entries; the bit is set either way.
		int		cnt,ix,chix,wrk;
		int		chr= app.scr_hensu[269+idx];
		for(ix=skl_st_end[h_zoku][0];ix<skl_st_end[h_zoku][1];ix++){
			if(skill_data_tbl[ix][6] >= 0 && 		// 覚える技
				skill_data_tbl[ix][6] <= (app.scr_hensu[896+chr+h_zoku*8]+1) && sint_bit_get(app, app.scr_hensu, 602+chr*KEY_DIR_1, KEY_DIR_1, ix+1) == 0){
					sint_bit_set(app, app.scr_hensu, 602+chr*KEY_DIR_1, KEY_DIR_1, ix+1,1);
				if(idx < app.btl_ply_max){
					cnt=now_get_skill_max(app, idx);
					if(cnt < KEY_DIR_16){
						app.btl_get_skill[idx][cnt] = (short)(ix+1);
					}
				}
			}
		}
	}
	
	/// <summary>
	/// Empties the learned-skill lists and their indexes for four players, so magic_master_chk
	/// appends into empty lists.
	/// </summary>
	private void get_skill_tbl_clear(GameLib app){
		int pl;
		int ix;
		for(pl=0;pl<4;pl++){
			app.get_skill_tbl_idx[pl]=0;
			for(ix=0;ix<KEY_DIR_16;ix++){
				app.btl_get_skill[pl][ix]=0;
			}
		}
	}
	
	//ばとる初期化
	void pha_btl_ini(GameLib app){
		int ix;
		
		btl_chr_obj_layer_reset();
		GSYS.route_ctrl_init(1);
		ply_next_pos_init(app);
		shared_data.sys_window_flg |= KEY_DIR_18;
		shared_data.key_spr_not_draw=1;	// しばらくスプライト計算しない
		
		btl_retry_data_init(app);
		
		//************MAPとキャラの画像データをリリース
			ctl_img_free(app);
			map_chr_img_free(app);
			keep_read_tex_name_reset();
			image_delete(app, 11);	// ぼたんいめーじ
			image_delete(app, 49);	// ぼたんいめーじ
			image_delete(app, 39);	// ぼたんいめーじ
			menu_bup_sub_img_del(app);	// 立ち絵剥がすよ
			app_image_delate(app);	// twがめんいめーじ
			app.map_op_del_flg = true;	// 強制フラグをONにする
			
			GSYS.res_unload_req_flg = 1;

		// The layer 1 zoom is saved into bk_layer_zoom only when it differs from 1, and then
		// forced to 1.
		if(layer_zoom[1] != 1){
			app.bk_layer_zoom = layer_zoom[1];
			layer_zoom[1]=1;
		}

		draw_now_loading(app, app.sysTim,icade_col_par_get());

		app.gamPha=49;
		// A second collection after waiting for finalizers reclaims objects released by finalizers
		// in the first pass.
		System.GC.Collect();
		System.GC.WaitForPendingFinalizers();
		System.GC.Collect();
		//*********保険
		if(app.def_chr_obj_num > app.sys_save[KEY_DIR_29]){
			for(ix=app.sys_save[KEY_DIR_29];ix<app.def_chr_obj_num;ix++){	// 余計なモノを消す
				btl_animation_gobj_clear(ix);
				deleteGameObjectRec(0+ix);	//meshのみobj
				if(!app.shadow_use_flg){
					deleteGameObjectRec(36+ix);//meshのみobj(影)
				}
			}
		}else if(app.def_chr_obj_num < app.sys_save[KEY_DIR_29]){		// 足りないモノを作る
			for(ix=app.def_chr_obj_num;ix<app.sys_save[KEY_DIR_29];ix++){	// 不足しているモノを作る
				GSYS.fbx_data_read(0+ix, "cha/cha0"+ix);
				btl_chr_material_set(0+ix);
				cha_btl_trans_obj_set(app, ix,0);
				btl_animation_gobj_set(ix);
				if(!app.shadow_use_flg){
					GSYS.fbx_data_read(36+ix, "cha/S");
					GSYS.obj_parent_set(0+ix,36+ix,"shadow");
				}
			}
		}
		// Records the new count so the next call compares against it.
		app.def_chr_obj_num=app.sys_save[KEY_DIR_29];
	}

	//ばとるにもう一回
	void pha_btl_retry_ini(GameLib app){
		app.jidou_muki=-1;
	
		// Battle type 2 is assigned only when no type is set.
		if(app.scr_hensu[261] == 0){
			app.scr_hensu[261] = 2;		// 通常戦闘
		}
		app.scr_flg[59] = 0;
		app.snow_btl_map_flg=false;

		app.btl_pause_flg = 0;
		app.gamPha=33;
		
		app.sftKeyChg=0;
		app.ply_stat_draw_flg=1;
		
		// Images and voices are reinitialised only when this is not a retry.
		if(app.btl_retry_flg == 0){
			btl_chr_img_init(app);
			btl_voi_all_release();
		}

		draw_now_loading(app, app.sysTim,icade_col_par_get());

		// Covers at most six slots and only those within the party count: animations are stopped,
		// the transform is reset and deletion is requested.
		for(int wk=0; wk < 6; wk++){
			if(wk < app.sys_save[KEY_DIR_29] && GSYS.cobj_data_obj[0+wk] != null){
				chr_btl_animation_all_stop(app, wk,-1);
				GSYS.cobj_data_obj[0+wk].transform.rotation = new Quaternion(0, 0, 0, 0);
				GSYS.cobj_data_obj[0+wk].transform.position = Vector3.zero;
				g3d_del_req(GSYS.cobj_data_obj[0+wk]);
			
				GSYS.cobj_data_obj[0+wk].animation.cullingType = AnimationCullingType.BasedOnRenderers;
			}
		}
		System.GC.Collect();
		System.GC.WaitForPendingFinalizers();
		System.GC.Collect();
	}

	//ばとる　つづき(map図形設定)
	void pha_btl_ini_map(GameLib app){
		int kkk,kkk2;
		app.sftKeyChg2=0;
		if(app.btl_retry_flg != 0) {
			app.sftKeyChg2=0;	// retry時のみここで初期化
		}

		int wk=1;

		// 背景
		if(app.scr_btl_field < 0){
		if(app.scr_hensu[299] == 0){		// 通常
		// Pixel coordinates are divided by 60 to get the tile, so (130, 245) becomes tile (2, 4).
		// The lower 16 bits of the tile's value choose tower, night or day, and the cave flag
		// overrides all three.
		kkk=app.gchr_x[app.plyIdx]/60;			// 属性マップの取得
		kkk2=app.gchr_y[app.plyIdx]/60;
		kkk=app.map_data_put[kkk][kkk2]&0xffff;
		if(app.scr_flg[KEY_DIR_23] == 1){
			wk = 4;		// 洞窟
		}else if(kkk <= KEY_DIR_7){
			wk=3;	// 塔
		}else if(kkk >= KEY_DIR_19 && kkk <= KEY_DIR_MAX){
			wk=2;	// 夜
		}else{
			wk=1;	// 昼
		}
		app.btbg_kousei_tbl_idx=bt_map_kousei_dat_sub[wk][srnd(app)%bt_map_kousei_dat_sub[wk].Length];
		}else{	// 決め打ち
		wk=btl_map_num_set(app, app.scr_hensu[299]-1);
		// If the fixed battle maps to a field other than its btl_btbg_tbl entry, a random generic
		// layout is used; otherwise a random layout specific to that battle is used.
		if(wk != btl_btbg_tbl[app.scr_hensu[299]-1]){
			app.btbg_kousei_tbl_idx=bt_map_kousei_dat_sub[ wk ][ srnd(app)% bt_map_kousei_dat_sub[ wk ].Length ];
		}else{
			app.btbg_kousei_tbl_idx=bt_map_kousei_dat_sub2[app.scr_hensu[299]-1][srnd(app)%bt_map_kousei_dat_sub2[app.scr_hensu[299]-1].Length];
		}
		}
		}else{
			wk=0+app.scr_btl_field;
			app.scr_btl_field = -1;					
			app.btbg_kousei_tbl_idx = bt_map_kousei_dat_sub[wk][0];
		}
		
		app.keep_btl_field=(short)wk;
	
		// The map image is loaded only when this is not a retry.
		if(app.btl_retry_flg == 0) {
			btl_chr_img_init(app);
			btl_voi_all_release();
			btl_map_png_set(app, wk);
		}

			app.gamPha=52;	// wait
			draw_now_loading(app,app.sysTim,icade_col_par_get());
	}
	
	//ばとるMAP(キャラセット)
	void pha_btl_ini_map2(GameLib app){	//マップ配置関連
		int ix;
		req_efe_idx=0;
		req_efe_speed=1;
		req_efe_delay=0;
		req_efe_size	= 1.0f;	// 全体サイズ
		
		cam_shake_flg=false;

		app.now_def_cam_type= 0;

		// カメラ
		app.mnuFlg=0;
		app.selMnu=0;
		app.selBtl=0;

		app.map_rewrite_flg=1;
		
		app.gamPha=34;

		app.btl_pha=0;
	
		app.joy_wait=2;
		app.btl_mst_max=0;
		app.efe_draw_flg=0;

		app.worpWalk=0;

		app.player_max = (sbyte)player_num_get(app);	//戦闘に入る人数
		
		app.btl_jinkei_type=0;
		// With four or more members, the formation type is set from the first party slot + 1;
		// otherwise it stays 0.
		if(app.player_max >= 4) {
			app.btl_jinkei_type = (short)(app.scr_hensu[269]+1);
		}
		
		btl_init(app);
		

		// 逃げ禁止がなかったり
		app.btl_esc_flg = false;
		// && binds tighter than ||, so escape is allowed when scr_hensu[276] is 0, or when
		// scr_hensu[277] is neither 0 nor 2.
		if(app.scr_hensu[276] == 0 || app.scr_hensu[277] != 0 && app.scr_hensu[277] != 2) {
			app.btl_esc_flg = true;
		}

		// Six position values per member come from a table picked by party size - 1; members with
		// a negative slot keep their old data.
		for(int cs=0; cs < app.player_max; cs++){
			if(app.scr_hensu[269+cs] >= 0){
				for(int dw=0; dw < 6; dw++){
					app.btl_chr_pos_dat[cs, dw] = btl_chr_pos_dat_sub[app.player_max-1][cs][dw];
				}
			}
		}
		app.btl_short_cut_num=0;
		app.btl_chr_lv_ave=0;			// プレイヤー側のレベルの平均
		app.btl_emy_max_lv=0;			// 敵側のレベルの最大値
		app.emy_iwa_num=0;
		app.emy_takara_num=0;

		app.gamPha=75;
		app.ply_fbx_load_idx=0;
		draw_now_loading(app, app.sysTim,icade_col_par_get());
	}
}
