public partial class gameSystem {
	/// <summary>
	/// Allocates the inner rows of the jagged arrays held on app. The outer arrays must already
	/// exist with at least as many slots as each loop's count, or the indexing throws. New rows
	/// start zeroed, or false for bool and null for string rows. Calling this again replaces every
	/// row and drops what they held. The method ends with effect_work_init, so that setup runs
	/// after these rows exist.
	/// </summary>
	private void app_mem_init(GameLib app){
		int i;
		// The four map_* tables get square rows, SYS_KEY_BUTTON_ON slots by SYS_KEY_BUTTON_ON
		// entries each.
		for (i = 0; i < SYS_KEY_BUTTON_ON; i++) {
			app.map_emy_data[i] = new sbyte[SYS_KEY_BUTTON_ON];
			app.map_ex_data[i] = new sbyte[SYS_KEY_BUTTON_ON];
			app.map_ex2_data[i] = new sbyte[SYS_KEY_BUTTON_ON];
			app.map_ex_data_hit[i] = new short[SYS_KEY_BUTTON_ON];
		}
		for (i = 0; i < KEY_DIR_ANA_ALL; i++) {
			app.scr_stop[i] = new short[4];
		}
		for (i = 0; i < 102; i++) {
			app.map_worp[i] = new sbyte[11];
		}
		for (i = 0; i < 3; i++) {
			// Each of the three sav_tmp_dat slots pairs 121 shorts with 6 name strings. The
			// strings stay null until assigned.
			app.sav_tmp_dat[i] = new short[121];
			app.sav_tmp_dat_name[i] = new string[6];
		}
		for (i = 0; i < 4; i++)
		{
			app.map_item_max_keep_tbl[i] = new sbyte[2];
			app.lvup_cnt[i] = new sbyte[4];
			app.lvup_ani[i] = new sbyte[4];
		}
		for (i = 0; i < 6; i++) {
			app.map_mon_put_dat[i] = new short[2];
		}
		for (i = 0; i < 3; i++) {
			app.map_mon_pat_tbl[i] = new short[6];
		}
		for (i = 0; i < 6; i++) {
			app.monster_dat_tbl[i] = new int[KEY_DIR_8];
			app.btl_mon_ev_cnt[i] = new sbyte[KEY_DIR_6];
			app.steal_end_chk[i] = new bool[3];
			app.btl_mon_ev_chk[i] = new bool[KEY_DIR_6];
			app.btl_emy_skill[i] = new short[5];
		}
		for (i = 0; i < 300; i++) {
			app._tex_size[i] = new short[2];
		}
		for (i = 0; i < 4; i++)
		{
			app.btl_get_skill[i] = new short[KEY_DIR_16];
		}
		for (i = 0; i < 10; i++)
		{
			app.draw_2d_req_efe_tbl[i] = new int[4];
		}
		// 0x384 is 900 entries. Each btl_dam_moji entry gets a third level of 6 rows with 3 sbytes
		// each, so it holds 18 values per entry.
		for (i = 0; i < 0x384; i++)
		{
			app.req_dam_tbl[i] = new short[9];
			app.btl_dam_moji[i] = new sbyte[6][];
			for (var i2 = 0; i2 < 6; i2++)
			{
				app.btl_dam_moji[i][i2] = new sbyte[3];
			}
		}
		for (i = 0; i < KEY_DIR_SC_UP; i++)
		{
			app.btl_chr_stat_counter[i] = new sbyte[KEY_DIR_19];
			app.btl_stat_chk_start_cnt[i] = new sbyte[KEY_DIR_19];
			app.btl_stat_chk_max_cnt[i] = new sbyte[KEY_DIR_19];
		}
		// Every move_* array shares its second index of length KEY_DIR_6. One (i, i2) pair
		// therefore addresses the matching position in all of them.
		for (i = 0; i < KEY_DIR_2; i++) {
			app.move_pos_x[i] = new short[KEY_DIR_6];
			app.move_pos_y[i] = new short[KEY_DIR_6];
			app.move_spd[i] = new short[KEY_DIR_6];
			app.move_wait[i] = new short[KEY_DIR_6];
			app.move_muki[i] = new sbyte[KEY_DIR_6];
			app.move_jmp[i] = new sbyte[KEY_DIR_6];
			app.move_pyon_cnt[i] = new sbyte[KEY_DIR_6];
			app.move_flg_set[i] = new int[KEY_DIR_6];
			app.move_flg_clr[i] = new int[KEY_DIR_6];
			app.move_pyon_rot[i] = new sbyte[KEY_DIR_6];
			app.move_pru_cnt[i] = new sbyte[KEY_DIR_6];
			app.move_ptn_num[i] = new short[KEY_DIR_6];
			app.move_ang[i] = new sbyte[KEY_DIR_6];
			app.move_ang_cnt[i] = new sbyte[KEY_DIR_6];
			app.move_alpha[i] = new sbyte[KEY_DIR_6];
			app.move_alpha_time[i] = new sbyte[KEY_DIR_6];
			app.move_efe_para[i] = new sbyte[KEY_DIR_6][];
			app.move_snd_para[i] = new sbyte[KEY_DIR_6][];
			for (var i2 = 0; i2 < KEY_DIR_6; i2++) {
				app.move_efe_para[i][i2] = new sbyte[7];
				app.move_snd_para[i][i2] = new sbyte[2];
			}
			// The fset, hset and cmd tables have three levels. Each of the KEY_DIR_6 positions
			// holds exactly one 2-short array, so the innermost index can only be 0.
			app.move_fset_para[i] = new short[KEY_DIR_6][][];
			app.move_hset_para[i] = new short[KEY_DIR_6][][];
			app.move_cmd_para[i] = new short[KEY_DIR_6][][];
			for (var i2 = 0; i2 < KEY_DIR_6; i2++) {
				app.move_fset_para[i][i2] = new short[1][];
				app.move_hset_para[i][i2] = new short[1][];
				app.move_cmd_para[i][i2] = new short[1][];
				for (var i3 = 0; i3 < 1; i3++) {
					app.move_fset_para[i][i2][i3] = new short[2];
					app.move_hset_para[i][i2][i3] = new short[2];
					app.move_cmd_para[i][i2][i3] = new short[2];
				}
			}
			app.move_pyon_rot_frame[i] = new sbyte[KEY_DIR_6];
			app.move_draw_ofx[i] = new sbyte[KEY_DIR_6];
			app.move_draw_ofy[i] = new sbyte[KEY_DIR_6];
			app.move_blend_add[i] = new sbyte[KEY_DIR_6];
			app.move_blend_add_cnt[i] = new sbyte[KEY_DIR_6];
			app.move_blend_add_time[i] = new sbyte[KEY_DIR_6];
			app.move_pos_z[i] = new int[KEY_DIR_6];
			app.move_zspd[i] = new int[KEY_DIR_6];
		}
		for (i = 0; i < 8; i++) {
			app.time_stop_data[i] = new short[4];
		}
		// The wk_move_* rows copy the per-position shapes of move_*: 7 and 2 sbytes, and one pair
		// of shorts. They drop the outer KEY_DIR_2 level.
		for (i = 0; i < KEY_DIR_6; i++) {
			app.wk_move_efe_para[i] = new sbyte[7];
			app.wk_move_snd_para[i] = new sbyte[2];
			app.wk_move_fset_para[i] = new short[1][];
			app.wk_move_hset_para[i] = new short[1][];
			app.wk_move_cmd_para[i] = new short[1][];
			for (var i2 = 0; i2 < 1; i2++) {
				app.wk_move_fset_para[i][i2] = new short[2];
				app.wk_move_hset_para[i][i2] = new short[2];
				app.wk_move_cmd_para[i][i2] = new short[2];
			}
		}
		for (i = 0; i < KEY_ALL_WORK_IDX; i++) {
			app.worp_para[i] = new int[4];
		}
		for (i = 0; i < 4; i++) {
			app.uin_posi[i] = new short[4];
		}
		for (i = 0; i < KEY_DIR_16; i++) {
			app.top_msg_tbl[i] = new short[8];
		}
		// key_disp_ofs lives on shared_data, not app. Each call replaces all 11 entries with fresh
		// KeyOfs objects and discards any offsets they held.
		for (i = 0; i < 11; i++) {
			shared_data.key_disp_ofs[i] = new KeyOfs();
		}
    	effect_work_init();
	}
	private void app_mem_free(GameLib app){
	}
	private void snd_vol_chg(GameLib app) {
		// The sys_save volume settings are read as percentages. A stored 80 becomes 0.8. Slot 2 is
		// also cached in sound_main_vol for other readers.
		shared_data.sound_main_vol = ((float)(app.sys_save[2] / 100.0f));
		Slb.SndDrv.vol_set(shared_data.sound_main_vol, app.sys_save[KEY_DIR_12] / 100.0f, app.sys_save[KEY_DIR_13] / 100.0f);
	}
	/// <summary>
	/// Changes one of the three volumes passed to vol_set, chosen by idx. The other two slots are
	/// passed as -1. An idx outside 0..2 throws at the array store.
	/// </summary>
	private void snd_vol_chg_idx(int idx, float vol) {
		float[] array = new float[3] { -1f, -1f, -1f };
		array[idx] = vol / 100.0f;
		Slb.SndDrv.vol_set(array[0], array[1], array[2]);
		// A volume of exactly 0 also halts playback. idx 0 stops se channel 0, and idx 2 calls
		// voi_stop. idx 1 only sets the volume.
		if (vol == 0f) {
			if (idx == 0) {
				Slb.SndDrv.se_stop(0);
			} else if (idx == 2) {
				voi_stop(gameLibWork);
			}
		}
	}
	/// <summary>
	/// Both bai flags are zeroed only around this one draw_ptn call. The saved values are then
	/// written back, so callers see them unchanged.
	/// </summary>
	private void draw_ptn2(GameLib app, int ptn, int x, int y) {
		int num = draw_cut_bai_flg;
		int num2 = draw_pos_bai_flg;
		draw_cut_bai_flg = 0;
		draw_pos_bai_flg = 0;
		draw_ptn(app, ptn, x, y);
		draw_cut_bai_flg = num;
		draw_pos_bai_flg = num2;
	}
	private void draw_ptn_center2(GameLib app, int ptn, int x, int y) {
		// all_ptn holds four ints per pattern, and slot +2 is the width. Only its low 16 bits are
		// used. Half of it is subtracted so x becomes the center: a width of 120 at x=480 draws
		// from 420.
		int i = ptn * 4;
		x -= (app.all_ptn[i + 2] & 65535) / 2;
		draw_ptn2(app, ptn, x, y);
	}
	private void window_draw3(GameLib app, int x, int y, int wh, int ht, int mode) {
		// num is passed as the ninth argument of every draw_ptn_sub2 call below and defaults to
		// 100. Bit 1048576 alternates it between KEY_DIR_ANA_ALL and twice that, flipping every 2
		// frames of sysTim. Otherwise bit 16384 takes icade_col_par_get(). Bit 32768 overrides
		// both with KEY_DIR_16.
		int num = 100;
		int num2 = 0;
		int num3 = 381;
		if ((mode & 1048576) != 0) {
			num = KEY_DIR_ANA_ALL + (app.sysTim / 2 & 1) * KEY_DIR_ANA_ALL;
		} else if ((mode & 16384) != 0) {
			num = icade_col_par_get();
		}
		if ((mode & 32768) != 0) {
			num = KEY_DIR_16;
		}
		// 6240 is bits 32, 64, 2048 and 4096. With none of them set, nothing is drawn at all.
		if ((mode & 6240) == 0) {
			return;
		}
		// The fill is scaled in percent from a 52-pixel base after a 5-pixel inset on each side.
		// The added 0.009 keeps float error from truncating a whole value down. Example: wh=114
		// gives 104/52 = 2.0, so a scale of 200.
		float num4 = (float)(wh - 10) / 52f;
		float num5 = (float)(ht - 10) / 52f;
		int num6 = (int)(((double)num4 + 0.009) * 100.0);
		int num7 = (int)(((double)num5 + 0.009) * 100.0);
		// The USER_KEY_BUTTON_MAX bit shifts every frame pattern down by 9 and uses fill 372.
		// Having both bits of 20480 set (16384 and 4096) selects fill 372 alone.
		if ((mode & USER_KEY_BUTTON_MAX) != 0) {
			num2 = 9;
			num3 = 372;
		} else if ((mode & 20480) == 20480) {
			num3 = 372;
		}
		// Bit 2048 skips the fill, and bit 4096 stops after it. Together they draw nothing, even
		// though the gate above let them through.
		if ((mode & 2048) == 0) {
			draw_ptn_sub2(app, num3, x + 5, y + 5, num6, num7, 0, 100, num, 0, 0, 0, 0, 0, 0);
		}
		if ((mode & 4096) != 0) {
			return;
		}
		// Horizontal edges stretch from a 4-pixel base to cover wh - KEY_DIR_MAX, again rounded up
		// by 0.009. The vertical edges below do the same with ht. Corners stay at scale 100,
		// placed KEY_DIR_14 in from the far sides.
		float num8 = (float)(wh - KEY_DIR_MAX) / 4f;
		num6 = (int)(((double)num8 + 0.009) * 100.0);
		draw_ptn_sub2(app, 374 - num2, x + KEY_DIR_14, y, num6, 100, 0, 100, num, 0, 0, 0, 0, 0, 0);
		draw_ptn_sub2(app, 379 - num2, x + KEY_DIR_14, y + ht - KEY_DIR_14, num6, 100, 0, 100, num, 0, 0, 0, 0, 0, 0);
		num5 = (ht - KEY_DIR_MAX) / 4f;
		int num9 = (int)(((double)num5 + 0.009) * 100.0);
		draw_ptn_sub2(app, 376 - num2, x, y + KEY_DIR_14, 100, num9, 0, 100, num, 0, 0, 0, 0, 0, 0);
		draw_ptn_sub2(app, 377 - num2, x + wh - KEY_DIR_14, y + KEY_DIR_14, 100, num9, 0, 100, num, 0, 0, 0, 0, 0, 0);
		draw_ptn_sub2(app, 373 - num2, x, y, 100, 100, 0, 100, num, 0, 0, 0, 0, 0, 0);
		draw_ptn_sub2(app, 375 - num2, x + wh - KEY_DIR_14, y, 100, 100, 0, 100, num, 0, 0, 0, 0, 0, 0);
		draw_ptn_sub2(app, 378 - num2, x, y + ht - KEY_DIR_14, 100, 100, 0, 100, num, 0, 0, 0, 0, 0, 0);
		draw_ptn_sub2(app, 380 - num2, x + wh - KEY_DIR_14, y + ht - KEY_DIR_14, 100, 100, 0, 100, num, 0, 0, 0, 0, 0, 0);
	}
	private void cock_waku_draw(GameLib app, int mode) {
		int num = 0;
		int num2 = 0;
		int up = 1;
		int num3 = 1;
		int num4 = 100;
		int num5 = 100;
		int num6 = 0;
		int num7 = 0;
		int num11 = 0;
		num = 0;
		num2 = 0;
		// && binds tighter than ||. This reads as: efe_wait_pha nonzero, or (efe_draw_flg nonzero
		// and its low 7 bits equal 11), or its low 7 bits equal KEY_DIR_SC_UP with no nonzero
		// check.
		if (app.efe_wait_pha != 0 || (app.efe_draw_flg != 0 && (app.efe_draw_flg & 0x7F) == 11 || (app.efe_draw_flg & 0x7F) == KEY_DIR_SC_UP)) {
			// up = 0 hides the upper buttons and also makes the method return before the
			// menu-return items. num3 = 0 additionally skips the whole overlay block below.
			up = 0;
		} else if (app.gamPha == KEY_DIR_SC_DN && (app.gchr_flg[app.plyIdx] & SYS_KEY_BUTTON_MOVE_END) != 0) {
			up = 0;
			num3 = 0;
		}
		// Outside phase KEY_DIR_SC_DN this always passes. Inside it, the overlay needs no script
		// lock, no message wait and all three airship values at zero. Alternatively, scr_hensu[3]
		// must be 14 or KEY_DIR_1, or an effect wait must be running.
		if (app.gamPha != KEY_DIR_SC_DN || (!Scr_lock_chk(app) && app.scr_msg_wait == 0 && app.air_ship_addy == 0 && app.air_ship_obj_x == 0 && app.air_ship_obj_y == 0) || app.scr_hensu[3] == 14 || app.scr_hensu[3] == KEY_DIR_1 || app.efe_wait_pha != 0) {
			if (shared_data.key_spr_not_draw == 0 && num3 != 0) {
				if (app.heal_auto_pha == 0 && (shared_data.syswindow_key_on_wait > 0 || (shared_data.sys_window_flg & 0x101) == 0 && ((shared_data.sys_window_flg & KEY_DIR_18) == 0 && (shared_data.sys_window_flg & KEY_DIR_2) != 0 || (shared_data.sys_window_flg & KEY_DIR_ASTER) == 0))) {
					// cock_draw_alpha fades by 10 per call. It falls toward KEY_DIR_26 while
					// cock_half_wait is below KEY_DIR_26 and rises toward 100 otherwise. A step
					// can pass the bound by up to 9 for one call before the next call clamps it:
					// 95 goes to 105, then to 100.
					if (app.cock_half_wait < KEY_DIR_26) {
						if (app.cock_draw_alpha > KEY_DIR_26) {
							app.cock_draw_alpha -= 10;
						} else {
							app.cock_draw_alpha = KEY_DIR_26;
						}
						num4 = app.cock_draw_alpha;
					} else if (app.cock_draw_alpha != 100) {
						if (app.cock_draw_alpha < 100) {
							app.cock_draw_alpha += 10;
						} else {
							app.cock_draw_alpha = 100;
						}
						num4 = app.cock_draw_alpha;
					}
					// The fade is scaled by the sys_save[KEY_DIR_30] percentage. An alpha of 60
					// with a setting of 50 gives 30.
					num4 = num4 * app.sys_save[KEY_DIR_30] / 100;
					int num12 = select_btn_typ_get(app);
					if (num12 != 0) {
						num = 746 + disp_size_ofs;
						num2 = 468 + screen_ofy;
						select_btn_draw(app, num12, num, num2, num4);
					}
					if (app.sys_save[KEY_DIR_14] > 1 && app.sys_save[KEY_DIR_17] == 0) {
						num = KEY_DIR_30 + shared_data.key_disp_ofs[0].ofsX - disp_size_ofs;
						num2 = 340 + shared_data.key_disp_ofs[0].ofsY + screen_ofy;
						int num14 = 100;
						if (app.sys_save[KEY_DIR_14] == 3) {
							num14 = KEY_ALL_WORK_IDX;
						}
						int num15 = 0;
						if (shared_data.key_deg != -1) {
							// The flag values are single bits 64, 1, 128 and 8, plus the four sums
							// 65, 129, 136 and 72. Eight stick states thus map to sys_tex_font
							// indices 3..10. Without a match, or when key_deg is -1, index 2 is
							// drawn.
							long[] array = new long[8] { 64L, 65L, 1L, 129L, 128L, 136L, 8L, 72L };
							int[] array2 = new int[8] { 3, 7, 4, 8, 5, 9, 6, 10 };
							for (int i = 0; i < 8; i++) {
								if (shared_data.analog_key_dir_flg == array[i]) {
									num11 = array2[i];
									SprReqSub(shared_data.sys_tex_font[num11], num, num2, -1, -1, -1, -1, 0, 0, num14, num14, 0, -1, 0, num4, 100);
									num15 = 1;
									break;
								}
							}
						}
						if (num15 == 0) {
							SprReqSub(shared_data.sys_tex_font[2], num, num2, -1, -1, -1, -1, 0, 0, num14, num14, 0, -1, 0, num4, 100);
						}
					}
					if (up != 0) {
						if (app.scr_flg[KEY_DIR_1] == 0 && app.scr_hensu[261] == 0 && app.btl_jump == 0 && app.sys_save[KEY_DIR_ALL] != 0) {
							menu_ckpt_item_draw(app, 2, 875 + screen_ofx, KEY_DIR_1 - screen_ofy, 3, 0, KEY_DIR_2);
							icase_joy_act_req(106, 0);
						}
						if (app.sys_save[KEY_DIR_15] != 0) {
							num = 875 + screen_ofx;
							num2 = 215 - screen_ofy;
							// While the key bit is held, the icon is drawn at scale num5. It is
							// offset by half the size lost so it stays centered. For width w and
							// scale s the offset is (w - w*s/100)/2, so w=80 and s=50 gives 20.
							if ((app.joy & key_idx_flg_tbl[KEY_DIR_3]) != 0L) {
								num5 = KEY_ALL_WORK_IDX;
								int num18 = get_ptn_width(app, 116);
								int width = get_ptn_height(app, 116);
								num6 = (num18 - num18 * num5 / 100) / 2;
								num7 = (width - width * num5 / 100) / 2;
							}
							draw_ptn_sub2(app, 116, num + 10 + num6, num2 + 10 + num7, num5, num5, 0, num4, 100, 0, 0, 0, 0, 0, 0);
							sys_key_req(KEY_DIR_3, num - KEY_DIR_6, num2, 90, 90, 1, 2);
						}
						pad_chg_draw(app, num4);
					}
				}
				// heal_auto_pha 1 shows a two-choice window. selAsk+1 & 1 flips the low bit of the
				// current choice. Phases 2 to 4 show a result message in the same text in either
				// language.
				if (app.heal_auto_pha != 0) {
					__setColor(app, 16777215);
					if (app.heal_auto_pha == 1) {
						if (japan) {
							sel_window_draw(app, 8, 205, menu_sel_str_tbl[5], menu_sel_ans_str_tbl[5], 2, app.selAsk + 1 & 1, KEY_DIR_5, 1);
						} else {
							sel_window_draw(app, 8, 205, e_menu_sel_str_tbl[5], e_menu_sel_ans_str_tbl[5], 2, app.selAsk + 1 & 1, KEY_DIR_5, 1);
						}
					} else {
						window_draw(app, 8, 205, 944, 230, 8, 5, 100);
						setShadowColor(app, 0);
						if (japan) {
							if (app.heal_auto_pha == 2) {
								drawString_sub(app, "ＨＰを回復しました。", 480, 307, 9);
							} else if (app.heal_auto_pha == 3) {
								drawString_sub(app, "全員のＨＰはすでに最大値です！", 480, 307, 9);
							} else if (app.heal_auto_pha == 4) {
								drawString_sub(app, "回復魔法を使用できるキャラクターがいません！", 480, 307, 9);
							}
						} else if (app.heal_auto_pha == 2) {
							drawString_sub(app, "HP restored!", 480, 307, 9);
						} else if (app.heal_auto_pha == 3) {
							drawString_sub(app, "The party's HP is already full!", 480, 307, 9);
						} else if (app.heal_auto_pha == 4) {
							drawString_sub(app, "There is no one with HP restoring skills in the party!", 480, 307, 9);
						}
						// The arrow's y bobs through offsets 0..4, advancing every 4 frames. The
						// KEY_DIR_4 key region covers the whole screen, shifted back by the screen
						// offsets.
						draw_ptn(app, 281, 860, 355 + app.sysTim / 4 % 5);
						sys_key_req(KEY_DIR_4, -screen_ofx, -screen_ofy, screen_width, screen_height, 1, 2);
					}
				}
			}
		}
		// A second gate returns before the menu-return items. It triggers when up is 0, any
		// airship value is nonzero, or a lock or message wait is active while scr_hensu[3] is
		// KEY_DIR_12 or KEY_DIR_13.
		if (up == 0 || app.air_ship_addy != 0 || app.air_ship_obj_x != 0 || app.air_ship_obj_y != 0 || ((Scr_lock_chk(app) || app.scr_msg_wait != 0) && (app.scr_hensu[3] == KEY_DIR_12 || app.scr_hensu[3] == KEY_DIR_13))) {
			return;
		}
		// c_menu_return[0] selects the left-side item, and c_menu_return[1] selects the right-side
		// one. With mode 1 only value 3 of the first is drawn, at a fixed corner.
		if (mode != 1) {
			if (app.c_menu_return[0] != 0) {
				if (app.gamPha == KEY_DIR_20 && app.mnuFlg == 0) {
					if (app.c_menu_return[0] == 3) {
						menu_ckpt_item_draw(app, 0, 14 - disp_size_ofs, 6 - screen_ofy, 0, 0, 8);
					} else if (app.c_menu_return[0] == 2) {
						menu_ckpt_item_draw(app, 1, 10 - screen_ofx, 4 - screen_ofy, 0, 0, 8);
					} else if (app.c_menu_return[0] == 4) {
						menu_ckpt_item_draw(app, 0, 14 - disp_size_ofs, 6 - screen_ofy, 0, 0, 8);
					}
				} else {
					if (app.c_menu_return[0] == 3) {
						menu_ckpt_item_draw(app, 0, 872, 546, 2, 0, 8);
					} else if (app.c_menu_return[0] == 2) {
						menu_ckpt_item_draw(app, 1, 875 + screen_ofx, 315 - screen_ofy, 2, 0, 8);
					} else if (app.c_menu_return[0] == 4) {
						menu_ckpt_item_draw(app, 0, 872, 546, 0, 0, 8);
					} else if (app.c_menu_return[0] == 9) {
						menu_ckpt_item_draw(app, 3, 872, 546, 2, 0, 8);
					} else if (app.c_menu_return[0] == KEY_DIR_3) {
						// The double-tap check is armed only once. double_touch_chk_flg keeps
						// later frames from re-initialising it while the hint is shown.
						if (!double_touch_chk_flg) {
							double_touch_init(true);
						}
						__setColor(app, 13421772);
						if (japan) {
							_drawString("ダブルタップでスキップ", 670, 6);
						} else {
							_drawString("Double tap to skip", 670, 6);
						}
					}
				}
			}
			if (app.c_menu_return[1] != 0) {
				if (app.c_menu_return[1] == 5) {
					if (app.sys_save[KEY_DIR_MAX] != 0) {
						menu_ckpt_item_draw(app, KEY_DIR_21, 875 + screen_ofx, 115 - screen_ofy, 3, 0, 9);
						icase_joy_act_req(105, 0);
					}
				} else if (app.c_menu_return[1] == KEY_DIR_27) {
					menu_ckpt_item_draw(app, 5, KEY_DIR_1 - screen_ofx, KEY_DIR_1 - screen_ofy, 3, 0, 9);
				} else if (app.c_menu_return[1] == 6) {
					menu_ckpt_item_draw(app, 7, 685, KEY_DIR_4, 3, 0, 9);
				} else if (app.c_menu_return[1] == KEY_DIR_2) {
					menu_ckpt_item_draw(app, 0, 685, KEY_DIR_4, 3, 0, 9);
				}
			}
		} else {
			if (app.c_menu_return[0] != 0 && app.c_menu_return[0] == 3) {
				menu_ckpt_item_draw(app, 0, 879 + screen_ofx, 559 + screen_ofy, 2, 0, 8);
			}
		}
	}
	/// <summary>
	/// Digits are produced least-significant first and prepended as num_str_large entries. zketa is
	/// a minimum digit count padded with entry 0: data 7 with zketa 3 yields entries 0, 0, 7. The
	/// do-while always emits at least one digit. data must be non-negative, since a negative
	/// remainder would index below zero.
	/// </summary>
	private string get_str_large_num(GameLib app, int data, int zketa) {
		System.Text.StringBuilder stringBuilder = new System.Text.StringBuilder();
		do {
			int indextPn2 = data % 10;
			data /= 10;
			stringBuilder.Insert(0, num_str_large[indextPn2]);
			if (zketa != 0) {
				zketa--;
			}
		} while (data != 0 || zketa != 0);
		return stringBuilder.ToString();
	}
	/// <summary>
	/// Same digit building as the int version. The remainder of a non-negative long is 0..9, so the
	/// cast to int is exact.
	/// </summary>
	private string get_str_large_numL(GameLib app, long data, int zketa) {
		System.Text.StringBuilder stringBuilder = new System.Text.StringBuilder();
		do {
			int indextPn2 = (int)(data % 10);
			data /= 10;
			stringBuilder.Insert(0, num_str_large[indextPn2]);
			if (zketa != 0) {
				zketa--;
			}
		} while (data != 0 || zketa != 0);
		return stringBuilder.ToString();
	}
	private int get_num_keta(GameLib app, int data) {
		int[] array = new int[6] { 9, 99, 999, 9999, 99999, 999999 };
		int i;
		// The loop counts how many thresholds data exceeds, stopping at the fifth. Results run
		// from 1 to 6: 12345 exceeds 9, 99, 999 and 9999 but not 99999, giving 5. Anything above
		// 99999 gives 6, and zero or negatives give 1.
		for (i = 0; i < array.Length - 1 && data > array[i]; i++) {
		}
		return i + 1;
	}
	private void menu_ckpt_item_draw(GameLib app, int menu_item, int x, int y, int menu_item_type, int menu_item_sel, int key_req) {
		int[] array = new int[6] { -1, -1, -1, -1, -1, -1 };
		// Each array2 row holds the normal pattern, the selected pattern and a sftKeyTbl label
		// index, with -1 meaning none. Only rows 0..33 exist, so a larger menu_item reaching the
		// generic branch throws.
		int[][] array2 = new int[34][] {
			new int[3] { -1, -1, 3 },
			new int[3] { -1, -1, -1 },
			new int[3] { 111, 111, -1 },
			new int[3] { -1, -1, -1 },
			new int[3] { -1, -1, -1 },
			new int[3] { 156, 156, KEY_DIR_27 },
			new int[3] { 146, 146, -1 },
			new int[3] { -1, -1, -1 },
			new int[3] { 150, 150, KEY_DIR_SC_UP },
			new int[3] { 118, 118, KEY_DIR_SC_DN },
			new int[3] { -1, -1, -1 },
			new int[3] { -1, -1, -1 },
			new int[3] { -1, -1, -1 },
			new int[3] { -1, -1, -1 },
			new int[3] { -1, -1, -1 },
			new int[3] { -1, -1, -1 },
			new int[3] { -1, -1, -1 },
			new int[3] { -1, -1, -1 },
			new int[3] { -1, -1, -1 },
			new int[3] { -1, -1, -1 },
			new int[3] { -1, -1, -1 },
			new int[3] { -1, -1, -1 },
			new int[3] { -1, -1, -1 },
			new int[3] { -1, -1, -1 },
			new int[3] { -1, -1, -1 },
			new int[3] { -1, -1, -1 },
			new int[3] { -1, -1, -1 },
			new int[3] { -1, -1, -1 },
			new int[3] { -1, -1, -1 },
			new int[3] { -1, -1, -1 },
			new int[3] { -1, -1, -1 },
			new int[3] { -1, -1, -1 },
			new int[3] { -1, -1, -1 },
			new int[3] { -1, -1, -1 }
		};
		int num = 100;
		int num2 = 100;
		int num3 = 0;
		int num4 = 0;
		// Computes the same alpha as cock_waku_draw's fade, but only reads cock_draw_alpha and
		// never steps it.
		if (app.cock_half_wait < KEY_DIR_26) {
			num = app.cock_draw_alpha;
		} else if (app.cock_draw_alpha != 100) {
			num = app.cock_draw_alpha;
		}
		num = num * app.sys_save[KEY_DIR_30] / 100;
		// A held key_req bit switches the scale to KEY_ALL_WORK_IDX. Each branch then re-centers
		// with the same half-lost-size offset.
		if (key_req != 0 && (app.joy & key_idx_flg_tbl[key_req]) != 0L) {
			num2 = KEY_ALL_WORK_IDX;
		}
		// Items 0 and 3 draw pattern 117 with icade_col_par_get() and a fixed alpha of 100 instead
		// of the fade. With soft_key_ret_hide set, neither the image nor its key region appears.
		if (menu_item == 0 || menu_item == 3) {
			if (app.soft_key_ret_hide == 0) {
				if (num2 != 100) {
					int num8 = get_ptn_width(app, 117);
					int width = get_ptn_height(app, 117);
					num3 = (num8 - num8 * num2 / 100) / 2;
					num4 = (width - width * num2 / 100) / 2;
				}
				draw_ptn_sub2(app, 117, x + num3, y + num4, num2, num2, 0, 100, icade_col_par_get(), 0, 0, 0, 0, 0, 0);
				int num9 = get_ptn_width(app, 117);
				int height = get_ptn_height(app, 117);
				if (key_req != 0) {
					sys_key_req(key_req, x, y, num9, height, 1, 2);
				}
			}
		} else if (menu_item == KEY_DIR_21) {
			if (num2 != 100) {
				int num8 = get_ptn_width(app, 146);
				int width = get_ptn_height(app, 146);
				num3 = (num8 - num8 * num2 / 100) / 2;
				num4 = (width - width * num2 / 100) / 2;
			}
			draw_ptn_sub2(app, 146, x + 10 + num3, y + 10 + num4, num2, num2, 0, num, 100, 0, 0, 0, 0, 0, 0);
			if (key_req != 0) {
				sys_key_req(key_req, x - KEY_DIR_6, y, 90, 90, 1, 2);
			}
		} else if (menu_item == 2) {
			if (num2 != 100) {
				int num8 = get_ptn_width(app, array2[menu_item][0]);
				int width = get_ptn_height(app, array2[menu_item][0]);
				num3 = (num8 - num8 * num2 / 100) / 2;
				num4 = (width - width * num2 / 100) / 2;
			}
			draw_ptn_sub2(app, array2[menu_item][0], x + 10 + num3, y + 10 + num4, num2, num2, 0, num, 100, 0, 0, 0, 0, 0, 0);
			if (key_req != 0) {
				sys_key_req(key_req, x - KEY_DIR_6, y, 90, 90, 1, 2);
			}
		} else if (menu_item == 5) {
			if (num2 != 100) {
				int num8 = get_ptn_width(app, array2[menu_item][0]);
				int width = get_ptn_height(app, array2[menu_item][0]);
				num3 = (num8 - num8 * num2 / 100) / 2;
				num4 = (width - width * num2 / 100) / 2;
			}
			draw_ptn_sub2(app, array2[menu_item][0], x + num3, y + num4, num2, num2, 0, num, 100, 0, 0, 0, 0, 0, 0);
			if (key_req != 0) {
				sys_key_req(key_req, x, y, 90, 90, 1, 2);
			}
		} else if (menu_item == 9 || menu_item == 8) {
			draw_ptn_sub2(app, array2[menu_item][0], x, y, 100, 100, 0, num, 100, 0, 0, 0, 0, 0, 0);
			if (key_req != 0) {
				sys_key_req(key_req, x, y, get_ptn_width(app, array2[menu_item][0]), get_ptn_height(app, array2[menu_item][0]), 1, 2);
			}
		} else if (menu_item != 1) {
			int num6 = 0;
			int num7 = 0;
			if (array[menu_item_type] >= 0) {
				draw_ptn(app, array[menu_item_type], x, y);
				num6 = get_ptn_width(app, array[menu_item_type]);
				num7 = get_ptn_height(app, array[menu_item_type]);
			}
			if (array2[menu_item][menu_item_sel & 1] >= 0) {
				draw_ptn(app, array2[menu_item][menu_item_sel & 1], x, y);
				if (array2[menu_item][2] >= 0) {
					__setColor(app, 16777215);
					setHutiColor(app, 0);
					if (japan) {
						drawString_sub(app, sftKeyTbl[array2[menu_item][2]], x + KEY_DIR_ANA_ALL, y + KEY_DIR_14, 9);
					} else {
						drawString_sub(app, e_sftKeyTbl[array2[menu_item][2]], x + KEY_DIR_ANA_ALL, y + KEY_DIR_14, 9);
					}
				}
				num6 = get_ptn_width(app, array2[menu_item][menu_item_sel & 1]);
				num7 = get_ptn_height(app, array2[menu_item][menu_item_sel & 1]);
			}
			if (key_req != 0) {
				sys_key_req(key_req, x, y, num6, num7, 1, 2);
			}
		} else {
			if (num2 != 100) {
				int num8 = get_ptn_width(app, 97);
				int width = get_ptn_height(app, 97);
				num3 = (num8 - num8 * num2 / 100) / 2;
				num4 = (width - width * num2 / 100) / 2;
			}
			draw_ptn_sub2(app, 97, x + num3, y + num4, num2, num2, 0, num, 100, 0, 0, 0, 0, 0, 0);
			// Item 1 always registers key 8, whatever key_req is.
			sys_key_req(8, x - KEY_DIR_6, y, 90, 90, 1, 2);
		}
	}
	private int get_ptn_width(GameLib app, int ptn) {
		int num = ptn * 4;
		// all_idx maps a pattern to its image slot. A slot whose all_img is -1 reports size 0, so
		// regions built from it are empty.
		int num2 = app.all_idx[ptn];
		if (shared_data.all_img[num2] == -1) {
			return 0;
		}
		return app.all_ptn[num + 2] * 1;
	}
	private int get_ptn_height(GameLib app, int ptn) {
		int num = ptn * 4;
		int num2 = app.all_idx[ptn];
		if (shared_data.all_img[num2] == -1) {
			return 0;
		}
		return app.all_ptn[num + 3] * 1;
	}
	/// <summary>
	/// The touch region matches the window rectangle. sys_key_req_hosei_flg is cleared only for
	/// that call and afterwards is 1, whatever it held before.
	/// </summary>
	private void draw_win_cur_area(GameLib app, int x, int y, int wh, int ht, int mode, long key_req) {
		window_draw3(app, x, y, wh, ht, mode);
		if (key_req != 0) {
			app.sys_key_req_hosei_flg = 0;
			sys_key_req((int)key_req, x, y, wh, ht, 1, 2);
			app.sys_key_req_hosei_flg = 1;
		}
	}
	private void draw_win_cur_area(GameLib app, int x, int y, int wh, int ht, int mode, int col, int rgb_alpha, long key_req) {
		// Same as the window_draw3 overload, but draws through window_draw with an explicit colour
		// and alpha.
		window_draw(app, x, y, wh, ht, mode, col, rgb_alpha);
		if (key_req != 0) {
			app.sys_key_req_hosei_flg = 0;
			sys_key_req((int)key_req, x, y, wh, ht, 1, 2);
			app.sys_key_req_hosei_flg = 1;
		}
	}
	/// <summary>
	/// Returns how many of the SYS_KEY_BUTTON_OFF and SYS_KEY_BUTTON_MOVE_END bits are set in stat:
	/// 0, 1 or 2.
	/// </summary>
	private int sys_stat_ico_draw_sub(GameLib app, int x, int y, int stat, int mode, int scale) {
		int num = 0;
		if ((stat & SYS_KEY_BUTTON_OFF) != 0) {
			num++;
		}
		if ((stat & SYS_KEY_BUTTON_MOVE_END) != 0) {
			num++;
		}
		return num;
	}
	private int get_sc_key_idx(long key) {
		// Returns the first sc_key_tbl index sharing any bit with key. The result is -1 when none
		// do, including for key 0.
		long num = key;
		for (int i = 0; i < sc_key_tbl.Length; i++) {
			if ((num & sc_key_tbl[i]) != 0L) {
				return i;
			}
		}
		return -1;
	}
	private long tap_key_get(int keySta, int keyCnt) {
		// keySta is offset by 14, so 14 maps to sc_key_tbl[0]. keySta 16 with keyCnt 3 ORs entries
		// 2, 3 and 4. keyCnt 0 returns 0.
		keySta -= 14;
		long num = 0L;
		for (int i = keySta; i < keySta + keyCnt; i++) {
			num |= sc_key_tbl[i];
		}
		return num;
	}
	private int get_tap_key_idx(long trg, int keySta, int keyCnt) {
		// The result is relative to keySta: a hit at table entry 3 with keySta 16 gives 1. With no
		// hit the result is -1 - (keySta - 14), for example -3 for keySta 16.
		return get_sc_key_idx(trg & tap_key_get(keySta, keyCnt)) - (keySta - 14);
	}
	private int get_mon_image_size(int idx, int size_flg) {
		// The size table stores two ints per idx. size_flg 1 picks the second and any other value
		// the first, so idx 5 with size_flg 1 reads entry 11.
		int num = 0;
		if (size_flg == 1) {
			num = 1;
		}
		return monster_image_size[idx * 2 + num];
	}
	private int get_sys_image_size(int idx, int size_flg) {
		int num = 0;
		if (size_flg == 1) {
			num = 1;
		}
		return image_file_size[idx * 2 + num];
	}
}
