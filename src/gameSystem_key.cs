/*
 * Declares the input state shared by the touch, pad and forced-key code: the per-slot button
 * tables (static, KEY_ALL_WORK_IDX rows), held, off and released key masks in two halves indexed
 * by sys_key_buff_idx, the forced-key queue, pointer positions, and drag, flick and pinch work.
 * For one button slot, the same row of sys_button_key, sys_button_set_move, sys_key_proc and
 * sys_key_draw_proc describes it, and sys_key_free clears them together.
 */
using System;
using System.Collections.Generic;
using System.Text;
using UnityEngine;

public partial class gameSystem {
	KATAMUKI _sys_katamuki = new KATAMUKI();
	KATAMUKI _sys_now_katamuki = new KATAMUKI();
	KATAMUKI_KEY_WORK _katamuki_key_work = new KATAMUKI_KEY_WORK();
	// Input_GetButton の番号 → パッドのボタン/軸名 (接頭辞 ama_key_str の後ろ)
	string[] ama_key = {
		"DpadY", "DpadY", "DpadX", "DpadX",
		"Button0", "Button1", "Button2", "Button3",	// A B X Y
		"Button5", "Button4", "Axis3", "Button7", "Button6",	// RB LB LT/RT Menu Back
	};
	bool[] input_button_old = new bool[13];		// 前フレームの Input_GetButton
	/// <summary>
	/// Platform prefix for the axis names, cached on first use by get_ana_key_x/y and still null
	/// while none is known.
	/// </summary>
	string ama_key_str;
	string ama_key_str_back;
	long backKeyChk;
	int backKeyOnFlg;
	int backKeyPadFlg;
	long backKeyTrg;
	int calac_key_x;
	int calac_key_y;
	int check_dim_key_csr_num;
	int check_dim_key_csr_num_chg_wait;
	int check_dim_key_csr_x;
	int check_dim_key_csr_y;
	int dim_key_flg;
	bool double_touch_chk_flg;
	float[] double_touch_chk_time = new float[3];
	int[] double_touch_stat = new int[3];
	int[] drag_area_ht = new int[3];
	int[] drag_area_ht2 = new int[3];
	int[] drag_area_wh = new int[3];
	int[] drag_area_wh2 = new int[3];
	int[] drag_area_x = new int[3];
	int[] drag_area_x2 = new int[3];
	int[] drag_area_y = new int[3];
	int[] drag_area_y2 = new int[3];
	int[] drag_btn_add_idx = new int[3];
	int[] drag_btn_add_posx = new int[3];
	int[] drag_btn_add_posy = new int[3];
	int[] drag_btn_addx = new int[3];
	int[] drag_btn_addy = new int[3];
	int[] drag_btn_gyo = new int[3];
	int[] drag_btn_height = new int[3];
	int[] drag_btn_hosei_addx = new int[3];
	int[] drag_btn_hosei_addy = new int[3];
	int[] drag_btn_hoseix = new int[3];
	int[] drag_btn_hoseiy = new int[3];
	int[] drag_btn_idx = new int[3];
	int[] drag_btn_list_all_num = new int[3];
	int[] drag_btn_mode = new int[3];
	int[] drag_btn_retu = new int[3];
	int[] drag_btn_select_idx = new int[3];
	int[] drag_btn_select_roll_cnt = new int[3];
	int[] drag_btn_spdx = new int[3];
	int[] drag_btn_spdy = new int[3];
	int[] drag_btn_stat = new int[3];
	int[] drag_btn_width = new int[3];
	int[] drag_end_x = new int[3];
	int[] drag_end_y = new int[3];
	int[] drag_idx = new int[3];
	int[] drag_key_area_addx = new int[3];
	int[] drag_key_area_addy = new int[3];
	int[] drag_key_area_height = new int[3];
	int[] drag_key_area_max = new int[3];
	int[] drag_key_area_ofx = new int[3];
	int[] drag_key_area_ofy = new int[3];
	int[] drag_key_area_width = new int[3];
	int[] drag_key_area_xlen = new int[3];
	int[] drag_mode = new int[3];
	int[] drag_reset_flg = new int[3];
	int[] drag_set_flg = new int[3];
	int[] drag_start_x = new int[3];
	int[] drag_start_y = new int[3];
	int[] drag_sub_dist_x = new int[3];
	int[] drag_sub_dist_y = new int[3];
	int[] drag_time = new int[3];
	int[] drag_wait = new int[3];
	int flick_end_flg;
	int[] flick_start_x = new int[] {-1};	// -1: no flick being tracked (flick_chk)
	int[] flick_start_y = new int[] {-1};
	int[] flick_time = new int[] {0};	// frames of the tracked flick, as flick_start_x/y
	bool icade_active;
	int icade_btn_num;
	int icade_btn_num_trg;
	int icade_btn_on_cnt;
	bool[] icade_button_selected = new bool[12];
	int[] icade_button_type = new int[12];
	short icade_button_type_now;
	int icade_cur_loop_typ;
	int icade_cur_snd_ok;
	sbyte[] icade_joy_act = new sbyte[12];
	sbyte[] icade_joy_act_chk = new sbyte[12];
	sbyte[] icade_joy_data_idx = new sbyte[12];
	long icade_joy_mem;
	// 仮想ボタン → joy: 0-3 方向 (上 右 下 左), 4-10 は sys_save[102..108] の役割
	// 列は icase_joy_act_req の種類 (0, 1)。-2 は戻る、-3 はメニュー
	int[][] icade_joy_tbl = {
		new int[]{ 1, 0 },
		new int[]{ 64, 0 },
		new int[]{ 8, 0 },
		new int[]{ 128, 0 },
		new int[]{ (int)_KEY_DIR_SELECT, 0 },	// 102 決定
		new int[]{ -2, 0 },						// 103 戻る
		new int[]{ -3, 0 },						// 104 メニュー
		new int[]{ 0x200, 0 },					// 105
		new int[]{ 0x10000, 0x8000000 },		// 106
		new int[]{ 0, 0 },						// 107
		new int[]{ 0, 0 },						// 108
	};
	// { キーコード, 0 押す/1 離す, 仮想ボタン (0x1000|n は sys_save[n] のボタン), 0 down/1 up で判定, 入力元ビット }
	int[][] icade_key_code_tbl = {
		// iCade: 押す Y H U J I K O L / 離す T R F N M P G V
		new int[]{ 4, 0, 4, 0, 0 },	new int[]{ 16, 1, 4, 0, 0 },
		new int[]{ 5, 0, 5, 0, 0 },	new int[]{ 17, 1, 5, 0, 0 },
		new int[]{ 6, 0, 6, 0, 0 },	new int[]{ 18, 1, 6, 0, 0 },
		new int[]{ 7, 0, 7, 0, 0 },	new int[]{ 19, 1, 7, 0, 0 },
		new int[]{ 8, 0, 8, 0, 0 },	new int[]{ 20, 1, 8, 0, 0 },
		new int[]{ 9, 0, 9, 0, 0 },	new int[]{ 21, 1, 9, 0, 0 },
		new int[]{ 10, 0, 10, 0, 0 },	new int[]{ 22, 1, 10, 0, 0 },
		new int[]{ 11, 0, 11, 0, 0 },	new int[]{ 23, 1, 11, 0, 0 },
		// 方向 (アナログ・十字・矢印)
		new int[]{ 24, 0, 0, 0, 1 },	new int[]{ 24, 1, 0, 1, 1 },
		new int[]{ 25, 0, 1, 0, 1 },	new int[]{ 25, 1, 1, 1, 1 },
		new int[]{ 26, 0, 2, 0, 1 },	new int[]{ 26, 1, 2, 1, 1 },
		new int[]{ 27, 0, 3, 0, 1 },	new int[]{ 27, 1, 3, 1, 1 },
		// パッド A B X Y RB LB
		new int[]{ 28, 0, 0x1066, 0, 2 },	new int[]{ 28, 1, 0x1066, 1, 2 },
		new int[]{ 31, 0, 0x1067, 0, 2 },	new int[]{ 31, 1, 0x1067, 1, 2 },
		new int[]{ 29, 0, 0x1068, 0, 2 },	new int[]{ 29, 1, 0x1068, 1, 2 },
		new int[]{ 30, 0, 0x1069, 0, 2 },	new int[]{ 30, 1, 0x1069, 1, 2 },
		new int[]{ 33, 0, 0x106a, 0, 2 },	new int[]{ 33, 1, 0x106a, 1, 2 },
		new int[]{ 32, 0, 0x106b, 0, 2 },	new int[]{ 32, 1, 0x106b, 1, 2 },
		// キーボード Return F1-F6
		new int[]{ 34, 0, 0x1066, 0, 3 },	new int[]{ 34, 1, 0x1066, 1, 3 },
		new int[]{ 35, 0, 0x1067, 0, 3 },	new int[]{ 35, 1, 0x1067, 1, 3 },
		new int[]{ 36, 0, 0x1068, 0, 3 },	new int[]{ 36, 1, 0x1068, 1, 3 },
		new int[]{ 37, 0, 0x1069, 0, 3 },	new int[]{ 37, 1, 0x1069, 1, 3 },
		new int[]{ 38, 0, 0x106a, 0, 3 },	new int[]{ 38, 1, 0x106a, 1, 3 },
		new int[]{ 39, 0, 0x106b, 0, 3 },	new int[]{ 39, 1, 0x106b, 1, 3 },
		new int[]{ 40, 0, 0x106c, 0, 3 },	new int[]{ 40, 1, 0x106c, 1, 3 },
		new int[]{ -1, 0, 0, 0, 0 },
	};
	int icade_not_flip_flg;
	string[] icade_opt_btn_str = new string[] {"ボタン１", "ボタン２", "ボタン３", "ボタン４", "ボタン５", "ボタン６", "ボタン７", "ボタン８"};	// buttons 4-11
	int icade_opt_chg_btn;
	int icade_opt_chg_num;
	sbyte[] icade_opt_idx_cnt = new sbyte[3];
	string[] icade_opt_str = new string[3];
	sbyte[] icade_opt_syssave_idx = new sbyte[3];
	sbyte[] icade_opt_typ_tbl = new sbyte[3];
	int icade_page_over;
	int icade_page_over_x;
	int icade_page_over_y;
	int key_ctrl_move_flg;
	// 番号キー KEY_DIR_0..KEY_DIR_31 の joy ビット (item_list_ctrl)
	long[] key_def_tbl = {
		0x4000L, 0x8000L, 0x10000L, 0x20000L, 0x40000L, 0x80000L, 0x100000L, 0x200000L,
		0x400000L, 0x800000L, 0x1000000L, 0x2000000L, 0x4000000L, 0x8000000L, 0x10000000L, 0x20000000L,
		0x40000000L, 0x80000000L, 0x100000000L, 0x200000000L, 0x400000000L, 0x800000000L, 0x1000000000L, 0x2000000000L,
		0x4000000000L, 0x8000000000L, 0x10000000000L, 0x20000000000L, 0x40000000000L, 0x80000000000L, 0x100000000000L, 0x200000000000L,
	};
	int[] key_flgp = new int[3];
	int[] key_newidx = { -1, -1, -1 };	// -1: スロットなし
	int[] key_newx = new int[3];
	int[] key_newy = new int[3];
	int key_reset_buff_idx;
	int key_up_down_flg;
	int last_mv_timer;
	int last_mv_x;
	int last_mv_y;
	/// <summary>
	/// Last held mask per buffer half as read by sys_key_ctrl, zeroed while a pinch is active.
	/// </summary>
	static long[] last_sys_key_buff = new long[2];
	long menuKeyTrg;
	/// <summary>
	/// Positions of up to three pointers: old_mv_x -1 marks an unused pointer, and old_mv_x2/y2 is
	/// the point that sys_key_ptr_get matches a touch against.
	/// </summary>
	int[] old_mv_x = new int[3];
	int[] old_mv_x2 = new int[3];
	int[] old_mv_y = new int[3];
	int[] old_mv_y2 = new int[3];
	float pinch_dist;
	/// <summary>
	/// Nonzero while a pinch is active; sys_key_ctrl then releases every pressed button and returns
	/// -1.
	/// </summary>
	int pinch_flg;
	float pinch_old_dist;
	/// <summary>
	/// Holds at most 8 forced keys; app.spc_key_on counts the rows in use, and only row 0 drives
	/// joy, counting down once at each frame start.
	/// </summary>
	static long[][] spc_key_buff = new long[8][];	// { キー, 残りフレーム, mode }
	// 0-3 当たり矩形 4-7 基準矩形 8 押下中 9 補正 10 ポインター 11 キー 12 番号(-1 空き) 13 種類 14 寿命
	static long[,] sys_button_key = new long[KEY_ALL_WORK_IDX, 15];
	static int[] sys_button_set_idx = new int[KEY_ALL_WORK_IDX];
	/// <summary>
	/// Index 1 is also how sys_key_button_off finds the button, so every move must update it; a
	/// free slot holds -1 in the x and y of all three.
	/// </summary>
	static int[,,] sys_button_set_move = new int[KEY_ALL_WORK_IDX, 3, 2];	// 0 押した位置 1 最後の位置 2 ボタン上の位置
	static int[,] sys_key_ana = new int[KEY_ALL_WORK_IDX, 2];
	/// <summary>
	/// Either 0 or 1: the half of the held, off and released masks that touch events write;
	/// sys_key_buff_idx_chg flips it and returns the old half for reading.
	/// </summary>
	static long sys_key_buff_idx;
	int sys_key_clr_time;
	/// <summary>
	/// The a6 argument of sys_key_req for each slot, 0 when the slot is free.
	/// </summary>
	static int[] sys_key_draw_proc = new int[KEY_ALL_WORK_IDX];
	int sys_key_flg;
	static long sys_key_old_cnt;
	static long sys_key_old_cnt_w;
	/// <summary>
	/// Handler kind per slot from sys_key_req's a7: 1 menu, 2 normal, 3 analog pad, 0 free. Kind 3
	/// is left out of the held and released masks.
	/// </summary>
	static int[] sys_key_proc = new int[KEY_ALL_WORK_IDX];
	/// <summary>
	/// Number given to the next registered button; -2 means none, and it is reset to -2 after every
	/// request.
	/// </summary>
	int sys_key_req_num;
	/// <summary>
	/// Type given to the next registered button, replaced by 5 for full-screen taps.
	/// </summary>
	int sys_key_req_tag;
	int sys_key_wait;
	static long[] sys_off_key_buff = new long[2];
	/// <summary>
	/// Held mask per half, rebuilt whole by sys_key_on_buff_set after every touch event;
	/// sys_off_key_buff holds its complement.
	/// </summary>
	static long[] sys_on_key_buff = new long[2];
	int sys_touch_now_idx;
	int[] sys_touch_off_cnt = new int[2];
	int[,,] sys_touch_on_buff = new int[2, SYS_TOUCH_MAX, 3];
	int[] sys_touch_on_cnt = new int[2];
	int sys_touch_swap;
	int touch_mode;
	int touch_offheight;
	int touch_offwidth;
	int[] touch_pos_x = new int[3];
	int[] touch_pos_y = new int[3];
	int touch_screen_height;
	int touch_screen_width;
	int touch_time;
	/// <summary>
	/// Keys released over their button since this half was last read; bits accumulate until
	/// sys_key_ctrl takes and clears them.
	/// </summary>
	static long[] up_sys_key_buff = new long[2];
}
