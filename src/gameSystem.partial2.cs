/*
 * Advances the controlled character by one game frame. A queued item, skill or gold result is
 * handed to the script variables first and ends the frame. Otherwise shared counters on app tick
 * down, and the frame stops early while the character is mid-move, during one message-wait case,
 * or while the airship is moving. When gctrl_gchr_think returns 0 and the character has HP, the
 * method then handles tile-arrival events, menu and button input, and directional movement through
 * gctrl_gchr_move, in that order, before the floor-damage check. State is exchanged only through
 * fields of app, this class and the scr_hensu/scr_flg arrays; the result is 10 after ply_main_chg
 * swaps the controlled character, otherwise 0.
 */
using sys = System.Math;

public partial class gameSystem {
	/// <summary>
	/// Called once per frame. Every early exit returns 0 because ret is still 0 at those points;
	/// only the character-swap branch sets it to 10.
	/// </summary>
	private int gctrl_player_main (GameLib app) {

		int ret = 0;
		int work, work2, work3;
		int muki, move_flg;
		int mov_spd;

		// old_chx is reused: first it holds the index of the touched object (-1 none, -2 when an
		// action was started instead), and once movement begins it holds the x position from
		// before the move.
		int old_chx, old_chy;
		int chara_num;
		int atrb_num;

		// amida_chx starts as 60 / cel_move_cnt, the distance of one movement step; for example a
		// cel_move_cnt of 4 gives 15 units, so four steps cross a 60-unit cell. mov_srp_chk can
		// later replace it.
		int amida_chx;
		bool eve_go_flg;
		int work4;

		int dis_x, dis_y;

		sbyte main_type_flg, sub_type_flg, flo_mov_flg, fal_act_flg;
		int talk_cancel_flg;
		int work5;

		int pushkey;
		int is_sub;
		int work6, work7, work8, work9;
		int act_chr;
		int srp_end_flg;
		sbyte face_muki;

		int pos;

		/* エンカウント保管処理 */
		if (app.eat_keep_max != 0) {
			// Queued results are consumed from the end, one per frame: with eat_keep_max 3,
			// entries 2, 1 and 0 are handed over on three successive frames. Column 0 picks the
			// item table (0) or the skill table; column 1 is the table index, and a negative index
			// means gold.
			app.scr_hensu[1095] = 0;
			if (app.eat_keep_data[app.eat_keep_max - 1, 1] >= 0) {
				if (japan) {
					if (app.eat_keep_data[app.eat_keep_max - 1, 0] == 0) {
						/* アイテム */
						app.code_put_work_str[0] = item_nam_tbl[app.eat_keep_data[app.eat_keep_max - 1, 1]];
					} else {
						/* スキル */
						app.code_put_work_str[0] = skill_name_tbl[app.eat_keep_data[app.eat_keep_max - 1, 1]];
					}
				} else {
					if (app.eat_keep_data[app.eat_keep_max - 1, 0] == 0) {
						/* アイテム */
						app.code_put_work_str[0] = e_item_nam_tbl[app.eat_keep_data[app.eat_keep_max - 1, 1]];
					} else {
						/* スキル */
						app.code_put_work_str[0] = e_skill_name_tbl[app.eat_keep_data[app.eat_keep_max - 1, 1]];
					}
				}
			} else {
				/* ゴールド */
				app.code_put_work_str[0] = string.Empty;
				// Only the gold case clears slot 1 and sets scr_hensu[1095] to 1. The item and
				// skill cases write slot 0 only and leave scr_hensu[1095] at 0.
				app.code_put_work_str[1] = string.Empty;
				app.scr_hensu[1095] = 1;
			}

			/* プレイヤーイベント状態初期化 */
			app.eve_chr_num = 0;

			// Writing an event value into scr_hensu[3] and then setting scr_hensu[0] to 1 is the
			// pattern this method uses at every hand-off to the script variables.
			app.scr_hensu[3] = KEY_DIR_24;
			app.scr_hensu[0] = 1;
			// Returning here skips every later step, including input and movement, until the queue
			// is empty.
			app.eat_keep_max--;

			return 0;
		}

		/* 足踏み系待ち減算 */
		if (app.ply_next_pos_set_wait > 8) {
			// ply_next_pos_set_wait is clamped to 0..8 and counted down: 12 becomes 8 and then 7
			// this frame, 1 becomes 0, and a negative value becomes 0.
			app.ply_next_pos_set_wait = 8;
		}
		if (app.ply_next_pos_set_wait > 0) {
			app.ply_next_pos_set_wait--;
		}
		if (app.ply_next_pos_set_wait < 0) {
			app.ply_next_pos_set_wait = 0;
		}

		// Per-frame locals are reset here. -1 in old_chx and act_chr means no target.
		main_type_flg = sub_type_flg = flo_mov_flg = fal_act_flg = 0;
		old_chx = old_chy = -1;
		act_chr = -1;
		ret = 0;
		srp_end_flg = 0;
		muki = 0;
		chara_num = 0;
		atrb_num = 0;

		/* ゲーム中用シンクロタイマ */
		game_synch_timer++;

		/* マップ上部オブジェクト描画用 */
		app.map_top_obj_wind = 0;

		/* 床ダメージチェック用 */
		app.dmg_yuka_chk = 0;

		/* セレクトキー反応始め */
		if (old_select_out_flg > 0) {
			old_select_out_flg = 0;
		}

		/* セレクトキー振幅度合いチェック */
		if (((app.joyTrg | app.joy) & _KEY_DIR_SELECT) == 0) {
			/* Ｌキーが押されていない時 */
			if (mag_trg_flg != 0) {
				// mag_trg_cnt counts releases of the select key after a trigger and saturates at
				// 2. The first release gives 1, the second gives 2, and later releases keep it at
				// 2.
				mag_trg_flg = 0;
				mag_trg_cnt++;
				if (mag_trg_cnt > 1) {
					mag_trg_cnt = 2;
				}
			}
		} else if ((app.joyTrg & _KEY_DIR_SELECT) != 0) {
			/* Ｌキーが押された時 */
			mag_trg_flg = 1;
		}

		/* 移動時、画面スクロールのチェックタイミング調整用 */
		if (app.chg_key_flgw == 0) {
			// chg_key_flgw is a countdown. At 0, chg_key_flg clears only once chg_not_cnt and
			// last_sepa_cnt are also 0. A negative value is snapped to 0 and clears the flag at
			// once.
			if (app.chg_not_cnt == 0 && app.last_sepa_cnt == 0) {
				app.chg_key_flg = 0;
			}
		} else if (app.chg_key_flgw > 0) {
			app.chg_key_flgw--;
		} else {
			app.chg_key_flgw = 0;
			app.chg_key_flg = 0;
		}

		/* ハイタッチ高速移動 */
		if (app.now_mov_flg > 0) {
			// now_mov_flg counts down to 0 and is held there. It later shortens the wait before a
			// blocked step is forced through.
			app.now_mov_flg--;
		} else {
			app.now_mov_flg = 0;
		}

		/* スキルスペリオン高速移動 */
		if (app.first_suberi_flg > 0) {
			app.first_suberi_flg--;
		}

		/* 初期化 */
		app.chr_ind_spd = 0;
		app.move_masu_flg = 0;

		/* ネズミスキル使用中 */
		if ((app.scr_hensu[1434] & 2) != 0 && (app.scr_hensu[1434] & 128) != 0) {
			// move_masu_flg is reset to 0 every frame and set to 2 only when bits 2 and 128 of
			// scr_hensu[1434] are both set. That same test later makes the sub character move
			// alongside.
			app.move_masu_flg = 2;
		}

		/* システムメニュー使用中 */
		if ((app.joy & _KEY_DIR_SELECT) == 0) {
			app.select_cnt = 0;
		}

		/* よろずの位置が不正エラーダイアログ */
		if (app.not_worp_dialog_flg != 0) {
			// The dialog sequence: values 1 and 2 swallow input and advance; 3 swallows input,
			// shows the dialog once and advances to 4; any value of 4 or more returns to 0 on the
			// next frame.
			if (app.not_worp_dialog_flg < 4) {
				if (app.not_worp_dialog_flg < 3) {
					app.joy = app.joyTrg = 0;
					app.not_worp_dialog_flg++;
				} else if (app.not_worp_dialog_flg == 3) {
					app.joy = app.joyTrg = 0;
					app.not_worp_dialog_flg++;
					if (japan) {
						dialog(app, "Cannot proceed while carrying something!");
					} else {
						dialog(app, "It is not possible to pass here\n"
								  + " when carrying something. ");
					}
				}
			} else {
				app.not_worp_dialog_flg = 0;
			}
		}

		/* マップ再描画チェックフラグ立て */
		app.map_rewrite_flg = 1;

		/* 動けなくなったカウンター処理 */
		if (app.last_sepa_cnt > 0) {
			// last_sepa_cnt blocks the split, merge and swap keys while it is above 0; those
			// branches require 0.
			app.last_sepa_cnt--;
		}

		/* 足踏み以外の動きが発生する監視時間 */
		if (app.ply_next_pos_wait > 0) {
			app.ply_next_pos_wait--;
		}

		// The controlled index is re-read from scr_hensu[1435] every frame, so a script value
		// written there changes which character the rest of this method drives.
		app.plyIdx = (sbyte)app.scr_hensu[1435];


		///////////////////////////////
		/* トラップ以外でよろずに触れてはいけないエリアにいるか */

		amida_chx = 60 / cel_move_cnt;

		// is_sub is used only at the end of the think-busy branch, where it must be 0 for the
		// select key to set magTrg.
		is_sub = app.town_in_flg;

		if (chk_ply_spc(app, app.plyIdx, 0) != 0 || chk_ply_spc(app, app.plyIdx, 4) != 0) {
			is_sub = 1;
		}


		///////////////////////////////
		/* プレイヤーが移動中はなにもしません */
		if (move_play_chk(app, app.plyIdx)) {
			// While the character is between positions nothing else runs this frame, including the
			// floor-damage check.
			return ret;
		}

		if (app.move_aft_eve != -1 && app.move_chr_cnt == 1 && app.scr_msg_wait == 3) {
			return ret;
		}

		if (app.scr_flg[59] != 0) {
			app.scr_flg[59] = 0;
		}

		/* ワープ明けやエフェクトがすまないと出口チェックしない */
		if (app.ply_atr_now_eve_set_flg) {
			/* 出口チェックを先にやる */
			work = gctrl_chr_idx_search(app, app.plyIdx, app.gchr_x[app.plyIdx], app.gchr_y[app.plyIdx], 4);
			// Runs once after a warp or effect finishes. If the object underneath is the warp
			// object, its hit index is remembered and the search is repeated with the sub variant.
			// A found index goes into now_hit_chr_num, so the arrival check below ignores the
			// object the player is already standing on.
			if (work == app.worp_chr_idx) {
				app.now_hit_worp_idx = (short)app.worp_hit_idx;
				work = gctrl_chr_idx_search_sub(app, app.plyIdx, app.gchr_x[app.plyIdx], app.gchr_y[app.plyIdx], 4, 1);
			}
			if (work >= 0) {
				app.now_hit_chr_num = (short)work;
				app.makParCnt = 0;
			}
			// Clearing the flag here means this exit check runs only for the first frame after it
			// is raised.
			app.ply_atr_now_eve_set_flg = false;
		}


		///////////////////////////////
		if (app.air_ship_addy != 0 || app.air_ship_obj_x != 0 || app.air_ship_obj_y != 0) {
			/* ボタン無効化 */
			app.sftKeyChg = 0;
			// While any airship field is nonzero, soft buttons are disabled and the method returns
			// at the end of this block, so no input or movement is processed.
			app.sftKeyChg2 = 0;

			/* 飛行船の移動用 */
			if (app.air_ship_obj_x != 0) {
				// x moves toward air_ship_obj_x by one step per frame and snaps to the target once
				// within one step. For example x 100, target 160 and step 15 give 115, 130, 145
				// and then 160, which clears the target. Facing is 2 when moving toward smaller x
				// and 0 toward larger x.
				dis_x = app.air_ship_obj_x - app.gchr_x[app.plyIdx];
				work = dis_x;
				work2 = amida_chx;
				if (work < 0) {
					work *= -1;
					work2 *= -1;
					app.gchr_muki[app.plyIdx] = 2;
				} else if (work > 0) {
					app.gchr_muki[app.plyIdx] = 0;
				}
				if (work <= amida_chx) {
					work3 = app.air_ship_obj_x;
					app.air_ship_obj_x = 0;
				} else {
					work3 = app.gchr_x[app.plyIdx] + work2;
				}
				app.gchr_x[app.plyIdx] = app.gchr_object_x[app.plyIdx] = (short)work3;
				// ply_fmov_x holds the position multiplied by 65536 and is kept in step with
				// gchr_x.
				app.ply_fmov_x[app.plyIdx] = work3 * 65536;
			}
			if (app.air_ship_obj_y != 0) {
				// Same stepping for y into work5. Facing is 1 toward smaller y and 3 toward larger
				// y.
				dis_y = app.air_ship_obj_y - app.gchr_y[app.plyIdx];
				work4 = dis_y;
				work5 = amida_chx;
				if (work4 < 0) {
					work4 *= -1;
					work5 *= -1;
					app.gchr_muki[app.plyIdx] = 1;
				} else if (work4 > 0) {
					app.gchr_muki[app.plyIdx] = 3;
				}
				if (work4 <= amida_chx) {
					work5 = app.air_ship_obj_y;
					app.air_ship_obj_y = 0;
				} else {
					work5 = app.gchr_y[app.plyIdx] + work5;
				}
				app.gchr_y[app.plyIdx] = app.gchr_object_y[app.plyIdx] = (short)work5;
				app.ply_fmov_y[app.plyIdx] = work5 * 65536;
			}
			// After both targets are reached, air_ship_ofy changes by air_ship_addy each frame and
			// is clamped into 0..96. For example, with air_ship_addy -12 it takes 8 frames to go
			// from 96 to 0.
			if (app.air_ship_obj_x == 0 && app.air_ship_obj_y == 0) {
				/* 飛行船オフセット加算 */
				app.air_ship_ofy += app.air_ship_addy;
				if (app.air_ship_ofy <= 0) {
					/* 止める */
					app.air_ship_ofy = 0;
					app.air_ship_addy = 0;

					app.scr_hensu[3] = KEY_DIR_15;
					app.scr_hensu[0] = 1;
					// On reaching 0, the player position is copied into character 2 and into
					// scr_hensu[93]/[94] before the BGM request and encounter_init.
					app.scr_hensu[93] = app.gchr_x[2] = app.gchr_x[app.plyIdx];
					app.scr_hensu[94] = app.gchr_y[2] = app.gchr_y[app.plyIdx];

					map_bgm_req_set(app);
					encounter_init(app);
				} else if (app.air_ship_ofy >= 96) {
					/* 止める */
					app.air_ship_ofy = 96;
					app.air_ship_addy = 0;
				}
			}
			return ret;
		}



		/////////////////////
		/* 強制移動中でなく自動足踏み中でなければボタン有効 */
		if ((app.gchr_flg[app.plyIdx] & 3072) == 0 && app.heal_auto_pha == 0) {
			// Soft buttons are re-enabled only when the gchr_flg bits in 3072 (1024 and 2048) are
			// clear and no auto-heal prompt is running. sftKeyChg2 becomes 5 when scr_flg[138] is
			// set.
			app.sftKeyChg = 2;
			app.sftKeyChg2 = 0;

			if (app.scr_flg[138] != 0) {
				app.sftKeyChg2 = 5;
			}
		}

		// -202 is every bit except 1, 8, 64 and 128, the four direction bits decoded further down.
		// Any other key, when route_ctrl_init(3) returns nonzero, saves joyTrg into next_key_trg
		// and clears the touch target.
		if (((app.joy | app.joyTrg) & -202L) != 0 && GSYS.route_ctrl_init(3) != 0) {
			app.next_key_trg = app.joyTrg;
			ply_next_pos_init(app);
		}


		/////////////////////
		if (gctrl_gchr_think(app, (int)app.plyIdx, 1) == 0 && app.gchr_hp[app.plyIdx] > 0) {
			// A key saved by the route branch above replaces this frame's input once and is then
			// cleared to -1.
			if (app.next_key_trg != -1) {
				app.joy = app.joyTrg = app.next_key_trg;
			}
			app.next_key_trg = -1;

			/* 移動の時は移動前の座標 */
			if (app.scr_hensu[299] == 0) {
				// scr_hensu[251]/[252] record the position before any move, but only while
				// scr_hensu[299] is 0.
				app.scr_hensu[251] = app.gchr_x[app.plyIdx];
				app.scr_hensu[252] = app.gchr_y[app.plyIdx];
			}

			if (app.ply_efe_cnt < 0) {
				/* エフェクトが無ければ削除処理 */
				app.gchr_flg[app.plyIdx] &= -193;			/* エフェクト削除 */
			}

			/* 選んだよろずを格納 */
			app.scr_flg[10] = (sbyte)(1 + app.plyIdx);

			app.ply_fal_flg = 0;

			/* 最初だけあるメッセージを表示し、それ以外の時はイベントをします */
			if (app.iniMesFlg != 0) {
				// iniMesFlg 1 starts event 4. Any other nonzero value starts KEY_DIR_8 after
				// eve_msg_go_chk. Both clear the flag and end the frame.
				if (app.iniMesFlg == 1) {
					app.scr_hensu[3] = 4;
				} else {
					app.scr_hensu[3] = KEY_DIR_8;
					eve_msg_go_chk(app);
				}
				app.scr_hensu[0] = 1;
				app.iniMesFlg = 0;
				return ret;
			}

			/////////////////////
			/* 足場を使って移動中か */
			if (app.flo_idx_max > 0 && ply_status_chk(app, 2)) {
				// A positive mov_flo_dis_chk result marks the player as riding a moving floor.
				// flo_mov_flg later blocks the action-9 branch in the split-key handler.
				work5 = mov_flo_dis_chk(app, app.plyIdx, 0, 0);
				if (work5 > 0) {
					flo_mov_flg = 1;
					app.sftKeyChg2 = 0;
				}
			}

			/* 落とし穴を見つけたか */
			if (map_fal_chk(app, app.plyIdx) != 0) {
				// ply_fal_flg was zeroed above, so a nonzero value here was set by the calls made
				// since then. It is promoted to 2, which limits movement to four directions and
				// routes arrival to the fall branch. When it is still 0 and no moving floor is
				// under the player (negative result), fal_act_flg defers action 11 to the dispatch
				// below.
				if (app.ply_fal_flg != 0) {
					app.ply_fal_flg = 2;
					if ((app.scr_hensu[1434] & 2) == 0) {
						app.scr_hensu[1434] |= SYS_KEY_BUTTON_ON;
					}
				} else if (mov_flo_dis_chk(app, app.plyIdx, 0, 0) < 0) {
					fal_act_flg = 1;
				}
			} else if (app.ply_fal_flg != 0 || (app.ply_slw_cnt[app.plyIdx] <= 0 && app.scr_flg[KEY_DIR_3] != 0)) {
				// Snaps the position back onto the step grid. With a step of 15, x 127 gives 127 %
				// 15 = 7, so x becomes 120, and the object target moves with it.
				work6 = app.gchr_x[app.plyIdx] % (60 / cel_move_cnt);
				work7 = app.gchr_y[app.plyIdx] % (60 / cel_move_cnt);
				if (work6 != 0) {
					app.gchr_x[app.plyIdx] = app.gchr_object_x[app.plyIdx] -= (short)work6;
				}
				if (work7 != 0) {
					app.gchr_y[app.plyIdx] = app.gchr_object_y[app.plyIdx] -= (short)work7;
				}
			}

			/////////////////////
			/* スロウ終了 */
			if (app.ply_slw_cnt[app.plyIdx] <= 0 && app.scr_flg[KEY_DIR_3] != 0) {
				app.scr_flg[2] = 0;
			}

			/////////////////////
			app.worpWalkOld = app.worpWalk;

			// Arrival handling runs once per finished step: it needs no push target and bit 4 of
			// player_walk_end_flg, and that flag is cleared below. worpWalk counts down, capped to
			// 2 when touch_mov_cel_chk reports nonzero.
			if (app.pshChr == -1 && (app.player_walk_end_flg & 4) != 0) {
				if (app.worpWalk != 0) {
					if (touch_mov_cel_chk(app, app.plyIdx, 0) != 0 && app.worpWalk > 2) {
						app.worpWalk = 2;
					}
					app.worpWalk--;
				}

				app.player_walk_end_flg = 0;

				if (app.gchr_hp[app.plyIdx] <= 0) {
					return ret;
				}

				/* ワープを踏んだかのチェック */
				app.worp_on_flg = 0;

				/* 話せるキャラチェック */
				if (app.ms_lock_cnt > 0) {
					old_chx = -1;
				} else {
					// The touched object is filtered by airship state. Unless scr_flg[KEY_DIR_23]
					// is 2, type-11 objects are ignored; when it is 2, only type-11 objects count.
					// Objects with move type KEY_DIR_3 are always ignored. Index 0 passes
					// unfiltered because the test is > 0.
					old_chx = talk_chk(app, app.plyIdx, app.gchr_x[app.plyIdx],
			   				app.gchr_y[app.plyIdx], app.gchr_move_muki[app.plyIdx], 0);
					if (old_chx > 0) {
						if (app.scr_flg[KEY_DIR_23] != 2
							&& app.gchr_char_type[old_chx] == 11) {
							old_chx = -1;
						} else if (app.scr_flg[KEY_DIR_23] == 2
							&& app.gchr_char_type[old_chx] != 11) {
							old_chx = -1;
						} else if (app.gchr_move_type[old_chx] == KEY_DIR_3) {
							old_chx = -1;
						}
					}
				}

				/* ワープ出口判定 */
				chara_num = old_chx;
				// Warp-exit suppression. The warp object with the remembered hit index, and any
				// object equal to now_hit_chr_num, are ignored. Both memories are reset once the
				// player touches something else, so an exit only fires after the player has
				// stepped off and come back.
				if (old_chx == app.worp_chr_idx) {
					if (app.now_hit_worp_idx == app.worp_hit_idx) {
						old_chx = -1;
					}
				} else {
					if (chara_num < 0 || chara_num != app.now_hit_chr_num) {
						app.now_hit_worp_idx = -1;
					}
				}
				if (old_chx == app.now_hit_chr_num) {
					old_chx = -1;
				} else {
					if (chara_num < 0 ||chara_num != app.worp_chr_idx
						|| app.now_hit_worp_idx != app.worp_hit_idx) {
						app.now_hit_chr_num = -1;
					}
				}

				// bk_talk_id remembers the last object acted on and resets when nothing is
				// touched. The same object, or one that swt_on_off_chr_chk pairs with it,
				// therefore cannot fire again until the player leaves it.
				if (old_chx < 0) {
					app.bk_talk_id = old_chx;
					app.makParCnt = 0;
				} else {
					app.scr_move_flg = 4;

					if (old_chx == app.bk_talk_id
						|| swt_on_off_chr_chk(app, old_chx, app.bk_talk_id) != 0) {
						old_chx = -1;
					}
				}

				if (old_chx != -1 && old_chx != app.bk_talk_id) {
					/* 移動先情報をバックアップ */
					app.bk_talk_id = old_chx;

					/* イベント接触チップ? */
					if (app.gchr_move_type[old_chx] == 5 && app.gchr_image_num[old_chx] != 8) {
						/* 移動中だったら途中でストップ */
						if (app.gchr_spd[old_chx] > 0) {
							// Move-type-5 objects (other than image 8) never start an event from
							// here. If such an object is moving, flo_ply_sub_flg is set to 2, and
							// both indices are cleared.
							app.flo_ply_sub_flg = 2;
						}
						old_chx = app.bk_talk_id = -1;
					} else if (map_floor_chk(app, app.plyIdx, app.gchr_x[app.plyIdx],
						app.gchr_y[app.plyIdx], app.gchr_muki[app.plyIdx], 2) != 0) {
						old_chx = app.bk_talk_id = -1;
					} else {
						// スク変数セット
						app.scr_hensu[11] = (short)app.plyIdx;

						// Move type KEY_DIR_2 hands the object index to script 58 directly. Other
						// objects go through Scr_event_go_chk; on success message advance is
						// locked and, except for the warp object, scr_eve_move_suikomi_req is
						// issued for the object and the player.
						if (app.gchr_move_type[old_chx] == KEY_DIR_2) {
							app.scr_hensu[10] = (short)old_chx;
							app.scr_hensu[3] = 58;
							app.scr_hensu[0] = 1;
						} else if (Scr_event_go_chk(app, (short)old_chx)) {
							/* イベント起動開始 */
							app.msg_next_lock = 1;
							app.ply_plt_cnt = 0;
							app.map_name_pha = 0;
							app.jidou_muki = -1;
							if (old_chx != app.worp_chr_idx) {
								scr_eve_move_suikomi_req(app, old_chx, app.plyIdx);
							}
						} else {
							old_chx = app.bk_talk_id = -1;
						}
					}
				} else if (app.ply_fal_flg == 2) {
					/* 底なし沼落下 */
					if ((app.scr_hensu[1434] & 5) == 4
						|| (app.scr_hensu[1434] & 8) != 0) {
						// On narrow footing, the falling state in scr_hensu[1434] (bit 4 set with
						// bit 1 clear, or bit 8 set) starts action 9. old_chx = -2 then skips the
						// talk search below, which needs -1.
						ply_act_init(app, app.plyIdx, 9);
						old_chx = -2;
					}
				} else {
					// Mode 3 returns a value that is compared with the atrWlk thresholds.
					// atrWlk[3] is tested first, so a value at or below both thresholds takes the
					// fall or action-11 path. Values up to atrWlk[5] start srip_spc_key_set unless
					// spike_chk reports a spike.
					talk_cancel_flg = talk_chk(app, app.plyIdx, app.gchr_x[app.plyIdx],
						app.gchr_y[app.plyIdx], app.gchr_muki[app.plyIdx], 3);

					// -32769 clears bit 32768 of the player flags on every arrival that reaches
					// this branch.
					app.gchr_flg[app.plyIdx] &= -32769;

					if (talk_cancel_flg >= 0) {
						if (app.atrWlk[3] > 0 && talk_cancel_flg <= app.atrWlk[3]) {
							if (app.ply_fal_flg == 1) {
								if ((app.scr_hensu[1434] & 5) == 4
									|| (app.scr_hensu[1434] & 8) != 0) {
									ply_act_init(app, app.plyIdx, 9);
									old_chx = -2;
								}
							} else {
								ply_act_init(app, app.plyIdx, 11);
								old_chx = -2;
							}
						} else if (app.atrWlk[5] > 0 && talk_cancel_flg <= app.atrWlk[5]) {
							if (!spike_chk(app)) {
								srip_spc_key_set(app);
							}
						}
					}

					/* エンカウントチェック */
					if (app.ply_act_flg == -1) {
						// An encounter is rolled only when no action was started this frame
						// (ply_act_flg -1).
						encounter_chk(app);
					}
				}

				// Counts arrivals 1 to 5 and then wraps to 0, so spc_key_set mode 2 runs on every
				// fifth arrival.
				app.not_srip_cnt++;
				if (app.not_srip_cnt > 4) {
					app.not_srip_cnt = 0;
					spc_key_set(app, 0, 0, 2);
				}

				/* 蜘蛛の巣用タイマー発動チェック */
				work9 = app.gchr_x[app.plyIdx] + app.gchr_atr_size_x[app.plyIdx] / 2;
				// The cobweb check uses the centre of the player's hit box: x 120 with width 40
				// gives 140.
				int work10 =  app.gchr_y[app.plyIdx] + app.gchr_atr_size_y[app.plyIdx] / 2;
				cobweb_timer_chk(app, work9, work10);

				boots_ctrl(app);
			}

			// Dispatch after arrival: trace mode wins unless bit KEY_DIR_18 is set, then a pending
			// fall starts action 11 at the current position, and only then, with nothing touched
			// and no map effect, is input read.
			if ((app.scr_hensu[1434] & KEY_DIR_SHARP) != 0 || app.ply_sub_jmp_flg != 0) {
				if ((app.scr_hensu[1434] & KEY_DIR_18) == 0) {
					ply_trace(app);
					app.ply_buf_chk = 0;
				}
			} else if (fal_act_flg != 0) {
				app.chr_eve_pos_x = app.gchr_x[app.plyIdx];
				app.chr_eve_pos_y = app.gchr_y[app.plyIdx];
				ply_act_init(app, app.plyIdx, 11);
			} else if (old_chx == -1 && app.map_effect_mode == 0) {
				if (app.gchr_talk_id != -1) {
					// Releases the previous talk partner's facing before a new search.
					app.gchr_talk_flg[app.gchr_talk_id] = -1;
					app.gchr_talk_id = -1;
				}
				// The search uses the move direction first and, when not sliding, retries with the
				// facing. The result, or a SYS_KEY_BUTTON_ON-mode search when none is found,
				// drives ship_btn_ctrl.
				old_chx = talk_chk(app, app.plyIdx, app.gchr_x[app.plyIdx],
					app.gchr_y[app.plyIdx], app.gchr_move_muki[app.plyIdx], 1);
				if (app.ply_srp_cnt == 0 && old_chx == -1) {
					old_chx = talk_chk(app, app.plyIdx, app.gchr_x[app.plyIdx],
						app.gchr_y[app.plyIdx], app.gchr_muki[app.plyIdx], 1);
				}
				if (old_chx == -1) {
					/* ボタン有効チェック(botan_num変数) */
					ship_btn_ctrl(app, talk_chk(app, app.plyIdx, app.gchr_x[app.plyIdx],
						app.gchr_y[app.plyIdx], app.gchr_move_muki[app.plyIdx], SYS_KEY_BUTTON_ON));
				} else {
					ship_btn_ctrl(app, old_chx);
				}

				// Input is read only when the think counter is 0, or when tnk_act_chk allows it
				// and nothing is being pushed.
				if (app.gchr_think_cnt[app.plyIdx] == 0 || (tnk_act_chk(app, app.plyIdx) && app.pshChr == -1)) {
					// While a looping character is active and the message wait is 3, select on
					// that character ends its loop; no other input is read this frame.
					if (app.move_lop_chr >= 0 && app.scr_msg_wait == 3 && (app.joyTrg & _KEY_DIR_SELECT) != 0) {
						old_chx = chr_touch_chk(app, app.plyIdx, app.gchr_x[app.plyIdx], app.gchr_y[app.plyIdx]);
						if (old_chx == app.move_lop_chr) {
							move_lop_end_set(app, app.move_lop_chr);
						}
						app.genFlg = 0;
					} else if (app.scr_msg_wait == 0 && app.play_lock_cnt == 0
						&& main_type_flg == 0 && app.ply_efe_cnt < 0 && sub_type_flg == 0) {
						// The full input path needs no message wait, no play lock and no running
						// effect; otherwise the else branch below still sets genFlg so movement
						// can continue.
						shared_data.sys_window_flg |= KEY_DIR_2;

						/* ゲーム中用シンクロタイマ時間経過チェック */
						work = (int)(game_synch_timer - game_synch_timer_old);
						if (work > 1) {
							game_synch_timer++;
						}
						game_synch_timer_old = game_synch_timer;

						app.genFlg = 0;

						/* 二人目のキャラで押された時はソフトボタン　メニュー画面で一人目と入れ替えます。 */
						if (app.plyIdx == 1 && (app.joyTrg & 201326592L) != 0
							&& app.move_add_lock == 0) {
							app.ply_nor_skill_button = 0;
							app.joyTrg |= _KEY_DIR_17;
						}

						// With this setting at 0, holding 67108864 strips it and 134217728 from
						// all four input words and counts frames in ply_up_cnt. Reaching KEY_DIR_6
						// outside the airship state injects 16777216 instead. A release before
						// that re-injects 67108864 for one frame, for character 0 only, so a short
						// press arrives on release.
						if (app.sys_save[KEY_DIR_SC_DN] == 0) {
							if ((app.joy & 67108864L) != 0
								|| (app.joyTrg & 67108864L) != 0
								|| (app.joyAddTrg & 67108864L) != 0
								|| (app.joyAdd & 67108864L) != 0) {
								app.joy &= -201326593L;
								app.joyTrg &= -201326593L;
								app.joyAddTrg &= -201326593L;
								app.joyAdd &= -201326593L;

								if (app.ply_up_cnt < KEY_DIR_6) {
									app.ply_up_cnt++;
									if (app.ply_up_cnt == KEY_DIR_6 && app.scr_flg[KEY_DIR_23] == 0) {
										app.joy |= 16777216L;
										app.joyTrg |= 16777216L;
										app.joyAddTrg |= 16777216L;
										app.joyAdd |= 16777216L;
									}
								}
							} else if (app.ply_up_cnt > 0) {
								app.ply_up_cnt = 0;
								if (app.plyIdx == 0) {
									app.joyTrg |= 67108864L;
									app.joy |= 67108864L;
								}
							}
						} else {
							// With the setting on, 67108864 is removed, a 134217728 trigger is
							// mapped onto it, and a _KEY_DIR_14 trigger is mapped onto 16777216.
							app.joy &= -67108865L;
							app.joyTrg &= -67108865L;
							app.joyAddTrg &= -67108865L;
							app.joyAdd &= -67108865L;
							if ((app.joyTrg & 134217728L) != 0) {
								app.joy |= 67108864L;
								app.joyTrg |= 67108864L;
								app.joyAddTrg |= 67108864L;
								app.joyAdd |= 67108864L;
							} else if ((app.joyTrg & _KEY_DIR_14) != 0) {
								app.joy |= 16777216L;
								app.joyTrg |= 16777216L;
								app.joyAddTrg |= 16777216L;
								app.joyAdd |= 16777216L;
							}
						}

						// For character 0 with bit KEY_DIR_SC_UP of scr_hensu[1434], select with
						// bit 1024 removed is turned into 67108864.
						if (app.plyIdx == 0
							&& (app.joyTrg & _KEY_DIR_SELECT) != 0
							&& (app.scr_hensu[1434] & KEY_DIR_SC_UP) != 0) {
							app.joyTrg &= -1025L;
							app.joyTrg |= 67108864L;
						}

						// -566231041 clears the bits in 566231040, the same mask the swap test
						// below uses. Setting chg_not_cnt to 5 keeps them cleared on this frame
						// and the next four, and also stops chg_key_flg from clearing at the top
						// of the method.
						if ((app.scr_hensu[1434] & 76) != 0
							|| app.ply_act_flg == 3 || app.ply_act_flg == 2 || app.scr_flg[1652] != 0) {
							app.joyTrg &= -566231041L;
							app.joyAddTrg &= -566231041L;
							app.joyAdd &= -566231041L;

							/* フィールドに戻った時にあわてんぼうキー押下状態判定の為に飛ばす */
							app.chg_not_cnt = 5;
						}

						if (app.chg_not_cnt > 0) {
							app.joyTrg &= -566231041L;
							app.joyAddTrg &= -566231041L;
							app.joyAdd &= -566231041L;
						}

						if (app.chg_not_cnt > 0) {
							app.chg_not_cnt--;
						}

						if (app.movKey == 0 && app.worpWalk == 0
							&& (app.joy & DEF_KEY_MOVE) == 0) {
							shared_data.menuKeyChk = _KEY_DIR_SOFT1;
						}

						// While zoomed, any bit of 197376 starts effect KEY_DIR_7, clears
						// pinch_flg and is consumed. The same reaction appears in the action
						// branch and in directional input.
						if (layer_zoom[1] != 1f
							&& (app.joyTrg & 197376L) != 0) {
							efe_set(app, KEY_DIR_7, 3, 100, 0, 0);
							pinch_flg = 0;
							app.joyTrg &= -197377L;
						}

						// Auto-heal prompt. Phase 1 asks, and joyCnt bits 192 toggle selAsk
						// between 0 and 1. A confirm with KEY_DIR_4 or selAsk 0 runs hp_auto_heal,
						// and its result 1, 2 or anything else gives phase 3, 4 or 2. SOFT1 or a
						// "no" choice returns to 0.
						if (app.heal_auto_pha != 0) {
							if ((app.joyCnt & 192L) != 0) {
								snd_req_sub(app, KEY_DIR_7, 1);
								app.selAsk = (app.selAsk + 1) & 1;
							} else if ((app.joyTrg & 263424L) != 0) {
								if ((app.joyTrg & _KEY_DIR_SOFT1) == 0 && app.heal_auto_pha == 1) {
									snd_req_sub(app, KEY_DIR_8, 1);
									if ((app.joyTrg & _KEY_DIR_4) != 0 || app.selAsk == 0) {
										work9 = hp_auto_heal(app);
										app.heal_auto_pha = 2;
										if (work9 == 1) {
											app.heal_auto_pha = 3;
										} else if (work9 == 2) {
											app.heal_auto_pha = 4;
										}
									} else {
										app.heal_auto_pha = 0;
									}
								} else {
									snd_req_sub(app, KEY_DIR_8, 1);
									app.heal_auto_pha = 0;
								}
							} else if (app.heal_auto_pha == 1 && (app.joyTrg & _KEY_DIR_5) != 0) {
								snd_req_sub(app, KEY_DIR_8, 1);
								app.heal_auto_pha = 0;
							}

							/* 自動足踏み終了設定 */
							if (app.heal_auto_pha == 0) {
								// Leaving the prompt restores the soft buttons and holds
								// ply_next_pos_wait at 5.
								app.sftKeyChg = 2;
								if (app.scr_flg[138] != 0) {
									app.sftKeyChg2 = 5;
								}
								app.ply_next_pos_wait = 5;
							}
						} else {
							/* 移動中以外 */
							if (app.movKey == 0
								&& app.ply_next_pos_x == -1 && app.ply_next_pos_y == -1
								&& ((app.joy & _KEY_DIR_SOFT1) != 0 || (app.joyTrg & _KEY_DIR_SOFT1) != 0)) {
								/* ソフトボタン */
								if ((app.joyTrg & _KEY_DIR_SOFT1) != 0) {
									// Each menu branch tests the held key (joy) but acts only on
									// the trigger (joyTrg). Holding a key therefore still claims
									// its branch and keeps lower branches, including movement,
									// from running. All menu branches also need no step and no
									// touch target.
									snd_req_sub(app, KEY_DIR_8, 1);

									app.mnuFlg = KEY_DIR_18;
									app.sftKeyChg2 = 0;
									app.sftKeyChg = 0;
									app.scr_hensu[7] = 1;
									app.selMnu = 0;

									sel_ctrl_sub_init(app, 2, app.selMnu, KEY_DIR_SC_UP, 4, 1);
									// The position and facing saved here in
									// scr_hensu[294]/[295]/[1110] are written the same way when
									// the system menu opens.
									app.scr_hensu[294] = app.gchr_object_x[app.plyIdx];
									app.scr_hensu[295] = app.gchr_object_y[app.plyIdx];
									app.scr_hensu[1110] = app.gchr_muki[app.plyIdx];

									app.cur_col = 0;
									app.show_stat_sel = 0;
									app.show_chr = 0;
									app.show_skill_flg = 0;
									app.show_chr_sel = 0;
									app.sub_menu_flg = 0;
									app.item_chg_flg = 0;
									app.player_max = (sbyte)player_num_get(app);
									app.map_name_pha = 0;
									app.show_item_sel = 0;
									app.show_quest_sel = 0;
									app.jidou_muki = -1;	/* フリックorシフター対策 */
									app.genCnt = 0;
									app.menu_act_time = -5;
									app.menu_move_time[0] = 224 + screen_ofx;
									app.menu_move_time[1] = 0;
									app.menu_move_time[2] = 1;
									app.menu_move_time[3] = 0;
									app.menu_move_time[4] = -1;
									app.menu_move_time[5] = 0;
									app.menu_move_time[6] = -1;
									app.sub_cock_draw_cancel_flg = 0;

									app.menu_title = "MENU";
									shared_data.key_spr_not_draw = 1;
									cock_half_wait_init(app);
									ply_next_pos_init(app);
									sp_chr_save(app, app.scr_hensu[299], app.scr_hensu[300]);
									wep_work_err_chk(app);
								}
							} else if (app.movKey == 0 && app.ply_next_pos_x == -1 && app.ply_next_pos_y == -1
								&& (app.joy & _KEY_DIR_2) != 0 && app.sys_save[KEY_DIR_ALL] != 0) {
								/* システム */
								if ((app.joyTrg & _KEY_DIR_2) != 0
									&& app.scr_flg[KEY_DIR_1] == 0 && app.scr_hensu[261] == 0
									&& app.btl_jump == 0) {
									// The system menu opens only when scr_flg[KEY_DIR_1],
									// scr_hensu[261] and btl_jump are all 0; otherwise the held
									// key is ignored.
									snd_req_sub(app, KEY_DIR_8, 1);

									app.mnuFlg = KEY_DIR_SHARP;
									app.sftKeyChg2 = 0;
									app.scr_hensu[7] = 1;
									app.scr_hensu[294] = app.gchr_object_x[app.plyIdx];
									app.scr_hensu[295] = app.gchr_object_y[app.plyIdx];
									app.scr_hensu[1110] = app.gchr_muki[app.plyIdx];
									app.selMnu = KEY_DIR_SC_UP;
									app.selSys = 0;
									app.player_max = (sbyte)player_num_get(app);
									app.map_name_pha = 0;
									app.itemIdxSta = 0;
									app.itemIdx = 0;
									app.show_stat_sel = 0;
									app.show_chr = 0;
									app.selGrp = 0;
									app.selCurPos = -1;
									app.selCurSubPos = -1;
									app.item_use_mode = 0;
									app.use_item_num = -1;
									app.use_item_chr = -1;
									app.selEqu = 0;
									app.selUse = 0;
									app.selSubMnu = 0;
									app.jidou_muki = -1;	/* フリックorシフター対策 */
									app.menu_act_time = -1;
									app.sub_cock_draw_cancel_flg = 0;
									app.scut_save_flg = 1;

									shared_data.key_spr_not_draw = 1;
									cock_half_wait_init(app);
									ply_next_pos_init(app);
									menu_save_init(app);

									app.sftKeyChg = 0;
								}
							} else {
								if (app.movKey == 0 && app.ply_next_pos_x == -1 && app.ply_next_pos_y == -1
									&& app.sys_save[KEY_DIR_15] != 0
									&& ((app.joy & _KEY_DIR_3) != 0 || hp_history_btn_chk())) {
									/* HP記録 */
									if ((app.joyTrg & _KEY_DIR_3) != 0 || hp_history_btn_chk()) {
										// hp_history_btn_chk counts as both held and triggered.
										// Opening sets heal_auto_pha 1 and sftKeyChg 3, which
										// disables the button-enable check at the top until the
										// prompt closes.
										if (app.heal_auto_pha == 0) {
											snd_req_sub(app, KEY_DIR_8, 1);
											app.heal_auto_pha = 1;
											app.selAsk = 0;
											ply_next_pos_init(app);
											app.sftKeyChg = 3;
											app.sftKeyChg2 = 0;
											app.map_name_pha = 0;
										}
									}
								} else {
									if (app.movKey == 0 && app.ply_next_pos_x == -1 && app.ply_next_pos_y == -1
										&& (app.joy & _KEY_DIR_21) != 0) {
										// This key only clears the touch target.
										if ((app.joyTrg & _KEY_DIR_21) != 0) {
											ply_next_pos_init(app);
										}
									} else {
										if (app.movKey == 0 && app.ply_next_pos_x == -1 && app.ply_next_pos_y == -1
											&& ((app.map_full_flg == 0 && (app.joy & _KEY_DIR_0) != 0)
												|| ((app.map_full_flg == 1 && app.joy != 0)))) {
											/* 全画面マップ */
											if ((app.map_full_flg == 0 && (app.joyTrg & _KEY_DIR_0) != 0)
												|| (app.map_full_flg == 1 && app.joyTrg != 0)) {
												snd_req_sub(app, KEY_DIR_8, 1);
												// Toggles 0 and 1. When off, _KEY_DIR_0 is needed to
												// open; when on, any key closes.
												app.map_full_flg = (sbyte)((app.map_full_flg + 1) & 1);
											}
										} else {
											// Split or rejoin on 16777216 in joyAdd/joyAddTrg.
											// scr_hensu[269] and [270] must each be 0 or 1,
											// scr_hensu[1434] bit 1 must be clear, and
											// last_sepa_cnt must be 0.
											if (app.movKey == 0 && (app.scr_hensu[1434] & 1) == 0
											 && app.scr_hensu[269] >= 0 && app.scr_hensu[269] < 2
											 && app.scr_hensu[270] >= 0 && app.scr_hensu[270] < 2
											 && app.ply_fal_flg != 2 && app.last_sepa_cnt == 0
											 && ((app.joyAddTrg | app.joyAdd) & 16777216L) == 16777216L) {
												// Rejoin needs the sub character within 60 units.
												// Farther away, nothing happens except the chg_key
												// timing below.
												if ((app.scr_hensu[1434] & 2) != 0
													&& chr_dis_get(app, app.plyIdx, app.ply_sub_num, 0) < 60) {
													/* ネズミの時は合流 */
													app.scr_hensu[1434] &= -3;
													app.ply_sub_mov_flg = 0;
													ply_buf_chg(app, app.gchr_object_x[app.plyIdx], app.gchr_object_y[app.plyIdx], 0);
													app.last_sepa_cnt = 7;
													snd_req_sub(app, KEY_DIR_8, 1);
												} else if ((app.scr_hensu[1434] & 2) == 0) {
													/* 離れる */
													ply_act_init(app, app.plyIdx, 8);
													// Splitting starts action 8 and turns the sub
													// character to facing 3. last_sepa_cnt 7 blocks
													// another split or rejoin for seven frames.
													app.gchr_muki[app.ply_sub_num] = 3;
													app.last_sepa_cnt = 7;
													snd_req_sub(app, KEY_DIR_8, 1);
												}
												app.chg_key_flg = 0;
												app.chg_key_flgw = 7;
											} else if (app.movKey == 0 && (app.joyTrg & _KEY_DIR_MENU) != 0) {
												snd_req_sub(app, KEY_DIR_7, 1);
												app.magSelFlg = 1;
												ply_efe_draw_clr(app);
												app.map_name_pha = 0;
												app.sftKeyChg = 3;
												app.sftKeyChg2 = 0;
												shared_data._selNum = -1;
												shared_data.syswindow_key_on_wait = 1;
												shared_data.sys_window_flg &= -17;
											} else if (app.movKey == 0 && app.ply_next_pos_x == -1 && app.ply_next_pos_y == -1
												&& (app.joy & 512L) != 0 && app.sys_save[KEY_DIR_MAX] != 0) {
												/* 魚ネットワーク */
												if ((app.joyTrg & 512L) != 0) {
													snd_req_sub(app, KEY_DIR_8, 1);
													efe_set(app, 14, 5, 0, 0, 0);
													app.efe_end_next_pha = KEY_DIR_26;
													app.bk_gamPha = app.gamPha;
													app.jidou_muki = -1; /* フリックorシフター対策 */
												}
											} else {
												// The masked joyAddTrg must equal exactly one of the
												// three values, so pressing two swap keys together
												// matches none.
												if (app.movKey == 0 && app.worpWalk == 0
													&& app.last_sepa_cnt == 0
													&& ((app.joyAddTrg & 566231040L) == _KEY_DIR_8
														|| (app.joyAddTrg & 566231040L) == _KEY_DIR_9
														|| (app.joyAddTrg & 566231040L) == _KEY_DIR_15)) {
													/* 2人の内、しゃがむ人を代わる */
													app.chg_key_flg = 0;
													app.chg_key_flgw = 5;
													if ((app.scr_hensu[1434] & USER_KEY_BUTTON_MAX) == 0
														&& app.scr_hensu[269] >= 0 && app.scr_hensu[269] < 2
														&& app.scr_hensu[270] >= 0 && app.scr_hensu[270] < 2
														&& app.scr_flg[1652] == 0) {
														// 16777216 in the falling state starts action 9
														// unless riding a moving floor, and all input is
														// cleared.
														if ((app.joyTrg & 16777216L) != 0 && (
																(app.scr_hensu[1434] & 5) == 4
																|| (app.scr_hensu[1434] & 8) != 0)) {
															if (flo_mov_flg == 0) {
																app.last_sepa_cnt = 6;
																ply_act_init(app, app.plyIdx, 9);
																snd_req_sub(app, KEY_DIR_8, 1);
																app.joyTrg = app.joy = app.joyAdd = app.joyAddTrg = 0;
															}
														} else if ((app.scr_hensu[1434] & 1) == 0) {
															// Character 0 swaps with _KEY_DIR_9, character 1
															// with _KEY_DIR_8, and either with _KEY_DIR_15.
															if ((app.plyIdx == 0 && (app.joyAddTrg & _KEY_DIR_9) != 0)
																|| (app.plyIdx == 1 && (app.joyAddTrg & _KEY_DIR_8) != 0)
																|| (app.joyAddTrg & _KEY_DIR_15) != 0) {
																app.last_sepa_cnt = 6;

																/* 交代 */
																ply_main_chg(app);
																// When continue_flg is 2 the save is skipped and
																// last_sepa_cnt uses KEY_DIR_6 instead of 6.
																if (app.continue_flg != 2) {
																	sp_chr_save(app, app.scr_hensu[299], app.scr_hensu[300]);
																} else {
																	app.last_sepa_cnt = KEY_DIR_6;
																}
																app.joyTrg = app.joy = app.joyAdd = app.joyAddTrg = 0;
																snd_req_sub(app, KEY_DIR_8, 1);
																ret = 10;
														   	}
														}
													}
												} else if (app.movKey == 0
												   	&& ((app.joyTrg & 2348810240L) != 0
													|| (app.joy & _KEY_DIR_SELECT) != 0
													|| ((app.ply_next_talk_id != -1) && (app.ply_next_talk_id == old_chx) && (app.gchr_x[app.plyIdx] % 60 == 0) && (app.gchr_y[app.plyIdx] % 60 == 0))
													|| ((app.magTrg != 0) || (app.mag_atk_cnt != 0)))) {
													/* ZoomMode */
													if (layer_zoom[1] != 1f) {
														// The branch opens on a trigger in 2348810240, held
														// select, a pending touch-talk target equal to the
														// touched object while both coordinates are
														// multiples of 60, or a pending magic flag. While
														// zoomed, it only leaves zoom.
														efe_set(app, KEY_DIR_7, 3, 100, 0, 0);
														pinch_flg = 0;
														if (app.ply_next_pos_x != -1 || app.ply_next_pos_y != -1) {
															ply_next_pos_init(app);
														}
													} else {
														eve_go_flg = false;
														app.genFlg = 1;
														app.chg_key_flg = 0;
														app.chg_key_flgw = 5;

														// A 67108864 trigger by character 0 picks the
														// touched object as act_chr. The object must be type
														// 3, 8 or 10, or type 1 with flag 8 clear and
														// gchr_dmg -1, and its weight % 10 must be above 0.
														if ((app.joyTrg & 67108864L) != 0) {
															if (old_chx != -1 && app.plyIdx == 0) {
																if ((app.gchr_char_type[old_chx] == 3)
																	|| (app.gchr_char_type[old_chx] == 8)
																	|| (app.gchr_char_type[old_chx] == 10)
																	|| ((app.gchr_char_type[old_chx] == 1)
																		&& ((app.gchr_flg[old_chx] & 8) == 0)
																		&& (app.gchr_dmg[old_chx] == -1))) {
																	if ((app.gchr_weight[old_chx] % 10) > 0) {
																		act_chr = old_chx;
																	}
																}
															}
														} else if (((app.joyNowTrg & _KEY_DIR_SELECT) != 0)
																	|| ((app.ply_next_talk_id != -1) && (app.ply_next_talk_id == old_chx))) {
															app.jidou_muki = -1; //フリックorシフター対策

															// Talking is allowed only outside the airship state.
															// Scr_event_go_chk decides whether an event starts.
															if (old_chx != -1 && app.scr_flg[KEY_DIR_23] == 0) {
																app.scr_hensu[11] = (short)app.plyIdx;	/* スク変数用誰が話しかけられたか */
																eve_go_flg = Scr_event_go_chk(app, (short)old_chx);
																if (eve_go_flg) {
																	app.genFlg = 0;
																	app.gchr_talk_id = old_chx;
																	app.gchr_talk_flg[old_chx] = (sbyte)talk_dir_chk(app, old_chx, app.plyIdx);
																	if (app.gchr_talk_flg[old_chx] != -1) {
																		// The player faces opposite the partner's talk
																		// direction: a partner value of 1 gives (1 + 2) & 3
																		// = 3. Without one, move_muki_get aims the player at
																		// the partner, but only when move direction and
																		// facing differ.
																		app.gchr_muki[app.plyIdx] = (sbyte)((app.gchr_talk_flg[old_chx] + 2) & 3);
																	} else if (app.gchr_move_muki[app.plyIdx] != app.gchr_muki[app.plyIdx]) {
																		face_muki = move_muki_get(app, app.gchr_x[app.plyIdx], app.gchr_y[app.plyIdx],
																				app.gchr_x[old_chx], app.gchr_y[old_chx]);
																		app.gchr_move_muki[app.plyIdx] = app.gchr_muki[app.plyIdx] = face_muki;
																	}
																	app.map_name_pha = 0;
																}
															} else if (app.scr_hensu[299] == 0) {
																// With nothing touched and scr_hensu[299] 0,
																// scr_flg[KEY_DIR_23] selects the airship action: 0
																// boards at an image-104 object, 1 asks
																// ship_oriru_chk, and 2 starts the descent at an
																// image-104 object.
																if (app.scr_flg[KEY_DIR_23] == 0) {
																	/* 飛行船に乗れるか */
																	old_chx = talk_chk(app, app.plyIdx, app.gchr_x[app.plyIdx],
																 		app.gchr_y[app.plyIdx],
																 		app.gchr_move_muki[app.plyIdx], SYS_KEY_BUTTON_ON);
																	if (old_chx != -1 && app.gchr_image_num[old_chx] == 104) {
																		app.scr_hensu[3] = KEY_DIR_14;
																		app.scr_hensu[0] = 1;
																		app.air_ship_ofy = 0;
																		// A positive air_ship_addy makes the airship block
																		// above run from the next frame.
																		app.air_ship_addy = KEY_DIR_SC_UP;
																		app.jidou_muki = -1; /* フリックorシフター対策 */
																	}
																} else if (app.scr_flg[KEY_DIR_23] == 1) {
																	if (ship_oriru_chk(app) != 0) {
																		app.scr_hensu[3] = KEY_DIR_13;
																		app.scr_hensu[0] = 1;
																		app.scr_hensu[253] = app.gchr_x[1] = app.gchr_x[app.plyIdx];
																		app.scr_hensu[254] = app.gchr_y[1] = app.gchr_y[app.plyIdx];
																		app.jidou_muki = -1; /* フリックorシフター対策 */
																	}
																} else if (app.scr_flg[KEY_DIR_23] == 2) {
																	/* 飛行船から降りる */
																	old_chx = talk_chk(app, app.plyIdx, app.gchr_x[app.plyIdx],
																 		app.gchr_y[app.plyIdx],
																 		app.gchr_move_muki[app.plyIdx], SYS_KEY_BUTTON_ON);
																	if (old_chx != -1 && app.gchr_image_num[old_chx] == 104) {
																		airship_ori_pos_hosei(app);
																		// -12 drives air_ship_ofy down; reaching 0 finishes
																		// the landing in the airship block.
																		app.air_ship_addy = -12;
																		app.jidou_muki = -1; /* フリックorシフター対策 */
																	}
																}
															}
														}

														// When no event started and not on narrow footing,
														// the actor priority is ply_act_num, then the object
														// chosen above, then the sub character.
														if (!eve_go_flg && app.ply_fal_flg != 2) {
															if (app.ply_act_num > 0) {
																act_chr = app.ply_act_num;
															} else if (act_chr < 0) {
																act_chr = app.ply_sub_num;
															}

															// The action fires only on a 67108864 trigger by a
															// character other than index 1 with no magic attack
															// running; ply_act_chk's positive result selects the
															// action kind.
															if ((app.joyTrg & 67108864L) != 0 && app.plyIdx != 1 && app.mag_atk_cnt == 0) {
																work = ply_act_chk(app, act_chr);
																if (work > 0) {
																	ply_act_init(app, act_chr, work);
																}
															}

															app.spCnt = 0;
														}
													}
												} else {
													/* 進む */
													if ((app.gchr_flg[app.plyIdx] & SYS_KEY_BUTTON_MOVE_END) == 0) {
														// Walking. A pending quick save is written once at
														// the current position unless
														// SYS_KEY_BUTTON_MOVE_END is set.
														app.genFlg = 1;
														if (app.q_save_flg) {
															q_save(app, app.gchr_x[app.plyIdx], app.gchr_y[app.plyIdx], app.gchr_muki[app.plyIdx]);
															app.q_save_flg = false;
														}
													}
												}
											}
										}
									}
								}
							}
						}
					} else {
						// Input is not read, but genFlg still lets the movement code below finish
						// forced or sliding motion.
						app.genFlg = 1;

						if ((app.gchr_flg[app.plyIdx] & 3072) == 0 && app.play_lock_cnt == 0) {
							if (main_type_flg == 0 || app.ply_srp_cnt == 0) {
								if (sub_type_flg == 0
									&& app.movKey == 0
									&& app.q_save_flg) {
									q_save(app, app.gchr_x[app.plyIdx], app.gchr_y[app.plyIdx], app.gchr_muki[app.plyIdx]);
									app.q_save_flg = false;
								}
							}
						}
					}

					// muki -1 means no direction, 0 to 3 are the four single directions and 4 to 7
					// the diagonals.
					if (app.genFlg == 1) {
						app.gchr_think_cnt[app.plyIdx] = 0;
						muki = -1;
						mov_spd = amida_chx;

						/* ネズミ操作で2Pはダッシュしない */
						if ((app.scr_hensu[1434] & 2) == 0
							|| (app.scr_hensu[1434] & 128) == 0) {
							// The double step is never used in the two-character mode (bits 2 and
							// 128), during warp walking, during a script lock or while pushing.
							if (app.worpWalk == 0
								&& Scr_lock_chk(app) == false
								&& app.pshChr == -1
								&& speed_max_chk(app) != 0) {
								mov_spd = amida_chx * 2;
							}
						}

						// In the airship state the speed is two steps, or one step when the low
						// byte of scr_flg[KEY_DIR_23] is 1.
						if (app.scr_flg[KEY_DIR_23] != 0) {
							mov_spd = 60 / cel_move_cnt * 2;
							if ((app.sys_save[KEY_DIR_10] & KEY_DIR_1) != 0) {
								mov_spd = 60 / cel_move_cnt * 2;
							}
							if ((app.scr_flg[KEY_DIR_23] & 255) == 1) {
								mov_spd = 60 / cel_move_cnt;
							}
						}

						if (main_type_flg == 0) {
							app.ply_srp_cnt = 0;
						}

						/* よろずを歩かせるぞ */
						if (app.worpWalk != 0) {
							// Warp walking keeps the current facing, with joy_wait held at least
							// 3.
							muki = app.gchr_muki[app.plyIdx];
							if (app.joy_wait < 3) {
								app.joy_wait = 3;
							}
						} else if (app.play_lock_cnt == 0) {
							if (main_type_flg == 0 || app.ply_srp_cnt == 0) {
								if (sub_type_flg == 0 && app.movKey == 0
									/* 拡大表示中は操作させない */
									&& pinch_flg == 0
									&& (app.joy & 50176L) == 0) {
									// Directional input is read only when none of the bits in
									// 50176 is held and pinch zoom is off.
									app.itemIdx = app.itemIdxSta = 0;
									app.player_walk_end_flg_bk = 0;
									chk_ply_spc_ctrl(app);
									shared_data.sys_window_flg |= KEY_DIR_2;

									if (app.sys_save[KEY_DIR_14] > 1) {
										// pushkey keeps the direction bits newly pressed this
										// frame: old 64 and now 64|1 gives 1. In the else branch
										// touch_pos_chg_key may also write a direction from the
										// touch position through the ref argument.
										pushkey = (int)((app.joy ^ app.mov_joy_old)
											& app.joy
											& DEF_KEY_MOVE);
									} else {
										/* 押しっぱなしタッチ移動設定で使う */
										pushkey = (int)((app.joy ^ app.mov_joy_old)
											& app.joy
											& DEF_KEY_MOVE);

										touch_pos_chg_key(app, ref pushkey, mov_spd);

										if (app.ply_next_pos_x != -1 || app.ply_next_pos_y != -1) {
											app.jidou_muki = -1;
										}
									}

									/* ZoomMode */
									if ((pushkey != 0 || (app.sys_save[KEY_DIR_14] <= 1 && touch_pos_x[0] != -1))
										&& layer_zoom[1] != 1f) {
										// Any direction while zoomed is dropped and only leaves
										// zoom.
										pushkey = 0;
										app.joy = 0;
										efe_set(app, KEY_DIR_7, 3, 100, 0, 0);
										pinch_flg = 0;
										if (app.ply_next_pos_x != -1 || app.ply_next_pos_y != -1) {
											ply_next_pos_init(app);
										}
									} else if ((pushkey & DEF_KEY_MOVE) == 0 && (app.joy & DEF_KEY_MOVE) != 0
										&& (app.mov_joy_old & DEF_KEY_MOVE) == (app.joy & DEF_KEY_MOVE)) {
										/* 押しっぱなし移動設定 */
										muki = app.mov_vec;
									} else {
										// Diagonals are checked first from held plus new bits:
										// 128+1 gives 5, 128+8 gives 6, 64+1 gives 4, 64+8 gives
										// 7. Otherwise one new bit decides, in the order 128 (2),
										// 64 (0), 1 (1), 8 (3).
										atrb_num = (int)((app.mov_joy_old & app.joy | pushkey)
											& DEF_KEY_MOVE);

										if ((atrb_num & 128L) != 0
											&& (atrb_num & 1L) != 0) {
											muki = 5;
										} else if ((atrb_num & 128L) != 0
											&& (atrb_num & 8L) != 0) {
											muki = 6;
										} else if ((atrb_num & 64L) != 0
											&& (atrb_num & 1L) != 0) {
											muki = 4;
										} else if ((atrb_num & 64L) != 0
											&& (atrb_num & 8L) != 0) {
											muki = 7;
										} else if ((pushkey & 128L) != 0) {
											muki = 2;
										} else if ((pushkey & 64L) != 0) {
											muki = 0;
										} else if ((pushkey & 1L) != 0) {
											muki = 1;
										} else if ((pushkey & 8L) != 0) {
											muki = 3;
										}

										// Quick save: moving frames raise game_q_save_flg and set
										// the wait to 1. The first still frame only uses up the
										// wait; the next still frame saves with mode 3 if
										// scr_hensu[261] is 0.
										if (muki == -1) {
											if (game_q_save_wait > 0) {
												game_q_save_wait--;
											} else {
												if (game_q_save_flg > 0 && app.scr_hensu[261] == 0) {
													game_q_save_flg = 0;
													game_save(app, now_get_game_time(app), 3);
												}
											}
										} else {
											game_q_save_flg++;
											game_q_save_wait = 1;
										}
									}

									/* 押されていないので前回キーを利用して移動させる */
									if (muki == -1) {
										// key_vect_get supplies a direction from held keys when no
										// new press decided one. mov_joy_old and mov_vec are
										// updated only inside this input block.
										muki = key_vect_get(app.joy);
									}
									app.mov_joy_old = (int)app.joy;
									app.mov_vec = muki;
								}
							}
						}

						// With sys_save[KEY_DIR_ANA_ALL2] set, the stored auto direction is used
						// when no key gives one.
						if (muki == -1 && app.sys_save[KEY_DIR_ANA_ALL2] != 0) {
							muki = app.jidou_muki;
						}

						if (muki >= 0) {
							if (app.scr_flg[KEY_DIR_2] != 0) {
								app.movKey = 1;
							}
							app.ply_srp_flg = 0;

							/* 足場を渡っているときは2方向しか動けないように */
							if (app.ply_fal_flg == 2) {
								// On narrow footing, diagonals 4..7 fold to 0..3.
								if (muki > 3) {
									muki -= 4;
								}
								if (app.scr_hensu[3] == KEY_DIR_MENU || app.ply_ent_flg != 0) {
									muki = -1;
								}
							} else if (app.scr_hensu[3] == KEY_DIR_MENU || app.ply_ent_flg != 0) {
								muki = -1;
							} else if (app.gchr_move_muki[app.plyIdx] != muki) {
								// Diagonals take a horizontal facing: 4 and 7 face 0, 5 and 6 face
								// 2, the same values the airship code uses for larger and smaller
								// x.
								work2 = muki;
								if (muki > 3) {
									switch (muki) {
									case 4:
										work2 = 0;
										break;
									case 5:
									case 6:
										work2 = 2;
										break;
									case 7:
										work2 = 0;
										break;
									}
								}
								app.ply_fmov_muki[app.plyIdx] = app.gchr_move_muki[app.plyIdx] = (sbyte)muki;

								/* キャラの向き変更 */
								app.gchr_muki[app.plyIdx] = (sbyte)work2;
								// With player_old_mov 0, a change of direction only turns the
								// character this frame and the step waits for the next frame.
								if (player_old_mov == 0) {
									muki = -1;
									app.movKey = 0;
								}
							}

							if (app.sys_save[KEY_DIR_ANA_ALL2] != 0 && app.ply_next_pos_x == -1 && app.ply_next_pos_y == -1) {
								app.jidou_muki = (sbyte)muki;
							}
						} else {
							if (app.movKey == 1 || ((main_type_flg != 0 && app.ply_srp_cnt > 0)
									|| (sub_type_flg != 0))) {
								// With no direction, a key-driven step or slide still finishes:
								// bits 192 are set, and mov_srp_chk turns one or two steps into
								// the distance used for both amida_chx and mov_spd.
								app.gchr_flg[app.plyIdx] |= 192;

								srp_end_flg = 1;

								if (main_type_flg != 0) {
									mov_spd = 60 / cel_move_cnt;
									muki = app.gchr_move_muki[app.plyIdx];
									mov_spd *= 2;
									if (app.gchr_move_muki[app.plyIdx] <= 3) {
										work2 = (sbyte)(((int)app.gchr_move_muki[app.plyIdx] + 2) & 3);
										if (app.gchr_muki[app.plyIdx] != app.gchr_move_muki[app.plyIdx]
											&& app.gchr_muki[app.plyIdx] != work2) {
											app.gchr_muki[app.plyIdx] = app.gchr_move_muki[app.plyIdx];
										}
									}
								} else {
									muki = app.gchr_muki[app.plyIdx];
									mov_spd = 60 / cel_move_cnt;
								}
								amida_chx = mov_srp_chk(app, app.plyIdx, mov_spd, (main_type_flg != 0 ? 0 : 1));

								mov_spd = amida_chx;
							}

							// Stop counters reset whenever no direction is given.
							app.gchr_stp_cnt[app.plyIdx] = 0;
							app.ply_jmp_cnt = 0;
						}

						app.scr_hensu[92] = app.gchr_muki[app.plyIdx];

						if (muki >= 0) {
							/* 蜘蛛の巣の移動ペナルティ */
							if (cobweb_ctrl_cnt > 0 && cobweb_speed_down_chk(app, app.gchr_x[app.plyIdx], app.gchr_y[app.plyIdx]) != -1) {
								// Even speeds halve and odd speeds drop to a third: 30 gives 15,
								// 15 gives 5.
								if (mov_spd / 2 * 2 == mov_spd) {
									mov_spd /= 2;
								} else {
									mov_spd /= 3;
								}
							}


							app.player_walk_end_flg = 1;

							if (app.ply_fal_flg == 0 && main_type_flg == 0) {
								ply_pos_correct(app, app.plyIdx, mov_spd);
							}

							// From here old_chx and old_chy hold the position before the move,
							// used to detect a blocked step and to push the player back.
							old_chx = app.gchr_x[app.plyIdx];
							old_chy = app.gchr_y[app.plyIdx];

							app.move_add_muki = (sbyte)muki;

							move_flg = gctrl_gchr_move(app, app.plyIdx, (sbyte)muki, (short)amida_chx, 0, mov_spd, 1);

							/* 移動したか */
							if (move_flg == 0) {
								// An unchanged position calls spc_key_set mode 4. An x change
								// records muki + 1 in map_top_obj_wind_flg.
								if (app.gchr_x[app.plyIdx] == old_chx && app.gchr_y[app.plyIdx] == old_chy) {
									spc_key_set(app, 0, 0, 4);
								}

								if (app.gchr_x[app.plyIdx] != old_chx) {
									app.map_top_obj_wind_flg = (sbyte)(muki + 1);
								}

								// With touch setting 1, six stalled frames in a row drop the touch
								// target.
								if (app.sys_save[KEY_DIR_14] == 1
									&& app.gchr_x[app.plyIdx] == old_chx && app.gchr_y[app.plyIdx] == old_chy) {
									app.ply_next_move_not_cnt++;
									if (app.ply_next_move_not_cnt > 5) {
										ply_next_pos_init(app);
										app.ply_next_move_not_cnt = 0;
									}
								} else {
									app.ply_next_move_not_cnt = 0;
								}

								if (app.scr_move_flg == 0) {
									if (app.ply_fal_flg != 2 || app.ply_act_flg == 11) {
										// Probe: the position is moved to the target for a
										// talk_chk mode-99 look-ahead, with gchr_spd briefly set
										// from move_add_muki: two steps, or three for 6 and 7. The
										// old speed is restored right after.
										work3 = (int)app.gchr_spd[app.plyIdx];

										work6 = app.gchr_x[app.plyIdx];
										app.gchr_x[app.plyIdx] = app.gchr_object_x[app.plyIdx];											/* x格子移動終了後 */
										work7 = app.gchr_y[app.plyIdx];
										app.gchr_y[app.plyIdx] = app.gchr_object_y[app.plyIdx];											/* y格子移動終了後 */

										work8 = muki;
										switch (app.move_add_muki) {
										case 3:
											work4 = app.gchr_spd[app.plyIdx] = (short)(60 / cel_move_cnt * 2);
											break;
										case 6:
										case 7:
											work4 = app.gchr_spd[app.plyIdx] = (short)(60 / cel_move_cnt * 3);
											break;
										default:
											work4 = app.gchr_spd[app.plyIdx] = (short)(60 / cel_move_cnt * 2);
											break;
										}
										work5 = talk_chk(app, app.plyIdx, app.gchr_object_x[app.plyIdx], app.gchr_object_y[app.plyIdx], (sbyte)work8, 99);
										app.gchr_spd[app.plyIdx] = (short)work3;

										if (work5 >= 0) {
											// Target at or below atrWlk[3]: the player is held
											// back and ply_hit_mv_cnt counts frames toward a
											// limit. The limit is 1 while now_mov_flg runs,
											// otherwise 6 (japan) or 7, plus 10 if spc_key_info is
											// nonzero, doubled. Not fast, japan and no key gives
											// 12.
											if (app.atrWlk[3] > 0 && work5 <= app.atrWlk[3]) {
												if (app.now_mov_flg > 0) {
													if (japan) {
														work9 = 1;
													} else {
														work9 = 1;
													}
												} else {
													if (japan) {
														work9 = 6;
													} else {
														work9 = 7;
													}
												}

												if (spc_key_info(app) != 0) {
													work9 += 10;
												}

												app.gchr_x[app.plyIdx] = (short)old_chx;
												app.gchr_y[app.plyIdx] = (short)old_chy;
												app.ply_fmov_x[app.plyIdx] = old_chx * 65536;
												app.ply_fmov_y[app.plyIdx] = old_chy * 65536;

												work9 *= 2;
												if (app.ply_hit_mv_cnt < work9) {
													app.ply_hit_mv_cnt++;
													// Past KEY_DIR_SC_UP frames, with a random bit
													// clear, spc_key_set mode 4 runs. Past 6 frames
													// spc_key_chk runs. Either way the count drops by 10
													// once spc_key_info clears, floored at 0.
													if (app.ply_hit_mv_cnt > KEY_DIR_SC_UP
														&& (srnd(app) & KEY_DIR_1) == 0) {
														if (spc_key_info(app) != 0) {
															spc_key_set(app, 0, 0, 4);
															if (spc_key_info(app) == 0) {
																app.ply_hit_mv_cnt -= 10;
															}
															if (app.ply_hit_mv_cnt < 0) {
																app.ply_hit_mv_cnt = 0;
															}
														}
													} else if (app.ply_hit_mv_cnt > 6 && spc_key_info(app) != 0) {
														spc_key_chk(app);
														if (spc_key_info(app) == 0) {
															app.ply_hit_mv_cnt -= 10;
														}
														if (app.ply_hit_mv_cnt < 0) {
															app.ply_hit_mv_cnt = 0;
														}
													}
													app.gchr_object_x[app.plyIdx] = (short)old_chx;
													app.gchr_object_y[app.plyIdx] = (short)old_chy;
												} else {
													// At the limit the step is forced with move_masu_flg
													// 1 at twice the probe distance, the previous
													// move_masu_flg is restored, and the count resets.
													app.gchr_object_x[app.plyIdx] = (short)old_chx;
													app.gchr_object_y[app.plyIdx] = (short)old_chy;
													work2 = app.move_masu_flg;
													app.move_masu_flg = 1;
													move_flg = gctrl_gchr_move(app, app.plyIdx, (sbyte)work8,
													(short)(work4 * 2), 0, (int)60 / cel_move_cnt, 1);
													app.move_masu_flg = work2;

													app.ply_hit_mv_cnt = 0;
												}
											} else if (app.atrWlk[5] > 0 && work5 <= app.atrWlk[5]) {
												// Target up to atrWlk[5]: spc_key_set mode 1 with
												// the held direction bits unless a key is already on
												// or spike_chk reports a spike. The position from
												// before the probe is restored.
												if (app.spc_key_on == 0 && !spike_chk(app)) {
													spc_key_set(app, app.joy & DEF_KEY_MOVE, KEY_ALL_WORK_IDX / (60 / cel_move_cnt), 1);
												}
												app.ply_hit_mv_cnt = 0;
												app.gchr_x[app.plyIdx] = (short)work6;
												app.gchr_y[app.plyIdx] = (short)work7;
											} else {
												app.ply_hit_mv_cnt = 0;
												app.gchr_x[app.plyIdx] = (short)work6;
												app.gchr_y[app.plyIdx] = (short)work7;
											}
										} else {
											// Nothing at the target restores the pre-probe
											// position and sets mini_map_wait.
											app.ply_hit_mv_cnt = 0;
											app.gchr_x[app.plyIdx] = (short)work6;
											app.gchr_y[app.plyIdx] = (short)work7;
											app.mini_map_wait = KEY_DIR_2;
										}
									} else {
										app.ply_hit_mv_cnt = 0;
									}
								} else {
									app.ply_hit_mv_cnt = 0;
								}
							} else {
								app.ply_hit_mv_cnt = 0;
							}

							/* ネズミスキル中 */
							if ((app.scr_hensu[1434] & 2) != 0
								&& (app.scr_hensu[1434] & 128) != 0) {
								// In the two-character mode the sub character takes the same step.
								gctrl_gchr_move(app, app.ply_sub_num, (sbyte)muki, (short)amida_chx, 0, mov_spd, 1);
								player_main_sub(app, app.ply_sub_num);
							}

							if ((app.scr_hensu[1434] & SYS_KEY_BUTTON_ON) != 0) {
								ply_buf_chg(app, app.gchr_object_x[app.plyIdx], app.gchr_object_y[app.plyIdx], 0);
							}
						}

						if  ((app.ply_nor_skill == 0 && app.ply_nor_skill_button != 0
							&& app.plyIdx == 0)
							|| (app.ply_nor_skill_button != 0 && app.plyIdx != 0)) {
							if (app.ply_nor_skill_button > 0) {
								app.ply_nor_skill_button--;
							}
						}
					}
				}
			}

			// magTrg lasts one frame: it is set in the think-busy branch below and consumed by the
			// action branch on the next pass.
			app.magTrg = 0;


			/////////////////////////////////////////////////////////////////////////////
			/* 会話中と移動中に呪いダメージを受けないのだな */
			if (app.scr_hensu[304] == 0 && Scr_lock_chk(app) == false && app.scr_msg_wait == 0
				&& (app.gchr_x[app.plyIdx] == app.gchr_object_x[app.plyIdx]
					&& app.gchr_y[app.plyIdx] == app.gchr_object_y[app.plyIdx])) {
				// Floor damage is armed only when standing exactly on the move target, with no
				// script lock, no message and scr_hensu[304] 0.
				app.dmg_yuka_chk = 2;
			}

			if ((app.scr_hensu[1434] & 6) == 0) {
				// Without bits 2 and 4, the sub character's 192 bits are cleared and then set
				// again if its partner has flag 8 or a slide is running.
				app.gchr_flg[app.ply_sub_num] &= -193;

				// work is the sub index's low bit and work2 the other slot ((work + 1) & 1): sub 1
				// gives work 1 and work2 0. The sub copies the partner's facing.
				work = app.ply_sub_num & 1;
				work2 = work + 1 & 1;
				if ((app.gchr_flg[work2] & 8) != 0) {
					app.gchr_flg[work] |= 192;
					app.gchr_muki[work] = app.gchr_muki[work2];
				}
				if (app.ply_srp_cnt > 0 || sub_type_flg != 0) {
					app.gchr_flg[app.ply_sub_num] |= 192;
				}
			}

		} else {
			if (is_sub == 0 && app.player_walk_end_flg != 0
				&& (app.joyTrg & _KEY_DIR_SELECT) != 0)  {
				app.magTrg = 1;
			}

			if (app.chr_ind_spd != 0) {
				// chr_ind_spd is zeroed at the top of each frame, so this runs only when a call
				// made earlier in the same frame sets it.
				gctrl_gchr_move(app, app.ply_sub_num, (sbyte)app.chr_ind_muki, (short)app.chr_ind_spd, 0, app.chr_ind_spd, 1);
				player_main_sub(app, app.ply_sub_num);
			}
		}

		if (srp_end_flg != 0 && app.ply_srp_cnt > 0) {
			// Counts the slide down once per frame that ended a slide above.
			app.ply_srp_cnt--;
		}

		/* 床ダメージ */
		if (app.dmg_yuka_chk != 0) {
			work3 = 0;
			work4 = 0;

			work5 = 0;

			// Row pos of map_dmg_ptn_tbl holds a damaging pattern range in columns 0 and 1 and a
			// map_ptn_no_get argument in column 2; -1 in column 0 disables the check. The first of
			// four sample points in the range records its 60-unit cell.
			pos = gctrl_map_png_idx_get(app);
			work9 = -1;
			if (map_dmg_ptn_tbl[pos, 0] != -1) {
				for (work6 = 0; work6 < 4; work6++) {
					// work6 0..3 gives two x offsets (work6 % 2) by two y offsets (work6 / 2), one
					// from each of two columns and two rows.
					work9 = map_ptn_no_get(app, app.gchr_x[app.plyIdx] + KEY_DIR_16 - KEY_DIR_1 + work6 % 2 * KEY_DIR_15, app.gchr_y[app.plyIdx] + KEY_DIR_ANA_ALL - KEY_DIR_1 + work6 / 2 * KEY_DIR_6, map_dmg_ptn_tbl[pos, 2]);
					if (work9 >= map_dmg_ptn_tbl[pos, 0] && work9 <= map_dmg_ptn_tbl[pos, 1]) {
						work3 = 1;
						work4 = (app.gchr_x[app.plyIdx] + KEY_DIR_16 - KEY_DIR_1 + work6 % 2 * KEY_DIR_15) / 60;
						work5 = (app.gchr_y[app.plyIdx] + KEY_DIR_ANA_ALL - KEY_DIR_1 + work6 / 2 * KEY_DIR_6) / 60;
						break;
					}
				}
			}

			if (work3 != 0) {
				// Damage is dealt once on entering: yuka_dam_ptn -1 means nothing is recorded. A
				// nonzero party_dmg result plays sound and effect and records the pattern and
				// cell.
				if (app.yuka_dam_ptn == -1) {
					if (party_dmg(app, -1, KEY_DIR_1) != 0) {
						snd_req_sub(app, 14, 1);
						efe_set(app, 1, 1, 1, 2, 0);
						app.yuka_dam_ptn = (short)work9;
						app.yuka_dam_posx = (short)work4;
						app.yuka_dam_posy = (short)work5;
					}
				} else {
					// While a cell is recorded, no more damage is dealt. The record clears once no
					// sample point lies in that cell, so a different damaging cell can hurt on the
					// next frame.
					work3 = 0;
					for (work6 = 0; work6 < 4; work6++) {
						if (app.yuka_dam_posx == (app.gchr_x[app.plyIdx] + KEY_DIR_16 - KEY_DIR_1 + work6 % 2 * KEY_DIR_15) / 60
						&& app.yuka_dam_posy == (app.gchr_y[app.plyIdx] + KEY_DIR_ANA_ALL - KEY_DIR_1 + work6 / 2 * KEY_DIR_6) / 60) {
							work3 = 1;
							break;
						}
					}
					if (work3 == 0) {
						/* 床位置記録初期化(乗った時のみ限定) */
						app.yuka_dam_posx = -1;
						app.yuka_dam_posy = -1;
						app.yuka_dam_ptn = -1;
					}
				}
			} else {
				// Standing on no damaging tile clears the record.
				app.yuka_dam_ptn = -1;
				/* 床位置記録初期化(乗った時のみ限定) */
				app.yuka_dam_posx = -1;
				app.yuka_dam_posy = -1;
			}

			// The check runs only on frames that armed it.
			app.dmg_yuka_chk = 0;
		}
		return ret;
	}
}
