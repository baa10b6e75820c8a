/*
 * Resolves what the current battle action does to one character slot, `idx`, choosing by
 * `app.btl_effect`. Effect 14 applies a used item's effect. Effects 13 and 20 resolve a normal
 * attack hit by hit, covering equipment and weapon side effects, extra skill hits, combo counts
 * and recovery for the attacker. Slots below `btl_ply_max` are players; higher slots are enemies,
 * and enemy arrays are indexed with `idx - btl_ply_max`. All results flow through shared state on
 * `app` (`btl_damage_point`, `dam_draw_position`, hit flags, tables) and through queued popups
 * from `dam_draw_req`/`dam_draw_req_sub`. A finished action sets `btl_pha` to 0x20.
 */
using UnityEngine;


public partial class gameSystem {
	private void btl_efe_draw(gameSystem.GameLib app, int idx)
	{
		// `wait` is the frame delay for the next queued popup or status change. It starts at
		// `keep_atk_wait` and grows as popups are queued (+8 for emphasized hits, +5 per hit, +20
		// or +30 for skills), so later numbers appear after earlier ones.
		int wait = app.keep_atk_wait;
		int rate = 1;
		// Set once any hit of the normal attack lands. After the hit loop it decides whether
		// `attack_hit_flg` is cleared.
		bool hit = false;
		// The body is skipped only when every test fails at once: `btlemyTime` is nonzero, the
		// queue head is an enemy, the target's HP is 0 or below, the target is a player,
		// `btl_auto_flg` is false and `sys_save[22]` is nonzero.
		if ((app.btlemyTime == 0) || (app.btl_act_que_tbl[0] < app.btl_ply_max) || (app.btl_chr_hp[idx] > 0) || (idx < app.btl_ply_max) || app.btl_auto_flg || (app.sys_save[22] == 0))
		{
			switch (app.btl_effect)
			{
			case 14:
				// Item effects resolve only at animation time 0, and only when no buffered effect
				// is pending: `battle_efe_idx` is -1 or its buffer entry's effect number is -1.
				if (app.btlaniTime == 0)
				{
					if (app.battle_efe_idx == -1 || shared_data.efe_buff_data_efe_no[app.battle_efe_idx] == -1)
					{
						// Marks the enemy with flg3 bit 0x4000 when the item just used equals the
						// item that enemy requested.
						if ((idx >= app.btl_ply_max) && (app.emy_req_use_item[idx - app.btl_ply_max] == app.have_item_list[app.itemIdx]))
							app.btl_chr_flg3[idx] |= 0x4000;
						app.attack_hit_flg = true;
						// A target whose `btl_chr_def` is -1 gets no item effect. It shows a 0
						// popup unless column 2 of the current skill row is 1 or 2.
						if (app.btl_chr_def[idx] == -1)
						{
							if ((skill_data_tbl[app.skillIdxSta][2] != 2) && (skill_data_tbl[app.skillIdxSta][2] != 1))
							{
								dam_draw_req(app, idx, 0, 0, 10, 0);
							}
							app.btl_pha = 0x20;
						}
						else if (app.btl_chr_hp[idx] > 0)
						{
							app.dam_draw_position = 0;
							// Status-only path: there is no damage value (-1) and the item's flag
							// word has none of the heal/restore bits in 0x40480000. The bit tests
							// below run in order and the first match wins, so an item with both
							// 0x200000 and 0x10000 uses only the 0x200000 branch.
							if ((app.btl_damage_point == -1) && ((item_effect_no_tbl[app.have_item_list[app.itemIdx]][2] & 0x40480000) == 0))
							{
								app.btl_pha = 0x20;
								// Items with this bit do nothing here and skip every later branch,
								// but still reach the queue-head flag clear below.
								if ((item_effect_no_tbl[app.have_item_list[app.itemIdx]][2] & gameSystem.SYS_KEY_BUTTON_OFF) != 0)
								{
								}
								else if ((item_effect_no_tbl[app.have_item_list[app.itemIdx]][2] & 0x200000) != 0)
								{
									// Toggle. The first use sets flg2 bit 4 and stat bit 0x4000
									// and starts counter 0x1f. A later use clears both only when
									// `fly_down_chk` is nonzero and resets the position first;
									// otherwise it just shows a 0 popup.
									if ((app.btl_chr_flg2[idx] & 4) == 0)
									{
										app.btl_chr_flg2[idx] |= 4;
										app.btl_chr_stat[idx] |= 0x4000;
										stat_counter_set(app, idx, 0x1f, 5, 5);
									}
									else if (fly_down_chk(app, idx) != 0)
									{
										btl_fuyuu_pos_reset(app, idx);
										app.btl_chr_flg2[idx] &= ~4;
										app.btl_chr_stat[idx] &= ~0x4000;
									}
									else
									{
										dam_draw_req(app, idx, 0, 0, 10, 0);
									}
									app.btl_pha = 0x20;
								}
								else if ((item_effect_no_tbl[app.have_item_list[app.itemIdx]][2] & 0x10000) != 0)
								{
									// Adds 25 points capped at 100. For example, 90 becomes 115
									// and is clamped to 100.
									app.rare_percentage_up += 25;
									if (app.rare_percentage_up > 100)
									{
										app.rare_percentage_up = 100;
									}
									btl_target_reset(app);
								}
								else if ((item_effect_no_tbl[app.have_item_list[app.itemIdx]][2] & 128) != 0)
								{
									// Column 3 of the item's effect row gives the strength for
									// status type 16; the next branch does the same for type 8.
									kyoutuu_stat_set(app, idx, 16, 0, item_effect_no_tbl[app.have_item_list[app.itemIdx]][3], 0, 1);
								}
								else if ((item_effect_no_tbl[app.have_item_list[app.itemIdx]][2] & 256) != 0)
								{
									kyoutuu_stat_set(app, idx, 8, 0, item_effect_no_tbl[app.have_item_list[app.itemIdx]][3], 0, 1);
								}
								else if ((item_effect_no_tbl[app.have_item_list[app.itemIdx]][2] & 64) != 0)
								{
									// Bit 0x2000000 is the one set by the weapon shrink effect
									// further down. Clearing it and requesting 100% of the kept
									// scale undoes the shrink.
									if ((app.btl_chr_flg2[idx] & 33554432) != 0)
									{
										app.btl_chr_flg2[idx] &= ~33554432;
										btl_chr_scale_req_set(app, idx, (int) (app.btl_chr_scale_kp[idx, 0] * 100f), 30, 10);
									}
								}
								else if ((item_effect_no_tbl[app.have_item_list[app.itemIdx]][2] & 0x20) != 0)
								{
									// Bit 0x20 resets a fixed status mask. Other status items
									// reset the mask held in column 3.
									btl_statu_reset(app, idx, 0x2000);
								}
								else
								{
									btl_statu_reset(app, idx, item_effect_no_tbl[app.have_item_list[app.itemIdx]][3]);
								}
								// Runs after every status-only item branch. It clears bit
								// 0x10000000 on the acting character, not on the target.
								app.btl_chr_flg[((int) app.btl_act_que_tbl[0])] &= ~0x10000000;
							}
							else
							{
								// Bit 2 shows the computed value as display kind 1. When bit 1 is
								// also set, a kind 0 popup comes first from
								// `item_heal_hmp_add_tbl[0]`, and `dam_draw_position` is reset
								// between the two so both start from slot 0.
								if ((item_effect_no_tbl[app.have_item_list[app.itemIdx]][2] & 2) != 0)
								{
									if ((item_effect_no_tbl[app.have_item_list[app.itemIdx]][2] & 1) != 0)
									{
										// The index is column 2 of the item's data row minus 14,
										// so this path assumes that column is 14 or more.
										dam_draw_req(app, idx, item_heal_hmp_add_tbl[0][item_dat_tbl[app.have_item_list[app.itemIdx]][2] - 14] * rate, 0, 10, 0);
										app.dam_draw_position = 0;
										dam_draw_req(app, idx, app.btl_damage_point * rate, 1, 20, 8);
									}
									else
									{
										dam_draw_req(app, idx, app.btl_damage_point * rate, 1, 20, 0);
									}
								}
								else if ((item_effect_no_tbl[app.have_item_list[app.itemIdx]][2] & 0x20000000) != 0)
								{
									dam_draw_req(app, idx, app.btl_damage_point, 27, 20, 0);
								}
								else if ((item_effect_no_tbl[app.have_item_list[app.itemIdx]][2] & 0x80000) != 0)
								{
									// Restores to max HP and max SP. If column 3 is 0, two
									// `para_chg_dat_set` changes follow; otherwise a kind 27 popup
									// follows, its value read from `scr_hensu` at 792 plus the
									// slot's `scr_hensu[269 + idx]` entry.
									dam_draw_req(app, idx, app.btl_chr_hp_max[idx], 0, 10, 0);
									app.dam_draw_position = 0;
									dam_draw_req(app, idx, app.btl_chr_sp_max[idx], 1, 20, 8);
									if (item_effect_no_tbl[app.have_item_list[app.itemIdx]][3] == 0)
									{
										para_chg_dat_set(app, idx, 25, 0, 1, 5, 5, 12, 50, 1);
										para_chg_dat_set(app, idx, 25, 0, 2, 5, 5, 13, 50, 1);
									}
									else
									{
										dam_draw_req(app, idx, app.scr_hensu[792 + app.scr_hensu[269 + idx]], 27, 20, 16);
									}
								}
								else if ((item_effect_no_tbl[app.have_item_list[app.itemIdx]][2] & 0x40000000) != 0)
								{
									// Full restore that also resets status mask 0xbf00 and undoes
									// a shrink by the same bit 0x2000000 test as above.
									dam_draw_req(app, idx, app.btl_chr_hp_max[idx], 0, 10, 0);
									app.dam_draw_position = 0;
									dam_draw_req(app, idx, app.btl_chr_sp_max[idx], 1, 20, 8);
									btl_statu_reset(app, idx, 0xbf00);
									if ((app.btl_chr_flg2[idx] & 33554432) != 0)
									{
										app.btl_chr_flg2[idx] &= ~33554432;
										btl_chr_scale_req_set(app, idx, (int) (app.btl_chr_scale_kp[idx, 0] * 100f), 30, 10);
									}
								}
								else if ((item_effect_no_tbl[app.have_item_list[app.itemIdx]][2] & 0x800000) != 0)
								{
									// Works only on enemies whose enemy number lies in
									// 0x15a..0x15f (346 to 351). Those are removed at once with
									// `btl_death_set`, with the animation timers zeroed and
									// `turuhasi_flg` set. Any other target gets a 0 popup.
									if (((idx >= app.btl_ply_max) && (app.btl_emy_no[idx - app.btl_ply_max] >= 0x15a)) && (app.btl_emy_no[idx - app.btl_ply_max] < 0x160))
									{
										app.attack_hit_flg = true;
										app.btlaniTime = 0;
										app.dam_ani_time = 0;
										app.turuhasi_flg = true;
										btl_death_set(app, idx, 0);
										if (japan)
										{
											btl_msg_log_set2(app, "岩を砕いた！", 60);
										}
										else
										{
											btl_msg_log_set2(app, "Broke the boulder!", 60);
										}
									}
									else
									{
										dam_draw_req(app, idx, 0, 0, 10, 10);
									}
								}
								else
								{
									// Default item path: the computed value is shown as display
									// kind 0 at delay 20.
									dam_draw_req(app, idx, app.btl_damage_point * rate, 0, 20, 0);
								}
								app.btl_pha = 0x20;
							}
						}
						else if (((item_effect_no_tbl[app.have_item_list[app.itemIdx]][2] & gameSystem.SYS_KEY_BUTTON_OFF) != 0) &&
							((app.btl_chr_flg3[idx] & 0x10000) == 0))
						{
							int revivalRate = item_effect_no_tbl[app.have_item_list[app.itemIdx]][3];
							revival_set(app, idx, revivalRate);
							app.btl_pha = 0x20;
							btl_msg_log_clear(app);
							app.btl_chr_flg[((int) app.btl_act_que_tbl[0])] &= ~0x10000000;
						}
						else if ((item_effect_no_tbl[app.have_item_list[app.itemIdx]][2] & 0x40000000) != 0)
						{
							// An item with 0x40000000 on a downed target revives it at rate 100
							// and adds an SP popup. This path does not set `btl_pha`.
							revival_set(app, idx, 100);
							dam_draw_req(app, idx, app.btl_chr_sp_max[idx], 1, 20, 8);
						}
						else
						{
							app.btl_pha = 0x20;
						}
					}
				}
				break;
			case 13:
			case 20:
				// By default the queue head attacks `idx`.
				int attacker = app.btl_act_que_tbl[0];
				int target = idx;
				int hitCount;
				int hitNo;
				int wepParam;
				int extraHits;
				int extraNo;
				int dispType;
				int deathRate;
				int work;
				int heal;
				int limit;
				long longDamage;
				string msg;
				bool stopped;
				// With other_flg bit 8 the roles swap: `Attack_Target` strikes the queue head.
				// This is skipped unless that attacker is `btl_counter_use_idx`.
				if ((app.other_flg & 8) != 0)
				{
					attacker = app.Attack_Target;
					target = app.btl_act_que_tbl[0];
					if (attacker != app.btl_counter_use_idx)
					{
						break;
					}
				}
				// Clears the `SYS_KEY_BUTTON_OFF` bit on each call. It is set again just below
				// only when this call shows an emphasized hit, so the bit reflects the current
				// call.
				app.other_flg &= ~gameSystem.SYS_KEY_BUTTON_OFF;
				// A hit is being drawn when either draw flag is set, or when an enemy attacker's
				// animation is at frame 6.
				if (app.atk_hit_draw_flg || app.atk_hit_draw_flg2 || (attacker >= app.btl_ply_max && app.btlaniTime == 6))
				{
					if ((((app.other_flg & gameSystem.SYS_KEY_BUTTON_ON) != 0) || app.nor_atk_cri_flg[target]))
					{
						app.other_flg |= SYS_KEY_BUTTON_OFF;
						vib_time_set(app, 3);
						if (attacker < app.btl_ply_max)
						{
							// A player's critical flag is consumed once the emphasized hit has
							// been flagged.
							if (app.atk_critical_flg)
							{
								app.atk_critical_flg = false;
							}
						}
					}
				}
				// Damage resolves at animation time 0, or on any call where `atk_hit_draw_flg2` is
				// set.
				if ((app.btlaniTime == 0) || app.atk_hit_draw_flg2)
				{
					// Equipment 0x4b forces two hits. `deathRate` 0x21 (33) gives the death roll
					// threshold 33 / 2 - 1 = 15, so a roll from 0 to 14 passes.
					hitCount = app.nor_atk_num;
					wepParam = 0;
					deathRate = 0x21;
					if (chr_soubi_chk(app, attacker, 0x4b) != 0)
					{
						hitCount = 2;
					}
					for (hitNo = 0; hitNo < hitCount; hitNo++)
					{
						bool knockedOut = false;
						// Each hit recomputes base damage. A miss, or target flg bits 0x1080000,
						// gives 0; a landed hit is raised to at least 1.
						app.btl_damage_point = btl_damage_get(app, attacker, target, 0);
						app.atk_dam_late = 1;
						if (!app.nor_atk_hit_flg[target] || ((app.btl_chr_flg[target] & 0x1080000) != 0))
						{
							app.btl_damage_point = 0;
						}
						else
						{
							hit = true;
							if (app.btl_damage_point <= 0)
							{
								app.btl_damage_point = 1;
							}
						}
						if (app.btl_damage_point > 1)
						{
							app.btl_damage_point = nor_atk_dam_chk_chk(app, attacker, target, app.btl_damage_point);
							if (!app.nor_atk_hit_flg[target] || ((app.btl_chr_flg[target] & 0x1080000) != 0))
							{
								app.btl_damage_point = damage_counter_stop(app, app.btl_damage_point, 0);
							}
						}
						// Equipment 0x11e replaces any nonzero damage with exactly 30.
						if (app.btl_damage_point >= 1 && chr_soubi_chk(app, attacker, 0x11e) != 0)
						{
							app.btl_damage_point = 30;
						}
						// Display kind 6 marks an emphasized hit (button-on bit, renkei clear flag
						// or critical) and delays later popups by 8 frames.
						dispType = 2;
						if (((app.other_flg & gameSystem.SYS_KEY_BUTTON_ON) != 0) || app.renkei_atk_clr_flg[attacker] || app.nor_atk_cri_flg[target])
						{
							dispType = 6;
							wait += 8;
						}
						// Only a player's first damaging hit rolls the weapon's param 0x17 as a
						// percent steal chance, read from the value at `scr_hensu[1694 +
						// scr_hensu[269 + attacker]]`. `skillIdxSta` is set to 0x20 before
						// `skill_steal_set`. Param 0x16 is then loaded for the swoon roll below;
						// otherwise `wepParam` stays at its initial 0.
						if (attacker < app.btl_ply_max && hitNo == 0 && app.btl_damage_point >= 1)
						{
							wepParam = get_wep_param_chk(app, app.scr_hensu[1694 + app.scr_hensu[269 + attacker]], 0x17);
							if ((srnd(app) % 100) < wepParam)
							{
								app.skillIdxSta = 0x20;
								skill_steal_set(app, target);
								if (japan)
								{
									btl_msg_log_set2(app, "武器の盗む効果が発動した！", 28);
								}
								else
								{
									btl_msg_log_set2(app, "Stole!", 28);
								}
							}
							wepParam = get_wep_param_chk(app, app.scr_hensu[1694 + app.scr_hensu[269 + attacker]], 0x16);
						}
						// Equipment 70 or 171 can knock out the target on the first hit. This
						// applies only when `btl_esc_flg` is set or the target is a player, and
						// never when the target's `btl_chr_def` is -1. A knockout zeroes
						// `deathRate` and skips the swoon roll and the damage display.
						if (chr_soubi_chk(app, attacker, 70) != 0 || chr_soubi_chk(app, attacker, 171) != 0)
						{
							if ((srnd(app) % 100) < deathRate / 2 - 1 && hitNo == 0)
							{
								if (app.btl_esc_flg || target < app.btl_ply_max)
								{
									if (app.btl_chr_def[target] != -1)
									{
										btl_death_set(app, target, 0);
										if (chr_soubi_chk(app, attacker, 70) != 0)
										{
											item_kouka_msg_set(app, 70, 0);
										}
										else
										{
											item_kouka_msg_set(app, 171, 0);
										}
										deathRate = 0;
										knockedOut = true;
									}
								}
							}
						}
						if (!knockedOut)
						{
							// Swoon uses the weapon's param 0x16 as a percent on the first hit,
							// with the same target rules as the death check.
							if ((srnd(app) % 100) < wepParam && hitNo == 0)
							{
								if (app.btl_esc_flg || target < app.btl_ply_max)
								{
									if (app.btl_chr_def[target] != -1)
									{
										btl_death_set(app, target, 0);
										if (japan)
										{
											btl_msg_log_set(app, "武器の気絶効果が発動した！", string.Empty, 28);
										}
										else
										{
											btl_msg_log_set(app, "Swoon！", string.Empty, 28);
										}
										deathRate = 0;
										knockedOut = true;
									}
								}
							}
						}
						if (!knockedOut)
						{
							// Equipment 0x11d, 0x11c and 0xa0 spread the damage over several
							// displayed hits (5, 3 and 2 parts). Damage not above the part count
							// is zeroed first; for example, 4 damage with 0x11d shows 0.
							if (chr_soubi_chk(app, attacker, 0x11d) != 0)
							{
								if (app.btl_damage_point > 5)
								{
									plu_hit_dam_set(app, target, app.btl_damage_point, wait, 5, 1, attacker, dispType);
								}
								else
								{
									app.btl_damage_point = 0;
									plu_hit_dam_set(app, target, app.btl_damage_point, wait, 5, 1, attacker, dispType);
								}
							}
							else if (chr_soubi_chk(app, attacker, 0x11c) != 0)
							{
								if (app.btl_damage_point > 3)
								{
									plu_hit_dam_set(app, target, app.btl_damage_point, wait, 3, 1, attacker, dispType);
								}
								else
								{
									app.btl_damage_point = 0;
									plu_hit_dam_set(app, target, app.btl_damage_point, wait, 3, 1, attacker, dispType);
								}
							}
							else if (chr_soubi_chk(app, attacker, 0xa0) != 0)
							{
								if (app.btl_damage_point > 2)
								{
									plu_hit_dam_set(app, target, app.btl_damage_point, wait, 2, 1, attacker, dispType);
								}
								else
								{
									app.btl_damage_point = 0;
									plu_hit_dam_set(app, target, app.btl_damage_point, wait, 3, 1, attacker, dispType);
								}
							}
							else
							{
								// Normal display. Enemy attackers' popups wait 15 more frames. The
								// returned value is negated and becomes both `btl_damage_point`
								// and `all_damage_point`; the split-display branches above leave
								// `all_damage_point` as it was.
								if (attacker < app.btl_ply_max)
								{
									app.btl_damage_point = dam_draw_req_sub(app, target, app.btl_damage_point, wait, dispType);
								}
								else
								{
									app.btl_damage_point = dam_draw_req_sub(app, target, app.btl_damage_point, wait + 15, dispType);
								}
								wait += 5;
								app.btl_damage_point = app.btl_damage_point * -1;
								app.all_damage_point = app.btl_damage_point;
								if (app.btl_damage_point != 0)
								{
									// `dam_keep_tbl` accumulates damage dealt this action. Once it
									// reaches the target's HP, every further damaging hit
									// increments `over_kill_num`: with HP 100, hits of 80 then 30
									// give 110, so the count rises on the second hit.
									app.dam_keep_tbl[target] += app.btl_damage_point;
									if (app.btl_chr_hp[target] <= app.dam_keep_tbl[target])
									{
										app.over_kill_num[target]++;
									}
									skl_combo_num_add(app, attacker);
								}
							}
							// Saves the main hit's damage, because the extra hits below overwrite
							// `btl_damage_point`; it is restored afterwards.
							work = app.btl_damage_point;
							// `fa_tuika_dam_flg` is consumed here. Extra hits follow only when the
							// main hit did damage. Skills 1, 5, 13, 16, 18 and 22 add 30 frames,
							// and skill 24 adds 20 frames and uses `tuika_dam_num` hits instead of
							// one.
							if (app.fa_tuika_dam_flg)
							{
								extraHits = 1;
								app.fa_tuika_dam_flg = false;
								if (app.btl_damage_point != 0)
								{
									app.other_flg &= ~gameSystem.SYS_KEY_BUTTON_ON;
									app.renkei_atk_clr_flg[attacker] = false;
									if (app.skillIdxSta == 1)
									{
										wait += 30;
									}
									else if (app.skillIdxSta == 5)
									{
										wait += 30;
									}
									else if (app.skillIdxSta == 16)
									{
										wait += 30;
									}
									else if (app.skillIdxSta == 13)
									{
										wait += 30;
									}
									else if (app.skillIdxSta == 18)
									{
										wait += 30;
									}
									else if (app.skillIdxSta == 22)
									{
										wait += 30;
									}
									else if (app.skillIdxSta == 24)
									{
										wait += 20;
										extraHits = app.tuika_dam_num;
									}
									for (extraNo = 0; extraNo < extraHits; extraNo++)
									{
										// Extra hit damage uses mode 1 and is scaled by column 7
										// of the skill row as a percent, computed in `long`. For
										// example, 250 at 40 gives 100. Values of 0 or 1 are not
										// scaled.
										app.btl_damage_point = btl_damage_get(app, attacker, target, 1);
										longDamage = app.btl_damage_point;
										if (app.btl_damage_point > 1)
										{
											app.btl_damage_point = (int) ((longDamage * skill_data_tbl[app.skillIdxSta][7]) / 100L);
										}
										// Popup positions cycle through 0 to 6 so consecutive
										// numbers do not overlap.
										app.dam_draw_position++;
										if (app.dam_draw_position >= 7)
										{
											app.dam_draw_position = 0;
										}
										dam_draw_req_sub(app, target, app.btl_damage_point, wait, 0);
										if (app.btl_damage_point != 0)
										{
											app.dam_keep_tbl[target] += app.btl_damage_point;
											if (app.btl_chr_hp[target] <= app.dam_keep_tbl[target])
											{
												app.over_kill_num[target]++;
											}
											// Extra hits that land on a target whose `btl_chr_def`
											// is not -1 may apply the skill's status from columns
											// 8 and 9, with the strength taken from column 11. The
											// type 4 change waits 8 frames more than the others.
											if ((app.btl_damage_point != 0) && (app.btl_chr_def[target] != -1))
											{
												if ((skill_data_tbl[app.skillIdxSta][8] == 10) || (skill_data_tbl[app.skillIdxSta][9] == 10))
												{
													kyoutuu_stat_set(app, target, 10, 0, skill_data_tbl[app.skillIdxSta][11], wait, 0);
												}
												else if (skill_data_tbl[app.skillIdxSta][8] == 15)
												{
													kyoutuu_stat_set(app, target, 15, 0, skill_data_tbl[app.skillIdxSta][11], wait, 0);
												}
												else if (skill_data_tbl[app.skillIdxSta][8] == 6)
												{
													kyoutuu_stat_set(app, target, 6, skill_data_tbl[app.skillIdxSta][11] * -1, 0, wait, 1);
												}
												if (skill_data_tbl[app.skillIdxSta][9] == 4)
												{
													kyoutuu_stat_set(app, target, 4, skill_data_tbl[app.skillIdxSta][11] * -1, 0, wait + 8, 1);
												}
											}
											skl_combo_num_add(app, attacker);
										}
										wait += 5;
									}
									app.attack_hit_flg = true;
								}
							}
							app.btl_damage_point = work;
							app.dam_draw_position++;
							if (app.dam_draw_position >= 7)
							{
								app.dam_draw_position = 0;
							}
						}
						if (app.btl_com_dat == 1 && app.all_damage_point != 0)
						{
							// Equipment 168 adds twice the tens digit of the restored damage to
							// both combo counters, capped at 999. For example, 1234 gives 34 / 10
							// * 2 = 6.
							if (app.btlaniTime == 0 && chr_soubi_chk(app, attacker, 168) != 0)
							{
								work = app.btl_damage_point % 100 / 10 * 2;
								app.skl_combo_draw_num_sub += (short) work;
								app.skl_combo_num += (short) work;
								if (app.skl_combo_num > 999)
								{
									app.skl_combo_num = 999;
								}
								if (app.skl_combo_draw_num_sub > 999)
								{
									app.skl_combo_draw_num_sub = 999;
								}
								if (japan)
								{
									msg = string.Format(item_nam_tbl[168] + "の効果で{0}回コンボ数が増加！！", work);
								}
								else
								{
									msg = string.Format(e_item_nam_tbl[168] + "'s effects caused {0}-hit combo increase!", work);
								}
								btl_msg_log_set2(app, msg, 25);
								app.attack_hit_flg = true;
								app.skl_combo_num_flg = true;
							}
							else if (app.btl_chr_def[target] != -1)
							{
								// `limit` is -50, or -25 for an enemy target when `btl_esc_flg` is
								// false. It is passed with each -25 parameter change.
								limit = -50;
								if (!app.btl_esc_flg && target >= app.btl_ply_max)
								{
									limit = -25;
								}
								if (chr_soubi_chk(app, attacker, 179) != 0)
								{
									// Equipment 179 queues four -25 changes 7 to 8 frames apart
									// and pushes later popups back by 32 frames.
									para_chg_dat_set(app, target, -25, wait + 1, 4, 5, 5, 15, limit, 1);
									para_chg_dat_set(app, target, -25, wait + 8, 5, 5, 5, 16, limit, 1);
									para_chg_dat_set(app, target, -25, wait + 16, 6, 5, 5, 17, limit, 1);
									para_chg_dat_set(app, target, -25, wait + 24, 7, 5, 5, 18, limit, 1);
									wait += 32;
								}
								else if (chr_soubi_chk(app, attacker, 163) != 0)
								{
									para_chg_dat_set(app, target, -25, wait + 1, 6, 5, 5, 17, limit, 1);
								}
								// Player attackers apply weapon params. Params 12, 18, 13, 14 and
								// 15 give status types 9, 15, 10, 11 and 12 with strength param +
								// 1; a param of -1 means the weapon has none.
								if (attacker < app.btl_ply_max)
								{
									stopped = false;
									efe_pos_set(app, target, 0);
									wepParam = get_wep_param_chk(app, app.scr_hensu[1694 + app.scr_hensu[269 + attacker]], 12);
									if (wepParam != -1)
									{
										kyoutuu_stat_set(app, target, 9, 0, wepParam + 1, 0, 0);
									}
									wepParam = get_wep_param_chk(app, app.scr_hensu[1694 + app.scr_hensu[269 + attacker]], 18);
									if (wepParam != -1)
									{
										kyoutuu_stat_set(app, target, 15, 0, wepParam + 1, 0, 0);
									}
									wepParam = get_wep_param_chk(app, app.scr_hensu[1694 + app.scr_hensu[269 + attacker]], 13);
									if (wepParam != -1)
									{
										kyoutuu_stat_set(app, target, 10, 0, wepParam + 1, 0, 0);
									}
									wepParam = get_wep_param_chk(app, app.scr_hensu[1694 + app.scr_hensu[269 + attacker]], 14);
									if (wepParam != -1)
									{
										kyoutuu_stat_set(app, target, 11, 0, wepParam + 1, 0, 0);
									}
									wepParam = get_wep_param_chk(app, app.scr_hensu[1694 + app.scr_hensu[269 + attacker]], 15);
									if (wepParam != -1)
									{
										kyoutuu_stat_set(app, target, 12, 0, wepParam + 1, 0, 0);
									}
									wepParam = get_wep_param_chk(app, app.scr_hensu[1694 + app.scr_hensu[269 + attacker]], 19);
									if (wepParam != -1)
									{
										if (app.btl_esc_flg || target < app.btl_ply_max)
										{
											// Shrink applies only when flg2 bits 0x1000000 and
											// 0x2000000 are both clear and the roll falls below
											// `btl_status_rnd_get`. It scales to 30% of the kept
											// scale and sets 0x2000000 so it cannot stack.
											if ((app.btl_chr_flg2[target] & 0x1000000) == 0 && (srnd(app) % 100) < btl_status_rnd_get(app, target, 26, wepParam) && (app.btl_chr_flg2[target] & 0x2000000) == 0)
											{
												app.attack_hit_flg = true;
												effect_request(279, app.efe_pos[0], app.efe_pos[1], app.efe_pos[2], target + 1, 0, btl_efe_size_get(app, target), new Vector3(0f, 0f, 0f), new Vector3(0f, 0f, 0f));
												btl_chr_scale_req_set(app, target, (int) (app.btl_chr_scale_kp[target, 0] * 30f), 30, 0);
												if (target < app.btl_ply_max)
												{
													if (japan)
													{
														btl_msg_log_set(app, "体が小さくなってしまった･･･", string.Empty, 30);
													}
													else
													{
														btl_msg_log_set(app, "Shrunk down…", string.Empty, 30);
													}
												}
												else if (japan)
												{
													btl_msg_log_set(app, "体を小さくさせた", string.Empty, 30);
												}
												else
												{
													btl_msg_log_set(app, "Shrunk down!", string.Empty, 30);
												}
												stat_counter_set(app, target, 27, 5, 8);
												btl_chr_flg_set2(app, target, 0x2000000);
											}
										}
									}
									wepParam = get_wep_param_chk(app, app.scr_hensu[1694 + app.scr_hensu[269 + attacker]], 20);
									if (wepParam != -1)
									{
										if (app.btl_esc_flg || target < app.btl_ply_max)
										{
											if ((app.btl_chr_flg[target] & 0x4000000) == 0 && chr_soubi_chk(app, target, 159) == 0 && (srnd(app) % 100) < wepParam)
											{
												// For a non-negative roll, 3 + roll % 3 gives a
												// count of 3, 4 or 5.
												dcount_dat_set(app, target, 3 + srnd(app) % 3, 0);
												effect_request(302, app.efe_pos[0], app.efe_pos[1], app.efe_pos[2], target + 1, 0, btl_efe_size_get(app, target), new Vector3(0f, 0f, 0f), new Vector3(0f, 0f, 0f));
											}
										}
									}
									wepParam = get_wep_param_chk(app, app.scr_hensu[1694 + app.scr_hensu[269 + attacker]], 16);
									if (wepParam != -1)
									{
										// If type 16 was applied and `attack_hit_flg` is set,
										// param 17's type 8 status still applies but only on a 50%
										// roll.
										kyoutuu_stat_set(app, target, 16, 0, wepParam + 1, 0, 0);
										if (app.attack_hit_flg)
										{
											stopped = true;
										}
									}
									wepParam = get_wep_param_chk(app, app.scr_hensu[1694 + app.scr_hensu[269 + attacker]], 17);
									if (wepParam != -1)
									{
										if (!stopped || (srnd(app) % 100) < 50)
										{
											kyoutuu_stat_set(app, target, 8, 0, wepParam + 1, 0, 0);
										}
									}
								}
								if (chr_soubi_chk(app, attacker, 143) != 0)
								{
									// Equipment 143 always applies type 15 at 60, and type 16 at
									// 200 only when the attack registered a hit.
									kyoutuu_stat_set(app, target, 15, 0, 60, 0, 0);
									if (app.attack_hit_flg)
									{
										kyoutuu_stat_set(app, target, 16, 0, 200, 10, 0);
										item_kouka_msg_set(app, 143, 1);
									}
								}
								else if (chr_soubi_chk(app, attacker, 172) != 0)
								{
									kyoutuu_stat_set(app, target, 13, 0, 33, 0, 0);
									item_kouka_msg_set(app, 172, 1);
								}
							}
							if (chr_soubi_chk(app, attacker, 101) != 0)
							{
								// Recovery for the attacker: equipment 101 gives a tenth of
								// `all_damage_point` with a minimum of 1 (95 gives 9), and 72
								// gives half. Equipment 112 and 136 give 3/4 and all of max HP.
								// The `hitNo * 9` term staggers popups from multi-hit attacks.
								heal = app.all_damage_point / 10;
								if (heal <= 0)
								{
									heal = 1;
								}
								if (app.btlaniTime == 0)
								{
									wait += 14;
								}
								dam_draw_req(app, attacker, heal, 1, 14, wait + 1);
							}
							else if (chr_soubi_chk(app, attacker, 72) != 0)
							{
								heal = app.all_damage_point / 2;
								if (heal <= 0)
								{
									heal = 1;
								}
								dam_draw_req(app, attacker, heal, 0, 14, wait + 1 + hitNo * 9);
							}
							else if (chr_soubi_chk(app, attacker, 112) != 0)
							{
								dam_draw_req(app, attacker, app.btl_chr_hp_max[attacker] * 3 / 4, 0, 14, wait + 1 + hitNo * 9);
							}
							else if (chr_soubi_chk(app, attacker, 136) != 0)
							{
								dam_draw_req(app, attacker, app.btl_chr_hp_max[attacker], 0, 14, wait + 1 + hitNo * 9);
							}
							else if (chr_soubi_chk(app, attacker, 165) != 0)
							{
								// Equipment 165 delays the target's next action unless it is enemy
								// number 999. It adds `btl_act_stn_time * 20` (half that for
								// enemies when `btl_esc_flg` is false), capped at twice that
								// amount. For example, with 3 the enemy gains 30, up to 120. The
								// message is logged in every case.
								if ((target < app.btl_ply_max) || (app.btl_emy_no[target - app.btl_ply_max] != 999))
								{
									if (app.btl_act_que_time_cnt[target] < app.btl_act_stn_time * 20 * 2)
									{
										if (target >= app.btl_ply_max && !app.btl_esc_flg)
										{
											app.btl_act_que_time_cnt[target] += app.btl_act_stn_time * 20 / 2;
										}
										else
										{
											app.btl_act_que_time_cnt[target] += app.btl_act_stn_time * 20;
										}
										if (app.btl_act_que_time_cnt[target] >= app.btl_act_stn_time * 20 * 2)
										{
											app.btl_act_que_time_cnt[target] = app.btl_act_stn_time * 20 * 2;
										}
									}
								}
								if (japan)
								{
									if (target < app.btl_ply_max)
									{
										btl_msg_log_set(app, "行動順番が遅れてしまった･･･", string.Empty, 30);
									}
									else
									{
										btl_msg_log_set(app, "行動順番を遅らせた", string.Empty, 30);
									}
								}
								else if (target < app.btl_ply_max)
								{
									btl_msg_log_set(app, "Battle order delayed･･･", string.Empty, 30);
								}
								else
								{
									btl_msg_log_set(app, "Delayed battle order!", string.Empty, 30);
								}
							}
						}
						// Before each further hit, the hit check is rerun and its result becomes
						// the target's hit flag.
						if (hitNo + 1 < hitCount)
						{
							atk_hit_chk(app, attacker, target, 1);
							app.nor_atk_hit_flg[target] = app.attack_hit_flg;
						}
					}
					if (app.btl_chr_hp[target] > 0)
					{
						// A surviving target clears `attack_hit_flg` after a player's landed hit,
						// unless the target's `btl_chr_def` is -1.
						if (hit && (app.btl_chr_def[target] != -1) && (attacker < app.btl_ply_max))
						{
							app.attack_hit_flg = false;
						}
						app.dam_draw_position = 0;
					}
					// Mid-animation (reached through `atk_hit_draw_flg2`), the hit is rechecked
					// for the next draw starting at position 1. At time 0, flg2 bit 0x80000
					// triggers `renkei_dam_set` instead.
					if (app.btlaniTime != 0)
					{
						app.dam_draw_position = 1;
						atk_hit_chk(app, attacker, target, 1);
						app.nor_atk_hit_flg[target] = app.attack_hit_flg;
					}
					else if ((app.btl_chr_flg2[attacker] & 0x80000) != 0 && app.btlaniTime == 0)
					{
						renkei_dam_set(app, target);
					}
					app.Attack_Target = (short)target;
					if (target >= app.btl_ply_max)
					{
						// `selUse` holds the target's enemy-relative index.
						app.selUse = target - app.btl_ply_max;
					}
				}
				if (app.btlaniTime == 0)
				{
					// Effect 13 skips this feedback. Effect 20 starts a 4-frame damage animation
					// on a hit, or plays sound 38 on a miss.
					if (app.btl_effect != 13)
					{
						if (app.nor_atk_hit_flg[target])
						{
							app.dam_ani_time = 4;
						}
						else
						{
							snd_req_sub(app, 38, 1);
						}
					}
					app.btl_pha = 0x20;
				}
				break;
			}
		}
	}
}
