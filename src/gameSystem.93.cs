/*
 * Turns keyboard keys, analog-stick bits and numbered pad buttons into presses and releases of
 * twelve button slots, then uses those slots to drive menu cursors and option screens.
 * icade_key_event_chk is the entry point for each call. icade_key_idx_get finds the first row of
 * icade_key_code_tbl whose key event fired, and icade_key_code_idx_get resolves that row's slot,
 * possibly through a remappable entry of gameLibWork.sys_save. icade_setState then records the
 * slot state, its source-type bits, a cursor step and sys_key_flg; when no event fires,
 * icade_key_err_release_chk releases slots whose keys are no longer held. icade_opt_chk moves an
 * option-screen cursor and swaps button assignments kept in sys_save, and small helpers cycle
 * pulse values from sysTim.
 */
using UnityEngine;
using bgstate = bgIncludes.bgstate;
using hakostate = charState.hakostate;
using warp_state = charState.warpstate;

public partial class gameSystem{
	/// <summary>
	/// Consumes one pending cursor trigger (icade_btn_num_trg) and handles a pending button
	/// reassignment (icade_opt_chg_btn) for an option screen. The tables are indexed by row.
	/// idx_cnt_tbl gives each row's column count, and syssave_idx_tbl gives the sys_save index
	/// holding the row's choice, with its first 0 ending the row list. typ_tbl gives the row kind,
	/// where 1 marks a button-assignment row; it may be null, which disables reassignment.
	/// </summary>
	private void icade_opt_chk(sbyte[] idx_cnt_tbl, sbyte[] syssave_idx_tbl, sbyte[] typ_tbl){
		int dir, btn;
		{
			if (icade_btn_num_trg != -1){
				{
					// Trigger 1 wraps the cursor from column 0 to the row's last column; any other
					// column is passed to icade_csr_move_num_set as it is.
					if (icade_btn_num_trg == 1){
						if (check_dim_key_csr_x == 0){
							check_dim_key_csr_x = idx_cnt_tbl[check_dim_key_csr_y] - 1;
						}else{
							icade_csr_move_num_set(check_dim_key_csr_x, check_dim_key_csr_y, 0);
						}
					}else{
						// Trigger 3 is the mirror case: the last column wraps to column 0.
						if (icade_btn_num_trg == 3){
							if (check_dim_key_csr_x == idx_cnt_tbl[check_dim_key_csr_y] - 1){
								check_dim_key_csr_x = 0;
							}else{
								icade_csr_move_num_set(check_dim_key_csr_x, check_dim_key_csr_y, 0);
							}
						}
					}
				}
				// Triggers 0 and 2 re-place the cursor on the current row. Button-assignment rows
				// (type 1) start at column 0, and other rows start at the column stored in
				// sys_save, so the cursor shows the saved choice.
				if (icade_btn_num_trg == 0 || icade_btn_num_trg == 2){
					dir = 0;
					if (typ_tbl != null){
						dir = typ_tbl[check_dim_key_csr_y];
					}
					btn = syssave_idx_tbl[check_dim_key_csr_y];
					if (dir == 1){
						check_dim_key_csr_x = 0;
					}else{
						check_dim_key_csr_x = gameLibWork.sys_save[ btn];
					}
					icade_csr_move_num_set(check_dim_key_csr_x, check_dim_key_csr_y, 0);
				}
				// Resetting to -1 makes each trigger act only once.
				icade_btn_num_trg = -1;
			}
			// Reassignment runs only when typ_tbl is given; icade_opt_chg_btn itself is not
			// cleared here.
			if (icade_opt_chg_btn != -1 && typ_tbl != null){
				int wk = 0;
				int idx = 0;
				int len = 0;
				// Maps the flat choice number icade_opt_chg_num to its row by stepping past row
				// widths. With widths {3,2,4} and number 4: 4 is not below 3, so idx becomes 3 and
				// row 1 is tried, where 4 < 3+2 ends the search. The number must be below the sum
				// of all widths, because the loop has no other stop.
				while (true){
					len = idx_cnt_tbl[wk];
					if (icade_opt_chg_num < idx + len){
						break;
					}
					idx += len;
					wk++;
				}
				dir = wk;
				btn = syssave_idx_tbl[dir];
				int old = gameLibWork.sys_save[ btn];
				// A new button is only ever swapped in. The scan stops at the first 0 in
				// syssave_idx_tbl and looks for another type-1 row already holding the new button;
				// that row receives the old value and this row the new one. If no other row holds
				// it, nothing is written.
				if (old != icade_opt_chg_btn){
					wk = 0;
					while (syssave_idx_tbl[wk] != 0){
						if (dir != wk && typ_tbl[wk] == 1){
							idx = syssave_idx_tbl[wk];
							len = gameLibWork.sys_save[ idx];
							if (len == icade_opt_chg_btn){
								gameLibWork.sys_save[idx] = (sbyte)(old);
								gameLibWork.sys_save[btn] = (sbyte)(icade_opt_chg_btn);
								// Saving happens inside the swap, so each swap is persisted at
								// once, and icade_joy_data_work_set runs only after both new
								// values are in sys_save.
								snd_req_sub(gameLibWork, KEY_DIR_8, 1);
								data_idx_save(gameLibWork, gameLibWork.sys_save, 0, 0, SYS_KEY_BUTTON_ON);
								icade_joy_data_work_set();
							}
						}
						wk++;
					}
				}
			}
		}
	}
	/// <summary>
	/// Returns a zoom value that pulses 100 up to 105 and back over twelve sysTim steps; the -1
	/// sentinel only sets the count. For example, sysTim 8 gives index 8 and value 103.
	/// </summary>
	private int icade_csr_zoom_get(){
		int[] ofs_tbl = new int[]{100, 101, 102, 103, 104, 105, 105, 104, 103, 102, 101, 100, -1};
		int len;
		{
			
			len = 0;
			while (ofs_tbl[len] != -1){
				len++;
			}
		}
		return ofs_tbl[gameLibWork.sysTim % len];
	}
	private int icade_col_par_get(){
		return icade_col_par_get_sub(1, gameLibWork.sysTim );
	}
	/// <summary>
	/// The index is (time / wait) modulo the number of entries before the first -1, so each value
	/// lasts wait steps and wait must not be 0. For example, wait 2 and time 5 give 5/2 = 2 and
	/// value 75.
	/// </summary>
	private int icade_col_par_get_sub(int wait, int time){
		int[] col_tbl = new int[]{100, 87, 75, 62, KEY_DIR_ANA_ALL, KEY_DIR_ANA_ALL, 62, 75, 87, 100, -1};
		int len;
		{
			
			len = 0;
			while (col_tbl[len] != -1){
				len++;
			}
		}
		return col_tbl[time / wait % len];
	}
	/// <summary>
	/// Fades the font colour from white to grey and back over ten sysTim steps, each entry being an
	/// RGB value with equal channels. For example, sysTim 24 gives index 4 and 0x808080.
	/// </summary>
	private int icade_fnt_col_get(){
		int[] col_tbl = new int[]{0xffffff, 0xe0e0e0, 0xc0c0c0, 0xa0a0a0, 0x808080, 0x808080, 0xa0a0a0, 0xc0c0c0, 0xe0e0e0, 0xffffff, -1};
		int len;
		{
			
			len = 0;
			while (col_tbl[len] != -1){
				len++;
			}
		}
		return col_tbl[gameLibWork.sysTim % len];
	}
	/// <summary>
	/// True while any of slots 0 to 3 is held; these are the slots icade_setState turns into cursor
	/// steps.
	/// </summary>
	private bool icade_move_key_on(){
		bool ret = false;
		{
			int wk;
			for (wk = 0; wk <= 3; wk++){
				if (icade_button_selected[wk]){
					ret = true;
					break;
				}
			}
		}
		return ret;
	}
	/// <summary>
	/// -1 marks the selection as unset. The next icade_key_csr_get call then adopts its argument,
	/// and later arguments are ignored until this runs again.
	/// </summary>
	private void icade_key_csr_init(){
		shared_data._selNum = -1;
	}
	private int icade_key_csr_get(int csr){
		{
			if (shared_data._selNum == -1){
				icade_key_csr_set(csr);
			}
		}
		return shared_data._selNum;
	}
	/// <summary>
	/// Selection changes made here keep _selNum and the position set by check_dem_key_csr_pos_set
	/// in step.
	/// </summary>
	private void icade_key_csr_set(int csr){
		shared_data._selNum = csr;
		check_dem_key_csr_pos_set(csr, -1);
	}
	/// <summary>
	/// Clears held state and source-type bits for each slot below KEY_DIR_SC_UP. Setting
	/// icade_button_type_now to -1 makes icade_setState record no type bits until a source is
	/// known.
	/// </summary>
	private void icade_init(){
		for (int i = 0; i < KEY_DIR_SC_UP; i++){
			icade_button_selected[i] = false;
			icade_button_type[i] = 0;
		}
		dim_key_reset();
		code_escape_on = code_menu_on = false;
		icade_button_type_now = -1;
		icade_btn_on_cnt = 0;
		icade_joy_mem = 0;
	}
	/// <summary>
	/// button must be a single bit from 1 to 2048, naming slot 0 to 11 (for example, 16 is slot 4).
	/// Any other value is ignored, and so is any call while icade_active is false.
	/// </summary>
	private void icade_setState(bool state, int button){
		int wk = -1;
		switch (button){
			case 1: wk = 0; break;
			case 2: wk = 1; break;
			case 4: wk = 2; break;
			case 8: wk = 3; break;
			case 16: wk = 4; break;
			case 32: wk = 5; break;
			case 64: wk = 6; break;
			case 128: wk = 7; break;
			case 256: wk = 8; break;
			case 512: wk = 9; break;
			case 1024: wk = 10; break;
			case 2048: wk = 11; break;
		}
		if (wk >= 0 && icade_active){
			// With a known source type, a press adds that type's bit to the slot and a release
			// clears all of its bits. This lets icade_key_err_release_chk tell which sources are
			// holding the slot.
			if (icade_button_type_now != -1){
				if (state){
					icade_button_type[wk] |= (short)(1 << icade_button_type_now);
				}else{
					icade_button_type[wk] = 0;
				}
			}
			// Only real changes go further; a repeated press or release of the same slot does
			// nothing more.
			if (icade_button_selected[wk] != state){
				icade_button_selected[wk] = state;
				// A press is taken only when sys_key_flg is 0: it starts a key wait of 8 and
				// records the slot. For slots 4 and up, it sets sys_menu_csr_select to 1 when the
				// slot equals the one stored in sys_save[102].
				if (state && sys_key_flg == 0){
					sys_key_flg = 1;
					sys_key_wait = 8;
					icade_btn_num = wk;
					if (wk >= 4){
						if (wk == gameLibWork.sys_save[ 102]){
							sys_menu_csr_select = 1;
						}
					}else{
						// Slots 0 to 3 set a one-step cursor delta: slot 0 gives y -1, slot 2
						// gives y +1, slot 3 gives x -1 and slot 1 gives x +1.
						switch (wk){
						case 0:
							sys_menu_csr_add_x = 0;
							sys_menu_csr_add_y = -1;
							break;
						case 2:
							sys_menu_csr_add_x = 0;
							sys_menu_csr_add_y = 1;
							break;
						case 3:
							sys_menu_csr_add_x = -1;
							sys_menu_csr_add_y = 0;
							break;
						case 1:
							sys_menu_csr_add_x = 1;
							sys_menu_csr_add_y = 0;
							break;
						}
					}
				}else{
					// Reached on a release, and also on a press while sys_key_flg is nonzero;
					// either case moves a nonzero flag to 3. For slots 4 and up, a selection state
					// of 2 becomes -1 and anything else becomes 0.
					if (sys_key_flg != 0){
						sys_key_flg = 3;
					}
					if (wk >= 4){
						if (sys_menu_csr_select == 2){
							sys_menu_csr_select = -1;
						}else{
							sys_menu_csr_select = 0;
						}
					}
				}
			}
		}
	}
	private void icade_buttonDown(int button){
		icade_setState(true, button);
	}
	private void icade_buttonUp(int button){
		icade_setState(false, button);
	}
	/// <summary>
	/// Searches column 0 in order up to its -1 sentinel and returns -1 when keyCode is absent; a
	/// duplicated code resolves to its first row.
	/// </summary>
	private int icade_key_code_tbl_idx_get(int keyCode){
		int idx;
		int lost = -1;
		for (idx = 0; icade_key_code_tbl[idx][0] != -1; idx++){
			if (icade_key_code_tbl[idx][0] == keyCode){
				lost = idx;
				break;
			}
		}
		return lost;
	}
	/// <summary>
	/// Code numbers map to Unity key presses, to bits of chk_real_ana_key_trg for codes 24 to 27,
	/// and to Input_GetButtonDown for codes 28 to 33 as buttons 4, 6, 7, 5, 9 and 8. Unknown codes
	/// give false. The up and held checks below use the same mapping and must stay in step with
	/// this one.
	/// </summary>
	private bool key_code_event_down_chk(int code){
		bool ret = false;
		switch (code){
			case 4: ret =Input.GetKeyDown(KeyCode.Y); break;
			case 5: ret =Input.GetKeyDown(KeyCode.H); break;
			case 6: ret =Input.GetKeyDown(KeyCode.U); break;
			case 7: ret =Input.GetKeyDown(KeyCode.J); break;
			case 8: ret =Input.GetKeyDown(KeyCode.I); break;
			case 9: ret =Input.GetKeyDown(KeyCode.K); break;
			case 10:ret = Input.GetKeyDown(KeyCode.O); break;
			case 11:ret = Input.GetKeyDown(KeyCode.L); break;
			case 16:ret = Input.GetKeyDown(KeyCode.T); break;
			case 17:ret = Input.GetKeyDown(KeyCode.R); break;
			case 18:ret = Input.GetKeyDown(KeyCode.F); break;
			case 19:ret = Input.GetKeyDown(KeyCode.N); break;
			case 20:ret = Input.GetKeyDown(KeyCode.M); break;
			case 21:ret = Input.GetKeyDown(KeyCode.P); break;
			case 22:ret = Input.GetKeyDown(KeyCode.G); break;
			case 23:ret = Input.GetKeyDown(KeyCode.V); break;
			case 24:
				if ((chk_real_ana_key_trg & 1) != 0){
					ret = true;
				}
				break;
			case 25:
				if ((chk_real_ana_key_trg & 0x40) != 0){
					ret = true;
				}
				break;
			case 26:
				if ((chk_real_ana_key_trg & 8) != 0){
					ret = true;
				}
				break;
			case 27:
				if ((chk_real_ana_key_trg & 0x80) != 0){
					ret = true;
				}
				break;
			case 28:ret = Input_GetButtonDown(4); break;
			case 31:ret = Input_GetButtonDown(5); break;
			case 29:ret = Input_GetButtonDown(6); break;
			case 30:ret = Input_GetButtonDown(7); break;
			case 32:ret = Input_GetButtonDown(9); break;
			case 33:ret = Input_GetButtonDown(8); break;
			case 34:ret = Input.GetKeyDown(KeyCode.Return); break;
			case 35:ret = Input.GetKeyDown(KeyCode.F1); break;
			case 36:ret = Input.GetKeyDown(KeyCode.F2); break;
			case 37:ret = Input.GetKeyDown(KeyCode.F3); break;
			case 38:ret = Input.GetKeyDown(KeyCode.F4); break;
			case 39:ret = Input.GetKeyDown(KeyCode.F5); break;
			case 40:ret = Input.GetKeyDown(KeyCode.F6); break;
		}
		return ret;
	}
	private bool key_code_event_up_chk(int code){
		bool ret = false;
		switch (code){
			case 4: ret = Input.GetKeyUp(KeyCode.Y); break;
			case 5: ret = Input.GetKeyUp(KeyCode.H); break;
			case 6: ret = Input.GetKeyUp(KeyCode.U); break;
			case 7: ret = Input.GetKeyUp(KeyCode.J); break;
			case 8: ret = Input.GetKeyUp(KeyCode.I); break;
			case 9: ret = Input.GetKeyUp(KeyCode.K); break;
			case 10: ret = Input.GetKeyUp(KeyCode.O); break;
			case 11: ret = Input.GetKeyUp(KeyCode.L); break;
			case 16: ret = Input.GetKeyUp(KeyCode.T); break;
			case 17: ret = Input.GetKeyUp(KeyCode.R); break;
			case 18: ret = Input.GetKeyUp(KeyCode.F); break;
			case 19: ret = Input.GetKeyUp(KeyCode.N); break;
			case 20: ret = Input.GetKeyUp(KeyCode.M); break;
			case 21: ret = Input.GetKeyUp(KeyCode.P); break;
			case 22: ret = Input.GetKeyUp(KeyCode.G); break;
			case 23: ret = Input.GetKeyUp(KeyCode.V); break;
			// A release of an analog direction is detected as an edge: the bit is set in
			// chk_real_ana_key_old and clear in chk_real_ana_key.
			case 24:
				if ((chk_real_ana_key_old & 1) != 0 && (chk_real_ana_key & 1) == 0){
					ret = true;
				}
				break;
			case 25:
				if ((chk_real_ana_key_old & 0x40) != 0 && (chk_real_ana_key & 0x40) == 0){
					ret = true;
				}
				break;
			case 26:
				if ((chk_real_ana_key_old & 8) != 0 && (chk_real_ana_key & 8) == 0){
					ret = true;
				}
				break;
			case 27:
				if ((chk_real_ana_key_old & 0x80) != 0 && (chk_real_ana_key & 0x80) == 0){
					ret = true;
				}
				break;
			case 28: ret = Input_GetButtonUp(4); break;
			case 31: ret = Input_GetButtonUp(5); break;
			case 29: ret = Input_GetButtonUp(6); break;
			case 30: ret = Input_GetButtonUp(7); break;
			case 32: ret = Input_GetButtonUp(9); break;
			case 33: ret = Input_GetButtonUp(8); break;
			case 34:  ret = Input.GetKeyUp(KeyCode.Return); break;
			case 35: ret = Input.GetKeyUp(KeyCode.F1); break;
			case 36: ret = Input.GetKeyUp(KeyCode.F2); break;
			case 37: ret = Input.GetKeyUp(KeyCode.F3); break;
			case 38: ret = Input.GetKeyUp(KeyCode.F4); break;
			case 39: ret = Input.GetKeyUp(KeyCode.F5); break;
			case 40: ret = Input.GetKeyUp(KeyCode.F6); break;
		}
		return ret;
	}
	private bool key_code_event_now_chk(int code){
		bool ret = false;
		switch (code){
			case 4: ret = Input.GetKey(KeyCode.Y); break;
			case 5: ret = Input.GetKey(KeyCode.H); break;
			case 6: ret = Input.GetKey(KeyCode.U); break;
			case 7: ret = Input.GetKey(KeyCode.J); break;
			case 8: ret = Input.GetKey(KeyCode.I); break;
			case 9: ret = Input.GetKey(KeyCode.K); break;
			case 10: ret = Input.GetKey(KeyCode.O); break;
			case 11: ret = Input.GetKey(KeyCode.L); break;
			case 16: ret = Input.GetKey(KeyCode.T); break;
			case 17: ret = Input.GetKey(KeyCode.R); break;
			case 18: ret = Input.GetKey(KeyCode.F); break;
			case 19: ret = Input.GetKey(KeyCode.N); break;
			case 20: ret = Input.GetKey(KeyCode.M); break;
			case 21: ret = Input.GetKey(KeyCode.P); break;
			case 22: ret = Input.GetKey(KeyCode.G); break;
			case 23: ret = Input.GetKey(KeyCode.V); break;
			// Held analog directions read the current bits of chk_real_ana_key.
			case 24:
				if ((chk_real_ana_key & 1) != 0){
					ret = true;
				}
				break;
			case 25:
				if ((chk_real_ana_key & 0x40) != 0){
					ret = true;
				}
				break;
			case 26:
				if ((chk_real_ana_key & 8) != 0){
					ret = true;
				}
				break;
			case 27:
				if ((chk_real_ana_key & 0x80) != 0){
					ret = true;
				}
				break;
			case 28: ret = Input_GetButton(4); break;
			case 31: ret = Input_GetButton(5); break;
			case 29: ret = Input_GetButton(6); break;
			case 30: ret = Input_GetButton(7); break;
			case 32: ret = Input_GetButton(9); break;
			case 33: ret = Input_GetButton(8); break;
			case 34: ret = Input.GetKey(KeyCode.Return); break;
			case 35: ret = Input.GetKey(KeyCode.F1); break;
			case 36: ret = Input.GetKey(KeyCode.F2); break;
			case 37: ret = Input.GetKey(KeyCode.F3); break;
			case 38: ret = Input.GetKey(KeyCode.F4); break;
			case 39: ret = Input.GetKey(KeyCode.F5); break;
			case 40: ret = Input.GetKey(KeyCode.F6); break;
		}
		return ret;
	}
	/// <summary>
	/// Column 3 chooses whether a row fires on key down (0) or on key up. The first firing row
	/// wins, so table order sets priority and at most one event is reported per call, with -1 when
	/// none fires.
	/// </summary>
	private int icade_key_idx_get(){
		int idx;
		int ret = -1;
		for (idx = 0; icade_key_code_tbl[idx][0] != -1; idx++){
			if (icade_key_code_tbl[idx][3] == 0){
				if (key_code_event_down_chk(icade_key_code_tbl[idx][0])){
					ret = idx;
					break;
				}
			}else{
				if (key_code_event_up_chk(icade_key_code_tbl[idx][0])){
					ret = idx;
					break;
				}
			}
		}
		return ret;
	}
	/// <summary>
	/// Column 2 holds either a slot number or, when bit 0x1000 is set, a sys_save index whose value
	/// is the slot, so saved settings can remap it. For example, 0x1066 masks to 102 and returns
	/// sys_save[102].
	/// </summary>
	private int icade_key_code_idx_get(int id){
		int ret = icade_key_code_tbl[id][2];
		if ((ret & 0x1000) != 0){
			ret &= 0xfff;
			ret = gameLibWork.sys_save[ret];
		}
		return ret;
	}
	/// <summary>
	/// Releases slots whose release event was missed. It checks up-triggered release rows (columns
	/// 1 and 3 both 1) whose slot is held with that row's source-type bit. Such a slot is queued in
	/// err while the row's key is no longer held. If any of these rows still has its key held, the
	/// slot goes into msk, which drops it from err and stops later rows from queuing it. Slots are
	/// bit positions, so they must stay below 32.
	/// </summary>
	private void icade_key_err_release_chk(){
		int idx, cod_idx, bit, err, msk;
		err = msk = 0;
		for (idx = 0; icade_key_code_tbl[idx][0] != -1; idx++){
			if (icade_key_code_tbl[idx][1] == 1 && icade_key_code_tbl[idx][3] == 1){
				cod_idx = icade_key_code_idx_get(idx);
				bit = icade_key_code_tbl[idx][4];
				if (icade_button_selected[cod_idx] && (icade_button_type[cod_idx] & 1 << bit) != 0){
					int n= 1 << cod_idx;
					if ((msk & n) == 0 &&
						!key_code_event_now_chk(icade_key_code_tbl[idx][0])){
						// icade_button_type_now ends up as the type of the last queued row, and
						// icade_setState uses it when the release is applied.
						icade_button_type_now = (short)(icade_key_code_tbl[idx][4]);
						err |= n;
					}else{
						msk |= n;
						err &= ~n;
					}
				}
			}
		}
		// Each queued slot is released by passing its single-bit button value.
		if (err != 0){
			for (idx = 0; idx < KEY_DIR_SC_UP; idx++){
				if ((err & 1 << idx) != 0){
					icade_buttonUp(1 << idx);
				}
			}
		}
	}
	/// <summary>
	/// Call once per input poll: one table event becomes a press or release, and the missed-release
	/// check runs only when no event fires.
	/// </summary>
	public void icade_key_event_chk(){
		{
			int idx = icade_key_idx_get();
			if (idx >= 0){
				int btn_idx = icade_key_code_idx_get(idx);
				icade_button_type_now = (short)(icade_key_code_tbl[idx][4]);
				if (icade_key_code_tbl[idx][1] == 0){
					icade_buttonDown(1 << btn_idx);
				}else{
					icade_buttonUp(1 << btn_idx);
				}
			}else{
				icade_key_err_release_chk();
			}
		}
		{
			// icade_active is set only after the event is handled, so icade_setState drops an
			// event that arrives in the call that first sets it.
			if (!icade_active){
				icade_active = true;
			}
		}
	}
	/// <summary>
	/// One pattern step: a count and two pattern numbers, all narrowed to short by the constructor.
	/// </summary>
	private class PTN_DRAW{
		public short cnt;
		public short[] ptn = new short[2];
		public PTN_DRAW(int _cnt, int ptn1, int ptn2){
			cnt = (short)(_cnt);
			ptn[0] = (short)(ptn1);
			ptn[1] = (short)(ptn2);
		}
	}
	private class GCHR_PTN_CTRL{
		public PTN_DRAW[] tbl;
		public short[] cut;
		public short num;
		public short img;
		public short ptn_idx;
		public short ptn_cnt;
	}
	private class COBWEB_DAT{
		public sbyte typ;
		public sbyte ini;
		public short posX;
		public short posY;
		public short sizX;
		public short sizY;
		public short ptntyp;
		/// <summary>
		/// The narrowing casts keep only the low bits of out-of-range arguments in an unchecked
		/// context.
		/// </summary>
		public COBWEB_DAT(int _typ, int _ini, int _posX, int _posY, int _sizX, int _sizY, int _ptntyp){
			typ = (sbyte)(_typ);
			ini = (sbyte)(_ini);
			posX = (short)(_posX);
			posY = (short)(_posY);
			sizX = (short)(_sizX);
			sizY = (short)(_sizY);
			ptntyp = (short)(_ptntyp);
		}
	}
	/// <summary>
	/// Pairs an array of cobweb entries with a map number.
	/// </summary>
	private class COBWEB_TBL{
		public COBWEB_DAT[] adr;
		public short mapNum;
		public COBWEB_TBL(COBWEB_DAT[] _adr, int _mapNum){
			adr = _adr;
			mapNum = (short)(_mapNum);
		}
	}
	private class COBWEB_TCB{
		public sbyte act;
		public sbyte ptn;
		public sbyte ptn_mem;
		public sbyte par;
		public short timer;
	}
	private class COBWEB_CTRL{
		public COBWEB_TCB[] tcb;
		public sbyte typ;
		public sbyte ini;
		public short ptntyp;
		public short posX;
		public short posY;
		public short sizX;
		public short sizY;
		public short mapX;
		public short mapY;
		public short cntX;
		public short cntY;
	}
	/// <summary>
	/// Work values shared across systems; each array is allocated at a fixed size when the object
	/// is built.
	/// </summary>
	private class SHARED_DATA{
		public int[] all_img = new int[256];
		public long menuKeyChk = 0;
		public long analog_key_dir_flg = 0;
		public long analog_key_dir_flg_old = 0;
		public int[] analog_gage_x_w = new int[4];
		public int[] analog_gage_y_w = new int[4];
		public int analog_gage_y = 0;
		public int analog_key_dir_idx_old = 0;
		public float sound_main_vol =0;
		public int sound_init_flg = 0;
		public int se_not_req = 0;
		public int sound_all_stop_flg = 0;
		public int _soundFlg = 0;
		public int bgm_no = 0;
		public int bgm_wait = 0;
		public int offwidth = 0;
		public int offheight = 0;
		public int err_code = 0;
		public int enable_vol = 0;
		public int dialog_put_flg = 0;
		public int crack_flg = 0;
		public int spc_record_flg = 0;
		public int touch_sensor_flg = 0;
		public int sys_key_req_wait = 0;
		public int spr_req_cnt = 0;    
		public int frate_high = 0;
		public int sys_window_flg = 0;
		public int syswindow_key_on_wait = 0;
		public int chr_key_icon_flg = 0;
		public int key_spr_not_draw = 0;
		public int not_chg_bgm = 0;
		public int menu_select_flg = 0;
		public int[] sys_tex_font = new int[15];
		public int system_nor_font = 0;
		public int system_small_font = 0;
		public int system_font = 0;
		public int StringEdgeFlg = 0;
		public int texture_spr_zoom = 0;
		public int main_menu_flg = 0;
		public int menu_str_num = 0;
		public int menu_spr_start_no = 0;
		public int sys_spc_col_flg = 0;
		public int sys_2d_ofs_x = 0;
		public int sys_2d_ofs_y = 0;
		public int fill_tex_no = 0;
		public int map_write_texture = 0;
		public int old_color_r = 0;
		public int old_color_g = 0;
		public int old_color_b = 0;
		public int old_color_a = 0;
		public int now_col = 0;
		public int draw_string_add_x = 0;
		public int code_string_add_x_w = 0;
		public int sys_flag_3gs = 0;
		public int dl_file_per = 0;
		public int dl_file_mode = 0;
		public int chg_bgm = 0;
		public int scr_bgm_stop = 0;
		public int menu_one_select = 0;     
		public int _cur_sel_wait = 0;
		/// <summary>
		/// _selNum is -1 while no key-cursor selection is set, and icade_key_csr_get fills it on
		/// demand.
		/// </summary>
		public int _selNum = 0; 
		public int _cur_next = 0;
		public int _cur = 0;
		public int not_sel_cnt = 0;
		public int key_off_stop_cnt = 0;
		public int menu_timer = 0;  
		public int key_deg = 0;
		public int efe_pri = 0;
		public int eve_skip_adr = 0;
		public int kyu_timer = 0;
		public int btl_scr_ofs_x = 0;
		public int btl_scr_ofs_x_sub = 0;
		public int btl_scr_ofs_spd =0 ;
		public short[,] menu_spr_ptn =new short[4, 4];
		public short menu_ply_idx = 0;
		public short cut_cen_idx = 0;
		public short[] efe_tex_center = new short[436];
		public short draw_counter = 0;
		public short efe_req_idx_start = 0;
		public sbyte alpha_mode = 0;
		public sbyte back_shake = 0;
		public sbyte precious_menu_flg = 0;
		public sbyte result_menu_flg = 0;
		public sbyte pause_flg = 0;
		public sbyte scr_bgm_set_flg = 0;
		public sbyte system_key_wait = 0;
		public bool gamIniFlg = false;
		public sbyte sprite_hanten_flg = 0; 
		/// <summary>
		/// The elements start as null references; creating the array only reserves 11 places.
		/// </summary>
		public KeyOfs[] key_disp_ofs = new KeyOfs[11];
		public sbyte effect_data_num = 0;
		public sbyte now_effect_draw_flg = 0; 
		public short[] efe_buff_data_x = new short[100];
		public short[] efe_buff_data_y = new short[100];
		public short[] efe_buff_data_z = new short[100];
		public short[] one_draw_efe_idx = new short[10];
		public short[] efe_buff_data_efe_no = new short[100];
		public short[] efe_buff_data_flg = new short[100];
		public sbyte efe_chr_draw_flg = 0;
		public sbyte wait_ofs = 0;
		public sbyte draw_3d_flg = 0; 
		public sbyte effect_req_cnt = 0;
	}
	private class KeyOfs{
		public short ofsX;
		public short ofsY;
	}
	private class KeyPos{
		public short posX;
		public short posY;
		public short sizX;
		public short sizY;
		public short ofsX;
		public short ofsY;
		public short hitX;
		public short hitY;
		public short minX;
		public short minY;
		public short maxX;
		public short maxY;
		public short areaL;
		public short areaR;
		public short areaU;
		public short areaD;
		public short[] rendou;
		/// <summary>
		/// rendou is stored as the same array reference, so later changes to the caller's array
		/// show up here.
		/// </summary>
		public KeyPos(int posX, int posY, int sizX, int sizY, int ofsX, int ofsY, int hitX, int hitY, int minX, int minY, int maxX, int maxY, int areaL, int areaR, int areaU, int areaD, short[] rendou){
			this.posX = (short)(posX);
			this.posY = (short)(posY);
			this.sizX = (short)(sizX);
			this.sizY = (short)(sizY);
			this.ofsX = (short)(ofsX);
			this.ofsY = (short)(ofsY);
			this.hitX = (short)(hitX);
			this.hitY = (short)(hitY);
			this.minX = (short)(minX);
			this.minY = (short)(minY);
			this.maxX = (short)(maxX);
			this.maxY = (short)(maxY);
			this.areaL = (short)(areaL);
			this.areaR = (short)(areaR);
			this.areaU = (short)(areaU);
			this.areaD = (short)(areaD);
			this.rendou = rendou;
		}
	}
	private class FontStrReqPos{
		public float x;
		public float y;
		public float r;
		public float b;
		public Color col;
		public int flg;
		public string str;
		public int cx;
		public int cy;
		public int cw;
		public int ch;
		public int font_idx;
	}
	public class KATAMUKI{
		public float x;
		public float y;
		public float z;
		public int init_wait;
		public KATAMUKI(){
			x = y = z = 0.0f;
			init_wait = 0;
		}
	}
	public class GameWork{
		public long analog_key_dir_flg = 0;
		public long analog_key_dir_flg_old = 0;
		public int analog_key_dir_idx = 0;
		public int analog_key_dir_idx_old = 0;
		public int key_deg = 0;
		public int key_dis = 0;
		public int analog_gage_x = 0;
		public int analog_gage_y = 0;
		public int analog_gage_x_w = 0;
		public int analog_gage_y_w = 0;
		public string msg;
		public long key_buff = 0;
		public long key = 0;
		public long key_trg = 0;
		public long key_cnter = 0;
		public long key_cnt = 0;
		public int gameMode = 0;
		public long up_key = 0;
	}
	public class ObjAniReq{
		public int obj_idx = 0;
		public int mode = 0;
		public int wait = 0;
		public float fade_time = 0.0f;
		public string ani_name;
	}
}
