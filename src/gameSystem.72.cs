/*
 * Battle helpers that work on shared GameLib state, where combatant indices below btl_ply_max are
 * party members and higher ones are monsters, offset by btl_ply_max into monster arrays and by 8
 * into cobj_data_obj. The helpers queue attack effects, revive a fallen combatant and rebuild the
 * action queue, test whether a skill can be used, and run a long chain of damage modifiers. They
 * also draw status icons for a monster, decide whether a combatant can be picked as a target, and
 * expire timed statuses at random. The damage and targeting code both read the current skill
 * through app.skillIdxSta, and the damage code also advances app.dam_req_num between calls.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

public partial class gameSystem
{
    /// <summary>
    /// Queues the attack effect at the target and returns the handle from effect_request; tag_idx
    /// is one above the target's combatant index, which is why each target lookup uses tag_idx - 1.
    /// </summary>
    int btl_nor_atk_efe_set(GameLib app, int use_idx, int tag_idx, int wait_ofs)
    {
	// 別名定義
	int use_efe_no;
	// Extra display wait for a party attack; only this value includes wait_ofs.
	int add_efe_wait;
	int mst_add_efe_wait;
    
	int ret = -1;
	int ply;

	// 判定効果
	add_efe_wait = 10 + wait_ofs; // タグが表示される時間

	// Monsters use this fixed 10 plus a per-monster value from the effect table, so wait_ofs has
	// no effect on monster attacks.
	mst_add_efe_wait = 10; // エフェクトの予備調整

	// タグ効果座標設定
	efe_pos_set(app, tag_idx - 1, 0);

	// efe_pos must already hold the target position set by the efe_pos_set call just above,
	// because both branches read it as the effect origin.
	if (use_idx < app.btl_ply_max) {
	    // 通常攻撃効果
	    // 参照武器の情報　タグ情報
	    ply = get_wep_type(app, app.scr_hensu[269 + use_idx], 0);
	    use_efe_no = get_btl_atk_efe_no(app, ply);
	    // The wait is atk_btl_wait + 10 + wait_ofs, so with wait_ofs 5 the effect waits
	    // atk_btl_wait + 15.
	    ret = effect_request(use_efe_no, app.efe_pos[0], app.efe_pos[1], app.efe_pos[2], tag_idx, app.atk_btl_wait + add_efe_wait, btl_efe_size_get(app, tag_idx - 1), tag_pos_vec_get(app, use_idx), tag_pos_vec_get(app, tag_idx - 1));
	} else {
	    // モンスターの攻撃のとき
	    now_act_ply_obj_idx = (byte)(8 + use_idx - app.btl_ply_max);
	    // Records the acting monster's scene object so that later code can use it as the current
	    // actor.
	    now_act_ply_obj = GSYS.cobj_data_obj[8 + use_idx - app.btl_ply_max];
	    // btl_mon_atk_efe_dat holds pairs per monster image: the even entry is the effect number
	    // and the odd entry is extra wait; for image 3 these are entries 6 and 7.
	    ret = effect_request(btl_mon_atk_efe_dat[(app.btl_chr_img_no[use_idx] * 2)], app.efe_pos[0], app.efe_pos[1], app.efe_pos[2], tag_idx, mst_add_efe_wait + btl_mon_atk_efe_dat[(app.btl_chr_img_no[use_idx] * 2) + 1], btl_efe_size_get(app, tag_idx - 1), tag_pos_vec_get(app, use_idx), tag_pos_vec_get(app, tag_idx - 1));
	}
	return ret;
    }

    /// <summary>
    /// Maps a weapon type to an attack effect number and falls back to 3 for any type of 4 or
    /// above, or beyond the table length; for example type 5 gives 3.
    /// </summary>
    int get_btl_atk_efe_no(GameLib app, int ply)
    {
	int ret = 3;
	if (ply < 4) {
	    if (ply >= buki_effect_no_tbl.Length) {
		ret = 3;
	    } else {
		ret = buki_effect_no_tbl[ply];
	    }
	}
	return ret;
    }

    /// <summary>
    /// Brings a fallen combatant back: it sets HP, clears most status bits, re-enters the combatant
    /// into the action queue and restores its model and display.
    /// </summary>
    void revival_set(GameLib app, int idx, int dat)
    {
	// A positive dat is a percentage of max HP, so max 800 with dat 50 gives 400; zero or a
	// negative value gives 12000, capped at the max.
	if (dat > 0) {
	    app.btl_chr_hp[idx] = app.btl_chr_hp_max[idx] * dat / 100;
	} else {
	    app.btl_chr_hp[idx] = 12000;
	    if (app.btl_chr_hp[idx] > app.btl_chr_hp_max[idx]) {
		app.btl_chr_hp[idx] = app.btl_chr_hp_max[idx];
	    }
	}

	// Keeps the displayed HP in step with the real HP, so the gauge does not count from a stale
	// value.
	app.btl_chr_hp_write[idx] = app.btl_chr_hp[idx];
	// AND keeps only the bits that are set in each mask, so every bit outside them is cleared.
	app.btl_chr_flg[idx] &= 33554432;  // 毒、即死、戦闘不能、石化、死者の封印解除
	app.btl_chr_flg2[idx] &= 222299136;  // 沈黙、暴走解除
	app.btl_chr_flg3[idx] &= 65684;	// 死の宣告、掃除
	app.btl_chr_stat[idx] = 0;		// ステータス異常解除

	// 行動カウンター
	app.btl_act_que_time_cnt[idx] = app.btl_act_stn_time * KEY_DIR_6;

	// The decrement must come first, because the queue slot below is computed from the new count:
	// with btl_chr_max 8 and the death count going from 3 to 2, the combatant goes into slot 5.
	// The same slot is written again into btl_act_que_tbl_back after act_tbl_copy runs.
	app.btl_chr_death--;

	// 他メンバーの行動パターン作成
	app.btl_act_que_tbl[(app.btl_chr_max - app.btl_chr_death - 1)] = (short)(idx);

	// The party and monster branches differ only in the object index used for rescaling and in the
	// counters and display they refresh.
	if (idx < app.btl_ply_max) {
	    // 見方
	    if (app.btl_chr_vector[idx] != 0) {
		// A nonzero vector marks a changed pose or scale; resetting it and reapplying the stored
		// scale returns the model to normal size.
		app.btl_chr_vector[idx] = 0;
		M_postScale(0 + app.scr_hensu[269 + idx], app.btl_chr_scale[idx, 0], app.btl_chr_scale[idx, 1], app.btl_chr_scale[idx, 2]);
	    }

	    // The character number picks both the HP variable slots and the animation object for this
	    // party member.
	    int chr_no = app.scr_hensu[269 + idx];
	    // HP再描画
	    sint_set2(app, app.scr_hensu, (394 + chr_no), (1115 + chr_no), app.btl_chr_hp[idx]);
	    // Restarts the idle or other motion chosen by motion_chg_chk, so the revived member does
	    // not stay in a fallen pose.
	    btl_animation_req(chr_no, motion_chg_chk(app, idx, 0), 0, 0);

	    // 見方が倒れてる人数
	    app.btl_ply_death--;
	} else {
	    // 敵
	    if (app.btl_chr_vector[idx] != 0) {
		app.btl_chr_vector[idx] = 0;
		// Monster scene objects start at index 8, so the monster at btl_ply_max + 1 uses object 9.
		M_postScale(8 + idx - app.btl_ply_max, app.btl_chr_scale[idx, 0], app.btl_chr_scale[idx, 1], app.btl_chr_scale[idx, 2]);
	    }

	    // 倒れてるキャラ数
	    app.btl_mst_max++;
	    // Resets the monster's turns-dead count and reloads its attribute from its row in
	    // monster_dat_tbl, which the damage code compares against 1 and 2.
	    app.btl_chr_death_turn[idx - app.btl_ply_max] = 0;
	    app.btl_mst_zoku[idx - app.btl_ply_max] = (sbyte)(app.monster_dat_tbl[idx - app.btl_ply_max][KEY_DIR_SC_DN]);
	    // For these two scr_hensu[317] values only, revival also re-enables a named child object
	    // of the boss model, found by a name built from "boss0", the first monster's image number
	    // minus 22, and a per-slot suffix.
	    if (app.scr_hensu[317] == 181 || app.scr_hensu[317] == 193) {
		// The search runs only while object slot 8 exists, and it stops at the first transform
		// whose name matches.
		if (GSYS.cobj_data_obj[8] != null) {
		    {
			int i;
			int imax = app.lboss_trans.Length;
			for (i = 0; i < imax; ++i) {
			    string s;
			    if (app.scr_hensu[317] == 181) {
				s = "boss0" + (app.btl_chr_img_no[app.btl_ply_max] - 22) + e_anime_obj_name[idx - app.btl_ply_max] + "";
				if (string.Compare(app.lboss_trans[i].gameObject.name, s) == 0) {
				    app.lboss_trans[i].gameObject.active = true;
				    break;
				}
			    } else {
				s = "boss0" + (app.btl_chr_img_no[app.btl_ply_max] - 22) + e_anime_obj_name2[idx - app.btl_ply_max] + "";
				if (string.Compare(app.lboss_trans[i].gameObject.name, s) == 0) {
				    app.lboss_trans[i].gameObject.active = true;
				    break;
				}
			    }

			}
		    }
		}
	    }
	}

	// キャラの行動パターンを作る
	act_tbl_copy(app);

	// 全滅時行動テーブル指定
	app.btl_act_que_tbl_back[(app.btl_chr_max - app.btl_chr_death - 1)] = (short)(idx);

	// ジェスターのスキル発動時ガレリオを出現させる
	jskill_chk(app, idx);
    }

    /// <summary>
    /// Returns 0 when the skill can be used and a nonzero code otherwise: 1 means not allowed, 2
    /// means too little SP, 3 means the attribute check failed.
    /// </summary>
    int skill_use_chk(GameLib app, int chr, int skill_no, int sp, int mode)
    {
	int d;

	int result = 0;
	int up, uv, offset;

	int ret = 1;

	// While a specific skill is forced through btl_skl_use_select, every other skill is reported
	// as unusable at once.
	if (app.btl_skl_use_select != -1 && app.btl_skl_use_select != (short)(skill_no)) {
	    return ret;
	}

	if (result == 0) {
	    if (mode == 1) {
		// Mode 1 checks only the SP cost, using the combatant's formation index, and the column 11
		// value -6, which is refused when living_chr_get(app, 0) returns 1 or less.
		offset = btl_narabi_idx_get(app, chr);

		d = ace_shouhi_sp_get(app, offset, skill_data_tbl[skill_no][0], skill_no);
		if (sp < d) {
		    result = ret;
		}
		if (skill_data_tbl[skill_no][11] == (-6) && living_chr_get(app, 0) <= 1) {
		    result = ret;
		}
	    } else {

		// In other modes a skill passes only if column 2 is 10 or 12, or column 8 or 9 is 250; any
		// other skill gets code 1.
		if (skill_data_tbl[skill_no][2] != 10 &&
		    skill_data_tbl[skill_no][2] != 12 &&
		    skill_data_tbl[skill_no][8] != 250 &&
		    skill_data_tbl[skill_no][9] != 250) {
		    result = ret;
		} else {
		    if (sp < ace_shouhi_sp_get(app, btl_narabi_idx_get(app, chr), skill_data_tbl[skill_no][0], skill_no)) {
			result = 2;
		    }
		}

		// The attribute check overrides a code of 2, so a skill that both costs too much and fails
		// chr_zoku_chk reports 3.
		if (result != ret) {
		    if (chr_zoku_chk(app, chr, skill_no) == 0) {
			result = 3;
		    }
		}
	    }
	}

	return result;
    }

    /// <summary>
    /// Applies every attack, defence, equipment, status and combo modifier to dam in long
    /// arithmetic, then clamps the result through long_damage_counter_stop before casting back to
    /// int. Each step truncates, so the order of the steps changes the final value slightly.
    /// </summary>
    int add_para_hosei_dam_get(GameLib app, int use_idx, int target_idx, int dam, int mode)
    {
	int i;
	long ret, ret2, temp_dam;
	int loop_cnt;
	int m_idx;

	m_idx = use_idx;

	ret = dam;
	ret2 = dam;

	// With brave_skill_flg set, the whole chain runs a second time for the partner in
	// brave_target_idx, and that second pass builds on the already modified ret.
	loop_cnt = 1;
	if (app.brave_skill_flg) {
	    loop_cnt = 2;
	}

	for (i = 0; i < loop_cnt; ++i) {
	    // ヒロインのパワーが＋されていたら威力に加える
	    // モード０物理
	    if (mode == 0) {

		// よわきよわきで使っている
		if ((app.btl_chr_add_str[use_idx]
		    + app.btl_chr_add_str2[use_idx]) != 0) {

		    if ((app.btl_chr_add_str[use_idx]
			+ app.btl_chr_add_str2[use_idx]) > 0) {
			// A positive buff sum counts the first strength buff twice: add_str 25 and add_str2 10
			// give +60%, so 1000 becomes 1600. A negative sum is applied without that weighting.
			ret += ret * ((long)(app.btl_chr_add_str[use_idx] << 1)
				     + ((long)(app.btl_chr_add_str2[use_idx]))) / 100;
		    } else {
			ret += ret * ((long)app.btl_chr_add_str[use_idx]
				     + ((long)app.btl_chr_add_str2[use_idx])) / 100;
		    }
		}

		// 魔神捲き
		if (skill_data_tbl[app.skillIdxSta][8] != 174 ||
		    ((long)app.btl_chr_add_def[target_idx]
		    + ((long)app.btl_chr_add_def2[target_idx])) < 0) {
		    // Skill code 174 in column 8 ignores positive defence buffs but still takes negative
		    // ones; a sum of 20 turns 1000 into 800, and a sum of -20 turns it into 1200.
		    if ((app.btl_chr_add_def[target_idx]
			+ app.btl_chr_add_def2[target_idx]) != 0) {
			ret -= ret * ((long)app.btl_chr_add_def[target_idx]
				     + (long)app.btl_chr_add_def2[target_idx]) / 100;
		    }
		}

		// Each matching item multiplies the damage by 1.5 in turn, so all three together give
		// about 3.4 times.
		if (app.btl_com_dat == 9) {
		    // 自分がエトラが右手に出ている
		    if (chr_soubi_chk(app, use_idx, 99) != 0) {
			ret += ret / 2;
		    }

		    if (chr_soubi_chk(app, use_idx, 176) != 0 &&
			app.scr_flg[142] != 0) {
			ret += ret / 2;
		    }

		    if (chr_soubi_chk(app, use_idx, 178) != 0 &&
			get_wep_slot_num(app, app.scr_hensu[1694 + app.scr_hensu[269 + use_idx]]) == 4) {
			ret += ret / 2;
		    }
		}

		// leader_kouka values 0 and 1 give monster attackers +25% and monster targets -25%; values
		// 2 to 5 do the same for magic and for both modes further down.
		if (app.leader_kouka == 0 && use_idx >= app.btl_ply_max) {
		    ret += ret / 4;
		} else if (app.leader_kouka == 1 && target_idx >= app.btl_ply_max) {
		    ret -= ret / 4;
		}

		// 飛炎戦法、竜巻戦法、陰陽戦法、百烈斬り
		if (app.scr_hensu[299] == 22 || app.scr_hensu[299] == 23 || app.scr_hensu[299] == 30) {
		    if (use_idx < app.btl_ply_max) {
			if (chr_soubi_chk(app, use_idx, 203) == 0) {
			    ret -= ret / 5; // 80%
			}
		    }
		}

	    } else if (mode == 1) {

		// よわきよわきで使っている
		if ((app.btl_chr_add_mnd[use_idx]
		    + app.btl_chr_add_mnd2[use_idx]) != 0) {

		    if ((app.btl_chr_add_mnd[use_idx]
			+ app.btl_chr_add_mnd2[use_idx]) > 0) {
			ret += ret * ((long)(app.btl_chr_add_mnd[use_idx] << 1)
				     + ((long)(app.btl_chr_add_mnd2[use_idx]))) / 100;
		    } else {
			ret += ret * ((long)app.btl_chr_add_mnd[use_idx]
				     + ((long)app.btl_chr_add_mnd2[use_idx])) / 100;
		    }
		}

		// For magic defence the weighting is reversed: a negative sum counts the first debuff
		// twice, while a positive sum is subtracted without weighting; skill code 220 ignores
		// positive values.
		if ((app.btl_chr_add_mdef[target_idx]
		    + app.btl_chr_add_mdef2[target_idx]) != 0) {
		    if (skill_data_tbl[app.skillIdxSta][8] != 220 ||
			((long)app.btl_chr_add_mdef[target_idx]
			+ app.btl_chr_add_mdef2[target_idx]) < 0) {

			if ((app.btl_chr_add_mdef[target_idx]
			    + app.btl_chr_add_mdef2[target_idx]) < 0) {

			    ret -= ret * ((long)(app.btl_chr_add_mdef[target_idx] << 1)
					 + ((long)(app.btl_chr_add_mdef2[target_idx]))) / 100;

			} else {
			    ret -= ret * ((long)app.btl_chr_add_mdef[target_idx]
					 + ((long)app.btl_chr_add_mdef2[target_idx])) / 100;
			}
		    }
		}
		if (app.btl_com_dat != 3) {
		    if (chr_soubi_chk(app, use_idx, 141) != 0) {
			ret += ret / 2;
		    }

		    if (chr_soubi_chk(app, use_idx, 146) != 0 &&
			app.scr_flg[142] != 0) {
			ret += ret * 75 / 100;
		    }
		}

		if (app.leader_kouka == 2 && use_idx >= app.btl_ply_max) {
		    ret += ret / 4;
		} else if (app.leader_kouka == 3 && target_idx >= app.btl_ply_max) {
		    ret -= ret / 4;
		}

	    }

	    // モンスターが威力アップ中
	    if (target_idx >= app.btl_ply_max) {
		if (mode == 0) {
		    // Physical damage to a monster is halved while this flag2 bit is set and the sign bit
		    // (0x80000000) is clear.
		    if ((app.btl_chr_flg2[target_idx] & SYS_KEY_BUTTON_MOVE_END) != 0 &&
			((app.btl_chr_flg2[target_idx] & 0x80000000)) == 0) {
			ret -= ret >> 1; // 50%
		    }
		}

		// 金剛の斧
		if (chr_soubi_chk(app, use_idx, 109) != 0 &&
		    app.btl_mst_zoku[target_idx - app.btl_ply_max] == 1) {
		    ret += ret / 2; // 1.5倍
		}
	    
		// ライトセーバー
		if (chr_soubi_chk(app, use_idx, 110) != 0 &&
		    app.btl_mst_zoku[target_idx - app.btl_ply_max] == 2) {
		    ret += ret / 2; // 1.5倍
		}

		// 高周波ブレード
		if (chr_soubi_chk(app, use_idx, 138) != 0 &&
		    app.btl_mst_zoku[target_idx - app.btl_ply_max] == 1) {
		    ret += ret / 2; // 1.5倍
		}

		// オートソード
		if (chr_soubi_chk(app, use_idx, 142) != 0 &&
		    (app.monster_dat_tbl[target_idx - app.btl_ply_max][KEY_DIR_7] & SYS_KEY_BUTTON_MOVE_END) != 0) {
		    // ret += ret doubles the damage when the monster's data row has the same bit set that
		    // is tested above.
		    ret += ret;
		}

		// アークソード
		if (chr_soubi_chk(app, use_idx, 174) != 0 &&
		    (app.monster_dat_tbl[target_idx - app.btl_ply_max][KEY_DIR_7] & SYS_KEY_BUTTON_MOVE_END) != 0) {
		    ret += ret;
		}
	    }

	    if (use_idx >= app.btl_ply_max &&
		(app.monster_dat_tbl[use_idx - app.btl_ply_max][KEY_DIR_7] & SYS_KEY_BUTTON_MOVE_END) != 0 &&
		chr_soubi_chk(app, target_idx, 221) != 0) {
		// Keeps only 20% of the damage: 1000 - 1000 * 8 / 10 gives 200.
		ret -= ret * 8L / 10;
	    }

	    // 氷のたて
	    if ((app.btl_chr_flg2[target_idx] & 4) != 0) {
		// flag2 bit 4 on the target adds 60% for skill code 124; the percentage scaling for code
		// 179 applies only when that bit is clear.
		if (skill_data_tbl[app.skillIdxSta][8] == 124 ||
		    skill_data_tbl[app.skillIdxSta][9] == 124) {
		    ret += ret * 6L / 10;
		}
	    } else {
		// 朧の一閃
		if (skill_data_tbl[app.skillIdxSta][9] == 179) {
		    ret = ret * skill_data_tbl[app.skillIdxSta][KEY_DIR_SC_UP] / 100;
		}
	    }

	    // 攻撃力アップだったら１．３倍
	    if ((app.btl_chr_flg2[use_idx] & 2048) != 0) { // 特殊フラグ
		ret += ret * 30 / 100;
	    }

	    // 攻撃力アップ２
	    if ((app.btl_chr_flg2[use_idx] & SYS_KEY_BUTTON_ON) != 0) {
		// ret += ret * 4 makes the damage five times larger; the same form is used for the
		// target's bit below.
		ret += ret * 4;
	    }

	    if (app.leader_kouka == 4 && use_idx >= app.btl_ply_max) {
		ret += ret / 4;
	    } else if (app.leader_kouka == 5 && target_idx >= app.btl_ply_max) {
		ret -= ret / 4;
	    }


	    if ((app.btl_chr_flg3[use_idx] & 4096) != 0) { // アイテムダメージ
		ret += ret;
	    }

	    if ((app.btl_chr_flg3[use_idx] & 8192) != 0) { // アイテムダメージ
		// This bit triples the damage, while bit 4096 above doubles it; with both set the result
		// is six times.
		ret += ret * 2;
	    }


	    // 防御力アップ２
	    if ((app.btl_chr_flg2[target_idx] & SYS_KEY_BUTTON_ON) != 0) {
		ret += ret * 4; // 防御力ダウン
	    }

	    if ((app.btl_chr_flg2[target_idx] & 4194304) != 0) {
		if (chr_soubi_chk(app, use_idx, 271) != 0) {		
		    ret += ret;
		}
	    }

	    if ((app.btl_chr_flg2[target_idx] & 67108864) != 0) {
		if (chr_soubi_chk(app, use_idx, 272) != 0) {
		    ret += ret / 2;
		}
	    }

	    // ひきこもり
	    if ((app.btl_chr_stat[use_idx] & 65536) != 0) {
		ret += ret * 30 / 100;
	    } else if ((app.btl_chr_stat[use_idx] & SYS_KEY_BUTTON_ON) != 0) {
		ret -= ret >> 2; // 25%
	    }

	    if ((app.btl_chr_stat[target_idx] & 65536) != 0) {
		ret += ret * 30 / 100;
	    }


	    // プレイヤー側がモンスター側でウーンドしてたら威力２倍
	    if ((target_idx < app.btl_ply_max && use_idx >= app.btl_ply_max) 
		|| (target_idx >= app.btl_ply_max && use_idx < app.btl_ply_max)){
		if (app.btl_chr_vector[target_idx] != 0) {
		    ret = ret << 1;
		}
	    }

	    // ジョーカーなしで太刀筋など攻撃系の技の場合威力が変わる
	    if (app.nakama_kougeki_flg) {
		ret = ret >> 1;
	    }

	    // 壁コンボ中だったら威力増加
	    if (app.skl_combo_num > 0) {
		int tmp_combo_num;

		tmp_combo_num = app.skl_combo_num;
		// The combo count is capped at 200 and divided by 5 before the tenths: 200 gives +400%, so
		// five times the damage, while 7 gives 7 / 5 = 1, so +10%.
		if (tmp_combo_num >= 200) {
		    tmp_combo_num = 200;
		}
		// ダメージテーブルmaxが200なので 最大だと5倍くらい
		ret += ret * (tmp_combo_num / 5) / 10;
	    }

	    // 居合いはダメージ半減
	    if (app.btl_com_dat == 9 || app.btl_com_dat == 2) {
		if (skill_data_tbl[app.skillIdxSta][9] == 160 &&
		    app.btl_esc_flg == false) {
		    ret >>= 1;
		}
	    }

	    // 帝王切開
	    if (skill_data_tbl[app.skillIdxSta][8] == 189 ||
		skill_data_tbl[app.skillIdxSta][9] == 189) {
		// Any nonzero btl_chr_pos halves the damage for skill code 189.
		if (app.btl_chr_pos[target_idx] != 0) {
		    // 後列なら半減
		    ret >>= 1;
		}
	    }

	    // 覚醒状態
	    if ((app.btl_chr_flg[use_idx] & 8388608) != 0) {
		ret += ret;
	    }

	    // アドレナリン殺法
	    if ((app.btl_chr_flg2[use_idx] & 33554432) != 0) {
		ret /= 2;
	    }

	    if ((app.btl_chr_flg2[target_idx] & 33554432) != 0) {
		ret *= 2;
	    }

	    // シドーでスロット0の武器を持つと攻撃力2倍
	    if (chr_soubi_chk(app, use_idx, 88) != 0) {
		if (get_wep_slot_num(app, app.scr_hensu[1694 + app.scr_hensu[269 + use_idx]]) == 4) {
		    ret *= 2L;
		}
	    }

	    // センセーが先生なら威力１．５倍(でも、威力足らん、、、)
	    if (chr_soubi_chk(app, use_idx, 100) != 0) {
		if (app.sensei_flg) {
		    ret += ret / 2;
		}
	    }

	    // エウリーケしてたら１．５倍
	    if (chr_soubi_chk(app, use_idx, 102) != 0) {
		if (get_wep_slot_num(app, app.scr_hensu[1694 + app.scr_hensu[269 + use_idx]]) == 0) {
		    ret += ret / 2;
		}
	    }

	    //「B.H.-。○＝」
	    if (chr_soubi_chk(app, use_idx, 118) != 0) {
		if (get_wep_slot_num(app, app.scr_hensu[1694 + app.scr_hensu[269 + use_idx]]) == 4) {
		    if ((app.btl_com_dat == 2)	// 技のみ
			&& ((skill_data_tbl[app.skillIdxSta][1] & 1) != 0)) {	// 物理技
			// Scales by KEY_MANUVA tenths, and only for technique commands (btl_com_dat 2) whose
			// skill has bit 1 set in column 1.
			ret = ret * KEY_MANUVA / 10L;
		    }
		}
	    }

	    //「Bobby´s hooligans」
	    if (chr_soubi_chk(app, use_idx, 148) != 0) {
		if (get_wep_slot_num(app, app.scr_hensu[1694 + app.scr_hensu[269 + use_idx]]) == 4) {
		    if ((app.btl_com_dat == 2) // 技のみ
			&& ((skill_data_tbl[app.skillIdxSta][1] & 2) != 0)) { // 魔法技
			ret *= 2L;
		    }
		}
	    }

	    // 気合い
	    if (app.btl_up_damage[use_idx] != 0) {
		ret += ret * app.btl_up_damage[use_idx] / 100;
	    }

	    //「崩落の哀歌　」
	    if (chr_soubi_chk(app, use_idx, 298) != 0) {
		int up;
		up = app.skl_combo_num;
		// The combo bonus here is a plain percentage capped at 500, so a combo of 600 multiplies
		// the damage by 6.
		if (up > 500) {
		    up = 500;
		}
		ret += ret * up / 100;
	    }

	    //防具　「ソリッド　スキン」　「プラチナ シールド」
	    if (chr_soubi_chk(app, target_idx, 191) != 0) {
		ret -= ret / 4;
	    } else if (chr_soubi_chk(app, target_idx, 199) != 0) {
		ret += ret;
	    }

	    //「巌売りで売った英雄のオーラ　」
	    if (chr_soubi_chk(app, use_idx, 280) != 0) {
		ret *= 2L;
	    }

	    // This item doubles the damage on the attacker and again on the target, so having it on
	    // both gives four times.
	    if (chr_soubi_chk(app, target_idx, 280) != 0) {
		ret *= 2L;
	    }

	    if (app.bcombo_ply_flg) {
		ret /= 2;
		// The damage is halved, then ret times the value chr_soubi_chk returns is added: a result
		// of 0 leaves the half, and 1 brings it back to full.
		ret += ret * chr_soubi_chk(app, use_idx, 267);
	    }

	    // 鳥人はダメージ上限低いのでちょっとだけ当りやすい
	    if (use_idx < app.btl_ply_max && app.btl_jinkei_type == 2) {
		ret += ret / 10;
	    }

	    if (app.brave_skill_flg) {
		// Swaps in the brave partner as attacker for the next pass; target_idx stays the same.
		use_idx = app.brave_target_idx[use_idx];
	    }

	}

	if (app.brave_skill_flg) {
	    use_idx = m_idx;

	    // Keeps only half of the net change from both passes: base 1000 that ended at 2250 becomes
	    // 1000 + 1250 / 2 = 1625.
	    temp_dam = ret2 + (ret - ret2) / 2;
	    ret = temp_dam;

	    // ブレイブ用青魔導士のノーブル
	    if (chr_soubi_chk(app, use_idx, 81) != 0) {
		ret += ret / 2;
	    }

	    // 白魔導士のゲンジ
	    if (chr_soubi_chk(app, use_idx, 83) != 0) {
		ret += ret / 2;
	    }

	    // ブレイブ用白魔導士のゲンジ
	    if (chr_soubi_chk(app, app.brave_target_idx[use_idx], 83) != 0) {
		ret += ret / 2;
	    }

	    // ブレイブ用ドラキュラのダイソン
	    if (chr_soubi_chk(app, use_idx, 288) != 0) {
		ret += ret / 2;
	    }

	    if (chr_soubi_chk(app, app.brave_target_idx[use_idx], 288) != 0) {
		ret += ret / 2;
	    }

	    // ブレイブ用「ミンナのほうき」
	    if (chr_soubi_chk(app, use_idx, 299) != 0) {
		ret += ret / 2;
	    }
	    if (chr_soubi_chk(app, app.brave_target_idx[use_idx], 299) != 0) {
		ret += ret / 2;
	    }

	    // フール用「ミンナのほうき」
	    if (mode != 0) {
		if (chr_soubi_chk(app, use_idx, 287) != 0 ||
		    chr_soubi_chk(app, app.brave_target_idx[use_idx], 287) != 0) {
		    ret *= 2L;
		}
	    }
	}

	// 疾風牙突いろいろ
	if (skill_data_tbl[app.skillIdxSta][8] == 187 ||
	    skill_data_tbl[app.skillIdxSta][9] == 187) {
	    // For code 187 skills of the listed target types, each hit in a sequence changes strength
	    // through app.dam_req_num, which stays in app between calls.
	    if (skill_data_tbl[app.skillIdxSta][3] == 13 ||
		skill_data_tbl[app.skillIdxSta][3] == 15 ||
		skill_data_tbl[app.skillIdxSta][3] == 11 ||
		skill_data_tbl[app.skillIdxSta][3] == 6 ||
		skill_data_tbl[app.skillIdxSta][3] == 8 ||
		skill_data_tbl[app.skillIdxSta][2] == 2 ||
		skill_data_tbl[app.skillIdxSta][2] == 1) {

		// かっこうわりい
		if (skill_data_tbl[app.skillIdxSta][9] == 192) {
		    // The damage is divided by the hit count plus 1, so hits counted from 0 deal full,
		    // half, then a third.
		    ret /= app.dam_req_num + 1;
		    app.dam_req_num++;
		} else if (skill_data_tbl[app.skillIdxSta][9] == 226) {
		    // 武神 破砕
		    ret += (ret >> 1) * (app.dam_req_num - 1);
		} else {
		    // かっこういい
		    ret -= ret * (app.dam_req_num * 5) / 100;	// 煽動入りの分減らない
		    // Each earlier hit removes 5%, so 4 hits give -20%. These skill types count a hit only
		    // when the target matches dam_req_idx, while the others count every call.
		    if (skill_data_tbl[app.skillIdxSta][9] == 197 || // 一文明字斬り
			((skill_data_tbl[app.skillIdxSta][2] == 2 ||
			  skill_data_tbl[app.skillIdxSta][2] == 1) &&
			 skill_data_tbl[app.skillIdxSta][3] != 0)) {
			if (app.dam_req_idx == target_idx) {
			    app.dam_req_num++;
			}
		    } else {
			app.dam_req_num++;
		    }
		}
	    }
	}

	// The clamp runs before the cast, so the long value fits into the int that is returned.
	ret = long_damage_counter_stop(app, ret);

	dam = (int)(ret);
	return dam;
    }

    /// <summary>
    /// Draws buff arrows and status icons next to a living monster; party members and dead
    /// combatants draw nothing.
    /// </summary>
    void btl_stat_ptn_draw(GameLib app, int idx, int x, int y)
    {
	int uh;
	int i, j, o, cnt, up, uv, tcnt, ofs, ccnt, non, ux, uy;
	int fusegu_flg;
	int icon;
	int ace_no;


	// ステータスfusegu

	fusegu_flg = 0;
	ccnt = 0;
	cnt = 0;

	ace_no = idx;
	if (app.btl_chr_hp[ace_no] <= 0) {
	    return;
	}
	// cnt and ccnt come from st_icon_draw_num_get in modes 0 and 1, and the extra conditions found
	// here add to ccnt.
	if (ace_no >= app.btl_ply_max) {	// ステータス異常
	    cnt = st_icon_draw_num_get(app, app.btl_chr_stat[ace_no], 0);
	    ccnt = st_icon_draw_num_get(app, app.btl_chr_stat[ace_no], 1);
	    if ((app.btl_chr_flg[ace_no] &
		(0x4000 | 0x200000 | 0x400000 | 0x40000000)) != 0 ||
		(app.btl_chr_flg2[ace_no] & 65536) != 0) {
		ccnt += 1;			// 戦闘不能
	    } else if ((app.btl_chr_flg2[ace_no] & 16384) != 0) {
		ccnt += 1;
	    }
	    if ((app.btl_chr_flg[ace_no] & 0x04000000) != 0) {		// リビングデッド
		ccnt += 1;			// 戦闘不能
	    } else if (cnt <= 2 && ccnt <= 4) {
		// When the monster is not living dead and both counts are small, both icon groups are
		// drawn together; otherwise the two groups take turns by sysTim.
		fusegu_flg = 1;
	    }

	    non = 0;
	    ofs = 0;
	    if (fusegu_flg != 0 && ccnt != 0) {
		// When both groups are shown, the buff rows move down 25 pixels so they sit below the
		// status row.
		ofs = 25;
	    }
	    // In the second half of each 60-tick cycle the buff group is shown; it also shows at all
	    // times when it is drawn together with the other group, or when there are no status icons
	    // to take turns with.
	    if (app.sysTim % 60 >= 30 || fusegu_flg != 0
		|| (cnt != 0 && ccnt == 0)) {

		// Each entry is the absolute buff size divided by 25 and is used as a digit pattern, so a
		// strength change of -60 shows 2.
		int[] tkn = new int[4]{
		    (((app.btl_chr_add_agl[ace_no] / 25)) < 0) ? -((app.btl_chr_add_agl[ace_no] / 25)) :
		    ((app.btl_chr_add_agl[ace_no] / 25)),
		    (((app.btl_chr_add_str[ace_no] / 25)) < 0) ? -((app.btl_chr_add_str[ace_no] / 25)) :
		    ((app.btl_chr_add_str[ace_no] / 25)),
		    (((app.btl_chr_add_def[ace_no] / 25)) < 0) ? -((app.btl_chr_add_def[ace_no] / 25)) :
		    ((app.btl_chr_add_def[ace_no] / 25)),
		    (((app.btl_chr_add_mnd[ace_no] / 25)) < 0) ? -((app.btl_chr_add_mnd[ace_no] / 25)) :
		    ((app.btl_chr_add_mnd[ace_no] / 25)),
		};

		for (o = 0; o < 4; o++) {
		    if ((app.btl_chr_stat[ace_no] & (stat_up_flg_list[o] | stat_down_flg_list[o])) != 0) {
			i = 1;
			up = 282;
			// If the down flag is set it wins over the up flag, and the arrow changes from pattern
			// 282 to 283; the rows are 21 pixels apart.
			if ((app.btl_chr_stat[ace_no] & stat_down_flg_list[o]) != 0) {
			    up = 283;
			    i = -1;
			}
			draw_ptn_sub(app, stat_icon_list[o], x - 28, y + non * 21 + ofs,
				100, 100, 0);
			draw_ptn_sub(app, 0 + tkn[o], x - 28 + 21, y + non * 21 + ofs,
				44, 44, 0);
			draw_ptn_sub(app, up, x - 28 + 36, y + non * 21 + ofs,
				100, 100, 0);
			non += 1;
		    }
		}
	    }


	    if (app.sysTim % 60 < 30 || fusegu_flg != 0
		|| (cnt == 0 && ccnt != 0)) {

		// up starts at the number of icons and drops by 4 after each full row of four, so a short
		// last row is centred: with 6 icons the first row starts at x - 52 and the second at x -
		// 26.
		tcnt = stat_darw_list.Length;
		up = cnt;

		// 毒、魅惑、瞬殺、暴虐　４つ超えるの出来たので対応
		// 今の所は並らべる以上にステータスが増えないが
		// そのうち増える可能性あり

		i = 0;
		ofs = 0;
		for (o = 0; o < tcnt; o++) {
		    if ((app.btl_chr_stat[ace_no] & stat_darw_list[o]) != 0) {

			if (up < 4) {
			    draw_ptn_sub(app, stat_darw_icon_tbl[o], x - up * (13) + i % 4 * 26, y + i / 4 * 25,
					40, 40, 0);
			} else {
			    draw_ptn_sub(app, stat_darw_icon_tbl[o], x - 52 + i % 4 * 26, y + i / 4 * 25,
					40, 40, 0);
			}
			i += 1;
			if (i % 4 == 0) {
			    up -= 4;
			}
		    }
		}

		// These extra icons (278, 279, 280) continue the same 4-wide grid after the regular status
		// icons.
		if ((app.btl_chr_flg[ace_no] &
		    (0x4000 | 0x200000 | 0x400000 | 0x40000000)) != 0 ||
		    (app.btl_chr_flg2[ace_no] & 65536) != 0) {
		    if (up < 4) {
			draw_ptn_sub(app, 278, x - up * (13) + i % 4 * 26, y + i / 4 * 25,
				40, 40, 0);
		    } else {
			draw_ptn_sub(app, 278, x - 52 + i % 4 * 26, y + i / 4 * 25,
				40, 40, 0);
		    }
		    i += 1;
		    if (i % 4 == 0) {
			up -= 4;
		    }
		} else if ((app.btl_chr_flg2[ace_no] & 16384) != 0) {
		    if (up < 4) {
			draw_ptn_sub(app, 279, x - up * (13) + i % 4 * 26, y + i / 4 * 25,
				40, 40, 0);
		    } else {
			draw_ptn_sub(app, 279, x - 52 + i % 4 * 26, y + i / 4 * 25,
				40, 40, 0);
		    }
		    i += 1;
		    if (i % 4 == 0) {
			up -= 4;
		    }
		}

		if ((app.btl_chr_flg[ace_no] & (0x2000000)) != 0 ||
		    (app.btl_chr_flg3[ace_no] & 20) != 0) {
		    if (up < 4) {
			draw_ptn_sub(app, 280, x - up * (13) + i % 4 * 26, y + i / 4 * 25,
				40, 40, 0);
		    } else {
			draw_ptn_sub(app, 280, x - 52 + i % 4 * 26, y + i / 4 * 25,
				40, 40, 0);
		    }
		    i += 1;
		    if (i % 4 == 0) {
			up -= 4;
		    }
		}


		if ((app.btl_chr_flg[ace_no] & 0x04000000) != 0) {		// リビングデッド
		    // The living-dead icon goes on the row below the grid, and the number of remaining
		    // turns is shown as the max count minus counter 16.
		    ofs = i / 4 * 25;
		    if (i != 0) {
			ofs += 25;
		    }
		    draw_ptn_sub(app, 144, x - 22, y + ofs, 40, 40, 0);
		    draw_kazu_img_sub(app, (app.btl_stat_chk_max_cnt[ace_no][16] - app.btl_chr_stat_counter[ace_no][16]), 1, x + 5, y + ofs, 53, 53, 0, 1, 16);
		}
	    }
	}
    }

    // 前列チェック
    int zen_tag_chk(GameLib app, int idx)
    {
	// Returns 1 if idx can be chosen as a target for the current skill or item. The first test
	// reads as: (alive, not inside an open box, and column 8 is not 22), or (dead and column 8 is
	// 22), or column 8 is 92, or an item whose data column 2 is 39. The actor is
	// btl_act_que_tbl[0].
	int ret = 0;

	// 生きてて、ハコの中に入っていなかったらタグリストに入る
	if ((app.btl_chr_hp[idx] > 0
	     && !(app.kibako_open_flg && app.kibako_idx == idx))
	    && skill_data_tbl[app.skillIdxSta][8] != 22 ||
	    (app.btl_chr_hp[idx] <= 0 &&
	     skill_data_tbl[app.skillIdxSta][8] == 22) ||
	     skill_data_tbl[app.skillIdxSta][8] == 92 ||
	     (app.btl_com_dat == 3 && item_dat_tbl[(int)app.have_item_list[app.itemIdx]][2] == 39)
	) {
	    // 行動時じぶんカ？
	    if (skill_data_tbl[app.skillIdxSta][11] != -6 ||
		idx != app.btl_act_que_tbl[0]) {

			// 身がわりじゃなく
		if ((app.btl_chr_flg[idx] & 0x1000000) == 0) {
		    // Column 11 value -7 rules out both the actor and the actor's brave partner, because
		    // && binds tighter than || here.
		    if (skill_data_tbl[app.skillIdxSta][11] != -7 ||
			idx != app.btl_act_que_tbl[0] && app.brave_target_idx[app.btl_act_que_tbl[0]] != idx) {
			// かんどうのりりくらでスキル以外じゃなく
			if ((app.btl_chr_flg[idx] & 0x00080000) == 0 ||
			    (skill_data_tbl[app.skillIdxSta][2] != 11 && skill_data_tbl[app.skillIdxSta][2] != 10 &&
			     skill_data_tbl[app.skillIdxSta][3] != 14 && skill_data_tbl[app.skillIdxSta][3] != 15)) {

			    // Only skills below index 74 with the listed target types rule out the actor,
			    // unless column 2 is 11; all other skills accept the actor.
			    if (app.skillIdxSta < 74) {
				// 図書室じゃない
				if (skill_data_tbl[app.skillIdxSta][3] == 13
				    || skill_data_tbl[app.skillIdxSta][3] == 11
				    || skill_data_tbl[app.skillIdxSta][3] == 8
				    || skill_data_tbl[app.skillIdxSta][3] == 6
				    || (skill_data_tbl[app.skillIdxSta][2] == 2
					&& skill_data_tbl[app.skillIdxSta][3] == 12)
				    || (skill_data_tbl[app.skillIdxSta][2] == 1
					&& skill_data_tbl[app.skillIdxSta][3] == 12)) {

				    // 集中攻撃から覚醒昇天斬り除く
				    // 図書室かつ自分じゃなかったら
				    if (skill_data_tbl[app.skillIdxSta][2] == 11
					|| idx != app.btl_act_que_tbl[0]) {
					ret = 1;
				    }
				} else {
				    ret = 1;
				}
			    } else {
				ret = 1;
			    }
			}
		    }
		}
	    }
	}

	return ret;
    }

    // cnt_num のカウンターに乱数を参照して 0になるときがある、０になるとflg を消す
    // 深夜2時に目覚める素敵　のように毎ターン抜ける場合と
    // 透明になる化け狐　のようにひきこもったら抜けないものに分けるのは難しい
    // フラグを個別で見れる変数を使う
    int stat_counter_reset(GameLib app, int idx, int cnt_flg, int stat_flg, int mode)
    {
	int c;
	int r;
	int ret = 0;

	r = -1;

	// A max count of 99 freezes the counter, so the clear chance never rises.
	if (app.btl_stat_chk_max_cnt[idx][cnt_flg] != 99) {
	    app.btl_chr_stat_counter[idx][cnt_flg]++;
	}

	if (app.btl_chr_stat_counter[idx][cnt_flg] >= app.btl_stat_chk_start_cnt[idx][cnt_flg]) {

	    // The chance to stay rises evenly from start to max: with start 2 and max 5, c is 25, so
	    // counter 2 clears at 25%, counter 3 at 50%, and counter 5 at 100%.
	    c = 100 / (app.btl_stat_chk_max_cnt[idx][cnt_flg] - app.btl_stat_chk_start_cnt[idx][cnt_flg] + 1);

	    r = 100 - ((app.btl_chr_stat_counter[idx][cnt_flg] + 1 - app.btl_stat_chk_start_cnt[idx][cnt_flg]) * c);
	    // A stay chance of 95 or more becomes 100, and since srnd % 100 + 1 never exceeds 100,
	    // that turn cannot clear; start 1 with max 20 gives 95 on the first eligible turn.
	    if (r >= 95) {
		r = 100;
	    }
	}

	if (r != -1 && srnd(app) % 100 + 1 > r) {
	    // mode picks where the flag lives: 0 uses btl_statu_reset, and 1 to 3 clear stat_flg
	    // directly in flag words 1 to 3.
	    if (mode == 0) {
		btl_statu_reset(app, idx, stat_flg);
	    } else if (mode == 1) {
		app.btl_chr_flg[idx] &= ~stat_flg;
	    } else if (mode == 2) {
		app.btl_chr_flg2[idx] &= ~stat_flg;
	    } else if (mode == 3) {
		app.btl_chr_flg3[idx] &= ~stat_flg;
	    }

	    // The counter is reset after a clear, so a later reapplication of the status starts
	    // counting from zero.
	    stat_counter_set(app, idx, cnt_flg, 0, 0);
	    ret = 1;
	}

	return ret;
    }

    /// <summary>
    /// Returns 1 only when bit 64 of the combatant's third flag word is set.
    /// </summary>
    int fusegu_chk(GameLib app, int idx)
    {
	int ret = 1;
	if ((app.btl_chr_flg3[idx] & 64) == 0) {
	    ret = 0;
	}

	return ret;
    }

    /// <summary>
    /// Returns 1 when a living combatant has a pending entry in req_dam_tbl that targets it, has
    /// column 3 not -1 and column 4 at 0, and has a negative req_dam_tbl_num. Dead combatants
    /// return 0 without scanning.
    /// </summary>
    int dam_draw_now_chk(GameLib app, int idx, int mode)
    {
	int i;
	int result = 0;

	if (app.btl_chr_hp[idx] <= 0) {
	    return 0;
	}

	for (i = 0; i < app.dam_req_idx_max; ++i) {
	    if (app.req_dam_tbl[i][0] == idx &&
		app.req_dam_tbl[i][3] != (-1) &&
		app.req_dam_tbl[i][4] == 0 &&
		app.req_dam_tbl_num[i] < 0) {

		result = 1;
		break;
	    }
	}

	return result;
    }
}
