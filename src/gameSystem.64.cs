/*
 * Battle helpers that read and write the shared GameLib battle arrays: status checks on enemies,
 * picking a party member for an item effect, loading per-character AI rows, drawing drain and heal
 * numbers, the combo counter, normal-attack damage modifiers, follow-up chain damage, and undoing
 * a vertical float offset. item_kouka_chr_chk rebuilds sort_chr_tbl through param_chr_sort_set
 * before it reads that table. renkei_dam_set runs each chain hit through nor_atk_dam_chk_chk and
 * then counts it with skl_combo_num_add. Party slots use indices below btl_ply_max and enemies use
 * indices from btl_ply_max to btl_chr_max.
 */
using UnityEngine;
using UnityEngine.UI;

// ゲーム進行クラス
public partial class gameSystem {

	/// <summary>
	/// A tag of -1 counts over living enemies and returns 1 or 0. A tag of -2 returns the index of
	/// the first living enemy that qualifies, or -1 if none does. A tag of 0 or more checks only
	/// that index and returns 1 or 0. An index qualifies if it lacks the stat bit, checked in
	/// btl_chr_stat when mode is 0 and in btl_chr_flg2 otherwise. It also qualifies if it has the
	/// bit but its con_flg counter is still positive. That second rule applies only when chr_idx's
	/// scr_hensu[1013+...] value is 0 or 6.
	/// </summary>
	private int stat_ijyou_chr_num_chk(GameLib app, int stat, int mode, int con_flg, int tag, int chr_idx) {
		int c_num = 0;

		if (tag <= -1) {
			for (int i = app.btl_ply_max; i < app.btl_chr_max; i++) {
				if (app.btl_chr_hp[i] > 0) {
					int fbt = app.btl_chr_flg2[i];
					if (mode == 0) fbt = app.btl_chr_stat[i];
					if ((fbt & stat) == 0) {
						if (tag == -2) return i;
						c_num++;
					} else {
						if (con_flg != -1) {
							// This is the same scr_hensu[1013 + scr_hensu[269+slot]] lookup that
							// btl_brain_set reads as jb_val.
							if (app.scr_hensu[1013+app.scr_hensu[269+chr_idx]] == 0 || app.scr_hensu[1013+app.scr_hensu[269+chr_idx]] == 6) {
								if (app.btl_chr_stat_counter[i][con_flg] > 0) {
									if (tag == -2) return i;
									c_num++;
								}
							}
						}
					}
				}
			}

			// For values 0 or 6, one qualifying enemy is enough. For any other value, the count
			// must equal btl_mst_max.
			if (app.scr_hensu[1013+app.scr_hensu[269+chr_idx]] == 0 || app.scr_hensu[1013+app.scr_hensu[269+chr_idx]] == 6) {
				if (c_num > 0) return 1;
			} else {
				if (c_num == app.btl_mst_max) {
					return 1;
				}
			}
		} else {
			int fbt = app.btl_chr_flg2[tag];
			if (mode == 0) fbt = app.btl_chr_stat[tag];
			if ((fbt & stat) == 0) {
				return 1;
			}
			if (con_flg != -1) {
				if (app.scr_hensu[1013+app.scr_hensu[269+chr_idx]] == 0 || app.scr_hensu[1013+app.scr_hensu[269+chr_idx]] == 6) {
					if (app.btl_chr_stat_counter[tag][con_flg] > 0) {
						return 1;
					}
				}
			}
		}

		if (tag == -2) return -1;
		return 0;
	}

	/// <summary>
	/// Returns -1 without reading app.
	/// </summary>
	private int support_item_tag_set(GameLib app)
	{
		int can_pos = -1;

		return can_pos;
	}


	/// <summary>
	/// The sort key is chosen by the first bit set in column 2 of the item's row, in the order
	/// 8192, 16384, 32768, with strength as the default. The method returns the first living member
	/// in that order for whom a flagged effect still has its matching btl_chr_stat bit clear, or
	/// -1. The pairs are 4096 to bit 2, 8192 to bit 4, 16384 to bit 1 and 32768 to bit 8.
	/// </summary>
	private int item_kouka_chr_chk(GameLib app, int i_idx) {
		int ret_pos = -1;
		int iek_val = item_effect_no_tbl[i_idx][2];
		int sort_mode = 0;

		if ((iek_val & 8192) != 0) sort_mode = 1;
		else if ((iek_val & 16384) != 0) sort_mode = 2;
		else if ((iek_val & 32768) != 0) sort_mode = 3;

        param_chr_sort_set(app, sort_mode);

        for (int i = 0; i < app.btl_ply_max; i++) {
			if (app.btl_chr_hp[app.sort_chr_tbl[i]] > 0) {
				// The branches are tried in order, so with several flags set, a member already
				// holding one bit can still be chosen for a later flag.
				if ((iek_val & 4096) != 0 && (app.btl_chr_stat[app.sort_chr_tbl[i]] & 2) == 0) {
                	ret_pos = app.sort_chr_tbl[i];
					break;
                } else if ((iek_val & 8192) != 0 && (app.btl_chr_stat[app.sort_chr_tbl[i]] & 4) == 0) {
                	ret_pos = app.sort_chr_tbl[i];
					break;
                } else if ((iek_val & 16384) != 0 && (app.btl_chr_stat[app.sort_chr_tbl[i]] & 1) == 0) {
                	ret_pos = app.sort_chr_tbl[i];
					break;
                } else if ((iek_val & 32768) != 0 && (app.btl_chr_stat[app.sort_chr_tbl[i]] & 8) == 0) {
                	ret_pos = app.sort_chr_tbl[i];
					break;
                }
            }
        }
        return ret_pos;
    }

	/// <summary>
	/// Insertion sort of the party indices 0 to btl_ply_max-1 into sort_chr_tbl. Mode 0 sorts by
	/// strength, highest first. Modes 1, 2 and 3 sort by def, agl and mdef, lowest first. Equal
	/// values keep the lower index first because the shift stops on ties. Any other mode only
	/// writes slot 0.
	/// </summary>
	private void param_chr_sort_set(GameLib app, int mode) {
        app.sort_chr_tbl[0] = 0;

        if (mode == 0) {
            for (int i = 1; i < app.btl_ply_max; i++) {
                int j = i - 1;
                for (; j >= 0; j--) {
                    // Example with str {5, 9, 7}: inserting 1 shifts 0 right, giving {1,0}.
                    // Inserting 2 shifts 0 and stops at 1, giving {1,2,0}.
                    if (app.btl_chr_str[app.sort_chr_tbl[j]] < app.btl_chr_str[i]) {
                        app.sort_chr_tbl[j + 1] = app.sort_chr_tbl[j];
                    } else {
                    	break;
                    }
                }
                app.sort_chr_tbl[j + 1] = (sbyte)i;
            }
        } else if (mode == 1) {
            for (int i = 1; i < app.btl_ply_max; i++) {
                int j = i - 1;
                for (; j >= 0; j--) {
                    if (app.btl_chr_def[app.sort_chr_tbl[j]] > app.btl_chr_def[i]) {
                        app.sort_chr_tbl[j + 1] = app.sort_chr_tbl[j];
                    } else {
                    	break;
                    }
                }
                app.sort_chr_tbl[j + 1] = (sbyte)i;
            }
        } else if (mode == 2) {
            for (int i = 1; i < app.btl_ply_max; i++) {
                int j = i - 1;
                for (; j >= 0; j--) {
                    if (app.btl_chr_agl[app.sort_chr_tbl[j]] > app.btl_chr_agl[i]) {
                        app.sort_chr_tbl[j + 1] = app.sort_chr_tbl[j];
                    } else {
                    	break;
                    }
                }
                app.sort_chr_tbl[j + 1] = (sbyte)i;
            }
        } else if (mode == 3) {
            for (int i = 1; i < app.btl_ply_max; i++) {
                int j = i - 1;
                for (; j >= 0; j--) {
                    if (app.btl_chr_mdef[app.sort_chr_tbl[j]] > app.btl_chr_mdef[i]) {
                        app.sort_chr_tbl[j + 1] = app.sort_chr_tbl[j];
                    } else {
                    	break;
                    }
                }
                app.sort_chr_tbl[j + 1] = (sbyte)i;
            }
        }
    }


	/// <summary>
	/// For each of the six slots in scr_hensu[269..274] that holds a character, the method copies
	/// 14 values from row jb_val*3 + chr_brain_idx_tbl[char] of job_brain_tbl_sub. The row is
	/// copied into job_brain_tbl under the character index, not under the slot index.
	/// </summary>
	private void btl_brain_set(GameLib app) {
		int i, j, k;

		for (k = 0; k < 6; k++) {
			i = app.scr_hensu[269+k];
			if (i >= 0) {
				int jb_val = app.scr_hensu[1013+i];

				// Slots 4 and 5 map jb_val 2, 4, 5, 8 and 10 to 1. For example, jb_val 8 with
				// chr_brain_idx_tbl 2 uses row 5 instead of 26.
				if (k >= 4) {
					if (jb_val == 2 || jb_val == 4 || jb_val == 8 || jb_val == 10 || jb_val == 5) {
						jb_val = 1;
					}
				}

				j = jb_val * 3 + chr_brain_idx_tbl[i];
				for (int l = 0; l < 14; l++) {
					app.job_brain_tbl[i, l] = job_brain_tbl_sub[j, l];
				}
			}
		}
	}


	/// <summary>
	/// Same row copy as btl_brain_set, but with a caller-given jb_val and no remapping for slots 4
	/// and 5.
	/// </summary>
	private void btl_brain_chg(GameLib app, int chr, int no) {
		int j = no * 3 + chr_brain_idx_tbl[chr];
		for (int l = 0; l < 14; l++) {
			app.job_brain_tbl[chr, l] = job_brain_tbl_sub[j, l];
		}
	}


	/// <summary>
	/// Returns effect number 4 for every skill index.
	/// </summary>
	private int drain_heal_efe_get(int skl_idx) {
		return 4;
	}


	/// <summary>
	/// draw_num is the negated damage, so a negative damage value gives a positive number to draw.
	/// Numbers and effects are spread over the tag's side only when the skill's column 8 equals
	/// KEY_DIR_10. Regardless of that, btlaniTime and btl_damage_point are zeroed at the end.
	/// </summary>
	private void stat_chg_draw(GameLib app, int idx, int damage, int dm_wait) {
		int i, kou, eati;
		int eati_sum = 0, ene_idx = 0;
		int end_pos, shori;
		int draw_num = damage * -1;
		int tag = app.btl_act_que_tbl[0];
		bool fst_efei = false;

		app.btl_pha = KEY_DIR_18;
		tag_req_wait_reset(app);
		if (skill_data_tbl[app.skillIdxSta][8] == KEY_DIR_10) {
			app.Attack_Target = (short)tag;

			// Column 11 selects the split mode. Values of 4 and up walk every slot on the side of
			// tag (the front of the action queue). ene_idx is set to living_chr_get for that side
			// and is used as the divisor for per-target shares.
			if (skill_data_tbl[app.skillIdxSta][11] >= 4) {
				kou = 0;
				end_pos = app.btl_ply_max;
				eati_sum = 0;
				ene_idx = living_chr_get(app, 0);
				if (tag >= app.btl_ply_max) {
					kou = app.btl_ply_max;
					end_pos = app.btl_chr_max;
					ene_idx = living_chr_get(app, 1);
				}

				shori = dm_wait;
				for (; kou < end_pos; kou++) {
					i = kou;

					// When reflecting a command of type 2, the slot's draw is redirected to tag.
					// The added delay grows by 10 more each time (10, 20, 30...), so the
					// redirected numbers appear one after another.
					if (reflect_chk(app, idx) != 0 && kou != tag) {
						if (app.btl_com_dat == 2) {
							app.btl_ref_draw_time[i] = 6;
							i = tag;
							eati_sum += 10;
							shori += eati_sum;
						}
					}

					if (app.btl_chr_hp[i] > 0 && (app.btl_chr_flg[i] & 0x80000) == 0) {
						if (!app.btl_auto_flg && app.sys_save[KEY_DIR_8] == 1) {	//SAVE_BATTLE_AUTO:OPT_ON:0=ﾏﾆｭｱﾙ, 1=ｵｰﾄ
							if (skill_data_tbl[app.skillIdxSta][11] != 8 || (skill_data_tbl[app.skillIdxSta][11] == 8 && (app.btl_act_que_tbl[0] == i || app.brave_target_idx[app.btl_act_que_tbl[0]] == i))) {
								efe_pos_set(app, i, 2);	Vector3 vecP = tag_pos_vec_get(app, app.btl_act_que_tbl[0]);	Vector3 vecT = tag_pos_vec_get(app, idx);
								// Only the first effect starts with no request wait. Later ones
								// store shori as their wait.
								if (!fst_efei) {
									app.btl_req_wait_time[i] = 0;
									app.battle_efe_idx = (short)effect_request(drain_heal_efe_get(app.skillIdxSta), app.efe_pos[0], app.efe_pos[1], app.efe_pos[2], i+1, KEY_DIR_9+shori, btl_efe_size_get(app, i), vecP, vecT);
									fst_efei = true;
								} else {
									app.btl_req_wait_time[i] = (sbyte)shori;
									app.battle_efe_idx = (short)effect_request(drain_heal_efe_get(app.skillIdxSta), app.efe_pos[0], app.efe_pos[1], app.efe_pos[2], i+1, KEY_DIR_9+app.btl_req_wait_time[i], btl_efe_size_get(app, i), vecP, vecT);
								}
							}
						}


						if (ace_shade_chk(app, i) == 0 && draw_num != 0 && (app.btl_chr_flg[i] & 0x1000000) == 0) {
							// Mode 8 draws half of draw_num, but only on tag or its brave target.
							if (skill_data_tbl[app.skillIdxSta][11] == 8) {
								if (app.btl_act_que_tbl[0] == i || app.brave_target_idx[app.btl_act_que_tbl[0]] == i) {
									eati = draw_num / 2;
									if (eati <= 0) eati = 1;
									dam_draw_req(app, i, eati, 0, KEY_DIR_6, KEY_DIR_10+shori);
								}
							} else if (skill_data_tbl[app.skillIdxSta][11] == 7) {
								// Mode 7 draws the skill's fixed column value instead of a share.
								dam_draw_req(app, i, skill_data_tbl[app.skillIdxSta][KEY_DIR_SC_DN], KEY_DIR_13, KEY_DIR_6, KEY_DIR_10+shori);
							} else if (skill_data_tbl[app.skillIdxSta][11] == 9) {
								// Mode 9 draws both a kind 0 share and a kind 1 share. For
								// example, with draw_num 300, column 5 and 3 living, the shares
								// are 100 and 300/5/3 = 20. Each share is floored at 1.
								eati = draw_num / ene_idx;
								if (eati <= 0) eati = 1;
								dam_draw_req(app, i, eati, 0, KEY_DIR_6, KEY_DIR_10+shori);

								eati = draw_num / skill_data_tbl[app.skillIdxSta][KEY_DIR_SC_DN] / ene_idx;
								if (eati <= 0) eati = 1;
								dam_draw_req(app, i, eati, 1, KEY_DIR_6, KEY_DIR_10+shori);
							} else if (skill_data_tbl[app.skillIdxSta][11] == 5) {
								eati = draw_num / skill_data_tbl[app.skillIdxSta][KEY_DIR_SC_DN] / ene_idx;
								if (eati <= 0) eati = 1;
								dam_draw_req(app, i, eati, 1, KEY_DIR_6, KEY_DIR_10+shori);
							} else {
								// The default splits draw_num evenly. Mode 6 adds a quarter share
								// as kind 1 with a later delay. For example, 300 over 3 gives 100
								// and 25.
								eati = draw_num / ene_idx;
								if (eati <= 0) eati = 1;
								dam_draw_req(app, i, eati, 0, KEY_DIR_6, KEY_DIR_10+shori);
								if (skill_data_tbl[app.skillIdxSta][11] == 6) {
									eati = (draw_num / ene_idx) >> 2;
									if (eati <= 0) eati = 1;
									dam_draw_req(app, i, eati, 1, KEY_DIR_6, KEY_DIR_20+shori);
								}
							}
						} else {
							dam_draw_req(app, i, 0, 0, KEY_DIR_6, KEY_DIR_10+shori);
						}
					}

					// Each slot's numbers start 5 later than the previous slot's.
					shori += 5;
				}
			}

			// Mode 3 shows a single effect on tag. Otherwise, a lone effect on tag appears only if
			// nothing was counted as living (ene_idx is 0), which is always the case for modes
			// below 4.
			if (skill_data_tbl[app.skillIdxSta][11] == 3) {
				if (!app.btl_auto_flg && app.sys_save[KEY_DIR_8] == 1) {	//SAVE_BATTLE_AUTO:OPT_ON:0=ﾏﾆｭｱﾙ, 1=ｵｰﾄ
					efe_pos_set(app, tag, 0);
					app.battle_efe_idx = (short)effect_request(drain_heal_efe_get(app.skillIdxSta), app.efe_pos[0], app.efe_pos[1], app.efe_pos[2], tag+1, KEY_DIR_10, btl_efe_size_get(app, tag), tag_pos_vec_get(app, app.btl_act_que_tbl[0]), tag_pos_vec_get(app, idx));
				}
				draw_num = 0;
			} else {
				if (draw_num > 0 && ene_idx == 0 && !app.btl_auto_flg && app.sys_save[KEY_DIR_8] == 1) {	//SAVE_BATTLE_AUTO:OPT_ON:0=ﾏﾆｭｱﾙ, 1=ｵｰﾄ
					efe_pos_set(app, tag, 2);
					app.battle_efe_idx = (short)effect_request(drain_heal_efe_get(app.skillIdxSta), app.efe_pos[0], app.efe_pos[1], app.efe_pos[2], tag+1, KEY_DIR_10, btl_efe_size_get(app, tag), tag_pos_vec_get(app, app.btl_act_que_tbl[0]), tag_pos_vec_get(app, idx));
				}
			}
		}
		app.btlaniTime = 0;
		app.btl_damage_point = 0;
	}


	/// <summary>
	/// Adds 1 per hit. Equipment 145 on a type 9 non-brave command adds 2 more, for 3 in total.
	/// Otherwise, equipment 175 on a type 1 command adds 9 more, for 10 in total. The result is
	/// capped at 999.
	/// </summary>
	private void skl_combo_num_add(GameLib app, int idx) {
		app.skl_combo_num++;
		if (chr_soubi_chk(app, idx, 145) != 0 && app.btl_com_dat == 9 && !app.brave_skill_flg) {
			app.skl_combo_num += 2;
		} else if (chr_soubi_chk(app, idx, 175) != 0 && app.btl_com_dat == 1) {
			app.skl_combo_num += 9;
		}
		if (app.skl_combo_num > 999) {
			app.skl_combo_num = 999;
		}
	}


	private void item_kouka_msg_set(GameLib app, int item_no, int mode) {
		string till;
		// A nonzero mode logs through btl_msg_log_set2. Mode 0 uses btl_msg_log_set with an empty
		// second line.
		if (japan) {
			till = item_nam_tbl[item_no]+"の効果発動！";
		} else {
			till = e_item_nam_tbl[item_no]+"！";
		}
		if (mode != 0) btl_msg_log_set2(app, till, KEY_DIR_14);
		else btl_msg_log_set(app, till, string.Empty, KEY_DIR_14);
	}


	/// <summary>
	/// The work is done in a long so that stacked multipliers are kept before the cast back to int.
	/// Only the first matching equipment in the 76 to 176 chain applies. A nonzero input damage
	/// never returns below 1.
	/// </summary>
	private int nor_atk_dam_chk_chk(GameLib app, int idx, int tag, int damage) {
		int kinyo, shiro;
		long ef = shiro = damage;

		if ((app.btl_chr_flg2[idx] & 0x2000) != 0) {
			ef *= 4;
		}

		if (chr_soubi_chk(app, idx, 76) != 0) {
			if ((app.other_flg & SYS_KEY_BUTTON_ON) != 0 || (app.nor_atk_cri_flg[tag] == true)) {
				ef *= 4;
			} else {
				ef /= 2;
			}
		} else if (chr_soubi_chk(app, idx, 82) != 0) {
			// Equipment 82 multiplies by combo/10, capped at 5. For example, 100 damage with flg2
			// 0x2000 and 37 combo gives 100*4*3 = 1200. Under 10 combo, the factor is 0, and the
			// floor below turns the result into 1.
			kinyo = app.skl_combo_num / 10;
			if (kinyo > 5) kinyo = 5;
			ef *= kinyo;
		} else if (chr_soubi_chk(app, idx, 86) != 0) {
			ef *= 6;
		} else if (chr_soubi_chk(app, idx, 104) != 0) {
			ef *= 4;
		} else if (chr_soubi_chk(app, idx, 116) != 0) {
			if (app.scr_flg[142] != 0) {
				ef *= 3;
			}
		} else if (chr_soubi_chk(app, idx, 129) != 0) {
			if (srnd(app) % 100 < KEY_DIR_11) {
				ef /= 2;
				item_kouka_msg_set(app, 129, 1);
			}
		} else if (chr_soubi_chk(app, idx, 176) != 0) {
			if (app.scr_flg[142] != 0) ef += ef / 2;
		}

		if ((app.other_flg & 8) != 0) {
			if (chr_soubi_chk(app, idx, 277) != 0) ef *= 3;

			if ((app.btl_chr_flg[idx] & 0x100000) != 0) {
				ef *= 5;
			} else {
				// The x100 bit in btl_chr_flg3 is cleared once used, so it boosts a single hit.
				if ((app.btl_chr_flg3[idx] & SYS_KEY_BUTTON_ON) != 0) {
					ef *= 100;
					app.btl_chr_flg3[idx] &= ~SYS_KEY_BUTTON_ON;
				}
			}
		}

		if (chr_soubi_chk(app, idx, 289) != 0) {
			// Equipment 289 multiplies by the last digit of btl_chr_hp_write. A final digit of 0
			// leaves ef at 1.
			ef *= app.btl_chr_hp_write[idx] % 10;
			if (ef == 0) ef = 1;
		}

		damage = (int)ef;
		damage = damage_counter_stop(app, damage, 0);

		if (shiro != 0) {
			if (damage <= 0) damage = 1;
		}

		return damage;
	}


	/// <summary>
	/// Each party member with flg2 0x80000, whose chain target is tag and who is not the current
	/// actor, adds a hit. The hit is half its base damage, passed through the normal-attack
	/// modifiers. The method returns 1 if at least one of those members had its hit flag set.
	/// </summary>
	private int renkei_dam_set(GameLib app, int tag)
	{
		int i, j, yoko, max_renkei, rn_val, rn_first;
		int ret_flg = 0;

		app.dam_draw_position = 1;

		// The starting offset and the step depend on the same display condition but are swapped.
		// The offset starts at 8 and steps by KEY_DIR_SC_UP, or starts at KEY_DIR_SC_UP and steps
		// by 8.
		yoko = KEY_DIR_SC_UP;
		if (!app.btl_auto_flg_chg_chk_flg && app.sys_save[KEY_DIR_8] == 1 && !app.btl_auto_flg) { //SAVE_BATTLE_AUTO:OPT_ON:0=ﾏﾆｭｱﾙ, 1=ｵｰﾄ
			yoko = 8;
		}

		for (i = 0; i < app.btl_ply_max; i++) {
			if (((app.btl_chr_flg2[i] & 0x80000) != 0) && app.renkei_atk_chr_idx[i] == tag && i != app.btl_act_que_tbl[0]) {
				rn_first = btl_damage_get(app, i, tag, 0) >> 1;

				rn_first = nor_atk_dam_chk_chk(app, i, tag, rn_first);
				max_renkei = 1;

				// A missed member still draws, with 0 damage.
				if ((app.renkei_atk_hit_flg[i] == false)) {
					rn_first = 0;
				} else {
					if (rn_first <= 0) rn_first = 1;
					ret_flg = 1;
				}
				int eff_rnd = 2;
				if (app.renkei_atk_clr_flg[i]) eff_rnd = 6;

				rn_val = rn_first;
				// max_renkei is 1, so each member draws once. rn_first is restored afterward
				// because dam_draw_req_sub's return value overwrites it.
				for (j = 0; j < max_renkei; j++) {
					rn_first = dam_draw_req_sub(app, tag, rn_first, yoko, eff_rnd);

					if (rn_first != 0) {
						if (non_death_chk(app, tag) == 0) {
							app.dam_keep_tbl[tag] += rn_first;
							// Pending damage in dam_keep_tbl accumulates across hits. Every hit
							// landing at or past the remaining HP increments over_kill_num again.
							if (app.btl_chr_hp[tag] <= app.dam_keep_tbl[tag]) {
								app.over_kill_num[tag]++;
							}
							skl_combo_num_add(app, i);
						}
					}
					if (!app.btl_auto_flg_chg_chk_flg && app.sys_save[KEY_DIR_8] == 1 && !app.btl_auto_flg) { //SAVE_BATTLE_AUTO:OPT_ON:0=ﾏﾆｭｱﾙ, 1=ｵｰﾄ
						yoko += KEY_DIR_SC_UP;
					} else {
						yoko += 8;
					}

					// Draw positions cycle through 0 to 6, starting at 1 for the first hit.
					app.dam_draw_position++;
					if (app.dam_draw_position >= 7) app.dam_draw_position = 0;

					rn_first = rn_val;
				}
			}
		}

		return ret_flg;
	}


	/// <summary>
	/// Party index n uses main object n and child object KEY_DIR_22+n. Enemy index n uses main
	/// object 8+(n-btl_ply_max) and child object KEY_DIR_30+(n-btl_ply_max).
	/// </summary>
	private void btl_fuyuu_pos_reset(GameLib app, int chr_idx)
	{
		Vector3 vec;
		int i;

		if (chr_idx < app.btl_ply_max) {
			i = chr_idx;
			GSYS.cobj_data_obj[KEY_DIR_22+chr_idx].transform.localPosition = new Vector3(0f, 0f, 0f);
		} else {
			i = 8 + (chr_idx - app.btl_ply_max);
			GSYS.cobj_data_obj[KEY_DIR_30+(chr_idx - app.btl_ply_max)].transform.localPosition = new Vector3(0f, 0f, 0f);
		}
		// The stored float offset is subtracted from world y and then zeroed, so calling again
		// changes nothing. For example, y 2.5 with offset 0.5 becomes 2.0.
		vec = GSYS.cobj_data_obj[i].transform.position;	vec.y -= app.kp_add_fuyuu_ofs_y[chr_idx];
		GSYS.cobj_data_obj[i].transform.position = vec;
		app.kp_add_fuyuu_ofs_y[chr_idx] = 0.0f;
	}

}
