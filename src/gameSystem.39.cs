/*
 * Moves one character by index, once per call, along a scripted carry toward a target point. The
 * shared mode value app.ply_act_flg picks the motion: rising, stepping toward the point, a thrown
 * descent or a table-driven arc, dropping to the player's height, or sinking behind a fall line.
 * Targets are read from app.ply_act_mov_pos and app.ply_act_mov_sub at an even offset p taken from
 * the character number. On landing, ply_act_end clears the carry state, and for type-0 characters
 * ply_main_chg may hand control to the other character. A final check then starts a scripted
 * event, restarts sinking, or saves the lift. Small helpers test scroll bounds, an NPC match,
 * center distances and widened box overlap.
 */
using UnityEngine;
using UnityEngine.UI;

public partial class gameSystem
{
	/*===========================================================================*/
	/*	キャラクターをプラットフォームに運搬、
					運搬終了なら-1以外をリターンする							 */
	/*===========================================================================*/
	int ply_act_go(GameLib app, int num)
	{
		int			albu1,x,y,kk;
		int			j, p, dinc, tt;
		int			ret, cansel;
		int			msp;

		ret=0;
		if(num<2) {
			// Character 0 uses target pair 2/3, character 1 uses 4/5, and any other index uses
			// 0/1; element p is the target x and p+1 is the target y.
			p = ((num+1)*2);
			// The controlled character with zero hp returns 1 at once, and no carry movement
			// happens.
			if(num==app.plyIdx&&app.gchr_hp[num]==0)return 1;

		} else {
			p = 0;
		}
		kk = 0;
		// Counts every call. Each finishing test below also ends the carry once this passes
		// KEY_DIR_26, and it is reset to 0 on finish.
		app.ply_act_time_out++;
		if(num>2&&(app.scr_hensu[1434]&KEY_DIR_2)!=0)return 1;

		if( (app.scr_hensu[1434]&4096) !=0 && num != app.plyIdx)return 1;

		/*--   上昇処理   --*/
		if(app.ply_act_flg==4) {
			// Adds 10 per call while y is below the target, so the target can be passed by up to
			// 9. For example, y 100 with target 125 gives 110, 120, 130, and the mode switches on
			// the next call.
			if(app.gchr_y[num]<app.ply_act_mov_pos[p+1]) {

				j= 10;
				app.gchr_y[num] = app.gchr_object_y[num]+= (short)j;
				
			} else {
				// Character 1 continues in mode 2 and every other index in mode 3; ply_act_init is
				// rerun for the new mode.
				if(num==1) {
					app.ply_act_flg= 2;

				} else {
					app.ply_act_flg= 3;
				}
				ply_act_init(app,num,app.ply_act_flg);
			}
		/*--   移動処理   --*/
		} else if(app.ply_act_flg==2||app.ply_act_flg==3) {

			// The test point is the horizontal center and the bottom pixel row of the character
			// box.
			x= app.gchr_x[num]+ app.gchr_atr_size_x[num]/2;
			y= app.gchr_y[num]+(app.gchr_atr_size_y[num]-1);
			// Within ±8 pixels on both axes, the box is snapped so its center and bottom sit
			// exactly on the target, and the carry ends with the mode set to -1.
			if(x>=app.ply_act_mov_pos[p+0]-8 && x<=app.ply_act_mov_pos[p+0]+8 &&
				y>=app.ply_act_mov_pos[p+1]-8 && y<=app.ply_act_mov_pos[p+1]+8) {
					app.gchr_x[num] = app.gchr_object_x[num]= (short)(app.ply_act_mov_pos[p]-app.gchr_atr_size_x[num]/2);
					app.gchr_y[num] = app.gchr_object_y[num]= (short)(app.ply_act_mov_pos[p+1]-(app.gchr_atr_size_y[num]-1));
					if(num<2) {
						// ply_fmov holds a 16.16 fixed-point copy of the position and exists only
						// for indices 0 and 1, so it is kept in step wherever the position
						// changes.
						app.ply_fmov_x[num] = app.gchr_x[num]*65536;
						app.ply_fmov_y[num] = app.gchr_y[num]*65536;
					}
					app.gchr_spd_x[num]=app.gchr_spd_y[num]=0;
					app.ply_act_flg = -1;
			
			} else {
				if(x<app.ply_act_mov_pos[p+0]-8 || x>app.ply_act_mov_pos[p+0]+8) {
					// The step is the speed divided by KEY_DIR_18, truncated toward zero. If that
					// quotient is 0, x is snapped to the target instead, so a slow character
					// cannot stall outside the window.
					app.gchr_x[num] = app.gchr_object_x[num] += (short)(app.gchr_spd_x[num] / KEY_DIR_18);
					if(app.gchr_spd_x[num] / KEY_DIR_18 == 0) {
					app.gchr_x[num] = (short)(app.ply_act_mov_pos[p+0] - app.gchr_atr_size_x[num]/2);
					}
					if(num<2) {
						app.ply_fmov_x[num] = app.gchr_x[num]*65536;
					}
				}
				if(y<app.ply_act_mov_pos[p+1]-8 || y>app.ply_act_mov_pos[p+1]+8) {
					app.gchr_y[num] = app.gchr_object_y[num]+= (short)(app.gchr_spd_y[num] / KEY_DIR_18);
					if(app.gchr_spd_y[num] / KEY_DIR_18 == 0) {
						app.gchr_y[num] = (short)(app.ply_act_mov_pos[p+1] - (app.gchr_atr_size_y[num]-1));
					}
					if(num<2){
						app.ply_fmov_y[num] = app.gchr_y[num]*65536;
					}
				}
			}
		/*--   放出（台→地面）   --*/
		} else if(app.ply_act_flg==6) {
			if(num == app.ply_sub_num && (app.scr_hensu[1434]&4) != 0)return 1;

			// Reduces throw_ofs by the size of the vertical speed whatever its sign, and clamps it
			// at 0 below.
			if(app.throw_ofs>0) {
				if(app.gchr_spd_y[num]>0) {
					app.throw_ofs -= app.gchr_spd_y[num];
				} else {
					app.throw_ofs += app.gchr_spd_y[num];
				}
			}
			if(app.throw_ofs<0) app.throw_ofs=0;

			app.gchr_y[num] = app.gchr_object_y[num]+= (short)app.gchr_spd_y[num];
			// A nonzero sub height marks a first phase: the character moves until y falls to that
			// height, then the sub value is cleared and the second phase runs toward the real
			// target.
			if(app.ply_act_mov_sub[p+1]!=0) {
				x = app.ply_act_mov_pos[p]-app.gchr_x[num];
				if(x<0) {
					// Horizontal movement toward the target x is clamped to KEY_DIR_2 pixels per
					// call in either direction.
					x*=-1;if(x>KEY_DIR_2)x=KEY_DIR_2;
					app.gchr_x[num]-= (short)x;
					app.gchr_object_x[num]=app.gchr_x[num];
					if(num<2)app.ply_fmov_x[num] = app.gchr_x[num]*65536;
				} else if(x>0) {
					if(x>KEY_DIR_2)x=KEY_DIR_2;
					app.gchr_x[num]+= (short)x;
					app.gchr_object_x[num]=app.gchr_x[num];
					if(num<2)app.ply_fmov_x[num] = app.gchr_x[num]*65536;
				}
				if(app.ply_act_time_out>KEY_DIR_26 || app.gchr_y[num] <= app.ply_act_mov_sub[p+1]) {
					app.ply_act_time_out=0;
					app.gchr_y[num] = app.gchr_object_y[num]=(short)app.ply_act_mov_sub[p+1];
					app.ply_act_mov_sub[p+1]=0;

					// The vertical speed is reversed, and halved when the player faces 1,
					// otherwise doubled; -6 becomes 3 or 12.
					if(app.gchr_muki[app.plyIdx]==1) {
						app.gchr_spd_y[num]=(short)(app.gchr_spd_y[num]*-1/2);
					} else {
						app.gchr_spd_y[num]=(short)(app.gchr_spd_y[num]*-1*2);
					}
				}
			} else {
				x = app.ply_act_mov_pos[p]-app.gchr_x[num];
				if(x<0) {
					x*=-1;if(x>KEY_DIR_2)x=KEY_DIR_2;
					app.gchr_x[num]-= (short)x;
					app.gchr_object_x[num]=app.gchr_x[num];
					if(num<2)app.ply_fmov_x[num] = app.gchr_x[num]*65536;
				} else if(x>0) {
					if(x>KEY_DIR_2)x=KEY_DIR_2;
					app.gchr_x[num]+= (short)x;
					app.gchr_object_x[num]=app.gchr_x[num];
					if(num<2)app.ply_fmov_x[num] = app.gchr_x[num]*65536;
				}
				if(app.ply_act_time_out>KEY_DIR_26 || app.gchr_y[num] >= app.ply_act_mov_pos[p+1]) {
					app.ply_act_time_out=0;
					
					// The flags are copied before ply_act_end clears some of their bits, so the
					// branch below sees the values from before the landing.
					albu1 = app.scr_hensu[1434];
					app.gchr_x[num] = app.gchr_object_x[num]=app.ply_act_mov_pos[p];
					app.gchr_y[num] = app.gchr_object_y[num]=app.ply_act_mov_pos[p+1];
					if(num<2) {
						app.ply_fmov_x[num] = app.gchr_x[num]*65536;
						app.ply_fmov_y[num] = app.gchr_y[num]*65536;
					}
					// 99 marks a landing that still needs the overlap check after the mode
					// branches; the paths below may replace it with 0 or 1.
					ret=99;
					ply_act_end(app,num);
					if(app.gchr_char_type[num]==0) {
						if((albu1&KEY_DIR_2)==0) {
							app.scr_hensu[1434] |= 2;
							ply_main_chg(app);
						} else {
							ply_buf_update(app);
							ply_buf_update(app);
							ply_buf_update(app);
							ply_trace(app);
							ret=0;
							// Returns 1 when bit 2 was set in the copied flags, otherwise 0.
							if((albu1&2)!=0) ret = 1;
						}
					} else if(app.gchr_char_type[num]==1&&app.gchr_dmg[num]==-1) {
						app.gchr_dmg[num] = 0;
					}
				}
			}
		/*--   放出（台→台）   --*/
		} else if(app.ply_act_flg==7) {
			if(num == app.ply_sub_num && (app.scr_hensu[1434]&4) != 0)return 1;

			if(app.throw_ofs>0) {
				if(app.gchr_spd_y[num]>0) {
					app.throw_ofs -= app.gchr_spd_y[num];
				} else {
					app.throw_ofs += app.gchr_spd_y[num];
				}
			}
			if(app.throw_ofs<0) app.throw_ofs=0;

			x=0;
			// ply_act_ach_max picks the table row: 5, 6 and 7 give rows 1, 2 and 3, and anything
			// else gives row 0. The arc runs max+1 steps, because it ends only once ach_cnt
			// exceeds max.
			switch(app.ply_act_ach_max) {
				case 5:
					x=1;break;
				case 6:
					x=2;break;
				case 7:
					x=3;break;
				default:
					break;
			}
			app.gchr_x[num] = app.gchr_object_x[num]+= (short)app.gchr_spd_x[num];
			// Each call adds the row's entry at ach_cnt to y, while x advances by the horizontal
			// speed.
			app.gchr_y[num] = app.gchr_object_y[num]+= (short)ply_act_ach_tbl[x][app.ply_act_ach_cnt];
			if(num<2) {
				app.ply_fmov_x[num] = app.gchr_x[num]*65536;
				app.ply_fmov_y[num] = app.gchr_y[num]*65536;
			}
			app.ply_act_ach_cnt++;
			if(app.ply_act_time_out>KEY_DIR_26 || app.ply_act_ach_cnt>app.ply_act_ach_max) {
				app.ply_act_time_out=0;
				albu1 = app.scr_hensu[1434];
				app.gchr_x[num] = app.gchr_object_x[num]=app.ply_act_mov_pos[p];
				app.gchr_y[num] = app.gchr_object_y[num]=app.ply_act_mov_pos[p+1];
				if(num<2) {
					app.ply_fmov_x[num] = app.gchr_x[num]*65536;
					app.ply_fmov_y[num] = app.gchr_y[num]*65536;
				}
				ret=99;
				ply_act_end(app,num);
				if(app.gchr_char_type[num]==0) {
					if((albu1&KEY_DIR_2)==0) {
						app.scr_hensu[1434] |= 2;
						ply_main_chg(app);
					} else {
						ret=0;
						if((albu1&2)!=0) ret = 1;
					}
				} else if(app.gchr_char_type[num]==1&&app.gchr_dmg[num]==-1) {
					app.gchr_dmg[num] = 0;
				}
			}
		} else if(app.ply_act_flg==9) {
			// Drops by the character's speed, or by 5 when that is 0, until it reaches the
			// controlled character's object y.
			msp = app.gchr_spd[num];
			if(msp==0)msp=5;
			app.gchr_y[num] = app.gchr_object_y[num]+= (short)msp;
			if(app.ply_act_time_out>KEY_DIR_26 || app.gchr_y[num] >= app.gchr_object_y[app.plyIdx]) {
				app.ply_act_time_out=0;
				app.gchr_y[num] = app.gchr_object_y[num] = app.gchr_object_y[app.plyIdx];
				ret=99;
				// kk 9 skips the lift save at the end of the landing check, since this mode does
				// its own save below.
				kk=9;
				if(app.gchr_char_type[num]==0) {
					ret=0;
				} else if(app.gchr_char_type[num]==1) {
					if(app.gchr_dmg[num]==-1) {
						app.gchr_dmg[num] = 0;
					}
					ret=0;
				} else if(app.gchr_move_type[num] == KEY_DIR_4) {
					bomb_mag_reset(app,num);
					ret=0;
				}
				// ret is still 99 only for characters that are neither type 0, type 1 nor move
				// type KEY_DIR_4. Only those save the lift here and go on to the landing check.
				if(ret!=0&&(app.scr_hensu[1434]&8)!=0) {
					chr_lift_save(app,app.scr_hensu[299],app.scr_hensu[300],num,0);
				}
				ply_act_end(app,num);
			}
		/*--   沈下処理   --*/
		} else if(app.ply_act_flg>=11 && app.ply_act_flg<=KEY_DIR_SC_DN) {
			dinc = sub_dis_get(app,app.gchr_x[num],app.gchr_y[num],app.ply_act_mov_pos[p+0],app.ply_act_mov_pos[p+1]);
			if(num<2) app.draw_fall_line = app.draw_fall_line_fall[num];
			// Sinking ends on timeout, on coming within KEY_DIR_2 of the target, on the distance
			// reaching or passing last call's value (stored in inhala_dis below), or when a fall
			// line is already active.
			if(app.ply_act_time_out>KEY_DIR_26 || dinc<=KEY_DIR_2||dinc>=app.inhala_dis ||app.draw_fall_line!=0) {
				if(app.ply_act_num==num || (num<2&&(app.scr_hensu[1434]&4096)!=0) ) {
					albu1=-1;
					if(num==0) {
						// For character 0, a partner moves with it: the previous carried character
						// if one is recorded, otherwise character 1. A type-1 partner is released
						// instead, after its damage value of -1 is reset.
						if((app.scr_hensu[1434]&4)!=0 || ( (app.scr_hensu[1434]&8)!=0 && app.old_ply_act_num!=-1)) {
							if(app.old_ply_act_num!=-1) {
								albu1 = app.old_ply_act_num;
								if(app.gchr_char_type[albu1]==1) {
									if(app.gchr_dmg[albu1]==-1) {
										app.gchr_dmg[albu1] = 0;
									}
									albu1=app.old_ply_act_num=-1;
								}
							} else {
								albu1=1;
							}
							if(albu1!=-1) {
								x = app.ply_act_mov_pos[p+0];
								// The partner keeps its vertical offset from character 0 but takes
								// the target x directly.
								y = app.gchr_y[albu1] - app.gchr_y[num];
								y = y+app.ply_act_mov_pos[p+1];
								app.gchr_x[albu1] = app.gchr_object_x[albu1] = (short)x;
								app.gchr_y[albu1] = app.gchr_object_y[albu1] = (short)y;
							}
						}
					}
					app.ply_act_time_out=0;
					app.gchr_x[num] = app.gchr_object_x[num]=app.ply_act_mov_pos[p+0];
					app.gchr_y[num] = app.gchr_object_y[num]=app.ply_act_mov_pos[p+1];
					if(num<2) {
						app.ply_fmov_x[num] = app.gchr_x[num]*65536;
						app.ply_fmov_y[num] = app.gchr_y[num]*65536;
					}
					// Outside mode KEY_DIR_SC_DN, a fall line is set 2 pixels below the box, and
					// the character sinks by a growing step of 1, 2, 3 and so on per call. Because
					// the line is nonzero there, finishing waits for the step to reach 10.
					if(app.ply_act_flg!=KEY_DIR_SC_DN) {
						app.chr_eve_num=num;
						app.draw_fall_line=app.gchr_y[num]+app.gchr_atr_size_y[num]+2;
						app.chr_eve_fal_siz++;
						app.gchr_y[num] = app.gchr_object_y[num]+=app.chr_eve_fal_siz;
						if(albu1!=-1) {
							app.chr_eve_num_sub=albu1;
							app.gchr_y[albu1]=app.gchr_object_y[albu1]+=app.chr_eve_fal_siz;
						}
						if(num<2)app.draw_fall_line_fall[num]=app.draw_fall_line;
					}
					if(app.draw_fall_line==0 || app.chr_eve_fal_siz>=10) {
						if(albu1!=-1) {
							if(app.gchr_move_type[albu1] == KEY_DIR_4) {
								bomb_mag_reset(app,albu1);
								albu1=app.old_ply_act_num=-1;
							}
						}
						ply_act_end(app,num);
						if(num == app.plyIdx) {
							app.separate_flg = 1;
						}
						// When both flag bits 2 and 128 are set, each player's spawn position is
						// reloaded from its saved slot and a warp to the controlled player's saved
						// map is requested; otherwise only a local warp position is set.
						if( num < 2&&(app.scr_hensu[1434]&2)!=0&&(app.scr_hensu[1434]&128)!=0) {
				app.worpPosX = app.scr_hensu[1466+app.plyIdx];
				app.worpPosY = app.scr_hensu[1468+app.plyIdx];
				app.scr_hensu[1448+app.plyIdx] =  app.gchr_make_x[app.plyIdx] = (short)app.worpPosX;
				app.scr_hensu[1450+app.plyIdx] =  app.gchr_make_y[app.plyIdx] = (short)app.worpPosY;
				app.scr_hensu[1448+app.ply_sub_num] =  app.gchr_make_x[app.ply_sub_num] = app.scr_hensu[1466+app.ply_sub_num];
				app.scr_hensu[1450+app.ply_sub_num] =  app.gchr_make_y[app.ply_sub_num] = app.scr_hensu[1468+app.ply_sub_num];
				worp_pos_para_set(app,app.plyIdx);
				app.worpPosX = app.scr_hensu[1466+app.plyIdx];
				app.worpPosY = app.scr_hensu[1468+app.plyIdx];
				app.worpMuki = app.gchr_muki[app.plyIdx];
				app.worpMap = app.scr_hensu[1464+app.plyIdx];
				app.scr_hensu[6] =6;
				app.local_map_jmp = -1;
						} else {
			if(num==app.plyIdx)app.mapEV_clr_cansel = 2;

							worp_pos_para_set(app,num);
						}
					}
				}
			} else {
				app.gchr_x[num] = app.gchr_object_x[num]+= (short)(app.gchr_spd_x[num] / KEY_DIR_18);
				app.gchr_y[num] = app.gchr_object_y[num]+= (short)(app.gchr_spd_y[num] / KEY_DIR_18);
				if(num<2) {
					app.ply_fmov_x[num] = app.gchr_x[num]*65536;
					app.ply_fmov_y[num] = app.gchr_y[num]*65536;
				}
			}
			app.inhala_dis=dinc;
		}

		// While bit KEY_DIR_SC_UP is set, the carried character ply_act_num rides on top of num:
		// same x, and y raised by num's height minus 8.
		if(num!=app.ply_act_num && (app.scr_hensu[1434]&KEY_DIR_SC_UP) != 0) {
			app.gchr_x[app.ply_act_num] = app.gchr_object_x[app.ply_act_num] = app.gchr_x[num];
			app.gchr_y[app.ply_act_num] = app.gchr_object_y[app.ply_act_num] = (short)(app.gchr_y[num] - app.gchr_atr_size_y[num] +8);
			if(app.ply_act_num<2) {
				app.ply_fmov_x[app.ply_act_num]  = app.gchr_x[app.ply_act_num]*65536;
				app.ply_fmov_y[app.ply_act_num]  = app.gchr_y[app.ply_act_num]*65536;
			}
		}

		if(ret==99) {
			ret=0;cansel=0;
			// Looks for a character overlapping the landing spot. The warp character, indices 0
			// and 1, and move type 5 are ignored.
			x = squ_hit_chk(app,num,app.gchr_object_x[num],app.gchr_object_y[num],2);
			if(x == app.worp_chr_idx) x=-1;
			if(x < 2 || ( x != -1 && app.gchr_move_type[x] == 5)) x=-1;
			// An event is tried when there is more than one overlap, when the hit character's
			// facing is not 127, or when chr_succes_chk reports a match. A nonzero floor check at
			// the spot cancels it.
			if(x!=-1&&(app.squ_hit_cnt>1 || app.gchr_muki[x]!=127 || chr_succes_chk(app,num,x,0)!=0) ) {
				if(map_floor_chk(app,num,app.gchr_object_x[num],app.gchr_object_y[num],app.gchr_muki[num],2)!=0) {
					x = -1;
				} else {
					if(app.gchr_char_type[num]==1)app.scr_hensu[KEY_DIR_SC_DN]=4;
					app.scr_hensu[11] = (short)num;
					// Returns 2 when the event starts. Otherwise the character index stored in
					// scr_hensu[11] is cleared.
					if(Scr_event_go_chk(app,(short)x)) ret = 2;
					else app.scr_hensu[11] = 0;
				}
			} else {
				// With no hit (-1) the sub character's facing is used, otherwise the controlled
				// character's facing.
				if(x<=1) {
					p = app.ply_sub_num;
				} else {
					p = app.plyIdx;
				}
				app.gchr_move_muki[num] = app.gchr_muki[p];
				// lif_thw_flg is set only for the duration of the talk_chk call.
				app.lif_thw_flg=1;
				tt = talk_chk(app,num,app.gchr_x[num],app.gchr_y[num],app.gchr_muki[p],3);
				app.lif_thw_flg=0;
				// A result from 0 to atrWlk[3] restarts sinking in mode 11, except for type-1
				// characters and move type KEY_DIR_4, and cansel stops the lift save below.
				if(tt>=0 && tt<=app.atrWlk[3] && app.gchr_char_type[num]!=1 && app.gchr_move_type[num]!=KEY_DIR_4 ) {
					ply_act_init(app,num,11);
					if(num==1) {
						ply_efe_draw_clr(app);
						app.map_name_pha=0;
			}
					cansel=1;
				}
			}
			if(kk!=9 && app.gchr_char_type[num]!=0 && cansel==0) {
				chr_lift_save(app,app.scr_hensu[299],app.scr_hensu[300],num,1);
			}
		}
		return ret;
	}
	/*===========================================================================*/
	/*	キャラクターをプラットフォームに運搬後処理					 */
	/*===========================================================================*/
	void ply_act_end(GameLib app,int num)
	{
		// Ends a carry: it lengthens the key wait, clears the carry bits for this character,
		// zeroes its speed, recomputes its height, and resets the mode to -1. For a non-player,
		// ply_act_num is set to -1.
		shared_data.syswindow_key_on_wait += 2;

		if(num==app.plyIdx) {
			if((app.scr_hensu[1434]&KEY_DIR_2)!=0) {
				app.joy_wait =3;
			}
			app.scr_hensu[1434] &=~48;
		} else {
			app.scr_hensu[1434] &=~(4|8|1024);
			if(num==1)ply_buf_chg(app,app.gchr_object_x[app.plyIdx],app.gchr_object_y[app.plyIdx],0);
			if(num>2) app.scr_hensu[1434] &=~32;
			app.ply_act_num=-1;
		}
		app.gchr_spd_x[num]=app.gchr_spd_y[num]=0;
		chr_height_set(app,num);
	
		app.gchr_flg[num]&=~64;
		app.ply_act_flg = -1;
		app.worpWalk = app.worpWalkOld = 0;
		
	}
	/*===========================================================================*/
	/*	メインキャラクター変更処理					 */
	/*===========================================================================*/

	void ply_main_chg(GameLib app)
	{
	    int x, y, a;
		// Read before the early returns, while plyIdx still names the outgoing leader; it selects
		// which hp slot is saved.
		int num = app.scr_hensu[269+app.plyIdx];

		if( app.scr_hensu[305] != 0 ) return ;

		// If the two characters are on different maps and continue_flg is 0, the phase changes to
		// 12 and nothing is saved.
		if(app.continue_flg==0 && app.scr_hensu[1464] != app.scr_hensu[1465]){
			app.gamPha = 12;
			app.continue_flg = 2;
			return;
		}

		// Packs the two map values as (first & 63) << 2 | second; 5 and 3 give 23.
		app.scr_hensu[1464+app.plyIdx] = (short)(((app.scr_hensu[299]&63) << 2) | app.scr_hensu[300]);
		if(num >= 0 && num < 2) {
			app.scr_hensu[1452+num] = app.gchr_hp[app.plyIdx];
		}
		app.scr_hensu[1448+app.plyIdx] = app.gchr_object_x[app.plyIdx];
		app.scr_hensu[1450+app.plyIdx] = app.gchr_object_y[app.plyIdx];

		if(app.scr_hensu[1464] != app.scr_hensu[1465]){
			app.scr_hensu[6] = 6;
			app.worpMap = app.scr_hensu[1464+app.ply_sub_num];
			app.continue_flg = 2;
			app.ply_chg_flg = 1;
			app.ply_sub_mov_flg = 0;
		}

		// When bit 2 is clear, characters 0 and 1 swap positions, and the leader and sub swap
		// facings. With the bit set, the leader is only turned to face 3.
		if( (app.scr_hensu[1434] & 2) == 0) {
			x = app.gchr_object_x[0];
			y = app.gchr_object_y[0];
			app.gchr_x[0] = app.gchr_object_x[0] = app.gchr_old_x[0] = app.gchr_object_x[1];
			app.gchr_y[0] = app.gchr_object_y[0] = app.gchr_old_y[0] = app.gchr_object_y[1];
			app.gchr_x[1] = app.gchr_object_x[1] = app.gchr_old_x[1] = (short)x;
			app.gchr_y[1] = app.gchr_object_y[1] = app.gchr_old_y[1] = (short)y;
			a = app.gchr_muki[app.plyIdx];
			app.gchr_muki[app.plyIdx] = app.gchr_move_muki[app.plyIdx] = app.gchr_muki[app.ply_sub_num];
			app.gchr_muki[app.ply_sub_num] = app.gchr_move_muki[app.ply_sub_num] = (sbyte)a;
			chr_height_set(app,app.ply_sub_num);
			app.ply_fmov_x[0] = app.gchr_x[0]*65536;
			app.ply_fmov_y[0] = app.gchr_y[0]*65536;
			app.ply_fmov_muki[0] = app.gchr_muki[0];
		} else {
			app.gchr_muki[app.plyIdx] = 3;
		}

		// The outgoing sub's speed is 60 divided by cel_move_cnt, using integer division.
		app.gchr_spd[app.ply_sub_num] = (short)(60/cel_move_cnt);

		// The new sub is the old value of slot 1435, and the slot then flips parity, so 0 becomes
		// 1 and 1 becomes 0; that new value becomes plyIdx below.
		app.ply_sub_num = (sbyte)app.scr_hensu[1435];
		app.scr_hensu[1435] = (short)((app.scr_hensu[1435] + 1)&1);
		if(app.scr_hensu[290]==0) {
			app.scr_hensu[291]=app.scr_hensu[1435];
		} else {
			// Scans slots 291 and 292. It notes the slot holding the new sub and stops if a slot
			// already holds the new leader. Only when neither slot holds the leader is it written
			// into the noted slot, or into slot 0.
			x=-1;
			for(a=0;a<2;a++) {
				if(app.scr_hensu[291+a]==app.ply_sub_num) {
					x=a;continue;
				} else if(app.scr_hensu[291+a]==app.scr_hensu[1435]) {
					break;
				}
			}
			if(a==2) {
				if(x==-1)x=0;
				app.scr_hensu[291+x]=app.scr_hensu[1435];
			}
		}
		gctrl_char_view_change(app,app.scr_hensu[1435]);
		app.cptDrw |= 2;
		app.plyIdx = (sbyte)app.scr_hensu[1435];
		app.mag_atk_cnt = app.not_mag_cnt = app.ply_hit_mst = 0;
		app.ply_jmp_cnt = 0;

		// If either character's saved position lies outside the scroll area, scroll
		// re-initialisation is requested.
		if(scroll_area_chk(app,app.scr_hensu[1448],app.scr_hensu[1450])==0||
				scroll_area_chk(app,app.scr_hensu[1449],app.scr_hensu[1451])==0){
			app.next_sroll_init = 3;
		}
	}

	/// <summary>
	/// Bounds are half-open: min is inside and max is outside.
	/// </summary>
	int scroll_area_chk(GameLib app, int x,int y){
		if(x>=app.scr_min_x && x<app.scr_max_x && y>=app.scr_min_y && y<app.scr_max_y)
			return 1;
		else
			return 0;
	}

	void ply_trace(GameLib app){
}

/// <summary>
/// Clears the NPC number and image and sets its facing to 3.
/// </summary>
void ply_npc_init(GameLib app ){
	app.ply_npc_num = 0;
	app.ply_npc_img = 0;
	app.ply_npc_muki = 3;
}

/// <summary>
/// Returns the NPC number only when it is positive and its image matches a positive
/// scr_hensu[1439], otherwise 0; ply_npc_chk below applies the same test as 1 or 0.
/// </summary>
int ply_npc_get(GameLib app){
	int ret = 0;
	if(app.scr_hensu[1439] > 0	&&
		app.ply_npc_num > 0 &&
		 app.scr_hensu[1439] == app.ply_npc_img ){
		ret = app.ply_npc_num;
	}
	return ret;
}

int ply_npc_chk(GameLib app){
	int ret = 0;
	if(app.scr_hensu[1439] > 0	&&
		app.ply_npc_num > 0 &&
		 app.scr_hensu[1439] == app.ply_npc_img ){
		ret = 1;
	}
	return ret;
}

int ply_npc_act_chk(GameLib app ){
	// Also requires flag bit 2 to be clear or character 0 to be the controlled one.
	int ret = 0, chk = ply_npc_get(app);
	if(chk>0){
		if((app.scr_hensu[1434]&2)==0 || app.plyIdx==0){
			ret = 1;
		}
	}
	return ret;
}

/*===========================================================================*/
/*	プレーヤから数キャラへの距離								 */
/*===========================================================================*/
int chr_dis_get(GameLib app,int num1,int num2,int mod)
{
	int	x,y,ret;

	// Distance is measured between box centers. mod 0 uses sub_dis_get and any other mod uses
	// sub_dis_get_light.
	x= app.gchr_object_x[num1]+ app.gchr_atr_size_x[num1]/2;
	y= app.gchr_object_y[num1]+ app.gchr_atr_size_y[num1]/2;
	if(mod==0) {
		ret= sub_dis_get(app,x,y,app.gchr_object_x[num2]+app.gchr_atr_size_x[num2]/2,app.gchr_object_y[num2]+app.gchr_atr_size_y[num2]/2);
	} else {
		ret= sub_dis_get_light(app,x,y,app.gchr_object_x[num2]+app.gchr_atr_size_x[num2]/2,app.gchr_object_y[num2]+app.gchr_atr_size_y[num2]/2);
	}
	return ret;
}

int chr_wid_range_chk(GameLib app, int num,int trg,int vec,int siz)
{	// num :参照元  trg : 参照先  vec : 方向  siz : サイズ（幅）
	int	x0, y0, x1, y1;
	int x2, y2, x3, y3;

	// Widens num's box by siz toward vec: 0 right, 1 up, 2 left, 3 down, 4 to 7 the diagonals, and
	// any other value all sides. vec 0 with siz 8 moves the right edge 8 further.
	x0 = app.gchr_x[num];
	y0 = app.gchr_y[num];
	x1 = app.gchr_x[num] + (app.gchr_atr_size_x[num]-1);
	y1 = app.gchr_y[num] + (app.gchr_atr_size_y[num]-1);
	if(vec==0) {
		x1+=siz;
	} else if(vec==1) {
		y0-=siz;
	} else if(vec==2) {
		x0-=siz;
	} else if(vec==3) {
		y1+=siz;
	} else if(vec==4) {
		x1+=siz;y0-=siz;
	} else if(vec==5) {
		x0-=siz;y0-=siz;
	} else if(vec==6) {
		x0-=siz;y1+=siz;
	} else if(vec==7) {
		x1+=siz;y1+=siz;
	} else {
		x0-=siz;y0-=siz;
		x1+=siz;y1+=siz;
	}
	x2 = app.gchr_x[trg];
	y2 = app.gchr_y[trg];
	x3 = app.gchr_x[trg] + (app.gchr_atr_size_x[trg]-1);
	y3 = app.gchr_y[trg] + (app.gchr_atr_size_y[trg]-1);

	// Comparisons are strict, so boxes that only share an edge row or column do not count as
	// overlapping.
	if(x0<x3&&x1>x2&&y0<y3&&y1>y2) {
		return 1;
	} else {
		return 0;
	}
}

}
