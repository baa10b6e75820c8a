/*
 * Decides what a battle slot does on its turn and turns that decision into battle state. Enemy
 * turns go through btl_emy_brain, auto or berserk ally turns through btl_ply_brain, and the
 * repeat-last-action command through btl_semi_auto_exec. Each ends in an action setter, or
 * btl_skill_exec_set for enemy skills, with a plain attack as the fallback whenever the chosen
 * skill, item or target is not available. Slots below btl_ply_max are allies and the rest are
 * enemies, and scr_hensu[269+a] maps an ally slot to its character number. Several lookups rebuild
 * the shared have_item_list, so a decision must be read out before the next lookup or action
 * overwrites it.
 */
using UnityEngine;

// ゲーム進行クラス　バトルの行動決定（敵の思考・オート／セミオート）と行動のセット
public partial class gameSystem {

	//------------------------------------------------------------
	// 行動のセット

	// 通常攻撃
	private void btl_act_attack_set(GameLib app, int a, int tag){
		int e;

		// btl_com_dat 1 is what btl_pha_action and btl_ply_tag_ok_chk treat as a plain attack.
		app.btl_com_dat = 1;
		app.skillIdxSta = 0;
		app.btl_chr_skill_tag[a] = (sbyte)tag;
		// Allies only record the target here; the enemy branch below sets the timers, effect,
		// phase 4 and log line itself.
		if(a < app.btl_ply_max){
			btl_attack_dat_set(app);
			app.Attack_Target = (short)nor_atk_tag_set(app, a, tag);
			return;
		}

		// 敵の攻撃
		e = a - app.btl_ply_max;
		app.startbtlaniTime = app.btlaniTime = KEY_DIR_1;
		app.atk_btl_wait = 0;
		app.btlemyTime = 4;
		if(app.btl_auto_flg){
			app.btlaniTime = 9;
			app.btlemyTime = 2;
		}
		app.btl_effect = KEY_DIR_6;
		app.btl_pha = 4;
		app.act_chr_idx = (short)a;
		// The requested target is replaced by what btl_target_set returns, so the hit check,
		// effect and stored targets all use the resolved index.
		btl_target_reset(app);
		tag = btl_target_set(app, tag);
		app.btl_emy_atk_tag[e] = tag;
		atk_hit_chk(app, a, tag, 0);
		app.nor_atk_hit_flg[tag] = app.attack_hit_flg;
		app.battle_efe_idx = (short)btl_nor_atk_efe_set(app, a, tag + 1, 0);
		btl_emy_animation_req(e, 1, 0.1f, 1);
		app.Attack_Target = (short)tag;
		app.btl_chr_flg[a] |= 2;
		if(japan){
			btl_msg_log_set(app, emy_name_get(app, a), "の攻撃！", KEY_DIR_6);
		}else{
			btl_msg_log_set(app, emy_name_get(app, a), " attacks!", KEY_DIR_6);
		}
	}

	// スキル（味方）　have_item_list[s_idx] の技を詠唱する
	private void btl_act_skill_set(GameLib app, int a, int s_idx, int tag){
		// s_idx indexes the current have_item_list, so the list must still hold the menu's
		// entries, or the one written by btl_act_skill_id_set, when this runs.
		int skl = app.have_item_list[s_idx];
		int chr = app.scr_hensu[269+a];

		app.skillIdxSta = skl;
		app.itemIdx = s_idx;
		app.skill_act_flg = false;
		app.non_pos_reset_flg = false;
		btl_skill_use_dat_set(app, s_idx, tag);
		if(japan){
			btl_msg_log_set(app, get_chr_name(app, chr) + "の", skill_name_tbl[skl], KEY_DIR_16);
		}else{
			btl_msg_log_set(app, get_chr_name(app, chr) + ": ", e_skill_name_tbl[skl], KEY_DIR_16);
		}
		app.btl_skl_msg_flg = true;
		btl_animation_req2(app, chr, 11, 0, 0, 0);
	}

	// 技番号でスキルを使う（オート・セミオート）
	private void btl_act_skill_id_set(GameLib app, int a, int skl, int tag){
		// Writing the skill into slot 0 and shrinking the list to one entry lets btl_act_skill_set
		// find it at index 0; any list built before is lost.
		app.have_item_list[0] = (short)skl;
		app.have_item_list_max = 1;
		app.btl_com_dat = 2;
		btl_act_skill_set(app, a, 0, tag);
	}

	// アイテム　have_item_list[i_idx] を使う
	private void btl_act_item_set(GameLib app, int a, int i_idx, int tag){
		app.itemIdx = i_idx;
		btl_item_use_dat_set(app, i_idx, 1, tag);
		app.btlaniTime = 10;
		btl_animation_req2(app, app.scr_hensu[269+a], 4, 0, 0, 0);
	}

	// アイテム番号でアイテムを使う　持っていなければ 0
	private int btl_act_item_id_set(GameLib app, int a, int item, int tag){
		int idx;

		// The list is rebuilt so that the returned index matches what btl_act_item_set reads.
		app.have_item_list_max = 0;
		btl_item_list_set(app, 60, 1, KEY_DIR_25);
		idx = have_item_list_idx_get(app, item, 5);
		// Fails when the item is not in the list or its stock in scr_flg[660+item] is zero or
		// less; callers then fall back to a plain attack.
		if(idx < 0 || app.scr_flg[660 + item] <= 0){
			return 0;
		}
		app.btl_com_dat = 3;
		btl_act_item_set(app, a, idx, tag);
		return 1;
	}

	// 防御
	private void btl_act_guard_set(GameLib app, int a){
		// btl_pha_turn_stat clears bit 1 again at the start of this slot's next turn.
		app.btl_chr_flg[a] |= 1;
		btl_animation_req(app.scr_hensu[269+a], 3, 0, 0);
		if(japan){
			btl_msg_log_set(app, get_chr_name(app, app.scr_hensu[269+a]), "は身を守っている", KEY_DIR_16);
		}else{
			btl_msg_log_set(app, get_chr_name(app, app.scr_hensu[269+a]), " is guarding.", KEY_DIR_16);
		}
		btl_turn_end_wait(app, KEY_DIR_16);
	}

	// 逃げる　btl_escape_set が成否を決めて数える
	private void btl_act_escape_set(GameLib app, int a){
		// Phase 4 with command 5 makes btl_pha_action call btl_escape_set on the next frame.
		app.btl_com_dat = 5;
		app.btl_chr_flg[a] &= ~(8 | KEY_DIR_2);
		app.btlaniTime = 0;
		app.btl_pha = 4;
	}

	//------------------------------------------------------------
	// 敵の思考
	// btl_mon_thk_tbl[思考] = { 狙い方の表, スキルを使う率, 回復する残りHP% }
	private void btl_emy_brain(GameLib app, int a){
		int e = a - app.btl_ply_max;
		// Only columns 1 and 2 of the thk row are read here; the way of choosing a target comes
		// from btl_mst_tag_thk in btl_emy_tag_get.
		int thk = app.btl_mst_thk[e];
		int rate = btl_mon_thk_tbl[thk][1];
		int heal_line = btl_mon_thk_tbl[thk][2];
		int[] list = new int[5];
		int cnt = 0;
		int heal_skl = -1;
		int skl = -1;
		int k, s;

		// Empty slots (negative) and skills costing more than current SP (column 0) are dropped.
		// Ally-side skills (column 2 of 10 or 11) become the heal candidate unless column 8 is
		// KEY_DIR_8, and the rest go into list. If several heal skills qualify, the last one wins.
		for(k = 0; k < 5; k++){
			s = app.btl_emy_skill[e][k];
			if(s < 0){
				continue;
			}
			if(app.btl_chr_sp[a] < skill_data_tbl[s][0]){
				continue;
			}
			if(skill_data_tbl[s][2] == 10 || skill_data_tbl[s][2] == 11){
				if(skill_data_tbl[s][8] != KEY_DIR_8){
					heal_skl = s;
				}
				continue;
			}
			list[cnt++] = s;
		}
		// Heal when the HP percentage is under heal_line, compared without division: hp 30 of 100
		// with heal_line 40 gives 3000 < 4000. Otherwise a skill is tried when srnd % 100 falls
		// under rate and is picked with srnd % cnt.
		if(heal_skl >= 0 && app.btl_chr_hp[a] * 100 < app.btl_chr_hp_max[a] * heal_line){
			skl = heal_skl;
		}else if(cnt > 0 && srnd(app) % 100 < rate){
			skl = list[srnd(app) % cnt];
		}

		if(skl < 0){
			btl_act_attack_set(app, a, btl_emy_tag_get(app, a));
			return;
		}
		app.btl_chr_skill[a] = (short)skl;
		// Ally-side skills target the caster itself; others pick a party member the same way a
		// normal attack does.
		if(skill_data_tbl[skl][2] == 10 || skill_data_tbl[skl][2] == 11){
			app.btl_chr_skill_tag[a] = (sbyte)a;
		}else{
			app.btl_chr_skill_tag[a] = (sbyte)btl_emy_tag_get(app, a);
		}
		btl_skill_exec_set(app, a);
	}

	// 敵が狙う味方　btl_mst_tag_thk: 0 ランダム　1 HPの低い者　2 前列　3 HPの高い者
	private int btl_emy_tag_get(GameLib app, int a){
		int e = a - app.btl_ply_max;
		int i, n;
		int tag = -1;

		// A locked target wins while it is still alive and targetable.
		if(app.tag_lock_idx[e] >= 0 && btl_tag_alive_chk(app, app.tag_lock_idx[e]) != 0){
			return app.tag_lock_idx[e];
		}
		switch(app.btl_mst_tag_thk[e]){
		case 1:
			for(i = 0; i < app.btl_ply_max; i++){
				if(btl_tag_alive_chk(app, i) != 0 && (tag < 0 || app.btl_chr_hp[i] < app.btl_chr_hp[tag])){
					tag = i;
				}
			}
			break;
		case 2:
			tag = get_fast_chr_idx(app, 0, 0);
			if(tag >= 0){
				tag = target_reset(app, tag, 3);
			}
			break;
		case 3:
			for(i = 0; i < app.btl_ply_max; i++){
				if(btl_tag_alive_chk(app, i) != 0 && (tag < 0 || app.btl_chr_hp[i] > app.btl_chr_hp[tag])){
					tag = i;
				}
			}
			break;
		default:
			// Picks the n-th living ally. With slots 0, 2 and 3 alive and a roll of 1, slot 0 uses
			// up the count and slot 2 is chosen. Cases 1 and 3 keep the earlier slot on ties
			// because their comparison is strict.
			n = 0;
			for(i = 0; i < app.btl_ply_max; i++){
				if(btl_tag_alive_chk(app, i) != 0){
					n++;
				}
			}
			if(n > 0){
				n = srnd(app) % n;
				for(i = 0; i < app.btl_ply_max; i++){
					if(btl_tag_alive_chk(app, i) != 0){
						if(n == 0){
							tag = i;
							break;
						}
						n--;
					}
				}
			}
			break;
		}
		// Any rule that found nothing, or a slot that is not targetable, falls back to
		// target_reset(app, 0, 0).
		if(tag < 0 || btl_tag_alive_chk(app, tag) == 0){
			tag = target_reset(app, 0, 0);
		}
		return tag;
	}

	// 狙える相手か（生きていて、隠れていない）
	private int btl_tag_alive_chk(GameLib app, int idx){
		if(idx < 0 || idx >= app.btl_chr_max){
			return 0;
		}
		// An index out of range, including -1, HP of zero or less, or either of the two flag bits
		// makes the slot untargetable.
		if(app.btl_chr_hp[idx] <= 0 || (app.btl_chr_flg[idx] & (0x1000000 | 0x80000)) != 0){
			return 0;
		}
		return 1;
	}

	//------------------------------------------------------------
	// 味方のオート　job_brain_tbl[キャラ, 0..13]
	//  0 攻撃　1 攻撃魔法　2 ビートスキル　3 アイテム　4 防御　5 回復魔法（の重み）
	//  6 回復魔法を考える味方の残りHP%　7 回復アイテムを考える残りHP%　8 攻撃魔法に使わず残すSP%
	//  9 狙い方（0 前から　1 HPの低い敵　2 ランダム）　10 状態異常魔法　11 補助魔法
	//  12 蘇生（の重み）　13 逃げる（の重み）
	private void btl_ply_brain(GameLib app, int a){
		int chr = app.scr_hensu[269+a];
		// w holds a weight per row of job_brain_tbl and skl the skill or item chosen for that row.
		// Rows 6 to 9 are thresholds and targeting, so the roulette skips them.
		int[] w = new int[14];
		int[] skl = new int[14];
		int i, sum, r, low, dead;

		for(i = 0; i < 14; i++){
			w[i] = 0;
			skl[i] = -1;
		}
		// low is the living ally with the lowest HP percentage, and dead is the first downed ally
		// without bit 0x10000 in btl_chr_flg3; both serve as targets below.
		low = btl_brain_low_ply_get(app);
		dead = -1;
		for(i = 0; i < app.btl_ply_max; i++){
			if(app.btl_chr_hp[i] <= 0 && (app.btl_chr_flg3[i] & 0x10000) == 0){
				dead = i;
				break;
			}
		}

		w[0] = app.job_brain_tbl[chr, 0];
		skl[1] = btl_brain_skill_get(app, a, 0);
		// Attack magic stays out while SP is below the reserve percentage: sp 20 of 100 with row 8
		// at 30 gives 2000 < 3000.
		if(skl[1] >= 0 && app.btl_chr_sp[a] * 100 >= app.btl_chr_sp_max[a] * app.job_brain_tbl[chr, 8]){
			w[1] = app.job_brain_tbl[chr, 1];
		}
		skl[2] = btl_brain_skill_get(app, a, 3);
		if(skl[2] >= 0){
			w[2] = app.job_brain_tbl[chr, 2];
		}
		// Healing items and heal magic enter only when the weakest ally is below the HP
		// percentages in rows 7 and 6.
		if(low >= 0 && app.btl_chr_hp[low] * 100 < app.btl_chr_hp_max[low] * app.job_brain_tbl[chr, 7]){
			skl[3] = btl_brain_item_get(app, 1);
			if(skl[3] >= 0){
				w[3] = app.job_brain_tbl[chr, 3];
			}
		}
		w[4] = app.job_brain_tbl[chr, 4];
		if(low >= 0 && app.btl_chr_hp[low] * 100 < app.btl_chr_hp_max[low] * app.job_brain_tbl[chr, 6]){
			skl[5] = btl_brain_skill_get(app, a, 1);
			if(skl[5] >= 0){
				w[5] = app.job_brain_tbl[chr, 5];
			}
		}
		skl[10] = btl_brain_skill_get(app, a, 4);
		if(skl[10] >= 0){
			w[10] = app.job_brain_tbl[chr, 10];
		}
		skl[11] = btl_brain_skill_get(app, a, 5);
		if(skl[11] >= 0){
			w[11] = app.job_brain_tbl[chr, 11];
		}
		// Revival prefers a skill; a revival item is stored as id + 1000 so the switch below can
		// tell it from a skill number.
		if(dead >= 0){
			skl[12] = btl_brain_skill_get(app, a, 2);
			if(skl[12] >= 0){
				w[12] = app.job_brain_tbl[chr, 12];
			}else{
				skl[12] = btl_brain_item_get(app, 2);
				if(skl[12] >= 0){
					w[12] = app.job_brain_tbl[chr, 12];
					skl[12] += 1000;
				}
			}
		}
		if(app.btl_esc_flg){
			w[13] = app.job_brain_tbl[chr, 13];
		}

		// Roulette pick: r = srnd % sum is walked down the weights. With attack 50, guard 10 and
		// escape 40, r = 55 passes attack (r becomes 5), skips the zero rows and lands on guard
		// because 5 < 10.
		sum = 0;
		for(i = 0; i < 14; i++){
			if(i != 6 && i != 7 && i != 8 && i != 9){
				sum += w[i];
			}
		}
		i = 0;
		if(sum > 0){
			r = srnd(app) % sum;
			for(i = 0; i < 14; i++){
				if(i == 6 || i == 7 || i == 8 || i == 9){
					continue;
				}
				if(r < w[i]){
					break;
				}
				r -= w[i];
			}
			// A zero sum leaves i at 0, and running past the end is also reset to 0, so both mean
			// a plain attack.
			if(i >= 14){
				i = 0;
			}
		}
		app.brain_action_time[a]++;

		switch(i){
		case 1:
		case 2:
		case 10:
			// btl_com_dat is set before btl_ply_tag_get runs, so btl_ply_tag_ok_chk skips the
			// btl_atk_chk test that applies to plain attacks.
			app.btl_com_dat = 2;
			app.skillIdxSta = skl[i];
			btl_act_skill_id_set(app, a, skl[i], btl_ply_tag_get(app, a, app.job_brain_tbl[chr, 9]));
			return;
		case 5:
			btl_act_skill_id_set(app, a, skl[i], low);
			return;
		case 11:
			btl_act_skill_id_set(app, a, skl[i], a);
			return;
		// The +1000 marker decides between item and skill; a failed item use falls through to the
		// attack.
		case 12:
			if(skl[i] >= 1000){
				if(btl_act_item_id_set(app, a, skl[i] - 1000, dead) != 0){
					return;
				}
				break;
			}
			btl_act_skill_id_set(app, a, skl[i], dead);
			return;
		case 3:
			if(btl_act_item_id_set(app, a, skl[i], low) != 0){
				return;
			}
			break;
		case 4:
			btl_act_guard_set(app, a);
			return;
		case 13:
			btl_act_escape_set(app, a);
			return;
		}
		// Reached for row 0 and for any item use that failed; attack mode is set before the target
		// lookup for the same reason as above.
		app.btl_com_dat = 1;
		app.skillIdxSta = 0;
		btl_act_attack_set(app, a, btl_ply_tag_get(app, a, app.job_brain_tbl[chr, 9]));
	}

	// 一番HPの割合が低い生きている味方
	private int btl_brain_low_ply_get(GameLib app){
		int i;
		int ret = -1;
		for(i = 0; i < app.btl_ply_max; i++){
			if(btl_tag_alive_chk(app, i) == 0){
				continue;
			}
			// Percentages use integer division, so hp 30 of 120 (25) loses to 10 of 50 (20); equal
			// percentages keep the earlier slot.
			if(ret < 0 || app.btl_chr_hp[i] * 100 / app.btl_chr_hp_max[i] < app.btl_chr_hp[ret] * 100 / app.btl_chr_hp_max[ret]){
				ret = i;
			}
		}
		return ret;
	}

	// 味方が狙う敵　rule 0 前から　1 HPの低い敵　2 ランダム
	private int btl_ply_tag_get(GameLib app, int a, int rule){
		int i, n;
		int tag = -1;

		if(rule == 1){
			for(i = app.btl_ply_max; i < app.btl_chr_max; i++){
				if(btl_ply_tag_ok_chk(app, i) != 0 && (tag < 0 || app.btl_chr_hp[i] < app.btl_chr_hp[tag])){
					tag = i;
				}
			}
		}else if(rule == 2){
			n = 0;
			for(i = app.btl_ply_max; i < app.btl_chr_max; i++){
				if(btl_ply_tag_ok_chk(app, i) != 0){
					n++;
				}
			}
			if(n > 0){
				n = srnd(app) % n;
				for(i = app.btl_ply_max; i < app.btl_chr_max; i++){
					if(btl_ply_tag_ok_chk(app, i) != 0){
						if(n == 0){
							tag = i;
							break;
						}
						n--;
					}
				}
			}
		}
		// Rule 0, or a rule that found nothing, uses fast_area_tag_get and, if that slot fails the
		// check, the first valid enemy. If none is valid, the fast_area_tag_get result is returned
		// as is.
		if(tag < 0){
			tag = fast_area_tag_get(app, 1, 0, 0);
			if(btl_ply_tag_ok_chk(app, tag) == 0){
				for(i = app.btl_ply_max; i < app.btl_chr_max; i++){
					if(btl_ply_tag_ok_chk(app, i) != 0){
						tag = i;
						break;
					}
				}
			}
		}
		return tag;
	}

	private int btl_ply_tag_ok_chk(GameLib app, int idx){
		if(btl_tag_alive_chk(app, idx) == 0){
			return 0;
		}
		// Plain attacks, or an unset command, must also pass btl_atk_chk; skills and items accept
		// any targetable enemy.
		if(app.btl_com_dat == 1 || app.btl_com_dat == 0){
			return btl_atk_chk(app, idx);
		}
		return 1;
	}

	// 使える技をさがす　kind 0 攻撃魔法　1 回復魔法　2 蘇生　3 ビートスキル　4 状態異常魔法　5 補助魔法
	// （6 状態を治す魔法はオートでは選ばない）
	private int btl_brain_skill_get(GameLib app, int a, int kind){
		int chr = app.scr_hensu[269+a];
		int i, j, s;

		// use_zoku_set runs first so that use_zoku_max and use_zoku_tbl are current for chr; each
		// pass below rebuilds have_item_list.
		use_zoku_set(app, chr, 0);
		for(j = 0; j <= app.use_zoku_max; j++){
			// Beat skills (kind 3) form one list built with zoku -1 and mode 5, so only pass 0
			// runs; other kinds search group by group with the mask 1 << zoku.
			if(kind == 3){
				if(j != 0){
					break;
				}
				use_skill_list_set(app, -1, chr, 5);
			}else{
				if(j >= app.use_zoku_max){
					break;
				}
				use_skill_list_set(app, 1 << app.use_zoku_tbl[j], chr, 1);
			}
			// The first usable skill of the wanted kind wins, in group order and then list order;
			// -1 means none.
			for(i = 0; i < app.have_item_list_max; i++){
				s = app.have_item_list[i];
				if(btl_brain_skill_use_chk(app, a, s) == 0){
					continue;
				}
				if(btl_brain_skill_kind_get(s) == kind){
					return s;
				}
			}
		}
		return -1;
	}

	// 技の分類（btl_brain_skill_get の kind）
	private int btl_brain_skill_kind_get(int s){
		int[] tbl = skill_data_tbl[s];
		// The beat-skill number range is tested first, so those skills are kind 3 whatever their
		// columns say.
		if(s >= KEY_DIR_16 && s < 74){
			return 3;
		}
		// Ally-side skills split on columns 8 and 7: KEY_DIR_8 gives revival, 200 to 203 support,
		// a positive column 7 healing, and anything else kind 6.
		if(tbl[2] == 10 || tbl[2] == 11){
			if(tbl[8] == KEY_DIR_8){
				return 2;
			}
			if(tbl[8] >= 200 && tbl[8] <= 203){
				return 5;
			}
			if(tbl[7] > 0){
				return 1;
			}
			return 6;
		}
		// A status effect counts as kind 4 only when column 7 is 0; a damaging skill that also
		// causes a status effect stays kind 0.
		if(btl_skl_ijyou_chk(tbl[8]) != 0 && tbl[7] == 0){
			return 4;
		}
		return 0;
	}

	// 状態異常をかける効果か（kyoutuu_stat_set の flg）
	private int btl_skl_ijyou_chk(int kind){
		if(kind >= 8 && kind <= 16 && kind != 14){
			return 1;
		}
		return 0;
	}

	// 味方がいま使える技か
	private int btl_brain_skill_use_chk(GameLib app, int a, int s){
		int chr = app.scr_hensu[269+a];
		int pt;

		// Numbers outside 0 to 73 and skills whose column 2 is KEY_DIR_SC_UP or more are never
		// chosen by the auto logic.
		if(s < 0 || s >= 74 || skill_data_tbl[s][2] >= KEY_DIR_SC_UP){
			return 0;
		}
		if(sint_bit_get(app, app.scr_hensu, 602 + chr * KEY_DIR_1, KEY_DIR_1, s + 1) == 0){
			return 0;
		}
		if(skill_data_tbl[s][8] == 117){
			return 0;
		}
		// Cost is checked against the _write copies: SP for numbers below KEY_DIR_16, BP from
		// there up. skill_use_chk returns nonzero when the skill cannot be used.
		pt = app.btl_chr_sp_write[a];
		if(s >= KEY_DIR_16){
			pt = app.btl_chr_bp_write[a];
		}
		if(skill_use_chk(app, chr, s, pt, 1) != 0){
			return 0;
		}
		return 1;
	}

	// 戦闘で使えるアイテムをさがす　kind 1 HP回復　2 蘇生
	private int btl_brain_item_get(GameLib app, int kind){
		int i, id;

		// Rebuilds have_item_list with the same call as btl_act_item_id_set and returns the item
		// id, not the list index.
		app.have_item_list_max = 0;
		btl_item_list_set(app, 60, 1, KEY_DIR_25);
		for(i = 0; i < app.have_item_list_max; i++){
			id = app.have_item_list[i];
			if(app.scr_flg[660 + id] <= 0){
				continue;
			}
			// Kind 1 excludes item types KEY_DIR_13 and KEY_DIR_14, which btl_tag_ok_chk allows
			// only on downed allies; kind 2 needs the SYS_KEY_BUTTON_OFF bit.
			if(kind == 1 && (item_effect_no_tbl[id][2] & 1) != 0 && item_dat_tbl[id][2] != KEY_DIR_13 && item_dat_tbl[id][2] != KEY_DIR_14){
				return id;
			}
			if(kind == 2 && (item_effect_no_tbl[id][2] & SYS_KEY_BUTTON_OFF) != 0){
				return id;
			}
		}
		return -1;
	}

	//------------------------------------------------------------
	// セミオート　覚えている行動（scr_hensu[984/992+キャラ]）をもう一度
	private void btl_semi_auto_exec(GameLib app, int a){
		// The btl_pha_* handlers record the kind and data through semi_auto_dat_set: 0 attack, 1
		// or 4 with a skill number, 5 with an item id, 6 guard, 8 escape. Any other kind ends in
		// the attack below.
		int chr = app.scr_hensu[269+a];
		int kind = app.scr_hensu[984+chr];
		int dat = app.scr_hensu[992+chr];
		int tag;

		switch(kind){
		case 1:
		case 4:
			// A remembered skill is reused only if it is still usable. Its target follows its
			// kind: healing goes to the weakest ally, revival to the first downed ally, support to
			// the user, and the rest to the front enemy by rule 0.
			if(btl_brain_skill_use_chk(app, a, dat) != 0){
				app.btl_com_dat = 2;
				app.skillIdxSta = dat;
				switch(btl_brain_skill_kind_get(dat)){
				case 1:
					tag = btl_brain_low_ply_get(app);
					break;
				case 2:
					for(tag = 0; tag < app.btl_ply_max; tag++){
						if(app.btl_chr_hp[tag] <= 0){
							break;
						}
					}
					if(tag >= app.btl_ply_max){
						tag = -1;
					}
					break;
				case 5:
					tag = a;
					break;
				default:
					tag = btl_ply_tag_get(app, a, 0);
					break;
				}
				if(tag >= 0){
					btl_act_skill_id_set(app, a, dat, tag);
					return;
				}
			}
			break;
		case 5:
			// Revival items target the first downed ally, other items the weakest living one; -1
			// drops to the attack.
			if((item_effect_no_tbl[dat][2] & SYS_KEY_BUTTON_OFF) != 0){
				for(tag = 0; tag < app.btl_ply_max; tag++){
					if(app.btl_chr_hp[tag] <= 0){
						break;
					}
				}
				if(tag >= app.btl_ply_max){
					tag = -1;
				}
			}else{
				tag = btl_brain_low_ply_get(app);
			}
			if(tag >= 0 && btl_act_item_id_set(app, a, dat, tag) != 0){
				return;
			}
			break;
		case 6:
			btl_act_guard_set(app, a);
			return;
		case 8:
			if(app.btl_esc_flg){
				btl_act_escape_set(app, a);
				return;
			}
			break;
		}
		app.btl_com_dat = 1;
		app.skillIdxSta = 0;
		btl_act_attack_set(app, a, btl_ply_tag_get(app, a, 0));
	}

	//------------------------------------------------------------
	// ブレイク追撃の技の一覧　a は技の属性（use_skill_list_set の zoku）、mode はその一覧の種類。
	// 行動中のキャラの技を have_item_list に集める
	private void have_skill_list_data_get(GameLib app, int a, int mode){
		use_skill_list_set(app, a, app.scr_hensu[269 + app.btl_act_que_tbl[0]], mode);
	}

	// have_item_list から戦闘で敵に使える技を選び、威力の高い順に bh_item_list へ並べる
	private void bh_item_list_sort(GameLib app, int chr_idx){
		int i, j, s, pw;
		int[] pw_tbl = new int[app.have_item_list_max];

		// bh_item_list stores indexes into have_item_list, not skill numbers, so that list must
		// not be rebuilt before they are read.
		app.bh_item_list_max = 0;
		for(i = 0; i < app.have_item_list_max; i++){
			s = app.have_item_list[i];
			if(s < 0 || s >= 74 || skill_data_tbl[s][2] >= 10 || skill_data_tbl[s][8] == 117){
				continue;
			}
			pw = skl_pw_data_get(app, s, chr_idx, 2);
			// 挿入ソート　同じ威力は先に見つけたものが前
			for(j = app.bh_item_list_max; j > 0; j--){
				if(pw_tbl[j-1] >= pw){
					break;
				}
				app.bh_item_list[j] = app.bh_item_list[j-1];
				pw_tbl[j] = pw_tbl[j-1];
			}
			app.bh_item_list[j] = i;
			pw_tbl[j] = pw;
			app.bh_item_list_max++;
		}
	}

	// 技の威力　倍率（列7）×ヒット数　pow_mode は skl_atk_num_get の mode（0 乱数　1 最少　2 最多）
	private int skl_pw_data_get(GameLib app, int skl, int chr_idx, int pow_mode){
		int num = 1;
		// Only column 2 types 1 and 2 scale by hit count, which is worked out from the slot's
		// _write HP and SP. Column 7 of 150 with 3 hits gives 450.
		if(skill_data_tbl[skl][2] == 1 || skill_data_tbl[skl][2] == 2){
			num = skl_atk_num_get(app, skl, app.btl_chr_hp_write[chr_idx], app.btl_chr_sp_write[chr_idx], pow_mode);
		}
		return skill_data_tbl[skl][7] * num;
	}
}
