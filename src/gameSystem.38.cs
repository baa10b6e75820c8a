public partial class gameSystem
{
		/// <summary>
		/// Moves character num one step toward gchr_object_x/y and reports the result: 0xFF while
		/// still moving, 2 on arrival, and 0 when the player arrives with leftover movement but the
		/// input direction no longer matches. eve == -1 marks a non-event move; only then is the
		/// arrival handling below run. The player's non-event path works in 16.16 fixed point
		/// through ply_fmov_x/y, while every other case steps whole pixels clamped by gspd.
		/// </summary>
		int gctrl_gchr_move_add( GameLib app , int num , int mode , int eve ){
				int ans ;
				short xp , yp ;
				short old_xp , old_yp , sxp , syp ;
				int i , j , gspd , fspd ;
				int	size , mvec , efeg , diffx , diffy , mxp , myp ;
				int addx , addy ;
				int key_opt ;
				int xm , ym , uc , uc2 ;
				int nuruslip , nuruval , dd ;
				int enemy_opt ;
				bool efehit ;
				int mx , my ;
				int ign ;

				xm = ym = dd = 0 ;

				if ( eve == -1 && num == app.plyIdx ){
					player_old_mov = 2 ;
				}

				uc2 = uc = 0 ;
				ign = 0 ;
				size = 0 ;
				mvec = 0 ;
				diffx = diffy = mxp = myp = 0 ;
				ans = 2 ;
				i=j=0 ;
				gspd=app.gchr_spd[num] ;
				if ( eve == -1 ){
						if ( app.plyIdx == num ){
								app.old_speed = gspd ;
						}
						// The sub character reuses the player's last speed (old_speed) only when
						// there is no scroll lock, no character is moving, and the low two bits of
						// that scr_hensu entry are clear. If old_speed is -1, it falls back to
						// half a cell per call; for example, a cel_move_cnt of 6 gives 60/6/2 = 5.
						if ( app.ply_sub_num == num && !Scr_lock_chk(app) && app.move_chr_cnt == 0 && ( app.scr_hensu[1300+98+36] & 3 ) == 0 ){
								if ( app.old_speed != -1 ) {
										gspd = app.old_speed ;
								} else {
										gspd = 60/cel_move_cnt/2 ;
								}
						}
						// A nonzero ply_spd_chg overrides the speed, but only for indices 0 and 1,
						// because that array is indexed by num here.
						if ( num < 2 && app.ply_spd_chg[num] != 0 ){
								gspd = app.ply_spd_chg[num] ;
						}
				}
				// A pushed character with a pending think count spends this call counting down and
				// reports 0xFF without moving.
				if( app.pshChr == num && app.gchr_think_cnt[num] != 0 ){
						app.gchr_think_cnt[num]-- ;
						return 0xFF ;
				}
				// old_xp/old_yp keep the signed distance so the sign can be restored after xp/yp
				// are made absolute and clamped.
				xp = old_xp = (short)(app.gchr_object_x[num] - app.gchr_x[num]) ;
				yp = old_yp = (short)(app.gchr_object_y[num] - app.gchr_y[num]) ;
				if ( xp < 0 ) xp *= -1 ;
				if ( yp < 0 ) yp *= -1 ;
				// mx/my are the target in 16.16 fixed point, and mxp/myp start from the current
				// fixed-point position. The step fspd is ply_fmov_spd if it is set, otherwise gspd
				// shifted into fixed point.
				if ( num == app.plyIdx && eve == -1 ){
						mx = app.gchr_object_x[num]*65536 ;
						my = app.gchr_object_y[num]*65536 ;
						mxp = app.ply_fmov_x[num] ;
						myp = app.ply_fmov_y[num] ;

						if ( app.ply_fmov_spd[num] != 0 ) {
								fspd = app.ply_fmov_spd[num] ;
						} else {
								fspd = gspd*65536 ;
						}

						long lll ;
						diffx = mx - app.ply_fmov_x[num] ;
						diffy = my - app.ply_fmov_y[num] ;
						// When both axes still need to move, the step is scaled by
						// 49152/_KEY_DIR_2 with a floor of 49152, unless a key change or
						// ply_efe_num 3 to 5 with a nonnegative count is active. The product is
						// formed in a long: for example, 5*65536 = 327680 times 49152 is about
						// 1.6e10, which exceeds the int range.
						if ( !( app.chg_key_flg != 0 ||
								( app.ply_efe_num >= 3 && app.ply_efe_num <= 5 ) && ( app.ply_efe_cnt >= 0 ) ) )
						{
							if ( diffx != 0 && diffy != 0 ) {
									lll = fspd ;
									lll *= 49152 ;
									lll /= _KEY_DIR_2 ;
									fspd = (int)lll ;
									if ( fspd < 49152 ) fspd = 49152 ;
									app.ply_buf_chk = 0 ;
							}
						}
						if ( diffx > 0 ) {
								xm = fspd ;
						} else if ( diffx < 0 ) {
								xm = fspd * -1 ;
						}

						if ( diffy > 0 ) {
								ym = fspd ;
						} else if ( diffy < 0 ) {
								ym = fspd * -1 ;
						}

						// ply_fmov takes the full signed step, while mxp/myp below take a step
						// clamped to the remaining distance. If the two later differ, the step
						// overshot the target, and the arrival code reads that as leftover
						// movement.
						app.ply_fmov_x[num] += xm ;
						app.ply_fmov_y[num] += ym ;

						// The magnitude is clamped to fspd and then re-signed, so the position
						// never passes the target. For example, diffx = 100000 with fspd = 327680
						// gives addx = 100000, which lands exactly on mx.
						addx = diffx ;
						addy = diffy ;
						if ( addx < 0 ) addx *= -1 ;
						if ( addy < 0 ) addy *= -1 ;
						if ( addx > fspd ) addx = fspd ;
						if ( addy > fspd ) addy = fspd ;

						if ( diffx < 0 ) addx *= -1 ;
						if ( diffy < 0 ) addy *= -1 ;

						mxp += addx ;
						myp += addy ;

						// The pixel position is the integer part of the fixed-point value.
						app.gchr_x[num] = (short)(mxp/65536) ;
						app.gchr_y[num] = (short)(myp/65536) ;

						// While the player is short of the target, talk_chk mode 3 reads the tile
						// at the new pixel position. A value in (atrWlk[3], atrWlk[5]] with no
						// spike triggers srip_spc_key_set.
						if ( mxp != mx || myp != my ){
								shared_data.sys_window_flg |= KEY_DIR_2 ;
								ans = 0xFF ;
								if ( app.atrWlk[5] > 0 ){
										uc = talk_chk( app , num , app.gchr_x[num] , app.gchr_y[num] , app.ply_fmov_muki[num] , 3 ) ;
										if ( uc > app.atrWlk[3] && uc <= app.atrWlk[5] && !spike_chk(app) ) {
												srip_spc_key_set( app ) ;
										}
								}
						} else {
								// On exact arrival, mode 2 resyncs the fixed-point position to the
								// pixel so no fraction carries over.
								if ( mode == 2 ){
										app.ply_fmov_x[num] = app.gchr_x[num]*65536 ;
										app.ply_fmov_y[num] = app.gchr_y[num]*65536 ;
								}

								if ( app.chg_key_flg != 0 ) {
										app.chg_key_flgw = -1 ;
								}
						}
				} else {
						// In the pixel path each axis is clamped to gspd and re-signed. For
						// example, a distance of -25 with gspd 8 gives 25, then 8, then -8.
						if ( xp > gspd ) xp = (short)gspd ;
						if ( yp > gspd ) yp = (short)gspd ;


						if ( old_xp < 0 ) xp *= -1 ;
						if ( old_yp < 0 ) yp *= -1 ;

						app.gchr_x[num] += xp ;
						app.gchr_y[num] += yp ;
						if ( app.gchr_x[num] != app.gchr_object_x[num] || app.gchr_y[num] != app.gchr_object_y[num] ){
								if ( num == app.ply_sub_num && eve == -1 ) {
										app.old_speed = -1 ;
								}
								ans = 0xFF ;
						}
						// Indices 0 and 1 keep ply_fmov in step with the pixel position, so a
						// later fixed-point move starts from the right place.
						if ( num < 2 ){
								app.ply_fmov_x[num] = app.gchr_x[num]*65536 ;
								app.ply_fmov_y[num] = app.gchr_y[num]*65536 ;
						}
				}


				// Event-driven moves return here, so arrival side effects run only for non-event
				// moves.
				if ( eve != -1 ){
						return ans ;
				}

				if ( ans == 2 ) {
						if ( num == app.ply_sub_num && app.move_masu_flg == 2 ) {
								player_main_sub( app , app.ply_sub_num ) ;
						}
						if ( num == app.plyIdx ){
								app.player_walk_end_flg |= 4 ;
								if ( app.scr_hensu[304] == 0 && !Scr_lock_chk(app) && app.scr_msg_wait == 0 ) {
										app.dmg_yuka_chk = 1 ;
								}

								// Leftover movement means the step overshot the cell. The player
								// may then keep walking into the next cell without stopping, but
								// only if the current input direction equals ply_fmov_muki.
								if ( mxp != app.ply_fmov_x[num] || myp != app.ply_fmov_y[num] ){
										int nex_muki = -1 ;
										if ( ( app.gchr_flg[num] & 1024 ) == 0 ) {


											// The direction comes from live pad input when it is
											// present; otherwise it comes from the queued
											// next-position key. Live input also discards any
											// queued position.
											if ( app.sys_save[KEY_DIR_14] > 1 || ( app.joy & DEF_KEY_MOVE ) != 0 ) {
													nex_muki = key_vect_get(app.joy) ;
													if ( app.ply_next_pos_x != -1 || app.ply_next_pos_y != -1 ) {
															ply_next_pos_init(app) ;
													}
											} else {
													nex_muki = key_vect_get(ply_next_pos_key_get(app)) ;
											}
										}


										// ddd/mmm are the position after the step, and ddd2/mmm2
										// the position before it, each snapped to the cell size
										// 60/cel_move_cnt. Moving positive rounds up and moving
										// negative rounds down. With a cell of 15, a value of 31
										// becomes 45 moving positive and 30 moving negative.
										if ( nex_muki == app.ply_fmov_muki[num] ) {
												int ddd , mmm , ddd2 , mmm2 ;
												bool next_remove ;
												int __xp , __yp ;

												__xp = app.ply_fmov_x[num] ;
												if ( xm != 0 ) {
														__xp += xm ;
														ddd = __xp/65536 ;
												} else {
														ddd = __xp/65536 ;
												}
												ddd2 = app.ply_fmov_x[num]/65536 ;

												if ( diffx > 0 ) {
														ddd = (ddd+(60/cel_move_cnt-1))/(60/cel_move_cnt)*(60/cel_move_cnt) ;
														ddd2 = (ddd2+(60/cel_move_cnt-1))/(60/cel_move_cnt)*(60/cel_move_cnt) ;
												} else if ( diffx < 0 ) {
														ddd = ddd/(60/cel_move_cnt)*(60/cel_move_cnt) ;
														ddd2 = ddd2/(60/cel_move_cnt)*(60/cel_move_cnt) ;
												}

												__yp = app.ply_fmov_y[num] ;
												if ( ym != 0 ) {
														__yp += ym ;
														mmm = __yp/65536 ;
												} else {
														mmm = __yp/65536 ;
												}
												mmm2 = app.ply_fmov_y[num]/65536 ;

												if ( diffy > 0 ) {
														mmm = (mmm+(60/cel_move_cnt-1))/(60/cel_move_cnt)*(60/cel_move_cnt) ;
														mmm2 = (mmm2+(60/cel_move_cnt-1))/(60/cel_move_cnt)*(60/cel_move_cnt) ;
												} else if ( diffy < 0 ) {
														mmm = mmm/(60/cel_move_cnt)*(60/cel_move_cnt) ;
														mmm2 = mmm2/(60/cel_move_cnt)*(60/cel_move_cnt) ;
												}


												// Continuing is refused when a character at the next
												// cell has move type KEY_DIR_2 or starts an event,
												// when map_fal_chk fires, or when talk_chk mode 99
												// returns a tile value of at most atrWlk[3].
												next_remove = false ;

												uc = talk_chk ( app , num , (short)ddd , (short)mmm , (sbyte)nex_muki , 0 ) ;
												if ( uc != -1 ) {
														if ( app.gchr_move_type[uc] == KEY_DIR_2 ) {
																next_remove = true ;
														} else {
																next_remove = Scr_event_go_chk_sub ( app , (short)uc , 1 ) ;
														}
												}
												if ( !next_remove ) {
														if ( map_fal_chk(app,num) != 0 ) {
																next_remove = true ;
														} else {
																uc = talk_chk( app , num , (short)ddd , (short)mmm , (sbyte)nex_muki , 99 ) ;
																if ( uc >= 0 ) {
																		if ( app.atrWlk[3] > 0 &&
																				uc <= app.atrWlk[3] ) {
																				next_remove = true ;
																		}
																}
														}
												}
												if ( !next_remove ) {
														// When ply_fmov_muki has bit 4 set, a passing first
														// check is repeated at the grid-snapped offset from
														// nuru_chk_tbl row 0. A blocked result there is
														// turned into 0x2000 so that the test below fails.
														uc2 = mov_hit_chk( app , num , (short)ddd , (short)mmm , app.ply_fmov_muki[num] , 0 ) ;
														if ( ( app.ply_fmov_muki[num] & 4 ) != 0 &&
																uc2 < app.atrWlk[1] && ( uc2 & 0x2000 ) == 0 ) {
																sbyte nuru_type ;
																int nx , ny ;
																nuru_type = app.ply_fmov_muki[num] ;
																nx = ( app.gchr_x[num] + nuru_chk_tbl[nuru_type][0][0] ) /
																		(60/cel_move_cnt)*(60/cel_move_cnt) ;
																ny = ( app.gchr_y[num] + nuru_chk_tbl[nuru_type][0][1] ) /
																		(60/cel_move_cnt)*(60/cel_move_cnt) ;
																uc2 = mov_hit_chk( app , num , (short)nx , (short)ny ,
																	nuru_type , 0 ) ;
																if ( uc2 >= app.atrWlk[1] ) {
																		uc2 = 0x2000 ;
																}
														}
														// The walk continues only under scroll lock, or when
														// no skill button, no old_select_out_flg and no
														// player-1 trigger bits are active. In that case the
														// pixel position is resynced, the target moves to
														// the next cell, and bit 4 of player_walk_end_flg is
														// taken back.
														if ( uc2 < app.atrWlk[1] && ( uc2 & 0x2000 ) == 0 ) {
																if ( Scr_lock_chk( app ) || ( app.ply_nor_skill_button == 0 && old_select_out_flg == 0 &&
																	!( app.plyIdx == 1 && ( app.joyTrg & 0x0C000000 ) != 0 ) ) )
																{
																		app.gchr_x[num] = (short)(app.ply_fmov_x[num]/65536) ;
																		app.gchr_y[num] = (short)(app.ply_fmov_y[num]/65536) ;
																		app.gchr_object_x[num] = (short)ddd2 ;
																		app.gchr_object_y[num] = (short)mmm2 ;
																		app.player_walk_end_flg &= (~4 );

																		shared_data.sys_window_flg |= KEY_DIR_2 ;
																		ans = 0xFF ;
																		if ( app.atrWlk[5] > 0 ){
																				uc = talk_chk( app , num , (short)ddd , (short)mmm , app.ply_fmov_muki[num] , 3 ) ;
																				if ( uc > app.atrWlk[3] && uc <= app.atrWlk[5] && !spike_chk(app) ) {
																						srip_spc_key_set( app ) ;
																				}
																		}
																		boots_ctrl( app ) ;
																}
														}
											} else {
													// ans 0 is not 255, so the stop handling below still
													// snaps the player to the pixel grid.
													ans = 0 ;
											}
										}
								}

								// When stopping, the fraction is dropped. Mode 1 also runs the
								// tile check and boots_ctrl at the final position.
								if ( ans != 255 ) {
										app.ply_fmov_x[num] = app.gchr_x[num]*65536 ;
										app.ply_fmov_y[num] = app.gchr_y[num]*65536 ;
										if ( mode == 1 ){
												if ( app.atrWlk[5] > 0 ){
														uc = talk_chk( app , num , app.gchr_x[num] , app.gchr_y[num] , app.ply_fmov_muki[num] , 3 ) ;
														if ( uc > app.atrWlk[3] && uc <= app.atrWlk[5] && !spike_chk(app) ) {
																srip_spc_key_set( app ) ;
														}
												}
												boots_ctrl( app ) ;
										}
								}
						} else if ( app.gchr_char_type[num] == 4 && ( app.gchr_flg[num] & 33554432 /*0x02000000*/ ) != 0 ) {
								uc = hit_chk( app , app.gchr_x[num] , app.gchr_y[num] , 0 , 0 ) ;
								if ( uc >= app.atrWlk[5] ) {
										app.gchr_move_type[num] = 1 ;
										app.gchr_hp[num] = 0 ;
										app.gchr_flg[num] &= ~33554561 /*0x02000081*/ ;
								}
						}
				}

				// When both bits 2 and 128 of that scr_hensu entry are set, the player's moving
				// speed and direction are copied to chr_ind_spd/chr_ind_muki.
				if ( ans == 255 && num == app.plyIdx &&
						( app.scr_hensu[1300+98+36] & ( 2 | 128 ) ) == ( 2 | 128 ) )
				{
						app.chr_ind_spd = gspd ;
						app.chr_ind_muki = app.ply_fmov_muki[num] ;
				}

				if ( app.gchr_move_type[num] == 0 && num == app.plyIdx ) {
						ply_buf_update( app ) ;
						app.ply_buf_chk = 0 ;
				}
				return ans ;
		}

		/// <summary>
		/// Returns 0, 1 or 2 by walking the rows of nuru_chk_tbl[vec]. A normal row holds an x
		/// offset, a y offset and a vec value; a row whose x is -1 is a marker. The loop ends only
		/// through a return or a break on a marker, so each row list must end with one. Probe
		/// results are left in app.nuru_xw, nuru_yw and nuru_vec.
		/// </summary>
		int chr_nuru_move_chk( GameLib app , int num , int vec , int speed ){
				int ign , i , j ;
				int sx , sy , sm , nxw , nyw ;
				int nuru_mode ;
				int nuru_sp_chk ;

				if ( app.sys_save[KEY_DIR_14] == 0 && app.ply_next_pos_x != -1 || app.gchr_char_type[num] != 0 ||
						( app.gchr_flg[num] & SYS_KEY_BUTTON_MOVE_END ) != 0 || app.worpWalkOld > 0 )
				{
						return 0 ;
				}
				if ( app.gchr_char_type[num] == 0 ) {
						if ( app.ply_fal_flg >= 2 || ( app.scr_hensu[1300+98+36] & 128 ) != 0 ) {
								return 0 ;
						}
				}
				if ( ( app.gchr_flg[num] & 262144 ) != 0 ) {
						return 0 ;
				}

				nuru_mode = 0 ;
				app.nuru_vec = 0 ;
				nuru_sp_chk = 0 ;
				// Faster movers start at row 0 and slower ones start at row 2, where the land and
				// character tests apply.
				if ( speed > 60/cel_move_cnt ) {
					ign = 0 ;
				} else {
					ign = 2 ;
				}
				for( ; ; ) {
					if ( nuru_sp_chk == 0 ) {
						// The probe point is snapped down to the cell grid. For rows after the
						// first, it is shifted one cell along gchr_move_muki when that value is 3
						// or less.
						nxw = app.nuru_xw = (short)( ( app.gchr_x[num] + nuru_chk_tbl[vec][ign][0] ) /(60/cel_move_cnt)*(60/cel_move_cnt) ) ;
						nyw = app.nuru_yw = (short)( ( app.gchr_y[num] + nuru_chk_tbl[vec][ign][1] ) /(60/cel_move_cnt)*(60/cel_move_cnt) ) ;
						app.nuru_vec = nuru_chk_tbl[vec][ign][2] ;
						if ( ign > 0 ) {
								if ( app.gchr_move_muki[num] <= 3 ) {
										nxw = muki_pos_get( app , 0 , app.nuru_xw , app.gchr_move_muki[num] , 60/cel_move_cnt ) ;
										nyw = muki_pos_get( app , 1 , app.nuru_yw , app.gchr_move_muki[num] , 60/cel_move_cnt ) ;
								}

								// Where the land ahead is passable, a character box there decides
								// the result. No box and no ex-worp hit returns 0; a type-4
								// character or a set scr_flg returns 0. Image 1 returns 2 only for
								// a player facing a type-1 character that passes char_atr_chk. Any
								// other image clears the result so the scan goes on.
								if ( land_hit_chk( app, num , nxw , nyw ) != 0 ) {
										nuru_sp_chk = squ_hit_chk( app , num , nxw , nyw , 0 ) ;
										if ( nuru_sp_chk == -1 && gctrl_ex_worp_hit_chk( app , num ,
												(short)nxw , (short)nyw ) == 0 )
										{
												return 0 ;
										}
										if ( nuru_sp_chk >= 0 ) {
												if ( app.gchr_char_type[nuru_sp_chk] == 4 || app.scr_flg[KEY_DIR_1] != 0 ) {
														return 0 ;
												}
												sbyte gfg ;
												gfg = app.gchr_image_num[nuru_sp_chk] ;
												if ( gfg != 1 ) {
												} else {
														if ( app.gchr_char_type[num] == 0 && app.gchr_char_type[nuru_sp_chk] == 1 &&
																char_atr_chk( app , app.plyIdx , app.nuru_vec , nuru_sp_chk ) )
														{
																return 2 ;
														}
														return 0 ;
												}
												nuru_sp_chk = 0 ;
										}
								}
						}
					}
					ign++ ;

					// At a marker, y == -2 runs mov_hit_chk at the stored probe point. A blocked
					// result skips the marker; otherwise the result is 1. Any other y gives 1 if a
					// probe left a negative result, and ends with 0 when y is -1.
					if ( nuru_chk_tbl[vec][ign][0] == -1 ){
						if ( nuru_chk_tbl[vec][ign][1] == -2 ){
							if ( nuru_sp_chk == 0 ) {
								nuru_sp_chk = mov_hit_chk( app , num , app.nuru_xw , app.nuru_yw , (sbyte)(vec&3) , 0 ) ;
							}
							if ( nuru_sp_chk < 0 || nuru_sp_chk >= app.atrWlk[1] || ( nuru_sp_chk & 0x2000 ) != 0 ) {
									ign++ ;
									nuru_sp_chk = 0 ;
							} else {
									nuru_mode = 1 ;
									break ;
							}
						} else {
							if ( nuru_sp_chk < 0 ){
								nuru_mode = 1 ;
								break ;
							}
							if ( nuru_chk_tbl[vec][ign][1] == -1 ){
								break ;
							}
							ign++ ;
							nuru_sp_chk = 0 ;
						}
					}
				}
				return nuru_mode ;
		}

		/// <summary>
		/// Finds an event character whose box overlaps num's box placed at (x, y), scanning from
		/// the highest index down. Own box is trimmed by one pixel per side: size 60 at x = 120
		/// spans 121 to 178. num, ply_act_num, ply_sub_num, off-screen or dead characters, and
		/// KEY_DIR_18-flagged ones are skipped.
		/// </summary>
		int squ_hit_chk( GameLib app , int num , int x , int y , int mod ) {
				int i , j , ex , ey , cx , cy , cw , ch , tmp , ecx , ecy , check_sp ;
				int sout = -1 ;
				cx = x + ( app.gchr_atr_size_x[num] - 2 ) ;
				cy = y + ( app.gchr_atr_size_y[num] - 2 ) ;
				x += 1 ;
				y += 1 ;
				check_sp = 0 ;
				if ( num == app.plyIdx && ( app.scr_hensu[1300+98+36] & KEY_DIR_SC_UP ) != 0 ) {
						check_sp = 1 ;
				}
				app.squ_hit_cnt = 0 ;
				for( i = app.eveChrCnt-1 ; i >= 0 ; i-- ){
						if ( i == num || i == app.ply_act_num || i == app.ply_sub_num ) continue ;
							ecx = cx ;
							ecy = cy ;
							if ( !chk_scr_area( app , i , app.gchr_x[i] , app.gchr_y[i] , 0 , 0 ) || !gchr_chk_life( app, i ) ) {
							} else if ( ( app.gchr_flg[i] & KEY_DIR_18 ) != 0 ) {
							} else if ( mod == 0 && ( app.gchr_char_type[i] == 2 || app.gchr_char_type[i] == 9 ||
									app.gchr_char_type[i] == 11 || app.gchr_char_type[i] == KEY_DIR_SC_UP ) )
							{
							} else {
									ex = app.gchr_x[i] ;
									ey = app.gchr_y[i] ;
									if ( app.gchr_char_type[i] == 2 || app.gchr_char_type[i] == 9 ||
											app.gchr_char_type[i] == 11 || app.gchr_char_type[i] == KEY_DIR_SC_UP )
									{
										cw = ch = 59 ;
									} else {
										cw = app.gchr_atr_size_x[i]-1 ;
										ch = app.gchr_atr_size_y[i]-1 ;
									}
									ex += cw ;
									ey += ch ;
									if ( x <= ex && ecx >= app.gchr_x[i] && y <= ey && ecy >= app.gchr_y[i] ) {
											// In mod 2 every overlap is counted in squ_hit_cnt,
											// and the first one found (the highest index) is kept.
											// Other modes stop at the first overlap.
											if ( mod == 2 ) {
													if ( app.squ_hit_cnt == 0 ) {
															sout = i ;
													}
													app.squ_hit_cnt++ ;
											} else {
													break ;
											}
									}
							}
				}
				if ( mod == 2 ) {
						i = sout ;
				}
				// A scan with no overlap ends with i at -1, so -1 means nothing was hit.
				return i ;
		}

		/// <summary>
		/// Tests the four corners of num's box at (x, y), in the order that move_point_tbl2 gives
		/// for facing gchr_muki&amp;3. Corner code 1 adds width, 2 adds height and 3 adds both.
		/// Tiles are pixel/60. Returns 1 only when all four corners pass and no stair tile was
		/// seen, and 0 otherwise.
		/// </summary>
		int land_hit_chk( GameLib app , int num , int x , int y ) {
				int i , j , aaa , bbb , xtmp , ytmp , x1 , y1 , hit , hit2 , hit3 ;
				int w_esc ;
				int lx , ly , t_cw , t_ch , t_size , t_vec , spuh ;
				w_esc = 0 ;
				lx = app.gchr_atr_size_x[num] - 1 ;
				ly = app.gchr_atr_size_y[num] - 1 ;
				t_vec = app.gchr_muki[num]&3 ;
				i = 0 ;
				for( ; i < 4 ; i++ ) {
					xtmp = x ;
					ytmp = y ;
					x1 = app.gchr_x[num] ;
					y1 = app.gchr_y[num] ;
					switch( move_point_tbl2[t_vec][i] ) {
						case 1 :
							xtmp += lx ;
							x1 += lx ;
						break ;
						case 2 :
							ytmp += ly ;
							y1 += ly ;
						break ;
						case 3 :
							xtmp += lx ;
							ytmp += ly ;
							x1 += lx ;
							y1 += ly ;
						break ;
					}
					aaa = xtmp/60 ;
					bbb = ytmp/60 ;
					// Negative or off-map corners count as a full block.
					if ( xtmp < 0 || ytmp < 0 || map_over_chk( app , num , aaa , bbb ) ) {
						hit = app.atrWlk[1] ;
						break ;
					}

					hit = map_hit_get( app , num , aaa , bbb ) ;
					hit2 = app.map_dat_height[aaa][bbb]&0x0F ;
					hit3 = map_hit_get( app , num , x1/60 , y1/60 ) ;
					// When both the corner's current tile and its target tile are at least
					// atrWlk[KEY_DIR_9], a change in the low height nibble from the character's
					// stored corner height blocks movement.
					if ( hit3 >= app.atrWlk[KEY_DIR_9] && hit >= app.atrWlk[KEY_DIR_9] && hit2 != app.gchr_height[num][move_point_tbl2[t_vec][i]] ) {
						hit = app.atrWlk[1] ;
						break ;
					}
					// Low-height tiles above atrWlk[KEY_DIR_8] are partial shapes. Bands up to
					// atrWlk[11], atrWlk[KEY_DIR_1] and atrWlk[KEY_DIR_5] go to hedge, L and block
					// shape tests, and a negative result makes the corner passable.
					if ( hit > app.atrWlk[KEY_DIR_8] && hit2 < KEY_DIR_1 ) {
							if ( hit <= app.atrWlk[11] ) {
									if ( hedge_hit_chk( app , hit , move_point_tbl2[t_vec][i] , x1 , y1 , xtmp , ytmp , aaa , bbb ) < 0 ) {
											hit = 0 ;
									}
							} else if ( hit <= app.atrWlk[KEY_DIR_1] ) {
									if ( L_hit_chk( app , hit , move_point_tbl2[t_vec][i] , x1 , y1 , xtmp , ytmp , aaa , bbb ) < 0 ) {
											hit = 0 ;
									}
							} else if ( hit <= app.atrWlk[KEY_DIR_5] ) {
									if ( blk_hit_chk( app , hit , move_point_tbl2[t_vec][i] , x , y , lx , ly , aaa , bbb ) < 0 ) {
											hit = 0 ;
									}
							}
					} else if ( hit2 >= KEY_DIR_1 && toti_kaidan_chk( app , hit ) ) {
							w_esc = 1 ;
					}
					if ( hit >= app.atrWlk[1] ) {
							break ;
					}
				}
				if ( i == 4 ) {
						if ( w_esc != 0 ) {
								return 0 ;
						}
						return 1 ;
				}
				return 0 ;
		}

		/// <summary>
		/// Returns 1 when the cell one full tile (60 pixels) ahead in gchr_muki has passable land
		/// and no character box.
		/// </summary>
		int presence_chk( GameLib app , int num ) {
			int xw , yw , hityn ;
			hityn = 0 ;
			xw = muki_pos_get( app , 0 , app.gchr_x[num] , app.gchr_muki[num] , 60 ) ;
			yw = muki_pos_get( app , 1 , app.gchr_y[num] , app.gchr_muki[num] , 60 ) ;
			if ( land_hit_chk( app , num , xw , yw ) != 0 && squ_hit_chk( app , num , xw , yw , 0 ) < 0 ) {
				hityn = 1 ;
			}
			return hityn ;
		}

		/// <summary>
		/// Clamps a signed distance to ±spd while keeping its sign. For example, pos -25 with spd 8
		/// gives -8.
		/// </summary>
		int ply_mov_add_get( GameLib app , int pos , int spd ) {
				int cnt , p ;
				cnt = p = pos ;
				if ( cnt < 0 ) cnt *= -1 ;
				if ( cnt > spd ) cnt = spd ;
				if ( p < 0 ) cnt *= -1 ;
				return cnt ;
		}

		/// <summary>
		/// Only acts for characters with flag bit 1. hp is stored in slot 1452+hhh when the
		/// scr_hensu[269+pidx] value is 0 or 1. For the sub character, and only while bit 2 of that
		/// scr_hensu entry is set, its position also goes to 1448/1450+pidx and ply_sub_mov_flg is
		/// cleared.
		/// </summary>
		void ply_status_set( GameLib app , int pidx , int mode ) {
				int hhh ;
				hhh = app.scr_hensu[269+pidx] ;
				if ( ( app.gchr_flg[pidx] & 1 ) != 0 ) {
						if ( hhh >= 0 && hhh < 2 ) {
								app.scr_hensu[1452+hhh] = app.gchr_hp[pidx] ;
						}
						if ( pidx == app.ply_sub_num && ( app.scr_hensu[1300+98+36] & 2 ) != 0 ) {
								app.scr_hensu[1448+pidx] = app.gchr_x[pidx] ;
								app.scr_hensu[1450+pidx] = app.gchr_y[pidx] ;
								app.ply_sub_mov_flg = 0 ;
						}
				}
		}

		int gchr_shadow_disp( GameLib app , int num , int ChrX , int ChrY ){
				int ans ;

				ans = 1 ;

				return ans ;
		}

		void ply_buf_update( GameLib app ){
		}

		void ply_buf_chg( GameLib app , int x , int y , int mod ){
				return ;
		}

		/// <summary>
		/// Picks the action available to num. It returns -1 for none, 2 to take up partner 1, 3 for
		/// another non-player character, 4 in place of 2 or 3 while the player faces direction 1, 5
		/// for a successful throw, and 100 when carrying but no throw fits. sx is computed but not
		/// read here.
		/// </summary>
		int ply_act_chk( GameLib app , int num ) {
				int ans , key_opt , uc , uc2 ;
				int sx , sy ;

				ans = -1 ;
				if ( num < 2 ) {
						sx = ( num+1 )*2 ;
				} else {
						sx = 0 ;
				}

				// The pick-up choices apply only when the carry bit KEY_DIR_SC_UP is clear,
				// ply_fal_flg is not 2, and plyIdx is 0.
				if ( ( app.scr_hensu[1300+98+36] & KEY_DIR_SC_UP ) == 0 && app.ply_fal_flg != 2 ) {
						if ( app.plyIdx == 0 ) {
								if ( num == 1 ) {
										key_opt = sub_deg_get ( app , app.gchr_x[app.plyIdx] , app.gchr_y[app.plyIdx] ,
												app.gchr_x[num] , app.gchr_y[num] ) ;
										// The angle from sub_deg_get is turned into a facing
										// value. When the partner is within 68 by chr_dis_get and
										// less than 60 pixels apart horizontally, bit 2 is cleared
										// and the player is turned toward it.
										uc2 = ( ( key_opt / KEY_DIR_31 + 1 ) & 7 )/2 ;
										if ( chr_dis_get( app , app.plyIdx , num , 1 ) <= 68 ) {
												uc = app.gchr_x[app.plyIdx] + KEY_DIR_16 - ( app.gchr_x[num] + KEY_DIR_16 ) ;
												if ( uc < 0 ) uc *= -1 ;
												if ( uc < 60 ) {
														app.scr_hensu[1300+98+36] &= ~2 ;
														ans = 2 ;
														app.gchr_muki[app.plyIdx] =
														app.gchr_move_muki[app.plyIdx] =
														app.ply_fmov_muki[app.plyIdx] = (sbyte)uc2 ;
												}
										}
								} else if ( app.gchr_char_type[num] != 0 ) {
										ans = 3 ;
								}
								if ( app.gchr_muki[app.plyIdx] == 1 ) {
										if ( ans == 2 || ans == 3 ) {
												ans = 4 ;
										}
								}
						}
				} else if ( ( app.scr_hensu[1300+98+36] & KEY_DIR_SC_UP ) != 0 ) {
						ply_status_init( app ) ;
						// The throw is tried three ways: first at the range given by
						// ply_act_kyori_tbl for weight%10, then with a one-cell offset for
						// ply_act_num of 2 or more, and last at range 0 for the sub character or
						// the bomb. On success, bits 4, 8 and 1024 (1036) are cleared.
						ans = chr_throw_chk( app , app.ply_act_num , ply_act_kyori_tbl[app.gchr_weight[app.ply_act_num]%10] , 0 ) ;
						if ( ans <= 0 ) {
								if ( app.ply_act_num >= 2 ) {
										ans = chr_throw_chk( app , app.ply_act_num , ply_act_kyori_tbl[app.gchr_weight[app.ply_act_num]%10] , -(60/cel_move_cnt) ) ;
								}
								if ( ans <= 0 ) {
										if ( app.ply_act_num == app.ply_sub_num || ( app.bomb_chr_idx != -1 && app.ply_act_num == app.bomb_chr_idx ) ) {
												ans = chr_throw_chk( app , app.ply_act_num , 0 , 0 ) ;
										}
								}
						}
						if ( ans > 0 ) {
								ans = 5 ;
								app.scr_hensu[1300+98+36] &= ~1036 ;
						} else {
								ans = 100 ;
						}
				}
		return ans ;
		}

		/// <summary>
		/// Starts action act for character num. sx chooses its pair of slots in
		/// ply_act_mov_pos/ply_act_mov_sub: num 0 uses 2 and 3, num 1 uses 4 and 5, and others use
		/// 0 and 1. It returns early for act 10 on the sub character while bit 4 is set, and for
		/// the player at 0 hp. The key wait grows by 4 on each call, even on those early returns.
		/// </summary>
		void ply_act_init( GameLib app , int num , int act ) {
				shared_data.syswindow_key_on_wait += 4 ;
				int sx , sy , key_opt , uc ;
				short tdeg ;
				int spd ;
				if ( num < 2 ) {
						if ( act == 10 && num == app.ply_sub_num && ( app.scr_hensu[1300+98+36] & 4 ) != 0 ) return ;
						sx = ( num+1 )*2 ;
						if ( num == app.plyIdx && app.gchr_hp[num] == 0 ) {
							return ;
						}
				} else {
						sx = 0 ;
				}
				app.ply_act_time_out = 0 ;
				// Act 4 sets the target y a quarter of num's height above the player's object
				// position.
				if( act == 4 ){
						app.ply_act_flg	= (sbyte)act ;
						app.ply_act_num = num ;
						app.gchr_flg[num] |= USER_KEY_BUTTON_MAX ;
						app.ply_act_mov_pos[sx+1] = (short)(app.gchr_object_y[app.plyIdx] - (app.gchr_atr_size_y[num]/4)) ;
				} else if( act == 2 || act == 3 ){
						if ( ( app.scr_hensu[1300+98+36] & KEY_DIR_SC_UP ) == 0 ) {
								app.ply_act_flg	= (sbyte)act ;
								app.ply_act_num = num ;
								if ( act == 2 ) {
										app.scr_hensu[1300+98+36] |= 4 ;
								} else {
										app.scr_hensu[1300+98+36] |= 8 ;
								}
								int bx , by ;
								bx = app.gchr_object_x[num] + ( app.gchr_atr_size_x[num]/2 ) ;
								by = app.gchr_object_y[num] + ( app.gchr_atr_size_y[num]-1 ) ;
								app.ply_act_mov_pos[sx] = (short)(app.gchr_object_x[app.plyIdx] + ( app.gchr_atr_size_x[app.plyIdx]/2 )) ;
								app.ply_act_mov_pos[sx+1] = (short)(app.gchr_object_y[app.plyIdx] + 8 ) ;
								tdeg = sub_deg_get( app , bx , by , app.ply_act_mov_pos[sx] , app.ply_act_mov_pos[sx+1] ) ;
								spd = 10 ;
								chr_spd_set( app , num , tdeg , spd * KEY_DIR_18 ) ;
								app.ply_fmov_muki[app.plyIdx] = app.gchr_muki[app.plyIdx] ;
								app.ply_fmov_muki[app.ply_sub_num] = app.gchr_muki[app.ply_sub_num] ;
						}
				} else if ( act == 5 || act == 10 ){
						if ( shared_data.syswindow_key_on_wait < KEY_DIR_8 ) shared_data.syswindow_key_on_wait = KEY_DIR_8 ;
						snd_req_sub( app , KEY_DIR_12 , 1 ) ;
						key_opt = app.gchr_muki[app.plyIdx] ;
						app.throw_ofs = 0 ;
						// For an odd facing, flag 6 sets a target above the player. Facing 1 rises
						// one tile plus two cells with act 10, a short single cell when the sub
						// character is within 8 pixels of its slot, and otherwise KEY_ALL_WORK_IDX
						// plus a cell. Facing 3 rises one cell.
						if ( ( key_opt & 1 ) == 1 ) {
								app.ply_act_flg = 6 ;
								if ( key_opt == 1 ) {
										if ( act == 10 ) {
												app.ply_act_mov_sub[sx+1] = (short)(app.gchr_y[app.plyIdx] - 60 - 60/cel_move_cnt*2) ;
												app.ply_act_mov_sub[sx] = app.gchr_x[app.plyIdx] ;
												app.gchr_spd_y[num] = -10 ;
										} else if ( num == app.ply_sub_num ) {
												int xxxx = app.ply_act_mov_pos[(num+1)*2] - app.gchr_x[app.plyIdx] ;
												int yyyy = app.ply_act_mov_pos[(num+1)*2+1] - app.gchr_y[app.plyIdx] ;
												if ( xxxx < 0 ) xxxx *= -1 ;
												if ( yyyy < 0 ) yyyy *= -1 ;
												if ( xxxx > 8 || yyyy > 8 ) {
														app.ply_act_mov_sub[sx+1] = (short)(app.gchr_y[app.plyIdx] - KEY_ALL_WORK_IDX - 60/cel_move_cnt) ;
														app.ply_act_mov_sub[sx] = app.gchr_x[app.plyIdx] ;
														app.gchr_spd_y[num] = -10 ;
												} else {
														app.ply_act_mov_sub[sx] = app.gchr_x[app.plyIdx] ;
														app.ply_act_mov_sub[sx+1] = (short)(app.gchr_y[app.plyIdx] - 60/cel_move_cnt) ;
														app.gchr_spd_y[num] = -5 ;
												}
										} else {
												app.ply_act_mov_sub[sx+1] = (short)(app.gchr_y[app.plyIdx] - KEY_ALL_WORK_IDX - 60/cel_move_cnt) ;
												app.ply_act_mov_sub[sx] = app.gchr_x[app.plyIdx] ;
												app.gchr_spd_y[num] = -10 ;
										}
								} else if ( key_opt == 3 ) {
										app.ply_act_mov_sub[sx] = app.gchr_x[app.plyIdx] ;
										app.ply_act_mov_sub[sx+1] = (short)(app.gchr_y[app.plyIdx] - 60/cel_move_cnt) ;
										app.gchr_spd_y[num] = -5 ;
								}
						} else {
								app.throw_ofs = app.gchr_y[app.plyIdx]-app.gchr_y[num] ;
								app.ply_act_flg = 7 ;
								app.ply_act_ach_cnt = 0 ;
								if ( num == app.plyIdx ) {
										app.ply_act_ach_max = 4 ;
								} else {
										uc = app.gchr_x[num]-app.ply_act_mov_pos[sx] ;
										if ( uc < 0 ) uc *= -1 ;
										uc /= 60 ;
										app.ply_act_ach_max = 5 ;
										if ( uc >= 4 ) {
												app.ply_act_ach_max = 7 ;
										} else if ( uc >= 3 ) {
												app.ply_act_ach_max = 6 ;
										}
								}
								app.gchr_spd_x[num] = (short)((app.ply_act_mov_pos[sx]-app.gchr_object_x[app.plyIdx])/app.ply_act_ach_max) ;
						}
				} else if ( act == 9 ) {
						app.ply_act_flg = (sbyte)act ;
				} else if( act == 8 ){
						// Act 8 sets bit 2 and stores (scr_hensu[299]&63)<<2 | scr_hensu[300] for
						// both player and sub. For example, 5 and 2 give 22. It also saves the sub
						// character's hp and object position.
						int sub ;
						sub = app.scr_hensu[269+app.ply_sub_num] ;
						app.scr_hensu[1300+98+36] |= 2 ;
						app.scr_hensu[1464+app.plyIdx] = (short)((app.scr_hensu[299]&63)<<2|app.scr_hensu[300]) ;
						app.scr_hensu[1464+app.ply_sub_num] = app.scr_hensu[1464+app.plyIdx] ;
						if ( sub >= 0 && sub < 2 ) {
							app.scr_hensu[1452+sub] = app.gchr_hp[app.ply_sub_num] ;
						}
						app.scr_hensu[1448+app.ply_sub_num] = app.gchr_object_x[app.ply_sub_num] ;
						app.scr_hensu[1450+app.ply_sub_num] = app.gchr_object_y[app.ply_sub_num] ;
				} else if( act >= 11 && act <= KEY_DIR_SC_DN ){
						if ( num != app.ply_act_num || app.ply_act_flg != act ) {
								shared_data.sys_key_req_wait = KEY_DIR_1 ;
								if ( num < 2 && app.ply_act_flg == 11 ) {
										if ( num != app.ply_act_num ) {
												app.scr_hensu[1300+98+36] |= 4096 ;
										}
								} else {
										snd_req_sub( app , KEY_DIR_8 , 1 ) ;
								}

								app.ply_act_mov_pos[sx] = app.chr_eve_pos_x ;
								app.ply_act_mov_pos[sx+1] = app.chr_eve_pos_y ;
								// A character other than the active one joining act 11 uses its
								// own fall point, which also replaces chr_eve_pos.
								if ( num < 2 && app.ply_act_flg == 11 && num != app.ply_act_num ) {
										app.chr_eve_pos_x = app.ply_act_mov_pos[sx] = app.chr_eve_pos_fall_x[num] ;
										app.chr_eve_pos_y = app.ply_act_mov_pos[sx+1] = app.chr_eve_pos_fall_y[num] ;
								}
								app.ply_act_flg = (sbyte)act ;
								// The zoom and fall-line values are reset before the move.
								tdeg = sub_deg_get( app , app.gchr_x[num] , app.gchr_y[num] , app.chr_eve_pos_x , app.chr_eve_pos_y ) ;
								chr_spd_set( app , num , tdeg , 60/cel_move_cnt * KEY_DIR_18 ) ;
								app.draw_chr_zoom = 100 ;
								app.draw_chr_zoom_fall[0] = app.draw_chr_zoom_fall[1] = 100 ;
								app.draw_fall_line = 0 ;
								app.draw_fall_line_fall[0] = app.draw_fall_line_fall[1] = 0 ;
								app.chr_eve_fal_siz = -1 ;
								app.inhala_dis = 100 ;
								// Bit 4096 was set above for another character joining act 11.
								// Without it, num becomes the active character, and the previous
								// one is kept in old_ply_act_num while bit 8 is set.
								if ( ( app.scr_hensu[1300+98+36] & 4096 ) == 0 ) {
										if ( ( app.scr_hensu[1300+98+36] & 8 ) != 0 ) {
												app.old_ply_act_num = app.ply_act_num ;
										} else {
												app.old_ply_act_num = -1 ;
										}
										app.ply_act_num = num ;
										app.scr_hensu[1300+98+36] |= KEY_DIR_18 ;
								} else if ( num != app.plyIdx ) {
										app.ply_act_num = num ;
								} else {
										app.scr_hensu[1300+98+36] |= KEY_DIR_18 ;
								}
						}
				}
		}
}
