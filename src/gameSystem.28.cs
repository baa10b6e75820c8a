/*
 * Runs a selection screen for cups and difficulties and a scrolling message history.
 * tougijyou_ctrl reads input once per frame and moves app.selGrp between the cup list (0), the
 * difficulty list (1), a yes/no prompt (any other value, normally 2) and a not-enough-gold notice
 * (3). tougijyou_draw paints whichever level selGrp names, keeping the lower lists visible under
 * the overlays. Both share the cursors app.selEqu, selMnu and selAsk and look up per-choice data
 * in rows selEqu*3+selMnu. The history holds up to 50 lines: msg_rireki_init empties it,
 * msg_rireki_set appends pending lines, and rireki_init then rireki_draw show it as a
 * 32-pixel-per-line list with drag, fling and key scrolling.
 */
using UnityEngine;

public partial class gameSystem
{
	/// <summary>
	/// Each branch returns right after it changes group or leaves the screen, so at most one
	/// transition happens per frame.
	/// </summary>
	private void tougijyou_ctrl(gameSystem.GameLib app)
	{
		// Set to 1 when a shortcut key counts as a confirm, so the confirm checks below run even
		// without the 1024 trigger bit.
		int num = 0;
		app.cptDrw |= 262144;
		if (app.selGrp == 0)
		{
			// Shortcut picks are read only while none of the joyCnt bits in 1225 are held. Picking
			// a new cup moves the cursor, but in touch mode it also confirms at once. Picking the
			// cup already under the cursor confirms it.
			if ((app.joyCnt & 1225L) == 0L && (app.joyTrg & 507904L) != 0L)
			{
				int sc_key_idx = this.get_sc_key_idx(app.joyTrg & 507904L);
				if (app.selEqu != sc_key_idx)
				{
					app.selEqu = sc_key_idx;
					this.sel_ctrl_init(app, 0, app.selEqu, (int)app.selMax);
					if (this.touch_mode == 0)
					{
						this.snd_req_sub(app, 21, 1);
					}
					else
					{
						num = 1;
					}
				}
				else
				{
					num = 1;
				}
			}
			// Leaving the screen stores 99 in scr_hensu[18], where the accept path stores the
			// chosen cup instead.
			if ((app.joyTrg & 256L) != 0L)
			{
				this.snd_req_sub(app, 22, 1);
				app.scr_hensu[18] = 99;
				app.scr_hensu[276] = 1;
				app.scr_hensu[277] = 0;
				app.not_flip_cnt = 1;
				return;
			}
			// With no confirm this frame, sel_ctrl moves the cursor and returns its new index.
			if ((app.joyTrg & 1024L) == 0L && num == 0)
			{
				app.selEqu = this.sel_ctrl(app);
				return;
			}
			// Cup 0 is always open. Cup n needs scr_flg[122+(n-1)*3], so cup 2 checks
			// scr_flg[125]. Confirming a locked cup does nothing. The difficulty list always has 3
			// entries.
			if (app.selEqu == 0 || app.scr_flg[122 + (app.selEqu - 1) * 3] != 0)
			{
				this.snd_req_sub(app, 22, 1);
				app.selGrp++;
				app.selMnu = 0;
				this.sel_ctrl_init(app, 1, app.selMnu, 3);
				return;
			}
		}
		else if (app.selGrp == 1)
		{
			// Same shortcut handling as the cup list, except that a new pick only moves the
			// cursor, with no touch-mode confirm.
			if ((app.joyCnt & 1225L) == 0L && (app.joyTrg & 114688L) != 0L)
			{
				int sc_key_idx2 = this.get_sc_key_idx(app.joyTrg & 114688L);
				if (app.selMnu != sc_key_idx2)
				{
					app.selMnu = sc_key_idx2;
					this.sel_ctrl_init(app, 1, app.selMnu, (int)app.selMax);
					this.snd_req_sub(app, 21, 1);
				}
				else
				{
					num = 1;
				}
			}
			// The cup list is rebuilt with 4 entries only when scr_flg[128] is set. tougijyou_draw
			// uses the same rule for how many cups it shows.
			if ((app.joyTrg & 256L) != 0L)
			{
				this.snd_req_sub(app, 22, 1);
				app.selGrp--;
				int selMax = 4;
				if (app.scr_flg[128] == 0)
				{
					selMax = 3;
				}
				this.sel_ctrl_init(app, 0, app.selEqu, selMax);
				return;
			}
			if ((app.joyTrg & 1024L) == 0L && num == 0)
			{
				app.selMnu = this.sel_ctrl(app);
				return;
			}
			// Difficulty k of cup e is open when k is 0 or scr_flg[120+e*3+k-1] is set. For
			// example, cup 1, difficulty 2 checks scr_flg[125].
			if (app.selMnu == 0 || app.scr_flg[120 + app.selEqu * 3 + app.selMnu - 1] != 0)
			{
				this.snd_req_sub(app, 22, 1);
				app.selGrp++;
				app.selAsk = 0;
				this.sel_ctrl_init(app, 1, app.selAsk, 2);
				return;
			}
		}
		else if (app.selGrp == 3)
		{
			// Any trigger bit in 17408 dismisses the gold notice and returns to the difficulty
			// list with selMnu kept.
			if ((app.joyTrg & 17408L) != 0L)
			{
				this.snd_req_sub(app, 22, 1);
				app.sftKeyChg = 3;
				app.selGrp = 1;
				this.sel_ctrl_init(app, 1, app.selMnu, 3);
			}
		}
		else
		{
			// Shortcut handling for the two-entry prompt, with the same touch-mode confirm as the
			// cup list.
			if ((app.joyCnt & 1225L) == 0L && (app.joyTrg & 49152L) != 0L)
			{
				int sc_key_idx3 = this.get_sc_key_idx(app.joyTrg & 49152L);
				if (app.selAsk != sc_key_idx3)
				{
					app.selAsk = sc_key_idx3;
					this.sel_ctrl_init(app, 1, app.selAsk, 2);
					if (this.touch_mode == 0)
					{
						this.snd_req_sub(app, 21, 1);
					}
					else
					{
						num = 1;
					}
				}
				else
				{
					num = 1;
				}
			}
			if ((app.joyTrg & 256L) != 0L || (app.joyTrg & 1024L) != 0L || num != 0)
			{
				if ((app.joyTrg & 256L) != 0L)
				{
					this.snd_req_sub(app, 22, 1);
				}
				else
				{
					this.snd_req_sub(app, 22, 1);
				}
				// The back bit and entry 0 both return to the difficulty list without charging
				// anything.
				if ((app.joyTrg & 256L) != 0L || app.selAsk == 0)
				{
					app.selGrp--;
					this.sel_ctrl_init(app, 1, app.selMnu, 3);
					return;
				}
				// Column 1 of tougijyou_info_tbl is the fee that the draw code shows, and
				// scr_hensu slot 308 is the gold shown at the top. For cup 1, difficulty 2 the row
				// is 1*3+2 = 5. When the gold covers the fee, the choice goes into scr_hensu[18]
				// and [19] and the fee is taken off by passing its negative to hen_gold_add.
				if ((int)this.sint_get(app, app.scr_hensu, 308) >= this.tougijyou_info_tbl[app.selEqu * 3 + app.selMnu, 1])
				{
					app.scr_hensu[18] = (short)app.selEqu;
					app.scr_hensu[19] = (short)app.selMnu;
					app.scr_hensu[276] = 1;
					app.scr_hensu[277] = 0;
					app.scr_flg[142] = 1;
					app.scr_hensu[28] = 0;
					this.hen_gold_add(app, this.tougijyou_info_tbl[app.selEqu * 3 + app.selMnu, 1] * -1);
					app.not_flip_cnt = 1;
					return;
				}
				// Too little gold opens the notice group with sftKeyChg 0; dismissing it sets
				// sftKeyChg back to 3.
				app.sftKeyChg = 0;
				app.selGrp = 3;
				return;
			}
			else
			{
				// No confirm and no back: sel_ctrl moves the prompt cursor.
				app.selAsk = this.sel_ctrl(app);
			}
		}
	}

	private void tougijyou_draw(gameSystem.GameLib app)
	{
		int num = 10;
		// Round labels, per-round colours (array3), cup names and per-cup pattern numbers
		// (array6), all indexed by round or cup number.
		string[] array = new string[]
		{
			"１回戦",
			"２回戦",
			"３回戦",
			"最終戦"
		};
		string[] array2 = new string[]
		{
			"Round 1",
			"Round 2",
			"Round 3",
			"Round 4"
		};
		int[] array3 = new int[]
		{
			9762047,
			5959423,
			58623,
			16711680
		};
		string[] array4 = new string[]
		{
			"ブロンズカップ",
			"シルバーカップ",
			"ゴールドカップ",
			"メイドカップ"
		};
		string[] array5 = new string[]
		{
			"Bronze Cup",
			"Silver Cup",
			"Gold Cup",
			"Maid Cup"
		};
		int[] array6 = new int[]
		{
			326,
			327,
			113,
			325
		};
		this.__setColor(app, 16777215);
		this.setShadowColor(app, 0);
		// On the cup list the gradient stops at y 480 and a message window fills the space below;
		// the other groups fill the whole screen.
		if (app.selGrp == 0)
		{
			this.fillRectGradationRGB(-this.screen_ofx, -this.screen_ofy, this.screen_width, 480 + this.screen_ofy + this.screen_ofy, 127, 0, 75, 75, 0);
			this.msg_window_draw(app, -this.screen_ofx, 480 + this.screen_ofy, 0);
			if (gameSystem.japan)
			{
				this.setFont(0, 32);
				this.drawString_sub(app, "ランクを選んでね！", 25, 480 + this.screen_ofy + 24, 0);
				this.setFont(0, 24);
			}
			else
			{
				this.setFont(0, 32);
				this.drawString_sub(app, "Please select a difficulty.", 25, 480 + this.screen_ofy + 24, 0);
				this.setFont(0, 24);
			}
		}
		else
		{
			this.fillRectGradationRGB(-this.screen_ofx, -this.screen_ofy, this.screen_width, this.screen_height, 127, 0, 75, 75, 0);
		}
		// The gold readout comes from scr_hensu slot 308, the same value that tougijyou_ctrl
		// checks against the fee.
		this.__setColor(app, 16759296);
		if (gameSystem.japan)
		{
			this.drawString_sub(app, "所持金", 639, 9, 8);
			this.__setColor(app, 16777215);
			this.draw_kazu_str_sub(app, this.sint_get(app, app.scr_hensu, 308), 1, 842, 9, 1, 8, 16);
			this.__setColor(app, 16759296);
			this.drawString_sub(app, "ＧＯＬＤ", 863, 9, 8);
		}
		else
		{
			this.drawString_sub(app, "Gold ", 639, 9, 8);
			this.__setColor(app, 16777215);
			this.draw_kazu_str_sub(app, this.sint_get(app, app.scr_hensu, 308), 1, 842, 9, 1, 8, 16);
			this.__setColor(app, 16759296);
			this.drawString_sub(app, " ", 863, 9, 8);
		}
		if (app.selGrp == 0)
		{
			// 3 cups unless scr_flg[128] is set, matching the cursor count in tougijyou_ctrl.
			int num2 = 4;
			if (app.scr_flg[128] == 0)
			{
				num2 = 3;
			}
			for (int i = 0; i < num2; i++)
			{
				// Rows sit 90 pixels apart from y 115, so cup 2 is drawn at y 295.
				int num3 = 115 + i * 90;
				int num4 = 8;
				int num5 = 0;
				this.__setColor(app, 16777215);
				int num6 = 100;
				// The cursor highlight (flag 16384 and yellow) is drawn only while sys_save[31] is
				// nonzero.
				if (i == app.selEqu && app.sys_save[31] != 0)
				{
					num4 |= 16384;
					this.__setColor(app, 16776960);
					num5 = 4;
				}
				int num7 = 14 + i;
				// Locked cups use the same flag test as tougijyou_ctrl and are drawn at 50 instead
				// of 100, with 0 in place of 14+i.
				if (i != 0 && app.scr_flg[122 + (i - 1) * 3] == 0)
				{
					num6 = 50;
					num7 = 0;
				}
				this.draw_win_cur_area(app, 138, num3, 684, 80, num4, num5, num6, (long)num7);
				if (gameSystem.japan)
				{
					this.drawString_sub(app, array4[i], 480, num3 + 28, 9);
				}
				else
				{
					this.drawString_sub(app, array5[i], 480, num3 + 28, 9);
				}
				this.draw_ptn_sub2(app, array6[i], 284, num3 + 5, 100, 100, 0, num6, 100, 0, 0, 0, 0, 0, 0);
				this.draw_ptn_sub2(app, array6[i], 608, num3 + 5, 100, 100, 0, num6, 100, 0, 0, 0, 0, 0, 0);
			}
		}
		else
		{
			// Every group other than 0 shows the detail panel for the cup under selEqu.
			this.window_draw(app, 0, 40, 960, 328, 4, 1, 100);
			this.draw_ptn(app, array6[app.selEqu], 64, 48);
			this.draw_ptn(app, array6[app.selEqu], 828, 48);
			this.setFont(0, 36);
			this.__setColor(app, 16776960);
			string text;
			if (gameSystem.japan)
			{
				text = string.Format("－ {0} Cup －", this.tougijyou_cup_tbl[app.selEqu]);
			}
			else
			{
				text = string.Format("－ {0} Cup －", this.e_tougijyou_cup_tbl[app.selEqu]);
			}
			this.drawString_sub(app, text, 480, 64, 9);
			this.setFont(0, 24);
			// Enemy names take 12 slots per cup and 4 per difficulty, so cup 1, difficulty 2,
			// round 3 reads index 12+8+3 = 23.
			for (int j = 0; j < 4; j++)
			{
				this.__setColor(app, array3[j]);
				if (gameSystem.japan)
				{
					this.drawString_sub(app, array[j], 192, 119 + j * 34, 8);
				}
				else
				{
					this.drawString_sub(app, array2[j], 192, 119 + j * 34, 8);
				}
				this.__setColor(app, 16777215);
				if (gameSystem.japan)
				{
					this.drawString_sub(app, this.tougijyou_emy_grp_name[app.selEqu * 12 + app.selMnu * 4 + j], 288, 119 + j * 34, 8);
					this.drawString_sub(app, "チーム戦", 672, 119 + j * 34, 8);
				}
				else
				{
					this.drawString_sub(app, this.e_tougijyou_emy_grp_name[app.selEqu * 12 + app.selMnu * 4 + j], 288, 119 + j * 34, 8);
					this.drawString_sub(app, "Team Battle", 672, 119 + j * 34, 8);
				}
			}
			this.__setColor(app, 16747520);
			if (gameSystem.japan)
			{
				this.drawString_sub(app, "景\u3000品", 192, 272, 8);
			}
			else
			{
				this.drawString_sub(app, "Prize: ", 192, 272, 8);
			}
			this.__setColor(app, 16777215);
			if (gameSystem.japan)
			{
				// Column 1 of the prize list is shown only when get_have_item_num(app, 336, 1) is
				// above 0 and that text is non-empty; otherwise column 0 is shown.
				if (this.get_have_item_num(app, 336, 1) > 0 && this.tougijyou_syouhin_list[app.selEqu * 3 + app.selMnu, 1].Length > 0)
				{
					this.drawString_sub(app, this.tougijyou_syouhin_list[app.selEqu * 3 + app.selMnu, 1], 312, 272, 8);
				}
				else
				{
					this.drawString_sub(app, this.tougijyou_syouhin_list[app.selEqu * 3 + app.selMnu, 0], 312, 272, 8);
				}
			}
			else if (this.get_have_item_num(app, 336, 1) > 0 && this.e_tougijyou_syouhin_list[app.selEqu * 3 + app.selMnu, 1].Length > 0)
			{
				this.drawString_sub(app, this.e_tougijyou_syouhin_list[app.selEqu * 3 + app.selMnu, 1], 312, 272, 8);
			}
			else
			{
				this.drawString_sub(app, this.e_tougijyou_syouhin_list[app.selEqu * 3 + app.selMnu, 0], 312, 272, 8);
			}
			// An icon entry of -1 means no prize icon is drawn.
			if (this.tougijyou_syouhin_icon_tbl[app.selEqu * 3 + app.selMnu] != -1)
			{
				this.draw_ptn_sub(app, this.tougijyou_syouhin_icon_tbl[app.selEqu * 3 + app.selMnu], 272, 267, 50, 50, 0);
			}
			if (gameSystem.japan)
			{
				this.__setColor(app, 16747520);
				this.drawString_sub(app, "特殊ルール：", 192, 306, 8);
				this.__setColor(app, 16777215);
				this.drawString_sub(app, this.tougijyou_jyouken_list[app.selEqu * 3 + app.selMnu], 336, 306, 8);
				this.__setColor(app, 16777215);
				this.drawString_sub(app, "チャレンジする難易度を選択してください", 480, 380, 9);
			}
			else
			{
				this.__setColor(app, 16747520);
				this.drawString_sub(app, "Rules: ", 192, 306, 8);
				this.__setColor(app, 16777215);
				this.drawString_sub(app, this.e_tougijyou_jyouken_list[app.selEqu * 3 + app.selMnu], 336, 306, 8);
				this.__setColor(app, 16777215);
				this.drawString_sub(app, "Please select a difficulty.", 480, 380, 9);
			}
			// Three difficulty boxes 321 pixels apart. Locks use the same flag as tougijyou_ctrl,
			// and locked boxes are greyed. The level text comes from info column 0 and the fee
			// from column 1.
			for (int k = 0; k < 3; k++)
			{
				this.__setColor(app, 16777215);
				int num8 = 8;
				int num9 = 0;
				int num10 = 100;
				int num11 = 14 + k;
				if (k == app.selMnu && app.selGrp == 1)
				{
					num8 |= 16384;
					this.__setColor(app, 16776960);
					num9 = 4;
				}
				if (k != 0 && app.scr_flg[120 + app.selEqu * 3 + k - 1] == 0)
				{
					num10 = 50;
					this.__setColor(app, 9737364);
					num11 = 0;
				}
				this.draw_win_cur_area(app, 1 + k * 321, 414, 316, 144, num8, num9, num10, (long)num11);
				if (gameSystem.japan)
				{
					this.setFont(0, 36);
					this.drawString_sub(app, this.tougijyou_level_tbl[k], 159 + k * 321, 431, 9);
					this.setFont(0, 24);
					string text2 = string.Format("ＬＶ{0}～相当", this.get_str_large_num(app, this.tougijyou_info_tbl[app.selEqu * 3 + k, 0], 1));
					this.drawString_sub(app, text2, 159 + k * 321, 483, 9);
					this.drawString_sub(app, "参加費", 39 + k * 321, 516, 8);
					this.draw_kazu_str_sub(app, this.tougijyou_info_tbl[app.selEqu * 3 + k, 1], 1, 231 + k * 321, 516, 1, 8, -1);
					this.drawString_sub(app, "Ｇ", 255 + k * 321, 516, 8);
				}
				else
				{
					this.setFont(0, 34);
					this.drawString_sub(app, this.e_tougijyou_level_tbl[k], 159 + k * 321, 431, 9);
					this.setFont(0, 24);
					string text2 = string.Format("Level {0}+", this.get_str_large_num(app, this.tougijyou_info_tbl[app.selEqu * 3 + k, 0], 1));
					this.drawString_sub(app, text2, 159 + k * 321, 483, 9);
					this.drawString_sub(app, "Fee: ", 39 + k * 321, 516, 8);
					this.draw_kazu_str_sub(app, this.tougijyou_info_tbl[app.selEqu * 3 + k, 1], 1, 231 + k * 321, 516, 1, 8, -1);
					this.drawString_sub(app, "gold", 255 + k * 321, 516, 8);
					this.setFont(0, 36);
				}
			}
			// Groups 2 and 3 draw a translucent full-screen fill and a window over the detail
			// panel.
			if (app.selGrp == 2)
			{
				this.fillRectRGB(0, 0, 960, 640, 2130706432, 0, 1);
				this.window_draw(app, 8, 205, 944, 230, 8, 5, 100);
				this.__setColor(app, 16777215);
				if (gameSystem.japan)
				{
					this.drawString_sub(app, "挑戦しますか？", 480, 227, 9);
				}
				else
				{
					this.drawString_sub(app, "Challenge this difficulty?", 480, 227, 9);
				}
				for (int l = 0; l < 2; l++)
				{
					// Row 1 of sel_btn_pos_tbl gives each button's start x (column 0), width
					// (column 1) and spacing (column 2). Labels are centred at half the width.
					num = 8 + (int)this.sel_btn_pos_tbl[1, 0] + l * (int)this.sel_btn_pos_tbl[1, 2];
					int num12 = 205;
					this.__setColor(app, 16777215);
					int num13 = 0;
					int num14 = 16;
					int num15 = 14 + l;
					if (l == app.selAsk && app.sys_save[31] != 0)
					{
						num13 = 4;
						num14 |= 16384;
						this.__setColor(app, 16776960);
					}
					this.draw_win_cur_area(app, num, num12 + 123, (int)this.sel_btn_pos_tbl[1, 1], 70, num14, num13, 100, (long)num15);
					if (gameSystem.japan)
					{
						this.drawString_sub(app, gameSystem.ask_str[l], num + (int)this.sel_btn_pos_tbl[1, 1] / 2, num12 + 123 + 24, 9);
					}
					else
					{
						this.drawString_sub(app, gameSystem.e_ask_str[l], num + (int)this.sel_btn_pos_tbl[1, 1] / 2, num12 + 123 + 24, 9);
					}
				}
			}
			else if (app.selGrp == 3)
			{
				this.fillRectRGB(0, 0, 960, 640, 2130706432, 0, 1);
				this.window_draw(app, 8, 205, 944, 230, 8, 5, 100);
				this.__setColor(app, 16777215);
				if (gameSystem.japan)
				{
					this.drawString_sub(app, "ＧＯＬＤが足りません！", 480, 307, 9);
				}
				else
				{
					this.drawString_sub(app, "Not enough money!", 480, 307, 9);
				}
				// sysTim/4%5 steps the sprite's y offset through 0..4, changing every 4 ticks.
				this.draw_ptn(app, 281, 860, 355 + (int)app.sysTim / 4 % 5);
				this.sys_key_req(14, -this.screen_ofx, -this.screen_ofy, this.screen_width, this.screen_height, 1, 2);
			}
		}
	}

	/// <summary>
	/// Clears all 50 slots, with name index -1 marking a line as not a name, and resets the stored
	/// count.
	/// </summary>
	private void msg_rireki_init(gameSystem.GameLib app)
	{
		for (int i = 0; i < 50; i++)
		{
			app.scr_keep_msg[i] = string.Empty;
			app.scr_keep_name_idx[i] = -1;
		}
		app.keep_scr_name = string.Empty;
		app.scr_keep_msg_idx = 0;
	}

	private void msg_rireki_set(gameSystem.GameLib app)
	{
		for (int i = 0; i < 4; i++)
		{
			if (app.save_now_scr_msg[i] != string.Empty && app.save_now_scr_msg[i] != " ")
			{
				// When the list is full, slot 0 is dropped and slots 1..49 shift down. The count
				// goes to 49, the new line lands in slot 49, and the count returns to 50.
				if (app.scr_keep_msg_idx == 50)
				{
					for (int j = 1; j < 50; j++)
					{
						app.scr_keep_msg[j - 1] = app.scr_keep_msg[j];
						app.scr_keep_name_idx[j - 1] = app.scr_keep_name_idx[j];
					}
					app.scr_keep_msg_idx -= 1;
				}
				app.scr_keep_msg[(int)app.scr_keep_msg_idx] = app.save_now_scr_msg[i];
				app.scr_keep_name_idx[(int)app.scr_keep_msg_idx] = -1;
				if (i == 0)
				{
					app.scr_keep_name_idx[(int)app.scr_keep_msg_idx] = 1;
					app.keep_scr_name = app.save_now_scr_msg[i];
				}
				app.save_now_scr_msg[i] = string.Empty;
				app.scr_keep_msg_idx++;
			}
			app.now_scr_msg[i] = string.Empty;
			app.key_zero_cnt_time = 0;
		}
	}

	/// <summary>
	/// The scroll position is in pixels, 32 per line, with 17 lines visible. It starts on the last
	/// page, so 30 lines give (30-17)*32 = 416; fewer than 17 lines clamp it to 0. genFlg 10 drives
	/// the fade-in in rireki_draw.
	/// </summary>
	private void rireki_init(gameSystem.GameLib app)
	{
		app.itemIdx = 0;
		app.itemIdxSta = (app.scr_keep_msg_idx - 17) * 32;
		if (app.itemIdxSta < 0)
		{
			app.itemIdxSta = 0;
		}
		app.sftKeyChg2 = 0;
		app.sftKeyChg = 0;
		app.rireki_disp_flg = 1;
		app.genCnt = 0;
		app.genFlg = 10;
		if (gameSystem.japan)
		{
			app.menu_title = "履歴";
			return;
		}
		app.menu_title = "History";
	}

	private void rireki_draw(gameSystem.GameLib app)
	{
		int num = 92;
		int num2 = 382;
		app.not_key_zero_cnt_time = 3;
		app.key_zero_cnt_time = 0;
		app.scr_msg_draw_cnt_old = (app.scr_msg_draw_cnt = 0);
		this.shared_data.sys_window_flg &= -2;
		this.shared_data.sys_window_flg |= 32;
		// For 10 frames the background darkens in steps of 7, reaching 70 on the last frame, which
		// also calls double_touch_init. No list or input is handled during the fade.
		if (app.genFlg > 0)
		{
			app.genFlg -= 1;
			this.fillRectGradationRGB(-this.screen_ofx, -this.screen_ofy, this.screen_width, this.screen_height, 0, 0, (10 - app.genFlg) * 7, (10 - app.genFlg) * 7, 0);
			if (app.genFlg == 0)
			{
				this.double_touch_init(false);
			}
		}
		else
		{
			this.fillRectGradationRGB(-this.screen_ofx, -this.screen_ofy, this.screen_width, this.screen_height, 0, 0, 70, 70, 0);
			int num3 = (int)(app.itemIdxSta + app.itemIdx) / 32;
			int num4 = (int)(app.itemIdxSta + app.itemIdx) % 32;
			int num5 = 17;
			if (num4 != 0)
			{
				num5++;
			}
			this.setClipPush();
			this.setClip(120, 28, 800, 552);
			for (int i = 0; i < num5; i++)
			{
				if (i >= app.scr_keep_msg_idx)
				{
					break;
				}
				this.__setColor(app, 16777215);
				// Name lines are drawn yellow.
				if (app.scr_keep_name_idx[i + num3] != -1)
				{
					this.__setColor(app, 16776960);
				}
				this._drawString(app.scr_keep_msg[i + num3], 124, 28 + i * 32 - num4);
			}
			this.setClipPop();
			// The bar and drag area appear only once the text reaches 544 pixels (17 lines),
			// measured against the full height count*32.
			if (app.scr_keep_msg_idx >= 17)
			{
				this.draw_item_bar_analog(app, 892, num, num2, (int)(app.scr_keep_msg_idx * 32), 544, (int)(app.itemIdxSta + app.itemIdx));
				this.drag_area_set(0, 0 - this.screen_ofx, 0 - this.screen_ofy, 860 + this.screen_ofx, this.screen_height, 0, 0, 0, 0, 0, 0, 0, 0);
			}
			app.sftKeyChg = 3;
			// The back bit closes the history. When Scr_lock_chk is true, sftKeyChg becomes 0 and
			// sftKeyChg2 becomes 41.
			if ((app.joyTrg & 256L) != 0L)
			{
				this.snd_req_sub(app, 22, 1);
				app.rireki_disp_flg = 0;
				if (this.Scr_lock_chk(app))
				{
					app.sftKeyChg = 0;
					app.sftKeyChg2 = 41;
				}
			}
			else
			{
				int type;
				int offset;
				int loop;
				int start;
				int old;
				int z_key = this.drag_ctrl(0, out type, out offset, out loop, out start, out old, true, 7);
				if (offset != 0 || app.genCnt != 0)
				{
					// genCnt is a fling speed scaled by 65535. Each frame it moves the view by
					// -genCnt/65535 pixels and keeps 85% of itself. It stops once the speed is 5
					// or less or a new drag starts (drag_start_y[0] not -1). Either edge clamps it
					// to 0..count*32-544 and resets the drag start.
					if (app.genCnt != 0)
					{
						if (this.drag_start_y[0] != -1)
						{
							app.genCnt = 0;
						}
						else
						{
							app.itemIdxSta += app.genCnt * -1 / 65535;
							app.genCnt = app.genCnt * 85 / 100;
							if (app.genCnt / 65535 <= 5 && app.genCnt / 65535 >= -5)
							{
								app.genCnt = 0;
							}
						}
						if (app.itemIdxSta + app.itemIdx < 0)
						{
							app.itemIdxSta = 0;
							app.itemIdx = 0;
							app.genCnt = 0;
							this.drag_ctrl_start_pos_set(0, 0, 0);
						}
						else if (app.itemIdxSta + app.itemIdx + 544 > app.scr_keep_msg_idx * 32)
						{
							app.itemIdxSta = app.scr_keep_msg_idx * 32 - 544;
							app.itemIdx = 0;
							app.genCnt = 0;
							this.drag_ctrl_start_pos_set(0, 0, 0);
						}
					}
					else
					{
						// itemIdx holds the negated drag offset as a temporary shift. Code 0
						// commits it to itemIdxSta with clamping, and code 1 clamps while
						// dragging. Codes 6..9 and 14..17 start a fling of 20, 30, 40 or 50 pixels
						// per frame in opposite directions; code 8 gives -40*65535, moving 40
						// pixels per frame toward later lines.
						offset *= -1;
						app.itemIdx = (short)offset;
						if (z_key == 0)
						{
							app.itemIdxSta += app.itemIdx;
							app.itemIdx = 0;
							if (app.itemIdxSta < 0)
							{
								app.itemIdxSta = 0;
							}
							else if (app.itemIdxSta + 544 > app.scr_keep_msg_idx * 32)
							{
								app.itemIdxSta = app.scr_keep_msg_idx * 32 - 544;
							}
						}
						else if (z_key == 1)
						{
							if (app.itemIdxSta + app.itemIdx < 0)
							{
								app.itemIdxSta = 0;
								app.itemIdx = 0;
								this.drag_ctrl_start_pos_set(0, 0, 0);
							}
							else if (app.itemIdxSta + app.itemIdx + 544 > app.scr_keep_msg_idx * 32)
							{
								app.itemIdxSta = app.scr_keep_msg_idx * 32 - 544;
								app.itemIdx = 0;
								this.drag_ctrl_start_pos_set(0, 0, 0);
							}
						}
						else if (z_key >= 6 && z_key <= 9)
						{
							app.genCnt = -(20 + (z_key - 6) * 10) * 65535;
							app.itemIdxSta += app.itemIdx;
							app.itemIdx = 0;
						}
						else if (z_key >= 14 && z_key <= 17)
						{
							app.genCnt = (20 + (z_key - 14) * 10) * 65535;
							app.itemIdxSta += app.itemIdx;
							app.itemIdx = 0;
						}
					}
				}
				else if ((app.joy & 4503599627370496L) != 0L)
				{
					int num6 = this.get_analog_item_bar_cur_pos(app, num + 32, num2 - 65, 0, 2);
					int num7 = num6 * 65535 / (num2 - 65);
					app.itemIdxSta = (app.scr_keep_msg_idx - 17) * 32 * num7 / 65535;
					if (app.itemIdxSta < 0)
					{
						app.itemIdxSta = 0;
					}
				}
				else if (app.scr_keep_msg_idx > 17)
				{
					if ((app.joyCnt & 1L) != 0L)
					{
						if (app.itemIdxSta > 0)
						{
							app.itemIdxSta -= 32;
							if (app.itemIdxSta < 0)
							{
								app.itemIdxSta = 0;
							}
						}
						else
						{
							app.itemIdxSta = (app.scr_keep_msg_idx - 17) * 32;
							if (app.itemIdxSta < 0)
							{
								app.itemIdxSta = 0;
							}
						}
						app.itemIdx = 0;
					}
					else if ((app.joyCnt & 8L) != 0L)
					{
						if (app.itemIdxSta + 544 == app.scr_keep_msg_idx * 32)
						{
							app.itemIdxSta = 0;
						}
						else
						{
							app.itemIdxSta += 32;
							if (app.itemIdxSta + 544 > app.scr_keep_msg_idx * 32)
							{
								app.itemIdxSta = app.scr_keep_msg_idx * 32 - 544;
							}
						}
						app.itemIdx = 0;
					}
				}
			}
		}
		// The frame is drawn every call, including during the fade.
		this.cock_waku_draw(app, 0);
	}

	/// <summary>
	/// Opens cursor group 0 on entry sel with a fixed count of 4 entries.
	/// </summary>
	private void kakin_sel_ctrl_init(gameSystem.GameLib app, int sel)
	{
		int selMax = 4;
		this.sel_ctrl_init(app, 0, sel, selMax);
	}
}
