/*
 * Handles the field screen on the shared GameLib state: map hit tests, finding characters and warp
 * bubbles, the per-frame event-mode update, player input, and character drawing. Positions are
 * pixels, and hit_chk, talk_chk and player_main treat 60 pixels as one step. muki_pos_get moves a
 * coordinate one step in a facing direction, and the hit and talk checks build on it. run_scr runs
 * each frame: scripts, effects, menu or shop, then the player, then each character's think or
 * move. After each character moves, run_scr clears its hit box at the old position and sets it at
 * the new one. chr_idx_search can load a warp's data into the warp character slot through
 * worp_hit_para_set when the player touches it.
 */
using UnityEngine;

public partial class gameSystem {

	/*
	 *  一部の地形のヒットチェック
	 */
	int hit_chk2(gameSystem.GameLib app, short x , short y , sbyte muki , short chrDis)
	{
		// Converts pixels to cells with map_cel_size, then steps chrDis/map_cel_size cells along
		// muki. Example: map_cel_size 60, x=130 gives cell 2, and muki 0 with chrDis 60 gives cell
		// 3.
		x = muki_pos_get(app, 0 ,  (short)( x / app.map_cel_size ) , muki , chrDis / app.map_cel_size);
		y = muki_pos_get(app, 1 ,  (short)( y / app.map_cel_size ) , muki , chrDis / app.map_cel_size);

		// hitX/hitY get the top-left pixel of the probed cell, and they are set even when the cell
		// lies outside the map.
		app.hitX = (short)( x * app.map_cel_size );
		app.hitY = (short)( y * app.map_cel_size );
		// Outside the map returns 0xff. Inside, the tile is masked to its low byte, so the result
		// is always 0 to 255.
		if ((x < 0) || (x >= app.map_size_x) || (y < 0) || (y >= app.map_size_y)) {
			return 0xff;
		} else {
			return app.map_data[x][y]&0xff;
		}
	}
	
	/*
	 *  マップとのヒットチェック
	 */
	int hit_chk(gameSystem.GameLib app, short x , short y , sbyte muki , short chrDis)
	{
		// Same as hit_chk2, but on a fixed 60-pixel grid whose bounds are twice map_size in each
		// axis.
		x = muki_pos_get(app, 0 ,  (short)( x / 60 ) , muki , chrDis / 60);
		y = muki_pos_get(app, 1 ,  (short)( y / 60 ) , muki , chrDis / 60);

		app.hitX = (short)( x * 60 );
		app.hitY = (short)( y * 60 );
		if ((x < 0) || (x >= app.map_size_x * 2) || (y < 0) || (y >= app.map_size_y * 2)) {
			// 0x100 is above any byte value, so callers can tell off-map from any tile result.
			return 0x100;
		}
			
		// The cell is turned back into its pixel corner before the attribute lookup.
		int rtn = get_atr_data(app, x *60 , y*60);
		return rtn;
		
	}

	/*
	 *  地形属性取得
	 */
	short get_atr_data(gameSystem.GameLib app, int x, int y )
	{
		return 0;
	}

	/*
	 *  パターンチェック
	 */
	int map_ptn_chk(gameSystem.GameLib app, int x , int y , int size_x , int size_y , int ptn , int mode )
	{
		// Scans a block starting at the cell under (x,y), size_x*2 columns by size_y*2 rows, and
		// returns 1 at the first cell whose low byte equals ptn. Nothing checks the bounds, so the
		// whole block must lie inside map_data.
		x /= app.map_cel_size;
		y /= app.map_cel_size;

		// Mode 0 reads every row but only every second column. Example: size_x=2, size_y=1 reads
		// columns 0 and 2 of rows 0 and 1, which is 4 cells. Other modes step both axes by 2.
		if (mode == 0) {
			for (int i=0 ; i<size_x*2 ; i+=2) {
				for (int j=0 ; j<size_y*2 ; j++) {
					if  ((app.map_data[x+i][y+j]&0xff) == ptn) {
						return 1;
					}
				}
			}
		} else {
			for (int i=0 ; i<size_x*2 ; i+=2) {
				for (int j=0 ; j<size_y*2 ; j+=2) {
					if  ((app.map_data[x+i][y+j]&0xff) == ptn) {
						return 1;
					}
				}
			}
		}
		return 0;
	}

	/*
	 *  話しかけチェック
	 */
	 int talk_chk(gameSystem.GameLib app ,  short x , short y , sbyte muki , int mode )
	{
		// Modes 0 and 3 test the caller's own position. Other modes first move one 60-pixel step
		// in the facing direction.
		if ((mode != 0) && (mode != 3)) {
			x = muki_pos_get(app, 0 ,  x , muki , 60);
			y = muki_pos_get(app, 1 ,  y , muki , 60);
		}
		int hitD = hit_chk(app , x ,  y , (sbyte)0 , (short)0 );
		// Modes 0, 3 and 5 always search for a character. Other modes search only if the terrain
		// value has any of bits 0x80, 0x20, 0x2 or 8.
		if ((mode == 0) || (mode == 3) || (mode == 5) || (hitD & (0x80 | 0x20 | 0x2 | 8)) != 0) {
			int chk = chr_idx_search(app, app.plyIdx , x , y , mode );
			if (chk != -1) {
				// The character types split the modes. Modes 0 and 3 accept only types
				// KEY_DIR_SC_UP, 11, 9 and 2. Every other mode accepts any type except those four.
				if (((mode != 0) && (mode != 3) && (app.gchr_char_type[chk] != KEY_DIR_SC_UP) && (app.gchr_char_type[chk] != 11) && (app.gchr_char_type[chk] != 9) && (app.gchr_char_type[chk] != 2)) || (((mode == 0) || (mode == 3)) && ((app.gchr_char_type[chk] == KEY_DIR_SC_UP) || (app.gchr_char_type[chk] == 11) || (app.gchr_char_type[chk] == 9) || (app.gchr_char_type[chk] == 2)))) {
					return chk;
				}
			}
		}
		return -1;
	}

	/*
	 *  フック吹き出し範囲チェック
	 */
	bool worp_hani_chk(gameSystem.GameLib app, int x,int y , int i)
	{
		// Offsets run from the point to the warp origin. The test passes when both offsets lie
		// strictly between -24 and KEY_DIR_10.
		int a = app.worp_x[i] - x;
		int b = app.worp_y[i] - y;

		if (a > -24 && a < KEY_DIR_10 && b > -24 && b < KEY_DIR_10) {
			return true;
		}
		return false;
	}

	/*
	 *  フック吹き出しヒットチェック
	 */
	int worp_hit_chk(gameSystem.GameLib app, int num , short x , short y , int mode )
	{
		// Only the player or a type-1 character can hit a bubble. In any other case the warp
		// character's flag is set to KEY_DIR_3 and -1 is returned.
		if ((num != app.plyIdx) && (app.gchr_char_type[num] != 1)) {
			// 吹き出す対象が無い
			app.gchr_flg[app.worp_chr_idx] = KEY_DIR_3;
			return -1;
		}
		// The player is also refused while scr_flg[KEY_DIR_23] is set.
		if ((num == app.plyIdx) && (app.scr_flg[KEY_DIR_23] != 0)) {
			// ビークル時は無効
			app.gchr_flg[app.worp_chr_idx] = KEY_DIR_3;
			return -1;
		}
		
		// Active warps are tested in index order, and the first match wins.
		for (int i=0 ; i<app.worp_chr_cnt ; i++) {
			if (app.worp_flg[i] != 0) {
				// The && terms bind first. The character's box must fit entirely inside the warp
				// box, or, in mode 1 only, worp_hani_chk must pass.
				if ((x >= app.worp_x[i]) && (x+app.gchr_atr_size_x[num] <= app.worp_x[i]+app.worp_atr_size_x[i]) && (y >= app.worp_y[i]) && (y+app.gchr_atr_size_y[num] <= app.worp_y[i]+app.worp_atr_size_y[i]) || ((mode == 1) && worp_hani_chk(app, x,y , i))) {
					// A type-1 character gets the warp index itself. The player gets worp_chr_idx
					// instead, and the warp index is kept in worp_hit_idx for worp_hit_para_set.
					if (app.gchr_char_type[num] == 1) {
						// 吹き出し側に当たり
						return i;
					}
					// ＮＰＣ側に当たり
					app.worp_hit_idx = i;
					return app.worp_chr_idx;
				}
			}
		}
		return -1;
	}

	/*
	 *  吹き出しSET
	 */
	void worp_hit_para_set(gameSystem.GameLib app)
	{
		// Reads worp_hit_idx, so this must follow a worp_hit_chk call that stored it.
		int a = app.worp_hit_idx;
		
		app.gchr_flg[app.worp_chr_idx] = 1;
		// The chained assignment puts the make, old, object and current positions at the warp
		// origin, so the character starts with no pending move.
		app.gchr_make_x[app.worp_chr_idx] = app.gchr_old_x[app.worp_chr_idx] = app.gchr_object_x[app.worp_chr_idx] = app.gchr_x[app.worp_chr_idx] = app.worp_x[a];
		app.gchr_make_y[app.worp_chr_idx] = app.gchr_old_y[app.worp_chr_idx] = app.gchr_object_y[app.worp_chr_idx] = app.gchr_y[app.worp_chr_idx] = app.worp_y[a];
		app.gchr_muki[app.worp_chr_idx] = app.worp_muki[a];
		app.gchr_atr_size_x[app.worp_chr_idx] = app.worp_atr_size_x[a];
		app.gchr_atr_size_y[app.worp_chr_idx] = app.worp_atr_size_y[a];
		app.worp_snd_flg = 1;
		// makParDat must hold at least worp_para_cnt[a] entries.
		app.makParCnt = app.worp_para_cnt[a];
		for (int i=0 ; i<app.makParCnt ; i++) {
			app.makParDat[i] = app.worp_para[a][i];
		}
		// The map name is stored minus one. Example: worp_map_name 4 stores 3 in both 260 and
		// 1114. A value of 1 stores 0, which is not copied to 1114.
		if (app.worp_map_name[a] > 0) {
			app.scr_hensu[260] = (short)(app.worp_map_name[a] - 1);
			if ((app.scr_hensu[260] <= 9) && (app.scr_hensu[260] != 0)) {
				app.scr_hensu[1114] = (short)(app.scr_hensu[260]);
			}
		}
		// The bit number is recorded at 268. The matching bit in the field at scr_hensu[312] is
		// set only if it is still clear.
		if (app.worp_bit_num[a] > 0) {
			app.scr_hensu[268] = (short)(app.worp_bit_num[a]);
			if (sint_bit_get(app, app.scr_hensu , 312 , 3 , app.worp_bit_num[a] ) == 0) {
				sint_bit_set(app, app.scr_hensu , 312 , 3 , app.worp_bit_num[a] , 1 );
			}
		}
	}

/*
	 *  クリア
	 */
	void worp_chr_clr(gameSystem.GameLib app)
	{
		// Index 0 and indices of 180 or more are ignored. The OR keeps the flag's other bits.
		if ((app.worp_chr_idx > 0) && (app.worp_chr_idx < 180)) {
			app.gchr_flg[app.worp_chr_idx] |= KEY_DIR_2;
		}
	}

	/*
	 *  キャラＩＤ検索
	 */
	int chr_idx_search(gameSystem.GameLib app, int my , short x , short y , int mode )
	{
		int worpHitIdx = -1;
		// Only modes 0 and 4 test warps. A type-1 searcher that hits one gets 0x100 back at once,
		// which is not a character index.
		if ((mode == 0) || (mode == 4)) {
			worpHitIdx = worp_hit_chk(app, my , x , y , 0 );
			if ((worpHitIdx >= 0) && (app.gchr_char_type[my] == 1)) {
				return 0x100;
			}
		}

		int idxS;
		int idxE;
		int idxP;
		// Modes 0, 3 and 4 scan from eveChrCnt-1 down to 0, so a higher index wins when two
		// characters overlap. Other modes scan upward from 0.
		if ((mode != 0) && (mode != 3) && (mode != 4)) {
			idxS = 0;
			idxE = app.eveChrCnt;
			idxP = 1;
		} else {
			idxS = app.eveChrCnt-1;
			idxE = -1;
			idxP = -1;
		}

		int idx = idxS;
		do {
			bool target = false;
			// Modes up to 1, plus 3 and 4, need box containment. Other modes accept any character
			// whose sub_dis_get distance is under 60.
			if ((mode <= 1 || mode == 3 || mode == 4)) {
				// When the scan reaches the warp character, it is returned. Outside mode 4, and
				// only if it is not already the event under the player, its warp data is loaded
				// first.
				if (worpHitIdx >= 0 && idx == worpHitIdx) {
					if (mode != 4 && worpHitIdx != app.ply_atr_now_eve) {
						worp_hit_para_set(app);
					}
					return worpHitIdx;
				}
				if ((x >= app.gchr_object_x[idx]) && (x+app.gchr_atr_size_x[my] <= app.gchr_object_x[idx]+app.gchr_atr_size_x[idx]) && (y >= app.gchr_object_y[idx]) && (y+app.gchr_atr_size_y[my] <= app.gchr_object_y[idx]+app.gchr_atr_size_y[idx])) {
					target = true;
				}
			} else{
				int disS = sub_dis_get(app , x+KEY_DIR_16 , y+KEY_DIR_16 , app.gchr_x[idx]+KEY_DIR_16 , app.gchr_y[idx]+KEY_DIR_16 );
				if (disS < 60) {				
					target = true;
				}
			}

			// The searcher itself never matches. Neither do characters failing gchr_chk_life or
			// carrying flag KEY_DIR_18.
			if ((idx != my) && gchr_chk_life(app, idx ) && ((app.gchr_flg[idx]&KEY_DIR_18) == 0) && target ) {
				return idx;
			}
			idx += idxP;
		}while (idx != idxE);
		
		return -1;
	}

	/*
	 *  向き考慮位置
	 */
	short muki_pos_get(gameSystem.GameLib app, int cod, short pos , sbyte muki , int size )
	{
		// cod 0 means x and cod 1 means y. Bit 0 of muki chooses the axis, and bit 1 of muki+1
		// chooses the sign. This gives muki 0 as x+, 1 as y-, 2 as x- and 3 as y+.
		if ((muki&1) == cod) {
			if (((muki+1) & 2) == 0) {
				pos += (short)size;
			} else {
				pos -= (short)size;
			}
		}
		return pos;
	}

	/*
	 *  イベントモードのメイン
	 */
	void run_scr(gameSystem.GameLib app)
	{
		// The script work is cleared and the script runs before any character logic in this frame.
		run_scr_work_clr(app);
		scr_go(app, 0 );
		if (app.eveChrCnt == 0) {
			return;
		}

		// While an effect wait is active, nothing else runs. Phase 2 is advanced to 3 before the
		// effect is drawn.
		if (app.efe_wait_pha != 0) {
			if (app.efe_wait_pha == 2) {
				efe_wait_set(app, 3 );
			}
			disp_efe_ctrl(app);
			app.map_rewrite_flg = 1;
			return;
		}

		// Moving and ice floors move things only when no message, message wait or menu is active.
		if (app.scr_msg_idx == -1 && app.scr_msg_wait == 0 && app.mnuFlg == 0) {
			jidou_yuka_mov_chk(app);
			ice_yuka_mov_chk(app);
		}

		// A pending NPC event starts only when no script is running and the player has reached its
		// target cell. Until then the request stays pending from frame to frame.
		if ((app.npc_eve_req != -1) && (app.scr_hensu[0] == 0) && (app.player_walk_end_flg != 7)) {
			if ((app.gchr_x[app.plyIdx] == app.gchr_object_x[app.plyIdx]) && (app.gchr_y[app.plyIdx] == app.gchr_object_y[app.plyIdx])) {
				app.scr_hensu[3] = 0;
				app.scr_hensu[10] = 200;
				app.scr_hensu[11] = (short)app.npc_eve_req;
				app.scr_hensu[0] = 4;
				app.scr_flg[KEY_DIR_22] = 1;
				app.npc_eve_req = -1;
			}
		}

		// 吹き出し
		fukidasi_ctrl(app, 100 );

		// A script lock or an open menu resets route control, sets the zoom targets to -1 and
		// clears the player's next position.
		if (Scr_lock_chk(app) || app.mnuFlg != 0) {
			GSYS.route_ctrl_init(1 );
			zoom_tx = zoom_ty = -1;
			ply_next_pos_init(app);
		}
		int ans, a;
		
		// イベント時プレイヤー動かさない
		if (!Scr_lock_chk(app)) {
			// The encounter setup flag is used once, whether or not the map has enemies.
			if (app.encounter_init_flg != 0) {
				if (app.map_emy_flg != 0) {
					encounter_init(app );
				}
				app.encounter_init_flg = 0;
			}
			// With a menu open, characters whose flag is set and whose bits 16 and 32 are both
			// clear still animate. Then the menu runs and the frame ends.
			if (app.mnuFlg != 0) {
				for (a = 0 ; a < app.eveChrCnt ; a++) {
					if (app.gchr_flg[a] != 0 && (app.gchr_flg[a]&48) == 0) {
						gchr_cnt_ctrl(app, a );
					}
				}
				if (app.mnuFlg == KEY_DIR_18) {
					app.map_rewrite_flg = 1;
				}
				menu_ctrl(app );
				return;
			}
			// The effect is drawn only when no message wait is active and its bit 0x80 is clear.
			if (app.scr_msg_wait == 0 && app.efe_draw_flg != 0 &&
				((app.efe_draw_flg&128) == 0)) {
				disp_efe_ctrl(app );
				app.map_rewrite_flg = 1;
				app.cptDrw &= ~8;
				if ((app.efe_draw_flg&0x80) != 0) {
					switch (app.map_effect_mode) {
					case 1 :
						app.gamPha = KEY_DIR_18;
						break;
					case 2 :
						break;
					default :
						break;
					}
					app.map_effect_mode = 0;
					app.efe_draw_flg = 0;
				}
				return;
			}
			// A nonzero scr_hensu[301] means a shop is open. It takes the frame, with soft-key
			// mode 3 while shop_sel_flg is below KEY_DIR_7.
			if (app.scr_hensu[301] != 0) {
				if (app.shop_sel_flg < KEY_DIR_7) {
					app.sftKeyChg = 3;
				}
				select_shop_item(app , app.scr_hensu[301] );
				return;
			}
			gctrl_player_main(app);
			if (app.scr_msg_wait != 0) {
				ply_next_pos_init(app);
			}
		} else {
			ply_next_pos_init(app);
		}

		// The player's input may have just opened the menu. If so, character updates are skipped
		// for this frame.
		if (app.mnuFlg != 0) {
			return;
		}

		int mov_cnt = 0;
		app.map_rewrite_flg = 1;
		bool eveLock = Scr_lock_chk(app);
		view_scrl_ctrl(app);

		for(a = 0; a < app.eveChrCnt; a++) {
			if(app.gchr_flg[a] != 0) {
				ans = 0;
				// Non-player characters always think. The player thinks only under a script lock
				// or when move_play_chk passes. The move code is used only when thinking leaves
				// ans at 0.
				if((a != app.plyIdx) || (eveLock) || move_play_chk(app, a)) {
					ans = 1;
					if (move_char_chk(app, a) || (app.scr_msg_idx == -1 && app.scr_msg_wait == 0)) {
						ans = gchr_think(app, a ,0);
						if (a == app.plyIdx) {
							app.map_rewrite_flg = 1;
						}
					}
				}
				if((ans == 0) && (chr_mov_code_get(app, a))) {
					// A full target (both coordinates not -1) is placed directly. Otherwise
					// gchr_move is given a direction and distance.
					if ((app.chr_mov_x != -1) && (app.chr_mov_y != -1)) {
						app.gchr_object_x[a] = app.chr_mov_x;
						app.gchr_object_y[a] = app.chr_mov_y;
						app.gchr_spd[a] = app.chr_mov_spd;
					} else {
						gchr_move(app, a , app.chr_mov_cod , app.chr_mov_dis , 2 , app.chr_mov_spd , 1 );
					}
				}
				// The hit box at the old position is cleared before the new one is set. Characters
				// with flag KEY_DIR_SHARP are skipped, and types KEY_DIR_SC_UP, 11 and 2 never
				// touch hit attributes.
				if ((app.gchr_flg[a]&KEY_DIR_SHARP) == 0) {
					if ( (app.gchr_char_type[a] != KEY_DIR_SC_UP) && (app.gchr_char_type[a] != 11) && (app.gchr_char_type[a] != 2)) {
						set_hit_atr(app, app.gchr_old_x[a] , app.gchr_old_y[a] , app.gchr_atr_size_x[a] , app.gchr_atr_size_y[a] , false);
					}
					if (mov_cnt == 0) {
						gchr_cnt_ctrl(app, a );
					}
					if ((app.gchr_char_type[a] != KEY_DIR_SC_UP) && (app.gchr_char_type[a] != 11) && (app.gchr_char_type[a] != 2) && ((app.gchr_flg[a]&KEY_DIR_SHARP)==0)) {
						// A character with flag bit 8 and hp of 0 or less leaves no new hit box,
						// unless scr_flg[KEY_DIR_1] is set.
						if ((app.scr_flg[KEY_DIR_1] != 0 || (app.gchr_flg[a]&8) == 0 || app.gchr_hp[a] > 0)) {
							set_hit_atr(app, app.gchr_object_x[a] , app.gchr_object_y[a] , app.gchr_atr_size_x[a] , app.gchr_atr_size_y[a] , true);
						}
					}
				}
				// The old position is kept so the next frame clears the right box.
				app.gchr_old_x[a] = app.gchr_object_x[a];
				app.gchr_old_y[a] = app.gchr_object_y[a];
			}
		}
	}

	
	/*
	 *  プレイヤー制御
	 */
	void player_main(gameSystem.GameLib app)
	{
		int j;
		int ans;
		int aim;
		short x, y;
		int b, c;
		int pshChr = -1;
		int d;
		sbyte oldMuki;
		int r = 0;

		app.map_rewrite_flg = 1;

		// The player is not driven here while move_play_chk passes for it.
		if (move_play_chk(app, app.plyIdx)) {
			return;
		}

		if (app.move_aft_eve != -1 && app.move_chr_cnt == 1) {
			if (app.scr_msg_wait == 3 || app.mov_next_flg) {
				return;
			}
		}

		// A one-time refresh of the event the player stands on. It uses mode 4, so no warp data is
		// loaded.
		if (app.ply_atr_now_eve_set_flg) {
			app.ply_atr_now_eve = chr_idx_search(app , app.plyIdx , app.gchr_x[app.plyIdx] , app.gchr_y[app.plyIdx] , 4 );
			app.ply_atr_now_eve_set_flg = false;
		}
				
		// Airship height: ofy changes by addy each frame and is clamped at 96. Example: landing
		// from 96 with addy -12 takes 8 frames to reach 0.
		if (app.air_ship_addy != 0) {
			app.air_ship_ofy += app.air_ship_addy;
			app.sftKeyChg = 0;
			app.sftKeyChg2 = 0;
			if (app.air_ship_ofy <= 0) {
				pshChr = chr_idx_search(app ,  app.plyIdx , app.gchr_x[app.plyIdx] , app.gchr_y[app.plyIdx] , 0 );

				// 建物上では着陸しない
				bool hitCode = false;
				// Landing needs no character under the player and terrain at least KEY_DIR_SC_UP
				// but below the table limit, outside the range KEY_DIR_23 to KEY_DIR_24. If that
				// fails, addy is set to KEY_DIR_SC_UP and the ship rises again.
				if (pshChr < 0) {
					int hitD = hit_chk2(app, app.gchr_x[app.plyIdx] , app.gchr_y[app.plyIdx] , (sbyte)0 , (short)0 );
					if (hitD < map_hit_tbl[map_png_tbl[0][0]][0] && hitD >= KEY_DIR_SC_UP) {
						if (hitD < KEY_DIR_23 || hitD > KEY_DIR_24) {
							hitCode = true;
						}
					}
				}
				if (!hitCode) {
					app.air_ship_ofy = 0;
					app.air_ship_addy = KEY_DIR_SC_UP;
				} else {
					// A successful landing starts script KEY_DIR_15. It copies the position into
					// scr_hensu 93/94 and character 2, and requests bgm 0.
					app.air_ship_addy = 0;
					app.air_ship_ofy = 0;
					app.scr_hensu[3] = KEY_DIR_15;
					app.scr_hensu[0] = 1;
					app.scr_hensu[93] = app.gchr_x[2] = app.gchr_x[app.plyIdx];
					app.scr_hensu[94] = app.gchr_y[2] = app.gchr_y[app.plyIdx];
					bgm_req(app,  0 );
				}
			} else if (app.air_ship_ofy >= 96) {
				app.air_ship_ofy = 96;
				app.air_ship_addy = 0;
			}
			return;
		}
		
		if ((app.gchr_flg[app.plyIdx]&0xc00) == 0) {
			app.sftKeyChg = 2;
			app.sftKeyChg2 = 0;
			if (app.scr_flg[138] != 0) {
				app.sftKeyChg2 = 5;
			}
		}

		// プレイヤーのＢＧコード
		if (gchr_think(app, app.plyIdx , 1 ) == 0) {
			if (app.scr_hensu[299] == 0) {
				app.scr_hensu[251] = app.gchr_x[app.plyIdx];
				app.scr_hensu[252] = app.gchr_y[app.plyIdx];
			}
			app.gchr_flg[app.plyIdx] &= ~0x80;
			app.scr_flg[10] = 0;
			// The start-of-game message is used once, then the frame ends.
			if (app.iniMesFlg != 0) {				// ゲーム開始時に内容読込
				if (app.iniMesFlg == 1) {			// フック使用開始
					app.scr_hensu[3] = 4;
				} else {						// タイトル
					app.scr_hensu[3] = KEY_DIR_8;
					eve_msg_go_chk(app );
				}
				app.scr_hensu[0] = 1;
				app.iniMesFlg = 0;
				return;
			}
			if (app.quick_save_flg != 0) {
				app.quick_save_flg = 0;
				app.quick_save_cansel = 0;
			}
			// Runs once when a walk ends (bit 4). worpWalk counts down steps, and reaching 0 marks
			// a quick save.
			if ((app.pshChr == -1) && ((app.player_walk_end_flg&4) != 0)) {
				// 歩いたら飛ぶ
				if (app.worpWalk != 0) {
					app.worpWalk--;
					if (app.worpWalk == 0) {
						// 着いたら記録
						app.quick_save_flg = 1;
					}
				}
				app.player_walk_end_flg = 0;
				if (app.gchr_hp[app.plyIdx] <= 0) {							// 移動した後で死んでた時
					return;
				}
				if (app.worpWalk == 0) {
					pshChr = talk_chk(app, app.gchr_x[app.plyIdx] , app.gchr_y[app.plyIdx] , app.gchr_muki[app.plyIdx]  , 0 );
					if (pshChr != -1) {
						// In the air state (scr_flg[KEY_DIR_23] == 2), only type-11 characters
						// trigger. In any other state, type 11 is ignored.
						if (app.scr_flg[KEY_DIR_23] != 2 && app.gchr_char_type[pshChr] == 11) {
							pshChr = -1;
						} else if (app.scr_flg[KEY_DIR_23] == 2 && app.gchr_char_type[pshChr] != 11) {
							pshChr = -1;
						}
					}
				}
				if (pshChr != -1) {
					app.scr_hensu[11] = (short)app.plyIdx;
					// An event fires only for a character that is not already the current event.
					// Facing the same way as it sets scr_flg[KEY_DIR_20], and a pending quick save
					// moves from 1 to 2.
					if (app.ply_atr_now_eve != pshChr && Scr_event_go_chk(app, (short)pshChr )) {
						app.scr_flg[KEY_DIR_20] = 0;
						if (app.gchr_muki[app.plyIdx] == app.gchr_muki[pshChr]) {
							app.scr_flg[KEY_DIR_20] = 1;
						}
						if (app.quick_save_flg != 0) {
							app.quick_save_flg = 2;
						}
						app.mini_map_wait = 0;
						app.ply_atr_now_eve = (short)pshChr;
						app.jidou_muki = -1;
					} else {
						// A type-9 character is kept in pshChr even when no event starts, which
						// blocks input for this frame.
						if (app.gchr_char_type[pshChr] != 9) {
							if (app.ply_atr_now_eve != pshChr) {
								app.ply_atr_now_eve = -1;
							}
							pshChr = -1;
						}
					}
					app.worp_snd_flg = 0;
				} else {
					app.ply_atr_now_eve = -1;
				}
			}

			if (pshChr == -1) {
				if ((app.efe_draw_flg == 0 || ((app.efe_draw_flg&0x80) != 0))) {
					if ((app.gchr_think_cnt[app.plyIdx] == 0) || (tnk_act_chk(app, app.plyIdx) && (app.pshChr == -1))) {
						app.genFlg = 1;
						if ((r == 0) && (app.worpWalk == 0)) {
							app.genFlg = app.delFlg = 0;
							// Soft key 1 opens the menu. The position and facing are saved in
							// scr_hensu 294, 295 and 1110 so they can be restored.
							if (app.movKey == 0 && (app.joyTrg & _KEY_DIR_SOFT1) != 0) {
								snd_req_sub(app, 0x16 , 1 );
								app.mnuFlg = KEY_DIR_18;
								app.sftKeyChg = 3;
								app.sftKeyChg2 = 0;
								app.scr_hensu[7] = 0x1;
								app.selMnu = 0;
								sel_ctrl_sub_init(app, 2 , app.selMnu , (short)12 , (short)5 , (short)1 );
								app.scr_hensu[294] = app.gchr_object_x[app.plyIdx];
								app.scr_hensu[295] = app.gchr_object_y[app.plyIdx];
								app.scr_hensu[1110] = app.gchr_muki[app.plyIdx];
								app.cur_col = 0;
								app.show_stat_sel = 0;
								app.show_chr = 0;
								app.show_skill_flg = 0;
								app.show_chr_sel = 0;
								app.sub_menu_flg = 0;
								app.item_chg_flg = 0;
								app.player_max = (sbyte)player_num_get(app );
								app.map_name_pha = 0;
								app.show_item_sel = 0;
								app.show_quest_sel = 0;
								app.menu_act_time = -5;
							} else {
								if (app.movKey == 0 && ((app.joyTrg & _KEY_DIR_SELECT) != 0 || app.magTrg != 0 || app.mag_atk_cnt != 0)) {
									pshChr = -1;
									if ((app.joyTrg & _KEY_DIR_SELECT) != 0) {
										pshChr = talk_chk(app, app.gchr_x[app.plyIdx] , app.gchr_y[app.plyIdx] , app.gchr_muki[app.plyIdx]  , 1 );
									}
									app.mini_map_wait = 0;
									bool eveCall = false;
									if ((app.scr_flg[KEY_DIR_23] == 0) && pshChr != -1 && (app.gchr_char_type[pshChr] == 8)) {
										eveCall = Scr_event_go_chk(app, (short)pshChr );
										if (eveCall && ((app.gchr_flg[pshChr]&0xc0) == 0) && (app.gchr_image_num[pshChr] >= 0 && app.gchr_image_num[pshChr] <= KEY_DIR_19)) {
											// (muki+2)&3 turns the NPC to face the player.
											// Example: player facing 1 turns the NPC to 3.
											app.gchr_muki[pshChr] = (sbyte)((app.gchr_muki[app.plyIdx]+2)&3);
										}
										if ((app.gchr_flg[pshChr]&0x20000000) == 0) {
											snd_req_sub(app, 0x16, 1);
										}
									} else {
										if (app.scr_hensu[299] == 0) {
											if (app.scr_flg[KEY_DIR_23] == 0) {
												b = 0;
												pshChr = talk_chk(app, app.gchr_x[app.plyIdx] , app.gchr_y[app.plyIdx] , app.gchr_muki[app.plyIdx]  , 3 );
												// If nothing is found at the player's position, the
												// cell 60 pixels to the left is also tried, unless
												// the player is at x below 60.
												if (pshChr < 0 && app.gchr_x[app.plyIdx] >= 60) {
													pshChr = talk_chk(app, (short)(app.gchr_x[app.plyIdx]-60) , app.gchr_y[app.plyIdx] , app.gchr_muki[app.plyIdx]  , 3 );
													b = 1;
												}
												if (pshChr == 2 && app.scr_flg[58] != 0) {
													// ビークルの乗り込み判定
													app.scr_hensu[3] = KEY_DIR_14;
													app.scr_hensu[0] = 1;
													app.air_ship_ofy = 0;
													app.air_ship_addy = KEY_DIR_SC_UP;
												}
											} else if (app.scr_flg[KEY_DIR_23] == 1) {	// 地上ビークル
												// The ground vehicle is boarded one step ahead when
												// the terrain is below map_hit_tbl[0][0] and that
												// cell holds no character, a type-11 character or
												// image 108.
												x = muki_pos_get(app, 0 ,  app.gchr_x[app.plyIdx] , app.gchr_muki[app.plyIdx] , 60 );
												y = muki_pos_get(app, 1 ,  app.gchr_y[app.plyIdx] , app.gchr_muki[app.plyIdx] , 60 );
												b = hit_chk2(app, x , y , (sbyte)0 , (short)0 );
												if (b < map_hit_tbl[0][0]) {
													pshChr = chr_idx_search(app, app.plyIdx , x , y , 1 );
													if (pshChr < 0 || (app.gchr_char_type[pshChr] == 11) || app.gchr_image_num[pshChr] == 108) {
														// ビークルの乗り込み判定
														app.scr_hensu[3] = KEY_DIR_13;
														app.scr_hensu[0] = 1;
														app.scr_hensu[253] = app.gchr_x[1] = app.gchr_x[app.plyIdx];
														app.scr_hensu[254] = app.gchr_y[1] = app.gchr_y[app.plyIdx];
													}
												}
											} else if (app.scr_flg[KEY_DIR_23] == 2) {	// 空ビークル(着陸準備)
												// A negative addy starts the descent, and the
												// landing check in the airship block runs once ofy
												// reaches 0.
												app.air_ship_addy = -12;
											}
										}
									}
								} else if ((app.gchr_flg[app.plyIdx]&0xc00) == 0) {
									app.genFlg = 1;
									if (app.q_save_flg) {
										q_save(app, app.gchr_x[app.plyIdx] , app.gchr_y[app.plyIdx] , app.gchr_muki[app.plyIdx] );
										app.q_save_flg = false;
									}
								}
							}
						}
						
						if (app.genFlg == 1) {
							app.gchr_think_cnt[app.plyIdx] = 0;
							aim = -1;
							// c is the step speed: 60/cel_move_cnt, or 6 when scr_hensu[299] is 0.
							c = 60 / cel_move_cnt;
							if (app.scr_hensu[299] == 0) {
								c = 6;
							}
							if (app.worpWalk != 0) {
								aim = app.gchr_muki[app.plyIdx];
							} else if (r == 0 && app.movKey == 0) {		// 移動キー操作
								// ans holds the movement bits that are pressed now and were not
								// pressed last frame.
								ans = (int)((app.joy ^ app.mov_joy_old) & app.joy & DEF_KEY_MOVE);
								// Holding the same keys with no new press keeps the last
								// direction.
								if((ans & (DEF_KEY_MOVE)) == 0 && (app.joy & (DEF_KEY_MOVE)) != 0 && (app.mov_joy_old & (DEF_KEY_MOVE)) == (app.joy & (DEF_KEY_MOVE))) {
									aim = app.mov_vec;
								} else {
									d = (int)((app.mov_joy_old & app.joy | ans) & (DEF_KEY_MOVE));
									// New presses are chosen in fixed priority: 128 gives 2, 64
									// gives 0, 1 gives 1 and 8 gives 3.
									if ((ans & 128) != 0) {
										aim = 2;
									} else if((ans & 64) != 0) {
										aim = 0;
									} else if((ans & 1) != 0) {
										aim = 1;
									} else if((ans & 8) != 0) {
										aim = 3;
									}

									// With no direction, the wait counts down, then one save runs
									// if directions were pressed earlier and scr_hensu[261] is 0.
									// Any direction increments the counter and sets the wait back
									// to 1.
									if (aim == -1) {
										if (game_q_save_wait > 0L) {
											game_q_save_wait--;
										} else {
											if (game_q_save_flg > 0L && app.scr_hensu[261] == 0) {
												// 最後に方向押してから時間が経ったら記録
												game_q_save_flg = 0L;
												game_save(app, now_get_game_time(app) , 3 );
											}
										}
									} else {
										game_q_save_flg++;
										game_q_save_wait = 1;
									}
								}
							
								// Falls back to held keys, using the same priority.
								if (aim == -1) {
									if((app.joy & 128) != 0) {
										aim = 2;
									} else if((app.joy & 64) != 0) {
										aim = 0;
									} else if((app.joy & 1) != 0) {
										aim = 1;
									} else if((app.joy & 8) != 0) {
										aim = 3;
									}
								}
								app.mov_joy_old = (int)app.joy;
								app.mov_vec = (sbyte)aim;
							}
							if (aim >= 0) {
								if (app.scr_flg[KEY_DIR_2] != 0) {
									app.movKey = 1;
								}
							} else {
								// With no direction while movKey is 1, the player keeps its
								// facing, bits 0xc0 are set, and c is doubled.
								if(app.movKey == 1 || r != 0) {
									app.gchr_flg[app.plyIdx] |= 0xc0;
									aim = app.gchr_muki[app.plyIdx];
									c <<= 1;		// １歩が短くなった
								}
							}
							// 移動処理
							if(aim >= 0) {
								app.debComIdx = 0;
								j = 60;		// １歩の大きさ
								// This sys_save bit doubles the base step speed.
								if ((app.sys_save[KEY_DIR_10] & KEY_DIR_1) != 0) {
									c = (60 / cel_move_cnt) << 1;
								}
								app.mini_map_wait = 8;
								if (app.mag_atk_cnt == 0) {
									// Flag KEY_DIR_3 halves the speed. The vehicle state below
									// replaces c entirely.
									if (app.scr_flg[KEY_DIR_3] != 0) {
										c >>= 1;
									}
									app.player_walk_end_flg = 1;
									app.ply_old_x = app.gchr_x[app.plyIdx];
									app.ply_old_y = app.gchr_y[app.plyIdx];
									if (app.scr_flg[KEY_DIR_23] != 0) {
										c = (60 / cel_move_cnt << 1);
										if ((app.sys_save[KEY_DIR_10] & KEY_DIR_1) != 0) {
											c = (60 / cel_move_cnt << 1);
										}
										j = 60;
									}
									x = app.gchr_object_x[app.plyIdx];
									y = app.gchr_object_y[app.plyIdx];
									oldMuki = app.gchr_muki[app.plyIdx];
									gchr_move(app, app.plyIdx , (sbyte)aim , (short)j , 0 , c , 1 );
									b = 0;

									if (b == 0) {
										app.scr_hensu[92] = app.gchr_muki[app.plyIdx];
									}
								} else {
									// Directions above 3 collapse to two: 4 and 7 become 0, and
									// every other value becomes 2.
									if (aim > 3) {
										if (aim == (0|4) || aim == (3|4)) {
											aim = 0;
										} else {
											aim = 2;
										}
									}
									gchr_move(app, app.plyIdx , (sbyte)(aim|KEY_DIR_2) , (short)j , 0 , c , 1 );
								}
							}
						}
					}
				}
			}
			// The magic trigger is cleared each time this branch runs, so it lasts one frame.
			app.magTrg = 0;
		}
	}

	//====================================================

	/*
	 *  行動可能かチェック
	 */
	bool tnk_act_chk(gameSystem.GameLib app, int num )
	{
		bool rtn = false;
		// The action counter goes down on every call, so this check has a side effect.
		if (app.gchr_act_cnt[num] != 0) {
			app.gchr_act_cnt[num]--;
		}
		// A character with flag 0x4000 and hp 0 can never act. Flag 0x2000 lets it act even under
		// a script lock.
		if ((app.gchr_flg[num]&0x4000) != 0 && app.gchr_hp[num] == 0) {
			return rtn;
		}
		if ((app.gchr_flg[num]&(0x2000)) != 0 || (app.gchr_act_cnt[num] == 0 && !Scr_lock_chk(app))) {
			rtn = true;
		}
		return rtn;
	}

	//====================================================
	void paint_scr(gameSystem.GameLib app)
	{
		int a;
		int[] ctrlList = new int[]{1,0};

		// With no characters, the whole 960x640 screen is filled: white when scr_flg[101] is 2,
		// black otherwise.
		if (app.eveChrCnt == 0) {
			if (app.scr_flg[101] == 2) {
				__setColor(app,  0xffffff );
			} else {
				__setColor(app,  0 );
			}
			_fillRect(0 , 0 , 960 , 640 );
			return;
		}

		// 各コントロールの表示
		gctrl_v2_ctrl_draw(app);
		// The menu reverses the draw order, so cock_disp runs before the effect pass.
		if (msg_game_ctrl(app) != 0) {
			if (app.mnuFlg != 0) {
				ctrlList[0] = 0;
				ctrlList[1] = 1;
			}
			for (a = 0 ; a < 2 ; a++) {
				switch (ctrlList[a]) {
				case 0 :
					cock_disp(app);
					break;
				case 1:
					efe_control();
					shared_data.draw_3d_flg = 0;
					draw_req_effect(0, 500 );
					draw_req_effect(3, 500 );
					i3d_flush(app );
					shared_data.draw_counter = 0;
					break;
				default :
					break;
				}
			}
		} else {
			cock_disp(app);
		}
	}

	//====================================================
	void char_disp(gameSystem.GameLib app)
	{
		int a, b, c, d, e;
		short[] tbl = new short[180];
		int f = 0;

		a = 0;
		// Characters one cell wide, not of types KEY_DIR_SC_UP, 11 or 2, are queued for sorting.
		// All other visible characters are drawn at once. The player is skipped while in the air
		// state, and image 79 is never collected. tbl holds up to 180 entries.
		for (c = app.eveChrCnt - 1 ; c >= 0 ; c--) {
			if (gchr_chk_life(app, c ) && chk_scr_area(app, c , (int)app.gchr_x[c] , (int)app.gchr_y[c] , 0 ) && app.gchr_image_num[c] != 79) {
				if ((c != app.plyIdx) || app.scr_flg[KEY_DIR_23] != 2) {
					if ( (app.gchr_atr_size_x[c] / 60 == 1) && (app.gchr_char_type[c] != KEY_DIR_SC_UP) && (app.gchr_char_type[c] != 11) && (app.gchr_char_type[c] != 2)) {
						tbl[a++] = (short)c;
					} else {
						gchr_disp(app , c );
					}
				}
			}
		}
		// A bubble sort orders the queue by ascending y, so characters higher on screen are drawn
		// first and those lower down overlap them.
		for ( c = 0 ; c < a - 1 ; c++) {
			for ( b = a - 1 ; b > c ; b--) {
				d = app.gchr_y[tbl[b]];
				e = app.gchr_y[tbl[b-1]];
				if (d < e || app.gchr_image_num[tbl[b-1]] == 79) {
					f = tbl[b];
					tbl[b] = tbl[b-1];
					tbl[b-1] = (short)f;
				}
			}
		}
		for ( c = 0 ; c < a ; c++) {
			gchr_disp(app , tbl[c] );
		}
	}
}
