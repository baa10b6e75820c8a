/*
 * Holds movement, equipment, drawing, save and script helpers that all work on the shared GameLib
 * state, mostly through the scr_hensu variable and scr_flg flag arrays. scr_init calls scr_msg_clr
 * first, then scans scr_data for label markers into scr_label, which get_scr_code later reads to
 * resolve label references. chk_hensu reads values through hensu_chk_data_get before comparing
 * them. chr_soubi_keep must run before ijyou_soubi_chk, because its copies are the fallback values
 * that ijyou_soubi_chk restores. map_item_max_add and map_item_max_get share the four-slot
 * map_item_max_keep_tbl.
 */
using UnityEngine;
using UnityEngine.UI;

public partial class gameSystem
{
	//----------------------------
	// 坂道通行
	private void ice_yuka_mov_chk_sub(GameLib app, int cidx, int midx) {
		bool f;
		
		// Nothing happens while mnuFlg has the KEY_DIR_18 bit set, and nothing happens while
		// variable 299 is zero.
		if ((app.mnuFlg & KEY_DIR_18) != 0) {return;}

		int sx, sy, cel = 60, cnt, Hit;

		if (app.scr_hensu[299] == 0) {
			return;
		}
		
		int kyuka_tbl = gctrl_map_png_idx_get(app);
		
		// Runs if this map's KyukaTbl row names a tile (not -1), or if the floor slot still
		// carries an offset from an earlier frame, so a slide in progress can finish.
		if (KyukaTbl[kyuka_tbl][0] != -1 || app.mov_yuka_x[midx] != 0 || app.mov_yuka_y[midx] != 0) {
			// Samples the tile under the character's centre, offset half a 60-pixel cell from
			// gchr_x/gchr_y, and compares it with the row's tile number.
			if(KyukaTbl[kyuka_tbl][0]==map_ptn_no_get(app, app.gchr_x[cidx]+cel/2,app.gchr_y[cidx]+cel/2, KyukaTbl[kyuka_tbl][1])) {
				sx = 0;
				sy = 0;
				
				// Resets the route and the next-position state before a new slide offset is worked
				// out.
				GSYS.route_ctrl_init(1);
				ply_next_pos_init(app);

				// Facing becomes a full-cell offset: 0 → (+60,0), 1 → (0,-60), 2 → (-60,0), 3 →
				// (0,+60), 4 → (+60,-60), 7 → (+60,+60), 5 → (-60,-60), 6 → (-60,+60). Any other
				// value leaves (0,0).
				if (app.gchr_move_muki[cidx] == 0) {
					sx = cel;
					sy = 0;
				} else if (app.gchr_move_muki[cidx] == 1) {
					sx = 0;
					sy = -cel;
				} else if (app.gchr_move_muki[cidx] == 2) {
					sx = -cel;
					sy = 0;
				} else if (app.gchr_move_muki[cidx] == 3) {
					sx = 0;
					sy = cel;
				} else if (app.gchr_move_muki[cidx] == 4) {
					sx = cel;
					sy = -cel;
				} else if (app.gchr_move_muki[cidx] == 7) {
					sx = cel;
					sy = cel;
				} else if (app.gchr_move_muki[cidx] == 5) {
					sx = -cel;
					sy = -cel;
				} else if (app.gchr_move_muki[cidx] == 6) {
					sx = -cel;
					sy = cel;
				}
				f = false;
				// Probes from the full cell back toward the character, shrinking each non-zero
				// axis by cel/cel_move_cnt per passing probe. With cel_move_cnt 4, x probes go 60,
				// 45, 30, 15. f ends true only if every probe passes; on the first failure, sx/sy
				// keep that probe's offset.
				for (cnt = 0; cnt < cel_move_cnt; cnt++) {
					Hit = mov_hit_chk(app, cidx, (short)(app.gchr_x[cidx] + sx), (short)(app.gchr_y[cidx] + sy),
						app.gchr_move_muki[cidx], 0);
					// A probe passes when the hit value reaches atrWlk[1] or has bit 8192 set.
					if (Hit >= app.atrWlk[1] || (Hit & 8192) != 0) {
						f = true;   // WALK_OK
					} else {
						f = false;
						break;
					}
					if (f) {
						if (sx != 0) {
							if (sx > 0) {
								sx -= cel / cel_move_cnt;
							} else {
								sx += cel / cel_move_cnt;
							}
						}
						if (sy != 0) {
							if (sy > 0) {
								sy -= cel / cel_move_cnt;
							} else {
								sy += cel / cel_move_cnt;
							}
						}
					}
				}

				// A diagonal whose whole path passed is tested again one axis at a time, each with
				// a single step of cel/cel_move_cnt.
				if (f == true && (app.gchr_move_muki[cidx] >= 4 && app.gchr_move_muki[cidx] <= 7)) {
					f = false;

					int mkeep, sy_plus, sx_plus;
					int mukeep;
					if (app.gchr_move_muki[cidx] == 4) {
						sx = cel;
						sy = -cel;
						sx_plus = cel / cel_move_cnt;
						sy_plus = -cel / cel_move_cnt;
						mkeep = 1;
						mukeep = 0;
					} else if (app.gchr_move_muki[cidx] == 7) {
						sx = cel;
						sy = cel;
						sx_plus = cel / cel_move_cnt;
						sy_plus = cel / cel_move_cnt;
						mkeep = 3;
						mukeep = 0;
					} else if (app.gchr_move_muki[cidx] == 5) {
						sx = -cel;
						sy = -cel;
						sx_plus = -cel / cel_move_cnt;
						sy_plus = -cel / cel_move_cnt;
						mkeep = 1;
						mukeep = 2;
					} else {
						sx = -cel;
						sy = cel;
						sx_plus = -cel / cel_move_cnt;
						sy_plus = cel / cel_move_cnt;
						mkeep = 3;
						mukeep = 2;
					}

					// If the step along x alone fails, facing becomes mukeep (0 or 2) and sy is
					// dropped. If the step along y alone fails, facing becomes mkeep (1 or 3) and
					// sx is dropped. The stepwise probe then reruns on the remaining axis.
					Hit = mov_hit_chk(app, cidx, (short)(app.gchr_x[cidx] + sx_plus),
						(short)(app.gchr_y[cidx]), app.gchr_move_muki[cidx], 0);
					if (Hit >= app.atrWlk[1] || (Hit & 8192) != 0) {
						Hit = mov_hit_chk(app, cidx, (short)(app.gchr_x[cidx]), (short)(app.gchr_y[cidx] + sy_plus),
							app.gchr_move_muki[cidx], 0);
						if (Hit >= app.atrWlk[1] || (Hit & 8192) != 0) {
							f = true;   // WALK_OK
						} else {
							f = false;
							app.gchr_move_muki[cidx] = (sbyte) mkeep;
							sx = 0;
						}
					} else {
						f = false;
						app.gchr_move_muki[cidx] = (sbyte) mukeep;
						sy = 0;
					}

					if (!f) {
						for (cnt = 0; cnt < cel_move_cnt; cnt++) {
							Hit = mov_hit_chk(app, cidx, (short)(app.gchr_x[cidx] + sx), (short)(app.gchr_y[cidx] + sy),
								app.gchr_move_muki[cidx], 0);
							if (Hit >= app.atrWlk[1] || (Hit & 8192) != 0) {
								f = true;   // WALK_OK
							} else {
								f = false;
								break;
							}
							if (f == true) {
								if (sx != 0) {
									if (sx > 0) {
										sx -= cel / cel_move_cnt;
									} else {
										sx += cel / cel_move_cnt;
									}
								}
								if (sy != 0) {
									if (sy > 0) {
										sy -= cel / cel_move_cnt;
									} else {
										sy += cel / cel_move_cnt;
									}
								}
							}
						}
					}

				}
				// A failed probe leaves its offset in the floor slot as the per-frame push. When
				// every probe passes, the push is cleared and -2113 (which is ~2112) clears flag
				// bits 64 and 2048.
				if (!f) {
					app.mov_yuka_x[midx] = (short) sx;
					app.mov_yuka_y[midx] = (short) sy;
				} else {
					app.mov_yuka_x[midx] = 0;
					app.mov_yuka_y[midx] = 0;
					app.gchr_flg[cidx] &= -2113;
				}

			} else {
				// 坂の降り口に到着
				if ((app.gchr_flg[cidx] & 2048) != 0) {
					// Off the slope tile with bit 2048 still set, the push stops and the current
					// position is recorded as ply_old.
					app.mov_yuka_x[midx] = 0;
					app.mov_yuka_y[midx] = 0;
					app.gchr_flg[cidx] &= -2113;
					app.ply_old_x = app.gchr_object_x[cidx];
					app.ply_old_y = app.gchr_object_y[cidx];
				}
			}
			// The push is applied only while SYS_KEY_BUTTON_MOVE_END is clear.
			if ((app.gchr_flg[cidx] & SYS_KEY_BUTTON_MOVE_END) == 0) {
				if (app.mov_yuka_x[midx] != 0 || app.mov_yuka_y[midx] != 0) {
					app.gchr_object_x[cidx] += app.mov_yuka_x[midx];
					app.gchr_object_y[cidx] += app.mov_yuka_y[midx];
					if (app.gchr_move_muki[cidx] == 0 || app.gchr_move_muki[cidx] == 2) {
						// Snaps the moving axis to the nearest cell: 95 → (95+30)/60*60 = 120, and
						// 85 → 60. Diagonal facings are not snapped.
						app.gchr_object_x[cidx] = (short) (((app.gchr_object_x[cidx] + cel / 2) / cel) * cel);
					} else if (app.gchr_move_muki[cidx] == 1 || app.gchr_move_muki[cidx] == 3) {
						app.gchr_object_y[cidx] = (short) (((app.gchr_object_y[cidx] + cel / 2) / cel) * cel);
					}
					// Sets bits 64 and 2048, the same pair cleared above when the slide ends.
					app.gchr_flg[cidx] |= (2112 & 65535);
					app.sftKeyChg = 0;
					app.sftKeyChg2 = 0;

				}
			}
		}
	}

	//--------------------------------------------------
	//技消費SPを取得
	//技キャラ消費SPが 0 以下の時は1になるので注意
	private int ace_shouhi_sp_get(GameLib app, int idx, int sp, int skl_idx) {
		//装備によって消費SPを上下させる

		//--------------------------------------------------
		//SP消費量が変わる装備

		if (sp == -1) {
			// An sp of -1 means "look it up": in battle from btl_chr_sp_write[idx]. Outside
			// battle, idx is a party slot, and variable 269+idx gives the character whose base
			// sits at 410+character.
			if (app.battle_flg) {
				sp = app.btl_chr_sp_write[idx];
			} else {
				sp = app.scr_hensu[410 + app.scr_hensu[269 + idx]];
			}
		}

		// Equipment changes the cost only for skills below KEY_DIR_16.
		if (skl_idx < KEY_DIR_16) {
			// The reductions stack and each one floors at 1. For 20 with items 130 and 235: 20 →
			// 10 → 5. For 10 with 130 and 258: 5, then 5>>2 = 1. A cost of 0 with item 130 becomes
			// 1.
			if (chr_soubi_chk(app, idx, 130) != 0) {
				//たけとんぼう
				sp >>= 1;
				if (sp <= 0) {
					sp = 1;
				}
			}
			if (chr_soubi_chk(app, idx, 235) != 0) {
				//やりキラー
				sp >>= 1;
				if (sp <= 0) {
					sp = 1;
				}
			}
			if (chr_soubi_chk(app, idx, 257) != 0) {
				//ふうじんそう
				sp >>= 1;
				if (sp <= 0) {
					sp = 1;
				}
			}
			if (chr_soubi_chk(app, idx, 258) != 0) {
				//しゅくふくのたま
				sp >>= 2;
				if (sp <= 0) {
					sp = 1;
				}
			}
			//--------------------------------------------------
			//SP消費によるダメージ消滅処理
			if (app.battle_flg) {
				// In battle these checks run after the halving and override it with 0:
				// btl_chr_flg2 bit 4096 or item 199 always do, item 224 only for skills with table
				// bit 1, and item 225 only for skills with bit 2.
				if ((app.btl_chr_flg2[idx] & 4096) != 0 || chr_soubi_chk(app, idx, 199) != 0) {
					sp = 0;
				} else if (chr_soubi_chk(app, idx, 224) != 0 && (skill_data_tbl[skl_idx][1] & 1) != 0) {
					sp = 0;
				} else if (chr_soubi_chk(app, idx, 225) != 0 && (skill_data_tbl[skl_idx][1] & 2) != 0) {
					sp = 0;
				}
			}
		}
		return sp;
	}
	int get_wep_type(GameLib app, int chr, int mode) {
		// Returns column 0 of the character's row; app and mode do not affect the result.
		return chr_soubi_wep_tbl[chr][0];
	}


	int get_wep_type_tbl_idx(GameLib app, int chr, int type) {
		int idx = -1;
		// A type of -1 stands for the column-0 type, so that case returns index 0.
		if (type == -1) {
			type = get_wep_type(app, chr, 0);
		}
		for (idx = 0; idx < 3; idx++) {
			if (chr_soubi_wep_tbl[chr][idx] == type) {
				break;
			}
		}
		// A type missing from all three columns also falls back to 0, so the result is always 0 to
		// 2.
		if (idx == 3) {
			idx = 0;
		}
		return idx;
	}
	//-------------------------------------------------
	//画像の描画(タイム、ゴールド)
	//--------------------------
	void time_draw(GameLib app, int x, int y, int hour, int minute, int second) {
		// An hour of -1 draws dashes in all three fields, since the minute and second branches
		// also test hour. Dashes step left by KEY_DIR_5 from each field's right edge: x-114 for
		// hours, x-57 for minutes and x for seconds.
		int sx;

		// 時間
		if (hour == -1) {
			for (sx = 0; sx < 3; sx++) {
				drawString_sub(app, "－",x - 114 - sx * KEY_DIR_5, y, 8);
			}
		} else {
			draw_kazu_str_sub(app, hour, 1, x - 114, y, 1, 8, KEY_DIR_5);
		}

		// ：
		drawString_sub(app, "：", x - 95, y, 8);

		// 分
		if (hour == -1) {
			for (sx = 0; sx < 2; sx++) {
				drawString_sub(app, "－",x - 57 - sx * KEY_DIR_5, y, 8);
			}
		} else {
			draw_kazu_str_sub(app, minute, 2, x - 57, y, 1, 8, KEY_DIR_5);
		}

		// ：
		drawString_sub(app, "：", x - KEY_DIR_24, y, 8);

		// 秒
		if (hour == -1) {
			for (sx = 0; sx < 2; sx++) {
				drawString_sub(app, "－",x - sx * KEY_DIR_5, y, 8);
			}
		} else {
			draw_kazu_str_sub(app, second, 2, x, y, 1, 8, KEY_DIR_5);
		}
	}
	//----------------------
	// 改造用タイム、ゴールド描画
	void time_gold_draw(GameLib app, int x, int y) {
		__setColor(app, 0xFFFFFF);
		setShadowColor(app, 0);
		
		// In battle, btl_shouhi_agp_num is added to the stored point value for display only; the
		// stored value is not changed.
		if (!app.battle_flg) {
			// 改造ポイント描画
			draw_kazu_str_sub(app, sint_get(app, app.kakin_hensu, 0), 1, x, y + KEY_DIR_14, 1, 8, KEY_DIR_5);
		} else {
			draw_kazu_str_sub(app, sint_get(app, app.kakin_hensu, 0) + app.btl_shouhi_agp_num, 1, x, y + KEY_DIR_14, 1, 8, KEY_DIR_5);
		}
		
		__setColor(app, 0xFFBA00);
		// When japan is true, the labels are drawn in full-width characters, in colour 0xFFBA00
		// after white numbers. Gold sits on row y and points on row y+KEY_DIR_14.
		if (japan == true) {
			drawString_sub(app, "ＡＤＰ", x + KEY_DIR_10, y - 1 + KEY_DIR_14, 8);
		} else {
			drawString_sub(app, "ADP ", x + KEY_DIR_10, y - 1 + KEY_DIR_14, 8);
		}
		
		// ゴールド描画
		__setColor(app, 0xFFFFFF);
		draw_kazu_str_sub(app, sint_get(app, app.scr_hensu, 308), 1, x, y, 1, 8, KEY_DIR_5);
		__setColor(app, 0xFFBA00);
		if (japan == true) {
			drawString_sub(app, "ＧＯＬＤ", x + KEY_DIR_10, y - 1, 8);
		} else {
			drawString_sub(app, "Gold ", x + KEY_DIR_10, y - 1, 8);
		}
	}
	
	//-------------------------------------------------
	//不正な装備データの確認
	void ijyou_soubi_chk(GameLib app) {
		for (int i = 0; i < 6; i++) {
			// A negative slot is empty and left alone. A value outside its group's range (60–179,
			// 180–239, 240–299) is replaced by the copy saved by chr_soubi_keep if that copy is in
			// range, otherwise by -1.
			if (app.scr_hensu[514 + i] >= 0) {
				if (app.scr_hensu[514 + i] >= 60 && app.scr_hensu[514 + i] < 180) {
				} else {
					if (app.keep_wep_tbl[i] >= 60 && app.keep_wep_tbl[i] < 180) {
						app.scr_hensu[514 + i] = app.keep_wep_tbl[i];
					} else {
						app.scr_hensu[514 + i] = -1;
					}
				}
			}

			if (app.scr_hensu[522 + i] >= 0) {
				if (app.scr_hensu[522 + i] >= 180 && app.scr_hensu[522 + i] < 240) {
				} else {
					if (app.keep_amr_tbl[i] >= 180 && app.keep_amr_tbl[i] < 240) {
						app.scr_hensu[522 + i] = app.keep_amr_tbl[i];
					} else {
						app.scr_hensu[522 + i] = -1;
					}
				}
			}
			if (app.scr_hensu[530 + i] >= 0) {
				if (app.scr_hensu[530 + i] >= 240 && app.scr_hensu[530 + i] < 300) {
				} else {
					if (app.keep_ace_tbl[i] >= 240 && app.keep_ace_tbl[i] < 300) {
						app.scr_hensu[530 + i] = app.keep_ace_tbl[i];
					} else {
						app.scr_hensu[530 + i] = -1;
					}
				}
			}
		}
	}
	//装備データのチェック用キープ
	void chr_soubi_keep(GameLib app) {
		for (int i = 0; i < 6; i++) {
			// Snapshots the three six-entry slot groups that ijyou_soubi_chk uses as fallbacks; it
			// must run while the slots are valid.
			app.keep_wep_tbl[i] = app.scr_hensu[514 + i];
			app.keep_amr_tbl[i] = app.scr_hensu[522 + i];
			app.keep_ace_tbl[i] = app.scr_hensu[530 + i];
		}
	}
	// パラメータの値を装備から再取得
	int chr_para_get(GameLib app, int chr, int mode) {
		int w = 0;

		// Each mode sums the same character's entries from up to three variable blocks; modes 6
		// and 8 read through sint_get2 with a second index. An unknown mode returns 0.
		if (mode == 6) {
			//精神
			w = sint_get2(app, app.scr_hensu, 394 + chr, 1115 + chr);
		} else if (mode == 8) {
			//精神防御
			w = sint_get2(app, app.scr_hensu, 402 + chr, 1123 + chr) + sint_get2(app, app.scr_hensu, 546 + chr, 1131 + chr) + sint_get2(app, app.scr_hensu, 722 + chr, 1139 + chr);
		} else if (mode == 7) {
			w = app.scr_hensu[410 + chr];
		} else if (mode == 9) {
			//スプリンクラー
			w = app.scr_hensu[418 + chr] + app.scr_hensu[554 + chr] + app.scr_hensu[730 + chr];
		} else if (mode == 0 || mode == 2) {
			//攻撃力
			w = app.scr_hensu[474 + chr] + app.scr_hensu[562 + chr] + app.scr_hensu[936 + chr];
			// Only mode 0 adds the table value for the item in slot 514+chr, and only mode 1 adds
			// the table value for slot 522+chr. Modes 2 and 3 return the bare sums.
			if (mode == 0 && app.scr_hensu[514 + chr] >= 60) {
				w += wep_str_tbl[app.scr_hensu[514 + chr] - 60];
			}
		} else if (mode == 1 || mode == 3) {
			//守備者値
			w = app.scr_hensu[490 + chr] + app.scr_hensu[570 + chr] + app.scr_hensu[944 + chr];
			if (mode == 1 && app.scr_hensu[522 + chr] >= 180) {
				w += amr_def_tbl[app.scr_hensu[522 + chr] - 180];
			}
		} else if (mode == 4) {
			//素早さ
			w = app.scr_hensu[498 + chr] + app.scr_hensu[586 + chr] + app.scr_hensu[960 + chr];
		} else if (mode == 5) {
			//命中率
			w = app.scr_hensu[506 + chr] + app.scr_hensu[578 + chr] + app.scr_hensu[952 + chr];
		}
		// Modes 6 and 8 cap at 99999 and every other mode at 9999. Values below zero are not
		// raised.
		if (mode == 2 || mode == 3 || mode == 4 || mode == 5) {
			//--------------------------------------------------
			//キャラクタが使用するパラメータ制限(その他)
			if (w > 9999) {
				w = 9999;
			}
		} else if (mode == 6 || mode == 8) {
			if (w > 99999) {
				w = 99999;
			}
		} else if (w > 9999) {
			w = 9999;
		}
		return w;
	}


	//-------------------------------------------------
	//状態異常アイコンの設定
	int sys_stat_ico_draw(GameLib app, int x, int y, int stat) {
		// Forwards with the extra arguments fixed at 0 and 100.
		return sys_stat_ico_draw_sub(app, x, y, stat, 0, 100);
	}
	//-------------------------------------------------
	//宝箱アイテム獲得数の登録
	void map_item_max_add(GameLib app, int tbox_pla_no, int tbox_idx) {
		if (tbox_pla_no == -1) {
			tbox_pla_no = app.scr_hensu[260];
		}
		for (int nen = 0; nen < 4; nen++) {
			// Takes the first slot that is empty (map 0) or already holds this map. A tbox_pla_no
			// of -1 means the current map in variable 260. If all four slots hold other maps,
			// nothing is recorded. Map numbers are kept as sbyte.
			if (app.map_item_max_keep_tbl[nen][0] == 0 || app.map_item_max_keep_tbl[nen][0] == tbox_pla_no) {
				app.tbox_map_idx_tbl[tbox_idx] = (sbyte) tbox_pla_no;
				app.map_item_max_keep_tbl[nen][0] = (sbyte) tbox_pla_no;
				// Each call adds one to the slot's count, so calling twice for one box counts it
				// twice.
				app.map_item_max_keep_tbl[nen][1]++;
				break;
			}
		}
	}

	//入手済みかチェック
	int map_item_max_get(GameLib app, int sav_pla_no) {
		int i;
		int rv = 0;
		// Returns the count of the first slot holding sav_pla_no, or 0 when no slot matches.
		for (i = 0; i < 4; i++) {
			if (app.map_item_max_keep_tbl[i][0] == sav_pla_no) {
				rv = app.map_item_max_keep_tbl[i][1];
				break;
			}
		}
		return rv;
	}
	//-------------------------------------------------
	//ゴールド増減
	void hen_gold_add(GameLib app, int gold) {
		int w;
		
		w = sint_get(app, app.scr_hensu, 308);
		

		w += gold;
		
		// ゴールドの上限
		if (w >= 99999999) {
			w = 99999999;
		}

		if (gold < 0) {
			// ゴールドの最低値
			if (w <= 0) {
				w = 0;
				gold = sint_get(app, app.scr_hensu, 308) * -1;
			}
			// Only decreases add to the running total in 1005, which caps at 99999999 before
			// trophy_data_chk reads it.
			sint_add(app, app.scr_hensu, 1005, gold * -1);
			if (sint_get(app, app.scr_hensu, 1005) > 99999999) {
				sint_set(app, app.scr_hensu, 1005, 99999999);
			}
			trophy_data_chk(app, 1005);
		}
		sint_set(app, app.scr_hensu, 308, w);
	}
	//-------------------------------------------------
	//シナリオから呼ばれる図鑑登録
	void mon_zukan_set(GameLib app, int mon_num, int flg) {
		// Sets the bit at position mon_num*2 through byte_bit_set, so monster 5 uses position 10.
		byte_bit_set(app, app.scr_flg, 1331, 100, mon_num * 2, 1);
	}
	//-------------------------------------------------
	//キャラクタのクイックセーブ
	void q_save(GameLib app, int x, int y, int muki) {
		int w = 0;
		//--------------------------
		//グローバルスイッチ
		for (w = 0; w < 2000; w++) {
			// Copies the first 2000 flags and 4000 variables. Position and facing are then written
			// into the copy only (294, 295, 1110), leaving the live variables unchanged.
			app.mem_flg_q[w] = app.scr_flg[w];
		}

		// 変数
		for (w = 0; w < 4000; w++) {
			app.mem_hensu_q[w] = app.scr_hensu[w];
		}
		app.mem_hensu_q[294] = (short) x;
		app.mem_hensu_q[295] = (short) y;
		app.mem_hensu_q[1110] = (short) muki;
	}

	// 整列チェック処理
	//-----------------------------------
	void narabi_chk(GameLib app) {
		int p,i;

		// p counts party slots 269–272 up to the first negative one, so a gap hides the slots
		// after it.
		for (p = 0; p < 4; p++) {
			if (app.scr_hensu[269 + p] < 0) {
				break;
			}
		}
		for (i = 0; i < p; i++) {
			// Each counted member's value at 538+member is lowered to 2 when larger, so 5 becomes
			// 2.
			if (app.scr_hensu[538 + app.scr_hensu[269 + i]] >= 2) {
				app.scr_hensu[538 + app.scr_hensu[269 + i]] = 2;
			}
		}
	}
	//-------------------------------------------------
	//劇画初期化
	void scr_init(GameLib app, int datIdx, int scr_size) {
		int m,i,q;
		int scr_len;

		// The message clear runs first and reads variable 7 to pick the message position. Variable
		// 7 is reset to 0 only later in this method, so the clear uses the earlier value.
		scr_msg_clr(app);

		// Chained assignment: every counter here ends up zero.
		app.uin_sindo = app.sel_idx = app.uin_cnt = (short) (app.uin_cnt_copy = app.uin_cnt_max = 0);

		app.scr_idx = -1;

		app.scr_msg_idx_mem = -1; // スクリプト現在位置保存を破棄
		app.scr_msg_idx     = -1; // スクリプト位置保持フラグ初期化

		// メッセージ送りウエイト処理の初期化
		app.scr_msg_wait_cnt = 0;
		app.scr_msg_wait = app.old_scr_msg_wait = 0;
		app.scr_msg_spd = 0;
		

		app.mes_fuki_bit = 0;
		app.mes_fuki_cnt = 0;
		app.mes_flg_bit = app.mes_hen_bit = app.mes_befe_cnt = app.item_set_cnt = app.item_clr_cnt = app.top_msg_set_cnt = app.tefe_set_cnt = 0;
		app.mes_flg_cnt = app.mes_hen_cnt = app.mes_befe_bit = app.item_set_flg = app.item_clr_flg = app.top_msg_set_flg = app.tefe_set_flg = 0;
		app.mes_flg_hen_rnd_bit = app.mes_flg_hen_rnd_cnt = 0;
		app.mes_medal_flg = app.mes_vib_flg = app.mes_gold_flg = 0;
		app.scr_voice_req_flg = app.scr_snd_req_flg = app.scr_bgm_req_flg = 0;
		
		app.mes_clear_save_flg = 0;
		app.mes_kakin_point_flg = 0;
		
		for (i = 0; i < 100; i++) {
			app.tefe_lock_tbl[i] = -1;
		}
		app.tefe_lock_cnt = 0;
		for (i = 0; i < 30; i++) {
			app.top_msg_tbl[i][0] = 9999;
			app.top_msg[i] = "";
		}
		app.top_msg_tbl_cnt = 0;
		app.top_msg_flg = 0;
		app.top_msg_id = 0;
		app.mes_worp_flg = 0;
		app.msg_null_flg = 1;


		// ミニマップ休止フラグクリア
		app.mini_map_wait = 0;
		
		txt_spd_chg(app);
		
   
		scr_len = scr_size;

		// ラベル登録
		for (m = 0; m < 200; m++) {
			app.scr_label[m] = 0;
		}

		// 出力バッファの初期化
		for (i = 0; i < 4; i++) {
			app.now_scr_msg[i] = "";
			app.save_now_scr_msg[i] = "";
			app.scr_keep_msg_line[i] = 0;
		}

		app.scr_keep_msg_idx2 = 0;

		m = i = 0;
		// Looks for the byte pair 255, 252. The second byte must equal 252, so its low two bits
		// are 0 and the label number q is the third byte. The label records m+3, just past the
		// three marker bytes. The first label found also becomes the start position. m += 2 skips
		// the marker, and stopping at scr_len-3 keeps m+2 in range.
		for (m = 0; m < scr_len - 3; m++) {
			if ((app.scr_data[m] & 255) == 255 && (app.scr_data[m + 1] & 255) == 252) {
				// ラベルが読み込み位置より大きいか？
				q = (app.scr_data[m + 1] & 3) * SYS_KEY_BUTTON_ON + (app.scr_data[m + 2] & 255);
				app.scr_label[q] = m + 3;
				if (app.scr_idx == -1) {
					// ...なら、カレント位置より大きいラベルを記録
					app.scr_idxw = app.scr_idx = m + 3;
				}
				m += 2;
			}
		}

		// キャラメイク中フラグ
		app.chrMakChk = false;
		
		app.mov_next_chk = false;
		app.mov_next_flg = false;
		
		app.bup_not_clr = false;
		
		app.ret_cnt = (short) 0;
		
		app.scr_flg[36] = app.scr_flg[0] = app.scr_flg[13] = app.scr_flg[16] = app.scr_flg[17] = 0;
		for (m = 6; m <= 9; m++) {
			app.scr_flg[m] = 0;
		}

		app.scr_hensu[0] = 0; //フィールド画面復帰後の起動スクリプト番号
		
		//クリア フィールドIDの初期化
		app.scr_hensu[6] = 0;
		app.scr_hensu[7] = 0;
		//エリアマップイメージIDの初期化
		app.scr_hensu[278] = 9999;

		app.makParCnt = 0;
		app.set_par_flg = 0;
		app.name_win_cod = 999;
		app.yad_plate_flg = 0;
		app.scr_msg_disp_up_flg = 0;

		app.scr_msg_win_put_flg = 0;
		app.msg_jmp_flg = 0;
		app.msg_if_jyoken = -1;
		app.msg_jmp_x = app.msg_jmp_y = app.msg_jmp_muki = -1;
		app.ply_atr_now_eve_set_flg = true;
		app.scr_msg_fuki_cancel_flg = 0;
		app.scr_msg_fuki_pos_x = 0;

		app.scr_hensu[250] = 0;
		app.scr_unprotect_flg = 0;
		app.scr_work32 = 0;
		
		// 変数318リセット
		app.scr_hensu[318] = 0;
		
		//--------------------------------
		//halfdraw用
		app.data_FlgHalfDrawAlphaWait = 0;

		app.rireki_disp_flg = 0;
	}
	void set_scr_work(GameLib app, int idx, int num){
		// Stores num little-endian: 0x1234 writes 0x34 then 0x12. Bits above 16 are lost.
		app.scr_data[idx] = (sbyte) (num & 255);
		app.scr_data[idx + 1] = (sbyte) ((num >> 8) & 255);
	}
	//----------------------------------------
	//スクリプトから値を取得
	//----------------------------------------
	// 0～65535
	//セットできるのは0～65535の値
	//---------------------------------
	int get_scr_code(GameLib app, int idx, int mode) {
		// The raw bytes and any label index are left in get_w, get_w2 and get_lidx on app after
		// the call.
		app.get_w = app.scr_data[idx] & 255;
		app.get_w2 = app.scr_data[idx + 1] & 255;

		// Mode 0 reads one code byte. The pair 255,252 means end and returns 255. A first byte
		// from 252 to 254 is a label reference: first byte 253 with second byte 5 gives index
		// (1<<8)+5 = 261, and the byte at that label's position is returned.
		if (mode == 0) {
			if (app.get_w == 255 && app.get_w2 == 252) {
				//end
				return 255;
			}
			// ラベル？
			if (app.get_w != 255 && app.get_w >= 252) {
				app.get_lidx = ((app.get_w & 3) << 8) + app.get_w2;
				app.get_w = app.scr_data[app.scr_label[app.get_lidx]] & 255;
			}
		} else if (app.get_w != 255 && app.get_w >= 252) {
			// ラベル？
			app.get_lidx = ((app.get_w & 3) << 8) + app.get_w2;
			// Mode 2 returns a label's stored position, or -1 when the bytes are not a label.
			// Other modes read a little-endian value from the label target or from the two bytes
			// themselves: 0x10,0x02 → 528.
			if (mode == 2) {
				return app.scr_label[app.get_lidx];
			}
			app.get_w = app.scr_data[app.scr_label[app.get_lidx]] & 255;
			app.get_w += (app.scr_data[app.scr_label[app.get_lidx] + 1] & 255) << 8;
			app.get_w &= 65535;
		} else {
			if (mode == 2) {
				return -1;
			}
			app.get_w += app.get_w2 << 8;
			app.get_w &= 65535;
		}
		return app.get_w;
	}
	int get_byte_code(GameLib app, int idx) {
		int ret = -1;
		// Masking turns the signed byte into 0–255, so -4 reads as 252.
		ret = (app.scr_data[idx] & 255);
		return ret;
	}
	//---------------------------
	//出力バッファの初期化
	//---------------------------
	// メッセージ初期化処理
	void scr_msg_clr(GameLib app) {
		int i;
		// These tables are indexed by variable 7, so only 0 and 1 are valid there.
		int[] ktanex = new int[]{64,76};
		int[] ktaney = new int[]{186,191};
		short[] mFlg = new short[]{1544,1072};
		
		app.bk_scr_msg_up_flg = 0;
		app.bk_scr_msg_user_x = -1;
		app.bk_scr_msg_user_y = -1;
		

		// メッセージ送り待ちの高さ
		msg_skip_wait = 5;
		//オートメッセージ表示フラグ
		msg_show_flg = 0;

		app.scr_msg_draw_cnt_old = 0;
		app.scr_msg_draw_cnt = 0;
		app.scr_msg_record = 0;
		app.scr_msg_draw_chk = 0;

		app.scr_msg_draw_flg_cnt = 0;
		app.scr_msg_draw_flg_cnt_max = 0;
		
		
		for (i = 0; i < 4; i++) {
			// バッファ
			app.now_scr_msg[i] = "";
			
			// back用保存バッファ
			app.save_now_scr_msg[i] = "";
			
			// バッファ用保持変数
			// 0 ～ 2
			app.scr_keep_msg_line[i] = 0;

			app.scr_msg_draw_flg[i] = 0;
		}
		

		// メッセージ履歴保持用
		// ４行に満たないメッセージの対策
		for (i = 0; i < 3; i++) {
			// バックアップ
			app.bk_scr_msg[i] = "";
			app.bk_a_msg[i] = "";
			// scr_msg 可変長配列自体がnullならbkに退避しない
			if(app.scr_msg[i] != null) {
				app.bk_scr_msg[i] = app.scr_msg[i];
				app.bk_a_msg[i] = app.a_msg[i].ToString();

				app.bk_scr_msg_up_flg = app.scr_msg_up_flg;
				app.bk_scr_msg_user_x = app.scr_msg_user_x;
				app.bk_scr_msg_user_y = app.scr_msg_user_y;
			}
			
			//注意 
			// scr_msg_cnt は scr_msg 自体が内容ががあっても
			// [ 0 ]、[ 1 ]、[ 2 ]の内0番となる場合がある
			// 更にmaxが0の場合は1文字ずつ表示してしまう
			app.scr_msg[i] = "";
			app.scr_msg_cnt[i] = 0;
			
		}
		
		// フキダシ処理情報クリア
		fukidasi_ctrl(app, 254);
		
		// 文字出力バッファの位置と文字数リセット
		app.scr_msg_put_cnt = 0;
		app.scr_msg_cnt_max = 0;

		// ランダム選択肢処理クリア
		app.rnd_line_sta = 10;
		app.rnd_line_end = 0;
		app.rnd_idx = -1;
		app.can_idx = -1;
	
		// 選択肢処理クリア
		app.kaiwa_sel_flg = 0;
		app.sel_cnt = 0;
		app.uin_cnt = app.sel_idx = app.uin_cnt_max = 0;
		
		// 描画設定クリア
		app.scr_msg_wait_cnt = 0;
		app.scr_msg_wait = 0;
		app.scr_msg_line = 0;
		// 表示位置の種類を区別するフラグ
		app.scr_msg_x = ktanex[app.scr_hensu[7]];
		app.scr_msg_y = ktaney[app.scr_hensu[7]];
		app.uin_posi[0][2] = 0;
		
		// BGのタイプ
		app.msgFlg = mFlg[app.scr_hensu[7]];
		app.cur_center_flg = 0;
		app.cur_msg_len = 0;
		
		app.msg_null_flg = 1;
		
		// 文字列サイズ
		app.scr_msg_up_flg = 0;

		app.a_msg[0].Length = 0;
		app.a_msg[1].Length = 0;
		app.a_msg[2].Length = 0;

		app.sync_time = 90;
		app.scr_yad_flg = 0;
		app.scr_tp_add_flg = 0;
		app.scr_font_size = -1;
		app.scr_msg_user_x = -1;
		
		// スクリプトFFFC対応で未使用のバイトになった２バイト分を作業用変数に使用 
		app.scr_work32 = 0; // WinScr.cs で対応してない
		
		app.scr_msg_sel_wait = 0;
		
		app.tbox_wep_param[0] = 0;
		
		app.bup_all_clr_flg = 0;
	}

	//--------------------------
	//劇画変数と値をチェック
	//--------------------------
	// 変数番号と値をチェック
	int hensu_chk_data_get(GameLib app, int hensu_no, int num) {
		int data, i, il, tmp;
		int[] yuusai = new int[] { 0, 1, 2 };
		int ss;

		// Codes without a case return the raw variable.
		data = app.scr_hensu[hensu_no];
		switch (hensu_no) {
		case 91:
			// Returns num if it appears in any of the six slots 269–274, else -1.
			data = -1;
			// 登録していたら
			for (i = 0; i < 6; i++) {
				if (app.scr_hensu[269 + i] == num) {
					data = num;
					break;
				}
			}
			break;
		case 92:
			if (data != app.gchr_muki[app.plyIdx]) {
				// Always yields the player's facing masked to a byte.
				data = app.gchr_muki[app.plyIdx] & 255;
			}
			break;
		case 43:
			// 最強の戦士判定 AP>HP>MP
			for (i = 0; i < yuusai.Length - 1; i++) {
				for (il = yuusai.Length - 1; il > i; il--) {
					if (app.scr_hensu[39 + yuusai[il - 1]] < app.scr_hensu[39 + yuusai[il]]) {
						tmp = yuusai[il];
						yuusai[il] = yuusai[il - 1];
						yuusai[il - 1] = tmp;
					}
				}
			}
			//宵越しのカネはない
			if (app.scr_flg[187] != 0) {
				ss = 100;
			} else {
				ss = 85;
			}
			if (app.scr_hensu[39+yuusai[0]] >= ss) {
				data = yuusai[0];
			} else {
				data = 99;
			}
			break;
		case 34:
			data = 0;
			// Gives 1 once the held count reaches the current maximum.
			if (get_have_wep_num(app) >= get_now_wep_have_max(app)) {
				data = 1;
			}
			break;
		case 35:
			data = 1;
			// Gives 1 while ad_disable_chk returns true.
			if (!ad_disable_chk()) {
				data = 0;
			}
			break;
		default:
			break;
		}
		return data;
	}

	//--------------------------
	//変数値のチェック
	//--------------------------
	int chk_hensu(GameLib app, int hensu_no, int num, int mode) {
		int data;
		data = hensu_chk_data_get(app, hensu_no, num);

		// Mode codes 251 to 246 mean >=, <=, >, <, == and != against num. Any other mode returns
		// 0.
		switch (mode) {
		case 251:
			if (data >= num) {
				return 1;
			}
			break;
		case 250:
			if (data <= num) {
				return 1;
			}
			break;
		case 249:
			if (data > num) {
				return 1;
			}
			break;
		case 248:
			if (data < num) {
				return 1;
			}
			break;
		case 247:
			if (data == num) {
				return 1;
			}
			break;
		case 246:
			if (data != num) {
				return 1;
			}
			break;
		default:
			break;
		}
		return 0;
	}

	// アイテムの所持数または装備とチェック
	int chk_data(GameLib app, int chk_code, int param, int cnt) {
		int ret = 0;
		// item_chk_cnt is set before item_chk runs so that call sees cnt. The result is 1 only
		// when item_chk in mode 2 returns exactly param.
		app.item_chk_cnt = cnt;
		
		if (item_chk(app, chk_code, 2) == param) {
			ret = 1;
		}

		return ret;
	}
	//--------------------------
	//スイッチと値をチェック
	//--------------------------
	int chk_flg(GameLib app, int flg_no, int num, int mode) {
		int data;

		data = app.scr_flg[flg_no];

		// Same comparison scheme as chk_hensu, but with codes 245 to 240 applied to the raw flag,
		// without special cases.
		switch (mode) {
		case 245:
			if (data >= num) {
				return 1;
			}
			break;
		case 244:
			if (data <= num) {
				return 1;
			}
			break;
		case 243:
			if (data > num) {
				return 1;
			}
			break;
		case 242:
			if (data < num) {
				return 1;
			}
			break;
		case 241:
			if (data == num) {
				return 1;
			}
			break;
		case 240:
			if (data != num) {
				return 1;
			}
			break;
		default:
			break;
		}
		return 0;
	}


	//--------------------------
	//劇画読み込み
	//--------------------------
	//劇画読み込み スクリプト解析
	// 最後まできたら false を返す
	// スクリプトファイルの保存サイズを指定します
	int scr_action_chk(GameLib app, int start_idx, int base_size, int makFlg) {
		// Forwards with a trailing 0.
		return scr_action_chk_sub(app, start_idx, base_size, makFlg, 0);
	}
}
