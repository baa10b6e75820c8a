/*
 * Turns a finished battle into rewards and sets up enemies for the next one, passing all state
 * through the shared GameLib fields. btl_pha_result_ini_set scales experience, gold and skill
 * points, clamps them and writes them back. It also copies party status into scr_hensu and grants
 * drops, using btl_wep_get to roll a weapon's plus value and slot parameters. now_monster_set
 * fills now_monster_group_tbl, which monster_set and btl_mon_name_get then read, so it must run
 * before them. The remaining methods split hit damage, request skill effects, reset per-battle
 * flags and place enemy models.
 */
using UnityEngine;

public partial class gameSystem
{
	/// <summary>
	/// Does the reward arithmetic in long so the multiplications cannot wrap int before the clamps;
	/// every clamp keeps the values within int before the casts at the end.
	/// </summary>
	private void btl_pha_result_ini_set(gameSystem.GameLib app)
	{
		int idx;
		int divisor;
		long exp = (long)app.btl_get_exp;
		long expBonus = (long)app.btl_get_exp_bonus;
		long gold = (long)app.btl_get_gold;
		long goldBonus = (long)app.btl_get_gold_bonus;
		long skillPoint = (long)app.btl_get_skill_point;
		long skillPointBonus = (long)app.btl_get_skill_point_bonus;
		app.sftKeyChg = 0;
		app.sftKeyChg2 = 0;
		app.btl_pha = 5;
		this.btl_eve_work_init(app);
		// The two rates add, less one: get_exp_late 2 and get_exp_late2 1 give a factor of 2,
		// while both at 1 leave exp unchanged.
		exp *= (long)(app.get_exp_late + app.get_exp_late2 - 1);
		gold *= (long)(app.get_gold_late + app.get_gold_late2 - 1);
		// A flag value of 0 leaves the amount as is; a value of 1 doubles it.
		exp *= (long)(app.debExpFlg + 1);
		skillPoint *= (long)(app.debSklExpFlg + 1);
		gold *= (long)(app.debGldNum + 1);
		// Clamps the base before the bonus copies it, so a flagged bonus never exceeds the cap.
		if (exp > 9999999L)
		{
			exp = 9999999L;
		}
		if (gold > 9999999L)
		{
			gold = 9999999L;
		}
		if (skillPoint > 999L)
		{
			skillPoint = 999L;
		}
		// A set flag adds a full copy of the base to the bonus, so the total shown is twice the
		// base.
		if (app.btl_exp_up_flg)
		{
			expBonus += exp;
		}
		if (app.btl_gold_up_flg)
		{
			goldBonus += gold;
		}
		if (exp > 9999999L)
		{
			exp = 9999999L;
		}
		if (gold > 9999999L)
		{
			gold = 9999999L;
		}
		if (expBonus > 9999999L)
		{
			expBonus = 9999999L;
		}
		if (goldBonus > 9999999L)
		{
			goldBonus = 9999999L;
		}
		// Each count returned by all_chr_soubi_chk adds part of the base, multiplying before
		// dividing. For example, exp 1000 with a count of 1 adds 500 for 268. Code 161 adds a
		// quarter of gold, and 149 adds a whole base for each count.
		expBonus += exp * (long)this.all_chr_soubi_chk(app, 268, 1) / 2L;
		skillPointBonus += skillPoint * (long)this.all_chr_soubi_chk(app, 269, 1) / 2L;
		goldBonus += gold * (long)this.all_chr_soubi_chk(app, 270, 1) / 2L;
		goldBonus += gold * (long)this.all_chr_soubi_chk(app, 161, 1) / 4L;
		expBonus += exp * (long)this.all_chr_soubi_chk(app, 149, 1);
		goldBonus += gold * (long)this.all_chr_soubi_chk(app, 149, 1);
		if (exp > 9999999L)
		{
			exp = 9999999L;
		}
		if (gold > 9999999L)
		{
			gold = 9999999L;
		}
		if (expBonus > 9999999L)
		{
			expBonus = 9999999L;
		}
		if (skillPointBonus > 999L)
		{
			skillPointBonus = 999L;
		}
		if (goldBonus > 9999999L)
		{
			goldBonus = 9999999L;
		}
		// Holding the item doubles the bonus and then adds the base: exp 1000 with bonus 500
		// becomes bonus 2000, so the total is 3000.
		if (this.get_have_item_num(app, 334, 1) > 0)
		{
			expBonus += expBonus;
			expBonus += exp;
		}
		if (this.get_have_item_num(app, 343, 1) > 0)
		{
			skillPointBonus += skillPointBonus;
			skillPointBonus += skillPoint;
		}
		if (this.get_have_item_num(app, 335, 1) > 0)
		{
			goldBonus += goldBonus;
			goldBonus += gold;
		}
		if (exp > 9999999L)
		{
			exp = 9999999L;
		}
		if (gold > 9999999L)
		{
			gold = 9999999L;
		}
		if (skillPoint >= 999L)
		{
			skillPoint = 999L;
		}
		if (expBonus > 9999999L)
		{
			expBonus = 9999999L;
		}
		if (goldBonus > 9999999L)
		{
			goldBonus = 9999999L;
		}
		if (skillPointBonus >= 999L)
		{
			skillPointBonus = 999L;
		}
		app.btl_get_exp = (int)exp;
		app.btl_get_exp_bonus = (int)expBonus;
		app.btl_get_gold = (int)gold;
		app.btl_get_gold_bonus = (int)goldBonus;
		app.btl_get_skill_point = (int)skillPoint;
		app.btl_get_skill_point_bonus = (int)skillPointBonus;
		// Counts how many times exp reaches twice the divisor. For exp 5000 the quotients are 250,
		// 25, 2 and then 0, giving idx 3 and loop_exp_point 8*2*3+6 = 54. Exp 0 gives idx 0 and 6,
		// and the largest idx, 4, gives 102.
		idx = 0;
		divisor = 10;
		while (idx < 4)
		{
			if (exp / (long)(divisor * 2) == 0L)
			{
				break;
			}
			idx++;
			divisor *= 10;
		}
		app.loop_exp_point = (short)(8 * (idx - 1) * idx + 6);
		idx = 0;
		// Party slots sit at scr_hensu[269..274], where -1 marks an empty slot. Only slots below
		// btl_ply_max have battle status arrays to copy from.
		while (idx < 6)
		{
			int chrNo = (int)app.scr_hensu[269 + idx];
			if (chrNo != -1)
			{
				if (idx < app.btl_ply_max)
				{
					// The mask 26112 keeps bits 8192 and 16384 among others, and the counters
					// below are copied only for the bits that are set.
					app.scr_hensu[864 + chrNo] = (short)(app.btl_chr_stat[idx] & 26112);
					if ((app.btl_chr_stat[idx] & 2) != 0)
					{
						app.scr_hensu[840 + chrNo] = (short)app.btl_chr_stat_counter[idx][1];
					}
					if ((app.btl_chr_stat[idx] & 32) != 0)
					{
						app.scr_hensu[824 + chrNo] = (short)app.btl_chr_stat_counter[idx][2];
					}
					if ((app.btl_chr_stat[idx] & 16384) != 0)
					{
						app.scr_hensu[1029 + chrNo] = (short)app.btl_chr_stat_counter[idx][17];
					}
					if ((app.btl_chr_stat[idx] & 8192) != 0)
					{
						app.scr_hensu[1021 + chrNo] = (short)app.btl_chr_stat_counter[idx][18];
					}
				}
				// When sint_get2 is positive, a negative value at 746 + chrNo*2 is raised to 0.
				// These entries step by two per character.
				if (this.sint_get2(app, app.scr_hensu, 394 + chrNo, 1115 + chrNo) > 0)
				{
					if (this.sint_get(app, app.scr_hensu, 746 + chrNo * 2) < 0)
					{
						this.sint_set(app, app.scr_hensu, 746 + chrNo * 2, 0);
					}
				}
			}
			idx++;
		}
		idx = 0;
		// Item ids 60..179 take the weapon path. A weapon is rolled only while the weapon count is
		// below its maximum, and -1 is stored otherwise; Update_Counter runs in both cases. Other
		// items are granted only while fewer than 99 are held.
		while (idx < (int)app.get_item_cnt)
		{
			if (app.getItem[idx] >= 0)
			{
				if (app.getItem[idx] >= 60 && app.getItem[idx] < 180)
				{
					if (this.get_have_wep_num(app) < this.get_now_wep_have_max(app))
					{
						app.getWepSetIdx[idx] = (short)this.btl_wep_get(app, (int)app.getItem[idx], (int)app.getItemEmyLv[idx], (int)app.getItemRareLv[idx]);
					}
					else
					{
						app.getWepSetIdx[idx] = -1;
					}
					this.Update_Counter(app, 1073, 1);
				}
				else if (this.get_have_item_num(app, (int)app.getItem[idx], 0) < 99)
				{
					this.item_chk(app, (int)app.getItem[idx], 1);
				}
			}
			idx++;
		}
		// Base and bonus gold are added in two separate calls.
		this.hen_gold_add(app, app.btl_get_gold);
		this.hen_gold_add(app, app.btl_get_gold_bonus);
		app.genCnt = 0;
		app.result_phase = 0;
		app.btl_result_flg = true;
		app.btlaniTime2 = 0;
		app.result_skill_get_time = 0;
		if (japan)
		{
			// Both tables hold two entries per tip, so the index range is Length / 2.
			app.mamechisiki_idx = (short)(this.srnd(app) % (result_mame_chishiki.Length / 2));
		}
		else
		{
			app.mamechisiki_idx = (short)(this.srnd(app) % (e_result_mame_chishiki.Length / 2));
		}
		// These counters advance only when btl_short_cut_num is below 2. Every 10th battle adds 1
		// to kakin_hensu[0], or 2 while item 338 is held. The value is capped at 99999, saved, and
		// item 342 or 333 is appended to getItem; because that comes after the grant loop, these
		// two ids are listed without an item_chk call.
		if (app.btl_short_cut_num < 2)
		{
			app.sys_save[99]++;
			if (app.sys_save[99] >= 10)
			{
				app.sys_save[99] = 0;
				if (this.get_have_item_num(app, 338, 1) > 0)
				{
					this.sint_add(app, app.kakin_hensu, 0, 2);
				}
				else
				{
					this.sint_add(app, app.kakin_hensu, 0, 1);
				}
				if (this.sint_get(app, app.kakin_hensu, 0) >= 99999)
				{
					this.sint_set(app, app.kakin_hensu, 0, 99999);
				}
				this.data_idx_save_short(app, app.kakin_hensu, 6, 0, app.kakin_hensu.Length);
				this.kakin_point_update(app);
				if (this.get_have_item_num(app, 338, 1) > 0)
				{
					app.getItem[(int)app.get_item_cnt++] = 342;
				}
				else
				{
					app.getItem[(int)app.get_item_cnt++] = 333;
				}
			}
			// While item 341 is held, every 5th battle appends and grants an id from 25 to 30. It
			// is granted only while fewer than 99 are held.
			if (this.get_have_item_num(app, 341, 1) > 0)
			{
				app.sys_save[68]++;
				if (app.sys_save[68] >= 5)
				{
					app.getItem[(int)app.get_item_cnt] = (short)(25 + this.srnd(app) % 6);
					app.sys_save[68] = 0;
					if (this.get_have_item_num(app, (int)app.getItem[(int)app.get_item_cnt], 0) < 99)
					{
						this.item_chk(app, (int)app.getItem[(int)app.get_item_cnt], 1);
					}
					app.get_item_cnt += 1;
				}
			}
			// Every 6th battle appends item 319 and grants it under the same 99 limit.
			app.sys_save[69]++;
			if (app.sys_save[69] >= 6)
			{
				app.getItem[(int)app.get_item_cnt] = 319;
				app.sys_save[69] = 0;
				if (this.get_have_item_num(app, (int)app.getItem[(int)app.get_item_cnt], 0) < 99)
				{
					this.item_chk(app, (int)app.getItem[(int)app.get_item_cnt], 1);
				}
				app.get_item_cnt += 1;
			}
		}
	}

	private void btl_rank_achivement_chk(gameSystem.GameLib app, int rank)
	{
	}

	/// <summary>
	/// Returns add_have_wep_item's result, which the caller stores in getWepSetIdx. The
	/// slot_param_mode and slot_param_lv arrays in app are scratch space for this call only.
	/// </summary>
	private int btl_wep_get(gameSystem.GameLib app, int item_no, int emy_lv, int rare)
	{
		int maxLv = emy_lv / 2;
		int forcedMode;
		int tableCount;
		int plusValue = 0;
		int slotLv = 10;
		int slotCount = 0;
		int emptySlots = 0;
		int result = -1;
		int slot = 0;
		while (slot < 4)
		{
			app.slot_param_mode[slot] = 0;
			app.slot_param_lv[slot] = 0;
			slot++;
		}
		forcedMode = -1;
		// Clamps maxLv to 1..100 so that srnd % maxLv never divides by zero: emy_lv 1 gives 0 and
		// then 1, while emy_lv 250 gives 125 and then 100.
		if (maxLv > 100)
		{
			maxLv = 100;
		}
		else if (maxLv == 0)
		{
			maxLv = 1;
		}
		// When the roll passes (below 20 of 100), plusValue takes 1..maxLv. The value is kept only
		// if srnd % plusValue is at most twice the count for 264; otherwise it is reset and drawn
		// again. Larger values need smaller remainders, so low values win more often, and 1 is
		// always kept.
		if (this.srnd(app) % 100 < 20)
		{
			for (;;)
			{
				plusValue += this.srnd(app) % maxLv + 1;
				if (this.srnd(app) % plusValue <= 0 + this.all_chr_soubi_chk(app, 264, 1) * 2)
				{
					break;
				}
				plusValue = 0;
			}
		}
		// Each rare level adds 5 to the plus value.
		plusValue += rare * 5;
		// With equipment 295 there are four slots and 0..2 of them stay empty. Otherwise the first
		// slot_rnd_tbl entry whose threshold beats the roll sets the filled count, and a result of
		// 0 leaves all four empty.
		if (this.all_chr_soubi_chk(app, 295, 1) != 0)
		{
			slotCount = 4;
			emptySlots = this.srnd(app) % (slotCount - 1);
		}
		else
		{
			tableCount = gameSystem.slot_rnd_tbl.Length;
			slot = 0;
			while (slot < tableCount)
			{
				if (this.srnd(app) % 100 < (int)gameSystem.slot_rnd_tbl[slot])
				{
					slotCount = slot;
					break;
				}
				slot++;
			}
			if (slotCount > 0)
			{
				emptySlots = 4 - slotCount;
			}
			else
			{
				emptySlots = 4;
			}
			// The slot count is fixed at 4 so the payload always carries four mode/level pairs.
			// Empty slots keep the mode 0 set by the reset loop.
			slotCount = 4;
		}
		// Guarantees at least rare filled slots: rare 3 with 4 empty slots leaves only 1 empty.
		if (4 - emptySlots < rare)
		{
			emptySlots = 4 - rare;
		}
		// Odd entries of slot_param_mode_rnd_tbl are a static used marker. Clearing them on every
		// call lets each mode appear at most once per weapon.
		tableCount = gameSystem.slot_param_mode_rnd_tbl.Length / 2;
		int mode = 0;
		while (mode < tableCount)
		{
			gameSystem.slot_param_mode_rnd_tbl[mode * 2 + 1] = 0;
			mode++;
		}
		forcedMode = -1;
		// forcedMode makes the first matching pass pick that mode whatever the roll was, and is
		// then cleared.
		if (this.all_chr_soubi_chk(app, 264, 1) != 0)
		{
			forcedMode = this.srnd(app) % tableCount;
		}
		slot = 0;
		while (slot < slotCount - emptySlots)
		{
			int roll = this.srnd(app) % 256;
			mode = 0;
			while (mode < tableCount)
			{
				// The first mode whose threshold exceeds the roll is chosen. A mode with threshold
				// -1, or one already used, runs slot-- so the same slot is rolled again.
				if (roll < (int)gameSystem.slot_param_mode_rnd_tbl[mode * 2] || forcedMode == mode)
				{
					forcedMode = -1;
					if (gameSystem.slot_param_mode_rnd_tbl[mode * 2] != -1 && gameSystem.slot_param_mode_rnd_tbl[mode * 2 + 1] == 0)
					{
						app.slot_param_mode[slot] = (short)(1 + mode);
						// Level starts at 10, adds 1..maxLv, and adds 4 per rare level. It is
						// accepted under the same remainder test as plusValue, measured above 10.
						// Mode 8 divides the level by 4 and tests against slotLv-1 instead, and is
						// then capped at 11.
						for (;;)
						{
							slotLv = 10;
							slotLv += this.srnd(app) % maxLv + 1;
							slotLv += rare * 4;
							if (app.slot_param_mode[slot] == 8)
							{
								slotLv /= 4;
								if (this.srnd(app) % (slotLv - 1) <= 0 + this.all_chr_soubi_chk(app, 264, 1) * 2)
								{
									break;
								}
							}
							else if (this.srnd(app) % (slotLv - 10) <= 0 + this.all_chr_soubi_chk(app, 264, 1) * 2)
							{
								break;
							}
						}
						if (app.slot_param_mode[slot] == 8)
						{
							if (slotLv > 11)
							{
								slotLv = 11;
							}
							else if (slotLv > 100)
							{
								slotLv = 100;
							}
						}
						app.slot_param_lv[slot] = (short)slotLv;
						gameSystem.slot_param_mode_rnd_tbl[mode * 2 + 1] = 1;
					}
					else
					{
						slot--;
					}
					break;
				}
				mode++;
			}
			slot++;
		}
		// The payload is plusValue followed by a mode and level pair for each slot.
		if (slotCount == 0)
		{
			result = this.add_have_wep_item(app, item_no, 0, new short[]
			{
				(short)plusValue
			});
		}
		else if (slotCount == 1)
		{
			result = this.add_have_wep_item(app, item_no, 0, new short[]
			{
				(short)plusValue,
				app.slot_param_mode[0],
				app.slot_param_lv[0]
			});
		}
		else if (slotCount == 2)
		{
			result = this.add_have_wep_item(app, item_no, 0, new short[]
			{
				(short)plusValue,
				app.slot_param_mode[0],
				app.slot_param_lv[0],
				app.slot_param_mode[1],
				app.slot_param_lv[1]
			});
		}
		else if (slotCount == 3)
		{
			result = this.add_have_wep_item(app, item_no, 0, new short[]
			{
				(short)plusValue,
				app.slot_param_mode[0],
				app.slot_param_lv[0],
				app.slot_param_mode[1],
				app.slot_param_lv[1],
				app.slot_param_mode[2],
				app.slot_param_lv[2]
			});
		}
		else if (slotCount == 4)
		{
			result = this.add_have_wep_item(app, item_no, 0, new short[]
			{
				(short)plusValue,
				app.slot_param_mode[0],
				app.slot_param_lv[0],
				app.slot_param_mode[1],
				app.slot_param_lv[1],
				app.slot_param_mode[2],
				app.slot_param_lv[2],
				app.slot_param_mode[3],
				app.slot_param_lv[3]
			});
		}
		return result;
	}

	/// <summary>
	/// Clears per-battle event flags and locks; the result phase calls this when it starts.
	/// </summary>
	private void btl_eve_work_init(gameSystem.GameLib app)
	{
		app.btl_last_flg = 0;
		app.btl_tut_flg = 0;
		app.scr_btl_sakusen_lock = 0;
		app.unipar_tenmetu_flg = 0;
		app.unipar_tenmetu_cnt = 0;
		app.gpst_disp_flg = 0;
		this.btl_que_chr_pos_ini_init(app);
		app.efe_tame_lock = 0;
		app.que_irekae_lock = 0;
	}

	/// <summary>
	/// Resets the four wait-condition slots and the battle selection state. Labels and selection
	/// indexes go to -1; counters and flags go to 0.
	/// </summary>
	private void btl_wait_jyoken_reset(gameSystem.GameLib app)
	{
		app.scr_btl_wait_idx = -1;
		int num = 0;
		while (num < 4)
		{
			app.scr_btl_wait[num] = 0;
			app.scr_btl_wait_chr[num] = 0;
			app.scr_btl_wait_dat[num] = 0;
			app.scr_btl_wait_label[num] = -1;
			num++;
		}
		app.btl_act_ring_ico = 0;
		app.btl_skl_use_select = -1;
		app.btl_chr_no_death = 0;
		app.btl_chr_one_death = 0;
		app.btl_end_chr = -1;
		app.btl_eve_target = -1;
		app.btl_menu_sel_chr = 0;
		app.btl_toki_end_ok = 0;
		app.btl_skl_exe_sel = 0;
		num = 0;
		while (num < 4)
		{
			app.toki_btl_act_ring_ico[num] = 0;
			app.toki_btl_skl_use_select[num] = -1;
			num++;
		}
	}

	/// <summary>
	/// For num ≥ 220, the result counts the filled leading party slots plus num - 220: three filled
	/// slots with num 221 gives 4. For num 210..219, it finds the slot holding character num - 210
	/// and falls back to 0 when none does. Any other num gives 0.
	/// </summary>
	private int btl_chr_idx_get(gameSystem.GameLib app, int num)
	{
		int chrIdx = 0;
		if (num >= 220)
		{
			int i = 0;
			while (i < 4)
			{
				if (app.scr_hensu[269 + i] < 0)
				{
					break;
				}
				i++;
			}
			chrIdx = i + (num - 220);
		}
		else if (num >= 210)
		{
			int chrNo = num - 210;
			for (int i = 0; i < 4; i++)
			{
				if (app.scr_hensu[269 + i] == chrNo)
				{
					chrIdx = i;
					break;
				}
			}
			if (chrIdx >= 4)
			{
				chrIdx = 0;
			}
		}
		return chrIdx;
	}

	/// <summary>
	/// Only enemy indexes, those at or above btl_ply_max, are checked. It returns 1 when that
	/// enemy's number is in non_jaaku_mon_tbl.
	/// </summary>
	private int non_jaaku_mon_chk(gameSystem.GameLib app, int idx)
	{
		int result = 0;
		if (idx >= app.btl_ply_max)
		{
			int count = gameSystem.non_jaaku_mon_tbl.Length;
			for (int i = 0; i < count; i++)
			{
				if (gameSystem.non_jaaku_mon_tbl[i] == app.btl_emy_no[idx - app.btl_ply_max])
				{
					result = 1;
					break;
				}
			}
		}
		return result;
	}

	private void skl_ran_efe_req(gameSystem.GameLib app, int wait, int tag, int atk_num, int max_atk_num)
	{
		// Effects are requested only outside auto battle and when sys_save[8] is 1.
		if (!app.btl_auto_flg && app.sys_save[8] == 1)
		{
			float size = 1f;
			int actorIdx = app.btl_act_que_tbl[0];
			app.effect_set_flg = true;
			this.efe_pos_set(app, tag, 0);
			int count = gameSystem.ran_efe_draw_tbl.Length;
			int row = 0;
			while (row < count)
			{
				if ((int)gameSystem.ran_efe_draw_tbl[row][0] == (int)app.skillIdxSta)
				{
					// Only skills below 16 or at 74 and above take their size from
					// btl_efe_size_get; the rest use size 1.
					if ((int)app.skillIdxSta < 16 || (int)app.skillIdxSta >= 74)
					{
						size = this.btl_efe_size_get(app, tag);
					}
					// When column 3 is 1, the delay is wait minus column 2. Otherwise it becomes
					// (wait - column 2) * 100 / 16, negated: wait 20 with column 2 of 4 gives
					// -100.
					if ((int)gameSystem.ran_efe_draw_tbl[row][3] == 1)
					{
						app.battle_efe_idx = (short)this.effect_request((int)gameSystem.ran_efe_draw_tbl[row][1], (int)app.efe_pos[0], (int)app.efe_pos[1], (int)app.efe_pos[2], tag + 1, wait - (int)gameSystem.ran_efe_draw_tbl[row][2], size, this.tag_pos_vec_get(app, actorIdx), this.tag_pos_vec_get(app, tag));
					}
					else
					{
						app.battle_efe_idx = (short)this.effect_request((int)gameSystem.ran_efe_draw_tbl[row][1], (int)app.efe_pos[0], (int)app.efe_pos[1], (int)app.efe_pos[2], tag + 1, (wait - (int)gameSystem.ran_efe_draw_tbl[row][2]) * 100 / 16 * -1, size, this.tag_pos_vec_get(app, actorIdx), this.tag_pos_vec_get(app, tag));
					}
					break;
				}
				row++;
			}
			// On the last hit of a multi-hit skill, an end effect is also queued, offset by adding
			// column 2 to wait.
			if (max_atk_num - 1 == atk_num)
			{
				count = gameSystem.ran_end_efe_draw_tbl.Length;
				row = 0;
				while (row < count)
				{
					if ((int)gameSystem.ran_end_efe_draw_tbl[row][0] == (int)app.skillIdxSta)
					{
						if ((int)gameSystem.ran_end_efe_draw_tbl[row][3] == 1)
						{
							app.battle_efe_idx = (short)this.effect_request((int)gameSystem.ran_end_efe_draw_tbl[row][1], (int)app.efe_pos[0], (int)app.efe_pos[1], (int)app.efe_pos[2], tag + 1, wait + (int)gameSystem.ran_end_efe_draw_tbl[row][2], this.btl_efe_size_get(app, tag), this.tag_pos_vec_get(app, actorIdx), this.tag_pos_vec_get(app, tag));
						}
						else
						{
							app.battle_efe_idx = (short)this.effect_request((int)gameSystem.ran_end_efe_draw_tbl[row][1], (int)app.efe_pos[0], (int)app.efe_pos[1], (int)app.efe_pos[2], tag + 1, (wait + (int)gameSystem.ran_end_efe_draw_tbl[row][2]) * 100 / 16 * -1, this.btl_efe_size_get(app, tag), this.tag_pos_vec_get(app, actorIdx), this.tag_pos_vec_get(app, tag));
						}
						break;
					}
					row++;
				}
			}
			app.effect_set_flg = false;
		}
	}

	private int skill_draw_dam_wait_get(gameSystem.GameLib app, int skl_idx, int wait_idx, int max)
	{
		for (int count = gameSystem.ran_dam_draw_wait.Length, row = 0; row < count; row++)
		{
			if ((int)gameSystem.ran_dam_draw_wait[row][0] == skl_idx)
			{
				// A -1 in column 1 marks a linear row: column 2 + column 3 * wait_idx. Columns 10
				// and 3 with wait_idx 2 give 16 plus wait_ofs. Other rows list one wait per hit,
				// and an index past the row's end returns 0, as does a skill with no row.
				if ((int)gameSystem.ran_dam_draw_wait[row][1] == -1)
				{
					return (int)gameSystem.ran_dam_draw_wait[row][2] + (int)gameSystem.ran_dam_draw_wait[row][3] * wait_idx + shared_data.wait_ofs;
				}
				if (gameSystem.ran_dam_draw_wait[row].Length <= 1 + wait_idx)
				{
					return 0;
				}
				return (int)gameSystem.ran_dam_draw_wait[row][1 + wait_idx] + shared_data.wait_ofs;
			}
		}
		return 0;
	}

	private int non_death_chk(gameSystem.GameLib app, int idx)
	{
		int result = 0;
		if (this.chr_soubi_chk(app, idx, 283) != 0)
		{
			result = 1;
		}
		return result;
	}

	/// <summary>
	/// Splits dam into max hits. flg 99 skips all damage work and only sets keep_snd_wait.
	/// </summary>
	private void plu_hit_dam_set(gameSystem.GameLib app, int idx, int dam, int wait, int max, int mode, int use_idx, int flg)
	{
		int baseDam = dam;
		if (flg != 99)
		{
			app.all_damage_point = 0;
		}
		int hit;
		for (hit = 0; hit < max; hit++)
		{
			if (flg != 99)
			{
				dam = baseDam;
				if (baseDam != 0)
				{
					// Mode 0 halves each hit; other modes divide by max, so 100 over 3 hits gives
					// 33 each. A nonzero base never falls below 1 per hit.
					if (mode == 0)
					{
						dam >>= 1;
					}
					else
					{
						dam /= max;
					}
					if (dam <= 0)
					{
						dam = 1;
					}
				}
				// A target whose btl_chr_def is -1 loses each hit with a roll below 5 of 100,
				// unless flg is 6.
				if (app.btl_chr_def[idx] == -1 && flg != 6 && this.srnd(app) % 100 < 5)
				{
					dam = 0;
				}
				dam = this.dam_draw_req_sub(app, idx, dam, wait + hit, flg);
				app.all_damage_point += dam * -1;
				// Characters passing non_death_chk skip the kept damage, overkill and combo
				// counts. For the rest, every nonzero hit once kept damage reaches HP adds an
				// overkill.
				if (this.non_death_chk(app, idx) == 0)
				{
					app.dam_keep_tbl[idx] += dam * -1;
					if (dam != 0)
					{
						if (app.btl_chr_hp[idx] <= app.dam_keep_tbl[idx])
						{
							app.over_kill_num[idx]++;
						}
						this.skl_combo_num_add(app, use_idx);
					}
				}
				// The draw position cycles through 0..6.
				app.dam_draw_position += 1;
				if (app.dam_draw_position >= 7)
				{
					app.dam_draw_position = 0;
				}
			}
		}
		if (flg != 99)
		{
			// The shift binds after the subtraction, giving wait + 2*(hit - 1): three hits give
			// wait + 4.
			app.keep_atk_wait = (sbyte)(wait + (hit - 1 << 1));
		}
		else
		{
			app.keep_snd_wait = (sbyte)(wait + (hit - 1 << 1));
		}
	}

	private void chr_non_draw_req(gameSystem.GameLib app, int skl_no, int chr_no)
	{
	}

	private void dam_sound_req(gameSystem.GameLib app, int skl_idx, int num, int wait)
	{
	}

	private void one_btl_mon_name_get(gameSystem.GameLib app, int tbl_idx, System.Text.StringBuilder name)
	{
		if (japan)
		{
			name.Append(gameSystem.monster_name_tbl[tbl_idx]);
		}
		else
		{
			name.Append(gameSystem.e_monster_name_tbl[tbl_idx]);
		}
	}

	/// <summary>
	/// Compacts the names of filled slots to the front of btl_mon_name. Entries past the count keep
	/// their earlier values.
	/// </summary>
	private void btl_mon_name_get(gameSystem.GameLib app, int tbl_idx)
	{
		System.Text.StringBuilder stringBuilder = new System.Text.StringBuilder();
		int nameIdx = 0;
		for (int i = 0; i < 6; i++)
		{
			if (i < 6)
			{
				int monNo = (int)app.now_monster_group_tbl[i];
				if (monNo >= 0)
				{
					stringBuilder.Length = 0;
					this.one_btl_mon_name_get(app, monNo, stringBuilder);
					app.btl_mon_name[nameIdx] = stringBuilder.ToString();
					nameIdx++;
				}
			}
		}
	}

	private void monster_skill_tbl_set(gameSystem.GameLib app, int chr_idx, int tbl_idx, int max)
	{
		int skillCount = gameSystem.skill_name_tbl.Length;
		for (int i = 0; i < max; i++)
		{
			app.btl_emy_skill[chr_idx][i] = (short)gameSystem.monster_skill_tbl[tbl_idx][i];
			// Skill ids at or above the number of skill names are stored as -1.
			if ((int)app.btl_emy_skill[chr_idx][i] >= skillCount)
			{
				app.btl_emy_skill[chr_idx][i] = -1;
			}
		}
	}

	private void now_monster_set(gameSystem.GameLib app, int tbl_idx)
	{
		sbyte keepCount = 0;
		sbyte chestRate = 10;
		sbyte rockRate = 25;
		int objCount = 0;
		int objMax = 4;
		// Rates are percentages: chest 10 and rock 25, plus 5 per counted equipment. The
		// scr_hensu[317] values 110/111 force chests to 100, and 112/113 force rocks to 100.
		chestRate += (sbyte)(5 * this.all_chr_soubi_chk(app, 254, 0));
		rockRate += (sbyte)(5 * this.all_chr_soubi_chk(app, 255, 0));
		if ((int)app.scr_hensu[317] == 110 || (int)app.scr_hensu[317] == 111)
		{
			chestRate = 100;
		}
		else if ((int)app.scr_hensu[317] == 112 || (int)app.scr_hensu[317] == 113)
		{
			rockRate = 100;
		}
		for (int slot = 0; slot < 6; slot++)
		{
			app.mst_no_keep_tbl[slot] = 0;
		}
		for (int slot = 0; slot < 6; slot++)
		{
			app.now_monster_group_tbl[slot] = -1;
			app.mon_set_area_tbl[slot] = -1;
		}
		int ofs = 0;
		// Table rows below 150 are rolled; higher rows are copied as they stand.
		if (tbl_idx < 150)
		{
			int monCount;
			if ((int)gameSystem.monster_group_tbl[tbl_idx][5] == (int)gameSystem.monster_group_tbl[tbl_idx][4])
			{
				monCount = (int)gameSystem.monster_group_tbl[tbl_idx][5];
			}
			else
			{
				// The count lies between columns 4 and 5 inclusive: 2..4 gives srnd % 3 + 2.
				monCount = this.srnd(app) % ((int)gameSystem.monster_group_tbl[tbl_idx][5] - (int)gameSystem.monster_group_tbl[tbl_idx][4] + 1) + (int)gameSystem.monster_group_tbl[tbl_idx][4];
			}
			int rareMonNo = (int)gameSystem.monster_group_tbl[tbl_idx][6];
			int work = 0;
			int rareCnt = 0;
			int i = 0;
			while (i < monCount)
			{
				// Roll bands pick a column: 0..15 gives column 0, 16..65 column 1, 66..89 column 2
				// and 90..99 column 3.
				int roll = this.srnd(app) % 100;
				if (roll < 16)
				{
					app.now_monster_group_tbl[i + ofs] = (short)gameSystem.monster_group_tbl[tbl_idx][0];
				}
				else if (roll < 66)
				{
					app.now_monster_group_tbl[i + ofs] = (short)gameSystem.monster_group_tbl[tbl_idx][1];
				}
				else if (roll < 90)
				{
					app.now_monster_group_tbl[i + ofs] = (short)gameSystem.monster_group_tbl[tbl_idx][2];
				}
				else
				{
					app.now_monster_group_tbl[i + ofs] = (short)gameSystem.monster_group_tbl[tbl_idx][3];
				}
				// A -1 pick, or a rare monster over its column 7 limit, leaves i unchanged, so the
				// slot is rolled again. mst_no_keep_tbl collects each distinct monster number
				// once, and keepCount counts them.
				if (app.now_monster_group_tbl[i + ofs] != -1)
				{
					if (rareMonNo != -1 && gameSystem.monster_group_tbl[tbl_idx][7] != -1 && rareMonNo == (int)app.now_monster_group_tbl[i + ofs])
					{
						if (rareCnt < (int)gameSystem.monster_group_tbl[tbl_idx][7])
						{
							int j;
							for (j = 0; j < 6; j++)
							{
								if (app.mst_no_keep_tbl[j] == (int)app.now_monster_group_tbl[i + ofs])
								{
									break;
								}
							}
							if (j == 6)
							{
								app.mst_no_keep_tbl[(int)keepCount++] = app.now_monster_group_tbl[i + ofs];
							}
							rareCnt++;
							i++;
						}
					}
					else
					{
						int j;
						for (j = 0; j < 6; j++)
						{
							if (app.mst_no_keep_tbl[j] == (int)app.now_monster_group_tbl[i + ofs])
							{
								break;
							}
						}
						if (j == 6)
						{
							app.mst_no_keep_tbl[(int)keepCount++] = app.now_monster_group_tbl[i + ofs];
						}
						i++;
					}
				}
				work++;
				// After more than 200 attempts, slot 0 is set to 16 and the fill stops.
				if (work > 200)
				{
					app.now_monster_group_tbl[0 + ofs] = 16;
					i++;
					break;
				}
			}
			if (i < 6 && (int)keepCount < 6)
			{
				// Chests need more than one monster unless forced. Each step down from
				// haichi_kibako_idx needs a roll of 75 or more and stops at 0: index 2 with rolls
				// 80 then 30 gives 1, then 335. A roll below 10 adds 6 more.
				if (i > 1 || chestRate == 100)
				{
					int chestIdx = this.haichi_kibako_idx(app);
					int j = 0;
					while (j < app.emy_takara_num)
					{
						if (this.srnd(app) % 100 < (int)chestRate)
						{
							work = chestIdx;
							if (chestIdx >= 0 && i < 6)
							{
								for (rareCnt = 0; rareCnt < chestIdx; rareCnt++)
								{
									if (this.srnd(app) % 100 < 75 || work == 0)
									{
										break;
									}
									work--;
								}
								work += 334;
								if (this.srnd(app) % 100 < 10)
								{
									work += 6;
								}
								app.now_monster_group_tbl[i + ofs] = (short)work;
								i++;
								keepCount++;
								objCount++;
							}
						}
						j++;
					}
				}
			}
			// Rocks follow the same step-down from 346. They also share objMax 4 with chests
			// through objCount.
			if (i < 6 && (int)keepCount < 6)
			{
				if (i > 1 || rockRate == 100)
				{
					int rockIdx = this.haichi_iwa_idx(app);
					int j = 0;
					while (j < app.emy_iwa_num)
					{
						if (this.srnd(app) % 100 < (int)rockRate && objCount < objMax)
						{
							work = rockIdx;
							if (rockIdx >= 0 && i < 6)
							{
								for (rareCnt = 0; rareCnt < rockIdx; rareCnt++)
								{
									if (this.srnd(app) % 100 < 75 || work == 0)
									{
										break;
									}
									work--;
								}
								work += 346;
								app.now_monster_group_tbl[i + ofs] = (short)work;
								i++;
								keepCount++;
								objCount++;
							}
						}
						j++;
					}
				}
			}
		}
		else
		{
			int len = gameSystem.monster_group_tbl[tbl_idx].Length;
			for (int k = 0; k < len; k++)
			{
				app.now_monster_group_tbl[k + ofs] = (short)gameSystem.monster_group_tbl[tbl_idx][k];
			}
		}
	}

	private void shoukan_mon_set(gameSystem.GameLib app, int mon_no)
	{
		string fileName = string.Format("set1_{0:D3}", 8);
		// Bytes 2..3 of the file give the parameter count as little-endian. Records begin at byte
		// 4 with paramCount four-byte little-endian values per monster: paramCount 10, monNo 3 and
		// j 2 give offset 4 + 32*4 = 132.
		int ofs = this.file_read(fileName, app.any_buff, 0, 524288);
		int paramCount = (int)(app.any_buff[3] & 255) << 8 | (int)(app.any_buff[2] & 255);
		int monNo = mon_no;
		int j;
		for (j = 0; j <= 5; j++)
		{
			// The first six fields come from monster_dat_tbl2, and the file values fill index 6
			// onward.
			app.monster_dat_tbl_uni[j] = gameSystem.monster_dat_tbl2[monNo][j];
		}
		j = 0;
		while (j < paramCount)
		{
			ofs = 4 + (monNo * paramCount + j) * 4;
			app.monster_dat_tbl_uni[6 + j] = (int)(app.any_buff[ofs + 3] & 255) << 24 | (int)(app.any_buff[ofs + 2] & 255) << 16 | (int)(app.any_buff[ofs + 1] & 255) << 8 | (int)(app.any_buff[ofs] & 255);
			j++;
		}
	}

	/// <summary>
	/// Reads the same file as shoukan_mon_set and packs filled group slots into consecutive setIdx
	/// rows. The level is taken from column 3.
	/// </summary>
	private void monster_set(gameSystem.GameLib app, int tbl_idx)
	{
		string fileName = string.Format("set1_{0:D3}", 8);
		int ofs = this.file_read(fileName, app.any_buff, 0, 524288);
		int paramCount = (int)(app.any_buff[3] & 255) << 8 | (int)(app.any_buff[2] & 255);
		int setIdx = 0;
		for (int k = 0; k < 6; k++)
		{
			int monNo = (int)app.now_monster_group_tbl[k];
			if (monNo >= 0)
			{
				int j;
				for (j = 0; j <= 5; j++)
				{
					app.monster_dat_tbl[setIdx][j] = gameSystem.monster_dat_tbl2[monNo][j];
				}
				app.btl_emy_lv[setIdx] = gameSystem.monster_dat_tbl2[monNo][3];
				j = 0;
				while (j < paramCount)
				{
					ofs = 4 + (monNo * paramCount + j) * 4;
					app.monster_dat_tbl[setIdx][j + 6] = (int)(app.any_buff[ofs + 3] & 255) << 24 | (int)(app.any_buff[ofs + 2] & 255) << 16 | (int)(app.any_buff[ofs + 1] & 255) << 8 | (int)(app.any_buff[ofs] & 255);
					j++;
				}
				setIdx++;
			}
		}
	}

	private void btl_msg_set(gameSystem.GameLib app, int sp_idx, int time)
	{
		string[] array = new string[]
		{
			string.Empty
		};
		this.btl_msg_log_set(app, string.Empty, array[sp_idx], time);
	}

	private int reflect_chk(gameSystem.GameLib app, int idx)
	{
		int result = 0;
		// Returns 0 for skills 16..73, and for command 2 with skill type 27 or 135. Otherwise it
		// returns 1 only when flag bit 8192 is set and btl_com_dat is 2.
		if (app.btl_com_dat == 2 && ((int)skill_data_tbl[(int)app.skillIdxSta][8] == 27 || (int)skill_data_tbl[(int)app.skillIdxSta][8] == 135) || ((int)app.skillIdxSta >= 16 && (int)app.skillIdxSta < 74))
		{
			return result;
		}
		if ((app.btl_chr_flg[idx] & 8192) != 0)
		{
			result = 1;
			if (app.btl_com_dat != 2)
			{
				result = 0;
			}
		}
		return result;
	}

	private void emy_draw_ptn_sub(gameSystem.GameLib app, int idx, int ptn, int ptn2, int x, int y, int flg, int kage_flg)
	{
		// Enemy models sit at cobj_data_obj[8 + enemy index]. Removing the previous offset stored
		// in kp_add_fuyuu_ofs_y before adding the new one stops the y position from drifting
		// across frames.
		float floatOfs = gameSystem.fuyuu_pos_ofs[app.sysTim % 6];
		if ((app.btl_chr_flg2[idx] & 4) != 0 && (int)app.scr_hensu[317] != 193 && (int)app.scr_hensu[317] != 181 && (int)app.scr_hensu[317] != 219)
		{
			UnityEngine.Vector3 position = GSYS.cobj_data_obj[8 + idx - app.btl_ply_max].transform.position;
			position.y -= app.kp_add_fuyuu_ofs_y[idx];
			position.y += floatOfs;
			GSYS.cobj_data_obj[8 + idx - app.btl_ply_max].transform.position = position;
			// The child object is moved by the opposite offset.
			GSYS.cobj_data_obj[KEY_DIR_30 + idx - app.btl_ply_max].transform.localPosition = new UnityEngine.Vector3(0f, -0.1f - floatOfs, 0f);
			app.kp_add_fuyuu_ofs_y[idx] = floatOfs;
		}
		// In the areas 193, 181 and 219, only the first enemy is drawn.
		if ((int)app.scr_hensu[317] != 193 && (int)app.scr_hensu[317] != 181 && (int)app.scr_hensu[317] != 219 || idx == app.btl_ply_max)
		{
			this.g3d_req(GSYS.cobj_data_obj[8 + idx - app.btl_ply_max]);
			// Animation is skipped only when data bit 2 is set, the enemy number is 340 or more,
			// and its chest has not been opened.
			if ((app.monster_dat_tbl[idx - app.btl_ply_max][5] & 2) == 0 || (int)app.btl_emy_no[idx - app.btl_ply_max] < 340 || app.kibako_open_chr_flg[idx - app.btl_ply_max])
			{
				this.btl_emy_ani_ctrl(app, idx - app.btl_ply_max, -1);
			}
		}
		app.trans_mode = 0;
	}

	private int emy_draw_rate_get(gameSystem.GameLib app, int idx)
	{
		// Returns 100 for every idx.
		int result = 100;
		return result;
	}

	private string emy_name_get(gameSystem.GameLib app, int idx)
	{
		// Delegates to emy_name_get_sub with 1 as the third argument.
		return this.emy_name_get_sub(app, idx, 1);
	}
}
