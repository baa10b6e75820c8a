/*
 * Menu and field-movement helpers. They load bust-up image patterns, draw icon buttons that
 * register touch areas, draw an analog scroll bar and turn its knob position into a list start
 * index, look up skill attributes and bonuses, save the key position, and convert a tap into
 * automatic walking. For tap movement, touch_pos_chg_key snaps the tap to a 60-pixel cell and
 * classifies what is there. It then asks GSYS for a route point, which ply_next_pos_set stores.
 * ply_next_pos_key_get turns the remaining distance into a direction-key bitmask that is written
 * back through mjoy. All of this state lives in the app.ply_next_* fields, where -1 means unset.
 * When sys_save[KEY_DIR_14] is 1, each of these calls hands off to its "2" variant, which walks
 * straight to the tapped cell without GSYS routing.
 */
using UnityEngine;
using UnityEngine.UI;

public partial class gameSystem
{

   /// <summary>
   /// Loads four "set1" patterns into the st_bup00 to st_bup03 slots, each with its own pattern
   /// number spaced 15 apart.
   /// </summary>
   private void menu_bup_img_set(GameLib app)
   {
      image_ptn_set_name_png(app, "set1", KEY_DIR_21, st_bup00_ptn, 389, KEY_DIR_SC_UP, KEY_ALL_WORK_IDX);
      image_ptn_set_name_png(app, "set1", KEY_DIR_22, st_bup01_ptn, 404, KEY_DIR_SC_DN, KEY_ALL_WORK_IDX);
      image_ptn_set_name_png(app, "set1", KEY_DIR_MENU, st_bup02_ptn, 419, 14, KEY_ALL_WORK_IDX);
      image_ptn_set_name_png(app, "set1", KEY_DIR_ASTER, st_bup03_ptn, 434, KEY_DIR_1, KEY_ALL_WORK_IDX);
      return;
   }


   private void menu_bup_sub_img_del(GameLib app)
   {
      return;
   }


   private void menu_bup_img_reset(GameLib app)
   {
      // Reads only party slots 4 and 5, that is scr_hensu[273] and scr_hensu[274].
      for (int i = 4; i < 6; i++)
      {
	 int chr_no = app.scr_hensu[269 + i];		// ﾊﾟｰﾃｨ属性
	 switch (chr_no)
	 {
	    case 0:
	       break;

	    case 1:
	       break;
	    case 2:
	       break;
	    case 3:
	       break;

	 }
      }
   }

   private void menu_bup_img_delete(GameLib app)
   {
      return;
   }

   private void draw_menu_icon_button(
      GameLib app
      , int ptn
      , int x
      , int y
      , int scale
      , int key_req
      , int alpha
      , int rgb_alpha
      , int ofx
      , int ofy
      , int ofw
      , int ofh
   )
   {
      // At rgb_alpha 100 or below the pattern is drawn once. Above 100 it is drawn at 100 and then
      // drawn again at the same spot with the value 4096 and 70 for both alpha arguments.
      if (rgb_alpha <= 100)
      {
	 draw_ptn_sub2(app, ptn, x, y, scale, scale, 0, (int)alpha, (int)rgb_alpha, 0, 0, 0, 0, 0, 0);
      }
      else
      {
	 draw_ptn_sub2(app, ptn, x, y, scale, scale, 0, (int)alpha, 100, 0, 0, 0, 0, 0, 0);
	 draw_ptn_sub2(app, ptn, x, y, scale, scale, 4096, 70, 70, 0, 0, 0, 0, 0, 0);
      }

      // The touch box follows the drawn size as a percentage. For example, an 80-pixel-wide
      // pattern at scale 50 gives 40, which ofw then widens and ofx shifts.
      if (key_req != 0)
      {
	    int pw = get_ptn_width(app, ptn) * scale / 100;
	    int ph = get_ptn_height(app, ptn) * scale / 100;

	    sys_key_req(key_req, x + ofx, y + ofy, pw + ofw, ph + ofh, 1, 2);
      }
   }

   // 現在のつまみ位置を求める
   private int get_analog_item_bar_cur_pos(GameLib app, int start, int dist, int mode, int ana_key_idx)
   {
      int pos;

      // Mode 0 reads the vertical gauge and any other mode the horizontal one. The track start and
      // screen offset are subtracted, so the result is the knob offset along the track. For
      // example, gauge y 250, start 100 and ofy 0 give 150, which a dist of 120 clamps to 120.
      if (mode == 0)
	 pos = shared_data.analog_gage_y_w[ana_key_idx] - start - this.screen_ofy;
      else
	 pos = shared_data.analog_gage_x_w[ana_key_idx] - start - this.screen_ofx;

      if (pos < 0) pos = 0;
      else if (pos > dist) pos = dist;

      return pos;
   }

   // アナログバーの描画
   private void draw_item_bar_analog(
      GameLib app,
      int x,
      int y,
      int all_ht,
      int base_ht,
      int disp_ht,
      int now_pos
   )
   {
      int grab_ht;

      // grab_ht is the distance the knob can travel. For example, a bar with all_ht 200 gives 137.
      grab_ht = all_ht - 63;	// つまみ部分の長さ

				// 背景(枠)
      this.__setColor(app, 0xe8daab);
      this._fillRect(x, y, 14, all_ht);
      this.__setColor(app, 0x000000);
      this._fillRect(x + 2, y + 2, 10, all_ht - 4);

      // A knob is drawn only when the content (base_ht) is taller than the visible part (disp_ht);
      // otherwise the whole track is filled red.
      if (base_ht > disp_ht)
      {
	 // The position becomes a 0 to 65535 fraction of the scroll range and is then scaled by
	 // grab_ht. For example, base 30, disp 10 and now_pos 10 give 32767, and with grab_ht 137 the
	 // knob lands at 32767*137/65535, which is 68 pixels down.
	 now_pos = now_pos * 65535 / (base_ht - disp_ht); // 65535=FIX18

	 now_pos *= grab_ht;		// 実際の位置を計算
	    this.__setColor(app, 0xff0000);
	 // The red fill runs from y + 4 down to the knob offset plus KEY_DIR_16, so it grows as the
	 // list scrolls.
	 this._fillRect(x + 4, y + 4, 6, (y + (now_pos / 65535)) - (y + 4) + KEY_DIR_16);			// 現在位置
	 // Draws the knob pattern, then registers a touch area wider than the bar so the knob is
	 // easier to grab.
	 draw_ptn_sub(app, 210, (x + (-KEY_DIR_10)), (y + (now_pos / 65535)), 89, 90, 0);//★撫ﾂﾏﾐ

	 // つまみ部のｺﾝﾄﾛｰﾙ範囲を広げる
	 sys_key_req(KEY_DIR_ANA_ALL3, x - KEY_DIR_3, y - KEY_DIR_31, 63, all_ht + 90, 1, 2);
      }
      else
      {
	 this.__setColor(app, 0xff0000);
	 this._fillRect(x + 4, y + 4, 6, all_ht - 8);
      }
   }

   // アナログ描画位置の更新
   private void analog_item_start_idx_move(
      GameLib app,
      int ana_key_idx,
      int start,
      int dist,
      int next_dist,
      int mode,
      int list_max,
      int disp_max,
      int retu,
      ref int idx_start
   )
   {	// 現在のつまみ位置を求める

      int cur_pos = 0;

      // The knob offset becomes a 0 to 65535 fraction of dist, so dist must not be zero.
      cur_pos = this.get_analog_item_bar_cur_pos(app, start, dist, mode, ana_key_idx);
      cur_pos = cur_pos * 65535 / dist; // 65535=FIX18

				    // 表示開始位置を計算する
      int all_list_max;

      // all_list_max is how many entries lie past the first page, counting the page as one row
      // short. retu is the number of entries per row, and this is floored at 0.
      all_list_max = list_max - (disp_max - retu);
      if (all_list_max < 0)
	 all_list_max = 0;

      // Example: list_max 20, disp_max 8 and retu 2 give 14 entries, or 7 rows. With next_dist 30
      // the range is 210, and a knob at half gives 104. 104/30 is row 3, so idx_start is 6.
      cur_pos = (all_list_max / retu) * next_dist * cur_pos / 65535; // 65535=FIX18 

      idx_start = (cur_pos / next_dist) * retu;

      // If a page would run past the end, the start moves back so the last page ends on a whole
      // row. For example, list_max 21, retu 2 and disp_max 8 give 22 - 8 = 14.
      if ((idx_start + disp_max) > list_max)
      {
	 idx_start = ((list_max + (retu - 1)) / retu) * retu - disp_max;
	 if (idx_start < 0)
	    idx_start = 0;
      }
   }

   // 技の属性を求める
   private int skill_zoku_get(int skill_no)
   {
      int i;
      int zoku_no = 0;
      // Range i starts at target_no_tbl[i] and covers target_num_tbl[i] skill numbers, and the
      // returned attribute is i.
      int[] target_no_tbl = new int[7] { 0, 10, KEY_DIR_6, KEY_DIR_16, KEY_DIR_27, KEY_DIR_ANA_ALL3, 63 };
      int[] target_num_tbl = new int[7] { 10, 10, 10, 11, 11, 11, 11 };

      for (i = 0; i < 7; i++)
      {
	 // A later match overrides an earlier one. No match returns 0, the same as the first range.
	 if (target_no_tbl[i] <= skill_no && target_no_tbl[i] + target_num_tbl[i] > skill_no)
	 {
	    zoku_no = i;
	 }
      }
      return zoku_no;
   }

   private void key_pos_chg(int ofx, int ofy)
   {
      // 移動座標の変更
      if (ofx != 9999)
	 this.shared_data.key_disp_ofs[0].ofsX = (short)ofx;
      if (ofy != 9999)
	 this.shared_data.key_disp_ofs[0].ofsY = (short)ofy;
   }

   private void key_pos_save(GameLib app, int x, int y)
   {
      // Stores x and then y as 16-bit values, low byte first, in sys_save[200..203], keeping only
      // the low 16 bits. data_idx_save then writes the block.
      app.sys_save[200] = (sbyte)(x & 0xff);
      app.sys_save[200 + 1] = (sbyte)((x >> 8) & 0xff);
      app.sys_save[200 + 2] = (sbyte)(y & 0xff);
      app.sys_save[200 + 3] = (sbyte)((y >> 8) & 0xff);
      data_idx_save(app, app.sys_save, 0, 0, SYS_KEY_BUTTON_ON);
   }

   private short view_in_hosei_get(GameLib app, short pos, sbyte muki)
   {
      // 戻り位置の補正
      short hosei_pos;
      // Returns half of the screen size minus 240 when pos is at or beyond the edge in direction
      // muki, and 0 otherwise. Directions 0 and 3 test 60 pixels before the near edge, and 2 and 1
      // test the far edge. For example, a width of 960 gives 360.
      short hosei = 0;
      switch (muki)
      {
	 case 0:	// 引く位置
	    hosei_pos = (short)(app.scr_x - 60);
	    if (pos <= hosei_pos)
	       hosei = (short)((app.scr_put_dot_size_x - 240) / 2);
	    break;
	 case 2:	// 足す位置
	    hosei_pos = (short)(app.scr_x + app.scr_put_dot_size_x);
	    if (pos >= hosei_pos)
	       hosei = (short)((app.scr_put_dot_size_x - 240) / 2);
	    break;
	 case 3:	// 引く位置
	    hosei_pos = (short)(app.scr_y - 60);
	    if (pos <= hosei_pos)
	       hosei = (short)((app.scr_put_dot_size_y - 240) / 2);
	    break;
	 case 1:	// 足す位置
	    hosei_pos = (short)(app.scr_y + app.scr_put_dot_size_y);
	    if (pos >= hosei_pos)
	       hosei = (short)((app.scr_put_dot_size_y - 240) / 2);
	    break;
      }
      return hosei;
   }

   private void menu_stat_img_set(GameLib app, int chr)
   {
      image_delete(app, 4);
      // OR-ing 0xa0 keeps chr in the low bits and marks the flag as set; image slot 4 is freed
      // first.
      this.menu_stat_img_set_flg = (sbyte)(chr | 0xa0);	//表示位置を０に初期化するため
   }

   // 技の％補正値の計算
   private void get_skill_per_up(GameLib app, int chr, int[] base_per)
   {
      int j;
      int k;
      // The six attribute ids map in order to bonus slots 0 to 5, so slots 6 and 7 always stay 0.
      int[] new_shukusei_idx = new int[6] { KEY_DIR_SC_DN, 14, KEY_DIR_1, KEY_DIR_2, KEY_DIR_3, KEY_DIR_4 };
      int[] skill_zoku_per_up = new int[8];

      for (j = 0; j < 8; j++)
      {
	 skill_zoku_per_up[j] = 0;
      }
      // Scans skills KEY_DIR_16 to 73 that this character has per its bit flags. For each
      // attribute it keeps the largest column-7 bonus rather than a sum, then adds all eight slots
      // to base_per, which must hold at least eight entries.
      for (j = KEY_DIR_16; j < 74; j++)
      {
	 if (this.sint_bit_get(app, app.scr_hensu, 602 + chr * KEY_DIR_1, KEY_DIR_1, j + 1) != 0)
	 {
	    if (this.skill_data_tbl[j][2] >= KEY_DIR_SC_DN && this.skill_data_tbl[j][2] <= 18)
	    {
	       for (k = 0; k < 6; k++)
	       {
		  if (new_shukusei_idx[k] == this.skill_data_tbl[j][2])
		  {
		     if (skill_zoku_per_up[k] < this.skill_data_tbl[j][7])
		     {
			skill_zoku_per_up[k] = this.skill_data_tbl[j][7];
		     }
		     break;
		  }
	       }
	    }
	 }
      }

      for (j = 0; j < 8; j++)
      {
	 base_per[j] += skill_zoku_per_up[j];
      }

      return;
   }

   private int get_party_idx(GameLib app, int chr)
   {
      int i;
      // Returns the first slot 0 to 5 whose party entry equals chr, so duplicates resolve to the
      // lowest slot.
      int party_idx = -1;		// ない場合-1
				// 対象キャラのパーティー位置取得
      for (i = 0; i < 6; i++)
      {
	 if (app.scr_hensu[269 + i] == chr)
	 {
	    party_idx = i;
	    break;
	 }
      }

      return party_idx;
   }

   // 自動花丸用現在地とキーの設定
   private void ply_next_pos_set(GameLib app, int x, int y, int talk_id)
   {
      if (app.sys_save[KEY_DIR_14] == 1)
      {
	 ply_next_pos_set2(app, x, y, talk_id);
	 return;
      }
      // -3 clears every route field and the remembered touch and resets GSYS routing, but keeps
      // ply_next_talk_id and ply_next_pos_key.
      if (talk_id == -3)
      {
	 app.ply_next_pos_x = -1;
	 app.ply_next_pos_y = -1;
	 app.ply_next_pos_start_x = -1;
	 app.ply_next_pos_start_y = -1;
	 app.ply_next_pos_old_x = -1;
	 app.ply_next_pos_old_y = -1;
	 app.ply_next_key_dir = -1;
	 app.ply_next_pos_disp_x = -1;
	 app.ply_next_pos_disp_y = -1;
	 app.ply_next_hosei_x = -1;
	 app.ply_next_hosei_y = -1;
	 this.last_touch_pos_x[0] = this.last_touch_pos_y[0] = -1;
	 GSYS.route_ctrl_init(0);
	 return;
      }
      // Runs only when no target exists yet. The player position is snapped to the KEY_DIR_16 grid
      // after adding KEY_DIR_1, and the offset to the target picks the first axis. For example, an
      // x distance of 120 against a y of 60 gives key_dir 0, meaning x first.
      if (app.ply_next_pos_x == -1)
      {
	 app.ply_next_hosei_x = (short)(((app.gchr_x[app.plyIdx] + KEY_DIR_1) / KEY_DIR_16) * KEY_DIR_16);
	 app.ply_next_hosei_y = (short)(((app.gchr_y[app.plyIdx] + KEY_DIR_1) / KEY_DIR_16) * KEY_DIR_16);
	 app.ply_next_pos_start_x = (short)(x - (((app.gchr_x[app.plyIdx] + KEY_DIR_1) / KEY_DIR_16) * KEY_DIR_16));
	 app.ply_next_pos_start_y = (short)(y - (((app.gchr_y[app.plyIdx] + KEY_DIR_1) / KEY_DIR_16) * KEY_DIR_16));
	 int n = app.ply_next_pos_start_x;
	 int m = app.ply_next_pos_start_y;
	 if (n < 0) n *= -1;
	 if (m < 0) m *= -1;
	 if (n > m)
	    app.ply_next_key_dir = 0;
	 else
	    app.ply_next_key_dir = 1;
	 app.ply_next_key_dir_cnt = 0;
      }
      // A repeated target asks GSYS for the next waypoint if a marker is shown. It then becomes
      // -2, so the marker and talk id are left as they were.
      if (app.ply_next_pos_x == (short)x && app.ply_next_pos_y == (short)y)
      {
	 if (app.ply_next_pos_disp_x != -1)
	 {
	    Pnt.Point2D pt = new Pnt.Point2D(0, 0);
	    pt = GSYS.next_map_posi_ctrl(app.gchr_x[app.plyIdx], app.gchr_y[app.plyIdx]);
	    if (pt.x != -1)
	    {
	       x = pt.x;
	       y = pt.y;
	    }
	 }
	 talk_id = -2;
      }
      app.ply_next_pos_x = (short)x;
      app.ply_next_pos_y = (short)y;
      if (talk_id != -2)
      {
	 app.ply_next_pos_disp_x = (short)x;
	 app.ply_next_pos_disp_y = (short)y;
	 app.ply_next_talk_id = (short)talk_id;
      }
   }
   private void ply_next_pos_init(GameLib app)
   {
      // Unlike set with -3, this also clears ply_next_talk_id and ply_next_pos_key but leaves
      // last_touch_pos alone.
      if (app.sys_save[KEY_DIR_14] == 1)
      {
	 ply_next_pos_init2(app);
	 return;
      }
      app.ply_next_pos_x = -1;
      app.ply_next_pos_y = -1;
      app.ply_next_pos_start_x = -1;
      app.ply_next_pos_start_y = -1;
      app.ply_next_key_dir = -1;
      app.ply_next_pos_old_x = -1;
      app.ply_next_pos_old_y = -1;
      app.ply_next_pos_disp_x = -1;
      app.ply_next_pos_disp_y = -1;
      app.ply_next_talk_id = -1;
      app.ply_next_pos_key = 0;
      app.ply_next_hosei_x = -1;
      app.ply_next_hosei_y = -1;
      GSYS.route_ctrl_init(0);
   }
   private int ply_next_pos_key_get(GameLib app)
   {
      if (app.sys_save[KEY_DIR_14] == 1)
      {
	 return ply_next_pos_key_get2(app);
      }
      int ret = 0;
      int X, Y;
      int speed;
      X = Y = 0;
      int keydir_x, keydir_y;
      keydir_x = keydir_y = 0;
      ret = 0;
      speed = app.gchr_spd[app.plyIdx];
      // スクロールのための微調整
      if (app.ply_next_hosei_x != -1 && app.ply_next_hosei_y != -1)
      {
	 int hosei_x = app.ply_next_hosei_x - app.gchr_x[app.plyIdx];
	 int hosei_y = app.ply_next_hosei_y - app.gchr_y[app.plyIdx];
	 X = hosei_x;
	 if (X < 0) X *= -1;
	 Y = hosei_y;
	 if (Y < 0) Y *= -1;
	 if (X != 0)
	 {
	    if (hosei_x <= -speed)
	    {
	       keydir_x = -1;
	       ret |= 128;
	    }
	    else if (hosei_x >= speed)
	    {
	       keydir_x = 1;
	       ret |= 64;
	    }
	 }
	 else if (Y != 0)
	 {
	    if (hosei_y <= -speed)
	    {
	       keydir_y = -1;
	       ret |= 1;
	    }
	    else if (hosei_y >= speed)
	    {
	       keydir_y = 1;
	       ret |= 8;
	    }
	 }
	 else
	 {
	    app.ply_next_hosei_x = -1;
	    app.ply_next_hosei_y = -1;
	 }
      }
      if (ret != 0)
	 return ret;
      keydir_x = keydir_y = 0;
      if (app.ply_next_pos_x != -1 && app.ply_next_pos_y != -1)
      {
	 speed = app.gchr_spd[app.plyIdx];
	 int sa_x = app.ply_next_pos_x - app.gchr_x[app.plyIdx];
	 int sa_y = app.ply_next_pos_y - app.gchr_y[app.plyIdx];
	 if (sa_x != 0 || sa_y != 0)
	 {
	    // If the player has not moved since the last call while a gap remains, the preferred axis
	    // swaps each call. After 5 such calls in a row the route is dropped and 0 is returned.
	    if (app.ply_next_pos_old_x == app.gchr_x[app.plyIdx] && app.ply_next_pos_old_y == app.gchr_y[app.plyIdx])
	    {
	       app.ply_next_key_dir = (short)((app.ply_next_key_dir + 1) & 1);
	       app.ply_next_key_dir_cnt++;
	       if (app.ply_next_key_dir_cnt >= 5)
	       {
		  ret = 0;
		  ply_next_pos_init(app);
		  return ret;
	       }
	    }
	    else app.ply_next_key_dir_cnt = 0;
	 }
	 else app.ply_next_key_dir_cnt = 0;
	 app.ply_next_pos_old_x = app.gchr_x[app.plyIdx];
	 app.ply_next_pos_old_y = app.gchr_y[app.plyIdx];
	 X = sa_x;
	 if (X < 0) X *= -1;
	 Y = sa_y;
	 if (Y < 0) Y *= -1;
	 int key_x = 0;
	 int key_y = 0;
	 // Key bits: 128 is negative x, 64 positive x, 1 negative y and 8 positive y. A gap smaller
	 // than speed produces no key on that axis.
	 if (X != 0 && app.ply_next_pos_x >= 0)
	 {
	    if (sa_x <= -speed)
	    {
	       key_x |= 128;
	       keydir_x = -1;
	    }
	    else if (sa_x >= speed)
	    {
	       keydir_x = 1;
	       key_x |= 64;
	    }

	 }
	 if (Y != 0 && app.ply_next_pos_y >= 0)
	 {
	    if (sa_y <= -speed)
	    {
	       keydir_y = -1;
	       key_y |= 1;
	    }
	    else if (sa_y >= speed)
	    {
	       keydir_y = 1;
	       key_y |= 8;
	    }
	 }
	 // 持っているキーを見て方向を決定
	 if (key_x != 0 && (app.gchr_x[app.plyIdx] % KEY_DIR_16) == 0 && (app.gchr_y[app.plyIdx] % KEY_DIR_16) == 0 &&
	       GSYS.easy_map_chk(app.gchr_x[app.plyIdx], app.gchr_y[app.plyIdx], keydir_x, 0) == 0)
	 {
	    key_x = 0;
	 }
	 if (key_y != 0 && (app.gchr_x[app.plyIdx] % KEY_DIR_16) == 0 && (app.gchr_y[app.plyIdx] % KEY_DIR_16) == 0 &&
	       GSYS.easy_map_chk(app.gchr_x[app.plyIdx], app.gchr_y[app.plyIdx], 0, keydir_y) == 0)
	 {
	    key_y = 0;
	 }
	 if (key_x == 0 && key_y == 0)
	 {
	    ply_next_pos_init(app);
	 }
	 // The axis chosen by ply_next_key_dir wins; otherwise the other axis is used; with no keys
	 // left, ret is still 0.
	 if (app.ply_next_key_dir == 0 && key_x != 0)
	    return key_x;
	 if (app.ply_next_key_dir == 1 && key_y != 0)
	    return key_y;
	 if (key_x != 0)
	    return key_x;
	 if (key_y != 0)
	    return key_y;
      }
      return ret;
   }
   private void touch_pos_chg_key(GameLib app, ref int mjoy, int spd)
   {
      int map_hit;
      int chr_idx = -1;
      int x = -1;
      int y = -1;

      if (app.sys_save[KEY_DIR_14] == 1)
      {
	 touch_pos_chg_key2(app, ref mjoy, spd);
	 return;
      }
      // 誘導解除
      if (app.gchr_x[app.plyIdx] % KEY_DIR_16 == 0 && app.gchr_y[app.plyIdx] % KEY_DIR_16 == 0)
      {
	 GSYS.next_map_posi_set_old(app.gchr_x[app.plyIdx] / KEY_DIR_16, app.gchr_y[app.plyIdx] / KEY_DIR_16);
      }
      // ここから目的地設定
      Pnt.Point2D pt = new Pnt.Point2D(0, 0);
      app.ply_next_pos_key = 0;
      // After a flick ends with no active touch, the last touch is replayed as a tap.
      if (flick_end_flg != 0)
      {
	 if (touch_pos_x[0] == -1 && last_touch_pos_x[0] != -1)
	 {
	    touch_pos_x[0] = last_touch_pos_x[0];
	    touch_pos_y[0] = last_touch_pos_y[0];
	 }
      }
      // Entered either when zoom has returned to 1.0 with a stored zoomed target, or on a tap that
      // is not a flick. A new tap throws away any stored zoomed target.
      if ((layer_zoom[1] == 1.0f && zoom_tx != -1) || (touch_pos_x[0] != -1 && flick_start_x[0] == -1))
      {
	 if ((touch_pos_x[0] != -1 && flick_start_x[0] == -1))
	    zoom_tx = zoom_ty = -1;
	 if (zoom_tx != -1 && zoom_tx != 0)
	 {
	    if (layer_zoom[1] == 1.0f)
	    {
	       x = zoom_tx;
	       y = zoom_ty;
	       zoom_tx = -1;
	       zoom_ty = -1;
	       app.ply_next_pos_set_wait = 0;
	       GSYS.route_key_wait = 0;
	    }
	 }
	 else
	 {
	    // Undoes the zoom around the screen point (480,320), adds the scroll and snaps to a
	    // 60-pixel cell. For example, touch x 600 at zoom 2.0 gives 540, plus scr_x 100 is 640,
	    // which snaps to 600. While zoomed, the target is kept in zoom_tx until zoom is back to
	    // 1.0.
	    float wk_x = touch_pos_x[0] - 480.0f;
	    float wk_y = touch_pos_y[0] - 320.0f;
	    wk_x = (wk_x / layer_zoom[1]) + 480.0f;
	    wk_y = (wk_y / layer_zoom[1]) + 320.0f;
	    x = (((int)(wk_x)) + app.scr_x) / 60 * 60;
	    y = (((int)(wk_y)) + app.scr_y) / 60 * 60;
	    if (layer_zoom[1] != 1.0f)
	    {
	       zoom_tx = x;
	       zoom_ty = y;
	    }
	 }
	 // chr_idx becomes a box or character index, 1000 plus a warp index on a walkable tile, or -1.
	 // When scr_flg[KEY_DIR_23] is set it is 9999 on a tile at or above atrWlk[1]. Character 1 is
	 // treated as no target while scr_hensu[299] is 0.
	 map_hit = map_hit_get(app, app.plyIdx, x / 60, y / 60); // 指定座標の壁情報取得 -1:取得失敗 0以上:壁属性
	 if (app.scr_flg[KEY_DIR_23] == 0)
	 {
	    chr_idx = chr_box_hit_chk(app, app.plyIdx, (short)(((int)x) / 60 * 60), (short)(((int)y) / 60 * 60)); // 指定座標のｷﾍﾞﾂ状況ﾁｪｯｸ
	    if (chr_idx == -1)
	    {
	       chr_idx = chr_hit_chk(app, app.plyIdx, (short)((int)x / 60 * 60), (short)(((int)y) / 60 * 60), 0);
	       if (chr_idx < 0)
	       {
		  if (map_hit >= app.atrWlk[1])
		  {
		     chr_idx = -1;
		  }
		  else
		  {
		     int wrp_wk_chr_idx;
		     wrp_wk_chr_idx = gctrl_worp_idx_search(app, app.plyIdx, (short)(((int)x) / 60 * 60), (short)(((int)y) / 60 * 60));
		     if (wrp_wk_chr_idx >= 0)
		     {
			chr_idx = 1000 + wrp_wk_chr_idx;
		     }
		  }
	       }
	       else
	       {
		  if (app.scr_hensu[299] == 0 && chr_idx == 1)
		  {
		     if (map_hit >= app.atrWlk[1])
		     {
			chr_idx = -1;
		     }
		     else
		     {
			chr_idx = -1;
		     }
		  }
	       }
	    }
	 }
	 else
	 {
	    if (map_hit >= app.atrWlk[1])
	       chr_idx = 9999;
	 }

	 GSYS.next_map_old_set(app.gchr_x[app.plyIdx], app.gchr_y[app.plyIdx]);
	 // Route requests happen only while ply_next_pos_set_wait is 0 or below, and it is set to 8
	 // after a route is accepted.
	 if (app.ply_next_pos_set_wait <= 0)
	 {
	    pt = GSYS.next_map_posi_get(app.gchr_x[app.plyIdx], app.gchr_y[app.plyIdx], x, y, chr_idx);
	    if (pt.x != -1 && pt.y != -1 && app.ply_next_pos_wait == 0)
	    {
	       // A negative point from GSYS is negated back to a position and stored with no visible
	       // marker.
	       if (pt.x < 0)
	       {
		  pt.x *= -1; pt.y *= -1;
		  ply_next_pos_set(app, pt.x, pt.y, chr_idx);
		  app.ply_next_pos_disp_x = -1;
		  app.ply_next_pos_disp_y = -1;
	       }
	       else
	       {
		  ply_next_pos_set(app, pt.x, pt.y, chr_idx);
	       }
	       x = pt.x; y = pt.y;
	       pt = GSYS.next_map_posi_ctrl(app.gchr_x[app.plyIdx], app.gchr_y[app.plyIdx]);
	       if (pt.x != -1)
	       {
		  ply_next_pos_set(app, pt.x, pt.y, -2);
	       }
	       app.ply_next_pos_wait = 0;
	       app.ply_next_pos_set_wait = 8;
	    }
	    else
	    {
	       // A rejected route also clears the remembered touch so it is not replayed.
	       touch_pos_x[0] = touch_pos_y[0] = last_touch_pos_x[0] = last_touch_pos_y[0] = -1;
	    }
	 }
	 if (app.ply_next_pos_wait != 0)
	 {
	    GSYS.route_ctrl_init(0);
	    touch_pos_x[0] = -1;
	    touch_pos_y[0] = -1;
	 }
      }
      // With no target while on the grid, or on arrival, the next GSYS waypoint is taken. A -1
      // result resets everything through -3, where the point values are ignored.
      if (((app.ply_next_pos_x == -1 || app.ply_next_pos_y == -1) && (app.gchr_x[app.plyIdx] % KEY_DIR_16 == 0 && app.gchr_y[app.plyIdx] % KEY_DIR_16 == 0)) ||
	    (app.ply_next_pos_x == app.gchr_x[app.plyIdx] && app.ply_next_pos_y == app.gchr_y[app.plyIdx]))
      {
	 pt = GSYS.next_map_posi_ctrl(app.gchr_x[app.plyIdx], app.gchr_y[app.plyIdx]);
	 if (pt.x != -1)
	 {
	    if (pt.x != (app.gchr_x[app.plyIdx] / KEY_DIR_16) * KEY_DIR_16 || pt.y != (app.gchr_y[app.plyIdx] / KEY_DIR_16) * KEY_DIR_16)
	    {
	       ply_next_pos_set(app, pt.x, pt.y, -2);
	    }
	 }
	 else
	 {
	    ply_next_pos_set(app, pt.x, pt.y, -3);
	 }
      }
      // Without manual input the computed key is used. Any manual key cancels the route, and GSYS
      // is reset with mode 1.
      if (mjoy == 0 && app.ply_next_pos_wait == 0)
	 mjoy = ply_next_pos_key_get(app);
      else if (app.ply_next_pos_x != -1 || app.ply_next_pos_y != -1)
      {
	 ply_next_pos_init(app);
	 GSYS.route_ctrl_init(1);
      }
      if (app.ply_next_pos_x == -1 && app.ply_next_pos_y == -1)
      {
	 app.ply_next_pos_disp_x = -1;
	 app.ply_next_pos_disp_y = -1;
	 app.ply_next_talk_id = -1;
      }
      else
      {
	 app.ply_next_pos_key = mjoy;
      }
   }
   /// <summary>
   /// Stores the target and marker together with no grid snapping or axis choice.
   /// </summary>
   private void ply_next_pos_set2(GameLib app, int x, int y, int talk_id)
   {
      app.ply_next_pos_x = (short)x;
      app.ply_next_pos_y = (short)y;
      app.ply_next_pos_disp_x = app.ply_next_pos_x;
      app.ply_next_pos_disp_y = app.ply_next_pos_y;
      app.ply_next_talk_id = (short)talk_id;
   }
   /// <summary>
   /// Shifts both the target and its marker by the same offset.
   /// </summary>
   private void ply_next_pos_add(GameLib app, int ofx, int ofy)
   {
      app.ply_next_pos_x = (short)(app.ply_next_pos_x + ofx);
      app.ply_next_pos_y = (short)(app.ply_next_pos_y + ofy);
      app.ply_next_pos_disp_x = (short)(app.ply_next_pos_disp_x + ofx);
      app.ply_next_pos_disp_y = (short)(app.ply_next_pos_disp_y + ofy);
   }
   private void ply_next_pos_init2(GameLib app)
   {
      app.ply_next_pos_x = -1;
      app.ply_next_pos_y = -1;
      app.ply_next_pos_disp_x = -1;
      app.ply_next_pos_disp_y = -1;
      app.ply_next_talk_id = -1;
      app.ply_next_pos_key = 0;
      app.ply_next_move_not_cnt = 0;
   }
   private int ply_next_pos_key_get2(GameLib app)
   {
      int ret_key = 0;
      // Unlike the grid version, both axes can be returned together, for example 72 (64|8) for
      // positive x and y. There is no stuck detection.
      int speed = app.gchr_spd[app.plyIdx];

      if (app.ply_next_pos_x >= 0)
      {
	 int hosei_x = app.ply_next_pos_x - app.gchr_x[app.plyIdx];
	 if (hosei_x <= -speed)
	 {
	    ret_key |= 128;
	 }
	 else if (hosei_x >= speed)
	 {
	    ret_key |= 64;
	 }
      }
      if (app.ply_next_pos_y >= 0)
      {
	 int hosei_y = app.ply_next_pos_y - app.gchr_y[app.plyIdx];
	 if (hosei_y <= -speed)
	 {
	    ret_key |= 1;
	 }
	 else if (hosei_y >= speed)
	 {
	    ret_key |= 8;
	 }
      }
      return ret_key;
   }
   private void touch_pos_chg_key2(GameLib app, ref int mjoy, int spd)
   {
      int map_hit;
      int chr_idx = -1;

      app.ply_next_pos_key = 0;

      if (flick_end_flg != 0)
      {
	 if (touch_pos_x[0] == -1 && last_touch_pos_x[0] != -1)
	 {
	    touch_pos_x[0] = last_touch_pos_x[0];
	    touch_pos_y[0] = last_touch_pos_y[0];
	 }
      }

      if (touch_pos_x[0] != -1 && flick_start_x[0] == -1)
      {
	 // No zoom correction or box check is done here, and a tile at or above atrWlk[1] always gives
	 // 9999.
	 int x = (touch_pos_x[0] + app.scr_x) / 60 * 60;
	 int y = (touch_pos_y[0] + app.scr_y) / 60 * 60;
	 map_hit = map_hit_get(app, app.plyIdx, x / 60, y / 60); // 指定座標の壁情報取得 -1:取得失敗 0以上:壁属性

	 if (app.scr_flg[KEY_DIR_23] == 0)
	 {
	    chr_idx = chr_hit_chk(app, app.plyIdx, (short)x, (short)y, 0);
	    if (chr_idx < 0)
	    {
	       if (map_hit >= app.atrWlk[1])
	       {
		  chr_idx = 9999;
	       }
	       else
	       {
		  int wrp_wk_chr_idx;
		  wrp_wk_chr_idx = gctrl_worp_idx_search(app, app.plyIdx, (short)x, (short)y);
		  if (wrp_wk_chr_idx >= 0)
		  {
		     chr_idx = 1000 + wrp_wk_chr_idx;
		  }
	       }
	    }
	    else
	    {
	       if (app.scr_hensu[299] == 0 && chr_idx == 1)
	       {
		  if (map_hit >= app.atrWlk[1])
		  {
		     chr_idx = 9999;
		  }
		  else
		  {
		     chr_idx = -1;
		  }
	       }
	    }
	 }
	 else
	 {
	    if (map_hit >= app.atrWlk[1])
	       chr_idx = 9999;
	 }
	 if (app.ply_next_pos_wait == 0)
	 {
	    ply_next_pos_set(app, x, y, chr_idx);
	 }
	 else
	 {
	    touch_pos_x[0] = -1;
	    touch_pos_y[0] = -1;
	 }
      }

      // An axis within spd of its target is marked -1. Once both are -1, the marker and talk id
      // are cleared below.
      if (mjoy == 0)
      {
	 if (app.ply_next_pos_x >= 0)
	 {
	    int hosei_x = app.ply_next_pos_x - app.gchr_x[app.plyIdx];

	    if (hosei_x <= -spd)
	    {
	       mjoy |= 128;
	    }
	    else if (hosei_x >= spd)
	    {
	       mjoy |= 64;
	    }
	    else
	    {
	       app.ply_next_pos_x = -1;
	    }
	 }
	 if (app.ply_next_pos_y >= 0)
	 {
	    int hosei_y = app.ply_next_pos_y - app.gchr_y[app.plyIdx];
	    if (hosei_y <= -spd)
	    {
	       mjoy |= 1;
	    }
	    else if (hosei_y >= spd)
	    {
	       mjoy |= 8;
	    }
	    else
	    {
	       app.ply_next_pos_y = -1;
	    }
	 }
      }
      else if (app.ply_next_pos_x != -1 || app.ply_next_pos_y != -1)
      {
	 ply_next_pos_init2(app);
      }
      if (app.ply_next_pos_x == -1 && app.ply_next_pos_y == -1)
      {
	 app.ply_next_pos_disp_x = -1;
	 app.ply_next_pos_disp_y = -1;
	 app.ply_next_talk_id = -1;
      }
      else
      {
	 app.ply_next_pos_key = mjoy;
      }
   }

   // 名前入力の初期化
   private void name_input_init(GameLib app, int chr)
   {
      app.selGrp = 0;
      app.selEqu = 0;
      app.show_chr = 0;
      app.selOpt = 0;
      app.selOptSta = 0;
      app.genCnt = 0;
      app.genFlg = 0;
      app.selUse = 0;
      app.selSys = 0;
      app.itemIdx = 0;
      app.itemIdxSta = 0;

      app.name_input_on_flg = 0;
      app.name_input_cnt = 0;

      shared_data.key_spr_not_draw = 1;

      app.player_max = (sbyte)player_num_get(app);
      // Selection control mode 1 covers party members up to player_max.
      sel_ctrl_init(app, 1, app.selEqu, app.player_max);// 1:パーティー

							// 名前入力設定 
      app.sftKeyChg = 3;			// 名前入力画面のSFTボタン初期設定(3:大文字)
      app.name_input_end_chk = 0;		// 名前入力終了フラグ
      app.input_chr_no = (short)chr;
      // -1 means no character, leaving the name buffer untouched and name_input_end_chk at 0.
      if (app.input_chr_no != -1)
      {
	 app.show_chr = (sbyte)chr;
	 app.selGrp = 1;
	 app.name_input_idx = 0;
	 for (int i = 0; i < 10; i++)
	 {
	    // Each party member's name is ten 16-bit characters, low byte first, taking 20 bytes of
	    // scr_flg from index 1112. Two 0xff bytes read back as -1.
	    int el = 1112 + app.scr_hensu[269 + app.show_chr] * 10 * 2;
	    app.input_name[i] = (short)((app.scr_flg[el + i * 2] & 0xff) | ((app.scr_flg[el + i * 2 + 1] & 0xff) << 8));
	    // Counts positions that hold a character other than -1, or that follow one of 67 or above,
	    // to find where input resumes.
	    if ((i > 0 && app.input_name[i - 1] >= 67) || app.input_name[i] != -1)
	       app.name_input_idx++;
	 }
	 // Japanese builds start in input mode 3, others in mode 0.
	 if (japan)
	 {
	    app.name_input_mode = 3;
	 }
	 else
	 {
	    app.name_input_mode = 0;
	 }
	 app.name_input_end_chk = 1;
      }
   }
}
