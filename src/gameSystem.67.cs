/*
 * Kills the battle slot idx and applies everything that follows from that death. Slots below
 * app.btl_ply_max are party members, and the rest are enemies whose tables use idx - btl_ply_max.
 * Party deaths clamp HP and SP caps, play the death voice and animation, and release any links to
 * the slot. Enemy deaths play effects and add experience, gold, skill points and item drops to the
 * battle's running totals. They also advance sub-quest counters and can cascade into killing every
 * other enemy. Flags captured at entry are put back after btl_chr_clear, and mode 2 skips the
 * effects, rewards and boss-model handling.
 */
using System;

public partial class gameSystem
{
    /// <summary>
    /// With mode 0, an enemy flagged as a chest that has not been opened opens instead of dying:
    /// its HP becomes 1 and the method returns before any death bookkeeping or the over_kill_num
    /// reset.
    /// </summary>
    void btl_death_set(GameLib app, int idx, int mode)
    {
		long get_exp;
		long get_gold;
		long bonus;
		int work;
		int work2;
		int exp_mnr = 1;
		int gold_mnr = 1;
		// Tracks whether this kill already produced a drop, so each later drop roll is tried only
		// when the earlier ones gave nothing.
		bool item_get = false;
		// The *_keep flags hold bits read before btl_chr_clear runs, so the end of the method can
		// OR them back in and they outlast the slot reset.
		bool chr_flg_keep = false;
		bool chr_flg3_keep_c = false;
		bool chr_flg3_keep_a = false;
		bool chr_flg3_keep_b = false;
		bool fuyuu_keep = false;
		bool scale_reset = false;

		// For enemies, flg2 bit 0x4 is kept and re-applied at the end together with status bit
		// 0x4000. Party members instead get their position reset here.
		if ((app.btl_chr_flg2[idx] & 0x00000004) != 0)
		{
			if (idx >= app.btl_ply_max)
			{
				fuyuu_keep = true;
			}
			else
			{
				btl_fuyuu_pos_reset(app, idx);
			}
		}
		// Read only in the party branch, where the slot's scale is restored from btl_chr_scale_kp.
		if ((app.btl_chr_flg2[idx] & 0x02000000) != 0)
		{
			scale_reset = true;
		}

		// When the dying slot is the one at the head of the action queue, other_flg is marked and
		// the player combo flag is dropped.
		if (idx == app.btl_act_que_tbl[0])
		{
			app.other_flg |= KEY_DIR_2;
			app.bcombo_ply_flg = false;
		}

		if ((app.btl_chr_flg[idx] & 0x02000000) != 0)
		{
			chr_flg_keep = true;
		}
		if ((app.btl_chr_flg3[idx] & 0x00000080) != 0)
		{
			chr_flg3_keep_a = true;
		}
		if ((app.btl_chr_flg3[idx] & KEY_DIR_2) != 0)
		{
			chr_flg3_keep_b = true;
		}
		if ((app.btl_chr_flg3[idx] & 0x00000004) != 0)
		{
			chr_flg3_keep_c = true;
		}
		if ((app.btl_chr_flg2[idx] & 0x04000000) != 0)
		{
			// When leader_kouka equals KEY_DIR_4, each enemy with positive displayed HP gets four
			// parameter changes, and a log line is written for each of those enemies. leader_kouka
			// is then set to -1 whatever its value, so this fires once.
			if (app.leader_kouka == KEY_DIR_4)
			{
				for (work = app.btl_ply_max; work < app.btl_chr_max; work++)
				{
					if (app.btl_chr_hp_write[work] > 0)
					{
						para_chg_dat_set(app, work, KEY_DIR_ANA_ALL, 0x0000000A, 0x00000000, 0x00000005, 0x00000008, 0x0000000B, KEY_DIR_ANA_ALL, 1);
						para_chg_dat_set(app, work, KEY_DIR_ANA_ALL, KEY_DIR_2, 0x00000001, 0x00000005, 0x00000008, KEY_DIR_SC_UP, KEY_DIR_ANA_ALL, 1);
						para_chg_dat_set(app, work, KEY_DIR_ANA_ALL, KEY_DIR_8, 0x00000002, 0x00000005, 0x00000008, KEY_DIR_SC_DN, KEY_DIR_ANA_ALL, 1);
						para_chg_dat_set(app, work, KEY_DIR_ANA_ALL, KEY_DIR_14, 0x00000003, 0x00000005, 0x00000008, 0x0000000E, KEY_DIR_ANA_ALL, 1);
						if (japan)
						{
							btl_msg_log_set(app, "ダメな隊長が倒れたことで敵はやる気が出た！", string.Empty, KEY_DIR_26);
						}
						else
						{
							btl_msg_log_set(app, "Enemy enlivened after tinpot leader defeated!", string.Empty, KEY_DIR_26);
						}
					}
				}
			}

			app.leader_kouka = -1;
		}

		// Chest enemies: numbers outside 340–345 take the opening path below, while 340–345 run
		// hako_break_chk and then go on dying normally.
		if (mode == 0 && idx >= app.btl_ply_max && (app.monster_dat_tbl[idx - app.btl_ply_max][KEY_DIR_7] & SYS_KEY_BUTTON_ON) != 0)
		{
			if (app.btl_emy_no[idx - app.btl_ply_max] < 340 || app.btl_emy_no[idx - app.btl_ply_max] >= 346)
			{
				// kibako_open_chr_flg lets each chest open only once. The lid animation targets
				// object 8 + enemy offset, so enemy offset 2 animates object 10.
				if (!app.kibako_open_chr_flg[idx - app.btl_ply_max])
				{
					get_takara_set(app, idx, 0);
					app.btl_chr_hp[idx] = 1;
					app.kibako_open_flg = true;
					app.kibako_open_chr_flg[idx - app.btl_ply_max] = true;
					app.kibako_set_flg = false;
					app.kibako_idx = (sbyte)idx;
					app.takara_num--;
					btl_obj_animation_req(8 + (idx - app.btl_ply_max), emy_anime_name_tbl[1], 0.0f, 0);       // フタが開く
					return;
				}
			}
			else
			{
				hako_break_chk(app, idx);
			}
		}

		// Resets the slot's colour: the blue tint (102,102,255) is used when flg2 0x01000000 is
		// set, otherwise white.
		if ((app.btl_chr_flg2[idx] & SYS_KEY_BUTTON_ON) != 0 || (app.btl_chr_flg[idx] & 0x00800000) != 0)
		{
			if ((app.btl_chr_flg2[idx] & 0x01000000) != 0)
			{
				btl_chr_color_req_set(app, idx, 102, 102, 255, KEY_DIR_16, 0);
			}
			else
			{
				btl_chr_color_req_set(app, idx, 255, 255, 255, KEY_DIR_16, 0);
			}
		}

		if (idx < app.btl_ply_max)
		{
			// A dying party member with flg2 KEY_DIR_18 clears bit 0x10 on its brave target.
			// Otherwise, with KEY_DIR_2 set, the first party member whose brave target is idx has
			// that link cancelled and its effect object destroyed.
			if ((app.btl_chr_flg2[idx] & KEY_DIR_18) != 0)
			{
				app.btl_chr_flg2[app.brave_target_idx[idx]] &= ~0x00000010;
			}
			else if ((app.btl_chr_flg2[idx] & KEY_DIR_2) != 0)
			{
				for (work = 0; work < app.btl_ply_max; work++)
				{
					if ((app.btl_chr_flg2[work] & KEY_DIR_18) != 0 && app.brave_target_idx[work] == idx)
					{
						app.btl_chr_flg2[work] &= ~0x00000200;
						app.btl_chr_flg[work] &= ~0x00000004;
						if (app.btl_efe_obj_id[work] != null)
						{
							UnityEngine.Object.Destroy(app.btl_efe_obj_id[work]);
							app.btl_efe_obj_id[work] = null;
							GSYS.res_unload_req_flg = 1;
						}
						app.btl_chr_flg2[work] &= ~0x00000020;
						app.brave_target_idx[work] = -1;
						break;
					}
				}
			}
		}

		// Both real and displayed HP reach 0 before btl_chr_clear and the queue removal.
		// btl_chr_death counts party and enemy deaths alike.
		app.btl_chr_hp[idx] = 0;
		app.btl_chr_hp_write[idx] = 0;
		btl_chr_clear(app, idx);
		btl_que_chr_del(app, idx);
		app.btl_chr_death++;
		if (idx < app.btl_ply_max)
		{
			app.btl_ply_death++;
			// scr_hensu[269 + idx] maps the battle slot to a character number, which is then used
			// as an offset into scr_hensu tables. For example, slot 1 holding character 5 clears
			// scr_hensu[805].
			app.scr_hensu[800 + app.scr_hensu[269 + idx]] = 0;
			app.btl_chr_bp_write[idx] = 0;
			app.brave_target_idx[idx] = -1;
			// Releases every enemy tag lock that points at this party member.
			for (work = app.btl_ply_max; work < app.btl_chr_max; work++)
			{
				if (app.tag_lock_idx[work - app.btl_ply_max] == idx)
				{
					app.tag_lock_idx[work - app.btl_ply_max] = -1;
				}
			}

			btl_animation_req(app.scr_hensu[269 + idx], 0x00000008, 0.0f, 0);

			work = app.scr_hensu[269 + idx];

			// The death voice plays unless auto battle is on, but it always plays once the whole
			// party is down. Its number is KEY_DIR_27 plus the base in row 7, column character*2,
			// plus an srnd value modulo the count in column character*2+1.
			if (!app.btl_auto_flg || app.btl_ply_death == app.btl_ply_max)
			{
				voice_req(KEY_DIR_27 + btl_voi_start_tbl[0x00000007, work * 2] + srnd(app) % btl_voi_start_tbl[0x00000007, work * 2 + 1]);
			}
			// The wait is set even when the voice was skipped.
			app.death_voi_wait = KEY_DIR_31;

			// Here btl_efe_obj_id is indexed by character number, whereas the brave-link cleanup
			// above indexes it by slot.
			if (app.btl_efe_obj_id[app.scr_hensu[269 + idx]] != null)
			{
				UnityEngine.Object.Destroy(app.btl_efe_obj_id[app.scr_hensu[269 + idx]]);
				app.btl_efe_obj_id[app.scr_hensu[269 + idx]] = null;
				GSYS.res_unload_req_flg = 1;
			}
			if (app.btl_efe_obj_id_ijou[idx] != null)
			{
				UnityEngine.Object.Destroy(app.btl_efe_obj_id_ijou[idx]);
				app.btl_efe_obj_id_ijou[idx] = null;
				GSYS.res_unload_req_flg = 1;
			}
			// Caps come back down to the character's base values. HP max is clamped to
			// chr_para_get(...,8). SP max is clamped to the sum of scr_hensu at 418, 554 and 730
			// plus the character number. With a sum of 40+10+5=55 and an SP max of 70, the max
			// becomes 55 and an sp_write of 60 becomes 55.
			if (app.btl_chr_hp_max[idx] > chr_para_get(app, app.scr_hensu[269 + idx], 8))
			{
				app.btl_chr_hp_max[idx] = chr_para_get(app, app.scr_hensu[269 + idx], 8);
			}
			if (app.btl_chr_sp_max[idx] > app.scr_hensu[418 + app.scr_hensu[269 + idx]] + app.scr_hensu[554 + app.scr_hensu[269 + idx]] + app.scr_hensu[730 + app.scr_hensu[269 + idx]])
			{
				app.btl_chr_sp_max[idx] = app.scr_hensu[418 + app.scr_hensu[269 + idx]] + app.scr_hensu[554 + app.scr_hensu[269 + idx]] + app.scr_hensu[730 + app.scr_hensu[269 + idx]];
			}
			if (app.btl_chr_sp_write[idx] > app.btl_chr_sp_max[idx])
			{
				app.btl_chr_sp_write[idx] = app.btl_chr_sp_max[idx];
			}
			app.btl_chr_sp[idx] = app.btl_chr_sp_write[idx];
			app.non_dam_flg = false;

			if (scale_reset)
			{
				// Restores the scale kept in btl_chr_scale_kp, converted to a percentage.
				btl_chr_scale_req_set(app, idx, (int)(app.btl_chr_scale_kp[idx, 0] * 100.0f), KEY_DIR_16, 0x0000000A);
			}
		}
		else
		{
			// Death effects need non_jaaku_mon_chk to return 0, mode other than 2, and an enemy
			// number below 334, in 340–345, or 352 and above. Numbers 334–339 and 346–351 get no
			// effect.
			if (non_jaaku_mon_chk(app, idx) == 0 && mode != 0x00000002)
			{
				if (app.btl_emy_no[idx - app.btl_ply_max] < 334 || (app.btl_emy_no[idx - app.btl_ply_max] >= 340 && app.btl_emy_no[idx - app.btl_ply_max] < 346) || app.btl_emy_no[idx - app.btl_ply_max] >= 352)
				{
					efe_pos_set(app, idx, 0);
					// Image numbers KEY_DIR_9 and KEY_DIR_10 layer six effects at offset
					// positions. Only the last handle is kept in battle_efe_idx.
					if (app.btl_chr_img_no[idx] == KEY_DIR_9 || app.btl_chr_img_no[idx] == KEY_DIR_10)
					{
						effect_request(2, app.efe_pos[0], app.efe_pos[1], app.efe_pos[2], idx + 1, 0, btl_efe_size_get(app, idx), new UnityEngine.Vector3(0, 0, 0), new UnityEngine.Vector3(0, 0, 0));
						effect_request(2, app.efe_pos[0], app.efe_pos[1], app.efe_pos[2], idx + 1, 10, btl_efe_size_get(app, idx), new UnityEngine.Vector3(0, 0, 0), new UnityEngine.Vector3(0, 0, 0));
						effect_request(2, app.efe_pos[0] + KEY_DIR_6, app.efe_pos[1], app.efe_pos[2], idx + 1, 10, btl_efe_size_get(app, idx), new UnityEngine.Vector3(0, 0, 0), new UnityEngine.Vector3(0, 0, 0));
						effect_request(2, app.efe_pos[0] + 10, app.efe_pos[1] - KEY_DIR_6, app.efe_pos[2], idx + 1, KEY_DIR_6, btl_efe_size_get(app, idx), new UnityEngine.Vector3(0, 0, 0), new UnityEngine.Vector3(0, 0, 0));
						effect_request(2, app.efe_pos[0], app.efe_pos[1], app.efe_pos[2], idx + 1, KEY_DIR_6, btl_efe_size_get(app, idx), new UnityEngine.Vector3(0, 0, 0), new UnityEngine.Vector3(0, 0, 0));
						app.battle_efe_idx = (short)effect_request(2, app.efe_pos[0] - 10, app.efe_pos[1] + KEY_DIR_6, app.efe_pos[2], idx + 1, KEY_DIR_16, btl_efe_size_get(app, idx), new UnityEngine.Vector3(0, 0, 0), new UnityEngine.Vector3(0, 0, 0));
					}
					else
					{
						app.battle_efe_idx = (short)effect_request(2, app.efe_pos[0], app.efe_pos[1], app.efe_pos[2], idx + 1, 0, btl_efe_size_get(app, idx), new UnityEngine.Vector3(0, 0, 0), new UnityEngine.Vector3(0, 0, 0));
					}
				}
			}

			// boss_voi_tbl_idx_get gives -1 for enemies without a boss voice. The voice plays only
			// when the count column is nonzero, which also keeps the modulo from dividing by zero.
			app.btl_voi_boss_idx = (sbyte)boss_voi_tbl_idx_get(app.btl_emy_no[idx - app.btl_ply_max]);
			if (app.btl_voi_boss_idx != -1)
			{
				if (app.btl_voi_boss_idx != -1 && btl_voi_start_tbl[7, app.btl_voi_boss_idx * 2 + 1] != 0)
				{
					voice_req(KEY_DIR_27 + btl_voi_start_tbl[0x00000007, app.btl_voi_boss_idx * 2] + srnd(app) % btl_voi_start_tbl[7, app.btl_voi_boss_idx * 2 + 1]);
				}
				app.death_voi_wait = KEY_DIR_31;
			}

			// btl_mst_max drops for every enemy death, including mode 2.
			app.btl_mst_max--;
			area_data_del(app, idx);

			// No rewards are given while hoshoku_flg is set or in mode 2.
			if (!app.hoshoku_flg && mode != 0x00000002)
			{
				work = work2 = 0;
				get_exp = get_gold = 0;

				// Base EXP comes from column 14 and gold from column KEY_DIR_1, and monster flag
				// 0x800 multiplies both by 10. Multipliers then apply in order with integer
				// division. For example, 120 becomes 1200, then 3600 with the ×3 case, 5400 with
				// event effect 2, and 8100 with flg2 0x04000000.
				if ((app.monster_dat_tbl[idx - app.btl_ply_max][KEY_DIR_7] & 0x00000800) != 0)
				{
					get_exp = ((app.monster_dat_tbl[idx - app.btl_ply_max][14] * 100) / 100) * 10;
					get_gold = ((app.monster_dat_tbl[idx - app.btl_ply_max][KEY_DIR_1] * 100) / 100) * 10;
				}
				else
				{
					get_exp = (app.monster_dat_tbl[idx - app.btl_ply_max][14] * 100) / 100;
					get_gold = (app.monster_dat_tbl[idx - app.btl_ply_max][KEY_DIR_1] * 100) / 100;
				}
				
				// Triples the reward when btl_esc_flg and flg2 0x00400000 are both set.
				if (app.btl_esc_flg && (app.btl_chr_flg2[idx] & 0x00400000) != 0)
				{
					get_exp = get_exp * 300 / 100;
					get_gold = get_gold * 300 / 100;
				}
				if (app.scr_flg[140] == 2)
				{   // イベント効果２：資金EXP×1.5
					get_exp = get_exp * 150 / 100;
					get_gold = get_gold * 150 / 100;
				}
				else if (app.scr_flg[140] == 3)
				{   // イベント効果３：資金EXP×2
					get_exp += get_exp;
					get_gold += get_gold;
				}
				if ((app.btl_chr_flg2[idx] & 0x04000000) != 0)
				{   // ダメな隊長操作キャラがいる：資金EXP×1.5
					get_exp = get_exp * 150 / 100;
					get_gold = get_gold * 150 / 100;
				}
				if ((app.btl_chr_flg2[idx] & 0x08000000) != 0)
				{   // ○ボタン
					get_exp = get_exp * 4000 / 100;
					get_gold = get_gold * 4000 / 100;
				}

				// Overkill adds 5% per kill beyond the first to the bonus totals, with a minimum
				// of 1. For example, 8100 EXP with over_kill_num 3 gives 8100*10/100 = 810.
				if (app.over_kill_num[idx] > 1)
				{
					bonus = (get_exp * (5 * (app.over_kill_num[idx] - 1))) / 100;
					if (bonus <= 0)
					{
						bonus = 1;
					}
					app.btl_get_exp_bonus += (int)bonus;
					bonus = (get_gold * (5 * (app.over_kill_num[idx] - 1))) / 100;
					if (bonus <= 0)
					{
						bonus = 1;
					}
					app.btl_get_gold_bonus += (int)bonus;
				}
					
				app.btl_get_exp += (int)get_exp;
				app.btl_get_gold += (int)get_gold;
				
				app.btl_get_exp_bonus += (int)(get_exp * (exp_mnr - 1));
				app.btl_get_gold_bonus += (int)(get_gold * (gold_mnr - 1));
				
				// Each running total is capped at 9,999,999 after the additions.
				if (app.btl_get_exp > 9999999)
				{
					app.btl_get_exp = 9999999;
				}
				if (app.btl_get_gold > 9999999)
				{
					app.btl_get_gold = 9999999;
				}
				if (app.btl_get_exp_bonus > 9999999)
				{
					app.btl_get_exp_bonus = 9999999;
				}
				if (app.btl_get_gold_bonus > 9999999)
				{
					app.btl_get_gold_bonus = 9999999;
				}

				// Skill point base. Monster flag 0x2 starts at 10, while flag 0x4 or an enemy
				// number below KEY_DIR_16 starts at KEY_DIR_16. Agility at or above 250, 190, 130
				// and 70 then adds one tier amount.
				if ((app.monster_dat_tbl[idx - app.btl_ply_max][KEY_DIR_7] & 0x00000002) != 0)
				{   // セオリー／キラーモンスター＝OFF
					work = 10;
					if (app.btl_chr_agl[idx] >= 250)
					{
						work += KEY_DIR_26;
					}
					else if (app.btl_chr_agl[idx] >= 190)
					{
						work += KEY_DIR_16;
					}
					else if (app.btl_chr_agl[idx] >= 130)
					{
						work += KEY_DIR_6;
					}
					else if (app.btl_chr_agl[idx] >= 70)
					{
						work += 10;
					}
				}
				else if ((app.monster_dat_tbl[idx - app.btl_ply_max][KEY_DIR_7] & 0x00000004) != 0 || app.btl_emy_no[idx - app.btl_ply_max] < KEY_DIR_16)
				{   // セオリー／キラーモンスター＝ON
					work = KEY_DIR_16;
					if (app.btl_chr_agl[idx] >= 250)
					{
						work += KEY_DIR_26;
					}
					else if (app.btl_chr_agl[idx] >= 190)
					{
						work += KEY_DIR_16;
					}
					else if (app.btl_chr_agl[idx] >= 130)
					{
						work += KEY_DIR_6;
					}
					else if (app.btl_chr_agl[idx] >= 70)
					{
						work += 10;
					}
				}
				else
				{   // ザコ獲得SP
					if (!app.btl_esc_flg)
					{   // 隊長脱走OFF時
						work = KEY_DIR_1;
					}
					else
					{   // 隊長脱走ON時
						work = 1;
						if (app.btl_chr_agl[idx] >= 250)
						{
							work = 5;
						}
						else if (app.btl_chr_agl[idx] >= 190)
						{
							work = 4;
						}
						else if (app.btl_chr_agl[idx] >= 130)
						{
							work = 3;
						}
						else if (app.btl_chr_agl[idx] >= 70)
						{
							work = 2;
						}
						if (app.btl_chr_size[idx] == 4 || app.btl_chr_size[idx] == 6)
						{   // 大きい敵
							work *= 3;
						}
						else if (app.btl_chr_size[idx] == 2)
						{   // 小さい敵
							work *= 5;
						}
					}
				}

				// Multipliers stack in the order written, and the lure flag adds 1 after them. The
				// sum is then scaled by 1.5 when added, so a work of 20 adds 30.
				if (app.btl_esc_flg && (app.btl_chr_flg2[idx] & 0x00400000) != 0)
				{   // 隊長脱走ON＆○アビ：SP×８
					work *= 8;
				}

				if ((app.btl_chr_flg2[idx] & 0x04000000) != 0)
				{   // ダメな隊長操作キャラがいる：SP×３
					work *= 3;
				}
				if ((app.btl_chr_flg2[idx] & 0x08000000) != 0)
				{   // ○ボタン
					work *= KEY_DIR_26;
				}
				if (app.scr_flg[140] == 2)
				{   // イベント効果２：SP×1.5
					work = work * 150 / 100;
				}
				else if (app.scr_flg[140] == 3)
				{   // イベント効果３：SP×2
					work += work;
				}
				if ((app.btl_chr_flg2[idx] & SYS_KEY_BUTTON_MOVE_END) != 0)
				{   // おびき出されて倒される
					work++;
				}
				// over_kill_num 1 adds 0 bonus points.
				if (app.over_kill_num[idx] > 0)
				{
					app.btl_get_skill_point_bonus += (app.over_kill_num[idx] - 1);
				}
				app.btl_get_skill_point += work * 150 / 100;

				// Both skill point totals are capped at 999.
				if (app.btl_get_skill_point >= 999)
				{
					app.btl_get_skill_point = 999;
				}
				if (app.btl_get_skill_point_bonus >= 999)
				{
					app.btl_get_skill_point_bonus = 999;
				}

				// Drops are tried only while get_item_cnt is below KEY_DIR_SC_UP. Columns
				// KEY_DIR_2, KEY_DIR_3 and KEY_DIR_4 store rarity 0, 1 and 2, and -1 means the
				// monster has no such item. Each drop fills the three parallel arrays at
				// get_item_cnt, then increments it.
				if (app.get_item_cnt < KEY_DIR_SC_UP)
				{
					// Without btl_esc_flg, the drop needs no roll and shows no effect, and the
					// KEY_DIR_3 item is preferred over KEY_DIR_2.
					if (!app.btl_esc_flg)
					{   // 隊長脱走OFF時
						if (app.monster_dat_tbl[idx - app.btl_ply_max][KEY_DIR_3] != -1)
						{
							app.getItemEmyLv[app.get_item_cnt] = app.btl_emy_lv[idx - app.btl_ply_max];
							app.getItemRareLv[app.get_item_cnt] = 1;
							app.getItem[app.get_item_cnt++] = (short)app.monster_dat_tbl[idx - app.btl_ply_max][KEY_DIR_3];
							item_get = true;
						}
						else if (app.monster_dat_tbl[idx - app.btl_ply_max][KEY_DIR_2] != -1)
						{
							app.getItemEmyLv[app.get_item_cnt] = app.btl_emy_lv[idx - app.btl_ply_max];
							app.getItemRareLv[app.get_item_cnt] = 0;
							app.getItem[app.get_item_cnt++] = (short)app.monster_dat_tbl[idx - app.btl_ply_max][KEY_DIR_2];
							item_get = true;
						}
					}
					else
					{   // 隊長脱走ON時
						// The drop chance in percent is KEY_DIR_6 plus one per overkill beyond the
						// first. Each nested srnd call draws a new roll.
						work = KEY_DIR_6;
						if (app.over_kill_num[idx] > 1)
						{
							work += (app.over_kill_num[idx] - 1);
						}
						
						if (srnd(app) % 100 < work)
						{   // ドロップ抽選に当たると
							if (srnd(app) % 100 < KEY_DIR_ANA_ALL)
							{   // レア武器の場合
								// A rare drop needs a further 10% roll and a KEY_DIR_3 item. If
								// either fails, this whole branch gives nothing, and the unique
								// and armour rolls are not tried.
								if (srnd(app) % 100 < 10 && app.monster_dat_tbl[idx - app.btl_ply_max][KEY_DIR_3] != -1)
								{
									app.getItemEmyLv[app.get_item_cnt] = app.btl_emy_lv[idx - app.btl_ply_max];
									app.getItemRareLv[app.get_item_cnt] = 1;
									app.getItem[app.get_item_cnt++] = (short)app.monster_dat_tbl[idx - app.btl_ply_max][KEY_DIR_3];
									item_get = true;
									efe_pos_set(app, idx, 0);
									effect_request(255, app.efe_pos[0], app.efe_pos[1], app.efe_pos[2], idx + 1, 0, btl_efe_size_get(app, idx), tag_pos_vec_get(app, idx), tag_pos_vec_get(app, idx));
								}
							}
							else if (srnd(app) % 100 < 5)
							{   // ユニークアイテムの場合
								if (app.monster_dat_tbl[idx - app.btl_ply_max][KEY_DIR_4] != -1)
								{
									app.getItemEmyLv[app.get_item_cnt] = app.btl_emy_lv[idx - app.btl_ply_max];
									app.getItemRareLv[app.get_item_cnt] = 2;
									app.getItem[app.get_item_cnt++] = (short)app.monster_dat_tbl[idx - app.btl_ply_max][KEY_DIR_4];

									item_get = true;
									efe_pos_set(app, idx, 0);
									effect_request(SYS_KEY_BUTTON_ON, app.efe_pos[0], app.efe_pos[1], app.efe_pos[2], idx + 1, 0, btl_efe_size_get(app, idx), tag_pos_vec_get(app, idx), tag_pos_vec_get(app, idx));
								}
							}
							else if (app.monster_dat_tbl[idx - app.btl_ply_max][KEY_DIR_2] != -1)
							{   // 防具の場合
								app.getItemEmyLv[app.get_item_cnt] = app.btl_emy_lv[idx - app.btl_ply_max];
								app.getItemRareLv[app.get_item_cnt] = 0;
								app.getItem[app.get_item_cnt++] = (short)app.monster_dat_tbl[idx - app.btl_ply_max][KEY_DIR_2];

								item_get = true;
								efe_pos_set(app, idx, 0);
								effect_request(254, app.efe_pos[0], app.efe_pos[1], app.efe_pos[2], idx + 1, 0, btl_efe_size_get(app, idx), tag_pos_vec_get(app, idx), tag_pos_vec_get(app, idx));
							}
						}
					}

					if (!item_get && app.get_item_cnt < KEY_DIR_SC_UP)
					{   // おたから盗賊の発見率を見てレアドロのチャンスがあるなら試してみる
						// Second chance: 9 percentage points per count from
						// all_chr_soubi_chk(263,1), so a count of 2 gives 18%. A hit is rare 66%
						// of the time and unique otherwise, with no fallback when that column is
						// -1.
						work = (short)(all_chr_soubi_chk(app, 263, 1) * 9);
						if (srnd(app) % 100 < work)
						{   // 武器がヒット
							if (srnd(app) % 100 < 66)
							{   // レア武器
								if (app.monster_dat_tbl[idx - app.btl_ply_max][KEY_DIR_3] != -1)
								{
									app.getItemEmyLv[app.get_item_cnt] = app.btl_emy_lv[idx - app.btl_ply_max];
									app.getItemRareLv[app.get_item_cnt] = 1;
									app.getItem[app.get_item_cnt++] = (short)app.monster_dat_tbl[idx - app.btl_ply_max][KEY_DIR_3];
									item_get = true;
									efe_pos_set(app, idx, 0);
									effect_request(255, app.efe_pos[0], app.efe_pos[1], app.efe_pos[2], idx + 1, 0, btl_efe_size_get(app, idx), tag_pos_vec_get(app, idx), tag_pos_vec_get(app, idx));
								}
							}
							else
							{   // ユニーク
								if (app.monster_dat_tbl[idx - app.btl_ply_max][KEY_DIR_4] != -1)
								{
									app.getItemEmyLv[app.get_item_cnt] = app.btl_emy_lv[idx - app.btl_ply_max];
									app.getItemRareLv[app.get_item_cnt] = 2;
									app.getItem[app.get_item_cnt++] = (short)app.monster_dat_tbl[idx - app.btl_ply_max][KEY_DIR_4];
									item_get = true;
									efe_pos_set(app, idx, 0);
									effect_request(SYS_KEY_BUTTON_ON, app.efe_pos[0], app.efe_pos[1], app.efe_pos[2], idx + 1, 0, btl_efe_size_get(app, idx), tag_pos_vec_get(app, idx), tag_pos_vec_get(app, idx));
								}
							}
						}
					}
				
					if (!item_get && app.get_item_cnt < KEY_DIR_SC_UP)
					{   // おたから紳士、f3o1の発見率を確定ドロップの判定初期値に加算
						// Third chance: equipment, item 78 on the acting character and a held item
						// 337 add to whatever rare_percentage_up already holds.
						app.rare_percentage_up += (short)(all_chr_soubi_chk(app, 253, 1) * KEY_DIR_6);

						if (chr_soubi_chk(app, app.btl_act_que_tbl[0], 78) != 0)
						{   // 指揮官の十字杖はレアドロの発見率が上昇
							app.rare_percentage_up += KEY_DIR_16;
						}
						if (get_have_item_num(app, 337, 1) > 0)
						{   // おまじないの指輪はレアドロの発見率が上昇
							app.rare_percentage_up += KEY_DIR_ANA_ALL;
						}

						if (srnd(app) % 100 < app.rare_percentage_up)
						{
							// A single roll picks the tier: under 70 takes KEY_DIR_2, under 95
							// KEY_DIR_3, else KEY_DIR_4. A missing column falls through to the
							// next test, so a roll of 50 with no KEY_DIR_2 item yields the
							// KEY_DIR_3 item.
							work = srnd(app) % 100;

							if (app.monster_dat_tbl[idx - app.btl_ply_max][KEY_DIR_2] != -1 && work < 70)
							{
								app.getItemEmyLv[app.get_item_cnt] = app.btl_emy_lv[idx - app.btl_ply_max];
								app.getItemRareLv[app.get_item_cnt] = 0;
								app.getItem[app.get_item_cnt++] = (short)app.monster_dat_tbl[idx - app.btl_ply_max][KEY_DIR_2];
								item_get = true;
								efe_pos_set(app, idx, 0);
								effect_request(254, app.efe_pos[0], app.efe_pos[1], app.efe_pos[2], idx + 1, 0, btl_efe_size_get(app, idx), tag_pos_vec_get(app, idx), tag_pos_vec_get(app, idx));
							}
							else if (app.monster_dat_tbl[idx - app.btl_ply_max][KEY_DIR_3] != -1 && work < 95)
							{
								app.getItemEmyLv[app.get_item_cnt] = app.btl_emy_lv[idx - app.btl_ply_max];
								app.getItemRareLv[app.get_item_cnt] = 1;
								app.getItem[app.get_item_cnt++] = (short)app.monster_dat_tbl[idx - app.btl_ply_max][KEY_DIR_3];
								item_get = true;
								efe_pos_set(app, idx, 0);
								effect_request(255, app.efe_pos[0], app.efe_pos[1], app.efe_pos[2], idx + 1, 0, btl_efe_size_get(app, idx), tag_pos_vec_get(app, idx), tag_pos_vec_get(app, idx));
							}
							else if (app.monster_dat_tbl[idx - app.btl_ply_max][KEY_DIR_4] != -1)
							{
								app.getItemEmyLv[app.get_item_cnt] = app.btl_emy_lv[idx - app.btl_ply_max];
								app.getItemRareLv[app.get_item_cnt] = 2;
								app.getItem[app.get_item_cnt++] = (short)app.monster_dat_tbl[idx - app.btl_ply_max][KEY_DIR_4];
								item_get = true;
								efe_pos_set(app, idx, 0);
								effect_request(SYS_KEY_BUTTON_ON, app.efe_pos[0], app.efe_pos[1], app.efe_pos[2], idx + 1, 0, btl_efe_size_get(app, idx), tag_pos_vec_get(app, idx), tag_pos_vec_get(app, idx));
							}
						}
					}
					// Counted once per drop check made within the item cap, and rare_percentage_up
					// resets so the next kill starts from 0.
					Update_Counter(app, 1099, 1);
					app.rare_percentage_up = 0;
				}
			}
			// btldeathTime is longer for image numbers KEY_DIR_9 and KEY_DIR_10.
			app.btl_chr_flg[idx] |= KEY_DIR_18;
			app.btldeathTime = KEY_DIR_7;
			if (app.btl_chr_img_no[idx] == KEY_DIR_9 || app.btl_chr_img_no[idx] == KEY_DIR_10)
			{
				app.btldeathTime = KEY_DIR_28;
			}

			// Clears the first of the six tokkou_exec_idx entries that points at this slot.
			for (work = 0; work < 6; work++)
			{
				if (app.tokkou_exec_idx[work] == idx)
				{
					app.tokkou_exec_idx[work] = -1;
					break;
				}
			}

			// These image numbers kill every other living enemy through a recursive call with mode
			// 0. That gives each of them full rewards and the chest path, while this slot is
			// skipped because its HP is already 0.
			if (app.btl_chr_img_no[idx] == KEY_DIR_9 || app.btl_chr_img_no[idx] == KEY_DIR_10 || app.btl_chr_img_no[idx] == KEY_DIR_26)
			{
				for (work = app.btl_ply_max; work < app.btl_chr_max; work++)
				{
					if (app.btl_chr_hp[work] > 0)
					{
						btl_death_set(app, work, 0);
					}
				}
			}

			// Column 1 is the quest's active-flag index, column 4 the enemy number, column 3 the
			// counter flag and column 2 its cap. Only the first matching active row is counted.
			for (work = 0; work < sub_quest_mon_cnt.GetLength(0); work++)
			{
				if (app.scr_flg[sub_quest_mon_cnt[work, 1]] == 1)
				{
					if (app.btl_emy_no[idx - app.btl_ply_max] == sub_quest_mon_cnt[work, 4])
					{
						if (app.scr_flg[sub_quest_mon_cnt[work, 3]] < sub_quest_mon_cnt[work, 2])
						{
							app.scr_flg[sub_quest_mon_cnt[work, 3]]++;
						}
						break;
					}
				}
			}

			if (mode != 0x00000002)
			{
				// For scr_hensu[317] 181, 193 or 219, the boss part whose name is "boss0" + (first
				// enemy image - KEY_DIR_8) + the slot suffix is hidden. 181 uses e_anime_obj_name
				// and the others e_anime_obj_name2.
				if (app.scr_hensu[317] == 181 || app.scr_hensu[317] == 193 || app.scr_hensu[317] == 219)
				{
					if (GSYS.cobj_data_obj[8] != null)
					{
						for (work2 = 0, work = app.lboss_trans.Length; work2 < work; work2++)
						{
							if (app.scr_hensu[317] == 181)
							{
								if (string.Compare(app.lboss_trans[work2].gameObject.name, "boss0" + (app.btl_chr_img_no[app.btl_ply_max] - KEY_DIR_8) + e_anime_obj_name[idx - app.btl_ply_max]) == 0)
								{
									app.lboss_trans[work2].gameObject.active = false;
									break;
								}
							}
							else
							{
								if (string.Compare(app.lboss_trans[work2].gameObject.name, "boss0" + (app.btl_chr_img_no[app.btl_ply_max] - KEY_DIR_8) + e_anime_obj_name2[idx - app.btl_ply_max]) == 0)
								{
									app.lboss_trans[work2].gameObject.active = false;
									break;
								}
							}
						}
					}
					// The chosen boss slots get flg3 0x20000, and any slot carrying that bit
					// releases the character in hokaku_chr_idx.
					if (app.scr_hensu[317] == 181 && idx == app.btl_ply_max + 2)
					{
						app.btl_chr_flg3[idx] |= 0x00020000;
					}
					else if (app.scr_hensu[317] == 193)
					{
						if (idx == app.btl_ply_max + 2 || idx == app.btl_ply_max + 3)
						{
							app.btl_chr_flg3[idx] |= 0x00020000;
						}
					}

					if ((app.btl_chr_flg3[idx] & 0x00020000) != 0)
					{
						app.btl_chr_flg[app.hokaku_chr_idx[idx - app.btl_ply_max]] &= ~0x01000000;
						app.btl_chr_flg2[app.hokaku_chr_idx[idx - app.btl_ply_max]] &= ~0x00100000;
						// The released character moves back to its base position, shifted along x
						// by -0.5 times btl_chr_pos.
						btl_chr_trans_req_set(app, app.hokaku_chr_idx[idx - app.btl_ply_max], new UnityEngine.Vector3(app.btl_chr_pos_dat[app.hokaku_chr_idx[idx - app.btl_ply_max], 0] + app.btl_chr_pos[app.hokaku_chr_idx[idx - app.btl_ply_max]] * -0.5f,
												  			  app.btl_chr_pos_dat[app.hokaku_chr_idx[idx - app.btl_ply_max], 1],
												  			  app.btl_chr_pos_dat[app.hokaku_chr_idx[idx - app.btl_ply_max], 2]), field_of_view, KEY_DIR_16, 0);

						// The released character uses animation 7 when status bits 0x9F00 are set
						// or HP is below a fifth of max. Otherwise it uses the motion from
						// motion_chg_chk.
						if ((app.btl_chr_stat[app.hokaku_chr_idx[idx - app.btl_ply_max]] & 0x00009F00) != 0 || app.btl_chr_hp[app.hokaku_chr_idx[idx - app.btl_ply_max]] < app.btl_chr_hp_max[app.hokaku_chr_idx[idx - app.btl_ply_max]] / 5)
						{
							btl_animation_req(app.scr_hensu[269 + app.hokaku_chr_idx[idx - app.btl_ply_max]], 0x00000007, 0.0f, 0);
						}
						else
						{
							btl_animation_req(app.scr_hensu[269 + app.hokaku_chr_idx[idx - app.btl_ply_max]], motion_chg_chk(app, app.hokaku_chr_idx[idx - app.btl_ply_max], 0), 0.0f, 0);
						}
					}
				}
			}

			// Each destroyed effect object also requests a resource unload.
			if (app.btl_efe_obj_id_emy[idx - app.btl_ply_max] != null)
			{
				UnityEngine.Object.Destroy(app.btl_efe_obj_id_emy[idx - app.btl_ply_max]);
				app.btl_efe_obj_id_emy[idx - app.btl_ply_max] = null;
				GSYS.res_unload_req_flg = 1;
			}
			if (app.lboss_gokou_id != null)
			{
				UnityEngine.Object.Destroy(app.lboss_gokou_id);
				app.lboss_gokou_id = null;
				GSYS.res_unload_req_flg = 1;
			}			
		}
		if (idx < app.btl_ply_max)
		{
			// Writes the party member's HP, now 0, back to scr_hensu through sint_set2 at 394 and
			// 1115 plus the character number.
			sint_set2(app, app.scr_hensu, 394 + app.scr_hensu[269 + idx], 1115 + app.scr_hensu[269 + idx], app.btl_chr_hp[idx]);
		}
		if (chr_flg_keep)
		{
			app.btl_chr_flg[idx] |= 0x02000000;
		}
		if (chr_flg3_keep_a)
		{
			app.btl_chr_flg3[idx] |= 0x00000080;
		}
		if (chr_flg3_keep_b)
		{
			app.btl_chr_flg3[idx] |= KEY_DIR_2;
		}
		if (chr_flg3_keep_c)
		{
			app.btl_chr_flg3[idx] |= 0x00000004;
		}
		// Only enemies can reach this, restoring both the flg2 bit and status bit 0x4000.
		if (fuyuu_keep)
		{
			app.btl_chr_flg2[idx] |= 0x00000004;
			app.btl_chr_stat[idx] |= 0x00004000;
		}
		// Records overkills beyond the first, then resets over_kill_num so a later death of this
		// slot starts from 0.
		if (app.over_kill_num[idx] > 1 && idx >= app.btl_ply_max)
		{
			Update_Counter(app, 1009, app.over_kill_num[idx] - 1);
		}
		app.over_kill_num[idx] = 0;
    }

}
