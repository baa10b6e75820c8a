/*
 * Runs the item menu: a per-frame input handler, a matching draw routine, a back-out handler and a
 * destination picker for warp items. menu_item_ctrl reads joystick trigger and hold bits plus
 * touch keys to switch item groups, move the cursor across pages, use an item in or out of battle,
 * and mark and confirm discards. menu_item_draw renders the same state each frame and registers
 * touch areas with sys_key_req; the five group tabs use ids 14 to 18, and menu_item_ctrl tests
 * joyTrg bits 14 to 18. The two share all state through GameLib fields such as selGrp, selSys,
 * itemIdx, itemIdxSta, mnuFlg and item_dust_flg. A warp item calls menu_item_warp_init, which
 * pushes menu_item_warp_ctrl and menu_item_warp_ret with add_menu; when its effect ends, the warp
 * handler pays the item or skill cost and fills the map jump fields.
 */
using UnityEngine;
using UnityEngine.UI;
using System;

public partial class gameSystem {

	// メニュー/アイテム/カーソル操作
	private void menu_item_ctrl(GameLib app){
		int i,n;
		int fin_f=0;
		int tch_f=0;
		// Rows per page. Group 1 shows six rows, and every paging calculation below reads this
		// value.
		int page_max = 8;

		if( app.selGrp == 1 ){
			page_max = 6;
		}

		// はい/いいえ
		if( (app.mnuFlg & 0x08000000) != 0 ){
			// genCnt 0 means the yes/no question is open. Any other value means the result message
			// is showing and waits to be closed.
			if( app.genCnt == 0 ){
				// A touched answer key (bits 0x8000 and 0x4000) counts only while none of the held
				// bits in this mask are down.
				if( (app.joyCnt & (0x0001|0x0008|0x0040|0x0080|0x0400))==0 && (app.joyTrg & (0x8000|0x4000))!=0 ){
					i = get_sc_key_idx( app.joyTrg & (0x8000|0x4000) );
					// Touching the other answer only moves the selection in key mode. In touch
					// mode, or when the already selected answer is touched, the touch confirms.
					if( app.selAsk != i ){
						app.selAsk = i;
						if( touch_mode==0 ){
							snd_req_sub( app,KEY_DIR_7,1 );
						}
						else{
							fin_f = 1;
						}
					}
					else{
						fin_f = 1;
					}
				}
				if( (app.joyTrg & _KEY_DIR_SELECT)!=0 || fin_f!=0 )
				{
					snd_req_sub( app, KEY_DIR_8,1 );
					// selAsk 1 carries out the discard and switches to the result message.
					if( app.selAsk == 1 ){
						app.genCnt = 1;
	
						// 捨てるアイテムの情報をリストから削除して保留へ
						for( i=0; i<app.have_item_list_max; ++i ){
							if( app.shop_price_list[i]!=0 ){
								del_have_wep_item_list( app, app.shop_item_list[i], 0 );
							}
						}
						del_have_wep_item_list( app, -1, 1 );
	
						app.have_item_list_max = 0;
	
						// 持ち物が何かを検索
						for( i=0; i<150; ++i )
						{
							if( app.scr_hensu[i+1700] != -1 )
							{
								app.shop_item_list[(int)(app.have_item_list_max++)] = (short)i;
							}
						}
	
						// The list is sorted before the ids are derived, so have_item_list follows
						// the sorted order.
						wep_sort_list( app, app.shop_item_list, 0, app.have_item_list_max );
	
						for( i=0; i<app.have_item_list_max; ++i )
						{
							// The id is the low byte of the slot value plus 60. For example, a
							// slot holding 0x0103 gives 3 + 60 = 63. All discard marks are reset
							// to 0.
							app.have_item_list[i] = (short)((app.scr_hensu[app.shop_item_list[i]+1700]&0xff)+60);
							app.shop_price_list[i] = 0;
						}
	
						// Keeps the page start inside the shorter list. With 13 items and
						// itemIdxSta 12, 13/6*6 = 12 stays. With 12 items, 12/6*6 = 12 equals the
						// count, so the page backs up to 6 and the cursor moves back one.
						if( app.have_item_list_max <= 6 ){
							app.itemIdxSta = 0;
						}
						else if( (app.itemIdxSta+6) > app.have_item_list_max ){
							app.itemIdxSta = app.have_item_list_max/6*6;
							if( app.itemIdxSta==app.have_item_list_max ){
								app.itemIdxSta-=6;
								app.itemIdx--;
							}
						}
						// Clamps the cursor to the last entry. An empty list leaves itemIdx
						// untouched.
						while( app.have_item_list_max>0 && app.itemIdx>=app.have_item_list_max ){ --app.itemIdx; }
					}
					else{
						// "No" only closes the question and forgets the pending item.
						app.mnuFlg &= ~0x08000000;
						app.use_item_num = -1;
					}
				}
				else if( (app.joyTrg & (0x0040|0x0080))!=0 ){
					snd_req_sub( app, KEY_DIR_7,1 );
					// Toggles between the two answers, 0 and 1.
					app.selAsk = (app.selAsk+1)&1;
				}
			}
			else{
				// These trigger bits close the result message.
				if( (app.joyTrg & (0x0400|0x4000))!=0 ){
					snd_req_sub( app, KEY_DIR_8,1 );
					app.mnuFlg &= ~0x08000000;
					app.use_item_num = -1;
					app.genCnt = 0;
	
					// 捨てるアイテムが無くなったのでグループ選択に戻す
					if( app.have_item_list_max <= 0 ){
						app.selSys = 0;
						sel_ctrl_init( app,1,app.selGrp,5 );
					}
				}
			}
		}
		else{
			// Browsing is skipped while a use-target selection (0x10000000 or 0x80) is open or
			// item_chg_flg is set.
			if( (app.mnuFlg & (0x10000000|0x00000080))==0 && app.item_chg_flg==0 ){
				if( (app.joyCnt & (0x0001|0x0008|0x0040|0x0080|0x0400))==0 && app.menu_pos_add_x==0 ){
					// Bits 14 to 18 are the five group tab touches.
					if( (app.joyTrg & (0x1f<<14))!=0 ){
						i = get_sc_key_idx( app.joyTrg & (0x1f<<14) );
						if( app.selGrp != i )
						{
							// グループ変更
							snd_req_sub( app,KEY_DIR_7,1 );

							app.selGrp = i;
							app.itemIdx = 0;
							app.itemIdxSta = 0;
							// Switching groups rebuilds the list through item_group table lookup.
							// Focus moves into the list only if the list is not empty.
							item_list_make( app, item_grp_tbl[app.selGrp] );
							sel_ctrl_init( app,1,app.selGrp,5 );
							app.selSys = 0;
							if( app.have_item_list_max>0 ){ app.selSys = 1; }

							// item_dust_flg 1 enables the discard button row, which exists only in
							// group 1. Value 2 means the button has focus.
							app.item_dust_flg = 0;
							if( app.selGrp==1 ){
								app.item_dust_flg = 1;
							}
						}
						else if(app.selSys==0 && app.have_item_list_max>0 ){
							snd_req_sub( app,KEY_DIR_8,1 );
							app.selSys = 1;
						}
						// A tab touch ends key processing for this frame.
						tch_f = 1;
					}
					else if((app.joyTrg & (0xff<<19))!=0 ){
						// Row touches use bits 19 and up. Subtracting 5 matches the five tab bits
						// 14 to 18 that come before them, so the first row key maps to the first
						// row of the current page.
						i = get_sc_key_idx( app.joyTrg & (0xff<<19) );
						i = i - 5 + app.itemIdxSta;
						// A second touch on the row the cursor is already on acts as select (fin_f
						// 1).
						if( app.itemIdx != i )
						{
							snd_req_sub( app,KEY_DIR_7,1 );
							app.itemIdx = i;
						}
						else{
							fin_f = 1;
						}

						app.selSys = 1;
					}
					else if( (app.joyTrg & 0x08000000)!=0 ){
						fin_f = 2;
					}
				}

				if( tch_f==0 )
				{
					if( app.selSys==0 && app.menu_pos_add_x==0 ){
						// グループ選択中
						i = sel_ctrl(app);
						if( i != app.selGrp ){
							// グループ変更
							app.selGrp = i;
							app.itemIdx = 0;
							app.itemIdxSta = 0;
							item_list_make( app, item_grp_tbl[app.selGrp] );
							app.item_dust_flg = 0;
							if( app.selGrp==1 ){
								app.item_dust_flg = 1;
							}
						}
						else if ( app.have_item_list_max > 0 )
						{
							// Bit 0x0001 enters the list at itemIdxSta+page_max-2 and steps back
							// by 2 until the index fits, so the column stays the same. For
							// example, with 8 rows, start 0 and 5 items: 6 becomes 4.
							if( (app.joyTrg&0x0001)!=0 ){
								snd_req_sub( app,KEY_DIR_7,1 );
								app.selSys = 1;
								app.itemIdx = app.itemIdxSta+page_max-2;
								while( app.itemIdx>=app.have_item_list_max ){
									app.itemIdx-=2;
								}
							}
							else if( (app.joyTrg&0x0008)!=0 ){
								snd_req_sub( app,KEY_DIR_7,1 );
								app.selSys = 1;
								app.itemIdx = app.itemIdxSta;
							}
						}
					}
					else{
						// n is the start index of the last page. With 17 items and 8 rows, n is
						// 16. With 16 items the first result also equals 16, which is the count,
						// so n becomes 8.
						n = (app.have_item_list_max/page_max)*page_max;
						if( n==app.have_item_list_max ){ n-=page_max; }
						// From the arguments to menu_flick_set below: 0 means no flick, 2 jumps to
						// the first page and 3 jumps to page n.
						i = menu_flick_chk( app,app.itemIdxSta,n );
						if( i==0 ){
							// Page count is the ceiling of items/page_max; for example, 17 items
							// make 3 pages. A positive return value is the touched page counted
							// from 1.
							i = page_window_touch_ctrl(
									app, 480, 184,
									KEY_DIR_14, KEY_DIR_22,
									(app.have_item_list_max+page_max-1)/page_max, app.itemIdxSta/page_max);
							if( i>0 ){
								// A different page starts a flick. The current page only resets
								// the touch state.
								if( (i-1)!=(app.itemIdxSta/page_max) ){
									snd_req_sub( app,KEY_DIR_8,1 );
									menu_flick_set( app, i-1, app.itemIdxSta, page_max, 0 );
								}
								else{ page_window_touch_init(app); }
							}
						}
						else if( i==2 ){
							menu_flick_set( app, 0, app.itemIdxSta, page_max, 1 );
						}
						else if( i==3 ){
							menu_flick_set( app,n/page_max, app.itemIdxSta, page_max, 1 );
						}

						if( i==0 )
						{
							// Select counts unless the discard button has focus. A repeated row
							// touch (fin_f 1) also counts.
							if ((app.item_dust_flg!=2 && (app.joyTrg&_KEY_DIR_SELECT)!=0) || fin_f==1)
							{
								if( app.item_dust_flg>=2 ){
									app.item_dust_flg = 1;
								}
							
								// 使用
								if( app.have_item_list_max > 0 )
								{
									if( app.selGrp == 0 )
									{
										app.joy_wait = 3;
										// 戦闘中
										if( app.battle_flg )
										{
											// An item whose type field is KEY_DIR_13 is accepted
											// in battle only when living_chr_get(app,0) differs
											// from btl_ply_max.
											if( item_dat_tbl[app.have_item_list[app.itemIdx]][2]!=KEY_DIR_13 || item_dat_tbl[app.have_item_list[app.itemIdx]][2]==KEY_DIR_25 || living_chr_get(app, 0) != app.btl_ply_max )
											{
												// Items with effect bits 0x10800 are refused while
												// scr_hensu[317] holds one of the listed values or
												// scr_flg[142] is set.
												if( (item_effect_no_tbl[app.have_item_list[app.itemIdx]][2]&0x10800)==0 ||
													(app.scr_hensu[317]!=180 && app.scr_hensu[317]!=193 && app.scr_hensu[317]!=181 &&
													app.scr_hensu[317]!=999 && app.scr_flg[142]==0))
												{
													// The current battle phase is saved in i and pushed
													// onto ret_btl_pha at the end, so the battle can
													// return to it.
													i = app.btl_pha;
													app.btl_pha = 6;
													app.btl_com_dat = 3;
													app.tag_set_flg = false;
													app.not_flip_cnt = 1;
													// Type KEY_DIR_15 goes to phase 7 and targets an
													// area. Every other type targets a single character
													// in phase 6.
													if( item_dat_tbl[app.have_item_list[app.itemIdx]][2]==KEY_DIR_15 )
													{
														app.area_check = 0;
														app.btl_pha = 7;
														app.skillIdxSta = item_effect_no_tbl[app.have_item_list[app.itemIdx]][4];
														fast_tag_set_sub(app, 1, 0, item_effect_no_tbl[app.have_item_list[app.itemIdx]][1]);
													}
													else
													{
														fast_tag_set_sub(app, 0, 0, item_effect_no_tbl[app.have_item_list[app.itemIdx]][1]);
														btl_alpha_pos_reset(app);
													}
													snd_req_sub( app,KEY_DIR_8,1 );

													app.ret_btl_pha[app.ret_btl_pha_idx++] = i;
												}
											}
										}
										else
										{
											// Field use checks a flag per item. Ids below 300 read
											// scr_flg[660+id], and ids 300 and up read
											// scr_flg[600+id-300]; for example, id 305 reads
											// scr_flg[605]. item_dat_tbl[id][0] must also have the
											// KEY_DIR_2 bit set.
											n = 660;
											i = app.have_item_list[app.itemIdx];
											if( app.have_item_list[app.itemIdx]>=300 ){
												n = 600;
												i = app.have_item_list[app.itemIdx]-300;
											}
											if( app.scr_flg[n+i]!=0 &&
												(item_dat_tbl[app.have_item_list[app.itemIdx]][0]&KEY_DIR_2)!=0 ){
												snd_req_sub( app,KEY_DIR_8,1 );
												app.sftKeyChg2 = 0;
												app.max_use_flg = 0;
												// These types open a two-choice selection
												// (item_use_mode 2) instead of a party-member
												// choice.
												if( item_dat_tbl[ app.have_item_list[app.itemIdx] ][2] == KEY_DIR_24 ||
													item_dat_tbl[ app.have_item_list[app.itemIdx] ][2] == KEY_DIR_26 ||
													item_dat_tbl[ app.have_item_list[app.itemIdx] ][2] == KEY_DIR_27 ||
													(item_dat_tbl[app.have_item_list[app.itemIdx]][2]>=6 && item_dat_tbl[app.have_item_list[app.itemIdx]][2]<=8) ||
													(item_dat_tbl[app.have_item_list[app.itemIdx]][2]>=KEY_DIR_4 && item_dat_tbl[app.have_item_list[app.itemIdx]][2]<=KEY_DIR_5) ||
													item_dat_tbl[app.have_item_list[app.itemIdx]][2]==62 )
												{
													// A type KEY_DIR_26 item is refused with a dialog
													// when map_escape_tbl gives a negative value for
													// scr_hensu[260] or when scr_hensu[264] is nonzero.
													if( item_dat_tbl[ app.have_item_list[app.itemIdx] ][2] == KEY_DIR_26 &&
														(map_escape_tbl[app.scr_hensu[260]][0] < 0 || app.scr_hensu[264]!=0) ){
														app.sftKeyChg = 0;
														app.dialogFlg = 2;
														if( japan ){
															dialog( app,"使用できませんでした｡" );
														}
														else{
															dialog( app,"Cannot use." );
														}
													}
													else{
														app.item_use_mode = 2;
														app.selUse = 0;
														sel_ctrl_init( app,1,app.selUse,2 );
														app.mnuFlg |= 0x00000080;
														if( item_dat_tbl[app.have_item_list[app.itemIdx]][2]<=KEY_DIR_5 ){
															app.max_use_flg = 1;
														}
													}
												}
												else if( item_dat_tbl[ app.have_item_list[app.itemIdx] ][2] == KEY_DIR_29 )
												{
													// A warp item sets 0x00100000, which makes
													// menu_item_draw show the world map. It then opens
													// the destination picker with menu_item_draw as the
													// draw delegate.
													if( app.scr_hensu[SYS_KEY_BUTTON_ON]==0 && app.scr_hensu[299]==0 )
													{
														app.mnuFlg |= 0x00100000;
														menu_item_warp_init(app,this.menu_item_draw);
														app.item_use_mode = 1;
													}
													else
													{
														app.sftKeyChg = 0;
														app.dialogFlg = 2;
														if( japan ){
															dialog( app,"使用できませんでした｡" );
														}
														else{
															dialog( app,"Cannot use." );
														}
													}
												}
												else
												{
													// Other types pick a party member among player_max.
													// Type 70 sets 0x10000000 instead of 0x80; either
													// bit stops list browsing at the top of the browse
													// branch.
													app.item_use_mode = 1;
													app.selUse = 0;
													sel_ctrl_init( app,1,app.selUse,app.player_max );
													if( item_dat_tbl[ app.have_item_list[app.itemIdx] ][2] == 70 ){
														app.mnuFlg |= 0x10000000;
													}
													else{
														app.mnuFlg |= 0x00000080;
													}
													if( item_dat_tbl[app.have_item_list[app.itemIdx]][2]<=KEY_DIR_5 ||
														(item_dat_tbl[app.have_item_list[app.itemIdx]][2]>=KEY_DIR_17 && item_dat_tbl[app.have_item_list[app.itemIdx]][2]<=KEY_DIR_22) ||
														(item_dat_tbl[app.have_item_list[app.itemIdx]][2]>=66 && item_dat_tbl[app.have_item_list[app.itemIdx]][2]<=69) ||
														item_dat_tbl[app.have_item_list[app.itemIdx]][2]==KEY_DIR_23 || item_dat_tbl[app.have_item_list[app.itemIdx]][2]==71 )
													{
														app.max_use_flg = 1;
													}
												}
												// Both selection paths record the chosen item,
												// restart the use wait counter and remember the
												// current cursor color.
												app.use_item_num = app.have_item_list[app.itemIdx];
												app.use_item_wait_cnt = 0;
												app.last_cur_col = app.cur_col;
												app.max_use_mode = 0;
											}
										}
									}
									else if( app.selGrp == 1 )
									{// 捨てる
										snd_req_sub( app,KEY_DIR_8,1 );

										// 捨てられるか
										if( (item_dat_tbl[ app.have_item_list[app.itemIdx] ][0]&USER_KEY_BUTTON_MAX) != 0 ){
											app.sftKeyChg = 0;
											app.dialogFlg = 2;
											if( japan ){
												dialog( app,"このアイテムは捨てられません｡" );
											}
											else{
												dialog( app,"Cannot discard." );
											}
										}
										else
										{
											// Toggles this row's discard mark between 0 and 1.
											app.shop_price_list[app.itemIdx] = (short)((app.shop_price_list[app.itemIdx]+1)&1);
										}
									}
								}
							}
							else if( app.selGrp == 1 && app.selSys==1 && app.have_item_list_max > 0 &&
								((app.item_dust_flg == 2 && (app.joyTrg & _KEY_DIR_SELECT)!=0) || fin_f==2) )
							{
								// The loop leaves i at the first marked row, or at
								// have_item_list_max when no row is marked. The question opens
								// only in the first case.
								for( i=0; i<app.have_item_list_max; ++i ){
									if( app.shop_price_list[i] != 0 ){
										break;
									}
								}
								if( i<app.have_item_list_max ){
									snd_req_sub( app,KEY_DIR_8,1 );
									app.mnuFlg |= 0x08000000;
									app.use_item_num = app.have_item_list[app.itemIdx];
									app.selAsk = 0;
								}
							}
							else
							{
								// The old cursor position shows whether item_csr_ctrl3 moved it.
								// Vertical edge moves apply only when it did not.
								n = app.itemIdx;
								if( app.item_dust_flg!=2 ){
									item_csr_ctrl3(app, page_max/2, app.have_item_list_max, 2 );
								}
								if( n == app.itemIdx )
								{
									if( app.battle_flg == false )
									{// 戦闘中は上下できない
										// Outside battle, bit 0x0001 cycles focus. From the
										// discard button it goes to the bottom row of the page.
										// From a list with the button row it goes to the button.
										// Otherwise it goes to the tabs.
										if( (app.joyCnt&0x0001)!=0 )
										{
											snd_req_sub( app,KEY_DIR_7,1 );
											if( app.item_dust_flg==2 ){
												app.item_dust_flg = 1;
												app.itemIdx = app.itemIdxSta+page_max-2;
												while( app.itemIdx>=app.have_item_list_max ){
													app.itemIdx-=2;
												}
											}
											else if( app.item_dust_flg == 1 )
											{
												app.item_dust_flg = 2;
											}
											else
											{
												app.selSys = 0;
											}
										}
										else if( (app.joyCnt&0x0008)!=0 )
										{
											// Bit 0x0008 runs the same cycle the other way and
											// returns to the first row of the page.
											snd_req_sub( app,KEY_DIR_7,1 );
											if( app.item_dust_flg==1 ){
												app.item_dust_flg = 2;
											}
											else if( app.item_dust_flg==2 ){
												app.item_dust_flg = 1;
												app.itemIdx = app.itemIdxSta;
											}
											else
											{
												app.selSys = 0;
											}
										}
										else if( app.item_dust_flg==2 && (app.joyCnt&(0x0040|0x0080))!=0 )
										{
											snd_req_sub( app,KEY_DIR_7,1 );
											app.item_dust_flg = 1;
											app.selSys = 0;
										}
									}
									else
									{// 戦闘中
										if( (app.joyCnt&0x0001)!=0 )
										{
											snd_req_sub( app,KEY_DIR_7,1 );
											// In battle, focus stays in the list. Bit 0x0001 jumps
											// down page_max-2 rows, stepping back 2 until the
											// index fits.
											app.itemIdx = app.itemIdx+page_max-2;
											while( app.itemIdx>=app.have_item_list_max ){
												app.itemIdx-=2;
											}
										}
										else if( (app.joyCnt&0x0008)!=0 )
										{
											snd_req_sub( app,KEY_DIR_7,1 );
											// Bit 0x0008 returns to the top of the page and keeps
											// itemIdx%2.
											app.itemIdx = app.itemIdxSta + app.itemIdx%2;
										}
									}
								}
							}
						}
						n = app.itemIdxSta;
						
						// menu_flick_ctrl updates itemIdxSta through ref and returns nonzero when
						// the page moved.
						i = menu_flick_ctrl( app,ref app.itemIdxSta,page_max );
						if( i != 0 ){
							// A pending jump sets the page start directly, and the cursor too when
							// a target was given. Otherwise the cursor shifts by the same amount
							// as the page start; for example, a start moving from 0 to 8 takes
							// cursor 3 to 11.
							if( app.menu_flick_jump_idx>=0 ){
								app.itemIdx = app.itemIdxSta = app.menu_flick_jump_idx;
								if( app.menu_flick_jump_csr >= 0 ){ app.itemIdx = app.menu_flick_jump_csr; }
								app.menu_flick_jump_idx = -1;
								app.menu_flick_jump_csr = -1;
							}
							else{
								app.itemIdx+=app.itemIdxSta-n;
							}
							// Clamps a cursor that lands past the end of a short last page.
							if( app.itemIdx >= app.have_item_list_max ){ app.itemIdx = app.have_item_list_max-1; }
						}
					}
				}
			}
		}
	}

	// メニュー/アイテム/情報
	private void menu_item_draw(GameLib app){

		int csr_ax1,csr_ay1,csr_ax2,csr_ay2,page_ay;
		int setumei_item_idx = 0;
		int mode,dust_idx,page_max = 8;

		// Pattern ids for the five group tabs, in the order of selGrp.
		int[] menu_item_btn_ptn = {118,119,KEY_ALL_WORK_IDX,122,121};

		// These are the default list cursor and layout coordinates. Group 1 replaces them and
		// passes 9 as setumei_item_idx.
		csr_ax1 = 86; csr_ay1 = 383; csr_ax2 = 74; csr_ay2 = 404; page_ay = 80;
		if( app.selGrp == 1 ){
			page_max = 6;
			csr_ax1 = KEY_DIR_25; csr_ay1 = 430; csr_ax2 = 102; csr_ay2 = 450; page_ay = 111;
			setumei_item_idx = 9;
		}

		// In battle only the first tab is drawn and no tab touch keys are registered.
		if (app.battle_flg)
		{
			draw_ptn_sub2(app, menu_item_btn_ptn[0], 448, 559, 100, 100, 0, 100, 100, 0, 0, 0, 0, 0, 0);
		}
		else
		{
			// アイテム/武防具/どうぐ/すてる/かんてい
			for (int i = 0; i < menu_item_btn_ptn.Length; ++i)
			{
				int col = 100, sx = 100, sy = 100, x = (402 - 134), y = KEY_DIR_6;
				if (i == app.selGrp)
				{
					// When sys_save[KEY_DIR_17] is set and focus is on the tabs, the selected
					// tab's color pulses. While a dialog is open, the pulse is driven by diaTim.
					if (app.sys_save[KEY_DIR_17] != 0 && app.selSys == 0)
					{
						if (app.dialogFlg == 0)
						{
							col = icade_col_par_get();
						}
						else
						{
							col = icade_col_par_get_sub(1, app.diaTim);
						}
					}
					window_draw(app, x + i * 95 - 6, y - 6, 80, 80, SYS_KEY_BUTTON_ON, 11, 100);
				}
				draw_ptn_sub2(app, menu_item_btn_ptn[i], x + i * 95, y, sx, sy, 0, 100, col, 0, 0, 0, 0, 0, 0);
				// Tab touch keys are registered only while no submenu bit is set, no dialog is
				// open and the page is not scrolling. Key id 14+i matches joyTrg bit 14+i.
				if( (app.mnuFlg&(0x10000000|0x08000000|0x00100000|0x00002000|0x00000080))==0 && app.dialogFlg==0 && app.menu_pos_spd_x==0 ){
					sys_key_req( 14+i, x + i * 95, y, get_ptn_width(app,menu_item_btn_ptn[i])*sx/100, get_ptn_height(app,menu_item_btn_ptn[i])*sy/100, 1, 2 );
				}
			}

			if (app.selGrp == 1 && app.item_dust_flg != 0)
			{// つかわない
				__setColor(app, 0xffffff);
				setShadowColor(app, 0);
				int mode2 = 8, add_y = 0;
				// The discard button is highlighted and offset by 4 when it has focus. The
				// confirmation state drops the extra mode bit.
				if (app.sys_save[KEY_DIR_17] != 0 && app.item_dust_flg == 2 && app.selSys != 0)
				{
					mode2 |= 0x4000; add_y = 4;
					if ((app.mnuFlg & 0x08000000) != 0) { mode2 = 8; }
					__setColor(app, 0xffff00);
				}
				mode = 0;
				if ((app.mnuFlg & 0x08000000) == 0)
				{
					mode = KEY_DIR_13;
				}
				// The button is greyed when no row is marked, using the same scan as
				// menu_item_ctrl.
				for (dust_idx = 0; dust_idx < app.have_item_list_max; ++dust_idx)
				{
					if (app.shop_price_list[dust_idx] != 0)
					{
						break;
					}
				}
				if (dust_idx >= app.have_item_list_max)
				{
					__setColor(app, 0x949494);
				}
				draw_win_cur_area(app, KEY_DIR_25, KEY_DIR_6, 200, 70, mode2, add_y, 100, mode);
				if (japan)
				{
					drawString_sub(app, "捨てる", 139, KEY_DIR_28, 9);
				}
				else
				{
					drawString_sub(app, "Discard", 139, KEY_DIR_28, 9);
				}
			}
		}

		// 8切り(or6切り)
		if( app.menu_flick_jump_idx >= 0 ){
			// While a page jump is pending, the indicator shows the target page with no offset.
			// Otherwise it shows the current page, shifted by menu_pos_add_x.
			page_window_draw( app, 480, 178,
				KEY_DIR_14, KEY_DIR_22,
				(app.have_item_list_max+page_max-1)/page_max, app.menu_flick_jump_idx/page_max, 0, 960 );
		}
		else{
			page_window_draw( app, 480, 178,
				KEY_DIR_14, KEY_DIR_22,
				(app.have_item_list_max+page_max-1)/page_max, app.itemIdxSta/page_max, app.menu_pos_add_x, 960 );
		}

		window_draw( app, 6, 96, 948, 74, 4, 1, 100 );

		int item_use_idx,item_comment;

		drag_area_set( 0, -screen_ofx, -screen_ofy, screen_width, screen_height, 0,0,0, 0,0,0,0, 0 );

		// Description choice. While browsing, the cursor item is described if its field flag is
		// set (same 660/600 split as in menu_item_ctrl), or, in group 1, if its id is in 60..179.
		// While a target selection is open, the item being used is described instead.
		item_use_idx = -1;
		if( (app.mnuFlg & 0x08000000)==0 ){
			if( app.have_item_list_max>0 ){
				if( (app.selGrp != 1 && (app.have_item_list[app.itemIdx]<300 && app.scr_flg[660 + app.have_item_list[app.itemIdx]]!=0 || app.have_item_list[app.itemIdx]>=300 && app.scr_flg[600+app.have_item_list[app.itemIdx]-300]!=0))
					|| (app.selGrp == 1 && app.have_item_list[app.itemIdx]>=60 && app.have_item_list[app.itemIdx]<180) ){
					if( (app.mnuFlg & 0x00000080)==0 ){
						item_use_idx = app.have_item_list[app.itemIdx];
					}
					else{
						item_use_idx = app.use_item_num;
					}
				}
			}
			else if( app.use_item_num>0 ){
				item_use_idx = app.use_item_num;
			}
		}
		else if( app.have_item_list_max>0 ){
			item_use_idx = app.have_item_list[app.itemIdx];
		}
		// Ids must be below 344 and focus must be in the list with no scrolling in progress.
		if( item_use_idx>=0 && item_use_idx<344 && app.selSys!=0 && app.menu_pos_spd_x == 0 ){
			__setColor(app, 0xffffff);
			setShadowColor(app, 0);
			if( app.item_dust_flg==2 ){
				if( japan ){
					drawString_sub( app,"選択した武器を捨てます。",480,105,9 );
				}
				else{
					drawString_sub( app,"Discards selected weapons.",480,105,9 );
				}
			}
			else if( japan ){
				for( item_comment=0;item_comment<2;++item_comment ){
					// Each item has two description lines at (id<<1) and (id<<1)+1; for example,
					// id 63 uses entries 126 and 127.
					drawString_sub(app, get_quest_setumei_chg( app, item_setumei_tbl[(item_use_idx<<1)+item_comment]),
						480, 111+item_comment*KEY_DIR_18-6, 9);
				}
			}
			else{
				for( item_comment=0;item_comment<2;++item_comment ){
					drawString_sub(app, get_quest_setumei_chg( app, e_item_setumei_tbl[(item_use_idx<<1)+item_comment]),
						480, 111+item_comment*KEY_DIR_18-6, 9);
				}
			}
		}

		mode = 0;
		// Since && binds tighter than ||, the confirmation bit dims the list only when
		// sys_save[KEY_DIR_17] is 0. Focus on the tabs or the discard button gives mode 1.
		if( (app.mnuFlg&0x00000080)!=0 || (app.mnuFlg&0x00100000)!=0 || (app.mnuFlg&0x08000000)!=0 && app.sys_save[KEY_DIR_17]==0 ){
			mode = 2;
		}
		else if( app.selSys==0 || app.item_dust_flg==2 ){
			mode = 1;
		}
		if( japan ){
			item_list_draw2(app, csr_ax1,215, csr_ay1,csr_ax2, csr_ay2,page_ay,
				app.have_item_list, item_nam_tbl, app.itemIdxSta, page_max, app.have_item_list_max, 2, app.itemIdx, mode, setumei_item_idx, 0, KEY_DIR_5);
		}
		else{
			item_list_draw2(app, csr_ax1,215, csr_ay1,csr_ax2, csr_ay2,page_ay,
				app.have_item_list, e_item_nam_tbl, app.itemIdxSta, page_max, app.have_item_list_max, 2, app.itemIdx, mode, setumei_item_idx, 0, KEY_DIR_5);
		}

		// Page arrows appear only with more than one page, nothing open and focus on a list row.
		// Each arrow bobs 0 to 3 pixels with sysTim/4%4.
		if( app.have_item_list_max>page_max && (app.mnuFlg&(0x08000000|0x10000000|0x00000080))==0 && app.item_chg_flg==0 && app.selSys!=0 && app.item_dust_flg!=2 )
		{
			draw_ptn_sub2(app, 328, 10-app.sysTim/4%4, 250, 100, 100, 0, 70, 100, 0, 0, 0, 0, 0, 0);
			sys_key_req(KEY_DIR_SC_UP, 10, 245, KEY_DIR_ANA_ALL, KEY_DIR_ANA_ALL, 1, 2);
			draw_ptn_sub2(app, 329, 900+app.sysTim/4%4, 250, 100, 100, 0, 70, 100, 0, 0, 0, 0, 0, 0);
			sys_key_req(KEY_DIR_SC_DN, 895, 245, KEY_DIR_ANA_ALL, KEY_DIR_ANA_ALL, 1, 2);
		}

		// 移動先選択
		if( (app.mnuFlg&0x00100000)!=0 ){
			world_map_show(app);
			if( app.efe_draw_flg!=0 ){
				efe_draw( app );
			}
		}
		else if( (app.mnuFlg&0x08000000)!=0 ){ // アイテム捨てる
			// Dims the whole 960x640 screen behind the question or the result.
			fillRectRGB( 0,0,960,640, 0x7f000000,0,1 );
			
			// 捨てますか?
			if( app.genCnt==0 ){
				if( japan ){
					sel_window_draw( app, 8,205, menu_sel_str_tbl[KEY_DIR_10], menu_sel_ans_str_tbl[KEY_DIR_10],
						2, app.selAsk,14,0 );
				}
				else{
					sel_window_draw( app, 8,205, e_menu_sel_str_tbl[KEY_DIR_10], e_menu_sel_ans_str_tbl[KEY_DIR_10],
						2, app.selAsk,14,0 );
				}
			}
			else{// 捨てましたメッセージ
				window_draw(app, 8,205, 944,230, 8,5, 100);
				__setColor(app, 0xffffff);
				setShadowColor(app, 0);
				if( japan ){
					drawString_sub(app, "武器を捨てました。", 480,307, 9);
				}
				else{
					drawString_sub(app, "Discarded.", 480,307, 9);
				}
				draw_ptn(app, 281,902,355+app.sysTim/4%5);
				// Full-screen key id 14 is the same id as the first tab. The result branch in
				// menu_item_ctrl closes on 0x4000, which is bit 14.
				sys_key_req( 14, -screen_ofx, -screen_ofy, screen_width,screen_height, 1,2 );
			}
		}

	}

	// メニュー/アイテム/もどる
	private void menu_item_ret(GameLib app){
		// Outside the discard question, this leaves the item menu, restores the main menu
		// selection and title, requests a resource unload and kills the menu. During the question
		// it only closes the question, the same as answering no.
		if( (app.mnuFlg & 0x08000000)==0 ){
			app.selSys = 0;
			sel_ctrl_sub_init(app, 2, app.selMnu, KEY_DIR_SC_UP, 4, 1);
			app.sftKeyChg2 = 0;
			if( japan ){
				app.menu_title = "MENU";
			}
			else{
				app.menu_title = "Menu";
			}
			GSYS.res_unload_req_flg = 1;
			kill_menu();
		}
		else{
			app.mnuFlg &= ~0x08000000;
			app.use_item_num = -1;
		}
	}

	// どこかへいく
	private void menu_item_warp_init(GameLib app, Delegate func_draw){
		world_map_show_init( app );
		// genCnt 3 makes menu_item_warp_ctrl ignore input for three frames while it counts down.
		app.genCnt=3;
		app.genFlg=0;
		app.selOpt=0;
		app.not_flip_cnt=1;
		if( japan ){
			app.menu_title = item_nam_tbl[app.have_item_list[app.itemIdx]];
		}
		else{
			app.menu_title = e_item_nam_tbl[app.have_item_list[app.itemIdx]];
		}

		// Each town in mini_map_town_point is listed once: the first of its two map_bit_tbl bits
		// that is non-negative and set in the bits starting at scr_hensu[312] adds it, and break
		// skips the second bit. shop_item_list is reused to hold the town ids, which
		// menu_item_warp_ctrl reads back through selOpt.
		app.mnuMax = 0;
		for( int i=0; i<mini_map_town_point.Length; ++i ){
			for( int j=0; j<2; ++j ){
				if( map_bit_tbl[mini_map_town_point[i]][j] >= 0 && sint_bit_get( app,app.scr_hensu,312,3,map_bit_tbl[mini_map_town_point[i]][j]+1 )!=0 ){
					app.shop_item_list[app.mnuMax] = (short)mini_map_town_point[i];
					if( japan ){
						// Town names are read at index town+1.
						app.menu_one_page_data[app.mnuMax++]= map_str[mini_map_town_point[i]+1];
					}
					else{
						app.menu_one_page_data[app.mnuMax++]= e_map_str[mini_map_town_point[i]+1];
					}
					break;
				}
			}
		}
		dram_roll_init(0, 1, 300, 262, app.shop_item_list, app.menu_one_page_data, null, 300, 60, app.mnuMax, 5, -2, 2);

		// Pushes the picker so its handlers run in place of the item menu's.
		add_menu( menu_item_warp_ctrl, func_draw, menu_item_warp_ret );
	}
	private void menu_item_warp_ctrl(GameLib app){
		int fin_f=0;
		int i;

		// Input waits until the countdown set by menu_item_warp_init reaches 0.
		if( app.genCnt == 0 ){
			if( app.efe_draw_flg==0 ){
				if( app.genFlg==0 ){

					// While no destination is chosen, the scroll list tracks selOpt. Select opens
					// the yes/no step with selAsk 0.
					app.selOpt = dram_item_list_ctrl(app, 0, app.joyCnt);
					if( (app.joyTrg&_KEY_DIR_SELECT)!=0 ){
						snd_req_sub( app,KEY_DIR_8,1 );
						app.genFlg = 1;
						app.selAsk = 0;
					}
				}
				else{
					if( (app.joyCnt & (0x0001|0x0008|0x0040|0x0080|0x0400))==0 && (app.joyTrg & (0x8000|0x4000))!=0 ){
						app.selAsk = get_sc_key_idx(app.joyTrg & (0x8000|0x4000));
						fin_f = 1;
					}
					if((app.joyTrg & _KEY_DIR_SELECT) != 0 || fin_f != 0){
						snd_req_sub(app,KEY_DIR_8,1);
						// Here selAsk 0 cancels the warp, unlike the discard question, where 1
						// confirms.
						if( app.selAsk == 0 ){
							menu_item_warp_ret(app);
						}
						else{
							// Starts the warp effect. The other branch waits for it to finish.
							efe_set( app, 14, 10, 0,0,0);
							app.sftKeyChg = 0;
						}
					}
					else if( (app.joyCnt&(0x0040|0x0080))!=0 ){
						app.selAsk = (app.selAsk+1)&1;
						snd_req_sub( app,KEY_DIR_7,1 );
					}
				}
			}
			else{
				disp_efe_ctrl(app);
				// Bit 0x80 of efe_draw_flg marks the effect as done, and the cost is paid only
				// then. A warp item goes through item_chk. A skill subtracts the value from
				// ace_shouhi_sp_get from scr_hensu[410+use_item_chr].
				if( (app.efe_draw_flg&0x80)!=0 ){
					app.efe_draw_flg = 0;
					if( app.item_use_mode == 1 ){
						item_chk(app, app.use_item_num,0);
					}
					else{
						i = ace_shouhi_sp_get(app, btl_narabi_idx_get(app, app.use_item_chr),skill_data_tbl[app.use_item_num][0],app.use_item_num);
						Update_Counter(app, 1101,1);
						app.scr_hensu[410+app.use_item_chr]-=(short)i;
					}
					// The destination is read before kill_menu_ret_all tears down the menus.
					i = app.shop_item_list[app.selOpt];

					kill_menu_ret_all(app);
					app.gamPha=11;
					// Jump table entries are multiplied by 60 to get warp coordinates.
					app.worpPosX = map_jump_pos_tbl[i][0]*60;
					app.worpPosY = map_jump_pos_tbl[i][1]*60;
					app.worpMuki = 3;
					app.scr_hensu[260]=0;
					app.worpMap=0;
					app.worpFlg=2;
					app.scr_hensu[6]=6;
					efe_set( app, KEY_DIR_SC_DN, 10, 0,0,0);
					app.map_effect_mode = 2;
					// When these flags are set, the ship is moved with the player to the ship jump
					// position for the town.
					if( app.scr_flg[KEY_SENSOR_INIT]!=0 || app.scr_flg[KEY_DIR_23]==1 ){
						app.scr_flg[KEY_DIR_25]=3;
						app.scr_flg[KEY_SENSOR_INIT]=1;
						app.scr_hensu[253]=app.gchr_x[1]=app.gchr_x[app.plyIdx]=(short)(ship_jump_pos_tbl[i][0]*60);
						app.scr_hensu[254]=app.gchr_y[1]=app.gchr_y[app.plyIdx]=(short)(ship_jump_pos_tbl[i][1]*60);
					}
					// The airship is likewise moved, and its altitude offsets are reset.
					if( app.scr_flg[58]!=0 || app.scr_flg[KEY_DIR_23]==2 || app.scr_flg[KEY_DIR_23]==3 || app.scr_flg[KEY_DIR_23]==4 )
					{
						app.air_ship_addy = 0;
						app.air_ship_ofy = 0;
						app.scr_flg[KEY_DIR_26]=3;
						app.scr_flg[58]=1;
						app.scr_hensu[93]=app.gchr_x[2]=app.gchr_x[app.plyIdx]=(short)(air_ship_jump_pos_tbl[i][0]*60);
						app.scr_hensu[94]=app.gchr_y[2]=app.gchr_y[app.plyIdx]=(short)(air_ship_jump_pos_tbl[i][1]*60);
					}
					// Clears these vehicle flags after any relocation above.
					app.scr_flg[KEY_DIR_23]=0;
					app.scr_flg[65]=0;
					shared_data.key_spr_not_draw = 0;
				}
			}
		}
		else{
			--app.genCnt;
		}

	}
}
