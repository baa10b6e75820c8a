/*
 * Holds a set of character queries used by the game loop. The main search scans the character
 * arrays in a chosen direction and returns the first character hit by the searcher's probe,
 * retrying once with a nudged probe when the probe lands exactly on a target's edge. Other parts
 * find the nearest on-screen enemy, check attack range, clear map device bits each run, choose a
 * talk facing direction, split speed into x and y steps, detect paired switches, and read the
 * Shift key. All of them read and write the parallel gchr_* arrays on GameLib, indexed by
 * character number.
 */
using UnityEngine;

public partial class gameSystem
{
	///	キャラクタの検索
	private int gctrl_chr_idx_search_sub(GameLib app, int num, short x, short y, int mode, int sub)
	{
		// Returns the index of the character found, or -1 if none. sub is a nudge bitmask (1:
		// xt+1, 2: xt-1, 4: yt+1, 8: yt-1) and is nonzero only on the internal retry; v collects
		// those bits.
		int		i, x2, y2, l2;
		int		x32flg = 0;
		int		mx, my, cx, cy, scch, exchk;
		int		wid, hei, buho;
		int		v = 0;
		
		int		ut, vt, bgt;

		//----------------------
		//  進行方向リザーブ	//
		//----------------------
		ut = x;
		// Saves the original arguments before the flag bits are stripped from mode, so the retry
		// passes the same flags back.
		vt = y;
		bgt = mode;
		
		//------------------
		//  実体のない調査先座標計算
		//------------------
		int xt = app.gchr_x[num] + KEY_DIR_16;
		// The probe point is offset from the searcher's own position, not from x and y.
		int yt = app.gchr_y[num] + KEY_DIR_16;
		
		//----------------------
		//  x32のフラグ設定  //
		//----------------------
		if ((mode & 128) != 0)
		{
			// Bit 128 shrinks the test rectangle to the single point x,y.
			mode &= ~128;
			x32flg = 1;
		}
		
		//----------------------
		//  装置ON検索フラグ設定  //
		//----------------------
		if ((mode & SYS_KEY_BUTTON_ON) != 0) {
            mode &= ~SYS_KEY_BUTTON_ON;

			// With the button flag set, the warp check is skipped.
			exchk = 1;
		}
		else
			exchk = 0;
		
		int sts, edf;

		if ((sub == 0) && (exchk == 0))
		{
			//	送りミス当たり判定
			
			i = gctrl_worp_hit_chk(app, num, x, y, 0);
			if (i >= 0)
			{
				// On a warp hit, a searcher of type 1 gets SYS_KEY_BUTTON_ON instead of an index;
				// worp_ret records that a warp was hit.
				if (app.gchr_char_type[num] == 1)
					i = SYS_KEY_BUTTON_ON;
				
				app.worp_ret = 1;
				
				return i;
			}
		}
		
		// Mode 1 scans upward and any other value scans downward, so with overlapping targets the
		// lowest or highest index wins.
		if (mode == 1)
		{
			//	順方向
			sts = 0;
			scch = 1;
			edf = app.eveChrCnt;
		}
		else
		{
			//	逆方向
			sts = app.eveChrCnt - 1;
			scch = -1;
			edf = -1;
		}
		
		if (x32flg == 0)
		{
			// Inclusive far edge, e.g. x 100 with size 32 gives x2 131.
			x2 = x + app.gchr_atr_size_x[num] - 1;
			y2 = y + app.gchr_atr_size_y[num] - 1;
		}
		else
		{
			x2 = x;
			y2 = y;
		}
        
		// The searcher's centre is used only against grid-moving targets.
		mx = app.gchr_x[num] + app.gchr_atr_size_x[num] / 2;
		my = app.gchr_y[num] + app.gchr_atr_size_y[num] / 2;
		
		if ((sub & 1) != 0)
			xt++;
		else if ((sub & 2) != 0)
			xt--;
		
		if ((sub & 4) != 0)
			yt++;
		else if ((sub & 8) != 0)
			yt--;
		
		for (i = sts; i != edf; i += scch)
		{
			//----------------------
			//  対象が自キャラか  //
			//----------------------
			if (i == num)
				continue;
			
			//-----------------------------
			//  対象がプレイヤーの影（本体）か  //
			//-----------------------------
			if (i == app.ply_act_num)
				continue;
			
			//-----------------------------
			//  対象がワープ使用中のキャラか  //
			//-----------------------------
			if (i == app.worp_chr_idx)
				continue;

			//------------------
			//  対象の状態チェック  //
			//------------------
			if (!gchr_chk_life(app, i))	//  存在するか検査
				continue;
			
			//  攻撃を食らわないか検査
			if ((app.gchr_flg[i] & KEY_DIR_18) != 0)
			    continue;
			
			//---------------------
			//  マス目移動の場合  //
			//---------------------
			if (app.gchr_move_type[i] == 5)
			{
				//-----------------------
				//  チェック用ＸＹ違い  //
				//-----------------------
				if (sub == 0)
				{
					// A grid-moving target is hit when the searcher's centre lies inside its
					// inclusive rectangle, only on the first pass.
					if (mx >= app.gchr_x[i] && mx <= (app.gchr_x[i] + (app.gchr_atr_size_x[i] - 1)) &&
					    my >= app.gchr_y[i] && my <= (app.gchr_y[i] + (app.gchr_atr_size_y[i] - 1)))
						return i;
				}
			}
			else
			{
				if (app.gchr_char_type[i] == 2 || app.gchr_char_type[i] == 9 ||
                    app.gchr_char_type[i] == 11 || app.gchr_char_type[i] == KEY_DIR_SC_UP)
				{
					// Searchers 0 and 1 use a centre-distance test that is strict inside. For
					// example, a target at x 100 with size 40 gives wid 20 and centre 120: xt 135
					// gives cx 15, a hit, while xt 140 gives cx 20, an exact edge.
					if (num < 2)
					{
						wid = app.gchr_atr_size_x[i] / 2;
						
						cx = app.gchr_x[i] + wid;
						cx = xt - cx;
						if (cx < 0)
							cx *= -1;
						
						hei = app.gchr_atr_size_y[i] / 2;
						
						cy = app.gchr_y[i] + hei;
						cy = yt - cy;
						if (cy < 0)
							cy *= -1;
						
						if (cx < wid && cy < hei)
							return i;
						
						buho = -1;
						
						if (sub == 0)
						{
							if (cx <= wid && cy <= hei)
							{
								//	微妙な時の微妙な差検査（↓、↑検索逃し用）対策
								if (cx == wid || cy == hei)
								{
									if (cx == wid && cy == hei)	//	奥まで真上
									{
										if (xt < app.gchr_x[i] + wid)
											buho = 2;
										else
											buho = 1;
										v |= buho;
										
										if (yt < app.gchr_y[i] + hei)
											buho = 8;
										else
											buho = 4;
										v |= buho;
									}
									else
									{
										if (cx == wid)	//	上下が被ってる
										{
											if (xt < app.gchr_x[i] + wid)
												buho = 2;
											else
												buho = 1;
											v |= buho;
										}
										else	//	左右が被ってる
										{
											if (yt < app.gchr_y[i] + hei)
												buho = 8;
											else
												buho = 4;
											v |= buho;
										}
									}
								}
							}
							
							//	微妙な差だった場合
							if ((v != 0) && (sub == 0))
							{
								//	出した方向に探し直し
								l2 = gctrl_chr_idx_search_sub(app, num, (short)ut, (short)vt, bgt, v);
							
								if (l2 != -1 && l2 != i)
									return l2;
							
								v = 0;
							}
						}
					}
					else
					{
						if (sub == 0)
						{
							// Other searchers use an inclusive point-in-rectangle test of the
							// probe point.
							if (xt >= app.gchr_x[i] && xt <= (app.gchr_x[i] + (app.gchr_atr_size_x[i] - 1)) &&
							    yt >= app.gchr_y[i] && yt <= (app.gchr_y[i] + (app.gchr_atr_size_y[i] - 1)))
								return i;
						}
					}
				}
				else
				{
					//	汎用当たり判定ZERO
					if (x <= (app.gchr_x[i] + (app.gchr_atr_size_x[i] - 1)) &&
						x2 >= app.gchr_x[i] &&
						y <= (app.gchr_y[i] + (app.gchr_atr_size_y[i] - 1)) &&
						y2 >= app.gchr_y[i] &&
						sub == 0)
					{
						return i;
					}
				}
			}
		}
		
		return -1;
	}
	//-------------------------
	//  最も近い地上キャラを探す：一応全方向対応  //
	//-------------------------
	private int near_mst_get(GameLib app, short posX, short posY, int height, short disChk)
	{
		int i, ret, tarDis, dis, dis2;
		// A set KEY_DIR_2 bit in height turns off the height match; the value compared is height
		// masked with KEY_DIR_1.
		int wf = height & KEY_DIR_2;
		
		height &= KEY_DIR_1;
		
		ret = -1;
		tarDis = int.MaxValue;

		// A positive disChk caps the search, since a candidate must be strictly closer than
		// tarDis.
		if (disChk > 0)
			tarDis = disChk;

		for (i = app.mst_idx_sta; i <= app.mst_idx_max; i++)
		{
			//--------------------
			//  生存し、スクリーン内、敵の存在を確認
			//--------------------
			if (gchr_chk_life(app, i) &&
			    scroll_area_chk(app, app.gchr_x[i], app.gchr_y[i]) != 0 &&
				chk_scr_area(app, i, app.gchr_x[i], app.gchr_y[i], 0, 0) &&
				app.gchr_hp[i] > 0 &&
				app.gchr_char_type[i] == 1)
			{
				if ((wf != 0) || (app.gchr_height[i][app.gchr_muki[i] & 3] == height))
				{
					int x = app.gchr_x[i];
					int y = app.gchr_y[i];
					
					dis = x - posX;
					dis2 = y - posY;
					
					if (dis < 0)
						dis *= -1;
					
					if (dis2 < 0)
						dis2 *= -1;

					// Manhattan distance: dx -30 and dy 40 give 70.
					dis += dis2;
					
					// With strict less-than, ties keep the lower index.
					if (tarDis > dis)
					{
						tarDis = dis;
						ret = i;
					}
				}
			}
		}

		return ret;
	}

	private bool char_atr_chk(GameLib app, int num, int muki, int chk)
	{
	    bool ret = false;

		// The target's mtk_cnt and the searcher's act_cnt must both be zero, or the result is
		// false.
		sbyte mCnt = app.gchr_mtk_cnt[chk];
		
		if (mCnt == 0 && app.gchr_act_cnt[num] == 0)
		{
			
			//	同じ高さであるか
			if (app.gchr_height[num][app.gchr_muki[num] & 3] != app.gchr_height[chk][app.gchr_muki[chk] & 3])
				return false;
			
			//----------------------
			//  方向判定が必要なければ  //
			//----------------------
			if (muki == 9999)
				return true;
			
			//----------------------
			//  対象が射程内かチェック  //
			//----------------------
			if (chr_wid_range_chk(app, num, chk, muki, 8) != 0)
				return true;
		}
		
		return ret;
	}

	private int char_atr_chk2(GameLib app, int num, int tarDis)
	{
		int i;

		// Scans downward and returns the first match. If none matches, the loop ends with i at -1.
		for (i = app.eveChrCnt - 1; i >= 0; i--)
		{
			//----------------------
			//  対象がモブキャラかチェック  //
			//----------------------
			if (app.gchr_char_type[i] != 1)
				continue;

			// プレイヤ、自キャラオブジェクトは攻撃しない。
			if ((i == app.ply_act_num) || (i == app.ply_sub_num) || (i == num))
				continue;

			//	同じ高さであるか
			if (app.gchr_height[i][app.gchr_muki[i] & 3] != app.gchr_height[num][app.gchr_muki[num] & 3])
				continue;
			
			//----------------------
			//  対象が射程内かチェック  //
			//----------------------
			if (chk_scr_area(app, i, app.gchr_x[i], app.gchr_y[i], 0, 0))
			if (gchr_chk_life(app, i))
			if ((app.gchr_flg[i]	& KEY_DIR_18) == 0)
			if (chr_wid_range_chk(app, num, i, 127, tarDis) != 0)
				break;
		}
		
		return i;
	}

	private void run_scr_work_clr(GameLib app)
    {
		// Per-run reset; the two counters below count down and stop at zero.
		app.spd_mul = 0;

		app.gchr_main_sub_flg = 0;
		
		//----------------
		//  カウンタ減算  //
		//----------------
		if (app.scr_move_flg > 0)
			app.scr_move_flg--;

		if (app.move_add_lock > 0)
			app.move_add_lock--;

		//--------------------------
		//	走った時のみ実行するクリア処理  //
		//--------------------------
		for (int mx = 0; mx < app.map_size_x; mx++)
		{
			for (int my = 0; my < app.map_size_y; my++)
			{
				//	装置マスがONで干渉回数が無しなら
				if ((app.map_data[mx][my] & 0x2000) != 0)
				if (app.map_atr_cnt[mx][my] == 0)
				{
					//	装置マスをOFF
					app.map_data[mx][my] &= ~0x2000;
				}

				//	干渉回数クリア
				app.map_atr_cnt[mx][my] = 0;
			}
		}

		app.map_top_obj_wind_flg = 0;

		//	ワープ用初期化
		ship_btn_ctrl_init(app);
	}

	private int	talk_dir_chk(GameLib app, int chr_id, int ply_id)
	{
		int	ax, ay, x, y, ret;
		
		// Stays -1 when flag 0x80 is set or the image number is outside 0..33.
		ret = -1;
		
		//----------------------
		//  会話に使われているキャラなら  //
		//----------------------
		if ((app.gchr_flg[chr_id] & 0x80) == 0)
		if (app.gchr_image_num[chr_id] >= 0 && app.gchr_image_num[chr_id] <= 33)
		{
			//	this talker is char
			if (app.gchr_atr_size_x[chr_id] == 60 && app.gchr_atr_size_y[chr_id] == 60)
			{
				x = ax = app.gchr_x[chr_id] - app.gchr_x[ply_id];
				y = ay = app.gchr_y[chr_id] - app.gchr_y[ply_id];
				if (ax < 0)
					ax *= -1;
				if (ay < 0)
					ay *= -1;
				
				// Keeps only the larger axis, and a tie picks y. For example, dx 10 and dy -4
				// leave x 10, giving 2.
				if (ax > ay)
					y = 0;
				else
					x = 0;
				
				if (x > 0)
					ret = 2;
				else if (x < 0)
					ret = 0;
				
				if (y > 0)
					ret = 1;
				else if (y < 0)
					ret = 3;
			}
			else	//	this talker is object
			{
				//	change direction in my muki
				ret = app.gchr_muki[chr_id];
			}
		}
		
		return ret;
	}
	//------------------------------
	//  スピードからプレイヤー横座標移動量の取得  //
	//------------------------------
	private int muki_spd_x_get(GameLib app, int muki, int spd)
	{
		int		ret;
		
		ret = 0;
		
		switch (muki)
		{
		case 0:	//	東
			ret = spd;
			break;
		case 2:	//	西
			ret = 0 - spd;
			break;
		case 4:	//	北東
		case 7:	//	南東
			// Diagonals move at 49152/65536, which is three quarters. spd 8 gives 6, and spd 5
			// gives 3 after truncation. Directions 1 and 3, and any other value, give 0.
			ret = (spd * 49152 / 65536);
			break;
		case 5:	//	北西
		case 6:	//	南西
			ret = 0 - (spd * 49152 / 65536);
			break;
		}
		
		return ret;
	}
	
//-------------------------------
//  スピードからプレイヤー縦座標移動量の取得  //
//-------------------------------
	private int	muki_spd_y_get(GameLib app, int muki, int spd)
	{
		int		ret;
		
		ret = 0;
		
		switch (muki)
		{
		case 3:	//	南
			ret = spd;
			break;
		case 1:	//	北
			ret = 0 - spd;
			break;
		case 6:	//	南西
		case 7:	//	南東
			// Uses the same three-quarter factor, with positive y pointing south.
			ret = (spd * 49152 / 65536);
			break;
		case 4:	//	北東
		case 5:	//	北西
			ret = 0 - (spd * 49152 / 65536);
			break;
		}
		
		return ret;
	}
	
	//-----------------------------------//
	//  スイッチON/OFF両方があるかチェック  //
	//-----------------------------------//
	private int swt_on_off_chr_chk(GameLib app, int talk_id, int bk_talk_id)
	{
		int		ret;
		
		ret = 0;
		
		//----------------------
		//  会話に使われているキャラなら  //
		//----------------------
		if (talk_id != -1 && bk_talk_id != -1)
		{
			// Gives 1 only when both ids are valid, the images are 60 and 61 in either order, and
			// both characters share exact coordinates.
			if ((app.gchr_image_num[talk_id] == 60 && app.gchr_image_num[bk_talk_id] == 61) ||
			    (app.gchr_image_num[talk_id] == 61 && app.gchr_image_num[bk_talk_id] == 60))
			{
				if (app.gchr_x[talk_id] == app.gchr_x[bk_talk_id] &&
				    app.gchr_y[talk_id] == app.gchr_y[bk_talk_id])
				    ret = 1;
			}
		}
		
		return ret;
	}

	//-------------------------//
	//  Ｒキー判定まとめ  //
	//-------------------------//
	private bool hp_history_btn_chk()
	{
	    bool ret = false;
		// True only while xplay_key_down_chk reports LeftShift.
		ret = xplay_key_down_chk(KeyCode.LeftShift);
		
		return ret;
	}
}
