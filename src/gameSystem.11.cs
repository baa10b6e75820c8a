/*
 * Helper routines for event scripts. item_chk adds, removes or checks counts of key items or
 * weapons held, and reports the result through its return value, scr_flg[2] and scr_hensu[288].
 * chr_soubi_chk checks whether a party slot has an item number equipped. efe_set stores a screen
 * transition's parameters in app fields; efe_draw draws the effect's current state from them, and
 * disp_efe_ctrl counts its time down, marks it finished and can chain a follow-up effect through
 * efe_wait_set. chk_event scans a table of condition blocks for the first event whose conditions
 * all pass.
 */
using UnityEngine;

public partial class gameSystem {

	/* 他のイベント用関数の中から呼ばれる関数 */

	/*-----------------------------------------
		アイテム所持チェック
	*/

	
	int item_chk(GameLib app, int num, int flg)
	{
		// nn keeps the index returned by the last add_have_wep_item call; -1 means no weapon was
		// added, and later code then skips the name lookup. sw is the ownership level written to
		// scr_flg[2], and item_type is the return value.
		int kk, nn = -1, sw = 0, item_type = 0;
		int i, j, sa, se;
		// e keeps the caller's item number for range checks and name tables, while num may be
		// reduced by sa and used as an offset from se.
		int e = num;

		/* 所持アイテムではなく、大事なものに変更 */
		sa = 300;
		sw = 0;
		item_type = 1;
		// se is the base index of the per-item counters in scr_flg. Example: num 305 is at or
		// above sa, so se becomes 600 and num becomes 5, giving the counter scr_flg[605]; e stays
		// 305.
		se = 660;

		/* 前回使用回数を補完する場合 */
		if (flg == 1 && num == 0)
		{
			// Clearing scr_hensu[302] means the stored value is used once.
			e = num = app.scr_hensu[302];
			app.scr_hensu[302] = (short)0;
		}

		if (num >= sa)
		{	/* 武具(対人形依頼人用) */
			se = 600;
			num -= sa;
		}

		// flg 1 adds item_chk_cnt items, flg 0 removes them, and flg 2 changes nothing and only
		// compares the held amount with item_chk_cnt further down.
		if (flg == 1)
		{
			if (app.item_chk_cnt > 0)	/* 個数確認できる場合 */
			{
				// e is registered in the have-item list when its counter is zero or
				// have_item_list_chk reports it missing. Numbers 60 through 299 are never
				// registered here.
				if (app.scr_flg[se + num] == 0 || have_item_list_chk(app, e)==0)
				{
					/* 対人形依頼の重複以外は所持リスト登録 */
					if (e < 60 || e >= 300) have_item_list_add(app, e);
				}

				// Weapons (60 to 179) are stored as separate entries through add_have_wep_item
				// instead of as a counter.
				if (e >= 60 && e < 180)
				{	/* 武器 */
					kk = app.item_chk_cnt;
					// Clamps the count to the free space. Example: max 20, 18 held, 5 requested
					// gives kk = 2. With full storage kk is zero or negative, the loop does not
					// run and nn stays -1.
					if (get_have_wep_num(app) + kk > get_now_wep_have_max(app))
					{
						kk = get_now_wep_have_max(app) - get_have_wep_num(app);
					}
					for (i = 0; i < kk; i++)
					{
						// A nonzero tbox_wep_param[0] means entries 1 to 9 give nine parameters
						// for each weapon added; otherwise an empty array is passed.
						if (app.tbox_wep_param[0] != 0)
						{
							nn = add_have_wep_item(app, e, 0, new short[]{app.tbox_wep_param[1], app.tbox_wep_param[2], app.tbox_wep_param[3], app.tbox_wep_param[4], app.tbox_wep_param[5], app.tbox_wep_param[6], app.tbox_wep_param[7], app.tbox_wep_param[8], app.tbox_wep_param[9]});
						}
						else
						{
							nn = add_have_wep_item(app, e, 0, new short[]{});
						}
					}
					// Clearing the flag after the loop limits these parameters to this call.
					// tbox_wep_idx becomes nn + 1, which is 0 when nothing was added.
					app.tbox_wep_param[0] = 0;
					app.tbox_wep_idx = (short)(nn + 1);
				}
				else
				{	/* その他のアイテム */
					// The & 0xff reads the sbyte counter as 0 to 255 before adding, and the sum is
					// capped at 99. Example: 97 + 3 = 100 is stored as 99.
					kk = (app.scr_flg[se + num] & 0xff) + app.item_chk_cnt;
					if (kk > 99) kk = 99;
					app.scr_flg[se + num] = (sbyte)kk;
				}
			}
		}
		else if (flg == 0)
		{	/* カウントダウン */
			// Weapons (60 to 179) are skipped here, so flg 0 only decrements counters.
			if (app.item_chk_cnt > 0 && (e < 60 || e >= 180))
			{
				kk = (app.scr_flg[se + num] & 0xff) - app.item_chk_cnt;
				// When the count reaches zero or below, the counter is cleared. For numbers below
				// 60 or from 300 up, the have-item list is also reset.
				if (kk <= 0)
				{
					app.scr_flg[se + num] = 0;
					if (e < 60 || e >= 300) have_item_list_reset(app);
				}
				else
				{
					// Example: counter 10, item_chk_cnt 3 stores 7.
					if (kk > 99) kk = 99;
					app.scr_flg[se + num] = (sbyte)kk;
				}
			}
		}
		// flg 2 is a pure check, so it does not set the name or the packed position.
		if (flg != 2)
		{
			app.chrMakChk = true;
			if (e >= 60 && e < 180)
			{
				// The weapon name comes from the last entry added. A weapon call that added
				// nothing leaves code_put_work_str[0] unchanged.
				if (nn >= 0) app.code_put_work_str[0] = get_have_wep_name_code(app, nn, 1) ;
			}
			else if (japan) app.code_put_work_str[0] = item_nam_tbl[e];
			else app.code_put_work_str[0] = e_item_nam_tbl[e];

			// Finds the first group kk whose base in item_base_tbl is above e. If e is not below
			// any of the five entries, the loop ends with kk = 5 and group 4 is used.
			for (kk = 0; kk < 5; kk++)
			{
				if (e < item_base_tbl[kk]) break;
			}
			// Subtraction binds tighter than << and |, so this packs (group << 8) | (e minus that
			// group's base) into one short.
			app.scr_hensu[288] = (short)((kk - 1) << 8 | e - item_base_tbl[kk - 1]);
		}
		// Reports the state: sw 2 means full or capped, 1 means some held, and item_type 0 means
		// none held.
		if (e >= 60 && e < 180)
		{	/* 武器 */
			kk = get_have_wep_num(app);
			if (kk >= get_now_wep_have_max(app)) sw = 2;
			else if (kk > 0) sw = 1;
			else item_type = 0;
			// se is reused to hold the amount held so flg 2 can compare it with the requested
			// count.
			se = kk;
			// In a flg 2 check, holding fewer than item_chk_cnt also returns 0. Example: 2 held
			// and 3 requested gives 0.
			if (flg == 2 && (int)se < app.item_chk_cnt) item_type = 0;
		}
		else
		{
			// 99 is the cap used when adding, so sw 2 here means the counter is at its maximum.
			if (app.scr_flg[se + num] >= 99) sw = 2;
			else if (app.scr_flg[se + num] > 0) sw = 1;
			else item_type = 0;
			se = app.scr_flg[se + num];
			if (flg == 2 && (int)se < app.item_chk_cnt) item_type = 0;
		}

		// The script reads sw from scr_flg[2].
		app.scr_flg[2] = (sbyte)sw;
		// item_chk_cnt is reset to 1, so the next call handles one item unless the caller sets
		// another count first.
		app.item_chk_cnt = 1;
		// Returns 1 when the item is held (and enough of it, for flg 2), else 0.
		return item_type;
	}


	/*-----------------------------------------
		アイテム所持枠を表示
	*/
	
	void draw_item_bar_sub(GameLib app, int x, int y, int idx, int dsp_max, int line_max, int retu, int all_ht)
	{
	}

	/*-----------------------------------------
		カーソルを表示
	*/
	
	void cur_disp(GameLib app, int x, int y, int wh, int ht, int mode)
	{
	}

	
	/// <summary>
	/// Dispatches on the item number: below 180 is a weapon, 180 to 239 is armor, and 240 and above
	/// goes to ace_soubi_chk.
	/// </summary>
	int chr_soubi_chk(GameLib app, int idx, int item_no)
	{	/* 戻り値 : 装備中 */
		int i = 0;

		if (item_no < 180)
		{	/* 武器 */
			i = chr_wep_chk(app, idx, item_no);
		}
		else if (item_no < 240)
		{	/* 防具 */
			i = chr_amr_chk(app, idx, item_no);
		}
		else
		{	/* スロット装備品 */
			i = ace_soubi_chk(app, idx, item_no);
		}

		return i;
	}

	
	/// <summary>
	/// scr_hensu[269 + idx] gives an offset into the weapon values starting at scr_hensu[514]. The
	/// method returns 1 when that value equals wep_no, else 0. During battle, idx values at or
	/// above btl_ply_max return 0.
	/// </summary>
	int chr_wep_chk(GameLib app, int idx, int wep_no)
	{	/* 武器装備チェック */
		int i = 0;

		if (!app.battle_flg || idx < app.btl_ply_max)
		{
			if (app.scr_hensu[514 + app.scr_hensu[269 + idx]] == wep_no)
			{
				i++;
			}
		}

		return i;
	}



	
	/// <summary>
	/// Same lookup as chr_wep_chk but reads armor values starting at scr_hensu[522].
	/// </summary>
	int chr_amr_chk(GameLib app, int idx, int amr_no)
	{	/* 防具装備チェック */
		int i = 0;

		if (!app.battle_flg || idx < app.btl_ply_max)
		{
			if (app.scr_hensu[522 + app.scr_hensu[269 + idx]] == amr_no)
			{
				i++;
			}
		}

		return i;
	}

	/*--------------------------------------------------
	画面演出効果セットする
	*/
	void efe_set(GameLib app, int flg, int time, int spd, int bg, int key_wait)
	{
		int i, j;
		/* 演出効果開始処理 */
		time *= 2;

		// For the zoom effects, 9999 in spd or bg selects the point 480, 320, the midpoint of the
		// 960 by 640 area used below.
		if (flg == KEY_DIR_SC_UP || flg == 11)
		{	/* ｸｯｷﾘ画面ズームアウト 指定割合を画面幅・高さ */
			if (spd == 9999) spd = 480;
			if (bg == 9999) bg = 320;
		}

		// efe_draw_st_time stays fixed while efe_draw_time counts down, so efe_draw measures
		// elapsed frames as st_time minus time. Both start at the doubled time.
		app.efe_draw_flg = flg;
		app.efe_draw_st_time = app.efe_draw_time = time;
		app.efe_draw_spd = spd;
		app.efe_draw_next_bg = bg;
		// bg 9 takes the next background value from scr_hensu[1090].
		if (bg == 9) app.efe_draw_next_bg = app.scr_hensu[1090];
		app.efe_draw_key_wait = key_wait;

		/* 事前に必要な変数設定 */
		if (flg == 5 || flg == 4)
		{	/* パラソルで画面表示終了 パラソルで画面表示開始 */
			// Each row gets a random negative start offset so rows begin off the left edge at
			// staggered positions. Speeds are multiplied by KEY_DIR_18, and efe_draw divides by
			// KEY_DIR_18 again so short values keep fractional precision.
			for (i = 0; i < KEY_DIR_18; i++)
			{
				app.efe_draw_slide_x[i] = (short)-(KEY_DIR_26 + (srnd( app) % KEY_DIR_16) * 5);
				app.efe_draw_slide_spd[i] = (short)(((1024 + 24) - app.efe_draw_slide_x[i]) * KEY_DIR_18 / time);	/* 四角の右端がDSの横限界1024の24ピクセル先にある状態から */
																										/* app.efe_draw_slide_x[i]の左端からの開始位置まで移動する */
			}
		}
		else if (flg == KEY_DIR_6 || flg == KEY_DIR_5)
		{	/* アイテム獲得で明るさSTEP込で左右順次パックリ終了　	アイテム獲得で明るさSTEP込で左右パックリ開始 */
			// The first group of rows starts at -8 times its index and the rest start from -128.
			// All rows share speed 1440 / time. Example: time argument 30 doubles to 60, giving
			// speed 24.
			for (i = 0; i < KEY_DIR_2; i++)
			{
				app.efe_draw_slide_x[i] = (short)-(8 * i);
				app.efe_draw_slide_spd[i] = (short)(1440 / time);
			}
			for (i = KEY_DIR_2; i < KEY_DIR_18; i++)
			{
				app.efe_draw_slide_x[i] = (short)(-128 + 8 * (i - 16));
				app.efe_draw_slide_spd[i] = (short)(1440 / time);
			}
		}
		else if (flg == KEY_DIR_SC_UP || flg == 11)
		{	/* ｸｯｷﾘ画面ズーム ｸｯｷﾘ画面ズーム */
			// For the zoom effects, spd and bg are the focus point's x and y. The per-edge speeds
			// go into efe_para_fix, and efe_draw_spd and efe_draw_next_bg are zeroed.
			app.efe_draw_spd = app.efe_draw_next_bg = 0;
			if (time <= 0) time = 1;	/* time == 0 だったら困るのでゼロ除算防止 */
			// Entries 0 to 3 hold the distances from the focus point to the top, bottom, left and
			// right edges. Each is shifted left by KEY_DIR_SC_UP and divided by time, so that
			// efe_draw can multiply by frames and divide by 4096 to get bar sizes.
			app.efe_para_fix[0] = ((bg + screen_ofy) << KEY_DIR_SC_UP) / time;
			if (screen_ofy != 0)
			{
				app.efe_para_fix[1] = ((screen_height - (bg + screen_ofy)) << KEY_DIR_SC_UP) / time;
			}
			else
			{
				// With no vertical offset, the fixed height 640 is used; the width branch below
				// uses 960 the same way.
				app.efe_para_fix[1] = ((640 - bg) << KEY_DIR_SC_UP) / time;
			}
			app.efe_para_fix[2] = ((spd + screen_ofx) << KEY_DIR_SC_UP) / time;
			if (screen_ofx != 0)
			{
				app.efe_para_fix[3] = ((screen_width - (spd + screen_ofx)) << KEY_DIR_SC_UP) / time;
			}
			else
			{
				app.efe_para_fix[3] = ((960 - spd) << KEY_DIR_SC_UP) / time;
			}
		}
		else if (flg == KEY_DIR_7)
		{	/* 扉のズーム演出効果 */
			// Per-frame zoom step in 16.16 fixed point, from the current layer_zoom[1] to spd /
			// 100. Example: zoom 1.0, spd 150, time 20 gives 0.5 * 65536 / 20 = 1638. Entry 0
			// keeps the start zoom.
			app.efe_draw_next_bg = (int)(((float)spd / 100 - layer_zoom[1]) * 65536 / time);
			app.efe_para_fix[0] = (int)(layer_zoom[1] * 65536);
		}
	}
	/*--------------------------------------------------
	画面演出効果を表示する
	*/
	void efe_draw(GameLib app)
	{	/* 演出効果処理 */
		/*     flg : 演出効果枠
			time : 残り時間
			next_bg : 演出効果次のBGコード
			spd : 演出効果速度
		*/

		int i, j, k, l, r, w, h, xx, yy;
		// The defaults cover a 960 by 640 area at the origin. A nonzero screen offset shifts the
		// start left or up and widens the area to screen_width or screen_height.
		h = 640; xx = 0; yy = 0; w = 166; r = 960;	/* flag 0の時初期値 */
		if (screen_ofx != 0) {	/* 左開始位置（0以外の場合はXの分だけ左に移動した位置） */
			xx = -screen_ofx;
			r = screen_width;
		}
		if (screen_ofy != 0) {	/* 上開始位置（0以外の場合はYの分だけ上に移動した位置） */
			yy = -screen_ofy;
			h = screen_height;
		}
		if (app.gamPha == KEY_DIR_20)
			str_canvas_flush();

		switch (app.efe_draw_flg)
		{
		case 10:
		case 1:
			/* 演出効果：抱えおち */
			w = screen_height;
			// Flashes the fill with period spd * 2 in half-time steps. Example: spd 3 fills when
			// (time / 2) % 6 is 0 or 1, which is 4 of every 12 frames.
			if ((app.efe_draw_time / 2) % (app.efe_draw_spd * 2) < 2)
			{
				__setColor(app, col_tbl[app.efe_draw_next_bg]);
				_fillRect(xx, yy, r, w);
			}
			app.map_rewrite_flg = 1;
			break;

		case 2:
			/* 演出効果：横じま定切れ */
			__setColor(app, 0);
			// Draws KEY_DIR_SC_UP bars spaced KEY_DIR_6 apart, each right-aligned in its slot. The
			// bars narrow by spd per elapsed frame and stop at width 0.
			k = (r / KEY_DIR_SC_UP - (app.efe_draw_st_time - app.efe_draw_time) * app.efe_draw_spd - 2);
			if (k < 0) k = 0;
			// A nonzero efe_draw_next_bg overrides the bar height.
			if (app.efe_draw_next_bg != 0) h = app.efe_draw_next_bg;
			for (i = 0; i < KEY_DIR_SC_UP; i++)
			{
				_fillRect(xx + (i * KEY_DIR_6 + KEY_DIR_6 - k), yy, k, h);
			}
			app.map_rewrite_flg = 1;
			break;

		case 3:
			/* 演出効果：横じま定出現 */
			__setColor(app, 0);
			// The reverse of case 2: left-aligned bars grow from 2 by spd per frame, capped at one
			// slot width.
			k = (app.efe_draw_st_time - app.efe_draw_time) * app.efe_draw_spd + 2;
			if (k > (r / KEY_DIR_SC_UP)) k = r / KEY_DIR_SC_UP;
			if (app.efe_draw_next_bg != 0) h = app.efe_draw_next_bg;
			for (i = 0; i < KEY_DIR_SC_UP; i++)
			{
				_fillRect(xx + i * KEY_DIR_6, yy, k, h);
			}
			app.map_rewrite_flg = 1;
			break;

		case 5:
			/* 演出効果：スリープ終了 */
			for (i = 0; i < KEY_DIR_18; i++)
			{
				__setColor(app, 0);
				// Each row's edge is its start plus elapsed frames times speed, divided by
				// KEY_DIR_18 to undo efe_set's scaling. The seven rectangles of stepped widths
				// shape the leading edge.
				k = (app.efe_draw_slide_x[i] + 8) + (app.efe_draw_st_time - app.efe_draw_time) * app.efe_draw_slide_spd[i] / KEY_DIR_18;
				_fillRect(xx + k, i * KEY_DIR_6, 8, 2);
				_fillRect(xx + k, i * KEY_DIR_6 + 2, KEY_DIR_2, 3);
				_fillRect(xx + k, i * KEY_DIR_6 + 5, KEY_DIR_10, 3);
				_fillRect(xx + k, i * KEY_DIR_6 + 8, KEY_DIR_18, 4);
				_fillRect(xx + k, i * KEY_DIR_6 + KEY_DIR_SC_UP, KEY_DIR_10, 3);
				_fillRect(xx + k, i * KEY_DIR_6 + KEY_DIR_1, KEY_DIR_2, 3);
				_fillRect(xx + k, i * KEY_DIR_6 + KEY_DIR_4, 8, 2);
				_fillRect(app.efe_draw_slide_x[i], xx + i * KEY_DIR_6, 8 + (app.efe_draw_st_time - app.efe_draw_time) * app.efe_draw_slide_spd[i] / KEY_DIR_18, KEY_DIR_6);
			}
			break;

		case 4:
			/* 演出効果：スリープ開始 */
			for (i = 0; i < KEY_DIR_18; i++)
			{
				__setColor(app, 0);
				// Same motion as case 5, but the stepped edge sits left of k and the fill runs
				// from k to the right edge. The fill width is clamped to 0.
				k = (app.efe_draw_slide_x[i]) + (app.efe_draw_st_time - app.efe_draw_time) * app.efe_draw_slide_spd[i] / KEY_DIR_18;

				_fillRect(xx + k - 8, i * 8, 8, 1);
				_fillRect(xx + k - KEY_DIR_2, i * 8 + 1, KEY_DIR_2, 1);
				_fillRect(xx + k - KEY_DIR_10, i * 8 + 2, KEY_DIR_10, 1);
				_fillRect(xx + k - KEY_DIR_18, i * 8 + 3, KEY_DIR_18, 1);
				_fillRect(xx + k - KEY_DIR_10, i * 8 + 4, KEY_DIR_10, 1);
				_fillRect(xx + k - KEY_DIR_2, i * 8 + 5, KEY_DIR_2, 1);
				_fillRect(xx + k - 8, i * 8 + 6, 8, 1);
				_fillRect(xx + k, i * 8, (r - k >= 0 ? r - k : 0), 8);
			}
			break;

		case 6:
			/* 演出効果：画面終了(黒帯) */
			__setColor(app, 0);
			// Row count is the screen height divided by 40, rounded up (640 gives 16). Row i
			// appears only once i frames have elapsed. Its thickness grows by 2 per frame up to
			// KEY_DIR_6. Example: after 3 frames, row 1 is 5 thick.
			j = (screen_height + 39) / 40;
			for (i = 0; i < j; i++)
			{
				if ((1 + app.efe_draw_st_time - app.efe_draw_time) <= i)
				{
					break;
				}
				k = 1 + ((1 + app.efe_draw_st_time - app.efe_draw_time - i - 1) * 2);
				if (k > KEY_DIR_6) k = KEY_DIR_6;

				/* 上出現位置 */
				l = 1 + app.efe_draw_st_time - app.efe_draw_time - 1;
				if (l > 14) l = 14;
				_fillRect(xx, -screen_ofy + 14 + i * KEY_DIR_6 - l, r, k);	/* 上部分 */

				/* 下出現位置 */
				l = 1 + app.efe_draw_st_time - app.efe_draw_time - 1;
				if (l > 14) l = 14;
				_fillRect(xx, 640 + screen_ofy - 6 - i * KEY_DIR_6 - l, r, k);	/* 下部分 */
			}
			break;

		case 8:
			/* 演出効果：画面終了(額縁) */
			__setColor(app, 0);
			// 0x780000 is 120 * 65536, so the border width falls linearly from 120 to 0. Example:
			// st_time 40 and time 20 gives 60.
			i = (app.efe_draw_time) * (0x780000 / app.efe_draw_st_time) / 65536;
			for (j = 0; j < 2; j++)
			{
				_fillRect(xx, 0, r, i);
				_fillRect(xx, 640 - i, r, i);
			}
			for (j = 0; j < 2; j++)
			{
				_fillRect(xx, i, i, 640 - (i * 2));
				_fillRect(xx + r - i, i, i, 640 - (i * 2));
			}
			app.map_rewrite_flg = 1;
			break;

		case 9:
			/* 演出効果：画面開始(額縁) */
			__setColor(app, 0);
			// Same border as case 8 but growing from 0 to 120 as elapsed time rises.
			i = (app.efe_draw_st_time - app.efe_draw_time) * (0x780000 / app.efe_draw_st_time) / 65536;
			for (j = 0; j < 2; j++)
			{
				_fillRect(xx, 0, r, i);
				_fillRect(xx, 640 - i, r, i);
			}
			for (j = 0; j < 2; j++)
			{
				_fillRect(xx, i, i, 640 - (i * 2));
				_fillRect(xx + r - i, i, i, 640 - (i * 2));
			}
			app.map_rewrite_flg = 1;
			break;

		case 11:
		case 12:
			/* 演出効果：画面縮小＆画面拡大 */
			__setColor(app, 0);
			// One flag measures elapsed frames and the other remaining frames. The +1 makes the
			// first frame draw nonzero bars. Each bar moves from its edge toward the focus point.
			if (app.efe_draw_flg == KEY_DIR_SC_UP) j = app.efe_draw_st_time - app.efe_draw_time;
			else j = app.efe_draw_time;
			j++;

			i = (int)((app.efe_para_fix[1] * j) / 4096.0f);
			k = (int)((app.efe_para_fix[3] * j) / 4096.0f);

			_fillRect(xx, yy, r, (int)((app.efe_para_fix[0] * j) / 4096.0f));
			_fillRect(xx, yy + h - i, r, i);
			_fillRect(xx, yy, (int)((app.efe_para_fix[2] * j) / 4096.0f), h);
			_fillRect(xx + (r - k), yy, k, h);
			break;

		case 13:
		case 14:
			/* 演出効果：画面フェード 白 */
			if (app.efe_draw_flg == KEY_DIR_SC_DN)
			{	/* 白から徐々に暗くなる */
				// 255 / st_time is computed first, so the alpha rises in whole steps. Example:
				// st_time 10 gives steps of 25. alpha_mode is set only around this fill and reset
				// to 0 afterwards.
				i = 255 / app.efe_draw_st_time * app.efe_draw_time;
			}
			else
			{	/* 白が徐々に暗くなる */
				j = app.efe_draw_st_time - app.efe_draw_time;
				i = 255 / app.efe_draw_st_time * j;
				if (i > 255) i = 255;
			}
			shared_data.alpha_mode = 2;
			if (app.efe_draw_next_bg != 0) h = app.efe_draw_next_bg;
			fillRectRGB(xx, yy, r, h, 0x00000000 | ((i & 0xff) << 24), 0, 1);
			shared_data.alpha_mode = 0;
			i3d_flush( app);	/* フェードの効果がしっかり出ない不具合の暫定対処 */
			break;

		case 15:
		case 16:
			/* 演出効果：画面フェード 黒 */
			if (app.efe_draw_flg == KEY_DIR_1)
			{	/* 徐々に暗くなる */
				// Same alpha ramp as cases 13 and 14, drawn with 0x00ffffff and alpha_mode 1.
				i = 255 / app.efe_draw_st_time * app.efe_draw_time;
			}
			else
			{	/* 徐々に明るくなる */
				j = app.efe_draw_st_time - app.efe_draw_time;
				i = 255 / app.efe_draw_st_time * j;
				if (i > 255) i = 255;
			}
			shared_data.alpha_mode = 1;
			if (app.efe_draw_next_bg != 0) h = app.efe_draw_next_bg;
			fillRectRGB(xx, yy, r, h, 0x00ffffff | ((i & 0xff) << 24), 0, 1);
			shared_data.alpha_mode = 0;
			i3d_flush( app);	/* フェードの効果がしっかり出ない不具合の暫定対処 */
			break;

		case 17:
		case 18:
			/* 演出効果：酔い酔い終了 */
			i = (180 / app.efe_draw_st_time) * (app.efe_draw_st_time - app.efe_draw_time);
			i = (app.efe_draw_spd * sin_get(i) / 65536);
			int col;
			if (app.efe_draw_flg == KEY_DIR_3)
			{
				shared_data.alpha_mode = 2;
				// The low 24 bits of efe_draw_next_bg give the RGB and i the alpha. The other flag
				// uses 0x00ffffff with alpha_mode 1.
				col = ((app.efe_draw_next_bg & 0xff) & 0xff) | (((app.efe_draw_next_bg >> 8) & 0xff) & 0xff) << 8 | (((app.efe_draw_next_bg >> 16) & 0xff) & 0xff) << 16 | ((i & 0xff) << 24);
			}
			else
			{
				shared_data.alpha_mode = 1;
				col = 0x00ffffff | ((i & 0xff) << 24);
			}
			fillRectRGB(xx, yy, r, h, col, 0, 1);
			shared_data.alpha_mode = 0;
			i3d_flush( app);	/* フェードの効果がしっかり出ない不具合の暫定対処 */
			break;

		case 20:
			/* 演出効果：格子状に光の線(黒)開始 */
			__setColor(app, 0);
			// Even rows grow from the left by (elapsed + 1) times their speed, and odd rows mirror
			// them from the right edge. Each row's three strips have stepped extra widths (8, 4,
			// 0), in reverse order for the later rows.
			for (i = 0; i < KEY_DIR_18; i += 2)
			{
				if (i < KEY_DIR_2)
				{	/* 前半 */
					_fillRect((app.efe_draw_slide_x[i]), xx + i * KEY_DIR_6, (app.efe_draw_st_time - app.efe_draw_time + 1) * app.efe_draw_slide_spd[i] + 8, 7);
					_fillRect((app.efe_draw_slide_x[i]), xx + i * KEY_DIR_6 + 7, (app.efe_draw_st_time - app.efe_draw_time + 1) * app.efe_draw_slide_spd[i] + 4, 7);
					_fillRect((app.efe_draw_slide_x[i]), xx + i * KEY_DIR_6 + 14, (app.efe_draw_st_time - app.efe_draw_time + 1) * app.efe_draw_slide_spd[i], 6);
				}
				else
				{	/* 後半 */
					_fillRect((app.efe_draw_slide_x[i]), xx + i * KEY_DIR_6, (app.efe_draw_st_time - app.efe_draw_time + 1) * app.efe_draw_slide_spd[i], 6);
					_fillRect((app.efe_draw_slide_x[i]), xx + i * KEY_DIR_6 + 6, (app.efe_draw_st_time - app.efe_draw_time + 1) * app.efe_draw_slide_spd[i] + 4, 7);
					_fillRect((app.efe_draw_slide_x[i]), xx + i * KEY_DIR_6 + KEY_DIR_SC_DN, (app.efe_draw_st_time - app.efe_draw_time + 1) * app.efe_draw_slide_spd[i] + 8, 7);
				}
			}

			for (i = 1; i < KEY_DIR_18; i += 2)
			{
				if (i < KEY_DIR_2)
				{	/* 前半 */
					_fillRect((xx + r + (app.efe_draw_slide_x[i] * -1) - (app.efe_draw_st_time - app.efe_draw_time + 1) * app.efe_draw_slide_spd[i]) - 8, i * KEY_DIR_6, (app.efe_draw_st_time - app.efe_draw_time + 1) * app.efe_draw_slide_spd[i] + 8, 7);
					_fillRect((xx + r + (app.efe_draw_slide_x[i] * -1) - (app.efe_draw_st_time - app.efe_draw_time + 1) * app.efe_draw_slide_spd[i]) - 4, i * KEY_DIR_6 + 7, (app.efe_draw_st_time - app.efe_draw_time + 1) * app.efe_draw_slide_spd[i] + 4, 7);
					_fillRect((xx + r + (app.efe_draw_slide_x[i] * -1) - (app.efe_draw_st_time - app.efe_draw_time + 1) * app.efe_draw_slide_spd[i]), i * KEY_DIR_6 + 14, (app.efe_draw_st_time - app.efe_draw_time + 1) * app.efe_draw_slide_spd[i], 6);
				}
				else
				{	/* 後半 */
					_fillRect((xx + r + (app.efe_draw_slide_x[i] * -1) - (app.efe_draw_st_time - app.efe_draw_time + 1) * app.efe_draw_slide_spd[i]), i * KEY_DIR_6, (app.efe_draw_st_time - app.efe_draw_time + 1) * app.efe_draw_slide_spd[i], 6);
					_fillRect((xx + r + (app.efe_draw_slide_x[i] * -1) - (app.efe_draw_st_time - app.efe_draw_time + 1) * app.efe_draw_slide_spd[i]) - 4, i * KEY_DIR_6 + 6, (app.efe_draw_st_time - app.efe_draw_time + 1) * app.efe_draw_slide_spd[i] + 4, 7);
					_fillRect((xx + r + (app.efe_draw_slide_x[i] * -1) - (app.efe_draw_st_time - app.efe_draw_time + 1) * app.efe_draw_slide_spd[i]) - 8, i * KEY_DIR_6 + KEY_DIR_SC_DN, (app.efe_draw_st_time - app.efe_draw_time + 1) * app.efe_draw_slide_spd[i] + 8, 7);
				}
			}
			break;

		case 19:
			/* 演出効果：格子状に光の線(黒)終了 */
			__setColor(app, 0);
			// Reverse of case 20: the stripes start wide and shrink by their speed per elapsed
			// frame.
			for (i = 0; i < KEY_DIR_18; i += 2)
			{
				if (i < KEY_DIR_2)
				{	/* 前半 */
					_fillRect((xx + app.efe_draw_slide_x[i]), i * KEY_DIR_6, r + KEY_ALL_WORK_IDX - (app.efe_draw_st_time - app.efe_draw_time) * app.efe_draw_slide_spd[i] + 8, 7);
					_fillRect((xx + app.efe_draw_slide_x[i]), i * KEY_DIR_6 + 7, r + KEY_ALL_WORK_IDX - (app.efe_draw_st_time - app.efe_draw_time) * app.efe_draw_slide_spd[i] + 4, 7);
					_fillRect((xx + app.efe_draw_slide_x[i]), i * KEY_DIR_6 + 14, r + KEY_ALL_WORK_IDX - (app.efe_draw_st_time - app.efe_draw_time) * app.efe_draw_slide_spd[i], 6);
				}
				else
				{	/* 後半 */
					_fillRect((xx + app.efe_draw_slide_x[i]), i * KEY_DIR_6, r + KEY_ALL_WORK_IDX - (app.efe_draw_st_time - app.efe_draw_time) * app.efe_draw_slide_spd[i], 6);
					_fillRect((xx + app.efe_draw_slide_x[i]), i * KEY_DIR_6 + 6, r + KEY_ALL_WORK_IDX - (app.efe_draw_st_time - app.efe_draw_time) * app.efe_draw_slide_spd[i] + 4, 7);
					_fillRect((xx + app.efe_draw_slide_x[i]), i * KEY_DIR_6 + KEY_DIR_SC_DN, r + KEY_ALL_WORK_IDX - (app.efe_draw_st_time - app.efe_draw_time) * app.efe_draw_slide_spd[i] + 8, 7);
				}
			}

			for (i = 1; i < KEY_DIR_18; i += 2)
			{
				if (i < KEY_DIR_2)
				{	/* 前半 */
					_fillRect((xx - 120 + (app.efe_draw_slide_x[i] * -1) + (app.efe_draw_st_time - app.efe_draw_time) * app.efe_draw_slide_spd[i]), i * KEY_DIR_6, 0x438 - (app.efe_draw_st_time - app.efe_draw_time) * app.efe_draw_slide_spd[i], 7);
					_fillRect((xx - 120 + (app.efe_draw_slide_x[i] * -1) + (app.efe_draw_st_time - app.efe_draw_time) * app.efe_draw_slide_spd[i]) + 4, i * KEY_DIR_6 + 7, 0x438 - (app.efe_draw_st_time - app.efe_draw_time) * app.efe_draw_slide_spd[i] - 4, 7);
					_fillRect((xx - 120 + (app.efe_draw_slide_x[i] * -1) + (app.efe_draw_st_time - app.efe_draw_time) * app.efe_draw_slide_spd[i]) + 8, i * KEY_DIR_6 + 14, 0x438 - (app.efe_draw_st_time - app.efe_draw_time) * app.efe_draw_slide_spd[i] - 8, 6);
				}
				else
				{	/* 後半 */
					_fillRect((xx - 120 + (app.efe_draw_slide_x[i] * -1) + (app.efe_draw_st_time - app.efe_draw_time) * app.efe_draw_slide_spd[i]) + 8, i * KEY_DIR_6, 0x438 - (app.efe_draw_st_time - app.efe_draw_time) * app.efe_draw_slide_spd[i] - 8, 6);
					_fillRect((xx - 120 + (app.efe_draw_slide_x[i] * -1) + (app.efe_draw_st_time - app.efe_draw_time) * app.efe_draw_slide_spd[i]) + 4, i * KEY_DIR_6 + 6, 0x438 - (app.efe_draw_st_time - app.efe_draw_time) * app.efe_draw_slide_spd[i] - 4, 7);
					_fillRect((xx - 120 + (app.efe_draw_slide_x[i] * -1) + (app.efe_draw_st_time - app.efe_draw_time) * app.efe_draw_slide_spd[i]), i * KEY_DIR_6 + KEY_DIR_SC_DN, 0x438 - (app.efe_draw_st_time - app.efe_draw_time) * app.efe_draw_slide_spd[i], 7);
				}
			}
			break;

		case 21:
			/* 扉のズーム演出効果 */
			layer_zoom[1] = (float)(app.efe_para_fix[0] / 65536.0f + (app.efe_draw_next_bg / 65536.0f) * (app.efe_draw_st_time - app.efe_draw_time));
			break;

		case 22:
			/* 演出効果：立ち絵差分入れ替え */
			i = (app.efe_draw_st_time - app.efe_draw_time) / 2;
			if (i < 3) {
				if ((i % 2) == 0) {
					__setColor(app, 0xffffff);
					_fillRect(0, 0, 960, 640);
				}
			}
			else if (i < 11) {
				i -= 3;
				SprReqSubF(shared_data.all_img[KEY_DIR_25], xx, yy, (i % 2) * 256, (i / 2) * 128, 256, 128, 0, 0, (r + 2) / 256f, (h + 2) / 128f, 0, -1, 0, 100, 100);
			} else {
				__setColor(app, 0x000000);
				_fillRect(0, 0, 960, 640);
			}
			break;
		}
	}

	/*
		演出効果を操作する
		*/
	bool disp_efe_ctrl(GameLib app)
	{	/*
	   戻り値 : 1なら画面演出終了
	*/
	bool ret_flg = false;

		// Only on the first call, while time still equals its start, the listed flags clear
		// scr_flg[59].
		if (app.efe_draw_time == app.efe_draw_st_time)
		{
			if (app.efe_draw_flg == 2 || app.efe_draw_flg == 4 || app.efe_draw_flg == 8 || app.efe_draw_flg == 11 || app.efe_draw_flg == KEY_DIR_SC_DN || app.efe_draw_flg == KEY_DIR_1 || app.efe_draw_flg == KEY_DIR_5)
			{
				app.scr_flg[59] = 0;
			}
		}
		// Returns true on the call where the countdown reaches zero. The listed flags then set
		// not_flip_cnt and set scr_flg[59] to 1, or to 3 for KEY_DIR_2.
		app.efe_draw_time--;
		if (app.efe_draw_time == 0)
		{	/* app.efe_draw_setがクリアされた瞬間 */
			ret_flg = true;
			if (app.efe_draw_flg == 3 || app.efe_draw_flg == 6 || app.efe_draw_flg == 5 || app.efe_draw_flg == 9 || app.efe_draw_flg == KEY_DIR_SC_UP || app.efe_draw_flg == 14 || app.efe_draw_flg == KEY_DIR_2 || app.efe_draw_flg == KEY_DIR_6 || app.efe_draw_flg == KEY_DIR_8)
			{
				app.not_flip_cnt = 1;
				if (app.efe_draw_flg != KEY_DIR_2) app.scr_flg[59] = 1;
				else app.scr_flg[59] = 3;
			}
			else if (app.efe_draw_flg == KEY_DIR_7)
			{
				// Sets the final zoom directly from spd, so rounding in the fixed-point step does
				// not remain.
				layer_zoom[1] = app.efe_draw_spd / 100.0f;
				if (app.efe_draw_spd == 100) zoom_normal_flg = 1;
			}

			// Bit 0x80 marks the effect finished while keeping its number in the low bits, which
			// the & 127 test below reads.
			app.efe_draw_flg = (app.efe_draw_flg | 0x80);

			if (app.game_end_flg <= 1)
			{	/* 終了画面以外の時 */
				// Phase 1 is followed by an optional warp (efe_wait_worp_x of -1 means none). When
				// scr_hensu[6] is 0, phase 3 starts through efe_wait_set, which calls efe_set and
				// replaces the finished flag. When phase 3 finishes, both the phase and the flag
				// are set to 0.
				if (app.efe_wait_pha == 1)
				{
					app.efe_wait_pha = 2;
					if (app.efe_wait_worp_x != -1)
					{
						chara_worp(app, app.efe_wait_worp_x, app.efe_wait_worp_y, app.efe_wait_worp_muki);
						app.efe_wait_worp_x = -1;
					}
					if (app.scr_hensu[6] == 0)
					{	/* 画面表示タイプによって設定 */
						efe_wait_set(app, 3);
					}
				}
				else if (app.efe_wait_pha == 3)
				{
					app.efe_wait_pha = 0;
					app.efe_draw_flg = 0;
				}

				// Switches the game phase after the effect. When the finished effect was 14, a new
				// effect starts with time 5, which efe_set doubles to 10.
				if (app.efe_end_next_pha != 0)
				{
					app.gamPha = app.efe_end_next_pha;
					app.efe_end_next_pha = -1;
					if ((app.efe_draw_flg & 127) == 14)
					{
						efe_set(app, KEY_DIR_SC_DN, 5, 0, 0, 0);
					}
				}
			}
		}

		return ret_flg;
	}
	/*
		演出効果開始設定
		*/
	void efe_wait_set(GameLib app, int pha)
	{
		int x, y;

		// With several views, the loop scans down from scr_hensu[290] for the view whose
		// scr_hensu[291 + i] holds plyIdx. The player's position is then taken relative to that
		// view's scroll and offset.
		if (app.scr_hensu[290] > 0)
		{	/* ２画面表示 */
			int i;
			int j = app.plyIdx;
			for (i = app.scr_hensu[290]; i >= 0; i--)
			{
				if (app.scr_hensu[291 + i] == j) break;
			}
			x = app.gchr_x[j] - app.v2_scr_x[i] + KEY_DIR_16 + app.v2_scr_ofs_x[i];
			y = app.gchr_y[j] - app.v2_scr_y[i] + KEY_DIR_16 + app.v2_scr_ofs_y[i];
		}
		else
		{	/* 画面２面以下 */
			// With one view, the position is taken relative to scr_now_x and scr_now_y, using
			// character v2_scr_chr.
			x = app.gchr_x[app.v2_scr_chr] - app.scr_now_x + KEY_DIR_16;
			y = app.gchr_y[app.v2_scr_chr] - app.scr_now_y + KEY_DIR_16;
		}

		// Phases 1 and 4 start the KEY_DIR_SC_UP zoom and phase 3 starts effect 11, each centered
		// on the point above. Only phases 1 and 3 set efe_wait_pha, so only they continue the
		// chain in disp_efe_ctrl.
		switch (pha)
		{
		case 1:
			efe_set(app, KEY_DIR_SC_UP, 4, x, y, 0);
			app.efe_wait_pha = 1;
			break;
		case 3:
			efe_set(app, 11, 4, x, y, 0);
			app.efe_wait_pha = 3;
			break;
		case 4:
			efe_set(app, KEY_DIR_SC_UP, 4, x, y, 0);
			break;
		}
	}
	/* === その他 === */

	/*-----------------------------------------
		イベント発生条件チェック
	*/
	short chk_event(GameLib app, int place, int chk_num)
	{
		int i, j;
		short[][][] t;
		// Each block in t[chk_num] holds an event number at index 0 followed by condition words.
		t = eve_field_map_tbl;

		short now_access_block_length = (short)t[chk_num].Length;
		short k, block_length;
		short iii, jj, kk, l, m;
		short result = 0;
		short ret = 9999;

		for (k = 0; k < now_access_block_length; k++)
		{	/* ブロック数ループ */
			iii = t[chk_num][k][0];		// iii = 変更チェック番号
			// A negative event number ends the list. scr_flg[230 + event number] being nonzero
			// marks the event as already started, and such blocks are skipped.
			if (iii < 0) break;	/* 終了判定 */

			if (app.scr_flg[(int)(iii + 230)] == 0)
			{	/* イベント起動していない */
				result = 0;
				if (t[chk_num][k].Length > 1)
				{
					for (i = 1, j = t[chk_num][k].Length; i < j; i++)
					{	/* チェック番号ループ */
						// The high bits select the test and the low 9 bits give an index from 0 to
						// 511. Example: 0x1025 gives test 0x1000 on scr_flg[37].
						jj = (short)(t[chk_num][k][i] & ~511);	/* jj = 数値の上位７ビット */
						kk = (short)(t[chk_num][k][i] & 511);	/* kk = 数値の下位９ビット */

						l = 0;
						// 0x4E00 is the union of the four codes that take a value (0x4000, 0x0800,
						// 0x0400, 0x0200). For these codes the next word is consumed as l, and i
						// advances past it.
						if ((jj & 0x4E00) != 0)
						{	/* l = 対象値取得 */
							i++;
							l = t[chk_num][k][i];
						}

						switch (jj)
						{
						// Each case sets result to 1 when its requirement fails. 0x2000 needs the
						// flag set and 0x1000 needs it clear. 0x0200, 0x0400 and 0x0800 need the
						// value at least, equal to, or at most l. 0x4000 needs at least l of item
						// kk. An unmatched code leaves result at 0.
						case 0x2000:
							if (app.scr_flg[(int)kk] == 0) result = 1;
							break;
						case 0x1000:
							if (app.scr_flg[(int)kk] != 0) result = 1;
							break;
						case 0x0200:
							if (app.scr_hensu[(int)kk] < l) result = 1;
							break;
						case 0x0400:
							if (app.scr_hensu[(int)kk] != l) result = 1;
							break;
						case 0x0800:
							if (app.scr_hensu[(int)kk] > l) result = 1;
							break;
						case 0x4000:
							m = (short)get_have_item_num(app, kk, 0);
							if (m < l) result = 1;
							break;
						}
						if (result != 0) break;
					}
				}
				// Returns the first block, in table order, that is not started and passes every
				// test. When no block qualifies, 9999 is returned.
				if (result == 0)
				{
					ret = iii;
					break;
				}
			}
		}

		return ret;	/* チェックを通過した変更チェック数を返す */
	}


	/*=============================================
		変数から装備と片手・両手を整理後、リストへ追加する
		mode : 0なら初期装備（フィールド装備情報を除外）
	*/
	void item_soubi(GameLib app, int mode, int item_no, int soubi_chr, int ini_soubi, int hp_mode)
	{
		// Forwards all arguments to item_soubi_sub with 0 added as the last argument.
		item_soubi_sub(app, mode, item_no, soubi_chr, ini_soubi, hp_mode, 0);
	}
}
