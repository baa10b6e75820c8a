/*
 * Sets up and saves game sessions, builds and draws the save/load slot cards, and runs several
 * per-frame control helpers. game_data_init zeroes the 2000-entry scr_flg and 4000-entry scr_hensu
 * arrays and seeds them for a new game. load_set copies both arrays into mem_flg/mem_hensu, and
 * clear_save_make later rebuilds them from that copy before overwriting a few entries.
 * save_item_make loads each save file and packs a summary per slot into sav_tmp_dat, which
 * save_item_draw then renders. dialog, game_end_chk, msg_game_ctrl and key_proc advance shared
 * per-frame state through gamPha, dialogFlg, scr_hensu[6], [276] and [277], and the joy* input
 * fields.
 */
using System.IO;
using UnityEngine;

public partial class gameSystem {
	/// <summary>
	/// Resets per-session fields once the script arrays hold the loaded state, and snapshots
	/// scr_flg/scr_hensu into mem_flg/mem_hensu for clear_save_make. With qflg true, the menu
	/// selection is not stored in sys_save and bk_gamPha is not adjusted.
	/// </summary>
	private void load_set(gameSystem.GameLib app, bool qflg)
	{
		int i;
		// Names for the first four party entries are rebuilt only when japan is set.
		if (japan)
		{
			for (i = 0; i < 4; i++)
			{
				this.name_str_set(app, i);
			}
		}
		app.fldNum = -1;
		app.plaNum = -1;
		app.continue_flg = 1;
		app.gamPha = 11;
		app.mini_map_pos = 255;
		app.mini_map_wait = 0;
		// The snapshot covers the same 2000/4000 ranges that game_data_init clears and
		// clear_save_make copies back.
		for (i = 0; i < 2000; i++)
		{
			app.mem_flg[i] = app.scr_flg[i];
		}
		for (i = 0; i < 4000; i++)
		{
			app.mem_hensu[i] = app.scr_hensu[i];
		}
		app.sftKeyChg = 0;
		app.btl_jump = app.title_jump = 0;
		// image_ptn[1] is derived from scr_hensu[269], which game_data_init sets to 0 for a new
		// game.
		app.image_ptn[1] = this.get_ply_ptn(app, (int)app.scr_hensu[269]);
		// startGameTime restarts at the current time and suspendTime is cleared, so elapsed time
		// counts from this call.
		app.startGameTime = this.currentTimeMillis();
		app.suspendTime = 0L;
		app.map_name_idx = -1;
		app.map_name_cancel = 0;
		app.battle_flg = false;
		if (!qflg)
		{
			// Only menu_sel values 0 to 2 are written to sys_save[4] and persisted; any other
			// selection leaves the stored value as it was.
			if (app.menu_sel < 3)
			{
				app.sys_save[4] = (sbyte)app.menu_sel;
				this.data_idx_save(app, app.sys_save, 0, 0, SYS_KEY_BUTTON_ON);
			}
			if (app.bk_gamPha == KEY_DIR_20)
			{
				app.bk_gamPha = KEY_DIR_7;
			}
		}
		// sys_save[KEY_DIR_11] mirrors scr_flg[140]. game_data_init keeps the same pairing, and
		// save_item_draw shows this value under the difficulty label.
		app.sys_save[KEY_DIR_11] = app.scr_flg[140];
		app.keep_data_chk_start = 1;
		app.debComIdx = 0;
		this.msg_rireki_init(app);
	}
	/// <summary>
	/// Counts how many of the two soft-key slots have a pending change, meaning a sftKeyChg value
	/// other than -1 that differs from sftKeyNum. Returns 1 only when both are pending. Example:
	/// sftKeyChg=3, sftKeyNum=0, sftKeyChg2=-1 gives a count of 1, so the result is 0.
	/// </summary>
	private int soft_all_chg_chk(gameSystem.GameLib app)
	{
		int count = 0;
		if (app.sftKeyChg != -1 && app.sftKeyNum != app.sftKeyChg)
		{
			count++;
		}
		if (app.sftKeyChg2 != -1 && app.sftKeyNum2 != app.sftKeyChg2)
		{
			count++;
		}
		if (count > 1)
		{
			return 1;
		}
		return 0;
	}
	/// <summary>
	/// Works in two calls. Any bstr other than "rewrite" only stores the text in diaStr, sets
	/// joy_wait to 5, resets diaTim and returns without drawing. A later call with "rewrite" draws
	/// the stored text. dialogFlg picks the backdrop and indexes the four-entry baseY, so it must
	/// be 1 to 4 when drawing.
	/// </summary>
	private void dialog(gameSystem.GameLib app, string bstr)
	{
		string text = string.Empty;
		int[] baseY = new int[] { 300, 300, 300, 300 };
		int height;
		int drawX;
		int anchor = 0;
		int offsetY = 0;
		int color = 16777215;
		// The first call of a dialog sets now_not_flip_flg and starts the dialog at flag 1.
		if (app.dialogFlg == 0)
		{
			app.now_not_flip_flg = true;
			app.dialogFlg = 1;
		}
		this._setSoftLabel(app, 1, string.Empty);
		this._setSoftLabel(app, 0, string.Empty);
		if (bstr == "rewrite")
		{
			text = app.diaStr;
			app.dialog_disp_flg = 1;

		}
		else
		{
			app.diaStr = bstr;
			app.joy_wait = 5L;
			app.diaTim = app.sysTim;
			return;
		}
		// height starts at KEY_DIR_2 and doubles when diaSubStr has text. The later height !=
		// KEY_DIR_2 test decides whether diaSubStr is drawn.
		height = KEY_DIR_2;
		if (app.diaSubStr.Length > 0)
		{
			height += KEY_DIR_2;
			// Extra content moves the whole block up: by 16 when there is a sub string, and by 32
			// when dia_sub_str[0] also has text.
			offsetY = -16;
			if (app.dia_sub_str[0].Length > 0)
			{
				offsetY = -32;
			}
		}
		// In phase 0 the text goes on a filled full screen with anchor 0. drawX centres the wider
		// of text and diaSubStr; for example, a width of 400 gives (960-400)/2 = 280.
		if (app.gamPha == 0)
		{
			this.__setColor(app, 0);
			this._fillRect(0, 0, 960, 640);
			if (app.draw_gage_flg != 0)
			{
				this.draw_gage(app, app.draw_gage_len);
			}
			int width = this.get_str_width(text);
			if (height != KEY_DIR_10)
			{
				int str_width = this.get_str_width(app.diaSubStr);
				if (width < str_width)
				{
					width = str_width;
				}
			}
			drawX = (960 - width) / 2;
			this.__setColor(app, 16777215);

		}
		else
		{
			// Other phases first redraw the underlying scene: the control overlay, menu capture
			// bits and any pending shop selection. The dialog window is then drawn on top.
			if (app.gamPha == KEY_DIR_SC_DN)
			{
				this.gctrl_v2_ctrl_draw(app);
			}
			if (app.mnuFlg != 0)
			{
				app.cptDrw |= app.mnuFlg;
			}
			if (app.scr_hensu[301] != 0)
			{
				this.select_shop_item(app, app.scr_hensu[301]);
			}
			this.cock_disp(app);
			this.str_canvas_flush();
			// The four flag values differ only in the translucent fill: none for flag 1, 544 rows
			// for flag 2, 464 rows for flag 3 and the full 640 otherwise. All four draw the same
			// window. They also draw a pattern whose last argument cycles 355..359, stepping every
			// four diaTim counts; for example, diaTim 13 gives 355 + 3 = 358.
			if (app.dialogFlg == 1)
			{
				this.window_draw(app, 8, 205, 944, 230, 8, 5, 100);
				this.draw_ptn(app, 281, 860, 355 + app.diaTim / 4 % 5);
				drawX = 480;
				anchor = 9;
				this.setShadowColor(app, 0);
				color = 16711680;
				app.dia_sub_str_col_num = -1;
				this.sys_key_req(KEY_DIR_1, -this.screen_ofx, -this.screen_ofy, this.screen_width, this.screen_height, 1, 2);

			}
			else if (app.dialogFlg == 2)
			{
				this.fillRectRGB(0, 0, 960, 544, 2130706432, 0, 1);
				this.window_draw(app, 8, 205, 944, 230, 8, 5, 100);
				this.draw_ptn(app, 281, 860, 355 + app.diaTim / 4 % 5);
				drawX = 480;
				anchor = 9;
				this.setShadowColor(app, 0);
				color = 16711680;
				app.dia_sub_str_col_num = -1;
				this.sys_key_req(KEY_DIR_1, -this.screen_ofx, -this.screen_ofy, this.screen_width, this.screen_height, 1, 2);

			}
			else if (app.dialogFlg == 3)
			{
				this.fillRectRGB(0, 0, 960, 464, 2130706432, 0, 1);
				this.window_draw(app, 8, 205, 944, 230, 8, 5, 100);
				this.draw_ptn(app, 281, 860, 355 + app.diaTim / 4 % 5);
				drawX = 480;
				anchor = 9;
				this.setShadowColor(app, 0);
				color = 16711680;
				app.dia_sub_str_col_num = -1;
				this.sys_key_req(KEY_DIR_1, -this.screen_ofx, -this.screen_ofy, this.screen_width, this.screen_height, 1, 2);

			}
			else
			{
				this.fillRectRGB(0, 0, 960, 640, 2130706432, 0, 1);
				this.window_draw(app, 8, 205, 944, 230, 8, 5, 100);
				this.draw_ptn(app, 281, 860, 355 + app.diaTim / 4 % 5);
				drawX = 480;
				anchor = 9;
				this.setShadowColor(app, 0);
				color = 16711680;
				app.dia_sub_str_col_num = -1;
				this.sys_key_req(KEY_DIR_1, -this.screen_ofx, -this.screen_ofy, this.screen_width, this.screen_height, 1, 2);
			}
			// diaTim only counts on this path, which is also the only path that draws the pattern
			// it drives.
			app.diaTim++;

		}
		this.setFont(0, KEY_DIR_18);
		this.__setColor(app, color);
		// Rows sit KEY_DIR_22 apart from baseY: the main text is row 0, diaSubStr row 1, and
		// dia_sub_str[0] and [1] rows 2 and 3.
		this.drawString_sub(app, text, drawX, baseY[app.dialogFlg - 1] + offsetY, anchor);
		if (height != KEY_DIR_2)
		{
			this.drawString_sub(app, app.diaSubStr, drawX, baseY[app.dialogFlg - 1] + KEY_DIR_22 + offsetY, anchor);
		}
		// A value of -1, which every windowed branch sets, keeps the current colour for the extra
		// lines. 0 and other values switch the colour.
		if (app.dia_sub_str_col_num == 0)
		{
			this.__setColor(app, 16766498);

		}
		else if (app.dia_sub_str_col_num != -1)
		{
			this.__setColor(app, 16777215);
		}
		int line = 0;
		while (line < 2)
		{
			if (app.dia_sub_str[line].Length > 0)
			{
				this.drawString_sub(app, app.dia_sub_str[line], drawX, baseY[app.dialogFlg - 1] + (line + 2) * KEY_DIR_22 + offsetY, anchor);
			}
			line++;
		}
		// The font is set back to KEY_DIR_10 after drawing.
		this.setFont(0, KEY_DIR_10);

	}
	/// <summary>
	/// Builds new-game state. Both script arrays are zeroed, then entries for eight characters are
	/// seeded from ini_ply_data and ini_zoku_data, and names are set for the first four. A set of
	/// fixed entries and flags follows. Zeroing comes first so that the later per-character writes
	/// and the sums built from them start from a clean array.
	/// </summary>
	private void game_data_init(gameSystem.GameLib app)
	{
		// Five block starts, 8 apart, with one slot per character. Only the first three are used
		// by the loop below.
		int[] zokuBase = new int[] { 896, 904, 912, 920, 928 };
		int j;
		app.plyIdx = 0;
		int i = 0;
		do
		{
			app.scr_flg[i] = 0;

			i++;
		}
		while (i < 2000);
		i = 0;
		do
		{
			app.scr_hensu[i] = 0;

			i++;
		}
		while (i < 4000);
		this.sint_set(app, app.scr_hensu, 308, 300);
		this.wep_work_init(app);
		// For character i (0 to 7), ini_ply_data row i supplies these values. Column 0 goes to
		// 738+i. Columns 1 to 3 go to three consecutive entries at 872+3i; for example, i=2 writes
		// 878, 879 and 880. Columns 4 to 6 are equipment of kinds 0 to 2, and columns 7 to
		// KEY_DIR_SC_DN are bits for the block at 602+i*KEY_DIR_1.
		for (i = 0; i < 8; i++)
		{
			app.scr_hensu[738 + i] = gameSystem.ini_ply_data[i][0];
			app.scr_hensu[514 + i] = -1;
			app.scr_hensu[522 + i] = -1;
			app.scr_hensu[530 + i] = -1;
			app.scr_hensu[466 + i] = -1;
			app.scr_hensu[872 + i * 3] = gameSystem.ini_ply_data[i][1];
			app.scr_hensu[873 + i * 3] = gameSystem.ini_ply_data[i][2];
			app.scr_hensu[874 + i * 3] = gameSystem.ini_ply_data[i][3];
			app.scr_hensu[538 + i] = 0;
			app.scr_hensu[832 + i] = 0;
			app.scr_hensu[984 + i] = 0;
			app.scr_hensu[992 + i] = 0;
			this.lvup_dat_set(app, i, 2);
			// A negative value means there is no initial item of that kind, so item_soubi is
			// skipped.
			if (gameSystem.ini_ply_data[i][4] >= 0)
			{
				this.item_soubi(app, 0, -1, i, gameSystem.ini_ply_data[i][4], 0);
			}
			if (gameSystem.ini_ply_data[i][5] >= 0)
			{
				this.item_soubi(app, 1, -1, i, gameSystem.ini_ply_data[i][5], 0);
			}
			if (gameSystem.ini_ply_data[i][6] >= 0)
			{
				this.item_soubi(app, 2, -1, i, gameSystem.ini_ply_data[i][6], 0);
			}
			j = 7;
			while (j <= KEY_DIR_SC_DN)
			{
				if (gameSystem.ini_ply_data[i][j] >= 0)
				{
					// Each listed id is stored as bit id+1, so id 0 sets bit 1. Negative ids are
					// skipped.
					this.sint_bit_set(app, app.scr_hensu, 602 + i * KEY_DIR_1, KEY_DIR_1, gameSystem.ini_ply_data[i][j] + 1, 1);
				}
				j++;
			}
			// The value is split across the pair 394+i and 1115+i by sint_set2; save_item_make
			// reads it back as a pair with sint_get2.
			this.sint_set2(app, app.scr_hensu, 394 + i, 1115 + i, this.chr_para_get(app, i, 8));
			// Entry 410+i is the sum of 418+i, 554+i and 730+i. save_item_make computes the same
			// sum for the slot summary.
			app.scr_hensu[410 + i] = (short)(app.scr_hensu[418 + i] + app.scr_hensu[554 + i] + app.scr_hensu[730 + i]);
			j = 0;
			while (j < 3)
			{
				app.scr_hensu[zokuBase[j] + i] = gameSystem.ini_zoku_data[i][j];
				app.scr_hensu[426 + i + j * 8] = 0;
				j++;
			}
			// Only the first four characters get names, taken from the table that matches japan.
			if (japan)
			{
				if (i < 4)
				{
					app.ply_name_tbl[i] = gameSystem.chr_name_tbl[i];
					this.name_data_set(app, app.ply_name_tbl[i], i);
				}
			}
			else if (i < 4)
			{
				app.ply_name_tbl[i] = gameSystem.e_chr_name_tbl[i];
				this.name_data_set(app, app.ply_name_tbl[i], i);
			}
			app.scr_hensu[1013 + i] = 2;
			app.scr_hensu[776 + i] = 0;
			app.scr_hensu[784 + i] = 2;
		}
		app.scr_hensu[275] = 9999;
		app.scr_hensu[293] = 9999;
		app.scr_hensu[299] = 0;
		app.scr_flg[140] = 0;
		// sys_save[KEY_DIR_11] is kept equal to scr_flg[140] and is persisted immediately.
		app.sys_save[KEY_DIR_11] = app.scr_flg[140];
		this.data_idx_save(app, app.sys_save, 0, 0, SYS_KEY_BUTTON_ON);
		app.scr_hensu[260] = 0;
		app.scr_hensu[1114] = app.scr_hensu[260];
		// Sets bit 1 in the three-entry bit block at 312. game_end_chk sets further bits in the
		// same block from worp_bit_bk.
		this.sint_bit_set(app, app.scr_hensu, 312, 3, 1, 1);
		// Entries 269..274 are six slot entries in which -1 means empty; slot 0 is then set to 0.
		// save_item_make copies these six and treats only values 0..5 as characters.
		for (i = 0; i < 6; i++)
		{
			app.scr_hensu[269 + i] = -1;
		}
		app.scr_hensu[269] = 0;
		app.encounter_init_flg = 1;
		app.scr_hensu[88] = 99;
		app.scr_hensu[258] = -1;
		app.scr_hensu[98] = -1;
		app.scr_hensu[1000] = 0;
		this.have_item_list_init(app);
		this.effect_work_init();
		app.scr_flg[60] = 1;
		app.scr_flg[101] = 0;
		app.keep_data_chk_start = 1;
		app.ship_chk_cancel = 0;
		app.gchr_talk_id = -1;
		this.get_kakin_event_flg(app);
		// scr_flg[KEY_DIR_15] is 1 exactly when shared_data.crack_flg is non-zero.
		if (this.shared_data.crack_flg == 0)
		{
			app.scr_flg[KEY_DIR_15] = 0;
		}
		else
		{
			app.scr_flg[KEY_DIR_15] = 1;
		}
		app.scr_hensu[59] = 0;
		// scr_flg[185] ends as 2 when crack_flg is non-zero. Otherwise it is 1 when
		// sys_save[KEY_DIR_18] is set, and 0 if not.
		app.scr_flg[185] = 0;
		if (this.shared_data.crack_flg != 0)
		{
			app.scr_flg[185] = 2;
		}
		else
		{
			if (app.sys_save[KEY_DIR_18] != 0)
			{
				app.scr_flg[185] = 1;
			}
		}
		app.scr_flg[137] = 1;
		app.scr_flg[177] = 1;
	}
	/// <summary>
	/// Fills the save-menu summary while slot &lt; 3. For each slot it sets the label and loads
	/// file 2+fileIdx into any_buff. It then splits the buffer into 2000 flag bytes and the
	/// 4000-short variable block, and copies selected entries into sav_tmp_dat[slot].
	/// </summary>
	private void save_item_make(gameSystem.GameLib app)
	{
		// Starting file index for the first and the second group of slots.
		int[] slotBase = new int[]
		{
			0,
			5
		};
		int hensuSize = 4000;
		sbyte[] flagBuf = new sbyte[2000];
		short[] hensuBuf = new short[hensuSize];
		int slot = 0;
		do
		{
			int fileIdx;
			if (slot < 3)
			{
				if (japan)
				{
					app.menu_one_page_data[slot] = string.Format("データ．{0}", this.get_str_large_num(app, slot + 1, 1));
				}
				else
				{
					app.menu_one_page_data[slot] = string.Format("File {0}", this.get_str_large_num(app, slot + 1, 1));
				}
				fileIdx = slotBase[0] + slot;

			}
			else
			{
				if (japan)
				{
					app.menu_one_page_data[slot] = string.Format("データ．{0}", this.get_str_large_num(app, slot + 1, 1));
				}
				else
				{
					app.menu_one_page_data[slot] = string.Format("File {0}", this.get_str_large_num(app, slot + 1, 1));
				}
				fileIdx = slotBase[1] + (slot - 3);
			}
			// A load result of 0 or less counts as no save. Entry 0 becomes 0, which
			// save_item_draw uses to pick the empty layout, and difficulty defaults to 1.
			if (this.data_idx_load(app, app.any_buff, 2 + fileIdx, 10000) <= 0)
			{
				app.sav_tmp_dat[slot][0] = 0;
				app.sav_tmp_dat[slot][1] = KEY_DIR_24;
				app.sav_tmp_dat[slot][USER_KEY_BUTTON_MAX] = 1;

			}
			else
			{
				// The buffer layout follows the live arrays: bytes 0-1999 hold the flags, and from
				// byte 2000 come the 4000 variable shorts.
				this.data_move_byte2byte(flagBuf, app.any_buff, 0, 0, 2000);
				this.data_move_byte2short(hensuBuf, app.any_buff, 0, 2000, hensuSize);
				// Entry 0 holds a presence bit, plus bits 0-1 of hensuBuf[90] shifted into bits
				// 1-2. For example, hensuBuf[90]=3 gives 1|6 = 7. save_item_draw shows the marker
				// when bits 1-2 are non-zero.
				app.sav_tmp_dat[slot][0] = (short)(1 | hensuBuf[90] << 1 & 6);
				app.sav_tmp_dat[slot][1] = (sbyte)hensuBuf[260];
				app.sav_tmp_dat[slot][2] = hensuBuf[284];
				// Splits hensuBuf[285] into quotient and remainder by 60, placed in the high and
				// low byte. For example, 125 gives 2<<8|5 = 517, and save_item_draw unpacks it
				// with >>8 &255 and &255.
				app.sav_tmp_dat[slot][3] = (short)(hensuBuf[285] / 60 << 8 | hensuBuf[285] % 60);
				app.sav_tmp_dat[slot][4] = hensuBuf[765];
				app.sav_tmp_dat[slot][5] = 0;
				// Entries 6 and 7 are the low and high halves that save_item_draw recombines into
				// the gold figure.
				app.sav_tmp_dat[slot][6] = hensuBuf[308];
				app.sav_tmp_dat[slot][7] = hensuBuf[309];
				app.sav_tmp_dat[slot][USER_KEY_BUTTON_MAX] = flagBuf[140];
				int pos = 0;
				// Six party positions come from hensuBuf[269..274]. The id is always stored in
				// entry 8+pos, but stats are copied only for ids 0 to 5.
				while (pos < 6)
				{
					int chr = app.sav_tmp_dat[slot][8 + pos] = hensuBuf[269 + pos];
					if (chr >= 0 && chr < 6)
					{
						app.sav_tmp_dat[slot][KEY_DIR_2 + pos] = hensuBuf[738 + chr];
						this.sint_set2(app, app.sav_tmp_dat[slot], KEY_DIR_10 + pos, 89 + pos, this.sint_get2(app, hensuBuf, 394 + chr, 1115 + chr));
						app.sav_tmp_dat[slot][KEY_DIR_18 + pos] = hensuBuf[410 + chr];
						app.sav_tmp_dat[slot][KEY_DIR_26 + pos] = hensuBuf[864 + chr];
						this.sint_set2(app, app.sav_tmp_dat[slot], KEY_DIR_SHARP + pos, 97 + pos, this.sint_get2(app, hensuBuf, 402 + chr, 1123 + chr) + this.sint_get2(app, hensuBuf, 546 + chr, 1131 + chr) + this.sint_get2(app, hensuBuf, 722 + chr, 1139 + chr));
						app.sav_tmp_dat[slot][KEY_DIR_MAX + pos] = (short)(hensuBuf[418 + chr] + hensuBuf[554 + chr] + hensuBuf[730 + chr]);
						app.sav_tmp_dat[slot][105 + pos] = hensuBuf[800 + chr];
						app.sav_tmp_dat[slot][113 + pos] = hensuBuf[792 + chr];
						// Character 0 always stores 0; any other character reads index
						// KEY_DIR_25+chr-1, so chr 3 reads KEY_DIR_25+2.
						if (chr == 0)
						{
							app.sav_tmp_dat[slot][65 + pos] = 0;

						}
						else
						{
							app.sav_tmp_dat[slot][65 + pos] = hensuBuf[KEY_DIR_25 + chr - 1];
						}
						if (japan)
						{
							app.sav_tmp_dat_name[slot][pos] = string.Empty;
							int ch = 0;
							while (ch < 10)
							{
								// Each name is ten 16-bit little-endian codes starting at flag
								// byte 1112+chr*20, so chr 1 starts at 1132. A code of -1 (both
								// bytes 255) is skipped; any other code indexes name_str_tbl.
								int nameTop = 1112 + chr * 10 * 2;
								short code = (short)((int)flagBuf[nameTop + ch * 2] & 255 | ((int)flagBuf[nameTop + ch * 2 + 1] & 255) << 8);
								if (code != -1)
								{
									app.sav_tmp_dat_name[slot][pos] += gameSystem.name_str_tbl[code];
								}
								ch++;
							}
						}
					}
					pos++;
				}
			}
			slot++;
		}
		while (slot < 3);
	}
	/// <summary>
	/// Draws the card for slot idx at x,y, where sel is the chosen slot. While the menu is not
	/// sliding (menu_pos_add_x and menu_pos_spd_x both 0), it draws the Save/Load button and, for
	/// the chosen slot, the party panels. The rest of the card shows the stored summary, or a
	/// placeholder when entry 0 is 0.
	/// </summary>
	private void save_item_draw(gameSystem.GameLib app, int idx, int x, int y, int sel)
	{
		int frameFlg;
		int frameAlpha;
		int optIdx;
		if (app.menu_pos_add_x == 0 && app.menu_pos_spd_x == 0)
		{
			frameFlg = 8;
			this.__setColor(app, 9737364);
			this.setShadowColor(app, 0);
			frameAlpha = KEY_DIR_ANA_ALL;
			// The button gets alpha 100 and the brighter colour only in save mode (selSys 0) or
			// when the chosen slot has data.
			if (app.selSys == 0 || app.sav_tmp_dat[sel][0] != 0)
			{
				frameFlg = 8;
				this.__setColor(app, 16777215);
				frameAlpha = 100;
				// When sys_save[KEY_DIR_17] is set, the button switches colour. In menu phases
				// KEY_DIR_11 or KEY_DIR_7 its frame flag also gains bit 16384.
				if (app.sys_save[KEY_DIR_17] != 0)
				{
					if (app.sys_menu_pha == KEY_DIR_11 || app.sys_menu_pha == KEY_DIR_7)
					{
						frameFlg |= 16384;
					}
					this.__setColor(app, 16776960);
				}
			}
			// The touch area is registered with sys_key_req only in these phase combinations and
			// only when genCnt is 0. Otherwise the same window is drawn without one.
			if (((app.gamPha == KEY_DIR_7 || app.gamPha == KEY_DIR_SC_DN || app.gamPha == KEY_DIR_20) && app.sys_menu_pha == KEY_DIR_7 || ((app.gamPha == KEY_DIR_11 || app.gamPha == KEY_DIR_SC_DN) && app.sys_menu_pha == KEY_DIR_11 || app.gamPha == KEY_DIR_2)) && app.genCnt == 0)
			{
				this.window_draw(app, 326, y + 354, 310, 70, frameFlg, 3, frameAlpha);
				this.sys_key_req(KEY_DIR_4, 326, y + 354, 310, 70, 1, 2);
			}
			else
			{
				this.window_draw(app, 326, y + 354, 310, 70, frameFlg, 3, frameAlpha);
			}
			if (japan)
			{
				if (app.selSys == 1)
				{
					this.drawString_sub(app, "ロードをする", x, y + 354 + KEY_DIR_11, 9);

				}
				else
				{
					this.drawString_sub(app, "セーブをする", x, y + 354 + KEY_DIR_11, 9);
				}
			}
			else if (app.selSys == 1)
			{
				this.drawString_sub(app, "Load", x, y + 354 + KEY_DIR_11, 9);

			}
			else
			{
				this.drawString_sub(app, "Save", x, y + 354 + KEY_DIR_11, 9);
			}
		}
		this.__setColor(app, 16777215);
		this.setShadowColor(app, 0);
		int anchor = 8;
		if (app.menu_pos_add_x == 0 && app.menu_pos_spd_x == 0 && idx == sel)
		{
			if (app.sav_tmp_dat[sel][0] != 0)
			{
				// Panels are centred on the number of filled entries among the first four, using
				// statX = 380 - 100*(count-1) + 200*i. With three members, i = 0, 1, 2 gives 180,
				// 380 and 580.
				int count = 0;
				int i = 0;
				while (i < 4)
				{
					if (app.sav_tmp_dat[idx][8 + i] >= 0)
					{
						count++;
					}
					i++;
				}
				i = 0;
				while (i < 4)
				{
					int statX = 380 - 100 * (count - 1) + i * 200;
					int statY = 544;
					int chr = app.sav_tmp_dat[idx][8 + i];
					if (chr >= 0)
					{
						// save_item_chr_idx holds the position of the panel being drawn during
						// each ply_stat_one_draw call.
						app.save_item_chr_idx = (short)i;
						this.ply_stat_one_draw(app, statX, statY, chr, 10, 0);
					}

					i++;
				}

			}
		}
		this.__setColor(app, 16756736);
		this.setShadowColor(app, 0);
		this.drawString_sub(app, app.menu_one_page_data[idx], x, y + USER_KEY_BUTTON_MAX, 9);
		if (japan)
		{
			this.drawString_sub(app, "進行中のＳＴＯＲＹ", x, y + 150, 9);
			this.drawString_sub(app, "プレイ時間", x, y + 278, 9);
		}
		else
		{
			this.drawString_sub(app, "Current:", x, y + 150, 9);
			this.drawString_sub(app, "Playtime:", x, y + 278, 9);
		}
		this.__setColor(app, 16777215);
		this.setShadowColor(app, 0);
		// For a slot with data, the card shows the map name from entry 1, the gold, and the quest
		// number and name when entry 4 is non-negative. It also shows the play time, the marker
		// and the difficulty.
		if (app.sav_tmp_dat[idx][0] != 0)
		{
			if (japan)
			{
				this.drawString_sub(app, gameSystem.map_str[(int)app.sav_tmp_dat[idx][1]], x, y + 98, anchor | 1);

			}
			else
			{
				this.drawString_sub(app, gameSystem.e_map_str[(int)app.sav_tmp_dat[idx][1]], x, y + 98, anchor | 1);
			}
			this.__setColor(app, 16777215);
			// Gold is rebuilt from the two 16-bit halves. Masking with 65535 stops a negative
			// short from sign-extending into the high bits.
			this.draw_kazu_str_sub(app, (app.sav_tmp_dat[idx][7] & 65535) << KEY_DIR_2 | app.sav_tmp_dat[idx][6] & 65535, 1, x + 364 - KEY_DIR_9, y + 356, 1, 8, KEY_DIR_5);
			this.__setColor(app, 16759296);
			if (japan)
			{
				this.drawString_sub(app, "ＧＯＬＤ", x + 364, y + 356, 8);

			}
			else
			{
				this.drawString_sub(app, "Gold", x + 364, y + 356, 8);
			}
			this.__setColor(app, 16777215);
			if (app.sav_tmp_dat[idx][4] >= 0)
			{
				if (japan)
				{
					// Quest numbers are shown one-based, so entry 4 = 0 displays as 1.
					this.drawString_sub(app, "ＮＯ．" + this.get_str_large_num(app, app.sav_tmp_dat[idx][4] + 1, 1), x, y + 184, 9);
					this.drawString_sub(app, this.get_pname_chg(app, gameSystem.quest_name_tbl[(int)app.sav_tmp_dat[idx][4]]), x, y + 218, 9);

				}
				else
				{
					this.drawString_sub(app, "No. " + this.get_str_large_num(app, app.sav_tmp_dat[idx][4] + 1, 1), x, y + 184, 9);
					this.drawString_sub(app, this.get_pname_chg(app, gameSystem.e_quest_name_tbl[(int)app.sav_tmp_dat[idx][4]]), x, y + 218, 9);
				}
			}
			// Time is drawn from entry 2 plus the two bytes of entry 3 packed by save_item_make.
			this.time_draw(app, x + 66, y + 302, app.sav_tmp_dat[idx][2], app.sav_tmp_dat[idx][3] >> 8 & 255, app.sav_tmp_dat[idx][3] & 255);

			this.__setColor(app, 16756736);
			if ((app.sav_tmp_dat[idx][0] & 6) != 0)
			{
				// The marker's x offset is -100 for idx below 3 and -160 otherwise.
				if (idx < 3)
				{
					this.drawString_sub(app, "◆", x - 100, y + USER_KEY_BUTTON_MAX, anchor);

				}
				else
				{
					this.drawString_sub(app, "◆", x - 160, y + USER_KEY_BUTTON_MAX, anchor);
				}
			}
			// opt_dat_idx[7] picks the option row shown after the difficulty label, indexed by the
			// stored value.
			optIdx = gameSystem.opt_dat_idx[7];
			if (japan)
			{
				this.setFont(0, KEY_DIR_10);
				this.drawString_sub(app, "難易度：", x - 480 + KEY_DIR_16, y + 356, anchor);
				this.__setColor(app, 16777215);
				this.drawString_sub(app, gameSystem.opt_dat_str[optIdx][(int)app.sav_tmp_dat[idx][USER_KEY_BUTTON_MAX]], x - 480 + KEY_DIR_16 + this.get_str_width("難易度："), y + 356, anchor);

			}
			else
			{
				this.setFont(0, KEY_DIR_10);
				this.drawString_sub(app, "Difficulty：", x - 480 + KEY_DIR_16, y + 356, anchor);
				this.__setColor(app, 16777215);
				this.drawString_sub(app, gameSystem.e_opt_dat_str[optIdx][(int)app.sav_tmp_dat[idx][USER_KEY_BUTTON_MAX]], x - 480 + KEY_DIR_16 + this.get_str_width("Difficulty："), y + 356, anchor);
			}

		}
		else
		{
			// For an empty slot, entry 1 was set to KEY_DIR_24 by save_item_make, so the map table
			// is still indexed. time_draw receives -1 for all three parts.
			if (japan)
			{
				this.drawString_sub(app, gameSystem.map_str[(int)app.sav_tmp_dat[idx][1]], x, y + 98, anchor | 1);

			}
			else
			{
				this.drawString_sub(app, gameSystem.e_map_str[(int)app.sav_tmp_dat[idx][1]], x, y + 98, anchor | 1);
			}
			this.drawString_sub(app, "－－－－－－－－－－", x, y + 218, 9);
			this.time_draw(app, x + 66, y + 302, -1, -1, -1);
		}
	}
	/// <summary>
	/// Rebuilds the script arrays from the snapshot taken in load_set, then overwrites a fixed set
	/// of entries. One of them is scr_hensu[90] = 1, which save_item_make turns into the marker
	/// bits shown by save_item_draw.
	/// </summary>
	private void clear_save_make(gameSystem.GameLib app)
	{
		int i;
		for (i = 0; i < 2000; i++)
		{
			app.scr_flg[i] = app.mem_flg[i];
		}
		for (i = 0; i < 4000; i++)
		{
			app.scr_hensu[i] = app.mem_hensu[i];
		}
		this.mon_zukan_set(app, 3, 1);
		app.scr_flg[60] = 1;
		app.scr_hensu[88] = 99;
		app.scr_hensu[294] = 7740;
		app.scr_hensu[295] = 1320;
		app.scr_hensu[1110] = 1;
		app.scr_hensu[299] = KEY_DIR_14;
		app.scr_hensu[260] = KEY_DIR_14;
		app.scr_hensu[300] = 0;
		app.scr_hensu[90] = 1;
		app.scr_hensu[KEY_DIR_ANA_ALL] = 1;
	}
	/// <summary>
	/// Acts on the request code in scr_hensu[6] unless efe_wait_pha is 1. Code 8 is rewritten to 3
	/// and handled on a later call. Any other non-zero code clears both soft keys, clears the
	/// screen and frees images. It then sets a new gamPha for codes 7, 10, 1, 2 and 6; other codes
	/// only reset not_flip_cnt. scr_hensu[6] itself is not cleared here.
	/// </summary>
	private void game_end_chk(gameSystem.GameLib app)
	{
		if (app.efe_wait_pha == 1)
		{
			return;
		}
		if (app.scr_hensu[6] == 8)
		{
			app.scr_hensu[6] = 3;

		}
		else if (app.scr_hensu[6] != 0)
		{
			this._setSoftLabel(app, 1, string.Empty);
			app.sftKeyChg2 = -1;
			app.sftKeyNum2 = 0;
			this._setSoftLabel(app, 0, string.Empty);
			app.sftKeyChg = -1;
			app.sftKeyNum = 0;
			// Sound stops for every code except 6. Code 10 stops it only outside phase
			// KEY_DIR_SC_DN.
			if (app.gamPha != KEY_DIR_SC_DN || (app.scr_hensu[6] != 10 && app.scr_hensu[6] != 6))
			{
				if (app.scr_hensu[6] != 6)
				{
					this.snd_stop(app, 0);
				}
			}
			// The clear colour depends on whether scr_flg[101] is 2; game_data_init sets it to 0.
			if (app.scr_flg[101] == 2)
			{
				this.__setColor(app, 16777215);
			}
			else
			{
				this.__setColor(app, 0);
			}
			this._fillRect(0, 0, 960, 640);
			this.ctl_img_free(app);
			if (app.gamPha == KEY_DIR_SC_DN && app.scr_hensu[6] != 6)
			{
				app.fldNum = -1;
				app.plaNum = -1;
				app.scr_flg[KEY_DIR_1] = 0;
			}
			if (app.scr_hensu[6] == 7)
			{
				app.gamPha = KEY_DIR_30;
				app.sftKeyChg = KEY_DIR_4;
				app.sftKeyChg2 = 0;
				this.shared_data.sys_window_flg |= KEY_DIR_18;

			}
			else if (app.scr_hensu[6] == 10)
			{
				app.gamPha = KEY_DIR_29;
				app.proPha = 0;
				this.shared_data.key_spr_not_draw = 1;
				this.image_ptn_set_name_png(app, "set1", 1, null, -1, KEY_DIR_13, KEY_ALL_WORK_IDX);

			}
			else if (app.scr_hensu[6] == 1)
			{
				app.gamPha = 5;

			}
			else if (app.scr_hensu[6] == 2)
			{
				gameSystem.GSYS.route_ctrl_init(1);
				gameSystem.zoom_tx = gameSystem.zoom_ty = -1;
				app.worpWalk = 4;
				app.gamPha = 11;

			}
			else if (app.scr_hensu[6] == 6)
			{
				// worpMap packs the map sub index in bits 0-1 and the map index in bits 2-7. For
				// example, 45 gives sub 1 and map 11.
				short mapSub = (short)(app.worpMap & 3);
				short mapIdx = (short)(app.worpMap >> 2 & 63);
				this.worp_char_make_set(app);
				gameSystem.GSYS.route_ctrl_init(1);
				gameSystem.zoom_tx = gameSystem.zoom_ty = -1;
				// If the map and sub match the current ones and no reload is requested, the phase
				// goes to KEY_DIR_SC_UP. Otherwise the new map is stored in 299/300 and phase 11
				// is entered, as in load_set.
				if (app.scr_hensu[299] == mapIdx && app.scr_hensu[300] == mapSub && app.map_reload_flg == 0)
				{
					app.gamPha = KEY_DIR_SC_UP;
					app.niku_reset_cancel_flg = 1;
					gameSystem.coroutine_make_flg = 2;
					if (app.scr_flg[178] == 0)
					{
						this.interstitial_req(app, -1);
					}

				}
				else
				{
					app.scr_flg[KEY_DIR_1] = 0;
					app.scr_hensu[299] = mapIdx;
					app.scr_hensu[300] = mapSub;
					app.gamPha = 11;
					app.map_reload_flg = 0;
					// worp_name_bk of -1 means no pending name. Values 1 to 9 are also copied to
					// scr_hensu[1114], matching the pairing set in game_data_init.
					if (app.worp_name_bk != -1)
					{
						app.scr_hensu[260] = app.worp_name_bk;
						if (app.scr_hensu[260] <= 9 && app.scr_hensu[260] != 0)
						{
							app.scr_hensu[1114] = app.scr_hensu[260];
						}
					}
					// Bit worp_bit_bk in the block at 312 is set only if it is clear, and the
					// value itself is kept in scr_hensu[268].
					if (app.worp_bit_bk > 0)
					{
						app.scr_hensu[268] = app.worp_bit_bk;
						if (this.sint_bit_get(app, app.scr_hensu, 312, 3, app.worp_bit_bk) == 0)
						{
							this.sint_bit_set(app, app.scr_hensu, 312, 3, app.worp_bit_bk, 1);
						}
					}
				}
				// Both backup values go back to -1 after either branch, so they apply to a single
				// transfer.
				app.worp_name_bk = -1;
				app.worp_bit_bk = -1;
				app.scr_flg[59] = 0;
				app.scr_flg[KEY_DIR_MAX] = 0;
				app.worpWalk = 4;
			}
			else
			{
				app.not_flip_cnt = 0;
			}
		}
	}
	/// <summary>
	/// Runs a two-stage handler chosen by scr_hensu[277]. With scr_hensu[276] at 2, it does
	/// one-time setup for that kind, moves 276 to 3 and falls into the mode 3 step in the same
	/// call. Returns 1, except for kind 7 in setup: that kind restores 277 from bk_HenMsgGamNum,
	/// runs the restored kind's step and returns 0.
	/// </summary>
	private int msg_game_ctrl(gameSystem.GameLib app)
	{
		int result = 1;
		int mode = app.scr_hensu[276];
		if (mode == 2)
		{
			switch (app.scr_hensu[277])
			{
			case 0:
			case 2:
				app.map_rewrite_flg = 1;
				this.efe_set(app, KEY_DIR_8, KEY_DIR_SC_UP, 0, 0, 0);
				// -9 is ~8, so this clears bit 3 of cptDrw and keeps the other bits.
				app.cptDrw &= -9;
				this.snd_req_sub(app, KEY_DIR_14, 1);
				// Kinds 0 and 2 are remembered so that kind 7 can restore them later.
				app.bk_HenMsgGamNum = app.scr_hensu[277];
				break;
			case 7:
				app.map_rewrite_flg = 1;
				app.cptDrw &= -9;
				app.scr_hensu[277] = app.bk_HenMsgGamNum;
				result = 0;
				break;
			case 1:
				this.shop_menu_make(app, app.scr_hensu[317], 0);
				break;
			case 5:
			{
				app.selGrp = 0;
				app.selMnu = 0;
				app.selEqu = 0;
				int selMax = 4;
				// The selection has 4 entries when scr_flg[128] is set, else 3.
				if (app.scr_flg[128] == 0)
				{
					selMax = 3;
				}
				this.sel_ctrl_init(app, 0, app.selEqu, selMax);
				if (japan)
				{
					app.menu_title = "闘技場";

				}
				else
				{
					app.menu_title = "Battle Arena";
				}
				app.sftKeyChg = 3;
				break;
			}
			case 8:
				app.selGrp = 0;
				app.selSys = 0;
				app.itemIdx = 0;
				app.itemIdxSta = 0;
				app.sftKeyChg = 4;
				app.sftKeyChg2 = 0;
				app.player_max = (sbyte)this.player_num_get(app);
				this.kakin_sel_ctrl_init(app, 0);
				break;
			case 9:
				this.analytics_send_idx(app, KEY_DIR_MAX, 1L);
				break;
			case 4:
				if (japan)
				{
					this.name_input_init(app, app.scr_hensu[317]);
					app.scr_hensu[317] = -1;
				}
				break;
			}
			app.scr_hensu[276] = 3;
			mode = 3;
		}
		if (mode == 3)
		{
			switch (app.scr_hensu[277])
			{
			case 0:
			case 2:
				this.disp_efe_ctrl(app);
				// Once disp_efe_ctrl sets bit 128 of efe_draw_flg, the phase moves to KEY_DIR_18
				// and both soft keys are cleared.
				if ((app.efe_draw_flg & 128) != 0)
				{
					app.gamPha = KEY_DIR_18;
					app.sftKeyChg = 0;
					app.sftKeyChg2 = 0;
				}
				app.cptDrw &= -9;
				break;
			case 1:
				app.sftKeyChg = 3;
				this.select_shop_item(app, app.scr_hensu[301]);
				break;
			case 5:
				this.tougijyou_ctrl(app);
				break;
			case 8:
				this.kakin_chk_ctrl(app);
				break;
			case 9:
				this.review_jump_set(app);
				break;
			case 4:
				if (japan)
				{
					this.name_input_ctrl(app);
				}
				break;
			}
		}
		return result;
	}
	/// <summary>
	/// Reads input through key_make, then builds auto-repeat into joyCnt. joyCnt starts as the new
	/// trigger bits, and a key held unchanged fires again at intervals. _KEY_DIR_SELECT input is
	/// masked while a drag button is active, and all input state is wiped while an interstitial
	/// flag is set.
	/// </summary>
	private void key_proc(gameSystem.GameLib app)
	{
		app.key_stat = 1;
		this.key_make(app);
		app.key_stat = 0;
		app.joyCnt = app.joyNowTrg;
		// A normal held key first repeats at count 8, then every 4 frames because the counter
		// resets to 4; it fires on frames 8, 12, 16 and so on. With a _KEY_DIR_SELECT bit, it
		// first fires at KEY_DIR_19 and the counter resets to KEY_DIR_16.
		if (app.joy != 0L && app.joy == app.joy_mem)
		{
			app.joyCnt_cnt++;
			if ((app.joy & _KEY_DIR_SELECT) != 0L)
			{
				if (app.joyCnt_cnt >= KEY_DIR_19)
				{
					app.joyCnt_cnt = KEY_DIR_16;
					app.joyCnt = app.joy;
				}
			}
			else if (app.joyCnt_cnt >= 8)
			{
				app.joyCnt_cnt = 4;
				app.joyCnt = app.joy;
			}
		}
		else if (app.not_flip_cnt == 0 && app.joy_wait == 0L)
		{
			// The held key is re-latched, and the counter reset, only when not_flip_cnt and
			// joy_wait are both 0.
			app.joy_mem = app.joy;
			app.joyCnt_cnt = 0;
		}
		if ((app.joy & _KEY_DIR_SELECT) != 0L)
		{
			for (int i = 0; i < 3; i++)
			{
				if (this.drag_button_stat_chk(i) != 0)
				{
					// -1025L is ~1024, so this clears bit 10 in all four input words when any of
					// drag buttons 0 to 2 reports non-zero.
					app.joy &= -1025L;
					app.joyCnt &= -1025L;
					app.joyTrg &= -1025L;
					app.joyNowTrg &= -1025L;
					break;
				}
			}
		}
		if (this.admob_show_interstitial_flg != 0 || this.cb_show_interstitial_flg != 0)
		{
			// When either flag is 9999, any trigger without DEF_KEY_MOVE bits sets
			// show_interstitial_end_flg.
			if (this.admob_show_interstitial_flg == 9999 || this.cb_show_interstitial_flg == 9999)
			{
				if ((app.joyTrg & DEF_KEY_MOVE) == 0L && app.joyTrg != 0L)
				{
					this.show_interstitial_end_flg = 1;
				}
			}
			// All input words are zeroed and touches cleared, so no input reaches the game while
			// either flag is non-zero.
			app.joy = (app.joyTrg = (app.joyOld = (app.joyCnt = (app.joyCntPad = (app.joyCntPadCnt = (app.joy_wait = (app.joy_mem = (app.joyNowTrg = 0L))))))));
			this.touch_pos_clr();
		}
	}
}
