public partial class gameSystem
{
	//----------------------------------------------------------------
	// バストアップ/顔アイコン画像の破棄
	//----------------------------------------------------------------
	private void ctl_img_free(GameLib app)
	{
		// State is reset before the images are deleted, so no position still refers to an image
		// slot that has just been freed.
		bup_init(app);

		for (int cnt = 0; cnt < 3; cnt++)
		{
			// Position cnt owns image slot 4 + cnt, the same slot that bup_set loads into. Slot 3
			// holds the face icon.
			image_delete(app, 4 + cnt);				// バストアップ画像
		}
		image_delete(app, 3);							// 顔アイコン画像
	}


	//----------------------------------------------------------------
	// バストアップ/顔アイコン表示制御初期化
	//----------------------------------------------------------------
	private void bup_init(GameLib app)
	{
		for (int cnt = 0; cnt < 3; cnt++)
		{
			app.bupNum[cnt] = 0;
			// Zeroing bupImg makes the next bup_set with any nonzero num see a mismatch and reload
			// its pattern.
			app.bupOldNum[cnt] = app.bupImg[cnt] = (sbyte)0;
			app.bupChr[cnt] = KEY_DIR_16;
			app.face_type[cnt] = 0;
			app.mouth_type[cnt] = 0;
			app.tere_type[cnt] = 0;
			app.face_sub_type[cnt] = 0;
			app.mouth_sub_type[cnt] = 0;
		}

		//バストアップアクティブ化対象なし
		app.bup_active_num = 99;
		// -1 means no position is active. bup_set and bup_clr compare bup_active_pos against pos
		// to keep this in step.
		app.bup_active_pos = -1;
	}


	//----------------------------------------------------------------
	// バストアッ操作コマンド/表情番号をセット
	//----------------------------------------------------------------
	// in	num	表情番号(0〜8)
	//		pos	設定位置
	//----------------------------------------------------------------
	private void bup_set(GameLib app, int num, int pos)
	{
		int cnt;
		int work;
		int old_type = 0x00ff;
		int ofs = 0;

		// マップの再転送を行う
		app.map_rewrite_flg = 1;

		//表情の設定
		if (num == 0)
		{
			// pos 3 stands for all three positions. Any other value clears only that one position.
			if (pos == 3)
			{
				for (cnt = 0; cnt < 3; cnt++)
				{
					bup_clr(app, cnt);
				}
			}
			else
			{
				bup_clr(app, pos);
			}
		}
		else
		{
			// Table rows are zero-based, so num 3 reads row 2. Every num of 9 or above shares row
			// 8.
			work = num - 1;
			old_type = app.bupNum[pos];
			if (num < 9)
			{
				app.bupNum[pos] = bup_num_tbl[work][0];
				app.bupChr[pos] = bup_num_tbl[work][2];
				ofs = bup_num_tbl[work][3];
				app.bup_active_pos = (short)pos;
			}
			else
			{
				app.bupNum[pos] = bup_num_tbl[8][0];				// パターン設定番号
				app.bupChr[pos] = bup_num_tbl[8][2];
				ofs = bup_num_tbl[8][3];
				// The expressions numbered 9 and above never make a position active.
				app.bup_active_pos = -1;
			}

			//リロード要求があったらファイル名をセットしてパターンを読み込む
			if (app.bupImg[pos] != (sbyte)num)
			{
				if (num <= 8)
				{
					// The image is replaced only when the table's pattern number changes. If two
					// expressions map to the same pattern, the loaded image is kept, though bupImg
					// still records the new num.
					if (old_type != app.bupNum[pos])
					{
						image_delete(app, 4 + pos);

						if (num <= 1)
							image_ptn_set_name_png(app, "set1", 4 + pos, bup00_ptn, 696, 0, KEY_ALL_WORK_IDX);
						else if (num <= 2)
							image_ptn_set_name_png(app, "set1", 4 + pos, bup01_ptn, 743, 1, KEY_ALL_WORK_IDX);
						else if (num <= 3)
							image_ptn_set_name_png(app, "set1", 4 + pos, bup02_ptn, 791, 2, KEY_ALL_WORK_IDX);
						else if (num <= 4)
							image_ptn_set_name_png(app, "set1", 4 + pos, bup03_ptn, 838, 3, KEY_ALL_WORK_IDX);
						else if (num <= 5)
							image_ptn_set_name_png(app, "set1", 4 + pos, bup04_ptn, 885, 4, KEY_ALL_WORK_IDX);
						else if (num <= 6)
							image_ptn_set_name_png(app, "set1", 4 + pos, bup05_ptn, 932, 5, KEY_ALL_WORK_IDX);
						else if (num <= 7)
							image_ptn_set_name_png(app, "set1", 4 + pos, bup06_ptn, 979, 6, KEY_ALL_WORK_IDX);
						else if (num <= 8)
							image_ptn_set_name_png(app, "set1", 4 + pos, bup07_ptn, 1026, 7, KEY_ALL_WORK_IDX);
					}
				}
				else if (num >= 9)
				{
					// This case always loads into slot 4, whatever pos is. The resource is picked
					// as an offset from KEY_DIR_14, so num 10 uses KEY_DIR_14 + 1.
					image_ptn_set_name_png(app, "set1", 4, null, -1, KEY_DIR_14 + num - 9, KEY_ALL_WORK_IDX);
				}

				//表情タイプをコピー
				app.bupImg[pos] = (sbyte)num;
				// The per-position counter restarts whenever a new expression is loaded.
				app.bupCnt[pos] = 0;
			}

			app.bupOldNum[pos] = (sbyte)num;

			//パターン座標の設定
			if (num < 9)
			{
				if (num <= 8)
				{
					// Four all_ptn entries belong to each pattern. X centres the halved third
					// entry on bup_pos_tbl[pos] and then adds ofs: base 200, entry 300 and ofs 10
					// give 200 - 150 + 10 = 60. Y subtracts the fourth entry so the pattern's
					// bottom edge rests at screen_ofy + 640.
					app.bupPosX[pos] = (short)(bup_pos_tbl[pos] - (int)((app.all_ptn[app.bupNum[pos] * 4 + 2] / 2) & 0xffff) + ofs);
					app.bupPosY[pos] = (short)(screen_ofy + 640 - (int)(app.all_ptn[app.bupNum[pos] * 4 + 3] & 0xffff));
				}
				else
				{
					app.bupPosY[pos] = USER_KEY_BUTTON_MAX;
				}
			}
			else
			{
				// The image in slot 4 is centred horizontally about x = 480.
				app.bupPosX[pos] = (short)(480 - Iget_image_width(4) / 2);
				app.bupPosY[pos] = 0;
			}

			//バストアップ描画フラグをセット
			app.cptDrw |= SYS_KEY_BUTTON_OFF;
		}
	}


	//----------------------------------------------------------------
	//バストアップ操作コマンド/全部クリア
	//----------------------------------------------------------------
	// in	pos	...	クリア位置
	//----------------------------------------------------------------
	void bup_clr(GameLib app, int pos)
	{
		// Only the display state is reset here. The image in slot 4 + pos stays loaded until
		// ctl_img_free runs.
		app.bupNum[pos] = 0;
		app.bupChr[pos] = KEY_DIR_16;
		app.bupOldNum[pos] = 0;
		app.bupImg[pos] = 0;

		//アクティブ化対象なし
		if (app.bup_active_pos == pos)
			app.bup_active_pos = -1;

		//全部クリア
		for (int cnt = 0; cnt < 3; cnt++)
		{
			//クリアされてない立ち絵があったら終了
			if (app.bupNum[cnt] != 0)
				return;
		}

		// The draw flag is dropped only when the loop above finds all three positions empty.
		app.cptDrw &= ~SYS_KEY_BUTTON_OFF;
	}


	//----------------------------------------------------------------
	//バストアップのアクティブ状態の判別
	//----------------------------------------------------------------
	private int bup_disp_chk(GameLib app)
	{
		int flg = 0;

		// The result is 1 only when the script lock or message wait holds and at least one
		// position has a nonzero pattern. Otherwise it is 0.
		if (Scr_lock_chk(app) || app.scr_msg_wait != 0)
		{
			for (int cnt = 0; cnt < 3; cnt++)
			{
				if (app.bupNum[cnt] != 0)
				{
					flg = 1;
					break;
				}
			}
		}

		return flg;
	}
}
