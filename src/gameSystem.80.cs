/*
 * Runs a battle from setup to teardown, plus the two-choice skill picker shown inside it.
 * pha_btl_ini3 sets up the battle: it slides the characters in, prepares the entry voice and
 * camera, frees memory and picks the music. pha_btl then advances and draws one frame per call,
 * and pha_btl_end_ini and pha_btl_end clear the screen and undo the battle state. All of them
 * share GameLib fields and scr_hensu, where slots 269 onward hold the party's character numbers
 * and slot 317 picks the encounter. stan_skill_set fills the two stan_skill_no choices, which
 * btl_skill_item_menu then draws together with the burst button.
 */
using UnityEngine;
using System;
using System.Runtime.InteropServices;		//OutputDebugString用

public partial class gameSystem
{
	private void pha_btl_ini3(GameLib app){
		app.gamPha=KEY_DIR_20;
		// The entry slide runs only when btl_short_cut_num is below KEY_DIR_2; otherwise no start
		// wait is set and the characters stay where they are.
		if(app.btl_short_cut_num<KEY_DIR_2){
			app.btl_start_mov_wait=8;
			for(int i=0;i<app.btl_chr_max;i++){
				if(i<app.btl_ply_max){
					if(GSYS.cobj_data_obj[PARA_DATA._TRS+app.scr_hensu[269+i]]!=null){
						Vector3 pos = GSYS.cobj_data_obj[PARA_DATA._TRS+app.scr_hensu[269+i]].transform.position;
						// Players start 300/60 = 5 units left of their place, and the request set
						// next moves them back to the saved pos after btl_start_mov_wait.
						GSYS.cobj_data_obj[PARA_DATA._TRS+app.scr_hensu[269+i]].transform.position = new Vector3( pos.x-300f/60f, pos.y, pos.z );
						btl_chr_trans_req_set(app, i, pos, 20, app.btl_start_mov_wait, 0);
					}
				}else if(app.scr_hensu[317]!=181&&app.scr_hensu[317]!=193&&app.scr_hensu[317]!=219){
					if(GSYS.cobj_data_obj[PARA_DATA._TRS+8+i-app.btl_ply_max]!=null){
						Vector3 pos = GSYS.cobj_data_obj[PARA_DATA._TRS+8+i-app.btl_ply_max].transform.position;
						GSYS.cobj_data_obj[PARA_DATA._TRS+8+i-app.btl_ply_max].transform.position = new Vector3( pos.x+300f/60f, pos.y, pos.z );
						btl_chr_trans_req_set(app, i, pos, 20, app.btl_start_mov_wait, 0);
					}
				}
			}
		}else{
			app.btl_start_mov_wait=0;
		}
		if(app.btl_retry_flg==0){
			btl_voi_data_set(app, app.scr_hensu[317]);
		}
		// The flag is false in normal battles, so the first pha_btl frame plays the entry voice
		// once and then sets it. When fuiuchi_flg is set, the flag starts true and no entry voice
		// plays.
		app.btl_in_voi_req_flg=false;
		if(app.fuiuchi_flg){
			app.btl_in_voi_req_flg=true;
		}
		app.btl_gcam_type=-1;
		app._up=new Vector3(0,1,0);
		set_3d_camera(app, 0, 0, 0, 0);
		app.btl_start_mov=true;
		app.gcam_angle=6f;
		app.gcam_angle_add=-0.01f;
		app.chr_move_flg=false;
		app.kp_ye_cam=new Vector3(0,0,0);
		GSYS.game_btl_flg=true;
		player_move_flg=0;
		GSYS.btl_release_tex_flg2=false;
		btl_chr_icade_reset(app);
		// The second Collect reclaims objects whose finalizers ran during
		// WaitForPendingFinalizers.
		System.GC.Collect();
		System.GC.WaitForPendingFinalizers(); 
		System.GC.Collect();
		draw_now_loading(app, app.sysTim, icade_col_par_get());
		GSYS.res_unload_req_flg=1;
		// Keeps the music that was playing before the battle in bk_bgm2.
		app.bk_bgm2 = shared_data.bgm_no;
		int max_tbl = btl_bgm_bos_tbl.GetLength(0);
		int bos_idx;
		// Linear search of column 0 for the encounter number. If nothing matches, bos_idx ends at
		// max_tbl and the else branch picks track 2.
		for(bos_idx=0;bos_idx<max_tbl;bos_idx++){
			if(btl_bgm_bos_tbl[bos_idx,0]==app.scr_hensu[317]){
				break;
			}
		}
		if(bos_idx<max_tbl){
			bgm_req(app, btl_bgm_bos_tbl[bos_idx,1]);
			app.keep_bgm_no=(sbyte)btl_bgm_bos_tbl[bos_idx,1];
		}else{
			bgm_req(app, 2);
			app.keep_bgm_no=2;
		}
		app.now_loading_type=0;

		// Stretches this 2D object vertically to cover the extra screen margin, e.g. screen_ofy 40
		// adds 80/640 = 0.125. pha_btl_end sets the scale back to _one.
		gobj2d_tbl[1].transform.localScale = new Vector3( PARA_DATA._one, PARA_DATA._one+screen_ofy*2f/640f, PARA_DATA._one );
	}

	private void pha_btl(GameLib app){
		snd_on_off_chk(app);
		app.cptDrw|=2;
		// Battle logic runs unless the KEY_DIR_SC_UP bit of btl_moji_flg is set. A retry makes it
		// run even then.
		if((app.btl_moji_flg&KEY_DIR_SC_UP)==0||app.btl_retry_flg!=0){
			srnd(app);
			btl_main(app);
		}
		// A load that happens inside btl_main ends the frame here, before any drawing.
		if(app.game_load_flg!=0){
			app.game_load_flg=0;
			return;
		}
		//--------------
		if(app.gamPha!=KEY_DIR_ASTER){
			//画面クリア
			int col_lev=100;
			// One-frame white overlay: the flag is cleared right after drawing, and the map's base
			// layer is skipped for that frame. req_col2 is saved and put back so the overlay
			// colour does not leak into later draws.
			if((app.other_flg&SYS_KEY_BUTTON_OFF)!=0&&app.atk_btl_wait==0){
				Color conCol=req_col2;
				req_flush(1);
				g2d_req_init(PARA_DATA._one);
				setColor(0xffffff);
				fillRect_half(-screen_ofx,0-screen_ofy,screen_width,GSYS._def_height+(screen_ofy<<1),70);
				req_col2=conCol;
				app.other_flg &= ~SYS_KEY_BUTTON_OFF;
				draw3d_start(0,0,GSYS._def_width,GSYS._def_height);
				draw3d_camera2(_cam, _rot, app._up, field_of_view);
			}else{
				//画面クリアと3Dの開始
				req_flush(1);
				g2d_req_init(PARA_DATA._one);
				app.chr_move_flg=false;
				//敵がスキルを使用してるときの明るさ
				if(app.skl_effect_on){
					// While an enemy skill is active the map dims as the timer counts down: timer
					// 10 gives level 100, timer 5 about 65, and timer 0 stays near 30.
					float fColor = 1-(10-app.ambient_light_chg_tim) *0.07f;
					col_lev = (int) (fColor*100);
					if(app.ambient_light_chg_tim!=0){
						app.ambient_light_chg_tim--;
					}
				}else{
					if(app.ambient_light_chg_tim!=0){
						// After the skill ends, the brightness climbs back from about 30 (timer
						// 10) to 93 (timer 1). Once the timer reaches 0, col_lev stays at its
						// default of 100.
						float fColor = 0.3f + (10-app.ambient_light_chg_tim) *0.07f;
						col_lev = (int) (fColor*100);
						app.ambient_light_chg_tim--;
					}
				}
				btl_map_draw(app,0,col_lev,0);
				draw3d_start(0,0,GSYS._def_width,GSYS._def_height);
				draw3d_camera2(_cam, _rot, app._up, field_of_view);
			}

			// Pending transform, colour and animation requests are applied before the characters
			// are drawn, so changes show in the same frame.
			app.chr_move_flg=false;
			btl_chr_color_req_chk(app);
			btl_chr_alpha_req_chk(app);
			btl_chr_trans_req_chk(app);
			btl_chr_rotate_req_chk(app);
			btl_chr_scale_req_chk(app);
			obj_ani_end_set_chk(app);
			btl_obj_animation_chk(app);
			btl_char_disp(app);
			efe_control();
			btl_map_draw(app,0, col_lev, 1); //背景(TYPE1:３D.. 雪）
			dam_draw(app);

			// The shown combo number climbs toward its target by at most 2 per frame, so it counts
			// up rather than jumping.
			if(app.skl_combo_draw_num_sub>app.skl_combo_draw_num){
				app.skl_combo_draw_num++;
				if(app.skl_combo_draw_num_sub>app.skl_combo_draw_num){
					app.skl_combo_draw_num++;
				}
			}
			if(app.scr_hensu[299]==KEY_DIR_8||app.scr_hensu[299]==KEY_DIR_9||app.scr_hensu[299]==KEY_DIR_16){
				Color conCol=req_col2;
				setColor((88<<8)+(156<<0));
				fillRect_half(-screen_ofx,0-screen_ofy,screen_width,GSYS._def_height+(screen_ofy<<1),KEY_DIR_11);	//返り討ち用画面
				req_col2=conCol;
			}
			// The queue move check is skipped once results or the battle end have started, and in
			// short-cut battles.
			if(!app.result_start_flg&&!app.btl_end_flg && app.btl_short_cut_num<KEY_DIR_2){
				que_tbl_move_chk(app, 1);	//三角
			}
			app.dram_draw_flg=false;
			if(app.btl_jump!=1){
				btl_cock_draw(app);	//ゲージだけあとで
			}
		}
		//----
		if(app.btl_pha==KEY_DIR_14 && app.btl_retry_flg==0){
			btl_moji_disp(app);	//特殊表示を一番先に処理
		}
		cock_disp(app);
		cock_waku_draw(app, 1);
		//---
		if(app.btl_pha==KEY_DIR_24){
			btl_chart_draw(app);	//メーター系
		}
		obj_ani_end_chk(app);
		if(app.btl_pha!=KEY_DIR_14 && app.btl_retry_flg==0){
			btl_moji_disp(app);		//OO使用中！!とかスキルが空いた、アラート
		}
		if(app.gamPha!=KEY_DIR_ASTER){
			btl_chr_ptn_chg_chk(app);
			snd_req_chk(app);
			keep_act_tbl_chk(app, 1);
		}
		//--------------
		else if(app.gamPha==KEY_DIR_ASTER){
			__setColor(app, 0);
			_fillRect(0,0,GSYS._def_width,GSYS._def_height);
			btl_eve_work_init(app);
		}

		game_end_chk(app);
		app.btl_pause_flg=0;
		// Plays the entry voice on the first frame after setup (see pha_btl_ini3).
		if(!app.btl_in_voi_req_flg){
			voice_req(app.btl_in_voi_idx);
			app.btl_in_voi_req_flg=true;
		}
	}

	private void pha_btl_end_ini(GameLib app){
		app.gamPha=KEY_DIR_23;
		__setColor(app,0);
		_fillRect(0,0,GSYS._def_width,GSYS._def_height);
		GSYS.game_btl_flg=false;
	}

	private void pha_btl_end(GameLib app){
		app.sync_time=KEY_DIR_ALL;
		snd_stop(app, 1);
		app.result_start_flg=false;
		app.snow_btl_map_flg=false;
		// When scr_hensu[276] is 0, map music and input settings come back. Otherwise the slot is
		// set to 1 and the music is stopped.
		if(app.scr_hensu[276]==0){
			app.sftKeyChg=2;
			app.sftKeyChg2=0;
			if(app.scr_flg[138]!=0){
				app.sftKeyChg2=5;
			}
			map_bgm_req_set(app);
			app.joy_wait=6;
		}else{
			app.scr_hensu[276]=1;
			bgm_stop(app);
		}
		// Enemy effect objects are indexed from 0 by enemy number, so battle slot i maps to entry
		// i-btl_ply_max.
		for(int i=app.btl_ply_max;i<app.btl_chr_max;i++){
			if(app.btl_efe_obj_id_emy[i-app.btl_ply_max]!=null){
				GameObject.Destroy(app.btl_efe_obj_id_emy[i-app.btl_ply_max]);
				app.btl_efe_obj_id_emy[i-app.btl_ply_max]=null;
			}
		}
		for(int i=0;i<app.btl_ply_max;i++){
			// Each check looks up the character through scr_hensu[269+i]. That slot is overwritten
			// with keep_chr_narabi only at the end of the loop body, so the checks must stay above
			// that line.
			if(chr_para_get(app, app.scr_hensu[269+i], 6)>chr_para_get(app, app.scr_hensu[269+i], 8)){
				// The value stored across slots 394 and 1115 is capped at chr_para_get(...,8), the
				// limit marked MAX.
				sint_set2(app, app.scr_hensu, 394+app.scr_hensu[269+i], 1115+app.scr_hensu[269+i],chr_para_get(app, app.scr_hensu[269+i], 8));	//MAX
			}
			// Caps slot 410 of the character at the sum of its slots 418, 554 and 730.
			if(app.scr_hensu[410+app.scr_hensu[269+i]]>app.scr_hensu[418+app.scr_hensu[269+i]]+app.scr_hensu[554+app.scr_hensu[269+i]]+app.scr_hensu[730+app.scr_hensu[269+i]]){
				app.scr_hensu[410+app.scr_hensu[269+i]]=
				(short)(app.scr_hensu[418+app.scr_hensu[269+i]]+app.scr_hensu[554+app.scr_hensu[269+i]]+app.scr_hensu[730+app.scr_hensu[269+i]]);
			}
			// The paired value never leaves battle at 0 or below; it is raised to 1.
			if(sint_get2(app, app.scr_hensu, 394+app.scr_hensu[269+i], 1115+app.scr_hensu[269+i])<=0){
				sint_set2(app, app.scr_hensu, 394+app.scr_hensu[269+i], 1115+app.scr_hensu[269+i], 1);
			}
			app.scr_hensu[269+i]=app.keep_chr_narabi[i];
		}
		GSYS.res_unload_req_flg=1;	//全テクスチャ。パーティキャラが対象
		btl_chr_img_init(app);
		btl_voi_all_release();
		// Hands control to phase 71, with genCnt set to 5.
		app.gamPha=71;
		app.genCnt=5;
		
		gobj2d_tbl[1].transform.localScale = new Vector3( PARA_DATA._one, PARA_DATA._one, PARA_DATA._one );
	}

	private void btl_burst_button_draw(GameLib app, int x, int y){
		if(app.stan_button_draw_time!=0){
			// The arc spans time*3 degrees and ends at 360, so it shrinks as the timer counts
			// down; e.g. timer 30 draws 90 degrees. The colours blend from 0xffff00 to 0xff0000.
			float term=app.stan_button_draw_time*3;
			int s_col=0xff0000;
			int e_col=0xffff00;
			int s_col_r=(s_col>>16)&0xff;
			int s_col_g=(s_col>>8)&0xff;
			int s_col_b=(s_col)&0xff;
			int e_col_r=(e_col>>16)&0xff;
			int e_col_g=(e_col>>8)&0xff;
			int e_col_b=(e_col)&0xff;
			fillCirclePoly2(68,68,x+71+KEY_DIR_MENU,y+71,0,(e_col_r<<16)+(e_col_g<<8)+e_col_b,(s_col_r<<16)+(s_col_g<<8)+s_col_b,360-term,360,0);

			int bw=get_ptn_width(app, 317);	//ブレイク
			int bh=get_ptn_height(app, 317);
			draw_ptn_sub(app, 317, x, y
				, 100, 100, 0);
			// Registers key KEY_DIR_1 over the whole screen for as long as the button is shown.
			sys_key_req(KEY_DIR_1,-screen_ofx,-screen_ofy,screen_width,screen_height, 1, 2);
			// The timer is decremented only while positive, so the button disappears when it
			// reaches 0.
			if(app.stan_button_draw_time>0){
				app.stan_button_draw_time--;
			}
		}
	}

	private void chr_btl_skill_list_set(GameLib app, int chr_idx, int mode){
		int chr_no=app.scr_hensu[269+chr_idx];
		// Modes 0 and 2 list the skills of a single element group, and any other mode lists with
		// -1 and type 5.
		if(mode==0||mode==2){
			int zoku=-1;
			use_zoku_set(app, chr_no, 0);
			for(int i=0;i<app.use_zoku_max;i++){
				zoku=(zoku|(1<<(app.use_zoku_tbl[i]&0x1f)));
				// Mode 2 selects the group whose bit equals the element of the skill used by the
				// first queued action. If no group matches, selGrp keeps its previous value.
				if(mode==2&&skill_data_tbl[app.btl_chr_skill[app.btl_act_que_tbl[0]]][1]==1<<app.use_zoku_tbl[i]){
					app.selGrp=i;
					break;
				}
			}
			use_skill_list_set(app, 1<<app.use_zoku_tbl[app.selGrp], chr_no, 1);
		}else{
			use_skill_list_set(app, -1, chr_no, 5);
		}

	}

	private void stan_skill_set(GameLib app, int chr_idx){
		// Always resets the choice to the first slot. With an empty list both stan_skill_no
		// entries keep their old values.
		app.stan_skill_idx=0;
		have_skill_list_data_get(app, 0, 8);
		bh_item_list_sort(app, chr_idx);
		if(app.bh_item_list_max>0){
			app.stan_skill_no[0]=(short)((app.have_item_list[app.bh_item_list[0]]));
			// One skill fills both choices. Two skills give one each. Three keep the first and
			// pick slot 1 at random from index 1 or 2. Four or more pick slot 0 from indexes 0 or
			// 1 and slot 1 from index 2 onward, so the two choices never repeat an index.
			if(app.bh_item_list_max==1){
				app.stan_skill_no[1]=(short)((app.have_item_list[app.bh_item_list[0]]));
			}else if(app.bh_item_list_max==2){
				app.stan_skill_no[1]=(short)((app.have_item_list[app.bh_item_list[1]]));
			}else if(app.bh_item_list_max==3){
				app.stan_skill_no[1]=(short)((app.have_item_list[app.bh_item_list[(int)(srnd(app)%(app.bh_item_list_max-1))+1]]));
			}else{
				app.stan_skill_no[0]=(short)((app.have_item_list[app.bh_item_list[(int)(srnd(app)%(2))]]));
				app.stan_skill_no[1]=(short)((app.have_item_list[app.bh_item_list[(int)(srnd(app)%(app.bh_item_list_max-2))+2]]));
			}
		}
	}

	private void btl_skill_item_menu(GameLib app){
		// Mode 4 is the two-choice screen. Mode 1 shows items, and any other mode shows the skill
		// status menu.
		if(app.item_show_mode==4){
			window_draw(app, 6,102,948,74,4,1,100);
			window_draw(app, 6,464,948,74,4,1,100);

			int sx=554;
			int sy=176;
			int sx2=6;
			int sy2=410;
			// Style 16392 is 8 plus the 16384 bit, used only for the window of the selected
			// choice.
			if(app.stan_skill_idx==0){
				window_draw(app, sx,sy,400,KEY_SENSOR_INIT,16392,0,100);
			}else{
				window_draw(app, sx,sy,400,KEY_SENSOR_INIT,8,0,100);
			}
			if(app.stan_skill_idx==1){
				window_draw(app, sx2,sy2,400,KEY_SENSOR_INIT,16392,0,100);
			}else{
				window_draw(app, sx2,sy2,400,KEY_SENSOR_INIT,8,0,100);
			}
			draw_ptn_sub2(app, get_skill_icon2(app.stan_skill_no[0]), sx+KEY_DIR_SC_DN, sy+6, 60, 60, 0, 100, 100, 0,0,0,0, 0,0);
			draw_ptn_sub2(app, get_skill_icon2(app.stan_skill_no[1]), sx2+KEY_DIR_SC_DN, sy2+6, 60, 60, 0, 100, 100, 0,0,0,0, 0,0);

			int bw=get_ptn_width(app, 317);	//ブレイク
			// The burst button's pattern width is used for both offsets, so it is centred on
			// 480,320+KEY_DIR_MENU as if square.
			btl_burst_button_draw(app, 480-bw/2, 320-bw/2+KEY_DIR_MENU);

			__setColor(app, 0xffffff);
			setShadowColor(app, 0);
			if(japan){
				for(int ii=0;ii<2;ii++){
					// Each skill has two description lines, at table index skill*2 and skill*2+1.
					drawString_sub(app, skill_setumei_tbl[app.stan_skill_no[0]*2+ii], 480, 111+ii*KEY_DIR_18, 9);
					drawString_sub(app, skill_setumei_tbl[app.stan_skill_no[1]*2+ii], 480, 473+ii*KEY_DIR_18, 9);
				}
				drawString_sub(app, skill_name_tbl[app.stan_skill_no[0]], sx+60, sy+14, 8);
				drawString_sub(app, skill_name_tbl[app.stan_skill_no[1]], sx2+60, sy2+14, 8);
			}else{
				for(int ii=0;ii<2;ii++){
					drawString_sub(app, e_skill_setumei_tbl[app.stan_skill_no[0]*2+ii], 480, 111+ii*KEY_DIR_18, 9);
					drawString_sub(app, e_skill_setumei_tbl[app.stan_skill_no[1]*2+ii], 480, 473+ii*KEY_DIR_18, 9);
				}
				drawString_sub(app, e_skill_name_tbl[app.stan_skill_no[0]], sx+60, sy+14, 8);
				drawString_sub(app, e_skill_name_tbl[app.stan_skill_no[1]], sx2+60, sy2+14, 8);
			}

			// The choice windows register keys KEY_DIR_1 and KEY_DIR_2, matching stan_skill_idx 0
			// and 1.
			sys_key_req(KEY_DIR_1,sx,sy,400,KEY_SENSOR_INIT, 1, 2);
			sys_key_req(KEY_DIR_2,sx2,sy2,400,KEY_SENSOR_INIT, 1, 2);
		}else if(app.item_show_mode==1){
			menu_item_draw(app);
		}else{
			menu_stat_skill_draw(app);
		}
	}
}
