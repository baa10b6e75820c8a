/*
 * Controls how script messages advance and when player input reaches the message code.
 * next_msg_set clears the per-message flags on the GameLib object. When a message wait is pending,
 * it also resets the message state. When scr_msg_idx is -1, it further restores the window and
 * characters, frees images according to gamPha and may autosave. scr_go wraps scr_go_sub: it saves
 * joyTrg and joyCnt, zeroes them while any of several countdowns runs, calls scr_go_sub, then
 * restores them.
 */
using UnityEngine;
using UnityEngine.UI;

public partial class gameSystem {

	/**
	 * メッセージを次のメッセージにするための処理を行います。
	 * @param		app			ゲームシステムクラスへの参照
	 * @param		snd_flg		0以外なら、音声を一緒に止める

	*/
	private void next_msg_set(GameLib app , int snd_flg){
		// Clearing these request flags first keeps the sound, vibration and reward requests of the
		// finished message from applying to the next one.
		app.scr_snd_req_flg = app.scr_bgm_req_flg = app.scr_voice_req_flg = 0;
		app.mes_vib_flg = 0;
		app.mes_gold_flg = 0;
		app.mes_medal_flg = 0;
		app.mes_clear_save_flg = 0;
		app.mes_kakin_point_flg = 0;
		app.bup_not_clr = false;
		// Voice stops only when the caller passes a nonzero snd_flg and no effect is being drawn.
		if (app.efe_draw_flg == 0 && snd_flg != 0) {
			voi_stop (app);
		}

		if (app.mov_next_flg == false) {	//ビデオフラグ操作用変数を操作している時はクリアしない
			app.efe_draw_flg = 0;
			app.efe_draw_key_wait = 0;
		}

		app.msg_null_flg = 1;
		// With no wait pending, only a positive scr_msg_spd is reset to zero and the clearing
		// below is skipped.
		if (app.scr_msg_wait != 0) {
			if (app.gamPha == KEY_DIR_SC_DN) {
				app.joy_wait = 3;
			} else {
				app.not_flip_cnt = 2;
			}
			app.mes_fuki_bit = 0;		//メッセージ終了したらmes_fuki_bitをクリア
			app.mes_flg_bit = app.mes_hen_bit = app.mes_befe_bit = app.item_set_flg = app.item_clr_flg = app.top_msg_set_flg = app.tefe_set_flg = 0;
			app.mes_flg_hen_rnd_bit = app.mes_flg_hen_rnd_cnt = 0;
			app.old_scr_msg_wait = 1;
			scr_msg_clr(app);

			//winの折りたたみをもとに戻す
			if (app.scr_msg_idx == -1) {
				// Reached only when scr_msg_idx is -1; the map is marked for redraw only while
				// scr_hensu[7] is zero.
				app.cptDrw &= ~8;
				if (app.scr_hensu[7] == 0) {
					app.map_rewrite_flg = 1;
				}
				app.name_win_cod = 999;
				bup_set(app,0,3);
				app.scr_hensu[286] = 0;
				app.yad_plate_flg = 0;
				app.scr_msg_disp_up_flg = 0;
				app.scr_msg_win_put_flg = 0;
				fukidasi_ctrl(app , 0xfd);

				//使ってないと思われるものを解放
				app.scr_hensu[84] = -1;
				app.scr_msg_fuki_cancel_flg = 0;
				app.scr_msg_fuki_pos_x = 0;

				// Facing resets only for a non-player event character with neither 0x40 nor 0x80
				// set in gchr_flg and an image number in 0..KEY_DIR_19.
				if (app.eve_chr_num != app.plyIdx && (app.gchr_flg [app.eve_chr_num] & 0xc0) == 0 && app.gchr_image_num [app.eve_chr_num] >= 0 && app.gchr_image_num [app.eve_chr_num] <= KEY_DIR_19) {
					app.gchr_muki [app.eve_chr_num] = app.gchr_make_muki [app.eve_chr_num];
				}
				if (app.gamPha == 10) {
					app.not_flip_cnt = 3;	//横戦闘を抜ける時のフリップ予防
					image_delete(app , 4);	//フリップした時、a40.icl がメモリに残りっぱなし
				} else if (app.gamPha == KEY_DIR_SC_DN) {
					ctl_img_free(app);	//音声ファイルを閉じる
					if (shared_data.all_img [KEY_DIR_20] != -1) {
						image_delete(app , KEY_DIR_20);	//eve用img解放
					}
					if (shared_data.all_img [8] != -1) {
						image_delete(app , 8);	//pc_mcg解放
					}
				}
				// Example: move_chr_cnt 1 with move_aft_eve 5 takes the else branch, while
				// move_chr_cnt 2 sets the wait to 3 whatever move_aft_eve holds.
				if (app.move_chr_cnt > 0 && (app.move_aft_eve == -1 || app.move_chr_cnt > 1)) {
					// 移動終了後イベントが無い場合、複数のキャラが動いた場合は再移動
					app.scr_msg_wait = 3;
				} else {
					if (app.scr_flg[KEY_DIR_SC_DN] != 0) {
						app.scr_flg [KEY_DIR_SC_DN] = 0;
					}
				}
				app.scr_unprotect_flg = 0;
				shared_data.sys_window_flg &= ~0x20;

				app.ply_next_pos_wait = 5;

				app.scr_hensu[318] = 0;
				// game_q_save_flg is cleared before game_save runs with mode 3.
				if (sp_chr_save_chk(app) != 0 && app.scr_hensu[261] == 0) {
					game_q_save_flg = 0L;		//カードゲーム勝ったとき以外はオートセーブ
					game_save(app, now_get_game_time(app) , 3);
				}
				app.player_walk_end_flg_bk = 0;
				app.player_walk_end_flg = 0;
				app.bk_talk_id = talk_chk(app , app.plyIdx , app.gchr_x [app.plyIdx] , app.gchr_y [app.plyIdx] , app.gchr_move_muki [app.plyIdx] , 0);
				app.scr_voice_req_flg = 0;	// 3.X追加
			}
			mes_worp_chk(app);
			msg_jmp_chk(app);
			app.scr_now_chk_msg = -1;
			app.scr_tbox_msg_flg = 0;
			app.tbox_wep_idx = 0;
		} else {
			if (app.scr_msg_spd > 0) {
				app.scr_msg_spd = 0;
			}
			
		}
	}



	// 描画制御指定の消去
	private void cptDraw_clr (GameLib app, bool bupNotClr)
	{
		// With bupNotClr true, SYS_KEY_BUTTON_OFF ends up set even if msgFlg contained it.
		app.cptDrw &= ~app.msgFlg;
		if (bupNotClr == true) {
			app.cptDrw |= SYS_KEY_BUTTON_OFF;
		}
	}

	private int scr_go(GameLib app, int mode)
	{
		// When drawing starts after a call with a zero draw count, input is muted for the next
		// three calls.
		if (app.scr_msg_draw_cnt_old == 0 && app.scr_msg_draw_cnt != 0) {
			app.spc_key_zero_cnt_time = 3;
		}
		int ret;
		// The saved input is restored before returning, so only scr_go_sub sees the zeroed values.
		long joy = app.joyTrg, joyc = app.joyCnt;
		int old_line;
		if (app.not_key_zero_cnt_time > 0) {
			app.not_key_zero_cnt_time --;
			if (app.scr_msg_draw_cnt_old == 0) {
				if (app.not_key_zero_cnt_time > 10) app.not_key_zero_cnt_time = 10;
			}
		}
		if (app.scr_msg_draw_cnt_old == 0) {
			if (app.not_scr_msg_draw_cnt < 2) app.not_scr_msg_draw_cnt ++;
		} else {
			app.not_scr_msg_draw_cnt = 0;
		}
		int old_msg_cnt;
		old_msg_cnt = app.scr_msg_put_cnt;
		// not_scr_msg_draw_cnt reaches 2 after two calls in a row with no drawing, which stops
		// this two-call lock.
		if (app.scr_msg_put_cnt <= 0 &&
		                app.not_key_zero_cnt_time == 0 &&
		                app.not_scr_msg_draw_cnt < 2) {
			app.key_zero_cnt_time = 2;
		}

		//key_zero_cnt_timeを0より大きくすれば、キー入力を無効にできる。

		if (app.key_zero_cnt_time > 0 ||
		                (app.scr_msg_draw_flg_cnt != 0 && app.scr_msg_draw_flg_cnt_max > 0)) {
			if (app.scr_msg_draw_flg_cnt_max > 0) {
				app.scr_msg_draw_flg_cnt_max --;
			}
			app.key_zero_cnt_time --;
			app.joyTrg = 0;
			app.joyCnt = 0;
		}
		if (app.spc_key_zero_cnt_time > 0) {
			app.spc_key_zero_cnt_time --;
			app.joyTrg = 0;
			app.joyCnt = 0;
		}
		if (app.msg_null_flg == 0 && msg_skip_wait > 0) {
			msg_skip_wait --;
			app.joyTrg = 0;
			app.joyCnt = 0;
		}

		old_line = app.scr_msg_line;
		ret = scr_go_sub (app, mode);

		// Finishing the message on this call adds 2 to msg_skip_wait, which mutes input on later
		// calls while msg_null_flg is 0.
		if (old_msg_cnt != app.scr_msg_cnt_max
		                && app.scr_msg_put_cnt == app.scr_msg_cnt_max) {
			msg_skip_wait += 2;
		}

		if (app.scr_msg_record == 0 ||
		                old_msg_cnt != app.scr_msg_cnt_max) {
			if (app.scr_msg_put_cnt != 0 &&
			                app.scr_msg_put_cnt == app.scr_msg_cnt_max &&
			                app.scr_msg_draw_chk == 0) {
				// Setting scr_msg_draw_chk to 999 keeps this block from running again for the same
				// message.
				app.scr_msg_record = 1;
				app.scr_msg_draw_chk = 999;
			}
		}

		app.joyTrg = joy;
		app.joyCnt = joyc;
		// The next call compares its starting state against this saved count.
		app.scr_msg_draw_cnt_old = app.scr_msg_draw_cnt;
		app.scr_msg_draw_cnt = 0;
		return (ret);
	}
}
