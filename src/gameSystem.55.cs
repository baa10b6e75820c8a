/*
 * Runs three menu screens. The magic list lets a party member pick an element tab and a skill,
 * either from the field menu or in battle. The formation screen swaps party slots and each
 * character's 0/1 position. The strategy screen puts formation and tactics behind two tab buttons.
 * Each screen has ctrl, draw and ret methods that share state on the GameLib object, mainly the
 * selection fields, the joyTrg/joyCnt input bits and the scr_hensu table. menu_senryaku_init
 * registers its three handlers with add_menu, and each ret method ends the screen with kill_menu
 * unless a formation pick is still pending.
 */
using UnityEngine;
using System;
using UnityEngine.UI;

public partial class gameSystem{	

	/// <summary>
	/// Per-frame input for the magic list. selSys holds the focus: 0 is the element tab row, 1 is
	/// the skill list and 2 is member switching. Touch keys are read first. A touched tab sets
	/// chk_flg, so the rest of the frame is skipped. set_flg carries a touch forward: 1 means the
	/// selected skill was touched again and acts as confirm, and 2 means another member tab was
	/// touched. The list is paged eight entries at a time in two columns, and itemIdxSta is the
	/// first index of the visible page.
	/// </summary>
	void menu_skill_ctrl(GameLib app)
	{
	  int i;
	  int up,set_flg=0;
	  int chk_flg=0;
	  int old_up;
	  int show_chr;
	  
	  // scr_hensu[269 + slot] gives the character number for a party slot. From here on, show_chr
	  // holds that character number, not the slot.
	  show_chr = app.scr_hensu[269+app.show_chr];
	  
	  // Slot at the start of the frame, compared later to detect a member change made during this
	  // frame.
	  int saveDir = app.show_chr;

	  // No input is handled while a dialog is open.
	  if (app.dialogFlg == 0)
	  {
		// Touch keys count only when no direction or select key is held and the horizontal menu
		// slide is at rest.
		if ((app.joyCnt&(1|8|64|128|_KEY_DIR_SELECT)) == 0 && app.menu_pos_add_x==0)	  // 方向キーが離された
		{
		  if ((app.joyTrg&((1L<<14)|(1L<<15)|(1L<<16)|(1L<<17)|(1L<<18)))!=0)	 // 魔法の魔法属性が変更された
		  {
			// The touched bit becomes a tab index. Touching the tab that is already selected only
			// moves focus to the list, and only when the list has entries.
			up = get_sc_key_idx(app.joyTrg&((1L<<14)|(1L<<15)|(1L<<16)|(1L<<17)|(1L<<18)));
			if (app.selGrp != up)
			{
			  snd_req_sub(app,KEY_DIR_7, 1);
			  app.selGrp = (short)up;
			  app.itemIdx = 0;
			  app.itemIdxSta = 0;
			  
			  if ( !app.battle_flg ) // 戦闘中ではない（＝メニューから使うモード）
			  {
				// Rebuilds have_item_list for the new element, using a mask of 1 shifted by the
				// element code from use_zoku_tbl. The last argument is 0 in the field menu and 1
				// in battle.
				use_skill_list_set(app, 1 << app.use_zoku_tbl[app.selGrp], (short)show_chr, 0);
				sel_ctrl_init(app, 1, app.selGrp, app.use_zoku_max);
				app.selSys = 0;
				if (app.have_item_list_max > 0)
				{
				  app.selSys = 1;
				}
			  }
			  else
			  {
				use_skill_list_set(app, 1 << app.use_zoku_tbl[app.selGrp], (short)show_chr, 1);
			  }
			}
			else if (app.selSys == 0 && app.have_item_list_max > 0)
			{
			  app.selSys = 1;
			}
			// Skips the key handling below for this frame.
			chk_flg = 1;
		  }
		  else if ((app.joyTrg&((1L<<19)|(1L<<20)|(1L<<21)|(1L<<22)|(1L<<23)|(1L<<24)|(1L<<25)|(1L<<26)))!=0) // マップコマンド
		  {
			// List touch cells are numbered per page, so adding itemIdxSta turns the cell into an
			// absolute list index. Five is subtracted because the list bits start five bits after
			// the five tab bits.
			up = get_sc_key_idx(app.joyTrg&((1L<<19)|(1L<<20)|(1L<<21)|(1L<<22)|(1L<<23)|(1L<<24)|(1L<<25)|(1L<<26))) - 5 + app.itemIdxSta;
			if (app.itemIdx != up)
			{
			  snd_req_sub(app,KEY_DIR_7, 1);
			  app.itemIdx = (short)up;
			}
			else
			{
			  // Touching the same entry a second time is handled as a confirm by the use logic
			  // below.
			  set_flg = 1;
			}

			app.selSys = 1;
		  }
		  else if (!app.battle_flg &&  (app.joyTrg&((1L<<27)|(1L<<28)|(1L<<29)|(1L<<30)|(1L<<31)))!=0) // メンバーそれぞれを表示するコマンド
		  {
			// The member tab index is compared with app.show_chr, which is still a slot here.
			up = get_sc_key_idx(app.joyTrg&((1L<<27)|(1L<<28)|(1L<<29)|(1L<<30)|(1L<<31)))-KEY_DIR_SC_DN;
			if (app.show_chr != up)
			{
			  app.show_chr = (sbyte)up;
			  // set_flg 2 sends this frame into the member-switch branch, which rebuilds the list
			  // for the new member.
			  set_flg = 2;
			  app.selSys = 1;
			}
		  }
		}
		
		if ( chk_flg == 0 )
		{
		  if ( app.selSys == 0 && app.menu_pos_add_x==0) // 属性種類選択していました
		  {
			// In battle the tab row reacts only when item_show_mode is 2.
			if ( !app.battle_flg || app.item_show_mode == 2 )	// 通常メニューか魔法系全部表示のとき
			{
				// sel_ctrl moves the tab cursor and returns the selected tab. A change clears the
				// list cursor and rebuilds the list.
				up = sel_ctrl(app); // 属性切替え
				if ( up != app.selGrp )
				{
				  app.selGrp = (short)(up);
				  app.itemIdx = 0;
				  app.itemIdxSta = 0;
				  if ( !app.battle_flg )	// 戦闘中ではない（＝メニューから使うモード）
				  {
					use_skill_list_set(app, 1<<app.use_zoku_tbl[app.selGrp], (short)show_chr, 0);
				  }
				  else
				  {
					use_skill_list_set(app, 1<<app.use_zoku_tbl[app.selGrp], (short)show_chr, 1);
				  }
				}
				else if ( app.have_item_list_max > 0 )
				{
				  // With the tab unchanged and a non-empty list, bits 1 and 8 move focus off the
				  // tab row. In the menu, bit 1 goes to member switching and bit 8 goes to the
				  // list's first row. In battle, bit 1 goes to the list's bottom row.
				  if ( !app.battle_flg ) // 戦闘中ではない（＝メニューから使うモード）
				  {
					if ( (app.joyTrg&1) != 0 )
					{
					  snd_req_sub(app, KEY_DIR_7, 1);
					  app.selSys = 2;
					}
					else if ( (app.joyTrg&8) != 0 )
					{
					  snd_req_sub(app,KEY_DIR_7, 1);
					  app.selSys = 1;
					  app.itemIdx = app.itemIdxSta; // 一行目を表示しているページ
					}
				  }
				  else if ( app.have_item_list_max > 0 )
				  {
					if ( (app.joyTrg&1) != 0 )
					{
					  snd_req_sub(app,KEY_DIR_7, 1);
					  app.selSys = 1;
					  // Starts at the second cell of the page's last row, then steps back one row
					  // until the index is inside the list. With 13 entries and a page starting at
					  // 8, 8+6=14 drops to 12.
					  app.itemIdx = (short)((app.itemIdxSta+8-2)); // 最下段の２行目
					  while (app.itemIdx >= app.have_item_list_max)
					  {
						app.itemIdx -= 2;
					  }
					}
					else if ( (app.joyTrg&8) != 0 )
					{
					  snd_req_sub(app,KEY_DIR_7, 1);
					  app.selSys = 1;
					  app.itemIdx = app.itemIdxSta; // 一行目を表示しているページ
					}
				  }
				}
				else if ( !app.battle_flg &&  (app.joyTrg&(1|8)) != 0 )
				{
				  snd_req_sub(app,KEY_DIR_7, 1);
				  app.selSys = 2;
				}
			} // !app.battle_flg || app.item_show_mode == 2  通常メニューか魔法系全部表示のとき
		  }
		  else // 魔法の種類を選択していた or 属種キーで切り替えた
		  {
			if( (app.selSys == 2 || set_flg == 2) && app.menu_pos_add_x==0 )	// マップでメンバーが切り替わるモード、もしくはメンバーキー
			{
				// Bits 128 and 64 cycle the slot backward and forward, wrapping at player_max, so
				// slot 0 minus one becomes player_max-1.
				if ( (app.joyTrg&128) != 0 )
				{
				  app.show_chr--;
				  if (app.show_chr < 0)
				  {
					app.show_chr += app.player_max;
				  }
				}
				else if ( (app.joyTrg&64) != 0 )
				{
				  app.show_chr++;
				  if (app.show_chr >= app.player_max)
				  {
					app.show_chr = 0;
				  }
				}
				else if ((app.joyTrg&1) != 0 )
				{
				  // Bit 1 leaves member switching for the list's bottom row, or for the tab row
				  // when the list is empty. Bit 8 returns to the tab row.
				  snd_req_sub(app,KEY_DIR_7, 1);
				  if ( app.have_item_list_max > 0 )
				  {
					app.selSys = 1;
					app.itemIdx = (short)((app.itemIdxSta+8-2)); // 最下段の２行目
					while (app.itemIdx >= app.have_item_list_max)
					{
					  app.itemIdx -= 2;
					}
				  }
				  else
				  {
					app.selSys = 0;
				  }
				}
				else if ( (app.joyTrg&8) != 0 )
				{
				  snd_req_sub(app,KEY_DIR_7, 1);
				  app.selSys = 0;
				}
				
				// A member change, by key or by touch, resets every cursor, the element tabs and
				// the list, so no index from the old character's list is kept.
				if ( saveDir != app.show_chr )
				{
				  snd_req_sub(app,KEY_DIR_7, 1);
				  show_chr = app.scr_hensu[269+app.show_chr];
				  app.selPos = 0;
				  app.selGrp = 0;
				  app.itemIdx = 0;
				  app.itemIdxSta = 0;
				  app.selSubMnu = 0;
				  app.sftKeyChg2 = 0;
				  // The element tabs must be rebuilt before the list, because the list is built
				  // from use_zoku_tbl[0].
				  use_zoku_set(app, (short)show_chr, 0);
				  use_skill_list_set(app, 1<<app.use_zoku_tbl[0], (short)show_chr, 0);
				  app.menu_title = japan ? "魔法" : "Magic";
				  app.menu_pos_add_x = 0;
				  app.menu_pos_spd_x = 0;
				  app.menu_flick_jump_idx = -1;
				  app.menu_flick_jump_csr = -1;
				  page_window_touch_init(app);

				  sel_ctrl_init(app, 1, app.selGrp, app.use_zoku_max);
				  // After a touch change, focus goes to the list if it has entries, otherwise to
				  // the tab row.
				  if ( set_flg == 2 )
				  {
					app.selSys = 0;
					if ( app.have_item_list_max > 0 )
					{
					  app.selSys = 1;
					}
				  }
				}
			}
			else
			{
			  int last_page_top,touch_ret;
				// First index of the last page. With 13 entries this is 8. With exactly 16 entries
				// it is 16, which has no entries, so the check below steps back to 8.
				last_page_top = (app.have_item_list_max/8)*8;		// 現在の行最上部アドレスを揃える、もしくはその前
				if ( last_page_top == app.have_item_list_max )	// ちょうど揃っていたらアドレスを前へ
				{
				  last_page_top -= 8;
				}
				// A result of 0 means no flick applies. Results 2 and 3 lead below to jumps to the
				// first and the last page.
				touch_ret = menu_flick_chk(app, app.itemIdxSta, last_page_top);
				if (touch_ret==0)
				{
				  // With no flick, page tabs are handled. The page count rounds up, so 13 entries
				  // give (13+7)/8 = 2 pages. A positive result is the touched page number plus
				  // one.
				  touch_ret = page_window_touch_ctrl(app, 480, 184, KEY_DIR_14, KEY_DIR_22, (app.have_item_list_max+8-1)/8, app.itemIdxSta/8);
				  if ( touch_ret > 0 )
				  {
					if ( touch_ret-1 != app.itemIdxSta/8 )	// 一番上にいた場合は、再度タッチしても変化しない
					{
					  snd_req_sub(app, KEY_DIR_8, 1);
					  // Starts a slide to the touched page, which menu_flick_ctrl carries out
					  // further down.
					  menu_flick_set(app, touch_ret-1, app.itemIdxSta, 8, 0);
					}
					else
					{
					  page_window_touch_init(app);
					}
				  }
				}
				else
				{
				  if (touch_ret==2)
				  {
					menu_flick_set(app, 0, app.itemIdxSta, 8, 1);
				  }
				  else if (touch_ret==3)
				  {
					menu_flick_set(app, last_page_top/8, app.itemIdxSta, 8, 1);
				  }
				}
				// タッチ手動ページ切替中でなければ通常操作へ
				if (touch_ret==0)
				{
				  // Confirm comes either from the select key or from a touch passed on in set_flg.
				  if ( app.have_item_list_max > 0 && ((app.joyTrg&_KEY_DIR_SELECT) != 0 || set_flg != 0) )
				  {
					if ( !app.battle_flg ) // 戦闘中ではない（＝メニューから使うモード）
					{
					  // Parameter 6 of the character must be above zero, and scr_hensu[864 +
					  // character] must have none of the masked bits set. Otherwise a dialog is
					  // shown.
					  if (chr_para_get(app,app.scr_hensu[269+app.show_chr],6) > 0 && (app.scr_hensu[864+app.scr_hensu[269+app.show_chr]]&0x40400) == 0)
					  {
						// skill_use_chk returns 0 when the skill can be used with the value read
						// from scr_hensu[410 + character]. Any other result ends the frame with no
						// sound or message.
						if (skill_use_chk(app,app.scr_hensu[269+app.show_chr],app.have_item_list[app.itemIdx],app.scr_hensu[410+app.scr_hensu[269+app.show_chr]],0) == 0 )
						{
						  snd_req_sub(app,KEY_DIR_8, 1);
						  if ((skill_data_tbl[(app.have_item_list[app.itemIdx])][8] == 117 || skill_data_tbl[(app.have_item_list[app.itemIdx])][9] == 117)	// ワープ
							  && skill_data_tbl[(app.have_item_list[app.itemIdx])][7] == 0)	// 完成状態
						  {
							// The warp starts only while scr_hensu entries 256 and 299 are both
							// zero. Otherwise a dialog reports that it cannot be used.
							if (app.scr_hensu[256] == 0 && app.scr_hensu[299] == 0 )
							{
							  app.mnuFlg |= 0x00100000;
							  menu_item_warp_init(app, new Delegate(menu_skill_draw));
							  app.item_use_mode = 5;
							  app.use_item_num = app.have_item_list[app.itemIdx];
							  app.use_item_chr = app.scr_hensu[269+app.show_chr];
							  app.use_item_wait_cnt = 0;
							}
							else
							{
							  app.sftKeyChg = 0;
							  app.dialogFlg = 2;
							  dialog(app, japan ? "使用できませんでした｡" : "Cannot use.");
							}
						  }
						  else
						  {
							app.joy_wait = 3;
							// A skill with column 2 equal to 10 and column 3 equal to 0 gets
							// item_use_mode 5 with a cursor over all party members. Every other
							// skill gets mode 6 with a two-entry selection.
							if (skill_data_tbl[(app.have_item_list[app.itemIdx])][2] == 10)
							{
							  if (skill_data_tbl[(app.have_item_list[app.itemIdx])][3] == 0)
							  {
								app.item_use_mode = 5;
								app.selUse = 0;
								sel_ctrl_sub_init(app, 1, app.selUse, app.player_max, 1, 1);
							  }
							  else
							  {
								app.item_use_mode = 6;
								app.selUse = 0;
								sel_ctrl_init(app, 1, app.selUse, 2);
							  }
							}
							else
							{
							  app.item_use_mode = 6;
							  app.selUse = 0;
							  sel_ctrl_init(app, 1, app.selUse, 2);
							}
							
							app.use_item_num = app.have_item_list[app.itemIdx];
							app.use_item_chr = app.scr_hensu[269+app.show_chr];
							
							app.mnuFlg |= 0x00002000;
							app.sftKeyChg2 = 0;
							app.show_chr_sel = 0;
							app.not_flip_cnt = 1;		// 一連の動作分の画面更新＋α
							app.use_item_wait_cnt = 0;
							// カーソル戻し
							app.sub_cock_draw_cancel_flg = 1;
						  }
						}
					  }
					  else
					  {
						// 使える状態になかった？	メッセージ
						app.dialogFlg = 2;
						dialog(app, japan ? "使用できる状態ではありません！" : "Cannot use.");
					  }
					}
					else	// 戦闘メニューから
					{
					  // In battle each list entry is the skill number. In the selBtl 2 list, an
					  // entry of 0 is ignored, and the low 12 bits hold the skill number plus one,
					  // with a target packed into the higher bits.
					  i = app.have_item_list[app.itemIdx];
					  if (app.selBtl != 2 || i != 0)
					  {
						if ( app.selBtl == 2 )
						{
						  i = (short)((i&0xfff)-1);
						}
						if (skill_data_tbl[i][8] != KEY_DIR_8 || living_chr_get(app,0) != app.btl_ply_max)
						{
						  if (skill_data_tbl[i][8] != 117 || app.btl_esc_flg)	// にげるチェック
						  {
							int a1 = 0;
							int a2 = 0;
							int a3 = 0;
							// In battle the acting character comes from the head of
							// btl_act_que_tbl, not from the menu slot.
							show_chr = app.scr_hensu[269+app.btl_act_que_tbl[0]];
							app.skillIdxSta = i;
							// For skills 74 to 133, two element codes are unpacked from the
							// scr_hensu entry for this character and list index: a1 from the high
							// byte and a2 from the low byte. a3 comes from the packed target. Both
							// chr_zoku_chk calls below must pass.
							if( app.skillIdxSta >= 74 && app.skillIdxSta < 134)
							{
							  a3 = (short)((app.have_item_list[app.itemIdx]>>KEY_DIR_SC_UP)&KEY_DIR_1);
							  a1 = (app.scr_hensu[3074+show_chr*6+app.itemIdx]>>8)&0xff;
							  a2 = ((app.scr_hensu[3074+show_chr*6+app.itemIdx])&0xff);
							}
							// Pushes the current phase so it can be restored if the check fails.
							// The else branch below pops it.
							app.ret_btl_pha[(app.ret_btl_pha_idx++)] = app.btl_pha;
							app.selUse = 0;
							app.btl_com_dat = 2;
							// ストップに弱い仕様につき、
							// 使えるか使えないか判定は確定で進む。
							// そのかわり、実際の支出処理時は、
							// ストップで動かないのとかキャンセルとかありうるってことで。
							if ( app.bcombo_ply_flg || ( app.skillIdxSta < KEY_DIR_16 && skill_use_chk( app, show_chr, app.skillIdxSta, app.btl_chr_sp_write[(int)(app.btl_act_que_tbl[0])], 1)==0)
							   || ( app.skillIdxSta >= KEY_DIR_16 && app.skillIdxSta < 74 && skill_use_chk( app, show_chr, app.skillIdxSta, app.btl_chr_bp_write[(int)(app.btl_act_que_tbl[0])], 1)==0)
							   || ( app.skillIdxSta >= 74 && app.skillIdxSta < 134 && brave_skill_use_chk( app, app.have_item_list[app.itemIdx],0)==0
							       && chr_zoku_chk( app, show_chr, a1)!=0
							       && chr_zoku_chk( app, a3, a2)!=0
								  )
							   || ( app.skillIdxSta >= 134 && app.skillIdxSta < 200 && brave_skill_use_chk( app, app.have_item_list[app.itemIdx],1)==0)
								 )
							{
							  // bcombo_ply_flg passes the check outright. Otherwise the skill
							  // number picks the test: below KEY_DIR_16 it uses btl_chr_sp_write,
							  // from KEY_DIR_16 to 73 it uses btl_chr_bp_write, from 74 to 133 it
							  // uses the brave check plus both element checks, and from 134 to 199
							  // it uses the brave check with mode 1.
							  snd_req_sub(app,KEY_DIR_8, 1);
							  app.btl_chr_flg[(int)(app.btl_act_que_tbl[0])] |= 4;
							  app.btl_chr_skill[(int)(app.btl_act_que_tbl[0])] = (short)(app.skillIdxSta);
							  // The same scr_hensu entry unpacked above is stored for the acting
							  // character.
							  app.btl_chr_brave_skl_pt[(int)(app.btl_act_que_tbl[0])] = (app.scr_hensu[3074+app.scr_hensu[269+app.btl_act_que_tbl[0]]*6+app.itemIdx]);
							  app.not_flip_cnt = 1;		// 一連の動作分の画面更新＋α
							  app.sftKeyChg2 = 0;

							  app.tag_set_flg = false;
							  // In the selBtl 2 list, the packed target is converted by
							  // btl_narabi_idx_get.
							  if (app.selBtl == 2)	// 戦闘「全部」メニュー
							  {
								app.brave_target_idx[(int)(app.btl_act_que_tbl[0])] = (short)(btl_narabi_idx_get(app,(short)((app.have_item_list[app.itemIdx]>>KEY_DIR_SC_UP)&KEY_DIR_1)));
							  }

							  // Skills with column 2 equal to 10 or 11 go to phase 6 with
							  // fast_tag_set mode 0 and a reset of alpha positions. All other
							  // skills go to phase 7 with mode 1.
							  if (skill_data_tbl[app.skillIdxSta][2] == 10 || skill_data_tbl[app.skillIdxSta][2] == 11)
							  {
								app.btl_pha = 6;
								fast_tag_set(app, 0);
								btl_alpha_pos_reset(app);
							  }
							  else
							  {
								app.btl_pha = 7;
								fast_tag_set(app, 1);
							  }
							}	// ＡＰ不足判定
							else	// ＡＰ不足
							{
							  app.ret_btl_pha_idx--;
							  app.btl_pha = app.ret_btl_pha[app.ret_btl_pha_idx];
							}
						  }
						}
					  }
					}
				  }
				  else
				  {
					old_up = app.itemIdx;	// 高速移動するとＯＮ／ＯＦがわからない対策

					// item_csr_ctrl3 moves the cursor inside the list. Only when itemIdx did not
					// change do held keys switch focus away from the list.
					item_csr_ctrl3(app, 4, app.have_item_list_max, 2);

					if (old_up == app.itemIdx)
					{
					  if ( !app.battle_flg )	// メニューチェック／戦闘中ではない（＝メニューから使うモード）
					  {
						// In the menu, bit 1 returns to the tab row. Bit 8 goes to member
						// switching, or to the tab row when the list is empty.
						if ( (app.joyCnt&1) != 0 )
						{
						  snd_req_sub(app,KEY_DIR_7, 1);
						  app.selSys = 0;
						}
						else if ( (app.joyCnt&8) != 0 )
						{
						  snd_req_sub(app,KEY_DIR_7, 1);
						  if ( app.have_item_list_max > 0 )
						  {
							app.selSys = 2;
						  }
						  else
						  {
							app.selSys = 0;
						  }
						}
					  }
					  else	// 戦闘中モード
					  {
						if (app.item_show_mode == 2)	// 全部表示モード
						{
						  if ( (app.joyCnt&(1|8)) != 0 )
						  {
							snd_req_sub(app,KEY_DIR_7, 1);
							app.selSys = 0;	// 属性タブ戻り
						  }
						}
						else
						{
						  if ( (app.joyCnt&1) != 0 )
						  {
							snd_req_sub(app,KEY_DIR_7, 1);
							// Jumps to the bottom row in the same column. Index 9 with 12 entries
							// becomes 15, then 13, then 11.
							app.itemIdx += 8-2;	// 最下段の２行目
							while(app.itemIdx >= app.have_item_list_max)
							{
							  app.itemIdx -= 2;
							}
						  }
						  else if ( (app.joyCnt&8) != 0 )
						  {
							snd_req_sub(app,KEY_DIR_7, 1);
							// Returns to the top row and keeps the column. Index 11 on a page
							// starting at 8 becomes 9.
							app.itemIdx = (short)((app.itemIdxSta+app.itemIdx%2));	// 一行目を表示しているページ
						  }
						}
					  }
					}
				  }
				}

			  old_up = app.itemIdxSta;
			  // Advances any running slide of itemIdxSta, using a page size of 8, and returns
			  // nonzero when the page start moved.
			  up = menu_flick_ctrl(app, ref app.itemIdxSta, 8);

			  if ( up != 0 )
			  {
				// A pending jump target sets the page and cursor directly and is then cleared to
				// -1. Otherwise the cursor shifts by the same amount as the page start.
				if ( app.menu_flick_jump_idx >= 0 )
				{
				  app.itemIdx = app.itemIdxSta = (short)(app.menu_flick_jump_idx);
				  if ( app.menu_flick_jump_csr >= 0 )
				  {
					app.itemIdx = (short)(app.menu_flick_jump_csr);
				  }
				  app.menu_flick_jump_idx = -1;
				  app.menu_flick_jump_csr = -1;
				}
				else
				{
				  app.itemIdx += (short)((app.itemIdxSta-old_up));
				}
				// The last page can be partial, so the cursor is clamped to the last entry.
				if ( app.itemIdx >= app.have_item_list_max )
				{
				  app.itemIdx = (short)((app.have_item_list_max-1));	// 一行目を表示しているページ
				}
			  }
			}
		  }
		}
	  }
	}
	
	/// <summary>
	/// Draw callback for the magic screen. It is also passed to menu_item_warp_init.
	/// </summary>
	void menu_skill_draw(GameLib app)
	{
	  chr_skill_draw(app, 0);
	}
	
	/// <summary>
	/// Leaves the magic screen: resets focus, restores the main menu selection control and title,
	/// then pops the screen.
	/// </summary>
	void menu_skill_ret(GameLib app)
	{
	  app.selSys = 0;
	  app.sftKeyChg2 = 0;
	  app.show_chr_sel = 0;
	  sel_ctrl_sub_init(app, 2, app.selMnu, KEY_DIR_SC_UP, 4, 1);
	  app.menu_title = japan ? "MENU" : "Menu";
	  kill_menu();	// 先頭メニューへ
	}
	
	/// <summary>
	/// Runs every time the formation screen is entered. A selCurPos of -1 means no character has
	/// been picked yet.
	/// </summary>
	void menu_narabi_init(GameLib app)
	{
	  // 毎回初期化
	  app.sftKeyChg = 3;
	  app.selCurPos = -1;
	  app.selPos = 0;
	  narabi_chk(app);
	  sel_ctrl_sub_init(app, 2, 0, app.player_max, 1, 0);
	  // The position cursor starts at the stored position of the character in slot 0.
	  app.selSubPos = (short)(app.scr_hensu[538+app.scr_hensu[269+app.selPos]]);
	  app.menu_title = japan ? "陣\u3000形" : "Formation";
	}
	
	/// <summary>
	/// On the first confirm, the cursor slot is stored in selCurPos. The second confirm places that
	/// character at selPos and selSubPos.
	/// </summary>
	void menu_narabi_ctrl(GameLib app)
	{
	  int up;
	  int chk_flg = 0;
	  if ((app.joyCnt&(1|8|64|128|_KEY_DIR_SELECT)) == 0 )	// 方向キーが離された
	  {
		// There are ten touch cells, two per slot, numbered slot*2+position. They match the ids
		// 14+a*2+b that menu_narabi_draw registers.
		if ((app.joyTrg&((1L<<14)|(1L<<15)|(1L<<16)|(1L<<17)|(1L<<18)|(1L<<19)|(1L<<20)|(1L<<21)|(1L<<22)|(1L<<23)))!=0)	// マップコマンド
		{
		  if (app.selCurPos < 0 )
		  {
			// With no pick, a touch only chooses the slot, and the column follows the character's
			// stored position.
			up = get_sc_key_idx(app.joyTrg&((1L<<14)|(1L<<15)|(1L<<16)|(1L<<17)|(1L<<18)|(1L<<19)|(1L<<20)|(1L<<21)|(1L<<22)|(1L<<23)))/2;
			if (up != app.selPos)
			{
			  app.selPos = (short)up;
			  app.selSubPos = (short)((app.scr_hensu[538+app.scr_hensu[269+app.selPos]]));
			}
		  }
		  else
		  {
			up = get_sc_key_idx(app.joyTrg&((1L<<14)|(1L<<15)|(1L<<16)|(1L<<17)|(1L<<18)|(1L<<19)|(1L<<20)|(1L<<21)|(1L<<22)|(1L<<23)));
			// With a pick, both slot and position come from the cell, so cell 5 gives slot 2,
			// position 1.
			int v0 = (short)(app.selPos*2+app.selSubPos);
			if (up != v0)
			{
			  app.selPos = (short)(up/2);
			  app.selSubPos = (short)((up&1));
			}
		  }
		  // A touch also counts as confirm below.
		  chk_flg = 1;
		}
	  }
	  if ((app.joyTrg&_KEY_DIR_SELECT)!= 0 || chk_flg != 0 )	// 決定
	  {
		snd_req_sub(app, KEY_DIR_8, 1);
		if ( app.selCurPos < 0 )
		{
		  app.selCurPos = app.selPos;
		  app.selCurSubPos = (short)((app.scr_hensu[538+app.scr_hensu[269+app.selCurPos]]));
		}
		else	// 選択
		{
		  int s;
		  // Example: slot A was picked and holds X at position 0, and slot B holds Y at position
		  // 1. Choosing B position 1 matches Y's position, so X and Y trade positions and then
		  // slots. Choosing B position 0 gives X position 0, Y keeps 1, and the slots still swap.
		  // Choosing the picked slot itself only sets its position.
		  if ( app.scr_hensu[538+app.scr_hensu[269+app.selPos]] == app.selSubPos )
		  {
			s = app.scr_hensu[538+app.scr_hensu[269+app.selCurPos]];
			app.scr_hensu[538+app.scr_hensu[269+app.selCurPos]] = app.scr_hensu[538+app.scr_hensu[269+app.selPos]];
			app.scr_hensu[538+app.scr_hensu[269+app.selPos]] = (short)(s);
		  }
		  else
		  {
			app.scr_hensu[538+app.scr_hensu[269+app.selCurPos]] = app.selSubPos;
		  }
		  // Slot contents are swapped last, because the position writes above find the characters
		  // through their old slots.
		  s = app.scr_hensu[269+app.selCurPos];
		  app.scr_hensu[269+app.selCurPos] = app.scr_hensu[269+app.selPos];
		  app.scr_hensu[269+app.selPos] = (short)(s);
		  app.selCurPos = -1;
		}
	  }
	  else if ( (app.joyCnt&1) != 0 )
	  {
		// Moving above the first slot or below the last clears selOptSta, which hands focus back
		// to the strategy tab row, and sets selOpt to 1.
		up = app.selPos-1;
		if ( up < 0 )
		{
		  snd_req_sub(app,KEY_DIR_7, 1);
		  app.selOptSta = 0;
		  app.selOpt = 1;
		}
		else
		{
		  app.selPos = (short)((app.selPos-1));
		  if (app.selPos < 0)
		  {
			app.selPos += (short)(app.player_max);
		  }
		  // With no pick, the position cursor follows the character in the new slot. With a pick,
		  // it keeps the chosen column.
		  if ( app.selCurPos < 0 )
		  {
			app.selSubPos = (short)((app.scr_hensu[538+app.scr_hensu[269+app.selPos]]));
		  }
		  if ( app.player_max > 1 )
		  {
			snd_req_sub(app,KEY_DIR_7, 1);
		  }
		}
	  }
	  else if ( (app.joyCnt&8) != 0 )
	  {
		up = app.selPos+1;
		if ( up >= app.player_max )
		{
		  snd_req_sub(app,KEY_DIR_7, 1);
		  app.selOptSta = 0;
		  app.selOpt = 1;
		}
		else
		{
		  app.selPos = (short)((app.selPos+1));
		  if (app.selPos >= app.player_max)
		  {
			app.selPos -= (short)(app.player_max);
		  }
		  if ( app.selCurPos < 0 )
		  {
			app.selSubPos = (short)((app.scr_hensu[538+app.scr_hensu[269+app.selPos]]));
		  }
		  if ( app.player_max > 1 )
		  {
			snd_req_sub(app,KEY_DIR_7, 1);
		  }
		}
	  }
	  else if ((app.joyCnt&(64|128)) != 0 && app.selCurPos >= 0 )
	  {
		// Bits 64 and 128 switch the position between 0 and 1, and only while a character is
		// picked.
		if ( (app.joyCnt&64) != 0 )
		{
		  app.selSubPos++;
		  if (app.selSubPos >= 2)
		  {
			app.selSubPos = 0;
		  }
		}
		else if ( (app.joyCnt&128) != 0 )
		{
		  app.selSubPos--;
		  if (app.selSubPos < 0)
		  {
			app.selSubPos = 1;
		  }
		}
		snd_req_sub(app,KEY_DIR_7, 1);
	  }
	}
	
	/// <summary>
	/// Draws fixed text panels, then for each slot two cells with the character drawn in the cell
	/// of its stored position.
	/// </summary>
	void menu_narabi_draw(GameLib app)
	{
	  int a,b,c,d,e;
	  int h,pat_mode;
	  window_draw(app, 6, KEY_DIR_SC_UP, 948, KEY_DIR_29, 4, 1, 100);
	  

	  window_draw(app, 71, 94, 529, 84, 4, 4, 100);
	  window_draw(app, 71, 203, 529, KEY_ALL_WORK_IDX, 4, 4, 100);
	  window_draw(app, 71, 348, 529, 84, 4, 4, 100);
	  
	  __setColor(app, 0x00ffffff);
	  if ( app.selCurPos < 0 )
	  {
		drawString_sub(app, japan ? "移動させたいキャラを選んでください。" : "Select a character to move.", 480, KEY_DIR_6, 9);
	  }
	  else
	  {
		
		drawString_sub(app, japan ? "移動させたい場所を選んでください。" : "Select a space to move to.", 480, KEY_DIR_6, 9);
	  }
	  __setColor(app, 0x00ffff00);
	  drawString_sub(app, japan ? "リーダー" : "Leader", 335, 106, 9);
	  drawString_sub(app, japan ? "リーダー性能" : "Leader ability", 335, 215, 9);
	  __setColor(app, 0x00ffffff);
	  drawString_sub(app, get_chr_name(app, (int)(app.scr_hensu[269])), 335, 142, 9);
	  drawString_sub(app, japan ? jinkei_setumei_tbl[app.scr_hensu[269]] : e_jinkei_setumei_tbl[app.scr_hensu[269]], 335, 251, 9);
	  drawString_sub(app, japan ? "前列：与える、受けるダメージ１３０％" : "Vanguard: Damage dealt and received 130％", 335, 360, 9);
	  drawString_sub(app, japan ? "後列：与える、受けるダメージ７０％" : "Rearguard: Damage dealt and received 70％", 335, 396, 9);

	  
	  // 配置として入れ替えの始点とする対象位置を書く
	  int mrw = app.player_max;
	  for ( a=0; a<mrw; a++ )
	  {
		short chr_no = app.scr_hensu[269+a];
		e = chr_no;
		for ( b=0; b<2; b++ )
		{
		  c = (1<<4);	// 通常白枠
		  d = 0;				// 通常四色
		  if ( a == 0 )	// 先頭キャラは黄色枠＆四色
		  {
			c = (1<<7);	// 黄色枠
		  }
		  
		  // The cursor highlight needs sys_save[KEY_DIR_17] set and focus inside the formation,
		  // meaning selOptSta is nonzero. The picked cell is marked without those conditions.
		  if ( a == app.selPos && b == app.selSubPos && app.sys_save[KEY_DIR_17]!=0 && app.selOptSta != 0)
		  {
			c |= (1<<14);	// 光る
			d = 4;	// 四色
		  }
		  else if ( a == app.selCurPos && b == app.selCurSubPos )
		  {
			c |= (1<<16)|(1<<14);	// 光る＆四色
			d = 4;	// 四色
		  }
		  
		  h = 0;
		  // With no pick, only the cell the character occupies accepts touch. With a pick, every
		  // cell does, so any slot and position can be the target.
		  if ( app.selCurPos < 0 && app.scr_hensu[538+e] == b )
		  {
			h = 14+a*2+b;
		  }
		  else if ( app.selCurPos >= 0 )
		  {
			h = 14+a*2+b;
		  }
		  
		  // Each slot is 87 pixels lower and 5 pixels further right than the one before. Position
		  // 1 is 130 pixels to the right.
		  window_draw(app, (626+5*a+b*130), (188+a*87-90), 78, 66, c, d, 100);
		  
		  if ( h != 0 )
		  {
			sys_key_req(h, (626+5*a+b*130), (188+a*87-90), 78, 66, 1, 2);
		  }

		}
		
		// Characters are drawn at half scale. The flag is cleared after each one so later drawing
		// is unaffected.
		chr_draw_scale_half_flg = 1;

		pat_mode = 2;
		if (app.selCurPos >= 0 && app.selCurPos == a)
		{
		  pat_mode = 3;
		}
		// The picked character uses pattern mode 3 and the others use mode 2, with sysTim modulo
		// 24 passed as the frame counter.
		b = chr_pat_get(app, 2+app.scr_hensu[269+a], pat_mode, app.sysTim%24);
		gchr_draw_chr(app, 0, 626+5*a+app.scr_hensu[538+e]*130+12, 188+a*88-90, (short)(b), 100, 100, 0, 0);
		
		chr_draw_scale_half_flg = 0;
	  }
	}
	
	/// <summary>
	/// The first back press cancels a pending pick. Only a press with no pick pending leaves the
	/// screen.
	/// </summary>
	void menu_narabi_ret(GameLib app)
	{
	  if ( app.selCurPos >= 0 )
	  {
		app.selPos = app.selCurPos;
		app.selSubPos = (short)((app.scr_hensu[538+app.scr_hensu[269+app.selPos]]));
		app.selCurPos = -1;
	  }
	  else
	  {
		// image_ptn[1] is refreshed from the character now in slot 0, since the slot order may
		// have changed.
		app.image_ptn[1] = get_ply_ptn(app, (short)app.scr_hensu[269]);
		
		app.selSys = 0;
		app.genCnt = 0;
		app.menu_title = japan ? "MENU" : "Menu";
		app.sub_cock_draw_cancel_flg = 0;
		
		app.selMnu = 1;
		sel_ctrl_sub_init(app, 1, app.selSys, 2, 1, 1);
		kill_menu();
	  }
	}
	
	void jinkei_set(GameLib app, int jinkei_no)
	{
	}
	
	/// <summary>
	/// Opens the strategy screen with the formation sub-screen active (selEqu 0) and registers its
	/// three handlers.
	/// </summary>
	void menu_senryaku_init(GameLib app)
	{
	  
	  app.sftKeyChg = 3;
	  
	  app.selGrp = 0;
	  app.selOpt = 0;
	  app.selOptSta = 0;	// 決定は本物じゃない
	  
	  app.selEqu = 0;

	  app.genCnt = 0;
	  app.selMnu = KEY_DIR_3;
	  menu_narabi_init(app);

	  if ( (app.joyTrg&_KEY_DIR_SELECT) == 0 )
	  {
		  // メニュー先頭から「作戦」を選んだときは、遷移後の操作を並びにする。
		  // この次が「作戦」「並び」合わせて１操作なので
		  // 左を打てば作戦の設定ができてるはず＋動きものでわかりやすいからな
		  app.selOptSta = 1;
	  }

	  add_menu(new Delegate(menu_senryaku_ctrl), new Delegate(menu_senryaku_draw), new Delegate(menu_senryaku_ret));
	}
	
	/// <summary>
	/// When selOptSta is 0, focus is on the two tab buttons. Otherwise input goes to the sub-screen
	/// chosen by selEqu.
	/// </summary>
	void menu_senryaku_ctrl(GameLib app)
	{
	  int up;
	  int chk_flg = 0;
	  
	  if ((app.joyCnt&(1|8|64|128|_KEY_DIR_SELECT)) == 0 && (app.joyTrg&((1L<<34)|(1L<<35)))!=0)	// タッチ
	  {
		// The touched button bit, registered in menu_senryaku_draw, becomes the tab index.
		// Touching a different tab counts as confirm.
		up = get_sc_key_idx(app.joyTrg&((1L<<34)|(1L<<35)))-KEY_DIR_6;
		if (app.selOpt != up)
		{
		  app.selOpt = (short)up;
		  chk_flg = 1;
		  app.selOptSta = 1;
		}
	  }

	  if ( app.selOptSta == 0 || chk_flg != 0 )
	  {
		if ((app.joyTrg&_KEY_DIR_SELECT)!= 0 || chk_flg != 0 )	// 決定
		{
		  // Confirm switches screens only when the tab differs from the active one. The table
		  // calls menu_narabi_init for 0 and menu_tactics_init for 1.
		  if ( app.selEqu != app.selOpt )
		  {
			snd_req_sub(app, KEY_DIR_8, 1);
			app.sub_cock_draw_cancel_flg = 0;
			up = app.selOpt;
			app.selMnu = (short)(((KEY_DIR_3+app.selOpt)));
			app.selEqu = (short)((up));
			Delegate[] engine_sub_func ={
			  new Delegate(menu_narabi_init),
			  new Delegate(menu_tactics_init),
				};
			engine_sub_func[(up)](app);
		  }
		}
		else if ( (app.joyCnt&(64|128)) != 0 )
		{
		  snd_req_sub(app,KEY_DIR_7, 1);
		  // Either horizontal key toggles between the two tabs.
		  app.selOpt = (short)((app.selOpt+1)&1);
		}
		else if ( (app.joyCnt&1) != 0 )
		{
		  // Bit 1 enters the active sub-screen at its last entry: the last slot in formation, or
		  // index player_max of player_max+1 entries in tactics. Bit 8 enters at the first entry.
		  app.selOptSta = 1;
		  
		  if (app.selEqu == 0)
		  {
			app.selPos = (short)((app.player_max-1));
			sel_ctrl_sub_init(app, 2, app.selPos, app.player_max, 1, 0);
			app.selSubPos = (short)((app.scr_hensu[538+app.scr_hensu[269+app.selPos]]));
		  }
		  else
		  {
			app.selSys = app.player_max;
			sel_ctrl_sub_init(app, 0, app.selSys, app.player_max+1, 1, 1);
			tactics_cur_init(app);
		  }
		}
		else if ( (app.joyCnt&8) != 0 )
		{
		  app.selOptSta = 1;
		  
		  if (app.selEqu == 0)
		  {
			app.selPos = 0;
			sel_ctrl_sub_init(app, 2, app.selPos, app.player_max, 1, 0);
			app.selSubPos = (short)((app.scr_hensu[538+app.scr_hensu[269+app.selPos]]));
		  }
		  else
		  {
			app.selSys = 0;
			sel_ctrl_sub_init(app, 0, app.selSys, app.player_max+1, 1, 1);
			tactics_cur_init(app);
		  }
		}
	  }
	  else if (app.selEqu == 0)
	  {
		menu_narabi_ctrl(app);
	  }
	  else
	  {
		menu_tactics_ctrl(app);
	  }
	}
	
	/// <summary>
	/// Draws the two tab buttons, registers them as touch keys 34 and 35, outlines the active one,
	/// then draws the active sub-screen.
	/// </summary>
	void menu_senryaku_draw(GameLib app)
	{
	  int a,b,c,d;
	  int e;
	  int f;
	  int hl_idx = 1;
	  
	  for (a=0; a<2; a++ )
	  {
		c = (int)((8+sel_btn_pos_tbl[hl_idx,0]+a*sel_btn_pos_tbl[hl_idx,2]));
		d = 556;

		__setColor(app, 0x00ffffff);
			
		f = 0;
		e = (1<<4);
		b = 100;
		  
		// The button cursor shows only while focus is on the tab row.
		if ( a == app.selOpt && app.sys_save[KEY_DIR_17]!=0 && app.selOptSta == 0)
		{
		  f = 4;	// 四色
		  e |= (1<<14);	// 光る
		  __setColor(app, 0x00ffff00);
		}
		window_draw(app, c, d, sel_btn_pos_tbl[hl_idx,1], 70, e, f, b);
		drawString_sub(app, japan ? menu_sel_ans_str_tbl[21][a] : e_menu_sel_ans_str_tbl[21][a], c+sel_btn_pos_tbl[hl_idx,1]/2, d+24, 9);
		if ( a == app.selEqu )
		{
		  window_draw(app, c-6, d-6, sel_btn_pos_tbl[hl_idx,1]+12, 82, (1<<8), 11, 100);
		}
		sys_key_req(34+a, c, d, sel_btn_pos_tbl[hl_idx,1], 70, 1, 2);
	  }

	  if ( app.selEqu == 0 )
	  {
		menu_narabi_draw(app);
	  }
	  else
	  {
		menu_tactics_draw(app);
	  }
	}
}
