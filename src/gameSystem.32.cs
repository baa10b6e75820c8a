/*
 * Saves and loads the game state (2000 flag bytes and 4000 shorts) through a shared byte buffer,
 * and holds assorted field-map helpers: pad-switch input and drawing, automatic out-of-battle
 * healing, item icon lookup, loading and portrait drawing, and a coroutine that reloads map
 * resources across frames. game_save copies the live scr_* arrays into the mem_* copies before
 * writing them out. game_load clears both copies and refills them from the chosen slot before
 * calling load_set. coroutine_map_res_read moves through coroutine_pha 1 → 2 → 0 and yields after
 * each heavy step so that loading spreads over several frames.
 */
using System;
using System.Collections;
using System.IO;
using System.Collections.Generic;
using UnityEngine;

public partial class gameSystem {
	/// <summary>
	/// Returns the value from data_idx_save for the slot, or -1 when it is negative. Slot numbers
	/// 0..3 map straight to data index 0..3 and numbers above 3 start at 5, so the file index (2 +
	/// data_idx) is 2..5 for slots 0..3 and 7 for slot 4. Slot 3 takes a separate path: it skips
	/// the quest id, q_save, the sys_save[4] record and the kakin data.
	/// </summary>
	private int game_save(gameSystem.GameLib app, long timew, int save_no) {
		int scr_idx;
		int data_idx;
		int ret = 1;
		int[] dataidx_base = new int[]{0, 5};
		if (save_no <= 3) {
			data_idx = dataidx_base[0] + save_no;
		}
		else {
			data_idx = dataidx_base[1] + (save_no - 3 - 1);
		}
		// Restarts the play-time clock, so later elapsed time is counted from this save.
		app.startGameTime = currentTimeMillis();
		// Splits the 64-bit millisecond time into four 16-bit pieces at hensu 280..283, lowest
		// first.
		app.scr_hensu[280] = (short)(timew & 65535L);
		app.scr_hensu[281] = (short)(timew >> 16 & 65535L);
		app.scr_hensu[282] = (short)(timew >> 32 & 65535L);
		app.scr_hensu[283] = (short)(timew >> 48 & 65535L);
		// Example: 7,384,000 ms gives 7384 s, so 2 goes to hensu 284 and the leftover 184 s
		// (always 0..3599) goes to 285.
		timew /= 1000L;
		app.scr_hensu[284] = (short)(timew / 3600L);
		timew %= 3600L;
		app.scr_hensu[285] = (short)timew;
		this.sp_chr_save(app, (int)app.scr_hensu[299], (int)app.scr_hensu[300]);
		if (app.yuka_dam_ptn != -1) {
			app.scr_hensu[1083] = app.yuka_dam_posx;
			app.scr_hensu[1084] = app.yuka_dam_posy;
			app.scr_hensu[1082] = app.yuka_dam_ptn;
		}
		if (save_no != 3) {
			// The quest id is stored before the copy below so that it is part of the mem copy and
			// of the file.
			app.scr_hensu[765] = (short)this.get_now_quest(app, app.scr_flg, 0);
		}
		for (scr_idx = 0; scr_idx < 2000; scr_idx++) {
			app.mem_flg[scr_idx] = app.scr_flg[scr_idx];
		}
		for (scr_idx = 0; scr_idx < 4000; scr_idx++) {
			app.mem_hensu[scr_idx] = app.scr_hensu[scr_idx];
		}
		// For slot 3 with clr_save_flg clear, the player position and facing are written into both
		// scr and mem. This happens before the buffer is packed, so the file holds the live
		// position.
		if (save_no == 3) {
			if (app.clr_save_flg == 0) {
				app.mem_hensu[294] = (app.scr_hensu[294] = app.gchr_object_x[(int)app.plyIdx]);
				app.mem_hensu[295] = (app.scr_hensu[295] = app.gchr_object_y[(int)app.plyIdx]);
				app.mem_hensu[1110] = (app.scr_hensu[1110] = (short)app.gchr_muki[(int)app.plyIdx]);
			}
		}
		else {
			this.q_save(app, (int)app.scr_hensu[294], (int)app.scr_hensu[295], (int)app.scr_hensu[1110]);
		}
		// Layout: flag bytes fill 0..1999 and the shorts follow at offset 2000. Counting two bytes
		// per short, 2000 + 4000 × 2 fills the 10000-byte buffer exactly.
		this.data_move_byte2byte(app.any_buff, app.scr_flg, 0, 0, 2000);
		this.data_move_short2byte(app.any_buff, app.scr_hensu, 2000, 0, 4000);
		int buff_len = this.data_idx_save(app, app.any_buff, 2 + data_idx, 0, 10000);
		// Every slot except 3. sys_save[4] stores the slot number with 3 skipped, so slot 5 is
		// recorded as 4.
		if (save_no < 3 || save_no > 3) {
			if (save_no < 3) {
				app.sys_save[4] = (sbyte)save_no;
			}
			else {
				app.sys_save[4] = (sbyte)(save_no - 1);
			}
			this.data_idx_save(app, app.sys_save, 0, 0, 256);
			this.data_idx_save_short(app, app.kakin_hensu, 6, 0, app.kakin_hensu.Length);
			// kakin_point_update runs only once per change, because the flag is cleared before the
			// update.
			if (this.kakin_point_henkou) {
				this.kakin_point_henkou = false;
				this.kakin_point_update(app);
			}
		}
		else {
			// Slot 3 only marks sys_save[17] after its data write returned a positive length.
			if (save_no == 3 && buff_len > 0) {
				app.sys_save[17] = 1;
				this.data_idx_save(app, app.sys_save, 0, 0, 256);
			}
		}
		if (buff_len < 0 || ret < 0) {
			buff_len = -1;
		}
		return buff_len;
	}
	/// <summary>
	/// Mirrors game_save's slot-to-index mapping. Zeroing both arrays first means anything the file
	/// does not cover reads back as 0.
	/// </summary>
	private void game_load(gameSystem.GameLib app, int load_no) {
		int scr_idx;
		int data_idx;
		int[] dataidx_base = new int[]{0, 5};
		if (load_no <= 3) {
			data_idx = dataidx_base[0] + load_no;
		}
		else {
			data_idx = dataidx_base[1] + (load_no - 3 - 1);
		}
		for (scr_idx = 0; scr_idx < 2000; scr_idx++) {
			app.mem_flg[scr_idx] = (app.scr_flg[scr_idx] = 0);
		}
		for (scr_idx = 0; scr_idx < 4000; scr_idx++) {
			app.mem_hensu[scr_idx] = (app.scr_hensu[scr_idx] = 0);
		}
		this.data_idx_load(app, app.any_buff, 2 + data_idx, 10000);
		this.data_move_byte2byte(app.scr_flg, app.any_buff, 0, 0, 2000);
		this.data_move_byte2short(app.scr_hensu, app.any_buff, 0, 2000, 4000);
		this.get_kakin_event_flg(app);
		// Flag 29 is rebuilt from the shared crack_flg on every load and ignores the saved value.
		if (this.shared_data.crack_flg == 0) {
			app.scr_flg[29] = 0;
		}
		else {
			app.scr_flg[29] = 1;
		}
		app.scr_hensu[59] = 0;
		// The assignment inside the condition clears flag 185 first. It then becomes 2 when
		// crack_flg is nonzero, or else 1 when sys_save[KEY_DIR_18] is nonzero, and otherwise
		// stays 0.
		if ((app.scr_flg[185] = 0) == 0 && this.shared_data.crack_flg != 0) {
			app.scr_flg[185] = 2;
		}
		if (app.scr_flg[185] == 0 && app.sys_save[gameSystem.KEY_DIR_18] != 0) {
			app.scr_flg[185] = 1;
		}
		// For slot 3 the freshly loaded state is also copied into the mem arrays before
		// load_set(true).
		if (load_no < 3 || load_no > 3) {
			this.load_set(app, false);
		}
		else {
			for (scr_idx = 0; scr_idx < 2000; scr_idx++) {
				app.mem_flg[scr_idx] = app.scr_flg[scr_idx];
			}
			for (scr_idx = 0; scr_idx < 4000; scr_idx++) {
				app.mem_hensu[scr_idx] = app.scr_hensu[scr_idx];
			}
			this.load_set(app, true);
		}
		this.game_q_save_flg = 1L;
		app.bk_layer_zoom = 0f;
		app.game_load_flg = 1;
		this.trophy_data_chk(app, -1);
	}
	/// <summary>
	/// Returns 1 when the save file numbered 5 exists under mem_path, and 0 otherwise. The number 5
	/// equals 2 + 3, the file index game_save uses for slot 3.
	/// </summary>
	private int quick_save_chk(gameSystem.GameLib app) {
		int ret = 0;
		string save_path = this.mem_path + string.Format("savedata{0}", 5);
		if (File.Exists(save_path)) {
			ret = 1;
		}
		return ret;
	}
	private void cock_half_wait_init(gameSystem.GameLib app) {
		// While a direction is held (key_deg other than -1) or the iCade move key is down, the
		// wait is 0. Otherwise it starts at KEY_DIR_26 with alpha 100.
		if (this.shared_data.key_deg != -1 || this.icade_move_key_on()) {
			app.cock_half_wait = 0;
		}
		else {
			app.cock_half_wait = gameSystem.KEY_DIR_26;
			app.cock_draw_alpha = 100;
		}
	}
	/// <summary>
	/// An empty file name counts as success: it returns 1 and leaves data untouched. Otherwise it
	/// returns file_read's result for at most 524288 bytes.
	/// </summary>
	private int map_data_read(gameSystem.GameLib app, int type, int idx, sbyte[] data) {
		int data_len = -1;
		if (this.map_ptn_file_tbl[idx][type].Length > 0) {
			data_len = this.file_read(this.map_ptn_file_tbl[idx][type], data, 0, 524288);
		}
		else {
			data_len = 1;
		}
		return data_len;
	}
	/// <summary>
	/// Field 0 always gives the default rate of 10. Other fields scan row field-1 as (area number,
	/// rate) pairs and take the rate of the first pair whose area matches the player's current stop
	/// area.
	/// </summary>
	private int map_zoom_limit_chk(gameSystem.GameLib app) {
		int limit_idx;
		int limit_rate = 10;
		if (app.scr_hensu[299] != 0) {
			int nagare_no = this.map_stop_area_chk(app, (int)app.gchr_x[(int)app.plyIdx], (int)app.gchr_y[(int)app.plyIdx]);
			for (limit_idx = 0; limit_idx < this.map_zoom_limit_tbl[app.scr_hensu[299] - 1].Length; limit_idx += 2) {
				if ((int)this.map_zoom_limit_tbl[app.scr_hensu[299] - 1][limit_idx] == nagare_no) {
					limit_rate = (int)this.map_zoom_limit_tbl[app.scr_hensu[299] - 1][limit_idx + 1];
					break;
				}
			}
		}
		return limit_rate;
	}
	private void pad_chg_draw(gameSystem.GameLib app, int alpha) {
		int scale = 100;
		int move_ofx = 0;
		int move_ofy = 0;
		// During the pad_chg_wait cooldown, pattern 225 is drawn and no touch region is
		// registered.
		if (app.key_pad_chg_draw != 0) {
			if (app.pad_chg_wait > 0) {
				this.draw_ptn_sub2(app, 225, 890 + this.screen_ofx, 435 - this.screen_ofy, 50, 50, 0, alpha, 100, 0, 0, 0, 0, 0, 0);
			}
			else {
				if ((app.joy & gameSystem.key_idx_flg_tbl[35]) != 0L) {
					// While key bit 35 is held, the icon grows to 120% and shifts to stay centred.
					// Example: a half-width of 50 scales to 60, giving an offset of (50-60)/2 =
					// -5.
					scale = 120;
					int ptn_width = this.get_ptn_width(app, 224) / 2;
					int ptn_height = this.get_ptn_height(app, 224) / 2;
					move_ofx = (ptn_width - ptn_width * scale / 100) / 2;
					move_ofy = (ptn_height - ptn_height * scale / 100) / 2;
				}
				this.draw_ptn_sub2(app, 224, move_ofx + 890 + this.screen_ofx, move_ofy + 435 - this.screen_ofy, 50 * scale / 100, 50 * scale / 100, 0, alpha, 100, 0, 0, 0, 0, 0, 0);
				// The touch region keeps the unscaled half size, so it does not grow with the
				// icon.
				this.sys_key_req(35, 890 + this.screen_ofx, 435 - this.screen_ofy, this.get_ptn_width(app, 224) / 2, this.get_ptn_height(app, 224) / 2, 1, 2);
			}
		}
	}
	private void pad_chg_chk(gameSystem.GameLib app) {
		// Reacts only to a fresh press of joyTrg bit 35, with no cooldown running and no pending
		// move target (both next-position values -1).
		if (app.key_pad_chg_draw != 0 && (app.joyTrg & 34359738368L) != 0L && app.pad_chg_wait == 0 && app.ply_next_pos_x == -1 && app.ply_next_pos_y == -1) {
			this.snd_req_sub(app, 22, 1);
			this.ply_next_pos_init(app);
			GSYS.route_ctrl_init(1);
			zoom_tx = (zoom_ty = -1);
			// Toggles sys_save[28]. A value of 0 or 1 becomes sys_save[42] + 2 (for example 0 →
			// 2), and anything higher is restored from sys_save[62].
			if (app.sys_save[28] <= 1) {
				app.sys_save[28] = (sbyte)(app.sys_save[42] + 2);
			}
			else {
				app.sys_save[28] = app.sys_save[62];
			}
			// Five units of cooldown: both pad_chg_chk and pad_chg_draw check pad_chg_wait before
			// reacting again.
			app.pad_chg_wait = 5;
		}
	}
	/// <summary>
	/// Returns 1 when no party member is missing HP and 2 when HP is missing but nobody can afford
	/// a usable skill. Otherwise casters heal in turn until the party is full (returns 0) or nobody
	/// has enough SP left (returns 3). The party indices read from hensu 269..274 must be 0..5, or
	/// -1 for an empty slot, because they index the six-row use_sp_tbl.
	/// </summary>
	private int hp_auto_heal(gameSystem.GameLib app) {
		int i;
		int ret = 3;
		int hp_idx = 0;
		int total_heal_hp = 0;
		int chr_idx;
		int chr_turn;
		int suraimu_jyuumon_tbl_val;
		int suraimu_jyuumon_tbl_need;
		int multi_target_num;
		int max_hp;
		int[][] suraimu_jyuumon_tbl = new int[][]{new int[]{0}, new int[0]};
		int[,,] use_sp_tbl = new int[6, 2, 2];
		int multi_target_cnt = 0;
		int single_target_cnt = 0;
		int[] multi_chr_idx = new int[6];
		int[] single_chr_idx = new int[6];
		for (int tbl_type = 0; tbl_type < 2; tbl_type++) {
			total_heal_hp = 0;
			multi_target_cnt = 0;
			single_target_cnt = 0;
			for (hp_idx = 0; hp_idx < 6; hp_idx++) {
				// use_skill_list_set fills have_item_list with this member's usable skills. Each
				// table row is then searched against that list, and a match stores the SP cost in
				// [..,0] and the heal amount in [..,1].
				chr_idx = (int)app.scr_hensu[269 + hp_idx];
				if (chr_idx != -1) {
					this.use_skill_list_set(app, 7, chr_idx, 0);
					for (chr_turn = 0; chr_turn < suraimu_jyuumon_tbl.Length; chr_turn++) {
						for (suraimu_jyuumon_tbl_val = 0; suraimu_jyuumon_tbl_val < suraimu_jyuumon_tbl[chr_turn].Length; suraimu_jyuumon_tbl_val++) {
							for (suraimu_jyuumon_tbl_need = 0; suraimu_jyuumon_tbl_need < app.have_item_list_max; suraimu_jyuumon_tbl_need++) {
								int use_item_type = (int)app.have_item_list[suraimu_jyuumon_tbl_need];
								if (suraimu_jyuumon_tbl[chr_turn][suraimu_jyuumon_tbl_val] == use_item_type) {
									use_sp_tbl[chr_idx, chr_turn, 0] = this.ace_shouhi_sp_get(app, hp_idx, (int)this.skill_data_tbl[use_item_type][0], use_item_type);
									use_sp_tbl[chr_idx, chr_turn, 1] = this.heel_hp_damage_get(app, (int)(app.scr_hensu[498 + chr_idx] + app.scr_hensu[586 + chr_idx] + app.scr_hensu[960 + chr_idx]), use_item_type, this.btl_narabi_idx_get(app, chr_idx));
									break;
								}
							}
							if (suraimu_jyuumon_tbl_need < app.have_item_list_max) {
								break;
							}
						}
						// When the loop ran to the end of the row without a break, no skill of
						// that row was found, so both cost and amount become -1.
						if (suraimu_jyuumon_tbl_val >= suraimu_jyuumon_tbl[chr_turn].Length) {
							use_sp_tbl[chr_idx, chr_turn, 0] = -1;
							use_sp_tbl[chr_idx, chr_turn, 1] = -1;
						}
					}
					// A caster must be alive (HP above 0), must not have status bit 1024 set, and
					// must have SP (hensu 410 + index) at least equal to the cost. A row-0 skill
					// is preferred and row 1 is used only when row 0 fails.
					if (this.sint_get2(app, app.scr_hensu, 394 + chr_idx, 1115 + chr_idx) > 0 && (app.scr_hensu[864 + chr_idx] & 1024) == 0) {
						if (use_sp_tbl[chr_idx, 0, 0] >= 0 && (int)app.scr_hensu[410 + chr_idx] >= use_sp_tbl[chr_idx, 0, 0]) {
							multi_chr_idx[multi_target_cnt++] = chr_idx;
						}
						else {
							if (use_sp_tbl[chr_idx, 1, 0] >= 0 && (int)app.scr_hensu[410 + chr_idx] >= use_sp_tbl[chr_idx, 1, 0]) {
								single_chr_idx[single_target_cnt++] = chr_idx;
							}
						}
					}
					// Missing HP is max HP (parameter 8) minus current HP. The total decides the
					// early returns below.
					total_heal_hp += this.chr_para_get(app, chr_idx, 8) - this.sint_get2(app, app.scr_hensu, 394 + chr_idx, 1115 + chr_idx);
				}
			}
			if (total_heal_hp == 0 || multi_target_cnt > 0 || single_target_cnt > 0) {
				break;
			}
		}
		if (total_heal_hp == 0) {
			return 1;
		}
		if (multi_target_cnt == 0 && single_target_cnt == 0) {
			return 2;
		}
		// Bubble sort of row-0 casters by heal per SP, highest first. Example: ratios 2.0 then 3.0
		// swap to 3.0, 2.0.
		for (i = 0; i < multi_target_cnt - 1; i++) {
			for (int loop_cnt = multi_target_cnt - 1; loop_cnt > i; loop_cnt--) {
				float before = (float)use_sp_tbl[(int)multi_chr_idx[loop_cnt], 0, 1] / (float)use_sp_tbl[(int)multi_chr_idx[loop_cnt], 0, 0];
				float now = (float)use_sp_tbl[(int)multi_chr_idx[loop_cnt - 1], 0, 1] / (float)use_sp_tbl[(int)multi_chr_idx[loop_cnt - 1], 0, 0];
				if (now < before) {
					chr_idx = (int)multi_chr_idx[loop_cnt];
					multi_chr_idx[loop_cnt] = multi_chr_idx[loop_cnt - 1];
					multi_chr_idx[loop_cnt - 1] = chr_idx;
				}
			}
		}
		// Row-1 casters are sorted the other way, lowest heal per SP first.
		for (i = 0; i < single_target_cnt - 1; i++) {
			for (int loop_cnt2 = single_target_cnt - 1; loop_cnt2 > i; loop_cnt2--) {
				float before2 = (float)use_sp_tbl[(int)single_chr_idx[loop_cnt2], 1, 1] / (float)use_sp_tbl[(int)single_chr_idx[loop_cnt2], 1, 0];
				float now2 = (float)use_sp_tbl[(int)single_chr_idx[loop_cnt2 - 1], 1, 1] / (float)use_sp_tbl[(int)single_chr_idx[loop_cnt2 - 1], 1, 0];
				if (before2 < now2) {
					chr_idx = (int)single_chr_idx[loop_cnt2];
					single_chr_idx[loop_cnt2] = single_chr_idx[loop_cnt2 - 1];
					single_chr_idx[loop_cnt2 - 1] = chr_idx;
				}
			}
		}
		int multi_target_chr_idx = 0;
		// Each pass recomputes the missing HP and finds the first member who is missing some.
		// multi_target_chr_idx selects the current caster, in rotation through whichever list is
		// not empty.
		do {
			total_heal_hp = 0;
			int first_hp_chr_idx = -1;
			for (chr_idx = 0; chr_idx < 6; chr_idx++) {
				chr_turn = (int)app.scr_hensu[269 + chr_idx];
				if (chr_turn != -1) {
					int now_heal_hp = this.chr_para_get(app, chr_turn, 8) - this.sint_get2(app, app.scr_hensu, 394 + chr_turn, 1115 + chr_turn);
					total_heal_hp += now_heal_hp;
					if (now_heal_hp != 0 && first_hp_chr_idx < 0) {
						first_hp_chr_idx = chr_turn;
					}
				}
			}
			if (total_heal_hp == 0) {
				ret = 0;
				break;
			}
			suraimu_jyuumon_tbl_val = 0;
			suraimu_jyuumon_tbl_need = -1;
			multi_target_num = 0;
			int atc_type;
			if (multi_target_cnt > 0) {
				suraimu_jyuumon_tbl_need = (int)multi_chr_idx[multi_target_chr_idx];
				multi_target_num = use_sp_tbl[suraimu_jyuumon_tbl_need, 0, 0];
				suraimu_jyuumon_tbl_val = use_sp_tbl[suraimu_jyuumon_tbl_need, 0, 1];
			}
			else {
				if (single_target_cnt > 0) {
					suraimu_jyuumon_tbl_need = (int)single_chr_idx[multi_target_chr_idx];
					multi_target_num = use_sp_tbl[suraimu_jyuumon_tbl_need, 1, 0];
					suraimu_jyuumon_tbl_val = use_sp_tbl[suraimu_jyuumon_tbl_need, 1, 1];
				}
			}
			if (suraimu_jyuumon_tbl_val > 0) {
				int atc_num;
				if (multi_target_cnt > 0) {
					// A row-0 caster heals one member only: the range runs from that member's
					// party position to the next position. A row-1 caster heals positions 0 up to
					// player_num_get.
					chr_idx = this.get_party_idx(app, first_hp_chr_idx);
					atc_num = chr_idx + 1;
				}
				else {
					if (single_target_cnt > 0) {
						chr_idx = 0;
						atc_num = this.player_num_get(app);
					}
					else {
						chr_idx = (atc_num = 0);
					}
				}
				for (atc_type = chr_idx; atc_type < atc_num; atc_type++) {
					chr_turn = (int)app.scr_hensu[269 + atc_type];
					// Dead members are skipped. The max is capped at 99999, and HP is clamped
					// after adding so it never goes past the cap.
					if (this.sint_get2(app, app.scr_hensu, 394 + chr_turn, 1115 + chr_turn) > 0) {
						max_hp = this.chr_para_get(app, chr_turn, 8);
						if (max_hp > 99999) {
							max_hp = 99999;
						}
						if (this.sint_get2(app, app.scr_hensu, 394 + chr_turn, 1115 + chr_turn) < max_hp) {
							this.sint_add2(app, app.scr_hensu, 394 + chr_turn, 1115 + chr_turn, suraimu_jyuumon_tbl_val);
							if (this.sint_get2(app, app.scr_hensu, 394 + chr_turn, 1115 + chr_turn) > max_hp) {
								this.sint_set2(app, app.scr_hensu, 394 + chr_turn, 1115 + chr_turn, max_hp);
							}
						}
					}
				}
				this.Update_Counter(app, 1101, 1);
				// After paying, a caster whose SP is now below the cost leaves its list. The index
				// is moved back one so that the increment below lands on the entry that shifted
				// into this slot.
				app.scr_hensu[410 + suraimu_jyuumon_tbl_need] = (short)(app.scr_hensu[410 + suraimu_jyuumon_tbl_need] - (short)multi_target_num);
				if (app.scr_hensu[410 + suraimu_jyuumon_tbl_need] < multi_target_num) {
					if (multi_target_cnt > 0) {
						for (atc_type = multi_target_chr_idx; atc_type < multi_target_cnt - 1; atc_type++) {
							multi_chr_idx[atc_type] = multi_chr_idx[atc_type + 1];
						}
						multi_target_cnt--;
						// When the row-0 list empties, the index becomes -1, which makes the else
						// branch below restart at 0 for the row-1 list.
						if (multi_target_cnt == 0) {
							multi_target_chr_idx = -1;
						}
					}
					else {
						if (single_target_cnt > 0) {
							for (atc_type = multi_target_chr_idx; atc_type < single_target_cnt - 1; atc_type++) {
								single_chr_idx[atc_type] = single_chr_idx[atc_type + 1];
							}
							single_target_cnt--;
						}
					}
					if (multi_target_chr_idx >= 0) {
						multi_target_chr_idx--;
					}
				}
			}
			if (multi_target_chr_idx >= 0) {
				multi_target_chr_idx++;
				if (multi_target_cnt > 0) {
					if (multi_target_chr_idx >= multi_target_cnt) {
						multi_target_chr_idx = 0;
					}
				}
				else {
					if (single_target_cnt > 0 && multi_target_chr_idx >= single_target_cnt) {
						multi_target_chr_idx = 0;
					}
				}
			}
			else {
				multi_target_chr_idx = 0;
			}
		}
		while (multi_target_cnt > 0 || single_target_cnt > 0);
		return ret;
	}
	private void eat_data_init(gameSystem.GameLib app) {
		// Sets both columns of every entry to -1 and empties the list.
		for (int eat_idx = 0; eat_idx < app.eat_keep_data.GetLength(0); eat_idx++) {
			app.eat_keep_data[eat_idx, 0] = (app.eat_keep_data[eat_idx, 1] = -1);
		}
		app.eat_keep_max = 0;
	}
	private void set_eat_data(gameSystem.GameLib app, int mode, int idx) {
		// Appends a (mode, idx) pair. Once the table is full, further pairs are dropped without
		// notice.
		if (app.eat_keep_max < app.eat_keep_data.GetLength(0)) {
			app.eat_keep_data[app.eat_keep_max, 0] = mode;
			app.eat_keep_data[app.eat_keep_max, 1] = idx;
			app.eat_keep_max++;
		}
	}
	/// <summary>
	/// Each table row is (pattern, start, end) with the end excluded. Example: item 75 falls in
	/// [60, 90) and gives 152. Items below 0 or from 344 up return -1.
	/// </summary>
	private int get_item_icon(int item_no) {
		int icon_ptn = -1;
		int[][] icon_tbl = new int[][]{new int[]{98, 0, 60}, new int[]{152, 60, 90}, new int[]{153, 90, 120}, new int[]{154, 120, 150}, new int[]{155, 150, 180}, new int[]{120, 180, 240}, new int[]{122, 240, 271}, new int[]{123, 271, 300}, new int[]{121, 300, 344}};
		for (int loop_cnt = 0; loop_cnt < icon_tbl.Length; loop_cnt++) {
			if (item_no >= icon_tbl[loop_cnt][1] && item_no < icon_tbl[loop_cnt][2]) {
				icon_ptn = icon_tbl[loop_cnt][0];
				break;
			}
		}
		return icon_ptn;
	}
	/// <summary>
	/// Returns 1 only when the character's value in all four blocks, which start 8 apart at 896, is
	/// 98 or more. Any lower value returns 0.
	/// </summary>
	private int all_zoku_max_chk(gameSystem.GameLib app, int chr) {
		int ret = 1;
		int[] zoku_tbl = new int[]{896, 904, 912, 920};
		for (int tbl_idx = 0; tbl_idx < zoku_tbl.Length; tbl_idx++) {
			if (app.scr_hensu[zoku_tbl[tbl_idx] + chr] < 98) {
				ret = 0;
				break;
			}
		}
		return ret;
	}
	private void draw_now_loading(gameSystem.GameLib app, int time, int alpha) {
		// The style is picked once from the clock's seconds and then kept while now_loading_type
		// stays nonzero. Example: second 47 → 4 % 3 + 1 = 2.
		if (app.now_loading_type == 0) {
			app.now_loading_type = (byte)(System.DateTime.Now.Second / 10 % 3 + 1);
		}
		this.draw_ptn_sub2(app, 382, 685, 608 + this.screen_ofy, 100, 100, 0, alpha, 100, 0, 0, 0, 0, 0, 0);
		// Style 1 jitters 5 px sideways on odd frames, style 2 jitters 5 px vertically, and style
		// 3 passes time % 8 × 45 (0..315 in steps of 45) in the second-to-last argument.
		if (app.now_loading_type == 1) {
			this.draw_ptn_sub2(app, 363, 580 - (time & 1) * 5, 610 + this.screen_ofy - 70 + 10, 100, 100, 0, 100, 100, 0, 0, 0, 0, 0, 0);
		}
		else {
			if (app.now_loading_type == 2) {
				this.draw_ptn_sub2(app, 363, 580, 610 + this.screen_ofy - 70 + 10 - (time & 1) * 5, 100, 100, 0, 100, 100, 0, 0, 0, 0, 0, 0);
			}
			else {
				this.draw_ptn_sub2(app, 363, 580, 610 + this.screen_ofy - 70, 100, 100, 0, 100, 100, 0, 0, 0, 0, time % 8 * 45, 0);
			}
		}
	}
	/// <summary>
	/// Draws the base portrait, then overlays a face part and a mouth part. Each part is the base
	/// pattern plus an offset from face_ptn_ofs_tbl and sits at an offset from
	/// face_pos_tbl[bup_chr].
	/// </summary>
	private void msg_bup_draw(gameSystem.GameLib app, int x, int y, int bup_chr, int base_ptn, int face_type, int mouth_type, int tere_type, int bup_cnt, int rgb_alpha) {
		this.draw_ptn_sub2(app, base_ptn, x, y, 100, 100, 0, 100, rgb_alpha, 0, 0, 0, 0, 0, 0);
		int face_ptn = -1;
		int mouth_ptn = -1;
		// With tere_type set, the face comes from entries 30 + face_type, and face_type 0 is
		// allowed. Otherwise face_type 0 means no face part and values from 1 use entries 0
		// onward. Mouth parts use entries 15 onward.
		if (tere_type != 0) {
			face_ptn = base_ptn + (int)this.face_ptn_ofs_tbl[30 + face_type];
		}
		else {
			if (face_type > 0) {
				face_ptn = base_ptn + (int)this.face_ptn_ofs_tbl[0 + (face_type - 1)];
			}
		}
		if (face_ptn >= 0) {
			int face_x;
			int face_y;
			if (this.shared_data.sprite_hanten_flg == 1) {
				// When sprites are mirrored, the offset is measured from the base's right edge.
				// Example: base width 200, offset 40 and part width 30 put the part at x + 130.
				face_x = x + this.get_ptn_width(app, base_ptn) - (int)this.face_pos_tbl[bup_chr][0] - this.get_ptn_width(app, face_ptn);
			}
			else {
				face_x = x + (int)this.face_pos_tbl[bup_chr][0];
			}
			face_y = y + (int)this.face_pos_tbl[bup_chr][1];
			this.draw_ptn_sub2(app, face_ptn, face_x, face_y, 100, 100, 0, 100, rgb_alpha, 0, 0, 0, 0, 0, 0);
		}
		if (mouth_type > 0) {
			mouth_ptn = base_ptn + (int)this.face_ptn_ofs_tbl[15 + (mouth_type - 1)];
		}
		if (mouth_ptn >= 0) {
			int mouth_x;
			int mouth_y;
			if (this.shared_data.sprite_hanten_flg == 1) {
				mouth_x = x + this.get_ptn_width(app, base_ptn) - (int)this.face_pos_tbl[bup_chr][2] - this.get_ptn_width(app, mouth_ptn);
			}
			else {
				mouth_x = x + (int)this.face_pos_tbl[bup_chr][2];
			}
			mouth_y = y + (int)this.face_pos_tbl[bup_chr][3];
			this.draw_ptn_sub2(app, mouth_ptn, mouth_x, mouth_y, 100, 100, 0, 100, rgb_alpha, 0, 0, 0, 0, 0, 0);
		}
	}
	public IEnumerator coroutine_map_res_read(gameSystem.GameLib app) {
		// Waits frame by frame until both interstitial flags are clear before any loading starts.
		if (this.admob_show_interstitial_flg != 0 || this.cb_show_interstitial_flg != 0) {
			for (; ; ) {
				if (this.admob_show_interstitial_flg == 0 && this.cb_show_interstitial_flg == 0) {
					break;
				}
				yield return 0;
			}
		}
		// Each step is followed by a collection pass, an unload of unused assets and a one-frame
		// yield, to keep memory and frame time down between heavy loads.
		GC.Collect();
		GC.WaitForPendingFinalizers();
		GC.Collect();
		Resources.UnloadUnusedAssets();
		yield return 0;
		// Phase 1 reloads map graphics. Map-specific data is rebuilt only when the field or place
		// in hensu 299/300 differs from the one already loaded.
		if (this.coroutine_pha == 1) {
			if (app.fldNum != (int)app.scr_hensu[299] || app.plaNum != (int)app.scr_hensu[300]) {
				if (app.scr_hensu[299] == 0) {
					// The rounding-up division gives the number of 60 px cells needed to cover the
					// screen. Example: width 1000 gives 1059 / 60 = 17.
					app.map_put_size_x = (short)((this.screen_width + 59) / 60);
					app.map_put_size_y = (short)((this.screen_height + 59) / 60);
					app.map_cel_size = 60;
					app.map_cel_line_x = (short)((this.screen_width + 59) / 60);
					app.mini_map_put_size_x = 24;
					app.mini_map_put_size_y = 24;
				}
				else {
					app.map_put_size_x = (short)((this.screen_width + 59) / 60);
					app.map_put_size_y = (short)((this.screen_height + 59) / 60);
					app.map_cel_size = 60;
					app.map_cel_line_x = (short)((this.screen_width + 59) / 60);
					app.mini_map_put_size_x = 48;
					app.mini_map_put_size_y = 48;
				}
				this.mov_yuka_chk_init(app);
				app.enco_chk_flg = 0;
				this.gctrl_map_png_set(app, (int)app.scr_hensu[299], (int)app.scr_hensu[300]);
				GC.Collect();
				GC.WaitForPendingFinalizers();
				GC.Collect();
				Resources.UnloadUnusedAssets();
				yield return 0;
				this.map_emy_tbl_get(app, (int)app.scr_hensu[299], (int)app.scr_hensu[300]);
				// fldNum and plaNum are updated only after loading, so the comparison above can
				// tell whether the next call must reload.
				app.fldNum = (sbyte)app.scr_hensu[299];
				app.plaNum = (sbyte)app.scr_hensu[300];
				GC.Collect();
				GC.WaitForPendingFinalizers();
				GC.Collect();
				Resources.UnloadUnusedAssets();
				yield return 0;
				if (app.scr_hensu[299] == 0) {
					this.char_font_set(app, 32);
				}
				else {
					this.char_font_set(app, 64);
				}
				app.map_op_del_flg = false;
			}
			else {
				// Even when the map is unchanged, fonts are rebuilt if map_op_del_flg was set.
				if (app.map_op_del_flg) {
					if (app.scr_hensu[299] == 0) {
						this.char_font_set(app, 32);
					}
					else {
						this.char_font_set(app, 64);
					}
					app.map_op_del_flg = false;
				}
			}
			GC.Collect();
			GC.WaitForPendingFinalizers();
			GC.Collect();
			Resources.UnloadUnusedAssets();
			yield return 0;
			this.image_ptn_set_name_png(app, "set", 0, null, -1, 2, 120);
			GC.Collect();
			GC.WaitForPendingFinalizers();
			GC.Collect();
			Resources.UnloadUnusedAssets();
			yield return 0;
			this.image_ptn_set_name_png(app, "set1", 12, null, -1, 20, 120);
			GC.Collect();
			GC.WaitForPendingFinalizers();
			GC.Collect();
			Resources.UnloadUnusedAssets();
			yield return 0;
			this.map_chr_img_set2(app, (int)app.scr_hensu[299]);
			GC.Collect();
			GC.WaitForPendingFinalizers();
			GC.Collect();
			Resources.UnloadUnusedAssets();
			yield return 0;
		}
		this.coroutine_pha = 2;
		// The map number packs field × 4 + place. Example: field 2, place 1 gives 9.
		app.mapNum = (int)(app.scr_hensu[299] << 2) + app.scr_hensu[300];
		this.gctrl_gchr_init(app);
		this.gchr_init(app);
		GC.Collect();
		GC.WaitForPendingFinalizers();
		GC.Collect();
		Resources.UnloadUnusedAssets();
		yield return 0;
		// Script data is the common file _000 followed by the file for field + 1. The second read
		// is placed at the end of the first, and the total length is passed to scr_init. The
		// prefix depends on the japan setting.
		string buff = string.Format("{0}_{1:D3}", gameSystem.japan ? "mstr" : "emstr", 0);
		int scr_size = this.file_read(buff, app.scr_data, 0, app.scr_data.Length);
		GC.Collect();
		GC.WaitForPendingFinalizers();
		GC.Collect();
		Resources.UnloadUnusedAssets();
		yield return 0;
		buff = string.Format("{0}_{1:D3}", gameSystem.japan ? "mstr" : "emstr", app.scr_hensu[299] + 1);
		scr_size += this.file_read(buff, app.scr_data, scr_size, app.scr_data.Length);
		this.scr_init(app, 0, scr_size);
		app.scr_hensu[0] = 3;
		this.effect_work_init();
		app.air_ship_ofy = 0;
		app.air_ship_addy = 0;
		// Flag 62 is handled only on field 0: it is cleared, the airship offset is set to 96 and
		// the type goes into flag 37. If flag 53 is 3, effect 11 plays and flag 53 is reset.
		if (app.scr_flg[62] != 0 && app.scr_hensu[299] == 0) {
			app.air_ship_ofy = 96;
			app.scr_flg[62] = 0;
			app.scr_flg[37] = (sbyte)this.airship_typ_get(app);
			app.scr_flg[58] = 0;
			if (app.scr_flg[53] == 3) {
				this.efe_set(app, 11, 4, 480, 320, 0);
				app.scr_flg[53] = 0;
			}
		}
		if (app.continue_flg != 0) {
			if (app.scr_flg[37] == 2) {
				app.air_ship_ofy = 96;
			}
			if (app.scr_flg[60] != 0) {
				app.map_name_cancel = 1;
			}
		}
		GC.Collect();
		GC.WaitForPendingFinalizers();
		GC.Collect();
		Resources.UnloadUnusedAssets();
		yield return 0;
		if (app.continue_flg == 0) {
			// On a fresh entry (not a continue), hensu 100..119 are cleared. When
			// niku_reset_cancel_flg is set, the first two are kept.
			for (int loadno = 0; loadno < 20; loadno++) {
				if (app.niku_reset_cancel_flg == 0 || loadno >= 2) {
					app.scr_hensu[100 + loadno] = 0;
				}
			}
			app.encounter_init_flg = 1;
			app.scr_hensu[763] = 0;
			this.sp_chr_init(app);
		}
		else {
			// On continue, hensu 310 gets a random value 1..4 only if both 310 and 1094 are 0 and
			// hensu 1106 is in 0..3.
			if (app.scr_hensu[310] == 0 && app.scr_hensu[1094] == 0 && app.scr_hensu[1106] >= 0 && (int)(app.scr_hensu[1106] + 1) < 5) {
				app.scr_hensu[310] = (short)(this.srnd(app) % 4 + 1);
			}
		}
		GC.Collect();
		GC.WaitForPendingFinalizers();
		GC.Collect();
		Resources.UnloadUnusedAssets();
		yield return 0;
		app.scr_hensu[261] = 0;
		app.mnuFlg = 0;
		app.selMnu = 0;
		app.map_rewrite_flg = 1;
		app.joy_wait = 8L;
		app.map_effect_mode = 0;
		app.null_parts_map_num = (short)app.scr_hensu[299];
		int mapidx = (int)app.scr_hensu[300];
		app.OldmapNum = app.mapNum;
		// Only the low four bits of the place number pick the map tables.
		mapidx &= 15;
		this.gctrl_map_ptn_tbl_get(app, (int)app.scr_hensu[299], mapidx);
		this.map_ex_ptn_tbl_get(app, (int)app.scr_hensu[299], mapidx);
		app.scr_min_x = (app.scr_min_y = 0);
		// Scroll limits are in pixels: 60 per map cell.
		app.scr_max_x = (int)app.map_size_x * 60;
		app.scr_max_y = (int)app.map_size_y * 60;
		GC.Collect();
		GC.WaitForPendingFinalizers();
		GC.Collect();
		Resources.UnloadUnusedAssets();
		yield return 0;
		if (app.scr_hensu[290] == 0) {
			this.gctrl_v2_scr_data_set(app, 0, app.scr_hensu[1435], 0, 0, (short)((this.screen_width + 59) / 60), (short)((this.screen_height + 59) / 60), this.screen_width, this.screen_height);
			this.gctrl_v2_scr_stop_set(app, 0, app.scr_min_x, app.scr_min_y, app.scr_max_x, app.scr_max_y);
		}
		else {
			// A nonzero hensu 290 splits the screen into two half-width views. Each gets half the
			// cell columns rounded up, for example 17 → 9, and both share the same scroll limits.
			this.v2_scr_cnt_set(app, 1);
			this.gctrl_v2_scr_data_set(app, 0, 0, 0, 0, (((short)((this.screen_width + 59) / 60) + 1) / 2), (short)((this.screen_height + 59) / 60), this.screen_width / 2, this.screen_height);
			this.gctrl_v2_scr_stop_set(app, 0, app.scr_min_x, app.scr_min_y, app.scr_max_x, app.scr_max_y);
			this.gctrl_v2_scr_data_set(app, 1, 1, this.screen_width / 2, 0, (((short)((this.screen_width + 59) / 60) + 1) / 2), (short)((this.screen_height + 59) / 60), this.screen_width / 2, this.screen_height);
			this.gctrl_v2_scr_stop_set(app, 1, app.scr_min_x, app.scr_min_y, app.scr_max_x, app.scr_max_y);
		}
		this.gctrl_v2_scr_push(app, 0);
		this.gctrl_map_height_get(app, (int)app.scr_hensu[299], mapidx);
		GC.Collect();
		GC.WaitForPendingFinalizers();
		GC.Collect();
		Resources.UnloadUnusedAssets();
		yield return 0;
		this.gctrl_map_stop_get(app, (int)app.scr_hensu[299], mapidx);
		this.gctrl_map_worp_get(app, (int)app.scr_hensu[299], mapidx);
		app.map_scroll_hosei_flg = 1;
		// Flag 59 is derived from flag 60 (0 → 0, 1 → 1, anything else → 3). Flag 60 is then
		// cleared.
		if (app.scr_flg[60] == 0) {
			app.scr_flg[59] = 0;
		}
		else {
			if (app.scr_flg[60] == 1) {
				app.scr_flg[59] = 1;
			}
			else {
				app.scr_flg[59] = 3;
			}
			app.scr_flg[60] = 0;
		}
		GC.Collect();
		GC.WaitForPendingFinalizers();
		GC.Collect();
		Resources.UnloadUnusedAssets();
		yield return 0;
		app.scr_btl_field = -1;
		this.map_name_chk(app, (int)app.scr_hensu[260]);
		if (app.scr_flg[53] >= 2) {
			this.efe_set(app, 11, 4, 480, 320, 0);
			app.scr_flg[53] = 0;
		}
		// hensu 268 is reset unless the first escape-table entry for map-name index hensu 260 is
		// 9999.
		if ((int)this.map_escape_tbl[(int)app.scr_hensu[260]][0] != 9999) {
			app.scr_hensu[268] = 0;
		}
		app.niku_reset_cancel_flg = 0;
		this.btl_wait_jyoken_reset(app);
		this.btl_eve_work_init(app);
		this.cock_half_wait_init(app);
		this.map_top_obj_init(app);
		// Phase 0 marks the load as finished. hensu 1094 and 1096 are clamped so they are never
		// negative.
		this.coroutine_pha = 0;
		GC.Collect();
		GC.WaitForPendingFinalizers();
		GC.Collect();
		Resources.UnloadUnusedAssets();
		if (app.scr_hensu[1094] < 0) {
			app.scr_hensu[1094] = 0;
		}
		if (app.scr_hensu[1096] < 0) {
			app.scr_hensu[1096] = 0;
		}
		yield break;
	}
}
