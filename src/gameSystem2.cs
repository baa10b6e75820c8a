/*
 * Draws the map's field characters and their speech balloons, and advances their animation
 * counters. gchr_disp turns one character's world position, scroll, offsets and fixed-point height
 * into screen coordinates. It picks a pattern through chr_pat_get, then draws through
 * gchr_draw_chr, which sends the request to draw_chr or draw_chr_alpha. Callers pass flip,
 * rotation, blend and half-scale choices through the shared app.trans_mode,
 * shared_data.sprite_hanten_flg, shared_data.alpha_mode and chr_draw_scale_half_flg, so these are
 * set before a draw call and cleared after it. fukidasi_ctrl ages balloon slots, and fukidasi_draw
 * renders a balloon per character from check_up_ptn.
 */
using UnityEngine;


public partial class gameSystem
{
	/// <summary>
	/// Draws one pattern with alpha, optional shadow, flip and rotation through SprReqSub;
	/// gchr_draw_chr calls it when alpha or rgb_alpha is below 100 or a blend pass is active.
	/// </summary>
	void draw_chr_alpha(gameSystem.GameLib app, int idx, int x, int y, short pat, int alpha, int rgb_alpha, int kage, int kage_ofy) {
		int wy, wd, dx, dy;
		int[] pt = new int[4];
		int up, uv, uaa, uab, x1, y1, x2, y2, kx, l, fp;
		
		int s_scale = 100;
		
		// Each pattern is a six-short record in chr_ptn: source x, source y, width, height, then
		// the anchor dx, dy subtracted from the draw point; pattern 3 reads entries 18 to 23.
		pat *= 6;
		wy = this.chr_ptn[pat + 3];
		dx = this.chr_ptn[pat + 4];
		dy = this.chr_ptn[pat + 5];
		wd = this.chr_ptn[pat + 2];
		x1 = -screen_ofx;
		x2 = app.scr_put_dot_size_x;
		// When the layer is zoomed, the culling span is widened by half a screen on each side so
		// sprites near the edge are not dropped.
		if(layer_zoom[1]!=1 || zoom_normal_flg!=0) {
			x1 = -screen_ofx - screen_width/2;
			x2 = app.scr_put_dot_size_x + screen_width/2;
		}
		
		// Culls on x only: a sprite starting past the right bound returns, and one ending at or
		// left of x1 returns. For example x-dx=300, wd=40, x2=320 trims wd to 20. SprReqSub is
		// still passed the full record width.
		if(x - dx + wd > x2) {
			wd = x2 - (x-dx);
			if(wd <= 0) {return ;}
		} else if(x - dx + wd <= x1) {
			return;
		}
		// Scroll offsets are added after culling, so culling works in map-screen coordinates.
		x += app.scr_ofs_x;
		y += app.scr_ofs_y;
		// Shadow pattern 181 is drawn first at 70% of the sprite's alpha, so alpha 50 gives 35. It
		// is nudged 2 pixels right and KEY_DIR_22 plus kage_ofy down.
		if(kage!=0) {
			int alpha_buf;
			alpha_buf = 70*alpha/100;
			draw_ptn_sub2(app, 181, x+2-dx, y+KEY_DIR_22+kage_ofy, 100, 100, 0, alpha_buf, 100, 0, 0, 0, 0, 0, 0);
		}
		
		if(app.trans_mode == 4) {
			this.shared_data.sprite_hanten_flg = 1;
		}
		
		kx = up = 0;
		// The low two bits of trans_mode give a rotation in 90-degree steps about the sprite
		// centre (kx, up). trans_mode 5 gives 90 degrees, while 4 gives 0 and only flips.
		l = app.trans_mode & 3;
		if(l != 0) {
			wd = this.chr_ptn[pat + 2];
			l *= 90;
			kx = wd/2;
			up = wy/2;
		}
		
		fp = 0;
		// alpha_mode 1 is set by gchr_disp around its blend_add passes and is forwarded to
		// SprReqSub as the 0x1000 value.
		if(this.shared_data.alpha_mode == 1) {
			fp = 0x1000;
		}
		if(chr_draw_scale_half_flg!=0) {
			s_scale = KEY_DIR_ANA_ALL;	// 半テクスチャ
		}
		SprReqSub(this.shared_data.all_img[idx],x-dx,y-dy,(int)(this.chr_ptn[pat]),(int)(this.chr_ptn[pat+1]),(int)(this.chr_ptn[pat+2]),wy,kx,up,s_scale,s_scale,l,-1,fp,alpha,rgb_alpha);
		// Clears the flip flag so it does not carry into the next sprite.
		this.shared_data.sprite_hanten_flg = 0;
	}
	//------------------------------------------------------------------------------
	void draw_chr(gameSystem.GameLib app, int idx, int x, int y, short pat, int kage, int kage_ofy) {
		int wy, dx, dy;
		int[] pt = new int[4];
		
		pat *= 6;
		wy = this.chr_ptn[pat + 3];
		dx = this.chr_ptn[pat + 4];
		dy = this.chr_ptn[pat + 5];
		int wd, x1, x2;
		wd = this.chr_ptn[pat + 2];
		x1 = -screen_ofx;
		x2 = app.scr_put_dot_size_x;
		if(layer_zoom[1]!=1 || zoom_normal_flg!=0) {
			x1 = -screen_ofx - screen_width/2;
			x2 = app.scr_put_dot_size_x + screen_width/2;
		}
		if(x - dx + wd > x2) {
			wd = x2 - (x-dx);
			if(wd <= 0) {return ;}
		} else if(x - dx + wd <= x1) {
			return;
		}
		x += app.scr_ofs_x;
		y += app.scr_ofs_y;
		
		if(kage!=0) {
			draw_ptn_sub2(app, 181, x+2-dx, y+KEY_DIR_22+kage_ofy, 100, 100, 0, 70, 100, 0, 0, 0, 0, 0, 0);
		}
		
		if(app.trans_mode == 4) {
			this.shared_data.sprite_hanten_flg = 1;
		}
		
		if(app.img_type_tbl[idx] == 1) {// gagraUsr_sys_png
			IdrawImageNumCut(idx, x-dx, y-dy, this.chr_ptn[pat], this.chr_ptn[pat+1], this.chr_ptn[pat+2], wy);
		} else if(app.img_type_tbl[idx] == 2) {// gagraUsr_sys_png2
			// 基準座標(ここを中心に描画)以上の場合
			int ox=x-dx, oy=y-dy;
			pt[0] = this.chr_ptn[pat];
			pt[1] = this.chr_ptn[pat+1];
			int xx=wd, yy=this.chr_ptn[pat+3];
			if(ox<0) {
				xx += ox;
				ox=0;
			}
			if(oy<0) {
				yy += oy;
				oy=0;
			}
			if(xx>0 && yy>0) {
				pt[2] = this.chr_ptn[pat+2];
				pt[3] = this.chr_ptn[pat+3];
				drawTex_cut(app, idx, x-dx, y-dy, 0, 0, 1, pt);
			}
		}
		
		this.shared_data.sprite_hanten_flg = 0;// ついでに裏返し解除
	}
	//------------------------------------------------------------------------------
	void draw_chr_trans(gameSystem.GameLib app, int idx, int x, int y, short[] tbl, int flg, int alpha) {
		int wy, dx, dy;
		int[] pt = new int[4];
		
		wy=tbl[3];
		dx=tbl[4];
		dy=tbl[5];
		
		if(flg == 8) {
			this.shared_data.sprite_hanten_flg = 1;
		}
		
		if(app.img_type_tbl[idx] == 1) {
			IdrawImageNumCut(idx, x-dx, y-dy, tbl[0], tbl[1], tbl[2], wy);
		} else if(app.img_type_tbl[idx] == 2) {
			// 回転用
			switch(flg) {
			default:
			case 0:app.trans_mode = 0; break;
			case 1:app.trans_mode = 1; break;
			case 2:app.trans_mode = 2; break;
			case 4:app.trans_mode = 3; break;
			case 8:app.trans_mode = 4; break;
			case 0x10:app.trans_mode = 5; break;
			case 0x20:app.trans_mode = 6; break;
			case 0x40:app.trans_mode = 7; break;
			}
			int ox=x-dx, oy=y-dy;
			pt[0] = tbl[0];
			pt[1] = tbl[1];
			pt[2] = tbl[2];
			pt[3] = tbl[3];
			int xx=tbl[2], yy=tbl[3];
			if(ox<0) {
				xx += ox;
				ox=0;
			}
			if(oy<0) {
				yy += oy;
				oy=0;
			}
			// For the odd modes (1, 3, 5, 7) width and height are swapped before the visibility
			// test, as for a quarter-turned sprite.
			if(app.trans_mode==1 || app.trans_mode==3  || app.trans_mode==5 || app.trans_mode==7) {
				pt[2]=xx;
				xx=yy;
				yy=pt[2];
			}
			if(xx>0 && yy>0) {
				drawTex_cut(app, idx, x-dx, y-dy, alpha, 0, 1, pt);
				app.trans_mode = 0;
			}
		}
		
		this.shared_data.sprite_hanten_flg = 0;// ついでに裏返し解除
	}
	//------------------------------------------------------------------------------
	void draw_chr_tbl(gameSystem.GameLib app, int idx, int x, int y, short[] tbl) {
		int wy, dx, dy;
		int[] pt = new int[4];
		
		wy = tbl[3];
		dx = tbl[4];
		dy = tbl[5];
		
		if(app.img_type_tbl[idx] == 1) {
			IdrawImageNumCut(idx, x-dx, y-dy, tbl[0], tbl[1], tbl[2], wy);
		} else if(app.img_type_tbl[idx] == 2) {
			int ox=x-dx, oy=y-dy;
			pt[0] = tbl[0];
			pt[1] = tbl[1];
			int xx=tbl[2], yy=tbl[3];
			if(ox<0) {
				xx += ox;
				ox=0;
			}
			if(oy<0) {
				yy += oy;
				oy=0;
			}
			if(xx>0 && yy>0) {
				pt[2] = tbl[2];
				pt[3] = tbl[3];
				drawTex_cut(app, idx, x-dx, y-dy, 0, 0, 1, pt);
			}
		}
	}
	
	//------------------------------------------------------------------------------
	int chr_pat_get(gameSystem.GameLib app, int chr, int muki, int cnt) {
		int pat = app.image_ptn[chr];
		
		pat = chr_pat_get_sub(app, pat, muki, cnt);
		
		return pat;
	}
	/// <summary>
	/// With bit 0x8000 clear, pat selects a chr_ptn_tbl row, and the column is four frames per
	/// facing with the count advancing a frame every 6 ticks. For example muki 2, cnt 13 gives
	/// column 8+2=10. With the bit set, the low 15 bits are a fixed pattern.
	/// </summary>
	int chr_pat_get_sub(gameSystem.GameLib app, int pat, int muki, int cnt) {
		if((pat & 0x8000) == 0) {
			pat = chr_ptn_tbl[pat][muki*4 + cnt/2/3];
		} else {
			pat &= 0x7fff;
		}
		
		return pat;
	}
	
	//------------------------------------------------------------------------------
	void gchr_draw_chr(gameSystem.GameLib app, int idx, int x, int y, short pat, int alpha, int rgb_alpha, int kage, int kage_ofy) {
		if((alpha==100 && rgb_alpha==100) && this.shared_data.alpha_mode != 1) {
			draw_chr(app, idx,x,y,pat, kage, kage_ofy);
		} else {
			draw_chr_alpha(app, idx,x,y,pat,alpha,rgb_alpha, kage, kage_ofy);
		}
	}
	//------------------------------------------------------------------------------
	void gchr_disp(gameSystem.GameLib app, int num) {
		int a=0,alpha,rgb_alpha;
		int kage=0;
		int chr, muki, cnt, xx, yy;
		int tx,ty,x,y,z,pat=0,i;
		
		chr = app.gchr_image_num[num];
		
		// Skips characters with the KEY_DIR_18 flag, image 0, or position (0,0).
		if((app.gchr_flg[num] & KEY_DIR_18) != 0 || chr == 0) {
			return;
		}
		if(app.gchr_x[num]==0 && app.gchr_y[num]==0) {
			return;
		}
		// With SYS_KEY_BUTTON_ON set, the character is drawn only on odd sysTim frames, which
		// makes it blink.
		if((app.gchr_flg[num] & SYS_KEY_BUTTON_ON) != 0) {
			if((app.sysTim & 1) == 0) {
				return;
			}
		}
		
		alpha = app.gchr_alpha[num] & 0xFF;
		rgb_alpha = 100;
		
		// World to screen conversion. gchr_z is fixed point with 4096 per pixel and lifts the
		// sprite, so 8192 raises it 2 pixels; z is kept to offset the shadow back to the ground.
		x = app.gchr_x[num]-app.scr_x+app.map_write_ofx+app.map_stop_err_ofx-screen_ofx;
		y = app.gchr_y[num]-app.scr_y+app.map_write_ofy-screen_ofy;
		y -= (int)(app.gchr_z[num] / 4096f);
		x += app.gchr_ofs_x[num];
		y += app.gchr_ofs_y[num];
		z=(int)(app.gchr_z[num] / 4096f);
		if(app.gchr_add_pru_cnt[num] != 0) {
			x += app.gchr_add_pru[num];
		}
		// Flag 0x400000 makes the character faint at alpha 10, which rises with zoom from 1.05.
		// Zoom 1.2 gives 10+40=50, capped at 100.
		if((app.gchr_flg[num] & 0x400000) != 0) {
			alpha = 10;
			if(layer_zoom[1] >= 1.05f) {
				alpha += (int)((layer_zoom[1]-1) * 200);
				if(alpha > 100) alpha = 100;
			}
		}
		
		if(chr >= KEY_DIR_MAX) {
			yy = chr_ptn_idx_tbl[chr][1];
			
			cnt = chr_pat_get(app, chr, app.gchr_muki[num], app.gchr_ptn_cnt[num]);
			
			// Message-frame images are tiled in 60-pixel steps over the attribute size; 120 by 60
			// draws two tiles.
			if(chr >= 87 && chr <= 92) {	// メッセージ枠
				for(tx=0; tx<app.gchr_atr_size_x[num]; tx+=60) {
					for(ty=0; ty<app.gchr_atr_size_y[num]; ty+=60) {
						gchr_draw_chr(app, yy, x+tx, y+ty,(short)cnt,alpha,rgb_alpha, 0, 0);
					}
				}
			} else {
				
				app.trans_mode = 0;
				if(app.gchr_ang[num] != 0) app.trans_mode = app.gchr_ang[num];
				// For these four images, patterns 279 and 280 lower rgb_alpha, and then cnt is
				// replaced by a fixed pattern per image.
				if(chr == 65 || chr == 67 || chr == 69 || chr == 74) {
					rgb_alpha=100;
					if(cnt == 279) rgb_alpha=70;
					if(cnt == 280) rgb_alpha=KEY_DIR_26;
					
					if(chr == 67) {	// 子供
						cnt=207;
					} else if(chr == 65) {	// 母
						cnt=206;
					} else if(chr == 69) {	// 少女
						cnt=208;
					} else if(chr == 74) {	// 父
						cnt=212;
					}
				} else if(chr == 108) {	// 飛空艇(艦影)
					int kage_idx=181;
					if((app.gchr_z[num]/4096.0f)>KEY_DIR_22) {
						kage_idx=330;
					}
					if(app.gchr_muki[num] == 0) {
						app.trans_mode = 4;
						if(app.gchr_ang[num] != 0) app.trans_mode = (short)(app.gchr_ang[num]+4);
					}
					// When the ship is at its target, the pattern base is shifted by KEY_DIR_2.
					if(app.gchr_x[num]==app.gchr_object_x[num] && app.gchr_y[num]==app.gchr_object_y[num]) { // 到着時に鏡面を解除
						if( app.gchr_image_num[num]!=1 || app.mini_map_wait==0 ) {
							cnt = chr_pat_get_sub(app, app.image_ptn[chr]+KEY_DIR_2, app.gchr_muki[num], app.gchr_ptn_cnt[num]);
						}
					}
					// When drawn on the top layer, both shadow and ship are queued to
					// top_draw_chr_req, and a=1 suppresses the normal draw below.
					if((app.scr_hensu[299]==0 && airship_top_chk(app, num)) ) {
						top_draw_chr_req(app, KEY_DIR_ANA_ALL4, x, y+KEY_DIR_22+z, (short)kage_idx, 70, 100, 0, 1);
						top_draw_chr_req(app, yy, x, y, (short)cnt, 100, 100, 0, 0);
						a=1;
					} else {
						draw_ptn_sub2(app, kage_idx, x, y+KEY_DIR_22+z, 100, 100, 0, 70, 100, 0, 0, 0, 0, 0, 0);
					}
					// Makes draw_chr_alpha use scale KEY_DIR_ANA_ALL; the opaque draw_chr path
					// ignores it.
					chr_draw_scale_half_flg=1;
				} else if(chr == 107 || chr == 1072) {	// 船及び小船
					if(app.gchr_muki[num] == 0) {
						app.trans_mode = 4;
						if(app.gchr_ang[num] != 0)
							app.trans_mode = (short)(app.gchr_ang[num]+4);
					}
				}
				if(a==0) {
					gchr_draw_chr(app, yy, x, y,(short)cnt,alpha,rgb_alpha, 0, 0);
				}
				chr_draw_scale_half_flg=0;
				app.trans_mode = 0;
			}
			// Redraws the sprite gchr_blend_add_cnt times with alpha_mode 1, which forces the
			// alpha path, at blend_add_num percent of alpha. Alpha 80 with num 50 gives 40.
			if(app.gchr_blend_add_cnt[num] != 0) {
				shared_data.alpha_mode = 1;
				app.trans_mode = 0;
				if(app.gchr_ang[num] != 0) app.trans_mode = app.gchr_ang[num];
				for(a=0; a<app.gchr_blend_add_cnt[num]; a++) {
					gchr_draw_chr(app, yy, x, y, (short)cnt,
							app.gchr_blend_add_num[num]*alpha/100,rgb_alpha, 0, 0);
				}
				app.trans_mode = 0;
				shared_data.alpha_mode = 0;
			}
		} else if(chr >= KEY_DIR_ANA_ALL3) {	// マップモンスターグラフィック
			int n = chr - KEY_DIR_ANA_ALL3;
			
			if(app.map_mon_put_dat[n][0] != 9999) {
				int map_mon_pat_no=0, map_mon_alpha=0,map_mon_trans=0;
				
				map_mon_pat_no = app.map_mon_put_dat[n][0];
				map_mon_alpha = app.map_mon_put_dat[n][1] & 0xff;
				map_mon_trans = app.map_mon_put_dat[n][1] & 0xff00;
				
				short[] pt_tbl = app.map_mon_pat_tbl[map_mon_pat_no-14];
				
				if(map_mon_alpha == 0) {
					draw_chr_tbl(app, map_mon_pat_no,x,y,pt_tbl);
				} else {
					if(map_mon_trans == 0) {
						draw_chr_trans(app, map_mon_pat_no,x,y,pt_tbl, 8, 0);
					} else {
						draw_chr_trans(app, map_mon_pat_no,x,y,pt_tbl, 8, 1);
					}
				}
			}
		} else {
			yy = chr_ptn_idx_tbl[chr][1];
			
			muki = app.gchr_muki[num];
			kage = 0;
			// A talk facing other than -1 overrides the movement facing.
			if(app.gchr_talk_flg[num]!=-1) muki=app.gchr_talk_flg[num];
			cnt = chr_pat_get(app, chr, muki, app.gchr_ptn_cnt[num]);
			// The player riding a vehicle (scr_flg[37] 1 or 2) is drawn as the boat or airship
			// from image 11 instead of the walking sprite.
			if(num == app.plyIdx && app.scr_flg[37] != 0 && app.scr_hensu[299] == 0) {
				app.trans_mode = 0;
				if(muki == 0) app.trans_mode = 4;
				if(app.scr_flg[37]==1) {
					chr = 107;
					yy = 11;
					cnt = chr_pat_get(app, chr,muki,app.gchr_ptn_cnt[num]);
					draw_chr(app, yy,x,y, (short)cnt, 0, 0);
				} else if(app.scr_flg[37]==2) {
					int kage_idx=181;
					int sx=2,sy=0;
					
					// At altitude above KEY_DIR_22 the shadow becomes 330 and is shifted by
					// (KEY_DIR_2, 4).
					if(app.air_ship_ofy > KEY_DIR_22) {
						kage_idx=330;
						sx=KEY_DIR_2;
						sy=4;
					}
					
					chr = 108;
					yy = 11;
					// Equipment 238 swaps the airship for the KEY_DIR_3 image at half scale.
					if(all_chr_soubi_chk(app, 238, 0) != 0) {
						chr = KEY_DIR_3;
						yy=0;
						chr_draw_scale_half_flg = 1;
					}
					cnt = chr_pat_get(app,chr,muki,app.gchr_ptn_cnt[num]);
					if(app.scr_flg[79]!=0) alpha=60;
					if(airship_top_chk(app, num)) {
						top_draw_chr_req(app, KEY_DIR_ANA_ALL4, x+sx, y+sy+KEY_DIR_22, (short)kage_idx, 70, 100, 0, 1);
						// The last argument is 2 unless half scale is active.
						top_draw_chr_req(app, yy,x,y-app.air_ship_ofy, (short)cnt, alpha, 100, 0, chr_draw_scale_half_flg==0? 2:0);
					}else{
						draw_ptn_sub2(app, kage_idx, x+sx, y+sy+KEY_DIR_22, 100, 100, 0, 70, 100, 0, 0, 0, 0, 0, 0);
						gchr_draw_chr(app, yy,x,y-app.air_ship_ofy,(short)cnt,alpha,rgb_alpha, 0, 0);
					}
					chr_draw_scale_half_flg = 0;
				}
				app.trans_mode = 0;
			} else {
				// all_chr_soubi_chk is not passed num, so the swap to KEY_DIR_3 applies to every
				// character reaching this branch.
				if(all_chr_soubi_chk(app, 238, 0) != 0) {	// ケープ着用
					chr = KEY_DIR_3;
					yy=0;
					cnt = chr_pat_get(app, chr, muki, app.gchr_ptn_cnt[num]);
				}
				
				app.trans_mode = 0;
				if(app.gchr_ang[num] != 0) app.trans_mode = app.gchr_ang[num];
				// Facing 0 is drawn mirrored for images 1 to 33 and 108.
				if(muki == 0) {
					if((chr >= 1 && chr <= 33) || chr == 108) {
						app.trans_mode = 4;
						if(app.gchr_ang[num] != 0) app.trans_mode = (short)(app.gchr_ang[num]+4);
					}
				}
				// On arrival at the target the pattern base is shifted by KEY_DIR_2, except for
				// image 1 while mini_map_wait is nonzero.
				if(chr <= KEY_DIR_SC_UP && (app.gchr_x[num]==app.gchr_object_x[num] && app.gchr_y[num]==app.gchr_object_y[num])) { // 到着時に鏡面を解除
					if( app.gchr_image_num[num]!=1 || app.mini_map_wait==0 ) {
						cnt = chr_pat_get_sub(app, app.image_ptn[chr]+KEY_DIR_2, muki, app.gchr_ptn_cnt[num]);
					}
				}
				// Images 1 to KEY_DIR_ASTER get a shadow unless flag 0x40000000 is set. Passing z
				// as kage_ofy keeps the shadow on the ground while the sprite is lifted.
				if(chr >= 1 && chr <= KEY_DIR_ASTER && (app.gchr_flg[num] & 0x40000000) == 0) {
					kage=1;
				}
				chr_draw_scale_half_flg=1;
				if(num==app.plyIdx && app.scr_flg[79]!=0) alpha=60;
				gchr_draw_chr(app, yy,x,y,(short)cnt,alpha,rgb_alpha, kage, z);

				if(app.gchr_blend_add_cnt[num] != 0) {
					shared_data.alpha_mode = 1;
					for(a=0; a<app.gchr_blend_add_cnt[num]; a++) {
						gchr_draw_chr(app, yy,x,y,(short)cnt,
								app.gchr_blend_add_num[num]*alpha/100,rgb_alpha, 0, 0);
					}
					shared_data.alpha_mode = 0;
				}
				app.trans_mode = 0;
				chr_draw_scale_half_flg=0;
			}
		}
		
	}
	//------------------------------------------------------------------------------
	// キャラの表示カウント更新
	void gchr_cnt_ctrl(gameSystem.GameLib app, int num) {
		// Advances the animation by one tick unless the KEY_DIR_18 flag is set.
		if((app.gchr_flg[num] & KEY_DIR_18) == 0) {
			gchr_ptn_add(app, num, 1);
		}
	}
	/// <summary>
	/// Only table-driven patterns (bit 0x8000 clear) with no USER_KEY_BUTTON_MAX flag bits animate,
	/// and flag 0x1000000 doubles the speed. The count wraps modulo KEY_DIR_10 and restarts at 0
	/// when its table slot is -1, which allows shorter cycles.
	/// </summary>
	void gchr_ptn_add(gameSystem.GameLib app, int num, int add) {
		int chr,muki,cnt;
		
		chr = app.gchr_image_num[num];
		if((((short)(app.image_ptn[(int)chr]) & 0x8000) == 0) && (((short)(app.gchr_flg[num]) & USER_KEY_BUTTON_MAX) == 0)) {
			if(((app.gchr_flg[num]) & 0x1000000) != 0) add *= 2;
			app.gchr_ptn_cnt[num] = (sbyte)((((short)(app.gchr_ptn_cnt[num]) + add) % KEY_DIR_10));
			if(chr_ptn_tbl[(int)(app.image_ptn[(int)chr])][app.gchr_muki[num] * 4 + app.gchr_ptn_cnt[num] / 2 / 3] == -1) {
				app.gchr_ptn_cnt[num] = 0;
			}
		}
	}
	//------------------------------------------------------------------------------
	// mode: 100=スキル等のX, Y移動、ジャンプ等の判定用, -1=全部消す
	void fukidasi_ctrl(gameSystem.GameLib app, int mode) {
		// Over 180 slots, a matching mode or -1 clears the balloon. Mode 100 counts down timed
		// modes below 100 and clears them below 0; modes whose low byte is 253 or 254 (sbyte -3,
		// -2) stay.
		for(int p=0; p<180; p++) {	// EV_MAX
			if(app.gchr_fuk_mode[p] == (sbyte)mode || mode == -1) {// -1=全部消す
				app.gchr_fuk[p] = -1;
				app.gchr_fuk_move_cnt[p] = 0;
			} else if(mode == 100 && app.gchr_fuk[p] != -1 && app.gchr_fuk_mode[p] < 100) {
				if((app.gchr_fuk_mode[p] & 0xff) != 254 && (app.gchr_fuk_mode[p] & 0xff) != 253) {
					app.gchr_fuk_mode[p]--;
					if(app.gchr_fuk_mode[p] < 0) {
						app.gchr_fuk_mode[p] = -1;
						app.gchr_fuk[p] = -1;
					}
				}
				if(app.gchr_fuk_move_cnt[p] > 0) {
					app.gchr_fuk_move_cnt[p]--;
				}
			}
		}
	}
	
	//------------------------------------------------------------------------------
	void fukidasi_draw(gameSystem.GameLib app) {
		int no,cnt,x,y,ox,oy,pat;
		int[] dou = {0,1,2,3};
		int[][] fuk_ani_dou = {new int[]{0,0},new int[]{0,0},new int[]{0,4},new int[]{0,0},new int[]{0,0}};
		int[] ida_ani = {3,4,3,2};		/* 待機時のアニメパターン */
		
		// Characters are walked from last to first; each live, on-screen, visible one with a
		// balloon icon gets a frame (162+pat) and an icon.
		for(no=app.eveChrCnt-1; no>=0; no--) {
			if(gchr_chk_life(app, no) && chk_scr_area(app, no, app.gchr_x[no], app.gchr_y[no], 0) && (app.gchr_flg[no] & KEY_DIR_18) == 0) {
				if(app.gchr_image_num[no] != 0) {
					cnt = check_up_ptn(app, no);
					if(cnt != -1) {
						x = app.gchr_x[no]-app.scr_x + app.map_write_ofx + app.map_stop_err_ofx-screen_ofx;
						y = app.gchr_y[no]-app.scr_y + app.map_write_ofy-screen_ofy;
						y -= (int)(app.gchr_z[no] / 4096f);
						ox=0;
						if(app.gchr_fuk_move_cnt[no] > 0) {
							// While move_cnt is positive the frame pops in: 12 gives dou[0], and 1
							// to 3 give dou[3]. Once idle, ida_ani alternates frames 3 and 4 every
							// 4 ticks.
							pat = dou[3-app.gchr_fuk_move_cnt[no]/4%4];
							draw_ptn(app, 162+pat, x-fuk_ani_dou[pat][0], y-60-ox-fuk_ani_dou[pat][1]);
						} else {
							pat = ida_ani[app.sysTim/4%2];
							draw_ptn(app, 162+pat, x-fuk_ani_dou[pat][0], y-60-ox-fuk_ani_dou[pat][1]);
						}
						// Icon patterns start at 167. Icon 3 (heart) alternates two frames, so
						// icons above 3 shift by one; icon 4 draws 171.
						if(pat >= 3 || app.gchr_fuk_move_cnt[no]==0) {
							pat = 167+cnt-1;
							if(cnt == 3) {// ハート
								pat += app.sysTim/4%2;
							} else if(cnt > 3) {
								pat++;
							}
							draw_ptn(app, pat, x, y-60-ox);
						}
					}
				}
				// Flag 0x200000 shows a proximity balloon within KEY_ALL_WORK_IDX of the player.
				// move_cnt starts at KEY_DIR_SC_UP, ends at -1 so the pop-in does not replay, and
				// returns to 0 out of range.
				if((app.gchr_flg[no] & 0x200000) != 0) {
					if(get_distance(app.gchr_x[app.plyIdx], app.gchr_y[app.plyIdx], app.gchr_x[no], app.gchr_y[no]) < KEY_ALL_WORK_IDX) {
						if(app.gchr_fuk_move_cnt[no] == 0) {
							app.gchr_fuk_move_cnt[no] = KEY_DIR_SC_UP;
						} else if(app.gchr_fuk_move_cnt[no] > 0) {
							app.gchr_fuk_move_cnt[no]--;
							if(app.gchr_fuk_move_cnt[no] == 0) {
								app.gchr_fuk_move_cnt[no]=-1;
							}
						}
						x = app.gchr_x[no]-app.scr_x + app.map_write_ofx + app.map_stop_err_ofx-screen_ofx;
						y = app.gchr_y[no]-app.scr_y + app.map_write_ofy-screen_ofy;
						y -= (int)(app.gchr_z[no] / 4096f);
						if(app.gchr_fuk_move_cnt[no] > 0) {
							pat = dou[3-app.gchr_fuk_move_cnt[no]/4%4];
							draw_ptn(app, 162+pat, x-fuk_ani_dou[pat][0], y-60-fuk_ani_dou[pat][1]);
						} else {
							pat = ida_ani[app.sysTim/4%2];
							draw_ptn(app, 162+pat, x-fuk_ani_dou[pat][0], y-60-fuk_ani_dou[pat][1]);
						}
						if(pat >= 3 || app.gchr_fuk_move_cnt[no] <= 0) {
							draw_ptn(app, 167, x, y-60);
						}
					} else {
						app.gchr_fuk_move_cnt[no]=0;
					}
				}
			}
		}
	}
	//------------------------------------------------------------------------------
	int check_up_ptn(gameSystem.GameLib app, int chr_num) {
		int ptn = -1;
		
		if(chr_num >= 0) {
			if(app.gchr_eve[chr_num] != 0) {
				ptn = app.scr_hensu[61+app.gchr_eve[chr_num]-1];
				if(ptn == 0) ptn=-1;
			}
			if(app.gchr_fuk[chr_num] != -1) ptn=app.gchr_fuk[chr_num];
		}
		
		return ptn;
	}
}
