// *************************************************
//		 ゲームシステム　戦闘開始モジュール
// -------------------------------------------------
using UnityEngine;

public partial class gameSystem
{
	/// <summary>
	/// Puts every piece of per-battle state in app back to its starting value, and runs before any
	/// combatant is added with btl_chr_make. Per-slot arrays are cleared first, then the fixed-size
	/// tables, then the scalar counters and flags. When app.btl_retry_flg is nonzero, some state is
	/// kept: the kept treasure tables, lboss_gokou_id, btl_efe_obj_id_tag, and sensei_flg and
	/// fuiuchi_flg.
	/// </summary>
	private void btl_init(GameLib app)
	{
		int		i;
		int		j;

		// Every combatant slot gets neutral values: 0 for stats and counters, and -1 for pattern,
		// target and pattern-change fields. btl_chr_pos_set later skips entries whose btl_chr_ptn
		// is still -1, and btl_chr_clear runs for each slot partway through these resets.
		for (i = 0; i < KEY_DIR_SC_UP; i++) {
			app.btl_chr_ptn[i] = -1;
			app.btl_chr_hp_max[i] = 0;
			app.btl_chr_hp[i] = 0;		
			app.btl_chr_hp_write[i] = 0;
			app.btl_chr_sp[i] = 0;
			app.btl_chr_sp_write[i] = 0;
			app.btl_chr_sp_max[i] = 0;
			app.btl_chr_str[i] = 0;
			app.btl_chr_str2[i] = 0;
			app.btl_chr_atk2[i] = 0;
			app.btl_chr_def[i] = 0;
			app.btl_chr_def2[i] = 0;
			app.btl_chr_agl[i] = 0;
			app.btl_chr_agl2[i] = 0;
			app.btl_chr_mnd[i] = 0;
			app.btl_chr_mnd2[i] = 0;
			app.btl_chr_mdef[i] = 0;
			app.btl_chr_mdef2[i] = 0;
			app.btl_chr_str_keep[i] = 0;
			app.btl_chr_def_keep[i] = 0;
			app.btl_chr_mnd_keep[i] = 0;
			app.btl_chr_mdef_keep[i] = 0;
			app.btl_chr_agl_keep[i] = 0;
			app.btl_chr_stat[i] = 0;
			app.btl_chr_size[i] = 0;
			app.btl_chr_area[i] = 0;
			app.btl_chr_pos[i] = 0;
			app.brave_target_idx[i] = -1;
			app.btl_chr_ptn_chg[i] = -1;
			app.btl_act_que_time_cnt[i] = 0;
			app.btl_act_que_tbl[i] = 0;
			app.btl_chr_turn[i] = 0;
			app.btl_ref_draw_time[i] = 0;
			app.btl_chr_vector[i] = 0;
			app.over_kill_num[i] = 0;
			app.renkei_atk_chr_idx[i] = 0;
			app.btl_chr_lv[i] = 0;
			app.skl_count[i] = 0;
			app.btl_chr_ptn_chg_req[i] = -1;
			btl_chr_clear(app, i);
			app.btl_chr_flg2[i] = 0;
			app.btl_chr_flg3[i] = 0;
			app.nor_atk_hit_flg[i] = false;
			app.nor_atk_cri_flg[i] = false;
			app.renkei_atk_hit_flg[i] = false;
			app.renkei_atk_clr_flg[i] = false;
			app.action_two_flg[i] = false;
			app.buki_kouka_chk_flg[i] = false;
			app.btl_chr_drain_damage[i] = 0;
			app.btl_chr_stat_chg_flg[i] = 0;
			app.btl_chr_rijene_per[i] = 0;
			app.btl_chr_mrijene_per[i] = 0;
			// The three colour channels start at 1.0. btl_chr_make passes exactly these three
			// values to g3d_col_set_chr, with an alpha of 1.0, when it loads an enemy model.
			app.btl_chr_col[i, 0] = 1.0f;
			app.btl_chr_col[i, 1] = 1.0f;
			app.btl_chr_col[i, 2] = 1.0f;
			app.btl_chr_nor_atk_plus[i] = 0;
			app.btl_up_damage[i] = 0;
		}
		for (i = 0; i < 8; i++) {
			app.btl_efe_obj_id[i] = null;
			app.btl_efe_obj_id_ijou[i] = null;
		}
		for (i = 0; i < 4; i++) {
			app.lvup_cnt[0][i] = 0;
			app.lvup_cnt[1][i] = 0;
			app.lvup_cnt[2][i] = 0;
			app.lvup_ani[0][i] = 0;
			app.lvup_ani[1][i] = 0;
			app.lvup_ani[2][i] = 0;
			// Copies scr_hensu[269] to scr_hensu[272]. The rest of this file reads scr_hensu[269 +
			// slot] as the per-slot index into the party member tables in scr_hensu.
			app.keep_chr_narabi[i] = (sbyte)app.scr_hensu[269 + i];
			app.btl_chr_ofs_y[i] = 0;
			app.btl_chr_ofs_x[i] = 0;
			app.btl_chr_ptn_cancel_cnt[i] = 0;
			app.death_dam_req_flg[i] = false;
			app.brain_action_time[i] = 0;
			app.auto_brain_hosei_chk[i] = 0;
			app.kabaware_chr_idx[i] = 0;
		}
		// The six-entry tables cover enemy-side slots. The btl_emy_skill entries start at -120
		// rather than 0 or -1.
		for (i = 0; i < 6; i++) {
			app.btl_emy_skill[i][0] = -120;
			app.btl_emy_skill[i][1] = -120;
			app.btl_emy_skill[i][2] = -120;
			app.btl_emy_skill[i][3] = -120;
			app.btl_emy_skill[i][4] = -120;
			app.btl_mst_skl_tbl_no[i] = 0;
			app.emy_req_use_item[i] = -1;
			app.btl_chr_death_turn[i] = 0;
			app.skill_fore_use_flg[i] = 0;
			app.hokaku_chr_idx[i] = -1;
			app.tag_lock_idx[i] = -1;
			app.btl_emy_atk_tag[i] = 0;
			app.takara_spd[i] = 0;
			app.takara_item_idx[i] = -1;
			app.takara_kara_flg[i] = false;
			app.dam_bar_write_flg[i] = false;
			app.steal_end_chk[i][0] = false;
			app.steal_end_chk[i][1] = false;
			app.steal_end_chk[i][2] = false;
			app.kibako_open_chr_flg[i] = false;
			app.btl_mon_name[i] = "";
			app.stat_icon_draw_time[i] = 0;
			app.tokkou_exec_idx[i] = -1;
			app.btl_efe_obj_id_emy[i] = null;

			// On a fresh battle the kept treasure tables are reset to -1 and false. On a retry
			// they survive, except that any entry holding 333 or 342 is replaced with 0.
			if (app.btl_retry_flg == 0) {
				app.takara_item_idx_kp[i] = -1;
				app.takara_kara_flg_kp[i] = false;
			} else {
				if (app.takara_item_idx_kp[i] == 333 || app.takara_item_idx_kp[i] == 342)	app.takara_item_idx_kp[i] = 0;
			}
		}
		for (i = 0; i < 9; i++) {
			app.area_emy_idx_tbl[i] = -1;
		}
		for (i = 0; i < KEY_DIR_6; i++) {
			app.btbg_act_koma[i] = 0;
		}

		// The references are dropped here only on a fresh battle, and their objects are not
		// destroyed. btl_chr_img_init is where these same objects are destroyed before being
		// nulled.
		if (app.btl_retry_flg == 0) {
			app.lboss_gokou_id = null;
			for (i = 0; i < 10; i++) app.btl_efe_obj_id_tag[i] = null;
		}

		for (i = 0; i < KEY_DIR_6; i++) {
			for (j = 0; j < 6; j++) {
				app.btl_mon_ev_cnt[j][i] = 0;
				app.btl_mon_ev_chk[j][i] = false;
			}
		}
		get_skill_tbl_clear(app);
		for (j = 0; j < KEY_DIR_8; j++) {
			for (i = 0; i < 6; i++) {
				app.monster_dat_tbl[i][j] = 0;
			}
		}
		// Each of the 900 damage-request rows gets columns 0, 3 and 6 set to -1 and the other
		// listed columns set to 0. Each btl_dam_moji row holds six three-field entries: two -1
		// fields followed by a 0.
		for (i = 0; i < 900; i++) {
			app.req_dam_tbl[i][0] = -1;
			app.req_dam_tbl_num[i] = 0;
			app.req_dam_tbl[i][2] = 0;
			app.req_dam_tbl[i][3] = -1;
			app.req_dam_tbl[i][6] = -1;
			app.req_dam_tbl[i][4] = 0;
			app.req_dam_tbl[i][5] = 0;
			app.req_dam_tbl[i][7] = 0;
			app.btl_tag_set_tbl[i] = -1;
			for (j = 0; j < 6; j++) {
				app.btl_dam_moji[i][j][0] = -1;
				app.btl_dam_moji[i][j][1] = -1;
				app.btl_dam_moji[i][j][2] = 0;
			}
		}
		// Each animation-request slot gets a fresh ObjAniReq with obj_idx -1 and an empty name.
		// btl_chr_img_init sets these slots back to null, so btl_init must run again before
		// anything reads their fields.
		for (i = 0; i < KEY_DIR_8; i++) {
			app.btl_obj_ani_req[i] = null;
			app.btl_obj_ani_req[i] = new ObjAniReq();
			app.btl_obj_ani_req[i].obj_idx = -1;
			app.btl_obj_ani_req[i].mode = 0;
			app.btl_obj_ani_req[i].wait = 0;
			app.btl_obj_ani_req[i].fade_time = 0f;
			app.btl_obj_ani_req[i].ani_name = "";
			app.obj_ani_end_req_dat[i, 0] = -1;
			app.obj_ani_end_req_dat[i, 1] = 0;
			app.obj_ani_end_req_name[i] = "";
			app.chr_ani_end_req[i, 0] = -1;
			app.chr_ani_end_req[i, 1] = 0;
			app.chr_ani_end_req[i, 2] = 0;
		}
		// The alpha, colour and scale request tables use -1 in every field, each over KEY_DIR_16
		// rows.
		for (i = 0; i < KEY_DIR_16; i++) {
			for (j = 0; j < 5; j++) {
				app.btl_chr_alpha_req[i, j] = -1;
			}
		}
		for (i = 0; i < KEY_DIR_16; i++) {
			for (j = 0; j < 7; j++) {
				app.btl_chr_color_req[i, j] = -1;
			}
		}
		for (i = 0; i < KEY_DIR_16; i++) {
			for (j = 0; j < 6; j++) {
				app.btl_chr_scale_req[i, j] = -1;
			}
		}
		for (i = 0; i < 10; i++) {
			app.draw_2d_req_efe_tbl[i][0] = -1;
			app.draw_2d_req_efe_tbl[i][1] = -1;
			app.draw_2d_req_efe_tbl[i][2] = -1;
			app.draw_2d_req_efe_tbl[i][3] = 0;
		}
		// The movement/roll request, message log and effect resets run after the tables are
		// cleared.
		mov_rol_req_reset(app);
		btl_msg_log_clear(app);
		efe_all_reset(0, 0);
		app.req_sound[0] = -1;
		app.req_sound[1] = 0;
		app.btl_ply_max = 0;
		app.btl_emy_max = 0;
		app.btl_chr_max = 0;
		app.btl_mst_max = 0;
		app.btl_chr_death = 0;
		app.btl_ply_death = 0;
		app.btlemyTime = 0;
		app.btlaniTime = 0;
		app.btldeathTime = 0;
		app.btl_moji_flg = 0;
		// A few counters start at non-zero values: btl_act_stn_time at 1, atk_dam_late at 1, and
		// draw_req_alpha at 100 further down.
		app.btl_act_stn_time = 1;
		app.btl_damage_point = 0;
		app.forward_cnt = 0;
		app.back_cnt = 0;
		app.other_flg = 0;
		app.Attack_Target = 0;
		app.get_item_cnt = 0;
		app.efe_draw_flg = 0;
		app.battle_efe_idx = -1;
		app.moji_time = 0;
		app.dam_ani_time = 0;
		app.loop_exp_point = 0;
		app.rare_percentage_up = 0;
		shared_data.alpha_mode = 0;
		app.dam_draw_position = 0;
		app.reflect_cnt = 0;
		app.reflect_cnt_keep = 0;
		app.btl_get_exp = 0;
		app.btl_get_gold = 0;
		app.btl_get_skill_point = 0;
		app.btl_get_exp_bonus = app.btl_get_gold_bonus = app.btl_get_skill_point_bonus = 0;
		app.keep_get_sp = 0;
		app.skl_combo_num = 0;
		app.skl_combo_draw_num = app.skl_combo_draw_num_sub = 0;
		app.double_atk_death_time =  -1;
		app.atk_dam_late = 1;
		app.result_wait = 0;
		app.get_item_wait = 0;
		app.kakuri_chr_idx = 0;
		app.btl_warp_flg = 0;
		app.btl_all_trun = 0;
		app.use_zoku_max = 0;
		shared_data.btl_scr_ofs_x = shared_data.btl_scr_ofs_spd = shared_data.btl_scr_ofs_x_sub = 0;
		app.btl_scr_mode = 0;
		app.keep_bgm_wait = 0;
		app.get_bskill_num =  -1;
		app.snd_set_idx_max = app.dam_req_idx_max = app.tag_set_idx_max = 0;
		app.draw_req_alpha = 100;
		app.skl_combo_draw_num_max = 0;
		app.result_phase = 0;
		app.takara_op_ani_wait = 0;
		app.takara_op_end = false;
		app.btl_menu_flg = false;
		app.btl_esc_flg = false;
		app.btl_all_esc_flg = false;
		app.btl_end_flg = false;
		app.back_draw = false;
		app.ncall_flg = false;
		shared_data.back_shake = 0;
		app.attack_hit_flg = false;
		app.draw_dam_num_chk = false;
		// battle_flg is the only flag in this block set to true; every other boolean here starts
		// false.
		app.battle_flg = true;
		app.btl_auto_flg = app.btl_auto_flg_keep = false;
		app.battle_end_flg = false;
		shared_data.now_effect_draw_flg = 0;
		app.chr_move_flg = false;
		app.flash_req_flg = false;
		app.btl_ranaway_flg = false;
		app.btl_auto_flg_chg_chk_flg = false;
		app.kaiwa_flg = false;
		app.auto_moji_non_kasoku_flg = false;
		// sensei_flg and fuiuchi_flg are kept on a retry and cleared only when a new battle
		// starts.
		if (app.btl_retry_flg == 0) {
			app.sensei_flg = app.fuiuchi_flg = false;
		}
		app.kakuri_chk_flg = false;
		app.act_chr_flg = false;
		app.btl_result_flg = false;
		app.res_bonus_end_flg = false;
		app.btl_skl_msg_flg = false;
		app.bcombo_ply_flg = false;
		app.hoshoku_flg = false;
		app.repeat_flg = false;
		app.repeat_end_flg = false;
		app.zenmetu_flg = false;
		app.skill_eisyou_flg = false;
		app.time_stop_flg = 0;
		app.time_stop_idx_max = 0;
		// All eight time-stop rows are marked empty with -1 in both columns, matching
		// time_stop_idx_max of 0.
		for (i = 0; i < 8; i++) {
			app.time_stop_data[i][0] = -1;
			app.time_stop_data[i][1] = -1;
		}
		app.tag_cur_pos_max = 0;
		app.dam_ref_cnt = 0;
		app.turn_command_ret_flg = 0;
		app.auto_lock_flg = false;
		app.turn_end_flg = 0;
		app.skill_dam_up_flg = false;
		app.atk_critical_flg = false;
		app.btl_turn_cnt = 0;
		app.command_ini_wait_time = 0;
		app.btl_act_chr_idx =  -1;
		app.turn_command_idx = 0;
		app.turn_stat_chk_cnt = 0;
		app.ncall_idx = 0;
		app.btl_counter_use_idx =  -1;
		app.btl_emy_sum_damage = 0;
		app.btl_skill_idx_bak =  -1;
		app.btl_exp_up_flg = false;
		app.btl_gold_up_flg = false;
		app.btl_sp_up_flg = false;
		app.btl_emy_efe_idx =  -1;
		app.emy_draw_add_cnt = 0;
		app.yell_chr_del_flg = true;
		app.ambient_light_chg_tim = 0;
		app.skl_effect_on = false;
		app.boss_cam_flg = false;
		app.boss_ring_roll_num = 1.0f;
		app.boss_ring_roll_num2 = 1.0f;
		app.bcombo_num_idx = 0;
		app.btl_shouhi_agp_num = 0;
		app.b_menu_act_time = app.b_menu_act_time_now = 0;
		GSYS.emy_tex_png_flg = false;
		app.effect_set_flg = false;
		app.stan_button_draw_time = 0;
		app.btl_total_dam = 0;
		app.btl_toppa_klv = 0;
		app.btl_get_kp = 0;
		app.motion_chg_wait = 0;
		app.draw_stat_str_chg_tim = app.emy_draw_stat_str_chg_tim = 0;
		app.boss_job_type = 0;
		app.btl_high_total_dam2 = app.btl_total_dam2 = 0;
		app.stan_skill_no[0] = app.stan_skill_no[1] = 0;
		app.stan_skill_idx = 0;
		app.voice_req_dat = -1;
		app.voice_req_wait = 0;
		app.chr_hanten_reset_flg = false;
		app.stan_moji_draw_flg = false;
		app.stan_button_draw_flg = false;
		app.non_tex_load_flg = false;
		app.battle_kyousei_end_flg = false;
		app.resist_flg = false;
		app.ijyou_fuyo_flg = false;
		app.non_escape_flg = false;
		app.virus_msg_set = false;
	}

	/// <summary>
	/// Adds one combatant at slot btl_chr_max and increments that count at the end, so slots fill
	/// in call order. chr_flg 0 counts the combatant as a player, any other value as an enemy. The
	/// enemy index temp - btl_ply_max selects model objects 8 + index and shadows KEY_DIR_30 +
	/// index, and it counts from 0 only if every player was made before the first enemy.
	/// </summary>
	private void btl_chr_make(GameLib app, int chr_flg, int hpmax, int hp, int spmax, int sp, int str, int str2, int def, int vit, int mnd, int mdef, int agl, int img, int ptn, int stat, int size, int area, int lv, int flg)
	{
		int		i;
		int		area_idx;

		int temp = app.btl_chr_max;
		if (chr_flg == 0)	++app.btl_ply_max;
		else				++app.btl_emy_max;

		// Clamps the stats before the short casts below. str, agl, vit, mnd and mdef at 0 or less
		// become 1, and def becomes 1 when it is 0. Each of these is capped at 32000, so str =
		// 40000 is stored as 32000. HP values are capped at 99999999 and SP values at 32000.
		if (agl <= 0)		agl = 1;
		if (str <= 0)		str = 1;
		if (def == 0)		def = 1;
		if (vit <= 0)		vit = 1;
		if (mnd <= 0)		mnd = 1;
		if (mdef <= 0)		mdef = 1;
		if (agl >= 32000)	agl = 32000;
		if (str >= 32000)	str = 32000;
		if (def >= 32000)	def = 32000;
		if (vit >= 32000)	vit = 32000;
		if (mnd >= 32000)	mnd = 32000;
		if (mdef >= 32000)	mdef = 32000;
		if (hpmax >= 99999999)	hpmax = 99999999;
		if (hp >= 99999999)		hp = 99999999;
		if (spmax >= 32000) spmax = 32000;
		if (sp >= 32000)	sp = 32000;
		app.btl_chr_ptn[temp] = ptn;
		app.btl_chr_hp_max[temp] = hpmax;
		app.btl_chr_hp[temp] = hp;
		app.btl_chr_hp_write[temp] = hp;
		app.btl_chr_sp_max[temp] = spmax;
		app.btl_chr_sp[temp] = sp;
		app.btl_chr_sp_write[temp] = sp;
		app.btl_chr_str[temp] = (short)str;
		app.btl_chr_str2[temp] = (short)str2;
		app.btl_chr_def[temp] = (short)def;
		app.btl_chr_vit[temp] = (short)vit;
		app.btl_chr_mnd[temp] = (short)mnd;
		app.btl_chr_mdef[temp] = (short)mdef;
		app.btl_chr_agl[temp] = (short)agl;
		// The _keep arrays snapshot the clamped base stats at creation time.
		app.btl_chr_str_keep[temp] = app.btl_chr_str[temp];
		app.btl_chr_def_keep[temp] = app.btl_chr_def[temp];
		app.btl_chr_mnd_keep[temp] = app.btl_chr_mnd[temp];
		app.btl_chr_mdef_keep[temp] = app.btl_chr_mdef[temp];
		app.btl_chr_agl_keep[temp] = app.btl_chr_agl[temp];
		app.btl_chr_size[temp] = (short)size;
		app.btl_chr_area[temp] = (short)area;
		app.btl_chr_lv[temp] = (sbyte)lv;
		btl_chr_clear(app, temp);
		app.btl_chr_stat[temp] = (short)stat;

		// For players only, each of four status bits present in stat starts a counter through
		// stat_counter_set. The chosen counter entry is then overwritten with a per-member value
		// from scr_hensu, indexed by scr_hensu[269 + temp]. Bit 16384 also sets bit 4 in
		// btl_chr_flg2.
		if (chr_flg == 0) {
		 if ((app.btl_chr_stat[temp] & SYS_KEY_BUTTON_OFF) != 0) {
			stat_counter_set( app, temp, 1, 5, 8);
			app.btl_chr_stat_counter[temp][1] = (sbyte)app.scr_hensu[840 + app.scr_hensu[269 + temp]];
		}
		 if ((app.btl_chr_stat[temp] & SYS_KEY_BUTTON_MOVE_END) != 0) {
			stat_counter_set( app, temp, 2, 5, 8);
			app.btl_chr_stat_counter[temp][2] = (sbyte)app.scr_hensu[824 + app.scr_hensu[269 + temp]];
		}
		 if ((app.btl_chr_stat[temp] & 8192) != 0) {
			stat_counter_set( app, temp, KEY_DIR_18, 5, 8);
			app.btl_chr_stat_counter[temp][KEY_DIR_18] = (sbyte)app.scr_hensu[1021 + app.scr_hensu[269 + temp]];
		}
		 if ((app.btl_chr_stat[temp] & 16384) != 0) {
			app.btl_chr_flg2[temp] |= 4;
			stat_counter_set( app, temp, KEY_DIR_17, 5, 5);
			app.btl_chr_stat_counter[temp][KEY_DIR_17] = (sbyte)app.scr_hensu[1029 + app.scr_hensu[269 + temp]];
		}
		}

		// img packs two bytes: the low 8 bits are the image number and the next 8 are the colour
		// number. For example, img 773 (0x0305) gives img_no 5 and col_no 3. A negative img gives
		// img_no -1 and is stored unchanged as the image index.
		app.btl_chr_img_no[temp] = (short)(img >= 0 ? (img & 255) : -1);
		app.btl_chr_col_no[temp] = (short)((img >> 8) & 255);

		if (img < 0) app.btl_chr_img_idx[temp] = (short)img;
		else {
			// Models load only while btl_short_cut_num is below KEY_DIR_2. btl_chr_img_set returns
			// KEY_DIR_9 + slot, so the pattern becomes 458 + slot; for slot 2 that is 460. This
			// matches the all_ptn entries that btl_chr_img_set zeroes for that slot.
			if (app.btl_short_cut_num < KEY_DIR_2) {
				app.btl_chr_img_idx[temp] = btl_chr_img_set( app, img, 0, temp);
				app.btl_chr_ptn[temp] = 458 + (app.btl_chr_img_idx[temp] - KEY_DIR_9); 
				// Bit 134217728 in btl_chr_flg2 makes KEY_DIR_13 the colour argument instead of
				// the unpacked col_no.
				if ((app.btl_chr_flg2[temp] & 134217728) != 0) {
					btl_mon_fbx_road( app, (int)app.btl_chr_img_no[temp], KEY_DIR_13, temp - app.btl_ply_max, area - 4);
				}	else {
					btl_mon_fbx_road( app, (int)app.btl_chr_img_no[temp], (int)app.btl_chr_col_no[temp], temp - app.btl_ply_max, area - 4);
				}

				// Shadow models load into KEY_DIR_30 + enemy index and are parented under object 8
				// + enemy index, but only when shadow_use_flg is false. btl_chr_img_init deletes
				// the same records under the same condition.
				if (!app.shadow_use_flg) {
					GSYS.fbx_data_read( KEY_DIR_30 + (temp - app.btl_ply_max), "cha/S");
					GSYS.obj_parent_set( 8 + (temp - app.btl_ply_max), KEY_DIR_30 + (temp - app.btl_ply_max), "shadow");
				}

				g3d_col_set_chr( app, temp, app.btl_chr_col[temp, 0], app.btl_chr_col[temp, 1], app.btl_chr_col[temp, 2], 1.0f, 0);

				// Autoplay is turned off and the first animation stopped, so the layer settings
				// below take effect before playback starts.
				if (GSYS.cobj_data_obj[8 + temp - app.btl_ply_max] != null) {
					GSYS.cobj_data_obj[8 + temp - app.btl_ply_max].animation.playAutomatically = false;
					GSYS.cobj_data_obj[8 + temp - app.btl_ply_max].animation.Stop(anime_name_tbl[0]);
				}

				if (GSYS.cobj_data_obj[8 + temp - app.btl_ply_max] != null) {
					for (i = 0; i < 2; i++) {
						GSYS.cobj_data_obj[8 + temp - app.btl_ply_max].animation[emy_anime_name_tbl[i]].layer = emy_anime_layer_tbl[i];
					}
					// When flg has bit 256 or bit 16384, the third and fourth animations are put
					// on the same layer as the second.
					if ((flg & (256+16384)) != 0) {
						GSYS.cobj_data_obj[8 + temp - app.btl_ply_max].animation[emy_anime_name_tbl[2]].layer = emy_anime_layer_tbl[1];
						GSYS.cobj_data_obj[8 + temp - app.btl_ply_max].animation[emy_anime_name_tbl[3]].layer = emy_anime_layer_tbl[1];
					}
				}
				if (GSYS.cobj_data_obj[8 + temp - app.btl_ply_max] != null) GSYS.cobj_data_obj[8 + temp - app.btl_ply_max].animation.Play(emy_anime_name_tbl[0]);
				// The first animation starts at a random offset of srnd % KEY_DIR_6 hundredths of
				// a second, so enemies sharing a model do not start their loops together.
				if (GSYS.cobj_data_obj[8 + temp - app.btl_ply_max] != null) {
			 	UnityEngine.AnimationState state = GSYS.cobj_data_obj[8 + temp - app.btl_ply_max].animation[emy_anime_name_tbl[0]];
			 	state.time = ((float)(srnd( app)%KEY_DIR_6) / 100f);
				}
			}
		}

		// Enemies use an 80x150 box, and area_idx is shifted by model size: size 1 adds
		// KEY_DIR_SC_DN - 4, sizes 2, 4 and 6 add KEY_DIR_8 - 4, and size 8 adds KEY_DIR_26 - 4.
		// Other sizes keep the area as given. Players use a 70x114 box and take their bp from
		// scr_hensu[800 + member].
		area_idx = area;
		if (chr_flg != 0) {
			app.btl_chr_width[temp] = 80;
			app.btl_chr_height[temp] = 150;
			app.btl_chr_pos_ofsz[temp] = 0;
			if ( btl_mon_model_size[(int)app.btl_chr_img_no[temp]] == 1)area_idx += KEY_DIR_SC_DN - 4;
			else if ((btl_mon_model_size[(int)app.btl_chr_img_no[temp]] == 4) || (btl_mon_model_size[(int)app.btl_chr_img_no[temp]] == 6) || (btl_mon_model_size[(int)app.btl_chr_img_no[temp]] == 2))area_idx += KEY_DIR_8 - 4;
			else if (btl_mon_model_size[(int)app.btl_chr_img_no[temp]] == 8) area_idx += KEY_DIR_26 - 4;
		} else {
			app.btl_chr_width[temp] = 70;
			app.btl_chr_height[temp] = 114;
			app.btl_chr_pos_ofsz[temp] = 0;
			app.btl_chr_bp_write[temp] = app.scr_hensu[800 + app.scr_hensu[269 + temp]];
		}

		// Positions come from btl_chr_cen_pos_tbl[area_idx], with the foot point half a height
		// below centre; for a player that is 57 pixels. For enemies the half height is scaled by
		// the emy_draw_rate_get percentage: height 150 at rate 120 gives 75 * 120 / 100 = 90
		// pixels below centre for down_y and 90 above for top_y.
		if (chr_flg == 0) {
			app.btl_chr_down_x[temp] = (short)btl_chr_cen_pos_tbl[area_idx][0];
			app.btl_chr_down_y[temp] = (short)((btl_chr_cen_pos_tbl[area_idx][1]) + (app.btl_chr_height[temp] >> 1));
			app.btl_chr_cen_x[temp] = (short)btl_chr_cen_pos_tbl[area_idx][0];
			app.btl_chr_cen_y[temp] = (short)btl_chr_cen_pos_tbl[area_idx][1];
		} else {
			app.btl_chr_down_x[temp] = (short)btl_chr_cen_pos_tbl[area_idx][0];
			app.btl_chr_down_y[temp] = (short)((btl_chr_cen_pos_tbl[area_idx][1]) + ((app.btl_chr_height[temp] >> 1) * emy_draw_rate_get( app, temp) / 100));
			app.btl_chr_top_y[temp] = (short)((btl_chr_cen_pos_tbl[area_idx][1]) - ((app.btl_chr_height[temp] >> 1) * emy_draw_rate_get( app, temp) / 100));
			app.btl_chr_cen_x[temp] = (short)btl_chr_cen_pos_tbl[area_idx][0];
			app.btl_chr_cen_y[temp] = (short)btl_chr_cen_pos_tbl[area_idx][1];
		}

		// Incremented last, so every array write above uses the slot index taken at entry.
		app.btl_chr_max++;
	}

	/// <summary>
	/// Sorts combatants into rows. A player goes to row 0 when scr_hensu[538 + member] is 0 and to
	/// row 1 otherwise. An enemy goes to row 0 for area up to 6, row 1 for area 7 to 9, and row 2
	/// above that; area 8 gives row 1. The enemy loop is gated on btl_chr_ptn[i] being 0 or more,
	/// where -1 is the value btl_init stores.
	/// </summary>
	private void btl_chr_pos_set(GameLib app)
	{
		int		i;
		for (i = 0; i < app.btl_ply_max; i++) {
			if (app.scr_hensu[538 + app.scr_hensu[269 + i]] == 0)	app.btl_chr_pos[i] = 0;
			else													app.btl_chr_pos[i] = 1;
		}
		for (i = 0; i < app.btl_emy_max; i++) {
			if (app.btl_chr_ptn[i] >= 0) {
				if (app.btl_chr_area[i + app.btl_ply_max] <= 6)			app.btl_chr_pos[i + app.btl_ply_max] = 0;
				else if (app.btl_chr_area[i + app.btl_ply_max] <= 9)	app.btl_chr_pos[i + app.btl_ply_max] = 1;
				else													app.btl_chr_pos[i + app.btl_ply_max] = 2;
			}
		}
	}

	/// <summary>
	/// Releases battle images, models, textures and effect objects. This includes the six KEY_DIR_9
	/// + i image slots handed out by btl_chr_img_set, and mst_img_tbl is reset to -1 so all six
	/// read as free again.
	/// </summary>
	private void btl_chr_img_init(GameLib app)
	{
		int		i;

		image_delete( app, KEY_DIR_3);
		image_delete( app, KEY_DIR_4);
		image_delete( app, KEY_DIR_18);
		image_delete( app, 7);
		image_delete( app, KEY_DIR_23);

		for (i = 0; i < 6; i++) image_delete( app, KEY_DIR_9 + i);

		for (i = 0; i < 6; i++) app.mst_img_tbl[i] = -1;

		// Object records 0 to 5 are removed only at indices at or beyond sys_save[KEY_DIR_29];
		// lower slots stay. A stored value of 3 clears slots 3, 4 and 5.
		for (i = 0; i < 6; i++) {
			if( i >= app.sys_save[KEY_DIR_29] ){
				btl_animation_gobj_clear(i);
				deleteGameObjectRec(0+i);
				if (!app.shadow_use_flg)	deleteGameObjectRec(KEY_DIR_22+i);
			}
		}
		deleteTexRec(145);

		// Enemy objects 8 + i, shadows KEY_DIR_30 + i and textures 108 + i are deleted under the
		// same btl_short_cut_num check that btl_chr_make uses when loading them.
		if (app.btl_short_cut_num < KEY_DIR_2) {
			for (i = 0; i < 6; i++) {
			deleteGameObjectRec(8+i);
			if (!app.shadow_use_flg)	deleteGameObjectRec(KEY_DIR_30+i);
			deleteTexRec(108+i);
			}
		}
		deleteGameObjectRec(KEY_DIR_13);
		// The request objects are dropped here, and btl_init allocates new ones.
		for (i = 0; i < KEY_DIR_8; i++) app.btl_obj_ani_req[i] = null;

		// Each effect object is destroyed and then nulled, so the null checks here and elsewhere
		// see it as gone.
		if (app.lboss_gokou_id != null) {
			Destroy(app.lboss_gokou_id);
			app.lboss_gokou_id = null;
		}
		for (i = 0; i < 10; i++) {
			if (app.btl_efe_obj_id_tag[i] != null) {
				Destroy(app.btl_efe_obj_id_tag[i]);
				app.btl_efe_obj_id_tag[i] = null;
			}
		}
		for (i = 0; i < 8; i++) {
			if (app.btl_efe_obj_id[i] != null) {
				Destroy(app.btl_efe_obj_id[i]);
				app.btl_efe_obj_id[i] = null;
			}
			if (app.btl_efe_obj_id_ijou[i] != null) {
				Destroy(app.btl_efe_obj_id_ijou[i]);
				app.btl_efe_obj_id_ijou[i] = null;
			}
		}
		for (i = 0; i < 6; i++) {
			if (app.btl_efe_obj_id_emy[i] != null) {
				Destroy(app.btl_efe_obj_id_emy[i]);
				app.btl_efe_obj_id_emy[i] = null;
			}
		}

		keep_read_tex_name_reset();
		gobj2d_tbl[1].transform.localScale = new Vector3(1f, 1f, 1f);
	}

	/// <summary>
	/// Maps an image number to one of six image slots. With pal_flg 0, a number already in
	/// mst_img_tbl reuses its slot; any nonzero pal_flg skips that search. Otherwise the first -1
	/// entry is claimed, its four all_ptn values at (458 + slot) * 4 are zeroed, and KEY_DIR_9 +
	/// slot is returned. For a table of 5, 9, -1: image 9 gives KEY_DIR_9 + 1, and image 12 claims
	/// slot 2. The result is -1 when all six slots are taken, and KEY_DIR_3 for a negative number.
	/// </summary>
	private short btl_chr_img_set(GameLib app, int img_no, int pal_flg, int idx)
	{
		int		i;
		int		eimg_max = 6;
		int		temp;
		short		img_idx = -1;

		if (img_no < 0) {
			img_idx = KEY_DIR_3;
		} else {
			for (i = 0; i < eimg_max; i++) {
				if (pal_flg == 0) {
					if (app.mst_img_tbl[i] == img_no) break;
				}	else {
					i = eimg_max;
					break;
				}
			}

			temp = eimg_max;
			if (i < temp) {
				img_idx = (short)(KEY_DIR_9 + i + (pal_flg * eimg_max));
				return img_idx;
			}
			for (i = 0; i < eimg_max; i++) {
				if (app.mst_img_tbl[i] < 0) break;
			}  

			if (i < 6) {
				app.mst_img_tbl[i] = (short)img_no;
				app.all_ptn[(458 + (i * 1)) * 4 + 0] = 0;
				app.all_ptn[(458 + (i * 1)) * 4 + 1] = 0;
				app.all_ptn[(458 + (i * 1)) * 4 + 2] = 0;
				app.all_ptn[(458 + (i * 1)) * 4 + 3] = 0;
				img_idx = (short)(KEY_DIR_9 + i);
			}
		}

		return img_idx;
	}

	/// <summary>
	/// Prepares a normal attack for the actor at the head of the action queue, btl_act_que_tbl[0].
	/// temp is that actor's member index, read through scr_hensu[269 + actor]. item receives column
	/// 1 of item_dat_tbl only when the member's scr_hensu[514 + member] value is 60 or more.
	/// </summary>
	private void btl_attack_dat_set(GameLib app)
	{
		int item;
		int skl;

		skl = item = -1;

		int temp = app.scr_hensu[269 + app.btl_act_que_tbl[0]];

		if ( app.scr_hensu[514 + app.scr_hensu[269 + app.btl_act_que_tbl[0]]] >= 60 ) {
			item = item_dat_tbl[(int)app.scr_hensu[514 + temp]][1];
		}

		app.skillIdxSta = (sbyte)(0);

		// Both animation timers start at KEY_DIR_1 with a wait of 5. Auto battle instead moves
		// btlaniTime to 9, drops the wait to 0 and records atk_auto_flg.
		app.startbtlaniTime = app.btlaniTime	= KEY_DIR_1;
		app.atk_btl_wait = 5;
		if (app.btl_auto_flg) {
			app.btlaniTime = 9;
			app.atk_btl_wait = 0;
			app.atk_auto_flg = true;
		} else {
			app.atk_auto_flg = false;
		}
		app.selBtl = 0;
		app.btl_com_dat = 1;
		app.btl_effect = KEY_DIR_SC_DN;
		app.btl_pha = 4;
		// Bit 2 in btl_chr_flg marks the acting slot.
		app.btl_chr_flg[app.btl_act_que_tbl[0]] |= 2;

		// Row 1 of btl_voi_start_tbl holds a base and a count per member at columns temp * 2 and
		// temp * 2 + 1. With base 10 and count 3, the voice played is KEY_DIR_27 + 10, 11 or 12.
		voice_req( KEY_DIR_27 + btl_voi_start_tbl[1, temp * 2] + (srnd( app)%btl_voi_start_tbl[1, temp * 2 + 1]));

	}


}
