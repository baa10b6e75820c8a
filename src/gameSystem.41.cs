/*
 * Traces the path of a thrown character across a grid of 60-pixel cells and picks a landing point.
 * It also runs several character contact tests, floor, hole and moving-floor checks, switch
 * triggering, magic-bomb firing, a counting-down temporary box, and a small slot table that saves
 * a character's position, image and facing. All state is shared through the GameLib instance:
 * per-character arrays indexed by character number, map arrays indexed [x][y], and the script
 * arrays scr_hensu and scr_flg. chr_throw_chk_sub calls chr_hit_chk_throw, and chr_hit_chk_throw
 * and chr_hit_chk both hand off to chr_hit_chk_sub. Most checks return a character index, or -1
 * when nothing matches.
 */
using UnityEngine;

using UnityEngine.SceneManagement;

using UnityEngine.UI;
using UnityEngine.Video;
using UnityEngine.Rendering;

public partial class gameSystem
{
  // ==========================================================
  /*
   *      キャラクタの動線上にあるマップチップの情報を取得(?)
   *
   *          引数（app   : GameLib クラスのインスタンス
   *                num   :
   *                masu  :
   *                ofsy  :
   *                oya   :
   * 　　　　　　　　　 ）
   *
   *  戻り値（）
   */
  // ==========================================================
  int chr_throw_chk_sub(gameSystem.GameLib app, int num, int masu, int ofsy, int oya) {
  	// Corner-indexed locals: index 0 and 1 are the two test corners that move_point_tbl picks for
  	// the thrower's direction.
  	int chkX, chkY, snapX, snapY, posX, posY, safeX, safeY, sizeX, sizeY, mapX, mapY;
  	int hgtLimit, stepOfs, corner, dist, result, step, sameCnt, stepMax, hgtDiff, state;
	int[] hgt= new int[2];
	int[] prevHgt= new int[2];
	int[] chip= new int[2];
	int[] cornerRes= new int[2];
  	int ofsLowX, ofsHighX, ofsLowY, ofsHighY;

  	posX = posY = 0;
  	result = 0;
  	hgtLimit = sameCnt = stepOfs = state = hgtDiff = 0;
  	int muki= app.gchr_muki[oya];
  	// Size minus one turns the top-left origin into the last pixel inside the box, so the corner
  	// offsets below land inside the character.
  	sizeX = app.gchr_atr_size_x[num] - 1;
  	sizeY = app.gchr_atr_size_y[num] - 1;

  	int ex = app.gchr_object_x[oya];
  	int ey = app.gchr_object_y[oya];
  
  	int hp = KEY_DIR_16;
  
  	// Snaps ex to the nearest multiple of hp. ofsLowX is the distance down to the multiple below
  	// and ofsHighX the distance up to the next one. The abs handles negative coordinates, where C#
  	// integer division truncates toward zero. A tie goes to the else branch and rounds up; an
  	// exact multiple gives ofsLowX 0 and stays as it is.
  	ofsLowX = ex - (ex / hp * hp);
  	if (ofsLowX < 0) {	ofsLowX *= -1;	}
  
  	ofsHighX = (((ex / hp) + 1) * hp) - ex;
  	if (ofsHighX < 0) {	ofsHighX *= -1;	}
  
  	if (ofsLowX < ofsHighX)
  	{
  		if (ofsLowX < hp) {	ex= (ex / hp) * hp;	}
  	}
  	else{
  		if (ofsHighX < hp) {	ex= ((ex + hp - 1) / hp) * hp;	}
  	}
  
  	// safeX/safeY hold the last accepted point; the path falls back to it whenever a step is
  	// rejected.
  	safeX= ex;
  
  	// ofsy is added before the Y snap, so the vertical offset is rounded together with the
  	// position.
  	ey += ofsy;
  	ofsLowY= ey - ((ey / hp) * hp);
  
  	if (ofsLowY < 0) {	ofsLowY *= -1;	}
  
  	ofsHighY= (((ey / hp) + 1) * hp) - ey;
  	if (ofsHighY < 0) 	{	ofsHighY *= -1;	}
  
  	if (ofsLowY < ofsHighY)
  	{
  		if (ofsLowY < hp) {	ey= (ey / hp) * hp;	}
  	}
  	else{
  		if (ofsHighY < hp) {	ey= ((ey + hp - 1) / hp) * hp;	}
  	}
  
  	safeY = ey;
  	
	// A zero-cell throw of character 0 or 1, or of the current bomb character, lands where the
	// thrower stands, and no path is traced.
	if (masu == 0)
	{
		if (num < 2 || (app.bomb_chr_idx != -1 && num == app.bomb_chr_idx))
		{
			app.throw_chk_pos[0]= app.gchr_x[oya];
			app.throw_chk_pos[1]= app.gchr_y[oya];
			return 1;
		}
	}

	// Each cell gives six sub-steps, plus two more. For example masu 2 allows 14 steps, and dist
	// is capped at 120 pixels.
	stepMax = (masu * 6) + 2;

	for (step = 0; step < stepMax; step++)
	{
		// The unit 60/cel_move_cnt is an integer division done first. stepOfs shifts the distance
		// forward after a ramp step (see the 99 handling below).
		dist= 60 / cel_move_cnt * (step + stepOfs);
		if (dist >= masu * 60)
		{
			dist= masu * 60;
		}

		posX = muki_pos_get(app, 0, (short)ex, (sbyte)muki, dist);		// 移動可能量取得
		posY = muki_pos_get(app, 1, (short)ey, (sbyte)muki, dist);		// 移動可能量取得

		state= 0;
		cornerRes[1] = 0;
		cornerRes[0] = 0;
		int ht;

		// Two corners are tested per step. move_point_tbl value 1 adds the width, 2 adds the
		// height, 3 adds both, and 0 keeps the top-left. snapX/snapY apply the same offset to the
		// safe point for the hedge and L checks.
		for (corner = 0; corner < 2; corner++)
		{
			chkX = posX;
			chkY = posY;
			snapX = safeX;
			snapY = safeY;

			switch (move_point_tbl[muki][corner])
			{
				case 1:
					chkX += sizeX;
					snapX += sizeX;
					break;
				case 2:
					chkY += sizeY;
					snapY += sizeY;
					break;
				case 3:
					chkX += sizeX;
					chkY += sizeY;
					snapX += sizeX;
					snapY += sizeY;
					break;
			}

			mapX = chkX / 60;
			mapY = chkY / 60;

			// Leaving the map before any ramp shift ends the throw with -1 through the corner<2
			// return below. After a shift it only cuts the path at this step.
			if (chkX < 0 || chkY < 0 || map_over_chk(app, num, mapX, mapY))
			{
				if (stepOfs == 0)
				{
					cornerRes[corner] = result = -1;
					break;
				}
				else
				{
					stepMax= step;
					state= -1;
				}
			}
			else
			{
				// The low 12 bits of the map cell are the chip number. Chips above
				// atrWlk[KEY_DIR_6] block the path (-2). In the hedge, L and block bands the
				// shape-specific check can clear that to 0 when it returns a negative value.
				chip[corner]= (app.map_data[mapX][mapY] & 0xfff);
				if (chip[corner] > app.atrWlk[KEY_DIR_6])
				{
					cornerRes[corner]= -2;
					if (chip[corner] > app.atrWlk[KEY_DIR_8])
					{
						if (chip[corner] <= app.atrWlk[11])
						{
							if (hedge_hit_chk(app, chip[corner], move_point_tbl[muki][corner], snapX, snapY, chkX, chkY, mapX, mapY) < 0)
							{
								cornerRes[corner]= 0;
							}
						}
						else if (chip[corner] <= app.atrWlk[KEY_DIR_1])
						{
							if (L_hit_chk(app, chip[corner], move_point_tbl[muki][corner], snapX, snapY, chkX, chkY, mapX, mapY) < 0)
							{
								cornerRes[corner]= 0;
							}
						}
						else if (chip[corner] <= app.atrWlk[KEY_DIR_5])
						{
							// Unlike the hedge and L checks, the block check gets the stepped
							// position and box size rather than the corner point.
							if (blk_hit_chk(app, chip[corner], move_point_tbl[muki][corner], posX, posY, sizeX, sizeY, mapX, mapY) < 0)
							{
								cornerRes[corner]= 0;
							}
						}
					}
					if (cornerRes[corner] < 0)
					{
						stepMax= step;
						state= -1;
					}
				}

				// Step 0 is skipped because the start overlaps the thrower. For num 2 and above,
				// hits on the thrower, the sub player or char_type 1 are ignored. For num 0 and 1,
				// any character hit stops the path with state -2.
				if (num >= 2)
				{
					if (step > 0)
					{
						ht= chr_hit_chk_throw(app, num, (short)chkX, (short)chkY, 1);

						if (ht >= 0)
						{
							if (ht != oya && ht != app.ply_sub_num && app.gchr_char_type[ht] != 1)
							{
								stepMax= step;
								state= -2;
							}
						}
					}
				}
				else
				{
					if (step > 0)
					{
						if (chr_hit_chk_throw(app, num, (short)chkX, (short)chkY, 1) >= 0)
						{
							stepMax= step;
							state= -2;
						}
					}
				}

				// The cell height is compared with the thrower's own height at the same corner, as
				// stored by chr_height_set.
				hgt[corner]= (app.map_dat_height[mapX][mapY] & KEY_DIR_1);
				if (hgt[corner] != app.gchr_height[oya][move_point_tbl[muki][corner]])
				{
					// Once hgtDiff becomes the 888 marker (a one-level rise was met), later height
					// changes are not looked at again.
					if (hgtDiff != 888)
					{
						if (cornerRes[corner] >= 0 && state >= 0)
						{
							hgtDiff= hgt[corner] - app.gchr_height[oya][move_point_tbl[muki][corner]];
							if (hgtDiff > 0)
							{
								// A rise onto a chip in the atrWlk[1]..atrWlk[KEY_DIR_6] band is
								// taken as a ramp (99) only with odd muki and at least 6 steps
								// left. Otherwise the path stops (-3). Any other rise stops the
								// path (-4), except a rise of exactly 1 within the first two
								// steps.
								if (chip[corner] >= app.atrWlk[1] && chip[corner] <= app.atrWlk[KEY_DIR_6])
								{
									if (stepMax - step >= 6 && (muki & 1) == 1)
									{
										cornerRes[corner]= 99;
									}
									else
									{
										stepMax= step;
										state= -3;
									}
								}
								else if (step > 1 || hgtDiff != 1)
								{
									stepMax= step;
									state= -4;
								}
								if (hgtDiff == 1)
								{
									cornerRes[corner]= 888;
								}
							}
							else
							{
								// A drop is judged each time a corner enters a new cell. The
								// previous cell is kept in app.oldMapX/oldMapY across calls and
								// cleared by ply_status_init. A height change with fewer than 6
								// steps left stops the path with -5. 999 marks a corner on lower
								// ground.
								if (app.oldMapX[corner] != mapX || app.oldMapY[corner] != mapY)
								{
									if (prevHgt[corner] != hgt[corner])
									{
										if (stepMax - step < 6)
										{
											stepMax= step;
											state= -5;
										}
									}
									app.oldMapX[corner]= mapX;
									app.oldMapY[corner]= mapY;
									prevHgt[corner]= hgt[corner];
									sameCnt= 0;
								}
								cornerRes[corner]= 999;
							}
						}
					}
				}
			}
		}

		// corner is below 2 only after the out-of-map break above, so this returns the -1 stored
		// there.
		if (corner < 2)
		{
			return cornerRes[corner];
		}

		// hgtLimit drops by one when either chip is below atrWlk[KEY_DIR_9] on an unblocked step.
		// Below, it is only tested for equality with the unlowered value.
		hgtLimit= app.atrWlk[KEY_DIR_9];
		if (state >= 0)
		{
			if (chip[0] < app.atrWlk[KEY_DIR_9] || chip[1] < app.atrWlk[KEY_DIR_9])
			{
				hgtLimit= app.atrWlk[KEY_DIR_9] - 1;
			}
		}

		if (state >= 0)
		{
			if (cornerRes[0] == 888 || cornerRes[1] == 888)
			{
				hgtDiff= 888;
			}
		}

		if (cornerRes[0] == 999 || cornerRes[1] == 999)
		{
			sameCnt++;
		}

		// When the two corners sit at different heights, near the end of the path or over two low
		// chips, the path falls back to the safe point and ends. It only does this if hgtLimit was
		// not lowered or a one-level rise was seen; the rise case returns -4.
		if (hgt[0] != hgt[1] && (stepMax - step < 6 || (chip[0] < app.atrWlk[KEY_DIR_9] && chip[1] < app.atrWlk[KEY_DIR_9])))
		{
			if (hgtLimit == app.atrWlk[KEY_DIR_9] || hgtDiff == 888)
			{
				posX= safeX;
				posY= safeY;
				if (hgtDiff == 888)
				{
					result= -4;
				}
				break;
			}
		}
		else if (state < 0)
		{
			posX= safeX;
			posY= safeY;
			if (hgtDiff == 888)
			{
				hgtDiff= 0;
				result= -4;
				break;
			}
		}
		else if (hgt[0] == hgt[1] && cornerRes[0] != 99 && cornerRes[1] != 99)
		{
			if (sameCnt == 0 || sameCnt >= 6)
			{
				safeX= posX;
				safeY= posY;
			}
		}

		// A ramp step with muki 1 or 3 repeats the same step index with the distance pushed one
		// unit further, and one step fewer is left.
		if (cornerRes[0] == 99 || cornerRes[1] == 99)
		{
			if (muki == 1 || muki == 3)
			{
				stepOfs++;
				stepMax--;
				step--;
			}
		}
		else if (hgtDiff == 888)
		{
			stepMax= 7;
		}
	}

	if (result < 0)
	{
		return result;
	}

	// A path shorter than one cell is rejected. For example, with stepMax 1 and a unit under 60,
	// the result is -5.
	if (stepMax * (60 / cel_move_cnt) < 60)
	{
		return -5;
	}

	// Landing on the thrower's own object position also counts as no throw.
	if (posX== app.gchr_object_x[oya] && posY== app.gchr_object_y[oya])
	{
		return -5;
	}

	app.throw_chk_pos[0]= (short)posX;
	app.throw_chk_pos[1]= (short)posY;

	return 1;
  }

  // ==========================================================
  /*
   *      プレイヤーの状態を初期化する
   *
   *          引数（app   : GameLib クラスのインスタンス
   *                ）
   *　
   *  戻り値（）
   */
  // ==========================================================
  void ply_status_init(gameSystem.GameLib app) {
  	int num;

  	for (num = 0; num < 2; num++)
  	{
  		// Clears the per-corner previous cells that chr_throw_chk_sub uses to spot cell changes on
  		// a drop.
  		app.oldMapX[num]= app.oldMapY[num]= 0;
  	}

  	for (num = 0; num < 6; num++)
  	{
  		app.ply_act_mov_sub[num]= 0;
  	}
  }

  // ==========================================================
  /*
   *      プッシュ状態かどうかを調べる
   *
   *          引数（app   : GameLib クラスのインスタンス
   *                num   :
   *                ）
   *
   *  戻り値（True:プッシュ状態    False:プッシュ状態ではない）
   */
  // ==========================================================
  bool psh_chk(gameSystem.GameLib app, int num) {
  	// Returns true for every call; neither argument is read.
  	return true;
  }

  // ==========================================================
  /*
   *      num = 2 以上のキャラクターが接触しているかどうか
   *
   *          引数（app   : GameLib クラスのインスタンス
   *                num   :
   *                x     :
   *                y     :
   *                mod   :
   *                ）
   *
   *  戻り値（）
   */
  // ==========================================================
  public int chr_hit_chk(gameSystem.GameLib app, int num, short x, short y, int mod) {
  	// Forward scan (chk_mode 0) with no extra index excluded.
  	return chr_hit_chk_sub(app, num, x, y, mod, 0, -1);
  }

  // ==========================================================
  /*
   *      投げられたキャラクターが接触しているかどうか
   *
   *          引数（app   : GameLib クラスのインスタンス
   *                num   :
   *                x     :
   *                y     :
   *                mod   :
   *                ）
   *
   *  戻り値（）
   */
  // ==========================================================
  int chr_hit_chk_throw(gameSystem.GameLib app, int num, short x, short y, int mod) {
  	// chk_mode 1 makes chr_hit_chk_sub scan from the highest index down and skip move_type 9
  	// characters.
  	return chr_hit_chk_sub(app, num, x, y, mod, 1, -1);
  }

  // ==========================================================
  /*
   *      num = 2 以上のキャラクターが接触しているかどうか
   *
   *          引数（app       : GameLib クラスのインスタンス
   *                num       : キャラクター処理番号
   *                x         :
   *                y         :
   *                mod       :
   *                chk_mode  : キャラクターが投げられる状態しどうか
   *                not_chk   :
   *                ）
   *
   *  戻り値（）
   */
  // ==========================================================
  int chr_hit_chk_sub (gameSystem.GameLib app, int num, short x, short y, int mod, int chk_mode, int not_chk) {
  	// Returns the first character, in scan order, whose box contains (x, y) after the filters
  	// below. It returns -1 when none does.
  	int chr, corrX, corrY, startIdx, first, last, step;
  	int forward= 1;

  	if (chk_mode == 1)	{ forward= 0;	}

  	if (forward == 0)
  	{
  		first= app.eveChrCnt - 1;
  		last= 0;
  		step= -1;
  		startIdx= first;
  	}
  	else
  	{
  		first= 0;
  		last= app.eveChrCnt - 1;
  		step= 1;
  		startIdx= last;
  	}

  	// For move_type 11 only indices 1 and 0 are scanned. startIdx 1 also turns off the on-screen
  	// and alive filter further down; that happens whenever startIdx is 1.
  	if (app.gchr_move_type[num] == 11)
  	{
  		first= 1;
  		last= 0;
  		step= -1;
  		startIdx= first;
  	}

  	// One loop condition serves both directions. Running off the end of the reverse scan leaves
  	// chr at -1; the forward case is fixed after the loop.
  	for (chr = first; 					// キャラクターの第何ブロック目から開始するかを判定 
        	 (step > 0 && !(chr > last)) ||
        	 (step < 0 && !(chr < last));
       	 chr += step)
    {
  		if (chr == not_chk)
  		{
  			continue;
  		}

  		if (app.gchr_move_type[chr] == 9 && chk_mode != 0)
  		{
  			continue;
  		}

  		// Excludes the character itself, the active player, and the pairings of player, sub player
  		// and NPC.
  		if (chr == num || chr == app.ply_act_num || (num == app.ply_sub_num && chr == app.plyIdx) || (ply_npc_chk(app) != 0 && chr == ply_npc_get(app) && num == app.plyIdx))
  		{
  			continue;
  		}

  		// The sub player is a candidate only when num is move_type 5 or char_type 4, or when mod
  		// is neither 0 nor 2 and bit 2 of scr_hensu[1434] is set.
  		if (chr == app.ply_sub_num && app.gchr_move_type[num] != 5 && app.gchr_char_type[num] != 4 && (mod == 0 || mod == 2 || (app.scr_hensu[1434] & 2) == 0))
  		{
  			continue;
  		}

  		if ((app.gchr_flg[num] & 131072) != 0 && app.gchr_bur_chr[num] == chr)
  		{
  			continue;
  		}
  		// If num has flg2 bit 128, every candidate is skipped and no hit is returned.
  		if ((app.gchr_flg2[num] & 128) != 0)
  		{
  			continue;
  		}

		if (startIdx != 1 && !(chk_scr_area(app, chr, app.gchr_x[chr], app.gchr_y[chr], KEY_ALL_WORK_IDX, 0) && gchr_chk_life(app, chr) && (app.gchr_flg[chr] & KEY_DIR_18) == 0 && (app.gchr_flg2[chr] & 128) == 0))
		{
			continue;
		}

		corrX= corrY= 0;
		// For a move_type 9 mover, bos_correc_pos moves the test point 60 pixels back along its
		// axis. A hit at that point is returned at once, before the char_type filter.
		if (app.gchr_move_type[num] == 9)
		{
			corrX= bos_correc_pos(app, num, 0, x);
			corrY= bos_correc_pos(app, num, 1, y);
			if (corrX != 0)
			{
				if (corrX >= app.gchr_x[chr] && corrX < (app.gchr_x[chr] + app.gchr_atr_size_x[chr]) && y >= app.gchr_y[chr] && y < (app.gchr_y[chr] + app.gchr_atr_size_y[chr]))
				{
					break;
				}
			}
			else if (corrY != 0)
			{
				if (x >= app.gchr_x[chr] && x < (app.gchr_x[chr] + app.gchr_atr_size_x[chr]) && corrY >= app.gchr_y[chr] && corrY < (app.gchr_y[chr] + app.gchr_atr_size_y[chr]))
				{
					break;
				}
			}
		}

		// Ordinary types need a half-open point-in-box hit. When either character has the
		// SYS_KEY_BUTTON_OFF flag, some corner height of one must also equal some corner height of
		// the other (16 pairs are checked).
		if (app.gchr_char_type[chr] != 2 && app.gchr_char_type[chr] != 9 && app.gchr_char_type[chr] != 11 && app.gchr_char_type[chr] != KEY_DIR_SC_UP)
		{
			if (x >= app.gchr_x[chr] && x < (app.gchr_x[chr] + app.gchr_atr_size_x[chr]) && y >= app.gchr_y[chr] && y < (app.gchr_y[chr] + app.gchr_atr_size_y[chr]))
			{
				bool sameHgt= false;
				if ((app.gchr_flg2[num] & SYS_KEY_BUTTON_OFF) != 0 || (app.gchr_flg2[chr] & SYS_KEY_BUTTON_OFF) != 0)
				{
					for (int own = 0; own < 4; own++)
					{
						for (int other = 0; other < 4; other++)
						{
							if (app.gchr_height[num][own] == app.gchr_height[chr][other])
							{
								sameHgt = true;
							}
						}
					}
				}
				else
				{
					sameHgt= true;
				}

				// Even with a matching height, the hit counts only for a visible image, char_type
				// 3 or 10, or a cell that nul_floor_chk reports as not in its band.
				if(sameHgt && (app.gchr_image_num[chr] != 0 || app.gchr_char_type[chr] == 3 || app.gchr_char_type[chr] == 10 || nul_floor_chk(app, app.gchr_x[chr], app.gchr_y[chr])))
				{
					break;
				}
			}
		}
		else
		{
			// The special types 2, 9, 11 and KEY_DIR_SC_UP are hit only by a char_type 1 mover
			// with mod 2.
			if (app.gchr_char_type[num] == 1 && mod == 2)
			{
				if ((app.gchr_char_type[chr] == 2 || app.gchr_char_type[chr] == 9 ||app.gchr_char_type[chr] == 11 ||app.gchr_char_type[chr] == KEY_DIR_SC_UP )&& (x >= app.gchr_x[chr] && x < (app.gchr_x[chr]+app.gchr_atr_size_x[chr]) && y >= app.gchr_y[chr] && y < (app.gchr_y[chr]+app.gchr_atr_size_y[chr])) )
				{
					break;
				}
			}
		}
  	}

  	if (step > 0)	{ if (chr > last)	{ chr = -1;	} }

  	// While the air ship offset is positive, the player only collides with char_type 10
  	// characters.
  	if (app.air_ship_ofy > 0 && num == app.plyIdx)
  	{
  		if(chr>= 0 && app.gchr_char_type[chr] == 10)
  		{
  			return chr;
  		}
  		else
  		{
  			return -1;
  		}
  	}

  	return chr;
  }

  // ==========================================================
  /*
   *      キャラクター同士が接触しているかどうか（当たりサイズ使用）
   *
   *          引数（app   : GameLib クラスのインスタンス
   *                num   :
   *                x     :
   *                y     :
   *                ）
   *
   *  戻り値（）
   */
  // ==========================================================
  int chr_hit_chk2(gameSystem.GameLib app, int num, int x, int y) {
  	// Reverse scan for any overlap of two attribute-size boxes, with half-open edges: boxes that
  	// only touch, such as x 0 to 60 against one starting at 60, do not overlap. Returns -1 when
  	// the loop runs out.
  	int chr;
  	int right = x + (app.gchr_atr_size_x[num]);
  	int bottom = y + (app.gchr_atr_size_y[num]);
  	
  	for (chr = app.eveChrCnt - 1; chr >= 0; chr--)
  	{
  		if (chr == num || chr == app.ply_act_num || chr == app.ply_sub_num)
  		{
  			continue;
  		}

  		int chkRight= right;
  		int chkBottom= bottom;

  		if (gchr_chk_life(app, chr) && (app.gchr_flg[chr] & KEY_DIR_18) == 0 && app.gchr_char_type[chr] != 2 && app.gchr_char_type[chr] != 9 && app.gchr_char_type[chr] != 11 && app.gchr_char_type[chr] != KEY_DIR_SC_UP)
  		{
  			int otherRight= app.gchr_x[chr] + (app.gchr_atr_size_x[chr]);
  			int otherBottom= app.gchr_y[chr] + (app.gchr_atr_size_y[chr]);

  			if (x < otherRight && chkRight > app.gchr_x[chr] && y < otherBottom && chkBottom > app.gchr_y[chr])
  			{
  				break;
  			}
  		}
  	}

  	return chr;
  }

  // ==========================================================
  /*
   *      BOX と接触しているかどうか
   *
   *          引数（app   : GameLib クラスのインスタンス
   *                num   :
   *                x     :
   *                y     :
   *                ）
   *
   *  戻り値（）
   */
  // ==========================================================
  public int chr_box_hit_chk(gameSystem.GameLib app, int num, int x, int y) {
  	// Same overlap test as chr_hit_chk2, but both boxes are a fixed 60x60 and only image numbers
  	// 56 to 61 count. Type and flag filters are not applied.
  	int isBox = 0;
  	int chr;
  	int right = (x + 60);
  	int bottom = (y + 60);
  	
  	for (chr = app.eveChrCnt - 1; chr >= 0; chr--)
  	{
  		if (chr == num || chr == app.ply_act_num || chr == app.ply_sub_num)
  		{
  			continue;
  		}

  		isBox = 0;

  		int chkRight= right;
  		int chkBottom= bottom;

  		if (gchr_chk_life(app, chr))
  		{
  			switch (app.gchr_image_num[chr])
  			{
  				case 56:	isBox= 1;	break;
  				case 57:	isBox= 1;	break;
  				case 58:	isBox= 1;	break;
  				case 59:	isBox= 1;	break;
  				case 60:	isBox= 1;	break;
  				case 61:	isBox= 1;	break;
  			}

  			if (isBox != 0)
  			{
  				int boxRight = app.gchr_x[chr] + 60;
  				int boxBottom = app.gchr_y[chr] + 60;

  				if (x < boxRight && chkRight > app.gchr_x[chr] && y < boxBottom && chkBottom > app.gchr_y[chr])
  				{
  					return chr;
  				}
  			}
  		}
  	}

  	return -1;
  }

  // ==========================================================
  /*
   *      num = 2 以上のキャラクターが接触しているかどうか
   *
   *          引数（app   : GameLib クラスのインスタンス
   *                num   :
   *                x     :
   *                y     :
   *                ）
   *
   *  戻り値（）
   */
  // ==========================================================
  public int chr_hit_chk3(gameSystem.GameLib app, int num, int x, int y) {
  	int chr;
  	// Same as chr_hit_chk2 except that both boxes are a fixed 60x60 instead of attribute sizes.
  	int right = x + 60;
  	int bottom = y + 60;
  	
  	for (chr = app.eveChrCnt - 1; chr >= 0; chr--)
  	{
  		if (chr == num || chr == app.ply_act_num || chr == app.ply_sub_num)
  		{
  			continue;
  		}

  		int chkRight= right;
  		int chkBottom= bottom;

  		if (gchr_chk_life(app, chr) && (app.gchr_flg[chr] & KEY_DIR_18) == 0 && app.gchr_char_type[chr] != 2 && app.gchr_char_type[chr] != 9 && app.gchr_char_type[chr] != 11 && app.gchr_char_type[chr] != KEY_DIR_SC_UP)
  		{
  			int otherRight= app.gchr_x[chr] + 60;
  			int otherBottom= app.gchr_y[chr] + 60;

  			if (x < otherRight && chkRight > app.gchr_x[chr] && y < otherBottom && chkBottom > app.gchr_y[chr])
  			{
  				break;
  			}
  		}
  	}

  	return chr;
  }

  // ==========================================================
  /*
   *      キャラクターのある特定の範囲が接触しているかどうか
   *
   *          引数（app   : GameLib クラスのインスタンス
   *                num   :
   *                x     :
   *                y     :
   *                chk   :
   *                par
   *                ）
   *
   *  戻り値（）
   */
  // ==========================================================
  int chr_area_hit_chk(gameSystem.GameLib app, int num, int x, int y, int chk, int par) {
  	// Compares the distance between box centres with the average of the two widths, scaled by par
  	// percent. For example, widths 60 and 40 with par 80 give a range of 40. Only x sizes set the
  	// range.
  	int centerX, centerY, chkCenterX, chkCenterY, dis, range;
  	int ret= -1;

  	if (gchr_chk_life(app, chk) && (app.gchr_flg[chk] & KEY_DIR_18) == 0 && app.gchr_char_type[chk] != 2 && app.gchr_char_type[chk] != 9 && app.gchr_char_type[chk] != 11 && app.gchr_char_type[chk] != KEY_DIR_SC_UP)
  	{
  		range= (app.gchr_atr_size_x[num] + app.gchr_atr_size_x[chk]) / 2;
  		range= range * par / 100;
  		centerX= x + (app.gchr_atr_size_x[num] / 2);
  		centerY= y + (app.gchr_atr_size_y[num] / 2);
  		chkCenterX= app.gchr_x[chk] + (app.gchr_atr_size_x[chk] / 2);
  		chkCenterY= app.gchr_y[chk] + (app.gchr_atr_size_y[chk] / 2);
  		dis= sub_dis_get(app, centerX, centerY, chkCenterX, chkCenterY);
  		if (dis <= range)
  		{
  			ret= chk;
  		}
  	}

  	return ret;
  }

  // ==========================================================
  /*
   *      スイッチが発動しているかどうか
   *
   *          引数（app   : GameLib クラスのインスタンス
   *                num   :
   *                ）
   *
   *  戻り値（）
   */
  // ==========================================================
  void switch_on_chr_chk(gameSystem.GameLib app, int num) {
  	int ply;
  	int hitBits= 0;
  	int evChr;
  	int @checked= 0;
  	int flgIdx= 6;
  	int subMode= app.scr_hensu[269 + app.ply_sub_num];
  	// The player's pixel position scaled by 65536 is compared with its fixed-point move position.
  	// Switches are evaluated only when the two match exactly.
  	int fixX= app.gchr_x[app.plyIdx] * 65536;
  	int fixY= app.gchr_y[app.plyIdx] * 65536;

  	if (app.ply_fmov_x[app.plyIdx] == fixX && app.ply_fmov_y[app.plyIdx] == fixY)
  	{
  		for (ply = 0; ply < 2; ply++)
  		{
  			// The current player is always tested. The other one is tested only when subMode is 0
  			// or 1 and bit 2 of scr_hensu[1434] is set.
  			if (ply == app.plyIdx || (subMode >= 0 && subMode < 2 && (app.scr_hensu[1434] & 2) != 0))
  			{
  				int par= KEY_DIR_ANA_ALL;

  				// If this player's bit in scr_flg[6] is already set, the contact range drops to 80
  				// percent.
  				if ((app.scr_flg[flgIdx] & (1 << 1 + ply)) != 0)
  				{
  					par= 80;
  				}

  				if (chr_area_hit_chk(app, num, app.gchr_x[num], app.gchr_y[num], ply, par) != -1)
  				{
  					hitBits |= 1 << ((1 + ply) & KEY_DIR_17);
  				}

  				@checked= 1;
  			}
  		}
  	}

  	// The event fires only on a change: from no stored bits to any hit, or from stored bits to no
  	// hits. Changes among nonzero bit sets update scr_flg[6] but fire nothing.
  	if (@checked != 0)
  	{
  		evChr= -1;
  		if (app.scr_flg[flgIdx] == 0)
  		{
  			if (hitBits != 0)
  			{
  				evChr= num;
  			}
  		}
  		else
  		{
  			if (hitBits== 0)
  			{
  				evChr= num;
  			}
  		}

  		app.scr_flg[flgIdx]= (sbyte)hitBits;
  		if (evChr != -1)
  		{
  			app.scr_hensu[KEY_DIR_SC_DN]= 1;
  			Scr_event_go_chk(app, (short)num);
  		}
  	}
  }

  // ==========================================================
  /*
   *      mag_bomb の実体をリセット
   *
   *          引数（app   : GameLib クラスのインスタンス
   *                num   :
   *                ）
   *
   *  戻り値（）
   */
  // ==========================================================
  void bomb_mag_reset(gameSystem.GameLib app, int num) {
  	// Clears the 65536 bit and sets KEY_DIR_2, which makes bomb_chr_think and tbox_tmp_think
  	// return early from then on.
  	app.gchr_flg[num] &= -65537;
  	app.gchr_flg[num] |= KEY_DIR_2;
  }

  // ==========================================================
  /*
   *  魔法爆弾の行動管理
   *
   *          魔法爆弾の実体かどうか判定し、投げられているかどうかで魔法用BOMBの行動を管理している
   *
   *          引数（app    : GameLib クラスのインスタンス
   *                num    : キャラクターの個体番号
   *                ）
   *
   *  戻り値（）
   */
  // ==========================================================
  void bomb_chr_think(gameSystem.GameLib app, int num) {
  	int tama;
  	
  	// Runs only while KEY_DIR_2 is clear and the 65536 bit is clear with no active player, so the
  	// bomb fires once and then resets itself.
  	if ((app.gchr_flg[num] & KEY_DIR_2) != 0) return;
  	
  	int target= -1;
  	int extraFlg= 0;

  	if ((app.gchr_flg[num] & 65536) == 0 && app.ply_act_num == -1)
  	{
  		target = app.plyIdx;
  		extraFlg = USER_KEY_BUTTON_MAX;
  	}

  	if (target != -1)
  	{
  		int posX, posY, tbl, idx, spd, sndDone= 0;

  		// Reads rows of mag_bom_tbl[0] until a row's first value is -1. Columns 0 and 1 offset the
  		// spawn from the bomb centre, 2 is passed to time_tama_make, 3 is the angle and 4 the
  		// speed.
  		for (tbl = 0, idx = 0; mag_bom_tbl[tbl][idx][0] != -1; idx++)
  		{
  			posX= (app.gchr_x[num] + (app.gchr_atr_size_x[num] / 2) + mag_bom_tbl[tbl][idx][0]);
  			posY= (app.gchr_y[num] + (app.gchr_atr_size_y[num] / 2) + mag_bom_tbl[tbl][idx][1]);
  			
  			tama = time_tama_make(app, (short)posX, (short)posY, KEY_ALL_WORK_IDX, KEY_ALL_WORK_IDX, app.gchr_str[num], mag_bom_tbl[tbl][idx][2], extraFlg | 329224);
  			
  			if (tama != -1)
  			{
  				app.tama_efe[tama]= 11;
  				app.tama_img[tama]= KEY_DIR_19;
  				app.tama_img_pat[tama]= 395;
  				app.tama_ofs_chr[tama]= -1;
  				
  				// The first shot leaves at once; every later row waits 4.
  				if (idx != 0) app.tama_wait[tama]= 4;
  					
  				app.tama_deg[tama]= mag_bom_tbl[tbl][idx][3];

  				spd= mag_bom_tbl[tbl][idx][4];
  				// A speed of 0 becomes 1; any other value is scaled by KEY_DIR_18.
  				if (spd == 0)	{ spd= 1; }
  				else{	spd *= KEY_DIR_18;	}

  				app.tama_spd[tama]= spd;
  				tama_spd_set(app, tama, app.tama_deg[tama], app.tama_spd[tama]);

  				// Sound and effect play once, on the first shot that spawns.
  				if (sndDone == 0)
  				{
  					snd_req_sub(app, KEY_DIR_17, 1);
  					efe_set(app, 7, 10, 0, 0, 0);
  					sndDone= 1;
  				}
  			}
  		}

  		bomb_mag_reset(app, num);
  	}
  }

  // ==========================================================
  /*
   *      tbox_temp の行動管理
   *
   *          引数（app   : GameLib クラスのインスタンス
   *                num   :
   *                ）
   *
   *  戻り値（）
   */
  // ==========================================================
  void tbox_tmp_think(gameSystem.GameLib app, int num) {
  	// Counts think_cnt down once per call until it reaches 0, clearing the 32 bit on every pass.
  	if ((app.gchr_flg[num] & KEY_DIR_2) != 0 || app.gchr_think_cnt[num] <= 0) return;
  	
  	app.gchr_think_cnt[num]--;
  	app.gchr_flg[num] &= -33;

  	// Checked after the decrement, so counts 4, 2 and 0 set KEY_DIR_18, which the hit checks treat
  	// as excluded.
  	if (app.gchr_think_cnt[num] < 6 && (app.gchr_think_cnt[num] & 1) == 0)
  	{
  		app.gchr_flg[num] |= KEY_DIR_18;
  	}

  	// At zero, KEY_DIR_2 is set and later calls return at once.
  	if (app.gchr_think_cnt[num] == 0)
  	{
  		app.gchr_flg[num] |= KEY_DIR_2;
  	}

  }

  // ==========================================================
  /*
   *      床チップかどうか判定
   *
   *          引数（app   : GameLib クラスのインスタンス
   *                x     :
   *                y     :
   *                ）
   *
   *  戻り値（False:チップが atrWlk[KEY_DIR_7]～atrWlk[3] の範囲内    True:それ以外)
   */
  // ==========================================================
  bool nul_floor_chk(gameSystem.GameLib app, int x, int y) {
  	int chip;
  	int cellX= x / 60;
  	int cellY= y / 60;
  	
  	chip= app.map_data[cellX][cellY] & 0xfff;
  	// The atrWlk[KEY_DIR_7]..atrWlk[3] band is the same one map_fal_chk treats as a hole chip.
  	if (chip >= app.atrWlk[KEY_DIR_7] && chip <= app.atrWlk[3])
  	{
  		return false;
  	}

  	return true;
  }

  // ==========================================================
  /*
   *      移動床位置チェック
   *
   *          足元に移動床（move_type 5）があるかどうか
   *
   *          引数（app     : GameLib クラスのインスタンス
   *                num     : 判定するキャラクターの個体番号
   *                ofsx    :
   *                ofsy    :
   *                ）
   *
   *  戻り値（）
   */
  // ==========================================================
  int mov_flo_dis_chk(gameSystem.GameLib app, int num, int ofsx, int ofsy) {
  	int chr;
  	// The test point is the horizontal centre plus ofsx. A negative ofsy tests above the top edge
  	// and sets bottomY to -1, so the bottom-limit checks always pass.
  	int footX= app.gchr_x[num] + (app.gchr_atr_size_x[num] / 2) + ofsx;
  	int chkY, bottomY;
  	
  	if (ofsy < 0)
  	{
  		chkY = app.gchr_y[num] + ofsy;
  		bottomY = -1;
  	}
  	else
  	{
  		chkY = app.gchr_y[num] + (app.gchr_atr_size_y[num] - (60 / cel_move_cnt)) + ofsy;
  		bottomY = app.gchr_y[num] + (app.gchr_atr_size_y[num]);
  	}
  	
  	// Only living move_type 5 characters are searched, from the highest index down. The loop
  	// ending gives -1.
  	for (chr = app.eveChrCnt - 1; chr >= 0; chr--)
  	{
  		if (app.gchr_move_type[chr] == 5 && gchr_chk_life(app, chr))
  		{
  			int areaW, areaH;

  			// The player must be inside the floor box, edges included. The player's bottom must
  			// also be within 3 units of the floor's bottom, or 1 unit while now_mov_flg is set.
  			if (app.plyIdx == num)
  			{
  				areaW= app.gchr_atr_size_x[chr];
  				areaH= app.gchr_atr_size_y[chr];
  				if (footX >= app.gchr_x[chr] && footX <= app.gchr_x[chr] + (areaW) && chkY >= app.gchr_y[chr] && chkY <= app.gchr_y[chr]+( areaH))
  				{
  					if (app.now_mov_flg == 0)
  					{
  						if (bottomY <= app.gchr_y[chr] + (areaH) + (60 / cel_move_cnt * 3))
  						{
  							return chr;
  						}
  					}
  					else if (bottomY <= app.gchr_y[chr] + (areaH) + (60 / cel_move_cnt * 1))
  					{
  						return chr;
  					}
  				}
  			}
  			else if (app.lif_thw_flg == 0)
  			{
  				areaW= app.gchr_atr_size_x[chr];
  				areaH= app.gchr_atr_size_y[chr];
  				if (footX >= app.gchr_x[chr] && footX <= app.gchr_x[chr] + areaW)
  				{
  					if (num == app.plyIdx || num == app.ply_sub_num)
  					{
  						// With zero offsets, a point in the top half of the floor is tested one
  						// unit lower. A point further down is tested one unit higher against an
  						// extended lower limit.
  						if (ofsy == 0 && ofsx == 0)
  						{
  							if (chkY <= app.gchr_y[chr] + (areaH / 2))
  							{
  								if (chkY + (60 / cel_move_cnt) >= app.gchr_y[chr] && chkY + (60 / cel_move_cnt) <= app.gchr_y[chr] + (areaH))
  								{
  									return chr;
  								}
  							}
  							else if (chkY - (60 / cel_move_cnt) >= app.gchr_y[chr] && chkY - (60 / cel_move_cnt) <= app.gchr_y[chr] + (areaH / 2) + (60 / cel_move_cnt * 2))
  							{
  								return chr;
  							}
  						}
  						else if (chkY + (60 / cel_move_cnt) >= app.gchr_y[chr] && chkY + (60 / cel_move_cnt) <= app.gchr_y[chr] + (areaH))
  						{
  							return chr;
  						}
  					}
  					else if (chkY + (60 / cel_move_cnt) >= app.gchr_y[chr] && chkY + (60 / cel_move_cnt) <= app.gchr_y[chr] + (areaH))
  					{
  						return chr;
  					}
  				}
  			}
  			else if (app.gchr_char_type[num] == 0)
  			{
  				areaW= app.gchr_atr_size_x[chr];
  				areaH= app.gchr_atr_size_y[chr];
  				if (footX > app.gchr_x[chr] && footX < app.gchr_x[chr] + areaW && chkY > app.gchr_y[chr] && chkY < app.gchr_y[chr] + areaH)
  				{
  					return chr;
  				}
  			}
  			else
  			{
  				return -1;
  			}
  		}
  	}

  	return chr;
  }

  // ==========================================================
  /*
   *      落下判定
   *
   *          キャラクターの足元が穴チップかどうか
   *
   *          引数（app   : GameLib クラスのインスタンス
   *                num   :
   *                ）
   *
   *  戻り値（1:落下する    0:落下しない）
   */
  // ==========================================================
  int map_fal_chk(gameSystem.GameLib app, int num) {
  	// Never falls while scr_hensu[3] equals KEY_DIR_MENU or while ply_ent_flg is set.
  	if (app.scr_hensu[3] == KEY_DIR_MENU || app.ply_ent_flg != 0) return 0;
  	
  	int cellX = (app.gchr_x[num] + (app.gchr_atr_size_x[num] / 2)) / 60;
  	int cellY = (app.gchr_y[num] + (app.gchr_atr_size_y[num] / 2)) / 60;
  	int chip = map_hit_get(app, num, cellX, cellY);
  	
  	if (chip >= app.atrWlk[KEY_DIR_7] && chip <= app.atrWlk[3]) {
  		// The point three quarters down the box must also be a hole chip. For example, y 100 with
  		// height 60 puts the centre at 130 and the foot point at 145, both in cell row 2.
  		int footY = (app.gchr_y[num] + app.gchr_atr_size_y[num] * 3 / 4) / 60;
  		int footChip = map_hit_get(app, num, cellX, footY);
  		if (footChip < app.atrWlk[KEY_DIR_7] || footChip > app.atrWlk[3]) return 0;
  		// A cobweb at the cell's top-left corner stops the fall.
  		if (cobweb_pos_chk(app, cellX * 60, cellY * 60) != -1) return 0;
  		return 1;
  	}
  	return 0;
  }

  // ==========================================================
  /*
   *      移動先チップによる移動量の補正
   *
   *          引数（app   : GameLib クラスのインスタンス
   *                num   :
   *                spd   :
   *                mod   :
   * 　　　　　　　　　 　）
   *
   *  戻り値（）
   */
  // ==========================================================
  int mov_srp_chk(gameSystem.GameLib app, int num, int spd, int mod) {
  	int chip, posX, posY, cellX, cellY;
  	
  	// mod 0 uses the movement direction and samples near the centre. Any other mod uses the facing
  	// direction and samples the leading edge.
  	int muki = mod == 0 ? app.gchr_move_muki[num] : app.gchr_muki[num];
  	
  	posX= muki_pos_get2(app, 0, app.gchr_x[num], (sbyte)muki, spd);
  	posY= muki_pos_get2(app, 1, app.gchr_y[num], (sbyte)muki, spd);
  	if (mod == 0)
  	{
  		// One-pixel nudges for some directions shift the sampled point across cell boundaries.
  		if (muki == 1 || muki == 5 || muki == 4)
  		{
  			posY--;
  		}
  		if (muki == 2 || muki == 5 || muki == 6)
  		{
  			posX--;
  		}
  		if (muki == 4)
  		{
  			posX++;
  		}
  		cellX= posX + app.gchr_atr_size_x[num] / 2;
  		cellY= posY + app.gchr_atr_size_y[num] / 2;
  	}
  	else
  	{
  		if ((muki & 1) == 0)
  		{
  			posY += app.gchr_atr_size_y[num] / 2;
  		}
  		else{
  			posX += app.gchr_atr_size_x[num] / 2;
  		}
  		if (muki == 0)
  		{
  			posX += app.gchr_atr_size_x[num] - 1;
  		}
  		if (muki == 3)
  		{
  			posY += app.gchr_atr_size_y[num] - 1;
  		}
  		cellX= posX;
  		cellY= posY;
  	}

  	cellX /= 60;
  	cellY /= 60;

  	// Unlike the other chip reads, this mask keeps the 0x2000 bit.
  	chip= app.map_data[cellX][cellY] & 0x20ff;
  	
  	if (mod == 0)
  	{
  		// In mod 0, a chip in the (atrWlk[3], atrWlk[5]] band keeps full speed; every other chip
  		// halves it (integer division).
  		if (chip > app.atrWlk[3] && chip <= app.atrWlk[5])
  		{
  			return spd;
  		}
  	}
  	else
  	{
  		// In other modes, a chip above atrWlk[3] replaces the speed with the distance to a cell
  		// boundary. For example, x 130 with muki 0 gives 10 to the boundary below, then 60 - 10 =
  		// 50. A position already on a boundary gives 0.
  		if(chip > app.atrWlk[3])
  		{
  			if ((muki & 1) == 0)
  			{
  				spd = app.gchr_x[num] / 60 * 60 - app.gchr_x[num];
  			}
  			else
  			{
  				spd = app.gchr_y[num] / 60 * 60 - app.gchr_y[num];
  			}
  			if (spd < 0)
  			{
  				spd *= -1;
  			}
  			if (muki == 0 || muki == 3)
  			{
  				if (spd > 0)
  				{
  					spd = 60 - spd;
  				}
  			}
  		}

  		return spd;
  	}

  	return spd / 2;
  }

  // ==========================================================
  /*
   *      BOSS の補正座標
   *
   *          引数（app   : GameLib クラスのインスタンス
   *                num   :
   *                cod   :
   *                pos   :
   * 　　　　　　　　　 ）
   *
   *  戻り値（）
   */
  // ==========================================================
  int bos_correc_pos(gameSystem.GameLib app, int num, int cod, int pos) {
  	// Returns 0 when no correction applies. X is corrected only for odd move_muki and Y only for
  	// even, and only when pos lies past the character's origin.
  	int ret= 0;

  	if (cod == 0 && (app.gchr_move_muki[num] & 1) == 1)
  	{
  		if (pos - app.gchr_x[num] > 0)
  		{
  			ret = pos - 60;
  		}
  	}
  	else if (cod == 1 && (app.gchr_move_muki[num] & 1) == 0)
  	{
  		if (pos - app.gchr_y[num] > 0)
  		{
  			ret = pos - 60;
  		}
  	}

  	return ret;
  }

  // ==========================================================
  /*
   *      チップの高さを算出
   *
   *          引数（app   : GameLib クラスのインスタンス
   *                num   :
   *                ）
   *
   *  戻り値（）
   */
  // ==========================================================
  void chr_height_set(gameSystem.GameLib app, int num) {
  	// Heights are not refreshed while the SYS_KEY_BUTTON_MOVE_END flag is set.
  	if ((app.gchr_flg2[num] & SYS_KEY_BUTTON_MOVE_END) != 0)
  	{
  		return;
  	}

  	int corner, px, py;
  	int sizeX= app.gchr_atr_size_x[num] - 1;
  	int sizeY= app.gchr_atr_size_y[num] - 1;

  	// Corners 0 to 3 are top-left, top-right, bottom-left and bottom-right, the same order as the
  	// move_point_tbl offsets. A corner outside the map keeps its previous height.
  	for (corner = 0; corner < 4; corner++)
  	{
  		px= app.gchr_object_x[num];
  		py= app.gchr_object_y[num];

  		switch (corner)
  		{
  			case 1:
  				px += sizeX;
  				break;
  			case 2:
  				py += sizeY;
  				break;
  			case 3:
  				px += sizeX;
  				py += sizeY;
  				break;
  		}

  		int cellX= px / 60;
  		int cellY= py / 60;

  		if (cellX >= 0 && cellX < app.map_size_x && cellY >= 0 && cellY < app.map_size_y)
  		{
  			app.gchr_height[num][corner]= (sbyte)(app.map_dat_height[cellX][cellY] & KEY_DIR_1);
  		}
  	}
  }

  // ==========================================================
  /*
   *      (?)
   *
   *          引数（app   : GameLib クラスのインスタンス
   *                map   :
   *                pla   :
   *                mod   :
   *                ）
   *
   *  戻り値（）
   */
  // ==========================================================
  int get_map_item_num2(gameSystem.GameLib app, int map, int pla, int mod) {
  	int idx;
  	int total= 0;

  	// Sums map_flo_max_tbl[map][0..pla-1] when mod is 0. Any other mod, or a pla of 0 or less,
  	// gives 0.
  	for (idx = 0; idx < pla; idx++)
  	{
  		switch (mod)
  		{
  			case 0:	total += map_flo_max_tbl[map][idx];	break;
  		}
  	}

  	return total;
  }

  // ==========================================================
  /*
   *      (?)
   *
   *          引数（app   : GameLib クラスのインスタンス
   * 　　　　　　　　　 ）
   *
   *  戻り値（）
   */
  // ==========================================================
  void sp_chr_init(gameSystem.GameLib app) {
  	// Clears only the character-number column of the slot table. The count is at 1470, and the x,
  	// y, image and facing columns start at 1474, 1494, 1534 and 1554.
  	for (int idx= 0; idx < KEY_DIR_6; idx++)
  	{
  		app.scr_hensu[1514 + idx]= 0;
  	}

  	app.scr_hensu[1470]= 0;
  }

  // ==========================================================
  /*
   *      (?)
   *
   *          引数（app   : GameLib クラスのインスタンス
   *                num   :
   *                ）
   *
   *  戻り値（）
   */
  // ==========================================================
  void sp_chr_req (gameSystem.GameLib app, int num) {
  	int idx, cnt, slot;

  	slot= 0;
  	cnt= app.scr_hensu[1470];

  	// If num already owns a slot, its saved position, image and facing are copied back to the
  	// character.
  	for (idx = 0; idx < cnt; idx++)
  	{
  		slot= idx;
  		if (app.scr_hensu[1514 + slot] == num)
  		{
  			app.gchr_x[num] = app.gchr_object_x[num]= app.scr_hensu[1474 + slot];
  			app.gchr_y[num] = app.gchr_object_y[num]= app.scr_hensu[1494 + slot];
  			app.gchr_image_num[num]= (sbyte)(app.scr_hensu[1534 + slot] & 255);
  			app.gchr_move_muki[num] = app.gchr_muki[num] = (sbyte)(app.scr_hensu[1554 + slot] & 255);
  			break;
  		}
  	}

  	// idx equals cnt only when no slot matched. A new slot is then added with the current data,
  	// and nothing happens when all KEY_DIR_6 slots are in use.
  	if (idx == cnt && idx < KEY_DIR_6)
  	{
  		slot= idx;
  		app.scr_hensu[1514 + slot]= (short)num;
  		app.scr_hensu[1474 + slot]= app.gchr_object_x[num];
  		app.scr_hensu[1494 + slot]= app.gchr_object_y[num];
  		app.scr_hensu[1534 + slot]= (short)(app.gchr_image_num[num] & 255);
  		app.scr_hensu[1554 + slot]= (short)(app.gchr_muki[num] & 255);
  		app.scr_hensu[1470]++;
  	}
  }
  
  // ==========================================================
  /*
   *      (?)
   *
   *          引数（app   : GameLib クラスのインスタンス
   *                num   :
   *                ）
   *
   *  戻り値（）
   */
  // ==========================================================
  int sp_chr_idx_get(gameSystem.GameLib app, int num) {
  	int idx;
  	int ret= -1;
  	
  	{
  		int cnt = app.scr_hensu[1470];
  		for (idx = 0; idx < cnt; idx++)
  		{
  			int chr = app.scr_hensu[1514 + idx];
  			// Entries holding 0 never match, so character 0 always gets -1.
  			if (chr != 0 && chr == num)
  			{
  				ret = idx;
  				break;
  			}
  		}
  	}

  	return ret;
  }

  // ==========================================================
  /*
   *      (?)
   *
   *          引数（）
   *
   *  戻り値（）
   */
  // ==========================================================
  void sp_chr_hensu_set(gameSystem.GameLib app, int num) {
  	// Saves the current gchr_x/gchr_y into an existing slot, where sp_chr_req stored object
  	// coordinates; nothing is saved if num has no slot.
  	int slot= sp_chr_idx_get(app, num);

  	if (slot >= 0)
  	{
  		app.scr_hensu[1474 + slot]= app.gchr_x[num];
  		app.scr_hensu[1494 + slot]= app.gchr_y[num];
  		app.scr_hensu[1534 + slot]= (short)(app.gchr_image_num[num] & 255);
  		app.scr_hensu[1554 + slot]= (short)(app.gchr_muki[num] & 255);
  	}
  }
}
