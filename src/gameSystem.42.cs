/*
 * Saves and compares the positions of moving floors and other listed characters in the script
 * variable array scr_hensu. It also keeps a small table of fixed floors measured in 60-pixel
 * cells, drives moving floors between two endpoints from flo_thk_tbl and carries the characters
 * standing on them. It finally tests characters against warp areas. sp_chr_save writes the same
 * slots that sp_chr_save_chk reads, so the check returns 1 once live state differs from the last
 * save. mov_flor_init must run once per floor before mov_flor_think and mov_flor_hit_chk. It
 * advances app.flo_idx_max, which the save routines then use as the floor count.
 * gctrl_worp_hit_chk copies the matched warp's data into the warp character and into makParDat.
 */
using UnityEngine;
using UnityEngine.UI;

/////////////////////////////////////////////////
/////     É}ÉbÉvä÷òA
/////////////////////////////////////////////////
public partial class gameSystem {
	//-----------------------------------------
	//	å≥ótâÇÃì¡éÍèàóù
	//-----------------------------------------
	private int sp_chr_save_chk(GameLib app) {
		// Returns 1 at the first slot that differs from live state and 0 if every checked slot
		// matches. Moving floors (move type 5) keep three slots starting at 1471 plus
		// flo_start_idx plus column 1 of their flo_thk_tbl row. Listed characters keep x at
		// 1474+i, y at 1494+i, their character index at 1514+i, image at 1534+i and facing at
		// 1554+i.
		int i,flo_max,idx,k,flgidx;
		int flo_cnt = 0;
		
		// ã≤Ç‚êlïàÇ…ä÷ÇÊÇ¡Ç»Ç¢å≥ótâÇÕÇ±Ç±Ç≈èàóù
		k = app.scr_hensu[299];
		idx = app.scr_hensu[300];
		// The floor count comes from the current map and sub-position held in scr_hensu[299] and
		// [300]; a value of zero or below skips the floor group.
		flo_max = map_flo_max_tbl[k][idx];					// åªç›ÇÃñ]ÇÒÇ≈ÇÈâÊñ ÇÃå≥ótâñ⁄ïWêî
		if(flo_max > 0) {
			// Characters 0 and 1 are not checked here.
			for(i = 2;i < app.eveChrCnt;i++) {
				if(app.gchr_move_type[i] == 5) {
					if(gchr_chk_life(app,i) == false) {
						continue;
					}
					// After flo_idx_max floors have been counted, further type-5 characters are
					// passed over; the loop continues but checks nothing more.
					if(flo_cnt == app.flo_idx_max) {				// å≥ótâñ⁄ïWêîÇ…íBÇµÇΩÇÁèIóπ
						continue;
					}
					// The slot offset comes from the floor's table row, so two floors with the
					// same column-1 value share slots.
					flgidx = app.flo_start_idx + flo_thk_tbl[app.gchr_think_val[i]][1];	//çÇîyâÇ∆âΩÇµÇÎä®ÇªÇ∑ÇΩÇè»Ç≥ÇÒîªÇÊÇv
					// The third slot packs speed in the high byte and move direction in the low
					// byte, for example speed 3 and direction 2 give (3<<8)|2 = 770, cast to short
					// as in sp_chr_save.
					if(	app.scr_hensu[1471+flgidx] != app.gchr_x[i] ||
						app.scr_hensu[1472+flgidx] != app.gchr_y[i] ||
						app.scr_hensu[1473+flgidx] != (short)((app.gchr_spd[i] << 8) | app.gchr_move_muki[i])) {
						return 1;
					}
					flo_cnt++;
				}
			}
		}
		
		// íöèÌÇÃå≥ótâãyÇ—ï®ÇÃà íuÇ‚ï˚å¸
		flgidx = app.scr_hensu[1470];						// ÉZÅ[ÉuÇµÇƒÇ¢ÇÈå≥ótâåèêî
		// The list length is scr_hensu[1470]; entries whose index is zero or negative are skipped.
		for(i = 0;i < flgidx;i++) {
			k = 1514+i;										
			idx = app.scr_hensu[k];						// Ç±ÇÃå≥ótâÇÕÉÅÉÇÉäè„ÇÃâΩî‘ñ⁄ÇÃå≥ótâÇ©ÅAÇÊÇv
			if(idx <= 0) {								// ìÆÇ¢ÇƒÇ¢Ç»Ç¢ÅEìÆçÏÇµÇƒÇ¢Ç»Ç¢å≥ótâÇπÇÊ
				continue;
			}
			// Image and facing are compared only on their low byte because sp_chr_save stores them
			// masked with 0xFF.
			if((app.scr_hensu[1474+i] != app.gchr_x[idx])
			|| (app.scr_hensu[1494+i] != app.gchr_y[idx])
			|| (app.scr_hensu[1534+i] != (app.gchr_image_num[idx] & 0xFF))
			|| (app.scr_hensu[1554+i] != (app.gchr_muki[idx] & 0xFF))) {
				return 1;
			}
		}
		
		return 0;
	}
	private void sp_chr_save(GameLib app,int map,int pla) {
		// Writes exactly the slots that sp_chr_save_chk compares. It takes the floor count from
		// the map and pla arguments instead of scr_hensu[299] and [300].
		int i,flo_max,idx,k,flgidx;
		int flo_cnt = 0;
			
		// ã≤Ç‚êlïàÇ…ä÷ÇÊÇ¡Ç»Ç¢å≥ótâÇÕÇ±Ç±Ç≈èàóù
		flo_max = map_flo_max_tbl[map][pla];
		if(flo_max > 0) {
			for(i = 2;i < app.eveChrCnt;i++) {
				if(app.gchr_move_type[i] == 5) {
					if(gchr_chk_life(app,i) == false) {
						continue;
					}
					if(flo_cnt == app.flo_idx_max) {				// å≥ótâñ⁄ïWêîÇ…íBÇµÇΩÇÁèIóπ
						continue;
					}
					flgidx = app.flo_start_idx + flo_thk_tbl[app.gchr_think_val[i]][1];	//çÇîyâÇ∆âΩÇµÇÎä®ÇªÇ∑ÇΩÇè»Ç≥ÇÒîªÇÊÇv
					app.scr_hensu[1471+flgidx] = app.gchr_x[i];
					app.scr_hensu[1472+flgidx] = app.gchr_y[i];
					// Packed as speed<<8 | direction; a speed above 127 overflows the short cast
					// into a negative value.
					app.scr_hensu[1473+flgidx] = (short)((app.gchr_spd[i] << 8) | app.gchr_move_muki[i]);
					flo_cnt++;
				}
			}
		}
		
		// íöèÌÇÃå≥ótâãyÇ—ï®ÇÃà íuÇ‚ï˚å¸
		flgidx = app.scr_hensu[1470];						// ÉZÅ[ÉuÇµÇƒÇ¢ÇÈå≥ótâåèêî
		for(i = 0;i < flgidx;i++) {
			k = 1514+i;										
			idx = app.scr_hensu[k];						// Ç±ÇÃå≥ótâÇÕÉÅÉÇÉäè„ÇÃâΩî‘ñ⁄ÇÃå≥ótâÇ©ÅAÇÊÇv
			if(idx <= 0) {								// ìÆÇ¢ÇƒÇ¢Ç»Ç¢ÅEìÆçÏÇµÇƒÇ¢Ç»Ç¢å≥ótâÇπÇÊ
				continue;
			}
			app.scr_hensu[1474+i] = app.gchr_x[idx];
			app.scr_hensu[1494+i] = app.gchr_y[idx];
			app.scr_hensu[1534+i] = (short)(app.gchr_image_num[idx] & 0xFF);
			// The masks keep image and facing to one byte so the comparison in sp_chr_save_chk
			// lines up.
			app.scr_hensu[1554+i] = (short)(app.gchr_muki[idx] & 0xFF);
		}
		return;
	}
	//	ånÇÃè„ÇÃÉLÉÉÉâÇÃà íuÇÇ,â∫ì˙ó≥sageÇ©,igSave()èàóù
	private void chr_lift_save(GameLib app,int map,int pla,int num,int mode) {
		// Mode 0 refreshes every listed entry with a nonzero index. Any other mode refreshes only
		// the first entry whose index equals num and then returns. The map and pla arguments are
		// not read.
		int i,idx;
		int flgidx = app.scr_hensu[1470];			// ÉZÅ[ÉuÇµÇƒÇ¢ÇÈå≥ótâåèêî
		
		//	ã≤Ç‚êlïàÇ…ä÷ÇÊÇ¡Ç»Ç¢ÉLÉÉÉâÉRÉçÉìÉeÅ[ÉVÉáÉìÇÕÇ±Ç±Ç≈èàóù
		for(i = 0;i < flgidx;i++) {
			idx = app.scr_hensu[1514+i];						// Ç±ÇÃå≥ótâÇÕÉÅÉÇÉäè„ÇÃâΩî‘ñ⁄ÇÃå≥ótâÇ©ÅAÇÊÇv
			switch(mode) {
				case 0:
					if(idx != 0) {								// ìÆÇ¢ÇƒÇ¢Ç»Ç¢ÅEìÆçÏÇµÇƒÇ¢Ç»Ç¢å≥ótâÇπÇÊ
						app.scr_hensu[1474+i] = app.gchr_x[idx];
						app.scr_hensu[1494+i] = app.gchr_y[idx];
						app.scr_hensu[1534+i] = (short)(app.gchr_image_num[idx] & 0xFF);
						app.scr_hensu[1554+i] = (short)(app.gchr_muki[idx] & 0xFF);
					}
					break;
				default:
					/*	ÇQÇ¬ñ⁄ÇÃà¯êîÇÕÅAãåÇµÇ‡è„Ç°ì˙/â∫ì˙/ì¸ÇÍë÷Ç¶ó≥Ç∆ìØÇ∂Ç…É~ÉjÉ}ÉbÉvî‘çÜÇ©ÅHÅBÅiNUM_KAIKIÇøÇ·Ç§Ç©ÅHÅj */
					if(idx != 0 && idx == num) {				// ìÆÇ¢ÇƒÇ¢ÇÈå≥ótâÇ»ÇÁìÆÇ©ÇπÇÈÅB
						app.scr_hensu[1474+i] = app.gchr_x[idx];
						app.scr_hensu[1494+i] = app.gchr_y[idx];
						app.scr_hensu[1534+i] = (short)(app.gchr_image_num[idx] & 0xFF);
						app.scr_hensu[1554+i] = (short)(app.gchr_muki[idx] & 0xFF);
						return;
					}
					break;
			}
		}
	}
	/// <summary>
	/// Returns false if the box from (x,y) to (x+sizX, y+sizY), both ends inclusive, overlaps any
	/// listed character's saved 60x60 box, skipping empty entries and num itself. It also returns
	/// false if the box overlaps the player when num is not the player. Example: x=120 and sizX=59
	/// span 120..179, so a saved entry at x=180 does not collide.
	/// </summary>
	private bool lift_suc_chk(GameLib app,int num,int x,int y,int sizX,int sizY) {
		int i,idx,flgidx;
		int mx = x;
		int my = y;
		int sx = mx+sizX;
		int sy = my+sizY;

		flgidx = app.scr_hensu[1470];					// ÉZÅ[ÉuÇµÇƒÇ¢ÇÈå≥ótâåèêî
		// ñ⁄ìIç¿ïWÇÃì¡íËÉLÉÉÉâÉRÉçÇ™ë∂ç›Ç∑ÇÈÇ©
		for(i = 0;i < flgidx;i++) {
			idx = app.scr_hensu[1514+i];				// Ç±ÇÃå≥ótâÇÕÉÅÉÇÉäè„ÇÃâΩî‘ñ⁄ÇÃå≥ótâÇ©ÅAÇÊÇv
			if(idx == 0 || idx == num) {				// ìÆÇ¢ÇƒÇ¢Ç»Ç¢ÅEìÆçÏÇµÇƒÇ¢ÇÈÅEûgã‚Å^å˚ÇÊì¸ÇÍè„Ç∞ÅEéæÇè„Ç∞ÇÈÕÇ~è¡Ç∑åãÇµÇÚÇß
				continue;
			}
			//↓59はスクリーンサイズを表す（60*60）
			int dmx = app.scr_hensu[1474+i];
			int dmy = app.scr_hensu[1494+i];
			int dsx = dmx + 59;
			int dsy = dmy + 59;
			// The test is inclusive on both sides, so boxes that only touch on an edge pixel still
			// count as overlapping.
			if(mx <= dsx && sx >= dmx && my <= dsy && sy >= dmy) {
				return false;
			}
		}

		// ì¸ÇÍåãâ Ç™é©êgÇ©ÇÁÇ‹èoÇƒÇ»Ç¢Ç©ÇÇÎë∫Ç•ÇÊÇ£ÇÒÇ≈
		if(num != app.plyIdx) {
			int dmx = app.gchr_x[app.plyIdx];
			int dmy = app.gchr_y[app.plyIdx];
			int dsx = dmx + (app.gchr_atr_size_x[app.plyIdx] - 1);
			int dsy = dmy + (app.gchr_atr_size_y[app.plyIdx] - 1);
			if(mx <= dsx && sx >= dmx && my <= dsy && sy >= dmy) {
				return false;
			}
		}
		return true;
	}
	private void kotei_flo_init(GameLib app) {
		int i;
		
		// All KEY_DIR_2 slots are marked free with -1. This must run before kotei_flo_req or
		// kotei_flo_chk, since both treat -1 as empty.
		app.kotei_flo_cnt = 0;
		for(i = 0;i < KEY_DIR_2;i++) {
			app.kotei_flo_num[i] = -1;
		}
	}
	private void kotei_flo_req(GameLib app,int num) {
		// idx ends at the first free slot. If num is already present the loop breaks with i below
		// KEY_DIR_2, so the update below is skipped and duplicate requests change nothing. A full
		// table leaves idx at -1 and nothing is stored.
		int i,idx = -1;

		for(i = 0;i < KEY_DIR_2;i++) {
			if(app.kotei_flo_num[i] == -1 && idx == -1) {
				idx = i;
			}
			else if(app.kotei_flo_num[i] == num) {
				idx = i;
				break;
			}
		}
		if(i == KEY_DIR_2 && idx != -1) {
			app.kotei_flo_num[idx] = (short)num;
// スクリーン単位のポジション番号
			app.kotei_flo_x[idx] = (short)(app.gchr_x[num] / 60);
			app.kotei_flo_y[idx] = (short)(app.gchr_y[num] / 60);
// スクリーン単位のサイズ
			app.kotei_flo_sx[idx] = (short)(app.gchr_atr_size_x[num] / 60);
			app.kotei_flo_sy[idx] = (short)(app.gchr_atr_size_y[num] / 60);
			++app.kotei_flo_cnt;
		}
		return;
	}
	private void kotei_flo_free(GameLib app,int num) {
		int i,idx = -1;

		for(i = 0;i < KEY_DIR_2;i++) {
			// Only the first slot holding num is cleared.
			if(app.kotei_flo_num[i] == num) {
				idx = i;
				break;
			}
		}
		if(idx != -1) {
			app.kotei_flo_num[idx] = -1;
			// ここで減るのはおかしい
			--app.kotei_flo_cnt;
			// The count going below zero resets the whole table through kotei_flo_init.
			if(app.kotei_flo_cnt  < 0){
				//なぜか、数が合わないのでバグ対処
				kotei_flo_init(app);
			}
		}
		return;
	}
	private int kotei_flo_chk(GameLib app,int mx,int my) {
		short i,j;
		int suc = 0;
		// mx and my are cell coordinates. j counts occupied slots already visited, so the scan
		// stops once kotei_flo_cnt of them have been tested. The test is half-open: a slot at x=4
		// with sx=2 covers cells 4 and 5 but not 6.
		for(i = j = 0;j < app.kotei_flo_cnt && i < KEY_DIR_2;i++) {
			if(app.kotei_flo_num[i] != -1) {
				if(mx >= app.kotei_flo_x[i] && mx < app.kotei_flo_x[i]+app.kotei_flo_sx[i] &&
				   my >= app.kotei_flo_y[i] && my < app.kotei_flo_y[i]+app.kotei_flo_sy[i]) {
					suc = 1;
					break;
				}
				++j;
			}
		}
		return suc;
	}
	//	ìÆÇ≠åÆíËÉwÉãÉpÅ[
	//	歩く床のポジション情報を初期化
	private void mov_flor_init(GameLib app,int num) {
		int i,suc = 0,mov,pos,idx,fmax,spd;
		int map,pla;
		
		// Rows are keyed by ((map & 0x3F) << 2) | pla; for example map 5 with pla 1 gives 21. A
		// row matches when its column 1 equals the current flo_idx_max, so floors on one screen
		// take successive rows in the order they are initialised. The scan ends at a row whose
		// column 0 is -1.
		map = app.scr_hensu[299];
		pla = app.scr_hensu[300];
		//床の構造に対応する最大範囲
		fmax = ((map & 0x3F) << 2) | pla;
		//床の種別のぶん繰り返し
		// 床の設定を順番に見て、今のマップのものかどうか
		for(i = 0;flo_thk_tbl[i][0] != -1;i++) {
			// マップ番号
			if(flo_thk_tbl[i][0] == fmax) {
				// 床の番号
				if(flo_thk_tbl[i][1] == app.flo_idx_max) {
					// 今の床
					
					suc = 1;
					app.gchr_think_val[num] = (short)i;			//think[16]
					app.gchr_think_cnt[num] = (sbyte)flo_thk_tbl[i][5];
					// Column 6 holds half the speed; a value of 3 becomes 6.
					app.gchr_bas_spd[num] = (short)(flo_thk_tbl[i][6]*2);	//speed[16]
					app.gchr_flg[num] |= 0x80;
					app.gchr_spd[num] = app.gchr_bas_spd[num];
					// スイッチが押されていなかったら、速度を止める
					if(flo_thk_tbl[i][7] != 999 && app.scr_flg[flo_thk_tbl[i][7]] == 0) {
						app.gchr_spd[num] = 0;
					}
					// 縦横どっち？
					if((flo_thk_tbl[i][2] & 0x01) == 0) {
						// ２と0は横の床で、その横移動の時の、前と後ろになぜ２とゼロがくるのか
						mov = flo_thk_tbl[i][3] > flo_thk_tbl[i][4] ? 2 : 0;
					}
					else {
						// ３と１は、縦移動の時の、上と下になぜ３と１がくるのか
						mov = flo_thk_tbl[i][3] > flo_thk_tbl[i][4] ? 1 : 3;
						
					}
					//　移動向きを、あるべき状態にセットする
					app.gchr_move_muki[num] = (sbyte)mov;
					//ここの 60 は移動量を表しているのでは？
					pos = (flo_thk_tbl[i][4])*60;
					//床の情報を取得
					idx = app.flo_start_idx + app.flo_idx_max;	//1464
					// Reads back this floor's saved slots. If the saved x is -1 or the saved speed
					// is zero, the current object position is stored. Otherwise position and
					// direction are restored, and the target switches to the column-3 end when the
					// restored direction differs from the starting one.
					spd = (app.scr_hensu[1473+idx]>>8) & 0xFF;
					// 初期位置にいたら、床の位置を更新する
					if(app.scr_hensu[1471+idx] == -1 || spd <= 0) {
						app.scr_hensu[1471+idx] = app.gchr_object_x[num];
						app.scr_hensu[1472+idx] = app.gchr_object_y[num];
					}
					else{

						// 床がそのポジションにいた場合

						    app.gchr_x[num] = app.gchr_object_x[num] = app.scr_hensu[1471+idx];
						    app.gchr_y[num] = app.gchr_object_y[num] = app.scr_hensu[1472+idx];
							app.gchr_move_muki[num] = (sbyte)(app.scr_hensu[1473+idx] & 0xFF);
							// 移動した時に、cntをεrόすると、移動できないので0にセットする
							app.gchr_think_cnt[num] = 0;
							//移動しない
							if(mov != app.gchr_move_muki[num]){
								//移動する
								pos = flo_thk_tbl[i][3]*60;
							}
						}
					

					//床が一画面にいくつも変わると、pos値が間違って入る。なのでこの処理を引っ掛ける
					if(flo_thk_tbl[i][2] == 0) {
						// The target pixel goes to bef_x only when column 2 is exactly 0 and to
						// bef_y otherwise, the same split mov_flor_think uses. Example: horizontal
						// endpoints 2 and 5 give direction 0 and a target of 300.
						app.gchr_bef_x[num] = (short) pos;
					} else {
						// 床の反対端に物体をセットする
						app.gchr_bef_y[num] = (short) pos;
					}
						
					// Advancing this makes the next floor on the screen match the next row. The
					// save routines also use it as the number of floors.
					app.flo_idx_max++;		//1422
					break;
				}
			}
		}
		
		if(suc == 0) {
			// When no table row matched, the character is registered as a fixed floor instead.
			kotei_flo_req(app,num);
		}
	}
	// スイッチが押されていなかったら、歩く床は止まっている
	private int mov_flor_flg_chk(GameLib app,int num) {
		// Returns 1 only on the call where a stopped floor's switch flag has become set, and
		// restores its base speed at that point. Floors that are already moving, or have no switch
		// (999), return 0.
		int suc = 0;
		int flo_num = (int)app.gchr_think_val[num];
		if(flo_thk_tbl[flo_num][7] != 999) {
			if(app.gchr_spd[num] == 0 && app.scr_flg[flo_thk_tbl[flo_num][7]] != 0) {
				app.gchr_spd[num] = app.gchr_bas_spd[num];
				suc = 1;
			}
		}
		return suc;
	}
	// 床による乗っかりの処理
	private int mov_flor_hit_chk(GameLib app,int num,int x,int y,int mode) {
		int i,x2,y2,dx,dy,pos;
		sbyte muki;
		
		// Scans characters from last to first and skips the floor itself, ply_act_num, and other
		// floors. It also skips the sub partner unless bit 2 of scr_hensu[1434] is set, character
		// 0 during a type-1 effect, dead characters and those flagged KEY_DIR_18. The x and y
		// arguments are not read.
		muki = app.gchr_move_muki[num];
		x2 = app.gchr_x[num]+59;
		y2 = app.gchr_y[num]+59;
		for(i = app.eveChrCnt-1;i >= 0;i--) {
			if(i == num || i == app.ply_act_num || app.gchr_move_type[i] == 5 ||
				(i == app.ply_sub_num && (app.scr_hensu[1434]&2) == 0) ||
				(i == 0 && app.ply_efe_num == 1 && app.ply_efe_cnt > 0)) {
				continue;
			}
			if(gchr_chk_life(app,i) == false) {
				continue;
			}
			if((app.gchr_flg[i] & KEY_DIR_18) != 0) {	//ÉXÉãÅ[
				continue;
			}
			dx = app.gchr_x[i]+KEY_DIR_16;
			// The rider's test point is KEY_DIR_16 in from its left and 60-60/cel_move_cnt down
			// from its top; for example a cel_move_cnt of 4 gives 45. It must fall inside the
			// floor's 60x60 box, inclusive.
			dy = app.gchr_y[i]+(60-60/cel_move_cnt);		// cel_move_cnt
			
			//　乗られたか
			if(dx < app.gchr_x[num] || dx > x2 || dy < app.gchr_y[num] || dy > y2) {
				continue;
			}
			// A nonzero mode only reports the first rider found and moves nothing.
			if(mode != 0) {
				return 1;
			}
			app.now_mov_flg = 4;
			app.gchr_flg[i] |= 0x80;
			// 主人公が乗られたとき
			//今はフリーズ
			if(app.plyIdx == i) {
				app.flo_ply_sub_flg = 2;
			}
			// Flag 0x80 is set on the rider only for this move and cleared right after. The rider
			// moves in the floor's direction at the floor's speed, and later riders are still
			// processed.
			gctrl_gchr_move(app,i,muki,app.gchr_spd[num],4,app.gchr_spd[num],1);
			app.gchr_flg[i] &= ~0x80;
			// 主人公が乗られたとき
			if(i == 0 && ply_status_chk(app,0)) {
				// Places the ply_act_num character so that its bottom row sits 8 pixels below
				// character 0's top. For example y=300 with height 60 gives 249, and 249+59=308.
				pos = app.gchr_y[i] - (app.gchr_atr_size_y[app.ply_act_num]-1) + 8;
				app.gchr_x[app.ply_act_num] = app.gchr_object_x[app.ply_act_num] = app.gchr_x[i];
				app.gchr_y[app.ply_act_num] = app.gchr_object_y[app.ply_act_num] = (short)pos;
				if(app.ply_act_num < 2) {
					// For indices 0 and 1 the 16.16 fixed-point position is reset to match the new
					// pixel position.
					app.ply_fmov_x[app.ply_act_num] = app.gchr_x[app.ply_act_num]*0x10000;
					app.ply_fmov_y[app.ply_act_num] = app.gchr_y[app.ply_act_num]*0x10000;
				}
			}

			// 仲間が乗られたとき
			if(i == app.ply_sub_num) {
				//　再移動を促すフラグを立てている
				app.ply_sub_mov_flg = 1;				// çƒà⁄ìÆÇÇ≥ÇπÇÈ
			}
		}
		return 0;
	}
	private void mov_flor_think(GameLib app,int num,int x,int y) {
		sbyte muki;
		int idx,val;
		
		// x and y are the floor's new position. On reaching or passing the current target, the
		// floor is clamped to it, the target switches to the other endpoint, the think count is
		// reset, and direction is reversed by adding 2 modulo 4 (0 and 2, 1 and 3).
		idx = app.gchr_think_val[num];
// 向きの値
		muki = app.gchr_move_muki[num];
		// １列目か
		if(flo_thk_tbl[idx][2] == 0) {
			val = app.gchr_bef_x[num];
			// カニばさみのしくみ
			if(((muki == 2 && x <= val) || (muki == 0 && x >= val))) {
				app.gchr_x[num] = app.gchr_object_x[num] = (short)val;
				// スクリーン座標に変換しなおす
				// 　次の転換点を取得し直す。
				val /= 60;
				// Example: direction 0, target 300 and x=306 clamp to 300. Cell 5 is not the
				// column-3 end (2), so the new target becomes cell 2, that is 120, and direction
				// becomes 2.
				val = (val == flo_thk_tbl[idx][3])? flo_thk_tbl[idx][4] : flo_thk_tbl[idx][3];
				app.gchr_think_cnt[num] = (sbyte)flo_thk_tbl[idx][5];			// think_cnt[40]
				app.gchr_bef_x[num] = (short) (val*60);
				// 反対に移動する
				app.gchr_move_muki[num] += 2;
				app.gchr_move_muki[num] &= 3;
			}
		}
		else {
			val = app.gchr_bef_y[num];
			if(((muki == 1 && y <= val) || (muki == 3 && y >= val))) {
				app.gchr_y[num] = app.gchr_object_y[num] = (short)val;
				val /= 60;
				val = (val == flo_thk_tbl[idx][3])? flo_thk_tbl[idx][4] : flo_thk_tbl[idx][3];
				app.gchr_think_cnt[num] = (sbyte)flo_thk_tbl[idx][5];			// think_cnt[40]
				app.gchr_bef_y[num] = (short) (val*60);
				app.gchr_move_muki[num] += 2;
				app.gchr_move_muki[num] &= 3;
			}
		}
	}
	// 主人公が最小距離にいるか
	//自機（惡倉庫) vs 敵
	private int chr_succes_chk(GameLib app,int num,int idx,int mod) {
		int sx1,sy1,sx2,sy2,hit;
		if(mod == 0) {
			int dmx1;
			int dmy1;
			int dmx2;
			int dmy2;
			int sx;
			int sy;
			// A size of zero or below is treated as 60; otherwise size-1 is used, so a 60-wide
			// character gives 59 and a half of 29.
			int px = app.gchr_atr_size_x[num] > 0 ?  app.gchr_atr_size_x[num] - 1: 60;
			int py1 = app.gchr_atr_size_y[num] > 0 ?  app.gchr_atr_size_y[num] - 1: 60;
			// ①主人公の座標を取得
			// ①追跡者の座標を取得
			dmx1 = app.gchr_x[num] + px/2 ;
			dmy1 = app.gchr_y[num] + py1/2;
			px = app.gchr_atr_size_x[idx] > 0 ?  app.gchr_atr_size_x[idx] - 1: 60;
			int py2 = app.gchr_atr_size_y[idx] > 0 ?  app.gchr_atr_size_y[idx] - 1: 60;
			dmx2 = app.gchr_x[idx] + px/2;
			dmy2 = app.gchr_y[idx] + py2/2;
			
			// Mode 0 returns 1 when the centres of num and idx are at most 16 apart as measured by
			// sub_dis_get.
			hit = sub_dis_get(app,dmx1,dmy1,dmx2,dmy2);
			// 主人公を追っていたら
			if(hit <= 16) {
				return 1;
			}
		}
		else {
			// Other modes return 0 for a dead or KEY_DIR_18-flagged idx, and 1 when the two boxes
			// overlap with inclusive edges.
			sx1 = app.gchr_x[num]+ (app.gchr_atr_size_x[num] - 1);
			sy1 = app.gchr_y[num]+ (app.gchr_atr_size_y[num] - 1);

			if(gchr_chk_life(app,idx) == false) {
				return 0;
			}
			if((app.gchr_flg[idx] & KEY_DIR_18) != 0) {	//ÉXÉãÅ[
				return 0;
			}
			sx2 = app.gchr_x[idx]+ (app.gchr_atr_size_x[idx] - 1);
			sy2 = app.gchr_y[idx]+ (app.gchr_atr_size_y[idx] - 1);
			
			if((app.gchr_x[num] <= sx2 && sx1 >= app.gchr_x[idx]) && (app.gchr_y[num] <= sy2 && sy1 >= app.gchr_y[idx])) {
				return 1;
			}			
		}	
		return 0;
	}
	// デジグルの主人公に体重があるかどうか
	// 　ここに体重があると、90以外の歩く床だと、振動する。
	private void eve_sikake_ctrl(GameLib app) {
	
		// Adds sikake_wit[weight % 10] for each character that has a nonzero char_type and a
		// positive weight digit, is not ply_act_num, and overlaps the region x 432..576, y
		// 288..432 by at least 32 pixels on both axes.
		int i,j,dy,wit,num = 0;
		int add = 0;
		// チェック対象数は255、あたいは、指定体重の和。
		for(i = app.eveChrCnt-1;i >= 0;i--) {
			// 敵キャラは弾く
			if(app.gchr_char_type[i] == 0 || app.gchr_weight[i]%10 <= 0 || i == app.ply_act_num) {
				continue;
			}
			// 1の位にしか興味ない。
			// 左の床の範囲内
			int mosx;
			int mosy;
			int x1;
			int y1;
			
			mosx = mosy = 0;
			// Overlap uses the right edge when it lies inside the region, else the left edge. For
			// example x=400 with width 60 gives 459-432=27, which is under 32 and not counted,
			// while x=420 gives 47.
			x1 = app.gchr_x[i] + (app.gchr_atr_size_x[i] - 1);
			y1 = app.gchr_y[i] + (app.gchr_atr_size_y[i] - 1);
			if(x1 > 432 && x1 < 576) {
				mosx = x1-432;
			}
			else if(app.gchr_x[i] > 432 && app.gchr_x[i] < 576) {
				mosx = 576-app.gchr_x[i];
			}
			// 右の床の範囲内チェック
			if(y1 > 288 && y1 < 432) {
				mosy = y1-288;
			}
			else if(app.gchr_y[i] > 288 && app.gchr_y[i] < 432) {
				mosy = 432-app.gchr_y[i];
			}
			// 同一歩く床の範囲内
			if(mosx >= 32 && mosy >= 32) {
				// それぞれの体重の和が入ってる	
				add += sikake_wit[app.gchr_weight[i]%10];
			}
		}
		// 床が振動するやつ
		for(i = 0;i < app.sikake_idx_max;i++) {
			// Each object's target y is its rest position plus the total weight, with the sign
			// flipped for the second object. The object then moves one pixel per call toward the
			// target; after the loop, num holds the last object.
			num = app.sikake_num[i];
			// 体重がゼロじゃない乗っかってるやつ
			if(add > 0) {
				wit = add;
				// É}ÉCÉiÉXÇÃÇ∆Ç´ÅCè„Ç∑Ç∏Ç¬Ç©â∫Ç∑Ç∏Ç¬Ç©ÇÃîªíËÇ™çïÇ¢ÅD
				// 2つ目は、対象位置とは真逆に移動する。
				if(i == 1) {
					wit *= -1;
				}
				app.sikake_chk_y[i] = (short)(sikake_pos[i] + wit);
			}
			else {
				app.sikake_chk_y[i] = sikake_pos[i];
			}
			// 位置が一緒じゃなかったら
			if(app.gchr_y[num] != app.sikake_chk_y[i]) {
				// 現在位置が、指定位置より上にいたら
				if(app.gchr_y[num] < app.sikake_chk_y[i]) {
					app.gchr_y[num] = app.gchr_object_y[num]++;
				}
				else {
					app.gchr_y[num] = app.gchr_object_y[num]--;
				}
			}
		}
		
		// Returns early once flag 1657 is set, when there are no objects, or while flag 1650 is
		// clear.
		if(app.scr_flg[1657] != 0 || app.sikake_idx_max == 0 || app.scr_flg[1650] == 0) {
			return;
		}
		app.omori_wit = add;
		// Triggers once the last object sits at the midpoint of the two rest positions and the
		// weight has equalled KEY_DIR_4 on two calls in a row. Setting flag 1657 then stops
		// further checks through the early return above.
		if(app.scr_flg[1657] == 0 && app.gchr_y[num] == (sikake_pos[0]+sikake_pos[1])/2
		&& app.omori_wit_old == app.omori_wit && app.omori_wit == KEY_DIR_4) {
			// 主人公移動停止
			//タンクローリー転倒中
			if(ply_status_chk(app,2)) {
				ply_act_end(app,app.ply_act_num);
			}
			app.scr_hensu[0] = 3;	//take command
			app.scr_flg[1657] = 1;
		}
		else{
			app.omori_wit_old = app.omori_wit;
		}
	}
	// 獣臭イベント時の動き
	private void eve_sinkei_ctrl(GameLib app,int num,int img,sbyte thk) {
	
		// Entries are accepted in pairs. An even count starts a pair, and an odd count is accepted
		// only when img matches the previous entry's pattern. Example: count 0 records img 7; img
		// 7 next completes the pair and raises mst_eve_suc; img 9 resets everything.
		if(app.mst_eve_cnt % 2 == 0 || img == app.mst_eve_pat[app.mst_eve_cnt-1]) {
			app.mst_eve_num[app.mst_eve_cnt] = num;	// evesinCnt[5]
			app.mst_eve_thk[app.mst_eve_cnt] = thk;	// evesin_flg[x*2],thk
			app.mst_eve_pat[app.mst_eve_cnt] = img;	// sinkeiImg[x*2],img
			app.gchr_move_type[num] = 1;
			app.gchr_think_val[num] = 0;
			// Completing a pair plays a sound, and the fourth completed pair sets scr_hensu[1436]
			// to 4.
			if(app.mst_eve_cnt % 2 != 0) {
				snd_req_sub(app,KEY_DIR_8,1);
				app.mst_eve_suc++;				// 6
				if(app.mst_eve_suc >= 4) {
					app.scr_hensu[1436] = 4;
					app.scr_hensu[0] = 3;		// command to take next
				}
			}
			app.mst_eve_cnt++;
		}
		else {
			// On a mismatch every recorded character gets its think value back and its move type
			// from mst_think_tbl; the character num passed in is not changed.
			app.scr_hensu[1436] = 2;
			for(int i = app.mst_eve_cnt-1;i >= 0;i--) {
				app.gchr_think_val[app.mst_eve_num[i]] = app.mst_eve_thk[i];
				app.gchr_move_type[app.mst_eve_num[i]] = mst_think_tbl[app.mst_eve_thk[i]][0];
				app.mst_mov_typ[app.mst_eve_num[i]] = 0;
			}
			app.mst_eve_cnt = app.mst_eve_suc = 0;
			for(int i = 0;i < KEY_DIR_6;i++) {
				app.mst_eve_pat[i] = 0;
			}
		}
	}
	//	ì¡éÍèÛë‘à⁄çsÇÃéËíiÇóêriî↔ñùé®ÇÕÅAplyActStatéÁÅBîCà”ÅBFREEÇÇ©é◊ÉZÅj
	private bool ply_status_chk(GameLib app,int flg) {
		// Maps flg 0 to 4 onto bits of scr_hensu[1434]: KEY_DIR_SC_UP, 4, 8, 2 and 0x80. Any other
		// flg returns false.
		if(flg == 0) {		//â∫/ì¸ÇÍë÷Ç¶
			if((app.scr_hensu[1434]&KEY_DIR_SC_UP) != 0) {
				return true;
			}
		}
		else if(flg == 1) {	//ÉeÉåÉrâÊñ ìOÇ¡ÇƒîBÇÍ
			if((app.scr_hensu[1434]&4) != 0) {
				return true;
			}
		}
		else if(flg == 2) {	//àÍêlÉçÅ[ÉãâÒì]ç~â∫
			if((app.scr_hensu[1434]& 8) != 0) {
				return true;
			}
		}
		else if(flg == 3) {	//Å°Åymapmode 1  Çï€åÏ
			if((app.scr_hensu[1434]& 2) != 0) {
				return true;
			}
		}
		else if(flg == 4) {	//FREE	出てきた穴に落ちる
			if((app.scr_hensu[1434]& 0x80) != 0) {
				return true;
			}
		}
		return false;
	}

	internal bool map_over_chk(GameLib app,int num,int x,int y) {
		int i,sx,sy,ex,ey;

		// x and y are cell coordinates. The limits are the whole map unless the character lies in
		// a view area, in which case that area's pixel limits divided by 60 are used. ey holds the
		// x limit and ex the y limit, as the final test uses them, and the upper limits are
		// exclusive.
		sy = sx = 0;
		ey = app.map_size_x;
		ex = app.map_size_y;


		i = gctrl_v2_chr_view_idx_area_get(app,num);
		if(i >= 0) {
			sx = app.v2_scr_min_x[i]/60;
			sy = app.v2_scr_min_y[i]/60;
			ey = app.v2_scr_max_x[i]/60;
			ex = app.v2_scr_max_y[i]/60;

		}
		if (x < sx || x >= ey || y < sy || y >= ex)
			return true;
		return
			 false;
	}
	// 床通りの座標であるかどうか
	private bool worp_area_in_chk(GameLib app,int num,int i) {
		bool ret = false;
		int x,y,suc1,suc2;
		suc1 = suc2 = 0;
		// Uses the 60-pixel cell at the character's bottom-right. It counts as inside when that
		// cell lies fully within the warp on both axes. Example: x=120, width 60 against a warp at
		// 120 that is 120 wide gives 120>=120 and 180<=240.
		x = app.gchr_x[num]+app.gchr_atr_size_x[num]-60;
		y = app.gchr_y[num]+app.gchr_atr_size_y[num]-60;
		if(x >= app.worp_x[i] && x+60 <= app.worp_x[i]+app.worp_atr_size_x[i]) {
			suc1 = 1;
		}
		if(y >= app.worp_y[i] && y+60 <= app.worp_y[i]+app.worp_atr_size_y[i]) {
			suc2 = 1;
		}
		if(suc1 == 1 && suc2 == 1) {
			ret = true;
		}
		else if(suc1 != 0 && y == app.worp_y[i]-KEY_DIR_16) {
			//ÉtÉçÉAîªíËÇ©ÇQ
			int worp,hit,ex;
			worp = app.atrWlk[9];
			ex = app.atrWlkCnt[9];
			if(ex > 0) {
				x /= 60;
				y = (y+59)/60;
				hit = map_hit_get(app,num,x,y);
				if(hit >= worp && hit < worp+ex) {
					ret = true;
				}
			}
		}
		return ret;
	}
	//	êËï˚çÅÇƒïœÇÌÇÈÇﬂÇÅÅEÅEÅEÇÃëOÅAãÉI
	private int gctrl_worp_hit_chk(GameLib app,int num,short x,short y, int mode) {
		// Only the player and type-1 characters can warp; any other character sets the warp
		// character's flag to KEY_DIR_3 and gets -1.
		if(num != app.plyIdx && app.gchr_char_type[num] != 1) {
			app.gchr_flg[app.worp_chr_idx] = KEY_DIR_3;
			return -1;
		}
		int i,suc = 0;
		for(i = app.worp_chr_cnt-1;i >= 0;i--) {
			if(app.worp_flg[i] == 0)
				continue;
			suc = 1;
			// Warps are scanned from last to first, skipping unflagged ones. A point inside a warp
			// counts when the warp has 3 parameters, bit 8 of scr_hensu[1434] is clear, or the
			// character is type 1; in mode 1, worp_hani_chk can also accept it.
			if((x >= app.worp_x[i] && x < app.worp_x[i]+app.worp_atr_size_x[i] &&
				y >= app.worp_y[i] && y < app.worp_y[i]+app.worp_atr_size_y[i] &&
				(app.worp_para_cnt[i] == 3 || (app.scr_hensu[1434] & 8) == 0 || app.gchr_char_type[num] == 1)) || //EX_WORP_ON
				(mode == 1 && worp_hani_chk(app,x,y,i))) {
				if(app.gchr_char_type[num] == 1) {
					// A type-1 character gets the warp index back, while a successful player warp
					// returns worp_chr_idx instead.
					return i;
				}
				// 床通りの座標でない場合は、絶対に反応させない。
				if(worp_area_in_chk(app,num,i) == false) {
					return -1;
					
				}
				// ⑨れんが詰みを防ぐ
				if(num == app.plyIdx && app.scr_flg[KEY_DIR_23] != 0 && app.scr_hensu[1651] > 0) {
					// 前後から押して踏めないようにする。
					int ex;
					// Only the first live, unflagged brick (gchr_spc 2) containing the point is
					// examined. The warp is refused when the player's move direction is in the set
					// listed for that brick's facing.
					for(ex = app.eveChrCnt-1;ex >= 2;ex--) {
						if(app.gchr_spc[ex] == 2) {
							if(gchr_chk_life(app,ex) && (app.gchr_flg[ex] & KEY_DIR_18) == 0) {
								if(x >= app.gchr_x[ex] && x < app.gchr_x[ex]+app.gchr_atr_size_x[ex] &&
									y >= app.gchr_y[ex] && y < app.gchr_y[ex]+app.gchr_atr_size_y[ex]) {
									int size = 0;
									switch(app.gchr_muki[ex] & 3) {
										// れんが
										case 0:
											// 上から押されてる
											if(app.gchr_move_muki[num] == 2 || app.gchr_move_muki[num] == 5 || app.gchr_move_muki[num] == 6) {
												size = 1;
											}
										break;
										case 2:
											if(app.gchr_move_muki[num] == 0 || app.gchr_move_muki[num] == 4 || app.gchr_move_muki[num] == 7) {
												size = 1;
											}
										break;
										case 3:
											if(app.gchr_move_muki[num] == 1 || app.gchr_move_muki[num] == 5 || app.gchr_move_muki[num] == 4) {
												size = 1;
											}
										break;
										case 1:
											if(app.gchr_move_muki[num] == 3 || app.gchr_move_muki[num] == 6 || app.gchr_move_muki[num] == 7) {
												size = 1;
											}
										break;
									}
									if(size != 0) {
										return -1;
									}
									break;
								}
							}
						}
					}
				}
				int worp,flg,hit;
				hit = i;
				worp = app.worp_chr_idx;
				app.worp_on_flg = 1;
				app.worp_hit_idx = hit;
				// Mode 4 only records the hit without copying warp data into the warp character.
				if(mode != 4) {
					app.gchr_flg[worp] = 1;
					app.gchr_make_x[worp] = app.gchr_old_x[worp] = app.gchr_object_x[worp] = app.gchr_x[worp] = app.worp_x[hit];
					app.gchr_make_y[worp] = app.gchr_old_y[worp] = app.gchr_object_y[worp] = app.gchr_y[worp] = app.worp_y[hit];
					app.gchr_muki[worp] = app.worp_muki[hit];
					if(app.gchr_muki[worp] > 3) {
						app.gchr_muki[worp] -= 4;
					}
					if(worp < 2) {
						app.ply_fmov_x[worp] = app.gchr_x[worp] * 0x10000;
						app.ply_fmov_y[worp] = app.gchr_y[worp] * 0x10000;
						app.ply_fmov_muki[worp] = app.gchr_muki[worp];
					}
					for(i = 0;i < 4;i++) {
						app.gchr_height[worp][i] = app.worp_height[hit];
					}
					app.makParCnt = app.worp_para_cnt[hit];
					for(i = 0;i < app.makParCnt;i++) {
						app.makParDat[i] = app.worp_para[hit][i];
					}
					if(app.worp_para[hit][2] > 3) app.makParDat[2] -= 4;	//made for invisible doors
					// Only the first set bit of 2, 4 and 8 applies. Bits 2 and 4 keep the
					// character's own cell x or y as the destination.
					if((app.worp_flg[hit]  & 2) != 0) {
						app.makParDat[0] = app.gchr_object_x[num] / 60;
					}
					else if((app.worp_flg[hit]  & 4) != 0) {
						app.makParDat[1] = app.gchr_object_y[num] / 60;
					}
					else if((app.worp_flg[hit]  & 8) != 0) {
						//ÉÇÅ[ÉhÇ™ÉäÉ`éûÅAëŒè€âÊëúÇÃëÂÇ´ÇÆòAÇ…ÇÊÇ¡ÇƒÅAñ‚ë‰îªíËÇÍÇºÅI
						//ÉäÉ`ÇÕ60ÅAëŒè€ï˚âÒì]ÇÕ30
						//éwíËÇÃå¸Ç´ìYÇ¶ÇÏ
						if(app.makParDat[2] == 2 || app.makParDat[2] == 0) {
							// The offset distance is (size+60)/2 when the target is larger than 60
							// and 60 otherwise; for example a width of 180 gives 120. i is reused
							// here, since its loops have finished.
							if(app.worp_target_atr_size_x[hit] > 60) {
								i = (app.worp_target_atr_size_x[hit] + 60)/2;	//SIZE
							}
							else {
								i = 60;
							}
						}
						else if(app.makParDat[2] == 1 || app.makParDat[2] == 3) {
							if(app.worp_target_atr_size_y[hit] > 60) {
								i = (app.worp_target_atr_size_y[hit] + 60)/2;
							}
							else {
								i = 60;
							}
						}
						else {
							i = 60;
						}
						app.makParDat[0] = muki_pos_get(app,0,(short)app.makParDat[0],(sbyte)app.makParDat[2],i);
						app.makParDat[1] = muki_pos_get(app,1,(short)app.makParDat[1],(sbyte)app.makParDat[2],i);
					}
					app.gchr_atr_size_x[worp] = app.worp_atr_size_x[hit];
					app.gchr_atr_size_y[worp] = app.worp_atr_size_y[hit];
					app.worpPosAddX = app.worp_x_ofs[hit];
					app.worpPosAddY = app.worp_y_ofs[hit];
					if(app.worp_map_name[hit] > 0) {
						// Stored values are kept only when positive, and the map name is stored
						// minus one.
						app.worp_name_bk = (sbyte)(app.worp_map_name[hit]-1);
					}
					if(app.worp_bit_num[hit] > 0) {
						app.worp_bit_bk = app.worp_bit_num[hit];
					}
				}
				return worp;
			}
			else if(app.not_worp_dialog_flg == 0 &&
					x >= app.worp_x[i] && x < app.worp_x[i]+app.worp_atr_size_x[i] &&
					y >= app.worp_y[i] && y < app.worp_y[i]+app.worp_atr_size_y[i]) {
				// A point inside a warp that failed the main test raises the dialog flag to 1.
				if(app.worp_para_cnt[i] == 3 || (app.scr_hensu[1434] & 8) != 0) {
					app.not_worp_dialog_flg = 1;	//flg:edit
				}
			}
		}
		// When no warp was flagged at all, a dialog flag of 4 or more is cleared.
		if(suc == 0 && app.not_worp_dialog_flg >= 4) {
			app.not_worp_dialog_flg = 0;
		}
		return -1;
	}
	//	êËï˚çÅÇƒïœÇÌÇÒèÍèäÇé¿ç›Ç∆ïœÇ¶ÇÈÅiUNIÅAîåñ◊Çµë‰ãÓîñÇÃââèoÅAİŪ•≠ˆtä¥ÇÕåàíËïsâ¬î\Å^çÇÇ¢éËÇÃï˚Ç≈óDêÊïsâ¬åã
	private int gctrl_ex_worp_hit_chk(GameLib app,int num,short x,short y) {
		int idx,ret = -1,flg = 0;
		// Returns 0 only when an overlapping warp has a facing above 3, no move key is held, and
		// ply_next_talk_id minus 1000 is not that warp. In every other case it returns -1.
		if(app.now_worp_hit != 0) {
			return -1;
		}
		idx = gctrl_worp_idx_search(app,num,x,y);
		if(idx >= 0 && app.worp_muki[idx] > 3 && (app.joy & DEF_KEY_MOVE) == 0 && app.ply_next_talk_id-1000 != idx) {
			ret = 0;
		}
		return ret;
	}
	
	private int gctrl_worp_idx_search(GameLib app,int num,short x,short y) {
		int i;

		for(i = app.worp_chr_cnt-1;i >= 0;i--) {
			if(app.worp_flg[i] == 0)
				continue;
			// The character's box, sized by its own attributes, must touch the warp; the
			// highest-indexed flagged warp wins.
			if((x+app.gchr_atr_size_x[num]) >= app.worp_x[i] && x < app.worp_x[i]+app.worp_atr_size_x[i] &&
				(y+app.gchr_atr_size_y[num]) >= app.worp_y[i] && y < app.worp_y[i]+app.worp_atr_size_y[i]) {
				return i;
			}
		}
		return -1;
	}
	
	public int map_worp_chk(GameLib app,short x,short y) {
		for(int i = app.worp_chr_cnt-1;i >= 0;i--) {
			if(app.worp_flg[i] == 0)
				continue;
			// Same test as gctrl_worp_idx_search but with a fixed 60-pixel box in place of the
			// character's size.
			if((x+60) >= app.worp_x[i] && x < app.worp_x[i]+app.worp_atr_size_x[i] &&
				(y+60) >= app.worp_y[i] && y < app.worp_y[i]+app.worp_atr_size_y[i]) {
				
				return i;
			}
		}
		return -1;
	}
	
	private int gctrl_chr_idx_search(GameLib app,int num,short x,short y,int mode) {
		// Forwards to gctrl_chr_idx_search_sub with a final argument of 0.
		return gctrl_chr_idx_search_sub(app,num,x,y,mode,0);
	}
}
