/*
 * Turns touches and pad input into the joy key bitmask. Each frame, sys_key_req with key -2 opens
 * registration, each on-screen button is then registered with its rectangle and handler kind, and
 * key -3 closes it, freeing slots whose number column has become -1. Touch down, move and up
 * hit-test the registered rectangles, set or clear the pressed flag, call the kind's handler and
 * rebuild the held mask in the buffer half chosen by sys_key_buff_idx. sys_key_buff_idx_chg hands
 * that half to sys_key_ctrl, which returns held keys plus keys released over their button, while
 * queued forced keys replace the direction bits of joy.
 */
using System;
using UnityEngine;

public partial class gameSystem {
	// 補正ありのボタンは、どのボタンにも当たらなかったタッチをこの幅だけ外まで拾う
	const int SYS_KEY_HOSEI_SIZE = 15;

	//=================================
	// キーシステム初期化
	//	hi, wi : タッチ座標系の高さ・幅 (960x640)
	//=================================
	public void sys_key_init(int hi, int wi)
	{
		sys_width = screen_width;
		sys_height = screen_height;
		touch_screen_width = wi;
		touch_screen_height = hi;
		// タッチ座標を 960x640 の座標系にする
		touch_offwidth = screen_ofx;
		touch_offheight = screen_ofy;
		canvas_scale = 1;

		sys_key_work_init();
		dim_key_work_init();
		check_dim_key_init();
		drag_area_init();
	}

	public void sys_key_req_init()
	{
		sys_key_req_num = -2;		// 番号なし (-1 は空き枠)
		sys_key_req_tag = 0;
		dim_key_flg = 0;
		tag_typ_flg = 0;
	}

	public void sys_key_work_init()
	{
		key_buf_clear();
		dim_key_reset();
	}

	public void touch_ctrl_init()
	{
		int i;
		sys_touch_swap = sys_touch_now_idx = 0;
		for( i = 0; i < 2; i++ )
		{
			sys_touch_on_cnt[i] = 0;
			sys_touch_off_cnt[i] = 0;
		}
		touch_pos_clr();
		calac_key_x = calac_key_y = -9999;
		pinch_flg = 0;
		// pinch_flg 0 lets sys_key_ctrl read buttons normally; while it is nonzero every button is
		// released each call.
		pinch_old_dist = 9999f;
	}

	//=================================
	// ボタン登録
	//	key : joy のビット番号 (-2 フレーム開始, -3 フレーム確定)
	//	a6  : 1 通常, 2 ダイアログの全面タップ
	//	a7  : 1 メニュー, 2 通常, 3 アナログパッド
	//=================================
	public void sys_key_req(int key, int x, int y, int w, int h, int a6, int a7)
	{
		int i, idx = -1, type;

		// Frame start: counts down the registration wait, applies queued forced keys to joy, and
		// clears the number and tag before this frame's first request.
		if( key == -2 )
		{
			if( shared_data.sys_key_req_wait > 0 )
			{
				shared_data.sys_key_req_wait--;
			}
			spc_key_joy_set( gameLibWork );
			sys_key_req_num = -2;
			sys_key_req_tag = 0;
			return;
		}
		if( key == -3 )
		{
			// 今回登録されなかったボタンを外す
			sys_key_time_chk();
			// sys_key_free also clears the pressed flag, so a button dropped while held drops out
			// of the mask rebuilt below.
			for( i = 0; i < KEY_ALL_WORK_IDX; i++ )
			{
				if( sys_button_key[i,KEY_DIR_SC_UP] == -1 )
				{
					sys_key_free( i );
				}
			}
			sys_key_on_buff_set();
			return;
		}

		// 待ちの間はボタンを置かない
		if( shared_data.sys_key_req_wait > 0 )
		{
			sys_key_req_num = -2;
			sys_key_req_tag = 0;
			return;
		}

		// 全面タップは種類 5 (sys_key_chk, sys_key_resize)
		type = sys_key_req_tag;
		if( a6 == 2 )
		{
			type = 5;
		}

		// 前のフレームから続くボタンは同じ枠を使う
		for( i = 0; i < KEY_ALL_WORK_IDX; i++ )
		{
			// A slot registered earlier in this same frame still has life 2, so a second request
			// for the same key takes another slot instead of overwriting it.
			if( sys_button_key[i,KEY_DIR_SC_UP] != -1 && sys_button_key[i,14] < 2 &&
				sys_button_key[i,11] == key && sys_button_key[i,KEY_DIR_SC_UP] == sys_key_req_num &&
				sys_button_key[i,KEY_DIR_SC_DN] == type )
			{
				idx = i;
				break;
			}
		}
		// Reusing a slot skips sys_key_free, so a button held across frames keeps its pressed
		// flag, pointer and move history.
		if( idx == -1 )
		{
			// 空き枠: キー番号の枠、なければ KEY_DIR_MAX から。全面タップは最後尾から
			if( type != 5 && key < KEY_DIR_MAX && sys_button_key[key,KEY_DIR_SC_UP] == -1 )
			{
				// Example: key 3 with slot 3 free takes slot 3; if slot 3 is busy it takes the
				// lowest free slot from KEY_DIR_MAX up.
				idx = key;
			}
			else if( type == 5 )
			{
				// Full-screen taps fill from the top slot downward, so they come after normal
				// buttons in the ascending order sys_key_button_on scans and are skipped once a
				// button was hit.
				for( i = KEY_ALL_WORK_IDX - 1; i >= KEY_DIR_MAX && idx == -1; i-- )
				{
					if( sys_button_key[i,KEY_DIR_SC_UP] == -1 ) idx = i;
				}
			}
			else
			{
				for( i = KEY_DIR_MAX; i < KEY_ALL_WORK_IDX && idx == -1; i++ )
				{
					if( sys_button_key[i,KEY_DIR_SC_UP] == -1 ) idx = i;
				}
			}
			// With no free slot the request is dropped, and the number and tag are still cleared
			// as after a normal registration.
			if( idx == -1 )
			{
				sys_key_req_num = -2;
				sys_key_req_tag = 0;
				return;
			}
			// A new slot is wiped first so no pressed flag or move history from an earlier button
			// carries into it.
			sys_key_free( idx );
		}

		// Columns 0-3 are the hit rectangle and 4-7 the reference rectangle; both start equal.
		sys_button_key[idx,0] = sys_button_key[idx,4] = x;
		sys_button_key[idx,1] = sys_button_key[idx,5] = y;
		sys_button_key[idx,2] = sys_button_key[idx,6] = w;
		sys_button_key[idx,3] = sys_button_key[idx,7] = h;
		if( a7 == 3 )
		{
			// アナログパッドの基準はパッドの中心点 (幅高さ 0)。
			// key_on_proc_ana の X - DISP_WIDTH + (WIDTH + DISP_WIDTH) / 2 がパッドの中心になる
			sys_button_key[idx,4] = x + w / 2;
			sys_button_key[idx,5] = y + h / 2;
			sys_button_key[idx,6] = 0;
			sys_button_key[idx,7] = 0;
		}
		// A nonzero margin flag lets sys_key_button_on try this button again with
		// SYS_KEY_HOSEI_SIZE pixels of slack when the exact pass hit nothing.
		sys_button_key[idx,9] = gameLibWork.sys_key_req_hosei_flg;
		sys_button_key[idx,11] = key;
		sys_button_key[idx,KEY_DIR_SC_UP] = sys_key_req_num;
		sys_button_key[idx,KEY_DIR_SC_DN] = type;
		sys_button_key[idx,14] = 2;		// 次の確定まで残り、その次の確定で外れる
		// a7 picks the handler that sys_key_proc_call runs for this slot.
		sys_key_proc[idx] = a7;
		sys_key_draw_proc[idx] = a6;

		sys_key_req_num = -2;
		sys_key_req_tag = 0;
	}

	void sys_key_free( int idx )
	{
		int j;
		// Every column becomes -1, marking the slot free, then the pressed, margin and life
		// columns are set to 0.
		for( j = 0; j < 15; j++ )
		{
			sys_button_key[idx,j] = -1;
		}
		sys_button_key[idx,8] = 0;
		sys_button_key[idx,9] = 0;
		sys_button_key[idx,14] = 0;
		for( j = 0; j < 3; j++ )
		{
			sys_button_set_move[idx,j,0] = sys_button_set_move[idx,j,1] = -1;
		}
		sys_key_proc[idx] = 0;
		sys_key_draw_proc[idx] = 0;
	}

	bool sys_key_area_chk( int idx, int x, int y, int ofs )
	{
		// Half-open test with ofs pixels added on every side: with x 100, width 50 and ofs 15, x
		// from 85 up to 164 hits.
		return ( x >= sys_button_key[idx,0] - ofs && x < sys_button_key[idx,0] + sys_button_key[idx,2] + ofs &&
				 y >= sys_button_key[idx,1] - ofs && y < sys_button_key[idx,1] + sys_button_key[idx,3] + ofs );
	}

	void sys_key_proc_call( int idx, int mode )
	{
		// Kinds other than 1-3, such as 0 in a free slot, run no handler.
		switch( sys_key_proc[idx] )
		{
		case 1:
			key_on_proc_menu( idx, mode );
			break;
		case 2:
			key_on_proc( idx, mode );
			break;
		case 3:
			key_on_proc_ana( idx, mode );
			break;
		}
	}

	// 押されているボタンのビット (アナログパッドは方向を analog_key_dir_flg で返すので除く)
	void sys_key_on_buff_set()
	{
		// The mask is rebuilt from scratch, so it holds exactly the held non-pad buttons; buttons
		// with keys 0 and 6 held give 0x41, and off is its complement.
		int i, idx = (int)sys_key_buff_idx;
		long on = 0;
		for( i = 0; i < KEY_ALL_WORK_IDX; i++ )
		{
			if( sys_button_key[i,KEY_DIR_SC_UP] != -1 && sys_button_key[i,8] != 0 && sys_key_proc[i] != 3 )
			{
				on |= 1L << (int)sys_button_key[i,11];
			}
		}
		sys_on_key_buff[idx] = on;
		sys_off_key_buff[idx] = ~on;
	}

	// 位置 x, y にいるポインター
	int sys_key_ptr_get( int x, int y )
	{
		int i;
		for( i = 0; i < 3; i++ )
		{
			// Pointers are told apart by their last position: the first in-use pointer whose
			// old_mv_x2/y2 equals the point wins, else -1.
			if( old_mv_x[i] != -1 && old_mv_x2[i] == x && old_mv_y2[i] == y ) return i;
		}
		return -1;
	}

	//=================================
	// タッチオン (sys_key_chk と同じ当たり判定)
	//=================================
	public void sys_key_button_on(int x, int y, int mode)
	{
		int i, pass, dlg = 0, ptr = sys_key_ptr_get( x, y );

		// Pass 0 tests exact rectangles; pass 1 runs only if nothing was hit and tests margin
		// buttons alone with SYS_KEY_HOSEI_SIZE slack. One touch can press several overlapping
		// buttons.
		for( pass = 0; pass < 2 && dlg == 0; pass++ )
		{
			for( i = 0; i < KEY_ALL_WORK_IDX; i++ )
			{
				if( sys_button_key[i,KEY_DIR_SC_UP] == -1 ) continue;
				if( pass == 1 && sys_button_key[i,9] == 0 ) continue;
				if( !sys_key_area_chk( i, x, y, pass * SYS_KEY_HOSEI_SIZE ) ) continue;
				// ボタンに当たった後の全面タップは取らない
				if( dlg > 0 && sys_button_key[i,KEY_DIR_SC_DN] == 5 ) break;

				sys_button_key[i,8] = 1;
				sys_button_key[i,10] = ptr;
				// All three move records start at the touch point, so a release at the same point
				// without moving still matches the button.
				sys_button_set_move[i,0,0] = sys_button_set_move[i,1,0] = sys_button_set_move[i,2,0] = x;
				sys_button_set_move[i,0,1] = sys_button_set_move[i,1,1] = sys_button_set_move[i,2,1] = y;
				sys_key_proc_call( i, KEY_EVENT_ON_DOWN );
				dlg++;
			}
		}
		sys_key_on_buff_set();
	}

	//=================================
	// タッチドラッグ
	//=================================
	public void sys_key_button_move(int x, int y, int mode)
	{
		int i, ptr = sys_key_ptr_get( x, y );

		// A move that matches no known pointer changes nothing, not even the mask.
		if( ptr == -1 ) return;
		for( i = 0; i < KEY_ALL_WORK_IDX; i++ )
		{
			// Only buttons pressed by this same pointer follow the drag.
			if( sys_button_key[i,KEY_DIR_SC_UP] != -1 && sys_button_key[i,8] != 0 && sys_button_key[i,10] == ptr )
			{
				// Index 1 takes every new point, inside or outside, because sys_key_button_off
				// finds the button by it.
				sys_button_set_move[i,1,0] = x;
				sys_button_set_move[i,1,1] = y;
				if( sys_key_area_chk( i, x, y, (sys_button_key[i,9] != 0) ? SYS_KEY_HOSEI_SIZE : 0 ) )
				{
					// Index 2 keeps the last point that was on the button.
					sys_button_set_move[i,2,0] = x;
					sys_button_set_move[i,2,1] = y;
					sys_key_proc_call( i, KEY_EVENT_ON_ALL_DOWN );
				}
				else
				{
					sys_key_proc_call( i, KEY_EVENT_ON_MOVE );
					// ボタンの外へ出たら押下を取り消す (パッドは指が戻るまで待つ)
					if( sys_key_proc[i] != 3 )
					{
						sys_button_key[i,8] = 0;
					}
				}
			}
		}
		sys_key_on_buff_set();
	}

	//=================================
	// タッチオフ: ボタン上で離したキーを up_sys_key_buff へ
	//=================================
	public void sys_key_button_off(int x, int y, int mode)
	{
		int i, idx = (int)sys_key_buff_idx;

		for( i = 0; i < KEY_ALL_WORK_IDX; i++ )
		{
			// The button is matched by the point its pointer last reported, so the release must
			// come at that point.
			if( sys_button_key[i,KEY_DIR_SC_UP] != -1 && sys_button_key[i,8] != 0 &&
				sys_button_set_move[i,1,0] == x && sys_button_set_move[i,1,1] == y )
			{
				sys_button_key[i,8] = 0;
				// Releasing over the button, margin included for margin buttons, sets its bit in
				// up_sys_key_buff; releasing outside, or on the analog pad, only runs the up
				// handler.
				if( sys_key_proc[i] != 3 &&
					sys_key_area_chk( i, x, y, (sys_button_key[i,9] != 0) ? SYS_KEY_HOSEI_SIZE : 0 ) )
				{
					up_sys_key_buff[idx] |= 1L << (int)sys_button_key[i,11];
				}
				sys_key_proc_call( i, KEY_EVENT_ON_UP );
			}
		}
		sys_key_on_buff_set();
	}

	// キー送り先切り替え: 今回読むバッファーを返し、以後のタッチは反対側へ
	public int sys_key_buff_idx_chg()
	{
		// Example: with index 0, touches so far wrote half 0; its held and off masks are copied to
		// half 1, half 1's released keys are cleared, and 0 is returned for reading while new
		// touches go to half 1.
		int idx = (int)sys_key_buff_idx;
		int nxt = idx ^ 1;

		sys_on_key_buff[nxt] = sys_on_key_buff[idx];
		sys_off_key_buff[nxt] = sys_off_key_buff[idx];
		up_sys_key_buff[nxt] = 0;
		sys_key_buff_idx = nxt;
		return idx;
	}

	// アナログパッドが登録されていれば 1
	public int chk_key_req_ana()
	{
		int i;
		for( i = 0; i < KEY_ALL_WORK_IDX; i++ )
		{
			if( sys_button_key[i,KEY_DIR_SC_UP] != -1 && sys_key_proc[i] == 3 )
			{
				return 1;
			}
		}
		return 0;
	}

	//=================================
	// 押しているキーと、ボタン上で離したキー (upkey) を返す
	// 離したキーも返り値に含める (_key_make: joyTrg = upkey & joy)
	// ピンチ中は -1 (全ボタンを離して入力なし)
	//=================================
	public long sys_key_ctrl(int idx, out long upkey)
	{
		int i;
		long key;

		// During a pinch every held button gets its up handler and both halves are zeroed with off
		// set to all bits, so no key stays held; -1 is returned with no released keys.
		if( pinch_flg != 0 )
		{
			for( i = 0; i < KEY_ALL_WORK_IDX; i++ )
			{
				if( sys_button_key[i,KEY_DIR_SC_UP] != -1 && sys_button_key[i,8] != 0 )
				{
					sys_button_key[i,8] = 0;
					sys_key_proc_call( i, KEY_EVENT_ON_UP );
				}
			}
			for( i = 0; i < 2; i++ )
			{
				sys_on_key_buff[i] = 0;
				sys_off_key_buff[i] = -1;
				up_sys_key_buff[i] = 0;
				last_sys_key_buff[i] = 0;
			}
			upkey = 0;
			return -1;
		}

		// Released keys are taken here, so each is reported once. Example: held 0x01 and released
		// 0x40 return 0x41 with upkey 0x40.
		key = sys_on_key_buff[idx];
		upkey = up_sys_key_buff[idx];
		up_sys_key_buff[idx] = 0;
		last_sys_key_buff[idx] = key;
		return key | upkey;
	}

	public void sys_key_ctrl_end()
	{
		// Must run after this frame's Input_GetButtonDown/Up checks, since it overwrites the
		// previous state they compare against.
		int i;
		// Input_GetButtonDown/Up 用に今フレームの状態を残す
		for( i = 0; i < input_button_old.Length; i++ )
		{
			input_button_old[i] = Input_GetButton( i );
		}
	}

	private bool Input_GetButtonDown(int no) {
		return Input_GetButton( no ) && !input_button_old[no];
	}

	private bool Input_GetButtonUp(int no) {
		return !Input_GetButton( no ) && input_button_old[no];
	}

	// アナログスティック (キーボードでは 0)
	private float get_ana_key_x() {
		// While GetPlatformPrefix returns null it is tried again on each call and the axis reads
		// 0.
		if (ama_key_str == null) {
			ama_key_str = GetPlatformPrefix ();
		}
		if (ama_key_str == null) {
			return 0f;
		}
		return Input.GetAxisRaw (ama_key_str + "AxisX");
	}

	private float get_ana_key_y() {
		if (ama_key_str == null) {
			ama_key_str = GetPlatformPrefix ();
		}
		if (ama_key_str == null) {
			return 0f;
		}
		return Input.GetAxisRaw (ama_key_str + "AxisY");
	}

	//=================================
	// 方向キー → 向き
	//	0 右 1 上 2 左 3 下 4 右上 5 左上 6 左下 7 右下, -1 なし
	//=================================
	public int key_vect_get(long key)
	{
		// After masking with DEF_KEY_MOVE only bits 1 (up), 8 (down), 64 (right) and 128 (left)
		// are tested. Diagonals come first, so 128|1 gives 5; left plus right gives 2 since 128 is
		// checked before 64.
		key &= DEF_KEY_MOVE;
		if( (key & 128) != 0 && (key & 1) != 0 ) return 5;
		if( (key & 128) != 0 && (key & 8) != 0 ) return 6;
		if( (key & 64) != 0 && (key & 1) != 0 ) return 4;
		if( (key & 64) != 0 && (key & 8) != 0 ) return 7;
		if( (key & 128) != 0 ) return 2;
		if( (key & 64) != 0 ) return 0;
		if( (key & 1) != 0 ) return 1;
		if( (key & 8) != 0 ) return 3;
		return -1;
	}

	//=================================
	// 強制移動キー
	//	mode 1 : key を frames フレーム押したことにする (順に積む)
	//	mode 2 : 先行入力 (joy_memo) を消す
	//	mode 4 : 今の強制キーを取り消す
	//=================================
	public void spc_key_set(GameLib app, long key, int frames, int mode)
	{
		int n;
		switch( mode )
		{
		case 1:
			n = app.spc_key_on;
			// Nothing is queued when key is 0, frames is 0 or less, or all eight rows are in use.
			if( key == 0 || frames <= 0 || n >= spc_key_buff.Length ) break;
			// Entries go on at the tail; only row 0 is applied, so later entries wait their turn.
			spc_key_buff[n][0] = key;
			spc_key_buff[n][1] = frames;
			spc_key_buff[n][2] = mode;
			app.spc_key_on = n + 1;
			break;
		case 2:
			app.joy_memo = 0;
			break;
		case 4:
			spc_key_del( app );
			break;
		}
	}

	// 積まれている強制キーの数
	public int spc_key_info(GameLib app)
	{
		return app.spc_key_on;
	}

	// 強制キーを 1 フレーム進める
	public void spc_key_chk(GameLib app)
	{
		// Only the head entry counts down; at 0 the queue shifts up. Example: frames 3 applies the
		// key at three frame starts, going 3 to 2, 2 to 1, then 1 to 0 and removal.
		if( app.spc_key_on <= 0 ) return;
		spc_key_buff[0][1]--;
		if( spc_key_buff[0][1] <= 0 )
		{
			spc_key_del( app );
		}
	}

	public void spc_key_init(GameLib app)
	{
		app.spc_key_on = 0;
		app.joy_memo = 0;
		app.joy_chk = 0;
	}

	void spc_key_del(GameLib app)
	{
		int i, j;
		if( app.spc_key_on <= 0 ) return;
		// Each later row moves down by one, then the count shrinks by one.
		for( i = 1; i < app.spc_key_on; i++ )
		{
			for( j = 0; j < 6; j++ )
			{
				spc_key_buff[i-1][j] = spc_key_buff[i][j];
			}
		}
		app.spc_key_on--;
	}

	// 毎フレーム (sys_key_req -2): 実際のキーを joy_chk に残し、強制キー中は
	// 押された方向を先行入力 joy_memo にして joy の方向を強制キーにする
	void spc_key_joy_set(GameLib app)
	{
		// The real joy is kept in joy_chk before any forced key overwrites it.
		app.joy_chk = (int)app.joy;
		if( app.spc_key_on <= 0 ) return;
		// Directions pressed during a forced move are kept in joy_memo, which spc_key_set mode 2
		// clears; non-direction bits of joy pass through unchanged.
		if( (app.joy & DEF_KEY_MOVE) != 0 )
		{
			app.joy_memo = app.joy & DEF_KEY_MOVE;
		}
		// The head entry's key is ORed in first, and only then does its countdown run, so the last
		// frame still gets the key.
		app.joy = (app.joy & ~DEF_KEY_MOVE) | spc_key_buff[0][0];
		spc_key_chk( app );
	}
}
