public partial class gameSystem {

/// <summary>
/// Turns one frame of touch input into a result for drag region drag_id. Every out value gets a
/// default first, so early returns still leave them defined. The return is 0 when nothing happens,
/// KEY_DIR_5 for the move key, and drag_mode (0 for press, 1 for drag) while a finger is tracked.
/// On release it returns KEY_DIR_4 for a tap on a key cell, or a flick code: 2–5 right, 10–13 left,
/// 6–9 up and 14–17 down, where the code rises with the distance.
/// </summary>
public int drag_ctrl(int drag_id, out int move_add_pos_x ,out int move_add_pos_y ,out int key_on_area
 ,out int move_ofs_x ,out int move_ofs_y ,bool flick_on ,int flick_time){
	int j;
	int x;
	int y;
int a;	int b;	int c;	int d;	int e;	int f;	int g;	int h;	int l;	int p;	int u;	int v;
	int ret = 0;
	move_add_pos_x = 0;
	move_add_pos_y = 0;
	key_on_area = -1;
	move_ofs_x = -1;
	move_ofs_y = -1;

	// While either interstitial flag is set, input is ignored and drag state is left as it is, so
	// a drag resumes once the flag clears.
	if( admob_show_interstitial_flg != 0 || cb_show_interstitial_flg != 0 ) {
		return 0;
	}

	if( drag_set_flg[drag_id] == 0 ) {
		return 0;
	}
	// drag_wait delays processing by that many calls; each call counts it down by one and returns
	// 0.
	if( drag_wait[drag_id] > 0 ) {
		drag_wait[drag_id]--;
		return 0;
	}
	// a–d give the area in which a touch must begin; e–h give a second area that keeps a finger
	// that is already tracked.
	a = drag_area_x[drag_id];
	b = drag_area_y[drag_id];
	c = drag_area_wh[drag_id];
	d = drag_area_ht[drag_id];
	
	e = drag_area_x2[drag_id];
	f = drag_area_y2[drag_id];
	g = drag_area_wh2[drag_id];
	h = drag_area_ht2[drag_id];
	// drag_reset_flg is cleared on every call that gets past the early returns.
	drag_reset_flg[drag_id] = 0;
	// The move key overrides touch. It throws away any drag in progress and reports KEY_DIR_5.
	if( (gameLibWork.joy & gameSystem.DEF_KEY_MOVE) != 0 ) {
		drag_start_x[drag_id] = -1;
		drag_start_y[drag_id] = -1;
		drag_idx[drag_id] = -1;
		drag_mode[drag_id] = 0;
		drag_time[drag_id] = 0;
		ret = KEY_DIR_5;
	} else {
		// Scans the three touch slots. A slot qualifies only if it has a current position and its
		// last position is -1, and only if no finger is tracked yet or it is the tracked finger.
		for( j = 0 ; j < 3 ; j++ ) {
			if( touch_pos_x[j] != -1 && last_touch_pos_x[j] == -1 ) {
				if( drag_idx[drag_id] == -1 || drag_idx[drag_id] == j ) {
					if( first_touch_pos_x[j] > a && first_touch_pos_x[j] < a+c &&
					 first_touch_pos_y[j] > b && first_touch_pos_y[j] < b+d ) {
						// タッチされているかどうか=前回タッチされておらず、今回されている
						break;
					}
					// The second area only counts once a finger is already tracked (drag_idx not
					// -1).
					if( drag_idx[drag_id] != -1 && touch_pos_x[j] > e && touch_pos_x[j] < e+g &&
					 touch_pos_y[j] > f && touch_pos_y[j] < f+h ) {
						// ボタンが押されている最中に、ボタンの端に指があるか？
						break;
					}
				}
			}
		}
		// j < 3 means the loop broke on a qualifying slot, so a finger is down for this region.
		if( j < 3 ) {
			drag_idx[drag_id] = j;	// どの指で操作しているかの番号を決める
			// drag_time counts frames held, capped at 100. The flick test compares it with
			// flick_time.
			if( drag_time[drag_id] < (100) ) {
				drag_time[drag_id]++;
			}
			x = touch_pos_x[j];
			y = touch_pos_y[j];
			drag_end_x[drag_id] = x;
			drag_end_y[drag_id] = y;
			
			// move_ofs is the finger's position relative to the top-left of the start area.
			move_ofs_x = x-a;
			move_ofs_y = y-b;
			
			if( drag_start_x[drag_id] == -1 ) {	// 操作開始時
				drag_start_x[drag_id] = x;	// 操作中座標をスタート時にする
				drag_start_y[drag_id] = y;	// 操作中座標をスタート時にする
			}
			else {
				// move_add is the displacement from where the touch started, not from the previous
				// frame.
				move_add_pos_x = x - drag_start_x[drag_id];
				move_add_pos_y = y - drag_start_y[drag_id];
				/* 移動量が少ない場合は操作方法をドラッグにしない */
				if( drag_mode[drag_id] == 0 ) {
					// Until get_distance reports 6 or more from the start, the touch stays a press
					// (mode 0) with zero movement. Once past that, mode 1 stays latched until
					// release.
					if( get_distance(drag_start_x[drag_id], drag_start_y[drag_id], x, y) < 6 ) {
						move_add_pos_x = 0;
						move_add_pos_y = 0;
					}
					else {
						drag_mode[drag_id] = 1;
					}
				}
			}
			// Returns 0 while it is still a press and 1 once it has become a drag.
			ret = drag_mode[drag_id];
		}
		else {
			// A release after a touch that never became a drag counts as a tap. The tap is
			// hit-tested against the key grid at its last position.
			if( drag_mode[drag_id] == 0 && drag_start_x[drag_id] != -1 ) {
				//指を話した場所にkeyが設定されている場合はスタートに戻す
				move_ofs_x = drag_end_x[drag_id] - a;
				move_ofs_y = drag_end_y[drag_id] - b;
				if( drag_key_area_max[drag_id] > 0 ) {
					a += drag_key_area_ofx[drag_id];
					b += drag_key_area_ofy[drag_id];
					// Cell l lies in column l % xlen and row l / xlen. Its box starts at the
					// offset origin plus column*addx and row*addy, and spans width by height with
					// exclusive edges. For example, with xlen 3, cell 4 is column 1, row 1.
					for( p = drag_key_area_max[drag_id], l = 0 ; l < p ; l++ ) {
						if( drag_end_x[drag_id] > a+(l%drag_key_area_xlen[drag_id])*drag_key_area_addx[drag_id] &&
						 drag_end_x[drag_id] < a+(l%drag_key_area_xlen[drag_id])*drag_key_area_addx[drag_id]+drag_key_area_width[drag_id] &&
						 drag_end_y[drag_id] > b+(l/drag_key_area_xlen[drag_id])*drag_key_area_addy[drag_id] &&
						 drag_end_y[drag_id] < b+(l/drag_key_area_xlen[drag_id])*drag_key_area_addy[drag_id]+drag_key_area_height[drag_id] ) {
							key_on_area = l;
							break;
						}
					}
					// If the loop ran to the end without a hit, ret stays 0 and key_on_area stays
					// -1.
					if( l < p ) {
						ret = KEY_DIR_4;
					}
				}
			}
			else if( flick_on && drag_time[drag_id] < flick_time && drag_mode[drag_id] == 1 ) {
				// A flick needs a drag (mode 1) released within flick_time frames. The tracked
				// finger's last position gives the final point.
				for( j = 0 ; j < 3 ; j++ ) {
					if( last_touch_pos_x[j] != -1 && drag_idx[drag_id] == j ) break;
				}
				if( j < 3 ) {
					// u and v are the absolute distances from the start on each axis. They are
					// reduced by drag_sub_dist, which is cleared again on release.
					u = drag_start_x[drag_id] - last_touch_pos_x[j];
					if( u < 0 ) {
						u *= -1;
					}
					v = drag_start_y[drag_id] - last_touch_pos_y[j];
					if( v < 0 ) {
						v *= -1;
					}
					if( drag_sub_dist_x[drag_id] != 0 ) {
						u -= drag_sub_dist_x[drag_id];
					}
					if( drag_sub_dist_y[drag_id] != 0 ) {
						v -= drag_sub_dist_y[drag_id];
					}
					// Nothing is reported unless one axis goes beyond KEY_DIR_6. The larger axis
					// decides the direction, and horizontal wins a tie.
					if( u > KEY_DIR_6 || v > KEY_DIR_6 ) {
						if( u >= v ) {
							ret = 10;
							// A positive x movement (last position greater than start) picks base
							// 2, and any other movement keeps base 10.
							if( drag_start_x[drag_id]-last_touch_pos_x[j] < 0 ) ret = 2;
							// The base gains 3 beyond 100, 2 beyond 70, and 1 beyond KEY_DIR_16.
							// For example, a rightward u of 80 gives 2+2 = 4.
							if( u > 100 ) {
								ret += 3;
							}
							else if( u > 70 ) {
								ret += 2;
							}
							else if( u > KEY_DIR_16 ) {
								ret++;
							}
						}
						else {
							ret = 6;
							// Base 6 is kept for a movement that went up or did not change y; a
							// downward one gives base 14.
							if( drag_start_y[drag_id]-last_touch_pos_y[j] < 0 ) ret = 14;
							if( v > 100 ) {
								ret += 3;
							}
							else if( v > 70 ) {
								ret += 2;
							}
							else if( v > KEY_DIR_16 ) {
								ret++;
							}
						}
					}
				}
				// Whether or not a flick code came out, the caller still gets the total
				// displacement of the drag.
				move_add_pos_x = drag_end_x[drag_id] - drag_start_x[drag_id];
				move_add_pos_y = drag_end_y[drag_id] - drag_start_y[drag_id];
			}
			else if( drag_mode[drag_id] == 1 ) {
				move_add_pos_x = drag_end_x[drag_id] - drag_start_x[drag_id];
				move_add_pos_y = drag_end_y[drag_id] - drag_start_y[drag_id];
				
				move_ofs_x = drag_end_x[drag_id]-a;
				move_ofs_y = drag_end_y[drag_id]-b;
			}

			// Every path with no qualifying finger ends here and clears all tracking state, ready
			// for the next touch.
			drag_idx[drag_id] = -1;	// どの指で操作しているかの番号を戻す
			drag_time[drag_id] = 0;
			drag_start_x[drag_id] = -1;
			drag_start_y[drag_id] = -1;
			drag_sub_dist_x[drag_id] = 0;
			drag_sub_dist_y[drag_id] = 0;
			drag_mode[drag_id] = 0;
		}
	}
	return ret;
}
/*
 drag操作関連
*/
private void drag_button_init(int drag_id ,int mode ,int width ,int height ,int list_all_num ,int dsp_max ,int retu ,int idx) {
	// Stores the list geometry and clears all scroll, inertia and snap state for drag_id.
	// drag_btn_gyo times drag_btn_retu is the number of visible items that drag_button_ctrl tests
	// against.
	drag_btn_mode[drag_id] = mode;
	drag_btn_width[drag_id] = width;
	drag_btn_height[drag_id] = height;
	drag_btn_list_all_num[drag_id] = list_all_num;
	
	drag_btn_retu[drag_id] = retu;
	drag_btn_gyo[drag_id] = dsp_max;
	
	drag_btn_stat[drag_id] = 0;
	drag_btn_idx[drag_id] = idx;
	drag_btn_add_idx[drag_id] = 0;
	
	drag_btn_spdx[drag_id] = 0;
	drag_btn_spdy[drag_id] = 0;
	drag_btn_addx[drag_id] = 0;
	drag_btn_addy[drag_id] = 0;
	drag_btn_hoseix[drag_id] = 0;
	drag_btn_hoseiy[drag_id] = 0;
	drag_btn_hosei_addx[drag_id] = 0;
	drag_btn_hosei_addy[drag_id] = 0;
	
	drag_btn_add_posx[drag_id] = 0;
	drag_btn_add_posy[drag_id] = 0;
}

/// <summary>
/// Adopts an index the caller chose only when the list is fully at rest, so a running scroll or
/// snap cannot be overwritten.
/// </summary>
private void drag_button_idx_chk(int drag_id ,int list_start) {
	if( drag_set_flg[drag_id] == 0 ) {
		return;
	}
	if( drag_btn_stat[drag_id] == 0 && drag_btn_spdx[drag_id] == 0 && drag_btn_spdy[drag_id] == 0 && drag_btn_hoseix[drag_id] == 0 && drag_btn_hoseiy[drag_id] == 0 && list_start != drag_btn_idx[drag_id] ) {
		drag_btn_idx[drag_id] = list_start;
	}
}

/// <summary>
/// Returns 1 while the list is moving: a state other than 0 or KEY_DIR_4, flick speed left over, or
/// a snap offset not yet finished.
/// </summary>
private int drag_button_stat_chk(int drag_id) {
	int ret = 0;
	if( drag_set_flg[drag_id] == 0 ) {
		return 0;
	}
	if( (drag_btn_stat[drag_id] != 0 && drag_btn_stat[drag_id] != KEY_DIR_4) || drag_btn_spdx[drag_id] != 0 || drag_btn_spdy[drag_id] != 0 || drag_btn_hoseix[drag_id] != 0 || drag_btn_hoseiy[drag_id] != 0 ) {
		ret = 1;
	}
	return ret;
}

/* 戻り値はkeyで押された位置 */
private int drag_button_ctrl(int drag_id ,ref int list_start ,ref int list_idx ,bool flick_on) {
	// Runs a scrolling list once per frame using drag_ctrl's result. The state kept across calls
	// is the index of the first item, the flick inertia (spd/add) and the snap offset (hosei). It
	// returns the key cell index on a tap, otherwise -1, and leaves the offsets for
	// drag_button_draw_ctrl.
	int w;	int x;	int y;	int a = 0;	int ax = 0;	int l;	int i;	int j;
	int k;	int n;	int r;	int u;	int p;	int v = 0;	int ac = 0;
	int key_idx;
	int sty;
	int ret = -1;
	int mx2 = 0;
	int my2 = 0;
	int y4 = 0;
	/* 初期化チェック */
	if( drag_set_flg[drag_id] == 0 ) {
		return -1;
	}
	/* 各変数を使いやすいように代入 */
	r = drag_btn_width[drag_id];
	u = drag_btn_height[drag_id];
	v = drag_btn_list_all_num[drag_id];
	w = drag_btn_retu[drag_id];
	x = drag_btn_gyo[drag_id];
	drag_btn_stat[drag_id] = 0;	/* stat=状態を初期化 */
	// The flick window here is 7 frames. mx2 and my2 receive the drag displacement and y4 receives
	// the tapped cell.
	key_idx = drag_ctrl(drag_id, out mx2, out my2, out y4,out l, out i, flick_on, 7);
	/* 操作内容の判別 */
	if( (key_idx == KEY_DIR_5 && (drag_btn_hoseix[drag_id] == 0 && drag_btn_hoseiy[drag_id] == 0)) || (v <= (x*w) && key_idx != KEY_DIR_4) || (key_idx == KEY_DIR_4 && (drag_btn_idx[drag_id]+y4) >= v) ) {
		return -1;	/* 操作がなければ戻り値に-1を入れて終了 */
	}
	if( key_idx == KEY_DIR_5 ) {
		key_idx = 0;
	}
	drag_btn_stat[drag_id] = key_idx;	/* statを操作状態にしておく */
	j = 0;
	n = 0;
	// A new touch during inertia stops the inertia and moves the distance still left into ax/a.
	// The ac handling below folds that distance into the index.
	if( (drag_btn_spdx[drag_id] != 0 || drag_btn_spdy[drag_id] != 0)
	 && (drag_start_x[drag_id] != -1 || drag_start_y[drag_id] != -1) ) {	/* ドラッグフリック中に指を置いた */
		n = 1;
		ac = 1;
		ax = drag_btn_addx[drag_id];
		a = drag_btn_addy[drag_id];
		drag_btn_spdx[drag_id] = 0;
		drag_btn_spdy[drag_id] = 0;
		drag_btn_addx[drag_id] = 0;
		drag_btn_addy[drag_id] = 0;
	}
	else if( drag_btn_spdx[drag_id] != 0 || drag_btn_spdy[drag_id] != 0 ) {	/* フリックで動いている最中 */
		if( drag_btn_spdx[drag_id] != 0 ) {	/* フリック薬して動かしたままの時 */
			// Speed is fixed point scaled by 65535. Each frame the whole-pixel part is added to
			// the offset, and then the speed falls to 85%.
			drag_btn_addx[drag_id] += drag_btn_spdx[drag_id]/(65535);
			drag_btn_spdx[drag_id] = (drag_btn_spdx[drag_id]*85)/(100);
			mx2 = drag_btn_addx[drag_id];
			// Below 5 pixels per frame the offset is turned into whole item steps plus a remainder
			// that still has to snap. For example, with r=100 and k=-260 the index goes up by 2.
			// The remainder 60 is more than 50, so the index goes up once more, and hoseix becomes
			// 40 and counts down by 10.
			if( drag_btn_spdx[drag_id]/(65535) < 5 && drag_btn_spdx[drag_id]/(65535) > -5 ) {	/* もうフリックのスピードが無ければ */
				drag_btn_addx[drag_id] = 0;
				drag_btn_spdx[drag_id] = 0;
				k = mx2;
				mx2 = 0;
				if( k < 0 && drag_btn_idx[drag_id] < v-x ) {
					drag_btn_idx[drag_id] += (k*-1)/r;
					if( drag_btn_idx[drag_id] > v-x ) {
						drag_btn_idx[drag_id] = v-x;
					}
					else {
						if( ((k*-1)%r) > r/2 ) {
							drag_btn_idx[drag_id]++;
							k = r+(k%r);
							drag_btn_hosei_addx[drag_id] = -10;
						}
						else {
							drag_btn_hosei_addx[drag_id] = 10;
						}
						drag_btn_hoseix[drag_id] = k%r;
						mx2 = drag_btn_hoseix[drag_id];
						n = 1;
					}
				}
				else if( k > 0 && drag_btn_idx[drag_id] > 0 ) {
					// For a positive offset the index moves back one step further, and k becomes a
					// negative remainder. For example, with r=100 and k=130 the index goes down by
					// 2 and k becomes -70. Since 70 > 50, the index goes up by one, hoseix becomes
					// 30 and hosei_addx becomes -10.
					drag_btn_idx[drag_id] += (k*-1)/r-1;
					k = (k%r)-r;
					if( drag_btn_idx[drag_id] < 0 ) {
						drag_btn_idx[drag_id] = 0;
					}
					else {
						if( ((k*-1)%r) > r/2 ) {
							drag_btn_idx[drag_id]++;
							k = r+(k%r);
							drag_btn_hosei_addx[drag_id] = -10;
						}
						else {
							drag_btn_hosei_addx[drag_id] = 10;
						}
						drag_btn_hoseix[drag_id] = k%r;
						mx2 = drag_btn_hoseix[drag_id];
						n = 1;
					}
				}
			}
			else {
				n = 1;
			}
		}
		else {	/* drag_btn_spdy[drag_id] != 0 */
			drag_btn_addy[drag_id] += drag_btn_spdy[drag_id]/(65535);
			drag_btn_spdy[drag_id] = (drag_btn_spdy[drag_id]*85)/(100);
			my2 = drag_btn_addy[drag_id];
			if( drag_btn_spdy[drag_id]/(65535) < 5 && drag_btn_spdy[drag_id]/(65535) > -5 ) {	/* もうフリックのスピードが無ければ */
				int ib;
				// For vertical snapping the step size is the final speed magnitude, and it is at
				// least 1.
				ib = drag_btn_spdy[drag_id]/(65535);
				if( ib < 0 ) {
					ib *= -1;
				}
				else if( ib == 0 ) {
					ib = 1;
				}
				drag_btn_addy[drag_id] = 0;
				drag_btn_spdy[drag_id] = 0;
				k = my2;
				my2 = 0;
				// Rows advance by w items, and the end limit is v minus the visible count. On this
				// path there is always one extra row, with the remainder u + k%u counting down.
				if( k < 0 && drag_btn_idx[drag_id] < (v - (x * w))) {
					drag_btn_idx[drag_id] += ((k * -1) / u) * w;
					if( drag_btn_idx[drag_id] > (v - (x*w)) ) {
						drag_btn_idx[drag_id] = (v - (x*w));
					}
					else {
						drag_btn_idx[drag_id] += w;
						k = u+(k%u);
						drag_btn_hosei_addy[drag_id] = -ib;
						drag_btn_hoseiy[drag_id] = k%u;
						my2 = drag_btn_hoseiy[drag_id];
					}
					n = 1;
				}
				else if( k > 0 && drag_btn_idx[drag_id] > 0 ) {
					drag_btn_idx[drag_id] += ((k*-1)/u)*w-w;
					k = (k % u)-u;
					if( drag_btn_idx[drag_id] < 0 ) {
						drag_btn_idx[drag_id] = 0;
					}
					else {
						drag_btn_hosei_addy[drag_id] = ib;
						drag_btn_hoseiy[drag_id] = k%u;
						my2 = drag_btn_hoseiy[drag_id];
					}
					n = 1;
				}
			}
			else {
				n = 1;
			}
		}
	}
	else if( (drag_btn_hoseix[drag_id] != 0 || drag_btn_hoseiy[drag_id] != 0) && (drag_start_x[drag_id] != -1 || drag_start_y[drag_id] != -1) ) {
		n = 1;
		ac = 2;
		ax = drag_btn_hoseix[drag_id];
		a = drag_btn_hoseiy[drag_id];
		drag_btn_hoseix[drag_id] = 0;
		drag_btn_hoseiy[drag_id] = 0;
		drag_btn_hosei_addx[drag_id] = 0;
		drag_btn_hosei_addy[drag_id] = 0;
	}
	else if( (drag_btn_hoseix[drag_id] != 0 || drag_btn_hoseiy[drag_id] != 0)) {
		int iw;
		if( drag_btn_hoseix[drag_id] != 0 ) {
			// The snap offset moves by its step each frame. It is cleared when its magnitude is
			// below 10 or reaches a full item width.
			drag_btn_hoseix[drag_id] += drag_btn_hosei_addx[drag_id];
			iw = drag_btn_hoseix[drag_id];
			if( iw < 0 ) {
				iw *= -1;
			}
			if( iw < 10 || iw >= r ) {
				drag_btn_hoseix[drag_id] = 0;
				drag_btn_hosei_addx[drag_id] = 0;
			}
			mx2 = drag_btn_hoseix[drag_id];
			n = 1;
		}
		if( drag_btn_hoseiy[drag_id] != 0 ) {
			drag_btn_hoseiy[drag_id] += drag_btn_hosei_addy[drag_id];
			iw = drag_btn_hoseiy[drag_id];
			if( iw < 0 ) {
				iw *= -1;
			}
			sty = drag_btn_hosei_addy[drag_id];
			if( sty < 0 ) {
				sty *= -1;
			}
			// The vertical snap ends when the magnitude is below one step or reaches a full item
			// height.
			if( iw < sty || iw >= u ) {
				drag_btn_hoseiy[drag_id] = 0;
				drag_btn_hosei_addy[drag_id] = 0;
			}
			my2 = drag_btn_hoseiy[drag_id];
			n = 1;
		}
	}
	else if( key_idx == 0 ) {
		// A drag released without a flick arrives here with nonzero displacement. It is snapped to
		// whole items like the end of inertia, but with a fixed step of 10.
		if( mx2 != 0 || my2 != 0 ) {	// 指が画面から離れたがドラッグの移動量が多い場合
			k = mx2;
			y = my2;
			mx2 = 0;
			my2 = 0;
			if( drag_btn_mode[drag_id] == 0 ) {
				if( k < 0 && drag_btn_idx[drag_id] < v-x ) {
					drag_btn_idx[drag_id] += (k*-1)/r;
					if( drag_btn_idx[drag_id] > v-x ) {
						drag_btn_idx[drag_id] = v-x;
					}
					else {
						if( ((k*-1)%r) > r/2 ) {
							drag_btn_idx[drag_id]++;
							k = r+(k%r);
							drag_btn_hosei_addx[drag_id] = -10;
						}
						else {
							drag_btn_hosei_addx[drag_id] = 10;
						}
						drag_btn_hoseix[drag_id] = k%r;
						mx2 = drag_btn_hoseix[drag_id];
						n = 1;
					}
				}
				else if( k > 0 && drag_btn_idx[drag_id] > 0 ) {
					drag_btn_idx[drag_id] += (k*-1)/r-1;
					k = (k%r)-r;
					if( drag_btn_idx[drag_id] < 0 ) {
						drag_btn_idx[drag_id] = 0;
					}
					else {
						if( ((k*-1)%r) > r/2 ) {
							drag_btn_idx[drag_id]++;
							k = r+(k%r);
							drag_btn_hosei_addx[drag_id] = -10;
						}
						else {
							drag_btn_hosei_addx[drag_id] = 10;
						}
						drag_btn_hoseix[drag_id] = k%r;
						mx2 = drag_btn_hoseix[drag_id];
						n = 1;
					}
				}
			}
			else {
				if( y < 0 && drag_btn_idx[drag_id] < (v - (x * w))) {
					drag_btn_idx[drag_id] += ((y * -1) / u) * w;
					if( drag_btn_idx[drag_id] > (v - (x*w)) ) {
						drag_btn_idx[drag_id] = (v - (x*w));
					}
					else {
						drag_btn_idx[drag_id] += w;
						y = u+(y%u);
						drag_btn_hosei_addy[drag_id] = -10;
						drag_btn_hoseiy[drag_id] = y%u;
						my2 = drag_btn_hoseiy[drag_id];
						n = 1;
					}
				}
				else if( y > 0 && drag_btn_idx[drag_id] > 0 ) {
					drag_btn_idx[drag_id] += ((y*-1)/u)*w-w;
					y = (y % u)-u;
					if( drag_btn_idx[drag_id] < 0 ) {
						drag_btn_idx[drag_id] = 0;
					}
					else {
						drag_btn_hosei_addy[drag_id] = 10;
						drag_btn_hoseiy[drag_id] = y%u;
						my2 = drag_btn_hoseiy[drag_id];
						n = 1;
					}
				}
			}
		}
	}
	else if( key_idx >= 2 && key_idx <= KEY_DIR_3 ) {
		// Flick codes in this range start inertia below. n selects handling: 1 offset or snap, 2
		// live drag, 3 flick.
		n = 3;
	}
	else if( key_idx == 1 ) {
		n = 2;
	}
	else if( key_idx == KEY_DIR_4 ) {
		ret = y4;
	}
	
	// Folds the interrupted offset into the index. The remainder goes to drag_ctrl_start_pos_set
	// so the finger carries on from the position already shown.
	if( ac != 0 ) {
		k = ax;
		y = a;
		n = 1;
		if( drag_btn_mode[drag_id] == 0 ) {
			drag_btn_idx[drag_id] += (k*-1)/r;
			mx2 = k%r;
			drag_ctrl_start_pos_set(drag_id, -mx2,0);
		}
		else {
			drag_btn_idx[drag_id] += ((y*-1)/u)*w;
			my2 = y%u;
			drag_ctrl_start_pos_set(drag_id, 0,-my2);
		}
		drag_btn_stat[drag_id] = drag_mode[drag_id];
	}
	if( n != 0 ) {
		k = mx2;
		y = my2;
		// j counts the whole items that the live offset covers, and mx2 keeps the pixel part. Past
		// either end the index is clamped and the motion stops. For a live drag (n == 2) the drag
		// start is moved by the displacement so the list does not jump when the finger comes back.
		if( drag_btn_mode[drag_id] == 0 ) {	/* levelbtn */
			if( mx2 < 0 ) {
				j = (mx2*-1)/r;
				mx2 %= r;
				if( (drag_btn_idx[drag_id] + j) >= v-x ) {
					mx2 = 0;
					drag_btn_idx[drag_id] = v-x;
					j = 0;
					drag_btn_addx[drag_id] = 0;
					drag_btn_spdx[drag_id] = 0;
					if( n == 2 ) {
						drag_start_x[drag_id] = k+drag_start_x[drag_id];
						drag_start_y[drag_id] = y+drag_start_y[drag_id];
					}
				}
			}
			else if( mx2 > 0 ) {
				// For a positive offset the drawing starts one item earlier. For example, with
				// mx2=30 and r=100, j becomes -1 and mx2 becomes -70.
				j = ((mx2*-1)/r)-1;
				mx2 = (mx2%r)-r;
				if( ((drag_btn_idx[drag_id] + j) < 0) ) {
					mx2 = 0;
					drag_btn_idx[drag_id] = 0;
					j = 0;
					drag_btn_addx[drag_id] = 0;
					drag_btn_spdx[drag_id] = 0;
					if( n == 2 ) {
						drag_start_x[drag_id] = k+drag_start_x[drag_id];
						drag_start_y[drag_id] = y+drag_start_y[drag_id];
					}
				}
			}
			
			// A horizontal flick sets inertia: codes from 10 give negative speed and codes 2–5
			// give positive speed, rising by 10 with each code step. addx starts from the current
			// drag displacement.
			if( key_idx >= 10 && key_idx <= KEY_DIR_SC_DN ) {
				drag_btn_spdx[drag_id] = -(KEY_DIR_6+((key_idx-10)*10))*(65535);
				drag_btn_addx[drag_id] = k;
			}
			else if( key_idx >= 2 && key_idx <= 5 ) {
				drag_btn_spdx[drag_id] = (KEY_DIR_6 + ((key_idx - 2) * 10)) * (65535);
				drag_btn_addx[drag_id] = k;
			}
		}
		else {
			if( my2 < 0 ) {
				j = (y*-1)/u*w;
				my2 %= u;
				// p is the list length rounded up to whole rows. For example, with v=10 and w=3, p
				// is 12 and the last first-row index is 12 minus the visible count.
				p = ((v+((w-1)))/w)*w;
				if( (drag_btn_idx[drag_id] + j) >= p-x*w ) {
					my2 = 0;
					drag_btn_idx[drag_id] = p-x*w;
					j = 0;
					drag_btn_addy[drag_id] = 0;
					drag_btn_spdy[drag_id] = 0;
					if( n == 2 ) {
						drag_start_x[drag_id] = k+drag_start_x[drag_id];
						drag_start_y[drag_id] = y+drag_start_y[drag_id];
					}
				}
			}
			else if( my2 > 0 ) {
				j = ((y*-1)/u)*w-w;
				my2 = (my2%u)-u;
				if( ((drag_btn_idx[drag_id] + j) < 0) ) {
					my2 = 0;
					drag_btn_idx[drag_id] = 0;
					j = 0;
					drag_btn_addy[drag_id] = 0;
					drag_btn_spdy[drag_id] = 0;
					if( n == 2 ) {
						drag_start_x[drag_id] = k+drag_start_x[drag_id];
						drag_start_y[drag_id] = y+drag_start_y[drag_id];
					}
				}
			}
			// A vertical flick sets inertia in the same way: codes 6–9 give negative speed and
			// codes from 14 give positive speed.
			if( key_idx >= 6 && key_idx <= 9 ) {
				drag_btn_spdy[drag_id] = -(KEY_DIR_6+((key_idx-6)*10))*(65535);
				drag_btn_addy[drag_id] = y;
			}
			else if( key_idx >= 14 && key_idx <= KEY_DIR_3 ) {
				drag_btn_spdy[drag_id] = (KEY_DIR_6 + ((key_idx - 14) * 10)) * (65535);
				drag_btn_addy[drag_id] = y;
			}
		}
	}
	list_start = drag_btn_idx[drag_id];
	
	// Once no pixel offset is left, the selected item is pulled into the visible window. For
	// example, with the window at 0, x=2 and w=3, the window is 0–5 and list_idx 8 becomes 5.
	if( mx2 == 0 && my2 == 0 ) {
		if( list_idx < (list_start+j) ) {
			list_idx = (list_start+j)+(list_idx%w);
		}
		else if( list_idx >= (list_start+j+x*w) ) {
			list_idx -= ((((list_idx-(list_start+j+x*w)))/w)+1)*w;
		}
	}
	// These three values are what drag_button_draw_ctrl reads to position the list.
	drag_btn_add_idx[drag_id] = j;
	drag_btn_add_posx[drag_id] = mx2;
	drag_btn_add_posy[drag_id] = my2;
	return ret;

}

/// <summary>
/// Returns 1 when the list is moving or being dragged. In that case it adds the pixel offset for
/// the scroll axis to x or y and sets list_start to the first item to draw. Otherwise it returns 0
/// and leaves x, y and list_start unchanged.
/// </summary>
private int drag_button_draw_ctrl(int drag_id, ref int x ,ref int y ,ref int list_start) {
	int a, b, c, d;
	int ret = 0;
	int w;	int v;	int r;
	/* 初期化チェック */
	if( drag_set_flg[drag_id] == 0 ) {
		return 0;
	}
	/* 各変数を使いやすいように代入 */
	v = drag_btn_list_all_num[drag_id];
	w = drag_btn_retu[drag_id];
	r = drag_btn_gyo[drag_id];
	a = drag_btn_idx[drag_id];
	a += drag_btn_add_idx[drag_id];
	
	if( drag_btn_mode[drag_id] == 0 ) {
		b = r;
		if( drag_btn_add_posx[drag_id] != 0 || drag_btn_add_posy[drag_id] != 0 || drag_btn_hoseix[drag_id] != 0 || drag_btn_hoseiy[drag_id] != 0 || drag_btn_spdx[drag_id] != 0 || drag_btn_spdy[drag_id] != 0 ) {
			b++;
		}
	}
	else {
		b = r*w;
		if( drag_btn_add_posx[drag_id] != 0 || drag_btn_add_posy[drag_id] != 0 || drag_btn_hoseix[drag_id] != 0 || drag_btn_hoseiy[drag_id] != 0 || drag_btn_spdx[drag_id] != 0 || drag_btn_spdy[drag_id] != 0 ) {
			b += w;
		}
	}
	c = d = 0;
	// Only one axis gets an offset: x when drag_btn_mode is 0, otherwise y.
	if( drag_btn_stat[drag_id] == 1 || drag_btn_spdx[drag_id] != 0 || drag_btn_spdy[drag_id] != 0 || drag_btn_hoseix[drag_id] != 0 || drag_btn_hoseiy[drag_id] != 0 ) {
		if( drag_btn_mode[drag_id] == 0 ) {
			c = drag_btn_add_posx[drag_id];
		}
		else {
			d = drag_btn_add_posy[drag_id];
		}
		ret = 1;
	}
	if( ret != 0 || drag_btn_stat[drag_id] == 1 ) {
		x +=  c;
		y +=  d;
		list_start = drag_btn_idx[drag_id]+drag_btn_add_idx[drag_id];
		
		return 1;
	}
	return 0;
}
/* ロール用初期化処理 */
private void dram_roll_init(int drag_id ,int mode ,int dram_width ,int dram_height ,short[] dram_list  ,string[] dram_str_list ,short[] dram_icon_list ,int width ,int height ,int list_all_num ,int dsp_max ,int idx ,int select_idx) {
	int i, j;
	// Sets up a one-column roll list. org keeps the count the caller passed before any
	// duplication.
	int org = list_all_num;

	/* 表示最大数より数が少ない場合は参照便利の為に複製する */
	if( list_all_num <= dsp_max ) {
		j = list_all_num;
		while( list_all_num <= dsp_max ) {
			for( i = 0 ; i < j ; i++ ) {
				dram_list[i+list_all_num] = dram_list[i];
				if( dram_str_list != null ) {
					dram_str_list[i+list_all_num] = dram_str_list[i];
				}
				if( dram_icon_list != null ) {
					dram_icon_list[i+list_all_num] = dram_icon_list[i];
				}
			}
			list_all_num += (short)j;
		}
	}

	drag_btn_mode[drag_id] = mode;
	drag_btn_width[drag_id] = width;
	drag_btn_height[drag_id] = height;
	drag_btn_list_all_num[drag_id] = list_all_num;
	/* 一行で表示する列数 */
	
	drag_btn_retu[drag_id] = 1;
	drag_btn_gyo[drag_id] = dsp_max;
	
	// A negative idx counts back from the end of the list after duplication; for example, -1
	// selects the last entry.
	if( idx < 0 ) {
		idx += list_all_num;
	}
	drag_btn_stat[drag_id] = 0;
	drag_btn_idx[drag_id] = idx;	/* ロール用の現在表示中の項目 */
	drag_btn_add_idx[drag_id] = 0;
	
	drag_btn_spdx[drag_id] = 0;
	drag_btn_spdy[drag_id] = 0;
	drag_btn_addx[drag_id] = 0;
	drag_btn_addy[drag_id] = 0;
	drag_btn_hoseix[drag_id] = 0;
	drag_btn_hoseiy[drag_id] = 0;
	drag_btn_hosei_addx[drag_id] = 0;
	drag_btn_hosei_addy[drag_id] = 0;
	
	drag_btn_add_posx[drag_id] = 0;
	drag_btn_add_posy[drag_id] = 0;
	
	/* 選択中表示変数 */
	drag_btn_select_idx[drag_id] = select_idx;
	drag_btn_select_roll_cnt[drag_id] = 0;
	
	/* そのうち変更する表示に関する項目 */
	dram_roll_list[drag_id] = dram_list;
	dram_roll_str_list[drag_id] = dram_str_list;
	dram_roll_icon_list[drag_id] = dram_icon_list;
	
	/* ロール表示用の領域設定 */
	dram_roll_width[drag_id] = dram_width;
	dram_roll_height[drag_id] = dram_height;
	
	/* ロールを移動するかフラグ */
	dram_roll_move_flg[drag_id] = 0;
	// dram_roll_move_flg is set to 1 only when the caller passed exactly one entry.
	if( org == 1 ) {
		dram_roll_move_flg[drag_id] = 1;
	}
}

/// <summary>
/// Makes the touch area the roll's own size, with one key cell per visible row, each one button
/// wide and tall and stacked down the column. The vertical offset starts gyo/2 rows above a centred
/// cell. For example, a height of 300, a button of 60 and gyo 5 give 150-30-120 = 0.
/// </summary>
public void dram_area_set(int drag_id ,int x ,int y ,int x2 ,int y2 ,int wh2 ,int ht2) {
	drag_area_set_sub(drag_id, x, y, dram_roll_width[drag_id], dram_roll_height[drag_id], x2, y2, wh2, ht2
	 ,(dram_roll_width[drag_id]-drag_btn_width[drag_id])/2 ,dram_roll_height[drag_id]/2-drag_btn_height[drag_id]/2-drag_btn_height[drag_id]*(drag_btn_gyo[drag_id]/2)
	 ,drag_btn_gyo[drag_id], 1 ,drag_btn_width[drag_id], drag_btn_height[drag_id], 0, drag_btn_height[drag_id]);
}
}
