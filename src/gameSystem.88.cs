/*
 * Reads each frame's input and turns up to three touches (or, on another branch, mouse button 0)
 * into down, move and up events for pointer slots 0 to 2. onTouchEvent maps screen coordinates
 * into canvas space, picks a slot for each contact and calls onTouchEventSub, which writes events
 * into the ring buffer sys_touch_on_buff and keeps each slot's last position in old_mv_x/old_mv_y,
 * where -1 means the slot is not held. The set_*_touch_pos helpers keep clamped current, first and
 * last positions, which touch_pos_clr resets. game_exec is the frame loop: it skips touch input on
 * frames that not_flip_cnt_ctrl marks as not rendered, then drives sound, keys, a purchase-dialog
 * state machine keyed on kakin_req_flg, and a gameMode startup sequence before the menu runs.
 * Screen sizing around a 960x640 layout and keyboard or controller button mapping come last.
 */
using UnityEngine;

public partial class gameSystem {
	// タッチ処理
	public void onTouchEvent() {
		// loopEndFlg picks the touch path (0) or the mouse path; a pointerIndex of -1 means no
		// slot was found.
		int x, y, n, k_pntID, loopEndFlg = 0, pointerIndex = -1;
		// Positions are cleared first, so touch_pos, first_touch_pos and last_touch_pos read -1
		// unless a contact writes them during this call.
		touch_pos_clr();			// タッチ座標クリア

		flick_end_flg = 0;

		// Android Back
		if (Input.GetKeyDown((KeyCode)KEY_DIR_13)) {
			onKeyEventBack(0);
		// Android Menu
		} else if (Input.GetKeyDown(KeyCode.Menu)) {
			onKeyEventMenu();

		// iCade &アレスデジタルパッド対応
		} else {
			icade_key_event_chk();
		}

		x = y = 0;
		if(loopEndFlg == 0){
			// マルチタッチ処理 ~~~~~~~~~~~~
			int touchCount = Input.touchCount;
			int i;
			// The cap matches the three pointer slots used throughout; later touches are ignored.
			if (touchCount > 3){
				touchCount = 3;
			}
			//
			// ~~ TOUCH BEGAN ~~ 
			//
			for (n = 0; n < Input.touchCount; n++){

				// The same cap applies here because this loop is bounded by the uncapped
				// Input.touchCount.
				if (n >= 3) {
					break;
				}

				Touch touch = Input.GetTouch (n);			// タッチ状態取得
				k_pntID = n;
				// タップ位置取得
				x = (int)(touch.position.x);
				y = (int)(touch.position.y);

				// スクリーン上のタップ座標をキャンバス座標系に変換
				y = (int)(camera.pixelHeight - y);
				
				if(screen_rotate != 0){
					x = (int)(camera.pixelWidth - x);
					y = (int)(camera.pixelHeight - y);
				}

				// Canvas coordinate = (screen - view offset) / view_scale, truncated; e.g. x=500,
				// view_x=20, view_scale=2 gives 240.
				key_newx[n] = (int)( (x - view_x) / view_scale );
				key_newy[n] = (int)( (y - view_y) / view_scale );

				// ofsx/ofsy are the search tolerances passed to getPointerId: 0 and 80 for a
				// moving touch, KEY_DIR_12 on both axes for any other phase.
				int ofsx = 0, ofsy;

				ofsy = 80;

				if (touch.phase != TouchPhase.Moved) {
					ofsx = KEY_DIR_12;
					ofsy = KEY_DIR_12;
				}

				// タッチポインタ固定
				if (gameLibWork.sys_save[KEY_DIR_4] == 0) {
					key_newidx[n] = touch.fingerId;
					if (key_newidx[n] >= 3) {
						key_newidx[n] = -1;
						for (i = 1; (key_newidx[n] == -1) && (i < 3); i++) {
							key_newidx[n] = getPointerId (key_newx[n], key_newy[n],
								ofsx * i, ofsy * i);
						}
					}
					if (key_newidx[n] == -1) {
						key_newidx[n] = 2;
					}
				} else {
						// With the other setting, the slot always comes from getPointerId at the
						// base tolerance and may stay -1.
						key_newidx[n] = getPointerId (key_newx[n], key_newy[n],
						ofsx, ofsy);
				}
			}
			//~~~~~~~~~~~~~
			// タッチ送信 ~
			//~~~~~~~~~~~~~
			for (n = 0; n < touchCount; n++) {
				k_pntID = n;
				Touch touch = Input.GetTouch (n);			// タッチ状態取得
				switch (touch.phase) {
				//========================
				// タッチの始まったとき
				//========================
				case (TouchPhase.Began):		//指が触れた
				case (TouchPhase.Stationary):	//指は動いていないが、触れたまま
					//====================================================================
					// 同時タップは解除されている状態のものを古い状態として受理するように
					//====================================================================
					for (i = 0; i < 3; i++) {
						key_flgp[i] = 0;
					}
					for (i = 0; i < touchCount; i++) {
						x = key_newx[i];
						y = key_newy[i];
						pointerIndex = key_newidx[i];
						if (pointerIndex != -1) {
							key_flgp[i] = 1;
						}
					}
					// sys_key_old_cnt starts at -1 after key_old_posi_work_init, so it is raised
					// to 0 before downs are counted.
					if (sys_key_old_cnt < 0) {
						sys_key_old_cnt = 0;
					}
					for (i = 0; i < 3; i++) {
						// A down (ev 0) goes only to slots whose old_mv_x is -1, so a held
						// Stationary touch does not send repeated downs; each down sent raises
						// sys_key_old_cnt.
						if ((key_flgp[i] != 0) && old_mv_x[key_newidx[i]] == -1) {
							onTouchEventSub (key_newidx[i], key_newx[i],
											key_newy[i], 0);		// タッチ処理
							sys_key_old_cnt++;
						}
					}
					//
					//====================================================================

					if (n < 2) {
						if (gameLibWork.sys_save[KEY_DIR_MENU] != 0) {
							// Particles need sys_save[KEY_DIR_MENU] set and neither interstitial
							// flag active.
							if ((admob_show_interstitial_flg == 0) && (cb_show_interstitial_flg == 0)) {
								Glb.Wk.touch_particle.make_particle (x, y);
							}
						}

						set_touch_pos (key_newidx[n], key_newx[n], key_newy[n]);

						// The first-touch position is stored only on the Began frame, not on
						// Stationary ones.
						if (touch.phase == TouchPhase.Began) {
							set_first_touch_pos (key_newidx[n], key_newx[n], key_newy[n]);
						}
					}

					break;
				//=======================
				// タッチの終わったとき
				//=======================
				case (TouchPhase.Ended):			// 指が画面から離れた
				case (TouchPhase.Canceled):			// システムによりタッチがキャンセルされた
					// The loop below lowers touchCount once per up it sends; the original is saved
					// so the outer loop bound can be put back at the end of this case.
					int old_touch_max = touchCount;
					// When at least as many downs were counted as there are touches, every flag
					// starts at 1, touches that have a slot clear theirs, and the ending touch's
					// slot is set again; ups then go to the flagged slots that are still held.
					if (sys_key_old_cnt >= touchCount) {
						for (i = 0; i < 3; i++) {
							key_flgp[i] = 1;
						}
						for (i = 0; i < touchCount; i++) {
							x = key_newx[i];
							y = key_newy[i];
							pointerIndex = key_newidx[i];
							if (pointerIndex != -1) {
								key_flgp[i] = 0;
							}
						}
						if (key_newidx[k_pntID] != -1) {
							key_flgp[key_newidx[k_pntID]] = 1;
						}
						for (i = 0; i < 3; i++) {
							if ((key_flgp[i] != 0) && key_newidx[i] != -1 &&
									(old_mv_x[key_newidx[i]] != -1 )) {
								// Up events carry the slot's last stored position, not this
								// frame's coordinates.
								onTouchEventSub (key_newidx[i], old_mv_x[key_newidx[i]], old_mv_y[key_newidx[i]],
												1);		// タッチ処理
								touchCount--;
							}
						}
					} else {
						// Otherwise only the ending touch's own slot is released, and only if it
						// is held.
						pointerIndex = key_newidx[k_pntID];
						if ( (pointerIndex != -1) && (old_mv_x[pointerIndex] != -1) ) {
							onTouchEventSub (pointerIndex, old_mv_x[pointerIndex], old_mv_y[pointerIndex],
												1);		// タッチ処理
						}

					}

					set_last_touch_pos (key_newidx[n], key_newx[n], key_newy[n]);

					// Ups sent are subtracted from the count; e.g. 2 touches with one up sent
					// leaves sys_key_old_cnt at 1.
					sys_key_old_cnt = touchCount;
					touchCount = old_touch_max;

					break;
				}

				//========================
				// ドラッグした状態のとき
				//========================
				if (touch.phase == TouchPhase.Moved) {
					// For a Moved touch nothing is excluded below; for any other phase, the touch
					// at index n is skipped.
					k_pntID = -1;
				}
				// This runs after every phase. A held slot gets a move (ev 2) when its position
				// differs from the stored one, or whenever the current touch is Moved;
				// onTouchEventSub then drops moves under 3 units.
				for (i = 0; i < touchCount; i++) {
					if (key_newidx[i] != -1 ) {
						x = key_newx[i];
						y = key_newy[i];
						pointerIndex = key_newidx[i];
						if (i != k_pntID) {
							if (old_mv_x[pointerIndex] != -1 ) {
								if ((old_mv_x[pointerIndex] != x) ||
									(old_mv_y[pointerIndex] != y) ||
									(touch.phase == TouchPhase.Moved) ) {
									onTouchEventSub (pointerIndex, x, y,
														2);	// タッチ処理
									if (i < 2) {
										if (gameLibWork.sys_save[KEY_DIR_MENU] != 0) {
											if ((admob_show_interstitial_flg == 0) &&
											   (cb_show_interstitial_flg == 0)) {
												Glb.Wk.touch_particle.make_particle (x, y);
											}
										}

										set_touch_pos (key_newidx[i], key_newx[i], key_newy[i]);
									}
								}
							}
						}
					}
				}	// for
			}	// for
			//===========================
			// 2本指のタップカウント
			//===========================
			if (Input.touchCount >= 2) {

				Touch touch0 = Input.GetTouch (0);
				Touch touch1 = Input.GetTouch (1);
					
				// The pinch distance uses raw screen positions, not the canvas coordinates above.
				pinch_dist = Vector2.Distance (touch0.position, touch1.position);

				// 9999 is the sentinel for no reference distance yet.
				if (pinch_old_dist != 9999) {
					// 2点の距離が変化した値
					float pinch_brend = pinch_dist - pinch_old_dist;

					//--------------------------------
					//
					// ピンチ判定してない状態のとき
					// 
					//--------------------------------
					if (pinch_flg == 0) {
						// 距離が一定距離になった場合ピンチとして
						// 判定する
						if (pinch_brend < 0) {
							// Before a pinch is recognised, the reference stays fixed (see the
							// update below), so the change builds up from the first two-finger
							// frame; e.g. start 200, then 251 gives 51 > 50, which starts the
							// pinch and clears positions.
							pinch_brend *= -1;
						}
						if (pinch_brend > 50f) {
							pinch_flg = 1;
							touch_pos_clr ();
						}
					} else if (pinch_brend > 3f) {
						// ピンチアウト状態
						pinch_flg = 3;
					} else if (pinch_brend < -3f) {
						// ピンチイン状態
						pinch_flg = 2;
					} else {
						// ピンチしてるけど、指が止まってる状態
						pinch_flg = 1;
					}
				}
					
				//---------------------------
				// 前回の2本指の距離代入処理
				//---------------------------

				if (pinch_flg != 0 || pinch_old_dist == 9999f) {
					pinch_old_dist = pinch_dist;
				}

			} else {
					
				//-----------
				// 初期化
				//-----------
				if (pinch_flg != 0) {
					// Positions are cleared when a pinch ends, not on every frame with fewer than
					// two fingers.
					touch_pos_clr ();
				}
				pinch_flg = 0;
				pinch_old_dist = 9999f;
			}

		} else {
			// WIN32用 簡易マウス処理 ~~~~~~~~~~~
			// タップ位置取得
			if (Input.GetMouseButtonDown (0) || Input.GetMouseButtonUp (0) || Input.GetMouseButton (0)) {
				// Mouse button 0 is handled as one contact at index 0 (num = 1).
				k_pntID = n = 0;
				int num = 1;
				int ofsx = 0, ofsy = 80;
				// On the release frame the button is no longer held, so the KEY_DIR_12 tolerance
				// is used, like a non-moving touch.
				if (!Input.GetMouseButton (0)) {
					ofsx = KEY_DIR_12;
					ofsy = KEY_DIR_12;
				}

				x = (int)Input.mousePosition.x;
				y = (int)Input.mousePosition.y;
				// スクリーン上のタップ座標をキャンバス座標系に変換
				y = (int)(camera.pixelHeight - y);

				if (screen_rotate != 0) {
					x = (int)(camera.pixelWidth - x);
					y = (int)(camera.pixelHeight - y);
				}
				key_newx [n] = (int)((x - view_x) / view_scale);
				key_newy [n] = (int)((y - view_y) / view_scale);
				if (gameLibWork.sys_save[KEY_DIR_4] == 0) {
					// With this setting at 0 the mouse always uses slot 0.
					key_newidx[n] = 0;
					if (key_newidx[n] >= 3) {
						key_newidx[n] = getPointerId (key_newx[n], key_newy[n],
							ofsx, ofsy);
					}
				} else {
					key_newidx[n] = getPointerId (key_newx[n], key_newy[n],
						ofsx, ofsy);
				}

				//~~~~~~~~~~~~~
				// タッチ送信 ~
				//~~~~~~~~~~~~~

				if (Input.GetMouseButtonDown (0) || Input.GetMouseButton (0)) {		// タッチ開始時処理
					for( n = 0; n < 3; n++ ){
						key_flgp[n] = 0;
					}
					int i;
					for (i = 0; i < num; i++) {
						x = key_newx[i];
						y = key_newy[i];
						pointerIndex = key_newidx[i];
						if (pointerIndex != -1) {
							// Unlike the touch path, key_flgp is indexed by slot here.
							key_flgp [pointerIndex] = 1;
						}
					}
					if (sys_key_old_cnt < 0) {
						sys_key_old_cnt = 0;
					}
					for (n = 0; n < 3; n++) {
						if ((key_flgp[n] != 0) && old_mv_x[n] == -1) {
							onTouchEventSub(n, key_newx[n],
								key_newy[n], 0);		// タッチ処理
							sys_key_old_cnt++;
						}
					}
					//
					//====================================================================
					if (gameLibWork.sys_save[KEY_DIR_MENU] != 0) {
						if ((admob_show_interstitial_flg == 0) && (cb_show_interstitial_flg == 0)) {
							Glb.Wk.touch_particle.make_particle (x, y);
						}
					}

					set_touch_pos(key_newidx[0], key_newx[0], key_newy[0]);

					if (Input.GetMouseButtonDown (0)) {
						set_first_touch_pos(key_newidx[0], key_newx[0], key_newy[0]);
					}
				} 
				else if (Input.GetMouseButtonUp (0)) {		// タッチ終了時処理
					int old_touch_max = num;
					// The release logic mirrors the touch Ended case: ups use the stored
					// positions, and num drops per up so sys_key_old_cnt tracks remaining downs.
					if (sys_key_old_cnt >= num) {
						for (n = 0; n < 3; n++) {
							key_flgp[n] = 1;
						}
						for (int i = 0; i < num; i++) {
							pointerIndex = key_newidx[i];
							if (pointerIndex != -1) {
								key_flgp[pointerIndex] = 0;
							}
						}
						if (key_newidx[k_pntID] != -1) {
							key_flgp[key_newidx[k_pntID]] = 1;
						}
						for (n = 0; n < 3; n++) {
							if ((key_flgp [n] != 0) && old_mv_x[n] != -1) {
								onTouchEventSub (n, old_mv_x[n], old_mv_y[n], 1);	// タッチ処理
								num--;
							}
						}
					} else {
						pointerIndex = key_newidx[k_pntID];
						if ( (pointerIndex != -1) && (old_mv_x[pointerIndex] != -1) ) {
							onTouchEventSub (pointerIndex, old_mv_x[pointerIndex], old_mv_y[pointerIndex],
												1);		// タッチ処理
						}

					}


					set_last_touch_pos(key_newidx[0], key_newx[0], key_newy[0]);

					sys_key_old_cnt = num;
					num = old_touch_max;
				}


				//=========================
				// ポインターのリセット
				//=========================
				if (Input.GetMouseButton(0)) {
					// While held, index 0 can receive moves; on the release frame it is excluded.
					k_pntID = -1;
				}
				//=========================

				for (int i = 0; i < num; i++) {
					if(key_newidx[i] != -1){
						x = key_newx[i];
						y = key_newy[i];
						pointerIndex = key_newidx[i];
						if (i != k_pntID) {
							if (old_mv_x[pointerIndex] != -1) {
								if ((old_mv_x[pointerIndex] != x) ||
									(old_mv_y[pointerIndex] != y)) {
									onTouchEventSub (pointerIndex, x, y, 2);	// タッチ処理
								}
							}
						}
						// Pointer 0 updates touch_pos and particles each frame it has a slot,
						// whether or not it moved.
						if(i == 0){
							if (gameLibWork.sys_save[KEY_DIR_MENU] != 0) {
								if ((admob_show_interstitial_flg == 0) && (cb_show_interstitial_flg == 0)) {
									Glb.Wk.touch_particle.make_particle (x, y);
								}
							}
							set_touch_pos(key_newidx[i], key_newx[i], key_newy[i]);
						}
					}
				}
			}
		} // else
	}	// onTouchEvent


	//=========================================
	// 独自タッチデータ取得
	//	@arg idx
	//	 タッチしてるポインター番号
	//	@arg x
	//	 X座標
	//	@arg y
	//	 Y座標
	//	@arg ev
	//	 タッチイベントの状態
	//		0: タッチオン
	//		1: タッチオフ
	//		2: タッチドラッグ
	//=========================================
	public void onTouchEventSub(int idx, int x, int y, int ev){

		// A move whose change is under 3 on both axes returns before anything is stored, so small
		// drift builds up until it passes 3: from old (100,100), (102,101) is dropped and
		// (103,101) is sent.
		if (ev == 2) {
			int ax, ay;

			ax = old_mv_x[idx] - x;
			ay = old_mv_y[idx] - y;
			if (ax < 0) {
				ax *= -1;
			}
			if (ay < 0) {
				ay *= -1;
			}
			if ((ax < 3) && (ay < 3)) {
				return;
			}
		}

		// The raw canvas-space position is stored for later move comparison and for the position
		// an up event reports.
		old_mv_x[idx] = x;
		old_mv_y[idx] = y;

		// For a rotated canvas, calac_key_x/y are computed once (-9999 means not yet) and the
		// point is mirrored inside the touch area; e.g. sys_width 1000, offset 20, width 960 gives
		// calac 20, so x=100 becomes 960-80=880.
		if (canvas_rotate == 180f ) {
			if (calac_key_x == -9999) {
				calac_key_x = sys_width - ( touch_offwidth + touch_screen_width );
				calac_key_y = sys_height - ( touch_offheight + touch_screen_height );
			}
			x = x - calac_key_x;
			y = y - calac_key_y;
			x = touch_screen_width - x;
			y = touch_screen_height - y;
		} else {
			x = x - touch_offwidth;
			y = y - touch_offheight;
		}
		// The final value is divided by canvas_scale and truncated.
		x = (int)(x / canvas_scale);
		y = (int)(y / canvas_scale);

		old_mv_x2[idx] = x;
		old_mv_y2[idx] = y;

		// l is the write position in buffer sys_touch_swap; the counter wraps at SYS_TOUCH_MAX, so
		// the oldest entries are overwritten. It advances for any ev value that gets this far,
		// even if no case writes the entry.
		int l = sys_touch_on_cnt[sys_touch_swap];
		sys_touch_on_cnt[sys_touch_swap]
			= (sys_touch_on_cnt[sys_touch_swap] + 1) % SYS_TOUCH_MAX;

		// Buffer codes differ from ev: a down (ev 0) is stored as 0, a move (ev 2) as 1, and an up
		// (ev 1) as 2.
		switch(ev){
		case 0:	// DOWN		// タッチイベントのタッチオン
			shared_data.touch_sensor_flg = 1;
			sys_touch_on_buff[sys_touch_swap, l, 0]
				= 0;	// タッチオン
			sys_touch_on_buff[sys_touch_swap, l, 1] = x;
			sys_touch_on_buff[sys_touch_swap, l, 2] = y;
			break;
		case 2: // MOVE			// タッチイベントのタッチドラッグ
			sys_touch_on_buff[sys_touch_swap, l, 0]
				= 1; // タッチドラッグ
			sys_touch_on_buff[sys_touch_swap, l, 1] = x;
			sys_touch_on_buff[sys_touch_swap, l, 2] = y;
			break;
		case 1:	// UP		// タッチイベントのタッチオフ
			sys_touch_on_buff[sys_touch_swap, l, 0]
				= 2;	// タッチオフ
			sys_touch_on_buff[sys_touch_swap, l, 1] = x;
			sys_touch_on_buff[sys_touch_swap, l, 2] = y;
			// Resetting the stored positions to -1 marks the slot as released, which onTouchEvent
			// reads as not held.
			old_mv_x[idx] = -1;
			old_mv_y[idx] = -1;
			old_mv_x2[idx] = -1;
			old_mv_y2[idx] = -1;
			break;
		default:
			break;
		}

	}

	/// <summary>
	/// Values are clamped to [0, disp_width] x [0, disp_height], e.g. x=-5 becomes 0; only
	/// touch_pos_clr leaves -1 here.
	/// </summary>
	public void set_touch_pos( int idx, int x, int y)
	{
		touch_pos_x[idx] = x;
		touch_pos_y[idx] = y;

		if (touch_pos_x[idx] < 0) {
			touch_pos_x[idx] = 0;
		} else if (touch_pos_x[idx] > disp_width) {
			touch_pos_x[idx] = disp_width;
		}

		if (touch_pos_y[idx] < 0) {
			touch_pos_y[idx] = 0;
		} else if (touch_pos_y[idx] > disp_height) {
			touch_pos_y[idx] = disp_height;
		}
	}

	/// <summary>
	/// Same clamping for the position where a touch ended.
	/// </summary>
	public void set_last_touch_pos( int idx, int x, int y)
	{
		last_touch_pos_x[idx] = x;
		last_touch_pos_y[idx] = y;

		if (last_touch_pos_x[idx] < 0) {
			last_touch_pos_x[idx] = 0;
		} else if (last_touch_pos_x[idx] > disp_width) {
			last_touch_pos_x[idx] = disp_width;
		}

		if (last_touch_pos_y[idx] < 0) {
			last_touch_pos_y[idx] = 0;
		} else if (last_touch_pos_y[idx] > disp_height) {
			last_touch_pos_y[idx] = disp_height;
		}
	}

	/// <summary>
	/// Same clamping for the position where a touch began.
	/// </summary>
	public void set_first_touch_pos( int idx, int x, int y)
	{
		first_touch_pos_x[idx] = x;
		first_touch_pos_y[idx] = y;

		if (first_touch_pos_x[idx] < 0) {
			first_touch_pos_x[idx] = 0;
		} else if (first_touch_pos_x[idx] > disp_width) {
			first_touch_pos_x[idx] = disp_width;
		}

		if (first_touch_pos_y[idx] < 0) {
			first_touch_pos_y[idx] = 0;
		} else if (first_touch_pos_y[idx] > disp_height) {
			first_touch_pos_y[idx] = disp_height;
		}
	}
	/// <summary>
	/// -1 in all three position pairs means no contact for slots 0 to 2.
	/// </summary>
	public void touch_pos_clr(){

		for (int i = 0; i < 3; i++) {
			touch_pos_x [i] = -1;
			touch_pos_y [i] = -1;

			last_touch_pos_x [i] = -1;
			last_touch_pos_y [i] = -1;

			first_touch_pos_x [i] = -1;
			first_touch_pos_y [i] = -1;
		}
	}

	//=======================
	// 課金処理初期化
	//=======================
	public void priritec_kakin_init()
	{
		// Called once from the gameMode 0 step of game_exec; the value is handed to the binding
		// layer.
		int max = 13000;

		Binding.priritec_point_max_set (max);

	}

	//============================
	// ゲーム実行 メインループ
	//============================
	public void game_exec() {
		// scrollFlg is set only when the movement key area is requested; otherwise key_deg is
		// reset near the end of the frame.
		int n, scrollFlg = 0;

			//==========================
			// タッチ処理
			//==========================
		if (not_render_flg == 0) {
			// Touch input is skipped on frames where not_flip_cnt_ctrl set not_render_flg.
			onTouchEvent ();

			double_touch_ctrl ();
		}

			//==========================
			// 音のドライブ
			//==========================
		Slb.SndDrv.snd_drv_ctrl ();

			//==========================
			// タッチの制御
			//==========================
		sys_touch_ctrl ();

			//======================================
			// Android Back & Menu Key Event
			//======================================
		key_ctrl ();

			//======================================
			// iCade Move Key Event
			//======================================
		icade_key_ctrl ();

			//============================
			// キー入力のリクエスト
			//============================
		sys_key_req (-2, -1, -1, -1, -1, 0, 0);

		// ドラッグエリアをリセット
		drag_area_reset ();

			//==========================
			// 課金処理
			//==========================
		if (kakin_req_flg == 8) {
			if ((GSYS.next_pause_wait == 0) &&
				(GSYS.next_pause_on == 0)) {
					//=====================
					// 課金ダイアログ 実行中
					//=====================
				if (Binding.priritec_point_dialog() != -1) {
					// 処理抜け
					return;
				}
			
					//=========================
					// ポイント追加分を取得
					//=========================
				n = Binding.user_priritec_point_add_get();
				// Once the dialog reports -1, the added points are applied, the banner is hidden
				// if ad removal is owned, the plugin is ended and the state goes back to 0, so the
				// same frame falls through to paint.
				kakin_point_set(gameLibWork, n);
			
					//====================
					// 広告除去要求の状態
					//====================
				if (admob_cancel_item_buy_chk == 1) {
					if (ad_disable_chk()) {		// 広告除去購入
					}
					admob_cancel_item_buy_chk = 0;
				}
					
				if (ad_disable_chk()) {	// 広告除去購入済み
					ad_banner_hide(gameLibWork);
				}
			
				first_exec_flg = 2;		// メモリ解放を行うフラグ
				
				Binding.priritec_plugin_end();
				kakin_req_flg = 0;

			} else {
				// The unchecked cast is needed because 0xff000000 is above int.MaxValue as a
				// literal.
				fillRectRGB (0, 0, screen_width, screen_height, unchecked((int)0xff000000), -1, 1);
				return;
			}
		}
		// paint runs when there is no request or an answer or cancel flag is set; 6 and 7 start
		// the plugin and move to 8, and any other nonzero value ends it.
		if(kakin_req_flg == 0 || kakin_ans_flg != 0 ||
				  kakin_cancel_flg != 0){

			paint(gameLibWork);
	
		}else if (kakin_req_flg == 6) {

			kakin_req_flg = 8;

			// Records that ad removal was not yet owned before the purchase, so state 8 checks for
			// it afterwards.
			if (ad_disable_chk() == false) {
				admob_cancel_item_buy_chk = 1;
			} else {
				admob_cancel_item_buy_chk = 0;
			}

			Binding.priritec_plugin_init();
			Binding.priritec_point_buy();
		}else if (kakin_req_flg == 7) {

			kakin_req_flg = 8;

			admob_cancel_item_buy_chk = 0;

			Binding.priritec_plugin_init();
			Binding.priritec_point_chk();

		}else if (kakin_req_flg != 0) {

			Binding.priritec_plugin_end();
			kakin_req_flg = 0;
		
		}

		//===============================
		// バイブレーション制御
		//===============================
		vib_ctrl();

		voice_play_chk();
		jingle_play_chk();

		// Startup takes one frame per step: 0 initialises, 1 and 2 go to 3, and 3 goes to 4, so
		// the menu branch first runs on the fourth frame.
		switch (gameWork.gameMode) {
		case 0:
			shared_data.sys_window_flg = KEY_DIR_18;
			shared_data.syswindow_key_on_wait = 0;
			shared_data.crack_flg = crack_chk();
			model_name = Binding.model_name_get();

			xplay_ctrl_init();
			notify_ctrl_init();

			priritec_kakin_init();
			gameWork.gameMode = 1;

			break;
		case 1:
		case 2:
			gameWork.gameMode = 3;
			break;
		case 3:
			//=======================================
			// セーブをロードする前に画面の崩れを防ぐ
			//=======================================
			gameLibWork.not_flip_cnt = 2;
			gameWork.gameMode = 4;
			break;
		default:

			//=============================
			// メインメニューの選択画面
			//=============================

			scrollFlg = 0;

			xplay_ctrl();

			int keyKeyID = -1, menuKeyID = -1;

			if (shared_data.key_spr_not_draw == 0) {

				int moveX, moveY, wk;

				if ((shared_data.sys_window_flg & 545) != 0) {
					shared_data.syswindow_key_on_wait = 0;
				}

				// フェードアウト中じゃないとき
				// 一定フレーム分 娘を触れなくする
				if ((gameLibWork.heal_auto_pha == 0) &&
					((shared_data.syswindow_key_on_wait > 0) ||
					 (((shared_data.sys_window_flg & 257) == 0) &&				// 精算メニュー中
					  ((((shared_data.sys_window_flg & KEY_DIR_18) == 0) &&		// ログインメニュー
						(shared_data.precious_menu_flg == 0) &&					// 課金メニュー中
						(shared_data.result_menu_flg == 0) &&					// リザルトメニュー
						((shared_data.sys_window_flg & KEY_DIR_2) != 0)) ||		// キャラ選択中
					   ((shared_data.sys_window_flg & KEY_DIR_ASTER) == 0))))) {	// チュートリアル
						
					// Button position is in the 960x640 layout, shifted by the offsets from
					// set_screen_size; wk is a percentage, and 100 keeps the size unchanged.
					int iphone_ctrl = select_btn_typ_get(gameLibWork);
					if (iphone_ctrl != 0) {
						wk = (int)100;
						moveX = 726 + disp_size_ofs;
						moveY = 448 + screen_ofy;
						sys_key_req(10, moveX, moveY,
							(int)(((get_sys_image_size(0, 0) + KEY_DIR_26) * wk) / 100),
							(int)(((get_sys_image_size(0, 1) + KEY_DIR_26) * wk) / 100), 1,
							2);
					}

					// xplay_ctrl sets sys_save[KEY_DIR_17] when a controller is detected, which
					// hides the on-screen movement area.
					if ((gameLibWork.sys_save[KEY_DIR_14] > 1) && 
						(gameLibWork.sys_save[KEY_DIR_17] == 0)) {

						if (((shared_data.sys_window_flg & KEY_DIR_2) != 0)
								&& (shared_data.syswindow_key_on_wait < KEY_DIR_SC_DN)) {	// ウィンドウ切り返り
							// This only raises the wait counter, to KEY_DIR_SC_DN; it never lowers
							// it.
							shared_data.syswindow_key_on_wait = KEY_DIR_SC_DN;
						}

						wk = (int)100;
						moveX = 172;
						moveY = 127;

						if ((gameLibWork.joy & DEF_KEY_MOVE) == 0) {
							shared_data.key_deg = -1;
						}

						moveX = KEY_DIR_30 + shared_data.key_disp_ofs[0].ofsX - disp_size_ofs;
						moveY = 340 + shared_data.key_disp_ofs[0].ofsY + screen_ofy;

						int moveSiz = 60;

						int sizeX = get_sys_image_size(2, 0);
						int sizeY = get_sys_image_size(2, 1);
						if (gameLibWork.sys_save[KEY_DIR_14] == 3) {
							// In mode 3 the image size is scaled by KEY_ALL_WORK_IDX percent.
							sizeX = sizeX * KEY_ALL_WORK_IDX / 100;
							sizeY = sizeY * KEY_ALL_WORK_IDX / 100;
						}

						scrollFlg = 1;

						sys_key_req_num_tag(0, 6);
						// The hit area is moveSiz larger and centred: for a 100-wide image it is
						// 160 wide and starts 30 to the left.
						sys_key_req(KEY_DIR_MOVE, moveX - moveSiz / 2, moveY - moveSiz / 2,
							sizeX + moveSiz,
							sizeY + moveSiz, 1, 3);

						if (shared_data.key_deg != -1) {

							long[] keyDirTbl = {
								64, 65, 1, 129,
								128, 136,
								8, 72};
							int i, value;
							value = KEY_DIR_26;

							for(i = 0; i < 8;i++){
								if (shared_data.analog_key_dir_flg == keyDirTbl[i])break;
							}
						}

						if (gameLibWork.menu_return[0] == 0) {
							keyKeyID = KEY_DIR_2;
							menuKeyID = 8;
							shared_data.menuKeyChk = _KEY_DIR_SOFT1;
						}
					}

				} else if ((shared_data.sys_window_flg & 1)!=0) {
					sys_key_req(10, -screen_ofx, -screen_ofy, screen_width, screen_height,
						2, 2);
				}

				if (gameLibWork.menu_return [0] == 1) {
					keyKeyID = KEY_DIR_1;
					menuKeyID = 8;
					shared_data.menuKeyChk = _KEY_DIR_SOFT1;
				}
			} else {
				menuKeyID = 8;
				shared_data.menuKeyChk = _KEY_DIR_SOFT1;
			}

			// Bits 913 are cleared every menu frame, so those window flags must be set again each
			// frame.
			shared_data.sys_window_flg &= ~913;

			if (shared_data.syswindow_key_on_wait > 0) {
				shared_data.syswindow_key_on_wait--;
			}

			break;
		} // end switch(gameMode)



	
			//====================================
			// SNSを使用
			//====================================
		notify_ctrl();

		if (scrollFlg == 0) {
			// Without a movement area this frame, the direction reading is discarded.
			shared_data.key_deg = -1;	// 十字キー取得リセット
		}

		//=======================================
		// 何も入力されてない場合は処理を行わない
		// 根本的な解決にはなっていない
		// 実行した結果 key_off_stop_cnt == 0になったので
		// 実行してください
		//=======================================
		if (shared_data.key_off_stop_cnt > 0) {
			// The -3 request is made only once key_off_stop_cnt has counted down to 0.
			shared_data.key_off_stop_cnt--;
		} else {
			sys_key_req(-3, -1, -1, -1, -1, 0, 0);
		}
		
			//==================================
			// キーの終了処理
			//==================================
		sys_key_ctrl_end();

		drag_area_clr();

	}	// game_exec

	//====================================
	// not_flip_cnt 各種制御
	//		paint実行中にセットされた場合は
	//		ungent_paint()を実行するため.
	//====================================
	public void not_flip_cnt_ctrl() {

		not_render_flg = 0;

		// Example: not_flip_cnt 2 gives not_flip_cnt_w 3, then three calls with not_render_flg 1
		// as it counts to 0, and 0 on the fourth call.
		if (gameLibWork.not_flip_cnt > 0) {
			gameLibWork.not_flip_cnt_w = (short)(gameLibWork.not_flip_cnt + 1);
			gameLibWork.not_flip_cnt = 0;
		}

		if (gameLibWork.not_flip_cnt_w > 0) {
			gameLibWork.not_flip_cnt_w--;
			not_render_flg = 1;
		}
	}


	//=================================
	// 前回の座標取得データを初期化
	//=================================
	private void key_old_posi_work_init() {
		int i;

		for (i = 0; i < 3; i++) {
			// -1 marks every slot as not held; the -1 in sys_key_old_cnt is raised to 0 by
			// onTouchEvent.
			old_mv_x[i] = old_mv_y[i] = -1;
		}

		old_ev_time = 0;
		sys_key_old_cnt = -1;

		last_mv_y = last_mv_x = -1;
		last_mv_timer = 0;
	}

	//=======================================
	// リリースフラグの初期化
	//=======================================
	private void obj_del_flg_ini() {
		int i;

		for (i = 0; i < KEY_DIR_21; i++) {
			cobj_data_del_flg[i] = false;
		}

		for (i = 0; i < 200; i++) {
			cobj_tex_del_flg[i] = false;
		}

		GSYS.btl_release_tex_flg = false;
		GSYS.btl_release_tex_flg2 = false;
		GSYS.game_btl_flg = false;

	}

	//============================
	// ゲームのBackキー取得値の初期化
	//		強制終了対策
	//============================
	public void game_sys_init() {
		// Resets back-key, menu-key, camera and pointer state before the key system and menus are
		// set up; pinch_old_dist is left for onTouchEvent to reset when fewer than two fingers
		// touch.
		backKeyTrg = backKeyChk = 0;
		backKeyPadFlg = backKeyOnFlg = 0;
		
		touch_time = 0;
		req_efe_idx = 0;
		cam_shake_time = 0;
		cam_shake_set_id = -1;
		cam_shake_flg = false;
		cam_flush_flg[0] = false;
		cam_flush_flg[1] = false;
		cam_flush_flg[2] = false;

		menuKeyTrg = 0;
		shared_data.menuKeyChk = 0;

		key_old_posi_work_init();			// ポインター用の変数初期化

		sys_key_init(640, 960);
		sys_key_req_init();

		// リリースフラグの初期化
		obj_del_flg_ini();

		gameLibWork.vib_cnt = 0;

		sjis_tbl_set();

		appCanvas(gameLibWork);

		menu_init();

		pinch_flg = 0;
	}


	//===================
	// バイブレーション
	//===================
	public void vib_ctrl() {
		if (gameLibWork.vib_cnt > 0) {
			// One vibrate call per frame while vib_cnt is positive, so a count of N gives N frames
			// in a row.
			Handheld.Vibrate ();
			gameLibWork.vib_cnt--;
		}
	}

	//============================
	// スクリーンサイズ 設定
	//============================
	private void set_screen_size(){

		screen_width = (int)(960);
		screen_height = (int)(640);

		screen_ofx = 0;
		screen_ofy = 0;

		screen_rotate = (int)(0);

		disp_size_ofs = 0;

		set_draw_ofs(0f, 0f);

		//===============================================
		// メインカメラの大きさを取得
		//===============================================
		float wid = Glb.Wk.main_camear.pixelWidth;
		float hei = Glb.Wk.main_camear.pixelHeight;

		//===============================================
		// スクリーンサイズ取得
		//===============================================
		// 高さ判定の場合
		float calc = wid / hei;
		// Width needed at height 640. For a 1920x1080 camera: 1137.7 ≥ 960, so width is 1137 and
		// screen_ofx is 88. For 1024x768: 853 < 960, so height is 720 and screen_ofy is 40.
		float calcWid = (float)(640f * calc);
		if (calcWid < 960f) {
			float calcHei = 960f / calc;

			screen_width = 960;
			screen_height = (int)calcHei;

			screen_ofy = (int)((screen_height - 640) / 2);
			set_draw_ofs(0f, screen_ofy);

		} else {
			screen_width = (int)calcWid;
			screen_height = 640;

			screen_ofx = (int)((screen_width - 960) / 2);

			disp_size_ofs = screen_ofx;

			set_draw_ofs(screen_ofx, 0f);
		}
	}

	//=====================================
	// 端末に保存しているユーザー情報を取得
	//=====================================
	public int auto_sign_in_chk()
	{
		int userkbn = 0;
		if (data_idx_load(gameLibWork, gameLibWork.any_buff, 0, SYS_KEY_BUTTON_ON) > 0) {
			// Returns element 66 of the loaded buffer when the load returns a positive value,
			// otherwise 0.
			userkbn = gameLibWork.any_buff[66];
		}

		return userkbn;
	}

	private void xplay_ctrl_init() {
		xplay_flg = xplay_chk();
		// A counter of 0 makes the first xplay_ctrl call check at once.
		xplay_chk_cnt = 0;
	}

	//====================================
	// xboxコントローラー用の制御
	//====================================
	private void xplay_ctrl() {

		// With controller support, xplay_key_chk runs once every KEY_DIR_16+1 frames; the result
		// sets sys_save[KEY_DIR_17] and icade_btn_on_cnt. Without it, the flag follows
		// icade_btn_on_cnt > 0.
		if (xplay_flg != 0) {
			if (xplay_chk_cnt == 0) {
				int xbox_key_chk = xplay_key_chk ();
				if (xbox_key_chk != 0) {
					if (gameLibWork.sys_save [KEY_DIR_17] == 0) {
						gameLibWork.sys_save [KEY_DIR_17] = 1;
					}
					icade_btn_on_cnt = 99999;
				} else {
					if (gameLibWork.sys_save [KEY_DIR_17] != 0) {
						gameLibWork.sys_save [KEY_DIR_17] = 0;
					}
					icade_btn_on_cnt = 0;
				}
				xplay_chk_cnt = KEY_DIR_16;
			} else {
				xplay_chk_cnt--;
			}
		} else {
			if (icade_btn_on_cnt > 0) {
				if (gameLibWork.sys_save [KEY_DIR_17] == 0) {
					gameLibWork.sys_save [KEY_DIR_17] = 1;
				}
			} else {
				if (gameLibWork.sys_save [KEY_DIR_17] != 0) {
					gameLibWork.sys_save [KEY_DIR_17] = 0;
				}
			}
		}

	}


	private bool xplay_key_down_chk( KeyCode keycode ) {
		bool chk_key = false;

		// True only on the frame the key goes down.
		chk_key = Input.GetKeyDown (keycode);

		return chk_key;
	}

	/*	デフォルト設定

		DpadX - left, right
		DpadY - down, up
		A - button 0
		B - button 1
		X - button 2
		Y - button 3
		LB - button 4
		RB - button 5
		Back - button 6
		Start - button 7
		LT - axis 3(-) / 3(+)
		RT - axis 3(-) / 3(+)
	*/

	private int iphone_game_controller_ctrl()
	{
		return -1;
	}

	//====================
	// デバイス名取得 
	//====================
	private string GetPlatformPrefix() {
		// The Android prefix is joined to axis and button names in Input_GetButton; null selects
		// its keyboard mapping. Other platforms also return null but store the platform name once
		// in ama_key_str_back.
		switch(Application.platform){
		case RuntimePlatform.Android:
			return "Android";
		case RuntimePlatform.OSXEditor:
		case RuntimePlatform.WindowsPlayer:
		case RuntimePlatform.WindowsWebPlayer:
		case RuntimePlatform.WindowsEditor:
			return null;
		default:
			{ 
				if( ama_key_str_back == null ){
					ama_key_str_back = string.Empty + Application.platform;
				}
				return null;
			}
		}	// switch

	}
	//======================================
	// 使用中のデバイスのキーを取得
	//	@arg	"no"
	//	DpadXが0
	//	DpadYが1
	//	A button 0
	//	B button 1
	//	X button 2
	//	Y button 3
	//	LB button 4
	//	RB button 5
	//	Back button 6
	//	(For gamepads) Xbox button, (for remotes and keyboards) Menu button 7
	//	Start button 8
	//	LT axis 3(-) / 3(+)
	//	RT axis 3(-) / 3(+)
	//======================================
	private bool Input_GetButton(int no) {
		//=====================================
		// 各デバイス別 判定
		//=====================================
		if (ama_key_str == null) {
			// A null result is not cached as found, so on keyboard platforms GetPlatformPrefix is
			// called each time.
			ama_key_str = GetPlatformPrefix ();
		}
		// エディット
		if (ama_key_str == null) {

				// 上
			if (no == 0) {
				if (Input.GetKey (KeyCode.UpArrow)) {
					return true;
				}
				return false;
				// 下
			} else if (no == 1) {
				if (Input.GetKey (KeyCode.DownArrow)) {
					return true;
				}
				return false;
				// 右
			} else if (no == 2) {
				if (Input.GetKey (KeyCode.RightArrow)) {
					return true;
				}
				return false;
				// 左
			} else if (no == 3) {
				if (Input.GetKey (KeyCode.LeftArrow)) {
					return true;
				}
				return false;
				
			} else if (no == 4) {
				if (Input.GetKey (KeyCode.A)) {
					return true;
				}
				return false;
				
			} else if (no == 5) {
				if (Input.GetKey (KeyCode.B)) {
					return true;
				}
				return false;
				
			} else if (no == 6) {
				if (Input.GetKey ((KeyCode)KEY_ALL_WORK_IDX)) {
					return true;
				}
				return false;
				
			} else if (no == 7) {
				if (Input.GetKey (KeyCode.Y)) {
					return true;
				}
				return false;

			} else if (no == 8) {
				if (Input.GetKey (KeyCode.R)) {
					return true;
				}
				return false;

			} else if (no == 9) {
				if (Input.GetKey (KeyCode.L)) {
					return true;
				}
				return false;

			} else if (no == 10) {
				if (Input.GetKey (KeyCode.P)) {
					return true;
				}
				return false;

			} else if (no == 11) {
				if (Input.GetKey (KeyCode.M)) {
					return true;
				}
				return false;
			
			} else if (no == 12) {
				if (Input.GetKey (KeyCode.H)) {
					return true;
				}
				return false;
			
			}
			return false;
		}

		// ボタン押下チェック（単押しする場合はここのクリアタイムを見直ししてください
		if (sys_key_clr_time > 0) {
			return false;
		}

		// Codes 4 and up read named buttons; 10 is read as an axis, true when |value| ≥ 0.2 (e.g.
		// -0.25 gives 25); 11 is always false on this path.
		if (no >= 4) {

			if (no != 11 && no != 10) {
				if (Input.GetButton (ama_key_str + ama_key [no])) {
					return true;
				}
			} else {
				if (no == 10) {
					float val = Input.GetAxisRaw (ama_key_str + ama_key [no]);
					if (val < 0f) {
						val *= -1;
					}
					val = (val * 100f);
					if (val >= 20f) {
						return true;
					}
				}
			}

			return false;
		}

		// Codes 0 to 3 use the sign of the DpadY and DpadX axes: positive Y is up, positive X is
		// right.
		float getAxisValXDpad = Input.GetAxisRaw (ama_key_str + "DpadX");
		float getAxisValYDpad = Input.GetAxisRaw (ama_key_str + "DpadY");


		// 上下左右の場合
		// 上
		if (no == 0) {
			if (getAxisValYDpad > 0f) {
				return true;
			}
			return false;
		// 下
		} else if (no == 1) {
			if (getAxisValYDpad < 0f) {
				return true;
			}
			return false;
		// 右
		} else if (no == 2) {
			if (getAxisValXDpad > 0f) {
				return true;
			}
			return false;
		// 左
		} else if (no == 3) {
			if (getAxisValXDpad < 0f) {
				return true;
			}
			return false;
		}

		return false;
	}
}
