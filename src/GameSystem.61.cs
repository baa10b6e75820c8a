/*
 * Holds battle helpers that share state on `app` and on this class. They rate a skill's power,
 * check whether a character's gear matches a skill's element, and draw and read touches on a row
 * of page tabs. They also track which grid cells enemies occupy, set camera presets, and look up
 * enemy positions, end-of-battle model offsets and background images. Five groups of 30-slot
 * request tables (color, alpha, translation, rotation, scale) work the same way: a `*_req_set`
 * call claims a free slot, and the matching `*_req_chk` advances every active slot by one step
 * each time it is called.
 */
using UnityEngine;
using UnityEngine.UI;

using System.Security.Cryptography;

public partial class gameSystem {

	/// <summary>
	/// Returns the 1-based index of the first entry in the chosen threshold table that is &gt;= the
	/// skill's power, or the table length + 1 when no entry reaches it. For example, a table
	/// {10,20,30} with power 15 stops at i=1 and returns 2. The loop bound comes from
	/// skl_iryoku_tbl.Length for both tables, so mag_iryoku_tbl needs at least that many entries.
	/// </summary>
	private int skl_star_num_get(gameSystem.GameLib app, int skl_no,int pow_mode)
	{
		int num = 0;
		int i,power,num_all;
		// small_type 2 selects mag_iryoku_tbl and 9 selects skl_iryoku_tbl in the loop below.
		int small_type = 2;

		/* 基本ならスモールタイプ */
		if(skill_data_tbl[skl_no][2] == 2 || skill_data_tbl[skl_no][2] == 4)
		{
			// Column 2 of 2 or 4 starts with the skill table. Column 9 or column 12 matching the
			// listed values then switches back to the magic table.
			small_type = 9;	//初期値
			if(skill_data_tbl[skl_no][9] == 118 || skill_data_tbl[skl_no][12] == -9)
			{
				small_type = 2;
			}

		}


		// Power is taken for the actor at the head of the action queue, btl_act_que_tbl[0].
		power = skl_pw_data_get(app, skl_no, app.btl_act_que_tbl[0], pow_mode);/** 技威力 */

		num_all = skl_iryoku_tbl.Length;
		for(i=0;i<num_all;i++) {
			if(small_type == 9) {
				if(skl_iryoku_tbl[i] >= power) {
					break;
				}
			}
			else {
				if(mag_iryoku_tbl[i] >= power) {
					break;
				}
			}
		}
		num = i + 1;

		return num;
	}
	/// <summary>
	/// Returns 1 or 0. Each character has three consecutive slots at 872+chr*3. The first slot only
	/// has to equal the skill element. The other two must also reach the skill's required level in
	/// column 6. Either equipment check (134 or 246) also passes.
	/// </summary>
	private int chr_zoku_chk(gameSystem.GameLib app, int chr,int skill_no)
	{	/* 技の属性が武器か魔法の属性になって、武器・魔法が１以上装備されていればＯＫ */

		// Maps an element id stored in slot 873/874 to the base of a per-character level table, so
		// a slot value other than -1 must be 0..4.
		int[] zoku_hensu = {896,904,912,920,928};
		int narabi = btl_narabi_idx_get(app, chr);
		int skill_zoku = skill_zoku_get(skill_no);
		int attr_r=0,attr_l=0;

		if(app.scr_hensu[873+chr*3] != -1 ) {
			// The level is stored value + 1, capped by scr_hensu[848+chr]. The left side below
			// uses the cap at 856+chr instead.
			attr_r = app.scr_hensu[zoku_hensu[(int)app.scr_hensu[873+chr*3]]+chr]+1;
			if(attr_r > app.scr_hensu[848+chr]) {
				attr_r = app.scr_hensu[848+chr];
			}
		}

		if(app.scr_hensu[874+chr*3] != -1 ) {
			attr_l = app.scr_hensu[zoku_hensu[(int)app.scr_hensu[874+chr*3]]+chr]+1;
			if(attr_l > app.scr_hensu[856+chr]) {
				attr_l = app.scr_hensu[856+chr];
			}
		}

		if(app.scr_hensu[872+chr*3] ==  skill_zoku
		|| (app.scr_hensu[873+chr*3] == skill_zoku && attr_r >= skill_data_tbl[skill_no][6])
		|| (app.scr_hensu[874+chr*3] == skill_zoku && attr_l >= skill_data_tbl[skill_no][6])
		|| chr_soubi_chk(app, narabi, 134) != 0		//属性武器エンチャ付与
		|| chr_soubi_chk(app, narabi, 246) != 0		//属性武器内蔵エンチャ
		) {
			return 1;
		}
		return 0;
	}
	/// <summary>
	/// Draws max tabs of pattern 238 centred on x, spaced ofx apart. Tab i's left edge is x -
	/// width/2 - (max-1)*(ofx/2) + i*ofx. For example, x=200, width=40, ofx=50, max=3 gives edges
	/// 130, 180 and 230.
	/// </summary>
	private void page_window_draw(gameSystem.GameLib app, int x,int y,int width,int ofx,int max,int sel,int add,int dist)
	{
		int i,add_a;

		// Horizontal scale in percent that stretches pattern 238 to the requested width.
		add_a = width * 100 / get_ptn_width(app, 238);

		// While add is nonzero, the green bar is drawn at sel shifted left by about ofx*add/dist;
		// the 0xffff multiply and divide keep that integer step from truncating early.
		if(add != 0) {
			__setColor(app, 0x00ff00);
			_fillRect(x - width/2 - (max-1)*(ofx/2)+sel*ofx - ofx*0xffff/dist*add/0xffff + 6,y+6,width-12,16);
		}

		for(i=0;i<max;i++) {
			// The pulsing highlight is drawn only when no slide is in progress.
			if(i == sel && add == 0) {
				fillRectRGB(x - width/2 - (max-1)*(ofx/2)+i*ofx + 6,y+6,width-12,16,(((255*icade_col_par_get()/100)&0xff)<<8) | -0x1000000,0,1);
			}
			draw_ptn_sub2(app, 238,x - width/2 - (max-1)*(ofx/2)+i*ofx,y,add_a,100,0,100,100,0,0,0,0,0,0);
		}
	}
	/// <summary>
	/// Clears the tracked touch slot and tab; -1 means nothing is tracked.
	/// </summary>
	private void page_window_touch_init(gameSystem.GameLib app)
	{
		page_window_touch_id = -1;
		page_window_touch_idx = -1;
	}

	/// <summary>
	/// Returns tab index + 1 when a tracked press is confirmed on the tab it started on, otherwise
	/// 0. Three touch points are scanned. Each tab's hit box is width wide and 28 tall, using the
	/// same left edges as page_window_draw.
	/// </summary>
	private int page_window_touch_ctrl(gameSystem.GameLib app, int x,int y,int width,int ofx,int max,int sel)
	{
		int i,px;
		int j = 0;
		int add = 0;

		// The tab coordinates are shifted by the screen offset so they compare against the touch
		// positions.
		x += screen_ofx;
		y += screen_ofy;

		for(i=0;i<3;i++) {
			// Only touches that are down now but were up last frame are considered, and once a
			// touch is tracked only that slot.
			if(touch_pos_x[i] != -1 && last_touch_pos_x[i] == -1) {
				if(page_window_touch_id == -1 || page_window_touch_id == i) {
					for(j=0;j<max;j++) {
						px = x - width/2 - (max-1)*(ofx/2)+j*ofx;
						// The press must have started inside the tab; a tracked touch also counts
						// if its current position is inside.
						if(first_touch_pos_x[i] > px && first_touch_pos_x[i] < px + width
						&& first_touch_pos_y[i] > y && first_touch_pos_y[i] < y + 28) {
							break;
						}
						if(page_window_touch_id != -1) {
							if(touch_pos_x[i] > px && touch_pos_x[i] < px + width
							&& touch_pos_y[i] > y && touch_pos_y[i] < y + 28) {
								break;
							}
						}
					}
					// Leaves the touch loop on the first hit, so i < 3 afterwards means some tab
					// was hit at j.
					if(j < max) {
						break;
					}
				}
			}
		}
		if(i < 3) {
			// The first hit claims the touch slot and tab. A later hit on a different tab cancels
			// the tab choice but keeps the slot.
			if(page_window_touch_id == -1) {
				page_window_touch_id = i;//タッチ情報確保
				page_window_touch_idx = j;//タッチ情報確保
			}
			else if(page_window_touch_idx != -1 && page_window_touch_idx != j) {
				page_window_touch_idx = -1;//タッチ情報確保
			}
		}
		else {
			// This branch runs in any call without a new hit. If a tab was claimed and the tracked
			// touch's previous-frame position lies on that same tab, the method reports it.
			if(page_window_touch_idx != -1) {
				for(i=0;i<3;i++) {
					if(last_touch_pos_x[i] != -1 && page_window_touch_id == i) {
						for(j=0;j<max;j++) {
							px = x - width/2 - (max-1)*(ofx/2)+j*ofx;
							if(last_touch_pos_x[i] > px && last_touch_pos_x[i] < px + width
							&& last_touch_pos_y[i] > y && last_touch_pos_y[i] < y + 28) {
								break;
							}
						}
						if(j < max && page_window_touch_idx == j) {
							break;
						}
					}
				}
				if(i < 3) {
					add = page_window_touch_idx + 1;
				}
			}
			// Tracking is cleared whether or not a tab was reported.
			page_window_touch_id = -1;//タッチ情報確保
			page_window_touch_idx = -1;//タッチ情報確保
		}
		return add;
	}

	/// <summary>
	/// Returns 1 if some cell of the 3x3 area grid (cells 0..8 map to areas 4..12) can take an
	/// enemy of the given size. The right column (i % 3 == 2) is always skipped. Size 4 needs cell
	/// i and the cell below it, i+3, both free; size 4 and size 2 scan only the first two rows.
	/// Example: size 4 at i=0 checks areas 4 and 7. Size 1 also skips cell 7.
	/// </summary>
	private int area_free_chk(gameSystem.GameLib app, int size, int cnt)
	{
		int num = 0;
		int i;
		int loop;

		loop = 9;
		if(size == 4 || size == 2) {
			loop = 6;
		}
		for(i=0;i<loop;i++) {
			if(i % 3 != 2) {
				if(size == 4) {	//横に２つ取る
					if(i/3 != 2
					&& area_chr_chk(app, 4+i, 1) == 0
					&& area_chr_chk(app, 4+i+3, 1) == 0) {
						break;
					}
				}
				else if(size == 1) {
					if(i != 7
					&& area_chr_chk(app, 4+i, 1) == 0) {
						break;
					}
				}
				else {
					if(area_chr_chk(app, 4+i, 1) == 0) {
						break;
					}
				}
			}
		}
		// The loop only ends early on a free fit, so i != loop means one was found.
		if(i != loop) {
			num = 1;
		}
		return num;
	}
	/// <summary>
	/// Frees the first six grid entries that hold idx; idx -1 frees all six.
	/// </summary>
	private void area_data_del(gameSystem.GameLib app, int idx)
	{
		int i;

		for(i=0;i<6;i++) {
			if(app.area_emy_idx_tbl[i] == idx || idx == -1) {
				app.area_emy_idx_tbl[i] = -1;
			}
		}
	}

	private void set_3d_camera(gameSystem.GameLib app, int type, int mode, int time, int wait)
	{
		// Same as set_3d_camera_sub with no offset.
		set_3d_camera_sub(app, type, mode, time, wait, UnityEngine.Vector3.zero);
	}

	private void set_3d_camera_sub(gameSystem.GameLib app, int type, int mode, int time, int wait, UnityEngine.Vector3 ofs_tvec)
	{
		// Row type of btl_cam_dat holds position (columns 0-2), Euler angles (3-5) and field of
		// view (6). It is applied only when the type differs from btl_gcam_type, so repeating the
		// same type does nothing.
		if(app.btl_gcam_type != type) {
			float px,py,pz;
			px = 0f;
			py = 0f;
			pz = 0f;
			_cam = new UnityEngine.Vector3(btl_cam_dat[type,0] + px, btl_cam_dat[type,1] + py, btl_cam_dat[type,2] + pz);
			_rot = UnityEngine.Quaternion.Euler(btl_cam_dat[type,3], btl_cam_dat[type,4], btl_cam_dat[type,5]);
			field_of_view = btl_cam_dat[type,6];
			app.btl_gcam_type = type;
		}
	}

	private void area_emy_idx_set(gameSystem.GameLib app, int area, int idx, int size)
	{
		// The area number becomes a 0-based grid cell, matching the 4+i mapping in area_free_chk.
		area -= 4;
		if(size == 4) {
			// Size 4 occupies the cell and the one three entries later, the same pair
			// area_free_chk tests.
			app.area_emy_idx_tbl[area  ] = (sbyte)idx;
			app.area_emy_idx_tbl[area+3] = (sbyte)idx;
		}
		else if(size == 2) {
			// Size 2 marks all nine cells regardless of area.
			for(int i=0;i<9;i++) {
				app.area_emy_idx_tbl[i] = (sbyte)idx;
			}
		}
		else {
			app.area_emy_idx_tbl[area] = (sbyte)idx;
		}
	}

	/// <summary>
	/// Claims the first free slot (column 0 == -1) of 30. Column 0 holds the character, 1-3 the RGB
	/// target in 0..255, 4 the step count, 5 the delay and 6 the current step. When all slots are
	/// busy the request is dropped.
	/// </summary>
	private void btl_chr_color_req_set(gameSystem.GameLib app, int idx, int r,int g,int b,int time,int wait)
	{
		int i;

		for(i=0;i<30;i++) {
			if(app.btl_chr_color_req[i,0] == -1) {
				app.btl_chr_color_req[i,0] = (short)idx;
				app.btl_chr_color_req[i,1] = (short)r;
				app.btl_chr_color_req[i,2] = (short)g;
				app.btl_chr_color_req[i,3] = (short)b;
				app.btl_chr_color_req[i,4] = (short)time;
				app.btl_chr_color_req[i,5] = (short)wait;
				app.btl_chr_color_req[i,6] = 0;
				break;
			}
		}
	}
	/// <summary>
	/// Counts down each slot's delay, then blends from the character's stored color toward the
	/// target by step/time. The stored color is not updated until the end, so the start point stays
	/// fixed. With time 4, steps 0..4 give 0, .25, .5, .75 and 1, and the slot is freed on the
	/// fifth active call.
	/// </summary>
	private void btl_chr_color_req_chk(gameSystem.GameLib app)
	{
		int i;
		float par,add_par;

		for(i=0;i<30;i++) {
			if(app.btl_chr_color_req[i,0] != -1) {
				if(app.btl_chr_color_req[i,5] == 0) {
					int chr = app.btl_chr_color_req[i,0];
					UnityEngine.Color cs,cg,c;

					par = 1.0f / app.btl_chr_color_req[i,4];

					add_par = par * app.btl_chr_color_req[i,6];

					cs = new UnityEngine.Color(app.btl_chr_col[chr,0],app.btl_chr_col[chr,1],app.btl_chr_col[chr,2],app.btl_chr_alpha[chr] / 100.0f);
					cg = new UnityEngine.Color(app.btl_chr_color_req[i,1] / 255.0f,app.btl_chr_color_req[i,2] / 255.0f,app.btl_chr_color_req[i,3] / 255.0f,app.btl_chr_alpha[chr] / 100.0f);

					c = UnityEngine.Color.Lerp(cs,cg,add_par);

					if(app.btl_chr_color_req[i,6] >= app.btl_chr_color_req[i,4]) {
						// Only characters below btl_chr_max keep the final color as their new
						// base.
						if(chr < app.btl_chr_max) {	//味方の時保存
							app.btl_chr_col[chr,0]  = cg.r;
							app.btl_chr_col[chr,1]  = cg.g;
							app.btl_chr_col[chr,2]  = cg.b;
						}
						app.btl_chr_color_req[i,0] = -1;
						app.btl_chr_color_req[i,1] = -1;
						app.btl_chr_color_req[i,2] = -1;
						app.btl_chr_color_req[i,3] = -1;
						app.btl_chr_color_req[i,4] = -1;
						app.btl_chr_color_req[i,5] = -1;
						app.btl_chr_color_req[i,6] = 0;
					}
					else {
						app.btl_chr_color_req[i,6]++;
					}

					g3d_col_set_chr(app, chr, c.r, c.g, c.b, app.btl_chr_alpha[chr] / 100.0f, 0);
				}
				else {
					app.btl_chr_color_req[i,5]--;
				}
			}
		}
	}
	/// <summary>
	/// Column 0 holds the character, 1 the target alpha in percent, 2 the step count, 3 the delay
	/// and 4 the current step.
	/// </summary>
	private void btl_chr_alpha_req_set(gameSystem.GameLib app, int idx, int alpha,int time,int wait)
	{
		int i;

		for(i=0;i<30;i++) {
			if(app.btl_chr_alpha_req[i,0] == -1) {
				app.btl_chr_alpha_req[i,0] = (short)idx;
				app.btl_chr_alpha_req[i,1] = (short)alpha;
				app.btl_chr_alpha_req[i,2] = (short)time;
				app.btl_chr_alpha_req[i,3] = (short)wait;
				app.btl_chr_alpha_req[i,4] = 0;
				break;
			}
		}
	}
	private void btl_chr_alpha_req_chk(gameSystem.GameLib app)
	{
		int i;

		for(i=0;i<30;i++) {
			if(app.btl_chr_alpha_req[i,0] != -1) {
				if(app.btl_chr_alpha_req[i,3] == 0) {
					int add_a;
					int chr = app.btl_chr_alpha_req[i,0];
					float alpha;

					if(chr < app.btl_chr_max) {
						// Integer interpolation from the stored alpha. For example, stored 100,
						// target 0, time 10 and step 3 give add_a = -30 and alpha 0.70. Characters
						// at or above btl_chr_max always start from 100.
						add_a = (app.btl_chr_alpha_req[i,1] - app.btl_chr_alpha[chr]) * app.btl_chr_alpha_req[i,4] / app.btl_chr_alpha_req[i,2];
						alpha = (app.btl_chr_alpha[chr] + add_a) / 100.0f;
					}
					else {
						add_a = (app.btl_chr_alpha_req[i,1] - 100) * app.btl_chr_alpha_req[i,4] / app.btl_chr_alpha_req[i,2];
						alpha = (100 + add_a) / 100.0f;
					}
					// On the last step the exact target is used, so truncation never leaves the
					// final alpha off.
					if(app.btl_chr_alpha_req[i,4] >= app.btl_chr_alpha_req[i,2]) {
						alpha = app.btl_chr_alpha_req[i,1] / 100.0f;
						if(chr < app.btl_chr_max) {	//味方の時保存
							app.btl_chr_alpha[chr] = app.btl_chr_alpha_req[i,1];
						}
						app.btl_chr_alpha_req[i,0] = -1;
						app.btl_chr_alpha_req[i,1] = -1;
						app.btl_chr_alpha_req[i,2] = -1;
						app.btl_chr_alpha_req[i,3] = -1;
						app.btl_chr_alpha_req[i,4] = 0;
					}
					else {
						app.btl_chr_alpha_req[i,4]++;
					}
					g3d_col_set_chr(app, chr, app.btl_chr_col[chr,0], app.btl_chr_col[chr,1], app.btl_chr_col[chr,2], alpha, 0);
				}
				else {
					app.btl_chr_alpha_req[i,3]--;
				}
			}
		}
	}

	/// <summary>
	/// Column 0 holds the target index (KEY_DIR_8 means the camera), 1 the step count, 2 the delay,
	/// 3 the step, 4 the target FOV * 100 and 5 the per-step FOV change, filled in later. reqf[i,0]
	/// is the target position and reqf[i,1] the start, captured on the first active step.
	/// </summary>
	private void btl_chr_trans_req_set(gameSystem.GameLib app, int idx, UnityEngine.Vector3 vec, float fov, int time,int wait)
	{
		int i;

		for(i=0;i<30;i++) {
			if(app.btl_chr_trans_req[i,0] == -1) {
				app.btl_chr_trans_req[i,0] = (short)idx;
				app.btl_chr_trans_req[i,1] = (short)time;
				app.btl_chr_trans_req[i,2] = (short)wait;
				app.btl_chr_trans_req[i,4] = (short)(fov * 100.0f);
				app.btl_chr_trans_req[i,3] = 0;
				app.btl_chr_trans_reqf[i,0] = vec;
				app.btl_chr_trans_reqf[i,1].x = 0.0f;
				app.btl_chr_trans_reqf[i,1].y = 0.0f;
				app.btl_chr_trans_reqf[i,1].z = 0.0f;
				app.chr_move_flg = true;
				break;
			}
		}
	}
	/// <summary>
	/// Sets chr_move_flg while any slot is active. Player indices below btl_ply_max map through
	/// scr_hensu[269+idx], and others map to object 8 + idx - btl_ply_max.
	/// </summary>
	private void btl_chr_trans_req_chk(gameSystem.GameLib app)
	{
		int i,j,loop;
		int chr = 0;
		float par,add_par;
		UnityEngine.Vector3 set_v = new UnityEngine.Vector3(0.0f,0.0f,0.0f);

		for(i=0;i<30;i++) {
			if(app.btl_chr_trans_req[i,0] != -1) {
				app.chr_move_flg = true;
				if(app.btl_chr_trans_req[i,2] == 0) {
					int change = app.btl_chr_trans_req[i,0];
					if(change == KEY_DIR_8) {//カメラ
						if(app.btl_chr_trans_req[i,3] == 0) {
							app.btl_chr_trans_reqf[i,1] = app.kp_cam;
							// FOV change per step, in hundredths truncated to short. The exact FOV
							// is restored on the last step.
							app.btl_chr_trans_req[i,5] = (short)((app.btl_chr_trans_req[i,4] - field_of_view * 100.0f) / app.btl_chr_trans_req[i,1]);
						}
					}
					else {
						if(change < app.btl_ply_max) {
							chr = app.scr_hensu[269+change];
						}
						else {
							chr = 8 + change - app.btl_ply_max;
						}
						if(app.btl_chr_trans_req[i,3] == 0 && GSYS.cobj_data_obj[chr] != null) {
							app.btl_chr_trans_reqf[i,1] = GSYS.cobj_data_obj[chr].transform.position;
						}
					}

					// Ease-out progress: the sum over earlier steps of (1.5 - j/time)/time. With
					// time 4 and step 2 this gives 0.375 + 0.3125 = 0.6875. The full sum reaches 1
					// + 1/(2*time), and Vector3.Lerp clamps anything past 1.
					par = 1.0f / app.btl_chr_trans_req[i,1];

					add_par = 0.0f;
					loop = app.btl_chr_trans_req[i,3];
					for(j=0;j<loop;j++) {
						add_par += par*1.5f - par * j / app.btl_chr_trans_req[i,1];
					}
					set_v = UnityEngine.Vector3.Lerp(app.btl_chr_trans_reqf[i,1], app.btl_chr_trans_reqf[i,0], add_par);

					if(change == KEY_DIR_8 && app.btl_chr_trans_req[i,5] != 0) {
						add_par = app.btl_chr_trans_req[i,5] / 100.0f;
						field_of_view += add_par;
					}


					// Completion snaps to the target and frees the slot. Columns 4 and 5 are left
					// as they are.
					if(app.btl_chr_trans_req[i,3] >= app.btl_chr_trans_req[i,1]) {
						set_v = app.btl_chr_trans_reqf[i,0];
						if(change == KEY_DIR_8) {	//カメラ
							field_of_view = app.btl_chr_trans_req[i,4] / 100.0f;
						}
						app.btl_chr_trans_req[i,0] = -1;
						app.btl_chr_trans_req[i,1] = -1;
						app.btl_chr_trans_req[i,2] = -1;
						app.btl_chr_trans_req[i,3] = -1;
						app.btl_chr_trans_reqf[i,0].x = 0;
						app.btl_chr_trans_reqf[i,0].y = 0;
						app.btl_chr_trans_reqf[i,0].z = 0;
						app.btl_chr_trans_reqf[i,1].x = 0;
						app.btl_chr_trans_reqf[i,1].y = 0;
						app.btl_chr_trans_reqf[i,1].z = 0;
					}
					else {
						app.btl_chr_trans_req[i,3]++;
					}
					// A camera result goes into _cam. A model is moved only if its object exists.
					if(change == KEY_DIR_8) {	//カメラ
						_cam = set_v;
					}
					else if(GSYS.cobj_data_obj[chr] != null) {
						GSYS.cobj_data_obj[chr].transform.position = set_v;
					}
				}
				else {
					app.btl_chr_trans_req[i,2]--;
				}
			}
		}
	}

	/// <summary>
	/// Same slot layout as translation, with the target given as Euler angles.
	/// </summary>
	private void btl_chr_rotate_req_set(gameSystem.GameLib app, int idx, UnityEngine.Vector3 vec, int time,int wait)
	{
		int i;

		for(i=0;i<30;i++) {
			if(app.btl_chr_rotate_req[i,0] == -1) {
				app.btl_chr_rotate_req[i,0] = (short)idx;
				app.btl_chr_rotate_req[i,1] = (short)time;
				app.btl_chr_rotate_req[i,2] = (short)wait;
				app.btl_chr_rotate_req[i,3] = 0;
				app.btl_chr_rotate_reqf[i,0] = UnityEngine.Quaternion.Euler(vec);
				app.btl_chr_rotate_reqf[i,1] = UnityEngine.Quaternion.identity;
				app.chr_move_flg = true;
				break;
			}
		}
	}
	/// <summary>
	/// Same as btl_chr_rotate_req_set but takes the target rotation directly.
	/// </summary>
	private void btl_chr_rotate_req_set2(gameSystem.GameLib app, int idx, UnityEngine.Quaternion qua, int time,int wait)
	{
		int i;

		for(i=0;i<30;i++) {
			if(app.btl_chr_rotate_req[i,0] == -1) {
				app.btl_chr_rotate_req[i,0] = (short)idx;
				app.btl_chr_rotate_req[i,1] = (short)time;
				app.btl_chr_rotate_req[i,2] = (short)wait;
				app.btl_chr_rotate_req[i,3] = 0;
				app.btl_chr_rotate_reqf[i,0] = qua;
				app.btl_chr_rotate_reqf[i,1] = UnityEngine.Quaternion.identity;
				app.chr_move_flg = true;
				break;
			}
		}
	}
	/// <summary>
	/// Uses the same eased progress as btl_chr_trans_req_chk, blended with Quaternion.Lerp. The
	/// camera starts from kp_qua and writes to _rot.
	/// </summary>
	private void btl_chr_rotate_req_chk(gameSystem.GameLib app)
	{
		int i,j,loop;
		int chr = 0;
		float par,add_par;
		UnityEngine.Quaternion set_q = UnityEngine.Quaternion.identity;

		for(i=0;i<30;i++) {
			if(app.btl_chr_rotate_req[i,0] != -1) {
				app.chr_move_flg = true;
				if(app.btl_chr_rotate_req[i,2] == 0) {
					int change = app.btl_chr_rotate_req[i,0];
					if(change == KEY_DIR_8) {//カメラ
						if(app.btl_chr_rotate_req[i,3] == 0) {
							app.btl_chr_rotate_reqf[i,1] = app.kp_qua;
						}
					}
					else {
						if(change < app.btl_ply_max) {
							chr = app.scr_hensu[269+change];
						}
						else {
							chr = 8 + change - app.btl_ply_max;
						}
						if(app.btl_chr_rotate_req[i,3] == 0 && GSYS.cobj_data_obj[chr] != null) {
							app.btl_chr_rotate_reqf[i,1] = GSYS.cobj_data_obj[chr].transform.rotation;
						}
					}

					par = 1.0f / app.btl_chr_rotate_req[i,1];

					add_par = 0.0f;
					loop = app.btl_chr_rotate_req[i,3];
					for(j=0;j<loop;j++) {
						add_par += par*1.5f - par * j / app.btl_chr_rotate_req[i,1];
					}

					set_q = UnityEngine.Quaternion.Lerp(app.btl_chr_rotate_reqf[i,1], app.btl_chr_rotate_reqf[i,0], add_par);

					if(app.btl_chr_rotate_req[i,3] >= app.btl_chr_rotate_req[i,1]) {
						set_q = app.btl_chr_rotate_reqf[i,0];
						app.btl_chr_rotate_req[i,0] = -1;
						app.btl_chr_rotate_req[i,1] = -1;
						app.btl_chr_rotate_req[i,2] = -1;
						app.btl_chr_rotate_req[i,3] = -1;
						app.btl_chr_rotate_reqf[i,0] = UnityEngine.Quaternion.identity;
						app.btl_chr_rotate_reqf[i,1] = UnityEngine.Quaternion.identity;
					}
					else {
						app.btl_chr_rotate_req[i,3]++;
					}

					if(change == KEY_DIR_8) {//カメラ
						_rot = set_q;
					}
					else if(GSYS.cobj_data_obj[chr] != null) {
						GSYS.cobj_data_obj[chr].transform.rotation = set_q;
					}
				}
				else {
					app.btl_chr_rotate_req[i,2]--;
				}
			}
		}
	}

	/// <summary>
	/// Column 4 holds the target scale * 100, and column 5 captures the current x scale * 100 when
	/// the request is made.
	/// </summary>
	private void btl_chr_scale_req_set(gameSystem.GameLib app, int idx, int scale,int time,int wait)
	{
		int i;

		for(i=0;i<30;i++) {
			if(app.btl_chr_scale_req[i,0] == -1) {
				app.btl_chr_scale_req[i,0] = (short)idx;
				app.btl_chr_scale_req[i,1] = (short)time;
				app.btl_chr_scale_req[i,2] = (short)wait;
				app.btl_chr_scale_req[i,3] = 0;
				app.btl_chr_scale_req[i,4] = (short)scale;
				app.btl_chr_scale_req[i,5] = (short)(app.btl_chr_scale[idx,0] *100.0f);
				app.chr_move_flg = true;
				break;
			}
		}
	}
	/// <summary>
	/// Adds a linear offset to the stored x and y scale, leaving z unchanged. For example, start
	/// 100, target 150, time 5 and step 2 give 0.1 per step and +0.2. The stored scale changes only
	/// on completion. btl_chr_scale is indexed by request idx, while the model is addressed by the
	/// mapped chr.
	/// </summary>
	private void btl_chr_scale_req_chk(gameSystem.GameLib app)
	{
		int i, idx;
		int chr = 0;

		float par,add_par;

		for(i=0;i<30;i++) {
			if(app.btl_chr_scale_req[i,0] != -1) {
				app.chr_move_flg = true;
				if(app.btl_chr_scale_req[i,2] == 0) {

					idx = app.btl_chr_scale_req[i,0];

					if(idx < app.btl_ply_max) {
						chr = app.scr_hensu[269+idx];
					}
					else {
						chr = 8 + idx - app.btl_ply_max;
					}

					par = (float)(app.btl_chr_scale_req[i,4] - app.btl_chr_scale_req[i,5]) / (float)(app.btl_chr_scale_req[i,1]) / 100.0f;
					add_par = par * app.btl_chr_scale_req[i,3];
					if(app.btl_chr_scale_req[i,3] >= app.btl_chr_scale_req[i,1]) {
						// The remaining gap to the target is folded into the stored x and y, then
						// the offset is zeroed so this frame shows the exact target.
						add_par = app.btl_chr_scale_req[i,4] / 100.0f - app.btl_chr_scale[idx,0];
						app.btl_chr_scale[idx,0] += add_par;
						app.btl_chr_scale[idx,1] += add_par;
						add_par = 0.0f;
						app.btl_chr_scale_req[i,0] = -1;
						app.btl_chr_scale_req[i,1] = -1;
						app.btl_chr_scale_req[i,2] = -1;
						app.btl_chr_scale_req[i,3] = -1;
						app.btl_chr_scale_req[i,4] = 0;
						app.btl_chr_scale_req[i,5] = 0;
					}
					else {
						app.btl_chr_scale_req[i,3]++;
					}
					M_postScale(chr, app.btl_chr_scale[idx,0] + add_par, app.btl_chr_scale[idx,1] + add_par, app.btl_chr_scale[idx,2]);
				}
				else {
					app.btl_chr_scale_req[i,2]--;
				}
			}
		}
	}
	private float emy_pos_get(gameSystem.GameLib app, int emy_idx, int area,int pos)
	{
		// The enemy's size comes from column 1 of its monster_dat_tbl row.
		return emy_pos_get_sub(app, emy_idx, area, pos, app.monster_dat_tbl[emy_idx-app.btl_ply_max][1]);
	}
	/// <summary>
	/// btl_mon_pos_dat holds blocks of 9 rows: the base block, then size 1 (+9), size 4 (+18), size
	/// 2 (+27) and size 8 (+36). A size block is used only when area &lt; 9. Size 8 also shifts pos
	/// 0 by screen_ofx/100.
	/// </summary>
	private float emy_pos_get_sub(gameSystem.GameLib app, int emy_idx, int area,int pos,int size)
	{
		float num = btl_mon_pos_dat[area,  pos];
		if(size == 1) {
			if(area < 9) {
				num = btl_mon_pos_dat[area+9,  pos];
			}
		}
		else if(size == 4) {	//横に２つ取る
			if(area < 9) {
				num = btl_mon_pos_dat[area+9+9,  pos];
			}
		}
		else if(size == 2) {
			if(area < 9) {
				num = btl_mon_pos_dat[area+9+9+9,  pos];
			}
		}
		else if(size == 8) {	//ラスボス
			if(area < 9){
				num = btl_mon_pos_dat[area+9+9+9+9,  pos];
				if(pos == 0) {
					num += screen_ofx / 100.0f;
				}
			}
		}

		// For the listed values of scr_hensu[317], the pos 1 value is pulled forward by 1.0 or
		// 0.3.
		if(app.scr_hensu[317] == 164) {
			if(pos == 1) {	//奥行はちょっと手前
				num -= 1.0f;
			}
		}
		else if(app.scr_hensu[317] == 178 || app.scr_hensu[317] == 180) {
			if(pos == 1) {	//奥行はちょっと手前
				num -= 0.3f;
			}
		}

		return num;
	}
	private void dcount_dat_set(gameSystem.GameLib app, int idx, int num, int wait)
	{
		// Without equipment match 159 the character gets the counter flag and counter status;
		// otherwise only a guard effect is queued.
		if(chr_soubi_chk(app, idx, 159) == 0) {
			btl_chr_flg_set(app, idx, 0x4000000);	//カウンター戦闘中
			stat_counter_set(app, idx, KEY_DIR_2, num,num);
		}
		else {
			dam_draw_req(app, idx, 0,0,14, wait);	//ガード
		}
	}
	private void btl_chr_material_load()
	{
	}
	private void btl_chr_material_set(int obj_idx)
	{
	}

	/// <summary>
	/// Lowers each player with nonzero alpha, and each enemy, by 60 on y. Enemies move only when
	/// btl_short_cut_num &lt; 16. btl_end_fbx_mov_reset puts everyone back at the base height.
	/// </summary>
	private void btl_end_fbx_mov(gameSystem.GameLib app)
	{
		int i;

		for(i=0;i<app.btl_ply_max;i++) {
			if(app.btl_chr_alpha[i] != 0) {	//リザルトの主人公
				M_postTranslate2(app.scr_hensu[269+i], app.btl_chr_pos_dat[i,0] + app.btl_chr_pos[i] * -0.50f , app.btl_chr_pos_dat[i,1] - 60.0f, app.btl_chr_pos_dat[i,2]);
			}
		}
		if(app.btl_short_cut_num < 16) {
			for(i=app.btl_ply_max;i<app.btl_chr_max;i++) {
				// btl_chr_area holds areas from 4, so subtracting 4 gives the 0-based row
				// emy_pos_get expects.
				M_postTranslate2(8 + i - app.btl_ply_max, emy_pos_get(app, i,app.btl_chr_area[i] - 4,0), emy_pos_get(app, i,app.btl_chr_area[i] - 4,1) - 60.0f, emy_pos_get(app, i,app.btl_chr_area[i] - 4,2) + app.btl_chr_pos_ofsz[i]);
			}
		}
	}
	private void btl_end_fbx_mov_reset(gameSystem.GameLib app)
	{
		int i;

		for(i=0;i<app.btl_ply_max;i++) {
			if(app.btl_chr_alpha[i] != 0) {	//リザルトの主人公
				M_postTranslate2(app.scr_hensu[269+i], app.btl_chr_pos_dat[i,0] + app.btl_chr_pos[i] * -0.50f , app.btl_chr_pos_dat[i,1] , app.btl_chr_pos_dat[i,2]);
			}
		}
		// The reset moves every enemy regardless of btl_short_cut_num.
		for(i=app.btl_ply_max;i<app.btl_chr_max;i++) {
			M_postTranslate2(8 + i - app.btl_ply_max, emy_pos_get(app, i,app.btl_chr_area[i] - 4,0), emy_pos_get(app, i,app.btl_chr_area[i] - 4,1) , emy_pos_get(app, i,app.btl_chr_area[i] - 4,2) + app.btl_chr_pos_ofsz[i]);
		}
	}

	private void btl_3d_map_read(int field_num, int mode)
	{
	}
	private void btl_map_png_set(gameSystem.GameLib app, int field_num)
	{
		// Loads the background image for fields 0..15, with field 15 sharing field 5's image.
		// Other values load nothing.
		if(field_num == 0) {
			image_ptn_set_name_png(app, "set",32,btbg00_ptn,1073,50,120);
		}
		else if(field_num == 1) {
			image_ptn_set_name_png(app, "set",32,btbg01_ptn,1073,51,120);
		}
		else if(field_num == 2) {
			image_ptn_set_name_png(app, "set",32,btbg02_ptn,1073,52,120);
		}
		else if(field_num == 3) {
			image_ptn_set_name_png(app, "set",32,btbg03_ptn,1073,53,120);
		}
		else if(field_num == 4) {
			image_ptn_set_name_png(app, "set",32,btbg04_ptn,1073,54,120);
		}
		else if(field_num == 5 || field_num == 15) {
			image_ptn_set_name_png(app, "set",32,btbg05_ptn,1073,55,120);
		}
		else if(field_num == 6) {
			image_ptn_set_name_png(app, "set",32,btbg06_ptn,1073,56,120);
		}
		else if(field_num == 7) {
			image_ptn_set_name_png(app, "set",32,btbg07_ptn,1073,57,120);
		}
		else if(field_num == 8) {
			image_ptn_set_name_png(app, "set",32,btbg08_ptn,1073,58,120);
		}
		else if(field_num == 9) {
			image_ptn_set_name_png(app, "set",32,btbg09_ptn,1073,59,120);
		}
		else if(field_num == 10) {
			image_ptn_set_name_png(app, "set",32,btbg10_ptn,1073,60,120);
		}
		else if(field_num == 11) {
			image_ptn_set_name_png(app, "set",32,btbg11_ptn,1073,61,120);
		}
		else if(field_num == 12) {
			image_ptn_set_name_png(app, "set",32,btbg12_ptn,1073,62,120);
		}
		else if(field_num == 13) {
			image_ptn_set_name_png(app, "set",32,btbg13_ptn,1073,63,120);
		}
		else if(field_num == 14) {
			image_ptn_set_name_png(app, "set",32,btbg14_ptn,1073,64,120);
		}
	}
}
