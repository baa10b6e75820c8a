/*
 * Runs the battle one frame at a time through btl_main, which dispatches on app.btl_pha. A turn
 * waits for the action queue (0) and applies turn-start effects (26). Next come enemy or auto
 * decisions, or the command, menu, target and flee-confirm phases. The action itself plays in
 * phase 4, followed by the hit-end phase with optional break follow-ups. Phase 5 then checks for
 * defeat or victory and hands back to phase 0. btl_act_que_tbl[0] is the acting slot throughout,
 * ret_btl_pha is a small return stack for cancelling out of menus, and btlaniTime is the frame
 * wait before a phase moves on.
 */
using UnityEngine;

// ゲーム進行クラス　バトル本体
public partial class gameSystem {
	// 戦闘キャラのオブジェクトごとの今のモーション（ループか止めのもの）
	byte[] cobj_ani_type = new byte[50];

	// 戦闘メイン　btl_pha
	//  0 行動ゲージ待ち　2 コマンド入力　4 行動中　5 行動終了／戦闘終了　6/7 味方／敵ターゲット選択
	//  8 スキル一覧　9 アイテム一覧　KEY_DIR_2 逃走成功　26 ターン開始の状態処理
	//  KEY_DIR_14 ブレイク追撃選択　KEY_DIR_18 ヒット確定　KEY_DIR_24 チャート　KEY_DIR_MOVE 離脱確認
	private void btl_main(GameLib app){
		// オート中は画面のどこをタップしても次のターンから手動に戻る
		if(app.btl_auto_flg && (app.joyTrg & key_idx_flg_tbl[KEY_DIR_4]) != 0){
			app.btl_auto_flg_keep = false;
		}
		// btldeathTime is the fade timer for downed enemies; when it reaches 0 their KEY_DIR_18
		// bit is cleared, which stops btl_char_disp from drawing them.
		if(app.btldeathTime > 0){
			app.btldeathTime--;
			if(app.btldeathTime == 0){
				for(int i = app.btl_ply_max; i < app.btl_chr_max; i++){
					if(app.btl_chr_hp[i] <= 0){
						app.btl_chr_flg[i] &= ~KEY_DIR_18;
					}
				}
			}
		}
		// Phases not listed here do nothing in this frame.
		switch(app.btl_pha){
		case 0:
			btl_pha_wait(app);
			break;
		case 2:
			btl_pha_command(app);
			break;
		case 4:
			btl_pha_action(app);
			break;
		case 5:
			btl_pha_act_end(app);
			break;
		case 6:
		case 7:
			btl_pha_target(app);
			break;
		case 8:
			btl_pha_skill_menu(app);
			break;
		case 9:
			btl_pha_item_menu(app);
			break;
		case KEY_DIR_2:
			btl_pha_escape_end(app);
			break;
		case 26:
			btl_pha_turn_stat(app);
			break;
		case KEY_DIR_14:
			btl_pha_break(app);
			break;
		case KEY_DIR_18:
			btl_pha_hit_end(app);
			break;
		case KEY_DIR_24:
			// btl_chart_draw (pha_btl) waits for the tap and puts kepp_btl_pha back.
			break;
		case KEY_DIR_MOVE:
			btl_pha_flee_ask(app);
			break;
		}
	}

	//------------------------------------------------------------
	// 行動ゲージ待ち
	private void btl_pha_wait(GameLib app){
		// 入場の移動が終わるまで待つ
		if(app.btl_start_mov){
			// Entry waits btl_start_mov_wait frames and then until chr_move_flg drops; no queue
			// work happens before that.
			if(app.btl_start_mov_wait > 0){
				app.btl_start_mov_wait--;
			}else if(!app.chr_move_flg){
				app.btl_start_mov = false;
			}
			return;
		}
		if(app.command_ini_wait_time > 0){
			app.command_ini_wait_time--;
		}
		if(app.btldeathTime > 0 || app.chr_move_flg){
			return;
		}
		// que_tbl_move_chk may set act_chr_flg, so the second check can start the turn in the same
		// frame.
		if(!app.act_chr_flg){
			que_tbl_move_chk(app, 0);
		}
		if(app.act_chr_flg){
			// Per-action values are reset before phase 26 runs turn-start effects for
			// btl_act_que_tbl[0].
			btl_data_ini(app);
			app.btl_com_dat = 0;
			app.btl_effect = 0;
			app.btlaniTime = 0;
			app.ret_btl_pha_idx = 0;
			app.btl_pha = 26;
		}
	}

	//------------------------------------------------------------
	// ターン開始　毒・ウィルス・リジェネと状態のカウンター
	private void btl_pha_turn_stat(GameLib app){
		int a = app.btl_act_que_tbl[0];

		// A negative btlaniTime2 marks effects not yet applied: the first frame sets it to 0,
		// clears guard and applies them, then waits KEY_DIR_16 frames if anything was shown.
		if(app.btlaniTime2 < 0){
			app.btlaniTime2 = 0;
			if(app.btl_chr_hp[a] > 0){
				// 防御は自分の次のターンまで
				app.btl_chr_flg[a] &= ~1;
				if(btl_turn_stat_set(app, a) != 0){
					app.btlaniTime2 = KEY_DIR_16;
				}
			}
			return;
		}
		if(app.btlaniTime2 > 0){
			app.btlaniTime2--;
			return;
		}
		if(app.draw_dam_num_chk){
			return;
		}
		// btl_act_end may change btl_pha, so it is set back to 26 and the checks below decide
		// where the turn goes.
		if(app.dam_req_idx_max > 0){
			btl_act_end(app, 1);
			app.btl_pha = 26;
		}
		// An actor downed by turn-start effects ends its turn here without acting.
		if(app.btl_chr_hp[a] <= 0){
			btl_turn_end_wait(app, KEY_DIR_6);
			return;
		}
		btl_act_start(app, a);
	}

	private int btl_turn_stat_set(GameLib app, int a){
		// Returns 1 when any effect ran that needs a pause. Each row of the tables below pairs a
		// status bit with the counter index for stat_counter_reset, whose nonzero return means the
		// effect ended.
		int ret = 0;
		int i, w;
		// 状態異常とカウンター番号の組
		int[,] stat_cnt_tbl = {
			{ 0x0100, 3 }, { 0x0200, 1 }, { 0x0400, 2 }, { 0x0800, 4 },
			{ 0x1000, 6 }, { 0x8000, 5 }, { 0x10000, 0 }, { 0x2000, KEY_DIR_18 },
		};
		// 能力変化とカウンター番号の組
		int[,] para_cnt_tbl = {
			{ 0x0011, 10 }, { 0x0022, 8 }, { 0x0044, 9 }, { 0x0088, 11 },
		};
		string name;

		if(a < app.btl_ply_max){
			name = get_chr_name(app, app.scr_hensu[269+a]);
		}else{
			name = emy_name_get(app, a);
		}

		// 毒　最大HPの1/10
		if((app.btl_chr_stat[a] & 0x0200) != 0){
			// Poison takes max HP / 10, at least 1: 95 gives 9, and 5 gives 0, which becomes 1. A
			// negative amount to dam_draw_req is damage.
			w = app.btl_chr_hp_max[a] / 10;
			if(w <= 0) w = 1;
			dam_draw_req(app, a, -w, 0, 14, 0);
			if(japan){
				btl_msg_log_set(app, name, "は毒のダメージを受けた", KEY_DIR_16);
			}else{
				btl_msg_log_set(app, name, " is hurt by poison!", KEY_DIR_16);
			}
			ret = 1;
		}
		// ウィルス　ランダムな状態異常
		if((app.btl_chr_stat[a] & 0x2000) != 0){
			rand_ijyou_set(app, a, 0);
			// Virus asks for a pause only when rand_ijyou_set left attack_hit_flg set.
			if(app.attack_hit_flg){
				ret = 1;
			}
		}
		// リジェネ
		if(app.btl_chr_rijene_per[a] > 0 && app.btl_chr_hp[a] < app.btl_chr_hp_max[a]){
			// Regeneration heals hp_max * percent / 100, at least 1, and only below max: 200 at 5
			// percent heals 10. SP uses the same formula with 1 as the fourth argument.
			w = app.btl_chr_hp_max[a] * app.btl_chr_rijene_per[a] / 100;
			if(w <= 0) w = 1;
			dam_draw_req(app, a, w, 0, 14, 0);
			ret = 1;
		}
		if(app.btl_chr_mrijene_per[a] > 0 && app.btl_chr_sp[a] < app.btl_chr_sp_max[a]){
			w = app.btl_chr_sp_max[a] * app.btl_chr_mrijene_per[a] / 100;
			if(w <= 0) w = 1;
			dam_draw_req(app, a, w, 1, 14, 0);
			ret = 1;
		}

		// カウンターが進んで治るもの
		for(i = 0; i < stat_cnt_tbl.GetLength(0); i++){
			if((app.btl_chr_stat[a] & stat_cnt_tbl[i,0]) != 0){
				if(stat_counter_reset(app, a, stat_cnt_tbl[i,1], stat_cnt_tbl[i,0], 0) != 0){
					if(japan){
						btl_msg_log_set2(app, name + "の状態異常が治った", KEY_DIR_16);
					}else{
						btl_msg_log_set2(app, name + " recovered!", KEY_DIR_16);
					}
					ret = 1;
				}
			}
		}
		for(i = 0; i < para_cnt_tbl.GetLength(0); i++){
			if((app.btl_chr_stat[a] & para_cnt_tbl[i,0]) != 0){
				stat_counter_reset(app, a, para_cnt_tbl[i,1], para_cnt_tbl[i,0], 0);
			}
		}
		// 反射の壁
		if((app.btl_chr_flg[a] & 0x2000) != 0){
			// Counters on btl_chr_flg bits pass 1 as the last argument, status-bit counters 0.
			stat_counter_reset(app, a, 7, 0x2000, 1);
		}
		// 死の宣告　カウントが尽きると倒れる
		if((app.btl_chr_flg[a] & 0x4000000) != 0){
			if(stat_counter_reset(app, a, KEY_DIR_2, 0x4000000, 1) != 0){
				btl_death_set(app, a, 0);
				if(japan){
					btl_msg_log_set(app, name, "のカウントが尽きた…", KEY_DIR_16);
				}else{
					btl_msg_log_set(app, name, "'s count ran out...", KEY_DIR_16);
				}
				ret = 1;
			}
		}
		return ret;
	}

	//------------------------------------------------------------
	// 行動の決定
	private void btl_act_start(GameLib app, int a){
		int chr;

		// Enemy slots rejected by now_action_chr_chk lose the turn; the rest decide through
		// btl_emy_brain.
		if(a >= app.btl_ply_max){
			if(now_action_chr_chk(app, a, 0) == 0){
				btl_act_none_set(app, a);
				return;
			}
			btl_emy_brain(app, a);
			return;
		}

		// 前のターンに詠唱したスキルの発動
		if((app.btl_chr_flg[a] & 4) != 0){
			btl_skill_exec_set(app, a);
			return;
		}
		// Either status bit skips the turn with the can't-move message.
		if((app.btl_chr_stat[a] & (0x0400 | 0x0800)) != 0){
			btl_act_none_set(app, a);
			return;
		}
		chr = app.scr_hensu[269+a];
		// 暴走中は殴るだけの作戦で勝手に動く
		if(berserker_chk(app, a) != 0){
			btl_brain_chg(app, chr, 2);
			btl_ply_brain(app, a);
			btl_brain_chg(app, chr, app.scr_hensu[1013+chr]);
			return;
		}
		if(app.btl_auto_flg){
			btl_ply_brain(app, a);
			return;
		}

		// コマンド入力
		semi_auto_msg_get(app, a);
		app.show_chr = (sbyte)a;
		app.btl_menu_move_set_flg = false;
		app.btl_com_pha = 0;
		app.item_show_mode = 0;
		app.sftKeyChg = 0;
		app.btl_pha = 2;
		btl_chart_draw_chk(app, 0);
	}

	// 行動できない（眠り・麻痺など）
	private void btl_act_none_set(GameLib app, int a){
		string name;
		if(a < app.btl_ply_max){
			name = get_chr_name(app, app.scr_hensu[269+a]);
		}else{
			name = emy_name_get(app, a);
		}
		if(japan){
			btl_msg_log_set(app, name, "は動けない！", KEY_DIR_16);
		}else{
			btl_msg_log_set(app, name, " can't move!", KEY_DIR_16);
		}
		btl_turn_end_wait(app, KEY_DIR_16);
	}

	// 何もせずに行動終了へ
	private void btl_turn_end_wait(GameLib app, int wait){
		// btl_pha_act_end counts btlaniTime down before checking the battle end; the cast to sbyte
		// keeps waits within 127.
		app.btlaniTime = (sbyte)wait;
		app.btl_pha = 5;
	}

	//------------------------------------------------------------
	// コマンド入力
	private void btl_pha_command(GameLib app){
		int a = app.btl_act_que_tbl[0];
		int i, sel;
		int decide = 0;
		long key;

		// 戦場をタップするとパネルをよけ、もう一度タップで戻す
		if((app.joyTrg & (key_idx_flg_tbl[KEY_DIR_12] | key_idx_flg_tbl[KEY_DIR_13] | key_idx_flg_tbl[KEY_DIR_14])) != 0){
			app.btl_menu_move_set_flg = true;
			return;
		}
		if((app.joyTrg & key_idx_flg_tbl[KEY_DIR_15]) != 0){
			app.btl_menu_move_set_flg = false;
			return;
		}
		if(app.btl_menu_move_set_flg || app.btl_menu_move_time != 0){
			return;
		}

		// 逃げる
		if(app.btl_esc_flg){
			if((app.joyTrg & key_idx_flg_tbl[b_key_tbl[1][0]]) != 0 || (app.joyTrg & _KEY_DIR_SOFT1) != 0){
				btl_flee_ask_set(app);
				return;
			}
		}

		// key collects the eight command buttons of b_key_tbl[0] tapped this frame; taps count
		// only while no direction is held.
		key = 0;
		for(i = 0; i < 8; i++){
			key |= key_idx_flg_tbl[b_key_tbl[0][i]];
		}
		key &= app.joyTrg;
		if((app.joyCnt & DEF_KEY_MOVE) == 0 && key != 0){
			for(i = 0; i < 8; i++){
				if((key & key_idx_flg_tbl[b_key_tbl[0][i]]) != 0){
					break;
				}
			}
			// A tap on the selected command decides it; a tap on another only moves the cursor,
			// unless touch_mode is on.
			if(i == app.selBtl || touch_mode != 0){
				decide = 1;
			}else{
				snd_req_sub(app, KEY_DIR_7, 1);
			}
			app.selBtl = app.selBtlBk = app.selNum = i;
			app.btl_com_pha = 0;
		}else if((app.joyTrg & _KEY_DIR_SELECT) != 0){
			decide = 1;
		}else{
			sel = sel_ctrl(app);
			if(sel != app.selBtl){
				app.selBtl = app.selBtlBk = sel;
			}
		}
		if(decide == 0){
			return;
		}
		if(btl_cmd_enable_chk(app, a, app.selBtl) == 0){
			snd_req_sub(app, KEY_DIR_9, 1);
			return;
		}
		btl_cmd_decide(app, a, app.selBtl);
	}

	// 押せないボタン（74.cs で暗く描かれるもの）
	private int btl_cmd_enable_chk(GameLib app, int a, int cmd){
		int chr = app.scr_hensu[269+a];
		// ch is scr_hensu[KEY_DIR_4] * 3 + scr_hensu[KEY_DIR_5]; values 3 and 1 give 10, which
		// blocks command 2 while scr_flg[142] is set.
		int ch = app.scr_hensu[KEY_DIR_4] * 3 + app.scr_hensu[KEY_DIR_5];

		if(cmd == 1){
			if((app.btl_chr_flg2[a] & 0x2000000) != 0) return 0;
		}else if(cmd == 2){
			// Command 2 also needs scr_hensu[832+chr] at 0 and scr_hensu[KEY_DIR_7] at 60 or more.
			if(app.scr_hensu[832+chr] != 0 || app.scr_hensu[KEY_DIR_7] < 60 || (app.btl_chr_flg2[a] & 0x2000000) != 0) return 0;
			if(app.scr_flg[142] != 0 && ch == 10) return 0;
		}else if(cmd == 4){
			if(app.scr_flg[142] != 0 && ch == 7) return 0;
		}
		return 1;
	}

	private void btl_cmd_decide(GameLib app, int a, int cmd){
		int chr = app.scr_hensu[269+a];

		switch(cmd){
		case 0:		// 攻撃
			snd_req_sub(app, KEY_DIR_8, 1);
			app.btl_com_dat = 1;
			app.skillIdxSta = 0;
			// Pushing phase 2 lets a cancel in the target phase return to the commands.
			app.ret_btl_pha[app.ret_btl_pha_idx++] = app.btl_pha;
			app.btl_pha = 7;
			app.tag_set_flg = false;
			app.sftKeyChg = 3;
			fast_tag_set(app, 1);
			break;
		case 1:		// ビートスキル
		case 4:		// 魔法
			// Magic builds its list per group and starts on group 0; beat skills use list mode 1.
			if(cmd == 4){
				use_zoku_set(app, chr, 0);
				app.selGrp = 0;
				chr_btl_skill_list_set(app, a, 0);
			}else{
				chr_btl_skill_list_set(app, a, 1);
			}
			btl_skill_menu_set(app, a);
			break;
		case 2:		// 合体スキル
			// The combo entry chosen here is rewritten by btl_pha_skill_menu before it is used.
			use_skill_list_set(app, -1, chr, 7);
			btl_skill_menu_set(app, a);
			break;
		case 3:		// セミオート（前と同じ行動）
			snd_req_sub(app, KEY_DIR_8, 1);
			btl_semi_auto_exec(app, a);
			break;
		case 5:		// アイテム
			snd_req_sub(app, KEY_DIR_8, 1);
			app.have_item_list_max = 0;
			btl_item_list_set(app, 60, 1, KEY_DIR_25);
			app.selGrp = 0;
			// 戦闘のアイテムはグループ一つ（menu_item_ctrl のグループ選択がコマンドの番号を読まないように）
			sel_ctrl_init(app, 1, 0, 1);
			app.itemIdx = 0;
			app.itemIdxSta = 0;
			app.selSys = 0;
			if(app.have_item_list_max > 0){
				app.selSys = 1;
			}
			app.item_show_mode = 1;
			app.item_dust_flg = 0;
			app.menu_pos_add_x = 0;
			app.menu_flick_jump_idx = -1;
			app.menu_flick_jump_csr = -1;
			page_window_touch_init(app);
			app.sftKeyChg = 3;
			app.btl_pha = 9;
			break;
		case 6:		// 防御
			snd_req_sub(app, KEY_DIR_8, 1);
			semi_auto_dat_set(app, a, 6, 0);
			btl_act_guard_set(app, a);
			break;
		case 7:		// オートバトル
			snd_req_sub(app, KEY_DIR_8, 1);
			// btl_act_start reads btl_auto_flg, while a tap in btl_main clears only the _keep
			// copy. The brain runs at once for the current actor.
			app.btl_auto_flg = app.btl_auto_flg_keep = true;
			btl_ply_brain(app, a);
			break;
		}
	}

	private void btl_skill_menu_set(GameLib app, int a){
		snd_req_sub(app, KEY_DIR_8, 1);
		app.show_chr = (sbyte)a;
		app.itemIdx = 0;
		app.itemIdxSta = 0;
		app.selSys = 0;
		if(app.have_item_list_max > 0){
			app.selSys = 1;
		}
		app.item_show_mode = 0;
		app.menu_pos_add_x = 0;
		app.menu_pos_spd_x = 0;
		app.menu_flick_jump_idx = -1;
		app.menu_flick_jump_csr = -1;
		page_window_touch_init(app);
		sel_ctrl_init(app, 1, app.selGrp, app.use_zoku_max);
		app.sftKeyChg = 3;
		// Phase 8 runs btl_pha_skill_menu until a skill is picked or the menu is cancelled.
		app.btl_pha = 8;
	}

	// コマンド入力に戻す
	private void btl_cmd_ret(GameLib app){
		app.btl_pha = 2;
		app.ret_btl_pha_idx = 0;
		app.item_show_mode = 0;
		app.btl_com_dat = 0;
		app.skillIdxSta = 0;
		app.btl_moji_flg = 0;
		app.sftKeyChg = 0;
		// Clearing bit 4 stops btl_act_start from treating a cancelled choice as a chanted skill.
		app.btl_chr_flg[app.btl_act_que_tbl[0]] &= ~4;
		btl_target_reset(app);
		btl_chr_icade_reset(app);
		sel_ctrl_sub_init(app, 2, app.selBtl, 8, 4, 1);
	}

	//------------------------------------------------------------
	// スキル一覧
	private void btl_pha_skill_menu(GameLib app){
		// Bit 4 of cptDrw stays set while a menu or the target phase is open; deciding a target
		// clears it.
		app.cptDrw |= 4;
		if((app.joyTrg & _KEY_DIR_SOFT1) != 0){
			snd_req_sub(app, KEY_DIR_9, 1);
			btl_cmd_ret(app);
			return;
		}
		menu_skill_ctrl(app);
		// menu_skill_ctrl は決定で 6/7 へ進める。合体スキルの並びは技番号＋1と相手を
		// 詰めてあるので、btl_skill_use_dat_set が読む技番号に直しておく
		if((app.btl_pha == 6 || app.btl_pha == 7) && app.selBtl == 2){
			app.have_item_list[app.itemIdx] = (short)app.skillIdxSta;
		}
	}

	//------------------------------------------------------------
	// アイテム一覧
	private void btl_pha_item_menu(GameLib app){
		app.cptDrw |= 4;
		if((app.joyTrg & _KEY_DIR_SOFT1) != 0){
			snd_req_sub(app, KEY_DIR_9, 1);
			btl_cmd_ret(app);
			return;
		}
		menu_item_ctrl(app);
	}

	//------------------------------------------------------------
	// ターゲット選択　6 味方　7 敵
	private void btl_pha_target(GameLib app){
		int a = app.btl_act_que_tbl[0];
		int i, area, tag, v;
		long key;

		// キャンセル
		if((app.joyTrg & _KEY_DIR_SOFT1) != 0){
			snd_req_sub(app, KEY_DIR_9, 1);
			btl_target_reset(app);
			btl_chr_icade_reset(app);
			app.btl_moji_flg = 0;
			app.btl_chr_flg[a] &= ~4;
			// Cancel pops the return stack; landing on phase 2, or an empty stack, also runs
			// btl_cmd_ret to reset the command state.
			if(app.ret_btl_pha_idx > 0){
				app.ret_btl_pha_idx--;
				app.btl_pha = app.ret_btl_pha[app.ret_btl_pha_idx];
			}else{
				app.btl_pha = 2;
			}
			if(app.btl_pha == 2){
				btl_cmd_ret(app);
			}
			return;
		}

		// 敵味方の切り替え（74.cs の KEY_DIR_13 ボタン）
		if((app.joyTrg & key_idx_flg_tbl[KEY_DIR_13]) != 0 && tag_emy_chr_chg_chk(app) != 0){
			snd_req_sub(app, KEY_DIR_7, 1);
			if(app.btl_pha == 7){
				app.btl_pha = 6;
				fast_tag_set_sub(app, 0, 0, btl_tag_type_get(app));
			}else{
				app.btl_pha = 7;
				fast_tag_set_sub(app, 1, 0, btl_tag_type_get(app));
			}
			return;
		}

		tag = -1;
		if(app.btl_pha == 7){
			// 敵のタップ　キーは KEY_DIR_4+1+(エリア-4)
			area = -1;
			for(i = 0; i < 6; i++){
				if((app.joyTrg & key_idx_flg_tbl[KEY_DIR_4 + 1 + (b_chk_area[i] - 4)]) != 0){
					area = b_chk_area[i];
					break;
				}
			}
			if(area >= 0){
				v = area_emy_idx_get(app, area);
				if(v >= app.btl_ply_max && v < app.btl_chr_max){
					// Tapping the enemy already under the cursor confirms it if tag_sel_chk
					// allows; tapping another one moves the cursor, and in touch_mode confirms it
					// at once.
					if(v - app.btl_ply_max == app.selUse && tag_sel_chk(app, v) != 0){
						tag = v;
					}else{
						snd_req_sub(app, KEY_DIR_7, 1);
						app.selUse = (sbyte)(v - app.btl_ply_max);
						app.area_check = (sbyte)(app.btl_chr_area[v] - 4);
						if(touch_mode != 0){
							tag = v;
						}
					}
				}
			}else if((app.joyTrg & _KEY_DIR_SELECT) != 0){
				tag = app.selUse + app.btl_ply_max;
			}else if((app.joyCnt & (cCKEY_UP | cCKEY_DOWN)) != 0){
				// Up and down step by -1 or 1 from emy_pos_sel_get mode 0, and left or right adds
				// 1 to mode 1; btl_emy_tag_move ignores areas outside 0 to 8 or without a living
				// enemy.
				i = ((app.joyCnt & cCKEY_DOWN) != 0) ? 1 : -1;
				v = emy_pos_sel_get(app, 0, i) - i;
				btl_emy_tag_move(app, v);
			}else if((app.joyCnt & (cCKEY_LEFT | cCKEY_RIGHT)) != 0){
				v = emy_pos_sel_get(app, 1, 0) + 1;
				btl_emy_tag_move(app, v);
			}
		}else{
			// 味方のタップ　キーは 0xe+並び
			key = app.joyTrg & (0xfL << 14);
			if(key != 0){
				for(i = 0; i < 4; i++){
					if((key & key_idx_flg_tbl[14 + i]) != 0){
						break;
					}
				}
				if(i < app.btl_ply_max){
					if(i == app.selUse && tag_sel_chk(app, i) != 0){
						tag = i;
					}else{
						snd_req_sub(app, KEY_DIR_7, 1);
						app.selUse = (sbyte)i;
						app.area_check = (sbyte)app.btl_chr_area[i];
						if(touch_mode != 0){
							tag = i;
						}
					}
				}
			}else if((app.joyTrg & _KEY_DIR_SELECT) != 0){
				tag = app.selUse;
			}else if((app.joyCnt & (cCKEY_UP | cCKEY_LEFT)) != 0){
				btl_ply_tag_move(app, -1);
			}else if((app.joyCnt & (cCKEY_DOWN | cCKEY_RIGHT)) != 0){
				btl_ply_tag_move(app, 1);
			}
		}

		if(tag < 0){
			return;
		}
		// 選べない相手
		if(btl_tag_ok_chk(app, tag) == 0){
			snd_req_sub(app, KEY_DIR_9, 1);
			return;
		}
		snd_req_sub(app, KEY_DIR_8, 1);
		app.ret_btl_pha_idx = 0;
		app.sftKeyChg = 0;
		app.cptDrw &= ~4;
		app.item_show_mode = 0;
		btl_chr_icade_reset(app);
		// The choice is recorded for the repeat command: kind 0 for attack, 5 with the item id,
		// and 1 for beat skills (selBtl 1) or 4 for any other skill menu.
		if(app.btl_com_dat == 1){
			semi_auto_dat_set(app, a, 0, 0);
			btl_act_attack_set(app, a, tag);
		}else if(app.btl_com_dat == 3){
			semi_auto_dat_set(app, a, 5, app.have_item_list[app.itemIdx]);
			btl_act_item_set(app, a, app.itemIdx, tag);
		}else{
			semi_auto_dat_set(app, a, app.selBtl == 1 ? 1 : 4, app.skillIdxSta);
			btl_act_skill_set(app, a, app.itemIdx, tag);
		}
	}

	// 今の選択で使う範囲の種類
	private int btl_tag_type_get(GameLib app){
		// Items read the range type from column 1 of item_effect_no_tbl, skills from column 3 of
		// skill_data_tbl.
		if(app.btl_com_dat == 3){
			return item_effect_no_tbl[app.have_item_list[app.itemIdx]][1];
		}
		return skill_data_tbl[app.skillIdxSta][3];
	}

	// 決定できる相手か
	private int btl_tag_ok_chk(GameLib app, int tag){
		// On allies, item type KEY_DIR_25 is always allowed, while types KEY_DIR_13 and KEY_DIR_14
		// and skills with column 8 of KEY_DIR_8 work only on downed allies. Everything else needs
		// a living ally.
		if(tag < app.btl_ply_max){
			// 戦闘不能の味方は蘇生だけが選べる
			if(app.btl_com_dat == 3){
				if(item_dat_tbl[app.have_item_list[app.itemIdx]][2] == KEY_DIR_25) return 1;
				if(item_dat_tbl[app.have_item_list[app.itemIdx]][2] == KEY_DIR_13 || item_dat_tbl[app.have_item_list[app.itemIdx]][2] == KEY_DIR_14){
					return (app.btl_chr_hp[tag] <= 0) ? 1 : 0;
				}
			}else if(app.btl_com_dat != 1 && skill_data_tbl[app.skillIdxSta][8] == KEY_DIR_8){
				return (app.btl_chr_hp[tag] <= 0) ? 1 : 0;
			}
			return (app.btl_chr_hp[tag] > 0) ? 1 : 0;
		}
		// Downed enemies are never chosen; plain attacks and skills of range type 5 must also pass
		// btl_atk_chk.
		if(app.btl_chr_hp[tag] <= 0) return 0;
		if(app.btl_com_dat == 1 || (app.btl_com_dat != 3 && skill_data_tbl[app.skillIdxSta][3] == 5)){
			return btl_atk_chk(app, tag);
		}
		return 1;
	}

	private void btl_emy_tag_move(GameLib app, int area){
		int idx;
		if(area < 0 || area >= 9){
			return;
		}
		idx = app.area_emy_idx_tbl[area];
		if(idx >= app.btl_ply_max && idx < app.btl_chr_max && app.btl_chr_hp[idx] > 0){
			snd_req_sub(app, KEY_DIR_7, 1);
			app.selUse = (sbyte)(idx - app.btl_ply_max);
			app.area_check = (sbyte)area;
		}
	}

	private void btl_ply_tag_move(GameLib app, int add){
		int i;
		int idx = app.selUse;
		// Walks at most btl_ply_max wrapping steps to the next acceptable ally: with three allies
		// and the cursor on 2, add 1 tries 0 first. If none qualifies, the cursor ends where it
		// began and no sound plays.
		for(i = 0; i < app.btl_ply_max; i++){
			idx += add;
			if(idx < 0) idx = app.btl_ply_max - 1;
			if(idx >= app.btl_ply_max) idx = 0;
			if(btl_tag_ok_chk(app, idx) != 0){
				break;
			}
		}
		if(idx != app.selUse){
			snd_req_sub(app, KEY_DIR_7, 1);
			app.selUse = (sbyte)idx;
			app.area_check = (sbyte)app.btl_chr_area[idx];
		}
	}

	//------------------------------------------------------------
	// 離脱確認
	private void btl_flee_ask_set(GameLib app){
		snd_req_sub(app, KEY_DIR_8, 1);
		// The current phase is pushed so that a No can return to it; genFlg 0 puts the cursor on
		// Yes.
		app.ret_btl_pha[app.ret_btl_pha_idx++] = app.btl_pha;
		app.genFlg = 0;
		app.sftKeyChg = 3;
		app.btl_pha = KEY_DIR_MOVE;
	}

	private void btl_pha_flee_ask(GameLib app){
		int a = app.btl_act_que_tbl[0];
		long key;
		int yes = -1;

		// 74.cs の選択ウインドウ　はい KEY_DIR_4 ／いいえ KEY_DIR_5
		key = app.joyTrg & (key_idx_flg_tbl[KEY_DIR_4] | key_idx_flg_tbl[KEY_DIR_5]);
		if(key != 0){
			yes = ((key & key_idx_flg_tbl[KEY_DIR_4]) != 0) ? 1 : 0;
		}else if((app.joyTrg & _KEY_DIR_SELECT) != 0){
			// Bit 0 of genFlg is the cursor, which any direction toggles; select answers Yes when
			// the bit is 0.
			yes = ((app.genFlg & 1) == 0) ? 1 : 0;
		}else if((app.joyTrg & _KEY_DIR_SOFT1) != 0){
			yes = 0;
		}else if((app.joyCnt & DEF_KEY_MOVE) != 0){
			snd_req_sub(app, KEY_DIR_7, 1);
			app.genFlg ^= 1;
		}
		if(yes < 0){
			return;
		}
		app.sftKeyChg = 0;
		if(yes == 0){
			snd_req_sub(app, KEY_DIR_9, 1);
			if(app.ret_btl_pha_idx > 0){
				app.ret_btl_pha_idx--;
			}
			btl_cmd_ret(app);
			return;
		}
		snd_req_sub(app, KEY_DIR_8, 1);
		app.ret_btl_pha_idx = 0;
		// Yes records kind 8 for the repeat command and starts the escape action.
		semi_auto_dat_set(app, a, 8, 0);
		btl_act_escape_set(app, a);
	}

	// 逃走成功
	private void btl_pha_escape_end(GameLib app){
		if(app.chr_move_flg){
			return;
		}
		app.btl_end_flg = true;
		app.battle_end_flg = true;
		app.act_chr_flg = false;
		pha_btl_end_ini(app);
	}

	//------------------------------------------------------------
	// 行動中
	private void btl_pha_action(GameLib app){
		int a = app.btl_act_que_tbl[0];
		int i;

		switch(app.btl_com_dat){
		case 1:		// 通常攻撃・カウンター・追撃
			if(a < app.btl_ply_max && (app.other_flg & 8) == 0){
				btl_atk_snd_flg_set(app, a);
			}
			if(app.atk_btl_wait > 0){
				app.atk_btl_wait--;
			}
			if(app.btlemyTime > 0){
				app.btlemyTime--;
			}
			// With other_flg bit 8 set, the effect plays on the acting slot; otherwise it plays on
			// each set target, skipping -1 entries.
			if((app.other_flg & 8) != 0){
				btl_efe_draw(app, a);
			}else{
				for(i = 0; i < app.tag_set_idx_max; i++){
					if(app.btl_tag_set_tbl[i] != -1){
						btl_efe_draw(app, app.btl_tag_set_tbl[i]);
					}
				}
			}
			// ヒットの合図は１フレームだけ
			app.atk_hit_draw_flg = app.atk_hit_draw_flg2 = false;
			// The wait counts down only while btl_pha is still 4 after the effect calls.
			if(app.btl_pha == 4 && app.btlaniTime > 0){
				app.btlaniTime--;
			}
			break;
		case 2:
		case 9:		// スキル
			btl_skill_efe_draw(app);
			break;
		case 3:		// アイテム
			// Items wait out btlaniTime, which btl_act_item_set sets to 10, before any effect is
			// drawn.
			if(app.btlaniTime > 0){
				app.btlaniTime--;
				return;
			}
			for(i = 0; i < app.tag_set_idx_max; i++){
				if(app.btl_tag_set_tbl[i] != -1){
					btl_efe_draw(app, app.btl_tag_set_tbl[i]);
				}
			}
			break;
		case 5:		// 逃げる
			btl_escape_set(app);
			break;
		// An unknown command ends the turn with no wait.
		default:
			btl_turn_end_wait(app, 0);
			break;
		}
	}

	//------------------------------------------------------------
	// ヒット確定　ダメージ表示が終わるのを待って反映する
	private void btl_pha_hit_end(GameLib app){
		int a = app.btl_act_que_tbl[0];

		// Waits for damage numbers, movement and the effect in battle_efe_idx; an
		// efe_buff_data_efe_no of -1 counts as finished.
		if(app.draw_dam_num_chk || app.chr_move_flg){
			return;
		}
		if(app.battle_efe_idx != -1 && shared_data.efe_buff_data_efe_no[app.battle_efe_idx] != -1){
			return;
		}
		// Bit 0x800 keeps the target marker drawn during phase 4 (see btl_char_disp), so it is
		// cleared once the hit is settled.
		app.btl_moji_flg &= ~0x800;

		// スキルのブレイク（スタン）判定　味方の行動だけ追撃を選べる
		if((app.btl_com_dat == 2 || app.btl_com_dat == 9) && a < app.btl_ply_max && app.btl_chr_hp[a] > 0){
			if(skl_stan_chk_sub(app) != 0){
				stan_skill_set(app, a);
				if(app.bh_item_list_max > 0){
					app.item_show_mode = 4;
					app.stan_button_draw_time = KEY_DIR_26;
					app.stan_skill_idx = 0;
					app.btl_pha = KEY_DIR_14;
					if(japan){
						btl_msg_log_set(app, "ブレイク！", string.Empty, KEY_DIR_16);
					}else{
						btl_msg_log_set(app, "Break!", string.Empty, KEY_DIR_16);
					}
					return;
				}
				// A break without choices ends the combo by moving bcombo_num_idx to
				// bcombo_num_max.
				app.bcombo_num_idx = app.bcombo_num_max;
			}
		}
		app.bcombo_ply_flg = false;
		btl_act_end(app, 0);
		// カウンターや追撃が始まった
		if(app.btl_pha == 4){
			return;
		}
		app.skill_act_flg = false;
		btl_turn_end_wait(app, 8);
	}

	//------------------------------------------------------------
	// ブレイク後の追撃スキル選択
	private void btl_pha_break(GameLib app){
		int a = app.btl_act_que_tbl[0];
		int sel = -1;
		int skl, tag;

		app.cptDrw |= 4;
		// KEY_DIR_2 picks option 1 and KEY_DIR_1 option 0 directly; select uses the cursor, which
		// any direction toggles between 0 and 1.
		if((app.joyTrg & key_idx_flg_tbl[KEY_DIR_2]) != 0){
			sel = 1;
		}else if((app.joyTrg & key_idx_flg_tbl[KEY_DIR_1]) != 0){
			sel = 0;
		}else if((app.joyTrg & _KEY_DIR_SELECT) != 0){
			sel = app.stan_skill_idx;
		}else if((app.joyCnt & DEF_KEY_MOVE) != 0){
			snd_req_sub(app, KEY_DIR_7, 1);
			app.stan_skill_idx ^= 1;
		}

		if(sel < 0){
			// With no choice made, the phase idles until stan_button_draw_time reaches 0, then
			// ends the combo the same way btl_pha_hit_end does.
			if(app.stan_button_draw_time != 0){
				return;
			}
			// 時間切れで追撃は終わり
			app.item_show_mode = 0;
			app.cptDrw &= ~4;
			app.bcombo_num_idx = app.bcombo_num_max;
			app.bcombo_ply_flg = false;
			btl_act_end(app, 0);
			if(app.btl_pha != 4){
				app.skill_act_flg = false;
				btl_turn_end_wait(app, 8);
			}
			return;
		}

		snd_req_sub(app, KEY_DIR_8, 1);
		app.item_show_mode = 0;
		app.cptDrw &= ~4;
		app.stan_button_draw_time = 0;
		skl = app.stan_skill_no[sel];
		// The target is saved across btl_data_ini and written back, so the follow-up hits the same
		// slot; bcombo_num_idx counts the follow-ups.
		tag = app.btl_chr_skill_tag[a];
		app.bcombo_ply_flg = true;
		app.bcombo_num_idx++;
		btl_data_ini(app);
		app.btl_chr_skill[a] = (short)skl;
		app.btl_chr_skill_tag[a] = (sbyte)tag;
		btl_skill_exec_set(app, a);
	}

	//------------------------------------------------------------
	// 行動終了　戦闘の終わりもここで見る
	private void btl_pha_act_end(GameLib app){
		int i;

		// Once the result screen is up, phase 5 only runs btl_result_ctrl.
		if(app.btl_result_flg){
			btl_result_ctrl(app);
			return;
		}

		// ゲームオーバーからの復活（q_select）
		for(i = 0; i < app.btl_ply_max; i++){
			// Flagged allies come back with full HP and SP, which are also written to scr_hensu
			// (HP through sint_set2 at 394 and 1115 + chr, SP at 410 + chr).
			if((app.btl_chr_flg3[i] & 0x80) != 0){
				app.btl_chr_flg3[i] &= ~0x80;
				if(app.btl_chr_hp[i] <= 0){
					revival_set(app, i, 100);
				}
				app.btl_chr_hp[i] = app.btl_chr_hp_write[i] = app.btl_chr_hp_max[i];
				app.btl_chr_sp[i] = app.btl_chr_sp_write[i] = app.btl_chr_sp_max[i];
				sint_set2(app, app.scr_hensu, 394 + app.scr_hensu[269+i], 1115 + app.scr_hensu[269+i], app.btl_chr_hp[i]);
				app.scr_hensu[410 + app.scr_hensu[269+i]] = (short)app.btl_chr_sp[i];
				btl_animation_req(app.scr_hensu[269+i], motion_chg_chk(app, i, 0), 0, 0);
				app.act_chr_flg = false;
			}
		}

		// The battle end is checked only after the turn-end wait, damage numbers, movement and
		// enemy fades are done.
		if(app.btlaniTime > 0){
			app.btlaniTime--;
			return;
		}
		if(app.draw_dam_num_chk || app.chr_move_flg || app.btldeathTime > 0){
			return;
		}

		emy_zenmetu_chk(app);
		// Defeat is checked before victory, so a party with no living members loses even if no
		// enemies remain.
		if(living_chr_get(app, 0) == 0){
			btl_lose_set(app);
			return;
		}
		// Victory comes when btl_mst_max minus takara_num reaches 0 or less.
		if(app.btl_mst_max - app.takara_num <= 0){
			btl_win_ctrl(app);
			return;
		}
		btl_turn_end_set(app);
	}

	// 次のターンへ
	private void btl_turn_end_set(GameLib app){
		int a = app.now_turn_chr;

		// A living actor's gauge restarts at btl_act_stn_time * 20 (5 gives 100); enemies always
		// reset, allies only when not chanting.
		if(a >= 0 && a < app.btl_chr_max && app.btl_chr_hp[a] > 0){
			// 詠唱中は詠唱の待ち時間がすでに入っている
			if((app.btl_chr_flg[a] & 4) == 0 || a >= app.btl_ply_max){
				app.btl_act_que_time_cnt[a] = app.btl_act_stn_time * 20;
			}
			if(a < app.btl_ply_max){
				btl_skl_motion_reset(app);
			}
		}
		app.act_chr_flg = false;
		app.bcombo_ply_flg = false;
		app.skill_act_flg = false;
		app.btl_com_dat = 0;
		app.item_show_mode = 0;
		app.btl_moji_flg &= ~0x800;
		app.other_flg = 0;
		btl_target_reset(app);
		btl_cam_alpha_tra_reset(app, 0);
		// que_tbl_reset and phase 0 hand control back to btl_pha_wait for the next actor.
		que_tbl_reset(app);
		app.btl_pha = 0;
	}

	// 全滅
	private void btl_lose_set(GameLib app){
		app.zenmetu_flg = true;
		app.battle_end_flg = true;
		app.battle_flg = false;
		app.act_chr_flg = false;
		// gamPha moves to KEY_DIR_24, leaving the battle loop, and auto battle is switched off for
		// the next fight.
		app.scr_flg[KEY_DIR_24] = 1;
		app.btl_auto_flg = app.btl_auto_flg_keep = false;
		app.sftKeyChg = 0;
		app.sftKeyChg2 = 0;
		btl_msg_log_clear(app);
		btl_end_fbx_mov(app);
		bgm_stop(app);
		app.gamPha = KEY_DIR_24;
	}

	//------------------------------------------------------------
	// 勝利
	private void btl_win_ctrl(GameLib app){
		int i;

		// The first call announces victory and starts result_wait at KEY_DIR_16; btl_pha_act_end
		// calls this again each frame until the wait runs out.
		if(!app.btl_end_flg){
			app.btl_end_flg = true;
			app.act_chr_flg = false;
			app.result_wait = KEY_DIR_16;
			btl_target_reset(app);
			btl_chr_icade_reset(app);
			for(i = 0; i < app.btl_ply_max; i++){
				if(app.btl_chr_hp[i] > 0){
					btl_animation_req(app.scr_hensu[269+i], 5, 0, 0);
				}
			}
			if(japan){
				btl_msg_log_set(app, "敵をやっつけた！", string.Empty, KEY_DIR_16);
			}else{
				btl_msg_log_set(app, "Victory!", string.Empty, KEY_DIR_16);
			}
			return;
		}
		if(app.result_wait > 0){
			app.result_wait--;
			return;
		}

		// リザルトへ　ここからは戦闘外の値（逃走と同じ）
		app.result_start_flg = true;
		app.battle_flg = false;
		app.btl_auto_flg = app.btl_auto_flg_keep = false;
		// Rates of 0 or less are raised to 1.
		if(app.get_exp_late <= 0) app.get_exp_late = 1;
		if(app.get_exp_late2 <= 0) app.get_exp_late2 = 1;
		if(app.get_gold_late <= 0) app.get_gold_late = 1;
		if(app.get_gold_late2 <= 0) app.get_gold_late2 = 1;
		btl_msg_log_clear(app);
		btl_pha_result_ini_set(app);
		btl_end_fbx_mov(app);
		get_skill_tbl_clear(app);
		// Every ally slot, downed ones included, gets btl_get_exp plus the bonus after its
		// level-up counters and btl_chr_flg bits 64 to 1024 are cleared.
		for(i = 0; i < app.btl_ply_max; i++){
			app.lvup_cnt[0][i] = app.lvup_cnt[1][i] = app.lvup_cnt[2][i] = 0;
			app.lvup_ani[0][i] = app.lvup_ani[1][i] = app.lvup_ani[2][i] = 0;
			app.btl_chr_flg[i] &= ~(64 | 128 | 256 | 512 | 1024);
			exp_dat_set(app, i, app.btl_get_exp + app.btl_get_exp_bonus);
		}
		app.result_phase = 0;
		app.btlaniTime = 0;
		app.joy_wait = 6;
	}

	// リザルト画面　タップで次へ
	private void btl_result_ctrl(GameLib app){
		int i;
		bool tap;

		app.cptDrw |= 0x800;
		// Either select or key 14 counts as a tap.
		tap = (app.joyTrg & (_KEY_DIR_SELECT | key_idx_flg_tbl[14])) != 0;

		// result_phase bit 1 marks the level-up step done, bit 2 the rank-up and learned-skill
		// step done, and bit 4 that learned skills are being shown.
		if((app.result_phase & (1 | 2 | 4)) == 0){
			// レベルアップ表示
			if(party_lvup_ani_end_chk(app, -1) != 0 || !tap){
				return;
			}
			snd_req_sub(app, KEY_DIR_8, 1);
			for(i = 0; i < app.btl_ply_max; i++){
				app.lvup_ani[0][i] = 0;
				skl_point_dat_set(app, i, app.btl_get_skill_point + app.btl_get_skill_point_bonus);
			}
			app.result_phase |= 1;
			if(party_lvup_ani_end_chk(app, -1) != 0){
				return;
			}
			// The tap that closed the level-up step is used up, so the next step needs a new one.
			tap = false;
		}
		if((app.result_phase & (2 | 4)) == 0){
			// 属性ランクアップ表示
			if(party_lvup_ani_end_chk(app, -1) != 0){
				return;
			}
			// If any member learned skills, the learned-skill step starts at once.
			if(party_skill_get_chk(app, 0) != 0){
				for(i = 0; i < app.btl_ply_max; i++){
					app.lvup_ani[0][i] = 0;
					app.lvup_ani[1][i] = 0;
				}
				app.result_phase |= 4;
				return;
			}
			if(!tap){
				return;
			}
			app.result_phase |= 2;
			app.btlaniTime = 0;
			// With items to show, a further tap is needed for the final step.
			if(app.get_item_cnt > 0){
				return;
			}
		}
		if((app.result_phase & 4) != 0 && (app.result_phase & 2) == 0){
			// 覚えた技　タップで１つずつ
			if(!tap){
				return;
			}
			for(i = 0; i < app.btl_ply_max; i++){
				// Each tap moves every living member one learned skill further once its animation
				// has reached frame 8.
				if(app.btl_chr_hp[i] > 0 && app.get_skill_tbl_idx[i] < now_get_skill_max(app, i) && app.lvup_ani[0][i] >= 8){
					app.get_skill_tbl_idx[i]++;
					app.lvup_ani[0][i] = 0;
				}
			}
			if(party_skill_get_chk(app, 1) < app.btl_ply_max){
				return;
			}
			for(i = 0; i < app.btl_ply_max; i++){
				app.lvup_ani[0][i] = 0;
			}
			app.result_phase |= 2;
			app.btlaniTime = 0;
			if(app.get_item_cnt > 0){
				return;
			}
			// With no items to show, the same tap also closes the result screen.
			tap = true;
		}
		// 獲得アイテム　タップで終わり
		if(!tap){
			return;
		}
		snd_req_sub(app, KEY_DIR_8, 1);
		app.cptDrw &= ~0x800;
		app.btl_result_flg = false;
		pha_btl_end_ini(app);
	}

	//------------------------------------------------------------
	// キャラとエフェクトの描画依頼（pha_btl の３Ｄの間に呼ばれる）
	private void btl_char_disp(GameLib app){
		int i, cha, x, y;

		for(i = 0; i < app.btl_ply_max; i++){
			// Allies with bit 524288 (the 0x80000 bit that btl_tag_alive_chk also tests) or zero
			// alpha are skipped; animation control runs only for living allies outside phase 4.
			if((app.btl_chr_flg[i] & 524288) != 0 || app.btl_chr_alpha[i] == 0){
				continue;
			}
			cha = app.scr_hensu[269+i];
			g3d_req(GSYS.cobj_data_obj[0+cha]);
			if(app.btl_chr_hp[i] > 0 && app.btl_pha != 4){
				btl_chr_ani_ctrl(app, cha, 0);
			}
		}

		for(i = app.btl_ply_max; i < app.btl_chr_max; i++){
			// No enemies are drawn once btl_short_cut_num reaches KEY_DIR_2.
			if(app.btl_short_cut_num >= KEY_DIR_2){
				break;
			}
			// 倒れた敵は消えるまで描く
			if(app.btl_chr_hp[i] <= 0){
				if((app.btl_chr_flg[i] & KEY_DIR_18) == 0 || app.btldeathTime <= 0){
					continue;
				}
				// Alpha is btldeathTime / KEY_DIR_7 as a float, so the body fades as the timer
				// counts down.
				g3d_col_set_chr(app, i, app.btl_chr_col[i,0], app.btl_chr_col[i,1], app.btl_chr_col[i,2], app.btldeathTime / (float)KEY_DIR_7, 0);
			}
			x = app.btl_chr_cen_x[i] + shared_data.btl_scr_ofs_x;
			y = app.btl_chr_cen_y[i];
			emy_draw_ptn_sub(app, i, app.btl_chr_ptn[i], 0, x, y, 0, 0);
			if(app.btl_chr_hp[i] > 0 && !app.btl_end_flg){
				// HP bars show while dam_bar_write_flg is set for the enemy or while it is a
				// chosen target in phase 7.
				if(app.dam_bar_write_flg[i - app.btl_ply_max] || (app.btl_pha == 7 && target_set_chk(app, i) != 0)){
					emy_hp_bar_draw(app, i, x, app.btl_chr_top_y[i]);
				}
			}
		}

		// ターゲットの印
		if(app.btl_pha == 6 || app.btl_pha == 7 || (app.btl_pha == 4 && (app.btl_moji_flg & 0x800) != 0)){
			tag_sel_draw(app);
		}

		// 頼まれたエフェクトを待ちが明けたものから出す（終わったものは続く efe_control が消す）
		draw_req_effect(0, 500);
	}
}
