/*
 * Runs one skill in battle while btl_effect is KEY_DIR_10. btl_skill_efe_draw is called every
 * frame: it counts down btlaniTime and may defer a party member's skill by refilling its action
 * gauge, otherwise it calls btl_skill_exec_set. That call picks the target, pays the cost, starts
 * the animations and log, then sets skill_act_flg and a new btlaniTime. After that countdown,
 * btl_skill_hit_set requests each target's results and the phase moves on. All three share state
 * through app fields such as skillIdxSta, btl_com_dat and btl_tag_set_tbl.
 */
using UnityEngine;

// ゲーム進行クラス　スキルの発動（btl_effect KEY_DIR_10）
//  skill_data_tbl の列　0 消費　1 属性　2 種類（1,2 連続ヒット　10,11 味方向け　12 以上は戦闘外）
//  3 範囲　4 詠唱の待ち（10 で待ちなし）　6 習得レベル　7 威力／回復の率　8 効果　9 追加効果
//  11 効果の値（率・ヒット数）　13 ヒット数の幅
//  効果（列8・9）　0 ダメージ／回復　4〜7 能力ダウン　8〜13,15,16 状態異常　KEY_DIR_8 蘇生
//  KEY_DIR_10 吸収　200〜203 能力アップ（para_chg_dat_set の mode 0〜3）
//  味方向けの技の列9は治す状態異常（btl_chr_stat のビットを 8 つ右へずらした値）
public partial class gameSystem {

	// スキル発動の準備　btl_chr_skill[a] を btl_chr_skill_tag[a] に向けて
	private void btl_skill_exec_set(GameLib app, int a){
		int skl = app.btl_chr_skill[a];
		int tag = app.btl_chr_skill_tag[a];
		int chr, cost, e;

		// btl_skill_efe_draw and btl_skill_hit_set read the skill back from skillIdxSta on later
		// frames.
		app.skillIdxSta = skl;
		app.k_skl_idx = (short)skl;
		// 魔法は 2、ビートスキルと敵の技は 9（敵の技の物理・魔法は btl_damage_get が列9・列12で決める）
		app.btl_com_dat = 2;
		if(skl >= KEY_DIR_16){
			app.btl_com_dat = 9;
		}
		app.btl_effect = KEY_DIR_10;
		// Once skill_act_flg is true, btl_skill_efe_draw takes its hit branch after btlaniTime
		// runs out; auto battle uses the shorter count.
		app.skill_act_flg = true;
		app.btl_pha = 4;
		app.btlaniTime = KEY_DIR_16;
		if(app.btl_auto_flg){
			app.btlaniTime = 8;
		}

		// 詠唱の間に狙った相手が倒れていたら同じ側の別の相手へ
		if(tag < 0 || tag >= app.btl_chr_max){
			// An out-of-range target falls back to the user itself.
			tag = a;
		}
		// Revival skills keep a fallen target; every other skill re-aims through target_reset when
		// the target is not alive.
		if(skill_data_tbl[skl][8] != KEY_DIR_8 && btl_tag_alive_chk(app, tag) == 0){
			tag = target_reset(app, tag, 0);
		}
		btl_target_reset(app);
		skl_target_set(app, tag, skill_data_tbl[skl][3]);
		tag_req_wait_set(app, tag);
		app.Attack_Target = (short)tag;
		// skl_target_set has filled btl_tag_set_tbl, and its first valid entry overrides the
		// single target.
		if(app.tag_set_idx_max > 0 && app.btl_tag_set_tbl[0] != -1){
			app.Attack_Target = app.btl_tag_set_tbl[0];
		}
		app.btl_chr_skill_tag[a] = (sbyte)tag;

		// Indices below btl_ply_max are party members; the rest are enemies, and e is the enemy's
		// own index.
		if(a < app.btl_ply_max){
			chr = app.scr_hensu[269+a];
			// 消費　ブレイクの追撃はただ
			if(!app.bcombo_ply_flg){
				cost = ace_shouhi_sp_get(app, a, skill_data_tbl[skl][0], skl);
				// Skills below KEY_DIR_16 spend SP, clamped at 0 and copied to the display and
				// scr_hensu slots. The others take the cost from the gauge that
				// chr_bskill_gauge_add changes.
				if(skl < KEY_DIR_16){
					app.btl_chr_sp[a] -= cost;
					if(app.btl_chr_sp[a] < 0) app.btl_chr_sp[a] = 0;
					app.btl_chr_sp_write[a] = app.btl_chr_sp[a];
					app.scr_hensu[410+chr] = (short)app.btl_chr_sp[a];
				}else{
					chr_bskill_gauge_add(app, chr, -cost);
					app.btl_chr_bp_write[a] = app.scr_hensu[800+chr];
				}
			}
			// 詠唱のエフェクトは発動で消える
			if(app.btl_efe_obj_id[chr] != null){
				Object.Destroy(app.btl_efe_obj_id[chr]);
				app.btl_efe_obj_id[chr] = null;
				GSYS.res_unload_req_flg = 1;
			}
			app.btl_chr_flg[a] &= ~4;
			btl_animation_req2(app, chr, 11, 0, 0, 0);
			btl_animation_req2(app, chr, 12, 0, 0, 8);
			if(japan){
				btl_msg_log_set(app, skill_name_tbl[skl], string.Empty, KEY_DIR_16);
			}else{
				btl_msg_log_set(app, e_skill_name_tbl[skl], string.Empty, KEY_DIR_16);
			}
		}else{
			e = a - app.btl_ply_max;
			// Enemies pay column 0 directly, with no ace_shouhi_sp_get adjustment.
			app.btl_chr_sp[a] -= skill_data_tbl[skl][0];
			if(app.btl_chr_sp[a] < 0) app.btl_chr_sp[a] = 0;
			app.btl_chr_sp_write[a] = app.btl_chr_sp[a];
			app.act_chr_idx = (short)a;
			btl_emy_animation_req(e, 1, 0.1f, 1);
			if(japan){
				btl_msg_log_set(app, emy_name_get(app, a) + "の", skill_name_tbl[skl], KEY_DIR_16);
			}else{
				btl_msg_log_set(app, emy_name_get(app, a) + ": ", e_skill_name_tbl[skl], KEY_DIR_16);
			}
		}
		app.btl_skl_msg_flg = true;
		app.btl_moji_flg |= 0x800;
		app.moji_time = 11;
	}

	// btl_effect KEY_DIR_10　詠唱（skill_act_flg が立つ前）と発動
	private void btl_skill_efe_draw(GameLib app){
		int a = app.btl_act_que_tbl[0];
		int skl = app.skillIdxSta;
		int w;

		if(!app.skill_act_flg){
			if(app.btlaniTime > 0){
				app.btlaniTime--;
				return;
			}
			// 待ちのある技は行動ゲージを戻して、次に順番が来たときに発動する
			if(a < app.btl_ply_max && !app.non_pos_reset_flg && skl < 346){
				// Column 4 minus 10, zeroed by equipment 274, then doubled and scaled by
				// btl_act_stn_time. Example: column 13 with btl_act_stn_time 5 gives 3*100/10 =
				// 30. Column values of 10 or less fire at once.
				w = skill_data_tbl[skl][4] - 10;
				if(chr_soubi_chk(app, a, 274) != 0){
					w = 0;
				}
				w = w * (app.btl_act_stn_time * 20) / 10;
				if(w > 0){
					app.btl_act_que_time_cnt[a] = w;
					app.btl_moji_flg &= ~0x800;
					if(japan){
						btl_msg_log_set2(app, get_chr_name(app, app.scr_hensu[269+a]) + "は力をためている…", KEY_DIR_16);
					}else{
						btl_msg_log_set2(app, get_chr_name(app, app.scr_hensu[269+a]) + " is charging...", KEY_DIR_16);
					}
					btl_turn_end_wait(app, 8);
					return;
				}
			}
			btl_skill_exec_set(app, a);
			return;
		}

		if(app.btlaniTime > 0){
			app.btlaniTime--;
			return;
		}
		btl_skill_hit_set(app, a);
		// This is only reached after the hits are requested, so the next phase sees the queued
		// results.
		app.btl_pha = KEY_DIR_18;
	}

	// 当たった相手ごとのダメージ・回復・状態を要求する（反映は btl_act_end）
	private void btl_skill_hit_set(GameLib app, int a){
		int skl = app.skillIdxSta;
		int[] tbl = skill_data_tbl[skl];
		bool ally = (tbl[2] == 10 || tbl[2] == 11);
		int hits = 1;
		int mode = 0;
		int i, n, t, dam, wait, kind;
		long ld;
		int drain = 0;

		if(app.btl_com_dat == 2 || skill_data_tbl[skl][KEY_DIR_SC_UP] == -9){
			mode = 1;
		}
		if(tbl[2] == 1 || tbl[2] == 2){
			// Only kinds 1 and 2 hit more than once; the count depends on the user's displayed HP
			// and SP.
			hits = skl_atk_num_get(app, skl, app.btl_chr_hp_write[a], app.btl_chr_sp_write[a], 0);
		}
		// dam_draw_position cycles through 0 to 6 to spread the damage numbers.
		app.dam_draw_position = 0;
		app.keep_atk_wait = 0;

		for(i = 0; i < app.tag_set_idx_max; i++){
			t = app.btl_tag_set_tbl[i];
			if(t == -1){
				continue;
			}
			wait = 0;

			// 蘇生
			if(tbl[8] == KEY_DIR_8){
				// Revival needs a dead target without flag 0x10000; any other target gets a zero
				// popup of type 10.
				if(app.btl_chr_hp[t] <= 0 && (app.btl_chr_flg3[t] & 0x10000) == 0){
					revival_set(app, t, tbl[11]);
					if(t < app.btl_ply_max){
						if(japan){
							btl_msg_log_set2(app, get_chr_name(app, app.scr_hensu[269+t]) + "は生き返った！", KEY_DIR_16);
						}else{
							btl_msg_log_set2(app, get_chr_name(app, app.scr_hensu[269+t]) + " revived!", KEY_DIR_16);
						}
					}
				}else{
					dam_draw_req(app, t, 0, 0, 10, wait);
				}
				continue;
			}
			if(app.btl_chr_hp[t] <= 0){
				continue;
			}
			skl_ran_efe_req(app, wait, t, 0, 1);

			if(ally){
				// 回復
				if(tbl[8] == 0 && tbl[7] > 0){
					dam = heel_hp_damage_get(app, app.btl_chr_mnd[a] + app.btl_chr_mnd2[a], skl, t);
					if(dam <= 0) dam = 1;
					dam_draw_req(app, t, dam, 0, 20, wait);
				}
				// 能力アップ
				if(tbl[8] >= 200 && tbl[8] <= 203){
					// The mode is column 8 minus 200, so 202 gives mode 2 and message index 13.
					para_chg_dat_set(app, t, tbl[11], wait, tbl[8] - 200, 5, 8, 11 + (tbl[8] - 200), KEY_DIR_ANA_ALL, 1);
				}
				// 状態回復
				if(tbl[9] > 0 && tbl[9] < 200){
					// Shifting back by 8 restores the status bits; for example 3 becomes 0x300.
					btl_statu_reset(app, t, tbl[9] << 8);
				}
				continue;
			}

			// ダメージ
			if(tbl[7] > 0 || tbl[8] == KEY_DIR_24 || tbl[8] == 79){
				for(n = 0; n < hits; n++){
					skl_critical_chk(app, a, t);
					if(app.atk_critical_flg){
						app.other_flg |= SYS_KEY_BUTTON_ON;
					}else{
						app.other_flg &= ~SYS_KEY_BUTTON_ON;
					}
					dam = btl_damage_get(app, a, t, mode);
					if(tbl[8] != KEY_DIR_24 && tbl[8] != 70 && tbl[8] != 79 && dam > 1){
						ld = dam;
						// Scaled in long: 250 damage at rate 150 gives 37500/100 = 375. Kinds
						// KEY_DIR_24, 70 and 79, and damage of 1 or less, stay unscaled.
						dam = (int)(ld * tbl[7] / 100L);
						if(dam <= 0) dam = 1;
					}
					// Each hit is staggered 5 frames past the table's wait.
					wait = skill_draw_dam_wait_get(app, skl, n, hits) + n * 5;
					if(n > 0){
						skl_ran_efe_req(app, wait, t, n, hits);
					}
					dam_sound_req(app, skl, n, wait);
					dam = dam_draw_req_sub(app, t, dam, wait, 2) * -1;
					if(dam != 0 && non_death_chk(app, t) == 0){
						app.dam_keep_tbl[t] += dam;
						// over_kill_num counts the hits that land once the pending total reaches
						// the target's HP.
						if(app.btl_chr_hp[t] <= app.dam_keep_tbl[t]){
							app.over_kill_num[t]++;
						}
						skl_combo_num_add(app, a);
					}
					// drain sums the damage dealt to every target, including hits that are not
					// kept.
					drain += dam;
					app.dam_draw_position++;
					if(app.dam_draw_position >= 7){
						app.dam_draw_position = 0;
					}
				}
				// Clearing the critical bit stops it from carrying into later draws; the extra 8
				// frames put the added effect after the last hit.
				app.other_flg &= ~SYS_KEY_BUTTON_ON;
				wait += 8;
			}

			// 追加効果
			kind = tbl[8];
			// Column 8 is used when it is an ailment or a stat-down kind (4 to 7); otherwise
			// column 9 supplies the added effect.
			if(btl_skl_ijyou_chk(kind) == 0 && (kind < 4 || kind > 7)){
				kind = tbl[9];
			}
			if(btl_skl_ijyou_chk(kind) != 0){
				kyoutuu_stat_set(app, t, kind, 0, tbl[11], wait, 0);
				if(!app.attack_hit_flg && tbl[7] == 0){
					dam_draw_req(app, t, 0, 0, 10, wait);
				}
			}else if(kind >= 4 && kind <= 7){
				// Stat downs pass column 11 negated.
				kyoutuu_stat_set(app, t, kind, tbl[11] * -1, 0, wait, 1);
			}
		}
		app.atk_critical_flg = false;

		// 吸収　与えたダメージを自分の側で分ける
		if(tbl[8] == KEY_DIR_10 && drain > 0){
			stat_chg_draw(app, a, drain * -1, KEY_DIR_6);
		}
		// 跳ね返されたダメージ
		ref_dam_set(app, a);
		// This clears the 0x800 bit that btl_skill_exec_set set.
		app.btl_moji_flg &= ~0x800;
	}
}
