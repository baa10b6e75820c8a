/*
 * Runs one character's per-frame think step and answers map-attribute and landing queries for
 * movement. gctrl_gchr_think first decides whether character num runs this frame. It then handles
 * player-action and effect states, or moves the character toward its target (gchr_object_x/y)
 * while counting down hop, bounce and rotation effects. Once arrived, it reads the next waypoint
 * of the character's move script (the move_* tables at moveIdx) and applies its position, facing,
 * flags and command. map_data_get stores map_hit_base and map_hit_umi for map_hit_get and
 * toti_kaidan_chk to read afterwards. ship_oriru_chk raises ship_chk_cancel around its probe, and
 * map_hit_get's ship branch reads that flag.
 */
using UnityEngine;
using UnityEngine.UI;

public partial class gameSystem {

	private int gctrl_gchr_think(GameLib app, int num, int flg)
	{
		sbyte backMuki;
		int objY;
		int hitIdx;
		int ret;
		int spd;
		int moveScale;
		int speed;
		int step;
		short deg;
		int moveIdx;
		int skip;
		int arrived = 1;
		int distX;
		int distY;
		int rotWait;
		int jumped;
		int npcIdx;
		int rot;
		int cmd;


		skip = 0;
		// Characters from index 2 up with char type 1 skip this frame when scroll_area_chk returns
		// 0, unless they use move type 9 or are the current action character.
		if (num >= 2 && app.gchr_move_type[num] != 9 && app.gchr_char_type[num] == 1 && app.ply_act_num != num && scroll_area_chk(app, app.gchr_x[num], app.gchr_y[num]) == 0) {
			skip = 1;

		}
		// Off-area characters think on alternate frames by index parity: skip is 1 when the parity
		// of game_think_cnt matches num and -1 otherwise. Only 1 forces the early return below.
		if (app.gchr_move_type[num] != 9 && (app.gchr_flg[num] & 65536) == 0 && app.gchr_atr_type[num] != 1 && !chk_scr_area( app, num, (int)app.gchr_x[num], (int)app.gchr_y[num], KEY_ALL_WORK_IDX, 0)) {
			if ((app.game_think_cnt & 1) == (num & 1)) {
				skip = 1;

			}
			else {
				skip = -1;

			}
		}

		moveIdx = move_chr_chk(app, num);
		// A skipped, lifeless or idle off-area character returns 1. A pending out counter is
		// converted into flag bit 16 plus a 120-frame think delay.
		if (skip==1 || !gchr_chk_life(app, num) || ((app.gchr_flg[num] & 8192) == 0 && moveIdx == -1 && app.gchr_move_type[num] != 5 && !chk_scr_area(app, num, (int)app.gchr_x[num], (int)app.gchr_y[num], KEY_ALL_WORK_IDX, 0))) {
			if (app.gchr_out_cnt[num] > 0) {
				app.gchr_flg[num] |= 16;
				app.gchr_think_cnt[num] = 120;
				app.gchr_out_cnt[num] = 0;
			}
			return 1;
		}

		// The pre-move position is kept for all move types except 5, which does its own movement
		// below.
		if (app.gchr_move_type[num] != 5) {
			app.gchr_bef_x[num] = app.gchr_x[num];
			app.gchr_bef_y[num] = app.gchr_y[num];
		}
		ret = 0;
		moveScale = 1;
		// Characters with an image number below 56 and wider than 60 units move at double scale.
		if (app.gchr_image_num[num] < 56 && app.gchr_atr_size_x[num] > 60) {
			moveScale = 2;
		}
		// While a player action is active, only the characters the action involves reach
		// ply_act_go. Every other character returns 1 and stays frozen for this frame.
		if (app.ply_act_flg > 0) {
			if (app.ply_act_flg == 10 && num >= 2 && app.ply_act_num != num) {
				return 1;
			}
			if ((app.ply_act_flg != 11 || num >= 2) && (app.scr_hensu[1434] & KEY_DIR_SHARP) != 0) {
				if (num != app.ply_act_num && num != app.plyIdx) {
					return 1;
				}
			}
			else {
				if (app.ply_act_flg != 11 || app.move_masu_flg != 2) {
					if (num != app.ply_act_num) {
						return 1;
					}
				}
				if (app.ply_act_flg == 11 && num >= 2) {
					return 1;
				}
			}
			ret = ply_act_go(app, num);
		}
		else 
		{
			// During effects 3 to 5 with a non-negative counter, only the player index continues.
			// It does nothing else here, and arrived stays 1.
			if ((app.ply_efe_num >= 3 && app.ply_efe_num <= 5) && app.ply_efe_cnt >= 0)
			{
				if (num != app.plyIdx) return 1;
			}
			else if (app.gchr_move_type[num] == 5)
			{
				// A type 5 character with positive speed moves along gchr_move_muki once its think
				// counter reaches 0. The counter is clamped so it never goes below zero.
				if (app.plyDth == 0)
				{
					speed = app.gchr_spd[num];
					if (speed > 0) {
						if (app.gchr_think_cnt[num] == 0) {
							gctrl_gchr_move(app, num, app.gchr_move_muki[num], (short)speed, 3, (int)app.gchr_spd[num], moveScale);
						}
						else {
							app.gchr_think_cnt[num]--;
							if (app.gchr_think_cnt[num] < 0) {
								app.gchr_think_cnt[num] = 0;
							}
						}
					}
					else
					{
						mov_flor_flg_chk(app, num);

					}

				}
			}
			else if (num == app.plyIdx && (app.ply_fmov_x[num] != app.gchr_object_x[num] * 65536 || app.ply_fmov_y[num] != app.gchr_object_y[num] * 65536) || (num != app.plyIdx && (app.gchr_x[num] != app.gchr_object_x[num] || app.gchr_y[num] != app.gchr_object_y[num]) || (app.gchr_old_z[num] != 0 || app.gchr_add_pru_cnt[num] != 0 || app.gchr_rot_add[num] != 0))) {
				arrived = 0;
				// Once the player is within one speed step of the queued next position on an axis,
				// that axis's bits in ply_next_pos_key are cleared. -193 clears bits 64 and 128
				// for X, and -10 clears bits 1 and 8 for Y.
				if (num == app.plyIdx && app.sys_save[KEY_DIR_14]<=1 ) {
					if (app.ply_next_pos_key != 0) {
						distX = app.ply_next_pos_x - app.gchr_x[num];
						distY = app.ply_next_pos_y - app.gchr_y[num];
						if (distX < 0) {
							distX *= -1;
						}
						if (distY < 0) {
							distY *= -1;
						}
						if (distX < app.gchr_spd[num]) {
							app.ply_next_pos_key &= -193;
						}
						if (distY < app.gchr_spd[num]) {
							app.ply_next_pos_key &= -10;
						}
					}
				}
				ret = gctrl_gchr_move_add(app, num, 1, moveIdx);
				app.gchr_stp_cnt[num] = 0;
				if (num == app.plyIdx) {
					if (app.scr_msg_wait != 3) {
						ply_trace(app);
					}
					if (app.chg_key_flgw == -1) {
						// With a pending key change and scr_hensu[269]/[270] both 0 or 1,
						// ply_main_chg runs and the saved character position is stored. All input
						// latches are then cleared so the switch does not carry over a held
						// button.
						if ((app.chg_key_flg & 549453824L) != 0 && app.scr_hensu[269] >= 0 && app.scr_hensu[269] < 2 && app.scr_hensu[270] >= 0 && app.scr_hensu[270] < 2) {
							app.chg_key_flgw = 6;
							app.chg_key_flg = 0;
							app.last_sepa_cnt = 6;
							if ((app.scr_hensu[1434] & 76) == 0 && app.scr_flg[1652] == 0) {
								ply_main_chg(app);
								if (app.continue_flg != 2) {
									sp_chr_save(app, (int)app.scr_hensu[299], (int)app.scr_hensu[300]);
								}
								else 
								{
									app.last_sepa_cnt = KEY_DIR_6;
								}
								app.joyAddTrg = app.joyAdd = app.joy =app.joyTrg = 0;
								snd_req_sub(app, KEY_DIR_8, 1);
								ret = 0;
							}
						}
						else {
						    app.chg_key_flgw = 6;
						    app.joyTrg = app.joy = 0;
						    ret = 0;
						}
					}
				}
				app.gchr_stp_cnt[num] = 0;
				// The bounce value toggles between 3 and 0 each frame, and the count drops only on
				// frames that start at 0. For example, a count of 2 set with value 3 takes four
				// frames: 3→0, 0→3 (count 1), 3→0, then the count reaches 0.
				if (app.gchr_add_pru_cnt[num] != 0) {
					if (app.gchr_add_pru[num] == 0) {
						app.gchr_add_pru_cnt[num]--;
						if (app.gchr_add_pru_cnt[num] == 0) {
							app.gchr_add_pru[num] = 0;
						}
						else {
							app.gchr_add_pru[num] = 3;
						}
					}
					else {
						app.gchr_add_pru[num] = 0;
					}
				}
				// The ones digit of gchr_rot_add is the frame wait between quarter turns. Facing
				// steps by one (wrapped with & 3) until it returns to gchr_rot_muki, which ends
				// the rotation.
				if (app.gchr_rot_add[num] != 0) {
					rotWait = app.gchr_rot_add[num] % 10;
					step = 1;
					if (app.gchr_rot_add[num] < KEY_DIR_6) {
						step = -1;
					}
					if ((app.gchr_rot_cnt[num] & 255) >= rotWait) {
						app.gchr_muki[num] += (sbyte)step;
						app.gchr_muki[num] &= 3;
						if (app.gchr_muki[num] == app.gchr_rot_muki[num]) {
							app.gchr_rot_add[num] = 0;
						}
						app.gchr_rot_cnt[num] = 0;
					}
					else {
						app.gchr_rot_cnt[num]++;
					}
				}
				// Hop physics: object_z is a velocity that starts at 576 and loses 256 each frame.
				// Traced, z goes 320, 384, 192, then -256, clamped to 0, so one hop lasts four
				// frames. A hop with a nonzero gchr_bef_z also spins facing by one each frame.
				if (app.gchr_old_z[num] != 0) {
					if (app.gchr_bef_z[num] != 0) {
						step = 1;
						if (app.gchr_bef_z[num] == 1) {
							step = -1;
						}
						app.gchr_muki[num] += (sbyte)step;
						app.gchr_muki[num] &= 3;
					}
					app.gchr_object_z[num] -= 256;
					app.gchr_z[num] += app.gchr_object_z[num];
					if (app.gchr_z[num] <= 0) {
						app.gchr_z[num] = 0;
						app.gchr_old_z[num]--;
						if (app.gchr_old_z[num] > 0) {
							app.gchr_object_z[num] = app.gchr_make_z[num];
						}
					}
				}
				else if (moveIdx != -1 && app.gchr_x[num] == app.gchr_object_x[num] && app.gchr_y[num] == app.gchr_object_y[num] && app.gchr_old_z[num] != 0 && app.gchr_add_pru_cnt[num] == 0 && app.gchr_rot_add[num] == 0) {
					arrived = 1;
				}
			}
			else if (app.ply_act_num == num && ply_status_chk(app, 0)) {
				if (app.ply_act_num == 1) {
					app.gchr_muki[num] = app.gchr_move_muki[num] = app.gchr_muki[app.plyIdx];
				}
				objY = app.gchr_y[app.plyIdx] - (app.gchr_atr_size_y[app.ply_act_num] - 1) + 8;
				app.gchr_x[app.ply_act_num] = app.gchr_object_x[app.ply_act_num] = app.gchr_x[app.plyIdx];
				app.gchr_y[app.ply_act_num] = app.gchr_object_y[app.ply_act_num] = (short)objY;
				if (app.ply_act_num < 2) {
					app.ply_fmov_x[app.ply_act_num] = app.gchr_x[app.ply_act_num] * 65536;
					app.ply_fmov_y[app.ply_act_num] = app.gchr_y[app.ply_act_num] * 65536;
				}
			}
		}
		// Bit 512 is cleared on arrival unless flag bit 2 is set. Bit 1024 then pushes the
		// character back one step opposite its facing, with speed 60 / cel_move_cnt.
		if (arrived != 0 && (app.gchr_flg[num] & 2) == 0) {
			app.gchr_flg[num] &= -513;
			if ((app.gchr_flg[num] & 1024) != 0) {
				hitIdx = -1;
				app.gchr_flg[num] |= 192;
				backMuki = (sbyte)(app.gchr_muki[num] + 2 & 3);
				spd = 60 / cel_move_cnt;
				gctrl_gchr_move(app, num, backMuki, (short)spd, 1, spd, moveScale);
				if (num == app.plyIdx) {
					// For the player, the tile behind is probed, and the hit index is compared
					// against the atrWlk[3] and atrWlk[5] limits. It starts action 11 or a slide
					// of 8 counts.
					hitIdx = talk_chk(app, num, (short)app.gchr_x[num], (short)app.gchr_y[num], (sbyte)app.gchr_muki[num], 3);
					if (app.atrWlk[3] > 0 && hitIdx >= 0 && hitIdx <= app.atrWlk[3]) {
						ply_act_init(app, num, 11);
					}
					else if (app.atrWlk[5] > 0 && hitIdx >= 0 && hitIdx <= app.atrWlk[5]) {
						app.ply_srp_flg = 1;
						app.ply_srp_cnt = 8;
					}
					ret = 1;
				}
				// -1049793 clears bits 1048576, 1024, 128 and 64 at once. If bit 1048576 is set
				// and nothing was hit, those bits stay until gchr_stp_cnt becomes positive.
				if (hitIdx < 0 && (app.gchr_flg[num] & 1048576) != 0) {
					if (app.gchr_stp_cnt[num] > 0) {
						app.gchr_flg[num] &= -1049793;
					}
				}
				else {
					app.gchr_flg[num] &= -1049793;
					if (app.ply_srp_flg == 0) {
						app.gchr_move_muki[num] = app.gchr_muki[num];
					}
					if (app.gchr_dam_cnt[num] > 6) {
						app.gchr_dam_cnt[num] = 6;
					}
				}
			}
			else if (app.gchr_out_cnt[num] != 0) {
				// While the out counter is nonzero, facing turns a quarter clockwise whenever its
				// low two bits are 0, which is on every fourth counter value.
				if ((app.gchr_out_cnt[num] & 3) == 0) {
					app.gchr_muki[num] = app.gchr_move_muki[num] = (sbyte)(app.gchr_muki[num] + 1 & 3);
				}
			}
			// Script driver: a pending wait counts down first. Otherwise the waypoint at
			// move_pos_idx is consumed, the index advances, and the script loops or ends when the
			// index reaches move_pos_cnt.
			if (moveIdx != -1) {
				if (app.move_wait_time[moveIdx] > 0) {
					app.move_wait_time[moveIdx]--;
					if ((app.joy & _KEY_DIR_SELECT) != 0 && app.scr_flg[59] != 0 && num == 0) {
						shared_data.frate_high = 200;
					}
				}
				else if (app.move_pos_idx[moveIdx] < app.move_pos_cnt[moveIdx]) {
					jumped = 0;
					app.gchr_object_x[num] = app.move_pos_x[moveIdx][app.move_pos_idx[moveIdx]];
					app.gchr_object_y[num] = app.move_pos_y[moveIdx][app.move_pos_idx[moveIdx]];
					// A jump code of 2 snaps the character onto the waypoint. Any other nonzero
					// code warps: the player requests a local map jump with the saved position and
					// facing, and other characters are snapped and get their view refreshed.
					if (app.move_jmp[moveIdx][app.move_pos_idx[moveIdx]] == 2) {
						app.gchr_x[num] = app.move_pos_x[moveIdx][app.move_pos_idx[moveIdx]];
						app.gchr_y[num] = app.move_pos_y[moveIdx][app.move_pos_idx[moveIdx]];
						if (num < 2) {
							app.ply_fmov_x[num] = app.gchr_x[num] * 65536;
							app.ply_fmov_y[num] = app.gchr_y[num] * 65536;
						}
					}
					else if (app.move_jmp[moveIdx][app.move_pos_idx[moveIdx]] != 0) {
						if (app.plyIdx == num) {
							app.player_walk_end_flg_bk = app.player_walk_end_flg;
							app.worpPosX = app.move_pos_x[moveIdx][app.move_pos_idx[moveIdx]];
							app.worpPosY = app.move_pos_y[moveIdx][app.move_pos_idx[moveIdx]];
							app.worpMuki = app.gchr_muki[num];
							app.worpMap = app.mapNum;
							app.local_map_jmp = 2;
							app.scr_hensu[6] = 6;
							if (app.scr_hensu[261] == 0) {
								app.q_save_flg = true;
							}
						}
						else {
							app.gchr_x[num] = app.move_pos_x[moveIdx][app.move_pos_idx[moveIdx]];
							app.gchr_y[num] = app.move_pos_y[moveIdx][app.move_pos_idx[moveIdx]];
							if (num < 2) {
								app.ply_fmov_x[num] = app.gchr_x[num] * 65536;
								app.ply_fmov_y[num] = app.gchr_y[num] * 65536;
							}
							hitIdx = v2_chr_view_chk(app, num);
							if (hitIdx != -1) {
								gctrl_char_view_change(app, num);
							}
						}
						if (num == app.plyIdx) {
							if (app.gchr_x[app.plyIdx] != app.ply_pos_buf[11][0] || app.gchr_y[app.plyIdx] != app.ply_pos_buf[11][1]) {
								ply_buf_chg(app, app.gchr_x[app.plyIdx], app.gchr_y[app.plyIdx], 0);
							}
						}
						jumped = 1;
					}
					app.gchr_spd[num] = app.move_spd[moveIdx][app.move_pos_idx[moveIdx]];
					if ((app.gchr_flg[num] & 128) == 0 || (app.gchr_flg2[num] & 8) != 0) {
						// A facing of 127 means face the target. The angle is rounded to the
						// nearest quarter, so 0-44 degrees gives 0, 100 gives 1, and 350 wraps
						// (395/90 = 4, & 3 = 0) back to 0.
						if (app.move_muki[moveIdx][app.move_pos_idx[moveIdx]] == 127) {
							if (app.gchr_x[num] != app.move_pos_x[moveIdx][app.move_pos_idx[moveIdx]] || app.gchr_y[num] != app.move_pos_y[moveIdx][app.move_pos_idx[moveIdx]]) {
								deg = sub_deg_get(app, (int)app.gchr_x[num], (int)app.gchr_y[num], (int)app.gchr_object_x[num], (int)app.gchr_object_y[num]);
								app.gchr_muki[num] = app.gchr_move_muki[num] = (sbyte)((deg + 45) / 90 & 3);
								if (num == app.plyIdx) {
									app.worpMuki = app.gchr_move_muki[num];
								}
								app.gchr_talk_flg[num] = -1;
								if (num < 2) {
									app.ply_fmov_muki[num] = app.gchr_move_muki[num];
								}
							}
						}
						else {
							app.gchr_muki[num] = app.gchr_move_muki[num] = app.move_muki[moveIdx][app.move_pos_idx[moveIdx]];
							if (num == app.plyIdx) {
								app.worpMuki = app.gchr_move_muki[num];
								if (app.gchr_talk_id != -1) {
									app.gchr_talk_flg[app.gchr_talk_id] = -1;
									app.gchr_talk_id = -1;
								}
							}
							if (num < 2) {
								app.ply_fmov_muki[num] = app.gchr_move_muki[num];
							}
						}
					}
					if (jumped != 0 && num == app.ply_sub_num) {
						app.worpMukiSub = app.gchr_move_muki[num];
						app.worpPosXSub = app.gchr_x[num];
						app.worpPosYSub = app.gchr_y[num];
					}
					npcIdx = ply_npc_get(app);
					if (npcIdx > 0 && npcIdx == num) {
						app.ply_npc_muki = app.gchr_muki[num];
					}
					app.move_wait_time[moveIdx] = app.move_wait[moveIdx][app.move_pos_idx[moveIdx]];
					if (app.move_flg_set[moveIdx][app.move_pos_idx[moveIdx]] != 0) {
						app.gchr_flg[num] |= app.move_flg_set[moveIdx][app.move_pos_idx[moveIdx]];
					}
					if (app.move_flg_clr[moveIdx][app.move_pos_idx[moveIdx]] != 0) {
						app.gchr_flg[num] &= ~app.move_flg_clr[moveIdx][app.move_pos_idx[moveIdx]];
					}
					// A nonzero hop count starts hops with initial velocity 576. Otherwise a
					// rotation value below 10 is multiplied by 10, leaving a ones-digit wait of 0.
					// For example, 3 becomes 30 and turns one step every frame, while 23 waits 3
					// frames per step.
					if (app.move_pyon_cnt[moveIdx][app.move_pos_idx[moveIdx]] != 0) {
						app.gchr_old_z[num] = app.move_pyon_cnt[moveIdx][app.move_pos_idx[moveIdx]];
						app.gchr_object_z[num] = app.gchr_make_z[num] = 576;
						app.gchr_bef_z[num] = app.move_pyon_rot[moveIdx][app.move_pos_idx[moveIdx]];
					}
					else if (app.move_pyon_rot[moveIdx][app.move_pos_idx[moveIdx]] != 0) {
						rot = app.move_pyon_rot[moveIdx][app.move_pos_idx[moveIdx]] & 255;
						if (rot < 10) {
							rot *= 10;
						}
						app.gchr_rot_add[num] = (sbyte)rot;
						app.gchr_rot_cnt[num] = 0;
						app.gchr_rot_muki[num] = app.gchr_muki[num];
					}
					if (app.move_pru_cnt[moveIdx][app.move_pos_idx[moveIdx]] != 0) {
						app.gchr_add_pru_cnt[num] = app.move_pru_cnt[moveIdx][app.move_pos_idx[moveIdx]];
						app.gchr_add_pru[num] = 3;
					}
					cmd = 0;
					// Only command slot 0 of each waypoint is executed. Its first parameter
					// selects an effect, sound, flag, variable or vibration call.
					for (; cmd < 1; cmd++) {
						switch (app.move_cmd_para[moveIdx][app.move_pos_idx[moveIdx]][cmd][0]) {
							case 69:
								efe_set(app, app.move_cmd_para[moveIdx][app.move_pos_idx[moveIdx]][cmd][1], app.move_cmd_para[moveIdx][app.move_pos_idx[moveIdx]][cmd][2], app.move_cmd_para[moveIdx][app.move_pos_idx[moveIdx]][cmd][3], app.move_cmd_para[moveIdx][app.move_pos_idx[moveIdx]][cmd][4], app.move_cmd_para[moveIdx][app.move_pos_idx[moveIdx]][cmd][5]);
								break;
							case 77:
								scr_snd_req(app, app.move_cmd_para[moveIdx][app.move_pos_idx[moveIdx]][cmd][1], app.move_cmd_para[moveIdx][app.move_pos_idx[moveIdx]][cmd][2]);
								break;
							case 68:
							case 70:
							case 85:
								scr_flg_set(app, app.move_cmd_para[moveIdx][app.move_pos_idx[moveIdx]][cmd][1], app.move_cmd_para[moveIdx][app.move_pos_idx[moveIdx]][cmd][2]);
								break;
							case 72:
								scr_hensu_set(app, app.move_cmd_para[moveIdx][app.move_pos_idx[moveIdx]][cmd][1], app.move_cmd_para[moveIdx][app.move_pos_idx[moveIdx]][cmd][2]);
								break;
							case 86:
								vib_time_set(app, app.move_cmd_para[moveIdx][app.move_pos_idx[moveIdx]][cmd][1]);
								break;
						}
					}
					app.move_pos_idx[moveIdx]++;
					// A non-looping script is removed as soon as its last waypoint is consumed,
					// provided no wait, travel, hop, bounce or rotation is left. Otherwise the
					// removal happens on a later frame through the branch below.
					if (app.move_lop_flg[moveIdx] == 0 && app.move_wait_time[moveIdx] == 0 && app.move_pos_idx[moveIdx] >= app.move_pos_cnt[moveIdx] && app.gchr_object_x[num] == app.gchr_x[num] && app.gchr_object_y[num] == app.gchr_y[num] && app.gchr_old_z[num] == 0 && app.gchr_add_pru_cnt[num] == 0 && app.gchr_rot_add[num] == 0) {
						move_chr_kill(app, num);
					}
				}
				else if (app.move_lop_flg[moveIdx] != 0) {
					app.move_pos_idx[moveIdx] = 0;
				}
				else {
					move_chr_kill(app, num);
				}
			}
			else if (tnk_act_chk(app, num) && muki_chg_chk(app, num)) {
				if (app.gchr_move_type[num] == 3) {
					switch_on_chr_chk(app, num);
				}
				else if (app.gchr_move_type[num] == 4) {
					bomb_chr_think(app, num);
				}
				else if (app.gchr_move_type[num] == 5) {
					tbox_tmp_think(app, num);
				}
			}
		}
		return ret;
	}

	/// <summary>
	/// Delay counter for facing changes: it returns false and decrements while gchr_muki_chg is
	/// nonzero. A value of 2 yields false, false, then true.
	/// </summary>
	private bool muki_chg_chk(GameLib app, int num)
	{
		if (app.gchr_muki_chg[num] != 0) {
			app.gchr_muki_chg[num]--;
			return false;
		}
		return true;
	}
	/// <summary>
	/// Gives the attribute value one below atrWlk[1], clamped at 0, which map_hit_get substitutes
	/// for tiles it treats as passable.
	/// </summary>
	private int move_ok_hit_get(GameLib app)
	{
		int hit = app.atrWlk[1] - 1;
		if (hit < 0) {
			hit = 0;
		}
		return hit;

	}
	/// <summary>
	/// Tests hit against the range [atrWlkStiStart, atrWlk[KEY_DIR_9]). If that fails, it retries
	/// with map_hit_base, the raw tile left by the most recent map_data_get call.
	/// </summary>
	public bool toti_kaidan_chk(GameLib app, int hit)
	{
		bool result = false;
		if (hit >= app.atrWlkStiStart && hit < app.atrWlk[KEY_DIR_9]) {
			result = true;
		}
		else if (hit != app.map_hit_base) {
			hit = app.map_hit_base;
			if (hit >= app.atrWlkStiStart && hit < app.atrWlk[KEY_DIR_9]) {
				result = true;
			}
		}

		return result;

	}
	/// <summary>
	/// Coordinates are tile indices. Out-of-map cells return atrWlk[1] and leave map_hit_base and
	/// map_hit_umi unchanged from the previous call.
	/// </summary>
	public int map_data_get(GameLib app, int mx, int my)
	{
		int hit;

		if (mx < 0 || my < 0 || mx >= app.map_size_x || my >= app.map_size_y) {
			hit = app.atrWlk[1];
			return hit;
		}
		hit = app.map_data[mx][my] & 4095;
		app.map_hit_base = hit;
		app.map_hit_umi = 0;
		// map_hit_umi is set for raw values in (atrWlk[1], atrWlk[3]], but only when atrWlkCnt[3]
		// is positive.
		if (app.atrWlkCnt[3] > 0 && hit > app.atrWlk[1] && hit <= app.atrWlk[3]) {
			app.map_hit_umi = 1;
		}
		// Low values and umi values are replaced by the extra layer's hit, unless the extra cell's
		// low byte is 255.
		if (hit < app.atrWlk[1] || app.map_hit_umi != 0) {
			if ((app.map_ex_data[mx][my] & 255) != 255) {
				hit = app.map_ex_data_hit[mx][my] & 4095;
			}
		}
		return hit;

	}
	/// <summary>
	/// Only the player index gets adjusted results. Fixed floors and enclosure cells override the
	/// tile, and while scr_flg[KEY_DIR_23] is nonzero the ship rules apply unless ship_chk_cancel
	/// is set.
	/// </summary>
	public int map_hit_get(GameLib app, int num, int mx, int my)
	{
		int hit = map_data_get(app, mx, my);
		int kakoi;
		if (num == app.plyIdx) {
			if (kotei_flo_chk(app, mx, my) != 0) {
				hit = move_ok_hit_get(app);
			}
			if (app.scr_flg[KEY_DIR_23] == 0) {
				// kakoi_wlk_chk returns -1 outside every enclosure, 1 on its special cell and 0
				// elsewhere inside. These become no change, the move_ok value and atrWlk[1]
				// respectively.
				kakoi = kakoi_wlk_chk(app, mx, my);
				if (kakoi != -1) {
					if (kakoi != 0) {
						hit = move_ok_hit_get(app);
					}
					else {
						hit = app.atrWlk[1];
					}
				}
			}
			else if (app.ship_chk_cancel == 0) {
				if (app.scr_flg[KEY_DIR_23] == 2) {
					hit = move_ok_hit_get(app);
				}
				else if (hit >= app.atrWlk[KEY_DIR_7] && hit <= app.atrWlk[3]) {
					hit = move_ok_hit_get(app);
				}
				else if (app.map_hit_umi != 0 && hit > app.atrWlk[3] && hit <= app.atrWlk[KEY_DIR_5]) {
					hit = map_toti_hanten(app, hit);
				}
				else if (hit < app.atrWlk[1] || hit > app.atrWlk[1] && app.map_hit_umi == 0) {
					hit = app.atrWlk[1];
				}
			}
		}
		return hit;

	}
	/// <summary>
	/// First-match chain: each test is "hit &lt;= a limit whose count is positive", so the order of
	/// the tests decides which range a value falls in. Matching ranges map to a partner limit in
	/// pairs, such as 8↔9 and 10↔11.
	/// </summary>
	private int map_toti_hanten(GameLib app, int hit)
	{
		if (hit <= app.atrWlk[KEY_DIR_8] && app.atrWlkCnt[KEY_DIR_8] > 0) {
			hit = move_ok_hit_get(app);
		}
		else if (hit <= app.atrWlk[8] && app.atrWlkCnt[8] > 0) {
			hit = app.atrWlk[9];
		}
		else if (hit <= app.atrWlk[9] && app.atrWlkCnt[9] > 0) {
			hit = app.atrWlk[8];
		}
		else if (hit <= app.atrWlk[10] && app.atrWlkCnt[10] > 0) {
			hit = app.atrWlk[11];
		}
		else if (hit <= app.atrWlk[11] && app.atrWlkCnt[11] > 0) {
			hit = app.atrWlk[10];
		}
		else if (hit <= app.atrWlk[KEY_DIR_SC_UP] && app.atrWlkCnt[KEY_DIR_SC_UP] > 0) {
			hit = app.atrWlk[KEY_DIR_5];
		}
		else if (hit <= app.atrWlk[KEY_DIR_SC_DN] && app.atrWlkCnt[KEY_DIR_SC_DN] > 0) {
			hit = app.atrWlk[KEY_DIR_4];
		}
		else if (hit <= app.atrWlk[14] && app.atrWlkCnt[14] > 0) {
			hit = app.atrWlk[KEY_DIR_3];
		}
		else if (hit <= app.atrWlk[KEY_DIR_1] && app.atrWlkCnt[KEY_DIR_1] > 0) {
			hit = app.atrWlk[KEY_DIR_2];
		}
		else if (hit <= app.atrWlk[KEY_DIR_2] && app.atrWlkCnt[KEY_DIR_2] > 0) {
			hit = app.atrWlk[KEY_DIR_1];
		}
		else if (hit <= app.atrWlk[KEY_DIR_3] && app.atrWlkCnt[KEY_DIR_3] > 0) {
			hit = app.atrWlk[14];
		}
		else if (hit <= app.atrWlk[KEY_DIR_4] && app.atrWlkCnt[KEY_DIR_4] > 0) {
			hit = app.atrWlk[KEY_DIR_SC_DN];
		}
		else if (hit <= app.atrWlk[KEY_DIR_5] && app.atrWlkCnt[KEY_DIR_5] > 0) {
			hit = app.atrWlk[KEY_DIR_SC_UP];
		}
		return hit;

	}
	/// <summary>
	/// Probes the tile 60 units ahead of the player's facing. The result is 1 when land_hit_chk
	/// reports nonzero there and the tile holds no character or one with char type 11.
	/// </summary>
	private int ship_oriru_chk(GameLib app)
	{
		// ship_chk_cancel stays 1 only during this probe, so map_hit_get skips its ship remapping
		// while land_hit_chk runs.
		app.ship_chk_cancel = 1;
		int result = 0;
		int ply = app.plyIdx;
		int chrIdx;
		int posX = muki_pos_get(app, 0, app.gchr_x[ply], app.gchr_muki[ply], 60);
		int posY = muki_pos_get(app, 1, app.gchr_y[ply], app.gchr_muki[ply], 60);
		if (land_hit_chk(app, ply, posX, posY) != 0) {
			chrIdx = chr_idx_search(app, ply, (short)posX, (short)posY, 1);
			if (chrIdx < 0 || app.gchr_char_type[chrIdx] == 11) {
				result = 1;
			}
		}
		app.ship_chk_cancel = 0;
		return result;

	}
	private int airship_oriru_chk(GameLib app, int mode)
	{
		int result = 0;
		short posX;
		short posY;
		int hit;
		int idx;
		int mapX;
		int mapY;
		sbyte shipFlg;
		// Each row of ranges is {layer, low, high}. Layer 0 rows are tested against map_data_put
		// and layer 1 rows against map_ex_data.
		int[,] ranges = new int[,] { { 0, 1, 8 }, { 0, 17, 26 }, { 0, 34, 43 }, { 0, 51, 53 }, { 0, 110, 113 }, { 0, 165, 165 }, { 0, 182, 185 }, { 1, 1, 2 }, { 1, 18, 18 }, { 1, 35, 35 } };
		// The ship flag is zeroed just for land_hit_chk and restored right after, so the landing
		// probe sees normal terrain rules.
		shipFlg = app.scr_flg[KEY_DIR_23];
		app.scr_flg[KEY_DIR_23] = 0;
		posX = app.gchr_x[app.plyIdx];
		posY = app.gchr_y[app.plyIdx];
		// Mode 2 snaps to the 60-unit cell under the player's centre. For x = 130 and width 60:
		// (130 + 30) / 60 = 2, giving 120.
		if (mode == 2) {
			posX = (short)((app.gchr_x[app.plyIdx] + app.gchr_atr_size_x[app.plyIdx] / 2) / 60 * 60);
			posY = (short)((app.gchr_y[app.plyIdx] + app.gchr_atr_size_y[app.plyIdx] / 2) / 60 * 60);
		}
		hit = land_hit_chk(app, app.plyIdx, posX, posY);
		app.scr_flg[KEY_DIR_23] = shipFlg;
		// Landing also needs no character at the spot and nothing to talk to in the facing
		// direction.
		if (hit != 0 && chr_hit_chk2(app, app.plyIdx, (int)posX, (int)posY) == -1 && talk_chk(app, app.plyIdx, (short)posX, (short)posY, (sbyte)app.gchr_move_muki[app.plyIdx], 0) == -1) {
			mapX = posX / 60;
			mapY = posY / 60;
			hit = app.map_data_put[mapX][mapY] & 65535;
			idx = 0;
			for (; idx < ranges.GetLength(0); idx++) {
				if (ranges[idx, 0] == 0 && hit >= ranges[idx, 1] && hit <= ranges[idx, 2]) {
					// idx = -1 is the found marker. A loop that ends without a match leaves idx at
					// the row count.
					idx = -1;
					break;
				}
			}
			if (idx == -1) {
				hit = app.map_ex_data[mapX][mapY];
				idx = 0;
				for (; idx < ranges.GetLength(0); idx++) {
					if (ranges[idx, 0] == 1) {
						// An extra-layer value of -1 counts as a match, as does any value inside a
						// layer 1 range. The result is 1 only when both layers match.
						if (hit == -1 || (hit >= ranges[idx, 1] && hit <= ranges[idx, 2])) {
							idx = -1;
							break;
						}
					}
				}
				if (idx == -1) {
					result = 1;
				}
			}
		}
		return result;

	}
	private int airship_typ_get(GameLib app)
	{
		int type = 2;
		return type;
		
	}
	private void kakoi_init(GameLib app)
	{
		app.kakoi_cnt = 0;

	}
	/// <summary>
	/// Appends num to the enclosure list used by kakoi_hit_chk and kakoi_wlk_chk. kakoi_init resets
	/// the list by zeroing the count.
	/// </summary>
	private void kakoi_req(GameLib app, int num)
	{
		int idx = app.kakoi_cnt;
		app.kakoi_num[idx] = num;
		app.kakoi_cnt++;

	}
	/// <summary>
	/// Pixel-space test: the result is the first registered enclosure whose box contains the
	/// character's top-left point, or -1.
	/// </summary>
	private int kakoi_hit_chk(GameLib app, int num)
	{
		int result = -1;
		int idx;
		int kakoi;
		int posX = app.gchr_x[num];
		int posY = app.gchr_y[num];
		for (idx = 0; idx < app.kakoi_cnt; idx++) {
			kakoi = app.kakoi_num[idx];
			if (posX >= app.gchr_x[kakoi] && posX < app.gchr_x[kakoi] + app.gchr_atr_size_x[kakoi] && posY >= app.gchr_y[kakoi] && posY < app.gchr_y[kakoi] + app.gchr_atr_size_y[kakoi]) {
				result = kakoi;
				break;
			}
		}
		return result;

	}
	/// <summary>
	/// Enclosure boxes are converted to tiles by dividing by 60. For x 120, y 60, size 180×180,
	/// that gives left 2, top 1 and 3×3 tiles, with the special cell at (3, 3).
	/// </summary>
	private int kakoi_wlk_chk(GameLib app, int mx, int my)
	{
		int result = -1;
		for (int idx = 0; idx < app.kakoi_cnt; idx++) {
			int kakoi = app.kakoi_num[idx];
			int left = app.gchr_x[kakoi] / 60;
			int top = app.gchr_y[kakoi] / 60;
			int width = app.gchr_atr_size_x[kakoi] / 60;
			int height = app.gchr_atr_size_y[kakoi] / 60;
			if (mx >= left && mx < left + width && my >= top && my < top + height) {
				result = 0;
				if (mx == left + 1 && my == top + 2) {
					result = 1;
				}
				break;
			}
		}
		return result;

	}
	private void airship_ori_pos_hosei(GameLib app)
	{
		// The player's landing spot is centred horizontally on the ship found by talk_chk and
		// placed 60 units below the ship's y. For example, ship x 300, ship width 180 and player
		// width 60 give 300 + (180 - 60) / 2 = 360.
		int shipIdx = talk_chk(app, app.plyIdx, (short)app.gchr_x[app.plyIdx], (short)app.gchr_y[app.plyIdx], (sbyte)app.gchr_move_muki[app.plyIdx], 256);
		if (shipIdx > 0) {
			app.air_ship_obj_x = (short)(app.gchr_x[shipIdx] + (app.gchr_atr_size_x[shipIdx] - app.gchr_atr_size_x[app.plyIdx]) / 2);
			app.air_ship_obj_y = (short)(app.gchr_y[shipIdx] + 60);

		}

	}
	/// <summary>
	/// For the player this depends on ship mode 2 and the air_ship_ofy offset. Other characters
	/// qualify only with image 108 and height z / 4096 of at least 48.
	/// </summary>
	private bool airship_top_chk(GameLib app, int num)
	{
		bool result = false;
		if (num == app.plyIdx) {
			if (app.scr_flg[KEY_DIR_23] == 2 && app.air_ship_ofy >= KEY_DIR_SHARP) {
				result = true;
			}
		}
		else if (app.gchr_image_num[num] == 108 && app.gchr_z[num] / 4096f >= 48) {
			result = true;
		}
		return result;

	}
}
